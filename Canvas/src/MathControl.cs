using System;
using System.Drawing;
using System.Windows.Forms;
using TalviMex.Manager;

namespace TalviMex.Control
{
	/// <summary>
	/// A plain control that draws an expression as the math region does (InsertMatrix's preview).
	/// </summary>
	public class MathControl : System.Windows.Forms.Control
	{
		private MathRegion region = new MathRegion();

		public MathControl()
		{
			Paint += delegate(object sender, PaintEventArgs e) { OnPaint(new PaintEventArgs(e.Graphics, ClientRectangle)); };
		}

		public Term[] Terms
		{
			get { return region.Terms; }
			set { region.Terms = value; }
		}

		/// <summary>
		/// Puts the text in as if typed.
		/// </summary>
		public void Action(string value)
		{
			region.OnCommandSend(value);
			PrePainter();
		}

		public void PrePainter()
		{
			region.PrePainter();
			Size = region.Size;
		}

		/// <summary>
		/// Draws the expression at e.ClipRectangle.
		/// </summary>
		public new void OnPaint(PaintEventArgs e)
		{
			region.OnPaint(e);
		}
	}
}
