/*
 * A label control that slides text too wide to fit back and forth. OnTextChanged measures the text
 * and runs the timer only on overflow; each tick moves the offset textShift one pixel between 0
 * and the negative limit rightShift, pausing at each end, and OnPaint draws the text at that
 * offset through an offscreen bitmap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TalviMex.Manager
{
    public class DynamicLabel : System.Windows.Forms.Control
    {
        private Bitmap bitmap;
        private Graphics graphics;
        private Timer timer;
        /// <summary>
        /// Leftmost draw offset: width minus two minus text width, negative only when the text does
        /// not fit.
        /// </summary>
        private int rightShift;
        private int textShift;
        /// <summary>
        /// Countdown of ticks to hold still at an end before turning around.
        /// </summary>
        private int fpsShift;
        private bool backward;
        public DynamicLabel()
        {
            this.timer = new Timer();
            // 20 FPS
            this.timer.Interval = (50 / GlobalParams.ScreenFactorAccept(1));
            this.timer.Tick += new EventHandler(timer_Tick);
            this.Text = string.Empty;
            this.Size = new Size(50, 20);
            this.fpsShift = GlobalParams.ScreenFactorAccept(10);
            this.backward = false;
            this.textShift = 0;
            this.TabStop = false;
        }
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }
        void timer_Tick(object sender, EventArgs e)
        {
            if (this.timer.Enabled)
            {
                // At either end the countdown runs first, so the text pauses for several ticks
                // before reversing.
                if ((backward && this.textShift <= this.rightShift) || (!backward && this.textShift >= 0))
                {
                    this.fpsShift--;
                    if (this.fpsShift >= 0) { return; }
                }
                // Example: width 50 and text 78 wide give rightShift -30, so after pausing at 0
                // the offset steps down to -30, pauses, then climbs back.
                if (backward && this.textShift <= this.rightShift) { backward = false; }
                else if (!backward && this.textShift >= 0) { backward = true; }
                if (backward) { this.textShift--; }
                else { this.textShift++; }
                this.fpsShift = GlobalParams.ScreenFactorAccept(10);
            }
            this.Invalidate();
        }
        protected override void OnTextChanged(EventArgs e)
        {
            int textWidth;
            // Measuring needs a Graphics, so one is made from a throwaway 1x1 bitmap.
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
                textWidth = (int)g.MeasureString(this.Text, this.Font).Width;
            this.rightShift = this.Width - 2 - textWidth;
            this.timer.Enabled = this.rightShift < 0;
            this.textShift = 0;

            this.backward = false;
            this.Invalidate();

            base.OnTextChanged(e);
        }
        protected override void OnResize(EventArgs e)
        {
            // A new width changes rightShift, so the text is measured again and scrolling restarts
            // from the left.
            this.OnTextChanged(null);
            base.OnResize(e);
        }
        /// <summary>
        /// Left empty because OnPaint clears and redraws the whole area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.graphics == null || (this.bitmap == null || this.bitmap.Width != this.Width || this.bitmap.Height != this.Height) && e.ClipRectangle.Width > 0 && e.ClipRectangle.Height > 0)
            {
                if (this.graphics != null) { this.graphics.Dispose(); }
                if (this.bitmap != null) { this.bitmap.Dispose(); }
                this.bitmap = new Bitmap(this.Width, this.Height);
                this.graphics = Graphics.FromImage(this.bitmap);
            }
            graphics.Clear(this.BackColor);
            using (SolidBrush brush = new SolidBrush(this.ForeColor))
                graphics.DrawString(this.Text, this.Font, brush, textShift, 0);
            e.Graphics.DrawImage(this.bitmap, 0, 0);
        }
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Stopping the timer keeps Tick from invalidating a control whose window is gone.
            if (this.timer != null) { this.timer.Enabled = false; }
            base.OnHandleDestroyed(e);
        }
        protected override void Dispose(bool disposing)
        {
            if (this.timer != null) { this.timer.Enabled = false; }
            base.Dispose(disposing);
        }
    }
}
