/*
 * Shows a form for editing a Worksheet's metadata, one entry per language, alongside read-only
 * file attributes. On Load it wraps each existing MetaData entry into canvasInfo, fills the
 * language combo and picks a starting language. Choosing a language fills the six text boxes from
 * canvasInfo, and every edit writes back into the entry of the selected language, which GetKey
 * creates if it is missing. OK rebuilds currentFile.MetaData from the entries that are not empty,
 * Cancel only sets DialogResult, and Resize lays out the label and field pairs in two columns.
 * currentFile must be assigned before the form loads, because Load reads it without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using TalviMex.Control;
using TalviMex.Manager;
using System.Globalization;

namespace TalviMex.Handheld
{
    /// <summary>
    /// FileProperties ermöglicht das Ändern der Eigenschaften eines Dokuments.
    /// </summary>
    public class FileProperties : Form
    {
        private IContainer components;
        private MainMenu mainMenu1;
        private DynamicLabel lblChooseLanguage;
        private ComboBox cbLanguage;
        private TextBox tbTitle;
        private TextBox tbAuthor;
        private TextBox tbDescription;
        private TextBox tbCompany;
        private TextBox tbKeywords;
        private DynamicLabel lblTitle;
        private DynamicLabel lblAuthor;
        private DynamicLabel lblDescription;
        private DynamicLabel lblCompany;
        private DynamicLabel lblKeywords;
        private MenuItem btnOK;
        private MenuItem btnCancel;
        private DynamicLabel lblName;
        private DynamicLabel lblType;
        private DynamicLabel lblSize;
        private DynamicLabel lblLocation;
        /// <summary>
        /// These four boxes are read-only and are filled once in Load, from the worksheet's title
        /// array and the file system rather than from canvasInfo.
        /// </summary>
        private TextBox tbName;
        private TextBox tbType;
        private TextBox tbSize;
        private TextBox tbLocation;
        private TextBox tbTranslator;
        private DynamicLabel lblTranslator;

        /// <summary>
        /// Verweist auf das aktuell detailliert zubearbeitende Dokument.
        /// </summary>
        public Worksheet currentFile = null;

        /// <summary>
        /// Verweist auf die dynamisch bearbeitbare WorksheetInfo's.
        /// </summary>
        public Hashtable canvasInfo = null;


        /// <summary>
        /// Referenz auf den Worksheet Status.
        /// </summary>
        public WorksheetEditStatus canvasEditStatus = WorksheetEditStatus.Editable;


        #region Windows Forms Designer Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only when disposing is true are the managed components released; the base call runs
            // in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Erzeugt das FileProperties Fenster.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.btnOK = new System.Windows.Forms.MenuItem();
            this.btnCancel = new System.Windows.Forms.MenuItem();
            this.lblChooseLanguage = new TalviMex.Manager.DynamicLabel();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.tbTitle = new System.Windows.Forms.TextBox();
            this.tbAuthor = new System.Windows.Forms.TextBox();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.tbCompany = new System.Windows.Forms.TextBox();
            this.tbKeywords = new System.Windows.Forms.TextBox();
            this.lblTitle = new TalviMex.Manager.DynamicLabel();
            this.lblAuthor = new TalviMex.Manager.DynamicLabel();
            this.lblDescription = new TalviMex.Manager.DynamicLabel();
            this.lblCompany = new TalviMex.Manager.DynamicLabel();
            this.lblKeywords = new TalviMex.Manager.DynamicLabel();
            this.lblName = new TalviMex.Manager.DynamicLabel();
            this.lblType = new TalviMex.Manager.DynamicLabel();
            this.lblSize = new TalviMex.Manager.DynamicLabel();
            this.lblLocation = new TalviMex.Manager.DynamicLabel();
            this.tbName = new System.Windows.Forms.TextBox();
            this.tbType = new System.Windows.Forms.TextBox();
            this.tbSize = new System.Windows.Forms.TextBox();
            this.tbLocation = new System.Windows.Forms.TextBox();
            this.tbTranslator = new System.Windows.Forms.TextBox();
            this.lblTranslator = new TalviMex.Manager.DynamicLabel();
            this.SuspendLayout();
            //
            // mainMenu1
            //
            this.mainMenu1.MenuItems.Add(this.btnOK);
            this.mainMenu1.MenuItems.Add(this.btnCancel);
            //
            // btnOK
            //
            this.btnOK.Text = "";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel.Text = "";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // lblChooseLanguage
            //
            this.lblChooseLanguage.Location = new System.Drawing.Point(3, 3);
            this.lblChooseLanguage.Name = "lblChooseLanguage";
            this.lblChooseLanguage.Size = new System.Drawing.Size(87, 22);
            this.lblChooseLanguage.TabStop = false;
            this.lblChooseLanguage.TabIndex = 0;
            //
            // cbLanguage
            //
            this.cbLanguage.Location = new System.Drawing.Point(96, 3);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(141, 22);
            this.cbLanguage.TabIndex = 1;
            this.cbLanguage.SelectedIndexChanged += new System.EventHandler(this.cbLanguage_SelectedIndexChanged);
            //
            // tbTitle
            //
            this.tbTitle.Location = new System.Drawing.Point(96, 28);
            this.tbTitle.Name = "tbTitle";
            this.tbTitle.Size = new System.Drawing.Size(141, 21);
            this.tbTitle.TabIndex = 2;
            this.tbTitle.TextChanged += new System.EventHandler(this.tbTitle_TextChanged);
            //
            // tbAuthor
            //
            this.tbAuthor.Location = new System.Drawing.Point(96, 51);
            this.tbAuthor.Name = "tbAuthor";
            this.tbAuthor.Size = new System.Drawing.Size(141, 21);
            this.tbAuthor.TabIndex = 3;
            this.tbAuthor.TextChanged += new System.EventHandler(this.tbAuthor_TextChanged);
            //
            // tbDescription
            //
            this.tbDescription.Location = new System.Drawing.Point(96, 97);
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.ScrollBars = ScrollBars.Vertical;
            this.tbDescription.Size = new System.Drawing.Size(141, 21);
            this.tbDescription.TabIndex = 4;
            this.tbDescription.TextChanged += new System.EventHandler(this.tbDescription_TextChanged);
            //
            // tbCompany
            //
            this.tbCompany.Location = new System.Drawing.Point(96, 120);
            this.tbCompany.Name = "tbCompany";
            this.tbCompany.Size = new System.Drawing.Size(141, 21);
            this.tbCompany.TabIndex = 5;
            this.tbCompany.TextChanged += new System.EventHandler(this.tbCompany_TextChanged);
            //
            // tbKeywords
            //
            this.tbKeywords.Location = new System.Drawing.Point(96, 143);
            this.tbKeywords.Name = "tbKeywords";
            this.tbKeywords.Size = new System.Drawing.Size(141, 21);
            this.tbKeywords.TabIndex = 6;
            this.tbKeywords.TextChanged += new System.EventHandler(this.tbKeywords_TextChanged);
            //
            // lblTitle
            //
            this.lblTitle.Location = new System.Drawing.Point(3, 27);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(87, 22);
            this.lblTitle.TabStop = false;
            this.lblTitle.TabIndex = 0;
            //
            // lblAuthor
            //
            this.lblAuthor.Location = new System.Drawing.Point(3, 50);
            this.lblAuthor.Name = "lblAuthor";
            this.lblAuthor.Size = new System.Drawing.Size(87, 22);
            this.lblAuthor.TabStop = false;
            this.lblAuthor.TabIndex = 0;
            //
            // lblDescription
            //
            this.lblDescription.Location = new System.Drawing.Point(3, 97);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(87, 22);
            this.lblDescription.TabStop = false;
            this.lblDescription.TabIndex = 0;
            //
            // lblCompany
            //
            this.lblCompany.Location = new System.Drawing.Point(3, 119);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(87, 22);
            this.lblCompany.TabStop = false;
            this.lblCompany.TabIndex = 0;
            //
            // lblKeywords
            //
            this.lblKeywords.Location = new System.Drawing.Point(3, 142);
            this.lblKeywords.Name = "lblKeywords";
            this.lblKeywords.Size = new System.Drawing.Size(87, 22);
            this.lblKeywords.TabStop = false;
            this.lblKeywords.TabIndex = 0;
            //
            // lblName
            //
            this.lblName.Location = new System.Drawing.Point(3, 166);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(87, 22);
            this.lblName.TabStop = false;
            this.lblName.TabIndex = 0;
            //
            // lblType
            //
            this.lblType.Location = new System.Drawing.Point(3, 190);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(87, 22);
            this.lblType.TabStop = false;
            this.lblType.TabIndex = 0;
            //
            // lblSize
            //
            this.lblSize.Location = new System.Drawing.Point(3, 214);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(87, 22);
            this.lblSize.TabStop = false;
            this.lblSize.TabIndex = 0;
            //
            // lblLocation
            //
            this.lblLocation.Location = new System.Drawing.Point(3, 238);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.Size = new System.Drawing.Size(87, 22);
            this.lblLocation.TabStop = false;
            this.lblLocation.TabIndex = 0;
            //
            // tbName
            //
            this.tbName.Location = new System.Drawing.Point(96, 167);
            this.tbName.Name = "tbName";
            this.tbName.ReadOnly = true;
            this.tbName.Size = new System.Drawing.Size(141, 21);
            this.tbName.TabIndex = 7;
            //
            // tbType
            //
            this.tbType.Location = new System.Drawing.Point(96, 191);
            this.tbType.Name = "tbType";
            this.tbType.ReadOnly = true;
            this.tbType.Size = new System.Drawing.Size(141, 21);
            this.tbType.TabIndex = 8;
            //
            // tbSize
            //
            this.tbSize.Location = new System.Drawing.Point(96, 215);
            this.tbSize.Name = "tbSize";
            this.tbSize.ReadOnly = true;
            this.tbSize.Size = new System.Drawing.Size(141, 21);
            this.tbSize.TabIndex = 9;
            //
            // tbLocation
            //
            this.tbLocation.Location = new System.Drawing.Point(96, 239);
            this.tbLocation.Name = "tbLocation";
            this.tbLocation.ReadOnly = true;
            this.tbLocation.Size = new System.Drawing.Size(141, 21);
            this.tbLocation.TabIndex = 10;
            //
            // tbTranslator
            //
            this.tbTranslator.Location = new System.Drawing.Point(96, 74);
            this.tbTranslator.Name = "tbTranslator";
            this.tbTranslator.Size = new System.Drawing.Size(141, 21);
            this.tbTranslator.TabIndex = 3;
            this.tbTranslator.TextChanged += new System.EventHandler(this.tbTranslator_TextChanged);
            //
            // lblTranslator
            //
            this.lblTranslator.Location = new System.Drawing.Point(3, 73);
            this.lblTranslator.Name = "lblTranslator";
            this.lblTranslator.Size = new System.Drawing.Size(87, 22);
            this.lblTranslator.TabStop = false;
            this.lblTranslator.TabIndex = 0;
            //
            // FileProperties
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.tbLocation);
            this.Controls.Add(this.tbSize);
            this.Controls.Add(this.tbType);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.tbKeywords);
            this.Controls.Add(this.tbCompany);
            this.Controls.Add(this.tbTranslator);
            this.Controls.Add(this.tbAuthor);
            this.Controls.Add(this.tbTitle);
            this.Controls.Add(this.cbLanguage);
            this.Controls.Add(this.lblLocation);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblKeywords);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.lblTranslator);
            this.Controls.Add(this.lblAuthor);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblChooseLanguage);
            this.Menu = this.mainMenu1;
            this.Name = "FileProperties";
            this.Load += new System.EventHandler(this.FileProperties_Load);
            this.Resize += new System.EventHandler(FileProperties_Resize);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// FileProperties Konstruktor.
        /// </summary>
        public FileProperties()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            //
            // Strings für labels festlegen.
            //
            lblChooseLanguage.Text = GlobalParams.StringsGUI[204] + ":";
            // Each label's text is a GUI string table entry with a colon appended; the menu items
            // and the window title below use their entries unchanged.
            lblKeywords.Text = GlobalParams.StringsGUI[206] + ":";
            lblCompany.Text = GlobalParams.StringsGUI[207] + ":";
            lblDescription.Text = GlobalParams.StringsGUI[189] + ":";
            lblAuthor.Text = GlobalParams.StringsGUI[1] + ":";
            lblTranslator.Text = GlobalParams.StringsGUI[98] + ":";
            lblTitle.Text = GlobalParams.StringsGUI[208] + ":";
            lblType.Text = GlobalParams.StringsGUI[210] + ":";
            lblSize.Text = GlobalParams.StringsGUI[211] + ":";
            lblLocation.Text = GlobalParams.StringsGUI[212] + ":";
            lblName.Text = GlobalParams.StringsGUI[213] + ":";
            btnOK.Text = GlobalParams.StringsGUI[157];
            btnCancel.Text = GlobalParams.StringsGUI[158];
            this.Text = GlobalParams.StringsGUI[217];
        }

        /// <summary>
        /// Read the infos from the currentFile and try to find best markt for CultureInfo
        /// </summary>
        private void FileProperties_Load(object sender, EventArgs e)
        {
            // Copied here so that OK can write it back; nothing else in this form changes it in
            // between.
            canvasEditStatus = currentFile.pageState;
            // A new table on every load, keyed by the three-letter code from column 0 of
            // AvailableLanguages.
            canvasInfo = new Hashtable();
            bool currentKeyWasEN = false;
            bool bestKeyLeftWasCultureInfo = false;
            int indexEN = -1;
            int indexCulture = -1;
            int indexCurrent = -1;
            // Column 1 of each row is added to the combo in row order, so combo index i always
            // matches row i; GetKey and the handlers rely on this alignment.
            for (int i = 0; i < GlobalParams.AvailableLanguages.GetLength(0); i++)
            {
                if (currentFile.MetaData.ContainsKey(GlobalParams.AvailableLanguages[i, 0]))
                {
                    // After the loop this holds the last row that has metadata, or -1 if no row
                    // has any.
                    indexCurrent = i;
                    canvasInfo.Add(GlobalParams.AvailableLanguages[i, 0], new WorksheetInfo(currentFile.MetaData[GlobalParams.AvailableLanguages[i, 0]]));
                }
                // currentKeyWasEN becomes true only when the ENG row itself has metadata, because
                // indexCurrent equals i only if it was set in this same pass.
                if ((GlobalParams.AvailableLanguages[i, 0] == "ENG"))
                {
                    indexEN = i;
                    if (indexCurrent == i)
                    {
                        currentKeyWasEN = true;
                    }
                }
                if ((GlobalParams.AvailableLanguages[i, 0] == GlobalParams.CurLang3Letter))
                {
                    indexCulture = i;
                    if (indexCurrent == i)
                    {
                        bestKeyLeftWasCultureInfo = true;
                    }
                }
                cbLanguage.Items.Add(GlobalParams.AvailableLanguages[i, 1]);
            }
            // The current UI language is chosen if it has metadata or if no language has any.
            // Otherwise ENG is chosen if it has metadata, and otherwise the last language with
            // metadata. Example: data for ENG and FRA with a DEU interface gives ENG; data for FRA
            // alone gives FRA's index.
            if ((indexCulture != -1) && (bestKeyLeftWasCultureInfo || indexCurrent == -1))
            {
                cbLanguage.SelectedIndex = indexCulture;
            }
            else if ((indexEN != -1 && currentKeyWasEN != false))
            {
                cbLanguage.SelectedIndex = indexEN;
            }
            else if ((cbLanguage.Items.Count > 0))
            {
                cbLanguage.SelectedIndex = (indexCurrent > -1 ? indexCurrent : 0);
            }
            // File Attributes
            // --name--
            int nameDot = currentFile.title[0].LastIndexOf('.');
            // The extension is cut at the last dot, so "notes.v2.txt" becomes "notes.v2", and a
            // name without a dot is shown whole.
            tbName.Text = (nameDot == -1 ? currentFile.title[0] : currentFile.title[0].Substring(0, nameDot));
            // --location--
            tbLocation.Text = currentFile.title[1];
            // title[1] is treated as a path; when no file exists there, tbSize stays empty.
            if (File.Exists(tbLocation.Text))
            {
                // --size--
                long size = new FileInfo(tbLocation.Text).Length;
                // Example: a 2048-byte file shows the IntToFileSize text followed by " (2048B)".
                tbSize.Text = MathMethods.IntToFileSize(size) + " (" + size + "B)";
            }
            //--type--
            int extensionDot = currentFile.title[0].LastIndexOf('.');
            if (extensionDot == -1)
            {
                tbType.Text = "";
                // Without a dot there is no extension, so the type is left blank; this return is
                // the last step of Load.
                return;
            }
            // The extension keeps its dot and is lowercased, so "Report.PDF" gives ".pdf" and is
            // shown as the description followed by " (*.pdf)".
            string extension = currentFile.title[0].ToLower().Substring(extensionDot);
            tbType.Text = DataFiles.GetFileTypeDescriptionByExtension(extension) + " (*" + extension + ")";
        }


        /// <summary>
        /// Legt einen leeren Eintrag für die Sprache an.
        /// </summary>
        private void AddKey(string key)
        {
            // Hashtable.Add throws on a duplicate key, so callers check ContainsKey first, as
            // GetKey does.
            canvasInfo.Add(key, new WorksheetInfo());
        }


        /// <summary>
        /// Maps the combo selection to its language code and creates an empty entry on demand, so
        /// the TextChanged handlers can always cast and assign. SelectedIndex must be 0 or greater,
        /// because -1 would index outside the array.
        /// </summary>
        private string GetKey()
        {
            string key = GlobalParams.AvailableLanguages[cbLanguage.SelectedIndex, 0];
            if ((!(canvasInfo.ContainsKey(key))))
            {
                AddKey(key);
            }
            return key;
        }

        /// <summary> 
        /// Angaben der gewählten Sprache anzeigen.
        /// </summary>
        private void cbLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Only reads, and never creates an entry. When SelectedIndexChanged runs, the index
            // has already moved, so the TextChanged events raised by filling the boxes write the
            // same values back into the new language's entry and leave the previous language
            // alone.
            if (currentFile != null && canvasInfo.ContainsKey(GlobalParams.AvailableLanguages[cbLanguage.SelectedIndex, 0]))
            {
                WorksheetInfo info = (WorksheetInfo)canvasInfo[GlobalParams.AvailableLanguages[cbLanguage.SelectedIndex, 0]];
                // Value-Felder mit Werten füllen:
                tbTitle.Text = info.Title;
                tbAuthor.Text = info.Author;
                tbTranslator.Text = info.Translator;
                tbDescription.Text = info.Description;
                tbCompany.Text = info.Company;
                tbKeywords.Text = info.Keywords;
            }
            else
            {
                // Value-Felder leeren:
                tbTitle.Text = string.Empty;
                tbAuthor.Text = string.Empty;
                tbTranslator.Text = string.Empty;
                tbDescription.Text = string.Empty;
                tbCompany.Text = string.Empty;
                tbKeywords.Text = string.Empty;
            }
        }

        /// <summary>
        /// This handler and the five below it write into the entry of whichever language is
        /// selected now, and they also run when the boxes are filled programmatically.
        /// </summary>
        private void tbTitle_TextChanged(object sender, System.EventArgs e)
        {
            ((WorksheetInfo)canvasInfo[GetKey()]).Title = tbTitle.Text;
        }

        private void tbAuthor_TextChanged(object sender, System.EventArgs e)
        {
            ((WorksheetInfo)canvasInfo[GetKey()]).Author = tbAuthor.Text;
        }

        private void tbTranslator_TextChanged(object sender, System.EventArgs e)
        {
            ((WorksheetInfo)canvasInfo[GetKey()]).Translator = tbTranslator.Text;
        }

        private void tbDescription_TextChanged(object sender, System.EventArgs e)
        {
            ((WorksheetInfo)canvasInfo[GetKey()]).Description = tbDescription.Text;
        }

        private void tbCompany_TextChanged(object sender, System.EventArgs e)
        {
            ((WorksheetInfo)canvasInfo[GetKey()]).Company = tbCompany.Text;
        }

        private void tbKeywords_TextChanged(object sender, System.EventArgs e)
        {
            ((WorksheetInfo)canvasInfo[GetKey()]).Keywords = tbKeywords.Text;
        }

        /// <summary>
        /// Änderungen akzeptieren
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            currentFile.pageState = canvasEditStatus;
            // A new dictionary replaces the old one, so a language that is missing from canvasInfo
            // or left entirely empty is removed from the worksheet.
            currentFile.MetaData = new Dictionary<string, WorksheetInfo>();
            // The rows are visited from last to first, and each kept entry is stored under its
            // language code.
            for (int i = GlobalParams.AvailableLanguages.GetLength(0) - 1; i >= 0; i--)
            {
                if (canvasInfo.ContainsKey(GlobalParams.AvailableLanguages[i, 0]))
                {
                    WorksheetInfo toAdd = (WorksheetInfo)canvasInfo[GlobalParams.AvailableLanguages[i, 0]];
                    if (((toAdd != null)))
                    {
                        // An entry is kept when at least one of its six fields is neither null nor
                        // empty. Example: only Keywords set to "x" keeps it; all fields empty
                        // drops it.
                        if ((!string.IsNullOrEmpty(toAdd.Title) || !string.IsNullOrEmpty(toAdd.Author) || !string.IsNullOrEmpty(toAdd.Translator) || !string.IsNullOrEmpty(toAdd.Description) || !string.IsNullOrEmpty(toAdd.Company) || !string.IsNullOrEmpty(toAdd.Keywords)))
                        {
                            currentFile.MetaData.Add(GlobalParams.AvailableLanguages[i, 0], new WorksheetInfo(toAdd));
                        }
                    }
                }
            }
            // Setting DialogResult on a modally shown form closes it and passes OK to the caller.
            DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Änderungen verwerfen.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Steuerelemente an die Fenstergröße anpassen.
        /// </summary>
        private void FileProperties_Resize(object sender, EventArgs e)
        {
            // After the margin is taken off, the width is split 2:5 for labels and 3:5 for fields
            // by integer division. Example: a width of 240 and a margin of 4 leave 236, which
            // gives 94 for labels and 141 for fields.
            int labelWidth = 2 * (this.Width - GlobalParams.ScreenFactorAccept(4)) / 5;
            int fieldWidth = 3 * (this.Width - GlobalParams.ScreenFactorAccept(4)) / 5;
            int labelLeft = GlobalParams.ScreenFactorAccept(2);
            int fieldLeft = labelWidth + GlobalParams.ScreenFactorAccept(2);
            // The description box gets whatever height remains after the other ten single-line
            // fields and the spacing; it can go negative on a short form.
            int descriptionHeight = this.Height - (cbLanguage.Height + tbTitle.Height + tbAuthor.Height + tbTranslator.Height + tbCompany.Height + tbKeywords.Height + tbName.Height + tbType.Height + tbSize.Height + tbLocation.Height + GlobalParams.ScreenFactorAccept(22));
            lblChooseLanguage.Size = new Size(labelWidth, lblChooseLanguage.Height);
            cbLanguage.Size = new Size(fieldWidth, cbLanguage.Height);
            lblChooseLanguage.Location = new Point(labelLeft, GlobalParams.ScreenFactorAccept(2));
            cbLanguage.Location = new Point(fieldLeft, GlobalParams.ScreenFactorAccept(2));
            lblTitle.Size = new Size(labelWidth, lblTitle.Height);
            tbTitle.Size = new Size(fieldWidth, tbTitle.Height);
            // Each row is placed at the Bottom of the control above plus a gap, so these
            // statements must run top to bottom; the description's height also shifts every row
            // below it.
            lblTitle.Location = new Point(labelLeft, cbLanguage.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbTitle.Location = new Point(fieldLeft, cbLanguage.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblAuthor.Size = new Size(labelWidth, lblAuthor.Height);
            tbAuthor.Size = new Size(fieldWidth, tbAuthor.Height);
            lblAuthor.Location = new Point(labelLeft, tbTitle.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbAuthor.Location = new Point(fieldLeft, tbTitle.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblTranslator.Size = new Size(labelWidth, lblTranslator.Height);
            tbTranslator.Size = new Size(fieldWidth, tbTranslator.Height);
            lblTranslator.Location = new Point(labelLeft, tbAuthor.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbTranslator.Location = new Point(fieldLeft, tbAuthor.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblDescription.Size = new Size(labelWidth, lblDescription.Height);
            // The description height is clamped so it is never smaller than one single-line field,
            // using tbTranslator's height as the minimum.
            tbDescription.Size = new Size(fieldWidth, descriptionHeight >= tbTranslator.Height ? descriptionHeight : tbTranslator.Height);
            lblDescription.Location = new Point(labelLeft, tbTranslator.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbDescription.Location = new Point(fieldLeft, tbTranslator.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblCompany.Size = new Size(labelWidth, lblCompany.Height);
            tbCompany.Size = new Size(fieldWidth, tbCompany.Height);
            lblCompany.Location = new Point(labelLeft, tbDescription.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbCompany.Location = new Point(fieldLeft, tbDescription.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblKeywords.Size = new Size(labelWidth, lblKeywords.Height);
            tbKeywords.Size = new Size(fieldWidth, tbKeywords.Height);
            lblKeywords.Location = new Point(labelLeft, tbCompany.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbKeywords.Location = new Point(fieldLeft, tbCompany.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblName.Size = new Size(labelWidth, lblName.Height);
            tbName.Size = new Size(fieldWidth, tbName.Height);
            lblName.Location = new Point(labelLeft, tbKeywords.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbName.Location = new Point(fieldLeft, tbKeywords.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblType.Size = new Size(labelWidth, lblType.Height);
            tbType.Size = new Size(fieldWidth, tbType.Height);
            lblType.Location = new Point(labelLeft, tbName.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbType.Location = new Point(fieldLeft, tbName.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblSize.Size = new Size(labelWidth, lblSize.Height);
            tbSize.Size = new Size(fieldWidth, tbSize.Height);
            lblSize.Location = new Point(labelLeft, tbType.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbSize.Location = new Point(fieldLeft, tbType.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblLocation.Size = new Size(labelWidth, lblLocation.Height);
            tbLocation.Size = new Size(fieldWidth, tbLocation.Height);
            lblLocation.Location = new Point(labelLeft, tbSize.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbLocation.Location = new Point(fieldLeft, tbSize.Bottom + GlobalParams.ScreenFactorAccept(2));
        }
    }
}
