/*
 * Builds the WPF rows for the purchase window's parts lists and rebuilds claim items after they
 * are edited. CreatePartsLineItem turns a part into a horizontal StackPanel on PartsOrderStack.
 * The panel holds part, description, color, quantity and price cells, styled by copying properties
 * from template controls. CreateBackorderSummaryLineItem and CreateBackorderLineItem build simpler
 * read-only rows for the summary and backorder stacks. The window fields _ReviewPurchase,
 * _BackorderPurchase and discountEnabled, together with the readonlyItem argument, decide which
 * cells are editable and which columns and buttons appear. EditButton_Click removes a claim row,
 * then calls CreatePartsLineItem, then registers the new ID in PurchasesPartsDictionary, and only
 * then adds the sub-rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GraphicsHelper;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using PlayDesignerData.COLOR;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Adds one three-cell row (part number, description, quantity) to PurchaseSummaryStack,
        /// with every cell read-only, highlighted and skipped by Tab.
        /// </summary>
        private void CreateBackorderSummaryLineItem(BasicCompData data)
        {
            // Not read anywhere else in this method.
            string purchaseTotal = StringUtilities.ConvertToCurrencyText(0);
            // Every cell in the row shares this one brush, which marks the row as a summary entry.
            Brush highlightedBrush = Converter.GetBrushFromHexString("#FFFFF4B7");
            // All four weights are set to Normal, so every cell in this row renders at normal
            // weight whichever variable it uses.
            FontWeight normal = FontWeights.Normal, 
                demiBold = FontWeights.Normal,
                adjustedDemiBold = FontWeights.Normal,
                bold = FontWeights.Normal;

            // The row copies its orientation and margin from POS_LineItemStackTemplate, so it
            // lines up with the template row.
            var lineItem = new StackPanel() { Orientation = POS_LineItemStackTemplate.Orientation, Margin = POS_LineItemStackTemplate.Margin };
            var POS_PartNumTb_Local = new TextBox()
            {
                Text = data.PartNumber,
                BorderThickness = POS_PartNumTb.BorderThickness,
                FontWeight = normal,
                Width = POS_PartNumTb.Width,
                Height = POS_PartNumTb.Height,
                Margin = POS_PartNumTb.Margin,
                Background = highlightedBrush,
                VerticalContentAlignment = POS_PartNumTb.VerticalContentAlignment,
                IsHitTestVisible = POS_PartNumTb.IsHitTestVisible,
                IsReadOnly = POS_PartNumTb.IsReadOnly,
                IsTabStop = false
            };
            // Cells are added left to right, so the order of these Add calls is the column order.
            lineItem.Children.Add(POS_PartNumTb_Local);

            var desc = data.Description;
            // Width comes from the header label rather than POS_DescTb, so this column matches the
            // header's width.
            var POS_DescTb_Local = new TextBox()
            {
                Text = desc,
                Foreground = !(desc == "---" || desc == string.Empty) || data.PartNumber != "---" ? Brushes.Black : Brushes.Red,
                BorderThickness = POS_DescTb.BorderThickness,
                FontWeight = demiBold,
                Width = Header_DescLblTb.Width,
                Height = POS_DescTb.Height,
                Margin = POS_DescTb.Margin,
                Background = highlightedBrush,
                VerticalContentAlignment = POS_DescTb.VerticalContentAlignment,
                IsHitTestVisible = POS_DescTb.IsHitTestVisible,
                IsReadOnly = POS_DescTb.IsReadOnly,
                IsTabStop = false
            };
            lineItem.Children.Add(POS_DescTb_Local);


            // Quantity is shown as plain integer text with no currency formatting.
            var POS_QtyTb_Local = new TextBox()
            {
                Text = data.Qty.ToString(),
                BorderThickness = POS_QtyTb.BorderThickness,
                FontWeight = bold,
                Width = POS_QtyTb.Width,
                Height = POS_QtyTb.Height,
                Margin = POS_QtyTb.Margin,
                Background = highlightedBrush,
                VerticalContentAlignment = POS_QtyTb.VerticalContentAlignment,
                HorizontalContentAlignment = POS_QtyTb.HorizontalContentAlignment,
                IsHitTestVisible = POS_QtyTb.IsHitTestVisible,
                IsReadOnly = POS_QtyTb.IsReadOnly,
                IsTabStop = false
            };
            lineItem.Children.Add(POS_QtyTb_Local);


            // The row is appended, so rows appear in the order this method is called.
            PurchaseSummaryStack.Children.Add(lineItem);
        }

        /// <summary>
        /// Builds one parts-order row for item, appends it to PartsOrderStack and returns the new
        /// ItemID. A SURCHARGE part (compared case-insensitively) gets no row and its existing
        /// ItemID is returned unchanged. The part number "---" marks a free-text row: its
        /// description and info cells become editable and its price columns are left out.
        /// readonlyItem, _ReviewPurchase and _BackorderPurchase remove the quantity controls and
        /// buttons.
        /// </summary>
        private Guid CreatePartsLineItem(PartsTableExt item, bool readonlyItem)
        {
            #region Items
            // ToUpper makes the surcharge check case-insensitive, so "Surcharge" and "SURCHARGE"
            // are both skipped.
            if (item.PartNumber.ToUpper() != "SURCHARGE")
            {
                // The header stack starts hidden and is shown by the first row with a non-empty
                // part number. After that the visibility check stops this block from running
                // again.
                if (item.PartNumber != string.Empty && PartsOrderHeaderStack.Visibility != Visibility.Visible)
                {
                    PartsOrderHeaderStack.Visibility = Visibility.Visible;
                    // Instructions are shown only when the window is neither reviewing a purchase
                    // nor in PQ-only mode.
                    if (_ReviewPurchase == null && !_PQOnlyPurchase)
                        PartsInstructionsTb.Visibility = Visibility.Visible;
                }

                string mscr = string.Format("---");

                double disc = 1;

                var totalQty = item.Qty;
                var qty = totalQty.ToString();
                // In backorder mode, every price-related cell shows "---" instead of a currency
                // amount.
                var cost = _BackorderPurchase != null ? "---" : StringUtilities.ConvertToCurrencyText(item.Price);

                var lineItem = new StackPanel() { Orientation = PartsOrderTemplateStack.Orientation, Margin = PartsOrderTemplateStack.Margin };

                #region Discount
                disc = item.Discount;

                // Both prices depend on the list price scaled by the distributor adjustment. For
                // example, Price 10 with PriceAdjustment 1.2 gives origPrice 12. A 25% discount
                // then gives pricePerItem 12 × 75 / 100 = 9.
                var origPrice = item.Price * Distributor.PriceAdjustment;
                var pricePerItem = origPrice * ((100 - disc) / 100d);

                // A fresh ID is assigned on every call, so building the same item twice gives it a
                // new identity. The delete button, the row Tag and the return value all use this
                // new ID.
                item.ItemID = Guid.NewGuid();

                // Claim items display "---" in the part-number cell rather than the word CLAIM.
                var POParts_DescLblTb_Local = new TextBox() { Text = item.PartNumber != "CLAIM" ? item.PartNumber : "---", BorderThickness = Parts_PartNumLblTb1.BorderThickness, FontWeight = Parts_PartNumLblTb1.FontWeight, Width = Parts_PartNumLblTb1.Width, Height = Parts_PartNumLblTb1.Height, Margin = Parts_PartNumLblTb1.Margin, Background = Parts_PartNumLblTb1.Background, VerticalContentAlignment = Parts_PartNumLblTb1.VerticalContentAlignment, IsHitTestVisible = Parts_PartNumLblTb1.IsHitTestVisible, IsReadOnly = true };
                var POParts_BOW_Local = new TextBox() { Text = item.Description, BorderThickness = Parts_DescLblTb1.BorderThickness, FontWeight = FontWeights.DemiBold, Width = POParts_DescLblTb.Width, Height = Parts_DescLblTb1.Height, Margin = Parts_DescLblTb1.Margin, Background = Parts_DescLblTb1.Background, VerticalContentAlignment = Parts_DescLblTb1.VerticalContentAlignment };
                // A "---" row outside review mode gets an editable, tabbable description for free
                // text. In every other case the description is read-only and takes its hit testing
                // from the template.
                POParts_BOW_Local.IsHitTestVisible = item.PartNumber == "---" && _ReviewPurchase == null ? true : Parts_DescLblTb1.IsHitTestVisible;
                POParts_BOW_Local.IsReadOnly = item.PartNumber == "---" && _ReviewPurchase == null ? false : true;
                POParts_BOW_Local.IsTabStop = item.PartNumber == "---" && _ReviewPurchase == null ? true : false;
                var POParts_BOW_Tb = POParts_BOW_Local;

                // The combo's Tag carries the item, which gives ColorCb_SelectionChanged access to
                // the part whose color changed. The combo is disabled during review.
                var POParts_ColorLblTb_Local = new ComboBox() { BorderThickness = Parts_ColorLblTb1.BorderThickness, FontWeight = Parts_ColorLblTb1.FontWeight, Width = Parts_ColorLblTb1.Width, Height = Parts_ColorLblTb1.Height, Margin = Parts_ColorLblTb1.Margin, Background = Parts_ColorLblTb1.Background, VerticalContentAlignment = Parts_ColorLblTb1.VerticalContentAlignment, IsHitTestVisible = true, Tag = item };
                if (_ReviewPurchase != null)
                    POParts_ColorLblTb_Local.IsEnabled = false;

                // Maps each color name to its position in the combo, because duplicate names are
                // added only once.
                Dictionary<string, int> comboBoxItemIndex = new Dictionary<string, int>();

                // The color list is built only for a real material. Empty or "---" leaves the
                // combo with no items.
                if (item.Material != string.Empty && item.Material != "---")
                {
                    var mtinfo = item.Material;
                    var coloritem = ColorManager.Instance.GetColorableItemByPrefix(mtinfo);

                    // Colors come from the colorable item's material in ColorManager, not directly
                    // from item.Material.
                    var colorlist = ColorManager.Instance.MaterialColorDictionary[coloritem.Material].Values.ToList();
                    var colorlistidx = 0;
                    foreach (var color in colorlist)
                    {
                        var comboItem = new ComboBoxItem()
                        {
                            Content = color.FullName,
                        };
                        // The index counts only colors actually added, so it stays equal to the
                        // combo position. For example, names A, B, A, C give A→0, B→1, C→2, and
                        // the combo has three entries.
                        if (!comboBoxItemIndex.ContainsKey(color.FullName))
                        {
                            comboBoxItemIndex.Add(color.FullName, colorlistidx);
                            POParts_ColorLblTb_Local.Items.Add(comboItem);
                            colorlistidx++;
                        }
                    }
                }

                // A saved color that is not in the list leaves the combo with no selection.
                if (item.Color != string.Empty && comboBoxItemIndex.ContainsKey(item.Color))
                {
                    POParts_ColorLblTb_Local.SelectedIndex = comboBoxItemIndex[item.Color];
                }

                // The handler is attached after the initial selection is set, so restoring the
                // saved color does not raise ColorCb_SelectionChanged.
                POParts_ColorLblTb_Local.SelectionChanged += ColorCb_SelectionChanged;

                // This textbox is used in place of the color combo. It is empty and editable for a
                // "---" row outside review, and shows a read-only "---" otherwise.
                var P_EmptyInfo_Local = new TextBox()
                {
                    Text = item.PartNumber == "---" ? "" : "---",
                    BorderThickness = Parts_ColorLblTb1.BorderThickness,
                    FontWeight = Parts_ColorLblTb1.FontWeight,
                    Width = Parts_ColorLblTb1.Width,
                    Height = Parts_ColorLblTb1.Height,
                    Margin = Parts_ColorLblTb1.Margin,
                    Background = Parts_ColorLblTb1.Background,
                    VerticalContentAlignment = Parts_ColorLblTb1.VerticalContentAlignment,
                    IsHitTestVisible = item.PartNumber == "---" && _ReviewPurchase == null ? true : Parts_ColorLblTb1.IsHitTestVisible,
                    IsReadOnly = item.PartNumber == "---" && _ReviewPurchase == null ? false : true
                };
                P_EmptyInfo_Local.IsTabStop = item.PartNumber == "---" && _ReviewPurchase == null ? true : false;
                var POParts_ColorLblTb = P_EmptyInfo_Local;

                // The unit list price is origPrice. The cell built next shows origPrice times
                // quantity; for example, 12 × 3 = 36.
                var POParts_MSRPLblTb = new TextBox() { Text = _BackorderPurchase != null ? "---" : StringUtilities.ConvertToCurrencyText(origPrice), BorderThickness = Parts_MSRPLblTb1.BorderThickness, FontWeight = Parts_MSRPLblTb1.FontWeight, Width = Parts_MSRPLblTb1.Width, Height = Parts_MSRPLblTb1.Height, Margin = Parts_MSRPLblTb1.Margin, Background = Parts_MSRPLblTb1.Background, VerticalContentAlignment = POS_MSRPTb.VerticalContentAlignment, HorizontalContentAlignment = Parts_MSRPLblTb1.HorizontalContentAlignment, IsHitTestVisible = Parts_MSRPLblTb1.IsHitTestVisible, IsReadOnly = true, IsTabStop = false };
                var Parts_MSRPLblTb = new TextBox() { Text = _BackorderPurchase != null ? "---" : StringUtilities.ConvertToCurrencyText(origPrice * item.Qty), BorderThickness = Parts_MSRPLblTb1.BorderThickness, FontWeight = Parts_MSRPLblTb1.FontWeight, Width = Parts_MSRPLblTb1.Width, Height = Parts_MSRPLblTb1.Height, Margin = Parts_MSRPLblTb1.Margin, Background = Parts_MSRPLblTb1.Background, VerticalContentAlignment = POS_MSRPTb.VerticalContentAlignment, HorizontalContentAlignment = Parts_MSRPLblTb1.HorizontalContentAlignment, IsHitTestVisible = Parts_MSRPLblTb1.IsHitTestVisible, IsReadOnly = true, IsTabStop = false };
                // These empty boxes keep the variables assigned when discounts are off. In that
                // case only the total is rebuilt and the discount and your-cost boxes are never
                // added to the row.
                var POParts_YourCostLblTb = new TextBox();
                var POParts_DiscountLblTb = new TextBox();
                var POParts_TotalLblTb = new TextBox();
                #endregion

                if (discountEnabled)
                {
                    // Placeholder rows and MAINTKITSHIP show "---". Other parts show the discount
                    // followed by a percent sign, such as "25%".
                    string discountText = item.PartNumber == "---" || item.PartNumber.ToUpper() == "SURCHARGE" || item.PartNumber.ToUpper() == "MAINTKITSHIP" ? "---" : $"{disc}%";
                    POParts_DiscountLblTb = new TextBox() { Text = _BackorderPurchase != null ? "---" : discountText, BorderThickness = Parts_DiscountLblTb1.BorderThickness, FontWeight = Parts_DiscountLblTb1.FontWeight, Width = Parts_DiscountLblTb1.Width, Height = Parts_DiscountLblTb1.Height, Margin = Parts_DiscountLblTb1.Margin, Background = Parts_DiscountLblTb1.Background, VerticalContentAlignment = POS_DiscountTb.VerticalContentAlignment, HorizontalContentAlignment = Parts_DiscountLblTb1.HorizontalContentAlignment, IsHitTestVisible = Parts_DiscountLblTb1.IsHitTestVisible, IsReadOnly = true, IsTabStop = false };
                    // Your-cost is the discounted unit price. A discount of exactly 1 shows "---"
                    // instead of an amount.
                    POParts_YourCostLblTb = new TextBox() { Text = _BackorderPurchase != null ? "---" : disc != 1 ? StringUtilities.ConvertToCurrencyText(origPrice * ((100 - disc) / 100)) : "---", BorderThickness = Parts_YourCostLblTb1.BorderThickness, FontWeight = Parts_YourCostLblTb1.FontWeight, Width = Parts_YourCostLblTb1.Width, Height = Parts_YourCostLblTb1.Height, Margin = Parts_YourCostLblTb1.Margin, Background = Parts_YourCostLblTb1.Background, VerticalContentAlignment = Parts_YourCostLblTb1.VerticalContentAlignment, HorizontalContentAlignment = Parts_YourCostLblTb1.HorizontalContentAlignment, IsHitTestVisible = Parts_YourCostLblTb1.IsHitTestVisible, IsReadOnly = true, IsTabStop = false };
                    var curCost = StringUtilities.GetDoubleFromCurrency(cost);
                    // The total is pricePerItem times quantity; with the numbers above, 9 × 3 =
                    // 27. A zero unit price, such as a zero list price or a 100% discount, shows
                    // "---".
                    POParts_TotalLblTb = new TextBox() { Text = _BackorderPurchase != null ? "---" : pricePerItem != 0 ? StringUtilities.ConvertToCurrencyText(pricePerItem * Convert.ToDouble(qty)) : "---", BorderThickness = Parts_TotalLblTb1.BorderThickness, FontWeight = Parts_TotalLblTb1.FontWeight, Width = POS_TotalTb.Width, Height = Parts_TotalLblTb1.Height, Margin = Parts_TotalLblTb1.Margin, Background = Parts_TotalLblTb1.Background, VerticalContentAlignment = Parts_TotalLblTb1.VerticalContentAlignment, HorizontalContentAlignment = Parts_TotalLblTb1.HorizontalContentAlignment, IsHitTestVisible = Parts_TotalLblTb1.IsHitTestVisible, IsReadOnly = true, IsTabStop = false };
                }
                else
                {
                    var curCost = origPrice;
                    // Without discounts the total is based on the adjusted list price.
                    POParts_TotalLblTb = new TextBox() { Text = _BackorderPurchase != null ? "---" : curCost != 0 ? StringUtilities.ConvertToCurrencyText(curCost * Convert.ToDouble(qty)) : "---", BorderThickness = Parts_TotalLblTb1.BorderThickness, FontWeight = Parts_TotalLblTb1.FontWeight, Width = POS_TotalTb.Width, Height = Parts_TotalLblTb1.Height, Margin = Parts_TotalLblTb1.Margin, Background = Parts_TotalLblTb1.Background, VerticalContentAlignment = Parts_TotalLblTb1.VerticalContentAlignment, HorizontalContentAlignment = Parts_TotalLblTb1.HorizontalContentAlignment, IsHitTestVisible = Parts_TotalLblTb1.IsHitTestVisible, IsReadOnly = true, IsTabStop = false };
                }

                #region specialBtn
                // The Tag carries both the item and its row panel, which EditButton_Click unpacks
                // in that order.
                var EditButton = new Button() { Content = "\uE104", FontFamily = new FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Normal, Width = POS_PartNumTb.Height, Height = POS_PartNumTb.Height, Margin = new Thickness(5, 0, 0, 0), BorderThickness = new Thickness(0), Foreground = Brushes.Black, Style = RefreshPurchaseSummaryBtn.Style, IsHitTestVisible = DeletePartBtn.IsHitTestVisible, ToolTip = "Edit", Tag = new List<object> { item, lineItem } };
                EditButton.Click += EditButton_Click;
                // The Tag holds only the ItemID, which identifies the row to delete. Placeholder
                // "---" rows show the icon in red.
                var POP_DeleteButton = new Button() { Content = "\uE10A", FontFamily = new FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Normal, Width = POS_PartNumTb.Height, Height = POS_PartNumTb.Height, Margin = new Thickness(5, 0, 0, 0), BorderThickness = new Thickness(0), Foreground = item.PartNumber == "---" ? Brushes.Red : Brushes.Black, Style = RefreshPurchaseSummaryBtn.Style, IsHitTestVisible = DeletePartBtn.IsHitTestVisible, ToolTip = "Delete", Tag = item.ItemID };
                POP_DeleteButton.Click += POP_DeleteButton_Click;
                #endregion

                // The right-click handler that lets a quantity be typed in is attached only when
                // the row is editable and not a backorder.
                var POParts_QtyLblTbStackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
                if (!readonlyItem && _BackorderPurchase == null)
                    POParts_QtyLblTbStackPanel.MouseRightButtonDown += POS_QuantityTb_MouseRightButtonDown;
                // The width is reduced by 13 to leave room for the plus/minus button column. The
                // else branch below adds the 13 back when no buttons are shown.
                var POParts_QtyLblTb = new TextBox() { Text = qty, BorderThickness = Parts_QtyLblTb1.BorderThickness, FontWeight = Parts_QtyLblTb1.FontWeight, Width = Parts_QtyLblTb1.Width - 13, Height = Parts_QtyLblTb1.Height, Margin = Parts_QtyLblTb1.Margin, Background = Brushes.WhiteSmoke, VerticalContentAlignment = Parts_QtyLblTb1.VerticalContentAlignment, HorizontalContentAlignment = Parts_QtyLblTb1.HorizontalContentAlignment, IsHitTestVisible = true, IsReadOnly = true, Tag = item, IsTabStop = false };
                POParts_QtyLblTbStackPanel.Children.Add(POParts_QtyLblTb);
                // Plus/minus buttons need all three conditions: not reviewing, not a backorder,
                // and not read-only.
                if (_ReviewPurchase == null && _BackorderPurchase == null && !readonlyItem)
                {
                    StackPanel lblQtyStackAdjust = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(3, 0, 0, 0) };
                    // The Tag lists, in order: quantity, unit list price, extended list price, a
                    // textbox built here that is never placed on screen and carries the discount
                    // as text, and the total. The minus button receives a list in the same order.
                    var plusBtn = new RepeatButton() { Content = "+", FontSize = 11, Width = 9, Height = 9, Margin = new Thickness(0, 2, 0, 0), BorderThickness = new Thickness(0), Style = plusBtnTemplate.Style, ToolTip = "Right click to manually enter an amount", Tag = new List<TextBox>() { POParts_QtyLblTb, POParts_MSRPLblTb, Parts_MSRPLblTb, new TextBox() { Text = disc.ToString() }, POParts_TotalLblTb } };
                    plusBtn.Click += PlusBtn_Click;
                    lblQtyStackAdjust.Children.Add(plusBtn);

                    var minusBtn = new RepeatButton() { Content = "-", FontSize = 11, Width = 9, Height = 9, Margin = new Thickness(0, 3, 0, 0), BorderThickness = new Thickness(0), Style = minusBtnTemplate.Style, ToolTip = "Right click to manually enter an amount", Tag = new List<TextBox>() { POParts_QtyLblTb, POParts_MSRPLblTb, Parts_MSRPLblTb, new TextBox() { Text = disc.ToString() }, POParts_TotalLblTb } };
                    minusBtn.Click += MinusBtn_Click;
                    lblQtyStackAdjust.Children.Add(minusBtn);

                    POParts_QtyLblTbStackPanel.Children.Add(lblQtyStackAdjust);
                }
                else
                    POParts_QtyLblTb.Width += 13;

                // The Add order below sets the column order of the row.
                lineItem.Children.Add(POParts_DescLblTb_Local);
                lineItem.Children.Add(POParts_BOW_Local);
                // The color combo appears only for a real part with a non-empty material.
                // Otherwise the placeholder textbox takes that column.
                if (item.Material != string.Empty && item.PartNumber != "---")
                    lineItem.Children.Add(POParts_ColorLblTb_Local);
                else
                    lineItem.Children.Add(P_EmptyInfo_Local);

                lineItem.Children.Add(POParts_QtyLblTbStackPanel);
                // Price columns appear only for real parts outside backorder mode. Discount and
                // your-cost columns are added only when discounts are enabled, between the
                // extended list price and the total.
                if (item.PartNumber != "---" && _BackorderPurchase == null)
                {
                    lineItem.Children.Add(POParts_MSRPLblTb);
                    lineItem.Children.Add(Parts_MSRPLblTb);
                    if (discountEnabled)
                    {
                        lineItem.Children.Add(POParts_DiscountLblTb);
                        lineItem.Children.Add(POParts_YourCostLblTb);
                    }
                    lineItem.Children.Add(POParts_TotalLblTb);
                }
                // Only claim items get an Edit button, and only when the purchase is neither under
                // review nor a backorder.
                if (item.PartNumber == "CLAIM" && _ReviewPurchase == null && _BackorderPurchase == null)
                {
                    lineItem.Children.Add(EditButton);
                }
                if (_ReviewPurchase == null && _BackorderPurchase == null)
                    lineItem.Children.Add(POP_DeleteButton);

                // The row is tagged with the ID string, which matches the key EditButton_Click
                // uses in PurchasesPartsDictionary.
                lineItem.Tag = item.ItemID.ToString();
                PartsOrderStack.Children.Add(lineItem);
                return item.ItemID;
            }
            #endregion
            #region PartsSurcharge
            else return item.ItemID;
            #endregion
        }

        /// <summary>
        /// Opens a dialog for a claim row's description and sub-items. If the dialog is confirmed,
        /// it replaces the old row with a new CLAIM item built from the returned fields. Cancelling
        /// leaves everything as it was.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            var bttn = sender as Button;
            if (bttn != null && bttn.Tag != null)
            {
                // The Tag list is expected in the order given when the Edit button was built: item
                // first, then its row panel.
                List<object> lst = bttn.Tag as List<object>;
                if (lst != null)
                {
                    var item = lst[0] as PartsTableExt;
                    var lineItem = lst[1] as StackPanel;

                    if (item != null && lineItem != null)
                    {
                        var fields = new List<FieldType>() {
                        new FieldType(){Name="ClaimItemDescription", Description="Description", FieldWidth = 250, ReadOnly = false, Value = item.Description}
                        };

                        // Each existing sub-item becomes a SubItem field, pre-filled with its
                        // description, quantity and color.
                        if (item.SubItemsExt.Count > 0)
                        {
                            foreach (var subitem in item.SubItemsExt)
                            {
                                FieldType field = new FieldType() { Name = subitem.Name, Description = subitem.Description, FieldWidth = 250, ReadOnly = false, Type = FieldTypes.SubItem, Value = subitem.Description, QtyValue = subitem.Qty.ToString(), ColorValue = subitem.Color };
                                fields.Add(field);
                            }
                        }

                        var win = new UserPromptWindow("Edit Claim Item", fields, false, true, true);

                        win.ShowDialog();

                        // The old row is deleted as soon as the dialog is confirmed. If the dialog
                        // returns no fields, the row is removed and nothing replaces it.
                        if (win.Cancel == false)
                        {
                            string itemid = item.ItemID.ToString();
                            DeletePOP(itemid, false);

                            if (win.Fields.Count > 0)
                            {

                                // The first returned field is read as the claim description. The
                                // new piece always has quantity 1 and price 0.
                                PartsTableExt piece = new PartsTableExt()
                                {
                                    ItemID = Guid.NewGuid(),
                                    PartNumber = "CLAIM",
                                    Description = win.Fields.First().Value.Value,
                                    Qty = 1,
                                    Price = 0,
                                    Category = "ClaimItem"
                                };

                                var details = new Dictionary<string, PurchasesPartsDetailExt>();

                                // The first pass creates one detail per key containing "LineItem"
                                // but neither "Qty" nor "Color". Quantity and color keys are
                                // applied in later passes, once the detail they target exists.
                                foreach (var keyvalue in win.Fields)
                                {
                                    if (!keyvalue.Key.Contains("LineItem")) continue;

                                    if (keyvalue.Key.Contains("Qty")) continue;

                                    if (keyvalue.Key.Contains("Color")) continue;

                                    PurchasesPartsDetailExt purchparts_detail = new PurchasesPartsDetailExt()
                                    {
                                        Name = keyvalue.Key,
                                        ParentPartID = piece.ItemID.ToString(),
                                        GUID = Guid.NewGuid(),
                                        Description = keyvalue.Value.Value,
                                        Qty = 1
                                    };

                                    // If a name appears twice, the first detail is kept.
                                    if (!details.ContainsKey(purchparts_detail.Name))
                                        details.Add(purchparts_detail.Name, purchparts_detail);

                                }

                                //Quantities are applied once the line items exist
                                foreach (var keyvalue in win.Fields)
                                {
                                    if (!keyvalue.Key.Contains("LineItem")) continue;

                                    // A quantity key is matched to its detail by removing "Qty".
                                    // For example, a key such as LineItem2Qty with value "4" sets
                                    // LineItem2's quantity to 4.
                                    if (!keyvalue.Key.Contains("Qty")) continue;

                                    if (keyvalue.Key.Contains("Color")) continue;

                                    int i = 0;
                                    // If the text is not a valid integer, TryParse leaves i at 0,
                                    // so the quantity becomes 0.
                                    int.TryParse(keyvalue.Value.Value, out i);

                                    string removeTag = keyvalue.Key.Replace("Qty", "");

                                    // A quantity key with no matching detail is ignored.
                                    if (details.ContainsKey(removeTag))
                                        details[removeTag].Qty = i;

                                }

                                //Same thing for Color
                                foreach (var keyvalue in win.Fields)
                                {
                                    if (!keyvalue.Key.Contains("LineItem")) continue;

                                    if (keyvalue.Key.Contains("Qty")) continue;

                                    // The color pass mirrors the quantity pass. Removing "Color"
                                    // from the key gives the detail name, and the field's text
                                    // becomes that detail's color.
                                    if (!keyvalue.Key.Contains("Color")) continue;

                                    string removeTag = keyvalue.Key.Replace("Color", "");

                                    if (details.ContainsKey(removeTag))
                                        details[removeTag].Color = keyvalue.Value.Value;
                                }



                                foreach (var ppd in details.Values)
                                    piece.SubItemsExt.Add(ppd);


                                // CreatePartsLineItem gives the piece another new ItemID. The
                                // dictionary entry and the sub-rows must therefore use the ID it
                                // returns, which is why this call comes before both.
                                var newguid = CreatePartsLineItem(piece, false);
                                piece.ItemID = newguid;
                                _MainWindow.PurchasesPartsDictionary.Add(piece.ItemID.ToString(), piece);

                                bool converted = true;

                                if (converted)
                                {
                                    // Sub-rows are created after the parent row and linked to it
                                    // through the parent's current ItemID.
                                    foreach (var item2 in piece.SubItemsExt)
                                    {
                                        CreateSubPartsLineItem(1, item2, piece.ItemID, true);
                                    }
                                }
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Adds a read-only backorder row (part number, description, quantity) to
        /// BOPartsOrderStack. SURCHARGE parts are skipped, compared case-insensitively. The row has
        /// no color, price or button columns.
        /// </summary>
        private void CreateBackorderLineItem(BasicCompData item, bool readonlyItem)
        {
            // All three cells of a backorder row share this background brush.
            var lightOrangeColor = Converter.GetBrushFromHexString("#FFFFF4D5");
            #region Items
            if (item.PartNumber.ToUpper() != "SURCHARGE")
            {
                string mscr = string.Format("---");

                var qty = item.Qty.ToString();

                var lineItem = new StackPanel() { Orientation = PartsOrderTemplateStack.Orientation, Margin = PartsOrderTemplateStack.Margin };

                var POParts_DescLblTb_Local = new TextBox() { Text = item.PartNumber, BorderThickness = Parts_PartNumLblTb1.BorderThickness, FontWeight = FontWeights.Normal, Width = Parts_PartNumLblTb1.Width, Height = Parts_PartNumLblTb1.Height, Margin = Parts_PartNumLblTb1.Margin, Background = lightOrangeColor, VerticalContentAlignment = Parts_PartNumLblTb1.VerticalContentAlignment, IsHitTestVisible = Parts_PartNumLblTb1.IsHitTestVisible, IsReadOnly = true };
                // The description widens to cover the color column plus 5, because backorder rows
                // have no color column.
                var POParts_BOW_Local = new TextBox() { Text = item.Description, BorderThickness = Parts_DescLblTb1.BorderThickness, FontWeight = FontWeights.Normal, Width = POParts_DescLblTb.Width + Parts_ColorLblTb1.Width + 5, Height = Parts_DescLblTb1.Height, Margin = Parts_DescLblTb1.Margin, Background = lightOrangeColor, VerticalContentAlignment = Parts_DescLblTb1.VerticalContentAlignment };
                // As in parts rows, a "---" description is editable and tabbable only outside
                // review mode.
                POParts_BOW_Local.IsHitTestVisible = item.PartNumber == "---" && _ReviewPurchase == null ? true : Parts_DescLblTb1.IsHitTestVisible;
                POParts_BOW_Local.IsReadOnly = item.PartNumber == "---" && _ReviewPurchase == null ? false : true;
                POParts_BOW_Local.IsTabStop = item.PartNumber == "---" && _ReviewPurchase == null ? true : false;
                var POParts_BOW_Tb = POParts_BOW_Local;

                var POParts_QtyLblTbStackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
                // The width is reduced by 13 here and restored two lines below, so the quantity
                // cell ends up at the full template width.
                var POParts_QtyLblTb = new TextBox() { Text = qty, BorderThickness = Parts_QtyLblTb1.BorderThickness, FontWeight = FontWeights.Normal, Width = Parts_QtyLblTb1.Width - 13, Height = Parts_QtyLblTb1.Height, Margin = Parts_QtyLblTb1.Margin, Background = lightOrangeColor, VerticalContentAlignment = Parts_QtyLblTb1.VerticalContentAlignment, HorizontalContentAlignment = Parts_QtyLblTb1.HorizontalContentAlignment, IsHitTestVisible = true, IsReadOnly = true, Tag = item, IsTabStop = false };
                POParts_QtyLblTbStackPanel.Children.Add(POParts_QtyLblTb);
                POParts_QtyLblTb.Width += 13;


                lineItem.Children.Add(POParts_DescLblTb_Local);
                lineItem.Children.Add(POParts_BOW_Local);
                lineItem.Children.Add(POParts_QtyLblTbStackPanel);
                // Unlike parts rows, this row's Tag is the BasicCompData itself rather than an ID
                // string.
                lineItem.Tag = item;
                BOPartsOrderStack.Children.Add(lineItem);
            }
            #endregion
        }

    }
}
