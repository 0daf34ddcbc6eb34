/*
 * The designer part of InfoForm. It only builds and places the
 * controls, in the layout of its twin TalviMex.Handheld.About; it sets no texts (the body sets
 * them) and wires no handlers (the body has none).
 */
using System.Drawing;
using System.Windows.Forms;
using TalviMex.Manager;

public sealed partial class InfoForm
{
	private void InitializeComponent()
	{
		this.lblName = new Label();
		this.lblVersion = new DynamicLabel();
		this.lblComment = new DynamicLabel();
		this.lblTitle = new DynamicLabel();
		this.lblTitle1 = new DynamicLabel();
		this.lnkSite = new LinkLabel();
		this.lblCopyright = new DynamicLabel();
		this.lnkEmail1 = new LinkLabel();
		this.lblTitle2 = new DynamicLabel();
		this.lblTitle3 = new DynamicLabel();
		this.lblTitle4 = new DynamicLabel();
		this.mainMenu1 = new MainMenu();
		this.comm1 = new MenuItem();
		this.lstLegal = new VariousList();
		this.lblTitle5 = new DynamicLabel();
		this.lblTitle6 = new DynamicLabel();
		this.SuspendLayout();
		this.lblName.Location = new Point(2, 2);
		this.lblName.Size = new Size(234, 25);
		this.lblName.TextAlign = ContentAlignment.TopCenter;
		this.lblTitle3.Location = new Point(0, 35);
		this.lblTitle3.Size = new Size(99, 17);
		this.lblVersion.Location = new Point(105, 35);
		this.lblVersion.Size = new Size(104, 13);
		this.lblTitle4.Location = new Point(0, 52);
		this.lblTitle4.Size = new Size(99, 17);
		this.lblTitle2.Location = new Point(105, 52);
		this.lblTitle2.Size = new Size(104, 13);
		this.lblComment.Location = new Point(0, 69);
		this.lblComment.Size = new Size(99, 17);
		this.lblTitle.Location = new Point(105, 69);
		this.lblTitle.Size = new Size(104, 17);
		this.lblTitle5.Location = new Point(0, 88);
		this.lblTitle5.Size = new Size(99, 17);
		this.lblTitle6.Location = new Point(105, 88);
		this.lblTitle6.Size = new Size(104, 17);
		this.lblTitle1.Location = new Point(0, 107);
		this.lblTitle1.Size = new Size(99, 17);
		this.lnkSite.Location = new Point(105, 107);
		this.lnkSite.Size = new Size(104, 17);
		this.lblCopyright.Location = new Point(0, 124);
		this.lblCopyright.Size = new Size(99, 17);
		this.lnkEmail1.Location = new Point(105, 124);
		this.lnkEmail1.Size = new Size(104, 17);
		this.lstLegal.ItemHeight = 17;
		this.lstLegal.Location = new Point(3, 144);
		this.lstLegal.Size = new Size(234, 85);
		this.mainMenu1.MenuItems.Add(this.comm1);
		this.AutoScaleDimensions = new SizeF(96F, 96F);
		this.AutoScaleMode = AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.ClientSize = new Size(240, 268);
		this.Controls.Add(this.lblTitle4);
		this.Controls.Add(this.lblTitle2);
		this.Controls.Add(this.lstLegal);
		this.Controls.Add(this.lnkEmail1);
		this.Controls.Add(this.lblCopyright);
		this.Controls.Add(this.lnkSite);
		this.Controls.Add(this.lblTitle1);
		this.Controls.Add(this.lblTitle6);
		this.Controls.Add(this.lblTitle5);
		this.Controls.Add(this.lblTitle);
		this.Controls.Add(this.lblComment);
		this.Controls.Add(this.lblTitle3);
		this.Controls.Add(this.lblVersion);
		this.Controls.Add(this.lblName);
		this.Menu = this.mainMenu1;
		this.ResumeLayout(false);
	}
}
