/*
 * The designer part of AboutForm. It only builds and places the
 * controls: a caption over a text box, and the two menu items; it sets no texts (the body sets
 * them) and wires no handlers (the body has none).
 */
using System.Drawing;
using System.Windows.Forms;
using TalviMex.Manager;

public sealed partial class AboutForm
{
	private void InitializeComponent()
	{
		this.mainMenu1 = new MainMenu();
		this.comm1 = new MenuItem();
		this.comm2 = new MenuItem();
		this.lblTitle = new DynamicLabel();
		this.txtContent = new TextBox();
		this.SuspendLayout();
		this.mainMenu1.MenuItems.Add(this.comm1);
		this.mainMenu1.MenuItems.Add(this.comm2);
		this.lblTitle.Location = new Point(3, 1);
		this.lblTitle.Size = new Size(233, 17);
		this.txtContent.Location = new Point(4, 20);
		this.txtContent.Multiline = true;
		this.txtContent.ScrollBars = ScrollBars.Vertical;
		this.txtContent.Size = new Size(233, 245);
		this.txtContent.TabIndex = 1;
		this.AutoScaleDimensions = new SizeF(96F, 96F);
		this.AutoScaleMode = AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.ClientSize = new Size(240, 268);
		this.Controls.Add(this.txtContent);
		this.Controls.Add(this.lblTitle);
		this.Menu = this.mainMenu1;
		this.ResumeLayout(false);
	}
}
