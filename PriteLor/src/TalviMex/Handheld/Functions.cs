/*
 * A dialog form for choosing an entry from a list. It shows category names in a left list, entries
 * in a right list, and the chosen entry's description in a read-only text box below. LangSel fills
 * all visible text from GlobalParams.StringsGUI when the form loads. The OK menu item, or Return
 * in the entry list, closes the dialog with DialogResult.OK only when an entry is selected. The
 * caller can then read GetSelectedFunction.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TalviMex.Manager;

namespace TalviMex.Handheld
{
	public partial class Functions : System.Windows.Forms.Form
	{
		/// <summary>
		/// A list entry that sorts by name, ignoring case. Its Text can also show ChildCount after
		/// the name.
		/// </summary>
		public class ListBoxItem : VariousItem, IComparable
		{
			public string Name;
			public string Description;
			public int  ChildCount;
			public int ExampleIndex;
			public bool DrawChildCount;
				   
			public override string Text {
				// With Name "max", ChildCount 2 and DrawChildCount true, this gives "max (2)". The
				// setter only replaces Name, so the count suffix is still added on later reads.
				get { return Name + (DrawChildCount ? " (" + ChildCount + ")" : String.Empty); } 
				set {Name = value;}
			}

			public ListBoxItem(string name, string description, int childCount, int exampleIndex) : base(name, 4, 2) 
			{
				Name = name;
				Description = description;
				ChildCount = childCount;
				ExampleIndex = exampleIndex;
			}

			public override string ToString() { return Text; }

			#region IComparable
			/// <summary>
			/// Names are compared after lowercasing, and equal names are ordered by ascending
			/// ChildCount. For "Sin" with 1 and "sin" with 2, the result is 1 - 2 = -1. Any object
			/// that is not a ListBoxItem compares as equal.
			/// </summary>
			int IComparable.CompareTo(Object obj) {
				if(obj is ListBoxItem) {
					int comp = String.Compare(Name.ToLower(), ((ListBoxItem)obj).Name.ToLower());
					if(comp == 0) return ChildCount - ((ListBoxItem)obj).ChildCount;
					return comp;
				}
				return 0;
			}
			#endregion
		}

		#region Sections
		/// <summary>
		/// Maps 1 to 7 onto a single section flag. Any other value, including 0, 8 or a negative
		/// number, returns all seven flags combined.
		/// </summary>
		FunctionSection GetFunctionSection(int value) {
			switch (value) {
				case 1:
					return FunctionSection.Operators;
				case 2:
					return FunctionSection.Constants;
				case 3:
					return FunctionSection.Functions;
				case 4:
					return FunctionSection.BooleanExpressions;
				case 5:
					return FunctionSection.Vectors;
				case 6:
					return FunctionSection.MatrixAlgebra;
				case 7:
					return FunctionSection.UserDefined;
				default:
					return FunctionSection.Operators | FunctionSection.Constants | FunctionSection.Functions | FunctionSection.BooleanExpressions | FunctionSection.Vectors | FunctionSection.MatrixAlgebra | FunctionSection.UserDefined;
			}
		}

		#endregion
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.MainMenu mainMenu3;
		private System.Windows.Forms.MenuItem menuItem48;
		private System.Windows.Forms.MenuItem menuItem55;
		private Manager.VariousList listBoxFunctions;
		private Manager.VariousList listBox2;
		
		/// <summary>
		/// Builds insertion text from the selected entry. It starts with the name, adds "(" when
		/// ChildCount &gt; 0, then adds ChildCount - 1 argument separators. For example, ChildCount
		/// 3 gives "name(" followed by two separators, with no closing bracket. SelectedIndex is
		/// used without a check, so read this only after the dialog returned OK.
		/// </summary>
		public string GetSelectedFunction { get {
				ListBoxItem item = (ListBoxItem)listBoxFunctions.Items[listBoxFunctions.SelectedIndex];
				string result = item.Name + (item.ChildCount == 0 ? String.Empty : "(");
				for (int i = 1; i < item.ChildCount; i++) result += GlobalParams.ArgumentsSeparator;
				return result;
			} }
                  
		public Functions()
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			InitializeComponent();
		}
	

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Positions and sizes set here are recomputed by Functions_Resize.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.mainMenu3 = new System.Windows.Forms.MainMenu();
			this.menuItem48 = new System.Windows.Forms.MenuItem();
			this.menuItem55 = new System.Windows.Forms.MenuItem();
			this.listBox2 = new TalviMex.Manager.VariousList();
			this.listBoxFunctions = new TalviMex.Manager.VariousList();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(3, 130);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(232, 128);
			this.textBox1.TabIndex = 2;
			this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(124, 4);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(113, 19);
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(4, 4);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(113, 19);
			// 
			// mainMenu3
			// 
			this.mainMenu3.MenuItems.Add(this.menuItem48);
			this.mainMenu3.MenuItems.Add(this.menuItem55);
			// 
			// menuItem48
			// 
			this.menuItem48.Text = "";
			this.menuItem48.Click += new System.EventHandler(this.menuItem48_Click);
			// 
			// menuItem55
			// 
			this.menuItem55.Text = "";
			this.menuItem55.Click += new System.EventHandler(this.menuItem55_Click);
			// 
			// listBox2
			// 
			this.listBox2.ItemHeight = 17;
			this.listBox2.Location = new System.Drawing.Point(4, 22);
			this.listBox2.Name = "listBox2";
			this.listBox2.SelectedIndex = 0;
			this.listBox2.Size = new System.Drawing.Size(114, 102);
			this.listBox2.TabIndex = 0;
			this.listBox2.Text = "listBox2";
			this.listBox2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox2_KeyDown);
			this.listBox2.SelectedIndexChanged += new System.EventHandler(this.listBox2_SelectedIndexChanged);
			// 
			// listBoxFunctions
			// 
			this.listBoxFunctions.ItemHeight = 17;
			this.listBoxFunctions.Location = new System.Drawing.Point(124, 22);
			this.listBoxFunctions.Name = "listBox1";
			this.listBoxFunctions.SelectedIndex = 0;
			this.listBoxFunctions.Size = new System.Drawing.Size(112, 102);
			this.listBoxFunctions.TabIndex = 1;
			this.listBoxFunctions.Text = "listBox1";
			this.listBoxFunctions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox1_KeyDown);
			this.listBoxFunctions.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// Functions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.Controls.Add(this.listBox2);
			this.Controls.Add(this.listBoxFunctions);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.label13);
			this.Menu = this.mainMenu3;
			this.Name = "Functions";
			this.Text = "Functions";
			this.Load += new System.EventHandler(this.Functions_Load);
			this.Resize += new System.EventHandler(this.Functions_Resize);
			this.ResumeLayout(false);

		}
		#region Langue
		private void Functions_Load(object sender, System.EventArgs e)
		{
			LangSel();
		}
		
		/// <summary>
		/// The category list is cleared before refilling so that repeated calls don't add duplicate
		/// entries. Both lists scale their item height by the screen factor and reset to the first
		/// row.
		/// </summary>
		private void LangSel() {
			menuItem48.Text = GlobalParams.StringsGUI[89] ;
			menuItem55.Text = GlobalParams.StringsGUI[90];
			label12.Text = GlobalParams.StringsGUI[96];
			label13.Text = GlobalParams.StringsGUI[97];
			
			listBox2.Items.Clear();
			listBox2.Items.Add(new VariousItem(GlobalParams.StringsGUI[91], 4, 2));
			listBox2.Items.Add(new VariousItem(GlobalParams.StringsGUI[92], 4, 2));
			listBox2.Items.Add(new VariousItem(GlobalParams.StringsGUI[93], 4, 2));
			listBox2.Items.Add(new VariousItem(GlobalParams.StringsGUI[94], 4, 2));
			listBox2.Items.Add(new VariousItem(GlobalParams.StringsGUI[95], 4, 2));
			listBox2.Items.Add(new VariousItem(GlobalParams.StringsGUI[146], 4, 2));
			listBox2.Items.Add(new VariousItem(GlobalParams.StringsGUI[245], 4, 2));
			listBox2.Items.Add(new VariousItem(GlobalParams.StringsGUI[246], 4, 2));
			listBox2.ItemHeight = GlobalParams.ScreenFactorAccept(17);
			listBox2.SelectedIndex = 0;

			listBoxFunctions.ItemHeight = GlobalParams.ScreenFactorAccept(17);
			listBoxFunctions.SelectedIndex = 0;
			this.Text = GlobalParams.StringsGUI[74] + " - " +  GlobalParams.StringsGUI[88] ;
		}
		#endregion
		
		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With no entries or no selection, the previous description stays in the text box.
			if(listBoxFunctions.Items.Count == 0 || listBoxFunctions.SelectedIndex == -1) return;
			ListBoxItem item = (ListBoxItem)listBoxFunctions.Items[listBoxFunctions.SelectedIndex];
			 // Name and Description are joined with no separator, so any spacing must come from
			 // Description.
			 textBox1.Text = item.Name + item.Description;
		}
		
		private void menuItem48_Click(object sender, System.EventArgs e)
		{
			// With no selection this acts as Cancel. That is why GetSelectedFunction can assume a
			// selected item after OK.
			if(listBoxFunctions.Items.Count > 0 && listBoxFunctions.SelectedIndex > -1) this.DialogResult = DialogResult.OK; else menuItem55_Click(null, null);
		}

		private void menuItem55_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void listBox2_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Left and Right move focus around a ring: category list, entry list, text box. Each
			// handler sends Left one way round and Right the other.
			if(e.KeyCode == Keys.Left) textBox1.Focus();
			else if(e.KeyCode == Keys.Right) listBoxFunctions.Focus();
		}

		private void listBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Return and Escape reuse the OK and Cancel menu handlers, so the keyboard follows the
			// same selection check.
			if(e.KeyCode == Keys.Left)  listBox2.Focus();
			else if(e.KeyCode == Keys.Right) textBox1.Focus();
			else if(e.KeyCode == Keys.Return) menuItem48_Click(null, null);
			else if(e.KeyCode == Keys.Escape) menuItem55_Click(null, null);
		}

		private void textBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Left) listBoxFunctions.Focus();
			else if(e.KeyCode == Keys.Right) listBox2.Focus();
		}

		/// <summary>
		/// Two equal columns, each half the form width minus a margin. If ScreenFactorAccept(3)
		/// returns 3 on a 240-wide form, each label is 117 wide. The lists are 4 rows tall on H_HPC
		/// and 6 elsewhere, and the text box fills the remaining height.
		/// </summary>
		private void Functions_Resize(object sender, System.EventArgs e)
		{
			// The labels are placed first because the lists take their positions from the labels,
			// and the text box takes its position from listBox2.Bottom.
			label13.Location = new Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
			label13.Size = new Size(this.Width / 2 - GlobalParams.ScreenFactorAccept(3), label13.Height);
			label12.Location = new Point(label13.Right + GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
			label12.Size = new Size(this.Width / 2 - GlobalParams.ScreenFactorAccept(3), label12.Height);
			listBox2.Location = new Point(label13.Left, label13.Bottom + GlobalParams.ScreenFactorAccept(2));
			listBox2.Size = new Size(label13.Width, (GlobalParams.Platform == PlatformType.H_HPC ? 4 : 6) * listBox2.ItemHeight);
			listBoxFunctions.Location = new Point(label12.Left, label12.Bottom + GlobalParams.ScreenFactorAccept(2));
			listBoxFunctions.Size = new Size(label12.Width, (GlobalParams.Platform == PlatformType.H_HPC ? 4 : 6) * listBoxFunctions.ItemHeight);
			textBox1.Location = new Point(label13.Left, listBox2.Bottom + GlobalParams.ScreenFactorAccept(2));
			textBox1.Size = new Size(this.Width - GlobalParams.ScreenFactorAccept(4), this.Height - listBox2.Bottom - GlobalParams.ScreenFactorAccept(4));
		}
	}
}
