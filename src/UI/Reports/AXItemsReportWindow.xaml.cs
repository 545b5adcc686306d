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
    /// The AX items of the ItemsSyncs file (ManageBOMs.AXItemsDictionary), filtered by item ID or
    /// name, and copied to the clipboard.
    /// </summary>
    public partial class AXItemsReportWindow : Window
    {
        private MainWindow _MainWindow = null;
        private List<AXItems> _Shown = new List<AXItems>();

        public AXItemsReportWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            if (ManageBOMs.AXItemsDictionary.Count == 0) ManageBOMs.ReadDataIntoAXItemsDictionary(PDU.Instance.ZalviRiaItemsSyncPath, "All");
            ShowItems();
        }

        private void ShowItems()
        {
            string filter = FilterTb.Text.Trim().ToUpper();
            _Shown = ManageBOMs.AXItemsDictionary.Values.Where(i => filter == string.Empty || i.ItemId.ToUpper().Contains(filter) || i.ItemName.ToUpper().Contains(filter)).OrderBy(i => i.ItemId).ToList();
            ItemsGrid.ItemsSource = _Shown;
            StatusTb.Text = string.Format("{0} of {1} items", _Shown.Count, ManageBOMs.AXItemsDictionary.Count);
        }

        private void FilterTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) ShowItems();
        }

        private void FilterBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowItems();
        }

        private void ReloadBtn_Click(object sender, RoutedEventArgs e)
        {
            ManageBOMs.ReadDataIntoAXItemsDictionary(PDU.Instance.ZalviRiaItemsSyncPath, "All");
            ShowItems();
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Item ID\tItem Name\tSales Price\tCost Price\tDate File Generated\tProduct Dimension Group\tConfiguration Technology");
            foreach (AXItems item in _Shown)
                sb.AppendLine(string.Join("\t", item.ItemId, item.ItemName, item.SalesPrice, item.CostPrice, item.DateFileGenerated, item.ProductDimensionGroup, item.ConfigurationTechnology));
            Clipboard.SetText(sb.ToString());
        }
    }
}
