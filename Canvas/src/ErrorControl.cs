using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalviMex.Control
{
	/// <summary>
	/// A bubble that shows an error or tip text.
	/// </summary>
	public class ErrorControl : System.Windows.Forms.Control
	{
		public ErrorControl()
		{
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
			Visible = false;
		}

		/// <summary>
		/// The size the text needs.
		/// </summary>
		public Size RealSize()
		{
			using (Graphics g = CreateGraphics())
			{
				SizeF size = g.MeasureString(Text ?? string.Empty, Font);
				return new Size((int)size.Width + 6, (int)size.Height + 4);
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Size = RealSize();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Brush brush = new SolidBrush(ForeColor))
			using (Pen pen = new Pen(ForeColor))
			{
				e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
				e.Graphics.DrawString(Text, Font, brush, 3, 2);
			}
		}
	}
}
