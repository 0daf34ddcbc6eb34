using TalviMex.Manager;
using System;
using System.Windows.Forms;

public sealed partial class InfoForm : Form {
    private System.ComponentModel.IContainer components;
    private Label lblName;
    private DynamicLabel lblVersion;
    private DynamicLabel lblComment;
    private DynamicLabel lblTitle;
    private DynamicLabel lblTitle1;
    private LinkLabel lnkSite;
    private DynamicLabel lblCopyright;
    private LinkLabel lnkEmail1;
    private DynamicLabel lblTitle2;
    private VariousList lstLegal;
    private DynamicLabel lblTitle3;
    private DynamicLabel lblTitle4;
    private MainMenu mainMenu1;
    private MenuItem comm1;
    private DynamicLabel lblTitle5;
    private DynamicLabel lblTitle6;

    public InfoForm()
    {
        InitializeComponent();
        this.Text = GlobalParams.Info.Title;
        this.lblName.Text = GlobalParams.Info.Title;
        this.lblTitle3.Text = GlobalParams.StringsGUI[174] + StringLookup.GetString(-1722070645);
        this.lblComment.Text = GlobalParams.StringsGUI[1] + StringLookup.GetString(-1722070797) + GlobalParams.StringsGUI[181].ToLower() + StringLookup.GetString(-1722070645);
        this.lblTitle.Text = StringLookup.GetString(-1722070790);
        this.lblTitle4.Text = GlobalParams.StringsGUI[4] + StringLookup.GetString(-1722070645);
        this.lblTitle1.Text = GlobalParams.StringsGUI[3] + StringLookup.GetString(-1722070645);
        this.lblCopyright.Text = GlobalParams.StringsGUI[2] + StringLookup.GetString(-1722070645);
        this.lblTitle5.Text = GlobalParams.StringsGUI[98] + StringLookup.GetString(-1722070831) + GlobalParams.CurLangFull + StringLookup.GetString(-1722070824);
        this.lblTitle6.Text = GlobalParams.StringsGUI[99];
        
        this.comm1.Text = GlobalParams.StringsGUI[6];

        lstLegal.ItemHeight = GlobalParams.ScreenFactorAccept(17);
    }
    
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    
}
