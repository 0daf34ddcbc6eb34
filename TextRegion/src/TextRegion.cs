/*
 * Provides a plugin that adds an editable, multilingual text block to the editor, along with the
 * block itself. Implementer hands the host a menu button that inserts an empty TextRegion, and a
 * drop handler that loads dropped .txt files into a new region. TextRegion stores its text with \r
 * as the only line break. PrePainter splits that text into space-separated words and computes word
 * positions, selection flags, the caret point and the control size, which OnPaint then draws. The
 * mouse and keyboard handlers move the caret index watch and the selection arrays sel and sl, then
 * call PrePainter and RePainter; HistoryManager records undo steps and ToXml/FromXml map the
 * region to "p" elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TalviMex.Manager;

namespace TalviMex.Control
{
    public class Implementer : IPluginCustomRegion, IPlugin
    {
        # region Fields

        /// <summary>
        /// Null until IPlugin.Initialize runs; after that it holds the single insert button.
        /// </summary>
        private MenuButton[] menuItems;
        /// <summary>
        /// Null until Initialize; after that it maps dropped .txt files to InsertTextFromFile.
        /// </summary>
        private DragAndDropFileType[] dragAndDropFileTypes;

        #endregion

        #region Initializing

        MenuButton[] IPluginCustomRegion.MenuItems
        {
            get { return menuItems; }
        }

        DragAndDropFileType[] IPluginCustomRegion.DragAndDropFileTypes
        {
            get { return dragAndDropFileTypes; }
        }

        bool IPluginCustomRegion.IsCurrentClipboardSupported
        {
            get
            {
                // Reports support only when the clipboard holds Unicode text, which is the one
                // format Paste reads.
                IDataObject data = Clipboard.GetDataObject();
                return (data.GetDataPresent(DataFormats.UnicodeText));
            }
        }

        /// <summary>
        /// The new region starts with empty text, no bold, italic or underline, and the default
        /// font name set in the TextRegion constructor.
        /// </summary>
        RegionBase IPluginCustomRegion.CreateNew()
        {
            return new TextRegion();
        }

        MenuButton[] IPluginCustomRegion.GetContextMenuItems(RegionBase region)
        {
            // This region type adds no entries of its own to the context menu.
            return new MenuButton[] { };
        }

        /// <summary>
        /// Filled by Initialize; the Dependences getter returns null before that.
        /// </summary>
        AssemblyInfo[] dependences;

        AssemblyInfo[] IPlugin.Dependences
        {
            get { return dependences; }
        }

        /// <summary>
        /// The menu action does not draw anything itself; it hands the fresh region to the caller
        /// through args.CurrentRegion.
        /// </summary>
        private void InsertNewText(MenuButtonArgs args)
        {
            TextRegion t = new TextRegion();
            args.CurrentRegion = t;
        }
		
		/// <summary>
		/// Reads the whole file as UTF-8 into a new region; on any exception it shows the message
		/// and still returns the region, with whatever text it had so far (empty if the read
		/// failed).
		/// </summary>
		private RegionBase InsertTextFromFile(String fileName)
		{
			TextRegion t = new TextRegion();
			try
            {
				using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the whole file; each successful Read decodes the
                    // entire buffer and appends the result to temp.
                    byte[] fsarr = new byte[fs.Length];
                    UTF8Encoding enc = new UTF8Encoding(true);
                    string temp = String.Empty;
                    while (fs.Read(fsarr, 0, fsarr.Length) > 0)
                    {
                        temp += enc.GetString(fsarr, 0, fsarr.Length);
                    }
                    // Going through the Text setter turns CRLF and LF into \r and stores the
                    // result as the translation for the current language.
                    t.Text = temp;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            
            return t;
		}

        /// <summary>
        /// Must run before the host reads MenuItems, DragAndDropFileTypes or Dependences, because
        /// all three are only assigned here.
        /// </summary>
        void IPlugin.Initialize()
        {
            dependences = new AssemblyInfo[]{
                new AssemblyInfo("TalviMex Studio", new Version(0, 90),
                new Guid("{a37cba83-b69c-4c71-9992-55ff666763bd}"))
            };

            // The caption comes from the shared GUI string table, and clicking the button calls
            // InsertNewText.
            MenuButton _buttonText = new MenuButton(
                GlobalParams.StringsGUI[75],
                new ButtonAction(InsertNewText));
            
            // Only the text shown next to the menu entry is set here, a double-quote character; no
            // key binding is made in this method.
            _buttonText.ShortcutKeyDisplayString = "\"";

            _buttonText.Behavior = MenuButtonBehavior.AlwaysEnabled;

            _buttonText.Icon = GlobalParams.GetImageFromResources(Assembly.GetExecutingAssembly(),
                "TextRegion.Resources.text.png");

            _buttonText.Index = 0;

            menuItems = new MenuButton[] { _buttonText };

            // Only the .txt extension is registered, so other dropped files never reach
            // InsertTextFromFile.
            dragAndDropFileTypes = new DragAndDropFileType[] {
                new DragAndDropFileType( new string[] { ".txt" }, new DragAndDropAction(InsertTextFromFile))
            };
        }

        void IDisposable.Dispose()
        {
        }

        #endregion
    }

    public class TextRegion : RegionTranslatable, IRegionFormatable, IRegionWithEditableText, IRegionWithTooltip
    {
        #region Variables

        /// <summary>
        /// Builds a tooltip image that lists this region's text in every available language except
        /// the current one. It returns false when the region is focused or when no other language
        /// has a translation. The first pass measures each row and the second pass draws the rows
        /// into a bitmap sized from those measurements.
        /// </summary>
        public bool TryGetTooltip(out Bitmap bmp)
        {
            bmp = null;
            if (Focused)
                return false;

            int MaxName = 0;
            int MaxText = 0;
            int MaxHeight = 0;
            string translation;
            List<LangsResult> lsres = new List<LangsResult>();
            Font fNormal = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular);
            Font fBold = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            // A 1x1 bitmap serves only to get a Graphics for MeasureString before the real bitmap
            // size is known.
            Graphics g = Graphics.FromImage(new Bitmap(1, 1));
            // Walks the language table from last row to first; column 0 is compared with
            // CurrentLanguage and used as the translation key, and column 1 is the label drawn in
            // bold.
            for (int i = GlobalParams.AvailableLanguages.GetLength(0) - 1; i >= 0; i--)
            {
                if ((CurrentLanguage != GlobalParams.AvailableLanguages[i, 0]) && ContainsTranslationValue(GlobalParams.AvailableLanguages[i, 0]))
                {
                    translation = GetTranslationValue(GlobalParams.AvailableLanguages[i, 0]).ToString();
                    // Carriage returns become \n so that MeasureString and DrawString wrap lines
                    // the same way, and measured heights include every line.
                    lsres.Add(new LangsResult(GlobalParams.AvailableLanguages[i, 1] + ": ",
                        translation.Replace('\r', '\n'),
                        g.MeasureString(GlobalParams.AvailableLanguages[i, 1] + ": ", fBold),
                        g.MeasureString(translation.Replace('\r', '\n'), fNormal)));
                    // Keeps the widest label and the widest text separately so they form two
                    // columns; the height grows by each text height plus a 3-pixel gap.
                    if (MaxName < lsres[lsres.Count - 1].NameSize.Width)
                        MaxName = lsres[lsres.Count - 1].NameSize.Width;

                    if (MaxText < lsres[lsres.Count - 1].TextSize.Width)
                        MaxText = lsres[lsres.Count - 1].TextSize.Width;

                    MaxHeight += lsres[lsres.Count - 1].TextSize.Height + 3;
                }
            }
            if (lsres.Count == 0)
                return false;

            // Example: widest label 40, widest text 120 and two rows 13 high give MaxHeight 32, so
            // the bitmap is 165 x 34 pixels (40+120+5, 32+2).
            bmp = new Bitmap(MaxName + MaxText + 5, MaxHeight + 2);
            Brush br = new SolidBrush(SystemColors.InfoText);
            using (g = Graphics.FromImage(bmp))
            {
                g.Clear(SystemColors.Info);
                // j starts at 1 and moves down by the same text height plus 3 used when measuring;
                // labels are drawn at x=1 and texts at MaxName+4.
                for (int i = 0, j = 1; i < lsres.Count; i++)
                {
                    g.DrawString(lsres[i].Name, fBold, br, 1, j);
                    g.DrawString(lsres[i].Text, fNormal, br, MaxName + 4, j);
                    j += lsres[i].TextSize.Height + 3;
                }
            }
            return true;
        }

        /// <summary>
        /// One tooltip row; the constructor truncates the float sizes to whole pixels so the layout
        /// math stays in integers.
        /// </summary>
        class LangsResult
        {
            public string Name;
            public string Text;
            public Size NameSize;
            public Size TextSize;

            public LangsResult(string Name, string Text, SizeF NameSize, SizeF TextSize)
            {
                this.Name = Name;
                this.Text = Text;
                this.NameSize = new Size((int)NameSize.Width, (int)NameSize.Height);
                this.TextSize = new Size((int)TextSize.Width, (int)TextSize.Height);
            }
        }

        /// <summary>
        /// Indexes into the inherited pen and brush arrays. OnPaint resets them to 0/1/0 for normal
        /// words and switches them to 1/2/3 for selected words.
        /// </summary>
        int cursorPenIndex;
        int fillBrushIndex;
        int textBrushIndex;
        /// <summary>
        /// Vert is the line height and Hor the width of one space in the current Font; the layout
        /// in PrePainter and MousePlace uses both.
        /// </summary>
        int Vert;
        int Hor;
        int LC;
        string text;
        /// <summary>
        /// A character index into text ranging from 0 to Text.Length, where 0 is before the first
        /// character.
        /// </summary>
        public int watch;      // местоположение курсора
        /// <summary>
        /// Anchor index of the last mouse press; each keyboard command also sets it to watch.
        /// </summary>
        public int tw;         // новое местоположение курсора
        /// <summary>
        /// Pixel point of the last mouse press; OnMouseMove ignores moves within 2 pixels of it.
        /// </summary>
        public int X;
        public int Y;
        /// <summary>
        /// Start (inclusive) and end (exclusive) character indexes; { -1, -1 } means nothing is
        /// selected.
        /// </summary>
        public int[] sel;      // отмеченное слово
        /// <summary>
        /// Delete, cut and typing remove this range, not sel, so it must be synced with sel after
        /// every change.
        /// </summary>
        int[] sl;       // предыдущее отмеченное слово
        public bool isclicked; // флаг, для того, чтобы определить — мы в состоянии выделения или нет
        public bool bmpcreate;
        public bool visi;
        /// <summary>
        /// Pixel position of the caret, computed by PrePainter and drawn by OnPaint.
        /// </summary>
        Point cur;       // координаты курсора
        Graphics g;
        /// <summary>
        /// The text split on spaces, where each \r is its own entry; wor and selected are parallel
        /// arrays of the same length.
        /// </summary>
        string[] words; // слова
        Point[] wor;     // начала слов
        bool[] selected; // определяет, выделено ли данное слово или нет
		string fontName;
        bool bold;
		bool italic;
		bool underline;

        #endregion

		#region Serialization

        #region Properties
		
		/// <summary>
		/// Each format setter records an undo step only when the value actually changes; setting
		/// the same value again does nothing.
		/// </summary>
		public string FontName
		{
			get { return fontName; }
			set
			{
				if (fontName != value)
				{
					fontName = value;
					HistoryManager("fontName");
				}
			}
		}
		
        public bool Bold
		{
			get { return bold; }
			set
			{
				if (bold != value)
				{
					bold = value;
					HistoryManager("bold");
				}
			}
		}
		
        public bool Italic
        {
            get { return italic; }
            set
            {
                if (italic != value)
                {
                    italic = value;
                    HistoryManager("italic");
                }
            }
        }

        public bool Underline
        {
            get { return underline; }
            set
            {
                if (underline != value)
                {
                    underline = value;
                    HistoryManager("underline");
                }
            }
        }
	
        /// <summary>
        /// Normalizes line breaks, then stores the value both as the translation for the current
        /// language and in the local field. It neither records history nor relays out; callers do
        /// that.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                value = StringModifier(value);
                SetTranslationValue(value);
                this.text = value;
            }
        }

        /// <summary>
        /// A region whose whole text is the single "●" character is skipped by tab navigation.
        /// </summary>
        public override bool TabStop
        {
            get
            {
                if (this.Text == "●")
                    return false;
                else
                    return base.TabStop;
            }
        }

        #endregion

        /// <summary>
        /// Assigns the field directly rather than through the Text setter, so the translation being
        /// shown is not written back. Init then resets the caret and selection for the new text.
        /// </summary>
        protected override void LanguageChange(object value)
        {
            text = (string)value;
            Init();
        }

        public override bool IsEmpty()
        {
            return (String.IsNullOrEmpty(Text));
        }

        #endregion

        #region Initialization

        #region Constructors

        /// <summary>
        /// link is an inherited field and is set to an empty string here, so the link checks
        /// elsewhere see no link.
        /// </summary>
        public TextRegion()
        {
            this.text = "";
            this.bold = false;
            this.underline = false;
            this.italic = false;
            this.link = "";
            this.fontName = "Courier New";
            Init();
        }

        /// <summary>
        /// Copies content and formatting, then calls Init, so the copy starts with the caret at 0
        /// and no selection instead of sharing the source's sel arrays.
        /// </summary>
        public TextRegion(TextRegion value)
            :base(value)
		{
			this.text = value.text;
			this.bold = value.Bold;
			this.underline = value.Underline;
			this.italic = value.Italic;
            this.link = value.link;
            this.fontName = value.FontName;
			Init();
		}

        #endregion

        /// <summary>
        /// Resets all editing state to its defaults (caret at 0, no selection, no drag) and
        /// measures Vert and Hor with the current Font; PrePainter measures them again after it
        /// rebuilds the font.
        /// </summary>
        private void Init()
        {
            this.cursorPenIndex = 0;
            this.fillBrushIndex = 1;
            this.textBrushIndex = 0;
            this.LC = 0;
            this.cur = Point.Empty;
            this.isclicked = false;
            this.bmpcreate = false;
            this.visi = true;
            this.watch = 0;
            this.sel = new int[] { -1, -1 };
            this.sl = new int[] { -1, -1 };

            g = Graphics.FromImage(new Bitmap(1, 1));
            this.Vert = (int)g.MeasureString("Х", this.Font).Height;
            this.Hor = (int)g.MeasureString(" ", this.Font).Width;
        }

        #endregion

        #region Mouse events

        /// <summary>
        /// Updates the selection only while the button is held (isclicked) and the pointer has left
        /// the 2-pixel box around the press point. The selection runs between the press anchor tw
        /// and the current index. Example in "ab cd": press at 1 and drag to 4 gives [1,4], the end
        /// is extended to 5, and PrePainter then moves the start to 0, the start of "ab".
        /// </summary>
        public override void OnMouseMove(MouseEventArgs e)
        {
            if (this.isclicked)
            {
                if ((e.X < X - 2 || e.X > X + 2) || (e.Y < Y - 2 || e.Y > Y + 2))
                {
                    this.watch = MousePlace(e.X, e.Y);
                    if (this.watch >= this.tw)
                    {
                        this.sel[0] = this.tw;
                        this.sel[1] = this.watch;
                    }
                    else
                    {
                        this.sel[0] = this.watch;
                        this.sel[1] = this.tw;
                        // When dragging backwards, the start moves left over letters and digits to
                        // the start of the word.
                        while ((this.sel[0] > 0) && (Char.IsLetterOrDigit(this.Text[this.sel[0] - 1])))
                            this.sel[0]--;
                    }
                    // Moves the end forward past the letters and digits of the current word, and
                    // also past the first character that is not a letter or digit, such as a
                    // trailing space.
                    while (this.sel[1] < this.Text.Length)
                    {
                        this.sel[1]++;
                        if (!Char.IsLetterOrDigit(this.Text[this.sel[1] - 1]))
                            break;
                    }

                    // Skips relayout and repaint when the drag has not changed the selected range.
                    if ((this.sl[0] == this.sel[0]) && (this.sl[1] == this.sel[1]))
                        return;

                    this.sl[0] = this.sel[0];
                    this.sl[1] = this.sel[1];

                    PrePainter();
                    this.RePainter();
                }
            }
        }

        /// <summary>
        /// Clears any selection and records the press point and its character index in tw. If
        /// dblclick is still enabled from an earlier press at the same index, the word from the
        /// caret forward is selected instead. Every press re-enables dblclick.
        /// </summary>
        public override void OnMouseDown(MouseEventArgs e)
        {
            bool wasFocused = false;
            // Marks that a selection existed, so clearing it still causes a repaint below.
            if (this.sel[0] != -1 || this.sel[1] != -1)
                wasFocused = true;
            this.isclicked = true;
            this.sel[0] = this.sel[1] = this.sl[0] = this.sl[1] = -1;
            this.X = e.X;
            this.Y = e.Y;
            this.tw = MousePlace(e.X, e.Y);

            if (dblclick.Enabled && this.watch >= 0 && this.tw == watch)
            {
                wasFocused = true;
                dblclick.Enabled = false;
                this.sel = new int[] { this.tw, this.tw };
                while (this.sel[1] < this.Text.Length)
                {
                    this.sel[1]++;
                    if (!Char.IsLetterOrDigit(this.Text[this.sel[1] - 1]))
                        break;
                }
            }
            dblclick.Enabled = true;

            // Repaints only when the caret moved, the region was not focused yet, or the selection
            // changed.
            if ((this.watch != this.tw) || !Focused || wasFocused)
            {
                Focused = true;
                this.watch = this.tw;
                PrePainter();
                this.RePainter();
            }
        }

        /// <summary>
        /// Ends any drag. A left-button release inside the region's bounds opens the link if one is
        /// set.
        /// </summary>
        public override void OnMouseUp(MouseEventArgs e)
        {
            this.isclicked = false;
            if (link != "" && (e.X >= 0 && e.X < Right && e.Y > 0 && e.Y < Bottom) && e.Button == MouseButtons.Left)
                base.LinkClick();

        }

        // расчитываем местонахождение курсора мыши в тексте
        private int MousePlace(int x, int y)
        {
            // Lays the text out exactly as PrePainter does and hit-tests the point. Each \r is
            // padded with spaces so it becomes its own word, and the \r character is counted
            // through the +1 of the word before it. Example: "ab\rcd" splits into "ab", "\r",
            // "cd", and "cd" starts at index 3, its real offset. If no word row is hit, the
            // previous watch is returned.
            string local = text.Replace("\r", " \r ");
            int watch_tmp = watch;
            Bitmap bmp = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(bmp);
            Point tmp = new Point(0, 0);
            string[] words = local.Split(' ');
            int my_temp = 0;
            int lengthrow = 0;

            for (int i = 0; i < words.Length; i++)
            {
                if (words[i] == "\r")
                {
                    tmp.X = 0;
                    tmp.Y += Vert;
                }
                else
                {
                    SizeF temp = g.MeasureString(words[i].ToString(), this.Font);

                    // Hit box for a word: the same row, from 1.5 space widths left of the word to
                    // half a space width past its end.
                    if ((y >= tmp.Y) && (y <= tmp.Y + Vert) && (x >= tmp.X - (Hor * 3 / 2)) && (x <= tmp.X + temp.Width + (Hor / 2)))
                    {
                        bool end = false;
                        for (int j = 0; j <= words[i].Length; j++)
                        {
                            int word_temp = j > 0 ? (int)g.MeasureString(words[i].Substring(0, j).ToString(), this.Font).Width : 0;

                            // Finds the character gap within that tolerance window; the first gap
                            // that matches wins, so a gap at the left edge beats later ones.
                            if ((x >= tmp.X + word_temp - (Hor * 3 / 2)) && (x <= tmp.X + word_temp + (Hor / 2)))
                            {
                                watch_tmp = (my_temp + j);
                                end = true;
                                break;
                            }
                        }
                        if (end) break;
                        // The point was inside the word's box but near no gap, so the caret goes
                        // to the start of the word.
                        watch_tmp = my_temp;
                        break;
                    }
                    // On the right row but outside the word's box, the index becomes the end of
                    // that word; a later word on the same row can still replace it, so a click
                    // past the line's end lands after its last word.
                    if ((y >= tmp.Y) && (y <= tmp.Y + Vert))
                        watch_tmp = my_temp + words[i].Length;
                    tmp.X += (int)temp.Width;
                    if (tmp.X > lengthrow)
                        lengthrow = tmp.X;
                    tmp.X += Hor;
                    my_temp += words[i].Length + 1;
                }
            }
            g.Dispose();
            bmp.Dispose();
            return watch_tmp;
        }

        #endregion

        #region Keyboard event

        /// <summary>
        /// Turns CRLF and lone LF into \r. CRLF must be replaced first; otherwise "a\r\nb" would
        /// become "a\r\rb", with two line breaks.
        /// </summary>
        private string StringModifier(string value)
        {
            return value.Replace("\r\n", "\r")
                .Replace("\n", "\r");
        }

        // выбираем какой вид сейчас поступил (Tab, write, Left, Right, Clear)
        private void InsertManager(string value)
        {
            // value is either one of the command tokens tested below or literal text; any string
            // that matches no token is inserted at the caret.
            value = StringModifier(value);
            if ((value == "DELETE") || (value == "\b") || (value == "BACK") || (value == "CUT"))
            {
                // Delete keys and CUT first remove the last applied selection (sl) when it is
                // non-empty. With no selection, backspace removes the character before the caret
                // and DELETE the one after it, while CUT does nothing.
                if ((this.sl[0] != -1) && (this.sl[1] != -1) && (this.sl[0] != this.sl[1]))
                {
                    if (Text.Length > 0)
                    {
                       int i = (this.sl[1] - this.sl[0]);
                       this.Text = this.Text.Remove(this.sl[0], i);
                       this.watch = this.sl[0];
                    }
                }
                else if ((value == "\b") || (value == "BACK"))
				{
					if (Text.Length > 0 && watch > 0)
					{
						Text = Text.Remove(watch-1, 1);
						watch--;
					}
				}
				else if (value == "DELETE")
				{
					if (Text.Length > 0 && watch < Text.Length)
					{
						Text = Text.Remove(watch, 1);
					}
				}
			}
			else if ((value == "LEFT")||(value == "UP"))
			{
				if (Text.Length > 0 && watch > 0)
				{
					watch--;
				}
			}
			else if ((value == "RIGHT")||(value == "DOWN"))
			{
                if (Text.Length > watch)
				{
					watch++;
				}
			}
			else if (value == "CLEFT")
			{
				if (Text.Length > 0 && watch > 0)
					watch--;
				while ((watch > 0) && (Char.IsLetterOrDigit(this.Text[watch - 1])))
					watch--;
			}
			else if (value == "CRIGHT")
			{
                if (Text.Length > watch)
                    watch++;
                while (Text.Length > watch)
				{
                    watch++;
                    if (!Char.IsLetterOrDigit(this.Text[watch - 1]))
                        break;
				}
			}
			else if (value == "SLEFT")
            {
                if (Text.Length > 0 && watch > 0)
                {
                    watch--;
                    this.sel[0] = this.watch;
                }
                while ((this.sel[0] > 0) && (Char.IsLetterOrDigit(this.Text[this.sel[0] - 1])))
                    this.sel[0]--;
                if (this.sel[1] == -1)
                {
                    this.sel[1] = this.watch;
                    while (this.sel[1] < this.Text.Length)
                    {
                        this.sel[1]++;
                        if (!Char.IsLetterOrDigit(this.Text[this.sel[1] - 1]))
                            break;
                    }
                }
                this.watch = this.sel[0];
            }
            else if (value == "SRIGHT")
            {
                if (Text.Length > watch)
                {
                    this.watch++;
                    this.sel[1] = this.watch;
                }
                if (this.sel[0] == -1)
                {
                    this.sel[0] = this.watch;
                    while ((this.sel[0] > 0) && (Char.IsLetterOrDigit(this.Text[this.sel[0] - 1])))
                        this.sel[0]--;
                }
                while (this.sel[1] < this.Text.Length)
                {
                    this.sel[1]++;
                    if (!Char.IsLetterOrDigit(this.Text[this.sel[1] - 1]))
                        break;
                }
                this.watch = this.sel[1];
            }
            else if (value == "HOME")
			{
                this.watch = 0;
            }
            else if (value == "END")
			{
                this.watch = this.Text.Length;
            }
            else if (value == "SELECTALL")
            {
                this.sel = new int[]{ 0, this.Text.Length };
            }
			else
			{
                // Typed text replaces a non-empty selection; the caret jumps to where the removed
                // range began before the insertion.
                if ((this.sl[0] != -1) && (this.sl[1] != -1) && (this.sl[0] != this.sl[1]))
                {
                    int i = (this.sl[1] - this.sl[0]);
                    this.Text = this.Text.Remove((this.sl[0] >= 0) ? this.sl[0] : 0, i);
                    this.watch = sl[0];
                }
				// Inserts at the caret, clamped to 0, and moves the caret past the inserted text.
				Text = Text.Insert((watch < 0)?0:watch, value);
				watch = watch+value.Length;
			}
            // Keeps the drag anchor equal to the caret so the next mouse drag starts from here.
            tw = watch;

            // Only the selection commands keep a selection; every other command clears it. sl then
            // mirrors sel, so the next delete or insert uses the current range.
            if ((value != "SLEFT") && (value != "SRIGHT") && (value != "SELECTALL"))
                this.sel[0] = this.sel[1] = -1;
            this.sl[0] = this.sel[0];
            this.sl[1] = this.sel[1];
        }

        // Извлечение символов из Стринг
        private string GetSelectedItems()
        {
            // Returns null when there is no selection, otherwise the span sel[0]..sel[1] of the
            // text field.
            return (sel[0] == -1 && sel[1] == -1) ? null : this.text.Substring(sel[0], sel[1] - sel[0]);
        }

        /// <summary>
        /// An empty value only relays out and repaints, which is how Paste uses it. A non-empty
        /// command is applied and then offered to HistoryManager as an undo step.
        /// </summary>
        public override void OnCommandSend(string value)
        {
            if (value != "")
            {
                InsertManager(value);
                HistoryManager("");
            }
            PrePainter();
            this.RePainter();
        }

        #endregion

        #region Drawables functions

        /// <summary>
        /// Builds the layout on first use, then draws each word at its wor position. Selected words
        /// in a focused region get a highlighted box and the selection colours; the box is widened
        /// by one space unless the next word is a line break, so highlights join across spaces.
        /// Finally the caret line is drawn.
        /// </summary>
        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e); 
            if (this.words == null)
                PrePainter();
            LC = 0;
            for (int i = 0; i < this.words.Length; i++)
            {
                SizeF temp;
                if (this.selected[i] && Focused)
                {
                    LC = this.cursorPenIndex;
                    this.cursorPenIndex = 1;
                    this.fillBrushIndex = 2;
                    this.textBrushIndex = 3;
                    temp = e.Graphics.MeasureString(" ", this.Font); 
                    SizeF temp2 = (words[i].Length > 0) ? e.Graphics.MeasureString(words[i], this.Font) : temp;
                    if ((words.Length - 1 > i)&&(words[i+1] != "\r"))
                    temp2.Width += temp.Width;
                    e.Graphics.FillRectangle(this.brush[this.fillBrushIndex], e.ClipRectangle.X + this.wor[i].X, e.ClipRectangle.Y + this.wor[i].Y, (int)(temp2.Width), (int)temp2.Height);
                }

                // For underlined or linked text, two "_" glyphs are drawn just left of each word
                // to bridge the gap from the previous word. This is skipped when the word starts
                // closer to the left edge than one underscore width.
                if (Underline || String.IsNullOrEmpty(link) == false)
                {
                    int _LinkCorrector = (int)e.Graphics.MeasureString("_", this.Font).Width;
                    if (this.wor[i].X - _LinkCorrector >= 0)
                    {
                        e.Graphics.DrawString("_", this.Font, this.brush[this.textBrushIndex], e.ClipRectangle.X + this.wor[i].X - _LinkCorrector,
                            e.ClipRectangle.Y + this.wor[i].Y);
                        e.Graphics.DrawString("_", this.Font, this.brush[this.textBrushIndex], e.ClipRectangle.X + this.wor[i].X - _LinkCorrector/2,
                            e.ClipRectangle.Y + this.wor[i].Y);
                    }

                }
                e.Graphics.DrawString(this.words[i].ToString(), this.Font, this.brush[this.textBrushIndex], e.ClipRectangle.X + this.wor[i].X, e.ClipRectangle.Y + this.wor[i].Y);
                // Resets the indexes after every word so that only selected words use the
                // highlight brushes.
                this.cursorPenIndex = 0;
                this.fillBrushIndex = 1;
                this.textBrushIndex = 0;
            }
            // The caret is a vertical line Vert-1 pixels tall at cur, drawn only while the region
            // has focus.
            if (this.watch >= 0 && Focused)
            {
            	if ((this.sel[0] != -1)&&(this.sel[1] != -1))
                	this.cursorPenIndex = 1;
				e.Graphics.DrawLine(this.pen[LC], e.ClipRectangle.X + this.cur.X, e.ClipRectangle.Y + this.cur.Y, e.ClipRectangle.X + this.cur.X, e.ClipRectangle.Y + this.cur.Y + this.Vert -1);
            }
        }

        /// <summary>
        /// Rebuilds the font from FontName (default "Courier New"), bold, italic, and underline or
        /// link, and measures Vert and Hor again. It then recreates the brushes and lays words out
        /// left to right with a Hor gap, starting a new row at each \r. Along the way it marks
        /// selected words, finds the caret point and resizes the control. Anything that changes
        /// text, format, caret or selection must call it before painting.
        /// </summary>
        public override void PrePainter()
        {
            Bitmap bmp = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(bmp);

            this.words = text.Replace("\r", " \r ").Split(' ');
            this.wor = new Point[this.words.Length];
            this.selected = new bool[this.words.Length];
            FontStyle fs = FontStyle.Regular;
            if (Bold)
                fs |= FontStyle.Bold;
            if (Underline || String.IsNullOrEmpty(link) == false)
                fs |= FontStyle.Underline;
            if (Italic)
                fs |= FontStyle.Italic;
			// The old font is disposed before being replaced; the size carries over through
			// FontHeight.
			this.Font.Dispose();
			this.Font = new Font(string.IsNullOrEmpty(FontName)?"Courier New":FontName, this.FontHeight, fs);
            this.Vert = (int)g.MeasureString("Х", this.Font).Height;
            this.Hor = (int)g.MeasureString(" ", this.Font).Width;
            int tmp = 0, length = 0;
            bool zero = false;
            foreach (Brush old in this.brush)
                old.Dispose();
            // Brush order matches the index fields: 0 is text (dark blue when a link is set), 1
            // the background, 2 the selection background, 3 the selection text.
            this.brush = new SolidBrush[] {new SolidBrush(link != "" ? Color.DarkBlue : this.TextColor),new SolidBrush(this.BackColor), new SolidBrush(this.SelectedBackColor), new SolidBrush(this.SelectedTextColor)};
            Point tmp2 = new Point(0, 0);
            for (int i = 0; i < this.words.Length; i++)
            {
                if (this.words[i] == "\r")
                {
                    tmp2.X = 0;
                    tmp2.Y += this.Vert;
                }
                else
                {
                    SizeF temp = g.MeasureString(words[i].ToString(), this.Font);
                    this.wor[i] = new Point(tmp2.X,tmp2.Y);
                    // A word counts as selected when its span touches the sel range. The first
                    // such word moves sel[0] and sl[0] back to its start, so a selection begins at
                    // a word start.
                    if ((tmp + words[i].Length >= sel[0]) && (tmp < sel[1]))
                    {
                        if (!zero)
                        {
                            this.sel[0] = this.sl[0] = tmp;
                            zero = true;
                        }
                        this.selected[i] = true;
                    }
                    else
                        this.selected[i] = false;
                    // Looks for the character gap equal to watch within this word and places the
                    // caret one pixel left of it, clamped to 0. If watch matches no gap, cur keeps
                    // its old value.
                    for (int j = 0; j <= words[i].Length; j++)
                    {
                        int temp2 = j > 0 ? (int)g.MeasureString(words[i].Substring(0, j).ToString(),this.Font).Width : 0;
                        if (tmp + j == this.watch)
                        {
                            cur = new Point((tmp2.X + temp2 - 1 >= 0) ? (tmp2.X + temp2 - 1) : 0, tmp2.Y);
                            break;
                        }
                    }
                    tmp2.X += (int)temp.Width;
                    if (tmp2.X > length)
                        length = tmp2.X;
                    tmp2.X += Hor;
                    tmp = tmp + words[i].Length + 1;
                }
            }
            g.Dispose();
            bmp.Dispose();
            
            // The size adds an 8-pixel margin to both the widest row and the total height.
            // Example: widest row 100 and two rows with Vert 15 give Y 15, so the size is 108 x
            // 38; empty text gives width 9.
            this.Size = new Size((length == 0?1:length) + 8, tmp2.Y + Vert + 8);
            base.PrePainter();
        }
       
        #endregion

        #region Undo/Redo Operations

        /// <summary>
        /// If the current undo step differs from the region in location, colours, font height or
        /// border, a base step is pushed and the method returns. If the top step is a text step,
        /// nothing is pushed unless the text, font name, bold, italic or underline changed; referer
        /// names the first differing property. Empty text is never recorded.
        /// </summary>
        public override void HistoryManager(String referer)
        {
            if (UnReDoPoint >= 0)
            {
				if(UnReDO[UnReDoPoint].Location != this.Location || 
				   UnReDO[UnReDoPoint].TextColor != this.TextColor || 
				   UnReDO[UnReDoPoint].BackColor != this.BackColor || 
				   UnReDO[UnReDoPoint].FontHeight != this.FontHeight ||
				   UnReDO[UnReDoPoint].Border != this.Border)
               	{
					this.referer = referer;
                	PushHistoryStep(new HistoryStepBase());
					return;
                }
                if (UnReDO[UnReDoPoint] is HistoryStepTextRegion)
                {
                    HistoryStepTextRegion steptmp = ((HistoryStepTextRegion)UnReDO[UnReDoPoint]);
                    bool next = false;
                    
	                if(this.Text != steptmp.text)
					{
						this.referer = "text";
						next = true;
					}	
					else if(this.FontName != steptmp.fontName)
					{
						this.referer = "fontName";
						next = true;
					}	
					else if(this.Bold != steptmp.bold)
					{
						this.referer = "bold";
						next = true;
					}	
					else if(this.Italic != steptmp.italic)
					{
						this.referer = "italic";
						next = true;
					}	
					else if(this.Underline != steptmp.underline)
					{
						this.referer = "underline";
						next = true;
					}	
					if(!next)
						return;
                }
            }
            
			if (string.IsNullOrEmpty(Text))
				return;
			
			if(UnReDoPoint == -1)
				this.referer = "text";
            PushHistoryStep(new HistoryStepTextRegion(Text, FontName, Bold, Italic, Underline, sel, watch));
        }

        /// <summary>
        /// Snapshot of the text-related state for undo and redo. sel is copied into a new array so
        /// later edits to the region's selection do not change a stored step.
        /// </summary>
        internal class HistoryStepTextRegion : HistoryStepBase
        {
            public String text;
            public String fontName;
            public int[] sel;
            public int watch;
            private int inc;
            public bool bold;
            public bool italic;
            public bool underline;

            public HistoryStepTextRegion(String text, String fontName, bool bold, bool italic, bool underline,
                int[] sel, int watch)
            {
                this.text = text;
                this.fontName = fontName;
                this.bold = bold;
                this.italic = italic;
                this.underline = underline;
                this.sel = new int[2];
                for (this.inc = 1; this.inc >= 0; this.inc--)
                    this.sel[this.inc] = sel[this.inc];
                this.watch = watch;
            }
        }

        /// <summary>
        /// Text goes through its setter, which normalizes it and writes the translation. The format
        /// flags are assigned to the fields directly so that restoring a step does not call
        /// HistoryManager. The selection is copied element by element into the existing sel array.
        /// </summary>
        protected override void AcceptHistoryStep(HistoryStepBase unReDo_Common)
        {
            if (unReDo_Common is HistoryStepTextRegion)
            {
                HistoryStepTextRegion step = (HistoryStepTextRegion)unReDo_Common;
                this.Text = step.text;
                this.fontName = step.fontName;
                this.bold = step.bold;
                this.italic = step.italic;
                this.underline = step.underline;
                for (int inc = 1; inc >= 0; inc--)
                    this.sel[inc] = step.sel[inc];
                this.watch = step.watch;
            }
            base.AcceptHistoryStep(unReDo_Common);
        }

        /// <summary>
        /// Clears the text, caret and selection before the base class starts a new history.
        /// </summary>
        public override void InitHistory()
        {
			this.Text = "";
			this.watch = 0;
			this.sel = new int[] { -1, -1 };
			base.InitHistory();
        }

        #endregion

        #region Cloning + Formatting + ...

        /// <summary>
        /// Clones through the copy constructor, so the clone has reset editing state.
        /// </summary>
        public override RegionBase Clone()
        {
            return new TextRegion(this);
        }

        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// Writes one "p" element. bold, underline and italic are written only when true, as
        /// lowercase "true"; font-name and href are written only when set. The content is the
        /// translation for parsingContext.Language, not necessarily the language being shown.
        /// </summary>
        public override void ToXml(XmlTextWriter writer, FileParsingContext parsingContext)
        {
            writer.WriteStartElement("p");
            if (this is TextRegion)
            {
                if (Bold != false)
                    writer.WriteAttributeString("bold", Bold.ToString().ToLower());
                if (Underline != false)
                    writer.WriteAttributeString("underline", Underline.ToString().ToLower());
                if (Italic != false)
                    writer.WriteAttributeString("italic", Italic.ToString().ToLower());
                if (!String.IsNullOrEmpty(FontName))
                    writer.WriteAttributeString("font-name", FontName.ToString());
            }
            if (String.IsNullOrEmpty(link) == false)
                writer.WriteAttributeString("href", link.ToString());
            
            writer.WriteString(this.GetTranslationValue(parsingContext.Language).ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads nodes until the end element "text". Each "p" element can override the format
        /// attributes, and values carry over to later paragraphs, build-in included. Paragraphs are
        /// joined with \r, and a text node under build-in is read as an index into the built-in
        /// content table. The result is stored as the translation for lang (the lang attribute,
        /// else the current three-letter code, uppercased). Formatting is applied through the
        /// property setters.
        /// </summary>
        public override void FromXml(XmlTextReader reader, FileParsingContext parsingContext)
        {
            string lang = reader.GetAttribute("lang");
            if (string.IsNullOrEmpty(lang))
            {
                    lang = GlobalParams.CurLang3Letter;
            }
            lang = lang.ToUpper();

            string text = string.Empty;
            string link = string.Empty;
            string strFontName = string.Empty;
            bool bold = false;
            bool underline = false;
            bool italic = false;
            bool isBuildIn = false;

            while (reader.Read())
            {
                reader.MoveToContent();
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "p"))
                {
                    if (!string.IsNullOrEmpty(reader.GetAttribute("bold")))
                        bold = Convert.ToBoolean(reader.GetAttribute("bold"));

                    if (!string.IsNullOrEmpty(reader.GetAttribute("underline")))
                        underline = Convert.ToBoolean(reader.GetAttribute("underline"));

                    if (!string.IsNullOrEmpty(reader.GetAttribute("italic")))
                        italic = Convert.ToBoolean(reader.GetAttribute("italic"));

                    if (!string.IsNullOrEmpty(reader.GetAttribute("font-name")))
                        strFontName = reader.GetAttribute("font-name");

                    if (!string.IsNullOrEmpty(reader.GetAttribute("href")))
                        link = reader.GetAttribute("href");

                    if (!string.IsNullOrEmpty(reader.GetAttribute("build-in")))
                        isBuildIn = Convert.ToBoolean(reader.GetAttribute("build-in"));

                    // The separator is added only once text already exists. Example:
                    // <p>a</p><p>b</p> gives "a\rb", while an empty first paragraph adds no
                    // leading break.
                    if (!string.IsNullOrEmpty(text))
                        text += "\r";
                }
                else if ((reader.NodeType == XmlNodeType.EndElement) && reader.Name == "text")
                    break;
					
                if (reader.NodeType == XmlNodeType.Text)
                {
                    if (isBuildIn)
                    {
                        text += GlobalParams.StringsMathBookContent[Convert.ToInt32(reader.Value)];
                    }
                    else
                        text += reader.Value;
                }
            }
            this.SetTranslationValue(text, lang);
            this.FontName = strFontName;
            this.link = link;
            this.Bold = bold;
            this.Underline = underline;
            this.Italic = italic;
        }

        /// <summary>
        /// Only sel[0] is checked; when a selection exists, its text is placed on the clipboard and
        /// true is returned.
        /// </summary>
        public override bool Copy()
        {
            if (sel[0] == -1)
                return false;
            Clipboard.SetDataObject(GetSelectedItems());
            return true;
        }

        /// <summary>
        /// Inserts normalized clipboard text at the caret without removing the selection and moves
        /// the caret past it. The OnCommandSend("") call then relays out and repaints without
        /// calling HistoryManager.
        /// </summary>
        public override bool Paste()
        {
            IDataObject data = Clipboard.GetDataObject();
            if (data.GetDataPresent(DataFormats.UnicodeText))
            {
                string value = StringModifier((string)data.GetData(DataFormats.UnicodeText));
                Text = Text.Insert(watch, value);
                watch += value.Length;
                OnCommandSend("");
                return true;
            }
            return false;
        }

        public override bool IsManualDialogKeyProcess(string e)
        {
            // Asks for manual processing of dialog keys whenever Ctrl or Shift is held; the key
            // string e itself is not checked.
            return GlobalParams.IsCtrlKeyPressed || GlobalParams.IsShiftKeyPressed;
        }

        public override CursorType GetCursorType(MouseEventArgs e)
        {
            return CursorType.Insertion;
        }

        public override RegionSelectionStatus GetSelectionStatus()
        {
            var selectedText = this.GetSelectedItems();
            // Text is reported only for a non-empty selection; otherwise the region counts as
            // selected as a whole.
            return String.IsNullOrEmpty(selectedText)
                ? RegionSelectionStatus.OnlyRegion
                : RegionSelectionStatus.Text;
        }

        #endregion



        #region IRegionWithEditableText Members

        /// <summary>
        /// Exposes the plain text of the language being shown; the setter goes through Text, so
        /// line breaks are normalized.
        /// </summary>
        string IRegionWithEditableText.SerializedValue
        {
            get { return this.ToString(); }
            set
            {
                this.Text = value;
            }
        }

        /// <summary>
        /// Returns the character just before the caret, or '\0' and false when the caret is at the
        /// start.
        /// </summary>
        bool IRegionWithEditableText.TryGetPreviousChar(out char letter)
        {
            if (watch > 0)
            {
                letter = Text[watch - 1];
                return true;
            }
            letter = '\0';
            return false;
        }

        /// <summary>
        /// Replaces the character before the caret by inserting the new one and then removing the
        /// old one, which has shifted right. Example: "abc" with watch 2 and 'X' becomes "aXbc",
        /// then "aXc"; the caret stays at 2.
        /// </summary>
        bool IRegionWithEditableText.SetPreviousChar(char letter)
        {
            if (watch > 0)
            {
                this.Text = this.Text.Insert(watch - 1, letter.ToString()).Remove(watch, 1);
                return true;
            }
            return false;
        }

        #endregion
    }
}
