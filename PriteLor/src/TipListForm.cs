/*
 * Shows a fixed list of operator tips, lets the user pick one and hands its value back to the
 * caller. On Load, FillItems localizes the form texts and adds 22 TipItem entries. AddTip builds
 * each entry from two StringsToolTip indexes, a value string and a TipCategory, and the first
 * entry is then selected. Changing the selection rewrites the read-only description box with the
 * tip text plus a note chosen by category. Choose, Return, Exit and Escape end the dialog through
 * DialogResult, and after OK the caller reads GetSelectedValue.
 */
using System;
using System.Windows.Forms;
using TalviMex.Manager;
using TalviMex.Controls;
using System.Drawing;
using System.ComponentModel;

public sealed partial class TipListForm : Form
{
	private IContainer components;
	private MainMenu mainMenu;
	private Label LabelTitle;
	private VariousList ListOperators;
	private MenuItem Menu_Choose;
	private MenuItem Menu_Exit;
	private TextBox LabelDescription;

	public TipListForm()
	{
		InitializeComponent();
		// This replaces the ItemHeight of 20 set in InitializeComponent. The Resize handler sizes
		// the list as a multiple of this height.
		ListOperators.ItemHeight = GlobalParams.ScreenFactorAccept(17);
	}

	private void TipListForm_Load(object sender, EventArgs e)
	{
		FillItems();
		// The index is set after FillItems because the list holds no items until then.
		ListOperators.SelectedIndex = 0;
	}

	private void FillItems()
	{
		// The window title joins StringsGUI[74] and StringsGUI[188] with a separator from
		// StringLookup, while LabelTitle shows only StringsGUI[188].
		Text = GlobalParams.StringsGUI[74] + StringLookup.GetString(-1722069861) + GlobalParams.StringsGUI[188];
		LabelTitle.Text = GlobalParams.StringsGUI[188];
		Menu_Choose.Text = GlobalParams.StringsGUI[89];
		Menu_Exit.Text = GlobalParams.StringsGUI[90];

		// Clearing first keeps a repeated call from adding the 22 entries twice.
		ListOperators.Items.Clear();
		AddTip(53, StringLookup.GetString(-1722066358), 129, TipCategory.Binary);
		AddTip(58, StringLookup.GetString(-1722065475), 130, TipCategory.Binary);
		AddTip(61, StringLookup.GetString(-1722072828), 131, TipCategory.Binary);
		AddTip(62, StringLookup.GetString(-1722065500), 132, TipCategory.Binary);
		AddTip(60, StringLookup.GetString(-1722065492), 133, TipCategory.Binary);
		AddTip(54, StringLookup.GetString(-1722065516), 134, TipCategory.Binary);
		AddTip(55, StringLookup.GetString(-1722065508), 135, TipCategory.Binary);
		AddTip(56, StringLookup.GetString(-1722065532), 136, TipCategory.Binary);
		AddTip(57, StringLookup.GetString(-1722065521), 137, TipCategory.Binary);
		// Only this entry and the last one are Unary. Four entries are Both and the remaining
		// sixteen are Binary.
		AddTip(59, StringLookup.GetString(-1722065418), 138, TipCategory.Unary);
		AddTip(37, StringLookup.GetString(-1722072804), 139, TipCategory.Binary);
		AddTip(40, StringLookup.GetString(-1722065410), 140, TipCategory.Binary);
		AddTip(36, StringLookup.GetString(-1722065439), 141, TipCategory.Binary);
		AddTip(31, StringLookup.GetString(-1722065432), 142, TipCategory.Both);
		AddTip(32, StringLookup.GetString(-1722069793), 143, TipCategory.Both);
		AddTip(33, StringLookup.GetString(-1722072065), 144, TipCategory.Binary);
		AddTip(35, StringLookup.GetString(-1722065456), 145, TipCategory.Binary);
		AddTip(44, StringLookup.GetString(-1722065448), 146, TipCategory.Binary);
		AddTip(30, StringLookup.GetString(-1722065472), 147, TipCategory.Both);
		AddTip(29, StringLookup.GetString(-1722065464), 148, TipCategory.Both);
		AddTip(34, StringLookup.GetString(-1722065616), 149, TipCategory.Binary);
		AddTip(52, StringLookup.GetString(-1722065605), 150, TipCategory.Unary);
	}

	/// <summary>
	/// titleIndex and descriptionIndex both index StringsToolTip. The value argument is passed to
	/// TipItem as given.
	/// </summary>
	private void AddTip(int titleIndex, string value, int descriptionIndex, TipCategory category)
	{
		string title = GlobalParams.StringsToolTip[titleIndex];
		string description = GlobalParams.StringsToolTip[descriptionIndex];
		ListOperators.Items.Add(new TipItem(title, value, description, category));
	}

	/// <summary>
	/// Reads the item at SelectedIndex and returns what its GetValue gives. Menu_Choose_Click sets
	/// OK only when SelectedIndex is above -1.
	/// </summary>
	public string GetSelectedValue()
	{
		return ((TipItem)ListOperators.Items[ListOperators.SelectedIndex]).GetValue();
	}

	private void Menu_Choose_Click(object sender, EventArgs e)
	{
		// With no selection (index -1), choosing acts like Exit and gives Cancel.
		if (ListOperators.SelectedIndex > -1)
		{
			DialogResult = DialogResult.OK;
			return;
		}
		Menu_Exit_Click(null, null);
	}

	private void Menu_Exit_Click(object sender, EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
	}

