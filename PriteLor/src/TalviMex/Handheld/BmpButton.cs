/*
 * Draws a keypad-style button with up to five labelled slots (centre, top, bottom, left, right)
 * and raises InsertHandler with the slot's text when the button is released. A left press marks
 * the button pressed and shifts the drawing by one pixel. Dragging outside the button toward an
 * edge whose slot text is non-empty selects that slot. OnPaint draws the selected slot and drives
 * the shared TabsControl tooltip and its timers. OnMouseUp picks the slot from the release point,
 * fires the event, and resets the press state.
 */
using TalviMex.Manager;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TalviMex.Handheld
{
	public class BmpButton : PictureBox
	{
		/// <summary>
		/// Per-slot flag, indexed like TText; when set, "(" is appended to that slot's inserted
		/// text.
		/// </summary>
		public bool[] IsFunction = new bool[5];

		private EventHandler insertHandler;

		/// <summary>
		/// Add and remove are synchronized on the instance, so concurrent subscribers do not lose
		/// each other's delegates.
		/// </summary>
		public event EventHandler InsertHandler
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.insertHandler = (EventHandler)Delegate.Combine(this.insertHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.insertHandler = (EventHandler)Delegate.Remove(this.insertHandler, value);
			}
		}

		private Image[] bmp;

		public Image[] TImage
		{
			get
			{
				return this.bmp;
			}
			set
			{
				this.bmp = value;
				this.Invalidate();
			}
		}

		private string[] text;

		public string[] TText
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
				this.Invalidate();
			}
		}

		private string[] tooltip;

		public string[] ToolTip
		{
			get
			{
				return this.tooltip;
			}
			set
			{
				this.tooltip = value;
				this.Invalidate();
			}
		}

		private readonly Brush brush = new SolidBrush(Color.Black);

		private readonly Pen pen = new Pen(Color.Black);

		private Font font;

		private int offsetX = 0;

		private int offsetY = 0;

		/// <summary>
		/// Slot currently shown: 0 is the centre, 1 top, 2 bottom, 3 left, 4 right.
		/// </summary>
		private int stateIndex = 0;

		/// <summary>
		/// Zone seen on the last drag move, so a repaint happens only when the zone changes.
		/// </summary>
		private int lastZone = -1;

		private bool pressed;

		private System.Windows.Forms.Control pressedControl;

		public BmpButton(int width, int height, int FontSize)
		{
			this.font = new Font("Microsoft Sans Serif,Courier New", FontSize, FontStyle.Regular);
			base.Size = new Size(width, height);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Reads text[1] through text[4] below, so once anything is drawn, TText needs at least
			// five entries.
			if (this.bmp != null || this.text != null)
			{
				using (SolidBrush back = new SolidBrush(Color.FromArgb(236, 233, 216))) e.Graphics.FillRectangle(back, 0, 0, base.Width, base.Height);
				// A disabled button paints only its background, edge marks and borders, with no
				// label or image.
				if (base.Enabled)
				{
					// Falls back to text when there are no images or no image for this slot,
					// centring the measured string and adding the press offset.
					if (this.bmp == null || this.bmp[this.stateIndex] == null)
					{
						e.Graphics.DrawString(this.text[this.stateIndex], this.font, this.brush, base.Width / 2 - e.Graphics.MeasureString(this.text[this.stateIndex], this.font).Width / 2f + this.offsetX, base.Height / 2 - e.Graphics.MeasureString(this.text[this.stateIndex], this.font).Height / 2f + this.offsetY - 1f);
					}
					else
					{
						e.Graphics.DrawImage(this.bmp[this.stateIndex], this.offsetX, this.offsetY);
					}
					if (!this.pressed)
					{
						// On the first repaint after release, restarts the hide timer by disabling
						// and re-enabling it, stops the show timer, and clears the press marker so
						// this runs once per press.
						if (this.pressedControl == this)
						{
							TabsControl.timerErrorHide.Enabled = false;
							TabsControl.timerErrorHide.Enabled = true;
							TabsControl.timerErrorShow.Enabled = false;
							this.pressedControl = null;
						}
					}
					else
					{
						TabsControl.timerErrorHide.Enabled = false;
						// Only a non-empty tooltip for the current slot is shown; otherwise the
						// shared tooltip control is taken off the grandparent.
						if (this.tooltip != null && this.stateIndex < this.tooltip.Length && this.tooltip[this.stateIndex] != null && this.tooltip[this.stateIndex] != "")
						{
							TabsControl.er.Text = this.tooltip[this.stateIndex];
							Size tipSize = TabsControl.er.RealSize();
							int x = 0;
							int y = 0;
							// Keeps the tip inside the grandparent. For example, with a width of
							// 240, the parent at left 200 and a tip 60 wide, only 40 pixels
							// remain, so x becomes 180.
							if (Parent.Parent.ClientSize.Width - base.Parent.Left < tipSize.Width)
							{
								x = base.Parent.Parent.ClientSize.Width - tipSize.Width;
							}
							else
							{
								x = base.Parent.Left;
							}
							// Places the tip above the parent when it fits, otherwise just below
							// the parent's bottom.
							if (Parent.Location.Y - tipSize.Height >= 0)
							{
								y = Parent.Location.Y - tipSize.Height;
							}
							else
							{
								y = Parent.Bottom;
							}
							TabsControl.er.Location = new Point(x, y);
							TabsControl.timerErrorShow.Enabled = true;
						}
						else if (Parent.Parent.Controls.Contains(TabsControl.er))
						{
							Parent.Parent.Controls.Remove(TabsControl.er);
						}
					}
				}
				// A light line along each edge whose slot has text marks which drag directions are
				// available; the top and left lines move with the press offset.
				Pen pen2 = new Pen(GlobalParams.buttonL);
				if (this.text[1] != "")
				{
					e.Graphics.DrawLine(pen2, 1 + this.offsetX, 1 + this.offsetY, base.Width - 2 + this.offsetX, 1 + this.offsetY);
				}
				if (this.text[2] != "")
				{
					e.Graphics.DrawLine(pen2, 1, base.Height - 2, base.Width - 2, base.Height - 2);
				}
				if (this.text[3] != "")
				{
					e.Graphics.DrawLine(pen2, 1 + this.offsetX, 1 + this.offsetY, 1 + this.offsetX, base.Height - 2 + this.offsetY);
				}
				if (this.text[4] != "")
				{
					e.Graphics.DrawLine(pen2, base.Width - 2, 1, base.Width - 2, base.Height - 2);
				}
				// With the offset at 1, the two rectangles form a double border that gives the
				// pressed look; at rest they coincide.
				e.Graphics.DrawRectangle(new Pen(Color.Black), this.offsetX, this.offsetY, base.Width - 1, base.Height - 1);
				e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, base.Width - 1, base.Height - 1);
			}
			base.OnPaint(e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			// Clears any press shift so enabling or disabling mid-press does not leave the button
			// drawn as pressed.
			this.offsetX = 0;
			this.offsetY = 0;
			this.stateIndex = 0;
			this.Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.pressed = true;
				this.pressedControl = this;
				this.offsetX = 1;
				this.offsetY = 1;
				this.stateIndex = 0;
				this.Invalidate();
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && this.pressed)
			{
				int zone;
				// Inclusive bounds: x equal to Width still counts as inside.
				if (e.X >= 0 && e.X <= base.Width && e.Y >= 0 && e.Y <= base.Height)
				{
					zone = 0;
					this.offsetX = 1;
					this.offsetY = 1;
					this.stateIndex = 0;
				}
				else if (e.X >= 0 && e.X <= base.Width && e.Y < 0 && this.text[1] != "")
				{
					zone = 1;
					this.offsetX = 1;
					this.offsetY = 1;
					this.stateIndex = 1;
				}
				else if (e.X >= 0 && e.X <= base.Width && e.Y > base.Height && this.text[2] != "")
				{
					zone = 2;
					this.offsetX = 1;
					this.offsetY = 1;
					this.stateIndex = 2;
				}
				else if (e.X < 0 && e.Y >= 0 && e.Y <= base.Height && this.text[3] != "")
				{
					zone = 3;
					this.offsetX = 1;
					this.offsetY = 1;
					this.stateIndex = 3;
				}
				else if (e.X > base.Width && e.Y >= 0 && e.Y <= base.Height && this.text[4] != "")
				{
					zone = 4;
					this.offsetX = 1;
					this.offsetY = 1;
					this.stateIndex = 4;
				}
				else
				{
					// Diagonal corners, and directions whose slot is empty, fall here and show the
					// button unpressed.
					zone = 5;
					this.offsetX = 0;
					this.offsetY = 0;
					this.stateIndex = 0;
				}
				if (this.lastZone != zone)
				{
					this.Invalidate();
				}
				this.lastZone = zone;
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && this.pressed)
			{
				if (this.insertHandler != null)
				{
					// Release zones match OnMouseMove, so the inserted text is what was last
					// shown; corners and empty slots insert nothing.
					if (e.X >= 0 && e.X <= base.Width && e.Y >= 0 && e.Y <= base.Height)
					{
						// A centre slot equal to Function.Mat sends the fixed command
						// "INSERTMATRIX" instead of its label.
						if (this.text[0] == Function.Mat)
						{
							this.insertHandler(this, new InsertArgs("INSERTMATRIX"));
						}
						else
						{
							this.insertHandler(this, new InsertArgs(this.text[0] + (this.IsFunction[0] ? "(" : "")));
						}
					}
					else if (e.X >= 0 && e.X <= base.Width && e.Y < 0 && this.text[1] != "")
					{
						this.insertHandler(this, new InsertArgs(this.text[1] + (this.IsFunction[1] ? "(" : "")));
					}
					else if (e.X >= 0 && e.X <= base.Width && e.Y > base.Height && this.text[2] != "")
					{
						this.insertHandler(this, new InsertArgs(this.text[2] + (this.IsFunction[2] ? "(" : "")));
					}
					else if (e.X < 0 && e.Y >= 0 && e.Y <= base.Height && this.text[3] != "")
					{
						this.insertHandler(this, new InsertArgs(this.text[3] + (this.IsFunction[3] ? "(" : "")));
					}
					else if (e.X > base.Width && e.Y >= 0 && e.Y <= base.Height && this.text[4] != "")
					{
						this.insertHandler(this, new InsertArgs(this.text[4] + (this.IsFunction[4] ? "(" : "")));
					}
				}
				// Press state is reset even when no handler is attached.
				this.offsetX = 0;
				this.offsetY = 0;
				this.stateIndex = 0;
				this.pressed = false;
				this.Invalidate();
			}
			base.OnMouseUp(e);
		}
	}
}
