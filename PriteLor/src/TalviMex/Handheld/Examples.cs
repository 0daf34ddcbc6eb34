/*
 * Builds a dialog that lets the user pick one of the example worksheets stored in the examples
 * folder beside the application. On load, each worksheet file is opened only to read its
 * per-language metadata; the language to show is chosen and a sorted list item is built from it.
 * Picking an item fills the title, description and author fields and sets FileToOpen. The Open and
 * Cancel menu items only set DialogResult, so the caller reads FileToOpen after an OK result.
 * Resize lays the controls out in one column to fit the screen.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using TalviMex.Manager;
using TalviMex.Control;
using TalviMex.Math;
using System.Collections.Generic;
using System.Collections;


namespace TalviMex.Handheld
{
    public class Examples : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the path of the selected example; it stays empty until an item is selected and
        /// keeps the last selection even after Cancel.
        /// </summary>
        public string FileToOpen;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;

        private VariousList lbExamples;
        private TextBox tbDescription;
        private TextBox tbAuthorCompany;
        private DynamicLabel lblDescription;
        private MenuItem bnOpen;
        private MenuItem bnCancel;
        private DynamicLabel lbTitle;
        private DynamicLabel lblAuthorCompany;
        private DynamicLabel lblAvailableExamples;

        /// <summary>
        /// Captions are taken from the shared GUI string table, so they follow the interface
        /// language rather than the designer text.
        /// </summary>
        public Examples()
        {
            InitializeComponent();
            lblAvailableExamples.Text = GlobalParams.StringsGUI[218] + ":";
            lblDescription.Text = GlobalParams.StringsGUI[189] + ":";
            lblAuthorCompany.Text = GlobalParams.StringsGUI[1] + " (" + GlobalParams.StringsGUI[207] + ") / " + GlobalParams.StringsGUI[98] + ":";
            bnOpen.Text = GlobalParams.StringsGUI[164];
            bnCancel.Text = GlobalParams.StringsGUI[158];

            this.Text = GlobalParams.StringsGUI[219] + ":";

            FileToOpen = string.Empty;
        }

        /// <summary>
        /// Automatic recalculation is turned off while the example files are opened and is restored
        /// in finally, including on the early return and on an exception. If the examples folder is
        /// missing, the list stays empty. The folder path is made by plain concatenation, so
        /// ApplicationPath must end with a separator.
        /// </summary>
        private void Examples_Load(object sender, EventArgs e)
        {
            bool prevIsAutoReCalc = GlobalParams.IsAutoReCalc;
            try
            {
                GlobalParams.IsAutoReCalc = false;

                if (!System.IO.Directory.Exists(GlobalParams.ApplicationPath + "examples"))
                    return;

                Worksheet tempWorksheet;
                Hashtable[] tempLocalizedInfo;
                int[] tempChosenLocalize;
                string[] tempPathParts;
                string tempText;
                WorksheetInfo metaInfo;
                string[] tempExFiles = System.IO.Directory.GetFiles(GlobalParams.ApplicationPath + "examples", "*.sm");
                List<ListBoxItemExample> itemsList = new List<ListBoxItemExample>();

                tempLocalizedInfo = new Hashtable[tempExFiles.Length];
                tempChosenLocalize = new int[tempExFiles.Length];

                for (int i = 0; i < tempExFiles.Length; i++)
                {
                    tempLocalizedInfo[i] = new Hashtable();
                    tempWorksheet = new Worksheet();
                    tempWorksheet.OpenXML(tempExFiles[i], true, true);
                    int engLang = -1;
                    int curLang = -1;
                    int availableLang = -1;
                    // Scans the language table backwards, so availableLang ends on the
                    // lowest-indexed language the file contains. Each match stores a new
                    // WorksheetInfo built from the file's entry for that language.
                    for (int j = GlobalParams.AvailableLanguages.GetLength(0) - 1; j >= 0; j--)
                        if (tempWorksheet.MetaData.ContainsKey(GlobalParams.AvailableLanguages[j, 0]))
                        {
                            availableLang = j;
                            tempLocalizedInfo[i].Add(GlobalParams.AvailableLanguages[j, 0], new WorksheetInfo(tempWorksheet.MetaData[GlobalParams.AvailableLanguages[j, 0]]));
                            if (GlobalParams.AvailableLanguages[j, 0] == "ENG")
                                engLang = j;
                            if (GlobalParams.AvailableLanguages[j, 0] == GlobalParams.CurLang3Letter)
                                curLang = j;
                        }
                    // Preference order: the current interface language, then ENG, then the first
                    // listed language found, else -1.
                    if (curLang != -1)
                        tempChosenLocalize[i] = curLang;
                    else if (engLang != -1)
                        tempChosenLocalize[i] = engLang;
                    else if (availableLang != -1)
                        tempChosenLocalize[i] = availableLang;
                    else
                        tempChosenLocalize[i] = -1;
                    if (tempChosenLocalize[i] != -1)
                        metaInfo = (WorksheetInfo)tempLocalizedInfo[i][GlobalParams.AvailableLanguages[tempChosenLocalize[i], 0]];
                    else
                    {
                        // With no known language, the bare file name becomes the title and the
                        // other fields are left empty.
                        tempPathParts = tempExFiles[i].Split(Path.DirectorySeparatorChar);
                        metaInfo = new WorksheetInfo(tempPathParts[tempPathParts.Length - 1], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                    // When the shown language is not the current one, the second column of its
                    // language row is prefixed in parentheses; e.g. with only ENG present the text
                    // is "(" + that column + ") " + title.
                    tempText = ((curLang == -1 && tempChosenLocalize[i] != -1) ? "(" + GlobalParams.AvailableLanguages[tempChosenLocalize[i], 1] + ") " : "") + metaInfo.Title;
                    itemsList.Add(new ListBoxItemExample(tempText, tempExFiles[i], metaInfo));
                }
                // Sorting uses CompareTo, which compares titles only, so a language prefix does
                // not change the order.
                itemsList.Sort();
                lbExamples.Items.AddRange(itemsList.ToArray());
                // Selecting the first item routes through the SelectedIndexChanged handler so the
                // detail fields and FileToOpen are filled without user action.
                if (lbExamples.Items.Count > 0)
                    lbExamples.SelectedIndex = 0;
            }
            finally
            {
                GlobalParams.IsAutoReCalc = prevIsAutoReCalc;
            }
        }

        /// <summary>
        /// Setting DialogResult closes a dialog shown modally; the caller then reads FileToOpen.
        /// </summary>
        private void bnOpen_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void bnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Index -1 means no selection; the fields then keep their previous values.
        /// </summary>
        private void lbExamples_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lbExamples.SelectedIndex != -1)
            {
                ListBoxItemExample ex = (ListBoxItemExample)lbExamples.Items[lbExamples.SelectedIndex];

                FileToOpen = ex.FileName;

                lbTitle.Text = ex.MetaInfo.Title;
                tbDescription.Text = ex.MetaInfo.Description;
                // The text is built as Author, then " (Company)" and " / Translator", each added
                // only when non-empty.
                tbAuthorCompany.Text = ex.MetaInfo.Author;
                if (!string.IsNullOrEmpty(ex.MetaInfo.Company))
                    tbAuthorCompany.Text += " (" + ex.MetaInfo.Company + ")";
                if (!string.IsNullOrEmpty(ex.MetaInfo.Translator))
                    tbAuthorCompany.Text += " / " + ex.MetaInfo.Translator;
            }

        }

        /// <summary>
        /// stuffHeight is the form height left after the fixed-height labels, the author box and 16
        /// scaled units of gaps. The list gets half of it, rounded down to whole items and at least
        /// one item: stuffHeight 200 with ItemHeight 18 gives 100 / 18 = 5 items, 90 pixels. The
        /// description box gets the rest (110), but never less than the author box height.
        /// </summary>
        private void Examples_Resize(object sender, EventArgs e)
        {
            int stuffHeight = this.Height - (lblAvailableExamples.Height + lbTitle.Height + lblDescription.Height + lblAuthorCompany.Height + tbAuthorCompany.Height + GlobalParams.ScreenFactorAccept(16));
            int lbExamplesHeight = (stuffHeight / 2) / lbExamples.ItemHeight * lbExamples.ItemHeight;
            lbExamplesHeight = (lbExamplesHeight >= lbExamples.ItemHeight) ? lbExamplesHeight : lbExamples.ItemHeight;

            // Each control is sized first and then placed below the Bottom of the one above with a
            // 2-unit scaled gap, so the statement order must follow the top-to-bottom order.
            lblAvailableExamples.Size = new Size(Width - GlobalParams.ScreenFactorAccept(4), lblAvailableExamples.Height);
            lblAvailableExamples.Location = new Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
            lbExamples.Size = new Size(lblAvailableExamples.Width, lbExamplesHeight);
            lbExamples.Location = new Point(lblAvailableExamples.Left, lblAvailableExamples.Bottom + GlobalParams.ScreenFactorAccept(2));
            lbTitle.Size = new Size(lblAvailableExamples.Width, lbTitle.Height);
            lbTitle.Location = new Point(lblAvailableExamples.Left, lbExamples.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblDescription.Size = new Size(lblAvailableExamples.Width, lblDescription.Height);
            lblDescription.Location = new Point(lblAvailableExamples.Left, lbTitle.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbDescription.Size = new Size(lblAvailableExamples.Width, ((stuffHeight - lbExamplesHeight) >= tbAuthorCompany.Height) ? (stuffHeight - lbExamplesHeight) : tbAuthorCompany.Height);
            tbDescription.Location = new Point(lblAvailableExamples.Left, lblDescription.Bottom + GlobalParams.ScreenFactorAccept(2));
            lblAuthorCompany.Size = new Size(lblAvailableExamples.Width, lblAuthorCompany.Height);
            lblAuthorCompany.Location = new Point(lblAvailableExamples.Left, tbDescription.Bottom + GlobalParams.ScreenFactorAccept(2));
            tbAuthorCompany.Size = new Size(lblAvailableExamples.Width, tbAuthorCompany.Height);
            tbAuthorCompany.Location = new Point(lblAvailableExamples.Left, lblAuthorCompany.Bottom + GlobalParams.ScreenFactorAccept(2));

        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Positions and sizes here are replaced by Examples_Resize, and the empty menu texts are
        /// replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.bnOpen = new System.Windows.Forms.MenuItem();
            this.bnCancel = new System.Windows.Forms.MenuItem();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.tbAuthorCompany = new System.Windows.Forms.TextBox();
            this.lblAvailableExamples = new TalviMex.Manager.DynamicLabel();
            this.lblAuthorCompany = new TalviMex.Manager.DynamicLabel();
            this.lbTitle = new TalviMex.Manager.DynamicLabel();
            this.lblDescription = new TalviMex.Manager.DynamicLabel();
            this.lbExamples = new TalviMex.Manager.VariousList();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.bnOpen);
            this.mainMenu1.MenuItems.Add(this.bnCancel);
            // 
            // bnOpen
            // 
            this.bnOpen.Text = "";
            this.bnOpen.Click += new System.EventHandler(this.bnOpen_Click);
            // 
            // bnCancel
            // 
            this.bnCancel.Text = "";
            this.bnCancel.Click += new System.EventHandler(this.bnCancel_Click);
            // 
            // tbDescription
            // 
            this.tbDescription.Location = new System.Drawing.Point(3, 150);
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.ReadOnly = true;
            this.tbDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbDescription.Size = new System.Drawing.Size(233, 71);
            this.tbDescription.TabIndex = 2;
            // 
            // tbAuthorCompany
            // 
            this.tbAuthorCompany.Location = new System.Drawing.Point(3, 244);
            this.tbAuthorCompany.Name = "tbAuthorCompany";
            this.tbAuthorCompany.ReadOnly = true;
            this.tbAuthorCompany.Size = new System.Drawing.Size(233, 21);
            this.tbAuthorCompany.TabIndex = 3;
            // 
            // lblAvailableExamples
            // 
            this.lblAvailableExamples.Location = new System.Drawing.Point(3, 4);
            this.lblAvailableExamples.Name = "lblAvailableExamples";
            this.lblAvailableExamples.Size = new System.Drawing.Size(233, 16);
            this.lblAvailableExamples.TabIndex = 7;
            // 
            // lblAuthorCompany
            // 
            this.lblAuthorCompany.Location = new System.Drawing.Point(2, 227);
            this.lblAuthorCompany.Name = "lblAuthorCompany";
            this.lblAuthorCompany.Size = new System.Drawing.Size(233, 16);
            this.lblAuthorCompany.TabIndex = 6;
            // 
            // lbTitle
            // 
            this.lbTitle.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbTitle.Location = new System.Drawing.Point(4, 107);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(233, 20);
            this.lbTitle.TabIndex = 5;
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(4, 133);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(233, 16);
            this.lblDescription.TabIndex = 4;
            // 
            // lbExamples
            // 
            this.lbExamples.Location = new System.Drawing.Point(2, 21);
            this.lbExamples.Name = "lbExamples";
            this.lbExamples.Size = new System.Drawing.Size(234, 80);
            this.lbExamples.TabIndex = 0;
            this.lbExamples.SelectedIndexChanged += new System.EventHandler(this.lbExamples_SelectedIndexChanged);
            // 
            // Examples
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.lblAvailableExamples);
            this.Controls.Add(this.lblAuthorCompany);
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.tbAuthorCompany);
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.lbExamples);
            this.Menu = this.mainMenu1;
            this.Name = "Examples";
            this.Load += new System.EventHandler(this.Examples_Load);
            this.Resize += new System.EventHandler(this.Examples_Resize);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// List entry that carries the example's file path and the metadata in the chosen language,
        /// alongside its display text.
        /// </summary>
        public class ListBoxItemExample : VariousItem, IComparable
        {
            private string fileName;
            public string FileName
            {
                get
                {
                    return fileName;
                }
                set
                {
                    fileName = value;
                }
            }

            private WorksheetInfo metaInfo;
            public WorksheetInfo MetaInfo
            {
                get
                {
                    return metaInfo;
                }
                set
                {
                    metaInfo = value;
                }
            }

            public ListBoxItemExample(string text, string fileName, WorksheetInfo metaInfo)
                : base(text, 2, 2)
            {
                this.fileName = fileName;
                this.metaInfo = metaInfo;
            }

            /// <summary>
            /// Returns the display text, including any language prefix.
            /// </summary>
            public override string ToString()
            {
                return Text;
            }

            #region IComparable Members

            /// <summary>
            /// Compares lowercased titles; any other object type counts as equal, and a null title
            /// throws.
            /// </summary>
            int IComparable.CompareTo(object obj)
            {
                if (obj is ListBoxItemExample)
                    return String.Compare(MetaInfo.Title.ToLower(), ((Examples.ListBoxItemExample)obj).MetaInfo.Title.ToLower());
                else
                    return 0;
            }

            #endregion
        }

    }
}
