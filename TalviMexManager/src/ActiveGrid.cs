/*
 * Animates a control: a timer invalidates one horizontal band of cell rows per tick, moving down
 * the control and wrapping to the top. Each repaint fills that band with random green or black
 * squares in an offscreen bitmap and then copies the bitmap to the screen. When topPosition equals
 * one cell size, which happens once per downward sweep, a caption steps one cell diagonally and
 * reverses at the edges. The caption is drawn with a white outline over the grid. A mouse press
 * toggles the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalviMex.Manager {
    public class ActiveGrid : System.Windows.Forms.Control
    {

        /// <summary>
        /// Offscreen buffer that starts at 50 by 50 and is rebuilt at control size during paint.
        /// </summary>
        private Bitmap bmp;
        private Graphics g;
        private int cellSize;
        private Brush br;
        private Brush greenBrush;
        private Brush blackBrush;
        private Brush redBrush;
        private Brush yellowBrush;
        private Random random;
        /// <summary>
        /// Top of the next band the timer will invalidate; it advances one cell per tick.
        /// </summary>
        private int topPosition;
        private Timer timer;
        private string message;
        /// <summary>
        /// Caption's top-left corner in bitmap coordinates, changed only in steps of cellSize.
        /// </summary>
        private Point messagePos = new Point(0, 0);
        private int fontSize;
        /// <summary>
        /// When true, Y grows each step, and when moveRight is true, X grows each step.
        /// </summary>
        private bool moveDown = true;
        private bool moveRight = true;

        public ActiveGrid()
        {
            this.cellSize = 9;
            this.bmp = new Bitmap(50, 50);
            this.g = Graphics.FromImage(this.bmp);

            this.timer = new Timer();
            this.timer.Tick += new EventHandler(Timer_Tick);

            // StopOnStart set to false enables the timer here, so the animation runs from
            // construction.
            this.FontSize = 15;
            this.TimerCounter = 100;
            this.StopOnStart = false;
            this.ActionText = "TalviMex Studio";
        }

        public int TimerCounter
        {
            get { return this.timer.Interval; }
            set { this.timer.Interval = value; }
        }

        public int FontSize
        {
            get { return this.fontSize; }
            set { this.fontSize = value; }
        }

        public bool StopOnStart
        {
            get { return !this.timer.Enabled; }
            set { this.timer.Enabled = !value; }
        }

        public string ActionText
        {
            get { return this.message; }
            set { this.message = value; }
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            // With a height of 100 and a cell size of 9, bands start at 0, 9 and so on up to 99.
            // Then 108 is past 100, so the next tick resets to 0.
            if (this.topPosition > this.Height)
                this.topPosition = 0;

            this.Invalidate(new Rectangle(
                0, this.topPosition, this.Width, this.cellSize));

            this.topPosition += this.cellSize;
        }
        private void DrawGrid(PaintEventArgs e)
        {
            // Brushes and the random source are created lazily on the first paint and reused after
            // that.
            if (this.random == null)
            {
                this.br = null;
                this.greenBrush = new SolidBrush(Color.DarkGreen);
                this.blackBrush = new SolidBrush(Color.Black);
                this.redBrush = new SolidBrush(Color.Red);
                this.yellowBrush = new SolidBrush(Color.Yellow);
                this.random = new Random();
            }
            for (int j = e.ClipRectangle.Top; j < e.ClipRectangle.Bottom;
                j += this.cellSize)
            {
                for (int i = e.ClipRectangle.Left; i < e.ClipRectangle.Right;
                    i += this.cellSize)
                {
                    // Each cell independently has an even chance of green or black.
                    if (random.Next(2) == 0)
                        this.br = this.greenBrush;
                    else
                        this.br = this.blackBrush;

                    e.Graphics.FillRectangle(this.br, 
                        new Rectangle(i, j, this.cellSize, 
                            this.cellSize));
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only a press toggles the timer, so each click pauses or resumes the sweep.
            this.timer.Enabled = !this.timer.Enabled;
            base.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The bitmap is rebuilt only when its size no longer matches the control. An empty
            // clip skips the rebuild and keeps the old bitmap.
            if (this.bmp == null || this.bmp.Width != this.Width ||
                this.bmp.Height != this.Height)
            {
                if (e.ClipRectangle.Width > 0 && e.ClipRectangle.Height > 0)
                {
                    this.bmp = new Bitmap(this.Width, this.Height);
                    this.g = Graphics.FromImage(this.bmp);
                }
            }

            // Wrapping the bitmap's Graphics in new PaintEventArgs makes DrawGrid paint the
            // clipped band into the buffer rather than onto the screen.
            this.DrawGrid(new PaintEventArgs(this.g, e.ClipRectangle));

            this.g.DrawRectangle(new Pen(Color.White), 1, 1, this.Width - 3,
                this.Height - 3);
            this.g.DrawRectangle(new Pen(Color.Black), 0, 0, this.Width - 1,
                this.Height - 1);

            Font font = new Font(
                FontFamily.GenericSansSerif, this.fontSize, FontStyle.Bold);

            // Example: width 200, caption width 120, X at 81. Then 81 + 9 + 120 = 210 > 200, so
            // moveRight becomes false and X drops to 72.
            if (topPosition == this.cellSize)
            {
                SizeF size = this.g.MeasureString(this.message, font);

                if (this.messagePos.X + this.cellSize + size.Width > this.Width)
                    this.moveRight = false;
                else if (this.messagePos.X < this.cellSize)
                    this.moveRight = true;

                if (this.messagePos.Y + this.cellSize + size.Height > this.Height)
                    this.moveDown = false;
                else if (this.messagePos.Y < this.cellSize)
                    this.moveDown = true;

                if (this.moveRight)
                    this.messagePos.X += this.cellSize;
                else
                    this.messagePos.X -= this.cellSize;

                if (this.moveDown)
                    this.messagePos.Y += this.cellSize;
                else
                    this.messagePos.Y -= this.cellSize;
            }
            // Four white copies offset by one pixel diagonally form a halo. The
            // black text drawn next sits on top of them.
            for (int i = -1; i <= 1; i += 2)
            {
                for (int j = -1; j <= 1; j += 2)
                {
                    this.g.DrawString(this.message, font, new SolidBrush(
                        Color.White), this.messagePos.X + i + 3,
                        this.messagePos.Y + j);
                }
            }

            this.g.DrawString(this.message, font, new SolidBrush(Color.Black),
                this.messagePos.X + 3, this.messagePos.Y);

            // The whole bitmap is copied, but the screen Graphics is clipped to the invalidated
            // region.
            e.Graphics.DrawImage(this.bmp, 0, 0);
        }
    }
}
