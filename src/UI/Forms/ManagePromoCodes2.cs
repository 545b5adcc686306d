/*
 * Drives the details pane of a promo-code window. PopulateDetailsStack fills the editing controls
 * from a PromoCodeDataExt and locks or unlocks them depending on whether the code has been used or
 * quoted. GetPromoCodeDataFromDetails reads them back into a new PromoCodeDataExt, which is then
 * created, updated or emailed. CancelDetail collapses the pane and reloads the list. Add and Paste
 * both end in PopulateDetailsStack, and Submit validates first, then builds the record from the
 * controls. DeletePromoCodeBtn.Tag is the shared state that delete, submit and copy read: null
 * marks a new record, and a PromoCodeDataExt is the record being edited. Paging keeps its position
 * in _PageNumber, which each navigation step passes to RefreshListView.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    public partial class ManagePromoCodes2 : Window
    {
        /// <summary>
        /// Loads one promo into the details controls and sets which controls are editable. It
        /// returns at once on null. The first ToggleEditStack call, with value empty and
        /// ChangeValue true, makes the editable boxes writable, blanks their text and selects the
        /// first distributor. The fields filled below then overwrite that blank state.
        /// </summary>
        private void PopulateDetailsStack(PromoCodeDataExt promo)
        {
            if (promo == null)
                return;

            ToggleEditStack(false, true, string.Empty);
            // Only a promo that already has a code reloads its line items from the store. A new or
            // pasted promo keeps whatever list it carries.
            if (promo.PromoCode != string.Empty)
            {
                promo.PromoLineItems.Clear();
                promo.PromoLineItems = GALMELIN_Operations.GetPromoLineItemFromPromoCode("PromoCodes.LineItems", promo.PromoCode);
            }

            PromoCodeSwitch.IsChecked = promo.Active;

            // An empty code means the record is new or pasted, so a fresh code is generated
            // instead of showing a blank box.
            if (promo.PromoCode == string.Empty)
                GeneratePromoCode();
            else
                PromoCodeTb.Text = promo.PromoCode;

            // "---" is the placeholder these fields show for no value, so it counts as empty here.
            bool isUsed = (promo.UsedBy != string.Empty && promo.UsedBy != "---")
                || (promo.DateUsed != string.Empty && promo.DateUsed != "---");

            if (isUsed)
            {
                EmailPromoCodeBtn.IsEnabled = false;
                EmailPromoCodeBtn.Opacity = 0.5;
                DateRestrictedSwitch.IsEnabled = false;
                DateRestrictedSwitch.Opacity = 0.5;
                // For a used code this second ToggleEditStack call makes the boxes read-only and
                // disables cbDistributors, without touching their text. It also turns off email,
                // date restriction and submit, and greys the backgrounds.
                ToggleEditStack(true, false, string.Empty);
                ProjectNameTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                ProjectNumTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                PromoItemsScroller.Background = Brushes.WhiteSmoke;
                NotesTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                cbMarketType.IsEnabled = false;
                SalespersonTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                SubmitBtn.Opacity = 0.5;
                SubmitBtn.IsEnabled = false;
            }
            else
            {
                EmailPromoCodeBtn.IsEnabled = true;
                EmailPromoCodeBtn.Opacity = 1;
                DateRestrictedSwitch.IsEnabled = true;
                DateRestrictedSwitch.Opacity = 1;
                ProjectNameTb.Background = Brushes.White;
                ProjectNumTb.Background = Brushes.White;
                PromoItemsScroller.Background = Brushes.White;
                NotesTb.Background = Brushes.White;
                cbMarketType.IsEnabled = true;
                SalespersonTb.Background = Brushes.White;
                SubmitBtn.Opacity = 1;
                SubmitBtn.IsEnabled = true;
            }

            // index advances only for items tagged with a DistributorCompanyExt. The abbreviation
            // match ignores case through ToUpper. With no match selectedIndex stays -1, leaving no
            // distributor selected, which ValidatePromoCodeData later reports.
            int index = 0;
            int selectedIndex = -1;
            DateTime dateCreated;
            foreach (ComboBoxItem item in cbDistributors.Items)
            {
                if (item.Tag is DistributorCompanyExt)
                {
                    DistributorCompanyExt distributor = item.Tag as DistributorCompanyExt;
                    if (promo.CompanyAbbrev.ToUpper() == distributor.Company_Name_Abbrev.ToUpper())
                    {
                        selectedIndex = index;
                        break;
                    }
                    index++;
                }
            }
            cbDistributors.SelectedIndex = selectedIndex;
            cbMarketType.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(cbMarketType, promo.ProductType);
            SalespersonTb.Text = promo.SalesPerson;
            ProjectNameTb.Text = promo.ProjectName;
            ProjectNumTb.Text = promo.ProjectNum;
            NotesTb.Text = promo.Notes;
            // The five discount boxes always start unchecked here, and ToggleSelectionsBtn's tag
            // becomes "CheckAll".
            SetDiscountCheckboxes(false);

            // A promo with no line items but a real StructureNum and Qty gets one STRUCTURE row
            // built from those fields. For example, Qty "4" and PromoDiscount "15%" give ItemQty
            // 4, ItemDiscountPercent "15%" and an empty amount. A Qty that does not parse gives 0.
            // Records saved by GetPromoCodeDataFromDetails carry "N/A" and "0" in these fields, so
            // they never take this path.
            if (promo.PromoLineItems.Count == 0 && promo.StructureNum != "" && promo.StructureNum != "N/A" && promo.Qty != "" && promo.Qty != "0")
            {
                int qty;
                int.TryParse(promo.Qty, out qty);
                PromoLineItem legacyItem = new PromoLineItem
                {
                    ItemNumber = promo.StructureNum,
                    ItemDescription = "Structure/Equipment",
                    ItemQty = qty,
                    ItemType = "STRUCTURE",
                    ItemDiscountAmount = !promo.PromoDiscount.Contains("%") ? promo.PromoDiscount : "",
                    ItemDiscountPercent = promo.PromoDiscount.Contains("%") ? promo.PromoDiscount : ""
                };
                promo.PromoLineItems.Add(legacyItem);
            }

            // Cleared before rebuilding so rows from a previously shown promo do not pile up.
            PromoItemsStack.Children.Clear();
            foreach (PromoLineItem lineItem in promo.PromoLineItems)
            {
                CreatePromoLineitem(lineItem, promo);
            }

            DateCreatedTb.Text = promo.DateCreated;
            // When DateCreated does not parse, dateCreated stays DateTime.MinValue, and the
            // expiration below becomes 60 days after that.
            DateTime.TryParse(promo.DateCreated, out dateCreated);
            DateModifiedTb.Text = promo.DateModified;
            DateQuotedTb.Text = promo.DateQuoted;
            DateExpiredTb.Text = promo.DateExpired;

            // True when neither DateUsed nor DateQuoted holds a value other than empty or "---".
            // It decides both the default expiration and which usage controls are live.
            bool isUnusedAndUnquoted = (promo.DateUsed == string.Empty || promo.DateUsed == "---")
                && (promo.DateQuoted == string.Empty || promo.DateQuoted == "---");

            if (isUnusedAndUnquoted)
            {
                // The default expiration is creation plus 60 days, shown in the current culture's
                // short date form.
                ExpirationDateTb.Text = dateCreated.AddDays(60).ToShortDateString();
            }

            // Date restriction turns on only when both ends are present. One missing date leaves
            // the switch off, and its Unchecked handler then blanks both boxes.
            if (promo.FromDate != string.Empty && promo.ToDate != string.Empty)
            {
                DateRestrictedSwitch.IsChecked = true;
                FromDateTb.Text = promo.FromDate;
                ToDateTb.Text = promo.ToDate;
            }
            else
            {
                DateRestrictedSwitch.IsChecked = false;
            }

            // For an unused, unquoted promo the usage fields show "---". The Active switch, delete
            // and line-item buttons stay usable, and Restore is disabled.
            if (isUnusedAndUnquoted)
            {
                UserPromoStack.Opacity = 0.5;
                UserPromoStack.IsHitTestVisible = false;
                DateUsedTb.Text = "---";
                DateExpiredTb.Text = "---";
                PurchaseIDTb.Text = "---";
                UsedByTb.Text = "---";
                PromoCodeSwitch.Opacity = 1;
                PromoCodeSwitch.IsHitTestVisible = true;
                DeletePromoCodeBtn.Opacity = 1;
                DeletePromoCodeBtn.IsHitTestVisible = true;
                DeletePromoCodeBtn.IsEnabled = true;
                _CanDeleteItems = true;
                PromoItemButtonStack.Opacity = 1;
                PromoItemButtonStack.IsHitTestVisible = true;
                PromoItemButtonStack.IsEnabled = true;
                RestorePromoBtn.Opacity = 0.5;
                RestorePromoBtn.IsEnabled = false;
                cbMarketType.Opacity = 1;
                cbMarketType.IsEnabled = true;
                SalespersonTb.Opacity = 1;
                SalespersonTb.IsEnabled = true;
            }
            else
            {
                // A used or quoted promo shows its real usage values and freezes the Active switch
                // and line-item buttons. Restore becomes available.
                RestorePromoBtn.Opacity = 1;
                RestorePromoBtn.IsEnabled = true;
                UserPromoStack.Opacity = 1;
                UserPromoStack.IsHitTestVisible = true;
                DateUsedTb.Text = promo.DateUsed;
                DateExpiredTb.Text = promo.DateExpired;
                PurchaseIDTb.Text = promo.PurchaseID;
                UsedByTb.Text = promo.UsedBy;
                PromoCodeSwitch.Opacity = 0.5;
                PromoCodeSwitch.IsHitTestVisible = false;
                // Delete stays open for a used or quoted promo only when the current user name
                // equals DevUser. _CanDeleteItems follows the same choice.
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                {
                    DeletePromoCodeBtn.Opacity = 1;
                    DeletePromoCodeBtn.IsHitTestVisible = true;
                    DeletePromoCodeBtn.IsEnabled = true;
                    _CanDeleteItems = true;
                }
                else
                {
                    DeletePromoCodeBtn.Opacity = 0.5;
                    DeletePromoCodeBtn.IsHitTestVisible = false;
                    DeletePromoCodeBtn.IsEnabled = false;
                    _CanDeleteItems = false;
                }
                PromoItemButtonStack.Opacity = 0.5;
                PromoItemButtonStack.IsHitTestVisible = false;
                PromoItemButtonStack.IsEnabled = false;
                cbMarketType.Opacity = 0.5;
                cbMarketType.IsEnabled = false;
                SalespersonTb.Opacity = 0.5;
                SalespersonTb.IsEnabled = false;
            }

            CreatedByTb.Text = promo.CreatedBy;
            // Paste is only turned on for a record without a code; CancelDetail turns it off
            // again.
            if (promo.PromoCode == string.Empty)
            {
                PasteBtn.Opacity = 1;
                PasteBtn.IsEnabled = true;
            }
            CancelBtn.Opacity = 1;
            CancelBtn.IsEnabled = true;
            ProjectNameTb.Focus();
        }

        /// <summary>
        /// Sets all five discount checkboxes to one value. The button tag records the opposite
        /// action, so false leaves "CheckAll" and true leaves "UnCheckAll".
        /// </summary>
        private void SetDiscountCheckboxes(bool value)
        {
            StructuresChkBox.IsChecked = value;
            FreestandingChkBox.IsChecked = value;
            FitnessEquipmentChkBox.IsChecked = value;
            SwingsChkBox.IsChecked = value;
            SiteFurnishingsChkBox.IsChecked = value;
            ToggleSelectionsBtn.Tag = !value ? "CheckAll" : "UnCheckAll";
        }

        /// <summary>
        /// Readonly sets the editable boxes' IsReadOnly and disables cbDistributors when true. With
        /// ChangeValue, a value of "---" writes that placeholder and clears the distributor
        /// selection. An empty value with Readonly false blanks the boxes and selects the first
        /// distributor. Any other value changes only the read-only state.
        /// </summary>
        private void ToggleEditStack(bool Readonly, bool ChangeValue, string value)
        {
            List<TextBox> alwaysReadOnlyBoxes = new List<TextBox> { DateUsedTb, PurchaseIDTb, UsedByTb };
            List<TextBox> editableBoxes = new List<TextBox> { ProjectNameTb, ProjectNumTb, FromDateTb, ToDateTb, DateCreatedTb, DateModifiedTb, DateQuotedTb, CreatedByTb, NotesTb };

            foreach (TextBox textBox in editableBoxes)
            {
                if (ChangeValue)
                {
                    if (value == "---")
                        textBox.Text = "---";
                    if (!Readonly && value == string.Empty)
                        textBox.Text = value;
                }
                textBox.IsReadOnly = Readonly;
            }

            // The three usage boxes are forced read-only whatever Readonly is, because they only
            // ever show what the store recorded.
            foreach (TextBox textBox in alwaysReadOnlyBoxes)
            {
                textBox.IsReadOnly = true;
            }

            List<ComboBox> comboBoxes = new List<ComboBox> { cbDistributors };
            foreach (ComboBox comboBox in comboBoxes)
            {
                if (ChangeValue)
                {
                    if (value == "---")
                        comboBox.SelectedIndex = -1;
                    if (!Readonly && value == string.Empty)
                        comboBox.SelectedIndex = 0;
                }
                comboBox.IsEnabled = !Readonly;
            }
        }

        /// <summary>
        /// Scrolls the ListViewItem that raised the event into view and marks the event handled.
        /// Any exception is swallowed.
        /// </summary>
        private void ListViewSelectedItemPreview(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is ListViewItem)
                {
                    ListViewItem item = sender as ListViewItem;
                    item.BringIntoView();
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the event handled for ListViewItem senders without scrolling.
        /// </summary>
        private void ListViewSelectedItemPreviewClear(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is ListViewItem)
                {
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a display-only TextBox to destinationStack. It copies its margin and horizontal
        /// alignment from button, and takes the button's width when width is 0. It is transparent,
        /// borderless and ignores hits, so it only shows text.
        /// </summary>
        private void CreateTextBoxInStackPanel(string text, FontWeight fontweight, Brush fontColor, double width, Button button, StackPanel destinationStack, Visibility visibility)
        {
            TextBox textBox = new TextBox
            {
                Text = text,
                Width = width != 0 ? width : button.Width,
                Height = 23,
                FontSize = 11,
                FontWeight = fontweight,
                FontFamily = new FontFamily(_LineItemFont),
                Foreground = fontColor,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Visibility = visibility,
                IsHitTestVisible = false
            };
            destinationStack.Children.Add(textBox);
        }

        /// <summary>
        /// Starts a new record. The list and toolbar are locked, and DeletePromoCodeBtn.Tag is set
        /// to null, which SubmitBtn_Click reads as "create". The creator and server-time creation
        /// date are filled in before PopulateDetailsStack runs.
        /// </summary>
        private void AddPromoCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            PromoCodesDataListView.IsHitTestVisible = false;
            RefreshBtn.Opacity = 0.5;
            RefreshBtn.IsEnabled = false;
            AddPromoCodeBtn.Opacity = 0.5;
            AddPromoCodeBtn.IsEnabled = false;
            DeletePromoCodeBtn.Opacity = 0.5;
            DeletePromoCodeBtn.IsEnabled = false;
            GeneratePromoCodeBtn.Visibility = Visibility.Visible;
            PromoCodeTb.Background = Brushes.White;

            PromoCodeDataExt promo = new PromoCodeDataExt();
            promo.CreatedBy = _MainWindow.UserInformation.User_Name;
            DateTime serverTime = GALMELIN_Operations.GetSQLServerTime();
            promo.DateCreated = serverTime.ToString();
            promo.PromoDiscount = "0%";
            DeletePromoCodeBtn.Tag = null;
            PopulateDetailsStack(promo);

            // The details row is opened only when it is collapsed at height 0. The list row then
            // shrinks to _MinHeightValue and the details row takes PQDStack's height.
            if (DetailsRow.Height == new GridLength(0))
            {
                ListViewRow.Height = new GridLength(_MinHeightValue);
                DetailsRow.Height = new GridLength(PQDStack.Height);
                PromoCodeScroller.MinHeight = _MinHeightValue;
                PromoCodeScroller.Height = _MinHeightValue;
                UpdateLayout();
            }
        }

        private void CbDistributors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ProductTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Toggles between Collapsed and Visible; a Hidden calendar is left as it is.
        /// </summary>
        private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            if (From_Calendar.Visibility == Visibility.Collapsed)
                From_Calendar.Visibility = Visibility.Visible;
            else if (From_Calendar.Visibility == Visibility.Visible)
                From_Calendar.Visibility = Visibility.Collapsed;
        }

        private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            if (To_Calendar.Visibility == Visibility.Collapsed)
                To_Calendar.Visibility = Visibility.Visible;
            else if (To_Calendar.Visibility == Visibility.Visible)
                To_Calendar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Writes the picked date into FromDateTb and hides the calendar. Clearing the selection
        /// returns without changes.
        /// </summary>
        private void From_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar)
            {
                System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                Calendar calendar = sender as Calendar;
                if (!calendar.SelectedDate.HasValue)
                    return;
                // en-US uses the culture's short date. Every other culture builds month/day/year
                // explicitly, so the text keeps the same order regardless of culture. For example,
                // month 3 and day 5 give "3/5/" followed by the year.
                if (culture.ToString().ToUpper() == "EN-US")
                {
                    FromDateTb.Text = calendar.SelectedDate.Value.ToShortDateString();
                    calendar.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime date = calendar.SelectedDate.Value;
                    FromDateTb.Text = string.Format("{0}/{1}/{2}", date.Month, date.Day, date.Year);
                    calendar.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Same as the From handler, writing into ToDateTb.
        /// </summary>
        private void To_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar)
            {
                System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                Calendar calendar = sender as Calendar;
                if (!calendar.SelectedDate.HasValue)
                    return;
                if (culture.ToString().ToUpper() == "EN-US")
                {
                    ToDateTb.Text = calendar.SelectedDate.Value.ToShortDateString();
                    calendar.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime date = calendar.SelectedDate.Value;
                    ToDateTb.Text = string.Format("{0}/{1}/{2}", date.Month, date.Day, date.Year);
                    calendar.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Acts only when the button's Tag holds a promo. After a Yes answer it deletes the promo,
        /// beeps when DebugBeep is on, collapses the pane and reloads the current page.
        /// </summary>
        private void DeletePromoCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is PromoCodeDataExt)
            {
                PromoCodeDataExt promo = (sender as Button).Tag as PromoCodeDataExt;
                MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you want to Delete Promo Code {0}", promo.PromoCode), "Delete Promo Code", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    GALMELIN_Operations.DeletePromoCode("PromoCodes", promo);
                    if (PDU.Instance.DebugBeep)
                    {
                        Console.Beep(1100, 40);
                        Console.Beep(800, 40);
                    }
                    CancelDetail();
                    RefreshListView(_PageNumber);
                }
            }
        }

        private void DateRestrictedSwitch_Checked(object sender, RoutedEventArgs e)
        {
            DateStack.Opacity = 1;
            DateStack.IsHitTestVisible = true;
        }

        /// <summary>
        /// Unchecking blanks both date boxes and dims DateStack. A saved record then carries no
        /// date range, and GetPromoCodeDataFromDetails also writes empty dates while the switch is
        /// off.
        /// </summary>
        private void DateRestrictedSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            DateStack.Opacity = 0.5;
            DateStack.IsHitTestVisible = false;
            FromDateTb.Text = string.Empty;
            ToDateTb.Text = string.Empty;
        }

        /// <summary>
        /// Pastes only when the kept promo has a PromoDiscount. It edits _ClipboardItem itself: it
        /// stamps a new creation time and creator and clears every usage and date field. It also
        /// clears the code, so PopulateDetailsStack generates a new one and treats the promo as
        /// unused.
        /// </summary>
        private void PasteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_ClipboardItem.PromoDiscount != string.Empty)
            {
                DateTime serverTime = GALMELIN_Operations.GetSQLServerTime();
                _ClipboardItem.DateCreated = serverTime.ToString();
                _ClipboardItem.DateModified = string.Empty;
                _ClipboardItem.DateQuoted = string.Empty;
                _ClipboardItem.DateUsed = string.Empty;
                _ClipboardItem.DateExpired = string.Empty;
                _ClipboardItem.CreatedBy = _MainWindow.UserInformation.User_Name;
                _ClipboardItem.UsedBy = string.Empty;
                _ClipboardItem.PurchaseID = string.Empty;
                _ClipboardItem.PromoCode = string.Empty;
                PopulateDetailsStack(_ClipboardItem);
            }
            else if (PDU.Instance.DebugBeep)
            {
                Console.Beep(600, 39);
            }
        }

        /// <summary>
        /// Checks distributor, market type and project name, in that order. Every failure adds its
        /// own line to message instead of stopping at the first. The result is true only with zero
        /// errors.
        /// </summary>
        private bool ValidatePromoCodeData(out string message)
        {
            message = string.Empty;
            int errorCount = 0;

            if (cbDistributors.SelectedIndex == -1)
            {
                message += "Distributor not selected.\n";
                errorCount++;
            }
            if (cbMarketType.SelectedIndex == -1)
            {
                message += "Market Type not selected.\n";
                errorCount++;
            }
            if (ProjectNameTb.Text == string.Empty)
            {
                message += "The Project Name must be filled.\n";
                errorCount++;
            }

            return errorCount == 0;
        }

        /// <summary>
        /// A null DeletePromoCodeBtn.Tag creates a new promo. A tagged promo with a non-empty ID is
        /// updated, keeping that ID. A tagged promo with an empty ID does nothing. Invalid input
        /// shows the collected errors in a ScrollerMsgBox.
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            string message;
            if (ValidatePromoCodeData(out message))
            {
                if (DeletePromoCodeBtn.Tag == null)
                {
                    PromoCodeDataExt newPromo = GetPromoCodeDataFromDetails(true);
                    if (newPromo != null)
                    {
                        GALMELIN_Operations.CreatePromoCode2(newPromo, "PromoCodes");
                        CancelDetail();
                    }
                }
                else if (DeletePromoCodeBtn.Tag is PromoCodeDataExt && (DeletePromoCodeBtn.Tag as PromoCodeDataExt).ID != string.Empty)
                {
                    PromoCodeDataExt existingPromo = GetPromoCodeDataFromDetails(false);
                    existingPromo.ID = (DeletePromoCodeBtn.Tag as PromoCodeDataExt).ID;
                    if (existingPromo != null)
                    {
                        GALMELIN_Operations.UpdatePromoCode2(existingPromo, "PromoCodes");
                        CancelDetail();
                    }
                }
            }
            else
            {
                Brush background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                ScrollerMsgBox msgBox = new ScrollerMsgBox("Promo Code Errors", message, "Courier New", background, 300, 300);
                msgBox.ShowDialog();
            }
        }

        /// <summary>
        /// Builds a PromoCodeDataExt from the controls, or returns null when no distributor is
        /// selected. For a new code the creation date is the current server time and the modified
        /// box is kept. For an existing one the creation box is kept and the modified date becomes
        /// server time.
        /// </summary>
        private PromoCodeDataExt GetPromoCodeDataFromDetails(bool newPromoCode)
        {
            PromoCodeDataExt promo = null;
            DateTime serverTime = GALMELIN_Operations.GetSQLServerTime();

            if (cbDistributors.SelectedIndex != -1)
            {
                DistributorCompanyExt distributor = (cbDistributors.Items[cbDistributors.SelectedIndex] as ComboBoxItem).Tag as DistributorCompanyExt;
                promo = new PromoCodeDataExt();
                promo.CompanyAbbrev = distributor.Company_Name_Abbrev;
                promo.Distributor = distributor;
                promo.ProductType = (cbMarketType.Items[cbMarketType.SelectedIndex] as ComboBoxItem).Content.ToString();
                promo.PromoCode = PromoCodeTb.Text.Trim();
                promo.ProjectName = ProjectNameTb.Text.Trim();
                promo.ProjectNum = ProjectNumTb.Text.Trim();
                // StructureNum "N/A" and Qty "0" keep the single-structure fields empty, so
                // reloading this record skips the STRUCTURE row built in PopulateDetailsStack.
                promo.StructureNum = "N/A";
                promo.Qty = "0";
                promo.DateCreated = newPromoCode ? serverTime.ToString() : DateCreatedTb.Text.Trim();
                promo.DateModified = newPromoCode ? DateModifiedTb.Text.Trim() : serverTime.ToString();
                promo.DateQuoted = DateQuotedTb.Text.Trim();
                promo.DateExpired = DateExpiredTb.Text.Trim();
                promo.CreatedBy = CreatedByTb.Text.Trim();
                promo.DateUsed = DateUsedTb.Text.Trim();
                promo.PurchaseID = PurchaseIDTb.Text.Trim();
                promo.UsedBy = UsedByTb.Text.Trim();
                promo.Notes = NotesTb.Text;
                promo.SalesPerson = SalespersonTb.Text.Trim();
                promo.Active = PromoCodeSwitch.IsChecked.GetValueOrDefault();

                // Only StackPanel children are read as rows. Their controls are taken by position:
                // number, description, qty, type combo, percent, amount. Any change to the row
                // layout must keep that order.
                foreach (object child in PromoItemsStack.Children)
                {
                    if (child is StackPanel)
                    {
                        StackPanel row = child as StackPanel;
                        TextBox itemNumberTb = row.Children[0] as TextBox;
                        TextBox itemDescriptionTb = row.Children[1] as TextBox;
                        TextBox itemQtyTb = row.Children[2] as TextBox;
                        ComboBox itemTypeCb = row.Children[3] as ComboBox;
                        TextBox discountPercentTb = row.Children[4] as TextBox;
                        TextBox discountAmountTb = row.Children[5] as TextBox;

                        PromoLineItem lineItem = new PromoLineItem();
                        lineItem.ItemNumber = itemNumberTb.Text.Trim();
                        lineItem.ItemDescription = itemDescriptionTb.Text.Trim();
                        int itemQty;
                        // A quantity that does not parse leaves itemQty at 0 rather than throwing.
                        int.TryParse(itemQtyTb.Text.Trim(), out itemQty);
                        lineItem.ItemQty = itemQty;
                        lineItem.ItemType = (itemTypeCb.Items[itemTypeCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                        lineItem.ItemDiscountPercent = discountPercentTb.Text.Trim();
                        lineItem.ItemDiscountAmount = discountAmountTb.Text.Trim();

                        // A percent not ending in "%" gets one appended after any inner "%" is
                        // removed. For example, "15" becomes "15%" and "1%5" becomes "15%", while
                        // "20%" is left alone.
                        if (lineItem.ItemDiscountPercent.Length > 0 && lineItem.ItemDiscountPercent.Substring(lineItem.ItemDiscountPercent.Length - 1, 1) != "%")
                        {
                            string percent = lineItem.ItemDiscountPercent.Replace("%", "");
                            percent += "%";
                            if (percent.Length > 1)
                                lineItem.ItemDiscountPercent = percent;
                        }
                        promo.PromoLineItems.Add(lineItem);
                    }
                }

                // The date range is saved only while the switch is on; otherwise both ends are
                // stored empty.
                if (DateRestrictedSwitch.IsChecked.GetValueOrDefault())
                {
                    promo.FromDate = FromDateTb.Text.Trim();
                    promo.ToDate = ToDateTb.Text.Trim();
                }
                else
                {
                    promo.FromDate = string.Empty;
                    promo.ToDate = string.Empty;
                }
            }
            return promo;
        }

        /// <summary>
        /// Returns the window to list mode. The toolbar is re-enabled and the detail buttons
        /// disabled. The details row collapses to 0 and the list row goes back to
        /// _StandardHeightValue. A scroller height of NaN lets it size itself. Line rows are
        /// cleared, and the list becomes clickable again and reloads the current page.
        /// </summary>
        private void CancelDetail()
        {
            RefreshBtn.Opacity = 1;
            RefreshBtn.IsEnabled = true;
            AddPromoCodeBtn.Opacity = 1;
            AddPromoCodeBtn.IsEnabled = true;
            PasteBtn.Opacity = 0.5;
            PasteBtn.IsEnabled = false;
            SubmitBtn.Opacity = 0.5;
            SubmitBtn.IsEnabled = false;
            CancelBtn.Opacity = 0.5;
            CancelBtn.IsEnabled = false;
            RestorePromoBtn.Opacity = 0.5;
            RestorePromoBtn.IsEnabled = false;
            cbMarketType.Opacity = 0.5;
            cbMarketType.IsEnabled = false;
            SalespersonTb.Opacity = 0.5;
            SalespersonTb.IsEnabled = false;
            ListViewRow.Height = new GridLength(_StandardHeightValue);
            DetailsRow.Height = new GridLength(0);
            PromoCodeScroller.MinHeight = _DetailsHeightValue;
            PromoCodeScroller.Height = double.NaN;
            PromoItemsStack.Children.Clear();
            UpdateLayout();
            PromoCodesDataListView.IsHitTestVisible = true;
            RefreshListView(_PageNumber);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CancelDetail();
        }

        /// <summary>
        /// Shows the window's actual size rounded to whole units, as "width x height".
        /// </summary>
        private void WindowSizeChanged()
        {
            double width = Math.Round(ActualWidth, 0);
            double height = Math.Round(ActualHeight, 0);
            WindowSizeTb.Text = string.Format("{0} x {1}", width, height);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowSizeChanged();
        }

        private void PromoCodeSwitch_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void PromoCodeSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Passes a 25-character set and length 30 to StringUtilities.CreateString; what the code
        /// looks like is decided there.
        /// </summary>
        private void GeneratePromoCode()
        {
            PromoCodeTb.Text = StringUtilities.CreateString("0123456789ABCDEFGHIJKLMNO", 30);
        }

        private void GeneratePromoCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            GeneratePromoCode();
        }

        private void CopyPromoCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The promo shown is also kept for Paste, as ManageParts keeps a copied part.
            if (DeletePromoCodeBtn.Tag is PromoCodeDataExt promo) _ClipboardItem = promo;
            // Only the trimmed code text goes to the system clipboard, followed by a spoken
            // confirmation.
            Clipboard.SetData(DataFormats.Text, PromoCodeTb.Text.Trim());
            Speech.Say("Promo Code copied to clipboard.", 1);
        }

        /// <summary>
        /// Builds the record as new, with creation time set to now, and hands it to EmailComposer
        /// as a modal dialog. Invalid input does nothing here, with no error shown.
        /// </summary>
        private void EmailPromoCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            string message;
            if (ValidatePromoCodeData(out message))
            {
                PromoCodeDataExt promo = GetPromoCodeDataFromDetails(true);
                EmailComposer composer = new EmailComposer(_MainWindow, promo);
                composer.ShowDialog();
            }
        }

        /// <summary>
        /// The button's Tag selects what to clear. "All" also resets the distributor filter to its
        /// first entry and the status filter to index 1, returns to page 1 and reloads.
        /// Single-field clears do not reload.
        /// </summary>
        private void ClrSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                Button button = sender as Button;
                switch (button.Tag.ToString())
                {
                    case "All":
                        ProjectNameSearchTb.Text = string.Empty;
                        PromoCodeSearchTb.Text = string.Empty;
                        StructureNumSearchTb.Text = string.Empty;
                        DistributorsCb.SelectedIndex = 0;
                        StatusFilterCb.SelectedIndex = 1;
                        _PageNumber = 1;
                        RefreshListView(_PageNumber);
                        break;
                    case "Project Name":
                        ProjectNameSearchTb.Text = string.Empty;
                        break;
                    case "Promo Code":
                        PromoCodeSearchTb.Text = string.Empty;
                        break;
                    case "Structure/Part #":
                        StructureNumSearchTb.Text = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// The button's Tag picks the move. "First" and "Previous" do nothing on page 1.
        /// </summary>
        private void NavigationBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                switch ((sender as Button).Tag.ToString())
                {
                    case "First":
                        if (_PageNumber != 1)
                        {
                            _PageNumber = 1;
                            RefreshListView(_PageNumber);
                        }
                        break;
                    case "Previous":
                        if (_PageNumber - 1 >= 1)
                        {
                            _PageNumber--;
                            RefreshListView(_PageNumber);
                        }
                        break;
                    case "Next":
                        // "Next" compares the following page with a page count derived from
                        // _RecordCount and _PageSize. Past that count it goes to LastEntry instead
                        // of advancing.
                        double pageCount = Math.Ceiling(Convert.ToDouble(_RecordCount / _PageSize));
                        if (_PageNumber + 1 > Convert.ToInt32(pageCount))
                        {
                            LastEntry();
                        }
                        else
                        {
                            _PageNumber++;
                            RefreshListView(_PageNumber);
                        }
                        break;
                    case "Last":
                        LastEntry();
                        break;
                }
            }
        }
    }
}
