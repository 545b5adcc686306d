using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Reports;
using PurchaseManager.Utilities;
using SQLTables;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Finds purchase requests by company, project, purchase ID, rep, status and a date range (of
    /// the date chosen in DateSelectionCb), a page at a time. In "Process" mode full processors
    /// also update parts and back-orders. The shipped purchases and purchase data report
    /// selectors fill the date filters and search.
    /// </summary>
    public partial class ManagePurchaseRequests : Window
    {
        private const string _TableName = "Purchases";
        private MainWindow _MainWindow = null;
        private string _Mode = "Manage";
        private List<PurchasesExt> _Purchases = new List<PurchasesExt>();
        private List<PurchasesExt> _PageItems = new List<PurchasesExt>();
        private List<string> _Statuses = new List<string>();
        private bool _Populating = false;

        private int _PageNumber = 1;
        /// <summary>
        /// The page shown, from 1.
        /// </summary>
        public int PageNumber
        {
            get { return _PageNumber; }
            set { _PageNumber = value; }
        }

        /// <summary>
        /// mode is "Manage" (find and report) or "Process" (also parts and back-orders).
        /// </summary>
        public ManagePurchaseRequests(MainWindow mw, string mode)
        {
            InitializeComponent();
            _MainWindow = mw;
            _Mode = mode;

            Title = _Mode == "Process" ? "Process Purchase Requests" : "Manage Purchase Requests";
            // Parts and back-orders change the purchase; the parts window itself closes for anyone
            // but a full processor.
            ProcessStack.Visibility = _Mode == "Process" && _MainWindow.UserPermissions.ProcessPurchaseRequests == (int)PermissionLevel.Enabled ? Visibility.Visible : Visibility.Collapsed;

            // Index 0 is "Any"; the statuses follow in the order the table gives them.
            _Populating = true;
            List<StatusType> statusTypes = GALMELIN_Quavivan.GetStatusTypesFromDatabase() ?? new List<StatusType>();
            _Statuses = statusTypes.Select(s => s.InternalStatus).Where(s => s != string.Empty).Distinct().ToList();
            StatusFilterCb.Items.Add("Any");
            foreach (string status in _Statuses) StatusFilterCb.Items.Add(status);
            StatusFilterCb.SelectedIndex = 0;
            _Populating = false;

            ProjectSearch(1);
        }

        #region Search

        private int PageSize
        {
            get
            {
                int lines;
                string item = LinesCb.SelectedItem is ComboBoxItem cbi ? cbi.Content.ToString() : "All";
                return int.TryParse(item, out lines) ? lines : int.MaxValue;
            }
        }

        private static DateTime ReadDate(string text)
        {
            DateTime date;
            if (DateTime.TryParse(text.Trim(), CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.None, out date)) return date;
            return new DateTime();
        }

        /// <summary>
        /// Reads the purchases that match the filters and shows the page pageNumber. A project name
        /// given here stands in for the one in ProjectNameTb.
        /// </summary>
        public void ProjectSearch(int pageNumber, string projectName = "")
        {
            string status = StatusFilterCb.SelectedIndex > 0 ? StatusFilterCb.SelectedItem.ToString() : string.Empty;
            string project = projectName != string.Empty ? projectName : ProjectNameTb.Text.Trim();

            // Without the date filter both bounds stay default, which the search reads as no range.
            DateTime fromDate = new DateTime();
            DateTime toDate = new DateTime();
            string dateSort = string.Empty;
            if (DateSearchCb.IsChecked == true)
            {
                fromDate = ReadDate(FromDateTb.Text);
                toDate = ReadDate(ToDateTb.Text);
                if (toDate != new DateTime()) toDate = toDate.Date.AddDays(1).AddTicks(-1);
                dateSort = DateSelectionCb.SelectedItem is ComboBoxItem cbi ? cbi.Content.ToString() : string.Empty;
            }

            List<PurchasesExt> list = GALMELIN_Operations.GetPurchaseByCompanyName(_TableName, "Date", CompanyNameTb.Text.Trim(), ShowTestsCb.IsChecked == true,
                                                                                  project, PurchaseIDTb.Text.Trim(), RepNameTb.Text.Trim(), "", "", "", "",
                                                                                  status, fromDate, toDate, dateSort, false, false);
            if (list == null)
            {
                StatusTb.Text = "Unable to connect to the database server.";
                list = new List<PurchasesExt>();
            }

            _Purchases = SortOrderCb.IsChecked == true ? list.OrderByDescending(p => p.DateTime).ToList() : list.OrderBy(p => p.DateTime).ToList();
            ShowPage(pageNumber);
        }

        private void ShowPage(int pageNumber)
        {
            int pageSize = PageSize;
            int pageCount = pageSize == int.MaxValue ? 1 : Math.Max(1, (int)Math.Ceiling(_Purchases.Count / (double)pageSize));
            PageNumber = Math.Min(Math.Max(1, pageNumber), pageCount);

            _PageItems = pageSize == int.MaxValue ? _Purchases : _Purchases.Skip((PageNumber - 1) * pageSize).Take(pageSize).ToList();
            PurchasesGrid.ItemsSource = _PageItems;
            PageTb.Text = string.Format("Page {0} of {1}", PageNumber, pageCount);
            StatusTb.Text = string.Format("{0} purchases, total {1:C}", _Purchases.Count, _Purchases.Sum(p => p.PurchaseTotal));
        }

        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                PageNumber = 1;
                ProjectSearch(1);
            }
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            PageNumber = 1;
            ProjectSearch(1);
        }

        private void StatusFilterCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_Populating || !IsLoaded) return;
            PageNumber = 1;
            ProjectSearch(1);
        }

        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded) ShowPage(1);
        }

        private void NavigationBtn_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as Button).Tag.ToString())
            {
                case "First": ShowPage(1); break;
                case "Previous": ShowPage(PageNumber - 1); break;
                case "Next": ShowPage(PageNumber + 1); break;
                case "Last": ShowPage(int.MaxValue); break;
            }
        }

        #endregion

        #region Actions

        private void ShippedPurchasesBtn_Click(object sender, RoutedEventArgs e)
        {
            ShippedPurchasesSelector selector = new ShippedPurchasesSelector(this);
            selector.ShowDialog();
        }

        /// <summary>
        /// The report selector fills the date filters and searches; the purchases found then go
        /// to the purchases dashboard's data report.
        /// </summary>
        private void PurchaseDataReportBtn_Click(object sender, RoutedEventArgs e)
        {
            ReportDataSelector selector = new ReportDataSelector(this, "Purchase Data Report");
            selector.ShowDialog();
            if (selector.SubmitClicked) PurchasesDashboard.PurchaseDataReport(_Purchases);
        }

        /// <summary>
        /// Opens the window the button names for the selected purchase; the back-order buttons
        /// name the back-order mode in their Tag. The parts window leaves the freight final to
        /// its caller, which stores it when the parts were saved.
        /// </summary>
        private void PurchaseWindowBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!(PurchasesGrid.SelectedItem is PurchasesExt purchase)) return;

            Button btn = sender as Button;
            switch (btn.Name)
            {
                case "UpdatePartsBtn":
                    UpdatePartsWindow upw = new UpdatePartsWindow(_MainWindow, purchase, purchase.FreightFinal.ToString());
                    upw.ShowDialog();
                    if (upw.Save) GALMELIN_Operations.UpdateTableField(_TableName, "FreightFinal", upw.FreightFinal, "PurchaseID", purchase.PurchaseID);
                    break;
                case "AttachmentsBtn": new UpdatePurchaseAttachments(_MainWindow, purchase).ShowDialog(); break;
                case "TimeStampsBtn": new TimeStampsWindow(purchase, _MainWindow).ShowDialog(); break;
                default: new BackorderWindow(_MainWindow, purchase, (BackorderMode)Enum.Parse(typeof(BackorderMode), btn.Tag.ToString())).ShowDialog(); break;
            }
            ProjectSearch(PageNumber);
        }

        /// <summary>
        /// Graphs the purchases found, counted and totalled by month.
        /// </summary>
        private void PurchasesGraphBtn_Click(object sender, RoutedEventArgs e)
        {
            var months = _Purchases.GroupBy(p => new DateTime(p.DateTime.Year, p.DateTime.Month, 1)).ToList();
            new GraphWindow(months.ToDictionary(g => g.Key, g => g.Count()), months.ToDictionary(g => g.Key, g => g.Sum(p => p.PurchaseTotal))).Show();
        }

        #endregion
    }
}
