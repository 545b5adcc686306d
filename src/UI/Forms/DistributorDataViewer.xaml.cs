/*
 * Shows one distributor company and the contacts listed under it. The constructor looks up the
 * company by name and the viewing user's own contact record with its Admin flag, fills the header
 * text, then loads the contacts, and ShowContacts filters and sorts _Contacts into the grid.
 * Opening a contact shows ContactDetailsWindow modally with the company and the viewer's contact.
 * When that window closes, the list is reread from the contacts table, so edits made there show
 * up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// One distributor company and its active contacts. A contact opens in ContactDetailsWindow,
    /// which lets admins update it.
    /// </summary>
    public partial class DistributorDataViewer : Window
    {
        private MainWindow _MainWindow = null;
        private string _CompanyName = string.Empty;
        private DistributorCompanyExt _Company = null;
        private DistributorContactExt _UserContact = null;
        private List<DistributorContactExt> _Contacts = new List<DistributorContactExt>();

        public DistributorDataViewer(MainWindow mw, string companyName)
        {
            InitializeComponent();
            _MainWindow = mw;
            _CompanyName = companyName;

            // An unknown name yields a company holding only that name, so the header lines below
            // still run. Its other fields are whatever a new DistributorCompanyExt holds.
            _Company = GALMELIN_Quavivan.GetDistributorCompanyByName(PDU.Instance.DistributorCompaniesTable, _CompanyName) ?? new DistributorCompanyExt() { Company_Name = _CompanyName };
            _UserContact = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);
            if (_UserContact != null)
            {
                DistributorContactExt contactExt = GALMELIN_Quavivan.GetDistributorContactExt(_UserContact.ID);
                // The Admin flag comes from the record GetDistributorContactExt returns. When that
                // record is null, the flag read with the contact stays as it was.
                if (contactExt != null) _UserContact.Admin = contactExt.Admin;
            }

            Title = string.Format("Distributor Data Viewer - {0}", _CompanyName);
            CompanyNameTb.Text = string.Format("[{0}] {1}", _Company.Company_Name_Abbrev, _Company.Company_Name);
            // Only non-blank address parts are joined: "1 Main St", a blank second line and "Reno"
            // give "1 Main St, Reno", followed by any further parts.
            CompanyAddressTb.Text = string.Join(", ", new[] { _Company.Company_Address, _Company.Company_Address_Line2, _Company.Company_City, _Company.Company_State, _Company.Company_Zip, _Company.Company_Country }.Where(s => !string.IsNullOrWhiteSpace(s)));
            CompanyPhoneTb.Text = string.Format("Phone: {0}   Fax: {1}   Email: {2}   Web: {3}", _Company.Company_Phone, _Company.Company_Fax, _Company.Company_Email, _Company.Company_Website);
            CompanyTerritoriesTb.Text = string.Format("Territories: {0}", _Company.Company_Territories);

            LoadContacts();
        }

        private void LoadContacts()
        {
            _Contacts = GALMELIN_Quavivan.GetDistributorContactsListByCompany(PDU.Instance.DistributorContactsTable, _CompanyName) ?? new List<DistributorContactExt>();
            ShowContacts();
        }

        private void ShowContacts()
        {
            // Every contact whose Active is not exactly "0" is shown, including null or empty
            // values, ordered by last name and then first name. The count in the status text
            // matches this filtered list.
            List<DistributorContactExt> shown = _Contacts.Where(c => c.Active != "0")
                                                         .OrderBy(c => c.Contact_Last_Name).ThenBy(c => c.Contact_First_Name).ToList();
            ContactsGrid.ItemsSource = shown;
            StatusTb.Text = string.Format("{0} contacts", shown.Count);
        }

        private void OpenContact(DistributorContactExt contact)
        {
            ContactDetailsWindow cdw = new ContactDetailsWindow(_MainWindow, _Company, contact, _UserContact);
            cdw.ShowDialog();
            LoadContacts();
        }

        private void OpenContactBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ContactsGrid.SelectedItem is DistributorContactExt contact) OpenContact(contact);
        }

        private void ContactsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ContactsGrid.SelectedItem is DistributorContactExt contact) OpenContact(contact);
        }
    }
}
