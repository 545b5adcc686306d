/*
 * Applies and removes promo codes on a purchase in this window, adds claim items, and opens lookup
 * windows for active promo codes, part quotes and pending approvals. ApplyPromoCode asks for or
 * receives a code, loads it with GALMELIN_Operations, and checks that it is unused, within its
 * date range, and matches the purchase's company, project name and project number. It then checks
 * that the code's line-item quantities equal the purchase's. Next it walks the purchase summary
 * rows and calls ApplyPromoCodeToLineItem on each, which writes discounts into
 * _MainWindow.PurchasesDesignTabDictionary. The applied code is tracked in _PromoCodeApplied and
 * _AppliedPromoCodes, and ClearPromoCodes resets these fields and the design-tab discounts
 * together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI;

/// <summary>
///     Interaction logic for PurchaseManagerWindow.xaml
/// </summary>
public partial class PurchaseManagerWindow : Window
{
    /// <summary>
    /// Builds a claim line item: a parent PartsTableExt with part number CLAIM, zero price and
    /// quantity 1, plus one sub item for each LineItem field the prompt returns. It then registers
    /// the parent line and each sub line in the purchase.
    /// </summary>
    private void AddClaimItemBtn_Click(object sender, RoutedEventArgs e)
    {
        // Only users whose class upper-cases to QUAVIVAN and who have a positive
        // ManagePurchaseParts permission can add claim items; anyone else clicking gets no
        // feedback at all.
        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN" && _MainWindow.UserPermissions.ManagePurchaseParts > 0)
        {
            var UserPromptFieldTypes = new List<FieldType>
            {
                new()
                {
                    Name = "ClaimItemDescription", Description = "Description", FieldWidth = 250,
                    ReadOnly = false, Value = string.Empty
                }
            };

            // The dialog starts with the single description field. Any further fields whose keys
            // contain LineItem, Qty or Color come back in upw.Fields and are handled in the three
            // passes below.
            var upw = new UserPromptWindow("Add Claim Item", UserPromptFieldTypes, false, true, true);
            upw.ShowDialog();

            // A cancelled dialog, or one that returns no fields, leaves the purchase unchanged.
            if (!upw.Cancel)
                if (upw.Fields.Count > 0)
                {
                    // The description comes from the first entry in upw.Fields. The ItemID
                    // assigned here is temporary and is replaced by the ID that
                    // CreatePartsLineItem returns.
                    var CompoundParts = new PartsTableExt
                    {
                        ItemID = Guid.NewGuid(),
                        PartNumber = "CLAIM",
                        Description = upw.Fields.First().Value.Value, // Extract Name
                        Qty = 1,
                        Price = 0,
                        Category = "ClaimItem"
                    };
                    // Sub items are keyed by their base field name, so the quantity and colour
                    // passes can find the entry their field belongs to.
                    Dictionary<string, PurchasesPartsDetailExt>
                        lstPurchasesPartsDetailExt = new();
                    foreach (var itemData in upw.Fields)
                    {
                        // First pass: only plain LineItem keys, without Qty or Color, create sub
                        // items. Each starts with quantity 1 and the field's text as its
                        // description.
                        if (!itemData.Key.Contains("LineItem")) continue;

                        if (itemData.Key.Contains("Qty")) continue;

                        if (itemData.Key.Contains("Color")) continue;

                        PurchasesPartsDetailExt pppde = new()
                        {
                            Name = itemData.Key,
                            ParentPartID = CompoundParts.ItemID.ToString(),
                            GUID = Guid.NewGuid(),
                            Description = itemData.Value.Value,
                            Qty = 1
                        };

                        // A repeated base name keeps the first sub item created for it.
                        if (!lstPurchasesPartsDetailExt.ContainsKey(pppde.Name))
                            lstPurchasesPartsDetailExt.Add(pppde.Name, pppde);
                    }

                    // Second pass: for a key such as LineItem1Qty with value "3", removing "Qty"
                    // gives LineItem1, and that sub item's quantity becomes 3. A Qty field with no
                    // matching base entry is ignored.
                    foreach (var itemData in upw.Fields)
                    {
                        if (!itemData.Key.Contains("LineItem")) continue;

                        if (!itemData.Key.Contains("Qty")) continue;

                        if (itemData.Key.Contains("Color")) continue;

                        var intQty = 0;
                        // int.TryParse leaves intQty at 0 when the text is not a whole number, so
                        // an unreadable quantity sets the sub item to 0 rather than keeping its
                        // default of 1.
                        int.TryParse(itemData.Value.Value, out intQty);
                        var Name = itemData.Key.Replace("Qty", "");
                        if (lstPurchasesPartsDetailExt.ContainsKey(Name))
                            lstPurchasesPartsDetailExt[Name].Qty = intQty;
                    }

                    // Third pass: for a key such as LineItem1Color, removing "Color" finds
                    // LineItem1 and sets its Color to the field's text.
                    foreach (var itemData in upw.Fields)
                    {
                        if (!itemData.Key.Contains("LineItem")) continue;

                        if (itemData.Key.Contains("Qty")) continue;

                        if (!itemData.Key.Contains("Color")) continue;

                        var Name = itemData.Key.Replace("Color", "");
                        if (lstPurchasesPartsDetailExt.ContainsKey(Name))
                            lstPurchasesPartsDetailExt[Name].Color = itemData.Value.Value;
                    }

                    // Sub items are attached only after all three passes, so each one already has
                    // its final quantity and colour.
                    foreach (var item in lstPurchasesPartsDetailExt.Values)
                        CompoundParts.SubItemsExt.Add(item);

                    // The parent must be created first, because its returned ID is both the
                    // dictionary key and the parent ID passed to each sub line below.
                    var NewParentGUID = CreatePartsLineItem(CompoundParts, false);
                    CompoundParts.ItemID = NewParentGUID;
                    _MainWindow.PurchasesPartsDictionary.Add(CompoundParts.ItemID.ToString(), CompoundParts);

                    // Each sub item gets its own line under the parent's new ID.
                    var Fixture = true;
                    if (Fixture)
                        foreach (var SubItem in CompoundParts.SubItemsExt)
                            CreateSubPartsLineItem(1, SubItem, CompoundParts.ItemID, true);
                }
        }
    }

    /// <summary>
    /// Undoes an applied promo code by setting every design tab's Discount to 0 and its PromoCode
    /// to empty. It also empties both promo-code tracking fields and releases the lockdown that
    /// ApplyPromoCodeToLineItem turned on. The caller is responsible for rebuilding the summary
    /// afterwards.
    /// </summary>
    private void ClearPromoCodes()
    {
        foreach (var DesignGuid in _MainWindow.PurchasesDesignTabDictionary.Keys)
        {
            _MainWindow.PurchasesDesignTabDictionary[DesignGuid].Discount = 0;
            _MainWindow.PurchasesDesignTabDictionary[DesignGuid].PromoCode = string.Empty;
        }

        _PromoCodeApplied = string.Empty;
        _AppliedPromoCodes.Clear();
        TogglePromoCodeLockdown(false);
    }

    /// <summary>
    /// Returns true only when the code's line-item quantities match the purchase and the summary
    /// rows have been walked. Removing a code, cancelling the prompt, an unknown code, a used code,
    /// a mismatch, or a code with no line items all return false. PROMOCODE is used as given when
    /// it is not empty; otherwise the user is prompted for a code.
    /// </summary>
    private bool ApplyPromoCode(string PROMOCODE)
    {
        // 2022-03-01 Changes - PromoCode may only be applied to the whole purchase
        var PromoCodeChecked = string.Empty;

        // When a code is already applied, this call only offers to remove it. A new code can be
        // entered on the next call.
        if (_PromoCodeApplied != string.Empty)
        {
            var _str = string.Format("A Promo Code has already been applied to this purchase.\n" +
                                     "Would you like to remove the Promo Code from this purchase?");
            var mbr = MessageBox.Show(_str, "Remove Promo Code", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (mbr == MessageBoxResult.Yes)
            {
                // The code is copied before ClearPromoCodes empties _PromoCodeApplied, so the
                // confirmation message can still show it.
                PromoCodeChecked = _PromoCodeApplied;
                ClearPromoCodes();
                // Rebuilds the summary so the cleared discounts appear on screen.
                CreatePurchaseSummary(true);
                MessageBox.Show(string.Format("The Promo Code:\n" +
                                              "{0}\n" +
                                              "has been removed from this purchase.\n\n" +
                                              "Press the [Apply Promo Code] button again to " +
                                              "apply a new Promo Code.", PromoCodeChecked),
                    "Promo Codes Removed");
            }
        }
        else
        {
            var PromoCode = string.Empty;
            if (PROMOCODE == string.Empty)
            {
                var UserPromptFieldTypes = new List<FieldType>
                {
                    new()
                    {
                        Name = "PromoCode", Description = "Promo Code", FieldWidth = 250, ReadOnly = false,
                        Value = string.Empty
                    }
                };

                var upw = new UserPromptWindow("Enter Promo Code", UserPromptFieldTypes, false, true);
                upw.ShowDialog();

                // If the prompt is cancelled, PromoCode stays empty, the lookup below is skipped,
                // and the method returns false without a message.
                if (!upw.Cancel) PromoCode = upw.Fields["PromoCode"].Value;
            }
            else
            {
                PromoCode = PROMOCODE;
            }

            if (PromoCode != string.Empty)
            {
                // A null result means no matching record was found, which leads to the
                // invalid-code message further down.
                var PC = GALMELIN_Operations.GetPromoCodeByPromoCode("PromoCodes", PromoCode);
                // CompanyAbbrev is used only in the detailed company-mismatch message; the
                // comparison itself uses DistCompanyAbbrevTb.
                var CompanyAbbrev =
                    cbDistributors.SelectedIndex != -1
                        ? cbDistributors.Items[cbDistributors.SelectedIndex].ToString()
                        : _MainWindow.UserInformation.Company_Name;
                if (PC != null)
                {
                    // Ensure that due to python, the date hasn't already been used
                    var Error = string.Empty;
                    // The code counts as unused only when DateUsed, UsedBy and DateExpired are
                    // each empty or "---". If any one of them holds other text, the code goes to
                    // the already-applied branch.
                    if ((PC.DateUsed == string.Empty || PC.DateUsed == "---") &&
                        (PC.UsedBy == string.Empty || PC.UsedBy == "---") &&
                        (PC.DateExpired == string.Empty || PC.DateExpired == "---"))
                    {
                        // Ensure that the Promo Code is current and valid. Can't be expired, must be for the customer's company
                        // and the Project Name must match
                        if (DistCompanyAbbrevTb.Text.ToUpper() != PC.CompanyAbbrev.ToUpper())
                        {
                            // QUAVIVAN-class users see the values that differ; all other users see
                            // a general message.
                            if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                Error += string.Format(
                                    "The Company Name indicated in the Promo Code ({0}) does not match the Company Name associated with this Purchase\n({1}).\n",
                                    PC.CompanyAbbrev.ToUpper(),
                                    string.Format("{0} [{1}]", CompanyAbbrev,
                                        DistCompanyAbbrevTb.Text.Trim()));
                            else
                                Error +=
                                    "The Company Name indicated in the Promo Code does not match the Company Name associated with this Purchase.\n";
                        }

                        // Don't assume the proper date format "YYYY-MM-DD" - the FromDate field may hold
                        // dates such as "Dec 07, 2022"
                        if (PC.FromDate != string.Empty && PC.FromDate != "---" && PC.ToDate != string.Empty &&
                            PC.ToDate != "---")
                        {
                            // Both dates are parsed with en-US culture, so month-name forms are
                            // accepted as well as numeric forms. The range check runs only when
                            // both dates are present and neither is "---".
                            var FromDate = DateTime.Parse(PC.FromDate,
                                CultureInfo.GetCultureInfo("en-us"));
                            var ToDate = DateTime.Parse(PC.ToDate,
                                CultureInfo.GetCultureInfo("en-us"));
                            // The date range is measured against the database server's date, not
                            // the local clock, with the time of day removed.
                            var ServerDateTime = GALMELIN_Operations.GetSQLServerTime();
                            var ServerDate =
                                ServerDateTime.Date;
                            var IsExpired = false;
                            var FromDiff = (FromDate - ServerDate).TotalDays;
                            var ToDiff = (ToDate - ServerDate).TotalDays;
                            // A code counts as expired before its start date and also on its end
                            // date itself. If ToDate is the server date, ToDiff is 0, so the code
                            // is expired; if FromDate is tomorrow, FromDiff is 1, so the code is
                            // also treated as expired.
                            if (FromDiff > 0 || ToDiff <= 0) IsExpired = true;

                            if (IsExpired && _MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                Error += string.Format(
                                    "The Promo Code ({0}) expired on {1} ({2}-{1}). Please contact Quavivan Systems to renew the Promo Code or to be issued a new one.\n",
                                    PC.PromoCode, ToDate.ToShortDateString(), FromDate.ToShortDateString());
                            else if (IsExpired &&
                                     _MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
                                Error += string.Format(
                                    "The Promo Code ({0}) has expired. Please contact Quavivan Systems to renew the Promo Code or to be issued a new one.\n",
                                    PC.PromoCode);
                        }

                        // Names and numbers are compared after upper-casing, so differences in
                        // letter case do not count as mismatches, but extra spaces do.
                        if (ProjectNameTb.Text.ToUpper() != PC.ProjectName.ToUpper())
                        {
                            if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                Error += string.Format(
                                    "The Project Name indicated in the Promo Code ({0}) does not match the Project Name associated with this Purchase ({1}).\n",
                                    PC.ProjectName, ProjectNameTb.Text);
                            else
                                Error +=
                                    "The Project Name indicated in the Promo Code does not match the Project Name associated with this Purchase.\n";
                        }

                        if (ProjectNumberTb.Text.ToUpper() != PC.ProjectNum.ToUpper())
                        {
                            if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                Error += string.Format(
                                    "The Project Number indicated in the Promo Code ({0}) does not match the Project Number associated with this Purchase ({1}).\n",
                                    PC.ProjectNum, ProjectNumberTb.Text);
                            else
                                Error +=
                                    "The Project Number indicated in the Promo Code does not match the Project Number associated with this Purchase.\n";
                        }

                        // Ensure that we're only dealing with a PromoCode with line items
                        if (PC.PromoLineItems.Count > 0)
                        {
                            // Obtain the CURRENT line item quantities
                            var qty_by_stack = PopulateDesignTabByStack();
                            // The quantities are rebuilt from the current design tabs right now,
                            // so edits made since the last summary are included.
                            var (design_tab_info, _) =
                                GetPurchaseLineItems(true, qty_by_stack, false);

                            // Each Structure row counts once per StructureNumber. Every other row
                            // adds Qty plus QtyOverride per component part number. For example,
                            // two rows that each hold part P with Qty 2 and QtyOverride 1 give P a
                            // total of 6.
                            Dictionary<string, int> PurchasePriceQuantities = new();
                            foreach (var dti in design_tab_info)
                                if (dti.ProductType == "Structure")
                                {
                                    if (!PurchasePriceQuantities.ContainsKey(dti.StructureNumber))
                                        PurchasePriceQuantities.Add(dti.StructureNumber, 1);
                                }
                                else
                                {
                                    foreach (var components in dti.DesignTabComponentList)
                                        if (!PurchasePriceQuantities.ContainsKey(
                                                components.Value.PartNumber))
                                            PurchasePriceQuantities.Add(components.Value.PartNumber,
                                                components.Value.Qty + components.Value.QtyOverride);
                                        else
                                            PurchasePriceQuantities[components.Value.PartNumber] +=
                                                components.Value.Qty + components.Value.QtyOverride;
                                }

                            // Turn the list of promocode price items into a dictionary (by number)
                            Dictionary<string, (int, string, string)> PromoItemNumbers = new();
                            // Repeated item numbers in the promo code add their quantities
                            // together and keep the first entry's percent and amount. For example,
                            // two lines for item S with quantities 1 and 2 become (3, first
                            // percent, first amount).
                            foreach (var plis in PC.PromoLineItems)
                                if (!PromoItemNumbers.ContainsKey(plis.ItemNumber))
                                    PromoItemNumbers.Add(plis.ItemNumber,
                                        (plis.ItemQty, plis.ItemDiscountPercent, plis.ItemDiscountAmount));
                                else
                                    PromoItemNumbers[plis.ItemNumber] =
                                        (PromoItemNumbers[plis.ItemNumber].Item1 + plis.ItemQty,
                                            PromoItemNumbers[plis.ItemNumber].Item2,
                                            PromoItemNumbers[plis.ItemNumber].Item3);

                            // Ensure that the QUANTITIES match the promotional line items
                            Dictionary<string, int> PromoLineItemHasMoreQtyThanPurchaseQty = new();
                            Dictionary<string, int> PurchaseItemIsMissingFromPromoQtyList = new();
                            var MismatchedItem = string.Empty;

                            var lstPromoCodePriceItemNames = new List<string>();
                            // Pricing names for the promo items, used only to size the description
                            // column of the per-item text below.
                            foreach (var PriceCodeDesc in PromoItemNumbers)
                            {
                                var PriceCodeDescription = string.Empty;
                                if (_MainWindow.PD_Pricing.ContainsKey(PriceCodeDesc.Key))
                                {
                                    PriceCodeDescription = _MainWindow.PD_Pricing[PriceCodeDesc.Key].Name;
                                    lstPromoCodePriceItemNames.Add(PriceCodeDescription);
                                }
                            }

                            // Each promo item is placed in one of three groups: its quantity
                            // differs from the purchase, it is absent from the purchase, or it
                            // matches. Purchase items that the promo code does not list are never
                            // checked.
                            foreach (var PromoLineItem in PromoItemNumbers)
                            {
                                var PriceCodeDescription = string.Empty;
                                if (_MainWindow.PD_Pricing.ContainsKey(PromoLineItem.Key))
                                    PriceCodeDescription = _MainWindow.PD_Pricing[PromoLineItem.Key].Name;

                                // The quantities must be exactly equal; a purchase quantity that
                                // is larger or smaller than the promo quantity both count as a
                                // mismatch.
                                if (PurchasePriceQuantities.ContainsKey(PromoLineItem.Key) &&
                                    PurchasePriceQuantities[PromoLineItem.Key] != PromoLineItem.Value.Item1)
                                {
                                    PromoLineItemHasMoreQtyThanPurchaseQty.Add(PromoLineItem.Key,
                                        PromoLineItem.Value.Item1);
                                }
                                else if (!PurchasePriceQuantities.ContainsKey(PromoLineItem.Key))
                                {
                                    PurchaseItemIsMissingFromPromoQtyList.Add(PromoLineItem.Key,
                                        PromoLineItem.Value.Item1);
                                }
                                else
                                {
                                    var sItem = string.Format("[Promo Qty: {0} = Purchase Qty {1}]",
                                        PromoLineItem.Value, PurchasePriceQuantities[PromoLineItem.Key]);

                                    var _strlx = lstPromoCodePriceItemNames.ToList();
                                    // Column widths come from the longest item number and the
                                    // longest pricing name, so the rows line up in a monospaced
                                    // display.
                                    var _imax = Utilities.Utilities.GetMaxCharacters(PromoItemNumbers.Keys.ToList());
                                    var _dmax = Utilities.Utilities.GetMaxCharacters(_strlx);

                                    var ErrorItem = string.Format("{0,-15} {1,-30} {2,-35}",
                                        Utilities.Utilities.TruncateText(PromoLineItem.Key, _imax),
                                        Utilities.Utilities.TruncateText(PriceCodeDescription, _dmax), Utilities.Utilities.TruncateText(sItem, 35));
                                    MismatchedItem += $"{ErrorItem}\n";
                                }
                            }

                            // Rows are processed only when no promo item is mismatched or missing.
                            if (PromoLineItemHasMoreQtyThanPurchaseQty.Count == 0 &&
                                PurchaseItemIsMissingFromPromoQtyList.Count == 0)
                            {
                                // Selects the tab at index 9 and forces a layout pass before its
                                // summary stack's children are read.
                                if (PurchaseTabControl.SelectedIndex != 9)
                                {
                                    PurchaseTabControl.SelectedIndex = 9;
                                    PurchaseTabControl.UpdateLayout();
                                }

                                // Look for the Structures
                                foreach (var item in PurchaseSummaryStack.Children)
                                {
                                    // Only StackPanels with more than nine children are considered
                                    // as summary rows.
                                    if (!(item is StackPanel) || (item as StackPanel).Children.Count <= 9) continue;

                                    // Discard any weird entries that didn't wind up being line items since we cleared the stack
                                    // and then repopulated it
                                    var spdi = item as StackPanel;
                                    // A row's last child must be a Button whose Tag carries the
                                    // row's DesignTabInformation or PartsTableExt; all other rows
                                    // are skipped.
                                    var spdi_button = spdi.Children[spdi.Children.Count - 1];
                                    if (!(spdi_button is Button)) continue;

                                    if ((spdi_button as Button).Tag == null) continue;

                                    var btnSave = (Button) spdi_button;
                                    // This pattern already rejects a null Tag and any other Tag
                                    // type, so at least one of dti or pt is set below.
                                    if (btnSave is not { Tag: DesignTabInformation or PartsTableExt }) continue;

                                    DesignTabInformation dti = null;
                                    PartsTableExt pt = null;
                                    if (btnSave.Tag is DesignTabInformation)
                                        dti = btnSave.Tag as DesignTabInformation;

                                    if (btnSave.Tag is PartsTableExt)
                                        pt = btnSave.Tag as PartsTableExt;
                                    // Only process DesignTabInformation structures and parts
                                    if (dti == null && pt == null) continue;

                                    // ApplyPromoCodeToLineItem re-runs the validity checks for
                                    // every row and shows its own error. The first row that
                                    // returns false ends the walk, but the summary is still
                                    // rebuilt and true is returned.
                                    if (!ApplyPromoCodeToLineItem(dti, pt, PromoItemNumbers, PC)) break;
                                }

                                CreatePurchaseSummary(true);
                                return true;
                            }

                            // Lists every promo item whose quantity differs, with its pricing name
                            // where one is known. Missing items are counted in the success test
                            // but are not listed in this text.
                            var strError =
                                string.Format("Mismatched/Missing Items:\n");
                            foreach (var item in PromoLineItemHasMoreQtyThanPurchaseQty)
                            {
                                var PriceCodeDescription = string.Empty;
                                if (_MainWindow.PD_Pricing.ContainsKey(item.Key))
                                    PriceCodeDescription = _MainWindow.PD_Pricing[item.Key].Name;

                                var MissingPromoCode = "[Missing from PromoCode]";
                                if (PromoItemNumbers.ContainsKey(item.Key))
                                    MissingPromoCode = string.Format("{0} - {1} ({2})", item.Key,
                                        PriceCodeDescription, PromoItemNumbers[item.Key].Item1);

                                if (PromoItemNumbers[item.Key].Item1 != item.Value)
                                    strError += string.Format("{0} - {1} ({2}) vs {3}", item.Key,
                                        PriceCodeDescription, item.Value, MissingPromoCode);
                                else
                                    strError += string.Format("{0} - {1} ({2})", item.Key,
                                        PriceCodeDescription, item.Value);
                            }

                            // Errors collected here are shown once all checks are done; the
                            // caller sees false.
                            Error += string.Format(
                                "The PromoCode line items do not match the purchase line items!\n\n" +
                                "{0}", strError);
                        }
                    }
                    else
                    {
                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                            Error += string.Format(
                                "The Promo Code {0} has already been applied to the purchase {1} by {2} on {3}.\n",
                                PC.PromoCode, PC.PurchaseID, PC.UsedBy, PC.DateUsed);
                        else
                            Error += string.Format(
                                "The Promo Code {0} has already been applied to a previous purchase on {1}.\n",
                                PC.PromoCode, PC.DateUsed);
                    }

                    // Accumulated errors are shown in a single message box. A valid code with no
                    // line items produces no errors, so it returns false silently.
                    if (Error != string.Empty)
                        MessageBox.Show(
                            string.Format("Cannot apply the Promo Code {0}.\n\n{1}", PC.PromoCode, Error),
                            "Promo Code");
                }
                else
                {
                    // Shown when the lookup found no record for the entered code.
                    MessageBox.Show(
                        string.Format("The Promo Code {0} appears to be invalid.", PromoCode),
                        "Invalid Promo Code");
                    return false;
                }
            }
        }

        // Reached on every path except the success return above, so the caller sees false.
        return false;
    }

    /// <summary>
    /// Both the button and the command call ApplyPromoCode with an empty string, so the user is
    /// always prompted for a code or, if one is already applied, asked whether to remove it.
    /// </summary>
    private void ApplyPromoCodeBtn_Click(object sender, RoutedEventArgs e)
    {
        ApplyPromoCode(string.Empty);
    }

    private void ApplyPromoCodeCommand_Click(object sender, RoutedEventArgs e)
    {
        ApplyPromoCode(string.Empty);
    }

    /// <summary>
    /// Returns the promo code that the current distributor's project-name map holds for this
    /// purchase's project name, or an empty string when there is none. The lookup key is the
    /// project name upper-cased and trimmed.
    /// </summary>
    private string GetPromoCodeForProjectName()
    {
        var PromoCodes = GALMELIN_Operations.GetPromoCodeProjectNamesByRepAbbrev("PromoCodes",
            _Distributor.Company_Name_Abbrev);
        if (PromoCodes.ContainsKey(ProjectNameTb.Text.ToUpper().Trim()))
            return PromoCodes[ProjectNameTb.Text.ToUpper().Trim()].PromoCode;
        return string.Empty;
    }

    /// <summary>
    /// Validates promocode against the purchase again and, when it passes, writes the discount for
    /// one summary row into _MainWindow.PurchasesDesignTabDictionary. Returns true only when no
    /// error text was collected; otherwise it shows the errors and returns false, which makes
    /// ApplyPromoCode stop walking rows. PromoItemNumbers maps an item number to (quantity, percent
    /// text, amount text).
    /// </summary>
    private bool ApplyPromoCodeToLineItem(DesignTabInformation dti, PartsTableExt pt,
        Dictionary<string, (int, string, string)> PromoItemNumbers, PromoCodeDataExt promocode)
    {
        // An empty code returns false without a message, which also ends the caller's row walk.
        if (promocode.PromoCode == string.Empty) return false;

        if (promocode.PromoCode != string.Empty)
        {
            var CompanyAbbrev =
                cbDistributors.SelectedIndex != -1
                    ? cbDistributors.Items[cbDistributors.SelectedIndex].ToString()
                    : _MainWindow.UserInformation.Company_Name;
            if (promocode != null && promocode.PromoCode != string.Empty)
            {
                // Ensure that due to python, the date hasn't already been used
                var Error = string.Empty;
                // Uses the same unused-code rule as ApplyPromoCode: DateUsed, UsedBy and
                // DateExpired must each be empty or "---".
                if ((promocode.DateUsed == string.Empty || promocode.DateUsed == "---") &&
                    (promocode.UsedBy == string.Empty || promocode.UsedBy == "---") &&
                    (promocode.DateExpired == string.Empty || promocode.DateExpired == "---"))
                {
                    // Each failed check both adds error text and clears AllCriteriaMet, so the
                    // flag is false exactly when Error holds text from these checks.
                    var AllCriteriaMet = true;
                    var IsExpired = false;
                    // Ensure that the Promo Code is current and valid. Can't be expired, must be for the customer's company
                    // and the Project Name must match
                    if (DistCompanyAbbrevTb.Text.ToUpper() != promocode.CompanyAbbrev.ToUpper())
                    {
                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                            Error += string.Format(
                                "The Company Name indicated in the Promo Code ({0}) does not match the Company Name associated with this Purchase\n({1}).\n",
                                promocode.CompanyAbbrev.ToUpper(),
                                string.Format("{0} [{1}]", CompanyAbbrev, DistCompanyAbbrevTb.Text.Trim()));
                        else
                            Error +=
                                "The Company Name indicated in the Promo Code does not match the Company Name associated with this Purchase.\n";
                        AllCriteriaMet = false;
                    }

                    // Don't assume the proper date format "YYYY-MM-DD" - the FromDate field may hold
                    // dates such as "Dec 07, 2022"
                    if (promocode.FromDate != string.Empty && promocode.FromDate != "---" &&
                        promocode.ToDate != string.Empty && promocode.ToDate != "---")
                    {
                        var FromDate = DateTime.Parse(promocode.FromDate,
                            CultureInfo.GetCultureInfo("en-us"));
                        var ToDate = DateTime.Parse(promocode.ToDate,
                            CultureInfo.GetCultureInfo("en-us"));
                        var ServerDateTime = GALMELIN_Operations.GetSQLServerTime();
                        var ServerDate =
                            ServerDateTime.Date;
                        var diffFromDate = (FromDate - ServerDate).TotalDays;
                        var diffToDate = (ToDate - ServerDate).TotalDays;
                        // Uses the same window as ApplyPromoCode: a start date after today or an
                        // end date on or before today counts as expired.
                        if (diffFromDate > 0 || diffToDate <= 0) IsExpired = true;

                        if (IsExpired && _MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                        {
                            Error += string.Format(
                                "The Promo Code ({0}) expired on {1} ({2}-{1}). Please contact Quavivan Systems to renew the Promo Code or to be issued a new one.\n",
                                promocode.PromoCode, ToDate.ToShortDateString(), FromDate.ToShortDateString());
                            AllCriteriaMet = false;
                        }
                        else if (IsExpired && _MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
                        {
                            Error += string.Format(
                                "The Promo Code ({0}) has expired. Please contact Quavivan Systems to renew the Promo Code or to be issued a new one.\n",
                                promocode.PromoCode);
                            AllCriteriaMet = false;
                        }
                    }

                    if (ProjectNameTb.Text.ToUpper() != promocode.ProjectName.ToUpper())
                    {
                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                            Error += string.Format(
                                "The Project Name indicated in the Promo Code ({0}) does not match the Project Name associated with this Purchase ({1}).\n",
                                promocode.ProjectName, ProjectNameTb.Text);
                        else
                            Error +=
                                "The Project Name indicated in the Promo Code does not match the Project Name associated with this Purchase.\n";
                        AllCriteriaMet = false;
                    }

                    if (ProjectNumberTb.Text.ToUpper() != promocode.ProjectNum.ToUpper())
                    {
                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                            Error += string.Format(
                                "The Project Number indicated in the Promo Code ({0}) does not match the Project Number associated with this Purchase ({1}).\n",
                                promocode.ProjectNum, ProjectNumberTb.Text);
                        else
                            Error +=
                                "The Project Number indicated in the Promo Code does not match the Project Number associated with this Purchase.\n";
                        AllCriteriaMet = false;
                    }

                    // Only design-tab rows get a discount. A parts row that passes the checks
                    // still reaches the state updates, lockdown and beep at the end of this block.
                    if (AllCriteriaMet)
                    {
                        // Save the PromoCode and DiscountCode if they meet the above criteria
                        if (dti != null && pt == null)
                        {
                            // 2023-03-31 Fix for no accessories included in code
                            if (dti.ProductType.ToUpper() == "STRUCTURE" &&
                                PromoItemNumbers.ContainsKey(dti.StructureNumber))
                            {
                                // A structure row is discounted as a whole, keyed by its
                                // StructureNumber in the promo items.
                                dti.PromoCode = promocode.PromoCode;
                                var Discount = 0.0;
                                // A percent is used when the amount is empty and the percent
                                // contains "%". An amount is used when the percent is empty. If
                                // both are filled, or the percent lacks "%", the discount stays 0.
                                if (PromoItemNumbers[dti.StructureNumber].Item3 == string.Empty &&
                                    PromoItemNumbers[dti.StructureNumber].Item2 != string.Empty &&
                                    PromoItemNumbers[dti.StructureNumber].Item2.Contains("%"))
                                    Discount = StringUtilities.GetDoubleFromString(PromoItemNumbers[
                                        dti.StructureNumber].Item2);
                                else if (PromoItemNumbers[dti.StructureNumber].Item3 != string.Empty &&
                                         PromoItemNumbers[dti.StructureNumber].Item2 == string.Empty)
                                    Discount = StringUtilities.GetDoubleFromString(PromoItemNumbers[
                                        dti.StructureNumber].Item3);

                                // The discount is stored on the dictionary entry keyed by the
                                // row's Tag, not on dti itself. ClearPromoCodes resets that same
                                // Discount field.
                                _MainWindow.PurchasesDesignTabDictionary[dti.Tag.ToString()].Discount = Discount;
                                _MainWindow.PurchasesDesignTabDictionary[dti.Tag.ToString()].PromoCode =
                                    dti.PromoCode;
                            }
                            else
                            {
                                // 2019-12-17 Pavilions now have accessories and face the same problem as the structure
                                //              The accessories and structures are treated as one whole unit.
                                // 2025-04-16 Auto quote engine now has access to settings for Fitness accessories
                                //            and Freestanding structures
                                var AccessoriesTypes = new List<string>
                                {
                                    "FREESTANDING", "SWINGS", "FITNESS_EQUIPMENT", "SITE_FURNISHINGS"
                                };
                                // For these product types, each component whose part number
                                // appears in the promo gets its own discount. A row of any other
                                // type, including a structure whose number is not in the promo, is
                                // left unchanged.
                                if (AccessoriesTypes.Contains(dti.ProductType.ToUpper()))
                                    foreach (var VARIABLE in dti.DesignTabComponentList)
                                    {
                                        var value = VARIABLE.Value;
                                        if (value != null)
                                            if (PromoItemNumbers.ContainsKey(value.PartNumber))
                                            {
                                                // The percent-or-amount rule is the same as for
                                                // structures, but here it is applied per component
                                                // part number.
                                                dti.PromoCode = promocode.PromoCode;
                                                var Discount = 0.0;
                                                if (PromoItemNumbers[value.PartNumber].Item3 == string.Empty &&
                                                    PromoItemNumbers[value.PartNumber].Item2 != string.Empty &&
                                                    PromoItemNumbers[value.PartNumber].Item2.Contains("%"))
                                                    Discount = StringUtilities.GetDoubleFromString(
                                                        PromoItemNumbers[value.PartNumber].Item2);
                                                else if (PromoItemNumbers[value.PartNumber].Item3 !=
                                                         string.Empty &&
                                                         PromoItemNumbers[value.PartNumber].Item2 ==
                                                         string.Empty)
                                                    Discount = StringUtilities.GetDoubleFromString(
                                                        PromoItemNumbers[value.PartNumber].Item3);

                                                var DTT_ID = dti.Tag.ToString();
                                                // Unlike the structure branch, both the design tab
                                                // and the component are looked up first, so a
                                                // missing entry is skipped instead of raising an
                                                // error.
                                                if (_MainWindow.PurchasesDesignTabDictionary
                                                        .ContainsKey(DTT_ID) &&
                                                    _MainWindow.PurchasesDesignTabDictionary[DTT_ID]
                                                        .Component2DDictionary.ContainsKey(value.ID))
                                                {
                                                    _MainWindow.PurchasesDesignTabDictionary[DTT_ID]
                                                        .Component2DDictionary[value.ID].Discount = Discount;
                                                    _MainWindow.PurchasesDesignTabDictionary[DTT_ID]
                                                        .PromoCode = dti.PromoCode;
                                                }
                                            }
                                    }
                            }
                        }

                        // Every row that passes records the code. _AppliedPromoCodes stores a code
                        // only once, however many rows apply it.
                        _PromoCodeApplied = promocode.PromoCode;
                        if (!_AppliedPromoCodes.Contains(promocode.PromoCode))
                            _AppliedPromoCodes.Add(promocode.PromoCode);

                        // Turns the lockdown on once any code is recorded; ClearPromoCodes turns
                        // it off again.
                        if (_AppliedPromoCodes.Count > 0) TogglePromoCodeLockdown(true);

                        // The beep sounds once for each row that passes, so a purchase with
                        // several rows beeps several times.
                        Utilities.Utilities.TripleBeep(800, 1100, 1300);
                    }
                }
                else
                {
                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                        Error += string.Format(
                            "The Promo Code {0} has already been applied to the purchase {1} by {2} on {3}.\n",
                            promocode.PromoCode, promocode.PurchaseID, promocode.UsedBy, promocode.DateUsed);
                    else
                        Error += string.Format(
                            "The Promo Code {0} has already been applied to a previous purchase on {1}.\n",
                            promocode.PromoCode, promocode.DateUsed);
                }

                // An empty Error means the code was unused and every criterion matched.
                if (Error == string.Empty)
                    // All sanity checks passed.
                    return true;

                // Errors from this row are shown here, separately from any message ApplyPromoCode
                // shows.
                MessageBox.Show(
                    string.Format("Cannot apply the Promo Code {0}.\n\n{1}", promocode.PromoCode, Error),
                    "Promo Code");
                return false;
            }
            else
                MessageBox.Show(
                    string.Format("The Promo Code {0} appears to be invalid.", promocode.PromoCode ?? string.Empty),
                    "Invalid Promo Code");

            return false;
        }

        return false;
    }

    /// <summary>
    /// Lists every active promo code and its project name for the current distributor's
    /// abbreviation, in a monospaced scrolling box, or a notice when there are none.
    /// </summary>
    private void ViewActivePromoCodesCmd_Click(object sender, RoutedEventArgs e)
    {
        var ActivePromoCodes = GALMELIN_Operations.GetPromoCodesByRepAbbrev("PromoCodes",
            _Distributor.Company_Name_Abbrev);
        if (ActivePromoCodes.Count > 0)
        {
            var _str = string.Empty;
            foreach (var PromoCode in ActivePromoCodes)
                _str += string.Format("PromoCode: {0} Project Name: {1}\n",
                    PromoCode.Value.PromoCode, PromoCode.Value.ProjectName);

            var lmb = new ScrollerMsgBox("Active PromoCodes", _str, "Courier New", Brushes.WhiteSmoke, 800, 600);
            lmb.ShowDialog();
        }
        else
        {
            var lmb = new ScrollerMsgBox("Active PromoCodes",
                "There are no active Promo Codes for your company at this time.",
                "Courier New", Brushes.WhiteSmoke, 800, 600);
            lmb.ShowDialog();
        }
    }

    /// <summary>
    /// Lists each active part quote for the current distributor with its date, PQ number and
    /// project name, or a notice when there are none.
    /// </summary>
    private void ViewActivePartQuotesCmd_Click(object sender, RoutedEventArgs e)
    {
        var lazyPQs = GALMELIN_Operations.GetActivePartsQuotes("PartRequests.PQ", _Distributor.Company_Name_Abbrev);
        if (lazyPQs.Count > 0)
        {
            var _str = string.Empty;
            foreach (var lazyPQ in lazyPQs)
            {
                // When the date text cannot be parsed, dt stays at DateTime.MinValue, and that
                // value is what gets displayed.
                var PQDate = DateTime.TryParse(lazyPQ.Value.Date, out var dt);
                var PQDateStr = dt.ToShortDateString();
                _str += string.Format("Date: {0} PQ#: {1} Project Name: {2}\n",
                    PQDateStr, lazyPQ.Value.PQNumber, lazyPQ.Value.ProjectName);
            }

            var lmb = new ScrollerMsgBox("Active Part Quotes", _str, "Courier New", Brushes.WhiteSmoke, 900, 600);
            lmb.ShowDialog();
        }
        else
        {
            var lmb = new ScrollerMsgBox("Active Part Quotes",
                "There are no active Part Quotes for your company at this time.",
                "Courier New", Brushes.WhiteSmoke, 900, 600);
            lmb.ShowDialog();
        }
    }

    /// <summary>
    /// The purchases of the selected distributor that wait for the rep to approve the freight.
    /// </summary>
    private void PendingFreightApprovalCmd_Click(object sender, RoutedEventArgs e)
    {
        new UI.Forms.PendingFreightApproval(_MainWindow, _Distributor).ShowDialog();
    }

    /// <summary>
    /// The purchases of the selected distributor that wait for the rep to approve their parts.
    /// With none the window closes in its constructor, and a closed window cannot be shown.
    /// </summary>
    private void PendingPartsApprovalCmd_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Any InvalidOperationException thrown while the window is built or shown leads to the
            // no-purchases message below.
            new UI.Forms.PendingPartsApproval(_MainWindow, _Distributor, false, true).ShowDialog();
        }
        catch (InvalidOperationException)
        {
            MessageBox.Show("There are no purchases pending parts approval.", "Pending Parts Approval", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
