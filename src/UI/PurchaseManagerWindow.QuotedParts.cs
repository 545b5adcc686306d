/*
 * Adds the line items of a stored part quote to the open purchase, and clears all parts from it
 * again, as two click handlers of the purchase window. The add path asks for a quote number and a
 * delivery state. It fetches the quote record and its shipping data through GALMELIN_Operations
 * and stops with a message when the quote is missing, expired, inactive or already used, or when
 * it would mix restricted-manufacturer parts with other products. It then builds one PartsTableExt
 * per quoted or top-level part and files each under its line-item GUID in _QuotedPartsDictionary,
 * _PQ_Dictionary and _MainWindow.PurchasesPartsDictionary. Both handlers then refresh the summary,
 * totals, freight and submit controls. They share the _PQOnlyPurchase flag: adding can set it and
 * lock the add buttons, and clearing resets it and unlocks them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using PurchaseManager.Utilities;
using System.Data;
using PurchaseManager.DataStructures;
using System.Windows;
using System.Windows.Media;
using PurchaseManager.UI.Helpers;
using System.Windows.Automation;
using System.Media;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        #region AddQuotedPartsBtn_Click
        /// <summary>
        /// Runs only when Utilities.IsInternetAvailable is true; otherwise the click does nothing
        /// at all, with no message. Most early exits hide WaitBorder and show a MessageBox. An
        /// empty quote number, or one already in _PQ_Dictionary, ends the handler silently without
        /// showing the wait panel.
        /// </summary>
        private void AddQuotedPartsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Catch if no internet is available
            if (Utilities.Utilities.IsInternetAvailable)
            {
                // The DeliveryState field is pre-filled with the combo box's current index as
                // text, so the prompt opens on the state already chosen in the Delivery tab, and
                // "-1" when none is chosen. Its value comes back as an index string into
                // PDU.Instance.StatesAndTerritories, which is the same list the combo box uses.
                UserPromptWindow upw = new UserPromptWindow("Add Quoted Parts", new List<FieldType>{new FieldType{Name = "PQNum", Description = "Enter PQ#", FieldWidth = 110, Value = string.Empty, ReadOnly = false },
                                                                                                    new FieldType{Name = "DeliveryState", Description = "Delivery State", FieldWidth = 185, Value = DeliveryStateCb.SelectedIndex.ToString(), ValueList = PDU.Instance.StatesAndTerritories, ReadOnly = false } }, true, true);
                // Topmost with ShowDialog makes the prompt modal and keeps it above the purchase
                // window. Execution resumes only after the user closes it, so upw.Cancel and
                // upw.Fields are final when read below.
                upw.Topmost = true;
                upw.ShowDialog();
                // A cancelled prompt falls to the final else, which only hides the wait panel;
                // nothing in the purchase changes.
                if (!upw.Cancel)
                {
                    // The index from before the prompt is saved so it can be restored below if
                    // applying the prompt's value leaves the combo box with no selection.
                    int saveselectedindex = DeliveryStateCb.SelectedIndex;
                    // If there is an index in the CB, parse it back out and set it as the selected value
                    if ((DeliveryStateCb.SelectedIndex != -1) ||
                        (DeliveryStateCb.SelectedIndex == -1 && upw.Fields["DeliveryState"].Value != string.Empty))
                    {
                        // The state is resolved in three steps: apply the prompt's index, restore
                        // the saved index if the result is -1, and refuse if it is still -1.
                        // Example: combo at -1 and the prompt returns "7", so the index becomes 7.
                        // Combo at 4 and the prompt returns "4", so it stays 4. Combo at -1 and
                        // the prompt returns "-1": the outer test passes because the text is not
                        // empty, nothing is applied, and the refusal message below is shown.
                        int dsvalue;
                        // TryParse leaves dsvalue at 0 when the text is not a number. The guard on
                        // the next test keeps the empty and "-1" cases from being applied as an
                        // index.
                        int.TryParse(upw.Fields["DeliveryState"].Value, out dsvalue);

                        if (upw.Fields["DeliveryState"].Value != "" && upw.Fields["DeliveryState"].Value != "-1")
                        {
                            DeliveryStateCb.SelectedIndex = dsvalue;
                        }

                        // Restores the pre-prompt selection when the prompt's value cleared the
                        // combo box. A state already chosen in the Delivery tab therefore survives
                        // a prompt that returns nothing usable.
                        if (DeliveryStateCb.SelectedIndex == -1 && saveselectedindex != -1)
                            DeliveryStateCb.SelectedIndex = saveselectedindex;
                        if (DeliveryStateCb.SelectedIndex == -1)
                        {
                            // Hide progress bar
                            WaitBorder.Visibility = Visibility.Hidden;
                            // Both refusal paths show this same text and return before any quote
                            // lookup, so no quote is ever applied without a delivery state.
                            MessageBox.Show(string.Format($"You must enter a valid State/Territory before Quoted Parts can be added. " +
                                $"Please try again by filling out the Delivery State field or by populating the State field in the Delivery tab prior to pressing the Add Quoted Parts button."),
                                                            "Delivery Address Missing", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                    }
                    else
                    {
                        // Hide progress bar
                        WaitBorder.Visibility = Visibility.Hidden;
                        MessageBox.Show(string.Format($"You must enter a valid State/Territory before Quoted Parts can be added. " +
                            $"Please try again by filling out the Delivery State field or by populating the State field in the Delivery tab prior to pressing the Add Quoted Parts button."),
                                                        "Delivery Address Missing", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    // The duplicate test against _PQ_Dictionary keys stops the same quote number
                    // from being applied twice to one purchase. An empty or repeated number skips
                    // all the work below.
                    if (upw.Fields["PQNum"].Value != string.Empty && !_PQ_Dictionary.ContainsKey(upw.Fields["PQNum"].Value))
                    {
                        // Show progress bar
                        WaitTb.Text = "Please wait..";
                        // The wait panel is shown before the blocking remote lookups. Each exit
                        // below hides it again, and the successful path hides it inside the
                        // dispatcher block after the totals are refreshed.
                        WaitBorder.Visibility = Visibility.Visible;

                        string pqnum = upw.Fields["PQNum"].Value;

                        // Holds at most this one quote, keyed by its number. The rest of the
                        // method reads the record back through this dictionary rather than through
                        // requestrecordext.
                        Dictionary<string, PartRequestRecordExt> partRequestLinetems = new Dictionary<string, PartRequestRecordExt>();
                        // A null result means the number is unknown and leads to the "not found"
                        // message. A record whose Status is anything other than READY, compared
                        // case-insensitively, leads to the "unavailable" message further down.
                        PartRequestRecordExt requestrecordext = GALMELIN_Operations.GetPartsQuotes("PartRequests.PQ", Distributor.Company_Name_Abbrev, pqnum);
                        if (requestrecordext != null)
                        {
                            if (requestrecordext.Status.ToUpper() == "READY")
                            {
                                partRequestLinetems.Add(pqnum, requestrecordext);

                                // Top-level quote parts keyed by ParentID. Each entry collects its
                                // quoted sub-parts, so that sub-part colours can later be matched
                                // onto the catalogue sub-items.
                                Dictionary<string, PurchasesPartsExt> PartByID = new Dictionary<string, PurchasesPartsExt>();

                                // To catch part number issues, e.g. enabled parts from REX, parts that no longer exist anywhere, etc.
                                List<string> BadPartNumbers = new List<string>();

                                // Now that we have the pqnumber, try to build the purchase with the sub-parts in it.
                                if (partRequestLinetems.ContainsKey(pqnum))
                                {
                                    // From here pr and partRequestLinetems[pqnum] refer to the
                                    // same record. The shipping data attached to pr below is
                                    // therefore what the FQAmount and FQNumber test reads.
                                    PartRequestRecordExt pr = partRequestLinetems[pqnum];

                                    // The shipping data is looked up by the request's PRNumber,
                                    // not by the quote number the user typed.
                                    pr.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", pr.PRNumber);

                                    // Retries with Utilities.ThreadDelay between calls until the
                                    // lookup returns a non-null result. The handler does not
                                    // continue until that happens.
                                    while (pr.ShippingDataExt == null)
                                    {
                                        Utilities.Utilities.ThreadDelay();
                                        pr.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", pr.PRNumber);
                                    }

                                    // The quote counts as active only when both FQAmount and
                                    // FQNumber are non-empty. Otherwise the user is told it is not
                                    // active or is invalid.
                                    if (partRequestLinetems[pqnum].ShippingDataExt.FQAmount != string.Empty && partRequestLinetems[pqnum].ShippingDataExt.FQNumber != string.Empty)
                                    {
                                        // Contains is case-sensitive, so only a Status holding
                                        // "Used" with exactly this casing marks the quote as used.
                                        bool used = partRequestLinetems[pqnum].Status.Contains("Used");
                                        bool pqdict = _PQ_Dictionary.ContainsKey(pqnum);
                                        bool pqexpired = false;
                                        // Check expiration date
                                        DateTime dateexpire = partRequestLinetems[pqnum].DateTime;
                                        TimeSpan tspan = default;
                                        try
                                        {
                                            // A quote stays valid for 30 days from its DateTime.
                                            // Example: a quote dated on day 0 and applied on day
                                            // 45 gets dateexpire on day 30, so it is expired, and
                                            // tspan is -15 days, which the message shows as "15
                                            // days ago". AddDays throws when the result passes
                                            // DateTime.MaxValue; the catch then leaves pqexpired
                                            // false, and the quote is treated as unexpired.
                                            dateexpire = partRequestLinetems[pqnum].DateTime.AddDays(30);
                                            pqexpired = partRequestLinetems[pqnum].Status.ToString().ToUpper() == "READY" && dateexpire < DateTime.Now;
                                        }
                                        catch
                                        {
                                            Console.WriteLine("Date Parse Error");
                                        }
                                        if (pqexpired)
                                        {
                                            // Hide progress bar
                                            WaitBorder.Visibility = Visibility.Hidden;
                                            tspan = dateexpire.Subtract(DateTime.Now);
                                            MessageBox.Show(string.Format($"The PQ# {upw.Fields["PQNum"].Value} has expired ({Math.Abs(tspan.Days)} days ago) and is no longer valid."),

                                            "Invalid Part Quote Number", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            return;
                                        }
                                        else
                                        if (!used && !pqdict)
                                        {
                                            // Summed inside the dispatcher block from the MSRP of
                                            // each part that is added, with an empty MSRP counting
                                            // as 0.
                                            double pricetotal = 0.0;
                                            // Invoke blocks the handler until the delegate has
                                            // finished at ContextIdle priority. A return inside
                                            // the delegate ends only the delegate, not the
                                            // handler, so the BadPartNumbers report after it still
                                            // runs.
                                            Dispatcher.Invoke(() =>  // We may not be on UI thread so we have to wrap it like this
                                            {
                                                // First pass over the quote lines. A line whose
                                                // PartNumber equals its ParentPN is top-level and is
                                                // registered under its ParentID; if two share a
                                                // ParentID, the first is kept. Any other line is a
                                                // sub-part and is attached to an already registered
                                                // parent with the same ParentID. A sub-part listed
                                                // before its parent therefore finds no entry and is
                                                // dropped.
                                                foreach (PurchasesPartsExt part in partRequestLinetems[pqnum].PurchasesPartsList)
                                                {
                                                    if (part.PartNumber == part.ParentPN)
                                                    {
                                                        if (!PartByID.ContainsKey(part.ParentID))
                                                        {
                                                            PartByID.Add(part.ParentID, part);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (PartByID.ContainsKey(part.ParentID))
                                                        {
                                                            // The placeholder colour "TBD" becomes an empty
                                                            // string, here and at each later colour copy, so the
                                                            // placeholder is never shown as a colour.
                                                            string color = string.Empty;
                                                            if (part.Color != "TBD")
                                                                color = part.Color;

                                                            PurchasesPartsDetailExt ppd = new PurchasesPartsDetailExt
                                                            {
                                                                ID = part.ID,
                                                                PurchaseID = string.Empty,
                                                                ParentPartNum = part.ParentPN,
                                                                PartNumber = part.PartNumber,
                                                                Description = part.Description,
                                                                Material = part.Material,
                                                                Color = color
                                                            };
                                                            PartByID[part.ParentID].SubPartsExt.Add(ppd);
                                                        }
                                                    }
                                                }

                                                // Flattens every quote-item list in
                                                // _MainWindow.QuoteItemsDictionary into one lookup
                                                // by part number. Where a part number appears in
                                                // several lists, the first occurrence wins.
                                                Dictionary<string, ComponentData> quoteitems = new Dictionary<string, ComponentData>();
                                                foreach (List<ComponentData> cdl in _MainWindow.QuoteItemsDictionary.Values)
                                                {
                                                    foreach (ComponentData cd in cdl)
                                                    {
                                                        if (!quoteitems.ContainsKey(cd.Partnumber))
                                                        {
                                                            quoteitems.Add(cd.Partnumber, cd);
                                                        }
                                                    }
                                                }
                                                // Second pass over the quote lines. Each line either
                                                // becomes a quote-item line item, becomes a
                                                // catalogue line item when it is top-level, or is
                                                // skipped when it is a plain sub-part, which was
                                                // already handled in the first pass. Before that,
                                                // the restricted-manufacturer rules are checked.
                                                foreach (PurchasesPartsExt part in partRequestLinetems[pqnum].PurchasesPartsList)
                                                {
                                                    string man = string.Empty;
                                                    // Despite its name, badpart is first set when the
                                                    // part is a known quote item, and the quote-item
                                                    // branch below relies on that. It is also set when
                                                    // the purchase already holds an unrestricted
                                                    // catalogue part while _PQOnlyPurchase is on.
                                                    bool badpart = false;
                                                    if (quoteitems.ContainsKey(part.PartNumber))
                                                    {
                                                        ComponentData quoteItem = quoteitems[part.PartNumber];
                                                        man = quoteItem.Manufacturer;
                                                        badpart = true;
                                                    }

                                                    // Make sure to check enabled status
                                                    if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber))
                                                    {
                                                        man = _MainWindow.PartsDictionary[part.PartNumber].Manufacturer;
                                                        // Manufacturers listed in PQOnlyManuf must be bought
                                                        // on their own. The first such part sets
                                                        // _PQOnlyPurchase, and the quote is refused outright
                                                        // when design tabs are already in the purchase. The
                                                        // flag stays set after that refusal, because the
                                                        // return leaves only the dispatcher delegate.
                                                        if (_MainWindow.PQOnlyManuf.ContainsKey(man.ToUpper().Trim()))
                                                        {
                                                            _PQOnlyPurchase = true;
                                                            if (_MainWindow.PurchasesDesignTabDictionary.Count > 0 && _PQOnlyPurchase)
                                                            {
                                                                MessageBox.Show(string.Format($"The PQ# {upw.Fields["PQNum"].Value} cannot be applied because Rubber Designs parts " +
                                                                                               $"must be purchased independent of other products."), "Part Quote Cannot be applied", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                                                // Hide progress bar
                                                                WaitBorder.Visibility = Visibility.Hidden;
                                                                return;
                                                            }
                                                        }
                                                    }

                                                    // Scans the parts already in the purchase, skipping
                                                    // the SURCHARGE line. Finding any catalogue part
                                                    // from a manufacturer outside PQOnlyManuf while
                                                    // _PQOnlyPurchase is on marks the current line as
                                                    // conflicting.
                                                    foreach (PartsTableExt ptEx in _MainWindow.PurchasesPartsDictionary.Values)
                                                    {
                                                        if (ptEx.PartNumber.ToUpper() == "SURCHARGE")
                                                            continue;
                                                        else
                                                        {
                                                            string man2 = _MainWindow.PartsDictionary.ContainsKey(ptEx.PartNumber) ? _MainWindow.PartsDictionary[ptEx.PartNumber].Manufacturer.ToUpper() : "";
                                                            if (_MainWindow.PartsDictionary.ContainsKey(ptEx.PartNumber) && !_MainWindow.PQOnlyManuf.ContainsKey(man2) && _PQOnlyPurchase)
                                                            {
                                                                badpart = true;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    // Refuses the quote when the current line is flagged
                                                    // and its own manufacturer is restricted. A
                                                    // restricted part that is also a known quote item
                                                    // meets this test too, because badpart was already
                                                    // set by the quote-item lookup.
                                                    if (badpart && _MainWindow.PartsDictionary.ContainsKey(part.PartNumber) && _MainWindow.PQOnlyManuf.ContainsKey(_MainWindow.PartsDictionary[part.PartNumber].Manufacturer.ToUpper()))
                                                    {
                                                        MessageBox.Show(string.Format($"The PQ# {upw.Fields["PQNum"].Value} cannot be applied because some of the parts must be purchased independent of other products."), "Part Quote Cannot be applied", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                                        // Hide progress bar
                                                        WaitBorder.Visibility = Visibility.Hidden;
                                                        return;
                                                    }

                                                    // If it's a quote part then
                                                    // 1. Get quote component data, e.g., leadtime, part number, quantity
                                                    // 2. Get data from Parts spreadsheet, e.g., material, color

                                                    if (badpart && quoteitems.ContainsKey(part.PartNumber))
                                                    {
                                                        // The quote item's lead time is read as a whole
                                                        // number of weeks and stored again as days. Example:
                                                        // "3" gives LeadTime "3" and LeadTimeDays 21. Text
                                                        // that does not parse gives 0 and 0.
                                                        int.TryParse(GetQuoteItemLeadTimeFromPartNumber(part.PartNumber), out int ld);
                                                        string color = string.Empty;
                                                        if (part.Color != "TBD")
                                                            color = part.Color;
                                                        PartsTableExt partsTableExt = new PartsTableExt
                                                        {
                                                            PartNumber = part.PartNumber,
                                                            ParentPN = part.ParentPN,
                                                            ParentID = part.ParentID,
                                                            LeadTime = ld.ToString(),
                                                            LeadTimeDays = ld * 7,
                                                            Description = part.Description,
                                                            Qty = part.Qty != string.Empty ? Convert.ToDouble(part.Qty) : 1,
                                                            Color = color,
                                                            Material = part.Material,
                                                            Price = part.MSRP != string.Empty ? Convert.ToDouble(part.MSRP) : 0,
                                                            Discount = part.Discount != string.Empty ? Convert.ToDouble(part.Discount) : 0,
                                                            Surcharge = part.Surcharge
                                                        };

                                                        // When not reviewing an existing purchase, the
                                                        // surcharge comes from the current quote item
                                                        // instead of the quote line's stored value.
                                                        if (_ReviewPurchase == null && quoteitems.ContainsKey(part.PartNumber))
                                                        {
                                                            partsTableExt.Surcharge = quoteitems[part.PartNumber].Surcharge;
                                                        }

                                                        pricetotal += part.MSRP != string.Empty ? Convert.ToDouble(part.MSRP) : 0;

                                                        if (part != null)
                                                        {
                                                            bool isquote = true;
                                                            // CreatePartsLineItem returns the GUID of the new
                                                            // row. That GUID, as a string, is the key under
                                                            // which the part is stored in all three dictionaries
                                                            // below, and the quote number replaces ParentID so
                                                            // each row can be traced back to its quote.
                                                            Guid li = CreatePartsLineItem(partsTableExt, isquote);
                                                            partsTableExt.ItemID = li;
                                                            partsTableExt.ParentID = upw.Fields["PQNum"].Value;
                                                            // Tag carries the whole quote record, so later code
                                                            // holding the row can reach its quote and shipping
                                                            // data.
                                                            partsTableExt.Tag = pr;
                                                            if (!_QuotedPartsDictionary.ContainsKey(li.ToString())) _QuotedPartsDictionary.Add(li.ToString(), partsTableExt);
                                                            // _PQ_Dictionary groups every row created from one
                                                            // quote under its number. That grouping is what the
                                                            // duplicate test at the start of the handler checks.
                                                            if (!_PQ_Dictionary.ContainsKey(upw.Fields["PQNum"].Value))
                                                            {
                                                                _PQ_Dictionary.Add(upw.Fields["PQNum"].Value, new List<PartsTableExt> { partsTableExt });
                                                            }
                                                            else
                                                                _PQ_Dictionary[upw.Fields["PQNum"].Value].Add(partsTableExt);
                                                            if (!_MainWindow.PurchasesPartsDictionary.ContainsKey(li.ToString())) _MainWindow.PurchasesPartsDictionary.Add(li.ToString(), partsTableExt);
                                                        }
                                                        else
                                                        {
                                                            if (!BadPartNumbers.Contains(part.PartNumber))
                                                                BadPartNumbers.Add(part.PartNumber);
                                                        }
                                                    }
                                                    else
                                                    if (part.PartNumber == part.ParentPN)
                                                    {

                                                        // 1. Get part data (don't rely on the SW quote, it may have old data)
                                                        // 2. Populate the table object

                                                        string color = string.Empty;
                                                        if (part.Color != "TBD")
                                                            color = part.Color;
                                                        PartsTableExt partsTableExt = new PartsTableExt
                                                        {
                                                            PartNumber = part.PartNumber,
                                                            ParentPN = part.ParentPN,
                                                            ParentID = part.ParentID,
                                                            LeadTime = GetPartLeadTimeFromPartNumber(part.PartNumber),
                                                            LeadTimeDays = GetPartLeadTimeDaysFromPartNumber(part.PartNumber),
                                                            Description = part.Description,
                                                            Qty = part.Qty != string.Empty ? Convert.ToDouble(part.Qty) : 1,
                                                            Color = color,
                                                            Material = part.Material,
                                                            Price = part.MSRP != string.Empty ? Convert.ToDouble(part.MSRP) : 0,
                                                            Discount = part.Discount != string.Empty ? Convert.ToDouble(part.Discount) : 0,
                                                            Surcharge = part.Surcharge
                                                        };

                                                        // As in the quote-item path, when not reviewing, the
                                                        // catalogue's surcharge replaces the value stored on
                                                        // the quote line.
                                                        if (_ReviewPurchase == null && _MainWindow.PartsDictionary.ContainsKey(part.PartNumber))
                                                        {
                                                            partsTableExt.Surcharge = _MainWindow.PartsDictionary[part.PartNumber].Surcharge;
                                                        }

                                                        pricetotal += part.MSRP != string.Empty ? Convert.ToDouble(part.MSRP) : 0;

                                                        // Make sure that the part also passes enabled checks since partrequests.pq contains all parts
                                                        IEnumerable<PartsTableExt> enabled = _MainWindow.PartsDictionary.Where(p => p.Value.PartNumber.ToUpper() == part.PartNumber.ToUpper()).Select(p => p.Value);
                                                        IEnumerable<PartsTableExt> disabled = _MainWindow.DisabledPartsDictionary.Where(p => p.Value.PartNumber.ToUpper() == $"__{part.PartNumber.ToUpper()}").Select(p => p.Value);
                                                        PartsTableExt pt = enabled.Count() > 0 ? enabled.First() : null;
                                                        if (pt == null) pt = disabled.Count() > 0 ? disabled.First() : null;

                                                        if (pt != null)
                                                        {
                                                            // Now build parts list from the subparts
                                                            foreach (PurchasesPartsDetailExt ppd in pt.SubItemsExt)
                                                            {
                                                                string color2 = string.Empty;
                                                                if (PartByID.ContainsKey(partsTableExt.ParentID))
                                                                {
                                                                    foreach (PurchasesPartsDetailExt mn in PartByID[partsTableExt.ParentID].SubPartsExt)
                                                                    {
                                                                        string colortemp = string.Empty;
                                                                        if (mn.Color != "TBD")
                                                                            colortemp = mn.Color;
                                                                        if (mn.PartNumber == ppd.PartNumber)
                                                                        {
                                                                            color2 = colortemp;
                                                                            break;
                                                                        }
                                                                    }
                                                                }

                                                                PurchasesPartsDetailExt ppdd = new PurchasesPartsDetailExt
                                                                {
                                                                    ID = ppd.ID,
                                                                    PurchaseID = string.Empty,
                                                                    ParentPartNum = part.PartNumber,
                                                                    PartNumber = ppd.PartNumber,
                                                                    Name = ppd.Name,
                                                                    Description = ppd.Description,
                                                                    Weight = ppd.Weight,
                                                                    Material = ppd.Material,
                                                                    Color = color2,
                                                                    Qty = ppd.Qty,
                                                                    MSRP = ppd.MSRP,
                                                                    Discount = ppd.Discount,
                                                                    DistributorCost = ppd.DistributorCost,
                                                                    TotalCost = ppd.TotalCost
                                                                };
                                                                partsTableExt.SubItemsExt.Add(ppdd);
                                                            }

                                                            if (part.ParentPN == part.PartNumber)
                                                            {
                                                                bool isquote = true;
                                                                // Creating the parent row sets ItemID, and the
                                                                // sub-item rows created below need that ID to attach
                                                                // to their parent. The order of these two steps must
                                                                // stay as it is.
                                                                Guid li = CreatePartsLineItem(partsTableExt, isquote);
                                                                partsTableExt.ItemID = li;
                                                                partsTableExt.ParentID = upw.Fields["PQNum"].Value;
                                                                partsTableExt.Tag = pr;
                                                                if (!_QuotedPartsDictionary.ContainsKey(li.ToString())) _QuotedPartsDictionary.Add(li.ToString(), partsTableExt);
                                                                if (!_PQ_Dictionary.ContainsKey(upw.Fields["PQNum"].Value))
                                                                {
                                                                    _PQ_Dictionary.Add(upw.Fields["PQNum"].Value, new List<PartsTableExt> { partsTableExt });
                                                                }
                                                                else
                                                                    _PQ_Dictionary[upw.Fields["PQNum"].Value].Add(partsTableExt);
                                                                if (!_MainWindow.PurchasesPartsDictionary.ContainsKey(li.ToString())) _MainWindow.PurchasesPartsDictionary.Add(li.ToString(), partsTableExt);
                                                            }

                                                            // Create the sub-items for the new line item
                                                            if (partsTableExt.SubItemsExt.Count > 0)
                                                            {
                                                                foreach (PurchasesPartsDetailExt ppd in partsTableExt.SubItemsExt)
                                                                {
                                                                    // Each sub-item row is given the parent's quantity,
                                                                    // so sub-part quantities can follow the number of
                                                                    // parent units ordered.
                                                                    CreateSubPartsLineItem(partsTableExt.Qty, ppd, partsTableExt.ItemID, false);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (!BadPartNumbers.Contains(part.PartNumber))
                                                                BadPartNumbers.Add(part.PartNumber);
                                                        }
                                                    }
                                                }

                                                // Update totals
                                                CreatePurchaseSummary(true);
                                                // ... and scroll down to the bottom so user can see part additions
                                                PartsOrderScroller.ScrollToBottom();
                                                
                                                // Adjust submit buttons
                                                if (_MainWindow.PurchasesPartsDictionary.Count > 0 || _MainWindow.PurchasesDesignTabDictionary.Count > 0)
                                                {
                                                    SubmitConfirmToPDF.IsEnabled = true;
                                                }
                                                else if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
                                                    SubmitConfirmToPDF.IsEnabled = false;

                                                double retailtotal = StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                                                // Freight is recomputed from the refreshed retail
                                                // total. The FreightTotalTb text it leaves,
                                                // including the value "Call", decides the submit
                                                // label below.
                                                FreightCalculation(retailtotal, FreightCalcBtn, FreightTotalTb);

                                                // If must call for frieght, indicate that to the user on Submit button
                                                if (cbPurchaseMode.SelectedIndex == 0)
                                                {
                                                    if (FreightTotalTb.Text == "Call" && !SubmitBtn.Content.ToString().Contains("Parts"))
                                                    {
                                                        SubmitBtn.Content = $"Submit\nPending Freight";
                                                    }
                                                    else
                                                    {
                                                        if (!SubmitBtn.Content.ToString().Contains("Parts"))
                                                            SubmitBtn.Content = $"Submit Purchase";
                                                    }
                                                }
                                                else
                                                    SubmitBtn.Content = $"Submit Purchase";

                                                // Hide progress bar
                                                WaitBorder.Visibility = Visibility.Hidden;

                                                // Scans the quote again for restricted
                                                // manufacturers, so the flag is also set for lines
                                                // that were skipped or refused in the pass above.
                                                foreach (PurchasesPartsExt part in partRequestLinetems[pqnum].PurchasesPartsList)
                                                {
                                                    if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber))
                                                    {
                                                        string man = _MainWindow.PartsDictionary[part.PartNumber].Manufacturer;
                                                        if (_MainWindow.PQOnlyManuf.ContainsKey(man.ToUpper()))
                                                        {
                                                            _PQOnlyPurchase = true;
                                                            break;
                                                        }
                                                    }
                                                }


                                                //Adding parts completed
                                                if (_ReviewPurchase == null && _PQOnlyPurchase)
                                                {
                                                    AddPartBtn.Opacity = 0.3;
                                                    AddPartBtn.IsEnabled = false;
                                                    AddQuotedPartsBtn.Opacity = 0.3;
                                                    AddQuotedPartsBtn.IsEnabled = false;
                                                    AddDesignTabBtn.Opacity = 0.3;
                                                    AddDesignTabBtn.IsEnabled = false;
                                                    ClearDesignTabsBtn.Opacity = 0.3;
                                                    ClearDesignTabsBtn.IsEnabled = false;
                                                }
                                                else
                                                if (_ReviewPurchase == null)
                                                {
                                                    AddPartBtn.Opacity = 1;
                                                    AddPartBtn.IsEnabled = true;
                                                    AddQuotedPartsBtn.Opacity = 1;
                                                    AddQuotedPartsBtn.IsEnabled = true;
                                                    AddDesignTabBtn.Opacity = 1;
                                                    AddDesignTabBtn.IsEnabled = true;
                                                    ClearDesignTabsBtn.Opacity = 1;
                                                    ClearDesignTabsBtn.IsEnabled = true;
                                                }
                                            }, System.Windows.Threading.DispatcherPriority.ContextIdle);

                                            // Runs after Invoke has returned, so the list holds
                                            // every part that could not be matched. Example: ["A",
                                            // "B"] becomes "A, B.", with commas between entries
                                            // and a full stop after the last one.
                                            if (BadPartNumbers.Count > 0)
                                            {
                                                string badparts = string.Empty;
                                                int ctr = 0;
                                                foreach (string badpart in BadPartNumbers)
                                                {
                                                    ctr++;
                                                    badparts += badpart;
                                                    if (ctr < BadPartNumbers.Count) badparts += ", ";
                                                    else if (ctr == BadPartNumbers.Count) badparts += ".";
                                                }

                                                MessageBox.Show(string.Format($"The following part number(s) did not load because " +
                                                                  $"\nthe corresponding part was not found:" +
                                                                  $"\n\n{badparts}"), "Part Number Issues", MessageBoxButton.OK, MessageBoxImage.Hand);
                                            }
                                        }
                                        else
                                        {
                                            // Hide progress bar
                                            WaitBorder.Visibility = Visibility.Hidden;
                                            // Reached when the quote is used or already in this
                                            // purchase. Only the used case, with the quote not in
                                            // this purchase, gets a message; otherwise the wait
                                            // panel simply closes.
                                            if (partRequestLinetems[pqnum].Status.Contains("Used") && !pqdict)
                                            {
                                                MessageBox.Show(string.Format($"The PQ# {upw.Fields["PQNum"].Value} has already been used in a previous purchase and is no longer valid."),
                                                                     "Invalid Part Quote Number", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Hide progress bar
                                        WaitBorder.Visibility = Visibility.Hidden;
                                        MessageBox.Show(string.Format($"The PQ# {upw.Fields["PQNum"].Value} is not active or is invalid."), "Invalid Part Quote Number",
                                                             MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    }
                                }
                                else
                                {
                                    // The containment test always finds the entry added just
                                    // above. This branch only beeps when PDU.Instance.DebugBeep is
                                    // set.
                                    if (PDU.Instance.DebugBeep) Console.Beep();
                                    // Hide progress bar
                                    WaitBorder.Visibility = Visibility.Hidden;
                                }
                            }
                            else
                            {
                                WaitBorder.Visibility = Visibility.Hidden;
                                // Hide progress bar
                                WaitBorder.Visibility = Visibility.Hidden;
                                // Reached when the quote's status is anything other than READY,
                                // compared case-insensitively.
                                MessageBox.Show(string.Format($"The PQ# {upw.Fields["PQNum"].Value} has already been used in this purchase and is no longer available."), "Part Quote Number Unavailable",
                                                     MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        else
                        {
                            WaitBorder.Visibility = Visibility.Hidden;
                            // Reached when the lookup returns null for the entered number.
                            MessageBox.Show(string.Format($"Could not find the PQ# {upw.Fields["PQNum"].Value}. Please check your PQ# and try again."), "PQ# not found",
                                                 MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
                else
                {
                    // Hide progress bar
                    WaitBorder.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

        #region ClearPartsnBtn_Click

        /// <summary>
        /// Removes every part row from the purchase after a Yes/No confirmation and takes the
        /// parts' share out of the displayed totals. Design tabs are kept, and an empty parts stack
        /// means no prompt appears. Any exception is caught and written to the console, leaving the
        /// window in whatever state it had reached.
        /// </summary>
        private void ClearPartsnBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PartsOrderStack.Children.Count > 0)
                {
                    string message = $"Are you sure you want to clear all parts from the purchase?";
                    MessageBoxResult dr = MessageBox.Show(message, "Clear Parts", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (dr == MessageBoxResult.Yes)
                    {
                        // Resetting _PQOnlyPurchase together with the freight figure and FQNumber
                        // undoes the restriction that an applied quote may have set. The add
                        // buttons can then be enabled again below.
                        _PQOnlyPurchase = false;
                        _MainWindow.PurchaseData.FreightFinal = 0;
                        _MainWindow.PurchaseData.FQNumber = string.Empty;
                        PartsOrderStack.Children.Clear();
                        _QuotedPartsDictionary.Clear();
                        // Clearing _PQ_Dictionary lets quotes that were applied earlier be entered
                        // again, because the add handler's duplicate test reads its keys.
                        _PQ_Dictionary.Clear();
                        _MainWindow.PurchasesPartsDictionary.Clear();
                        PurchaseSummaryStack.Children.Clear();
                        PartsOrderHeaderStack.Visibility = Visibility.Hidden;
                        PartsInstructionsTb.Visibility = Visibility.Hidden;
                        AddPartBtn.Opacity = 1;
                        AddPartBtn.IsEnabled = true;
                        AddQuotedPartsBtn.Opacity = 1;
                        AddQuotedPartsBtn.IsEnabled = true;
                        AddDesignTabBtn.Opacity = 1;
                        AddDesignTabBtn.IsEnabled = true;
                        ClearDesignTabsBtn.Opacity = 1;
                        ClearDesignTabsBtn.IsEnabled = true;

                        // The current totals must be read before the parts totals are set to zero
                        // below, or the subtraction would take away nothing. Example: retail
                        // $1,500 with parts $400 gives a new retail of $1,100.
                        double retailtotal = StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);
                        double costtotal = StringUtilities.GetDoubleFromCurrency(CostPriceTotalTb.Text);
                        double freightcosttotal = StringUtilities.GetDoubleFromCurrency(CostPriceFreightTotalTb.Text);

                        double partstotal = StringUtilities.GetDoubleFromCurrency(PartsTotalTb.Text);
                        double partscosttotal = StringUtilities.GetDoubleFromCurrency(PartsCostTotalTb.Text);

                        PartsTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);
                        PartsCostTotalTb.Text = StringUtilities.ConvertToCurrencyText(0);

                        RetailPriceTotalTb.Text = $"{StringUtilities.ConvertToCurrencyText(retailtotal - partstotal)}";
                        CostPriceTotalTb.Text = $"{StringUtilities.ConvertToCurrencyText(costtotal - partscosttotal)}";
                        // The freight-inclusive cost total has the parts cost taken out in the
                        // same way as the plain cost total.
                        CostPriceFreightTotalTb.Text = $"{StringUtilities.ConvertToCurrencyText(freightcosttotal - partscosttotal)}";

                        // Recalculate freight
                        retailtotal = StringUtilities.GetDoubleFromCurrency(RetailPriceTotalTb.Text);

                        // The freight text is emptied before FreightCalculation recomputes it from
                        // the reduced retail total.
                        FreightTotalTb.Text = string.Empty;
                        FreightCalculation(retailtotal, FreightCalcBtn, FreightTotalTb);

                        // The summary is rebuilt once the parts dictionaries are empty, so it
                        // reflects only the remaining design tabs.
                        CreatePurchaseSummary(true);

                        // The parts dictionary was just cleared, so the PDF confirmation button
                        // ends up enabled only when design tabs remain.
                        if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
                        {
                            SubmitConfirmToPDF.IsEnabled = false;
                        }
                        if (_MainWindow.PurchasesPartsDictionary.Count > 0 || _MainWindow.PurchasesDesignTabDictionary.Count > 0)
                        {
                            SubmitConfirmToPDF.IsEnabled = true;
                        }
                        else if (_MainWindow.PurchasesPartsDictionary.Count == 0 && _MainWindow.PurchasesDesignTabDictionary.Count == 0)
                            SubmitConfirmToPDF.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only written to the console; the user sees no message.
                Console.WriteLine(ex.Message);
            }
        }
        #endregion
    }
}
