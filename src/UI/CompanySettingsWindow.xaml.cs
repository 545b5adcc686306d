/*
 * Shows and switches the distributor company and contact details behind a purchase, reading from
 * the main window's company and contact dictionaries and its UserInformation, and writing choices
 * back into the purchase manager window. The constructor fills the company fields, then the
 * signed-in user's contact fields, then the distributor list, and finally may select a
 * distributor, which runs the distributor handler. That handler records _SelectedCompany, pushes
 * the company into the purchase window, rewrites the shared user information and price adjustment,
 * refreshes that window and rebuilds its purchase summary. The two contact handlers depend on
 * _SelectedCompany being set first, and each copies its selection to the other combo box.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for CompanySettingsWindow.xaml
    /// </summary>
    public partial class CompanySettingsWindow : Window
    {
        #region Variables

        /// <summary>
        /// Main window supplying UserInformation, DistributorCompanies and DistributorContacts for
        /// every lookup in this window.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Purchase manager window that opened this one; its Distributor, contact selection and
        /// fields are read here and also overwritten when a distributor is chosen.
        /// </summary>
        private PurchaseManagerWindow _PMW;
        /// <summary>
        /// Name of the distributor last picked in cbDistributors; it is set only by
        /// cbDistributors_SelectionChanged and is the key both contact handlers use to find the
        /// contact list.
        /// </summary>
        private string _SelectedCompany = string.Empty;

        private Dictionary<string, DistributorContactExt> _ContactDictionary = new Dictionary<string, DistributorContactExt>();
        private Dictionary<string, DistributorContactExt> _UsernameDictionary = new Dictionary<string, DistributorContactExt>();

        #endregion

        #region Initialization
        /// <summary>
        /// Fills the company panel only when the user has a company abbreviation, and the contact
        /// panel from the user's Contact_ID either way. It then decides whether the internal-only
        /// distributor and contact pickers stay visible.
        /// </summary>
        public CompanySettingsWindow(PurchaseManagerWindow pmw, MainWindow mw)
        {
            InitializeComponent();

            _MainWindow = mw;
            _PMW = pmw;

            // With an empty abbreviation, every company text box keeps its XAML default, and only
            // the contact fields below get filled.
            if ((_MainWindow.UserInformation.Company_Abbrev != string.Empty))
            {
                DistributorCompanyExt dce = _PMW.Distributor;
                // When the purchase window's distributor compares equal to a default-constructed
                // instance, the company is looked up by the user's abbreviation instead. The
                // second comparison below skips filling when that lookup also gives a default.
                if (dce == new DistributorCompanyExt())
                    dce = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);

                if (dce != new DistributorCompanyExt())
                {
                    // The company ID is added to the label only for the special user class,
                    // compared in upper case so any casing of the stored class matches.
                    if ((_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN"))
                        CompanyNameLbl.Text = string.Format("Company Name: [ID={0}]", dce.ID);

                    DistCompanyNameTb.Text = dce.Company_Name;
                    CompanyAbbrevTb.Text = dce.Company_Name_Abbrev;
                    AccountNumTb.Text = dce.AccountNum;

                    // Only the exact text "0" selects index 0; any other value, including an empty
                    // one, selects index 1.
                    if ((dce.Company_Foreign == "0"))
                        CompanyOriginCb.SelectedIndex = 0;
                    else
                        CompanyOriginCb.SelectedIndex = 1;

                    if ((dce.Company_Territories_Exclusive == "0"))
                        ExclusiveTerritoryCb.SelectedIndex = 0;
                    else
                        ExclusiveTerritoryCb.SelectedIndex = 1;

                    // Only the exact text "1" shows the stored territories; any other value, for
                    // example "" (which above chose origin index 1), takes the territory from the
                    // lookup keyed by account number.
                    if ((dce.Company_Foreign == "1"))
                        TerritoryTb.Text = dce.Company_Territories;
                    else
                        TerritoryTb.Text = GALMELIN_Quavivan.GetDistributorTerritory("DistributorTerritory", dce.AccountNum);

                    CompanyTollFreeTb.Text = dce.Company_TollFree;
                    DistPhoneTb.Text = dce.Company_Phone;
                    DistFaxTb.Text = dce.Company_Fax;
                    CompanyEmailTb.Text = dce.Company_Email;
                    CompanyWebsiteTb.Text = dce.Company_Website;
                    CompanyAddressLine1Tb.Text = dce.Company_Address;
                    CompanyAddressLine2Tb.Text = dce.Company_Address_Line2;
                    CompanyCityTb.Text = dce.Company_City;
                    CompanyStateTb.Text = dce.Company_State;
                    CompanyZipTb.Text = dce.Company_Zip;
                    CompanyCountryTb.Text = dce.Company_Country;
                    CompanyMailingAddressLine1Tb.Text = dce.Company_MailTo_Address;
                    CompanyMailingAddressLine2Tb.Text = dce.Company_MailTo_Address_Line2;
                    CompanyMailingCityTb.Text = dce.Company_MailTo_City;
                    CompanyMailingStateTb.Text = dce.Company_MailTo_State;
                    CompanyMailingZipTb.Text = dce.Company_MailTo_Zip;
                    CompanyMailingCountryTb.Text = dce.Company_MailTo_Country;
                    // First and last name are joined with a space, so a company with neither name
                    // shows a single space rather than an empty box.
                    FreightContactNameTb.Text = string.Format("{0} {1}", dce.Company_FreightTo_First_Name, dce.Company_FreightTo_Last_Name);
                    FreightContactPhoneTb.Text = dce.Company_FreightTo_Phone;
                    FreightAddressLine1Tb.Text = dce.Company_FreightTo_Address;
                    FreightAddressLine2Tb.Text = dce.Company_FreightTo_Address2;
                    FreightCityTb.Text = dce.Company_FreightTo_City;
                    FreightStateTb.Text = dce.Company_FreightTo_State;
                    FreightZipTb.Text = dce.Company_FreightTo_Zip;
                    FreightCountryTb.Text = dce.Company_FreightTo_Country;
                }

            }

            // Starts as a default contact so the contact boxes below are filled even when no match
            // is found.
            DistributorContactExt dc = new DistributorContactExt();
            string distName = string.Empty;
            // Users of the hard-coded company look up contacts under the substitute distributor
            // name. A name that is not a key leaves dc at its default values.
            if (_MainWindow.UserInformation.Company_Name == "Belrerio Craft, Inc.")
                distName = "Quavivan Systems";
            else
                distName = _MainWindow.UserInformation.Company_Name;

            // The first contact in list order whose ID equals the user's Contact_ID wins, and the
            // loop stops there; later duplicates are ignored.
            if (_MainWindow.DistributorContacts.ContainsKey(distName))
            foreach (DistributorContactExt contact in _MainWindow.DistributorContacts[distName])
            {
                if ((contact.ID == _MainWindow.UserInformation.Contact_ID))
                {
                    dc = contact;
                    break;
                }
            }


            DistContactFirstNameTb.Text = dc.Contact_First_Name;
            DistContactLastNameTb.Text = dc.Contact_Last_Name;
            ContactPhoneTb.Text = dc.Contact_Phone;
            ContactFaxTb.Text = dc.Contact_Fax;
            ContactCellTb.Text = dc.Contact_Cell;
            ContactEmailTb.Text = dc.Contact_Email;
            PositionTb.Text = dc.Contact_Position;
            ContactAddressLine1Tb.Text = dc.Contact_Address;
            ContactAddressLine2Tb.Text = dc.Contact_AddressLine2Tb;
            ContactCityTb.Text = dc.Contact_City;
            ContactStateTb.Text = dc.Contact_State;
            ContactZipTb.Text = dc.Contact_Zip;
            ContactCountryTb.Text = dc.Contact_Country;
            ContactMailingAddressLine1Tb.Text = dc.Contact_MailTo_Address;
            ContactMailingAddressLine2Tb.Text = dc.Contact_MailTo_AddressLine2Tb;
            ContactMailingCityTb.Text = dc.Contact_MailTo_City;
            ContactMailingStateTb.Text = dc.Contact_MailTo_State;
            ContactMailingZipTb.Text = dc.Contact_MailTo_Zip;
            ContactMailingCountryTb.Text = dc.Contact_MailTo_Country;

            /// Quavivan Administrative settings
            PopulateCbDistributors();

            // The internal section is hidden for any other user class, and also when the purchase
            // window's retail total is not the zero-currency text, that is, once the purchase has
            // a priced total. The scroller gains 55 units of height to take up the freed space.
            if ((_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN") || (_PMW.RetailPriceTotalTb.Text != StringUtilities.ConvertToCurrencyText(0))) {
                InternalUseOnlyStack.Visibility = Visibility.Collapsed;
                ContactsCbStack.Visibility = Visibility.Collapsed;
                CompanyInformationScroller.Height += 55;
            } else if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") {
                // Copying the purchase window's index raises cbDistributors_SelectionChanged when
                // it differs from the current one. That loads the same distributor here and
                // re-runs its side effects on the purchase window.
                cbDistributors.SelectedIndex = _PMW.cbDistributors.SelectedIndex;
            }
        }
        /// <summary>
        /// Lists the name of each company whose Active flag is exactly "1", leaving out the
        /// hard-coded company. The names are later used as keys into DistributorCompanies, so a
        /// listed name with no matching key loads nothing.
        /// </summary>
        private void PopulateCbDistributors()
        {
            foreach (DistributorCompanyExt DCE in _MainWindow.DistributorCompanies.Values)
            {
                if (DCE.Active == "1"
                && DCE.Company_Name != "Belrerio Craft, Inc.")
                    cbDistributors.Items.Add(DCE.Company_Name);
            }
        }
        #endregion

        #region Events
        private void EditTerritoryBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Closes only this window; values already pushed into the purchase window and user
        /// information stay changed.
        /// </summary>
        private void FormCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Loads the chosen company into the company fields and makes it the purchase window's
        /// distributor. It also rebuilds both contact combo boxes from that company's contacts. All
        /// of this work, except reading the selected value, sits inside one try, so any failure
        /// shows a single message box and leaves the fields partly filled.
        /// </summary>
        private void cbDistributors_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _SelectedCompany = cbDistributors.SelectedValue.ToString();

            try
            {
                if (_MainWindow.DistributorCompanies.ContainsKey(_SelectedCompany))
                {
                    DistributorCompanyExt dce = _MainWindow.DistributorCompanies[_SelectedCompany];

                    if ((_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN"))
                        CompanyNameLbl.Text = string.Format("Company Name: [ID={0}]", dce.ID);

                    DistCompanyNameTb.Text = dce.Company_Name;
                    CompanyAbbrevTb.Text = dce.Company_Name_Abbrev;
                    AccountNumTb.Text = dce.AccountNum;
                    if ((dce.Company_Foreign == "0"))
                        CompanyOriginCb.SelectedIndex = 0;
                    else
                        CompanyOriginCb.SelectedIndex = 1;
                    if ((dce.Company_Territories_Exclusive == "0"))
                        ExclusiveTerritoryCb.SelectedIndex = 0;
                    else
                        ExclusiveTerritoryCb.SelectedIndex = 1;

                    if ((dce.Company_Foreign == "1"))
                        TerritoryTb.Text = dce.Company_Territories;
                    else
                        TerritoryTb.Text = GALMELIN_Quavivan.GetDistributorTerritory("DistributorTerritory", dce.AccountNum);

                    CompanyTollFreeTb.Text = dce.Company_TollFree;
                    DistPhoneTb.Text = dce.Company_Phone;
                    DistFaxTb.Text = dce.Company_Fax;
                    CompanyEmailTb.Text = dce.Company_Email;
                    CompanyWebsiteTb.Text = dce.Company_Website;
                    CompanyAddressLine1Tb.Text = dce.Company_Address;
                    CompanyAddressLine2Tb.Text = dce.Company_Address_Line2;
                    CompanyCityTb.Text = dce.Company_City;
                    CompanyStateTb.Text = dce.Company_State;
                    CompanyZipTb.Text = dce.Company_Zip;
                    CompanyCountryTb.Text = dce.Company_Country;
                    CompanyMailingAddressLine1Tb.Text = dce.Company_MailTo_Address;
                    CompanyMailingAddressLine2Tb.Text = dce.Company_MailTo_Address_Line2;
                    CompanyMailingCityTb.Text = dce.Company_MailTo_City;
                    CompanyMailingStateTb.Text = dce.Company_MailTo_State;
                    CompanyMailingZipTb.Text = dce.Company_MailTo_Zip;
                    CompanyMailingCountryTb.Text = dce.Company_MailTo_Country;
                    FreightContactNameTb.Text = string.Format("{0} {1}", dce.Company_FreightTo_First_Name, dce.Company_FreightTo_Last_Name);
                    FreightContactPhoneTb.Text = dce.Company_FreightTo_Phone;
                    FreightAddressLine1Tb.Text = dce.Company_FreightTo_Address;
                    FreightAddressLine2Tb.Text = dce.Company_FreightTo_Address2;
                    FreightCityTb.Text = dce.Company_FreightTo_City;
                    FreightStateTb.Text = dce.Company_FreightTo_State;
                    FreightZipTb.Text = dce.Company_FreightTo_Zip;
                    FreightCountryTb.Text = dce.Company_FreightTo_Country;

                    // Writing the company back means that reopening this window starts from it
                    // through the constructor's first lookup.
                    _PMW.Distributor = dce;

                    // Both contact lists are cleared before refilling, so a company without a
                    // contact list leaves them empty while their enabled state stays unchanged.
                    cbDistributorContact.Items.Clear();
                    ContactsCb.Items.Clear();
                    if (_MainWindow.DistributorContacts.ContainsKey(dce.Company_Name))
                    {
                        foreach (DistributorContactExt contact in _MainWindow.DistributorContacts[dce.Company_Name])
                        {
                            // The display name uses the same "first last" format the contact
                            // handlers rebuild, which is what lets them find a contact again from
                            // the combo text.
                            string name = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name);
                            cbDistributorContact.Items.Add(name);
                            ContactsCb.Items.Add(name);
                        }
                        // Setting this index raises cbDistributorContact_SelectionChanged, which
                        // relies on _SelectedCompany already being set above. It mirrors the index
                        // into ContactsCb, so the next assignment usually changes nothing.
                        cbDistributorContact.SelectedIndex = _PMW.cbDistributorContact.SelectedIndex;
                        cbDistributorContact.IsEnabled = true;
                        ContactsCb.SelectedIndex = _PMW.cbDistributorContact.SelectedIndex;
                        ContactsCb.IsEnabled = true;

                        // The shared user information is switched to the chosen company, but only
                        // when that company has a contact list. A company without contacts changes
                        // the purchase window's distributor but not the user's company.
                        _PMW.MainWindowInstance.UserInformation.Company_Name = dce.Company_Name;
                        _PMW.MainWindowInstance.UserInformation.Company_Abbrev = dce.Company_Name_Abbrev;
                        if (_PMW.MainWindowInstance.DistributorCompanies.ContainsKey(dce.Company_Name))
                        {
                            // The company's price adjustment becomes the main window's value and
                            // is also stored as text in UserInformation, so both copies agree.
                            _PMW.MainWindowInstance.PriceAdjustment = _PMW.MainWindowInstance.DistributorCompanies[dce.Company_Name].PriceAdjustment;
                            _PMW.MainWindowInstance.UserInformation.PriceAdjustment = _PMW.MainWindowInstance.PriceAdjustment.ToString();
                        }

                        // The refresh handler is called directly with null sender and arguments,
                        // so it runs outside any UI event. PopulateCompanyFields then re-reads the
                        // user information just rewritten.
                        _PMW.RefreshCompaniesBtn_Click(null, null);
                        _PMW.PopulateCompanyFields(_PMW, _PMW.MainWindowInstance.UserInformation);
                    }
                }
                // The summary is rebuilt after every selection, including one whose name was not
                // found as a company key.
                _PMW.CreatePurchaseSummary(true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Error Populating cbDistributors ComboBox");
            }
        }

        /// <summary>
        /// Fills the contact panel from the chosen name and pushes the basic contact fields to the
        /// purchase window. A null selection, such as the one raised when the list is cleared, does
        /// nothing.
        /// </summary>
        private void cbDistributorContact_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cbDistributorContact.SelectedValue != null)
            {
                // Mirrors the index into ContactsCb, whose handler sets this box back to the same
                // index. An unchanged index raises no further event, so the two handlers do not
                // loop.
                ContactsCb.SelectedIndex = cbDistributorContact.SelectedIndex;
                string selectedContact = cbDistributorContact.SelectedValue.ToString();

                try
                {
                    if (_MainWindow.DistributorCompanies.ContainsKey(_SelectedCompany) &&
                        _MainWindow.DistributorContacts.ContainsKey(_SelectedCompany))
                    {
                        // Maps display name to contact. When two contacts share the same first and
                        // last name, the first in list order is kept, so picking either entry
                        // shows that first contact.
                        Dictionary<string, DistributorContactExt> contacts = new Dictionary<string, DistributorContactExt>();
                        foreach (DistributorContactExt DCE in _MainWindow.DistributorContacts[_SelectedCompany])
                        {
                            string name = string.Format("{0} {1}", DCE.Contact_First_Name, DCE.Contact_Last_Name);
                            if (!contacts.ContainsKey(name)) contacts.Add(name, DCE);
                        }

                        if (contacts.ContainsKey(selectedContact))
                        {
                            DistributorContactExt dc = contacts[selectedContact];

                            DistContactFirstNameTb.Text = dc.Contact_First_Name;
                            DistContactLastNameTb.Text = dc.Contact_Last_Name;
                            ContactPhoneTb.Text = dc.Contact_Phone;
                            ContactFaxTb.Text = dc.Contact_Fax;
                            ContactCellTb.Text = dc.Contact_Cell;
                            ContactEmailTb.Text = dc.Contact_Email;
                            PositionTb.Text = dc.Contact_Position;
                            ContactAddressLine1Tb.Text = dc.Contact_Address;
                            ContactAddressLine2Tb.Text = dc.Contact_AddressLine2Tb;
                            ContactCityTb.Text = dc.Contact_City;
                            ContactStateTb.Text = dc.Contact_State;
                            ContactZipTb.Text = dc.Contact_Zip;
                            ContactCountryTb.Text = dc.Contact_Country;
                            ContactMailingAddressLine1Tb.Text = dc.Contact_MailTo_Address;
                            ContactMailingAddressLine2Tb.Text = dc.Contact_MailTo_AddressLine2Tb;
                            ContactMailingCityTb.Text = dc.Contact_MailTo_City;
                            ContactMailingStateTb.Text = dc.Contact_MailTo_State;
                            ContactMailingZipTb.Text = dc.Contact_MailTo_Zip;
                            ContactMailingCountryTb.Text = dc.Contact_MailTo_Country;

                            // Distributor Selection Combobox On Main Window (popWindow)
                            DistributorContactExt dce = new DistributorContactExt()
                            {
                                Contact_First_Name = DistContactFirstNameTb.Text,
                                Contact_Last_Name = DistContactLastNameTb.Text,
                                Contact_Phone = ContactPhoneTb.Text,
                                Contact_Fax = ContactFaxTb.Text,
                                Contact_Cell = ContactCellTb.Text,
                                Contact_Email = ContactEmailTb.Text,
                                Contact_Position = PositionTb.Text
                            };
                            _PMW.PopulateContactFields(_PMW, dce);
                        }
                    }
                }
                catch
                {
                    System.Windows.MessageBox.Show("Error Populating cbDistributorContact ComboBox");
                }
            }
        }

        /// <summary>
        /// Does the same lookup and field filling as cbDistributorContact_SelectionChanged, but it
        /// does not update the purchase window's contact fields. Syncing the index to
        /// cbDistributorContact raises that handler, which does the push.
        /// </summary>
        private void ContactsCb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ContactsCb.SelectedValue != null)
            {
                // When the index differs, this runs cbDistributorContact_SelectionChanged, which
                // sets ContactsCb to the same index and so raises no further event.
                cbDistributorContact.SelectedIndex = ContactsCb.SelectedIndex;
                string selectedContact = ContactsCb.SelectedValue.ToString();

                try
                {
                    if (_MainWindow.DistributorCompanies.ContainsKey(_SelectedCompany) &&
                        _MainWindow.DistributorContacts.ContainsKey(_SelectedCompany))
                    {
                        Dictionary<string, DistributorContactExt> contacts = new Dictionary<string, DistributorContactExt>();
                        foreach (DistributorContactExt DCE in _MainWindow.DistributorContacts[_SelectedCompany])
                        {
                            string name = string.Format("{0} {1}", DCE.Contact_First_Name, DCE.Contact_Last_Name);
                            // Duplicate full names keep the first contact, matching the other
                            // handler so both boxes resolve a name to the same contact.
                            if (!contacts.ContainsKey(name)) contacts.Add(name, DCE);
                        }

                        if (contacts.ContainsKey(selectedContact))
                        {
                            DistributorContactExt dc = contacts[selectedContact];

                            DistContactFirstNameTb.Text = dc.Contact_First_Name;
                            DistContactLastNameTb.Text = dc.Contact_Last_Name;
                            ContactPhoneTb.Text = dc.Contact_Phone;
                            ContactFaxTb.Text = dc.Contact_Fax;
                            ContactCellTb.Text = dc.Contact_Cell;
                            ContactEmailTb.Text = dc.Contact_Email;
                            PositionTb.Text = dc.Contact_Position;
                            ContactAddressLine1Tb.Text = dc.Contact_Address;
                            ContactAddressLine2Tb.Text = dc.Contact_AddressLine2Tb;
                            ContactCityTb.Text = dc.Contact_City;
                            ContactStateTb.Text = dc.Contact_State;
                            ContactZipTb.Text = dc.Contact_Zip;
                            ContactCountryTb.Text = dc.Contact_Country;
                            ContactMailingAddressLine1Tb.Text = dc.Contact_MailTo_Address;
                            ContactMailingAddressLine2Tb.Text = dc.Contact_MailTo_AddressLine2Tb;
                            ContactMailingCityTb.Text = dc.Contact_MailTo_City;
                            ContactMailingStateTb.Text = dc.Contact_MailTo_State;
                            ContactMailingZipTb.Text = dc.Contact_MailTo_Zip;
                            ContactMailingCountryTb.Text = dc.Contact_MailTo_Country;
                        }
                    }
                }
                catch
                {
                    // Shows the same text as the other contact handler, so the message alone does
                    // not tell which combo box failed.
                    System.Windows.MessageBox.Show("Error Populating cbDistributorContact ComboBox");
                }
            }
        }
        #endregion
    }
}
