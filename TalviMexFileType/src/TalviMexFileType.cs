/*
 * Reads and writes worksheet documents as plain XML for the .sm extension and as compressed XML
 * for .smz, acting as a file-type plugin for the host. Opening goes through OpenFileType into
 * ReadRegionsOneByOne. A settings block there fills the FileContext and the parsing options,
 * region elements become controls created by the matching region plugins, and
 * ReadMathExpressionFromXML rebuilds their math terms. Saving goes through SaveFileType and
 * WriteXML, which write the same settings and walk the RegionsEnumerator with
 * WriteRegionsOneByOne, WriteMath and WriteMathExpressionToXML, so the two halves must stay in
 * step. Both directions recurse to nest the regions between an opening area and its terminator
 * area, and both store a protected area as a base64 archive. Both read and overwrite GlobalParams
 * values, so that host state acts as shared input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalviMex.Control;
using TalviMex.Manager;
using System.Xml.Serialization;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace TalviMexFileType
{
    /// <summary>
    /// Handles the ".sm" and ".smz" extensions for both save and open. It holds no document state
    /// between calls; every open or save works only on the stream, the region list or enumerator,
    /// and the FileContext it is given.
    /// </summary>
    public class TalviMexFileType : IPluginSaveFileTypes, IPluginOpenFileTypes, IPluginHandleFileTypes
    {
        #region IPlugin
        /// <summary>
        /// Filled only by Initialize, so Dependences returns null until the host has called it.
        /// </summary>
        private AssemblyInfo[] dependences;
        AssemblyInfo[] IPlugin.Dependences { get { return dependences; } }
        // This method call after plugin load in assembly and before plugin enabling in program.
        void IPlugin.Initialize()
        {
            // Declares one dependency on the host program assembly, with the name, minimum version
            // and public identifier given here.
            dependences = new AssemblyInfo[] { new AssemblyInfo("TalviMex Studio", new Version(0, 90),
                new Guid("a37cba83-b69c-4c71-9992-55ff666763bd")) };

            // Both entries allow Save and Open. OpenFileType and SaveFileType test the same two
            // extension strings, so a new extension has to be added here and in both methods.
            this.fileTypesHandled = (new FileType[] {
                new FileType("TalviMex Studio files", new string[] { ".sm" }, FileBehavior.Save | FileBehavior.Open),
                new FileType("TalviMex Studio compressed files", new string[] { ".smz" }, FileBehavior.Save | FileBehavior.Open)});
        }
        /// <summary>
        /// Nothing to release, because the plugin keeps no streams or handles between calls.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
        #endregion

        #region IPluginHandleFileTypesFileTypesHandled
        /// <summary>
        /// Null until Initialize runs. It is returned directly, so callers share this array.
        /// </summary>
        private FileType[] fileTypesHandled;
        FileType[] IPluginHandleFileTypes.FileTypesHandled
        {
            get { return fileTypesHandled; }
        }
        #endregion

        #region IPluginOpenFileTypes

        /// <summary>
        /// Returns false at once for any extension other than the two handled here. Otherwise it
        /// parses the XML, directly or after decompression, and appends the regions it builds to
        /// controls. It returns false when the file is rejected or the user cancels at the
        /// dependency prompt.
        /// </summary>
        bool IPluginOpenFileTypes.OpenFileType(Stream stream, List<RegionBase> controls, FileContext context)
        {
            if (context.Extension == ".sm" || context.Extension == ".smz")
            {
                // Region creation below overwrites GlobalParams.FontHeight and ControlColors for
                // each region, so the host values are saved here and put back once the read
                // succeeds.
                int FontHeight = GlobalParams.FontHeight;
                Color[] ControlColors = GlobalParams.ControlColors;

                // Starts from the host's numeric display settings; a calculation block in the file
                // can then override them for this document only.
                FileParsingContext parsingContext = new FileParsingContext();
                parsingContext.DecimalPlaces = GlobalParams.DecimalPlaces;
                parsingContext.ExponentialThreshold = GlobalParams.ExponentialThreshold;
                parsingContext.FractionType = GlobalParams.FractionsTypeNumeric;
                // These three values are passed by ref through every recursive ReadRegionsOneByOne
                // call. regionOpen is the index where the current region's first control will go,
                // regionCurrent is the control that later elements of that region are merged into,
                // and functionTypeOpen is the function naming scheme chosen by the file.
                int regionOpen = -1;
                int regionCurrent = -1;
                Guid functionTypeOpen = Guid.Empty;

                if (context.Extension == ".sm")
                {
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        // A null XmlResolver stops the reader from fetching any external DTD or
                        // entity the document refers to.
                        reader.XmlResolver = null;
                        // Consumes the first node, normally the XML declaration, so the loop's own
                        // Read starts at the node after it.
                        reader.Read();
                        if (!ReadRegionsOneByOne(reader, controls, context, parsingContext,
                                ref regionOpen, ref regionCurrent, ref functionTypeOpen))
                            return false;
                    }
                }
                else if (context.Extension == ".smz")
                {
                    // The .smz payload is decompressed into memory first, and the same XML parsing
                    // then runs on the result.
                    using (MemoryStream outputStream = DataCompression.Decompress(stream))
                    {
                        // Rewinds the decompressed stream so the reader starts at its first byte.
                        outputStream.Position = 0;
                        using (XmlTextReader reader = new XmlTextReader(outputStream))
                        {
                            reader.XmlResolver = null;
                            reader.Read();
                            if (!ReadRegionsOneByOne(reader, controls, context, parsingContext,
                                    ref regionOpen, ref regionCurrent, ref functionTypeOpen))
                            {
                                return false;
                            }
                        }
                    }
                }
                // Puts back the host font height and colours that region creation overwrote. This
                // happens only on the successful path, after both readers have finished.
                GlobalParams.FontHeight = FontHeight;
                GlobalParams.ControlColors = ControlColors;

                return true;
            }
            // Any other extension is left for other handlers; nothing is read from the stream.
            return false;
        }

        /// <summary>
        /// Reads nodes until the reader is exhausted or a terminator area returns true. Nested
        /// areas call this method again on the same reader, so one call covers the regions up to
        /// the matching terminator. Settings, metadata, calculation options and dependency checks
        /// are applied to context and parsingContext as they appear. It returns false to abort the
        /// whole open: on a file version that is too old, on a No at the dependency prompt, or when
        /// a nested call fails.
        /// </summary>
        bool ReadRegionsOneByOne(XmlTextReader reader, List<RegionBase> controls, FileContext context, FileParsingContext parsingContext,
            ref int regionOpen, ref int regionCurrent, ref Guid functionTypeOpen)
        {
            // Coordinates in the file are stored in unscaled units. Each value read is multiplied
            // by this integer factor; a left of 20 with a factor of 2 becomes 40.
            int phofactor = (int)GlobalParams.ScreenResolutionFactor;
            // Remembers the last element name seen, so that a following text node can be assigned
            // to the matching setting.
            string currenttag = "";

            while (reader.Read())
            {
                // Looks for the processing instruction written by WriteXML, which carries the
                // version of the program that saved the file.
                while (reader.NodeType == XmlNodeType.ProcessingInstruction)
                {
                    if (reader.Value.IndexOf("version") != -1)
                    {
                        char[] stringSeparators = new char[] { '"' };
                        string[] strTmp = reader.Value.Split(stringSeparators);
                        // Takes the second-to-last piece after splitting on quotes, which is the
                        // last quoted value. For progid="X" version="0.45" the pieces are progid=,
                        // X, version=, 0.45 and an empty string, so res is 0.45. This relies on
                        // version being the last quoted attribute, as WriteXML writes it.
                        string res = strTmp[strTmp.Length - 2];

                        char[] stringSeparators1 = new char[] { '.', ',' };
                        string[] result = res.Split(stringSeparators1);

                        // Rejects files whose saved version has a major part of 0 or less and a
                        // minor part of 50 or less. Version 0.45 returns false, and 0.90 or 1.10
                        // goes on. A comma is accepted as well as a dot between the parts.
                        if (Convert.ToInt16(result[0]) <= 0 && Convert.ToInt16(result[1]) <= 50)
                            return false;
                        // Leaves only the processing-instruction loop; parsing continues with the
                        // node now under the reader.
                        break;
                    }
                    reader.Read();
                }
                // Skips whitespace and comments so the checks below see the next element.
                reader.MoveToContent();

                // Element names are lower-cased before every comparison, so tag case in the file
                // does not matter. This is why "exponentialThreshold", written by WriteXML, is
                // matched as "exponentialthreshold".
                if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLower() == "settings")
                {
                    while (reader.Read())
                    {
                        reader.MoveToContent();

                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Each start element sets the tag that the next text node belongs to.
                            // Metadata, calculation, dependences and mode are then handled in this
                            // same pass by the checks below.
                            currenttag = reader.Name.ToLower();
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "settings")
                        {
                            // For an info-only open, parsing stops once the settings block ends,
                            // so no region is read or created.
                            if (context.infoOnly)
                                return true;
                            else
                                break;
                        }
                        else if (reader.NodeType == XmlNodeType.Text)
                        {
                            // The editable text must be "true" or "false" for Convert.ToBoolean.
                            // true maps to Editable and false maps to NotEditable.
                            if (currenttag == "editable")
                                context.pageState = Convert.ToBoolean(reader.Value) ? WorksheetEditStatus.Editable : WorksheetEditStatus.NotEditable;
                            else if (currenttag == "shortcut")
                                context.Shortcut = reader.Value;
                            else if (currenttag == "home")
                                context.homeFile = reader.Value;
                            else if (currenttag == "back")
                                context.backFile = reader.Value;
                        }

                        // Reads one metadata block into a new WorksheetInfo. Text goes into a
                        // field only when its tag is one of the six names below; other tags are
                        // ignored.
                        if (currenttag == "metadata" && reader.NodeType == XmlNodeType.Element)
                        {
                            string lang = reader.GetAttribute("lang");
                            WorksheetInfo metadata = new WorksheetInfo();
                            while (reader.Read())
                            {
                                reader.MoveToContent();
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    currenttag = reader.Name.ToLower();
                                }
                                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "metadata")
                                {
                                    break;
                                }
                                else if (reader.NodeType == XmlNodeType.Text)
                                {
                                    if (currenttag == "title")
                                        metadata.Title = reader.Value;
                                    else if (currenttag == "author")
                                        metadata.Author = reader.Value;
                                    else if (currenttag == "translator")
                                        metadata.Translator = reader.Value;
                                    else if (currenttag == "description")
                                        metadata.Description = reader.Value;
                                    else if (currenttag == "company")
                                        metadata.Company = reader.Value;
                                    else if (currenttag == "keywords")
                                        metadata.Keywords = reader.Value;
                                }
                            }
                            // A metadata block without a lang attribute is stored under "ENG".
                            // Keys are upper-cased, while WriteXML writes them in lower case.
                            if (string.IsNullOrEmpty(lang))
                                lang = "eng";
                            // Keyed by the upper-cased language code, matching the lookup by
                            // AvailableLanguages code that WriteXML does when it saves.
                            context.MetaData.Add(lang.ToUpper(), metadata);
                        }
                        else if (currenttag == "calculation" && reader.NodeType == XmlNodeType.Element)
                        {
                            while (reader.Read())
                            {
                                reader.MoveToContent();
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    currenttag = reader.Name.ToLower();
                                }
                                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "calculation")
                                {
                                    break;
                                }
                                else if (reader.NodeType == XmlNodeType.Text)
                                {
                                    if (currenttag == "functions")
                                    {
                                        int funct = Convert.ToInt32(reader.Value);
                                        // Stored in "functions" as an integer: 0 selects
                                        // namingEuro and any other number selects namingWorld. The
                                        // chosen naming later drives the renaming of function
                                        // terms in ReadMathExpressionFromXML.
                                        functionTypeOpen = funct == 0 ? GlobalParams.namingEuro : GlobalParams.namingWorld;
                                    }
                                    else if (currenttag == "precision")
                                        parsingContext.DecimalPlaces = Convert.ToInt32(reader.Value);
                                    else if (currenttag == "exponentialthreshold")
                                        parsingContext.ExponentialThreshold = Convert.ToInt32(reader.Value);
                                    else if (currenttag == "fractions")
                                    {
                                        // Only "decimal", "fraction" and "auto" change the
                                        // fraction type; any other text keeps the value taken from
                                        // GlobalParams.
                                        switch (reader.Value)
                                        {
                                            case "decimal":
                                                parsingContext.FractionType = FractionsType.Decimal;
                                                break;
                                            case "fraction":
                                                parsingContext.FractionType = FractionsType.Fraction;
                                                break;
                                            case "auto":
                                                parsingContext.FractionType = FractionsType.Auto;
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (currenttag == "dependences" && reader.NodeType == XmlNodeType.Element)
                        {
                            List<string> dependence = new List<string>();
                            // Uses the part of FullName after the last directory separator in the
                            // messages. When there is no separator, LastIndexOf gives -1, so the
                            // whole name is used.
                            string filename = context.FullName.Substring(context.FullName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                            while (reader.Read())
                            {
                                reader.MoveToContent();
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    if (reader.Name.ToLower() == "assembly")
                                    {
                                        string readername = reader.GetAttribute("name");
                                        Version readerversion = new Version(reader.GetAttribute("version"));
                                        Guid readerguid = new Guid(reader.GetAttribute("guid"));

                                        // An entry with the program's own identifier is checked
                                        // only against the program version and never against
                                        // plugins. The continue goes straight to the next node.
                                        if (readerguid == GlobalParams.Info.PublicGuid)
                                        {
                                            if (readerversion > GlobalParams.Info.Version)
                                                dependence.Add(String.Format(EvaluationException.GetErrorText(Errors.FileRequiresNewerProgram), filename,
                                                                   readername, readerversion.ToString()));
                                            continue;
                                        }

                                        // Set when some loaded plugin has the same public
                                        // identifier. If none matches, the file is reported as
                                        // needing a plugin that is not installed.
                                        bool m = false;
                                        foreach (PluginInfo currentplugin in GlobalParams.Plugins)
                                            if (readerguid == currentplugin.Info.PublicGuid)
                                            {
                                                m = true;
                                                if (readerversion > currentplugin.Info.Version)
                                                    dependence.Add(String.Format(EvaluationException.GetErrorText(Errors.FileRequiresNewerPlugin), filename, readername, readerversion.ToString()));
                                                break;
                                            }
                                        if (!m)
                                            dependence.Add(String.Format(EvaluationException.GetErrorText(Errors.FileRequiresForPlugin), filename, readername, readerversion.ToString(), readerguid.ToString()));
                                    }
                                }
                                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "dependences")
                                {
                                    break;
                                }
                            }

                            // If there are some error we have to show message.
                            if (dependence.Count > 0)
                            {
                                // All collected problems go into one prompt: a header, one
                                // tab-indented line per problem, and a closing question.
                                string msg = String.Format(EvaluationException.GetErrorText(Errors.AlertsOccuredOnFileOpen), filename) + "\n";

                                for (int p = 0; p < dependence.Count; p++)
                                    msg += "\t" + dependence[p] + "\n";

                                msg += String.Format(EvaluationException.GetErrorText(Errors.FileCanBeOpenedWithErrors), filename);
                                // The default button is No, so confirming the dialog without
                                // choosing cancels the open and returns false.
                                if (MessageBox.Show(msg, GlobalParams.Info.Title + " " + GlobalParams.Info.Version.ToString(),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button2) == DialogResult.No)
                                    return false;
                            }
                        }
                        else if (currenttag == "mode" && reader.NodeType == XmlNodeType.Element)
                        {
                            string mode = reader.GetAttribute("debug");
                            // Only turns debug mode on. A file without this element leaves the
                            // current GlobalParams.Debug value as it was.
                            if (mode == "true")
                                GlobalParams.Debug = true;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLower() == "region")
                {
                    // This is the index the region's first control will get. The check at the end
                    // of the region and the create-or-merge choice below both compare
                    // regionCurrent against it.
                    regionOpen = controls.Count;

                    int font = 10;
                    int color = 0;
                    int back = 0;
                    int width = 0;
                    int height = 0;
                    bool border = false;
                    // A missing left or top attribute converts from null to 0 and stays 0 after
                    // scaling.
                    int _templeft = Convert.ToInt32(reader.GetAttribute("left")) * phofactor;
                    int _temptop = Convert.ToInt32(reader.GetAttribute("top")) * phofactor;
                    string readborder;
                    // The size is written with the standard decimal symbol, swapped here for the
                    // system one, and truncated to an int; "10.5" becomes 10. When the attribute
                    // is missing, the font is 10.
                    if (!string.IsNullOrEmpty(reader.GetAttribute("font-size")))
                        font = (int)Convert.ToSingle(reader.GetAttribute("font-size").Replace(GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbolSystem));
                    else
                        font = 10;
                    if (!string.IsNullOrEmpty(reader.GetAttribute("color")))
                        color = GlobalParams.WebColorToColor(reader.GetAttribute("color"));
                    if (!string.IsNullOrEmpty(reader.GetAttribute("background-color")))
                        back = GlobalParams.WebColorToColor(reader.GetAttribute("background-color"));
                    if (!string.IsNullOrEmpty(reader.GetAttribute("width")))
                        width = Convert.ToInt32(reader.GetAttribute("width")) * phofactor;
                    else
                        width = 0;
                    // Unlike width, a missing height is not tested first; Convert.ToInt32 of null
                    // gives 0.
                    height = Convert.ToInt32(reader.GetAttribute("height")) * phofactor;
                    readborder = reader.GetAttribute("border");
                    if (!string.IsNullOrEmpty(readborder))
                        border = Convert.ToBoolean(readborder);
                    bool vis = true;
                    if (!string.IsNullOrEmpty(reader.GetAttribute("showInputData")))
                        vis = Convert.ToBoolean(reader.GetAttribute("showInputData"));
                    // A full document keeps its own coordinates. Content inserted into an open
                    // sheet is shifted to the cursor, plus the context's current vertical delta.
                    Point PointTransform = context.outside ? new Point(0, 0) : new Point(context.CursorLocation.X, context.CursorLocation.Y + context.currentDelta);
                    while (reader.Read())
                    {
                        reader.MoveToContent();
                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "region")
                        {
                            // When the region's first control was a translatable one, every
                            // language element has now been merged into it, so its
                            // current-language value is selected once here.
                            if (regionCurrent == regionOpen && regionCurrent > -1 && controls.Count > regionCurrent && controls[regionCurrent] is RegionTranslatable)
                                ((RegionTranslatable)controls[regionCurrent]).SetCurrentValue();
                            break;
                        }
                        if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLower() == "area")
                        {
                            // Overwrites the host font height and the colour slots 0 and 2 with
                            // this region's text and background colours before the control is
                            // created. Slots 1, 3 and 4 keep their current values.
                            GlobalParams.FontHeight = font;
                            GlobalParams.ControlColors = new Color[] { Color.FromArgb(color), GlobalParams.ControlColors[1],
                            Color.FromArgb(back), GlobalParams.ControlColors[3], GlobalParams.ControlColors[4] };
                            AreaRegion temparea = new AreaRegion();
                            temparea.Size = new Size(150, 17);
                            temparea.Border = border;
                            bool protect = false;
                            // A single area is a collapsed labelled area. Any area that is neither
                            // single nor a terminator is a top area that opens a nested group.
                            if (reader.GetAttribute("single") == "true")
                            {
                                temparea.Label = reader.GetAttribute("name");
                                temparea.Collapsed = true;
                                temparea.Single = true;
                            }
                            else if (reader.GetAttribute("terminator") != "true")
                            {
                                // Evaluate and protected are read only when present. A missing
                                // is-collapsed converts from null to false.
                                temparea.Label = reader.GetAttribute("name");
                                if (!String.IsNullOrEmpty(reader.GetAttribute("evaluate")))
                                    temparea.Evaluable = Convert.ToBoolean(reader.GetAttribute("evaluate"));
                                if (!String.IsNullOrEmpty(reader.GetAttribute("protected")))
                                    protect = Convert.ToBoolean(reader.GetAttribute("protected"));
                                // Convert.ToBoolean throws on text other than true or false, which
                                // would abort the open with an exception.
                                bool collapsed = Convert.ToBoolean(reader.GetAttribute("is-collapsed"));
                                temparea.Collapsed = collapsed;
                                temparea.Top = true;
                            }
                            // Areas always start at the left edge, so only the vertical offset and
                            // transform are used.
                            temparea.Location = new Point(0, _temptop + PointTransform.Y);
                            controls.Add(temparea);
                            // Later elements are compared against this index to decide whether
                            // they create a control or merge into one.
                            regionCurrent = controls.Count - 1;
                            if (reader.GetAttribute("single") != "true")
                            {
                                // A terminator closes the nested group opened by its top area.
                                // Returning true ends the recursive call started for that top
                                // area, and the caller then continues after it.
                                if (reader.GetAttribute("terminator") == "true")
                                {
                                    temparea.RePainter();
                                    return true;
                                }

                                // A top area that is not protected recurses on the same reader, so
                                // the regions that follow are read as its contents until the
                                // terminator returns.
                                if (!protect)
                                {
                                    if (!ReadRegionsOneByOne(reader, controls, context, parsingContext, ref regionOpen, ref regionCurrent, ref functionTypeOpen))
                                        return false;
                                }
                                else
                                {
                                    // The protected contents are one base64 text: an archive whose
                                    // first entry holds an XML document of the nested regions.
                                    // WriteRegionsOneByOne writes it in that form.
                                    string data = reader.ReadElementContentAsString();
                                    byte[] datat = System.Convert.FromBase64String(data);
                                    using (MemoryStream tmpStm = new MemoryStream())
                                    {
                                        tmpStm.Write(datat, 0, datat.Length);
                                        tmpStm.Flush();
                                        tmpStm.Position = 0;
                                        using (Archiver arc = Archiver.Open(tmpStm, FileAccess.Read))
                                        {
                                            Archiver.FileEntry[] entries = arc.ReadCentralDir();
                                            // The first entry's file name is taken as the area's
                                            // password, because the save side names the entry
                                            // after it.
                                            temparea.Password = entries[0].FileName;
                                            using (MemoryStream outps = arc.ExtractFile(entries[0]))
                                            {
                                                outps.Flush();
                                                outps.Position = 0;
                                                using (XmlTextReader arreader = new XmlTextReader(outps))
                                                {
                                                    arreader.XmlResolver = null;
                                                    // The nested document gets its own reader but shares
                                                    // the same controls list and by-ref state, so its
                                                    // regions are appended right after the area.
                                                    if (!ReadRegionsOneByOne(arreader, controls, context, parsingContext, ref regionOpen, ref regionCurrent, ref functionTypeOpen))
                                                        return false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Applies this region's font and colours to the globals before the
                            // plugin creates the control, as for areas.
                            GlobalParams.FontHeight = font;
                            GlobalParams.ControlColors = new Color[] { Color.FromArgb(color), GlobalParams.ControlColors[1], 
                            Color.FromArgb(back), GlobalParams.ControlColors[3], GlobalParams.ControlColors[4] };
                            // Picks the enabled custom-region plugin whose assembly file name
                            // equals the lower-cased element name. Elements that match no enabled
                            // plugin are skipped without error.
                            foreach (PluginInfo currentPluginInfo in Worksheet.CustomRegionPlugins)
                            {
                                if (currentPluginInfo.Enabled && Worksheet.AssemblyFileName(currentPluginInfo.Plugin) == reader.Name.ToLower())
                                {
                                    // The first element of a region creates a new control. Later
                                    // elements of the same region find regionCurrent equal to
                                    // regionOpen, because a translatable control was just created
                                    // at that index, and are merged into it; these are the extra
                                    // language variants.
                                    if (regionCurrent != regionOpen)
                                    {
                                        controls.Add(((IPluginCustomRegion)currentPluginInfo.Plugin).CreateNew());
                                        controls[controls.Count - 1].Border = border;
                                        controls[controls.Count - 1].Size = new Size(width, height);
                                        controls[controls.Count - 1].Location = new Point(_templeft + PointTransform.X, _temptop + PointTransform.Y);
                                        if (controls[controls.Count - 1] is IRegionWithInputData)
                                            ((IRegionWithInputData)controls[controls.Count - 1]).InputDataVisibility = vis;
                                        if (controls[controls.Count - 1] is RegionEvaluable)
                                        {
                                            if (!String.IsNullOrEmpty(reader.GetAttribute("error")))
                                            {
                                                ((RegionEvaluable)controls[controls.Count - 1]).ErrorId = (Errors)Convert.ToInt32(reader.GetAttribute("error"));
                                                ((RegionEvaluable)controls[controls.Count - 1]).ErrorText = EvaluationException.GetErrorText(((RegionEvaluable)controls[controls.Count - 1]).ErrorId);
                                            }
                                            if (!String.IsNullOrEmpty(reader.GetAttribute("evaluate")))
                                                ((RegionEvaluable)controls[controls.Count - 1]).Evaluable = Convert.ToBoolean(reader.GetAttribute("evaluate"));
                                        }
                                        // The plugin reads its own content first. Only after that
                                        // are the math children read for evaluable regions.
                                        controls[controls.Count - 1].FromXml(reader, parsingContext);

                                        if (controls[controls.Count - 1] is RegionEvaluable)
                                        {

                                            MathExpressionData mathData = new MathExpressionData();
                                            // Reads term elements until the end tag named after
                                            // the plugin's assembly file name, which is the
                                            // element WriteRegionsOneByOne wrote for the region.
                                            List<Term> terms = ReadMathExpressionFromXML(reader, functionTypeOpen, Worksheet.AssemblyFileName(currentPluginInfo.Plugin), ref mathData);

                                            // When no term elements stand directly in the region,
                                            // the expression comes from input, result and contract
                                            // children. They are joined with the operator last:
                                            // input [a], numeric result [5] and contract [c] give
                                            // a, 5, "=", c, "@". WriteMath splits the operators
                                            // off again in the reverse order. A result whose
                                            // action is neither numeric nor symbolic is not
                                            // appended.
                                            if (terms.Count == 0)
                                            {
                                                terms.AddRange(mathData.Input);
                                                if (mathData.Result.Count > 0)
                                                {
                                                    switch (mathData.CalculateType)
                                                    {
                                                        case CalculateType.Numeric:
                                                            terms.AddRange(mathData.Result);
                                                            terms.Add(new Term("=", TermType.Operator, 2));
                                                            break;
                                                        case CalculateType.Symbolic:
                                                            terms.AddRange(mathData.Result);
                                                            terms.Add(new Term("—", TermType.Operator, 2));
                                                            break;
                                                    }
                                                }
                                                    if (mathData.Contract.Count > 0)
                                                    {
                                                        terms.AddRange(mathData.Contract);
                                                        terms.Add(new Term("@", TermType.Operator, 2));
                                                    }

                                            }
                                            ((RegionEvaluable)controls[controls.Count - 1]).Terms = terms.ToArray();
                                        }

                                        // Only translatable controls become merge targets. Other
                                        // regions keep the previous regionCurrent, which differs
                                        // from the next regionOpen.
                                        if (controls[controls.Count - 1] is RegionTranslatable)
                                            regionCurrent = controls.Count - 1;
                                        break;
                                    }
                                    else
                                    {
                                        // Merges another language variant into the control created
                                        // by this region's first element.
                                        controls[regionCurrent].FromXml(reader, parsingContext);
                                        break;
                                    }

                                }
                            }
                        }
                    }
                }

            }
            // Reached when the reader runs out of nodes without meeting a terminator, which is how
            // the top-level call normally ends.
            return true;
        }
        #endregion

        /// <summary>
        /// Builds the term list for one expression element. It calls itself for input, contract and
        /// result children, and these fill mathData, which all levels share by ref. It stops at the
        /// end tag of tagName or of any of those three children and returns the terms read directly
        /// at this level.
        /// </summary>
        private List<Term> ReadMathExpressionFromXML(XmlTextReader reader, Guid functionTypeOpen, string tagName, ref MathExpressionData mathData)
        {
            string typeElement = string.Empty;
            int argc = 0;
            bool isString = false;
            bool isUnit = false;
            bool preserveType = false;

            List<Term> terms = new List<Term>();

            while (reader.Read())
            {
                reader.MoveToContent();
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "e")
                {
                    typeElement = reader.GetAttribute("type");
                    // Preserve is true unless the attribute is exactly "false", so an e element
                    // without the attribute counts as preserved.
                    preserveType = reader.GetAttribute("preserve") != "false";
                    // args is read only when the element has more than one attribute; otherwise
                    // argc keeps its value from an earlier e element.
                    if (reader.AttributeCount > 1)
                    {
                        argc = Convert.ToInt16(reader.GetAttribute("args"));
                    }
                    isString = reader.GetAttribute("style") == "string";
                    isUnit = reader.GetAttribute("style") == "unit";
                    // An empty e element stands for a blank slot: "\"\"" for a string, "'" for a
                    // unit and "#" otherwise. WriteMath leaves out a contract made of a single "#"
                    // placeholder.
                    if (reader.IsEmptyElement)
                    {
                        if (isString)
                        {
                            terms.Add(new Term("\"\"", TermType.Operand, 0));
                        }
                        else if (isUnit)
                        {
                            terms.Add(new Term("'", TermType.Operand, 0));
                        }
                        else
                        {
                            terms.Add(new Term("#", TermType.Operand, 0));
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "input")
                {
                    // The nested call returns at the input end tag and writes the list into the
                    // shared mathData.
                    mathData.Input = ReadMathExpressionFromXML(reader, functionTypeOpen, tagName, ref mathData);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "contract")
                {
                    mathData.Contract = ReadMathExpressionFromXML(reader, functionTypeOpen, tagName, ref mathData);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "result")
                {
                    // The action attribute sets how the result was computed. A missing or unknown
                    // action becomes Undefined, and the caller then drops the result.
                    switch (reader.GetAttribute("action"))
                    {
                        case "numeric":
                            mathData.CalculateType = CalculateType.Numeric;
                            break;
                        case "symbolic":
                            mathData.CalculateType = CalculateType.Symbolic;
                            break;
                        default:
                            mathData.CalculateType = CalculateType.Undefined;
                            break;
                    }
                    mathData.Result = ReadMathExpressionFromXML(reader, functionTypeOpen, tagName, ref mathData);
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                    (reader.Name.ToLower() == tagName || reader.Name.ToLower() == "input" || reader.Name.ToLower() == "contract" || reader.Name.ToLower() == "result"))
                {
                    // Ends this level at its own end tag. A nested call also returns here when it
                    // meets the end of its input, contract or result.
                    break;
                }
                // Text is read according to the type of the latest e element; text of an unknown
                // type is ignored.
                if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (typeElement)
                    {
                        case "operand":
                            string stringoperand = reader.Value;
                            // String operands get their quotes back, since
                            // WriteMathExpressionToXML strips them off.
                            if (isString)
                            {
                                stringoperand = "\"" + stringoperand + "\"";
                            }
                            else if (isUnit)
                            {
                                // Unit operands get back the leading apostrophe removed on save.
                                // Both ',' and '.' become the local decimal symbol, so "1.5" reads
                                // as "1,5" on a system whose symbol is a comma.
                                stringoperand = "'" + stringoperand.Replace(',', GlobalParams.DecimalSymbol).Replace('.', GlobalParams.DecimalSymbol);
                            }
                            else
                            {
                                stringoperand = stringoperand.Replace(',', GlobalParams.DecimalSymbol).Replace('.', GlobalParams.DecimalSymbol);
                            }
                            if (preserveType)
                            {
                                // Operands marked as preserved, which is the default, are mapped
                                // to the unit name current in this program.
                                stringoperand = UnitDefinition.GetCurrentUnitName(stringoperand);
                            }
                            terms.Add(new Term(stringoperand, TermType.Operand, 0));
                            break;
                        case "operator":
                            terms.Add(new Term(reader.Value, TermType.Operator, argc));
                            break;
                        case "function":
                            string stringfunction = reader.Value;
                            if (isString)
                            {
                                stringfunction = "\"" + stringfunction + "\"";
                            }
                            else if (isUnit)
                            {
                                stringfunction = "'" + stringfunction.Replace(',', GlobalParams.DecimalSymbol).Replace('.', GlobalParams.DecimalSymbol);
                            }
                            else
                            {
                                stringfunction = stringfunction.Replace(',', GlobalParams.DecimalSymbol).Replace('.', GlobalParams.DecimalSymbol);
                            }
                            Term term1 = new Term(stringfunction, TermType.Function, argc);

                            // Preserved functions, and all functions once the file has chosen a
                            // naming scheme, are renamed from that scheme to the program's current
                            // naming type.
                            if (preserveType || functionTypeOpen != Guid.Empty)
                                TermInfo.ChangeTermNamingType(term1, functionTypeOpen, GlobalParams.NamingType);
                            terms.Add(term1);
                            break;
                        case "bracket":
                            // A bracket always becomes "(" with one child, whatever text it holds.
                            terms.Add(new Term("(", TermType.Bracket, 1));
                            break;
                    }
                }
            }
            return terms;
        }

        #region IPluginSaveFileType

        /// <summary>
        /// Returns false without writing for an unhandled extension. .sm is written straight to the
        /// stream with indentation; .smz is built in memory, compressed, and then copied to the
        /// stream.
        /// </summary>
        bool IPluginSaveFileTypes.SaveFileType(Stream stream, RegionsEnumerator enumerator, FileContext context)
        {
            if (context.Extension == ".sm" || context.Extension == ".smz")
            {
                if (context.Extension == ".sm")
                {
                    WriteXML(stream, enumerator, context, Formatting.Indented);
                }
                else if (context.Extension == ".smz")
                {
                    using (MemoryStream inputStream = new MemoryStream())
                    {
                        // The compressed variant is written without indentation, which makes the
                        // data to compress smaller.
                        WriteXML(inputStream, enumerator, context, Formatting.None);
                        inputStream.Position = 0;
                        using (MemoryStream outputStream = DataCompression.Compress(inputStream))
                        {
                            // WriteTo copies the whole compressed buffer to the target, whatever
                            // the buffer's current position.
                            outputStream.WriteTo(stream);
                        }

                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the complete document: a processing instruction with the program version, a
        /// regions root, a settings block only for a full-document save, and then all regions from
        /// the enumerator. The version instruction must stay last-quoted-value-is-version for
        /// ReadRegionsOneByOne's check. The writer is flushed but not closed, so the caller keeps
        /// the stream open.
        /// </summary>
        void WriteXML(Stream stream, RegionsEnumerator enumerator, FileContext context, Formatting formatting)
        {
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
            // Formatting is set to Indented for both variants; with Indentation 0 the writer still
            // breaks lines but indents nothing.
            if (formatting == Formatting.None)
                writer.Indentation = 0;

            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument(true);
            // The version is the last quoted value, which is where the open-side check looks for
            // it.
            writer.WriteProcessingInstruction("application", "progid=\"" + GlobalParams.Info.Title + "\" version=\"" + GlobalParams.Info.Version.ToString() + "\"");

            writer.WriteStartElement("regions");
            // Settings are written only for a full-document save; a partial save holds regions
            // only.
            if (context.outside)
            {
                writer.WriteStartElement("settings");
                // Any state other than NotEditable is saved as editable.
                writer.WriteElementString("editable", (context.pageState == WorksheetEditStatus.NotEditable ? false : true).ToString().ToLower());

                if (!string.IsNullOrEmpty(context.Shortcut))
                    writer.WriteElementString("shortcut", context.Shortcut);

                // One metadata block is written for each available language that has an entry in
                // the context. The languages are visited from the last to the first.
                for (int i = GlobalParams.AvailableLanguages.GetLength(0) - 1; i >= 0; i--)
                {
                    string lang = GlobalParams.AvailableLanguages[i, 0];
                    WorksheetInfo current;
                    if (context.MetaData.TryGetValue(lang, out current))
                    {
                        writer.WriteStartElement("metadata");
                        writer.WriteAttributeString("lang", lang.ToLower());
                        if (!string.IsNullOrEmpty(current.Title))
                            writer.WriteElementString("title", current.Title);
                        if (!string.IsNullOrEmpty(current.Author))
                            writer.WriteElementString("author", current.Author);
                        if (!string.IsNullOrEmpty(current.Translator))
                            writer.WriteElementString("translator", current.Translator);
                        if (!string.IsNullOrEmpty(current.Description))
                            writer.WriteElementString("description", current.Description);
                        if (!string.IsNullOrEmpty(current.Company))
                            writer.WriteElementString("company", current.Company);
                        if (!string.IsNullOrEmpty(current.Keywords))
                            writer.WriteElementString("keywords", current.Keywords);
                        writer.WriteEndElement();
                    }
                }

                writer.WriteStartElement("calculation");
                writer.WriteElementString("precision", GlobalParams.DecimalPlaces.ToString());
                writer.WriteElementString("exponentialThreshold", GlobalParams.ExponentialThreshold.ToString());
                writer.WriteElementString("fractions",
                    GlobalParams.FractionsTypeNumeric == FractionsType.Auto ? "auto" :
                    GlobalParams.FractionsTypeNumeric == FractionsType.Fraction ? "fraction" : "decimal");
                writer.WriteEndElement();

                // The program itself is always listed first, followed by each reference in the
                // context, in the format the dependency check reads.
                writer.WriteStartElement("dependences");
                writer.WriteStartElement("assembly");
                writer.WriteAttributeString("name", GlobalParams.Info.Title);
                writer.WriteAttributeString("version", GlobalParams.Info.Version.ToString());
                writer.WriteAttributeString("guid", GlobalParams.Info.PublicGuid.ToString());
                writer.WriteEndElement();
                foreach (AssemblyInfo currentreference in context.References)
                {
                    writer.WriteStartElement("assembly");
                    writer.WriteAttributeString("name", currentreference.Title);
                    writer.WriteAttributeString("version", currentreference.Version.ToString());
                    writer.WriteAttributeString("guid", currentreference.PublicGuid.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                if (GlobalParams.Debug)
                {
                    writer.WriteStartElement("mode");
                    writer.WriteAttributeString("debug", "true");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // A fresh parsing context is used for writing; the translatable branch sets its
            // Language per element.
            FileParsingContext parsingContext = new FileParsingContext();
            WriteRegionsOneByOne(writer, enumerator, parsingContext, 0, context.regionsStartPoint);
            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Writes one region for the enumerator's next item, then calls itself for the following
        /// one, so one call covers the rest of the level. A top area nests the regions that follow
        /// inside its area element. A terminator area stops the chain and returns control to the
        /// top area that opened it, so nesting in the file follows the area pairs.
        /// </summary>
        void WriteRegionsOneByOne(XmlTextWriter writer, RegionsEnumerator enumerator, FileParsingContext parsingContext, int deep, Point temppoint)
        {
            // Ends the chain when the enumerator runs out of regions.
            if (!enumerator.MoveNext())
                return;

            // Divides coordinates by the same integer factor the reader multiplies by. X 140 with
            // a start X of 20 and a factor of 2 is written as left 60.
            int phofactor = (int)GlobalParams.ScreenResolutionFactor;
            bool terminator = false;
            RegionBase item = enumerator.Current;

            writer.WriteStartElement("region");
            writer.WriteAttributeString("id", Convert.ToString(enumerator.CurrentIndex));

            // Areas store only a top position, because the reader always puts them at the left
            // edge and gives them a fixed size.
            if (!(item is AreaRegion))
            {
                writer.WriteAttributeString("left", Convert.ToString((item.Location.X - temppoint.X) / phofactor));
            }
            writer.WriteAttributeString("top", Convert.ToString((item.Location.Y - temppoint.Y) / phofactor));
            if (!(item is AreaRegion))
            {
                writer.WriteAttributeString("width", Convert.ToString((item.BaseSize.Width / phofactor)));
                writer.WriteAttributeString("height", Convert.ToString((item.BaseSize.Height / phofactor)));
            }

            // Border is written only when true; the reader's default is false.
            if (item.Border)
                writer.WriteAttributeString("border", item.Border.ToString().ToLower());

            writer.WriteAttributeString("color", GlobalParams.ColorToWebColor(item.TextColor));
            writer.WriteAttributeString("background-color", GlobalParams.ColorToWebColor(item.BackColor));

            // Areas are written as an area element inside the region, in one of three kinds:
            // single, top, or terminator when neither flag is set.
            if (item is AreaRegion)
            {
                writer.WriteStartElement("area");
                if (((AreaRegion)item).Single)
                {
                    writer.WriteAttributeString("single", "true");
                    writer.WriteAttributeString("is-collapsed", "true");
                    if (!string.IsNullOrEmpty(((AreaRegion)item).Label))
                        writer.WriteAttributeString("name", ((AreaRegion)item).Label);
                }
                else if (((AreaRegion)item).Top)
                {
                    if (!string.IsNullOrEmpty(((AreaRegion)item).Label))
                        writer.WriteAttributeString("name", ((AreaRegion)item).Label);
                    writer.WriteAttributeString("is-collapsed", ((AreaRegion)item).Collapsed.ToString().ToLower());
                    if (!((AreaRegion)item).Evaluable)
                        writer.WriteAttributeString("evaluate", "false");

                    // Without a password, the nested regions are written straight inside this area
                    // element until the terminator call returns.
                    if (string.IsNullOrEmpty(((AreaRegion)item).Password))
                    {
                        WriteRegionsOneByOne(writer, enumerator, parsingContext, ++deep, temppoint);
                    }
                    else
                    {
                        writer.WriteAttributeString("protected", "true");
                        using (MemoryStream outputStream = new MemoryStream())
                        {
                            using (XmlTextWriter archiveWriter = new XmlTextWriter(outputStream, Encoding.UTF8))
                            {
                                archiveWriter.WriteStartDocument(true);
                                archiveWriter.WriteStartElement("regions");
                                // With a password, the nested regions go into a separate XML
                                // document in memory, using the same enumerator. The chain
                                // therefore takes the regions up to the terminator out of the main
                                // document.
                                WriteRegionsOneByOne(archiveWriter, enumerator, parsingContext, ++deep, temppoint);
                                archiveWriter.WriteEndElement();
                                archiveWriter.Flush();
                                outputStream.Flush();
                                outputStream.Position = 0;
                                using (MemoryStream compressedStream = new MemoryStream())
                                {
                                    byte[] compressdata;
                                    using (Archiver arc = Archiver.Create(compressedStream, ""))
                                    {
                                        // The archive entry is named after the password, which is
                                        // how the reader gets it back from the first entry.
                                        arc.AddStream(((AreaRegion)item).Password, outputStream, DateTime.Now, "");
                                        arc.Flush();
                                        compressedStream.Flush();
                                        compressedStream.Position = 0;
                                        compressdata = new byte[compressedStream.Length];
                                        compressedStream.Read(compressdata, 0, compressdata.Length);
                                    }
                                    // The archive bytes are stored as base64 in a CDATA section,
                                    // which the reader reads back as the element's text.
                                    writer.WriteCData(Convert.ToBase64String(compressdata));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Marks the end of a nested group; the chain stops after this region is
                    // closed.
                    writer.WriteAttributeString("terminator", "true");
                    terminator = true;
                }
                writer.WriteEndElement();

            }
            else
            {
                // The font size is written with the standard decimal symbol so the file reads the
                // same under any system setting.
                if (item is IRegionWithEditableText)
                    writer.WriteAttributeString("font-size", item.FontHeight.ToString().Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbolStandard));
                // showInputData is written only when false; the reader's default is true.
                if (item is IRegionWithInputData)
                    if (!((IRegionWithInputData)item).InputDataVisibility)
                        writer.WriteAttributeString("showInputData", ((IRegionWithInputData)item).InputDataVisibility.ToString());

                if (item is RegionTranslatable)
                {
                    RegionTranslatable temp = (RegionTranslatable)item;
                    // Writes one element per language that has a translation, tagged with the
                    // plugin's assembly file name. On open, the first of these creates the control
                    // and the rest are merged into it.
                    for (int i = GlobalParams.AvailableLanguages.GetLength(0) - 1; i >= 0; i--)
                        if (temp.ContainsTranslationValue(GlobalParams.AvailableLanguages[i, 0]))
                        {
                            writer.WriteStartElement(Worksheet.AssemblyFileName(item));
                            writer.WriteAttributeString("lang", GlobalParams.AvailableLanguages[i, 0].ToLower());
                            // Sets which language ToXml should write for this element.
                            parsingContext.Language = GlobalParams.AvailableLanguages[i, 0];
                            item.ToXml(writer, parsingContext);
                            writer.WriteEndElement();
                        }
                }
                else if (item is RegionEvaluable)
                {
                    RegionEvaluable temp = (RegionEvaluable)item;

                    // The element name is the plugin's assembly file name. The reader picks the
                    // plugin by this name and reads math terms up to its end tag.
                    writer.WriteStartElement(Worksheet.AssemblyFileName(item));

                    if (!temp.Evaluable)
                        writer.WriteAttributeString("evaluate", temp.Evaluable.ToString().ToLower());

                    if (temp.ErrorId != Errors.NoError)
                        writer.WriteAttributeString("error", ((int)temp.ErrorId).ToString());

                    item.ToXml(writer, parsingContext);
                    // The terms are written after the plugin's own XML, inside the same element,
                    // in the order the reader expects.
                    WriteMath(writer, enumerator, temp.Terms);
                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteStartElement(Worksheet.AssemblyFileName(item));
                    item.ToXml(writer, parsingContext);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // A terminator ends this level; otherwise the next region is written at the same
            // depth.
            if (!terminator)
                WriteRegionsOneByOne(writer, enumerator, parsingContext, deep, temppoint);
        }

        /// <summary>
        /// Undoes the joining done on open: a trailing "@" splits off the contract, then a trailing
        /// "=" or "—" splits off the result and sets its action. [a, 5, "=", c, "@"] gives the
        /// contract [c], then the input [a] and the numeric result [5]. It writes input, then
        /// contract and result when present.
        /// </summary>
        private void WriteMath(XmlTextWriter writer, RegionsEnumerator enumerator, Term[] terms)
        {
            Term[] contractBounds = new Term[0];
            Term[][] termsRes;

            // Checks only the last term, so an operator with the same text anywhere else is not
            // treated as a contract.
            if (terms[terms.Length - 1] == new Term("@", TermType.Operator, 2))
            {
                termsRes = Expression.Split(terms, terms.Length - 1);

                terms = termsRes[0];
                contractBounds = termsRes[1];
            }

            CalculateType mode = CalculateType.Undefined;
            // A numeric result ends in "=" and a symbolic one in "—". When neither is last, the
            // whole list is written as input.
            if (terms[terms.Length - 1] == new Term("=", TermType.Operator, 2))
                mode = CalculateType.Numeric;
            else if (terms[terms.Length - 1] == new Term("—", TermType.Operator, 2))
                mode = CalculateType.Symbolic;

            Term[] result = new Term[0];
            if (mode != CalculateType.Undefined)
            {
                termsRes = Expression.Split(terms, terms.Length - 1);

                terms = termsRes[0];
                result = termsRes[1];
            }

            writer.WriteStartElement("input");
            WriteMathExpressionToXML(writer, enumerator, terms);
            writer.WriteEndElement();

            // A contract made only of the "#" placeholder is not written; the reader then sees no
            // contract and appends none.
            if (contractBounds.Length > 0)
                if (!(contractBounds.Length == 1 && contractBounds[0] == new Term("#", TermType.Operand, 0)))
                {
                    writer.WriteStartElement("contract");
                    WriteMathExpressionToXML(writer, enumerator, contractBounds);
                    writer.WriteEndElement();
                }

            if (result.Length > 0)
            {
                writer.WriteStartElement("result");
                // Only numeric or symbolic reach here, since result stays empty when the mode is
                // Undefined.
                writer.WriteAttributeString("action", mode == CalculateType.Numeric ? "numeric" : "symbolic");
                WriteMathExpressionToXML(writer, enumerator, result);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one e element per term with its type, argument count, preserve flag and style.
        /// The text is normalised so ReadMathExpressionFromXML can map it back to the local decimal
        /// symbol and naming.
        /// </summary>
        private void WriteMathExpressionToXML(XmlTextWriter writer, RegionsEnumerator controls, Term[] terms)
        {
            for (int i = 0; i < terms.Length; i++)
            {
                writer.WriteStartElement("e");
                
                bool isString = false;
                bool isUnit = false;
                bool isPreserved = false;

                TermInfo var = null;
                UnitDefinition un = null;

                switch (terms[i].Type)
                {
                    case TermType.Operand:
                        writer.WriteAttributeString("type", "operand");
                        // A quoted text of at least two characters is a string; the quotes are
                        // removed on write and added back on read.
                        isString = !string.IsNullOrEmpty(terms[i].Text) && terms[i].Text.Length >= 2 && terms[i].Text.StartsWith("\"") && terms[i].Text.EndsWith("\"");
                        isUnit = !string.IsNullOrEmpty(terms[i].Text) && terms[i].Text.Length >= 1 && terms[i].Text.StartsWith("'");
                        // A unit counts as preserved only when the user has not defined the same
                        // name before the current region. Only then is un set, so its default name
                        // can be written.
                        isPreserved = !Worksheet.IsDefinedByUser(controls, terms[i], controls.CurrentIndex)
                            && UnitDefinition.IsUnitPreserved(terms[i], out un);
                        // Only units that are not preserved get an explicit preserve="false",
                        // because the reader treats a missing attribute as preserved.
                        if (isUnit && !isPreserved)
                        {
                            writer.WriteAttributeString("preserve", "false");
                        }
                        break;
                    case TermType.Operator:
                        writer.WriteAttributeString("type", "operator");
                        writer.WriteAttributeString("args", terms[i].ChildCount.ToString());
                        break;
                    case TermType.Function:
                        writer.WriteAttributeString("type", "function");
                        // A preserved function gets var, which is used below to write its text in
                        // the neutral naming.
                        isPreserved = !Worksheet.IsDefinedByUser(controls, terms[i], controls.CurrentIndex)
                            && TermInfo.IsPreserved(terms[i], GlobalParams.NamingType, out var);
                        if (isPreserved)
                        {
                            writer.WriteAttributeString("preserve", "true");
                        }
                        writer.WriteAttributeString("args", terms[i].ChildCount.ToString());
                        isString = !string.IsNullOrEmpty(terms[i].Text) && terms[i].Text.Length >= 2 && terms[i].Text.StartsWith("\"") && terms[i].Text.EndsWith("\"");
                        isUnit = !string.IsNullOrEmpty(terms[i].Text) && terms[i].Text.Length >= 1 && terms[i].Text.StartsWith("'");
                        break;
                    case TermType.Bracket:
                        writer.WriteAttributeString("type", "bracket");
                        break;
                }

                string text;
                // Switches the term info to the empty naming to read the neutral name, then back
                // to the program's naming type, so the term's shared naming state is left as it
                // was.
                if (var != null)
                {
                    var.NameGuid = Guid.Empty;
                    text = var.Text;
                    var.NameGuid = GlobalParams.NamingType;
                }
                else if (un != null)
                {
                    // A preserved unit is written under its default name, and the reader maps that
                    // to the current unit name.
                    text = un.GetDefaultName();
                }
                else text = terms[i].Text;

                if (isString)
                {
                    writer.WriteAttributeString("style", "string");
                    // Strips the surrounding quotes; the reader adds them back from
                    // style="string".
                    writer.WriteString(text.Substring(1, text.Length - 2));
                }
                else if (isUnit)
                {
                    writer.WriteAttributeString("style", "unit");
                    // Drops the leading apostrophe and writes the local decimal symbol as the
                    // standard one. With a comma as local symbol, "'1,5" is written as "1.5".
                    writer.WriteString(text.Substring(1).Replace(TalviMex.Manager.GlobalParams.DecimalSymbol, TalviMex.Manager.GlobalParams.DecimalSymbolStandard));
                }
                else
                    writer.WriteString(text.Replace(TalviMex.Manager.GlobalParams.DecimalSymbol, TalviMex.Manager.GlobalParams.DecimalSymbolStandard));

                writer.WriteEndElement();
            }
        }

        #endregion

        /// <summary>
        /// Holds the parts of one expression while it is read: input, contract, result and how the
        /// result was computed. One instance is passed by ref through the recursive reads and
        /// joined into a single term list afterwards.
        /// </summary>
        private class MathExpressionData
        {
            public List<Term> Input = new List<Term>();
            public List<Term> Contract = new List<Term>();
            public List<Term> Result = new List<Term>();
            public CalculateType CalculateType = CalculateType.Undefined;
        }
    }
}
