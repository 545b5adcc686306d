/*
 * Handles the row buttons of the purchases dashboard: moving an on-hold purchase to Pending,
 * building a confirmation PDF, loading a purchase into the purchase manager window, accepting or
 * rejecting a freight estimate, and deleting a purchase. Each handler gets the purchase from the
 * clicked button's Tag. The Tag is either a PurchasesExt or a List<object> holding a PurchasesExt
 * followed by a StackPanel. Database reads and writes go through GALMELIN_Operations, and reads of
 * related rows are retried after ThreadDelay until they return non-null. The pending,
 * accept-freight and delete handlers end by calling ProjectSearch, which repopulates the report
 * from the current filter fields and page number.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using static StringHelper.Numbers;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchasesDashboard.xaml
    /// </summary>
    public partial class PurchasesDashboard : Window
    {
        #region Buttons
        /// <summary>
        /// Moves an on-hold purchase to Pending once the user confirms. The purchase date is reset
        /// to the server's current date, and the estimated ship date is shifted so the gap between
        /// the two dates stays the same. The related rows are then reloaded so a confirmation PDF
        /// and e-mail can be built from stored data.
        /// </summary>
        private void PendingBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesExt)
            {
                Button btn = sender as Button;
                PurchasesExt _SelectedPurchaseLineItem = (btn.Tag as PurchasesExt);

                // Uses the SQL Server clock rather than the local one, so the new dates follow the
                // server's idea of today. The text is month/day/year without leading zeros: month
                // 3, day 7 gives "3/7/" followed by the year.
                DateTime _CurrentTime = GALMELIN_Operations.GetSQLServerTime();
                string _CurrentDate = $"{_CurrentTime.Month}/{_CurrentTime.Day}/{_CurrentTime.Year}";

                // Both stored strings are parsed with the en-US culture, so month-first text is
                // read the same way on any machine. A string DateTime.Parse cannot read throws,
                // and the handler stops there.
                DateTime _PP_Date = DateTime.Parse(_SelectedPurchaseLineItem.Date, CultureInfo.GetCultureInfo("en-us"));
                DateTime _PP_EstShipDate = DateTime.Parse(_SelectedPurchaseLineItem.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us"));
                // The old gap between purchase date and ship date is added to today as days. If
                // GetDateDiff gives 14 for the stored pair, the new estimated ship date is server
                // today plus 14 days.
                int _DateOffset = Utilities.Utilities.GetDateDiff(_PP_Date, _PP_EstShipDate);

                DateTime _NewEstShipDate = _CurrentTime.AddDays(_DateOffset);
                string _NewDateStr = $"{_NewEstShipDate.Month}/{_NewEstShipDate.Day}/{_NewEstShipDate.Year}";

                // The dialog body is built from read-only, borderless, non-focusable text boxes
                // stacked vertically, so the text reads like plain labels.
                StackPanel _MsgBoxStackPanel = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                };
                TextBox _HoldMsgTb = new TextBox()
                {
                    Text = $"Changing the status from On Hold to Pending will change the following:",
                    FontSize = 12,
                    FontWeight = FontWeights.DemiBold,
                    Margin = new Thickness(0, 5, 0, 0),
                    Foreground = Brushes.Black,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    IsReadOnly = true,
                    IsHitTestVisible = false,
                    IsTabStop = false,
                };
                _MsgBoxStackPanel.Children.Add(_HoldMsgTb);

                // Records whether the two date fields must also be written back once the user
                // confirms.
                bool _DateChanged = false;

                // This is a plain string comparison. A stored date written any other way than this
                // unpadded month/day/year text counts as changed, even when it is the same day.
                if (_SelectedPurchaseLineItem.Date != _CurrentDate)
                {
                    _DateChanged = true;
                    TextBox _UpdatedEntriesTb = new TextBox()
                    {
                        Text = $"Purchase Date:  \t{_CurrentDate}" +
                        $"\nEst. Ship Date: \t{_NewDateStr}" +
                        $"\nStatus:         \t{"Pending"}" +
                        $"\n\nRemove Hold and set the Purchase to Pending?",
                        FontSize = 12,
                        FontWeight = FontWeights.Normal,
                        Margin = new Thickness(0, 5, 0, 0),
                        Foreground = Brushes.Black,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        IsReadOnly = true,
                        IsHitTestVisible = false,
                        IsTabStop = false,
                    };
                    _MsgBoxStackPanel.Children.Add(_UpdatedEntriesTb);
                }
                else
                {
                    // Same day: only the status line is listed, and the dates are left as they
                    // are.
                    TextBox _UpdatedEntriesTb = new TextBox()
                    {
                        Text = $"Status:\tPending\n\n" +
                        $"Remove Hold and set the Purchase to Pending?",
                        FontSize = 12,
                        FontWeight = FontWeights.Normal,
                        Margin = new Thickness(0, 5, 0, 0),
                        Foreground = Brushes.Black,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        IsReadOnly = true,
                        IsHitTestVisible = false,
                        IsTabStop = false,
                    };
                    _MsgBoxStackPanel.Children.Add(_UpdatedEntriesTb);
                }
                // The dialog is modal, and its MessageBoxResult is read only after ShowDialog
                // returns.
                ScrollerMsgBox _ModifyStatusMsgBox = new ScrollerMsgBox("Change Purchase Status", _MsgBoxStackPanel,
                    $"", 410, 130, MessageBoxButton.YesNo);
                _ModifyStatusMsgBox.ShowDialog();

                if (_ModifyStatusMsgBox.MessageBoxResult == MessageBoxResult.Yes)
                {
                    // Status is written first, and the two date fields only when they changed.
                    // Each write is a separate single-field update keyed on the row ID.
                    GALMELIN_Operations.UpdateTableField("Purchases", "Status", "Pending", "ID", _SelectedPurchaseLineItem.ID);

                    if(_DateChanged)
                    {
                        GALMELIN_Operations.UpdateTableField("Purchases", "Date", _CurrentDate, "ID", _SelectedPurchaseLineItem.ID);
                        GALMELIN_Operations.UpdateTableField("Purchases", "ProjectEstShipDate", _NewDateStr, "ID", _SelectedPurchaseLineItem.ID);
                    }
                    
                    #region Pull Purchase Data From SQL Serer
                    //Parts----------------------------------------------------------------------------------- 
                    _SelectedPurchaseLineItem.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", _SelectedPurchaseLineItem.PurchaseID);

                    // Reloads each set of related rows for the purchase ID so the PDF and e-mail
                    // match what is stored. Each loop retries after ThreadDelay until the call
                    // returns non-null. There is no limit on attempts, so a query that keeps
                    // returning null keeps the handler in that loop.
                    while (_SelectedPurchaseLineItem.Parts == null)
                    { Utilities.Utilities.ThreadDelay(); _SelectedPurchaseLineItem.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", _SelectedPurchaseLineItem.PurchaseID); }

                    //Details--------------------------------------------------------------------------------- 
                    _SelectedPurchaseLineItem.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", _SelectedPurchaseLineItem.PurchaseID);

                    while (_SelectedPurchaseLineItem.Detail == null)
                    { Utilities.Utilities.ThreadDelay(); _SelectedPurchaseLineItem.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", _SelectedPurchaseLineItem.PurchaseID); }

                    //Delivery--------------------------------------------------------------------------------- 
                    _SelectedPurchaseLineItem.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", _SelectedPurchaseLineItem.PurchaseID);

                    while (_SelectedPurchaseLineItem.DeliveryData == null)
                    { Utilities.Utilities.ThreadDelay(); _SelectedPurchaseLineItem.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", _SelectedPurchaseLineItem.PurchaseID); }

                    //Install--------------------------------------------------------------------------------- 
                    _SelectedPurchaseLineItem.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", _SelectedPurchaseLineItem.PurchaseID);

                    while (_SelectedPurchaseLineItem.InstallData == null)
                    { Utilities.Utilities.ThreadDelay(); _SelectedPurchaseLineItem.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", _SelectedPurchaseLineItem.PurchaseID); }

                    //Installer-------------------------------------------------------------------------------- 
                    _SelectedPurchaseLineItem.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", _SelectedPurchaseLineItem.PurchaseID);

                    while (_SelectedPurchaseLineItem.InstallerData == null)
                    { Utilities.Utilities.ThreadDelay(); _SelectedPurchaseLineItem.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", _SelectedPurchaseLineItem.PurchaseID); }

                    //File Attachments---------------------------------------------------------------------- 
                    _SelectedPurchaseLineItem.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", _SelectedPurchaseLineItem.PurchaseID);

                    while (_SelectedPurchaseLineItem.FileAttachments == null)
                    { Utilities.Utilities.ThreadDelay(); _SelectedPurchaseLineItem.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", _SelectedPurchaseLineItem.PurchaseID); }
                    #endregion

                    // The distributor company is looked up by the purchase's company name. When
                    // that name is not a key, null is passed to the PDF builder.
                    DistributorCompanyExt distCompanyExtForPurchase = _MainWindow.DistributorCompanies.ContainsKey(_SelectedPurchaseLineItem.CompanyName) ?
                        _MainWindow.DistributorCompanies[_SelectedPurchaseLineItem.CompanyName] : null;

                    PDFFunctions.CreateLegacySubmittalConfirmationPDF(_MainWindow, distCompanyExtForPurchase, 
                        _SelectedPurchaseLineItem);

                    // The purchase contact is the only To recipient.
                    EmailData switchShippingEmail = new EmailData()
                    {
                        ToList = new List<(string, string)>()
                        {
                            (_SelectedPurchaseLineItem.ContactName, _SelectedPurchaseLineItem.ContactEmail),
                        },
                        Subject = "Quavivan Purchase Sent",
                    };

                    // Only CC pairs whose name and e-mail are both not equal to string.Empty are
                    // copied to the outgoing message.
                    if (_SelectedPurchaseLineItem.CCList.Count > 0)
                    {
                        foreach ((string name, string email) item in _SelectedPurchaseLineItem.CCList)
                        {
                            if (item.name != string.Empty && item.email != string.Empty)
                            {
                                switchShippingEmail.CCList.Add(new(item.name, item.email));
                            }
                        }
                    }

                    // When OF_Notification is true, the NS pair OFName and OFEmail is added to the
                    // blind-copy list.
                    if (_MainWindow.NS.OF_Notification)
                    {
                        switchShippingEmail.BCCList.Add((_MainWindow.NS.OFName, _MainWindow.NS.OFEmail));
                    }

                    // The composer receives the purchase and the prepared recipient lists. The
                    // remaining flag and string arguments are passed as false and empty.
                    EmailComposer email = new EmailComposer(_MainWindow, _SelectedPurchaseLineItem, 
                        switchShippingEmail, false, string.Empty, false, string.Empty, 
                        string.Empty);

                    // The composer is always built but shown only when the user class is QUAVIVAN,
                    // compared without regard to case. For other users no e-mail dialog appears.
                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") email.ShowDialog();

                    // Refreshes the report so the row shows its new status and dates.
                    ProjectSearch();
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Re-runs the report query using the text in the search boxes, the selected status filter
        /// and the current page number, then re-enables the search button. It does nothing while
        /// the status combo box is missing or has no items. The selected item is read by index, so
        /// a combo box with items must also have a selection.
        /// </summary>
        private void ProjectSearch()
        {

            if (StatusFilterCb != null && StatusFilterCb.Items.Count > 0)
            {
                string _StatusFilterString = (StatusFilterCb.Items[StatusFilterCb.SelectedIndex] as ComboBoxItem).Content.ToString();

                PopulateReportScroller(ProjectNameTb.Text, PurchaseIDSearchTb.Text, RepNameSearchTb.Text,
                    PONumSearchTb.Text, string.Empty, _StatusFilterString, _PageNumber);
                Project_SearchBtn.IsEnabled = true;
            }
        }
        
        /// <summary>
        /// Builds the confirmation PDF for one row. The Tag must be a List&lt;object&gt; with at
        /// least two entries: a PurchasesExt first and a StackPanel second. If either entry has
        /// another type, nothing happens.
        /// </summary>
        private void SubmitConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            bool _Magento = TableCb.SelectedIndex == 1;

            //Save Pdf
            if (btn.Tag is List<object>)
            {
                List<object> _PurchaseDataForPDF = (btn.Tag as List<object>);

                PurchasesExt _PurchaseLineItem = null;
                StackPanel _StackPanel = null;

                if (_PurchaseDataForPDF[0] is PurchasesExt)
                    _PurchaseLineItem = _PurchaseDataForPDF[0] as PurchasesExt;

                if (_PurchaseDataForPDF[1] is StackPanel)
                    _StackPanel = _PurchaseDataForPDF[1] as StackPanel;

                if (_PurchaseLineItem != null && _StackPanel != null)
                {
                    //Details--------------------------------------------------------------------------------------------- 
                    _PurchaseLineItem.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", _PurchaseLineItem.PurchaseID);

                    // As in PendingBtn_Click, each set of related rows is fetched and then retried
                    // after ThreadDelay until it is non-null, with no limit on attempts.
                    while (_PurchaseLineItem.Detail == null)
                    { Utilities.Utilities.ThreadDelay(); _PurchaseLineItem.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", _PurchaseLineItem.PurchaseID); }

                    //Delivery--------------------------------------------------------------------------------------------- 
                    _PurchaseLineItem.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", _PurchaseLineItem.PurchaseID);

                    while (_PurchaseLineItem.DeliveryData == null)
                    { Utilities.Utilities.ThreadDelay(); _PurchaseLineItem.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", _PurchaseLineItem.PurchaseID); }

                    //Install--------------------------------------------------------------------------------------------- 
                    _PurchaseLineItem.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", _PurchaseLineItem.PurchaseID);

                    while (_PurchaseLineItem.InstallData == null)
                    { Utilities.Utilities.ThreadDelay(); _PurchaseLineItem.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", _PurchaseLineItem.PurchaseID); }

                    //Installer-------------------------------------------------------------------------------- 
                    _PurchaseLineItem.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", _PurchaseLineItem.PurchaseID);

                    while (_PurchaseLineItem.InstallerData == null)
                    { Utilities.Utilities.ThreadDelay(); _PurchaseLineItem.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", _PurchaseLineItem.PurchaseID); }

                    //Parts-------------------------------------------------------------------------------------------------- 
                    _PurchaseLineItem.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", _PurchaseLineItem.PurchaseID);

                    while (_PurchaseLineItem.Parts == null)
                    { Utilities.Utilities.ThreadDelay(); _PurchaseLineItem.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", _PurchaseLineItem.PurchaseID); }

                    //File Attachments---------------------------------------------------------------------------------------  
                    _PurchaseLineItem.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles",
                        _PurchaseLineItem.PurchaseID);

                    while (_PurchaseLineItem.FileAttachments == null)
                    {
                        Utilities.Utilities.ThreadDelay();

                        _PurchaseLineItem.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles",
                            _PurchaseLineItem.PurchaseID);
                    }

                    //Backorder--------------------------------------------------------------------------------------------- 
                    if (_PurchaseLineItem.IsBackorder)
                    {
                        // Backorder rows are fetched only for purchases flagged as backorders. The
                        // query uses both the referenced purchase ID and this purchase's own ID.
                        List<BasicCompData> _BackorderParts = GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder",
                            _PurchaseLineItem.ReferencePurchaseID, _PurchaseLineItem.PurchaseID);

                        while (_BackorderParts == null)
                        {
                            Utilities.Utilities.ThreadDelay();

                            _BackorderParts = GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder",
                                _PurchaseLineItem.ReferencePurchaseID, _PurchaseLineItem.PurchaseID);
                        }

                        // Groups the backorder parts by DictionaryKey, and parts that share a key
                        // go into one list in query order. For example, parts with keys A, A and B
                        // give A mapped to the first two parts and B to the third.
                        Dictionary<string, List<BasicCompData>> _BackorderItems = new Dictionary<string, List<BasicCompData>>();

                        foreach (BasicCompData _BackorderPart in _BackorderParts)
                        {
                            if (!_BackorderItems.ContainsKey(_BackorderPart.DictionaryKey))
                                _BackorderItems.Add(_BackorderPart.DictionaryKey, new List<BasicCompData>() { _BackorderPart });
                            else
                                _BackorderItems[_BackorderPart.DictionaryKey].Add(_BackorderPart);
                        }

                        // Replaces any earlier BackorderItems on the purchase. Purchases not
                        // flagged as backorders keep whatever value they already had.
                        _PurchaseLineItem.BackorderItems = _BackorderItems;
                    }

                    // Same distributor lookup as in the pending change: a company name that is not
                    // a key gives null.
                    DistributorCompanyExt distCompanyExtForPurchase = _MainWindow.DistributorCompanies.ContainsKey(_PurchaseLineItem.CompanyName) ?
                        _MainWindow.DistributorCompanies[_PurchaseLineItem.CompanyName] : null;

                    PDFFunctions.CreateLegacySubmittalConfirmationPDF(_MainWindow, distCompanyExtForPurchase, 
                        _PurchaseLineItem);
                }
            }
        }
        /// <summary>
        /// Loads the selected purchase into the purchase manager window and then closes the
        /// dashboard. The Tag uses the same two-entry layout as in SubmitConfirmBtn_Click. _Magento
        /// is true when TableCb's second entry is selected, and it is passed on to
        /// LoadPurchaseData.
        /// </summary>
        private void LoadBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                bool _Magento = TableCb.SelectedIndex == 1;

                if (btn.Tag is List<object>)
                {
                    List<object> _PurchaseDataForLoad = (btn.Tag as List<object>);

                    PurchasesExt _PurchaseLineItem = null;
                    StackPanel _StackPanel = null;
                    // Clicks on the report are blocked while the prompt is open. The No branch
                    // turns them back on, while Yes closes the window.
                    ReportScroller.IsHitTestVisible = false;

                    if (_PurchaseDataForLoad[0] is PurchasesExt)
                        _PurchaseLineItem = _PurchaseDataForLoad[0] as PurchasesExt;

                    if (_PurchaseDataForLoad[1] is StackPanel)
                        _StackPanel = _PurchaseDataForLoad[1] as StackPanel;

                    if (_PurchaseLineItem != null && _StackPanel != null)
                    {
                        string _LoadBoxText = $"Load the Project [{_PurchaseLineItem.ProjectName}]?";

                        // A retail total that differs from the currency text for zero is taken to
                        // mean a purchase is already open, so the prompt warns that it will be
                        // replaced.
                        if (_PurchaseManagerWindow.RetailPriceTotalTb.Text != StringUtilities.ConvertToCurrencyText(0.00))
                            _LoadBoxText = $"Are you sure you want to Load the Project\n[{_PurchaseLineItem.ProjectName}] and replace \nthe current purchase information?";

                        MessageBoxResult _Result = MessageBox.Show(_LoadBoxText, "Load Project", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (_Result == MessageBoxResult.Yes)
                        {
                            // The loading text is set before LoadPurchaseData runs. It names the
                            // project only when the purchase has a non-blank KCD file name.
                            LoadingKCDTb.Text = "Loading Project...";

                            if (_PurchaseLineItem.KCDFilename.Trim() != String.Empty) LoadingKCDTb.Text = $"Loading\n{_PurchaseLineItem.ProjectName}...";

                            LoadPurchaseData(_PurchaseLineItem, _Magento, _StackPanel);

                            // The window closes only after LoadPurchaseData returns.
                            this.Close(); //Close Window
                        }
                        else
                        {
                            ReportScroller.IsHitTestVisible = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Accepts the final freight estimate and moves the estimated ship date forward. It keeps
        /// the same day gap as PendingBtn_Click does, counted from the SQL Server's current date.
        /// </summary>
        private void AcceptFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesExt)
            {
                Button btn = sender as Button;
                PurchasesExt _SelectedPurchaseLineItem = (btn.Tag as PurchasesExt);

                DateTime _CurrentTime = GALMELIN_Operations.GetSQLServerTime();
                DateTime _PP_Date = DateTime.Parse(_SelectedPurchaseLineItem.Date, CultureInfo.GetCultureInfo("en-us"));
                DateTime _PP_EstShipDate = DateTime.Parse(_SelectedPurchaseLineItem.ProjectEstShipDate, CultureInfo.GetCultureInfo("en-us"));
                int _DateOffset = Utilities.Utilities.GetDateDiff(_PP_Date, _PP_EstShipDate);

                DateTime _NewEstShipDate = _CurrentTime.AddDays(_DateOffset);
                string _NewDateStr = $"{_CurrentTime.Month}/{_CurrentTime.Day}/{_CurrentTime.Year}";
                string _NewEstShipDateStr = $"{_NewEstShipDate.Month}/{_NewEstShipDate.Day}/{_NewEstShipDate.Year}";

                string freightAmtStr = ConvertToCurrencyText(_SelectedPurchaseLineItem.FreightFinal);
                // The prompt shows the freight amount as currency text together with the new
                // estimated ship date, so the user sees both changes before confirming.
                string _FreightApproveMsg = $"Accept the Freight Estimate of {ConvertToCurrencyText(_SelectedPurchaseLineItem.FreightFinal)} and\nchange the Est. Ship Date to {_NewEstShipDateStr}?";
                MessageBoxResult _Result = MessageBox.Show(_FreightApproveMsg, "Accept Freight Estimate", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (_Result == MessageBoxResult.Yes)
                {

                    // The new date is set on the in-memory purchase before the save call, which
                    // receives the whole object. The date stays set on the object even if the save
                    // reports failure.
                    _SelectedPurchaseLineItem.ProjectEstShipDate = _NewEstShipDateStr;

                    // Only a successful save reloads the report lines from the database and
                    // re-applies the search filters.
                    bool success = GALMELIN_Operations.AcceptFinalFreightForPurchase(_MainWindow, _SelectedPurchaseLineItem);

                    if(success)
                    {
                        //Refreshes/refilters list based on field paramaters. 
                        UpdateReportLinesFromDatabase();
                        ProjectSearch();
                    }
                }
            }
        }
        /// <summary>
        /// Rejecting a freight estimate writes no data in this handler. It only opens an e-mail
        /// composer addressed to the NS SHP2Name and SHP2Email pair, with the purchase contact on
        /// CC.
        /// </summary>
        private void RejectFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesExt)
            {
                Button btn = sender as Button;
                PurchasesExt _SelectedPurchaseLineItem = (btn.Tag as PurchasesExt);

                string _FreightApproveMsg = $"Reject the Freight Estimate of {ConvertToCurrencyText(_SelectedPurchaseLineItem.FreightFinal)}?";
                MessageBoxResult _Result = MessageBox.Show(_FreightApproveMsg, "Reject Freight Estimate", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (_Result == MessageBoxResult.Yes)
                {
                    EmailData freightRejectionEmail = new EmailData()
                    {
                        ToList = new List<(string, string)>()
                        {
                            (_MainWindow.NS.SHP2Name, _MainWindow.NS.SHP2Email),
                        },
                        CCList = new List<(string, string)>()
                        {
                            (_SelectedPurchaseLineItem.ContactName, _SelectedPurchaseLineItem.ContactEmail),
                        },
                        Subject = "Freight Quote Rejected",
                    };

                    EmailComposer email = new EmailComposer(_MainWindow, _SelectedPurchaseLineItem, 
                        freightRejectionEmail, false, string.Empty, false, string.Empty, 
                        string.Empty);

                    email.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Deletes a purchase, after confirmation, from the table family chosen in TableCb. It then
        /// removes the purchase from the report line list and refreshes the report.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                // TableCb's selection picks the table family: index 0 uses the base tables, index
                // 1 the .Saved tables and index 2 the .Cancelled tables. Index 2 counts only when
                // the combo box has exactly three entries. When none of these match, no delete
                // call is made, but the row is still removed from the list.
                bool _Magento = TableCb.SelectedIndex == 0;
                bool _Saved = TableCb.SelectedIndex == 1;
                bool _Cancelled = TableCb.Items.Count == 3 && TableCb.SelectedIndex == 2;

                Button btn = sender as Button;

                if (btn.Tag is PurchasesExt)
                {
                    PurchasesExt _Purchases = (btn.Tag as PurchasesExt);

                    string _DeleteBoxText = $"Are you sure you want to delete the purchase {_Purchases.ProjectName} ({_Purchases.PurchaseID})?";

                    MessageBoxResult _Result = MessageBox.Show(_DeleteBoxText, "Delete Purchase", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (_Result == MessageBoxResult.Yes)
                    {
                        // All related tables for the trimmed purchase ID are passed in one call.
                        // The saved and cancelled families pass an empty string in the eighth
                        // table position, where the base family names the backorder table.
                        if (_Magento)
                            GALMELIN_Operations.DeleteRecordsforProductID(_Purchases.PurchaseID.Trim(), "Purchases", "PurchasesDetail", "PurchasesInstall", "PurchasesInstaller", "PurchasesDelivery", 
                                "PurchasesParts", "PurchasesPartsDetail", "Purchases.Backorder", "PurchasesAttachedFiles", "PurchasesCustomer");
                        else if (_Saved)
                            GALMELIN_Operations.DeleteRecordsforProductID(_Purchases.PurchaseID.Trim(), "Purchases.Saved", "PurchasesDetail.Saved", "PurchasesInstall.Saved", "PurchasesInstaller.Saved", 
                                "PurchasesDelivery.Saved", "PurchasesParts.Saved", "PurchasesPartsDetail.Saved", string.Empty, "PurchasesAttachedFiles.Saved", "PurchasesCustomer.Saved");
                        else if (_Cancelled)
                            GALMELIN_Operations.DeleteRecordsforProductID(_Purchases.PurchaseID.Trim(), "Purchases.Cancelled", "PurchasesDetail.Cancelled", "PurchasesInstall.Cancelled", "PurchasesInstaller.Cancelled", 
                                "PurchasesDelivery.Cancelled", "PurchasesParts.Cancelled", "PurchasesPartsDetail.Cancelled", string.Empty, "PurchasesAttachedFiles.Cancelled", "PurchasesCustomer.Cancelled");

                        // Removes the row object from the in-memory list regardless of what the
                        // delete call did.
                        _ReportLinetems.Remove(_Purchases);
                    }
                }
            }

            // ProjectSearch runs after every click on this button, including when the user answers
            // No. Any exception it throws is written to the console instead of reaching the
            // caller.
            try
            {
                ProjectSearch();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
