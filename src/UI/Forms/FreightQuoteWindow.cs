/*
 * Shows, filters and fills in freight quotes for distributor purchases. It runs in one of two
 * modes, chosen by the constructor. In general mode it shows a searchable list of quotes. In load
 * mode it fills the form from a single purchase and hides the search areas. Both modes first fill
 * the main window's shared caches of distributor companies, contacts and parts if they are empty,
 * then fill the carrier, distributor-filter and company-name combos, and then clear the form. Each
 * database load uses the same pattern: call the loader once, show the wait border, then dispatch a
 * ContextIdle callback that retries with a delay while the result is null and hides the border
 * afterwards. Change handlers are attached only once content has rendered, so the filling done
 * during construction does not trigger them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using Microsoft.Win32;

using SQLTables;
using MySql.Data.MySqlClient;

using StringHelper;
using GraphicsHelper;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System.Data;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for FreightQuoteWindow.xaml
    /// </summary>
    public partial class FreightQuoteWindow : Window
    {
        #region Property Variables

        /// <summary>
        /// The distributor the form is working for. General mode takes it from the user's company
        /// abbreviation and load mode from the purchase's abbreviation. GetDistributorContact
        /// replaces it when asked to re-read the user's company.
        /// </summary>
        DistributorCompanyExt _Distributor = null;
        /// <summary>
        /// Holds the result of the last GetDistributorContact call. It is reset to null at the
        /// start of each call, so a failed lookup never leaves an earlier contact in place.
        /// </summary>
        DistributorContactExt _DistributorContact = null;

        /// <summary>
        /// The owner window, which holds the user information, permissions and the shared
        /// distributor, contact, parts and design-tab caches that every method here reads.
        /// </summary>
        MainWindow _MainWindow = null;

        /// <summary>
        /// Set by PopulateShippingCoCb when the carrier list comes back null. Nothing shown here
        /// clears it, so an old message survives a later successful load.
        /// </summary>
        public string ErrorMessage { get; set; }

        public Dictionary<string, List<string>> KCDStructureIndex
        {
            get
            {
                return _KCDStructureIndex;
            }
            set
            {
                _KCDStructureIndex = value;
            }
        }

        public double LoadTime
        {
            get
            {
                return _LoadTime;
            }
            set
            {
                _LoadTime = value;
            }
        }

        #endregion

        #region Instance Variables

        List<PartsTableExt> _ListedPartsList = new List<PartsTableExt>();

        /// <summary>
        /// The text boxes that make up the quote form. Each constructor rebuilds the list; the
        /// load-mode list leaves out PurchaseIDTb.
        /// </summary>
        List<TextBox> _FQTextBoxes = new List<TextBox>();

        Dictionary<string, FreightQuoteRecordExt> _ReportLinetems = new Dictionary<string, FreightQuoteRecordExt>() { };

        DateTime _FromDate, _ToDate;

        Dictionary<string, PartsTableExt> _UpdatedPartsTable = new Dictionary<string, PartsTableExt>();

        Brush ltgray = Converter.GetBrushFromHexString("#FFEBEBEB");   // LightGray brush

        string FQTableName = "FreightQuotes";
        string _LineItemFont = "Calibri";

        int _PageNumber = 1;                // The page number of the search results being displayed on the screen
        int _PageSize = 200;                // This is the max number of database records being retrieved at once
        int _RecordCount = 0;               // The number of recrods returned by an unrestricted search

        string _SelectedCompany = String.Empty;

        XElement _ClientLetter = null;
        XElement _Underlay = null;
        XElement _Custom3DViews = null;
        XElement _GeneralOutput = null;

        int     _KCDCount = 0;

        string _ActiveSort = "None";        // Identifier for the database Field to sort rows by
        string _SortDirection = "Descending";          // Determines whether to sort by an ascending or descending order

        Dictionary<string, Component2D> ComponentsDictionary = new Dictionary<string, Component2D>();

        PurchasesExt _Purchase = null;

        #endregion

        #region KCD Instance Variables

        Dictionary<string, List<string>> _KCDStructureIndex = new Dictionary<string, List<string>>();


        XDocument _xKCD = null;
       
        Dictionary<string, DesignTabInformation> _DesignTabDictionary = new Dictionary<string, DesignTabInformation>();
        #endregion

        DistributorCompanyExt Distributor = new DistributorCompanyExt();

        double _LoadTime = 0;

        #region Constructors

        /// <summary>
        /// General mode: the full search list is shown, and the admin and distributor-selection
        /// stacks stay visible only to "QUAVIVAN" class users; the admin stack also needs the
        /// ManageFreight permission.
        /// </summary>
        public FreightQuoteWindow(MainWindow mw)
        {
            InitializeComponent();
            this._MainWindow = mw;

            // The distributor cache must be filled before GetDistributorFromAbbrev and the combo
            // fillers below read it.
            if (this._MainWindow.DistributorCompanies.Count == 0)
                this._MainWindow.LoadDistributorData();

            // The test and refresh-companies buttons stay visible only when the user name equals
            // the configured developer user.
            if (_MainWindow.UserInformation.User_Name != PDU.Instance.DevUser)
            {
                TestBtn.Visibility = Visibility.Collapsed;
                RefreshCompaniesBtn.Visibility = Visibility.Collapsed;
            }

            if (_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
            {
                QuavivanAdminStack.Visibility = Visibility.Collapsed;
                DistSelectionStack.Visibility = Visibility.Collapsed;   
            }


            // This check is separate from the user-class check. A privileged-class user without
            // ManageFreight still sees the distributor selection stack but loses the admin stack.
            if(_MainWindow.UserPermissions.ManageFreight == 0)
            {
                QuavivanAdminStack.Visibility = Visibility.Collapsed;   
            }

            // The quote date defaults to the database server's time rather than the local clock.
            // It is shown in the current culture's short date format.
            DateTime time = GALMELIN_Operations.GetSQLServerTime();
            FQDateTb.Text = time.ToShortDateString();
            _FQTextBoxes = new List<TextBox>(){CompanyAbbrevTb, AccountNumTb, StateTerritoryTb, FRNumberTb, FQNumberTb,
                                   ProjectNameTb, FQDateTb, OrderAmountTb, FQAmountTb, FinalFreightTb, NotesTb, FQNotesTb, PurchaseIDTb,
                                   LocationNameTb, AddressLine1Tb, AddressLine2Tb, CityTb, ZipTb, CountryTb, ShipContactNameTb, ShipContactPhoneTb};


            // Parts are loaded only when the shared cache is empty. Dispatcher.Invoke returns only
            // after its callback has run, so construction waits here until the retry loop gets a
            // non-null dictionary.
            if (_MainWindow.PartsDictionary.Count == 0)
            {
                _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                // NOTE: Putting this in the event sequence means it will load before the windows is visible
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(15);
                this.Dispatcher.Invoke(new Action(delegate { while (this._MainWindow.PartsDictionary == null)  {Utilities.Utilities.ThreadDelay(); _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);}
                    WaitBorder.Visibility = Visibility.Collapsed;}), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }

            // Carriers load first so the shipping combo is filled before ClearFreightQuote runs at
            // the end.
            PopulateShippingCoCb();
            this._Distributor = this._MainWindow.GetDistributorFromAbbrev(this._MainWindow.UserInformation.Company_Abbrev);
            // Non-QUAVIVAN users are tied to their own company; QUAVIVAN users keep an empty
            // selection and can pick any distributor.
            if(this._MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
                this._SelectedCompany = this._Distributor.Company_Name;

            // Because PositionOverride is true, the filter starts on "All" even when the user's
            // company appears in the list. The search then loads results page 1.
            PopulateCbDistributors(false, this._Distributor, true);
            PopulateFreightQuoteDatabase(1);

            if(this._MainWindow.DistributorCompanies.Count == 0) 
              this._MainWindow.LoadDistributorData();

            // Pre-selects the user's own company in the company-name combo by matching
            // abbreviations.
            PopulateCompanyNameCb(_MainWindow.UserInformation.Company_Abbrev);
            ClearFreightQuote(true);

        }

        /// <summary>
        /// Load mode builds a freight-quote request for one purchase. It hides the admin,
        /// distributor, search, navigation and list areas, fills the form from the purchase, its
        /// details and its parts, and finally recomputes the order amount.
        /// </summary>
        public FreightQuoteWindow(MainWindow mw, PurchasesExt purchase, List<PurchasesDetailExt> PurchasesDetailList, List<PurchasesPartsExt> PurchasesPartDetailList)
        {
            InitializeComponent();
            this._MainWindow = mw;

            // Kept so later steps of the window can refer back to the purchase this request was
            // opened for.
            this._Purchase = purchase;

            if(_MainWindow.DistributorCompanies.Count == 0)
                _MainWindow.LoadDistributorData();

            if (_MainWindow.UserInformation.User_Name != PDU.Instance.DevUser)
            {
                TestBtn.Visibility = Visibility.Collapsed;
                RefreshCompaniesBtn.Visibility = Visibility.Collapsed;
            }

            // Load Option only so hide these controls
            QuavivanAdminStack.Visibility = Visibility.Collapsed;
            DistSelectionStack.Visibility = Visibility.Collapsed;

            // Equal minimum and maximum heights fix the window height, since the collapsed search
            // and list rows no longer need room.
            this.Height = 546;
            this.MinHeight = 546;
            this.MaxHeight = 546;

            // Hidden, unlike Collapsed, keeps the count stack's layout space, so the surrounding
            // controls do not shift.
            CountStack.Visibility = Visibility.Hidden;

            DateTime time = GALMELIN_Operations.GetSQLServerTime();
            FQDateTb.Text = time.ToShortDateString();
            _FQTextBoxes = new List<TextBox>(){CompanyAbbrevTb, AccountNumTb, StateTerritoryTb, FRNumberTb, FQNumberTb,
                                   ProjectNameTb, FQDateTb, OrderAmountTb, FQAmountTb, FinalFreightTb, NotesTb, FQNotesTb, 
                                   LocationNameTb, AddressLine1Tb, AddressLine2Tb, CityTb, ZipTb, CountryTb, ShipContactNameTb, ShipContactPhoneTb};

            if (_MainWindow.PartsDictionary.Count == 0)
            {
                _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                // NOTE: Putting this in the event sequence means it will load before the windows is visible
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(15);
                this.Dispatcher.Invoke(new Action(delegate { while (this._MainWindow.PartsDictionary == null)  {Utilities.Utilities.ThreadDelay(); _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);}
                WaitBorder.Visibility = Visibility.Collapsed;}), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }


            if (this._MainWindow.DistributorCompanies.Count == 0)
                this._MainWindow.LoadDistributorData();

            // In load mode the distributor comes from the purchase's company abbreviation rather
            // than the signed-in user's. This lets a user open another company's purchase.
            this._Distributor = this._MainWindow.GetDistributorFromAbbrev(purchase.CompanyAbbrev);
                this._SelectedCompany = this._Distributor.Company_Name;


            PopulateShippingCoCb();
            PopulateFreightQuoteDatabase(1);

            PopulateCbDistributors(false,this._Distributor, true);
            // The purchase company's abbreviation makes PopulateCompanyNameCb pre-select that
            // company.
            PopulateCompanyNameCb(this._Distributor.Company_Name_Abbrev);

            FQTitle2.Content = "Freight Quote Request";
       
            // Load mode without search, etc...
            FQTitleButtonBar.Visibility = Visibility.Hidden;

            // Zero-height grid rows hide the search bar, navigation buttons, list header and quote
            // list, leaving only the form.
            this.SearchRow.Height = new GridLength(0);
            this.NavButtonRow.Height = new GridLength(0);
            this.FQHeaderRow.Height = new GridLength(0);
            this.FQList.Height = new GridLength(0);

            // The form is cleared before the purchase values are copied in, so the cleared
            // defaults cannot overwrite them.
            ClearFreightQuote(true);

            this._Distributor = this._MainWindow.GetDistributorFromAbbrev(purchase.CompanyAbbrev);
                this._SelectedCompany = this._Distributor.Company_Name;

            // The company combo is then re-selected by display name. The combo is filled in
            // dictionary order, so the index has to be looked up by value.
            CompanyNameCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForStringValue(this._SelectedCompany, CompanyNameCb);


            // Update Table inputs from Purchase
            UpdateFieldsWithPurchase(purchase, PurchasesDetailList, PurchasesPartDetailList);

            // Design-tab data loads only when the purchase has tabs and the main window's
            // design-tab cache is not empty.
            if (purchase.DesignTabsTotal > 0 && _MainWindow.PurchasesDesignTabDictionary.Count > 0)
            {
                // An empty KCD file name gets a unique value derived from the server time read
                // earlier, before LoadKCD runs.
                if (purchase.KCDFilename == String.Empty)     
                    purchase.KCDFilename = StringUtilities.ReturnUniqueValue(time);

                LoadKCD(purchase, PurchasesDetailList);
            }

            // Final cost calc
            CalcOrderAmountTb();
            
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Attaching these handlers here rather than in the constructors means the selection
            // and text changes made while the window is filled do not fire them.
            cbDistributors.SelectionChanged += CbDistributors_SelectionChanged;
            FQNumberTb.TextChanged += FQNumberTb_TextChanged;
            FQAmountTb.TextChanged += FQAmountTb_TextChanged;
            FinalFreightTb.TextChanged += FinalFreightTb_TextChanged;
            ShippingCoCb.SelectionChanged += ShippingCoCb_SelectionChanged;
        }

        #endregion

        #region Methods - Freight Quote Address Tab


        /// <summary>
        /// Copies the purchase's project name, delivery address, delivery contact and ship contact
        /// into the form, selects the distributor contact by name, and adds each purchased part
        /// except surcharge rows.
        /// </summary>
        private void UpdateFieldsWithPurchase(PurchasesExt purchase, List<PurchasesDetailExt> PurchasesDetailList, List<PurchasesPartsExt> PurchasesPartDetailList)
        {

            ProjectNameTb.Text = purchase.ProjectName;

            LocationNameTb.Text = purchase.DeliveryData.DeliveryName;
            AddressLine1Tb.Text = purchase.DeliveryData.DeliveryAddress1;
            AddressLine2Tb.Text = purchase.DeliveryData.DeliveryAddress2;
            CityTb.Text = purchase.DeliveryData.DeliveryCity;

            // The state combo is selected through the abbreviation-to-index map. An abbreviation
            // not in the map, such as a blank one, leaves the combo with no selection (-1).
            if(Utilities.Utilities.StateAbbrevToInt.ContainsKey(purchase.DeliveryData.DeliveryState))
                StateCb.SelectedIndex = Utilities.Utilities.StateAbbrevToInt[purchase.DeliveryData.DeliveryState];
            else
                StateCb.SelectedIndex = -1;

            ZipTb.Text = purchase.DeliveryData.DeliveryZip;
            CountryTb.Text = purchase.DeliveryData.DeliveryCountry;

            cbDistributorContact.SelectedIndex = GetSelectedIndexFromValue(cbDistributorContact, purchase.ContactName);

            ShipContactNameTb.Text = purchase.DeliveryData.DeliveryContactName;
            ShipContactPhoneTb.Text = purchase.DeliveryData.DeliveryContactPhone;

            // Parts
            foreach (PurchasesPartsExt purchasespart in PurchasesPartDetailList)
            {
                // Surcharge rows are skipped, so they never become listed parts.
                if (purchasespart.PartNumber != "SURCHARGE")
                {
                    PartsTableExt part = new PartsTableExt
                    {
                        PartNumber = purchasespart.PartNumber,
                        ParentPN = purchasespart.PartNumber,
                        ParentID = String.Empty,
                        Description = purchasespart.Description,
                        Color = String.Empty,
                        Qty = purchasespart.Qty != String.Empty ? Convert.ToDouble(purchasespart.Qty) : 1.0,
                        Price = purchasespart.MSRP != String.Empty ? Numbers.GetDoubleFromCurrency(purchasespart.MSRP) : 0.0f,
                        Discount = purchasespart.Discount != String.Empty ? Convert.ToDouble(purchasespart.Discount.Replace("%", "")) : 0.0,
                    };
                    AddPart(part, false);
                           
                }
            }
        }

       /// <summary>
       /// Fills the distributor filter with "All" at index 0, followed by the active companies
       /// sorted by name that appear in the list of companies having freight quotes. With
       /// loadFromDatabase true, it first reloads the contacts and companies caches using the retry
       /// pattern.
       /// </summary>
       public void PopulateCbDistributors(bool loadFromDatabase, DistributorCompanyExt distributor, bool PositionOverride)
        {
            List<String> companiesList = GALMELIN_Operations.GetFQCompanies(FQTableName);

            // This is probably not necessary... we shouldn't ever need to load more than once, but whatever.
            WaitBorder.Visibility = Visibility.Visible;
            Thread.Sleep(15);
            this.Dispatcher.Invoke(new Action(delegate { while (companiesList == null)  {Utilities.Utilities.ThreadDelay(); companiesList = GALMELIN_Operations.GetFQCompanies(this.FQTableName);}
                WaitBorder.Visibility = Visibility.Collapsed;}), System.Windows.Threading.DispatcherPriority.ContextIdle, null);


            if (loadFromDatabase)
            {
                _MainWindow.DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(15);
                this.Dispatcher.Invoke(new Action(delegate { while (this._MainWindow.DistributorContacts == null)  {Utilities.Utilities.ThreadDelay(); _MainWindow.DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);}
                WaitBorder.Visibility = Visibility.Collapsed;}), System.Windows.Threading.DispatcherPriority.ContextIdle, null);


                _MainWindow.DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(15);
                this.Dispatcher.Invoke(new Action(delegate { while (this._MainWindow.DistributorCompanies == null)  {Utilities.Utilities.ThreadDelay(); _MainWindow.DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);}
                WaitBorder.Visibility = Visibility.Collapsed;}), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }

            // Setting SelectedIndex at the end raises SelectionChanged once the ContentRendered
            // handler is attached, so a call after rendering also triggers the filter handler.
            cbDistributors.Items.Clear();
            cbDistributors.Items.Add("All");

            int idx = 0;

            // The counter starts at 1 because "All" occupies index 0. For example, if the sorted
            // entries are A, B and C, only A and C qualify, and C matches the distributor, then A
            // takes index 1, C takes index 2, and idx becomes 2.
            int i = 1;
            var companies = _MainWindow.DistributorCompanies.Values.OrderBy(rep => rep.Company_Name);
            foreach (DistributorCompanyExt distCompany in companies)
            {
                if (distCompany.Active == "1" && companiesList.Contains(distCompany.Company_Name))
                {
                    cbDistributors.Items.Add(distCompany.Company_Name);
                    
                    // Abbreviations are compared case-insensitively, and only when the distributor
                    // has a non-empty name. The distributor argument must not be null, because its
                    // Company_Name is read for every qualifying company.
                    if (distributor.Company_Name != String.Empty &&  distCompany.Company_Name_Abbrev.ToUpper() == distributor.Company_Name_Abbrev.ToUpper())
                        idx = i;

                    ++i;
                }
            }

            // With PositionOverride false, the matching company is selected, or "All" if none
            // matched, because idx stays 0. With PositionOverride true, "All" is always selected.
            if((!PositionOverride))
                cbDistributors.SelectedIndex = idx;
            else
                cbDistributors.SelectedIndex = 0; 

        }

        private void PopulateShippingCoCb()
        {

            // Reads the carrier names stored under the list type "CarrierType" and loads them into
            // ShippingCoCb using the same retry pattern.
            List<ListType> carriers = GALMELIN_Operations.GetListTypesFromDatabase(new List<ListType> { }, "CarrierType");
            WaitBorder.Visibility = Visibility.Visible;
            Thread.Sleep(15);
            this.Dispatcher.Invoke(new Action(delegate { while (carriers == null) {Utilities.Utilities.ThreadDelay(); carriers = GALMELIN_Operations.GetListTypesFromDatabase(new List<ListType> { }, "CarrierType");}
                WaitBorder.Visibility = Visibility.Collapsed;}), System.Windows.Threading.DispatcherPriority.ContextIdle, null);


            if (carriers == null)
            {
                ErrorMessage = "GetListTypesFromDatabase Error. Unable to connect to the Quavivan database server.";
            }
            else
            {
                ShippingCoCb.Items.Clear();
               
                // Each carrier is wrapped in a ComboBoxItem with trimmed text. Code that reads the
                // selection therefore gets a ComboBoxItem whose Content is the name, not a plain
                // string.
                foreach (ListType ltype in carriers) { ShippingCoCb.Items.Add(new ComboBoxItem { Content = ltype.Type.Trim() }); }     
            }
        }

        /// <summary>
        /// Adds the active companies except one excluded name, in dictionary order, to
        /// CompanyNameCb once emptied. With an empty abbreviation nothing is selected; when no
        /// company matches, the selection is set to -1.
        /// </summary>
        private void PopulateCompanyNameCb(String companyabbrev)
        {
            int i = 0;
            int idx = -1;
            CompanyNameCb.Items.Clear();

            // Now load the combobox which for a distributor should only have a single entry
            foreach (DistributorCompanyExt distCompany in _MainWindow.DistributorCompanies.Values)
            {
                if (distCompany.Active == "1" && distCompany.Company_Name != "Belrerio Craft, Inc.")
                {
                    CompanyNameCb.Items.Add(distCompany.Company_Name);

                    // Both sides are trimmed and upper-cased before comparing. If several
                    // companies share the abbreviation, idx keeps the last one found.
                    if (companyabbrev != String.Empty && companyabbrev.ToUpper().Trim() == distCompany.Company_Name_Abbrev.ToUpper().Trim())
                        idx = i;

                    ++i;
                }
            }

            if (companyabbrev != String.Empty)
                CompanyNameCb.SelectedIndex = idx;
        }


        /// <summary>
        /// Returns the contact for the signed-in user's contact ID within _Distributor's company,
        /// and also stores it in _DistributorContact. With getDistributorCompany true, _Distributor
        /// is first reset to the user's own company.
        /// </summary>
        public DistributorContactExt GetDistributorContact(bool getDistributorCompany)
        {
            
            if (_MainWindow.DistributorCompanies.Count == 0)
                _MainWindow.LoadDistributorData();

            if (getDistributorCompany)
            {
                string companyName = _MainWindow.UserInformation.Company_Name;
                string companyabbrev = _MainWindow.UserInformation.Company_Abbrev;
                string username = _MainWindow.UserInformation.User_Name;

                this._Distributor = _MainWindow.GetDistributorFromAbbrev(companyabbrev);

            }

            _DistributorContact = null;

            // The contacts cache is keyed by company name. When the company is cached but no
            // contact ID matches, the method returns null without querying the database.
            if (_MainWindow.DistributorContacts.ContainsKey(_Distributor.Company_Name))
            {
                foreach (DistributorContactExt distContact in _MainWindow.DistributorContacts[_Distributor.Company_Name])
                {
                    if (distContact.ID == _MainWindow.UserInformation.Contact_ID)
                    {
                        _DistributorContact = distContact;
                        break;
                    }
                }
                return _DistributorContact;
            }
            else
            {
                // When the company is not in the cache, the contact is fetched by ID and retried
                // once after a delay; null is returned if it is still not found.
                _DistributorContact = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);
                if (_DistributorContact == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _DistributorContact = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);
                }
                return _DistributorContact;
            }

        }

        #endregion
    }
}
