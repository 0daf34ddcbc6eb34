/*
 * Lets the user pick a function in a two-column dialog: the left list holds section names, and the
 * right list holds FunctionItem entries whose description shows in the read-only text box below.
 * Localized captions and the section list are filled on Load, not in the constructor, and Resize
 * recomputes the whole layout. The user confirms with the first menu command or Return, which sets
 * DialogResult to OK only when a function is selected. BuildSignature then turns the selected
 * entry into a name-plus-separators string.
 */
using TalviMex.Manager;
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class FunctionPickerForm : Form {
    private System.ComponentModel.IContainer components;
    private TextBox txtContent;
    private Label lblContent;
    private Label lblIndex;
    private MainMenu mainMenu1;
    private MenuItem comm1;
    private MenuItem comm2;
    private VariousList lstContent;
    private VariousList lstIndex;
    
    public FunctionPickerForm()
    {
        InitializeComponent();
    }
    
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.txtContent = new System.Windows.Forms.TextBox();
        this.lblContent = new System.Windows.Forms.Label();
        this.lblIndex = new System.Windows.Forms.Label();
        this.mainMenu1 = new System.Windows.Forms.MainMenu();
        this.comm1 = new System.Windows.Forms.MenuItem();
        this.comm2 = new System.Windows.Forms.MenuItem();
        this.lstIndex = new VariousList();
        this.lstContent = new VariousList();
        this.SuspendLayout();
        //
        // txtContent
        //
        this.txtContent.Location = new System.Drawing.Point(3, 130);
        this.txtContent.Multiline = true;
        this.txtContent.Name = "txtContent";
        this.txtContent.ReadOnly = true;
        this.txtContent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.txtContent.Size = new System.Drawing.Size(232, 128);
        this.txtContent.TabIndex = 2;
        this.txtContent.KeyDown += this.txtContent_KeyDown;
        //
        // lblContent
        //
        this.lblContent.Location = new System.Drawing.Point(124, 4);
        this.lblContent.Name = "lblContent";
        this.lblContent.Size = new System.Drawing.Size(113, 19);
        //
        // lblIndex
        //
        this.lblIndex.Location = new System.Drawing.Point(4, 4);
        this.lblIndex.Name = "lblIndex";
        this.lblIndex.Size = new System.Drawing.Size(113, 19);
        //
        // mainMenu1
        //
        this.mainMenu1.MenuItems.Add(comm1);
        this.mainMenu1.MenuItems.Add(comm2);
        //
        // comm1
        //
        this.comm1.Text = string.Empty;
        this.comm1.Click += this.comm1_Click;
        //
        // comm2
        //
        this.comm2.Text = string.Empty;
        this.comm2.Click += this.comm2_Click;
        //
        // lstIndex
        //
        this.lstIndex.ItemHeight = 17;
        this.lstIndex.Location = new System.Drawing.Point(4, 22);
        this.lstIndex.Name = "lstIndex";
        this.lstIndex.SelectedIndex = 0;
        this.lstIndex.Size = new System.Drawing.Size(114, 102);
        this.lstIndex.TabIndex = 0;
        this.lstIndex.Text = "lstIndex";
        this.lstIndex.KeyDown += this.lstIndex_KeyDown;
        this.lstIndex.SelectedIndexChanged += this.lstIndex_SelectedIndexChanged;
        //
        // lstContent
        //
        this.lstContent.ItemHeight = 17;
        this.lstContent.Location = new System.Drawing.Point(124, 22);
        this.lstContent.Name = "lstContent";
        this.lstContent.SelectedIndex = 0;
        this.lstContent.Size = new System.Drawing.Size(112, 102);
        this.lstContent.TabIndex = 1;
        this.lstContent.Text = "lstContent";
        this.lstContent.KeyDown += this.lstContent_KeyDown;
        this.lstContent.SelectedIndexChanged += this.lstContent_SelectedIndexChanged;
        //
        // FunctionPickerForm
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.AutoScroll = true;
        this.ClientSize = new System.Drawing.Size(240, 266);
        this.Controls.Add(this.lstIndex);
        this.Controls.Add(this.lstContent);
        this.Controls.Add(this.txtContent);
        this.Controls.Add(this.lblContent);
        this.Controls.Add(this.lblIndex);
        this.Menu = this.mainMenu1;
        this.Name = "HelpForm";
        this.Text = "HelpForm";
        this.Load += this.FunctionPickerForm_Load;
        this.Resize += this.FunctionPickerForm_Resize;
        this.ResumeLayout(false);
    }
    
    /// <summary>
    /// Builds the text for the selected function: its name, a looked-up suffix, then one
    /// ArgumentsSeparator for each argument after the first. So ArgumentCount 3 gives name + suffix
    /// + two separators, and a count of 0 or 1 adds none. It reads lstContent.SelectedIndex
    /// directly and casts, so it needs a selected item that is a FunctionItem, which is the state
    /// after comm1_Click returns OK.
    /// </summary>
    public string BuildSignature()
    {
        FunctionPickerForm.FunctionItem f = (FunctionPickerForm.FunctionItem)lstContent.Items[lstContent.SelectedIndex];
        string signature = f.ItemName + StringLookup.GetString(-1722070417);
        for (int i = 1; i < f.ArgumentCount; i++) {
            signature += GlobalParams.ArgumentsSeparator;
        }
        return signature;
    }
    
    /// <summary>
    /// Captions and list contents are filled here rather than in the constructor, replacing the
    /// placeholder names and texts set in InitializeComponent.
    /// </summary>
    private void FunctionPickerForm_Load(object sender, EventArgs e)
    {
        SwitchCulture();
    }
    
    /// <summary>
    /// Resets every localized text and clears lstIndex before refilling it, so calling it again
    /// does not duplicate entries.
    /// </summary>
    private void SwitchCulture()
    {
        comm1.Text = GlobalParams.StringsGUI[89];
        comm2.Text = GlobalParams.StringsGUI[90];
        lblContent.Text = GlobalParams.StringsGUI[96];
        lblIndex.Text = GlobalParams.StringsGUI[97];
        lstIndex.Items.Clear();
        // Five sections come from consecutive string indices 91 to 95; the remaining three use
        // non-contiguous indices, giving eight entries in all.
        for (int i = 91; i <= 95; i++) {
            lstIndex.Items.Add(new VariousItem(GlobalParams.StringsGUI[i], 4, 2));
        }
        lstIndex.Items.Add(new VariousItem(GlobalParams.StringsGUI[146], 4, 2));
        lstIndex.Items.Add(new VariousItem(GlobalParams.StringsGUI[245], 4, 2));
        lstIndex.Items.Add(new VariousItem(GlobalParams.StringsGUI[246], 4, 2));
        // Row heights are rescaled from InitializeComponent's fixed 17 by the screen factor.
        // Resize derives list heights from ItemHeight, so this value also sets how tall the lists
        // are.
        lstIndex.ItemHeight = GlobalParams.ScreenFactorAccept(17);
        lstIndex.SelectedIndex = 0;
        lstContent.ItemHeight = GlobalParams.ScreenFactorAccept(17);
        lstContent.SelectedIndex = 0;
        Text = GlobalParams.StringsGUI[74] + StringLookup.GetString(-1722069861) + GlobalParams.StringsGUI[88];
    }
    #region Functions
    /// <summary>
    /// Maps a section position to its FunctionSections value: 1 through 7 each give one section.
    /// Zero or any other value falls to the default and returns all seven flags combined.
    /// </summary>
    private FunctionSections GetFunctionSection(int i)
    {
        switch (i) {
            case 1:
                return FunctionSections.Common;
            case 2:
                return FunctionSections.Trigonometric;
            case 3:
                return FunctionSections.Hyperbolic;
            case 4:
                return FunctionSections.Analytic;
            case 5:
                return FunctionSections.Programming;
            case 6:
                return FunctionSections.MatricesAndVectors;
            case 7:
                return FunctionSections.Statistic;
            default:
                return FunctionSections.Common | FunctionSections.Trigonometric | FunctionSections.Hyperbolic | FunctionSections.Analytic | FunctionSections.Programming | FunctionSections.MatricesAndVectors | FunctionSections.Statistic;
        }
    }
    #endregion
    /// <summary>
    /// Returns early when the list is empty or nothing is selected (SelectedIndex -1), since the
    /// cast below indexes Items with the selected position.
    /// </summary>
    private void lstContent_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (lstContent.Items.Count == 0 || lstContent.SelectedIndex == -1) {
            return;
        }
        FunctionPickerForm.FunctionItem f = (FunctionPickerForm.FunctionItem)lstContent.Items[lstContent.SelectedIndex];
        txtContent.Text = f.Description;
    }
    /// <summary>
    /// Closes with OK only when a function is selected; with no selection it behaves exactly like
    /// the cancel command. Setting DialogResult on a modally shown form closes it.
    /// </summary>
    private void comm1_Click(object sender, EventArgs e)
    {
        if (lstContent.SelectedIndex > -1) {
            DialogResult = DialogResult.OK;
        } else {
            comm2_Click(null, null);
        }
    }
    private void comm2_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }
    #region Keyboard
    /// <summary>
    /// Left and Right cycle focus through the three panes in the order lstIndex, lstContent,
    /// txtContent and back to lstIndex, with Left moving the opposite way. Each handler covers only
    /// its own pane's neighbours.
    /// </summary>
    private void lstIndex_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Left) {
            txtContent.Focus();
            return;
        }
        if (e.KeyCode == Keys.Right) {
            lstContent.Focus();
        }
    }
    private void lstContent_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Left) {
            lstIndex.Focus();
            return;
        }
        if (e.KeyCode == Keys.Right) {
            txtContent.Focus();
            return;
        }
        // Return and Escape are handled only in the content list, where they map to the OK and
        // cancel commands.
        if (e.KeyCode == Keys.Return) {
            comm1_Click(null, null);
            return;
        }
        if (e.KeyCode == Keys.Escape) {
            comm2_Click(null, null);
        }
    }
    private void txtContent_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Left) {
            lstContent.Focus();
            return;
        }
        if (e.KeyCode == Keys.Right) {
            lstIndex.Focus();
        }
    }
    /// <summary>
    /// Lays out the controls in dependency order. The labels come first, because lblContent is
    /// placed from lblIndex.Right; then each list goes below its label; then txtContent goes below
    /// lstIndex and takes the remaining space.
    /// </summary>
    private void FunctionPickerForm_Resize(object sender, EventArgs e)
    {
        lblIndex.Location = new Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
        // Each label takes half the form width minus a scaled margin, so the two columns split the
        // width evenly.
        lblIndex.Size = new Size(Width / 2 - GlobalParams.ScreenFactorAccept(3), lblIndex.Height);
        lblContent.Location = new Point(lblIndex.Right + GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
        lblContent.Size = new Size(Width / 2 - GlobalParams.ScreenFactorAccept(3), lblContent.Height);
        lstIndex.Location = new Point(lblIndex.Left, lblIndex.Bottom + GlobalParams.ScreenFactorAccept(2));
        // Lists show four rows on PPC and six otherwise; with an ItemHeight of 17 that is 68 or
        // 102 pixels.
        lstIndex.Size = new Size(lblIndex.Width, (GlobalParams.Platform == PlatformType.PPC ? 4 : 6) * lstIndex.ItemHeight);
        lstContent.Location = new Point(lblContent.Left, lblContent.Bottom + GlobalParams.ScreenFactorAccept(2));
        lstContent.Size = new Size(lblContent.Width, (GlobalParams.Platform == PlatformType.PPC ? 4 : 6) * lstContent.ItemHeight);
        txtContent.Location = new Point(lblIndex.Left, lstIndex.Bottom + GlobalParams.ScreenFactorAccept(2));
        // The text box spans the form width minus a scaled margin, and its height is whatever is
        // left below lstIndex minus another margin.
        txtContent.Size = new Size(Width - GlobalParams.ScreenFactorAccept(4), Height - lstIndex.Bottom - GlobalParams.ScreenFactorAccept(4));
    }
    #endregion
    #region FunDef
    /// <summary>
    /// A list entry for one function, holding its display name, description text and argument
    /// count. The base VariousItem is built with the name and the fixed values 4 and 2.
    /// </summary>
    public sealed class FunctionItem : VariousItem, IComparable
    {
        public string ItemName;
        
        public string Description;
        
        public int ArgumentCount;

        public bool HasCount;

        public FunctionItem(string name, string description, int argumentCount, int nCols):base(name, 4, 2)
        {
            ItemName = name;
            Description = description;
            ArgumentCount = argumentCount;
        }

        /// <summary>
        /// Display text is ItemName alone unless HasCount is set, in which case the argument count
        /// is wrapped between two looked-up strings. The setter only replaces ItemName and leaves
        /// the count untouched.
        /// </summary>
        public override string Text
        {
            get {
                return ItemName + (HasCount ? StringLookup.GetString(-1722070831) + ArgumentCount + StringLookup.GetString(-1722070990) : string.Empty);
            }
            set { ItemName = value; }
        }
        /// <summary>
        /// Returning Text makes list display and string conversion show the same label, including
        /// the count.
        /// </summary>
        public override string ToString() { return Text; }

        /// <summary>
        /// Orders by name ignoring case via ToLower, then by argument count, so "Sin" with 2
        /// arguments sorts after "sin" with 1 (difference 1). Any object that is not a FunctionItem
        /// compares as equal (0).
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (obj is FunctionItem) {
                int comp = string.Compare(ItemName.ToLower(), ((FunctionItem)obj).ItemName.ToLower());
                if (comp == 0) return ArgumentCount - ((FunctionItem)obj).ArgumentCount;
                return comp;
            }
            return 0;
        }
    }
    #endregion
}
