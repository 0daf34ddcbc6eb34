/*
 * Wraps a full file path for a recent-file menu entry. RecentToolStripItem builds a RecentPage
 * from the path and uses its file-name part as the menu text, so the full path stays with the
 * item.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace TalviMex.Handheld
{
    public class RecentPage
    {
        private string fullName;
        public string FullName
        {
            get
            {
                return fullName;
            }
            set
            {
                fullName = value;
            }
        }
        public string Name
        {
            get
            {
                // Takes everything after the last directory separator; with no separator
                // LastIndexOf gives -1, so the whole string is returned, and a null path throws
                // here.
                return fullName.Substring(fullName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            }
        }

        public RecentPage(string fullName)
        {
            this.fullName = fullName;
        }
    }

    public class RecentToolStripItem : MenuItem
    {
        public RecentPage RecentPage;

        public RecentToolStripItem(string fullName)
        {
            RecentPage = new RecentPage(fullName);
            this.Text = RecentPage.Name;
        }
    }
}
