/*
 * Handles control events for the design-services window. The structure-count combo box sets how
 * many per-structure tabs ManualEntryStructureTabControl holds, and the design-service combo box
 * switches the layout mode. Checkboxes show or hide item text boxes, and the same-as-delivery
 * checkbox copies the delivery address into the install fields or clears them. ClearValidation
 * resets the highlight borders on required controls to transparent. For structure tabs, it resets
 * the first tab's S1 controls and the controls held in each added tab's StructureStackData tag.
 * All handlers work on the window's named controls and on the required-control lists of this
 * partial class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Border = System.Windows.Controls.Border;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxButton = System.Windows.MessageBoxButton;
using System.Windows.Threading;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms;

public partial class DesignServicesForm2 : Window
{
    #region System Events

    /// <summary>
    /// Treats the combo box's SelectedIndex as the wanted number of structure tabs. A positive
    /// index grows the set, keeps it, or shrinks it after confirmation. An index of 0 or -1 cuts
    /// the set down to the first tab and hides the tab control.
    /// </summary>
    private void StructureNumCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender as ComboBox == null) return;
        if (sender is not ComboBox) return;
        // Returns while the tab control field is still unassigned, so a selection change raised
        // before the window's controls exist does nothing.
        if (ManualEntryStructureTabControl is null) return;

        ComboBox cb = sender as ComboBox;

        if (cb.SelectedIndex > 0)
        {
            ManualEntryStructureTabControl.Visibility = Visibility.Visible;

            // Growth case: the control has fewer tabs than the selected index.
            if (ManualEntryStructureTabControl.Items.Count < cb.SelectedIndex && cb.SelectedIndex != -1)
            {
                // Example: with 1 tab and SelectedIndex 3, TabsNeeded is 2 and startingIndex is 2,
                // so tabs numbered 2 and 3 are created and the count becomes 3.
                int TabsNeeded = cb.SelectedIndex - ManualEntryStructureTabControl.Items.Count;
                int startingIndex = ManualEntryStructureTabControl.Items.Count + 1;
                // Dispatcher.Invoke at Send priority runs the loop synchronously on the UI thread,
                // so every new tab exists before the handler returns.
                this.Dispatcher.Invoke(() =>
                {
                    for (int i = startingIndex; i < startingIndex + TabsNeeded; i++)
                    {
                        CreateTabItemInTabControl(i, null);
                    }
                }, System.Windows.Threading.DispatcherPriority.Send);
            }
            else
            {
                // Equal case: tabsToRemove is zero and the count is at least 1, so the branch that
                // hides the control is never taken. Only a count of exactly 1 clears the first tab
                // and adds it back. Larger equal counts, such as 3 tabs with index 3, leave the
                // tabs untouched.
                if (ManualEntryStructureTabControl.Items.Count == cb.SelectedIndex && cb.SelectedIndex != -1)
                {
                    int tabsToRemove = Math.Abs(cb.SelectedIndex - ManualEntryStructureTabControl.Items.Count);

                    if (tabsToRemove >= ManualEntryStructureTabControl.Items.Count)
                    {
                        ManualEntryStructureTabControl.Visibility = Visibility.Hidden;
                    }
                    else if (tabsToRemove < ManualEntryStructureTabControl.Items.Count && ManualEntryStructureTabControl.Items.Count - tabsToRemove >= 1)
                    {
                        if (tabsToRemove < ManualEntryStructureTabControl.Items.Count && ManualEntryStructureTabControl.Items.Count - tabsToRemove == 1)
                        {
                            TabItem tabItem = ManualEntryStructureTabControl.Items[0] as TabItem;
                            ManualEntryStructureTabControl.Items.Clear();
                            ManualEntryStructureTabControl.Items.Add(tabItem);
                        }
                    }
                }
                else
                {
                    // Reduction case: there are more tabs than selected, so the user is asked
                    // before whole tabs are removed.
                    string msg = String.Format("Would you like to reduce the number of Structure Tabs?");

                    MessageBoxResult msgResult = MessageBox.Show(msg, "Reduce Structure Tabs", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (msgResult == MessageBoxResult.Yes)
                    {
                        // Removes tabs from position SelectedIndex until the count equals it.
                        // Example: 4 tabs with index 2 removes positions 2 and 3 and leaves 2. On
                        // No, the tabs stay and the combo box keeps its new selection.
                        int startindex = (cb.SelectedIndex != -1) ? cb.SelectedIndex : 0;
                        while (ManualEntryStructureTabControl.Items.Count > startindex) ManualEntryStructureTabControl.Items.RemoveAt(startindex);
                    }
                }

                // Selects the first tab after the equal and reduction cases. The growth case
                // leaves the current tab selected.
                ManualEntryStructureTabControl.SelectedIndex = 0;
            }
        }
        else
        {
            // With exactly one tab, this walks the first tab's content and sets test when any
            // field there holds a value. The content is expected to be a StackPanel whose children
            // 0, 1 and 2 are the system, filter and date stacks.
            bool test = false;
            if (ManualEntryStructureTabControl.Items.Count == 1)
            {
                if ((ManualEntryStructureTabControl.Items[0] as TabItem).Content is StackPanel && ((ManualEntryStructureTabControl.Items[0] as TabItem).Content as StackPanel).Children.Count > 0)
                {
                    StackPanel dataStack = (ManualEntryStructureTabControl.Items[0] as TabItem).Content as StackPanel;

                    if (dataStack.Children[0] is StackPanel)
                    {
                        StackPanel systStack = (StackPanel)dataStack.Children[0];

                        // The system stack must hold exactly two StackPanels: the number stack
                        // first and the item stack second.
                        if (systStack.Children.Count == 2 && systStack.Children[0] is StackPanel && systStack.Children[1] is StackPanel)
                        {
                            StackPanel numStack = (StackPanel)systStack.Children[0];
                            StackPanel itemStack = (StackPanel)systStack.Children[1];

                            if (numStack.Children.Count > 0)
                            {
                                // Each of the three number panels holds a TextBox and a Border
                                // that wraps a ComboBox. Any selection, meaning an index other
                                // than -1, counts as entered data.
                                if (numStack.Children.Count == 3 && numStack.Children[0] is StackPanel && numStack.Children[1] is StackPanel && numStack.Children[2] is StackPanel)
                                {
                                    StackPanel panel1 = (StackPanel)numStack.Children[0];
                                    StackPanel panel2 = (StackPanel)numStack.Children[1];
                                    StackPanel panel3 = (StackPanel)numStack.Children[2];

                                    if (panel1.Children.Count == 2)
                                    {
                                        TextBox tb1 = (TextBox)panel1.Children[0];
                                        Border border = (Border)panel1.Children[1];
                                        ComboBox typeCb = (border.Child as ComboBox);

                                        if (typeCb.SelectedIndex != -1) test = true;
                                    }

                                    if (panel2.Children.Count == 2)
                                    {
                                        TextBox tb1 = (TextBox)panel2.Children[0];
                                        Border border = (Border)panel2.Children[1];
                                        ComboBox typeCb = (border.Child as ComboBox);

                                        if (typeCb.SelectedIndex != -1) test = true;
                                    }

                                    if (panel3.Children.Count == 2)
                                    {
                                        TextBox tb1 = (TextBox)panel3.Children[0];
                                        Border border = (Border)panel3.Children[1];
                                        ComboBox typeCb = (border.Child as ComboBox);

                                        if (typeCb.SelectedIndex != -1) test = true;
                                    }
                                }
                            }

                            // Item panels: the size panel holds a TextBox, a Border with the
                            // size-type ComboBox, and another TextBox. The budget panel holds a
                            // TextBox and a Border around a five-child StackPanel. The stacks
                            // panel holds a TextBox and a Border around the stack-count TextBox.
                            if (itemStack.Children.Count == 3)
                            {
                                if (itemStack.Children.Count == 3 && itemStack.Children[0] is StackPanel && itemStack.Children[1] is StackPanel && itemStack.Children[2] is StackPanel)
                                {
                                    StackPanel panel1 = (StackPanel)itemStack.Children[0];
                                    StackPanel panel2 = (StackPanel)itemStack.Children[1];
                                    StackPanel panel3 = (StackPanel)itemStack.Children[2];

                                    if (panel1.Children.Count == 3)
                                    {
                                        TextBox lengthTb = (TextBox)panel1.Children[0];
                                        Border border = (Border)panel1.Children[1];
                                        ComboBox sizeTypeCb = border.Child as ComboBox;
                                        TextBox widthTb = (TextBox)panel1.Children[2];

                                        if (sizeTypeCb.SelectedIndex != -1) test = true;
                                    }

                                    if (panel2.Children.Count == 2)
                                    {
                                        TextBox budgetTb = (TextBox)panel2.Children[0];
                                        Border border = (Border)panel2.Children[1];
                                        StackPanel budgetStack = border.Child as StackPanel;

                                        if (budgetStack.Children.Count == 5)
                                        {
                                            TextBox tb1 = budgetStack.Children[1] as TextBox;
                                            TextBox tb2 = budgetStack.Children[4] as TextBox;

                                            // Children 1 and 4 of the budget stack are the two
                                            // budget text boxes, and text in either one counts.
                                            if (tb1.Text != String.Empty || tb2.Text != String.Empty) test = true;
                                        }
                                    }

                                    if (panel3.Children.Count == 2)
                                    {
                                        TextBox stacksTb = (TextBox)panel3.Children[0];
                                        Border border = (Border)panel3.Children[1];
                                        TextBox stackCountTb = border.Child as TextBox;

                                        if (stackCountTb.Text != String.Empty) test = true;
                                    }
                                }
                            }
                        }
                    }

                    if (dataStack.Children[1] is StackPanel)
                    {
                        StackPanel filterStack = (StackPanel)dataStack.Children[1];

                        // The filter stack holds four children, with the install and warranty
                        // combo boxes at positions 1 and 3. Index 0 is their resting state, so any
                        // other index counts, unlike the other combo boxes here, where -1 means
                        // empty.
                        if (filterStack.Children.Count == 4)
                        {
                            ComboBox installCb = filterStack.Children[1] as ComboBox;
                            ComboBox warrantyCb = filterStack.Children[3] as ComboBox;

                            if (installCb != null)
                            {
                                if (installCb.SelectedIndex != 0 || warrantyCb.SelectedIndex != 0) test = true;
                            }
                        }
                    }

                    if (dataStack.Children[2] is StackPanel)
                    {
                        StackPanel dateStack = (StackPanel)dataStack.Children[2];

                        // The date stack holds a TextBox, a Border wrapping the status ComboBox, a
                        // TextBox, and a Border wrapping the purchase-date TextBox. A status
                        // selection or purchase-date text counts.
                        if (dateStack.Children.Count == 4)
                        {
                            TextBox targetDateTb = dateStack.Children[0] as TextBox;
                            Border border = (Border)dateStack.Children[1];
                            ComboBox targetDateStatusCb = border.Child as ComboBox;
                            TextBox budgetedDateTb = dateStack.Children[2] as TextBox;
                            Border border2 = (Border)dateStack.Children[3];
                            TextBox purchaseDateTb = border2.Child as TextBox;

                            if (targetDateStatusCb.SelectedIndex != -1 || purchaseDateTb.Text != String.Empty) test = true;
                        }
                    }
                }
            }

            // remove any tabs that are past the first one
            TabItem tabItem = ManualEntryStructureTabControl.Items[0] as TabItem;
            // Clearing and then re-adding the same TabItem object keeps the first tab's controls
            // and their values, while every later tab is dropped.
            ManualEntryStructureTabControl.Items.Clear();
            ManualEntryStructureTabControl.Items.Add(tabItem);

            // Hidden keeps the tab control's layout space reserved, unlike Collapsed.
            ManualEntryStructureTabControl.Visibility = Visibility.Hidden;
        }
    }

    /// <summary>
    /// Maps the selected index to a layout mode: 0 is Proposal, 1 is Graphics and 2 is AuditRelock.
    /// An index of -1 or anything above 2 leaves the layout unchanged.
    /// </summary>
    private void DesignServicesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender as ComboBox != null)
        {
            ComboBox cb = (ComboBox)sender;

            switch(cb.SelectedIndex)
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
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Shows the element tied to the checkbox, chosen by its Name. Unlisted names fall through and
    /// do nothing. The handler returns early until the tab control field is assigned.
    /// </summary>
    private void Chkb_Checked(object sender, RoutedEventArgs e)
    {
        if (sender as CheckBox == null) return;

        if (sender is not CheckBox) return;
        if (ManualEntryStructureTabControl is null) return;
        CheckBox cb = sender as CheckBox;

        switch(cb.Name)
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

    /// <summary>
    /// Hides the text box tied to the checkbox. MultipleStructuresChkb has no case here, so
    /// unchecking it leaves MultipleStructuresStack1 visible. Hidden keeps each text box's space in
    /// the layout.
    /// </summary>
    private void Chkb_Unchecked(object sender, RoutedEventArgs e)
    {
        if (sender as CheckBox == null) return;

        if (sender is not CheckBox) return;
        if (ManualEntryStructureTabControl is null) return;
        CheckBox cb = sender as CheckBox;

        switch (cb.Name)
        {
            case "FreestandingChkb":
                FreestandingItemsTb.Visibility = Visibility.Hidden;
                break;
            case "SwingsChkb":
                SwingItemsTb.Visibility = Visibility.Hidden;
                break;
            case "OtherChkb":
                OtherItemsTb.Visibility = Visibility.Hidden;
                break;
        }
    }

    /// <summary>
    /// Copies the seven delivery fields into the install fields once, when the box is checked. This
    /// handler does not carry later delivery edits across.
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
    /// If every box in _InstallInfoTextBoxes is empty, the result is taken as Yes without a prompt.
    /// Otherwise the user is asked before anything is cleared.
    /// </summary>
    private void SameAsDeliveryAddressCb_Unchecked(object sender, RoutedEventArgs e)
    {
        bool textboxesEmpty = true;
        foreach (TextBox tb in _InstallInfoTextBoxes)
        {
            if (tb.Text != String.Empty)
            {
                textboxesEmpty = false;
                break;
            }
        }

        string msg = String.Format("Clear the Installation Information?");

        MessageBoxResult msgResult = textboxesEmpty ? MessageBoxResult.Yes : MessageBox.Show(msg, "Installation information", MessageBoxButton.YesNo, MessageBoxImage.Question);

        if (msgResult == MessageBoxResult.Yes)
        {
            // Clears the seven named install boxes directly rather than walking
            // _InstallInfoTextBoxes.
            InstallLocationNameTb.Text = String.Empty;
            InstallAddressLine1Tb.Text = String.Empty;
            InstallAddressLine2Tb.Text = String.Empty;
            InstallCityTb.Text = String.Empty;
            InstallStateTb.Text = String.Empty;
            InstallZipTb.Text = String.Empty;
            InstallCountryTb.Text = String.Empty;
        }
    }

    /// <summary>
    /// Resets validation highlighting by setting BorderBrush to Transparent on each required
    /// control's parent Border. Controls whose parent is not a Border are skipped.
    /// </summary>
    private void ClearValidation()
    {
        foreach (TextBox tb in _ReqProjectTextBoxes)
        {
            if (tb.Parent is Border) (tb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
            
            // The width and length text boxes share UZBorder, so either one found in the list
            // resets it.
            if(tb.Name is "UZ_WidthTb" or "UZ_LengthTb") UZBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;
        }

        foreach (TextBox tb in _ReqDeliveryTextBoxes)
        {
            if (tb.Parent is Border) (tb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
        }

        foreach (TextBox tb in _ReqInstallTextBoxes)
        {
            if (tb.Parent is Border) (tb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
        }

        foreach (ComboBox cb in _ReqProjectComboBoxes)
        {
            if (cb.Parent is Border) (cb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
        }

        foreach (ComboBox cb in _ReqGraphicsComboBoxes)
        {
            if (cb.Parent is Border) (cb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;

        }

        // Structure controls are reset only while NoKCDStack is visible and the tab control holds
        // at least one tab.
        if (NoKCDStack.Visibility == Visibility.Visible && ManualEntryStructureTabControl.Items.Count >= 1)
        {
            foreach (var entry in ManualEntryStructureTabControl.Items)
            {
                // A TabItem with no Tag is treated as the first structure, whose controls are the
                // window's S1-named fields. Each untagged tab resets that same set of controls.
                if (entry is TabItem && (entry as TabItem).Tag == null)
                {
                    if (S1SystemTypeCb.Parent is Border) (S1SystemTypeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                    if (S1PostMaterialCb.Parent is Border) (S1PostMaterialCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                    if (S1AgeRangeCb.Parent is Border) (S1AgeRangeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                    if (S1SurfacingTypeCb.Parent is Border) (S1SurfacingTypeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                    if (S1SurfacingDepthCb.Parent is Border) (S1SurfacingDepthCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;

                    if (ColorSchemeCb.Parent is Border) (ColorSchemeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;

                    if (S1InstallTypeCb.Parent is Border) (S1InstallTypeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;

                    // S1UZBorder is reset directly, like UZBorder above, rather than through a
                    // control's parent.
                    S1UZBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;

                    if (S1StructureBudgetTb.Parent is Border) (S1StructureBudgetTb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                }
                else
                {
                    TabItem tab = (entry as TabItem);
                    StructureStackData itemData;
                    // A tab tagged with StructureStackData carries references to its own controls,
                    // which are reset through that object. Entries with any other tag type are
                    // skipped.
                    if (tab != null && tab.Tag != null && tab.Tag is StructureStackData )
                    {
                        tab = (entry as TabItem);

                        itemData = (tab.Tag as StructureStackData);

                        if (itemData.SystemTypeCb.Parent is Border) (itemData.SystemTypeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                        if (itemData.PostMaterialCb.Parent is Border) (itemData.PostMaterialCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                        if (itemData.AgeRangeCb.Parent is Border) (itemData.AgeRangeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                        if (itemData.SurfacingTypeCb.Parent is Border) (itemData.SurfacingTypeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                        if (itemData.SurfacingDepthCb.Parent is Border) (itemData.SurfacingDepthCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;

                        if (itemData.ColorSchemeCb.Parent is Border) (itemData.ColorSchemeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;

                        if (itemData.InstallTypeCb.Parent is Border) (itemData.InstallTypeCb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;

                        itemData.UseZoneBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;

                        if (itemData.BudgetTb.Parent is Border) (itemData.BudgetTb.Parent as Border).BorderBrush = System.Windows.Media.Brushes.Transparent;
                    }
                }
            }
        }
    }

    #endregion
}
