/*
 * Sets up the main purchasing window. The constructor first checks security and loads the
 * signed-in user, that user's permissions and the shared option records, retrying each database
 * read until it returns a value. It then applies the purchase manager options that can block
 * startup, records the installed program versions against the user, and chooses support-file paths
 * by user class and type. Failures are held in _ErrorMessage and _ErrorTitle or _KillSwitch.
 * Window_ContentRendered reads these once the window has drawn and either continues into opening
 * KCD files or shows the message and calls KillApp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Printing;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using GraphicsHelper;
using MailKit;
using MailKit.Net.Pop3;
using MailKit.Security;
using MimeKit;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PlayDesignerData.XML;
using PurchaseManager.DataStructures;
using PurchaseManager.UI;
using PurchaseManager.UI.Forms;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using SQLTables;
using static PurchaseManager.Utilities.GALMELIN_Operations;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Brush = System.Windows.Media.Brush;
using System.Media;
using System.Security.Permissions;
using StringHelper;
using System.Windows.Forms;
using System.ServiceProcess;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace PurchaseManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Class Properties

        /// <summary>
        /// Only the keys are filled in; every value is an empty string, so the dictionary serves as
        /// a set of manufacturer names.
        /// </summary>
        Dictionary<string, string> _PQOnlyManuf = new Dictionary<string, string>(){{"ULTIMATERB", ""}, {"RUBBER DESIGNS", ""}};
        
        PurchaseManagerOptions _PM_Options = new PurchaseManagerOptions();

        int _MaxHoldToWeeks = 0;

        bool _ShowPoints = false;

        bool _HWAcceleration = true;

        /// <summary>
        /// Set by ProcessPurchaseManagerOptions when the options block this user;
        /// Window_ContentRendered then skips normal startup and only shows KillMessage (if any)
        /// before KillApp.
        /// </summary>
        bool _KillSwitch = false;
        
        NotificationSettings _eNotif = new NotificationSettings();

        bool _UpdateWindowOpen = false;
        
        bool _UpdateReminder = true;
        
        string _AssemblyVersion = String.Empty;

        #region Internet Offline Variables

        public bool InternetOfflineGracePeriodActive = false;

        #endregion

        bool _UpdateNeeded = false;

        /// <summary>
        /// Together with _ErrorTitle this carries a startup failure from the constructor to
        /// Window_ContentRendered, which treats both being empty as a successful start.
        /// </summary>
        string _ErrorMessage = String.Empty;

        string _ErrorTitle = String.Empty;

        bool _DataPolled = false;

        bool _PurchaseManagerOpen = false;

        Dictionary<string, LeadTimes> _LeadTimesDictionary = new Dictionary<string, LeadTimes>();

        NotificationSettings _NotificationSettings = null;

        string _TrueUserType = String.Empty;

        public bool SimulateRep = false;

        bool _LoadFromDatabase = true;

        bool _LoadFromPublic = true;

        string _ProgramName = "PurchaseManager";

        /// <summary>
        /// Empty, so the user is looked up by the hardware fingerprint and not by an ID.
        /// </summary>
        string _UID = String.Empty;

        /// <summary>
        /// When true, IsAdministrator returns true without asking Windows for the current user's
        /// role.
        /// </summary>
        static bool _DebugMode = false;

        string _SearchPath = String.Empty;

        List<string> _DesignMgrs = new List<string>();

        bool _CanEdit = false;

        /// <summary>
        /// The connection check runs every 15 minutes (see CheckConnectionMinutes in the
        /// constructor); these give the same interval for the grace period message.
        /// </summary>
        int _TimerMinutes = 15;

        int _TimerSeconds = 900;

        private static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();

        int _LockDuration = 180;

        #region Purchase Properties

        double _PriceAdjustment = 1; // Actually used as a multiplier.

        PurchasesExt _PurchaseData = new PurchasesExt();

        #region Information Dictionaries

        Dictionary<string, FieldType> _SurchargeInformation = new Dictionary<string, FieldType>();

        Dictionary<string, FieldType> _PriceIncreaseInformation = new Dictionary<string, FieldType>();

        Dictionary<string, FieldType> _PromoBoxInformation = new Dictionary<string, FieldType>();

        #endregion

        Dictionary<string, DesignTabInformation> _PurchasesDesignTabDictionary = new Dictionary<string, DesignTabInformation>();

        Dictionary<string, DesignTabInformation> _PurchasesDesignTabDictionaryTemp = new Dictionary<string, DesignTabInformation>();

        Dictionary<string, PartsTableExt> _PurchasesPartsDictionary = new Dictionary<string, PartsTableExt>();

        #endregion;

        #region Color Dictionaries

        Dictionary<string, ColorsType> _HDPE_Layered_Dictionary = new Dictionary<string, ColorsType>();

        Dictionary<string, ColorsType> _HDPE_Solid_Dictionary = new Dictionary<string, ColorsType>();

        Dictionary<string, ColorsType> _LDPE_Dictionary = new Dictionary<string, ColorsType>();

        Dictionary<string, ColorsType> _PlayTuff_Dictionary = new Dictionary<string, ColorsType>();

        Dictionary<string, ColorsType> _Powdercoat_Dictionary = new Dictionary<string, ColorsType>();

        Dictionary<string, ColorsType> _Shrooms_Dictionary = new Dictionary<string, ColorsType>();

        Dictionary<string, ColorsType> _Vendor_Dictionary = new Dictionary<string, ColorsType>();

        #endregion

        #region Parts Dictionaries

        public Dictionary<string, PartsTableExt> PartsDictionary = new Dictionary<string, PartsTableExt>();

        public Dictionary<string, PartsTableExt> DisabledPartsDictionary = new Dictionary<string, PartsTableExt>();

        public Dictionary<string, PartsTableExt> PurchasingPartsDictionary = new Dictionary<string, PartsTableExt>();

        public Dictionary<string, PartsTableExt> PurchasingDisabledPartsDictionary = new Dictionary<string, PartsTableExt>();

        #endregion

        #region BOM Dictionaries

        Dictionary<string, List<BOMDataType>> _BomDataDictionary = new Dictionary<string, List<BOMDataType>>();

        #endregion

        #region File Types

        Dictionary<string, string> _LongPrefixes = new Dictionary<string, string>();

        Dictionary<string, List<string>> _SuffixDictionary = new Dictionary<string, List<string>>();

        Dictionary<string, string> _FilenameSuffixDictionary = new Dictionary<string, string>();

        // Used to just replace the specific AX component you need
        public Dictionary<string, AXSubCompCorrection> _SubComponentCorrections = new Dictionary<string, AXSubCompCorrection>();

        Dictionary<string, Dictionary<string, string>> _RotoTubePrefixDictionary = new Dictionary<string, Dictionary<string, string>>();

        Dictionary<string, Dictionary<string, string>> _GarriZaePrefixDictionary = new Dictionary<string, Dictionary<string, string>>();

        #endregion

        #region Exception Lists

        List<string> _SurfaceMountPlatePN = new List<string>();
        List<string> _SurfaceMountPostPlates = new List<string>();

        #endregion Exception Lists

        #region Lists

        List<AnnouncementData> _Announcements = new List<AnnouncementData>();

        List<ListType> _ProjectTypes = new List<ListType>();

        List<ListType> _CustomerTypes = new List<ListType>();

        List<ListType> _ContractTypes = new List<ListType>();

        List<ListType> _InstallTypes = new List<ListType>();

        List<StatusType> _StatusTypeList = new List<StatusType>();

        #endregion

        #region Distributor Contacts

        HardwareCredentials userCredentials = Hardware.GetPlayDesignerCredentials("C");

        // Keyed by Distributor name
        Dictionary<string, List<DistributorContactExt>> _DistributorContacts = new Dictionary<string, List<DistributorContactExt>>();

        // Keyed by Distributor name
        Dictionary<string, DistributorCompanyExt> _DistributorCompanies = new Dictionary<string, DistributorCompanyExt>();

        #endregion

        ProjectData _ProjectPropertiesData = new ProjectData();

        string _KCDFileName = String.Empty;

        /// <summary>
        /// VirtualScreenWidth spans the bounding area of all monitors, not just the primary screen.
        /// </summary>
        double Full_Screen_Width = SystemParameters.VirtualScreenWidth;

        /// <summary>
        /// Set to true next to each error or kill message shown in this file, before the window is
        /// closed.
        /// </summary>
        bool _CanClose = false;

        string _ProjectName = String.Empty;

        List<string> _RequiredImageFiles = new List<string>();

        Dictionary<string, PlayDesignerPricingExt> _PD_Pricing = new Dictionary<string, PlayDesignerPricingExt>();

        Dictionary<string, Component3D> _Component3DDictionary = new Dictionary<string, Component3D>();
        
        public bool AddSurcharge = true;

        string KillMessage = String.Empty;

        public Dictionary<string, ReplacementLogData> _ReplacementLogXML = new Dictionary<string, ReplacementLogData>();

        public Dictionary<string, SwingSubData> SwingSubXML = new Dictionary<string, SwingSubData>();

        #endregion

        /// <summary>
        /// The trailing backslash lets a bare file name be appended directly, as the path fields
        /// below do.
        /// </summary>
        static string _SupportPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\";

        /// <summary>
        /// Static, so it is already filled when the instance field initializers below read it to
        /// build file paths.
        /// </summary>
        static Dictionary<string, string> XML_Filenames = new Dictionary<string, string> { { "ComponentData", "ComponentData.xml" }, { "ColorData", "ColorData.xml" }, { "AXData", "AXData.xml" }, { "RotoData", "RotoData.xml" }, { "ReplacementLog", "ReplacementLog.xml" } };

        /// <summary>
        /// Maps a quote source name to the table names that hold its quotes and its quote
        /// components.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> QuoteDataSource = new Dictionary<string, Dictionary<string, string>> {
            { "PDQuotes", new Dictionary<string, string>{ { "Quotes", "PDQuotes" }, { "Components", "PDQuoteComponents" } } }
            };
        /// <summary>
        /// Default locations under the local support folder; the constructor rebuilds these four
        /// paths for Quavivan developer, administrator, internal and sold users.
        /// </summary>
        string _ComponentDataPath = $"{_SupportPath}{XML_Filenames["ComponentData"]}";
        string _ColorDataPath = $"{_SupportPath}{XML_Filenames["ColorData"]}";
        string _AXDataPath = $"{_SupportPath}{XML_Filenames["AXData"]}";
        string _RotoDataPath = $"{_SupportPath}{XML_Filenames["RotoData"]}";

        /// <summary>
        /// Built from the same folder but not rebuilt when the constructor switches support paths,
        /// so it stays under the local support folder.
        /// </summary>
        string _ReplacementLogPath = $"{_SupportPath}{XML_Filenames["ReplacementLog"]}";

        UserType PlayDesignerUser = new UserType();

        string _StartupString = String.Empty;

        Dictionary<string, List<Products_SubData>> _ProductSubDataDictionary = new Dictionary<string, List<Products_SubData>>();
        Dictionary<string, List<Independent_SubData>> _IndependentSubDataDictionary = new Dictionary<string, List<Independent_SubData>>();

        PlayDesignerUserExt _UserInformation = new PlayDesignerUserExt();

        PlayDesignerPermissionsExt _UserPermissions = new PlayDesignerPermissionsExt();

        string _TrueUserName = String.Empty;

        string _UserTypeOverride = String.Empty;

        string _HWID = String.Empty;

        bool RepMode = true;

        bool _InternetStatusOverride = false;
        bool _InternetConnected = false;

        Dictionary<string, List<ComponentData>> _QuoteItemsDictionary = new Dictionary<string, List<ComponentData>>();

        private string _ReportYear = "2024";

        private List<int> _ReportMonths = new List<int>();

        private Dictionary<string, string> PurchasesDates = new Dictionary<string, string>();
        private List<PurchasesDetailExt> purchasedetails = new List<PurchasesDetailExt>();
        private Dictionary<string, string> CompanyAbbrevByPurchaseID = new Dictionary<string, string>();
        private Dictionary<string, List<PurchasesDetailExt>> PurchasesDetailByCompanyAbbrev = new Dictionary<string, List<PurchasesDetailExt>>();
        private Dictionary<string, List<OrderComponents>> quotedata = new Dictionary<string, List<OrderComponents>>();
        #region Constructors

        /// <summary>
        /// Runs the whole startup in a fixed order: security check, user data, options, lookups,
        /// menu trimming, folders, version reporting, then the guarded body that applies
        /// permissions, price adjustment, support paths and rep mode. User data must load before
        /// ProcessPurchaseManagerOptions because the kill rules read the user name and class.
        /// Several loads loop on ThreadDelay until they return non-null, so the constructor does
        /// not return while a source keeps returning null. Errors inside the guarded body show a
        /// dialog right away and call KillApp, while an invalid user is only recorded for
        /// Window_ContentRendered.
        /// </summary>
        public MainWindow()
        {
            // Always check for proper permissions first. DO NOT CHANGE THIS.
            InitializeComponent();

            InitializeSecurityCheck(true);

            VersionType pv = GetPlayDesignerVersionFromDatabase();

            // The comparison is exact and case-sensitive; any value other than "On", including
            // "on", turns points off.
            if (pv.Points == "On")
                ShowPoints = true;
            else
                ShowPoints = false;


            // Load User Information
            UserInformation = GALMELIN_Quavivan.GetPlayDesignerUserData(UserInformation, _UID);

            // Retries until the lookup returns a user; there is no retry limit.
            while (UserInformation == null)
            {
                Utilities.Utilities.ThreadDelay();

                UserInformation = GALMELIN_Quavivan.GetPlayDesignerUserData(UserInformation, _UID);
            }

            TrueUserName = UserInformation.User_Name.ToString();

            // Permissions are loaded only for the Quavivan user class; other classes skip this
            // block entirely.
            if (UserInformation.UserClass.ToUpper() == "QUAVIVAN")
            {
                // Load User Permissions
                UserPermissions = GALMELIN_Quavivan.GetPlayDesignerPermissions(PDU.Instance.PermissionTableName, UserInformation.User_Name);

                // Keeps the shared PDU instance in step when it describes the same user; the loop
                // below repeats this so the last non-null result is the one stored.
                if (PDU.Instance.User_Name == UserInformation.User_Name)
                    PDU.Instance.Permissions = UserPermissions;

                while (UserPermissions == null)
                {
                    Utilities.Utilities.ThreadDelay();

                    UserPermissions = GALMELIN_Quavivan.GetPlayDesignerPermissions(PDU.Instance.PermissionTableName, UserInformation.User_Name);

                    if (PDU.Instance.User_Name == UserInformation.User_Name)
                        PDU.Instance.Permissions = UserPermissions; 
                }
            }

            #region Process PM OPTIONS

            // Placed after the user data load because the kill rules compare the user name and
            // class.
            ProcessPurchaseManagerOptions();

            #endregion

            #region Load Design Team Managers & Notes

            _DesignMgrs = GALMELIN_Quavivan.GetDesignMgrs(PDU.Instance.PlayDesignerApplicationTableName);

            // Same unbounded retry pattern as the user load.
            while (_DesignMgrs == null)
            {
                Utilities.Utilities.ThreadDelay();

                _DesignMgrs = GALMELIN_Quavivan.GetDesignMgrs(PDU.Instance.PlayDesignerApplicationTableName);
            }

            #endregion

            #region Load Notification Settings

            NS = GALMELIN_Operations.GetNotificationSettings("Notification.Settings");

            // Retries until settings are returned, then the same object is assigned to eNotif as
            // well.
            while (NS == null)
            {
                Utilities.Utilities.ThreadDelay();

                NS = GALMELIN_Operations.GetNotificationSettings("Notification.Settings");
            }
            eNotif = NS;

            #endregion

            // Unlike the loads around it, this read has no retry loop.
            MaxHoldToWeeks = GALMELIN_Quavivan.GetMaxHoldToWeeks(PDU.Instance.PlayDesignerApplicationTableName);

            #region Load Distributor Dictionaries

            LoadDistributorData();

            #endregion

            #region Restrict Access To Reports

            // Adds the developer account to the authorized list before the check, so that account
            // always sees the data analysis commands.
            PDU.Instance.DataAnalysisAuthorizedUsers.Add(PDU.Instance.DevUser);
            // Users not on the list lose both report commands, the data analysis command and the
            // separator between them.
            if (!PDU.Instance.DataAnalysisAuthorizedUsers.Contains(UserInformation.User_Name))
            {
                ComponentDataReport1Cmd.Visibility = Visibility.Collapsed;
                DASep.Visibility = Visibility.Collapsed;
                DataAnalysisCmd.Visibility = Visibility.Collapsed;
                SpecificPartsUsageReportCmd.Visibility = Visibility.Collapsed;
            }

            #endregion

            #region Remove unneeded Menu Items

            // These three commands are hidden for every user, whatever their permissions.
            PDUsersReportCmd.Visibility = Visibility.Collapsed;
            PVUsersReportCmd.Visibility = Visibility.Collapsed;
            ManualUpdateBtn.Visibility = Visibility.Collapsed;

            #endregion

            #region App Data Directory Setup

            // Create ppmpcaching directory in AppData
            if (!Directory.Exists(PDU.Instance.PurchaseManagerAppDataPath))
                Directory.CreateDirectory(PDU.Instance.PurchaseManagerAppDataPath);

            // Create KCD WORK directory in Server
            if (!Directory.Exists(PDU.Instance.KCD_WORK_Path))
                Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);

            // Create KCD IMAGES directory in Server
            if (!Directory.Exists(PDU.Instance.KCD_IMAGES_Path))
                Directory.CreateDirectory(PDU.Instance.KCD_IMAGES_Path);

            #endregion

            #region Close Designer if Open

            // Closes any running processes with these names before continuing.
            Utilities.Utilities.CloseProcesses("PMUpdater");
            Utilities.Utilities.CloseProcesses("PMForceUpdate");

            #endregion

            #region Internet Connection Check

            // Fifteen minutes here matches _TimerMinutes and _TimerSeconds.
            CheckConnectionMinutes(15);

            #endregion

            #region Font Check
            bool WingdingsInstalled = IsFontInstalled(@"Wingdings 3");
            bool SegoeMDL2Installed = IsFontInstalled(@"Segoe MDL2 Assets");
            #endregion

            #region Get PlayDesigner Version

            // Update PlayDesigner Version
            string TestPath = PDU.Instance.BinariesPath + "PlayDesigner.exe";

            // Each executable is reported only if it exists in the binaries folder; a missing file
            // leaves that column unchanged.
            if (File.Exists(TestPath))
            {
                // Get Version Information
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(TestPath);
                // The PlayDesigner version is the first nine characters of the file's Comments
                // field, plus the tenth character after a space when there is one. For example,
                // Comments "ABCDEFGHIJK" gives "ABCDEFGHI J", and a nine-character value gives
                // that value followed by a trailing space.
                string PlayDesigner_Version_First_Part = string.Format("{0}", fvi.Comments.Substring(0, 9));
                string PlayDesigner_Version_Second_Part = string.Empty;

                if (fvi.Comments.ToString().Length > 9)
                    PlayDesigner_Version_Second_Part = string.Format("{0}", fvi.Comments.Substring(9, 1));

                string PlayDesigner_Version = PlayDesigner_Version_First_Part + " " + PlayDesigner_Version_Second_Part;

                GALMELIN_Quavivan.UpdateTableField("PlayDesignerUsers", "Version", PlayDesigner_Version, "User_Name", UserInformation.User_Name);
            } // End If

            // Update Purchase Manager Version
            string TestPath2 = PDU.Instance.BinariesPath + "PurchaseManager.exe";

            if (File.Exists(TestPath2))
            {
                // Get Version Information
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(TestPath2);
                // For PurchaseManager.exe the whole Comments field is stored as the version, with
                // no trimming.
                string PlayDesigner_Version_First_Part = string.Format("{0}", fvi.Comments);
                string PlayDesigner_Version = PlayDesigner_Version_First_Part;

                GALMELIN_Quavivan.UpdateTableField("PlayDesignerUsers", "PMVersion", PlayDesigner_Version, "User_Name", UserInformation.User_Name);
            } // End If           

            // Update Quavivan Designer
            string TestPath4 = PDU.Instance.BinariesPath + "QuavivanDesigner.exe";

            if (File.Exists(TestPath4))
            {
                // Get Version Information
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(TestPath4);
                // Same as above: the full Comments text goes into the PLVersion column.
                string PlayDesigner_Version_First_Part = string.Format("{0}", fvi.Comments);
                string PlayDesigner_Version = PlayDesigner_Version_First_Part;

                GALMELIN_Quavivan.UpdateTableField("PlayDesignerUsers", "PLVersion", PlayDesigner_Version, "User_Name", UserInformation.User_Name);
            } // End If

            // Update Windows Version
            string WindowsName = Utilities.Utilities.GetOSName();
            GALMELIN_Quavivan.UpdateTableField("PlayDesignerUsers", "WinVersion", WindowsName, "User_Name", UserInformation.User_Name);

            #endregion

            #region Get Window Version Information

            // Get Window Version Information
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Reads the file version of the running assembly from its location on disk.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            string version = fileVersionInfo.FileVersion;

            // AssemblyVersion keeps this whole displayed text, not only the build number.
            AppVersionTb.Text = "Pricing " + PDU.PriceYear + "  Build " + version;
            AssemblyVersion = AppVersionTb.Text;

            #endregion

            ClearAllData();
            GetAnnouncements();

            GetRequiredPlayDesignerImages();

            // Load Lead Times
            Utilities.Utilities.GetLeadTimes(this);

            Brush TestBackground = System.Windows.Media.Brushes.Yellow;
            #region Master Error Handler

            // The outer handler labels any failure that escapes the inner handler as a security
            // error and closes the application.
            try
            {                
                HideShowApplications(); // Must be ran before Quavivan security check later on in this script.


                // Loads the user dictionary only when it is missing, retrying until the lookup
                // returns non-null.
                if (PlayDesignerUsers is null || PlayDesignerUsers == new Dictionary<string, UserType>())
                    this.Dispatcher.Invoke(new Action(() => 
                    {
                        PlayDesignerUsers = GALMELIN_Quavivan.SelectPlayDesignerUsers();

                        while (PlayDesignerUsers == null)
                        {
                            Utilities.Utilities.ThreadDelay();

                            PlayDesignerUsers = GALMELIN_Quavivan.SelectPlayDesignerUsers();
                        }
                    }
                    ), DispatcherPriority.ContextIdle);

                #region Program Body
                // The inner handler shows failures from the program body as initialization errors,
                // writes them to the console and kills the application from within the
                // constructor.
                try
                {
                    #region 2021 Apply Permissions

                    ApplyPermissions(UserInformation);

                    #endregion

                    #region Load PM Config

                    LoadPMConfig();

                    #endregion

                    // A null user is not shown here; the title and message are stored and
                    // Window_ContentRendered displays them after the window appears.
                    if (UserInformation == null)
                    {
                        _ErrorMessage = "Invalid user credentials. This program will now close.";
                        _ErrorTitle = "User Credentials Error";
                        _CanClose = true;
                    }
                    else
                    {                        
                        // A missing or invalid adjustment gives a multiplier of 1.
                        double temparse = 1.00;

                        // The adjustment is a multiplier, so "1.05" raises prices by five percent,
                        // while text that does not parse, such as an empty string, gives 1.00 and
                        // leaves prices unchanged.
                        if (!double.TryParse(UserInformation.PriceAdjustment, out temparse))
                            temparse = 1.00;

                        PriceAdjustment = temparse;
                      
                        #region Quavivan Developer (Includes all Quavivan Managers) or High-Ranking User

                        // This check uses TrueUserType and ignores the user class, so any
                        // developer or administrator sees the permissions command.
                        if (UserInformation.TrueUserType.ToUpper() == "DEVELOPER" || UserInformation.TrueUserType.ToUpper() == "ADMINISTRATOR")
                        {
                            ApplyPermissionsCommand.Visibility = Visibility.Visible;
                        }

                        // If Quavivan, then it is now safe to assume that i can change the special overrides.                        
                        if (UserInformation.UserClass.ToUpper() == "QUAVIVAN" && (UserInformation.UserType.ToUpper() == "DEVELOPER" || UserInformation.UserType.ToUpper() == "ADMINISTRATOR"))
                        {
                            ApplyPermissionsCommand.Visibility = Visibility.Visible;

                            // Quavivan developers and administrators switch to the development
                            // support path, and all four XML paths below are rebuilt from it.
                            SupportPath = PDU.Instance.SupportPathDev;
                            PDU.Instance.KCD_WORK_Path = PDU.Instance.SupportPathOPS + "\\WORK\\";

                            #region Save XML Files                            

                            // This should default "back" to the proper locations
                            _ComponentDataPath = $"{SupportPath}{XML_Filenames["ComponentData"]}";
                            _ColorDataPath = $"{SupportPath}{XML_Filenames["ColorData"]}";
                            _AXDataPath = $"{SupportPath}{XML_Filenames["AXData"]}";
                            _RotoDataPath = $"{SupportPath}{XML_Filenames["RotoData"]}";

                            #endregion                            
                        } // End If

                        // Quavivan internal and sold users get the internal support path instead,
                        // with the same four XML paths rebuilt.
                        if (UserInformation.UserClass.ToUpper() == "QUAVIVAN" && (UserInformation.UserType.ToUpper() == "INTERNAL" || UserInformation.UserType.ToUpper() == "SOLD"))
                        {
                            ApplyPermissionsCommand.Visibility = Visibility.Visible;

                            SupportPath = PDU.Instance.SupportPathInternal;
                            PDU.Instance.KCD_WORK_Path = PDU.Instance.SupportPathOPS + "\\WORK\\";

                            #region Save XML Files                            

                            _ComponentDataPath = $"{SupportPath}{XML_Filenames["ComponentData"]}";
                            _ColorDataPath = $"{SupportPath}{XML_Filenames["ColorData"]}";
                            _AXDataPath = $"{SupportPath}{XML_Filenames["AXData"]}";
                            _RotoDataPath = $"{SupportPath}{XML_Filenames["RotoData"]}";

                            #endregion
                        } // End If
                        #endregion

                        #region Get XML Files

                        // Runs only after the support path and XML paths have been chosen for this
                        // user.
                        DownloadXMLFilesAsNeeded("/", UserInformation);

                        #endregion

                        #region Apply GotoPPM_Folder Command

                        if (UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                            GotoFolderCommand.Visibility = Visibility.Visible;
                        else
                            GotoFolderCommand.Visibility = Visibility.Collapsed;

                        #endregion

                        #region Distributor/Rep

                        // Non-Quavivan reps never use the main grid: it is hidden and made
                        // non-interactive, and KCD files are opened straight away with a wait
                        // window.
                        if (UserInformation.UserType.ToUpper() == "REP" && UserInformation.UserClass.ToUpper() != "QUAVIVAN")
                        {
                            MainGrid.IsHitTestVisible = false;
                            MainGrid.Visibility = Visibility.Collapsed;

                            // Skips opening KCD files again if the purchase manager is already
                            // marked open.
                            if(!PurchaseManagerOpen)
                            {
                                WaitWindow wtest = new WaitWindow("Connecting with Quavivan", "Please Wait...", Converter.GetBrushFromHexString("#FFEBEBEB"));
                                wtest.Show();

                                OpenKCDFilesWithPurchaseManager(wtest);
                            }
                        } // End If   
                        #endregion
                    } // End If
                } // End Try
                catch (Exception PopUpErr)
                {
                    Console.WriteLine(string.Format("Initialization Error: {0}", PopUpErr.Message));

                    _ErrorTitle = "Initialization Error";
                    _ErrorMessage = string.Format("{0}\n\nThis application will now close.", PopUpErr.Message);

                    // Make it appear like an error window.
                    ScrollerMsgBox ErrorWindows1 = new ScrollerMsgBox(_ErrorTitle, _ErrorMessage, TestBackground, 0, 5, 0, 0);
                    ErrorWindows1.Topmost = true;
                    ErrorWindows1.ShowDialog();

                    _CanClose = true;

                    KillApp(_ErrorTitle);
                }
                #endregion
            }
            catch (Exception SecurityError1)
            {
                _ErrorTitle = "PPM Security Error";
                _ErrorMessage = string.Format("{0}\n\nThis application will now close.", SecurityError1.Message);

                // Make it appear like an error window.
                ScrollerMsgBox ErrorWindows1 = new ScrollerMsgBox(_ErrorTitle, _ErrorMessage, TestBackground, 0, 7, 0, 0);
                ErrorWindows1.Topmost = true;
                ErrorWindows1.ShowDialog();

                _CanClose = true;

                KillApp(_ErrorTitle);
            }
            #endregion
        }
        #endregion

        #region GUI Functions
        /// <summary>
        /// Chooses the rendering mode once the window handle exists and before base initialization
        /// finishes. With HWAcceleration off, this window renders in software only.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hwndSource != null)
            {
                if (HWAcceleration)
                    hwndSource.CompositionTarget.RenderMode = RenderMode.Default;
                else
                    hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            } // End If

            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Runs after the window first renders, so any error dialog appears over a visible window.
        /// With no recorded error, users whose PM value is "1" go straight into opening KCD files
        /// without a wait window. Afterwards, non-Quavivan users whose PM value is "0" are killed.
        /// The UserClass check here is case-sensitive, unlike the upper-cased checks in the
        /// constructor.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (!_KillSwitch)
            {
                if (_ErrorMessage == String.Empty && _ErrorTitle == String.Empty)
                {
                    if (UserInformation.PM == "1")
                        OpenKCDFilesWithPurchaseManager(null);    
                }
                else
                {
                    Brush TestBackground = Converter.GetBrushFromHexString("Yellow");

                    // Make it appear like an error window.
                    ScrollerMsgBox ErrorWindows3 = new ScrollerMsgBox(_ErrorTitle, _ErrorMessage, TestBackground, 0, 7, 0, 0);
                    ErrorWindows3.Topmost = true;
                    ErrorWindows3.ShowDialog();

                    _CanClose = true;

                    KillApp(_ErrorTitle);
                }

                if (UserInformation.UserClass != "Quavivan" && UserInformation.PM == "0")
                {
                    _KillSwitch = true;
                    KillApp("KillSwitch");
                }
            }
            // kill switch was activated
            else
            {
                // Shows the kill message only when one was set; otherwise the application closes
                // without a dialog.
                if (KillMessage != String.Empty)
                {
                    Brush TestBackground = Converter.GetBrushFromHexString("Yellow");

                    // Make it appear like an error window.
                    ScrollerMsgBox ErrorWindows3 = new ScrollerMsgBox("PlayDesigner Detected", KillMessage, TestBackground, 0, 7, 0, 0);
                    ErrorWindows3.Topmost = true;
                    ErrorWindows3.ShowDialog();
                    _CanClose = true;
                }

                KillApp("KillSwitch");
            }
        }
        #endregion

        #region Utility Functions

        /// <summary>
        /// Outside debug mode, asks Windows whether the current identity is in the built-in
        /// Administrators role.
        /// </summary>
        private static bool IsAdministrator()
        {
            if (!_DebugMode)
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            } // End If
            else
                return true;
        }

        //Uses database DateTime to check whether or not it falls within a certain time period
        public static bool IsWithinDateTimeRange(DateTime ServerTime, DateTime start_date, DateTime end_date)
        {
            // Rebuilds each bound from its date and time of day using the invariant culture. The
            // range includes both ends: with a start of 08:00 and an end of 17:00 on the same day,
            // a server time of exactly 17:00 returns true.
            DateTime actual_start = DateTime.Parse(start_date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + " " + start_date.TimeOfDay.ToString(), CultureInfo.InvariantCulture);
            DateTime actual_end = DateTime.Parse(end_date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + " " + end_date.TimeOfDay.ToString(), CultureInfo.InvariantCulture);

            return ServerTime >= actual_start && ServerTime <= actual_end;
        }

        /// <summary>
        /// Uses the SQL server's clock rather than the local clock to decide whether the options'
        /// time window applies. First it works out whether the window applies to this user's group,
        /// then the blacklist and whitelist override that result. If the user still cannot use the
        /// program, it sets _KillSwitch and calls KillApp.
        /// </summary>
        private void ProcessPurchaseManagerOptions()
        {
            DateTime ServerTime = GALMELIN_Quavivan.GetSQLServerTime();

            PM_Options = GALMELIN_Operations.GetPurchaseManagerOptions(PDU.Instance.PM_OptionsTableName);

            // The option dates and times are parsed with the current culture, unlike the invariant
            // parsing in IsWithinDateTimeRange.
            var start_date = DateTime.Parse(PM_Options.Start_Date + " " + PM_Options.Start_Time);
            var end_date = DateTime.Parse(PM_Options.End_Date + " " + PM_Options.End_Time);

            // A blank list setting gives an empty list. Entries are matched exactly, so a space
            // after a comma stays part of the following name.
            List<string> UserBlackList = !string.IsNullOrWhiteSpace(PM_Options.UserBlackList) ? PM_Options.UserBlackList.Split(',').ToList() : new List<string>();
            List<string> UserWhiteList = !string.IsNullOrWhiteSpace(PM_Options.UserWhiteList) ? PM_Options.UserWhiteList.Split(',').ToList() : new List<string>();

            // Only the developer account counts as a developer here; it is exempt from every
            // restriction below.
            bool Developer = UserInformation.User_Name == PDU.Instance.DevUser;

            bool CanUse = true;
            bool Kill = false;

            // The option window marks a blocked period, so CanUse becomes false while the server
            // time falls inside it.
            CanUse = !IsWithinDateTimeRange(ServerTime, start_date, end_date);

            #region Who Is Affected

            // Only "NONE", "ALL", "QUAVIVAN" and "REPS" are recognised, compared without case. Any
            // other value leaves Kill false, so no one is affected.
            if (PM_Options.AffectedUsers.ToUpper() == "NONE")
                Kill = false;

            // These checks are independent ifs, so a value matching one group leaves Kill false
            // for users outside that group. For example, "REPS" sets Kill only for the DISTRIBUTOR
            // class.
            if (PM_Options.AffectedUsers.ToUpper() == "ALL")
                Kill = true;

            if (PM_Options.AffectedUsers.ToUpper() == "QUAVIVAN" && UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                Kill = true;

            if (PM_Options.AffectedUsers.ToUpper() == "REPS" && UserInformation.UserClass.ToUpper() == "DISTRIBUTOR")
                Kill = true;
            #endregion

            // Developer overrides, if not in the affected group, skip all checks
            if (!Kill || Developer || Kill && CanUse)
                CanUse = true;

            // IS in the affected group and NOT a developer, but NOT in regular use time restriction 
            else if (Kill && !Developer && !CanUse)
                CanUse = false;

            #region Blacklist/Whitelist

            // The blacklist blocks a listed user even outside the time window, but it never blocks
            // the developer.
            if (UserBlackList.Contains(UserInformation.User_Name) && !Developer)
            {
                Kill = true;
                CanUse = false;
            }

            // Runs after the blacklist, so a name on both lists is allowed to use the program. For
            // example, with AffectedUsers "ALL", a server time inside the window and a name on
            // both lists, CanUse goes false, then false again, then true.
            if (UserWhiteList.Contains(UserInformation.User_Name) || Developer)
            {
                Kill = false;
                CanUse = true;
            }
            #endregion

            // A blocked user ends startup here. Because this runs inside the constructor, the
            // later setup steps in the constructor are reached only if KillApp returns.
            if (!CanUse)
            {
                _KillSwitch = true;
                KillApp("PM_Options_Kill");
            }
        }
        #endregion
    }
}
