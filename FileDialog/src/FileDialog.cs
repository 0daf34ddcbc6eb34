/*
 * The open and save dialogs of the program (FileDialog.dll). Each asks for one file name with the
 * given filter ("Description (*.ext)|*.ext|..." as WinForms reads it) and hands the asking on to
 * the WinForms OpenFileDialog / SaveFileDialog. The result is the full path, or null when the
 * user cancels.
 */
using System.Windows.Forms;

namespace TalviMex.Dialogs
{
    public static class FileDialog
    {
        public static string Open(IWin32Window owner, string filter)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = filter;
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        /// <summary>
        /// fileName, if not empty, is offered first; its folder is the one shown.
        /// </summary>
        public static string Save(IWin32Window owner, string filter, string fileName)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = filter;
                if (!string.IsNullOrEmpty(fileName))
                {
                    dialog.InitialDirectory = System.IO.Path.GetDirectoryName(fileName);
                    dialog.FileName = System.IO.Path.GetFileName(fileName);
                }
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : null;
            }
        }
    }
}
