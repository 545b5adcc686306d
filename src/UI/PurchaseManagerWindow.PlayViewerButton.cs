/*
 * Handles a click on a design tab's viewer button. It opens a modal PlayViewer for that tab, and
 * when the viewer reports a change it rebuilds the tab's DesignTabInformation from the chosen
 * design XML and recalculates the tab's price. The button's Tag carries a counts object and five
 * related controls. The handler reads them, updates the thumbnail, the colour swatches, the price
 * box and the lock-price box, then writes a fresh six-item Tag back so the next click finds the
 * same layout. State is shared through _MainWindow.PurchasesDesignTabDictionary, keyed by the
 * counts object's key, and after an update the rebuilt entry replaces the stored one.
 */
using Microsoft.CSharp;
using Newtonsoft.Json;
using PlayDesignerData.COLOR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Math = System.Math;
using PanelColor = System.Drawing.Color;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System.IO.Pipes;
using System.Security.Principal;
using System.Windows.Threading;
using System.Net.Mail;
using System.Windows.Input;
using String = System.String;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Every early return below turns the button back on first, and the outer catch does the
        /// same, so a failed click never leaves the button disabled.
        /// </summary>
        private void PVButton_Click(object sender, RoutedEventArgs e)
        {
            // The type check and the null check after the as-cast guard the same case, and either
            // one returns before the button is touched.
            if (!(sender is Button)) return;

            Button clickedButton = sender as Button;
            if (clickedButton == null) return;

            try
            {
                // Disabling the button before the modal viewer opens stops a second click from
                // starting another viewer for the same tab while this one runs.
                clickedButton.IsEnabled = false;

                if (_MainWindow == null)
                {
                    MessageBox.Show("Main window reference is not initialized.");
                    clickedButton.IsEnabled = true;
                    return;
                }

                // These defaults are replaced by the Tag contents below, and an invalid Tag
                // returns before any of them is used.
                DesignTabDataCounts dtd = null;
                Image designTabImage = new Image();
                StackPanel designTabColorsStackPanel = new StackPanel();
                TextBox priceTextBox = new TextBox();
                TextBox lockPriceTextBox = new TextBox();
                Button updateColorsButton = new Button();

                // The Tag must be a List<object> of exactly six items in this order: the counts
                // object, the thumbnail Image, the colour StackPanel, the price TextBox, the
                // lock-price TextBox and the update-colours Button. Any other Tag type or list
                // length ends the click with a message.
                if (clickedButton.Tag is List<object> tagList && tagList != null && tagList.Count == 6)
                {
                    dtd = tagList[0] as DesignTabDataCounts;
                    designTabImage = tagList[1] as Image;
                    designTabColorsStackPanel = tagList[2] as StackPanel;
                    priceTextBox = tagList[3] as TextBox;
                    lockPriceTextBox = tagList[4] as TextBox;
                    updateColorsButton = tagList[5] as Button;

                    // A wrong type at any position makes its as-cast yield null, so this check
                    // also catches items stored out of order.
                    if (dtd == null || designTabImage == null || designTabColorsStackPanel == null || priceTextBox == null || lockPriceTextBox == null || updateColorsButton == null)
                    {
                        MessageBox.Show("One or more tag elements are null.");
                        clickedButton.IsEnabled = true;
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("Invalid button tag data.");
                    clickedButton.IsEnabled = true;
                    return;
                }

                // dtd.key ties this button to its entry in the shared dictionary, and without a
                // match there is nothing to edit.
                if (!_MainWindow.PurchasesDesignTabDictionary.ContainsKey(dtd.key))
                {
                    MessageBox.Show("Design tab information not found.");
                    clickedButton.IsEnabled = true;
                    return;
                }

                // An entry that exists under the key but is null also ends the click before the
                // viewer opens.
                DesignTabInformation purchasesdesigntabinformation = _MainWindow.PurchasesDesignTabDictionary[dtd.key];
                if (purchasesdesigntabinformation == null)
                {
                    MessageBox.Show("Design tab information is null.");
                    clickedButton.IsEnabled = true;
                    return;
                }

                // A null stored price becomes an empty string before parsing, so the currency
                // parser always receives a string.
                string currentPriceString = purchasesdesigntabinformation.CurrentPrice != null ? purchasesdesigntabinformation.CurrentPrice : string.Empty;
                // This is the stored price as it was before the viewer opened. The new total is
                // built from it once the old charges are taken off.
                double currentPriceDouble = StringHelper.Numbers.GetDoubleFromCurrency(currentPriceString);

                // Ensure Component2DDictionary is not null
                Dictionary<Guid, Component2D> component2DDictionary = purchasesdesigntabinformation.Component2DDictionary != null ? purchasesdesigntabinformation.Component2DDictionary : new Dictionary<Guid, Component2D>();

                // Ensure the lock price string is not null
                string lockPriceCurrentString = purchasesdesigntabinformation.LockPrice != null ? purchasesdesigntabinformation.LockPrice : string.Empty;
                double lockPriceDouble = StringHelper.Numbers.GetDoubleFromCurrency(lockPriceCurrentString);

                // These are the three charges as they stood before the edit, with a missing
                // DT_Counts counting as zero. They are subtracted from the stored price when the
                // new total is computed.
                double powdercoatSurcharge = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PowdercoatSurcharge : 0;
                double powdercoatFinishUpcharge = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PowdercoatFinishUpcharge : 0;
                double playTuffSurcharge = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PlayTuffSurcharge : 0;

                // The final argument is true only when _ReviewPurchase is null. ShowDialog blocks
                // until the viewer closes, so everything after this line reads the viewer's final
                // state.
                PlayViewer playViewer = new PlayViewer(_MainWindow, this, dtd.KCDFilename, dtd.DesignTabName, purchasesdesigntabinformation, _ReviewPurchase == null);
                playViewer.ShowDialog();

                // When the viewer reports no update, the rebuild is skipped. Only the counts Tag,
                // the button Tag and the colour-report Tag below are refreshed, using the
                // unchanged entry.
                if (playViewer.Update)
                {
                    // SelectedDesignTab indexes KCDxDesignTabList. A negative or past-the-end
                    // index returns with a message before anything in the dictionary has changed.
                    if (playViewer.KCDxDesignTabList != null && playViewer.SelectedDesignTab >= 0 && playViewer.SelectedDesignTab < playViewer.KCDxDesignTabList.Count)
                    {
                        purchasesdesigntabinformation.DesignTabXElement = playViewer.KCDxDesignTabList[playViewer.SelectedDesignTab];
                    }
                    else
                    {
                        MessageBox.Show("Invalid design tab selection.");
                        clickedButton.IsEnabled = true;
                        return;
                    }

                    int designcounter = 0;

                    // Ensure DesignTabXElement is not null
                    if (purchasesdesigntabinformation.DesignTabXElement == null)
                    {
                        MessageBox.Show("Design tab XElement is null.");
                        clickedButton.IsEnabled = true;
                        return;
                    }

                    // The design tab's child elements are read by position. The first carries
                    // descriptive attributes such as AgeRange and DrawnBy, and the second carries
                    // the encrypted lock price and lock date as its first two attributes.
                    IEnumerable<XElement> designtabelements = purchasesdesigntabinformation.DesignTabXElement.Elements().Select(elem => elem);

                    DesignTabInformation UpdateddesigntabInformation = new DesignTabInformation();

                    // The elements are materialised once so both can be read by index, and a tab
                    // with no child elements returns with a message.
                    var designtabelementslist = designtabelements.ToList();
                    if (!designtabelementslist.Any())
                    {
                        MessageBox.Show("No design tab elements found.");
                        clickedButton.IsEnabled = true;
                        return;
                    }

                    var firstElementAttributes = designtabelementslist[0] != null ? designtabelementslist[0].Attributes().ToList() : new List<XAttribute>();

                    // Attribute names are unique within one XML element, so Add never meets a
                    // duplicate key here.
                    Dictionary<string, string> designtabelementattributesdictionary = new Dictionary<string, string>();
                    foreach (var attr in firstElementAttributes)
                    {
                        if (attr != null)
                        {
                            designtabelementattributesdictionary.Add(attr.Name.ToString(), attr.Value);
                        }
                    }

                    // A design without a DrawnBy attribute shows "---" instead of an empty string.
                    if (!designtabelementattributesdictionary.ContainsKey("DrawnBy"))
                    {
                        designtabelementattributesdictionary.Add("DrawnBy", "---");
                    }

                    var secondElementAttributes = designtabelementslist.Count > 1 && designtabelementslist[1] != null ? designtabelementslist[1].Attributes().ToList() : new List<XAttribute>();

                    // Each missing attribute becomes an empty string, so later calls such as
                    // ToUpper on ProductType never see null.
                    UpdateddesigntabInformation.AgeRange = designtabelementattributesdictionary.ContainsKey("AgeRange") ? designtabelementattributesdictionary["AgeRange"] : string.Empty;
                    UpdateddesigntabInformation.StructureNumber = designtabelementattributesdictionary.ContainsKey("StructureNumber") ? designtabelementattributesdictionary["StructureNumber"] : string.Empty;
                    UpdateddesigntabInformation.DrawnBy = designtabelementattributesdictionary.ContainsKey("DrawnBy") ? designtabelementattributesdictionary["DrawnBy"] : string.Empty;
                    UpdateddesigntabInformation.SystemType = designtabelementattributesdictionary.ContainsKey("SystemType") ? designtabelementattributesdictionary["SystemType"] : string.Empty;
                    UpdateddesigntabInformation.ProductType = designtabelementattributesdictionary.ContainsKey("ProductType") ? designtabelementattributesdictionary["ProductType"] : string.Empty;
                    // The comparison ignores case. Any product type that is not some casing of
                    // "STRUCTURE", an empty one included, forces SystemType to "None".
                    if (UpdateddesigntabInformation.ProductType.ToUpper() != "STRUCTURE") UpdateddesigntabInformation.SystemType = "None";
                    UpdateddesigntabInformation.MountingType = designtabelementattributesdictionary.ContainsKey("MountingType") ? designtabelementattributesdictionary["MountingType"] : string.Empty;

                    // Both dimensions must be present and parse as numbers, otherwise UseZone is
                    // left unset. Each dimension is rounded up to whole feet, so width "12.3" and
                    // length "20" give "13' x 20'".
                    if (designtabelementattributesdictionary.ContainsKey("UseZoneWidth") && designtabelementattributesdictionary.ContainsKey("UseZoneLength"))
                    {
                        string UseZoneWidthString = designtabelementattributesdictionary["UseZoneWidth"];
                        string UseZoneLengthString = designtabelementattributesdictionary["UseZoneLength"];
                        if (double.TryParse(UseZoneWidthString, out double useZoneWidthDouble) && double.TryParse(UseZoneLengthString, out double useZoneLengthDouble))
                        {
                            UpdateddesigntabInformation.UseZone = string.Format("{0}' x {1}'", Math.Ceiling(useZoneWidthDouble), Math.Ceiling(useZoneLengthDouble));
                        }
                    }

                    // Handle empty values in LockPrice and LockDate
                    string quotePrice = string.Empty;
                    string quoteDate = string.Empty;

                    // The lock block runs only when the second element has a non-empty first
                    // attribute. Otherwise the rebuilt entry takes no lock from the XML.
                    if (secondElementAttributes.Count > 0 && secondElementAttributes[0] != null && secondElementAttributes[0].Value != string.Empty)
                    {
                        try
                        {
                            // The key for the price and the date is itself obtained by decrypting
                            // a constant string. The key for that step is PDU.Instance.Salt
                            // followed by "inc", or an empty string when PDU.Instance is null.
                            string decryptionKey = PurchaseManager.Utilities.Security.Decrypt("ENCRYPTED_KEY_PLACEHOLDER", PDU.Instance != null ? PDU.Instance.Salt + "inc" : string.Empty) as string;
                            string encryptedPrice = secondElementAttributes[0].Value as string;
                            string decryptedPrice = PurchaseManager.Utilities.Security.Decrypt(encryptedPrice, decryptionKey) as string;
                            // The decrypted text is split on '~' and only its first part is used
                            // as the price. A null result gives an empty array and so an empty
                            // price.
                            string[] pricelist = decryptedPrice != null ? decryptedPrice.Split('~') : new string[0];

                            string price = pricelist.Length > 0 ? pricelist[0] : string.Empty;
                            quotePrice = PurchaseManager.Utilities.StringUtilities.ConvertToCurrencyText(Convert.ToDouble(price));

                            // The quote date is the second element's second attribute. It is
                            // decrypted with the same key and split on '~' in the same way as the
                            // price.
                            string localQuoteDate = secondElementAttributes.Count > 1 && secondElementAttributes[1] != null ? secondElementAttributes[1].Value : string.Empty;

                            string decryptedQuoteDate = PurchaseManager.Utilities.Security.Decrypt(localQuoteDate, decryptionKey) as string;
                            string[] dateList = decryptedQuoteDate != null ? decryptedQuoteDate.Split('~') : new string[0];

                            string dateString = dateList.Length > 0 ? dateList[0] : string.Empty;
                            quoteDate = dateString;

                            // Server time serves as the value of quoteDateTime when the date text
                            // cannot be converted.
                            DateTime currenttime = PurchaseManager.Utilities.GALMELIN_Operations.GetSQLServerTime();
                            DateTime quoteDateTime = currenttime;

                            bool lockQuote = false;
                            // Any non-empty date text locks the quote, even text that fails to
                            // convert, because the conversion error is swallowed and lockQuote is
                            // set either way.
                            if (!(quoteDate == string.Empty))
                            {
                                try
                                {
                                    quoteDateTime = Convert.ToDateTime(quoteDate);
                                }
                                catch
                                {
                                }
                                lockQuote = true;
                            }

                            if (lockQuote)
                            {
                                // LockState set here is what the lock-price reset near the end of
                                // the update checks. DesignLock is assigned again further down
                                // from the stored entry.
                                UpdateddesigntabInformation.DesignLock = true;
                                UpdateddesigntabInformation.LockState = "Locked";
                            }
                        }
                        catch (Exception dateQuoteException)
                        {
                            // Any decryption or parse failure is only logged, and the rebuild
                            // carries on without a lock.
                            Console.WriteLine("Lock price/date error: {0}", dateQuoteException.Message);
                        }
                    }

                    // The structure name is the value of the design tab element's first attribute,
                    // or empty when the element has no attributes.
                    string structureName = purchasesdesigntabinformation.DesignTabXElement.Attributes().FirstOrDefault() != null ? purchasesdesigntabinformation.DesignTabXElement.Attributes().FirstOrDefault().Value : string.Empty;
                    UpdateddesigntabInformation.StructureName = structureName;

                    IEnumerable<XElement> thumbnailimageElement = purchasesdesigntabinformation.DesignTabXElement.Elements("ThumbnailImage");
                    if (thumbnailimageElement != null && thumbnailimageElement.Count() > 0)
                    {
                        // The thumbnail's pixel data is the first attribute found on any ByteArray
                        // descendant of ThumbnailImage. It is stored as base64 and decoded into
                        // both the byte array and the entry's StructureImage.
                        IEnumerable<XAttribute> elements = from data in thumbnailimageElement.Descendants("ByteArray").Attributes() select data;
                        XAttribute pixeldata = elements.FirstOrDefault();
                        if (pixeldata != null)
                        {
                            UpdateddesigntabInformation.ByteArray = Convert.FromBase64String(pixeldata.Value);
                            UpdateddesigntabInformation.StructureImage.Source = GraphicsHelper.Converter.ByteToImage(UpdateddesigntabInformation.ByteArray);
                            RenderOptions.SetBitmapScalingMode(UpdateddesigntabInformation.StructureImage, System.Windows.Media.BitmapScalingMode.HighQuality);
                        }
                    }
                    designcounter++;

                    // Each child of a ColorScheme element gives one colour entry: its first
                    // attribute is the prefix and dictionary key, and its last attribute is the
                    // colour value. With a single attribute, both come from that attribute, and a
                    // repeated prefix keeps its first value.
                    IEnumerable<XElement> stuctureProperties = from colorsetting in purchasesdesigntabinformation.DesignTabXElement.Elements() where colorsetting.Name == "ColorScheme" select colorsetting;
                    if (stuctureProperties != null)
                    {
                        foreach (XElement propertyelement in stuctureProperties.Elements())
                        {
                            if (propertyelement != null)
                            {
                                XAttribute designTabComponentPropertyElement = propertyelement.Attributes().FirstOrDefault();
                                XAttribute designTabComponentPropertyValueElement = propertyelement.Attributes().LastOrDefault();
                                if (designTabComponentPropertyElement != null && designTabComponentPropertyValueElement != null)
                                {
                                    ColorableItem colorableitem = new ColorableItem
                                    {
                                        Prefix = designTabComponentPropertyElement.Value,
                                        ColorValue = designTabComponentPropertyValueElement.Value
                                    };
                                    if (!UpdateddesigntabInformation.DesignTabColorScheme.ContainsKey(designTabComponentPropertyElement.Value)) UpdateddesigntabInformation.DesignTabColorScheme.Add(designTabComponentPropertyElement.Value, colorableitem);
                                }
                            }
                        }
                    }

                    // The component list is taken from the stored entry for now. It is replaced by
                    // the viewer's list after the swap below.
                    UpdateddesigntabInformation.DesignTabComponentList = _MainWindow.PurchasesDesignTabDictionary[dtd.key].DesignTabComponentList;

                    try
                    {
                        // The counts are parsed in order, and int.Parse throws on text that is not
                        // an integer. One bad attribute therefore leaves that count and every
                        // later count unset, and the error is only logged. Missing attributes
                        // count as 0.
                        XElement structureproperties = purchasesdesigntabinformation.DesignTabXElement.Element("StructureProperties");
                        if (structureproperties != null)
                        {
                            UpdateddesigntabInformation.DT_Counts.CollarCount = int.Parse(structureproperties.Attribute("CollarCount") != null ? structureproperties.Attribute("CollarCount").Value : "0");
                            UpdateddesigntabInformation.DT_Counts.CollarCountR35 = structureproperties.Attribute("CollarCountR35") != null ? Convert.ToInt32(structureproperties.Attribute("CollarCountR35").Value) : 0;

                            // When the XML's R35 collar count is zero or absent, the count is
                            // computed from the rebuilt entry and kept only if it is non-zero.
                            if (UpdateddesigntabInformation.DT_Counts.CollarCountR35 == 0)
                            {
                                int acorncollarcount = Utilities.Utilities.GetR35CollarsCountForDesignTab(_MainWindow, UpdateddesigntabInformation);
                                if (acorncollarcount != 0) UpdateddesigntabInformation.DT_Counts.CollarCountR35 = acorncollarcount;
                            }
                            UpdateddesigntabInformation.DT_Counts.DTD_HW2_Count = int.Parse(structureproperties.Attribute("DTD_HW2_Count") != null ? structureproperties.Attribute("DTD_HW2_Count").Value : "0");
                            UpdateddesigntabInformation.DT_Counts.DTD_HW3_Count = int.Parse(structureproperties.Attribute("DTD_HW3_Count") != null ? structureproperties.Attribute("DTD_HW3_Count").Value : "0");
                            UpdateddesigntabInformation.DT_Counts.ETE_HW_Count = int.Parse(structureproperties.Attribute("ETE_HW_Count") != null ? structureproperties.Attribute("ETE_HW_Count").Value : "0");
                            UpdateddesigntabInformation.DT_Counts.EHW = int.Parse(structureproperties.Attribute("EHW") != null ? structureproperties.Attribute("EHW").Value : "0");
                            UpdateddesigntabInformation.DT_Counts.EHW_Override = int.Parse(structureproperties.Attribute("EHW_Override") != null ? structureproperties.Attribute("EHW_Override").Value : "0");
                            // The colour counts come from a separate ColorCounts element, not from
                            // StructureProperties. A missing element or attribute counts as 0.
                            UpdateddesigntabInformation.DT_Counts.Powdercoat_Colors = int.Parse(purchasesdesigntabinformation.DesignTabXElement.Element("ColorCounts") != null && purchasesdesigntabinformation.DesignTabXElement.Element("ColorCounts").Attribute("Powdercoat_Colors") != null ? purchasesdesigntabinformation.DesignTabXElement.Element("ColorCounts").Attribute("Powdercoat_Colors").Value : "0");
                            UpdateddesigntabInformation.DT_Counts.PlayTuff_Colors = int.Parse(purchasesdesigntabinformation.DesignTabXElement.Element("ColorCounts") != null && purchasesdesigntabinformation.DesignTabXElement.Element("ColorCounts").Attribute("PlayTuff_Colors") != null ? purchasesdesigntabinformation.DesignTabXElement.Element("ColorCounts").Attribute("PlayTuff_Colors").Value : "0");
                            UpdateddesigntabInformation.DT_Counts.SystemType = structureproperties.Attribute("SystemType") != null ? structureproperties.Attribute("SystemType").Value : string.Empty;
                            UpdateddesigntabInformation.DT_Counts.ProductType = structureproperties.Attribute("ProductType") != null ? structureproperties.Attribute("ProductType").Value : string.Empty;
                        }
                    }
                    catch (Exception xmltoInternalError)
                    {
                        Console.WriteLine("Structure properties error: {0}", xmltoInternalError.Message);
                    }

                    // The stored entry under dtd.key is still the object fetched before the viewer
                    // opened. These lines carry its BOM, counts, prices, lock flag and post
                    // material over unchanged.
                    UpdateddesigntabInformation.ADA_Counts = _MainWindow.PurchasesDesignTabDictionary[dtd.key].ADA_Counts;
                    UpdateddesigntabInformation.BOM = _MainWindow.PurchasesDesignTabDictionary[dtd.key].BOM;
                    UpdateddesigntabInformation.CollarCount = _MainWindow.PurchasesDesignTabDictionary[dtd.key].CollarCount;
                    UpdateddesigntabInformation.ComponentCount = _MainWindow.PurchasesDesignTabDictionary[dtd.key].ComponentCount;
                    UpdateddesigntabInformation.CurrentPrice = _MainWindow.PurchasesDesignTabDictionary[dtd.key].CurrentPrice;
                    UpdateddesigntabInformation.LockPrice = _MainWindow.PurchasesDesignTabDictionary[dtd.key].LockPrice;
                    UpdateddesigntabInformation.DesignLock = _MainWindow.PurchasesDesignTabDictionary[dtd.key].DesignLock;
                    UpdateddesigntabInformation.DTD_HW2 = _MainWindow.PurchasesDesignTabDictionary[dtd.key].DTD_HW2;
                    UpdateddesigntabInformation.DTD_HW3 = _MainWindow.PurchasesDesignTabDictionary[dtd.key].DTD_HW3;
                    UpdateddesigntabInformation.EHW = _MainWindow.PurchasesDesignTabDictionary[dtd.key].EHW;
                    UpdateddesigntabInformation.PostMaterial = _MainWindow.PurchasesDesignTabDictionary[dtd.key].PostMaterial;
                    UpdateddesigntabInformation.Component2DDictionary = component2DDictionary;
                    UpdateddesigntabInformation.ColorScheme = purchasesdesigntabinformation.ColorScheme;
                    UpdateddesigntabInformation.BaseColorScheme = purchasesdesigntabinformation.BaseColorScheme;
                    UpdateddesigntabInformation.UseZoneLength = purchasesdesigntabinformation.UseZoneLength;
                    UpdateddesigntabInformation.UseZoneWidth = purchasesdesigntabinformation.UseZoneWidth;
                    // Points are derived from CurrentPriceValue only when the product type is
                    // exactly "Structure", and the result is mirrored into DT_Counts.
                    if (UpdateddesigntabInformation.ProductType == "Structure")
                    {
                        UpdateddesigntabInformation.Points = Convert.ToInt32(PurchaseManager.Utilities.Utilities.GetPointFromAmount(UpdateddesigntabInformation.CurrentPriceValue));
                        UpdateddesigntabInformation.DT_Counts.Points = UpdateddesigntabInformation.Points;
                    }

                    // The rebuilt entry replaces the stored one and keeps the old Tag. From here
                    // on, purchasesdesigntabinformation refers to the new entry, so every later
                    // edit lands in the dictionary too.
                    UpdateddesigntabInformation.DesignTabXElement = playViewer.KCDxDesignTabList[playViewer.SelectedDesignTab];
                    UpdateddesigntabInformation.Tag = _MainWindow.PurchasesDesignTabDictionary[dtd.key].Tag;
                    _MainWindow.PurchasesDesignTabDictionary[dtd.key] = UpdateddesigntabInformation;
                    purchasesdesigntabinformation = UpdateddesigntabInformation;

                    // The on-screen image and the stored thumbnail bytes are replaced only when
                    // the viewer produced a new thumbnail. Otherwise the old image stays.
                    if (playViewer.DesignTabThumbnailImage != null)
                    {
                        designTabImage.Source = GraphicsHelper.Converter.ByteToImage(playViewer.DesignTabThumbnailImage);
                        RenderOptions.SetBitmapScalingMode(designTabImage, System.Windows.Media.BitmapScalingMode.HighQuality);
                        purchasesdesigntabinformation.ThumbnailByteArray = playViewer.DesignTabThumbnailImage;
                    }

                    // The colour scheme is cleared and rebuilt from the selected design XML by the
                    // same rules as above: the first attribute is the prefix, the last is the
                    // value, and the first duplicate wins.
                    purchasesdesigntabinformation.DesignTabColorScheme.Clear();
                    purchasesdesigntabinformation.DesignTabXElement = playViewer.KCDxDesignTabList[playViewer.SelectedDesignTab];
                    IEnumerable<XElement> colorSchemeElements = from colorsetting in purchasesdesigntabinformation.DesignTabXElement.Elements() where colorsetting.Name == "ColorScheme" select colorsetting;
                    if (colorSchemeElements != null)
                    {
                        foreach (XElement propertyElement in colorSchemeElements.Elements())
                        {
                            if (propertyElement != null)
                            {
                                XAttribute designTabComponentPropertyElement = propertyElement.Attributes().FirstOrDefault();
                                XAttribute designTabComponentPropertyValueElement = propertyElement.Attributes().LastOrDefault();
                                if (designTabComponentPropertyElement != null && designTabComponentPropertyValueElement != null)
                                {
                                    ColorableItem colorableitem = new ColorableItem
                                    {
                                        Prefix = designTabComponentPropertyElement.Value,
                                        ColorValue = designTabComponentPropertyValueElement.Value
                                    };
                                    if (!purchasesdesigntabinformation.DesignTabColorScheme.ContainsKey(designTabComponentPropertyElement.Value)) purchasesdesigntabinformation.DesignTabColorScheme.Add(designTabComponentPropertyElement.Value, colorableitem);
                                }
                            }
                        }
                    }

                    // The component list becomes the first dictionary in the viewer's list, or an
                    // empty one, so later steps never iterate a null collection.
                    purchasesdesigntabinformation.DesignTabComponentList = playViewer.DesignTabComponentList != null && playViewer.DesignTabComponentList.FirstOrDefault() != null ? playViewer.DesignTabComponentList.FirstOrDefault() : new Dictionary<string, Component2D>();

                    // The swatch panel is emptied before the new swatches are added, so the old
                    // design's colours do not remain beside them.
                    designTabColorsStackPanel.Children.Clear();
                    designTabColorsStackPanel.Children.Add(GetColorSwatchesForDesignTab(purchasesdesigntabinformation, 16));

                    // Build the list of playground prefixes from the ColorManager for this design
                    List<String> playgroundprefixes = Utilities.Utilities.FindStringsContainingFragment(ColorManager.Instance != null && ColorManager.Instance.ColorableItemDictionary != null ? ColorManager.Instance.ColorableItemDictionary.Keys.ToList() : new List<String>(), "PC_Mound_");

                    // Collect reloaded components from the newly-selected design that match
                    // playground prefixes
                    Dictionary<Guid, Component3D> reloadedComponentDictionary = new Dictionary<Guid, Component3D>();
                    Dictionary<Guid, Component3D> playgroundmatchingcomponentdictionary = new Dictionary<Guid, Component3D>();

                    List<Guid> newNoTurfID = new List<Guid>();
                    List<Guid> removedNoTurfID = new List<Guid>();
                    // Only the viewer's 3D component groups whose key is a playground prefix are
                    // gathered, and each component is kept once by ID.
                    if (playViewer.Component3DDictionary != null)
                    {
                        foreach (var component3DDictionaryKeyValuePair in playViewer.Component3DDictionary)
                        {
                            if (component3DDictionaryKeyValuePair.Key != null && playgroundprefixes.Contains(component3DDictionaryKeyValuePair.Key))
                            {
                                List<Component3D> playgroundMatchingComponents = component3DDictionaryKeyValuePair.Value;
                                if (playgroundMatchingComponents != null)
                                {
                                    foreach (Component3D playgroundMatchingComponent in playgroundMatchingComponents)
                                    {
                                        if (playgroundMatchingComponent != null && !reloadedComponentDictionary.ContainsKey(playgroundMatchingComponent.ID)) reloadedComponentDictionary.Add(playgroundMatchingComponent.ID, playgroundMatchingComponent);
                                    }
                                }
                            }
                        }
                    }

                    // For each gathered component, every mesh whose prefix is a playground prefix
                    // is checked against the tab's colour scheme. The component's 2D part number
                    // then gains or loses the "-NT" suffix, and the changed IDs are recorded so
                    // the component list, the XML and the BOM can follow.
                    foreach (KeyValuePair<Guid, Component3D> kvp in reloadedComponentDictionary)
                    {
                        Component3D comp3d = kvp.Value;
                        if (comp3d != null)
                        {
                            List<String> meshnames3d = GetMeshListForComponent(comp3d);
                            if (meshnames3d != null && meshnames3d.Count > 0)
                            {
                                foreach (String meshname in meshnames3d)
                                {
                                    if (ColorManager.Instance != null)
                                    {
                                        String prefix = ColorManager.Instance.GetPrefixFromMeshName(meshname);
                                        if (prefix != null && playgroundprefixes.Contains(prefix))
                                        {
                                            ColorableItem item = ColorManager.Instance.GetColorableItemByPrefix(prefix);

                                            // If no scheme entry has this prefix, the colour stays
                                            // empty. An empty colour counts as not "No Turf", so
                                            // an existing suffix is stripped.
                                            String colorValue = string.Empty;
                                            foreach (KeyValuePair<string, ColorableItem> colorschemekvp in purchasesdesigntabinformation.DesignTabColorScheme)
                                            {
                                                if (colorschemekvp.Value != null && colorschemekvp.Value.Prefix == prefix)
                                                {
                                                    colorValue = colorschemekvp.Value.ColorValue;
                                                    break;
                                                }
                                            }

                                            //Change the color to "no turf" or remove "no turf" in the partnumber suffix.
                                            if (colorValue == "No Turf" && comp3d.Component2D != null && !comp3d.Component2D.PartNumber.Contains("-NT"))
                                            {
                                                // For example, part "ABC-100" with colour "No Turf"
                                                // becomes "ABC-100-NT". A part that already contains
                                                // "-NT" is left alone, so repeated clicks do not
                                                // stack suffixes.
                                                comp3d.Component2D.PartNumber += "-NT";
                                                newNoTurfID.Add(comp3d.Component2D.ID);
                                            }
                                            else if (colorValue != "No Turf" && comp3d.Component2D != null && comp3d.Component2D.PartNumber.Contains("-NT"))
                                            {
                                                // Removal drops the last three characters, the
                                                // length of "-NT", so "ABC-100-NT" becomes "ABC-100"
                                                // again.
                                                comp3d.Component2D.PartNumber = comp3d.Component2D.PartNumber.Substring(0, comp3d.Component2D.PartNumber.Length - 3);
                                                removedNoTurfID.Add(comp3d.Component2D.ID);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //We need to remove surcharges from price because we are only recalculating base price - which would cause us to add at least the surcharge again.  Therefore we need to subtract it first, set to 0.
                    double displayedPriceDouble = StringHelper.Numbers.GetDoubleFromCurrency(priceTextBox.Text);
                    // The displayed price is read from the TextBox, and the surcharges currently
                    // held in DT_Counts are taken off it to get a base price without surcharges.
                    displayedPriceDouble -= purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PowdercoatFinishUpcharge : 0;
                    displayedPriceDouble -= purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PowdercoatSurcharge : 0;
                    displayedPriceDouble -= purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PlayTuffSurcharge : 0;

                    // Only a zero saved value is replaced, so once the saved base price is set it
                    // is kept. It selects the finish-upcharge tier below.
                    if (purchasesdesigntabinformation.SavedCurrentPriceValue == 0) purchasesdesigntabinformation.SavedCurrentPriceValue = displayedPriceDouble;

                    // Zeroing the charges lets the checks below set only those that apply to the
                    // new design. Any that do not apply stay at zero.
                    purchasesdesigntabinformation.DT_Counts.PowdercoatFinishUpcharge = 0;
                    purchasesdesigntabinformation.DT_Counts.PowdercoatSurcharge = 0;
                    purchasesdesigntabinformation.DT_Counts.PlayTuffSurcharge = 0;

                    //Lets first determine if the original design had UpchargePowdercoat so we can mark the flag:
                    bool originalDesignHadUpchargePowdercoatColor = false;

                    // The swatches of the rebuilt entry are checked, and a single swatch found in
                    // UpchargePowdercoatings sets the flag.
                    List<String> colorswatcheslist = GetColorSwatchesListForDesignTab(purchasesdesigntabinformation);
                    if (colorswatcheslist != null)
                    {
                        foreach (String colorswatch in colorswatcheslist)
                        {
                            if (colorswatch != null && UpchargePowdercoatings != null && UpchargePowdercoatings.Contains(colorswatch))
                            {
                                originalDesignHadUpchargePowdercoatColor = true;
                                break;
                            }
                        }
                    }

                    //Get the components from the newly-selected design.
                    List<Component2D> components = purchasesdesigntabinformation.DesignTabComponentList != null ? purchasesdesigntabinformation.DesignTabComponentList.Values.ToList() : new List<Component2D>();

                    //Apply the no-turf '-NT' part number changes to the components, the design XML and the BOM

                    if ((newNoTurfID != null && newNoTurfID.Count > 0) || (removedNoTurfID != null && removedNoTurfID.Count > 0))
                    {
                        // The ID map is built once so each recorded ID finds its component
                        // directly. When IDs repeat, the first component is kept.
                        Dictionary<Guid, Component2D> idToComponentDict = new Dictionary<Guid, Component2D>();
                        foreach (var component in components)
                        {
                            if (component != null && !idToComponentDict.ContainsKey(component.ID)) idToComponentDict.Add(component.ID, component);
                        }

                        // Part numbers are changed through the map. The same contains-checks as
                        // before guard against adding "-NT" twice or stripping a suffix that is
                        // not there.
                        foreach (var component in components)
                        {
                            if (component != null)
                            {
                                if (newNoTurfID.Contains(component.ID) && idToComponentDict.ContainsKey(component.ID))
                                {
                                    if (!idToComponentDict[component.ID].PartNumber.Contains("-NT")) idToComponentDict[component.ID].PartNumber += "-NT";
                                }
                                if (removedNoTurfID.Contains(component.ID) && idToComponentDict.ContainsKey(component.ID))
                                {
                                    if (idToComponentDict[component.ID].PartNumber.Contains("-NT")) idToComponentDict[component.ID].PartNumber = idToComponentDict[component.ID].PartNumber.Substring(0, idToComponentDict[component.ID].PartNumber.Length - 3);
                                }
                            }
                        }

                        // A Component2D element in the design XML is updated only if it has ID and
                        // PartNumber children and its ID parses as a GUID present in the map. Its
                        // part number is then overwritten so the XML matches the components.
                        var xelementcomponents = (purchasesdesigntabinformation.DesignTabXElement != null) ? purchasesdesigntabinformation.DesignTabXElement.Descendants("Component2D") : null;
                        if (xelementcomponents != null)
                        {
                            foreach (XElement component in xelementcomponents)
                            {
                                if (component != null)
                                {
                                    XElement idElement = component.Element("ID");
                                    XElement partnumberElement = component.Element("PartNumber");
                                    Guid id;

                                    if (idElement != null && partnumberElement != null &&
                                        Guid.TryParse(idElement.Value, out id) &&
                                        idToComponentDict.ContainsKey(id))
                                    {
                                        partnumberElement.Value = idToComponentDict[id].PartNumber;
                                    }
                                }
                            }
                        }

                        // The BOM on the Tag's counts object is brought into line as well, only
                        // where the ID is known and the part number differs.
                        if (dtd.BOM != null)
                        {
                            for (Int32 bomcomponentcount = 0; bomcomponentcount <= dtd.BOM.Count - 1; bomcomponentcount++)
                            {
                                Component2D purchasesbomcomponent = dtd.BOM[bomcomponentcount];
                                if (purchasesbomcomponent != null && idToComponentDict.ContainsKey(purchasesbomcomponent.ID) && purchasesbomcomponent.PartNumber != idToComponentDict[purchasesbomcomponent.ID].PartNumber)
                                {
                                    purchasesbomcomponent.PartNumber = idToComponentDict[purchasesbomcomponent.ID].PartNumber;
                                }
                            }
                        }
                    }

                    //Remove any surcharge and upcharge parts from the list:
                    List<Component2D> componentstoberemoved = new List<Component2D>();
                    foreach (Component2D component in components)
                    {
                        // Part numbers containing "SC_" or "UC_" are surcharge and upcharge lines.
                        // They are collected first and removed in a second loop, because a list
                        // cannot be changed while foreach is enumerating it.
                        if (component != null && component.PartNumber != null && (component.PartNumber.Contains("SC_") || component.PartNumber.Contains("UC_"))) componentstoberemoved.Add(component);
                    }
                    foreach (Component2D component in componentstoberemoved)
                    {
                        if (component != null) components.Remove(component);
                    }

                    //Update the DTInformation Counts
                    purchasesdesigntabinformation = UpdateColorCountsByComponent(purchasesdesigntabinformation, components);
                    if (purchasesdesigntabinformation.DT_Counts != null)
                    {
                        // More than four powdercoat colours adds the SC_Powdercoat price, and more
                        // than two PlayTuff colours adds the SC_PlayTuff price. For example, five
                        // powdercoat colours incur the surcharge and four do not.
                        if (purchasesdesigntabinformation.DT_Counts.Powdercoat_Colors > 4) purchasesdesigntabinformation.DT_Counts.PowdercoatSurcharge = GetPriceTableValueForPartNumber("SC_Powdercoat");
                        if (purchasesdesigntabinformation.DT_Counts.PlayTuff_Colors > 2) purchasesdesigntabinformation.DT_Counts.PlayTuffSurcharge = GetPriceTableValueForPartNumber("SC_PlayTuff");
                    }

                    //And finally let's determine if the NEW design has UpchargePowdercoat
                    foreach (Component2D component in components)
                    {
                        // Once the original design has set the flag, the new design's overrides
                        // are not inspected. The break only leaves the inner loop.
                        if (component != null && component.ColorOverrides != null && originalDesignHadUpchargePowdercoatColor == false)
                        {
                            foreach (KeyValuePair<String, String> colordictionary in component.ColorOverrides)
                            {
                                if (colordictionary.Value != null && UpchargePowdercoatings != null && UpchargePowdercoatings.Contains(colordictionary.Value))
                                {
                                    originalDesignHadUpchargePowdercoatColor = true;
                                    break;
                                }
                            }
                        }
                    }

                    // The finish upcharge is tiered on the saved base price. Up to 5,000 it is one
                    // UC_Metaluxe5k price, above 5,000 and below 10,000 it is one UC_Metaluxe10k
                    // price, and from 10,000 it is one UC_Metaluxe10k price per started 10,000.
                    // For 25,000, the ceiling of 2.5 gives three times the 10k price. A saved
                    // price of zero or below matches no tier, so the upcharge stays at zero.
                    if (originalDesignHadUpchargePowdercoatColor && purchasesdesigntabinformation.DT_Counts != null)
                    {
                        if (purchasesdesigntabinformation.SavedCurrentPriceValue > 0.00 && purchasesdesigntabinformation.SavedCurrentPriceValue <= 5000.00)
                        {
                            Double eachFinishUpchargeAmount = PurchaseManager.Utilities.Utilities.GetPriceForPart(_MainWindow, "UC_Metaluxe5k");
                            purchasesdesigntabinformation.DT_Counts.PowdercoatFinishUpcharge = eachFinishUpchargeAmount;
                        }
                        //>5k<10k
                        else if (purchasesdesigntabinformation.SavedCurrentPriceValue > 0.00 && purchasesdesigntabinformation.SavedCurrentPriceValue > 5000.00 && purchasesdesigntabinformation.SavedCurrentPriceValue < 10000.00)
                        {
                            Double eachFinishUpchargeAmount = PurchaseManager.Utilities.Utilities.GetPriceForPart(_MainWindow, "UC_Metaluxe10k");
                            purchasesdesigntabinformation.DT_Counts.PowdercoatFinishUpcharge = eachFinishUpchargeAmount;

                        }// >= 10k
                        else if (purchasesdesigntabinformation.SavedCurrentPriceValue >= 10000.00)
                        {

                            Double eachFinishUpchargeAmount = PurchaseManager.Utilities.Utilities.GetPriceForPart(_MainWindow, "UC_Metaluxe10k");
                            purchasesdesigntabinformation.DT_Counts.PowdercoatFinishUpcharge = (Math.Ceiling(purchasesdesigntabinformation.SavedCurrentPriceValue / 10000.00)) * (eachFinishUpchargeAmount);
                        }
                    }
                    else if (purchasesdesigntabinformation.DT_Counts != null)
                    {
                        // Without an upcharge colour, the finish upcharge is cleared.
                        purchasesdesigntabinformation.DT_Counts.PowdercoatFinishUpcharge = 0;
                    }

                    double finishupcharge = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PowdercoatFinishUpcharge : 0;
                    double powdercoatupcharge = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PowdercoatSurcharge : 0;
                    double playtuffupcharge = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PlayTuffSurcharge : 0;

                    // The new total starts from the stored price, removes the three charges it
                    // held before the viewer opened, and adds the recalculated ones. For example,
                    // a stored price of 12,000 with an old powdercoat surcharge of 200, a new
                    // surcharge of 0 and a new finish upcharge of 300 gives 12,000 − 200 + 300 =
                    // 12,100.
                    double total = currentPriceDouble - (powdercoatFinishUpcharge) - (powdercoatSurcharge) - (playTuffSurcharge) + (finishupcharge) + (powdercoatupcharge) + (playtuffupcharge);
                    string formattedTotal = StringHelper.Numbers.ConvertToCurrencyText(total);
                    priceTextBox.Text = formattedTotal;
                    purchasesdesigntabinformation.CurrentPrice = formattedTotal;

                    // A non-null lock price follows the new total in both the entry and the
                    // lock-price box.
                    if (purchasesdesigntabinformation.LockPrice != null)
                    {
                        double prettyLockPrice = total;
                        string formattedLockPrice = StringHelper.Numbers.ConvertToCurrencyText(prettyLockPrice);
                        purchasesdesigntabinformation.LockPrice = formattedLockPrice;
                        lockPriceTextBox.Text = formattedLockPrice;
                    }

                    // An entry whose lock state is null or "Unlocked" overrides that step: it
                    // stores "0" and shows "$0.00".
                    if (purchasesdesigntabinformation.LockState == null || purchasesdesigntabinformation.LockState == "Unlocked")
                    {
                        purchasesdesigntabinformation.LockPrice = "0";
                        lockPriceTextBox.Text = "$0.00";
                    }
                    // The purchase summary is rebuilt only after the entry and both price boxes
                    // hold their final values.
                    CreatePurchaseSummary(true);
                }

                // This step runs whether or not the viewer reported an update. It copies the price
                // box text and the current charges and colour counts into the counts object held
                // on the update-colours button.
                DesignTabDataCounts updatedDesignTabCounts = updateColorsButton.Tag as DesignTabDataCounts;
                if (updatedDesignTabCounts != null)
                {
                    updatedDesignTabCounts.CurrentRetailPrice = priceTextBox.Text;
                    updatedDesignTabCounts.PowdercoatFinishUpcharge = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PowdercoatFinishUpcharge : 0;
                    updatedDesignTabCounts.PowdercoatSurcharge = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PowdercoatSurcharge : 0;
                    updatedDesignTabCounts.PlayTuffSurcharge = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PlayTuffSurcharge : 0;
                    updatedDesignTabCounts.Powdercoat_Colors = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.Powdercoat_Colors : 0;
                    updatedDesignTabCounts.PlayTuff_Colors = purchasesdesigntabinformation.DT_Counts != null ? purchasesdesigntabinformation.DT_Counts.PlayTuff_Colors : 0;
                    updateColorsButton.Tag = updatedDesignTabCounts;
                }

                // The rebuilt Tag keeps the six-item order that the start of this handler checks,
                // so the next click passes that check.
                List<Object> updatedTag = new List<Object>()
                {
                    updatedDesignTabCounts,
                    designTabImage,
                    designTabColorsStackPanel,
                    priceTextBox,
                    lockPriceTextBox,
                    updateColorsButton
                };
                clickedButton.Tag = updatedTag;

                // The button is turned back on before the colour-report update, whose failures are
                // caught and logged separately.
                clickedButton.IsEnabled = true;

                //Update the ColorReportButton tag with updated purchasesdesigntabinfo
                try
                {
                    // The colour-report button is found by position. The path runs from the
                    // clicked button's parent panel, to its parent with six children, to that
                    // panel's fourth child with two children, and ends at that child's first
                    // child. Any other layout leaves the report button's Tag unchanged, with no
                    // error.
                    if (clickedButton.Parent is StackPanel lockPricePanel && lockPricePanel != null)
                    {
                        if (lockPricePanel.Parent is StackPanel leftPanel && leftPanel != null)
                        {
                            if (leftPanel.Children.Count == 6 && leftPanel.Children[3] is StackPanel colorroomPanel && colorroomPanel != null && colorroomPanel.Children.Count == 2 && colorroomPanel.Children[0] is Button colorReportButton && colorReportButton != null)
                            {
                                colorReportButton.Tag = purchasesdesigntabinformation;
                            }
                        }
                    }
                }
                catch (Exception colorRoomBtnTagUpdateException)
                {
                    Console.WriteLine("ColorReportBtn update error: {0}", colorRoomBtnTagUpdateException.Message);
                }
            }
            catch (Exception ex)
            {
                // Any unexpected error is shown and logged in full, and the button is turned back
                // on so the tab can be tried again.
                MessageBox.Show(string.Format("Error in PVButton_Click: {0}", ex.Message));
                Console.WriteLine(ex.ToString());
                clickedButton.IsEnabled = true;
            }
        }
    }
}
