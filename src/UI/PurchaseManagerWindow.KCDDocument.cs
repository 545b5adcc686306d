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
        /// Reads the design tabs of a KCD file chosen in MergeWindow into design tab records keyed
        /// by header. Without MergeAllDesignTabs the user picks them ("ADD_DESIGNTAB"); with it
        /// all are taken without asking ("ADDFULLKCD", which closes the window by itself).
        /// designHeaderLists gives the order, and only headers the file holds (kitDesignHeaders)
        /// are read.
        /// </summary>
        private Dictionary<string, DesignTabInformation> AddKCDToPurchase(List<string> designHeaderLists, List<string> kitDesignHeaders, string filepath, bool MergeAllDesignTabs)
        {
            Dictionary<string, DesignTabInformation> designTabs = new Dictionary<string, DesignTabInformation>();
            Dictionary<string, XElement> kitDesigns = GetDesignTabsFromKCD(string.Empty, filepath);
            if (kitDesigns == null) return designTabs;

            MergeWindow mergeWindow = new MergeWindow(this, designHeaderLists, filepath, MergeAllDesignTabs ? "ADDFULLKCD" : "ADD_DESIGNTAB");
            if (!MergeAllDesignTabs) mergeWindow.ShowDialog();
            List<string> selectedHeaders = mergeWindow.Selection != string.Empty ? new List<string>() { mergeWindow.Selection } : mergeWindow.MergeList;

            foreach (string header in designHeaderLists)
            {
                if (!selectedHeaders.Contains(header) || !kitDesignHeaders.Contains(header) || !kitDesigns.ContainsKey(header) || designTabs.ContainsKey(header)) continue;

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
        /// Moves the design tab panel in the button's Tag one place up in the design tabs (to the
        /// top with SHIFT held), and rebuilds the summary, which follows the panels' order.
        /// </summary>
        private void MoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            MoveDesignTabStack((sender as Button).Tag as StackPanel, -1);
        }

        /// <summary>
        /// Moves the design tab panel in the button's Tag one place down (to the bottom with SHIFT
        /// held).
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
            if (System.Windows.Input.Keyboard.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Shift))
                newIndex = step < 0 ? 0 : PurchaseDataStack.Children.Count - 1;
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
            double price = Utilities.Utilities.GetPriceForPart(_MainWindow, component.PartNumber);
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
    }
}
