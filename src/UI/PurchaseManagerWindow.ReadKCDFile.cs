/*
 * Reads a KCD project file, which is either plain XML or an encrypted file told apart by its first
 * five characters, and loads it into shared application state. Project-level values come from the
 * attributes of the root's ProjectProperties element and are copied into the ProjectProperties
 * singleton. Each DesignTab element becomes a DesignTabInformation holding tab properties, lock
 * state, colour scheme, price override line items, components and hardware counts. Components are
 * rebuilt with library data from ComponentDataDictionary, take their part numbers, post IDs, flags
 * and colour overrides from the file, and have border timber parts merged into one entry. Each
 * finished tab is stored in the main window's PurchasesDesignTabDictionaryTemp under its structure
 * name joined to the caller's timestamp, with the server time as a fallback suffix when that key
 * is taken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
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
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {      
        /// <summary>
        /// Load KCD file contents into projectproperties
        /// </summary>
        /// <param name="filename"></param>
        public void ReadKCDFile(string timestamp, string filename, bool loadData, bool saved)
        {

            // The SQL Server time is fetched once, before any parsing. It is the starting value of
            // the lock-date variable in each tab and the fallback header suffix when a tab's
            // timestamp key is already taken in PurchasesDesignTabDictionaryTemp.
            DateTime serverstamp = GALMELIN_Operations.GetSQLServerTime();

            // Maps a structure number to the components in that design tab that carry a non-empty
            // Flag. It is filled in the component loop below, one list per structure number.
            Dictionary<string, List<Component2D>> LinksAssociationTemp = new Dictionary<string, List<Component2D>>();

            StackPanel ActionMissingFilesTemp = new StackPanel();

            // Gates every write into the ProjectProperties singleton during the attribute pass
            // below. It is set to true here and not changed in this method.
            bool loadProjectProperties = true;


            // When the path does not exist, nothing happens. No exception is raised, no message is
            // shown and no shared state is touched.
            if (File.Exists(filename))
            {

                string kcdname = filename;
                // The extension test upper-cases the name first, so it ignores letter case. For
                // example, "plan.KCD" and "plan.kcd" are used as given, while "plan" becomes
                // "plan.kcd" for reading.
                if (!filename.ToUpper().Contains(".KCD"))
                    kcdname = filename + ".kcd";
         
                // Filled by one of the two branches below. Everything after that reads from this
                // document only.
                XDocument xmlDoc = null;

                // The file is read as text lines only to detect its format. If the list comes back
                // empty, lines[0] throws. A first line shorter than five characters makes
                // Substring throw ArgumentOutOfRangeException.
                List<string> lines = StringUtilities.ReadTxtListFromFile(kcdname);

                string header = lines[0].Substring(0, 5);

                // A plain XML file starts with the declaration "<?xml" and is loaded directly. Any
                // other start is treated as an encrypted file.
                if (header != "<?xml")
                {
                    // The file key is obtained by decrypting a stored value with
                    // GALMELIN_Quavivan.Salt. AES.DecryptKCDToMemory then turns the whole file
                    // into an XDocument with that key.
                    string key = Security.Decrypt("<encrypted-kcd-key>", GALMELIN_Quavivan.Salt);
                    xmlDoc = AES.DecryptKCDToMemory(kcdname, key);
                }
                else
                    xmlDoc = XDocument.Load(kcdname);


                // The root must contain a ProjectProperties element. Its child elements and its
                // attributes are each indexed by local name so that the lookups below can use
                // plain names such as "ProjectName".
                var xmlaProjectProperties = xmlDoc.Root.Element("ProjectProperties");

                IEnumerable<XElement> xmlProjectPropertiesChildren =
                  from elem in xmlaProjectProperties.Elements()
                  select elem;

                List<XElement> xmlProjectPropertiesChildrenList = xmlProjectPropertiesChildren.ToList();

                // ToDictionary throws ArgumentException when two children share a local name.
                // Duplicate elements under ProjectProperties therefore abort the whole read.
                Dictionary<string, XElement> xmlProjectPropertiesChildrenDictionary = xmlProjectPropertiesChildrenList.ToDictionary(p => p.Name.LocalName);

                IEnumerable<XAttribute> xmlProjectPropertiesAttributes =
                  from attrib in xmlaProjectProperties.Attributes()
                  select attrib;

                List<XAttribute> xmlProjectPropertiesAttributesList = xmlProjectPropertiesAttributes.ToList();

                // Attributes are keyed by local name as well, so any namespace prefix on an
                // attribute is ignored by the lookups that follow.
                Dictionary<string, XAttribute> xmlProjectPropertiesAttributesDictionary = xmlProjectPropertiesAttributesList.ToDictionary(p => p.Name.LocalName);

                //Get company name from projectproperties (elements or attributes)
                string companyName = string.Empty;

                // The steps below call Elements() and Attributes() on this value. A file without a
                // DealerInformation child under ProjectProperties therefore stops the read with an
                // exception.
                XElement dealerInformationElement = xmlProjectPropertiesChildrenDictionary.ContainsKey("DealerInformation") ? xmlProjectPropertiesChildrenDictionary["DealerInformation"] : null;

                Dictionary<string, XAttribute> dealerInfoAttributes = new Dictionary<string, XAttribute>();
                Dictionary<string, XElement> dealerInfoChildren = new Dictionary<string, XElement>();
         
                // CompanyName can appear as a child element or as an attribute of
                // DealerInformation. The attribute check runs second, so when both exist the
                // attribute value wins.
                if(dealerInformationElement.Elements().Count() > 0)
                {
                    dealerInfoChildren = dealerInformationElement.Elements().ToDictionary(p => p.Name.LocalName);
                    if (dealerInfoChildren.ContainsKey("CompanyName"))
                        companyName = dealerInfoChildren["CompanyName"].Value;
                }

                if (dealerInformationElement.Attributes().Count() > 0)
                {
                    dealerInfoAttributes = dealerInformationElement.Attributes().ToDictionary(p => p.Name.LocalName);
                    if (dealerInfoAttributes.ContainsKey("CompanyName"))
                        companyName = dealerInfoAttributes["CompanyName"].Value;
                }
               
                // Each local starts at empty, zero or false, so a value that is absent from the
                // file leaves a neutral result. Budget is parsed as a double, Zone as a bool and
                // the five SP_ values as ints.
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

                    // Each known attribute is copied into its local and, while
                    // loadProjectProperties is true, into the ProjectProperties singleton. An
                    // absent attribute leaves the singleton's existing value untouched rather than
                    // clearing it. A value from a previously loaded project can therefore survive
                    // for any property this file does not list.
                    if (xmlProjectPropertiesAttributesDictionary.ContainsKey("ProjectName"))
                    {
                        projectName = xmlProjectPropertiesAttributesDictionary["ProjectName"].Value;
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

                    // The Zone attribute sets ASTMUseZone. Convert.ToBoolean accepts "True" or
                    // "False" in any letter case and throws FormatException on anything else, for
                    // example "1".
                    if(xmlProjectPropertiesAttributesDictionary.ContainsKey("Zone"))
                    {
                        ASTMUseZone = Convert.ToBoolean(xmlProjectPropertiesAttributesDictionary["Zone"].Value);
                        if(loadProjectProperties)
                            PurchaseManager.DataStructures.ProjectProperties.Instance.ASTMUseZone = ASTMUseZone;
                    }

                    // Each of the five SP_ attributes feeds the field of SP_ADA_Counts with the
                    // same suffix. The value must be an integer string: "3" works, but "3.0" or ""
                    // throws FormatException.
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
                    // When ProjectProperties has child elements, every local is reassigned from
                    // the element with the same name. A local whose element is missing is reset to
                    // empty, zero or false. Either way this replaces what the attribute pass read,
                    // and nothing in this block writes to the singleton.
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


                // An XML element cannot repeat an attribute name, so this list holds zero or one
                // PurchaseID. ps stays empty when the root has none.
                List<XAttribute> psguid = psResult.ToList();
                string ps = string.Empty;
                if (psguid.Count == 1)
                    ps = psResult.First().Value.ToString();

                //Pull out Design tabs
                IEnumerable<XElement> designTabDetails =
                  from elem in xmlDoc.Root.Elements()
                  where elem.Name == "DesignTab"
                  select elem;

                // Only direct children of the root named DesignTab are processed, in document
                // order. Each one yields a single DesignTabInformation entry in the main window's
                // dictionary.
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

                    // The tab's children are indexed by position. The code below depends on the
                    // first child holding the tab properties and the second holding the lock data.
                    List<XElement> dtabDetailsList = dtabDetails.ToList();

                    //DesignTab properties
                    List<XAttribute> dtprops = dtabDetailsList[0].Attributes().ToList();
                    // The first child's attributes are copied into a map from attribute name to
                    // value. Attribute names are unique within an element, so Add cannot collide
                    // here.
                    Dictionary<string, string> dtpropsList = new Dictionary<string, string>();

                    foreach (XAttribute atb in dtprops)
                    {
                        dtpropsList.Add(atb.Name.ToString(), atb.Value);
                    }

                    // DrawnBy is the only tab property given a default, "---". AgeRange,
                    // StructureNumber, SystemType, ProductType, MountingType, UseZoneWidth and
                    // UseZoneLength must be present, or the indexers below throw
                    // KeyNotFoundException.
                    if (!dtpropsList.ContainsKey("DrawnBy"))
                    {
                        dtpropsList.Add("DrawnBy", "---");

                    }

                    // The second child element carries the lock data. Its first attribute is an
                    // encrypted value, and an optional second attribute is an encrypted closing
                    // time stamp.
                    List<XAttribute> colorsettingsProps = dtabDetailsList[1].Attributes().ToList();


                    designTabInfoTemp.AgeRange = dtpropsList["AgeRange"];
                    designTabInfoTemp.StructureNumber = dtpropsList["StructureNumber"];
                    designTabInfoTemp.DrawnBy = dtpropsList["DrawnBy"];
                    designTabInfoTemp.SystemType = dtpropsList["SystemType"];
                    designTabInfoTemp.ProductType = dtpropsList["ProductType"];

                    // SystemType is kept only for structures. Any ProductType other than
                    // "STRUCTURE", compared without regard to letter case, forces SystemType to
                    // "None".
                    if (designTabInfoTemp.ProductType.ToUpper() != "STRUCTURE")
                        designTabInfoTemp.SystemType = "None";

                    designTabInfoTemp.MountingType = dtpropsList["MountingType"];

                    string useZoneWidth = dtpropsList["UseZoneWidth"];
                    string useZoneLength = dtpropsList["UseZoneLength"];
                    // Use-zone sizes are rounded up to whole feet before formatting. For example,
                    // width "12.3" and length "8" give 13 and 8, so UseZone reads "13' x 8'".
                    // Non-numeric sizes throw FormatException.
                    double w = Math.Ceiling(Convert.ToDouble(useZoneWidth));
                    double l = Math.Ceiling(Convert.ToDouble(useZoneLength));

                    designTabInfoTemp.UseZone = string.Format("{0}' x {1}'", w,l);
                   

                    // Both values stay empty unless the lock data below is present and decrypts.
                    string lockedCode = string.Empty;
                    string timeStampDesignerClosed = string.Empty;

                    // Lock data is processed only when the first attribute of the second child is
                    // non-empty. Otherwise DesignLock and LockState are not assigned here and keep
                    // the values DesignTabInformation starts with.
                    if (colorsettingsProps[0].Value.ToString() != "")
                    {
                        // The key for the lock values is itself decrypted, using the PDU salt with
                        // a suffix appended. Both lock values are decrypted with this key, and
                        // only the text before the first '~' is kept from each.
                        string key = Security.Decrypt("<encrypted-lock-key>", DataStructures.PDU.Instance.Salt + "inc");
                        string temp = colorsettingsProps[0].Value;
                        string lockedCodeRaw = Security.Decrypt(temp, key);
                        string[] templockedCode = lockedCodeRaw.Split('~');
                        string templockedCode0 = templockedCode[0];

                        lockedCode = templockedCode0 != string.Empty ? StringUtilities.ConvertToCurrencyText(Convert.ToDouble(templockedCode0)) : StringUtilities.ConvertToCurrencyText(0);

                        string stampclose = string.Empty;

                        // The closing stamp is optional. When the second child has a single
                        // attribute, stampclose stays empty and the tab ends up Unlocked.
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


                        // dt starts at the method's server time but is overwritten by the parsed
                        // closing stamp before it is compared.
                        DateTime dt = serverstamp;

                        Boolean lockstate = false;

                        // The tab is locked while the closing time plus LockDuration days is at or
                        // after the server time, which is queried again here. For example, a tab
                        // closed 10 days ago with LockDuration 30 is Locked, and one closed 40
                        // days ago is Unlocked. A stamp that Convert.ToDateTime cannot parse is
                        // caught by the empty catch and leaves lockstate false.
                        try
                        {
                            if (timeStampDesignerClosed != string.Empty)
                            {
                                dt = Convert.ToDateTime(timeStampDesignerClosed);

                                lockstate = dt.AddDays(_MainWindow.LockDuration) >= GALMELIN_Operations.GetSQLServerTime();
                            }

                        }
                        catch
                        {

                        }


                        // DesignLock and LockState are always set together, so the flag and its
                        // display text agree.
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
                    // The structure name is taken from the DesignTab element's first attribute,
                    // whatever that attribute is called. The order of attributes in the file
                    // therefore matters. The name is also the first half of the tab's dictionary
                    // key.
                    designTabInfoTemp.StructureName = sn;
                    dtab++;


                    // The children of every ColorScheme element under the tab become
                    // ColorableItems. Each child's first attribute is read as the prefix and its
                    // last attribute as the colour value. A child with a single attribute uses
                    // that one value for both.
                    IEnumerable<XElement> designTabColorScheme =
                  from colorsetting in xe.Elements()
                  where colorsetting.Name == "ColorScheme"
                  select colorsetting;

                    foreach (XElement cs in designTabColorScheme.Elements())
                    {
                        string prefixString = cs.Attributes().First().Value;
                        string colorString = cs.Attributes().Last().Value;

                        ColorableItem ci = new ColorableItem()
                        {
                            Prefix = prefixString,
                            ColorValue = colorString
                        };

                        // When a prefix repeats, the first entry is kept and later ones are
                        // ignored.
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
                    // Elements returns a sequence, not a single element. pricingoverrides
                    // therefore covers every PriceOverrides child of the tab, and the Elements and
                    // Attributes calls below gather across all of them.
                    var pricingoverrides = xe.Elements("PriceOverrides");


                    if(pricingoverrides != null)
                    {
                        if(pricingoverrides.Elements("LineItem") != null)
                        {
                            // Price overrides are read only when at least one child exists under
                            // PriceOverrides. Tabs without any leave DT_Counts.PricingOverrides as
                            // DesignTabInformation sets it.
                            if(pricingoverrides.Elements().Count() > 0)
                            {
                                foreach (var attrib in pricingoverrides.Attributes())
                                {
                                    // The number of attributes decides the format. With more than
                                    // one attribute, Total, CostPercent and CostCode are each
                                    // decrypted on their own. With a single attribute, the older
                                    // layout packs all the values into one string.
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
                                        // In the old layout the attribute decrypts to a
                                        // '|'-separated list whose pieces are each decrypted
                                        // again. Positions 2, 3 and 4 hold the total, cost percent
                                        // and cost code. A list with fewer than five pieces throws
                                        // ArgumentOutOfRangeException.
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

                                // Each line item is added to the PricingOverrides list, so every
                                // line item remains on the design.
                                List<PlayDesignerData.PricingOverride> usePricingOverides = new List<PlayDesignerData.PricingOverride>();
                                // Each LineItem becomes one PricingOverride. DesignTab is set from
                                // the element's own name, which is "LineItem" for every entry.
                                foreach (var priceoverride in pricingoverrides.Elements("LineItem"))
                                {
                                    PlayDesignerData.PricingOverride usePricingOveride = new PlayDesignerData.PricingOverride()
                                    {
                                        DesignTab = priceoverride.Name.ToString()

                                    };

                                    // These hold the decrypted description, override and percent
                                    // texts. An empty text later means the raw attribute is used
                                    // instead.
                                    string part = string.Empty;
                                    string ov = string.Empty;
                                    string per = string.Empty;

                                    // A LineItem whose first attribute is named Data uses the
                                    // packed layout: decrypt it, split on '|', decrypt each piece,
                                    // and take positions 2, 3 and 4 as description, override and
                                    // percent. Otherwise Description, Override and Percent are
                                    // separate encrypted attributes, each of them optional.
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


                                    // If no decrypted description was produced, the raw
                                    // Description attribute is used as it stands. When neither
                                    // exists, Description gets the empty string.
                                    if(part == string.Empty && priceoverride.Attribute("Description") != null)
                                    {
                                        usePricingOveride.Description = priceoverride.Attribute("Description").Value;
                                    }
                                    else
                                    {                                                                           
                                        usePricingOveride.Description = part;
                                    }                                   



                                    // An empty decrypted override falls back to parsing the raw
                                    // Override attribute as a double. In that case the attribute
                                    // must exist and hold a number, or the read stops.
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


                                    // Percent follows the same rule: the decrypted text when there
                                    // is one, otherwise the raw Percent attribute parsed as a
                                    // double.
                                    if (per == string.Empty)
                                    {
                                        usePricingOveride.Percent = Convert.ToDouble(priceoverride.Attribute("Percent").Value);                                        
                                    }
                                    else
                                    {                                       
                                        usePricingOveride.Percent = Convert.ToDouble(per);                                      
                                    }
                                        



                                    //Set PricingOverride List in DesignTab
                                    usePricingOverides.Add(usePricingOveride);
                                    // The same list object is assigned on every pass. After the
                                    // loop, DT_Counts.PricingOverrides holds every line item in
                                    // file order; for example, three LineItems give three entries.
                                    designTabInfoTemp.DT_Counts.PricingOverrides = usePricingOverides;

                                    x++;
                                }
                                
                            }

                        }

                    }


                    // Library components are looked up under the local application data path, in
                    // PlayDesigner\SUPPORT\LIBRARY\.
                    string projectPath = PurchaseManager.DataStructures.PDU.Instance.LocalApplicationDataPath;
                    string purchasesPath = projectPath + @"\PlayDesigner\SUPPORT\";
                    string libraryPath = purchasesPath + @"LIBRARY\";



                    // Each Component2D element needs FileName, ActiveMount, DesignHeight, ID and
                    // PartNumber children. A missing one throws NullReferenceException, and an ID
                    // that is not a valid GUID throws FormatException. Either one stops the whole
                    // read, including any later tabs.
                    foreach (XElement xe2 in compDetails)
                    {
                        string fname = xe2.Element("FileName").Value;


                        string revision = "0";
                        // Revision is taken from the library copy of the component and defaults to
                        // "0" when LoadComponent2D returns null. The KCD file itself supplies no
                        // revision.
                        Component2D tempComponent = Utilities.Utilities.LoadComponent2D(fname, libraryPath);
                        if (tempComponent != null)
                            revision = tempComponent.Revision;

                        // The family lookup, like the revision lookup, uses the file name exactly
                        // as written in the KCD, before the replacement step below.
                        string fd = ComponentDataDictionary.Instance[fname].Family;
                        string temppath = string.Format(@"{0}Library\{1}\{2}\", purchasesPath, fd, fname);

                        //Get com properties
                        string am = xe2.Element("ActiveMount").Value;
                        int dh = Convert.ToInt32(xe2.Element("DesignHeight").Value.ToString());
                        // QtyOverride is optional and defaults to 0. DesignHeight has no default
                        // and must parse as an integer.
                        int qo = xe2.Element("QtyOverride") != null ? Convert.ToInt32(xe2.Element("QtyOverride").Value.ToString()) : 0;
                        Guid componentId = new Guid(xe2.Element("ID").Value);
                        // Flag and FlagColor are optional and default to empty, which means no
                        // link grouping and no flag brush.
                        string flag = xe2.Element("Flag") != null ? xe2.Element("Flag").Value : string.Empty;
                        string fcolor = xe2.Element("FlagColor") != null ? xe2.Element("FlagColor").Value : string.Empty;

                        string isNepipBOX = xe2.Element("NEPIPBOX") != null ? xe2.Element("NEPIPBOX").Value : "0";


                        ActiveMountEnum mt = ActiveMountEnum.NONE;

                        // The mount match ignores letter case. Any value other than IN_GROUND or
                        // SURFACE_MOUNT leaves ActiveMount as NONE.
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

                        // The part number from the file is kept here so the "-NT" check below can
                        // decide whether it survives.
                        string pn = xe2.Element("PartNumber").Value.ToString();


                        //deal with renamed or combined part number file names
                        if (_MainWindow.ReplacementLogXML.ContainsKey(fname))
                        {
                            // A file name listed in ReplacementLogXML is swapped for its
                            // NewFileName. The stored FileName and the ComponentDataDictionary
                            // checks below use the replacement name.
                            fname = _MainWindow.ReplacementLogXML[fname].NewFileName;
                        }



                        // Only ID, FileName, Flag, Revision, PartNumber, DesignHeight, QtyOverride
                        // and ActiveMount are set from the file here. Qty, PostLocations and the
                        // other members keep what the Component2D constructor gives them.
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



                        // Flagged components are grouped by the tab's StructureNumber. A new list
                        // is created for the first flagged component of a structure, and later
                        // ones are appended to it.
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

                        // A FlagColor that Converter.GetBrushFromHexString cannot turn into a
                        // brush falls back to black instead of aborting the load.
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

                        // Saved post IDs are applied by position: the i-th PostID goes to the i-th
                        // post location, and only when the counts match. For example, four saved
                        // IDs on a component with four post locations are all applied. Three saved
                        // IDs leave all four post locations unchanged.
                        if (postLocations != null)
                        {
                            List<Guid> guids = new List<Guid>();
                            foreach(XElement xe3 in postLocations.Elements("PostInformation"))
                            {
                                // Each PostInformation child must contain a PostID holding a valid
                                // GUID, or the read stops with an exception.
                                Guid guid = new Guid(xe3.Element("PostID").Value);
                                guids.Add(guid);
                            }

                            if(guids.Count == tmpComponent.PostLocations.Count)
                            {
                                List<PostInformation> newPostLocs = new List<PostInformation>();

                                // Each existing PostInformation gets its PostID set and is
                                // collected into a new list, which then replaces PostLocations as
                                // a whole.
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



                        // A part number ending in "-NT" keeps the value from the file. Any other
                        // part number is replaced by the current Partnumber in
                        // ComponentDataDictionary. A file name the dictionary does not know shows
                        // a message and skips the component through continue, so it is left out of
                        // the tab. Substring needs the part number to have at least three
                        // characters.
                        if (DataStructures.ComponentDataDictionary.Instance.ContainsKey(fname) && pn.Substring(pn.Length - 3, 3) != "-NT")
                            tmpComponent.PartNumber = DataStructures.ComponentDataDictionary.Instance[fname].Partnumber;
                        else if (DataStructures.ComponentDataDictionary.Instance.ContainsKey(fname) && pn.Substring(pn.Length - 3, 3) == "-NT")
                            tmpComponent.PartNumber = pn;
                        else
                        {
                            MessageBox.Show(String.Format("Cannot find the file: {0}. This KCD file contains invalid or discontinued files.", fname));
                            continue;
                        }

                        //Pull ColorOverrides from KCD
                        tmpComponent.ColorOverrides = new Dictionary<string, string>();

                        // Each ColorOverrides child gives a Prefix attribute and a Color
                        // attribute, and both are required. The first colour seen for a prefix
                        // wins.
                        var xmlcolorOverides = xe2.Element("ColorOverrides");

                        if (xmlcolorOverides != null)
                        {
                            List<XElement> overridelist = xmlcolorOverides.Elements().ToList();

                            foreach (XElement color in overridelist)
                            {
                                string prefix = color.Attribute("Prefix").Value;
                                string override_color = color.Attribute("Color").Value;

                                if (!tmpComponent.ColorOverrides.ContainsKey(prefix))
                                    tmpComponent.ColorOverrides.Add(prefix, override_color);
                            }

                            //Pull out MeshColors overrides and set (assumes probably coming from a SimpleGTIPlay mesh or earlier)
                            string meshOverideColor = string.Empty;
                            string meshOveridePrefix = string.Empty;
                            // MeshColors is checked only when ColorOverrides exists, and it can
                            // only replace the colour of a prefix already present. For example,
                            // Prefix "A" with BrushName "Red" changes an existing "A" entry, and
                            // it is ignored if "A" was not listed.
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

                                if(meshOveridePrefix != string.Empty && meshOverideColor != string.Empty && tmpComponent.ColorOverrides.ContainsKey(meshOveridePrefix))
                                {
                                    tmpComponent.ColorOverrides[meshOveridePrefix] = meshOverideColor;                                    
                                }
                            }
                        }

                        // Components are keyed by their ID string. A repeated ID keeps the first
                        // component and drops the later one.
                        if (!designTabInfoTemp.DesignTabComponentList.ContainsKey(tmpComponent.ID.ToString()))
                            designTabInfoTemp.DesignTabComponentList.Add(tmpComponent.ID.ToString(), tmpComponent);

                    }//end foreach component


                    // Border timber parts are merged into one entry. Each "540407" part adds its
                    // Qty plus QtyOverride, and each "540407x5" part adds 5. For example, one
                    // "540407" with Qty 1 and QtyOverride 2 plus one "540407x5" gives a total of
                    // 8.
                    List<Component2D> tmpTimberList = new List<Component2D>();
                    int tmpStringQty = 0;
                                        
                    foreach (KeyValuePair<string, Component2D> kvp in designTabInfoTemp.DesignTabComponentList)
                    {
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


                    // The matched parts are replaced by a single "540407" component with Qty 1 and
                    // a QtyOverride one less than the total, so Qty plus QtyOverride equals the
                    // summed count. With a total of 8, the new entry has QtyOverride 7.
                    if (tmpTimberList.Count() > 0)
                    {
                        // Removal runs in its own loop because a Dictionary cannot be changed
                        // while it is being enumerated.
                        foreach (Component2D tt in tmpTimberList)
                        {
                            designTabInfoTemp.DesignTabComponentList.Remove(tt.ID.ToString());
                        }

                        // The merged component gets a fresh GUID, so its key cannot clash with any
                        // of the removed entries.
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
                        // All counts come from attributes of StructureProperties and ColorCounts.
                        // The first missing or non-numeric value throws, and the catch only writes
                        // the message to the console. Counts assigned before the failure stay set,
                        // and the rest keep their defaults.
                        designTabInfoTemp.DT_Counts.CollarCount = Convert.ToInt32(xe.Element("StructureProperties").Attribute("CollarCount").Value);
                        designTabInfoTemp.DT_Counts.CollarCountR35 = xe.Element("StructureProperties").Attribute("CollarCountR35") != null ? Convert.ToInt32(xe.Element("StructureProperties").Attribute("CollarCountR35").Value) : 0;

                        // A missing or zero CollarCountR35 is recomputed from the tab by
                        // GetR35CollarsCountForDesignTab. That call sees the component list built
                        // above, including the merged border timber. A computed zero leaves the
                        // count at 0.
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
                        // SystemType and ProductType in DT_Counts come straight from
                        // StructureProperties, without the "None" rule applied to the tab's own
                        // SystemType above.
                        designTabInfoTemp.DT_Counts.SystemType = xe.Element("StructureProperties").Attribute("SystemType").Value;
                        designTabInfoTemp.DT_Counts.ProductType = xe.Element("StructureProperties").Attribute("ProductType").Value;

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }



                    // The dictionary key, which is also stored as Header, is the structure name
                    // and the caller's timestamp joined by '|', for example "Tower A|T1".
                    string newheader = designTabInfoTemp.StructureName + "|" + timestamp;
                    designTabInfoTemp.Header = newheader;

                    if (!_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(newheader))
                        _MainWindow.PurchasesDesignTabDictionaryTemp.Add(newheader, designTabInfoTemp);
                    else
                    {
                        // When that key is already taken, the tab is stored under the structure
                        // name joined to the server time read at the start of the method.
                        Thread.Sleep(100);


                        string serverstampalt = serverstamp.ToString();
                        string newheaderalt = designTabInfoTemp.StructureName + "|" + serverstampalt;

                        bool looptilpassthrough = true;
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
    }
}
