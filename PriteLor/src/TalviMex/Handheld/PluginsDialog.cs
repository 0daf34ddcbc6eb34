/*
 * Dialog that lists the entries of GlobalParams.Plugins, shows the selected one's details and
 * turns it on or off. Load fills the list in the same order as GlobalParams.Plugins, so the list's
 * SelectedIndex is used directly as an index into that collection throughout. Disabled entries
 * carry a "* " prefix that Start removes and Stop adds. RefreshControls keeps exactly one of Start
 * and Stop enabled for a selection. Resize stacks the controls top to bottom and splits the
 * leftover height between the list and the description box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TalviMex.Manager;

namespace TalviMex.Handheld
{
    public class PluginsDialog : Form
    {
        #region Designer generated code
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.lblPluginsList = new TalviMex.Manager.DynamicLabel();
            this.lblAuthor = new TalviMex.Manager.DynamicLabel();
            this.lbTitle = new TalviMex.Manager.DynamicLabel();
            this.lblDescription = new TalviMex.Manager.DynamicLabel();
            this.tbAuthor = new System.Windows.Forms.TextBox();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.lbPluginsList = new TalviMex.Manager.VariousList();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.btnStart = new System.Windows.Forms.MenuItem();
            this.btnStop = new System.Windows.Forms.MenuItem();
            this.btnOK = new System.Windows.Forms.MenuItem();

            this.SuspendLayout();

            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.btnOK);

            this.lblPluginsList.Location = new System.Drawing.Point(4, 4);
            this.lblPluginsList.Name = "lblPluginsList";
            this.lblPluginsList.Size = new System.Drawing.Size(233, 16);
            this.lblPluginsList.TabIndex = 14;

            this.lblAuthor.Location = new System.Drawing.Point(3, 227);
            this.lblAuthor.Name = "lblAuthor";
            this.lblAuthor.Size = new System.Drawing.Size(233, 16);
            this.lblAuthor.TabIndex = 13;

            this.lbTitle.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbTitle.Location = new System.Drawing.Point(5, 107);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(233, 20);
            this.lbTitle.TabIndex = 12;

            this.lblDescription.Location = new System.Drawing.Point(5, 133);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(233, 16);
            this.lblDescription.TabIndex = 11;

            this.tbAuthor.Location = new System.Drawing.Point(4, 244);
            this.tbAuthor.Name = "tbAuthor";
            this.tbAuthor.ReadOnly = true;
            this.tbAuthor.Size = new System.Drawing.Size(233, 21);
            this.tbAuthor.TabIndex = 10;

            this.tbDescription.Location = new System.Drawing.Point(4, 150);
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.ReadOnly = true;
            this.tbDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbDescription.Size = new System.Drawing.Size(233, 71);
            this.tbDescription.TabIndex = 9;

            this.lbPluginsList.Location = new System.Drawing.Point(3, 21);
            this.lbPluginsList.Name = "lbPluginsList";
            this.lbPluginsList.Size = new System.Drawing.Size(234, 80);
            this.lbPluginsList.TabIndex = 8;
            this.lbPluginsList.SelectedIndexChanged += new System.EventHandler(this.lbPluginsList_SelectedIndexChanged);

            this.menuItem1.MenuItems.Add(this.btnStart);
            this.menuItem1.MenuItems.Add(this.btnStop);
            this.menuItem1.Text = "";

            this.btnStart.Text = "";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);

            this.btnStop.Text = "";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);

            this.btnOK.Text = "";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.lblPluginsList);
            this.Controls.Add(this.lblAuthor);
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.tbAuthor);
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.lbPluginsList);

            this.Menu = this.mainMenu1;
            this.Name = "PluginsDialog";
            this.Text = "";

            this.Load += new System.EventHandler(this.PluginsDialog_Load);
            this.Resize += new EventHandler(this.PluginsDialog_Resize);

            this.ResumeLayout(false);
        }
        #endregion

        #region Constructors
        public PluginsDialog()
        {
            InitializeComponent();
            // Captions come from GlobalParams.StringsGUI because the designer leaves every text
            // blank.
            lblAuthor.Text = GlobalParams.StringsGUI[1] + ":";
            lblDescription.Text = GlobalParams.StringsGUI[189] + ":";
            lblPluginsList.Text = GlobalParams.StringsGUI[224] + ":";
            btnOK.Text = GlobalParams.StringsGUI[158];
            btnStart.Text = GlobalParams.StringsGUI[119];
            btnStop.Text = GlobalParams.StringsGUI[118];
            this.Text = GlobalParams.StringsGUI[225];
            menuItem1.Text = GlobalParams.StringsGUI[5];
            // The list is still empty here, so both Start and Stop begin disabled.
            RefreshControls();
        }
        #endregion

        #region Private declarations
        /// <summary>
        /// With no items or no selection both commands are disabled. Otherwise Stop is enabled for
        /// an enabled entry and Start for a disabled one.
        /// </summary>
        private void RefreshControls()
        {
            if (lbPluginsList.Items.Count == 0 || lbPluginsList.SelectedIndex == -1)
            {
                btnStart.Enabled = false;
                btnStop.Enabled = false;
                return;
            }
            bool startEnable = false;
            bool stopEnable = false;
            if (lbPluginsList.Items.Count > 0 && lbPluginsList.SelectedIndex != -1)
            {
                if (GlobalParams.Plugins[lbPluginsList.SelectedIndex].Enabled)
                {
                    stopEnable = true;
                }
                else
                {
                    startEnable = true;
                }
            }
            btnStart.Enabled = startEnable;
            btnStop.Enabled = stopEnable;
        }
        /// <summary>
        /// Each entry reads "Title (Version)", with a leading "* " when the entry is disabled. The
        /// first entry is selected when the list is not empty.
        /// </summary>
        private void PluginsDialog_Load(object sender, System.EventArgs e)
        {
            this.lbPluginsList.Items.Clear();
            foreach (PluginInfo pi in GlobalParams.Plugins)
            {
                lbPluginsList.Items.Add(new VariousItem((!pi.Enabled ? "* " : "") + pi.Info.Title + " (" + pi.Info.Version.ToString()+ ")", GlobalParams.ScreenFactorAccept(4), 0));
            }
            if (lbPluginsList.Items.Count > 0)
            {
                lbPluginsList.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Changes only an entry that is disabled, then strips the marker so the text matches its
        /// new state; RefreshControls then swaps which command is enabled.
        /// </summary>
        private void btnStart_Click(object sender, System.EventArgs e)
        {
            if (lbPluginsList.SelectedIndex == -1) return;
            if (!GlobalParams.Plugins[lbPluginsList.SelectedIndex].Enabled)
            {
                GlobalParams.Plugins[lbPluginsList.SelectedIndex].Enabled = true;
                lbPluginsList.Items[lbPluginsList.SelectedIndex].Text = lbPluginsList.Items[lbPluginsList.SelectedIndex].Text.Substring(2);
                lbPluginsList.Invalidate();
            }
            RefreshControls();
        }
        /// <summary>
        /// Changes only an enabled entry and prepends the marker that Load uses for disabled
        /// entries.
        /// </summary>
        private void btnStop_Click(object sender, System.EventArgs e)
        {
            if (lbPluginsList.SelectedIndex == -1) return;
            if (GlobalParams.Plugins[lbPluginsList.SelectedIndex].Enabled)
            {
                GlobalParams.Plugins[lbPluginsList.SelectedIndex].Enabled = false;
                lbPluginsList.Items[lbPluginsList.SelectedIndex].Text = "* " + lbPluginsList.Items[lbPluginsList.SelectedIndex].Text;
                lbPluginsList.Invalidate();
            }
            RefreshControls();
        }

        /// <summary>
        /// Shows title, author and description for the selection. When the entry implements
        /// IPluginHandleEvaluation and lists at least one term, a heading is appended, followed by
        /// one line per term made of its name and description.
        /// </summary>
        private void lbPluginsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lbPluginsList.Items.Count > 0 && lbPluginsList.SelectedIndex != -1)
            {
                lbTitle.Text = GlobalParams.Plugins[lbPluginsList.SelectedIndex].Info.Title;
                tbAuthor.Text = GlobalParams.Plugins[lbPluginsList.SelectedIndex].Info.Author;
                tbDescription.Text = GlobalParams.Plugins[lbPluginsList.SelectedIndex].Info.Description;
                if (GlobalParams.Plugins[lbPluginsList.SelectedIndex].Plugin is IPluginHandleEvaluation)
                {
                    TermInfo[] ti = ((IPluginHandleEvaluation)GlobalParams.Plugins[lbPluginsList.SelectedIndex].Plugin).TermsHandled;
                    if (ti.Length > 0)
                    {
                        tbDescription.Text = tbDescription.Text + "\r\n\r\n"+ GlobalParams.StringsGUI[226] + ":\r\n";
                        for (int i = 0; i < ti.Length; i++)
                        {
                            tbDescription.Text = tbDescription.Text + ti[i].GetName(GlobalParams.NamingType) + ti[i].Description + "\r\n";
                        }
                    }
                        
                }
                
            }
            RefreshControls();
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// fullHeight is the form height minus the four labels, the author box and a scaled 16 for
        /// gaps. The list takes half of that, rounded down to whole item rows and never less than
        /// one row. With fullHeight 200 and ItemHeight 18, half is 100, which gives 5 rows or 90.
        /// The description box gets the remaining 110, but never less than the author box's height.
        /// </summary>
        private void PluginsDialog_Resize(object sender, System.EventArgs e)
        {
            int fullHeight = this.Height - (this.lblPluginsList.Height + this.lbTitle.Height + this.lblDescription.Height + this.lblAuthor.Height + this.tbAuthor.Height) - GlobalParams.ScreenFactorAccept(16);
            int listHeight = (int)((double)fullHeight / 2 / this.lbPluginsList.ItemHeight) * this.lbPluginsList.ItemHeight;
            listHeight = (listHeight >= this.lbPluginsList.ItemHeight) ? listHeight : this.lbPluginsList.ItemHeight;

            this.lblPluginsList.Size = new System.Drawing.Size(this.Width - GlobalParams.ScreenFactorAccept(4), this.lblPluginsList.Height);
            this.lblPluginsList.Location = new System.Drawing.Point(GlobalParams.ScreenFactorAccept(2), GlobalParams.ScreenFactorAccept(2));
            // Each control is placed a scaled 2 below the bottom of the one above it, so this
            // order from top to bottom must be kept.
            this.lbPluginsList.Size = new System.Drawing.Size(this.lblPluginsList.Width, listHeight);
            this.lbPluginsList.Location = new System.Drawing.Point(this.lblPluginsList.Left, this.lblPluginsList.Bottom + GlobalParams.ScreenFactorAccept(2));

            this.lbTitle.Size = new System.Drawing.Size(this.lblPluginsList.Width, this.lbTitle.Height);
            this.lbTitle.Location = new System.Drawing.Point(this.lblPluginsList.Left, this.lbPluginsList.Bottom + GlobalParams.ScreenFactorAccept(2));
            this.lblDescription.Size = new System.Drawing.Size(this.lblPluginsList.Width, this.lblDescription.Height);
            this.lblDescription.Location = new System.Drawing.Point(this.lblPluginsList.Left, this.lbTitle.Bottom + GlobalParams.ScreenFactorAccept(2));


            this.tbDescription.Size = new System.Drawing.Size(this.lblPluginsList.Width, (fullHeight - listHeight) >= this.tbAuthor.Height ? fullHeight - listHeight : this.tbAuthor.Height);
            this.tbDescription.Location = new System.Drawing.Point(this.lblPluginsList.Left, this.lblDescription.Bottom + GlobalParams.ScreenFactorAccept(2));
            this.lblAuthor.Size = new System.Drawing.Size(this.lblPluginsList.Width, this.lblAuthor.Height);
            this.lblAuthor.Location = new System.Drawing.Point(this.lblPluginsList.Left, this.tbDescription.Bottom + GlobalParams.ScreenFactorAccept(2));
            this.tbAuthor.Size = new System.Drawing.Size(this.lblPluginsList.Width, this.tbAuthor.Height);
            this.tbAuthor.Location = new System.Drawing.Point(this.lblPluginsList.Left, this.lblAuthor.Bottom + GlobalParams.ScreenFactorAccept(2));
        }
        #endregion

        #region Private fields
        private System.Windows.Forms.MainMenu mainMenu1;
        private TalviMex.Manager.DynamicLabel lblPluginsList;
        private TalviMex.Manager.DynamicLabel lblAuthor;
        private TalviMex.Manager.DynamicLabel lbTitle;
        private TalviMex.Manager.DynamicLabel lblDescription;
        private System.Windows.Forms.TextBox tbAuthor;
        private System.Windows.Forms.TextBox tbDescription;
        /// <summary>
        /// Row positions match the indexes in GlobalParams.Plugins.
        /// </summary>
        private TalviMex.Manager.VariousList lbPluginsList;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem btnStart;
        private System.Windows.Forms.MenuItem btnStop;
        private System.Windows.Forms.MenuItem btnOK;
        #endregion
    }
}
