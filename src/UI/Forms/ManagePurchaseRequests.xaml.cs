using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.UI.Reports;
using PurchaseManager.Utilities;
using SQLTables;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Finds purchase requests by company, project, purchase ID, rep, status and a date range (of
    /// the date chosen in DateSelectionCb), a page at a time, and copies them to the clipboard.
    /// In "Process" mode the status of the selected purchases can be set; users allowed to modify
    /// delivery or install addresses edit those of the selected purchase. The shipped purchases
    /// and purchase data report selectors fill the date filters and search.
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
        /// mode is "Manage" (find and report) or "Process" (also set the status).
        /// </summary>
        public ManagePurchaseRequests(MainWindow mw, string mode)
        {
            InitializeComponent();
            _MainWindow = mw;
            _Mode = mode;

            Title = _Mode == "Process" ? "Process Purchase Requests" : "Manage Purchase Requests";
            SetStatusBtn.Visibility = _Mode == "Process" ? Visibility.Visible : Visibility.Collapsed;
            UpdateDeliveryAddressBtn.Visibility = _MainWindow.UserPermissions.CanModifyDeliveryAddress > 0 ? Visibility.Visible : Visibility.Collapsed;
            UpdateMKAddressBtn.Visibility = UpdateDeliveryAddressBtn.Visibility;
            UpdateInstallAddressBtn.Visibility = _MainWindow.UserPermissions.CanModifyInstallAddress > 0 ? Visibility.Visible : Visibility.Collapsed;
            // Parts and back-orders change the purchase; the parts window itself closes for anyone
            // but a full processor.
            ProcessStack.Visibility = _Mode == "Process" && _MainWindow.UserPermissions.ProcessPurchaseRequests == 1 ? Visibility.Visible : Visibility.Collapsed;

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

        /// <summary>
        /// Sets the status chosen in the prompt on every selected purchase.
        /// </summary>
        private void SetStatusBtn_Click(object sender, RoutedEventArgs e)
        {
            List<PurchasesExt> selected = PurchasesGrid.SelectedItems.OfType<PurchasesExt>().ToList();
            if (selected.Count == 0) return;

            UserPromptWindow upw = new UserPromptWindow("Set Status", new List<FieldType>()
            {
                new FieldType() { Name = "Status", Description = string.Format("Status of {0} purchases", selected.Count), FieldWidth = 200, ValueList = _Statuses, Value = "-1" }
            }, false, true);
            upw.ShowDialog();

            int index;
            if (upw.Cancel || !int.TryParse(upw.Fields["Status"].Value, out index) || index < 0) return;

            foreach (PurchasesExt purchase in selected)
                GALMELIN_Operations.UpdateTableField(_TableName, "Status", _Statuses[index], "PurchaseID", purchase.PurchaseID);
            ProjectSearch(PageNumber);
        }

        private static FieldType AddressField(string name, string description, string value)
        {
            return new FieldType() { Name = name, Description = description, FieldWidth = 300, Value = value ?? string.Empty };
        }

        /// <summary>
        /// Edits the delivery address of the selected purchase, or its maintenance kit address
        /// when the maintenance kit button was pressed.
        /// </summary>
        private void UpdateDeliveryAddressBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!(PurchasesGrid.SelectedItem is PurchasesExt purchase)) return;

            bool maintenanceKit = sender == UpdateMKAddressBtn;
            PurchasesDeliveryExt delivery = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.PurchaseID);
            if (delivery == null) return;

            List<FieldType> fields = maintenanceKit ? new List<FieldType>()
            {
                AddressField("Name", "Location Name", delivery.MKDeliveryName),
                AddressField("Address1", "Address", delivery.MKDeliveryAddress1),
                AddressField("Address2", "Address Line 2", delivery.MKDeliveryAddress2),
                AddressField("City", "City", delivery.MKDeliveryCity),
                AddressField("State", "State", delivery.MKDeliveryState),
                AddressField("Zip", "Zip", delivery.MKDeliveryZip),
                AddressField("Country", "Country", delivery.MKDeliveryCountry),
                AddressField("ContactName", "Contact Name", delivery.MKDeliveryContactName),
                AddressField("ContactPhone", "Contact Phone", delivery.MKDeliveryContactPhone)
            } : new List<FieldType>()
            {
                AddressField("Name", "Location Name", delivery.DeliveryName),
                AddressField("Address1", "Address", delivery.DeliveryAddress1),
                AddressField("Address2", "Address Line 2", delivery.DeliveryAddress2),
                AddressField("City", "City", delivery.DeliveryCity),
                AddressField("State", "State", delivery.DeliveryState),
                AddressField("Zip", "Zip", delivery.DeliveryZip),
                AddressField("Country", "Country", delivery.DeliveryCountry),
                AddressField("ContactName", "Contact Name", delivery.DeliveryContactName),
                AddressField("ContactPhone", "Contact Phone", delivery.DeliveryContactPhone),
                AddressField("Notes", "Delivery Notes", delivery.DeliveryNotes)
            };

            string title = string.Format("{0} Address: {1}", maintenanceKit ? "Maintenance Kit" : "Delivery", purchase.ProjectName);
            UserPromptWindow upw = new UserPromptWindow(title, fields, true, true);
            upw.ShowDialog();
            if (upw.Cancel) return;

            if (maintenanceKit)
            {
                delivery.MKDeliveryName = upw.Fields["Name"].Value;
                delivery.MKDeliveryAddress1 = upw.Fields["Address1"].Value;
                delivery.MKDeliveryAddress2 = upw.Fields["Address2"].Value;
                delivery.MKDeliveryCity = upw.Fields["City"].Value;
                delivery.MKDeliveryState = upw.Fields["State"].Value;
                delivery.MKDeliveryZip = upw.Fields["Zip"].Value;
                delivery.MKDeliveryCountry = upw.Fields["Country"].Value;
                delivery.MKDeliveryContactName = upw.Fields["ContactName"].Value;
                delivery.MKDeliveryContactPhone = upw.Fields["ContactPhone"].Value;
            }
            else
            {
                delivery.DeliveryName = upw.Fields["Name"].Value;
                delivery.DeliveryAddress1 = upw.Fields["Address1"].Value;
                delivery.DeliveryAddress2 = upw.Fields["Address2"].Value;
                delivery.DeliveryCity = upw.Fields["City"].Value;
                delivery.DeliveryState = upw.Fields["State"].Value;
                delivery.DeliveryZip = upw.Fields["Zip"].Value;
                delivery.DeliveryCountry = upw.Fields["Country"].Value;
                delivery.DeliveryContactName = upw.Fields["ContactName"].Value;
                delivery.DeliveryContactPhone = upw.Fields["ContactPhone"].Value;
                delivery.DeliveryNotes = upw.Fields["Notes"].Value;
            }

            string error = GALMELIN_Operations.UpdateDeliveryAddress("PurchasesDelivery", delivery, purchase.PurchaseID, !maintenanceKit, maintenanceKit);
            if (error != string.Empty) MessageBox.Show(error, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void UpdateInstallAddressBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!(PurchasesGrid.SelectedItem is PurchasesExt purchase)) return;

            PurchasesInstall install = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.PurchaseID);
            if (install == null) return;

            string title = string.Format("Install Address: {0}", purchase.ProjectName);
            UserPromptWindow upw = new UserPromptWindow(title, new List<FieldType>()
            {
                AddressField("Name", "Location Name", install.InstallName),
                AddressField("Address1", "Address", install.InstallAddress1),
                AddressField("Address2", "Address Line 2", install.InstallAddress2),
                AddressField("City", "City", install.InstallCity),
                AddressField("State", "State", install.InstallState),
                AddressField("Zip", "Zip", install.InstallZip),
                AddressField("Country", "Country", install.InstallCountry),
                AddressField("ContactName", "Contact Name", install.InstallContactName),
                AddressField("ContactPhone", "Contact Phone", install.InstallContactPhone)
            }, true, true);
            upw.ShowDialog();
            if (upw.Cancel) return;

            install.InstallName = upw.Fields["Name"].Value;
            install.InstallAddress1 = upw.Fields["Address1"].Value;
            install.InstallAddress2 = upw.Fields["Address2"].Value;
            install.InstallCity = upw.Fields["City"].Value;
            install.InstallState = upw.Fields["State"].Value;
            install.InstallZip = upw.Fields["Zip"].Value;
            install.InstallCountry = upw.Fields["Country"].Value;
            install.InstallContactName = upw.Fields["ContactName"].Value;
            install.InstallContactPhone = upw.Fields["ContactPhone"].Value;

            string error = GALMELIN_Operations.UpdateInstallAddress("PurchasesInstall", install, purchase.PurchaseID);
            if (error != string.Empty) MessageBox.Show(error, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ShippedPurchasesBtn_Click(object sender, RoutedEventArgs e)
        {
            ShippedPurchasesSelector selector = new ShippedPurchasesSelector(this);
            selector.ShowDialog();
        }

        /// <summary>
        /// The report selector fills the date filters and searches; the purchases found are then
        /// copied to the clipboard.
        /// </summary>
        private void PurchaseDataReportBtn_Click(object sender, RoutedEventArgs e)
        {
            ReportDataSelector selector = new ReportDataSelector(this, "Purchase Data Report");
            selector.ShowDialog();
            if (selector.SubmitClicked) CopyToClipboard(_Purchases);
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

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            CopyToClipboard(_Purchases);
        }

        private void CopyToClipboard(List<PurchasesExt> purchases)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join("\t", "Date", "Purchase ID", "Status", "Company", "Contact", "Project", "Project #", "PO #", "SO #", "Est. Ship Date", "Adj. Ship Date", "Ship Date", "Purchase Total"));
            foreach (PurchasesExt p in purchases)
                sb.AppendLine(string.Join("\t", p.Date, p.PurchaseID, p.Status, p.CompanyName, p.ContactName, p.ProjectName, p.ProjectNumber, p.ProjectPONum, p.SONumber, p.ProjectEstShipDate, p.AdjShipDate, p.ShipDateTime, p.PurchaseTotal.ToString("C")));
            Clipboard.SetText(sb.ToString());
            StatusTb.Text = string.Format("{0} purchases copied to the clipboard", purchases.Count);
        }

        #endregion
    }
}
