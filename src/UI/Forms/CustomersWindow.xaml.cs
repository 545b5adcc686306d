/*
 * Lets a user browse, create, edit and delete the customers of one distributor in a WPF window.
 * The constructor fills a combo box with the distributor's customers, and each item carries its
 * customer record in Tag. Picking an item copies that record into the text boxes and the state
 * combo. Save looks up the typed company name in a freshly fetched customer dictionary and either
 * inserts a new row or rewrites that row's other columns one at a time. Delete removes a row by
 * typed name and distributor abbreviation, and after a save, delete or refresh the combo is
 * reloaded from the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for CustomersWindow.xaml
    /// </summary>
    public partial class CustomersWindow : Window
    {
        #region PROPERTIES
        public string ErrorMessage { set; get; }
        private MainWindow _MainWindow;
        private DistributorCompanyExt _Distributor;
        DistributorContactExt _Contact = new DistributorContactExt();
        static List<TextBox> TextBoxList = new List<TextBox>();
        #endregion PROPERTIES

        #region INITIALIZE
        public CustomersWindow(MainWindow mw, DistributorCompanyExt distributor)
        {
            InitializeComponent();

            _MainWindow = mw;
            _Distributor = distributor;

            TextBoxList = new List<TextBox>()
            {
                CustomerCompanyNameTb,
                CustomerAddressLine1Tb,
                CustomerAddressLine2Tb,
                CustomerCityTb,
                CustomerZipTb,
                CustomerCountryTb,
                CustomerContactNameTb,
                CustomerPhoneTb,
                CustomerCellTb,
                CustomerFaxTb,
                CustomerEmailTb
            };

            CompanyNameTb.Text = distributor.Company_Name;
            // One specific distributor name is swapped for a different display name. Only this
            // text box changes; _Distributor keeps the stored name and abbreviation used for every
            // fetch, save and delete.
            if (distributor.Company_Name == "Belrerio Craft, Inc.") CompanyNameTb.Text = "Quavivan Systems";

            // Populate Customers
            PopulateCustomersCb(_Distributor);
        }

        /// <summary>
        /// The selection handler is attached here rather than in the constructor, so the combo fill
        /// done during construction runs with no handler attached.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            CustomersCb.SelectionChanged += new SelectionChangedEventHandler(CustomersCb_SelectionChanged);
        }
        #endregion INITIALIZE

        #region POPULATE
        /// <summary>
        /// Rebuilds the combo from the store on every call: at construction, after a successful
        /// save, after a delete and on Refresh. Clearing the items first resets SelectedIndex to
        /// -1, which the selection handler ignores.
        /// </summary>
        private void PopulateCustomersCb(DistributorCompanyExt distributor)
        {
            if (CustomersCb != null)
            {
                CustomersCb.Items.Clear();
                // Waits once and tries again when no result comes back; if it is still null the
                // list is left empty. An empty dictionary shows a count of [0].
                var data = GALMELIN_Quavivan.GetDistributorCustomers("Distributor.Customers", distributor);
                if (data == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    data = GALMELIN_Quavivan.GetDistributorCustomers("Distributor.Customers", distributor);
                }
                if (data == null) return;
                if (data.Count > 0)
                {
                    foreach (var item in data.Values)
                    {
                        // The whole customer record rides in Tag, so CustomersCb_SelectionChanged
                        // can fill the form without fetching again. The Content shows only the
                        // company name.
                        ComboBoxItem cbi = new ComboBoxItem
                        {
                            Content = item.CustomerCompanyName,
                            Tag = item
                        };
                        CustomersCb.Items.Add(cbi);
                    }
                }
                // For example, a dictionary holding three customers sets the text to "[3]". The
                // null return above happens before this line, so on a null result the text is not
                // updated.
                CustomersCountTb.Text = string.Format("[{0}]", data.Count.ToString());
            }
        }        

        /// <summary>
        /// Copies every field of a customer into the form. Add and Delete pass a newly constructed
        /// PurchaseCustomer so the form shows whatever that type's defaults are.
        /// </summary>
        private void PopulateFields(PurchaseCustomer CustomerData)
        {
            CustomerCompanyNameTb.Text = CustomerData.CustomerCompanyName != string.Empty ? CustomerData.CustomerCompanyName : string.Empty;
            CustomerAddressLine1Tb.Text = CustomerData.CustomerAddress1 != string.Empty ? CustomerData.CustomerAddress1 : string.Empty;
            CustomerAddressLine2Tb.Text = CustomerData.CustomerAddress2 != string.Empty ? CustomerData.CustomerAddress2 : string.Empty;
            CustomerCityTb.Text = CustomerData.CustomerCity != string.Empty ? CustomerData.CustomerCity : string.Empty;
            // StateAbbrevToInt maps a stored abbreviation to an index in CustomerStateCb. An
            // abbreviation that is not a key gives -1, which clears the selection instead of
            // throwing on the indexer.
            int state = Utilities.Utilities.StateAbbrevToInt.ContainsKey(CustomerData.CustomerState) ? Utilities.Utilities.StateAbbrevToInt[CustomerData.CustomerState] : -1;
            // An empty state clears the selection even if the empty string happened to be a key in
            // the map.
            CustomerStateCb.SelectedIndex = CustomerData.CustomerState != string.Empty ? state : -1;
            CustomerZipTb.Text = CustomerData.CustomerZip != string.Empty ? CustomerData.CustomerZip : string.Empty;
            CustomerCountryTb.Text = CustomerData.CustomerCountry != string.Empty ? CustomerData.CustomerCountry : string.Empty;
            CustomerContactNameTb.Text = CustomerData.CustomerContactName != string.Empty ? CustomerData.CustomerContactName : string.Empty;
            CustomerPhoneTb.Text = CustomerData.CustomerContactPhone != string.Empty ? CustomerData.CustomerContactPhone : string.Empty;
            CustomerCellTb.Text = CustomerData.CustomerContactCell != string.Empty ? CustomerData.CustomerContactCell : string.Empty;
            CustomerFaxTb.Text = CustomerData.CustomerContactFax != string.Empty ? CustomerData.CustomerContactFax : string.Empty;
            CustomerEmailTb.Text = CustomerData.CustomerContactEmail != string.Empty ? CustomerData.CustomerContactEmail : string.Empty;
        }

        /// <summary>
        /// Reverses the lookup in PopulateFields by reading the abbreviation back out of the
        /// selected item's text. No selection yields an empty string, which Save stores as the
        /// state.
        /// </summary>
        private string GetSelectedStateAbbrev()
        {
            if (CustomerStateCb.SelectedIndex == -1) return string.Empty;
            // Splits the item's text on '-'. For example, a content of "Name - AB" gives ["Name ",
            // " AB"].
            var parts = (CustomerStateCb.Items[CustomerStateCb.SelectedIndex] as ComboBoxItem).Content.ToString().Split('-').ToList();
            // Only the piece after the first dash is returned, trimmed, so the example gives "AB".
            // Text with no dash gives an empty string.
            return parts.Count > 1 ? parts[1].Trim() : string.Empty;
        }
        #endregion POPULATE

        #region BUTTON CLICKS
        /// <summary>
        /// Only clears the form after confirmation. Nothing is written to the store, and the
        /// combo's selection is left as it was.
        /// </summary>
        private void AddCustomerBtn_Click(object sender, RoutedEventArgs e)
        {
            string message = string.Format("Are you sure you want to clear all fields to enter a new Customer\n(All data will be lost)?");
            MessageBoxResult result = MessageBox.Show(message, "New Customer", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                PopulateFields(new PurchaseCustomer());
            }
        }

        private void DeleteCustomerBtn_Click(object sender, RoutedEventArgs e)
        {
            // The name comes from the text box, not from the combo selection, so edits to the name
            // field change which customer is targeted.
            string message = string.Format("Are you sure you want to delete the Customer: {0}?", CustomerCompanyNameTb.Text.Trim());
            MessageBoxResult result = MessageBox.Show(message, "Delete Customer", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // Deletes by trimmed company name plus the distributor's abbreviation. The call's
                // outcome is not checked, and the form is cleared and the list reloaded either
                // way.
                GALMELIN_Quavivan.DeleteCustomerByNameAndAbbrev("Distributor.Customers", CustomerCompanyNameTb.Text.Trim(), _Distributor.Company_Name_Abbrev);
                PopulateFields(new PurchaseCustomer());
                PopulateCustomersCb(_Distributor);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Local switch that gates every spoken message in this method. It is set to true here,
            // so speech runs on each path that reaches a Say call.
            bool Alert = true;

            // This check uses the untrimmed text. A name of only spaces passes here but fails the
            // trimmed checks below, so nothing is saved and nothing is spoken.
            if (CustomerCompanyNameTb.Text != string.Empty)
            {
                // Fetched again, not taken from the combo, so the insert-or-update decision
                // reflects the store as it is now. The retry-once-then-give-up pattern matches
                // PopulateCustomersCb, and a second null ends the save silently.
                var dictCustomers = GALMELIN_Quavivan.GetDistributorCustomers("Distributor.Customers", _Distributor);
                if (dictCustomers == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    dictCustomers = GALMELIN_Quavivan.GetDistributorCustomers("Distributor.Customers", _Distributor);
                }
                if (dictCustomers == null) return;
                // The dictionary is keyed by company name. A trimmed name that is absent means a
                // new customer, and a present one means an update of the existing row.
                if (!dictCustomers.ContainsKey(CustomerCompanyNameTb.Text.Trim()))
                {
                    var newCustomer = new PurchaseCustomer
                    {
                        CustomerCompanyName = CustomerCompanyNameTb.Text.Trim(),
                        CustomerAddress1 = CustomerAddressLine1Tb.Text.Trim(),
                        CustomerAddress2 = CustomerAddressLine2Tb.Text.Trim(),
                        CustomerCity = CustomerCityTb.Text.Trim(),
                        CustomerState = GetSelectedStateAbbrev(),
                        CustomerZip = CustomerZipTb.Text.Trim(),
                        CustomerCountry = CustomerCountryTb.Text.Trim(),
                        CustomerContactName = CustomerContactNameTb.Text.Trim(),
                        CustomerContactPhone = CustomerPhoneTb.Text.Trim(),
                        CustomerContactCell = CustomerCellTb.Text.Trim(),
                        CustomerContactFax = CustomerFaxTb.Text.Trim(),
                        CustomerContactEmail = CustomerEmailTb.Text.Trim()
                    };
                    // Nothing is created when the distributor has no abbreviation.
                    if (_Distributor.Company_Name_Abbrev != string.Empty && CustomerCompanyNameTb.Text.Trim() != string.Empty)
                    {
                        var success = GALMELIN_Quavivan.CreateCustomer("Distributor.Customers", newCustomer, _Distributor);
                        // On a failed create nothing is spoken and the list is not reloaded.
                        if (success)
                        {
                            if (Alert) Speech.Say("New Customer Saved", 1);
                            PopulateCustomersCb(_Distributor);
                        }
                    }
                }
                else
                {
                    // Built only to carry the trimmed values into the per-column updates below;
                    // the company name itself is never updated because it is how the row is found.
                    var updateCustomer = new PurchaseCustomer
                    {
                        CustomerCompanyName = CustomerCompanyNameTb.Text.Trim(),
                        CustomerAddress1 = CustomerAddressLine1Tb.Text.Trim(),
                        CustomerAddress2 = CustomerAddressLine2Tb.Text.Trim(),
                        CustomerCity = CustomerCityTb.Text.Trim(),
                        CustomerState = GetSelectedStateAbbrev(),
                        CustomerZip = CustomerZipTb.Text.Trim(),
                        CustomerCountry = CustomerCountryTb.Text.Trim(),
                        CustomerContactName = CustomerContactNameTb.Text.Trim(),
                        CustomerContactPhone = CustomerPhoneTb.Text.Trim(),
                        CustomerContactCell = CustomerCellTb.Text.Trim(),
                        CustomerContactFax = CustomerFaxTb.Text.Trim(),
                        CustomerContactEmail = CustomerEmailTb.Text.Trim()
                    };
                    if (_Distributor.Company_Name_Abbrev != string.Empty && CustomerCompanyNameTb.Text.Trim() != string.Empty)
                    {
                        // Each column is written by its own call, so a failure partway leaves some
                        // columns updated and others not. The row is matched on the ID of this
                        // distributor's customer with that company name.
                        var tableName = "Distributor.Customers";
                        // The ID comes from the dictionary fetched above, keyed by the same
                        // trimmed name that selected this branch, so the lookup cannot miss here.
                        var customerID = dictCustomers[CustomerCompanyNameTb.Text.Trim()].ID;
                        GALMELIN_Quavivan.UpdateTableField(tableName, "Address_Line1", updateCustomer.CustomerAddress1, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "Address_Line2", updateCustomer.CustomerAddress2, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "City", updateCustomer.CustomerCity, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "State", updateCustomer.CustomerState, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "Zip", updateCustomer.CustomerZip, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "Country", updateCustomer.CustomerCountry, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "ContactName", updateCustomer.CustomerContactName, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "ContactPhone", updateCustomer.CustomerContactPhone, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "ContactCell", updateCustomer.CustomerContactCell, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "ContactFax", updateCustomer.CustomerContactFax, "ID", customerID);
                        GALMELIN_Quavivan.UpdateTableField(tableName, "ContactEmail", updateCustomer.CustomerContactEmail, "ID", customerID);
                        // Spoken after all eleven update calls are made; their results are not
                        // checked.
                        if (Alert) Speech.Say("Customer Updated", 1);
                        PopulateCustomersCb(_Distributor);
                    }
                }
            }
            else
            {
                if (Alert) Speech.Say("A Customer Company Name is required in order to save a Customer", 1);
            }
        }
        #endregion BUTTON CLICKS

        #region COMBOBOX SELECTION CHANGED
        /// <summary>
        /// Fills the form from the record stored in the selected item's Tag. That is the record as
        /// loaded at the last reload, not the current store contents.
        /// </summary>
        private void CustomersCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CustomersCb != null)
            {
                if (CustomersCb.SelectedIndex != -1)
                {
                    // Only items built by PopulateCustomersCb carry a PurchaseCustomer in Tag. Any
                    // other item, or an item with no Tag, leaves the form unchanged.
                    if (CustomersCb.Items[CustomersCb.SelectedIndex] is ComboBoxItem && (CustomersCb.Items[CustomersCb.SelectedIndex] as ComboBoxItem).Tag != null && (CustomersCb.Items[CustomersCb.SelectedIndex] as ComboBoxItem).Tag is PurchaseCustomer)
                        PopulateFields((CustomersCb.Items[CustomersCb.SelectedIndex] as ComboBoxItem).Tag as PurchaseCustomer);
                }
            }
        }

        /// <summary>
        /// Re-fetches the customers from the store, picking up changes made outside this window.
        /// Because the items are rebuilt, the current selection is lost.
        /// </summary>
        private void RefreshCustomersBtn_Click(object sender, RoutedEventArgs e)
        {
            PopulateCustomersCb(_Distributor);
        }
        #endregion COMBOBOX SELECTION CHANGED
    }
}
