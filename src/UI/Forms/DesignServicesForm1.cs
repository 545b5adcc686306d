/*
 * Handles the project and delivery control events of a WPF window and clears the highlighting on
 * its required fields. The structure-count combo box sets how many structure tabs
 * ManualEntryStructureTabControl holds. Raising the count adds tabs through
 * CreateTabItemInTabControl. Lowering it asks the user before removing tabs. Choosing index 0
 * looks for entered values in the first tab before cutting the control back to that tab and hiding
 * it. Checkbox handlers show or collapse item text boxes by checkbox name, and the
 * delivery-address checkbox copies delivery fields into the installation fields or clears them.
 * ClearValidation sets required controls' borders back to transparent, reaching the first
 * structure tab through its S1 named controls and later tabs through the StructureStackData kept
 * in each tab's Tag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using MySql.Data.MySqlClient;
using PurchaseManager.UI;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms
{
    public partial class DesignServicesForm1 : Window
    {
        #region Controls

        #region Project Tab - Project Info

        /// <summary>
        /// Keeps the number of structure tabs in step with the combo box, treating a selected index
        /// N greater than 0 as a request for N tabs. Adding tabs needs no confirmation, but
        /// removing tabs or discarding values entered in the first tab goes through a Yes/No
        /// prompt. The first TabItem is never removed, so the S1 controls that ClearValidation uses
        /// stay in the control.
        /// </summary>
        private void StructureNumCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (cb != null && sender is ComboBox)
            {
                // The null check on ManualEntryStructureTabControl skips selection events raised
                // before the named XAML fields are assigned, which can happen while the window is
                // still being built.
                if (sender is ComboBox && ManualEntryStructureTabControl != null)
                {
                    cb = sender as ComboBox;

                    // Index 0 and -1 both fall to the else branch below, which treats them as a
                    // request to go back to the single original tab and hide the control.
                    if (cb.SelectedIndex > 0)
                    {
                        ManualEntryStructureTabControl.Visibility = Visibility.Visible;

                        // Growth case: fewer tabs exist than the selected count, so only the
                        // missing ones are created and existing tabs and their values are left
                        // alone.
                        if (ManualEntryStructureTabControl.Items.Count < cb.SelectedIndex
                            && cb.SelectedIndex != -1)
                        {
                            // Example: 1 existing tab and index 3 gives TabsNeeded 2 and
                            // startingIndex 2, so the loop passes tab numbers 2 and 3 to
                            // CreateTabItemInTabControl.
                            int TabsNeeded = cb.SelectedIndex - ManualEntryStructureTabControl.Items.Count;
                            int startingIndex = ManualEntryStructureTabControl.Items.Count + 1;

                            // Dispatcher.Invoke with Send priority runs the delegate synchronously
                            // at the highest dispatcher priority, so the new tabs exist before
                            // this handler continues.
                            this.Dispatcher.Invoke(
                                    new Action(() =>
                                    {
                                        for (int s = startingIndex; s < startingIndex + TabsNeeded; s++)
                                        {
                                            CreateTabItemInTabControl(s, null);
                                        } 
                                    }), System.Windows.Threading.DispatcherPriority.Send);
                        }
                        else
                        {
                            // Same count: the tab count already equals the selected index, so no
                            // tabs are added or removed by prompt.
                            if (ManualEntryStructureTabControl.Items.Count == cb.SelectedIndex
                                && cb.SelectedIndex != -1)
                            {
                                // Because Items.Count equals SelectedIndex here, val works out to
                                // 0 for every selection that reaches this line.
                                int val = Math.Abs(cb.SelectedIndex - ManualEntryStructureTabControl.Items.Count);

                                if (val >= ManualEntryStructureTabControl.Items.Count)
                                {
                                    ManualEntryStructureTabControl.Visibility = Visibility.Collapsed;
                                }
                                else if (val < ManualEntryStructureTabControl.Items.Count
                                        && (ManualEntryStructureTabControl.Items.Count - val) >= 1)
                                {
                                    // With val 0, this holds only when exactly one tab exists.
                                    // Example: Count 1 and index 1 give Count - val of 1.
                                    if (val < ManualEntryStructureTabControl.Items.Count
                                        && (ManualEntryStructureTabControl.Items.Count - val) == 1)
                                    {
                                        // The first TabItem is taken out and put back as the only
                                        // item, so its content and named controls are kept.
                                        TabItem orgTi = ManualEntryStructureTabControl.Items[0] as TabItem;
                                        ManualEntryStructureTabControl.Items.Clear();
                                        ManualEntryStructureTabControl.Items.Add(orgTi);
                                    }
                                }
                            }
                            else
                            {
                                // Shrink case: more tabs exist than were selected, and removing
                                // tabs can discard entered values, so the user is asked first.
                                // Answering No leaves all tabs in place.
                                string msg = string.Format("Would you like to reduce the number of Structure Tabs?");

                                MessageBoxResult responseDialog = MessageBox.Show(msg, "Reduce Structure Tabs",
                                    MessageBoxButton.YesNo, MessageBoxImage.Question);

                                if (responseDialog == MessageBoxResult.Yes)
                                {
                                    // SelectedIndex is already greater than 0 on this path, so the
                                    // fallback to 0 only guards the removal below.
                                    int index = (cb.SelectedIndex != -1) ? cb.SelectedIndex : 0;

                                    // Removing at the same index again and again deletes every tab
                                    // from that position on. Example: 5 tabs and index 2 removes
                                    // items 2, 3 and 4, leaving 2.
                                    while (ManualEntryStructureTabControl.Items.Count > index)
                                        ManualEntryStructureTabControl.Items.RemoveAt(index);
                                }
                            }

                            // Runs after both the equal-count and the shrink branches, so the
                            // first tab is shown whether or not any tabs were removed.
                            ManualEntryStructureTabControl.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // existsData becomes true when any field of the first structure tab holds
                        // a value. It is only checked when that tab is the only one, because more
                        // than one tab triggers the prompt anyway.
                        bool existsData = false;

                        if (ManualEntryStructureTabControl.Items.Count == 1)
                        {
                            // The walk expects the first tab's Content to be a StackPanel. Its
                            // child 0 is a row of two column StackPanels, child 1 is the wrap row
                            // and child 2 is the service location row.
                            if ((ManualEntryStructureTabControl.Items[0] as TabItem).Content is StackPanel &&
                                ((ManualEntryStructureTabControl.Items[0] as TabItem).Content as StackPanel).Children.Count > 0)
                            {
                                StackPanel tabStackPanel = (ManualEntryStructureTabControl.Items[0] as TabItem).Content as StackPanel;

                                if (tabStackPanel.Children[0] is StackPanel)
                                {
                                    StackPanel row1StackPanel = (StackPanel)tabStackPanel.Children[0];

                                    // The top row must hold exactly two StackPanels, the left and
                                    // right columns, before either is read.
                                    if (row1StackPanel.Children.Count == 2 &&
                                            row1StackPanel.Children[0] is StackPanel &&
                                            row1StackPanel.Children[1] is StackPanel)
                                    {
                                        StackPanel leftColumn = (StackPanel)row1StackPanel.Children[0];
                                        StackPanel rightColumn = (StackPanel)row1StackPanel.Children[1];

                                        #region Left Stackpanel within Top Row

                                        if (leftColumn.Children.Count > 0)
                                        {
                                            #region Left Column Rows

                                            // The left column is read only when it holds exactly
                                            // three StackPanel rows, in the order dollar, color
                                            // and surfacing.
                                            if (leftColumn.Children.Count == 3 &&
                                                    leftColumn.Children[0] is StackPanel &&
                                                    leftColumn.Children[1] is StackPanel &&
                                                    leftColumn.Children[2] is StackPanel)
                                            {
                                                StackPanel dollarRow = (StackPanel)leftColumn.Children[0];
                                                StackPanel colorRow = (StackPanel)leftColumn.Children[1];
                                                StackPanel survRow = (StackPanel)leftColumn.Children[2];

                                                #region Dollar Row 

                                                // Each left-column row is a TextBox label followed
                                                // by a Border wrapping a ComboBox. A SelectedIndex
                                                // other than -1 means the user picked an entry.
                                                if (dollarRow.Children.Count == 2)
                                                {
                                                    TextBox lbl = (TextBox)dollarRow.Children[0];
                                                    Border iTbBorder = (Border)dollarRow.Children[1];

                                                    ComboBox iCb = iTbBorder.Child as ComboBox;

                                                    if (iCb.SelectedIndex != -1)
                                                    {
                                                        existsData = true;
                                                    }
                                                }

                                                #endregion

                                                #region Color Row

                                                if (colorRow.Children.Count == 2)
                                                {
                                                    TextBox lbl = (TextBox)colorRow.Children[0];
                                                    Border iTbBorder = (Border)colorRow.Children[1];

                                                    ComboBox iCb = iTbBorder.Child as ComboBox;

                                                    if (iCb.SelectedIndex != -1)
                                                    {
                                                        existsData = true;
                                                    }
                                                }

                                                #endregion

                                                #region Surfacing

                                                if (survRow.Children.Count == 2)
                                                {
                                                    TextBox lbl = (TextBox)survRow.Children[0];
                                                    Border iTbBorder = (Border)survRow.Children[1];

                                                    ComboBox iCb = iTbBorder.Child as ComboBox;

                                                    if (iCb.SelectedIndex != -1)
                                                    {
                                                        existsData = true;
                                                    }
                                                }

                                                #endregion
                                            }

                                            #endregion
                                        }

                                        #endregion

                                        // The outer Count check and the inner one both require
                                        // three rows, in the order install, zone and budget.
                                        if (rightColumn.Children.Count == 3)
                                        {
                                            #region Right Column Rows

                                            if (rightColumn.Children.Count == 3 &&
                                                    rightColumn.Children[0] is StackPanel &&
                                                    rightColumn.Children[1] is StackPanel &&
                                                    rightColumn.Children[2] is StackPanel)
                                            {
                                                StackPanel installRow = (StackPanel)rightColumn.Children[0];
                                                StackPanel zoneRow = (StackPanel)rightColumn.Children[1];
                                                StackPanel budgetRow = (StackPanel)rightColumn.Children[2];

                                                #region Install Row

                                                // The install row has a third child, a cost TextBox,
                                                // but only the ComboBox selection decides
                                                // existsData.
                                                if (installRow.Children.Count == 3)
                                                {
                                                    TextBox lbl = (TextBox)installRow.Children[0];
                                                    Border iTbBorder = (Border)installRow.Children[1];

                                                    ComboBox iCb = iTbBorder.Child as ComboBox;

                                                    TextBox instCost = (TextBox)installRow.Children[2];

                                                    if (iCb.SelectedIndex != -1)
                                                    {
                                                        existsData = true;
                                                    }
                                                }

                                                #endregion

                                                #region Zone Row

                                                if (zoneRow.Children.Count == 2)
                                                {
                                                    TextBox lbl = (TextBox)zoneRow.Children[0];
                                                    Border zoneBorder = (Border)zoneRow.Children[1];

                                                    StackPanel zoneSp = zoneBorder.Child as StackPanel;

                                                    // The use-zone Border wraps a five-child StackPanel.
                                                    // The width TextBox is child 1 and the length
                                                    // TextBox is child 4, and text in either counts as
                                                    // data.
                                                    if (zoneSp.Children.Count == 5)
                                                    {
                                                        TextBox width = zoneSp.Children[1] as TextBox;
                                                        TextBox length = zoneSp.Children[4] as TextBox;

                                                        if (width.Text != string.Empty
                                                            || length.Text != string.Empty)
                                                            existsData = true;
                                                    }
                                                }

                                                #endregion

                                                #region Budget Row

                                                if (budgetRow.Children.Count == 2)
                                                {
                                                    TextBox lbl = (TextBox)budgetRow.Children[0];
                                                    Border budgetBorder = (Border)budgetRow.Children[1];

                                                    TextBox budgetTb = budgetBorder.Child as TextBox;

                                                    // Any text in the structure budget box, including
                                                    // whitespace, counts as entered data.
                                                    if (budgetTb.Text != string.Empty)
                                                        existsData = true;
                                                }

                                                #endregion
                                            }

                                            #endregion
                                        }
                                    }
                                }

                                // Children[1] and Children[2] are read by index with no Count
                                // check, so this walk relies on the tab content having at least
                                // three children.
                                if (tabStackPanel.Children[1] is StackPanel)
                                {
                                    #region Second Stackpanel in TabItem - Wrap

                                    StackPanel wrapRow = (StackPanel)tabStackPanel.Children[1];

                                    if (wrapRow.Children.Count == 4)
                                    {
                                        ComboBox wrapColor1 = wrapRow.Children[1] as ComboBox;
                                        ComboBox wrapColor2 = wrapRow.Children[3] as ComboBox;

                                        // For the two wrap color ComboBoxes, index 0 is the
                                        // resting value, so only a selection other than 0 counts
                                        // as data. This differs from the other combo boxes, which
                                        // compare against -1.
                                        if (wrapColor1 != null && (wrapColor1.SelectedIndex != 0 ||
                                                wrapColor2.SelectedIndex != 0))
                                            existsData = true;
                                    }

                                    #endregion
                                }

                                if (tabStackPanel.Children[2] is StackPanel)
                                {
                                    #region Third Stackpanel in TabItem - Service Location

                                    StackPanel svcLocRow = (StackPanel)tabStackPanel.Children[2];

                                    // The service location row is label, Border with the location
                                    // ComboBox, spacer TextBox, then Border with the item number
                                    // TextBox.
                                    if (svcLocRow.Children.Count == 4)
                                    {
                                        TextBox locLbl = svcLocRow.Children[0] as TextBox;

                                        Border locTbBorder = (Border)svcLocRow.Children[1];
                                        ComboBox locCb = locTbBorder.Child as ComboBox;

                                        TextBox spacerLbl = svcLocRow.Children[2] as TextBox;

                                        Border itemNoTbBorder = (Border)svcLocRow.Children[3];
                                        TextBox itemNoTb = itemNoTbBorder.Child as TextBox;

                                        if (locCb.SelectedIndex != -1 || itemNoTb.Text != string.Empty)
                                            existsData = true;
                                    }

                                    #endregion
                                }
                            }
                        }

                        // When extra tabs exist or entered values were found, the user confirms
                        // first; answering No leaves every tab in place. Otherwise only the first
                        // tab is kept and the control is hidden. That first tab is the one
                        // ClearValidation handles through the S1 named controls.
                        if ((existsData || ManualEntryStructureTabControl.Items.Count > 1) &&
                            MessageBox.Show("Would you like to reduce the number of Structure Tabs?", "Reduce Structure Tabs",
                                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                            return;

                        // Clear followed by Add puts back the same TabItem instance, so the first
                        // tab's controls and any values in them survive the reset.
                        TabItem orgTabItem = ManualEntryStructureTabControl.Items[0] as TabItem;
                        ManualEntryStructureTabControl.Items.Clear();
                        ManualEntryStructureTabControl.Items.Add(orgTabItem);

                        // The tab control is hidden, which matches the index-0 state. Choosing a
                        // count again makes it visible through the branch above.
                        ManualEntryStructureTabControl.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the window layout by the chosen design service. Index 0 maps to "Proposal", 1
        /// to "Graphics" and 2 to "AuditRelock", and any other index, including -1, changes
        /// nothing.
        /// </summary>
        private void DesignServicesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (cb != null)
            {
                cb = (ComboBox)sender;

                switch (cb.SelectedIndex)
                {
                    case 0:
                        UpdateLayoutByMode("Proposal");
                        break;
                    case 1:
                        UpdateLayoutByMode("Graphics");
                        break;
                    case 2:
                        UpdateLayoutByMode("AuditRelock");
                        break;
                }
            }
        }

        /// <summary>
        /// Shared Checked handler for several checkboxes. It picks the control to show by the
        /// sender's Name, so renaming a checkbox in XAML stops its case from matching.
        /// </summary>
        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;

            if (chkb != null)
            {
                // The ManualEntryStructureTabControl null check skips Checked events that fire
                // while XAML sets IsChecked, before the named fields exist.
                if (sender is CheckBox && ManualEntryStructureTabControl != null)
                {
                    chkb = sender as CheckBox;

                    switch (chkb.Name)
                    {
                        case "MultipleStructuresChkb":
                            MultipleStructuresStack1.Visibility = Visibility.Visible;
                            break;
                        case "FreestandingChkb":
                            FreestandingItemsTb.Visibility = Visibility.Visible;
                            break;
                        case "SwingsChkb":
                            SwingItemsTb.Visibility = Visibility.Visible;
                            break;
                        case "OtherChkb":
                            OtherItemsTb.Visibility = Visibility.Visible;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shared Unchecked handler, the counterpart of Chkb_Checked, that collapses the matching
        /// item text box by checkbox name.
        /// </summary>
        private void Chkb_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;

            if (chkb != null)
            {
                if (sender is CheckBox && ManualEntryStructureTabControl != null)
                {
                    chkb = sender as CheckBox;

                    // There is no MultipleStructuresChkb case here, so unchecking it leaves
                    // MultipleStructuresStack1 in whatever visibility it has.
                    switch (chkb.Name)
                    {
                        case "FreestandingChkb":
                            FreestandingItemsTb.Visibility = Visibility.Collapsed;
                            break;
                        case "SwingsChkb":
                            SwingItemsTb.Visibility = Visibility.Collapsed;
                            break;
                        case "OtherChkb":
                            OtherItemsTb.Visibility = Visibility.Collapsed;
                            break;
                    }
                }
            }
        }

        #endregion


        #region Delivery Info

        /// <summary>
        /// Copies the seven delivery fields into the installation fields once. Later edits to the
        /// delivery fields are not carried over.
        /// </summary>
        private void SameAsDeliveryAddressCb_Checked(object sender, RoutedEventArgs e)
        {
            InstallLocationNameTb.Text = DeliveryLocationNameTb.Text;
            InstallAddressLine1Tb.Text = DeliveryAddressLine1Tb.Text;
            InstallAddressLine2Tb.Text = DeliveryAddressLine2Tb.Text;
            InstallCityTb.Text = DeliveryCityTb.Text;
            InstallStateTb.Text = DeliveryStateTb.Text;
            InstallZipTb.Text = DeliveryZipTb.Text;
            InstallCountryTb.Text = DeliveryCountryTb.Text;
        }

        /// <summary>
        /// Clears the installation fields when the checkbox is unchecked, asking first only if any
        /// box in _InstallInfoTextBoxes holds text.
        /// </summary>
        private void SameAsDeliveryAddressCb_Unchecked(object sender, RoutedEventArgs e)
        {
            bool canClear = true;

            // One non-empty box is enough to require confirmation, so the scan stops at the first
            // one found.
            foreach (TextBox tb in _InstallInfoTextBoxes)
            {
                if (tb.Text != string.Empty)
                {
                    canClear = false;
                    break;
                }
            }

            string msg = string.Format("Clear the Installation Information?");

            // When every box is empty, the result is set to Yes without showing a dialog, and the
            // clearing below runs with no visible effect.
            MessageBoxResult responseDialog = canClear ? 
                MessageBoxResult.Yes :
                MessageBox.Show(msg, "Installation information", 
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (responseDialog == MessageBoxResult.Yes)
            {
                // The seven installation boxes are cleared by name, whatever _InstallInfoTextBoxes
                // contains.
                InstallLocationNameTb.Text = string.Empty;
                InstallAddressLine1Tb.Text = string.Empty;
                InstallAddressLine2Tb.Text = string.Empty;
                InstallCityTb.Text = string.Empty;
                InstallStateTb.Text = string.Empty;
                InstallZipTb.Text = string.Empty;
                InstallCountryTb.Text = string.Empty;
            }
        }

        #endregion

        #endregion

        #region Dynamic Methods For XAML Controls

        /// <summary>
        /// Resets required-field highlighting by setting the border brush of each required
        /// control's Border to transparent. Controls whose Parent is not a Border are skipped,
        /// except the use-zone borders, which are set directly.
        /// </summary>
        private void ClearValidation()
        {
            #region Clear Validation Project Tab Controls

            foreach (TextBox tb in _ReqProjectTextBoxes)
            {
                if (tb.Parent is Border)
                    (tb.Parent as Border).BorderBrush = Brushes.Transparent;

                // The use-zone width and length boxes share UZBorder, so that border is reset when
                // either of them is in the list.
                if (tb.Name == "UZ_WidthTb" ||
                    tb.Name == "UZ_LengthTb")
                    UZBorder.BorderBrush = Brushes.Transparent;
            }

            #endregion

            #region Clear Validation Delivery Tab Controls

            foreach (TextBox tb in _ReqDeliveryTextBoxes)
            {
                if (tb.Parent is Border)
                    (tb.Parent as Border).BorderBrush = Brushes.Transparent;
            }

            #endregion

            #region Clear Validation Installation Tab Controls

            foreach (TextBox tb in _ReqInstallTextBoxes)
            {
                if (tb.Parent is Border)
                    (tb.Parent as Border).BorderBrush = Brushes.Transparent;
            }

            #endregion

            #region Clear Validation ComboBox Project Tab Controls

            foreach (ComboBox cb in _ReqProjectComboBoxes)
            {
                if (cb.Parent is Border)
                    (cb.Parent as Border).BorderBrush = Brushes.Transparent;
            }

            #endregion

            #region Clear Validation Service Location ComboBoxes

            // Required graphics ComboBoxes get the same reset as the project ones, through their
            // parent Border.
            foreach (ComboBox cb in _ReqGraphicsComboBoxes)
            {
                if (cb.Parent is Border)
                    (cb.Parent as Border).BorderBrush = Brushes.Transparent;
            }

            #endregion

            #region Clear Validataion TabItem ComboBoxes

            // Structure tabs are reset only while NoKCDStack is visible and at least one tab
            // exists.
            if (NoKCDStack.Visibility == Visibility.Visible &&
                ManualEntryStructureTabControl.Items.Count >= 1)
            {
                // Each tab is handled by how its controls can be reached. An untagged tab uses the
                // S1 named controls, and a tagged tab uses the StructureStackData in its Tag.
                foreach (var tabItem in ManualEntryStructureTabControl.Items)
                {
                    // A null Tag marks a tab whose controls are reached through the S1 named
                    // fields, the first tab kept by the handlers above. The same nine borders are
                    // reset once for each untagged tab found.
                    if (tabItem is TabItem && (tabItem as TabItem).Tag == null)
                    {
                        if (S1SystemTypeCb.Parent is Border)
                            (S1SystemTypeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (S1PostMaterialCb.Parent is Border)
                            (S1PostMaterialCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (S1AgeRangeCb.Parent is Border)
                            (S1AgeRangeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (S1SurfacingTypeCb.Parent is Border)
                            (S1SurfacingTypeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (S1SurfacingDepthCb.Parent is Border)
                            (S1SurfacingDepthCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (ColorSchemeCb.Parent is Border)
                            (ColorSchemeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (S1InstallTypeCb.Parent is Border)
                            (S1InstallTypeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        // S1UZBorder is itself the highlighted Border, so it is reset directly
                        // rather than through a Parent check.
                        S1UZBorder.BorderBrush = Brushes.Transparent;

                        if (S1StructureBudgetTb.Parent is Border)
                            (S1StructureBudgetTb.Parent as Border).BorderBrush = Brushes.Transparent;

                        // continue keeps an untagged tab from reaching the StructureStackData
                        // branch.
                        continue;
                    }

                    TabItem orgTabItem = tabItem as TabItem;

                    // Only tabs whose Tag is a StructureStackData are reset here. A Tag of any
                    // other type leaves that tab's borders unchanged.
                    if (orgTabItem != null && orgTabItem.Tag != null &&
                        orgTabItem.Tag is StructureStackData)
                    {
                        orgTabItem = tabItem as TabItem;
                        StructureStackData ssd = orgTabItem.Tag as StructureStackData;

                        if (ssd.SystemTypeCb.Parent is Border)
                            (ssd.SystemTypeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (ssd.PostMaterialCb.Parent is Border)
                            (ssd.PostMaterialCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (ssd.AgeRangeCb.Parent is Border)
                            (ssd.AgeRangeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (ssd.SurfacingTypeCb.Parent is Border)
                            (ssd.SurfacingTypeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (ssd.SurfacingDepthCb.Parent is Border)
                            (ssd.SurfacingDepthCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (ssd.ColorSchemeCb.Parent is Border)
                            (ssd.ColorSchemeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        if (ssd.InstallTypeCb.Parent is Border)
                            (ssd.InstallTypeCb.Parent as Border).BorderBrush = Brushes.Transparent;

                        // UseZoneBorder in StructureStackData plays the same role as S1UZBorder
                        // and is reset directly.
                        ssd.UseZoneBorder.BorderBrush = Brushes.Transparent;

                        if (ssd.BudgetTb.Parent is Border)
                            (ssd.BudgetTb.Parent as Border).BorderBrush = Brushes.Transparent;
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
