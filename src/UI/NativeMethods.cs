using System;
using System.Runtime.InteropServices;
using System.Windows;


namespace PurchaseManager.UI
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Flags for MonitorFromWindow that choose which monitor to return when the window is not
        /// on any monitor.
        /// </summary>
        public const int MONITOR_DEFAULTTOPRIMERTY = 0x00000001;
        /// <summary>
        /// Returns the monitor closest to the window, so no null handle comes back for an
        /// off-screen window.
        /// </summary>
        public const int MONITOR_DEFAULTTONEAREST = 0x00000002;

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// The handle of the icon at nIconIndex in an executable, DLL or icon file; zero when the
        /// file holds none.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);
    }
}
