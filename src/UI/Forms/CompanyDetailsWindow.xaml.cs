/*
 * Shows one distributor company in an edit window, lets the user change, save or delete it, and
 * compares it with a matching AX customer record. The constructor reloads the company by its
 * abbreviation and works out admin rights. It then fills the fields through PopulateFields or sets
 * up a blank new-company form, and finally locks or hides controls for non-admins and for contact
 * users. PopulateFields and AXBtn_Click find the AX customer by abbreviation first and by account
 * number second, and paint differing values red. Saving, deleting and territory editing go through
 * GALMELIN_Quavivan methods and record the outcome in _CompanySaved, exposed as CompanySaved.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Editors;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for CompanyDetailsWindow.xaml
    /// </summary>
    public partial class CompanyDetailsWindow : Window
    {
        private MainWindow _MainWindow = null;
        /// <summary>
        /// Holds the record the window edits. The constructor replaces it with a fresh load, and
        /// its ID decides whether saving updates or creates.
        /// </summary>
        private DistributorCompanyExt _Company = new DistributorCompanyExt();
        /// <summary>
        /// Contacts grouped under a company name key, as DeleteCompanyBtn_Click uses it. The field
        /// is only filled when a delete is confirmed.
        /// </summary>
        private Dictionary<string, List<DistributorContactExt>> _DistributorContacts = new Dictionary<string, List<DistributorContactExt>>();
        /// <summary>
        /// Static, so every window instance shares it, and each constructor run replaces it. It
        /// lists the text boxes that are made read-only when the user lacks admin rights.
        /// </summary>
        private static List<TextBox> TextBoxList = new List<TextBox>();
        /// <summary>
        /// When set, the window is shown to a contact user: several controls are hidden or locked
        /// and the window is shortened.
        /// </summary>
        private DistributorContactExt _UserContact = null;
        /// <summary>
        /// Set to true after a successful save, a delete attempt or a territory edit, and to false
        /// on cancel.
        /// </summary>
        private bool _CompanySaved = false;
        /// <summary>
        /// AX customers supplied by the caller. Both lookup methods scan its values and ignore its
        /// keys.
        /// </summary>
        private Dictionary<string, AXCustomer> _AXCustomersDictionary;
        /// <summary>
        /// Starts as an empty AXCustomer, so the fields stay readable even when no lookup has run.
        /// </summary>
        private AXCustomer _AXCustomer = new AXCustomer();
        /// <summary>
        /// True when the main window grants ManageDistributorData as Enabled, or the contact is
        /// flagged Admin. The constructor decides it once.
        /// </summary>
        private bool _AdminRights = false;

        #region Accessors
        public Dictionary<string, List<DistributorContactExt>> DistributorContacts
        {
            get { return _DistributorContacts; }
            set { _DistributorContacts = value; }
        }
        public DistributorContactExt UserContact
        {
            get { return _UserContact; }
            set { _UserContact = value; }
        }
        public bool CompanySaved
        {
            get { return _CompanySaved; }
            set { _CompanySaved = value; }
        }
        public string ErrorMessage { get; set; }
        #endregion

        /// <summary>
        /// The company argument is used only for its abbreviation, because the record is fetched
        /// again. mw must not be null, since its UserPermissions is read at once.
        /// </summary>
        public CompanyDetailsWindow(MainWindow mw, DistributorCompanyExt company, Dictionary<string, AXCustomer> AXCustomersDictionary, DistributorContactExt contact)
        {
            InitializeComponent();

            _MainWindow = mw;
            UserContact = contact;
            // Admin rights come from either source: a non-admin user with an admin contact still
            // gets full editing.
            if (_MainWindow.UserPermissions.ManageDistributorData == (int)PermissionLevel.Enabled
                || (UserContact != null && UserContact.Admin))
                _AdminRights = true;

            // Reloads the stored record by abbreviation, so edits are made against current data
            // and not against the caller's copy. The result may be null; the check below handles
            // that case.
            this._Company = GALMELIN_Quavivan.GetDistributorCompanyFromAbbrev("DistributorCompanies", company.Company_Name_Abbrev);
            this._AXCustomersDictionary = AXCustomersDictionary;

            // Notes start hidden and are toggled by NotesBtn_Click. Save stays hidden until the
            // rights check at the end of the constructor.
            NotesStack.Visibility = Visibility.Hidden;
            SaveAndExitBtn.Visibility = System.Windows.Visibility.Hidden;

            // The list order carries no meaning. It is only walked to set IsReadOnly for
            // non-admins.
            TextBoxList = new List<TextBox>()
            {
                CompanyNameTb,
                AbbrevTb,
                TollFreeTb,
                PhoneTb,
                FaxTb,
                EmailTb,
                WebsiteTb,
                TerritoryNotesTb,
                AddressTb,
                CityTb,
                StateTb,
                ZipTb,
                CountryTb,
                MailingAddressTb,
                MailingCityTb,
                MailingStateTb,
                MailingZipTb,
                MailingCountryTb,
                FreightAddressTb,
                FreightCityTb,
                FreightStateTb,
                FreightZipTb,
                FreightCountryTb,
                AXCompanyNameTb,
                AccountNumTb,
                OurAccountNumTb,
                AXCustGroupTb,
                PaymTermIdTb,
                DlvTermTb,
                DlvModeTb,
                AXStreetTb,
                AXCityTb,
                AXStateTb,
                AXZipCodeTb,
                AXCountryTb,
                CompanyNotesTb,
                StructuresDiscTb,
                SiteFurnishingsDiscTb,
                PCLeadtimeTb
            };

            // An existing record (non-empty ID) or a null load goes through PopulateFields, which
            // turns null into an empty company. Only a loaded record with an empty ID is treated
            // as a new company.
            if (_Company == null || (_Company != null && _Company.ID != String.Empty))
            {
                if (_Company != null)
                {
                    this.Title = String.Format("{0}", _Company.Company_Name);
                }
                else
                    this.Title = String.Format("{0}", String.Empty);

                PopulateFields();
            }
            else
            {
                // For a new company there is nothing to delete, so the delete button is hidden and
                // the focus goes to the name box.
                this.Title = String.Format("New Company");
                DeleteCompanyBtn.Visibility = System.Windows.Visibility.Hidden;
                CompanyNameTb.Focus();
            }

            // For non-admins the delete, territory and active buttons stay visible but dimmed and
            // ignore clicks. Copying is hidden and every listed text box becomes read-only.
            if (!_AdminRights)
            {
                DeleteCompanyBtn.IsHitTestVisible = false;
                DeleteCompanyBtn.Opacity = 0.3;

                EditTerritoryBtn.IsHitTestVisible = false;
                EditTerritoryBtn.Opacity = 0.3;

                ActiveBtn.IsHitTestVisible = false;
                ActiveBtn.Opacity = 0.6;
                CopyFromBtn.Visibility = System.Windows.Visibility.Hidden;
                foreach (TextBox tb in TextBoxList)
                {
                    tb.IsReadOnly = true;
                }
            }
            
            // Contact-user layout: it hides territory, discount, AX, delete and notes controls,
            // locks name, abbreviation and both toggles, and shortens the window to 500.
            if (UserContact != null)
            {
                TerritoryNotesStack.Visibility = Visibility.Collapsed;
                CurrentTerritoryStack.Visibility = Visibility.Collapsed;
                
                AXAccountNumTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFDEF5FF");
                // The AX account number box is read-only here, yet SaveAndExitBtn_Click still
                // reads its text into AccountNum.
                AXAccountNumTb.IsReadOnly = true;

                DiscountsBar.Visibility = System.Windows.Visibility.Collapsed;

                AXBtn.Visibility = System.Windows.Visibility.Hidden;
                DeleteCompanyBtn.Visibility = System.Windows.Visibility.Hidden;
                NotesBtn.Visibility = System.Windows.Visibility.Hidden;

                CompanyNameTb.IsReadOnly = true;
                AbbrevTb.IsReadOnly = true;

                ForeignDomesticBtn.IsEnabled = false;
                ActiveBtn.IsEnabled = false;

                EditTerritoryBtn.Visibility = System.Windows.Visibility.Collapsed;

                CurrentTerritoryTb.Width = 625;

                double h = 500;
                this.Height = h;
                this.MinHeight = h;
            }

            // The condition reduces to PDU.Dev, or an admin contact, or _AdminRights. Because
            // _AdminRights already covers an admin contact, Save shows in dev mode or for admins.
            // For example, Dev false and no admin rights leaves Save hidden.
            if (!(!PDU.Dev && (UserContact == null || !UserContact.Admin)) || _AdminRights)
            {
                SaveAndExitBtn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Copies the loaded record into the controls. If an abbreviation or account number is
        /// present, it also fills the AX panel and compares it with the company fields. The AX
        /// panel starts collapsed.
        /// </summary>
        private void PopulateFields()
        {
            AXDataStack.Visibility = System.Windows.Visibility.Collapsed;

            if (_Company == null)
                _Company = new DistributorCompanyExt();

            CompanyNameTb.Text = _Company.Company_Name;
            AbbrevTb.Text = _Company.Company_Name_Abbrev;
            // Active and Foreign are stored as "1" or other strings. The button text then holds
            // the state that toggling and saving read back.
            if (_Company.Active == "1")
            {
                ActiveBtn.Content = "Active";
                ActiveBtn.Background = Brushes.LightGreen;
            }
            else
            {
                ActiveBtn.Content = "InActive";
                ActiveBtn.Background = Brushes.Salmon;
            }
            if (_Company.Company_Foreign == "1")
                ForeignDomesticBtn.Content = "Foreign";
            else
                ForeignDomesticBtn.Content = "Domestic";
            TollFreeTb.Text = _Company.Company_TollFree;
            PhoneTb.Text = _Company.Company_Phone;
            FaxTb.Text = _Company.Company_Fax;
            EmailTb.Text = _Company.Company_Email;
            WebsiteTb.Text = _Company.Company_Website;
            TerritoryNotesTb.Text = _Company.Company_Territories;
            // Foreign companies show their territory notes in full width with no edit button.
            // Domestic ones look up the territory by AccountNum and can open the territory editor.
            if (_Company.Company_Foreign == "1")
            {
                CurrentTerritoryTb.Text = _Company.Company_Territories;
                CurrentTerritoryTb.Width = 620;
                EditTerritoryBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                CurrentTerritoryTb.Text = GALMELIN_Quavivan.GetDistributorTerritory("DistributorTerritory", _Company.AccountNum);
                CurrentTerritoryTb.Width = 590;
                EditTerritoryBtn.Visibility = Visibility.Visible;
            }
            StructuresDiscTb.Text = _Company.DiscountAdjustment.ToString();
            SiteFurnishingsDiscTb.Text = _Company.SFDiscountAdjustment.ToString();
            // -1 marks no leadtime. SaveAndExitBtn_Click turns an empty box back into -1.
            PCLeadtimeTb.Text = _Company.QuavivanLeadtime == -1 ? String.Empty : _Company.QuavivanLeadtime.ToString();    // If PC Leadtime is -1 , display as empty space
            AddressTb.Text = _Company.Company_Address;
            CityTb.Text = _Company.Company_City;
            StateTb.Text = _Company.Company_State;
            ZipTb.Text = _Company.Company_Zip;
            CountryTb.Text = _Company.Company_Country;
            AXAccountNumTb.Text = _Company.AccountNum;
            MailingAddressTb.Text = _Company.Company_MailTo_Address;
            MailingCityTb.Text = _Company.Company_MailTo_City;
            MailingStateTb.Text = _Company.Company_MailTo_State;
            MailingZipTb.Text = _Company.Company_MailTo_Zip;
            MailingCountryTb.Text = _Company.Company_MailTo_Country;
            FreightAddressTb.Text = _Company.Company_FreightTo_Address;
            FreightCityTb.Text = _Company.Company_FreightTo_City;
            FreightStateTb.Text = _Company.Company_FreightTo_State;
            FreightZipTb.Text = _Company.Company_FreightTo_Zip;
            FreightCountryTb.Text = _Company.Company_FreightTo_Country;
            CompanyNotesTb.Text = _Company.Company_Notes;
            
            // Looks up by abbreviation first. An empty Name in the result means no match, so the
            // lookup retries by account number, and a second miss leaves every AX field empty.
            if (_Company.Company_Name_Abbrev != String.Empty || _Company.AccountNum != String.Empty)
            {
                _AXCustomer = GetAXCustomerFromCompanyAbbrev(_Company.Company_Name_Abbrev);
                if (_AXCustomer.Name == String.Empty)
                    _AXCustomer = GetAXCustomerFromCompanyAccoun(_Company.AccountNum);
                AXCompanyNameTb.Text = _AXCustomer.Name;
                // A red foreground marks an AX value that differs from the company's own field.
                // The code only sets red and never sets it back. Account number and abbreviation
                // are compared trimmed; the name and address parts are compared exactly.
                if (AXCompanyNameTb.Text != CompanyNameTb.Text)
                    AXCompanyNameTb.Foreground = System.Windows.Media.Brushes.Red;
                AccountNumTb.Text = _AXCustomer.AccountNum;
                if (AccountNumTb.Text.Trim() != AXAccountNumTb.Text.Trim())
                    AccountNumTb.Foreground = System.Windows.Media.Brushes.Red;
                OurAccountNumTb.Text = _AXCustomer.OurAccountNum;
                if (OurAccountNumTb.Text.Trim() != AbbrevTb.Text.Trim())
                    OurAccountNumTb.Foreground = System.Windows.Media.Brushes.Red;
                AXCustGroupTb.Text = _AXCustomer.CustGroup;
                PaymTermIdTb.Text = _AXCustomer.PaymTermId;
                DlvTermTb.Text = _AXCustomer.DlvTerm;
                DlvModeTb.Text = _AXCustomer.DlvMode;
                AXStreetTb.Text = _AXCustomer.Street;
                if (AXStreetTb.Text != AddressTb.Text)
                    AXStreetTb.Foreground = System.Windows.Media.Brushes.Red;
                AXCityTb.Text = _AXCustomer.City;
                if (AXCityTb.Text != CityTb.Text)
                    AXCityTb.Foreground = System.Windows.Media.Brushes.Red;
                AXStateTb.Text = _AXCustomer.State;
                if (AXStateTb.Text != StateTb.Text)
                    AXStateTb.Foreground = System.Windows.Media.Brushes.Red;
                AXZipCodeTb.Text = _AXCustomer.ZipCode;
                if (AXZipCodeTb.Text != ZipTb.Text)
                    AXZipCodeTb.Foreground = System.Windows.Media.Brushes.Red;
                AXCountryTb.Text = _AXCustomer.CountryRegionId;
                if (AXCountryTb.Text != CountryTb.Text)
                    AXCountryTb.Foreground = System.Windows.Media.Brushes.Red;
            }
        }

        /// <summary>
        /// Linear scan of the AX customer values with a case-insensitive match on OurAccountNum, so
        /// "abc" matches "ABC". The first match in enumeration order wins. With no match, a new,
        /// empty AXCustomer is returned and never null.
        /// </summary>
        public AXCustomer GetAXCustomerFromCompanyAbbrev(string companyAbbrev)
        {
            AXCustomer customer = new AXCustomer();

            if (_AXCustomersDictionary.Count > 0)
            {
                foreach (KeyValuePair<string, AXCustomer> kvp in _AXCustomersDictionary)
                {
                    if (kvp.Value.OurAccountNum.ToUpper() == companyAbbrev.ToUpper())
                    {
                        customer = kvp.Value;
                        break;
                    }
                }
            }
            return customer;
        }

        /// <summary>
        /// Same scan as GetAXCustomerFromCompanyAbbrev, but matching AccountNum without regard to
        /// case. Callers use it as the fallback when the abbreviation lookup finds nothing.
        /// </summary>
        public AXCustomer GetAXCustomerFromCompanyAccoun(string AccountNum)
        {
            AXCustomer customer = new AXCustomer();

            if (_AXCustomersDictionary.Count > 0)
            {
                foreach (KeyValuePair<string, AXCustomer> kvp in _AXCustomersDictionary)
                {
                    if (kvp.Value.AccountNum.ToUpper() == AccountNum.ToUpper())
                    {
                        customer = kvp.Value;
                        break;
                    }
                }
            }
            return customer;
        }

        /// <summary>
        /// Flips both the button text and _Company.Active. Saving builds Active from the button
        /// text, so the two must stay in step.
        /// </summary>
        private void ActiveBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = (Button)sender;

                if (btn.Content.ToString() == "Active")
                {
                    btn.Content = "InActive";
                    btn.Background = Brushes.Salmon;
                    _Company.Active = "0";
                }
                else if (btn.Content.ToString() == "InActive")
                {
                    btn.Content = "Active";
                    btn.Background = Brushes.LightGreen;
                    _Company.Active = "1";
                }
            }
        }

        /// <summary>
        /// Toggles the text between Foreign and Domestic and mirrors it in
        /// _Company.Company_Foreign. The territory display set by PopulateFields is not refreshed
        /// here.
        /// </summary>
        private void ForeignDomesticBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = (Button)sender;

                if (btn.Content.ToString() == "Foreign")
                {
                    btn.Content = "Domestic";
                    _Company.Company_Foreign = "0";
                }
                else if (btn.Content.ToString() == "Domestic")
                {
                    btn.Content = "Foreign";
                    _Company.Company_Foreign = "1";
                }
            }
        }

        /// <summary>
        /// Builds a new record from the controls. It updates the stored company when the loaded
        /// record has an ID, or creates one otherwise. The window closes and reports saved only
        /// when the data call returns true.
        /// </summary>
        private void SaveAndExitBtn_Click(object sender, RoutedEventArgs e)
        {
            double structuresDiscount;

            // A failed parse leaves the discount at 0, so "abc" or an empty box saves as 0.
            double.TryParse(StructuresDiscTb.Text.Trim(), out structuresDiscount);
            double siteFurnishingsDiscount;
            double.TryParse(SiteFurnishingsDiscTb.Text.Trim(), out siteFurnishingsDiscount);
            int discQuavivanLeadTime;
            // An empty or unparseable leadtime parses to 0 and is stored as -1. An entered "0"
            // also becomes -1 and later shows as empty.
            int.TryParse(PCLeadtimeTb.Text.Trim(), out discQuavivanLeadTime);
            if (discQuavivanLeadTime == 0)
                discQuavivanLeadTime = -1;         // If discQuavivanLeadTime = 0 then set to -1 (-1 = Blank)

            // A fresh record is built from the UI. Fields not set here, such as ID, are not taken
            // from the loaded record. ID is added below only for updates.
            DistributorCompanyExt company = new DistributorCompanyExt()
            {
                Company_Name = CompanyNameTb.Text.Trim(),
                Company_Name_Abbrev = AbbrevTb.Text.Trim(),
                Company_Foreign = ForeignDomesticBtn.Content.ToString() == "Foreign" ? "1" : "0",
                Company_TollFree = TollFreeTb.Text.Trim(),
                Company_Phone = PhoneTb.Text.Trim(),
                AccountNum = AXAccountNumTb.Text.Trim(),
                Company_Fax = FaxTb.Text.Trim(),
                Company_Email = EmailTb.Text.Trim(),
                Company_Website = WebsiteTb.Text.Trim(),
                Company_Territories = TerritoryNotesTb.Text.Trim(),
                Company_Address = AddressTb.Text.Trim(),
                Company_City = CityTb.Text.Trim(),
                Company_State = StateTb.Text.Trim(),
                Company_Zip = ZipTb.Text.Trim(),
                Company_Country = CountryTb.Text.Trim(),
                Company_MailTo_Address = MailingAddressTb.Text.Trim(),
                Company_MailTo_City = MailingCityTb.Text.Trim(),
                Company_MailTo_State = MailingStateTb.Text.Trim(),
                Company_MailTo_Zip = MailingZipTb.Text.Trim(),
                Company_MailTo_Country = MailingCountryTb.Text.Trim(),
                Company_FreightTo_Address = FreightAddressTb.Text.Trim(),
                Company_FreightTo_City = FreightCityTb.Text.Trim(),
                Company_FreightTo_State = FreightStateTb.Text.Trim(),
                Company_FreightTo_Zip = FreightZipTb.Text.Trim(),
                Company_FreightTo_Country = FreightCountryTb.Text.Trim(),
                Company_Notes = CompanyNotesTb.Text.Trim(),
                DiscountAdjustment = structuresDiscount,
                SFDiscountAdjustment = siteFurnishingsDiscount,
                QuavivanLeadtime = discQuavivanLeadTime,
                Active = ActiveBtn.Content.ToString() == "Active" ? "1" : "0",
            };

            if (_Company.ID != String.Empty)
            {
                company.ID = _Company.ID;
                // The ID copied from the loaded record is what selects the row to update.
                bool result = GALMELIN_Quavivan.UpdateDistributorCompany(PDU.Instance.DistributorCompaniesTable, company);
                if (result)
                {
                    if (PDU.Instance.DebugBeep)
                    {
                        Console.Beep(1000, 40);
                        Console.Beep(1200, 40);
                    }
                }
                // The window reports saved and closes only when the update succeeds.
                if (!result)
                {
                    MessageBox.Show("The Distributor Company could not be saved.", "Save Company", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                _CompanySaved = true;
                this.Close();
            }
            else
            {
                // The name is checked untrimmed, so text made only of spaces passes this check but
                // is saved as an empty name.
                if (CompanyNameTb.Text != String.Empty)
                {
                    bool result = GALMELIN_Quavivan.CreateDistributorCompany(PDU.Instance.DistributorCompaniesTable, company);
                    if (result)
                    {
                        if (PDU.Instance.DebugBeep)
                        {
                            Console.Beep(1000, 40);
                            Console.Beep(1200, 40);
                        }
                    }
                    if (!result)
                    {
                        MessageBox.Show("The Distributor Company could not be created.", "Create Company", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    _CompanySaved = true;
                    this.Close();
                }
                else
                {
                    MessageBox.Show("A Distributor Company cannot created unless at least the company name field is properly filled out.", "Create Company", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Closes with CompanySaved false, and the edits are not written anywhere.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _CompanySaved = false;
            this.Close();
        }

        /// <summary>
        /// After a Yes answer it overwrites the five mailing fields with the company address
        /// fields. Freight fields are left alone.
        /// </summary>
        private void CopyFromBtn_Click(object sender, RoutedEventArgs e)
        {
            string msg = String.Format("Copy Company Address Information to Mailing Address Fields?");
            MessageBoxResult result = MessageBox.Show(msg, "Copy Fields", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                MailingAddressTb.Text = AddressTb.Text;
                MailingCityTb.Text = CityTb.Text;
                MailingStateTb.Text = StateTb.Text;
                MailingZipTb.Text = ZipTb.Text;
                MailingCountryTb.Text = CountryTb.Text;
            }
        }

        /// <summary>
        /// Toggles only between Hidden and Visible. A Collapsed panel would stay as it is.
        /// </summary>
        private void NotesBtn_Click(object sender, RoutedEventArgs e)
        {
            if (NotesStack.Visibility == Visibility.Visible)
            {
                NotesStack.Visibility = Visibility.Hidden;
            }
            else if (NotesStack.Visibility == Visibility.Hidden)
            {
                NotesStack.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// After confirmation it reloads all contacts, deletes those filed under the company name,
        /// then deletes the company itself. The window closes only if the company delete succeeds.
        /// Any exception is written to the console instead of being shown.
        /// </summary>
        private void DeleteCompanyBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxResult result = MessageBox.Show(String.Format("Delete the company [{0}] and all associated contacts?", _Company.Company_Name), "Delete Company", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // The contact list is reloaded fresh before deleting. A null result is retried
                    // once after a delay; if it is still null, nothing is deleted.
                    _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
                    if (_DistributorContacts == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _DistributorContacts = GALMELIN_Quavivan.GetDistributorContacts(PDU.Instance.DistributorContactsTable, true);
                    }
                    if (_DistributorContacts == null) return;
                    // Contacts are found by the name box text and not by ID. If no entry exists
                    // under that name, neither contacts nor the company are deleted.
                    if (_DistributorContacts.ContainsKey(CompanyNameTb.Text))
                    {
                        List<DistributorContactExt> contacts = _DistributorContacts[CompanyNameTb.Text];
                        string contactNames = String.Empty;
                        // Joins the names with ", " after every contact but the last, for example
                        // "Ann Lee, Bo Park". The result is only written to the console.
                        foreach (DistributorContactExt dc in contacts)
                        {
                            contactNames += String.Format("{0} {1}", dc.Contact_First_Name, dc.Contact_Last_Name);
                            if (dc != contacts.Last())
                                contactNames += String.Format(", ");
                        }
                        Console.WriteLine("Deleteing the following contacts:");
                        Console.WriteLine(contactNames);
                        
                        // The result of each contact delete is not checked, so the company delete
                        // runs even if some contacts remain.
                        foreach (DistributorContactExt dc in contacts)
                        {
                            GALMELIN_Quavivan.DeleteRepContact(PDU.Instance.DistributorContactsTable, dc.ID);
                        }

                        bool res = GALMELIN_Quavivan.DeleteDistributorCompany(PDU.Instance.DistributorCompaniesTable, _Company.ID);
                        if (res)
                            this.Close();
                    }
                }
                // This runs after the Yes/No branch whatever its outcome, so CompanySaved becomes
                // true even when the user answers No.
                this._CompanySaved = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// An empty abbreviation or "---" opens nothing. Otherwise the territory editor runs
        /// modally, and CompanySaved is set once it closes, whatever was done in it.
        /// </summary>
        private void EditTerritoryBtn_Click(object sender, RoutedEventArgs e)
        {
            if (AbbrevTb.Text != String.Empty && AbbrevTb.Text != "---")
            {
                EditTerritoriesWindow etw = new EditTerritoriesWindow(_MainWindow, AbbrevTb.Text);
                etw.ShowDialog();
                this._CompanySaved = true;
            }
        }

        /// <summary>
        /// The button text holds the show or hide state. Showing repeats the AX lookup and
        /// comparison from PopulateFields against the current text boxes, and hiding only collapses
        /// the panel.
        /// </summary>
        private void AXBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Content.ToString() == "Show AX Data")
                {
                    if (_Company.Company_Name_Abbrev != String.Empty || _Company.AccountNum != String.Empty)
                    {
                        _AXCustomer = GetAXCustomerFromCompanyAbbrev(_Company.Company_Name_Abbrev);
                        if (_AXCustomer.Name == String.Empty)
                            _AXCustomer = GetAXCustomerFromCompanyAccoun(_Company.AccountNum);
                        AXCompanyNameTb.Text = _AXCustomer.Name;
                        if (AXCompanyNameTb.Text != CompanyNameTb.Text)
                            AXCompanyNameTb.Foreground = System.Windows.Media.Brushes.Red;
                        AccountNumTb.Text = _AXCustomer.AccountNum;
                        if (AccountNumTb.Text.Trim() != AXAccountNumTb.Text.Trim())
                            AccountNumTb.Foreground = System.Windows.Media.Brushes.Red;
                        OurAccountNumTb.Text = _AXCustomer.OurAccountNum;
                        if (OurAccountNumTb.Text.Trim() != AbbrevTb.Text.Trim())
                            OurAccountNumTb.Foreground = System.Windows.Media.Brushes.Red;
                        AXCustGroupTb.Text = _AXCustomer.CustGroup;
                        PaymTermIdTb.Text = _AXCustomer.PaymTermId;
                        DlvTermTb.Text = _AXCustomer.DlvTerm;
                        DlvModeTb.Text = _AXCustomer.DlvMode;
                        AXStreetTb.Text = _AXCustomer.Street;
                        if (AXStreetTb.Text != AddressTb.Text)
                            AXStreetTb.Foreground = System.Windows.Media.Brushes.Red;
                        AXCityTb.Text = _AXCustomer.City;
                        if (AXCityTb.Text != CityTb.Text)
                            AXCityTb.Foreground = System.Windows.Media.Brushes.Red;
                        AXStateTb.Text = _AXCustomer.State;
                        if (AXStateTb.Text != StateTb.Text)
                            AXStateTb.Foreground = System.Windows.Media.Brushes.Red;
                        AXZipCodeTb.Text = _AXCustomer.ZipCode;
                        if (AXZipCodeTb.Text != ZipTb.Text)
                            AXZipCodeTb.Foreground = System.Windows.Media.Brushes.Red;
                        AXCountryTb.Text = _AXCustomer.CountryRegionId;
                        if (AXCountryTb.Text != CountryTb.Text)
                            AXCountryTb.Foreground = System.Windows.Media.Brushes.Red;
                    }
                    btn.Content = "Hide AX Data";
                    AXDataStack.Visibility = Visibility.Visible;
                }
                else
                {
                    btn.Content = "Show AX Data";
                    AXDataStack.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
