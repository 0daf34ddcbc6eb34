/*
 * Collects a password twice and returns it to the caller only after both entries match. The
 * constructor builds the controls, then replaces their texts with entries from
 * GlobalParams.StringsGUI. Menu_OK_Click checks the input and sets DialogResult to OK, while
 * Menu_Cancel_Click sets Cancel. The caller then reads the entry through GetPassword. The Resize
 * handler stacks the two label-and-box pairs from top to bottom.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TalviMex.Manager;
using System.ComponentModel;

public sealed class PasswordDialog : Form
{
	private IContainer components;
	private MainMenu mainMenu;
	private TextBox PasswordRepeat;
	private DynamicLabel LabelPasswordRepeat;
	private TextBox PasswordDestination;
	private DynamicLabel LabelPasswordDestination;
	private MenuItem Menu_OK;
	private MenuItem Menu_Cancel;

	public PasswordDialog()
	{
		InitializeComponent();
		
		// Texts are set after InitializeComponent because that method creates the controls and
		// leaves the menu texts empty; setting them before it would hit null fields.
		Menu_OK.Text = GlobalParams.StringsGUI[508];
		Menu_Cancel.Text = GlobalParams.StringsGUI[158];
		LabelPasswordDestination.Text = GlobalParams.StringsGUI[510] + ":";
		LabelPasswordRepeat.Text = GlobalParams.StringsGUI[511] + ":";
		Text = GlobalParams.StringsGUI[509];
	}

	/// <summary>
	/// Returns the first box as typed; only an OK result means the empty and match checks have
	/// passed.
	/// </summary>
	public string GetPassword()
	{
		return PasswordDestination.Text;
	}

	private void Menu_Cancel_Click(object sender, EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
	}

	private void Menu_OK_Click(object sender, EventArgs e)
	{
		// Empty input is rejected first, so two empty boxes show StringsErrors[89] rather than the
		// mismatch message. Returning without setting DialogResult keeps the dialog open.
		if (string.IsNullOrEmpty(PasswordDestination.Text))
		{
			MessageBox.Show(GlobalParams.StringsErrors[89]);
			return;
		}

		// This is an exact ordinal comparison: for "abc" and "abC" the mismatch message appears
		// and the user can correct either box.
		if (PasswordDestination.Text != PasswordRepeat.Text)
		{
			MessageBox.Show(GlobalParams.StringsErrors[90]);
			return;
		}

		DialogResult = DialogResult.OK;
	}

	private void PasswordDialog_Resize(object sender, EventArgs e)
	{
		// Each control is placed ScreenFactorAccept(2) below the Bottom of the control above it,
		// so these assignments must run in this order. Every line reads a position computed just
		// before it.
		LabelPasswordDestination.Location = new Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
		LabelPasswordDestination.Size = new Size(Width - GlobalParams.ScreenFactorAccept(4), LabelPasswordDestination.Height);

		PasswordDestination.Location = new Point(LabelPasswordDestination.Left, LabelPasswordDestination.Bottom + GlobalParams.ScreenFactorAccept(2));
		PasswordDestination.Size = new Size(LabelPasswordDestination.Width, PasswordDestination.Height);

		LabelPasswordRepeat.Location = new Point(LabelPasswordDestination.Left, PasswordDestination.Bottom + GlobalParams.ScreenFactorAccept(2));
		LabelPasswordRepeat.Size = new Size(Width - GlobalParams.ScreenFactorAccept(4), LabelPasswordRepeat.Height);

		PasswordRepeat.Location = new Point(LabelPasswordDestination.Left, LabelPasswordRepeat.Bottom + GlobalParams.ScreenFactorAccept(2));
		PasswordRepeat.Size = new Size(LabelPasswordDestination.Width, PasswordRepeat.Height);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		mainMenu = new MainMenu();
		Menu_OK = new MenuItem();
		Menu_Cancel = new MenuItem();
		PasswordRepeat = new TextBox();
		LabelPasswordRepeat = new DynamicLabel();
		PasswordDestination = new TextBox();
		LabelPasswordDestination = new DynamicLabel();
		SuspendLayout();

		mainMenu.MenuItems.Add(Menu_OK);
		mainMenu.MenuItems.Add(Menu_Cancel);

		Menu_OK.Text = string.Empty;
		Menu_OK.Click += new EventHandler(Menu_OK_Click);

		Menu_Cancel.Text = string.Empty;
		Menu_Cancel.Click += new EventHandler(Menu_Cancel_Click);

		PasswordRepeat.Location = new Point(2, 59);
		PasswordRepeat.Name = StringLookup.GetString(-1722069875);
		PasswordRepeat.PasswordChar = '*';
		PasswordRepeat.Size = new Size(235, 21);
		PasswordRepeat.TabIndex = 5;

		LabelPasswordRepeat.Location = new Point(-1, 43);
		LabelPasswordRepeat.Name = StringLookup.GetString(-1722070118);
		LabelPasswordRepeat.Size = new Size(238, 16);
		LabelPasswordRepeat.TabIndex = 6;

		PasswordDestination.Location = new Point(2, 20);
		PasswordDestination.Name = StringLookup.GetString(-1722070620);
		PasswordDestination.PasswordChar = '*';
		PasswordDestination.Size = new Size(235, 21);
		PasswordDestination.TabIndex = 4;

		LabelPasswordDestination.Location = new Point(-1, 4);
		LabelPasswordDestination.Name = StringLookup.GetString(-1722070607);
		LabelPasswordDestination.Size = new Size(238, 16);
		LabelPasswordDestination.TabIndex = 7;

		AutoScaleDimensions = new SizeF(96F, 96F);
		AutoScaleMode = AutoScaleMode.Dpi;
		AutoScroll = true;
		ClientSize = new Size(240, 268);
		Controls.Add(PasswordRepeat);
		Controls.Add(LabelPasswordRepeat);
		Controls.Add(PasswordDestination);
		Controls.Add(LabelPasswordDestination);
		Menu = mainMenu;
		Name = StringLookup.GetString(-1722069766);
		Text = StringLookup.GetString(-1722069766);
		Resize += new EventHandler(PasswordDialog_Resize);
		ResumeLayout(false);
	}
}
