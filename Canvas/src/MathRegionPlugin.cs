using System;
using System.Windows.Forms;
using TalviMex.Manager;

namespace TalviMex.Control
{
	/// <summary>
	/// The worksheet's own region plug-in: it brings math regions to files and to the clipboard.
	/// </summary>
	internal class MathRegionPlugin : IPluginCustomRegion
	{
		MenuButton[] IPluginCustomRegion.MenuItems
		{
			get { return new MenuButton[0]; }
		}

		DragAndDropFileType[] IPluginCustomRegion.DragAndDropFileTypes
		{
			get { return new DragAndDropFileType[0]; }
		}

		bool IPluginCustomRegion.IsCurrentClipboardSupported
		{
			get
			{
				IDataObject data = Clipboard.GetDataObject();
				return data != null && data.GetDataPresent(DataFormats.UnicodeText);
			}
		}

		RegionBase IPluginCustomRegion.CreateNew()
		{
			return new MathRegion();
		}

		MenuButton[] IPluginCustomRegion.GetContextMenuItems(RegionBase region)
		{
			return new MenuButton[0];
		}

		AssemblyInfo[] IPlugin.Dependences
		{
			get { return new AssemblyInfo[0]; }
		}

		void IPlugin.Initialize()
		{
		}

		void IDisposable.Dispose()
		{
		}
	}
}
