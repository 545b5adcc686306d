/*
 * Runs the part-request list of a WPF window. It fetches part-request records for the selected
 * source table and distributor, can filter them by project text, dictionary key and date range,
 * and builds one row of cells and action buttons per record on the current page. Combo boxes for
 * source table, carriers, years, system types and company names are filled from database lookups,
 * and a source-table change or the Return key reloads the list from page 1. The row buttons for a
 * PDF or a cancel first load the request's parts, site, shipping and file details. Most reads that
 * return null are retried after a delay, and the slow work runs through Dispatcher.Invoke at
 * ContextIdle priority while a wait banner is shown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SQLTables;
using GraphicsHelper;
using System.Windows.Markup;
using PurchaseManager.Utilities;
using System.Windows.Threading;
using PurchaseManager.DataStructures;





namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for PartsQuoteRequest.xaml
    /// </summary>
    public partial class PartsQuoteRequest : Window
    {
        /// <summary>
        /// Downloads the part images that CheckPartsImages reports missing, thumbnails before full
        /// images, into folders under the images root held by PDU.Instance. When nothing is missing
        /// it returns without touching the wait banner. Whichever step runs last hides the banner:
        /// the thumbnail step only when the full-image list is empty, otherwise the full-image
        /// step.
        /// </summary>
        private void GetPartsImagesAsNeeded()
        {
            bool SpeechEnabled = true;

            // A false result means at least one list has entries, and both out lists are then read
            // for their counts, so each must be non-null in that case.
            if (!CheckPartsImages(out var MissingThumbnails, out var MissingFullImages))
            {
                // Each local folder ends in a backslash so file names can be appended directly,
                // giving the images root followed by PARTS\THUMBNAIL\ or PARTS\FULLIMAGE\.
                var basepath = PurchaseManager.DataStructures.PDU.Instance.KCD_IMAGES_Path + "PARTS\\";
                var thumbnailDirectory = basepath + @"THUMBNAIL\";
                var fullimageDirectory = basepath + @"FULLIMAGE\";

                // Seconds spent on each download step, rounded to two decimals for the console
                // log; they are assigned inside the dispatcher delegates, which capture them.
                var LoadTime1 = 0d;
                var LoadTime2 = 0d;
                var sw1 = new Stopwatch();
                var sw2 = new Stopwatch();

                // The banner is shown before the first Invoke, so the ContextIdle work below is
                // queued behind rendering and the banner can be drawn before the download blocks.
                WaitTb.Text = string.Format("Downloading Images...\nPlease wait...");
                WaitBorder.Visibility = Visibility.Visible;

                if (SpeechEnabled) Speech.Say("Downloading images", 2);

                if (MissingThumbnails.Count != 0)
                {
                    // Invoke waits until the delegate has run on the window's dispatcher at
                    // ContextIdle, a priority below rendering and input, so the two download steps
                    // run one after the other and never overlap.
                    Dispatcher.Invoke(() =>
                    {
                        sw1.Start();
                        // The same list of names is passed with a forward-slash remote folder and
                        // the backslash local folder chosen above.
                        DownloadFiles(MissingThumbnails, "/IMAGES/PARTS/THUMBNAIL/", thumbnailDirectory);
                        sw1.Stop();

                        LoadTime1 = Math.Round(sw1.Elapsed.TotalSeconds, 2);
                        Console.WriteLine($"Downloading Thumbnails took {LoadTime1} seconds");

                        // With no full images pending this is the last step, so it resets the
                        // banner text, hides it and announces completion; otherwise the full-image
                        // step does that.
                        if (MissingFullImages.Count == 0)
                        {
                            WaitTb.Text = $"Please Wait...";
                            WaitBorder.Visibility = Visibility.Collapsed;

                            if (SpeechEnabled) Speech.Say("Download Complete", 2);
                        }
                    }, DispatcherPriority.ContextIdle);
                }

                // Runs whether or not thumbnails were fetched above, and always ends by hiding the
                // banner and announcing completion.
                if (MissingFullImages.Count != 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        sw2.Start();
                        DownloadFiles(MissingFullImages, "/IMAGES/PARTS/FULLIMAGE/", fullimageDirectory);
                        sw2.Stop();

                        LoadTime2 = Math.Round(sw2.Elapsed.TotalSeconds, 2);
                        Console.WriteLine($"Downloading Full Images took {LoadTime2} seconds");

                        WaitTb.Text = $"Please Wait...";
                        WaitBorder.Visibility = Visibility.Collapsed;

                        if (SpeechEnabled) Speech.Say("Download Complete", 2);

                    }, DispatcherPriority.ContextIdle);
                }
            }
        }

        #region comboBoxes

        /// <summary>
        /// Maps the source-table combo to the table name that every later load and button check
        /// uses: index 0 picks the live request table and index 1 the archive. Any other selected
        /// index keeps the previous PQTableName. When something is selected, the distributor combo
        /// is refilled first and the list reloads at page 1, because the list query reads the
        /// distributor combo's selected index.
        /// </summary>
        private void CbSourceTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                if (cb.SelectedIndex == 0) PQTableName = "PartRequests.PQ";
                else if (cb.SelectedIndex == 1) PQTableName = "PartRequests.PQ.Archive";

                // Index -1 means the selection was cleared, and no reload is done then.
                if (cb.SelectedIndex != -1)
                {
                    PopulateCbDistributors(false, _Distributor, true);
                    // The negated show flag is passed through as simulateRep to GetPartRequests.
                    PopulatePartRequestDatabase(1, !_ShowQuavivan);
                }
            }
        }

        /// <summary>
        /// Pressing Return in a control wired to this handler reloads the list from page 1 with the
        /// current search fields, without refreshing the distributors.
        /// </summary>
        private void CheckEnter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                PopulatePartRequestDatabase(1, !_ShowQuavivan);
            }
        }

        /// <summary>
        /// Fills both carrier combos from the CarrierType list, in the order returned, with each
        /// name trimmed. A null result marks a failed lookup: the message goes into ErrorMessage
        /// and both combos keep their old items. Unlike most lookups here, this one is not retried.
        /// </summary>
        private void PopulateFQCarrierCb()
        {
            List<ListType> carriers = GALMELIN_Operations.GetListTypesFromDatabase(new List<ListType>(), "CarrierType");

            if (carriers == null)
            {
                ErrorMessage = "GetListTypesFromDatabase Error. Unable to connect to the Quavivan database server.";
            }
            else
            {
                // Clearing first keeps repeated calls from listing each carrier twice.
                FQCarrierCb.Items.Clear();
                FQCarrier2Cb.Items.Clear();

                foreach (ListType item in carriers)
                {
                    FQCarrierCb.Items.Add(new ComboBoxItem { Content = item.Type.Trim() });
                    FQCarrier2Cb.Items.Add(new ComboBoxItem { Content = item.Type.Trim() });
                }
            }
        }

        #endregion

        #region distributor

        /// <summary>
        /// Copies the distributor's name and abbreviation, the signed-in user's contact details and
        /// several local folder paths into the information tab. The contact lookup uses the user's
        /// Contact_ID, not the distributor passed in.
        /// </summary>
        private void PopulateDistributorInformationTab(DistributorCompanyExt distributor)
        {
            CompanyNameTb.Text = distributor.Company_Name;
            DistCompanyAbbrevTb.Text = distributor.Company_Name_Abbrev;

            DistributorContactExt content = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);
            // This retries while the lookup fails (null). A Contact_ID with no matching row gets
            // the empty placeholder contact, not null, so it ends the loop.
            while (content == null)
            {
                Utilities.Utilities.ThreadDelay();
                content = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, _MainWindow.UserInformation.Contact_ID);
            }

            // An empty first name leaves the six contact boxes holding whatever text they had
            // before.
            if (content.Contact_First_Name != string.Empty)
            {
                FirstNameTb.Text = content.Contact_First_Name;
                LastNameTb.Text = content.Contact_Last_Name;
                PhoneTb.Text = content.Contact_Phone;
                FaxTb.Text = content.Contact_Fax;
                CellTb.Text = content.Contact_Cell;
                EmailTb.Text = content.Contact_Email;
            }

            // The sales-responsible boxes are reset to empty whatever the contact lookup found.
            SalesResponsibleFirstNameTb.Text = string.Empty;
            SalesResponsibleLastNameTb.Text = string.Empty;

            // The three special folders get a trailing backslash added; the search and work paths
            // are shown as stored.
            ProfileLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\";
            SearchLocationTb.Text = _MainWindow.SearchPath;
            MyDocsLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\";
            DesktopLocationTb.Text = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
            WorkLocationTb.Text = PDU.Instance.KCD_WORK_Path;
        }

        #endregion

        #region PopulateComboBoxes

        /// <summary>
        /// Fills the year-ordered combo and the system-type combo. Items are appended without
        /// clearing either combo first.
        /// </summary>
        private void PopulateComboBoxes()
        {
            int earliestYear = 2001;

            // The latest year comes from the database server clock, not the local machine. With
            // latest year L the combo holds "Unknown" and then L down to 2001, newest first, which
            // is L − 2001 + 2 items; a server year of 2001 gives only "Unknown" and "2001".
            DateTime sqlDateTime = GALMELIN_Operations.GetSQLServerTime();
            int latestYear = sqlDateTime.Year;

            YearOrderedCb.Items.Add(new ComboBoxItem { Content = "Unknown" });
            for (int year = latestYear; year >= earliestYear; year--)
            {
                ComboBoxItem cbi = new ComboBoxItem { Content = year.ToString() };
                YearOrderedCb.Items.Add(cbi);
            }

            GetComboBoxItemsFromDatabase("SystemType", SystemTypeCb);
        }

        /// <summary>
        /// Fills a combo with the entries of a named list-type table, retrying with a delay and no
        /// limit while the lookup returns null. Entries are appended in the order returned, and
        /// only those whose Active is 1 are shown.
        /// </summary>
        private void GetComboBoxItemsFromDatabase(string tablename, ComboBox cb)
        {
            List<ListType> LTData = GALMELIN_Quavivan.GetAllListTypesFromDatabase(tablename);
            while (LTData == null)
            {
                Utilities.Utilities.ThreadDelay();
                LTData = GALMELIN_Quavivan.GetAllListTypesFromDatabase(tablename);
            }

            foreach (ListType LT in LTData)
            {
                if (LT.Active == 1)
                {
                    // Text with a pipe shows only the piece after the first pipe, trimmed: "A | B"
                    // shows "B", and "A|B|C" also shows "B". Text without a pipe is shown
                    // untrimmed.
                    string data = LT.Type.Contains("|") ? LT.Type.Split('|')[1].Trim() : LT.Type;

                    ComboBoxItem cbi = new ComboBoxItem { Content = data };
                    cb.Items.Add(cbi);
                }
            }
        }

        /// <summary>
        /// Adds active distributor company names to CompanyNameCb and selects the one whose
        /// abbreviation matches, comparing trimmed, upper-cased text. One company is left out by
        /// its exact name.
        /// </summary>
        private void PopulateCompanyNameCb(string companyabbrev)
        {
            // index counts only the names added, so it matches each name's position in the combo
            // only when the combo was empty beforehand; if several companies share the
            // abbreviation, the last one wins.
            int index = 0;
            int selectedindex = -1;

            foreach (DistributorCompanyExt DC in _MainWindow.DistributorCompanies.Values)
            {
                if (DC.Active == "1" && DC.Company_Name != "Belrerio Craft, Inc.")
                {
                    CompanyNameCb.Items.Add(DC.Company_Name);

                    if (companyabbrev != string.Empty && companyabbrev.ToUpper().Trim() == DC.Company_Name_Abbrev.ToUpper().Trim())
                        selectedindex = index;

                    index++;
                }
            }
            // An empty abbreviation leaves the current selection alone; a non-empty one with no
            // match sets SelectedIndex to -1, which clears the selection.
            if (companyabbrev != string.Empty)
                CompanyNameCb.SelectedIndex = selectedindex;
        }
        #endregion

        #region PopulatePartRequestDatabase

        /// <summary>
        /// Rebuilds the visible request list for one page. It loads records from PQTableName for
        /// the chosen distributor, filters them when any search input is used, stores the filtered
        /// count in _RecordCount and adds one row per record on the requested page. The dictionary
        /// and the row panel are reset first, so an early return on bad dates leaves the panel
        /// empty.
        /// </summary>
        private void PopulatePartRequestDatabase(int pageNumber, bool simulateRep)
        {
            _PartRequestLinetems = new Dictionary<string, PartRequestRecordExt>();
            PartRequestStack.Children.Clear();

            bool showempty = true;
            if (showempty)
            {
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(15);
                // The whole load runs in one Invoke at ContextIdle priority; the nested Invoke
                // below is made from inside it and likewise waits until its own delegate has run.
                Dispatcher.Invoke(() =>
                {
                    var sw = new Stopwatch();
                    sw.Start();

                    // With no distributor set, the abbreviation starts empty.
                    string abbrev = _Distributor != null ? _Distributor.Company_Name_Abbrev : string.Empty;
                    // The second clause is already covered by the first, because it needs the same
                    // index 0 and Quavivan user class. It reads _Distributor only when one is set.
                    // Only the first clause decides the outcome.
                    if (
                        (this.cbDistributors.SelectedIndex == 0 && this._MainWindow.UserInformation.UserClass == "Quavivan")||
                        (_Distributor?.Company_Name_Abbrev == "SOLVALIA" && cbDistributors.SelectedIndex == 0 && this._MainWindow.UserInformation.UserClass == "Quavivan"))
                    {
                        // An empty abbreviation is passed to GetPartRequests when a Quavivan user
                        // picks the first distributor entry, so no single distributor is selected.
                        abbrev = string.Empty;
                    }

                    // A null result marks a failed read; the nested call below repeats the same
                    // query with a delay until it returns a dictionary and then hides the banner.
                    // Everything after it reads _PartRequestLinetems, so it depends on that loop
                    // ending.
                    _PartRequestLinetems = GALMELIN_Operations.GetPartRequests(PQTableName, abbrev, simulateRep, true);
                    WaitBorder.Visibility = Visibility.Visible;
                    Thread.Sleep(15);
                    Dispatcher.Invoke(() =>
                    {
                        while (_PartRequestLinetems == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _PartRequestLinetems = GALMELIN_Operations.GetPartRequests(PQTableName, abbrev, simulateRep, true);
                        }

                        WaitBorder.Visibility = Visibility.Collapsed;
                    }
                    , DispatcherPriority.ContextIdle);

                    // Both bounds stay at DateTime.MinValue unless the date box is ticked, and in
                    // that case they are used only after both texts parse.
                    DateTime from = new DateTime();
                    DateTime to = new DateTime();
                    // Filtering runs only when at least one search input is in use; otherwise
                    // every loaded record goes straight on to paging.
                    if (this.ProjectSearchTb.Text.Trim() != string.Empty || this.PartReqSearchTb.Text.Trim() != string.Empty || this.DateSearchCb.IsChecked == true)
                    {
                        if (this.DateSearchCb.IsChecked == true)
                        {
                            // Both dates are parsed as en-US, so "03/04/2024" reads as March 4.
                            // Text that does not parse stops the load with a message.
                            if (!DateTime.TryParse(this.FromDateTb.Text, CultureInfo.GetCultureInfo("en-us"), DateTimeStyles.None, out from) ||
                                !DateTime.TryParse(this.ToDateTb.Text, CultureInfo.GetCultureInfo("en-us"), DateTimeStyles.None, out to))
                            {
                                WaitBorder.Visibility = Visibility.Collapsed;
                                // The banner is hidden here because this return skips the code at
                                // the end that would hide it.
                                MessageBox.Show("Please enter valid dates.", "Date Search", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                        }

                        // Keys copied from the loaded dictionary are unique, so Add cannot meet a
                        // duplicate key here.
                        Dictionary<string, PartRequestRecordExt> filteredLineItems = new Dictionary<string, PartRequestRecordExt>();

                        // Four mutually exclusive cases: project text only, key text only, both
                        // texts, or dates only. Text matches are case-insensitive substring checks
                        // on the trimmed search text, and a ticked date box adds an inclusive
                        // range test to each text case.
                        foreach (KeyValuePair<string, PartRequestRecordExt> kvp in _PartRequestLinetems)
                        {
                            // Project text only: a search for "abc" matches a project named "ABC
                            // Plant".
                            if (this.ProjectSearchTb.Text.Trim() != string.Empty && PartReqSearchTb.Text.Trim() == string.Empty)
                            {
                                if (kvp.Value.ProjectName.ToUpper().Contains(this.ProjectSearchTb.Text.Trim().ToUpper()))
                                {
                                    if (this.DateSearchCb.IsChecked == false) filteredLineItems.Add(kvp.Key, kvp.Value);
                                    else
                                    {
                                        if (kvp.Value.DateTime >= from && kvp.Value.DateTime <= to) filteredLineItems.Add(kvp.Key, kvp.Value);
                                    }
                                }
                            }
                            else if (this.ProjectSearchTb.Text.Trim() == string.Empty && PartReqSearchTb.Text.Trim() != string.Empty)
                            {
                                // Key text only: the search runs against the dictionary key, not
                                // against a field of the record.
                                if (kvp.Key.ToUpper().Contains(this.PartReqSearchTb.Text.Trim().ToUpper()))
                                {
                                    if (this.DateSearchCb.IsChecked == false) filteredLineItems.Add(kvp.Key, kvp.Value);
                                    else
                                    {
                                        if (kvp.Value.DateTime >= from && kvp.Value.DateTime <= to) filteredLineItems.Add(kvp.Key, kvp.Value);
                                    }
                                }
                            }
                            else if (this.ProjectSearchTb.Text.Trim() != string.Empty && PartReqSearchTb.Text.Trim() != string.Empty)
                            {
                                // Both texts are given, so a record passes only when its key and
                                // its project name each contain their search text.
                                if (kvp.Key.ToUpper().Contains(this.PartReqSearchTb.Text.Trim().ToUpper()) && kvp.Value.ProjectName.ToUpper().Contains(this.ProjectSearchTb.Text.Trim().ToUpper()))
                                {
                                    if (this.DateSearchCb.IsChecked == false) filteredLineItems.Add(kvp.Key, kvp.Value);
                                    else
                                    {
                                        if (kvp.Value.DateTime >= from && kvp.Value.DateTime <= to) filteredLineItems.Add(kvp.Key, kvp.Value);
                                    }
                                }
                            }
                            else if (this.ProjectSearchTb.Text.Trim() == string.Empty && PartReqSearchTb.Text.Trim() == string.Empty && this.DateSearchCb.IsChecked == true)
                            {
                                // Dates only. A To date with no time part parses as midnight, so a
                                // record stamped at noon on the To day falls outside the range.
                                if (kvp.Value.DateTime >= from && kvp.Value.DateTime <= to) filteredLineItems.Add(kvp.Key, kvp.Value);
                            }
                        }

                        // From here on the list holds only the filtered records, so the count and
                        // the paging below use the filtered set.
                        _PartRequestLinetems = filteredLineItems;
                    }

                    sw.Stop();
                    // LoadTime records the seconds spent fetching and filtering, measured before
                    // any row is built.
                    LoadTime = Math.Round(sw.Elapsed.TotalSeconds, 2);
                    Console.WriteLine($"GetPartRequests took {Math.Round(sw.Elapsed.TotalSeconds, 2)} seconds");

                    // Row numbers restart at 1 on every page, so the first column shows the
                    // position within the page.
                    double prnLine = 0;
                    _RecordCount = _PartRequestLinetems.Count();
                    // Pages are 1-based: with a page size of 50, page 3 skips 100 records and
                    // shows records 101 to 150, or fewer on the last page; a page past the end
                    // yields no rows. Order follows the dictionary's enumeration order.
                    var filtered = _PartRequestLinetems.Values.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);
                    foreach (PartRequestRecordExt prr in filtered)
                    {
                        // Each row carries its record in Tag, as do its buttons, so handlers read
                        // the record back from the sender without a lookup.
                        StackPanel stkpnl = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            Height = 23,
                            Background = Brushes.Transparent,
                            Margin = new Thickness(0, 0, 0, 3),
                            Tag = prr
                        };

                        // A record has a PQ when PQNumber is non-empty; this picks both the Yes/No
                        // cell and the button caption.
                        bool hasPQ = prr.PQNumber != string.Empty;
                        bool isExpired = false;

                        // A READY record expires 30 days after its DateTime: one created 31 days
                        // ago shows EXPIRED, one created 29 days ago stays READY. An exception
                        // here leaves isExpired false and only logs a line.
                        try
                        {
                            DateTime dt = prr.DateTime.AddDays(30);
                            isExpired = prr.Status.ToString().ToUpper() == "READY" && dt < DateTime.Now;
                        }
                        catch
                        {
                            Console.WriteLine($"Date Parse Error");
                        }

                        // The status cell shows EXPIRED in place of the stored status, otherwise
                        // the stored status upper-cased.
                        string status_string = isExpired ? "EXPIRED" : prr.Status.ToUpper();

                            // #
                            prnLine += 1;
                            CreateTextBoxInStackPanel($"{prnLine}", "#", this.NumberBtn, stkpnl, null, null, true, false, Visibility.Visible);

                            // created
                            CreateTextBoxInStackPanel(prr.DateTime.ToShortDateString(),
                                                        "Date", this.DateBtn,
                                                        stkpnl, null, null, true, false, Visibility.Visible);

                            // PR number
                            CreateTextBoxInStackPanel(prr.PRNumber,
                                                        "PRNumber", this.PartReqNumberBtn,
                                                        stkpnl, null, null, true, false, Visibility.Visible);

                            // Abbrev
                            CreateTextBoxInStackPanel(prr.CompanyAbbrev,
                                                        "Abbrev", this.AbbrevBtn,
                                                        stkpnl, null, null, true, false, Visibility.Visible);

                            // Project Name
                            CreateTextBoxInStackPanel(prr.ProjectName,
                                                        "ProjectName", this.ProjectNameBtn,
                                                        stkpnl, null, null, true, false, Visibility.Visible);

                            // PQ State
                            string PQ_string = hasPQ ? "Yes" : "No";
                            // Later checks override earlier ones: Yes is light green and No amber,
                            // a status containing USED turns it salmon, and expiry is applied
                            // last, so an expired record is always gray.
                            Brush PQBrush = PQ_string == "Yes" ? Brushes.LightGreen : Converter.GetBrushFromHexString("#FFFFCE29");
                            if (prr.Status.ToUpper().Contains("USED"))
                                PQBrush = Brushes.Salmon;

                            if (isExpired)
                                PQBrush = Brushes.Gray;

                            CreateTextBoxInStackPanel(PQ_string,
                                                            "PartsQuote", this.PartsQuoteBtn,
                                                            stkpnl, null, PQBrush, true, false, Visibility.Visible);

                            // status
                            Brush StatusBrush = null;
                            // READY is light green and EXPIRED gray, while other statuses start
                            // with no brush. A status containing USED becomes salmon, and PENDING
                            // is checked last, so a status containing both words ends amber.
                            switch (status_string)
                            {
                                case "READY":
                                    StatusBrush = Brushes.LightGreen;
                                    break;
                                case "EXPIRED":
                                    StatusBrush = Brushes.Gray;
                                    break;
                            }

                            if (status_string.Contains("USED"))
                                StatusBrush = Brushes.Salmon;

                            if (status_string.Contains("PENDING"))
                                StatusBrush = Converter.GetBrushFromHexString("#FFFFCE29");

                            CreateTextBoxInStackPanel(status_string, "PQStatus", this.PQStatusBtn, stkpnl, null, StatusBrush, true, false, Visibility.Visible);

                            // The caption is PQ for a record with a PQ number and QR otherwise;
                            // both captions go to the same click handler.
                            var buttonTxt = hasPQ ? "PQ" : "QR";
                            Button pdfBtn = new Button
                            {
                                Content = buttonTxt,
                                IsEnabled = true,
                                FontWeight = FontWeights.Normal,
                                Background = Brushes.Transparent,
                                BorderThickness = new Thickness(0),
                                Margin = this._MainWindow.UserInformation.User_Name == PDU.Instance.DevUser ? new Thickness(5, 0, 0, 0) : new Thickness(5, 0, 5, 0),
                                HorizontalContentAlignment = HorizontalAlignment.Center,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center,
                                Width = 26,
                                Height = 22,
                                IsTabStop = false,
                                Tag = prr
                            };
                            pdfBtn.Click += new RoutedEventHandler(ShowPartsQuoteBtn_Click);
                            stkpnl.Children.Add(pdfBtn);

                            // The two table-name checks are opposite, so each row gets exactly one
                            // of the C and R buttons: C for the live table, R for the archive.
                            if (!PQTableName.Contains("Archive"))
                            {
                                Button cancelbtn = new Button
                                {
                                    Content = "C",
                                    IsEnabled = true,
                                    FontWeight = FontWeights.Normal,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    Margin = new Thickness(5, 0, 5, 0),
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Width = 20,
                                    Height = 22,
                                    IsTabStop = false,
                                    Tag = prr
                                };
                                cancelbtn.Click += new RoutedEventHandler(CancelPRBtn_Click);
                                stkpnl.Children.Add(cancelbtn);
                            }

                            if (PQTableName.Contains("Archive"))
                            {
                                Button restorebtn = new Button
                                {
                                    Content = "R",
                                    IsEnabled = true,
                                    FontWeight = FontWeights.Normal,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    Margin = new Thickness(5, 0, 5, 0),
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Width = 20,
                                    Height = 22,
                                    IsTabStop = false,
                                    Tag = prr
                                };
                                restorebtn.Click += new RoutedEventHandler(RestorePRBtn_Click);
                                stkpnl.Children.Add(restorebtn);
                            }

                            // Only the user whose name equals PDU.Instance.DevUser gets the delete
                            // button, and for that user the PQ/QR button also has no right margin.
                            if (this._MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                            {
                                Button deletebtn = new Button
                                {
                                    Content = "\xE106",     // delete
                                        IsEnabled = true,
                                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                                    FontWeight = FontWeights.Normal,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    Margin = new Thickness(5, 0, 5, 0),
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Width = 20,
                                    Height = 22,
                                    IsTabStop = false,
                                    Tag = prr
                                };
                                deletebtn.Click += new RoutedEventHandler(DeletePRBtn_Click);
                                stkpnl.Children.Add(deletebtn);
                            }

                            // The hover and click handlers are attached to the row panel itself,
                            // so they fire anywhere on the row strip.
                            stkpnl.MouseEnter += new MouseEventHandler(LineItemStack_MouseEnter);
                            stkpnl.MouseLeave += new MouseEventHandler(LineItemStack_MouseLeave);
                            stkpnl.MouseDown += new MouseButtonEventHandler(LineItemStack_MouseDown);

                            PartRequestStack.Children.Add(stkpnl);
                    }

                    // The count box shows the rows built for this page, not _RecordCount, which is
                    // the size of the whole filtered set.
                    this.Quotes_CountTb.Text = prnLine.ToString();
                    WaitBorder.Visibility = Visibility.Collapsed;
                }
                , DispatcherPriority.ContextIdle);
            }
        }
        #endregion

        #region Part Request and Parts Quote Processing (Quavivan ERP)

        // buttons
        #region View (PDF) Admin Buttons
        private void ShowPartsQuoteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Builds a PDF for the record held in the clicked button's Tag. Five details are read
            // in turn and each is repeated with a delay until non-null: parts list, site data,
            // shipping data, attached files and the attachment dictionary. The parts are then
            // merged with the window's parts dictionary before the PDF call.
            if (sender is Button)
            {
                Button btn = sender as Button;

                if (btn.Tag is PartRequestRecordExt)
                {
                    PartRequestRecordExt prr = btn.Tag as PartRequestRecordExt;
                    if (prr != null)
                    {
                        prr.PurchasesPartsList = GALMELIN_Operations.GetPartRequestDetails("PartRequestDetails", prr.PRNumber);
                        while (prr.PurchasesPartsList == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            prr.PurchasesPartsList = GALMELIN_Operations.GetPartRequestDetails("PartRequestDetails", prr.PRNumber);
                        }

                        // Parts found by part number in _PurchasePartsDictionary take its
                        // Manufacturer and Surcharge; parts not found keep the values from the
                        // detail read.
                        foreach (PurchasesPartsExt ppe in prr.PurchasesPartsList)
                        {
                            if (_PurchasePartsDictionary.ContainsKey(ppe.PartNumber))
                            {
                                ppe.Manufacturer = _PurchasePartsDictionary[ppe.PartNumber].Manufacturer;
                                ppe.Surcharge = _PurchasePartsDictionary[ppe.PartNumber].Surcharge;
                            }
                        }

                        prr.SiteData = GALMELIN_Operations.GetPartRequestShipData("PartRequestSiteData", prr.PRNumber);
                        while (prr.SiteData == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            prr.SiteData = GALMELIN_Operations.GetPartRequestShipData("PartRequestSiteData", prr.PRNumber);
                        }

                        prr.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", prr.PRNumber);
                        while (prr.ShippingDataExt == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            prr.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", prr.PRNumber);
                        }

                        prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                        while (prr.AttachedFilesList == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                        }

                        prr.FileAttachmentsDictionary = GALMELIN_Operations.GetPartRequestAttachments("PartRequestFiles", prr.PRNumber);
                        while (prr.FileAttachmentsDictionary == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            prr.FileAttachmentsDictionary = GALMELIN_Operations.GetPartRequestAttachments("PartRequestFiles", prr.PRNumber);
                        }

                        // A missing or unparsable FQAmount leaves FQPrice at 0, and the parse uses
                        // the current culture, so text such as "1,234.50" can read differently or
                        // fail under another locale.
                        double.TryParse(prr.ShippingDataExt.FQAmount, out var FQPrice);

                        // Topmost is cleared before the PDF is created, so this window no longer
                        // stays above other windows.
                        this.Topmost = false;
                        // surcharge is a field of this window, passed along with the per-part
                        // surcharges set above.
                        PDFFunctions.CreateLegacyPRPDF(_MainWindow, _Distributor, prr, FQPrice, surcharge);
                    }
                }
            }
        }
        #endregion

        #region Parts Request Options
        /// <summary>
        /// Cancels a live part request. It loads the request's details the same way as the PDF
        /// button, asks for confirmation, can open an email composer for the requesting contact,
        /// copies the record to the archive table, deletes it from the current table and reloads
        /// the list at page 1. The PQTableName guard makes a click while the archive is shown do
        /// nothing.
        /// </summary>
        private void CancelPRBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && !PQTableName.Contains("Archive"))
            {
                Button btn = sender as Button;

                // Tag holds the row's record, set when the row was built.
                PartRequestRecordExt PartRequest = btn.Tag is PartRequestRecordExt ? btn.Tag as PartRequestRecordExt : null;

                    // populate the PartRequestRecordExt's with additional data

                    PartRequest.PurchasesPartsList = GALMELIN_Operations.GetPartRequestDetails("PartRequestDetails", PartRequest.PRNumber);
                    // All five details are loaded before the question is asked, so they are on the
                    // record when it is passed to the email composer and the archive write.
                    while (PartRequest.PurchasesPartsList == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        PartRequest.PurchasesPartsList = GALMELIN_Operations.GetPartRequestDetails("PartRequestDetails", PartRequest.PRNumber);
                    }

                    PartRequest.SiteData = GALMELIN_Operations.GetPartRequestShipData("PartRequestSiteData", PartRequest.PRNumber);
                    while (PartRequest.SiteData == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        PartRequest.SiteData = GALMELIN_Operations.GetPartRequestShipData("PartRequestSiteData", PartRequest.PRNumber);
                    }

                    PartRequest.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", PartRequest.PRNumber);
                    while (PartRequest.ShippingDataExt == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        PartRequest.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", PartRequest.PRNumber);
                    }

                    PartRequest.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", PartRequest.PRNumber);
                    while (PartRequest.AttachedFilesList == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        PartRequest.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", PartRequest.PRNumber);
                    }

                    PartRequest.FileAttachmentsDictionary = GALMELIN_Operations.GetPartRequestAttachments("PartRequestFiles", PartRequest.PRNumber);
                    while (PartRequest.FileAttachmentsDictionary == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        PartRequest.FileAttachmentsDictionary = GALMELIN_Operations.GetPartRequestAttachments("PartRequestFiles", PartRequest.PRNumber);
                    }

                    if (PartRequest != null)
                {
                    string messageBoxText = $"Cancel the Part Request {PartRequest.PRNumber}?";

                    MessageBoxResult answer = MessageBox.Show(messageBoxText, "Cancel Part Request", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (answer == MessageBoxResult.Yes)
                    {
                        // The email step runs only for the user class the code checks by name;
                        // other users go straight to archiving.
                        if (this._MainWindow.UserInformation.UserClass == "Quavivan")
                        {
                            // Distributor data is loaded when the company map is empty, before the
                            // contacts map is read.
                            if (this._MainWindow.DistributorCompanies.Count == 0) this._MainWindow.LoadDistributorData();

                            // Contacts are grouped by company name; the request's ContactID is
                            // compared as text with each contact's ID, and the first match is
                            // used.
                            if (this._MainWindow.DistributorContacts.ContainsKey(PartRequest.CompanyName))
                            {
                                DistributorContactExt userContact = null;
                                foreach (var dc in _MainWindow.DistributorContacts[PartRequest.CompanyName])
                                {
                                    if (dc.ID == PartRequest.ContactID.ToString())
                                    {
                                        userContact = dc;
                                        break;
                                    }
                                }

                                // With no matching contact no email is offered, and the cancel
                                // still goes ahead.
                                if (userContact != null)
                                {
                                    var name = $"{userContact.Contact_First_Name} {userContact.Contact_Last_Name}";
                                    var address = userContact.Contact_Email;

                                    EmailData emailData = new EmailData
                                    {
                                        ToList = new List<(string, string)>
                                                        {
                                                            (name, address)
                                                        }
                                    };

                                    emailData.Subject = "Parts Request Cancelled";

                                    // ShowDialog blocks until the composer closes, so archiving
                                    // waits for the email step; the case-insensitive class check
                                    // is always met here because the exact check above already
                                    // passed.
                                    EmailComposer emailComposer = new EmailComposer(_MainWindow, PartRequest, emailData, string.Empty, _SelectedCompany);
                                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") emailComposer.ShowDialog();
                                }
                            }
                        }

                        // An empty FQNumber passes an empty reference to the delete.
                        var ReferenceFQ = string.Empty;
                        if (PartRequest.ShippingDataExt.FQNumber != string.Empty) ReferenceFQ = PartRequest.ShippingDataExt.FQNumber;

                        // The archive copy is written before the delete, so the record is in the
                        // archive table before it leaves the current one.
                        GALMELIN_Operations.CreatePartRequestRecord(PartRequest.PRNumber, "PartRequests.PQ.Archive", string.Empty, PartRequest);
                        GALMELIN_Operations.DeletePartsRequest(PQTableName, false, ReferenceFQ, PartRequest);

                        // Distributors are refreshed before the list reload, in the same order as
                        // the source-table handler.
                        PopulateCbDistributors(false, _Distributor, true);
                        PopulatePartRequestDatabase(1, !_ShowQuavivan);
                    }
                }
            }
        }
        #endregion
    }
    #endregion

}
