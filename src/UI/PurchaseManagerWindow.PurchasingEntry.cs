using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using Microsoft.Win32;
using Renci.SshNet.Messages;
using static System.Net.Mime.MediaTypeNames;
using Path = System.IO.Path;
using Keys = System.Windows.Forms.Keys;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;
using Rectangle = System.Drawing.Rectangle;
using System.IO;
using System.Windows.Controls;
using Orientation = System.Windows.Controls.Orientation;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GraphicsHelper;
using Newtonsoft.Json;

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.
namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Builds and saves one purchasing dashboard entry for a purchase, made of its non-Quavivan
        /// (third-party) and custom components and its third-party parts. The LoadFromDatabase
        /// parameter is never read in this method. The entry is skipped when the dashboard already
        /// lists this PurchaseID.
        /// </summary>
        private void CreatePurchasingEntry(PurchasesExt purchase, bool LoadFromDatabase)
        {
            // The duplicate test below is List<string>.Contains, an exact ordinal match. A
            // PurchaseID that differs only in case or surrounding spaces from a dashboard entry is
            // not seen as existing, and a new entry is built for it.
            List<string> piDs = GALMELIN_Operations.GetPurchasingDashboardPIDS("Purchasing.Dashboard", true);
            var DashDesignList = new List<DesignTabInformation>();

            if (piDs.Contains(purchase.PurchaseID))
            {
                return;
            }

            // Maps part numbers to purchasing part records. It is read only to append sub-item
            // lines under non-Quavivan component rows. The retry loop waits ThreadDelay between
            // attempts and has no attempt limit, so a source that keeps returning null holds the
            // calling thread here indefinitely.
            Dictionary<string, PartsTableExt> LocalPNPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts");
            while (LocalPNPartsDictionary == null)
            {
                Utilities.Utilities.ThreadDelay();
                LocalPNPartsDictionary = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts");
            }

            // ==== BEGIN SECTION ==== PROCESS ====

            if (_PrefixDictionary != null)
            {
                // ==== BEGIN SECTION ==== LOAD DETAILS ====
                var localDetails = new List<PurchasesDetailExt>();
                var localParts = new List<PurchasesPartsExt>();
                var localCustomItems = new List<BasicCompData>();

                // The awaiting detail, awaiting parts and backorder queries run only for purchases
                // flagged AwaitingParts or IsBackorder. Every other purchase is processed from the
                // purchase.Detail and purchase.Parts collections it already carries.
                if (purchase.AwaitingParts || purchase.IsBackorder)
                {
                    localDetails =
                        GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail.Awaiting", purchase.PurchaseID, true,
                                                                 true, false, false);
                    // Each of these waits uses the same unbounded retry pattern: delay, query
                    // again, stop at the first non-null result. An empty list counts as success
                    // and ends the loop.
                    while (localDetails == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        localDetails = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail.Awaiting",
                            purchase.PurchaseID, true, true, false, false);
                    }

                    localParts =
                        GALMELIN_Operations.GetPurchasesPartsExt("PurchasesParts.Awaiting", purchase.PurchaseID);
                    while (localParts == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        localParts = GALMELIN_Operations.GetPurchasesPartsExt("PurchasesParts.Awaiting",
                                                                               purchase.PurchaseID);
                    }

                    // The backorder query is keyed by both the referenced purchase and this
                    // purchase, so it needs ReferencePurchaseID to be set on backorder purchases.
                    var backorderitems =
                        GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder", purchase.ReferencePurchaseID,
                                                                   purchase.PurchaseID);
                    while (backorderitems == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        backorderitems =
                            GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder",
                                                                       purchase.ReferencePurchaseID,
                                                                       purchase.PurchaseID);
                    }

                    // Groups backorder records by DictionaryKey and keeps each record, including
                    // duplicates, in arrival order. For example, records a, b and c with keys K1,
                    // K1 and K2 give {K1: [a, b], K2: [c]}.
                    var backorderDictionary = new Dictionary<string, List<BasicCompData>>();
                    foreach (BasicCompData bcd in backorderitems)
                    {
                        if (!backorderDictionary.ContainsKey(bcd.DictionaryKey))
                        {
                            backorderDictionary.Add(bcd.DictionaryKey, new List<BasicCompData> { bcd });
                        }
                        else
                        {
                            backorderDictionary[bcd.DictionaryKey].Add(bcd);
                        }
                    }

                    // Replaces the purchase's BackorderItems wholesale, so the caller's purchase
                    // object is changed by this call whether or not a dashboard entry is later
                    // saved.
                    purchase.BackorderItems = backorderDictionary;
                }

                // ==== END SECTION ==== LOAD DETAILS ====

                Utilities.Utilities.GetPDPricing(_MainWindow);

                // The GetPDPricing call just above runs before the first PD_Pricing lookup in the
                // component loop. The parts table is loaded only when the cached dictionary is
                // empty. Because the result is stored on _MainWindow, later calls reuse it, and
                // this method never refreshes it once it holds data.
                if (_MainWindow.PartsDictionary.Count == 0)
                {
                    _MainWindow.PartsDictionary =
                        GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                    while (_MainWindow.PartsDictionary == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.PartsDictionary =
                            GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                    }
                }

                // Quote items are cached on _MainWindow in the same way, requested with the "All"
                // selector and reloaded only while the cache is empty.
                if (_MainWindow.QuoteItemsDictionary.Count == 0)
                {
                    _MainWindow.QuoteItemsDictionary =
                        GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName,
                                                                      "All", false, false);
                    while (_MainWindow.QuoteItemsDictionary == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        _MainWindow.QuoteItemsDictionary =
                            GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName,
                                                                          "All", false, false);
                    }
                }

                // Flattens the grouped quote items into one map keyed by part number. When the
                // same part number appears in several groups, the first one enumerated wins. For
                // example, groups [X1, X2] and [X1'] keep X1 and drop X1'.
                Dictionary<string, ComponentData> QuoteItemsFlattened = new Dictionary<string, ComponentData>();
                foreach (List<ComponentData> compdatalist in _MainWindow.QuoteItemsDictionary.Values)
                {
                    foreach (ComponentData cd in compdatalist)
                    {
                        if (!QuoteItemsFlattened.ContainsKey(cd.Partnumber))
                        {
                            QuoteItemsFlattened.Add(cd.Partnumber, cd);
                        }
                    }
                }

                // The component XML is read only while the singleton dictionary is empty. The path
                // is built by plain string concatenation, so SupportPath must already end with a
                // directory separator or the file name is glued onto the folder name.
                if (ComponentDataDictionary.Instance.Count == 0)
                {
                    string? PurchasingDataPath = _MainWindow.SupportPath;
                    string? ComponentDataFilepath = PurchasingDataPath + "ComponentData.xml";
                    ComponentDataDictionary.Instance.ReadComponentDataXML(ComponentDataFilepath);
                }

                #region Dashboard

                // NOTE: Create a TPC Dashboard entry
                var ThirdPartyDashItems = new List<PurchasingDashDetail>();
                // ThirdPartyDashItems gathers third-party rows from both the component loop and
                // the parts loop. CustomDashItems gathers only custom component rows. Together the
                // two lists decide whether anything is saved and become PDDash.Details.
                var CustomDashItems = new List<PurchasingDashDetail>();
                double upperFontSize = 11.0;
                Brush brush = Brushes.Black;
                Brush transparent = Brushes.Transparent;
                Brush inBackorder = Brushes.Khaki;
                FontWeight boldText = FontWeights.Bold;
                FontWeight normalText = FontWeights.Normal;
                // These widths are shared by the header labels and every row cell so the columns
                // line up. One row is 320 + 240 + 30 + 80 + 80 = 750 px wide, which fits inside
                // the 800 px preview dialog opened for the dev user.
                double PXWidth1 = 320; // Part Number
                double PXWidth2 = 240; // Description
                double PXWidth3 = 30; // Qty
                double PXWidth4 = 80; // Retail
                double PXWidth5 = 80; // Adjusted Price
                // Used only by the Parts heading block after both loops, where it decides whether
                // the surcharge heading is added.
                bool hasNonThirdPartyComponents = false;
                // Collects the whole preview in order: for each contributing detail a heading, a
                // column title and its rows, then the parts heading and the parts rows. The panel
                // is shown only to the dev user and is never saved.
                var dashPanel = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(5)
                };
                // 4. Create the Parts/ Components input section
                foreach (PurchasesDetailExt purdetail in purchase.Detail)
                {
                    // Details with an empty ComponentsDictionary add nothing, not even an empty
                    // items panel.
                    if (purdetail.ComponentsDictionary.Count > 0)
                    {
                        // Makes sure the detail heading and column title are added once per
                        // detail, at the moment its first third-party or custom component is
                        // found, so they sit directly above that detail's items panel.
                        bool hasThirdparty = false;
                        // The heading and title controls are built for every detail with
                        // components but are attached only if a qualifying component is found.
                        // Foreground here is the window's own Foreground property, so header text
                        // follows the window theme, while row text uses the brush variable.
                        TextBox detailHeading = new TextBox
                        {
                            Text = $"Structure # {purdetail.PartNumber}\t{purdetail.Description}\n",
                            Background = Converter.GetBrushFromHexString("#FFDBDBDB"),
                            Height = 23,
                            Margin = new Thickness(0, 5, 0, 0),
                            Padding = new Thickness(0, 5, 0, 3),
                            BorderThickness = new Thickness(0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Bottom,
                            FontWeight = boldText,
                            FontSize = upperFontSize,
                            Foreground = Foreground,
                            IsHitTestVisible = false,
                            IsReadOnly = true,
                            IsTabStop = false,
                        };
                        StackPanel dashTitle = new StackPanel
                        {
                            Orientation = Orientation.Horizontal
                        };
                        TextBox pnLabel = new TextBox
                        {
                            Text = "PN",
                            Width = PXWidth1,
                            Margin = new Thickness(0),
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontWeight = boldText,
                            FontSize = upperFontSize,
                            Foreground = Foreground,
                            IsHitTestVisible = false,
                            IsReadOnly = true,
                            IsTabStop = false,
                        };
                        dashTitle.Children.Add(pnLabel);
                        TextBox nameLabel = new TextBox
                        {
                            Text = "Name",
                            Width = PXWidth2,
                            Margin = new Thickness(0),
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontWeight = boldText,
                            FontSize = upperFontSize,
                            Foreground = Foreground,
                            IsHitTestVisible = false,
                            IsReadOnly = true,
                            IsTabStop = false,
                        };
                        dashTitle.Children.Add(nameLabel);
                        TextBox qtyLabel = new TextBox
                        {
                            Text = "Qty",
                            Width = PXWidth3,
                            Margin = new Thickness(0),
                            BorderThickness = new Thickness(0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontWeight = boldText,
                            FontSize = upperFontSize,
                            Foreground = Foreground,
                            IsHitTestVisible = false,
                            IsReadOnly = true,
                            IsTabStop = false,
                        };
                        dashTitle.Children.Add(qtyLabel);
                        TextBox retailLabel = new TextBox
                        {
                            Text = "Retail",
                            Width = PXWidth4,
                            Margin = new Thickness(0),
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontWeight = boldText,
                            FontSize = upperFontSize,
                            Foreground = Foreground,
                            IsHitTestVisible = false,
                            IsReadOnly = true,
                            IsTabStop = false,
                        };
                        dashTitle.Children.Add(retailLabel);
                        TextBox adjPriceLabel = new TextBox
                        {
                            Text = "Adj. Price",
                            Width = PXWidth5,
                            Margin = new Thickness(0),
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontWeight = boldText,
                            FontSize = upperFontSize,
                            Foreground = Foreground,
                            IsHitTestVisible = false,
                            IsReadOnly = true,
                            IsTabStop = false,
                        };
                        dashTitle.Children.Add(adjPriceLabel);
                        // Holds one horizontal row panel per displayed component. It is added to
                        // dashPanel after the loop even when every component of the detail was
                        // skipped.
                        var itemsPanel = new StackPanel
                        {
                            Orientation = Orientation.Vertical,
                            Margin = new Thickness(0, 3, 0, 0)
                        };
                        foreach (KeyValuePair<string, BasicCompData> compData in purdetail.ComponentsDictionary)
                        {
                            // Colors are reset for each component so a yellow or green background
                            // chosen for one row does not carry over to the next.
                            brush = Brushes.Black;
                            transparent = Brushes.Transparent;
                            bool hasPartNo = false;
                            bool isCustom = false;
                            // cd is assigned only on the non-backorder path, and only when the
                            // component's Filename is a key of ComponentDataDictionary.
                            ComponentData? cd = null;
                            // Non-backorder purchases classify each component and show only
                            // third-party or custom rows. Backorder purchases skip classification
                            // and show every component in the else branch.
                            if (!purchase.IsBackorder)
                            {
                                // A component is classified only when its Filename is in
                                // ComponentDataDictionary and that record's Partnumber is in
                                // PD_Pricing. Otherwise hasPartNo and isCustom both stay false and
                                // the component is skipped below.
                                if (ComponentDataDictionary.Instance.ContainsKey(compData.Value.Filename))
                                {
                                    cd = ComponentDataDictionary.Instance[compData.Value.Filename];
                                    if (_MainWindow.PD_Pricing.ContainsKey(cd.Partnumber))
                                    {
                                        // Any manufacturer other than QUAVIVAN counts as third
                                        // party and gets a yellow background. Third-party items
                                        // that are also custom or carry the EngFlag are shown in
                                        // light green instead.
                                        if (_MainWindow.PD_Pricing[cd.Partnumber].Manufacturer.ToUpper() !=
                                            "QUAVIVAN")
                                        {
                                            brush = Brushes.Black;
                                            transparent = Brushes.Yellow;
                                            // The manufacturer test is keyed by cd.Partnumber, but
                                            // the EngFlag test is keyed by
                                            // compData.Value.PartNumber. When the two part numbers
                                            // differ, the decisions read different pricing rows.
                                            // The Count check only skips the Contains call on an
                                            // empty list.
                                            if ((purdetail.CustomItemsList.Count > 0
                                                 && purdetail.CustomItemsList.Contains(compData.Value.Filename))
                                                || (_MainWindow.PD_Pricing.ContainsKey(compData.Value.PartNumber)
                                                    && _MainWindow.PD_Pricing[compData.Value.PartNumber]
                                                                  .EngFlag))
                                            {
                                                transparent = Brushes.LightGreen;
                                            }

                                            // The part number comes from the component XML record,
                                            // and the manufacturer comes from the pricing row for
                                            // the component's own part number, or "---" when there
                                            // is none. ThirdParty and Custom are copied from
                                            // detail-level flags, so every item from the same
                                            // detail carries the same two values.
                                            var item = new PurchasingDashDetail
                                            {
                                                PurchaseID = purchase.PurchaseID,
                                                ParentPartNum = purdetail.PartNumber,
                                                PartNumber = cd.Partnumber,
                                                Manufacturer =
                                                _MainWindow.PD_Pricing.ContainsKey(compData.Value.PartNumber)
                                                     ? _MainWindow.PD_Pricing[compData.Value.PartNumber]
                                                                  .Manufacturer
                                                     : "---",
                                                CompanyAbbrev = purchase.CompanyAbbrev,
                                                Description = cd.Description,
                                                Qty = compData.Value.Qty.ToString(),
                                                Backordered = compData.Value.Backordered,
                                                ThirdParty = purdetail.HasThirdPartyItems,
                                                Custom = purdetail.HasCustomItems
                                            };
                                            // Setting hasPartNo lets this component pass the skip
                                            // test below and get a preview row.
                                            ThirdPartyDashItems.Add(item);
                                            hasPartNo = true;
                                            if (!hasThirdparty)
                                            {
                                                dashPanel.Children.Add(detailHeading);
                                                dashPanel.Children.Add(dashTitle);
                                                hasThirdparty = true;
                                            }
                                        }
                                        // CustomItems
                                        else if ((purdetail.CustomItemsList.Count > 0
                                                  && purdetail.CustomItemsList.Contains(compData.Value.Filename))
                                                 || (_MainWindow.PD_Pricing.ContainsKey(compData.Value.PartNumber)
                                                     && _MainWindow.PD_Pricing[compData.Value.PartNumber]
                                                                   .EngFlag))
                                        {
                                            // Reached only by QUAVIVAN-made components that are
                                            // listed in CustomItemsList or carry EngFlag. These
                                            // rows get a sky-blue background. Unlike the
                                            // third-party branch, the saved PartNumber here is the
                                            // component's own PartNumber, not the XML record's
                                            // Partnumber.
                                            brush = Brushes.Black;
                                            transparent = Brushes.SkyBlue;
                                            isCustom = true;
                                            var item = new PurchasingDashDetail
                                            {
                                                PurchaseID = purchase.PurchaseID,
                                                ParentPartNum = purdetail.PartNumber,
                                                PartNumber = compData.Value.PartNumber,
                                                Manufacturer =
                                                _MainWindow.PD_Pricing.ContainsKey(compData.Value.PartNumber)
                                                     ? _MainWindow.PD_Pricing[compData.Value.PartNumber]
                                                                  .Manufacturer
                                                     : "---",
                                                CompanyAbbrev = purchase.CompanyAbbrev,
                                                Description = cd.Description,
                                                Qty = compData.Value.Qty.ToString(),
                                                Backordered = compData.Value.Backordered,
                                                ThirdParty = purdetail.HasThirdPartyItems,
                                                Custom = purdetail.HasCustomItems
                                            };
                                            CustomDashItems.Add(item);
                                            // Custom components share the same once-per-detail
                                            // guard, so a detail holding both kinds still gets a
                                            // single heading.
                                            if (!hasThirdparty)
                                            {
                                                dashPanel.Children.Add(detailHeading);
                                                dashPanel.Children.Add(dashTitle);
                                                hasThirdparty = true;
                                            }
                                        }
                                    }
                                }

                                // Quavivan stock components that are not custom produce no row at
                                // all.
                                if (!hasPartNo && !isCustom)
                                {
                                    continue;
                                }

                                // Each surviving component becomes one horizontal row of five
                                // read-only cells sized by the shared column widths.
                                var paneltext = new StackPanel
                                {
                                    Orientation = Orientation.Horizontal
                                };
                                // A row is reached on this path only after a successful
                                // ComponentDataDictionary lookup, so this cell shows the XML
                                // record's Partnumber.
                                TextBox nameTbPN = new TextBox
                                {
                                    Text = ComponentDataDictionary.Instance.ContainsKey(compData.Value.Filename)
                                               ? ComponentDataDictionary.Instance[compData.Value.Filename]
                                                                        .Partnumber
                                               : "---",
                                    Width = PXWidth1,
                                    Margin = new Thickness(0),
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                if (cd != null)
                                {
                                    // The comparison here is case-sensitive and uses "Quavivan".
                                    // The classification above used an uppercase comparison
                                    // against "QUAVIVAN", so the two checks can disagree about
                                    // mixed-case manufacturer names.
                                    if (cd.Manufacturer != "Quavivan")
                                    {
                                        // Each sub-item of a matching purchasing part is appended
                                        // as an extra line in the part number cell. For example, a
                                        // part with sub-items A and B shows three lines: the part
                                        // number, then "  * [A] descA", then "  * [B] descB".
                                        if (LocalPNPartsDictionary.ContainsKey(cd.Partnumber))
                                        {
                                            PartsTableExt ablePartnumberRecord = LocalPNPartsDictionary[cd.Partnumber];
                                            if (ablePartnumberRecord.SubItemsExt.Count > 0)
                                            {
                                                foreach (PurchasesPartsDetailExt subitem in ablePartnumberRecord
                                                             .SubItemsExt)
                                                {
                                                    nameTbPN.Text +=
                                                        $"\n  * [{subitem.PartNumber}] {subitem.Description}";
                                                }
                                            }
                                        }
                                    }
                                }

                                paneltext.Children.Add(nameTbPN);
                                // The name cell shows the XML record's Name, falling back to the
                                // bracketed file name when the record is missing.
                                TextBox nameTbD = new TextBox
                                {
                                    Text = ComponentDataDictionary.Instance.ContainsKey(compData.Value.Filename)
                                               ? ComponentDataDictionary.Instance[compData.Value.Filename].Name
                                               : $"[{compData.Value.Filename}]",
                                    Width = PXWidth2,
                                    Margin = new Thickness(0),
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                paneltext.Children.Add(nameTbD);
                                TextBox qtyTb = new TextBox
                                {
                                    Text = compData.Value.Qty.ToString(),
                                    Width = PXWidth3,
                                    Margin = new Thickness(0),
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                paneltext.Children.Add(qtyTb);
                                // Both price cells format the component's stored Retail and
                                // AdjRetail values as currency text. No arithmetic happens here,
                                // unlike the parts rows further down.
                                TextBox retailTb = new TextBox
                                {
                                    Text = StringHelper.Numbers.ConvertToCurrencyText(compData.Value.Retail),
                                    Width = PXWidth4,
                                    Margin = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                paneltext.Children.Add(retailTb);
                                TextBox adjRetailTb = new TextBox
                                {
                                    Text = StringHelper.Numbers.ConvertToCurrencyText(compData.Value.AdjRetail),
                                    Width = PXWidth5,
                                    Margin = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                paneltext.Children.Add(adjRetailTb);
                                itemsPanel.Children.Add(paneltext);
                            }
                            else
                            {
                                // Backorder rows use a cornflower-blue background and take part
                                // number, description and quantity directly from the component
                                // data, with "---" in both price columns. This branch adds no
                                // dashboard items and never sets hasThirdparty, so no detail
                                // heading is attached above these rows.
                                brush = Brushes.Black;
                                transparent = Brushes.CornflowerBlue;
                                StackPanel panelBackorder = new StackPanel
                                {
                                    Orientation = Orientation.Horizontal
                                };
                                TextBox nameTb4 = new TextBox
                                {
                                    Text = compData.Value.PartNumber,
                                    Width = PXWidth1,
                                    Margin = new Thickness(0),
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                if (cd != null)
                                {
                                    if (cd.Manufacturer != "Quavivan")
                                    {
                                        if (LocalPNPartsDictionary.ContainsKey(cd.Partnumber))
                                        {
                                            PartsTableExt ablePartnumberRecord = LocalPNPartsDictionary[cd.Partnumber];
                                            if (ablePartnumberRecord.SubItemsExt.Count > 0)
                                            {
                                                foreach (PurchasesPartsDetailExt subitem in ablePartnumberRecord
                                                             .SubItemsExt)
                                                {
                                                    nameTb4.Text +=
                                                        $"\n  * [{subitem.PartNumber}] {subitem.Description}";
                                                }
                                            }
                                        }
                                    }
                                }

                                panelBackorder.Children.Add(nameTb4);
                                TextBox nameTb5 = new TextBox
                                {
                                    Text = compData.Value.Description,
                                    Width = PXWidth2,
                                    Margin = new Thickness(0),
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                panelBackorder.Children.Add(nameTb5);
                                TextBox qtyTextBox2 = new TextBox
                                {
                                    Text = compData.Value.Qty.ToString(),
                                    Width = PXWidth3,
                                    Margin = new Thickness(0),
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                panelBackorder.Children.Add(qtyTextBox2);
                                TextBox retailTextBox2 = new TextBox
                                {
                                    Text = "---",
                                    Width = PXWidth4,
                                    Margin = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                panelBackorder.Children.Add(retailTextBox2);
                                TextBox adjRetailTextBox2 = new TextBox
                                {
                                    Text = "---",
                                    Width = PXWidth5,
                                    Margin = new Thickness(0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Foreground = brush,
                                    Background = transparent,
                                    BorderThickness = new Thickness(0),
                                    FontWeight = normalText,
                                    FontSize = upperFontSize,
                                    IsHitTestVisible = false,
                                    IsReadOnly = true,
                                    IsTabStop = false,
                                };
                                panelBackorder.Children.Add(adjRetailTextBox2);
                                itemsPanel.Children.Add(panelBackorder);
                            }
                        }

                        // Added after every detail that has components, so a detail whose
                        // components were all skipped leaves an empty panel in the preview.
                        dashPanel.Children.Add(itemsPanel);
                    }
                }

                // 6. Finish the Parts / Custom Items sections 
                StackPanel partsPanel = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(0, 3, 0, 0)
                };
                // The heading text switches to "Backordered Parts" for backorder purchases. The
                // control is always built, but it is attached only according to the rule after the
                // parts loop.
                var surcharge = new TextBox
                {
                    Text = !purchase.IsBackorder ? $"Parts/Charges" : "Backordered Parts",
                    Background = Converter.GetBrushFromHexString("#FFDBDBDB"),
                    Height = 23,
                    Margin = new Thickness(0, 5, 0, 0),
                    Padding = new Thickness(0, 5, 0, 3),
                    BorderThickness = new Thickness(0),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Bottom,
                    FontWeight = boldText,
                    FontSize = upperFontSize,
                    Foreground = Foreground,
                    IsHitTestVisible = false,
                    IsReadOnly = true,
                    IsTabStop = false,
                };
                // Parts are classified in two stages: first through the main window's parts table,
                // then, for part numbers absent from that table, through the flattened quote
                // items.
                foreach (PurchasesPartsExt ppart in purchase.Parts)
                {
                    bool isThirdparty = false;
                    brush = Brushes.Black;
                    // Reset for each part so a yellow background from a previous third-party part
                    // does not leak into the next row.
                    transparent = Brushes.Transparent;
                    // Check for third party items
                    if (ppart.PartNumber.ToUpper() != "SURCHARGE")
                    {
                        // Anything whose upper-cased part number is SURCHARGE skips both stages,
                        // leaves isThirdparty false, and so never gets a row.
                        if (_MainWindow.PartsDictionary.ContainsKey(ppart.PartNumber))
                        {
                            // A part is third party when its upper-cased manufacturer is non-empty
                            // and does not contain QUAVIVAN. For example, "Quavivan Systems" is
                            // excluded, while an empty manufacturer is not treated as third party.
                            PartsTableExt part = _MainWindow.PartsDictionary[ppart.PartNumber];
                            if (part != null)
                            {
                                // A part counts as third party when its manufacturer is non-empty
                                // and does not contain QUAVIVAN. A null Manufacturer would throw
                                // at ToUpper.
                                if (part.Manufacturer.ToUpper() != string.Empty &&
                                    !part.Manufacturer.ToUpper().Contains("QUAVIVAN"))
                                {
                                    brush = Brushes.Black;
                                    transparent = Brushes.Yellow;
                                    isThirdparty = true;
                                    // The saved quantity here comes from the parts table record
                                    // (part.Qty), not from the purchase line (ppart.Qty). The
                                    // manufacturer comes from the purchase line.
                                    var item = new PurchasingDashDetail
                                    {
                                        PurchaseID = purchase.PurchaseID,
                                        PartNumber = part.PartNumber,
                                        CompanyAbbrev = purchase.CompanyAbbrev,
                                        Description = part.Description,
                                        Manufacturer = ppart.Manufacturer,
                                        Qty = part.Qty.ToString(),
                                        ThirdParty = isThirdparty,
                                        Custom = ppart.Custom
                                    };
                                    ThirdPartyDashItems.Add(item);
                                }
                            }
                        }

                        // The quote item source is consulted only when the part number is missing
                        // from PartsDictionary. A part found there with a QUAVIVAN manufacturer is
                        // therefore never rechecked against quote items.
                        if (!_MainWindow.PartsDictionary.ContainsKey(ppart.PartNumber)
                            && QuoteItemsFlattened.ContainsKey(ppart.PartNumber))
                        {
                            // On this path the saved quantity is the purchase line's own Qty
                            // string, and the part number and description come from the quote item
                            // record.
                            ComponentData cd = QuoteItemsFlattened[ppart.PartNumber];
                            if (cd != null)
                            {
                                if (cd.Manufacturer.ToUpper() != string.Empty &&
                                    !cd.Manufacturer.ToUpper().Contains("QUAVIVAN"))
                                {
                                    brush = Brushes.Black;
                                    transparent = Brushes.Yellow;
                                    isThirdparty = true;
                                    var item = new PurchasingDashDetail
                                    {
                                        PurchaseID = purchase.PurchaseID,
                                        PartNumber = cd.Partnumber,
                                        CompanyAbbrev = purchase.CompanyAbbrev,
                                        Description = cd.Description,
                                        Manufacturer = ppart.Manufacturer,
                                        Qty = ppart.Qty,
                                        ThirdParty = isThirdparty,
                                        Custom = ppart.Custom
                                    };
                                    // This check is always true at this point, because the
                                    // enclosing condition already excluded any manufacturer
                                    // containing QUAVIVAN.
                                    if (cd.Manufacturer.ToUpper() != "QUAVIVAN"
                                        && cd.Manufacturer.ToUpper() != "QUAVIVAN SYSTEMS") ThirdPartyDashItems.Add(item);
                                }
                            }
                        }
                    }

                    // Only third-party parts get a preview row. Every other part, including
                    // surcharges, is left out of partsPanel.
                    if (!isThirdparty)
                    {
                        continue;
                    }

                    var charges = new StackPanel
                    {
                        Orientation = Orientation.Horizontal
                    };
                    // All five cells are filled from the purchase line itself, whichever source
                    // classified it.
                    TextBox partno = new TextBox
                    {
                        Text = ppart.PartNumber,
                        Width = PXWidth1,
                        Margin = new Thickness(0),
                        Foreground = brush,
                        Background = transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        FontWeight = normalText,
                        FontSize = upperFontSize,
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                    };
                    charges.Children.Add(partno);
                    TextBox desc = new TextBox
                    {
                        Text = ppart.Description,
                        Width = PXWidth2,
                        Margin = new Thickness(0),
                        Foreground = brush,
                        Background = transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        FontWeight = normalText,
                        FontSize = upperFontSize,
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                    };
                    charges.Children.Add(desc);
                    TextBox qty = new TextBox
                    {
                        Text = ppart.Qty,
                        Width = PXWidth3,
                        Margin = new Thickness(0),
                        Foreground = brush,
                        Background = transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        FontWeight = normalText,
                        FontSize = upperFontSize,
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                    };
                    charges.Children.Add(qty);
                    bool isBackorder = purchase.IsBackorder;
                    TextBox retail = new TextBox
                    {
                        Text = !isBackorder ? ppart.MSRP : "---",
                        Width = PXWidth4,
                        Margin = new Thickness(0),
                        Foreground = brush,
                        Background = transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        FontWeight = normalText,
                        FontSize = upperFontSize,
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                    };
                    charges.Children.Add(retail);
                    var retailPrice = Convert.ToDouble(ppart.MSRP);
                    var quantity = Convert.ToDouble(ppart.Qty);
                    var adjPrice = StringHelper.Numbers.ConvertToCurrencyText(retailPrice * quantity);
                    TextBox adjRetail = new TextBox
                    {
                        Text = !isBackorder ? adjPrice : "---",
                        Width = PXWidth5,
                        Margin = new Thickness(0),
                        Foreground = brush,
                        Background = transparent,
                        BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        FontWeight = normalText,
                        FontSize = upperFontSize,
                        IsHitTestVisible = false,
                        IsReadOnly = true,
                        IsTabStop = false,
                    };
                    charges.Children.Add(adjRetail);
                    partsPanel.Children.Add(charges);
                }

                // conditions where NOT to show the Parts section before any are added
                if (!hasNonThirdPartyComponents)
                {
                    // The parts heading is left out when the parts list is exactly Surcharge
                    // alone, or exactly Surcharge plus MaintKitShip. Any other list, including an
                    // empty one, gets the heading. For example, three parts that include both
                    // named items still show it.
                    if ((PartsListContainsPartNum("Surcharge", purchase.Parts) && purchase.Parts.Count == 1)
                        || (PartsListContainsPartNum("Surcharge", purchase.Parts)
                            && PartsListContainsPartNum("MaintKitShip", purchase.Parts) && purchase.Parts.Count == 2))
                    {
                        // do not add
                    }
                    else
                    {
                        dashPanel.Children.Add(surcharge);
                        hasNonThirdPartyComponents = true;
                    }
                }

                // partsPanel is always appended, even with no rows, so a lone heading may appear
                // above an empty panel.
                dashPanel.Children.Add(partsPanel);
                // Nothing is previewed or saved unless at least one third-party or custom item was
                // collected. Otherwise the method ends without writing to the database.
                if (ThirdPartyDashItems.Count > 0 || CustomDashItems.Count > 0)
                {
                    // Only the configured dev user sees the 800 x 600 preview dialog. ShowDialog
                    // blocks until it is closed.
                    if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                    {
                        var activeDash = new Helpers.ScrollerMsgBox(
                            "Purchasing Dashboard Items",
                            dashPanel,
                            "",
                            800, 600, MessageBoxButton.OK);
                        activeDash.ShowDialog();
                    }
                    // Other users keep the default Yes and go straight to saving without a prompt.
                    // Only the dev user can cancel with No.
                    MessageBoxResult showDash = MessageBoxResult.Yes;
                    string query =
                        $"Create the Purchasing Data Entry in the database?";
                    if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                    {
                        showDash = MessageBox.Show(query, "Purchasing Data Upload", MessageBoxButton.YesNo,
                                                   MessageBoxImage.Question);
                    }

                    if (showDash == MessageBoxResult.Yes)
                    {
                        #region Read Color Schemes

                        bool addDesignTabbedInfo = true;
                        if (addDesignTabbedInfo)
                        {
                            // Color data is looked up only when the purchase names a KCD file.
                            // Otherwise items are saved without ColorList values.
                            if (purchase.KCDFilename != string.Empty)
                            {
                                // The local path is built by concatenation, so KCD_WORK_Path must
                                // end with a separator. A download is attempted only when the
                                // local file is missing, so an existing local copy is never
                                // replaced.
                                if (!File.Exists(PDU.Instance.KCD_WORK_Path + $"{purchase.KCDFilename}" + ".kcd"))
                                {
                                    // The SFTP host and login are decrypted using the Salt of a
                                    // freshly constructed PlayDesignerConfig. The port is fixed at
                                    // 22, the standard SSH/SFTP port.
                                    PlayDesignerConfig? pdc = new PlayDesignerConfig();
                                    SFTPCredentials _ConnSFTP = new()
                                    {
                                        Host = Security.Decrypt(pdc.SFTP_Host, pdc.Salt),
                                        Port = 22,
                                        UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME_PLACEHOLDER",
                                                                    pdc.Salt),
                                        Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD_PLACEHOLDER", pdc.Salt)
                                    };
                                    string remoteFileNoExt = $"{purchase.KCDFilename}";
                                    string remoteFilename = $"{remoteFileNoExt}" + ".kcd";
                                    // The remote folder is named from the window's PurchaseIDTb
                                    // text, trimmed, not from purchase.PurchaseID. For example, "
                                    // P100 " gives "/KCD/P100/ORIGINAL/", so the lookup follows
                                    // whatever ID the window currently shows.
                                    string remoteDir = $"/KCD/{this.PurchaseIDTb.Text.Trim()}/";
                                    string remoteOriginalDir = $"{remoteDir}" + "ORIGINAL/";
                                    // A missing remote file is not reported. The local re-check
                                    // below then fails and the items are saved without colors.
                                    if (GTPWEBSRV1.ExistsSFTPFile(_ConnSFTP, remoteFilename, remoteOriginalDir))
                                    {
                                        GTPWEBSRV1.SFTPDownloadFile(_ConnSFTP, remoteFilename, remoteOriginalDir,
                                                                    PDU.Instance.KCD_WORK_Path);
                                    }
                                }

                                // Checks again after the possible download, so colors are read
                                // only when a local copy actually exists at this point.
                                if (File.Exists(PDU.Instance.KCD_WORK_Path + $"{purchase.KCDFilename}" + ".kcd"))
                                {
                                    var kcdFilepath = PDU.Instance.KCD_WORK_Path +
                                                      $"{purchase.KCDFilename}" + ".kcd";
                                    // Replaces the empty list created at the start with the design
                                    // tabs read from the KCD file. Each tab carries its components
                                    // and its color scheme keyed by prefix.
                                    DashDesignList = ReadColorsFromKCDFile(kcdFilepath);
                                    foreach (DesignTabInformation dti in DashDesignList)
                                    {
                                        if (dti.DesignTabComponentList.Count > 0)
                                        {
                                            foreach (KeyValuePair<string, Component2D> kvPair in dti
                                                         .DesignTabComponentList)
                                            {
                                                // Part numbers are matched case-insensitively
                                                // against the design component, but the
                                                // _PrefixDictionary lookup that follows uses
                                                // pdd.PartNumber exactly as stored.
                                                foreach (PurchasingDashDetail? pdd in ThirdPartyDashItems)
                                                {
                                                    if (kvPair.Value.PartNumber.ToUpper() == pdd.PartNumber.ToUpper())
                                                    {
                                                        if (_PrefixDictionary.ContainsKey(pdd.PartNumber))
                                                        {
                                                            Dictionary<string, Comp3DLookup>? cld =
                                                                _PrefixDictionary[pdd.PartNumber];
                                                            // ToList makes a new list, but it holds the same
                                                            // Comp3DLookup objects that _PrefixDictionary holds,
                                                            // because assigning clc.Value inside foreach is
                                                            // allowed only for reference types. Each Value write
                                                            // therefore also changes _PrefixDictionary, and
                                                            // items sharing a part number share these objects,
                                                            // so the last matching tab or component wins.
                                                            pdd.ColorList = cld.Values.ToList();
                                                            foreach (Comp3DLookup clc in pdd.ColorList)
                                                            {
                                                                // For each prefix, a component override wins
                                                                // whenever one exists. Failing that, the tab
                                                                // scheme's ColorValue is used when the scheme has
                                                                // the prefix. Otherwise Value is left unchanged. For
                                                                // example, a prefix with scheme color X and override
                                                                // Y gets Y, and with no override gets X.
                                                                if (dti.DesignTabColorScheme.ContainsKey(clc.Prefix))
                                                                {
                                                                    if (kvPair.Value.ColorOverrides.ContainsKey(
                                                                        clc.Prefix))
                                                                        clc.Value =
                                                                            kvPair.Value.ColorOverrides[
                                                                                clc.Prefix];
                                                                    else
                                                                        clc.Value =
                                                                            dti.DesignTabColorScheme[
                                                                                 clc.Prefix]
                                                                               .ColorValue;
                                                                }
                                                                else if (kvPair.Value.ColorOverrides.ContainsKey(
                                                                    clc.Prefix))
                                                                    clc.Value =
                                                                        kvPair.Value.ColorOverrides[
                                                                            clc.Prefix];
                                                            }
                                                        }
                                                    }
                                                }

                                                // Custom items take colors by exactly the same rule
                                                // as third-party items, and they write into the same
                                                // shared lookup objects.
                                                foreach (PurchasingDashDetail? pdd in CustomDashItems)
                                                {
                                                    if (kvPair.Value.PartNumber.ToUpper() == pdd.PartNumber.ToUpper())
                                                    {
                                                        if (_PrefixDictionary.ContainsKey(pdd.PartNumber))
                                                        {
                                                            Dictionary<string, Comp3DLookup>? cld =
                                                                _PrefixDictionary[pdd.PartNumber];
                                                            pdd.ColorList = cld.Values.ToList();
                                                            foreach (Comp3DLookup clc in pdd.ColorList)
                                                            {
                                                                if (dti.DesignTabColorScheme.ContainsKey(clc.Prefix))
                                                                {
                                                                    if (kvPair.Value.ColorOverrides.ContainsKey(
                                                                        clc.Prefix))
                                                                        clc.Value =
                                                                            kvPair.Value.ColorOverrides[
                                                                                clc.Prefix];
                                                                    else
                                                                        clc.Value =
                                                                            dti.DesignTabColorScheme[
                                                                                 clc.Prefix]
                                                                               .ColorValue;
                                                                }
                                                                else if (kvPair.Value.ColorOverrides.ContainsKey(
                                                                    clc.Prefix))
                                                                    clc.Value =
                                                                        kvPair.Value.ColorOverrides[
                                                                            clc.Prefix];
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion

                        #region Create Dashboard Items

                        // The header record copies the purchase's project, company and contact
                        // fields. The counts are the sizes of the two item lists, any nonzero
                        // OrderHold becomes true, and every new entry is marked Active.
                        var PDDash = new PurchasingDashData
                        {
                            PDUserName = _MainWindow.UserInformation.User_Name,
                            Date = purchase.Date,
                            ProjectName = purchase.ProjectName,
                            PurchaseID = purchase.PurchaseID,
                            BONumber = purchase.BONumber,
                            ProjectPONum = purchase.ProjectPONum,
                            ProjectNumber = purchase.ProjectNumber,
                            CompanyName = purchase.CompanyName,
                            CompanyAbbrev = purchase.CompanyAbbrev,
                            ContactName = purchase.ContactName,
                            ContactPhone = purchase.ContactPhone,
                            ContactFax = purchase.ContactFax,
                            ContactCell = purchase.ContactCell,
                            ContactEmail = purchase.ContactEmail,
                            CustomCount = CustomDashItems.Count,
                            ThirdPartyCount = ThirdPartyDashItems.Count,
                            AwaitingParts = purchase.AwaitingParts,
                            IsBackorder = purchase.IsBackorder,
                            OrderHold = purchase.OrderHold != 0,
                            Active = true
                        };
                        // With third-party items only, Details becomes that same list object.
                        // Otherwise Details is cleared and refilled with third-party items first,
                        // then custom items.
                        if (ThirdPartyDashItems.Count > 0 && CustomDashItems.Count == 0)
                            PDDash.Details = ThirdPartyDashItems;
                        else
                        {
                            PDDash.Details.Clear();
                            PDDash.Details.AddRange(ThirdPartyDashItems);
                            PDDash.Details.AddRange(CustomDashItems);
                        }

                        if (ThirdPartyDashItems.Count > 0 || CustomDashItems.Count > 0)
                        {
                            // The header is written before the detail rows. Both calls use the
                            // same Details collection that was just assembled.
                            GALMELIN_Operations.CreatePurchasingDashboardData("Purchasing.Dashboard", PDDash);
                            GALMELIN_Operations.CreatePurchasingDashboardDataDetails("Purchasing.Dashboard.Detail",
                                PDDash.Details);
                            // Only the dev user hears two short tones after both writes return.
                            // Console.Beep takes a frequency in hertz and a duration in
                            // milliseconds.
                            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                            {
                                Console.Beep(800, 40);
                                Console.Beep(1000, 40);
                            }
                        }

                        #endregion
                    }
                }

                #endregion

                // ==== END SECTION ==== PROCESS ====
            }
            else if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
            {
                // This branch is reached when _PrefixDictionary is null. Only the dev user sees a
                // message; any other user gets a silent return with nothing built or saved.
                MessageBox.Show($"The Purchasing Dashboard already contains an entry\n" +
                                $"for the PurchaseID: {purchase.PurchaseID}",
                                "Existing PurchaseID", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
