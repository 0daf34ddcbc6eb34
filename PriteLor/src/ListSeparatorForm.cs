/*
 * Sets up a dialog with a title, a description, a two-entry combo box and one menu command. All
 * texts come from localized or looked-up strings and are set after InitializeComponent.
 */
using TalviMex.Manager;
using System;
using System.Windows.Forms;

public sealed partial class ListSeparatorForm : Form {
    private System.ComponentModel.IContainer components;
    private Label lblDescription;
    private TextBox txtAccount;
    private ComboBox cmbPaymentMethod;
    private Label lblTitle;
    private MainMenu mainMenu1;
    private MenuItem comm1;

    public ListSeparatorForm()
    {
        InitializeComponent();
        this.lblTitle.Text = GlobalParams.StringsGUI[121];
        // One looked-up substring of the localized description is replaced by another before
        // display.
        this.lblDescription.Text = GlobalParams.StringsGUI[122].Replace(StringLookup.GetString(-1722070748), StringLookup.GetString(-1722070737));
        this.cmbPaymentMethod.Items.Clear();
        this.cmbPaymentMethod.Items.Add(StringLookup.GetString(-1722070761));
        this.cmbPaymentMethod.Items.Add(StringLookup.GetString(-1722070780));
        // Selecting index 0 makes the combo box start with its first entry chosen rather than
        // empty.
        this.cmbPaymentMethod.SelectedIndex = 0;
        this.comm1.Text = GlobalParams.StringsGUI[6];
        this.Text = GlobalParams.StringsGUI[103];
    }
    
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    
}
