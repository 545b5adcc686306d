/*
 * Lets a user view, add, edit and delete one distributor's delivery locations in a WPF window. The
 * constructor fills a combo box with the distributor's locations, and each item carries its
 * PurchasesDeliveryExt record in Tag. Choosing an item copies that record into the form fields
 * through PopulateFields. Save reads the locations again and, matching on the trimmed name, either
 * creates a new row or updates the existing row one column at a time, then reloads the combo box.
 * Delete and the refresh button also reload the list, and the add button clears the form by
 * filling it from an empty record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DeliveryLocationsWindow.xaml
    /// </summary>
    public partial class DeliveryLocationsWindow : Window
    {
        #region Members and Getters/Setters

        private MainWindow _MainWindow = null;
        private DistributorCompanyExt _Distributor = null;
        private DistributorContactExt _Contact = new DistributorContactExt();

        /// <summary>
        /// Static, so it is shared by every instance; each constructor replaces it, leaving it with
        /// the text boxes of the most recently created window.
        /// </summary>
        private static List<TextBox> TextBoxList = new List<TextBox>();

        public string ErrorMessage { get; set; } = null;

        #endregion

        #region Initialization Methods

        /// <summary>
        /// Keeps the owning window and distributor, then loads the distributor's locations into the
        /// combo box before the window is shown.
        /// </summary>
        public DeliveryLocationsWindow(MainWindow mw, DistributorCompanyExt distributor)
        {
            this.InitializeComponent();

            _MainWindow = mw;
            _Distributor = distributor;

            TextBoxList = new List<TextBox>() { DeliveryLocationNameTb, DeliveryAddressLine1Tb, DeliveryAddressLine2Tb, DeliveryCityTb, DeliveryZipTb,
                                                DeliveryCountryTb, DeliveryContactNameTb, DeliveryPhoneTb };

            this.CompanyNameTb.Text = distributor.Company_Name;
            // One specific company name is shown under a different display name; only the text box
            // changes, and the distributor object keeps its own name.
            if (distributor.Company_Name == "Belrerio Craft, Inc.")
                this.CompanyNameTb.Text = "Quavivan Systems";

            PopulateDeliveryLocationsCb(_Distributor);
        }

        #endregion

        #region Control Events

        /// <summary>
        /// The selection handler is attached only once the content has rendered, so nothing done to
        /// the combo box during construction reaches PopulateFields.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            DeliveryLocationsCb.SelectionChanged += DeliveryLocationsCb_SelectionChanged;
        }

        /// <summary>
        /// Rebuilds the combo box from the stored locations for the given distributor. Each item
        /// shows the location name and keeps the full record in Tag, which the selection handler
        /// reads back. If both reads return null, the method returns after clearing the items, so
        /// the count text keeps its previous value.
        /// </summary>
        private void PopulateDeliveryLocationsCb(DistributorCompanyExt distributor)
        {
            if (DeliveryLocationsCb != null)
            {
                DeliveryLocationsCb.Items.Clear();
                Dictionary<string, PurchasesDeliveryExt> LocationsDict = GALMELIN_Quavivan.GetDistributorDeliveryLocations("Distributor.DeliveryLocations", distributor);

                // A null result is taken to mean the read did not complete, so the call is
                // repeated once after a delay. If it still fails, the list is left empty.
                if (LocationsDict == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    LocationsDict = GALMELIN_Quavivan.GetDistributorDeliveryLocations("Distributor.DeliveryLocations", distributor);
                }

                if (LocationsDict == null)
                    return;

                if (LocationsDict.Count > 0)
                {
                    foreach (PurchasesDeliveryExt DeliveryData in LocationsDict.Values)
                    {
                        ComboBoxItem cbi = new ComboBoxItem()
                        {
                            Content = DeliveryData.DeliveryName,
                            Tag = DeliveryData
                        };

                        DeliveryLocationsCb.Items.Add(cbi);
                    }
                }

                // Shows how many locations were loaded; for example, three locations give "[3]"
                // and an empty result gives "[0]".
                DeliveryLocationCountTb.Text = string.Format("[{0}]", LocationsDict.Count.ToString());
            }
        }

        /// <summary>
        /// Copies every field of a record into the form. Passing a newly constructed record is how
        /// the add, delete and clear steps blank the form.
        /// </summary>
        private void PopulateFields(PurchasesDeliveryExt DeliveryData)
        {
            DeliveryLocationNameTb.Text = (DeliveryData.DeliveryName != string.Empty) ? DeliveryData.DeliveryName : string.Empty;
            DeliveryAddressLine1Tb.Text = (DeliveryData.DeliveryAddress1 != string.Empty) ? DeliveryData.DeliveryAddress1 : string.Empty;
            DeliveryAddressLine2Tb.Text = (DeliveryData.DeliveryAddress2 != string.Empty) ? DeliveryData.DeliveryAddress2 : string.Empty;
            DeliveryCityTb.Text = (DeliveryData.DeliveryCity != string.Empty) ? DeliveryData.DeliveryCity : string.Empty;
            // StateAbbrevToInt maps a state abbreviation to a combo box index; an abbreviation not
            // in the map gives -1, which leaves no state selected.
            int state = (Utilities.Utilities.StateAbbrevToInt.ContainsKey(DeliveryData.DeliveryState))
                ? Utilities.Utilities.StateAbbrevToInt[DeliveryData.DeliveryState] : -1;
            DeliveryStateCb.SelectedIndex = (DeliveryData.DeliveryState != string.Empty) ? state : -1;
            DeliveryZipTb.Text = (DeliveryData.DeliveryZip != string.Empty) ? DeliveryData.DeliveryZip : string.Empty;
            DeliveryCountryTb.Text = (DeliveryData.DeliveryCountry != string.Empty) ? DeliveryData.DeliveryCountry : string.Empty;
            DeliveryContactNameTb.Text = (DeliveryData.DeliveryContactName != string.Empty) ? DeliveryData.DeliveryContactName : string.Empty;
            DeliveryPhoneTb.Text = (DeliveryData.DeliveryContactPhone != string.Empty) ? DeliveryData.DeliveryContactPhone : string.Empty;
        }

        /// <summary>
        /// Only clears the form after the user confirms; nothing is written until Save is pressed.
        /// </summary>
        private void AddDeliveryLocationBtn_Click(object sender, RoutedEventArgs e)
        {
            string message = string.Format("Are you sure you want to clear all fields to enter a new delivery location\n(All data will be lost)?");

            MessageBoxResult result = MessageBox.Show(message, "New Delivery Location",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                PopulateFields(new PurchasesDeliveryExt());
            }
        }

        private void DeleteDeliveryLocationBtn_Click(object sender, RoutedEventArgs e)
        {
            string message = string.Format("Are you sure you want to delete the Delivery Location: {0}?", DeliveryLocationNameTb.Text.Trim());

            MessageBoxResult result = MessageBox.Show(message, "Delete Delivery Location",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // The row is chosen by the trimmed name together with the distributor's
                // abbreviation. The form is then cleared and the list reloaded, so the deleted
                // name no longer appears.
                GALMELIN_Quavivan.DeleteDeliveryLocationByNameAndAbbrev("Distributor.DeliveryLocations", DeliveryLocationNameTb.Text.Trim(), _Distributor.Company_Name_Abbrev);
                PopulateFields(new PurchasesDeliveryExt());
                PopulateDeliveryLocationsCb(_Distributor);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            string message = string.Format("Close Delivery Locations Window?\nNote: Any unsaved information will be lost.", DeliveryLocationNameTb.Text.Trim());

            MessageBoxResult result = MessageBox.Show(message, "Close Delivery Locations",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                this.Close();
            }
        }

        /// <summary>
        /// The location name in the form decides the action: a name not yet stored for this
        /// distributor creates a row, and a stored name updates it.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            bool speechOn = true;

            // This test uses the untrimmed text, so a name made only of spaces passes here. The
            // trimmed-name tests further down then skip the save without showing any message.
            if (DeliveryLocationNameTb.Text != string.Empty)
            {
                // The locations are read again, not taken from the combo box, so the
                // create-or-update choice reflects what is stored at this moment. The read is
                // retried once after a delay, and a second null ends the save silently.
                Dictionary<string, PurchasesDeliveryExt> LocationsDict = GALMELIN_Quavivan.GetDistributorDeliveryLocations("Distributor.DeliveryLocations", _Distributor);

                if (LocationsDict == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    LocationsDict = GALMELIN_Quavivan.GetDistributorDeliveryLocations("Distributor.DeliveryLocations", _Distributor);
                }

                if (LocationsDict == null)
                    return;

                // The check needs an exact key match between the trimmed name and a key of the
                // freshly read dictionary.
                if (!LocationsDict.ContainsKey(DeliveryLocationNameTb.Text.Trim())) //Create
                {
                    // The state is taken from the selected combo item's text as the part after the
                    // first '-', trimmed; for example "Ohio - OH" gives "OH". That abbreviation is
                    // what PopulateFields later looks up in StateAbbrevToInt.
                    PurchasesDeliveryExt DeliveryData = new PurchasesDeliveryExt()
                    {
                        DeliveryName = DeliveryLocationNameTb.Text.Trim(),
                        DeliveryAddress1 = DeliveryAddressLine1Tb.Text.Trim(),
                        DeliveryAddress2 = DeliveryAddressLine2Tb.Text.Trim(),
                        DeliveryCity = DeliveryCityTb.Text.Trim(),
                        DeliveryState = (DeliveryStateCb.SelectedIndex != -1)
                            ? (((DeliveryStateCb.Items[DeliveryStateCb.SelectedIndex]) as ComboBoxItem).Content.ToString().Split('-').ToList<string>())[1].Trim()
                            : string.Empty,
                        DeliveryZip = DeliveryZipTb.Text.Trim(),
                        DeliveryCountry = DeliveryCountryTb.Text.Trim(),
                        DeliveryContactName = DeliveryContactNameTb.Text.Trim(),
                        DeliveryContactPhone = DeliveryPhoneTb.Text.Trim()
                    };

                    // No row is created when the distributor has no abbreviation.
                    if (_Distributor.Company_Name_Abbrev != string.Empty && DeliveryLocationNameTb.Text.Trim() != string.Empty)
                    {
                        bool bInsertLocation = GALMELIN_Quavivan.CreateDeliveryLocation("Distributor.DeliveryLocations", DeliveryData,
                                            _Distributor);

                        // A false result from the create call leaves the list unchanged, and the
                        // user is given no message.
                        if (bInsertLocation)
                        {
                            if (speechOn) Speech.Say("New Location Saved", 1);
                            PopulateDeliveryLocationsCb(_Distributor);
                        }
                    }
                }
                else //Update
                {
                    // Built the same way as in the create branch, but only the fields other than
                    // the name are written back.
                    PurchasesDeliveryExt DeliveryData = new PurchasesDeliveryExt()
                    {
                        DeliveryName = DeliveryLocationNameTb.Text.Trim(),
                        DeliveryAddress1 = DeliveryAddressLine1Tb.Text.Trim(),
                        DeliveryAddress2 = DeliveryAddressLine2Tb.Text.Trim(),
                        DeliveryCity = DeliveryCityTb.Text.Trim(),
                        DeliveryState = (DeliveryStateCb.SelectedIndex != -1)
                            ? (((DeliveryStateCb.Items[DeliveryStateCb.SelectedIndex]) as ComboBoxItem).Content.ToString().Split('-').ToList<string>())[1].Trim()
                            : string.Empty,
                        DeliveryZip = DeliveryZipTb.Text.Trim(),
                        DeliveryCountry = DeliveryCountryTb.Text.Trim(),
                        DeliveryContactName = DeliveryContactNameTb.Text.Trim(),
                        DeliveryContactPhone = DeliveryPhoneTb.Text.Trim()
                    };

                    if (_Distributor.Company_Name_Abbrev != string.Empty && DeliveryLocationNameTb.Text.Trim() != string.Empty)
                    {
                        string table = "Distributor.DeliveryLocations";
                        // The row is matched on the ID of this distributor's location with that
                        // name. The name column itself is never rewritten.
                        string where = LocationsDict[DeliveryLocationNameTb.Text.Trim()].ID;

                        // Each column is written by its own call, and the results are not checked,
                        // so a failure partway leaves some columns updated and others not.
                        GALMELIN_Quavivan.UpdateTableField(table, "Address_Line1", DeliveryData.DeliveryAddress1, "ID", where);
                        GALMELIN_Quavivan.UpdateTableField(table, "Address_Line2", DeliveryData.DeliveryAddress2, "ID", where);
                        GALMELIN_Quavivan.UpdateTableField(table, "City", DeliveryData.DeliveryCity, "ID", where);
                        GALMELIN_Quavivan.UpdateTableField(table, "State", DeliveryData.DeliveryState, "ID", where);
                        GALMELIN_Quavivan.UpdateTableField(table, "Zip", DeliveryData.DeliveryZip, "ID", where);
                        GALMELIN_Quavivan.UpdateTableField(table, "Country", DeliveryData.DeliveryCountry, "ID", where);
                        GALMELIN_Quavivan.UpdateTableField(table, "ContactName", DeliveryData.DeliveryContactName, "ID", where);
                        GALMELIN_Quavivan.UpdateTableField(table, "ContactPhone", DeliveryData.DeliveryContactPhone, "ID", where);

                        // The confirmation and the reload happen whatever the eight update calls
                        // returned.
                        if (speechOn) Speech.Say("Location Updated", 1);
                        PopulateDeliveryLocationsCb(_Distributor);
                    }
                }
            }
            else
            {
                // The same message is spoken and shown in a dialog.
                if (speechOn) Speech.Say("A Location Name is required in order to save a Delivery Location", 1);

                MessageBox.Show("A Location Name is required in order to save a Delivery Location", "Missing Location Name",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion

        /// <summary>
        /// Fills the form from the record stored in the selected item's Tag. Clearing the items
        /// while one is selected sets the index to -1, and the first check then skips the update.
        /// </summary>
        private void DeliveryLocationsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DeliveryLocationsCb != null)
            {
                // Only items built by PopulateDeliveryLocationsCb pass, because they are
                // ComboBoxItems whose Tag holds a PurchasesDeliveryExt.
                if (DeliveryLocationsCb.SelectedIndex != -1
                    && DeliveryLocationsCb.Items[DeliveryLocationsCb.SelectedIndex] is ComboBoxItem
                    && (DeliveryLocationsCb.Items[DeliveryLocationsCb.SelectedIndex] as ComboBoxItem).Tag != null
                    && (DeliveryLocationsCb.Items[DeliveryLocationsCb.SelectedIndex] as ComboBoxItem).Tag is PurchasesDeliveryExt
                    )
                {
                    PurchasesDeliveryExt DeliveryData = (DeliveryLocationsCb.Items[DeliveryLocationsCb.SelectedIndex] as ComboBoxItem).Tag as PurchasesDeliveryExt;
                    PopulateFields(DeliveryData);
                }
            }
        }

        /// <summary>
        /// Reloads the list from storage without touching the form fields, so any unsaved edits
        /// stay in place.
        /// </summary>
        private void RefreshDeliveryLocationsBtn_Click(object sender, RoutedEventArgs e)
        {
            PopulateDeliveryLocationsCb(_Distributor);
        }
    }
}
