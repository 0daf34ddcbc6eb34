/*
 * Dialog for choosing the row and column count of a new matrix, starting at 3 by 3, and previewing
 * it. Arrow keys change the counts. Taps near the form's edges are turned into the same key
 * events, so both inputs share one path. Each change calls Invalidate, and OnPaint then redraws
 * the two counts, four arrow triangles and a preview built from SelectedMatrix. Menu item one or
 * Return closes with OK, after which the caller reads Rows, Cols or SelectedMatrix.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using TalviMex.Manager;
using TalviMex.Control;

namespace TalviMex.Handheld
{
    public class InsertMatrix : Form
    {
        #region Fields and Properties
        #region Private fields
        private int rows;
        private int cols;
        /// <summary>
        /// Height of the strip at the top that holds the two count labels; the preview, the centre
        /// line and the upper tap zone are all placed below it.
        /// </summary>
        private int topMargin;
        private MathControl math;
        #endregion
        #region Properties
        public int Rows
        {
            get { return rows; }
            set { rows = value; }
        }
        public int Cols
        {
            get { return cols; }
            set { cols = value; }
        }
        /// <summary>
        /// Builds the matrix call text from the current counts, e.g. rows 2 and cols 4 give
        /// Function.Mat followed by "(2", the argument separator and "4)".
        /// </summary>
        public string SelectedMatrix
        {
            get { return Function.Mat + "(" + rows.ToString() + GlobalParams.ArgumentsSeparator + cols.ToString() + ")"; }
        }
        #endregion
        #endregion

        #region Constructors
        public InsertMatrix()
        {
            InitializeComponent();
            math = new MathControl();
            Text = GlobalParams.StringsGUI[127];
            menuItem1.Text = GlobalParams.StringsGUI[128];
            menuItem2.Text = GlobalParams.StringsGUI[90];
            rows = 3;
            cols = 3;
            // Set here so the first paint and the first tap already have the scaled margin.
            topMargin = GlobalParams.ScreenFactorAccept(20);
        }
        #endregion
        #region Public methods
        #endregion
        #region Private methods
        private void menuItem1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }
        private void menuItem2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// Up and Left lower rows and cols but never below 1, Down and Right raise them with no
        /// upper limit, Return confirms and other keys are ignored; Invalidate runs only when a
        /// count really changed.
        /// </summary>
        private void InsertMatrix_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                if (rows > 1)
                {
                    rows--;
                    this.Invalidate();
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                rows++;
                this.Invalidate();
            }
            else if (e.KeyCode == Keys.Left)
            {
                if (cols > 1)
                {
                    cols--;
                    this.Invalidate();
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                cols++;
                this.Invalidate();
            }
            else if (e.KeyCode == Keys.Return)
            {
                this.DialogResult = DialogResult.OK;

            }
        }
        /// <summary>
        /// Each tap zone is tested on its own, so a corner tap can change both counts at once. With
        /// borderSize 40 and Width 240, X up to 40 acts as Left and X from 200 acts as Right.
        /// </summary>
        private void InsertMatrix_MouseDown(object sender, MouseEventArgs e)
        {
            int borderSize = GlobalParams.ScreenFactorAccept(40);
            if (e.X <= borderSize)
            {
                InsertMatrix_KeyDown(null, new KeyEventArgs(Keys.Left));
            }
            if (e.X >= (this.Width - borderSize))
            {
                InsertMatrix_KeyDown(null, new KeyEventArgs(Keys.Right));
            }
            // The upper zone is the band from topMargin to topMargin plus borderSize, so taps on
            // the label strip above it change nothing.
            if ((e.Y <= (borderSize + topMargin)) && (e.Y >= topMargin))
            {
                InsertMatrix_KeyDown(null, new KeyEventArgs(Keys.Up));
            }
            if (e.Y >= (this.ClientSize.Height - borderSize))
            {
                InsertMatrix_KeyDown(null, new KeyEventArgs(Keys.Down));
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.DrawString(GlobalParams.StringsGUI[125] + ": " + rows.ToString(), this.Font, Brushes.Black, 2, 2);
            e.Graphics.DrawString(GlobalParams.StringsGUI[126] + ": " + cols.ToString(), this.Font, Brushes.Black, this.Width / 2, 2);

            // Midpoint of the area below the label strip: with Height 266 and topMargin 20 it is
            // 143, the same as 20 + (266 - 20) / 2.
            int centerY = (this.Height + topMargin) / 2;
            int centerX = this.Width / 2;

            int indent = GlobalParams.ScreenFactorAccept(6);
            int mark = GlobalParams.ScreenFactorAccept(8);
            int step = GlobalParams.ScreenFactorAccept(10);

            // Left, right, up and down arrows in that order, each a triangle whose tip is nearer
            // the edge; the right and down arrows use twice the offsets and half-widths of the
            // other two.
            e.Graphics.FillPolygon(Brushes.Black, new Point[]{ new Point(step, centerY - mark), 
                                                                             new Point(indent, centerY), 
                                                                             new Point(step, centerY + mark) });
            e.Graphics.FillPolygon(Brushes.Black, new Point[]{ new Point(this.Width - 2 * step, centerY - 2 * mark), 
                                                                             new Point(this.Width - 2 * indent, centerY), 
                                                                             new Point(this.Width - 2 * step, centerY + 2 * mark) });
            e.Graphics.FillPolygon(Brushes.Black, new Point[]{ new Point(centerX - mark, topMargin + step), 
                                                                             new Point(centerX, topMargin + indent), 
                                                                             new Point(centerX + mark, topMargin + step) });
            e.Graphics.FillPolygon(Brushes.Black, new Point[]{ new Point(centerX - 2 * mark, this.ClientSize.Height - 2 * step), 
                                                                             new Point(centerX, this.ClientSize.Height - 2 * indent), 
                                                                             new Point(centerX + 2 * mark, this.ClientSize.Height - 2 * step) });
            // The preview is rebuilt on every paint, so it always follows the current rows and
            // cols.
            math.Terms = new Term[] { new Term("#", TermType.Operand, 0) };
            math.Action(SelectedMatrix);

            // When the real preview would not fit inside the area below the strip less three steps
            // of margin, a fixed placeholder with ellipsis cells is drawn instead; the labels
            // still show the real counts.
            if (math.Size.Width > (this.Width - 3 * step) || math.Size.Height > (this.Height - topMargin - 3 * step))
            {
                string sep = GlobalParams.ArgumentsSeparator.ToString();
                math.Terms = Converter.ToTerms(Function.Mat + "(#" + sep + "#" + sep + "…" + sep + "#" + sep + "#" + sep + "#" + sep + "…" +
                                               sep + "#" + sep + "…" + sep + "…" + sep + "…" + sep + "…" + sep + "#" + sep + "#" + sep + "…" +
                                               sep + "#" + sep + "4" + sep + "4)");
                // Runs after the terms are replaced, before Size is read again for centring.
                math.PrePainter();
            }
            // Centres the preview horizontally and vertically within the area below the label
            // strip.
            math.OnPaint(new PaintEventArgs(e.Graphics, new Rectangle((this.Width - math.Size.Width) / 2, ((this.Height + topMargin - math.Size.Height) / 2),
                                                      math.Size.Width, math.Size.Height)));
        }
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Designer generated code
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;

        /// <summary>
        /// KeyPreview lets the form see arrow keys before any child control does; the menu texts
        /// stay blank here and are set in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();

            this.SuspendLayout();

            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);

            this.menuItem1.Text = "";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);

            this.menuItem2.Text = "";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);

            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "InsertMatrix";
            this.KeyDown += new KeyEventHandler(this.InsertMatrix_KeyDown);
            this.MouseDown += new MouseEventHandler(this.InsertMatrix_MouseDown);

            this.ResumeLayout(false);
        }
        #endregion
    }
}
