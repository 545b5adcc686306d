/*
 * Manages the design-tab side of the purchase window: clearing and deleting design tabs, loading
 * them from KCD files, adding components, stepping between tabs and resetting validation colors.
 * Loading goes through LoadDesignTabsFromKCD, which either shows a LocalSearchWindow to pick one
 * file or walks a given file list. For each file it reads the project properties, runs
 * GetProjectData and adds a purchase entry; OnLoaded and AddDesignTabBtn_Click are its callers
 * here. Handlers that change the contents keep SubmitConfirmToPDF disabled once the main window's
 * parts and design-tab dictionaries are both empty. Clearing, deleting, and adding a tab that
 * changes the retail total reset the freight quote number and rerun FreightCalculation. Tab
 * navigation never steps below index 1 on its own guard and skips one collapsed tab per click.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using StringHelper;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Prompts only when at least one design-tab panel is shown. On Yes it resets the final
        /// freight and quote number and empties the data stack, both design-tab dictionaries and
        /// PointsDictionary. It then zeros the points boxes, rebuilds the summary and reruns the
        /// freight calculation from the displayed retail total.
        /// </summary>
        private void ClearDesignTabsBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait overlay is hidden first, even when nothing ends up being cleared.
                WaitBorder.Visibility = Visibility.Hidden;
                if (PurchaseDataStack.Children.Count > 0)
                {
                    string strMessage = string.Format("Are you sure you want to clear all DesignTabs?");
                    MessageBoxResult Result = MessageBox.Show(strMessage, "Clear DesignTabs", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Result == MessageBoxResult.Yes)
                    {
                        // FreightEstimate is left as it is here; only the final freight and the
                        // quote number are reset.
                        _MainWindow.PurchaseData.FreightFinal = 0;
                        _MainWindow.PurchaseData.FQNumber = string.Empty;
                        DT_HelpLbl.Visibility = Visibility.Hidden;
                        KCDFileName = string.Empty;
                        // The contract combo box gets the same black-on-white colors that
                        // ClearValidationMarks applies.
                        PurchasingContractCb.Foreground = Brushes.Black;
                        PurchasingContractCb.Background = Brushes.White;
                        PurchaseDataStack.Children.Clear();
                        _MainWindow.PurchasesDesignTabDictionary.Clear();
                        _MainWindow.PurchasesDesignTabDictionaryTemp.Clear();
                        PointsDictionary.Clear();
                        TotalPointsTb.Text = "0";
                        PointsAvailableTb.Text = "0";
                        SpentPointsTb.Text = "0";
                        CostPriceFreightPointsTotalTb.Text = Numbers.ConvertToCurrencyText(0);
                        // The summary is rebuilt after the dictionaries are emptied, so it
                        // reflects the now empty design-tab state.
                        CreatePurchaseSummary(true);
                        // Parts are not cleared, so the submit button stays enabled when parts
                        // remain even though every design tab is gone.
                        if (_MainWindow.PurchasesPartsDictionary.Count > 0 || _MainWindow.PurchasesDesignTabDictionary.Count > 0)
                        {
                            SubmitConfirmToPDF.IsEnabled = true;
                        }
                        else if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
                            SubmitConfirmToPDF.IsEnabled = false;
                        // FreightCalculation is fed the retail total parsed back from its
                        // displayed currency text, not from a stored number.
                        double CurrentRetailTotal = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                        FreightCalculation(CurrentRetailTotal, FreightCalcBtn, FreightTotalTb);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to the console; the window keeps whatever partial
                // state the steps had reached.
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Loads the KCD files handed over at start-up once the window has loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A non-empty _FilesToOpen makes the loader take its file-list branch, so no search
            // dialog is shown at start-up.
            if (_FilesToOpen.Count > 0)
                LoadDesignTabsFromKCD(_FilesToOpen);
        }
        /// <summary>
        /// Passing null shows the search dialog and loads one chosen file; passing a list loads
        /// each existing file in order. Returns true when the last file processed leaves the parts
        /// or design-tab dictionary non-empty. Returns false when no internet connection is
        /// reported or nothing was loaded. After an exception it keeps whatever value an earlier
        /// file set.
        /// </summary>
        private bool LoadDesignTabsFromKCD(List<string> filesToOpen)
        {
            bool blSuccess = false;
            if (Utilities.Utilities.IsInternetAvailable)
            {
                try
                {
                    WaitTb.Text = "Please wait..";
                    // The overlay is shown before the dispatcher call and hidden inside it, right
                    // after the dialog step and before any file is read.
                    WaitBorder.Visibility = Visibility.Visible;
                    // Invoke blocks until the delegate has run, so blSuccess is final at the
                    // return below. ContextIdle priority lets higher-priority queued work, such as
                    // drawing the overlay, run first.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Distributor data is loaded only on first use, while the company list is
                        // still empty.
                        if(_MainWindow.DistributorCompanies.Count==0)
                            _MainWindow.LoadDistributorData();
                        // One server timestamp is taken per call and shared by every entry created
                        // during it.
                        DateTime SQLServerTime = GALMELIN_Operations.GetSQLServerTime();
                        LocalSearchWindow LSW = new LocalSearchWindow(this, _MainWindow);
                        // The dialog object is created in both modes but shown only when no file
                        // list is given.
                        if (filesToOpen == null)
                        {
                            LSW.ShowDialog();
                        }
                        WaitBorder.Visibility = Visibility.Hidden;
                        // The interactive branch needs the dialog to report OpenFile, a non-empty
                        // file name and an existing file. Otherwise nothing is loaded and the
                        // method returns false.
                        if (filesToOpen == null && LSW.OpenFile == true && LSW.Filename != string.Empty && File.Exists(LSW.Filename))
                        {                        
                            // Project properties are stored on the main window before
                            // GetProjectData runs.
                            _MainWindow.ProjectPropertiesData = LoadProjectPropertiesFromKCD(LSW.Filename);
                            // GetProjectData gets false only when every project field is blank and
                            // the type box is at index 0 or unselected. Any filled field or other
                            // type selection makes it true.
                            if (ProjectNameTb.Text == string.Empty && ProjectNumberTb.Text == string.Empty && GeneralNotesTb.Text == string.Empty &&
                            (ProjectTypeCb.SelectedIndex == 0 || ProjectTypeCb.SelectedIndex == -1) && SalesResponsibleFirstNameTb.Text == string.Empty && SalesResponsibleLastNameTb.Text == string.Empty)
                            {
                                GetProjectData(Distributor, false);
                            }
                            else
                            {
                                GetProjectData(Distributor, true);
                            }
                            FileInfo fi = new FileInfo(LSW.Filename);
                            // Directory and file name are passed separately, the directory with a
                            // trailing backslash. The fourth argument is false here and true in
                            // the file-list branch.
                            CreatePurchaseDataEntry(SQLServerTime, fi.DirectoryName + "\\", fi.Name, false, false);
                            // Success is judged on the dictionaries after the entry is added, so a
                            // file that adds nothing still counts as success when earlier entries
                            // exist.
                            if (_MainWindow.PurchasesPartsDictionary.Count > 0 || _MainWindow.PurchasesDesignTabDictionary.Count > 0)
                            {
                                // The help label appears only when design tabs, not just parts,
                                // are present.
                                if(_MainWindow.PurchasesDesignTabDictionary.Count>0)
                                    DT_HelpLbl.Visibility = Visibility.Visible;
                                SubmitConfirmToPDF.IsEnabled = true;
                                blSuccess = true;
                            }
                            else if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
                            {
                                SubmitConfirmToPDF.IsEnabled = false;
                                blSuccess = false;
                            }
                        }
                        else if (filesToOpen != null && filesToOpen.Count > 0)
                        {
                            // For each name, project properties and GetProjectData are applied
                            // before the existence check. A missing file therefore still updates
                            // project data but adds no entry and leaves blSuccess unchanged.
                            foreach (string strFilename in filesToOpen)
                            {
                                _MainWindow.ProjectPropertiesData = LoadProjectPropertiesFromKCD(strFilename);
                                if (ProjectNameTb.Text == string.Empty && ProjectNumberTb.Text == string.Empty && GeneralNotesTb.Text == string.Empty &&
                                (ProjectTypeCb.SelectedIndex == 0 || ProjectTypeCb.SelectedIndex == -1) && SalesResponsibleFirstNameTb.Text == string.Empty && SalesResponsibleLastNameTb.Text == string.Empty)
                                {
                                    GetProjectData(Distributor, false);
                                }
                                else
                                {
                                    GetProjectData(Distributor, true);
                                }
                                FileInfo fi = new FileInfo(strFilename);
                                if (File.Exists(strFilename))
                                {
                                    CreatePurchaseDataEntry(SQLServerTime, fi.DirectoryName + "\\", fi.Name, true, false);
                                    // blSuccess is overwritten per existing file, so the returned
                                    // value reflects the state after the last one.
                                    if (_MainWindow.PurchasesPartsDictionary.Count > 0 || _MainWindow.PurchasesDesignTabDictionary.Count > 0)
                                    {
                                        if (_MainWindow.PurchasesDesignTabDictionary.Count > 0)
                                            DT_HelpLbl.Visibility = Visibility.Visible;
                                        SubmitConfirmToPDF.IsEnabled = true;
                                        blSuccess = true;
                                    }
                                    else if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
                                    {
                                        SubmitConfirmToPDF.IsEnabled = false;
                                        blSuccess = false;
                                    }
                                }
                            }
                        }
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
                catch (Exception ex)
                {
                    // Exceptions from inside the dispatcher delegate surface here, leaving
                    // blSuccess at whatever the files before the failure had set.
                    Console.WriteLine(ex.Message);
                }
            }
            return blSuccess;
        }
        /// <summary>
        /// Adds one purchase entry through the overload that takes a component, passing null so no
        /// component is preselected. It then sets the submit button from the dictionary counts.
        /// Nothing happens when no internet connection is reported.
        /// </summary>
        private void AddComponentBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Utilities.Utilities.IsInternetAvailable)
            {
                try
                {
                    WaitTb.Text = "Please wait..";
                    WaitBorder.Visibility = Visibility.Visible;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (_MainWindow.DistributorCompanies.Count == 0)
                            _MainWindow.LoadDistributorData();
                        DateTime SQLServerTime = GALMELIN_Operations.GetSQLServerTime();
                        Component2D CurrentSelectedComponent = null;
                        CreatePurchaseDataEntry(SQLServerTime, CurrentSelectedComponent);
                        // Unlike the KCD path, the overlay stays up until the entry has been
                        // created.
                        WaitBorder.Visibility = Visibility.Hidden;
                        if (_MainWindow.PurchasesPartsDictionary.Count > 0 || _MainWindow.PurchasesDesignTabDictionary.Count > 0)
                        {
                            SubmitConfirmToPDF.IsEnabled = true;
                        }
                        else if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
                            SubmitConfirmToPDF.IsEnabled = false;
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        /// <summary>
        /// Loads one design tab through the search dialog. If that succeeds, changes the displayed
        /// retail total and no review purchase is open, an existing quote is dropped. Dropping it
        /// clears the freight estimate, final value and quote number, reruns FreightCalculation and
        /// names the removed quote to the user.
        /// </summary>
        private void AddDesignTabBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Utilities.Utilities.IsInternetAvailable)
            {
                // The quote number and retail text are captured before loading so a change can be
                // detected afterwards. The comparison is on text: "$100.00" before and after keeps
                // the quote even if entries were added.
                string FQPrevious = _MainWindow.PurchaseData.FQNumber;
                string CurrentRetailTotalPrevious = RetailPriceTotalTb.Text;
                bool blSuccess = LoadDesignTabsFromKCD(null);
                string CurrentRetailTotalAfter = RetailPriceTotalTb.Text;
                if (blSuccess && CurrentRetailTotalPrevious != CurrentRetailTotalAfter && _ReviewPurchase == null)
                {                    
                    // With no quote number there is nothing to remove, so freight is left
                    // untouched even though the total changed.
                    if (FQPrevious != string.Empty)
                    {
                        _MainWindow.PurchaseData.FreightEstimate = 0;
                        _MainWindow.PurchaseData.FreightFinal = 0;
                        _MainWindow.PurchaseData.FQNumber = string.Empty;
                        double CurrentRetailTotal = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                        FreightCalculation(CurrentRetailTotal, FreightCalcBtn, FreightTotalTb);
                        MessageBox.Show(string.Format("The Freight Quote {0} has been removed from this purchase.", FQPrevious), "Freight Quote Removed", MessageBoxButton.OK, MessageBoxImage.Information);
                        // The freight button's tooltip is cleared together with the quote.
                        FreightCalcBtn.ToolTip = null;
                    }
                }
            }
        }        
        /// <summary>
        /// Expects the button Tag to be a list holding a DesignTabInformation first and a
        /// DesignTabDataCounts second, and opens the BOM display for them with 1 as the last
        /// argument. Any other tag shape does nothing. A list with fewer than two items throws an
        /// index error, which the catch turns into a console message.
        /// </summary>
        public void InfoButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                if (btn != null)
                {
                    List<object> lstParams = btn.Tag as List<object>;
                    if (lstParams != null)
                    {
                        DesignTabInformation Di = lstParams[0] as DesignTabInformation;
                        if (Di != null)
                        {
                            DesignTabDataCounts DesignTabCounts = lstParams[1] as DesignTabDataCounts;
                            if (DesignTabCounts != null)
                            {
                                CreateBOMDocumentForDisplay(Di, DesignTabCounts, 1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// The button Tag holds the design-tab key; tags missing from the dictionary are ignored
        /// without a prompt. After confirmation it removes every summary and data panel carrying
        /// that tag and the dictionary entry, then rebuilds the summary. Any freight quote is then
        /// discarded and freight recalculated.
        /// </summary>
        public void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                if (btn != null && btn.Tag != null && btn.Tag.ToString() != string.Empty)
                {
                    string strTag = btn.Tag.ToString();
                    if (_MainWindow.PurchasesDesignTabDictionary.ContainsKey(strTag))
                    {
                        string strMessage = string.Format("Are you sure you want to delete Structure# {0}?", _MainWindow.PurchasesDesignTabDictionary[strTag].StructureNumber);
                        MessageBoxResult Result = MessageBox.Show(strMessage, "Reset", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (Result == MessageBoxResult.Yes)
                        {
                            // Matches are copied to a list before removal, because removing from
                            // Children while the LINQ query still enumerates it would break the
                            // enumeration.
                            IEnumerable<StackPanel> SummaryStackPanelList = PurchaseSummaryStack.Children.Cast<UIElement>().Where(line => line is StackPanel && ((StackPanel)line).Tag.ToString() == strTag).Select(line => line as StackPanel);
                            List<StackPanel> lstStackPanelSummary = SummaryStackPanelList.ToList();
                            foreach (StackPanel sp in lstStackPanelSummary)
                                PurchaseSummaryStack.Children.Remove(sp);
                            IEnumerable<StackPanel> StackPanelList = PurchaseDataStack.Children.Cast<UIElement>().Where(line => line is StackPanel && ((StackPanel)line).Tag.ToString() == strTag).Select(line => line as StackPanel);
                            List<StackPanel> lstStackPanel = StackPanelList.ToList();
                            foreach (StackPanel sp in lstStackPanel)
                                PurchaseDataStack.Children.Remove(sp);
                            // The entry is removed after the panels and before
                            // CreatePurchaseSummary, so the rebuilt summary no longer includes
                            // this tab.
                            _MainWindow.PurchasesDesignTabDictionary.Remove(strTag);
                            CreatePurchaseSummary(true);
                            // This only disables; when entries remain, the button keeps its
                            // current state.
                            if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
                            {
                                SubmitConfirmToPDF.IsEnabled = false;
                            }
                            // Any quote is dropped on every deletion, whether or not the retail
                            // total changed, unlike the add path, which compares totals first.
                            if (_MainWindow.PurchaseData.FQNumber != string.Empty)
                            {
                                string FQPrevious = _MainWindow.PurchaseData.FQNumber;
                                _MainWindow.PurchaseData.FreightEstimate = 0;
                                _MainWindow.PurchaseData.FreightFinal = 0;
                                _MainWindow.PurchaseData.FQNumber = string.Empty;
                                double CurrentRetailTotal = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                                FreightCalculation(CurrentRetailTotal,FreightCalcBtn,FreightTotalTb);
                                MessageBox.Show(string.Format("The Freight Quote {0} has been removed from this purchase.", FQPrevious), "Freight Quote Removed", MessageBoxButton.OK, MessageBoxImage.Information);
                                FreightCalcBtn.ToolTip = null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            KillApp("Close Button Click");
        }

        /// <summary>
        /// Centers on the primary screen using the window's current size: a 1920x1080 screen and an
        /// 800x600 window give Left 960 - 400 = 560 and Top 540 - 300 = 240.
        /// </summary>
        public void CenterWindowOnLeftScreen()
        {
            Left = SystemParameters.PrimaryScreenWidth / 2 - Width / 2;
            Top = SystemParameters.PrimaryScreenHeight / 2 - Height / 2;
            UpdateLayout();
        }

        /// <summary>
        /// Moves the window only when a second screen widens the desktop past 1920, as the main
        /// window does.
        /// </summary>
        public void CenterWindowOnRightScreen()
        {
            if (SystemParameters.VirtualScreenWidth > 1920)
            {
                // Left is set to the middle of a second screen of the same width lying right of
                // the primary: 1920 * 1.5 = 2880, minus half of an 800-wide window, gives 2480.
                Left = (SystemParameters.PrimaryScreenWidth * 1.5) - Width / 2;
                Top = SystemParameters.PrimaryScreenHeight / 2 - Height / 2;
                UpdateLayout();
            }
        }

        /// <summary>
        /// Ends the program, as the main window's KillApp does, only once _CanClose is set; the
        /// message tells why.
        /// </summary>
        private void KillApp(string message = "")
        {
            if (_CanClose)
            {
                Console.WriteLine(message);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                GC.Collect();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// The index of the tab with this header, or the selected index when no tab has it.
        /// </summary>
        public int GetIndexForTabItemByName(string name)
        {
            // Headers are compared by exact text, so a case or spacing difference falls through to
            // the selected index. Items that are not TabItems are skipped.
            for (int i = 0; i < PurchaseTabControl.Items.Count; i++)
            {
                if (PurchaseTabControl.Items[i] is TabItem tab && tab.Header != null && tab.Header.ToString() == name)
                    return i;
            }

            return PurchaseTabControl.SelectedIndex;
        }
        /// <summary>
        /// Previous is disabled at index 1 and when nothing is selected, and enabled at every other
        /// index, 0 included. Next is enabled and shown whenever the selection isn't the last tab.
        /// Nothing here disables or hides Next, so on the last tab it keeps whatever state it had
        /// before.
        /// </summary>
        private void ActivatePreviousNextButtons()
        {
            if (PurchaseTabControl.SelectedIndex == 1)
            {                
                PreviousBtn.Opacity = .5;
                PreviousBtn.IsEnabled = false;
                NextBtn.Opacity = 1;
                NextBtn.IsEnabled = true;
                NextBtn.Visibility = Visibility.Visible;
            }                     
            if (PurchaseTabControl.SelectedIndex != PurchaseTabControl.Items.Count - 1)
            {
                NextBtn.Opacity = 1;
                NextBtn.IsEnabled = true;
                NextBtn.Visibility = Visibility.Visible;
            }
            if (PurchaseTabControl.SelectedIndex != -1 && PurchaseTabControl.SelectedIndex != 1)
            {
                PreviousBtn.Opacity = 1;
                PreviousBtn.IsEnabled = true;
            }
            else
            {
                PreviousBtn.Opacity = .5;
                PreviousBtn.IsEnabled = false;
            }
        }
        /// <summary>
        /// Moves back one tab, and one more if that tab is collapsed, only while the index below
        /// the current one is above 0. From index 1 the click does nothing.
        /// </summary>
        private void PreviousBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool DataError = true;
                if (PurchaseTabControl.SelectedIndex - 1 > 0)
                {
                    PurchaseTabControl.SelectedIndex--;
                    // Skips a single collapsed neighbour per click.
                    if (((TabItem)(PurchaseTabControl.Items[PurchaseTabControl.SelectedIndex])).Visibility == Visibility.Collapsed) PurchaseTabControl.SelectedIndex--;
                    // Landing on index 1 makes Previous unavailable, matching
                    // ActivatePreviousNextButtons.
                    if (PurchaseTabControl.SelectedIndex == 1)
                    {
                        PreviousBtn.Opacity = .5;
                        PreviousBtn.IsEnabled = false;
                        NextBtn.Opacity = 1;
                        NextBtn.IsEnabled = true;
                        NextBtn.Visibility = Visibility.Visible;
                    }
                    // Next is re-enabled after any step back that doesn't end on the last tab.
                    if (DataError == true && PurchaseTabControl.SelectedIndex != PurchaseTabControl.Items.Count - 1)
                    {
                        NextBtn.Opacity = 1;
                        NextBtn.IsEnabled = true;
                        NextBtn.Visibility = Visibility.Visible;
                    }
                }                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Moves forward one tab, and one more if that tab is collapsed, then enables Previous
        /// unless the new index is 1. Next's own state is not changed here.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool DataError = true;
                // With five tabs, a click at index 4 does nothing because 5 is not below the item
                // count.
                if (PurchaseTabControl.SelectedIndex + 1 < PurchaseTabControl.Items.Count)
                {
                    PurchaseTabControl.SelectedIndex++;
                    if (((TabItem)(PurchaseTabControl.Items[PurchaseTabControl.SelectedIndex])).Visibility == Visibility.Collapsed) PurchaseTabControl.SelectedIndex++;
                    if (PurchaseTabControl.SelectedIndex != -1 && PurchaseTabControl.SelectedIndex != 1)
                    {
                        PreviousBtn.Opacity = 1;
                        PreviousBtn.IsEnabled = true;
                    }
                    else
                    {
                        PreviousBtn.Opacity = .5;
                        PreviousBtn.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Resets every text box in TextBoxLists to black on white, and every combo box in
        /// ComboBoxLists to black on white with no effect. It then removes the two state boxes'
        /// effects and restores the hold-date boxes' brushes and tooltips.
        /// </summary>
        private void ClearValidationMarks(List<TextBox> ProjectInformationTB, List<TextBox> CustomerInformationTB, List<TextBox> InstallerInformationTB, List<TextBox> DistributorInformationTB, List<TextBox> DeliveryAddressTB, List<TextBox> MKDeliveryAddressTB,
            List<ComboBox> ProjectInformationCB, List<ComboBox> CustomerInfoCB, List<ComboBox> InstallerCB, List<ComboBox> DeliveryAddressCB, List<ComboBox> MKDeliveryAddressCB,
            List<List<TextBox>> TextBoxLists, List<List<ComboBox>> ComboBoxLists)
        {
            foreach (List<TextBox> lst in TextBoxLists)
            {
                foreach (TextBox tb in lst)
                {
                    tb.Foreground = Brushes.Black;
                    tb.Background = Brushes.White;
                }
            }
            foreach (List<ComboBox> lst in ComboBoxLists)
            {
                foreach (ComboBox cb in lst)
                {
                    cb.Foreground = Brushes.Black;
                    cb.Background = Brushes.White;
                    cb.Effect = null;
                }
            }
            DeliveryStateCb.Effect = null;
            InstallStateCb.Effect = null;
            // The hold-date boxes get fixed brushes parsed from hex strings rather than the white
            // and black used for the other controls.
            ReqHoldFromDateCalendarTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            ReqHoldToDateCalendarTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            ReqHoldFromDateCalendarTb.Foreground = GraphicsHelper.Converter.GetBrushFromHexString("#FF000000");
            ReqHoldToDateCalendarTb.Foreground = GraphicsHelper.Converter.GetBrushFromHexString("#FF000000");
            ReqHoldFromDateCalendarTb.ToolTip = null;
            ReqHoldToDateCalendarTb.ToolTip = null;
        }
        /// <summary>
        /// Builds its own control lists and resets them the same way as the overload above, so
        /// callers need not supply any lists.
        /// </summary>
        private void ClearValidationMarks()
        {
            List<TextBox> ProjectInformationTB = new List<TextBox>() { ProjectNameTb, ProjectNumberTb, PONumTb, SalesResponsibleFirstNameTb, SalesResponsibleLastNameTb };
            List<TextBox> CustomerInformationTB = new List<TextBox>() { DistCompanyNameTb, DistContactNameTb, ContactPhoneTb, ContactEmailTb };
            // The list named for installers holds the delivery controls and the one named for
            // distributors holds the install controls; only their grouping into TextBoxLists
            // matters for the reset.
            List<TextBox> InstallerInformationTB = new List<TextBox>() { DeliveryLocationNameTb, DeliveryAddressLine1Tb, DeliveryCityTb, DeliveryZipTb, DeliveryCountryTb, DeliveryContactNameTb, DeliveryPhoneTb };
            List<TextBox> DistributorInformationTB = new List<TextBox>() { InstallLocationNameTb, InstallAddressLine1Tb, InstallCityTb, InstallZipTb, InstallCountryTb, InstallContactNameTb, InstallPhoneTb };
            DeliveryStateCb.Effect = null;
            InstallStateCb.Effect = null;
            List<ComboBox> ProjectInformationCB = new List<ComboBox>() { ProjectTypeCb, PurchasingContractCb, OrderHoldCb, ShipPrefCb };
            List<List<TextBox>> TextBoxLists = new List<List<TextBox>>() { ProjectInformationTB, CustomerInformationTB, InstallerInformationTB, DistributorInformationTB };
            // Only the project combo boxes get their colors reset; the two state combo boxes lose
            // their effect above but keep their colors.
            List<List<ComboBox>> ComboBoxLists = new List<List<ComboBox>>() { ProjectInformationCB };
            foreach (List<TextBox> lst in TextBoxLists)
            {
                foreach (TextBox tb in lst)
                {
                    tb.Foreground = Brushes.Black;
                    tb.Background = Brushes.White;
                }
            }
            foreach (List<ComboBox> lst in ComboBoxLists)
            {
                foreach (ComboBox cb in lst)
                {
                    cb.Foreground = Brushes.Black;
                    cb.Background = Brushes.White;
                    cb.Effect = null;
                }
            }
            ReqHoldFromDateCalendarTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            ReqHoldToDateCalendarTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            ReqHoldFromDateCalendarTb.Foreground = GraphicsHelper.Converter.GetBrushFromHexString("#FF000000");
            ReqHoldToDateCalendarTb.Foreground = GraphicsHelper.Converter.GetBrushFromHexString("#FF000000");
            ReqHoldFromDateCalendarTb.ToolTip = null;
            ReqHoldToDateCalendarTb.ToolTip = null;
        }
    }
}
