using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Lists the quote requests PlayViewer users sent, all of them or those whose file name holds a
    /// quote number, within a date range.
    /// </summary>
    public partial class PVQuoteRequestsWindow : Window
    {
        private string _TableName = "PlayViewerQuoteRequests";
        private MainWindow _MainWindow = null;
        private List<PlayViewerUser> _Results = new List<PlayViewerUser>();

        public PVQuoteRequestsWindow(MainWindow mw)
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

            _Results = GALMELIN_Operations.GetPlayViewerQuoteRequests(_TableName, SearchTb.Text.Trim(), fromDate, toDate) ?? new List<PlayViewerUser>();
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
    }
}
