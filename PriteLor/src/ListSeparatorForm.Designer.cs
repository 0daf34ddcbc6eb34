/*
 * The designer part of ListSeparatorForm. It only builds and places
 * the controls, in the layout of its twin TalviMex.Handheld.Donation; it sets no texts (the body
 * sets them) and wires no handlers (the body has none).
 */
using System.Drawing;
using System.Windows.Forms;

public sealed partial class ListSeparatorForm
{
	private void InitializeComponent()
	{
		this.lblDescription = new Label();
		this.txtExample = new TextBox();
		this.cmbSeparator = new ComboBox();
		this.lblTitle = new Label();
		this.mainMenu1 = new MainMenu();
		this.comm1 = new MenuItem();
		this.SuspendLayout();
		this.lblDescription.Location = new Point(4, 180);
		this.lblDescription.Size = new Size(232, 85);
		this.txtExample.Location = new Point(4, 115);
		this.txtExample.Multiline = true;
		this.txtExample.ScrollBars = ScrollBars.Vertical;
		this.txtExample.Size = new Size(232, 62);
		this.txtExample.TabIndex = 6;
		this.cmbSeparator.Location = new Point(4, 92);
		this.cmbSeparator.Size = new Size(232, 22);
		this.cmbSeparator.TabIndex = 7;
		this.lblTitle.Location = new Point(4, 4);
		this.lblTitle.Size = new Size(232, 85);
		this.mainMenu1.MenuItems.Add(this.comm1);
		this.AutoScaleDimensions = new SizeF(96F, 96F);
		this.AutoScaleMode = AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.ClientSize = new Size(240, 268);
		this.Controls.Add(this.lblDescription);
		this.Controls.Add(this.txtExample);
		this.Controls.Add(this.cmbSeparator);
		this.Controls.Add(this.lblTitle);
		this.Menu = this.mainMenu1;
		this.ResumeLayout(false);
	}
}
