/*
 * Shows a donation dialog with two localized text blocks, a combo box listing two payment systems,
 * and a text box holding the account text for the selected system. Choosing an entry in the combo
 * box rewrites the text box. The Resize handler stacks the four controls vertically at the form's
 * width, and the menu item closes the dialog with Cancel.
 */
using System.Windows.Forms;
using TalviMex.Manager;

namespace TalviMex.Handheld
{
	public class Donation : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.ComboBox comboBox13;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.MainMenu mainMenu4;
		private System.Windows.Forms.MenuItem menuItem58;
		#region Methods

		public Donation()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			label20.Text = GlobalParams.StringsGUI[121];
			// The resource string holds literal backslash-n pairs; Replace turns them into real
			// line breaks for the label.
			label21.Text = GlobalParams.StringsGUI[122].Replace(@"\n", "\n");

			// Clearing first leaves exactly two entries. Setting SelectedIndex to 0 raises
			// SelectedIndexChanged, which is wired in InitializeComponent, so textBox3 is filled
			// before the form is shown.
			this.comboBox13.Items.Clear();
			comboBox13.Items.Add("WebMoney");
			comboBox13.Items.Add("Яndex-деньги");
			comboBox13.SelectedIndex = 0;

			this.menuItem58.Text = GlobalParams.StringsGUI[6];
			this.Text = GlobalParams.StringsGUI[103];
		}
		#endregion

		#region Events
		private void comboBox13_SelectedIndexChanged_1(object sender, System.EventArgs e)
		{
			// Any index other than 0 or 1 leaves the text unchanged.
			switch (this.comboBox13.SelectedIndex)
			{
				case 0:
					// WordWrap is turned on only here and is never turned off, so it stays on
					// after switching to index 1.
					textBox3.WordWrap = true;
					// Tab separators let the multi-line box wrap the four entries across lines.
					textBox3.Text = "Z:Z000000000000\t\tU:U000000000000\t\tR:R000000000000\t\tE:E000000000000";
					break;
				case 1:
					textBox3.Text = "счёт: 0000000000000";
					break;
			}
		}
		private void menuItem58_Click_1(object sender, System.EventArgs e)
		{
			// On a modal form this closes the dialog and returns Cancel.
			DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label21 = new System.Windows.Forms.Label();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.comboBox13 = new System.Windows.Forms.ComboBox();
			this.label20 = new System.Windows.Forms.Label();
			this.mainMenu4 = new System.Windows.Forms.MainMenu();
			this.menuItem58 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// label21
			// 
			this.label21.Location = new System.Drawing.Point(4, 180);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(232, 85);
			// 
			// textBox3
			// 
			this.textBox3.Location = new System.Drawing.Point(4, 115);
			this.textBox3.Multiline = true;
			this.textBox3.Name = "textBox3";
			this.textBox3.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox3.Size = new System.Drawing.Size(232, 62);
			this.textBox3.TabIndex = 6;
			// 
			// comboBox13
			// 
			this.comboBox13.Location = new System.Drawing.Point(4, 92);
			this.comboBox13.Name = "comboBox13";
			this.comboBox13.Size = new System.Drawing.Size(232, 22);
			this.comboBox13.TabIndex = 7;
			this.comboBox13.SelectedIndexChanged += new System.EventHandler(this.comboBox13_SelectedIndexChanged_1);
			// 
			// label20
			// 
			this.label20.Location = new System.Drawing.Point(4, 4);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(232, 85);
			// 
			// mainMenu4
			// 
			this.mainMenu4.MenuItems.Add(this.menuItem58);
			// 
			// menuItem58
			// 
			this.menuItem58.Text = "";
			this.menuItem58.Click += new System.EventHandler(this.menuItem58_Click_1);
			// 
			// Donation
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.label21);
			this.Controls.Add(this.textBox3);
			this.Controls.Add(this.comboBox13);
			this.Controls.Add(this.label20);
			this.Menu = this.mainMenu4;
			this.Name = "Donation";
			this.Resize += new System.EventHandler(this.Donation_Resize);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		/// <summary>
		/// Each control is placed below the previous one with a scaled margin of 2 and matches
		/// label20's width; heights are kept as they are.
		/// </summary>
		private void Donation_Resize(object sender, System.EventArgs e)
		{
			this.label20.Location = new System.Drawing.Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
			this.label20.Size = new System.Drawing.Size(this.Width - GlobalParams.ScreenFactorAccept(4), this.label20.Height);

			this.comboBox13.Location = new System.Drawing.Point(label20.Left, label20.Bottom + GlobalParams.ScreenFactorAccept(2));
			this.comboBox13.Size = new System.Drawing.Size(label20.Width, this.comboBox13.Height);

			this.textBox3.Location = new System.Drawing.Point(label20.Left, comboBox13.Bottom + GlobalParams.ScreenFactorAccept(2));
			this.textBox3.Size = new System.Drawing.Size(label20.Width, textBox3.Height);

			this.label21.Location = new System.Drawing.Point(label20.Left, textBox3.Bottom + GlobalParams.ScreenFactorAccept(2));
			this.label21.Size = new System.Drawing.Size(label20.Width, label21.Height);
		}
	}
}
