using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TalviMex.Manager;

namespace TalviMex.Control
{
	#region Region plug-ins

	/// <summary>
	/// Plug-in that brings a kind of region to the worksheet.
	/// </summary>
	public interface IPluginCustomRegion : IPlugin
	{
		MenuButton[] MenuItems { get; }
		DragAndDropFileType[] DragAndDropFileTypes { get; }
		bool IsCurrentClipboardSupported { get; }
		RegionBase CreateNew();
		MenuButton[] GetContextMenuItems(RegionBase region);
	}

	/// <summary>
	/// Menu item offered by a region plug-in; "-" is a separator.
	/// </summary>
	public class MenuButton
	{
		private string text;
		private ButtonAction action;
		private List<MenuButton> children = new List<MenuButton>();

		public bool Checked;
		public bool Enabled = true;
		public string SaveFileFilter;
		public Keys ShortcutKey;
		public string ShortcutKeyDisplayString;
		public MenuButtonBehavior Behavior;
		public Image Icon;
		public int Index = -1;

		public MenuButton(string text)
		{
			this.text = text;
		}

		public MenuButton(string text, ButtonAction action)
		{
			this.text = text;
			this.action = action;
		}

		public string Text
		{
			get { return text; }
		}

		public ButtonAction Action
		{
			get { return action; }
		}

		public MenuButton[] Children
		{
			get { return children.ToArray(); }
		}

		public MenuButton AppendChild(MenuButton child)
		{
			children.Add(child);
			return child;
		}

		public MenuButton AppendChild(string text, ButtonAction action)
		{
			return AppendChild(new MenuButton(text, action));
		}
	}

	public class MenuButtonArgs
	{
		private RegionBase currentRegion;
		private string dialogPath;
		private string menuItemText;
		private bool menuItemChecked;

		public MenuButtonArgs(RegionBase currentRegion, string menuItemText, bool menuItemChecked, string dialogPath)
		{
			this.currentRegion = currentRegion;
			this.menuItemText = menuItemText;
			this.menuItemChecked = menuItemChecked;
			this.dialogPath = dialogPath;
		}

		public RegionBase CurrentRegion
		{
			get { return currentRegion; }
			set { currentRegion = value; }
		}

		public string DialogPath
		{
			get { return dialogPath; }
		}

		public string MenuItemText
		{
			get { return menuItemText; }
		}

		public bool MenuItemChecked
		{
			get { return menuItemChecked; }
			set { menuItemChecked = value; }
		}
	}

	public class DragAndDropFileType
	{
		private string[] extensions;
		private DragAndDropAction action;

		public DragAndDropFileType(string[] extensions, DragAndDropAction action)
		{
			this.extensions = extensions;
			this.action = action;
		}

		public string[] Extensions
		{
			get { return extensions; }
		}

		public DragAndDropAction Action
		{
			get { return action; }
		}
	}

	#endregion

	#region File-type plug-ins

	[Flags]
	public enum FileBehavior
	{
		Open = 1,
		Save = 2
	}

	public class FileType
	{
		private string description;
		private string[] extensions;
		private FileBehavior behavior;

		public FileType(string description, string[] extensions, FileBehavior behavior)
		{
			this.description = description;
			this.extensions = extensions;
			this.behavior = behavior;
		}

		public string Description
		{
			get { return description; }
		}

		public string[] Extensions
		{
			get { return extensions; }
		}

		public FileBehavior Behavior
		{
			get { return behavior; }
		}
	}

	public interface IPluginHandleFileTypes : IPlugin
	{
		FileType[] FileTypesHandled { get; }
	}

	public interface IPluginOpenFileTypes : IPlugin
	{
		bool OpenFileType(Stream stream, List<RegionBase> controls, FileContext context);
	}

	public interface IPluginSaveFileTypes : IPlugin
	{
		bool SaveFileType(Stream stream, RegionsEnumerator enumerator, FileContext context);
	}

	/// <summary>
	/// What the worksheet tells a file-type plug-in, and what an opening plug-in tells back.
	/// </summary>
	public class FileContext
	{
		private string fullName;
		public bool infoOnly;
		public bool outside = true;
		public Point CursorLocation;
		public int currentDelta;
		public Point regionsStartPoint;
		public WorksheetEditStatus pageState;
		public string Shortcut;
		public string homeFile;
		public string backFile;
		public Dictionary<string, WorksheetInfo> MetaData = new Dictionary<string, WorksheetInfo>();
		public List<AssemblyInfo> References = new List<AssemblyInfo>();

		public FileContext(string fullName)
		{
			this.fullName = fullName;
		}

		public string FullName
		{
			get { return fullName; }
		}

		/// <summary>
		/// Lower-case extension with the dot.
		/// </summary>
		public string Extension
		{
			get { return Path.GetExtension(fullName).ToLower(); }
		}
	}

	public class FileParsingContext
	{
		public int DecimalPlaces;
		public int ExponentialThreshold;
		public FractionsType FractionType;
		public string Language;
	}

	/// <summary>
	/// Walks the worksheet's regions from top to bottom for a saving plug-in.
	/// </summary>
	public class RegionsEnumerator
	{
		private List<RegionBase> regions;
		private int index = -1;
		private bool filterInvisible;

		public RegionsEnumerator(List<RegionBase> regions)
		{
			this.regions = regions;
		}

		public bool FilterInvisible
		{
			get { return filterInvisible; }
			set { filterInvisible = value; }
		}

		public bool MoveNext()
		{
			do
				index++;
			while (index < regions.Count && filterInvisible && !regions[index].Visible);
			return index < regions.Count;
		}

		public RegionBase Current
		{
			get { return regions[index]; }
		}

		public int CurrentIndex
		{
			get { return index; }
		}

		/// <summary>
		/// Shift of the current region's top from where it shows; the worksheet leaves regions under a
		/// collapsed area in place (they are only hidden), so there is none.
		/// </summary>
		public int TopCorrection
		{
			get { return 0; }
		}

		internal List<RegionBase> Regions
		{
			get { return regions; }
		}
	}

	#endregion
}
