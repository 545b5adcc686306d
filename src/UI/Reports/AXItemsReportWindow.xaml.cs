/*
 * Shows the AX items in a grid sorted by item ID, filling the shared ManageBOMs.AXItemsDictionary
 * from the ItemsSyncs path only while it is empty.
 */
using System.Linq;
using System.Windows;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Forms;

namespace PurchaseManager.UI.Reports
{
    /// <summary>
    /// The AX items of the ItemsSyncs file (ManageBOMs.AXItemsDictionary).
    /// </summary>
    public partial class AXItemsReportWindow : Window
    {
        private MainWindow _MainWindow = null;

        public AXItemsReportWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            // The reader's return value is not used; the grid and the count below read the
            // dictionary after the call.
            if (ManageBOMs.AXItemsDictionary.Count == 0) ManageBOMs.ReadDataIntoAXItemsDictionary(PDU.Instance.ZalviRiaItemsSyncPath, "All");
            ItemsGrid.ItemsSource = ManageBOMs.AXItemsDictionary.Values.OrderBy(i => i.ItemId).ToList();
            StatusTb.Text = string.Format("{0} items", ManageBOMs.AXItemsDictionary.Count);
        }
    }
}
