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
            // Aggregates components keyed by "part|prefix text", or by the part alone for
            // hardware. A repeated key raises Count instead of adding another BOM line. The
            // dictionary keeps insertion order for the emitting loop below.
            Dictionary<String, Component2DCount> dujdbdujdnbhdjj = new Dictionary<String, Component2DCount>();

            // Product type is matched case-insensitively here. Any other type returns null.
            if (dt.ProductType.ToUpper() == "STRUCTURE")
            {
                AXSalesOrderData axso_phhj = new AXSalesOrderData(_MainWindow, this);
                XElement structureitem_Top = new XElement("StructureItem",
                    new XElement("PartNumber", string.Format("PR-{0}", dt.SystemType)),
                    new XElement("ExternalItemDescription", axso_phhj.ExternalItemDescription),
                    new XElement("ReceiptDateRequested", axso_phhj.ReceiptDateRequested),
                    new XElement("ShippingDateRequested", axso_phhj.ShippingDateRequested),
                    new XElement("CostPrice", "0"),
                    new XElement("DlvMode", axso_phhj.DlvMode),
                    new XElement("LineAmount", ""),
                    new XElement("LineDisc", ""),
                    new XElement("LinePercent", ""),

                    new XElement("DeliveryName", axso_phhj.DeliveryName),
                    new XElement("DeliveryAddress", axso_phhj.DeliveryAddress),
                    new XElement("DeliveryStreet", axso_phhj.DeliveryStreet),
                    new XElement("DeliveryZipCode", axso_phhj.DeliveryZipCode),
                    new XElement("DeliveryCity", axso_phhj.DeliveryCity),
                    new XElement("DeliveryCounty", ""),
                    new XElement("DeliveryState", axso_phhj.DeliveryState),
                    new XElement("DeliveryCountryRegionId", axso_phhj.DeliveryCountryRegionId),

                    new XElement("SalesPrice", dt.CurrentPriceValue),
                    new XElement("Qty", "1"),
                    new XElement("Site", "GP"),
                    new XElement("Warehouse", "Ship"),
                    new XElement("LineNumber", LineNumber));

                List<XElement> lbffded = new List<XElement>();

                if (dt.CollarCount > 0)
                {
                    XElement dgddt = new XElement("BOMComponents");
                    if (comments) dgddt.Add(new XComment("Collars"));
                    XElement wfeb = new XElement("Component");
                    String hyhr = String.Empty;
                    // Any system type not listed leaves the collar part number empty.
                    switch (dt.SystemType)
                    {
                        case "R5":
                        case "RH5":
                            hyhr = "HS-1004-R";
                            break;
                        case "R35":
                        case "RH3":
                            hyhr = "HS-1004-R35";
                            break;
                    }
                    // Stays "Unknown" when the colour scheme has no Collar prefix. Only the first
                    // Collar entry is used.
                    String ioutr = "Unknown";
                    foreach (KeyValuePair<String, ColorableItem> kvp in dt.DesignTabColorScheme)
                    {
                        if (kvp.Value.Prefix == "Collar")
                        {
                            // The powdercoat table is loaded lazily on first use. The fetch is
                            // retried with a delay until it returns non-null, so this call blocks
                            // until the data source answers.
                            if (mw.Powdercoat_Dictionary.Count == 0)
                            {
                                if (PDU.Instance.DebugBeep) Console.Beep(2000, 40);
                                mw.Powdercoat_Dictionary = GALMELIN_Quavivan.GetColorsData("Colors.Powdercoat");
                                while (mw.Powdercoat_Dictionary == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    mw.Powdercoat_Dictionary = GALMELIN_Quavivan.GetColorsData("Colors.Powdercoat");
                                }
                            }
                            String iuh_pc = kvp.Value.ColorValue;
                            // A colour value missing from the powdercoat table is written through
                            // unchanged.
                            if (mw.Powdercoat_Dictionary.ContainsKey(kvp.Value.ColorValue))
                                iuh_pc = mw.Powdercoat_Dictionary[kvp.Value.ColorValue].Color_Value;
                            ioutr = iuh_pc;
                            break;
                        }
                    }
                    wfeb.Add(new XElement("PartNumber", hyhr));
                    wfeb.Add(new XElement("Qty", dt.CollarCount));
                    wfeb.Add(new XElement("Site", "GP"));
                    wfeb.Add(new XElement("Warehouse", "Ship"));
                    wfeb.Add(new XElement("ColorID", ioutr));
                    dgddt.Add(wfeb);
                    lbffded.Add(dgddt);
                }

                if (dt.DTD_HW2 > 0)
                {
                    XElement adfadf3 = new XElement("BOMComponents");
                    if (comments) adfadf3.Add(new XComment("Deck-to-Deck Hardware (HW2)"));
                    if (dt.DTD_HW2 > 0)
                    {
                        XElement dgerut = new XElement("Component");
                        dgerut.Add(new XElement("PartNumber", "HS-1100-2"));
                        dgerut.Add(new XElement("Qty", dt.DTD_HW2));
                        dgerut.Add(new XElement("Site", "GP"));
                        dgerut.Add(new XElement("Warehouse", "Ship"));
                        adfadf3.Add(dgerut);
                        lbffded.Add(adfadf3);
                    }
                }
                if (dt.DTD_HW3 > 0)
                {
                    XElement adfadf3 = new XElement("BOMComponents");
                    if (comments) adfadf3.Add(new XComment("Deck-to-Deck Hardware (HW3)"));
                    if (dt.DTD_HW3 > 0)
                    {
                        XElement dgerut = new XElement("Component");
                        dgerut.Add(new XElement("PartNumber", "HS-1100-3"));
                        dgerut.Add(new XElement("Qty", dt.DTD_HW3));
                        dgerut.Add(new XElement("Site", "GP"));
                        dgerut.Add(new XElement("Warehouse", "Ship"));
                        adfadf3.Add(dgerut);
                        lbffded.Add(adfadf3);
                    }
                }

                // This compares case-sensitively, so extra hardware is only written when
                // ProductType is exactly "Structure", not merely any casing of it.
                if (dt.ProductType == "Structure" && dt.EHW_Count > 0)
                {
                    XElement adfadf3 = new XElement("BOMComponents");
                    if (comments) adfadf3.Add(new XComment("Extra Hardware"));
                    XElement dggrut = new XElement("Component");
                    String hruyr = String.Empty;
                    switch (dt.SystemType)
                    {
                        case "R5":
                            hruyr = "HS-1007-R5";
                            break;
                        case "R35":
                            hruyr = "HS-1007-R35";
                            break;
                        case "RH5":
                        case "RH3":
                            hruyr = "HS-1007-RH";
                            break;
                        case "RV5":
                            hruyr = "HS-1007-RV";
                            break;
                        default: break;
                    }
                    dggrut.Add(new XElement("PartNumber",    hruyr));
                    // Quantity is the computed count plus the manual override, e.g. 6 + 2 gives 8.
                    dggrut.Add(new XElement("Qty",           dt.EHW_Count + dt.EHW_Count_Override));
                    dggrut.Add(new XElement("Site",          "GP"));
                    dggrut.Add(new XElement("Warehouse",     "Ship"));
                    adfadf3.Add(dggrut);
                    lbffded.Add(adfadf3);
                }

                // Convert.ToUInt32 throws OverflowException on a negative count.
                if (Convert.ToUInt32(dt.ETE_HW_Count) != 0)
                {
                    XElement adfadf3 = new XElement("BOMComponents");
                    if (comments) adfadf3.Add(new XComment("ErectorRock-to-ErectorRock Hardware"));
                    XElement theStark = new XElement("Component");
                    theStark.Add(new XElement("PartNumber", "1236-H2"));
                    theStark.Add(new XElement("Qty", dt.ETE_HW_Count));
                    theStark.Add(new XElement("Site", "GP"));
                    theStark.Add(new XElement("Warehouse", "Ship"));
                    adfadf3.Add(theStark);
                    lbffded.Add(adfadf3);
                }

                // The second OrderBy becomes the primary key, and because LINQ sorting is stable
                // the earlier family order survives within ties. Decks get -10000, posts -9999 and
                // post caps -9998, so they come first in that order. Every other family gets -1
                // and follows in alphabetical family order. For example, Slides, Decks, Posts
                // sorts to Decks, Posts, Slides.
                IEnumerable<Component2D> adbfwe = dt.DesignTabComponentList.Values.Cast<Component2D>().OrderBy(child => child.Family).OrderBy(child =>
                    child.Family.ToString().ToUpper() == "DECKS" ? -10000 :
                    child.Family.ToString().ToUpper() == "POSTS" ? -9999 :
                    child.Family.ToString().ToUpper() == "POST CAPS" ? -9998 : -1
                ).Select(child => child);

                Dictionary<String, String> Twister_AXPN = new Dictionary<String, String>();
                Dictionary<String, String> Tube_AXPN = new Dictionary<String, String>();

                Dictionary<String, Component2D> DuctSlides = new Dictionary<String, Component2D>();


                // The query is copied into a list so that support posts can be removed below
                // without touching the lazy query. The Where on the next step still enumerates the
                // full, unfiltered query.
                List<Component2D> adbfwe_list = adbfwe.ToList<Component2D>();

                String testline = String.Empty;

                // Each Neutron Mini tube drops its first support post and that post's first
                // accessory from the list, so neither is exported as a separate line. First()
                // throws if the tube has no posts or the post has no accessories.
                IEnumerable<Component2D> TungstenTubes = adbfwe.Cast<Component2D>().Where(child => child.FileName == "S-1934-R5_Neutron_Mini");
                if (TungstenTubes.Count() > 0)
                {
                    foreach (Component2D ttube in TungstenTubes)
                    {
                        Component2D ttube_SupportPost = GetComponent2DFromID(dt, ttube.Posts.First());
                        Component2D ttube_SupportPostSpring = GetComponent2DFromID(dt, ttube_SupportPost.AccessoryLocations.First().AccessoryID);
                        adbfwe_list.Remove(ttube_SupportPost);
                        adbfwe_list.Remove(ttube_SupportPostSpring);
                    }
                }

                foreach (Component2D designtabcomponent in adbfwe_list)
                {
                    Dictionary<Int32, Component2D> dgwetj = new Dictionary<Int32, Component2D>();
                    Dictionary<Int32, Component2D> dgwetj2 = new Dictionary<Int32, Component2D>();

                    if (PD_SubAssembliesDictionary.ContainsKey(designtabcomponent.PartNumber))
                    {
                        PlayDesignerSubAssemblies psa = PD_SubAssembliesDictionary[designtabcomponent.PartNumber];
                        List<PlayDesignerSubComponents> dfgf2 = psa.SubComponentList;
                        // Only plastic Twister or Tube slides whose sub-assembly has more than one
                        // sub-component are broken into parts. Everything else is counted as a
                        // whole component in the else branch.
                        if (dfgf2.Count > 1 && designtabcomponent.Family == "Slides - Plastic" && (designtabcomponent.ComponentName.Contains("Twister") || designtabcomponent.ComponentName.Contains("Tube")))
                        {
                            foreach (PlayDesignerSubComponents psc in dfgf2)
                            {
                                // QtyOverride holds the quantity beyond the first, e.g. a
                                // sub-component Qty of 3 gives 2. The indexer throws if the part
                                // number is missing from PD_SubComponentsDictionary.
                                Component2D fromSubCome = new Component2D()
                                {
                                    ExportPartNumber = psc.PartNumber,
                                    Name = "SUB_COMPONENT",
                                    ExportDescription = PD_SubComponentsDictionary[psc.PartNumber].Description,
                                    QtyOverride = Convert.ToInt32(psc.Qty - 1),
                                    FileName = designtabcomponent.FileName
                                };

                                // This first group holds the coloured moulded or metal parts that
                                // get a prefix and colour. The else-if below holds hardware that
                                // is exported without colour. Descriptions matching neither group
                                // are dropped.
                                if (
                                    (
                                        fromSubCome.ExportDescription.ToUpper().Contains("TWISTER") && 
                                        (
                                            fromSubCome.ExportDescription.ToUpper().Contains("ENTRY") ||
                                            fromSubCome.ExportDescription.ToUpper().Contains("EXIT") ||
                                            fromSubCome.ExportDescription.ToUpper().Contains("LEFT") ||
                                            fromSubCome.ExportDescription.ToUpper().Contains("RIGHT") ||
                                            fromSubCome.ExportDescription.ToUpper().Contains("STRAIGHT") ||
                                            fromSubCome.ExportDescription.ToUpper().Contains("WALLSITDOWN")
                                        )
                                    ) ||
                                    (
                                        fromSubCome.ExportDescription.ToUpper().Contains("SUBASSEMBLYSINGLE") ||
                                        fromSubCome.ExportDescription.ToUpper().Contains("MIDSUPPORT") ||
                                        fromSubCome.ExportDescription.ToUpper().Contains("TUBE24") ||
                                        fromSubCome.ExportDescription.ToUpper().Contains("TUBE32") ||
                                        fromSubCome.ExportDescription.ToUpper().Contains("TUBEELBOW") || 
                                        fromSubCome.ExportDescription.ToUpper().Contains("TUBEEXIT") ||
                                        fromSubCome.ExportDescription.ToUpper().Contains("TUBESUPPORT")
                                    ) ||
                                    (
                                        fromSubCome.ExportDescription.ToUpper().Contains("PANELROUND")
                                    )
                                )
                                {
                                    // LineNumber only serves as a unique key for these local
                                    // dictionaries. It is a by-value parameter, so the increments
                                    // never reach the caller.
                                    dgwetj.Add(LineNumber, fromSubCome);
                                    LineNumber++;
                                }
                                else if (
                                    (
                                        fromSubCome.ExportDescription.ToUpper().Contains("TWISTER") &&
                                        fromSubCome.ExportDescription.ToUpper().Contains("8-SECHDWR")
                                    ) ||
                                    (
                                        fromSubCome.ExportDescription.ToUpper().Contains("SLIDETUBEHARDWARE")
                                    )
                                )
                                {
                                    dgwetj2.Add(LineNumber, fromSubCome);
                                    LineNumber++;
                                }
                            }

                            String prefix_nsm_ = GetPrefixValuesForComponent2D(dt, designtabcomponent);
                            foreach (KeyValuePair<Int32, Component2D> dooei in dgwetj)
                            {
                                if (dooei.Value.Name == "SUB_COMPONENT" &&
                                    PD_SubComponentsDictionary.ContainsKey(dooei.Value.ExportPartNumber))
                                {
                                    PlayDesignerSubComponents dt_sub = PD_SubComponentsDictionary[dooei.Value.ExportPartNumber];
                                    double safl_ = PD_SubComponentsDictionary[dooei.Value.ExportPartNumber].Price;
                                    double safl = Math.Round(safl_, 2);
                                    String noew = String.Empty;
                                    if (RotoData.RotoTwisterDictionary.ContainsKey(dooei.Value.FileName))
                                    {
                                        foreach (KeyValuePair<String, TwisterDataClass> kvp in RotoData.RotoTwisterDictionary[dooei.Value.FileName])
                                        {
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
                                        // The "(CLR)" marker is removed so the sub-component part
                                        // number matches the roto name table. With no match the
                                        // text "[Unknown]" selects the description-based fallback.
                                        String poios = (Twister_AXPN.ContainsKey(dt_sub.PartNumber.Replace("(CLR)", ""))) ? Twister_AXPN[dt_sub.PartNumber.Replace("(CLR)", "")] : "[Unknown]";
                                        List<String> iuhygrteiuhedr = new List<String>();
                                        if (poios != "[Unknown]")
                                        {
                                            // A comma means several prefixes. Each one becomes its
                                            // own "Prefix: X, Color: Y" entry and its own key.
                                            if (poios.Contains(","))
                                            {
                                                List<String> asdf = poios.Split(',').ToList<String>();
                                                foreach (String sdsd in asdf)
                                                {
                                                    String iutguiredr = sdsd.Trim();
                                                    ColorableItem prefix_dfgdf2 = ColorManager.Instance.GetColorableItemByPrefix(iutguiredr);
                                                    Color ucolor_456t2 = default(Color);
                                                    // Only the first scheme entry with this prefix sets
                                                    // the colour. With none, default(Color) is passed to
                                                    // the name lookup.
                                                    foreach (KeyValuePair<String, ColorableItem> kvp in dt.DesignTabColorScheme)
                                                    {
                                                        if (kvp.Value.Prefix == iutguiredr)
                                                        {
                                                            Color ucolor_456t = ColorManager.Instance.GetColorFromColorName(kvp.Value.Prefix, kvp.Value.ColorValue);
                                                            ucolor_456t2 = ucolor_456t;
                                                            break;
                                                        }
                                                    }
                                                    String pieu = ColorManager.Instance.GetColorNameFromColor(iutguiredr, ucolor_456t2).Trim();
                                                    iuhygrteiuhedr.Add(String.Format("Prefix: {0}, Color: {1}", iutguiredr, pieu));
                                                }
                                            }
                                            else
                                            {
                                                ColorableItem prefix_dfgdf = ColorManager.Instance.GetColorableItemByPrefix(poios);
                                                Color ucolor_456 = default(Color);
                                                foreach (KeyValuePair<String, ColorableItem> kvp in dt.DesignTabColorScheme)
                                                {
                                                    if (kvp.Value.Prefix == poios)
                                                    {
                                                        Color ucolor_456t = ColorManager.Instance.GetColorFromColorName(kvp.Value.Prefix, kvp.Value.ColorValue);
                                                        ucolor_456 = ucolor_456t;
                                                        break;
                                                    }
                                                }
                                                String piu = ColorManager.Instance.GetColorNameFromColor(poios, ucolor_456).Trim();
                                                noew = String.Format("Prefix: {0}, Color: {1}", poios, piu);
                                            }
                                            String poipupe = String.Format("{0}|{1}", dooei.Value.ExportPartNumber, noew);
                                            // Multi-prefix keys are added once and not counted
                                            // again. Single-prefix keys increase Count on repeats.
                                            if (iuhygrteiuhedr.Count > 0)
                                            {
                                                foreach (String blah in iuhygrteiuhedr)
                                                {
                                                    String kjhdf_t = String.Format("{0}|{1}", dooei.Value.ExportPartNumber, blah);
                                                    if (!dujdbdujdnbhdjj.ContainsKey(kjhdf_t))
                                                    {
                                                        Component2DCount xdthfd = new Component2DCount()
                                                        {
                                                            Filename = dooei.Value.FileName,
                                                            Component2D = dooei.Value
                                                        };
                                                        dujdbdujdnbhdjj.Add(kjhdf_t, xdthfd);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!dujdbdujdnbhdjj.ContainsKey(poipupe))
                                                {
                                                    Component2DCount xdthfd = new Component2DCount()
                                                    {
                                                        Filename = dooei.Value.FileName,
                                                        Component2D = dooei.Value
                                                    };
                                                    dujdbdujdnbhdjj.Add(poipupe, xdthfd);
                                                }
                                                else if (dujdbdujdnbhdjj.ContainsKey(poipupe)) dujdbdujdnbhdjj[poipupe].Count += 1;
                                            }
                                        }
                                        else
                                        {
                                            // The fallback prefix is chosen from the description.
                                            // If none of these words match, the prefix stays
                                            // "[Unknown]".
                                            if (dt_sub.Description.ToUpper().Contains("TUBESUPPORT") ||
                                                dt_sub.Description.ToUpper().Contains("SUBASSEMBLYSINGLE") ||
                                                dt_sub.Description.ToUpper().Contains("MIDSUPPORT")
                                            )
                                                poios = "Wall_Metal_";
                                            else if (dt_sub.Description.ToUpper().Contains("TWISTER") ||
                                                dt_sub.Description.ToUpper().Contains("WALLSITDOWN")
                                            )
                                                poios = "Wall_HDPE_Solid_";

                                            ColorableItem prefix_sldtu = ColorManager.Instance.GetColorableItemByPrefix(poios);
                                            Color sldtu_color = default(Color);
                                            foreach (KeyValuePair<String, ColorableItem> kvp in dt.DesignTabColorScheme)
                                            {
                                                if (kvp.Value.Prefix == poios)
                                                {
                                                    Color signitygif_4 = ColorManager.Instance.GetColorFromColorName(kvp.Value.Prefix, kvp.Value.ColorValue);
                                                    sldtu_color = signitygif_4;
                                                    break;
                                                }
                                            }
                                            String is2497 = ColorManager.Instance.GetColorNameFromColor(poios, sldtu_color).Trim();
                                            noew = String.Format("Prefix: {0}, Color: {1}", poios, is2497);
                                            String sldtu = String.Format("{0}|{1}", dooei.Value.ExportPartNumber, noew);
                                            if (!dujdbdujdnbhdjj.ContainsKey(sldtu))
                                            {
                                                Component2DCount xdthfd = new Component2DCount()
                                                {
                                                    Filename = dooei.Value.FileName,
                                                    Component2D = dooei.Value
                                                };
                                                dujdbdujdnbhdjj.Add(sldtu, xdthfd);
                                            }
                                            else if (dujdbdujdnbhdjj.ContainsKey(sldtu)) dujdbdujdnbhdjj[sldtu].Count += 1;
                                        }
                                    }
                                    else if (RotoData.RotoTubeDictionary.ContainsKey(dooei.Value.FileName))
                                    {
                                        foreach (KeyValuePair<String, TubeDataClass> kvp in RotoData.RotoTubeDictionary[dooei.Value.FileName])
                                        {
                                            // The skylight tubes are stored under names mapping to
                                            // "15240" and "15320" rather than their own part
                                            // numbers, so they are matched explicitly. Their
                                            // prefixes are recorded under those names.
                                            if (dt_sub.PartNumber.Replace("(CLR)", "") == RotoData.TubePNFromName[kvp.Value.Name] ||
                                                (dt_sub.PartNumber == "S-1500-SKY24(CLR)" && RotoData.TubePNFromName[kvp.Value.Name] == "15240") ||
                                                (dt_sub.PartNumber == "S-1500-SKY32(CLR)" && RotoData.TubePNFromName[kvp.Value.Name] == "15320"))
                                            {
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
                                        String poios_ = (Tube_AXPN.ContainsKey(dt_sub.PartNumber.Replace("(CLR)", ""))) ? Tube_AXPN[dt_sub.PartNumber.Replace("(CLR)", "")] : "[Unknown]";
                                        List<String> iuhygrteiuhedr_ = new List<String>();


                                        if (poios_ != "[Unknown]")
                                        {
                                            if (poios_.Contains(","))
                                            {
                                                List<String> asdf = poios_.Split(',').ToList<String>();
                                                foreach (String sdsd in asdf)
                                                {
                                                    String iutguiredr = sdsd.Trim();
                                                    ColorableItem prefix_dfgdf2 = ColorManager.Instance.GetColorableItemByPrefix(iutguiredr);
                                                    Color ucolor_456t2 = default(Color);
                                                    foreach (KeyValuePair<String, ColorableItem> kvp_ in dt.DesignTabColorScheme)
                                                    {
                                                        if (kvp_.Value.Prefix == iutguiredr)
                                                        {
                                                            Color ucolor_456t = ColorManager.Instance.GetColorFromColorName(kvp_.Value.Prefix, kvp_.Value.ColorValue);
                                                            ucolor_456t2 = ucolor_456t;
                                                            break;
                                                        }
                                                    }
                                                    String pieu = ColorManager.Instance.GetColorNameFromColor(iutguiredr, ucolor_456t2).Trim();
                                                    iuhygrteiuhedr_.Add(String.Format("Prefix: {0}, Color: {1}", iutguiredr, pieu));
                                                }
                                            }
                                            else
                                            {
                                                ColorableItem prefix_dfgdf = ColorManager.Instance.GetColorableItemByPrefix(poios_);
                                                Color ucolor_456 = default(Color);
                                                foreach (KeyValuePair<String, ColorableItem> kvp_ in dt.DesignTabColorScheme)
                                                {
                                                    if (kvp_.Value.Prefix == poios_)
                                                    {
                                                        Color ucolor_456t = ColorManager.Instance.GetColorFromColorName(kvp_.Value.Prefix, kvp_.Value.ColorValue);
                                                        ucolor_456 = ucolor_456t;
                                                        break;
                                                    }
                                                }
                                                String piu = ColorManager.Instance.GetColorNameFromColor(poios_, ucolor_456).Trim();
                                                noew = String.Format("Prefix: {0}, Color: {1}", poios_, piu);
                                            }
                                            String poipupe = String.Format("{0}|{1}", dooei.Value.ExportPartNumber, noew);
                                            if (iuhygrteiuhedr_.Count > 0)
                                            {
                                                foreach (String blah in iuhygrteiuhedr_)
                                                {
                                                    String kjhdf_t = String.Format("{0}|{1}", dooei.Value.ExportPartNumber, blah);
                                                    if (!dujdbdujdnbhdjj.ContainsKey(kjhdf_t))
                                                    {
                                                        Component2DCount xdthfd = new Component2DCount()
                                                        {
                                                            Filename = dooei.Value.FileName,
                                                            Component2D = dooei.Value
                                                        };
                                                        dujdbdujdnbhdjj.Add(kjhdf_t, xdthfd);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!dujdbdujdnbhdjj.ContainsKey(poipupe))
                                                {
                                                    Component2DCount xdthfd = new Component2DCount()
                                                    {
                                                        Filename = dooei.Value.FileName,
                                                        Component2D = dooei.Value
                                                    };
                                                    dujdbdujdnbhdjj.Add(poipupe, xdthfd);
                                                }
                                                else if (dujdbdujdnbhdjj.ContainsKey(poipupe)) dujdbdujdnbhdjj[poipupe].Count += 1;
                                            }
                                        }
                                        else
                                        {
                                            if (dt_sub.Description.ToUpper().Contains("TUBESUPPORT") ||
                                                dt_sub.Description.ToUpper().Contains("SUBASSEMBLYSINGLE") ||
                                                dt_sub.Description.ToUpper().Contains("MIDSUPPORT")
                                            )
                                                poios_ = "Wall_Metal_";
                                            else if (dt_sub.Description.ToUpper().Contains("TWISTER") ||
                                                dt_sub.Description.ToUpper().Contains("WALLSITDOWN")
                                            )
                                                poios_ = "Wall_HDPE_Solid_";
                                            else if (dt_sub.Description.ToUpper().Contains("PANELROUND"))
                                                poios_ = "Panel_LDPE_";
                                            else if (dt_sub.Description.ToUpper() == "CRAWLTUBE24SKYLIGHT")
                                                poios_ = "Crawl_Tube_LDPE_, Misc_HDPE_Solid_";
                                            else if (dt_sub.Description.ToUpper() == "CRAWLTUBE32SKYLIGHT")
                                                poios_ = "Crawl_Tube_LDPE_, Misc_HDPE_Solid_";

                                            // The key starts as the bare part number. The prefix
                                            // and colour text is appended below.
                                            String poipupe = dooei.Value.ExportPartNumber; 
                                            
                                            if (!poios_.Contains(","))
                                            {
                                                ColorableItem prefix_dfgdf = ColorManager.Instance.GetColorableItemByPrefix(poios_);
                                                Color ucolor_456 = default(Color);
                                                foreach (KeyValuePair<String, ColorableItem> kvp_ in dt.DesignTabColorScheme)
                                                {
                                                    if (kvp_.Value.Prefix == poios_)
                                                    {
                                                        Color ucolor_456t = ColorManager.Instance.GetColorFromColorName(kvp_.Value.Prefix, kvp_.Value.ColorValue);
                                                        ucolor_456 = ucolor_456t;
                                                        break;
                                                    }
                                                }
                                                String piu = ColorManager.Instance.GetColorNameFromColor(poios_, ucolor_456).Trim();
                                                noew = String.Format("Prefix: {0}, Color: {1}", poios_, piu);
                                                poipupe = String.Format("{0}|{1}", dooei.Value.ExportPartNumber, noew);
                                            }
                                            else
                                            {
                                                List<String> waeol = poios_.Split(',').ToList<String>();
                                                foreach(String dfgres in waeol)
                                                {
                                                    String inrtrndr = dfgres.Trim();
                                                    ColorableItem prefix_dfgdf = ColorManager.Instance.GetColorableItemByPrefix(inrtrndr);
                                                    Color ucolor_456 = default(Color);
                                                    foreach (KeyValuePair<String, ColorableItem> kvp_ in dt.DesignTabColorScheme)
                                                    {
                                                        if (kvp_.Value.Prefix == inrtrndr)
                                                        {
                                                            Color ucolor_456t = ColorManager.Instance.GetColorFromColorName(kvp_.Value.Prefix, kvp_.Value.ColorValue);
                                                            ucolor_456 = ucolor_456t;
                                                            break;
                                                        }
                                                    }
                                                    String piu = ColorManager.Instance.GetColorNameFromColor(inrtrndr, ucolor_456).Trim();
                                                    // Several prefixes of one part are joined with ';'
                                                    // into one key, so they stay a single BOM line
                                                    // rather than one per prefix.
                                                    if (noew == String.Empty) noew = String.Format("Prefix: {0}, Color: {1}", inrtrndr, piu);
                                                    else if (noew.Contains("Prefix:")) noew += String.Format(";Prefix: {0}, Color: {1}", inrtrndr, piu);
                                                }
                                                poipupe += String.Format("|{0}", noew);
                                            }

                                            if (!dujdbdujdnbhdjj.ContainsKey(poipupe))
                                            {
                                                Component2DCount xdthfd = new Component2DCount()
                                                {
                                                    Filename = dooei.Value.FileName,
                                                    Component2D = dooei.Value
                                                };
                                                dujdbdujdnbhdjj.Add(poipupe, xdthfd);
                                            }
                                            else if (dujdbdujdnbhdjj.ContainsKey(poipupe)) dujdbdujdnbhdjj[poipupe].Count += 1;
                                        }
                                    }
                                }
                            }

                            foreach (KeyValuePair<Int32, Component2D> pp2 in dgwetj2)
                            {
                                if (pp2.Value.Name == "SUB_COMPONENT" &&
                                    PD_SubComponentsDictionary.ContainsKey(pp2.Value.ExportPartNumber))
                                {
                                    PlayDesignerSubComponents dt_sub = PD_SubComponentsDictionary[pp2.Value.ExportPartNumber];
                                    double safl_ = PD_SubComponentsDictionary[pp2.Value.ExportPartNumber].Price;
                                    double safl = Math.Round(safl_, 2);
                                    String noew = String.Empty;
                                    // Slide hardware is keyed by part number alone, so the same
                                    // hardware from several slides is summed into one line.
                                    String poipupe = String.Format("{0}", pp2.Value.ExportPartNumber);

                                    if (!dujdbdujdnbhdjj.ContainsKey(poipupe))
                                    {
                                        Component2DCount xdthfd = new Component2DCount()
                                        {
                                            Filename = pp2.Value.FileName,
                                            Component2D = pp2.Value
                                        };
                                        dujdbdujdnbhdjj.Add(poipupe, xdthfd);
                                    }
                                    else if (dujdbdujdnbhdjj.ContainsKey(poipupe)) dujdbdujdnbhdjj[poipupe].Count += 1;
                                }
                            }
                        }
                        else
                        {
                            // Dependents that have attachment points are removed from the post
                            // before its prefix key is built. This changes the design's component
                            // data itself, not a copy.
                            if (designtabcomponent.Family.ToString().ToUpper() == "POSTS")
                            {
                                List<Guid> puylkye = new List<Guid>();
                                foreach (Guid ckiy in designtabcomponent.DependentComponents)
                                {
                                    if (GetComponent2DFromID(dt, ckiy).AttachmentPoints.Count > 0)
                                        puylkye.Add(ckiy);
                                }

                                foreach (Guid illr in puylkye)
                                {
                                    designtabcomponent.DependentComponents.Remove(illr);
                                }
                            }

                            String prefix_ld4nz = GetPrefixValuesForComponent2D(dt, designtabcomponent);
                            // Whole components are grouped by file name and prefix text. Identical
                            // parts in different colours therefore stay separate lines.
                            String ldn4z = String.Format("{0}|{1}", designtabcomponent.FileName, prefix_ld4nz);
                            if (!dujdbdujdnbhdjj.ContainsKey(ldn4z))
                            {
                                Component2DCount xdthfd = new Component2DCount()
                                {
                                    Filename = designtabcomponent.FileName,
                                    Component2D = designtabcomponent
                                };
                                // The post part number here comes from the overload that takes the
                                // main window. The non-slide path below uses the overload without
                                // it.
                                if (designtabcomponent.Family == "Posts") xdthfd.AXPartNumber = GetAXPartNumber(mw, dt, designtabcomponent);
                                dujdbdujdnbhdjj.Add(ldn4z, xdthfd);
                            }
                            else if (dujdbdujdnbhdjj.ContainsKey(ldn4z)) dujdbdujdnbhdjj[ldn4z].Count += 1;
                        }
                    }
                    else
                    {
                        if (designtabcomponent.Family.ToString().ToUpper() == "POSTS")
                        {
                            List<Guid> puylkye = new List<Guid>();
                            foreach (Guid ckiy in designtabcomponent.DependentComponents)
                            {
                                if (GetComponent2DFromID(dt, ckiy).AttachmentPoints.Count > 0)
                                    puylkye.Add(ckiy);
                            }

                            foreach (Guid illr in puylkye)
                            {
                                designtabcomponent.DependentComponents.Remove(illr);
                            }
                        }

                        String prefix_ld4nz = GetPrefixValuesForComponent2D(dt, designtabcomponent);
                        String ldn4z = String.Format("{0}|{1}", designtabcomponent.FileName, prefix_ld4nz);
                        if (!dujdbdujdnbhdjj.ContainsKey(ldn4z))
                        {
                            Component2DCount xdthfd = new Component2DCount()
                            {
                                Filename = designtabcomponent.FileName,
                                Component2D = designtabcomponent
                            };
                            if (designtabcomponent.Family == "Posts") xdthfd.AXPartNumber = GetAXPartNumber(dt, designtabcomponent);
                            dujdbdujdnbhdjj.Add(ldn4z, xdthfd);
                        }
                        else if (dujdbdujdnbhdjj.ContainsKey(ldn4z)) dujdbdujdnbhdjj[ldn4z].Count += 1;
                    }
                }

                // Whole components have no ExportPartNumber and are saved directly. Sub-components
                // are routed by whether their stripped part number has recorded Twister or Tube
                // prefixes, and Twister is checked first. A sub-component is written only if at
                // least one of the two prefix tables is non-empty.
                foreach (KeyValuePair<String, Component2DCount> dghret in dujdbdujdnbhdjj)
                {
                    if (dghret.Value.Component2D.ExportPartNumber == null)
                    {
                        XElement ky6kr = new XElement("BOMComponents");
                        if (comments)
                        {
                            ky6kr.Add(new XComment(
                                String.Format("{0} [{1}]", dghret.Value.Component2D.ComponentName,
                                dghret.Value.Component2D.FileName)));
                        }
                        ky6kr.Add(dghret.Value.Component2D.AX_Save(mw, this, dt, dghret.Value.Count));
                        lbffded.Add(ky6kr);
                    }
                    else if (Twister_AXPN.Count > 0 &&
                        dghret.Value.Component2D.ExportPartNumber != null &&
                        Twister_AXPN.ContainsKey(dghret.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")))
                    {
                        String oixpoix = Twister_AXPN[dghret.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")];
                        if (oixpoix.Contains(","))
                        {
                            List<String> pqwaholhe = oixpoix.Split(',').ToList<String>();
                            foreach (String hla in pqwaholhe)
                            {
                                if (!dghret.Key.Contains(String.Format("Prefix: {0},", hla.Trim()))) continue;
                                XElement ky6kr_ = new XElement("BOMComponents");
                                if (comments)
                                {
                                    if (dghret.Value.Component2D.Name == "SUB_COMPONENT")
                                    {
                                        ky6kr_.Add(new XComment(
                                            String.Format("{0} [{1}]",
                                                dghret.Value.Component2D.ExportDescription,
                                                "SUB_COMPONENT")));
                                    }
                                    else
                                        ky6kr_.Add(new XComment(
                                            String.Format("{0} [{1}]", dghret.Value.Component2D.ComponentName,
                                            dghret.Value.Component2D.FileName)));
                                }
                                // The same Component2D object is reused for every prefix, and its
                                // ExportPrefix and QtyOverride are overwritten before each save.
                                // QtyOverride is zeroed so the extra quantity is not written per
                                // prefix.
                                dghret.Value.Component2D.ExportPrefix = hla.Trim();
                                dghret.Value.Component2D.QtyOverride = 0;
                                ky6kr_.Add(dghret.Value.Component2D.AX_Save(mw, this, dt, dghret.Value.Count));
                                lbffded.Add(ky6kr_);
                            }
                        }
                        else
                        {
                            XElement ky6kr_ = new XElement("BOMComponents");
                            if (comments)
                            {
                                if (dghret.Value.Component2D.Name == "SUB_COMPONENT")
                                {
                                    ky6kr_.Add(new XComment(
                                        String.Format("{0} [{1}]",
                                            dghret.Value.Component2D.ExportDescription,
                                            "SUB_COMPONENT")));
                                }
                                else
                                    ky6kr_.Add(new XComment(
                                        String.Format("{0} [{1}]", dghret.Value.Component2D.ComponentName,
                                        dghret.Value.Component2D.FileName)));
                            }
                            // The single-prefix case keeps the sub-component's QtyOverride, unlike
                            // the per-prefix loop above.
                            dghret.Value.Component2D.ExportPrefix = Twister_AXPN[dghret.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")];
                            ky6kr_.Add(dghret.Value.Component2D.AX_Save(mw, this, dt, dghret.Value.Count));
                            lbffded.Add(ky6kr_);
                        }
                    }
                    else if (Twister_AXPN.Count > 0 &&
                        dghret.Value.Component2D.ExportPartNumber != null &&
                        !Twister_AXPN.ContainsKey(dghret.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")))
                    {
                        XElement ky6kr_ = new XElement("BOMComponents");
                        if (comments)
                        {
                            ky6kr_.Add(new XComment(
                                String.Format("{0} - {1}", dghret.Value.Component2D.ExportPartNumber, dghret.Value.Component2D.ExportDescription
                            )));
                        }
                        // The text after '|' in the key is the "Prefix: X, Color: Y" string built
                        // above. Keys without '|', which is hardware, export no prefix.
                        dghret.Value.Component2D.ExportPrefix = dghret.Key.Contains('|') ? dghret.Key.Split('|').ToList<String>()[1].Trim() : String.Empty;
                        ky6kr_.Add(dghret.Value.Component2D.AX_Save(mw, this, dt, dghret.Value.Count));
                        lbffded.Add(ky6kr_);
                    }
                    else if (Tube_AXPN.Count > 0 &&
                        dghret.Value.Component2D.ExportPartNumber != null &&
                        Tube_AXPN.ContainsKey(dghret.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")))
                    {
                        String oixpoix = Tube_AXPN[dghret.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")];
                        if (oixpoix.Contains(","))
                        {
                            List<String> pqwaholhe = oixpoix.Split(',').ToList<String>();
                            foreach (String hla in pqwaholhe)
                            {
                                if (!dghret.Key.Contains(String.Format("Prefix: {0},", hla.Trim()))) continue;
                                XElement ky6kr_ = new XElement("BOMComponents");
                                if (comments)
                                {
                                    if (dghret.Value.Component2D.Name == "SUB_COMPONENT")
                                    {
                                        ky6kr_.Add(new XComment(
                                            String.Format("{0} [{1}]",
                                                dghret.Value.Component2D.ExportDescription,
                                                "SUB_COMPONENT")));
                                    }
                                    else
                                        ky6kr_.Add(new XComment(
                                            String.Format("{0} [{1}]", dghret.Value.Component2D.ComponentName,
                                            dghret.Value.Component2D.FileName)));
                                }
                                dghret.Value.Component2D.ExportPrefix = hla.Trim();
                                dghret.Value.Component2D.QtyOverride = 0;
                                ky6kr_.Add(dghret.Value.Component2D.AX_Save(mw, this, dt, dghret.Value.Count));
                                lbffded.Add(ky6kr_);
                            }
                        }
                        else
                        {
                            XElement ky6kr_ = new XElement("BOMComponents");
                            if (comments)
                            {
                                if (dghret.Value.Component2D.Name == "SUB_COMPONENT")
                                {
                                    ky6kr_.Add(new XComment(
                                        String.Format("{0} [{1}]",
                                            dghret.Value.Component2D.ExportDescription,
                                            "SUB_COMPONENT")));
                                }
                                else
                                    ky6kr_.Add(new XComment(
                                        String.Format("{0} [{1}]", dghret.Value.Component2D.ComponentName,
                                        dghret.Value.Component2D.FileName)));
                            }
                            dghret.Value.Component2D.ExportPrefix = Tube_AXPN[dghret.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")];
                            ky6kr_.Add(dghret.Value.Component2D.AX_Save(mw, this, dt, dghret.Value.Count));
                            lbffded.Add(ky6kr_);
                        }
                    }
                    else if (Tube_AXPN.Count > 0 &&
                        dghret.Value.Component2D.ExportPartNumber != null &&
                        !Tube_AXPN.ContainsKey(dghret.Value.Component2D.ExportPartNumber.Replace("(CLR)", "")))
                    {
                        XElement ky6kr_ = new XElement("BOMComponents");
                        if (comments)
                        {
                            ky6kr_.Add(new XComment(
                                String.Format("{0} - {1}", dghret.Value.Component2D.ExportPartNumber, dghret.Value.Component2D.ExportDescription
                            )));
                        }
                        dghret.Value.Component2D.ExportPrefix = dghret.Key.Contains('|') ? dghret.Key.Split('|').ToList<String>()[1].Trim() : String.Empty;
                        ky6kr_.Add(dghret.Value.Component2D.AX_Save(mw, this, dt, dghret.Value.Count));
                        lbffded.Add(ky6kr_);
                    }
                }
                // With comments enabled, each block's leading comment is moved onto the structure
                // item just before the block. Only blocks that begin with a comment are added in
                // this mode.
                if (comments)
                {
                    foreach (XElement qert in lbffded)
                    {
                        if (qert.FirstNode is XComment)
                        {
                            String moo2 = (qert.FirstNode as XComment).Value;
                            qert.FirstNode.Remove();
                            structureitem_Top.Add(new XComment(moo2));
                            structureitem_Top.Add(qert);
                        }
                    }
                }
                else
                {
                    foreach (XElement qert in lbffded)
                    {
                        structureitem_Top.Add(qert);
                    }
                }
                if (comments) structureitem_Top.Add(new XComment("Notes"));
                // A single fixed notes attachment, line 1, is tagged with the current project
                // number.
                XElement note_Line1 = new XElement("AttachmentsLines",
                    new XElement("LineNumber", "1"),
                    new XElement("CustomerReference", global::PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNumber),
                    new XElement("AttachmentType", "Notes"),
                    new XElement("AttachmentNotes", "This is a sample lineitem note."),
                    new XElement("AttachmentNoteRestriction", "Internal"),
                    new XElement("AttachmentNotesMemo", "quavivansystems")
                );
                structureitem_Top.Add(note_Line1);
                return structureitem_Top;
            }
            return null;
        }
    }
}
