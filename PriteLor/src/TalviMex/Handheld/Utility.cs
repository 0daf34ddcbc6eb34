/*
 * Static helpers that call Windows CE functions on whichever window is currently in the
 * foreground. They switch that window between full screen and a screen that leaves room for the
 * taskbar, show or hide the Start and input panel icons, and minimize it. They also load icons
 * embedded in the assembly. Because every call uses GetForegroundWindow, it must run while the
 * application's window is in front. ScreenManager applies full screen first and the Start icon
 * second, and sets the input panel icon only when not in full screen.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace TalviMex.Handheld
{
    public class Utility
    {
        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern IntPtr GetForegroundWindow();

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern bool GetWindowRect(
            IntPtr hWnd,
            out Rectangle rect);

        [DllImport("aygshell.dll", SetLastError = true)]
        internal static extern bool SHFullScreen(
                IntPtr hwndRequester,
                int dwState);

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern bool SetWindowPos(
          IntPtr hwnd,             // window handle
          IntPtr hWndInsertAfter, // placement-order handle
          int X,                  // horizontal position
          int Y,                  // vertical position
          int cx,                 // width
          int cy,                 // height
          int uFlags);            // window positioning flags

        /// <summary>
        /// Read once, when the class is first used; leaving full screen uses it both as the
        /// window's top offset and as the amount taken off its height.
        /// </summary>
        public static int HHTASKBARHEIGHT = Screen.PrimaryScreen.WorkingArea.Y;
        const int SHFS_HIDETASKBAR = 0x0002;
        const int SHFS_SHOWTASKBAR = 0x0001;
        const int SWP_NOZORDER = 0x0004;
        const int SHFS_HIDESIPBUTTON = 0x0008;
        const int SHFS_SHOWSIPBUTTON = 0x0004;
        const int SHFS_HIDESTARTICON = 0x0020;
        const int SHFS_SHOWSTARTICON = 0x0010;
        const int SW_MINIMIZE = 6;

        [DllImport("CoreDll")]
        public static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

        /// <summary>
        /// Keeps the window's current width and height. Full screen hides the taskbar and input
        /// panel button and moves the window to 0,0. Otherwise it shows them and moves the window
        /// down by HHTASKBARHEIGHT, e.g. a 240 by 320 window with a value of 26 becomes 240 by 294
        /// at 0,26.
        /// </summary>
        public static void SetFullScreen(bool isFullScreen)
        {
            IntPtr hWnd = Utility.GetForegroundWindow();
            Rectangle screenRect;
            Utility.GetWindowRect(hWnd, out screenRect);
            int x = screenRect.Right - screenRect.Left;      // Width of screen
            int y = screenRect.Bottom - screenRect.Top;       // Height of screen
            if (isFullScreen)
            {
                Utility.SHFullScreen(hWnd, SHFS_HIDETASKBAR | SHFS_HIDESIPBUTTON);
                // SWP_NOZORDER keeps the stacking order, so the zero insert-after handle is not
                // used.
                Utility.SetWindowPos(hWnd, IntPtr.Zero, 0, 0, x, y, SWP_NOZORDER);
            }
            else
            {
                Utility.SHFullScreen(hWnd, SHFS_SHOWTASKBAR | SHFS_SHOWSIPBUTTON);
                Utility.SetWindowPos(hWnd, IntPtr.Zero, 0, HHTASKBARHEIGHT, x, y - HHTASKBARHEIGHT, SWP_NOZORDER);
            }
        }

        public static void SetStartIconVisible(bool IsVisible)
        {
            IntPtr hWnd = Utility.GetForegroundWindow();
            if (IsVisible)
            {
                Utility.SHFullScreen(hWnd, SHFS_SHOWSTARTICON);
            }
            else
            {
                Utility.SHFullScreen(hWnd, SHFS_HIDESTARTICON);
            }
        }

        public static void SetSIPIconVisible(bool IsVisible)
        {
            IntPtr hWnd = Utility.GetForegroundWindow();
            if (IsVisible)
            {
                Utility.SHFullScreen(hWnd, SHFS_SHOWSIPBUTTON);
            }
            else
            {
                Utility.SHFullScreen(hWnd, SHFS_HIDESIPBUTTON);
            }
        }

        public static void ScreenManager(bool IsStartIconShow, bool IsSIPIconShow, bool IsFullScreen)
        {
            Utility.SetFullScreen(IsFullScreen);
            Utility.SetStartIconVisible(IsStartIconShow);
            // In full screen the input panel button has already been hidden by SetFullScreen, so
            // its visibility flag is applied only outside full screen.
            if (!IsFullScreen)
            {
                Utility.SetSIPIconVisible(IsSIPIconShow);
            }
        }

        public static void Minimize()
        {
            IntPtr hWnd = Utility.GetForegroundWindow();
            Utility.ShowWindow(hWnd, SW_MINIMIZE);
        }

        /// <summary>
        /// Looks up an embedded resource named after the executing assembly, e.g. name "app" gives
        /// "&lt;assembly name&gt;.img.app.ico".
        /// </summary>
        internal static Icon GetIcon(string name)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            Stream mapStream = thisAssembly.GetManifestResourceStream(thisAssembly.GetName().Name + ".img." + name + ".ico");
            return new Icon(mapStream);
        }
    }
}
