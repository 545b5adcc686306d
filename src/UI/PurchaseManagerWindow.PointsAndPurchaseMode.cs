/*
 * Copies address details from the purchase delivery or customer sections into the MK and CAB
 * sections, and manages points assignment through the toggle buttons in the purchase summary rows.
 * It also reconfigures the window when the purchase mode combo box changes. Mode 0 restores the
 * standard layout and freight buttons. Modes 1 and 2 reset the freight data held on
 * _MainWindow.PurchaseData, clear and collapse the installation address tab, swap in the GW
 * freight buttons and rebuild the summary. Point totals are kept as text in TotalPointsTb,
 * PointsAvailableTb and SpentPointsTb alongside PointsDictionary, so clearing or auto-applying
 * resets both together, and the GW freight handlers write the freight amount, estimate and
 * FQNumber back to the shared purchase data they also read.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Timers;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.Generic;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : System.Windows.Window
    {
        /// <summary>
        /// Returns true at the first part whose PartNumber contains partnum, comparing both
        /// upper-cased so the match ignores case and works on substrings. An empty list gives
        /// false, and an empty partnum matches any part because every string contains the empty
        /// string. Both partnum and every PartNumber must be non-null.
        /// </summary>
        private bool PartsListContainsPartNum(string partnum, List<DataStructures.PurchasesPartsExt> PartsList)
        {
            foreach (DataStructures.PurchasesPartsExt part in PartsList)
            {
                // Example: partnum "ab-12" matches a part numbered "XAB-123", because "XAB-123"
                // contains "AB-12".
                if (part.PartNumber.ToUpper().Contains(partnum.ToUpper())) return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the purchase delivery fields into the MK delivery fields, overwriting whatever
        /// they held.
        /// </summary>
        private void MatchDeliverAddressInfo()
        {
            MKDeliveryLocationNameTb.Text = DeliveryLocationNameTb.Text;
            MKDeliveryAddressLine1Tb.Text = DeliveryAddressLine1Tb.Text;
            MKDeliveryAddressLine2Tb.Text = DeliveryAddressLine2Tb.Text;
            MKDeliveryCityTb.Text = DeliveryCityTb.Text;
            // The state is copied by position, so this works only while both state combo boxes
            // list the same items in the same order; -1 carries over as no selection.
            MKDeliveryStateCb.SelectedIndex = DeliveryStateCb.SelectedIndex;
            MKDeliveryZipTb.Text = DeliveryZipTb.Text;
            MKDeliveryCountryTb.Text = DeliveryCountryTb.Text;
            MKDeliveryContactNameTb.Text = DeliveryContactNameTb.Text;
            MKDeliveryPhoneTb.Text = DeliveryPhoneTb.Text;
        }

        /// <summary>
        /// Fills the CAB fields from the purchase delivery fields; CAB_CustomerEmailTb is not
        /// touched, so any email already there is kept.
        /// </summary>
        private void MatchCABDeliverAddressInfo()
        {
            CAB_CustomerOrgNameTb.Text = DeliveryLocationNameTb.Text;
            CAB_AddressLine1Tb.Text = DeliveryAddressLine1Tb.Text;
            CAB_AddressLine2Tb.Text = DeliveryAddressLine2Tb.Text;
            CAB_CityTb.Text = DeliveryCityTb.Text;
            CAB_StateCb.SelectedIndex = DeliveryStateCb.SelectedIndex;
            CAB_ZipTb.Text = DeliveryZipTb.Text;
            CAB_CountryTb.Text = DeliveryCountryTb.Text;
            CAB_CustomerNameTb.Text = DeliveryContactNameTb.Text;
            CAB_CustomerPhoneTb.Text = DeliveryPhoneTb.Text;
        }

        /// <summary>
        /// Fills the CAB fields from the customer section, including the email, which the
        /// delivery-based copy leaves alone.
        /// </summary>
        private void MatchCustomerAddressInfo()
        {
            CAB_CustomerOrgNameTb.Text = CustomerOrganizationTb.Text;
            CAB_AddressLine1Tb.Text = CustomerAddressLine1Tb.Text;
            CAB_AddressLine2Tb.Text = CustomerAddressLine2Tb.Text;
            CAB_CityTb.Text = CustomerCityTb.Text;
            // This is the same positional state copy as above, so CustomerStateCb and CAB_StateCb
            // must share item order.
            CAB_StateCb.SelectedIndex = CustomerStateCb.SelectedIndex;
            CAB_ZipTb.Text = CustomerZipTb.Text;
            CAB_CountryTb.Text = CustomerCountryTb.Text;
            CAB_CustomerNameTb.Text = CustomerNameTb.Text;
            CAB_CustomerPhoneTb.Text = CustomerPhoneTb.Text;
            CAB_CustomerEmailTb.Text = CustomerEmailTb.Text;
        }

        /// <summary>
        /// Copies delivery info into the MK fields directly when they are all empty, and asks first
        /// when any of them holds text. Answering No leaves the fields as they were while the box
        /// stays checked.
        /// </summary>
        private void MKSameAsShipToChkb_Checked(object sender, RoutedEventArgs e)
        {
            // Only these text boxes decide whether to prompt, so a state selected in
            // MKDeliveryStateCb on its own does not count as existing data.
            List<TextBox> MKFields = new List<TextBox>() { MKDeliveryLocationNameTb, MKDeliveryAddressLine1Tb, MKDeliveryAddressLine2Tb,
                    MKDeliveryCityTb, MKDeliveryZipTb, MKDeliveryCountryTb, MKDeliveryContactNameTb, MKDeliveryPhoneTb };

            bool fieldHasText = false;
            foreach (TextBox tb in MKFields)
            {
                // Stops at the first non-empty box, since one is enough to need confirmation;
                // whitespace-only text counts as text here.
                if (tb.Text != String.Empty)
                {
                    fieldHasText = true;
                    break;
                }
            }

            if (fieldHasText)
            {
                var result = MessageBox.Show("Replace existing Maintenance Kit Delivery Information with the Purchase Delivery Information?", "Update Maintenance Kit Delivery Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    MatchDeliverAddressInfo();
                }
            }
            else
                MatchDeliverAddressInfo();
        }

        /// <summary>
        /// Unchecking clears every MK delivery field without asking, including any text typed after
        /// the copy.
        /// </summary>
        private void MKSameAsShipToChkb_Unchecked(object sender, RoutedEventArgs e)
        {
            MKDeliveryLocationNameTb.Text = String.Empty;
            MKDeliveryAddressLine1Tb.Text = String.Empty;
            MKDeliveryAddressLine2Tb.Text = String.Empty;
            MKDeliveryCityTb.Text = String.Empty;
            // -1 leaves the state combo box with no selection.
            MKDeliveryStateCb.SelectedIndex = -1;
            MKDeliveryZipTb.Text = String.Empty;
            MKDeliveryCountryTb.Text = String.Empty;
            MKDeliveryContactNameTb.Text = String.Empty;
            MKDeliveryPhoneTb.Text = String.Empty;
        }

        /// <summary>
        /// Uses the same prompt-then-copy flow as the MK checkbox, filling the CAB fields from the
        /// delivery address.
        /// </summary>
        private void CAB_SameAsShipToChkb_Checked(object sender, RoutedEventArgs e)
        {
            List<TextBox> CABFields = new List<TextBox>() { CAB_CustomerOrgNameTb, CAB_AddressLine1Tb,
                CAB_CityTb, CAB_ZipTb, CAB_CountryTb, CAB_CustomerNameTb, CAB_CustomerPhoneTb, CAB_CustomerEmailTb };

            bool fieldHasText = false;
            foreach (TextBox tb in CABFields)
            {
                if (tb.Text != String.Empty)
                {
                    fieldHasText = true;
                    break;
                }
            }

            if (fieldHasText)
            {
                var result = MessageBox.Show("Replace existing Customer Appreciation Box Information with the Purchase Delivery Information?", "Update Customer Appreciation Box Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    MatchCABDeliverAddressInfo();
                }
            }
            else
                MatchCABDeliverAddressInfo();
        }

        /// <summary>
        /// Unlike the MK checkbox, unchecking asks before clearing. Answering No keeps the CAB
        /// fields filled although the box is now unchecked.
        /// </summary>
        private void CAB_SameAsShipToChkb_Unchecked(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Clear the Customer Appreciation Box Information?", "Clear Customer Appreciation Box Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                CAB_CustomerOrgNameTb.Text = String.Empty;
                CAB_AddressLine1Tb.Text = String.Empty;
                CAB_AddressLine2Tb.Text = String.Empty;
                CAB_CityTb.Text = String.Empty;
                CAB_StateCb.SelectedIndex = -1;
                CAB_ZipTb.Text = String.Empty;
                CAB_CountryTb.Text = String.Empty;
                CAB_CustomerNameTb.Text = String.Empty;
                CAB_CustomerPhoneTb.Text = String.Empty;
                CAB_CustomerEmailTb.Text = String.Empty;
            }
        }

        private void ToggleHWCommand_Click(object sender, RoutedEventArgs e)
        {
            // Both the question and the dialog title come from the menu item's current header, so
            // the prompt names the action about to be taken.
            var result = MessageBox.Show(String.Format("Are you sure you want to {0}?", ToggleHWCommand.Header.ToString()), ToggleHWCommand.Header.ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // The flag lives on the main window. Both menu headers are updated to name the
                // next action, and the setting is saved through SavePMConfig; answering No changes
                // nothing.
                _MainWindow.HWAcceleration = !(_MainWindow.HWAcceleration);
                if (_MainWindow.HWAcceleration)
                {
                    ToggleHWCommand.Header = "Disable Hardware Acceleration";
                    _MainWindow.ToggleHWCommand.Header = "Disable Hardware Acceleration";
                }
                else
                {
                    ToggleHWCommand.Header = "Enable Hardware Acceleration";
                    _MainWindow.ToggleHWCommand.Header = "Enable Hardware Acceleration";
                }
                _MainWindow.SavePMConfig();
            }
        }

        /// <summary>
        /// Unchecks the points toggle button of every summary row, then empties PointsDictionary
        /// and resets the totals. With confirmation false the dialog is skipped and the reset
        /// always runs.
        /// </summary>
        private void ClearPoints(bool confirmation)
        {
            var result = MessageBoxResult.Yes;
            if (confirmation) result = MessageBox.Show(String.Format("Clear All Assigned Points?"), "Clear Points", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                List<ToggleButton> ButtonList = new List<ToggleButton>();
                // Each row in PurchaseSummaryStack is expected to be a StackPanel holding the
                // points toggle button at index 10. A StackPanel with fewer than eleven children
                // makes the Children[10] lookup throw.
                foreach (object obj in PurchaseSummaryStack.Children)
                {
                    if (obj is StackPanel && (obj as StackPanel).Children[10] is ToggleButton)
                    {
                        ToggleButton tb = (obj as StackPanel).Children[10] as ToggleButton;
                        // A row button's Tag holds a three-item list: the DesignTabInformation, a
                        // type string and a GUID value. tag[2] must be non-null and format as a
                        // GUID, or the Guid constructor throws; only the button itself is kept.
                        if (tb.Tag is List<object>)
                        {
                            List<object> tag = tb.Tag as List<object>;
                            DataStructures.DesignTabInformation DA_Tab = tag[0] as DataStructures.DesignTabInformation;
                            string sType = tag[1] as string;
                            Guid guid = new Guid(tag[2].ToString());
                            ButtonList.Add(tb);
                        }
                    }
                }

                // The buttons are gathered first and unchecked afterwards, so the walk over
                // Children is finished before any button state changes.
                foreach (ToggleButton tb in ButtonList)
                {
                    tb.IsChecked = false;
                    tb.UpdateLayout();
                }

                // Available points go back to the full total; for example, total "120" makes
                // available "120" and spent "0".
                PointsDictionary.Clear();
                PointsAvailableTb.Text = TotalPointsTb.Text;
                SpentPointsTb.Text = "0";
            }
        }

        /// <summary>
        /// Compares the raw text with "0", so an empty or whitespace total still reaches
        /// ClearPoints.
        /// </summary>
        private void ClearPointsCommand_Click(object sender, RoutedEventArgs e)
        {
            if (TotalPointsTb.Text != "0")
            {
                ClearPoints(true);
                // The summary is rebuilt after ClearPoints returns, whether or not the user
                // confirmed.
                CreatePurchaseSummary(true);
            }
            else
            {
                MessageBox.Show("There are no points to clear!");
            }
        }

        /// <summary>
        /// Takes the combination from GetBestPointsCombinationDictionary, unchecks every row's
        /// points button, then clicks the buttons of the rows in that combination and returns it.
        /// Returns null when the user declines, no points exist, or any points are already spent.
        /// </summary>
        private Dictionary<Guid, DataStructures.PointsData> AutoApplyPoints(bool confirmation)
        {
            var result = MessageBoxResult.Yes;
            if (confirmation) result = MessageBox.Show(String.Format("Automatically Apply Points?"), "Auto-Apply Points", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // TryParse leaves 0 on failure, so a non-numeric total reads as 0 and the whole
                // apply is skipped.
                int.TryParse(TotalPointsTb.Text.Trim(), out int totalPts);
                int.TryParse(PointsAvailableTb.Text.Trim(), out int avalPts);
                int.TryParse(SpentPointsTb.Text.Trim(), out int spntPts);
                double savingsDbl = StringHelper.Numbers.GetDoubleFromCurrency(SavingsTb.Text.Trim());

                // Runs only when there are points and none are spent, that is, when available
                // equals total. Example: total 100 with available 100 applies, while total 100
                // with available 40 returns null.
                if (totalPts > 0 && totalPts == avalPts)
                {
                    var result2 = MessageBoxResult.Yes;

                    if (result2 == MessageBoxResult.Yes)
                    {
                        // The combination is taken before any button or the dictionary is reset.
                        // Its keys are row GUIDs, matched below against each button's Tag.
                        Dictionary<Guid, DataStructures.PointsData> BestPointsCombo_Old = GetBestPointsCombinationDictionary();

                        //Clear all pertinent points button highlights on other designirs
                        List<ToggleButton> IndividualButtonList = new List<ToggleButton>();
                        List<ToggleButton> ButtonList = new List<ToggleButton>();
                        // Every tagged button goes into IndividualButtonList for unchecking; only
                        // those whose GUID is a key of the combination also go into ButtonList for
                        // re-applying.
                        foreach (object obj in PurchaseSummaryStack.Children)
                        {
                            if (obj is StackPanel && (obj as StackPanel).Children[10] is ToggleButton)
                            {
                                ToggleButton tb = (obj as StackPanel).Children[10] as ToggleButton;
                                if (tb.Tag is List<object>)
                                {
                                    List<object> tag = tb.Tag as List<object>;
                                    DataStructures.DesignTabInformation DA_Tab = tag[0] as DataStructures.DesignTabInformation;
                                    string sType = tag[1] as string;
                                    Guid guid = new Guid(tag[2].ToString());
                                    IndividualButtonList.Add(tb);
                                    if (BestPointsCombo_Old.ContainsKey(guid))
                                    {
                                        ButtonList.Add(tb);
                                    }
                                }
                            }
                        }

                        foreach (ToggleButton tb in IndividualButtonList)
                        {
                            tb.IsChecked = false;
                            tb.UpdateLayout();
                        }

                        // PointsDictionary and the totals are reset before the chosen buttons are
                        // clicked, so ClickPointsButton starts with all points available.
                        PointsDictionary.Clear();
                        PointsAvailableTb.Text = TotalPointsTb.Text;
                        // Here spent points are written as "$0.00", while ClearPoints writes "0".
                        SpentPointsTb.Text = "$0.00";

                        // Buttons are applied in Children order, the order in which rows appear in
                        // the summary.
                        foreach (ToggleButton tb in ButtonList)
                        {
                            ClickPointsButton(tb, false);
                        }
                        return BestPointsCombo_Old;
                    }
                }
            }
            return null;
        }

        private void AutoApplyPointsCommand_Click(object sender, RoutedEventArgs e)
        {
            // Confirmation is requested, and the returned combination is discarded; only the
            // button changes made by AutoApplyPoints matter here.
            if (TotalPointsTb.Text != "0")
                AutoApplyPoints(true);
            else
            {
                MessageBox.Show("There are no points to apply!");
            }
        }

        /// <summary>
        /// Calls GetBestPointsCombination(false) and, if that returns a non-empty list, returns the
        /// result of GetBestPointsCombination(true). Otherwise it returns null, as it also does
        /// when the user declines or total points parse to 0 or less.
        /// </summary>
        private List<DataStructures.PointsData> AutoSuggestPoints(bool confirmation)
        {
            var result = MessageBoxResult.Yes;
            if (confirmation) result = MessageBox.Show(String.Format("Automatically Suggest Points?"), "Auto-Suggest Points", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                int.TryParse(TotalPointsTb.Text.Trim(), out int totalPts);
                int.TryParse(PointsAvailableTb.Text.Trim(), out int avalPts);
                int.TryParse(SpentPointsTb.Text.Trim(), out int spntPts);
                double savingsDbl = StringHelper.Numbers.GetDoubleFromCurrency(SavingsTb.Text.Trim());

                //Check if there are Leftover Points
                if (totalPts > 0)
                {
                    List<DataStructures.PointsData> LeftoverPtCombo_Tmp = GetBestPointsCombination(false);
                    int leftoverPtVal = 0;
                    // A null or empty first result means no suggestion is made, and the method
                    // falls through to return null.
                    if (LeftoverPtCombo_Tmp != null && LeftoverPtCombo_Tmp.Count > 0)
                    {
                        foreach (DataStructures.PointsData pd in LeftoverPtCombo_Tmp)
                        {
                            leftoverPtVal += pd.PointValue;
                        }
                        return GetBestPointsCombination(true);
                    }
                }
            }
            return null;
        }

        private void AutoSuggestPointsCommand_Click(object sender, RoutedEventArgs e)
        {
            // Passes false, so no confirmation dialog appears; the suggested list is discarded by
            // this handler.
            if (TotalPointsTb.Text != "0")
                AutoSuggestPoints(false);
            else
            {
                MessageBox.Show("There are no points to suggest!");
            }
        }

        /// <summary>
        /// Shows or hides the claim controls for the claim user, then reconfigures layout, freight
        /// handling and colors for the selected index. Index 1 titles the window Warranty Claim,
        /// index 2 Goodwill, and index 0 clears the title; any other index changes nothing beyond
        /// the claim controls.
        /// </summary>
        private void cbPurchaseMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ClaimUserData != null && ClaimUserData.Active)
            {
                // && binds tighter than ||, so the controls show for a user with both Warranty and
                // Goodwill, or for any Admin; Warranty alone without Admin hides them. Nothing
                // changes here when ClaimUserData is null or inactive.
                if (ClaimUserData.Warranty && ClaimUserData.Goodwill || ClaimUserData.Admin)
                {
                    PurchaseModeStack.Visibility = Visibility.Visible;
                    AddClaimItemBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    PurchaseModeStack.Visibility = Visibility.Collapsed;
                    AddClaimItemBtn.Visibility = Visibility.Hidden;
                }
            }

            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                // The switch is skipped while FreightQuoteBtn is still null, as it is if the event
                // is raised before the window's named elements are assigned.
                if (cb != null && FreightQuoteBtn != null)
                {
                    switch (cb.SelectedIndex)
                    {
                        case (0):
                            // Mode 0 restores the regular freight buttons, hides the claim-only
                            // controls and passes a full set of explicit colors, so nothing is
                            // derived.
                            SpecialTitleLbl.Content = string.Empty;
                            SpecialTitleLbl.Foreground = Brushes.Black;
                            FreightQuoteBtn.Visibility = Visibility.Visible;
                            FreightCalcBtn.Visibility = Visibility.Visible;
                            GWFreightQuoteBtn.Visibility = Visibility.Hidden;
                            GWFreightCalcBtn.Visibility = Visibility.Hidden;
                            // This overrides the visibility set above for claim users, so
                            // AddClaimItemBtn is hidden in mode 0 for everyone.
                            AddClaimItemBtn.Visibility = Visibility.Hidden;
                            SetInterfaceColors("#FF466883", "#FF808080", "#FF555555", "#FF444444", "#FFBABABA", "#FFADD8E6", "#FFBABABA");
                            ToggleEstShipDateStack(false);
                            AdjShipDateStack.Visibility = Visibility.Collapsed;
                            OpenPartsInterfaceBtn.Visibility = Visibility.Hidden;
                            // The notes box is 744 wide here, versus 788 in the claim modes.
                            GeneralNotesTb.Width = 744;
                            InstallationAddressTab.Visibility = Visibility.Visible;
                            break;
                        case (1):
                            // If the installation address tab is selected, selection moves to the
                            // tab before it before the tab is collapsed. This relies on that tab
                            // having an index of at least 1.
                            TabItem tab = PurchaseTabControl.SelectedItem as TabItem;
                            if (tab != null && tab.Header.ToString() == "Installation Address")
                                PurchaseTabControl.SelectedIndex -= 1;

                            SpecialTitleLbl.Content = "Warranty Claim";
                            SpecialTitleLbl.Foreground = GraphicsHelper.Converter.GetBrushFromHexString("#FF09354D");
                            // Claim modes drop discount overrides and every freight value, so a
                            // quote or estimate from another mode does not carry over.
                            DiscountGWOverrideDictionary.Clear();
                            FreightTotalTb.Text = string.Empty;
                            _MainWindow.PurchaseData.FreightFinal = 0d;
                            _MainWindow.PurchaseData.FreightEstimate = 0d;
                            _MainWindow.PurchaseData.FQNumber = string.Empty;
                            AdjShipDateStack.Visibility = Visibility.Visible;
                            OpenPartsInterfaceBtn.Visibility = Visibility.Visible;
                            AddClaimItemBtn.Visibility = Visibility.Visible;

                            GeneralNotesTb.Width = 788;
                            InstallationAddressTab.Visibility = Visibility.Collapsed;
                            // The estimated ship date is copied into the second date box that
                            // ToggleEstShipDateStack(true) shows.
                            EstShipDateTb2.Text = EstShipDateTb.Text;
                            ClearInstallationAddressData();

                            ToggleEstShipDateStack(true);
                            // SetFreightQuoteBtn swaps the regular freight buttons for the GW ones
                            // and attaches their handlers.
                            SetFreightQuoteBtn();

                            // Only the command bar color is given, so SetInterfaceColors derives
                            // all the other colors from it.
                            SetInterfaceColors("#FF446F87", "", "", "", "", "", "");

                            // The summary is rebuilt after the mode settings change; mode 0 does
                            // not rebuild it here.
                            CreatePurchaseSummary(true);
                            break;
                        case (2):
                            TabItem tab2 = PurchaseTabControl.SelectedItem as TabItem;
                            if (tab2 != null && tab2.Header.ToString() == "Installation Address")
                                PurchaseTabControl.SelectedIndex -= 1;

                            // Goodwill follows the same steps as the warranty claim case,
                            // differing only in title, title color and command bar color.
                            SpecialTitleLbl.Content = "Goodwill";
                            DiscountGWOverrideDictionary.Clear();
                            SpecialTitleLbl.Foreground = Brushes.DarkGreen;
                            FreightTotalTb.Text = string.Empty;
                            _MainWindow.PurchaseData.FreightFinal = 0d;
                            _MainWindow.PurchaseData.FreightEstimate = 0d;
                            _MainWindow.PurchaseData.FQNumber = string.Empty;
                            AdjShipDateStack.Visibility = Visibility.Visible;
                            OpenPartsInterfaceBtn.Visibility = Visibility.Visible;
                            AddClaimItemBtn.Visibility = Visibility.Visible;

                            GeneralNotesTb.Width = 788;
                            InstallationAddressTab.Visibility = Visibility.Collapsed;
                            EstShipDateTb2.Text = EstShipDateTb.Text;
                            ClearInstallationAddressData();

                            ToggleEstShipDateStack(true);
                            SetFreightQuoteBtn();

                            // Derived colors for this case: #FF708B65 is R 112, G 139, B 101,
                            // which gives a top bar of 52,79,41 and a window background of
                            // 212,239,201.
                            SetInterfaceColors("#FF708B65", "", "", "", "", "", "");

                            CreatePurchaseSummary(true);
                            break;
                    }//end switch
                }//end if null
            }
        }

        /// <summary>
        /// Clears the installation address fields and then the installer fields through
        /// ClearInstallerFields; it is called when switching into a claim mode.
        /// </summary>
        private void ClearInstallationAddressData()
        {
            InstallLocationNameTb.Text = string.Empty;
            InstallAddressLine1Tb.Text = string.Empty;
            InstallAddressLine2Tb.Text = string.Empty;
            InstallCityTb.Text = string.Empty;
            InstallStateCb.SelectedIndex = -1;
            InstallZipTb.Text = string.Empty;
            InstallCountryTb.Text = string.Empty;
            InstallContactNameTb.Text = string.Empty;
            InstallPhoneTb.Text = string.Empty;

            ClearInstallerFields();
        }

        private void ToggleEstShipDateStack(bool isClaim)
        {
            // Claim mode hides the regular delivery stack, the shipping preferences and the second
            // project notes box, and shows the second delivery stack. Hidden keeps their layout
            // space, unlike Collapsed.
            if (isClaim)
            {
                OrderDeliveryStack1.Visibility = Visibility.Hidden;
                ShippingPrefStack.Visibility = Visibility.Hidden;
                ProjectInfoNotesTb2.Visibility = Visibility.Hidden;
                OrderDeliveryStack2.Visibility = Visibility.Visible;
            }
            else
            {
                OrderDeliveryStack1.Visibility = Visibility.Visible;
                ShippingPrefStack.Visibility = Visibility.Visible;
                ProjectInfoNotesTb2.Visibility = Visibility.Visible;
                OrderDeliveryStack2.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Does nothing when the command bar color is empty. Each other empty argument falls back
        /// to a color derived from the command bar: the status bar uses the same color, the top bar
        /// and discounts label are darkened by 60 and 80 per channel, the background is lightened
        /// by 100, and the version and size text by 60. The top bar and discounts label, like the
        /// version and size text, take argument colors only as a pair, when both are non-empty.
        /// </summary>
        private void SetInterfaceColors(string PMCommandBarClr, string StatusStackClr, string TopBarStackClr, string DiscountsLblClr, string BackgroundClr, string AppVersionTbClr, string WindowSizeTxtClr)
        {
            if (PMCommandBarClr != String.Empty)
            {
                PMCommandBar.Background = GraphicsHelper.Converter.GetBrushFromHexString(PMCommandBarClr);
                // The command bar brush is read back as a System.Drawing.Color so its channels can
                // be shifted, and WPF Color.FromRgb builds the derived brushes.
                System.Drawing.Color clr = GraphicsHelper.Converter.Convert_Brush_To_Color(PMCommandBar.Background);

                if (StatusStackClr != String.Empty)
                    StatusStack.Background = GraphicsHelper.Converter.GetBrushFromHexString(StatusStackClr);
                else
                    StatusStack.Background = GraphicsHelper.Converter.GetBrushFromHexString(PMCommandBarClr);
                if (TopBarStackClr != String.Empty && DiscountsLblClr != String.Empty)
                {
                    TopBarStack.Background = GraphicsHelper.Converter.GetBrushFromHexString(TopBarStackClr);
                    DiscountsLbl.Background = GraphicsHelper.Converter.GetBrushFromHexString(DiscountsLblClr);
                }
                else
                {
                    // Each channel is reduced and clamped at 0, so the byte conversion cannot
                    // fail. Example: #FF446F87 is 68,111,135, and minus 60 gives 8,51,75.
                    byte Red = Convert.ToByte(clr.R - 60 >= 0 ? clr.R - 60 : 0);
                    byte Green = Convert.ToByte(clr.G - 60 >= 0 ? clr.G - 60 : 0);
                    byte Blue = Convert.ToByte(clr.B - 60 >= 0 ? clr.B - 60 : 0);

                    Brush clr1 = new SolidColorBrush(Color.FromRgb(Red, Green, Blue));
                    TopBarStack.Background = clr1;

                    // Darkened by 80 with the same clamp: 68,111,135 gives 0,31,55, since 68-80
                    // falls below 0.
                    byte Red2 = Convert.ToByte(clr.R - 80 >= 0 ? clr.R - 80 : 0);
                    byte Green2 = Convert.ToByte(clr.G - 80 >= 0 ? clr.G - 80 : 0);
                    byte Blue2 = Convert.ToByte(clr.B - 80 >= 0 ? clr.B - 80 : 0);
                    Brush clr2 = new SolidColorBrush(Color.FromRgb(Red2, Green2, Blue2));
                    DiscountsLbl.Background = clr2;
                }

                if (BackgroundClr != String.Empty)
                {
                    this.Background = GraphicsHelper.Converter.GetBrushFromHexString(BackgroundClr);
                }
                else
                {
                    // Lightened by 100 and clamped at 255: 68,111,135 gives 168,211,235.
                    byte Red3 = Convert.ToByte(clr.R + 100 <= 255 ? clr.R + 100 : 255);
                    byte Green3 = Convert.ToByte(clr.G + 100 <= 255 ? clr.G + 100 : 255);
                    byte Blue3 = Convert.ToByte(clr.B + 100 <= 255 ? clr.B + 100 : 255);

                    Brush clr3 = new SolidColorBrush(Color.FromRgb(Red3, Green3, Blue3));
                    this.Background = clr3;
                }

                if (AppVersionTbClr != String.Empty && WindowSizeTxtClr != String.Empty)
                {
                    AppVersionTb.Foreground = GraphicsHelper.Converter.GetBrushFromHexString(AppVersionTbClr);
                    WindowSizeTb.Foreground = GraphicsHelper.Converter.GetBrushFromHexString(WindowSizeTxtClr);
                }
                else
                {
                    // Lightened by 60 with the same clamp: 68,111,135 gives 128,171,195, which
                    // both text foregrounds share.
                    byte Red4 = Convert.ToByte(clr.R + 60 <= 255 ? clr.R + 60 : 255);
                    byte Green4 = Convert.ToByte(clr.G + 60 <= 255 ? clr.G + 60 : 255);
                    byte Blue4 = Convert.ToByte(clr.B + 60 <= 255 ? clr.B + 60 : 255);

                    Brush clr4 = new SolidColorBrush(Color.FromRgb(Red4, Green4, Blue4));
                    AppVersionTb.Foreground = clr4;
                    WindowSizeTb.Foreground = clr4;
                }
            }
        }

        /// <summary>
        /// Switches to the GW freight buttons. Each handler is removed before being added, so
        /// repeated mode switches leave exactly one subscription; removing a handler that is not
        /// attached does nothing.
        /// </summary>
        private void SetFreightQuoteBtn()
        {
            FreightQuoteBtn.Visibility = Visibility.Hidden;
            FreightCalcBtn.Visibility = Visibility.Hidden;
            GWFreightQuoteBtn.Visibility = Visibility.Visible;
            GWFreightCalcBtn.Visibility = Visibility.Visible;

            GWFreightQuoteBtn.Click -= GWFreightQuoteBtn_Click;
            GWFreightQuoteBtn.Click += GWFreightQuoteBtn_Click;

            GWFreightCalcBtn.Click -= GWFreightCalcBtn_Click;
            GWFreightCalcBtn.Click += GWFreightCalcBtn_Click;
        }

        /// <summary>
        /// Recalcuate Freight Event Click
        /// </summary>
        private void GWFreightCalcBtn_Click(object sender, RoutedEventArgs e)
        {
            //Get Purchase Detail Info for Estimating Weight 
            List<DataStructures.PurchasesDetailExt> PurchaseDetails = CreatePurchaseDetails();

            //Reset FreightTotalTB, clear FQ info and set RealFreight calc and Output to $0.00
            FreightTotalTb.Text = string.Empty;
            _MainWindow.PurchaseData.FreightFinal = 0;
            _MainWindow.PurchaseData.FreightEstimate = 0;
            _MainWindow.PurchaseData.FQNumber = string.Empty;
            // The total box is set light blue here, while the manual amount path in
            // GWFreightQuoteBtn_Click sets it to light green #FFB3FCB3.
            FreightTotalTb.Background = Brushes.LightBlue;

            if (_MainWindow.PurchaseData.FreightFinal == 0 && _MainWindow.PurchaseData.FQNumber == string.Empty)
            {
                // Recalculates from the retail total parsed out of RetailPriceTotalTb, passing
                // FreightCalcBtn and FreightTotalTb to FreightCalculation.
                double RetailPrice = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                FreightCalculation(RetailPrice, FreightCalcBtn, FreightTotalTb);
            }
            else
            {
                //Prompt (already having a freight Q
                string msg = string.Format("Re-calculate freight?", _MainWindow.PurchaseData.FQNumber);
                var result = MessageBoxResult.None;
                // While _Submitting is set, the question is skipped and treated as Yes.
                if (!_Submitting)
                {
                    result = MessageBox.Show(msg, "Re-calculate Freight", MessageBoxButton.YesNo, MessageBoxImage.Question);
                }
                else
                    result = MessageBoxResult.Yes; //No Message Box when Submitting Purchases

                if (result == MessageBoxResult.Yes)
                {
                    //Reset FreightTotalTB, clear FQ info and set RealFreight calc and Output to $0.00
                    _MainWindow.PurchaseData.FreightEstimate = 0;
                    _MainWindow.PurchaseData.FreightFinal = 0;
                    _MainWindow.PurchaseData.FQNumber = string.Empty;

                    double RetailPrice = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                    if (FreightTotalTb != null) FreightTotalTb.Text = "Call";
                    FreightCalcBtn.ToolTip = null;
                    FreightCalculation(RetailPrice, FreightCalcBtn, FreightTotalTb);
                }
                else
                {
                    // Keeping the existing quote shows FreightFinal as currency again and puts the
                    // quote number in the button tooltip.
                    FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_MainWindow.PurchaseData.FreightFinal);
                    FreightCalcBtn.ToolTip = string.Format("Freight Quote {0} applied", _MainWindow.PurchaseData.FQNumber);
                }
            }
        }

        /// <summary>
        /// Enter Freight Quote Amount Event Click.
        /// </summary>
        private void GWFreightQuoteBtn_Click(object sender, RoutedEventArgs e)
        {
            //Get Fright Quote Amount
            List<DataStructures.FieldType> QuoteFld = new List<DataStructures.FieldType>()
            {
                new DataStructures.FieldType()
                {
                    // This name is the key used to read the value back from upwin.Fields after the
                    // dialog closes, so the two must match.
                    Name = "FreightAmount",
                    Description = "Freight Amount",
                    FieldWidth = 150,
                    ReadOnly = false,
                    Value = string.Empty
                }
            };
            Helpers.UserPromptWindow upwin = new PurchaseManager.UI.Helpers.UserPromptWindow("Enter Freight Amount", QuoteFld, false, true);
            // ShowDialog blocks until the prompt closes, and Cancel is read only after that.
            upwin.ShowDialog();
            if (!upwin.Cancel)
            {
                string input = upwin.Fields["FreightAmount"].Value;
                // TryParse leaves quote at 0 when the text is not a plain number. Default number
                // styles reject a currency symbol, so "$50" is stored as a manual amount of 0,
                // while "50" gives 50.
                double.TryParse(input, out double quote);
                // Any non-empty text, even unparsable, is treated as a manual amount; only empty
                // text takes the auto branch.
                if (input != string.Empty)
                {
                    //Set formatted freight quote
                    FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(quote);

                    //Set CostPriceTotalTb with CostPrice and FreightTotal for TCSC
                    double costPDBL = StringHelper.Numbers.GetDoubleFromCurrency(CostPriceTotalTb.Text.Trim());
                    // Example: a cost total of $100.00 and a quote of 25 give $125.00.
                    CostPriceFreightTotalTb.Text = PurchaseManager.Utilities.StringUtilities.ConvertToCurrencyText(costPDBL + quote);

                    //Set Tooltip
                    GWFreightQuoteBtn.ToolTip = String.Format("Shipping based on the manually entered Freight Amount");

                    //Assign _MainWindow.PurchaseData.FreightFinal and clear Freight Estimate
                    _MainWindow.PurchaseData.FreightFinal = quote;
                    //Calc Freight Estimate just for enumerating Category 2 or 3 for purchase data base
                    double RetailPrice = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                    // An estimate is still computed from the retail total, even though the manual
                    // amount becomes the final freight.
                    _MainWindow.PurchaseData.FreightEstimate = FreightCalculationFunction(RetailPrice);
                    // A non-empty FQNumber goes with a manual amount, while the blank branch
                    // leaves it empty.
                    _MainWindow.PurchaseData.FQNumber = "000000";
                }
                else //Blank = Auto-Calc Freight
                {
                    // Blank input sets the freight to $0.00 and the cost-with-freight total to the
                    // cost total alone.
                    FreightTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(0);

                    double costPDBL = StringHelper.Numbers.GetDoubleFromCurrency(CostPriceTotalTb.Text.Trim());
                    CostPriceFreightTotalTb.Text = PurchaseManager.Utilities.StringUtilities.ConvertToCurrencyText(costPDBL);

                    GWFreightQuoteBtn.ToolTip = null;

                    //Assign _MainWindow.PurchaseData.FreightFinal and clear Freight Estimate
                    _MainWindow.PurchaseData.FreightFinal = 0;
                    //Calc Freight Estimate just for enumerating Category 2 or 3 for purchase data base
                    double RetailPrice = PurchaseManager.Utilities.StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                    _MainWindow.PurchaseData.FreightEstimate = FreightCalculationFunction(RetailPrice);
                    _MainWindow.PurchaseData.FQNumber = string.Empty;
                }
                //Set FreightTotalTb Color
                FreightTotalTb.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFB3FCB3");
            }
        }

        private void OpenPartsInterfaceBtn_Click(object sender, RoutedEventArgs e)
        {

            // Opens the ManageParts dialog only when UserClass, upper-cased, equals the literal
            // here and ManagePurchaseParts is positive. Any other user gets no response.
            if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN" && _MainWindow.UserPermissions.ManagePurchaseParts > 0)
            {
                WaitBorder.Visibility = Visibility.Visible;
                // The brief sleep blocks the UI thread. The Invoke at ContextIdle then lets queued
                // work of higher priority, such as rendering, run first, so the wait border can be
                // drawn before the dialog is built.
                Thread.Sleep(15);
                this.Dispatcher.Invoke(() =>
                {
                    bool On = false;
                    // Only permission value 1 sets On to true; any other positive value opens the
                    // dialog with On false.
                    if (_MainWindow.UserPermissions.ManagePurchaseParts == 1) On = true;
                    Forms.ManageParts mpWin = new Forms.ManageParts(_MainWindow, On, false);
                    // The wait border is hidden before ShowDialog, since ShowDialog does not
                    // return until the dialog closes.
                    WaitBorder.Visibility = Visibility.Hidden;
                    mpWin.ShowDialog();
                }, System.Windows.Threading.DispatcherPriority.ContextIdle);

            }
        }
    }
}
