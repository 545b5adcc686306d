/*
 * Event handlers and helpers for the part request window. The distributor combo box filters a
 * paged list of saved requests, and a click on a row loads that request into the form. The form
 * holds part lines built from text boxes tagged with column names, an attachment list, and site,
 * ship and freight fields, some of which are mirrored on the administration tab. Shared fields
 * carry state between handlers: _LoadedPartRequest decides whether Submit creates or updates,
 * _FilesChanged decides whether stored files are replaced, and _TotalAttachmentSize tracks the
 * attachment list. Submit runs in a fixed order: validate, build the record, create or update it,
 * notify the contact, clear the form, then reload the companies and page 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SQLTables;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using PurchaseManager.UI.Editors;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for PartsQuoteRequest.xaml
    /// </summary>
    public partial class PartsQuoteRequest : Window
    {
        /// <summary>
        /// Set when a file is added to or removed from the attachment list, so that an update
        /// replaces the stored attachments only then.
        /// </summary>
        bool _FilesChanged = false;

        #region Window

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The attachment list is static: it is emptied here so the next window starts without
            // this window's files.
            AttachedFiles.Clear();
            // The running size is reset along with the list, because CreateAttachmentLineItem only
            // adds to it and DeleteAttachmentBtn_Click only subtracts from it.
            _TotalAttachmentSize = 0;
        }

        private void TeamViewerCmd_Click(object sender, RoutedEventArgs e)
        {
            // The path is built by plain concatenation, so BinariesPath has to end with a
            // directory separator for the file to be found.
            string FileName = PDU.Instance.BinariesPath + "Quavivan_TV_QS.exe";
            // When the file is missing nothing happens and no message is shown.
            if (File.Exists(FileName)) Utilities.Utilities.Run(FileName, false, false, "");
        }

        private void PartReqTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo boxes inside the tabs raise SelectionChanged too; only a change of tab is
            // handled here.
            if (e.OriginalSource != PartReqTabControl)
                return;

            // Only these two tabs show the parts total, so it is recalculated as they open; the
            // part lines may have changed on another tab since the last sum.
            if (PartReqTabControl.SelectedItem == FreightQuoteTab || PartReqTabControl.SelectedItem == AdministrationTab)
                UpdatePartsTotal();
        }

        #endregion

        #region Distributors and companies

        /// <summary>
        /// Fills cbDistributors with "All" at index 0, followed by the active companies that have
        /// part requests in the current table, sorted by name.
        /// </summary>
        public void PopulateCbDistributors(bool loadFromDatabase, DistributorCompanyExt distributor, bool PositionOverride)
        {
            // A null result is retried after ThreadDelay with no limit, so this method does not
            // return until the lookup gives a list. The list holds the companies that have
            // requests in the table named by PQTableName.
            List<string> companiesList = GALMELIN_Operations.GetPartReqCompanies(PQTableName);
            while (companiesList == null)
            {
                Utilities.Utilities.ThreadDelay();
                companiesList = GALMELIN_Operations.GetPartReqCompanies(PQTableName);
            }

            // When loadFromDatabase is false, the contacts and companies already held by the main
            // window are reused as they stand.
            if (loadFromDatabase)
            {
                // The contacts dictionary is keyed by company name, as
                // CompanyNameCb_SelectionChanged looks it up by the selected name. It is retried
                // until it is not null, like the list above.
                _MainWindow.DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                while (_MainWindow.DistributorContacts == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _MainWindow.DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                }

                // The companies dictionary is also keyed by company name;
                // CbDistributors_SelectionChanged and CompanyNameCb_SelectionChanged index it by
                // the text of the selected item.
                _MainWindow.DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
                while (_MainWindow.DistributorCompanies == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _MainWindow.DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
                }
            }

            // Clearing first keeps repeated calls from stacking duplicates. Clearing also drops
            // the selection to -1, which CbDistributors_SelectionChanged ignores; the
            // SelectedIndex set at the end of this method is what triggers a search.
            cbDistributors.Items.Clear();
            cbDistributors.Items.Add("All");

            // idx stays 0 ("All") when no listed company matches the given distributor; i starts
            // at 1 because index 0 holds "All".
            int idx = 0;
            int i = 1;
            foreach (DistributorCompanyExt distCompany in _MainWindow.DistributorCompanies.Values.OrderBy(rep => rep.Company_Name))
            {
                // Active is compared as the string "1". An active company with no requests in this
                // table is left out. Example: companies A, B and C in name order, with B inactive
                // and the given distributor C, fill indexes 1 for A and 2 for C, and idx ends as
                // 2.
                if (distCompany.Active == "1" && companiesList.Contains(distCompany.Company_Name))
                {
                    cbDistributors.Items.Add(distCompany.Company_Name);

                    // The match is made on the abbreviation, compared in upper case, not on the
                    // name. A distributor with an empty Company_Name never matches. If several
                    // listed companies share an abbreviation, the last one wins.
                    if (distributor != null && distributor.Company_Name != string.Empty && distCompany.Company_Name_Abbrev.ToUpper() == distributor.Company_Name_Abbrev.ToUpper())
                        idx = i;

                    ++i;
                }
            }

            // PositionOverride forces the selection to "All".
            cbDistributors.SelectedIndex = PositionOverride ? 0 : idx;
        }

        private void CbDistributors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is -1 while the combo box is being cleared and refilled in
            // PopulateCbDistributors, and then nothing is searched.
            if (cbDistributors.SelectedIndex == -1)
                return;

            // A picked company becomes the distributor the list is filtered by; "All" returns to
            // the user's own company, which the list then ignores.
            string companyName = cbDistributors.SelectedItem.ToString();
            // A name missing from the companies dictionary falls back to the user's own company,
            // the same as "All".
            if (cbDistributors.SelectedIndex > 0 && _MainWindow.DistributorCompanies.ContainsKey(companyName))
                _Distributor = _MainWindow.DistributorCompanies[companyName];
            else
                _Distributor = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);

            // The search restarts at page 1 because the new filter may have fewer pages than the
            // page that was being shown.
            RequestSearch(1);
        }

        private void RefreshCompaniesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the distributor companies and contacts from the database.
            PopulateCbDistributors(true, _Distributor, false);
        }

        /// <summary>
        /// Picking a company fills its abbreviation, account number and state, and lists its
        /// contacts (Tag: the contact) in cbDistributorContact. SystemTypeCb raises this handler
        /// too; only the company combo box changes the company fields.
        /// </summary>
        private void CompanyNameCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SystemTypeCb shares this handler. Returning early here keeps a change of system type
            // from resetting the company fields and the contact list.
            if (sender != CompanyNameCb || CompanyNameCb.SelectedIndex == -1)
                return;

            string companyName = CompanyNameCb.SelectedItem.ToString();
            // The name is kept for SendNotification, which passes it to the email composer.
            _SelectedCompany = companyName;

            // A name missing from the dictionary leaves the abbreviation, account number and state
            // as they were.
            if (_MainWindow.DistributorCompanies.ContainsKey(companyName))
            {
                DistributorCompanyExt company = _MainWindow.DistributorCompanies[companyName];
                CompanyAbbrevTb.Text = company.Company_Name_Abbrev;
                AccountNumTb.Text = company.AccountNum;
                StateTerritoryTb.Text = company.Company_State;
            }

            // The contact list is emptied even when the new company has no contacts, so the
            // previous company's contacts cannot stay selectable. Clearing it also drops the
            // selected contact.
            cbDistributorContact.Items.Clear();
            if (_MainWindow.DistributorContacts.ContainsKey(companyName))
            {
                foreach (DistributorContactExt dc in _MainWindow.DistributorContacts[companyName])
                    cbDistributorContact.Items.Add(new ComboBoxItem { Content = string.Format("{0} {1}", dc.Contact_First_Name, dc.Contact_Last_Name).Trim(), Tag = dc });
            }
        }

        /// <summary>
        /// The picked contact's details are shown in the distributor information tab.
        /// </summary>
        private void CbDistributorContact_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // dc is null when the selection was cleared, for example by a company change. The
            // contact text boxes then keep their previous text.
            DistributorContactExt dc = GetSelectedContact();
            if (dc != null)
            {
                FirstNameTb.Text = dc.Contact_First_Name;
                LastNameTb.Text = dc.Contact_Last_Name;
                PhoneTb.Text = dc.Contact_Phone;
                FaxTb.Text = dc.Contact_Fax;
                CellTb.Text = dc.Contact_Cell;
                EmailTb.Text = dc.Contact_Email;
            }
        }

        private DistributorContactExt GetSelectedContact()
        {
            // The contact lives in the Tag that CompanyNameCb_SelectionChanged set. Null is
            // returned when nothing is selected or the item is not a ComboBoxItem.
            if (cbDistributorContact.SelectedItem is ComboBoxItem)
                return (cbDistributorContact.SelectedItem as ComboBoxItem).Tag as DistributorContactExt;
            return null;
        }

        private void DistributorDataBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no company picked in the form, the viewer opens for the distributor the list is
            // filtered by.
            string companyName = CompanyNameCb.SelectedIndex != -1 ? CompanyNameCb.SelectedItem.ToString() : _Distributor.Company_Name;
            DistributorDataViewer ddv = new DistributorDataViewer(_MainWindow, companyName);
            ddv.ShowDialog();
        }

        #endregion

        #region Search, paging and the list of requests

        /// <summary>
        /// The page number is stored before loading, so the paging buttons and GetTotalPages
        /// compare against the page being shown.
        /// </summary>
        private void RequestSearch(int pageNumber)
        {
            _PageNumber = pageNumber;
            PopulatePartRequestDatabase(pageNumber, !_ShowQuavivan);
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            RequestSearch(1);
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            RequestSearch(1);
        }

        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LinesCb.SelectedItem is ComboBoxItem)
            {
                int number;
                // Content that is not a number, or is zero or negative, is ignored and the page
                // size stays as it was. A valid size goes back to page 1, because the old page may
                // lie past the new last page.
                if (Int32.TryParse((LinesCb.SelectedItem as ComboBoxItem).Content.ToString(), out number) && number > 0)
                {
                    _PageSize = number;
                    RequestSearch(1);
                }
            }
        }

        private int GetTotalPages()
        {
            // The page count rounds up, and zero records still give one page. Example: 45 records
            // at 20 per page gives 45 / 20 = 2.25, which rounds up to 3 pages; 0 records gives 0,
            // raised to 1. It uses _RecordCount as it was last set.
            return Math.Max(1, Convert.ToInt32(Math.Ceiling(Convert.ToDouble(_RecordCount) / Convert.ToDouble(_PageSize))));
        }

        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each paging button checks the target first, so it does not reload the page already
            // shown.
            if (_PageNumber != 1)
                RequestSearch(1);
        }

        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber - 1 >= 1)
                RequestSearch(_PageNumber - 1);
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Next on the last page does nothing. Example: on page 3 of 3, page 4 is greater than
            // 3.
            if (_PageNumber + 1 <= GetTotalPages())
                RequestSearch(_PageNumber + 1);
        }

        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_PageNumber != GetTotalPages())
                RequestSearch(GetTotalPages());
        }

        private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // A calendar that is Hidden, neither Collapsed nor Visible, is left unchanged.
            if (SearchFromCalendar.Visibility == Visibility.Collapsed)
                SearchFromCalendar.Visibility = Visibility.Visible;
            else if (SearchFromCalendar.Visibility == Visibility.Visible)
                SearchFromCalendar.Visibility = Visibility.Collapsed;
        }

        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each request row is highlighted while the pointer is over it, and the highlight is
            // cleared again on leave.
            if (sender is StackPanel)
                (sender as StackPanel).Background = Brushes.SkyBlue;
        }

        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
                (sender as StackPanel).Background = Brushes.Transparent;
        }

        /// <summary>
        /// A click on a line loads its request into the form.
        /// </summary>
        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The row panel's Tag carries the record that the list was built from, so the click
            // needs no lookup.
            if (sender is StackPanel && (sender as StackPanel).Tag is PartRequestRecordExt)
                LoadPartRequest((sender as StackPanel).Tag as PartRequestRecordExt);
        }

        /// <summary>
        /// Moves an archived request back to the live table.
        /// </summary>
        private void RestorePRBtn_Click(object sender, RoutedEventArgs e)
        {
            // A restore is only possible while the table shown has "Archive" in its name; in the
            // live table the button does nothing.
            if (sender is Button && (sender as Button).Tag is PartRequestRecordExt && PQTableName.Contains("Archive"))
            {
                PartRequestRecordExt PartRequest = (sender as Button).Tag as PartRequestRecordExt;

                MessageBoxResult answer = MessageBox.Show($"Restore the Part Request {PartRequest.PRNumber}?", "Restore Part Request", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    // The record is written to the live table before it is deleted from the
                    // archive. With these steps the other way round, a restore that stopped
                    // halfway would lose the request.
                    GALMELIN_Operations.CreatePartRequestRecord(PartRequest.PRNumber, "PartRequests.PQ", string.Empty, PartRequest);
                    GALMELIN_Operations.DeletePartsRequest(PQTableName, false, string.Empty, PartRequest);

                    // Moving a request can change which companies still have requests in the
                    // current table, so the company list is rebuilt with "All" selected before
                    // page 1 is reloaded.
                    PopulateCbDistributors(false, _Distributor, true);
                    RequestSearch(1);
                }
            }
        }

        /// <summary>
        /// Deletes a request with all its data (developer only).
        /// </summary>
        private void DeletePRBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is PartRequestRecordExt)
            {
                PartRequestRecordExt PartRequest = (sender as Button).Tag as PartRequestRecordExt;

                MessageBoxResult answer = MessageBox.Show($"Delete the Part Request {PartRequest.PRNumber} and all of its data?", "Delete Part Request", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    // The list row is loaded without its ship data, which holds the FQ # to delete.
                    PartRequest.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", PartRequest.PRNumber);
                    // The ship data is retried without a limit, so the delete waits until it is
                    // read.
                    while (PartRequest.ShippingDataExt == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        PartRequest.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", PartRequest.PRNumber);
                    }

                    GALMELIN_Operations.DeletePartsRequest(PQTableName, true, PartRequest.ShippingDataExt.FQNumber, PartRequest);

                    // If the deleted request is the one in the form, the form is cleared;
                    // otherwise Submit would try to update a record that no longer exists.
                    if (_LoadedPartRequest != null && _LoadedPartRequest.PRNumber == PartRequest.PRNumber)
                        ClearPartRequest();

                    PopulateCbDistributors(false, _Distributor, true);
                    RequestSearch(1);
                }
            }
        }

        #endregion

        #region Line controls

        /// <summary>
        /// Width, margin and alignment are copied from the column's header button, so each cell
        /// lines up under its header. A cell with the ltgray background in any column but Qty gets
        /// a wider left padding of 10 instead of 3. The tag text is what GetLineTextBox matches on.
        /// </summary>
        private TextBox CreateTextBoxInStackPanel(string text, string tagText, Button button, StackPanel destinationStack, Brush foreground, Brush background, bool isreadonly, bool hitTestVisible, Visibility visibility = Visibility.Visible)
        {
            var tb = new TextBox
            {
                Text = text,
                Padding = button.Content.ToString() != "Qty" && background == ltgray ? new Thickness(10, 0, 0, 0) : new Thickness(3, 0, 0, 0),
                Width = button.Width,
                Height = 23,
                FontSize = 11,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                IsHitTestVisible = hitTestVisible,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Foreground = foreground ?? Brushes.Black,
                Background = background ?? Brushes.Transparent,
                Visibility = visibility,
                IsTabStop = false,
                Tag = tagText
            };

            destinationStack.Children.Add(tb);

            return tb;
        }

        /// <summary>
        /// Built the same way as the text box cells, but it has no tag and no foreground, and each
        /// string becomes a ComboBoxItem. GetLineText finds a colour combo box by its type only.
        /// </summary>
        private ComboBox CreateComboBoxInStackPanel(List<string> cbItems, Button button, StackPanel destinationStack, Brush background, bool isreadonly, bool hitTestVisible, Visibility visibility = Visibility.Visible)
        {
            var cb = new ComboBox
            {
                Width = button.Width,
                Height = 23,
                FontSize = 11,
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily(_LineItemFont),
                IsHitTestVisible = hitTestVisible,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = background ?? Brushes.Transparent,
                Visibility = visibility
            };

            foreach (var cbitem in cbItems)
                cb.Items.Add(new ComboBoxItem() { Content = cbitem });

            destinationStack.Children.Add(cb);

            return cb;
        }

        /// <summary>
        /// The text box of a part line's column, found by the column name it is tagged with
        /// ("Qty|3"); null when the line has none.
        /// </summary>
        private static TextBox GetLineTextBox(StackPanel line, string column)
        {
            foreach (var ctrl in line.Children)
            {
                // Only the part before the first '|' is compared, and a tag with no '|' is
                // compared whole. Example: a tag of "Qty|3" matches "Qty". The first matching box
                // wins.
                if (ctrl is TextBox && (ctrl as TextBox).Tag != null && (ctrl as TextBox).Tag.ToString().Split('|')[0] == column)
                    return ctrl as TextBox;
            }
            return null;
        }

        /// <summary>
        /// The text of a part line's column; the colour column may be a combo box, whose selection
        /// is read.
        /// </summary>
        private static string GetLineText(StackPanel line, string column)
        {
            // A text box is preferred. The combo box fallback applies to "Color" only, so any
            // other column without a text box reads as empty.
            TextBox tb = GetLineTextBox(line, column);
            if (tb != null)
                return tb.Text.Trim();

            foreach (var ctrl in line.Children)
            {
                // A colour combo box with nothing selected gives an empty colour.
                if (column == "Color" && ctrl is ComboBox)
                    return (ctrl as ComboBox).SelectedItem is ComboBoxItem ? ((ctrl as ComboBox).SelectedItem as ComboBoxItem).Content.ToString().Trim() : string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// The part lines as the request stores them. A part line keeps its own number as ParentPN
        /// and its line tag as ParentID; a sub-part line names its part (ParentPN) and that part's
        /// line tag (ParentID).
        /// </summary>
        private List<PurchasesPartsExt> GetPartsFromLines()
        {
            List<PurchasesPartsExt> parts = new List<PurchasesPartsExt>();

            foreach (var child in PartsListDetailStack.Children)
            {
                // Children that are not panels, or panels with no controls, are not part lines.
                if (!(child is StackPanel) || (child as StackPanel).Children.Count == 0)
                    continue;

                StackPanel line = child as StackPanel;
                string pn = GetLineText(line, "PartNumber");
                // Lines without a part number are dropped, so they are neither saved, totalled nor
                // counted by ValidatePartRequest.
                if (pn == string.Empty)
                    continue;

                PurchasesPartsExt ppe = new PurchasesPartsExt()
                {
                    PartNumber = pn,
                    Description = GetLineText(line, "Description"),
                    Color = GetLineText(line, "Color"),
                    Qty = GetLineText(line, "Qty")
                };

                // A sub-part line's Tag is a list holding its part line's panel at index 0 and the
                // parent part at index 1. Sub-part lines carry no price, discount or total, so
                // they add nothing to UpdatePartsTotal.
                if (line.Tag is List<object>)
                {
                    List<object> objs = line.Tag as List<object>;
                    StackPanel mainPart = objs[0] as StackPanel;
                    PartsTableExt parentPart = objs[1] as PartsTableExt;
                    ppe.ParentPN = parentPart != null ? parentPart.PartNumber : string.Empty;
                    ppe.ParentID = mainPart != null && mainPart.Tag != null ? mainPart.Tag.ToString() : string.Empty;
                }
                else
                {
                    // LoadPartRequest relies on a part line having its own number as ParentPN to
                    // tell part lines from sub-part lines.
                    ppe.ParentPN = pn;
                    ppe.ParentID = line.Tag != null ? line.Tag.ToString() : string.Empty;
                    ppe.MSRP = GetLineText(line, "Price");
                    ppe.Discount = GetLineText(line, "Discount");
                    ppe.TotalCost = GetLineText(line, "AdjPrice");
                }

                // Manufacturer and surcharge come only from the parts dictionary; a part number
                // that is not in it leaves them unset.
                if (_PurchasePartsDictionary.ContainsKey(pn))
                {
                    ppe.Manufacturer = _PurchasePartsDictionary[pn].Manufacturer;
                    ppe.Surcharge = _PurchasePartsDictionary[pn].Surcharge;
                }

                parts.Add(ppe);
            }

            return parts;
        }

        /// <summary>
        /// Sums the adjusted prices of the part lines into PartsTotalTb and PartsTotal2Tb.
        /// </summary>
        private double UpdatePartsTotal()
        {
            double total = 0;
            foreach (PurchasesPartsExt ppe in GetPartsFromLines())
            {
                // A total that does not parse adds 0. Example: adjusted prices "120.50" and "abc"
                // give 120.50. The parse uses the current culture.
                double.TryParse(ppe.TotalCost, out double adj);
                total += adj;
            }

            PartsTotalTb.Text = total.FormatCurrency();
            PartsTotal2Tb.Text = PartsTotalTb.Text;
            // The sum is returned too, so CalcFreightBtn_Click can quote freight on it.
            return total;
        }

        private void CheckPartNumbersBtn_Click(object sender, RoutedEventArgs e)
        {
            // Part numbers that are not in the parts table are marked red and listed. For Quavivan
            // users the price and discount of known parts are set to the table's current values.
            List<string> badPartNumbers = new List<string>();

            foreach (var child in PartsListDetailStack.Children)
            {
                // The first child of a line is taken as its part number box; lines that start with
                // anything else are skipped.
                if (!(child is StackPanel) || (child as StackPanel).Children.Count == 0 || !((child as StackPanel).Children[0] is TextBox))
                    continue;

                StackPanel line = child as StackPanel;
                TextBox pnTb = line.Children[0] as TextBox;
                string pn = pnTb.Text.Trim();
                if (pn == string.Empty)
                    continue;

                if (_PurchasePartsDictionary.ContainsKey(pn))
                {
                    // Setting black clears a red mark left by an earlier check after the number
                    // was corrected.
                    pnTb.Foreground = Brushes.Black;

                    TextBox priceTb = GetLineTextBox(line, "Price");
                    TextBox discountTb = GetLineTextBox(line, "Discount");
                    // Prices are refreshed only for users of the Quavivan class, only on part
                    // lines (sub-part lines carry a tag list), and only when the line has both
                    // boxes.
                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN" && !(line.Tag is List<object>) && priceTb != null && discountTb != null)
                    {
                        priceTb.Text = _PurchasePartsDictionary[pn].Price.ToString();
                        discountTb.Text = _PurchasePartsDictionary[pn].Discount.ToString();
                    }
                }
                else
                {
                    pnTb.Foreground = Brushes.Red;
                    badPartNumbers.Add(pn);
                }
            }

            if (badPartNumbers.Count > 0)
                MessageBox.Show($"These part numbers were not found:\n\n{string.Join("\n", badPartNumbers)}", "Check Part Numbers", MessageBoxButton.OK, MessageBoxImage.Warning);
            else
                MessageBox.Show("All part numbers were found.", "Check Part Numbers", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ManagePartsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Any value above 0 opens the manager; exactly 1 gives manager access.
            if (_MainWindow.UserPermissions.ManagePurchaseParts > 0)
            {
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(15);

                // The window is built at ContextIdle priority, below rendering, so the wait border
                // can be drawn before the ManageParts window is created.
                Dispatcher.Invoke(() =>
                {
                    bool ManagerAccess = _MainWindow.UserPermissions.ManagePurchaseParts == 1;

                    ManageParts mp = new ManageParts(_MainWindow, ManagerAccess, true);
                    // The border is hidden before ShowDialog, because ShowDialog does not return
                    // until the parts window closes.
                    WaitBorder.Visibility = Visibility.Collapsed;
                    mp.ShowDialog();

                }, DispatcherPriority.ContextIdle);
            }
        }

        #endregion

        #region Attachments

        /// <summary>
        /// Adds one row to the attachment list and the file's size to the running total.
        /// </summary>
        private void CreateAttachmentLineItem(FileAttachmentInfoExt fi)
        {
            // The path is the key of the attachment list. An entry without FullPath is keyed by
            // its directory and file name. A path that is already listed is ignored without a
            // message.
            string path = fi.FullPath != string.Empty ? fi.FullPath : $"{fi.DirectoryName}\\{fi.Filename}";
            if (AttachedFiles.ContainsKey(path))
                return;

            AttachedFiles.Add(path, fi);
            // Adding a file marks the list as changed; LoadPartRequest resets the flag after it
            // lists a request's saved files.
            _FilesChanged = true;

            // A file that does not exist adds 0 bytes and shows a size of 0.
            double length = File.Exists(path) ? new FileInfo(path).Length : 0;
            _TotalAttachmentSize += length;

            // The item's Tag keeps the path, which DeleteAttachmentBtn_Click uses as the key to
            // remove.
            ListViewItem listViewItem = new ListViewItem { Tag = path };

            StackPanel fileNameSp = new StackPanel() { Orientation = Orientation.Horizontal, Height = 24 };
            fileNameSp.Children.Add(new TextBox() { Text = fi.Filename, Width = 250, FontSize = 11, BorderThickness = new Thickness(0), Background = Brushes.Transparent, IsHitTestVisible = false });
            fileNameSp.Children.Add(new TextBox() { Text = $"({Utilities.Utilities.GetFileSizeTextFromLength(length)})", Width = 75, FontSize = 11, BorderThickness = new Thickness(0), Background = Brushes.Transparent, IsHitTestVisible = false });

            // The button's Tag holds the list item, so the delete handler can remove both the row
            // and the dictionary entry.
            Button deleteBtn = new Button()
            {
                Content = "\xE106",
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Width = 20,
                Height = 22,
                Tag = listViewItem
            };
            deleteBtn.Click += DeleteAttachmentBtn_Click;
            fileNameSp.Children.Add(deleteBtn);

            listViewItem.Content = fileNameSp;
            AttachmentListView.Items.Add(listViewItem);
            TotalAttachmentSizeTb.Text = Utilities.Utilities.GetFileSizeTextFromLength(_TotalAttachmentSize);
        }

        private void DeleteAttachmentBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is ListViewItem)
            {
                ListViewItem item = (sender as Button).Tag as ListViewItem;
                string path = item.Tag.ToString();

                // The length is subtracted only when the file exists, which matches the 0 added
                // for a missing file.
                if (File.Exists(path)) _TotalAttachmentSize -= new FileInfo(path).Length;
                AttachedFiles.Remove(path);
                AttachmentListView.Items.Remove(item);
                _FilesChanged = true;
                TotalAttachmentSizeTb.Text = Utilities.Utilities.GetFileSizeTextFromLength(_TotalAttachmentSize);
            }
        }

        private void ClearAllFilesBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult answer = MessageBox.Show("Remove all file attachments?", "Clear Attachments", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer == MessageBoxResult.Yes)
            {
                ClearAttachments();
                // ClearAttachments leaves the flag alone, because ClearPartRequest also uses it
                // and resets the flag itself; a clear by the user does count as a change.
                _FilesChanged = true;
            }
        }

        private void ClearAttachments()
        {
            // The dictionary, the running size and the rows are emptied together, so the total
            // shown stays in step with the list.
            AttachedFiles.Clear();
            _TotalAttachmentSize = 0;
            AttachmentListView.Items.Clear();
            TotalAttachmentSizeTb.Text = Utilities.Utilities.GetFileSizeTextFromLength(_TotalAttachmentSize);
        }

        #endregion

        #region General information, site and freight fields

        private void Q1Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // "Yes" (an existing playground) asks for the year ordered and the system type.
            Q1Stack.Visibility = GetComboBoxText(Q1Cb) == "Yes" ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Q2Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // "Other" asks for the reason in OtherReasonTb.
            OtherDescStack.Visibility = GetComboBoxText(Q2Cb) == "Other" ? Visibility.Visible : Visibility.Collapsed;
        }

        private static string GetComboBoxText(ComboBox cb)
        {
            // The items may be ComboBoxItems or plain objects, so both are read. No selection
            // gives an empty string.
            if (cb.SelectedItem is ComboBoxItem)
                return (cb.SelectedItem as ComboBoxItem).Content.ToString().Trim();
            return cb.SelectedItem != null ? cb.SelectedItem.ToString().Trim() : string.Empty;
        }

        private static void SelectComboBoxText(ComboBox cb, string text)
        {
            // The selection is reset first, so text that matches no item leaves the combo box with
            // nothing selected.
            cb.SelectedIndex = -1;
            for (int i = 0; i < cb.Items.Count; i++)
            {
                string content = cb.Items[i] is ComboBoxItem ? (cb.Items[i] as ComboBoxItem).Content.ToString() : cb.Items[i].ToString();
                // The match ignores case and surrounding spaces, and the first match wins.
                // Example: "texas " selects an item "TEXAS".
                if (content.Trim().ToUpper() == text.Trim().ToUpper())
                {
                    cb.SelectedIndex = i;
                    break;
                }
            }
        }

        private void SameAsSiteLocationCb_Checked(object sender, RoutedEventArgs e)
        {
            // The values are copied once; later edits to the site fields do not follow.
            LocationNameTb.Text = SiteLocationNameTb.Text;
            AddressLine1Tb.Text = SiteAddressLine1Tb.Text;
            AddressLine2Tb.Text = SiteAddressLine2Tb.Text;
            CityTb.Text = SiteCityTb.Text;
            // The state is copied by index, which gives the same state only while both combo boxes
            // list the same items in the same order.
            StateCb.SelectedIndex = SiteStateCb.SelectedIndex;
            ZipTb.Text = SiteZipTb.Text;
            CountryTb.Text = SiteCountryTb.Text;
        }

        private void SameAsSiteLocationCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking empties every ship field, including any typed after the box was checked.
            LocationNameTb.Text = string.Empty;
            AddressLine1Tb.Text = string.Empty;
            AddressLine2Tb.Text = string.Empty;
            CityTb.Text = string.Empty;
            StateCb.SelectedIndex = -1;
            ZipTb.Text = string.Empty;
            CountryTb.Text = string.Empty;
        }

        // The administration tab repeats the request and freight quote fields; each pair is kept
        // the same both ways (setting an equal text raises no change).
        private void PartReqNumTb_TextChanged(object sender, TextChangedEventArgs e) { if (PartReqNum2Tb != null) PartReqNum2Tb.Text = PartReqNumTb.Text; }
        private void PartReqNum2Tb_TextChanged(object sender, TextChangedEventArgs e) { PartReqNumTb.Text = PartReqNum2Tb.Text; }
        private void PartQuoteNumTb_TextChanged(object sender, TextChangedEventArgs e) { if (PartQuoteNum2Tb != null) PartQuoteNum2Tb.Text = PartQuoteNumTb.Text; }
        private void PartQuoteNum2Tb_TextChanged(object sender, TextChangedEventArgs e) { PartQuoteNumTb.Text = PartQuoteNum2Tb.Text; }
        private void PRDateTb_TextChanged(object sender, TextChangedEventArgs e) { if (PRDate2Tb != null) PRDate2Tb.Text = PRDateTb.Text; }
        private void PRDate2Tb_TextChanged(object sender, TextChangedEventArgs e) { PRDateTb.Text = PRDate2Tb.Text; }
        private void PRNotesTb_TextChanged(object sender, TextChangedEventArgs e) { if (PRNotes2Tb != null) PRNotes2Tb.Text = PRNotesTb.Text; }
        private void PRNotes2Tb_TextChanged(object sender, TextChangedEventArgs e) { PRNotesTb.Text = PRNotes2Tb.Text; }
        private void FQNumTb_TextChanged(object sender, TextChangedEventArgs e) { if (FQNum2Tb != null) FQNum2Tb.Text = FQNumTb.Text; }
        private void FQNum2Tb_TextChanged(object sender, TextChangedEventArgs e) { FQNumTb.Text = FQNum2Tb.Text; }
        private void FQDateTb_TextChanged(object sender, TextChangedEventArgs e) { if (FQDate2Tb != null) FQDate2Tb.Text = FQDateTb.Text; }
        private void FQDate2Tb_TextChanged(object sender, TextChangedEventArgs e) { FQDateTb.Text = FQDate2Tb.Text; }
        private void FQNotesTb_TextChanged(object sender, TextChangedEventArgs e) { if (FQNotes2Tb != null) FQNotes2Tb.Text = FQNotesTb.Text; }
        private void FQNotes2Tb_TextChanged(object sender, TextChangedEventArgs e) { FQNotesTb.Text = FQNotes2Tb.Text; }

        /// <summary>
        /// An amount typed by the user also dates the freight quote (server date).
        /// </summary>
        private void FQAmountTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (FQAmount2Tb != null) FQAmount2Tb.Text = FQAmountTb.Text;
            // Focus tells typing apart from code that sets the text, such as LoadPartRequest or
            // CalcFreightBtn_Click, so loading a request does not re-date its quote. The date is
            // read from the SQL server.
            if (FQAmountTb.IsKeyboardFocusWithin) FQDateTb.Text = GALMELIN_Operations.GetSQLServerTime().ToShortDateString();
        }

        private void FQAmount2Tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            FQAmountTb.Text = FQAmount2Tb.Text;
            // The same dating rule applies to the administration tab's copy of the amount.
            if (FQAmount2Tb.IsKeyboardFocusWithin) FQDateTb.Text = GALMELIN_Operations.GetSQLServerTime().ToShortDateString();
        }

        /// <summary>
        /// The carriers are mirrored by index, so both combo boxes must list the same carriers in
        /// the same order.
        /// </summary>
        private void FQCarrierCb_SelectionChanged(object sender, SelectionChangedEventArgs e) { if (FQCarrier2Cb != null) FQCarrier2Cb.SelectedIndex = FQCarrierCb.SelectedIndex; }
        private void FQCarrier2Cb_SelectionChanged(object sender, SelectionChangedEventArgs e) { FQCarrierCb.SelectedIndex = FQCarrier2Cb.SelectedIndex; }

        private void FQCarrierCb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click clears the carrier only while the combo box is enabled, and only after
            // the user confirms.
            if (FQCarrierCb.IsEnabled)
            {
                MessageBoxResult answer = MessageBox.Show("Clear selection?", "Clear ComboBox", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                    FQCarrierCb.SelectedIndex = -1;
            }
        }

        private void EditCarriersBtn_Click(object sender, RoutedEventArgs e)
        {
            EditListTypeWindow elt = new EditListTypeWindow(_MainWindow, "CarrierType");
            elt.ShowDialog();

            // The carrier lists are reloaded so edits show up straight away; the selection is kept
            // by its text.
            string carrier = GetComboBoxText(FQCarrierCb);
            // Refilling the list loses the selection, which SelectComboBoxText then restores; a
            // carrier that was renamed or removed ends up unselected.
            PopulateFQCarrierCb();
            SelectComboBoxText(FQCarrierCb, carrier);
        }

        private void GenerateQuoteNumBtn_Click(object sender, RoutedEventArgs e)
        {
            // The PQ number is the PR number with a "PQ" prefix.
            MessageBoxResult answer = MessageBox.Show("Generate Parts Quote #?", "Parts Quote Number", MessageBoxButton.YesNo);
            // Nothing is generated when the PR number is empty, even after Yes. Example: PR
            // 1234567 gives "PQ1234567".
            if (answer == MessageBoxResult.Yes && PartReqNumTb.Text.Trim() != string.Empty)
                PartQuoteNumTb.Text = string.Format("PQ{0}", PartReqNumTb.Text.Trim());
        }

        private void ClearQuoteNumBtn_Click(object sender, RoutedEventArgs e)
        {
            PartQuoteNumTb.Text = string.Empty;
        }

        private void GenerateFQNumBtn_Click(object sender, RoutedEventArgs e)
        {
            // The FQ number is the PR number with an "FQ" prefix.
            MessageBoxResult answer = MessageBox.Show("Generate Freight Quote #?", "Freight Quote Number", MessageBoxButton.YesNo);
            // Follows the same rule as the PQ number: PR 1234567 gives "FQ1234567", and an empty
            // PR number gives nothing.
            if (answer == MessageBoxResult.Yes && PartReqNumTb.Text.Trim() != string.Empty)
                FQNumTb.Text = string.Format("FQ{0}", PartReqNumTb.Text.Trim());
        }

        private void ClearFQNumBtn_Click(object sender, RoutedEventArgs e)
        {
            FQNumTb.Text = string.Empty;
        }

        private void ClearDateBtn_Click(object sender, RoutedEventArgs e)
        {
            PRDateTb.Text = string.Empty;
        }

        private void ClearFQDateBtn_Click(object sender, RoutedEventArgs e)
        {
            FQDateTb.Text = string.Empty;
        }

        private void ClearFQBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each of these fields has a mirrored copy on the administration tab, which its
            // TextChanged or SelectionChanged handler clears as well.
            FQCarrierCb.SelectedIndex = -1;
            FQNumTb.Text = string.Empty;
            FQDateTb.Text = string.Empty;
            FQAmountTb.Text = string.Empty;
            FQNotesTb.Text = string.Empty;
        }

        /// <summary>
        /// Quotes the freight for the parts total (with the surcharge when it is on) by the freight
        /// table of the state / territory, as the freight quote window does.
        /// </summary>
        private void CalcFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            // UpdatePartsTotal also refreshes both total boxes.
            double orderAmount = UpdatePartsTotal();

            if (surcharge)
            {
                // A percentage that does not parse counts as 0, so no surcharge is added. Example:
                // a total of 1000 with a percentage of 5 becomes 1000 + 1000 × 0.05 = 1050.
                double.TryParse(_MainWindow.SurchargeInformation["SurchargePercentage"].Value, out double pcentValue);
                orderAmount += orderAmount * (pcentValue / 100);
            }

            string abbrev = CompanyAbbrevTb.Text.Trim();
            string acct = AccountNumTb.Text.Trim();
            string territory = StateTerritoryTb.Text.Trim();

            // A quote needs a non-zero amount, a state or territory, and an abbreviation or an
            // account number; otherwise the amount is emptied.
            if (orderAmount != 0 && territory != string.Empty && (abbrev != string.Empty || acct != string.Empty))
            {
                FreightQuote fqData = new FreightQuote(_MainWindow, orderAmount, 0, 0, 0, abbrev, acct, territory);

                // A result that contains "$" keeps only the number; any other result becomes
                // "Call". Example: "$1,234.50" becomes "1234.50". A "Call" amount parses as 0,
                // which a Ready submit rejects.
                FQAmountTb.Text = fqData.Result.Contains("$") ? fqData.Result.Replace("$", "").Replace(",", "").Trim() : "Call";
                // The amount box is set by code without focus, so its TextChanged handler does not
                // date the quote; the date is set here instead.
                FQDateTb.Text = GALMELIN_Operations.GetSQLServerTime().ToShortDateString();
            }
            else
                FQAmountTb.Text = string.Empty;
        }

        #endregion

        #region Calendars

        private void PRDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // The calendar's own handler is passed in, so ToggleCalendar can detach it while the
            // selection is reset.
            ToggleCalendar(PRCalendar, PRCalendar_SelectedDatesChanged);
        }

        private void FQDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleCalendar(FQCalendar, FQCalendar_SelectedDatesChanged);
        }

        /// <summary>
        /// Shows a collapsed calendar with its selection reset (the handler is detached meanwhile,
        /// since it reads SelectedDate.Value), or collapses a shown one.
        /// </summary>
        private static void ToggleCalendar(System.Windows.Controls.Calendar calendar, EventHandler<SelectionChangedEventArgs> handler)
        {
            if (calendar.Visibility == Visibility.Collapsed)
            {
                // The handler is detached before the date is set to null and attached again
                // straight after.
                calendar.SelectedDatesChanged -= handler;
                calendar.SelectedDate = null;
                calendar.SelectedDatesChanged += handler;
                calendar.Visibility = Visibility.Visible;
            }
            else if (calendar.Visibility == Visibility.Visible)
                calendar.Visibility = Visibility.Collapsed;
        }

        private static string GetCalendarDateText(System.Windows.Controls.Calendar cal)
        {
            // Month/day/year whatever the culture, as the search calendars write it.
            DateTime selected = cal.SelectedDate.Value;
            // The culture is compared by name in upper case. Any culture other than en-US gets the
            // order built by hand, so month 3, day 7 is written "3/7/" followed by the year.
            if (CultureInfo.CurrentCulture.ToString().ToUpper() == "EN-US")
                return selected.ToShortDateString();
            return string.Format("{0}/{1}/{2}", selected.Month, selected.Day, selected.Year);
        }

        private void PRCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection raises this event too; it is skipped, and the calendar collapses
            // only after a real pick.
            if (sender is System.Windows.Controls.Calendar && (sender as System.Windows.Controls.Calendar).SelectedDate != null)
            {
                PRDateTb.Text = GetCalendarDateText(sender as System.Windows.Controls.Calendar);
                (sender as System.Windows.Controls.Calendar).Visibility = Visibility.Collapsed;
            }
        }

        private void FQCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.Calendar && (sender as System.Windows.Controls.Calendar).SelectedDate != null)
            {
                FQDateTb.Text = GetCalendarDateText(sender as System.Windows.Controls.Calendar);
                (sender as System.Windows.Controls.Calendar).Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Load, clear and test

        /// <summary>
        /// Reads the parts, site and ship data and the files of a request (each retried until the
        /// server answers).
        /// </summary>
        private void GetPartRequestData(PartRequestRecordExt prr)
        {
            // Each of the four reads is retried after ThreadDelay without a limit, so loading a
            // request waits until all of them are read. The table names are fixed here, not taken
            // from PQTableName.
            prr.PurchasesPartsList = GALMELIN_Operations.GetPartRequestDetails("PartRequestDetails", prr.PRNumber);
            while (prr.PurchasesPartsList == null)
            {
                Utilities.Utilities.ThreadDelay();
                prr.PurchasesPartsList = GALMELIN_Operations.GetPartRequestDetails("PartRequestDetails", prr.PRNumber);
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

            prr.FileAttachmentsDictionary = GALMELIN_Operations.GetPartRequestAttachments("PartRequestFiles", prr.PRNumber);
            while (prr.FileAttachmentsDictionary == null)
            {
                Utilities.Utilities.ThreadDelay();
                prr.FileAttachmentsDictionary = GALMELIN_Operations.GetPartRequestAttachments("PartRequestFiles", prr.PRNumber);
            }
        }

        /// <summary>
        /// Fills the form with a saved request, which Submit then updates.
        /// </summary>
        private void LoadPartRequest(PartRequestRecordExt prr)
        {
            // Clearing first removes the previous lines, files and red marks. It also writes a new
            // PR number and date, which the loaded values then overwrite.
            ClearPartRequest();
            GetPartRequestData(prr);
            // Set after the clear, which nulls it. It makes Submit update this record, and it lets
            // CreatePartRequestRecordExt keep the record's ID and status.
            _LoadedPartRequest = prr;

            // Selecting the company raises CompanyNameCb_SelectionChanged, which fills the contact
            // list that the loop below searches. That handler also fills the abbreviation, account
            // number and state, which the next lines overwrite with the stored values.
            SelectComboBoxText(CompanyNameCb, prr.CompanyName);
            CompanyAbbrevTb.Text = prr.CompanyAbbrev;
            AccountNumTb.Text = prr.CompanyAccountNum;
            StateTerritoryTb.Text = prr.StateTerritory;
            // The contact is matched by ID; when none matches, no contact is selected.
            foreach (var item in cbDistributorContact.Items)
            {
                if (item is ComboBoxItem && (item as ComboBoxItem).Tag is DistributorContactExt && ((item as ComboBoxItem).Tag as DistributorContactExt).ID == prr.ContactID)
                {
                    cbDistributorContact.SelectedItem = item;
                    break;
                }
            }

            ProjectNameTb.Text = prr.ProjectName;
            SelectComboBoxText(Q1Cb, prr.ExistingPG ? "Yes" : "No");
            SelectComboBoxText(YearOrderedCb, prr.YearOrdered);
            SelectComboBoxText(SystemTypeCb, prr.SystemType);
            SelectComboBoxText(Q2Cb, prr.ReqReason);
            // A reason not in the list was saved from "Other", so it is shown as "Other" with the
            // saved text in OtherReasonTb.
            if (Q2Cb.SelectedIndex == -1 && prr.ReqReason != string.Empty)
            {
                SelectComboBoxText(Q2Cb, "Other");
                OtherReasonTb.Text = prr.ReqReason;
            }

            PartReqNumTb.Text = prr.PRNumber;
            PartQuoteNumTb.Text = prr.PQNumber;
            PRDateTb.Text = prr.Date;
            PRNotesTb.Text = prr.Notes;
            SalesResponsibleFirstNameTb.Text = prr.SalesResponsibleFirstName;
            SalesResponsibleLastNameTb.Text = prr.SalesResponsibleLastName;

            SiteLocationNameTb.Text = prr.SiteData.ShipName;
            SiteAddressLine1Tb.Text = prr.SiteData.ShipAddress1;
            SiteAddressLine2Tb.Text = prr.SiteData.ShipAddress2;
            SiteCityTb.Text = prr.SiteData.ShipCity;
            SelectComboBoxText(SiteStateCb, prr.SiteData.ShipState);
            SiteZipTb.Text = prr.SiteData.ShipPostalCode;
            SiteCountryTb.Text = prr.SiteData.ShipCountry;

            LocationNameTb.Text = prr.ShippingDataExt.ShipName;
            AddressLine1Tb.Text = prr.ShippingDataExt.ShipAddress1;
            AddressLine2Tb.Text = prr.ShippingDataExt.ShipAddress2;
            CityTb.Text = prr.ShippingDataExt.ShipCity;
            SelectComboBoxText(StateCb, prr.ShippingDataExt.ShipState);
            ZipTb.Text = prr.ShippingDataExt.ShipPostalCode;
            CountryTb.Text = prr.ShippingDataExt.ShipCountry;
            ContactNameTb.Text = prr.ShippingDataExt.ContactName;
            ContactPhoneTb.Text = prr.ShippingDataExt.ContactPhone;

            // A carrier that is no longer listed leaves the combo box empty.
            SelectComboBoxText(FQCarrierCb, prr.ShippingDataExt.FQCarrier);
            FQNumTb.Text = prr.ShippingDataExt.FQNumber;
            FQAmountTb.Text = prr.ShippingDataExt.FQAmount;
            FQDateTb.Text = prr.ShippingDataExt.FQDate;
            FQNotesTb.Text = prr.ShippingDataExt.FQNotes;

            // Part lines first, each followed by the sub-part lines stored under it.
            foreach (PurchasesPartsExt pp in prr.PurchasesPartsList)
            {
                // Lines with an empty ParentPN, or with ParentPN equal to the part number, are
                // part lines; all others are sub-part lines, which are added under their part
                // below.
                if (pp.ParentPN != string.Empty && pp.ParentPN != pp.PartNumber)
                    continue;

                // Values that do not parse become 0.
                double.TryParse(pp.Qty, out double qty);
                double.TryParse(pp.MSRP, out double price);
                double.TryParse(pp.Discount, out double discount);

                PartsTableExt part = new PartsTableExt()
                {
                    PartNumber = pp.PartNumber,
                    ParentPN = pp.PartNumber,
                    Description = pp.Description,
                    Color = pp.Color,
                    Qty = qty,
                    Price = price,
                    Discount = discount,
                    Material = _PurchasePartsDictionary.ContainsKey(pp.PartNumber) ? _PurchasePartsDictionary[pp.PartNumber].Material : string.Empty
                };

                // AddPart returns the new line's panel, which the sub-part lines need to hang
                // under it.
                StackPanel partLine = AddPart(part);

                foreach (PurchasesPartsExt sp in prr.PurchasesPartsList)
                {
                    // A sub-part must name this part and carry the same ParentID, so two lines of
                    // the same part number each get only their own sub-parts.
                    if (sp.ParentPN == pp.PartNumber && sp.PartNumber != sp.ParentPN && sp.ParentID == pp.ParentID)
                    {
                        // The quantity is read as a whole number, so text such as "1.5" gives 0.
                        int.TryParse(sp.Qty, out int subQty);
                        AddSubPart(new PurchasesPartsDetailExt()
                        {
                            PartNumber = sp.PartNumber,
                            Description = sp.Description,
                            Color = sp.Color,
                            Qty = subQty,
                            Material = _PurchasePartsDictionary.ContainsKey(sp.PartNumber) ? _PurchasePartsDictionary[sp.PartNumber].Material : string.Empty
                        }, part, partLine);
                    }
                }
            }
            UpdateListedPartsList();

            foreach (FileAttachmentInfoExt fi in prr.FileAttachmentsDictionary.Values)
                CreateAttachmentLineItem(fi);
            // Listing the saved files set the changed flag; resetting it stops an update from
            // rewriting files that were not touched.
            _FilesChanged = false;

            // The total is summed from the rebuilt lines and is not read from the stored record.
            UpdatePartsTotal();
            PartReqTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Empties the form for a new request with a new PR number and today's (server) date.
        /// </summary>
        private void ClearPartRequest()
        {
            // With no loaded request, the next Submit creates a new record.
            _LoadedPartRequest = null;

            foreach (TextBox tb in _PRTextBoxes)
                tb.Text = string.Empty;

            PartReqNumTb.Text = string.Empty;
            PartQuoteNumTb.Text = string.Empty;
            OtherReasonTb.Text = string.Empty;

            // The user's own company and contact fill the company fields again.
            _Distributor = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);
            CompanyNameCb.SelectedIndex = -1;
            SelectComboBoxText(CompanyNameCb, _Distributor.Company_Name);
            // The contact is matched against the user's own Contact_ID; it stays unselected when
            // the user is not among the company's contacts.
            foreach (var item in cbDistributorContact.Items)
            {
                if (item is ComboBoxItem && (item as ComboBoxItem).Tag is DistributorContactExt && ((item as ComboBoxItem).Tag as DistributorContactExt).ID == _MainWindow.UserInformation.Contact_ID)
                {
                    cbDistributorContact.SelectedItem = item;
                    break;
                }
            }

            Q1Cb.SelectedIndex = -1;
            Q2Cb.SelectedIndex = -1;
            YearOrderedCb.SelectedIndex = -1;
            SystemTypeCb.SelectedIndex = -1;
            SiteStateCb.SelectedIndex = -1;
            StateCb.SelectedIndex = -1;
            FQCarrierCb.SelectedIndex = -1;
            // Unchecking raises the Unchecked handler, if the box was checked, and that empties
            // the ship fields.
            SameAsSiteLocationCb.IsChecked = false;

            PartsListDetailStack.Children.Clear();
            _UpdatedPartsTable.Clear();
            _ListedPartsList.Clear();
            PartsTotalTb.Text = string.Empty;
            PartsTotal2Tb.Text = string.Empty;

            ClearAttachments();
            // Clearing the attachments is not a user change, so the flag is reset.
            _FilesChanged = false;

            ClearValidation();

            PRDateTb.Text = GALMELIN_Operations.GetSQLServerTime().ToShortDateString();
            // Each clear asks the server for the numbers already in use and draws a fresh one.
            PartReqNumTb.Text = GenerateUniquePRNumber();

            PartReqTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// A seven-digit PR number that no live or archived request has.
        /// </summary>
        private string GenerateUniquePRNumber()
        {
            // Both the live and the archive tables are searched, so a restored request cannot
            // collide with a new number. A null list is retried without a limit.
            List<string> prNumbersList = GALMELIN_Operations.GetPartReqPRNums("PartRequests.PQ", "PartRequests.PQ.Archive");
            while (prNumbersList == null)
            {
                Utilities.Utilities.ThreadDelay();
                prNumbersList = GALMELIN_Operations.GetPartReqPRNums("PartRequests.PQ", "PartRequests.PQ.Archive");
            }

            // Both bounds have seven digits, so every draw does too. A draw that is already taken
            // is redrawn until one is free, checked against the list read once above.
            int newPRNumber = Utilities.Utilities.GetRandomInteger(1000000, 9999999);
            while (prNumbersList.Contains(newPRNumber.ToString()))
                newPRNumber = Utilities.Utilities.GetRandomInteger(1000000, 9999999);

            return newPRNumber.ToString();
        }

        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult answer = MessageBox.Show("Are you sure you clear all fields and create a new Part Request?", "New Part Request", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer == MessageBoxResult.Yes)
                ClearPartRequest();
        }

        /// <summary>
        /// Fills the form with a test request that the export and the lists recognise by its
        /// project name.
        /// </summary>
        private void TestBtn_Click(object sender, RoutedEventArgs e)
        {
            // The project name carries the PR number, so each test request can be told apart.
            ProjectNameTb.Text = $"TEST - DO NOT PROCESS {PartReqNumTb.Text.Trim()}";
            SelectComboBoxText(Q1Cb, "No");
            SelectComboBoxText(Q2Cb, "Other");
            OtherReasonTb.Text = "Test";
            PRNotesTb.Text = "Sample Parts Request Notes.";
            SiteLocationNameTb.Text = "Quavivan Factory";
            SiteAddressLine1Tb.Text = "100 Example Street";
            SiteCityTb.Text = "Sampletown";
            SiteStateCb.SelectedIndex = 36;
            SiteZipTb.Text = "00000";
            SiteCountryTb.Text = "US";
            // Setting false and then true raises Checked even when the box was already checked, so
            // the site address is copied into the ship fields.
            SameAsSiteLocationCb.IsChecked = false;
            SameAsSiteLocationCb.IsChecked = true;
            ContactNameTb.Text = "Alex Sample";
            ContactPhoneTb.Text = "555-010-0100";
        }

        /// <summary>
        /// The view wires a right click on the test button to this; it does nothing.
        /// </summary>
        private void TestBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        #region Validate, submit, ready, PDF and notifications

        private void ClearValidation()
        {
            // Only the brushes are reset; a transparent brush hides the border whatever thickness
            // MarkIfMissing gave it.
            foreach (Border b in new List<Border>() { CompanyNameBorder, ContactBorder, StateTerritoryBorder, ProjectNameBorder, Q1Border, YearOrderedBorder, Q2Border,
                                                      SiteCityBorder, SiteStateBorder, SiteZipBorder, SiteCountryBorder, CityBorder, StateBorder, ZipBorder, CountryBorder, FQAmountBorder })
            {
                b.BorderBrush = Brushes.Transparent;
            }
            MessageBoxTb.Text = string.Empty;
        }

        /// <summary>
        /// The result is the opposite of missing, so callers can combine the checks with &amp;=.
        /// </summary>
        private static bool MarkIfMissing(Border border, bool missing)
        {
            if (missing)
            {
                border.BorderBrush = Brushes.Red;
                border.BorderThickness = new Thickness(1);
            }
            return !missing;
        }

        /// <summary>
        /// Checks the fields a request needs and marks the missing ones red. A ready quote needs a
        /// PQ number and a freight amount too.
        /// </summary>
        private bool ValidatePartRequest(bool ready)
        {
            // The marks are cleared first, so fields that have been filled since the last check
            // lose their red.
            ClearValidation();

            // &= evaluates every check without stopping at the first failure, so all missing
            // fields are marked red in one pass.
            bool valid = true;
            valid &= MarkIfMissing(CompanyNameBorder, CompanyNameCb.SelectedIndex == -1);
            valid &= MarkIfMissing(ContactBorder, cbDistributorContact.SelectedIndex == -1);
            valid &= MarkIfMissing(StateTerritoryBorder, StateTerritoryTb.Text.Trim() == string.Empty);
            valid &= MarkIfMissing(ProjectNameBorder, ProjectNameTb.Text.Trim() == string.Empty);
            valid &= MarkIfMissing(Q1Border, Q1Cb.SelectedIndex == -1);
            // The year ordered is needed only when the answer is "Yes".
            valid &= MarkIfMissing(YearOrderedBorder, GetComboBoxText(Q1Cb) == "Yes" && YearOrderedCb.SelectedIndex == -1);
            // "Other" also needs a reason typed in OtherReasonTb.
            valid &= MarkIfMissing(Q2Border, Q2Cb.SelectedIndex == -1 || (GetComboBoxText(Q2Cb) == "Other" && OtherReasonTb.Text.Trim() == string.Empty));
            valid &= MarkIfMissing(SiteCityBorder, SiteCityTb.Text.Trim() == string.Empty);
            valid &= MarkIfMissing(SiteStateBorder, SiteStateCb.SelectedIndex == -1);
            valid &= MarkIfMissing(SiteZipBorder, SiteZipTb.Text.Trim() == string.Empty);
            valid &= MarkIfMissing(SiteCountryBorder, SiteCountryTb.Text.Trim() == string.Empty);
            valid &= MarkIfMissing(CityBorder, CityTb.Text.Trim() == string.Empty);
            valid &= MarkIfMissing(StateBorder, StateCb.SelectedIndex == -1);
            valid &= MarkIfMissing(ZipBorder, ZipTb.Text.Trim() == string.Empty);
            valid &= MarkIfMissing(CountryBorder, CountryTb.Text.Trim() == string.Empty);

            if (ready)
            {
                // "$" and "," are removed before parsing; text that does not parse, or that is
                // zero, is marked. Example: "$1,200" passes as 1200, while "Call" parses as 0 and
                // is marked.
                double.TryParse(FQAmountTb.Text.Trim().Replace("$", "").Replace(",", ""), out double fqAmount);
                valid &= MarkIfMissing(FQAmountBorder, fqAmount == 0);
                // The PQ number has no border to mark; only the message below mentions it.
                if (PartQuoteNumTb.Text.Trim() == string.Empty)
                    valid = false;
            }

            // A request with no part line that has a part number fails, although nothing is marked
            // red for it.
            if (GetPartsFromLines().Count == 0)
                valid = false;

            MessageBoxTb.Text = valid ? "The Part Request is complete." : "Required fields have not been filled out (marked in red), or no parts are listed" + (ready ? ", or the PQ # is missing." : ".");
            return valid;
        }

        private void ValidateBtn_Click(object sender, RoutedEventArgs e)
        {
            ValidatePartRequest(false);
        }

        /// <summary>
        /// The request as the form shows it; a loaded request keeps its ID and status.
        /// </summary>
        private PartRequestRecordExt CreatePartRequestRecordExt()
        {
            DistributorContactExt contact = GetSelectedContact();
            bool existingPG = GetComboBoxText(Q1Cb) == "Yes";

            // A new request gets ID -1 and the status "Pending". The project name is stored in
            // upper case, an empty date falls back to the server date, and the attachments are
            // copied into a new dictionary, so clearing the list after Submit does not empty the
            // record's files.
            PartRequestRecordExt prr = new PartRequestRecordExt()
            {
                ID = _LoadedPartRequest != null ? _LoadedPartRequest.ID : -1,
                PRNumber = PartReqNumTb.Text.Trim(),
                PQNumber = PartQuoteNumTb.Text.Trim(),
                Status = _LoadedPartRequest != null ? _LoadedPartRequest.Status : "Pending",
                ProjectName = ProjectNameTb.Text.ToUpper().Trim(),
                Date = PRDateTb.Text.Trim() != string.Empty ? PRDateTb.Text.Trim() : GALMELIN_Operations.GetSQLServerTime().ToShortDateString(),
                CompanyName = CompanyNameCb.SelectedIndex != -1 ? CompanyNameCb.SelectedItem.ToString() : string.Empty,
                CompanyAbbrev = CompanyAbbrevTb.Text.Trim(),
                CompanyAccountNum = AccountNumTb.Text.Trim(),
                ContactID = contact != null ? contact.ID : string.Empty,
                StateTerritory = StateTerritoryTb.Text.Trim(),
                ExistingPG = existingPG,
                YearOrdered = existingPG ? GetComboBoxText(YearOrderedCb) : string.Empty,
                SystemType = existingPG ? GetComboBoxText(SystemTypeCb) : string.Empty,
                ReqReason = GetComboBoxText(Q2Cb) == "Other" ? OtherReasonTb.Text.Trim() : GetComboBoxText(Q2Cb),
                SalesResponsibleFirstName = SalesResponsibleFirstNameTb.Text.Trim(),
                SalesResponsibleLastName = SalesResponsibleLastNameTb.Text.Trim(),
                Notes = PRNotesTb.Text,
                SiteData = new Shipping()
                {
                    ShipName = SiteLocationNameTb.Text.Trim(),
                    ShipAddress1 = SiteAddressLine1Tb.Text.Trim(),
                    ShipAddress2 = SiteAddressLine2Tb.Text.Trim(),
                    ShipCity = SiteCityTb.Text.Trim(),
                    ShipState = GetComboBoxText(SiteStateCb),
                    ShipPostalCode = SiteZipTb.Text.Trim(),
                    ShipCountry = SiteCountryTb.Text.Trim()
                },
                ShippingDataExt = new ShippingExt()
                {
                    ShipName = LocationNameTb.Text.Trim(),
                    ShipAddress1 = AddressLine1Tb.Text.Trim(),
                    ShipAddress2 = AddressLine2Tb.Text.Trim(),
                    ShipCity = CityTb.Text.Trim(),
                    ShipState = GetComboBoxText(StateCb),
                    ShipPostalCode = ZipTb.Text.Trim(),
                    ShipCountry = CountryTb.Text.Trim(),
                    ContactName = ContactNameTb.Text.Trim(),
                    ContactPhone = ContactPhoneTb.Text.Trim(),
                    FQCarrier = GetComboBoxText(FQCarrierCb),
                    FQNumber = FQNumTb.Text.Trim(),
                    FQDate = FQDateTb.Text.Trim(),
                    FQAmount = FQAmountTb.Text.Trim().Replace("$", "").Replace(",", ""),
                    FQNotes = FQNotesTb.Text
                },
                PurchasesPartsList = GetPartsFromLines(),
                FileAttachmentsDictionary = new Dictionary<string, FileAttachmentInfoExt>(AttachedFiles)
            };

            return prr;
        }

        /// <summary>
        /// Saves the form: a new request is created (header, then its parts, site, ship and file
        /// rows), a loaded one is updated. The contact is then notified and the list reloaded.
        /// </summary>
        private void SubmitPartRequest(string status)
        {
            // A Ready submit also requires the PQ number and a freight amount.
            if (!ValidatePartRequest(status == "Ready"))
            {
                MessageBox.Show("Required fields have not been filled out.\nPlease make sure to fill out all of the fields marked in red and try again.", "Validation Failed", MessageBoxButton.OK);
                return;
            }

            PartRequestRecordExt prr = CreatePartRequestRecordExt();
            // An empty status keeps the record's own status: the loaded one, or "Pending".
            if (status != string.Empty)
                prr.Status = status;

            string subject;
            if (_LoadedPartRequest == null)
            {
                // A new request is created and then updated with true, so its parts, site, ship
                // and file rows are written with it.
                GALMELIN_Operations.CreatePartRequestRecord(prr.PRNumber, PQTableName, prr.Status, prr);
                GALMELIN_Operations.UpdatePartRequest(PQTableName, prr, true);
                subject = prr.PQNumber != string.Empty ? "Parts Quote Sent" : "Parts Request Sent";
            }
            else
            {
                // Other users replace the stored files whenever the list has changed, without
                // being asked.
                bool updateFiles = _FilesChanged;
                // Quavivan users are asked before the stored attachments are replaced; the default
                // answer is No.
                if (updateFiles && _MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                    updateFiles = MessageBox.Show("Replace the file attachments of this Part Request?", "File Attachments", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;

                GALMELIN_Operations.UpdatePartRequest(PQTableName, prr, updateFiles);
                // Example: a request with a PQ number saved as Ready sends "Parts Quote Sent", the
                // same one saved without a status sends "Parts Quote Updated", and one without a
                // PQ number sends "Parts Request Updated".
                subject = prr.PQNumber != string.Empty ? (status == "Ready" ? "Parts Quote Sent" : "Parts Quote Updated") : "Parts Request Updated";
            }

            // The notification has to come before the clear, because SendNotification reads the
            // contact from the form and ClearPartRequest resets it to the user's own contact.
            SendNotification(prr, subject);

            ClearPartRequest();
            // "All" is selected, which reloads the list; the following search returns it to page 1
            // as well.
            PopulateCbDistributors(false, _Distributor, true);
            RequestSearch(1);
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            SubmitPartRequest(string.Empty);
        }

        /// <summary>
        /// Saves a quoted request as Ready, the status a purchase can take its PQ # in.
        /// </summary>
        private void ReadyBtn_Click(object sender, RoutedEventArgs e)
        {
            SubmitPartRequest("Ready");
        }

        /// <summary>
        /// Composes the notification to the request's contact; Quavivan users review it first.
        /// </summary>
        private void SendNotification(PartRequestRecordExt prr, string subject)
        {
            // The recipient is the contact selected in the form, not one taken from prr; with no
            // contact or an empty email, nothing is composed.
            DistributorContactExt contact = GetSelectedContact();
            if (contact == null || contact.Contact_Email == string.Empty)
                return;

            EmailData emailData = new EmailData
            {
                ToList = new List<(string, string)>
                {
                    ($"{contact.Contact_First_Name} {contact.Contact_Last_Name}".Trim(), contact.Contact_Email)
                },
                Subject = subject
            };

            EmailComposer emailComposer = new EmailComposer(_MainWindow, prr, emailData, string.Empty, _SelectedCompany);
            // The composer is created for every user, but only users of the Quavivan class see it
            // as a dialog; what happens when it is not shown is up to EmailComposer.
            if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") emailComposer.ShowDialog();
        }

        /// <summary>
        /// The administration buttons send one notification each for the request in the form.
        /// </summary>
        private void SendNotificationBtn_Click(object sender, RoutedEventArgs e)
        {
            string subject = string.Empty;
            // The subject depends on which button raised the event; any other sender leaves it
            // empty, and then nothing is sent.
            if (sender == SendNotification1Btn) subject = "Parts Request Sent";
            else if (sender == SendNotification2Btn) subject = "Parts Request Updated";
            else if (sender == SendNotification3Btn) subject = "Parts Quote Sent";
            else if (sender == SendNotification4Btn) subject = "Parts Quote Updated";
            else if (sender == SendCancelNotificationBtn) subject = "Parts Request Cancelled";

            // The record is built from the form as it stands; it is not saved first.
            if (subject != string.Empty)
                SendNotification(CreatePartRequestRecordExt(), subject);
        }

        /// <summary>
        /// The part request PDF of the form as it stands.
        /// </summary>
        private void PQPDFBtn_Click(object sender, RoutedEventArgs e)
        {
            PartRequestRecordExt prr = CreatePartRequestRecordExt();
            // The amount has already had "$" and "," removed by CreatePartRequestRecordExt; text
            // that does not parse gives a price of 0.
            double.TryParse(prr.ShippingDataExt.FQAmount, out double FQPrice);

            // The window stops being topmost before the PDF is made, so windows opened while it is
            // created are not kept behind this one.
            this.Topmost = false;
            PDFFunctions.CreateLegacyPRPDF(_MainWindow, _MainWindow.GetDistributorFromAbbrev(prr.CompanyAbbrev), prr, FQPrice, surcharge);
        }

        #endregion
    }
}
