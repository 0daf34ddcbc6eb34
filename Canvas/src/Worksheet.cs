using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TalviMex.Manager;

namespace TalviMex.Control
{
	/// <summary>
	/// The worksheet: a page of regions drawn in order, with a caret where the next region goes.
	/// </summary>
	public class Worksheet : ScrollableControl
	{
		#region Fields

		private static PluginInfo mathPlugin;
		private static string clipboardFormat = "TalviMex.Regions";

		private List<RegionBase> regions = new List<RegionBase>();
		private RegionBase current;
		private bool selected;
		private Point caret = new Point(GlobalParams.CanvasGridSize, GlobalParams.CanvasGridSize);
		private Point mouseDown;
		private bool moving;
		private List<HistoryEntry> undo = new List<HistoryEntry>();
		private List<HistoryEntry> redo = new List<HistoryEntry>();
		private bool recording = true;
		private List<string> bookPages = new List<string>();
		private string homeFile;
		private string backFile;
		private Timer rest = new Timer();
		private Bitmap tooltip;
		private Point tooltipAt;

		private Dictionary<string, WorksheetInfo> metaData = new Dictionary<string, WorksheetInfo>();
		/// <summary>
		/// Shortcut of the page, as the file keeps it.
		/// </summary>
		public string Shortcut;
		public WorksheetEditStatus pageState = WorksheetEditStatus.Editable;
		/// <summary>
		/// [0] the file's name with extension, [1] its full path (empty while unsaved).
		/// </summary>
		public string[] title = new string[] { string.Empty, string.Empty };

		public event StatusEventHandler StatusChanged;

		#endregion

		public Worksheet()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint |
				ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
			BackColor = GlobalParams.ControlColors[2];
			AutoScroll = true;
			AllowDrop = true;
			rest.Interval = SystemInformation.MouseHoverTime;
			rest.Tick += new EventHandler(rest_Tick);
		}

		#region Static members for the plug-ins

		/// <summary>
		/// Region plug-ins: the worksheet's own math region first, then those among GlobalParams.Plugins.
		/// </summary>
		public static IEnumerable<PluginInfo> CustomRegionPlugins
		{
			get
			{
				if (mathPlugin == null)
				{
					AssemblyName name = typeof(Worksheet).Assembly.GetName();
					mathPlugin = new PluginInfo(new MathRegionPlugin(), new AssemblyInfo(name.Name, name.Version, Guid.Empty), typeof(Worksheet).Assembly.Location);
				}
				List<PluginInfo> plugins = new List<PluginInfo>();
				plugins.Add(mathPlugin);
				foreach (PluginInfo info in GlobalParams.Plugins)
					if (info.Plugin is IPluginCustomRegion)
						plugins.Add(info);
				return plugins;
			}
		}

		/// <summary>
		/// Name of the file element of a region or region plug-in: its assembly's file name in lower
		/// case, without a trailing "region" (TextRegion.dll gives "text").
		/// </summary>
		public static string AssemblyFileName(object value)
		{
			if (value is PluginInfo)
				value = ((PluginInfo)value).Plugin;
			string name = Path.GetFileNameWithoutExtension(value.GetType().Assembly.Location).ToLower();
			if (name.EndsWith("region") && name.Length > 6)
				name = name.Substring(0, name.Length - 6);
			return name;
		}

		/// <summary>
		/// Whether a region above the index defines the term (a variable or function of that name).
		/// </summary>
		public static bool IsDefinedByUser(RegionsEnumerator regions, Term term, int index)
		{
			for (int i = 0; i < index && i < regions.Regions.Count; i++)
			{
				RegionEvaluable region = regions.Regions[i] as RegionEvaluable;
				if (region == null || region.Terms == null || region.Terms.Length < 3)
					continue;
				Term last = region.Terms[region.Terms.Length - 1];
				if (last.Type != TermType.Operator || (last.Text != Operator.Definition && last.Text != Operator.DefinitionOld))
					continue;
				Term[] name = TalviMex.Manager.Expression.Split(region.Terms, region.Terms.Length - 1)[0];
				if (name.Length > 0 && name[name.Length - 1].Text == term.Text)
					return true;
			}
			return false;
		}

