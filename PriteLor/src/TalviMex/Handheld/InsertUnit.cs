#region Using directives

using System;
using System.Collections.Generic;

using TalviMex.Manager;

#if (PocketPC || SmartPhone)
using Microsoft.WindowsCE.Forms;
#endif

#endregion

namespace TalviMex
{
	namespace Handheld
	{
		public class InsertUnit : System.Windows.Forms.Form
		{
			private System.ComponentModel.IContainer components;

			private System.Windows.Forms.MainMenu mainMenu1;
			private TalviMex.Manager.VariousList lbDimentions;
			private TalviMex.Manager.VariousList lbUnits;
			private System.Windows.Forms.MenuItem btnInsert;
			private System.Windows.Forms.MenuItem btnCancel;
			private TalviMex.Manager.DynamicLabel lblDimention;
			private TalviMex.Manager.DynamicLabel lblUnit;
      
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
      
			private void InitializeComponent()
			{
				this.mainMenu1 = new System.Windows.Forms.MainMenu();
				this.btnInsert = new System.Windows.Forms.MenuItem();
				this.btnCancel = new System.Windows.Forms.MenuItem();
				this.lbDimentions = new TalviMex.Manager.VariousList();
				this.lbUnits = new TalviMex.Manager.VariousList();
				this.lblDimention = new TalviMex.Manager.DynamicLabel();
				this.lblUnit = new TalviMex.Manager.DynamicLabel();
				this.SuspendLayout();
				// 
				// mainMenu1
				// 
				this.mainMenu1.MenuItems.Add(this.btnInsert);
				this.mainMenu1.MenuItems.Add(this.btnCancel);
				// 
				// btnInsert
				// 
				this.btnInsert.Text = "Insert";
				this.btnInsert.Click += new System.EventHandler(this.buttonInsert_Click);
				// 
				// btnCancel
				// 
				this.btnCancel.Text = "Cancel";
				this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
				// 
				// lbDimentions
				// 
				this.lbDimentions.Location = new System.Drawing.Point(3, 29);
				this.lbDimentions.Name = "lbDimentions";
				this.lbDimentions.Size = new System.Drawing.Size(234, 102);
				this.lbDimentions.TabIndex = 0;
				this.lbDimentions.Text = "variousList1";
				this.lbDimentions.SelectedIndexChanged += new System.EventHandler(this.lbDimentions_SelectedIndexChanged);
				// 
				// lbUnits
				// 
				this.lbUnits.Location = new System.Drawing.Point(3, 163);
				this.lbUnits.Name = "lbUnits";
				this.lbUnits.Size = new System.Drawing.Size(234, 102);
				this.lbUnits.TabIndex = 0;
				this.lbUnits.Text = "variousList1";
				// 
				// lblDimention
				// 
				this.lblDimention.Location = new System.Drawing.Point(3, 3);
				this.lblDimention.Name = "lblDimention";
				this.lblDimention.Size = new System.Drawing.Size(234, 16);
				this.lblDimention.TabIndex = 1;
				this.lblDimention.Text = "dynamicLabel1";
				// 
				// lblUnit
				// 
				this.lblUnit.Location = new System.Drawing.Point(3, 137);
				this.lblUnit.Name = "lblUnit";
				this.lblUnit.Size = new System.Drawing.Size(234, 16);
				this.lblUnit.TabIndex = 1;
				this.lblUnit.Text = "dynamicLabel1";
				// 
				// InsertUnit
				// 
				this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
				this.AutoScroll = true;
				this.ClientSize = new System.Drawing.Size(240, 268);
				this.Controls.Add(this.lblUnit);
				this.Controls.Add(this.lblDimention);
				this.Controls.Add(this.lbUnits);
				this.Controls.Add(this.lbDimentions);
				this.Menu = this.mainMenu1;
				this.Name = "InsertUnit";
				this.Text = "InsertUnit";
				this.Load += new System.EventHandler(this.InsertUnit_Load);
				this.Resize += new System.EventHandler(this.InsertUnit_Resize);
				this.ResumeLayout(false);
			}

			public string GetUnit
			{
				get
				{
					ListBoxItemUnit item = (ListBoxItemUnit)lbUnits.Items[lbUnits.SelectedIndex];
					return item.Name;
				}
			}
		

			#region Constructor - Destructor
			
			public InsertUnit()
			{
				InitializeComponent();
			}
			#endregion
			
