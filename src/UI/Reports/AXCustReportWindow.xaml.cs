using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Forms;

namespace PurchaseManager.UI.Reports
{
    /// <summary>
    /// The AX customers of the CustSyncs file (ManageDistributorData.AXCustomersDictionary),
    /// filtered by account number, name, city or state, and copied to the clipboard.
    /// </summary>
    public partial class AXCustReportWindow : Window
    {
        private List<AXCustomer> _Shown = new List<AXCustomer>();

        public AXCustReportWindow()
        {
            InitializeComponent();

            if (ManageDistributorData.AXCustomersDictionary.Count == 0) ReadCustomers();
            ShowCustomers();
        }

        private void ReadCustomers()
        {
            Dictionary<string, AXCustomer> customers = ManageDistributorData.ReadDataIntoAXCustomersDictionary(PDU.Instance.ZalviRiaCustSyncPath, "CustSyncs.csv");
            if (customers != null) ManageDistributorData.AXCustomersDictionary = customers;
        }

        private void ShowCustomers()
        {
            string filter = FilterTb.Text.Trim().ToUpper();
            _Shown = ManageDistributorData.AXCustomersDictionary.Values.Where(c => filter == string.Empty || c.AccountNum.ToUpper().Contains(filter) || c.Name.ToUpper().Contains(filter) || c.City.ToUpper().Contains(filter) || c.State.ToUpper().Contains(filter)).OrderBy(c => c.AccountNum).ToList();
            CustomersGrid.ItemsSource = _Shown;
            StatusTb.Text = string.Format("{0} of {1} customers", _Shown.Count, ManageDistributorData.AXCustomersDictionary.Count);
        }

        private void FilterTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) ShowCustomers();
        }

        private void FilterBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowCustomers();
        }

        private void ReloadBtn_Click(object sender, RoutedEventArgs e)
        {
            ReadCustomers();
            ShowCustomers();
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Account #\tName\tAddress\tStreet\tCity\tState\tZip Code\tCountry\tPhone\tEmail\tCustomer Group\tSales Group\tBlocked");
            foreach (AXCustomer c in _Shown)
                sb.AppendLine(string.Join("\t", c.AccountNum, c.Name, c.Address.Replace("\n", " "), c.Street.Replace("\n", " "), c.City, c.State, c.ZipCode, c.CountryRegionId, c.PhoneLocal, c.Email, c.CustGroup, c.SalesGroup, c.Blocked));
            Clipboard.SetText(sb.ToString());
        }
    }
}
