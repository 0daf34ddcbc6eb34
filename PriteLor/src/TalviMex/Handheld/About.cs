/*
 * Builds the About dialog, which shows the program title, its version and release date, rows of
 * localized captions with their values, and a list of library versions. The constructor replaces
 * the designer texts with strings from GlobalParams.StringsGUI. The Load handler then reads
 * version numbers from assembly files on disk and fills the value labels and the library list. The
 * Resize handler lays the captions and values out as two-column rows, each row below the one
 * before, with the list taking the remaining height. The single menu item closes the dialog with
 * OK.
 */
using System.Windows.Forms;
using TalviMex.Manager;

namespace TalviMex.Handheld
{
	public class About : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private TalviMex.Manager.DynamicLabel label2;
		private TalviMex.Manager.DynamicLabel label3;
		private TalviMex.Manager.DynamicLabel label4;
		private TalviMex.Manager.DynamicLabel label5;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private TalviMex.Manager.DynamicLabel label6;
		private System.Windows.Forms.LinkLabel linkLabel2;
		private TalviMex.Manager.DynamicLabel label8;
		private TalviMex.Manager.VariousList listLibrary;
		private TalviMex.Manager.DynamicLabel label9;
		private TalviMex.Manager.DynamicLabel label10;
		private System.Windows.Forms.MainMenu mainMenu4;
		private System.Windows.Forms.MenuItem menuItem58;
		private TalviMex.Manager.DynamicLabel label12;
		private TalviMex.Manager.DynamicLabel label13;

		#region Methods
		/// <summary>
		/// InitializeComponent must run first because it creates every control that the following
		/// lines assign; the designer's fixed texts are overwritten here with localized ones.
		/// </summary>
		public About()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Text = GlobalParams.Info.Title;
			this.label1.Text = GlobalParams.Info.Title;

			this.label9.Text = GlobalParams.StringsGUI[174] + ":";
			// Joins two localized strings, lowercasing the second; for example, "A" and "B" give
			// "A, b:".
			this.label3.Text = GlobalParams.StringsGUI[1] + ", " + GlobalParams.StringsGUI[181].ToLower() + ":";
            this.label4.Text = "John Sample";
			this.label10.Text = GlobalParams.StringsGUI[4] + ":";
			this.label5.Text = GlobalParams.StringsGUI[3] + ":";
            this.label6.Text = GlobalParams.StringsGUI[2] + ":";
            // Puts the full name of the current language in parentheses inside the caption.
            this.label12.Text = GlobalParams.StringsGUI[98] + " (" + GlobalParams.CurLangFull + "):";
            this.label13.Text = GlobalParams.StringsGUI[99];

