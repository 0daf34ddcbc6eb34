using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalviMex.Control
{
	/// <summary>
	/// Area of the worksheet: a top line (Top) that may be collapsed, keep its regions out of
	/// evaluation or hold a password, and the terminator line below them; or a single line.
	/// </summary>
	public class AreaRegion : RegionBase
	{
		public string Label = string.Empty;
		public bool Collapsed;
		public bool Single;
		public bool Top;
		public bool Evaluable = true;
		public string Password = string.Empty;

		public AreaRegion()
		{
		}

		public AreaRegion(AreaRegion value)
			: base(value)
		{
			Label = value.Label;
			Collapsed = value.Collapsed;
			Single = value.Single;
			Top = value.Top;
			Evaluable = value.Evaluable;
			Password = value.Password;
		}

		public override void OnPaint(PaintEventArgs e)
		{
			CustomLineDrawing(e, pen[0], 0, Size.Height / 2, Size.Width, Size.Height / 2);
			if (Top || Single)
			{
				string label = (Collapsed ? "+ " : "- ") + Label;
				SizeF size = e.Graphics.MeasureString(label, Font);
				e.Graphics.FillRectangle(brush[1], e.ClipRectangle.X + 4, e.ClipRectangle.Y, size.Width, size.Height);
				e.Graphics.DrawString(label, Font, brush[0], e.ClipRectangle.X + 4, e.ClipRectangle.Y);
			}
		}

		public override bool IsEmpty()
		{
			return false;
		}

		public override RegionBase Clone()
		{
			return new AreaRegion(this);
		}

		public override string ToString()
		{
			return Label;
		}
	}
}
