/*
 * Holds fields for one part of a WPF window: main-window references, a user object with its
 * permissions, a UI element, and a native GDI query for device capabilities.
 */
using System;
using System.Drawing.Drawing2D;
using System.Media;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;


using PurchaseManager.DataStructures;

using Renci.SshNet;
using Renci.SshNet.Sftp;

using SQLTables;


using HorizontalAlignment = System.Windows.HorizontalAlignment;
using TextBox = System.Windows.Controls.TextBox;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        #region//Definitions
        MainWindow _MainWindow;
        /// <summary>
        /// Static, so one value is shared by every instance of this window, unlike the per-instance
        /// reference above.
        /// </summary>
        static MainWindow _MainWindowStatic;
        UIElement ClearText;
        PlayDesignerUser _UI;

        /// <summary>
        /// P/Invoke into GDI; takes a device-context handle and a capability index and returns that
        /// capability as an integer.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        PlayDesignerPermissionsExt _UI_Permissions;
        #endregion
    }
}
