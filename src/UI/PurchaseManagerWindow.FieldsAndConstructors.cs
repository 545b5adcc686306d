/*
 * Declares the purchase window's state and builds it. Static fields hold paths and settings shared
 * by every instance, and instance fields hold per-window lookup tables, the loaded purchase and UI
 * flags. The main constructor sets up the controls and compares the installed version with the
 * latest released one. It then loads lookup data from the database, retrying each fetch until it
 * returns non-null, and caches several results on the main window so later windows reuse them.
 * Next it sets menu and button visibility from the user's class, name, claims and permissions, and
 * ends with GetData. The other two constructors chain to it and then load an existing purchase,
 * for review or for back-order submission.
 */
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

#pragma warning disable CS8625, CS8602, CS8600, CS8603, CA1416, CA1416, CS8605, CS8604

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        #region Fields

        /// <summary>
        /// Static initializers run once per process, in textual order, so this must stay above
        /// _SupportPath, which is built from it.
        /// </summary>
        private static string localappdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Default support folder under local app data. The main constructor overwrites this static
        /// with the main window's SupportPath, which changes it for every instance created
        /// afterwards.
        /// </summary>
        private static string _SupportPath = localappdata + @"\PlayDesigner\SUPPORT\";
        /// <summary>
        /// Maps a logical data name to its file name; _ComponentDataPath appends this entry to the
        /// support folder.
        /// </summary>
        private static Dictionary<string, string> XML_Filenames = new() { { "ComponentData", "ComponentData.xml" } };
        /// <summary>
        /// Builds a config object once per process to read the host value, which stays encrypted
        /// until uHost decrypts it.
        /// </summary>
        private static string _SFTP_Host = new PlayDesignerData.PlayDesignerConfig().SFTP_Host;
        /// <summary>
        /// A single Windows Forms timer shared by all instances of the window.
        /// </summary>
        private static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();
        private string _LibraryPath = string.Empty;
        /// <summary>
        /// Static, so the user name set by the latest window is the one every instance sees.
        /// </summary>
        private static string _Username = string.Empty;
        /// <summary>
        /// Static; it holds PDU.Instance.Salt only after a window has passed the permission check
        /// in the main constructor.
        /// </summary>
        private static string Salt = string.Empty;
        /// <summary>
        /// Copied from the main window's ShowPoints setting; it decides the summary row height and
        /// scroller minimum height.
        /// </summary>
        private bool _ShowPointsColumn = false;
        /// <summary>
        /// Starts true and is cleared when the surcharge percentage reads as zero or cannot be
        /// parsed.
        /// </summary>
        private bool _ShowSurchargeColumn = true;
        private Dictionary<string, SQLTables.PurchaseVault> _PurchaseVault = new();
        private Dictionary<string, FreightQuoteRecordExt> _FreightQuotes = new();
        private Dictionary<string, Component3D> _Component3DDictionary = new();
        private bool _UpdateNeeded = false;
        private string _AppVersion = string.Empty;
        private string _Application_Version = string.Empty;
        private ClaimsUser ClaimUserData = null;
        private bool discountEnabled = true;
        private bool _ReviewBackOrder = false;
        private bool _PQOnlyPurchase = false;
        private bool _Submitting = false;
        private bool showTestPurchases = false;
        private bool _EnableAnnoucementsControls = false;
        private string FreightBtnText = "Calculate Freight";
        private List<StackPanel> FreightButtonContents = new();
        private Dictionary<string, List<Component2D>> _ComponentsWithFlag = new();
        private StackPanel _ComponentFlagStack = new();
        private Dictionary<string, PartsTableExt> _QuotedPartsDictionary = new();
        private Dictionary<string, List<PartsTableExt>> _PQ_Dictionary = new();
        private Dictionary<string, List<DesignTabInformation>> _FQ_DesignTab_Dictionary = new();
        private Dictionary<string, List<PurchasesPartsExt>> _FQ_Parts_Dictionary = new();
        private Dictionary<string, DesignTabInformation> DesignTabInformationDictionary = new();
        private Dictionary<string, object> DiscountGWOverrideDictionary = new();
        private Dictionary<string, double> DiscountDictionary = new();
        private PurchasesExt _LoadedPurchase = null;
        private PurchasesExt _ReviewPurchase = null;
        private PurchasesExt _BackorderPurchase = null;
        private string _PromoCodeApplied = string.Empty;
        private List<string> _AppliedPromoCodes = new();
        private bool _ReadProjectProperties = true;
        private bool _ReadDeliveryAddressData = true;
        private bool _ReadInstallAddressData = true;
        private List<string> _FilesToOpen = new();
        private string _LogoPath = string.Empty;
        private string _ImageSourcePath = string.Format("{0}\\{1}", localappdata, "PurchaseManager\\Images\\");
        private string _ActivePurchaseID = string.Empty;
        private string _selectedCompany = string.Empty;
        private string _ContactFirstName = string.Empty;
        private string _ContactLastName = string.Empty;
        private DistributorContactExt _DistributorContact = null;
        private DistributorCompanyExt _Distributor = new();
        private Dictionary<Guid, PointsData> PointsDictionary = new();
        /// <summary>
        /// Six fixed powder-coat colour names, compared by exact string.
        /// </summary>
        private List<string> _UpchargePowdercoatings = new() { "Oxide Red", "Alloy Tan", "Patina Teal", "Steel Blue", "Carbon Gray", "Sterling White" };
        private Dictionary<string, PlayDesignerSubAssemblies> _PD_SubAssembliesDictionary = new();
        private Dictionary<string, PlayDesignerSubComponents> _PD_SubComponentsDictionary = new();
        private bool _LoadAnnouncements = true;
        private string _ReviewStatus = string.Empty;
        private string _KCDFileName = string.Empty;
        private bool _CanClose = false;
        /// <summary>
        /// The field initializer builds this from the default static support path. The constructor
        /// rebuilds it after _SupportPath is replaced, so it points at the main window's support
        /// folder.
        /// </summary>
        private string _ComponentDataPath = string.Concat(_SupportPath, XML_Filenames["ComponentData"]);
        private List<Component3D> _ComponentsWithColorOverrides = new();
        private List<Component2D> ConvertedToInGroundMount = new();
        private List<Component2D> ConvertedToSurfaceMount = new();
        private Dictionary<string, Component2D> _ThirdPartyItemsDictionary = new();
        private Dictionary<string, ComponentData> _LoadedThirdPartyItemsDictionary = new();
        private Dictionary<string, ComponentData> _ENGItemsDictionary = new();
        private Dictionary<string, DesignTabInformation> _PurchasesDesignTabDictionary = new();
        private Dictionary<string, DesignTabInformation> _PurchasesDesignTabDictionaryTemp = new();
        private Dictionary<string, PartsTableExt> _PurchasesPartsDictionary = new();
        /// <summary>
        /// Stays null until the constructor's retry loop fills it, so it is non-null once
        /// construction gets past that loop.
        /// </summary>
        private Dictionary<string, Dictionary<string, Comp3DLookup>> _PrefixDictionary = null;
        /// <summary>
        /// Like _PrefixDictionary, this is null until the constructor's retry loop returns a
        /// result.
        /// </summary>
        private Dictionary<string, PartsTableExt> _PurchasingParts = null;
        /// <summary>
        /// Instance initializers run before the constructor body, so these credentials are
        /// decrypted each time a window is created. They use the salt from the GALMELIN_Quavivan
        /// class, not the Salt field in this class.
        /// </summary>
        private string uName = Utilities.Security.Decrypt("<ENCRYPTED_SFTP_USERNAME>", GALMELIN_Quavivan.Salt);
        private string uPassword = Utilities.Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", GALMELIN_Quavivan.Salt);
        /// <summary>
        /// Decrypts the static host string read at 27 with the same salt as the credentials.
        /// </summary>
        private string uHost = Utilities.Security.Decrypt(_SFTP_Host, GALMELIN_Quavivan.Salt);

        #endregion Fields

        #region Constructor

        /// <summary>
        /// FilesToOpen replaces _FilesToOpen only when it is non-null and non-empty. ww, when
        /// given, is closed once the lookup data has loaded.
        /// </summary>
        public PurchaseManagerWindow(MainWindow mw, WaitWindow ww, bool loadAnnoucements, List<string> FilesToOpen = null)
        {
            // Must run first, because every named control touched below exists only after the XAML
            // has been loaded.
            InitializeComponent();
            _MainWindow = mw;
            _MainWindowStatic = mw;
            // _MainWindow is assigned before ResetForm and before ShowPoints is read from it.
            ResetForm();
            _ShowPointsColumn = _MainWindow.ShowPoints;

            // Compare the installed version against the latest released version
            PMVersion latestVersion = GALMELIN_Operations.GetPMVersions("PurchaseManagerApplication", "User");
            _AppVersion = _MainWindow.GetAssemblyVersion();
            _Application_Version = latestVersion.Application_Version;
            // Dots are removed before converting to a number. For example, latest "1.4.2" gives
            // 142 and installed "1.4.1" gives 141, so 142 > 141 sets _UpdateNeeded. A version
            // string with any other non-digit character makes Convert.ToInt32 throw, and nothing
            // here catches it.
            int latestVersionNumber = Convert.ToInt32(latestVersion.Application_Version.Replace(".", ""));
            int installedVersionNumber = Convert.ToInt32(_AppVersion.Replace(".", ""));
            _UpdateNeeded = latestVersionNumber > installedVersionNumber;

            if (_UpdateNeeded)
            {
                // This zero-size, hidden, topmost window is used as the message box owner, so the
                // box appears in front even though this window has not been shown yet.
                Window ownerWindow = new()
                {
                    Width = 0d,
                    Height = 0d,
                    WindowStyle = WindowStyle.None,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Visibility = Visibility.Hidden
                };
                ownerWindow.Show();
                MessageBox.Show(ownerWindow,
                    "You do not have the latest version of Purchase Manager.\nYour Version: " + _AppVersion + "  Current Version: " + latestVersion.Application_Version +
                    "\nYou can only submit a purchase using the latest version\nof Purchase Manager. This program will close after you click Ok.",
                    "Purchase Manager Version Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                ownerWindow.Close();
                // _CanClose is set before KillApp. The same order is used at every other KillApp
                // call in this file.
                _CanClose = true;
                KillApp();
            }

            ClearAttachments();
            TopBarStack.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FF555555");
            MKDeliveryStack.Visibility = Visibility.Hidden;
            InstallerSelectionStack.Visibility = Visibility.Hidden;
            CustomerInformationTab.Visibility = Visibility.Collapsed;
            // The discount labels are visible only to the account named by PDU.Instance.DevUser.
            DiscLbls.Visibility = (PDU.Instance.User_Name != PDU.Instance.DevUser) ? Visibility.Hidden : Visibility.Visible;
            CAB_Stack.Visibility = Visibility.Collapsed;
            AdjustScrollViewerheights();

            if (!_ShowPointsColumn)
            {
                // Without the points column, the summary row shrinks to 80 and the scroller
                // minimum to 437. With the points column, the minimum is 470 instead.
                SummaryRow.Height = new GridLength(80d);
                BottomSummaryTable3.Visibility = Visibility.Collapsed;
                Header_PointsLblTb.Visibility = Visibility.Collapsed;
                PurchaseScroller.MinHeight = 437d;
                PointsMenu.Visibility = Visibility.Collapsed;
            }
            else
            {
                PurchaseScroller.MinHeight = 470d;
                PointsMenu.Visibility = Visibility.Visible;
            }

            // Load lookup data, retrying until the database answers
            _PurchasingParts = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", false);
            // Retries with no limit on attempts, so the constructor blocks on the UI thread until
            // the database returns a non-null result. The same pattern is used for every lookup
            // below.
            while (_PurchasingParts == null)
            {
                Utilities.Utilities.ThreadDelay();
                _PurchasingParts = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", false);
            }

            _PrefixDictionary = GALMELIN_Operations.GetComponent3DLookup("Component3DLookup", "", "");
            while (_PrefixDictionary == null)
            {
                Utilities.Utilities.ThreadDelay();
                _PrefixDictionary = GALMELIN_Operations.GetComponent3DLookup("Component3DLookup", "", "");
            }

            // ColorManager is a shared singleton, so the colour XML is read only when no schemes
            // are loaded yet; later windows skip this step.
            if (ColorManager.Instance.ColorSchemeDictionary.Count == 0)
            {
                string colorDataPath = _MainWindow.SupportPath + "ColorData.xml";
                ColorManager.Instance.ReadListFromXML(colorDataPath, true);
            }

            // Surcharge data is cached on the main window and fetched only when that cache is
            // empty, so later windows reuse it.
            if (_MainWindow.SurchargeInformation.Count == 0)
            {
                _MainWindow.SurchargeInformation = GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);
                while (_MainWindow.SurchargeInformation == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _MainWindow.SurchargeInformation = GALMELIN_Quavivan.GetSurchargeInformation(PDU.Instance.PlayDesignerApplicationTableName);
                }
            }

            // If the text does not parse, TryParse leaves 0. The surcharge column is then hidden,
            // just as it is for an explicit 0.
            double.TryParse(_MainWindow.SurchargeInformation["SurchargePercentage"].Value, out double surchargePercentage);
            if (surchargePercentage == 0d)
                _ShowSurchargeColumn = false;
            if (!_ShowSurchargeColumn)
                Header_SurchargeLblTb.Visibility = Visibility.Collapsed;

            // Like the surcharge data, promo box settings are fetched only when the main window's
            // cache is empty.
            if (_MainWindow.PromoBoxInformation.Count == 0)
            {
                _MainWindow.PromoBoxInformation = GALMELIN_Quavivan.GetPromoBoxInformation(PDU.Instance.PlayDesignerApplicationTableName);
                while (_MainWindow.PromoBoxInformation == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _MainWindow.PromoBoxInformation = GALMELIN_Quavivan.GetPromoBoxInformation(PDU.Instance.PlayDesignerApplicationTableName);
                }
            }

            // The enabled flag is compared in upper case, so "yes" or "Yes" also pass. The box is
            // shown only when a non-empty question also exists.
            if (_MainWindow.PromoBoxInformation["PromoBoxEnabled"].Value.ToString().ToUpper() == "YES" &&
                _MainWindow.PromoBoxInformation["PromoBoxQuestion"].Value.ToString() != string.Empty)
            {
                // Checked and Unchecked share one handler, which handles both toggle states.
                PromoBoxSwitch.Checked += PromotionSw_Checked;
                PromoBoxSwitch.Unchecked += PromotionSw_Checked;
                PromoBoxStack.Visibility = Visibility.Visible;
                PromoBoxQuestionTb.Text = _MainWindow.PromoBoxInformation["PromoBoxQuestion"].Value.ToString();

                if (_MainWindow.PromoBoxInformation["PromoBoxContent"].Value.ToString() != string.Empty)
                {
                    // Options are separated by '|' and trimmed. For example, "Red | Blue" becomes
                    // the two dropdown items "Red" and "Blue".
                    List<string> promoItems = _MainWindow.PromoBoxInformation["PromoBoxContent"].Value.ToString().Split('|').ToList();
                    if (promoItems.Count > 0)
                    {
                        foreach (string promoItem in promoItems)
                        {
                            ComboBoxItem comboItem = new() { Content = promoItem.Trim() };
                            PromotionDropdownCb.Items.Add(comboItem);
                        }
                    }
                }
            }

            // Unlike the surcharge and promo data, distributor companies are fetched again on
            // every construction, overwriting the main window's list.
            _MainWindow.DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
            while (_MainWindow.DistributorCompanies == null)
            {
                Utilities.Utilities.ThreadDelay();
                _MainWindow.DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
            }

            // The dev user gets the purchase mode box enabled here. The claims block below runs
            // afterwards and can still disable it.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
            {
                showTestPurchases = true;
                cbPurchaseMode.IsEnabled = true;
            }

            // Apply claim permissions
            Dictionary<string, ClaimsUser> claimsUsers = GALMELIN_Operations.GetPurchasesClaimsUsers(PDU.Instance.ClaimUsersTable);
            // Users absent from the claims table keep ClaimUserData null and their controls are
            // left as they are.
            if (claimsUsers.ContainsKey(_MainWindow.UserInformation.User_Name))
            {
                ClaimsUser claimsUser = claimsUsers[_MainWindow.UserInformation.User_Name];
                if (claimsUser.Active)
                {
                    ClaimUserData = claimsUser;
                    // Purchase mode is offered only to active claim users who have both warranty
                    // and goodwill rights, or who are admins.
                    if ((claimsUser.Warranty && claimsUser.Goodwill) || claimsUser.Admin)
                    {
                        cbPurchaseMode.IsEnabled = true;
                        PurchaseModeStack.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cbPurchaseMode.IsEnabled = false;
                        PurchaseModeStack.Visibility = Visibility.Hidden;
                    }

                    // Only admins get a fully opaque, enabled permissions button. Others see it at
                    // half opacity and disabled.
                    if (claimsUser.Admin)
                    {
                        ManagePermissionsBtn.Opacity = 1d;
                        ManagePermissionsBtn.IsEnabled = true;
                    }
                    else
                    {
                        ManagePermissionsBtn.Opacity = 0.5;
                        ManagePermissionsBtn.IsEnabled = false;
                    }
                }
                else
                {
                    PurchaseModeStack.Visibility = Visibility.Hidden;
                    ManagePermissionsBtn.Opacity = 0.5;
                    ManagePermissionsBtn.IsEnabled = false;
                }
            }

            // The wait window is closed only after all the blocking lookups above have finished.
            if (ww != null)
            {
                ww.Visibility = Visibility.Collapsed;
                ww.Close();
            }

            // The window is built only when the user's PM flag is the string "1". Any other value
            // goes to the permission-issue KillApp in the else branch.
            if (_MainWindow.UserInformation.PM == "1")
            {
                AppVersionTb.Text = _MainWindow.AssemblyVersion ?? "";
                _Username = mw.UserInformation.User_Name;
                _LogoPath = mw.SupportPath + "Images\\QuavivanBWLogo320x76.png";

                string appDataFolder = string.Format("{0}\\{1}\\", PDU.Instance.LocalApplicationDataPath, "PurchaseManager");
                // Creates the app's data folder and the KCD work folder when missing, so the purge
                // and downloads below have somewhere to work.
                if (!Directory.Exists(appDataFolder))
                    Directory.CreateDirectory(appDataFolder);
                if (!Directory.Exists(PDU.Instance.KCD_WORK_Path))
                    Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);

                // The purchase vault is loaded with the same unlimited retry.
                // LoadPurchaseForReview later passes it to the dashboard to pick a revision.
                _PurchaseVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
                while (_PurchaseVault == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _PurchaseVault = GALMELIN_Operations.GetPurchaseVaultEntries(PDU.Instance.VaultTableName);
                }

                CalendarControlStack.Visibility = Visibility.Collapsed;
                ShippingPrefStack.Visibility = Visibility.Collapsed;
                EngItemsStack.Visibility = Visibility.Collapsed;
                ConfirmMultiShipBorder.Visibility = Visibility.Collapsed;
                // Runs after the work folder has been created at 298.
                PurgeLocalWorkFolder(false, true);
                PIDStack.Visibility = Visibility.Collapsed;
                ProjectNameTb.Width = 506d;
                PONumTb.Width = 170d;

                if (FilesToOpen != null && FilesToOpen.Count > 0)
                    _FilesToOpen = FilesToOpen;

                // Replaces the static default path for all instances, so the library and component
                // data paths are rebuilt from the new value.
                _SupportPath = mw.SupportPath;
                _LibraryPath = _SupportPath + "LIBRARY\\";
                _ComponentDataPath = _SupportPath + XML_Filenames["ComponentData"];
                FreightQuoteData.Visibility = Visibility.Collapsed;
                ToolBarRow.Height = new GridLength(40d);
                UpdateLayout();

                // The class is compared in upper case. Only this class gets the company dropdown,
                // the distributor list and the operations image folder.
                if (mw.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                {
                    CompanyDropdownBtn.Visibility = Visibility.Visible;
                    Distributor = mw.GetDistributorFromAbbrev(mw.UserInformation.Company_Abbrev);
                    PopulateCbDistributors(false, Distributor, string.Empty);
                    CompanyDropdownBtn.Visibility = Visibility.Visible;
                    // Replaces the local image folder set by the field initializer with the images
                    // folder under the operations support path.
                    _ImageSourcePath = string.Format("{0}\\{1}", PDU.Instance.SupportPathOPS, "Images\\");
                }
                else
                {
                    CompanyDropdownBtn.Visibility = Visibility.Collapsed;
                    Distributor = mw.GetDistributorFromAbbrev(mw.UserInformation.Company_Abbrev);
                }

                BottomColorConfimation.Visibility = Visibility.Hidden;
                InstTb.Text = "Click on the files listed to open them for viewing";
                // All totals start at zero in currency text and both counts at "0" until a
                // purchase is loaded.
                DesignTabsTotalTb.Text = StringUtilities.ConvertToCurrencyText(0d);
                DesignTabsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(0d);
                PartsTotalTb.Text = StringUtilities.ConvertToCurrencyText(0d);
                PartsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(0d);
                RetailPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(0d);
                CostPriceTotalTb.Text = StringUtilities.ConvertToCurrencyText(0d);
                CostPriceFreightTotalTb.Text = StringUtilities.ConvertToCurrencyText(0d);
                ProfileLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\";
                MyDocsLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\";
                DesktopLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
                WorkLocationTb.Text = PDU.Instance.KCD_WORK_Path;
                SearchLocationTb.Text = _MainWindow.SearchPath;
                FreightTotalTb.Text = string.Empty;
                FreightCalcBtn.ToolTip = null;
                DesignTabsCountTb.Text = "0";
                PartsCountTb.Text = "0";
                // Stored here and passed to GetData at the end of the constructor.
                _LoadAnnouncements = loadAnnoucements;
                // Fills the static Salt, which is shared by every window.
                Salt = PDU.Instance.Salt;
                _UI = _MainWindow.UserInformation;
                _UI_Permissions = _MainWindow.UserPermissions;

                // This else-branch always runs with the "QUAVIVAN" class, so the class check
                // inside it is always true.
                if (mw.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
                {
                    ExportMenuItem.Visibility = Visibility.Collapsed;

                    if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                    {
                        SetPermissionsToDev.Visibility = Visibility.Visible;
                        SetPermissionsToRep.Visibility = Visibility.Visible;
                        ToggleAnnouncementsControls.Visibility = Visibility.Visible;
                    }

                    if (_MainWindow.UserInformation.User_Name == "Tester.PC" || _MainWindow.UserInformation.User_Name == "Tester.Laptop")
                    {
                        FillFormCommand.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    ExportMenuItem.Visibility = Visibility.Visible;
                    // The fill-form list is three fixed account names plus the dev user. It is
                    // checked against _UI.User_Name, which was set just above.
                    List<string> fillFormUsers = new() { "Tester.Sandbox", "Tester.Laptop", "Reviewer.Tablet" };

                    fillFormUsers.Add(PDU.Instance.DevUser);
                    if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                    {
                        DSSep.Visibility = Visibility.Visible;
                        DesignServicesCommand.Visibility = Visibility.Visible;
                        SetPermissionsToDev.Visibility = Visibility.Visible;
                        SetPermissionsToRep.Visibility = Visibility.Visible;
                        ToggleAnnouncementsControls.Visibility = Visibility.Visible;
                    }

                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                    {
                        // A non-dev user with Announcements permission 1 gets the announcements
                        // toggle, drawn with a black foreground.
                        if (_MainWindow.UserInformation.User_Name != PDU.Instance.DevUser && _MainWindow.UserPermissions.Announcements == 1)
                        {
                            ToggleAnnouncementsControls.Foreground = Brushes.Black;
                            ToggleAnnouncementsControls.Visibility = Visibility.Visible;
                        }
                    }

                    if (fillFormUsers.Contains(_UI.User_Name))
                        FillFormCommand.Visibility = Visibility.Visible;
                }

                // Distributor must already be set for these reads. Both branches of the user class
                // check above assign it from the user's company abbreviation.
                PopulateCompanyContactFields(this, _UI);
                // Distributor must be set before this line; both branches above set it from the
                // user's company.
                StructureDiscTb.Text = string.Format("{0}", Distributor.DiscountAdjustment);
                SiteFurnishingsDiscTb.Text = string.Format("{0}", Distributor.SFDiscountAdjustment);
                ColorConversions(_MainWindow);
                // Takes the main window's component dictionary rather than loading a new one.
                Component3DDictionary = _MainWindow.Component3DDictionary;

                // Dispatcher.Invoke returns only after the delegate has run, so both sub-tables
                // and the freight quotes are loaded before the code below. Sub-assemblies are
                // built from the sub-components dictionary, so that one has to load first.
                Dispatcher.Invoke(new Action(() =>
                {
                    PD_SubComponentsDictionary = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
                    while (PD_SubComponentsDictionary == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        PD_SubComponentsDictionary = GALMELIN_Quavivan.GetPlayDesignerSubComponents(PDU.Instance.SubcomponentsTable);
                    }

                    PD_SubAssembliesDictionary = GALMELIN_Quavivan.GetPlayDesignerSubAssemblies(PDU.Instance.SubAssembliesTable, PD_SubComponentsDictionary);
                    while (PD_SubAssembliesDictionary == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        PD_SubAssembliesDictionary = GALMELIN_Quavivan.GetPlayDesignerSubAssemblies(PDU.Instance.SubAssembliesTable, PD_SubComponentsDictionary);
                    }

                    // Freight quotes are fetched once, with no retry loop, unlike the other
                    // lookups.
                    FreightQuotes = GALMELIN_Quavivan.GetFreightQuotes("FreightQuotes");
                }), DispatcherPriority.ContextIdle);

                try
                {
                    try
                    {
                        // Clears the purchase dictionaries shared on the main window, so no
                        // earlier purchase carries over. With them empty, PDF confirmation starts
                        // disabled.
                        _MainWindow.PurchasesDesignTabDictionary.Clear();
                        _MainWindow.PurchasesDesignTabDictionaryTemp.Clear();
                        _MainWindow.PurchasesPartsDictionary.Clear();
                        if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
                        {
                            SubmitConfirmToPDF.IsEnabled = false;
                        }

                        _MainWindow.PriceAdjustment = 1d;

                        // A REP user outside the vendor class has the main window collapsed and
                        // loses the sales order export, announcements admin, and table edit
                        // buttons.
                        if (_UI.UserType.ToUpper() == "REP" && _MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
                        {
                            _MainWindow.Visibility = Visibility.Collapsed;
                            AXSalesOrderExport.Visibility = Visibility.Collapsed;
                            S1.Visibility = Visibility.Collapsed;
                            AnnoucementsAdminButtons.Visibility = Visibility.Collapsed;
                            EditProjectTypesBtn.Visibility = Visibility.Hidden;
                            EditPurchasingContractsBtn.Visibility = Visibility.Hidden;
                        }
                        else if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                        {
                            // The export menu item gets a blue 20×20 icon and a demi-bold blue
                            // label.
                            Brush exportForeground = GraphicsHelper.Converter.GetBrushFromHexString("#FF0080C0");
                            BitmapImage exportIcon = new(new Uri("../Images/ToolbarIcons/AX_Blue.png", UriKind.Relative));
                            AXSalesOrderExport.Icon = new Image
                            {
                                Source = exportIcon,
                                Width = 20d,
                                Height = 20d,
                                Stretch = Stretch.UniformToFill
                            };
                            AXSalesOrderExport.Visibility = Visibility.Visible;
                            AXSalesOrderExport.Foreground = exportForeground;
                            AXSalesOrderExport.FontWeight = FontWeights.DemiBold;
                            S1.Visibility = Visibility.Visible;
                            AnnoucementsAdminButtons.Visibility = Visibility.Collapsed;

                            // The table edit buttons are shown only when EditTables permission is
                            // 1.
                            if (_UI_Permissions.EditTables == 1)
                            {
                                EditProjectTypesBtn.Visibility = Visibility.Visible;
                                EditPurchasingContractsBtn.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                EditProjectTypesBtn.Visibility = Visibility.Hidden;
                                EditPurchasingContractsBtn.Visibility = Visibility.Hidden;
                            }

                            // A main window whose left edge is under 1920 units is treated as
                            // being on the left screen, and this window is centred there;
                            // otherwise it is centred on the right screen.
                            if (_MainWindow.Left < 1920d)
                                CenterWindowOnLeftScreen();
                            else
                                CenterWindowOnRightScreen();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from the block above are written to the console, and construction
                        // goes on to GetData.
                        Console.WriteLine(string.Format("Initialization Error: {0}", ex.Message));
                    }
                }
                catch (Exception ex)
                {
                    // Shows a yellow message box with the exception text, then closes the app
                    // through KillApp with this title.
                    string title = "PPM Security Error";
                    string message = string.Format("{0}\n\nThe Quavivan Purchase Manager will now close.", ex.Message);
                    Brush background = GraphicsHelper.Converter.GetBrushFromHexString("Yellow");
                    ScrollerMsgBox msgBox = new(title, message, background, 0, 5, 0, 0);
                    msgBox.ShowDialog();
                    _CanClose = true;
                    KillApp(title);
                }

                // Runs last, after every lookup table and the distributor have been set.
                GetData(_LoadAnnouncements);
            }
            else
            {
                _CanClose = true;
                KillApp("Permission Issue");
            }
        }

        /// <summary>
        /// Opens a submitted purchase for review (the dashboards' review and preview).
        /// </summary>
        public PurchaseManagerWindow(MainWindow mw, PurchasesExt purchase, bool reviewBackOrder) : this(mw, (WaitWindow)null, false)
        {
            _ReviewPurchase = purchase;
            _ReviewBackOrder = reviewBackOrder;
            LoadPurchaseForReview(purchase);
        }

        /// <summary>
        /// Opens a purchase to submit its back-order; status is the review status it is given.
        /// </summary>
        public PurchaseManagerWindow(MainWindow mw, PurchasesExt purchase, string status) : this(mw, (WaitWindow)null, false)
        {
            _BackorderPurchase = purchase;
            _ReviewStatus = status;
            CreateBOPurchaseDataEntry(GALMELIN_Operations.GetSQLServerTime(), PDU.Instance.KCD_WORK_Path, purchase.KCDFilename.Trim(), purchase);
        }

        /// <summary>
        /// Fills the form with the purchase, from its KCD file fetched into the work folder as the
        /// purchases dashboard fetches it, else from the database alone.
        /// </summary>
        private void LoadPurchaseForReview(PurchasesExt purchase)
        {
            // Sets the purchase as loaded before its entry is built.
            LoadedPurchase = purchase;
            string kcdFilename = purchase.KCDFilename.Trim();
            // For example, a KCDFilename of " ABC " becomes "ABC", and the file is looked for at
            // the work path followed by "\ABC.kcd".
            string localFile = string.Format(@"{0}\{1}.kcd", PDU.Instance.KCD_WORK_Path, kcdFilename);
            // The dashboard downloads the KCD only when the purchase names one, using the revision
            // it picks from the vault.
            if (kcdFilename != string.Empty)
                PurchasesDashboard.DownloadPurchaseKCD(purchase, PurchasesDashboard.GetPurchaseKCDRevision(_MainWindow, _PurchaseVault, purchase));
            // If no name was given or the download left no local file, the name is blanked so the
            // entry is built from the database alone.
            if (kcdFilename == string.Empty || !File.Exists(localFile))
                kcdFilename = string.Empty;

            // Uses the database server's current time rather than the local clock.
            CreatePurchaseDataEntry(GALMELIN_Operations.GetSQLServerTime(), PDU.Instance.KCD_WORK_Path, kcdFilename, purchase, true, true, false);
        }

        #endregion Constructor
    }
}
