using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using System.Printing;
using GraphicsHelper;
using PdfSharp.Pdf;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using PlayDesignerData.COLOR;
using static PlayDesignerData.UTILITIES.Security;
using static PurchaseManager.Utilities.GALMELIN_Operations;
using static PurchaseManager.Utilities.GALMELIN_Quavivan;
using static PurchaseManager.Utilities.Utilities;
using Microsoft.CSharp.RuntimeBinder;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        /// <summary>
        /// Method that Reads a Play Designer XML File 
        /// </summary>
        /// <param name="filename">Path of the KCD file.</param>
        /// <param name="silent">True to skip the confirmation prompt.</param>
        public bool ReadKCDFile(string filename, bool silent)
        {
            // Any exception not caught by an inner handler lands in the outer catch and yields
            // false; by then the form, ProjectProperties.Instance, _xKCD, DesignTabImagesWp and
            // _DesignTabDictionary may already hold changes from this call.
            try
            {
                // A zero-length file is rejected before any read, so the method returns false
                // without touching any state.
                if (File.Exists(filename) && new FileInfo(filename).Length > 0)
                {
                    // When the upper-cased path does not contain ".KCD", the extension is appended
                    // to fn, so "C:\Jobs\Park" becomes "C:\Jobs\Park.kcd"; the test is Contains,
                    // so a path such as "a.kcd.bak" counts as already having it.
                    string fn = filename;
                    if (!filename.ToUpper().Contains(".KCD"))
                        fn = filename + ".kcd";

                    XDocument xKCD = null;
                    // The first line decides the format, so the file must yield at least one line
                    // of five or more characters; otherwise content[0] or Substring throws and the
                    // outer catch returns false.
                    List<string> content = StringUtilities.ReadTxtListFromFile(fn);
                    string first5 = content[0].Substring(0, 5);
                    // Only a file whose first line starts with the XML declaration is loaded as
                    // plain XML; any other start is treated as encrypted.
                    if (first5 != "<?xml")
                    {
                        // The key for encrypted files is itself produced by Decrypt with the
                        // Quavivan salt. The whole file is then decrypted into an in-memory
                        // XDocument, so no plain copy is written to disk.
                        string p = Decrypt("oxSLgz6gIAGDhNgKq69LSA==", PurchaseManager.Utilities.GALMELIN_Quavivan.Salt);
                        xKCD = AES.DecryptKCDToMemory(filename, p);
                    }
                    else xKCD = XDocument.Load(fn);

                    // KCDStructureIndex is keyed by the path exactly as passed in, and its list is
                    // created only once per path, so reading the same file again keeps the earlier
                    // list and the tab loop adds only structure numbers that are not already in
                    // it.
                    if(!KCDStructureIndex.ContainsKey(filename))
                        KCDStructureIndex.Add(filename, new List<string>());

                    // root first points at GeneralOutput only to find the version; it is
                    // reassigned to ProjectProperties further down.
                    XElement root = xKCD.Root.Element("GeneralOutput");
                    // "Unknown" stays when GeneralOutput, its first child or the
                    // PlayDesignerVersion attribute is missing, because the empty catch below
                    // swallows the resulting exception.
                    string playDesignerVersion = "Unknown";
                    try
                    {
                        var results = from elem in root.Elements() select elem;
                        List<XElement> XElemList = results.ToList<XElement>();
                        XElement xSection = XElemList[0];
                        // The version comes from the first child of GeneralOutput, with
                        // "PurchaseManager" shortened, so "PurchaseManager 3.2" becomes "PM_ 3.2";
                        // this string is copied into every DesignTabInformation and DesignTabData
                        // built below.
                        playDesignerVersion = xSection.Attribute("PlayDesignerVersion").Value.Replace("PurchaseManager", "PM_");
                    }
                    catch { }

                    // ProjectProperties is required: if it is missing, root is null,
                    // root.Elements() throws on the next line and the whole read returns false.
                    root = xKCD.Root.Element("ProjectProperties");
                    var _results = from elem in root.Elements() select elem;
                    List<XElement> XElements = _results.ToList<XElement>();
                    var xAttribs = from attrib in root.Attributes() select attrib;
                    List<XAttribute> xAttribsList = xAttribs.ToList<XAttribute>();
                    // Attribute names are unique within one XML element, so ToDictionary cannot
                    // meet a duplicate key here.
                    Dictionary<string, XAttribute> xAttribsDictionary = xAttribsList.ToDictionary(p => p.Name.ToString());

                    // These locals reach the form only in the Yes branch below; attributes absent
                    // from the file leave them empty, and the text boxes are then cleared.
                    string ProjectName = string.Empty;
                    string ProjectNumber = string.Empty;
                    string ProjectType = string.Empty;
                    string SalesOriginId = string.Empty;
                    string Contract = string.Empty;
                    string RequestType = string.Empty;
                    string RetailBudget = string.Empty;
                    string SalesResponsibleFirstName = string.Empty;
                    string SalesResponsibleLastName = string.Empty;
                    // Lookups run in order inside one try, so a failure stops the remaining
                    // lookups while values already read are kept.
                    try
                    {
                        if (xAttribsDictionary.ContainsKey("ProjectName")) ProjectName = xAttribsDictionary["ProjectName"].Value;
                        if (xAttribsDictionary.ContainsKey("ProjectNumber")) ProjectNumber = xAttribsDictionary["ProjectNumber"].Value;
                        // _RepAccountNum is written straight into the field, so it changes even if
                        // the user later answers No.
                        if (xAttribsDictionary.ContainsKey("AccountNum")) _RepAccountNum = xAttribsDictionary["AccountNum"].Value;
                        if (xAttribsDictionary.ContainsKey("ProjectType"))
                        {
                            ProjectType = xAttribsDictionary["ProjectType"].Value;
                        }
                        if (xAttribsDictionary.ContainsKey("SalesOriginId"))
                        {
                            SalesOriginId = xAttribsDictionary["SalesOriginId"].Value;
                        }
                        if (xAttribsDictionary.ContainsKey("Contract"))
                        {
                            Contract = xAttribsDictionary["Contract"].Value;
                            // A Contract attribute that is present but empty becomes "None" before
                            // the combo box lookup; a missing attribute leaves Contract empty.
                            if (Contract == string.Empty) Contract = "None";
                        }
                        if (xAttribsDictionary.ContainsKey("RequestType"))
                        {
                            RequestType = xAttribsDictionary["RequestType"].Value;
                        }
                        if (xAttribsDictionary.ContainsKey("Budget")) RetailBudget = xAttribsDictionary["Budget"].Value;
                        if (xAttribsDictionary.ContainsKey("SalesResponsibleFirstName")) SalesResponsibleFirstName = xAttribsDictionary["SalesResponsibleFirstName"].Value;
                        if (xAttribsDictionary.ContainsKey("SalesResponsibleLastName")) SalesResponsibleLastName = xAttribsDictionary["SalesResponsibleLastName"].Value;
                        if (xAttribsDictionary.ContainsKey("Zone"))
                        {
                            // Convert.ToBoolean accepts "True" or "False" in any letter case;
                            // other text throws and is swallowed by the empty catch. The combo box
                            // is changed here, before the prompt, and a No answer does not undo
                            // it.
                            bool isResidential = Convert.ToBoolean(xAttribsDictionary["Zone"].Value);
                            if (isResidential) ProjectStandardCb.SelectedIndex = 0;
                            else ProjectStandardCb.SelectedIndex = 1;
                        }
                    }
                    catch
                    {
                    }

                    // Shared delivery and install values as they were before this read, so a
                    // "No" answer can put them back.
                    string[] savedLocation =
                    {
                        ProjectProperties.Instance.DeliveryLocationName,
                        ProjectProperties.Instance.DeliveryStreetAddress,
                        ProjectProperties.Instance.DeliveryStreetAddress2,
                        ProjectProperties.Instance.DeliveryCity,
                        ProjectProperties.Instance.DeliveryState,
                        ProjectProperties.Instance.DeliveryZip,
                        ProjectProperties.Instance.DeliveryCountry,
                        ProjectProperties.Instance.InstallLocationName,
                        ProjectProperties.Instance.InstallStreetAddress,
                        ProjectProperties.Instance.InstallStreetAddress2,
                        ProjectProperties.Instance.InstallCity,
                        ProjectProperties.Instance.InstallState,
                        ProjectProperties.Instance.InstallZip,
                        ProjectProperties.Instance.InstallCountry
                    };
                    // Each local is set only when its attribute exists, while
                    // ProjectProperties.Instance is written at the same time, so the two stay in
                    // step for every attribute present in the file.
                    string DeliveryLocationName = string.Empty;
                    string DeliveryStreetAddress = string.Empty;
                    string DeliveryStreetAddress2 = string.Empty;
                    string DeliveryCity = string.Empty;
                    string DeliveryState = string.Empty;
                    string DeliveryZip = string.Empty;
                    string DeliveryCountry = string.Empty;
                    // If Shipping is missing, xDeliveryLocation is null and its first Attribute
                    // call throws; the catch leaves the delivery locals empty and the shared
                    // delivery values untouched.
                    try
                    {
                        // This reads Shipping under ProjectProperties, because root was reassigned
                        // above.
                        XElement xDeliveryLocation = root.Element("Shipping");
                        if (xDeliveryLocation.Attribute("Name") != null)
                        {
                            // ProjectProperties.Instance is updated here as each attribute is
                            // found, before the prompt below. A "No" answer puts back the values
                            // saved before this read.
                            ProjectProperties.Instance.DeliveryLocationName = xDeliveryLocation.Attribute("Name").Value;
                            DeliveryLocationName = ProjectProperties.Instance.DeliveryLocationName;
                        }
                        if (xDeliveryLocation.Attribute("StreetAddress") != null)
                        {
                            ProjectProperties.Instance.DeliveryStreetAddress = xDeliveryLocation.Attribute("StreetAddress").Value;
                            DeliveryStreetAddress = ProjectProperties.Instance.DeliveryStreetAddress;
                        }
                        if (xDeliveryLocation.Attribute("StreetAddress2") != null)
                        {
                            ProjectProperties.Instance.DeliveryStreetAddress2 = xDeliveryLocation.Attribute("StreetAddress2").Value;
                            DeliveryStreetAddress2 = ProjectProperties.Instance.DeliveryStreetAddress2;
                        }
                        if (xDeliveryLocation.Attribute("City") != null)
                        {
                            ProjectProperties.Instance.DeliveryCity = xDeliveryLocation.Attribute("City").Value;
                            DeliveryCity = ProjectProperties.Instance.DeliveryCity;
                        }
                        if (xDeliveryLocation.Attribute("State") != null)
                        {
                            ProjectProperties.Instance.DeliveryState = xDeliveryLocation.Attribute("State").Value;
                            DeliveryState = ProjectProperties.Instance.DeliveryState;
                        }
                        if (xDeliveryLocation.Attribute("Zip") != null)
                        {
                            ProjectProperties.Instance.DeliveryZip = xDeliveryLocation.Attribute("Zip").Value;
                            DeliveryZip = ProjectProperties.Instance.DeliveryZip;
                        }
                        if (xDeliveryLocation.Attribute("Country") != null)
                        {
                            ProjectProperties.Instance.DeliveryCountry = xDeliveryLocation.Attribute("Country").Value;
                            DeliveryCountry = ProjectProperties.Instance.DeliveryCountry;
                        }
                    }
                    catch
                    {
                    }

                    // The Installation lookup sits outside the try, but a missing element only
                    // gives null; the first Attribute call inside the try then throws and is
                    // caught, leaving the install locals empty.
                    XElement xInstallLocation = root.Element("Installation");
                    string InstallLocationName = string.Empty;
                    string InstalllStreetAddress = string.Empty;
                    string InstalllStreetAddress2 = string.Empty;
                    string InstallCity = string.Empty;
                    string InstallState = string.Empty;
                    string InstallZip = string.Empty;
                    string InstallCountry = string.Empty;
                    try
                    {
                        if (xInstallLocation.Attribute("Name") != null)
                        {
                            ProjectProperties.Instance.InstallLocationName = xInstallLocation.Attribute("Name").Value;
                            InstallLocationName = ProjectProperties.Instance.InstallLocationName;
                        }
                        if (xInstallLocation.Attribute("StreetAddress") != null)
                        {
                            ProjectProperties.Instance.InstallStreetAddress = xInstallLocation.Attribute("StreetAddress").Value;
                            InstalllStreetAddress = ProjectProperties.Instance.InstallStreetAddress;
                        }
                        if (xInstallLocation.Attribute("StreetAddress2") != null)
                        {
                            ProjectProperties.Instance.InstallStreetAddress2 = xInstallLocation.Attribute("StreetAddress2").Value;
                            InstalllStreetAddress2 = ProjectProperties.Instance.InstallStreetAddress2;
                        }
                        if (xInstallLocation.Attribute("City") != null)
                        {
                            ProjectProperties.Instance.InstallCity = xInstallLocation.Attribute("City").Value;
                            InstallCity = ProjectProperties.Instance.InstallCity;
                        }
                        if (xInstallLocation.Attribute("State") != null)
                        {
                            ProjectProperties.Instance.InstallState = xInstallLocation.Attribute("State").Value;
                            InstallState = ProjectProperties.Instance.InstallState;
                        }
                        if (xInstallLocation.Attribute("Zip") != null)
                        {
                            ProjectProperties.Instance.InstallZip = xInstallLocation.Attribute("Zip").Value;
                            InstallZip = ProjectProperties.Instance.InstallZip;
                        }
                        if (xInstallLocation.Attribute("Country") != null)
                        {
                            ProjectProperties.Instance.InstallCountry = xInstallLocation.Attribute("Country").Value;
                            InstallCountry = ProjectProperties.Instance.InstallCountry;
                        }
                    }
                    catch
                    {
                    }

                    // Starting at Yes means the file's values are applied without asking whenever
                    // silent is true or any of the six checked fields is still empty; on a fresh
                    // form with no project name, for example, the fields are overwritten without a
                    // prompt.
                    MessageBoxResult result = MessageBoxResult.Yes;
                    // The prompt appears only when all three text boxes hold text, all three combo
                    // boxes have a selection and silent is false, so existing user input is
                    // overwritten only after consent.
                    if (ProjectNameTb.Text != string.Empty &&
                        ProjectNumberTb.Text != string.Empty &&
                        RetailBudgetTb.Text != string.Empty &&
                        ProjectTypeCb.SelectedIndex != -1 &&
                        RequestTypeCb.SelectedIndex != -1 &&
                        PurchaseContractCb.SelectedIndex != -1 &&
                        !silent)
                    {
                        string msg = string.Format("Read the Project Information, Custom Views, Underlay\nand Output Documents from the KCD file?\n[{0}]", filename);
                        result = MessageBox.Show(msg, "Read KCD Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }

                    // Yes, whether answered or the default, copies the locals into the form and
                    // keeps references to the document's sections.
                    if (result == MessageBoxResult.Yes)
                    {
                        // Set all existing form data.
                        ProjectNameTb.Text = ProjectName;
                        ProjectNumberTb.Text = ProjectNumber;
                        // The combo box selection is taken from whatever GetComboBoxIndexForValue
                        // returns for the file's text.
                        ProjectTypeCb.SelectedIndex = GetComboBoxIndexForValue(ProjectType, ProjectTypeCb);
                        RequestTypeCb.SelectedIndex = GetComboBoxIndexForValue(RequestType, RequestTypeCb);
                        // The Option and Phase panels are changed only when a request type was
                        // selected. Both are hidden first, then the one that matches the request
                        // type, compared in upper case, is shown, so "option" shows OptionCbStack.
                        if (RequestTypeCb.SelectedIndex != -1)
                        {
                            OptionCbStack.Visibility = Visibility.Collapsed;
                            PhaseCbStack.Visibility = Visibility.Collapsed;
                            if (RequestType.ToUpper() == "OPTION")
                                OptionCbStack.Visibility = Visibility.Visible;
                            if (RequestType.ToUpper() == "PHASE")
                                PhaseCbStack.Visibility = Visibility.Visible;
                        }

                        PurchaseContractCb.SelectedIndex = GetComboBoxIndexForValue(Contract, PurchaseContractCb);
                        RetailBudgetTb.Text = RetailBudget;
                        SalesResponsibleFirstNameTb.Text = SalesResponsibleFirstName;
                        SalesResponsibleLastNameTb.Text = SalesResponsibleLastName;

                        // For an attribute missing from the file, the text box is set to the empty
                        // local even though ProjectProperties.Instance keeps its earlier value for
                        // that attribute, so the box and the shared value can differ.
                        DeliveryLocationNameTb.Text = DeliveryLocationName;
                        DeliveryAddressLine1Tb.Text = DeliveryStreetAddress;
                        DeliveryAddressLine2Tb.Text = DeliveryStreetAddress2;
                        DeliveryCityTb.Text = DeliveryCity;
                        DeliveryStateTb.Text = DeliveryState;
                        DeliveryZipTb.Text = DeliveryZip;
                        DeliveryCountryTb.Text = DeliveryCountry;

                        InstallLocationNameTb.Text = InstallLocationName;
                        InstallAddressLine1Tb.Text = InstalllStreetAddress;
                        InstallAddressLine2Tb.Text = InstalllStreetAddress2;
                        InstallCityTb.Text = InstallCity;
                        InstallStateTb.Text = InstallState;
                        InstallZipTb.Text = InstallZip;
                        InstallCountryTb.Text = InstallCountry;

                        // These fields keep references to elements inside this read's document; a
                        // section missing from the file sets its field to null.
                        _ClientLetter = xKCD.Root.Element("ClientLetter");
                        _Underlay = xKCD.Root.Element("Underlay");
                        _Custom3DViews = xKCD.Root.Element("Custom3DViews");
                        _GeneralOutput = xKCD.Root.Element("GeneralOutput");
                    }
                    else
                    {
                        // Indexes match the order of savedLocation: 0 to 6 are delivery values and
                        // 7 to 13 are install values. The form's text boxes are not touched in
                        // this branch.
                        ProjectProperties.Instance.DeliveryLocationName = savedLocation[0];
                        ProjectProperties.Instance.DeliveryStreetAddress = savedLocation[1];
                        ProjectProperties.Instance.DeliveryStreetAddress2 = savedLocation[2];
                        ProjectProperties.Instance.DeliveryCity = savedLocation[3];
                        ProjectProperties.Instance.DeliveryState = savedLocation[4];
                        ProjectProperties.Instance.DeliveryZip = savedLocation[5];
                        ProjectProperties.Instance.DeliveryCountry = savedLocation[6];
                        ProjectProperties.Instance.InstallLocationName = savedLocation[7];
                        ProjectProperties.Instance.InstallStreetAddress = savedLocation[8];
                        ProjectProperties.Instance.InstallStreetAddress2 = savedLocation[9];
                        ProjectProperties.Instance.InstallCity = savedLocation[10];
                        ProjectProperties.Instance.InstallState = savedLocation[11];
                        ProjectProperties.Instance.InstallZip = savedLocation[12];
                        ProjectProperties.Instance.InstallCountry = savedLocation[13];
                        // Clearing the section fields on No means the form keeps no client letter,
                        // underlay, custom view or general output data from this file.
                        _ClientLetter = null;
                        _Underlay = null;
                        _Custom3DViews = null;
                        _GeneralOutput = null;
                    }

                    // startedNew is true only when _xKCD already existed, so the design tabs of
                    // this file are appended to _xKCD only in that case.
                    bool startedNew = false;
                    // The first file read becomes _xKCD as a whole; a later read only has its
                    // DesignTab elements appended to it below.
                    if (_xKCD == null)
                    {
                        _xKCD = xKCD;
                        startedNew = false;
                    }
                    else
                    {
                        startedNew = true;
                    }

                    // Set KCD Control
                    bool chkKCD = true;
                    if (chkKCD)
                    {
                        // Only direct children of the root named DesignTab are treated as design
                        // tabs.
                        var DTs = from elem in xKCD.Root.Elements()
                                  where elem.Name == "DesignTab"
                                  select elem;
                        List<XElement> DesignTabs = DTs.ToList<XElement>();

                        if (startedNew)
                        {
                            // These elements already belong to xKCD, so LINQ to XML adds copies to
                            // _xKCD; the originals stay in xKCD, and the loop below reads those.
                            foreach (var newDT in DesignTabs)
                                _xKCD.Root.Add(newDT);

                            startedNew = false;
                        }

                        int i = 0;
                        foreach (XElement xDT in DesignTabs)
                        {
                            var _xDT = from elem in xDT.Elements()
                                       select elem;

                            // A new DesignTabInformation is built for each tab and stored in
                            // _DesignTabDictionary at the end of the loop body.
                            DesignTabInformation dpi = new DesignTabInformation();
                            dpi.PlayDesignerVer = playDesignerVersion;

                            // The first child of the tab is treated as the element holding the
                            // global attributes, so a tab with no children throws and ends the
                            // whole read with false, while tabs handled before it stay registered.
                            List<XElement> structureSettingsList = _xDT.ToList<XElement>();
                            bool GetAttribs = true;
                            if (GetAttribs)
                            {
                                // Global Attributes (First in file)
                                var globalAttribs = from attrib in structureSettingsList[0].Attributes()
                                                    select attrib;
                                List<XAttribute> attributes = globalAttribs.ToList<XAttribute>();
                                Dictionary<string, string> designTabDictionary = new Dictionary<string, string>();
                                foreach (var attrib in attributes)
                                {
                                    // Attribute names are unique per element, so Add cannot meet a
                                    // duplicate key.
                                    designTabDictionary.Add(attrib.Name.ToString(), attrib.Value);
                                }

                                // DrawnBy is the only key given a default. AgeRange,
                                // StructureNumber, SystemType, ProductType, MountingType,
                                // UseZoneWidth and UseZoneLength are read with the indexer, so a
                                // missing one throws KeyNotFoundException and the whole read
                                // returns false.
                                if (!designTabDictionary.ContainsKey("DrawnBy"))
                                {
                                    designTabDictionary.Add("DrawnBy", "---");
                                }

                                // Design Lock Attributes
                                XElement designLockElement = null;
                                // The first child named DesignLock in any letter case is taken as
                                // the lock element.
                                foreach (XElement item in structureSettingsList)
                                    if (item.Name.ToString().ToUpper() == "DESIGNLOCK")
                                    {
                                        designLockElement = item;
                                        break;
                                    }

                                List<XAttribute> lockAttributes = new List<XAttribute>();
                                
                                if (designLockElement != null)
                                {
                                    var results = from lockAttrib in designLockElement.Attributes()
                                                  select lockAttrib;
                                    lockAttributes = results.ToList<XAttribute>();
                                    dpi.DesignLockElement = designLockElement;
                                }

                                dpi.AgeRange = designTabDictionary["AgeRange"];

                                dpi.StructureNumber = designTabDictionary["StructureNumber"];
                                // The structure name is the value of the DesignTab element's first
                                // attribute, whatever that attribute is called.
                                dpi.StructureName = xDT.Attributes().First().Value;

                                // Structure numbers are recorded per file without duplicates, so
                                // two tabs that share a number add it only once.
                                if(!KCDStructureIndex[filename].Contains(dpi.StructureNumber))
                                    KCDStructureIndex[filename].Add(dpi.StructureNumber);

                                dpi.DrawnBy = designTabDictionary["DrawnBy"];

                                dpi.SystemType = designTabDictionary["SystemType"];
                                dpi.ProductType = designTabDictionary["ProductType"];

                                // Any product type other than STRUCTURE, in any case, forces
                                // SystemType to "None"; DT_Counts.SystemType is read separately
                                // below and does not see this change.
                                if (dpi.ProductType.ToUpper() != "STRUCTURE")
                                    dpi.SystemType = "None";

                                dpi.MountingType = designTabDictionary["MountingType"];

                                string UseZoneWidth = designTabDictionary["UseZoneWidth"];
                                string UseZoneLength = designTabDictionary["UseZoneLength"];

                                double w = Math.Ceiling(Convert.ToDouble(UseZoneWidth));
                                double l = Math.Ceiling(Convert.ToDouble(UseZoneLength));
                                dpi.UseZone = string.Format("{0}' x {1}'", w, l);

                                string lockedBy = string.Empty;
                                string lockDate = string.Empty;
                                // Lock attributes are used by position: the first holds the locker
                                // and the second the date. A missing or empty first attribute
                                // leaves the tab unlocked.
                                if (lockAttributes.Count > 0 && lockAttributes[0].Value.ToString() != "")
                                {
                                    // Get the name locking this design tab.
                                    try
                                    {
                                        // The lock key is itself the result of Decrypt, salted
                                        // with the PDU salt plus a fixed suffix; any failure in
                                        // this block is swallowed and leaves the tab unlocked.
                                        string mp = Decrypt("9kSBfDId3D8M9Jdz+Qve2g==", DataStructures.PDU.Instance.Salt + "inc");
                                        string elemV = lockAttributes[0].Value;
                                        string msg = PlayDesignerData.UTILITIES.Security.Decrypt(elemV, mp);
                                        if (msg != string.Empty)
                                        {
                                            string[] msgParts = msg.Split('~');
                                            string name = msgParts[0];
                                            lockedBy = StringUtilities.ConvertToCurrencyText(Convert.ToDouble(name));
                                        }

                                        // A lock element with only one attribute throws here, so
                                        // the tab is not marked as locked.
                                        elemV = lockAttributes[1].Value;
                                        msg = PlayDesignerData.UTILITIES.Security.Decrypt(elemV, mp);
                                        if (msg != string.Empty)
                                        {
                                            string[] msgParts = msg.Split('~');
                                            lockDate = msgParts[0];
                                        }

                                        bool validDate = false;
                                        // lockDT starts at the server time and is replaced only
                                        // when the decrypted date text converts.
                                        DateTime lockDT = GALMELIN_Operations.GetSQLServerTime();
                                        // Validate the Lock Date
                                        try
                                        {
                                            if (lockDate != string.Empty)
                                            {
                                                lockDT = Convert.ToDateTime(lockDate);
                                                validDate = true;
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        // The tab is marked Locked only when the decrypted date
                                        // text is non-empty and converts to a DateTime; otherwise
                                        // LockState stays null and the card shows "Unlocked".
                                        if (validDate)
                                        {
                                            dpi.DesignLock = true;
                                            dpi.LockState = "Locked";
                                        }
                                    }
                                    catch { }
                                }

                                string structName = xDT.Attributes().First() != null ? xDT.Attributes().First().Value.ToString() : "";
                                dpi.StructureName = structName;
                            }

                            // With getColors false, DesignTabColorScheme is not filled from the
                            // ColorScheme element in this method.
                            bool getColors = false;
                            if (getColors)
                            {
                                #region Get Custom Colors


                                // Colors
                                var globalColorSettings = from colorsetting in xDT.Elements()
                                                          where colorsetting.Name == "ColorScheme"
                                                          select colorsetting;

                                foreach (var item in globalColorSettings.Elements())
                                {
                                    string key = item.Attributes().First().Value;
                                    string value = item.Attributes().Last().Value;
                                    ColorableItem ci = new ColorableItem { Prefix = key, ColorValue = value };

                                    if (!dpi.DesignTabColorScheme.ContainsKey(key))
                                        dpi.DesignTabColorScheme.Add(key, ci);
                                }
                                #endregion
                            }

                            bool getCounts = true;
                            if (getCounts)
                            {
                                #region Design Tab Properties

                                // DT Properties
                                try
                                {
                                    dpi.DT_Counts.CollarCount = Convert.ToInt32(xDT.Element("StructureProperties").Attribute("CollarCount").Value);
                                    // CollarCountR35 is optional: when it is absent or zero,
                                    // GetR35CollarsCountForDesignTab is asked, and its answer is
                                    // kept only if it is not zero.
                                    dpi.DT_Counts.CollarCountR35 = xDT.Element("StructureProperties").Attribute("CollarCountR35") != null ? Convert.ToInt32(xDT.Element("StructureProperties").Attribute("CollarCountR35").Value) : 0;
                                    if (dpi.DT_Counts.CollarCountR35 == 0)
                                    {
                                        int r35Count = GetR35CollarsCountForDesignTab(_MainWindow, dpi);
                                        if (r35Count != 0) dpi.DT_Counts.CollarCountR35 = r35Count;
                                    }
                                    dpi.DT_Counts.DTD_HW2_Count = Convert.ToInt32(xDT.Element("StructureProperties").Attribute("DTD_HW2_Count").Value);
                                    dpi.DT_Counts.DTD_HW3_Count = Convert.ToInt32(xDT.Element("StructureProperties").Attribute("DTD_HW3_Count").Value);
                                    dpi.DT_Counts.ETE_HW_Count = Convert.ToInt32(xDT.Element("StructureProperties").Attribute("ETE_HW_Count").Value);
                                    dpi.DT_Counts.EHW = Convert.ToInt32(xDT.Element("StructureProperties").Attribute("EHW").Value);
                                    dpi.DT_Counts.EHW_Override = Convert.ToInt32(xDT.Element("StructureProperties").Attribute("EHW_Override").Value);
                                    dpi.DT_Counts.Powdercoat_Colors = Convert.ToInt32(xDT.Element("ColorCounts").Attribute("Powdercoat_Colors").Value);
                                    dpi.DT_Counts.PlayTuff_Colors = Convert.ToInt32(xDT.Element("ColorCounts").Attribute("PlayTuff_Colors").Value);
                                    dpi.DT_Counts.SystemType = xDT.Element("StructureProperties").Attribute("SystemType").Value;
                                    dpi.DT_Counts.ProductType = xDT.Element("StructureProperties").Attribute("ProductType").Value;
                                }
                                catch (Exception exc)
                                {
                                    Console.WriteLine(exc.Message);
                                }

                                #endregion
                            }

                            bool getComponents = true;
                            if (getComponents)
                            {
                                // Get Design Tab Component List
                                var globalCompSettings = from comp2d in xDT.Elements()
                                                         where comp2d.Name == "Component2D"
                                                         select comp2d;

                                #region Set Upcharges IF set by another designer

                                // These defaults stay in place when the tab has no PriceOverrides
                                // element or that element has no children.
                                string Total = "0";
                                string CostPercent = "0";
                                string CostCode = string.Empty;

                                // Elements on a sequence returns a sequence, so the real gate is
                                // the Count check below: any child under any PriceOverrides
                                // element of the tab.
                                var priOverrides = xDT.Elements("PriceOverrides");
                                if (priOverrides != null && priOverrides.Elements("LineItem") != null)
                                {
                                    if (priOverrides.Elements().Count() > 0)
                                    {
                                        // Two layouts are read. With more than one attribute,
                                        // Total, CostPercent and CostCode are separate encrypted
                                        // attributes; with exactly one, its decrypted text is
                                        // split on '|', each piece is decrypted again, and pieces
                                        // 2, 3 and 4 give Total, CostPercent and CostCode.
                                        foreach (var p in priOverrides.Attributes())
                                        {
                                            if (priOverrides.Attributes().Count() > 1)
                                            {
                                                switch (p.Name.ToString())
                                                {
                                                    case "Total":
                                                        Total = PlayDesignerData.UTILITIES.Security.Decrypt(p.Value, "<price-override-key>");
                                                        break;
                                                    case "CostPercent":
                                                        CostPercent = PlayDesignerData.UTILITIES.Security.Decrypt(p.Value, "<price-override-key>");
                                                        break;
                                                    case "CostCode":
                                                        CostCode = PlayDesignerData.UTILITIES.Security.Decrypt(p.Value, "<price-override-key>");
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                List<string> pList = PlayDesignerData.UTILITIES.Security.Decrypt(p.Value, "<price-override-key>").Split('|').ToList<string>();
                                                List<string> _p = new List<string>();
                                                foreach (string s in pList)
                                                {
                                                    _p.Add(PlayDesignerData.UTILITIES.Security.Decrypt(s, "<price-override-key>"));
                                                }
                                                // Positions are zero-based, so a packed value of
                                                // five pieces takes its third, fourth and fifth
                                                // entries; fewer than five pieces throws and ends
                                                // the whole read with false.
                                                Total = _p[2]; CostPercent = _p[3]; CostCode = _p[4];
                                            }
                                        }

                                        // po starts as one default PricingOverride, so later
                                        // indexing finds an entry even when the database log is
                                        // not consulted.
                                        List<PricingOverride> po = new List<PricingOverride>()
                                        {
                                            new PricingOverride()
                                        };

                                        // With getPricingOverrides false, the database log lookup
                                        // and the mismatch prompt below are skipped, and the
                                        // file's override values are used as read.
                                        bool getPricingOverrides = false;
                                        if (getPricingOverrides)
                                        {
                                            po = GetPricingOverrideLog();
                                            // When enabled, the log is fetched again after each
                                            // ThreadDelay until it is not null.
                                            while (po == null)
                                            {
                                                Utilities.Utilities.ThreadDelay();
                                                po = GetPricingOverrideLog();
                                            }

                                            string CostPercentLog = "0";
                                            if (po.Count > 0 && po[0] != null)
                                                CostPercentLog = po[0].CostPercent.ToString();
                                            else
                                            {
                                                po = new List<PricingOverride>()
                                                {
                                                    new PricingOverride()
                                                };
                                            }

                                            // When the log is used, its first entry's CostPercent
                                            // replaces the value read from the file.
                                            if (CostPercent != CostPercentLog)
                                                CostPercent = CostPercentLog;
                                        }

                                        int l = 0;
                                        List<PricingOverride> lineOverrides = new List<PricingOverride>();
                                        // Every LineItem child of every PriceOverrides element
                                        // becomes one PricingOverride; its DesignTab is set to the
                                        // element's name, which is LineItem here.
                                        foreach (var p in priOverrides.Elements("LineItem"))
                                        {
                                            PricingOverride poverride = new PricingOverride { DesignTab = p.Name.ToString() };


                                            string desc = string.Empty;
                                            string over = string.Empty;
                                            string per = string.Empty;
                                            // A first attribute named Data holds a packed,
                                            // twice-encrypted list whose pieces 2, 3 and 4 are
                                            // description, override and percent; otherwise each
                                            // value sits in its own encrypted attribute.
                                            if (p.Attributes().First().Name == "Data")
                                            {
                                                var _p = p.Attributes().First();
                                                List<string> pList = PlayDesignerData.UTILITIES.Security.Decrypt(_p.Value, "<price-override-key>").Split('|').ToList<string>();
                                                List<string> _pList = new List<string>();
                                                foreach (string s in pList)
                                                {
                                                    _pList.Add(PlayDesignerData.UTILITIES.Security.Decrypt(s, "<price-override-key>"));
                                                }
                                                desc = _pList[2];
                                                over = _pList[3];
                                                per = _pList[4];
                                            }
                                            else
                                            {
                                                if (p.Attribute("Description") != null)
                                                    desc = PlayDesignerData.UTILITIES.Security.Decrypt(p.Attribute("Description").Value, "<price-override-key>");
                                                if (p.Attribute("Override") != null)
                                                    over = PlayDesignerData.UTILITIES.Security.Decrypt(p.Attribute("Override").Value, "<price-override-key>");
                                                if (p.Attribute("Percent") != null)
                                                    per = PlayDesignerData.UTILITIES.Security.Decrypt(p.Attribute("Percent").Value, "<price-override-key>");
                                            }

                                            // When decryption gives an empty string, the
                                            // attribute's raw text is used; if that attribute is
                                            // absent, the lookup throws and the whole read returns
                                            // false.
                                            if (desc == string.Empty)
                                                poverride.Description = p.Attribute("Description").Value;
                                            else
                                                poverride.Description = desc;

                                            if (over == string.Empty)
                                                poverride.Override = Convert.ToDouble(p.Attribute("Override").Value);
                                            else
                                            {
                                                poverride.Override = Convert.ToDouble(over);
                                                if (getPricingOverrides)
                                                {
                                                    double ov = 0;
                                                    try
                                                    {
                                                        if (po.Count >= l - 1)
                                                            ov = po[l].Override;
                                                    }
                                                    catch { }

                                                    // The logged override is taken by the line's
                                                    // position l, and the user decides whether it
                                                    // replaces the file's value.
                                                    if (poverride.Override != ov)
                                                    {
                                                        string msg = string.Format("The Price Override in the KCD does not match the database. Update Price override with the value listing in the database?");
                                                        MessageBoxResult msgResult = MessageBox.Show(msg, "Price Override Discrepancy", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                                        if (msgResult == MessageBoxResult.Yes)
                                                        {
                                                            MessageBox.Show(string.Format("The pricing override in the KCD file does not match the pricing override logged in the database. Setting the override amount from {0} to {1}", over, ov));
                                                            poverride.Override = ov;
                                                        }
                                                    }
                                                }
                                            }

                                            // The same rule as for Override applies: an empty
                                            // decrypted percent means the raw Percent attribute
                                            // text is converted instead.
                                            if (per == string.Empty)
                                            {
                                                poverride.Percent = Convert.ToDouble(p.Attribute("Percent").Value);
                                            }
                                            else { poverride.Percent = Convert.ToDouble(per); }

                                            // Each LineItem is added to the list, so after the
                                            // loop it holds every LineItem.
                                            lineOverrides.Add(poverride);
                                            // The same list object is assigned on every pass, so
                                            // dpi.DT_Counts.PricingOverrides ends up holding all
                                            // line items; DT_Counts is reassigned after the
                                            // component loop.
                                            dpi.DT_Counts.PricingOverrides = lineOverrides;
                                            l++;
                                        }
                                    }
                                }

                                #endregion

                                // Each Component2D child becomes a component in
                                // dpi.DesignTabComponentList, unless its file is unknown or its ID
                                // is already present.
                                foreach (XElement s in globalCompSettings)
                                {
                                    string filenameonly = s.Element("FileName").Value;
                                    string _activeMount = s.Element("ActiveMount").Value;
                                    // Any ActiveMount text other than the two matched values keeps
                                    // NONE.
                                    ActiveMountEnum activeMount = ActiveMountEnum.NONE;
                                    // Matching is exact and case-sensitive, so "in_ground" maps to
                                    // NONE.
                                    switch (_activeMount)
                                    {
                                        case "In_Ground":
                                            activeMount = ActiveMountEnum.IN_GROUND;
                                            break;
                                        case "Surface_Mount":
                                            activeMount = ActiveMountEnum.SURFACE_MOUNT;
                                            break;
                                    }
                                    string partnumber = s.Element("PartNumber").Value.ToString();

                                    // A name found in the replacement log is swapped for its new
                                    // file name before the ComponentDataDictionary lookup below,
                                    // so the lookup uses the new name.
                                    if (_MainWindow.ReplacementLogXML.ContainsKey(filenameonly))
                                        filenameonly = _MainWindow.ReplacementLogXML[filenameonly].NewFileName;

                                    // ID, FileName, Revision, PartNumber, DesignHeight,
                                    // ActiveMount and AccessoryLocations are required; a missing
                                    // one, an ID that is not a GUID or a non-integer height throws
                                    // and ends the whole read with false. Flag and QtyOverride are
                                    // optional and default to an empty string and 0.
                                    Component2D comp2d = new Component2D
                                    {
                                        ID = new Guid(s.Element("ID").Value),
                                        FileName = filenameonly,
                                        Flag = s.Element("Flag") != null ? s.Element("Flag").Value : string.Empty,
                                        Revision = s.Element("Revision").Value,
                                        PartNumber = partnumber,
                                        DesignHeight = Convert.ToInt32(s.Element("DesignHeight").Value.ToString()),
                                        QtyOverride = s.Element("QtyOverride") != null ? Convert.ToInt32(s.Element("QtyOverride").Value.ToString()) : 0,
                                        ActiveMount = activeMount,
                                    };

                                    // FlagColor is optional; text that GetBrushFromHexString
                                    // cannot convert gives a black flag.
                                    string flgColor = s.Element("FlagColor") != null ? s.Element("FlagColor").Value : string.Empty;
                                    if (flgColor != string.Empty)
                                    {
                                        try
                                        {
                                            comp2d.FlagColor = Converter.GetBrushFromHexString(flgColor);
                                        }
                                        catch
                                        {
                                            comp2d.FlagColor = Brushes.Black;
                                        }
                                    }

                                    // Post IDs from the file are copied by position onto
                                    // comp2d.PostLocations only when both counts match; with any
                                    // other count the component keeps its own post IDs.
                                    XElement xPostLocs = s.Element("PostLocations");
                                    if (xPostLocs != null)
                                    {
                                        List<Guid> guids = new List<Guid>();
                                        foreach (XElement posLoc in xPostLocs.Elements("PostInformation"))
                                        {
                                            Guid gId = new Guid(posLoc.Element("PostID").Value);
                                            guids.Add(gId);
                                        }

                                        if (guids.Count == comp2d.PostLocations.Count)
                                        {
                                            List<PostInformation> _piList = new List<PostInformation>();
                                            for (int pl = 0; pl < comp2d.PostLocations.Count; pl++)
                                            {
                                                PostInformation pi = comp2d.PostLocations[pl];
                                                pi.PostID = guids[pl];
                                                _piList.Add(pi);
                                            }
                                            comp2d.PostLocations = _piList;
                                        }
                                    }

                                    // The part number from ComponentDataDictionary replaces the
                                    // one in the file. A file name not in the dictionary shows a
                                    // message and skips only this component, and the read goes on.
                                    if (ComponentDataDictionary.Instance.ContainsKey(filenameonly))
                                        comp2d.PartNumber = ComponentDataDictionary.Instance[filenameonly].Partnumber;
                                    else
                                    {
                                        MessageBox.Show(string.Format("Cannot find the file: {0}. This KCD file contains invalid or discontinued files.", filenameonly));
                                        continue;
                                    }

                                    // The first child of AccessoryLocations is taken as the ID of
                                    // another Component2D in the same tab; when such a component
                                    // exists, the accessory list is replaced by one entry with
                                    // that ID.
                                    var capParent = s.Element("AccessoryLocations").Elements();
                                    if (capParent.Count() > 0)
                                    {
                                        string PostCapID = capParent.First().Value;
                                        var accessoryLocs = from cap in globalCompSettings
                                                            where cap.Element("ID").Value == PostCapID
                                                            select cap;
                                        if (accessoryLocs.Count() > 0)
                                            comp2d.AccessoryLocations = new List<AccessoryInformation>()
                                            { new AccessoryInformation() { AccessoryID = new Guid(accessoryLocs.First().Element("ID").Value) } };
                                    }

                                    bool cleanExtra = false;
                                    // Male and female pivots, with or without the X5 prefix, are
                                    // all stored as the female pivot file. Only the X5 variants
                                    // set cleanExtra, which adds 5 to Qty, so an X5 male pivot
                                    // becomes a female pivot with its default Qty plus 5.
                                    if (comp2d.FileName == "540400-BorderTimber_FemalePivot" || comp2d.FileName == "540400-BorderTimber_MalePivot")
                                    {
                                        comp2d.FileName = "540400-BorderTimber_FemalePivot";
                                    }
                                    else if (comp2d.FileName == "540400X5-BorderTimber_FemalePivot" || comp2d.FileName == "540400X5-BorderTimber_MalePivot")
                                    {
                                        comp2d.FileName = "540400-BorderTimber_FemalePivot";
                                        cleanExtra = true;
                                    }

                                    if (cleanExtra)
                                        comp2d.Qty += 5;

                                    // Components are keyed by the ID text, so a repeated ID keeps
                                    // the first component read.
                                    if (!dpi.DesignTabComponentList.ContainsKey(comp2d.ID.ToString()))
                                        dpi.DesignTabComponentList.Add(comp2d.ID.ToString(), comp2d);
                                }
                            }

                            // Counts are recomputed from dpi after the components are in place,
                            // and the result replaces DT_Counts, including the values set above.
                            dpi.DT_Counts = GetDesignTabCounts(dpi);

                            // Thumbnail Image
                            var imageBytes = from eleme in xDT.Elements()
                                             where eleme.Name == "ThumbnailImage"
                                             select eleme as XElement;
                            // Only tabs with a ThumbnailImage get a card; tabs without one are
                            // still registered in _DesignTabDictionary below.
                            if (imageBytes.Count() > 0)
                            {
                                var resultsImageBytes = from data in imageBytes.Descendants("ByteArray").Attributes()
                                                        select data;
                                // The image comes from the first ByteArray attribute found under
                                // the thumbnail, decoded from Base64; text that is not valid
                                // Base64 throws and ends the whole read with false.
                                dpi.ByteArray = Convert.FromBase64String(resultsImageBytes.First().Value);
                                dpi.StructureImage.Source = Converter.ByteToImage(dpi.ByteArray);
                                RenderOptions.SetBitmapScalingMode(dpi.StructureImage, BitmapScalingMode.HighQuality);

                                // Each card is a Border holding a vertical StackPanel, which holds
                                // a Grid with the image and delete button above a panel of field
                                // rows; the Border's Tag is replaced below with the tab's
                                // DesignTabData.
                                Border bdr = new Border()
                                {
                                    Margin = new Thickness(5, 5, 0, 5),
                                    Background = Converter.GetBrushFromHexString("#FF777777"),
                                    Tag = dpi.StructureNumber
                                };

                                StackPanel sPanel = new StackPanel
                                {
                                    Orientation = Orientation.Vertical,
                                    Background = Converter.GetBrushFromHexString("#FF999999")
                                };

                                Grid grd = new Grid();
                                // The image's Tag carries the tab's line-by-line pricing for
                                // StructureImage_MouseDown.
                                Image img = new Image
                                {
                                    Source = dpi.StructureImage.Source,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    VerticalAlignment = VerticalAlignment.Top,
                                    Width = 200,
                                    Height = 140,
                                    Tag = dpi.DT_Counts.LineByLinePricing
                                };

                                img.MouseDown += StructureImage_MouseDown;

                                grd.Children.Add(img);

                                Button btn = new Button
                                {
                                    Content = "\xE106",
                                    FontSize = 12,
                                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                    FontWeight = FontWeights.Normal,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    Margin = new Thickness(0, 0, 0, 0),
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    HorizontalAlignment = HorizontalAlignment.Right,
                                    VerticalAlignment = VerticalAlignment.Top,
                                    Width = 20,
                                    Height = 22
                                };
                                // In preview mode the delete button is neither wired nor shown, so
                                // the card cannot be removed from there.
                                if (!_PreviewMode)
                                {
                                    btn.Click += DeleteDesignTabBtn_Click;
                                    grd.Children.Add(btn);
                                }

                                sPanel.Children.Add(grd);

                                string _structureNumber = dpi.StructureNumber;
                                string _structureName = dpi.StructureName;

                                string _systemType = StringUtilities.ConvertEnumSystemTypeToFriendly(dpi.SystemType);
                                string _installationType = StringUtilities.ConvertEnumMountingTypeToFriendly(dpi.MountingType);
                                // Post material falls back to "Steel", lock status to "Unlocked"
                                // and lock date to "---" when dpi has no value.
                                string _postMaterial = dpi.PostMaterial == null ? "Steel" : dpi.PostMaterial;
                                string _useZone = dpi.UseZone;
                                string _ageRange = StringUtilities.ConvertEnumAgeRangeToFriendly(dpi.AgeRange);
                                string _surfaceType = dpi.SurfacingType;
                                string _surfaceDepth = dpi.SurfacingDepth;
                                string _lockStatus = dpi.LockState == null ? "Unlocked" : dpi.LockState;
                                string _lockDate = dpi.LockDate == null ? "---" : dpi.LockDate;
 
                                string _price = dpi.DT_Counts.CurrentRetailPrice;

                                // Six rows are always shown, surfacing type and depth only when
                                // they are not empty, and Lock Status and Price always come last.
                                List<FieldType> fields = new List<FieldType>()
                                {
                                    new FieldType()
                                    {
                                        Name = "Structure#",
                                        Value = _structureNumber
                                    },
                                    new FieldType()
                                    {
                                        Name = "System Type",
                                        Value = _systemType
                                    },
                                    new FieldType()
                                    {
                                        Name = "Installation Type",
                                        Value = _installationType
                                    },
                                    new FieldType()
                                    {
                                        Name = "Post Material",
                                        Value = _postMaterial
                                    },
                                    new FieldType()
                                    {
                                        Name = "Use Zone",
                                        Value = _useZone
                                    },
                                    new FieldType()
                                    {
                                        Name = "Age Range",
                                        Value = _ageRange
                                    }
                                };

                                if (_surfaceType != string.Empty) fields.Add(new FieldType()
                                {
                                    Name = "Surfacing Type",
                                    Value = _surfaceType
                                });

                                if (_surfaceDepth != string.Empty) fields.Add(new FieldType()
                                {
                                    Name = "Surfacing Depth",
                                    Value = _surfaceDepth
                                });

                                fields.Add(new FieldType()
                                {
                                    Name = "Lock Status",
                                    Value = _lockStatus

                                });

                                fields.Add(new FieldType()
                                {
                                    Name = "Price",
                                    Value = _price

                                });

                                StackPanel spanel = new StackPanel()
                                {
                                    Orientation = Orientation.Vertical,
                                    Background = Converter.GetBrushFromHexString("#FFABABAB")
                                };

                                int ctr = 1;
                                foreach (FieldType field in fields)
                                {
                                    // Rows after the first get a top margin of -8 to pull them
                                    // closer to the row above.
                                    Thickness thick = ctr == 1 ? new System.Windows.Thickness(0) : new Thickness(0, -8, 0, 0);
                                    CreateStructureDataHStack(spanel, thick, field.Name, field.Value);
                                    ctr++;
                                }
                                if (spanel.Children.Count > 0) sPanel.Children.Add(spanel);

                                bdr.Child = sPanel;
                                // Create tag containing related data.
                                DesignTabData dtData = new DesignTabData
                                {
                                    PDVersion = playDesignerVersion,
                                    KCDFilename = filename,
                                    StructureNumber = _structureNumber,
                                    StructureName = _structureName,
                                    SystemType = _systemType,
                                    InstallationType = _installationType,
                                    PostMaterial = _postMaterial,
                                    UseZoneWidth = _useZone.Split('x')[0].Trim().Replace("'", ""),
                                    UseZoneLength = _useZone.Split('x')[1].Trim().Replace("'", ""),
                                    Image = EncodeToString(dpi.ByteArray),
                                    SurfacingType = _surfaceType,
                                    SurfacingDepth = _surfaceDepth,
                                    AgeRange = _ageRange,
                                    Budget = string.Empty,
                                    ColorScheme = "See KCD",
                                    Price = _price.GetDoubleFromCurrency(),
                                    DT_Counts = dpi.DT_Counts,
                                    Notes = string.Empty
                                };
                                // The use zone text is split back into numbers, so "25' x 30'"
                                // gives UseZoneWidth "25" and UseZoneLength "30". This DataData is
                                // built with the name and number as read, before any
                                // de-duplication suffix is added below.
                                bdr.Tag = dtData;

                                // The delete button keeps its card in Tag so
                                // DeleteDesignTabBtn_Click can find the Border to remove.
                                btn.Tag = bdr;

                                // Cards are appended, so reading several files adds all their tabs
                                // to the same panel.
                                DesignTabImagesWp.Children.Add(bdr);

                                KCDContentControl.Visibility = Visibility.Visible;
                            }

                            ++i;

                            // The dictionary key is the name and number joined by '|', for example
                            // "Tower|S-1".
                            string tag = string.Format("{0}|{1}", dpi.StructureName, dpi.StructureNumber);
                            dpi.Tag = tag;
                            // A non-null CurrentPrice on dpi replaces the retail price in
                            // DT_Counts.
                            if (dpi.CurrentPrice != null) dpi.DT_Counts.CurrentRetailPrice = dpi.CurrentPrice;

                            // The first tab with a given tag is stored under it unchanged.
                            if (!_DesignTabDictionary.ContainsKey(tag))
                            {
                                // Parsing the element's text gives a separate copy, so later edits
                                // to DesignTabXElement do not change xKCD or _xKCD.
                                XElement dtXElement = XElement.Parse(xDT.ToString());
                                dpi.DesignTabXElement = dtXElement;

                                _DesignTabDictionary.Add(tag, dpi);
                            }
                            else
                            {
                                XElement dtXElement = XElement.Parse(xDT.ToString());
                                dpi.DesignTabXElement = dtXElement;

                                // On a clash, GetRandomNumber(10000, 99999) gives a suffix added
                                // to both parts, so "Tower|S-1" might become
                                // "Tower_48213|S-1_48213"; new numbers are drawn, 15 ms apart,
                                // until the tag is free.
                                double random = GetRandomNumber(10000, 99999);
                                tag = string.Format("{0}_{2}|{1}_{2}", dpi.StructureName, dpi.StructureNumber, random);
                                while (_DesignTabDictionary.ContainsKey(tag))
                                {
                                    Thread.Sleep(15);
                                    random = GetRandomNumber(10000, 99999);
                                    tag = string.Format("{0}_{2}|{1}_{2}", dpi.StructureName, dpi.StructureNumber, random);
                                }

                                // The stored name and number take the same suffix as the tag,
                                // while the card built above keeps the values without it.
                                dpi.StructureName = string.Format("{0}_{1}", dpi.StructureName, random);
                                dpi.StructureNumber = string.Format("{0}_{1}", dpi.StructureNumber, random);

                                _DesignTabDictionary.Add(tag, dpi);
                            }
                        }
                    }

                    // True is returned once every tab has been handled, even when some components
                    // were skipped or some counts failed to read.
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                // Any exception not handled inside, such as a missing required element, an
                // undecodable file or a bad number, ends the read with false.
                return false;
            }
        }
    }
}
