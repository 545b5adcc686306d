/*
 * Partial class part that gives the window its screen measurements and its public state. Three
 * static helpers get a GDI device context for the desktop through Graphics.FromHwnd(IntPtr.Zero)
 * and read its pixel resolution with GetDeviceCaps. The scaling helper compares that resolution
 * with WPF's PrimaryScreenWidth. Each helper catches any exception, writes its message to the
 * console and returns a neutral fallback. The remaining properties pass values straight to and
 * from backing fields with no checks.
 */
using PurchaseManager.DataStructures;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Windows;
using Window = System.Windows.Window;
using System.Drawing;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        public string ErrorMessage { get; set; }

        #region Get Screen Information

        /// <summary>
        /// Returns device pixels per WPF unit on the primary screen. For example, 1920 pixels from
        /// HORZRES against a PrimaryScreenWidth of 1536 gives 1.25, which is 125% scaling.
        /// </summary>
        private static float GetScalingFactor()
        {
            try
            {
                Graphics g = Graphics.FromHwnd(IntPtr.Zero);
                IntPtr desktop = g.GetHdc();
                int LogicalScreenWidth = GetDeviceCaps(desktop, (int)DeviceCap.HORZRES);
                int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);

                // PrimaryScreenWidth is a double in device-independent units, so Convert.ToInt32
                // rounds it to the nearest whole number before the division.
                int ScreenWidth = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenWidth);
                int ScreenHeight = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenHeight);

                // Casting to float makes this a float division, so 1920/1536 gives 1.25 and is not
                // cut to 1. A width of zero gives Infinity or NaN, not an exception, so the catch
                // below does not handle that case.
                return LogicalScreenWidth / (float)ScreenWidth; // 1.25 = 125%
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Reached only when an exception was caught. A factor of 1 makes callers treat the
            // screen as unscaled.
            return 1;
        }

        /// <summary>
        /// Reads the primary display's width in physical pixels (HORZRES), ignoring WPF scaling. A
        /// result of 0 means a step threw, so divide by it only after checking for zero.
        /// </summary>
        private static int GetScreenWidth()
        {
            try
            {
                Graphics g = Graphics.FromHwnd(IntPtr.Zero);
                IntPtr desktop = g.GetHdc();
                return GetDeviceCaps(desktop, (int)DeviceCap.HORZRES);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return 0;
        }

        /// <summary>
        /// Same as the width helper but reads VERTRES, the height in physical pixels. It also
        /// returns 0 on failure.
        /// </summary>
        private static int GetScreenHeight()
        {
            try
            {
                Graphics g = Graphics.FromHwnd(IntPtr.Zero);
                IntPtr desktop = g.GetHdc();
                return GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return 0;
        }

        #endregion

        #region Properties

        #region Current Purchase

        public PurchasesExt LoadedPurchase
        {
            get { return _LoadedPurchase; }
            set { _LoadedPurchase = value; }
        }

        #endregion

        #region Main Window Instance

        public MainWindow MainWindowInstance
        {
            get { return _MainWindow; }
            set { _MainWindow = value; }
        }

        /// <summary>
        /// Static, so every PurchaseManagerWindow instance reads and writes one shared MainWindow
        /// reference, unlike the per-instance MainWindowInstance above.
        /// </summary>
        public static MainWindow MainWindowStaticInstance
        {
            get { return _MainWindowStatic; }
            set { _MainWindowStatic = value; }
        }

        #endregion

        #region Selected Distributor

        public DistributorCompanyExt Distributor
        {
            get { return _Distributor; }
            set { _Distributor = value; }
        }

        #endregion

        #region List of powdercoatings that have upcharges

        public List<string> UpchargePowdercoatings
        {
            get { return _UpchargePowdercoatings; }
            set { _UpchargePowdercoatings = value; }
        }

        #endregion

        #region Shift keys

        /// <summary>
        /// Plain auto-properties that start as false. They change only when code assigns them, so
        /// anything that sets them must also clear them.
        /// </summary>
        public bool LeftShiftButtonPressed { get; set; }

        public bool CtrlButtonPressed { get; set; }

        #endregion

        #region Component 3D Dictionary

        /// <summary>
        /// The setter stores the given dictionary reference as it is. Changes made later through
        /// either reference show through both, and assigning null is not blocked.
        /// </summary>
        public Dictionary<string, Component3D> Component3DDictionary
        {
            get { return _Component3DDictionary; }
            set { _Component3DDictionary = value; }
        }

        #endregion

        #region Freight Quote Records

        public Dictionary<string, FreightQuoteRecordExt> FreightQuotes
        {
            get { return _FreightQuotes; }
            set { _FreightQuotes = value; }
        }

        #endregion

        #region PlayDesigner SubAssemblies

        public Dictionary<string, PlayDesignerSubAssemblies> PD_SubAssembliesDictionary
        {
            get { return _PD_SubAssembliesDictionary; }
            set { _PD_SubAssembliesDictionary = value; }
        }

        #endregion

        #region PlayDesigner SubComponents

        public Dictionary<string, PlayDesignerSubComponents> PD_SubComponentsDictionary
        {
            get { return _PD_SubComponentsDictionary; }
            set { _PD_SubComponentsDictionary = value; }
        }

        #endregion

        #region Purchase Vault

        public Dictionary<string, PurchaseVault> PurchaseVault
        {
            get { return _PurchaseVault; }
            set { _PurchaseVault = value; }
        }

        #endregion

        #region Review Status

        public string ReviewStatus
        {
            get { return _ReviewStatus; }
            set { _ReviewStatus = value; }
        }

        #endregion

        #region KCD File Name

        public string KCDFileName
        {
            get { return _KCDFileName; }
            set { _KCDFileName = value; }
        }

        #endregion

        #region Components With Color Overrides

        public List<Component3D> ComponentsWithColorOverrides
        {
            get { return _ComponentsWithColorOverrides; }
            set { _ComponentsWithColorOverrides = value; }
        }

        #endregion

        #region Purchase Design Tab Dictionary

        public Dictionary<string, DesignTabInformation> PurchasesDesignTabDictionary
        {
            get { return _PurchasesDesignTabDictionary; }
            set { _PurchasesDesignTabDictionary = value; }
        }

        #endregion

        #region Purchase Design Tab Dictionary Temp

        /// <summary>
        /// Keeps a second dictionary of the same type beside PurchasesDesignTabDictionary. The two
        /// are separate fields, so nothing here keeps them in sync.
        /// </summary>
        public Dictionary<string, DesignTabInformation> PurchasesDesignTabDictionaryTemp
        {
            get { return _PurchasesDesignTabDictionaryTemp; }
            set { _PurchasesDesignTabDictionaryTemp = value; }
        }

        #endregion

        #region Purchase Parts Dictionary

        public Dictionary<string, PartsTableExt> PurchasesPartsDictionary
        {
            get { return _PurchasesPartsDictionary; }
            set { _PurchasesPartsDictionary = value; }
        }

        #endregion
        #endregion
    }
}
