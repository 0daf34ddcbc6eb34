/*
 * Finds plugin assemblies in a "plugins" folder, creates each type that implements IPlugin, and
 * wraps it with assembly metadata in a PluginInfo. Load scans the folder and passes each dll to
 * LoadOne. LoadOne creates and initializes the plugins, then checks each declared dependence
 * against three sources: the program's own info, the other plugins from the same file, and other
 * assemblies in the folder. Missing or outdated dependences are collected into one question per
 * plugin, and the user may disable that plugin. GetPluginsHash builds a string from the global
 * plugin list that changes when the count, a Guid or an enabled state changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TalviMex.Manager
{
    /// <summary>
    /// Plugins will be added into list only with these we can work.
    /// This class allows to work with dll-files indirectly
    /// </summary>
    public class Plugins
    {
        /// <summary>
        /// Loads all plugins from directory relative to MathManager
        /// </summary>
        /// <param name="path">path</param>
        public static List<PluginInfo> Load(string path)
        {
            List<PluginInfo> pluginsList = new List<PluginInfo>();
            // The name is appended directly, so path must already end with a directory separator:
            // "bin/" becomes "bin/plugins", but "bin" would become "binplugins".
            path += "plugins";

            // A missing folder yields an empty list instead of an exception.
            if (new DirectoryInfo(path).Exists)
                foreach (string f in Directory.GetFiles(path, "*.dll"))
                    pluginsList.AddRange(LoadOne(f));

            return pluginsList;
        }

        /// <summary>
        /// Loads one plugin and stores it into list if this plugin can be worked
        /// </summary>
        /// <param name="fileName">The file name of plugin</param>
        public static List<PluginInfo> LoadOne(string fileName)
        {
            List<PluginInfo> pluginsList = new List<PluginInfo>();

            // A failure while loading, inspecting or initializing stops the rest of this file and
            // only shows a message. Plugins added before the failure stay in the list and still go
            // through the dependence checks below.
            try
            {
                Assembly dll = Assembly.LoadFrom(fileName);
                Type[] types = dll.GetTypes();

                foreach (Type t in types)
                    foreach (Type i in t.GetInterfaces())
                        if (i.Equals(Type.GetType(typeof(IPlugin).ToString())))
                        {
                            // The type is built through its parameterless constructor and
                            // initialized before any metadata is read.
                            IPlugin plugin = (IPlugin)Activator.CreateInstance(t);
                            plugin.Initialize();

                            // The Guid, title, description and company come from the assembly, not
                            // the type. Several plugin types in one dll therefore share them, and
                            // they keep empty defaults when an attribute is absent.
                            Guid id = new Guid();
                            string title = string.Empty,
                                desc = string.Empty,
                                comp = string.Empty;

                            object[] attributes = dll.GetCustomAttributes(typeof(GuidAttribute), false);
                            if (attributes.Length > 0)
                                id = new Guid(((GuidAttribute)attributes[0]).Value);

                            attributes = dll.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                            if (attributes.Length > 0)
                                title = ((AssemblyTitleAttribute)attributes[0]).Title;

                            attributes = dll.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                            if (attributes.Length > 0)
                                desc = ((AssemblyDescriptionAttribute)attributes[0]).Description;

                            attributes = dll.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                            if (attributes.Length > 0)
                                comp = ((AssemblyCompanyAttribute)attributes[0]).Company;

                            pluginsList.Add(new PluginInfo(plugin,
                                new AssemblyInfo(title, desc, comp, dll.GetName().Version, id),
                                fileName));

                            // Leaves the interface loop, so a type is added once even if the
                            // interface check could match again.
                            break;
                        }
            } catch (Exception e)
            {
                MessageBox.Show(EvaluationException.GetErrorText(Errors.PluginCannotBeEnabled) + "\n\n" + e.Message);
            }

            foreach (PluginInfo x in pluginsList)
            {
                List<string> alerts = new List<string>();
                // A dependence carrying the program's own Guid is only checked for version; any
                // other Guid is searched for among the plugins.
                foreach (AssemblyInfo i in x.Plugin.Dependences)
                    if (i.PublicGuid == GlobalParams.Info.PublicGuid)
                    {
                        if (i.Version > GlobalParams.Info.Version)
                            alerts.Add(string.Format(
                                EvaluationException.GetErrorText(Errors.PluginRequiresNewerProgram),
                                x.Info.Title, i.Title, i.Version.ToString()));
                    } else
                    {
                        bool found = false;

                        // Only plugins loaded from this same file are searched here, skipping the
                        // plugin itself.
                        foreach (PluginInfo y in pluginsList)
                            if (y != x)
                                if (i.PublicGuid == y.Info.PublicGuid)
                                {
                                    found = true;

                                    if (i.Version > y.Info.Version)
                                        alerts.Add(string.Format(
                                            EvaluationException.GetErrorText(Errors.PluginRequiresNewerPlugin),
                                            x.Info.Title, i.Title, i.Version.ToString()));

                                    break;
                                }

                        // Plugins of the other files of the folder, matched by their assembly Guid.
                        Assembly other = found ? null : PluginsManager.FolderAssembly(fileName, i.PublicGuid);
                        // The other assemblies in the folder are consulted only when no plugin
                        // from this file matched.
                        if (other != null)
                        {
                            found = true;

                            if (i.Version > other.GetName().Version)
                                alerts.Add(string.Format(
                                    EvaluationException.GetErrorText(Errors.PluginRequiresNewerPlugin),
                                    x.Info.Title, i.Title, i.Version.ToString()));
                        }

                        // The dependence was matched neither by the program, by a plugin from this
                        // file, nor by an assembly in the folder, so it is reported with its Guid.
                        if (!found)
                            alerts.Add(string.Format(
                                EvaluationException.GetErrorText(Errors.PluginRequiresForPlugin),
                                x.Info.Title, i.Title, i.Version.ToString(), i.PublicGuid.ToString()));
                    }

                // All alerts for one plugin are merged into a single tab-indented message, so the
                // user is asked once per plugin, not once per dependence.
                if (alerts.Count > 0)
                {
                    string st = string.Format(
                        EvaluationException.GetErrorText(Errors.AlertsOccuredOnPluginOpen),
                        x.Info.Title) + "\n";

                    for (int i = 0; i < alerts.Count; i++)
                        st += "\t" + alerts[i] + "\n";

                    st += string.Format(
                        EvaluationException.GetErrorText(Errors.PluginCanBeOpenedWithErrors),
                        x.Info.Title);

                    // The default button is No. Answering No disables the plugin, but it stays in
                    // the returned list either way.
                    if (MessageBox.Show(st, GlobalParams.Info.Title + " " + GlobalParams.Info.Version.ToString(),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                        x.Enabled = false;
                }
            }

            return pluginsList;
        }

        /// <summary>
        /// Gets plugins hash
        /// </summary>
        public static string GetPluginsHash()
        {
            // The count comes first, followed by each plugin's Guid and "True" or "False". Adding,
            // removing, reordering or toggling a plugin therefore changes the result.
            StringBuilder sb = new StringBuilder(GlobalParams.Plugins.Count.ToString());

            foreach (PluginInfo p in GlobalParams.Plugins)
            {
                sb.Append(p.Info.PublicGuid.ToString());
                sb.Append(p.Enabled.ToString());
            }

            return sb.ToString();
        }
    }
}
