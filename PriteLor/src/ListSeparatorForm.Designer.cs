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
		this.txtAccount = new TextBox();
		this.cmbPaymentMethod = new ComboBox();
		this.lblTitle = new Label();
		this.mainMenu1 = new MainMenu();
		this.comm1 = new MenuItem();
		this.SuspendLayout();
		this.lblDescription.Location = new Point(4, 180);
		this.lblDescription.Size = new Size(232, 85);
		this.txtAccount.Location = new Point(4, 115);
		this.txtAccount.Multiline = true;
		this.txtAccount.ScrollBars = ScrollBars.Vertical;
		this.txtAccount.Size = new Size(232, 62);
		this.txtAccount.TabIndex = 6;
		this.cmbPaymentMethod.Location = new Point(4, 92);
		this.cmbPaymentMethod.Size = new Size(232, 22);
		this.cmbPaymentMethod.TabIndex = 7;
		this.lblTitle.Location = new Point(4, 4);
		this.lblTitle.Size = new Size(232, 85);
		this.mainMenu1.MenuItems.Add(this.comm1);
		this.AutoScaleDimensions = new SizeF(96F, 96F);
		this.AutoScaleMode = AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.ClientSize = new Size(240, 268);
		this.Controls.Add(this.lblDescription);
		this.Controls.Add(this.txtAccount);
		this.Controls.Add(this.cmbPaymentMethod);
		this.Controls.Add(this.lblTitle);
		this.Menu = this.mainMenu1;
		this.ResumeLayout(false);
	}
}
