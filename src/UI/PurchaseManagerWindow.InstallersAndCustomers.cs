/*
 * Fills the shipping section's installer, customer and delivery-location combo boxes from
 * dictionaries fetched through GALMELIN_Quavivan, and copies a chosen installer or customer into
 * the matching text fields. Each fetch is retried until it returns a non-null dictionary, pausing
 * with ThreadDelay between attempts, and all of it runs on the UI thread. The edit buttons open
 * modal editors and repopulate their list once the editor closes. The selection handlers re-fetch
 * the dictionary and ask before overwriting fields that already hold text. The file also opens the
 * freight-quote dialog behind a wait overlay and launches an external feedback program.
 */
using Microsoft.Win32;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Opens the freight-quote dialog for _MainWindow, with a wait overlay shown while the
        /// dialog is being constructed.
        /// </summary>
        private void FreightRequestDashboardBtn_Click(object sender, RoutedEventArgs e)
        {
            // Shown first so the user has feedback while the new window's constructor runs.
            WaitBorder.Visibility = Visibility.Visible;

            // Blocks the UI thread for 15 ms before the dialog work is queued.
            System.Threading.Thread.Sleep(15);

            // At ContextIdle priority the delegate runs only after the dispatcher has handled
            // queued work of higher priority, such as layout and rendering, so the overlay can be
            // drawn before the dialog is built.
            this.Dispatcher.Invoke(() =>
            {
                UI.Forms.FreightQuoteWindow w = new UI.Forms.FreightQuoteWindow(_MainWindow);
                // Hidden before ShowDialog, because ShowDialog blocks until the dialog closes and
                // the overlay would otherwise stay up the whole time.
                WaitBorder.Visibility = Visibility.Collapsed;
                w.ShowDialog();
            }, DispatcherPriority.ContextIdle);
        }

        #region Shipping Content

        /// <summary>
        /// Lists the distributor's installers; each entry carries its installer in the Tag.
        /// </summary>
        private void PopulateInstallersCb(DistributorCompanyExt distributor)
        {
            // Clearing first makes repeated calls replace the list rather than append to it. Any
            // selection drops to -1, which InstallersCb_SelectionChanged ignores, so the text
            // fields keep their contents.
            InstallersCb.Items.Clear();

            // Returns a dictionary of installers for the given distributor; a null result means it
            // is not ready yet, and the loop below retries until one arrives.
            var installers = GALMELIN_Quavivan.GetDistributorInstallers("Distributor.Installers", distributor);
            while (installers == null)
            {
                Utilities.Utilities.ThreadDelay();
                installers = GALMELIN_Quavivan.GetDistributorInstallers("Distributor.Installers", distributor);
            }

            // Items appear in the dictionary's enumeration order; the displayed name is what the
            // selection handler later uses as the lookup key.
            foreach (var installer in installers.Values)
                InstallersCb.Items.Add(new ComboBoxItem { Content = installer.InstallerCompanyName, Tag = installer });
        }

        /// <summary>
        /// Lists the distributor's customers; each entry carries its customer in the Tag.
        /// </summary>
        private void PopulateCustomersCb(DistributorCompanyExt distributor)
        {
            // Same clear-then-fill pattern as the installer list; a -1 selection caused by
            // clearing is ignored by CustomersCb_SelectionChanged.
            CustomersCb.Items.Clear();

            var customers = GALMELIN_Quavivan.GetDistributorCustomers("Distributor.Customers", distributor);
            while (customers == null)
            {
                Utilities.Utilities.ThreadDelay();
                customers = GALMELIN_Quavivan.GetDistributorCustomers("Distributor.Customers", distributor);
            }

            foreach (var customer in customers.Values)
                CustomersCb.Items.Add(new ComboBoxItem { Content = customer.CustomerCompanyName, Tag = customer });
        }

        /// <summary>
        /// Lists the current distributor's delivery locations; each entry carries its location in
        /// the Tag.
        /// </summary>
        private void PopulateDeliveryLocationsCb()
        {
            DeliveryLocationsCb.Items.Clear();

            // Unlike the two lists above, this one always uses the _Distributor field rather than
            // a parameter.
            Dictionary<string, PurchasesDeliveryExt> locations = GALMELIN_Quavivan.GetDistributorDeliveryLocations("Distributor.DeliveryLocations", _Distributor);
            while (locations == null)
            {
                Utilities.Utilities.ThreadDelay();
                locations = GALMELIN_Quavivan.GetDistributorDeliveryLocations("Distributor.DeliveryLocations", _Distributor);
            }

            // Each entry shows DeliveryName and keeps the whole location object in Tag for later
            // use.
            foreach (PurchasesDeliveryExt location in locations.Values)
                DeliveryLocationsCb.Items.Add(new ComboBoxItem { Content = location.DeliveryName, Tag = location });
        }

        /// <summary>
        /// Re-fetches and rebuilds the installer list for the current distributor, discarding the
        /// current selection.
        /// </summary>
        private void RefreshInstallersBtn_Click(object sender, RoutedEventArgs e)
        {
            // Get Installers
            PopulateInstallersCb(_Distributor);
        }

        /// <summary>
        /// Re-fetches and rebuilds the customer list for the current distributor.
        /// </summary>
        private void RefreshCustomersBtn_Click(object sender, RoutedEventArgs e)
        {
            // Get Customers
            PopulateCustomersCb(_Distributor);
        }

        private void EditInstallersBtn_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog is modal, so the refresh below runs only after the editor closes and
            // picks up any changes made there.
            UI.Forms.InstallersWindow w = new UI.Forms.InstallersWindow(_MainWindow, _Distributor);
            w.ShowDialog();

            // Get Installers
            PopulateInstallersCb(_Distributor);
        }

        private void EditCustomersBtn_Click(object sender, RoutedEventArgs e)
        {
            // Modal like the installer editor; the customer list is rebuilt after it closes.
            UI.Forms.CustomersWindow w = new UI.Forms.CustomersWindow(_MainWindow, _Distributor);
            w.ShowDialog();

            // Get Customers
            PopulateCustomersCb(_Distributor);
        }

        /// <summary>
        /// Resets every installer field. Setting InstallersCb to -1 fires its selection handler,
        /// which returns at once for -1, so nothing is refilled.
        /// </summary>
        private void ClearInstallerFields()
        {
            // Installers
            InstallersCb.SelectedIndex = -1;
            InstallerCompanyNameTb.Text = string.Empty;
            InstallerContactNameTb.Text = string.Empty;
            InstallerAddressLine1Tb.Text = string.Empty;
            InstallerAddressLine2Tb.Text = string.Empty;
            InstallerCityTb.Text = string.Empty;
            InstallerStateCb.SelectedIndex = -1;
            InstallerZipTb.Text = string.Empty;
            InstallerCountryTb.Text = string.Empty;
            InstallerContactNameTb.Text = string.Empty;
            InstallerPhoneTb.Text = string.Empty;
            InstallerCellTb.Text = string.Empty;
            InstallerFaxTb.Text = string.Empty;
            InstallerEmailTb.Text = string.Empty;
        }

        private void ClearInstallerBtn_Click(object sender, RoutedEventArgs e)
        {
            // Popup Message Box
            string message = String.Format("Are you sure you want to clear all Installer Information?");
            // Fields are cleared only on Yes; No leaves everything unchanged.
            MessageBoxResult result = MessageBox.Show(message, "Clear Installer Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                ClearInstallerFields();
            }
        }

        /// <summary>
        /// Copies the chosen installer into the installer fields. It asks first only if at least
        /// one field already has content; a -1 selection does nothing.
        /// </summary>
        private void InstallersCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Check
            if (InstallersCb.SelectedIndex != -1)
            {
                // Fetched again on each selection rather than read from the item's Tag, so the
                // values come from the current dictionary.
                Dictionary<string, DataStructures.PurchaseInstaller> dInstallers = GALMELIN_Quavivan.GetDistributorInstallers("Distributor.Installers", _Distributor);
                while (dInstallers == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    dInstallers = GALMELIN_Quavivan.GetDistributorInstallers("Distributor.Installers", _Distributor);
                }

                // The entry's displayed company name doubles as the dictionary key.
                string installer = (InstallersCb.Items[InstallersCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                // Defaults to Yes so the fields are filled without a prompt when they are all
                // empty.
                MessageBoxResult result = MessageBoxResult.Yes;

                // Any single non-empty field, or a selected state, is enough to require
                // confirmation before overwriting.
                if (InstallerCompanyNameTb.Text != string.Empty ||
                    InstallerAddressLine1Tb.Text != string.Empty ||
                    InstallerAddressLine2Tb.Text != string.Empty ||
                    InstallerCityTb.Text != string.Empty ||
                    InstallerStateCb.SelectedIndex != -1 ||
                    InstallerZipTb.Text != string.Empty ||
                    InstallerCountryTb.Text != string.Empty ||
                    InstallerContactNameTb.Text != string.Empty ||
                    InstallerPhoneTb.Text != string.Empty ||
                    InstallerCellTb.Text != string.Empty ||
                    InstallerEmailTb.Text != string.Empty)
                {
                    // Popup Message Box
                    string message = String.Format("Are you sure you want to replace the Installer Information with the selection {0}?", installer);
                    result = MessageBox.Show(message, "Update Installer Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                }

                if (result == MessageBoxResult.Yes)
                {
                    // If the displayed name is not a key, for example because the dictionary
                    // changed since the list was built, the fields stay as they were.
                    if (dInstallers.ContainsKey(installer))
                    {
                        InstallerCompanyNameTb.Text = dInstallers[installer].InstallerCompanyName != string.Empty ? dInstallers[installer].InstallerCompanyName : string.Empty;
                        InstallerAddressLine1Tb.Text = dInstallers[installer].InstallerAddress1 != string.Empty ? dInstallers[installer].InstallerAddress1 : string.Empty;
                        InstallerAddressLine2Tb.Text = dInstallers[installer].InstallerAddress2 != string.Empty ? dInstallers[installer].InstallerAddress2 : string.Empty;
                        InstallerCityTb.Text = dInstallers[installer].InstallerCity != string.Empty ? dInstallers[installer].InstallerCity : string.Empty;
                        
                        string st = dInstallers[installer].InstallerState != string.Empty ? dInstallers[installer].InstallerState : string.Empty;
                        // StateAbbrevToInt maps a state abbreviation to a combo box index; an
                        // abbreviation not in the map leaves the state box unselected (-1).
                        InstallerStateCb.SelectedIndex = Utilities.Utilities.StateAbbrevToInt.ContainsKey(st) ? Utilities.Utilities.StateAbbrevToInt[st] : -1;

                        InstallerZipTb.Text = dInstallers[installer].InstallerZip != string.Empty ? dInstallers[installer].InstallerZip : string.Empty;
                        InstallerCountryTb.Text = dInstallers[installer].InstallerCountry != string.Empty ? dInstallers[installer].InstallerCountry : string.Empty;
                        InstallerContactNameTb.Text = dInstallers[installer].InstallerContactName != string.Empty ? dInstallers[installer].InstallerContactName : string.Empty;
                        InstallerPhoneTb.Text = dInstallers[installer].InstallerContactPhone != string.Empty ? dInstallers[installer].InstallerContactPhone : string.Empty;
                        InstallerCellTb.Text = dInstallers[installer].InstallerContactCell != string.Empty ? dInstallers[installer].InstallerContactCell : string.Empty;
                        InstallerFaxTb.Text = dInstallers[installer].InstallerContactFax != string.Empty ? dInstallers[installer].InstallerContactFax : string.Empty;
                        InstallerEmailTb.Text = dInstallers[installer].InstallerContactEmail != string.Empty ? dInstallers[installer].InstallerContactEmail : string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Customer counterpart of the installer handler: the same re-fetch, confirm-if-not-empty
        /// and copy-by-displayed-name flow, applied to the customer fields.
        /// </summary>
        private void CustomersCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CustomersCb.SelectedIndex != -1)
            {
                Dictionary<string, PurchaseCustomer> dCustomers = GALMELIN_Quavivan.GetDistributorCustomers("Distributor.Customers", _Distributor);
                while (dCustomers == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    dCustomers = GALMELIN_Quavivan.GetDistributorCustomers("Distributor.Customers", _Distributor);
                }

                // The displayed CustomerCompanyName is the key looked up in dCustomers.
                string customer = (CustomersCb.Items[CustomersCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                // Yes by default, so an empty form is filled without asking.
                MessageBoxResult result = MessageBoxResult.Yes;

                if (CustomerOrganizationTb.Text != string.Empty ||
                    CustomerNameTb.Text != string.Empty ||
                    CustomerAddressLine1Tb.Text != string.Empty ||
                    CustomerAddressLine2Tb.Text != string.Empty ||
                    CustomerCityTb.Text != string.Empty ||
                    CustomerStateCb.SelectedIndex != -1 ||
                    CustomerZipTb.Text != string.Empty ||
                    CustomerCountryTb.Text != string.Empty ||
                    CustomerPhoneTb.Text != string.Empty ||
                    CustomerEmailTb.Text != string.Empty)
                {
                    // Popup Message Box
                    string message = String.Format("Are you sure you want to replace the Customer Information with the selection {0}?", customer);
                    result = MessageBox.Show(message, "Update Customer Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                }

                if (result == MessageBoxResult.Yes)
                {
                    // No match by name means no field is touched.
                    if (dCustomers.ContainsKey(customer))
                    {
                        CustomerOrganizationTb.Text = dCustomers[customer].CustomerCompanyName != string.Empty ? dCustomers[customer].CustomerCompanyName : string.Empty;
                        CustomerAddressLine1Tb.Text = dCustomers[customer].CustomerAddress1 != string.Empty ? dCustomers[customer].CustomerAddress1 : string.Empty;
                        CustomerAddressLine2Tb.Text = dCustomers[customer].CustomerAddress2 != string.Empty ? dCustomers[customer].CustomerAddress2 : string.Empty;
                        CustomerCityTb.Text = dCustomers[customer].CustomerCity != string.Empty ? dCustomers[customer].CustomerCity : string.Empty;

                        string st = dCustomers[customer].CustomerState != string.Empty ? dCustomers[customer].CustomerState : string.Empty;
                        // Same state-index mapping as for installers; an unknown abbreviation
                        // clears the state selection.
                        CustomerStateCb.SelectedIndex = Utilities.Utilities.StateAbbrevToInt.ContainsKey(st) ? Utilities.Utilities.StateAbbrevToInt[st] : -1;

                        CustomerZipTb.Text = dCustomers[customer].CustomerZip != string.Empty ? dCustomers[customer].CustomerZip : string.Empty;
                        CustomerCountryTb.Text = dCustomers[customer].CustomerCountry != string.Empty ? dCustomers[customer].CustomerCountry : string.Empty;
                        CustomerPhoneTb.Text = dCustomers[customer].CustomerContactPhone != string.Empty ? dCustomers[customer].CustomerContactPhone : string.Empty;
                        CustomerFaxTb.Text = dCustomers[customer].CustomerContactFax != string.Empty ? dCustomers[customer].CustomerContactFax : string.Empty;
                        CustomerEmailTb.Text = dCustomers[customer].CustomerContactEmail != string.Empty ? dCustomers[customer].CustomerContactEmail : string.Empty;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Launches the separate feedback program if it exists under the binaries folder, otherwise
        /// tells the user it cannot be found.
        /// </summary>
        private void BugReportCommand_Click(object sender, RoutedEventArgs e)
        {
            // Plain string concatenation, so BinariesPath must already end with a directory
            // separator for the file name to land inside that folder.
            string exePath = DataStructures.PDU.Instance.BinariesPath + "PCFeedback.exe";

            // File.Exists is checked first so a missing executable produces a message box instead
            // of a failed launch; the last argument is passed to Run exactly as written.
            if (File.Exists(exePath)) Utilities.Utilities.Run(exePath, false, false, "Purchase_Mananger");
            else MessageBox.Show("Cannot find the [User Feedback / Report Bug] application in your PlayDesigner folder. Please contact the Quavivan Software Development Department to resolve this issue.");
        }
    }
}
