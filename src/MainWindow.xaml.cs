/*
 * Part of the main WPF window. It holds application-wide state that other code reads and replaces
 * through public properties, and it has three static helpers that query the primary display
 * through GDI. Each wrapping property is a plain pass-through: the getter returns the stored
 * reference and the setter overwrites it with no validation, copy or null check. Every caller that
 * reads a collection property therefore shares and mutates the same instance. The screen helpers
 * each get a desktop device context and call GetDeviceCaps, and fall back to a fixed value when
 * anything throws.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using Renci.SshNet;
using SQLTables;

using MySql;
using MySqlX;
using MySql.Data.MySqlClient;

using Newtonsoft.Json;

using DS = PurchaseManager.DataStructures;
using PDXML = PlayDesignerData.XML;
using UI = PurchaseManager.UI.Forms;

namespace PurchaseManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private Attributes
        /// <summary>
        /// Backing store for PlayDesignerUsers. It has no initializer, so it stays null until a
        /// constructor or the PlayDesignerUsers setter assigns it.
        /// </summary>
        private Dictionary<string, DS.UserType> _PlayDesignerUsers;
        private UIElement ClearText;
        /// <summary>
        /// A System.Threading.Timer runs its callback on a thread-pool thread, not the WPF
        /// dispatcher thread. Any callback that touches this window's controls has to marshal
        /// through Dispatcher. Because the field is public, other code can replace or dispose the
        /// timer.
        /// </summary>
        public System.Threading.Timer timer;
        #endregion


        #region Screen Information

        /// <summary>
        /// Binds to GDI's GetDeviceCaps. nIndex selects which capability to read; here it is the
        /// HORZRES and VERTRES members of DS.DeviceCap, which GDI reports as the display's width
        /// and height in pixels.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Returns GDI pixels per WPF device-independent unit along the horizontal axis.
        /// PrimaryScreenWidth is measured in device-independent units, so dividing the GDI width by
        /// it gives the scale. For example, 2880 pixels over 1920 units yields 1.5, and equal
        /// values yield 1.0.
        /// </summary>
        private static float GetScalingFactor()
        {
            try
            {
                // Graphics.FromHwnd with IntPtr.Zero wraps the whole desktop, so GetHdc below
                // returns a device context for the screen rather than for this window.
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                IntPtr desktop = graphics.GetHdc();
                int deviceScreenWidth = GetDeviceCaps(desktop, (int)DS.DeviceCap.HORZRES);
                int deviceScreenHeight = GetDeviceCaps(desktop, (int)DS.DeviceCap.VERTRES);
                // Convert.ToInt32 rounds to the nearest whole number, using banker's rounding at
                // .5. A fractional logical width such as 1706.67 becomes 1707, so the resulting
                // ratio is close but not exact.
                int logicalScreenWidth = Convert.ToInt32(SystemParameters.PrimaryScreenWidth);
                int logicalScreenHeight = Convert.ToInt32(SystemParameters.PrimaryScreenHeight);
                // The cast to float forces floating-point division. Dividing the two ints
                // directly, 2880 / 1920 would truncate to 1 and lose the fractional scale.
                return deviceScreenWidth / (float)logicalScreenWidth;
            }
            catch (Exception ex)
            {
                // Any exception is written to the console and reported as a factor of 1. Callers
                // then fall back to unscaled sizes instead of seeing the exception.
                Console.WriteLine(ex.Message);
                return 1f;
            }
        }

        /// <summary>
        /// Returns the primary display width as GDI reports it for the desktop device context. The
        /// result is in pixels, not the device-independent units of SystemParameters.
        /// </summary>
        private static int GetScreenWidth()
        {
            try
            {
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                IntPtr desktop = graphics.GetHdc();
                return GetDeviceCaps(desktop, (int)DS.DeviceCap.HORZRES);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // 0 is the failure result. A caller that divides by this value or sizes a window
                // to it has to test for 0 first.
                return 0;
            }
        }

        /// <summary>
        /// Same steps as GetScreenWidth but reads VERTRES, and likewise returns 0 on any exception.
        /// </summary>
        private static int GetScreenHeight()
        {
            try
            {
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                IntPtr desktop = graphics.GetHdc();
                return GetDeviceCaps(desktop, (int)DS.DeviceCap.VERTRES);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 0;
            }
        }

        #endregion


        #region Public Attributes

        /// <summary>
        /// Every wrapping property in this region has the same shape: the getter returns the field,
        /// and the setter overwrites it without validation, events or copying. Assigning null
        /// through any of them is accepted as is.
        /// </summary>
        public string ProgramName
        {
            get { return _ProgramName; }
            set { _ProgramName = value; }
        }
        public Dictionary<string, string> PQOnlyManuf
        {
            get { return _PQOnlyManuf; }
            set { _PQOnlyManuf = value; }
        }
        public DS.PurchaseManagerOptions PM_Options
        {
            get { return _PM_Options; }
            set { _PM_Options = value; }
        }
        /// <summary>
        /// Plain int with no range check, so zero or negative values are stored exactly as given.
        /// </summary>
        public int MaxHoldToWeeks
        {
            get { return _MaxHoldToWeeks; }
            set { _MaxHoldToWeeks = value; }
        }
        public bool ShowPoints
        {
            get { return _ShowPoints; }
            set { _ShowPoints = value; }
        }

        /// <summary>
        /// Auto-property, so no named field backs it. Other code can reach the value only through
        /// this property.
        /// </summary>
        public string ErrorMessage { get; set; }

        public bool HWAcceleration
        {
            get { return _HWAcceleration; }
            set { _HWAcceleration = value; }
        }
        /// <summary>
        /// eNotif and NS share a type but wrap different fields, so assigning one leaves the other
        /// unchanged.
        /// </summary>
        public DS.NotificationSettings eNotif
        {
            get { return _eNotif; }
            set { _eNotif = value; }
        }
        public List<string> DesignMgrs
        {
            get { return _DesignMgrs; }
            set { _DesignMgrs = value; }
        }
        public bool UpdateReminder
        {
            get { return _UpdateReminder; }
            set { _UpdateReminder = value; }
        }

        /// <summary>
        /// Auto-property holding a DS.PMVersion reference. It is null until assigned.
        /// </summary>
        public DS.PMVersion PMV { get; set; }

        public string AssemblyVersion
        {
            get { return _AssemblyVersion; }
            set { _AssemblyVersion = value; }
        }
        public string SearchPath
        {
            get { return _SearchPath; }
            set { _SearchPath = value; }
        }
        /// <summary>
        /// DataPolled and PurchaseManagerOpen are stored flags only. Setting them starts or stops
        /// nothing by itself.
        /// </summary>
        public bool DataPolled
        {
            get { return _DataPolled; }
            set { _DataPolled = value; }
        }
        public bool PurchaseManagerOpen
        {
            get { return _PurchaseManagerOpen; }
            set { _PurchaseManagerOpen = value; }
        }
        public Dictionary<string, DS.LeadTimes> LeadTimesDictionary
        {
            get { return _LeadTimesDictionary; }
            set { _LeadTimesDictionary = value; }
        }
        public DS.NotificationSettings NS
        {
            get { return _NotificationSettings; }
            set { _NotificationSettings = value; }
        }
        public Dictionary<string, DS.UserType> PlayDesignerUsers
        {
            get { return _PlayDesignerUsers; }
            set { _PlayDesignerUsers = value; }
        }
        /// <summary>
        /// TrueUserType and UserTypeOverride are separate fields. Neither setter touches the other,
        /// so code needing a single effective type must choose which one to read.
        /// </summary>
        public string TrueUserType
        {
            get { return _TrueUserType; }
            set { _TrueUserType = value; }
        }
        public int LockDuration
        {
            get { return _LockDuration; }
            set { _LockDuration = value; }
        }
        public string SupportPath
        {
            get { return _SupportPath; }
            set { _SupportPath = value; }
        }
        /// <summary>
        /// Stored as a double with no bounds. Any value, including negative, zero or NaN, is kept
        /// as given.
        /// </summary>
        public double PriceAdjustment
        {
            get { return _PriceAdjustment; }
            set { _PriceAdjustment = value; }
        }
        public DS.PurchasesExt PurchaseData
        {
            get { return _PurchaseData; }
            set { _PurchaseData = value; }
        }
        public Dictionary<string, DS.FieldType> SurchargeInformation
        {
            get { return _SurchargeInformation; }
            set { _SurchargeInformation = value; }
        }
        public Dictionary<string, DS.FieldType> PriceIncreaseInformation
        {
            get { return _PriceIncreaseInformation; }
            set { _PriceIncreaseInformation = value; }
        }
        public Dictionary<string, DS.FieldType> PromoBoxInformation
        {
            get { return _PromoBoxInformation; }
            set { _PromoBoxInformation = value; }
        }
        public Dictionary<string, DS.DesignTabInformation> PurchasesDesignTabDictionary
        {
            get { return _PurchasesDesignTabDictionary; }
            set { _PurchasesDesignTabDictionary = value; }
        }
        /// <summary>
        /// Backed by a different field from PurchasesDesignTabDictionary. Assigning one dictionary
        /// to the other makes both names refer to the same instance, so edits through either show
        /// in both unless a new dictionary is built.
        /// </summary>
        public Dictionary<string, DS.DesignTabInformation> PurchasesDesignTabDictionaryTemp
        {
            get { return _PurchasesDesignTabDictionaryTemp; }
            set { _PurchasesDesignTabDictionaryTemp = value; }
        }
        public Dictionary<string, DS.PartsTableExt> PurchasesPartsDictionary
        {
            get { return _PurchasesPartsDictionary; }
            set { _PurchasesPartsDictionary = value; }
        }
        /// <summary>
        /// The color dictionaries share the value type DS.ColorsType but each sits on its own
        /// field. A lookup must pick the right dictionary, because none falls back to another.
        /// </summary>
        public Dictionary<string, DS.ColorsType> HDPE_Layered_Dictionary
        {
            get { return _HDPE_Layered_Dictionary; }
            set { _HDPE_Layered_Dictionary = value; }
        }
        public Dictionary<string, DS.ColorsType> HDPE_Solid_Dictionary
        {
            get { return _HDPE_Solid_Dictionary; }
            set { _HDPE_Solid_Dictionary = value; }
        }
        public Dictionary<string, DS.ColorsType> LDPE_Dictionary
        {
            get { return _LDPE_Dictionary; }
            set { _LDPE_Dictionary = value; }
        }
        public Dictionary<string, DS.ColorsType> PlayTuff_Dictionary
        {
            get { return _PlayTuff_Dictionary; }
            set { _PlayTuff_Dictionary = value; }
        }
        public Dictionary<string, DS.ColorsType> Powdercoat_Dictionary
        {
            get { return _Powdercoat_Dictionary; }
            set { _Powdercoat_Dictionary = value; }
        }
        public Dictionary<string, DS.ColorsType> Shrooms_Dictionary
        {
            get { return _Shrooms_Dictionary; }
            set { _Shrooms_Dictionary = value; }
        }
        public Dictionary<string, DS.ColorsType> Vendor_Dictionary
        {
            get { return _Vendor_Dictionary; }
            set { _Vendor_Dictionary = value; }
        }
        /// <summary>
        /// Wraps _BomDataDictionary, whose spelling differs from the property name, so a search for
        /// the property name will not find the field. Each key maps to a list, so an absent key and
        /// an empty list are different states.
        /// </summary>
        public Dictionary<string, List<UI.BOMDataType>> BOMDataDictionary
        {
            get { return _BomDataDictionary; }
            set { _BomDataDictionary = value; }
        }
        public Dictionary<string, string> LongPrefixes
        {
            get { return _LongPrefixes; }
            set { _LongPrefixes = value; }
        }
        public Dictionary<string, List<string>> SuffixDictionary
        {
            get { return _SuffixDictionary; }
            set { _SuffixDictionary = value; }
        }
        public Dictionary<string, string> FilenameSuffixDictionary
        {
            get { return _FilenameSuffixDictionary; }
            set { _FilenameSuffixDictionary = value; }
        }
        public Dictionary<string, DS.AXSubCompCorrection> SubComponentCorrections
        {
            get { return _SubComponentCorrections; }
            set { _SubComponentCorrections = value; }
        }
        /// <summary>
        /// Two-level lookup: the outer key selects an inner string-to-string map. The setter
        /// replaces only the outer reference, and inner maps stay shared with whoever holds them.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GarriZaePrefixDictionary
        {
            get { return _GarriZaePrefixDictionary; }
            set { _GarriZaePrefixDictionary = value; }
        }
        /// <summary>
        /// SurfaceMountPlatePN and SurfaceMountPostPlates are independent lists. Nothing here keeps
        /// them in step or checks them for duplicates.
        /// </summary>
        public List<string> SurfaceMountPlatePN
        {
            get { return _SurfaceMountPlatePN; }
            set { _SurfaceMountPlatePN = value; }
        }
        public List<string> SurfaceMountPostPlates
        {
            get { return _SurfaceMountPostPlates; }
            set { _SurfaceMountPostPlates = value; }
        }
        public List<DS.AnnouncementData> Announcements
        {
            get { return _Announcements; }
            set { _Announcements = value; }
        }
        /// <summary>
        /// The four ListType lists and StatusTypeList are exposed as mutable lists. Callers can add
        /// or remove entries in place as well as replace the list.
        /// </summary>
        public List<ListType> ProjectTypes
        {
            get { return _ProjectTypes; }
            set { _ProjectTypes = value; }
        }
        public List<ListType> CustomerTypes
        {
            get { return _CustomerTypes; }
            set { _CustomerTypes = value; }
        }
        public List<ListType> ContractTypes
        {
            get { return _ContractTypes; }
            set { _ContractTypes = value; }
        }
        public List<ListType> InstallTypes
        {
            get { return _InstallTypes; }
            set { _InstallTypes = value; }
        }
        public List<StatusType> StatusTypeList
        {
            get { return _StatusTypeList; }
            set { _StatusTypeList = value; }
        }
        /// <summary>
        /// Maps a string key to a list of contacts. DistributorCompanies uses its own dictionary,
        /// and nothing here checks that the two share keys.
        /// </summary>
        public Dictionary<string, List<DS.DistributorContactExt>> DistributorContacts
        {
            get { return _DistributorContacts; }
            set { _DistributorContacts = value; }
        }
        public Dictionary<string, DS.DistributorCompanyExt> DistributorCompanies
        {
            get { return _DistributorCompanies; }
            set { _DistributorCompanies = value; }
        }
        public DS.ProjectData ProjectPropertiesData
        {
            get { return _ProjectPropertiesData; }
            set { _ProjectPropertiesData = value; }
        }
        public Dictionary<string, PDXML.ReplacementLogData> ReplacementLogXML
        {
            get { return _ReplacementLogXML; }
            set { _ReplacementLogXML = value; }
        }
        public Dictionary<string, DS.PlayDesignerPricingExt> PD_Pricing
        {
            get { return _PD_Pricing; }
            set { _PD_Pricing = value; }
        }
        public Dictionary<string, DS.Component3D> Component3DDictionary
        {
            get { return _Component3DDictionary; }
            set { _Component3DDictionary = value; }
        }
        public string KCDFileName
        {
            get { return _KCDFileName; }
            set { _KCDFileName = value; }
        }

        /// <summary>
        /// Plain flag. Setting it does not close the window or block closing on its own.
        /// </summary>
        public bool CanClose
        {
            get { return _CanClose; }
            set { _CanClose = value; }
        }
        public string ProjectName
        {
            get { return _ProjectName; }
            set { _ProjectName = value; }
        }

        public bool CanEdit
        {
            get { return _CanEdit; }
            set { _CanEdit = value; }
        }
        public List<string> RequiredImageFiles
        {
            get { return _RequiredImageFiles; }
            set { _RequiredImageFiles = value; }
        }
        public string ComponentDataPath
        {
            get { return _ComponentDataPath; }
            set { _ComponentDataPath = value; }
        }
        public string ColorDataPath
        {
            get { return _ColorDataPath; }
            set { _ColorDataPath = value; }
        }
        public string StartupString
        {
            get { return _StartupString; }
            set { _StartupString = value; }
        }

        /// <summary>
        /// obsoleteCount and revisedCount are auto-properties that default to 0 unless assigned.
        /// Nothing here resets them between uses.
        /// </summary>
        public int obsoleteCount { get; set; }
        public int revisedCount { get; set; }

        public Dictionary<string, List<DS.Products_SubData>> ProductSubDataDictionary
        {
            get { return _ProductSubDataDictionary; }
            set { _ProductSubDataDictionary = value; }
        }
        public Dictionary<string, List<DS.Independent_SubData>> IndependentSubDataDictionary
        {
            get { return _IndependentSubDataDictionary; }
            set { _IndependentSubDataDictionary = value; }
        }

        /// <summary>
        /// UserInformation and UserPermissions are stored independently. Replacing one does not
        /// refresh or clear the other.
        /// </summary>
        public DS.PlayDesignerUserExt UserInformation
        {
            get { return _UserInformation; }
            set { _UserInformation = value; }
        }
        public DS.PlayDesignerPermissionsExt UserPermissions
        {
            get { return _UserPermissions; }
            set { _UserPermissions = value; }
        }

        public string TrueUserName
        {
            get { return _TrueUserName; }
            set { _TrueUserName = value; }
        }

        public string UserTypeOverride
        {
            get { return _UserTypeOverride; }
            set { _UserTypeOverride = value; }
        }

        /// <summary>
        /// Stored flag only. Reading it runs no network test, so it reflects whatever value was
        /// last assigned.
        /// </summary>
        public bool InternetConnected
        {
            get { return _InternetConnected; }
            set { _InternetConnected = value; }
        }

        /// <summary>
        /// Each key maps to a list of DS.ComponentData. The setter swaps the whole dictionary, and
        /// existing references held elsewhere keep pointing at the old one.
        /// </summary>
        public Dictionary<string, List<DS.ComponentData>> QuoteItemsDictionary
        {
            get { return _QuoteItemsDictionary; }
            set { _QuoteItemsDictionary = value; }
        }

        #endregion
    }
}
