/*
 * Lets the user pick a report period, either by month and year or by an explicit from/to date
 * range, and on submit writes that period into the date search controls of a
 * ManagePurchaseRequests window and runs its search. Both constructors read the SQL server time to
 * preselect the current month, seed the calendars and fill the year list; they differ only in
 * which parent window they store. The month, year, checkbox and calendar handlers keep the two
 * calendars and the date text boxes in step. SubmitBtn_Click reads them, sets SubmitClicked when
 * it set up a search, and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using Calendar = System.Windows.Controls.Calendar;
using PurchaseManager.UI.Forms;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Reports
{
    public partial class ReportDataSelector : Window
    {
        /// <summary>
        /// Only one of these is set, depending on which constructor ran; SubmitBtn_Click works
        /// through _MPR.
        /// </summary>
        private ManagePurchaseRequests _MPR;
        private ManagePurchaseRequests2 _MPR2;
        /// <summary>
        /// Server clock read once at construction; it fixes the default month, the calendar
        /// defaults and the newest year offered.
        /// </summary>
        private DateTime _ServerTime;

        /// <summary>
        /// The caller can read this after the window closes to tell a submitted period from a
        /// cancelled one; within this class only the two search branches of SubmitBtn_Click set it.
        /// </summary>
        public bool SubmitClicked 
        { 
            get => _SubmitClicked; 
            set => _SubmitClicked = value; 
        }

        private bool _SubmitClicked = false;

        public ReportDataSelector(ManagePurchaseRequests mpr, string title)
        {
            InitializeComponent();
            _MPR = mpr;
            Title = title;

            DateRangeStack.Visibility = Visibility.Hidden;
            _ServerTime = GALMELIN_Operations.GetSQLServerTime();
            // The month combo's index doubles as the month number (1 for January); the handlers
            // below treat index 0 as no month.
            MonthSelectionCb.SelectedIndex = _ServerTime.Month;

            
            Sold_From_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
            // The defaults span the first day of the current month to 31 December of the current
            // year.
            Sold_From_Calendar.SelectedDate = new DateTime(_ServerTime.Year, _ServerTime.Month, 1);
            Sold_From_Calendar.DisplayDate = new DateTime(_ServerTime.Year, _ServerTime.Month, 1);

            Sold_To_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
            Sold_To_Calendar.SelectedDate = new DateTime(_ServerTime.Year, 12, 31);
            Sold_To_Calendar.DisplayDate = new DateTime(_ServerTime.Year, 12, 31);

            PopulateYearSelectionCb();
        }

        public ReportDataSelector(ManagePurchaseRequests2 mpr2, string title)
        {
            InitializeComponent();
            _MPR2 = mpr2;
            Title = title;

            DateRangeStack.Visibility = Visibility.Hidden;
            _ServerTime = GALMELIN_Operations.GetSQLServerTime();
            MonthSelectionCb.SelectedIndex = _ServerTime.Month;


            Sold_From_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
            Sold_From_Calendar.SelectedDate = new DateTime(_ServerTime.Year, _ServerTime.Month, 1);
            Sold_From_Calendar.DisplayDate = new DateTime(_ServerTime.Year, _ServerTime.Month, 1);

            Sold_To_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
            Sold_To_Calendar.SelectedDate = new DateTime(_ServerTime.Year, 12, 31);
            Sold_To_Calendar.DisplayDate = new DateTime(_ServerTime.Year, 12, 31);

            PopulateYearSelectionCb();
        }

        /// <summary>
        /// The month handler is attached only after the window has rendered, so the SelectedIndex
        /// assignment in the constructor does not run it through this subscription.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            MonthSelectionCb.SelectionChanged += MonthSelectionCb_SelectionChanged;
        }

        /// <summary>
        /// Lists years newest first, from the server year down to 2020; a server year of 2023 gives
        /// 2023, 2022, 2021, 2020, and a server year of 2020 or earlier adds nothing. Index 0 then
        /// selects the newest year.
        /// </summary>
        private void PopulateYearSelectionCb()
        {
            YearSelectionCb.Items.Clear();
            int startYear = _ServerTime.Year;

            if (_ServerTime.Year > 2020)
            {
                for (int y = startYear; y >= 2020; y--)
                {
                    YearSelectionCb.Items.Add(y);
                }
            }

            YearSelectionCb.SelectedIndex = 0;
        }

        /// <summary>
        /// Checking DateRangeCb hides the explicit range inputs and sets the calendars to cover the
        /// whole selected month. The null check covers the handler running before
        /// InitializeComponent has assigned DateRangeStack.
        /// </summary>
        private void DateRangeCb_Checked(object sender, RoutedEventArgs e)
        {
            if (DateRangeStack != null)
            {
                DateRangeStack.Visibility = Visibility.Hidden;

                // A failed parse leaves selectedYear at 0, while DateTime.DaysInMonth and the
                // DateTime constructor need a year of at least 1 and a month index from 1 to 12.
                int.TryParse(YearSelectionCb.SelectionBoxItem.ToString(), out int selectedYear);

                // For February of a leap year this gives 29, so the to-date becomes the 29th.
                int daysInMonth = DateTime.DaysInMonth(selectedYear, MonthSelectionCb.SelectedIndex);

                Sold_From_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
                Sold_From_Calendar.SelectedDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);
                Sold_From_Calendar.DisplayDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);

                Sold_To_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
                Sold_To_Calendar.SelectedDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, daysInMonth);
                Sold_To_Calendar.DisplayDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, daysInMonth);
            }
        }

        /// <summary>
        /// Unchecking shows the range inputs and seeds both calendars with the first and last days
        /// of the selected month, which the user can then change. This only runs once a year is
        /// selected.
        /// </summary>
        private void DateRangeCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DateRangeStack != null && YearSelectionCb.SelectedIndex != -1)
            {
                DateRangeStack.Visibility = Visibility.Visible;
                int.TryParse(YearSelectionCb.SelectionBoxItem.ToString(), out int selectedYear);

                int daysInMonth = DateTime.DaysInMonth(selectedYear, MonthSelectionCb.SelectedIndex);

                Sold_From_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
                Sold_From_Calendar.SelectedDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);
                Sold_From_Calendar.DisplayDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);

                Sold_To_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
                Sold_To_Calendar.SelectedDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, daysInMonth);
                Sold_To_Calendar.DisplayDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, daysInMonth);

            }
        }

        /// <summary>
        /// Writes the picked date into FromDateTb month first and closes the calendar. In en-US,
        /// ToShortDateString already gives month/day/year; other cultures get the same order built
        /// by hand, so 5 March becomes "3/5/" followed by the year, which is the form
        /// SubmitBtn_Click passes on. The cast needs SelectedDate to hold a value.
        /// </summary>
        private void Sold_From_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar)
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                Calendar cal = sender as Calendar;

                if (ci.ToString().ToUpper() == "EN-US")
                {
                    DateTime selectedDate = (DateTime)cal.SelectedDate;
                    FromDateTb.Text = selectedDate.ToShortDateString();
                    cal.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime selectedDate = (DateTime)cal.SelectedDate;
                    FromDateTb.Text = string.Format("{0}/{1}/{2}", selectedDate.Month, selectedDate.Day, selectedDate.Year);
                    cal.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Same as the from-calendar handler, but fills ToDateTb.
        /// </summary>
        private void Sold_To_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar)
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                Calendar cal = sender as Calendar;

                if (ci.ToString().ToUpper() == "EN-US")
                {
                    DateTime selectedDate = (DateTime)cal.SelectedDate;
                    ToDateTb.Text = selectedDate.ToShortDateString();
                    cal.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime selectedDate = (DateTime)cal.SelectedDate;
                    ToDateTb.Text = string.Format("{0}/{1}/{2}", selectedDate.Month, selectedDate.Day, selectedDate.Year);
                    cal.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Switches the calendar between Collapsed and Visible; a calendar in the Hidden state is
        /// left unchanged.
        /// </summary>
        private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {

            if (Sold_From_Calendar.Visibility == Visibility.Collapsed)
                Sold_From_Calendar.Visibility = Visibility.Visible;
            else if (Sold_From_Calendar.Visibility == Visibility.Visible)
                Sold_From_Calendar.Visibility = Visibility.Collapsed;

        }

        private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
           
            if (Sold_To_Calendar.Visibility == Visibility.Collapsed)
                Sold_To_Calendar.Visibility = Visibility.Visible;
            else if (Sold_To_Calendar.Visibility == Visibility.Visible)
                Sold_To_Calendar.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Index 0 is skipped because it is not a month. The from-date moves to the first of the
        /// chosen month, while the to-date goes to 31 December of the chosen year rather than the
        /// end of that month. Convert.ToInt32 throws if the selected year text is not a number.
        /// </summary>
        private void MonthSelectionCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MonthSelectionCb.SelectedIndex < 1)
                return;

            int selectedYear = Convert.ToInt32(YearSelectionCb.SelectionBoxItem.ToString());

            Sold_From_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
            Sold_From_Calendar.SelectedDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);
            Sold_From_Calendar.DisplayDate = new DateTime(selectedYear, MonthSelectionCb.SelectedIndex, 1);

            Sold_To_Calendar.SelectionMode = CalendarSelectionMode.SingleDate;
            Sold_To_Calendar.SelectedDate = new DateTime(selectedYear, 12, 31);
            Sold_To_Calendar.DisplayDate = new DateTime(selectedYear, 12, 31);
        }

        /// <summary>
        /// Both search branches turn on the parent window's date search, pick its date option 0,
        /// check its sort order and pick line option 6 before searching from page 1.
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            string year = YearSelectionCb.SelectionBoxItem.ToString();
            int.TryParse(year, out int selectedYear);

            // Month mode rebuilds the range from the month index and year; month 4 gives "4/1/"
            // and "4/30/", each followed by the year.
            if (DateRangeCb.IsChecked == true && MonthSelectionCb.SelectedIndex > 0 && YearSelectionCb.SelectedIndex != -1)
            {
                _MPR.DateSearchCb.IsChecked = true;
                _MPR.DateSelectionCb.SelectedIndex = 0;
                _MPR.FromDateTb.Text = string.Format("{0}/1/{1}", MonthSelectionCb.SelectedIndex, year);
                _MPR.ToDateTb.Text = string.Format("{0}/{1}/{2}", MonthSelectionCb.SelectedIndex, (DateTime.DaysInMonth(selectedYear, MonthSelectionCb.SelectedIndex)), year);
                _MPR.SortOrderCb.IsChecked = true;
                _MPR.LinesCb.SelectedIndex = 6;

                // With a status filter set, the search runs first and the filter is reset to index
                // 0 afterwards.
                if (_MPR.StatusFilterCb.SelectedIndex != 0)
                {
                    _MPR.PageNumber = 1;
                    _MPR.ProjectSearch(1);
                    _MPR.StatusFilterCb.SelectedIndex = 0;
                }
                else
                {
                    _MPR.PageNumber = 1;
                    _MPR.ProjectSearch(1);
                }
                
                SubmitClicked = true;
            }
            else if (DateRangeCb.IsChecked == false && MonthSelectionCb.SelectedIndex > 0)
            {
                // Range mode copies the from and to text boxes, which the calendar handlers fill
                // month first.
                _MPR.DateSearchCb.IsChecked = true;
                _MPR.DateSelectionCb.SelectedIndex = 0;
                _MPR.FromDateTb.Text = FromDateTb.Text;
                _MPR.ToDateTb.Text = ToDateTb.Text;
                _MPR.SortOrderCb.IsChecked = true;
                _MPR.LinesCb.SelectedIndex = 6;
                
                // Here a set status filter is only reset to index 0, and this method does not call
                // ProjectSearch; with no filter set, the search runs from page 1.
                if (_MPR.StatusFilterCb.SelectedIndex != 0)
                    _MPR.StatusFilterCb.SelectedIndex = 0;
                else
                {
                    _MPR.PageNumber = 1;
                    _MPR.ProjectSearch(1);
                }
                
                SubmitClicked = true;
            }

            // The window closes whether or not a branch ran, so SubmitClicked is how the caller
            // tells the two cases apart.
            this.Close();
        }
    }
}
