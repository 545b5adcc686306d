/*
 * Code-behind handlers for the part quote request window that manage the date-range search
 * controls, launch a feedback tool and copy the loaded part requests to the clipboard. The two
 * calendar handlers write the picked date into the From/To text boxes as month/day/year and then
 * hide their calendar. The date-search checkbox enables or dims the date stack, and when unchecked
 * it resets the range to the current year. The export builds a tab-separated table from
 * _PartRequestLinetems, and it can change record statuses in place while doing so.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for PartsQuoteRequest.xaml
    /// </summary>
    public partial class PartsQuoteRequest : Window
    {
        #region toDateCalendar Methods
        private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only flips between Collapsed and Visible, so a calendar left Hidden stays hidden.
            if (SearchToCalendar.Visibility == Visibility.Collapsed)
                SearchToCalendar.Visibility = Visibility.Visible;
            else if (SearchToCalendar.Visibility == Visibility.Visible)
                SearchToCalendar.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region From/To DatePicker Methods
        private void SearchFromCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.Calendar)
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                System.Windows.Controls.Calendar cal = sender as System.Windows.Controls.Calendar;

                // Compares the culture name case-insensitively by upper-casing it, so "en-US"
                // matches.
                if (ci.ToString().ToUpper() == "EN-US")
                {
                    FromDateTb.Text = cal.SelectedDate.Value.ToShortDateString();
                    cal.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime selected = cal.SelectedDate.Value;
                    // Builds month/day/year by hand so the text box keeps US ordering under any
                    // culture, e.g. 5 March 2024 gives "3/5/2024" rather than a day-first form.
                    FromDateTb.Text = string.Format("{0}/{1}/{2}", selected.Month, selected.Day, selected.Year);
                    // Collapsing the calendar after a pick makes each selection close it, just as
                    // the toggle button would.
                    cal.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void SearchToCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.Calendar)
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                System.Windows.Controls.Calendar cal = sender as System.Windows.Controls.Calendar;

                // Same culture test as the From handler, so both boxes use the same date format.
                if (ci.ToString().ToUpper() == "EN-US")
                {
                    ToDateTb.Text = cal.SelectedDate.Value.ToShortDateString();
                    cal.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime selected = cal.SelectedDate.Value;
                    // Same manual month/day/year layout as the From box, e.g. 31 December 2024
                    // gives "12/31/2024".
                    ToDateTb.Text = string.Format("{0}/{1}/{2}", selected.Month, selected.Day, selected.Year);
                    cal.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void DateSearchCb_Checked(object sender, RoutedEventArgs e)
        {
            DateStack.Opacity = 1;
            // Restores hit testing along with full opacity so the date controls take input again.
            DateStack.IsHitTestVisible = true;
        }

        private void DateSearchCb_Unchecked(object sender, RoutedEventArgs e)
        {
            DateStack.Opacity = 0.5;
            // Turning off hit testing makes the dimmed stack ignore clicks rather than only look
            // disabled.
            DateStack.IsHitTestVisible = false;
            // Both calendars are closed so neither stays open over the disabled stack.
            SearchFromCalendar.Visibility = Visibility.Collapsed;
            SearchToCalendar.Visibility = Visibility.Collapsed;

            // The year comes from GALMELIN_Operations.GetSQLServerTime rather than the local
            // clock, so the reset range follows the server's year.
            DateTime now = GALMELIN_Operations.GetSQLServerTime();
            FromDateTb.Text = string.Format("1/1/{0}", now.Year);
            // With a server year of 2024 the range becomes 1/1/2024 to 12/31/2024, covering the
            // whole year.
            ToDateTb.Text = string.Format("12/31/{0}", now.Year);
        }

        #endregion

        private void BugReportCommand_Click(object sender, RoutedEventArgs e)
        {
            // The path is joined by plain concatenation, so BinariesPath must already end with a
            // directory separator.
            string BugReporterPath = PDU.Instance.BinariesPath + "PCFeedback.exe";
            if (File.Exists(BugReporterPath))
                Utilities.Utilities.Run(BugReporterPath, false, false, "Part_Quote_Request");
            else
                MessageBox.Show("Cannot find the [User Feedback / Report Bug] application in your PlayDesigner folder. Please contact the Quavivan Software Development Department to resolve this issue.");
        }

        #region Export
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            List<string> columnHeaders = new List<string>() { nameof(PartRequestRecordExt.ID),
                                                              nameof(PartRequestRecordExt.PRNumber),
                                                              nameof(PartRequestRecordExt.PQNumber),
                                                              nameof(PartRequestRecordExt.Status),
                                                              nameof(PartRequestRecordExt.ProjectName),
                                                              nameof(PartRequestRecordExt.YearOrdered),
                                                              nameof(PartRequestRecordExt.SystemType),
                                                              nameof(PartRequestRecordExt.ReqReason),
                                                              nameof(PartRequestRecordExt.Date),
                                                              nameof(PartRequestRecordExt.CompanyName),
                                                              nameof(PartRequestRecordExt.CompanyAbbrev),
                                                              nameof(PartRequestRecordExt.CompanyAccountNum),
                                                              nameof(PartRequestRecordExt.ContactID),
                                                              nameof(PartRequestRecordExt.SalesResponsibleFirstName),
                                                              nameof(PartRequestRecordExt.SalesResponsibleLastName),
                                                              nameof(PartRequestRecordExt.StateTerritory),
                                                              nameof(PartRequestRecordExt.Notes) };

            // Header columns are in the same order as the fields written per row below, and each
            // line ends with a newline.
            string data = string.Format("ID\tPRNumber\tPQNumber\tStatus\tProjectName\tYearOrdered\tSystemType\tReqReason\tDate\tCompanyName\tCompanyAbbrev\tCompanyAccountNum\tContactID\tSalesResponsibleFirstName\tSalesResponsibleLastName\tStateTerritory\tNotes\n");

            int cnt = 0;
            foreach (PartRequestRecordExt prl in _PartRequestLinetems.Values)
            {
                cnt++;
                // Upper-cases the project name so the marker text is found whatever its case, and
                // such rows are left out of the export.
                if (prl.ProjectName.ToUpper().Contains("TEST - DO NOT PROCESS"))
                    continue;

                try
                {
                    // A request counts as expired 30 days after its DateTime, e.g. a request dated
                    // 1 January is past that point from 31 January onward.
                    DateTime expDate = prl.DateTime.AddDays(30);
                    bool expired = prl.Status.ToString().ToUpper() == "READY" && (expDate < DateTime.Now);
                    if (expired)
                        prl.Status = "Expired";
                }
                catch
                {
                    Console.WriteLine("Date Parse Error");
                }

                data += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\n",
                    prl.ID,
                    prl.PRNumber,
                    prl.PQNumber,
                    prl.Status,
                    prl.ProjectName,
                    prl.YearOrdered,
                    prl.SystemType,
                    prl.ReqReason,
                    prl.Date,
                    prl.CompanyName,
                    prl.CompanyAbbrev,
                    prl.CompanyAccountNum,
                    prl.ContactID,
                    prl.SalesResponsibleFirstName,
                    prl.SalesResponsibleLastName,
                    prl.StateTerritory,
                    prl.Notes);
            }
            // Stores the whole table as plain text, so it can be pasted straight into a
            // spreadsheet, with tabs splitting the columns.
            Clipboard.SetData(DataFormats.Text, data);

            Speech.Say("Part Quotes Data Exported to clipboard", 2);
        }
        #endregion
    }
}
