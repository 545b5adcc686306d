/*
 * Loads a KCD project file into the form. The file is read as plain XML when its first line starts
 * with "<?xml", and is decrypted into an XDocument otherwise. Project, delivery and installation
 * properties are copied into the shared ProjectProperties singleton at once, and into the form's
 * controls only when the user agrees or no prompt is needed. Each DesignTab element then becomes a
 * DesignTabInformation holding recipe values, lock state, counts, pricing overrides and 2D
 * components, and gets a thumbnail card in DesignTabImagesWp. Across calls the method shares _xKCD
 * (the master document), KCDStructureIndex (structure numbers per file name) and
 * _DesignTabDictionary (tabs keyed "name|number").
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;


using GraphicsHelper;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm1.xaml
    /// </summary>
    public partial class DesignServicesForm1 : Window
    {
        /// <summary>
        /// Returns true once every design tab has been processed. Returns false for a missing or
        /// empty file, or when an exception reaches the outer catch. In that case, cards and
        /// dictionary entries added for earlier tabs stay in place. The filename argument, exactly
        /// as passed, is the key used in KCDStructureIndex and in DesignTabData.KCDFilename. When
        /// silent is true, the overwrite prompt is skipped and the file's project values are
        /// applied.
        /// </summary>
        public bool ReadKCDFile(string filename, bool silent)
        {
            // A zero-length file is rejected here, before any reading, so lines[0] below is only
            // reached for a file with content.
            if (File.Exists(filename) && new FileInfo(filename).Length > 0)
            {
                try
                {
                    #region KCD HERMETIC
                    string fn = filename;
                    // The ".KCD" test is case-insensitive because the name is upper-cased first.
                    // For example, "Park1" becomes "Park1.kcd", while "Park1.KCD" is kept as it
                    // is.
                    if (!filename.ToUpper().Contains(".KCD")) fn = filename + ".kcd";
                    XDocument xDoc = null;
                    List<string> lines = StringUtilities.ReadTxtListFromFile(fn);
                    // Only the first five characters of the first line decide the format. A first
                    // line shorter than five characters makes Substring throw, and the outer catch
                    // then returns false.
                    string xml = lines[0].Substring(0, 5);
                    if(xml != "<?xml")
                    {
                        // The key for AES.DecryptKCDToMemory is itself produced by
                        // Security.Decrypt, using the salt held by GALMELIN_Quavivan. The two
                        // calls must stay in this order.
                        var decodedKCD = Security.Decrypt("ENCRYPTED_KCD_KEY_PLACEHOLDER", Utilities.GALMELIN_Quavivan.Salt);
                        xDoc = AES.DecryptKCDToMemory(filename, decodedKCD);
                    }
                    else xDoc = XDocument.Load(fn);
                    // The entry is created before any tab is read, so the structure-number
                    // bookkeeping inside the tab loop can index KCDStructureIndex[filename]
                    // without a further check. Loading the same file again reuses its existing
                    // list.
                    if (!KCDStructureIndex.ContainsKey(filename)) KCDStructureIndex.Add(filename, new List<string>());
                    XElement genOut = xDoc.Root.Element("GeneralOutput");

                    // The version stays "Unknown" whenever GeneralOutput, its first child or the
                    // PlayDesignerVersion attribute is missing, because the try below swallows the
                    // resulting exception.
                    string DesignToolVersion = "Unknown";
                    try
                    {
                        var xElements2 = from elem in genOut.Elements()
                                         select elem;
                        List<XElement> xElementsList2 = xElements2.ToList();
                        XElement item = xElementsList2[0];
                        // Every "PurchaseManager" in the version text is replaced with "PM_". For
                        // example, "PurchaseManager 5.2" becomes "PM_ 5.2". The result is stamped
                        // on each DesignTabInformation and DesignTabData built below.
                        DesignToolVersion = item.Attribute("PlayDesignerVersion").Value.Replace("PurchaseManager", "PM_");
                    }
                    catch { }

                    // ProjectProperties is required. If it is absent, projProps is null, the next
                    // query throws outside any inner try, and the method returns false.
                    XElement projProps = xDoc.Root.Element("ProjectProperties");
                    var xElements = from elem in projProps.Elements()
                                    select elem;
                    List<XElement> xElementsList = xElements.ToList();

                    var xAttributes = from attrib in projProps.Attributes()
                                      select attrib;
                    List<XAttribute> xAttributesList = xAttributes.ToList();

                    // Attribute names on one XML element are unique, so ToDictionary cannot meet a
                    // duplicate key here.
                    Dictionary<string, XAttribute> xAttributesDictionary = xAttributesList.ToDictionary(p => p.Name.ToString());

                    //basic experience
                    string projectName = string.Empty;
                    string projectNumber = string.Empty;
                    string projectType = string.Empty;
                    string salesOriginID = string.Empty;
                    string projectContract = string.Empty;
                    string requestType = string.Empty;
                    string budget = string.Empty;
                    string salesRespFirstName = string.Empty;
                    string salesRespLastName = string.Empty;
                    //delivery location
                    string KCD_DeliveryLocationName = string.Empty;
                    string KCD_DeliveryStreetAddress = string.Empty;
                    string KCD_DeliveryStreetAddress2 = string.Empty;
                    string KCD_DeliveryCity = string.Empty;
                    string KCD_DeliveryState = string.Empty;
                    string KCD_DeliveryZip = string.Empty;
                    string KCD_DeliveryCountry = string.Empty;
                    //install location
                    string KCD_InstallLocationName = string.Empty;
                    string KCD_InstallStreetAddress = string.Empty;
                    string KCD_InstallStreetAddress2 = string.Empty;
                    string KCD_InstallCity = string.Empty;
                    string KCD_InstallState = string.Empty;
                    string KCD_InstallZip = string.Empty;
                    string KCD_InstallCountry = string.Empty;
                    // Each attribute is optional, and a missing one leaves its empty default. Zone
                    // is read last, so a Zone value that Convert.ToBoolean rejects only skips the
                    // ProjectStandardCb update. The catch then keeps everything read before it.
                    try
                    {
                        if (xAttributesDictionary.ContainsKey("ProjectName"))
                            projectName = xAttributesDictionary["ProjectName"].Value;
                        if (xAttributesDictionary.ContainsKey("ProjectNumber"))
                            projectNumber = xAttributesDictionary["ProjectNumber"].Value;
                        if (xAttributesDictionary.ContainsKey("AccountNum"))
                            _RepAccountNum = xAttributesDictionary["AccountNum"].Value;
                        if (xAttributesDictionary.ContainsKey("ProjectType"))
                        {
                            projectType = xAttributesDictionary["ProjectType"].Value;
                        }
                        if (xAttributesDictionary.ContainsKey("SalesOriginId"))
                        {
                            salesOriginID = xAttributesDictionary["SalesOriginId"].Value;
                        }
                        if (xAttributesDictionary.ContainsKey("Contract"))
                        {
                            projectContract = xAttributesDictionary["Contract"].Value;
                            // An empty Contract attribute becomes "None", so the later combo box
                            // lookup searches for "None" rather than for an empty string. When the
                            // attribute is absent, projectContract stays empty.
                            if (projectContract == string.Empty)
                                projectContract = "None";
                        }
                        if (xAttributesDictionary.ContainsKey("RequestType"))
                        {
                            requestType = xAttributesDictionary["RequestType"].Value;
                        }
                        if (xAttributesDictionary.ContainsKey("Budget"))
                            budget = xAttributesDictionary["Budget"].Value;
                        if (xAttributesDictionary.ContainsKey("SalesResponsibleFirstName"))
                            salesRespFirstName = xAttributesDictionary["SalesResponsibleFirstName"].Value;
                        if (xAttributesDictionary.ContainsKey("SalesResponsibleLastName"))
                            salesRespLastName = xAttributesDictionary["SalesResponsibleLastName"].Value;
                        if (xAttributesDictionary.ContainsKey("Zone"))
                        {
                            // Convert.ToBoolean accepts "True" or "False" in any letter case. True
                            // selects the first ProjectStandardCb item and false the second.
                            bool isZone = Convert.ToBoolean(xAttributesDictionary["Zone"].Value);
                            if (isZone)
                                ProjectStandardCb.SelectedIndex = 0;
                            else
                                ProjectStandardCb.SelectedIndex = 1;
                        }
                    }
                    catch { }

                    
                    try
                    {
                        // A missing Shipping element leaves shipping null. The first Attribute
                        // call then throws, and the catch leaves every delivery field empty. Each
                        // value goes to ProjectProperties.Instance first and is then copied to the
                        // local, so the singleton changes whatever the user answers later.
                        XElement shipping = projProps.Element("Shipping");
                        if (shipping.Attribute("Name") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryLocationName =shipping.Attribute("Name").Value;
                            KCD_DeliveryLocationName = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryLocationName;
                        }
                        if (shipping.Attribute("StreetAddress") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress = shipping.Attribute("StreetAddress").Value;
                            KCD_DeliveryStreetAddress = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress;
                        }

                        if (shipping.Attribute("StreetAddress2") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress2 = shipping.Attribute("StreetAddress2").Value;
                            KCD_DeliveryStreetAddress2 = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress2;
                        }

                        if (shipping.Attribute("City") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCity = shipping.Attribute("City").Value;
                            KCD_DeliveryCity = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCity;
                        }
                        if (shipping.Attribute("State") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryState = shipping.Attribute("State").Value;
                            KCD_DeliveryState = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryState;
                        }
                        if (shipping.Attribute("Zip") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryZip = shipping.Attribute("Zip").Value;
                            KCD_DeliveryZip = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryZip;
                        }
                        if (shipping.Attribute("Country") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCountry = shipping.Attribute("Country").Value;
                            KCD_DeliveryCountry = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCountry;
                        }
                    }
                    catch { }

                    // The Installation element is looked up outside the try, but a null result
                    // only fails inside it. In that case all installation fields stay empty, just
                    // as for Shipping.
                    XElement install = projProps.Element("Installation");

                    try
                    {
                        // Each installation attribute follows the delivery pattern. It is written
                        // to the shared ProjectProperties singleton and mirrored into a local that
                        // feeds the form only on a Yes result.
                        if (install.Attribute("Name") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallLocationName = install.Attribute("Name").Value;
                            KCD_InstallLocationName = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallLocationName;
                        }
                        if (install.Attribute("StreetAddress") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress = install.Attribute("StreetAddress").Value;
                            KCD_InstallStreetAddress = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress;
                        }
                        if (install.Attribute("StreetAddress2") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress2 = install.Attribute("StreetAddress2").Value;
                            KCD_InstallStreetAddress2 = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress2;
                        }
                        if (install.Attribute("City") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCity = install.Attribute("City").Value;
                            KCD_InstallCity = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCity;
                        }
                        if (install.Attribute("State") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallState = install.Attribute("State").Value;
                            KCD_InstallState = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallState;
                        }
                        if (install.Attribute("Zip") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallZip = install.Attribute("Zip").Value;
                            KCD_InstallZip = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallZip;
                        }
                        if (install.Attribute("Country") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCountry = install.Attribute("Country").Value;
                            KCD_InstallCountry = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCountry;
                        }
                    }
                    catch { }

                    // The result starts as Yes, so the form is filled without asking unless all
                    // six project controls already hold values and silent is false. For example,
                    // an empty ProjectNameTb means the file's values overwrite the form with no
                    // prompt.
                    MessageBoxResult result = MessageBoxResult.Yes;
                    if ( ProjectNameTb.Text != string.Empty &&
                        ProjectNumberTb.Text != string.Empty &&
                        RetailBudgetTb.Text != string.Empty &&
                        ProjectTypeCb.SelectedIndex != -1 &&
                        RequestTypeCb.SelectedIndex != -1 &&
                        PurchaseContractCb.SelectedIndex != - 1)
                    {
                        if(!silent)
                        {
                            string PN_Message_string = string.Format("Read the Project Information, Custom Views, Underlay\nand Output Documents from the KCD file?\n[{0}]", filename);
                            result = MessageBox.Show(PN_Message_string, "Read KCD Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        }
                        
                    }
                    
                    // On Yes, every project and address control is overwritten. A value missing
                    // from the file sets its control to an empty string and does not keep the old
                    // text.
                    if (result == MessageBoxResult.Yes)
                    {
                        ProjectNameTb.Text = projectName;
                        ProjectNumberTb.Text = projectNumber;
                        // A value that matches no item can leave the combo box with SelectedIndex
                        // -1, meaning nothing is selected in WPF. The visibility step below checks
                        // for this.
                        ProjectTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(projectType, ProjectTypeCb);
                        RequestTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(requestType, RequestTypeCb);
                        if (RequestTypeCb.SelectedIndex != -1)
                        {
                            // Both stacks are hidden first, and then at most one is shown again.
                            // The comparison is upper-cased, so "Option" and "PHASE" match in any
                            // letter case. A request type that matches no item leaves both stacks
                            // as they were.
                            OptionCbStack.Visibility = Visibility.Hidden;
                            PhaseCbStack.Visibility = Visibility.Hidden;

                            if (requestType.ToUpper() == "OPTION")
                                OptionCbStack.Visibility = Visibility.Visible;

                            if (requestType.ToUpper() == "PHASE")
                                PhaseCbStack.Visibility = Visibility.Visible;
                        }
                        PurchaseContractCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(projectContract, PurchaseContractCb);
                        RetailBudgetTb.Text = budget;
                        SalesResponsibleFirstNameTb.Text = salesRespFirstName;
                        SalesResponsibleLastNameTb.Text = salesRespLastName;
                        DeliveryLocationNameTb.Text = KCD_DeliveryLocationName;
                        DeliveryAddressLine1Tb.Text = KCD_DeliveryStreetAddress;
                        DeliveryAddressLine2Tb.Text = KCD_DeliveryStreetAddress2;
                        DeliveryCityTb.Text = KCD_DeliveryCity;
                        DeliveryStateTb.Text = KCD_DeliveryState;
                        DeliveryZipTb.Text = KCD_DeliveryZip;
                        DeliveryCountryTb.Text = KCD_DeliveryCountry;
                        InstallLocationNameTb.Text = KCD_InstallLocationName;
                        InstallAddressLine1Tb.Text = KCD_InstallStreetAddress;
                        InstallAddressLine2Tb.Text = KCD_InstallStreetAddress2;
                        InstallCityTb.Text = KCD_InstallCity;
                        InstallStateTb.Text = KCD_InstallState;
                        InstallZipTb.Text = KCD_InstallZip;
                        InstallCountryTb.Text = KCD_InstallCountry;

                        // These four sections are kept from this file's document for later use. A
                        // later call with a Yes result replaces them with that file's sections.
                        _ClientLetter = xDoc.Root.Element("ClientLetter");
                        _Underlay = xDoc.Root.Element("Underlay");
                        _Custom3DViews = xDoc.Root.Element("Custom3DViews");
                        _GeneralOutput = xDoc.Root.Element("GeneralOutput");
                    }
                    else
                    {
                        // On No, the sections are cleared. The design tabs below are still loaded
                        // and registered whatever the user answered.
                        _ClientLetter = null;
                        _Underlay = null;
                        _Custom3DViews = null;
                        _GeneralOutput = null;
                    }


                    //load structures
                    bool loadKCDInfo = false;
                    // The first file loaded becomes the master document. Later files set
                    // loadKCDInfo to true, so their design tabs are appended to it.
                    if (_xKCD == null)
                    {
                        // The XDocument object itself becomes the master, so tabs appended from
                        // later files are added to this same tree.
                        _xKCD = xDoc;
                        loadKCDInfo = false;
                    }
                    else
                    {
                        loadKCDInfo = true;
                    }

                    bool loadStructures = true;
                    if (loadStructures)
                    {
                        // Only direct children of the root named DesignTab are taken. Nested
                        // elements with that name are ignored.
                        IEnumerable<XElement> designTabElements = xDoc.Root.Elements().Where(
                        elem => elem.Name == "DesignTab");

                        // The list is built before appending. XContainer.Add copies an element
                        // that already has a parent, so the master receives copies, while the loop
                        // below still reads this file's own elements.
                        List<XElement> list = designTabElements.ToList();


                        if (loadKCDInfo)
                        {
                            foreach (XElement designTab in list)
                                _xKCD.Root.Add(designTab);

                            loadKCDInfo = false;
                        }

                        int designTabIndex = 0;

                        foreach (XElement designTab in list)
                        {

                            IEnumerable<XElement> designTabChildElements = from elem in designTab.Elements()
                                                                           select elem;

                            // The version read from GeneralOutput is stored on every tab of this
                            // file.
                            DesignTabInformation dTab = new DesignTabInformation()
                            {
                                PlayDesignerVer = DesignToolVersion
                            };

                            List<XElement> properties = designTabChildElements.ToList();

                            bool loadRecipeProperties = true;
                            if (loadRecipeProperties)
                            {
                                // The first child element of the DesignTab is taken as the recipe,
                                // and its attributes become the lookup dictionary. A DesignTab
                                // with no children throws here, and the whole load returns false.
                                List<XAttribute> recipeAttributes = properties[0].Attributes().ToList();
                                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                                foreach (XAttribute prop in recipeAttributes)
                                {
                                    dictionary.Add(prop.Name.ToString(), prop.Value);
                                }

                                // DrawnBy is the only recipe value with a default. AgeRange,
                                // StructureNumber, SystemType, ProductType, MountingType,
                                // UseZoneWidth and UseZoneLength are read by indexer below, so a
                                // missing one throws KeyNotFoundException and the method returns
                                // false.
                                if (!dictionary.ContainsKey("DrawnBy"))
                                {
                                    dictionary.Add("DrawnBy", "---");
                                }

                                XElement designLock = null;
                                // The first child named DesignLock in any letter case is used. If
                                // there is none, designLockAttibs stays empty and the tab remains
                                // unlocked.
                                foreach (XElement xElement in properties)
                                    if (xElement.Name.ToString().ToUpper() == "DESIGNLOCK")
                                    {
                                        designLock = xElement;
                                        break;
                                    }

                                List<XAttribute> designLockAttibs = new List<XAttribute>();
                                if (designLock != null)
                                {
                                    designLockAttibs = designLock.Attributes().ToList();
                                    dTab.DesignLockElement = designLock;
                                }


                                dTab.AgeRange = dictionary["AgeRange"];

                                dTab.StructureNumber = dictionary["StructureNumber"];
                                // The structure name is the value of the DesignTab's first
                                // attribute, whatever that attribute is called.
                                dTab.StructureName = designTab.Attributes().First().Value;

                                // Each structure number is recorded once per file, even when
                                // several tabs in the file share it.
                                if (!KCDStructureIndex[filename].Contains(dTab.StructureNumber))
                                    KCDStructureIndex[filename].Add(dTab.StructureNumber);

                                dTab.DrawnBy = dictionary["DrawnBy"];
                                dTab.SystemType = dictionary["SystemType"];
                                dTab.ProductType = dictionary["ProductType"];
                                // Any product type other than "STRUCTURE" (in any letter case)
                                // forces SystemType to "None". For example, ProductType "Fence"
                                // with SystemType "Modular" ends up as "None".
                                if (dTab.ProductType.ToUpper() != "STRUCTURE")
                                    dTab.SystemType = "None";

                                dTab.MountingType = dictionary["MountingType"];
                                string width = dictionary["UseZoneWidth"];
                                string height = dictionary["UseZoneLength"];

                                // Both dimensions are parsed with the current culture and rounded
                                // up to whole feet. For example, width "32.4" and length "40" give
                                // "33' x 40'". The DesignTabData step later splits this text on
                                // 'x' to get the numbers back.
                                double explicitWidth = Math.Ceiling(Convert.ToDouble(width));
                                double explicitHeight = Math.Ceiling(Convert.ToDouble(height));

                                dTab.UseZone = string.Format("{0}' x {1}'", explicitWidth, explicitHeight);

                                string idDecrypted = string.Empty;
                                string unlockDate = string.Empty;
                                // The lock is evaluated only when DesignLock has at least one
                                // attribute and the first one is not empty. A failure anywhere
                                // inside the try leaves the tab unlocked.
                                if (designLockAttibs.Count > 0 &&
                                    designLockAttibs[0].Value.ToString() != "")
                                {
                                    try
                                    {
                                        // The lock values are decrypted with a key that is itself
                                        // decrypted using PDU.Instance.Salt followed by "inc".
                                        string decryptionIdKey = Security.Decrypt("ENCRYPTED_LOCK_KEY_PLACEHOLDER", PDU.Instance.Salt + "inc");

                                        string id = designLockAttibs[0].Value;
                                        string decryptedValueId = Security.Decrypt(id, decryptionIdKey);
                                        if (decryptedValueId != string.Empty)
                                        {
                                            // The decrypted first attribute holds '~'-separated
                                            // text. Its first field must parse as a double, and is
                                            // formatted as currency text.
                                            string[] multipleItems = decryptedValueId.Split('~');
                                            string data = multipleItems[0];
                                            idDecrypted = StringUtilities.ConvertToCurrencyText(Convert.ToDouble(data));
                                        }

                                        // The second DesignLock attribute is read by position. A
                                        // DesignLock with only one attribute throws here, and the
                                        // tab stays unlocked.
                                        string al = designLockAttibs[1].Value;
                                        string decryptedValueSO = Security.Decrypt(al, decryptionIdKey);
                                        if (decryptedValueSO != string.Empty)
                                        {
                                            string[] multipleItems = decryptedValueSO.Split('~');
                                            string data = multipleItems[0];
                                            unlockDate = data;
                                        }

                                        bool addDateIntoToolTip = false;
                                        // This initial value is overwritten when the unlock text
                                        // parses. If it does not parse, the value is never used,
                                        // because the lock decision rests only on
                                        // addDateIntoToolTip.
                                        DateTime TemporaryToolTipUnlockDate = Utilities.GALMELIN_Operations.GetSQLServerTime();
                                        try
                                        {
                                            if (unlockDate != string.Empty)
                                            {
                                                TemporaryToolTipUnlockDate = Convert.ToDateTime(unlockDate);
                                                addDateIntoToolTip = true;
                                            }
                                        }
                                        catch { }
                                        // A tab counts as locked only when the second attribute
                                        // decrypts to text whose first '~' field parses as a date.
                                        // LockDate is not set here, so the card shows "---" for
                                        // it.
                                        if (addDateIntoToolTip)
                                        {
                                            dTab.DesignLock = true;
                                            dTab.LockState = "Locked";
                                        }
                                    }
                                    catch { }
                                }

                                string structureName = designTab.Attributes().First() != null ?
                                                       designTab.Attributes().First().Value.ToString() : "";
                                dTab.StructureName = structureName;
                            }

                            bool loadColors = false;
                            if (loadColors)
                            {
                                IEnumerable<XElement> colorSettings = from colorsetting in designTab.Elements()
                                                                      where colorsetting.Name == "ColorScheme"
                                                                      select colorsetting;

                                foreach (XElement colorSetting in colorSettings.Elements())
                                {

                                    string prefix = colorSetting.Attributes().First().Value;
                                    string colorvalue = colorSetting.Attributes().Last().Value;
                                    ColorableItem cItem = new ColorableItem()
                                    {
                                        Prefix = prefix,
                                        ColorValue = colorvalue
                                    };

                                    if (!dTab.DesignTabColorScheme.ContainsKey(prefix))
                                        dTab.DesignTabColorScheme.Add(prefix, cItem);
                                }
                            }

                            bool loadDesignTabCounts = true;
                            if (loadDesignTabCounts)
                            {
                                try
                                {

                                    // Counts come from the StructureProperties and ColorCounts
                                    // children of the tab. The first missing element or attribute
                                    // throws, the message goes to the console, and every count
                                    // after it keeps its earlier value.
                                    dTab.DT_Counts.CollarCount = Convert.ToInt32(designTab.Element("StructureProperties").Attribute("CollarCount").Value);

                                    // CollarCountR35 is optional, and a missing attribute reads as
                                    // 0.
                                    dTab.DT_Counts.CollarCountR35 = designTab.Element("StructureProperties").Attribute("CollarCountR35") != null ?
                                        Convert.ToInt32(designTab.Element("StructureProperties").Attribute("CollarCountR35").Value) : 0;

                                    // A zero R35 collar count is recomputed from _MainWindow and
                                    // the tab. At this point dTab has no components from this file
                                    // yet, because they are added further down.
                                    if(dTab.DT_Counts.CollarCountR35 == 0)
                                    {
                                        int dt_r35Collar = PurchaseManager.Utilities.Utilities.GetR35CollarsCountForDesignTab(
                                            _MainWindow, dTab);

                                        if (dt_r35Collar != 0)
                                            dTab.DT_Counts.CollarCountR35 = dt_r35Collar;
                                    }

                                    dTab.DT_Counts.DTD_HW2_Count = Convert.ToInt32(designTab.Element("StructureProperties").Attribute("DTD_HW2_Count").Value);

                                    dTab.DT_Counts.DTD_HW3_Count = Convert.ToInt32(designTab.Element("StructureProperties").Attribute("DTD_HW3_Count").Value);

                                    dTab.DT_Counts.ETE_HW_Count = Convert.ToInt32(designTab.Element("StructureProperties").Attribute("ETE_HW_Count").Value);

                                    dTab.DT_Counts.EHW = Convert.ToInt32(designTab.Element("StructureProperties").Attribute("EHW").Value);

                                    dTab.DT_Counts.EHW_Override = Convert.ToInt32(designTab.Element("StructureProperties").Attribute("EHW_Override").Value);

                                    dTab.DT_Counts.Powdercoat_Colors = Convert.ToInt32(designTab.Element("ColorCounts").Attribute("Powdercoat_Colors").Value);

                                    dTab.DT_Counts.PlayTuff_Colors = Convert.ToInt32(designTab.Element("ColorCounts").Attribute("PlayTuff_Colors").Value);

                                    dTab.DT_Counts.SystemType = designTab.Element("StructureProperties").Attribute("SystemType").Value;

                                    dTab.DT_Counts.ProductType = designTab.Element("StructureProperties").Attribute("ProductType").Value;
                                }
                                catch (Exception count)
                                {
                                    Console.WriteLine(count.Message);
                                }
                            }

                            bool loadDesignTabComponents = true;
                            if (loadDesignTabComponents)
                            {
                                // This query is lazy. It is evaluated again when accessory links
                                // are matched against the same tab's Component2D elements.
                                IEnumerable<XElement> comp2Ds = from comp2d in designTab.Elements()
                                                                where comp2d.Name == "Component2D"
                                                                select comp2d;

                                string overridePrice = "0";
                                string overridePercent = "0";
                                string overrideGroup = string.Empty;
                                IEnumerable<XElement> pricingOverridesList = designTab.Elements("PriceOverrides");

                                if (pricingOverridesList != null && pricingOverridesList.Elements("LineItem") != null)
                                {
                                    // Pricing overrides are read only when some PriceOverrides
                                    // element of the tab has child elements.
                                    if (pricingOverridesList.Elements().Count() > 0)
                                    {
                                        // The override header is stored in one of two layouts.
                                        // Separate Total, CostPercent and CostCode attributes are
                                        // each decrypted once. A single attribute decrypts to
                                        // '|'-separated pieces, and each piece is decrypted again,
                                        // with pieces 2, 3 and 4 used.
                                        foreach (XAttribute att in pricingOverridesList.Attributes())
                                        {
                                            if (pricingOverridesList.Attributes().Count() > 1)
                                            {
                                                switch (att.Name.ToString())
                                                {
                                                    case "Total":
                                                        overridePrice = Security.Decrypt(att.Value, "PRICE_OVERRIDE_KEY_PLACEHOLDER");
                                                        break;
                                                    case "CostPercent":
                                                        overridePercent = Security.Decrypt(att.Value, "PRICE_OVERRIDE_KEY_PLACEHOLDER");
                                                        break;
                                                    case "CostCode":
                                                        overrideGroup = Security.Decrypt(att.Value, "PRICE_OVERRIDE_KEY_PLACEHOLDER");
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                List<string> decryptedItems = Security.Decrypt(att.Value, "PRICE_OVERRIDE_KEY_PLACEHOLDER").Split('|').ToList();

                                                List<string> finalPO = new List<string>();
                                                foreach (string item in decryptedItems)
                                                {
                                                    finalPO.Add(Security.Decrypt(item, "PRICE_OVERRIDE_KEY_PLACEHOLDER"));
                                                }
                                                overridePrice = finalPO[2];
                                                overridePercent = finalPO[3];
                                                overrideGroup = finalPO[4];
                                            }
                                        }

                                        List<PricingOverride> pOvr = new List<PricingOverride> { new PricingOverride() };

                                        bool fetchDatabasePO = false;

                                        if (fetchDatabasePO)
                                        {
                                            pOvr = Utilities.GALMELIN_Quavivan.GetPricingOverrideLog();

                                            while (pOvr == null)
                                            {
                                                Utilities.Utilities.ThreadDelay();
                                                pOvr = Utilities.GALMELIN_Quavivan.GetPricingOverrideLog();
                                            }

                                            string dbPercentValue = "0";
                                            if (pOvr.Count > 0 && pOvr[0] != null)
                                                dbPercentValue = pOvr[0].CostPercent.ToString();
                                            else
                                            {
                                                pOvr = new List<PricingOverride>() { new PricingOverride() };
                                            }

                                            if (overridePercent != dbPercentValue)
                                                overridePercent = dbPercentValue;
                                        }


                                        int qualityControl = 0;
                                        // Each tab gets a new override list, filled with one
                                        // PricingOverride per LineItem in document order.
                                        dTab.DT_Counts.PricingOverrides = new List<PricingOverride>();
                                        foreach (XElement item20 in pricingOverridesList.Elements("LineItem"))
                                        {
                                            PricingOverride pO = new PricingOverride()
                                            {
                                                DesignTab = item20.Name.ToString()
                                            };

                                            string encryptedItemDescription = string.Empty;
                                            string encryptedItemOverride = string.Empty;
                                            string encryptedItemPercent = string.Empty;

                                            // A LineItem whose first attribute is named Data holds
                                            // a '|'-separated list decrypted twice, like the
                                            // header. Pieces 2, 3 and 4 are the description,
                                            // override and percent, so fewer than five pieces
                                            // throws. Otherwise, the Description, Override and
                                            // Percent attributes are each decrypted once when
                                            // present.
                                            if (item20.Attributes().First().Name == "Data")
                                            {
                                                XAttribute dataAttrib = item20.Attributes().First();
                                                List<string> decryptedItems = Security.Decrypt(dataAttrib.Value, "PRICE_OVERRIDE_KEY_PLACEHOLDER").Split('|').ToList();

                                                List<string> finalPO = new List<string>();
                                                foreach (string item in decryptedItems)
                                                {
                                                    finalPO.Add(Security.Decrypt(item, "PRICE_OVERRIDE_KEY_PLACEHOLDER"));
                                                }
                                                encryptedItemDescription = finalPO[2];
                                                encryptedItemOverride = finalPO[3];
                                                encryptedItemPercent = finalPO[4];
                                            }
                                            else
                                            {
                                                if (item20.Attribute("Description") != null)
                                                    encryptedItemDescription = Security.Decrypt(item20.Attribute("Description").Value, "PRICE_OVERRIDE_KEY_PLACEHOLDER");

                                                if (item20.Attribute("Override") != null)
                                                    encryptedItemOverride = Security.Decrypt(item20.Attribute("Override").Value, "PRICE_OVERRIDE_KEY_PLACEHOLDER");

                                                if (item20.Attribute("Percent") != null)
                                                    encryptedItemPercent = Security.Decrypt(item20.Attribute("Percent").Value, "PRICE_OVERRIDE_KEY_PLACEHOLDER");
                                            }

                                            // An empty decrypted value falls back to the
                                            // attribute's raw text. If the attribute is also
                                            // missing, this throws and the load returns false.
                                            if (encryptedItemDescription == string.Empty)
                                                pO.Description = item20.Attribute("Description").Value;
                                            else
                                            {
                                                pO.Description = encryptedItemDescription;
                                            }

                                            if (encryptedItemOverride == string.Empty)
                                                pO.Override = Convert.ToDouble(item20.Attribute("Override").Value);
                                            else
                                            {
                                                // The decrypted override must be numeric text in the
                                                // current culture. For example, "1250.5" gives
                                                // 1250.5.
                                                pO.Override = Convert.ToDouble(encryptedItemOverride);
                                                if (fetchDatabasePO)
                                                {
                                                    double dbOverrideCost = 0;
                                                    try
                                                    {
                                                        if (pOvr.Count >= qualityControl - 1)
                                                            dbOverrideCost = pOvr[qualityControl].Override;
                                                    }
                                                    catch { }
                                                    if (pO.Override != dbOverrideCost)
                                                    {
                                                        string qaMessageForPricingOverride = string.Format("The Price Override in the KCD does not match the database. Update Price override with the value listing in the database?");
                                                        MessageBoxResult qaOverrideResult = MessageBox.Show(qaMessageForPricingOverride, "Price Override Discrepancy", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                                        if (qaOverrideResult == MessageBoxResult.Yes)
                                                        {
                                                            MessageBox.Show(string.Format("The pricing override in the KCD file does not match the pricing override logged in the database. Setting the override amount from {0} to {1}", encryptedItemOverride, dbOverrideCost));
                                                            pO.Override = dbOverrideCost;
                                                        }
                                                    }
                                                }
                                            }


                                            if (encryptedItemPercent == string.Empty)
                                            {
                                                // As with the override, a raw Percent attribute is
                                                // parsed directly. It must be present whenever no
                                                // decrypted percent was found.
                                                pO.Percent = Convert.ToDouble(item20.Attribute("Percent").Value);
                                            }
                                            else
                                            {
                                                pO.Percent = Convert.ToDouble(encryptedItemPercent);
                                            }



                                            // Each line item is appended to the tab's override
                                            // list.
                                            dTab.DT_Counts.PricingOverrides.Add(pO);
                                            qualityControl++;
                                        }
                                    }
                                }

                                foreach (XElement component2DElement in comp2Ds)
                                {
                                    // FileName, ActiveMount, PartNumber, ID, Revision and
                                    // DesignHeight are required children of each Component2D.
                                    // Flag, QtyOverride and FlagColor are optional and default to
                                    // empty, 0 and no colour.
                                    string filenameComponent2D = component2DElement.Element("FileName").Value;
                                    string activeMountComp2D = component2DElement.Element("ActiveMount").Value;
                                    ActiveMountEnum ams = ActiveMountEnum.NONE;
                                    // Matching is exact and case-sensitive. For example,
                                    // "in_ground" becomes NONE.
                                    switch (activeMountComp2D)
                                    {
                                        case "In_Ground":
                                            ams = ActiveMountEnum.IN_GROUND;
                                            break;
                                        case "Surface_Mount":
                                            ams = ActiveMountEnum.SURFACE_MOUNT;
                                            break;
                                        default:
                                            ams = ActiveMountEnum.NONE;
                                            break;
                                    }
                                    string partNum = component2DElement.Element("PartNumber").Value.ToString();

                                    // A file name found in the main window's replacement log is
                                    // swapped for its NewFileName before the catalog lookup, so
                                    // renamed parts still resolve.
                                    if (_MainWindow.ReplacementLogXML.ContainsKey(filenameComponent2D))
                                        filenameComponent2D = _MainWindow.ReplacementLogXML[filenameComponent2D].NewFileName;
                                    var component = new Component2D()
                                    {
                                        ID = new Guid(component2DElement.Element("ID").Value),
                                        FileName = filenameComponent2D,
                                        Flag = component2DElement.Element("Flag") != null ? component2DElement.Element("Flag").Value : string.Empty,
                                        Revision = component2DElement.Element("Revision").Value,
                                        PartNumber = partNum,
                                        DesignHeight = Convert.ToInt32(component2DElement.Element("DesignHeight").Value.ToString()),
                                        QtyOverride = component2DElement.Element("QtyOverride") != null ? Convert.ToInt32(component2DElement.Element("QtyOverride").Value.ToString()) : 0,
                                        ActiveMount = ams
                                    };

                                    string flagColor = component2DElement.Element("FlagColor") != null ? component2DElement.Element("FlagColor").Value : string.Empty;

                                    if (flagColor != string.Empty)
                                    {
                                        try
                                        {
                                            // An invalid hex colour falls back to black, while an
                                            // empty value leaves FlagColor unset.
                                            component.FlagColor = Converter.GetBrushFromHexString(flagColor);
                                        }
                                        catch
                                        {
                                            component.FlagColor = Brushes.Black;
                                        }
                                    }

                                    // holds reference of ID GUID
                                    XElement postLocations = component2DElement.Element("PostLocations") as XElement;
                                    if (postLocations != null)
                                    {
                                        List<Guid> postIDs = new List<Guid>();
                                        foreach (XElement postInfo in postLocations.Elements("PostInformation"))
                                        {
                                            Guid postID = new Guid(postInfo.Element("PostID").Value);
                                            postIDs.Add(postID);
                                        }

                                        // Saved post IDs are applied by position, and only when
                                        // their count equals the component's existing
                                        // PostLocations count. Otherwise the saved IDs are
                                        // ignored.
                                        if (postIDs.Count == component.PostLocations.Count)
                                        {
                                            List<PostInformation> finalPostLocations = new List<PostInformation>();
                                            for (int i = 0; i < component.PostLocations.Count; i++)
                                            {
                                                PostInformation pInfo = component.PostLocations[i];
                                                pInfo.PostID = postIDs[i];
                                                finalPostLocations.Add(pInfo);
                                            }
                                            component.PostLocations = finalPostLocations;
                                        }

                                    }

                                    // The part number read from the file is replaced by the
                                    // catalog's value for the file name. An unknown file name
                                    // shows a message, and the component is skipped without
                                    // stopping the load.
                                    if (ComponentDataDictionary.Instance.ContainsKey(filenameComponent2D))
                                        component.PartNumber = ComponentDataDictionary.Instance[filenameComponent2D].Partnumber;
                                    else
                                    {
                                        MessageBox.Show(string.Format("Cannot find the file: {0}. This KCD file contains invalid or discontinued files.", filenameComponent2D));
                                        continue;
                                    }

                                    // AccessoryLocations is required. The value of its first child
                                    // is the ID of another Component2D in the same tab, and the
                                    // link is kept only when such an element exists.
                                    IEnumerable<XElement> capElements = component2DElement.Element("AccessoryLocations").Elements() as IEnumerable<XElement>;
                                    if (capElements.Count() > 0)
                                    {
                                        string PostCapID = capElements.First().Value;

                                        IEnumerable<XElement> posts = from cap in comp2Ds
                                                                      where cap.Element("ID").Value == PostCapID
                                                                      select cap;

                                        if (posts.Count() > 0)
                                            component.AccessoryLocations = new List<AccessoryInformation>() { new AccessoryInformation() { AccessoryID = new Guid(posts.First().Element("ID").Value) } };

                                    }

                                    bool isExtra5ft = false;
                                    // Male and female pivot timbers, in both the plain and the X5
                                    // variants, are normalised to the female-pivot file name. Only
                                    // the X5 variants add 5 to whatever Qty the component already
                                    // holds.
                                    if (component.FileName == "540400-BorderTimber_FemalePivot" ||
                                        component.FileName == "540400-BorderTimber_MalePivot")
                                    {
                                        component.FileName = "540400-BorderTimber_FemalePivot";
                                    }
                                    else if (component.FileName == "540400X5-BorderTimber_FemalePivot" ||
                                             component.FileName == "540400X5-BorderTimber_MalePivot")
                                    {
                                        component.FileName = "540400-BorderTimber_FemalePivot";
                                        isExtra5ft = true;
                                    }

                                    if (isExtra5ft)
                                        component.Qty += 5;


                                    // Components are keyed by their ID text. A repeated ID within
                                    // one tab keeps the first component and drops the later ones.
                                    if (!dTab.DesignTabComponentList.ContainsKey(component.ID.ToString()))
                                        dTab.DesignTabComponentList.Add(component.ID.ToString(), component);
                                }
                            }



                            // DT_Counts is replaced by the result of GetDesignTabCounts, computed
                            // from the tab as it now stands with its components. The card and
                            // DesignTabData below read this new object.
                            dTab.DT_Counts = GetDesignTabCounts(dTab);

                            IEnumerable<XElement> thumbnailElement = designTab.Elements("ThumbnailImage");

                            if (thumbnailElement == null)
                            {
                                thumbnailElement = null;
                            }

                            IEnumerable<XElement> byteArray = thumbnailElement;

                            // A card is built only when the tab has a ThumbnailImage element. A
                            // tab without one is still registered in _DesignTabDictionary but
                            // shows no card.
                            if (byteArray.Count() > 0)
                            {

                                IEnumerable<XAttribute> data = from elem in byteArray.Descendants("ByteArray").Attributes()
                                                               select elem;

                                // The first attribute of the first ByteArray descendant is decoded
                                // from base64. Non-base64 text throws, and the load returns false.
                                dTab.ByteArray = Convert.FromBase64String(data.First().Value);
                                dTab.StructureImage.Source = Converter.ByteToImage(dTab.ByteArray);
                                System.Windows.Media.RenderOptions.SetBitmapScalingMode
                                                        (dTab.StructureImage, System.Windows.Media.BitmapScalingMode.HighQuality);


                                // The Tag set here is replaced with the tab's DesignTabData before
                                // the card is added to the panel.
                                Border bord = new Border()
                                {
                                    Margin = new Thickness(5, 5, 0, 5), //left, top, right, down
                                    Background = Converter.GetBrushFromHexString("#FF777777"),
                                    Tag = dTab.StructureNumber
                                };
                                StackPanel stackPanel = new StackPanel()
                                {
                                    Orientation = Orientation.Vertical,
                                    Background = Converter.GetBrushFromHexString("#FF999999")
                                };
                                Grid gr = new Grid();
                                Image im = new Image()
                                {
                                    Source = dTab.StructureImage.Source,
                                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                                    Width = 200, Height = 140,
                                    Tag = dTab.DT_Counts.LineByLinePricing
                                };
                                im.MouseDown += StructureImage_MouseDown;

                                gr.Children.Add(im);
                                // This is the delete button in the card's top-right corner. It is
                                // wired and shown only when the form is not in preview mode, and
                                // its Tag is later set to the card's Border.
                                Button btn = new Button()
                                {
                                    Content = "\xE106",
                                    FontSize = 12,
                                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                                    FontWeight = FontWeights.Normal,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    Margin = new Thickness(0, 0, 0, 0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    HorizontalAlignment = HorizontalAlignment.Right,
                                    VerticalAlignment = VerticalAlignment.Top,
                                    Width = 20,
                                    Height = 22
                                };

                                if (!_PreviewMode)
                                {
                                    btn.Click += DeleteDesignTabBtn_Click;
                                    gr.Children.Add(btn);
                                }

                                stackPanel.Children.Add(gr);

                                string structNumber = dTab.StructureNumber;
                                string structName = dTab.StructureName;
                                string structSystemType = StringUtilities.ConvertEnumSystemTypeToFriendly(dTab.SystemType);
                                string structInstallationType = StringUtilities.ConvertEnumMountingTypeToFriendly(dTab.MountingType);
                                // Missing values show defaults: "Steel" for post material,
                                // "Unlocked" for lock status and "---" for lock date.
                                string structPostMaterial = dTab.PostMaterial == null ? "Steel" : dTab.PostMaterial;
                                string structUseZone = dTab.UseZone;
                                string structAgeRange = StringUtilities.ConvertEnumAgeRangeToFriendly(dTab.AgeRange);
                                string structSurfacingType = dTab.SurfacingType;
                                string structSurfacingDepth = dTab.SurfacingDepth;
                                string structIndividualLockStatus = dTab.LockState == null ? "Unlocked" : dTab.LockState;
                                string structIndividualLockDate = dTab.LockDate == null ? "---" : dTab.LockDate;
                                string structPrice = dTab.DT_Counts.CurrentRetailPrice;

                                List<FieldType> fieldTypes = new List<FieldType>()
                                {
                                    new FieldType() { Name = "Structure#", Value = structNumber },
                                    new FieldType() { Name = "System Type", Value = structSystemType },
                                    new FieldType() { Name = "Installation Type", Value = structInstallationType },
                                    new FieldType() { Name = "Post Material", Value = structPostMaterial },
                                    new FieldType() { Name = "Use Zone", Value = structUseZone },
                                    new FieldType() { Name = "Age Range", Value = structAgeRange }
                                };

                                // Surfacing rows are added only for non-empty values. Lock status
                                // and price always come last.
                                if (structSurfacingType != string.Empty)
                                    fieldTypes.Add(new FieldType() { Name = "Surfacing Type", Value = structSurfacingType });

                                if (structSurfacingDepth != string.Empty)
                                    fieldTypes.Add(new FieldType() { Name = "Surfacing Depth", Value = structSurfacingDepth });

                                fieldTypes.Add(new FieldType() { Name = "Lock Status", Value = structIndividualLockStatus });
                                fieldTypes.Add(new FieldType() { Name = "Price", Value = structPrice });


                                StackPanel full = new StackPanel()
                                {
                                    Orientation = Orientation.Vertical,
                                    Background = Converter.GetBrushFromHexString("#FFABABAB")
                                };
                                int structureDataCounter = 1;
                                foreach (FieldType fieldType in fieldTypes)
                                {
                                    // The first row has no margin. Each later row is pulled up by
                                    // 8 units to tighten the list.
                                    Thickness marginThickness = structureDataCounter == 1 ? new Thickness(0) : new Thickness(0, -8, 0, 0);
                                    CreateStructureDataHStack(full, marginThickness, fieldType.Name, fieldType.Value);
                                    structureDataCounter++;
                                }

                                if (full.Children.Count > 0)
                                    stackPanel.Children.Add(full);

                                bord.Child = stackPanel;

                                DesignTabData dTabData = new DesignTabData();
                                dTabData.PDVersion = DesignToolVersion;
                                dTabData.KCDFilename = filename;
                                dTabData.StructureNumber = structNumber;
                                dTabData.StructureName = structName;
                                dTabData.SystemType = structSystemType;
                                dTabData.InstallationType = structInstallationType;
                                dTabData.PostMaterial = structPostMaterial;
                                // The use-zone text is split back into numbers. For example, "33'
                                // x 40'" gives "33" for the width and "40" for the length after
                                // trimming and removing the feet mark.
                                dTabData.UseZoneWidth = structUseZone.Split('x')[0].Trim().Replace("'", "");
                                dTabData.UseZoneLength = structUseZone.Split('x')[1].Trim().Replace("'", "");
                                dTabData.Image = Utilities.Utilities.EncodeToString(dTab.ByteArray);
                                dTabData.SurfacingType = structSurfacingType;
                                dTabData.SurfacingDepth = structSurfacingDepth;
                                dTabData.AgeRange = structAgeRange;
                                dTabData.Budget = string.Empty;
                                dTabData.ColorScheme = "See KCD";
                                // The price shown on the card as currency text is converted back
                                // to a number for DesignTabData.
                                dTabData.Price = StringUtilities.GetDoubleFromCurrency(structPrice);
                                dTabData.DT_Counts = dTab.DT_Counts;
                                dTabData.Notes = string.Empty;
                                DesignTabData hold = dTabData;

                                // The card carries its DesignTabData, and the delete button
                                // carries the card, so a click handler can reach both from the
                                // sender.
                                bord.Tag = hold;
                                btn.Tag = bord;
                                DesignTabImagesWp.Children.Add(bord);


                                KCDContentControl.Visibility = Visibility.Visible;
                            }

                            designTabIndex++;

                            // Tabs are keyed as "name|number". For example, a tab named "Tower"
                            // with number "12" gets "Tower|12". dTab.Tag keeps this first key even
                            // if a suffix is added below.
                            string dTKey = string.Format("{0}|{1}", dTab.StructureName, dTab.StructureNumber);
                            dTab.Tag = dTKey;

                            // A tab's CurrentPrice overrides the retail price in its counts. The
                            // card was already built from the earlier value.
                            if (dTab.CurrentPrice != null)
                                dTab.DT_Counts.CurrentRetailPrice = dTab.CurrentPrice;

                            if (!_DesignTabDictionary.ContainsKey(dTKey))
                            {
                                // Reparsing the element text gives the tab its own independent
                                // copy, so later edits to DesignTabXElement do not touch the
                                // loaded or master document.
                                var _2ndCopy = XElement.Parse(designTab.ToString());
                                dTab.DesignTabXElement = _2ndCopy;

                                _DesignTabDictionary.Add(dTKey, dTab);
                            }
                            else
                            {
                                var _2ndCopy = XElement.Parse(designTab.ToString());
                                dTab.DesignTabXElement = _2ndCopy;

                                // A key that is already taken gets a random suffix between 10000
                                // and 99999 on both parts. For example, with 54321, "Tower|12"
                                // becomes "Tower_54321|12_54321". The loop waits 15 ms and draws
                                // again until the key is free.
                                double randList = Utilities.Utilities.
                                       GetRandomNumber((double)10000, (double)99999);
                                dTKey = string.Format("{0}_{2}|{1}_{2}", dTab.StructureName, dTab.StructureNumber, randList);

                                while (_DesignTabDictionary.ContainsKey(dTKey))
                                {
                                    Thread.Sleep(15);
                                    randList = Utilities.Utilities.
                                           GetRandomNumber((double)10000, (double)99999);
                                    dTKey = string.Format("{0}_{2}|{1}_{2}", dTab.StructureName, dTab.StructureNumber, randList);
                                }

                                // Name and number are changed to match the suffixed key.
                                // KCDStructureIndex still holds the number without the suffix.
                                dTab.StructureName = string.Format("{0}_{1}", dTab.StructureName, randList);
                                dTab.StructureNumber = string.Format("{0}_{1}", dTab.StructureNumber, randList);

                                _DesignTabDictionary.Add(dTKey, dTab);
                            }
                        }
                    }
                    #endregion

                    // Every design tab in the file has been processed, including tabs whose
                    // components were partly skipped.
                    return true;
                }
                catch
                {
                    // Any exception not handled by an inner catch ends here. Tabs and cards added
                    // earlier in this call are not removed.
                    return false;
                }
            }

            // This is reached only when the file does not exist or has zero length.
            return false;
        }
    }
}
