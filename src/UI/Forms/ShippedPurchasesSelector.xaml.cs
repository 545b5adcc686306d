/*
 * Lets the user pick either a whole month of a year or a custom from/to range, and pushes the
 * choice into the search controls of a ManagePurchaseRequests window before running its search.
 * Both constructors seed the month, year and both calendars from one time value fetched at open,
 * stored in _ServerTime. The checkbox handlers and the month handler keep the calendars in step
 * with the combos. Each calendar writes its date into a text box in month/day/year form.
 * SubmitBtn_Click reads either the combos or those text boxes, then closes the window.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ShippedPurchasesSelector.xaml
    /// </summary>
    public partial class ShippedPurchasesSelector : Window
    {
        /// <summary>
        /// Owner window whose search controls SubmitBtn_Click fills in and whose ProjectSearch it
        /// calls.
        /// </summary>
        ManagePurchaseRequests _MPR;
        ManagePurchaseRequests2 _MPR2;
        /// <summary>
        /// Time from GALMELIN_Operations.GetSQLServerTime, read once per window, so every default
        /// date here comes from that call and not the local clock.
        /// </summary>
        DateTime _ServerTime;
        public ShippedPurchasesSelector(ManagePurchaseRequests mpr)
        {
            InitializeComponent();
            this._MPR = mpr;
            DateRangeStack.Visibility = Visibility.Hidden;
            _ServerTime = PurchaseManager.Utilities.GALMELIN_Operations.GetSQLServerTime();

            // The month combo's index is the month number, so March selects index 3 and index 0 is
            // treated elsewhere as no month chosen.
            MonthSelectionCb.SelectedIndex = _ServerTime.Month;
            
            Sold_From_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
            Sold_From_Calendar.SelectedDate = new DateTime(_ServerTime.Year, _ServerTime.Month, 1);
            Sold_From_Calendar.DisplayDate = new DateTime(_ServerTime.Year, _ServerTime.Month, 1);
            
            Sold_To_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
            // The default range end is 31 December of the current year, not the end of the
            // selected month.
            Sold_To_Calendar.SelectedDate = new DateTime(_ServerTime.Year, 12, 31);
            Sold_To_Calendar.DisplayDate = new DateTime(_ServerTime.Year, 12, 31);

            PopulateYearSelectionCb();
        }
        public ShippedPurchasesSelector(ManagePurchaseRequests2 mpr2)
        {
            InitializeComponent();
            this._MPR2 = mpr2;
            DateRangeStack.Visibility = Visibility.Hidden;
            _ServerTime = PurchaseManager.Utilities.GALMELIN_Operations.GetSQLServerTime();

            MonthSelectionCb.SelectedIndex = _ServerTime.Month;
            
            Sold_From_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
            Sold_From_Calendar.SelectedDate = new DateTime(_ServerTime.Year, _ServerTime.Month, 1);
            Sold_From_Calendar.DisplayDate = new DateTime(_ServerTime.Year, _ServerTime.Month, 1);

            Sold_To_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
            Sold_To_Calendar.SelectedDate = new DateTime(_ServerTime.Year, 12, 31);
            Sold_To_Calendar.DisplayDate = new DateTime(_ServerTime.Year, 12, 31);

            PopulateYearSelectionCb();
        }
        private void PopulateYearSelectionCb()
        {
            DateTime todaysDate = _ServerTime;
            // Years are added as plain ints, newest first, so SelectionBoxItem.ToString() later
            // yields digits that int.TryParse can read. In 2023 the list is 2023, 2022, 2021,
            // 2020, and index 0 picks the current year.
            YearSelectionCb.Items.Clear();
            if (todaysDate.Year > 2020)
            {
                int CurrentYear = todaysDate.Year;
                for (int i = CurrentYear; i >= 2020; i--)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = i.ToString();
                    YearSelectionCb.Items.Add(i);
                }
            }
            YearSelectionCb.SelectedIndex = 0;
        }
        private void DateRangeCb_Checked(object sender, RoutedEventArgs e)
        {
            // The null check stops the handler from touching controls when the event fires while
            // the XAML is still loading, before the named element is assigned.
            if (DateRangeStack != null)
            {
                // Checked means whole-month mode: the range panel is hidden, and the calendars
                // still get the first and last day of the chosen month.
                DateRangeStack.Visibility = Visibility.Hidden;
                int selectedYear;
                int.TryParse(YearSelectionCb.SelectionBoxItem.ToString(), out selectedYear);
                // DaysInMonth gives the last day, e.g. February 2024 gives 29, so the range is
                // 2/1/2024 to 2/29/2024.
                int fDaysInMonth = DateTime.DaysInMonth(selectedYear, MonthSelectionCb.SelectedIndex);

                Sold_From_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
                Sold_From_Calendar.SelectedDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);
                Sold_From_Calendar.DisplayDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);

                Sold_To_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
                Sold_To_Calendar.SelectedDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, fDaysInMonth);
                Sold_To_Calendar.DisplayDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, fDaysInMonth);
            }
        }

        private void DateRangeCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecked means custom-range mode. It also needs a selected year, because the year
            // text is parsed for the calendar dates.
            if (DateRangeStack != null && YearSelectionCb.SelectedIndex!=-1)
            {
                DateRangeStack.Visibility = Visibility.Visible;
                int selectedYear;
                int.TryParse(YearSelectionCb.SelectionBoxItem.ToString(), out selectedYear);
                int fDaysInMonth = DateTime.DaysInMonth(selectedYear, MonthSelectionCb.SelectedIndex);

                Sold_From_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
                Sold_From_Calendar.SelectedDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);
                Sold_From_Calendar.DisplayDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);

                Sold_To_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
                Sold_To_Calendar.SelectedDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, fDaysInMonth);
                Sold_To_Calendar.DisplayDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, fDaysInMonth);
            }
        }

        private void Sold_From_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.Calendar)
            {
                CultureInfo currCult = CultureInfo.CurrentCulture;
                var objCall = sender as System.Windows.Controls.Calendar;
                string cultName = currCult.ToString().ToUpper();
                    // Both branches produce month/day/year text. en-US short dates are already in
                    // that order, and any other culture is formatted by hand. For example, 5 March
                    // 2024 becomes "3/5/2024" either way.
                    if (cultName == "EN-US")
                    {
                        FromDateTb.Text = objCall.SelectedDate.Value.ToShortDateString();
                        // Hiding the calendar after a pick makes it act like a drop-down opened by
                        // FromDateCalendarBtn_Click.
                        objCall.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        DateTime selected = objCall.SelectedDate.Value;
                        FromDateTb.Text = string.Format("{0}/{1}/{2}", selected.Month, selected.Day, selected.Year);
                        objCall.Visibility = Visibility.Hidden;
                    }
                }
        }

        private void Sold_To_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.Calendar)
            {
                CultureInfo currCult = CultureInfo.CurrentCulture;
                var objCall = sender as System.Windows.Controls.Calendar;
                string cultName = currCult.ToString().ToUpper();
                // Same month-first formatting as the From calendar, written into ToDateTb.
                if (cultName == "EN-US")
                {
                    ToDateTb.Text = objCall.SelectedDate.Value.ToShortDateString();
                    objCall.Visibility = Visibility.Hidden;
                }
                else
                {
                    DateTime selected = objCall.SelectedDate.Value;
                    ToDateTb.Text = string.Format("{0}/{1}/{2}", selected.Month, selected.Day, selected.Year);
                    objCall.Visibility = Visibility.Hidden;
                }
            }
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            string selectedYearText = YearSelectionCb.SelectionBoxItem.ToString();
            int selectedYear;
            int.TryParse(selectedYearText, out selectedYear);
            // Month mode builds the range from the combos. Month 2 with year 2024 gives "2/1/2024"
            // to "2/29/2024".
            if (DateRangeCb.IsChecked == true && MonthSelectionCb.SelectedIndex > 0 && YearSelectionCb.SelectedIndex!=-1)
            {
                // Both branches set the same fixed indexes and checkboxes on the owner before
                // searching.
                _MPR.DateSearchCb.IsChecked = true;
                _MPR.DateSelectionCb.SelectedIndex = 4;
                _MPR.FromDateTb.Text = string.Format("{0}/1/{1}", MonthSelectionCb.SelectedIndex, selectedYearText);
                _MPR.ToDateTb.Text = string.Format("{0}/{1}/{2}", MonthSelectionCb.SelectedIndex, DateTime.DaysInMonth(selectedYear, MonthSelectionCb.SelectedIndex), selectedYearText);
                _MPR.SortOrderCb.IsChecked = true;
                _MPR.LinesCb.SelectedIndex = 6;
                // When the status filter is not yet 15, the search runs at page 1 first and the
                // filter is switched afterwards. Otherwise the search runs with the filter
                // unchanged.
                if (_MPR.StatusFilterCb.SelectedIndex != 15)
                {
                    _MPR.PageNumber = 1;
                    _MPR.ProjectSearch(1,"");
                    _MPR.StatusFilterCb.SelectedIndex = 15;
                }
                else
                {
                    _MPR.PageNumber = 1;
                    _MPR.ProjectSearch(1, "");
                }
            }else if(DateRangeCb.IsChecked == false && MonthSelectionCb.SelectedIndex > 0)
            {
                _MPR.DateSearchCb.IsChecked = true;
                _MPR.DateSelectionCb.SelectedIndex = 4;
                _MPR.FromDateTb.Text = FromDateTb.Text;
                _MPR.ToDateTb.Text = ToDateTb.Text;
                _MPR.SortOrderCb.IsChecked = true;
                _MPR.LinesCb.SelectedIndex = 6;
                // Here, when the filter differs from 15, only the filter index is changed and no
                // search is called directly from this method.
                if(_MPR.StatusFilterCb.SelectedIndex != 15)
                    _MPR.StatusFilterCb.SelectedIndex = 15;
                else
                {
                    _MPR.PageNumber = 1;
                    _MPR.ProjectSearch(1, "");
                }
            }
            // The window closes even when neither branch ran, for example when no month is
            // selected.
            Close();
        }

        private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the From calendar between shown and hidden on each click.
            if (Sold_From_Calendar.Visibility != Visibility.Visible)
                Sold_From_Calendar.Visibility = Visibility.Visible;
            else if (Sold_From_Calendar.Visibility == Visibility.Visible)
                Sold_From_Calendar.Visibility = Visibility.Hidden;
        }

        private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the To calendar the same way.
            if (Sold_To_Calendar.Visibility != Visibility.Visible)
                Sold_To_Calendar.Visibility = Visibility.Visible;
            else if (Sold_To_Calendar.Visibility == Visibility.Visible)
                Sold_To_Calendar.Visibility = Visibility.Hidden;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Subscribing only after the first render means setting SelectedIndex in the
            // constructors does not reach the handler through this subscription.
            MonthSelectionCb.SelectionChanged += MonthSelectionCb_SelectionChanged;
        }

        private void MonthSelectionCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the no-month entry, so it leaves the calendars as they are.
            if (MonthSelectionCb.SelectedIndex < 1)
                return;

            // Convert.ToInt32 throws if the year box shows nothing numeric, unlike the TryParse
            // calls elsewhere.
            int YearSelection = Convert.ToInt32(YearSelectionCb.SelectionBoxItem.ToString());

            Sold_From_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
            Sold_From_Calendar.SelectedDate = new DateTime(YearSelection, MonthSelectionCb.SelectedIndex, 1);
            Sold_From_Calendar.DisplayDate = new DateTime(YearSelection, MonthSelectionCb.SelectedIndex, 1);

            Sold_To_Calendar.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
            // The To date is set to 31 December of the selected year, while the From date moves to
            // the first of the chosen month.
            Sold_To_Calendar.SelectedDate = new DateTime(YearSelection, 12, 31);
            Sold_To_Calendar.DisplayDate = new DateTime(YearSelection, 12, 31);
        }
    }
}
