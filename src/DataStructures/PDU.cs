using System;
using System.Collections.Generic;
using System.Linq;
using PurchaseManager.Utilities;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Program-wide settings shared by every window: the table names the data layer is called
    /// with, the local folders, the salt, and who the current user is. One instance serves the
    /// whole program through Instance.
    /// </summary>
    public class PDU
    {
        private static readonly PDU _Instance = new PDU();

        /// <summary>
        /// Set only while the current user is the developer user (see InitializeUserInformation).
        /// </summary>
        public static bool Dev { get; private set; } = false;

        /// <summary>
        /// Unless this is set, Purchase Manager refuses to run while PlayDesigner is open.
        /// </summary>
        public static bool PCU { get; set; } = false;

        public static string PriceYear { get; set; } = "2025";

        /// <summary>
        /// Developer user names, each encrypted with the first 11 characters of the config salt.
        /// </summary>
        public static List<string> DevUserNames { get; set; } = new List<string>();

        public static PDU Instance
        {
            get { return _Instance; }
        }

        private PDU()
        {
            LocalApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            BinariesPath = LocalApplicationDataPath + "\\PlayDesigner\\BINARIES\\";
            PurchaseManagerAppDataPath = LocalApplicationDataPath + "\\PurchaseManager\\";
            SupportPathDev = LocalApplicationDataPath + "\\PlayDesigner\\SUPPORT\\DEV\\";
            SupportPathInternal = LocalApplicationDataPath + "\\PlayDesigner\\SUPPORT\\INTERNAL\\";
            SupportPathOPS = LocalApplicationDataPath + "\\PlayDesigner\\SUPPORT\\OPS";
            KCD_WORK_Path = SupportPathOPS + "\\WORK\\";
            KCD_IMAGES_Path = SupportPathOPS + "\\IMAGES\\";
            GALREDOR_IMAGES_Path = PurchaseManagerAppDataPath + "GALREDOR_IMAGES\\";
            ZalviRiaItemsSyncPath = PurchaseManagerAppDataPath + "ZalviRia\\ItemSyncs\\";
            ZalviRiaCustSyncPath = PurchaseManagerAppDataPath + "ZalviRia\\CustSyncs\\";
            PODataPath = PurchaseManagerAppDataPath + "POData\\";
            DataFolderPath = PurchaseManagerAppDataPath + "DataAnalysis\\";
        }

        #region User

        public string User_Name { get; set; } = string.Empty;
        public string UserClass { get; set; } = string.Empty;
        public string UserType { get; set; } = string.Empty;
        public string UserLibrary { get; set; } = string.Empty;
        /// <summary>
        /// The developer user: the one user name GetPlayDesignerUserData keeps as "Developer".
        /// </summary>
        public string DevUser { get; set; } = "DevUser01";
        public PlayDesignerPermissionsExt Permissions { get; set; } = new PlayDesignerPermissionsExt();
        public List<string> DataAnalysisAuthorizedUsers { get; set; } = new List<string>();
        public List<string> Testers { get; set; } = new List<string>() { "Tester.Sandbox", "Tester.Laptop" };

        /// <summary>
        /// Puts the developer user on the user record before the record is read, so every check
        /// against the record's DevUser sees the same name as PDU.Instance.DevUser.
        /// </summary>
        public static void InitializeDevUser(PlayDesignerUserExt user, string salt)
        {
            user.DevUser = Instance.DevUser;
        }

        /// <summary>
        /// Takes the signed-in user's name, class, type and library, and sets Dev when that user
        /// is the developer user.
        /// </summary>
        public static void InitializeUserInformation(PlayDesignerUserExt user)
        {
            if (user == null) return;
            Instance.User_Name = user.User_Name;
            Instance.UserClass = user.UserClass;
            Instance.UserType = user.UserType;
            Instance.UserLibrary = user.UserLibrary;
            Dev = user.User_Name == Instance.DevUser;
        }

        #endregion

        #region Settings

        public string Salt
        {
            get { return GALMELIN_Quavivan.Salt; }
        }
        public bool DebugBeep { get; set; } = false;
        public int RepeatTime { get; set; } = 1000;
        public double SiteFurnishings_Multiplier { get; set; } = 0;
        public double Freestanding_Multiplier { get; set; } = 0;
        public string Alphabet { get; set; } = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        public List<string> CAB_PartNumbers { get; set; } = new List<string>() { "CS-CAB-1", "CS-CAB-2", "CS-CAB-3" };

        /// <summary>
        /// The names in the order of the delivery-state lists, so an index into one is an index
        /// into the other.
        /// </summary>
        public List<string> StatesAndTerritories
        {
            get { return Utilities.Utilities.IntToStateName.OrderBy(s => s.Key).Select(s => s.Value).ToList(); }
        }

        #endregion

        #region Paths

        public string LocalApplicationDataPath { get; set; }
        public string BinariesPath { get; set; }
        public string PurchaseManagerAppDataPath { get; set; }
        public string SupportPathDev { get; set; }
        public string SupportPathInternal { get; set; }
        public string SupportPathOPS { get; set; }
        public string KCD_WORK_Path { get; set; }
        public string KCD_IMAGES_Path { get; set; }
        public string GALREDOR_IMAGES_Path { get; set; }
        public string ZalviRiaItemsSyncPath { get; set; }
        public string ZalviRiaCustSyncPath { get; set; }
        public string PODataPath { get; set; }
        public string DataFolderPath { get; set; }

        #endregion

        #region Tables

        public string DistributorCompaniesTable { get; set; } = "DistributorCompanies";
        public string DistributorContactsTable { get; set; } = "DistributorContacts";
        public string QuoteItemsTableName { get; set; } = "QuoteItems";
        public string NotificationsTable { get; set; } = "Notification.Settings";
        public string PermissionTableName { get; set; } = "PlayDesignerPermissions";
        public string PM_OptionsTableName { get; set; } = "PurchaseManagerOptions";
        public string PartsTableName { get; set; } = "Parts";
        public string PartsSubTableName { get; set; } = "PartsSubItems";
        public string RevTableName { get; set; } = "Revisions";
        public string VaultTableName { get; set; } = "PurchaseVault";
        public string PricingTableName { get; set; } = "PlayDesignerPricing";
        public string ClaimUsersTable { get; set; } = "ClaimUsers";
        public string SubAssembliesTable { get; set; } = "PlayDesignerSubAssemblies";
        public string SubcomponentsTable { get; set; } = "PlayDesignerSubComponents";
        public string LeadTimesTable { get; set; } = "LeadTimes";

        /// <summary>
        /// The PlayDesigner application table's name is kept encrypted, as in PMAppControlWindow.
        /// </summary>
        public string PlayDesignerApplicationTableName
        {
            get { return Security.Decrypt("PLKHQ+0hOgvaV3nuNRlooqfm90wn5/xC9+Huma6z+Zg=", GALMELIN_Quavivan.Salt); }
        }

        /// <summary>
        /// The purchase tables, each under its own name.
        /// </summary>
        public Dictionary<string, string> TableDictionary { get; set; } = new Dictionary<string, string>()
        {
            { "Purchases", "Purchases" },
            { "PurchasesAttachedFiles", "PurchasesAttachedFiles" },
            { "PurchasesBackorder", "PurchasesBackorder" },
            { "PurchasesCABData", "PurchasesCABData" },
            { "PurchasesCCData", "PurchasesCCData" },
            { "PurchasesCustomer", "PurchasesCustomer" },
            { "PurchasesDelivery", "PurchasesDelivery" },
            { "PurchasesDetail", "PurchasesDetail" },
            { "PurchasesInstall", "PurchasesInstall" },
            { "PurchasesInstaller", "PurchasesInstaller" },
            { "PurchasesParts", "PurchasesParts" },
            { "PurchasesPartsDetail", "PurchasesPartsDetail" },
            { "PurchasesPointsData", "PurchasesPointsData" }
        };

        /// <summary>
        /// The proposal tables of each proposal source ("Proposals" and "Proposals.Saved"), as
        /// ProposalsDashboard and TimerWindow list them.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> ProposalDataSource { get; set; } = new Dictionary<string, Dictionary<string, string>>()
        {
            { "Proposals", new Dictionary<string, string>()
                {
                    { "Proposals",  "Proposals" },
                    { "ProposalsExt", "ProposalsExt" },
                    { "Options", "Proposals.Options" },
                    { "Details", "Proposals.Details" },
                    { "AttachedFiles", "Proposals.AttachedFiles" },
                    { "KCDFiles", "Proposals.KCDFiles" },
                    { "KCD", "Proposals.Details.KCD"},
                    { "Hyperlinks", "Proposals.Hyperlinks" },
                    { "Notes", "Proposals.Notes" },
                    { "Index", "0" }
                }
            },
            { "Proposals.Saved", new Dictionary<string, string>()
                {
                    { "Proposals",  "Proposals.Saved" },
                    { "ProposalsExt", "ProposalsExt.Saved" },
                    { "Options", "Proposals.Options.Saved" },
                    { "Details", "Proposals.Details.Saved" },
                    { "AttachedFiles", "Proposals.AttachedFiles.Saved" },
                    { "KCDFiles", "Proposals.KCDFiles.Saved" },
                    { "KCD", "Proposals.Details.KCD.Saved"},
                    { "Hyperlinks", "Proposals.Hyperlinks.Saved" },
                    { "Notes", "Proposals.Notes.Saved" },
                    { "Index", "1" }
                }
            }
        };

        #endregion
    }
}
