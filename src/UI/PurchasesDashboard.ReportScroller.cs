/*
 * Fills the purchases report panel with one row per purchase on the current page.
 * PopulateReportScroller fetches all matching purchases, orders the whole set, cuts out one page,
 * reorders that page by the chosen column, and then builds each row's text cells and action
 * buttons on the window's dispatcher. Shared window state drives every step: the loadcomplete flag
 * blocks overlapping runs, _SortBy, _SortOrder and _PageSize shape the list, _SourceTable and the
 * table selector decide which buttons work, and _RecordCount feeds the count label. Row buttons
 * carry the purchase in Tag, either alone or paired with its row panel, for their click handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GraphicsHelper;
using MySql.Data.MySqlClient;
using System.Windows.Threading;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using System.Net.Mail;
using PurchaseManager.DataStructures;
using System.Windows.Media.Effects;
using Orientation = System.Windows.Controls.Orientation;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using WindowStartupLocation = System.Windows.WindowStartupLocation;
using Style = System.Windows.Style;
using System.Security.Cryptography.X509Certificates;
using MailKit.Security;
using System.Windows.Automation.Peers;
using System.Globalization;
using System.Data.Common;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchasesDashboard.xaml
    /// </summary>
    public partial class PurchasesDashboard : Window
    {
        #region Shared Methods

        /// <summary>
        /// Rebuilds ReportLineItemStack for one page of results; pageNumber is 1-based and only
        /// chooses which slice of the sorted results is shown. It reads the search text boxes and
        /// clears the panel directly, before any dispatching, so it has to be called on the
        /// window's own thread.
        /// </summary>
        private void PopulateReportScroller(string projectname, string purchaseID, string repname, string poNumber, string soNumber, string desired_status, int pageNumber)
        {
            // Acts as a reentry guard. A call that arrives while an earlier build is still running
            // returns at once and changes nothing.
            if (loadcomplete)
            {
                // The flag is cleared before any work, so the guard holds for the whole build. It
                // is set back only on the null-result exit and at the very end. An exception
                // thrown in between, such as a date that does not parse, leaves it false, and
                // every later call then returns without doing anything.
                loadcomplete = false;

                // Old rows are removed first, so a null fetch below leaves the panel empty instead
                // of still showing the previous page.
                ReportLineItemStack.Children.Clear();

                // The filters come straight from the search boxes and the _PageNumber field rather
                // than from this method's string parameters. An empty string fills the fifth
                // filter slot, desired_status is passed through and the first argument is false.
                List<PurchasesExt> purchases = GetPurchasesByCompanyFromReportLines(false, ProjectNameTb.Text, PurchaseIDSearchTb.Text, RepNameSearchTb.Text, PONumSearchTb.Text, string.Empty, desired_status, _PageNumber);
                // A null result ends the call with the guard reopened and the panel empty. The
                // count label keeps its old text.
                if (purchases == null)
                {
                    loadcomplete = true;
                    return;
                }
                // Counts rows actually built. It is incremented inside each dispatched delegate
                // and also supplies the row-number cell, so numbering starts again at 1 on every
                // page.
                double purchasesCount = 0;

                // Total matching purchases before paging, kept in a shared field and shown in
                // brackets in the count label.
                _RecordCount = purchases.Count();

                int numbering = 1;

                if (pageNumber > 1)
                    numbering = (_PageSize * (pageNumber - 1)) + 1;

                CultureInfo cultureInfo = CultureInfo.CurrentCulture;
                        
                // First ordering pass, over the whole result set, done before paging so the page
                // is cut from a consistent order.
                List<PurchasesExt> sorted_purchases = new List<PurchasesExt>();

                // _SortOrder is compared exactly with "descending". Any other value, including
                // different casing, gives ascending order.
                if (_SortOrder == "descending")
                {
                    // Dates are parsed with en-US rules, so the month comes first. A Date that
                    // does not parse throws and aborts the whole build.
                    var unsorted_purchases = from PurchasesExt li in purchases
                                             orderby DateTime.Parse(li.Date, CultureInfo.GetCultureInfo("en-us")) descending
                                             select li;

                    // ToList runs the query here, so every Date is parsed at this point and a
                    // parse failure surfaces on this line.
                    sorted_purchases = unsorted_purchases.ToList();
                }
                else
                {
                    var unsorted_purchases = from PurchasesExt li in purchases
                                             orderby DateTime.Parse(li.Date, CultureInfo.GetCultureInfo("en-us"))
                                             select li;

                    sorted_purchases = unsorted_purchases.ToList();
                }

                // For the sales rep column the date order is replaced, not refined: the query
                // starts again from the unsorted fetch result and orders by last name, then first
                // name. LINQ ordering is stable, so rows with identical names keep the order the
                // fetch returned them in.
                if (_SortBy.ToUpper() == "SALES REP")
                {
                    if (_SortOrder == "descending")
                    {
                        var sorted_purchases_2 = from PurchasesExt sl in purchases
                                                 orderby sl.SalesResponsibleLastName descending, sl.SalesResponsibleFirstName descending
                                                 select sl;

                        sorted_purchases = sorted_purchases_2.ToList();
                    }
                    else
                    {
                        var sorted_purchases_2 = from PurchasesExt sl in purchases
                                                 orderby sl.SalesResponsibleLastName, sl.SalesResponsibleFirstName
                                                 select sl;

                        sorted_purchases = sorted_purchases_2.ToList();
                    }
                }

                // This query is deferred. Each later query over purchases2 re-applies the Skip and
                // Take to the same sorted list, so every later query sees the same page.
                var purchases2 = from PurchasesExt p in sorted_purchases
                                 select p;

                // Cuts out the requested page. With pageNumber 3 and _PageSize 25 it skips 50 rows
                // and takes rows 51 to 75. Page 1 skips nothing, and a zero or negative skip count
                // also skips nothing. A last partial page yields fewer than _PageSize rows, and a
                // page past the end yields none, which leaves the panel empty.
                purchases2 = purchases2.Skip<PurchasesExt>((pageNumber - 1) * _PageSize).Take<PurchasesExt>(_PageSize);

                // Default page order. Each branch below replaces it with a reorder of just this
                // page.
                List<PurchasesExt> sortedPurchases = purchases2.ToList<PurchasesExt>();

                // These row-styling values are declared once and captured by every row delegate.
                // Each delegate sets foreground, background and opacity before using them.
                // HasUpdatedFreight is set to true only for Pending Freight rows with a nonzero
                // final freight, and it is cleared only by the black fallback branch.
                Brush foreground = Brushes.Black;
                Brush background = Brushes.Transparent;
                double opacity = 1;
                bool HasUpdatedFreight = false;

                // The checkbox picks one of two sets of page-level reorders. Both sets always
                // reorder the page. They differ only in the sales rep column: the checked set
                // orders it by last and first name, while the unchecked set lets it fall to the
                // generic text branch, which orders by ContactName.
                if (SortOrderCb.IsChecked == true)
                {
                    // Same last-name-then-first-name order as the full-set pass, but applied only
                    // to the rows on this page.
                    if (_SortBy.ToUpper() == "SALES REP")
                    {
                        if (_SortOrder == "descending")
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby sl.SalesResponsibleLastName descending, sl.SalesResponsibleFirstName descending
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                        else
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby sl.SalesResponsibleLastName, sl.SalesResponsibleFirstName
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                    }
                    else if (_SortBy.ToUpper() == "DATE" || _SortBy.ToUpper() == "ESTIMATED SHIP DATE")
                    {
                        if (_SortOrder == "descending")
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "DATE" ? DateTime.Parse(sl.Date, CultureInfo.GetCultureInfo("en-us")) : _SortBy.ToUpper() == "ESTIMATED SHIP DATE" ? sl.HoldToDate != string.Empty ? DateTime.Parse(sl.HoldToDate, CultureInfo.GetCultureInfo("en-us")) : DateTime.Parse(sl.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us")) : DateTime.Parse(sl.Date, CultureInfo.GetCultureInfo("en-us")) descending
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                        else
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "DATE" ? DateTime.Parse(sl.Date, CultureInfo.GetCultureInfo("en-us")) : _SortBy.ToUpper() == "ESTIMATED SHIP DATE" ? sl.HoldToDate != string.Empty ? DateTime.Parse(sl.HoldToDate, CultureInfo.GetCultureInfo("en-us")) : DateTime.Parse(sl.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us")) : DateTime.Parse(sl.Date, CultureInfo.GetCultureInfo("en-us"))
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                    }
                    else if (_SortBy.ToUpper() == "TOTAL PRICE" || _SortBy.ToUpper() == "TOTAL DISTRIBUTOR PRICE")
                    {
                        if (_SortOrder == "descending")
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "TOTAL PRICE" ? sl.DesignTabsTotal : _SortBy.ToUpper() == "TOTAL DISTRIBUTOR PRICE" ? sl.DesignTabsTotal : sl.DesignTabsTotal descending
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                        else
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "TOTAL PRICE" ? sl.DesignTabsTotal : _SortBy.ToUpper() == "TOTAL DISTRIBUTOR PRICE" ? sl.DesignTabsTotal : sl.DesignTabsTotal
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                    }
                    else
                    {
                        if (_SortOrder == "descending")
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "COMPANY" ? sl.CompanyAbbrev : _SortBy.ToUpper() == "STATUS" ? sl.Status : _SortBy.ToUpper() == "PROJECT NAME" ? sl.ProjectName : _SortBy.ToUpper() == "SALES REP" ? sl.ContactName : _SortBy.ToUpper() == "DISTRIBUTOR" ? sl.CompanyAbbrev : _SortBy.ToUpper() == "PURCHASE ORDER NUMBER" ? sl.ProjectPONum : _SortBy.ToUpper() == "PROJECT NUMBER" ? sl.ProjectNumber : _SortBy.ToUpper() == "PURCHASE ID" ? sl.PurchaseID : null descending
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                        else
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "COMPANY" ? sl.CompanyAbbrev : _SortBy.ToUpper() == "STATUS" ? sl.Status : _SortBy.ToUpper() == "PROJECT NAME" ? sl.ProjectName : _SortBy.ToUpper() == "SALES REP" ? sl.ContactName : _SortBy.ToUpper() == "DISTRIBUTOR" ? sl.CompanyAbbrev : _SortBy.ToUpper() == "PURCHASE ORDER NUMBER" ? sl.ProjectPONum : _SortBy.ToUpper() == "PROJECT NUMBER" ? sl.ProjectNumber : _SortBy.ToUpper() == "PURCHASE ID" ? sl.PurchaseID : null
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                    }
                }
                else
                {
                    // Same date, total and generic branches as the checked set. Here the sales rep
                    // column reaches the generic branch and orders the page by ContactName.
                    if (_SortBy.ToUpper() == "DATE" || _SortBy.ToUpper() == "ESTIMATED SHIP DATE")
                    {
                        if (_SortOrder == "descending")
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "DATE" ? DateTime.Parse(sl.Date, CultureInfo.GetCultureInfo("en-us")) : _SortBy.ToUpper() == "ESTIMATED SHIP DATE" ? sl.HoldToDate != string.Empty ? DateTime.Parse(sl.HoldToDate, CultureInfo.GetCultureInfo("en-us")) : DateTime.Parse(sl.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us")) : DateTime.Parse(sl.Date, CultureInfo.GetCultureInfo("en-us")) descending
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                        else
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "DATE" ? DateTime.Parse(sl.Date, CultureInfo.GetCultureInfo("en-us")) : _SortBy.ToUpper() == "ESTIMATED SHIP DATE" ? sl.HoldToDate != string.Empty ? DateTime.Parse(sl.HoldToDate, CultureInfo.GetCultureInfo("en-us")) : DateTime.Parse(sl.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us")) : DateTime.Parse(sl.Date, CultureInfo.GetCultureInfo("en-us"))
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                    }
                    else if (_SortBy.ToUpper() == "TOTAL PRICE" || _SortBy.ToUpper() == "TOTAL DISTRIBUTOR PRICE")
                    {
                        if (_SortOrder == "descending")
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "TOTAL PRICE" ? sl.DesignTabsTotal : _SortBy.ToUpper() == "TOTAL DISTRIBUTOR PRICE" ? sl.DesignTabsTotal : sl.DesignTabsTotal descending
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                        else
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "TOTAL PRICE" ? sl.DesignTabsTotal : _SortBy.ToUpper() == "TOTAL DISTRIBUTOR PRICE" ? sl.DesignTabsTotal : sl.DesignTabsTotal
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                    }
                    else
                    {
                        if (_SortOrder == "descending")
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "COMPANY" ? sl.CompanyAbbrev : _SortBy.ToUpper() == "STATUS" ? sl.Status : _SortBy.ToUpper() == "PROJECT NAME" ? sl.ProjectName : _SortBy.ToUpper() == "SALES REP" ? sl.ContactName : _SortBy.ToUpper() == "DISTRIBUTOR" ? sl.CompanyAbbrev : _SortBy.ToUpper() == "PURCHASE ORDER NUMBER" ? sl.ProjectPONum : _SortBy.ToUpper() == "PROJECT NUMBER" ? sl.ProjectNumber : _SortBy.ToUpper() == "PURCHASE ID" ? sl.PurchaseID : null descending
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                        else
                        {
                            var sorted_purchases_2 = from PurchasesExt sl in purchases2
                                                     orderby _SortBy.ToUpper() == "COMPANY" ? sl.CompanyAbbrev : _SortBy.ToUpper() == "STATUS" ? sl.Status : _SortBy.ToUpper() == "PROJECT NAME" ? sl.ProjectName : _SortBy.ToUpper() == "SALES REP" ? sl.ContactName : _SortBy.ToUpper() == "DISTRIBUTOR" ? sl.CompanyAbbrev : _SortBy.ToUpper() == "PURCHASE ORDER NUMBER" ? sl.ProjectPONum : _SortBy.ToUpper() == "PROJECT NUMBER" ? sl.ProjectNumber : _SortBy.ToUpper() == "PURCHASE ID" ? sl.PurchaseID : null
                                                     select sl;

                            sortedPurchases = sorted_purchases_2.ToList();
                        }
                    }
                }

                // Rows are built in the final page order, one dispatcher call per purchase.
                foreach (var purchase in sortedPurchases)
                {
                    // Dispatcher.Invoke is synchronous: the loop waits until each delegate has run
                    // at ContextIdle priority. As a result, rows are added in page order and
                    // purchasesCount is final by the time the label is set after the loop.
                    Dispatcher.Invoke(new Action(delegate ()
                    {
                        // Colour rules: Pending Freight with a nonzero FreightFinal is green and
                        // marks the row for the freight accept and reject buttons; Pending Freight
                        // with zero freight is red; Pending Parts is orange-red; any other status
                        // is black. These status matches are exact and case-sensitive.
                        if (purchase.FreightFinal != 0 && purchase.Status == "Pending Freight")
                        {
                            HasUpdatedFreight = true;
                            foreground = Brushes.Green;
                        }
                        else if (purchase.FreightFinal == 0 && purchase.Status == "Pending Freight")
                            foreground = Brushes.Red;
                        else if (purchase.Status == "Pending Parts")
                            foreground = Brushes.OrangeRed;
                        else
                        {
                            HasUpdatedFreight = false;
                            foreground = Brushes.Black;
                        }

                        // Applied after the chain above, so Shipped rows end up blue instead of
                        // black.
                        if (purchase.Status == "Shipped")
                            foreground = Brushes.Blue;

                        // Backorder rows get a grey, slightly faded cell background. Every other
                        // row resets to transparent at full opacity, because these values are
                        // shared across all rows.
                        if (purchase.IsBackorder)
                        {
                            background = Brushes.LightGray;
                            opacity = 0.8;
                        }
                        else
                        {
                            background = Brushes.Transparent;
                            opacity = 1;
                        }

                        // Row container. Its Tag holds the purchase for code that receives the
                        // row's mouse events or is handed the row panel.
                        StackPanel linestack = new StackPanel()
                        {
                            Orientation = System.Windows.Controls.Orientation.Horizontal,
                            Background = Brushes.White,
                            Margin = new System.Windows.Thickness(0, 0, 0, 3),
                            Tag = purchase
                        };

                        // Row number within the page, not across pages: the first row of any page
                        // shows 1.
                        CreateTextBoxInStackPanel((purchasesCount + 1).ToString(), "#", foreground, background, opacity, NumberBtn, linestack);
                        CreateTextBoxInStackPanel(purchase.Date.Trim(), "Date", foreground, background, opacity, DateBtn, linestack);

                        // The company column is added only for one user class, compared
                        // case-insensitively. For every other user, each row has one cell fewer.
                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                            CreateTextBoxInStackPanel(purchase.CompanyAbbrev.Trim(), "Company", foreground, background, opacity, CompanyBtn, linestack);

                        // Sales rep text defaults to the trimmed ContactName. When either
                        // responsible name is non-empty, it is replaced by whichever of the first
                        // and last names are present, joined by a space when both are. For
                        // example, a non-empty first name with an empty last name gives just the
                        // first name. These name parts are not trimmed.
                        string sales_rep = purchase.ContactName.Trim();

                        if (purchase.SalesResponsibleFirstName != string.Empty || purchase.SalesResponsibleLastName != string.Empty)
                        {
                            if (purchase.SalesResponsibleFirstName != string.Empty && purchase.SalesResponsibleLastName != string.Empty)
                                sales_rep = string.Format("{0} {1}", purchase.SalesResponsibleFirstName, purchase.SalesResponsibleLastName);
                            else if (purchase.SalesResponsibleFirstName != string.Empty && purchase.SalesResponsibleLastName == string.Empty)
                                sales_rep = string.Format("{0}", purchase.SalesResponsibleFirstName);
                            else if (purchase.SalesResponsibleFirstName == string.Empty && purchase.SalesResponsibleLastName != string.Empty)
                                sales_rep = string.Format("{0}", purchase.SalesResponsibleLastName);
                        }

                        CreateTextBoxInStackPanel(sales_rep, "Sales Rep", foreground, background, opacity, SalesRepBtn, linestack);
                        CreateTextBoxInStackPanel(purchase.ProjectPONum, "PO #", foreground, background, opacity, PONumBtn, linestack);
                        CreateTextBoxInStackPanel(purchase.ProjectName.Trim(), "Project Name", foreground, background, opacity, ProjectNameBtn, linestack);
                        // Shipped rows show the ship date in brackets when ShipDateTime does not
                        // contain 1900. Only the text before the first space is kept, so a value
                        // that has a time part shows just its date part. Any other case shows the
                        // plain status.
                        if (purchase.Status.ToUpper() == "SHIPPED")
                        {
                            if (purchase.ShipDateTime.Contains("1900") == false)
                            {
                                string status = string.Format("Shipped ({0})", purchase.ShipDateTime.Split(' ')[0]);

                                CreateTextBoxInStackPanel(status, "Status", foreground, background, opacity, StatusBtn, linestack);
                            }
                            else
                                CreateTextBoxInStackPanel(purchase.Status, "Status", foreground, background, opacity, StatusBtn, linestack);
                        }
                        else
                            CreateTextBoxInStackPanel(purchase.Status, "Status", foreground, background, opacity, StatusBtn, linestack);

                        // The content code is built from single characters in a fixed order: D for
                        // a positive design-tabs total, P for a positive parts total or Pending
                        // Parts status, C for custom content, 3 for third-party content and * for
                        // promo codes. A purchase with design tabs and promo codes shows D*, and
                        // one with none of these shows an empty cell.
                        string lineSource = string.Empty;

                        if (purchase.DesignTabsTotal > 0)
                            lineSource += "D";

                        if (purchase.PartsTotal > 0 || purchase.Status == "Pending Parts")
                            lineSource += "P";

                        if (purchase.HasCustom)
                            lineSource += "C";

                        if (purchase.HasThirdParty)
                            lineSource += "3";

                        if (purchase.HasPromoCodes)
                            lineSource += "*";

                        CreateTextBoxInStackPanel(lineSource, "Content", foreground, background, opacity, ContentBtn, linestack);

                        // Parse properly Hold To Date, Adj Ship Date, and project_est_ship_date to grab the latest date to display as est ship date

                        bool isHoldToDateBlankOr1900 = (purchase.HoldToDate == string.Empty || purchase.HoldToDate.Contains("1900"));
                        bool isAdjShipDateBlankOr1900  = (purchase.AdjShipDate == string.Empty || purchase.AdjShipDate.Contains("1900"));
                        bool isAdjShipDateEarlier = false;

                        // The two dates are compared only when both are usable. TryParse uses the
                        // current culture, not the en-US rules of the sorts, and a failed parse
                        // leaves DateTime.MinValue. As a result, an unparsable HoldToDate never
                        // counts as the later date. isAdjShipDateEarlier becomes true exactly when
                        // the hold date is strictly later than the adjusted date.
                        if (isHoldToDateBlankOr1900 == false && isAdjShipDateBlankOr1900 == false)
                        {
                            DateTime.TryParse(purchase.HoldToDate, out DateTime holdToDate_SD);
                            DateTime.TryParse(purchase.AdjShipDate, out DateTime adjShipDate_SD);

                            if (holdToDate_SD > adjShipDate_SD)
                                isAdjShipDateEarlier = true;
                        }

                        // HoldToDate is shown when it is the only usable date or strictly the
                        // later of the two. AdjShipDate is shown when it is usable and not
                        // earlier, so equal dates pick it. If neither applies, ProjectEstShipDate
                        // is shown. For example, a hold date a week after the adjusted date shows
                        // the hold date.
                        if ((isHoldToDateBlankOr1900 == false && isAdjShipDateBlankOr1900 == true) || isAdjShipDateEarlier == true)
                        {
                            // As with the other two branches, only the text before the first space
                            // is kept, which drops any time part.
                            string holdToDate = purchase.HoldToDate;

                            if (purchase.HoldToDate.Contains(" "))
                                holdToDate = purchase.HoldToDate.Split(' ')[0];

                            CreateTextBoxInStackPanel(holdToDate, "HoldToDate", foreground, background, opacity, EstShipDateBtn, linestack);

                        } else if (isAdjShipDateEarlier == false && isAdjShipDateBlankOr1900 == false)
                        {
                            string adjShipDate = purchase.AdjShipDate;

                            if (purchase.AdjShipDate.Contains(" "))
                                adjShipDate = purchase.AdjShipDate.Split(' ')[0];

                            CreateTextBoxInStackPanel(adjShipDate, "AdjShipDate", foreground, background, opacity, EstShipDateBtn, linestack);

                        } else
                        {
                            // Fallback: ProjectEstShipDate is shown without any blank or 1900
                            // check of its own.
                            string estShipDate = purchase.ProjectEstShipDate;

                            if (purchase.ProjectEstShipDate.Contains(" "))
                                estShipDate = purchase.ProjectEstShipDate.Split(' ')[0];

                            CreateTextBoxInStackPanel(estShipDate, "EstShipDate", foreground, background, opacity, EstShipDateBtn, linestack);
                        }

                        // Action buttons for the row, collected in their own horizontal panel that
                        // is added to the row after all the text cells.
                        StackPanel worksheetStack = new StackPanel()
                        {
                            Orientation = System.Windows.Controls.Orientation.Horizontal
                        };

                        // Regular purchases get working buttons. Backorders, in the else branch,
                        // get the same first two buttons permanently disabled with no Tag or
                        // handler, plus their own confirmation and information buttons.
                        if (purchase.IsBackorder == false)
                        {
                            // The review button's Tag is the purchase alone.
                            Button ApprvBtn = new Button()
                            {
                                Content = "\xE094",
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Normal,
                                Foreground = Brushes.Black,
                                Background = Brushes.LightGray,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(3, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                ToolTip = "Purchase Review",
                                Tag = purchase
                            };

                            // Review is disabled whenever the table selector sits at index 1.
                            if (TableCb.SelectedIndex != 1)
                                ApprvBtn.Click += new RoutedEventHandler(ReviewBtn_Click);
                            else
                            {
                                ApprvBtn.IsEnabled = false;
                                ApprvBtn.Opacity = 0.5;
                            }

                            worksheetStack.Children.Add(ApprvBtn);

                            // The Tag is a list with the purchase first and its row panel second,
                            // so the click handler receives both.
                            Button loadBtn = new Button()
                            {
                                Content = "\xE118",
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Normal,
                                Foreground = Converter.GetBrushFromHexString("#FF0080C0"),
                                Background = Brushes.LightGreen,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(3, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                ToolTip = "Load Project",
                                Tag = new List<Object> { purchase, linestack }
                            };

                            // Loading is blocked for rows listed from the cancelled table. Setting
                            // IsHitTestVisible to false also stops the button from receiving any
                            // mouse input.
                            if (_SourceTable != "Purchases.Cancelled")
                            {
                                loadBtn.Click += new RoutedEventHandler(LoadBtn_Click);
                            }
                            else
                            {
                                loadBtn.IsEnabled = false;
                                loadBtn.IsHitTestVisible = false;
                                loadBtn.Opacity = 0.4;
                            }

                            worksheetStack.Children.Add(loadBtn);

                            Button submitConfirmBtn = new Button()
                            {
                                Content = "\xEA90",
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Normal,
                                Foreground = Converter.GetBrushFromHexString("#FF0080C0"),
                                Background = Brushes.LightBlue,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(3, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                ToolTip = "Submittal Confirmation",
                                Tag = new List<Object> { purchase, linestack }
                            };

                            // Submittal confirmation works in every table except the saved and
                            // cancelled ones.
                            if (_SourceTable != "Purchases.Saved" && _SourceTable != "Purchases.Cancelled")
                                submitConfirmBtn.Click += new RoutedEventHandler(SubmitConfirmBtn_Click);
                            else
                            {
                                submitConfirmBtn.IsEnabled = false;
                                submitConfirmBtn.IsHitTestVisible = false;
                                submitConfirmBtn.Opacity = 0.4;
                            }
                            worksheetStack.Children.Add(submitConfirmBtn);

                            // The information button turns yellow when the purchase has customer
                            // notes, which makes those rows stand out.
                            Brush notes_highlight = Brushes.LightGray;

                            if (purchase.CustomerNotes != string.Empty)
                                notes_highlight = Brushes.Yellow;

                            Button purchaseInfoBtn = new Button()
                            {
                                Content = "\xe783",
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Normal,
                                Foreground = Brushes.Black,
                                Background = notes_highlight,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(5, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                ToolTip = "Purchase Information",
                                Tag = new List<Object> { purchase, linestack }
                            };

                            // InformationBtn_Click receives the same purchase-and-row Tag as the
                            // load and confirmation buttons.
                            purchaseInfoBtn.Click += new RoutedEventHandler(InformationBtn_Click);
                            worksheetStack.Children.Add(purchaseInfoBtn);

                            // On Hold purchases get an extra P button wired to PendingBtn_Click,
                            // with the purchase alone as its Tag.
                            if (purchase.Status == "On Hold")
                            {
                                Button pendingBtn = new Button()
                                {
                                    Content = "P",
                                    FontWeight = FontWeights.Normal,
                                    Background = Brushes.LightGray,
                                    BorderThickness = new Thickness(0),
                                    Margin = new System.Windows.Thickness(3, 0, 0, 0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                    Width = 20,
                                    Height = 22,
                                    Tag = purchase
                                };

                                pendingBtn.Click += new RoutedEventHandler(PendingBtn_Click);
                                worksheetStack.Children.Add(pendingBtn);
                            }
                        }
                        else
                        {
                            // Same two leading buttons as regular rows, but disabled, faded and
                            // ignoring the mouse, with no Tag or handler.
                            Button ApprvBtn = new Button()
                            {
                                Content = "\xE094",
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Normal,
                                Foreground = Brushes.Black,
                                Background = Brushes.LightGray,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(3, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                ToolTip = "Purchase Review",
                                IsEnabled = false,
                                IsHitTestVisible = false,
                                Opacity = 0.4,
                            };

                            worksheetStack.Children.Add(ApprvBtn);

                            Button loadBtn = new Button()
                            {
                                Content = "\xE118",
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Normal,
                                Foreground = Converter.GetBrushFromHexString("#FF0080C0"),
                                Background = Brushes.LightGreen,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(3, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                ToolTip = "Load Project",
                                IsEnabled = false,
                                IsHitTestVisible = false,
                                Opacity = 0.4
                            };

                            worksheetStack.Children.Add(loadBtn);

                            // Backorder confirmation reuses SubmitConfirmBtn_Click, with the same
                            // purchase-and-row Tag and the same table rule as regular submittal
                            // confirmation.
                            Button backorderSubmitBtn = new Button()
                            {
                                Content = "\xEA90",
                                FontWeight = FontWeights.Normal,
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                Foreground = GraphicsHelper.Converter.GetBrushFromHexString("#FF777777"),
                                Background = Brushes.LightGray,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(3, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                ToolTip = "Backorder Confirmation",
                                Tag = new List<Object> { purchase, linestack }
                            };

                            if (_SourceTable != "Purchases.Saved" && _SourceTable != "Purchases.Cancelled")
                                backorderSubmitBtn.Click += new RoutedEventHandler(SubmitConfirmBtn_Click);
                            else
                            {
                                backorderSubmitBtn.IsEnabled = false;
                                backorderSubmitBtn.IsHitTestVisible = false;
                                backorderSubmitBtn.Opacity = 0.4;
                            }

                            worksheetStack.Children.Add(backorderSubmitBtn);

                            // Same customer-notes highlight rule as for regular rows.
                            Brush notes_highlight = Brushes.LightGray;

                            if (purchase.CustomerNotes != string.Empty)
                                notes_highlight = Brushes.Yellow;

                            Button backorderInfoBtn = new Button()
                            {
                                Content = "\xe783",
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Normal,
                                Foreground = Brushes.Black,
                                Background = notes_highlight,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(5, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                ToolTip = "Backorder Information",
                                Tag = new List<Object> { purchase, linestack }
                            };

                            backorderInfoBtn.Click += new RoutedEventHandler(InformationBtn_Click);
                            worksheetStack.Children.Add(backorderInfoBtn);
                        }

                        // The cancel and delete buttons are built for every row. Whether they are
                        // added, and whether they work, depends on the permission check below.
                        Button cancelPurchaseBtn = new Button()
                        {
                            Content = "C",
                            FontSize = 11,
                            FontWeight = FontWeights.Normal,
                            Background = Brushes.Salmon,
                            BorderThickness = new Thickness(0),
                            Margin = new System.Windows.Thickness(3, 0, 0, 0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            VerticalAlignment = System.Windows.VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            ToolTip = "Cancel Purchase",
                            Tag = purchase
                        };

                        cancelPurchaseBtn.Click += new RoutedEventHandler(CancelPurchaseBtn_Click);

                        // The X button is wired to DeleteBtn_Click, with the purchase alone as its
                        // Tag.
                        Button NoteBtn = new Button()
                        {
                            Content = "X",
                            FontWeight = FontWeights.Normal,
                            Foreground = Converter.GetBrushFromHexString("#FF0080C0"),
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            Margin = new System.Windows.Thickness(3, 0, 0, 0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            VerticalAlignment = System.Windows.VerticalAlignment.Center,
                            Width = 20,
                            Height = 22,
                            Tag = purchase
                        };

                        NoteBtn.Click += new RoutedEventHandler(DeleteBtn_Click);

                        // Because && binds tighter than ||, the check passes when any one of these
                        // holds: the user class matches exactly (case-sensitive here) and the user
                        // may process purchase requests; the status contains PENDING or SAVED and
                        // PDUserName equals the current user name; or the status contains PENDING
                        // and the user may edit tables.
                        if (_MainWindow.UserInformation.UserClass == "Quavivan" && _MainWindow.UserPermissions.ProcessPurchaseRequests == 1
                            || ((purchase.Status.ToUpper().Contains("PENDING") && purchase.PDUserName == _MainWindow.UserInformation.User_Name)
                            || (purchase.Status.ToUpper().Contains("SAVED") && purchase.PDUserName == _MainWindow.UserInformation.User_Name)
                            || (purchase.Status.ToUpper().Contains("PENDING") && _MainWindow.UserPermissions.EditTables == 1)))
                        {
                            // Cancel is added only for rows that are not saved, not backorders and
                            // not listed from the cancelled table.
                            if (purchase.Status.ToUpper().Contains("SAVED") == false && purchase.IsBackorder == false)
                            {
                                if (_SourceTable != "Purchases.Cancelled")
                                {
                                    worksheetStack.Children.Add(cancelPurchaseBtn);
                                }
                            }

                            // Again && binds before ||: the X button appears on a non-backorder
                            // row when the current user is PDU.Instance.DevUser, or on any row
                            // whose status contains SAVED, backorder or not.
                            if (purchase.IsBackorder == false && _MainWindow.UserInformation.User_Name == PDU.Instance.DevUser || purchase.Status.ToUpper().Contains("SAVED"))
                                worksheetStack.Children.Add(NoteBtn);
                        }
                        else
                        {
                            // Users who fail the check still see the cancel button, but faded,
                            // transparent and ignoring the mouse, so its Click handler cannot be
                            // triggered by clicking.
                            cancelPurchaseBtn.Opacity = 0.5;
                            cancelPurchaseBtn.Background = Brushes.Transparent;
                            cancelPurchaseBtn.IsHitTestVisible = false;

                            worksheetStack.Children.Add(cancelPurchaseBtn);
                        }

                        linestack.Children.Add(worksheetStack);

                        // The freight accept and reject buttons sit after the action panel. They
                        // are built only when the colour chain above set HasUpdatedFreight, and
                        // they are left out for the cancelled table.
                        if (HasUpdatedFreight)
                        {
                            Button freight_accept = new Button()
                            {
                                Content = "\xE209",
                                FontWeight = FontWeights.Normal,
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                Background = Brushes.Transparent,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(3, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                Tag = purchase
                            };

                            // Both freight handlers receive the purchase alone as the Tag.
                            freight_accept.Click += new RoutedEventHandler(AcceptFreightBtn_Click);

                            if ( _SourceTable != "Purchases.Cancelled")
                                linestack.Children.Add(freight_accept);

                            Button freight_reject = new Button()
                            {
                                Content = "\xE19E",
                                FontWeight = FontWeights.Normal,
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                Background = Brushes.Transparent,
                                BorderThickness = new Thickness(0),
                                Margin = new System.Windows.Thickness(3, 0, 0, 0),
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                Width = 20,
                                Height = 22,
                                Tag = purchase
                            };

                            freight_reject.Click += new RoutedEventHandler(RejectFreightBtn_Click);

                            if (_SourceTable != "Purchases.Cancelled")
                                linestack.Children.Add(freight_reject);
                        }

                        // Row-level mouse handlers. The sender is the row panel, whose Tag is the
                        // purchase.
                        linestack.MouseEnter += new MouseEventHandler(LineItemStack_MouseEnter);
                        linestack.MouseLeave += new MouseEventHandler(LineItemStack_MouseLeave);
                        linestack.MouseDown += new MouseButtonEventHandler(LineItemStack_MouseDown);

                        // The row is added and counted inside the same delegate, which keeps
                        // purchasesCount equal to the number of rows on screen.
                        ReportLineItemStack.Children.Add(linestack);
                        purchasesCount++;
                    }
                        ), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }

                // The label shows rows on this page, then the total matches. For example, a full
                // page of 25 out of 130 results reads "25 [130]".
                Purchases_CountTb.Text = string.Format("{0} [{1}]", purchasesCount, _RecordCount);

                // Reopens the guard so the next call can rebuild the list.
                loadcomplete = true;
            }
        }

        #endregion
    }
}
