using System;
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
    /// Lists the PlayViewer users, all of them or those matching a name, within a date range.
    /// </summary>
    public partial class PVUsersWindow : Window
    {
        private string _TableName = "PlayViewerUsers";
        private MainWindow _MainWindow = null;
        private List<PlayViewerUser> _Results = new List<PlayViewerUser>();

        public PVUsersWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            FromDatePicker.SelectedDate = DateTime.Today.AddMonths(-1);
            ToDatePicker.SelectedDate = DateTime.Today;
            Search();
        }

        private void Search()
        {
            // Without the date filter both dates are MinValue, which the lookup reads as no range.
            DateTime fromDate = DateTime.MinValue;
            DateTime toDate = DateTime.MinValue;
            if (DateSearchCb.IsChecked == true && FromDatePicker.SelectedDate.HasValue && ToDatePicker.SelectedDate.HasValue)
            {
                fromDate = FromDatePicker.SelectedDate.Value.Date;
                toDate = ToDatePicker.SelectedDate.Value.Date.AddDays(1).AddTicks(-1);
            }

            string name = SearchTb.Text.Trim();
            if (name == string.Empty && fromDate == DateTime.MinValue)
                _Results = GALMELIN_Operations.GetAllPlayViewerUsers(_TableName) ?? new List<PlayViewerUser>();
            else
                _Results = GALMELIN_Operations.GetPlayViewerUser(_TableName, name, fromDate, toDate) ?? new List<PlayViewerUser>();
            // The most recent entries come first.
            _Results = _Results.OrderByDescending(u => u.DateTime).ToList();
            UsersGrid.ItemsSource = _Results;
            StatusTb.Text = string.Format("{0} records", _Results.Count);
        }

        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) Search();
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Puts the listed records on the clipboard as tab-separated lines with a header line.
        /// </summary>
        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ID\tDate\tFirst Name\tLast Name\tEmail\tAddress\tCity\tState\tZip Code\tCountry\tFile\tMessage");
            foreach (PlayViewerUser user in _Results)
                sb.AppendLine(string.Join("\t", user.ID, user.Date, user.FirstName, user.LastName, user.Email, user.Address, user.City, user.State, user.ZipCode, user.Country, user.Filename, user.Message));
            Clipboard.SetText(sb.ToString());
        }
    }
}
