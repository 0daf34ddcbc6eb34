using TalviMex.Manager;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TalviMex.Handheld
{
	public class BmpButton : PictureBox
	{
		public bool[] IsFunction = new bool[5];

		private EventHandler insertHandler;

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

		private int px = 0;

		private int py = 0;

		private int mass = 0;

		private int status = -1;

		private bool IsClick;

		private System.Windows.Forms.Control lastcontrol;

		public BmpButton(int width, int height, int FontSize)
		{
			this.font = new Font("Microsoft Sans Serif,Courier New", FontSize, FontStyle.Regular);
			base.Size = new Size(width, height);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.bmp != null || this.text != null)
			{
				using (SolidBrush back = new SolidBrush(Color.FromArgb(236, 233, 216))) e.Graphics.FillRectangle(back, 0, 0, base.Width, base.Height);
				if (base.Enabled)
				{
					if (this.bmp == null || this.bmp[this.mass] == null)
					{
						e.Graphics.DrawString(this.text[this.mass], this.font, this.brush, base.Width / 2 - e.Graphics.MeasureString(this.text[this.mass], this.font).Width / 2f + this.px, base.Height / 2 - e.Graphics.MeasureString(this.text[this.mass], this.font).Height / 2f + this.py - 1f);
					}
					else
					{
						e.Graphics.DrawImage(this.bmp[this.mass], this.px, this.py);
					}
					if (!this.IsClick)
					{
						if (this.lastcontrol == this)
						{
							TabsControl.timerErrorHide.Enabled = false;
							TabsControl.timerErrorHide.Enabled = true;
							TabsControl.timerErrorShow.Enabled = false;
							this.lastcontrol = null;
						}
					}
					else
					{
						TabsControl.timerErrorHide.Enabled = false;
						if (this.tooltip != null && this.mass < this.tooltip.Length && this.tooltip[this.mass] != null && this.tooltip[this.mass] != "")
						{
							TabsControl.er.Text = this.tooltip[this.mass];
							Size tipSize = TabsControl.er.RealSize();
							int x = 0;
							int y = 0;
							if (Parent.Parent.ClientSize.Width - base.Parent.Left < tipSize.Width)
							{
								x = base.Parent.Parent.ClientSize.Width - tipSize.Width;
							}
							else
							{
								x = base.Parent.Left;
							}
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
				Pen pen2 = new Pen(GlobalParams.buttonL);
				if (this.text[1] != "")
				{
					e.Graphics.DrawLine(pen2, 1 + this.px, 1 + this.py, base.Width - 2 + this.px, 1 + this.py);
				}
				if (this.text[2] != "")
				{
					e.Graphics.DrawLine(pen2, 1, base.Height - 2, base.Width - 2, base.Height - 2);
				}
				if (this.text[3] != "")
				{
					e.Graphics.DrawLine(pen2, 1 + this.px, 1 + this.py, 1 + this.px, base.Height - 2 + this.py);
				}
				if (this.text[4] != "")
				{
					e.Graphics.DrawLine(pen2, base.Width - 2, 1, base.Width - 2, base.Height - 2);
				}
				e.Graphics.DrawRectangle(new Pen(Color.Black), this.px, this.py, base.Width - 1, base.Height - 1);
				e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, base.Width - 1, base.Height - 1);
			}
			base.OnPaint(e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			this.px = 0;
			this.py = 0;
			this.mass = 0;
			this.Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.IsClick = true;
				this.lastcontrol = this;
				this.px = 1;
				this.py = 1;
				this.mass = 0;
				this.Invalidate();
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && this.IsClick)
			{
				int num;
				if (e.X >= 0 && e.X <= base.Width && e.Y >= 0 && e.Y <= base.Height)
				{
					num = 0;
					this.px = 1;
					this.py = 1;
					this.mass = 0;
				}
				else if (e.X >= 0 && e.X <= base.Width && e.Y < 0 && this.text[1] != "")
				{
					num = 1;
					this.px = 1;
					this.py = 1;
					this.mass = 1;
				}
				else if (e.X >= 0 && e.X <= base.Width && e.Y > base.Height && this.text[2] != "")
				{
					num = 2;
					this.px = 1;
					this.py = 1;
					this.mass = 2;
				}
				else if (e.X < 0 && e.Y >= 0 && e.Y <= base.Height && this.text[3] != "")
				{
					num = 3;
					this.px = 1;
					this.py = 1;
					this.mass = 3;
				}
				else if (e.X > base.Width && e.Y >= 0 && e.Y <= base.Height && this.text[4] != "")
				{
					num = 4;
					this.px = 1;
					this.py = 1;
					this.mass = 4;
				}
				else
				{
					num = 5;
					this.px = 0;
					this.py = 0;
					this.mass = 0;
				}
				if (this.status != num)
				{
					this.Invalidate();
				}
				this.status = num;
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && this.IsClick)
			{
				if (this.insertHandler != null)
				{
					if (e.X >= 0 && e.X <= base.Width && e.Y >= 0 && e.Y <= base.Height)
					{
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
				this.px = 0;
				this.py = 0;
				this.mass = 0;
				this.IsClick = false;
				this.Invalidate();
			}
			base.OnMouseUp(e);
		}
	}
}
