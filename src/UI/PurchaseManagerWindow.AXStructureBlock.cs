/*
 * Builds the StructureItem XML element that stands for one structure design as a sales line with
 * its bill of materials, and returns null for any other product type. The single method first
 * writes header fields taken from sales-order data. It then adds fixed hardware blocks driven by
 * counts stored on the design, and walks the design's components, splitting certain plastic slides
 * into sub-components and grouping everything in a dictionary keyed by part and colour. Two prefix
 * maps filled during that walk decide how each grouped entry is written through AX_Save. When
 * comments is true, each block's leading XComment is moved out to sit just before the block, and a
 * fixed notes line closes the element.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using GraphicsHelper;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Win32;
using MimeKit;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PlayDesignerData.COLOR;
using PlayDesignerData.ROTO;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SD = System.Drawing;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        // Document-to-AX Block
        private XElement ConvertDesignTabDataToStructureBlock(MainWindow mw, DesignTabInformation dt, Int32 LineNumber, Boolean comments)
        {
            // Groups identical parts so that each group becomes one BOMComponents block. Keys take
            // three shapes: "FileName|prefixValues" for whole design components,
            // "ExportPartNumber|Prefix: X, Color: Y" (or several such texts joined by ';') for
            // coloured slide sub-components, and the bare ExportPartNumber for slide hardware.
            // When a key is seen again, its entry's Count is incremented instead of adding a
            // second entry. The exception is the multi-prefix slide paths, which add each key once
            // and never increment it.
            Dictionary<String, Component2DCount> bomComponentCounts = new Dictionary<String, Component2DCount>();

            // The test ignores case, so "Structure" and "STRUCTURE" both pass. Every other product
            // type skips all of the work below and ends at the null return.
            if (dt.ProductType.ToUpper() == "STRUCTURE")
            {
                // The sales-order data is built from the _MainWindow field, not from the mw
                // argument. Its values fill the header and delivery elements of the item.
                AXSalesOrderData salesOrderData = new AXSalesOrderData(_MainWindow, this);
                // The header PartNumber is "PR-" followed by the system type, so SystemType "R5"
                // gives "PR-R5". LineNumber is written here with the caller's value, before the
                // loop below increments it. Because the parameter is passed by value, those later
                // increments change neither this element nor the caller's variable. Qty is fixed
                // at "1", and SalesPrice comes from the design's current price.
                XElement structureitem_Top = new XElement("StructureItem",
                    new XElement("PartNumber", string.Format("PR-{0}", dt.SystemType)),
                    new XElement("ExternalItemDescription", salesOrderData.ExternalItemDescription),
                    new XElement("ReceiptDateRequested", salesOrderData.ReceiptDateRequested),
                    new XElement("ShippingDateRequested", salesOrderData.ShippingDateRequested),
                    new XElement("CostPrice", "0"),
                    new XElement("DlvMode", salesOrderData.DlvMode),
                    new XElement("LineAmount", ""),
                    new XElement("LineDisc", ""),
                    new XElement("LinePercent", ""),

                    new XElement("DeliveryName", salesOrderData.DeliveryName),
                    new XElement("DeliveryAddress", salesOrderData.DeliveryAddress),
                    new XElement("DeliveryStreet", salesOrderData.DeliveryStreet),
                    new XElement("DeliveryZipCode", salesOrderData.DeliveryZipCode),
                    new XElement("DeliveryCity", salesOrderData.DeliveryCity),
                    new XElement("DeliveryCounty", ""),
                    new XElement("DeliveryState", salesOrderData.DeliveryState),
                    new XElement("DeliveryCountryRegionId", salesOrderData.DeliveryCountryRegionId),

                    new XElement("SalesPrice", dt.CurrentPriceValue),
                    new XElement("Qty", "1"),
                    new XElement("Site", "GP"),
                    new XElement("Warehouse", "Ship"),
                    new XElement("LineNumber", LineNumber));

                // Collects every BOMComponents block in output order: collars, HW2, HW3, extra
                // hardware and erector hardware first, then one block (or more, or none) per
                // grouped entry, in the order the dictionary yields its entries. These blocks are
                // attached to the header only at the end.
                List<XElement> bomBlocks = new List<XElement>();

                // A collar block is added only for a positive collar count. The part number
                // depends on the system type and the colour on the design's colour scheme.
                if (dt.CollarCount > 0)
                {
                    XElement collarBlock = new XElement("BOMComponents");
                    if (comments) collarBlock.Add(new XComment("Collars"));
                    XElement collarComponent = new XElement("Component");
                    String collarPartNumber = String.Empty;
                    // R5 and RH5 share one collar part, and R35 and RH3 share another. Any other
                    // system type, RV5 included, leaves the part number empty, and that empty
                    // string is still written as the PartNumber element.
                    switch (dt.SystemType)
                    {
                        case "R5":
                        case "RH5":
                            collarPartNumber = "HS-1004-R";
                            break;
                        case "R35":
                        case "RH3":
                            collarPartNumber = "HS-1004-R35";
                            break;
                    }
                    String collarColorId = "Unknown";
                    // Only the first scheme item whose Prefix is exactly "Collar" is used, because
                    // of the break below. If no item matches, the ColorID element keeps the text
                    // "Unknown".
                    foreach (KeyValuePair<String, ColorableItem> kvp in dt.DesignTabColorScheme)
                    {
                        if (kvp.Value.Prefix == "Collar")
                        {
                            // The powder-coat table on the main window is loaded lazily, the first
                            // time a collar colour is needed while it is empty. The loaded table
                            // stays on mw for later calls.
                            if (mw.Powdercoat_Dictionary.Count == 0)
                            {
                                if (PDU.Instance.DebugBeep) Console.Beep(2000, 40);
                                mw.Powdercoat_Dictionary = GALMELIN_Quavivan.GetColorsData("Colors.Powdercoat");
                                // If the loader returns null, this loop waits and retries with no
                                // limit, so the calling thread blocks until a table is returned.
                                // An empty but non-null table ends the loop at once.
                                while (mw.Powdercoat_Dictionary == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    mw.Powdercoat_Dictionary = GALMELIN_Quavivan.GetColorsData("Colors.Powdercoat");
                                }
                            }
                            // A scheme colour that is a key in the powder-coat table is replaced
                            // by that entry's Color_Value. A colour not found there is written
                            // through unchanged.
                            String collarColor = kvp.Value.ColorValue;
                            if (mw.Powdercoat_Dictionary.ContainsKey(kvp.Value.ColorValue))
                                collarColor = mw.Powdercoat_Dictionary[kvp.Value.ColorValue].Color_Value;
                            collarColorId = collarColor;
                            break;
                        }
                    }
                    collarComponent.Add(new XElement("PartNumber", collarPartNumber));
                    // The collar quantity is the design's collar count as it stands. It is not
                    // multiplied or adjusted here.
                    collarComponent.Add(new XElement("Qty", dt.CollarCount));
                    collarComponent.Add(new XElement("Site", "GP"));
                    collarComponent.Add(new XElement("Warehouse", "Ship"));
                    collarComponent.Add(new XElement("ColorID", collarColorId));
                    collarBlock.Add(collarComponent);
                    bomBlocks.Add(collarBlock);
                }

                // Deck-to-deck hardware: each of the two kinds gets its own block, and only when
                // its count is positive, so a design with HW2 = 0 and HW3 = 4 yields just one
                // HS-1100-3 block with Qty 4.
                if (dt.DTD_HW2 > 0)
                {
                    XElement hardwareBlock = new XElement("BOMComponents");
                    if (comments) hardwareBlock.Add(new XComment("Deck-to-Deck Hardware (HW2)"));
                    // Repeats the outer test, so the block is always created and appended when the
                    // outer condition holds.
                    if (dt.DTD_HW2 > 0)
                    {
                        XElement deckToDeckComponent = new XElement("Component");
                        deckToDeckComponent.Add(new XElement("PartNumber", "HS-1100-2"));
                        deckToDeckComponent.Add(new XElement("Qty", dt.DTD_HW2));
                        deckToDeckComponent.Add(new XElement("Site", "GP"));
                        deckToDeckComponent.Add(new XElement("Warehouse", "Ship"));
                        hardwareBlock.Add(deckToDeckComponent);
                        bomBlocks.Add(hardwareBlock);
                    }
                }
                // HW3 follows the same pattern as HW2, with part HS-1100-3 and its own block.
                if (dt.DTD_HW3 > 0)
                {
                    XElement hardwareBlock = new XElement("BOMComponents");
                    if (comments) hardwareBlock.Add(new XComment("Deck-to-Deck Hardware (HW3)"));
                    if (dt.DTD_HW3 > 0)
                    {
                        XElement deckToDeckComponent = new XElement("Component");
                        deckToDeckComponent.Add(new XElement("PartNumber", "HS-1100-3"));
                        deckToDeckComponent.Add(new XElement("Qty", dt.DTD_HW3));
                        deckToDeckComponent.Add(new XElement("Site", "GP"));
                        deckToDeckComponent.Add(new XElement("Warehouse", "Ship"));
                        hardwareBlock.Add(deckToDeckComponent);
                        bomBlocks.Add(hardwareBlock);
                    }
                }

                // Unlike the test at the top, this one is case-sensitive, so extra hardware is
                // emitted only when ProductType is exactly "Structure" and the count is positive.
                if (dt.ProductType == "Structure" && dt.EHW_Count > 0)
                {
                    XElement hardwareBlock = new XElement("BOMComponents");
                    if (comments) hardwareBlock.Add(new XComment("Extra Hardware"));
                    XElement extraHardwareComponent = new XElement("Component");
                    String extraHardwarePartNumber = String.Empty;
                    // RH5 and RH3 share the RH part. A system type not listed here leaves the part
                    // number empty.
                    switch (dt.SystemType)
                    {
                        case "R5":
                            extraHardwarePartNumber = "HS-1007-R5";
                            break;
                        case "R35":
                            extraHardwarePartNumber = "HS-1007-R35";
                            break;
                        case "RH5":
                        case "RH3":
                            extraHardwarePartNumber = "HS-1007-RH";
                            break;
                        case "RV5":
                            extraHardwarePartNumber = "HS-1007-RV";
                            break;
                        default: break;
                    }
                    extraHardwareComponent.Add(new XElement("PartNumber",    extraHardwarePartNumber));
                    // The quantity is the base count plus the override, so an EHW_Count of 4 with
                    // an override of 2 writes Qty 6.
                    extraHardwareComponent.Add(new XElement("Qty",           dt.EHW_Count + dt.EHW_Count_Override));
                    extraHardwareComponent.Add(new XElement("Site",          "GP"));
                    extraHardwareComponent.Add(new XElement("Warehouse",     "Ship"));
                    hardwareBlock.Add(extraHardwareComponent);
                    bomBlocks.Add(hardwareBlock);
                }

                // Erector-to-erector hardware is added when the count converts to a non-zero
                // unsigned value. The count itself is written unconverted as Qty.
                if (Convert.ToUInt32(dt.ETE_HW_Count) != 0)
                {
                    XElement hardwareBlock = new XElement("BOMComponents");
                    if (comments) hardwareBlock.Add(new XComment("ErectorRock-to-ErectorRock Hardware"));
                    XElement erectorRockComponent = new XElement("Component");
                    erectorRockComponent.Add(new XElement("PartNumber", "1236-H2"));
                    erectorRockComponent.Add(new XElement("Qty", dt.ETE_HW_Count));
                    erectorRockComponent.Add(new XElement("Site", "GP"));
                    erectorRockComponent.Add(new XElement("Warehouse", "Ship"));
                    hardwareBlock.Add(erectorRockComponent);
                    bomBlocks.Add(hardwareBlock);
                }

                // Two stable sorts. The second OrderBy replaces the first as the primary key, but
                // ties keep the alphabetical Family order from the first. For example, families
                // Bridges, Decks, Post Caps, Posts and Roofs come out as Decks (-10000), Posts
                // (-9999), Post Caps (-9998), then Bridges and Roofs (both -1), still in
                // alphabetical order. The comparison upper-cases Family first, so "decks" ranks
                // with "Decks".
                IEnumerable<Component2D> sortedComponents = dt.DesignTabComponentList.Values.Cast<Component2D>().OrderBy(child => child.Family).OrderBy(child =>
                    child.Family.ToString().ToUpper() == "DECKS" ? -10000 :
                    child.Family.ToString().ToUpper() == "POSTS" ? -9999 :
                    child.Family.ToString().ToUpper() == "POST CAPS" ? -9998 : -1
                ).Select(child => child);

                // Maps a part number with "(CLR)" removed to the comma-separated list of twister
                // prefixes found for it, accumulated across every slide in the design. The emit
                // loop below uses this map to choose the prefix written for each entry and to pick
                // which branch handles it.
                Dictionary<String, String> Twister_AXPN = new Dictionary<String, String>();
                // Does the same for tube parts. Entries are filled in the tube path of the colour
                // loop.
                Dictionary<String, String> Tube_AXPN = new Dictionary<String, String>();

                Dictionary<String, Component2D> DuctSlides = new Dictionary<String, Component2D>();


                // Copies the sorted order into a list so that the supporting parts of special
                // tubes can be removed before counting. sortedComponents itself stays a lazy query
                // and is evaluated again where it is used below.
                List<Component2D> sortedComponentList = sortedComponents.ToList<Component2D>();

                String testline = String.Empty;

                // For each component built from this file, its first post and the first accessory
                // attached to that post are removed from the list. Neither part is then counted as
                // a component of its own.
                IEnumerable<Component2D> TungstenTubes = sortedComponents.Cast<Component2D>().Where(child => child.FileName == "S-1934-R5_Neutron_Mini");
                if (TungstenTubes.Count() > 0)
                {
                    foreach (Component2D ttube in TungstenTubes)
                    {
                        // First() throws if the tube has no posts, or if the post has no accessory
                        // locations, so both must exist for such a tube.
                        Component2D ttube_SupportPost = GetComponent2DFromID(dt, ttube.Posts.First());
                        Component2D ttube_SupportPostSpring = GetComponent2DFromID(dt, ttube_SupportPost.AccessoryLocations.First().AccessoryID);
                        // List.Remove works by reference and removes only the first occurrence. It
                        // does nothing if the part is not in the list, so two tubes sharing one
                        // post do no harm.
                        sortedComponentList.Remove(ttube_SupportPost);
                        sortedComponentList.Remove(ttube_SupportPostSpring);
                    }
                }

                // Each component is grouped in one of three ways. A plastic twister or tube slide
                // with a multi-part sub-assembly is split into sub-components. Any other part with
                // a sub-assembly, and any part without one, is counted whole under its file name
                // and colour prefixes.
                foreach (Component2D designtabcomponent in sortedComponentList)
                {
                    // Rebuilt for each component and keyed by the running LineNumber. Because that
                    // number only grows, every Add gets a fresh key.
                    Dictionary<Int32, Component2D> coloredSubComponents = new Dictionary<Int32, Component2D>();
                    Dictionary<Int32, Component2D> hardwareSubComponents = new Dictionary<Int32, Component2D>();

                    // Components whose PartNumber has no sub-assembly entry go to the final else
                    // branch, which counts them whole exactly as the non-slide case below does.
                    if (PD_SubAssembliesDictionary.ContainsKey(designtabcomponent.PartNumber))
                    {
                        PlayDesignerSubAssemblies psa = PD_SubAssembliesDictionary[designtabcomponent.PartNumber];
                        List<PlayDesignerSubComponents> subComponentList = psa.SubComponentList;
                        // Slides are split only when the sub-assembly has at least two parts, the
                        // family is exactly "Slides - Plastic", and the component name contains
                        // "Twister" or "Tube" (case-sensitive). A single-part slide is counted
                        // whole.
                        if (subComponentList.Count > 1 && designtabcomponent.Family == "Slides - Plastic" && (designtabcomponent.ComponentName.Contains("Twister") || designtabcomponent.ComponentName.Contains("Tube")))
                        {
                            foreach (PlayDesignerSubComponents psc in subComponentList)
                            {
                                // Each sub-part becomes a detached Component2D marked by the name
                                // "SUB_COMPONENT". It carries the sub-part's number and
                                // description and the slide's FileName, which later selects the
                                // twister or tube tables. QtyOverride holds the sub-assembly
                                // quantity minus one, so a Qty of 3 stores 2 and a Qty of 1 stores
                                // 0.
                                Component2D subComponent = new Component2D()
                                {
                                    ExportPartNumber = psc.PartNumber,
                                    Name = "SUB_COMPONENT",
                                    ExportDescription = PD_SubComponentsDictionary[psc.PartNumber].Description,
                                    QtyOverride = Convert.ToInt32(psc.Qty - 1),
                                    FileName = designtabcomponent.FileName
                                };

                                // Sorts a sub-part by its upper-cased description. Twister body
                                // pieces (entry, exit, left, right, straight, wall sit-down), tube
                                // and support pieces, and round panels are treated as coloured
                                // parts. The next test picks out hardware. A description matching
                                // neither is dropped and never reaches the bill of materials.
                                if (
                                    (
                                        subComponent.ExportDescription.ToUpper().Contains("TWISTER") && 
                                        (
                                            subComponent.ExportDescription.ToUpper().Contains("ENTRY") ||
                                            subComponent.ExportDescription.ToUpper().Contains("EXIT") ||
                                            subComponent.ExportDescription.ToUpper().Contains("LEFT") ||
                                            subComponent.ExportDescription.ToUpper().Contains("RIGHT") ||
                                            subComponent.ExportDescription.ToUpper().Contains("STRAIGHT") ||
                                            subComponent.ExportDescription.ToUpper().Contains("WALLSITDOWN")
                                        )
                                    ) ||
                                    (
                                        subComponent.ExportDescription.ToUpper().Contains("SUBASSEMBLYSINGLE") ||
                                        subComponent.ExportDescription.ToUpper().Contains("MIDSUPPORT") ||
                                        subComponent.ExportDescription.ToUpper().Contains("TUBE24") ||
                                        subComponent.ExportDescription.ToUpper().Contains("TUBE32") ||
                                        subComponent.ExportDescription.ToUpper().Contains("TUBEELBOW") || 
                                        subComponent.ExportDescription.ToUpper().Contains("TUBEEXIT") ||
                                        subComponent.ExportDescription.ToUpper().Contains("TUBESUPPORT")
                                    ) ||
                                    (
                                        subComponent.ExportDescription.ToUpper().Contains("PANELROUND")
                                    )
                                )
                                {
                                    // LineNumber serves only as a unique key here. Incrementing it
                                    // also means later slides continue from the new value.
                                    coloredSubComponents.Add(LineNumber, subComponent);
                                    LineNumber++;
                                }
                                else if (
                                    (
                                        subComponent.ExportDescription.ToUpper().Contains("TWISTER") &&
                                        subComponent.ExportDescription.ToUpper().Contains("8-SECHDWR")
                                    ) ||
                                    (
                                        subComponent.ExportDescription.ToUpper().Contains("SLIDETUBEHARDWARE")
                                    )
                                )
                                {
                                    // Twister section hardware (a description holding both
                                    // "TWISTER" and "8-SECHDWR") and slide-tube hardware are kept
                                    // apart. They are later counted by part number alone, with no
                                    // colour.
                                    hardwareSubComponents.Add(LineNumber, subComponent);
                                    LineNumber++;
                                }
                            }

                            String slidePrefixValues = GetPrefixValuesForComponent2D(dt, designtabcomponent);
                            // For each coloured sub-part this finds its colour prefixes, first
                            // from the twister tables and then from the tube tables, and records
                            // one or more keyed entries in bomComponentCounts.
                            foreach (KeyValuePair<Int32, Component2D> coloredEntry in coloredSubComponents)
                            {
                                // The second test holds for every entry made above, because its
                                // description was read from the same dictionary with the same key.
                                if (coloredEntry.Value.Name == "SUB_COMPONENT" &&
                                    PD_SubComponentsDictionary.ContainsKey(coloredEntry.Value.ExportPartNumber))
                                {
                                    PlayDesignerSubComponents dt_sub = PD_SubComponentsDictionary[coloredEntry.Value.ExportPartNumber];
                                    double subComponentPrice = PD_SubComponentsDictionary[coloredEntry.Value.ExportPartNumber].Price;
                                    double roundedSubComponentPrice = Math.Round(subComponentPrice, 2);
                                    String prefixColorText = String.Empty;
                                    // Twister path: the slide's file name selects its twister
                                    // pieces. Each piece whose part number maps to this sub-part
                                    // contributes its prefix to Twister_AXPN.
                                    if (RotoData.RotoTwisterDictionary.ContainsKey(coloredEntry.Value.FileName))
                                    {
                                        foreach (KeyValuePair<String, TwisterDataClass> kvp in RotoData.RotoTwisterDictionary[coloredEntry.Value.FileName])
                                        {
                                            // Part numbers are compared with "(CLR)" removed, so
                                            // "X(CLR)" from the sub-assembly matches "X" from the
                                            // twister table.
                                            if (dt_sub.PartNumber.Replace("(CLR)", "") == RotoData.TwisterPNFromName[kvp.Value.Name])
                                            {
                                                // Prefixes are accumulated per stripped part number
                                                // across all slides in the design. A part seen with
                                                // prefix A and then B becomes "A, B". A prefix
                                                // already recorded is not appended again.
                                                if (!Twister_AXPN.ContainsKey(RotoData.TwisterPNFromName[kvp.Value.Name]))
                                                {
                                                    Twister_AXPN.Add(RotoData.TwisterPNFromName[kvp.Value.Name], kvp.Value.Prefix);
                                                }
                                                else if (!Twister_AXPN[RotoData.TwisterPNFromName[kvp.Value.Name]].Split(',').Select(s => s.Trim()).Contains(kvp.Value.Prefix))
                                                {
                                                    Twister_AXPN[RotoData.TwisterPNFromName[kvp.Value.Name]] += String.Format(", {0}", kvp.Value.Prefix);
                                                }
                                            }
                                        }
                                        // "[Unknown]" marks a part for which no prefix was
                                        // recorded. Such a part takes the description-based
                                        // fallback further down.
                                        String twisterPrefixes = (Twister_AXPN.ContainsKey(dt_sub.PartNumber.Replace("(CLR)", ""))) ? Twister_AXPN[dt_sub.PartNumber.Replace("(CLR)", "")] : "[Unknown]";
                                        List<String> prefixColorEntries = new List<String>();
                                        if (twisterPrefixes != "[Unknown]")
                                        {
                                            // Several recorded prefixes produce one key per
                                            // prefix. Each key pairs the part number with that
                                            // prefix's colour name from the design's scheme.
                                            if (twisterPrefixes.Contains(","))
                                            {
                                                List<String> prefixList = twisterPrefixes.Split(',').ToList<String>();
                                                foreach (String prefixEntry in prefixList)
                                                {
                                                    String trimmedPrefix = prefixEntry.Trim();
                                                    ColorableItem prefixItem = ColorManager.Instance.GetColorableItemByPrefix(trimmedPrefix);
                                                    Color prefixColor = default(Color);
                                                    // The first scheme item with a matching prefix
                                                    // supplies the colour. If none matches, prefixColor
                                                    // stays default(Color), and the colour name is
                                                    // whatever GetColorNameFromColor returns for it.
                                                    foreach (KeyValuePair<String, ColorableItem> kvp in dt.DesignTabColorScheme)
                                                    {
                                                        if (kvp.Value.Prefix == trimmedPrefix)
                                                        {
                                                            prefixColor = ColorManager.Instance.GetColorFromColorName(kvp.Value.Prefix, kvp.Value.ColorValue);
                                                            break;
                                                        }
                                                    }
                                                    String colorName = ColorManager.Instance.GetColorNameFromColor(trimmedPrefix, prefixColor).Trim();
                                                    prefixColorEntries.Add(String.Format("Prefix: {0}, Color: {1}", trimmedPrefix, colorName));
                                                }
                                            }
                                            else
                                            {
                                                ColorableItem prefixItem = ColorManager.Instance.GetColorableItemByPrefix(twisterPrefixes);
                                                Color prefixColor = default(Color);
                                                foreach (KeyValuePair<String, ColorableItem> kvp in dt.DesignTabColorScheme)
                                                {
                                                    if (kvp.Value.Prefix == twisterPrefixes)
                                                    {
                                                        prefixColor = ColorManager.Instance.GetColorFromColorName(kvp.Value.Prefix, kvp.Value.ColorValue);
                                                        break;
                                                    }
                                                }
                                                String colorName = ColorManager.Instance.GetColorNameFromColor(twisterPrefixes, prefixColor).Trim();
                                                prefixColorText = String.Format("Prefix: {0}, Color: {1}", twisterPrefixes, colorName);
                                            }
                                            String componentKey = String.Format("{0}|{1}", coloredEntry.Value.ExportPartNumber, prefixColorText);
                                            // In the multi-prefix case each key is added only once
                                            // and is never incremented. Its Count therefore stays
                                            // at the initial value however many slides share the
                                            // part.
                                            if (prefixColorEntries.Count > 0)
                                            {
                                                foreach (String prefixColorEntry in prefixColorEntries)
                                                {
                                                    String prefixKey = String.Format("{0}|{1}", coloredEntry.Value.ExportPartNumber, prefixColorEntry);
                                                    if (!bomComponentCounts.ContainsKey(prefixKey))
                                                    {
                                                        Component2DCount componentCount = new Component2DCount()
                                                        {
                                                            Filename = coloredEntry.Value.FileName,
                                                            Component2D = coloredEntry.Value
                                                        };
                                                        bomComponentCounts.Add(prefixKey, componentCount);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // With a single prefix the key is
                                                // "PartNumber|Prefix: X, Color: Y". A repeat of the
                                                // same part and colour adds to Count.
                                                if (!bomComponentCounts.ContainsKey(componentKey))
                                                {
                                                    Component2DCount componentCount = new Component2DCount()
                                                    {
                                                        Filename = coloredEntry.Value.FileName,
                                                        Component2D = coloredEntry.Value
                                                    };
                                                    bomComponentCounts.Add(componentKey, componentCount);
                                                }
                                                else if (bomComponentCounts.ContainsKey(componentKey)) bomComponentCounts[componentKey].Count += 1;
                                            }
                                        }
                                        else
                                        {
                                            // Fallback prefix when none was recorded. Support
                                            // pieces take "Wall_Metal_", and twister or wall
                                            // sit-down pieces take "Wall_HDPE_Solid_". Anything
                                            // else keeps the text "[Unknown]" and is looked up
                                            // under that text.
                                            if (dt_sub.Description.ToUpper().Contains("TUBESUPPORT") ||
                                                dt_sub.Description.ToUpper().Contains("SUBASSEMBLYSINGLE") ||
                                                dt_sub.Description.ToUpper().Contains("MIDSUPPORT")
                                            )
                                                twisterPrefixes = "Wall_Metal_";
                                            else if (dt_sub.Description.ToUpper().Contains("TWISTER") ||
                                                dt_sub.Description.ToUpper().Contains("WALLSITDOWN")
                                            )
                                                twisterPrefixes = "Wall_HDPE_Solid_";

                                            ColorableItem prefixItem = ColorManager.Instance.GetColorableItemByPrefix(twisterPrefixes);
                                            Color prefixColor = default(Color);
                                            foreach (KeyValuePair<String, ColorableItem> kvp in dt.DesignTabColorScheme)
                                            {
                                                if (kvp.Value.Prefix == twisterPrefixes)
                                                {
                                                    prefixColor = ColorManager.Instance.GetColorFromColorName(kvp.Value.Prefix, kvp.Value.ColorValue);
                                                    break;
                                                }
                                            }
                                            String colorName = ColorManager.Instance.GetColorNameFromColor(twisterPrefixes, prefixColor).Trim();
                                            prefixColorText = String.Format("Prefix: {0}, Color: {1}", twisterPrefixes, colorName);
                                            String componentKey = String.Format("{0}|{1}", coloredEntry.Value.ExportPartNumber, prefixColorText);
                                            if (!bomComponentCounts.ContainsKey(componentKey))
                                            {
                                                Component2DCount componentCount = new Component2DCount()
                                                {
                                                    Filename = coloredEntry.Value.FileName,
                                                    Component2D = coloredEntry.Value
                                                };
                                                bomComponentCounts.Add(componentKey, componentCount);
                                            }
                                            else if (bomComponentCounts.ContainsKey(componentKey)) bomComponentCounts[componentKey].Count += 1;
                                        }
                                    }
                                    else if (RotoData.RotoTubeDictionary.ContainsKey(coloredEntry.Value.FileName))
                                    {
                                        // Tube path: this runs only when the file name is not in
                                        // the twister table. It fills Tube_AXPN from the tube
                                        // pieces of the slide.
                                        foreach (KeyValuePair<String, TubeDataClass> kvp in RotoData.RotoTubeDictionary[coloredEntry.Value.FileName])
                                        {
                                            // Besides a plain match on the stripped part number,
                                            // the two SKY sub-parts match tube names whose part
                                            // entries are "15240" and "15320".
                                            if (dt_sub.PartNumber.Replace("(CLR)", "") == RotoData.TubePNFromName[kvp.Value.Name] ||
                                                (dt_sub.PartNumber == "S-1500-SKY24(CLR)" && RotoData.TubePNFromName[kvp.Value.Name] == "15240") ||
                                                (dt_sub.PartNumber == "S-1500-SKY32(CLR)" && RotoData.TubePNFromName[kvp.Value.Name] == "15320"))
                                            {
                                                // The first match creates the entry. Each later
                                                // match appends ", prefix" with no check for
                                                // repeats, so the same prefix can appear in the list
                                                // more than once.
                                                if (!Tube_AXPN.ContainsKey(RotoData.TubePNFromName[kvp.Value.Name]))
                                                {
                                                    Tube_AXPN.Add(RotoData.TubePNFromName[kvp.Value.Name], kvp.Value.Prefix);
                                                }
                                                else if (Tube_AXPN.ContainsKey(RotoData.TubePNFromName[kvp.Value.Name]))
                                                {
                                                    Tube_AXPN[RotoData.TubePNFromName[kvp.Value.Name]] += String.Format(", {0}", kvp.Value.Prefix);
                                                }
                                            }
                                        }
                                        // A tube part with no recorded prefix gets the "[Unknown]"
                                        // marker and the fallback below, as in the twister path.
                                        String tubePrefixes = (Tube_AXPN.ContainsKey(dt_sub.PartNumber.Replace("(CLR)", ""))) ? Tube_AXPN[dt_sub.PartNumber.Replace("(CLR)", "")] : "[Unknown]";
                                        List<String> prefixColorEntries = new List<String>();


                                        if (tubePrefixes != "[Unknown]")
                                        {
                                            if (tubePrefixes.Contains(","))
                                            {
                                                List<String> prefixList = tubePrefixes.Split(',').ToList<String>();
                                                foreach (String prefixEntry in prefixList)
                                                {
                                                    String trimmedPrefix = prefixEntry.Trim();
                                                    ColorableItem prefixItem = ColorManager.Instance.GetColorableItemByPrefix(trimmedPrefix);
                                                    Color prefixColor = default(Color);
                                                    foreach (KeyValuePair<String, ColorableItem> kvp_ in dt.DesignTabColorScheme)
                                                    {
                                                        if (kvp_.Value.Prefix == trimmedPrefix)
                                                        {
                                                            prefixColor = ColorManager.Instance.GetColorFromColorName(kvp_.Value.Prefix, kvp_.Value.ColorValue);
                                                            break;
                                                        }
                                                    }
                                                    String colorName = ColorManager.Instance.GetColorNameFromColor(trimmedPrefix, prefixColor).Trim();
                                                    prefixColorEntries.Add(String.Format("Prefix: {0}, Color: {1}", trimmedPrefix, colorName));
                                                }
                                            }
                                            else
                                            {
                                                ColorableItem prefixItem = ColorManager.Instance.GetColorableItemByPrefix(tubePrefixes);
                                                Color prefixColor = default(Color);
                                                foreach (KeyValuePair<String, ColorableItem> kvp_ in dt.DesignTabColorScheme)
                                                {
                                                    if (kvp_.Value.Prefix == tubePrefixes)
                                                    {
                                                        prefixColor = ColorManager.Instance.GetColorFromColorName(kvp_.Value.Prefix, kvp_.Value.ColorValue);
                                                        break;
                                                    }
                                                }
                                                String colorName = ColorManager.Instance.GetColorNameFromColor(tubePrefixes, prefixColor).Trim();
                                                prefixColorText = String.Format("Prefix: {0}, Color: {1}", tubePrefixes, colorName);
                                            }
                                            String componentKey = String.Format("{0}|{1}", coloredEntry.Value.ExportPartNumber, prefixColorText);
                                            if (prefixColorEntries.Count > 0)
                                            {
                                                foreach (String prefixColorEntry in prefixColorEntries)
                                                {
                                                    String prefixKey = String.Format("{0}|{1}", coloredEntry.Value.ExportPartNumber, prefixColorEntry);
                                                    if (!bomComponentCounts.ContainsKey(prefixKey))
                                                    {
                                                        Component2DCount componentCount = new Component2DCount()
                                                        {
                                                            Filename = coloredEntry.Value.FileName,
                                                            Component2D = coloredEntry.Value
                                                        };
                                                        bomComponentCounts.Add(prefixKey, componentCount);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!bomComponentCounts.ContainsKey(componentKey))
                                                {
                                                    Component2DCount componentCount = new Component2DCount()
                                                    {
                                                        Filename = coloredEntry.Value.FileName,
                                                        Component2D = coloredEntry.Value
                                                    };
                                                    bomComponentCounts.Add(componentKey, componentCount);
                                                }
                                                else if (bomComponentCounts.ContainsKey(componentKey)) bomComponentCounts[componentKey].Count += 1;
                                            }
                                        }
                                        else
                                        {
                                            // Tube fallback: beyond the twister rules, round
                                            // panels take "Panel_LDPE_". The two skylight
                                            // crawl-tube descriptions, which must match exactly
                                            // after upper-casing, take a pair of prefixes.
                                            if (dt_sub.Description.ToUpper().Contains("TUBESUPPORT") ||
                                                dt_sub.Description.ToUpper().Contains("SUBASSEMBLYSINGLE") ||
                                                dt_sub.Description.ToUpper().Contains("MIDSUPPORT")
                                            )
                                                tubePrefixes = "Wall_Metal_";
                                            else if (dt_sub.Description.ToUpper().Contains("TWISTER") ||
                                                dt_sub.Description.ToUpper().Contains("WALLSITDOWN")
                                            )
                                                tubePrefixes = "Wall_HDPE_Solid_";
                                            else if (dt_sub.Description.ToUpper().Contains("PANELROUND"))
                                                tubePrefixes = "Panel_LDPE_";
                                            else if (dt_sub.Description.ToUpper() == "CRAWLTUBE24SKYLIGHT")
                                                tubePrefixes = "Crawl_Tube_LDPE_, Misc_HDPE_Solid_";
                                            else if (dt_sub.Description.ToUpper() == "CRAWLTUBE32SKYLIGHT")
                                                tubePrefixes = "Crawl_Tube_LDPE_, Misc_HDPE_Solid_";

                                            // The key starts as the bare part number and gains
                                            // "|prefix text" below, in either the single or the
                                            // multi-prefix form.
                                            String componentKey = coloredEntry.Value.ExportPartNumber; 
                                            
                                            // A single prefix builds "Prefix: X, Color: Y". A
                                            // comma-separated pair is handled by the else branch
                                            // and folded into one key rather than several.
                                            if (!tubePrefixes.Contains(","))
                                            {
                                                ColorableItem prefixItem = ColorManager.Instance.GetColorableItemByPrefix(tubePrefixes);
                                                Color prefixColor = default(Color);
                                                foreach (KeyValuePair<String, ColorableItem> kvp_ in dt.DesignTabColorScheme)
                                                {
                                                    if (kvp_.Value.Prefix == tubePrefixes)
                                                    {
                                                        prefixColor = ColorManager.Instance.GetColorFromColorName(kvp_.Value.Prefix, kvp_.Value.ColorValue);
                                                        break;
                                                    }
                                                }
                                                String colorName = ColorManager.Instance.GetColorNameFromColor(tubePrefixes, prefixColor).Trim();
                                                prefixColorText = String.Format("Prefix: {0}, Color: {1}", tubePrefixes, colorName);
                                                componentKey = String.Format("{0}|{1}", coloredEntry.Value.ExportPartNumber, prefixColorText);
                                            }
                                            else
                                            {
                                                // For a prefix pair, the parts are joined with ';'
                                                // into a single text, for example "Prefix:
                                                // Crawl_Tube_LDPE_, Color: C1;Prefix:
                                                // Misc_HDPE_Solid_, Color: C2". The key then becomes
                                                // "PN|" followed by that whole text.
                                                List<String> prefixList = tubePrefixes.Split(',').ToList<String>();
                                                foreach(String prefixEntry in prefixList)
                                                {
                                                    String trimmedPrefix = prefixEntry.Trim();
                                                    ColorableItem prefixItem = ColorManager.Instance.GetColorableItemByPrefix(trimmedPrefix);
                                                    Color prefixColor = default(Color);
                                                    foreach (KeyValuePair<String, ColorableItem> kvp_ in dt.DesignTabColorScheme)
                                                    {
                                                        if (kvp_.Value.Prefix == trimmedPrefix)
                                                        {
                                                            prefixColor = ColorManager.Instance.GetColorFromColorName(kvp_.Value.Prefix, kvp_.Value.ColorValue);
                                                            break;
                                                        }
                                                    }
                                                    String colorName = ColorManager.Instance.GetColorNameFromColor(trimmedPrefix, prefixColor).Trim();
                                                    // prefixColorText was set to empty at the start of
                                                    // this entry, so the first prefix starts the text
                                                    // and every later one is appended after a ';'.
                                                    if (prefixColorText == String.Empty) prefixColorText = String.Format("Prefix: {0}, Color: {1}", trimmedPrefix, colorName);
                                                    else if (prefixColorText.Contains("Prefix:")) prefixColorText += String.Format(";Prefix: {0}, Color: {1}", trimmedPrefix, colorName);
                                                }
                                                componentKey += String.Format("|{0}", prefixColorText);
                                            }

                                            // Add or increment. Identical skylight tubes with the
                                            // same colours therefore share one entry.
                                            if (!bomComponentCounts.ContainsKey(componentKey))
                                            {
                                                Component2DCount componentCount = new Component2DCount()
                                                {
                                                    Filename = coloredEntry.Value.FileName,
                                                    Component2D = coloredEntry.Value
                                                };
                                                bomComponentCounts.Add(componentKey, componentCount);
                                            }
                                            else if (bomComponentCounts.ContainsKey(componentKey)) bomComponentCounts[componentKey].Count += 1;
                                        }
                                    }
                                }
                            }

                            // Hardware sub-parts carry no colour. They are grouped by part number
                            // alone, so the same hardware from several slides adds to one Count.
                            foreach (KeyValuePair<Int32, Component2D> hardwareEntry in hardwareSubComponents)
                            {
                                if (hardwareEntry.Value.Name == "SUB_COMPONENT" &&
                                    PD_SubComponentsDictionary.ContainsKey(hardwareEntry.Value.ExportPartNumber))
                                {
                                    PlayDesignerSubComponents dt_sub = PD_SubComponentsDictionary[hardwareEntry.Value.ExportPartNumber];
                                    double subComponentPrice = PD_SubComponentsDictionary[hardwareEntry.Value.ExportPartNumber].Price;
                                    double roundedSubComponentPrice = Math.Round(subComponentPrice, 2);
                                    String prefixColorText = String.Empty;
                                    // The bare key has no '|'. In the emit loop this leaves
                                    // ExportPrefix empty when the entry reaches a branch that
                                    // reads the prefix from the key.
                                    String componentKey = String.Format("{0}", hardwareEntry.Value.ExportPartNumber);

                                    if (!bomComponentCounts.ContainsKey(componentKey))
                                    {
                                        Component2DCount componentCount = new Component2DCount()
                                        {
                                            Filename = hardwareEntry.Value.FileName,
                                            Component2D = hardwareEntry.Value
                                        };
                                        bomComponentCounts.Add(componentKey, componentCount);
                                    }
                                    else if (bomComponentCounts.ContainsKey(componentKey)) bomComponentCounts[componentKey].Count += 1;
                                }
                            }
                        }
                        else
                        {
                            // For a post, dependents that have attachment points are removed from
                            // its DependentComponents. This changes the design's own component,
                            // not a copy, and the change stays after this method returns.
                            if (designtabcomponent.Family.ToString().ToUpper() == "POSTS")
                            {
                                List<Guid> attachedDependents = new List<Guid>();
                                foreach (Guid dependentId in designtabcomponent.DependentComponents)
                                {
                                    if (GetComponent2DFromID(dt, dependentId).AttachmentPoints.Count > 0)
                                        attachedDependents.Add(dependentId);
                                }

                                // The removal runs as a second pass because removing from
                                // DependentComponents while enumerating it would invalidate the
                                // enumeration.
                                foreach (Guid dependentId in attachedDependents)
                                {
                                    designtabcomponent.DependentComponents.Remove(dependentId);
                                }
                            }

                            // Whole components are grouped by file name plus their colour prefix
                            // values. Two identical parts with different colours therefore become
                            // separate entries.
                            String prefixValues = GetPrefixValuesForComponent2D(dt, designtabcomponent);
                            String componentKey = String.Format("{0}|{1}", designtabcomponent.FileName, prefixValues);
                            if (!bomComponentCounts.ContainsKey(componentKey))
                            {
                                Component2DCount componentCount = new Component2DCount()
                                {
                                    Filename = designtabcomponent.FileName,
                                    Component2D = designtabcomponent
                                };
                                // Only the first component of a group gets an AX part number, and
                                // only when Family is exactly "Posts". This branch uses the
                                // overload that also takes mw.
                                if (designtabcomponent.Family == "Posts") componentCount.AXPartNumber = GetAXPartNumber(mw, dt, designtabcomponent);
                                bomComponentCounts.Add(componentKey, componentCount);
                            }
                            else if (bomComponentCounts.ContainsKey(componentKey)) bomComponentCounts[componentKey].Count += 1;
                        }
                    }
                    else
                    {
                        // Components without a sub-assembly entry follow the same post-dependent
                        // pruning and grouping as the branch above.
                        if (designtabcomponent.Family.ToString().ToUpper() == "POSTS")
                        {
                            List<Guid> attachedDependents = new List<Guid>();
                            foreach (Guid dependentId in designtabcomponent.DependentComponents)
                            {
                                if (GetComponent2DFromID(dt, dependentId).AttachmentPoints.Count > 0)
                                    attachedDependents.Add(dependentId);
                            }

                            foreach (Guid dependentId in attachedDependents)
                            {
                                designtabcomponent.DependentComponents.Remove(dependentId);
                            }
                        }

                        String prefixValues = GetPrefixValuesForComponent2D(dt, designtabcomponent);
                        String componentKey = String.Format("{0}|{1}", designtabcomponent.FileName, prefixValues);
                        if (!bomComponentCounts.ContainsKey(componentKey))
                        {
                            Component2DCount componentCount = new Component2DCount()
                            {
                                Filename = designtabcomponent.FileName,
                                Component2D = designtabcomponent
                            };
                            // This branch calls the GetAXPartNumber overload without mw, unlike
                            // the sub-assembly branch above.
                            if (designtabcomponent.Family == "Posts") componentCount.AXPartNumber = GetAXPartNumber(dt, designtabcomponent);
                            bomComponentCounts.Add(componentKey, componentCount);
                        }
                        else if (bomComponentCounts.ContainsKey(componentKey)) bomComponentCounts[componentKey].Count += 1;
                    }
                }

                // Turns each grouped entry into BOMComponents blocks. The branches are tested in
                // order. Once Twister_AXPN holds anything, every entry with an ExportPartNumber is
                // settled by the two twister branches, and the tube branches are reached only when
                // no twister prefix was recorded. An entry with an ExportPartNumber, while both
                // maps are empty, matches no branch and produces no block.
                foreach (KeyValuePair<String, Component2DCount> bomEntry in bomComponentCounts)
                {
                    // Whole design components come here, provided they have no ExportPartNumber.
                    // They are written with their grouped Count and no prefix assignment.
                    if (bomEntry.Value.Component2D.ExportPartNumber == null)
                    {
                        XElement componentBlock = new XElement("BOMComponents");
                        if (comments)
                        {
                            componentBlock.Add(new XComment(
                                String.Format("{0} [{1}]", bomEntry.Value.Component2D.ComponentName,
                                bomEntry.Value.Component2D.FileName)));
                        }
                        componentBlock.Add(bomEntry.Value.Component2D.AX_Save(mw, this, dt, bomEntry.Value.Count));
                        bomBlocks.Add(componentBlock);
                    }
                    else if (Twister_AXPN.Count > 0 &&
                        bomEntry.Value.Component2D.ExportPartNumber != null &&
                        Twister_AXPN.ContainsKey(bomEntry.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")))
                    {
                        // The recorded prefix list for the part decides the output. A comma in it
                        // means one block per prefix whose text appears in this entry's key.
                        String recordedPrefixes = Twister_AXPN[bomEntry.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")];
                        if (recordedPrefixes.Contains(","))
                        {
                            List<String> prefixList = recordedPrefixes.Split(',').ToList<String>();
                            foreach (String prefixEntry in prefixList)
                            {
                                // The trailing comma in the test prevents partial matches. With
                                // recorded prefixes "A, AB", the key "PN|Prefix: AB, Color: C"
                                // contains "Prefix: AB," but not "Prefix: A,", so only the AB
                                // block is written for this entry.
                                if (!bomEntry.Key.Contains(String.Format("Prefix: {0},", prefixEntry.Trim()))) continue;
                                XElement componentBlock = new XElement("BOMComponents");
                                if (comments)
                                {
                                    if (bomEntry.Value.Component2D.Name == "SUB_COMPONENT")
                                    {
                                        componentBlock.Add(new XComment(
                                            String.Format("{0} [{1}]",
                                                bomEntry.Value.Component2D.ExportDescription,
                                                "SUB_COMPONENT")));
                                    }
                                    else
                                        componentBlock.Add(new XComment(
                                            String.Format("{0} [{1}]", bomEntry.Value.Component2D.ComponentName,
                                            bomEntry.Value.Component2D.FileName)));
                                }
                                // ExportPrefix and QtyOverride are set on the shared sub-component
                                // before saving. QtyOverride is reset to 0 here, so the
                                // sub-assembly quantity stored earlier is not applied to
                                // per-prefix blocks.
                                bomEntry.Value.Component2D.ExportPrefix = prefixEntry.Trim();
                                bomEntry.Value.Component2D.QtyOverride = 0;
                                componentBlock.Add(bomEntry.Value.Component2D.AX_Save(mw, this, dt, bomEntry.Value.Count));
                                bomBlocks.Add(componentBlock);
                            }
                        }
                        else
                        {
                            XElement componentBlock = new XElement("BOMComponents");
                            if (comments)
                            {
                                if (bomEntry.Value.Component2D.Name == "SUB_COMPONENT")
                                {
                                    componentBlock.Add(new XComment(
                                        String.Format("{0} [{1}]",
                                            bomEntry.Value.Component2D.ExportDescription,
                                            "SUB_COMPONENT")));
                                }
                                else
                                    componentBlock.Add(new XComment(
                                        String.Format("{0} [{1}]", bomEntry.Value.Component2D.ComponentName,
                                        bomEntry.Value.Component2D.FileName)));
                            }
                            // With a single recorded prefix, ExportPrefix takes that prefix and
                            // QtyOverride keeps the value set when the sub-part was created.
                            bomEntry.Value.Component2D.ExportPrefix = Twister_AXPN[bomEntry.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")];
                            componentBlock.Add(bomEntry.Value.Component2D.AX_Save(mw, this, dt, bomEntry.Value.Count));
                            bomBlocks.Add(componentBlock);
                        }
                    }
                    else if (Twister_AXPN.Count > 0 &&
                        bomEntry.Value.Component2D.ExportPartNumber != null &&
                        !Twister_AXPN.ContainsKey(bomEntry.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")))
                    {
                        // Reached by entries whose part has no twister prefix while the twister
                        // map is not empty. This includes hardware sub-parts, tube parts and
                        // fallback twister parts. The comment uses the part number and description
                        // because these entries need not have a component name.
                        XElement componentBlock = new XElement("BOMComponents");
                        if (comments)
                        {
                            componentBlock.Add(new XComment(
                                String.Format("{0} - {1}", bomEntry.Value.Component2D.ExportPartNumber, bomEntry.Value.Component2D.ExportDescription
                            )));
                        }
                        // ExportPrefix is the text after the first '|' in the key, for example
                        // "Prefix: Wall_Metal_, Color: C" from "PN|Prefix: Wall_Metal_, Color: C".
                        // It can be the ';'-joined pair for skylight tubes, and it is empty for
                        // hardware keys, which have no '|'.
                        bomEntry.Value.Component2D.ExportPrefix = bomEntry.Key.Contains('|') ? bomEntry.Key.Split('|').ToList<String>()[1].Trim() : String.Empty;
                        componentBlock.Add(bomEntry.Value.Component2D.AX_Save(mw, this, dt, bomEntry.Value.Count));
                        bomBlocks.Add(componentBlock);
                    }
                    else if (Tube_AXPN.Count > 0 &&
                        bomEntry.Value.Component2D.ExportPartNumber != null &&
                        Tube_AXPN.ContainsKey(bomEntry.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")))
                    {
                        // The tube branches mirror the twister ones. They are reached only when
                        // Twister_AXPN is empty, and they use Tube_AXPN for the recorded prefixes.
                        String recordedPrefixes = Tube_AXPN[bomEntry.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")];
                        if (recordedPrefixes.Contains(","))
                        {
                            List<String> prefixList = recordedPrefixes.Split(',').ToList<String>();
                            foreach (String prefixEntry in prefixList)
                            {
                                // The same trailing-comma test selects only the prefix in this
                                // entry's key. A prefix that appears twice in the recorded list
                                // writes its block twice.
                                if (!bomEntry.Key.Contains(String.Format("Prefix: {0},", prefixEntry.Trim()))) continue;
                                XElement componentBlock = new XElement("BOMComponents");
                                if (comments)
                                {
                                    if (bomEntry.Value.Component2D.Name == "SUB_COMPONENT")
                                    {
                                        componentBlock.Add(new XComment(
                                            String.Format("{0} [{1}]",
                                                bomEntry.Value.Component2D.ExportDescription,
                                                "SUB_COMPONENT")));
                                    }
                                    else
                                        componentBlock.Add(new XComment(
                                            String.Format("{0} [{1}]", bomEntry.Value.Component2D.ComponentName,
                                            bomEntry.Value.Component2D.FileName)));
                                }
                                bomEntry.Value.Component2D.ExportPrefix = prefixEntry.Trim();
                                bomEntry.Value.Component2D.QtyOverride = 0;
                                componentBlock.Add(bomEntry.Value.Component2D.AX_Save(mw, this, dt, bomEntry.Value.Count));
                                bomBlocks.Add(componentBlock);
                            }
                        }
                        else
                        {
                            XElement componentBlock = new XElement("BOMComponents");
                            if (comments)
                            {
                                if (bomEntry.Value.Component2D.Name == "SUB_COMPONENT")
                                {
                                    componentBlock.Add(new XComment(
                                        String.Format("{0} [{1}]",
                                            bomEntry.Value.Component2D.ExportDescription,
                                            "SUB_COMPONENT")));
                                }
                                else
                                    componentBlock.Add(new XComment(
                                        String.Format("{0} [{1}]", bomEntry.Value.Component2D.ComponentName,
                                        bomEntry.Value.Component2D.FileName)));
                            }
                            // With a single recorded tube prefix, ExportPrefix is that prefix and
                            // QtyOverride is left as set at creation.
                            bomEntry.Value.Component2D.ExportPrefix = Tube_AXPN[bomEntry.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")];
                            componentBlock.Add(bomEntry.Value.Component2D.AX_Save(mw, this, dt, bomEntry.Value.Count));
                            bomBlocks.Add(componentBlock);
                        }
                    }
                    else if (Tube_AXPN.Count > 0 &&
                        bomEntry.Value.Component2D.ExportPartNumber != null &&
                        !Tube_AXPN.ContainsKey(bomEntry.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")))
                    {
                        // Tube-map counterpart of the not-recorded twister branch. Hardware and
                        // fallback entries take their prefix from the key text after '|'.
                        XElement componentBlock = new XElement("BOMComponents");
                        if (comments)
                        {
                            componentBlock.Add(new XComment(
                                String.Format("{0} - {1}", bomEntry.Value.Component2D.ExportPartNumber, bomEntry.Value.Component2D.ExportDescription
                            )));
                        }
                        bomEntry.Value.Component2D.ExportPrefix = bomEntry.Key.Contains('|') ? bomEntry.Key.Split('|').ToList<String>()[1].Trim() : String.Empty;
                        componentBlock.Add(bomEntry.Value.Component2D.AX_Save(mw, this, dt, bomEntry.Value.Count));
                        bomBlocks.Add(componentBlock);
                    }
                }
                // With comments on, each block's leading XComment is detached and added to the
                // header just before its block, so the comment precedes the block rather than
                // sitting inside it.
                if (comments)
                {
                    foreach (XElement bomBlock in bomBlocks)
                    {
                        // Only blocks that start with a comment are attached in this mode. Every
                        // block built above adds its comment first when comments is true, so each
                        // one passes.
                        if (bomBlock.FirstNode is XComment)
                        {
                            String blockComment = (bomBlock.FirstNode as XComment).Value;
                            bomBlock.FirstNode.Remove();
                            structureitem_Top.Add(new XComment(blockComment));
                            structureitem_Top.Add(bomBlock);
                        }
                    }
                }
                else
                {
                    // Without comments the blocks are attached in collection order, unchanged.
                    foreach (XElement bomBlock in bomBlocks)
                    {
                        structureitem_Top.Add(bomBlock);
                    }
                }
                // The notes line is appended after all BOM blocks, with its own optional label
                // comment.
                if (comments) structureitem_Top.Add(new XComment("Notes"));
                // The attachment line is fixed apart from the customer reference, which comes from
                // the project's number. Its LineNumber is "1" whatever line number the item itself
                // carries.
                XElement note_Line1 = new XElement("AttachmentsLines",
                    new XElement("LineNumber", "1"),
                    new XElement("CustomerReference", global::PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNumber),
                    new XElement("AttachmentType", "Notes"),
                    new XElement("AttachmentNotes", "This is a sample lineitem note."),
                    new XElement("AttachmentNoteRestriction", "Internal"),
                    new XElement("AttachmentNotesMemo", "quavivansystems")
                );
                structureitem_Top.Add(note_Line1);
                // The caller receives the complete element with header, BOM blocks and notes.
                return structureitem_Top;
            }
            // Reached for every product type that is not a structure. The caller must handle a
            // null result.
            return null;
        }
    }
}