		private static IPluginCustomRegion PluginOf(RegionBase region)
		{
			foreach (PluginInfo info in CustomRegionPlugins)
				if (info.Enabled && AssemblyFileName(info.Plugin) == AssemblyFileName(region))
					return (IPluginCustomRegion)info.Plugin;
			return null;
		}

		#endregion

		#region Document

		public Dictionary<string, WorksheetInfo> MetaData
		{
			get { return metaData; }
			set { metaData = value; }
		}

		public string Title
		{
			get { return title[0]; }
		}

		public string FileName
		{
			get { return title[1]; }
		}

		/// <summary>
		/// The regions of the page in their order.
		/// </summary>
		public List<RegionBase> Regions
		{
			get { return regions; }
		}

		/// <summary>
		/// The region being edited, or null.
		/// </summary>
		public RegionBase CurrentRegion
		{
			get { return current; }
			set { SetCurrent(value); }
		}

		#endregion

		#region Files

		private static IEnumerable<T> EnabledPlugins<T>() where T : class
		{
			List<T> plugins = new List<T>();
			foreach (PluginInfo info in GlobalParams.Plugins)
				if (info.Enabled && info.Plugin is T)
					plugins.Add(info.Plugin as T);
			return plugins;
		}

		/// <summary>
		/// Opens a file through the first file-type plug-in that takes it: as the new page, or
		/// (asNew false) inserted at the caret; infoOnly reads only its settings and metadata.
		/// </summary>
		public bool OpenXML(string fileName, bool infoOnly, bool asNew)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				return Open(stream, fileName, infoOnly, asNew);
		}

		/// <summary>
		/// Opens a file as the new page.
		/// </summary>
		public bool Open(string fileName)
		{
			bool opened = OpenXML(fileName, false, true);
			if (opened)
				bookPages.Clear();
			return opened;
		}

		private bool Open(Stream stream, string fileName, bool infoOnly, bool asNew)
		{
			List<RegionBase> list = new List<RegionBase>();
			FileContext context = new FileContext(fileName);
			context.infoOnly = infoOnly;
			context.outside = asNew;
			context.CursorLocation = caret;
			foreach (IPluginOpenFileTypes plugin in EnabledPlugins<IPluginOpenFileTypes>())
			{
				stream.Position = 0;
				try
				{
					if (!plugin.OpenFileType(stream, list, context))
						continue;
				}
				catch (Exception e)
				{
					OnStatusChanged(null, e.Message);
					return false;
				}
				if (asNew)
				{
					metaData = context.MetaData;
					pageState = context.pageState;
					Shortcut = context.Shortcut;
					homeFile = context.homeFile;
					backFile = context.backFile;
					title = new string[] { Path.GetFileName(fileName), Path.GetFullPath(fileName) };
				}
				if (infoOnly)
					return true;
				if (asNew)
				{
					foreach (RegionBase region in regions)
						region.Dispose();
					regions.Clear();
					undo.Clear();
					redo.Clear();
					current = null;
					caret = new Point(GlobalParams.CanvasGridSize, GlobalParams.CanvasGridSize);
				}
				foreach (RegionBase region in list)
				{
					if (region is RegionTranslatable)
						((RegionTranslatable)region).SetCurrentValue();
					AddRegion(region, !asNew);
				}
				Collapse();
				ReCalc();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Saves the page through the first file-type plug-in that takes the file's extension.
		/// </summary>
		public bool Save(string fileName)
		{
			MemoryStream stream = new MemoryStream();
			if (!Save(stream, fileName, regions, true, Point.Empty))
				return false;
			File.WriteAllBytes(fileName, stream.ToArray());
			title = new string[] { Path.GetFileName(fileName), Path.GetFullPath(fileName) };
			return true;
		}

		private bool Save(Stream stream, string fileName, List<RegionBase> list, bool outside, Point start)
		{
			FileContext context = new FileContext(fileName);
			context.outside = outside;
			context.regionsStartPoint = start;
			context.pageState = pageState;
			context.Shortcut = Shortcut;
			context.MetaData = metaData;
			foreach (RegionBase region in list)
				if (region is RegionEvaluable)
					foreach (AssemblyInfo info in ((RegionEvaluable)region).Dependences)
						if (!context.References.Contains(info))
							context.References.Add(info);
			try
			{
				foreach (IPluginSaveFileTypes plugin in EnabledPlugins<IPluginSaveFileTypes>())
					if (plugin.SaveFileType(stream, new RegionsEnumerator(list), context))
						return true;
			}
			catch (Exception e)
			{
				OnStatusChanged(null, e.Message);
			}
			return false;
		}

		/// <summary>
		/// Opens a linked page (relative to this page's folder) and remembers this one for "BACK".
		/// </summary>
		internal void OpenLink(string link)
		{
			string folder = string.IsNullOrEmpty(FileName) ? GlobalParams.ApplicationPath : Path.GetDirectoryName(FileName);
			string page = Path.Combine(folder, link);
			string from = FileName;
			if (File.Exists(page) && OpenXML(page, false, true))
				bookPages.Add(from);
		}

		#endregion

		#region Regions

		/// <summary>
		/// Puts a region on the page: at the caret when it has no place yet, else where it stands.
		/// </summary>
		public void InsertRegion(RegionBase region)
		{
			LeaveRegion();
			AddRegion(region, true);
			SetCurrent(region);
			Collapse();
			ReCalc();
		}

		private void AddRegion(RegionBase region, bool atCaret)
		{
			if (atCaret && region.Location == Point.Empty)
				region.Location = caret;
			region.SetOwner(this);
			region.historyChanged += new RegionEventHandler(region_historyChanged);
			region.OnResize += new RegionEventHandler(region_OnResize);
			if (region is RegionEvaluable)
				((RegionEvaluable)region).onEvaluationRequest += new EvaluateActionEventHandler(region_onEvaluationRequest);
			regions.Add(region);
			region.PrePainter();
			recording = false;
			region.HistoryManager("");
			recording = true;
			PushHistory(new HistoryEntry(HistoryKind.Add, region, regions.Count - 1));
			UpdateExtent();
			Invalidate();
		}

		private void RemoveRegion(RegionBase region)
		{
			int index = regions.IndexOf(region);
			if (index < 0)
				return;
			regions.RemoveAt(index);
			if (current == region)
				SetCurrent(null);
			PushHistory(new HistoryEntry(HistoryKind.Remove, region, index));
			ReCalc();
			Invalidate();
		}

		/// <summary>
		/// A region moved by the mouse: its new place is one step of undo.
		/// </summary>
		private void MoveRegion(RegionBase region)
		{
			region.HistoryManager("location");
			UpdateExtent();
			ReCalc();
			Invalidate();
		}

		private void SetCurrent(RegionBase region)
		{
			if (current != null && current != region)
			{
				current.Focused = false;
				if (current.IsEmpty() && regions.Contains(current) && !(current is AreaRegion))
				{
					RegionBase empty = current;
					current = null;
					RemoveRegion(empty);
				}
			}
			current = region;
			selected = false;
			if (region != null)
			{
				region.Focused = true;
				caret = region.Location;
				UpdateExtent();
				if (!new Rectangle(-AutoScrollPosition.X, -AutoScrollPosition.Y, ClientSize.Width, ClientSize.Height).Contains(caret))
					AutoScrollPosition = new Point(caret.X - GlobalParams.CanvasGridSize, caret.Y - GlobalParams.CanvasGridSize);
			}
			Invalidate();
		}

		private RegionBase RegionAt(Point point)
		{
			for (int i = regions.Count - 1; i >= 0; i--)
				if (regions[i].Visible && new Rectangle(regions[i].Location, regions[i].Size).Contains(point))
					return regions[i];
			return null;
		}

		/// <summary>
		/// Hides the regions inside collapsed areas (up to the area's terminator), nested areas too.
		/// </summary>
		private void Collapse()
		{
			bool hidden = false;
			Stack<bool> outer = new Stack<bool>();
			foreach (RegionBase region in regions)
			{
				if (region is AreaRegion)
				{
					AreaRegion area = (AreaRegion)region;
					if (area.Top && !area.Single)
					{
						region.Visible = !hidden;
						outer.Push(hidden);
						hidden = hidden || area.Collapsed;
						continue;
					}
					else if (!area.Single)
					{
						region.Visible = !hidden;
						hidden = outer.Count > 0 && outer.Pop();
						continue;
					}
				}
				region.Visible = !hidden;
			}
			Invalidate();
		}

		private void UpdateExtent()
		{
			Size extent = Size.Empty;
			foreach (RegionBase region in regions)
				extent = new Size(System.Math.Max(extent.Width, region.Location.X + region.Size.Width), System.Math.Max(extent.Height, region.Location.Y + region.Size.Height));
			AutoScrollMinSize = extent;
		}

		private void region_OnResize(RegionBase sender)
		{
			UpdateExtent();
		}

		private void region_historyChanged(RegionBase sender)
		{
			if (regions.Contains(sender))
				PushHistory(new HistoryEntry(HistoryKind.Step, sender, 0));
		}

		private void region_onEvaluationRequest(CalculateType type, RegionEvaluable sender, bool localEvaluation)
		{
			Evaluate();
		}

		#endregion

		#region Undo/redo

		private enum HistoryKind
		{
			Step,
			Add,
			Remove
		}

		private class HistoryEntry
		{
			public HistoryKind Kind;
			public RegionBase Region;
			public int Index;

			public HistoryEntry(HistoryKind kind, RegionBase region, int index)
			{
				Kind = kind;
				Region = region;
				Index = index;
			}
		}

		private void PushHistory(HistoryEntry entry)
		{
			if (!recording)
				return;
			undo.Add(entry);
			redo.Clear();
		}

		public void Undo()
		{
			if (undo.Count == 0)
				return;
			HistoryEntry entry = undo[undo.Count - 1];
			undo.RemoveAt(undo.Count - 1);
			recording = false;
			if (entry.Kind == HistoryKind.Step)
				entry.Region.Undo();
			else if (entry.Kind == HistoryKind.Add)
				RemoveRegion(entry.Region);
			else
				regions.Insert(System.Math.Min(entry.Index, regions.Count), entry.Region);
			recording = true;
			redo.Add(entry);
			AfterHistory(entry);
		}

		public void Redo()
		{
			if (redo.Count == 0)
				return;
			HistoryEntry entry = redo[redo.Count - 1];
			redo.RemoveAt(redo.Count - 1);
			recording = false;
			if (entry.Kind == HistoryKind.Step)
				entry.Region.Redo();
			else if (entry.Kind == HistoryKind.Add)
				regions.Insert(System.Math.Min(entry.Index, regions.Count), entry.Region);
			else
				RemoveRegion(entry.Region);
			recording = true;
			undo.Add(entry);
			AfterHistory(entry);
		}

		private void AfterHistory(HistoryEntry entry)
		{
			if (current != null && !regions.Contains(current))
				current = null;
			entry.Region.PrePainter();
			UpdateExtent();
			ReCalc();
			Invalidate();
		}

		#endregion

		#region Commands

		/// <summary>
		/// Text typed or sent by a key panel or dialog goes into the current region (a new math region
		/// at the caret if there is none); command words act on the page.
		/// </summary>
		public void Insert(string value)
		{
			switch (value)
			{
				case "MB":
					OpenBook(BookHome);
					return;
				case "MBH":
					OpenBook(string.IsNullOrEmpty(homeFile) || string.IsNullOrEmpty(FileName) ? BookHome : Path.Combine(Path.GetDirectoryName(FileName), homeFile));
					return;
				case "COPY":
					Copy();
					return;
				case "CUT":
					if (!Copy())
						return;
					// Selected text is cut by the region itself; otherwise the region is.
					if (!selected && current.GetSelectionStatus() == RegionSelectionStatus.Text)
						break;
					Delete();
					return;
				case "PASTE":
					Paste();
					return;
				case "UNDO":
					Undo();
					return;
				case "REDO":
					Redo();
					return;
				case "\r":
				case "ENTER":
					if (current == null)
						caret.Y += GlobalParams.CanvasGridSize * 3;
					LeaveRegion();
					return;
			}
			if (value == "BACK" && bookPages.Count > 0 && (current == null || pageState == WorksheetEditStatus.NotEditable))
			{
				string page = bookPages[bookPages.Count - 1];
				bookPages.RemoveAt(bookPages.Count - 1);
				if (!string.IsNullOrEmpty(page))
					OpenXML(page, false, true);
				return;
			}
			if (value == "DELETE" && (selected || (current != null && current.IsEmpty())))
			{
				Delete();
				return;
			}
			if (current == null && value.Length > 1 && value.ToUpper() == value && char.IsUpper(value[0]))
			{
				MoveCaret(value);
				return;
			}
			if (pageState == WorksheetEditStatus.NotEditable)
				return;
			if (current == null)
				InsertRegion(new MathRegion());
			if (current.IsEmpty() && value == "BACK")
			{
				Delete();
				return;
			}
			current.OnCommandSend(value);
			UpdateExtent();
			ReCalc();
		}

		/// <summary>
		/// Leaves the current region, the caret going below it.
		/// </summary>
		private void LeaveRegion()
		{
			if (current != null)
				caret = new Point(current.Location.X, GlobalParams.SnapToGrid(current.Location.Y + current.Size.Height) + GlobalParams.CanvasGridSize);
			SetCurrent(null);
		}

		private void MoveCaret(string command)
		{
			int step = GlobalParams.CanvasGridSize;
			if (command == "LEFT")
				caret.X = System.Math.Max(0, caret.X - step);
			else if (command == "RIGHT")
				caret.X += step;
			else if (command == "UP")
				caret.Y = System.Math.Max(0, caret.Y - step);
			else if (command == "DOWN")
				caret.Y += step;
			Invalidate();
		}

		private string BookHome
		{
			get { return Path.Combine(Path.Combine(GlobalParams.ApplicationPath, "book"), "index.sm"); }
		}

		private void OpenBook(string page)
		{
			string from = FileName;
			if (OpenXML(page, false, true))
			{
				bookPages.Add(from);
				pageState = WorksheetEditStatus.NotEditable;
			}
		}

		/// <summary>
		/// Deletes the current region.
		/// </summary>
		public void Delete()
		{
			if (current != null)
				RemoveRegion(current);
		}

		/// <summary>
		/// Copies the selected text of the current region, or the region itself, to the clipboard.
		/// </summary>
		public bool Copy()
		{
			if (current == null)
				return false;
			if (!selected && current.GetSelectionStatus() == RegionSelectionStatus.Text)
				return current.Copy();
			DataObject data = new DataObject();
			data.SetData(DataFormats.UnicodeText, current.ToString());
			MemoryStream stream = new MemoryStream();
			if (Save(stream, "clipboard.sm", new List<RegionBase>(new RegionBase[] { current }), false, current.Location))
				data.SetData(clipboardFormat, System.Text.Encoding.UTF8.GetString(stream.ToArray()));
			Clipboard.SetDataObject(data, true);
			return true;
		}

		/// <summary>
		/// Pastes regions copied by the worksheet, or text into the current region, or a new region of
		/// the first plug-in that takes what the clipboard holds; false if nothing could be pasted.
		/// </summary>
		public bool Paste()
		{
			IDataObject data = Clipboard.GetDataObject();
			if (data == null || data.GetFormats().Length == 0)
				return false;
			if (data.GetDataPresent(clipboardFormat))
			{
				byte[] xml = System.Text.Encoding.UTF8.GetBytes((string)data.GetData(clipboardFormat));
				LeaveRegion();
				if (Open(new MemoryStream(xml), "clipboard.sm", false, false))
					return true;
			}
			if (current != null && current.Paste())
			{
				ReCalc();
				return true;
			}
			foreach (PluginInfo info in CustomRegionPlugins)
			{
				IPluginCustomRegion plugin = (IPluginCustomRegion)info.Plugin;
				if (info.Enabled && plugin.IsCurrentClipboardSupported)
				{
					RegionBase region = plugin.CreateNew();
					InsertRegion(region);
					if (region.Paste())
						return true;
					RemoveRegion(region);
				}
			}
			return false;
		}

		/// <summary>
		/// Evaluates the evaluable regions from top to bottom with one store of definitions.
		/// </summary>
		public void Evaluate()
		{
			List<RegionBase> order = new List<RegionBase>(regions);
			order.Sort(delegate(RegionBase a, RegionBase b)
			{
				int c = a.Location.Y.CompareTo(b.Location.Y);
				return c != 0 ? c : a.Location.X.CompareTo(b.Location.X);
			});
			Store store = new Store();
			bool skip = false;
			foreach (RegionBase region in order)
			{
				if (region is AreaRegion && !((AreaRegion)region).Single)
					skip = ((AreaRegion)region).Top && !((AreaRegion)region).Evaluable;
				RegionEvaluable evaluable = region as RegionEvaluable;
				if (evaluable == null || skip || !evaluable.Evaluable)
					continue;
				evaluable.InEvaluation = true;
				evaluable.Evaluate(store);
				evaluable.InEvaluation = false;
				evaluable.PrePainter();
			}
			UpdateExtent();
			Invalidate();
		}

		private void ReCalc()
		{
			if (GlobalParams.IsAutoReCalc)
				Evaluate();
		}

		#endregion

		#region Region plug-in menus

		/// <summary>
		/// The insert menu items of the region plug-ins, ready for a main menu.
		/// </summary>
		public MenuItem[] GetInsertMenuItems()
		{
			List<MenuItem> items = new List<MenuItem>();
			foreach (PluginInfo info in CustomRegionPlugins)
				if (info.Enabled && ((IPluginCustomRegion)info.Plugin).MenuItems != null)
					foreach (MenuButton button in ((IPluginCustomRegion)info.Plugin).MenuItems)
						items.Add(ToMenuItem(button, null));
			return items.ToArray();
		}

		/// <summary>
		/// Runs a plug-in's menu button for the region (null for an insert item); a region that the
		/// action returns and that is not yet on the page is placed at the caret.
		/// </summary>
		public void MenuButtonClick(MenuButton button, RegionBase region)
		{
			string path = null;
			if (!string.IsNullOrEmpty(button.SaveFileFilter))
				using (SaveFileDialog dialog = new SaveFileDialog())
				{
					dialog.Filter = button.SaveFileFilter;
					if (dialog.ShowDialog() != DialogResult.OK)
						return;
					path = dialog.FileName;
				}
			MenuButtonArgs args = new MenuButtonArgs(region, button.Text, button.Checked, path);
			button.Action(args);
			button.Checked = args.MenuItemChecked;
			if (args.CurrentRegion != null && !regions.Contains(args.CurrentRegion))
				InsertRegion(args.CurrentRegion);
			Invalidate();
		}

		/// <summary>
		/// Runs the enabled button (or enabled child) whose shortcut is the key; false if there is none.
		/// </summary>
		private bool RunShortcut(MenuButton[] buttons, Keys key, RegionBase region)
		{
			if (buttons != null)
				foreach (MenuButton button in buttons)
				{
					if (button.Enabled && button.ShortcutKey == key)
					{
						MenuButtonClick(button, region);
						return true;
					}
					if (button.Enabled && RunShortcut(button.Children, key, region))
						return true;
				}
			return false;
		}

		private MenuItem ToMenuItem(MenuButton button, RegionBase region)
		{
			MenuItem item = new MenuItem(button.Text);
			item.Checked = button.Checked;
			item.Enabled = button.Enabled;
			foreach (MenuButton child in button.Children)
				item.MenuItems.Add(ToMenuItem(child, region));
			if (button.Action != null)
				item.Click += delegate { MenuButtonClick(button, region); };
			return item;
		}

		#endregion

		#region Painting and input

		/// <summary>
		/// Asks for a repaint; safe from any thread.
		/// </summary>
		internal void RePaint()
		{
			if (IsHandleCreated && InvokeRequired)
				BeginInvoke(new MethodInvoker(Invalidate));
			else
				Invalidate();
		}

		/// <summary>
		/// Raises StatusChanged on the thread of the worksheet.
		/// </summary>
		internal void OnStatusChanged(RegionBase region, string message)
		{
			if (IsHandleCreated && InvokeRequired)
				BeginInvoke(new StatusEventHandler(OnStatusChanged), region, message);
			else if (StatusChanged != null)
				StatusChanged(region, message);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Point scroll = AutoScrollPosition;
			foreach (RegionBase region in regions)
			{
				if (!region.Visible)
					continue;
				Rectangle bounds = new Rectangle(region.Location.X + scroll.X, region.Location.Y + scroll.Y, region.Size.Width, region.Size.Height);
				if (!bounds.IntersectsWith(e.ClipRectangle))
					continue;
				region.OnPaint(new PaintEventArgs(e.Graphics, bounds));
				if (region == current && selected)
					using (Pen pen = new Pen(GlobalParams.ControlColors[3]))
						e.Graphics.DrawRectangle(pen, bounds.X - 1, bounds.Y - 1, bounds.Width + 1, bounds.Height + 1);
			}
			if (current == null && pageState == WorksheetEditStatus.Editable)
				using (Pen pen = new Pen(GlobalParams.ControlColors[4]))
				{
					int x = caret.X + scroll.X, y = caret.Y + scroll.Y, d = GlobalParams.CanvasGridSize / 2;
					e.Graphics.DrawLine(pen, x - d, y, x + d, y);
					e.Graphics.DrawLine(pen, x, y - d, x, y + d);
				}
			if (tooltip != null)
				e.Graphics.DrawImage(tooltip, System.Math.Max(0, System.Math.Min(tooltipAt.X, ClientSize.Width - tooltip.Width)), tooltipAt.Y + Cursor.Size.Height);
		}

		private Point ToPage(Point point)
		{
			return new Point(point.X - AutoScrollPosition.X, point.Y - AutoScrollPosition.Y);
		}

		private MouseEventArgs ToRegion(MouseEventArgs e, RegionBase region)
		{
			Point page = ToPage(e.Location);
			return new MouseEventArgs(e.Button, e.Clicks, page.X - region.Location.X, page.Y - region.Location.Y, e.Delta);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			Point page = ToPage(e.Location);
			RegionBase region = RegionAt(page);
			mouseDown = page;
			moving = false;
			if (region == null)
			{
				SetCurrent(null);
				caret = new Point(GlobalParams.SnapToGrid(page.X), GlobalParams.SnapToGrid(page.Y));
				return;
			}
			if (region != current)
				SetCurrent(region);
			selected = (ModifierKeys & Keys.Shift) == Keys.Shift;
			if (e.Button == MouseButtons.Right)
			{
				ShowContextMenu(region, e.Location);
				return;
			}
			if (region is AreaRegion)
			{
				((AreaRegion)region).Collapsed = !((AreaRegion)region).Collapsed;
				Collapse();
				return;
			}
			region.OnMouseDown(ToRegion(e, region));
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Point page = ToPage(e.Location);
			if (RegionAt(page) != RegionAt(ToPage(tooltipAt)))
				HideTooltip();
			if (tooltip == null)
			{
				tooltipAt = e.Location;
				rest.Stop();
				rest.Start();
			}
			RegionBase region = current != null && e.Button != MouseButtons.None ? current : RegionAt(page);
			if (region == null)
			{
				Cursor = Cursors.Default;
				return;
			}
			if (e.Button == MouseButtons.Left && region == current && (selected || region is MathRegion) &&
				(moving || System.Math.Abs(page.X - mouseDown.X) + System.Math.Abs(page.Y - mouseDown.Y) > 4))
			{
				moving = true;
				region.Location = new Point(System.Math.Max(0, region.Location.X + page.X - mouseDown.X), System.Math.Max(0, region.Location.Y + page.Y - mouseDown.Y));
				mouseDown = page;
				Invalidate();
				return;
			}
			region.OnMouseMove(ToRegion(e, region));
			switch (region.GetCursorType(ToRegion(e, region)))
			{
				case CursorType.Insertion:
					Cursor = Cursors.IBeam;
					break;
				case CursorType.SizeNWSE:
					Cursor = Cursors.SizeNWSE;
					break;
				case CursorType.SizeNS:
					Cursor = Cursors.SizeNS;
					break;
				case CursorType.SizeWE:
					Cursor = Cursors.SizeWE;
					break;
				default:
					Cursor = Cursors.Default;
					break;
			}
		}

		/// <summary>
		/// The mouse rests: a region with a tooltip shows it below the mouse.
		/// </summary>
		private void rest_Tick(object sender, EventArgs e)
		{
			rest.Stop();
			IRegionWithTooltip region = RegionAt(ToPage(tooltipAt)) as IRegionWithTooltip;
			if (region != null && region.TryGetTooltip(out tooltip))
				Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			HideTooltip();
		}

		private void HideTooltip()
		{
			rest.Stop();
			tooltip = null;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (current == null)
				return;
			if (moving)
			{
				moving = false;
				MoveRegion(current);
				return;
			}
			current.OnMouseUp(ToRegion(e, current));
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (current == null || !current.OnMouseWheel(ToRegion(e, current), e.Delta))
				base.OnMouseWheel(e);
		}

		private void ShowContextMenu(RegionBase region, Point point)
		{
			IPluginCustomRegion plugin = PluginOf(region);
			MenuButton[] buttons = plugin == null ? null : plugin.GetContextMenuItems(region);
			if (buttons == null || buttons.Length == 0)
				return;
			ContextMenu menu = new ContextMenu();
			foreach (MenuButton button in buttons)
				menu.MenuItems.Add(ToMenuItem(button, region));
			menu.Show(this, point);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			GlobalParams.IsCtrlKeyPressed = e.Control;
			GlobalParams.IsShiftKeyPressed = e.Shift;
			GlobalParams.IsAltKeyPressed = e.Alt;
			HideTooltip();
			IPluginCustomRegion plugin = current == null ? null : PluginOf(current);
			if (plugin != null && (RunShortcut(plugin.GetContextMenuItems(current), e.KeyData, current) || RunShortcut(plugin.MenuItems, e.KeyData, null)))
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				return;
			}
			string command = null;
			if (e.Control)
			{
				switch (e.KeyCode)
				{
					case Keys.C: command = "COPY"; break;
					case Keys.X: command = "CUT"; break;
					case Keys.V: command = "PASTE"; break;
					case Keys.Z: command = "UNDO"; break;
					case Keys.Y: command = "REDO"; break;
				}
			}
			else
			{
				switch (e.KeyCode)
				{
					case Keys.Back: command = "BACK"; break;
					case Keys.Delete: command = "DELETE"; break;
					case Keys.Left: command = "LEFT"; break;
					case Keys.Right: command = "RIGHT"; break;
					case Keys.Up: command = "UP"; break;
					case Keys.Down: command = "DOWN"; break;
					case Keys.Home: command = "HOME"; break;
					case Keys.End: command = "END"; break;
					case Keys.Enter: command = "ENTER"; break;
					case Keys.Escape:
						if (current != null)
							selected = !selected;
						Invalidate();
						break;
				}
			}
			if (command != null)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				Insert(command);
			}
			else if (current != null && e.Alt)
				current.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			GlobalParams.IsCtrlKeyPressed = e.Control;
			GlobalParams.IsShiftKeyPressed = e.Shift;
			GlobalParams.IsAltKeyPressed = e.Alt;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!char.IsControl(e.KeyChar))
				Insert(e.KeyChar.ToString());
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;
		}

		/// <summary>
		/// A dropped file becomes the region of the plug-in that takes its extension.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (files == null)
				return;
			Point point = PointToClient(new Point(e.X, e.Y));
			caret = ToPage(point);
			foreach (string file in files)
				foreach (PluginInfo info in CustomRegionPlugins)
					if (info.Enabled && ((IPluginCustomRegion)info.Plugin).DragAndDropFileTypes != null)
						foreach (DragAndDropFileType type in ((IPluginCustomRegion)info.Plugin).DragAndDropFileTypes)
							if (Array.IndexOf(type.Extensions, Path.GetExtension(file).ToLower()) >= 0)
							{
								SetCurrent(null);
								InsertRegion(type.Action(file));
							}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				rest.Dispose();
				foreach (RegionBase region in regions)
					region.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}

	/// <summary>
	/// Metadata of a worksheet in one language.
	/// </summary>
	public class WorksheetInfo
	{
		public string Title = string.Empty;
		public string Author = string.Empty;
		public string Translator = string.Empty;
		public string Description = string.Empty;
		public string Company = string.Empty;
		public string Keywords = string.Empty;

		public WorksheetInfo()
		{
		}

		public WorksheetInfo(WorksheetInfo value)
			: this(value.Title, value.Author, value.Translator, value.Description, value.Company, value.Keywords)
		{
		}

		public WorksheetInfo(string title, string author, string translator, string description, string company, string keywords)
		{
			Title = title;
			Author = author;
			Translator = translator;
			Description = description;
			Company = company;
			Keywords = keywords;
		}
	}
}
