/*
 * Hosts a formula editor (a MathRegion) and a Renderer inside one region, turning the formula into
 * 2D curves or 3D surfaces drawn above it. Evaluate copies the formula's terms, samples them over
 * the renderer's visible range (2D) or a fixed grid (3D) through FunctionLoader2D/3D, and hands
 * the vertex arrays to the renderer. When an animation source is named, one vertex set is built
 * per frame and a static timer shared by all instances steps through them. Mouse, key and command
 * input are routed by hit-testing to the renderer, the editor or the region's own resize handles.
 * The view (rotation, offset, scale) is kept both in the renderer and in this region's fields,
 * which are saved and re-applied across evaluation, undo history and XML round trips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using TalviMex.Manager;
using TalviMex.Math;
using TalviMex.Math.Numeric;

namespace TalviMex.Control
{
    /// <summary>
    /// Both interfaces are satisfied by forwarding to the editor child.
    /// </summary>
    public class PlotRegion : RegionEvaluable, IRegionWithEditableText, IRegionWithInputData
    {
        /// <summary>
        /// Pen for the one-pixel frame that OnPaint draws around the renderer.
        /// </summary>
        private Pen PEN;

        /// <summary>
        /// Last pointer position, translated into the child's own coordinates by the hit-test
        /// routines; OnMouseMove drops events whose raw coordinates equal it.
        /// </summary>
        private Point LastMouseCoordinates;

        /// <summary>
        /// Set by OnMouseDown to record whether the press landed in the editor; OnMouseMove and
        /// OnMouseUp use it to route the rest of the gesture to the editor or to the renderer,
        /// wherever the pointer moves afterwards.
        /// </summary>
        private bool IsMathControlWasClicked;

        /// <summary>
        /// True between a press on a resize handle and the next mouse-up; while it is set, moves
        /// resize the region instead of reaching the renderer.
        /// </summary>
        private bool sizeChanging;

        private MathRegion math;

        /// <summary>
        /// Multiplier from formula units to renderer units in 3D. Every sampled or matrix vertex
        /// and the axis lengths in Reset are scaled by it; if ScreenFactorAccept(10) yields 10, the
        /// point (1, 2, 3) becomes (10, 20, 30).
        /// </summary>
        private int Large;

        /// <summary>
        /// Half-width of the 3D sampling grid in each direction: with (7, 7), x and y run from -7
        /// to 7.
        /// </summary>
        private Point Accuracy;

        /// <summary>
        /// Set by the loaders when at least one part was sampled from a function rather than read
        /// from a matrix. Such curves depend on the visible range, so they are resampled after a
        /// zoom or resize; matrix data is not.
        /// </summary>
        private bool recalcRequired;

        /// <summary>
        /// Animation frames for 2D plots, indexed by frame, then curve, then sample. It is empty
        /// when the plot is not animated, and the single result then goes straight to the
        /// renderer's v2d.
        /// </summary>
        internal Vertex2D[][][] vertexes2D;

        /// <summary>
        /// Same layout for 3D: frame, then surface, then an x-by-y grid of vertices.
        /// </summary>
        internal Vertex3D[][][,] vertexes3D;

        /// <summary>
        /// Frames per second for animation; animaTimer_Tick turns it into a tick divisor.
        /// </summary>
        internal int frameRate;

        private bool inputDataVisibility;

        /// <summary>
        /// Name of the store definition whose values drive the animation variable t. Null or empty
        /// means no animation, and Evaluate turns null into empty.
        /// </summary>
        internal string currentStep;

        /// <summary>
        /// Saved view of this region (rotation, offset and scale). Reset(false) pushes these fields
        /// into the renderer, Evaluate captures the renderer's values into them, and FromXml fills
        /// them from the file. They let the view survive the Reset(true) that each evaluation
        /// performs.
        /// </summary>
        private int rotate_x;

        private int rotate_y;

        private int rotate_z;

        private int transpose_x;

        private int transpose_y;

        private int transpose_z;

        private double scale_x;

        private double scale_y;

        private double scale_z;

        /// <summary>
        /// When true, the next Evaluate re-applies the saved view fields to the renderer instead of
        /// capturing the renderer's current view into them; Evaluate clears it after applying.
        /// </summary>
        private bool prefs;

        internal Renderer ren;

        /// <summary>
        /// Keeps the same tick handler from being added to the shared timer twice.
        /// </summary>
        private bool animatorSubscribed;

        /// <summary>
        /// Number of frames shown since the animation was (re)started; compared with frame count
        /// times Repeat to end playback.
        /// </summary>
        internal int realSteps;

        /// <summary>
        /// Playback count: 0 loops without end and a positive n stops after n passes over the
        /// frames; see animaTimer_Tick for -1.
        /// </summary>
        private int repeat;

        public override bool InDate
        {
            // Reports in-date only when the region, the editor and the renderer all are; before
            // the children exist only the base flag counts.
            get
            {
                if (this.math != null && this.ren != null)
                {
                    return base.InDate && this.math.InDate && this.ren.InDate;
                }
                return base.InDate;
            }
            // Propagated to both children, so invalidating the plot also invalidates the formula
            // and the drawing.
            set
            {
                if (this.math != null && this.ren != null)
                {
                    this.math.InDate = value;
                    this.ren.InDate = value;
                }
                base.InDate = value;
            }
        }

        public override Term[] Terms
        {
            // The formula lives in the editor; without an editor an empty array is returned, never
            // null.
            get
            {
                if (this.math != null)
                {
                    return this.math.Terms;
                }
                return new Term[0];
            }
            // The setter writes both the editor and the inherited terms field.
            set
            {
                if (this.math != null)
                {
                    this.math.Terms = value;
                }
                this.terms = value;
            }
        }

        public override Size BaseSize
        {
            get
            {
                // Excludes the editor strip: a 300x300 region with a 40-pixel editor gives 300x264
                // (300 - 40 + 4); with input hidden a fixed 6 is subtracted instead, giving
                // 300x298.
                return new Size(base.Size.Width, base.Size.Height - (this.inputDataVisibility ? this.math.Size.Height : 6) + 4);
            }
        }

        public override Size Size
        {
            get
            {
                return base.Size;
            }
            // Any size change redraws the renderer at once; the children are laid out in Resize.
            set
            {
                base.Size = value;
                this.RefreshCanvas();
            }
        }

        /// <summary>
        /// Forwarded to the editor with no null check; both constructors create the editor before
        /// anything else runs.
        /// </summary>
        public override int[] CurrentTermIndexes
        {
            get
            {
                return this.math.CurrentTermIndexes;
            }
            set
            {
                this.math.CurrentTermIndexes = value;
            }
        }

        public override int[] SelectedTermsIndexes
        {
            get
            {
                return this.math.SelectedTermsIndexes;
            }
            set
            {
                this.math.SelectedTermsIndexes = value;
            }
        }

        public override string ErrorText
        {
            get
            {
                return base.ErrorText;
            }
            set
            {
                if (this.math != null)
                {
                    this.math.ErrorText = value;
                }
                base.ErrorText = value;
            }
        }

        public override Color TextColor
        {
            get
            {
                return base.TextColor;
            }
            set
            {
                if (this.math != null)
                {
                    this.math.TextColor = value;
                }
                base.TextColor = value;
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                if (this.math != null)
                {
                    this.math.BackColor = value;
                }
                base.BackColor = value;
            }
        }

        public override bool Evaluable
        {
            get
            {
                return base.Evaluable;
            }
            // Repaints only on an actual change.
            set
            {
                if (base.Evaluable != value)
                {
                    base.Evaluable = value;
                    base.RePainter();
                }
            }
        }

        public override bool Focused
        {
            get
            {
                return base.Focused;
            }
            // Focus is mirrored to the editor, and only a change triggers the editor's repaint.
            set
            {
                if (base.Focused != value)
                {
                    base.Focused = value;
                    this.math.Focused = value;
                    this.math.RePainter();
                }
            }
        }

        /// <summary>
        /// Grid and axes flags are stored in the renderer; each setter redraws at once, and
        /// ToXml/FromXml persist them.
        /// </summary>
        internal bool DrawGrid
        {
            get
            {
                return this.ren.DrawGrid;
            }
            set
            {
                this.ren.DrawGrid = value;
                this.RefreshCanvas();
            }
        }

        internal bool DrawAxes
        {
            get
            {
                return this.ren.DrawAxes;
            }
            set
            {
                this.ren.DrawAxes = value;
                this.RefreshCanvas();
            }
        }

        /// <summary>
        /// Plain store; the playback meaning of each value is applied in animaTimer_Tick.
        /// </summary>
        internal int Repeat
        {
            get
            {
                return this.repeat;
            }
            set
            {
                this.repeat = value;
            }
        }

        public override List<AssemblyInfo> Dependences
        {
            get
            {
                if (this.math != null)
                {
                    return this.math.Dependences;
                }
                return new List<AssemblyInfo>();
            }
            set
            {
                if (this.math != null)
                {
                    this.math.Dependences = value;
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when there is no editor.
        /// </summary>
        public override Definition[] Values
        {
            get
            {
                if (this.math != null)
                {
                    return this.math.Values;
                }
                return null;
            }
        }

        public override bool InEvaluation
        {
            get
            {
                return this.math != null && this.math.InEvaluation;
            }
            // Starting an evaluation stops the animation. Finishing one rewinds to before the
            // first frame (vertexIndex -1) and resubscribes, which zeroes realSteps, so playback
            // restarts at frame 0 on the next tick that shows a frame.
            set
            {
                if (this.math != null)
                {
                    this.math.InEvaluation = value;
                }
                if (value)
                {
                    this.UnsubscribeAnimator();
                    return;
                }
				this.vertexIndex = -1;
                this.SubscribeAnimator();
            }
        }

        /// <summary>
        /// Reports 0 when there is no editor; writes are dropped then.
        /// </summary>
        public override int ErrorTerm
        {
            get
            {
                if (this.math != null)
                {
                    return this.math.ErrorTerm;
                }
                return 0;
            }
            set
            {
                if (this.math != null)
                {
                    this.math.ErrorTerm = value;
                }
            }
        }

        /// <summary>
        /// Plot type lives in the renderer; setting it here neither resets the view nor
        /// re-evaluates.
        /// </summary>
        internal PlotType PType
        {
            get
            {
                return this.ren.PType;
            }
            set
            {
                this.ren.PType = value;
            }
        }

        private RenderType RType
        {
            get
            {
                return this.ren.RType;
            }
            set
            {
                this.ren.RType = value;
            }
        }

        /// <summary>
        /// Pointer position at the last resize step; each move resizes by the delta from here and
        /// then moves this point to the pointer.
        /// </summary>
        private Point sizeStart = new Point(0, 0);

        /// <summary>
        /// Which dimensions the current drag changes; None after mouse-up.
        /// </summary>
        private PlotRegion.SizeChangeDirection sizeDirection = PlotRegion.SizeChangeDirection.Both;

        /// <summary>
        /// Index of the frame currently shown, -1 before the first; ShowNextStep moves it and
        /// CheckVertexIndex wraps it.
        /// </summary>
        internal int vertexIndex = -1;

        /// <summary>
        /// Names of store definitions that qualify as animation sources, rebuilt on every Evaluate.
        /// </summary>
        internal List<string> possibleSteps = new List<string>();

        /// <summary>
        /// One timer shared by every PlotRegion; each animating instance adds its own Tick handler,
        /// so all of them tick at the same rate.
        /// </summary>
        internal static Timer animaTimer = new Timer();

        /// <summary>
        /// Shared tick counter read by animaTimer_Tick to skip ticks between frames.
        /// </summary>
        internal static int animaStep = 0;

        /// <summary>
        /// Starts with an identity view (no rotation or offset, scale 1), a visible editor, 20
        /// frames per second and no repeat limit. The editor is added to Regions before the
        /// renderer.
        /// </summary>
        public PlotRegion()
        {
            this.rotate_x = 0;
            this.rotate_y = 0;
            this.rotate_z = 0;
            this.transpose_x = 0;
            this.transpose_y = 0;
            this.transpose_z = 0;
            this.scale_x = 1.0;
            this.scale_y = 1.0;
            this.scale_z = 1.0;
            this.inputDataVisibility = true;
            this.frameRate = 20;
            this.Repeat = 0;
            this.currentStep = null;
            this.math = new MathRegion();
            base.Regions.Add(this.math);
            this.ren = new Renderer();
            base.Regions.Add(this.ren);
            this.Init();
        }

        /// <summary>
        /// Copies the saved view and animation settings and builds both children from the source's
        /// children. prefs is set so the first Evaluate applies the copied view instead of
        /// overwriting it with the new renderer's view.
        /// </summary>
        public PlotRegion(PlotRegion value) : base(value)
        {
            this.prefs = true;
            this.rotate_x = value.rotate_x;
            this.rotate_y = value.rotate_y;
            this.rotate_z = value.rotate_z;
            this.transpose_x = value.transpose_x;
            this.transpose_y = value.transpose_y;
            this.transpose_z = value.transpose_z;
            this.scale_x = value.scale_x;
            this.scale_y = value.scale_y;
            this.scale_z = value.scale_z;
            this.inputDataVisibility = value.inputDataVisibility;
            this.frameRate = value.frameRate;
            this.Repeat = value.Repeat;
            this.currentStep = value.currentStep;
            this.math = new MathRegion(value.math);
            base.Regions.Add(this.math);
            this.ren = new Renderer(value.ren);
            base.Regions.Add(this.ren);
            this.Init();
        }

        /// <summary>
        /// Shared by both constructors: empty frame arrays, renderer defaults and event wiring. The
        /// renderer's CalculateThePlot and the editor's evaluation request both go through
        /// math_CalculateMe, so either one can trigger re-evaluation. It ends with Reset(false),
        /// which applies the saved view fields to the renderer.
        /// </summary>
        private void Init()
        {
            this.vertexes2D = new Vertex2D[0][][];
            this.vertexes3D = new Vertex3D[0][][,];
            // Every instance sets the shared timer to 10 ms and enables it; ticks do nothing for
            // an instance until SubscribeAnimator adds its handler.
            PlotRegion.animaTimer.Interval = 10;
            PlotRegion.animaTimer.Enabled = true;
            this.PEN = new Pen(Color.Black);
            this.LastMouseCoordinates = new Point(0, 0);
            this.Large = GlobalParams.ScreenFactorAccept(10);
            this.Accuracy = new Point(7, 7);
            this.ren.Location = new Point(1, 1);
            this.ren.GridSize = GlobalParams.ScreenFactorAccept(25);
            this.ren.METype = MouseEventType.Rotate;
            this.ren.RType = RenderType.Lines;
            this.ren.Color_Plot = Color.Blue;
            this.ren.CalculateThePlot += new EvaluateActionEventHandler(this.math_CalculateMe);
            this.ren.drawCustomLine += new NeedToDrawCustomLineEventHandler(this.ren_drawCustomLine);
            // The editor sits 3 pixels below the renderer; Resize keeps this relation.
            this.math.Location = new Point(0, this.ren.Location.Y + this.ren.Size.Height + 3);
            this.math.onEvaluationRequest += new EvaluateActionEventHandler(this.math_CalculateMe);
            this.math.OnResize += new RegionEventHandler(this.math_OnResize);
            this.math.onRegionEvaluationStateChanged += new RegionEvaluationStateEventHandler(this.math_SetEvaluationState);
            this.math.historyChanged += new RegionEventHandler(this.math_historyChanged);
            this.math.drawCustomLine += new NeedToDrawCustomLineEventHandler(this.math_drawCustomLine);
            this.Reset(false);
            this.ren.Refresh();
        }

        internal void SubscribeAnimator()
        {
            // realSteps counts from the current frame, so a resumed animation still stops after
            // the right total; with vertexIndex -1 it starts at 0.
            this.realSteps = this.vertexIndex + 1;
            if (!this.animatorSubscribed)
            {
                this.animatorSubscribed = true;
                PlotRegion.animaTimer.Tick += new EventHandler(this.animaTimer_Tick);
            }
        }

        /// <summary>
        /// Detaches only if attached, so calling it repeatedly is harmless.
        /// </summary>
        internal void UnsubscribeAnimator()
        {
            if (this.animatorSubscribed)
            {
                PlotRegion.animaTimer.Tick -= new EventHandler(this.animaTimer_Tick);
                this.animatorSubscribed = false;
            }
        }

        private void animaTimer_Tick(object sender, EventArgs e)
        {
            // An evaluating or non-evaluable region detaches itself and stops animating.
            if (this.InEvaluation || !this.Evaluable)
            {
                this.UnsubscribeAnimator();
                return;
            }
            // A frame is shown only on every (1000 / Interval / frameRate)-th tick: with the 10 ms
            // interval and 20 fps, 1000 / 10 / 20 = 5, one frame per five ticks or every 50 ms.
            // Integer division rounds down, so 30 fps gives 3 ticks, about 33 fps.
            if (PlotRegion.animaStep % (1000 / PlotRegion.animaTimer.Interval / this.frameRate) != 0)
            {
                return;
            }
            // Playback ends once realSteps reaches frames × Repeat: 3 frames with Repeat 2 stop
            // after 6 shown frames. Repeat 0 skips the test and loops forever. With Repeat -1 the
            // product is negative, so the test holds at once: counters reset, the handler
            // detaches, and the fall-through below shows frame 0 once more.
            if (this.Repeat != 0 && this.realSteps >= System.Math.Max(this.vertexes2D.Length, this.vertexes3D.Length) * this.Repeat)
            {
                this.realSteps = 0;
                this.vertexIndex = -1;
                this.UnsubscribeAnimator();
                if (this.Repeat != -1)
                {
                    return;
                }
            }
            this.ShowNextStep(true);
        }

        /// <summary>
        /// Moves one frame forward or back, wrapping at both ends, and hands that frame to the
        /// renderer for the current plot type. It does nothing when there are no frames. OnKeyDown
        /// also calls it for Alt+Left/Right.
        /// </summary>
        internal void ShowNextStep(bool forward)
        {
            this.vertexIndex += (forward ? 1 : -1);
            if (!this.CheckVertexIndex())
            {
                return;
            }
            if (this.PType == PlotType.Plot2D)
            {
                this.ren.v2d = this.vertexes2D[this.vertexIndex];
            }
            else if (this.PType == PlotType.Plot3D)
            {
                this.ren.v3d = this.vertexes3D[this.vertexIndex];
            }
            this.RefreshCanvas();
            // Counts every frame shown, including frames stepped by keyboard.
            this.realSteps++;
        }

        /// <summary>
        /// Forwards a status message to the region's own status reporting.
        /// </summary>
        public void gifCreator_onStatusChanged(RegionBase region, string message)
        {
            base.StatusChanged(message);
        }

        public override void Dispose()
        {
            // Detaches from the shared timer whether or not subscribed; removing a handler that
            // was never added has no effect on a .NET event.
            PlotRegion.animaTimer.Tick -= new EventHandler(this.animaTimer_Tick);
            base.Dispose();
        }

        private void ren_drawCustomLine(PaintEventArgs e, Pen pen, int x1, int y1, int x2, int y2)
        {
            e.Graphics.DrawLine(pen, x1, y1, x2, y2);
        }

        /// <summary>
        /// The editor reports lines in paint coordinates offset by the clip origin (see OnPaint);
        /// subtracting that origin again gives region-relative coordinates for the base drawing.
        /// </summary>
        private void math_drawCustomLine(PaintEventArgs e, Pen pen, int x1, int y1, int x2, int y2)
        {
            base.CustomLineDrawing(e, pen, x1 - e.ClipRectangle.X, y1 - e.ClipRectangle.Y, x2 - e.ClipRectangle.X, y2 - e.ClipRectangle.Y);
        }

        private void math_historyChanged(RegionBase sender)
        {
            // Any history change inside the editor is recorded as a history step of this region.
            this.HistoryManager("");
        }

        private void math_SetEvaluationState(RegionBase sender, bool state)
        {
            base.SetEvaluationState(state);
        }

        protected override void Resize()
        {
            // The renderer takes the full width less 10 and the height less the editor strip and
            // 4. With 300x300 and a 40-pixel editor it becomes 290x256, and the editor lands at y
            // = 1 + 256 + 3 = 260.
            this.ren.Size = new Size(this.Size.Width - 10, this.Size.Height - ((this.inputDataVisibility ? this.math.Size.Height : 6) + 4));
            this.math.Location = new Point(0, this.ren.Location.Y + this.ren.Size.Height + 3);
            base.Resize();
        }

        /// <summary>
        /// Prepares the editor, then the renderer, then the base region.
        /// </summary>
        public override void PrePainter()
        {
            if (this.math != null)
            {
                this.math.PrePainter();
            }
            if (this.ren != null)
            {
                this.ren.PrePainter();
            }
            base.PrePainter();
        }

        /// <summary>
        /// Refresh, Actualize, then RePainter, in this order; used after any change to size, view
        /// or data.
        /// </summary>
        internal void RefreshCanvas()
        {
            this.ren.Refresh();
            this.ren.Actualize();
            this.ren.RePainter();
        }

        private void math_OnResize(RegionBase sender)
        {
            // Fits the region to the editor: width is the larger of renderer width + 10 and editor
            // width, and height ends at the editor's bottom (or 6 below its top when hidden).
            // Setting Size redraws, and the explicit base.Resize bypasses this class's Resize
            // override.
            this.Size = new Size(System.Math.Max(this.ren.Size.Width + 10, this.math.Size.Width), this.math.Location.Y + (this.inputDataVisibility ? this.math.Size.Height : 6));
            base.Resize();
        }

        private void math_CalculateMe(CalculateType e, RegionEvaluable sender, bool localEvaluation)
        {
            // A request from the editor sets prefs, so the next Evaluate re-applies the saved view
            // fields instead of capturing the renderer's current view; requests from the renderer
            // or from commands leave prefs alone.
            if (sender == this.math)
            {
                this.prefs = true;
            }
            // The incoming localEvaluation argument is not used; true is always passed on.
            base.RequestForEvaluation(e, sender, true);
        }

        private Color GetColorByName(string colorName)
        {
            // Removes quotes and spaces and lowercases before matching, so the quoted text "Dark
            // Blue" becomes darkblue and yields DarkBlue. Only the names listed below are
            // recognized. Called for text entries in the fifth column of a plotted matrix.
            string normalizedName = colorName.Replace("\"", "").Replace(" ", "").ToLower();
            Color color;
            switch (normalizedName)
            {
            case "aliceblue":
                color = Color.AliceBlue;
                break;
            case "antiquewhite":
                color = Color.AntiqueWhite;
                break;
            case "aqua":
                color = Color.Aqua;
                break;
            case "aquamarine":
                color = Color.Aquamarine;
                break;
            case "azure":
                color = Color.Azure;
                break;
            case "beige":
                color = Color.Beige;
                break;
            case "bisque":
                color = Color.Bisque;
                break;
            case "black":
                color = Color.Black;
                break;
            case "blanchedalmond":
                color = Color.BlanchedAlmond;
                break;
            case "blue":
                color = Color.Blue;
                break;
            case "blueviolet":
                color = Color.BlueViolet;
                break;
            case "brown":
                color = Color.Brown;
                break;
            case "burlywood":
                color = Color.BurlyWood;
                break;
            case "cadetblue":
                color = Color.CadetBlue;
                break;
            case "chartreuse":
                color = Color.Chartreuse;
                break;
            case "chocolate":
                color = Color.Chocolate;
                break;
            case "coral":
                color = Color.Coral;
                break;
            case "cornflowerblue":
                color = Color.CornflowerBlue;
                break;
            case "cornsilk":
                color = Color.Cornsilk;
                break;
            case "crimson":
                color = Color.Crimson;
                break;
            case "cyan":
                color = Color.Cyan;
                break;
            case "darkblue":
                color = Color.DarkBlue;
                break;
            case "darkcyan":
                color = Color.DarkCyan;
                break;
            case "darkgoldenrod":
                color = Color.DarkGoldenrod;
                break;
            case "darkgray":
                color = Color.DarkGray;
                break;
            case "darkgreen":
                color = Color.DarkGreen;
                break;
            case "darkkhaki":
                color = Color.DarkKhaki;
                break;
            case "darkmagenta":
                color = Color.DarkMagenta;
                break;
            case "darkolivegreen":
                color = Color.DarkOliveGreen;
                break;
            case "darkorange":
                color = Color.DarkOrange;
                break;
            case "darkorchid":
                color = Color.DarkOrchid;
                break;
            case "darkred":
                color = Color.DarkRed;
                break;
            case "darksalmon":
                color = Color.DarkSalmon;
                break;
            case "darkseagreen":
                color = Color.DarkSeaGreen;
                break;
            case "darkslateblue":
                color = Color.DarkSlateBlue;
                break;
            case "darkslategray":
                color = Color.DarkSlateGray;
                break;
            case "darkturquoise":
                color = Color.DarkTurquoise;
                break;
            case "darkviolet":
                color = Color.DarkViolet;
                break;
            case "deeppink":
                color = Color.DeepPink;
                break;
            case "deepskyblue":
                color = Color.DeepSkyBlue;
                break;
            case "dimgray":
                color = Color.DimGray;
                break;
            case "dodgerblue":
                color = Color.DodgerBlue;
                break;
            case "firebrick":
                color = Color.Firebrick;
                break;
            case "floralwhite":
                color = Color.FloralWhite;
                break;
            case "forestgreen":
                color = Color.ForestGreen;
                break;
            case "fuchsia":
                color = Color.Fuchsia;
                break;
            case "gainsboro":
                color = Color.Gainsboro;
                break;
            case "ghostwhite":
                color = Color.GhostWhite;
                break;
            case "gold":
                color = Color.Gold;
                break;
            case "goldenrod":
                color = Color.Goldenrod;
                break;
            case "gray":
                color = Color.Gray;
                break;
            case "green":
                color = Color.Green;
                break;
            case "greenyellow":
                color = Color.GreenYellow;
                break;
            case "honeydew":
                color = Color.Honeydew;
                break;
            case "hotpink":
                color = Color.HotPink;
                break;
            case "indianred":
                color = Color.IndianRed;
                break;
            case "indigo":
                color = Color.Indigo;
                break;
            case "ivory":
                color = Color.Ivory;
                break;
            case "khaki":
                color = Color.Khaki;
                break;
            case "lavender":
                color = Color.Lavender;
                break;
            case "lavenderblush":
                color = Color.LavenderBlush;
                break;
            case "lawngreen":
                color = Color.LawnGreen;
                break;
            case "lemonchiffon":
                color = Color.LemonChiffon;
                break;
            case "lightblue":
                color = Color.LightBlue;
                break;
            case "lightcoral":
                color = Color.LightCoral;
                break;
            case "lightcyan":
                color = Color.LightCyan;
                break;
            case "lightgoldenrodyellow":
                color = Color.LightGoldenrodYellow;
                break;
            case "lightgray":
                color = Color.LightGray;
                break;
            case "lightgreen":
                color = Color.LightGreen;
                break;
            case "lightpink":
                color = Color.LightPink;
                break;
            case "lightsalmon":
                color = Color.LightSalmon;
                break;
            case "lightseagreen":
                color = Color.LightSeaGreen;
                break;
            case "lightskyblue":
                color = Color.LightSkyBlue;
                break;
            case "lightslategray":
                color = Color.LightSlateGray;
                break;
            case "lightsteelblue":
                color = Color.LightSteelBlue;
                break;
            case "lightyellow":
                color = Color.LightYellow;
                break;
            case "lime":
                color = Color.Lime;
                break;
            case "limegreen":
                color = Color.LimeGreen;
                break;
            case "linen":
                color = Color.Linen;
                break;
            case "magenta":
                color = Color.Magenta;
                break;
            case "maroon":
                color = Color.Maroon;
                break;
            case "mediumaquamarine":
                color = Color.MediumAquamarine;
                break;
            case "mediumblue":
                color = Color.MediumBlue;
                break;
            case "mediumorchid":
                color = Color.MediumOrchid;
                break;
            case "mediumpurple":
                color = Color.MediumPurple;
                break;
            case "mediumseagreen":
                color = Color.MediumSeaGreen;
                break;
            case "mediumslateblue":
                color = Color.MediumSlateBlue;
                break;
            case "mediumspringgreen":
                color = Color.MediumSpringGreen;
                break;
            case "mediumturquoise":
                color = Color.MediumTurquoise;
                break;
            case "mediumvioletred":
                color = Color.MediumVioletRed;
                break;
            case "midnightblue":
                color = Color.MidnightBlue;
                break;
            case "mintcream":
                color = Color.MintCream;
                break;
            case "mistyrose":
                color = Color.MistyRose;
                break;
            case "moccasin":
                color = Color.Moccasin;
                break;
            case "navajowhite":
                color = Color.NavajoWhite;
                break;
            case "navy":
                color = Color.Navy;
                break;
            case "oldlace":
                color = Color.OldLace;
                break;
            case "olive":
                color = Color.Olive;
                break;
            case "olivedrab":
                color = Color.OliveDrab;
                break;
            case "orange":
                color = Color.Orange;
                break;
            case "orangered":
                color = Color.OrangeRed;
                break;
            case "orchid":
                color = Color.Orchid;
                break;
            case "palegoldenrod":
                color = Color.PaleGoldenrod;
                break;
            case "palegreen":
                color = Color.PaleGreen;
                break;
            case "paleturquoise":
                color = Color.PaleTurquoise;
                break;
            case "palevioletred":
                color = Color.PaleVioletRed;
                break;
            case "papayawhip":
                color = Color.PapayaWhip;
                break;
            case "peachpuff":
                color = Color.PeachPuff;
                break;
            case "peru":
                color = Color.Peru;
                break;
            case "pink":
                color = Color.Pink;
                break;
            case "plum":
                color = Color.Plum;
                break;
            case "powderblue":
                color = Color.PowderBlue;
                break;
            case "purple":
                color = Color.Purple;
                break;
            case "red":
                color = Color.Red;
                break;
            case "rosybrown":
                color = Color.RosyBrown;
                break;
            case "royalblue":
                color = Color.RoyalBlue;
                break;
            case "saddlebrown":
                color = Color.SaddleBrown;
                break;
            case "salmon":
                color = Color.Salmon;
                break;
            case "sandybrown":
                color = Color.SandyBrown;
                break;
            case "seagreen":
                color = Color.SeaGreen;
                break;
            case "seashell":
                color = Color.SeaShell;
                break;
            case "sienna":
                color = Color.Sienna;
                break;
            case "silver":
                color = Color.Silver;
                break;
            case "skyblue":
                color = Color.SkyBlue;
                break;
            case "slateblue":
                color = Color.SlateBlue;
                break;
            case "slategray":
                color = Color.SlateGray;
                break;
            case "snow":
                color = Color.Snow;
                break;
            case "springgreen":
                color = Color.SpringGreen;
                break;
            case "steelblue":
                color = Color.SteelBlue;
                break;
            case "tan":
                color = Color.Tan;
                break;
            case "teal":
                color = Color.Teal;
                break;
            case "thistle":
                color = Color.Thistle;
                break;
            case "tomato":
                color = Color.Tomato;
                break;
            case "turquoise":
                color = Color.Turquoise;
                break;
            case "violet":
                color = Color.Violet;
                break;
            case "wheat":
                color = Color.Wheat;
                break;
            case "white":
                color = Color.White;
                break;
            case "whitesmoke":
                color = Color.WhiteSmoke;
                break;
            case "yellow":
                color = Color.Yellow;
                break;
            case "yellowgreen":
                color = Color.YellowGreen;
                break;
            default:
                // Unknown names fall back to Black.
                color = Color.Black;
                break;
            }
            return color;
        }

        public override void OnCommandSend(string value)
        {
            // Commands have the form PLOTn|value. The exact strings PLOT3|0 and PLOT3|1 are tested
            // before the general PLOT3 prefix, so those two switch the plot type and reset the
            // view without requesting evaluation. Anything not starting with PLOT goes to the
            // editor.
            if (value.StartsWith("PLOT"))
            {
                if (value == "PLOT3|0")
                {
                    this.ren.PType = PlotType.Plot2D;
                    this.Reset(false);
                    this.ren.Refresh();
                    this.math.Focused = true;
                }
                else if (value == "PLOT3|1")
                {
                    this.ren.PType = PlotType.Plot3D;
                    this.Reset(false);
                    // 3D starts from a fixed default rotation, the same one Evaluate uses when no
                    // saved view is pending.
                    this.ren.Rotate(-100, 10, -2);
                    this.ren.Refresh();
                    this.math.Focused = true;
                }
                else if (value.StartsWith("PLOT1"))
                {
                    // The value after the bar is cast straight to the enum; a non-numeric value
                    // makes Convert.ToInt32 throw.
                    this.ren.RType = (RenderType)Convert.ToInt32(value.Split('|')[1]);
                    this.ren.Refresh();
                }
                else if (value.StartsWith("PLOT2"))
                {
                    this.ren.METype = (MouseEventType)Convert.ToInt32(value.Split('|')[1]);
                    this.ren.Refresh();
                }
                else if (value.StartsWith("PLOT3"))
                {
                    // Any other PLOT3 value sets the type and forces a fresh evaluation by marking
                    // the editor out of date; the sender is this region, so prefs is not set.
                    int type = Convert.ToInt32(value.Split('|')[1]);
                    this.ren.PType = (PlotType)type;
                    this.math.InDate = false;
                    this.math_CalculateMe(CalculateType.Local, this, true);
                }
                else if (value.StartsWith("PLOT5"))
                {
                    // PLOT5 only forces a fresh evaluation.
                    this.math.InDate = false;
                    this.math_CalculateMe(CalculateType.Local, this, true);
                }
            }
            else
            {
                this.math.OnCommandSend(value);
            }
            // Relayout and repaint follow for every command.
            this.Resize();
            base.RePainter();
        }

        public override void OnCommandSend(Term[] value)
        {
            // Term commands go to the editor without relayout or repaint here.
            this.math.OnCommandSend(value);
        }

        /// <summary>
        /// Turns a matrix result into one 2D point list, mapping each row with the same pixel
        /// transform as sampled curves. Two columns give plain points; three or more give text
        /// labels for rows whose third cell is text, with optional font height (column 4) and color
        /// (column 5). Any failure, including a result that is not a matrix, is swallowed and what
        /// was built so far is returned.
        /// </summary>
        private Vertex2D[][] Calculate2DPointsMat(Term[] newIMG, Store store, int Width, int Height, double dx, double dy, double startX, double startY)
        {
            // Exactly one curve comes from a matrix.
            Vertex2D[][] result = new Vertex2D[1][];
            try
            {
                TMatrix matrix = (TMatrix)Decision.NumericCalculation(newIMG, ref store);
                result[0] = new Vertex2D[matrix.unit.GetLength(0)];
                if (matrix.unit.GetLength(1) == 2)
                {
                    for (int i = matrix.unit.GetLength(0) - 1; i >= 0; i--)
                    {
                        // x' = (x - startX) / dx - Width: with startX -10, dx 0.05 and Width 400,
                        // x = 0 maps to (0 + 10) / 0.05 - 400 = -200, so the range -10..10 covers
                        // -400..0.
                        result[0][i] = new Vertex2D((matrix.unit[i, 0].obj.ToDouble() - startX) / dx - Width, (matrix.unit[i, 1].obj.ToDouble() - startY) / dy - Height);
                    }
                } else if (matrix.unit.GetLength(1) >= 3)
                {
                    for (int i = matrix.unit.GetLength(0) - 1; i >= 0; i--)
                    {
                        // Rows whose third cell is not text are left null in this branch.
                        if (matrix.unit[i, 2].obj is TDouble && ((TDouble)matrix.unit[i, 2].obj).isText)
                        {
                            Vertex2DText vertex2DText = new Vertex2DText((matrix.unit[i, 0].obj.ToDouble() - startX) / dx - Width, (matrix.unit[i, 1].obj.ToDouble() - startY) / dy - Height, ((TDouble)matrix.unit[i, 2].obj).Text);
                            if (matrix.unit.GetLength(1) >= 4)
                            {
                                vertex2DText.FontHeight = (float)matrix.unit[i, 3].obj.ToDouble();
                                if (vertex2DText.FontHeight < 1f)
                                {
                                    // Heights below 1 are replaced by float.MinValue rather than
                                    // used.
                                    vertex2DText.FontHeight = float.MinValue;
                                }
                            }
                            if (matrix.unit.GetLength(1) >= 5)
                            {
                                Color textColor;
                                // A text cell is looked up as a color name; a number is taken as a
                                // packed ARGB value via Color.FromArgb.
                                if (matrix.unit[i, 4].obj is TDouble && ((TDouble)matrix.unit[i, 4].obj).isText)
                                {
                                    textColor = this.GetColorByName(((TDouble)matrix.unit[i, 4].obj).Text);
                                }
                                else
                                {
                                    textColor = Color.FromArgb((int)matrix.unit[i, 4].obj.ToDouble());
                                }
                                vertex2DText.TextColor = textColor;
                            }
                            result[0][i] = vertex2DText;
                        }
                    }
                }
                else
                {
                    // Fewer than two columns give no points for this part.
                    result[0] = null;
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Samples the expression once per pixel column: for i from 0 to Width every x operand is
        /// overwritten with the current x, the expression is computed, and the result is mapped to
        /// pixel space. A system result (or a ± / % expression) yields several curves sampled side
        /// by side. It returns one array of Width + 1 entries per curve, with null where a point is
        /// missing, or null when an error not tied to x aborts the plot.
        /// </summary>
        private Vertex2D[][] Calculate2DPoints(Term[] newIMG, Store store, int Width, int Height, double dx, double dy, double startX, double startY)
        {
            double currentX = startX;
            Stack positions = new Stack();
            // Records the position of every x operand; their order in xIndexes does not matter,
            // since each one receives the same value.
            for (int i = newIMG.Length - 1; i >= 0; i--)
            {
                if (newIMG[i].Type == TermType.Operand && newIMG[i].Text == "x")
                {
                    positions.Push(i);
                }
            }
            int[] xIndexes = new int[positions.Count];
            for (int i = positions.Count - 1; i >= 0; i--)
            {
                xIndexes[i] = (int)positions.Pop();
            }
            // One probe evaluation, before any x is substituted, learns the number of curves: a
            // system result gives its number of equations.
            int count = 1;
            try
            {
                TNumber probe = TalviMex.Math.Numeric.Expression.Calculate(newIMG, store);
                if (probe.obj is TSystem)
                {
                    count = ((TSystem)probe.obj).matrix.Length;
                }
            }
            catch (Exception pe)
            {
                // If the probe fails for a reason tied to a term other than x, the error is shown
                // and the plot aborts. Otherwise the count is taken from the last term: a Sys
                // function with 4 children gives 2 curves, and a trailing ± or % operator gives 2.
                if (this.PlotException(pe, newIMG, false))
                {
                    return null;
                }
                if (newIMG[newIMG.Length - 1].Type == TermType.Function && newIMG[newIMG.Length - 1].Text == Functions.Sys)
                {
                    count = newIMG[newIMG.Length - 1].ChildCount - 2;
                } 
                else if(newIMG[newIMG.Length - 1].Type == TermType.Operator)
                {
                   if (newIMG[newIMG.Length - 1].Text == "±" || newIMG[newIMG.Length - 1].Text == "%")
                   {
                       count = 2;
                   } 
                }
            }
            // Per-curve scratch values; previousYs holds each curve's last mapped y for the jump
            // test.
            double[] xs = new double[count];
            double[] ys = new double[count];
            double[] previousYs = new double[count];
            Vertex2D[][] result = new Vertex2D[count][];
            for (int i = count - 1; i >= 0; i--)
            {
                result[i] = new Vertex2D[Width + 1];
            }
            for (int i = 0; i <= Width; i++)
            {
                double currentY = double.NaN;
                for (int j = xIndexes.Length - 1; j >= 0; j--)
                {
                    // The terms passed in are modified; FunctionLoader2D hands in terms derived
                    // from copies it made, not math.Terms itself.
                    newIMG[xIndexes[j]].Text = MathMethods.LongNumber(currentX);
                }
                try
                {
                    TNumber value = Decision.NumericCalculation(newIMG, ref store);
                    for (int j = count - 1; j >= 0; j--)
                    {
                        // With one curve the result itself is the y value; otherwise y is the j-th
                        // equation of the system.
                        if (count == 1)
                        {
                            currentY = value.obj.ToDouble();
                        }
                        else
                        {
                            currentY = ((TSystem)value.obj).matrix[j].obj.ToDouble();
                        }
                        xs[j] = (currentX - startX) / dx - Width;
                        ys[j] = (currentY - startY) / dy - Height;
                        // A jump of more than Height pixels between neighbouring samples marks the
                        // point missing, e.g. across a pole where y leaps from large positive to
                        // large negative.
                        if (i != 0 && System.Math.Abs(ys[j] - previousYs[j]) > Height)
                        {
                            ys[j] = double.NaN;
                        }
                        // NaN, infinite and out-of-range values become null; only values within
                        // the 16-bit signed range, -32768 to 32767, are kept.
                        if (double.IsNaN(ys[j]) || double.IsInfinity(ys[j]) || ys[j] > 32767.0 || ys[j] < -32768.0)
                        {
                            result[j][i] = null;
                        }
                        else
                        {
                            result[j][i] = new Vertex2D(xs[j], ys[j]);
                        }
                        // After a break previousYs holds NaN, and any comparison with NaN is
                        // false, so the point after a break is never treated as a jump itself.
                        previousYs[j] = ys[j];
                    }
                }
                catch (Exception pe2)
                {
                    // A failure that PlotException ties to an x operand, or that carries no inner
                    // exception, only leaves this column null and sampling goes on; other failures
                    // abort with null.
                    if (this.PlotException(pe2, newIMG, false))
                    {
                        return null;
                    }
                }
                // x advances by exactly one pixel's width in formula units.
                currentX += dx;
            }
            return result;
        }

        /// <summary>
        /// Derives the visible formula range from renderer size, pixels-per-unit and pan offset,
        /// then simplifies the editor's formula and samples each part. Width 400 and limits_y 20
        /// give x from -10 to 10 in steps of 0.05; a transpose_x of 40 pixels shifts this by 40 ×
        /// 0.05 = 2 to -12..8. It returns one vertex array per curve across all parts, or null for
        /// an empty formula.
        /// </summary>
        private Vertex2D[][] FunctionLoader2D(Store store)
        {
            this.recalcRequired = false;
            int width = this.ren.Size.Width;
            int height = this.ren.Size.Height;
            double minX = -width / this.ren.limits_y / 2.0;
            double maxX = width / this.ren.limits_y / 2.0;
            double minY = -height / this.ren.limits_x / 2.0;
            double maxY = height / this.ren.limits_x / 2.0;
            double initialStepX = (maxX - minX) / width;
            double initialStepY = (maxY - minY) / height;
            minX -= this.ren.transpose_x * initialStepX;
            maxX -= this.ren.transpose_x * initialStepX;
            minY -= this.ren.transpose_y * initialStepY;
            maxY -= this.ren.transpose_y * initialStepY;
            double stepX = (maxX - minX) / width;
            double stepY = (maxY - minY) / height;
            // Stored back as read above: limits_x from the y span and limits_y from the x span.
            this.ren.limits_x = height / (maxY - minY);
            this.ren.limits_y = width / (maxX - minX);
            // Clears any previous error before the new attempt.
            this.ErrorText = "";
            Term[] terms = new Term[this.math.Terms.Length];
            for (int i = this.math.Terms.Length - 1; i >= 0; i--)
            {
                terms[i] = new Term(this.math.Terms[i]);
            }
            try
            {
                // If symbolic simplification fails, the rebuilt terms are used as they are.
                terms = Decision.SymbolicCalculation(terms, ref store);
            }
            catch
            {
            }
            if (terms.Length < 1)
            {
                return null;
            }
            int partCount = 0;
            Term[][] parts = null;
            // A trailing Sys or Line function is split into parts plotted one by one; the last two
            // parts of the split are not plotted. Anything else is a single part.
            if ((terms[terms.Length - 1].Text == Functions.Sys || terms[terms.Length - 1].Text == Functions.Line) && terms[terms.Length - 1].Type == TermType.Function)
            {
                parts = TalviMex.Manager.Expression.Split(terms, terms.Length - 1);
                partCount = parts.Length - 2;
            }
            else
            {
                parts = new Term[][]
				{
					terms
				};
                partCount = parts.Length;
            }
            List<Vertex2D[]> vertexes = new List<Vertex2D[]>();
            for (int j = 0; j < partCount; j++)
            {
                try
                {
                    // Each part is computed numerically first so a part that evaluates to a matrix
                    // can be recognized; on failure the part is kept as it was.
                    parts[j] = TalviMex.Math.Numeric.Expression.Calculate(parts[j], store).obj.ToTerms();
                }
                catch
                {
                }
                // Matrix parts give fixed points; every other part is sampled as a function and
                // marks the plot for resampling.
                if (parts[j][parts[j].Length - 1].Text == Functions.Mat && parts[j][parts[j].Length - 1].Type == TermType.Function)
                {
                    vertexes.AddRange(this.Calculate2DPointsMat(parts[j], store, width, height, stepX, stepY, minX, minY));
                }
                else
                {
                    this.recalcRequired = true;
                    vertexes.AddRange(this.Calculate2DPoints(parts[j], store, width, height, stepX, stepY, minX, minY));
                }
            }
            return vertexes.ToArray();
        }

        /// <summary>
        /// Matrix rows become one column of 3D points scaled by Large: three columns give x, y, z
        /// and two give points on z = 0; other widths give no points. Failures are swallowed and
        /// what was built is returned.
        /// </summary>
        private Vertex3D[][,] Calculate3DPointsMat(Term[] newIMG, Store store)
        {
            Vertex3D[][,] result = new Vertex3D[1][,];
            try
            {
                TMatrix matrix = (TMatrix)Decision.NumericCalculation(newIMG, ref store);
                // The second dimension is 1, so a matrix plot is a single strip of points in the
                // grid layout used for surfaces.
                result[0] = new Vertex3D[matrix.unit.GetLength(0), 1];
                if (matrix.unit.GetLength(1) == 3)
                {
                    for (int i = matrix.unit.GetLength(0) - 1; i >= 0; i--)
                    {
                        result[0][i, 0] = new Vertex3D(matrix.unit[i, 0].obj.ToDouble() * this.Large, matrix.unit[i, 1].obj.ToDouble() * this.Large, matrix.unit[i, 2].obj.ToDouble() * this.Large);
                    }
                } else if (matrix.unit.GetLength(1) == 2)
                {
                    for (int i = matrix.unit.GetLength(0) - 1; i >= 0; i--)
                    {
                        result[0][i, 0] = new Vertex3D(matrix.unit[i, 0].obj.ToDouble() * this.Large, matrix.unit[i, 1].obj.ToDouble() * this.Large, 0.0);
                    }
                }
                else
                {
                    result[0] = null;
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Samples over a square grid from -Accuracy to +Accuracy in x and y with step 1 (0.5 on
        /// PPC). Each point becomes (x, y, z) × Large, and a NaN or infinite z leaves that cell
        /// null. Unlike 2D there is no jump test or range limit. Returns one grid per surface, or
        /// null when an error not tied to x or y aborts the plot.
        /// </summary>
        private Vertex3D[][,] Calculate3DPoints(Term[] newIMG, Store store)
        {
            double step = (GlobalParams.Platform == PlatformType.PPC) ? 0.5 : 1.0;
            // Positions of every x and every y operand; both sets are overwritten at each grid
            // point.
            Stack xPositions = new Stack();
            Stack yPositions = new Stack();
            for (int i = newIMG.Length - 1; i >= 0; i--)
            {
                if (newIMG[i].Type == TermType.Operand)
                {
                    if (newIMG[i].Text == "x")
                    {
                        xPositions.Push(i);
                    }
                    else if (newIMG[i].Text == "y")
                    {
                        yPositions.Push(i);
                    }
                }
            }
            int[] xIndexes = new int[xPositions.Count];
            int[] yIndexes = new int[yPositions.Count];
            for (int i = xPositions.Count - 1; i >= 0; i--)
            {
                xIndexes[i] = (int)xPositions.Pop();
            }
            for (int i = yPositions.Count - 1; i >= 0; i--)
            {
                yIndexes[i] = (int)yPositions.Pop();
            }
            // Surface count is probed as in Calculate2DPoints, with y also accepted as a sampling
            // variable by PlotException.
            int count = 1;
            try
            {
                TNumber probe = TalviMex.Math.Numeric.Expression.Calculate(newIMG, store);
                if (probe.obj is TSystem)
                {
                    count = ((TSystem)probe.obj).matrix.Length;
                }
            }
            catch (Exception pe)
            {
                if (this.PlotException(pe, newIMG, true))
                {
                    return null;
                }
                if (newIMG[newIMG.Length - 1].Type == TermType.Function && newIMG[newIMG.Length - 1].Text == Functions.Sys)
                {
                    count = newIMG[newIMG.Length - 1].ChildCount - 2;
                } else if (newIMG[newIMG.Length - 1].Type == TermType.Operator)
                {
                    if (newIMG[newIMG.Length - 1].Text == "±" || newIMG[newIMG.Length - 1].Text == "%")
                    {
                        count = 2;
                    }
                }
            }
            Vertex3D[][,] result = new Vertex3D[count][,];
            for (int i = count - 1; i >= 0; i--)
            {
                // Grid size: with Accuracy (7, 7) and step 1, (int)(7 * 2.0 / 1) + 1 = 15 points
                // per side; on PPC, 7 * 2.0 / 0.5 + 1 = 29.
                result[i] = new Vertex3D[(int)(this.Accuracy.X * 2.0 / step) + 1, (int)(this.Accuracy.Y * 2.0 / step) + 1];
            }
            double currentX = -this.Accuracy.X;
            // x is the outer loop and y the inner one; currentY restarts at -Accuracy.Y for each
            // x.
            for (int i = 0; i <= this.Accuracy.X * 2.0 / step; i++)
            {
                double currentY = -this.Accuracy.Y;
                for (int j = 0; j <= this.Accuracy.Y * 2.0 / step; j++)
                {
                    double currentZ = double.NaN;
                    for (int k = xIndexes.Length - 1; k >= 0; k--)
                    {
                        newIMG[xIndexes[k]].Text = MathMethods.LongNumber(currentX);
                    }
                    for (int k = yIndexes.Length - 1; k >= 0; k--)
                    {
                        newIMG[yIndexes[k]].Text = MathMethods.LongNumber(currentY);
                    }
                    try
                    {
                        TNumber value = Decision.NumericCalculation(newIMG, ref store);
                        for (int k = count - 1; k >= 0; k--)
                        {
                            if (count == 1)
                            {
                                currentZ = value.obj.ToDouble();
                            }
                            else
                            {
                                currentZ = ((TSystem)value.obj).matrix[k].obj.ToDouble();
                            }
                            if (double.IsNaN(currentZ) || double.IsInfinity(currentZ))
                            {
                                result[k][i, j] = null;
                            }
                            else
                            {
                                result[k][i, j] = new Vertex3D(currentX * this.Large, currentY * this.Large, currentZ * this.Large);
                            }
                        }
                    }
                    catch (Exception pe2)
                    {
                        // Same failure rule as in 2D: errors at x or y leave this cell null,
                        // others abort with null.
                        if (this.PlotException(pe2, newIMG, true))
                        {
                            return null;
                        }
                    }
                    currentY += step;
                }
                currentX += step;
            }
            return result;
        }

        /// <summary>
        /// Same pipeline as FunctionLoader2D but independent of renderer size: the formula is
        /// simplified, split on a trailing Sys or Line, and each part is read as a matrix or
        /// sampled on the fixed grid. Unlike 2D, parts are not computed numerically first, so only
        /// a part that is itself written as a Mat function takes the matrix path.
        /// </summary>
        private Vertex3D[][,] FunctionLoader3D(Store store)
        {
            this.recalcRequired = false;
            this.ErrorText = "";
            Term[] terms = new Term[this.math.Terms.Length];
            for (int i = this.math.Terms.Length - 1; i >= 0; i--)
            {
                terms[i] = new Term(this.math.Terms[i]);
            }
            try
            {
                terms = Decision.SymbolicCalculation(terms, ref store);
            }
            catch
            {
            }
            if (terms.Length < 1)
            {
                return null;
            }
            int partCount = 0;
            Term[][] parts = null;
            if ((terms[terms.Length - 1].Text == Functions.Sys || terms[terms.Length - 1].Text == Functions.Line) && terms[terms.Length - 1].Type == TermType.Function)
            {
                parts = TalviMex.Manager.Expression.Split(terms, terms.Length - 1);
                partCount = parts.Length - 2;
            }
            else
            {
                parts = new Term[][]
				{
					terms
				};
                partCount = parts.Length;
            }
            List<Vertex3D[,]> vertexes = new List<Vertex3D[,]>();
            for (int i = 0; i < partCount; i++)
            {
                if (parts[i][parts[i].Length - 1].Text == Functions.Mat && parts[i][parts[i].Length - 1].Type == TermType.Function)
                {
                    vertexes.AddRange(this.Calculate3DPointsMat(parts[i], store));
                }
                else
                {
                    this.recalcRequired = true;
                    vertexes.AddRange(this.Calculate3DPoints(parts[i], store));
                }
            }
            return vertexes.ToArray();
        }

        /// <summary>
        /// Decides whether a sampling error aborts the plot: true after showing the error, false to
        /// ignore it. An error located at an x operand (or y in 3D) counts as a gap at that point
        /// only, and an error with no inner exception is ignored too.
        /// </summary>
        private bool PlotException(Exception e, Term[] newIMG, bool is3D)
        {
            if (e.InnerException != null)
            {
                // An engine error carries its term position as the inner message; any other failure
                // (e.g. a type initializer that threw) is shown for the whole expression.
                int position;
                if (!int.TryParse(e.InnerException.Message, out position))
                {
                    base.ShowError(e, -1, Term.Empty);
                    return true;
                }
                // A position at an x operand returns false; a position at any other term, such as
                // a function name, shows the error at that term.
                if ((newIMG[position].Text != "x" && (!is3D || newIMG[position].Text != "y")) || newIMG[position].Type != TermType.Operand)
                {
                    base.ShowError(e, position, newIMG[position]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With full, the renderer returns to an identity view (no offset, scale 1, no rotation);
        /// otherwise the saved view fields are copied into it. Then type-specific geometry is set:
        /// for 3D fixed pixels-per-unit, a centred origin, camera distance and axes; for 2D a range
        /// tied to the aspect ratio. Evaluate calls Reset(true) and then re-applies the saved view
        /// through Scale, Transpose and Rotate.
        /// </summary>
        internal void Reset(bool full)
        {
            if (full)
            {
                this.ren.transpose_x = 0;
                this.ren.transpose_y = 0;
                this.ren.transpose_z = 0;
                this.ren.scale_x = 1.0;
                this.ren.scale_y = 1.0;
                this.ren.scale_z = 1.0;
                this.ren.rotate_x = 0;
                this.ren.rotate_y = 0;
                this.ren.rotate_z = 0;
            }
            else
            {
                this.ren.transpose_x = this.transpose_x;
                this.ren.transpose_y = this.transpose_y;
                this.ren.transpose_z = this.transpose_z;
                this.ren.scale_x = this.scale_x;
                this.ren.scale_y = this.scale_y;
                this.ren.scale_z = this.scale_z;
                this.ren.rotate_x = this.rotate_x;
                this.ren.rotate_y = this.rotate_y;
                this.ren.rotate_z = this.rotate_z;
            }
            if (this.ren.PType == PlotType.Plot3D)
            {
                // The 3D axes extend one unit past the sampling grid, (Accuracy + 1) × Large, and
                // the camera distance is 50 × Large.
                this.ren.limits_x = GlobalParams.ScreenFactorAccept(10);
                this.ren.limits_y = GlobalParams.ScreenFactorAccept(10);
                this.ren.limits_z = GlobalParams.ScreenFactorAccept(10);
                this.ren.cnx = this.ren.Size.Width / 2;
                this.ren.cny = this.ren.Size.Height / 2;
                this.ren.dist = 50 * this.Large;
                this.ren.axisX3D = new Vertex3D((this.Accuracy.X + 1) * this.Large, 0.0, 0.0);
                this.ren.axisY3D = new Vertex3D(0.0, (this.Accuracy.Y + 1) * this.Large, 0.0);
                this.ren.axisZ3D = new Vertex3D(0.0, 0.0, (this.Accuracy.X + 1) * this.Large);
                this.ren.ortX3D = new Vertex3D(this.Large, 0.0, 0.0);
                this.ren.ortY3D = new Vertex3D(0.0, this.Large, 0.0);
                this.ren.ortZ3D = new Vertex3D(0.0, 0.0, this.Large);
                this.ren.StartPoint3D = new Vertex3D(0.0, 0.0, 0.0);
                return;
            }
            double ratio;
            if (this.PType == PlotType.Plot2D)
            {
                // 2D pixels-per-unit depends on the aspect ratio: a 400x240 renderer gives 400 /
                // 240 / 1.66 ≈ 1.004, so about 10.04 on both axes.
                ratio = (double)this.ren.Size.Width / this.ren.Size.Height / 1.66;
                this.ren.limits_x = 10.0 * ratio;
                this.ren.limits_y = 10.0 * ratio;
                // The 2D origin offsets are the renderer width horizontally and 0 vertically;
                // OnMouseMove restores the same values after a resize.
                this.ren.cnx = this.ren.Size.Width;
                this.ren.cny = 0;
                this.ren.axisX2D = new Vertex2D(0.0, 0.0);
                this.ren.axisY2D = new Vertex2D(0.0, 0.0);
                this.ren.StartPoint2D = new Vertex2D(-this.ren.Size.Width / 2, -this.ren.Size.Height / 2);
            }
        }

        /// <summary>
        /// Hit-test with strict bounds: a point exactly on a child's edge belongs to neither child
        /// and is reported as plot. OnMouseWheel acts only on render.
        /// </summary>
        private string GetRegionType(Point coordinate)
        {
            if (coordinate.X > this.ren.Location.X && coordinate.X < this.ren.Location.X + this.ren.Size.Width && coordinate.Y > this.ren.Location.Y && coordinate.Y < this.ren.Location.Y + this.ren.Size.Height)
            {
                return "render";
            }
            if (coordinate.X > this.math.Location.X && coordinate.X < this.math.Location.X + this.math.Size.Width && coordinate.Y > this.math.Location.Y && coordinate.Y < this.math.Location.Y + this.math.Size.Height)
            {
                return "math";
            }
            return "plot";
        }

        /// <summary>
        /// Resize zones lie ScreenFactorAccept(8) deep inside the renderer's right and bottom
        /// edges: the bottom-right corner gives a diagonal cursor, an 8-wide band at the middle of
        /// the bottom edge a vertical one, and one at the middle of the right edge a horizontal
        /// one. The corner is tested first, so it wins where zones overlap. Over the editor the
        /// cursor comes from the editor, with coordinates made relative to it.
        /// </summary>
        public override CursorType GetCursorType(MouseEventArgs e)
        {
            if (e.X > this.ren.Location.X && e.X < this.ren.Location.X + this.ren.Size.Width && e.Y > this.ren.Location.Y && e.Y < this.ren.Location.Y + this.ren.Size.Height)
            {
                if (e.X > this.ren.Location.X + this.ren.Size.Width - GlobalParams.ScreenFactorAccept(8) && e.Y > this.ren.Location.Y + this.ren.Size.Height - GlobalParams.ScreenFactorAccept(8))
                {
                    return CursorType.SizeNWSE;
                }
                if (e.X > this.ren.Location.X + this.ren.Size.Width / 2 - GlobalParams.ScreenFactorAccept(4) && e.X < this.ren.Location.X + this.ren.Size.Width / 2 + GlobalParams.ScreenFactorAccept(4) && e.Y > this.ren.Location.Y + this.ren.Size.Height - GlobalParams.ScreenFactorAccept(8))
                {
                    return CursorType.SizeNS;
                }
                if (e.X > this.ren.Location.X + this.ren.Size.Width - GlobalParams.ScreenFactorAccept(8) && e.Y > this.ren.Location.Y + this.ren.Size.Height / 2 - GlobalParams.ScreenFactorAccept(4) && e.Y < this.ren.Location.Y + this.ren.Size.Height / 2 + GlobalParams.ScreenFactorAccept(4))
                {
                    return CursorType.SizeWE;
                }
            }
            else if (e.X > this.math.Location.X && e.X < this.math.Location.X + this.math.Size.Width && e.Y > this.math.Location.Y && e.Y < this.math.Location.Y + this.math.Size.Height)
            {
                this.LastMouseCoordinates = new Point(e.X - this.math.Location.X, e.Y - this.math.Location.Y);
                return this.math.GetCursorType(new MouseEventArgs(e.Button, 1, this.LastMouseCoordinates.X, this.LastMouseCoordinates.Y, 0));
            }
            return base.GetCursorType(e);
        }

        /// <summary>
        /// The same zones as GetCursorType start a resize and remember the drag start; other
        /// presses in the renderer go to it in renderer coordinates, and presses in the editor
        /// focus it. A press elsewhere only focuses the region and leaves IsMathControlWasClicked
        /// as it was.
        /// </summary>
        public override void OnMouseDown(MouseEventArgs e)
        {
            this.Focused = true;
            if (e.X > this.ren.Location.X && e.X < this.ren.Location.X + this.ren.Size.Width && e.Y > this.ren.Location.Y && e.Y < this.ren.Location.Y + this.ren.Size.Height)
            {
                this.IsMathControlWasClicked = false;
                if (e.X > this.ren.Location.X + this.ren.Size.Width - GlobalParams.ScreenFactorAccept(8) && e.Y > this.ren.Location.Y + this.ren.Size.Height - GlobalParams.ScreenFactorAccept(8))
                {
                    this.sizeChanging = true;
                    this.sizeStart = new Point(e.X, e.Y);
                    this.sizeDirection = PlotRegion.SizeChangeDirection.Both;
                    return;
                }
                if (e.X > this.ren.Location.X + this.ren.Size.Width / 2 - GlobalParams.ScreenFactorAccept(4) && e.X < this.ren.Location.X + this.ren.Size.Width / 2 + GlobalParams.ScreenFactorAccept(4) && e.Y > this.ren.Location.Y + this.ren.Size.Height - GlobalParams.ScreenFactorAccept(8))
                {
                    this.sizeChanging = true;
                    this.sizeStart = new Point(e.X, e.Y);
                    this.sizeDirection = PlotRegion.SizeChangeDirection.Vertical;
                    return;
                }
                if (e.X > this.ren.Location.X + this.ren.Size.Width - GlobalParams.ScreenFactorAccept(8) && e.Y > this.ren.Location.Y + this.ren.Size.Height / 2 - GlobalParams.ScreenFactorAccept(4) && e.Y < this.ren.Location.Y + this.ren.Size.Height / 2 + GlobalParams.ScreenFactorAccept(4))
                {
                    this.sizeChanging = true;
                    this.sizeStart = new Point(e.X, e.Y);
                    this.sizeDirection = PlotRegion.SizeChangeDirection.Horizontal;
                    return;
                }
                // The renderer receives coordinates relative to its own top-left corner.
                this.LastMouseCoordinates = new Point(e.X - this.ren.Location.X, e.Y - this.ren.Location.Y);
                this.ren.OnMouseDown(new MouseEventArgs(e.Button, 1, this.LastMouseCoordinates.X, this.LastMouseCoordinates.Y, 0));
                return;
            }
            else if (e.X > this.math.Location.X && e.X < this.math.Location.X + this.math.Size.Width && e.Y > this.math.Location.Y && e.Y < this.math.Location.Y + this.math.Size.Height)
            {
                this.LastMouseCoordinates = new Point(e.X - this.math.Location.X, e.Y - this.math.Location.Y);
                this.math.OnMouseDown(new MouseEventArgs(e.Button, 1, this.LastMouseCoordinates.X, this.LastMouseCoordinates.Y, 0));
                this.math.Focused = true;
                this.IsMathControlWasClicked = true;
            }
        }

        /// <summary>
        /// While resizing, the size changes by the pointer's movement since the last step, never
        /// below 50 in either dimension: 300x200 dragged Both from (295,195) to (305,190) gives
        /// 310x195. Otherwise the move goes to the renderer, passing the animation frames too when
        /// there are any, or to the editor after a press there.
        /// </summary>
        public override void OnMouseMove(MouseEventArgs e)
        {
            if (e.X == this.LastMouseCoordinates.X && e.Y == this.LastMouseCoordinates.Y)
            {
                return;
            }
            if (!this.IsMathControlWasClicked)
            {
                if (this.sizeChanging)
                {
                    Size newSize = default(Size);
                    if (this.sizeDirection == PlotRegion.SizeChangeDirection.Both)
                    {
                        newSize = new Size(this.Size.Width + (e.X - this.sizeStart.X), this.Size.Height + (e.Y - this.sizeStart.Y));
                    }
                    else if (this.sizeDirection == PlotRegion.SizeChangeDirection.Vertical)
                    {
                        newSize = new Size(this.Size.Width, this.Size.Height + (e.Y - this.sizeStart.Y));
                    }
                    else if (this.sizeDirection == PlotRegion.SizeChangeDirection.Horizontal)
                    {
                        newSize = new Size(this.Size.Width + (e.X - this.sizeStart.X), this.Size.Height);
                    }
                    this.Size = new Size((newSize.Width >= 50) ? newSize.Width : 50, (newSize.Height >= 50) ? newSize.Height : 50);
                    // Moving the start point makes the next delta incremental rather than measured
                    // from the original press.
                    this.sizeStart = new Point(e.X, e.Y);
                    // Re-centres the renderer origin for the new size with the same values Reset
                    // uses.
                    if (this.ren.PType == PlotType.Plot3D)
                    {
                        this.ren.cnx = this.ren.Size.Width / 2;
                        this.ren.cny = this.ren.Size.Height / 2;
                    }
                    else if (this.PType == PlotType.Plot2D)
                    {
                        this.ren.cnx = this.ren.Size.Width;
                        this.ren.cny = 0;
                    }
                    this.ren.Refresh();
                    base.RePainter();
                    return;
                }
                if (this.vertexes2D.Length == 0 && this.vertexes3D.Length == 0)
                {
                    this.ren.OnMouseMove(new MouseEventArgs(e.Button, 1, e.X, e.Y, 0));
                }
                else
                {
                    this.ren.OnMouseMove(new MouseEventArgs(e.Button, 1, e.X, e.Y, 0), this.vertexes2D, this.vertexes3D);
                }
                base.RePainter();
                return;
            }
            else
            {
                this.math.OnMouseMove(new MouseEventArgs(e.Button, 1, e.X - this.math.Location.X, e.Y - this.math.Location.Y, 0));
                base.RePainter();
            }
        }

        /// <summary>
        /// The renderer's mouse-up is forwarded only when the plot has sampled parts; its IsClicked
        /// flag is cleared either way.
        /// </summary>
        public override void OnMouseUp(MouseEventArgs e)
        {
            if (!this.IsMathControlWasClicked)
            {
                if (this.recalcRequired)
                {
                    this.ren.OnMouseUp(new MouseEventArgs(e.Button, 1, e.X - this.ren.Location.X, e.Y - this.ren.Location.Y, 0));
                }
                this.ren.IsClicked = false;
            }
            else
            {
                this.math.OnMouseUp(new MouseEventArgs(e.Button, 1, e.X - this.math.Location.X, e.Y - this.math.Location.Y, 0));
            }
            // Ending a resize requests re-evaluation, since FunctionLoader2D derives the sampled
            // range from renderer size.
            if (this.sizeChanging)
            {
                base.RequestForEvaluation(CalculateType.Local, this.math, true);
            }
            this.sizeChanging = false;
            this.sizeDirection = PlotRegion.SizeChangeDirection.None;
        }

        /// <summary>
        /// Handles the wheel only over the renderer of a focused region, returning false otherwise;
        /// during evaluation it returns true without acting. A plain wheel zooms by 1.1 up or 0.9
        /// down; Shift keeps x scale at 1 and Ctrl keeps y. In 3D a wheel with Shift or Ctrl does
        /// nothing. Example: 2D, wheel up with Shift calls Scale(1.0, 1.1, 1.1).
        /// </summary>
        public override bool OnMouseWheel(MouseEventArgs e, int delta)
        {
            if (!this.Focused || !(this.GetRegionType(new Point(e.X, e.Y)) == "render"))
            {
                return false;
            }
            if (this.InEvaluation)
            {
                return true;
            }
            if ((!GlobalParams.IsShiftKeyPressed && !GlobalParams.IsCtrlKeyPressed) || this.PType == PlotType.Plot2D)
            {
                double factor = (delta > 0) ? 1.1 : 0.9;
                double scale_x = GlobalParams.IsShiftKeyPressed ? 1.0 : factor;
                double scale_y = GlobalParams.IsCtrlKeyPressed ? 1.0 : factor;
                if (this.vertexes2D.Length == 0 && this.vertexes3D.Length == 0)
                {
                    this.ren.Scale(scale_x, scale_y, factor);
                }
                else
                {
                    this.ren.Scale(scale_x, scale_y, factor, this.vertexes2D, this.vertexes3D);
                }
                this.ren.Actualize();
                // Sampled 2D plots are recomputed for the new range; matrix plots and 3D are only
                // rescaled.
                if (this.recalcRequired && this.PType == PlotType.Plot2D)
                {
                    this.math_CalculateMe(CalculateType.Local, this, true);
                }
                this.RefreshCanvas();
            }
            return true;
        }

        /// <summary>
        /// Wraps vertexIndex into range using the larger of the two frame arrays: with 3 frames, 3
        /// becomes 0 and -1 becomes 2. Returns false when both arrays are empty.
        /// </summary>
        private bool CheckVertexIndex()
        {
            int count = System.Math.Max(this.vertexes2D.Length, this.vertexes3D.Length);
            if (count == 0)
            {
                return false;
            }
            if (this.vertexIndex >= count)
            {
                this.vertexIndex = 0;
            }
            if (this.vertexIndex < 0)
            {
                this.vertexIndex = count - 1;
            }
            return true;
        }

        /// <summary>
        /// Alt+Right and Alt+Left step one frame; the key still reaches the base handler
        /// afterwards.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Alt && e.KeyCode == Keys.Right)
            {
                this.ShowNextStep(true);
                e.Handled = true;
            }
            else if (e.Alt && e.KeyCode == Keys.Left)
            {
                this.ShowNextStep(false);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// The editor is painted first, only when visible, at its offset from the clip origin and 8
        /// pixels smaller. The renderer paints with the graphics clip narrowed to its rectangle and
        /// restored afterwards, so its drawing cannot spill over the editor or the handles. The
        /// frame is drawn one pixel outside the renderer.
        /// </summary>
        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.inputDataVisibility)
            {
                this.math.OnPaint(new PaintEventArgs(e.Graphics, new Rectangle(this.math.Location.X + e.ClipRectangle.X, this.math.Location.Y + e.ClipRectangle.Y, this.math.Size.Width - 8, this.math.Size.Height - 8)));
            }
            Rectangle rectangle = new Rectangle(e.ClipRectangle.X + this.ren.Location.X, e.ClipRectangle.Y + this.ren.Location.Y, this.ren.Size.Width, this.ren.Size.Height);
			System.Drawing.Region clip = e.Graphics.Clip;
			e.Graphics.Clip = new System.Drawing.Region(rectangle);
            this.ren.OnPaint(new PaintEventArgs(e.Graphics, rectangle));
			e.Graphics.Clip = clip;
            e.Graphics.DrawRectangle(this.PEN, e.ClipRectangle.X, e.ClipRectangle.Y, this.ren.Size.Width + 1, this.ren.Size.Height + 1);
            // A focused region (except on Smartphone) gets three 6-pixel handle squares at the
            // corner, right middle and bottom middle, the spots that GetCursorType treats as
            // resize zones.
            if (this.Focused && GlobalParams.Platform != PlatformType.Smartphone)
            {
                e.Graphics.FillRectangle(base.brush[0], e.ClipRectangle.X + this.ren.Location.X + this.ren.Size.Width - GlobalParams.ScreenFactorAccept(5), e.ClipRectangle.Y + this.ren.Location.Y + this.ren.Size.Height - GlobalParams.ScreenFactorAccept(5), GlobalParams.ScreenFactorAccept(6), GlobalParams.ScreenFactorAccept(6));
                e.Graphics.FillRectangle(base.brush[0], e.ClipRectangle.X + this.ren.Location.X + this.ren.Size.Width - GlobalParams.ScreenFactorAccept(5), e.ClipRectangle.Y + this.ren.Location.Y + this.ren.Size.Height / 2 - GlobalParams.ScreenFactorAccept(3), GlobalParams.ScreenFactorAccept(6), GlobalParams.ScreenFactorAccept(6));
                e.Graphics.FillRectangle(base.brush[0], e.ClipRectangle.X + this.ren.Location.X + this.ren.Size.Width / 2 - GlobalParams.ScreenFactorAccept(3), e.ClipRectangle.Y + this.ren.Location.Y + this.ren.Size.Height - GlobalParams.ScreenFactorAccept(5), GlobalParams.ScreenFactorAccept(6), GlobalParams.ScreenFactorAccept(6));
            }
        }

        /// <summary>
        /// If the top history step differs in location, colors, font height or border, a plain step
        /// is pushed. If the top is a plot step, the evaluable flag and the terms (text, type,
        /// child count) are compared, and a step is pushed only when something changed, with
        /// referer set to the kind of change. A formula that is a lone "#" term is never recorded.
        /// With empty history (UnReDoPoint -1) referer is text.
        /// </summary>
        public override void HistoryManager(string referer)
        {
            if (base.UnReDoPoint >= 0)
            {
                if (base.UnReDO[base.UnReDoPoint].Location != this.Location || base.UnReDO[base.UnReDoPoint].TextColor != this.TextColor || base.UnReDO[base.UnReDoPoint].BackColor != this.BackColor || base.UnReDO[base.UnReDoPoint].FontHeight != this.FontHeight || base.UnReDO[base.UnReDoPoint].Border != this.Border)
                {
                    this.referer = referer;
                    base.PushHistoryStep(new HistoryStepBase());
                    return;
                }
                if (base.UnReDO[base.UnReDoPoint] is PlotRegion.UnReDO_PlotMemory)
                {
                    PlotRegion.UnReDO_PlotMemory plotMemory = (PlotRegion.UnReDO_PlotMemory)base.UnReDO[base.UnReDoPoint];
                    bool changed = false;
                    if (base.Evaluable != plotMemory.evaluate)
                    {
                        this.referer = "evaluate";
                        changed = true;
                    }
                    else if (this.math.Terms.Length != plotMemory.value.Length)
                    {
                        this.referer = "text";
                        changed = true;
                    }
                    else
                    {
                        for (int i = this.math.Terms.Length - 1; i >= 0; i--)
                        {
                            if (this.math.Terms[i].Text != plotMemory.value[i].Text || this.math.Terms[i].Type != plotMemory.value[i].Type || this.math.Terms[i].ChildCount != plotMemory.value[i].ChildCount)
                            {
                                this.referer = "text";
                                changed = true;
                                break;
                            }
                        }
                    }
                    if (!changed)
                    {
                        return;
                    }
                }
            }
            if (this.math.Terms.Length == 1 && this.math.Terms[0].Text == "#")
            {
                return;
            }
            if (base.UnReDoPoint == -1)
            {
                this.referer = "text";
            }
            // Records the selection and cursor index pairs and the optimization setting; the
            // constructor keeps only the first two entries of each array.
            HistoryStepBase historyStep = new PlotRegion.UnReDO_PlotMemory(this.math.SelectedTermsIndexes, this.math.CurrentTermIndexes, this.math.Optimize);
            base.PushHistoryStep(historyStep);
        }

        /// <summary>
        /// Restores the formula by rebuilding each saved term, then both index pairs and the
        /// evaluable flag; the Evaluable setter repaints if it changed. Base handling runs
        /// afterwards for every kind of step.
        /// </summary>
        protected override void AcceptHistoryStep(HistoryStepBase unReDo_Common)
        {
            if (unReDo_Common is PlotRegion.UnReDO_PlotMemory)
            {
                PlotRegion.UnReDO_PlotMemory plotMemory = (PlotRegion.UnReDO_PlotMemory)unReDo_Common;
                this.math.Terms = new Term[plotMemory.value.Length];
                for (int i = this.math.Terms.Length - 1; i >= 0; i--)
                {
                    this.math.Terms[i] = new Term(plotMemory.value[i]);
                }
                for (int i = 1; i >= 0; i--)
                {
                    this.math.SelectedTermsIndexes[i] = plotMemory.SelectedTermsIndexes[i];
                }
                for (int i = 1; i >= 0; i--)
                {
                    this.math.CurrentTermIndexes[i] = plotMemory.CurrentTermIndexes[i];
                }
                this.Evaluable = plotMemory.evaluate;
            }
            base.AcceptHistoryStep(unReDo_Common);
        }

        public override RegionBase Clone()
        {
            // Goes through the copy constructor, so the clone has prefs set and applies the copied
            // view on its first evaluation.
            return new PlotRegion(this);
        }

        public override string ToString()
        {
            // The formula text when there is one, otherwise the base text.
            if (this.math.Terms != null && this.math.Terms.Length > 0)
            {
                return Converter.ToStringStandard(this.math.Terms);
            }
            return base.ToString();
        }

        public override bool DoINeedToBeRecalculated(RegionEvaluable.EquCheckType type)
        {
            // Needs recalculation only when evaluable and the check type is not elementType.
            return base.Evaluable && type != RegionEvaluable.EquCheckType.elementType;
        }

        /// <summary>
        /// Collects animation candidates, captures or keeps the view, registers x (plus y in 3D,
        /// and t when animating) as terminators, resets the renderer and re-applies the saved view,
        /// then loads the plot. With a valid animation source every frame is computed up front into
        /// vertexes2D/3D and the method returns before RefreshCanvas, leaving display to the timer.
        /// Otherwise the frames are cleared and the single result goes to the renderer.
        /// </summary>
        public override void Evaluate(Store store)
        {
            if (this.currentStep == null)
            {
                this.currentStep = string.Empty;
            }
            this.possibleSteps.Clear();
            for (int i = 0; i < store.Count; i++)
            {
                // A definition qualifies when its answer ends in a Mat function term preceded by a
                // term whose text is "1".
                if (store[i].Answer != null && store[i].Answer.Length > 2 && store[i].Answer[store[i].Answer.Length - 2].Text == "1" && store[i].Answer[store[i].Answer.Length - 1].Text == Functions.Mat && store[i].Answer[store[i].Answer.Length - 1].Type == TermType.Function)
                {
                    this.possibleSteps.Add(store[i].Name);
                }
            }
            // When the formula is unchanged and no saved view is pending, or the region is not
            // focused, the renderer's current view is captured into the fields so it survives the
            // Reset(true) below.
            if ((this.math.InDate && !this.prefs) || !this.Focused)
            {
                this.rotate_x = this.ren.rotate_x;
                this.rotate_y = this.ren.rotate_y;
                this.rotate_z = this.ren.rotate_z;
                this.scale_x = this.ren.scale_x;
                this.scale_y = this.ren.scale_y;
                this.scale_z = this.ren.scale_z;
                this.transpose_x = this.ren.transpose_x;
                this.transpose_y = this.ren.transpose_y;
                this.transpose_z = this.ren.transpose_z;
                this.prefs = true;
            }
            if (this.PType == PlotType.Plot2D)
            {
                store.AddTerminator(new Term("x", TermType.Operand, 0));
            }
            else
            {
                store.AddTerminator(new Term("x", TermType.Operand, 0));
                store.AddTerminator(new Term("y", TermType.Operand, 0));
            }
            // t is registered only when an animation source is named.
            if (!string.IsNullOrEmpty(this.currentStep))
            {
                store.AddTerminator(new Term("t", TermType.Operand, 0));
            }
            this.Reset(true);
            this.realSteps = 0;
            // Plot values are computed with decimal fractions.
            store.FractionsTypeNumeric = FractionsType.Decimal;
            if (this.PType == PlotType.Plot3D)
            {
                // A pending saved view is applied as scale, offset, then rotation; without one,
                // the default 3D rotation is used.
                if (this.prefs)
                {
                    this.ren.Scale(this.scale_x, this.scale_y, this.scale_z);
                    this.ren.Transpose(this.transpose_x, this.transpose_y, this.transpose_z);
                    this.ren.Rotate(this.rotate_x, this.rotate_y, this.rotate_z);
                    this.prefs = false;
                }
                else
                {
                    this.ren.Rotate(-100, 10, -2);
                }
                try
                {
                    int stepIndex;
                    if (store.Contains(new Term(this.currentStep, TermType.Operand, 0), out stepIndex))
                    {
                        Definition stepDefinition = store[stepIndex];
                        if (stepDefinition.Answer.Length > 2 && stepDefinition.Answer[stepDefinition.Answer.Length - 2].Text == "1" && stepDefinition.Answer[stepDefinition.Answer.Length - 1].Text == Functions.Mat && stepDefinition.Answer[stepDefinition.Answer.Length - 1].Type == TermType.Function)
                        {
                            Term[][] stepValues = TalviMex.Manager.Expression.Split(stepDefinition.Answer, stepDefinition.Answer.Length - 1);
                            // One frame per split part except the last two; for each, t is defined
                            // as that part's value and the whole 3D plot is recomputed. An answer
                            // splitting into 7 parts gives 5 frames.
                            Vertex3D[][][,] frames = new Vertex3D[stepValues.Length - 2][][,];
                            for (int i = 0; i < frames.Length; i++)
                            {
                                store.AddDefinition("t", stepValues[i], new Term[0]);
                                frames[i] = this.FunctionLoader3D(store);
                            }
                            this.vertexes3D = frames;
                            // Rewinds so the first timer step shows frame 0; the return skips
                            // RefreshCanvas.
                            this.vertexIndex = -1;
                            return;
                        }
                    }
                    else
                    {
                        // Not animating: frames are cleared so the timer and mouse handlers see
                        // none, and the single surface set goes straight to the renderer.
                        this.vertexes3D = new Vertex3D[0][][,];
                        this.ren.v3d = this.FunctionLoader3D(store);
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // A thread abort is reported as an interruption by the user, and region errors
                    // at their term; any other exception is dropped.
                    base.ShowError(new EvaluationException(Errors.ProcessingInterruptedByUser), -1, Term.Empty);
                }
                catch (RegionException re)
                {
                    base.ShowError(re, re.Position, re.Element);
                }
                catch
                {
                }
            }
            if (this.PType == PlotType.Plot2D)
            {
                // In 2D only offset and scale are re-applied, in that order.
                if (this.prefs)
                {
                    this.ren.Transpose(this.transpose_x, this.transpose_y, this.transpose_z);
                    this.ren.Scale(this.scale_x, this.scale_y, this.scale_z);
                    this.prefs = false;
                }
                try
                {
                    int stepIndex;
                    if (store.Contains(new Term(this.currentStep, TermType.Operand, 0), out stepIndex))
                    {
                        Definition stepDefinition = store[stepIndex];
                        if (stepDefinition.Answer.Length > 2 && stepDefinition.Answer[stepDefinition.Answer.Length - 2].Text == "1" && stepDefinition.Answer[stepDefinition.Answer.Length - 1].Text == Functions.Mat && stepDefinition.Answer[stepDefinition.Answer.Length - 1].Type == TermType.Function)
                        {
                            Term[][] stepValues = TalviMex.Manager.Expression.Split(stepDefinition.Answer, stepDefinition.Answer.Length - 1);
                            Vertex2D[][][] frames = new Vertex2D[stepValues.Length - 2][][];
                            for (int j = 0; j < frames.Length; j++)
                            {
                                store.AddDefinition("t", stepValues[j], new Term[0]);
                                frames[j] = this.FunctionLoader2D(store);
                            }
                            this.vertexes2D = frames;
                            this.vertexIndex = -1;
                            return;
                        }
                    }
                    else
                    {
                        this.vertexes2D = new Vertex2D[0][][];
                        this.ren.v2d = this.FunctionLoader2D(store);
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    base.ShowError(new EvaluationException(Errors.ProcessingInterruptedByUser), -1, Term.Empty);
                }
                catch (RegionException re2)
                {
                    base.ShowError(re2, re2.Position, re2.Element);
                }
                catch
                {
                }
            }
            this.RefreshCanvas();
        }

        public override bool IsManualDialogKeyProcess(string e)
        {
            // Always reports that dialog keys are processed by this region.
            return true;
        }

        /// <summary>
        /// Grid and axes attributes are written only when switched off, and FromXml treats missing
        /// ones as true. View values replace the system decimal symbol with the standard one, which
        /// FromXml maps back to the local symbol. Animation attributes appear only when an
        /// animation source is named, and repeat only when it is non-zero.
        /// </summary>
        public override void ToXml(XmlTextWriter writer, FileParsingContext parsingContext)
        {
            if (!this.DrawGrid)
            {
                writer.WriteAttributeString("grid", this.DrawGrid.ToString().ToLower());
            }
            if (!this.DrawAxes)
            {
                writer.WriteAttributeString("axes", this.DrawAxes.ToString().ToLower());
            }
            switch (this.PType)
            {
            case PlotType.Plot2D:
                writer.WriteAttributeString("type", "2d");
                break;
            case PlotType.Plot3D:
                writer.WriteAttributeString("type", "3d");
                break;
            }
            switch (this.RType)
            {
            case RenderType.Points:
                writer.WriteAttributeString("render", "points");
                break;
            case RenderType.Lines:
                writer.WriteAttributeString("render", "lines");
                break;
            }
            writer.WriteAttributeString("scale_x", this.ren.scale_x.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
            writer.WriteAttributeString("scale_y", this.ren.scale_y.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
            writer.WriteAttributeString("scale_z", this.ren.scale_z.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
            writer.WriteAttributeString("rotate_x", this.ren.rotate_x.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
            writer.WriteAttributeString("rotate_y", this.ren.rotate_y.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
            writer.WriteAttributeString("rotate_z", this.ren.rotate_z.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
            writer.WriteAttributeString("transpose_x", this.ren.transpose_x.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
            writer.WriteAttributeString("transpose_y", this.ren.transpose_y.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
            writer.WriteAttributeString("transpose_z", this.ren.transpose_z.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
            if (!string.IsNullOrEmpty(this.currentStep))
            {
                writer.WriteAttributeString("animate", this.currentStep);
                writer.WriteAttributeString("frameRate", this.frameRate.ToString());
                if (this.Repeat != 0)
                {
                    writer.WriteAttributeString("repeat", this.Repeat.ToString());
                }
            }
        }

        /// <summary>
        /// Grows the region to fit the editor, lays it out, then reads attributes. Missing grid or
        /// axes mean true, a missing frameRate or repeat keeps the current value, a missing type
        /// means 2D and a missing render means Points. View values accept a comma or the standard
        /// decimal symbol.
        /// </summary>
        public override void FromXml(XmlTextReader reader, FileParsingContext parsingContext)
        {
            this.Size = new Size(System.Math.Max(this.Size.Width, this.math.Size.Width), this.ren.Location.Y + this.Size.Height - 5 + this.math.Size.Height);
            this.Resize();
            string gridValue = reader.GetAttribute("grid");
            if (string.IsNullOrEmpty(gridValue))
            {
                gridValue = "true";
            }
            string axesValue = reader.GetAttribute("axes");
            if (string.IsNullOrEmpty(axesValue))
            {
                axesValue = "true";
            }
            string frameRateValue = reader.GetAttribute("frameRate");
            if (string.IsNullOrEmpty(frameRateValue))
            {
                frameRateValue = this.frameRate.ToString();
            }
            string repeatValue = reader.GetAttribute("repeat");
            if (string.IsNullOrEmpty(repeatValue))
            {
                repeatValue = this.Repeat.ToString();
            }
            PlotType pType = PlotType.Plot2D;
            RenderType rType = RenderType.Points;
            string typeValue;
            if ((typeValue = reader.GetAttribute("type")) != null)
            {
                if (!(typeValue == "2d"))
                {
                    if (typeValue == "3d")
                    {
                        pType = PlotType.Plot3D;
                    }
                }
                else
                {
                    pType = PlotType.Plot2D;
                }
            }
            string renderValue;
            if ((renderValue = reader.GetAttribute("render")) != null)
            {
                if (!(renderValue == "points"))
                {
                    if (renderValue == "lines")
                    {
                        rType = RenderType.Lines;
                    }
                }
                else
                {
                    rType = RenderType.Points;
                }
            }
            // scale_x must be present, since a missing one makes the Replace call throw. A scale_x
            // of 0 becomes 1, and the other eight view values are then not read and keep their
            // current values. Rotation and offset go through Convert.ToInt32, so they must be
            // whole numbers.
            this.scale_x = Convert.ToDouble(reader.GetAttribute("scale_x").Replace(',', GlobalParams.DecimalSymbolSystem).Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
            if (this.scale_x == 0.0)
            {
                this.scale_x = 1.0;
            }
            else
            {
                this.scale_y = Convert.ToDouble(reader.GetAttribute("scale_y").Replace(',', GlobalParams.DecimalSymbolSystem).Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
                this.scale_z = Convert.ToDouble(reader.GetAttribute("scale_z").Replace(',', GlobalParams.DecimalSymbolSystem).Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
                this.rotate_x = Convert.ToInt32(reader.GetAttribute("rotate_x").Replace(',', GlobalParams.DecimalSymbolSystem).Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
                this.rotate_y = Convert.ToInt32(reader.GetAttribute("rotate_y").Replace(',', GlobalParams.DecimalSymbolSystem).Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
                this.rotate_z = Convert.ToInt32(reader.GetAttribute("rotate_z").Replace(',', GlobalParams.DecimalSymbolSystem).Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
                this.transpose_x = Convert.ToInt32(reader.GetAttribute("transpose_x").Replace(',', GlobalParams.DecimalSymbolSystem).Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
                this.transpose_y = Convert.ToInt32(reader.GetAttribute("transpose_y").Replace(',', GlobalParams.DecimalSymbolSystem).Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
                this.transpose_z = Convert.ToInt32(reader.GetAttribute("transpose_z").Replace(',', GlobalParams.DecimalSymbolSystem).Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
            }
            this.currentStep = reader.GetAttribute("animate");
            this.DrawGrid = Convert.ToBoolean(gridValue);
            this.DrawAxes = Convert.ToBoolean(axesValue);
            this.frameRate = Convert.ToInt32(frameRateValue);
            this.Repeat = Convert.ToInt32(repeatValue);
            this.RType = rType;
            this.PType = pType;
            this.math.Focused = false;
            // prefs makes the next Evaluate apply the loaded view, and Reset(false) shows it in
            // the renderer right away.
            this.prefs = true;
            this.Reset(false);
            this.RefreshCanvas();
        }

        /// <summary>
        /// Clipboard and selection requests are served by the editor.
        /// </summary>
        public override bool Copy()
        {
            return this.math.Copy();
        }

        public override bool Paste()
        {
            return this.math.Paste();
        }

        public override RegionSelectionStatus GetSelectionStatus()
        {
            return this.math.GetSelectionStatus();
        }

        /// <summary>
        /// The editable-text interface is forwarded to the editor.
        /// </summary>
        string IRegionWithEditableText.SerializedValue
        {
            get
            {
                return ((IRegionWithEditableText)this.math).SerializedValue;
            }
            set
            {
                ((IRegionWithEditableText)this.math).SerializedValue = value;
            }
        }

        bool IRegionWithEditableText.TryGetPreviousChar(out char letter)
        {
            return ((IRegionWithEditableText)this.math).TryGetPreviousChar(out letter);
        }

        bool IRegionWithEditableText.SetPreviousChar(char letter)
        {
            return ((IRegionWithEditableText)this.math).SetPreviousChar(letter);
        }

        /// <summary>
        /// Showing or hiding the editor refits the region through math_OnResize, and only on an
        /// actual change; a hidden editor still takes a 6-pixel strip in the layout.
        /// </summary>
        public bool InputDataVisibility
        {
            get
            {
                return this.inputDataVisibility;
            }
            set
            {
                if (this.inputDataVisibility != value)
                {
                    this.inputDataVisibility = value;
                    this.math_OnResize(this);
                }
            }
        }

        /// <summary>
        /// History step holding two-element copies of the selection and cursor index arrays plus
        /// the optimization setting. The source arrays must have at least two entries. inc is the
        /// copy-loop counter, kept as a field.
        /// </summary>
        private class UnReDO_PlotMemory : HistoryStepEvaluable
        {
            public int[] SelectedTermsIndexes;

            public int[] CurrentTermIndexes;

            public OptimizationType optimize;

            private int inc;

            public UnReDO_PlotMemory(int[] selectedTermsIndexes, int[] currentTermIndexes, OptimizationType optimize)
            {
                this.SelectedTermsIndexes = new int[2];
                this.inc = 1;
                while (this.inc >= 0)
                {
                    this.SelectedTermsIndexes[this.inc] = selectedTermsIndexes[this.inc];
                    this.inc--;
                }
                this.CurrentTermIndexes = new int[2];
                this.inc = 1;
                while (this.inc >= 0)
                {
                    this.CurrentTermIndexes[this.inc] = currentTermIndexes[this.inc];
                    this.inc--;
                }
                this.optimize = optimize;
            }
        }

        /// <summary>
        /// Which dimensions a resize drag changes; None outside a drag.
        /// </summary>
        private enum SizeChangeDirection
        {
            None,
            Horizontal,
            Vertical,
            Both
        }
    }
}
