/*
 * Draws function plots either as 3D vertex grids with axes and tick dots, or as 2D polylines over
 * a labelled grid, using WinForms paint and mouse event arguments. Mouse drags become small
 * Rotate, Scale or Transpose calls on the stored vertices, axis points and origin. After each such
 * call OnMouseMove calls Refresh, which runs Perspective on every vertex, and OnPaint then draws
 * from the rx and ry values the vertices hold. Grid painting reads underscore backup fields that
 * Actualize copies from the live fields. A 2D drag that ends away from its start point raises
 * CalculateThePlot so new data can be computed. Overloads taking v2ds or v3ds apply the same
 * transform to many vertex sets at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalviMex.Math;
using TalviMex.Manager;
namespace TalviMex.Control
{
	/// <summary>
	/// Vertices are transformed in place, so every Rotate, Scale and Transpose builds on the
	/// coordinates left by the previous call; the live view parameters hold running totals of those
	/// calls.
	/// </summary>
	public class Renderer : RegionEvaluable
	{
        /// <summary>
        /// Raised from OnMouseUp after a 2D drag that ended away from its press point, with
        /// CalculateType.Calculate, null and true as arguments.
        /// </summary>
        public event EvaluateActionEventHandler CalculateThePlot;

        /// <summary>
        /// Selects the branch that OnPaint, Scale, Transpose and Refresh take; Rotate does not
        /// check it and always works on the 3D data.
        /// </summary>
        public PlotType PType;//Do we wanna plot 3d graphics or 2d.
        /// <summary>
        /// Lines joins neighbouring vertices and Points draws each vertex as a small dot; with any
        /// other value OnPaint draws no data.
        /// </summary>
        public RenderType RType;/*Renderer may plot lines or points */
        /// <summary>
        /// OnMouseMove reads this on every drag step; in 2D the Rotate value behaves like Scroll.
        /// </summary>
        public MouseEventType METype;/*rotate, scale or scroll*/
        /// <summary>
        /// Pixel spacing that CountIncc and GridPainting3D aim their ticks at; Init sets it to 30.
        /// </summary>
        private int gridSize;
        /// <summary>
        /// Scratch value shared by CountIncc and GridPainting3D; each writes it before reading it.
        /// </summary>
        private long lim;
        /// <summary>
        /// One entry per surface, each a rows-by-columns grid; null entries are skipped everywhere,
        /// and in Lines mode they leave a hole in the mesh.
        /// </summary>
        internal Vertex3D[][,] v3d;//all vertices with their coordinates
        /// <summary>
        /// One entry per curve, each an ordered point list; Vertex2DText entries are drawn as
        /// markers or labels.
        /// </summary>
        internal Vertex2D[][] v2d;//used in 2d graphics
        /// <summary>
        /// Projection center passed to Perspective in Refresh; GridPainting3D adds the backup
        /// copies _cnx and _cny in its own projection.
        /// </summary>
        public int cnx;
        public int cny;
        /// <summary>
        /// Also the clipping limit for the 3D data: OnPaint skips vertices with Z at or below
        /// -dist, where the divisor Z / dist + 1 used in GridPainting3D would be zero or negative.
        /// </summary>
        public int dist; /* z axis; */
        /// <summary>
        /// Running totals, in degrees, of all Rotate calls; the vertices already hold the rotated
        /// coordinates, so these totals are not applied again here.
        /// </summary>
        public int rotate_x;
        public int rotate_y;
        public int rotate_z;
        /// <summary>
        /// Running totals of the shifts passed to Transpose.
        /// </summary>
        public int transpose_x;
        public int transpose_y;
        public int transpose_z;
        /// <summary>
        /// Running products of all Scale factors, starting at 1.
        /// </summary>
        public double scale_x;
        public double scale_y;
        public double scale_z;
        /// <summary>
        /// Degrees-to-radians factor, set by Init; Rotate multiplies its whole-degree steps by it.
        /// </summary>
        public double rad;
        /// <summary>
        /// Endpoints of the drawn 3D axis lines, 100 units from the origin at start; Scale does not
        /// touch them, so the axis lines keep their length when zooming.
        /// </summary>
        internal Vertex3D axisX3D;
        internal Vertex3D axisY3D;
        internal Vertex3D axisZ3D;
        /// <summary>
        /// Start as (limits_x, 0, 0), (0, limits_y, 0) and (0, 0, limits_z); GridPainting3D places
        /// tick dots along their projected directions, and Scale stretches them together with the
        /// data.
        /// </summary>
        internal Vertex3D ortX3D;
        internal Vertex3D ortY3D;
        internal Vertex3D ortZ3D;
        /// <summary>
        /// 3D origin: Rotate and Scale use it as their pivot, and Transpose moves it along with the
        /// data.
        /// </summary>
        internal Vertex3D StartPoint3D;
        internal Vertex2D axisX2D; //axis in 2d grafics
        internal Vertex2D axisY2D;
        /// <summary>
        /// Scale pivots 2D vertices on this point, and the grid lines and axis lines are placed
        /// from its rx and ry.
        /// </summary>
        internal Vertex2D StartPoint2D; //(0,0) on screen in 2d greaphics
        /// <summary>
        /// Multiplied by each Scale factor; CountIncc derives the tick step from these values, so
        /// the grid adapts to the zoom.
        /// </summary>
        public double limits_x;
        public double limits_y;
        public double limits_z;
        Pen pen_axis;//Pen and want to paint axes.
        Brush brush_axis;//standard brush
        Brush brush_canvas;//brush of graphical canvas
        Font font;
        /// <summary>
        /// Light gray grid lines, gray tick labels and an 8-point font used by the scale painters.
        /// </summary>
        Pen pen_temp;
        Brush brush_temp;
        Font font_temp;
        /// <summary>
        /// Six colours cycled by curve index through GetPen and GetBrush.
        /// </summary>
        Pen[] graphs;
        Brush[] graphsB;
        /// <summary>
        /// True from OnMouseDown until OnMouseUp; OnMouseMove does nothing while it is false.
        /// </summary>
        public bool IsClicked;
        /*Value's below are kind of backups.*/
        public int _cnx;
        /// <summary>
        /// Grid and 3D axis painting read these copies, not the live fields, so numeric changes
        /// show there only after Actualize.
        /// </summary>
        public int _cny;
        public int _dist;
        public int _rotate_x;
        public int _rotate_y;
        public int _rotate_z;
        public int _transpose_x;
        public int _transpose_y;
        public int _transpose_z;
        public double _scale_x;
        public double _scale_y;
        public double _scale_z;
        internal Vertex3D _axisX3D;
        internal Vertex3D _axisY3D;
        internal Vertex3D _axisZ3D;
        internal Vertex3D _ortX3D;
        internal Vertex3D _ortY3D;
        internal Vertex3D _ortZ3D;
        internal Vertex3D _StartPoint3D;
        internal Vertex2D _axisX2D;
        internal Vertex2D _axisY2D;
        internal Vertex2D _StartPoint2D;
        public double _limits_x;
        public double _limits_y;
        public double _limits_z;

        /// <summary>
        /// Pointer position at the previous drag step; deltas are measured from it, so each step
        /// adds only the new motion.
        /// </summary>
        Point LastPosition;

        /// <summary>
        /// Press position; OnMouseUp compares it with the release point to tell a click from a
        /// drag.
        /// </summary>
        Point mouseInitial;

        /// <summary>
        /// A new value changes tick spacing on the next paint, through CountIncc and
        /// GridPainting3D.
        /// </summary>
        public int GridSize
        {
            get
            {
                return gridSize;
            }
            set
            {
                gridSize = value;
            }
        }

        Color color_axis;
        /// <summary>
        /// Setting the colour also rebuilds the axis brush and pen, which are used for axes, 3D
        /// tick dots and default marker colours.
        /// </summary>
        public Color Color_Axis 
        {
            get
            {
                return this.color_axis;
            }
            set
            {
                color_axis = value;
                brush_axis = new SolidBrush(color_axis);
                pen_axis = new Pen(color_axis);
            }
        }

        Color color_plot;
        public Color Color_Plot 
        {
            get
            {
                return color_plot;
            }
            set
            {
                color_plot = value;
            }
        }

        Color color_canvas;
        /// <summary>
        /// Also rebuilds brush_canvas, which OnPaint uses to fill the background.
        /// </summary>
        public Color Color_Canvas 
        {
            get
            {
                return color_canvas;
            }
            set
            {
                color_canvas = value;
                brush_canvas = new SolidBrush(color_canvas);
            }
        }

        bool drawGrid;
        /// <summary>
        /// In 3D, OnPaint draws tick dots with values; in 2D, it draws grid lines with numeric
        /// labels.
        /// </summary>
        public bool DrawGrid/*do we want to draw a net?*/
        {
            get
            {
                return drawGrid;
            }
            set
            {
                drawGrid = value;
            }
        }

        bool drawAxes;/*do we want to draw scale?*/
        /// <summary>
        /// OnPaint reads this to draw the axis lines and their letter labels.
        /// </summary>
        public bool DrawAxes
        {
            get
            {
                return drawAxes;
            }
            set
            {
                drawAxes = value;
            }
        }

        /// <summary>
        /// Starts in 2D line mode with rotate dragging, a 230 by 150 size, limits of 10 on each
        /// axis and 3D axes 100 units long; Init then builds the drawing objects and snapshots
        /// everything into the backups.
        /// </summary>
        public Renderer()//default constructor
        {
            scale_x = 1;
            scale_y = 1;
            scale_z = 1;
            cnx = 100;
            cny = 100;
            dist = 500;
            rotate_x = 0;
            rotate_y = 0;
            rotate_z = 0;
            transpose_x = 0;
            transpose_y = 0;
            transpose_z = 0;

            PType = PlotType.Plot2D;
            RType = RenderType.Lines;
            METype = MouseEventType.Rotate;

            axisX3D = new Vertex3D(100, 0, 0);
            axisY3D = new Vertex3D(0, 100, 0);
            axisZ3D = new Vertex3D(0, 0, 100);

            limits_x = 10;
            limits_y = 10;
            limits_z = 10;

            // Built after the limits are set, because they take their lengths from them.
            ortX3D = new Vertex3D(limits_x, 0, 0);
            ortY3D = new Vertex3D(0, limits_y, 0);
            ortZ3D = new Vertex3D(0, 0, limits_z);

            Size = new Size(230, 150);
            DrawGrid = true;
            DrawAxes = true;

            // Must come last: Init ends with Actualize, which copies the values set above into the
            // backups.
            Init();
        }

        /// <summary>
        /// Copies the view settings and builds new axis and ort vertices, so rotating the copy does
        /// not move the original's axes. The vertex arrays are not copied and stay null, and Init
        /// resets colours, grid size and origin points to their defaults.
        /// </summary>
        public Renderer(Renderer value)
            : base(value)
        {
            scale_x = value.scale_x;
            scale_y = value.scale_y;
            scale_z = value.scale_z;
            cnx = value.cnx;
            cny = value.cny;
            dist = value.dist;
            rotate_x = value.rotate_x;
            rotate_y = value.rotate_y;
            rotate_z = value.rotate_z;
            transpose_x = value.transpose_x;
            transpose_y = value.transpose_y;
            transpose_z = value.transpose_z;
            PType = value.PType;
            RType = value.RType;
            METype = value.METype;
            axisX3D = new Vertex3D(value.axisX3D.X, value.axisX3D.Y, value.axisX3D.Z);
            axisY3D = new Vertex3D(value.axisY3D.X, value.axisY3D.Y, value.axisY3D.Z);
            axisZ3D = new Vertex3D(value.axisZ3D.X, value.axisZ3D.Y, value.axisZ3D.Z);
            limits_x = value.limits_x;
            limits_y = value.limits_y;
            limits_z = value.limits_z;
            ortX3D = new Vertex3D(value.ortX3D.X, value.ortX3D.Y, value.ortX3D.Z);
            ortY3D = new Vertex3D(value.ortY3D.X, value.ortY3D.Y, value.ortY3D.Z);
            ortZ3D = new Vertex3D(value.ortZ3D.X, value.ortZ3D.Y, value.ortZ3D.Z);
            DrawGrid = value.DrawGrid;
            DrawAxes = value.DrawAxes;

            Init();
        }

        /*Initializes the structure*/
        void Init()
        {
            // Shared setup for both constructors: six curve colours, default axis and canvas
            // colours, fonts, origin points, the degree factor and the grid size, then a backup
            // snapshot.
            graphs = new Pen[] { new Pen(Color.Blue), new Pen(Color.Red), new Pen(Color.Green),
                                 new Pen(Color.Violet), new Pen(Color.SandyBrown), new Pen(Color.Brown) };
            graphsB = new Brush[] { new SolidBrush(Color.Blue), new SolidBrush(Color.Red), new SolidBrush(Color.Green),
                                    new SolidBrush(Color.Violet), new SolidBrush(Color.SandyBrown), new SolidBrush(Color.Brown) };
            // Assigned through the properties so that the setters build pen_axis, brush_axis and
            // brush_canvas.
            Color_Axis = Color.Black;
            Color_Plot = Color.Black;
            Color_Canvas = Color.White;
            brush_canvas = new SolidBrush(color_canvas);

            // Only the name of Font is reused, at 10 points; DrawVertex2DText sizes its markers by
            // this font's size divided by 10.
            font = new Font(Font.Name, 10, FontStyle.Regular);

            rad = (System.Math.PI / 180.0);
            StartPoint2D = new Vertex2D(0, 0);
            axisX2D = new Vertex2D(0, 0);
            axisY2D = new Vertex2D(0, 0);
            StartPoint3D = new Vertex3D(0, 0, 0);
            LastPosition = new Point();
            mouseInitial = new Point();
            gridSize = 30;
            pen_temp = new Pen(Color.LightGray);
            brush_temp = new SolidBrush(Color.Gray);
            font_temp = new Font(Font.Name, 8, FontStyle.Regular);
            // Gives the backups the same values as the live fields before any drag has happened.
            Actualize();
        }

        /*Actualizes backups*/
        public void Actualize()
        {
            // Called at the end of Init and after each 2D zoom step. The numeric copies stay fixed
            // until the next call. The vertex copies are references to the same objects, so later
            // Rotate and Transpose calls on the live vertices show through them.
            _cnx = cnx;
            _cny = cny;
            _dist = dist;
            _rotate_x = rotate_x;
            _rotate_y = rotate_y;
            _rotate_z = rotate_z;
            _transpose_x = transpose_x;
            _transpose_y = transpose_y;
            _transpose_z = transpose_z;
            _scale_x = scale_x;
            _scale_y = scale_y;
            _scale_z = scale_z;
            _axisX3D = axisX3D;
            _axisY3D = axisY3D;
            _axisZ3D = axisZ3D;
            _ortX3D = ortX3D;
            _ortY3D = ortY3D;
            _ortZ3D = ortZ3D;
            _StartPoint3D = StartPoint3D;
            _axisX2D = axisX2D;
            _axisY2D = axisY2D;
            _StartPoint2D = StartPoint2D;
            _limits_x = limits_x;
            _limits_y = limits_y;
            _limits_z = limits_z;
        }

        /// <summary>
        /// Picks the step, in plot units, between grid ticks so that step * limits pixels lands
        /// near gridSize. Any result above 1 is rounded up to a power of two. lim is left at limits
        /// times the first estimate, before the later adjustments.
        /// </summary>
        double CountIncc(double limits)
        {
            // Convert.ToInt64 rounds to the nearest whole number, ties to even: with gridSize 30
            // and limits 10 this gives 3.
            double _incc = Convert.ToInt64(gridSize / limits);
            if (_incc < 1)
            {
                double _inc;
                // Halves the step until gridSize / limits / _inc rounds to at least 1. For limits
                // 100: at 1 the ratio 0.3 rounds to 0, at 0.5 the ratio 0.6 rounds to 1, so the
                // step is 0.5 and ticks lie 50 pixels apart.
                for (_inc = 1; Convert.ToInt64(gridSize / limits / _inc) < 1; _inc /= 2);
                _incc = _inc;
            }
            // lim is a long, so gridSize / lim below is integer division; the multiplier applies
            // only when lim is at most half of gridSize.
            lim = (long)(limits * _incc);
            if (gridSize / lim > 1)
                _incc *= gridSize / lim;
            if (_incc > 1)
            {
                double _inc;
                // Rounds up to the next power of two: the default 3 becomes 4, which with limits
                // 10 puts ticks 40 pixels apart.
                for (_inc = 1; _inc < _incc; _inc *= 2);
                _incc = _inc;
            }
            return _incc;
        }

        /// <summary>
        /// Only even indices get a label on the horizontal scale, including 0 and negatives such as
        /// -2.
        /// </summary>
        private bool IsPaintNumberOfScale(long ind)
        {
            return (ind % 2) == 0;
        }

        /*painting oX*/
        void PaintHorizontalScale(PaintEventArgs e)
        {
            // Draws vertical grid lines at multiples of step * _limits_y pixels from the origin's
            // rx, labelled with i * step along the bottom edge.
            double step = CountIncc(this._limits_y);
            // begin and end are the tick indices at the left and right edges; the long casts
            // truncate toward zero. With width 230, rx 100 and 40-pixel spacing, end is 3 and
            // begin is -2, giving lines at x = 20 through 220.
            long end = (long)((Size.Width - _StartPoint2D.rx) / (step * this._limits_y));
            long begin = (long)(-this._StartPoint2D.rx / (step * this._limits_y));
            // The height of one digit sets how far above the bottom edge the labels sit.
            long size = (long)e.Graphics.MeasureString("8", font_temp).Height;
            for (long i = begin; i <= end; ++i)
            {
                int x = (int)(i * step * this._limits_y) + this._StartPoint2D.rx;
                CustomLineDrawing(e, pen_temp, x, 0, x, Size.Height);
                if (IsPaintNumberOfScale(i))
                {
                    double value = i * step;
                    // Text positions add the clip rectangle's origin, as every direct Graphics
                    // call in this class does.
                    e.Graphics.DrawString(value.ToString(), font_temp, brush_temp, e.ClipRectangle.X + x,
                                          e.ClipRectangle.Y + Size.Height - size);
                }
            }
        }

        /*painting oY*/
        void PaintVerticalScale(PaintEventArgs e)
        {
            // Same pass turned sideways: horizontal lines spaced step * _limits_x pixels from the
            // origin's ry, each labelled at the left edge.
            double step = CountIncc(this._limits_x);
            long end = (long)((Size.Height - this._StartPoint2D.ry) / (step * this._limits_x));
            long begin = (long)(-this._StartPoint2D.ry / (step * this._limits_x));
            for (long i = begin; i <= end; ++i)
            {
                int y = (int)(i * step * this._limits_x) + this._StartPoint2D.ry;
                CustomLineDrawing(e, pen_temp, 0, y, Size.Width, y);
                // Negated because screen y grows downward: the line at i = -1, above the origin,
                // is labelled +step.
                double value = -i * step;
                e.Graphics.DrawString(value.ToString(), font_temp, brush_temp, e.ClipRectangle.X,
                                      e.ClipRectangle.Y + y);
            }
        }

        /// <summary>
        /// Horizontal scale first, then vertical; each overwrites lim through CountIncc.
        /// </summary>
        void GridPainting2D(PaintEventArgs e)
        {
            PaintHorizontalScale(e);
            PaintVerticalScale(e);
        }

        /*Painting net*/
        void GridPainting3D(PaintEventArgs e)
        {
            // Marks ticks on all three axes with 2-pixel dots and their values. inc is gridSize /
            // _limits_x rounded, 3 by default. lim is the matching distance in 3D units, 30 by
            // default. A zero lim is replaced by the control height so the loop below can advance.
            double inc = Convert.ToInt32(gridSize / _limits_x);
            lim = (int)(_limits_x * inc);
            if (lim == 0) lim = this.Size.Height;

            // Per-axis divisors from each ort vector's Z and the backup _dist: Z 0 gives 1, and Z
            // 500 with dist 500 gives 2, halving that axis's on-screen offsets.
            double _x = (_ortX3D.Z / _dist) + 1;
            double _y = (_ortY3D.Z / _dist) + 1;
            double _z = (_ortZ3D.Z / _dist) + 1;

            // Projected x and y of each ort vector's end, computed as _cnx + X / divisor and _cny
            // - Y / divisor, minus the origin's rx and ry; a tick with value v is drawn at the
            // origin plus offset * v.
            double _ox = -_StartPoint3D.rx + _ortX3D.X / _x + _cnx;
            double _oy = -_StartPoint3D.rx + _ortY3D.X / _y + _cnx;
            double _oz = -_StartPoint3D.rx + _ortZ3D.X / _z + _cnx;
            double _px = -_StartPoint3D.ry - _ortX3D.Y / _x + _cny;
            double _py = -_StartPoint3D.ry - _ortY3D.Y / _y + _cny;
            double _pz = -_StartPoint3D.ry - _ortZ3D.Y / _z + _cny;

            // Length of the X axis line in 3D units; it bounds the ticks on all three axes.
            long length = (int)System.Math.Sqrt((_axisX3D.X - _StartPoint3D.X) * (_axisX3D.X - _StartPoint3D.X) + (_axisX3D.Y - _StartPoint3D.Y) * (_axisX3D.Y - _StartPoint3D.Y) + (_axisX3D.Z - _StartPoint3D.Z) * (_axisX3D.Z - _StartPoint3D.Z));

            // With the defaults, length 100 and lim 30 give iter1 = 30, 60 and 90, so ticks show
            // the values 3, 6 and 9.
            for (long iter1 = lim; iter1 <= length; iter1 += lim)
            {
                // iter1 / lim counts ticks, and multiplying by inc gives the plot value for the
                // dot and its label.
                double cur_iter_pos = (double)iter1 * inc / lim;
                e.Graphics.FillEllipse(brush_axis, e.ClipRectangle.X + Convert.ToInt32(_ox * cur_iter_pos + _StartPoint3D.rx), e.ClipRectangle.Y + Convert.ToInt32(_px * cur_iter_pos + _StartPoint3D.ry), 2, 2);
                e.Graphics.DrawString(cur_iter_pos.ToString(), font_temp, brush_temp, e.ClipRectangle.X + Convert.ToInt32(_ox * cur_iter_pos + _StartPoint3D.rx), e.ClipRectangle.Y + Convert.ToInt32(_px * cur_iter_pos + _StartPoint3D.ry));

                e.Graphics.FillEllipse(brush_axis, e.ClipRectangle.X + Convert.ToInt32(_oy * cur_iter_pos + _StartPoint3D.rx), e.ClipRectangle.Y + Convert.ToInt32(_py * cur_iter_pos + _StartPoint3D.ry), 2, 2);
                e.Graphics.DrawString(cur_iter_pos.ToString(), font_temp, brush_temp, e.ClipRectangle.X + Convert.ToInt32(_oy * cur_iter_pos + _StartPoint3D.rx), e.ClipRectangle.Y + Convert.ToInt32(_py * cur_iter_pos + _StartPoint3D.ry));

                e.Graphics.FillEllipse(brush_axis, e.ClipRectangle.X + Convert.ToInt32(_oz * cur_iter_pos + _StartPoint3D.rx), e.ClipRectangle.Y + Convert.ToInt32(_pz * cur_iter_pos + _StartPoint3D.ry), 2, 2);
                e.Graphics.DrawString(cur_iter_pos.ToString(), font_temp, brush_temp, e.ClipRectangle.X + Convert.ToInt32(_oz * cur_iter_pos + _StartPoint3D.rx), e.ClipRectangle.Y + Convert.ToInt32(_pz * cur_iter_pos + _StartPoint3D.ry));
            }
        }

        /// <summary>
        /// The curve index modulo six picks the colour, so curve 7 is drawn red like curve 1.
        /// </summary>
        Pen GetPen(int n)
        {
            return graphs[n % 6];
        }

        /// <summary>
        /// Same cycle as GetPen, so the dots and lines of one curve share a colour.
        /// </summary>
        Brush GetBrush(int n)
        {
            return graphsB[n % 6];
        }

        /// <summary>
        /// Fills the canvas, then draws axes, tick dots and surfaces in 3D, or grid, axes and
        /// curves in 2D. Data positions are the rx and ry the vertices currently hold, as left by
        /// the last Refresh.
        /// </summary>
        public override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);

            // The background covers Size, measured from the clip origin.
            e.Graphics.FillRectangle(brush_canvas, new Rectangle(e.ClipRectangle.X, e.ClipRectangle.Y,
                                                                 Size.Width, Size.Height));
            if (PType == PlotType.Plot3D)
            {
                if (DrawAxes)
                {
                    // Each axis runs from the origin to its endpoint and is labelled at its tip;
                    // the origin gets a "0".
                    CustomLineDrawing(e, pen_axis, _StartPoint3D.rx, _StartPoint3D.ry, _axisX3D.rx, _axisX3D.ry);
                    e.Graphics.DrawString("x", font, brush_axis, e.ClipRectangle.X + _axisX3D.rx, e.ClipRectangle.Y + _axisX3D.ry);

                    CustomLineDrawing(e, pen_axis, _StartPoint3D.rx, _StartPoint3D.ry, _axisY3D.rx, _axisY3D.ry);
                    e.Graphics.DrawString("y", font, brush_axis, e.ClipRectangle.X + _axisY3D.rx, e.ClipRectangle.Y + _axisY3D.ry);

                    CustomLineDrawing(e, pen_axis, _StartPoint3D.rx, _StartPoint3D.ry, _axisZ3D.rx, _axisZ3D.ry);
                    e.Graphics.DrawString("z", font, brush_axis, e.ClipRectangle.X + _axisZ3D.rx, e.ClipRectangle.Y + _axisZ3D.ry);

                    e.Graphics.DrawString("0", font, brush_axis, e.ClipRectangle.X + _StartPoint3D.rx, e.ClipRectangle.Y + _StartPoint3D.ry);
                }

                if (DrawGrid)
                {
                    GridPainting3D(e);
                }

                if (v3d != null)
                {
                    if (RType == RenderType.Lines)
                    {
                        // Surfaces are drawn from the last to the first, so lower indices paint
                        // over higher ones.
                        for (int sum = v3d.Length - 1; sum >= 0; --sum)
                        {
                            if (v3d[sum] != null)
                            {
                                for (int iter1 = v3d[sum].GetLength(0) - 1; iter1 >= 0; --iter1)
                                    for (int iter2 = v3d[sum].GetLength(1) - 1; iter2 >= 0; --iter2)
                                        if (v3d[sum][iter1, iter2] != null && v3d[sum][iter1, iter2].Z > -dist)
                                        {
                                            // Each node connects to the next node in its column
                                            // and in its row, so each edge is drawn once; an edge
                                            // needs both ends non-null and with Z above -dist.
                                            if (iter1 + 1 < v3d[sum].GetLength(0) && v3d[sum][iter1 + 1, iter2] != null && v3d[sum][iter1 + 1, iter2].Z > -dist)
                                                CustomLineDrawing(e, GetPen(sum), v3d[sum][iter1, iter2].rx, v3d[sum][iter1, iter2].ry, v3d[sum][iter1 + 1, iter2].rx, v3d[sum][iter1 + 1, iter2].ry);
                                            if (iter2 + 1 < v3d[sum].GetLength(1) && v3d[sum][iter1, iter2 + 1] != null && v3d[sum][iter1, iter2 + 1].Z > -dist)
                                                CustomLineDrawing(e, GetPen(sum), v3d[sum][iter1, iter2].rx, v3d[sum][iter1, iter2].ry, v3d[sum][iter1, iter2 + 1].rx, v3d[sum][iter1, iter2 + 1].ry);
                                        }
                            }
                        }
                    }
                    else if (RType == RenderType.Points)
                    {
                        for (int sum = v3d.Length - 1; sum >= 0; --sum)
                        {
                            if (v3d[sum] != null)
                            {
                                for (int iter1 = v3d[sum].GetLength(0) - 1; iter1 >= 0; --iter1)
                                    for (int iter2 = v3d[sum].GetLength(1) - 1; iter2 >= 0; --iter2)
                                        if (v3d[sum][iter1, iter2] != null && v3d[sum][iter1, iter2].Z > -dist)
                                        {
                                            // A 2 by 2 dot, shifted by -1 to centre it on the
                                            // vertex.
                                            e.Graphics.FillEllipse(GetBrush(sum), e.ClipRectangle.X + v3d[sum][iter1, iter2].rx - 1, e.ClipRectangle.Y + v3d[sum][iter1, iter2].ry - 1, 2, 2);
                                        }
                            }
                        }
                    }
                }
            }
            else if (PType == PlotType.Plot2D)
            {
                // Grid first, then axes over it, then curves over both.
                if (DrawGrid)
                {
                    GridPainting2D(e);
                }
                if (DrawAxes)
                {
                    // The x axis is a full-width line at the origin's ry and the y axis a
                    // full-height line at its rx; the x label sits 12 pixels from the right edge.
                    CustomLineDrawing(e, pen_axis, 0, _StartPoint2D.ry, Size.Width, _StartPoint2D.ry);
                    e.Graphics.DrawString("x", font, brush_axis, e.ClipRectangle.X + Size.Width - 12, e.ClipRectangle.Y + _StartPoint2D.ry);

                    CustomLineDrawing(e, pen_axis, _StartPoint2D.rx, 0, _StartPoint2D.rx, Size.Height);
                    e.Graphics.DrawString("y", font, brush_axis, e.ClipRectangle.X + _StartPoint2D.rx, e.ClipRectangle.Y);
                }

                if (v2d != null)
                {
                    if (RType == RenderType.Lines)
                    {
                        for (int sum = v2d.Length - 1; sum >= 0; --sum)
                        {
                            if (v2d[sum] != null)
                            {
                                // Starts at the second-to-last point because each point joins the
                                // next one. A null point breaks the line on both sides. A
                                // Vertex2DText is drawn as a marker and starts no segment, though
                                // the point before it still connects to it.
                                for (int iter2 = v2d[sum].Length - 2; iter2 >= 0; --iter2)
                                {
                                    if (v2d[sum][iter2] != null)
                                    {
                                        if (v2d[sum][iter2] is Vertex2DText)
                                        {
                                            DrawVertex2DText(e, (Vertex2DText)v2d[sum][iter2]);
                                        }
                                        else if (v2d[sum][iter2 + 1] != null)
                                        {
                                            CustomLineDrawing(e, GetPen(sum), v2d[sum][iter2].rx, v2d[sum][iter2].ry, v2d[sum][iter2 + 1].rx, v2d[sum][iter2 + 1].ry);
                                        }
                                    }
                                }
                                // The loop above never reaches the last index, so a marker stored
                                // there is drawn here.
                                if (v2d[sum][v2d[sum].Length - 1] != null && v2d[sum][v2d[sum].Length - 1] is Vertex2DText)
                                {
                                    DrawVertex2DText(e, (Vertex2DText)(v2d[sum][v2d[sum].Length - 1]));
                                }
                            }
                        }
                    }
                    else if (RType == RenderType.Points)
                    {
                        for (int sum = v2d.Length - 1; sum >= 0; --sum)
                        {
                            if (v2d[sum] != null)
                            {
                                // In Points mode every vertex gets a dot, and text vertices also
                                // get their marker or label.
                                for (int iter2 = v2d[sum].Length - 1; iter2 >= 0; --iter2)
                                {
                                    if (v2d[sum][iter2] != null)
                                    {
                                        e.Graphics.FillEllipse(GetBrush(sum), e.ClipRectangle.X + v2d[sum][iter2].rx - 1, e.ClipRectangle.Y + v2d[sum][iter2].ry - 1, 2, 2);
                                        if (v2d[sum][iter2] is Vertex2DText)
                                        {
                                            DrawVertex2DText(e, (Vertex2DText)v2d[sum][iter2]);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }


            }
        }

        /// <summary>
        /// Draws a marker or text label at a Vertex2DText's screen position. A font height of
        /// Single.MinValue and a colour of Color.Empty mean not set, and fall back to the
        /// renderer's font and axis colour.
        /// </summary>
        internal void DrawVertex2DText(PaintEventArgs e, Vertex2DText v)
        {
            Font _font;
            if (v.FontHeight != Single.MinValue)
            {
                _font = new System.Drawing.Font(this.font.Name, v.FontHeight, this.font.Style);
            }
            else
            {
                _font = font;
            }
            Brush _b;
            if (v.TextColor != System.Drawing.Color.Empty)
            {
                _b = new System.Drawing.SolidBrush(v.TextColor);
            }
            else
            {
                _b = brush_axis;
            }
            Pen _p;
            if (v.TextColor != System.Drawing.Color.Empty)
            {
                _p = new System.Drawing.Pen(v.TextColor);
            }
            else
            {
                _p = pen_axis;
            }

            // Marker size follows the font: the default 10-point font gives 1.0, so "o" is a
            // 6-pixel circle, while a 20-point font doubles it to 12.
            float _size = _font.Size / 10;
            // The texts "o", "x", "*", "." and "+" are drawn as shapes centred on the point; any
            // other text is written with its top-left corner at the point.
            switch (v.Text)
            {
                case "o":
                    e.Graphics.DrawEllipse(_p, e.ClipRectangle.X + v.rx - (int)(3.0f * _size), e.ClipRectangle.Y + v.ry - (int)(3.0f * _size), (int)(6.0f * _size), (int)(6.0f * _size));
                    break;
                case "x":
                    e.Graphics.DrawLine(_p, e.ClipRectangle.X + v.rx - (int)(3.0f * _size), e.ClipRectangle.Y + v.ry - (int)(3.0f * _size), e.ClipRectangle.X + v.rx + (int)(3.0f * _size), e.ClipRectangle.Y + v.ry + (int)(3.0f * _size));
                    e.Graphics.DrawLine(_p, e.ClipRectangle.X + v.rx - (int)(3.0f * _size), e.ClipRectangle.Y + v.ry + (int)(3.0f * _size), e.ClipRectangle.X + v.rx + (int)(3.0f * _size), e.ClipRectangle.Y + v.ry - (int)(3.0f * _size));
                    break;
                case "*":
                    // Five strokes joining the points of a star laid out in a box from -3 to 3,
                    // scaled by _size.
                    e.Graphics.DrawLine(_p, e.ClipRectangle.X + v.rx + (int)(0.0f * _size), e.ClipRectangle.Y + v.ry - (int)(3.0f * _size), e.ClipRectangle.X + v.rx + (int)(2.0f * _size), e.ClipRectangle.Y + v.ry + (int)(3.0f * _size));
                    e.Graphics.DrawLine(_p, e.ClipRectangle.X + v.rx + (int)(2.0f * _size), e.ClipRectangle.Y + v.ry + (int)(3.0f * _size), e.ClipRectangle.X + v.rx + (int)(-3.0f * _size), e.ClipRectangle.Y + v.ry + (int)(-1.0f * _size));
                    e.Graphics.DrawLine(_p, e.ClipRectangle.X + v.rx + (int)(-3.0f * _size), e.ClipRectangle.Y + v.ry + (int)(-1.0f * _size), e.ClipRectangle.X + v.rx + (int)(3.0f * _size), e.ClipRectangle.Y + v.ry + (int)(-1.0f * _size));
                    e.Graphics.DrawLine(_p, e.ClipRectangle.X + v.rx + (int)(3.0f * _size), e.ClipRectangle.Y + v.ry + (int)(-1.0f * _size), e.ClipRectangle.X + v.rx + (int)(-2.0f * _size), e.ClipRectangle.Y + v.ry + (int)(3.0f * _size));
                    e.Graphics.DrawLine(_p, e.ClipRectangle.X + v.rx + (int)(-2.0f * _size), e.ClipRectangle.Y + v.ry + (int)(3.0f * _size), e.ClipRectangle.X + v.rx + (int)(0.0f * _size), e.ClipRectangle.Y + v.ry + (int)(-3.0f * _size));
                    break;
                case ".":
                    e.Graphics.FillEllipse(_b, e.ClipRectangle.X + v.rx - (int)(2.0f * _size), e.ClipRectangle.Y + v.ry - (int)(2.0f * _size), (int)(4.0f * _size), (int)(4.0f * _size));
                    break;
                case "+":
                    e.Graphics.DrawLine(_p, e.ClipRectangle.X + v.rx - (int)(4.0f * _size), e.ClipRectangle.Y + v.ry, e.ClipRectangle.X + v.rx + (int)(4.0f * _size), e.ClipRectangle.Y + v.ry);
                    e.Graphics.DrawLine(_p, e.ClipRectangle.X + v.rx, e.ClipRectangle.Y + v.ry - (int)(4.0f * _size), e.ClipRectangle.X + v.rx, e.ClipRectangle.Y + v.ry + (int)(4.0f * _size));
                    break;
                default:
                    e.Graphics.DrawString(v.Text, _font, _b, e.ClipRectangle.X + v.rx, e.ClipRectangle.Y + v.ry);
                    break;
            }
        }

        /// <summary>
        /// Starts a drag; both the last and the initial position begin at the press point.
        /// </summary>
        public override void OnMouseDown(MouseEventArgs e)
        {
            IsClicked = true;
            LastPosition = new Point(e.X, e.Y);
            mouseInitial = new Point(e.X, e.Y);
        }

        /// <summary>
        /// Each step applies only the motion since the previous step, then stores the new position
        /// and calls Refresh to re-project the vertices.
        /// </summary>
        public override void OnMouseMove(MouseEventArgs e)
        {
            if (IsClicked)
            {
                if (PType == PlotType.Plot3D)
                {
                    if (METype == MouseEventType.Rotate)
                    {
                        // One pixel is one degree: vertical motion feeds the first Rotate angle,
                        // horizontal motion the second.
                        Rotate(LastPosition.Y - e.Y, LastPosition.X - e.X, 0);
                    }
                    else if (METype == MouseEventType.Scale || e.Button == MouseButtons.Right)
                    {
                        // Reached in Scale mode, or with the right button when the mode is not
                        // Rotate, which is tested first. Any step that is not upward, including a
                        // purely sideways one, zooms out by 0.9.
                        if (LastPosition.Y - e.Y > 0)
                            Scale(1.1, 1.1, 1.1);
                        else
                            Scale(0.9, 0.9, 0.9);
                    }
                    else if (METype == MouseEventType.Scroll)
                    {
                        // The sign flip makes x equal to e.X minus the last X, the pointer's own
                        // movement; y is the last Y minus e.Y, which is positive for upward
                        // motion.
                        Transpose(-(LastPosition.X - e.X), LastPosition.Y - e.Y, 0);
                    }
                }
                else if (PType == PlotType.Plot2D)
                {
                    // 2D has no rotation, so Rotate mode scrolls too.
                    if (METype == MouseEventType.Scroll || METype == MouseEventType.Rotate)
                    {
                        Transpose(-(LastPosition.X - e.X), LastPosition.Y - e.Y, 0);
                    }
                    else if (METype == MouseEventType.Scale)
                    {
                        if (LastPosition.Y - e.Y > 0)
                            Scale(1.1, 1.1, 0);
                        else
                            Scale(0.9, 0.9, 0);
                        // Copies the new limits into the backups so the grid scales repaint for
                        // this zoom. The scroll branch needs no such call, because the origin
                        // backup refers to the same vertex that Transpose moves.
                        Actualize();
                    }
                }
                // Must follow the transform so that the next step measures from here.
                LastPosition = new Point(e.X, e.Y);
                Refresh();
            }
        }

        /// <summary>
        /// Same dispatch as the public handler, but each transform goes to every vertex set in v2ds
        /// or v3ds instead of this renderer's own arrays. The outer arrays must be non-null for the
        /// branch taken, since only their entries are null-checked. Refresh still re-projects only
        /// v3d and v2d.
        /// </summary>
        internal void OnMouseMove(MouseEventArgs e, Vertex2D[][][] v2ds, Vertex3D[][][,] v3ds)
        {
            if (IsClicked)
            {
                if (PType == PlotType.Plot3D)
                {
                    if (METype == MouseEventType.Rotate)
                    {
                        Rotate(LastPosition.Y - e.Y, LastPosition.X - e.X, 0, v3ds);
                    }
                    else if (METype == MouseEventType.Scale || e.Button == MouseButtons.Right)
                    {
                        if (LastPosition.Y - e.Y > 0)
                            Scale(1.1, 1.1, 1.1, v2ds, v3ds);
                        else
                            Scale(0.9, 0.9, 0.9, v2ds, v3ds);
                    }
                    else if (METype == MouseEventType.Scroll)
                    {
                        Transpose(-(LastPosition.X - e.X), LastPosition.Y - e.Y, 0, v2ds, v3ds);
                    }
                }
                else if (PType == PlotType.Plot2D)
                {
                    if (METype == MouseEventType.Scroll || METype == MouseEventType.Rotate)
                    {
                        Transpose(-(LastPosition.X - e.X), LastPosition.Y - e.Y, 0, v2ds, v3ds);
                    }
                    else if (METype == MouseEventType.Scale)
                    {
                        if (LastPosition.Y - e.Y > 0)
                            Scale(1.1, 1.1, 0, v2ds, v3ds);
                        else
                            Scale(0.9, 0.9, 0, v2ds, v3ds);
                        Actualize();
                    }
                }
                LastPosition = new Point(e.X, e.Y);
                Refresh();
            }
        }

        /// <summary>
        /// Only a 2D drag that ended away from its press point asks for a recalculation; a click in
        /// place, or any 3D release, just ends the drag.
        /// </summary>
        public override void OnMouseUp(MouseEventArgs e)
        {
            if (IsClicked && PType == PlotType.Plot2D)
            {
                if (mouseInitial.X != e.X || mouseInitial.Y != e.Y)
                    CalculateThePlot(CalculateType.Calculate, null, true);
            }
            IsClicked = false;
        }

        /*" rotations */
        public void Rotate(int _a, int _b, int _c)
        {
            // Angles are in degrees and are added to the running totals. Sine and cosine are
            // computed once per call and passed to each vertex's Rotate, with StartPoint3D as the
            // pivot. Axis and ort vertices turn with the data, but StartPoint3D itself is not
            // moved.
            rotate_x += _a;
            rotate_y += _b;
            rotate_z += _c;
            double rad_a = _a * rad;
            double sin_a = System.Math.Sin(rad_a);
            double cos_a = System.Math.Cos(rad_a);
            double rad_b = _b * rad;
            double sin_b = System.Math.Sin(rad_b);
            double cos_b = System.Math.Cos(rad_b);
            double rad_c = _c * rad;
            double sin_c = System.Math.Sin(rad_c);
            double cos_c = System.Math.Cos(rad_c);
            if (v3d != null)
            {
                for (int iter1 = v3d.Length - 1; iter1 >= 0; --iter1)
                {
                    if (v3d[iter1] != null)
                    {
                        for (int iter2 = v3d[iter1].GetLength(0) - 1; iter2 >= 0; --iter2)
                        {
                            for (int iter3 = v3d[iter1].GetLength(1) - 1; iter3 >= 0; --iter3)
                            {
                                if (v3d[iter1][iter2, iter3] != null)
                                {
                                    v3d[iter1][iter2, iter3].Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
                                }
                            }
                        }
                    }
                }
            }
            this.axisX3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.axisY3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.axisZ3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.ortX3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.ortY3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.ortZ3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
        }

        /// <summary>
        /// Same rotation over every grid in every set of v3ds; v3ds itself must be non-null.
        /// </summary>
        internal void Rotate(int _a, int _b, int _c, Vertex3D[][][,] v3ds)
        {
            rotate_x += _a;
            rotate_y += _b;
            rotate_z += _c;
            double rad_a = _a * rad;
            double sin_a = System.Math.Sin(rad_a);
            double cos_a = System.Math.Cos(rad_a);
            double rad_b = _b * rad;
            double sin_b = System.Math.Sin(rad_b);
            double cos_b = System.Math.Cos(rad_b);
            double rad_c = _c * rad;
            double sin_c = System.Math.Sin(rad_c);
            double cos_c = System.Math.Cos(rad_c);
            for (int iter = 0; iter < v3ds.Length; ++iter)
            {
                if (v3ds[iter] != null)
                {
                    for (int iter1 = v3ds[iter].Length - 1; iter1 >= 0; --iter1)
                    {
                        if (v3ds[iter][iter1] != null)
                        {
                            for (int iter2 = v3ds[iter][iter1].GetLength(0) - 1; iter2 >= 0; --iter2)
                            {
                                for (int iter3 = v3ds[iter][iter1].GetLength(1) - 1; iter3 >= 0; --iter3)
                                {
                                    if (v3ds[iter][iter1][iter2, iter3] != null)
                                    {
                                        v3ds[iter][iter1][iter2, iter3].Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            this.axisX3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.axisY3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.axisZ3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.ortX3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.ortY3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
            this.ortZ3D.Rotate(sin_a, cos_a, sin_b, cos_b, sin_c, cos_c, StartPoint3D);
        }

        /*scale client area*/
        public void Scale(double _a, double _b, double _c)
        {
            // Multiplies scale and limits by the factors (two zoom-in steps give 1.21), then
            // scales the vertices about the origin in place. In 3D the ort vectors scale too but
            // the axis endpoints do not, so GridPainting3D spreads its dots while the axis lines
            // keep their length.
            this.scale_x *= _a;
            this.scale_y *= _b;
            this.scale_z *= _c;
            this.limits_x *= _a;
            this.limits_y *= _b;
            this.limits_z *= _c;
            if (PType == PlotType.Plot3D)
            {
                if (v3d != null)
                {
                    for (int iter1 = v3d.Length - 1; iter1 >= 0; --iter1)
                    {
                        if (v3d[iter1] != null)
                        {
                            for (int iter2 = v3d[iter1].GetLength(0) - 1; iter2 >= 0; --iter2)
                            {
                                for (int iter3 = v3d[iter1].GetLength(1) - 1; iter3 >= 0; --iter3)
                                {
                                    if (v3d[iter1][iter2, iter3] != null)
                                    {
                                        v3d[iter1][iter2, iter3].Scale(_a, _b, _c, StartPoint3D);
                                    }
                                }
                            }
                        }
                    }
                }
                ortX3D.Scale(_a, _b, _c, StartPoint3D);
                ortY3D.Scale(_a, _b, _c, StartPoint3D);
                ortZ3D.Scale(_a, _b, _c, StartPoint3D);

            }
            else if (PType == PlotType.Plot2D)
            {
                if (v2d != null)
                {
                    for (int iter1 = v2d.Length - 1; iter1 >= 0; --iter1)
                    {
                        if (v2d[iter1] != null)
                        {
                            for (int iter3 = v2d[iter1].Length - 1; iter3 >= 0; --iter3)
                            {
                                if (v2d[iter1][iter3] != null)
                                {
                                    // 2D vertices take only the x and y factors.
                                    v2d[iter1][iter3].Scale(_a, _b, StartPoint2D);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as Scale, but over every set in v2ds or v3ds, whichever PType selects; only that
        /// array needs to be non-null.
        /// </summary>
        internal void Scale(double _a, double _b, double _c, Vertex2D[][][] v2ds, Vertex3D[][][,] v3ds)
        {
            this.scale_x *= _a;
            this.scale_y *= _b;
            this.scale_z *= _c;
            this.limits_x *= _a;
            this.limits_y *= _b;
            this.limits_z *= _c;
            if (PType == PlotType.Plot3D)
            {
                for (int iter = 0; iter < v3ds.Length; ++iter)
                {
                    if (v3ds[iter] != null)
                    {
                        for (int iter1 = v3ds[iter].Length - 1; iter1 >= 0; --iter1)
                        {
                            if (v3ds[iter][iter1] != null)
                            {
                                for (int iter2 = v3ds[iter][iter1].GetLength(0) - 1; iter2 >= 0; --iter2)
                                {
                                    for (int iter3 = v3ds[iter][iter1].GetLength(1) - 1; iter3 >= 0; --iter3)
                                    {
                                        if (v3ds[iter][iter1][iter2, iter3] != null)
                                        {
                                            v3ds[iter][iter1][iter2, iter3].Scale(_a, _b, _c, StartPoint3D);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                ortX3D.Scale(_a, _b, _c, StartPoint3D);
                ortY3D.Scale(_a, _b, _c, StartPoint3D);
                ortZ3D.Scale(_a, _b, _c, StartPoint3D);

            }
            else if (PType == PlotType.Plot2D)
            {
                for (int iter = 0; iter < v2ds.Length; ++iter)
                {
                    if (v2ds[iter] != null)
                    {
                        for (int iter1 = v2ds[iter].Length - 1; iter1 >= 0; --iter1)
                        {
                            if (v2ds[iter][iter1] != null)
                            {
                                for (int iter2 = v2ds[iter][iter1].Length - 1; iter2 >= 0; --iter2)
                                {
                                    if (v2ds[iter][iter1][iter2] != null)
                                    {
                                        v2ds[iter][iter1][iter2].Scale(_a, _b, StartPoint2D);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /*move client area*/
        public void Transpose(int _a, int _b, int _c)
        {
            // Adds the shift to the running totals and moves the data, axis ends, ort vectors and
            // origin together, so the scene keeps its shape; in 2D the z part is counted but not
            // applied.
            transpose_x += _a;
            transpose_y += _b;
            transpose_z += _c;
            if (PType == PlotType.Plot3D)
            {
                if (v3d != null)
                {
                    for (int iter1 = v3d.Length - 1; iter1 >= 0; --iter1)
                    {
                        if (v3d[iter1] != null)
                        {
                            for (int iter2 = v3d[iter1].GetLength(0) - 1; iter2 >= 0; --iter2)
                            {
                                for (int iter3 = v3d[iter1].GetLength(1) - 1; iter3 >= 0; --iter3)
                                {
                                    if (v3d[iter1][iter2, iter3] != null)
                                    {
                                        v3d[iter1][iter2, iter3].Transpose(_a, _b, _c);
                                    }
                                }
                            }
                        }
                    }
                }
                axisX3D.Transpose(_a, _b, _c);
                axisY3D.Transpose(_a, _b, _c);
                axisZ3D.Transpose(_a, _b, _c);
                ortX3D.Transpose(_a, _b, _c);
                ortY3D.Transpose(_a, _b, _c);
                ortZ3D.Transpose(_a, _b, _c);
                StartPoint3D.Transpose(_a, _b, _c);
            }
            else if (PType == PlotType.Plot2D)
            {
                if (v2d != null)
                {
                    for (int iter1 = v2d.Length - 1; iter1 >= 0; --iter1)
                    {
                        if (v2d[iter1] != null)
                        {
                            for (int iter3 = v2d[iter1].Length - 1; iter3 >= 0; --iter3)
                            {
                                if (v2d[iter1][iter3] != null)
                                {
                                    v2d[iter1][iter3].Transpose(_a, _b);
                                }
                            }
                        }
                    }
                }
                // Moving the origin as well keeps Scale pivoting on it and keeps the grid and axes
                // aligned with the data.
                axisX2D.Transpose(_a, _b);
                axisY2D.Transpose(_a, _b);
                StartPoint2D.Transpose(_a, _b);
            }
        }

        /// <summary>
        /// Same shift applied to every set in v2ds or v3ds, plus this renderer's own axes and
        /// origin.
        /// </summary>
        internal void Transpose(int _a, int _b, int _c, Vertex2D[][][] v2ds, Vertex3D[][][,] v3ds)
        {
            transpose_x += _a;
            transpose_y += _b;
            transpose_z += _c;
            if (PType == PlotType.Plot3D)
            {
                for (int iter = 0; iter < v3ds.Length; ++iter)
                {
                    if (v3ds[iter] != null)
                    {
                        for (int iter1 = v3ds[iter].Length - 1; iter1 >= 0; --iter1)
                        {
                            if (v3ds[iter][iter1] != null)
                            {
                                for (int iter2 = v3ds[iter][iter1].GetLength(0) - 1; iter2 >= 0; --iter2)
                                {
                                    for (int iter3 = v3ds[iter][iter1].GetLength(1) - 1; iter3 >= 0; --iter3)
                                    {
                                        if (v3ds[iter][iter1][iter2, iter3] != null)
                                        {
                                            v3ds[iter][iter1][iter2, iter3].Transpose(_a, _b, _c);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                axisX3D.Transpose(_a, _b, _c);
                axisY3D.Transpose(_a, _b, _c);
                axisZ3D.Transpose(_a, _b, _c);
                ortX3D.Transpose(_a, _b, _c);
                ortY3D.Transpose(_a, _b, _c);
                ortZ3D.Transpose(_a, _b, _c);
                StartPoint3D.Transpose(_a, _b, _c);
            }
            else if (PType == PlotType.Plot2D)
            {
                for (int iter = 0; iter < v2ds.Length; ++iter)
                {
                    if (v2ds[iter] != null)
                    {
                        for (int iter1 = v2ds[iter].Length - 1; iter1 >= 0; --iter1)
                        {
                            if (v2ds[iter][iter1] != null)
                            {
                                for (int iter2 = v2ds[iter][iter1].Length - 1; iter2 >= 0; --iter2)
                                {
                                    if (v2ds[iter][iter1][iter2] != null)
                                    {
                                        v2ds[iter][iter1][iter2].Transpose(_a, _b);
                                    }
                                }
                            }
                        }
                    }
                }
                axisX2D.Transpose(_a, _b);
                axisY2D.Transpose(_a, _b);
                StartPoint2D.Transpose(_a, _b);
            }
        }

        /// <summary>
        /// Runs Perspective on the current mode's vertices, axes and origin with the live cnx, cny
        /// and, in 3D, dist. It does not repaint by itself.
        /// </summary>
        public void Refresh()
        {
            if (PType == PlotType.Plot3D)
            {
                if (v3d != null)
                {
                    for (int iter1 = v3d.Length - 1; iter1 >= 0; --iter1)
                    {
                        if (v3d[iter1] != null)
                        {
                            for (int iter2 = v3d[iter1].GetLength(0) - 1; iter2 >= 0; --iter2)
                            {
                                for (int iter3 = v3d[iter1].GetLength(1) - 1; iter3 >= 0; --iter3)
                                {
                                    if (v3d[iter1][iter2, iter3] != null)
                                    {
                                        v3d[iter1][iter2, iter3].Perspective(cnx, cny, dist);
                                    }
                                }
                            }
                        }
                    }
                }
                axisX3D.Perspective(cnx, cny, dist);
                axisY3D.Perspective(cnx, cny, dist);
                axisZ3D.Perspective(cnx, cny, dist);
                ortX3D.Perspective(cnx, cny, dist);
                ortY3D.Perspective(cnx, cny, dist);
                ortZ3D.Perspective(cnx, cny, dist);
                StartPoint3D.Perspective(cnx, cny, dist);
            }
            else if (PType == PlotType.Plot2D)
            {
                if (v2d != null)
                {
                    for (int iter1 = v2d.Length - 1; iter1 >= 0; --iter1)
                    {
                        if (v2d[iter1] != null)
                        {
                            for (int iter3 = v2d[iter1].Length - 1; iter3 >= 0; --iter3)
                            {
                                if (v2d[iter1][iter3] != null)
                                {
                                    v2d[iter1][iter3].Perspective(cnx, cny);
                                }
                            }
                        }
                    }
                }
                axisX2D.Perspective(cnx, cny);
                axisY2D.Perspective(cnx, cny);
                StartPoint2D.Perspective(cnx, cny);
            }
        }
    }

}
