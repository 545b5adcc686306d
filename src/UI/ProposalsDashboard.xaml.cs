/*
 * Rebuilds one page of the proposals dashboard from the filter controls. It gathers search
 * criteria and, when asked, reloads _ReportLineitems through GetReportLines; it then filters,
 * sorts and pages those lines in memory. The page's rows are built inside a Dispatcher.Invoke
 * call. Each row is a horizontal StackPanel tagged with its DesignServicesData and holds a
 * checkbox, text cells, timer panels and status pickers where allowed, and a set of action
 * buttons. The method writes the shared fields _MainWindow, _ChkBoxList, _RecordCount and
 * _DashboardLines and the SortOrder of every loaded line, and it reads _SortBy, _SortOrder,
 * _PageSize, _QuavivanUser and _ShowProposalStatus. What a row offers depends on the user class,
 * the selected table and each line's design service and statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;
using System.Threading;
using WinForms = System.Windows.Forms;
using System.Net.Mail;
using System.Net.Mime;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using Renci.SshNet;
using MySql.Data.MySqlClient;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Fonts;
using PdfSharp;
using PdfSharp.Drawing;
using MimeKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using Newtonsoft.Json.Linq;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for ProposalsDashboard.xaml
    /// </summary>
    public partial class ProposalsDashboard : Window
    {
        #region Methods

        /// <summary>
        /// Builds the rows for one 1-based page. When loadFromDatabase is true, GetReportLines
        /// refreshes _ReportLineitems from the criteria first. When it is false, the lines already
        /// held are filtered, sorted and paged again without a reload. mw is kept in _MainWindow
        /// before any user information is read through it.
        /// </summary>
        private void PopulateRequestsScroller(MainWindow mw, int pageNumber, bool loadFromDatabase)
        {
            // The thread's current culture is read once. Its name chooses the Parse overload for
            // the date sort, and the culture found by that name is used to read each row's Date
            // and Time for display.
            CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Old rows and their checkboxes are dropped first, so _ChkBoxList ends up holding only
            // the boxes of the page about to be built. CloseDetailsRow is also called before
            // anything is rebuilt.
            ProposalLineItemStack.Children.Clear();
            _ChkBoxList.Clear();
            CloseDetailsRow();

            // The non-Quavivan company criterion and the per-row company guard both read
            // UserInformation through _MainWindow, so it has to be set before either runs.
            _MainWindow = mw;

            if (true)
            {

                // Both bounds stay at default(DateTime) when no date range is active. They are
                // only compared inside the date branch, which runs only while DateStack is
                // hit-testable.
                DateTime FromDate = new DateTime();
                DateTime ToDate = new DateTime();

                string dates = string.Empty;
                // Whether DateStack accepts input, not whether it is visible, decides if a date
                // range applies. The same test later picks the filtering branch.
                if (DateStack.IsHitTestVisible)
                {
                    dates = string.Format("{0}|{1}", FromDateTb.Text, ToDateTb.Text);
                    FromDate = FromDateTb.Text.ConvertStringToDateTime();
                    ToDate = ToDateTb.Text.ConvertStringToDateTime();
                }

                // These criteria are passed only to GetReportLines. The in-memory filtering
                // further down reads the controls again and does not use this list.
                List<SearchCriteria> SearchCriteria = new List<SearchCriteria>();

                // Users of the Quavivan class may filter by any company. Everyone else is always
                // held to their own company, whatever the combo box shows.
                if (_QuavivanUser)
                {
                    // SelectedIndex -1 (nothing picked) and index 0 both add no company criterion,
                    // so for these users the load is not limited by company.
                    if (CompanyNameCb.SelectedIndex != -1 && CompanyNameCb.SelectedIndex != 0)
                    {
                        string SelectedCompany = (CompanyNameCb.Items[CompanyNameCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                        // Each free-text value is trimmed, and each single quote in it is replaced
                        // by singleQuote before it goes into a criterion. The combo-box statuses
                        // below are passed exactly as shown.
                        SearchCriteria.Add(new SearchCriteria() { Name = "CompanyName", Value = SelectedCompany.Trim().Replace("'", singleQuote) });
                    }
                }
                else
                {
                    // The company here comes from the user record held by _MainWindow, not from
                    // CompanyNameCb.
                    SearchCriteria.Add(new SearchCriteria() { Name = "CompanyName", Value = _MainWindow.UserInformation.Company_Name.Trim().Replace("'", singleQuote) });
                }

                // An empty search box adds nothing. A box holding only spaces still adds a
                // criterion, and its trimmed value is empty.
                if (SearchProjectNameTb.Text != string.Empty)
                    SearchCriteria.Add(new SearchCriteria() { Name = "ProjectName", Value = SearchProjectNameTb.Text.Trim().Replace("'", singleQuote) });

                if (SearchProposalNumTb.Text != string.Empty)
                    SearchCriteria.Add(new SearchCriteria() { Name = "ProposalNum", Value = SearchProposalNumTb.Text.Trim().Replace("'", singleQuote) });

                // Index 0 of each filter combo box counts as no filter, so only later items add a
                // criterion.
                if (DesignServiceCb.SelectedIndex > 0)
                {

                    // The design-service value comes from GetComboBoxCurrentSelection, while the
                    // two status filters read the selected ComboBoxItem's Content directly.
                    string ProposalStatus = PurchaseManager.Utilities.Utilities.GetComboBoxCurrentSelection(DesignServiceCb);
                    SearchCriteria.Add(new SearchCriteria() { Name = "DesignService", Value = ProposalStatus });
                }

                if (ProposalStatusCb.SelectedIndex > 0)
                {
                    string ProposalStatus = (ProposalStatusCb.Items[ProposalStatusCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                    SearchCriteria.Add(new SearchCriteria() { Name = "ProposalStatus", Value = ProposalStatus });
                }

                if (GraphicsStatusCb.SelectedIndex > 0)
                {
                    string ProposalStatus = (GraphicsStatusCb.Items[GraphicsStatusCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                    // The graphics status filter is sent under the criterion name PosterStatus.
                    SearchCriteria.Add(new SearchCriteria() { Name = "PosterStatus", Value = ProposalStatus });
                }

                // ShowCompleted is added on both paths, as Yes or No, so GetReportLines receives
                // it on every call.
                if (ShowCompletedSW.IsChecked.GetValueOrDefault())
                {
                    SearchCriteria.Add(new SearchCriteria() { Name = "ShowCompleted", Value = "Yes" });
                }
                else
                    SearchCriteria.Add(new SearchCriteria() { Name = "ShowCompleted", Value = "No" });

                // Without a reload, _ReportLineitems keeps whatever the last GetReportLines call
                // loaded, and only the in-memory steps below run.
                if (loadFromDatabase)
                {
                    GetReportLines(SearchCriteria);
                }

                // These values drive the in-memory filter and are read straight from the controls.
                // Unlike the criteria values, they are not quote-escaped.
                string propnum = SearchProposalNumTb.Text.Trim();
                string propname = SearchProjectNameTb.Text.Trim();
                // Each value is the combo box's shown text, or All when nothing is selected. Index
                // 0 is not mapped to All here, so the later tests compare against whatever text
                // that item holds.
                string dsText = DesignServiceCb.SelectedIndex != -1 ? (DesignServiceCb.Items[DesignServiceCb.SelectedIndex] as ComboBoxItem).Content.ToString() : "All";
                string proposalstatus = ProposalStatusCb.SelectedIndex != -1 ? (ProposalStatusCb.Items[ProposalStatusCb.SelectedIndex] as ComboBoxItem).Content.ToString() : "All";
                string graphicsstatus = GraphicsStatusCb.SelectedIndex != -1 ? (GraphicsStatusCb.Items[GraphicsStatusCb.SelectedIndex] as ComboBoxItem).Content.ToString() : "All";
                string companyname = CompanyNameCb.SelectedIndex != -1 ? (CompanyNameCb.Items[CompanyNameCb.SelectedIndex] as ComboBoxItem).Content.ToString() : "All";

                List<DesignServicesData> list = new List<DesignServicesData>();
                // A reversed range is swapped so the inclusive test below still works. For
                // example, a From of the 10th and a To of the 3rd of the same month become the 3rd
                // to the 10th. Outside the date branch both values are default and nothing
                // changes.
                if (FromDate > ToDate)
                {
                    DateTime swap = FromDate;
                    FromDate = ToDate;
                    ToDate = swap;
                }
                if (!DateStack.IsHitTestVisible)
                {
                    // The nested conditional applies exactly one filter to each line, chosen in
                    // this order: proposal number if one is typed; otherwise project name;
                    // otherwise company when it is not All; otherwise design service when it is
                    // not All; otherwise any line that has a project name. Matching ignores case.
                    // For example, with 12 typed as the proposal number and a company selected,
                    // only lines whose ProposalNum contains 12 are kept, and the company is not
                    // checked here.
                    var linq = from line in _ReportLineitems.Values
                               where propnum != string.Empty ? line.ProposalNum.ToUpper().Contains(propnum.ToUpper()) : (line.ProposalNum != string.Empty && propname != string.Empty) ? line.ProjectName.ToUpper().Contains(propname.ToUpper()) : (line.ProjectName != string.Empty && companyname != string.Empty && companyname.ToUpper() != "ALL") ? line.CompanyName.ToUpper().Contains(companyname.ToUpper()) : (line.ProjectName != string.Empty && dsText != "All") ? line.DesignService.ToUpper() == dsText.ToUpper() : (line.ProjectName != string.Empty)
                               select line;
                    // ToList runs the query at once, so the later steps work on a fixed list
                    // rather than reading _ReportLineitems again.
                    list = linq.ToList();
                }
                else
                {
                    // The date test here only chooses a branch of the conditional and does not
                    // filter on its own. The loop below does the real date-range filtering. Lines
                    // with an empty Date are left out, and each DateTime.Parse throws if a Date can't be parsed.
                    var linq = from line in _ReportLineitems.Values
                               where (line.Date != string.Empty && DateTime.Parse(line.Date) >= FromDate && DateTime.Parse(line.Date) <= ToDate && propnum != string.Empty) ? line.ProposalNum.ToUpper().Contains(propnum.ToUpper()) :
                                     (line.ProposalNum != string.Empty && propname != string.Empty) ? line.ProjectName.ToUpper().Contains(propname.ToUpper()) :
                                     (line.ProjectName != string.Empty && companyname != string.Empty && companyname.ToUpper() != "ALL") ? line.CompanyName.ToUpper().Contains(companyname.ToUpper()) :
                                     (line.ProjectName != string.Empty && dsText != "All") ? line.DesignService.ToUpper() == dsText.ToUpper() : line.ProjectName != string.Empty
                               select line;
                    // The conditional above uses the same priority chain of text filters as the
                    // other branch. The loop that follows then narrows that result to the date
                    // range.
                    list = linq.ToList();
                    List<DesignServicesData> datelist = new List<DesignServicesData>();
                    // Both bounds are inclusive: a line whose Date parses to exactly FromDate or
                    // ToDate is kept.
                    foreach (DesignServicesData data in list)
                    {
                        if (data.Date != string.Empty && DateTime.Parse(data.Date) >= FromDate && DateTime.Parse(data.Date) <= ToDate)
                            datelist.Add(data);
                    }
                    list = datelist;
                }
                // The status filter depends on the design-service text. Any other text,
                // Audit/Re-Lock included, leaves the list unchanged.
                if (dsText != "All")
                {
                    switch (dsText)
                    {
                        case "Proposal Request":
                            // With a proposal status chosen, the conditional keeps only lines with
                            // exactly that status and does not test the design service. With All,
                            // it keeps lines that have a project name and whose design service is
                            // neither a poster nor a graphics request, compared without regard to
                            // case.
                            var lin = from line in list
                                      where proposalstatus != "All" ? line.ProposalStatus == proposalstatus : line.ProjectName != string.Empty && line.DesignService.ToUpper() != "POSTER REQUEST" && line.DesignService.ToUpper() != "GRAPHICS REQUEST"
                                      select line;

                            list = lin.ToList();
                            break;
                        case "Poster Request":
                        case "Graphics Request":
                            // Poster and graphics requests share one case. A chosen graphics
                            // status must equal GraphicsStatus exactly. With All, lines of either
                            // kind that have a project name are kept.
                            var lin1 = from line in list
                                       where graphicsstatus != "All" ? line.GraphicsStatus == graphicsstatus : line.ProjectName != string.Empty && (line.DesignService.ToUpper() == "POSTER REQUEST" || line.DesignService.ToUpper() == "GRAPHICS REQUEST")
                                       select line;
                            list = lin1.ToList();
                            break;
                    }
                }
                // Each sort splits the list in two: rows whose project name contains DO NOT
                // PROCESS, in any case, and the rest. Union yields the first sequence and then the
                // new items of the second, so those rows go to the end and each group is ordered
                // by the same key. An _SortBy value not listed here leaves the filtered order as
                // it is.
                switch (_SortBy)
                {
                    // The None choice still sorts the list, by ID.
                    case "None":
                        // Any _SortOrder other than the exact lowercase text descending sorts
                        // ascending.
                        if (_SortOrder == "descending")
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.ID descending
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.ID descending
                                                           select line);
                            list = linq.ToList();
                        }
                        else
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.ID
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.ID
                                                           select line);
                            list = linq.ToList();
                        }
                        break;

                    // Text keys are compared with the default string comparer, which follows the
                    // current culture.
                    case "DesignService":
                        if (_SortOrder == "descending")
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.DesignService descending
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.DesignService descending
                                                           select line);
                            list = linq.ToList();
                        }
                        else
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.DesignService
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.DesignService
                                                           select line);
                            list = linq.ToList();
                        }
                        break;

                    // Rows sort by the full CompanyName, although each row shows CompanyAbbrev.
                    case "CompanyName":
                        if (_SortOrder == "descending")
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.CompanyName descending
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.CompanyName descending
                                                           select line);
                            list = linq.ToList();
                        }
                        else
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.CompanyName
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.CompanyName
                                                           select line);
                            list = linq.ToList();
                        }
                        break;

                    // Only the first name is the key. OrderBy is stable, so reps who share a first
                    // name keep their filtered order relative to each other.
                    case "Sales Rep":
                        if (_SortOrder == "descending")
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.SalesResponsibleFirstName descending
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.SalesResponsibleFirstName descending
                                                           select line);
                            list = linq.ToList();
                        }
                        else
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.SalesResponsibleFirstName
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.SalesResponsibleFirstName
                                                           select line);
                            list = linq.ToList();
                        }
                        break;

                    case "ProjectName":
                        if (_SortOrder == "descending")
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.ProjectName descending
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.ProjectName descending
                                                           select line);
                            list = linq.ToList();
                        }
                        else
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.ProjectName
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.ProjectName
                                                           select line);
                            list = linq.ToList();
                        }
                        break;

                    // ProjectType is used only as a sort key; no cell of the row shows it.
                    case "ProjectType":
                        if (_SortOrder == "descending")
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.ProjectType descending
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.ProjectType descending
                                                           select line);
                            list = linq.ToList();
                        }
                        else
                        {
                            var linq = (from line in list
                                        where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                        orderby line.ProjectType
                                        select line).Union(from line in list
                                                           where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                           orderby line.ProjectType
                                                           select line);
                            list = linq.ToList();
                        }
                        break;

                    case "Date":
                        if (_SortOrder == "descending")
                        {
                            // The culture name is compared without regard to case. en-US uses the
                            // default Parse overload, and other cultures parse with the culture
                            // looked up by that name. Time is the second sort key after Date.
                            // An empty Date or Time sorts as the earliest value.
                            if (ci.ToString().ToUpper() == "EN-US")
                            {
                                // DateTime.Parse of a time-only string adds today's date, so Time
                                // orders rows by time of day within one Date. A Date or Time that
                                // cannot be parsed throws when ToList runs the query.
                                var linq = (from line in list
                                            where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                            orderby (line.Date == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Date)) descending,
                                                    (line.Time == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Time)) descending
                                            select line).Union(from line in list
                                                               where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                               orderby (line.Date == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Date)) descending,
                                                                       (line.Time == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Time)) descending
                                                               select line);
                                list = linq.ToList();
                            }
                            else
                            {
                                // GetCultureInfo returns the named culture without the user
                                // overrides that ci may carry, so the text is read using that
                                // culture's standard formats.
                                var linq = (from line in list
                                            where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                            orderby (line.Date == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Date, CultureInfo.GetCultureInfo(ci.ToString()))) descending,
                                                    (line.Time == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Time, CultureInfo.GetCultureInfo(ci.ToString()))) descending
                                            select line).Union(from line in list
                                                               where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                               orderby (line.Date == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Date, CultureInfo.GetCultureInfo(ci.ToString()))) descending,
                                                                       (line.Time == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Time, CultureInfo.GetCultureInfo(ci.ToString()))) descending
                                                               select line);
                                list = linq.ToList();
                            }
                        }
                        else
                        {
                            // In ascending order, rows with an empty Date come first in each group
                            // because they sort as DateTime.MinValue.
                            if (ci.ToString().ToUpper() == "EN-US")
                            {
                                var linq = (from line in list
                                            where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                            orderby (line.Date == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Date)) ascending,
                                                    (line.Time == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Time)) ascending
                                            select line).Union(from line in list
                                                               where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                               orderby (line.Date == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Date)) ascending,
                                                                       (line.Time == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Time)) ascending
                                                               select line);
                                list = linq.ToList();
                            }
                            else
                            {
                                var linq = (from line in list
                                            where !line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                            orderby (line.Date == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Date, CultureInfo.GetCultureInfo(ci.ToString()))) ascending,
                                                    (line.Time == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Time, CultureInfo.GetCultureInfo(ci.ToString()))) ascending
                                            select line).Union(from line in list
                                                               where line.ProjectName.ToUpper().Contains("DO NOT PROCESS")
                                                               orderby (line.Date == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Date, CultureInfo.GetCultureInfo(ci.ToString()))) ascending,
                                                                       (line.Time == string.Empty ? DateTime.MinValue : DateTime.Parse(line.Time, CultureInfo.GetCultureInfo(ci.ToString()))) ascending
                                                               select line);
                                list = linq.ToList();
                            }
                        }
                        break;
                }
                // qtcount counts the rows actually drawn on this page. It can be less than the
                // page size when the company guard below skips lines.
                double qtcount = 0;

                // _RecordCount is the total number of lines after filtering, across all pages.
                _RecordCount = list.Count();

                int startvalue = 1;

                // startvalue is the 1-based position of the page's first record. With _PageSize
                // 25, page 3 gives 25 × 2 + 1 = 51.
                if (pageNumber > 1)
                    startvalue = (_PageSize * (pageNumber - 1)) + 1;

                // The slice is lazy and is enumerated inside the dispatcher call. Page 3 with
                // _PageSize 25 skips 50 and takes up to 25. A pageNumber of 0 or less gives a
                // negative skip, which Skip treats as zero, so the first page is shown.
                IEnumerable<DesignServicesData> slice = list.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);

                int sortorder = 1;
                // SortOrder is numbered from 1 over every loaded line in the dictionary's
                // enumeration order. This is not the filtered and sorted order, and lines that
                // were filtered out are numbered too.
                foreach (DesignServicesData item in _ReportLineitems.Values)
                {
                    item.SortOrder = sortorder;
                    sortorder++;
                }

                // _DashboardLines receives the whole filtered and sorted list, not just this page.
                _DashboardLines = list;
                // Invoke does not return until the delegate has run, so the rows exist and qtcount
                // is final by the time the count label is set afterwards.
                this.Dispatcher.Invoke(() =>
                {
                    foreach (DesignServicesData data in slice)
                    {
                        // This second company guard uses UserInformation.UserClass rather than
                        // _QuavivanUser. Users outside that class skip lines of other companies,
                        // and skipped lines are not counted.
                        if ((_MainWindow.UserInformation.UserClass != "Quavivan") && (data.CompanyName != _MainWindow.UserInformation.Company_Name))
                            continue;
                        // The row keeps its data in Tag, and the checkbox and every button built
                        // below also carry it.
                        StackPanel panel = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            Height = 23,
                            Background = Brushes.Transparent,
                            Margin = new Thickness(0, 0, 0, 3),
                            Tag = data
                        };
                        // Lines whose Active is not 1 are grey. Table selection 2 then forces red
                        // text and selection 1 forces green, overriding the active test.
                        Brush foreground = data.Active == "1" ? Brushes.Black : Brushes.Gray;

                        if (TableCb.SelectedIndex == 2)
                            foreground = Brushes.Red;
                        else if (TableCb.SelectedIndex == 1)
                            foreground = Brushes.Green;

                        // The colour derived from the line's status replaces the Transparent set
                        // in the initializer.
                        panel.Background = GetBackgroundColorFromStatus(data);

                        // Cells alternate between these two brushes. Both are transparent, so the
                        // row's status colour shows behind every cell.
                        Brush background = Brushes.Transparent;
                        Brush background1 = Brushes.Transparent;

                        // The checkbox can be used only while the command bar is visible.
                        // Otherwise it is disabled and dimmed to 0.4 opacity.
                        CheckBox chkbx = new CheckBox()
                        {
                            Margin = new Thickness(3, 0, 3, 0),
                            Width = 15,
                            Height = 15,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            IsHitTestVisible = (CommandsHStack.Visibility == Visibility.Visible),
                            IsEnabled = (CommandsHStack.Visibility == Visibility.Visible),
                            Opacity = CommandsHStack.Visibility == Visibility.Visible ? 1 : 0.4
                        };
                        // The Tag pairs the row panel with its data, in that order.
                        chkbx.Tag = new List<object>() { panel, data };
                        panel.Children.Add(chkbx);
                        _ChkBoxList.Add(chkbx);

                        string dateString = string.Empty;
                        // Dates display as month/day/year without zero padding, so the 7th of
                        // March shows as 3/7 followed by the four-digit year. A Date that cannot
                        // be parsed in the current culture throws here and stops building the
                        // page.
                        if (data.Date != string.Empty)
                        {
                            DateTime dt = DateTime.Parse(data.Date, CultureInfo.GetCultureInfo(ci.ToString()));
                            dateString = string.Format("{0}/{1}/{2}", dt.Month, dt.Day, dt.Year);
                        }
                        // This margin text is passed only for the date cell; the other cells pass
                        // an empty string.
                        string margin = "0, 0, 0, 0";


                        // Each cell is created by CreateTextBoxInStackPanel and added to panel,
                        // with the matching header button and the project name passed along.
                        CreateTextBoxInStackPanel(dateString, FontWeights.Normal, foreground, background, "Date", 0, margin, ProposalDateBtn, panel, Visibility.Visible, data.ProjectName);

                        string timestring = string.Empty;
                        // Time is reduced to the culture's short time pattern. An empty Time
                        // leaves the cell blank.
                        if (data.Time != string.Empty)
                        {
                            DateTime dt = DateTime.Parse(data.Time, CultureInfo.GetCultureInfo(ci.ToString()));
                            timestring = string.Format("{0}", dt.ToShortTimeString());
                        }
                        CreateTextBoxInStackPanel(timestring, FontWeights.Normal, foreground, background1, "Time", 0, "", ProposalTimeBtn, panel, Visibility.Visible, data.ProjectName);

                        // With table selection 1, the proposal number is hidden behind ---.
                        CreateTextBoxInStackPanel(TableCb.SelectedIndex != 1 ? data.ProposalNum : "---",
                            FontWeights.Normal, foreground, background, "ProposalNum", 0, "", ProposalNumBtn, panel, Visibility.Visible, data.ProjectName);

                        string dstext = data.DesignService;
                        // A Graphics Revision shows that label in the design-service column in
                        // place of DesignService.
                        if (data.GraphicsType == "Graphics Revision")
                            dstext = "Graphics Revision";

                        CreateTextBoxInStackPanel(dstext,
                            FontWeights.Normal, foreground, background1, "DesignService", 0, "", DesignServiceBtn, panel, Visibility.Visible, data.ProjectName);

                        // The company column shows the abbreviation, while the company filter and
                        // the company guard compare full names.
                        string company = data.CompanyAbbrev;
                        CreateTextBoxInStackPanel(company,
                            FontWeights.Normal, foreground, background, "CompanyName", 0, "", DistributorBtn, panel, Visibility.Visible, data.ProjectName);

                        string salesrep = string.Format("{0}", data.SalesResponsibleFirstName);
                        // The last name is appended after one space only when it is present, so a
                        // missing last name leaves no trailing space.
                        if (data.SalesResponsibleLastName != string.Empty)
                            salesrep += string.Format(" {0}", data.SalesResponsibleLastName);

                        CreateTextBoxInStackPanel(salesrep,
                            FontWeights.Normal, foreground, background1, "SalesContactResponsible", 0, "", SalesRepBtn, panel, Visibility.Visible, data.ProjectName);

                        // The project text box is kept in a variable because non-Quavivan rows
                        // widen it to projectnameRepWidth below.
                        TextBox projecttb = CreateTextBoxInStackPanel(data.ProjectName, FontWeights.Normal, foreground, background, "ProjectName", 0, "", ProjectNameBtn, panel, Visibility.Visible, data.ProjectName);

                        //Graphics
                        CreateTextBoxInStackPanel(data.Graphics ? "Yes" : "No",
                            FontWeights.Normal, foreground, background1, "GraphicsReq", 0, "", GraphicsReqBtn, panel, Visibility.Visible, data.ProjectName);

                        //Fly Thru
                        CreateTextBoxInStackPanel(data.FlyThru ? "Yes" : "No",
                            FontWeights.Normal, foreground, background, "FlyThru", 0, "", FlyThruReqBtn, panel, Visibility.Visible, data.ProjectName);

                        //Digi Deck
                        CreateTextBoxInStackPanel(data.DigiDeck ? "Yes" : "No",
                            FontWeights.Normal, foreground, background1, "DigiDeck", 0, "", DigiDeckReqBtn, panel, Visibility.Visible, data.ProjectName);

                        // Both timer panels are built for every row but added to it only for
                        // Quavivan users. Each is as wide as its header button, DesignTimeBtn or
                        // GraphicsTimeBtn.
                        StackPanel ptimerpanel = new StackPanel()
                        {
                            Name = "ProposalTimerStack",
                            Orientation = Orientation.Horizontal,
                            Margin = new Thickness(3, 0, 0, 0),
                            Width = DesignTimeBtn.Width
                        };

                        // The proposal timer's start button carries the row data and is wired to
                        // TimerBtn_Click. The graphics timer below mirrors it and is wired to
                        // GfxTimerBtn_Click.
                        Button startptimerbtn = new Button
                        {
                            Content = "\uE121",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Background = background,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(2, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 27,
                            Height = 22,
                            Tag = data
                        };

                        startptimerbtn.Click += TimerBtn_Click;
                        ptimerpanel.Children.Add(startptimerbtn);

                        StackPanel gtimerpanel = new StackPanel()
                        {
                            Name = "GraphicsTimerStack",
                            Orientation = Orientation.Horizontal,
                            Margin = new Thickness(3, 0, 0, 0),
                            Width = GraphicsTimeBtn.Width

                        };

                        Button startgtimerbtn = new Button
                        {
                            Content = "\uE121",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Background = background1,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(2, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 27,
                            Height = 22,
                            Tag = data
                        };

                        startgtimerbtn.Click += GfxTimerBtn_Click;
                        gtimerpanel.Children.Add(startgtimerbtn);

                        // propstatus stays empty unless a status cell is written below.
                        string propstatus = string.Empty;

                        // Quavivan users get timers and editable status pickers. Other users get
                        // read-only text, and the project column is widened to
                        // projectnameRepWidth.
                        if (_QuavivanUser)
                        {
                            // The order in which children are added sets the column order:
                            // proposal timer, proposal status, graphics timer, graphics status.
                            panel.Children.Add(ptimerpanel);

                            // Without _ShowProposalStatus, no proposal-status cell is added, so
                            // the row has one column fewer.
                            if (_ShowProposalStatus)
                            {
                                // Graphics requests carry no proposal status, so they get a ---
                                // cell instead of a picker.
                                if (data.DesignService != "Graphics Request")
                                {
                                    ComboBox statuscb = CreateComboBoxInStackPanel(data.ProposalStatus, ProposalStatusBtn.Width, ProposalStatusBtn.Height, FontWeights.Normal, true, HorizontalAlignment.Center, panel, data, Visibility.Visible);
                                    statuscb.Style = (Style)this.FindResource("ComboBoxFlatStyle");
                                    statuscb = PopulateStatusComboBox(statuscb, ProposalStatusList, true);
                                    // The initial index is set before SelectionChanged is
                                    // subscribed, so filling the picker does not run
                                    // ProposalStatusCb_SelectionChanged1.
                                    statuscb.SelectedIndex = PurchaseManager.Utilities.Utilities.GetSelectedIndexFromTextValue(statuscb, data.ProposalStatus);
                                    statuscb.SelectionChanged += ProposalStatusCb_SelectionChanged1;
                                }
                                else
                                {
                                    propstatus = "---";
                                    CreateTextBoxInStackPanel(propstatus,
                                        FontWeights.Normal, foreground, background, "ProposalStatus", 0, "", ProposalStatusBtn, panel, Visibility.Visible, data.ProjectName);
                                }
                            }

                            panel.Children.Add(gtimerpanel);

                            // Graphics status can be edited for graphics requests and for any
                            // request with the Graphics flag set. Other lines show ---.
                            if ((data.DesignService == "Graphics Request") || (data.Graphics))
                            {
                                ComboBox gfxcb = CreateComboBoxInStackPanel(data.GraphicsStatus, GraphicsStatusBtn.Width, GraphicsStatusBtn.Height, FontWeights.Normal, true, HorizontalAlignment.Center, panel, data, Visibility.Visible);
                                gfxcb.Style = (Style)this.FindResource("ComboBoxFlatStyle");
                                gfxcb = PopulateStatusComboBox(gfxcb, GraphicsStatusList, true);
                                // As with the proposal picker, the handler is attached only after
                                // the initial index is set.
                                gfxcb.SelectedIndex = PurchaseManager.Utilities.Utilities.GetSelectedIndexFromTextValue(gfxcb, data.GraphicsStatus);
                                gfxcb.SelectionChanged += GraphicsStatusCb_SelectionChanged1;
                            }
                            else
                            {
                                string gfxstatus = "---";
                                //Graphics Status
                                CreateTextBoxInStackPanel(gfxstatus,
                                    FontWeights.Normal, foreground, background1, "GraphicsStatus", 0, "", GraphicsStatusBtn, panel, Visibility.Visible, data.ProjectName);
                            }
                        }
                        else
                        {
                            // These widths are set again on each non-Quavivan row. DesignTimeBtn
                            // is hidden because no timer panel is added on this path.
                            DesignTimeBtn.Visibility = Visibility.Collapsed;
                            ProjectNameBtn.Width = projectnameRepWidth;
                            projecttb.Width = projectnameRepWidth;

                            //Proposal Status
                            if (_ShowProposalStatus)
                            {
                                propstatus = data.ProposalStatus;
                                // For non-Quavivan users, only Proposal Requests show their
                                // proposal status. Every other design service shows "---".
                                if (data.DesignService != "Proposal Request")
                                    propstatus = "---";
                                CreateTextBoxInStackPanel(propstatus,
                                    FontWeights.Normal, foreground, background, "ProposalStatus", 0, "", ProposalStatusBtn, panel, Visibility.Visible, data.ProjectName);
                            }

                            //Graphics Status
                            string gfxstatus = data.GraphicsStatus;
                            // Graphics status is shown as stored for every line here, including
                            // lines without graphics work.
                            CreateTextBoxInStackPanel(gfxstatus,
                                FontWeights.Normal, foreground, background1, "GraphicsStatus", 0, "", GraphicsStatusBtn, panel, Visibility.Visible, data.ProjectName);

                        }

                        // For Quavivan users, a status of In Progress, On Hold or Completed makes
                        // the timer panel fully usable. A status of --- or Not Started shows it
                        // dimmed to 0.5 and disabled. Any other status leaves the panel's
                        // defaults.
                        List<string> activestatuslist = new List<string>() { "In Progress", "On Hold", "Completed" };
                        List<string> isbeingworkedstatuslist = new List<string>() { "---", "Not Started" };

                        if (_QuavivanUser && activestatuslist.Contains(data.ProposalStatus))
                        {
                            ptimerpanel.Opacity = 1;
                            ptimerpanel.IsEnabled = true;
                            ptimerpanel.IsHitTestVisible = true;
                        }
                        else if (_QuavivanUser && isbeingworkedstatuslist.Contains(data.ProposalStatus))
                        {
                            ptimerpanel.Visibility = Visibility.Visible;
                            ptimerpanel.Opacity = 0.5;
                            ptimerpanel.IsEnabled = false;
                            ptimerpanel.IsHitTestVisible = false;
                        }

                        // The graphics timer follows the same two lists, tested against
                        // GraphicsStatus instead of ProposalStatus.
                        if (_QuavivanUser && activestatuslist.Contains(data.GraphicsStatus))
                        {
                            gtimerpanel.Visibility = Visibility.Visible;
                            gtimerpanel.Opacity = 1;
                            gtimerpanel.IsEnabled = true;
                            gtimerpanel.IsHitTestVisible = true;
                        }
                        else if (_QuavivanUser && isbeingworkedstatuslist.Contains(data.GraphicsStatus))
                        {
                            gtimerpanel.Visibility = Visibility.Visible;
                            gtimerpanel.Opacity = 0.5;
                            gtimerpanel.IsEnabled = false;
                            gtimerpanel.IsHitTestVisible = false;
                        }

                        //Duplicate
                        Button DuplicateProposalBtn = new Button
                        {
                            Content = "\uE118",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            Tag = data
                        };

                        // Only Proposal Request, Graphics Request and Audit/Re-Lock get a tooltip;
                        // any other design service leaves the button without one.
                        switch (data.DesignService)
                        {
                            case "Proposal Request":
                                DuplicateProposalBtn.ToolTip = string.Format("Duplicate Proposal Request {0}", data.ProposalNum);
                                break;
                            case "Graphics Request":
                                DuplicateProposalBtn.ToolTip = string.Format("Duplicate Graphics Request {0}", data.ProposalNum);
                                break;
                            case "Audit/Re-Lock":
                                DuplicateProposalBtn.ToolTip = string.Format("Duplicate Audit/Re-Lock {0}", data.ProposalNum);
                                break;
                        }

                        DuplicateProposalBtn.Click += DuplicateProposalBtn_Click;
                        panel.Children.Add(DuplicateProposalBtn);

                        ///Preview
                        Button PreviewProposalBtn = new Button
                        {
                            Content = "\uE094",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            Tag = data
                        };
                        // The same three design services as the duplicate button get a preview
                        // tooltip.
                        switch (data.DesignService)
                        {
                            case "Proposal Request":
                                PreviewProposalBtn.ToolTip = string.Format("Preview Proposal Request {0}", data.ProposalNum);
                                break;
                            case "Graphics Request":
                                PreviewProposalBtn.ToolTip = string.Format("Preview Graphics Request {0}", data.ProposalNum);
                                break;
                            case "Audit/Re-Lock":
                                PreviewProposalBtn.ToolTip = string.Format("Preview Audit/Re-Lock {0}", data.ProposalNum);
                                break;
                        }
                        PreviewProposalBtn.Click += PreviewProposalBtn_Click;
                        panel.Children.Add(PreviewProposalBtn);

                        //KCD
                        Button kcdbtn = new Button
                        {
                            Content = "KCD",
                            FontSize = 8,
                            FontWeight = FontWeights.Normal,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            ToolTip = string.Format("Download KCD", new object[] { }),
                            Tag = data
                        };
                        // Without a KCD, the button is dimmed and disabled and has no Click
                        // handler.
                        if (data.KCD)
                        {
                            kcdbtn.Click += LoadKCDBtn_Click;
                        }
                        else
                        {
                            kcdbtn.IsEnabled = false;
                            kcdbtn.Opacity = 0.5;
                        }
                        panel.Children.Add(kcdbtn);

                        //Attachments
                        bool hasAttachments = (data.AttachedFilesCount > 0);
                        // With attachments, the button shows the file count on a light blue
                        // background. With no files it is blank, disabled and dimmed.
                        Button attbtn = new Button
                        {
                            Content = hasAttachments ? string.Format("{0}", data.AttachedFilesCount) : "",
                            FontSize = 9,
                            FontWeight = FontWeights.Normal,
                            Background = hasAttachments ? Brushes.LightBlue : Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            ToolTip = hasAttachments ? string.Format("Download Attachments", new object[] { }) : null,
                            IsEnabled = hasAttachments,
                            Opacity = hasAttachments ? 1 : 0.5,
                            Tag = data
                        };
                        // The handler is attached only when files exist, matching IsEnabled.
                        if (data.AttachedFilesCount > 0)
                        {
                            attbtn.Click += LoadATTBtn_Click;
                        }
                        panel.Children.Add(attbtn);

                        //PDF
                        Button genpdfbtn = new Button
                        {
                            Content = "\uEA90",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            ToolTip = string.Format("Generate Proposal PDF", new object[] { }),
                            Tag = data
                        };
                        // The PDF and edit buttons are enabled on every row, whatever the design
                        // service or status.
                        genpdfbtn.Click += ProposalRequestPDFBtn_Click;
                        panel.Children.Add(genpdfbtn);

                        //Edit
                        Button editbtn = new Button
                        {
                            Content = "\uE104",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            ToolTip = string.Format("Edit {0} {1}", data.DesignService, data.ProposalNum),
                            Tag = data
                        };
                        editbtn.Click += EditBtn_Click;
                        panel.Children.Add(editbtn);

                        //CTP
                        Button ctpbtn = new Button
                        {
                            Content = "\uEB9F",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(5, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            Tag = data
                        };
                        // kcdbtn.IsEnabled mirrors data.KCD at this point, so the CTP button works
                        // only for proposal requests that have a KCD.
                        if (data.DesignService == "Proposal Request" && kcdbtn.IsEnabled)
                        {
                            ctpbtn.Click += CTPBtn_Click;
                        }
                        else
                        {
                            ctpbtn.IsEnabled = false;
                            ctpbtn.Opacity = 0.5;
                        }
                        panel.Children.Add(ctpbtn);

                        //DELETE - Only for Propsals with no Graphics started
                        bool canDelete = (data.DesignService != "Graphics Request" && data.ProposalStatus == "Not Started") || (data.DesignService == "Graphics Request" && data.GraphicsStatus == "Not Started");

                        // In a table whose name contains Archive, deletion is blocked for everyone
                        // except DevUser. For example, an ordinary user cannot trash a Not Started
                        // proposal in an archive table.
                        if (_ProposalsTableName.Contains("Archive") && PurchaseManager.DataStructures.PDU.Instance.User_Name != PurchaseManager.DataStructures.PDU.Instance.DevUser)
                            canDelete = false;

                        // Quavivan-class users and DevUser may always delete, whatever the status
                        // or table. This check runs last, so it overrides both rules above.
                        if (PurchaseManager.DataStructures.PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" || PurchaseManager.DataStructures.PDU.Instance.User_Name == PurchaseManager.DataStructures.PDU.Instance.DevUser)
                            canDelete = true;

                        Button trashbtn = new Button
                        {
                            Content = "\uE107",
                            FontFamily = new FontFamily("Segoe MDL2 Assets"),
                            FontWeight = FontWeights.Normal,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new Thickness(10, 0, 0, 0),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            ToolTip = string.Format("Trash {0} {1}", data.DesignService, data.ProposalNum),
                            Tag = data
                        };
                        // The trash button is added whether or not deletion is allowed. When it is
                        // not allowed, the button is disabled, dimmed and has no handler.
                        if (canDelete)
                        {
                            trashbtn.Click += TrashBtn_Click;
                            panel.Children.Add(trashbtn);
                        }
                        else
                        {
                            trashbtn.IsEnabled = false;
                            trashbtn.Opacity = 0.5;
                            panel.Children.Add(trashbtn);
                        }

                        //DELETE - but only for DEV instance
                        if (PurchaseManager.DataStructures.PDU.Instance.User_Name == PurchaseManager.DataStructures.PDU.Instance.DevUser)
                        {
                            // A separate delete button, wired to DeleteBtn_Click, is added only
                            // when the user name equals DevUser.
                            Button delbtn = new Button
                            {
                                Content = "\uE106",
                                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Normal,
                                Background = Brushes.Transparent,
                                BorderThickness = new Thickness(0),
                                Margin = new Thickness(5, 0, 0, 0),
                                HorizontalContentAlignment = HorizontalAlignment.Center,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                ToolTip = string.Format("Delete {0} {1}", data.DesignService, data.ProposalNum),
                                Tag = data
                            };
                            delbtn.Click += DeleteBtn_Click;
                            panel.Children.Add(delbtn);
                        }

                        // Every row gets the same four mouse handlers, whatever its permissions.
                        panel.MouseEnter += LineItemStack_MouseEnter;
                        panel.MouseLeave += LineItemStack_MouseLeave;
                        panel.MouseLeftButtonDown += LineItemStack_MouseLeftButtonDown;
                        panel.MouseRightButtonDown += LineItemStack_MouseRightButtonDown;

                        // Rows are appended in slice order, so the sort above sets the display
                        // order.
                        ProposalLineItemStack.Children.Add(panel);

                        qtcount++;
                    }
                }, System.Windows.Threading.DispatcherPriority.ContextIdle);

                // The label shows the rows drawn on this page and then the filtered total in
                // brackets, for example 25 [130] for a full page out of 130 matches. qtcount is a
                // double but holds only whole numbers, so it prints without decimals.
                Proposals_CountTb.Text = string.Format("{0} [{1}]", qtcount.ToString(), _RecordCount);
            }

        }
        #endregion
    }
}
