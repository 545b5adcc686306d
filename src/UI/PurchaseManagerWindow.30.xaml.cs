using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml: reading design files (KCD) and design
    /// tabs, the order of the purchase's line items, points, and colour prefixes.
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        #region KCD Files

        /// <summary>
        /// Opens a KCD file, plain XML or encrypted, the way ReadColorsFromKCDFile does. A name
        /// without ".kcd" gets it appended. Gives null when the file is missing, empty or cannot
        /// be read.
        /// </summary>
        private XDocument LoadKCDDocument(string filename)
        {
            string kcdPath = filename;
            if (!kcdPath.ToUpper().Contains(".KCD")) kcdPath = filename + ".kcd";

            if (!File.Exists(kcdPath) || new FileInfo(kcdPath).Length == 0) return null;

            try
            {
                List<string> lines = StringUtilities.ReadTxtListFromFile(kcdPath);
                // A first line that does not start with "<?xml" marks an encrypted file.
                if (lines[0].Substring(0, 5) != "<?xml")
                {
                    string kcdKey = Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", GALMELIN_Quavivan.Salt);
                    return Utilities.AES.DecryptKCDToMemory(kcdPath, kcdKey);
                }
                return XDocument.Load(kcdPath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The DesignTab elements of a KCD file keyed by their header (the element's first
        /// attribute), in file order. A header that repeats keeps its first tab. Null when the
        /// file cannot be read.
        /// </summary>
        public Dictionary<string, XElement> GetDesignTabsFromKCD(string FolderPath, string Filename)
        {
            XDocument xdoc = LoadKCDDocument(FolderPath + Filename);
            if (xdoc == null || xdoc.Root == null) return null;

            Dictionary<string, XElement> designTabs = new Dictionary<string, XElement>();
            foreach (XElement designTab in xdoc.Root.Elements("DesignTab"))
            {
                string header = designTab.FirstAttribute != null ? designTab.FirstAttribute.Value : string.Empty;
                if (!designTabs.ContainsKey(header))
                    designTabs.Add(header, designTab);
            }
            return designTabs;
        }

        /// <summary>
        /// The headers of the design tabs in a KCD file, in file order; empty when the file cannot
        /// be read.
        /// </summary>
        public List<string> GetDesignTabsHeadersFromKCD(string filename)
        {
            Dictionary<string, XElement> designTabs = GetDesignTabsFromKCD(string.Empty, filename);
            return designTabs != null ? designTabs.Keys.ToList() : new List<string>();
        }

        /// <summary>
        /// The PlayDesigner version that wrote the file, from the first GeneralOutput entry, with
        /// "PurchaseManager" shortened to "PM_" as the design services forms show it. "Unknown"
        /// when the file or the attribute is missing.
        /// </summary>
        public string GetPDVersionFromKCD(string FolderPath, string Filename)
        {
            string playDesignerVersion = "Unknown";
            XDocument xdoc = LoadKCDDocument(FolderPath + Filename);
            if (xdoc == null || xdoc.Root == null) return playDesignerVersion;

            XElement generalOutput = xdoc.Root.Element("GeneralOutput");
            if (generalOutput != null && generalOutput.Elements().Count() > 0)
            {
                XAttribute version = generalOutput.Elements().First().Attribute("PlayDesignerVersion");
                if (version != null) playDesignerVersion = version.Value.Replace("PurchaseManager", "PM_");
            }
            return playDesignerVersion;
        }

        /// <summary>
        /// The project of a KCD file, from the ProjectProperties attributes (or child elements of
        /// the same names, which older files use) and its DealerInformation. Zone true, which the
        /// design forms write for the ASTM use zone, gives the standard "ASTM". An unreadable file
        /// gives an empty project.
        /// </summary>
        private ProjectData LoadProjectPropertiesFromKCD(string filename)
        {
            ProjectData projectData = new ProjectData();
            XDocument xdoc = LoadKCDDocument(filename);
            if (xdoc == null || xdoc.Root == null || xdoc.Root.Element("ProjectProperties") == null) return projectData;

            XElement projectProperties = xdoc.Root.Element("ProjectProperties");
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (XElement element in projectProperties.Elements())
                if (!element.HasElements && !values.ContainsKey(element.Name.LocalName)) values.Add(element.Name.LocalName, element.Value);
            // Attributes are read second, so they win over elements of the same name.
            foreach (XAttribute attribute in projectProperties.Attributes())
                values[attribute.Name.LocalName] = attribute.Value;

            projectData.ProjectName = values.ContainsKey("ProjectName") ? values["ProjectName"] : string.Empty;
            projectData.ProjectNumber = values.ContainsKey("ProjectNumber") ? values["ProjectNumber"] : string.Empty;
            projectData.ProjectNotes = values.ContainsKey("ProjectNotes") ? values["ProjectNotes"] : string.Empty;
            projectData.ProjectType = values.ContainsKey("ProjectType") ? values["ProjectType"] : string.Empty;
            projectData.SalesResponsibleFirstName = values.ContainsKey("SalesResponsibleFirstName") ? values["SalesResponsibleFirstName"] : string.Empty;
            projectData.SalesResponsibleLastName = values.ContainsKey("SalesResponsibleLastName") ? values["SalesResponsibleLastName"] : string.Empty;
            projectData.PlaygroundAdventure = values.ContainsKey("PlayGrndAdv") && values["PlayGrndAdv"] == "Yes";
            if (values.ContainsKey("Zone") && bool.TryParse(values["Zone"], out bool useZone) && useZone)
                projectData.Standard = "ASTM";

            XElement dealerInformation = projectProperties.Element("DealerInformation") ?? xdoc.Root.Element("DealerInformation");
            if (dealerInformation != null)
            {
                if (dealerInformation.Attribute("CompanyName") != null) projectData.CompanyName = dealerInformation.Attribute("CompanyName").Value;
                else if (dealerInformation.Element("CompanyName") != null) projectData.CompanyName = dealerInformation.Element("CompanyName").Value;
                if (dealerInformation.Attribute("SalesContactName") != null) projectData.SalesContactName = dealerInformation.Attribute("SalesContactName").Value;
                else if (dealerInformation.Element("SalesContactName") != null) projectData.SalesContactName = dealerInformation.Element("SalesContactName").Value;
            }

            return projectData;
        }

        /// <summary>
        /// Reads the listed design tabs of a KCD file into design tab records keyed by header.
        /// designHeaderLists gives the order, and only headers the file holds (kitDesignHeaders)
        /// are read. Without MergeAllDesignTabs a tab whose header the purchase already shows is
        /// left out, so opening the same file twice adds nothing twice.
        /// </summary>
        private Dictionary<string, DesignTabInformation> AddKCDToPurchase(List<string> designHeaderLists, List<string> kitDesignHeaders, string filepath, bool MergeAllDesignTabs)
        {
            Dictionary<string, DesignTabInformation> designTabs = new Dictionary<string, DesignTabInformation>();
            Dictionary<string, XElement> kitDesigns = GetDesignTabsFromKCD(string.Empty, filepath);
            if (kitDesigns == null) return designTabs;

            foreach (string header in designHeaderLists)
            {
                if (!kitDesignHeaders.Contains(header) || !kitDesigns.ContainsKey(header) || designTabs.ContainsKey(header)) continue;
                if (!MergeAllDesignTabs && _MainWindow.PurchasesDesignTabDictionary.Values.Any(tab => tab.Header == header)) continue;

                designTabs.Add(header, AddXElementToPurchase(header, kitDesigns[header]).First().Value);
            }
            return designTabs;
        }

        /// <summary>
        /// One design tab record built from a design tab element, under the given name.
        /// </summary>
        private Dictionary<string, DesignTabInformation> AddXElementToPurchase(string planName, XElement designTabElement)
        {
            DesignTabInformation designTab = GetDesignTabData(designTabElement, _MainWindow.UserInformation.User_Name);
            designTab.DesignTabXElement = designTabElement;
            return new Dictionary<string, DesignTabInformation>() { { planName, designTab } };
        }

        /// <summary>
        /// Rebuilds a design tab record from a purchase detail alone, for a back-order that has no
        /// design file behind it. The use zone is read back from its "W' x L'" text, and the
        /// thumbnail from the stored image text.
        /// </summary>
        public static DesignTabInformation GetDesignTabData(PurchasesDetailExt purchaseDetail, string username)
        {
            DesignTabInformation r = new DesignTabInformation()
            {
                Header = purchaseDetail.Header,
                StructureName = purchaseDetail.Header,
                StructureNumber = purchaseDetail.PartNumber,
                PartNumber = purchaseDetail.PartNumber,
                ProductType = purchaseDetail.ProductType,
                MountingType = purchaseDetail.MountingType,
                SMInfo = purchaseDetail.SMInfo,
                AgeRange = purchaseDetail.AgeRange,
                PostMaterial = purchaseDetail.PostMaterial,
                UseZone = purchaseDetail.UseZone,
                PromoCode = purchaseDetail.PromoCode,
                PurchaseID = purchaseDetail.PurchaseID,
                Qty = purchaseDetail.Qty,
                ComponentsDictionary = purchaseDetail.ComponentsDictionary,
                LockState = "Unlocked",
                LockDate = "---",
                LockPrice = "---",
                XElement = purchaseDetail.xElement,
                DesignTabXElement = purchaseDetail.xElement
            };
            if (r.ProductType.ToUpper() != "STRUCTURE") r.SystemType = "None";

            string[] useZone = purchaseDetail.UseZone.Replace("'", string.Empty).Split('x');
            if (useZone.Length == 2)
            {
                r.UseZoneWidth = useZone[0].Trim();
                r.UseZoneLength = useZone[1].Trim();
            }

            if (purchaseDetail.Image != string.Empty)
                r.ThumbnailByteArray = Utilities.Utilities.DecodeToBytes(purchaseDetail.Image);

            return r;
        }

        /// <summary>
        /// processDesignTabs as the purchase loaders call it, with the tab's header and record
        /// given as one dictionary entry.
        /// </summary>
        private void processDesignTabs(string KCDFilename, int count, DateTime timestamp, KeyValuePair<string, DesignTabInformation> dictEntry, List<XElement> designTabsXList, Dictionary<string, XElement> designTabsXelements)
        {
            processDesignTabs(KCDFilename, count, timestamp, dictEntry.Key, dictEntry.Value, designTabsXList, designTabsXelements);
        }

        /// <summary>
        /// Moves the design tab panel in the button's Tag one place up in the design tabs, and
        /// rebuilds the summary, which follows the panels' order.
        /// </summary>
        private void MoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            MoveDesignTabStack((sender as Button).Tag as StackPanel, -1);
        }

        /// <summary>
        /// Moves the design tab panel in the button's Tag one place down.
        /// </summary>
        private void MoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            MoveDesignTabStack((sender as Button).Tag as StackPanel, 1);
        }

        private void MoveDesignTabStack(StackPanel designTabStack, int step)
        {
            if (designTabStack == null) return;
            int index = PurchaseDataStack.Children.IndexOf(designTabStack);
            int newIndex = index + step;
            // The first panel cannot move up and the last cannot move down.
            if (index < 0 || newIndex < 0 || newIndex >= PurchaseDataStack.Children.Count) return;

            PurchaseDataStack.Children.RemoveAt(index);
            PurchaseDataStack.Children.Insert(newIndex, designTabStack);
            CreatePurchaseSummary(true);
        }

        #endregion

        #region Purchase Line Items

        /// <summary>
        /// Maps each design tab panel's Tag to its position in PurchaseDataStack, which is the
        /// order the purchase shows its design tabs in.
        /// </summary>
        private Dictionary<string, int> PopulateDesignTabByStack()
        {
            Dictionary<string, int> designTabByStack = new Dictionary<string, int>();
            int position = 0;
            foreach (var child in PurchaseDataStack.Children)
            {
                if (child is StackPanel stack && stack.Tag != null && !designTabByStack.ContainsKey(stack.Tag.ToString()))
                    designTabByStack.Add(stack.Tag.ToString(), position);
                position++;
            }
            return designTabByStack;
        }

        /// <summary>
        /// The purchase's design tabs as summary line items, in the order of their panels when
        /// orderbyTag is set (a tab without a panel goes last). newLedgerItem comes back true when
        /// the line items do not all share one lead time, so the order may ship in several parts;
        /// otherwise it is returned as given.
        /// </summary>
        private (List<DesignTabInformation>, bool) GetPurchaseLineItems(bool orderbyTag, Dictionary<string, int> designTabByStack, bool newLedgerItem)
        {
            IEnumerable<DesignTabInformation> designTabs = _MainWindow.PurchasesDesignTabDictionary.Values;
            if (orderbyTag)
                designTabs = designTabs.OrderBy(dti => dti.Tag != null && designTabByStack.ContainsKey(dti.Tag) ? designTabByStack[dti.Tag] : int.MaxValue);

            List<DesignTabInformation> lineItems = designTabs.ToList();
            if (lineItems.Select(dti => GetLineItemLeadTime(dti)).Distinct().Count() > 1)
                newLedgerItem = true;

            return (lineItems, newLedgerItem);
        }

        /// <summary>
        /// The purchase's parts as summary line items, in the order they were added. newLedgerItem
        /// comes back true when the parts and design tabs together have more than one lead time;
        /// otherwise it is returned as given.
        /// </summary>
        private (List<PartsTableExt>, bool) GetPurchasePartItems(bool newLedgerItem)
        {
            List<PartsTableExt> partItems = _MainWindow.PurchasesPartsDictionary.Values.ToList();

            List<int> leadTimes = _MainWindow.PurchasesDesignTabDictionary.Values.Select(dti => GetLineItemLeadTime(dti)).ToList();
            foreach (PartsTableExt part in partItems)
            {
                int.TryParse(part.LeadTime, out int weeks);
                leadTimes.Add(weeks);
            }
            if (leadTimes.Distinct().Count() > 1)
                newLedgerItem = true;

            return (partItems, newLedgerItem);
        }

        /// <summary>
        /// A design tab ships when its slowest component is ready, so its lead time is the longest
        /// of its components' lead times.
        /// </summary>
        private int GetLineItemLeadTime(DesignTabInformation dti)
        {
            int leadTime = 0;
            foreach (Component2D component in dti.DesignTabComponentList.Values)
                leadTime = Math.Max(leadTime, GetLeadTimeForPartNumber(component.PartNumber));
            return leadTime;
        }

        /// <summary>
        /// The count of a component in a bill of materials: Qty plus QtyOverride of the BOM entry
        /// with its ID (0 when the BOM does not hold it).
        /// </summary>
        private int GetQty(List<Component2D> BOM, Component2D component)
        {
            int qty = 0;
            foreach (Component2D bomComponent in BOM)
            {
                if (bomComponent.ID == component.ID)
                    qty += bomComponent.Qty + bomComponent.QtyOverride;
            }
            return qty;
        }

        #endregion

        #region Points

        /// <summary>
        /// The points of the first component of the design tab with the given part number that is
        /// not in ignoreList. That component is added to the returned list, so the next summary
        /// row of the same part number takes the next component. Null when none is left.
        /// </summary>
        private PointsData GetPointsDataFromDesignTabInfo(DesignTabInformation designTabInfo, string partNumber, List<Guid> ignoreList, out List<Guid> ignoreListOut)
        {
            ignoreListOut = new List<Guid>(ignoreList);
            foreach (Component2D component in designTabInfo.BOM)
            {
                if (component.PartNumber != partNumber || ignoreListOut.Contains(component.ID)) continue;

                ignoreListOut.Add(component.ID);
                return GetPointsDataForComponent(designTabInfo, component);
            }
            return null;
        }

        /// <summary>
        /// A component's point price, and what the points save: its price after the tab's
        /// discount, which the dealer no longer pays.
        /// </summary>
        private PointsData GetPointsDataForComponent(DesignTabInformation designTabInfo, Component2D component)
        {
            int pointValue = Utilities.Utilities.GetPointPriceForPartNumber(_MainWindow, component.PartNumber, component.FileName, component.Family);
            double price = Utilities.Utilities.GetPriceForPart(_MainWindow, component.PartNumber) * _MainWindow.PriceAdjustment;
            string componentName = ComponentDataDictionary.Instance.ContainsKey(component.FileName) ? ComponentDataDictionary.Instance[component.FileName].Name : component.ComponentName;

            return new PointsData()
            {
                ComponentID = component.ID,
                ComponentName = componentName,
                PointValue = pointValue,
                PointsApplied = pointValue,
                TotalDiscountedValue = price * (1.0 - designTabInfo.Discount * 0.01)
            };
        }

        /// <summary>
        /// Applies or reclaims the points of the summary row's component. userClick false is a
        /// click made by code, so the button is toggled here as a click would toggle it. Points
        /// are applied only while enough are available; the spent, available and savings boxes
        /// are then written from PointsDictionary.
        /// </summary>
        private void ClickPointsButton(ToggleButton pointsButton, bool userClick)
        {
            if (!userClick) pointsButton.IsChecked = pointsButton.IsChecked != true;

            if (!(pointsButton.Tag is List<object> tag) || tag.Count < 3) return;
            DesignTabInformation designTabInfo = tag[0] as DesignTabInformation;
            Guid componentID = new Guid(tag[2].ToString());

            int.TryParse(TotalPointsTb.Text.Trim(), out int totalPoints);

            if (pointsButton.IsChecked == true)
            {
                Component2D component = designTabInfo.BOM.FirstOrDefault(c => c.ID == componentID);
                PointsData pointsData = component != null ? GetPointsDataForComponent(designTabInfo, component) : null;
                int spentPoints = PointsDictionary.Values.Sum(p => p.PointValue);

                if (pointsData == null)
                {
                    pointsButton.IsChecked = false;
                    return;
                }
                if (pointsData.PointValue > totalPoints - spentPoints)
                {
                    pointsButton.IsChecked = false;
                    if (userClick) MessageBox.Show("There are not enough points available for this item.", "Points", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (!PointsDictionary.ContainsKey(componentID))
                    PointsDictionary.Add(componentID, pointsData);
            }
            else
                PointsDictionary.Remove(componentID);

            int spent = PointsDictionary.Values.Sum(p => p.PointValue);
            SpentPointsTb.Text = spent.ToString();
            PointsAvailableTb.Text = (totalPoints - spent).ToString();
            SavingsTb.Text = StringUtilities.ConvertToCurrencyText(PointsDictionary.Values.Sum(p => p.TotalDiscountedValue));
        }

        private void PointsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton pointsButton)
            {
                ClickPointsButton(pointsButton, true);
                // The summary shows the savings in its cost totals, so it is rebuilt.
                CreatePurchaseSummary(true);
            }
        }

        #endregion

        #region Colors

        /// <summary>
        /// The colour prefixes of a component: those of its 3D model's meshes, then those only its
        /// colour overrides name.
        /// </summary>
        public List<string> GetPrefixesForComponent2D(DesignTabInformation dt, Component2D component2D)
        {
            List<string> prefixes = new List<string>();
            foreach (string meshName in GetMeshListForComponent(GetComponent3DFromID(dt, component2D.ID)))
            {
                string prefix = ColorManager.Instance.GetPrefixFromMeshName(meshName);
                if (prefix != null && !prefixes.Contains(prefix)) prefixes.Add(prefix);
            }
            foreach (string prefix in component2D.ColorOverrides.Keys)
                if (!prefixes.Contains(prefix)) prefixes.Add(prefix);

            return prefixes;
        }

        /// <summary>
        /// A component's colours as "prefix:colour" pairs joined by ", ": the override where the
        /// component has one, else the tab's scheme colour. Two components with the same text
        /// have the same colours.
        /// </summary>
        public string GetPrefixValuesForComponent2D(DesignTabInformation dt, Component2D component2D)
        {
            List<string> prefixValues = new List<string>();
            foreach (string prefix in GetPrefixesForComponent2D(dt, component2D))
            {
                string color = string.Empty;
                if (component2D.ColorOverrides.ContainsKey(prefix))
                    color = component2D.ColorOverrides[prefix];
                else
                {
                    foreach (ColorableItem scheme in dt.DesignTabColorScheme.Values)
                    {
                        if (scheme.Prefix == prefix)
                        {
                            color = scheme.ColorValue;
                            break;
                        }
                    }
                }
                prefixValues.Add(string.Format("{0}:{1}", prefix, color));
            }
            return string.Join(", ", prefixValues);
        }

        /// <summary>
        /// Loads the colour tables that turn colour names into AX colour codes onto the main
        /// window, once; GetAXColorByPrefix reads them.
        /// </summary>
        private void ColorConversions(MainWindow mw)
        {
            if (mw.HDPE_Layered_Dictionary.Count == 0)
            {
                Dictionary<string, ColorsType> ds = GALMELIN_Quavivan.GetColorTables(mw);
                while (ds == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    ds = GALMELIN_Quavivan.GetColorTables(mw);
                }
            }
        }

        #endregion

        #region Design Tabs

        /// <summary>
        /// Builds the panel of one design tab read from a KCD file (image, data, colours, prices
        /// and its buttons), appends it to PurchaseDataStack and records the tab in
        /// PurchasesDesignTabDictionary under "itemKey|timestamp". The tab's XML is the element of
        /// that header, else the count-th one.
        /// </summary>
        private void processDesignTabs(string KCDFilename, int count, System.DateTime timestamp, string itemKey, PurchaseManager.DataStructures.DesignTabInformation item, System.Collections.Generic.List<System.Xml.Linq.XElement> designTabsXList, System.Collections.Generic.Dictionary<string, System.Xml.Linq.XElement> designTabsXelements) {
            // Stack Panels
            System.Windows.Controls.StackPanel dtStack = new StackPanel() { Orientation = DT_Template_VStack.Orientation };
            if (PurchaseManager.DataStructures.PDU.Instance.Alphabet.Contains(item.StructureNumber.Substring(0, 1))) { dtStack.Name = System.Text.RegularExpressions.Regex.Replace((!item.StructureNumber.Contains(" ")) ? $"{item.StructureNumber}" : item.StructureNumber.Replace(" ", ""), "[^0-9a-zA-Z ]+", ""); }
            else { dtStack.Name = System.Text.RegularExpressions.Regex.Replace("S" + ((!item.StructureNumber.Contains(" ")) ? item.StructureNumber : item.StructureNumber.Replace(" ", "")), "[^0-9a-zA-Z ]+", ""); }
            
            // Design Tab Name
            TextBox DesignTabName = new TextBox {  Text = item.StructureName,                                  BorderThickness = DT_Template_Header.BorderThickness,                     FontWeight = DT_Template_Header.FontWeight,                                    Padding = DT_Template_Header.Padding,  
                                                            MinWidth = DT_Template_Header.MinWidth,                 Height = DT_Template_Header.Height,                         Background = DT_Template_Header.Background,                             HorizontalAlignment = DT_Template_Header.HorizontalAlignment,
                                     VerticalContentAlignment = DT_Template_Header.VerticalContentAlignment,  VerticalAlignment = DT_Template_Header.VerticalAlignment,  HorizontalContentAlignment = DT_Template_Header.HorizontalContentAlignment,    IsReadOnly = DT_Template_Header.IsReadOnly, IsTabStop = false }; dtStack.Children.Add(DesignTabName);
            
            // Image info stack
            StackPanel Stack1 = new StackPanel() { Orientation = DT_Template_TabContent.Orientation,                VerticalAlignment = DT_Template_TabContent.VerticalAlignment,                          Background = DT_Template_TabContent.Background,            Margin = DT_Template_TabContent.Margin };
            
            // Image
            Grid DesignTabGrid = new Grid() { HorizontalAlignment = HorizontalAlignment.Left, Width = 1170};
            StackPanel Stack2 = new StackPanel() { Orientation = DT_Template_HStack.Orientation };
            Border DesignTabImageBorder = new Border  { BorderBrush = DT_Template_ImageBorder.BorderBrush,  BorderThickness = DT_Template_ImageBorder.BorderThickness,  Background = DT_Template_ImageBorder.Background,  Width = DT_Template_ImageBorder.Width,  HorizontalAlignment = DT_Template_ImageBorder.HorizontalAlignment,  Margin = DT_Template_ImageBorder.Margin};
            Image DesignTabImage = new Image()        {  Width = ThumbnailImage.Width,                             Height = ThumbnailImage.Height,                             Source = GraphicsHelper.Converter.ByteToImage(item.ThumbnailByteArray),                  Tag = item.StructureName };
            System.Windows.Media.RenderOptions.SetBitmapScalingMode(DesignTabImage, System.Windows.Media.BitmapScalingMode.HighQuality);
            DesignTabImage.MouseDown += new System.Windows.Input.MouseButtonEventHandler(DesignTabImage_MouseDown);
            DesignTabImageBorder.Child = DesignTabImage; Stack2.Children.Add(DesignTabImageBorder);

            // Data Stack
            StackPanel Stack3 = new StackPanel()      {  Orientation = DT_Template_VDataStack.Orientation,        Margin = DT_Template_VDataStack.Margin};

                    // Stack 4
                    StackPanel Stack4 = new StackPanel() { Orientation = DT_Template_HDataStack1.Orientation, Margin = DT_Template_HDataStack1.Margin };
                    TextBox StructureNumberLabel = new TextBox       {  Text = DT_StructNumLblTb.Text,                           BorderThickness = DT_StructNumLblTb.BorderThickness,                        FontWeight = DT_StructNumLblTb.FontWeight,                      Width = DT_StructNumLblTb.Width,                        Height = DT_StructNumLblTb.Height,                  
                                                                       Background = DT_StructNumLblTb.Background,                  VerticalContentAlignment = DT_StructNumLblTb.VerticalContentAlignment, HorizontalContentAlignment = DT_StructNumLblTb.HorizontalContentAlignment,    IsHitTestVisible = DT_StructNumLblTb.IsHitTestVisible,     IsReadOnly = true,      Margin = DT_StructNumLblTb.Margin, IsTabStop = false }; Stack4.Children.Add(StructureNumberLabel);
                    TextBox StructureNumber = new TextBox            {  Text = item.StructureNumber,                                  BorderThickness = DT_StructNumTb.BorderThickness,        BorderBrush = DT_StructNumTb.BorderBrush,                       FontWeight = DT_StructNumTb.FontWeight,                         Width = DT_StructNumTb.Width,                           Height = DT_StructNumTb.Height,
                                                                         Background = DT_StructNumTb.Background,            HorizontalContentAlignment = DT_StructNumTb.HorizontalContentAlignment, VerticalContentAlignment = DT_StructNumTb.VerticalContentAlignment,      Margin = DT_StructNumTb.Margin,       Padding = DT_StructNumTb.Padding,                       IsReadOnly = DT_StructNumTb.IsReadOnly, IsTabStop = false }; Stack4.Children.Add(StructureNumber);
                    TextBox SystemTypeLabel = new TextBox            {  Text = DT_SystemTypeLblTb.Text,                               BorderThickness = DT_SystemTypeLblTb.BorderThickness,                        FontWeight = DT_SystemTypeLblTb.FontWeight,                        Width = DT_SystemTypeLblTb.Width,                  Height = DT_SystemTypeLblTb.Height,                                   Margin = DT_SystemTypeLblTb.Margin,                   
                                                                    Background = DT_SystemTypeLblTb.Background,                 VerticalContentAlignment = DT_SystemTypeLblTb.VerticalContentAlignment,          IsHitTestVisible = DT_SystemTypeLblTb.IsHitTestVisible,            IsReadOnly = DT_SystemTypeLblTb.IsReadOnly,     IsTabStop = false,   Visibility = (item.ProductType.ToUpper() != "STRUCTURE") ? Visibility.Hidden : Visibility.Visible }; Stack4.Children.Add(SystemTypeLabel);
                    string systemType = PurchaseManager.Utilities.FieldConverter.Instance.GetSystemTypeName(item.SystemType);
                    TextBox SystemType = new TextBox                 {  Text = systemType,                                            BorderThickness = DT_SystemTypeTb.BorderThickness,         BorderBrush = DT_SystemTypeTb.BorderBrush,                      FontWeight = DT_SystemTypeTb.FontWeight,                        Width = DT_SystemTypeTb.Width,          HorizontalContentAlignment = DT_SystemTypeTb.HorizontalContentAlignment,   VerticalContentAlignment = DT_SystemTypeTb.VerticalContentAlignment,   Margin = DT_SystemTypeTb.Margin, 
                                                                      IsReadOnly = DT_SystemTypeTb.IsReadOnly,                     Padding = DT_SystemTypeTb.Padding,                      Background = DT_SystemTypeTb.Background,                        Visibility = (item.ProductType.ToUpper() != "STRUCTURE") ? Visibility.Hidden : Visibility.Visible, IsTabStop = false }; Stack4.Children.Add(SystemType);

                if (item.ProductType == "Structure")
                    {
                        TextBox LockStateLabel = new TextBox     {  Text = DT_LockStateLblTb.Text,                           BorderThickness = DT_LockStateLblTb.BorderThickness,                        FontWeight = DT_LockStateLblTb.FontWeight,                      Width = DT_LockStateLblTb.Width,                        Height = DT_LockStateLblTb.Height,
                                                                       Background = DT_LockStateLblTb.Background,                  VerticalContentAlignment = DT_LockStateLblTb.VerticalContentAlignment, IsHitTestVisible = DT_LockStateLblTb.IsHitTestVisible,              IsReadOnly = true,                                      Margin = DT_LockStateLblTb.Margin, IsTabStop = false }; Stack4.Children.Add(LockStateLabel);
                        TextBox LockState = new TextBox          {  Text = item.LockState,                                        BorderThickness = DT_LockStateTb.BorderThickness,            BorderBrush = DT_LockStateTb.BorderBrush,                                  FontWeight = DT_LockStateTb.FontWeight,                        Width = DT_LockStateTb.Width,                      Margin = DT_LockStateTb.Margin,
                                                                        HorizontalContentAlignment = DT_LockStateTb.HorizontalContentAlignment,VerticalContentAlignment = DT_LockStateTb.VerticalContentAlignment,       IsReadOnly = DT_LockStateTb.IsReadOnly,       Background = DT_LockStateTb.Background,       IsTabStop = false }; 
                        if (item.LockState == "Locked" && item.LockDate != string.Empty && item.LockDate != "---") {  LockState.ToolTip = $"{item.LockDate} (Expires: {System.DateTime.Parse(item.LockDate, System.Globalization.CultureInfo.GetCultureInfo("en-us")).AddDays(_MainWindow.LockDuration).ToShortDateString()})"; }
                        if (item.LockState.ToUpper() == "LOCKED") { LockState.Background = System.Windows.Media.Brushes.LightGreen; }
                        else { item.LockDate = "---"; item.LockPrice = "---"; }
                        Stack4.Children.Add(LockState);
                    }          Stack3.Children.Add(Stack4);

                    // Stack 5
                    StackPanel Stack5 = new StackPanel() { Orientation = DT_Template_HDataStack2.Orientation, Margin = DT_Template_HDataStack2.Margin };
                    TextBox AgeRangeLabel = new TextBox              {  Text = DT_AgeRangeLblTb.Text,                              BorderThickness = DT_AgeRangeLblTb.BorderThickness,                      FontWeight = DT_AgeRangeLblTb.FontWeight,                           Width = DT_AgeRangeLblTb.Width,                           Height = DT_AgeRangeLblTb.Height,
                                                                       Background = DT_AgeRangeLblTb.Background,                   VerticalContentAlignment = DT_AgeRangeLblTb.VerticalContentAlignment, IsHitTestVisible = DT_AgeRangeLblTb.IsHitTestVisible,                   IsReadOnly = true,    Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,    Margin = DT_AgeRangeLblTb.Margin, IsTabStop = false }; Stack5.Children.Add(AgeRangeLabel);
                    string AgeRange = "---";
                    switch (item.AgeRange.ToUpper()) {
                            case "AGE6_23": { AgeRange = "6-23"; break; }
                            case "AGE2_5": { AgeRange = "2-5"; break; }
                            case "AGE5_12": { AgeRange = "5-12"; break; }
                            case "AGE2_12": { AgeRange = "2-12"; break; }
                            case "AGE9_14": { AgeRange = "9-14"; break; }
                            case "AGE13PLUS": { AgeRange = "13+"; break; }
                            case "AGE14PLUS": { AgeRange = "14+"; break; }
                        }
                    TextBox AgeRange2 = new TextBox                  {  Text = AgeRange,                                             BorderThickness = DT_AgeRangeTb.BorderThickness,         BorderBrush = DT_AgeRangeTb.BorderBrush,                      FontWeight = DT_AgeRangeTb.FontWeight,                       Width = DT_AgeRangeTb.Width,                             Height = DT_AgeRangeTb.Height,
                                                                     Background = DT_AgeRangeTb.Background,           HorizontalContentAlignment = DT_AgeRangeTb.HorizontalContentAlignment,   VerticalContentAlignment = DT_AgeRangeTb.VerticalContentAlignment,   Margin = DT_AgeRangeTb.Margin,         Padding = DT_AgeRangeTb.Padding,          Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible, IsReadOnly = DT_AgeRangeTb.IsReadOnly, IsTabStop = false }; Stack5.Children.Add(AgeRange2);
                    TextBox MountingTypeLabel = new TextBox          {  Text = DT_MountingTypeLblTb.Text,                        BorderThickness = DT_MountingTypeLblTb.BorderThickness,                   FontWeight = DT_MountingTypeLblTb.FontWeight,                       Width = DT_MountingTypeLblTb.Width,                           Height = DT_MountingTypeLblTb.Height,
                                                                     Background = DT_MountingTypeLblTb.Background,               VerticalContentAlignment = DT_MountingTypeLblTb.VerticalContentAlignment, IsHitTestVisible = DT_MountingTypeLblTb.IsHitTestVisible,                   IsReadOnly = true,    Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,    Margin = DT_MountingTypeLblTb.Margin, IsTabStop = false }; Stack5.Children.Add(MountingTypeLabel);
                    string MountingType = "---";
                    switch (item.MountingType.ToUpper()) {
                            case "IN_GROUND": { MountingType = "In-Ground"; break; }
                            case "SURFACE_MOUNT": { MountingType = "Surface Mount"; break; }
                        }
                    string MountingType2 = string.Empty;
                    double width = 100;
                    if (MountingType == "Surface Mount") { 
                        MountingType2 = $"{MountingType} [Type: {item.SurfacingType}, Depth: {item.SurfacingDepth}]"; 
                        width = 300;
                        }                    
                    TextBox MountingType3 = new TextBox              {  Text = (MountingType == "Surface Mount") ? MountingType2 : MountingType,                BorderThickness = DT_MountingTypeTb.BorderThickness,      BorderBrush = DT_MountingTypeTb.BorderBrush,                  FontWeight = DT_MountingTypeTb.FontWeight,                   Width = width,                          Height = DT_MountingTypeTb.Height,
                                                                     Background = DT_MountingTypeTb.Background,       HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,    VerticalContentAlignment = DT_MountingTypeTb.VerticalContentAlignment,  Margin = DT_MountingTypeTb.Margin,       Padding = DT_MountingTypeTb.Padding,        Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible, IsReadOnly = DT_MountingTypeTb.IsReadOnly, IsTabStop = false }; Stack5.Children.Add(MountingType3);
                    TextBox PostMaterialLabel = new TextBox          {  Text = DT_PostMaterialLblTb.Text,                        BorderThickness = DT_PostMaterialLblTb.BorderThickness,                   FontWeight = DT_PostMaterialLblTb.FontWeight,                       Width = DT_PostMaterialLblTb.Width,                           Height = DT_PostMaterialLblTb.Height,
                                                                     Background = DT_PostMaterialLblTb.Background,               Margin = DT_PostMaterialLblTb.Margin,                               VerticalContentAlignment = DT_PostMaterialLblTb.VerticalContentAlignment, IsHitTestVisible = DT_PostMaterialLblTb.IsHitTestVisible,                   IsReadOnly = true,    Visibility = (item.ProductType.ToUpper() != "STRUCTURE") ? Visibility.Hidden : Visibility.Visible,    IsTabStop = false }; Stack5.Children.Add(PostMaterialLabel);
                    string postMaterial = "Steel";
                    if (item.PostMaterial != null && item.PostMaterial != string.Empty) { postMaterial = item.PostMaterial; }
                    TextBox PostMaterial = new TextBox               {  Text = postMaterial,                                         BorderThickness = DT_PostMaterialTb.BorderThickness,      BorderBrush = DT_PostMaterialTb.BorderBrush,                  FontWeight = DT_PostMaterialTb.FontWeight,                   Width = DT_PostMaterialTb.Width,                              HorizontalContentAlignment = DT_PostMaterialTb.HorizontalContentAlignment,      VerticalContentAlignment = DT_PostMaterialTb.VerticalContentAlignment,   Margin = DT_PostMaterialTb.Margin, 
                                                                      IsReadOnly = DT_PostMaterialTb.IsReadOnly,                  Padding = DT_PostMaterialTb.Padding,                          Background = DT_PostMaterialTb.Background,                  Visibility = (item.ProductType.ToUpper() != "STRUCTURE") ? Visibility.Hidden : Visibility.Visible,        IsTabStop = false }; Stack5.Children.Add(PostMaterial);
            Stack3.Children.Add(Stack5);

                    // Stack 6
                    StackPanel Stack6 = new StackPanel() { Orientation = DT_Template_HDataStack3.Orientation, Margin = DT_Template_HDataStack3.Margin };
                    TextBox UseZoneLabel = new TextBox                {  Text = DT_UseZoneLblTb.Text,                             BorderThickness = DT_UseZoneLblTb.BorderThickness,                      FontWeight = DT_UseZoneLblTb.FontWeight,                        Width = DT_UseZoneLblTb.Width,                          Height = DT_UseZoneLblTb.Height,                        
                                                                       Background = DT_UseZoneLblTb.Background,                  VerticalContentAlignment = DT_UseZoneLblTb.VerticalContentAlignment, IsHitTestVisible = DT_UseZoneLblTb.IsHitTestVisible,                IsReadOnly = true,       Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,    Margin = DT_UseZoneLblTb.Margin, IsTabStop = false }; Stack6.Children.Add(UseZoneLabel);
                    TextBox UseZone2 = new TextBox                    {  Text = $"{Math.Ceiling(Convert.ToDouble(item.UseZoneWidth))}' x {Math.Ceiling(Convert.ToDouble(item.UseZoneLength))}' ({Math.Round((Convert.ToDouble(item.UseZoneWidth) * 0.3048),2)}m x {Math.Round((Convert.ToDouble(item.UseZoneLength) * 0.3048),2)}m)",    
                        BorderThickness = DT_UseZoneTb.BorderThickness,          BorderBrush = DT_UseZoneTb.BorderBrush,                   FontWeight = DT_UseZoneTb.FontWeight,                       Width = DT_UseZoneTb.Width,                   Height = DT_UseZoneTb.Height,                   
                        Background = DT_UseZoneTb.Background,                HorizontalContentAlignment = DT_UseZoneTb.HorizontalContentAlignment,   VerticalContentAlignment = DT_UseZoneTb.VerticalContentAlignment,     Margin = DT_UseZoneTb.Margin,            Padding = DT_UseZoneTb.Padding, Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible, IsReadOnly = DT_UseZoneTb.IsReadOnly, IsTabStop = false }; 
                        Stack6.Children.Add(UseZone2);
                    TextBox ADA_CountsLabel = new TextBox            {  Text = DT_ADACountsLblTb.Text,                           BorderThickness = DT_ADACountsLblTb.BorderThickness,                    FontWeight = DT_ADACountsLblTb.FontWeight,                      Width = DT_ADACountsLblTb.Width,                        Height = DT_ADACountsLblTb.Height,                      
                                                                       Background = DT_ADACountsLblTb.Background,                 VerticalContentAlignment = DT_ADACountsLblTb.VerticalContentAlignment,  IsHitTestVisible = DT_ADACountsLblTb.IsHitTestVisible,              IsReadOnly = true,    Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,    Margin = DT_ADACountsLblTb.Margin, IsTabStop = false }; Stack6.Children.Add(ADA_CountsLabel);
                    TextBox ADACounts = new TextBox                  {  Text = $"EC: {item.ADA_Counts.EC}, AC: {item.ADA_Counts.AC}, RC: {item.ADA_Counts.RC}, GC: {item.ADA_Counts.GC}, GT: {item.ADA_Counts.TC}",
                                                                         BorderThickness = DT_ADACountsTb.BorderThickness,        BorderBrush = DT_ADACountsTb.BorderBrush,                               FontWeight = DT_ADACountsTb.FontWeight,                        Width = DT_ADACountsTb.Width,                          Height = DT_ADACountsTb.Height,                      
                                                                          Background = DT_ADACountsTb.Background,                    HorizontalContentAlignment = DT_ADACountsTb.HorizontalContentAlignment,   VerticalContentAlignment = DT_ADACountsTb.VerticalContentAlignment,     Margin = DT_ADACountsTb.Margin,      Padding = DT_ADACountsTb.Padding,      Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,        IsReadOnly = DT_ADACountsTb.IsReadOnly, IsTabStop = false }; Stack6.Children.Add(ADACounts);
            Stack3.Children.Add(Stack6);

                    // Stack 7
                    StackPanel Stack7 = new StackPanel() { Orientation = SwatchesStack1.Orientation, Margin = SwatchesStack1.Margin };
                    PurchaseManager.DataStructures.DesignTabInformation item2 = item;
                    string key = item.StructureName + "|" + timestamp.ToString();
                    if (_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(key)) { item2 = _MainWindow.PurchasesDesignTabDictionaryTemp[key]; }
                    StackPanel colorSwatchStack = GetColorSwatchesForDesignTab(item2, 16);
            StackPanel ColorsLabelStack = new StackPanel() { Orientation = DT_Template_ClrStack.Orientation, Margin = DT_Template_ClrStack.Margin };
                    TextBox ColorsLabel = new TextBox                 {  Text = DT_ColorsLblTb.Text,                               BorderThickness = DT_ColorsLblTb.BorderThickness,                                     FontWeight = DT_ColorsLblTb.FontWeight,
                                                                        Padding = DT_ColorsLblTb.Padding,                         MinWidth = DT_ColorsLblTb.MinWidth,                                   Width = DT_ColorsLblTb.Width,
                                                                         Height = DT_ColorsLblTb.Height,                             Background = DT_ColorsLblTb.Background,                               HorizontalAlignment = DT_ColorsLblTb.HorizontalAlignment,
                     VerticalContentAlignment = DT_ColorsLblTb.VerticalContentAlignment,  VerticalAlignment = DT_ColorsLblTb.VerticalAlignment,  HorizontalContentAlignment = DT_ColorsLblTb.HorizontalContentAlignment,                  IsReadOnly = DT_ColorsLblTb.IsReadOnly, IsTabStop = false }; ColorsLabelStack.Children.Add(ColorsLabel);
                WrapPanel wrapItem = new WrapPanel { Width = 577 };
            Stack7.Children.Add(colorSwatchStack);
                wrapItem.Children.Add(Stack7);
            ColorsLabelStack.Children.Add(wrapItem);
            
            if (colorSwatchStack.Children.Count == 0) { ColorsLabelStack.Visibility = System.Windows.Visibility.Collapsed; }
            Stack3.Children.Add(ColorsLabelStack);

            // Stack 8
            StackPanel Stack8 = new StackPanel() {Orientation = DT_Template_ClrStack.Orientation, Margin = DT_Template_ClrStack.Margin };
                    TextBox RetailPriceLabel = new TextBox            {  Text = (_BackorderPurchase != null) ? "---" : DT_RetailPriceLblTb.Text,                          BorderThickness = DT_RetailPriceLblTb.BorderThickness,                                      FontWeight = DT_RetailPriceLblTb.FontWeight,
                                                                        Padding = DT_RetailPriceLblTb.Padding,                    MinWidth = DT_RetailPriceLblTb.MinWidth,                                     Width = DT_RetailPriceLblTb.Width,
                                                                         Height = DT_RetailPriceLblTb.Height,                        Background = DT_RetailPriceLblTb.Background,                                 HorizontalAlignment = DT_RetailPriceLblTb.HorizontalAlignment,
                                        VerticalContentAlignment = DT_RetailPriceLblTb.VerticalContentAlignment,  VerticalAlignment = DT_RetailPriceLblTb.VerticalAlignment,  HorizontalContentAlignment = DT_RetailPriceLblTb.HorizontalContentAlignment,                  IsHitTestVisible = DT_RetailPriceLblTb.IsHitTestVisible,       IsReadOnly = true, IsTabStop = false }; Stack8.Children.Add(RetailPriceLabel);

                    PurchaseManager.DataStructures.DesignTabDataCounts designTabCounts = GetDesignTabCounts(item.StructureName + "|" + timestamp.ToString());
                        item.DT_Counts = designTabCounts;
                        item.CurrentPrice = (_BackorderPurchase != null) ? "---" : designTabCounts.CurrentRetailPrice;
                        if (_BackorderPurchase != null) { designTabCounts.CurrentRetailPrice = "$0.00"; }
                        item.BOM = designTabCounts.BOM;
                    TextBox RetailPrice = new TextBox                 {  Text = (_BackorderPurchase != null) ? "---" : item.CurrentPrice,                         BorderThickness = DT_RetailPriceTb.BorderThickness,                                              FontWeight = DT_RetailPriceTb.FontWeight,
                                                                        Padding = DT_RetailPriceTb.Padding,                            MinWidth = DT_RetailPriceTb.MinWidth,                   Width = DT_RetailPriceTb.Width,
                                                                           Height = DT_RetailPriceTb.Height,                               Background = DT_RetailPriceTb.Background,              HorizontalAlignment = DT_RetailPriceTb.HorizontalAlignment,
                                           VerticalContentAlignment = DT_RetailPriceTb.VerticalContentAlignment,  VerticalAlignment = DT_RetailPriceTb.VerticalAlignment,  HorizontalContentAlignment = DT_RetailPriceTb.HorizontalContentAlignment,                  IsReadOnly = DT_RetailPriceTb.IsReadOnly, IsTabStop = false }; Stack8.Children.Add(RetailPrice);
                if (_BackorderPurchase == null)
                {
                    System.Windows.Media.Brush darkBlue = GraphicsHelper.Converter.GetBrushFromHexString("#FF0080C0");
                    TextBox PriceOverrideLabel = new TextBox          {  Text = DT_PriceOverrideLblTb.Text,
                                                                     BorderThickness = DT_PriceOverrideLblTb.BorderThickness,       FontWeight = DT_PriceOverrideLblTb.FontWeight,                 Padding = DT_PriceOverrideLblTb.Padding,                    MinWidth = DT_PriceOverrideLblTb.MinWidth,    Width = DT_PriceOverrideLblTb.Width,    Height = DT_PriceOverrideLblTb.Height,    Foreground = darkBlue,  Background = DT_PriceOverrideLblTb.Background,                  
                                                                      HorizontalAlignment = DT_PriceOverrideLblTb.HorizontalAlignment,   VerticalContentAlignment = DT_PriceOverrideLblTb.VerticalContentAlignment,  VerticalAlignment = DT_PriceOverrideLblTb.VerticalAlignment,  HorizontalContentAlignment = DT_PriceOverrideLblTb.HorizontalContentAlignment,    IsHitTestVisible = DT_PriceOverrideLblTb.IsHitTestVisible, IsReadOnly = true, IsTabStop = false }; Stack8.Children.Add(PriceOverrideLabel);
                    if (_MainWindow.UserInformation.UserClass != "Quavivan") { PriceOverrideLabel.Visibility = System.Windows.Visibility.Collapsed; }
                    double OverrideValue = 0.0;
                    foreach (PlayDesignerData.PricingOverride po in designTabCounts.PricingOverrides) { OverrideValue += po.Override; }
                    TextBox PriceOverride = new TextBox              {  Text = PurchaseManager.Utilities.StringUtilities.ConvertToCurrencyText(OverrideValue), 
                                                                     BorderThickness = DT_PriceOverrideTb.BorderThickness,            FontWeight = DT_PriceOverrideTb.FontWeight,       Padding = DT_PriceOverrideTb.Padding,                       MinWidth = DT_PriceOverrideTb.MinWidth,       Width = DT_PriceOverrideTb.Width,       Height = DT_PriceOverrideTb.Height,       Foreground = darkBlue,  Background = DT_PriceOverrideTb.Background,                 
                                                                      HorizontalAlignment = DT_PriceOverrideTb.HorizontalAlignment,    VerticalContentAlignment = DT_PriceOverrideTb.VerticalContentAlignment,  VerticalAlignment = DT_PriceOverrideTb.VerticalAlignment,  HorizontalContentAlignment = DT_PriceOverrideTb.HorizontalContentAlignment,    IsReadOnly = DT_PriceOverrideTb.IsReadOnly, IsTabStop = false }; Stack8.Children.Add(PriceOverride);
                    if (_MainWindow.UserInformation.UserClass != "Quavivan") { PriceOverride.Visibility = System.Windows.Visibility.Collapsed; }
                }

                item.LockPrice = StringHelper.Numbers.ConvertToCurrencyText(item.CurrentPriceValue);
                string lockPrice = item.LockPrice;

                TextBox LockPrice2 = new TextBox                 {  Text = (_BackorderPurchase != null) ? "---" : lockPrice,                                 BorderThickness = DT_LockPriceTb.BorderThickness,                                              FontWeight = DT_LockPriceTb.FontWeight,
                                                                        Padding = DT_LockPriceTb.Padding,                         MinWidth = DT_LockPriceTb.MinWidth,                                   Width = DT_LockPriceTb.Width,
                                                                         Height = DT_LockPriceTb.Height,                             Background = DT_LockPriceTb.Background,                               HorizontalAlignment = DT_LockPriceTb.HorizontalAlignment,
                                         VerticalContentAlignment = DT_LockPriceTb.VerticalContentAlignment,  VerticalAlignment = DT_LockPriceTb.VerticalAlignment,  HorizontalContentAlignment = DT_LockPriceTb.HorizontalContentAlignment,                  IsReadOnly = DT_LockPriceTb.IsReadOnly, IsTabStop = false };
                if (item.ProductType == "Structure")
                    {
                        TextBox LockPriceLabel = new TextBox         {  Text = (_BackorderPurchase != null) ? "---" : DT_LockPriceLblTb.Text,                    BorderThickness = DT_LockPriceLblTb.BorderThickness,                                        FontWeight = DT_LockPriceLblTb.FontWeight,
                                                                        Padding = DT_LockPriceLblTb.Padding,                      MinWidth = DT_LockPriceLblTb.MinWidth,                                 Width = DT_LockPriceLblTb.Width,
                                                                         Height = DT_LockPriceLblTb.Height,                         Background = DT_LockPriceLblTb.Background,                             HorizontalAlignment = DT_LockPriceLblTb.HorizontalAlignment,
                                          VerticalContentAlignment = DT_LockPriceLblTb.VerticalContentAlignment,  VerticalAlignment = DT_LockPriceLblTb.VerticalAlignment,  HorizontalContentAlignment = DT_LockPriceLblTb.HorizontalContentAlignment,                  IsHitTestVisible = DT_LockPriceLblTb.IsHitTestVisible,     IsReadOnly = true, IsTabStop = false }; Stack8.Children.Add(LockPriceLabel);
                        Stack8.Children.Add(LockPrice2);
                    }
                if (item.ProductType == "Structure")
                    {
                        TextBox LockDateLabel = new TextBox      {  Text = DT_LockDateLblTb.Text,                            BorderThickness = DT_LockDateLblTb.BorderThickness,                                      FontWeight = DT_LockDateLblTb.FontWeight,
                                                                        Padding = DT_LockDateLblTb.Padding,                       MinWidth = DT_LockDateLblTb.MinWidth,                                  Width = DT_LockDateLblTb.Width,
                                                                         Height = DT_LockDateLblTb.Height,                           Background = DT_LockDateLblTb.Background,                              HorizontalAlignment = DT_LockDateLblTb.HorizontalAlignment,
                                             VerticalContentAlignment = DT_LockDateLblTb.VerticalContentAlignment, VerticalAlignment = DT_LockDateLblTb.VerticalAlignment, HorizontalContentAlignment = DT_LockDateLblTb.HorizontalContentAlignment,          IsHitTestVisible = DT_LockDateLblTb.IsHitTestVisible,      IsReadOnly = true, IsTabStop = false }; Stack8.Children.Add(LockDateLabel);
                        TextBox LockDate = new TextBox           {  Text = item.LockDate,                                    BorderThickness = DT_LockDateTb.BorderThickness,                                  FontWeight = DT_LockDateTb.FontWeight,
                                                                         Padding = DT_LockDateTb.Padding,                          MinWidth = DT_LockDateTb.MinWidth,                                        Width = DT_LockDateTb.Width,                   Height = DT_LockDateTb.Height,                   Background = DT_LockDateTb.Background,                  HorizontalAlignment = DT_LockDateTb.HorizontalAlignment,        VerticalContentAlignment = DT_LockDateTb.VerticalContentAlignment, VerticalAlignment = DT_LockDateTb.VerticalAlignment, HorizontalContentAlignment = DT_LockDateTb.HorizontalContentAlignment,  IsReadOnly = DT_LockDateTb.IsReadOnly, IsTabStop = false }; Stack8.Children.Add(LockDate);
                    }
                Stack3.Children.Add(Stack8);

                    //Stack 9
                    StackPanel Stack9 = new StackPanel() { Orientation = DT_Template_ClrStack.Orientation, Margin = new System.Windows.Thickness(0) };
                    Stack3.Children.Add(Stack9);
            Stack2.Children.Add(Stack3); 

            // Design Tab option buttons
            StackPanel LogoLockStack = new StackPanel() { Orientation = DT_Button_Stack.Orientation, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top, Margin = new System.Windows.Thickness(70, 0, 0, 0) };
                StackPanel InfoBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    Button InfoBtn = new Button      { Content = "\uE700", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, Tag = new System.Collections.Generic.List<object>() { item, designTabCounts } }; designTabCounts.DesignTabName = item.StructureName; designTabCounts.StructureNumber = item.StructureNumber; designTabCounts.KCDFilename = KCDFileName; InfoBtn.Click += new System.Windows.RoutedEventHandler(InfoButton_Click); InfoBtnStack.Children.Add(InfoBtn);
                    Label InfoBtnLabel = new Label   { Content = "Bill of Materials", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; InfoBtnStack.Children.Add(InfoBtnLabel);
            LogoLockStack.Children.Add(InfoBtnStack);
                StackPanel PVBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    string itemPVKey = $"{itemKey}|{timestamp}";
                    designTabCounts.key = itemPVKey;
                    Button PVBtn = new Button        { Content = "\uE11A", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, Tag = new System.Collections.Generic.List<object>() { designTabCounts, DesignTabImage, Stack7, RetailPrice, LockPrice2, InfoBtn } }; PVBtn.Click += new System.Windows.RoutedEventHandler(PVButton_Click); PVBtnStack.Children.Add(PVBtn);
                    Label PVBtnLabel = new Label     { Content = "Open w/ PlayViewer", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; PVBtnStack.Children.Add(PVBtnLabel);
            LogoLockStack.Children.Add(PVBtnStack);
                StackPanel ColorReportBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    Button ColorReportBtn = new Button               { Content = "\uE790", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, ToolTip = "Color Report", Tag = item }; ColorReportBtn.Click += new System.Windows.RoutedEventHandler(ColorReportBtn_Click); ColorReportBtnStack.Children.Add(ColorReportBtn);
                    Label ColorReportBtnLabel = new Label            { Content = "Color Report", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; ColorReportBtnStack.Children.Add(ColorReportBtnLabel);
            LogoLockStack.Children.Add(ColorReportBtnStack);
                StackPanel MoveUpBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    Button MoveUpBtn = new Button                    { Content = "\uE014", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, ToolTip = "Hold SHIFT and click to move to the top", Tag = dtStack }; MoveUpBtn.Click += new System.Windows.RoutedEventHandler(MoveUpButton_Click); MoveUpBtnStack.Children.Add(MoveUpBtn);
                    Label MoveUpBtnLabel = new Label                 { Content = "Move Up", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; MoveUpBtnStack.Children.Add(MoveUpBtnLabel);
                if (_ReviewPurchase == null) { LogoLockStack.Children.Add(MoveUpBtnStack); }
                StackPanel MoveDwnBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    Button MoveDwnBtn = new Button                   { Content = "\uE015", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, ToolTip = "Hold SHIFT and click to move to the bottom", Tag = dtStack }; MoveDwnBtn.Click += new System.Windows.RoutedEventHandler(MoveDownButton_Click); MoveDwnBtnStack.Children.Add(MoveDwnBtn);
                    Label MoveDwnBtnLabel = new Label                { Content = "Move Down", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; MoveDwnBtnStack.Children.Add(MoveDwnBtnLabel);
                if (_ReviewPurchase == null) { LogoLockStack.Children.Add(MoveDwnBtnStack); }

            DesignTabGrid.Children.Add(Stack2); DesignTabGrid.Children.Add(LogoLockStack);
            Stack1.Children.Add(DesignTabGrid);
            dtStack.Tag = $"{itemKey}|{timestamp}";
            dtStack.Children.Add(Stack1);
            item.Tag = dtStack.Tag.ToString();

            PurchaseDataStack.Children.Add(dtStack);

            PurchaseManager.DataStructures.DesignTabInformation newItem = new PurchaseManager.DataStructures.DesignTabInformation();
            newItem = item;
            if (designTabsXelements.ContainsKey(itemKey)) { newItem.DesignTabXElement = designTabsXelements[itemKey]; } else { newItem.DesignTabXElement = designTabsXList[count]; }


            string key2 = itemKey + "|" + timestamp.ToString(); 
            if (!_MainWindow.PurchasesDesignTabDictionary.ContainsKey(key2) && !_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(key2)) { _MainWindow.PurchasesDesignTabDictionary.Add(key2, newItem); }
            else
            {
                if (!_MainWindow.PurchasesDesignTabDictionary.ContainsKey(key2) && _MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(key2))
                {
                    item.DesignTabColorScheme = _MainWindow.PurchasesDesignTabDictionaryTemp[key2].DesignTabColorScheme;
                    item.DesignTabComponentList = _MainWindow.PurchasesDesignTabDictionaryTemp[key2].DesignTabComponentList;
                    item.ByteArray = _MainWindow.PurchasesDesignTabDictionaryTemp[key2].ByteArray;
                    _MainWindow.PurchasesDesignTabDictionary.Add(key2, item);
                }

            }
        }

        #endregion
    }
}
