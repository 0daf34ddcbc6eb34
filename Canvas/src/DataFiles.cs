using System;
using TalviMex.Manager;

namespace TalviMex.Control
{
	/// <summary>
	/// What the program knows of its data files, from the file types that the plug-ins declare.
	/// </summary>
	public static class DataFiles
	{
		/// <summary>
		/// Description of the file type of the extension (".sm"), empty if no plug-in declares it.
		/// </summary>
		public static string GetFileTypeDescriptionByExtension(string extension)
		{
			foreach (PluginInfo info in GlobalParams.Plugins)
				if (info.Enabled && info.Plugin is IPluginHandleFileTypes && ((IPluginHandleFileTypes)info.Plugin).FileTypesHandled != null)
					foreach (FileType type in ((IPluginHandleFileTypes)info.Plugin).FileTypesHandled)
						if (Array.IndexOf(type.Extensions, extension.ToLower()) >= 0)
							return type.Description;
			return string.Empty;
		}
	}
}
