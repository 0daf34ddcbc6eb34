/*
 * Fills an information dialog with the application title, localized captions and fixed values.
 * InitializeComponent must run first so the labels exist before their text is set.
 */
using TalviMex.Manager;
using System;
using System.Windows.Forms;

public sealed partial class InfoForm : Form {
    private System.ComponentModel.IContainer components;
    private Label lblName;
    private DynamicLabel lblVersion;
    private DynamicLabel lblAuthorCaption;
    private DynamicLabel lblAuthor;
    private DynamicLabel lblSiteCaption;
    private LinkLabel lnkSite;
    private DynamicLabel lblEmailCaption;
    private LinkLabel lnkEmail;
    private DynamicLabel lblDate;
    private VariousList lstLibraries;
    private DynamicLabel lblVersionCaption;
    private DynamicLabel lblDateCaption;
    private MainMenu mainMenu1;
    private MenuItem comm1;
    private DynamicLabel lblTranslatorCaption;
    private DynamicLabel lblTranslator;

    public InfoForm()
    {
        InitializeComponent();
        this.Text = GlobalParams.Info.Title;
        this.lblName.Text = GlobalParams.Info.Title;
        this.lblVersionCaption.Text = GlobalParams.StringsGUI[174] + StringLookup.GetString(-1722070645);
        // The author caption joins two localized strings, the second lower-cased, around a
        // looked-up separator. It ends with the same looked-up suffix as the other captions.
        this.lblAuthorCaption.Text = GlobalParams.StringsGUI[1] + StringLookup.GetString(-1722070797) + GlobalParams.StringsGUI[181].ToLower() + StringLookup.GetString(-1722070645);
        this.lblAuthor.Text = StringLookup.GetString(-1722070790);
        this.lblDateCaption.Text = GlobalParams.StringsGUI[4] + StringLookup.GetString(-1722070645);
        this.lblSiteCaption.Text = GlobalParams.StringsGUI[3] + StringLookup.GetString(-1722070645);
        this.lblEmailCaption.Text = GlobalParams.StringsGUI[2] + StringLookup.GetString(-1722070645);
        // The translator caption embeds the full name of the current language between two
        // looked-up strings; the translator's name comes from the localized strings.
        this.lblTranslatorCaption.Text = GlobalParams.StringsGUI[98] + StringLookup.GetString(-1722070831) + GlobalParams.CurLangFull + StringLookup.GetString(-1722070824);
        this.lblTranslator.Text = GlobalParams.StringsGUI[99];
        
        this.comm1.Text = GlobalParams.StringsGUI[6];

        // Item height is scaled by the screen factor so library rows keep a matching size on
        // different displays.
        lstLibraries.ItemHeight = GlobalParams.ScreenFactorAccept(17);
    }
    
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    
}
