/*
 * Exports a page's regions as an HTML document through the host's plugin interfaces. Initialize
 * fills the two arrays that the Dependences and FileTypesHandled properties return, so those
 * properties are null until it runs. SaveFileType writes positioned markup to the caller's stream
 * and saves each region that isn't IRegionFormatable as a PNG in a folder beside the target file,
 * linking it by a relative path.
 */
using System;
using TalviMex.Manager;
using TalviMex.Control;
using System.Drawing;
using System.IO;
using System.Text;
using System.Drawing.Imaging;

namespace HTMLFileType
{
    public class SavePageToHTML : TalviMex.Control.IPluginSaveFileTypes, TalviMex.Control.IPluginHandleFileTypes, TalviMex.Manager.IPlugin, IDisposable
    {
        private TalviMex.Manager.AssemblyInfo[] dependences;
        private FileType[] fileTypesHandled;

        bool TalviMex.Control.IPluginSaveFileTypes.SaveFileType(Stream stream, RegionsEnumerator enumerator, FileContext context)
        {
            // The comparison is case-sensitive, so ".HTML" returns false without touching the
            // stream.
            if (context.Extension == ".htm" | context.Extension == ".html")
            {
                // The encoding writes no byte-order mark, and leaveOpen keeps the caller's stream
                // open after disposal flushes the writer.
                using (StreamWriter sw = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))                    
                {
                    if (stream != null)
                    {
                        String startName = Path.GetFileNameWithoutExtension(context.FullName);
                        // For "C:\docs\page.html", startName is "page" and startPath is
                        // "C:\docs\page\".
                        String startPath = Path.GetDirectoryName(context.FullName) + Path.DirectorySeparatorChar + startName + Path.DirectorySeparatorChar;
                        // Has no effect when the folder exists, so images from an earlier save
                        // with the same names are overwritten.
                        Directory.CreateDirectory(startPath);
                        sw.WriteLine("<html><head><title>"+startName+"</title><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"><meta name=Generator content=\""+TalviMex.Manager.GlobalParams.Info.Title+"\"><meta name=ProgID content=\""+TalviMex.Manager.GlobalParams.Info.Title+"\"></head><body>");
                        int imagesCount = 0;
                        // Invisible regions are then not yielded by MoveNext.
                        enumerator.FilterInvisible = true;
                        while (enumerator.MoveNext())
                        {
                            // AreaRegion instances produce no output at all.
                            if (!(enumerator.Current is AreaRegion))
                            {
                                // Both coordinates are shifted by 4 and the top by TopCorrection:
                                // Location (10, 50) with TopCorrection 20 gives left 14, top 34.
                                string regionPosition = "position: absolute; left: " + Convert.ToString(enumerator.Current.Location.X + 4) + "; top: " + Convert.ToString(enumerator.Current.Location.Y + 4 - enumerator.TopCorrection) + ";";

                                if (enumerator.Current is IRegionFormatable)
                                {
                                    String regionFormat = "font-size: " + enumerator.Current.FontHeight + "pt; font-family: Courier New, Courier, mono; color: " + GlobalParams.ColorToWebColor(enumerator.Current.TextColor) + "; background-color: " + GlobalParams.ColorToWebColor(enumerator.Current.BackColor) + ";";
                                    if (((IRegionFormatable)enumerator.Current).Bold) regionFormat += " font-weight: bold;";
                                    if (((IRegionFormatable)enumerator.Current).Italic) regionFormat += " font-style: italic;";
                                    // A region with a link is underlined even when Underline is
                                    // off.
                                    if (((IRegionFormatable)enumerator.Current).Underline || !string.IsNullOrEmpty(enumerator.Current.link)) regionFormat += " text-decoration: underline;";
                                    if (enumerator.Current.Border) regionFormat += " border: solid 1px Black;";
                                    // Encoding happens before "\r" becomes " <BR>", so the tag is
                                    // not escaped; "\n" is left in the text.
                                    sw.WriteLine("<div style=\"" + regionPosition + " width: " + enumerator.Current.Size.Width + ";\"><span style=\"" + regionFormat + "\">" + System.Net.WebUtility.HtmlEncode(enumerator.Current.ToString()).Replace("\r", " <BR>") + "</span></div>");
                                }
                                else
                                {                               
                                    // The counter numbers images in document order: page_0.png,
                                    // page_1.png and so on.
                                    string imgname = (startName + "_" + imagesCount++) + ".png";
                                    using (Bitmap bmp = enumerator.Current.DrawToBitmap())
                                        bmp.Save(startPath + imgname, System.Drawing.Imaging.ImageFormat.Png);
                                    // The src is relative, so it resolves only while the HTML file
                                    // stays next to its image folder.
                                    sw.WriteLine("<div style=\"" + regionPosition + "\"><img src=\"" + startName +"/"+ imgname + "\" /></div>");
                                }
                            }
                        }
                        sw.WriteLine("</body></html>");
                    }
                }
                // True means the extension was handled.
                return true;
            }
            else
            {
                return false;
            }
        }


        #region IPlugin interface members

        TalviMex.Manager.AssemblyInfo[] TalviMex.Manager.IPlugin.Dependences
        {
            get { return dependences; }
        }

        void TalviMex.Manager.IPlugin.Initialize()
        {
            // Declares the host application, matched by version and GUID, as this plugin's
            // dependency.
            dependences = new TalviMex.Manager.AssemblyInfo[] 
            { 
                new AssemblyInfo("TalviMex Studio", new Version(0, 90), new Guid("a37cba83-b69c-4c71-9992-55ff666763bd"))
            };

            // Only saving is offered for these extensions.
            fileTypesHandled = new FileType[]
            {
                new FileType("HTML files",new String[]{".htm",".html"},FileBehavior.Save)
            };
        }

        #endregion

        #region IPluginHandleFileTypes Members

        FileType[] IPluginHandleFileTypes.FileTypesHandled
        {
            get { return fileTypesHandled; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The plugin holds no resources, so there is nothing to release.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        #endregion
    }

}
