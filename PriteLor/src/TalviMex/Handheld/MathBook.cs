/*
 * Hosts a Worksheet control that fills the whole form and drives it with command strings passed to
 * book.Insert. Loading the form sends "MB", and the menu items send "MBH", "BACK" and "COPY". The
 * first menu item instead closes the form with Cancel. All captions come from
 * GlobalParams.StringsGUI.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TalviMex.Manager;

namespace TalviMex.Handheld
{
	public class MathBook : Form
	{
		private System.ComponentModel.IContainer components;
		private TalviMex.Control.Worksheet book;
		private System.Windows.Forms.MainMenu mainMenu5;
		private System.Windows.Forms.MenuItem menuItem72;
		private System.Windows.Forms.MenuItem menuItem73;
		private System.Windows.Forms.MenuItem menuItem74;
		private System.Windows.Forms.MenuItem menuItem75;
		#region Methods

		public MathBook()
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();  
            

			// The designer leaves the menu captions empty or unset, so these assignments supply
			// every visible caption.
			menuItem72.Text = GlobalParams.StringsGUI[142];
			menuItem73.Text = GlobalParams.StringsGUI[143];
			menuItem74.Text = GlobalParams.StringsGUI[313];
			menuItem75.Text = GlobalParams.StringsGUI[314];
			this.Text = GlobalParams.StringsGUI[141];
		}
		#endregion

		#region Events
		private void MathBook_Load(object sender, System.EventArgs e)
		{
			// Sending "MB" on Load gives the worksheet its first command before the user can
			// choose any menu item.
			book.Insert("MB");			
		}
		private void MathBook_Close(object sender, System.EventArgs e)
		{
			// Closes the modal form and returns Cancel; the worksheet's state is not read back
			// here.
			DialogResult = DialogResult.Cancel;
		}
		private void MathBook_Home(object sender, System.EventArgs e)
		{
			// The remaining handlers only forward a fixed command string and carry no state of
			// their own.
			book.Insert("MBH");
		}
		private void MathBook_Back(object sender, System.EventArgs e)
		{
			book.Insert("BACK");
		}
		private void MathBook_Copy(object sender, System.EventArgs e)
		{
			book.Insert("COPY");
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.book = new TalviMex.Control.Worksheet();
            this.mainMenu5 = new System.Windows.Forms.MainMenu();
            this.menuItem72 = new System.Windows.Forms.MenuItem();
            this.menuItem73 = new System.Windows.Forms.MenuItem();
            this.menuItem74 = new System.Windows.Forms.MenuItem();
            this.menuItem75 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // book
            // 
            this.book.Dock = System.Windows.Forms.DockStyle.Fill;
            this.book.Location = new System.Drawing.Point(0, 0);
            this.book.Name = "book";
            this.book.Size = new System.Drawing.Size(240, 268);
            this.book.TabIndex = 0;
            // 
            // mainMenu5
            // 
            this.mainMenu5.MenuItems.Add(this.menuItem72);
            this.mainMenu5.MenuItems.Add(this.menuItem73);
            this.mainMenu5.MenuItems.Add(this.menuItem74);
            this.mainMenu5.MenuItems.Add(this.menuItem75);
            // 
            // menuItem72
            // 
            this.menuItem72.Text = "";
            this.menuItem72.Click += new System.EventHandler(this.MathBook_Close);
            // 
            // menuItem73
            // 
            this.menuItem73.Text = "";
            this.menuItem73.Click += new System.EventHandler(this.MathBook_Home);
            this.menuItem74.Click += new System.EventHandler(this.MathBook_Back);
            this.menuItem75.Click += new System.EventHandler(this.MathBook_Copy);
            // 
            // MathBook
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.book);
            this.Menu = this.mainMenu5;
            this.Name = "MathBook";
            this.Text = "MathBook";
            this.Load += new System.EventHandler(this.MathBook_Load);
            this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
