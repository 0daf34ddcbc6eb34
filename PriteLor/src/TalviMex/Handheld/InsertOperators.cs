/*
 * Shows a dialog where the user picks an operator symbol from a localized list, and returns that
 * symbol to the caller. On load, LangSel sets the captions and fills the list with OperatorClass
 * entries, each holding a title, a symbol, a description and an arity. When the selection changes,
 * the read-only text box shows the entry's description followed by a note on its arity. Insert
 * sets DialogResult to OK only while an item is selected, and the caller then reads GetOperator.
 * Resize stacks the label, list and text box with scaled margins, and Left/Right move focus
 * between the list and the text box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TalviMex.Manager;

namespace TalviMex.Handheld
{
	/// <summary>
	/// Summary description for InsertOperators.
	/// </summary>
	public class InsertOperators : System.Windows.Forms.Form
	{
		/// <summary>
		/// Arity of an operator; it only chooses which note is appended to the description, and
		/// Both falls to the default branch there.
		/// </summary>
		private enum OperatorType : byte
		{
			Both,
			Unary,
			Binary
		}
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label label1;
		private TalviMex.Manager.VariousList listBoxOperators;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.TextBox textBox1;

		public InsertOperators()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent so it replaces the designer's height of 20; Resize
			// multiplies this value to size the list.
			listBoxOperators.ItemHeight = GlobalParams.ScreenFactorAccept(17);
		}

		private void InsertOperators_Load(object sender, System.EventArgs e)
		{
			// LangSel clears and refills the items, so an index can only be set after it has run.
			LangSel();
			listBoxOperators.SelectedIndex = 0;
		}

		private void LangSel()
		{
			this.Text = GlobalParams.StringsGUI[74] + " - " + GlobalParams.StringsGUI[188];
			label1.Text = GlobalParams.StringsGUI[188];
			menuItem1.Text = GlobalParams.StringsGUI[89];
			menuItem2.Text = GlobalParams.StringsGUI[90];

			// Clearing first keeps a repeated call from adding every entry twice.
			listBoxOperators.Items.Clear();
			// The order of these calls fixes each entry's index, which GetOperator and the
			// selection handler read back through SelectedIndex.
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[53], "≡", GlobalParams.StringsToolTip[129], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[58], "≠", GlobalParams.StringsToolTip[130], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[61], "|", GlobalParams.StringsToolTip[131], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[62], "¤", GlobalParams.StringsToolTip[132], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[60], "&", GlobalParams.StringsToolTip[133], OperatorType.Binary));
			
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[54], "<", GlobalParams.StringsToolTip[134], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[55], ">", GlobalParams.StringsToolTip[135], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[56], "≤", GlobalParams.StringsToolTip[136], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[57], "≥", GlobalParams.StringsToolTip[137], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[59], "~", GlobalParams.StringsToolTip[138], OperatorType.Unary));
			
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[37], "=", GlobalParams.StringsToolTip[139], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[40], "—", GlobalParams.StringsToolTip[140], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[36], "←", GlobalParams.StringsToolTip[141], OperatorType.Binary));
			
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[31], "+", GlobalParams.StringsToolTip[142], OperatorType.Both));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[32], "-", GlobalParams.StringsToolTip[143], OperatorType.Both));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[33], "*", GlobalParams.StringsToolTip[144], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[35], "/", GlobalParams.StringsToolTip[145], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[44], "^", GlobalParams.StringsToolTip[146], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[30], "%", GlobalParams.StringsToolTip[147], OperatorType.Both));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[29], "±", GlobalParams.StringsToolTip[148], OperatorType.Both));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[34], "†", GlobalParams.StringsToolTip[149], OperatorType.Binary));
			listBoxOperators.Items.Add(new OperatorClass(GlobalParams.StringsToolTip[52], "!", GlobalParams.StringsToolTip[150], OperatorType.Unary));
			
		}
		
		/// <summary>
		/// Read this only after the dialog returns OK, because with no selection the index is -1
		/// and the cast would index outside the list.
		/// </summary>
		public string GetOperator
		{
			get { return ((OperatorClass)listBoxOperators.Items[listBoxOperators.SelectedIndex]).Symbol; }
		}
		
		private void buttonInsert_Click(object sender, System.EventArgs e)
		{
			// Both the menu item and the Return key arrive here, and with nothing selected they
			// end as Cancel.
			if (listBoxOperators.SelectedIndex > -1)
			{			
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				// Both arguments are passed as null because the cancel handler never uses them.
				buttonCancel_Click(null, null);
			}
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void listBoxOperators_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Assumes SelectedIndex is a valid position when this event fires.
			OperatorClass opElement = (OperatorClass)listBoxOperators.Items[listBoxOperators.SelectedIndex];

			// The trailing space separates the description from the arity note; for example "≡"
			// gives its description, a space, then StringsToolTip[127].
			string operatorDescription =  opElement.Descrption + " ";
			
			switch (opElement.Type)
			{
				case OperatorType.Unary:
					operatorDescription += GlobalParams.StringsToolTip[126];
					break;
				case OperatorType.Binary:
					operatorDescription += GlobalParams.StringsToolTip[127];
					break;
				// Covers OperatorType.Both, which is used by "+", "-", "%" and "±".
				default:
					operatorDescription += GlobalParams.StringsToolTip[128];
					break;
			}

			textBox1.Text = operatorDescription;
		}

		private void InsertOperators_Resize(object sender, System.EventArgs e)
		{
			// Every offset is passed through ScreenFactorAccept so margins scale with the screen,
			// and each control is placed below the one before it.
			label1.Location = new Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
 			label1.Size = new System.Drawing.Size(Width - GlobalParams.ScreenFactorAccept(4), label1.Height);

			listBoxOperators.Location = new Point(label1.Left, label1.Bottom + GlobalParams.ScreenFactorAccept(2));
			
			// The list is a whole number of rows high: 4 on PPC and 6 otherwise, so with an
			// ItemHeight of 17 that is 68 or 102 pixels.
			listBoxOperators.Size = new System.Drawing.Size(label1.Width, ((GlobalParams.Platform == PlatformType.PPC) ? 4 : 6) * listBoxOperators.ItemHeight);

			textBox1.Location = new Point(label1.Left, listBoxOperators.Bottom + GlobalParams.ScreenFactorAccept(2));
			// The text box takes whatever height is left below the list, less a scaled bottom
			// margin.
			textBox1.Size = new System.Drawing.Size(Width - GlobalParams.ScreenFactorAccept(4), Height - listBoxOperators.Bottom - GlobalParams.ScreenFactorAccept(4));
		}

		private void listBoxOperators_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Left and Right move focus to the description box so it can be scrolled;
			// textBox1_KeyDown moves it back.
			if ((e.KeyCode == Keys.Left)||(e.KeyCode == Keys.Right))
			{
				textBox1.Focus();
			}
			else if (e.KeyCode == Keys.Return)
			{
				buttonInsert_Click(null, null);
			}
			else if (e.KeyCode == Keys.Escape)
			{
				buttonCancel_Click(null, null);
			}
		}

		private void textBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Left)||(e.KeyCode == Keys.Right))
			{
				listBoxOperators.Focus();
			}
		}

		#region Windows Form Designer generated code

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.listBoxOperators = new TalviMex.Manager.VariousList();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Вставить";
			this.menuItem1.Click += new System.EventHandler(this.buttonInsert_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Отмена";
			this.menuItem2.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 1);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(233, 17);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(4, 133);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(233, 132);
			this.textBox1.TabIndex = 2;
			this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
			// 
			// listBoxOperators
			// 
			this.listBoxOperators.ItemHeight = 20;
			this.listBoxOperators.Location = new System.Drawing.Point(3, 21);
			this.listBoxOperators.Name = "listBoxOperators";
			this.listBoxOperators.SelectedIndex = 0;
			this.listBoxOperators.Size = new System.Drawing.Size(233, 100);
			this.listBoxOperators.TabIndex = 1;
			this.listBoxOperators.Text = "variousList1";
			this.listBoxOperators.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxOperators_KeyDown);
			this.listBoxOperators.SelectedIndexChanged += new System.EventHandler(this.listBoxOperators_SelectedIndexChanged);
			// 
			// InsertOperators
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.listBoxOperators);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.Name = "InsertOperators";
			this.Text = "InsertOperators";
			this.Load += new System.EventHandler(this.InsertOperators_Load);
			this.Resize += new System.EventHandler(this.InsertOperators_Resize);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// A list entry that keeps the data LangSel supplies; Symbol is the text the caller
		/// inserts.
		/// </summary>
		private class OperatorClass : VariousItem
		{
			private string title;
			private string symbol;
			private string descrption;
			private OperatorType type;

			#region Properties

			public string Title
			{
				get { return title; }
				set { title = value; }
			}

			public string Symbol
			{
				get { return symbol; }
				set { symbol = value; }
			}

			public string Descrption
			{
				get { return descrption; }
				set { descrption = value; }
			}

			public OperatorType Type
			{
				get { return type; }
				set { type = value; }
			}

			#endregion

			/// <summary>
			/// The title and the two numbers are passed to the VariousItem base, and the other
			/// fields are kept here for the handlers to read.
			/// </summary>
			public OperatorClass(string title, string symbol, string descrption, OperatorType type) : base(title, 4, 2)
			{
				this.title = title;
				this.symbol = symbol;
				this.descrption = descrption;
				this.type = type;
			}
            
			/// <summary>
			/// Returning the title makes the list display the operator's name rather than the type
			/// name.
			/// </summary>
			public override string ToString()
			{
				return title;
			}
		}
	}
}
