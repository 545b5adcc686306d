/*
 * Fills the distributor and contact combo boxes of this window from the company and contact
 * dictionaries held on _MainWindow, optionally reloading them from PDU tables first.
 * PopulateCbDistributors lists active companies and selects the given distributor, then calls
 * PopulateCbContacts to list that company's contacts and preselects the one whose ID matches the
 * current user. GetDistributorFromAbbrev searches the same companies dictionary by abbreviation.
 * Both combo boxes hold plain name strings, so selections are found again by comparing text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PurchaseManager;
using PurchaseManager.DataStructures;
using PurchaseManager.UI;
using PurchaseManager.Utilities;


namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        #region Methods
        /// <summary>
        /// Contacts are reloaded whenever loadFromDatabase is true, companies only if
        /// cbDistributors is enabled; distributor is dereferenced throughout, so it must not be
        /// null.
        /// </summary>
        private void PopulateCbDistributors(bool loadFromDatabase, DistributorCompanyExt distributor) {
            if (loadFromDatabase) {
                _MainWindow.DistributorContacts = PurchaseManager.Utilities.GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                // Retries after a delay until the lookup returns a non-null dictionary; the loop
                // has no other exit.
                while (_MainWindow.DistributorContacts == null) {
                    Utilities.Utilities.ThreadDelay();
                    _MainWindow.DistributorContacts = PurchaseManager.Utilities.GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                }
                if (cbDistributors.IsEnabled) {
                    _MainWindow.DistributorCompanies = PurchaseManager.Utilities.GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
                    while (_MainWindow.DistributorCompanies == null) {
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.DistributorCompanies = PurchaseManager.Utilities.GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
                    }
                }
            }
            // don't use a full database roundtrip when company does not change
            if (cbDistributors.IsEnabled) {
                this.cbDistributors.Items.Clear();
                // Stays -1 when no active company matches, which leaves the combo box with no
                // selection.
                int selDist = -1;
                int i = 0;
                // i advances only for active companies, so it equals the item's position in the
                // combo box: with companies A (inactive), B, C, a match on C gives index 1.
                foreach (DistributorCompanyExt comp in _MainWindow.DistributorCompanies.Values) {
                    if (comp.Active == "1") {
                        this.cbDistributors.Items.Add(comp.Company_Name);
                        // Abbreviations are compared case-insensitively by upper-casing both
                        // sides.
                        if (comp.Company_Name_Abbrev.ToUpper() == distributor.Company_Name_Abbrev.ToUpper()) selDist = i;
                        i++;
                    }
                }
                this.cbDistributors.SelectedIndex = selDist;
            }

            // Cleared here because PopulateCbContacts clears only when the company has contacts,
            // so an unknown company would otherwise keep the previous company's names.
            this.cbDistributorContact.Items.Clear();
            PopulateCbContacts(distributor.Company_Name);

            string userContact = string.Empty;
            // Contacts are indexed by the company name; like PopulateCbContacts, the key is
            // checked first, so a company missing from the dictionary leaves userContact empty.
            if (_MainWindow.DistributorContacts.ContainsKey(distributor.Company_Name))
            foreach (DistributorContactExt c in _MainWindow.DistributorContacts[distributor.Company_Name]) {
                // The user's contact is found by ID, and its name is rebuilt in the same "first
                // last" form used for the combo items.
                if (c.ID == _MainWindow.UserInformation.Contact_ID) {
                    string fname = ScrubString(c.Contact_First_Name.Trim());
                    string lname = ScrubString(c.Contact_Last_Name.Trim());
                    userContact = string.Format("{0} {1}", fname, lname);
                    break;
                }
            }
            // j tracks the item index; if no item matches, the selection stays as set by clearing.
            int j = 0;
            foreach (object userc in this.cbDistributorContact.Items) {
                if (userc.ToString().ToUpper() == userContact.ToUpper()) {
                    this.cbDistributorContact.SelectedIndex = j;
                    break;
                }
                j++;
            }
        }

        private void PopulateCbContacts(string selectedCompany) {
            if (_MainWindow.DistributorContacts.ContainsKey(selectedCompany)) {
                this.cbDistributorContact.Items.Clear();
                // Contacts are listed in last-name order.
                var sortedContacts = from DistributorContactExt contact in _MainWindow.DistributorContacts[selectedCompany] orderby contact.Contact_Last_Name select contact;
                foreach (DistributorContactExt c in sortedContacts) {
                    string name = string.Format("{0} {1}", c.Contact_First_Name, c.Contact_Last_Name);
                    this.cbDistributorContact.Items.Add(name);
                }
            }
        }


        private void AdjustMinHeightForKCD() {
        }


        /// <summary>
        /// Returns the first company in dictionary enumeration order whose abbreviation matches
        /// exactly, skipping one company by name; with no match, a new default instance is returned
        /// rather than null.
        /// </summary>
        public DistributorCompanyExt GetDistributorFromAbbrev(string abbrev) {
            DistributorCompanyExt result = new DistributorCompanyExt(); //default
            foreach (KeyValuePair<string, DistributorCompanyExt> kv in _MainWindow.DistributorCompanies) {
                if (kv.Value.Company_Name == "Belrerio Craft, Inc.") {
                } else if (kv.Value.Company_Name_Abbrev == abbrev) {
                    result = kv.Value;
                    break;
                }
            }
            return result;
        }
        #endregion
    }
}
