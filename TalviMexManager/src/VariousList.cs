using System;
using System.Windows.Forms;
using System.Drawing;

namespace TalviMex.Manager
{
	/// <summary>
	/// Control to display additional controls and struct.
	/// </summary>
	public class VariousList : System.Windows.Forms.Control
	{
		#region Constants and Fields

		/// <summary>Event that will be fired when element those currently selected will be changed.</summary>
		public event EventHandler SelectedIndexChanged;
		/// <summary>Event that will be fired when element will be double-clicked.</summary>
		public event EventHandler DoubleClickOccured;

		private Collection<VariousItem> elements;
		private int elementHeight;

		private Bitmap invBits;
		private Graphics invGraph;

		private VScrollBar vsb;

		/// <summary>Current selected element.</summary>
		private int currentSelectedIndex;

		/// <summary>Indicates that user pressed mouse button down.</summary>
        private bool isMouseDown;

		private int lastVSBVal;

		/// <summary>Indicates whether Invalidate method should be skipped.</summary>
		private bool skipInvalidate;
        
        /// <summary>Indicates scroll pause for double clicking</summary>
        private Timer dblClickTimer;
        
		#endregion Constants and Fields

		#region Constructor

		/// <summary>
		/// Create new instance of VariousList.
		/// </summary>
		public VariousList()
		{
			isMouseDown = false;

			elementHeight = GlobalParams.ScreenFactorAccept(20);

			lastVSBVal = 0;
			skipInvalidate = false;

			vsb = new VScrollBar();
			vsb.TabStop = false;
			vsb.SmallChange = 1;
			vsb.Minimum = 0;
			vsb.Value = 0;

			vsb.ValueChanged += vsb_ValueChanged;

            // Initialization of double clicking
            dblClickTimer = new Timer();
            dblClickTimer.Interval = 300;
            dblClickTimer.Enabled = false;
            dblClickTimer.Tick += dblClickTimer_Tick;

            Controls.Add(vsb);

			elements = new Collection<VariousItem>();
			elements.ItemsChanged += elements_ItemsChanged;
		}

		#endregion Constructor

		#region Properties

		/// <summary>Return Items collection.</summary>
		public Collection<VariousItem> Items
		{
			get
			{
				return elements;
			}
		}

		/// <summary>Gets or sets height of one item.</summary>
		public int ItemHeight
		{
			get
			{
				return elementHeight;
			}
			set
			{
				elementHeight = value;
			}
		}

		/// <summary>Gets or sets selected index.</summary>
		public int SelectedIndex
		{
			get
			{
				return currentSelectedIndex;
			}
			set
			{
				if (elements == null)
				{
					return;
				}

				for (int x = 0; x < elements.Count; x++)
				{
					elements[x].Selected = (x == value);
				}

				currentSelectedIndex = value;

				if ((currentSelectedIndex - vsb.Value) < 0 &&
					currentSelectedIndex != -1)
				{
					vsb.Value = currentSelectedIndex;
				}
				else if ((currentSelectedIndex - vsb.Value) * elementHeight >= Height)
				{
					vsb.Value = currentSelectedIndex - (Height / elementHeight) + 1;
				}

				Invalidate();

				if (SelectedIndexChanged != null)
				{
					SelectedIndexChanged(this, null);
				}
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Make selected element the first in the list.
		/// </summary>
		/// <param name="index">Index of element to make first.</param>
		public void MakeFirst(int index)
		{
			if (index > -1 && index < elements.Count)
			{
				// Selects maximum index
				if (index <= (vsb.Maximum - Size.Height / ItemHeight))
				{
					vsb.Value = index;
				}
				else
				{
					vsb.Value = System.Math.Max(vsb.Minimum, vsb.Maximum - Size.Height / ItemHeight + 1);
				}
			}
		}

		/// <summary>
		/// Return value of the scroll bar.
		/// </summary>
		public int GetCurrentScrollBarValue()
		{
			return vsb.Value;
		}

		/// <summary>
		/// Redraw control if needed.
		/// </summary>
		private void vsb_ValueChanged(object sender, EventArgs e)
		{
			if (lastVSBVal != vsb.Value)
			{
				Invalidate();
				lastVSBVal = vsb.Value;
			}
		}

		/// <summary>
		/// Retrieve index of element on specified Y coord.
		/// </summary>
		private int getMouseIndex(int yCoord)
		{
			int ind = vsb.Value;
			int len = elementHeight;

			while (ind < elements.Count)
			{
				if (ind != 0 && yCoord < 0)
				{
					return ind - 1;
				}

				if (yCoord < len)
				{
					return ind;
				}

				ind++;
				len += elementHeight;
			}

			return SelectedIndex;
		}
        
        /// <summary>
        /// Ends the waiting period for a double click.
        /// </summary>
        private void dblClickTimer_Tick(object sender, EventArgs e)
        {
            dblClickTimer.Enabled = false;
        }
        
		/// <summary>
		/// Mouse down event handler. Shifting selected index.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused)
			{
				Focus();
			}

			isMouseDown = true;

			int index = getMouseIndex(e.Y);
            
            if( index == SelectedIndex && dblClickTimer.Enabled && DoubleClickOccured != null )
            {
                DoubleClickOccured(this, null);
                return;
            }
			
			SelectedIndex = index;

            dblClickTimer.Enabled = true;
            
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Mouse move event handler. Shifting selected index according to elements underneath the pointer.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (isMouseDown)
			{
				SelectedIndex = getMouseIndex(e.Y);
			}

			base.OnMouseMove(e);
		}

		/// <summary>
		/// Mouse up event handler. Stops shifting of selected index.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			isMouseDown = false;

			base.OnMouseUp(e);
		}
        
