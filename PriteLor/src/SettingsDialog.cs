/*
 * Settings dialog that shows localized labels and choice lists, selects the current values from
 * GlobalParams on load, and returns the user's picks through its getters after the OK or Cancel
 * menu item sets DialogResult. The designer part places fixed numeric lists in four combo boxes;
 * the constructor fills the other three with localized text, and Form_Resize re-lays all rows
 * whenever the form size changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalviMex.Manager;

public sealed partial class SettingsDialog : Form
{
	public SettingsDialog()
	{
		InitializeComponent();

		menuItem1.Text       = GlobalParams.StringsGUI[6];
		menuItem3.Text       = GlobalParams.StringsGUI[90];
		dynamicLabel10.Text  = GlobalParams.StringsGUI[44];
		dynamicLabel9.Text   = GlobalParams.StringsGUI[46];
		dynamicLabel4.Text   = GlobalParams.StringsGUI[48];
		dynamicLabel8.Text   = GlobalParams.StringsGUI[51];
		dynamicLabel7.Text   = GlobalParams.StringsGUI[138];
		dynamicLabel6.Text   = GlobalParams.StringsGUI[140];

		// Saves the current selections before the lists are cleared and refilled. These three
		// boxes get no items in InitializeComponent, so each index is -1 here and restoring it
		// leaves them with no selection until Form_Load.
		int[] TempIndexes = new int[] { ansTypeComboBox.SelectedIndex, fractionsTypeComboBox.SelectedIndex, systemItemsTypeComboBox.SelectedIndex };

		ansTypeComboBox.Items.Clear();
		ansTypeComboBox.Items.Add(GlobalParams.StringsGUI[40]);
		ansTypeComboBox.Items.Add(GlobalParams.StringsGUI[41]);
		ansTypeComboBox.Items.Add(GlobalParams.StringsGUI[42]);
		ansTypeComboBox.Items.Add(GlobalParams.StringsGUI[43]);
		ansTypeComboBox.Items.Add(GlobalParams.StringsGUI[123]);

		fractionsTypeComboBox.Items.Clear();
		fractionsTypeComboBox.Items.Add(GlobalParams.StringsGUI[52]);
		fractionsTypeComboBox.Items.Add(GlobalParams.StringsGUI[53]);
		fractionsTypeComboBox.Items.Add(GlobalParams.StringsGUI[54]);

		systemItemsTypeComboBox.Items.Clear();
		systemItemsTypeComboBox.Items.Add(GlobalParams.StringsGUI[49]);
		systemItemsTypeComboBox.Items.Add(GlobalParams.StringsGUI[50]);

		// The index order of the items added above must match the numeric values Form_Load casts
		// into SelectedIndex; a value past the last item (4, 2 or 1 here) throws
		// ArgumentOutOfRangeException.
		ansTypeComboBox.SelectedIndex = TempIndexes[0];
		fractionsTypeComboBox.SelectedIndex = TempIndexes[1];
		systemItemsTypeComboBox.SelectedIndex = TempIndexes[2];

		// Trims trailing dots, then trailing spaces, from the middle string, so "Menu ..." becomes
		// "Menu " and then "Menu" before the three parts are joined with single spaces.
		Text = GlobalParams.StringsGUI[32] + " " + GlobalParams.StringsGUI[33].TrimEnd('.').TrimEnd(' ') + " " + GlobalParams.StringsGUI[47];
	}

	//public
	public int GetDecimalPlaces()
	{
		// The items are numeric strings, so the conversion parses them; with nothing selected
		// SelectedItem is null and Convert.ToInt32 returns 0.
		return Convert.ToInt32(comboBox1.SelectedItem);
	}

	public int GetIntegralAccuracy()
	{
		return Convert.ToInt32(integralAccuracyComboBox.SelectedItem);
	}

	public int GetSolveFromPoint()
	{
		return Convert.ToInt32(solveFromComboBox.SelectedItem);
	}

	public int GetSolveToPoint()
	{
		return Convert.ToInt32(solveToComboBox.SelectedItem);
	}

	public int GetAnsTypeIndex()
	{
		// Returns -1 when no item is selected.
		return ansTypeComboBox.SelectedIndex;
	}

	public int GetFractionsTypeIndex()
	{
		return fractionsTypeComboBox.SelectedIndex;
	}

	public int GetSystemItemsTypeIndex()
	{
		return systemItemsTypeComboBox.SelectedIndex;
	}

	//Events
	private void Form_Load(object sender, EventArgs e)
	{
		// Selects items by matching the string form of each stored value against the fixed lists,
		// so a stored value such as 100 finds no matching item.
		comboBox1.SelectedItem = GlobalParams.DecimalPlaces.ToString();
		integralAccuracyComboBox.SelectedItem = GlobalParams.IntegralAccuracy.ToString();
		solveFromComboBox.SelectedItem = GlobalParams.SolveFromPoint.ToString();
		solveToComboBox.SelectedItem = GlobalParams.SolveToPoint.ToString();
		ansTypeComboBox.SelectedIndex = (Int32)GlobalParams.ansType_ISO;
		fractionsTypeComboBox.SelectedIndex = (Int32)GlobalParams.FractionsTypeNumeric;
		systemItemsTypeComboBox.SelectedIndex = (Int32)GlobalParams.SystemItemsType;
	}

	private void menuItem1_Click(object sender, EventArgs e)
	{
		// Setting DialogResult on a form shown with ShowDialog closes it and hands this result
		// back to the caller.
		DialogResult = DialogResult.OK;
	}

	private void menuItem3_Click(object sender, EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
	}

	private void Form_Resize(object sender, EventArgs e)
	{
		// Rows are placed top to bottom, each combo box below the previous one's Bottom, so the
		// order of these steps matters. Each box is right-aligned: if ScreenFactorAccept returns
		// its argument, Width 240 and box width 104 give x = 240 - 104 - 2 = 134, and the label
		// then spans 134 - 4 = 130.
		comboBox1.Location = new Point(Width - comboBox1.Width - GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
		dynamicLabel10.Location = new Point(GlobalParams.ScreenFactorAccept(2), comboBox1.Top + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel10.Size = new Size(comboBox1.Left - GlobalParams.ScreenFactorAccept(4), dynamicLabel10.Height);

		ansTypeComboBox.Location = new Point(Width - ansTypeComboBox.Width - GlobalParams.ScreenFactorAccept(2), comboBox1.Bottom + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel9.Location = new Point(GlobalParams.ScreenFactorAccept(2), ansTypeComboBox.Top + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel9.Size = new Size(ansTypeComboBox.Left - GlobalParams.ScreenFactorAccept(4), dynamicLabel9.Height);

		fractionsTypeComboBox.Location = new Point(Width - fractionsTypeComboBox.Width - GlobalParams.ScreenFactorAccept(2), ansTypeComboBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel8.Location = new Point(GlobalParams.ScreenFactorAccept(2), fractionsTypeComboBox.Top + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel8.Size = new Size(fractionsTypeComboBox.Left - GlobalParams.ScreenFactorAccept(4), dynamicLabel8.Height);

		systemItemsTypeComboBox.Location = new Point(Width - systemItemsTypeComboBox.Width - GlobalParams.ScreenFactorAccept(2), fractionsTypeComboBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel4.Location = new Point(GlobalParams.ScreenFactorAccept(2), systemItemsTypeComboBox.Top + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel4.Size = new Size(systemItemsTypeComboBox.Left - GlobalParams.ScreenFactorAccept(4), dynamicLabel4.Height);

		integralAccuracyComboBox.Location = new Point(Width - integralAccuracyComboBox.Width - GlobalParams.ScreenFactorAccept(2), systemItemsTypeComboBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel7.Location = new Point(GlobalParams.ScreenFactorAccept(2), integralAccuracyComboBox.Top + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel7.Size = new Size(integralAccuracyComboBox.Left - GlobalParams.ScreenFactorAccept(4), dynamicLabel7.Height);

		// The last row holds two narrow boxes: the first lines up with the left edge of the
		// integral box and the second is right-aligned, so its label's width depends on the first
		// box's Left.
		solveFromComboBox.Location = new Point(integralAccuracyComboBox.Left, integralAccuracyComboBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		solveToComboBox.Location = new Point(Width - solveToComboBox.Width - GlobalParams.ScreenFactorAccept(2), integralAccuracyComboBox.Bottom + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel6.Location = new Point(GlobalParams.ScreenFactorAccept(2), solveFromComboBox.Top + GlobalParams.ScreenFactorAccept(2));
		dynamicLabel6.Size = new Size(solveFromComboBox.Left - GlobalParams.ScreenFactorAccept(4), dynamicLabel6.Height);
	}
}
