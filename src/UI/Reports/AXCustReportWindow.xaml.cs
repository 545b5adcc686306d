/*
 * Shows the AX customers in a grid sorted by account number. The CustSyncs.csv file is read only
 * while the shared ManageDistributorData.AXCustomersDictionary is empty, so a dictionary that is
 * already filled is shown as it is.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Forms;

namespace PurchaseManager.UI.Reports
{
    /// <summary>
    /// The AX customers of the CustSyncs file (ManageDistributorData.AXCustomersDictionary).
    /// </summary>
    public partial class AXCustReportWindow : Window
    {
        public AXCustReportWindow()
        {
            InitializeComponent();

            if (ManageDistributorData.AXCustomersDictionary.Count == 0)
            {
                Dictionary<string, AXCustomer> customers = ManageDistributorData.ReadDataIntoAXCustomersDictionary(PDU.Instance.ZalviRiaCustSyncPath, "CustSyncs.csv");
                // A null result leaves the empty dictionary in place, so the grid has no rows and
                // the status reads "0 customers".
                if (customers != null) ManageDistributorData.AXCustomersDictionary = customers;
            }
            CustomersGrid.ItemsSource = ManageDistributorData.AXCustomersDictionary.Values.OrderBy(c => c.AccountNum).ToList();
            StatusTb.Text = string.Format("{0} customers", ManageDistributorData.AXCustomersDictionary.Count);
        }
    }
}
