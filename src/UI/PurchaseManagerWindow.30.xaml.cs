using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using GraphicsHelper;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using Brushes = System.Windows.Media.Brushes;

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

                if (pointsData == null || pointsData.PointValue > totalPoints - spentPoints)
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

        #region ReadKCDFile

        /// <summary>
        /// Load KCD file contents into projectproperties
        /// </summary>
        /// <param name="filename"></param>
        public void ReadKCDFile(string timestamp, string filename, bool loadData, bool saved)
        {

            // The server time is read once and later used as the alternate header suffix, so it is
            // fixed for the whole file.
            DateTime serverstamp = GALMELIN_Operations.GetSQLServerTime();

            Dictionary<string, List<Component2D>> LinksAssociationTemp = new Dictionary<string, List<Component2D>>();

            StackPanel ActionMissingFilesTemp = new StackPanel();

            bool loadProjectProperties = true;


            // A file name that does not exist is ignored without any message.
            if (File.Exists(filename))
            {

                string kcdname = filename;
                // The extension test is case-insensitive and matches ".KCD" anywhere in the path.
                // Otherwise ".kcd" is appended, although the existence check above used the name
                // as given.
                if (!filename.ToUpper().Contains(".KCD"))
                    kcdname = filename + ".kcd";
         
                XDocument xmlDoc = null;

                List<string> lines = StringUtilities.ReadTxtListFromFile(kcdname);

                // The first five characters of the first line decide the format: "<?xml" means
                // plain XML, anything else is treated as encrypted. A first line shorter than five
                // characters throws.
                string header = lines[0].Substring(0, 5);

                if (header != "<?xml")
                {
                    // The decryption key is itself stored encrypted and unlocked with the server
                    // salt before the file is read into memory.
                    string key = Security.Decrypt("<encrypted-kcd-key>", GALMELIN_Quavivan.Salt);
                    xmlDoc = AES.DecryptKCDToMemory(kcdname, key);
                }
                else
                    xmlDoc = XDocument.Load(kcdname);


                var xmlaProjectProperties = xmlDoc.Root.Element("ProjectProperties");

                IEnumerable<XElement> xmlProjectPropertiesChildren =
                  from elem in xmlaProjectProperties.Elements()
                  select elem;

                List<XElement> xmlProjectPropertiesChildrenList = xmlProjectPropertiesChildren.ToList();

                // ToDictionary throws on duplicate element names, so each ProjectProperties child
                // name must appear once.
                Dictionary<string, XElement> xmlProjectPropertiesChildrenDictionary = xmlProjectPropertiesChildrenList.ToDictionary(p => p.Name.LocalName);

                IEnumerable<XAttribute> xmlProjectPropertiesAttributes =
                  from attrib in xmlaProjectProperties.Attributes()
                  select attrib;

                List<XAttribute> xmlProjectPropertiesAttributesList = xmlProjectPropertiesAttributes.ToList();

                // Attribute names are unique within an element in XML, so this dictionary cannot
                // collide.
                Dictionary<string, XAttribute> xmlProjectPropertiesAttributesDictionary = xmlProjectPropertiesAttributesList.ToDictionary(p => p.Name.LocalName);

                //Get company name from projectproperties (elements or attributes)
                string companyName = string.Empty;

                // DealerInformation is optional in the lookup, but the code that follows
                // dereferences it directly.
                XElement dealerInformationElement = xmlProjectPropertiesChildrenDictionary.ContainsKey("DealerInformation") ? xmlProjectPropertiesChildrenDictionary["DealerInformation"] : null;

                Dictionary<string, XAttribute> dealerInfoAttributes = new Dictionary<string, XAttribute>();
                Dictionary<string, XElement> dealerInfoChildren = new Dictionary<string, XElement>();
         
                if(dealerInformationElement.Elements().Count() > 0)
                {
                    dealerInfoChildren = dealerInformationElement.Elements().ToDictionary(p => p.Name.LocalName);
                    if (dealerInfoChildren.ContainsKey("CompanyName"))
                        companyName = dealerInfoChildren["CompanyName"].Value;
                }

                // When CompanyName appears both as a child element and as an attribute, the
                // attribute value wins because it is read second.
                if (dealerInformationElement.Attributes().Count() > 0)
                {
                    dealerInfoAttributes = dealerInformationElement.Attributes().ToDictionary(p => p.Name.LocalName);
                    if (dealerInfoAttributes.ContainsKey("CompanyName"))
                        companyName = dealerInfoAttributes["CompanyName"].Value;
                }
               
                string projectName = string.Empty;
                double budget = 0;
                string orderDate = string.Empty;
                string projectNumber = string.Empty;
                string accountNum = string.Empty;
                string custGroup = string.Empty;
                string projectNotes = string.Empty;
                string projectType = string.Empty;
                string requestedShipDate = string.Empty;
                string requestedRecieptDate = string.Empty;
                string salesOriginId = string.Empty;
                string contract = string.Empty;
                string dlvMode = string.Empty;
                string dlvTerm = string.Empty;
                string paymentTerms = string.Empty;
                string payMode = string.Empty;
                string salesResponsibleFirstName = string.Empty;
                string salesResponsibleLastName = string.Empty;
                string salesTakerFirstName = string.Empty;
                string salesTakerLastName = string.Empty;
                string freight = string.Empty;
                string customerName = string.Empty;
                bool ASTMUseZone = false;

                int SP_OEC = 0;
                int SP_OAC = 0;
                int SP_ORC = 0;
                int SP_OGC = 0;
                int SP_OTC = 0;

                //Get values from attributes
                if (xmlProjectPropertiesAttributesDictionary.Count() > 0)
                {

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("ProjectName"))
                    {
                        projectName = xmlProjectPropertiesAttributesDictionary["ProjectName"].Value;
                        // loadProjectProperties is always true in this method, so every attribute
                        // found is copied into the shared ProjectProperties instance.
                        if (loadProjectProperties)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectName = projectName;
                        }
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("Budget"))
                    {
                        budget = Convert.ToDouble(xmlProjectPropertiesAttributesDictionary["Budget"].Value);
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.Budget = budget;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("OrderDate"))
                    {
                        orderDate = xmlProjectPropertiesAttributesDictionary["OrderDate"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.OrderDate = orderDate;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("ProjectNumber"))
                    {
                        projectNumber = xmlProjectPropertiesAttributesDictionary["ProjectNumber"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNumber = projectNumber;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("AccountNum"))
                    {
                        accountNum = xmlProjectPropertiesAttributesDictionary["AccountNum"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.AccountNum = accountNum;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("CustGroup"))
                    {
                        custGroup = xmlProjectPropertiesAttributesDictionary["CustGroup"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.CustGroup = custGroup;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("ProjectNotes"))
                    {
                        projectNotes = xmlProjectPropertiesAttributesDictionary["ProjectNotes"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectNotes = projectNotes;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("ProjectType"))
                    {
                        projectType = xmlProjectPropertiesAttributesDictionary["ProjectType"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ProjectType = projectType;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("RequestedShipDate"))
                    {
                        requestedShipDate = xmlProjectPropertiesAttributesDictionary["RequestedShipDate"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.RequestedShipDate = requestedShipDate;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("RequestedRecieptDate"))
                    {
                        requestedRecieptDate = xmlProjectPropertiesAttributesDictionary["RequestedRecieptDate"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.RequestedRecieptDate = requestedRecieptDate;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("SalesOriginId"))
                    {
                        salesOriginId = xmlProjectPropertiesAttributesDictionary["SalesOriginId"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SalesOriginId = salesOriginId;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("Contract"))
                    {
                        contract = xmlProjectPropertiesAttributesDictionary["Contract"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.Contract = contract;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("DlvMode"))
                    {
                        dlvMode = xmlProjectPropertiesAttributesDictionary["DlvMode"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DlvMode = dlvMode;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("DlvTerm"))
                    {
                        dlvTerm = xmlProjectPropertiesAttributesDictionary["DlvTerm"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DlvTerm = dlvTerm;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("PaymentTerms"))
                    {
                        paymentTerms = xmlProjectPropertiesAttributesDictionary["PaymentTerms"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.PaymentTerms = paymentTerms;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("PayMode"))
                    {
                        payMode = xmlProjectPropertiesAttributesDictionary["PayMode"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.PayMode = payMode;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("SalesResponsibleFirstName"))
                    {
                        salesResponsibleFirstName = xmlProjectPropertiesAttributesDictionary["SalesResponsibleFirstName"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SalesResponsibleFirstName = salesResponsibleFirstName;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("SalesResponsibleLastName"))
                    {
                        salesResponsibleLastName = xmlProjectPropertiesAttributesDictionary["SalesResponsibleLastName"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SalesResponsibleLastName = salesResponsibleLastName;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("SalesTakerFirstName"))
                    {
                        salesTakerFirstName = xmlProjectPropertiesAttributesDictionary["SalesTakerFirstName"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SalesTakerFirstName = salesTakerFirstName;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("SalesTakerLastName"))
                    {
                        salesTakerLastName = xmlProjectPropertiesAttributesDictionary["SalesTakerLastName"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SalesTakerLastName = salesTakerLastName;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("Freight"))
                    {
                        freight = xmlProjectPropertiesAttributesDictionary["Freight"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.Freight = freight;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("CustomerName"))
                    {
                        customerName = xmlProjectPropertiesAttributesDictionary["CustomerName"].Value;
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.CustomerName = customerName;
                    }

                    if(xmlProjectPropertiesAttributesDictionary.ContainsKey("Zone"))
                    {
                        ASTMUseZone = Convert.ToBoolean(xmlProjectPropertiesAttributesDictionary["Zone"].Value);
                        if(loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ASTMUseZone = ASTMUseZone;
                    }

                    if(xmlProjectPropertiesAttributesDictionary.ContainsKey("SP_OEC"))
                    {                      
                        SP_OEC = Convert.ToInt32(xmlProjectPropertiesAttributesDictionary["SP_OEC"].Value);
                        if(loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OEC = SP_OEC;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("SP_OAC"))
                    {
                        SP_OAC = Convert.ToInt32(xmlProjectPropertiesAttributesDictionary["SP_OAC"].Value);
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OAC = SP_OAC;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("SP_ORC"))
                    {
                        SP_ORC = Convert.ToInt32(xmlProjectPropertiesAttributesDictionary["SP_ORC"].Value);
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.ORC = SP_ORC;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("SP_OGC"))
                    {
                        SP_OGC = Convert.ToInt32(xmlProjectPropertiesAttributesDictionary["SP_OGC"].Value);
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OGC = SP_OGC;
                    }

                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("SP_OTC"))
                    {
                        SP_OTC = Convert.ToInt32(xmlProjectPropertiesAttributesDictionary["SP_OTC"].Value);
                        if (loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.SP_ADA_Counts.OTC = SP_OTC;
                    }
                }

                //Get values from elements
                if (xmlProjectPropertiesChildrenDictionary.Count() > 0)
                {
                    projectName = xmlProjectPropertiesChildrenDictionary.ContainsKey("ProjectName") ? xmlProjectPropertiesChildrenDictionary["ProjectName"].Value : string.Empty;
                    budget = xmlProjectPropertiesChildrenDictionary.ContainsKey("Budget") ? Convert.ToDouble(xmlProjectPropertiesChildrenDictionary["Budget"].Value) : 0;
                    orderDate = xmlProjectPropertiesChildrenDictionary.ContainsKey("OrderDate") ? xmlProjectPropertiesChildrenDictionary["OrderDate"].Value : string.Empty;
                    projectNumber = xmlProjectPropertiesChildrenDictionary.ContainsKey("ProjectNumber") ? xmlProjectPropertiesChildrenDictionary["ProjectNumber"].Value : string.Empty;
                    accountNum = xmlProjectPropertiesChildrenDictionary.ContainsKey("AccountNum") ? xmlProjectPropertiesChildrenDictionary["AccountNum"].Value : string.Empty;
                    custGroup = xmlProjectPropertiesChildrenDictionary.ContainsKey("CustGroup") ? xmlProjectPropertiesChildrenDictionary["CustGroup"].Value : string.Empty;
                    projectNotes = xmlProjectPropertiesChildrenDictionary.ContainsKey("ProjectNotes") ? xmlProjectPropertiesChildrenDictionary["ProjectNotes"].Value : string.Empty;
                    projectType = xmlProjectPropertiesChildrenDictionary.ContainsKey("ProjectType") ? xmlProjectPropertiesChildrenDictionary["ProjectType"].Value : string.Empty;
                    requestedShipDate = xmlProjectPropertiesChildrenDictionary.ContainsKey("RequestedShipDate") ? xmlProjectPropertiesChildrenDictionary["RequestedShipDate"].Value : string.Empty;
                    requestedRecieptDate = xmlProjectPropertiesChildrenDictionary.ContainsKey("RequestedRecieptDate") ? xmlProjectPropertiesChildrenDictionary["RequestedRecieptDate"].Value : string.Empty;
                    salesOriginId = xmlProjectPropertiesChildrenDictionary.ContainsKey("SalesOriginId") ? xmlProjectPropertiesChildrenDictionary["SalesOriginId"].Value : string.Empty;
                    contract = xmlProjectPropertiesChildrenDictionary.ContainsKey("Contract") ? xmlProjectPropertiesChildrenDictionary["Contract"].Value : string.Empty;
                    dlvMode = xmlProjectPropertiesChildrenDictionary.ContainsKey("DlvMode") ? xmlProjectPropertiesChildrenDictionary["DlvMode"].Value : string.Empty;
                    dlvTerm = xmlProjectPropertiesChildrenDictionary.ContainsKey("DlvTerm") ? xmlProjectPropertiesChildrenDictionary["DlvTerm"].Value : string.Empty;
                    paymentTerms = xmlProjectPropertiesChildrenDictionary.ContainsKey("PaymentTerms") ? xmlProjectPropertiesChildrenDictionary["PaymentTerms"].Value : string.Empty;
                    payMode = xmlProjectPropertiesChildrenDictionary.ContainsKey("PayMode") ? xmlProjectPropertiesChildrenDictionary["PayMode"].Value : string.Empty;
                    salesResponsibleFirstName = xmlProjectPropertiesChildrenDictionary.ContainsKey("SalesResponsibleFirstName") ? xmlProjectPropertiesChildrenDictionary["SalesResponsibleFirstName"].Value : string.Empty;
                    salesResponsibleLastName = xmlProjectPropertiesChildrenDictionary.ContainsKey("SalesResponsibleLastName") ? xmlProjectPropertiesChildrenDictionary["SalesResponsibleLastName"].Value : string.Empty;
                    salesTakerFirstName = xmlProjectPropertiesChildrenDictionary.ContainsKey("SalesTakerFirstName") ? xmlProjectPropertiesChildrenDictionary["SalesTakerFirstName"].Value : string.Empty;
                    salesTakerLastName = xmlProjectPropertiesChildrenDictionary.ContainsKey("SalesTakerLastName") ? xmlProjectPropertiesChildrenDictionary["SalesTakerLastName"].Value : string.Empty;
                    freight = xmlProjectPropertiesChildrenDictionary.ContainsKey("Freight") ? xmlProjectPropertiesChildrenDictionary["Freight"].Value : string.Empty;
                    customerName = xmlProjectPropertiesChildrenDictionary.ContainsKey("CustomerName") ? xmlProjectPropertiesChildrenDictionary["CustomerName"].Value : string.Empty;
                    ASTMUseZone = xmlProjectPropertiesChildrenDictionary.ContainsKey("Zone") ? Convert.ToBoolean(xmlProjectPropertiesChildrenDictionary["Zone"].Value) : false;
                    SP_OEC = xmlProjectPropertiesChildrenDictionary.ContainsKey("SP_OEC") ? Convert.ToInt32(xmlProjectPropertiesChildrenDictionary["SP_OEC"].Value) : 0;
                    SP_OAC = xmlProjectPropertiesChildrenDictionary.ContainsKey("SP_OAC") ? Convert.ToInt32(xmlProjectPropertiesChildrenDictionary["SP_OAC"].Value) : 0;
                    SP_ORC = xmlProjectPropertiesChildrenDictionary.ContainsKey("SP_ORC") ? Convert.ToInt32(xmlProjectPropertiesChildrenDictionary["SP_ORC"].Value) : 0;
                    SP_OGC = xmlProjectPropertiesChildrenDictionary.ContainsKey("SP_OGC") ? Convert.ToInt32(xmlProjectPropertiesChildrenDictionary["SP_OGC"].Value) : 0;
                    SP_OTC = xmlProjectPropertiesChildrenDictionary.ContainsKey("SP_OTC") ? Convert.ToInt32(xmlProjectPropertiesChildrenDictionary["SP_OTC"].Value) : 0;
                }

                // Pull out PurchaseID
                IEnumerable<XAttribute> psResult =
                   from attrib in xmlDoc.Root.Attributes()
                   where (attrib.Name == "PurchaseID")
                   select attrib;


                // PurchaseID is used only when exactly one such attribute exists. Otherwise ps
                // stays empty.
                List<XAttribute> psguid = psResult.ToList();
                string ps = string.Empty;
                if (psguid.Count == 1)
                    ps = psResult.First().Value.ToString();

                //Pull out Design tabs
                IEnumerable<XElement> designTabDetails =
                  from elem in xmlDoc.Root.Elements()
                  where elem.Name == "DesignTab"
                  select elem;

                List<XElement> designTabDetailsList = designTabDetails.ToList();

                // Populate DesignTab Dictionary and ComponentList Dictionary
                int dtab = 0;

                foreach (XElement xe in designTabDetailsList)
                {

                    //Get component details
                    IEnumerable<XElement> dtabDetails =
                      from elem in xe.Elements()
                      select elem;

                    DesignTabInformation designTabInfoTemp = new DesignTabInformation();

                    List<XElement> dtabDetailsList = dtabDetails.ToList();

                    //DesignTab properties
                    List<XAttribute> dtprops = dtabDetailsList[0].Attributes().ToList();
                    Dictionary<string, string> dtpropsList = new Dictionary<string, string>();

                    foreach (XAttribute atb in dtprops)
                    {
                        dtpropsList.Add(atb.Name.ToString(), atb.Value);
                    }

                    // Older files may lack DrawnBy, so it defaults to "---". The other keys read
                    // below have no default and throw if missing.
                    if (!dtpropsList.ContainsKey("DrawnBy"))
                    {
                        dtpropsList.Add("DrawnBy", "---");

                    }

                    List<XAttribute> colorsettingsProps = dtabDetailsList[1].Attributes().ToList();


                    designTabInfoTemp.AgeRange = dtpropsList["AgeRange"];
                    designTabInfoTemp.StructureNumber = dtpropsList["StructureNumber"];
                    designTabInfoTemp.DrawnBy = dtpropsList["DrawnBy"];
                    designTabInfoTemp.SystemType = dtpropsList["SystemType"];
                    designTabInfoTemp.ProductType = dtpropsList["ProductType"];

                    // Only structures keep their system type. All other product types show "None".
                    if (designTabInfoTemp.ProductType.ToUpper() != "STRUCTURE")
                        designTabInfoTemp.SystemType = "None";

                    designTabInfoTemp.MountingType = dtpropsList["MountingType"];

                    string useZoneWidth = dtpropsList["UseZoneWidth"];
                    string useZoneLength = dtpropsList["UseZoneLength"];
                    // Use-zone dimensions are rounded up to whole feet. For example, 31.2 by 40.0
                    // shows as "32' x 40'".
                    double w = Math.Ceiling(Convert.ToDouble(useZoneWidth));
                    double l = Math.Ceiling(Convert.ToDouble(useZoneLength));

                    designTabInfoTemp.UseZone = string.Format("{0}' x {1}'", w,l);
                   

                    string lockedCode = string.Empty;
                    string timeStampDesignerClosed = string.Empty;

                    // The first attribute of the second child element holds the encrypted lock
                    // data. An empty value leaves DesignLock and LockState at their defaults.
                    if (colorsettingsProps[0].Value.ToString() != "")
                    {
                        string key = Security.Decrypt("<encrypted-lock-key>", DataStructures.PDU.Instance.Salt + "inc");
                        string temp = colorsettingsProps[0].Value;
                        string lockedCodeRaw = Security.Decrypt(temp, key);
                        // The decrypted text is '~'-separated, and only the first field is used:
                        // an amount, shown as currency, with 0 when the field is empty.
                        string[] templockedCode = lockedCodeRaw.Split('~');
                        string templockedCode0 = templockedCode[0];

                        lockedCode = templockedCode0 != string.Empty ? StringUtilities.ConvertToCurrencyText(Convert.ToDouble(templockedCode0)) : StringUtilities.ConvertToCurrencyText(0);

                        string stampclose = string.Empty;

                        if (colorsettingsProps.Count > 1)
                            stampclose = colorsettingsProps[1].Value;

                        if (stampclose != string.Empty)
                        {
                            string Stampclosedecrypted = Security.Decrypt(stampclose, key);
                            string[] Stampclosedecrypted2 = Stampclosedecrypted.Split('~');
                            string Stampclosedecrypted3 = Stampclosedecrypted2[0];

                            timeStampDesignerClosed = Stampclosedecrypted3;
                        }
                        else
                            timeStampDesignerClosed = string.Empty;


                        // dt starts at the server time but is only used after it has been
                        // overwritten by the parsed closing time.
                        DateTime dt = serverstamp;

                        Boolean lockstate = false;

                        // Any failure to parse the closing time leaves lockstate false, so the
                        // design is marked Unlocked.
                        try
                        {
                            if (timeStampDesignerClosed != string.Empty)
                            {
                                dt = Convert.ToDateTime(timeStampDesignerClosed);

                                // A design counts as locked while the closing time plus
                                // LockDuration days is at or after the current server time. For
                                // example, closed on day 10 with a 30-day duration means locked
                                // through day 40.
                                lockstate = dt.AddDays(_MainWindow.LockDuration) >= GALMELIN_Operations.GetSQLServerTime();
                            }

                        }
                        catch
                        {

                        }


                        if (lockstate)
                        {                            
                            designTabInfoTemp.DesignLock = true;
                            designTabInfoTemp.LockState = "Locked";
                        }
                        else
                        {
                            designTabInfoTemp.DesignLock = false;
                            designTabInfoTemp.LockState = "Unlocked";
                        }
                    }


                  
                    //Structure name
                    string sn = xe.Attributes().First() != null ? xe.Attributes().First().Value.ToString() : "";
                    designTabInfoTemp.StructureName = sn;
                    // dtab counts the designs read but is not used otherwise.
                    dtab++;


                    IEnumerable<XElement> designTabColorScheme =
                  from colorsetting in xe.Elements()
                  where colorsetting.Name == "ColorScheme"
                  select colorsetting;

                    // Each color entry uses its first attribute as the prefix and its last as the
                    // color. Later duplicates of a prefix are ignored.
                    foreach (XElement cs in designTabColorScheme.Elements())
                    {
                        string prefixString = cs.Attributes().First().Value;
                        string colorString = cs.Attributes().Last().Value;

                        ColorableItem ci = new ColorableItem()
                        {
                            Prefix = prefixString,
                            ColorValue = colorString
                        };

                        if(!designTabInfoTemp.DesignTabColorScheme.ContainsKey(prefixString))
                            designTabInfoTemp.DesignTabColorScheme.Add(prefixString, ci);   
                    }


                    //get component details
                    IEnumerable<XElement> compDetails =
                      from comp2d in xe.Elements()
                      where comp2d.Name == "Component2D"
                      select comp2d;

                    //Price overrides
                    string amt = "0";
                    string overridevalue = "0";                    
                    string pricingpercent = string.Empty;
                    var pricingoverrides = xe.Elements("PriceOverrides");


                    // Elements() never returns null, so the two null checks always pass. The Count
                    // test is what decides whether any overrides are read.
                    if(pricingoverrides != null)
                    {
                        if(pricingoverrides.Elements("LineItem") != null)
                        {
                            if(pricingoverrides.Elements().Count() > 0)
                            {
                                // amt and pricingpercent are filled here but not read later in
                                // this method.
                                foreach (var attrib in pricingoverrides.Attributes())
                                {
                                    // With more than one attribute on PriceOverrides, each
                                    // attribute is decrypted on its own by name. With a single
                                    // attribute, that value is a '|'-joined list of separately
                                    // encrypted fields, and fields 2–4 are used.
                                    if(pricingoverrides.Attributes().Count() > 1) //new format
                                    {
                                        switch(attrib.Name.ToString())
                                        {
                                            case "Total":
                                                amt = Security.Decrypt(attrib.Value, "<price-override-passphrase>");
                                                break;
                                            case "CostPercent":
                                                overridevalue = Security.Decrypt(attrib.Value, "<price-override-passphrase>");
                                                break;
                                            case "CostCode":
                                                pricingpercent = Security.Decrypt(attrib.Value, "<price-override-passphrase>");
                                                break;

                                        }
                                    }    
                                    else //deprecated. old format
                                    {
                                        // Old format: the outer value is decrypted, split on '|',
                                        // and each piece is decrypted again. The list needs at
                                        // least five pieces, or indexing throws.
                                        List<string> raw = Security.Decrypt(attrib.Value, "<price-override-passphrase>").Split('|').ToList();

                                        List<string> tempraw = new List<string>();

                                        foreach(string line in raw)
                                        {
                                            tempraw.Add(Security.Decrypt(line, "<price-override-passphrase>"));
                                        }

                                        amt = tempraw[2];
                                        overridevalue = tempraw[3];
                                        pricingpercent = tempraw[4];

                                    }
                                }
                                //check pricing override for validating against db
                                List<PlayDesignerData.PricingOverride> lastpricingoverride = new List<PlayDesignerData.PricingOverride> { new PlayDesignerData.PricingOverride() };
                                // checkPriceOverride is fixed at false, so the database comparison
                                // blocks below never run.
                                bool checkPriceOverride = false;

                                if (checkPriceOverride == true)
                                {
                                    lastpricingoverride = GALMELIN_Quavivan.GetPricingOverrideLog();

                                    while (lastpricingoverride == null)
                                    {
                                        Utilities.Utilities.ThreadDelay();
                                        lastpricingoverride = GALMELIN_Quavivan.GetPricingOverrideLog();
                                    }

                                    string costpercent = "0";

                                    if (lastpricingoverride.Count > 0 && lastpricingoverride[0] != null)
                                        costpercent = lastpricingoverride[0].CostPercent.ToString();
                                    else
                                    {
                                        lastpricingoverride = new List<PlayDesignerData.PricingOverride> { new PlayDesignerData.PricingOverride() };
                                    }

                                    if (overridevalue != costpercent)
                                        overridevalue = costpercent;
                                }

                                int x = 0;

                                // Each line item replaces the whole PricingOverrides list, so only
                                // the last line item remains on the design.
                                foreach (var priceoverride in pricingoverrides.Elements("LineItem"))
                                {
                                    PlayDesignerData.PricingOverride usePricingOveride = new PlayDesignerData.PricingOverride()
                                    {
                                        DesignTab = priceoverride.Name.ToString()

                                    };

                                    string part = string.Empty;
                                    string ov = string.Empty;
                                    string per = string.Empty;

                                    // Line items whose first attribute is "Data" carry all fields
                                    // in one doubly encrypted '|' list. Other line items carry
                                    // separately encrypted Description, Override and Percent
                                    // attributes.
                                    if (priceoverride.Attributes().First().Name == "Data")
                                    {
                                        XAttribute data = priceoverride.Attributes().First();
                                        List<string> raw = Security.Decrypt(data.Value, "<price-override-passphrase>").Split('|').ToList();

                                            List<string> tempraw = new List<string>();

                                            foreach (string line in raw)
                                            {
                                                tempraw.Add(Security.Decrypt(line, "<price-override-passphrase>"));
                                            }

                                            part = tempraw[2];
                                            ov = tempraw[3];
                                            per = tempraw[4];

                                        
                                    }
                                    else
                                    {
                                        if (priceoverride.Attribute("Description") != null)
                                            part = Security.Decrypt(priceoverride.Attribute("Description").Value, "<price-override-passphrase>");

                                        if (priceoverride.Attribute("Override") != null)
                                            ov = Security.Decrypt(priceoverride.Attribute("Override").Value, "<price-override-passphrase>");

                                        if (priceoverride.Attribute("Percent") != null)
                                            per = Security.Decrypt(priceoverride.Attribute("Percent").Value, "<price-override-passphrase>");                                       
                                    }


                                    // When decryption gives an empty description, the raw
                                    // attribute text is used instead.
                                    if(part == string.Empty && priceoverride.Attribute("Description") != null)
                                    {
                                        usePricingOveride.Description = priceoverride.Attribute("Description").Value;
                                    }
                                    else
                                    {                                                                           
                                        usePricingOveride.Description = part;
                                    }                                   



                                    // When no decrypted override exists, the raw Override
                                    // attribute is parsed. It must exist and be numeric, or this
                                    // throws.
                                    if (ov == string.Empty)
                                        usePricingOveride.Override = Convert.ToDouble(priceoverride.Attribute("Override").Value);
                                    else
                                    {                              
                                        usePricingOveride.Override = Convert.ToDouble(ov);

                                        if (checkPriceOverride == true)
                                        {
                                            double overrideToCheck = 0;
                                            try
                                            {
                                                if (lastpricingoverride.Count >= (x - 1))
                                                    overrideToCheck = lastpricingoverride[x].Override;
                                            }
                                            catch
                                            {
                                            }

                                            if (usePricingOveride.Override != overrideToCheck)
                                            {
                                                string message = String.Format("The Price Override in the KCD does not match the database. Update Price override with the value listing in the database?");
                                                MessageBoxResult result = MessageBox.Show(message, "Price Override Discrepancy", MessageBoxButton.YesNo, MessageBoxImage.Question);

                                                if (result == MessageBoxResult.Yes)
                                                {
                                                    MessageBox.Show(String.Format("The pricing override in the KCD file does not match the pricing override logged in the database. Setting the override amount from {0} to {1}", ov, overrideToCheck));
                                                    usePricingOveride.Override = overrideToCheck;
                                                }
                                            }
                                        }
                                    }


                                    // Percent follows the same rule: decrypted value first,
                                    // otherwise the raw attribute, which must be present.
                                    if (per == string.Empty)
                                    {
                                        usePricingOveride.Percent = Convert.ToDouble(priceoverride.Attribute("Percent").Value);                                        
                                    }
                                    else
                                    {                                       
                                        usePricingOveride.Percent = Convert.ToDouble(per);                                      
                                    }
                                        



                                    //Set PricingOverride List in DesignTab
                                    designTabInfoTemp.DT_Counts.PricingOverrides = new List<PlayDesignerData.PricingOverride> { usePricingOveride };

                                    x++;
                                }
                                
                            }

                        }

                    }


                    string projectPath = PurchaseManager.DataStructures.PDU.Instance.LocalApplicationDataPath;
                    string purchasesPath = projectPath + @"\PlayDesigner\SUPPORT\";
                    string libraryPath = purchasesPath + @"LIBRARY\";



                    foreach (XElement xe2 in compDetails)
                    {
                        string fname = xe2.Element("FileName").Value;


                        string revision = "0";
                        // The component is loaded from the local library only to take its
                        // revision. If it is missing, the revision stays "0".
                        Component2D tempComponent = Utilities.Utilities.LoadComponent2D(fname, libraryPath);
                        if (tempComponent != null)
                            revision = tempComponent.Revision;

                        // The indexer is used without a ContainsKey check, so a file name missing
                        // from the component dictionary throws here, before the later "cannot find
                        // the file" message is reached.
                        string fd = ComponentDataDictionary.Instance[fname].Family;
                        string temppath = string.Format(@"{0}Library\{1}\{2}\", purchasesPath, fd, fname);

                        //Get com properties
                        string am = xe2.Element("ActiveMount").Value;
                        // DesignHeight and ID are required elements. QtyOverride, Flag, FlagColor
                        // and NEPIPBOX are optional with defaults.
                        int dh = Convert.ToInt32(xe2.Element("DesignHeight").Value.ToString());
                        int qo = xe2.Element("QtyOverride") != null ? Convert.ToInt32(xe2.Element("QtyOverride").Value.ToString()) : 0;
                        Guid componentId = new Guid(xe2.Element("ID").Value);
                        string flag = xe2.Element("Flag") != null ? xe2.Element("Flag").Value : string.Empty;
                        string fcolor = xe2.Element("FlagColor") != null ? xe2.Element("FlagColor").Value : string.Empty;

                        string isNepipBOX = xe2.Element("NEPIPBOX") != null ? xe2.Element("NEPIPBOX").Value : "0";


                        ActiveMountEnum mt = ActiveMountEnum.NONE;

                        // An unrecognised mount string leaves the mount as NONE.
                        switch (am.ToUpper())
                        {
                            case "IN_GROUND":
                                mt = ActiveMountEnum.IN_GROUND;
                                break;
                            case "SURFACE_MOUNT":
                                mt = ActiveMountEnum.SURFACE_MOUNT;
                                break;
                            case "NONE":
                                mt = ActiveMountEnum.NONE;
                                break;
                        }

                        string pn = xe2.Element("PartNumber").Value.ToString();


                        //deal with renamed or combined part number file names
                        if (_MainWindow.ReplacementLogXML.ContainsKey(fname))
                        {
                            fname = _MainWindow.ReplacementLogXML[fname].NewFileName;
                        }



                        Component2D tmpComponent = new Component2D()
                        {
                            ID = componentId,
                            FileName = fname,
                            Flag = flag,
                            Revision = revision,
                            PartNumber = pn,
                            DesignHeight = dh,
                            QtyOverride = qo,
                            ActiveMount = mt
                        };



                        // Flagged components are grouped by structure number, so components from
                        // designs with the same structure number share one list.
                        if (tmpComponent.Flag != string.Empty)
                        {
                            if (!LinksAssociationTemp.ContainsKey(designTabInfoTemp.StructureNumber))
                            {
                                LinksAssociationTemp.Add(designTabInfoTemp.StructureNumber, new List<Component2D>() { tmpComponent });
                            }
                            else
                            {
                                LinksAssociationTemp[designTabInfoTemp.StructureNumber].Add(tmpComponent);
                            }
                        }

                        // An unreadable hex color falls back to black instead of stopping the
                        // load.
                        if(fcolor != string.Empty)
                        {
                            try
                            {
                                tmpComponent.FlagColor = Converter.GetBrushFromHexString(fcolor);
                            }
                            catch
                            {
                                tmpComponent.FlagColor = Brushes.Black;
                            }
                        }


                        #region Load Component PostLocationsIds

                        //Check for postlocation id in project. If found, load and overwrite new

                        XElement postLocations = xe2.Element("PostLocations");

                        if (postLocations != null)
                        {
                            List<Guid> guids = new List<Guid>();
                            foreach(XElement xe3 in postLocations.Elements("PostInformation"))
                            {
                                Guid guid = new Guid(xe3.Element("PostID").Value);
                                guids.Add(guid);
                            }

                            // Saved post IDs are applied by position, and only when their count
                            // equals the post locations of the new component. If the counts
                            // differ, the saved IDs are ignored and the component keeps its own.
                            if(guids.Count == tmpComponent.PostLocations.Count)
                            {
                                List<PostInformation> newPostLocs = new List<PostInformation>();

                                for(int i = 0; i < tmpComponent.PostLocations.Count; i++)
                                {
                                    PostInformation pst = tmpComponent.PostLocations[i];
                                    pst.PostID = guids[i];
                                    newPostLocs.Add(pst);
                                }

                                tmpComponent.PostLocations = newPostLocs;
                            }

                        }


                        #endregion



                        // A part number ending in "-NT" is kept exactly as saved. Any other part
                        // number is replaced by the current one from the component dictionary. pn
                        // must be at least three characters, or Substring throws.
                        if (DataStructures.ComponentDataDictionary.Instance.ContainsKey(fname) && pn.Substring(pn.Length - 3, 3) != "-NT")
                            tmpComponent.PartNumber = DataStructures.ComponentDataDictionary.Instance[fname].Partnumber;
                        else if (DataStructures.ComponentDataDictionary.Instance.ContainsKey(fname) && pn.Substring(pn.Length - 3, 3) == "-NT")
                            tmpComponent.PartNumber = pn;
                        else
                        {
                            // A component whose (possibly renamed) file name is not in the
                            // component dictionary is reported and skipped. By this point it may
                            // already have been added to the flagged-links list.
                            MessageBox.Show(String.Format("Cannot find the file: {0}. This KCD file contains invalid or discontinued files.", fname));
                            continue;
                        }

                        //Pull ColorOverrides from KCD
                        tmpComponent.ColorOverrides = new Dictionary<string, string>();

                        var xmlcolorOverides = xe2.Element("ColorOverrides");

                        if (xmlcolorOverides != null)
                        {
                            List<XElement> overridelist = xmlcolorOverides.Elements().ToList();

                            foreach (XElement color in overridelist)
                            {
                                string prefix = color.Attribute("Prefix").Value;
                                string override_color = color.Attribute("Color").Value;

                                // The first color override for a prefix wins, and later duplicates
                                // are dropped.
                                if (!tmpComponent.ColorOverrides.ContainsKey(prefix))
                                    tmpComponent.ColorOverrides.Add(prefix, override_color);
                            }

                            //Pull out MeshColors overrides and set (assumes probably coming from a SimpleGTIPlay mesh or earlier)
                            string meshOverideColor = string.Empty;
                            string meshOveridePrefix = string.Empty;
                            if(xe2.Element("MeshColors") != null)
                            {
                                if (xe2.Element("MeshColors").Attribute("BrushName") != null)
                                {
                                    meshOverideColor = xe2.Element("MeshColors").Attribute("BrushName").Value;                                  
                                }

                                if(xe2.Element("MeshColors").Attribute("Prefix") != null)
                                {
                                    meshOveridePrefix = xe2.Element("MeshColors").Attribute("Prefix").Value;
                                }

                                // A mesh color replaces an override only when its prefix already
                                // has one. It never adds a new prefix.
                                if(meshOveridePrefix != string.Empty && meshOverideColor != string.Empty && tmpComponent.ColorOverrides.ContainsKey(meshOveridePrefix))
                                {
                                    tmpComponent.ColorOverrides[meshOveridePrefix] = meshOverideColor;                                    
                                }
                            }
                        }

                        // Components are keyed by ID, so a repeated ID keeps the first occurrence.
                        if (!designTabInfoTemp.DesignTabComponentList.ContainsKey(tmpComponent.ID.ToString()))
                            designTabInfoTemp.DesignTabComponentList.Add(tmpComponent.ID.ToString(), tmpComponent);

                    }//end foreach component


                    List<Component2D> tmpTimberList = new List<Component2D>();
                    int tmpStringQty = 0;
                                        
                    foreach (KeyValuePair<string, Component2D> kvp in designTabInfoTemp.DesignTabComponentList)
                    {
                        // Border timbers saved as "540407" count their own quantity plus any
                        // quantity override. A "540407x5" entry counts as a fixed 5, whatever
                        // quantity it holds.
                        if (kvp.Value.PartNumber == "540407")
                        {
                            tmpStringQty += kvp.Value.Qty + kvp.Value.QtyOverride;
                            tmpTimberList.Add(kvp.Value);
                        }
                        else if (kvp.Value.PartNumber == "540407x5")
                        {
                            tmpStringQty += 5;
                            tmpTimberList.Add(kvp.Value);
                        }
                    }


                    // The timber entries are collected first and removed after the scan, because
                    // removing items from the dictionary while enumerating it throws.
                    if (tmpTimberList.Count() > 0)
                    {
                        foreach (Component2D tt in tmpTimberList)
                        {
                            designTabInfoTemp.DesignTabComponentList.Remove(tt.ID.ToString());
                        }

                        // All timber entries are replaced by one border component whose total
                        // quantity is Qty + QtyOverride = tmpStringQty. For example, timbers of
                        // 3+0 and 2+1 plus one "540407x5" give 11, stored as Qty 1 and QtyOverride
                        // 10.
                        Component2D border = new Component2D()
                        {
                            ID = Guid.NewGuid(),
                            ComponentName = "Border Timber w/ Stake",
                            FileName = "540400-BorderTimber_FemalePivot",
                            PartNumber = "540407",
                            Qty = 1,
                            QtyOverride = tmpStringQty - 1
                        };

                        designTabInfoTemp.DesignTabComponentList.Add(border.ID.ToString(), border);
                    }                 


                    //Counts



                    try
                    {
                        // All counts are read in one block. The first missing element or attribute
                        // stops the rest, and the values read before it are kept.
                        designTabInfoTemp.DT_Counts.CollarCount = Convert.ToInt32(xe.Element("StructureProperties").Attribute("CollarCount").Value);
                        designTabInfoTemp.DT_Counts.CollarCountR35 = xe.Element("StructureProperties").Attribute("CollarCountR35") != null ? Convert.ToInt32(xe.Element("StructureProperties").Attribute("CollarCountR35").Value) : 0;

                        // When the file has no R35 collar count or it is zero, the count is
                        // recalculated from the loaded components, and it is kept only if
                        // non-zero.
                        if(designTabInfoTemp.DT_Counts.CollarCountR35 == 0)
                        {
                            int temp = Utilities.Utilities.GetR35CollarsCountForDesignTab(_MainWindow, designTabInfoTemp);

                            if (temp != 0)
                                designTabInfoTemp.DT_Counts.CollarCountR35 = temp;

                        }
                        designTabInfoTemp.DT_Counts.DTD_HW2_Count = Convert.ToInt32(xe.Element("StructureProperties").Attribute("DTD_HW2_Count").Value);
                        designTabInfoTemp.DT_Counts.DTD_HW3_Count = Convert.ToInt32(xe.Element("StructureProperties").Attribute("DTD_HW3_Count").Value);
                        designTabInfoTemp.DT_Counts.ETE_HW_Count = Convert.ToInt32(xe.Element("StructureProperties").Attribute("ETE_HW_Count").Value);
                        designTabInfoTemp.DT_Counts.EHW = Convert.ToInt32(xe.Element("StructureProperties").Attribute("EHW").Value);
                        designTabInfoTemp.DT_Counts.EHW_Override = Convert.ToInt32(xe.Element("StructureProperties").Attribute("EHW_Override").Value);
                        designTabInfoTemp.DT_Counts.Powdercoat_Colors = Convert.ToInt32(xe.Element("ColorCounts").Attribute("Powdercoat_Colors").Value);
                        designTabInfoTemp.DT_Counts.PlayTuff_Colors = Convert.ToInt32(xe.Element("ColorCounts").Attribute("PlayTuff_Colors").Value);
                        designTabInfoTemp.DT_Counts.SystemType = xe.Element("StructureProperties").Attribute("SystemType").Value;
                        designTabInfoTemp.DT_Counts.ProductType = xe.Element("StructureProperties").Attribute("ProductType").Value;

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }



                    // Every design is keyed by its structure name plus the caller's timestamp,
                    // joined by '|'. Two designs with the same structure name in one file
                    // therefore produce the same key, and the second one falls to the
                    // alternate-key branch below.
                    string newheader = designTabInfoTemp.StructureName + "|" + timestamp;
                    designTabInfoTemp.Header = newheader;

                    // Designs are added only to the main window's pending purchase dictionary.
                    // Nothing is shown here.
                    if (!_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(newheader))
                        _MainWindow.PurchasesDesignTabDictionaryTemp.Add(newheader, designTabInfoTemp);
                    else
                    {
                        Thread.Sleep(100);


                        // The alternate key uses the server time fetched once before any design
                        // was read, not a fresh reading. So it is the same value for every design
                        // in this call.
                        string serverstampalt = serverstamp.ToString();
                        string newheaderalt = designTabInfoTemp.StructureName + "|" + serverstampalt;

                        bool looptilpassthrough = true;
                        // The loop exits only once the alternate header is absent from the
                        // dictionary, and the header never changes between passes. That alternate
                        // header is built from the single server time read at the top of the
                        // method.
                        do
                        {
                            if (!_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(newheaderalt))
                            {
                                _MainWindow.PurchasesDesignTabDictionaryTemp.Add(newheaderalt, designTabInfoTemp);
                                looptilpassthrough = false;
                            }


                        } while (looptilpassthrough);


                    }

                }//end foreach design tab

            }
        }

        #endregion

        #region Design Tabs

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