			this.menuItem58.Text = GlobalParams.StringsGUI[6];
			// Scales the designer's item height of 17 for the screen; About_Resize also uses this
			// value as the list's minimum height.
			this.listLibrary.ItemHeight = GlobalParams.ScreenFactorAccept(17);

		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it and returns OK to the caller.
			DialogResult = DialogResult.OK;
		}

		private string GetVersion(string name)
		{
			System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(name);
			System.Reflection.AssemblyName asmName = asm.GetName();
			return asmName.Version.ToString();
		}

		private string GetLibraryVersion(string name)
		{
			return name + ", " + GetVersion(name) + ", " + GlobalParams.ReleaseDate.ToShortDateString();
		}

		private string GetProgramVersion(string name)
		{
			System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(name);
			System.Reflection.AssemblyName asmName = asm.GetName();
            string version = asmName.Version.Major.ToString() + "." + asmName.Version.Minor.ToString();
            return (version + " (" + GlobalParams.StringsGUI[187] + ": " + asmName.Version.Build.ToString() + ")");
		}



		#endregion

		#region Methods
		private void About1_Load(object sender, System.EventArgs e)
		{
			// Runs when the form loads, so the assembly files are read only when the dialog is
			// shown, not in the constructor.
			this.label2.Text = GetProgramVersion("PriteLor.exe");
			this.label8.Text = GlobalParams.ReleaseDate.ToShortDateString();

            // Each library row is built the same way, and the items appear in the order they are
            // added.
            this.listLibrary.Items.Add(new VariousItem(GetLibraryVersion("SyLib.dll"), 2, 2));
            this.listLibrary.Items.Add(new VariousItem(GetLibraryVersion("NuLib.dll"), 2, 2));
            this.listLibrary.Items.Add(new VariousItem(GetLibraryVersion("FileDialog.dll"), 2, 2));
            this.listLibrary.Items.Add(new VariousItem(GetLibraryVersion("canvas.dll"), 2, 2));
            this.listLibrary.Items.Add(new VariousItem(GetLibraryVersion("ioman.dll"), 2, 2));
		}
		#endregion
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new TalviMex.Manager.DynamicLabel();
            this.label3 = new TalviMex.Manager.DynamicLabel();
            this.label4 = new TalviMex.Manager.DynamicLabel();
            this.label5 = new TalviMex.Manager.DynamicLabel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.label6 = new TalviMex.Manager.DynamicLabel();
            this.linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.label8 = new TalviMex.Manager.DynamicLabel();
            this.label9 = new TalviMex.Manager.DynamicLabel();
            this.label10 = new TalviMex.Manager.DynamicLabel();
            this.mainMenu4 = new System.Windows.Forms.MainMenu();
            this.menuItem58 = new System.Windows.Forms.MenuItem();
            this.listLibrary = new TalviMex.Manager.VariousList();
            this.label12 = new TalviMex.Manager.DynamicLabel();
            this.label13 = new TalviMex.Manager.DynamicLabel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(2, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(234, 25);
            this.label1.Text = "TalviMex Studio";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(105, 35);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(104, 13);
            this.label2.TabIndex = 15;
            this.label2.TabStop = false;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(0, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(99, 17);
            this.label3.TabIndex = 13;
            this.label3.TabStop = false;
            this.label3.Text = "Автор:";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(105, 69);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 17);
            this.label4.TabIndex = 12;
            this.label4.TabStop = false;
            this.label4.Text = "John Sample";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.label5.Location = new System.Drawing.Point(0, 107);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(99, 17);
            this.label5.TabIndex = 7;
            this.label5.TabStop = false;
            this.label5.Text = "Сайт: ";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.linkLabel1.Location = new System.Drawing.Point(105, 107);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(104, 17);
            this.linkLabel1.TabIndex = 6;
            this.linkLabel1.Text = "http://product.example/";
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.label6.Location = new System.Drawing.Point(0, 124);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(99, 17);
            this.label6.TabIndex = 5;
            this.label6.TabStop = false;
            this.label6.Text = "E-mail:";
            // 
            // linkLabel2
            // 
            this.linkLabel2.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.linkLabel2.Location = new System.Drawing.Point(105, 124);
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Size = new System.Drawing.Size(104, 17);
            this.linkLabel2.TabIndex = 4;
            this.linkLabel2.Text = "support@product.example";
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.label8.Location = new System.Drawing.Point(105, 52);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(104, 13);
            this.label8.TabIndex = 1;
            this.label8.TabStop = false;
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.label9.Location = new System.Drawing.Point(0, 35);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(99, 17);
            this.label9.TabIndex = 14;
            this.label9.TabStop = false;
            this.label9.Text = "Version:";
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.label10.Location = new System.Drawing.Point(0, 52);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(99, 17);
            this.label10.TabIndex = 0;
            this.label10.TabStop = false;
            this.label10.Text = "Дата:";
            // 
            // mainMenu4
            // 
            this.mainMenu4.MenuItems.Add(this.menuItem58);
            // 
            // menuItem58
            // 
            this.menuItem58.Text = "";
            this.menuItem58.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // listLibrary
            // 
            this.listLibrary.ItemHeight = 17;
            this.listLibrary.Location = new System.Drawing.Point(3, 144);
            this.listLibrary.Name = "listLibrary";
            this.listLibrary.SelectedIndex = 0;
            this.listLibrary.Size = new System.Drawing.Size(234, 85);
            this.listLibrary.TabIndex = 2;
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.label12.Location = new System.Drawing.Point(0, 88);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(99, 17);
            this.label12.TabIndex = 9;
            this.label12.TabStop = false;
            this.label12.Text = "Переводчик:";
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.label13.Location = new System.Drawing.Point(105, 88);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(104, 17);
            this.label13.TabIndex = 8;
            this.label13.TabStop = false;
            // 
            // About
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(169, 173);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.listLibrary);
            this.Controls.Add(this.linkLabel2);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu4;
            this.Name = "About";
            this.Load += new System.EventHandler(this.About1_Load);
            this.Resize += new System.EventHandler(this.About_Resize);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rows are laid out top to bottom: version, date, the author row, the translator row,
		/// site, e-mail, then the list. Each row is placed below the Bottom of the previous row's
		/// caption, which has already been moved, so the order of these statements matters.
		/// </summary>
		private void About_Resize(object sender, System.EventArgs e)
		{
			this.label1.Location = new System.Drawing.Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
			this.label1.Size = new System.Drawing.Size(this.Width - GlobalParams.ScreenFactorAccept(4), this.label1.Height);


			// Splits the inner width into caption (2/5) and value (3/5) columns with integer
			// division. For example, Width 240 with a factor of 1 gives an inner width of 236,
			// width 94 and width2 141; the two sum to 235, so one pixel can be left over.
			int width = (this.Width - GlobalParams.ScreenFactorAccept(4))*2/5;
			int width2 = (this.Width - GlobalParams.ScreenFactorAccept(4))*3/5;

			this.label2.Size = new System.Drawing.Size(width2, this.label2.Height);
			this.label9.Size = new System.Drawing.Size(width, this.label9.Height);

			// Value labels are right-aligned to the form's edge minus the scaled margin, and
			// caption labels start at label1.Left; both labels in a row share the same top.
			this.label2.Location = new System.Drawing.Point(this.Width - this.label2.Width - GlobalParams.ScreenFactorAccept(2), this.label1.Bottom + GlobalParams.ScreenFactorAccept(2));
			this.label9.Location = new System.Drawing.Point(this.label1.Left, this.label1.Bottom + GlobalParams.ScreenFactorAccept(2));

			this.label8.Size = new System.Drawing.Size(width2, this.label8.Height);
			this.label10.Size = new System.Drawing.Size(width, this.label10.Height);

			this.label8.Location = new System.Drawing.Point(this.Width - this.label8.Width - GlobalParams.ScreenFactorAccept(2), this.label9.Bottom + GlobalParams.ScreenFactorAccept(2));
			this.label10.Location = new System.Drawing.Point(this.label1.Left, this.label9.Bottom + GlobalParams.ScreenFactorAccept(2));

			this.label4.Size = new System.Drawing.Size(width2, this.label4.Height);
			this.label3.Size = new System.Drawing.Size(width, this.label3.Height);

			this.label4.Location = new System.Drawing.Point(this.Width - this.label4.Width - GlobalParams.ScreenFactorAccept(2), this.label10.Bottom + GlobalParams.ScreenFactorAccept(2));
			this.label3.Location = new System.Drawing.Point(this.label1.Left, this.label10.Bottom + GlobalParams.ScreenFactorAccept(2));

            this.label13.Size = new System.Drawing.Size(width2, this.label13.Height);
            this.label12.Size = new System.Drawing.Size(width, this.label12.Height);

            this.label13.Location = new System.Drawing.Point(this.Width - this.label13.Width - GlobalParams.ScreenFactorAccept(2), this.label3.Bottom + GlobalParams.ScreenFactorAccept(2));
            this.label12.Location = new System.Drawing.Point(this.label1.Left, this.label3.Bottom + GlobalParams.ScreenFactorAccept(2));

			this.linkLabel1.Size = new System.Drawing.Size(width2, this.linkLabel1.Height);
			this.label5.Size = new System.Drawing.Size(width, this.label5.Height);

            this.linkLabel1.Location = new System.Drawing.Point(this.Width - this.linkLabel1.Width - GlobalParams.ScreenFactorAccept(2), this.label12.Bottom + GlobalParams.ScreenFactorAccept(2));
            this.label5.Location = new System.Drawing.Point(this.label1.Left, this.label12.Bottom + GlobalParams.ScreenFactorAccept(2));

			this.linkLabel2.Size = new System.Drawing.Size(width2, this.linkLabel2.Height);
			this.label6.Size = new System.Drawing.Size(width, this.label6.Height);

			this.linkLabel2.Location = new System.Drawing.Point(this.Width - this.linkLabel2.Width - GlobalParams.ScreenFactorAccept(2), this.label5.Bottom + GlobalParams.ScreenFactorAccept(2));
			this.label6.Location = new System.Drawing.Point(this.label1.Left, this.label5.Bottom + GlobalParams.ScreenFactorAccept(2));

			this.listLibrary.Location = new System.Drawing.Point(this.label1.Left, this.label6.Bottom + GlobalParams.ScreenFactorAccept(2));
			// The list fills the height left below the e-mail row. For example, Height 268 and Top
			// 200 with a factor of 1 give 66. If the space is smaller than one item, ItemHeight is
			// used, so the list never becomes shorter than one row.
			int height = this.Height - this.listLibrary.Top - GlobalParams.ScreenFactorAccept(2);
			this.listLibrary.Size = new System.Drawing.Size(this.label1.Width, height >= this.listLibrary.ItemHeight ? height : this.listLibrary.ItemHeight);


		}
	}
}
