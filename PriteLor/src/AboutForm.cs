/*
 * Shows a dialog with a title label, a text box and two menu commands. The constructor runs
 * InitializeComponent first, then overwrites the menu, title label and window captions with
 * localized strings from GlobalParams.StringsGUI.
 */
using TalviMex.Manager;
using System.Windows.Forms;

public sealed partial class AboutForm : Form {
    private System.ComponentModel.IContainer components;
    private MainMenu mainMenu1;
    private DynamicLabel lblTitle;
    private TextBox txtContent;
    private MenuItem comm1;
    private MenuItem comm2;

    public AboutForm()
    {
        InitializeComponent();
        this.comm1.Text = GlobalParams.StringsGUI[508];
        this.comm2.Text = GlobalParams.StringsGUI[158];
        // The title is a localized caption followed by a looked-up suffix string.
        this.lblTitle.Text = GlobalParams.StringsGUI[513] + StringLookup.GetString(-1722070645);
        this.Text = GlobalParams.StringsGUI[512];
    }
    
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    
}
