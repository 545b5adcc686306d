/*
 * Lists freight requests and quotes one page at a time and loads a chosen one into the editing
 * form. A search goes through RequestSearch to PopulateFreightQuoteDatabase, which picks a company
 * filter from the user class, the distributor combo and _Distributor. It then fetches the matching
 * records into _ReportLinetems and builds a clickable row per record on the page. Every row and
 * row button carries its record in Tag, and the handlers read it back. A row click re-reads the
 * full record and fills the form, Info shows the parts and design tabs in a dialog, and Cancel and
 * Restore change FQStatus and reload page 1. FreightCalculation separately turns the company
 * fields and an order amount into the text of FQAmountTb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PurchaseManager.Utilities;
using PurchaseManager.UI.Forms;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms
{
    public partial class FreightQuoteWindow : Window
    {
        /// <summary>
        /// Pages are 1-based; the page is stored in _PageNumber before the list is rebuilt for it.
        /// </summary>
        private void RequestSearch(int pageNumber)
        {
            _PageNumber = pageNumber;
            PopulateFreightQuoteDatabase(pageNumber);
        }

        /// <summary>
        /// SelectedIndex -1 (nothing selected) also gives "All", because the test is "&gt; 0". The
        /// search restarts at page 1 because the new filter may have fewer pages than the current
        /// page number. For a QUAVIVAN user, PopulateFreightQuoteDatabase may still replace
        /// _SelectedCompany from the combo or _Distributor.
        /// </summary>
        private void CbDistributors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 ("All") lists every company.
            _SelectedCompany = cbDistributors.SelectedIndex > 0 ? cbDistributors.SelectedItem.ToString() : "All";
            RequestSearch(1);
        }

        private void RefreshCompaniesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the distributor companies and contacts from the database.
            PopulateCbDistributors(true, _Distributor, false);
        }

        /// <summary>
        /// Picking a company fills its abbreviation, account number and state, and lists its
        /// contacts (Tag: the contact) in cbDistributorContact.
        /// </summary>
        private void CompanyNameCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is -1 when the combo has been cleared or reset; returning here keeps
            // SelectedItem.ToString from running on a null item.
            if (CompanyNameCb.SelectedIndex == -1) return;

            string companyName = CompanyNameCb.SelectedItem.ToString();
            // A name missing from DistributorCompanies leaves _Distributor unchanged, so the three
            // text boxes below then show the previously chosen distributor's values.
            if (_MainWindow.DistributorCompanies.ContainsKey(companyName))
                _Distributor = _MainWindow.DistributorCompanies[companyName];

            CompanyAbbrevTb.Text = _Distributor.Company_Name_Abbrev;
            AccountNumTb.Text = _Distributor.AccountNum;
            StateTerritoryTb.Text = _Distributor.Company_State;

            // Contacts are cleared first so the list never mixes two companies. The display name
            // is trimmed, so a contact with an empty last name shows just the first name, which is
            // the same form LineItemStack_MouseDown builds to find it again.
            cbDistributorContact.Items.Clear();
            if (_MainWindow.DistributorContacts.ContainsKey(companyName))
            {
                foreach (DistributorContactExt dc in _MainWindow.DistributorContacts[companyName])
                    cbDistributorContact.Items.Add(new ComboBoxItem { Content = string.Format("{0} {1}", dc.Contact_First_Name, dc.Contact_Last_Name).Trim(), Tag = dc });
            }
        }

        /// <summary>
        /// Quotes the freight for the order amount alone: the freight overrides of the listed
        /// items and the freight table of the state / territory give the amount shown in
        /// FQAmountTb ("Call" when there is no amount).
        /// </summary>
        private void FreightCalculation(double orderAmount)
        {
            // These fields are filled by CompanyNameCb_SelectionChanged or by loading a row, and
            // the user may also have edited them.
            string abbrev = CompanyAbbrevTb.Text;
            string acct = AccountNumTb.Text;
            string territory = StateTerritoryTb.Text;

            // A quote needs a nonzero amount, a territory, and at least one of abbreviation or
            // account number. In any other case the amount and its tooltip are cleared rather than
            // left from an earlier quote.
            if (orderAmount != 0 && territory != string.Empty && (abbrev != string.Empty || acct != string.Empty))
            {
                (double subtractAmount, double addAmount, double moundsTotal) = GetItemsWithFreightOverrides(0, 0, 0, abbrev, acct, territory);

                FreightQuote fqData = new FreightQuote(_MainWindow, orderAmount, subtractAmount, addAmount, moundsTotal, abbrev, acct, territory);

                // Result is read as text. Text with no "$" and no "Call" is kept as is, e.g.
                // "125.5". Text with "$" has it and any commas removed, so "$1,250.00" becomes
                // "1250.00". If the text contains both "Call" and "$", the "$" branch applies.
                // Anything else becomes empty, which the next line turns into "Call".
                FQAmountTb.Text = !fqData.Result.Contains("$") && !fqData.Result.Contains("Call") && fqData.Result != string.Empty ?
                    fqData.Result : fqData.Result.Contains("$") ? fqData.Result.Replace("$", "").Trim().Replace(",", "").Trim() : "";
                if (FQAmountTb.Text == string.Empty)
                    FQAmountTb.Text = "Call";
            }
            else
            {
                FQAmountTb.Text = string.Empty;
                FQAmountTb.ToolTip = null;
            }
        }

        /// <summary>
        /// Prints the full freight request / quote of a listed line (Tag) to PDF.
        /// </summary>
        private void PrintFRBtn_Click(object sender, RoutedEventArgs e)
        {
            // The row's print button puts the list record in its Tag; other senders are ignored.
            if (sender is Button && (sender as Button).Tag is FreightQuoteRecordExt)
            {
                // The record is read again by FRNumber, so the PDF is built from the stored copy
                // with its details, not from the list record. The distributor comes from the
                // record's own abbreviation, not from the company shown in the form.
                FreightQuoteRecordExt fqdata = GetFreightQuoteRecord(((sender as Button).Tag as FreightQuoteRecordExt).FRNumber);
                PDFFunctions.CreateLegacyFRPDF(_MainWindow, _MainWindow.GetDistributorFromAbbrev(fqdata.CompanyAbbrev), fqdata, fqdata.FinalFreight);
            }
        }

        /// <summary>
        /// Hover highlight for a list row.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
                (sender as StackPanel).Background = Brushes.SkyBlue;
        }

        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the Transparent background each row is created with in
            // PopulateFreightQuoteDatabase.
            if (sender is StackPanel)
                (sender as StackPanel).Background = Brushes.Transparent;
        }

        /// <summary>
        /// Reads a freight request / quote with its parts, ship-to data and design tabs, retrying
        /// until the server answers.
        /// </summary>
        private FreightQuoteRecordExt GetFreightQuoteRecord(string frNumber)
        {
            // A null result counts as a failed read. It is retried after each ThreadDelay with no
            // limit, so the method returns only once a record comes back.
            FreightQuoteRecordExt fqr = GALMELIN_Operations.GetFreightQuoteByID("FreightQuotes", "FRNumber", frNumber, true);
            while (fqr == null)
            {
                Utilities.Utilities.ThreadDelay();
                fqr = GALMELIN_Operations.GetFreightQuoteByID("FreightQuotes", "FRNumber", frNumber, true);
            }
            return fqr;
        }

        /// <summary>
        /// A click on a line loads its full record into the form (and into _ReportLinetems, which
        /// Submit compares against to update it). A cancelled or expired one has its tabs and
        /// Submit disabled.
        /// </summary>
        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Rows built by PopulateFreightQuoteDatabase carry their list record in Tag; the full
            // record is then read by its FRNumber.
            if (sender is StackPanel && (sender as StackPanel).Tag is FreightQuoteRecordExt)
            {
                FreightQuoteRecordExt fqr = GetFreightQuoteRecord(((sender as StackPanel).Tag as FreightQuoteRecordExt).FRNumber);
                // Replaces the list-level entry under the same FRNumber with the full record.
                _ReportLinetems[fqr.FRNumber] = fqr;
                // Empties the form first so nothing from the previously shown record remains.
                ClearFreightQuote(true);

                // Setting this index raises CompanyNameCb_SelectionChanged, which refills
                // cbDistributorContact and overwrites the abbreviation, account and state boxes
                // from _Distributor. That is why the contact is selected only after this line and
                // why those three boxes are set again from the record below.
                CompanyNameCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForStringValue(fqr.CompanyName, CompanyNameCb);
                // The name is built exactly as the contact items' Content is built (first and
                // last, trimmed) so the lookup can match.
                cbDistributorContact.SelectedIndex = GetSelectedIndexFromValue(cbDistributorContact, string.Format("{0} {1}", fqr.ContactFirstName, fqr.ContactLastName).Trim());
                ContactEmailTb.Text = fqr.ContactEmail;
                CompanyAbbrevTb.Text = fqr.CompanyAbbrev;
                AccountNumTb.Text = fqr.CompanyAccountNum;
                StateTerritoryTb.Text = fqr.StateTerritory;
                FRNumberTb.Text = fqr.FRNumber;
                FQNumberTb.Text = fqr.FQNumber;
                PurchaseIDTb.Text = fqr.PurchaseID;
                ProjectNameTb.Text = fqr.ProjectName;
                FQDateTb.Text = fqr.DateTime.ToShortDateString();
                // The carrier text is also written to ShippingCoTb, so a carrier not found in
                // ShippingCoCb still appears.
                ShippingCoCb.SelectedIndex = GetSelectedIndexFromValue(ShippingCoCb, fqr.Carrier);
                ShippingCoTb.Text = fqr.Carrier;
                NotesTb.Text = fqr.Notes;
                FQNotesTb.Text = fqr.FQNotes;

                LocationNameTb.Text = fqr.ShippingData.ShipName;
                AddressLine1Tb.Text = fqr.ShippingData.ShipAddress1;
                AddressLine2Tb.Text = fqr.ShippingData.ShipAddress2;
                CityTb.Text = fqr.ShippingData.ShipCity;
                // StateAbbrevToInt maps a state abbreviation to its combo index; an abbreviation
                // not in the map leaves no state selected (-1).
                StateCb.SelectedIndex = Utilities.Utilities.StateAbbrevToInt.ContainsKey(fqr.ShippingData.ShipState) ? Utilities.Utilities.StateAbbrevToInt[fqr.ShippingData.ShipState] : -1;
                ZipTb.Text = fqr.ShippingData.ShipPostalCode;
                CountryTb.Text = fqr.ShippingData.ShipCountry;
                ShipContactNameTb.Text = fqr.ShippingData.ContactName;
                ShipContactPhoneTb.Text = fqr.ShippingData.ContactPhone;

                // Sub-part rows (ParentPN not their own part number) go beneath the part before them.
                StackPanel partSp = null;
                PartsTableExt parentPart = null;
                foreach (PurchasesPartsExt pp in fqr.PurchasesPartsList)
                {
                    // A row opens a new part when it is its own parent or when no part has been
                    // added yet, so a leading sub-part row becomes a top-level part. For example,
                    // rows A (parent A), B (parent A), C (parent C) give part A with sub-part B,
                    // then part C. An empty Qty gives 1 and an empty MSRP gives a price of 0.
                    if (pp.PartNumber == pp.ParentPN || partSp == null)
                    {
                        parentPart = new PartsTableExt { PartNumber = pp.PartNumber, Description = pp.Description, Color = pp.Color,
                            Qty = pp.Qty != String.Empty ? Convert.ToDouble(pp.Qty) : 1.0, Price = pp.MSRP != String.Empty ? StringHelper.Numbers.GetDoubleFromCurrency(pp.MSRP) : 0.0 };
                        partSp = AddPart(parentPart, false);
                    }
                    else
                        AddSubPart(new PurchasesPartsDetailExt { PartNumber = pp.PartNumber, Description = pp.Description, Color = pp.Color, Qty = (int)Convert.ToDouble(pp.Qty) }, parentPart, partSp);
                }

                // The key is the one DeleteDesignTabBtn_Click falls back to for these cards.
                foreach (DesignTabInformation dti in fqr.DesignTabInfoList)
                {
                    CreateDesignTabVisual(dti);
                    // The key repeats the structure number on both sides of the bar, e.g. "12|12".
                    _DesignTabDictionary[string.Format("{0}|{0}", dti.StructureNumber)] = dti;
                }
                // The design panel is shown only when the record has design tabs.
                if (fqr.DesignTabInfoList.Count > 0) KCDContentControl.Visibility = Visibility.Visible;

                OrderAmountTb.Text = String.Format("{0}", fqr.OrderAmount);
                FQAmountTb.Text = fqr.FQAmount.ToString();
                FinalFreightTb.Text = fqr.FinalFreight.ToString();

                // A quote counts as expired when its status is ACTIVE in any letter case and its
                // date is more than 30 days in the past, e.g. an Active record saved 31 days ago.
                // EXPIRED is only shown here; the stored status is not changed. The "Cancelled"
                // test below is case-sensitive.
                bool isExpired = fqr.FQStatus.ToUpper() == "ACTIVE" && fqr.DateTime.AddDays(30) < DateTime.Now;
                FQStatusTb.Text = isExpired ? "EXPIRED" : fqr.FQStatus.ToUpper();
                if (isExpired || fqr.FQStatus == "Cancelled")
                {
                    // Disabling each tab's StackPanel content disables every control inside it.
                    // Tabs whose Content is not a StackPanel stay editable.
                    foreach (var tab in FreightTabControl.Items)
                    {
                        if (tab is TabItem && (tab as TabItem).Content is StackPanel)
                            ((tab as TabItem).Content as StackPanel).IsEnabled = false;
                    }
                    SubmitBtn.Opacity = 0.3;
                    SubmitBtn.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds FreightQuotesStack for one page. It chooses the company filter, queries all
        /// matching records, then adds one row per record on the requested page. It also sets
        /// _RecordCount, LoadTime and Quotes_CountTb.
        /// </summary>
        private void PopulateFreightQuoteDatabase(int pageNumber)
        {
            // Starts from an empty dictionary; the query below then replaces it with its own
            // result.
            _ReportLinetems = new Dictionary<string, FreightQuoteRecordExt>();

            // Apostrophes in the search texts and abbreviation are doubled before being passed on,
            // e.g. "Joe's" becomes "Joe''s".
            string singleQuote = "''";

            // Old rows are removed so the new page does not append to the previous one.
            FreightQuotesStack.Children.Clear();
           
            bool useNewAlgorithm = true;

            if (useNewAlgorithm)
            {
                // Only QUAVIVAN users choose a company. Checks run in order. With a _Distributor
                // already set, _SelectedCompany stays as it is. Otherwise "All" in the combo
                // becomes an empty string, which the test below treats as no company filter.
                // Otherwise the combo's item is used. With no selection, the open purchase's
                // company is used if it differs from the user's own, else the user's own company.
                // Other users are always limited to their _Distributor's company.
                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                {
                    if (_Distributor != null)
                    {
                    }
                    else if (cbDistributors.SelectedIndex != -1 &&
                             cbDistributors.Items[cbDistributors.SelectedIndex].ToString().ToUpper() == "ALL")
                        _SelectedCompany = string.Empty;
                    else if (cbDistributors.SelectedIndex != -1)
                        _SelectedCompany = cbDistributors.Items[cbDistributors.SelectedIndex].ToString();
                    else
                    {
                        if (_Purchase != null && _Purchase.CompanyName != _MainWindow.UserInformation.Company_Name)
                            _SelectedCompany = _Purchase.CompanyName;
                        else
                            _SelectedCompany = _MainWindow.UserInformation.Company_Name;
                    }
                }
                else
                    _SelectedCompany = _Distributor.Company_Name;
                


                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                // Passed to the query; true only when the user name equals PDU.Instance.DevUser.
                bool showTests = (_MainWindow.UserInformation.User_Name== PDU.Instance.DevUser);

                DateTime fromDate = default(DateTime);
                DateTime toDate = default(DateTime);
                // The date range applies only when the checkbox is ticked; otherwise both dates
                // stay default(DateTime). Dates are parsed month-first (en-US), and text that is
                // not a date throws FormatException.
                if (DateSearchCb.IsChecked == true)
                {
                    string dates = string.Format("{0}|{1}",FromDateTb.Text, ToDateTb.Text);
                    fromDate = DateTime.Parse(FromDateTb.Text, System.Globalization.CultureInfo.GetCultureInfo("en-us"));
                    toDate = DateTime.Parse(ToDateTb.Text, System.Globalization.CultureInfo.GetCultureInfo("en-us"));
                }
                // A named company found in DistributorCompanies is filtered by its trimmed
                // abbreviation. "All", an empty name, or an unknown name queries every company
                // with an empty abbreviation.
                if (_SelectedCompany != "All" && _MainWindow.DistributorCompanies.ContainsKey(_SelectedCompany))
                {
                    // Only a QUAVIVAN user's _Distributor follows the chosen company; for other
                    // users it is kept and already matches _SelectedCompany.
                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                        _Distributor = _MainWindow.DistributorCompanies[_SelectedCompany];
                    sw.Start();
                    _ReportLinetems = GALMELIN_Operations.GetFreightQuotesByCompany("FreightQuotes", _ActiveSort, _SortDirection, _Distributor.Company_Name_Abbrev.Trim().Replace("'", singleQuote), showTests, ProjectSearchTb.Text.Trim().Replace("'", singleQuote), FRNumberSearchTb.Text.Trim().Replace("'", singleQuote), FQNumberSearchTb.Text.Trim().Replace("'", singleQuote), AmountSearchTb.Text.Trim().Replace("'", singleQuote), "", fromDate, toDate, "Date", false);
                    WaitBorder.Visibility = Visibility.Visible;
                    System.Threading.Thread.Sleep(15);
                    // A null result counts as a failed query and is retried after each ThreadDelay
                    // until records arrive. WaitBorder is shown before the retries and hidden once
                    // the loop ends.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        while (_ReportLinetems == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _ReportLinetems = GALMELIN_Operations.GetFreightQuotesByCompany("FreightQuotes", _ActiveSort, _SortDirection, _Distributor.Company_Name_Abbrev.Trim().Replace("'", singleQuote), showTests, ProjectSearchTb.Text.Trim().Replace("'", singleQuote), FRNumberSearchTb.Text.Trim().Replace("'", singleQuote), FQNumberSearchTb.Text.Trim().Replace("'", singleQuote), AmountSearchTb.Text.Trim().Replace("'", singleQuote), "", fromDate, toDate, "Date", false);
                        };
                        WaitBorder.Visibility = Visibility.Hidden;
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                    sw.Stop();
                }
                else
                {
                    sw.Start();
                    // Same query and retry as the filtered branch, with an empty abbreviation.
                    _ReportLinetems = GALMELIN_Operations.GetFreightQuotesByCompany("FreightQuotes", _ActiveSort, _SortDirection, "", showTests, ProjectSearchTb.Text.Trim().Replace("'", singleQuote), FRNumberSearchTb.Text.Trim().Replace("'", singleQuote), FQNumberSearchTb.Text.Trim().Replace("'", singleQuote), AmountSearchTb.Text.Trim().Replace("'", singleQuote), "", fromDate, toDate, "Date", false);
                    WaitBorder.Visibility = Visibility.Visible;
                    System.Threading.Thread.Sleep(15);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        while (_ReportLinetems == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _ReportLinetems = GALMELIN_Operations.GetFreightQuotesByCompany("FreightQuotes", _ActiveSort, _SortDirection, "", showTests, ProjectSearchTb.Text.Trim().Replace("'", singleQuote), FRNumberSearchTb.Text.Trim().Replace("'", singleQuote), FQNumberSearchTb.Text.Trim().Replace("'", singleQuote), AmountSearchTb.Text.Trim().Replace("'", singleQuote), "", fromDate, toDate, "Date", false);
                        };
                        WaitBorder.Visibility = Visibility.Hidden;
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                    sw.Stop();
                }
                // Seconds rounded to two places, e.g. 1.2345 s gives 1.23; the time covers the
                // first query and any retries.
                LoadTime = Math.Round(sw.Elapsed.TotalSeconds, 2);
                Console.WriteLine("GetFreightQuotes took " + Math.Round(sw.Elapsed.TotalSeconds, 2).ToString() + " seconds");

          

                double inc = 0;
                // The total across all pages, counted before paging.
                _RecordCount = _ReportLinetems.Count();
                int poditem = 1; if (pageNumber > 1) poditem = (_PageSize * (pageNumber - 1)) + 1;
                List<FreightQuoteRecordExt> fqrecords = new List<FreightQuoteRecordExt>();

                // With a _PageSize of 25, page 3 skips 50 records and takes the next 25 (records
                // 51 to 75). A page past the end yields no rows and a count of 0.
                var queryResultsByPage = _ReportLinetems.Values.Skip((pageNumber-1)*_PageSize).Take(_PageSize);
                // iterate over the paged query results
                foreach (FreightQuoteRecordExt fqdata in queryResultsByPage)
                {
                    // Tag holds the list record for the hover, click and button handlers.
                    StackPanel LineItemStack = new StackPanel() { Orientation = Orientation.Horizontal, Height = 23, Background = Brushes.Transparent, Margin = new Thickness(0, 0, 0, 3), Tag = fqdata };
                    Brush fgBrush = Brushes.Black;
                    // Cancelled records are shown in red text.
                    if (fqdata.FQStatus == "Cancelled") fgBrush = Brushes.Red;

                    bool isExpired = false;
                    // Expiry uses the same 30-day ACTIVE rule as LineItemStack_MouseDown. Any
                    // exception in this block is logged and leaves the row not expired.
                    try
                    {
                        DateTime duedate = fqdata.DateTime.AddDays(30);
                        isExpired = (((fqdata.FQStatus.ToString().ToUpper() == "ACTIVE") && duedate < DateTime.Now));

                        if (isExpired)
                        {
                            TimeSpan timeleft = duedate.Subtract(DateTime.Now);
                        }
                    }
                    catch
                    {
                        Console.WriteLine("Date Parse Error");
                    }



                    string statusText = isExpired ? "EXPIRED" : fqdata.FQStatus.ToUpper();
                    Brush statusBG = null;
                    
                    // Status background: ACTIVE green, CANCELLED salmon, EXPIRED gray. Any other
                    // status, such as APPLIED, gets no background (null).
                    switch (statusText)
                    {
                        case "ACTIVE": statusBG = Brushes.LightGreen; break;
                        case "CANCELLED": statusBG = Brushes.Salmon; break;
                        case "EXPIRED": statusBG = Brushes.Gray; break;
                    }

                    // inc counts rows from 0 on this page, so the first row shows 1 and numbering
                    // restarts at 1 on every page. Rounding to hundredths leaves these whole
                    // numbers unchanged.
                    CreateTextBoxInStackPanel((Math.Round((inc+1) * 100) / 100).ToString(), "#", NumberBtn, LineItemStack, fgBrush, null, false, false, Visibility.Visible);
                    // A record with an FQ number is a quote, otherwise a request. Only quotes get
                    // a colored background: Active green and Applied salmon. The same brush is
                    // used for the FQ column.
                    string typeText = "Request"; if (fqdata.FQNumber != string.Empty) typeText = "Quote";
                    Brush fqBG = null;
                    switch (typeText)
                    {
                        case "Quote":
                            {
                                if (fqdata.FQStatus == "Active") { fqBG = Brushes.LightGreen; }
                                else if (fqdata.FQStatus == "Applied") { fqBG = Brushes.Salmon; }
                                break;
                            }
                    }
                    CreateTextBoxInStackPanel(typeText, "Type", FTypeBtn, LineItemStack, fgBrush, fqBG, false, false, Visibility.Visible);

                    CreateTextBoxInStackPanel(fqdata.DateTime.ToShortDateString(), "Date", DateBtn, LineItemStack, fgBrush, null, false, false, Visibility.Visible);
                    CreateTextBoxInStackPanel(fqdata.FRNumber, "FR", FRBtn, LineItemStack, fgBrush, null, false, false, Visibility.Visible);
                    CreateTextBoxInStackPanel(fqdata.FQNumber, "FQ", FQBtn, LineItemStack, fgBrush, fqBG, false, false, Visibility.Visible);

                    CreateTextBoxInStackPanel(fqdata.CompanyAbbrev, "Abbrev", AbbrevBtn, LineItemStack, fgBrush, null, false, false, Visibility.Visible);
                    CreateTextBoxInStackPanel(fqdata.ProjectName, "ProjectName", ProjectNameBtn, LineItemStack, fgBrush, null, false, false, Visibility.Visible);
                    CreateTextBoxInStackPanel(fqdata.Carrier, "Carrier", CarrierBtn, LineItemStack, fgBrush, null, false, false, Visibility.Visible);
                    CreateTextBoxInStackPanel(StringHelper.Numbers.ConvertToCurrencyText(fqdata.FinalFreight), "FinalFreight", FreightBtn, LineItemStack, fgBrush, null, false, false, Visibility.Visible);
                    CreateTextBoxInStackPanel(statusText, "FQStatus", StatusBtn, LineItemStack, fgBrush, statusBG, false, false, Visibility.Visible);

                    // Used in each button's tooltip so it names the right kind of record.
                    string label = fqdata.FQNumber != string.Empty ? "Freight Quote" : "Freight Request";
                    Button printBtn = new Button() { Content = "\uE2F6", IsEnabled = true, FontFamily = new FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Normal, Background = Brushes.Transparent, BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 5, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Width = 20, Height = 22, ToolTip = string.Format("Print {0} to PDF", label), Tag = fqdata };
                    printBtn.Click += PrintFRBtn_Click;
                    LineItemStack.Children.Add(printBtn);

                    Button infoBtn = new Button() { Content = "\uE946", IsEnabled = true, FontFamily = new FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Normal, Background = Brushes.Transparent, BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 5, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Width = 20, Height = 22, ToolTip = string.Format("View {0} Information", label), Tag = fqdata };
                    infoBtn.Click += InfoBtn_Click;
                    LineItemStack.Children.Add(infoBtn);

                    // These tests use the stored status, not statusText, so an Active record shown
                    // as EXPIRED still gets the Cancel button. Only "Cancelled" records get
                    // Restore, and the match is case-sensitive.
                    if (fqdata.FQStatus == "Active")
                    {
                        Button cancelBtn = new Button() { Content = "C", IsEnabled = true, FontWeight = FontWeights.Normal, Background = Brushes.LightSalmon, BorderThickness = new Thickness(0), Margin = new Thickness(3, 0, 5, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Width = 20, Height = 22, ToolTip = string.Format("Cancel {0}", label), Tag = fqdata };
                        cancelBtn.Click += CancelFRBtn_Click;
                        LineItemStack.Children.Add(cancelBtn);
                    }
                    if (fqdata.FQStatus == "Cancelled")
                    {
                        Button restoreBtn = new Button() { Content = "\uE149", IsEnabled = true, FontFamily = new FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Normal, Background = Brushes.LightSalmon, BorderThickness = new Thickness(0), Margin = new Thickness(3, 0, 5, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Width = 20, Height = 22, ToolTip = string.Format("Restore {0}", label), Tag = fqdata };
                        restoreBtn.Click += RestoreFRBtn_Click;
                        LineItemStack.Children.Add(restoreBtn);
                    }
                    // Developer only mode
                    if(_MainWindow.UserInformation.User_Name== PDU.Instance.DevUser)
                    {
                        Button deleteBtn = new Button() { Content = "\uE106", IsEnabled = true, FontFamily = new FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Normal, Background = Brushes.Transparent, BorderThickness = new Thickness(0), Margin = new Thickness(3, 0, 5, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Width = 20, Height = 22, ToolTip = string.Format("Delete {0}", label), Tag = fqdata };
                        deleteBtn.Click += DeleteFRBtn_Click;
                        LineItemStack.Children.Add(deleteBtn);
                    }


                    // Each row wires its own handlers; they find their record through the row's
                    // Tag.
                    LineItemStack.MouseEnter += LineItemStack_MouseEnter;
                    LineItemStack.MouseLeave += LineItemStack_MouseLeave;
                    LineItemStack.MouseDown += LineItemStack_MouseDown;
                    FreightQuotesStack.Children.Add(LineItemStack);

                    inc++;
                    
                }
                // Shows the number of rows on this page, not _RecordCount.
                Quotes_CountTb.Text = inc.ToString();
             }
            
        }


        private void InfoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;

                // Any other Tag gives null and the click does nothing.
                FreightQuoteRecordExt fqdata = b.Tag is FreightQuoteRecordExt ? b.Tag as FreightQuoteRecordExt : null;

                if (fqdata != null)
                {
                    // Get the information
                    fqdata.PurchasesPartsList = GALMELIN_Operations.GetFreightQuotesDetails("FreightQuotesDetails", "Key", fqdata.FRNumber);
                    WaitBorder.Visibility = Visibility.Visible;
                    System.Threading.Thread.Sleep(15);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        while (fqdata.PurchasesPartsList == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            fqdata.PurchasesPartsList = GALMELIN_Operations.GetFreightQuotesDetails("FreightQuotesDetails", "Key", fqdata.FRNumber);
                        };
                        WaitBorder.Visibility = Visibility.Hidden;
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                    fqdata.DesignTabInfoList = GALMELIN_Operations.GetFreightQuotesDesignTabs("FreightQuotesDesignTabs", "FreightQuotesComponents", "Key", fqdata.FRNumber);
                    WaitBorder.Visibility = Visibility.Visible;
                    System.Threading.Thread.Sleep(15);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        while (fqdata.DesignTabInfoList == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            fqdata.DesignTabInfoList = GALMELIN_Operations.GetFreightQuotesDesignTabs("FreightQuotesDesignTabs", "FreightQuotesComponents", "Key", fqdata.FRNumber);
                        };
                        WaitBorder.Visibility = Visibility.Hidden;
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);

                    if(fqdata.PurchasesPartsList == null || fqdata.DesignTabInfoList == null)
                    {
                        ErrorMessage = "GetFreightQuotesDetails Error. Unable to connect to the Quavivan database server.";
                        return;
                    }


                    Thickness thickness = new Thickness(0, 0, 0, 0);
                    double SectorWidth1 = 100; double SectorWidth2 = 250;

                    StackPanel MainPN = new StackPanel() { Orientation = Orientation.Vertical };

                    StackPanel FrPN = new StackPanel() { Orientation = Orientation.Horizontal, Margin = thickness };
                    Brush fgc = Brushes.Black;
                    FrPN.Children.Add(CreateTB("Project Name", true, SectorWidth1, new Thickness(0, 10, 0, 0), fgc));
                    FrPN.Children.Add(CreateTB(fqdata.ProjectName, false, SectorWidth2, thickness, fgc));
                    MainPN.Children.Add(FrPN);
                    StackPanel DatePN = new StackPanel() { Orientation = Orientation.Horizontal, Margin = thickness };
                    DatePN.Children.Add(CreateTB("Date", true, SectorWidth1, thickness, fgc));
                    // A date containing "1900", or an empty one, shows "---". Otherwise only the
                    // text before the first space is kept, which drops a trailing time part.
                    string quoted = !fqdata.Date.Contains("1900") && fqdata.Date != string.Empty ? fqdata.Date.Split(' ')[0].Trim() : "---";
                    DatePN.Children.Add(CreateTB(quoted, false, SectorWidth2, thickness, fgc));
                    MainPN.Children.Add(DatePN);
                    StackPanel NoPN = new StackPanel() { Orientation = Orientation.Horizontal, Margin = thickness };
                    NoPN.Children.Add(CreateTB("FR #", true, SectorWidth1, thickness, fgc));
                    NoPN.Children.Add(CreateTB(fqdata.FRNumber, false, 80, thickness, fgc));
                    // The FQ number pair is added only for quotes, and the carrier pair only when
                    // a carrier is set.
                    if(fqdata.FQNumber != string.Empty)
                    {
                        NoPN.Children.Add(CreateTB("FQ #", true, 60, thickness, fgc));
                        NoPN.Children.Add(CreateTB(fqdata.FQNumber, false, 80, thickness, fgc));
                    }
                    MainPN.Children.Add(NoPN);
                    StackPanel commentsPN = new StackPanel() { Orientation = Orientation.Horizontal, Margin = thickness };
                    commentsPN.Children.Add(CreateTB("Final Freight", true, SectorWidth1, thickness, fgc));
                    commentsPN.Children.Add(CreateTB(StringHelper.Numbers.ConvertToCurrencyText(fqdata.FinalFreight), false, 80, thickness, fgc));
                    if(fqdata.Carrier != string.Empty)
                    {
                        commentsPN.Children.Add(CreateTB("Carrier", true, 60, thickness, fgc));
                        commentsPN.Children.Add(CreateTB(fqdata.Carrier, false, 80, thickness, fgc));
                    }
                    MainPN.Children.Add(commentsPN);
                    StackPanel PartsPN = new StackPanel() { Orientation = Orientation.Horizontal, Margin = thickness };
                    PartsPN.Children.Add(CreateTB("DesignTabs", true, SectorWidth1, thickness, fgc));
                    PartsPN.Children.Add(CreateTB(fqdata.DesignTabInfoList.Count().ToString(), false, 80, thickness, fgc));
                    PartsPN.Children.Add(CreateTB("Parts", true, 60, thickness, fgc));
                    // This count includes sub-part rows, while the list below shows only rows that
                    // are their own parent (PartNumber equals ParentPN).
                    PartsPN.Children.Add(CreateTB(fqdata.PurchasesPartsList.Count().ToString(), false, 30, thickness, fgc));
                    MainPN.Children.Add(PartsPN);

                    if (fqdata.DesignTabInfoList.Count > 0)
                    {
                        StackPanel CommentWaitPN = new StackPanel() { Orientation = Orientation.Vertical, Margin = thickness };
                        foreach (DesignTabInformation purchasepart in fqdata.DesignTabInfoList)
                        {
                            StackPanel CommentPN = new StackPanel() { Orientation = Orientation.Horizontal, Margin = thickness };
                            CommentPN.Children.Add(CreateTB("Structure #", true, SectorWidth1, thickness, fgc));
                            CommentPN.Children.Add(CreateTB(purchasepart.StructureNumber, false, SectorWidth2, thickness, fgc));
                            CommentWaitPN.Children.Add(CommentPN);
                        };
                        MainPN.Children.Add(CommentWaitPN);
                    }
                    if (fqdata.PurchasesPartsList.Count > 0)
                    {
                        StackPanel CommentWaitPN = new StackPanel() { Orientation = Orientation.Vertical, Margin = thickness };
                        foreach (PurchasesPartsExt purchasepart in fqdata.PurchasesPartsList)
                        {
                            if(purchasepart.PartNumber == purchasepart.ParentPN)
                            {
                                StackPanel CommentPN = new StackPanel() { Orientation = Orientation.Horizontal, Margin = thickness };
                                CommentPN.Children.Add(CreateTB("Part #", true, SectorWidth1, thickness, fgc));
                                CommentPN.Children.Add(CreateTB(purchasepart.PartNumber, false, SectorWidth2, thickness, fgc));
                                CommentWaitPN.Children.Add(CommentPN);
                            }
                            
                        };
                        MainPN.Children.Add(CommentWaitPN);
                    }

                    // Shown as a modal 520 by 490 dialog with an OK button.
                    UI.Helpers.ScrollerMsgBox msg = new UI.Helpers.ScrollerMsgBox("Freight Request/Quote Information", new StackPanel(), MainPN, Brushes.LightGray, "", 520, 490, MessageBoxButton.OK);
                    msg.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Builds a borderless read-only text box for the info dialog. Headers are bold and ignore
        /// the mouse; values can still be clicked, so their text can be selected. Long text wraps.
        /// </summary>
        private TextBox CreateTB(string text, bool header, double width, Thickness margin, Brush fgc)
        {
            return new TextBox() { Text = text, Width = width, MinHeight = 22, FontWeight = (header ? FontWeights.Bold : FontWeights.Normal), Margin = new Thickness(0, 0, 0, 0), Padding = new Thickness(3, 0, 0, 0), Foreground = fgc, Background = Brushes.Transparent, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, BorderThickness = new Thickness(0), IsTabStop = false, IsHitTestVisible = (header ? false : true), TextWrapping = TextWrapping.Wrap, IsReadOnly=true };
        }


        private void RestoreFRBtn_Click(object sender, RoutedEventArgs e)
        {
            // The restore button is created only on rows whose status is "Cancelled".
            if (sender is Button && (sender as Button).Tag is FreightQuoteRecordExt)
            {
                FreightQuoteRecordExt fqdata = (sender as Button).Tag as FreightQuoteRecordExt;
                string caption = "Freight Request";
                if (fqdata.FQNumber != string.Empty) caption = "Freight Quote";
                string message = string.Format("Restore the {0} {1}?", caption, fqdata.FRNumber);

                MessageBoxResult restoreResult = MessageBox.Show(message, string.Format("Restore {0}", caption), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                if (restoreResult == System.Windows.MessageBoxResult.Yes)
                {
                    // Sets the stored status to Active for this FRNumber only after the user
                    // answers Yes.
                    bool x = GALMELIN_Operations.UpdateTableField("FreightQuotes","FQStatus", "Active", "FRNumber", fqdata.FRNumber);
                    // A QUAVIVAN user's filter is reset to "All" before the list is rebuilt from
                    // page 1.
                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") _SelectedCompany = "All";
                    PopulateFreightQuoteDatabase(1);
                }
            }
        }

        private void CancelFRBtn_Click(object sender, RoutedEventArgs e)
        {
            // The cancel button is created only on rows whose stored status is "Active", including
            // ones shown as EXPIRED.
            if (sender is Button && (sender as Button).Tag is FreightQuoteRecordExt)
            {
                FreightQuoteRecordExt fqdata = (sender as Button).Tag as FreightQuoteRecordExt;
                string caption = "Freight Request";
                if (fqdata.FQNumber != string.Empty) caption = "Freight Quote";
                string message = string.Format("Cancel the {0} {1}?", caption, fqdata.FRNumber);

                MessageBoxResult cancelResult = MessageBox.Show(message, string.Format("Cancel {0}", caption), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                if (cancelResult == System.Windows.MessageBoxResult.Yes)
                {
                    // Sets the stored status to Cancelled for this FRNumber only after the user
                    // answers Yes; the rebuilt list then shows it in red with a Restore button.
                    bool x = GALMELIN_Operations.UpdateTableField("FreightQuotes", "FQStatus", "Cancelled", "FRNumber", fqdata.FRNumber);
                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") _SelectedCompany = "All";
                    PopulateFreightQuoteDatabase(1);
                }
            }
        }

    }

       
}
