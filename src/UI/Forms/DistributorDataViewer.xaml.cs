using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// One distributor company and its contacts. A contact opens in ContactDetailsWindow, which
    /// lets admins update it; admins (ManageDistributorData, or a contact flagged Admin) can add
    /// contacts. The contact list is exported to the clipboard.
    /// </summary>
    public partial class DistributorDataViewer : Window
    {
        private MainWindow _MainWindow = null;
        private string _CompanyName = string.Empty;
        private DistributorCompanyExt _Company = null;
        private DistributorContactExt _UserContact = null;
        private List<DistributorContactExt> _Contacts = new List<DistributorContactExt>();
        private List<DistributorContactExt> _Shown = new List<DistributorContactExt>();
        private bool _AdminRights = false;

        public DistributorDataViewer(MainWindow mw, string companyName)
        {
            InitializeComponent();
            _MainWindow = mw;
            _CompanyName = companyName;

            _Company = GALMELIN_Quavivan.GetDistributorCompanyByName(PDU.Instance.DistributorCompaniesTable, _CompanyName) ?? new DistributorCompanyExt() { Company_Name = _CompanyName };
            _UserContact = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);
            if (_UserContact != null)
            {
                DistributorContactExt contactExt = GALMELIN_Quavivan.GetDistributorContactExt(_UserContact.ID);
                if (contactExt != null) _UserContact.Admin = contactExt.Admin;
            }
            _AdminRights = _MainWindow.UserPermissions.ManageDistributorData == 1 || (_UserContact != null && _UserContact.Admin);
            AddContactBtn.Visibility = _AdminRights ? Visibility.Visible : Visibility.Collapsed;

            Title = string.Format("Distributor Data Viewer - {0}", _CompanyName);
            CompanyNameTb.Text = string.Format("[{0}] {1}", _Company.Company_Name_Abbrev, _Company.Company_Name);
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
            _Shown = _Contacts.Where(c => ShowInactiveCb.IsChecked == true || c.Active != "0")
                              .OrderBy(c => c.Contact_Last_Name).ThenBy(c => c.Contact_First_Name).ToList();
            ContactsGrid.ItemsSource = _Shown;
            StatusTb.Text = string.Format("{0} contacts", _Shown.Count);
        }

        private void OpenContact(DistributorContactExt contact)
        {
            ContactDetailsWindow cdw = new ContactDetailsWindow(_MainWindow, _Company, contact, _UserContact);
            cdw.ShowDialog();
            LoadContacts();
        }

        private void ShowInactiveCb_Click(object sender, RoutedEventArgs e)
        {
            ShowContacts();
        }

        private void OpenContactBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ContactsGrid.SelectedItem is DistributorContactExt contact) OpenContact(contact);
        }

        private void ContactsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ContactsGrid.SelectedItem is DistributorContactExt contact) OpenContact(contact);
        }

        private void AddContactBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_AdminRights) return;

            DistributorContactExt contact = new DistributorContactExt()
            {
                Company_Name = _Company.Company_Name,
                Company_ID = _Company.ID
            };
            OpenContact(contact);
        }

        private void ExportContactsBtn_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join("\t", "First Name", "Last Name", "Position", "Department", "Email", "Phone", "Cell", "Fax", "Address", "City", "State", "Zip", "Country", "Territory"));
            foreach (DistributorContactExt c in _Shown)
                sb.AppendLine(string.Join("\t", c.Contact_First_Name, c.Contact_Last_Name, c.Contact_Position, c.Department, c.Contact_Email, c.Contact_Phone, c.Contact_Cell, c.Contact_Fax, c.Contact_Address, c.Contact_City, c.Contact_State, c.Contact_Zip, c.Contact_Country, c.Territory));
            Clipboard.SetText(sb.ToString());
            StatusTb.Text = string.Format("{0} contacts copied to the clipboard", _Shown.Count);
        }
    }
}
