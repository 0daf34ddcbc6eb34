/*
 * Builds a key panel from a comma-separated description file. The first row sets the title bar:
 * its text, size, colours, cap images and tool icons cut from an icon sheet, all stored in shared
 * GlobalParams. Each later row configures one BmpButton placed below the title. Text fields pass
 * through LoadHelp, which turns bracket tokens into symbols, GUI strings, tooltips or function
 * names. OnPaint draws the title bar and its icons. On a file ending in "sym.txt", a click on the
 * layout icon swaps the static Symbols table between Latin and Greek and reloads the file, so
 * token labels change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using TalviMex.Manager;
using TalviMex.Control;



namespace TalviMex.Handheld
{
    public class TabsControl : System.Windows.Forms.Control
    {


        /// <summary>
        /// Description file name, kept so ChangeType and the layout toggle can reload the same
        /// file.
        /// </summary>
        public string tt;
        /// <summary>
        /// Height right after the first load, which sized the control from header fields 1 and 2.
        /// </summary>
        public int hght;
        /// <summary>
        /// One error control shared by every panel; the timer ticks add it to and remove it from
        /// the parent of the panel that owns the handlers.
        /// </summary>
        public static ErrorControl er = new ErrorControl();
        /// <summary>
        /// One slot per line after the header; allocated on the first load only and reused by later
        /// loads, so slots for skipped rows stay null.
        /// </summary>
        BmpButton[] bt;
        public int ttlW = 0;
        public int ttlH = 0;
        Pen pen = new Pen(Color.Black);
        /// <summary>
        /// Three points parsed from header fields 3 to 8.
        /// </summary>
        public Point[] pnt = new Point[3];
        public event EventHandler InsertHandler;

        /// <summary>
        /// Static one-shot timers: each tick disables its own timer after acting. The first panel
        /// built creates them, so their Tick handlers are bound to that instance and use its
        /// Parent.
        /// </summary>
        public static Timer timerErrorShow;
        public static Timer timerErrorHide;
        /// <summary>
        /// True while the Greek table is active; also picks toolBt[4] over toolBt[3] as the layout
        /// icon.
        /// </summary>
        public bool rasklad = false;
        /// <summary>
        /// Picks toolBt[1] instead of toolBt[2] for the icon next to close.
        /// </summary>
        public bool min = false;
        /// <summary>
        /// Включение мобильной панели
        /// </summary>
        /// <param name="value">Файл описание панели</param>
        public TabsControl(string value)
        {
            if (timerErrorShow == null)
            {
                timerErrorShow = new Timer();
                timerErrorShow.Enabled = false;
                timerErrorShow.Interval = 400;
                timerErrorShow.Tick += new EventHandler(timerErrorShow_Tick);
            }
            if (timerErrorHide == null)
            {
                timerErrorHide = new Timer();
                timerErrorHide.Enabled = false;
                timerErrorHide.Interval = 2000;
                timerErrorHide.Tick += new EventHandler(timerErrorHide_Tick);
            }
            
            // rasklad is still false here, so a "sym.txt" panel always starts with strEN. For
            // other files Symbols keeps whatever table is already set, since it is static and
            // shared by all panels.
            if (value.ToLower().EndsWith("sym.txt"))
                if (rasklad)
                    Symbols = strGR;
                else
                    Symbols = strEN;

            tt = value;
            this.PublicLoader(tt);
            hght = this.Size.Height;
        }

        /// <summary>
        /// 26 lowercase letters; a [gsN] token picks entry N and [gbN] its uppercase form.
        /// </summary>
        public static string[] strEN = new string[]{"a","b","c","d","e","f","g","h",
												"i","j","k","l","m","n","o","p",
												"q","r","s","t","u","v","w","x",
												"y","z"
			};

        /// <summary>
        /// Padded with two empty strings to 26 entries so indexes match strEN; [gs24] and [gs25]
        /// resolve to an empty string under this layout.
        /// </summary>
        public static string[] strGR = new string[]{"α","β","γ","δ","ε","ζ","η","θ",
												"ι","κ","λ","μ","ν","ξ","ο","π",
												"ρ","σ","τ","υ","φ","χ","ψ","ω","",""
			};



        /// <summary>
        /// Reloads the same file and repaints; existing buttons are updated in place rather than
        /// recreated.
        /// </summary>
        public void ChangeType()
        {
            this.PublicLoader(tt);
            this.Invalidate();
        }


        /// <summary>
        /// Загрузка файла мобильной панели
        /// </summary>
        /// <param name="fileName">имя файла для загрузки</param>
        public void PublicLoader(string fileName)
        {
            // Index of the button row being parsed, or -1 while the header is processed; the error
            // message uses it to name the failing row.
            int c = -1;
            // A leading underscore selects "_iconset.gif" and doubles every tool icon size, e.g.
            // 11x11 becomes 22x22.
            bool flagHelp = fileName.StartsWith("_");
            try
            {
                FileStream fs = File.Open(GlobalParams.ApplicationPath + GlobalParams.pth + "panel" + System.IO.Path.DirectorySeparatorChar + fileName, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                // Splitting only on '\n' leaves '\r' at the end of each row's last field; the
                // header strips it here, and for button rows LoadHelp strips it.
                string[] str1 = sr.ReadToEnd().Split('\n');
                string[] str2 = str1[0].Replace("\r", "").Split(',');
                // f is reset to 0 before its only use, so button Y positions are offset by the
                // title height alone.
                int f = 12;
                fs.Close();
                using (Bitmap img = new Bitmap(GlobalParams.ApplicationPath + GlobalParams.pth + "img" + System.IO.Path.DirectorySeparatorChar + (flagHelp ? "_" : "") + "iconset.gif"))
                {
                    f = 0;
                    // Header fields 9 to 12: title height, title colour ("a" = ActiveCaption, else
                    // an ARGB integer), font size (empty = 7) and text colour ("a" = white).
                    GlobalParams.TabPanelTitleHeight = Convert.ToInt32(LoadHelp(str2[9], false));
                    GlobalParams.titleC = str2[10] == "a" ? SystemColors.ActiveCaption : Color.FromArgb(Convert.ToInt32(LoadHelp(str2[10], false)));
                    GlobalParams.titleF = str2[11] == "" ? 7 : Convert.ToInt32(LoadHelp(str2[11], false));
                    GlobalParams.titleFC = str2[12] == "a" ? Color.White : Color.FromArgb(Convert.ToInt32(LoadHelp(str2[12], false)));
                    // The current title and tool bitmaps are collected before the globals are
                    // overwritten. They are disposed only after all replacements exist, so no
                    // image is disposed while still assigned.
                    List<Bitmap> loaded = new List<Bitmap> { GlobalParams.ttlLeft, GlobalParams.ttlCenter, GlobalParams.ttlRight };
                    if (GlobalParams.toolBt != null) loaded.AddRange(GlobalParams.toolBt);
                    // Fields 13 to 15 name .bmp files in the img folder for the left cap, the
                    // tiled centre and the right cap; an empty field leaves that part undrawn.
                    GlobalParams.ttlLeft = str2[13] != "" ? new Bitmap(GlobalParams.ApplicationPath + GlobalParams.pth + "img" + System.IO.Path.DirectorySeparatorChar + LoadHelp(str2[13], true) + ".bmp") : null;
                    GlobalParams.ttlCenter = str2[14] != "" ? new Bitmap(GlobalParams.ApplicationPath + GlobalParams.pth + "img" + System.IO.Path.DirectorySeparatorChar + LoadHelp(str2[14], true) + ".bmp") : null;
                    GlobalParams.ttlRight = str2[15] != "" ? new Bitmap(GlobalParams.ApplicationPath + GlobalParams.pth + "img" + System.IO.Path.DirectorySeparatorChar + LoadHelp(str2[15], true) + ".bmp") : null;
                    GlobalParams.buttonL = str2[16] == "a" ? Color.Blue : Color.FromArgb(Convert.ToInt32(LoadHelp(str2[16], false)));
                    // Fields 17 to 21 are "x|y" origins in the icon sheet for the close icon, the
                    // two alternatives beside it and the Latin and Greek layout icons; the last
                    // two are 13 pixels wide, the others 11.
                    GlobalParams.toolBt = new Bitmap[5] 
                    { 
                        GetIcon(img, 11 * (flagHelp ? 2 : 1), 11 * (flagHelp ? 2 : 1), LoadHelp(str2[17], true).Split('|')), 
                        GetIcon(img, 11 * (flagHelp ? 2 : 1), 11 * (flagHelp ? 2 : 1), LoadHelp(str2[18], true).Split('|')), 
                        GetIcon(img, 11 * (flagHelp ? 2 : 1), 11 * (flagHelp ? 2 : 1), LoadHelp(str2[19], true).Split('|')), 
                        GetIcon(img, 13 * (flagHelp ? 2 : 1), 11 * (flagHelp ? 2 : 1), LoadHelp(str2[20], true).Split('|')), 
                        GetIcon(img, 13 * (flagHelp ? 2 : 1), 11 * (flagHelp ? 2 : 1), LoadHelp(str2[21], true).Split('|')) 
                    };
                    foreach (Bitmap old in loaded) if (old != null) old.Dispose();
                    
                    this.Text = LoadHelp(str2[0], true);
                    ttlW = Convert.ToInt16(str2[1]);
                    ttlH = Convert.ToInt16(str2[2]);
                    pnt = new Point[] { new Point(Convert.ToInt16(str2[3]), Convert.ToInt16(str2[4])), new Point(Convert.ToInt16(str2[5]), Convert.ToInt16(str2[6])), new Point(Convert.ToInt16(str2[7]), Convert.ToInt16(str2[8])) };
                    // Size and array are set only on the first load; reloads keep the current size
                    // and button array.
                    if ((bt == null) || (bt.Length < 1))
                    {
                        bt = new BmpButton[str1.Length - 1];
                        this.Size = new Size(ttlW, ttlH);
                    }
                    // Button row layout: 0–1 size, 2 font size (empty = 7), 3–4 location, 5–9
                    // texts, 10–14 function flags, 15–19 image tokens, 20 enabled, 21–25 optional
                    // tooltips.
                    for (int i = 1; i < str1.Length; i++)
                    {
                        str2 = str1[i].Split(',');
                        // Rows with fewer than 21 fields, such as a trailing empty line, are
                        // skipped.
                        if (str2.Length >= 21)
                        {
                            // Row i fills slot i-1; for example the third line of the file (i=2)
                            // fills bt[1] and is reported as button description #2.
                            c = i-1;
                            if (bt[c] == null) bt[c] = new BmpButton(Convert.ToInt16(LoadHelp(str2[0], false)), Convert.ToInt16(LoadHelp(str2[1], false)), str2[2] == "" ? 7 : Convert.ToInt32(LoadHelp(str2[2], false)));
                            bt[c].TText = new string[] { str2[5] == "" ? "" : LoadHelp(str2[5], true), str2[6] == "" ? "" : LoadHelp(str2[6], true), str2[7] == "" ? "" : LoadHelp(str2[7], true), str2[8] == "" ? "" : LoadHelp(str2[8], true), str2[9] == "" ? "" : LoadHelp(str2[9], true), };
                            // Flags are integers, so "0" is false and any other number is true; an
                            // empty field becomes "0" through LoadHelp and so is false.
                            bt[c].IsFunction = new bool[] {   Convert.ToBoolean(Convert.ToInt16(LoadHelp(str2[10], false))), 
                                                              Convert.ToBoolean(Convert.ToInt16(LoadHelp(str2[11], false))), 
                                                              Convert.ToBoolean(Convert.ToInt16(LoadHelp(str2[12], false))),
                                                              Convert.ToBoolean(Convert.ToInt16(LoadHelp(str2[13], false))),
                                                              Convert.ToBoolean(Convert.ToInt16(LoadHelp(str2[14], false)))};
                            bt[c].TImage = new Image[] 
                            { 
                                ImageLoadHelp(str2[15]) != "" ? this.GetIcon(img, bt[c].Width, bt[c].Height, ImageLoadHelp(str2[15]).Split('|')) : null,
                                ImageLoadHelp(str2[16]) != "" ? this.GetIcon(img, bt[c].Width, bt[c].Height, ImageLoadHelp(str2[16]).Split('|')) : null,
                                ImageLoadHelp(str2[17]) != "" ? this.GetIcon(img, bt[c].Width, bt[c].Height, ImageLoadHelp(str2[17]).Split('|')) : null,
                                ImageLoadHelp(str2[18]) != "" ? this.GetIcon(img, bt[c].Width, bt[c].Height, ImageLoadHelp(str2[18]).Split('|')) : null,
                                ImageLoadHelp(str2[19]) != "" ? this.GetIcon(img, bt[c].Width, bt[c].Height, ImageLoadHelp(str2[19]).Split('|')) : null
                            };
                            bt[c].Enabled = Convert.ToBoolean(Convert.ToInt16(LoadHelp(str2[20], false)));
                            // Tooltips are read only when the row has exactly 26 fields; otherwise
                            // ToolTip is left untouched.
                            if (str2.Length == 26)
                            {
                                bt[c].ToolTip = new string[] { str2[21] == "" ? "" : LoadHelp(str2[21], true), str2[22] == "" ? "" : LoadHelp(str2[22], true), str2[23] == "" ? "" : LoadHelp(str2[23], true), str2[24] == "" ? "" : LoadHelp(str2[24], true), str2[25] == "" ? "" : LoadHelp(str2[25], true), };
                            }
                            // Y is shifted down by the title height, so file coordinates are
                            // relative to the area below the title bar.
                            bt[c].Location = new Point(Convert.ToInt16(LoadHelp(str2[3], false)), Convert.ToInt16(LoadHelp(str2[4], false)) + GlobalParams.TabPanelTitleHeight - f);
                            // On reloads the button is already a child, so this check keeps the
                            // InsertHandler subscription and Controls.Add from happening twice.
                            if (!Controls.Contains(bt[c]))
                            {
                                bt[c].InsertHandler += new EventHandler(TabsControl_InsertHandler);
                                Controls.Add(bt[c]);
                            }
                        }
                    }
                }    
            }
            catch (Exception exc)
            {
                // Any failure in reading, parsing or image loading ends the load here; values
                // assigned before the failure stay assigned.
                MessageBox.Show(GlobalParams.FatalErrors[1] + " (" + GlobalParams.ApplicationPath + GlobalParams.pth + ") in file " + fileName + ((c < 0) ? " in first row" : " in button description #" + Convert.ToInt16(1 + c).ToString()) + ".\n" + exc.Message);//Грешка при зареждане на електронна клавиатура
            }
        }
        /// <summary>
        /// For [gsN] and [gbN] tokens, returns the character code of the resolved symbol as a
        /// decimal string. For example, [gs0] with strEN gives "a" and so "97", and [gb0] gives
        /// "65". An empty symbol yields "", and any other value goes through LoadHelp.
        /// </summary>
        public static string ImageLoadHelp(string value)
        {
            if ((value.StartsWith("[gs") && value.EndsWith("]"))||(value.StartsWith("[gb")&&value.EndsWith("]")))
            {
                if (LoadHelp(value, true) != "")
                    return Convert.ToInt16(LoadHelp(value,true)[0]).ToString();//returing help image symbol                
                else
                    return LoadHelp(value, true);
            }
            else
                return LoadHelp(value, true);
        }


        public static string LoadHelp(string value, bool nul)
        {
            // Drops one trailing '\r' or '\n' left by the row split; a field that is only "\r" or
            // "\n" is kept as it is.
            if (((value != "\r") && value.EndsWith("\r")) || ((value != "\n") && value.EndsWith("\n")))
                value = value.Remove(value.Length-1,1);
            // An empty field reads as "0" for numeric callers (nul false) and as "" for text
            // callers.
            if (value == "")
                if (!nul)
                    return("0");
                else
                    return("");
            // Trim strips the listed characters from both ends, so "[gs12]" leaves "12" as the
            // index into Symbols.
            if (value.StartsWith("[gs") && value.EndsWith("]"))
                return(Symbols[Convert.ToInt16(value.Trim(new char[] {'[', 'g', 's', ']'}))]);//returing help symbol
            else
            if (value.StartsWith("[gb") && value.EndsWith("]"))
                return (Symbols[Convert.ToInt16(value.Trim(new char[] { '[', 'g', 'b', ']' }))].ToUpper());//returing help symbol
            else
            if (value.StartsWith("[s") && value.EndsWith("]"))
                return(GlobalParams.StringsGUI[Convert.ToInt16(value.Trim(new char[] {'[', 's', ']'}))]);//returing help GUI
            else
            if (value.StartsWith("[t") && value.EndsWith("]"))
                return(GlobalParams.StringsToolTip[Convert.ToInt16(value.Trim(new char[] { '[', 't', ']' }))]);//returing help tooltips string
            else
            if (value.StartsWith("[f") && value.EndsWith("]")&&!value.StartsWith("[f]"))
                return(GlobalParams.StringsFunctions[Convert.ToInt16(value.Trim(new char[] { '[', 'f', ']' }))]);//returing help panelButton description
            else
                return(value.Replace("\\r", "\r").Replace("[d]", GlobalParams.DecimalSymbol.ToString()).Replace("[f]", GlobalParams.ArgumentsSeparator.ToString()));//returing string
        }
        /// <summary>
        /// Copies a Width by Height rectangle out of the icon sheet into a new bitmap owned by the
        /// caller; the rectangle's top-left corner is the "x|y" pair in Coords.
        /// </summary>
        private Bitmap GetIcon(Bitmap srcBitmap, int Width, int Height, string[] Coords)
        {
            Rectangle cloneRect = new Rectangle(Convert.ToInt32(Coords[0]), Convert.ToInt32(Coords[1]), Width, Height);
            Bitmap cloneBitmap = new Bitmap(cloneRect.Width, cloneRect.Height);
            using (Graphics g = Graphics.FromImage(cloneBitmap))
            {
                g.DrawImage(srcBitmap, 0, 0, cloneRect, GraphicsUnit.Pixel);
            }
            return (cloneBitmap);//вдытывание иконкы из bitmap
        }
        /// <summary>
        /// Re-raises a child button's InsertHandler event through this panel, passing the button as
        /// sender.
        /// </summary>
        private void TabsControl_InsertHandler(object sender, EventArgs e)
        {
            if (InsertHandler != null)
                InsertHandler(sender, e);
        }
        /// <summary>
        /// Attaches the shared error control to the parent if needed and brings it above its
        /// siblings, then stops, so it acts once per enable.
        /// </summary>
        private void timerErrorShow_Tick(object sender, EventArgs e)
        {
            if (!this.Parent.Controls.Contains(er))
                this.Parent.Controls.Add(er);
            er.Show();
            er.Invalidate();
            er.BringToFront();
            timerErrorShow.Enabled = false;
        }

        /// <summary>
        /// Detaches the shared error control from the parent and stops.
        /// </summary>
        private void timerErrorHide_Tick(object sender, EventArgs e)
        {
            if (this.Parent.Controls.Contains(er))
                this.Parent.Controls.Remove(er);
            timerErrorHide.Enabled = false;
        }
        /// <summary>
        /// towesti panel
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
                    // Font and brushes are rebuilt from GlobalParams on every paint, so a reload
                    // with new title settings shows at the next repaint.
                    using (Font fnt = new Font("Microsoft Sans Serif,Courier New", GlobalParams.titleF, FontStyle.Regular))
                    using (SolidBrush titleBrush = new SolidBrush(GlobalParams.titleC), textBrush = new SolidBrush(GlobalParams.titleFC))
                    {
                        e.Graphics.FillRectangle(titleBrush, 0, 0, this.Width, GlobalParams.TabPanelTitleHeight);
                        // The centre image is drawn at every x from 0 to Width-1, so it repeats
                        // across the whole title bar whatever its width.
                        if (GlobalParams.ttlCenter != null)
                            for (int i = 0; i < Width; i++)
                                e.Graphics.DrawImage(GlobalParams.ttlCenter, i, 0);
                        if (GlobalParams.ttlLeft != null)
                            e.Graphics.DrawImage(GlobalParams.ttlLeft, 0, 0);
                        // The border outlines only the area below the title band.
                        e.Graphics.DrawRectangle(pen, 0, GlobalParams.TabPanelTitleHeight, Width - 1, Height - 1 - GlobalParams.TabPanelTitleHeight);
                        if (this.Text != string.Empty)
                            e.Graphics.DrawString(this.Text, fnt, textBrush, 2, 1);
                        // Without a right cap, the last 25 pixels are repainted with the centre
                        // image or the title colour, covering title text that would run under the
                        // icons.
                        if (GlobalParams.ttlRight != null)
                            e.Graphics.DrawImage(GlobalParams.ttlRight, this.Width - GlobalParams.ttlRight.Width, 0);
                        else
                        {
                            if (GlobalParams.ttlCenter != null)
                                for (int i = this.Width - 25; i < Width; i++)
                                    e.Graphics.DrawImage(GlobalParams.ttlCenter, i, 0);
                            else e.Graphics.FillRectangle(titleBrush, this.Width - 25, 0, 25, GlobalParams.TabPanelTitleHeight);
                        }
                        // Icons are laid out from the right edge with one-pixel gaps: with Width
                        // 200 and the 11, 11 and 13 pixel sizes, close sits at x=188, the second
                        // icon at 176 and the layout icon at 162.
                        e.Graphics.DrawImage(GlobalParams.toolBt[0], Width - GlobalParams.toolBt[0].Width - 1, 1);
                        if (min)
                            e.Graphics.DrawImage(GlobalParams.toolBt[1], Width - GlobalParams.toolBt[0].Width - GlobalParams.toolBt[1].Width - 2, 1);
                        else
                            e.Graphics.DrawImage(GlobalParams.toolBt[2], Width - GlobalParams.toolBt[0].Width - GlobalParams.toolBt[2].Width - 2, 1);
                        // The layout position uses toolBt[2]'s width whichever of toolBt[1] or
                        // toolBt[2] is drawn.
                        if (this.tt.ToLower().EndsWith("sym.txt"))
                            if (rasklad)
                                e.Graphics.DrawImage(GlobalParams.toolBt[4], Width - GlobalParams.toolBt[0].Width - GlobalParams.toolBt[2].Width - GlobalParams.toolBt[4].Width - 3, 1);
                            else
                                e.Graphics.DrawImage(GlobalParams.toolBt[3], Width - GlobalParams.toolBt[0].Width - GlobalParams.toolBt[2].Width - GlobalParams.toolBt[3].Width - 3, 1);

                        
                    }
            base.OnPaint(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The layout hit area matches the drawn icon: with Width 200 and normal sizes it is
            // 162 < X < 176 inside the title band.
            if ((tt.ToLower().EndsWith("sym.txt"))
                && (e.Y > 0)
                && (e.Y < GlobalParams.TabPanelTitleHeight)
                && (e.X > Width - (GlobalParams.toolBt[0].Width + GlobalParams.toolBt[2].Width + GlobalParams.toolBt[4].Width + 3))
                && (e.X < Width - (GlobalParams.toolBt[0].Width + GlobalParams.toolBt[1].Width + 2)))
            {
                rasklad = !rasklad;
                if (rasklad)
                    Symbols = strGR;
                else
                    Symbols = strEN;
                // Reloading re-resolves every [gs] and [gb] token against the new table; Symbols
                // is static, so other panels pick up the change on their next load.
                PublicLoader(tt);
                Invalidate();
            }
            else
                if ((e.Y > 0)
                    && (e.Y < GlobalParams.TabPanelTitleHeight)
                    && (e.X > Width - GlobalParams.toolBt[0].Width - 1)
                    && (e.X < Width))
                IsReadyToClose = true;

            base.OnMouseDown(e);
        }

        private bool IsReadyToClose = false;

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Hides only when both press and release land on the close icon; releasing elsewhere
            // cancels.
            if ((e.Y > 0)
                   && (e.Y < GlobalParams.TabPanelTitleHeight)
                   && (e.X > Width - GlobalParams.toolBt[0].Width - 1)
                   && (e.X < Width)
                   && IsReadyToClose)
                this.Hide();
            // Reset on every release, so a later release without a matching press cannot close the
            // panel.
            IsReadyToClose = false;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Shared by all panels and read by LoadHelp for [gs] and [gb] tokens.
        /// </summary>
        private static string[] Symbols;
        
        
    }
}
