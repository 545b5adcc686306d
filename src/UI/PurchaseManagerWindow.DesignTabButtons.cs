/*
 * Handles clicks on the purchase window's design tabs: freight calculation, the color report, the
 * raster preview, a lookup of obsolete components by file name, and editing a design tab in the
 * play viewer. Each control carries its context in its Tag, usually a List<object> in a fixed
 * order that handlers unpack by position. After an edit, the play viewer handler repacks that list
 * for the next click. When the viewer reports an update, that handler parses the chosen design tab
 * XML into a new DesignTabInformation and replaces the entry in
 * _MainWindow.PurchasesDesignTabDictionary. It then syncs "-NT" part number suffixes with mound
 * colors, recomputes surcharges and the finish upcharge, and rewrites the price boxes and the
 * purchase summary.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using System.Xml.Linq;
using GraphicsHelper;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.UI.Reports;
using PurchaseManager.Utilities;
using SQLTables;
using StringHelper;

namespace PurchaseManager.UI;

public partial class PurchaseManagerWindow : Window
{
    /// <summary>
    /// Expects the Tag to be a List&lt;object&gt; with the weight at index 0 and, only when the
    /// list has exactly three items, an optional weight TextBox at index 2. Index 1 is not read
    /// here. FreightCalculation receives the weight, the clicked button and the text box, or null
    /// when there is none.
    /// </summary>
    private void CalculateFreightButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button butt && butt.Tag != null && butt.Tag is List<object>)
        {
            var buttonArray = butt.Tag as List<object>;
            try
            {
                double weightValue = Convert.ToDouble(buttonArray[0].ToString());

                TextBox txtWeight = null;
                // A list of two or four items, or a non-TextBox at index 2, leaves txtWeight null.
                if (buttonArray.Count == 3 && buttonArray[2] is TextBox)
                    txtWeight = buttonArray[2] as TextBox;

                FreightCalculation(weightValue, butt, txtWeight);
            }
            catch
            {
            }
        }
    }

    private void ColorReportBtn_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button butt)
        {
            // The Tag is cast with as, so a Tag that is not a DesignTabInformation reaches the
            // report window as null. The dialog is modal.
            var report = new ColorReportWindow(_MainWindow, butt.Tag as DesignTabInformation, false);
            report.ShowDialog();
        }
    }

    private void DesignTabImage_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is Image image)
        {
            // A null Tag or a Tag whose text is empty is passed to the viewer as null; any other
            // Tag is passed as its string form.
            var str = (image.Tag != null && image.Tag.ToString() != string.Empty) ? image.Tag.ToString() : null;
            var rasterViewer = new ComponentRasterViewer(image, str);
            rasterViewer.ShowDialog();
        }
    }

    public bool IsComponentObsoleteFromFilename(string filename)
    {
        // Keeps only components whose Obsolete text, upper-cased, equals "YES". Sorting by Family
        // does not change the result, because the loop returns on the first match.
        var list = (from component in ComponentDataDictionary.Instance
                    where component.Value.Obsolete.ToString().ToUpper() == "YES"
                    orderby component.Value.Family
                    select component.Value).Distinct();
        foreach (var item in list)
        {
            // The FileName comparison is exact and case-sensitive. Example: a component with
            // FileName "A.kcd" and Obsolete "yes" gives true for "A.kcd" and false for "a.kcd".
            if (item.FileName != filename || !(item.Obsolete.ToUpper() == "YES"))
            {
                continue;
            }

            return true;
        }

        return false;
    }

    private void PVButton_Click1(object sender, RoutedEventArgs e)
    {
        if (sender is Button button)
        {
            // The button stays disabled while the modal viewer and the repricing run, and is
            // enabled again after its Tag has been rebuilt below.
            button.IsEnabled=false;
            DesignTabDataCounts designTabCount = null;
            var                 image          = new Image();
            var thumbnailPanel = new StackPanel();

            TextBox   sellingBox  = new TextBox();
            TextBox   baseBox     = new TextBox();
            var                 lockButton     = new Button();
            // The Tag must be a six-item list in this order: counts, grid image, thumbnail swatch
            // panel, selling price box, base or lock price box, lock button. A list of any other
            // length returns at once. The later steps rely on designTabCount and lockButton having
            // come from this list.
            if (button.Tag is List<object>)
            {
                var objs = (List<object>)button.Tag;
                if (objs.Count == 6)
                {
                    designTabCount = objs[0] as DesignTabDataCounts;
                    image          = objs[1] as Image;
                    thumbnailPanel = objs[2] as StackPanel;
                    sellingBox     = objs[3] as TextBox;
                    baseBox        = objs[4] as TextBox;
                    lockButton     = objs[5] as Button;
                }
                else
                    return;
            }

            // The price, the lock price and the three existing surcharge amounts are captured
            // before the viewer runs. The old charges are subtracted later so that the new charges
            // can be added to a base price.
            var      TabInfo          = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key];
            var      PriceString      = TabInfo.CurrentPrice;
            var      price          = Numbers.GetDoubleFromCurrency(PriceString);
            var      component2DDict  = TabInfo.Component2DDictionary;
            var      LockPriceString  = TabInfo.LockPrice;
            double   LockPrice        = Numbers.GetDoubleFromCurrency(LockPriceString);
            var      designTabCounts  = TabInfo.DT_Counts;
            var      fabCharge        = designTabCounts.PowdercoatSurcharge;
            var      finishCharge     = designTabCounts.PowdercoatFinishUpcharge;
            var      playtuffCharge   = designTabCounts.PlayTuffSurcharge;
            // The last argument is true only when no _ReviewPurchase is set.
            var      viewer           = new PlayViewer(_MainWindow, this, designTabCount.KCDFilename, designTabCount.DesignTabName, TabInfo, _ReviewPurchase == null);
            viewer.ShowDialog();
            // Everything from here through CreatePurchaseSummary runs only when the viewer reports
            // an update. Otherwise only the lock button counts and the Tags below are refreshed.
            if (viewer.Update)
            {
                TabInfo.DesignTabXElement =  viewer.KCDxDesignTabList[viewer.SelectedDesignTab];
                var designTab = 0;
                var element = TabInfo.DesignTabXElement;
                // Child element 0 holds the tab information attributes and child element 1 holds
                // the design lock attributes. An element with fewer than two children throws, and
                // nothing here catches it.
                var elementsList = (from  elem in element.Elements() select  elem).ToList();
                var tabInformation = new DesignTabInformation();
                var attributeList = (from attribute in elementsList[0].Attributes() select attribute).ToList();
                var designTabInformationAttributeDictionary = new Dictionary<string, string>();
                foreach (var attrib in attributeList)
                {
                    designTabInformationAttributeDictionary.Add(attrib.Name.ToString(), attrib.Value.ToString());
                }
                // Only DrawnBy gets a default. AgeRange, StructureNumber, SystemType, ProductType,
                // MountingType, UseZoneWidth and UseZoneLength must all be present, or the indexer
                // throws KeyNotFoundException.
                if (!designTabInformationAttributeDictionary.ContainsKey("DrawnBy"))
                {
                    designTabInformationAttributeDictionary.Add("DrawnBy", "---");
                }
                var designLockAttributeList = (from attribute in elementsList[1].Attributes() select attribute).ToList();
                tabInformation.AgeRange        = designTabInformationAttributeDictionary["AgeRange"];
                tabInformation.StructureNumber = designTabInformationAttributeDictionary["StructureNumber"];
                tabInformation.DrawnBy         = designTabInformationAttributeDictionary["DrawnBy"];
                tabInformation.SystemType      = designTabInformationAttributeDictionary["SystemType"];
                tabInformation.ProductType     = designTabInformationAttributeDictionary["ProductType"];
                // This comparison ignores case. Any product type other than a structure gets
                // SystemType "None".
                if (tabInformation.ProductType.ToUpper() != "STRUCTURE")
                    tabInformation.SystemType = "None";
                tabInformation.MountingType    = designTabInformationAttributeDictionary["MountingType"];
                var useZoneWidthString  = designTabInformationAttributeDictionary["UseZoneWidth"];
                var useZoneLengthString = designTabInformationAttributeDictionary["UseZoneLength"];
                // Both dimensions round up to whole feet. Example: "12.3" and "20" become "13' x
                // 20'".
                var useZoneWidth  = Math.Ceiling(Convert.ToDouble(useZoneWidthString));
                var useZoneLength = Math.Ceiling(Convert.ToDouble(useZoneLengthString));
                tabInformation.UseZone = $"{useZoneWidth}' x {useZoneLength}'";
                string finalPriceString = string.Empty;
                
                string lockDateString = string.Empty;
                // An empty first lock attribute means the design is unlocked, so DesignLock and
                // LockState keep their defaults.
                if (designLockAttributeList[0].Value.ToString() != "")
                {
                    // The key for the lock values is itself decrypted with PDU.Instance.Salt plus
                    // a suffix. Each decrypted lock value is split on '~', and only its first
                    // field is used.
                    string key      = Security.Decrypt("DESIGN_LOCK_KEY_PLACEHOLDER", PDU.Instance.Salt + "inc");
                    string valueStr = designLockAttributeList[0].Value;
                    string plainValue = Security.Decrypt(valueStr, key);
                    string[] values = plainValue.Split('~');
                    string money    = values[0];
                    finalPriceString = StringUtilities.ConvertToCurrencyText(Convert.ToDouble(money));

                    string lockDateStr = designLockAttributeList[1].Value;
                    string plainLockDate = Security.Decrypt(lockDateStr, key);
                    string[] lockdateValues = plainLockDate.Split('~');
                    string lockDate = lockdateValues[0];
                    lockDateString = lockDate;

                    var currentTime = GALMELIN_Operations.GetSQLServerTime();
                    DateTime validDateTime = currentTime;
                    bool isValid = false;
                    // Any nonempty decrypted date sets isValid, whether or not Convert.ToDateTime
                    // succeeds. A parse failure leaves validDateTime at the server time.
                    if (lockDateString != string.Empty)

                    {
                        try
                        {
                            validDateTime = Convert.ToDateTime(lockDateString);
                        }
                        catch
                        {
                        }
                        isValid = true;
                    }

                    if (isValid)
                    {
                        // LockState set here drives the base box reset near the end. DesignLock is
                        // later replaced with the value from the stored entry.
                        tabInformation.DesignLock = true;
                        tabInformation.LockState = "Locked";
                    }
                }
                // The structure name is the value of the design tab element's first attribute.
                var structureValue = element.Attributes().First() != null ? element.Attributes().First().Value.ToString() : "";
                tabInformation.StructureName = structureValue;
                var thumbList = element.Elements("ThumbnailImage");
            if (thumbList == null)
                {
                    thumbList = null;
                }
                var nodeList = thumbList;
                // When ThumbnailImage elements exist, only the first ByteArray attribute among
                // their descendants is decoded from Base64 and shown.
                if (nodeList.Count() > 0)
                {
                    var descendants    = from data in nodeList.Descendants("ByteArray").Attributes() select data;
                    tabInformation.ByteArray      = Convert.FromBase64String(descendants.First().Value);
                    tabInformation.StructureImage.Source = GraphicsHelper.Converter.ByteToImage(tabInformation.ByteArray);
                    RenderOptions.SetBitmapScalingMode(tabInformation.StructureImage, BitmapScalingMode.HighQuality);
                }
                designTab++;
                // In each ColorScheme child, the first attribute is the prefix and the last is the
                // color value. For a prefix that repeats, the first occurrence wins.
                var elementsWhere = from colorsetting in element.Elements() where colorsetting.Name == "ColorScheme" select colorsetting;
                foreach (var node in elementsWhere.Elements())
                {
                    var v1 = node.Attributes().First().Value;
                    var v2 = node.Attributes().Last().Value;
                    var ci = new ColorableItem
                    {
                        Prefix     = v1,
                        ColorValue = v2
                    };
                    if (!tabInformation.DesignTabColorScheme.ContainsKey(v1))
                        tabInformation.DesignTabColorScheme.Add(v1, ci);
                }

                // This list is provisional. It is replaced with the viewer's component list after
                // the entry is stored.
                tabInformation.DesignTabComponentList = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].DesignTabComponentList;
                // Counts are read in order from StructureProperties and ColorCounts. A missing
                // element or attribute throws and is only written to the console. The counts after
                // the failing one then keep their defaults.
                try
                {
                    tabInformation.DT_Counts.CollarCount = Convert.ToInt32(element.Element("StructureProperties").Attribute("CollarCount").Value);
                    // CollarCountR35 is optional in the XML. When it is absent or zero, the count
                    // is derived from the tab, and a derived zero leaves it at 0.
                    tabInformation.DT_Counts.CollarCountR35 = element.Element("StructureProperties").Attribute("CollarCountR35") != null ? 
                        Convert.ToInt32(element.Element("StructureProperties").Attribute("CollarCountR35").Value) : 0;
                    if (tabInformation.DT_Counts.CollarCountR35 == 0)
                    {
                        var count = Utilities.Utilities.GetR35CollarsCountForDesignTab(_MainWindow, tabInformation);
                        if (count != 0)
                            tabInformation.DT_Counts.CollarCountR35 = count;
                    }

                    tabInformation.DT_Counts.DTD_HW2_Count       = Convert.ToInt32(element.Element("StructureProperties").Attribute("DTD_HW2_Count").Value);
                    tabInformation.DT_Counts.DTD_HW3_Count       = Convert.ToInt32(element.Element("StructureProperties").Attribute("DTD_HW3_Count").Value);
                    tabInformation.DT_Counts.ETE_HW_Count        = Convert.ToInt32(element.Element("StructureProperties").Attribute("ETE_HW_Count").Value);
                    tabInformation.DT_Counts.EHW                 = Convert.ToInt32(element.Element("StructureProperties").Attribute("EHW").Value);
                    tabInformation.DT_Counts.EHW_Override        = Convert.ToInt32(element.Element("StructureProperties").Attribute("EHW_Override").Value);
                    tabInformation.DT_Counts.Powdercoat_Colors   = Convert.ToInt32(element.Element("ColorCounts").Attribute("Powdercoat_Colors").Value);
                    tabInformation.DT_Counts.PlayTuff_Colors     = Convert.ToInt32(element.Element("ColorCounts").Attribute("PlayTuff_Colors").Value);
                    tabInformation.DT_Counts.SystemType          = element.Element("StructureProperties").Attribute("SystemType").Value;
                    tabInformation.DT_Counts.ProductType         = element.Element("StructureProperties").Attribute("ProductType").Value;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // The remaining fields are carried over from the entry being replaced.
                // CurrentPrice and LockPrice are overwritten again once the new price is known.
                tabInformation.ADA_Counts = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].ADA_Counts;
                tabInformation.BOM = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].BOM;
                tabInformation.CollarCount = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].CollarCount;
                tabInformation.ComponentCount = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].ComponentCount;
                tabInformation.CurrentPrice = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].CurrentPrice;
                tabInformation.LockPrice = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].LockPrice;
                tabInformation.DesignLock = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].DesignLock;
                tabInformation.DTD_HW2 = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].DTD_HW2;
                tabInformation.DTD_HW3 = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].DTD_HW3;
                tabInformation.EHW = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].EHW;
                tabInformation.PostMaterial = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].PostMaterial;
                tabInformation.Component2DDictionary = component2DDict;
                tabInformation.ColorScheme = TabInfo.ColorScheme;
                tabInformation.BaseColorScheme = TabInfo.BaseColorScheme;
                tabInformation.UseZoneLength = TabInfo.UseZoneLength;
                tabInformation.UseZoneWidth = TabInfo.UseZoneWidth;
                // Points are set only when ProductType is exactly "Structure", a case-sensitive
                // check unlike the one above. They come from CurrentPriceValue after CurrentPrice
                // has been copied.
                if (tabInformation.ProductType == "Structure")
                {
                    tabInformation.Points = Convert.ToInt32(Utilities.Utilities.GetPointFromAmount(tabInformation.CurrentPriceValue));
                    tabInformation.DT_Counts.Points = tabInformation.Points;
                }

                tabInformation.DesignTabXElement = viewer.KCDxDesignTabList[viewer.SelectedDesignTab];
                tabInformation.Tag = _MainWindow.PurchasesDesignTabDictionary[designTabCount.key].Tag;
                // The new object replaces the dictionary entry, and TabInfo now refers to it. All
                // later edits to TabInfo therefore land in the stored entry.
                _MainWindow.PurchasesDesignTabDictionary[designTabCount.key] = tabInformation;
                TabInfo = tabInformation;

                // The grid image and ThumbnailByteArray both take the viewer's thumbnail bytes.
                image.Source =  GraphicsHelper.Converter.ByteToImage(viewer.DesignTabThumbnailImage);
                RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                TabInfo.ThumbnailByteArray   = viewer.DesignTabThumbnailImage;
                // The color scheme is cleared and parsed again from the viewer's selected tab,
                // using the same first-prefix-wins rule as above.
                TabInfo.DesignTabColorScheme.Clear();
                TabInfo.DesignTabXElement = viewer.KCDxDesignTabList[viewer.SelectedDesignTab];
                var whereElements = from colorsetting in TabInfo.DesignTabXElement.Elements() where colorsetting.Name == "ColorScheme" select colorsetting;
                foreach (var node in whereElements.Elements())
                {
                    var v1 = node.Attributes().First().Value;
                    var v2 = node.Attributes().Last().Value;
                    var ci = new ColorableItem
                    {
                        Prefix     = v1,
                        ColorValue = v2
                    };
                    if (!TabInfo.DesignTabColorScheme.ContainsKey(v1))
                        TabInfo.DesignTabColorScheme.Add(v1, ci);
                }

                // The viewer's first component list becomes the tab's component list. The part
                // number and pricing steps below work on it.
                TabInfo.DesignTabComponentList = viewer.DesignTabComponentList[0];

                // The swatch panel is rebuilt from the updated color scheme, at size 16.
                thumbnailPanel.Children.Clear();
                thumbnailPanel.Children.Add(GetColorSwatchesForDesignTab(TabInfo, 16));
                // Mound prefixes are the colorable item keys that contain "PC_Mound_".
                var moundList = Utilities.Utilities.FindStringsContainingFragment(ColorManager.Instance.ColorableItemDictionary.Keys.ToList(), "PC_Mound_");
                var noTurfRemoveDict = new Dictionary<Guid, Component3D>();
                var noTurfAddDict    = new Dictionary<Guid, Component3D>();
                var noTurfRemoveList = new List<Guid>();
                var noTurfAddList    = new List<Guid>();
                // viewer.Component3DDictionary is keyed by prefix. Components under mound prefixes
                // are collected once each by ID.
                foreach (var component3D in viewer.Component3DDictionary)
                {
                    if (!moundList.Contains(component3D.Key)) continue;
                    var component3DList =  component3D.Value;
                    foreach (var component in component3DList)
                    {
                        if(!noTurfRemoveDict.ContainsKey(component.ID))
                            noTurfRemoveDict.Add(component.ID,component);
                        
                    }
                }

               
                // For each mesh of a mound component whose prefix is a mound prefix, the prefix's
                // color is looked up in the scheme. "No Turf" appends "-NT" to the part number.
                // Any other value, including "" for a prefix missing from the scheme, drops the
                // last three characters when "-NT" is present. Example: "MND-100" becomes
                // "MND-100-NT" and back again. Each changed ID is recorded for the sync below.
                foreach (KeyValuePair<Guid, Component3D> item in noTurfRemoveDict)
                {
                    Component3D component = item.Value;
                    var meshes = GetMeshListForComponent(component);
                    if (meshes.Count > 0)
                    {
                        foreach (var mesh in meshes)
                        {
                            var prefix = ColorManager.Instance.GetPrefixFromMeshName(mesh);
                            if (prefix != null && moundList.Contains(prefix))
                            {
                                var item1 = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                                var value = "";
                                foreach (var colorKey in TabInfo.DesignTabColorScheme)
                                {
                                    if (colorKey.Value.Prefix == prefix)
                                    {
                                        value = colorKey.Value.ColorValue;
                                        break;
                                    }
                                }
                                if (value == "No Turf")
                                {
                                    if (!component.Component2D.PartNumber.Contains("-NT"))
                                    {
                                        component.Component2D.PartNumber += "-NT";
                                        noTurfAddList.Add(component.Component2D.ID);
                                    }
                                }
                                else if (value != "No Turf")
                                {
                                    if (component.Component2D.PartNumber.Contains("-NT"))
                                    {
                                        component.Component2D.PartNumber = component.Component2D.PartNumber.Substring(0, component.Component2D.PartNumber.Length - 3);
                                        noTurfRemoveList.Add(component.Component2D.ID);
                                    }
                                }
                            }
                        }
                    }
                }
                // The base price is the selling box value minus the old charges. Example:
                // $12,500.00 with a 300 finish upcharge, a 150 powdercoat surcharge and no
                // PlayTuff surcharge gives 12,050. It is stored only when SavedCurrentPriceValue
                // is 0, so the first base found is kept across later edits.
                double oldBasePrice = Numbers.GetDoubleFromCurrency(sellingBox.Text);
                oldBasePrice -= finishCharge;
                oldBasePrice -= fabCharge;
                oldBasePrice -= playtuffCharge;
                if (TabInfo.SavedCurrentPriceValue == 0)
                    TabInfo.SavedCurrentPriceValue = oldBasePrice;
                // The charges are zeroed so that each is set again only when its rule below
                // applies.
                TabInfo.DT_Counts.PowdercoatFinishUpcharge = 0;
                TabInfo.DT_Counts.PowdercoatSurcharge = 0;
                TabInfo.DT_Counts.PlayTuffSurcharge = 0;
                // Any tab swatch listed in UpchargePowdercoatings triggers the finish upcharge.
                var basSwatches = GetColorSwatchesListForDesignTab(TabInfo);
                var upcharge = false;
                foreach (var basSwatch in basSwatches)
                {
                    if (UpchargePowdercoatings.Contains(basSwatch))
                    {
                        upcharge = true;
                        break;
                    }
                }

                // This is a new list, so removing items from it leaves the dictionary alone. The
                // Component2D objects are shared, though, so changes to their part numbers are
                // visible in the dictionary.
                var component2Ds = TabInfo.DesignTabComponentList.Values.ToList();
                if(noTurfRemoveList.Count > 0 || noTurfAddList.Count > 0)
                {
                    // IDs are deduplicated with the first item winning. The suffix changes are
                    // then applied again, with Contains checks so that an item already changed is
                    // not changed twice.
                    var finalDictionary = new Dictionary<Guid, Component2D>();
                    foreach (var component2D in component2Ds)
                    {
                        if (!finalDictionary.ContainsKey(component2D.ID))
                            finalDictionary.Add(component2D.ID, component2D);
                    }

                    foreach (var component2D in component2Ds)
                    {
                        if (noTurfAddList.Contains(component2D.ID))
                        {
                            if (finalDictionary.ContainsKey(component2D.ID))
                            {
                                if (!finalDictionary[component2D.ID].PartNumber.Contains("-NT"))
                                    finalDictionary[component2D.ID].PartNumber += "-NT";
                            }
                        }

                        if (noTurfRemoveList.Contains(component2D.ID))
                        {
                            if (finalDictionary.ContainsKey(component2D.ID))
                            {
                                if (finalDictionary[component2D.ID].PartNumber.Contains("-NT"))
                                    finalDictionary[component2D.ID].PartNumber = finalDictionary[component2D.ID].PartNumber.Substring(0, finalDictionary[component2D.ID].PartNumber.Length - 3);
                            }
                        }
                    }

                    // The final part numbers are written into each Component2D XML element that
                    // has ID and PartNumber children. An ID that is not a valid Guid throws, and
                    // nothing here catches it.
                    var whereFinal = TabInfo.DesignTabXElement.Descendants("Component2D");
                    if (whereFinal != null && whereFinal.Count() > 0)
                    {
                        foreach (var elem in whereFinal)
                        {
                            var idLtm            = elem.Element("ID");
                            var partNumberLtm            = elem.Element("PartNumber");
                            if (idLtm != null && partNumberLtm != null)
                            {
                                Guid gID             = Guid.Parse(idLtm.Value);
                                if (finalDictionary.ContainsKey(gID))
                                {
                                    if (partNumberLtm.Value != finalDictionary[gID].PartNumber)
                                    {
                                        partNumberLtm.Value = finalDictionary[gID].PartNumber;
                                    }
                                }
                            }
                        }
                    }
                    // The BOM on the counts object from the Tag gets the same part numbers.
                    for (int i = 0; i <= designTabCount.BOM.Count - 1; i++)
                    {
                        var c2D = designTabCount.BOM[i];
                        if (finalDictionary.ContainsKey(c2D.ID))
                        {
                            if (c2D.PartNumber != finalDictionary[c2D.ID].PartNumber)
                            {
                                c2D.PartNumber = finalDictionary[c2D.ID].PartNumber;
                            }
                        }
                    }
                }

                // Part numbers containing "SC_" or "UC_" anywhere are surcharge or upcharge lines.
                // They are left out so that they do not count as colors.
                var bomMinusUpcharges = new List<Component2D>();
                foreach (var component2D in component2Ds)
                {
                    if (component2D.PartNumber.Contains("SC_") || component2D.PartNumber.Contains("UC_"))
                        bomMinusUpcharges.Add(component2D);
                }
                foreach (var component2D in bomMinusUpcharges)
                {
                    component2Ds.Remove(component2D);
                }

                TabInfo = UpdateColorCountsByComponent(TabInfo, component2Ds);
                // The powdercoat surcharge applies only above 4 colors, and the PlayTuff surcharge
                // only above 2. Example: 5 powdercoat colors add the SC_Powdercoat table price,
                // while 4 leave it at 0.
                if (TabInfo.DT_Counts.Powdercoat_Colors <= 4) { }
                else if (TabInfo.DT_Counts.Powdercoat_Colors > 4)
                    TabInfo.DT_Counts.PowdercoatSurcharge = GetPriceTableValueForPartNumber("SC_Powdercoat");
                if (TabInfo.DT_Counts.PlayTuff_Colors <= 2) { }
                else if (TabInfo.DT_Counts.PlayTuff_Colors > 2)
                    TabInfo.DT_Counts.PlayTuffSurcharge = GetPriceTableValueForPartNumber("SC_PlayTuff");
                // If no swatch triggered the upcharge, any component color override listed in
                // UpchargePowdercoatings can still trigger it.
                foreach (var component2D in component2Ds)
                {
                    if (!upcharge)
                    {
                        if (component2D.ColorOverrides.Count > 0)
                        {
                            foreach (var colorOverride in component2D.ColorOverrides)
                                if (UpchargePowdercoatings.Contains(colorOverride.Value))
                                {
                                    upcharge = true;
                                    break;
                                }
                        }
                    }
                }

                // The finish upcharge is tiered by SavedCurrentPriceValue. Above 0 and up to 5000
                // it uses UC_Metaluxe5k. Above 5000 and below 10000 it uses UC_Metaluxe10k once.
                // From 10000 up it uses UC_Metaluxe10k times the value divided by 10000, rounded
                // up. Examples: 23,000 gives 3 times the 10k price, and exactly 10,000 gives 1
                // times. A zero or negative base stays at 0.
                if (upcharge)
                {
                    if (TabInfo.SavedCurrentPriceValue > 0 && TabInfo.SavedCurrentPriceValue <= 5000)
                    {
                        double metaLuxe = Utilities.Utilities.GetPriceForPart(_MainWindow, "UC_Metaluxe5k");
                        TabInfo.DT_Counts.PowdercoatFinishUpcharge = metaLuxe;
                    }
                    else if (TabInfo.SavedCurrentPriceValue > 5000 && TabInfo.SavedCurrentPriceValue < 10000)
                    {
                        var metaLuxe = Utilities.Utilities.GetPriceForPart(_MainWindow, "UC_Metaluxe10k");
                        TabInfo.DT_Counts.PowdercoatFinishUpcharge = metaLuxe;
                    }
                    else if (TabInfo.SavedCurrentPriceValue >= 10000)
                    {
                        var metaLuxe     = Utilities.Utilities.GetPriceForPart(_MainWindow, "UC_Metaluxe10k");
                        var metaLuxeFull = Math.Ceiling(TabInfo.SavedCurrentPriceValue / 10000) * metaLuxe;
                        TabInfo.DT_Counts.PowdercoatFinishUpcharge = metaLuxeFull;
                    }
                }
                else
                {
                    TabInfo.DT_Counts.PowdercoatFinishUpcharge = 0;
                }

                var finish = TabInfo.DT_Counts.PowdercoatFinishUpcharge;
                var sc = TabInfo.DT_Counts.PowdercoatSurcharge;
                var pt = TabInfo.DT_Counts.PlayTuffSurcharge;
                // Example: a captured price of 12,500 with old charges of 300, 150 and 0 and new
                // charges of 600, 200 and 0 gives 12,850. Note that the price comes from the
                // stored CurrentPrice captured before the viewer ran, not from the selling box.
                double new_price = price - finishCharge - fabCharge - playtuffCharge + finish + sc + pt;
                string new_priceString = Numbers.ConvertToCurrencyText(new_price);
                sellingBox.Text = new_priceString;
                TabInfo.CurrentPrice = new_priceString;
                // A lock price carried over from the old entry follows the new price. The check
                // below then zeroes it again unless the tab is locked.
                if (TabInfo.LockPrice != null)
                {
                    double newLock = new_price;
                    var    newLockString = Numbers.ConvertToCurrencyText(newLock);
                    TabInfo.LockPrice = newLockString;
                    baseBox.Text = newLockString;
                }

                // A null or "Unlocked" state resets the lock price to "0" and shows "$0.00", so
                // only locked tabs keep a lock price.
                if (TabInfo.LockState == null || TabInfo.LockState == "Unlocked")
                {
                    TabInfo.LockPrice = "0";
                    baseBox.Text      = "$0.00";
                }

                // The purchase summary is rebuilt from the updated dictionary entry.
                CreatePurchaseSummary(true);
            }

            // This step runs whether or not the viewer reported an update. It requires the lock
            // button's Tag to be a DesignTabDataCounts, and copies the shown price, the charges
            // and the color counts into it.
            var dtc = lockButton.Tag as DesignTabDataCounts;
            dtc.CurrentRetailPrice = sellingBox.Text;
            dtc.PowdercoatFinishUpcharge = TabInfo.DT_Counts.PowdercoatFinishUpcharge;
            dtc.PowdercoatSurcharge = TabInfo.DT_Counts.PowdercoatSurcharge;
            dtc.PlayTuffSurcharge = TabInfo.DT_Counts.PlayTuffSurcharge;
            dtc.Powdercoat_Colors = TabInfo.DT_Counts.Powdercoat_Colors;
            dtc.PlayTuff_Colors = TabInfo.DT_Counts.PlayTuff_Colors;

            lockButton.Tag = dtc;
            // The Tag is rebuilt in the same six-item order the handler unpacks, with the lock
            // button's counts at index 0, so the next click finds everything in place.
            var dtcList = new List<object>
            {
                dtc,
                image,
                thumbnailPanel,
                sellingBox,
                baseBox,
                lockButton
            };
            button.Tag = dtcList;
            button.IsEnabled=true;
            // The handler walks a fixed layout: a StackPanel parent inside a StackPanel with six
            // children, whose fourth child is a StackPanel of two items led by a Button. That
            // button gets TabInfo, the DesignTabInformation that ColorReportBtn_Click reads from a
            // Tag. Any other layout leaves it unchanged, and exceptions are swallowed.
            try
            {
                if (button.Parent is StackPanel butsp)
                {
                    if (butsp.Parent is StackPanel spParent)
                    {
                        if (spParent.Children.Count == 6 && spParent.Children[3] is StackPanel barspChild)
                        {
                            if (barspChild.Children.Count == 2 && barspChild.Children[0] is Button butto)
                            {
                                butto.Tag = TabInfo;
                            }
                        }
                    }
                }
            }
            catch {}
        }
    }
}
