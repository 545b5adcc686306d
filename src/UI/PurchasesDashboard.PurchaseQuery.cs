/*
 * Builds the purchase list shown on the dashboard, either by querying the database through
 * GALMELIN_Operations.GetPurchaseByCompanyName or by filtering the in-memory _ReportLinetems
 * collection. The LoadFromDatabase argument, the TableCb selection and the _Saved flag decide the
 * path, and the saved-table path also keeps only the current user's purchases. Filter values come
 * partly from the arguments and partly from dashboard controls: the date text boxes, the company
 * combo box and the project name text box. Along the way the method changes shared window state:
 * company panel visibility, TableCb selection, _Saved and _SourceTable. Database paths retry after
 * a delay when a call returns null, and a null result from this method means ErrorMessage was set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PurchaseManager;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
    public partial class PurchasesDashboard : Window
    {
        #region Private Methods
        /// <summary>
        /// Returns the filtered purchases, possibly an empty list, or null after setting
        /// ErrorMessage when a database call in a single-retry branch still returns null.
        /// LoadFromDatabase is only a starting value, because TableCb index 2 forces it to true. In
        /// the in-memory search, an empty string for a filter argument means that filter is not
        /// applied.
        /// </summary>
        private List<PurchasesExt> GetPurchasesByCompanyFromReportLines(bool LoadFromDatabase,
                                                                        string projectname,
                                                                        string purchaseID, 
                                                                        string repname,
                                                                        string poNumber,
                                                                        string soNumber,
                                                                        string desired_status, 
                                                                        int pageNumber)
        {
            List<PurchasesExt> list = new List<PurchasesExt>();
            // Stays empty unless a company is chosen below, and an empty company name adds no
            // company condition to the in-memory search.
            string companyname = string.Empty;
            // Every text filter goes through Replace("'", addSQuotes) before a database call,
            // which doubles each apostrophe, so it's becomes it''s, the usual way to write a quote
            // inside an SQL string literal.
            string addSQuotes = "''";


            // Create the load timer
            System.Diagnostics.Stopwatch LoadWatch = new System.Diagnostics.Stopwatch();

            // Start it
            LoadWatch.Start();

            
            // Both dates keep the DateTime default (DateTime.MinValue) unless the date panel is
            // active, and these values are passed to every database call and to the in-memory date
            // test as they are.
            DateTime FromDate = new DateTime();
            DateTime ToDate = new DateTime();
            // The hit-test visibility of DateStack serves as the switch for date filtering, and
            // when it is false neither date text box is read.
            if (DateStack.IsHitTestVisible)
            {
                FromDate = FromDateTb.Text.ConvertStringToDateTime();
                ToDate = ToDateTb.Text.ConvertStringToDateTime();
            }

            // ToUpper makes the user class comparison case-insensitive. For any other class, the
            // company is fixed to the distributor's company name and the company controls are
            // hidden, so the company combo cannot widen their search. Hidden keeps the panel's
            // layout space, while Collapsed also removes the button's space.
            if (_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
            {
                companyname = _PurchaseManagerWindow.Distributor.Company_Name;
                CompanyStack.Visibility = Visibility.Hidden;
                CompanyBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                CompanyStack.Visibility = Visibility.Visible;
                // Index 0 leaves companyname empty, so no company filter applies, and any other
                // index takes the selected item's content text. The cast assumes the items are
                // ComboBoxItem instances.
                if (CompanyNameCb.SelectedIndex != 0)
                {
                    companyname = (CompanyNameCb.Items[CompanyNameCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                }
                
            }


            // Index 2 of TableCb always sends the load to the database, whatever the caller
            // passed.
            if (TableCb.SelectedIndex == 2)
                LoadFromDatabase = true;

            if (LoadFromDatabase)
            {
                // The saved table is used when the _Saved flag is set or TableCb already shows
                // index 1, and setting _SourceTable here also affects later calls that read it.
                if (_Saved || TableCb.SelectedIndex == 1)       // Load Saved
                {
                    _SourceTable = "Purchases.Saved";
                    // The handler is detached while SelectedIndex is set in code, so this change
                    // does not re-enter TableCb_SelectionChanged and start another load. It is
                    // reattached right after, so user changes still reach the handler.
                    TableCb.SelectionChanged -= TableCb_SelectionChanged;
                    TableCb.SelectedIndex = 1;
                    TableCb.SelectionChanged += TableCb_SelectionChanged;
                    // Clearing the flag means the next call only uses the saved table again if
                    // TableCb stays at index 1 or the flag is set anew.
                    _Saved=false;
                    // Because of ToUpper, "any", "Any" and "ANY" all take the else branch, where
                    // an empty status argument is sent. Any other value, such as "Open", is passed
                    // through unchanged.
                    if (desired_status.ToUpper() != "ANY")
                    {
                        // All calls in this method use the same argument order, and within each
                        // if/else pair only the status argument differs: desired_status in one
                        // branch, empty in the other. The project filter for the database comes
                        // from the ProjectNameTb text box, not from the projectname parameter.
                        list=GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        desired_status, 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );

                        // There is one retry after Utilities.ThreadDelay, and if it also returns
                        // null the method falls through to the error return below.
                        if (list == null)
                        {
                           Utilities.Utilities.ThreadDelay();
                           // RETRY SQL COMMAND
                            list = GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases, 
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes),
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        desired_status, 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );
                        }

                        // Are we null?
                        if (list == null)
                        {
                            // The null return tells the caller to read ErrorMessage. On this path
                            // the method returns before the stopwatch is stopped, so LoadTime
                            // keeps its previous value.
                            ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
                            return null;
                      }
                    }
                    else {
                        list=GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );

                        // Unlike the single retry in the other branch, this loop keeps calling
                        // with a delay between attempts until a non-null list arrives. The calling
                        // thread waits for as long as the call keeps returning null.
                        while (list == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            // RETRY SQL COMMAND
                            list = GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );
                        }

                        // Are we null?
                        if (list == null)
                        {
                            ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
                            return null;
                        }
                      }

                    // Saved rows are narrowed to those whose PDUserName equals the logged-in
                    // User_Name. The == comparison on strings is exact and case-sensitive.
                    var query = from p in list
                                where p.PDUserName == _MainWindow.UserInformation.User_Name
                                select p;

                 // ToList runs the query once and replaces list with the narrowed copy.
                 list = query.ToList();
                }
                else
                {
                    // The non-saved database path queries whatever table _SourceTable currently
                    // holds, which this method sets only on the saved path.
                    if (desired_status.ToUpper() != "ANY")
                    {
                        list=GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        desired_status, 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );

                        // This branch also retries until a non-null list comes back, with a delay
                        // before each new attempt.
                        while (list == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            // RETRY SQL COMMAND
                            list = GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        desired_status, 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );
                        }

                        // Are we null?
                        if (list == null)
                        {
                            ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
                            return null;
                      }
                    }
                    else {
                        list = GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );

                        while (list == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            // RETRY SQL COMMAND
                            list = GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );
                        }

                        // Are we null?
                        if (list == null)
                        {
                            ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
                            return null;
                        }
                      }

                    // This query has no condition, so ToList below gives a new list with the same
                    // elements in the same order.
                    var query = from p in list
                                select p;

                    list = query.ToList();
                }
            }
            else
            {
                // Even when the caller did not ask for a database load, the saved selection still
                // queries the database, using the same steps as the saved branch above.
                if (_Saved || TableCb.SelectedIndex == 1)       // Load Saved
                {
                    _SourceTable = "Purchases.Saved";
                    TableCb.SelectionChanged -= TableCb_SelectionChanged;
                    TableCb.SelectedIndex = 1;
                    TableCb.SelectionChanged += TableCb_SelectionChanged;
                    // This clears the flag for the same reason as in the database path above.
                    _Saved = false;
                    // The status check works the same way as above: "ANY" in any letter case sends
                    // an empty status.
                    if (desired_status.ToUpper() != "ANY")
                    {
                        list=GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        desired_status, 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );

                        // There is a single retry after the delay, and a second null ends in the
                        // error return.
                        if (list == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            // RETRY SQL COMMAND
                            list = GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases, 
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes),
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        desired_status, 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );
                        }

                        // Are we null?
                        if (list == null)
                        {
                            // The method returns early with ErrorMessage set, and LoadTime is not
                            // updated.
                            ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
                            return null;
                      }
                    }
                    else {
                        list = GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );

                        // The loop keeps retrying with a delay until the call returns a list.
                        while (list == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            // RETRY SQL COMMAND
                            list = GALMELIN_Operations.GetPurchaseByCompanyName(
                                                        _SourceTable, 
                                                        "Date", 
                                                        companyname.Trim().Replace("'",addSQuotes), 
                                                        showTestPurchases,
                                                        ProjectNameTb.Text.Trim().Replace("'",addSQuotes), 
                                                        purchaseID.Trim().Replace("'",addSQuotes),
                                                        repname.Trim().Replace("'",addSQuotes), 
                                                        poNumber.Trim().Replace("'",addSQuotes), 
                                                        soNumber.Trim().Replace("'",addSQuotes), 
                                                        "", 
                                                        "", 
                                                        "", 
                                                        FromDate, // from date
                                                        ToDate, // to date
                                                        "", 
                                                        false, true
                                                        );
                        }

                        // Are we null?
                        if (list == null)
                        {
                            ErrorMessage = "GetPurchaseByCompanyName Error. Unable to connect to the Quavivan database server.";
                            return null;
                        }
                      }
                    // Saved results are again limited to rows owned by the current user name, with
                    // an exact match.
                    var query = from p in list
                                where p.PDUserName == _MainWindow.UserInformation.User_Name
                                select p;

                    list = query.ToList();
                }
                else
                {
                    // With the date panel inactive, the in-memory query below has no date
                    // condition at all.
                    if (DateStack.IsHitTestVisible == false)
                    {
                        // The swap makes sure FromDate is not later than ToDate. For example, 10
                        // March to 1 March becomes 1 March to 10 March.
                        if (FromDate > ToDate)
                        {
                            // Swap the dates
                            DateTime saveDate = FromDate;
                            FromDate = ToDate;
                            ToDate = saveDate;
                        }
                        // A non-zero combo index replaces companyname here, including a value set
                        // from the distributor above.
                        if (CompanyNameCb.SelectedIndex != 0)
                        {
                            companyname = (CompanyNameCb.Items[CompanyNameCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                        }

                        // The nested conditional applies only the first filter that is not empty,
                        // in this order: purchaseID, projectname, companyname, poNumber, soNumber,
                        // repname, status. Later filters are ignored. For example, with purchaseID
                        // empty, projectname "road" and poNumber "77", a line passes when its
                        // PurchaseID is non-empty and its ProjectName contains "ROAD" in any case,
                        // and the PO number is never checked. The purchase ID test is
                        // case-sensitive, while the others compare upper-cased text.
                        var query = from line in _ReportLinetems

                                    where purchaseID != string.Empty ? line.PurchaseID.Contains(purchaseID) :
                                          line.PurchaseID != string.Empty && projectname != string.Empty ? line.ProjectName.ToUpper().Contains(projectname.ToUpper()) :
                                          line.PurchaseID != string.Empty && companyname != string.Empty ? line.CompanyName.ToUpper().Contains(companyname.ToUpper()) :
                                          line.PurchaseID != string.Empty && poNumber != string.Empty ? line.ProjectPONum.ToUpper().Contains(poNumber.ToUpper()) :
                                          line.PurchaseID != string.Empty && soNumber != string.Empty ? line.SONumber.ToUpper().Contains(soNumber.ToUpper()) :
                                          line.PurchaseID != string.Empty && repname != string.Empty ? string.Format("{0} {1}", line.SalesResponsibleFirstName.ToUpper(), line.SalesResponsibleLastName.ToUpper()).Contains(repname.ToUpper()) :
                                          line.PurchaseID != string.Empty && desired_status != "Any" ? line.Status == desired_status : line.PurchaseID != string.Empty

                                    select line;

                        // The resulting list refers to the same PurchasesExt objects as
                        // _ReportLinetems, because only the list itself is new.
                        list = query.ToList();
                    }
                    else
                    {
                        // SEARCH
                        if (CompanyNameCb.SelectedIndex != 0)
                        {
                            companyname = (CompanyNameCb.Items[CompanyNameCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                        }
                        // This is the same first-match chain, but its final fallback adds the date
                        // range. When no text filter or status is set, a line passes only if its
                        // Date parses to a value from FromDate to ToDate inclusive. For example,
                        // with a range of 1 Jan to 31 Jan, a line dated 15 Jan passes and one
                        // dated 1 Feb does not. DateTime.Parse uses the current culture and throws
                        // on text it cannot parse.
                        var query = from line in _ReportLinetems

                                    where purchaseID != string.Empty ? line.PurchaseID.Contains(purchaseID) :
                                          line.PurchaseID != string.Empty && projectname != string.Empty ? line.ProjectName.ToUpper().Contains(projectname.ToUpper()) :
                                          line.PurchaseID != string.Empty && companyname != string.Empty ? line.CompanyName.ToUpper().Contains(companyname.ToUpper()) :
                                          line.PurchaseID != string.Empty && poNumber != string.Empty ? line.ProjectPONum.ToUpper().Contains(poNumber.ToUpper()) :
                                          line.PurchaseID != string.Empty && soNumber != string.Empty ? line.SONumber.ToUpper().Contains(soNumber.ToUpper()) :
                                          line.PurchaseID != string.Empty && repname != string.Empty ? string.Format("{0} {1}", line.SalesResponsibleFirstName.ToUpper(), line.SalesResponsibleLastName.ToUpper()).Contains(repname.ToUpper()) :
                                          line.PurchaseID != string.Empty && desired_status != "Any" ? line.Status == desired_status : 
                                          
                                          line.PurchaseID != string.Empty && DateTime.Parse(line.Date) >= FromDate && DateTime.Parse(line.Date) <= ToDate
                                          
                                    select line;

                        list = query.ToList();

                        // The chain stops at the company test before it reaches the date test, so
                        // when a company is set the result is filtered to the date range here. The
                        // same applies when an earlier filter such as purchaseID matched. For
                        // example, a line for the chosen company dated February passes the query
                        // for a January range but is dropped in this loop. ToUpper does not change
                        // whether the string is empty.
                        if (companyname.ToUpper() != string.Empty)
                        {
                            List<PurchasesExt> datelist = new List<PurchasesExt>();
                            foreach (var item in list)
                            {
                                // Both bounds are inclusive, and each date is parsed twice with
                                // the same culture-dependent DateTime.Parse as the query.
                                if (DateTime.Parse(item.Date) >= FromDate && DateTime.Parse(item.Date) <= ToDate)
                                    datelist.Add(item);
                            }
                            list = datelist;
                        }
                    }

                    // With no condition, this only copies list into a new list in the same order.
                    var q = from p in list
                            select p;

                    list = q.ToList();

                }

            }

        // The timing covers every path that reaches this line, and the early null returns above
        // never get here.
        LoadWatch.Stop();

            // Get the elapsed time as a TimeSpan value.
            TimeSpan ts = LoadWatch.Elapsed;

            // LoadTime keeps the elapsed seconds rounded to two decimals, so 1.2349 seconds is
            // stored and printed as 1.23.
            LoadTime = Math.Round(ts.TotalSeconds, 2);
            Console.WriteLine("GetPurchaseByCompanyName took " + Math.Round(ts.TotalSeconds,2).ToString() + " seconds");

            // The returned list may be empty when nothing matched, which callers can tell apart
            // from the null error result.
            return list;
        }
        #endregion
    }
}
