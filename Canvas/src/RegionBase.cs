using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using TalviMex.Manager;

namespace TalviMex.Control
{
	/// <summary>
	/// Base of every region of the worksheet: a light object drawn by the worksheet at its Location.
	/// </summary>
	/// <remarks>
	/// The constructors set size and focus through fields and call nothing virtual: the regions of
	/// the plug-ins override those members with code that needs their own fields set first.
	/// </remarks>
	public abstract class RegionBase : IDisposable
	{
		#region Fields

		private Point location;
		private Size size;
		private bool focused;
		private Color textColor;
		private Color backColor;
		private float fontHeight;
		private Font font;
		private bool border;
		internal bool Visible = true;
		internal Worksheet owner;

		public string link = string.Empty;
		protected Brush[] brush;
		protected Pen[] pen;
		protected Timer dblclick;
		protected List<RegionBase> Regions;

		protected List<HistoryStepBase> UnReDO;
		protected int UnReDoPoint = -1;
		protected string referer = string.Empty;

		public event RegionEventHandler OnResize;
		public event RegionEventHandler historyChanged;
		public event NeedToDrawCustomLineEventHandler drawCustomLine;

		#endregion

		#region Constructors

		protected RegionBase()
		{
			this.textColor = GlobalParams.ControlColors[0];
			this.backColor = GlobalParams.ControlColors[2];
			this.fontHeight = GlobalParams.FontHeight;
			this.size = new Size(10, 10);
			Init();
		}

		protected RegionBase(RegionBase value)
		{
			this.location = value.location;
			this.size = value.size;
			this.textColor = value.textColor;
			this.backColor = value.backColor;
			this.fontHeight = value.fontHeight;
			this.border = value.border;
			this.link = value.link;
			Init();
		}

		private void Init()
		{
			this.font = new Font("Courier New", fontHeight);
			this.brush = new Brush[] { new SolidBrush(textColor), new SolidBrush(backColor), new SolidBrush(SelectedBackColor), new SolidBrush(SelectedTextColor) };
			this.pen = new Pen[] { new Pen(textColor), new Pen(SelectedTextColor) };
			this.dblclick = new Timer();
			this.dblclick.Interval = SystemInformation.DoubleClickTime;
			this.dblclick.Tick += delegate { dblclick.Enabled = false; };
			this.Regions = new List<RegionBase>();
			this.UnReDO = new List<HistoryStepBase>();
		}

		#endregion

		#region Geometry and look

		public virtual Size Size
		{
			get { return size; }
			set { size = value; Resize(); }
		}

		public virtual Size BaseSize
		{
			get { return Size; }
		}

		public Point Location
		{
			get { return location; }
			set { location = value; }
		}

		public virtual Color TextColor
		{
			get { return textColor; }
			set { textColor = value; }
		}

		public virtual Color BackColor
		{
			get { return backColor; }
			set { backColor = value; }
		}

		protected Color SelectedTextColor
		{
			get { return GlobalParams.ControlColors[1]; }
		}

		protected Color SelectedBackColor
		{
			get { return GlobalParams.ControlColors[3]; }
		}

		public float FontHeight
		{
			get { return fontHeight; }
			set { fontHeight = value; }
		}

		protected Font Font
		{
			get { return font; }
			set { font = value; }
		}

		public bool Border
		{
			get { return border; }
			set { border = value; }
		}

		public virtual bool Focused
		{
			get { return focused; }
			set { focused = value; }
		}

		public virtual bool TabStop
		{
			get { return true; }
		}

		/// <summary>
		/// Width of the region, to compare with region-local X.
		/// </summary>
		protected int Right
		{
			get { return Size.Width; }
		}

		/// <summary>
		/// Height of the region, to compare with region-local Y.
		/// </summary>
		protected int Bottom
		{
			get { return Size.Height; }
		}

		#endregion

		#region Painting and layout

		/// <summary>
		/// Draws the region; e.ClipRectangle.Location is its origin on the worksheet.
		/// </summary>
		public virtual void OnPaint(PaintEventArgs e)
		{
			if (Border)
				e.Graphics.DrawRectangle(pen[0], e.ClipRectangle.X, e.ClipRectangle.Y, Size.Width - 1, Size.Height - 1);
		}

		/// <summary>
		/// Lays the region out and measures it before painting.
		/// </summary>
		public virtual void PrePainter()
		{
		}

		/// <summary>
		/// Asks the worksheet to paint again; safe from any thread.
		/// </summary>
		public void RePainter()
		{
			Worksheet w = owner;
			if (w != null)
				w.RePaint();
		}

		protected void CustomLineDrawing(PaintEventArgs e, Pen pen, int x1, int y1, int x2, int y2)
		{
			if (drawCustomLine != null)
				drawCustomLine(e, pen, x1 + e.ClipRectangle.X, y1 + e.ClipRectangle.Y, x2 + e.ClipRectangle.X, y2 + e.ClipRectangle.Y);
			else
				e.Graphics.DrawLine(pen, x1 + e.ClipRectangle.X, y1 + e.ClipRectangle.Y, x2 + e.ClipRectangle.X, y2 + e.ClipRectangle.Y);
		}

