/*
 * Text row for custom-drawn lists that holds its text and its selected and focused flags. It
 * paints itself into the given clip rectangle, filling the background when selected. The text is
 * shortened with "..." until it fits between the scaled left and right margins.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalviMex.Manager
{
    public class VariousItem
    {
        private string _text;
        protected Font mainFont; //main font
        private bool _focused;
        private bool _selected;
        protected int leftMargin; //initial indent from left border
        protected int rightMargin; //initial indent from right border

        public VariousItem() : this(string.Empty, 20, 80)
        {
        }
        public VariousItem(string text) : this(text, 20, 80)
        {
        }
        public VariousItem(string text, int leftMargin, int rightMargin)
        {
            _text = text;
            _selected = false;
            mainFont = new Font(FontFamily.GenericSerif, 9f, FontStyle.Regular);
            // Margins are given unscaled and scaled once here by GlobalParams.ScreenFactorAccept;
            // the defaults are 20 and 80.
            this.leftMargin = GlobalParams.ScreenFactorAccept(leftMargin);
            this.rightMargin = GlobalParams.ScreenFactorAccept(rightMargin);
        }

        #region properties

        public virtual string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public bool Focused
        {
            get { return _focused; }
            set { _focused = value; }
        }
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }
        #endregion

        #region methods

        /// <summary>draw line</summary>
        /// <remarks>may be overridden to implement custom drawing behavior</remarks>
        public virtual void OnPaint(PaintEventArgs e)
        {
            if (_selected)
            {
                //draw selected background
                e.Graphics.FillRectangle(new SolidBrush(Focused ? SystemColors.Highlight : SystemColors.InactiveCaption), e.ClipRectangle);
            }

            string displayText = Text;
            // Runs at most as many times as the text has characters, measuring each candidate
            // against the clip width minus both margins.
            for (int i = displayText.Length - 1; i >= 0; i--)
            {
                if (e.Graphics.MeasureString(displayText, mainFont).Width <= e.ClipRectangle.Width - leftMargin - rightMargin)
                    break;

                // The first cut swaps the last two characters for "...", adding one character;
                // later cuts swap five, removing two each time. Example: "abcdefghij" becomes
                // "abcdefgh...", "abcdef...", "abcd...", "ab...", then stops at six or fewer
                // characters.
                if (i == displayText.Length - 1 && displayText.Length > 3) // First, can we just cut the "..." characters?
                    displayText = displayText.Substring(0, displayText.Length - 2) + "...";
                else
                {
                    if (displayText.Length <= 6)
                        break;

                    displayText = displayText.Substring(0, displayText.Length - 5) + "...";
                }
            }

            // Selected text uses the highlight text colour and is drawn past the left margin, one
            // scaled pixel below the top.
            e.Graphics.DrawString(displayText, mainFont, new SolidBrush(_selected ? SystemColors.HighlightText : SystemColors.ControlText),
                e.ClipRectangle.X + leftMargin, e.ClipRectangle.Y + GlobalParams.ScreenFactorAccept(1)); //draw text
        }
        #endregion
    }
}
