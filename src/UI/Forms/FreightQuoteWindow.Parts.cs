/*
 * Builds and maintains the rows of the freight quote window's item list and keeps the order amount
 * in step with them. The add-part button loads quote items and parts from the database and opens a
 * part picker. The chosen part becomes a row of controls, and each of its sub-items becomes a
 * read-only row below it. CalcOrderAmountTb then adds the design tab prices to quantity times
 * price from every part row, writes the total and triggers the freight calculation. Clicking a
 * design's image border instead lists that design's components grouped by part number.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using Image = System.Windows.Controls.Image;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for FreightQuoteWindow.xaml
    /// </summary>
    public partial class FreightQuoteWindow : Window
    {
        private void StructureImageBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag check on the Border ensures only borders carrying DesignTabData are handled;
            // other senders are ignored without feedback.
            if (sender is Border && (sender as Border).Tag != null && (sender as Border).Tag is DesignTabData)
            {
                Border b = sender as Border;
                StackPanel sp = b.Child as StackPanel;
                // The component list is taken from the Tag of the Grid that is the first child of
                // the border's StackPanel, not from the border's own Tag. If that Tag is not
                // DesignTabInformation, sel_di is null and the beep branch runs.
                Grid c = sp.Children[0] as Grid;
                DesignTabInformation sel_di = c.Tag as DesignTabInformation;
                DesignTabData dt = (sender as Border).Tag as DesignTabData;
                string components = String.Empty;
                Dictionary<string, Component2D> names = new Dictionary<string, Component2D>();
                Dictionary<string, int> extras = new Dictionary<string, int>();
                if (sel_di != null && sel_di.DesignTabComponentList.Count > 0)
                {
                    // The first component seen for a part number keeps its own Qty, and every
                    // later component with that number adds exactly 1, whatever its Qty. For
                    // example, three components with part number A, the first with Qty 2, give
                    // extras[A] = 2 and a line "(4) A - name".
                    foreach (KeyValuePair<string, Component2D> dlc in sel_di.DesignTabComponentList)
                    {
                        // Parts are grouped by part number by counting further components seen
                        // with that number on top of the first component's Qty, without writing
                        // into the shared Component2D.
                        if (!names.ContainsKey(dlc.Value.PartNumber)) { names.Add(dlc.Value.PartNumber, dlc.Value); extras.Add(dlc.Value.PartNumber, 0); }
                        else extras[dlc.Value.PartNumber] += 1;
                    }
                    foreach(Component2D di in names.Values)
                    {
                        // The name shown is taken from the first component seen for that part
                        // number.
                        components += String.Format("({0}) {1} - {2}\n", di.Qty + extras[di.PartNumber], di.PartNumber, di.ComponentName);
                    }
                    ScrollerMsgBox sb = new ScrollerMsgBox("Components", components, "Arial", Brushes.Transparent, 400, 600);
                    sb.ShowDialog();
                }
                else if (PDU.Instance.DebugBeep)
                    Console.Beep();
            }
        }


        /// <summary>
        /// CalcOrderAmountTb: calculates the total ammount if any.
        /// </summary>
        private void CalcOrderAmountTb()
        {
            // The total starts from the design tab prices and then adds quantity times price from
            // each part row in the item stack.
            Double OrderAmount = 0.0;
            foreach (DesignTabInformation dti in _DesignTabDictionary.Values)
            {
                OrderAmount += dti.CurrentPriceValue;
            }

            foreach (var o in FreightItemsDetailStack.Children)
            {
                if (o is StackPanel)
                {
                    try
                    {
                        StackPanel sp = o as StackPanel;
                        // Rows built by AddPart are expected to hold seven controls in the order
                        // part number, description, color, qty, price, adjusted price and delete
                        // button, so indexes 3 and 4 are read as qty and price. Sub-part rows
                        // build four controls and so add nothing.
                        if (sp.Children.Count == 7)
                        {
                            Double qty;
                            // A failed parse leaves the value at 0, so a row with blank or
                            // non-numeric text adds nothing. For example, qty "2" and price "12.5"
                            // add 25.
                            Double.TryParse((sp.Children[3] as TextBox).Text.Trim(), out qty);
                            Double price;
                            Double.TryParse((sp.Children[4] as TextBox).Text.Trim(), out price);
                            OrderAmount += price * qty;
                        } 
                    }
                    catch
                    {
                        // A failing row is only logged; the rows after it are still summed.
                        Console.WriteLine("Error Calculating Order Amount");
                    }
                }
            }
            // The total is written with default double formatting, with no rounding or currency
            // format applied.
            OrderAmountTb.Text = String.Format("{0}", OrderAmount);
            // The freight recalculation is started directly with a null sender after every amount
            // update.
            CalcFreightBtn_Click(null, new RoutedEventArgs());
        }

        private StackPanel AddPart(PartsTableExt part, bool calcFreight)
        {
            // The row's Tag is a random number, unlike sub-part rows, whose Tag links them back to
            // their parent row.
            StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3), Tag = Utilities.Utilities.GetRandomNumber(100000000, 999999999) };
            // This pauses the UI thread for 30 ms each time a row is added.
            System.Threading.Thread.Sleep(30);
            Brush backg = Brushes.Black;
            // The index used in control names is one more than the number of rows already in the
            // stack, counting sub-part rows as well.
            int index = FreightItemsDetailStack.Children.Count + 1;
            CreateTextBoxInStackPanel(part.PartNumber, $"PartNumber|{index}", PtPartNumber, sp, backg, Brushes.White, true, true);
            CreateTextBoxInStackPanel(part.Description, $"Description|{index}", PtDescription, sp, backg, Brushes.White, true, true);
            TextBox qty, price;
            //If a materrial and color is associated within the database, populate all the available colors for the material type.
            //From the list of colors, we can use that to set the selectedindex of the drop down list.
            if (part.Material != String.Empty)
            {
                
                PlayDesignerData.COLOR.ColorableItem ci = ColorManager.Instance.GetColorableItemByPrefix(part.Material);
                Dictionary<string, MaterialColor> md = ci != null ? ColorManager.Instance.GetColorDictionaryForMaterial(ci.Material) : null;
                ComboBox cb = null;
                // A color drop-down is built only when the material prefix resolves to a colorable
                // item with a color dictionary; otherwise the stored color is shown as text.
                if (ci != null && md != null)
                {
                    List<String> l = new List<String>();
                    foreach (KeyValuePair<string, MaterialColor> mk in md)
                    {
                        l.Add(mk.Value.FullName);
                    }

                    cb = CreateComboBoxInStackPanel(l, PtColor, sp, Brushes.WhiteSmoke, false, hitTestVisible: true);
                    if (part.Color != String.Empty)
                    {
                        // The stored color text is matched against the drop-down's full color
                        // names to choose the selected entry.
                        cb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(cb, part.Color);
                    }
                }
                else
                {
                    CreateTextBoxInStackPanel(part.Color, $"Color|{index}", PtColor, sp, backg, Brushes.White, true, true);
                }
            }
            else
            {
                CreateTextBoxInStackPanel(part.Color, $"Color|{index}", PtColor, sp, backg, Brushes.White, true, true);
            }
            qty = CreateTextBoxInStackPanel(part.Qty.ToString(), $"Qty|{index}", PtQty, sp, backg, Brushes.White, false, true);
            price = CreateTextBoxInStackPanel(part.Price.ToString(), $"Price|{index}", PriceHeader, sp, backg, Brushes.White, false, true);
            String tqp = (part.Price * part.Qty).ToString();
            TextBox totalqtyprice = CreateTextBoxInStackPanel(tqp, $"AdjPrice|{index}", AdjPriceHeader, sp, backg, Brushes.WhiteSmoke, true, false);

            // Each of the three editable boxes gets its own five-item list in its Tag: the qty
            // box, the price box, a new box holding "0", a new box holding the starting price, and
            // the adjusted total box. The first, second and fifth items are shared between the
            // lists; the two new boxes are separate in each list.
            qty.Tag = new List<TextBox>() { qty, price, new TextBox() { Text = "0" }, new TextBox() { Text = part.Price.ToString() }, totalqtyprice };
            price.Tag = new List<TextBox>() { qty, price, new TextBox() { Text = "0" }, new TextBox() { Text = part.Price.ToString() }, totalqtyprice };
            totalqtyprice.Tag = new List<TextBox>() { qty, price, new TextBox() { Text = "0" }, new TextBox() { Text = part.Price.ToString() }, totalqtyprice };

            Button del = new Button
            {
                Content = "\xE10A",
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Width = 23,
                Height = 23,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(5, 0, 0, 0),
                Tag = sp,
                Background = Brushes.WhiteSmoke
            };
            // The button's Tag holds the row panel, so the click handler can tell which row it
            // belongs to.
            del.Click += DeleteItemBtn_Click;
            sp.Children.Add(del);
            // Edits to qty and price are wired to their change handlers only when the user class
            // equals this literal. For other users, typing in those boxes does not trigger those
            // handlers.
            if (_MainWindow.UserInformation.UserClass == "Quavivan")
            {
                qty.TextChanged += QtyTb_TextChanged;
                price.TextChanged += PriceTb_TextChanged;
            }
            FreightItemsDetailStack.Children.Add(sp);
            FreightItemsDetailStack.UpdateLayout();
            // Callers that pass false can add sub-part rows first and then recalculate the amount
            // once.
            if (calcFreight) CalcOrderAmountTb();
            return sp;
        }

        private void AddSubPart(PurchasesPartsDetailExt subpart, PartsTableExt parentPart, StackPanel NewPart)
        {
            // The Tag list stores the parent row panel, the parent part and the sub-part in that
            // order, linking this row to the part it came from.
            StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3), Tag = new List<object>() { NewPart, parentPart, subpart } };
            Brush backg = Brushes.Black;
            int index = FreightItemsDetailStack.Children.Count + 1;
            CreateTextBoxInStackPanel(subpart.PartNumber, $"PartNumber|{index}", PtPartNumber, sp, backg, ltgray, true, false);
            CreateTextBoxInStackPanel(subpart.Description, $"Description|{index}", PtDescription, sp, backg, ltgray, true, false);
            // Color handling mirrors AddPart: a drop-down when the material resolves to a color
            // dictionary, otherwise a text box, both drawn on the light gray background.
            if (subpart.Material != String.Empty)
            {
                ComboBox cb = null;
                ColorableItem ci =ColorManager.Instance.GetColorableItemByPrefix(subpart.Material);
                Dictionary<string, MaterialColor> md = ci != null ? ColorManager.Instance.GetColorDictionaryForMaterial(ci.Material) : null;
                if (ci != null && md != null)
                {
                    List<String> l = new List<String>();
                    foreach (KeyValuePair<string, MaterialColor> mk in md)
                    {
                        l.Add(mk.Value.FullName);
                    }
                    cb = CreateComboBoxInStackPanel(l, PtColor, sp, ltgray, false, hitTestVisible: true);
                    if (subpart.Color != String.Empty)
                    {
                        cb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(cb, subpart.Color);
                    }
                }
                else
                {
                    CreateTextBoxInStackPanel(subpart.Color, $"Color|{index}", PtColor, sp, backg, ltgray, false, true);
                }
            }
            else
            {
                CreateTextBoxInStackPanel(subpart.Color, $"Color|{index}", PtColor, sp, backg, ltgray, false, true);
            }
            
            // The sub-row ends after the quantity, with no price, total or delete button, so it is
            // not counted by CalcOrderAmountTb.
            CreateTextBoxInStackPanel(subpart.Qty.ToString(), $"Qty|{index}", PtQty, sp, backg, ltgray, true, false);
            FreightItemsDetailStack.Children.Add(sp);
            FreightItemsDetailStack.UpdateLayout();
        }
        #region private void AddPurchasePartBtn_Click(object sender, RoutedEventArgs e)
        private void AddPurchasePartBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pricing is requested only while the main window's pricing list is still empty.
                bool getpricing = _MainWindow.PD_Pricing.Count == 0;
                Dictionary<string, List<ComponentData>> QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, getpricing);
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(15);
                // Invoke on the window's own dispatcher at ContextIdle runs the block
                // synchronously. It repeats the fetch, with a delay between tries, until a
                // dictionary comes back, and only then hides the wait overlay.
                Dispatcher.Invoke(() =>
                {
                    while (QuoteItemsDictionary == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, getpricing);
                    }
                    WaitBorder.Visibility = Visibility.Collapsed;
                }, System.Windows.Threading.DispatcherPriority.ContextIdle);

                // This replaces the main window's parts dictionary with a fresh load, retried the
                // same way until it is not null.
                _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(15);
                Dispatcher.Invoke(() =>
                {
                    while (_MainWindow.PartsDictionary == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                    }
                    WaitBorder.Visibility = Visibility.Collapsed;
                }, System.Windows.Threading.DispatcherPriority.ContextIdle);

                AddPartWindow ap = new AddPartWindow(_MainWindow, QuoteItemsDictionary, true) { Topmost = true };
                ap.ShowDialog();
                // Nothing is added if the picker closes without a part or with an empty part
                // number.
                if (ap.Part != null && ap.Part.PartNumber != String.Empty)
                {
                    bool shouldadd = true;
                    foreach (PartsTableExt pte in _ListedPartsList)
                    {
                        // Only a listed part with a nonzero MaxQty and the same part number blocks
                        // the add; listed parts with MaxQty 0 can be added again.
                        if (pte.MaxQty != 0 && pte.PartNumber == ap.Part.PartNumber)
                        {
                            shouldadd = false;
                            break;
                        }
                    }
                    if (shouldadd)
                    {
                        // A fresh Guid is assigned, so the ItemID key does not match any earlier
                        // entry and the part is stored and shown as a new row.
                        ap.Part.ItemID = Guid.NewGuid();
                        // UpdatedPartsTable is a unique list of additional parts.
                        if (!_UpdatedPartsTable.ContainsKey(ap.Part.ItemID.ToString()))
                        {
                            _UpdatedPartsTable.Add(ap.Part.ItemID.ToString(), ap.Part);
                            StackPanel sp = AddPart(ap.Part, calcFreight: false);
                            if (ap.Part.SubItemsExt.Count > 0)
                            {
                                foreach (PurchasesPartsDetailExt ps in ap.Part.SubItemsExt)
                                {
                                    AddSubPart(ps, ap.Part, sp);
                                }
                            }
                        }
                        // The amount and freight are recalculated once, after the part row and all
                        // of its sub-part rows have been added.
                        CalcOrderAmountTb();
                    }
                    else
                    {
                        MessageBox.Show(@"Cannot add a part with a minimum qty that is already listed.", @"Cannot Add Part");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading, picking or adding is only written to the console, and
                // the user gets no message.
                Console.WriteLine(ex.Message);
            }
        }
        #endregion
    }
}