		/// <summary>Sends virtual key to VariousList.</summary>
		public void SendKey(KeyEventArgs e)
		{
			OnKeyDown(e);
		}
        
		/// <summary>Handles key press</summary>
        protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (e.KeyCode == Keys.Up)
			{
				if (currentSelectedIndex == -1)
				{
					SelectedIndex = lastVSBVal;
				}
				else if ((currentSelectedIndex - 1) >= 0)
				{
					int ind = currentSelectedIndex - 1;
					if ((ind - vsb.Value) * elementHeight >= Height)
					{
						vsb.Value = ind - (Height / elementHeight) + 1;
					}
					else if ((ind - vsb.Value) * elementHeight < 0)
					{
						vsb.Value = ind;
					}

					SelectedIndex = ind;
				}
			}

			if (e.KeyCode == Keys.Down)
			{
				if (currentSelectedIndex == -1)
				{
					SelectedIndex = lastVSBVal;
				}
				else if ((currentSelectedIndex + 1) < elements.Count)
				{
					int ind = currentSelectedIndex + 1;

					if (((ind - vsb.Value) * elementHeight) < 0)
					{
						vsb.Value = ind;
					}
					else if (((ind - vsb.Value) * elementHeight) >= Height)
					{
						vsb.Value = ind - (Height / elementHeight) + 1;
					}

					SelectedIndex = ind;
				}
			}
		}

		/// <summary>
		/// Disallow default painting.
		/// </summary>
		public void StopInvalidate()
		{
			skipInvalidate = true;
		}

		/// <summary>
		/// Force updating of List and restore invalidating.
		/// </summary>
		public void StartInvalidate()
		{
			skipInvalidate = false;
			Invalidate();
		}

		/// <summary>
		/// Reset List.
		/// </summary>
		private void elements_ItemsChanged(object sender, EventArgs e)
		{
			vsb.SuspendLayout();

			vsb.Minimum = 0;
			vsb.Maximum = (elements.Count == 0) ? elements.Count : elements.Count - 1;
			vsb.Value = 0;

			vsb.ResumeLayout();

			currentSelectedIndex = 0;
		}
        
		/// <summary>
		/// Handles resizing of the control
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			Size = new Size(Width, (Height / elementHeight) * elementHeight);

			vsb.Size = new Size(GlobalParams.ScrollBarWidth, Height - 2);
			vsb.Location = new Point(Width - vsb.Width - 1, 1);
			vsb.LargeChange = Height / elementHeight;

			if ((currentSelectedIndex - vsb.Value) * elementHeight >= Height)
			{
				vsb.Value = currentSelectedIndex - (Height / elementHeight) + 1;
			}

			if (vsb.LargeChange + vsb.Value - 1 > vsb.Maximum)
			{
				vsb.Value -= (vsb.LargeChange + vsb.Value - 1) - vsb.Maximum;
			}

			Invalidate();
			base.OnResize(e);
		}

		/// <summary>
		/// Handles lost of focus
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			Invalidate();
			base.OnLostFocus(e);
		}

		/// <summary>
		/// Handles gaining of focus
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			Invalidate();
			base.OnGotFocus(e);
		}

		/// <summary>
		/// Handles painting of the background
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			return;
		}

		/// <summary>
		/// Handles painting of the control
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (skipInvalidate)
			{
				return;
			}

            vsb.Visible = vsb.LargeChange <= vsb.Maximum;

			if (e.Graphics == null || e.ClipRectangle.Width == 0 || e.ClipRectangle.Height == 0)
			{
				return;
			}

			e = new PaintEventArgs(e.Graphics, new Rectangle(0, 0, Width - (vsb.Visible ? vsb.Width : 0), Height));

			if (invBits == null || invBits.Width != e.ClipRectangle.Width ||
				invBits.Height != e.ClipRectangle.Height)
			{
				if (invGraph != null) { invGraph.Dispose(); }
				if (invBits != null) { invBits.Dispose(); }
				invBits = new Bitmap(e.ClipRectangle.Width, e.ClipRectangle.Height);
				invGraph = Graphics.FromImage(invBits);
			}

			invGraph.Clear(Color.White);

			try
			{

				int ind = vsb.Value;
				int len = 0;

				while (ind < elements.Count)
				{
					if (len > Height)
					{
						break;
					}
					elements[ind].Focused = Focused;
					elements[ind].OnPaint(new PaintEventArgs(invGraph, new Rectangle(0, len, e.ClipRectangle.Width, elementHeight)));

					ind++;
					len += elementHeight;
				}

			}
			catch
			{
			}

			e.Graphics.DrawImage(invBits, 0, 0);
			e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, Width - 1, Height - 1);
		}

		#endregion Methods
	}
}