			#region Events handler
			private void InsertUnit_Load(object sender, System.EventArgs e)
			{
				btnInsert.Text = GlobalParams.StringsGUI[89];
				btnCancel.Text = GlobalParams.StringsGUI[90];
				lblDimention.Text = GlobalParams.StringsGUI[247] + ":";
				lblUnit.Text = GlobalParams.StringsGUI[248] + ":";
				this.Text = GlobalParams.StringsGUI[249];

				// list
				List<UnitType> types = new List<UnitType>();
				foreach(KeyValuePair<string, UnitDefinition> def in GlobalParams.BuiltInUnitsLinear)
				{
					if (!types.Contains((UnitType)def.Value.Type))
						types.Add((UnitType)def.Value.Type);
				}

				foreach (KeyValuePair<string, UnitDefinition> def in GlobalParams.BuiltInUnitsNonLinear)
				{
					if (!types.Contains((UnitType)def.Value.Type))
						types.Add((UnitType)def.Value.Type);
				}

				List<ListBoxItemDimention> items = new List<ListBoxItemDimention>();
				foreach(UnitType type in types)
					items.Add(new ListBoxItemDimention(type));

				items.Sort();
				lbDimentions.Items.Add(new ListBoxItemDimention(UnitType.All));
				lbDimentions.Items.AddRange(items.ToArray());

				if (lbDimentions.Items.Count>0)
					lbDimentions.SelectedIndex = 0;


			}

			private void lbDimentions_SelectedIndexChanged(object sender, System.EventArgs e)
			{
				if (lbDimentions.Items.Count>0 && lbDimentions.SelectedIndex!=-1)
				{
					List<ListBoxItemUnit> units = new List<ListBoxItemUnit>();
					UnitType type = ((ListBoxItemDimention)lbDimentions.Items[lbDimentions.SelectedIndex]).Type;
					foreach(KeyValuePair<string, UnitDefinition> def in GlobalParams.BuiltInUnitsLinear)
					{
						if ((UnitType)def.Value.Type == type || type == UnitType.All)
							units.Add(new ListBoxItemUnit(def.Key, def.Value.Description));
					}
					foreach (KeyValuePair<string, UnitDefinition> def in GlobalParams.BuiltInUnitsNonLinear)
					{
						if ((UnitType)def.Value.Type == type || type == UnitType.All)
							units.Add(new ListBoxItemUnit(def.Key, def.Value.Description));
					}
					units.Sort();
					lbUnits.Items.Clear();
					lbUnits.Items.AddRange(units.ToArray());
					lbUnits.Invalidate();
				}
			}

			private void buttonInsert_Click(object sender, System.EventArgs e)
			{
				if (lbUnits.Items.Count>0 && lbUnits.SelectedIndex!=-1)
					DialogResult = System.Windows.Forms.DialogResult.OK;
				else
					DialogResult = System.Windows.Forms.DialogResult.Cancel;
			}
			#endregion

			#region Unit list item
			public class ListBoxItemUnit : VariousItem, IComparable
			{
				public string Name;
				public string Description;
				
				public ListBoxItemUnit(string name, string description) : base(description + " (" + name + ")", 2, 2)
				{
					this.Name = name;
					this.Description = description;
				}

				int IComparable.CompareTo(object obj)
				{
					if (obj is ListBoxItemUnit)
						return string.Compare( Name.ToLower(), ((ListBoxItemUnit)obj).Name.ToLower());
					return 0;
				}
			}
			#endregion

			#region Unit dimention list item
			public class ListBoxItemDimention : VariousItem, IComparable
			{
				public UnitType Type;
				
				public ListBoxItemDimention(UnitType type) : base(GlobalParams.StringsGUI[(int)type], 2, 2)
				{
					this.Type = type;
				}

				int IComparable.CompareTo(object obj)
				{
					if (obj is ListBoxItemDimention)
						return string.Compare( GlobalParams.StringsGUI[(int)Type], GlobalParams.StringsGUI[(int)(((ListBoxItemDimention)obj).Type)]);
					return 0;
				}
			}
			#endregion

			private void btnCancel_Click(object sender, System.EventArgs e)
			{
				DialogResult = System.Windows.Forms.DialogResult.Cancel;
			}

			private void InsertUnit_Resize(object sender, System.EventArgs e)
			{
				lblDimention.Location = new System.Drawing.Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
				lblDimention.Size = new System.Drawing.Size(this.Width - GlobalParams.ScreenFactorAccept(4), lblDimention.Height);
				lbDimentions.Location = new System.Drawing.Point(lblDimention.Left, lblDimention.Bottom + GlobalParams.ScreenFactorAccept(2));
				lbDimentions.Size = new System.Drawing.Size(lblDimention.Width, ((GlobalParams.Platform == PlatformType.Smartphone) ? 2 : 3) * lbDimentions.ItemHeight );
				lblUnit.Location = new System.Drawing.Point(lblDimention.Left, lbDimentions.Bottom + GlobalParams.ScreenFactorAccept(2));
				lblUnit.Size = new System.Drawing.Size(this.Width - GlobalParams.ScreenFactorAccept(4), lblUnit.Height);
				lbUnits.Location = new System.Drawing.Point(lblUnit.Left, lblUnit.Bottom + GlobalParams.ScreenFactorAccept(2));
				lbUnits.Size = new System.Drawing.Size(lblUnit.Width, this.Height - lblUnit.Bottom - GlobalParams.ScreenFactorAccept(4));
			}
		}
	}
}
