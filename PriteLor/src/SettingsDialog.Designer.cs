using System;
using System.Drawing;
using System.Windows.Forms;
using TalviMex.Manager;

public sealed partial class SettingsDialog : Form
{
	private System.ComponentModel.IContainer components;
	private MainMenu mainMenu1;

	private DynamicLabel dynamicLabel6;
	private DynamicLabel dynamicLabel7;
	private DynamicLabel dynamicLabel4;
	private ComboBox systemItemsTypeComboBox;
	private ComboBox ansTypeComboBox;
	private DynamicLabel dynamicLabel9;
	private DynamicLabel dynamicLabel8;
	private ComboBox fractionsTypeComboBox;
	private DynamicLabel dynamicLabel10;
	private MenuItem menuItem1;
	private MenuItem menuItem3;
	private ComboBox comboBox1;
	private ComboBox integralAccuracyComboBox;
	private ComboBox solveFromComboBox;
	private ComboBox solveToComboBox;

	protected override void Dispose(Boolean disposing)
	{
		if (disposing && (components != null))
			components.Dispose();

		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		mainMenu1 = new MainMenu();
		menuItem1 = new MenuItem();
		menuItem3 = new MenuItem();
		dynamicLabel6 = new DynamicLabel();
		dynamicLabel7 = new DynamicLabel();
		dynamicLabel4 = new DynamicLabel();
		systemItemsTypeComboBox = new ComboBox();
		ansTypeComboBox = new ComboBox();
		dynamicLabel9 = new DynamicLabel();
		dynamicLabel8 = new DynamicLabel();
		fractionsTypeComboBox = new ComboBox();
		dynamicLabel10 = new DynamicLabel();
		comboBox1 = new ComboBox();
		integralAccuracyComboBox = new ComboBox();
		solveFromComboBox = new ComboBox();
		solveToComboBox = new ComboBox();
		SuspendLayout();
		// 
		// mainMenu1
		// 
		mainMenu1.MenuItems.Add(menuItem1);
		mainMenu1.MenuItems.Add(menuItem3);
		// 
		// menuItem1
		// 
		menuItem1.Text = string.Empty;
		menuItem1.Click += new EventHandler(menuItem1_Click);
		// 
		// menuItem3
		// 
		menuItem3.Text = string.Empty;
		menuItem3.Click += new EventHandler(menuItem3_Click);
		// 
		// dynamicLabel6
		// 
		dynamicLabel6.Location = new Point(1, 123);
		dynamicLabel6.Name = "dynamicLabel6";
		dynamicLabel6.Size = new Size(132, 16);
		dynamicLabel6.TabIndex = 8;
		dynamicLabel6.TabStop = false;
		// 
		// dynamicLabel7
		// 
		dynamicLabel7.Location = new Point(1, 99);
		dynamicLabel7.Name = "dynamicLabel7";
		dynamicLabel7.Size = new Size(132, 16);
		dynamicLabel7.TabIndex = 9;
		dynamicLabel7.TabStop = false;
		// 
		// dynamicLabel4
		// 
		dynamicLabel4.Location = new Point(1, 75);
		dynamicLabel4.Name = "dynamicLabel4";
		dynamicLabel4.Size = new Size(132, 16);
		dynamicLabel4.TabIndex = 10;
		dynamicLabel4.TabStop = false;
		// 
		// systemItemsTypeComboBox
		// 
		systemItemsTypeComboBox.Location = new Point(133, 75);
		systemItemsTypeComboBox.Name = "m16";
		systemItemsTypeComboBox.Size = new Size(104, 22);
		systemItemsTypeComboBox.TabIndex = 3;
		// 
		// ansTypeComboBox
		// 
		ansTypeComboBox.Location = new Point(133, 27);
		ansTypeComboBox.Name = "m18";
		ansTypeComboBox.Size = new Size(104, 22);
		ansTypeComboBox.TabIndex = 1;
		// 
		// dynamicLabel9
		// 
		dynamicLabel9.Location = new Point(1, 27);
		dynamicLabel9.Name = "dynamicLabel9";
		dynamicLabel9.Size = new Size(132, 16);
		dynamicLabel9.TabIndex = 11;
		dynamicLabel9.TabStop = false;
		// 
		// dynamicLabel8
		// 
		dynamicLabel8.Location = new Point(1, 51);
		dynamicLabel8.Name = "dynamicLabel8";
		dynamicLabel8.Size = new Size(132, 16);
		dynamicLabel8.TabIndex = 12;
		dynamicLabel8.TabStop = false;
		// 
		// fractionsTypeComboBox
		// 
		fractionsTypeComboBox.Location = new Point(133, 51);
		fractionsTypeComboBox.Name = "m15";
		fractionsTypeComboBox.Size = new Size(104, 22);
		fractionsTypeComboBox.TabIndex = 2;
		// 
		// dynamicLabel10
		// 
		dynamicLabel10.Location = new Point(1, 3);
		dynamicLabel10.Name = "dynamicLabel10";
		dynamicLabel10.Size = new Size(132, 16);
		dynamicLabel10.TabIndex = 13;
		dynamicLabel10.TabStop = false;
		// 
		// comboBox1
		// 
		comboBox1.Items.Add("0");
		comboBox1.Items.Add("1");
		comboBox1.Items.Add("2");
		comboBox1.Items.Add("3");
		comboBox1.Items.Add("4");
		comboBox1.Items.Add("5");
		comboBox1.Items.Add("6");
		comboBox1.Items.Add("7");
		comboBox1.Items.Add("8");
		comboBox1.Items.Add("9");
		comboBox1.Items.Add("10");
		comboBox1.Items.Add("11");
		comboBox1.Items.Add("12");
		comboBox1.Items.Add("13");
		comboBox1.Items.Add("14");
		comboBox1.Location = new Point(133, 3);
		comboBox1.Name = "comboBox1";
		comboBox1.Size = new Size(104, 22);
		comboBox1.TabIndex = 0;
		// 
		// integralAccuracyComboBox
		// 
		integralAccuracyComboBox.Items.Add("16");
		integralAccuracyComboBox.Items.Add("32");
		integralAccuracyComboBox.Items.Add("64");
		integralAccuracyComboBox.Items.Add("128");
		integralAccuracyComboBox.Items.Add("256");
		integralAccuracyComboBox.Items.Add("512");
		integralAccuracyComboBox.Items.Add("1024");
		integralAccuracyComboBox.Items.Add("2048");
		integralAccuracyComboBox.Items.Add("4096");
		integralAccuracyComboBox.Items.Add("8192");
		integralAccuracyComboBox.Location = new Point(133, 99);
		integralAccuracyComboBox.Name = "m13";
		integralAccuracyComboBox.Size = new Size(104, 22);
		integralAccuracyComboBox.TabIndex = 5;
		// 
		// solveFromComboBox
		// 
		solveFromComboBox.Items.Add("-128");
		solveFromComboBox.Items.Add("-64");
		solveFromComboBox.Items.Add("-32");
		solveFromComboBox.Items.Add("-16");
		solveFromComboBox.Items.Add("-8");
		solveFromComboBox.Items.Add("-4");
		solveFromComboBox.Items.Add("-2");
		solveFromComboBox.Items.Add("-1");
		solveFromComboBox.Items.Add("0");
		solveFromComboBox.Items.Add("1");
		solveFromComboBox.Items.Add("2");
		solveFromComboBox.Items.Add("4");
		solveFromComboBox.Items.Add("8");
		solveFromComboBox.Items.Add("16");
		solveFromComboBox.Items.Add("32");
		solveFromComboBox.Items.Add("64");
		solveFromComboBox.Items.Add("128");
		solveFromComboBox.Location = new Point(133, 123);
		solveFromComboBox.Name = "m14";
		solveFromComboBox.Size = new Size(50, 22);
		solveFromComboBox.TabIndex = 6;
		// 
		// solveToComboBox
		// 
		solveToComboBox.Items.Add("-128");
		solveToComboBox.Items.Add("-64");
		solveToComboBox.Items.Add("-32");
		solveToComboBox.Items.Add("-16");
		solveToComboBox.Items.Add("-8");
		solveToComboBox.Items.Add("-4");
		solveToComboBox.Items.Add("-2");
		solveToComboBox.Items.Add("-1");
		solveToComboBox.Items.Add("0");
		solveToComboBox.Items.Add("1");
		solveToComboBox.Items.Add("2");
		solveToComboBox.Items.Add("4");
		solveToComboBox.Items.Add("8");
		solveToComboBox.Items.Add("16");
		solveToComboBox.Items.Add("32");
		solveToComboBox.Items.Add("64");
		solveToComboBox.Items.Add("128");
		solveToComboBox.Location = new Point(187, 124);
		solveToComboBox.Name = "solveToComboBox";
		solveToComboBox.Size = new Size(50, 22);
		solveToComboBox.TabIndex = 7;
		// 
		// Form_Option
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		AutoScaleMode = AutoScaleMode.Dpi;
		AutoScroll = true;
		ClientSize = new Size(176, 173);
		Controls.Add(solveToComboBox);
		Controls.Add(solveFromComboBox);
		Controls.Add(integralAccuracyComboBox);
		Controls.Add(comboBox1);
		Controls.Add(dynamicLabel6);
		Controls.Add(dynamicLabel7);
		Controls.Add(dynamicLabel4);
		Controls.Add(systemItemsTypeComboBox);
		Controls.Add(ansTypeComboBox);
		Controls.Add(dynamicLabel9);
		Controls.Add(dynamicLabel8);
		Controls.Add(fractionsTypeComboBox);
		Controls.Add(dynamicLabel10);
		Menu = mainMenu1;
		Name = "Form_Option";
		Load += new EventHandler(Form_Load);
		Resize += new EventHandler(Form_Resize);
		ResumeLayout(false);
	}
}
