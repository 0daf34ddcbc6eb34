/*
 * Edits a worksheet's per-language metadata and shows read-only file details. Load copies each
 * language's stored WorksheetInfo into infoByLanguage, fills the language list, picks a starting
 * language and fills the name, type, size and location boxes. Choosing a language reloads the six
 * edit boxes from infoByLanguage, and each box's TextChanged handler writes back into the selected
 * language's entry, creating an empty one on demand. OK rebuilds the worksheet's MetaData from
 * entries that have at least one non-empty field; Cancel leaves MetaData as it was. Resize stacks
 * the rows in two columns sized to the form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using TalviMex.Control;
using TalviMex.Manager;

public sealed class WorksheetPropertiesForm : System.Windows.Forms.Form
{
	private IContainer components;
	private MainMenu mainMenu;
	private DynamicLabel languageLabel;
	private ComboBox languageComboBox;
	private TextBox titleTextBox;
	private TextBox authorTextBox;
	private TextBox descriptionTextBox;
	private TextBox companyTextBox;
	private TextBox keywordsTextBox;
	private DynamicLabel titleLabel;
	private DynamicLabel authorLabel;
	private DynamicLabel descriptionLabel;
	private DynamicLabel companyLabel;
	private DynamicLabel keywordsLabel;
	private MenuItem okMenuItem;
	private MenuItem cancelMenuItem;
	private DynamicLabel nameLabel;
	private DynamicLabel typeLabel;
	private DynamicLabel sizeLabel;
	private DynamicLabel locationLabel;
	private TextBox nameTextBox;
	private TextBox typeTextBox;
	private TextBox sizeTextBox;
	private TextBox locationTextBox;
	private TextBox translatorTextBox;
	private DynamicLabel translatorLabel;
	/// <summary>
	/// Must be assigned before the form loads, because Load reads it without a null check.
	/// </summary>
	public Worksheet worksheet;
	/// <summary>
	/// Maps a language code from column 0 of AvailableLanguages to the WorksheetInfo being edited;
	/// it is rebuilt on every Load.
	/// </summary>
	public Hashtable infoByLanguage;
	/// <summary>
	/// This is the worksheet's pageState captured at Load and written back on OK.
	/// </summary>
	public WorksheetEditStatus savedEditStatus;

	public WorksheetPropertiesForm()
	{
		this.InitializeComponent();
		// Each caption is its GUI string followed by the same decoded suffix.
		this.languageLabel.Text = GlobalParams.StringsGUI[204] + StringLookup.GetString(-1722070645);
		this.keywordsLabel.Text = GlobalParams.StringsGUI[206] + StringLookup.GetString(-1722070645);
		this.companyLabel.Text = GlobalParams.StringsGUI[207] + StringLookup.GetString(-1722070645);
		this.descriptionLabel.Text = GlobalParams.StringsGUI[189] + StringLookup.GetString(-1722070645);
		this.authorLabel.Text = GlobalParams.StringsGUI[1] + StringLookup.GetString(-1722070645);
		this.translatorLabel.Text = GlobalParams.StringsGUI[98] + StringLookup.GetString(-1722070645);
		this.titleLabel.Text = GlobalParams.StringsGUI[208] + StringLookup.GetString(-1722070645);
		this.typeLabel.Text = GlobalParams.StringsGUI[210] + StringLookup.GetString(-1722070645);
		this.sizeLabel.Text = GlobalParams.StringsGUI[211] + StringLookup.GetString(-1722070645);
		this.locationLabel.Text = GlobalParams.StringsGUI[212] + StringLookup.GetString(-1722070645);
		this.nameLabel.Text = GlobalParams.StringsGUI[213] + StringLookup.GetString(-1722070645);
		this.okMenuItem.Text = GlobalParams.StringsGUI[157];
		this.cancelMenuItem.Text = GlobalParams.StringsGUI[158];
		this.Text = GlobalParams.StringsGUI[217];
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The fixed positions and sizes set here are replaced by WorksheetPropertiesForm_Resize
	/// whenever the form is resized.
	/// </summary>
	private void InitializeComponent()
	{
		this.mainMenu = new MainMenu();
		this.okMenuItem = new MenuItem();
		this.cancelMenuItem = new MenuItem();
		this.languageLabel = new DynamicLabel();
		this.languageComboBox = new ComboBox();
		this.titleTextBox = new TextBox();
		this.authorTextBox = new TextBox();
		this.descriptionTextBox = new TextBox();
		this.companyTextBox = new TextBox();
		this.keywordsTextBox = new TextBox();
		this.titleLabel = new DynamicLabel();
		this.authorLabel = new DynamicLabel();
		this.descriptionLabel = new DynamicLabel();
		this.companyLabel = new DynamicLabel();
		this.keywordsLabel = new DynamicLabel();
		this.nameLabel = new DynamicLabel();
		this.typeLabel = new DynamicLabel();
		this.sizeLabel = new DynamicLabel();
		this.locationLabel = new DynamicLabel();
		this.nameTextBox = new TextBox();
		this.typeTextBox = new TextBox();
		this.sizeTextBox = new TextBox();
		this.locationTextBox = new TextBox();
		this.translatorTextBox = new TextBox();
		this.translatorLabel = new DynamicLabel();
		this.SuspendLayout();
		this.mainMenu.MenuItems.Add(this.okMenuItem);
		this.mainMenu.MenuItems.Add(this.cancelMenuItem);
		this.okMenuItem.Text = string.Empty;
		this.okMenuItem.Click += new EventHandler(this.okMenuItem_Click);
		this.cancelMenuItem.Text = string.Empty;
		this.cancelMenuItem.Click += new EventHandler(this.cancelMenuItem_Click);
		this.languageLabel.Location = new Point(3, 3);
		this.languageLabel.Name = StringLookup.GetString(-1722071686);
		this.languageLabel.Size = new Size(87, 22);
		this.languageLabel.TabIndex = 0;
		this.languageLabel.TabStop = false;
		this.languageComboBox.Location = new Point(96, 3);
		this.languageComboBox.Name = StringLookup.GetString(-1722071726);
		this.languageComboBox.Size = new Size(141, 22);
		this.languageComboBox.TabIndex = 1;
		this.languageComboBox.SelectedIndexChanged += new EventHandler(this.languageComboBox_SelectedIndexChanged);
		this.titleTextBox.Location = new Point(96, 28);
		this.titleTextBox.Name = StringLookup.GetString(-1722071731);
		this.titleTextBox.Size = new Size(141, 21);
		this.titleTextBox.TabIndex = 2;
		this.titleTextBox.TextChanged += new EventHandler(this.titleTextBox_TextChanged);
		this.authorTextBox.Location = new Point(96, 51);
		this.authorTextBox.Name = StringLookup.GetString(-1722069741);
		this.authorTextBox.Size = new Size(141, 21);
		this.authorTextBox.TabIndex = 3;
		this.authorTextBox.TextChanged += new EventHandler(this.authorTextBox_TextChanged);
		this.descriptionTextBox.Location = new Point(96, 97);
		this.descriptionTextBox.Multiline = true;
		this.descriptionTextBox.Name = StringLookup.GetString(-1722069760);
		this.descriptionTextBox.ScrollBars = ScrollBars.Vertical;
		this.descriptionTextBox.Size = new Size(141, 21);
		this.descriptionTextBox.TabIndex = 4;
		this.descriptionTextBox.TextChanged += new EventHandler(this.descriptionTextBox_TextChanged);
		this.companyTextBox.Location = new Point(96, 120);
		this.companyTextBox.Name = StringLookup.GetString(-1722071885);
		this.companyTextBox.Size = new Size(141, 21);
		this.companyTextBox.TabIndex = 5;
		this.companyTextBox.TextChanged += new EventHandler(this.companyTextBox_TextChanged);
		this.keywordsTextBox.Location = new Point(96, 143);
		this.keywordsTextBox.Name = StringLookup.GetString(-1722071901);
		this.keywordsTextBox.Size = new Size(141, 21);
		this.keywordsTextBox.TabIndex = 6;
		this.keywordsTextBox.TextChanged += new EventHandler(this.keywordsTextBox_TextChanged);
		this.titleLabel.Location = new Point(3, 27);
		this.titleLabel.Name = StringLookup.GetString(-1722071918);
		this.titleLabel.Size = new Size(87, 22);
		this.titleLabel.TabIndex = 0;
		this.titleLabel.TabStop = false;
		this.authorLabel.Location = new Point(3, 50);
		this.authorLabel.Name = StringLookup.GetString(-1722069562);
		this.authorLabel.Size = new Size(87, 22);
		this.authorLabel.TabIndex = 0;
		this.authorLabel.TabStop = false;
		this.descriptionLabel.Location = new Point(3, 97);
		this.descriptionLabel.Name = StringLookup.GetString(-1722069724);
		this.descriptionLabel.Size = new Size(87, 22);
		this.descriptionLabel.TabIndex = 0;
		this.descriptionLabel.TabStop = false;
		this.companyLabel.Location = new Point(3, 119);
		this.companyLabel.Name = StringLookup.GetString(-1722071933);
		this.companyLabel.Size = new Size(87, 22);
		this.companyLabel.TabIndex = 0;
		this.companyLabel.TabStop = false;
		this.keywordsLabel.Location = new Point(3, 142);
		this.keywordsLabel.Name = StringLookup.GetString(-1722071822);
		this.keywordsLabel.Size = new Size(87, 22);
		this.keywordsLabel.TabIndex = 0;
		this.keywordsLabel.TabStop = false;
		this.nameLabel.Location = new Point(3, 166);
		this.nameLabel.Name = StringLookup.GetString(-1722071828);
		this.nameLabel.Size = new Size(87, 22);
		this.nameLabel.TabIndex = 0;
		this.nameLabel.TabStop = false;
		this.typeLabel.Location = new Point(3, 190);
		this.typeLabel.Name = StringLookup.GetString(-1722071854);
		this.typeLabel.Size = new Size(87, 22);
		this.typeLabel.TabIndex = 0;
		this.typeLabel.TabStop = false;
		this.sizeLabel.Location = new Point(3, 214);
		this.sizeLabel.Name = StringLookup.GetString(-1722071872);
		this.sizeLabel.Size = new Size(87, 22);
		this.sizeLabel.TabIndex = 0;
		this.sizeLabel.TabStop = false;
		this.locationLabel.Location = new Point(3, 238);
		this.locationLabel.Name = StringLookup.GetString(-1722072010);
		this.locationLabel.Size = new Size(87, 22);
		this.locationLabel.TabIndex = 0;
		this.locationLabel.TabStop = false;
		this.nameTextBox.Location = new Point(96, 167);
		this.nameTextBox.Name = StringLookup.GetString(-1722072032);
		this.nameTextBox.ReadOnly = true;
		this.nameTextBox.Size = new Size(141, 21);
		this.nameTextBox.TabIndex = 7;
		this.typeTextBox.Location = new Point(96, 191);
		this.typeTextBox.Name = StringLookup.GetString(-1722072041);
		this.typeTextBox.ReadOnly = true;
		this.typeTextBox.Size = new Size(141, 21);
		this.typeTextBox.TabIndex = 8;
		this.sizeTextBox.Location = new Point(96, 215);
		this.sizeTextBox.Name = StringLookup.GetString(-1722072038);
		this.sizeTextBox.ReadOnly = true;
		this.sizeTextBox.Size = new Size(141, 21);
		this.sizeTextBox.TabIndex = 9;
		this.locationTextBox.Location = new Point(96, 239);
		this.locationTextBox.Name = StringLookup.GetString(-1722072055);
		this.locationTextBox.ReadOnly = true;
		this.locationTextBox.Size = new Size(141, 21);
		this.locationTextBox.TabIndex = 10;
		this.translatorTextBox.Location = new Point(96, 74);
		this.translatorTextBox.Name = StringLookup.GetString(-1722071944);
		this.translatorTextBox.Size = new Size(141, 21);
		this.translatorTextBox.TabIndex = 3;
		this.translatorTextBox.TextChanged += new EventHandler(this.translatorTextBox_TextChanged);
		this.translatorLabel.Location = new Point(3, 73);
		this.translatorLabel.Name = StringLookup.GetString(-1722071979);
		this.translatorLabel.Size = new Size(87, 22);
		this.translatorLabel.TabIndex = 0;
		this.translatorLabel.TabStop = false;
		base.AutoScaleDimensions = new SizeF(96f, 96f);
		base.AutoScaleMode = AutoScaleMode.Dpi;
		base.AutoScroll = true;
		base.ClientSize = new Size(240, 268);
		base.Controls.Add(this.descriptionTextBox);
		base.Controls.Add(this.locationTextBox);
		base.Controls.Add(this.sizeTextBox);
		base.Controls.Add(this.typeTextBox);
		base.Controls.Add(this.nameTextBox);
		base.Controls.Add(this.keywordsTextBox);
		base.Controls.Add(this.companyTextBox);
		base.Controls.Add(this.translatorTextBox);
		base.Controls.Add(this.authorTextBox);
		base.Controls.Add(this.titleTextBox);
		base.Controls.Add(this.languageComboBox);
		base.Controls.Add(this.locationLabel);
		base.Controls.Add(this.sizeLabel);
		base.Controls.Add(this.typeLabel);
		base.Controls.Add(this.nameLabel);
		base.Controls.Add(this.keywordsLabel);
		base.Controls.Add(this.companyLabel);
		base.Controls.Add(this.descriptionLabel);
		base.Controls.Add(this.translatorLabel);
		base.Controls.Add(this.authorLabel);
		base.Controls.Add(this.titleLabel);
		base.Controls.Add(this.languageLabel);
		this.Menu = this.mainMenu;
		this.Name = StringLookup.GetString(-1722071999);
		this.Load += new EventHandler(this.WorksheetPropertiesForm_Load);
		this.Resize += new EventHandler(this.WorksheetPropertiesForm_Resize);
		this.ResumeLayout(false);
	}

	private void WorksheetPropertiesForm_Load(object sender, EventArgs e)
	{
		// The page state is captured before any edits so that OK can put it back.
		this.savedEditStatus = this.worksheet.pageState;
		this.infoByLanguage = new System.Collections.Hashtable();
		bool defaultHasInfo = false;
		bool currentHasInfo = false;
		int defaultIndex = -1;
		int currentIndex = -1;
		int lastWithInfo = -1;
		// Combo item indexes equal AvailableLanguages row indexes, and GetSelectedLanguage and the
		// selection handler rely on that to map back to a code.
		for (int i = 0; i < GlobalParams.AvailableLanguages.GetLength(0); i++)
		{
			if (this.worksheet.MetaData.ContainsKey(GlobalParams.AvailableLanguages[i, 0]))
			{
				lastWithInfo = i;
				// The entry is a new WorksheetInfo built from the stored one; the worksheet's own
				// MetaData is replaced only on OK.
				this.infoByLanguage.Add(GlobalParams.AvailableLanguages[i, 0], new WorksheetInfo(this.worksheet.MetaData[GlobalParams.AvailableLanguages[i, 0]]));
			}
			// This flags the row whose code equals a fixed default language code, and notes
			// whether that row has stored info.
			if (GlobalParams.AvailableLanguages[i, 0] == StringLookup.GetString(-1722071108))
			{
				defaultIndex = i;
				if (lastWithInfo == i)
				{
					defaultHasInfo = true;
				}
			}
			if (GlobalParams.AvailableLanguages[i, 0] == GlobalParams.CurLang3Letter)
			{
				currentIndex = i;
				if (lastWithInfo == i)
				{
					currentHasInfo = true;
				}
			}
			this.languageComboBox.Items.Add(GlobalParams.AvailableLanguages[i, 1]);
		}
		// The priority is the current language if it has info or no language has any, then the
		// default language if it has info, then the last row with info, else row 0. For example,
		// if neither the current nor the default language has info and rows 2 and 5 do, row 5 is
		// chosen.
		if (currentIndex != -1 && (currentHasInfo || lastWithInfo == -1))
		{
			// Setting SelectedIndex raises languageComboBox_SelectedIndexChanged, which fills the
			// edit boxes.
			this.languageComboBox.SelectedIndex = currentIndex;
		}
		else if (defaultIndex != -1 && defaultHasInfo)
		{
			this.languageComboBox.SelectedIndex = defaultIndex;
		}
		else
		{
			// With an empty language table nothing is selected and the edit boxes stay blank.
			if (this.languageComboBox.Items.Count > 0)
			{
				this.languageComboBox.SelectedIndex = ((lastWithInfo > -1) ? lastWithInfo : 0);
			}
		}
		int nameDot = this.worksheet.Title.LastIndexOf('.');
		// The name is the title up to its last dot, so "a.b.c" shows as "a.b".
		this.nameTextBox.Text = ((nameDot == -1) ? this.worksheet.Title : this.worksheet.Title.Substring(0, nameDot));
		this.locationTextBox.Text = this.worksheet.FileName;
		if (System.IO.File.Exists(this.locationTextBox.Text))
		{
			// The size is read from disk only when the worksheet's file is there.
			long fileLength = new System.IO.FileInfo(this.locationTextBox.Text).Length;
			// This shows the formatted size, then the exact byte count between decoded separators.
			this.sizeTextBox.Text = MathMethods.IntToFileSize(fileLength) + StringLookup.GetString(-1722070831) + fileLength.ToString() + StringLookup.GetString(-1722071130);
		}
		int extensionDot = this.worksheet.Title.LastIndexOf('.');
		// A title with no dot leaves the type blank; the early return is safe because nothing
		// follows.
		if (extensionDot == -1)
		{
			this.typeTextBox.Text = string.Empty;
			return;
		}
		// The extension keeps its leading dot and is lower-cased before the file-type lookup.
		string extension = this.worksheet.Title.ToLower().Substring(extensionDot);
		this.typeTextBox.Text = DataFiles.GetFileTypeDescriptionByExtension(extension) + StringLookup.GetString(-1722071127) + extension + StringLookup.GetString(-1722070990);
	}

	private void AddEmptyInfo(string language)
	{
		this.infoByLanguage.Add(language, new WorksheetInfo());
	}

	/// <summary>
	/// The entry is created on demand so the TextChanged handlers can always cast and assign
	/// without a null result.
	/// </summary>
	private string GetSelectedLanguage()
	{
		string language = GlobalParams.AvailableLanguages[this.languageComboBox.SelectedIndex, 0];
		if (!this.infoByLanguage.ContainsKey(language))
		{
			this.AddEmptyInfo(language);
		}
		return language;
	}

	/// <summary>
	/// This also runs during Load. Setting the boxes raises their TextChanged handlers whenever the
	/// text differs, which write the same values back into the selected entry.
	/// </summary>
	private void languageComboBox_SelectedIndexChanged(object sender, EventArgs e)
	{
		string language = GlobalParams.AvailableLanguages[this.languageComboBox.SelectedIndex, 0];
		// A language with no entry gets blank boxes; no entry is added here.
		if (this.worksheet != null && this.infoByLanguage.ContainsKey(language))
		{
			WorksheetInfo info = (WorksheetInfo)this.infoByLanguage[language];
			this.titleTextBox.Text = info.Title;
			this.authorTextBox.Text = info.Author;
			this.translatorTextBox.Text = info.Translator;
			this.descriptionTextBox.Text = info.Description;
			this.companyTextBox.Text = info.Company;
			this.keywordsTextBox.Text = info.Keywords;
		}
		else
		{
			this.titleTextBox.Text = string.Empty;
			this.authorTextBox.Text = string.Empty;
			this.translatorTextBox.Text = string.Empty;
			this.descriptionTextBox.Text = string.Empty;
			this.companyTextBox.Text = string.Empty;
			this.keywordsTextBox.Text = string.Empty;
		}
	}

	/// <summary>
	/// Each box handler writes its text to the matching field of the selected language's entry.
	/// </summary>
	private void titleTextBox_TextChanged(object sender, EventArgs e)
	{
		((WorksheetInfo)this.infoByLanguage[this.GetSelectedLanguage()]).Title = this.titleTextBox.Text;
	}

	private void authorTextBox_TextChanged(object sender, EventArgs e)
	{
		((WorksheetInfo)this.infoByLanguage[this.GetSelectedLanguage()]).Author = this.authorTextBox.Text;
	}

	private void translatorTextBox_TextChanged(object sender, EventArgs e)
	{
		((WorksheetInfo)this.infoByLanguage[this.GetSelectedLanguage()]).Translator = this.translatorTextBox.Text;
	}

	private void descriptionTextBox_TextChanged(object sender, EventArgs e)
	{
		((WorksheetInfo)this.infoByLanguage[this.GetSelectedLanguage()]).Description = this.descriptionTextBox.Text;
	}

	private void companyTextBox_TextChanged(object sender, EventArgs e)
	{
		((WorksheetInfo)this.infoByLanguage[this.GetSelectedLanguage()]).Company = this.companyTextBox.Text;
	}

	private void keywordsTextBox_TextChanged(object sender, EventArgs e)
	{
		((WorksheetInfo)this.infoByLanguage[this.GetSelectedLanguage()]).Keywords = this.keywordsTextBox.Text;
	}

	/// <summary>
	/// MetaData is replaced by a new dictionary, so languages whose six fields are all null or
	/// empty are dropped. Rows are visited from last to first.
	/// </summary>
	private void okMenuItem_Click(object sender, EventArgs e)
	{
		this.worksheet.pageState = this.savedEditStatus;
		this.worksheet.MetaData = new Dictionary<string, WorksheetInfo>();
		for (int i = GlobalParams.AvailableLanguages.GetLength(0) - 1; i >= 0; i--)
		{
			if (this.infoByLanguage.ContainsKey(GlobalParams.AvailableLanguages[i, 0]))
			{
				WorksheetInfo info = (WorksheetInfo)this.infoByLanguage[GlobalParams.AvailableLanguages[i, 0]];
				if (info != null && (!string.IsNullOrEmpty(info.Title) || !string.IsNullOrEmpty(info.Author) || !string.IsNullOrEmpty(info.Translator) || !string.IsNullOrEmpty(info.Description) || !string.IsNullOrEmpty(info.Company) || !string.IsNullOrEmpty(info.Keywords)))
				{
					// A new WorksheetInfo is built from the edited entry before it is stored.
					this.worksheet.MetaData.Add(GlobalParams.AvailableLanguages[i, 0], new WorksheetInfo(info));
				}
			}
		}
		// Setting DialogResult closes the modal dialog with OK.
		this.DialogResult = DialogResult.OK;
	}

	private void cancelMenuItem_Click(object sender, EventArgs e)
	{
		this.DialogResult = DialogResult.Cancel;
	}

	/// <summary>
	/// Labels take two fifths and fields three fifths of the width less a margin. For example, a
	/// width of 240 with ScreenFactorAccept(4) returning 4 gives 236, so labels are 94 wide and
	/// fields 141.
	/// </summary>
	private void WorksheetPropertiesForm_Resize(object sender, EventArgs e)
	{
		int labelWidth = 2 * (this.Width - GlobalParams.ScreenFactorAccept(4)) / 5;
		int fieldWidth = 3 * (this.Width - GlobalParams.ScreenFactorAccept(4)) / 5;
		int labelLeft = GlobalParams.ScreenFactorAccept(2);
		int fieldLeft = labelWidth + GlobalParams.ScreenFactorAccept(2);
		// The description box gets whatever height is left after the other fixed-height rows and
		// the margins.
		int descriptionHeight = this.Height - (this.languageComboBox.Height + this.titleTextBox.Height + this.authorTextBox.Height + this.translatorTextBox.Height + this.companyTextBox.Height + this.keywordsTextBox.Height + this.nameTextBox.Height + this.typeTextBox.Height + this.sizeTextBox.Height + this.locationTextBox.Height + GlobalParams.ScreenFactorAccept(22));
		this.languageLabel.Size = new Size(labelWidth, this.languageLabel.Height);
		this.languageComboBox.Size = new Size(fieldWidth, this.languageComboBox.Height);
		this.languageLabel.Location = new Point(labelLeft, GlobalParams.ScreenFactorAccept(2));
		this.languageComboBox.Location = new Point(fieldLeft, GlobalParams.ScreenFactorAccept(2));
		this.titleLabel.Size = new Size(labelWidth, this.titleLabel.Height);
		this.titleTextBox.Size = new Size(fieldWidth, this.titleTextBox.Height);
		// Each row is placed below the previous row's Bottom plus a gap, so the rows must be
		// positioned top to bottom in this order.
		this.titleLabel.Location = new Point(labelLeft, this.languageComboBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.titleTextBox.Location = new Point(fieldLeft, this.languageComboBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.authorLabel.Size = new Size(labelWidth, this.authorLabel.Height);
		this.authorTextBox.Size = new Size(fieldWidth, this.authorTextBox.Height);
		this.authorLabel.Location = new Point(labelLeft, this.titleTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.authorTextBox.Location = new Point(fieldLeft, this.titleTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.translatorLabel.Size = new Size(labelWidth, this.translatorLabel.Height);
		this.translatorTextBox.Size = new Size(fieldWidth, this.translatorTextBox.Height);
		this.translatorLabel.Location = new Point(labelLeft, this.authorTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.translatorTextBox.Location = new Point(fieldLeft, this.authorTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.descriptionLabel.Size = new Size(labelWidth, this.descriptionLabel.Height);
		// The description height never drops below one text-box height, so the box cannot collapse
		// on short screens.
		this.descriptionTextBox.Size = new Size(fieldWidth, (descriptionHeight >= this.translatorTextBox.Height) ? descriptionHeight : this.translatorTextBox.Height);
		this.descriptionLabel.Location = new Point(labelLeft, this.translatorTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.descriptionTextBox.Location = new Point(fieldLeft, this.translatorTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.companyLabel.Size = new Size(labelWidth, this.companyLabel.Height);
		this.companyTextBox.Size = new Size(fieldWidth, this.companyTextBox.Height);
		this.companyLabel.Location = new Point(labelLeft, this.descriptionTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.companyTextBox.Location = new Point(fieldLeft, this.descriptionTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.keywordsLabel.Size = new Size(labelWidth, this.keywordsLabel.Height);
		this.keywordsTextBox.Size = new Size(fieldWidth, this.keywordsTextBox.Height);
		this.keywordsLabel.Location = new Point(labelLeft, this.companyTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.keywordsTextBox.Location = new Point(fieldLeft, this.companyTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.nameLabel.Size = new Size(labelWidth, this.nameLabel.Height);
		this.nameTextBox.Size = new Size(fieldWidth, this.nameTextBox.Height);
		this.nameLabel.Location = new Point(labelLeft, this.keywordsTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.nameTextBox.Location = new Point(fieldLeft, this.keywordsTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.typeLabel.Size = new Size(labelWidth, this.typeLabel.Height);
		this.typeTextBox.Size = new Size(fieldWidth, this.typeTextBox.Height);
		this.typeLabel.Location = new Point(labelLeft, this.nameTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.typeTextBox.Location = new Point(fieldLeft, this.nameTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.sizeLabel.Size = new Size(labelWidth, this.sizeLabel.Height);
		this.sizeTextBox.Size = new Size(fieldWidth, this.sizeTextBox.Height);
		this.sizeLabel.Location = new Point(labelLeft, this.typeTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.sizeTextBox.Location = new Point(fieldLeft, this.typeTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.locationLabel.Size = new Size(labelWidth, this.locationLabel.Height);
		this.locationTextBox.Size = new Size(fieldWidth, this.locationTextBox.Height);
		this.locationLabel.Location = new Point(labelLeft, this.sizeTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		this.locationTextBox.Location = new Point(fieldLeft, this.sizeTextBox.Bottom + GlobalParams.ScreenFactorAccept(2));
	}
}
