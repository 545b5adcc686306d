/*
 * Builds and maintains the editable rows of the quote request's parts list, and adds file
 * attachments to the request. Each row is a horizontal StackPanel placed in PartsListDetailStack:
 * part number, description, colour, quantity, price, discount, price each and adjusted price,
 * followed by a delete button. Sub-part rows go directly under their parent row and carry a tag
 * that points back to it, so deleting the parent also deletes them. The quantity, price and
 * discount boxes share a list of the row's boxes so their change handlers can recompute the
 * totals. UpdateListedPartsList rebuilds _ListedPartsList from the visible rows, and adding or
 * deleting parts depends on that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using Microsoft.Win32;
using PlayDesignerData;
using PlayDesignerData.COLOR;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for PartsQuoteRequest.xaml
    /// </summary>
    public partial class PartsQuoteRequest : Window
    {
        /// <summary>
        /// Adds a row built from raw strings, which is what the blank-row button uses. These rows
        /// get no row tag and no shared box list, and no change handlers are attached, so their
        /// totals are not recomputed while the user types.
        /// </summary>
        private void AddPart(string partNumber, string description, string color, string qty, string price, string discount, string adjprice)
        {
            StackPanel sp = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 3)
            };

            // The index is 1-based and counts every row already listed, sub-part rows included.
            // With two rows present, the new boxes are named with "|3", for example "Qty|3".
            int spIndex = PartsListDetailStack.Children.Count + 1;

            Brush fg = Brushes.Black;

            _ = CreateTextBoxInStackPanel(partNumber, $"PartNumber|{spIndex}", PtPartNumber, sp, fg, Brushes.Yellow, false, true);
            _ = CreateTextBoxInStackPanel(description, $"Description|{spIndex}", PtDescription, sp, fg, Brushes.Yellow, false, true);
            _ = CreateTextBoxInStackPanel(color, $"Color|{spIndex}", PtColor, sp, fg, Brushes.Yellow, false, true);
            TextBox qtyCtrl = CreateTextBoxInStackPanel(qty, $"Qty|{spIndex}", PtQty, sp, fg, Brushes.Yellow, false, true);
            // A price or discount of "0" is shown as an empty box rather than a zero.
            TextBox priceCtrl = CreateTextBoxInStackPanel(price != "0" ? price : "", $"Price|{spIndex}", PriceHeader, sp, fg, Brushes.Yellow, true, false);
            TextBox discountCtrl = CreateTextBoxInStackPanel(discount != "0" ? discount : "", $"Discount|{spIndex}", DiscountHeader, sp, fg, Brushes.Yellow, true, false);
            Double p, d;
            // If parsing fails, including on an empty string, TryParse leaves the value at 0. A
            // blank row therefore works out to a price each of 0, which the next step shows as
            // empty.
            Double.TryParse(price, out p);
            Double.TryParse(discount, out d);
            // Worked example: price "12" and discount "25" give 12 * ((100 - 25) / 100) = 9, so
            // the price-each box shows "9".
            Double adjp = p * ((100 - d) / 100);
            string adjpstr = adjp == 0 ? string.Empty : adjp.ToString();
            TextBox priceEachCtrl = CreateTextBoxInStackPanel(adjpstr, $"PriceEaTb|{spIndex}", PriceEachHeader, sp, fg, Brushes.Yellow, true, false);
            TextBox adjPriceCtrl = CreateTextBoxInStackPanel(adjprice != "0" ? adjprice : "", $"AdjPrice|{spIndex}", AdjPriceHeader, sp, fg, Brushes.Yellow, true, false);

            // The button's Tag holds its own row. The click handler finds the row through the
            // button's Parent, and that is the panel this button is added to.
            Button delBtn = new Button
            {
                Content = "\uE10A",
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Width = 23, // Adjust as needed to fit the icon
                Height = 23, // Adjust as needed to fit the icon
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(5, 0, 0, 0), // Adjust margin if necessary
                Tag = sp,
                Background = Brushes.WhiteSmoke
            };

            delBtn.Click += DeleteItemBtn_Click;
            sp.Children.Add(delBtn);

            PartsListDetailStack.Children.Add(sp);
            // Forces a layout pass so the new row is measured and arranged before the method
            // returns.
            PartsListDetailStack.UpdateLayout();
        }

        /// <summary>
        /// Recomputes the adjusted price when the quantity changes. This handler is attached only
        /// to rows built by AddPart(PartsTableExt), whose boxes carry the shared box list in their
        /// Tag.
        /// </summary>
        private void QtyTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox && (sender as TextBox).Tag != null)
            {
                TextBox tb = sender as TextBox;

                // The list order is fixed by AddPart: 0 part number, 1 description, 2 colour (null
                // when a combo box is used), 3 quantity, 4 price, 5 discount, 6 price each, 7
                // adjusted price.
                if (tb.Tag is List<TextBox>)
                {
                    List<TextBox> tbList = tb.Tag as List<TextBox>;
                    TextBox pnTb = tbList[0];
                    TextBox pdTb = tbList[1];
                    TextBox clTb = tbList[2];
                    TextBox qtTb = tbList[3];
                    TextBox pcTb = tbList[4];
                    TextBox dsTb = tbList[5];
                    TextBox peTb = tbList[6];
                    TextBox paTb = tbList[7];

                    double qt, pc, ds, ad;
                    Double.TryParse(tb.Text.Trim(), out qt);
                    Double.TryParse(pcTb.Text.Trim(), out pc);
                    Double.TryParse(dsTb.Text.Trim(), out ds);

                    if (_MainWindow.PartsDictionary.ContainsKey(pnTb.Text.Trim()))
                    {
                        PartsTableExt ptexist = _MainWindow.PartsDictionary[pnTb.Text.Trim()];

                        // A MaxQty of 0 means no cap. For example, with MaxQty 5 a typed 8 becomes
                        // 5 and the box text is reset. Setting Text raises TextChanged again, but
                        // on that pass the quantity equals the cap and nothing changes.
                        if (ptexist.MaxQty != 0 && ptexist.MaxQty < qt)
                        {
                            qt = ptexist.MaxQty;
                            tb.Text = qt.ToString();
                        }
                    }

                    // Worked example: price 10, quantity 4, discount 15 gives 10 * 4 * 0.85 = 34.
                    ad = pc * qt * ((100 - ds) / 100);

                    paTb.Text = ad.ToString();

                    // Keeps _ListedPartsList in step with the new quantity, because the add-part
                    // check reads that list.
                    UpdateListedPartsList();
                }
            }
        }

        /// <summary>
        /// Recomputes price each and the adjusted price from the new price. If the part has a
        /// default price in _PurchasePartsDictionary and the typed price differs from it, the whole
        /// row turns red and the price box's tooltip shows the default.
        /// </summary>
        private void PriceTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox && (sender as TextBox).Tag != null)
            {
                TextBox tb = sender as TextBox;

                if (tb.Tag is List<TextBox>)
                {
                    List<TextBox> tbList = tb.Tag as List<TextBox>;
                    TextBox pnTb = tbList[0];
                    TextBox pdTb = tbList[1];
                    TextBox clTb = tbList[2];
                    TextBox qtTb = tbList[3];
                    TextBox pcTb = tbList[4];
                    TextBox dsTb = tbList[5];
                    TextBox peTb = tbList[6];
                    TextBox paTb = tbList[7];

                    double qt, pc, ds, pe, ad;
                    Double.TryParse(qtTb.Text.Trim(), out qt);
                    Double.TryParse(tb.Text.Trim(), out pc);
                    Double.TryParse(dsTb.Text.Trim(), out ds);

                    // Price each ignores quantity, and the adjusted price includes it. Price 20
                    // with discount 10 gives 18 each, and with quantity 3 gives 54.
                    pe = pc * ((100 - ds) / 100);
                    ad = pc * qt * ((100 - ds) / 100);

                    peTb.Text = pe.ToString();
                    paTb.Text = ad.ToString();

                    string pnstr = pnTb.Text.Trim();

                    // The comparison is made on text. A stored 12.5 against a typed "12.50" counts
                    // as different and marks the row red.
                    if (_PurchasePartsDictionary.ContainsKey(pnstr) && _PurchasePartsDictionary[pnstr].Price.ToString() != tb.Text.Trim())
                    {
                        foreach (TextBox tbtl in tbList)
                        {
                            // The colour entry is null when the row uses a colour combo box, so it
                            // is skipped.
                            if (tbtl == null)
                                continue;

                            tbtl.Foreground = Brushes.Red;
                            tb.ToolTip = $"Default Price: {_PurchasePartsDictionary[pnstr].Price.ToString()}";
                        }
                    }
                    else
                    {
                        foreach (TextBox tbtl in tbList)
                        {
                            if (tbtl == null)
                                continue;

                            tbtl.Foreground = Brushes.Black;
                            tb.ToolTip = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the adjusted price from the new discount. It marks the row red with the
        /// default discount as tooltip when the typed value differs from _PurchasePartsDictionary,
        /// using the same text comparison as the price handler. Price each is not updated here.
        /// </summary>
        private void DiscountTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox && (sender as TextBox).Tag != null)
            {
                TextBox tb = sender as TextBox;

                if (tb.Tag is List<TextBox>)
                {
                    List<TextBox> tbList = tb.Tag as List<TextBox>;
                    TextBox pnTb = tbList[0];
                    TextBox pdTb = tbList[1];
                    TextBox clTb = tbList[2];
                    TextBox qtTb = tbList[3];
                    TextBox pcTb = tbList[4];
                    TextBox dsTb = tbList[5];
                    TextBox peTb = tbList[6];
                    TextBox paTb = tbList[7];

                    double qt, pc, ds, ad;
                    Double.TryParse(qtTb.Text.Trim(), out qt);
                    Double.TryParse(pcTb.Text.Trim(), out pc);
                    Double.TryParse(tb.Text.Trim(), out ds);

                    ad = pc * qt * ((100 - ds) / 100);

                    paTb.Text = ad.ToString();

                    string pnstr = pnTb.Text.Trim();

                    if (_PurchasePartsDictionary.ContainsKey(pnstr) && _PurchasePartsDictionary[pnstr].Discount.ToString() != tb.Text.Trim())
                    {
                        foreach (TextBox tbtl in tbList)
                        {
                            // The null-conditional skips the colour slot when that column is a
                            // combo box.
                            tbtl?.SetValue(TextBox.ForegroundProperty, Brushes.Red);
                            tb.ToolTip = $"Default Discount: {_PurchasePartsDictionary[pnstr].Discount.ToString()}";
                        }
                    }
                    else
                    {
                        foreach (TextBox tbtl in tbList)
                        {
                            tbtl?.SetValue(TextBox.ForegroundProperty, Brushes.Black);
                            tb.ToolTip = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a row for a part chosen in AddPartWindow and returns the row panel, so the caller
        /// can hang sub-part rows off it.
        /// </summary>
        private StackPanel AddPart(PartsTableExt part)
        {
            // The random number identifies this row. DeleteItemBtn_Click compares it, as text,
            // with the parent stored in sub-part row tags to decide which sub-rows to remove.
            StackPanel spLine = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 3),
                Tag = Utilities.Utilities.GetRandomNumber(100000000, 999999999)
            };

            // Blocks the calling UI thread for 30 ms each time a row is added.
            System.Threading.Thread.Sleep(30);

            int spIndex = PartsListDetailStack.Children.Count + 1;

            Brush pnfg = Brushes.Black;

            // When the part's price differs from its entry in _PurchasePartsDictionary, the whole
            // row is drawn in red from the start.
            if (_PurchasePartsDictionary.ContainsKey(part.PartNumber))
            {
                if (_PurchasePartsDictionary[part.PartNumber].Price != part.Price)
                    pnfg = Brushes.Red;
            }
            TextBox pnTb = CreateTextBoxInStackPanel(part.PartNumber, $"PartNumber|{spIndex}", PtPartNumber, spLine, pnfg, Brushes.White, true, true);
            TextBox pdTb = CreateTextBoxInStackPanel(part.Description, $"Description|{spIndex}", PtDescription, spLine, pnfg, Brushes.White, true, true);
            TextBox clTb = null;
            bool editableColor = true;

            // A non-empty material may give a colour combo box. An empty material always gives a
            // plain colour text box.
            if (part.Material != string.Empty)
            {
                ComboBox cb = null;

                // The material prefix picks the colour set; when nothing matches, a colour
                // text box is added instead so the row keeps its columns.
                ColorableItem ci = ColorManager.Instance.GetColorableItemByPrefix(part.Material);
                // When no colourable item matches the prefix, cd stays null and the else branch
                // adds a text box instead.
                Dictionary<string, MaterialColor> cd = ci != null ? ColorManager.Instance.GetColorDictionaryForMaterial(ci.Material) : null;

                if (cd != null)
                {
                    List<string> colors = new List<string>();

                    foreach (KeyValuePair<string, MaterialColor> s in cd)
                    {
                        // The list holds each colour's FullName, in the dictionary's enumeration
                        // order.
                        colors.Add(s.Value.FullName);
                    }

                    // The flag is fixed at false, so the alphabetical sort below never runs and
                    // the order above is kept.
                    bool rankOrder = false;

                    if (rankOrder)
                    {
                        IOrderedEnumerable<string> sorted_colors = colors.OrderBy(clrs => clrs);
                        colors = sorted_colors.ToList();
                    }

                    if (colors.Count > 0)
                    {
                        // "TBD" goes first, but only when the material has at least one colour.
                        colors.Insert(0, "TBD");
                    }

                    cb = CreateComboBoxInStackPanel(
                        colors,
                        PtColor,
                        spLine,
                        Brushes.WhiteSmoke,
                        false,
                        true);

                    if (part.Color != string.Empty)
                    {
                        // The stored colour text is mapped to a list position by the utility. No
                        // selection is made when the part has no colour.
                        cb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(cb, part.Color);
                    }
                }
                else
                {
                    clTb = CreateTextBoxInStackPanel(part.Color, $"Color|{spIndex}", PtColor, spLine, pnfg, Brushes.White, true, true);
                }
            }
            else
            {
                clTb = CreateTextBoxInStackPanel(part.Color, $"Color|{spIndex}", PtColor, spLine, pnfg, Brushes.White, true, true);
                // No material means no colour choice, and clTb holds this text box in place of a
                // combo box.
                editableColor = false;
            }

            var qtTb = CreateTextBoxInStackPanel(part.Qty.ToString(), $"Qty|{spIndex}", PtQty, spLine, pnfg, Brushes.White, false, true);
            var pcTb = CreateTextBoxInStackPanel(part.Price.ToString(), $"Price|{spIndex}", PriceHeader, spLine, pnfg, Brushes.White, false, true);
            var dsTb = CreateTextBoxInStackPanel(part.Discount.ToString(), $"Discount|{spIndex}", DiscountHeader, spLine, pnfg, Brushes.White, false, true);
            // Price each, for example price 40 with discount 25 gives 40 * 0.75 = 30. The adjusted
            // price below also multiplies by quantity, so quantity 2 gives 60.
            Double dsAdj = part.Price * ((100 - part.Discount) / 100);
            var peTb = CreateTextBoxInStackPanel(dsAdj.ToString(), $"PriceEaTb|{spIndex}", PriceEachHeader, spLine, pnfg, Brushes.WhiteSmoke, true, false);
            string adjPrice = (part.Price * part.Qty * ((100 - part.Discount) / 100)).ToString();
            var paTb = CreateTextBoxInStackPanel(adjPrice, $"AdjPrice|{spIndex}", AdjPriceHeader, spLine, pnfg, Brushes.WhiteSmoke, true, false);

            // Each editable box carries its own copy of the same eight-entry list, in the order
            // the change handlers index into. Slot 2 is null when the colour is a combo box.
            qtTb.Tag = new List<TextBox>() { pnTb, pdTb, clTb, qtTb, pcTb, dsTb, peTb, paTb };
            pcTb.Tag = new List<TextBox>() { pnTb, pdTb, clTb, qtTb, pcTb, dsTb, peTb, paTb };
            dsTb.Tag = new List<TextBox>() { pnTb, pdTb, clTb, qtTb, pcTb, dsTb, peTb, paTb };
            peTb.Tag = new List<TextBox>() { pnTb, pdTb, clTb, qtTb, pcTb, dsTb, peTb, paTb };
            paTb.Tag = new List<TextBox>() { pnTb, pdTb, clTb, qtTb, pcTb, dsTb, peTb, paTb };

            // The button is tagged with its row. Deletion finds the row through the button's
            // Parent.
            Button delBtn = new Button
            {
                Content = "\uE10A",
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Width = 23, // Adjust as needed to fit the icon
                Height = 23, // Adjust as needed to fit the icon
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(5, 0, 0, 0), // Adjust margin if necessary
                Tag = spLine,
                Background = Brushes.WhiteSmoke
            };

            delBtn.Click += DeleteItemBtn_Click;
            spLine.Children.Add(delBtn);

            // The recalculation handlers are attached only for this user class. For other users,
            // edits leave price each, the adjusted price and the row colours unchanged.
            if (_MainWindow.UserInformation.UserClass == "Quavivan")
            {
                qtTb.TextChanged += QtyTb_TextChanged;
                pcTb.TextChanged += PriceTb_TextChanged;
                dsTb.TextChanged += DiscountTb_TextChanged;
            }

            PartsListDetailStack.Children.Add(spLine);
            PartsListDetailStack.UpdateLayout();

            return spLine;
        }
        /// <summary>
        /// Adds a read-only-styled grey row for one sub-part directly below whatever is currently
        /// last in the list. The caller runs it right after adding the parent, so the sub-rows
        /// follow their parent.
        /// </summary>
        private void AddSubPart(PurchasesPartsDetailExt subpart, PartsTableExt parentPart, StackPanel NewPart)
        {
            // The tag links the sub-row to its parent row panel, the parent part and the sub-part.
            // DeleteItemBtn_Click reads these three entries by position.
            StackPanel spLine = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 3),
                Tag = new List<object> { NewPart, parentPart, subpart }
            };

            int spIndex = PartsListDetailStack.Children.Count + 1;

            Brush pnfg = Brushes.Black;

            // Sub-part rows have no price columns and no delete button. Only the part number,
            // description, colour and quantity are shown.
            _ = CreateTextBoxInStackPanel(subpart.PartNumber, $"PartNumber|{spIndex}", PtPartNumber, spLine, pnfg, ltgray, true, false);
            _ = CreateTextBoxInStackPanel(subpart.Description, $"Description|{spIndex}", PtDescription, spLine, pnfg, ltgray, true, false);

            if (subpart.Material != string.Empty)
            {
                ComboBox cb = null;

                ColorableItem ci = ColorManager.Instance.GetColorableItemByPrefix(subpart.Material);
                Dictionary<string, MaterialColor> cd = ci != null ? ColorManager.Instance.GetColorDictionaryForMaterial(ci.Material) : null;

                if (cd != null)
                {
                    List<string> colors = new List<string>();

                    foreach (KeyValuePair<string, MaterialColor> s in cd)
                    {
                        colors.Add(s.Value.FullName);
                    }

                    bool rankOrder = false;

                    if (rankOrder)
                    {
                        IOrderedEnumerable<string> sorted_colors = colors.OrderBy(clrs => clrs);
                        colors = sorted_colors.ToList();
                    }

                    if (colors.Count > 0)
                    {
                        colors.Insert(0, "TBD");
                    }
                    
                    cb = CreateComboBoxInStackPanel(
                        colors,
                        PtColor,
                        spLine,
                        ltgray,
                        false,
                        true);

                    if (subpart.Color != string.Empty)
                    {
                        cb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(cb, subpart.Color);
                    }
                }
                else
                {
                    // As in AddPart, a material with no matching colour set falls back to a text
                    // box so the column count stays the same.
                    _ = CreateTextBoxInStackPanel(subpart.Color, $"Color|{spIndex}", PtColor, spLine, pnfg, ltgray, false, true);
                    
                }
            }
            else
            {
                _ = CreateTextBoxInStackPanel(subpart.Color, $"Color|{spIndex}", PtColor, spLine, pnfg, ltgray, false, true);
            }

            _ = CreateTextBoxInStackPanel(subpart.Qty.ToString(), $"Qty|{spIndex}", PtQty, spLine, pnfg, ltgray, true, false);

            PartsListDetailStack.Children.Add(spLine);
            PartsListDetailStack.UpdateLayout();
        }

        /// <summary>
        /// Reloads the quote items and the parts table, opens AddPartWindow, and adds the chosen
        /// part with its sub-parts unless a capped part with that number is already listed.
        /// Exceptions are only written to the console.
        /// </summary>
        private void AddPurchasePartBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Whether PD_Pricing is empty is passed to the quote-items query as its last
                // argument.
                bool quoteItemsIsEmpty = _MainWindow.PD_Pricing.Count == 0;

                Dictionary<string, List<ComponentData>> Table_Quote_Items =
                    Utilities.GALMELIN_Quavivan.GetQuoteItemsFromDatabase(
                        _MainWindow,
                        PDU.Instance.QuoteItemsTableName,
                        "All",
                        false,
                        quoteItemsIsEmpty);

                // The parts table is reloaded on every click, which replaces the dictionary the
                // quantity handler and UpdateListedPartsList read from.
                _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);

                // Retries once if the parts table does not load; if it is still unavailable the
                // user is told and nothing is added.
                if (_MainWindow.PartsDictionary == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                }

                if (_MainWindow.PartsDictionary == null)
                {
                    MessageBox.Show("The parts table could not be loaded.", "Cannot Add Part");
                    return;
                }

                // Refreshes _ListedPartsList from the rows so the duplicate check below sees
                // current quantities.
                UpdateListedPartsList();

                AddPartWindow apw = new AddPartWindow(_MainWindow, Table_Quote_Items, true);

                apw.Topmost = true;
                // The dialog is modal, so apw.Part is read only after the window closes.
                apw.ShowDialog();

                if (apw.Part != null && apw.Part.PartNumber != string.Empty)
                {
                    bool canadd = true;

                    // Only parts with a nonzero MaxQty block a second entry. Uncapped parts can be
                    // listed any number of times.
                    foreach (PartsTableExt pt in _ListedPartsList)
                    {
                        if (pt.MaxQty != 0 && pt.PartNumber == apw.Part.PartNumber)
                        {
                            canadd = false;
                            break;
                        }
                    }

                    if (canadd)
                    {
                        // A new Guid is the key in _UpdatedPartsTable, so the same part number can
                        // be added more than once as separate items.
                        apw.Part.ItemID = Guid.NewGuid();

                        if (!_UpdatedPartsTable.ContainsKey(apw.Part.ItemID.ToString()))
                        {
                            _UpdatedPartsTable.Add(
                                apw.Part.ItemID.ToString(),
                                apw.Part);

                            StackPanel NewPart = AddPart(apw.Part);

                            // Sub-part rows are added in list order right after the parent, each
                            // tagged with the parent row returned by AddPart.
                            if (apw.Part.SubItemsExt.Count > 0)
                            {
                                foreach (PurchasesPartsDetailExt subpart in apw.Part.SubItemsExt)
                                {
                                    AddSubPart(subpart, apw.Part, NewPart);
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Cannot add a part with a minimum qty that is already listed.", "Cannot Add Part");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void AddBlankPartBtn_Click(object sender, RoutedEventArgs e)
        {
            // All-empty strings give a row with empty boxes and a delete button, and no totals.
            AddPart("", "", "", "", "", "", "");
        }

        /// <summary>
        /// Rebuilds _ListedPartsList from the visible rows. Each row's first child is read as the
        /// part number, and only numbers found in _MainWindow.PartsDictionary contribute an entry.
        /// </summary>
        private void UpdateListedPartsList()
        {
            // Cleared first, so rows removed from the list also drop out.
            _ListedPartsList.Clear();

            foreach (var child in PartsListDetailStack.Children)
            {
                if (child is StackPanel && (child as StackPanel).Children.Count > 0)
                {
                    var rowPanel = child as StackPanel;
                    var partNumber = (rowPanel.Children[0] as TextBox).Text.Trim();

                    PartsTableExt pt = null;
                    
                    if (_MainWindow.PartsDictionary.ContainsKey(partNumber))
                    {
                        pt = _MainWindow.PartsDictionary[partNumber];

                        // Only rows with more than four children get their quantity copied. Full
                        // part rows qualify, and sub-part rows have only four columns. Child 3 is
                        // the quantity box whether the colour is a box or a combo.
                        if (rowPanel.Children.Count > 4 && (rowPanel.Children[3] is TextBox))
                        {
                            string qtyText = (rowPanel.Children[3] as TextBox).Text.Trim();
                            double qty;
                            Double.TryParse(qtyText, out qty);
                            // The quantity is written onto the shared PartsTableExt in the parts
                            // dictionary. Two rows with the same part number therefore leave the
                            // last row's quantity on that entry.
                            pt.Qty = qty;
                        }
                    }

                    // The same dictionary object is added once per matching row, so repeated part
                    // numbers appear repeatedly.
                    if (pt != null) 
                        _ListedPartsList.Add(pt);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, removes the row, then removes the sub-part rows linked to it and
        /// refreshes _ListedPartsList.
        /// </summary>
        private void DeleteItemBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Parent is StackPanel)
            {
                var stackp = (sender as Button).Parent as StackPanel;
                // The confirmation text uses child 0 and child 1 when they are text boxes, and
                // empty text otherwise.
                var pn_str = stackp.Children[0] is TextBox ? (stackp.Children[0] as TextBox).Text.Trim() : string.Empty;
                var pd_str = stackp.Children[1] is TextBox ? (stackp.Children[1] as TextBox).Text.Trim() : string.Empty;
                string message = $"Are you sure you want to delete the part:\n[{pn_str}] {pd_str} ?";
                MessageBoxResult mbr = MessageBox.Show(message, "Delete Part", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (mbr == MessageBoxResult.Yes)
                {
                    // The row is removed before the scan, so the scan below only sees other rows.
                    PartsListDetailStack.Children.Remove(stackp);
                    List<StackPanel> subpartsToRemove = new List<StackPanel>();

                    // Matching sub-rows are collected first and removed after the loop, so the
                    // Children collection is not changed while it is being enumerated.
                    foreach (var child in PartsListDetailStack.Children)
                    {
                        if (child is StackPanel && (child as StackPanel).Tag != null && (child as StackPanel).Tag is List<object>)
                        {
                            List<object> objs = (child as StackPanel).Tag as List<object>;
                            StackPanel MainPart = objs[0] is StackPanel ? objs[0] as StackPanel : null;
                            PartsTableExt PartItem = objs[1] is PartsTableExt ? objs[1] as PartsTableExt : null;
                            PurchasesPartsDetailExt SubItem = objs[2] is PurchasesPartsDetailExt ? objs[2] as PurchasesPartsDetailExt : null;

                            // A sub-row matches when its parent part number equals the deleted
                            // row's part number and its stored parent panel has the same tag text.
                            // Rows from AddPart(string, ...) have no tag, so they never remove
                            // sub-rows.
                            if (SubItem != null && PartItem.PartNumber == pn_str && MainPart.Tag != null && stackp.Tag != null && MainPart.Tag.ToString() == stackp.Tag.ToString())
                            {
                                subpartsToRemove.Add(child as StackPanel);
                            }
                        }
                    }

                    foreach (StackPanel spr in subpartsToRemove)
                    {
                        PartsListDetailStack.Children.Remove(spr);
                    }

                    // Re-syncs the listed parts so the deleted part no longer blocks adding it
                    // again.
                    UpdateListedPartsList();
                }
            }
        }

        private void ExitCommand_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lets the user pick one file and adds it as an attachment line, unless it is already
        /// attached or would push the total past 20,000,000 bytes.
        /// </summary>
        private void UploadFileBtn_Click(object sender, RoutedEventArgs e)
        {
            string filter = string.Empty;
            var button = sender as Button;

            if (button != null)
            {
                var but = sender as Button;

                // A button tagged "KCD" restricts the dialog to .kcd files. Any other button shows
                // every file.
                if (but.Tag != null && but.Tag.ToString() == "KCD")
                {
                    filter = "Quavivan KCD File|*.kcd";
                }
            }

            var openFileDialog = new OpenFileDialog()
            {
                Multiselect = false
            };

            if (filter != string.Empty)
                openFileDialog.Filter = filter;

            // The dialog result is not checked. A cancelled dialog leaves FileName empty, and the
            // next test then skips the rest.
            openFileDialog.ShowDialog();

            if (openFileDialog.FileName != null && openFileDialog.FileName != string.Empty)
            {
                FileInfo fi = new FileInfo(openFileDialog.FileName);

                // The limit covers the running total plus the new file. For example, 15,000,000
                // bytes already attached plus a 6,000,000-byte file gives 21,000,000, which shows
                // the warning.
                if (_TotalAttachmentSize + fi.Length <= 20000000)
                {
                    // Duplicates are detected by full path, so two files with the same name in
                    // different folders can both be attached.
                    if (!AttachedFiles.ContainsKey(fi.FullName))
                    {
                        string fs = Utilities.Utilities.GetFileSizeTextFromLength(fi.Length);

                        // PurchaseID is left empty for this attachment entry.
                        FileAttachmentInfoExt fiext = new FileAttachmentInfoExt()
                        {
                            Filename = fi.Name,
                            DirectoryName = fi.DirectoryName,
                            FullPath = $"{fi.DirectoryName}\\{fi.Name}",
                            FileSize = fs,
                            PurchaseID = ""
                        };

                        CreateAttachmentLineItem(fiext);
                    }
                    else
                        _ = MessageBox.Show($"Cannot add the file {fi.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(fi.Length)}) because\nit is already in the attachment list.", "Attachment File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    _ = MessageBox.Show($"Cannot add the file {fi.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(fi.Length)}) because\ndoing so will exceed the 20MB file limit",
                        "File Limit Warning",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
            }
        }
    }
}
