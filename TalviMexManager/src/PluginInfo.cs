/*
 * Finds add-in assemblies in the plugins folder and creates one IPlugin for each type implementing
 * the plugin interface. Each instance is wrapped with its assembly metadata and file path in a
 * PluginInfo. After a file is loaded, each plugin's declared dependencies are checked against the
 * program, the other plugins from that same file and the other plugin files of its folder. The
 * user can then accept a plugin despite warnings or have it disabled. GetPluginsHash sums up the
 * set in GlobalParams.Plugins as one string.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace TalviMex.Manager
{
    /// <summary>
    /// One loaded plugin: plugin, metadata and location are fixed at construction, only Enabled can
    /// change later, and every entry starts enabled.
    /// </summary>
    public sealed class PluginInfo
    {
        private IPlugin _plugin;
        private AssemblyInfo _info;
        private string _location;
        private bool _enabled;

        public PluginInfo(IPlugin plugin, AssemblyInfo info, string location)
        {
            Plugin = plugin;
            Info = info;
            Location = location;

            Enabled = true;
        }

        public IPlugin Plugin
        {
            get { return _plugin; }
            private set { _plugin = value; }
        }
        public AssemblyInfo Info
        {
            get { return _info; }
            private set { _info = value; }
        }
        public string Location
        {
            get { return _location; }
            private set { _location = value; }
        }
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }

    public sealed class PluginsManager
    {
        public static List<PluginInfo> Load(string path)
        {
            List<PluginInfo> plugs = new List<PluginInfo>();

            // Joined by plain concatenation, so the caller's path must already end where the
            // folder name can follow.
            path += GlobalParams.PluginsFolder;
            DirectoryInfo dir = new DirectoryInfo(path);
            // A missing folder gives an empty list; each matching file adds zero or more entries.
            if (dir.Exists)
            {
                string[] files = Directory.GetFiles(path, GlobalParams.PluginsFilter);
                foreach (string file in files)
                {
                    plugs.AddRange(LoadOne(file));
                }
            }

            return plugs;
        }
        public static IEnumerable<PluginInfo> LoadOne(string fileName)
        {
            List<PluginInfo> plugs = new List<PluginInfo>();

            try
            {
                Assembly assembly = Assembly.LoadFrom(fileName);
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (Type t in type.GetInterfaces())
                    {
                        // The interface type is resolved by name on every comparison; the break
                        // below stops after the first match, so a type yields at most one plugin.
                        if (t.Equals(Type.GetType(GlobalParams.PluginInterfaceName)))
                        {
                            if (GlobalParams.Debug)
                                GlobalParams.AppendToLog("Info: Loading plugin: " + assembly.FullName + ".", "Plugins load");

                            IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
                            // Initialize runs before the metadata is read, so an exception from it
                            // ends the scan of this file in the catch below.
                            plugin.Initialize();

                            Guid guid = new Guid();
                            string title = string.Empty;
                            string description = string.Empty;
                            string company = string.Empty;
                            // Attributes the assembly lacks leave an empty Guid or empty strings
                            // in the metadata.
                            object[] attributes = assembly.GetCustomAttributes(typeof(GuidAttribute), false);
                            if (attributes.Length > 0)
                                guid = new Guid(((GuidAttribute)attributes[0]).Value);
                            attributes = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                            if (attributes.Length > 0)
                                title = ((AssemblyTitleAttribute)attributes[0]).Title;
                            attributes = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                            if (attributes.Length > 0)
                                description = ((AssemblyDescriptionAttribute)attributes[0]).Description;
                            attributes = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                            if (attributes.Length > 0)
                                company = ((AssemblyCompanyAttribute)attributes[0]).Company;

                            plugs.Add(new PluginInfo(plugin, new AssemblyInfo(title, description, company, assembly.GetName().Version, guid), fileName));
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including loading or construction, is shown to the user and not
                // rethrown; plugins already gathered from this file still go through the checks
                // and are returned.
                MessageBox.Show(EvaluationException.GetErrorText(Errors.PluginCannotBeEnabled) + Environment.NewLine + ex.Message);
            }

            foreach (PluginInfo p in plugs)
            {
                List<string> alerts = new List<string>();

                // A dependency is either the program itself, matched by public Guid with a version
                // check, or another plugin; that search covers plugs, the plugins from this same
                // file, and then the assemblies of the other plugin files in its folder.
                foreach (AssemblyInfo req in p.Plugin.Dependences)
                {
                    if (req.PublicGuid == GlobalParams.Info.PublicGuid)
                    {
                        if (req.Version > GlobalParams.Info.Version)
                            alerts.Add(string.Format(EvaluationException.GetErrorText(Errors.PluginRequiresNewerProgram), p.Info.Title, req.Title, req.Version.ToString()));

                        continue;
                    }

                    bool found = false;
                    foreach (PluginInfo p2 in plugs)
                    {
                        if (p2 != p && req.PublicGuid == p2.Info.PublicGuid)
                        {
                            found = true;

                            if (req.Version > p2.Info.Version)
                                alerts.Add(string.Format(EvaluationException.GetErrorText(Errors.PluginRequiresNewerPlugin), p.Info.Title, req.Title, req.Version.ToString()));

                            break;
                        }
                    }

                    Assembly other = found ? null : FolderAssembly(fileName, req.PublicGuid);
                    if (other != null)
                    {
                        found = true;

                        if (req.Version > other.GetName().Version)
                            alerts.Add(string.Format(EvaluationException.GetErrorText(Errors.PluginRequiresNewerPlugin), p.Info.Title, req.Title, req.Version.ToString()));
                    }

                    // No plugin from this file or folder carries the required Guid.
                    if (!found)
                        alerts.Add(string.Format(EvaluationException.GetErrorText(Errors.PluginRequiresForPlugin), p.Info.Title, req.Title, req.Version.ToString(), req.PublicGuid.ToString()));
                }

                if (alerts.Count > 0)
                {
                    string alertText = string.Format(EvaluationException.GetErrorText(Errors.AlertsOccuredOnPluginOpen), p.Info.Title) + Environment.NewLine;
                    for (int i = 0; i < alerts.Count; i++)
                        alertText += "*** " + alerts[i] + Environment.NewLine;
                    alertText += string.Format(EvaluationException.GetErrorText(Errors.PluginCanBeOpenedWithErrors), p.Info.Title);

                    // The default button is No; answering No disables the plugin but keeps it in
                    // the returned list.
                    if (MessageBox.Show(alertText, GlobalParams.Info.Title + " " + GlobalParams.Info.Version.ToString(), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                        p.Enabled = false;
                }
            }

            return plugs;
        }

        /// <summary>
        /// The assembly of another plugin file in fileName's folder whose Guid, a plugin's public
        /// Guid, is guid; null if none is. A file that is no assembly carries none.
        /// </summary>
        internal static Assembly FolderAssembly(string fileName, Guid guid)
        {
            string path = Path.GetFullPath(fileName);
            foreach (string other in Directory.GetFiles(Path.GetDirectoryName(path), GlobalParams.PluginsFilter))
            {
                try
                {
                    Assembly a = Assembly.LoadFrom(other);
                    object[] g = a.GetCustomAttributes(typeof(GuidAttribute), false);
                    if (other != path && g.Length > 0 && guid == new Guid(((GuidAttribute)g[0]).Value))
                        return a;
                }
                catch (BadImageFormatException) { }
            }

            return null;
        }

        public static string GetPluginsHash()
        {
            // Example: two plugins give "2" followed by each Guid and "True" or "False", so the
            // string changes when a plugin is added, removed, reordered or toggled.
            StringBuilder hash = new StringBuilder(GlobalParams.Plugins.Count.ToString());
            foreach (PluginInfo p in GlobalParams.Plugins)
            {
                hash.Append(p.Info.PublicGuid.ToString());
                hash.Append(p.Enabled.ToString());
            }

            return hash.ToString();
        }
    }
}
