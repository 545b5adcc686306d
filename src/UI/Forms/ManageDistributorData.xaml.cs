/*
 * Shows distributor companies in a paged, filterable ListView and the contacts of the selected
 * company as rows of read-only text boxes, check boxes and buttons. It also reads a pipe-delimited
 * CustSyncs.csv into a static AXCustomer dictionary keyed by account number. The constructor loads
 * the AX data, then InitializeSQLData fills two caches keyed by company name
 * (_DistributorCompanies and _DistributorContacts) and calls ApplyFilter, which rebuilds the list
 * through PopulateCompanyListView. Selecting a list item runs DisplayCompanyData, which fills the
 * detail boxes and calls ListContactsForCompany and CreateContactLineItem. Check box handlers
 * write Admin and Sales flags to the DistributorContacts.Ext table and patch the cached contact,
 * while the export buttons build tab-separated text for the clipboard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GraphicsHelper;
using Newtonsoft.Json;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Editors;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManageDistributorData.xaml
    /// </summary>
    public partial class ManageDistributorData : Window
    {
        #region Properties

        /// <summary>
        /// Set dictionary of key value pair of string and list of DistributorContactExt
        /// </summary>
        private Dictionary<string, List<DistributorContactExt>> _DistributorContacts = new Dictionary<string, List<DistributorContactExt>>();

        /// <summary>
        /// Get/Set dictionary of key value pair of string and list of DistributorContactExt
        /// </summary>
        public Dictionary<string, List<DistributorContactExt>> DistributorContacts
        {
            // Keys are company names. ListContactsForCompany, DeleteCompanyBtn_Click and the check
            // box handlers index this dictionary by the name shown in CompanyNameTb. The refresh
            // paths in this window assign the backing field directly, so a dictionary assigned
            // through this setter lasts only until the next reload.
            get { return _DistributorContacts; }
            set { _DistributorContacts = value; }
        }

        /// <summary>
        /// Set dictionary of key value pair of string and DistributorCompanyExt
        /// </summary>
        private Dictionary<string, DistributorCompanyExt> _DistributorCompanies = new Dictionary<string, DistributorCompanyExt>();

        /// <summary>
        /// Get/Set dictionary of key value pair of string and DistributorCompanyExt
        /// </summary>
        public Dictionary<string, DistributorCompanyExt> DistributorCompanies
        {
            // Keys are company names, matching the Tag of each company ListViewItem; lookups from
            // CompanyNameTb trim the text first. Which companies are present depends on the
            // _ShowInactive and _ShowDomestic flags passed to GetDistributorCompanies at the last
            // reload.
            get { return _DistributorCompanies; }
            set { _DistributorCompanies = value; }
        }

        /// <summary>
        /// Set dictionary of key value pair of string and AXCustomer
        /// </summary>
        private static Dictionary<string, AXCustomer> _AXCustomersDictionary = new Dictionary<string, AXCustomer>();

        /// <summary>
        /// Get/Set dictionary of key value pair of string and AXCustomer
        /// </summary>
        public static Dictionary<string, AXCustomer> AXCustomersDictionary
        {
            // Static, so every instance of this window shares one dictionary. The constructor
            // reads the CSV only while the dictionary is empty, which means a later window reuses
            // the data already loaded. The dictionary is also handed to CompanyDetailsWindow and
            // used by ExportDistListBtn_Click to look up AX names by account number.
            get { return _AXCustomersDictionary; }
            set { _AXCustomersDictionary = value; }
        }

        /// <summary>
        /// Set the AXFolderPath
        /// </summary>
        private static string AXFolderPath = $@"PlayDesigner\SUPPORT\AX\";

        /// <summary>
        /// Set the LocalAppDataPath
        /// </summary>
        private static string LocalAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        /// <summary>
        /// Set the LocalAXPath
        /// </summary>
        private static string LocalAXPath = string.Format("{0}\\{1}", LocalAppDataPath, AXFolderPath);

        /// <summary>
        /// Set the Page Number
        /// </summary>
        private int _PageNumber = 1;

        /// <summary>
        /// Set the Page Size
        /// </summary>
        private int _PageSize = 200;

        /// <summary>
        /// Set the Record Count
        /// </summary>
        private int _RecordCount = 0;

        /// <summary>
        /// Set the _Orderby
        /// </summary>
        private string _OrderBy = "ID";

        /// <summary>
        /// Set the ListViewItem
        /// </summary>
        private ListViewItem _SelectedListViewItem;

        /// <summary>
        /// Set the ContactsScrollerBackground
        /// </summary>
        private Brush ContactsScrollerBackground = Converter.GetBrushFromHexString("#FFDCDCDC");

        /// <summary>
        /// Gets or sets the Tagged Items
        /// </summary>
        private List<string> _TaggedItems = new List<string>();

        /// <summary>
        /// Gets or sets the Tagged Items
        /// </summary>
        public List<string> TaggedItems
        {
            get { return _TaggedItems; }
            set { _TaggedItems = value; }
        }

        /// <summary>
        /// Gets or sets the _TaggedItem
        /// </summary>
        private string _TaggedItem = string.Empty;

        /// <summary>
        /// Left shift key state
        /// </summary>
        private bool _LeftShiftDown = false;

        /// <summary>
        /// Left CTRL key state
        /// </summary>
        private bool _LeftCTRLDown = false;

        /// <summary>
        /// Show the inactive companies (default=false)
        /// </summary>
        private bool _ShowInactive = false;

        /// <summary>
        /// Show the inactive contacts (default=false)
        /// </summary>
        private bool _ShowInactiveContact = false;

        /// <summary>
        /// Show domestic distributors (default=false)
        /// </summary>
        private bool _ShowDomestic = false;

        /// <summary>
        /// Read the Cust Syncs data
        /// </summary>
        private bool ReadCustSyncs = false;

        /// <summary>
        /// Admin Rights
        /// </summary>
        private bool _AdminRights = false;

        /// <summary>
        /// User Contact
        /// </summary>
        private DistributorContactExt UserContact = null;

        /// <summary>
        /// Error Message
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// MainWindow object
        /// </summary>
        private MainWindow _MainWindow;

        #endregion

        // --CONSTRUCTOR--
        #region CONSTRUCTOR - ManageDistributorData(MainWindow mw)

        /// <summary>
        /// Constructor
        /// </summary>
        public ManageDistributorData(MainWindow mw)
        {
            // Must run first, because the lines below read and set named controls such as
            // ToggleInactiveBtn and AddCompanyBtn that the generated component code creates.
            InitializeComponent();

            // Stored before InitializeAsync starts, because the lambda in FetchData reads
            // _MainWindow.UserInformation.Contact_ID.
            _MainWindow = mw;

            // Not awaited, so the constructor keeps running while the user contact loads.
            // CreateContactLineItem tests UserContact?.Admin, so rows built before the fetch
            // completes treat the user as a non-admin contact.
            InitializeAsync();

            // if max users (default) then set to allow admin rights
            if (PDU.Instance.Permissions.ManageDistributorData == (int)PermissionLevel.Enabled) _AdminRights = true;

            // Equivalent to "not Dev, or Dev with a library other than Local". A developer working
            // against the Local library skips the CSV read, and ReadDataIntoAXCustomersDictionary
            // returns an empty dictionary for that case anyway.
            if (!PDU.Dev || (PDU.Dev && PDU.Instance.UserLibrary != "Local"))
            {
                // Reads the file only when the shared dictionary is still empty and the sync
                // directory exists. A null result from a failed read is replaced by an empty
                // dictionary, so later ContainsKey calls on it do not throw. The reader joins path
                // and file name without adding a separator, so ZalviRiaCustSyncPath is expected to
                // end with one.
                if (AXCustomersDictionary.Count == 0 && Directory.Exists(PDU.Instance.ZalviRiaCustSyncPath))
                    AXCustomersDictionary = ReadDataIntoAXCustomersDictionary(PDU.Instance.ZalviRiaCustSyncPath, "CustSyncs.csv") ?? new Dictionary<string, AXCustomer>();
            }

            // Both flags start false, so the toggle buttons open unchecked and the first load
            // leaves out inactive and domestic companies.
            ToggleInactiveBtn.IsChecked = _ShowInactive;
            ShowDomesticBtn.IsChecked = _ShowDomestic;

            // Without the permission, the add and delete buttons stay visible but are dimmed and
            // ignore clicks. Their click handlers also check _AdminRights, which covers the case
            // where a button is invoked without hit testing.
            if (!_AdminRights)
            {
                AddCompanyBtn.IsHitTestVisible = false;
                AddCompanyBtn.Opacity = 0.3;
                DeleteCompanyBtn.IsHitTestVisible = false;
                DeleteCompanyBtn.Opacity = 0.3;
                AddContactBtn.IsHitTestVisible = false;
                AddContactBtn.Opacity = 0.3;
            }

            // Loads without prompts. Passing false for hidebutton leaves the filter and
            // remove-filter buttons as the XAML defines them.
            InitializeSQLData(false, false);

            // The contact area stays dimmed and unclickable until DisplayCompanyData enables it
            // for a selected company. RefreshListing returns it to this state.
            ContactOptionsStack.Opacity = 0.5;
            ContactOptionsStack.IsHitTestVisible = false;

            ContactHeaderStack.Opacity = 0.5;
            ContactHeaderStack.IsHitTestVisible = false;
        }

        /// <summary>
        /// Method to initialize the Async call to fetch the user contact
        /// </summary>
        /// <returns>An AWAIT action</returns>
        private async void InitializeAsync()
        {
            // Lets the synchronous constructor start the asynchronous fetch. The await resumes on
            // the captured UI context, so UserContact is assigned on the UI thread.
            await FetchData();
        }

        /// <summary>
        /// Method to asynchronously fetch user contact info
        /// </summary>
        /// <returns>An AWAIT method</returns>
        private async Task FetchData()
        {
            // The lookup itself runs on a thread-pool thread through Task.Run.
            // FetchUntilSuccessfulAsync wraps the call with the "UserContact" label and the 500
            // argument, and the result becomes the current user's contact record used for the
            // admin checks and passed to ContactDetailsWindow.
            UserContact = await GALMELIN_Operations.FetchUntilSuccessfulAsync<DistributorContactExt>(() => Task.Run(() => GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", _MainWindow.UserInformation.Contact_ID)), "UserContact", 500);
        }

        #endregion CONSTRUCTOR - ManageDistributorData(MainWindow mw)

        #region METHOD - InitializeSQLData

        /// <summary>
        /// Initialize the SQL Data
        /// </summary>
        /// <param name="confirm">bool yes/no</param>
        private void InitializeSQLData(bool confirm, bool hidebutton)
        {
            bool refreshSQL = true;
            // The AX file is re-read only when confirm is true and the user answers Yes to the
            // second prompt. Calls made with confirm false, such as those after saving a company,
            // reuse the shared dictionary.
            bool refreshAX = false;

            // confirm data refresh
            if (confirm)
            {
                // refresh data and reload info
                string chkmessage = $"Refresh SQL Data?";
                MessageBoxResult result = MessageBox.Show(chkmessage, "Refresh SQL Data", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    refreshSQL = true;
                }

                // confirm data refresh
                chkmessage = $"Refresh AX Customers Data?";
                // Second prompt. A Yes here triggers the CSV reload below, which replaces the
                // static dictionary for every open window.
                MessageBoxResult result2 = MessageBox.Show(chkmessage, "AX Customers Data", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result2 == MessageBoxResult.Yes)
                {
                    refreshAX = true;
                }
            }



            if (refreshSQL)
            {
                // A null result is treated as a failed read. The loop sleeps through ThreadDelay
                // and asks again until a dictionary comes back, which blocks the UI thread while
                // the source is unavailable. The same retry pattern appears wherever contacts are
                // reloaded in this window.
                _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);

                while (_DistributorContacts == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
                }

                // Companies are read once with no retry. The current inactive and domestic flags
                // decide which rows come back, so the list always matches the toggle buttons after
                // this call.
                _DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, _ShowInactive, _ShowDomestic);
            }

            // Re-reads the CSV under the same Dev and Local rule as the constructor. A null result
            // again becomes an empty dictionary.
            if (refreshAX)
            {
                // refresh the AX Customer Syncs list data
                if (!PDU.Dev || (PDU.Dev && PDU.Instance.UserLibrary != "Local"))
                    AXCustomersDictionary = ReadDataIntoAXCustomersDictionary(PDU.Instance.ZalviRiaCustSyncPath, "CustSyncs.csv") ?? new Dictionary<string, AXCustomer>();
            }

            // Rebuilds the company list with the current filter text. hidebutton is passed through
            // so that a refresh started from the refresh button also switches the filter buttons.
            ApplyFilter(hidebutton);
        }

        #endregion METHOD - InitializeSQLData

        #region METHOD - private static Dictionary<string, AXCustomer> GetCustSyncFileData(string destinationTempPath, string filename)

        /// <summary>
        /// Get Cust Sync File Data
        /// </summary>
        /// <returns>AXCustomers</returns>
        private static Dictionary<string, AXCustomer> GetCustSyncFileData(string destinationTempPath, string filename)
        {
            // A local dictionary with the same name as the static property. This method never
            // touches the shared one; callers assign the returned value themselves.
            Dictionary<string, AXCustomer> AXCustomersDictionary = new Dictionary<string, AXCustomer>();

            // The file parsed here is the temporary copy made by
            // ReadDataIntoAXCustomersDictionary, not the source file. When the copy is missing, a
            // message names the folder and the method returns null.
            if (File.Exists(destinationTempPath))
            {
                using (TextReader tr = File.OpenText(destinationTempPath))
                {
                    string strLine = string.Empty;
                    // count starts at 1 so the header line can be recognised and skipped. After
                    // that it equals the line number in the file: the first data row gets
                    // LineNumber "2", the next "3", and so on.
                    int count = 1;
                    while ((strLine = tr.ReadLine()) != null)
                    {
                        if (count == 1)
                        {
                            count++;
                            continue;
                        }

                        // Quotes are stripped rather than parsed, so every '|' in the line, even
                        // one inside a quoted field, acts as a separator.
                        strLine = strLine.Replace("\"", "");
                        var data = strLine.Split(new[] { '|' }).ToList();
                        // Each row is expected to have 78 fields, indexes 0 to 77. A mismatch is
                        // only logged. With more fields the extras are ignored, for example a row
                        // with 80 fields uses its first 78. With fewer fields the indexer below
                        // throws ArgumentOutOfRangeException and parsing of the whole file stops.
                        if (data.Count() != 78) Console.WriteLine($"Parsing error: AccountNum: {data[0]} (Columns: {data.Count()})");
                        // Fields are mapped purely by position, so the column order of the CSV
                        // must match this list exactly. Every value stays a string, including
                        // LineNumber.
                        AXCustomer entry = new AXCustomer
                        {
                            LineNumber = count.ToString(),
                            AccountNum = data[0],
                            Name = data[1],
                            Address = data[2],
                            TeleFax = data[3],
                            InvoiceAccount = data[4],
                            CustGroup = data[5],
                            LineDisc = data[6],
                            PaymTermId = data[7],
                            Currency = data[8],
                            SalesGroup = data[9],
                            Blocked = data[10],
                            OneTimeCustomer = data[11],
                            VendAccount = data[12],
                            PriceGroup = data[13],
                            MultiLineDisc = data[14],
                            EndDisc = data[15],
                            VATNum = data[16],
                            ClearingPeriod = data[17],
                            InventLocation = data[18],
                            DlvTerm = data[19],
                            DlvMode = data[20],
                            MarkupGroup = data[21],
                            CountryRegionId = data[22],
                            ZipCode = data[23],
                            State = data[24],
                            County = data[25],
                            URL = data[26],
                            Email = data[27],
                            PhoneLocal = data[28],
                            FreightZone = data[29],
                            CreditRating = data[30],
                            TaxGroup = data[31],
                            StatisticsGroup = data[32],
                            PaymMode = data[33],
                            CommissionGroup = data[34],
                            BankAccount = data[35],
                            ContactPersonId = data[36],
                            InvoiceAddress = data[37],
                            OurAccountNum = data[38],
                            SalesPoolId = data[39],
                            InclTax = data[40],
                            CustItemGroupId = data[41],
                            PaymDayId = data[42],
                            LineOfBusinessId = data[43],
                            DestinationCodeId = data[44],
                            TaxLicenseNum = data[45],
                            PaymSpec = data[46],
                            City = data[47],
                            Street = data[48],
                            InterCompanyAllowIndirectCreation = data[49],
                            PackMaterialFeeLicenseNum = data[50],
                            TaxBorderNumber_FI = data[51],
                            EinvoiceEANNum = data[52],
                            FiscalCode = data[53],
                            DlvReason = data[54],
                            ForecastDMPInclude = data[55],
                            GiroTypeCollectionletter = data[56],
                            SalesCalenderId = data[57],
                            CustClassificationId = data[58],
                            InterCompanyDirectDelivery = data[59],
                            EnterpriseNumber = data[60],
                            ShipCarrierAccount = data[61],
                            GiroTypeProjInvoice = data[62],
                            InventSiteId = data[63],
                            OrderEntryDeadlineGroupId = data[64],
                            ShipCarrierId = data[65],
                            ShipCarrierFuelSurcharge = data[66],
                            ShipCarrierBlindShipment = data[67],
                            Memo = data[68],
                            SalesDistrictId = data[69],
                            SegmentId = data[70],
                            SubsegmentId = data[71],
                            IdentificationNumber = data[72],
                            PartyCountry = data[73],
                            PartyState = data[74],
                            OrgId = data[75],
                            PaymIdType = data[76],
                            ReferenceSite = data[77]
                        };

                        if (!AXCustomersDictionary.ContainsKey(entry.AccountNum)) AXCustomersDictionary.Add(entry.AccountNum, entry);
                        // Incremented for every data line, including dropped duplicates, so
                        // LineNumber keeps matching the file line.
                        count++;
                    }

                    // The using block disposes the reader when this return leaves it.
                    return AXCustomersDictionary;
                }
            }
            else
            {
                // The folder shown in the message is the folder of the temporary copy, while the
                // message text uses the file name passed in.
                var supportpath = new FileInfo(destinationTempPath).DirectoryName.ToString();
                MessageBox.Show($"Cannot find the file {filename} in the path:\n{supportpath}", "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }
        #endregion METHOD - private static Dictionary<string, AXCustomer> GetCustSyncFileData(string destinationTempPath, string filename)

        #region METHOD - ReadDataIntoAXCustomersDictionary(string supportpath, string filename)

        /// <summary>
        /// Read data into AX Customers dictionary
        /// </summary>
        /// <param name="supportpath">Path to file</param>
        /// <param name="filename">The filename</param>
        public static Dictionary<string, AXCustomer> ReadDataIntoAXCustomersDictionary(string supportpath, string filename)
        {
            // Any exception raised below, including a copy failure or a parse error, ends up in
            // the catch and is reported in a message box. The method then returns null, which
            // callers replace with an empty dictionary.
            try
            {
                Dictionary<string, AXCustomer> AXCustomersDictionary = new Dictionary<string, AXCustomer>();

                // The paths are built as follows for filename "CustSyncs.csv". filepath is
                // supportpath + "CustSyncs.csv". destinationLocalAXPath is
                // LocalApplicationData\PlayDesigner\SUPPORT\AX\CustSyncs.csv. The temporary file
                // is LocalApplicationData\PlayDesigner\SUPPORT\CustSyncs_temp.csv. Substring drops
                // the last four characters (".csv") before "_temp.csv" is added, so the file name
                // needs a four-character extension.
                var rootFolder = "PlayDesigner";
                var filepath = supportpath + filename;
                var localAppDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var destinationLocalAXPath = localAppDataFolderPath + $"\\{rootFolder}\\SUPPORT\\AX\\{filename}";
                var tempFileSubPath = $"\\{rootFolder}\\SUPPORT\\{filename.Substring(0, filename.Length - 4) + "_" + "temp" + ".csv"}";
                var destinationTempPath = localAppDataFolderPath + tempFileSubPath;

                // In Dev mode with the Local library no file is touched and an empty dictionary is
                // returned, not null.
                if (PDU.Dev && PDU.Instance.UserLibrary == "Local") return AXCustomersDictionary;

                // First choice: the file at supportpath exists. It is copied to the temporary path
                // and parsed from there.
                if (File.Exists(filepath))
                {
                    var readCD = new System.Action(() =>
                    {
                        // The copy overwrites any earlier temporary file. Parsing the copy instead
                        // of the source means the source is only held open for the copy.
                        File.Copy(filepath, destinationTempPath, true);
                        Console.WriteLine("Creating CustSyncs_temp.csv...");

                        // When supportpath is ZalviRiaCustSyncPath, as in the constructor and in
                        // InitializeSQLData, localpath equals filepath and the copy-back step
                        // below is skipped.
                        var localpath = PDU.Instance.ZalviRiaCustSyncPath + filename;

                        // copy the server list to the local app data
                        if (localpath != filepath)
                        {
                            // When the two paths differ, the file at ZalviRiaCustSyncPath
                            // overwrites filepath. This runs after the temporary copy was made, so
                            // the current read still parses the earlier content of filepath.
                            if (File.Exists(localpath))
                            {
                                File.Copy(localpath, filepath, true);
                                Console.WriteLine("Updating local CustSyncs.csv...");
                                if (PDU.Instance.DebugBeep) Console.Beep(1000, 39);
                            }
                        }

                        // Assigns the captured local variable. The return below sees the parsed
                        // result because Invoke runs the action synchronously.
                        AXCustomersDictionary = GetCustSyncFileData(destinationTempPath, filename);
                    });

                    // CurrentDispatcher belongs to the calling thread. When the caller is already
                    // the UI thread, Invoke runs the action immediately on that thread and returns
                    // after it finishes.
                    var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                    dispatcher.Invoke(readCD, System.Windows.Threading.DispatcherPriority.Normal);

                    // Returns the parsed dictionary, or null when GetCustSyncFileData could not
                    // find the temporary copy.
                    return AXCustomersDictionary;
                }
                else if (!File.Exists(filepath) && File.Exists(destinationLocalAXPath))
                {
                    // Fallback when the source is unreachable but a copy exists under
                    // LocalApplicationData\PlayDesigner\SUPPORT\AX. That copy is moved to the
                    // temporary path and parsed the same way.
                    var readCD = new System.Action(() =>
                    {
                        File.Copy(destinationLocalAXPath, destinationTempPath, true);
                        Console.WriteLine("Creating CustSyncs_temp.csv from local file...");
                        AXCustomersDictionary = GetCustSyncFileData(destinationTempPath, filename);
                    });

                    var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                    dispatcher.Invoke(readCD, System.Windows.Threading.DispatcherPriority.Normal);

                    return AXCustomersDictionary;
                }
                else
                {
                    // Neither the source nor the local copy exists. The user is told which path
                    // failed and null is returned.
                    MessageBox.Show($"Cannot find or access the path:{filepath}", "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Shows both the message and the inner exception text, which is empty when there
                // is none.
                MessageBox.Show($"Message:\n{ex.Message}\n\nInner Exception:\n{ex.InnerException}", "CSV Read Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        #endregion METHOD - ReadDataIntoAXCustomersDictionary(string supportpath, string filename)

        #region METHOD - PopulateCompanyListView(string filter, int pageNumber)

        /// <summary>
        /// Method to populate the catalogs list
        /// </summary>
        private void PopulateCompanyListView(string filter, int pageNumber)
        {
            // The list is rebuilt from scratch on every call, which also clears any highlight set
            // by F7 on the old items.
            CompanyListView.Items.Clear();

            List<DistributorCompanyExt> list = new List<DistributorCompanyExt>();

            // Paging controls depend on the size of the whole company cache, not on the filtered
            // count. For example, 150 companies hide the buttons and widen the filter box to 321,
            // while 250 companies show them and narrow the box to 190.
            if (_DistributorCompanies.Count < 200)
            {
                NavigationButtons.Visibility = Visibility.Hidden;
                FilterTb.Width = 321;
            }
            else
            {
                NavigationButtons.Visibility = Visibility.Visible;
                FilterTb.Width = 190;
            }

            // A filter matches case-insensitively anywhere in Company_Name, because both sides are
            // upper-cased. The page size grows to 10000 so that a filtered result of up to 10000
            // rows fits on page 1, which ApplyFilter selects.
            if (filter != string.Empty)
            {
                _PageSize = 10000;
                var result = _DistributorCompanies.Values.Where((DistributorCompanyExt company) => company.Company_Name.ToUpper().Contains(filter.ToUpper())).OrderBy((DistributorCompanyExt company) => company.Company_Name).Select((DistributorCompanyExt company) => company);
                list = result.ToList();
            }
            else
            {
                // Without a filter the page size goes back to 200. The order is by Company_Name,
                // the same as in the filtered case.
                _PageSize = 200;
                var result = _DistributorCompanies.Values.OrderBy((DistributorCompanyExt company) => company.Company_Name).Select((DistributorCompanyExt company) => company);
                list = result.ToList();
            }

            // Stored for NextBtn_Click and LastBtn_Click, which compute the page count from it and
            // _PageSize.
            _RecordCount = list.Count();

            // count becomes the number of the first row on the page. For page 3 with a page size
            // of 200, it is 200 × 2 + 1 = 401.
            int count = 1;
            if (pageNumber > 1) count = (_PageSize * (pageNumber - 1)) + 1;

            // Page 1 takes rows 0 to 199, page 2 rows 200 to 399. A page past the end yields no
            // rows and leaves the list empty.
            var page = list.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);

            foreach (var company in page)
            {
                // The placeholder company still uses a slot on the page, but count is not advanced
                // for it, so the visible numbering stays continuous.
                if (company.Company_Name == "Example Distributor Company") // used this as prototype, not using it
                    continue;

                // The row content is not hit-testable, so clicks and hovers reach the ListViewItem
                // and its handlers instead of the text boxes.
                StackPanel companystack = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, IsHitTestVisible = false };

                // Right-aligned row number in a fixed 30-wide column.
                TextBox numtext = new TextBox()
                {
                    Text = count.ToString(),
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    IsHitTestVisible = false,
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 12,
                    Background = Brushes.Transparent,
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Width = 30
                };
                companystack.Children.Add(numtext);

                // Advanced only for rows that are actually added.
                count++;
                // The second child of the row holds "[abbrev] name". ListViewItem_Selected reads
                // Children[1] to get the F7 tag text, so this child order must stay. Inactive
                // companies ("0") are drawn in red.
                TextBox textbox = new TextBox()
                {
                    Text = $"[{company.Company_Name_Abbrev}] {company.Company_Name}",
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(5, 0, 0, 0),
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 12,
                    Background = Brushes.Transparent,
                    Foreground = company.Active == "0" ? Brushes.Red : Brushes.Black,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Width = 341
                };
                companystack.Children.Add(textbox);

                // The Tag carries the plain company name. DisplayCompanyData, the hover handler
                // and ExportAllDistAndContactsBtn_Click use it as the key into
                // _DistributorCompanies.
                ListViewItem CompanyListViewItem = new ListViewItem() { Content = companystack, Tag = company.Company_Name };

                CompanyListView.Items.Add(CompanyListViewItem);
            }
        }
        #endregion METHOD - PopulateCompanyListView(string filter, int pageNumber)

        #region METHOD - CompanyListView_KeyDown(object sender, KeyEventArgs e)

        /// <summary>
        /// Handler for the key down key event
        /// </summary>
        private void CompanyListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Events already handled elsewhere are ignored.
            if (e.Handled) return;

            switch (e.Key)
            {
                case Key.LeftShift:
                    _LeftShiftDown = true;
                    break;
                case Key.LeftCtrl:
                    _LeftCTRLDown = true;
                    break;
                case Key.F7:    // tag/untag item for exclusion from the next/new AN determination
                    // F7 adds the selected row text to TaggedItems and paints the row yellow, or,
                    // if the text is already tagged, removes it and clears the colour. _TaggedItem
                    // and _SelectedListViewItem are set by ListViewItem_Selected. Before any
                    // selection _TaggedItem is empty and F7 does nothing. Because the list is
                    // rebuilt on repopulation, the colour is lost there while TaggedItems keeps
                    // its entries.
                    if (_TaggedItem != string.Empty && TaggedItems.Contains(_TaggedItem) == false)
                    {
                        TaggedItems.Add(_TaggedItem);
                        if (TaggedItems.Contains(_TaggedItem))
                            _SelectedListViewItem.Background = Brushes.Yellow;
                        // inform user of completion
                        if (PDU.Instance.DebugBeep)
                        {
                            Console.Beep(1100, 40);
                            Console.Beep(1300, 40);
                        }
                    }
                    else if (_TaggedItem != string.Empty && TaggedItems.Contains(_TaggedItem) == true)
                    {
                        // Untagging removes one occurrence, which is the only one, since adding is
                        // guarded by Contains.
                        TaggedItems.Remove(_TaggedItem);
                        _SelectedListViewItem.Background = Brushes.Transparent;
                        if (PDU.Instance.DebugBeep) Console.Beep(1400, 80);
                    }
                    e.Handled = true;
                    break;
                default:
                    break;
            }

            // Every key that reaches this handler is marked handled, including keys the switch
            // ignores.
            e.Handled = true;
        }
        #endregion METHOD - CompanyListView_KeyDown(object sender, KeyEventArgs e)

        #region METHOD - CompanyListView_KeyUp(object sender, KeyEventArgs e)

        /// <summary>
        /// Handler for the key up event
        /// </summary>
        private void CompanyListView_KeyUp(object sender, KeyEventArgs e)
        {
            // Clears the modifier flags set in CompanyListView_KeyDown when the matching key is
            // released.
            if (e.Handled) return;

            switch (e.Key)
            {
                case Key.LeftShift:
                    _LeftShiftDown = false;
                    break;
                case Key.LeftCtrl:
                    _LeftCTRLDown = false;
                    break;
                default:
                    break;
            }

            e.Handled = true;
        }
        #endregion METHOD - CompanyListView_KeyUp(object sender, KeyEventArgs e)

        #region METHOD - ApplyFilter()

        /// <summary>
        /// Method to apply the filter input to the listview
        /// </summary>
        private void ApplyFilter(bool hidebutton)
        {
            // A non-empty filter starts at page 1, because the filtered list fits on one page.
            // Without a filter the current _PageNumber is kept.
            if (FilterTb.Text != string.Empty) _PageNumber = 1;
            // Uses the stored page number. With a filter this is 1, set just above. Without one it
            // keeps the page the user was on.
            PopulateCompanyListView(FilterTb.Text, _PageNumber);

            // Callers that only reload data pass false, so the filter buttons keep their current
            // state.
            if (hidebutton)
            {
                FilterBtn.Visibility = Visibility.Hidden;
                RemoveFilterBtn.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region METHOD - FilterBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the FilterBtn button click event
        /// </summary>
        private void FilterBtn_Click(object sender, RoutedEventArgs e)
        {
            // Applies the filter and swaps in the remove-filter button.
            ApplyFilter(true);
        }

        #endregion - FilterBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - RemoveFilterBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the RemoveFilterBtn button click event
        /// </summary>
        private void RemoveFilterBtn_Click(object sender, RoutedEventArgs e)
        {
            // Repopulates with an empty filter before clearing the text box, so the list shows all
            // companies again at the current page. After a filter that page is 1.
            PopulateCompanyListView("", _PageNumber);

            FilterTb.Text = string.Empty;

            FilterBtn.Visibility = Visibility.Visible;
            RemoveFilterBtn.Visibility = Visibility.Hidden;
        }

        #endregion

        #region METHOD - FilterTb_KeyDown(object sender, KeyEventArgs e)

        /// <summary>
        /// Handler for the FilterTb key down event
        /// </summary>
        private void FilterTb_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the filter box behaves like the filter button.
            if (e.Key == Key.Enter)
            {
                ApplyFilter(true);
            }
        }
        #endregion METHOD - FilterTb_KeyDown(object sender, KeyEventArgs e)

        #region METHOD - PrevBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the PrevBtn button click event
        /// </summary>
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stops at page 1.
            if ((_PageNumber - 1) < 1) return;

            _PageNumber--;

            PopulateCompanyListView(FilterTb.Text, _PageNumber);
        }
        #endregion METHOD - PrevBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - NextBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the NextBtn button click event
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // The page count is the record count divided by the page size, rounded up. With 450
            // records and a page size of 200, 450 / 200 = 2.25 becomes 3, so Next from page 3
            // returns without changing anything.
            Double doubleresult = Math.Ceiling(Convert.ToDouble(_RecordCount) / Convert.ToDouble(_PageSize));

            if ((_PageNumber + 1) > Convert.ToInt32(doubleresult)) return;

            _PageNumber++;
            PopulateCompanyListView(FilterTb.Text, _PageNumber);
        }
        #endregion METHOD - NextBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - FirstBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the FirstBtn button click event
        /// </summary>
        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber == 1) return;

            _PageNumber = 1;

            PopulateCompanyListView(FilterTb.Text, _PageNumber);
        }
        #endregion METHOD - FirstBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - LastBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the LastBtn button click event
        /// </summary>
        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same rounding as NextBtn_Click. For 450 records and a page size of 200, the
            // last page is 3, and nothing is reloaded if that page is already shown.
            double recordcount = Convert.ToDouble(_RecordCount);
            double pagesize = Convert.ToDouble(_PageSize);

            var result = recordcount / pagesize;
            var roundup = Math.Ceiling(result);
            if (roundup < result) roundup++;

            if (_PageNumber == Convert.ToInt32(roundup)) return;

            _PageNumber = Convert.ToInt32(roundup);

            PopulateCompanyListView(FilterTb.Text, _PageNumber);
        }
        #endregion METHOD - LastBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - AddCompanyBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the AddCompanyBtn button click event
        /// </summary>
        private void AddCompanyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Repeats the admin check made in the constructor.
            if (!_AdminRights) return;

            if (sender is Button)
            {
                Button button = sender as Button;

                // An empty company is handed to the dialog as the record to fill. The AX
                // dictionary lets the dialog look up customer data.
                DistributorCompanyExt company = new DistributorCompanyExt();

                CompanyDetailsWindow cdw = new CompanyDetailsWindow(_MainWindow, company, AXCustomersDictionary, null);
                cdw.ShowDialog();

                // Data is reloaded only when the dialog reports a save. Cancelling leaves the
                // caches untouched.
                if (cdw.CompanySaved) InitializeSQLData(false, false);
            }
        }
        #endregion METHOD - AddCompanyBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - DeleteCompanyBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the DeleteCompanyBtn button click
        /// </summary>
        private void DeleteCompanyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Deleting requires admin rights as well.
            if (!_AdminRights) return;

            try
            {
                // Deletion needs a selected company that is present in the cache and has an ID.
                // With no selection, CompanyNameTb is empty and nothing happens.
                if (CompanyNameTb != null && CompanyIDTb != null && CompanyNameTb.Text != string.Empty && _DistributorCompanies.ContainsKey(CompanyNameTb.Text) && CompanyIDTb.Text != string.Empty)
                {
                    // refresh data and reload info
                    string chkmessage = $"Delete the company [{CompanyNameTb.Text}] and all associated contacts?";
                    MessageBoxResult result = MessageBox.Show(chkmessage, "Delete Company", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // get all the contacts for this company
                        _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);

                        // Contacts are reloaded fresh, so the delete list reflects the current
                        // data rather than the cache built when the window opened.
                        while (_DistributorContacts == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
                        }

                        // Any contacts of the company are deleted first, then the company row.
                        if (_DistributorContacts.ContainsKey(CompanyNameTb.Text))
                        {
                            // The contacts to delete are those stored under the selected company
                            // name.
                            var delcontacts = _DistributorContacts[CompanyNameTb.Text];

                            // Builds a comma-separated list for the console log. The separator is
                            // skipped after the last contact, found by reference, so three
                            // contacts give "A B, C D, E F".
                            string conList = string.Empty;
                            foreach (var delcontact in delcontacts)
                            {
                                conList += $"{delcontact.Contact_First_Name} {delcontact.Contact_Last_Name}";
                                if (delcontact != delcontacts.Last())
                                    conList += $", ";
                            }

                            Console.WriteLine("Deleteing the following contacts:");
                            Console.WriteLine(conList);

                            // loop through the contacts and delete each one
                            foreach (var delcontact in delcontacts)
                            {
                                // Contacts are deleted one by one by ID. The return value of each
                                // call is not checked before the next one.
                                GALMELIN_Quavivan.DeleteRepContact(PDU.Instance.DistributorContactsTable, delcontact.ID);
                            }
                        }

                        // after deleting the contracts, finally delete the distributor
                        var deldist = GALMELIN_Quavivan.DeleteDistributorCompany(PDU.Instance.DistributorCompaniesTable, CompanyIDTb.Text);

                        // The window closes only when the company deletion reports success. On
                        // false it stays open with the old data shown. Exceptions from any step
                        // are only written to the console below.
                        if (deldist) Close();
                    }
                }

            }
            catch (Exception x)
            {
                // An exception stops the remaining deletes, leaving any contacts and the company
                // that were not yet reached in place.
                Console.WriteLine(x.Message);
            }
        }
        #endregion METHOD - DeleteCompanyBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - CompanyLogo_MouseDown(object sender, MouseButtonEventArgs e)

        /// <summary>
        /// Handler for the CompanyLogo mouse event
        /// </summary>
        private void CompanyLogo_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion METHOD - CompanyLogo_MouseDown(object sender, MouseButtonEventArgs e)

        #region METHOD - RefreshBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the RefreshBtn button click event
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reloads contacts only; the company cache and the list view are untouched. The
            // contact rows for the current selection are then redrawn with the current inactive
            // setting.
            if (PDU.Instance.DebugBeep) Console.Beep(1000, 39);
            _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);

            while (_DistributorContacts == null)
            {
                Utilities.Utilities.ThreadDelay();
                _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
            }
            if (PDU.Instance.DebugBeep) Console.Beep(1000, 39);

            ListContactsForCompany(CompanyNameTb.Text, _ShowInactiveContact);
        }
        #endregion METHOD - RefreshBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - ToggleActiveContactsBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the ToggleActiveContactsBtn button event
        /// </summary>
        private void ToggleActiveContactsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Flips the inactive-contacts flag and redraws from the cache without a reload.
            _ShowInactiveContact = !_ShowInactiveContact;
            ListContactsForCompany(CompanyNameTb.Text, _ShowInactiveContact);
        }
        #endregion METHOD - ToggleActiveContactsBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - AddContactBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the AddContactBtn button click event
        /// </summary>
        private void AddContactBtn_Click(object sender, RoutedEventArgs e)
        {
            // Adding contacts requires admin rights.
            if (!_AdminRights) return;

            if (sender is Button)
            {
                Button button = sender as Button;

                // The new contact is pre-filled from the current selection. The company ID comes
                // from CompanyNameTb.Tag, which DisplayCompanyData sets to the company's ID, so a
                // company must have been selected first.
                DistributorContactExt contact = new DistributorContactExt();
                contact.Company_Name = CompanyNameTb.Text;
                contact.Company_ID = CompanyNameTb.Tag.ToString();
                contact.Territory = TerritoryTb.Text;

                // The dialog opens only for a company that exists in the cache. Contacts are
                // reloaded after it closes whether or not anything was saved.
                if (_DistributorCompanies.ContainsKey(CompanyNameTb.Text.Trim()))
                {
                    DistributorCompanyExt dist = _DistributorCompanies[CompanyNameTb.Text.Trim()];

                    ContactDetailsWindow cdw = new ContactDetailsWindow(_MainWindow, dist, contact, UserContact);
                    cdw.ShowDialog();

                    // get all the contacts for this company
                    _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);

                    while (_DistributorContacts == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
                    }

                    ListContactsForCompany(CompanyNameTb.Text, _ShowInactiveContact);
                }
            }
        }
        #endregion METHOD - AddContactBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - RefreshListing(bool confirm)

        /// <summary>
        /// Method to refresh the listing of companies
        /// </summary>
        /// <param name="confirm">Yes/No</param>
        private void RefreshListing(bool confirm, bool hidebutton)
        {
            // Reloads the data, optionally with prompts, then resets the selection-dependent UI to
            // its initial state.
            InitializeSQLData(confirm, hidebutton);

            // These lines run after ApplyFilter inside InitializeSQLData, so they override the
            // button state hidebutton set there. The filter text itself is not cleared.
            FilterBtn.Visibility = Visibility.Visible;
            RemoveFilterBtn.Visibility = Visibility.Hidden;

            // Clears the details, the contact rows and the selected name. Later calls that depend
            // on CompanyNameTb then find no company and do nothing.
            ClearCompanyInfo();
            ContactsStack.Children.Clear();
            CompanyNameTb.Text = string.Empty;

            ContactOptionsStack.Opacity = 0.5;
            ContactOptionsStack.IsHitTestVisible = false;

            ContactHeaderStack.Opacity = 0.5;
            ContactHeaderStack.IsHitTestVisible = false;

            // Company-specific buttons are disabled until DisplayCompanyData enables them for a
            // new selection.
            CompanyDetailsBtn.Opacity = 0.5;
            CompanyDetailsBtn.IsEnabled = false;

            DeleteCompanyBtn.Opacity = 0.5;
            DeleteCompanyBtn.IsEnabled = false;

            EditTerritoryBtn.Opacity = 0.5;
            EditTerritoryBtn.IsEnabled = false;
        }
        #endregion

        #region METHOD - RefreshListViewBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the RefreshListView button click event
        /// </summary>
        private void RefreshListViewBtn_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes with both prompts and passes true for hidebutton.
            RefreshListing(true, true);
        }
        #endregion METHOD - RefreshListViewBtn_Click(object sender, RoutedEventArgs e)


        #region METHOD - ClearCompanyInfo()

        /// <summary>
        /// Clear the company info
        /// </summary>
        private void ClearCompanyInfo()
        {
            // CompanyNameTb is not in this list. Callers either clear it (RefreshListing) or
            // overwrite it (DisplayCompanyData).
            List<TextBox> listTbs = new List<TextBox>()
            {
                CompanyIDTb, AccountNumTb, AbbrevTb, CompanyPhoneTb, CompanyFaxTb, CompanyTollFreeTb, CompanyWebsiteTb, CompanyEmailTb, TerritoryTb
            };

            foreach (var tb in listTbs)
            {
                tb.Text = string.Empty;
            }

            // With the Tag cleared, CompanyDetailsBtn_Click does nothing until a company is
            // selected again.
            CompanyDetailsBtn.Tag = null;
        }
        #endregion METHOD - ClearCompanyInfo()

        #region METHOD - ListContactsForCompany(string companyname)

        /// <summary>
        /// List the contacts for a company
        /// </summary>
        /// <param name="companyname">The Company Name</param>
        private void ListContactsForCompany(string companyname, bool ShowInactive)
        {
            // The rows are cleared first. A name that is not in the cache, such as an empty one
            // after a refresh, leaves the panel empty.
            ContactsStack.Children.Clear();

            // list the contacts
            if (_DistributorContacts.ContainsKey(companyname))
            {
                int count = 1;
                var contacts = _DistributorContacts[companyname];

                // Sorts by the column chosen in SortColumn_Click; any other value keeps the cached
                // order. ID is compared as text, so "10" sorts before "9".
                switch (_OrderBy)
                {
                    case "ID":
                        {
                            var result = _DistributorContacts[companyname].OrderBy((DistributorContactExt contact) => contact.ID);
                            contacts = result.ToList();
                        }
                        break;
                    case "First Name":
                        {
                            var result = _DistributorContacts[companyname].OrderBy((DistributorContactExt contact) => contact.Contact_First_Name);
                            contacts = result.ToList();
                        }
                        break;
                    case "Last Name":
                        {
                            var result = _DistributorContacts[companyname].OrderBy((DistributorContactExt contact) => contact.Contact_Last_Name);
                            contacts = result.ToList();
                        }
                        break;
                }

                foreach (var entry in contacts)
                {
                    // Inactive contacts ("0") are skipped unless requested. count advances only
                    // for rows that are drawn, so the numbers stay continuous.
                    if (!ShowInactive && entry.Active == "0") continue;

                    CreateContactLineItem(entry, count);
                    count++;
                }
            }
        }
        #endregion METHOD - ListContactsForCompany(string companyname)

        #region METHOD - DisplayCompanyData(object sender)

        /// <summary>
        /// Method to display the company data
        /// </summary>
        /// <param name="sender">The object</param>
        private void DisplayCompanyData(object sender)
        {
            // Called from both the selection handler and ListView_KeyDown. sender must be the
            // ListViewItem whose Tag holds the company name.
            if (sender is ListViewItem)
            {
                ListViewItem item = sender as ListViewItem;
                // Kept for the F7 highlight in CompanyListView_KeyDown.
                _SelectedListViewItem = item;

                if (item.Tag != null)
                {
                    // A selected company enables the contact area and the company buttons that
                    // RefreshListing and the constructor dimmed.
                    ContactOptionsStack.Opacity = 1;
                    ContactOptionsStack.IsHitTestVisible = true;

                    ContactHeaderStack.Opacity = 1;
                    ContactHeaderStack.IsHitTestVisible = true;

                    CompanyDetailsBtn.Opacity = 1;
                    CompanyDetailsBtn.IsEnabled = true;

                    DeleteCompanyBtn.Opacity = 1;
                    DeleteCompanyBtn.IsEnabled = true;

                    if (EditTerritoryBtn.Visibility == Visibility.Visible)
                    {
                        EditTerritoryBtn.Opacity = 1;
                        EditTerritoryBtn.IsEnabled = true;
                    }

                    // Clears the previous company's details and contacts before the new ones are
                    // filled in.
                    ClearCompanyInfo();
                    ContactsStack.Children.Clear();

                    // The name comes from the item Tag. Lookups trim it, so a name with
                    // surrounding spaces still matches a trimmed key.
                    CompanyNameTb.Text = item.Tag as string;
                    if (_DistributorCompanies.ContainsKey(CompanyNameTb.Text.Trim()))
                    {
                        DistributorCompanyExt company = _DistributorCompanies[CompanyNameTb.Text.Trim()];

                        // The company ID is stored on the name box for AddContactBtn_Click.
                        CompanyNameTb.Tag = company.ID;

                        CompanyIDTb.Text = company.ID;
                        AccountNumTb.Text = company.AccountNum;
                        AbbrevTb.Text = company.Company_Name_Abbrev;
                        CompanyPhoneTb.Text = company.Company_Phone;
                        CompanyFaxTb.Text = company.Company_Fax;
                        CompanyTollFreeTb.Text = company.Company_TollFree;
                        CompanyWebsiteTb.Text = company.Company_Website;
                        CompanyEmailTb.Text = company.Company_Email;

                        // For foreign companies ("1"), the territory text comes from the company
                        // record and cannot be edited here. For others it is read from the
                        // DistributorTerritory table by account number, and only admins see the
                        // edit button.
                        if (company.Company_Foreign == "1")
                        {
                            TerritoryTb.Text = company.Company_Territories;
                            EditTerritoryBtn.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            TerritoryTb.Text = GALMELIN_Quavivan.GetDistributorTerritory("DistributorTerritory", company.AccountNum);
                            if (_AdminRights) EditTerritoryBtn.Visibility = Visibility.Visible;
                            else EditTerritoryBtn.Visibility = Visibility.Hidden;
                        }

                        // Contacts are listed by the company record's own Company_Name, which is
                        // the key ListContactsForCompany expects.
                        ListContactsForCompany(company.Company_Name, _ShowInactiveContact);

                        // CompanyDetailsBtn_Click reads the company record back from this Tag.
                        CompanyDetailsBtn.Tag = company; // set the tag for the details
                    }
                }
            }
        }
        #endregion METHOD - DisplayCompanyData(object sender)

        #region METHOD - CreateContactLineItem(DistributorContactExt contact, int count)

        /// <summary>
        /// Method to create contact line item
        /// </summary>
        /// <param name="contact">The contact lineitem</param>
        /// <param name="count">The count</param>
        private void CreateContactLineItem(DistributorContactExt contact, int count)
        {
            // Every text cell in the row is drawn in red when the contact's company is marked
            // inactive in the company cache. Companies that are not in the cache leave the text
            // black.
            Brush companyactive = Brushes.Black;
            if (_DistributorCompanies.ContainsKey(contact.Company_Name) && _DistributorCompanies[contact.Company_Name].Active == "0") companyactive = Brushes.Red;

            VerticalAlignment alignment = VerticalAlignment.Center;

            // The panel carries the contact in its Tag, and DeleteBtn_Click removes the panel by
            // reference.
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3), Tag = contact };

            Brush contactbackground = Brushes.White;
            // Inactive contacts get a grey background, while text colour reflects only the company
            // status.
            if (contact.Active == "0") contactbackground = Converter.GetBrushFromHexString("#FFEBEBEB");

            // Widths are copied from the header elements (NumberColumn, IDColumn and so on) so the
            // cells line up under the headers.
            TextBox numbertb = new TextBox()
            {
                Text = count.ToString(),
                BorderThickness = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                IsReadOnly = true,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Courier New"),
                FontSize = 12,
                Background = contactbackground,
                Foreground = companyactive,
                VerticalContentAlignment = alignment,
                Width = NumberColumn.Width
            };
            panel.Children.Add(numbertb);

            TextBox idtb = new TextBox()
            {
                Text = contact.ID,
                BorderThickness = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                IsReadOnly = true,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Courier New"),
                FontSize = 12,
                Background = contactbackground,
                Foreground = companyactive,
                VerticalContentAlignment = alignment,
                Width = IDColumn.Width
            };
            panel.Children.Add(idtb);

            TextBox firsttb = new TextBox()
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                IsReadOnly = true,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Courier New"),
                FontSize = 12,
                Background = contactbackground,
                Foreground = companyactive,
                Text = contact.Contact_First_Name,
                VerticalContentAlignment = alignment,
                Width = FirstNameColumn.Width
            };
            panel.Children.Add(firsttb);

            TextBox lasttb = new TextBox()
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                IsReadOnly = true,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Courier New"),
                FontSize = 12,
                Background = contactbackground,
                Foreground = companyactive,
                Text = contact.Contact_Last_Name,
                VerticalContentAlignment = alignment,
                Width = LastNameColumn.Width
            };
            panel.Children.Add(lasttb);

            TextBox emailtb = new TextBox()
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                IsReadOnly = true,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Courier New"),
                FontSize = 12,
                Background = contactbackground,
                Foreground = companyactive,
                Text = contact.Contact_Email,
                VerticalContentAlignment = alignment,
                Width = EmailColumn.Width
            };
            panel.Children.Add(emailtb);

            TextBox phonetb = new TextBox()
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                IsReadOnly = true,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Courier New"),
                FontSize = 12,
                Background = contactbackground,
                Foreground = companyactive,
                Text = contact.Contact_Phone,
                VerticalContentAlignment = alignment,
                Width = PhoneColumn.Width
            };
            panel.Children.Add(phonetb);

            CheckBox salesone = new CheckBox()
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(7, 0, 0, 0),
                VerticalContentAlignment = alignment,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Width = 20,
                Height = 20,
                IsChecked = false,
                Tag = contact
            };

            // The initial check state is set before the Checked and Unchecked handlers are
            // attached. Filling the row therefore does not trigger a database write.
            if (contact.Sales == true) salesone.IsChecked = true; else salesone.IsChecked = false;

            // The check box is editable for the developer user, for the permission value 1, or
            // when the fetched user contact is an admin. The header colour is set on every row
            // with the same result, because the condition does not depend on the contact.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser || PDU.Instance.Permissions.ManageDistributorData == 1 || UserContact?.Admin == true)
            {
                salesone.Checked += new RoutedEventHandler(SalesPerChkBox_Checked);
                salesone.Unchecked += new RoutedEventHandler(SalesPerChkBox_Unchecked);
                SalesPerColumn.Foreground = Converter.GetBrushFromHexString("#FF0080C0");
                salesone.Foreground = Converter.GetBrushFromHexString("#FF0080C0");
                salesone.IsHitTestVisible = true;
                salesone.IsEnabled = true;
            }
            else
            {
                SalesPerColumn.Foreground = Brushes.Gray;
                salesone.Foreground = Brushes.Gray;
                salesone.IsHitTestVisible = false;
                salesone.IsEnabled = false;
            }

            panel.Children.Add(salesone);

            CheckBox adminchk = new CheckBox()
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(5, 0, 0, 0),
                VerticalContentAlignment = alignment,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Width = 20,
                Height = 20,
                IsChecked = false,
                Tag = contact
            };

            // As with Sales, the state is set before the handlers are attached.
            if (contact.Admin == true) adminchk.IsChecked = true; else adminchk.IsChecked = false;

            // Uses the same rule as the Sales box, except that the user name is taken from
            // _MainWindow.UserInformation.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser || PDU.Instance.Permissions.ManageDistributorData == 1 || UserContact?.Admin == true)
            {
                adminchk.Checked += new RoutedEventHandler(AdminChkBox_Checked);
                adminchk.Unchecked += new RoutedEventHandler(AdminChkBox_Unchecked);
                AdminColumn.Foreground = Converter.GetBrushFromHexString("#FF0080C0");
                adminchk.Foreground = Converter.GetBrushFromHexString("#FF0080C0");
                adminchk.IsHitTestVisible = true;
                adminchk.IsEnabled = true;
            }
            else
            {
                AdminColumn.Foreground = Brushes.Gray;
                adminchk.Foreground = Brushes.Gray;
                adminchk.IsHitTestVisible = false;
                adminchk.IsEnabled = false;
            }

            panel.Children.Add(adminchk);

            // The details button carries the contact, and DetailsBtn_Click opens it in
            // ContactDetailsWindow.
            Button details = new Button()
            {
                Content = "\xE2AF", // search-copy.svg
                IsEnabled = true,
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Background = Brushes.WhiteSmoke,
                BorderThickness = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 20,
                Height = 22,
                Tag = contact
            };
            details.Click += new RoutedEventHandler(DetailsBtn_Click);
            details.FontWeight = FontWeights.Bold;
            details.Foreground = Converter.GetBrushFromHexString("#FF0080C0");
            panel.Children.Add(details);

            // Delete buttons are added only for the developer user. The Tag holds [panel, contact]
            // in that order, which DeleteBtn_Click relies on.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
            {
                Button deletebtn = new Button()
                {
                    Content = "\xE106", // x.svg
                    IsEnabled = true,
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(5, 0, 5, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = new List<object> { panel, contact }
                };
                deletebtn.Click += new RoutedEventHandler(DeleteBtn_Click);
                deletebtn.FontWeight = FontWeights.Bold;
                deletebtn.Foreground = Converter.GetBrushFromHexString("#FF0080C0");
                panel.Children.Add(deletebtn);
            }

            // Rows are appended in the order ListContactsForCompany passes them.
            ContactsStack.Children.Add(panel);
        }
        #endregion METHOD - CreateContactLineItem(DistributorContactExt contact, int count)

        #region METHOD - AdminChkBox_Unchecked(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the AdminChkBox unchecked event
        /// </summary>
        private void AdminChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking clears Admin only when an extension row exists and its first entry shows
            // Admin true. It then writes "0" by Contact_ID and patches the cached contact with the
            // matching ContactID. With no extension row, nothing is written.
            if (sender is CheckBox && (sender as CheckBox).Tag is DistributorContactExt)
            {
                var cb = sender as CheckBox;
                var tablename = $"DistributorContacts.Ext";
                var contact = cb.Tag as DistributorContactExt;
                // ContactID is parsed from the text ID so it can be compared in the cache loop. A
                // non-numeric ID throws a FormatException here.
                contact.ContactID = Convert.ToInt32(contact.ID);
                var contactExts = GALMELIN_Quavivan.GetContactExtByContactID(tablename, contact.ID);
                if (contactExts.Count > 0)
                {
                    if (contactExts.First().Value.Admin == true)
                    {
                        contact.Admin = false;
                        GALMELIN_Quavivan.UpdateTableField(tablename, "Admin", "0", "Contact_ID", contact.ID.ToString());
                        cb.Tag = contact;

                        if (DistributorContacts.ContainsKey(contact.Company_Name))
                        {
                            // c caches the list length. The loop stops at the first contact whose
                            // ContactID matches.
                            for (int c = DistributorContacts[contact.Company_Name].Count, i = 0; i < c; i++)
                            {
                                if (DistributorContacts[contact.Company_Name][i].ContactID == contact.ContactID)
                                {
                                    DistributorContacts[contact.Company_Name][i].Admin = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion METHOD - AdminChkBox_Unchecked(object sender, RoutedEventArgs e)

        #region METHOD - AdminChkBox_Checked(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the AdminChkBox checked event
        /// </summary>
        private void AdminChkBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checking sets Admin when the existing extension row shows false. When there is no
            // row, one is created with Admin true through CreateContactExt, and in that branch the
            // cache is not patched.
            if (sender is CheckBox && (sender as CheckBox).Tag is DistributorContactExt)
            {
                var cb = sender as CheckBox;
                var tablename = $"DistributorContacts.Ext";
                var contact = cb.Tag as DistributorContactExt;
                contact.ContactID = Convert.ToInt32(contact.ID);
                var contactExts = GALMELIN_Quavivan.GetContactExtByContactID(tablename, contact.ID);
                if (contactExts.Count > 0)
                {
                    if (contactExts.First().Value.Admin == false)
                    {
                        contact.Admin = true;
                        GALMELIN_Quavivan.UpdateTableField(tablename, "Admin", "1", "Contact_ID", contact.ID.ToString());
                        cb.Tag = contact;

                        if (DistributorContacts.ContainsKey(contact.Company_Name))
                        {
                            for (int c = DistributorContacts[contact.Company_Name].Count, i = 0; i < c; i++)
                            {
                                if (DistributorContacts[contact.Company_Name][i].ContactID == contact.ContactID)
                                {
                                    DistributorContacts[contact.Company_Name][i].Admin = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    contact.Admin = true;
                    GALMELIN_Quavivan.CreateContactExt(contact);
                }
            }
        }


        #endregion METHOD - AdminChkBox_Checked(object sender, RoutedEventArgs e)

        #region METHOD - SalesPerChkBox_Unchecked(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the SalesPerChkBox unchecked event
        /// </summary>
        private void SalesPerChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // This mirrors AdminChkBox_Unchecked for the Sales column: it writes "0" only when an
            // extension row exists and shows Sales true.
            if (sender is CheckBox && (sender as CheckBox).Tag is DistributorContactExt)
            {
                var cb = sender as CheckBox;
                var tablename = $"DistributorContacts.Ext";
                var contact = cb.Tag as DistributorContactExt;
                contact.ContactID = Convert.ToInt32(contact.ID);
                var contactExts = GALMELIN_Quavivan.GetContactExtByContactID(tablename, contact.ID);
                if (contactExts.Count > 0)
                {
                    if (contactExts.First().Value.Sales == true)
                    {
                        contact.Sales = false;
                        GALMELIN_Quavivan.UpdateTableField(tablename, "Sales", "0", "Contact_ID", contact.ID.ToString());
                        cb.Tag = contact;

                        if (DistributorContacts.ContainsKey(contact.Company_Name))
                        {
                            for (int c = DistributorContacts[contact.Company_Name].Count, i = 0; i < c; i++)
                            {
                                if (DistributorContacts[contact.Company_Name][i].ContactID == contact.ContactID)
                                {
                                    DistributorContacts[contact.Company_Name][i].Sales = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion METHOD - SalesPerChkBox_Unchecked(object sender, RoutedEventArgs e)

        #region METHOD - SalesPerChkBox_Checked(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the SalesPerChkBox checked event
        /// </summary>
        private void SalesPerChkBox_Checked(object sender, RoutedEventArgs e)
        {
            // This mirrors AdminChkBox_Checked for Sales: it updates an existing row that shows
            // false, or creates a row with Sales true when none exists.
            if (sender is CheckBox && (sender as CheckBox).Tag is DistributorContactExt)
            {
                var cb = sender as CheckBox;
                var tablename = $"DistributorContacts.Ext";
                var contact = cb.Tag as DistributorContactExt;
                contact.ContactID = Convert.ToInt32(contact.ID);
                var contactExts = GALMELIN_Quavivan.GetContactExtByContactID(tablename, contact.ID);
                if (contactExts.Count > 0)
                {
                    if (contactExts.First().Value.Sales == false)
                    {
                        contact.Sales = true;
                        GALMELIN_Quavivan.UpdateTableField(tablename, "Sales", "1", "Contact_ID", contact.ID.ToString());
                        cb.Tag = contact;

                        if (DistributorContacts.ContainsKey(contact.Company_Name))
                        {
                            for (int c = DistributorContacts[contact.Company_Name].Count, i = 0; i < c; i++)
                            {
                                if (DistributorContacts[contact.Company_Name][i].ContactID == contact.ContactID)
                                {
                                    DistributorContacts[contact.Company_Name][i].Sales = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    contact.Sales = true;
                    GALMELIN_Quavivan.CreateContactExt(contact);
                }
            }
        }
        #endregion METHOD - SalesPerChkBox_Checked(object sender, RoutedEventArgs e)

        #region METHOD - DeleteBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the DeleteBtn actions
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Expects the Tag built in CreateContactLineItem, a list of the row panel followed by
            // the contact. The casts fail if that order changes.
            if (sender is Button)
            {

                Button button = (Button)sender;

                if (button.Tag != null && button.Tag is List<object>)
                {
                    var objs = (List<object>)button.Tag;
                    var sp = (StackPanel)objs[0];

                    var contact = (DistributorContactExt)objs[1];
                    var contactname = $"{contact.Contact_First_Name} {contact.Contact_Last_Name}";

                    // refresh data and reload info
                    string chkmessage = $"Delete the contact [{contactname}]?";
                    MessageBoxResult result = MessageBox.Show(chkmessage, "Delete Contact", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // The row is removed only when the delete reports success. The cached
                        // _DistributorContacts is refreshed by the reload paths such as
                        // RefreshBtn_Click, not here.
                        var contactdeleted = GALMELIN_Quavivan.DeleteRepContact(PDU.Instance.DistributorContactsTable, contact.ID);
                        if (contactdeleted)
                            ContactsStack.Children.Remove(sp);
                    }
                }
            }
        }
        #endregion METHOD - DeleteBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - Company ListView item events

        #region METHOD - ListView_KeyDown(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the ListView item key down event
        /// </summary>
        private void ListView_KeyDown(object sender, RoutedEventArgs e)
        {
            // Forwards the item to DisplayCompanyData, so keyboard selection shows the same
            // details as a click.
            DisplayCompanyData(sender);
        }
        #endregion METHOD - ListView_KeyDown(object sender, RoutedEventArgs e)

        #region METHOD - ListViewItem_Selected(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the ListViewItem selected event
        /// </summary>
        private void ListViewItem_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                // Takes the "[abbrev] name" text of the row's second child as the F7 tag key, then
                // shows the company. A row without that layout throws inside the try, and the
                // empty catch ignores the error.
                if (sender is ListViewItem && sender is ListViewItem)
                {
                    ListViewItem item = sender as ListViewItem;
                    item.BringIntoView();
                    _TaggedItem = $"{((item.Content as StackPanel).Children[1] as TextBox).Text}";
                    _SelectedListViewItem = item;

                    ListView_KeyDown(item, e);

                    e.Handled = true;
                }
            }
            catch
            {
            }
        }
        #endregion METHOD - ListViewItem_Selected(object sender, RoutedEventArgs e)

        #region METHOD - ListViewItem_MouseEnter(object sender, MouseEventArgs e)

        /// <summary>
        /// Handler for the mouse enter event
        /// </summary>
        private void ListViewItem_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is ListViewItem && sender is ListViewItem)
                {
                    ListViewItem item = sender as ListViewItem;
                    item.BringIntoView();
                    // Hovering scrolls the item into view and shows its company name. An item
                    // without a Tag throws here, and the error is ignored.
                    SelectedItemTb.Text = item.Tag.ToString();

                    e.Handled = true;
                }
            }
            catch
            {
            }
        }
        #endregion METHOD - ListViewItem_MouseEnter(object sender, MouseEventArgs e)

        #region METHOD - ListViewItem_MouseLeave(object sender, MouseEventArgs e)

        /// <summary>
        /// Handler for the mouse leave event
        /// </summary>
        private void ListViewItem_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is ListViewItem && sender is ListViewItem)
                {
                    // Leaving an item clears the hover text.
                    SelectedItemTb.Text = string.Empty;

                    e.Handled = true;
                }
            }
            catch
            {
            }
        }
        #endregion METHOD - ListViewItem_MouseLeave(object sender, MouseEventArgs e)

        #endregion METHOD - Company ListView item events

        #region METHOD - ToggleInactiveBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the ToggleInactiveBtn button click event
        /// </summary>
        private void ToggleInactiveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Flips the inactive-company flag, then reloads both caches so the company list
            // matches the new flag. The page number is kept, and the filter buttons are left as
            // they are.
            _ShowInactive = !_ShowInactive;

            _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);

            while (_DistributorContacts == null)
            {
                Utilities.Utilities.ThreadDelay();
                _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
            }

            _DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, _ShowInactive, _ShowDomestic);

            ApplyFilter(false);
        }
        #endregion METHOD - ToggleInactiveBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - ShowDomesticBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the ShowDomesticBtn button click event
        /// </summary>
        private void ShowDomesticBtn_Click(object sender, RoutedEventArgs e)
        {
            // Works like ToggleInactiveBtn_Click for the domestic flag.
            _ShowDomestic = !_ShowDomestic;

            _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);

            while (_DistributorContacts == null)
            {
                Utilities.Utilities.ThreadDelay();
                _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
            }

            _DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, _ShowInactive, _ShowDomestic);

            ApplyFilter(false);
        }
        #endregion METHOD - ShowDomesticBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - ExportDistListBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the ExportDistListBtn button click event
        /// </summary>
        private void ExportDistListBtn_Click(object sender, RoutedEventArgs e)
        {
            // The header gains an AX Company Name column only when ReadCustSyncs is true. The same
            // rule applies to every data row below.
            string disthold = $"Active Distributors:\n\nCompany Name\tAbbrev\tAccount#\tWebsite\tEmail\tTerritory\n";
            if (ReadCustSyncs) disthold = $"Active Distributors:\n\nCompany Name\tAX Company Name\tAbbrev\tAccount#\tWebsite\tEmail\tTerritory\n";

            foreach (var dist in _DistributorCompanies)
            {
                string axname = string.Empty;
                // The AX name is "---" when the account number is "---" or missing from the AX
                // dictionary. For example, account "1234" with no AX entry gives "---".
                if (ReadCustSyncs) axname = dist.Value.AccountNum != "---" ? AXCustomersDictionary.ContainsKey(dist.Value.AccountNum) ? AXCustomersDictionary[dist.Value.AccountNum].Name : "---" : "---";


                // Inactive companies are left out of the first section, and they are listed
                // separately below.
                if (dist.Value.Active == "0") continue;

                // One territory query is made per active company, so the export time grows with
                // the company count.
                string territory = GALMELIN_Quavivan.GetDistributorTerritory("DistributorTerritory", dist.Value.AccountNum);
                if (ReadCustSyncs) disthold += $"{dist.Value.Company_Name}\t{axname}\t{dist.Value.Company_Name_Abbrev}\t{dist.Value.AccountNum}\t{dist.Value.Company_Website}\t{dist.Value.Company_Email}\t{territory}\n";
                else disthold += $"{dist.Value.Company_Name}\t{dist.Value.Company_Name_Abbrev}\t{dist.Value.AccountNum}\t{dist.Value.Company_Website}\t{dist.Value.Company_Email}\t{territory}\n";
            }

            // get all the contacts for this company
            _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);

            // Contacts are reloaded with the usual retry. The companies are then reloaded with
            // inactive rows included, so the second section can list them whatever the current
            // toggle.
            while (_DistributorContacts == null)
            {
                Utilities.Utilities.ThreadDelay();
                _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
            }

            // get all the contacts for this company
            _DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true, _ShowDomestic);

            // The second section uses the same column layout as the first.
            if (ReadCustSyncs) disthold += $"\n\nIn-Active Distributors:\n\nCompany Name\tAX Company Name\tAbbrev\tAccount#\tWebsite\tEmail\tTerritory\n";
            else disthold += $"\n\nIn-Active Distributors:\n\nCompany Name\tAbbrev\tAccount#\tWebsite\tEmail\tTerritory\n";

            foreach (var dist in _DistributorCompanies)
            {
                // Active companies are left out of the second section.
                if (dist.Value.Active == "1") continue;

                // Computed whatever ReadCustSyncs holds, but written only when it is true.
                string axname = dist.Value.AccountNum != "---" ? AXCustomersDictionary.ContainsKey(dist.Value.AccountNum) ? AXCustomersDictionary[dist.Value.AccountNum].Name : "---" : "---";

                string territory = GALMELIN_Quavivan.GetDistributorTerritory("DistributorTerritory", dist.Value.AccountNum);
                if (ReadCustSyncs) disthold += $"{dist.Value.Company_Name}\t{axname}\t{dist.Value.Company_Name_Abbrev}\t{dist.Value.AccountNum}\t{dist.Value.Company_Website}\t{dist.Value.Company_Email}\t{territory}\n";
                else disthold += $"{dist.Value.Company_Name}\t{dist.Value.Company_Name_Abbrev}\t{dist.Value.AccountNum}\t{dist.Value.Company_Website}\t{dist.Value.Company_Email}\t{territory}\n";
            }

            // put it in the clipboard
            Clipboard.SetData(DataFormats.Text, disthold);
            // After copying, both caches are reloaded with the window's own flags, so the company
            // cache again matches the list view and the toggle buttons.
            if (PDU.Instance.DebugBeep) Console.Beep();

            _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);

            while (_DistributorContacts == null)
            {
                Utilities.Utilities.ThreadDelay();
                _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
            }

            _DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, _ShowInactive, _ShowDomestic);
        }
        #endregion METHOD - ExportDistListBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - SortColumn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the sort column button click events
        /// </summary>
        private void SortColumn_Click(object sender, RoutedEventArgs e)
        {
            // The button Tag names the sort column. An unknown Tag keeps the current order. The
            // contacts are redrawn even when sender is not a button.
            if (sender is Button)
            {
                Button button = (Button)sender;

                switch (button.Tag.ToString())
                {
                    case "ID":
                        _OrderBy = "ID";
                        break;
                    case "First Name":
                        _OrderBy = "First Name";
                        break;
                    case "Last Name":
                        _OrderBy = "Last Name";
                        break;
                }
            }

            ListContactsForCompany(CompanyNameTb.Text, _ShowInactiveContact);
        }
        #endregion METHOD - SortColumn_Click(object sender, RoutedEventArgs e)

        #region METHOD - ContactSearchBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the Contact Search button click event
        /// </summary>
        private void ContactSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // The search window receives this window and runs modally.
            ContactSearchWindow csw = new ContactSearchWindow(_MainWindow, this);
            csw.ShowDialog();
        }
        #endregion METHOD - ContactSearchBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - EditTerritoryBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the EditTerritoryBtn button click event
        /// </summary>
        private void EditTerritoryBtn_Click(object sender, RoutedEventArgs e)
        {
            // An abbreviation is required, and "---" counts as none. After the editor closes, all
            // data is reloaded and the territory text is read again by account number, so the
            // details panel stays on the same company.
            if (AbbrevTb.Text != string.Empty && AbbrevTb.Text != "---")
            {
                EditTerritoriesWindow ctw = new EditTerritoriesWindow(_MainWindow, AbbrevTb.Text);
                ctw.ShowDialog();

                // update territory GUI
                InitializeSQLData(false, false);

                // update territory list
                TerritoryTb.Text = GALMELIN_Quavivan.GetDistributorTerritory("DistributorTerritory", AccountNumTb.Text);
            }
        }
        #endregion METHOD - EditTerritoryBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - CompanyDetailsBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the CompanyDetailsBtn button click event
        /// </summary>
        private void CompanyDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            // The company comes from the Tag set in DisplayCompanyData. ClearCompanyInfo sets it
            // to null, so nothing opens without a selection.
            if (sender is Button)
            {
                Button button = sender as Button;

                if (button.Tag != null && button.Tag is DistributorCompanyExt)
                {
                    DistributorCompanyExt dist = button.Tag as DistributorCompanyExt;

                    CompanyDetailsWindow cdw = new CompanyDetailsWindow(_MainWindow, dist, AXCustomersDictionary, null);
                    cdw.ShowDialog();

                    // After a save, RefreshListing reloads the data and clears the selection.
                    if (cdw.CompanySaved)
                    {
                        RefreshListing(false, false);
                    }
                }
            }
        }
        #endregion METHOD - CompanyDetailsBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - DetailsBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the DetailsBtn button click
        /// </summary>
        private void DetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            // The company passed to the dialog is the current selection from CompanyNameTb, not
            // one looked up from the contact. Contacts are reloaded after the dialog closes,
            // whether or not anything changed.
            if (sender is Button)
            {
                Button button = sender as Button;

                if (button.Tag != null && button.Tag is DistributorContactExt)
                {
                    DistributorContactExt contact = button.Tag as DistributorContactExt;

                    if (_DistributorCompanies.ContainsKey(CompanyNameTb.Text.Trim()))
                    {
                        DistributorCompanyExt dist = _DistributorCompanies[CompanyNameTb.Text.Trim()];

                        ContactDetailsWindow cdw = new ContactDetailsWindow(_MainWindow, dist, contact, UserContact);
                        cdw.ShowDialog();

                        // get all the contacts for this company
                        _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);

                        while (_DistributorContacts == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
                        }

                        ListContactsForCompany(CompanyNameTb.Text, _ShowInactiveContact);
                    }
                }
            }
        }
        #endregion METHOD - DetailsBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - ExportContactsListBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the ExportContactsListBtn button click event
        /// </summary>
        private void ExportContactsListBtn_Click(object sender, RoutedEventArgs e)
        {
            ExportContactsList();
        }

        /// <summary>
        /// Method to export contact list to clipboard
        /// </summary>
        private void ExportContactsList()
        {
            // Exports the selected company's contacts, including inactive ones, sorted by last
            // name. They are fetched directly with the usual retry, not taken from the cache.
            var selectedcompanyname = CompanyNameTb.Text.Trim();

            if (_DistributorCompanies.ContainsKey(selectedcompanyname))
            {
                // get the contacts for the selected distributor
                List<DistributorContactExt> contacts = GALMELIN_Quavivan.GetDistributorContactsForCompany(PDU.Instance.DistributorContactsTable, selectedcompanyname);

                while (contacts == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    contacts = GALMELIN_Quavivan.GetDistributorContactsForCompany(PDU.Instance.DistributorContactsTable, selectedcompanyname);
                }

                var sorted = contacts.OrderBy(contact => contact.Contact_Last_Name);

                string contactinformation = $"{selectedcompanyname} Contact Information:\nID\tContact_First_Name\tContact_Last_Name\tContact_Position\tContact_Email\tContact_Phone\tContact_Cell\n";

                int count = 0;
                foreach (DistributorContactExt contact in sorted)
                {
                    count++;
                    contactinformation += $"{contact.ID}\t{contact.Contact_First_Name}\t{contact.Contact_Last_Name}\t{contact.Contact_Position}\t{contact.Contact_Email}\t{contact.Contact_Phone}\t{contact.Contact_Cell}\n";
                }

                // put it in the clipboard
                Clipboard.SetData(DataFormats.Text, contactinformation);

                // The spoken confirmation is given only after the clipboard was set. A company
                // that is not in the cache exports nothing and says nothing.
                Utilities.Speech.Say("Contacts Exported to clipboard", 2);
            }
        }

        #endregion METHOD - ExportContactsListBtn_Click(object sender, RoutedEventArgs e)

        #region METHOD - ExportAllDistAndContactsBtn_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handler for the ExportAllDistAndContactsBtn button click event
        /// </summary>
        private void ExportAllDistAndContactsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Walks the items currently in the list view, so only the visible page or filter
            // result is exported, not every company.
            string export = string.Empty;

            foreach (var lvi in CompanyListView.Items)
            {
                if (lvi is ListViewItem && (lvi as ListViewItem).Tag != null)
                {
                    var companyname = (lvi as ListViewItem).Tag.ToString().Trim();

                    if (_DistributorCompanies.ContainsKey(companyname))
                    {
                        // get the contacts for the selected distributor
                        var contacts = GALMELIN_Quavivan.GetDistributorContactsForCompany(PDU.Instance.DistributorContactsTable, companyname);

                        while (contacts == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            contacts = GALMELIN_Quavivan.GetDistributorContactsForCompany(PDU.Instance.DistributorContactsTable, companyname);
                        }

                        // Only active contacts ("1") are included, sorted by last name.
                        var sorted = contacts.Where(contact => contact.Active == "1").OrderBy(contact => contact.Contact_Last_Name);

                        export += $"{companyname}\n";
                        export += $"ID\tContact_First_Name\tContact_Last_Name\tContact_Position\tContact_Email\tContact_Phone\tContact_Cell\n";

                        var count = 0;
                        foreach (var contact in sorted)
                        {
                            count++;
                            export += $"{contact.ID}\t{contact.Contact_First_Name}\t{contact.Contact_Last_Name}\t{contact.Contact_Position}\t{contact.Contact_Email}\t{contact.Contact_Phone}\t{contact.Contact_Cell}\n";
                            // A blank line follows the last contact. A company with no active
                            // contacts gets its name and header but no blank line, so the next
                            // company follows directly.
                            if (count == sorted.Count()) export += $"\n";
                        }
                    }
                }
            }

            // The clipboard is left unchanged when no listed company matched the cache.
            if (export != string.Empty)
            {
                // put it in the clipboard
                Clipboard.SetData(DataFormats.Text, export);

                Utilities.Speech.Say("Distributors and Contacts Exported to clipboard", 2);
            }
        }
        #endregion METHOD - ExportAllDistAndContactsBtn_Click(object sender, RoutedEventArgs e)
    }
}