	private void ListOperators_SelectedIndexChanged(object sender, EventArgs e)
	{
		TipItem item = (TipItem)ListOperators.Items[ListOperators.SelectedIndex];
		// For example, a Both item shows its description, then the StringLookup separator, then
		// StringsToolTip[128].
		string text = item.GetDescription() + StringLookup.GetString(-1722069066);
		switch (item.GetCategory())
		{
			case TipCategory.Unary:
				text += GlobalParams.StringsToolTip[126];
				break;
			case TipCategory.Binary:
				text += GlobalParams.StringsToolTip[127];
				break;
			case TipCategory.Both:
				text += GlobalParams.StringsToolTip[128];
				break;
		}
		LabelDescription.Text = text;
	}

	private void TipListForm_Resize(object sender, EventArgs e)
	{
		LabelTitle.Location = new Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
		LabelTitle.Size = new Size(Width - GlobalParams.ScreenFactorAccept(4), LabelTitle.Height);

		ListOperators.Location = new Point(LabelTitle.Left, LabelTitle.Bottom + GlobalParams.ScreenFactorAccept(2));
		// The list shows 4 rows on PPC and 6 elsewhere. With an ItemHeight of 17 that is 68 or 102
		// pixels.
		ListOperators.Size = new Size(LabelTitle.Width,
			((GlobalParams.Platform == PlatformType.PPC) ? 4 : 6) * ListOperators.ItemHeight);

		LabelDescription.Location = new Point(LabelTitle.Left, ListOperators.Bottom + GlobalParams.ScreenFactorAccept(2));
		// The description box takes the height left below the list, less a ScreenFactorAccept(4)
		// margin.
		LabelDescription.Size = new Size(Width - GlobalParams.ScreenFactorAccept(4), Height - ListOperators.Bottom - GlobalParams.ScreenFactorAccept(4));
	}

	private void ListOperators_KeyDown(object sender, KeyEventArgs e)
	{
		// Left and Right move focus to the description box so it can be scrolled, and
		// LabelDescription_KeyDown moves it back. Return and Escape call the menu handlers, which
		// do not use their null arguments.
		if (e.KeyCode == System.Windows.Forms.Keys.Left || e.KeyCode == System.Windows.Forms.Keys.Right)
		{
			LabelDescription.Focus();
		}
		else if (e.KeyCode == System.Windows.Forms.Keys.Return)
		{
			Menu_Choose_Click(null, null);
		}
		else if (e.KeyCode == System.Windows.Forms.Keys.Escape)
		{
			Menu_Exit_Click(null, null);
		}
	}

	private void LabelDescription_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == System.Windows.Forms.Keys.Left || e.KeyCode == System.Windows.Forms.Keys.Right)
		{
			ListOperators.Focus();
		}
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
	/// FillItems overwrites the menu texts on Load, and TipListForm_Resize replaces the fixed
	/// positions and sizes set here.
	/// </summary>
	private void InitializeComponent()
	{
		mainMenu = new MainMenu();
		Menu_Choose = new MenuItem();
		Menu_Exit = new MenuItem();
		LabelTitle = new Label();
		LabelDescription = new TextBox();
		ListOperators = new VariousList();
		SuspendLayout();

		mainMenu.MenuItems.Add(Menu_Choose);
		mainMenu.MenuItems.Add(Menu_Exit);

		Menu_Choose.Text = StringLookup.GetString(-1722065629);
		Menu_Choose.Click += new EventHandler(Menu_Choose_Click);

		Menu_Exit.Text = StringLookup.GetString(-1722065640);
		Menu_Exit.Click += new EventHandler(Menu_Exit_Click);

		LabelTitle.Location = new Point(3, 1);
		LabelTitle.Name = StringLookup.GetString(-1722070607);
		LabelTitle.Size = new Size(233, 17);

		LabelDescription.Location = new Point(4, 133);
		LabelDescription.Multiline = true;
		LabelDescription.Name = StringLookup.GetString(-1722069692);
		LabelDescription.ReadOnly = true;
		LabelDescription.ScrollBars = ScrollBars.Vertical;
		LabelDescription.Size = new Size(233, 132);
		LabelDescription.TabIndex = 2;
		LabelDescription.KeyDown += new KeyEventHandler(LabelDescription_KeyDown);

		ListOperators.ItemHeight = 20;
		ListOperators.Location = new Point(3, 21);
		ListOperators.Name = StringLookup.GetString(-1722065547);
		ListOperators.SelectedIndex = 0;
		ListOperators.Size = new Size(233, 100);
		ListOperators.TabIndex = 1;
		ListOperators.Text = StringLookup.GetString(-1722066071);
		ListOperators.KeyDown += new KeyEventHandler(ListOperators_KeyDown);
		ListOperators.SelectedIndexChanged += new EventHandler(ListOperators_SelectedIndexChanged);

		AutoScaleDimensions = new SizeF(96F, 96F);
		AutoScaleMode = AutoScaleMode.Dpi;
		AutoScroll = true;
		ClientSize = new Size(240, 268);
		Controls.Add(LabelDescription);
		Controls.Add(ListOperators);
		Controls.Add(LabelTitle);
		Menu = mainMenu;
		Name = StringLookup.GetString(-1722065566);
		Text = StringLookup.GetString(-1722065566);
		Load += new EventHandler(TipListForm_Load);
		Resize += new EventHandler(TipListForm_Resize);
		ResumeLayout(false);
	}

	private sealed partial class TipItem : VariousItem
	{
		private string name;
		private string value;
		private string description;
		private TipCategory category;

		/// <summary>
		/// name goes to the VariousItem base and is kept for ToString. The other three fields hold
		/// what AddTip resolved.
		/// </summary>
		public TipItem(string name, string value, string description, TipCategory category) : base(name, 4, 2)
		{
			this.name = name;
			this.value = value;
			this.description = description;
			this.category = category;
		}

		/// <summary>
		/// Returns the localized title taken from StringsToolTip.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}
