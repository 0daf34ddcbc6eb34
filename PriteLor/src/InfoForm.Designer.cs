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
		this.lblAuthorCaption = new DynamicLabel();
		this.lblAuthor = new DynamicLabel();
		this.lblSiteCaption = new DynamicLabel();
		this.lnkSite = new LinkLabel();
		this.lblEmailCaption = new DynamicLabel();
		this.lnkEmail = new LinkLabel();
		this.lblDate = new DynamicLabel();
		this.lblVersionCaption = new DynamicLabel();
		this.lblDateCaption = new DynamicLabel();
		this.mainMenu1 = new MainMenu();
		this.comm1 = new MenuItem();
		this.lstLibraries = new VariousList();
		this.lblTranslatorCaption = new DynamicLabel();
		this.lblTranslator = new DynamicLabel();
		this.SuspendLayout();
		this.lblName.Location = new Point(2, 2);
		this.lblName.Size = new Size(234, 25);
		this.lblName.TextAlign = ContentAlignment.TopCenter;
		this.lblVersionCaption.Location = new Point(0, 35);
		this.lblVersionCaption.Size = new Size(99, 17);
		this.lblVersion.Location = new Point(105, 35);
		this.lblVersion.Size = new Size(104, 13);
		this.lblDateCaption.Location = new Point(0, 52);
		this.lblDateCaption.Size = new Size(99, 17);
		this.lblDate.Location = new Point(105, 52);
		this.lblDate.Size = new Size(104, 13);
		this.lblAuthorCaption.Location = new Point(0, 69);
		this.lblAuthorCaption.Size = new Size(99, 17);
		this.lblAuthor.Location = new Point(105, 69);
		this.lblAuthor.Size = new Size(104, 17);
		this.lblTranslatorCaption.Location = new Point(0, 88);
		this.lblTranslatorCaption.Size = new Size(99, 17);
		this.lblTranslator.Location = new Point(105, 88);
		this.lblTranslator.Size = new Size(104, 17);
		this.lblSiteCaption.Location = new Point(0, 107);
		this.lblSiteCaption.Size = new Size(99, 17);
		this.lnkSite.Location = new Point(105, 107);
		this.lnkSite.Size = new Size(104, 17);
		this.lblEmailCaption.Location = new Point(0, 124);
		this.lblEmailCaption.Size = new Size(99, 17);
		this.lnkEmail.Location = new Point(105, 124);
		this.lnkEmail.Size = new Size(104, 17);
		this.lstLibraries.ItemHeight = 17;
		this.lstLibraries.Location = new Point(3, 144);
		this.lstLibraries.Size = new Size(234, 85);
		this.mainMenu1.MenuItems.Add(this.comm1);
		this.AutoScaleDimensions = new SizeF(96F, 96F);
		this.AutoScaleMode = AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.ClientSize = new Size(240, 268);
		this.Controls.Add(this.lblDateCaption);
		this.Controls.Add(this.lblDate);
		this.Controls.Add(this.lstLibraries);
		this.Controls.Add(this.lnkEmail);
		this.Controls.Add(this.lblEmailCaption);
		this.Controls.Add(this.lnkSite);
		this.Controls.Add(this.lblSiteCaption);
		this.Controls.Add(this.lblTranslator);
		this.Controls.Add(this.lblTranslatorCaption);
		this.Controls.Add(this.lblAuthor);
		this.Controls.Add(this.lblAuthorCaption);
		this.Controls.Add(this.lblVersionCaption);
		this.Controls.Add(this.lblVersion);
		this.Controls.Add(this.lblName);
		this.Menu = this.mainMenu1;
		this.ResumeLayout(false);
	}
}