		public Bitmap DrawToBitmap()
		{
			PrePainter();
			Bitmap bmp = new Bitmap(System.Math.Max(1, Size.Width), System.Math.Max(1, Size.Height));
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(BackColor);
				OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, bmp.Width, bmp.Height)));
			}
			return bmp;
		}

		protected virtual void Resize()
		{
			if (OnResize != null)
				OnResize(this);
			RePainter();
		}

		#endregion

		#region Input and editing

		public virtual void OnMouseDown(MouseEventArgs e)
		{
		}

		public virtual void OnMouseMove(MouseEventArgs e)
		{
		}

		public virtual void OnMouseUp(MouseEventArgs e)
		{
		}

		public virtual bool OnMouseWheel(MouseEventArgs e, int delta)
		{
			return false;
		}

		public virtual void OnKeyDown(KeyEventArgs e)
		{
		}

		/// <summary>
		/// Typed text or a command word ("BACK", "DELETE", "LEFT", ...).
		/// </summary>
		public virtual void OnCommandSend(string value)
		{
		}

		public virtual bool IsManualDialogKeyProcess(string e)
		{
			return false;
		}

		public virtual CursorType GetCursorType(MouseEventArgs e)
		{
			return CursorType.Default;
		}

		public virtual RegionSelectionStatus GetSelectionStatus()
		{
			return RegionSelectionStatus.OnlyRegion;
		}

		public virtual bool Copy()
		{
			return false;
		}

		public virtual bool Paste()
		{
			return false;
		}

		public virtual bool IsEmpty()
		{
			return false;
		}

		/// <summary>
		/// Opens the region's link in the worksheet.
		/// </summary>
		protected void LinkClick()
		{
			Worksheet w = owner;
			if (w != null && !string.IsNullOrEmpty(link))
				w.OpenLink(link);
		}

		/// <summary>
		/// Shows a status message of the region; safe from any thread.
		/// </summary>
		protected void StatusChanged(string message)
		{
			Worksheet w = owner;
			if (w != null)
				w.OnStatusChanged(this, message);
		}

		#endregion

		#region Undo/redo

		public virtual void HistoryManager(string referer)
		{
			if (UnReDoPoint >= 0 && UnReDO[UnReDoPoint].Location == Location && UnReDO[UnReDoPoint].TextColor == TextColor &&
				UnReDO[UnReDoPoint].BackColor == BackColor && UnReDO[UnReDoPoint].FontHeight == FontHeight && UnReDO[UnReDoPoint].Border == Border)
				return;
			this.referer = referer;
			PushHistoryStep(new HistoryStepBase());
		}

		/// <summary>
		/// Stores the step as the region's current state, dropping the steps that were undone.
		/// </summary>
		protected void PushHistoryStep(HistoryStepBase step)
		{
			step.Location = Location;
			step.TextColor = TextColor;
			step.BackColor = BackColor;
			step.FontHeight = FontHeight;
			step.Border = Border;
			if (step is HistoryStepEvaluable && this is RegionEvaluable)
			{
				Term[] terms = ((RegionEvaluable)this).Terms;
				Term[] copy = new Term[terms == null ? 0 : terms.Length];
				for (int i = 0; i < copy.Length; i++)
					copy[i] = new Term(terms[i]);
				((HistoryStepEvaluable)step).value = copy;
				((HistoryStepEvaluable)step).evaluate = ((RegionEvaluable)this).Evaluable;
			}
			UnReDO.RemoveRange(UnReDoPoint + 1, UnReDO.Count - UnReDoPoint - 1);
			UnReDO.Add(step);
			UnReDoPoint = UnReDO.Count - 1;
			if (historyChanged != null)
				historyChanged(this);
		}

		protected virtual void AcceptHistoryStep(HistoryStepBase step)
		{
			Location = step.Location;
			TextColor = step.TextColor;
			BackColor = step.BackColor;
			FontHeight = step.FontHeight;
			Border = step.Border;
			PrePainter();
			RePainter();
		}

		public virtual void InitHistory()
		{
			UnReDoPoint = -1;
			PrePainter();
			RePainter();
		}

		internal void Undo()
		{
			UnReDoPoint--;
			if (UnReDoPoint >= 0)
				AcceptHistoryStep(UnReDO[UnReDoPoint]);
			else
				InitHistory();
		}

		internal void Redo()
		{
			UnReDoPoint++;
			AcceptHistoryStep(UnReDO[UnReDoPoint]);
		}

		#endregion

		#region Serialization, cloning, lifetime

		public virtual RegionBase Clone()
		{
			RegionBase region = (RegionBase)MemberwiseClone();
			region.Init();
			return region;
		}

		public virtual void ToXml(XmlTextWriter writer, FileParsingContext parsingContext)
		{
		}

		public virtual void FromXml(XmlTextReader reader, FileParsingContext parsingContext)
		{
		}

		public virtual void Dispose()
		{
			dblclick.Dispose();
		}

		#endregion

		internal void SetOwner(Worksheet worksheet)
		{
			owner = worksheet;
			foreach (RegionBase region in Regions)
				region.SetOwner(worksheet);
		}
	}
}
