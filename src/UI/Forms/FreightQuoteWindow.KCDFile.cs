/*
 * Loads a KCD project file, which may be plain XML or encrypted, and merges its design tabs into
 * the window's state. Project properties and the shipping and installation addresses go into the
 * ProjectProperties singleton, and the account number goes into _RepAccountNum. Each DesignTab
 * element then becomes a DesignTabInformation holding its structure attributes, lock state, price
 * overrides, 2D components and counts, and is stored in _DesignTabDictionary under a unique
 * random-suffixed key. A tab that has a ThumbnailImage also gets a card in DesignTabImagesWp. The
 * first file loaded becomes _xKCD, and the DesignTab elements of later files are appended to it,
 * while KCDStructureIndex records the structure numbers seen for each file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PurchaseManager.UI.Forms {
    /// <summary>
    /// Interaction logic for FreightQuoteWindow.xaml
    /// </summary>
    public partial class FreightQuoteWindow : System.Windows.Window {
        
        #region Methods
        /// <summary>
        /// Returns false without touching any state when the file is missing or zero length. Any
        /// exception that no inner block catches also returns false, but whatever was already
        /// written keeps its value: the KCDStructureIndex entry, ProjectProperties fields, _xKCD
        /// and dictionary entries for earlier tabs.
        /// </summary>
        public bool ReadKCDFile(string filename, bool silent) {
            // Both checks run before anything else, so a zero-byte file never reaches the
            // first-line read, which would fail on an empty list.
            if (System.IO.File.Exists(filename) && new System.IO.FileInfo(filename).Length > 0) {
                try {
                    //----------------------
                    var newFileName = filename;
                    // The upper-case comparison makes the extension test case-insensitive, and it
                    // matches ".KCD" anywhere in the name. For example "job.Kcd" is kept as is,
                    // "job" becomes "job.kcd", and "job.kcd.bak" is also kept unchanged.
                    if (!filename.ToUpper().Contains(".KCD"))
                        newFileName = filename + ".kcd";

                    System.Xml.Linq.XDocument xRoot = null;

                    // Only the first line of this text read is used, to decide whether the content
                    // is plain XML or needs decrypting.
                    var lines = PurchaseManager.Utilities.StringUtilities.ReadTxtListFromFile(newFileName);
                    // A first line shorter than five characters makes Substring throw, and the
                    // outer catch turns that into a false return.
                    var cryptKeyCheck = lines[0].Substring(0, 5);

                    // Anything that does not start with the XML declaration is treated as
                    // encrypted, so a plain XML file written without a declaration also takes the
                    // decryption path.
                    if (cryptKeyCheck != "<?xml")
                    {
                        // The AES key is produced by decrypting a stored value with a salt. Its
                        // value is never shown here.
                        var key = PlayDesignerData.UTILITIES.Security.Decrypt("<kcd-file-key>", PurchaseManager.Utilities.GALMELIN_Quavivan.Salt);
                        xRoot = PurchaseManager.Utilities.AES.DecryptKCDToMemory(filename, key);
                    } else xRoot = System.Xml.Linq.XDocument.Load(newFileName);

                    // The index is keyed by the name as passed in, not newFileName. The list is
                    // created only once, so loading the same file again adds to the existing list,
                    // and later steps add structure numbers to it without duplicates.
                    if (!KCDStructureIndex.ContainsKey(filename)) KCDStructureIndex.Add(filename, new List<string>());
                    //----------------

                    //---------------- General Output
                    var xGenOut = xRoot.Root.Element("GeneralOutput");

                    // Stays "Unknown" when GeneralOutput is absent, has no children, or its first
                    // child lacks PlayDesignerVersion, because the catch below swallows the
                    // failure.
                    var designToolVer = "Unknown";

                    try
                    {
                        var elementss = from elem in xGenOut.Elements() select elem;
                        var xelements = elementss.ToList();
                        var xGenOutInfo = xelements[0];
                        // Only the first child of GeneralOutput is consulted. The Replace shortens
                        // the product prefix, so "PurchaseManager2" becomes "PM_2".
                        designToolVer = xGenOutInfo.Attribute("PlayDesignerVersion").Value.Replace("PurchaseManager", "PM_");
                    }
                    catch
                    { }
                    //-----

                    var xProject = xRoot.Root.Element("ProjectProperties");

                    // ProjectProperties is required. If it is missing, xProject is null, calling
                    // Elements on it throws, and the outer catch returns false.
                    var elements = from elem in xProject.Elements() select elem;
                    var contXProjectElements = elements.ToList();
                    var PropertiesS = from attrib in xProject.Attributes() select attrib;
                    var contProjectProperties = PropertiesS.ToList();
                    // Attributes are keyed by name. XML forbids two attributes of the same name on
                    // one element, so ToDictionary cannot hit a duplicate key.
                    var PropertiesDicKPS = contProjectProperties.ToDictionary(p => p.Name.ToString(), p => p);

                    var proj = string.Empty;
                    var projNum = string.Empty;
                    var projType = string.Empty;
                    var site = string.Empty;
                    var contract = string.Empty;
                    var budget = string.Empty;
                    var repfirst = string.Empty;
                    var repLast = string.Empty;

                    try
                    {
                        if (PropertiesDicKPS.ContainsKey("ProjectName")) proj = PropertiesDicKPS["ProjectName"].Value;
                        if (PropertiesDicKPS.ContainsKey("ProjectNumber")) projNum = PropertiesDicKPS["ProjectNumber"].Value;
                        // Unlike the other values, the account number is written straight to a
                        // field of the window instead of a local.
                        if (PropertiesDicKPS.ContainsKey("AccountNum")) _RepAccountNum = PropertiesDicKPS["AccountNum"].Value;

                        if (PropertiesDicKPS.ContainsKey("ProjectType"))
                        {
                            projType = PropertiesDicKPS["ProjectType"].Value;
                        }

                        if (PropertiesDicKPS.ContainsKey("SalesOriginId"))
                        {
                            site = PropertiesDicKPS["SalesOriginId"].Value;
                        }

                        if (PropertiesDicKPS.ContainsKey("Contract"))
                        {
                            contract = PropertiesDicKPS["Contract"].Value;
                            // A Contract attribute that is present but empty becomes "None". An
                            // absent Contract leaves contract as string.Empty.
                            if (contract == string.Empty) contract = "None";
                        }

                        // Every property here is optional. A missing one leaves its local as
                        // string.Empty.
                        if (PropertiesDicKPS.ContainsKey("Budget")) budget = PropertiesDicKPS["Budget"].Value;
                        if (PropertiesDicKPS.ContainsKey("SalesResponsibleFirstName")) repfirst = PropertiesDicKPS["SalesResponsibleFirstName"].Value;
                        if (PropertiesDicKPS.ContainsKey("SalesResponsibleLastName")) repLast = PropertiesDicKPS["SalesResponsibleLastName"].Value;
                    }
                    catch
                    { }

                    var DeliveryLocationName = string.Empty;
                    var DeliveryStreetAddress = string.Empty;
                    var DeliveryStreetAddress2 = string.Empty;
                    var DeliveryCity = string.Empty;
                    var DeliveryState = string.Empty;
                    var DeliveryZip = string.Empty;
                    var DeliveryCountry = string.Empty;

                    try
                    {
                        // If there is no Shipping element, xShipping is null and the first
                        // Attribute call throws. The empty catch then skips every delivery field,
                        // and the singleton keeps the values an earlier load left there.
                        var xShipping = xProject.Element("Shipping");

                        if (xShipping.Attribute("Name") != null)
                        {
                            // Each present attribute is written to the singleton first and then
                            // copied to the local, so both hold the same text. Absent attributes
                            // leave the singleton's previous value in place, so they are not
                            // reset.
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryLocationName = xShipping.Attribute("Name").Value;
                            DeliveryLocationName = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryLocationName;
                        }

                        if (xShipping.Attribute("StreetAddress") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress = xShipping.Attribute("StreetAddress").Value;
                            DeliveryStreetAddress = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress;
                        }

                        if (xShipping.Attribute("StreetAddress2") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress2 = xShipping.Attribute("StreetAddress2").Value;
                            DeliveryStreetAddress2 = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryStreetAddress2;
                        }

                        if (xShipping.Attribute("City") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCity = xShipping.Attribute("City").Value;
                            DeliveryCity = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCity;
                        }

                        if (xShipping.Attribute("State") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryState = xShipping.Attribute("State").Value;
                            DeliveryState = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryState;
                        }

                        if (xShipping.Attribute("Zip") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryZip = xShipping.Attribute("Zip").Value;
                            DeliveryZip = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryZip;
                        }

                        if (xShipping.Attribute("Country") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCountry = xShipping.Attribute("Country").Value;
                            DeliveryCountry = PurchaseManager.DataStructures.ProjectProperties.Instance.DeliveryCountry;
                        }
                    }
                    catch
                    { }

                    // The Element lookup sits outside the try but every Attribute call sits inside
                    // it. A missing Installation element is therefore swallowed in the same way as
                    // a missing Shipping element.
                    var xInstallation = xProject.Element("Installation");

                    var InstallLocationName = string.Empty;
                    var InstallStreetAddress = string.Empty;
                    var InstallStreetAddress2 = string.Empty;
                    var InstallCity = string.Empty;
                    var InstallState = string.Empty;
                    var InstallZip = string.Empty;
                    var InstallCountry = string.Empty;

                    try
                    {
                        // Same pattern as shipping: the singleton field is set first, then
                        // mirrored into the local of the same name.
                        if (xInstallation.Attribute("Name") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallLocationName = xInstallation.Attribute("Name").Value;
                            InstallLocationName = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallLocationName;
                        }

                        if (xInstallation.Attribute("StreetAddress") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress = xInstallation.Attribute("StreetAddress").Value;
                            InstallStreetAddress = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress;
                        }

                        if (xInstallation.Attribute("StreetAddress2") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress2 = xInstallation.Attribute("StreetAddress2").Value;
                            InstallStreetAddress2 = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallStreetAddress2;
                        }

                        if (xInstallation.Attribute("City") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCity = xInstallation.Attribute("City").Value;
                            InstallCity = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCity;
                        }

                        if (xInstallation.Attribute("State") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallState = xInstallation.Attribute("State").Value;
                            InstallState = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallState;
                        }

                        if (xInstallation.Attribute("Zip") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallZip = xInstallation.Attribute("Zip").Value;
                            InstallZip = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallZip;
                        }

                        if (xInstallation.Attribute("Country") != null)
                        {
                            PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCountry = xInstallation.Attribute("Country").Value;
                            InstallCountry = PurchaseManager.DataStructures.ProjectProperties.Instance.InstallCountry;
                        }
                    }
                    catch
                    { }


                    var result = System.Windows.MessageBoxResult.No;

                    if (result == System.Windows.MessageBoxResult.Yes)
                    {
                        ProjectNameTb.Text = proj;
                        _ClientLetter = xRoot.Root.Element("ClientLetter");
                        _Underlay = xRoot.Root.Element("Underlay");
                        _Custom3DViews = xRoot.Root.Element("Custom3DViews");
                        _GeneralOutput = xRoot.Root.Element("GeneralOutput");
                    }
                    else
                    {
                        _ClientLetter = null;
                        _Underlay = null;
                        _Custom3DViews = null;
                        _GeneralOutput = null;
                    }

                    // loadKCD is true only when a merged document already exists. On the first
                    // file xRoot becomes _xKCD and already holds its own DesignTabs.
                    var loadKCD = false;
                    if (_xKCD == null)
                    {
                        // The first document adopted keeps its own DesignTab elements, so nothing
                        // is appended on this path.
                        _xKCD = xRoot;
                        loadKCD = false;
                    }
                    else
                    {
                        loadKCD = true;
                    }

                    
                    var loadKCDFile = true;

                    if (loadKCDFile)
                    {
                        // Only direct children of the root named DesignTab are taken. ToList fixes
                        // the set before any of them are added to _xKCD, so appending cannot
                        // change what the loop below walks.
                        var designTabsE = from elem in xRoot.Root.Elements() where elem.Name == "DesignTab" select elem;
                        var designTabCol = designTabsE.ToList();

                        if (loadKCD)
                        {
                            // Adding an XElement that already has a parent clones it, so _xKCD
                            // gets copies and designTabCol still holds the originals.
                            foreach (var att in designTabCol) _xKCD.Root.Add(att);
                            // Reset so that appending happens once per call.
                            loadKCD = false;
                        }

                        var counter = 0;

                        foreach (var bct in designTabCol)
                        {
                            var designTabXColEl = from elem in bct.Elements() select elem;
                            // Every tab from this file carries the tool version read from
                            // GeneralOutput, or "Unknown".
                            var DT = new PurchaseManager.DataStructures.DesignTabInformation { PlayDesignerVer = designToolVer };
                            var designTabXEl = designTabXColEl.ToList();

                            var general = true;
                            if (general)
                            {
                                // The first child element of the tab is treated as its structure
                                // properties, whatever its name. A tab with no children throws
                                // here and the whole load returns false, while tabs processed
                                // before it stay in the dictionary.
                                var structurePropertiesX = designTabXEl[0];
                                var xAttribDT = structurePropertiesX.Attributes().ToList();

                                var xAttributesDicKP = new Dictionary<string, string>();
                                foreach (var p in xAttribDT)
                                {
                                    xAttributesDicKP.Add(p.Name.ToString(), p.Value);
                                }

                                // DrawnBy is the only optional key, defaulting to "---". AgeRange,
                                // StructureNumber, SystemType, ProductType, MountingType,
                                // UseZoneWidth and UseZoneLength must exist, or the indexer throws
                                // KeyNotFoundException and the load fails.
                                if (!xAttributesDicKP.ContainsKey("DrawnBy"))
                                {
                                    xAttributesDicKP.Add("DrawnBy", "---");
                                }

                                XElement seDT = null;
                                // Element names are compared upper-cased, so "DesignLock" and
                                // "designlock" both match. The first match wins.
                                foreach (var xDesignLockEl in designTabXEl)
                                    if (xDesignLockEl.Name.ToString().ToUpper() == "DESIGNLOCK")
                                    {
                                        seDT = xDesignLockEl;
                                        break;
                                    }

                                var designLockAttribDT = new List<XAttribute>();

                                if (seDT != null)
                                {
                                    designLockAttribDT = seDT.Attributes().ToList();
                                    DT.DesignLockElement = seDT;
                                }

                                DT.AgeRange = xAttributesDicKP["AgeRange"];
                                DT.StructureNumber = xAttributesDicKP["StructureNumber"];
                                // The name is the value of the tab's first attribute, whatever
                                // that attribute is called. It is assigned again from the same
                                // source further down.
                                DT.StructureName = bct.Attributes().First().Value;

                                // Records the structure number against this file name, adding each
                                // number once.
                                if (!KCDStructureIndex[filename].Contains(DT.StructureNumber)) KCDStructureIndex[filename].Add(DT.StructureNumber);

                                DT.DrawnBy = xAttributesDicKP["DrawnBy"];
                                DT.SystemType = xAttributesDicKP["SystemType"];
                                DT.ProductType = xAttributesDicKP["ProductType"];
                                // The comparison is case-insensitive. Any product type other than
                                // STRUCTURE, for example "Freestanding", forces SystemType to
                                // "None", while "Structure" keeps its value.
                                if (DT.ProductType.ToUpper() != "STRUCTURE") DT.SystemType = "None";
                                DT.MountingType = xAttributesDicKP["MountingType"];

                                var width = xAttributesDicKP["UseZoneWidth"];
                                var length = xAttributesDicKP["UseZoneLength"];

                                // Both dimensions are parsed with the current culture and rounded
                                // up. Width "31.2" and length "40" give 32 and 40, so UseZone is
                                // "32' x 40'".
                                var newWidth = Math.Ceiling(Convert.ToDouble(width));
                                var newLength = Math.Ceiling(Convert.ToDouble(length));

                                DT.UseZone = string.Format("{0}' x {1}'", newWidth, newLength);

                                var priceAmount = string.Empty;
                                var lockDate = string.Empty;

                                // Lock handling needs at least one DesignLock attribute with a
                                // non-empty first value. Attributes are read by position: the
                                // first holds the price and the second holds the lock timestamp.
                                if (designLockAttribDT.Count > 0 && designLockAttribDT[0].Value.ToString() != "")
                                {
                                    try
                                    {
                                        var keyDT = PlayDesignerData.UTILITIES.Security.Decrypt("<design-lock-key>", PurchaseManager.DataStructures.PDU.Instance.Salt + "inc");
                                        var saltCodePriceX = designLockAttribDT[0].Value;
                                        // The decrypted text is split on '~' and only the segment
                                        // before the first '~' is parsed as the price.
                                        var EPriceX = PlayDesignerData.UTILITIES.Security.Decrypt(saltCodePriceX, keyDT);
                                        if (EPriceX != string.Empty)
                                        {
                                            var splitstringEPriceX = EPriceX.Split('~');
                                            var pdPriceX = splitstringEPriceX[0];
                                            priceAmount = PurchaseManager.Utilities.StringUtilities.ConvertToCurrencyText(Convert.ToDouble(pdPriceX));
                                        }
                                        // A DesignLock with a single attribute makes index 1
                                        // throw. The catch below absorbs this, so the tab stays
                                        // unlocked.
                                        var saltCodeLockedX = designLockAttribDT[1].Value;
                                        var ELockX = PlayDesignerData.UTILITIES.Security.Decrypt(saltCodeLockedX, keyDT); //Decrypted DateTimestamp Value for Lock
                                        if (ELockX != string.Empty)
                                        {
                                            var splitstringELockX = ELockX.Split('~');
                                            var pdLockX = splitstringELockX[0];
                                            lockDate = pdLockX;
                                        }

                                        // Server time is the fallback start of the lock. It is
                                        // replaced by the decrypted lock date only when that date
                                        // is present and parses.
                                        var localDatetime = PurchaseManager.Utilities.GALMELIN_Operations.GetSQLServerTime();

                                        try
                                        {
                                            // An unparsable date is ignored, so the server time
                                            // stays as the start.
                                            if (lockDate != string.Empty) localDatetime = Convert.ToDateTime(lockDate);
                                        }
                                        catch
                                        { }

                                        // True while the lock start plus LockDuration days has not
                                        // yet passed the server time. With LockDuration 30, a lock
                                        // set 10 days ago gives true and the tab is marked Locked,
                                        // while a lock set 40 days ago gives false and the tab
                                        // stays unlocked.
                                        var hasLockExpired = localDatetime.AddDays(_MainWindow.LockDuration) >= PurchaseManager.Utilities.GALMELIN_Operations.GetSQLServerTime();
                                        if (hasLockExpired)
                                        {
                                            DT.DesignLock = true;
                                            DT.LockState = "Locked";
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                // The same first-attribute value as before is written back into
                                // StructureName.
                                var bDT = bct.Attributes().First() != null ? bct.Attributes().First().Value.ToString() : "";
                                DT.StructureName = bDT;
                            }
                            counter++;

                            var comp2D = true;
                            if (comp2D)
                            {
                                // This query is deferred. It is evaluated here in the foreach and
                                // again by the post-cap lookup inside that loop.
                                var components2D = from comp2d in designTabXEl where comp2d.Name == "Component2D" select comp2d;
                                var totalOverride = "0";
                                var percentOverride = "0";
                                var costCode = string.Empty;

                                // This is a sequence of every PriceOverrides child, so the
                                // Attributes and Elements calls below act across all of them
                                // together.
                                var contPriceOverrides = bct.Elements("PriceOverrides");

                                if (contPriceOverrides != null && contPriceOverrides.Elements("LineItem") != null)
                                {
                                    // Override parsing runs only when the PriceOverrides children
                                    // hold at least one child element of any name.
                                    if (contPriceOverrides.Elements().Count() > 0)
                                    {
                                        var attributesPriceOver = contPriceOverrides.Attributes();

                                        foreach (var attributeX in attributesPriceOver)
                                        {
                                            // With more than one attribute, each value is
                                            // encrypted on its own and chosen by name. With
                                            // exactly one, that attribute is a single encrypted
                                            // blob whose '|'-separated pieces are each decrypted
                                            // again.
                                            if (attributesPriceOver.Count() > 1)
                                            {
                                                switch (attributeX.Name.ToString())
                                                {
                                                    case "Total":
                                                        totalOverride = PlayDesignerData.UTILITIES.Security.Decrypt(attributeX.Value, "<price-override-key>");
                                                        break;
                                                    case "CostPercent":
                                                        percentOverride = PlayDesignerData.UTILITIES.Security.Decrypt(attributeX.Value, "<price-override-key>");
                                                        break;
                                                    case "CostCode":
                                                        costCode = PlayDesignerData.UTILITIES.Security.Decrypt(attributeX.Value, "<price-override-key>");
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                var decryptedPriceOverrides = PlayDesignerData.UTILITIES.Security.Decrypt(attributeX.Value, "<price-override-key>");
                                                var listOfData = decryptedPriceOverrides.Split('|').ToList();
                                                var listOfDataDecrypt = new List<string>();
                                                foreach (var v in listOfData)
                                                {
                                                    listOfDataDecrypt.Add(PlayDesignerData.UTILITIES.Security.Decrypt(v, "<price-override-key>"));
                                                }

                                                // Positions 2, 3 and 4 of the decrypted pieces hold
                                                // total, percent and cost code. A blob with fewer
                                                // than five pieces throws, and the load fails.
                                                totalOverride = listOfDataDecrypt[2];
                                                percentOverride = listOfDataDecrypt[3];
                                                costCode = listOfDataDecrypt[4];
                                            }
                                        }

                                        var priceOverCount = 0;
                                        var priceOverList = new List<PlayDesignerData.PricingOverride>();
                                        foreach (var lineItem in contPriceOverrides.Elements("LineItem"))
                                        {
                                            // DesignTab receives the element's name, which is
                                            // always "LineItem" in this loop.
                                            var priceO = new PlayDesignerData.PricingOverride { DesignTab = lineItem.Name.ToString() };

                                            var description = string.Empty;
                                            var poEachVal = string.Empty;
                                            var poPercentVal = string.Empty;

                                            // Only the first attribute is checked. If it is named
                                            // Data, the item uses the packed '|' format, where
                                            // positions 2 to 4 hold description, unit override and
                                            // percent. Otherwise each field is read from its own
                                            // encrypted attribute.
                                            if (lineItem.Attributes().First().Name == "Data")
                                            {
                                                var data = lineItem.Attributes().First();
                                                // A line item with no attributes makes First throw,
                                                // which ends the whole load.
                                                var dataNew = PlayDesignerData.UTILITIES.Security.Decrypt(data.Value, "<price-override-key>").Split('|').ToList();
                                                var dataNewDecrypt = new List<string>();
                                                foreach (var v in dataNew)
                                                {
                                                    dataNewDecrypt.Add(PlayDesignerData.UTILITIES.Security.Decrypt(v, "<price-override-key>"));
                                                }
                                                description = dataNewDecrypt[2];
                                                poEachVal = dataNewDecrypt[3];
                                                poPercentVal = dataNewDecrypt[4];
                                            }
                                            else
                                            {
                                                if (lineItem.Attribute("Description") != null)
                                                    description = PlayDesignerData.UTILITIES.Security.Decrypt(lineItem.Attribute("Description").Value, "<price-override-key>");
                                                if (lineItem.Attribute("Override") != null)
                                                    poEachVal = PlayDesignerData.UTILITIES.Security.Decrypt(lineItem.Attribute("Override").Value, "<price-override-key>");
                                                if (lineItem.Attribute("Percent") != null)
                                                    poPercentVal = PlayDesignerData.UTILITIES.Security.Decrypt(lineItem.Attribute("Percent").Value, "<price-override-key>");
                                            }

                                            // When decryption yields an empty string, the raw
                                            // attribute value is used instead. If that attribute
                                            // is absent, reading Value on null throws.
                                            if (description == string.Empty) priceO.Description = lineItem.Attribute("Description").Value;
                                            else
                                            {
                                                priceO.Description = description;
                                            }

                                            // For example, if Override decrypts to "" and the raw
                                            // attribute is "12.5", the override becomes 12.5.
                                            // Parsing uses the current culture.
                                            if (poEachVal == string.Empty) priceO.Override = Convert.ToDouble(lineItem.Attribute("Override").Value);
                                            else
                                            {
                                                priceO.Override = Convert.ToDouble(poEachVal);
                                            }

                                            if (poPercentVal == string.Empty)
                                            {
                                                priceO.Percent = Convert.ToDouble(lineItem.Attribute("Percent").Value);
                                            }
                                            else
                                            {
                                                priceO.Percent = Convert.ToDouble(poPercentVal);
                                            }

                                            // Each line item is added to the list, so all
                                            // overrides are kept. The list is also built
                                            // before GetDesignTabCounts replaces DT_Counts further
                                            // down.
                                            priceOverList.Add(priceO);
                                            // The same list reference is stored after each item,
                                            // so once the loop ends DT_Counts holds every
                                            // override.
                                            DT.DT_Counts.PricingOverrides = priceOverList;
                                            priceOverCount++;
                                        }
                                    }
                                }

                                foreach (var xComponent in components2D)
                                {
                                    // FileName, ActiveMount, ID, Revision, PartNumber,
                                    // DesignHeight and AccessoryLocations are required children.
                                    // If one is missing, the null access throws and the load
                                    // fails.
                                    var fileNameX = xComponent.Element("FileName").Value;
                                    // Any ActiveMount text other than the two listed leaves the
                                    // component NONE.
                                    var activeMountX = xComponent.Element("ActiveMount").Value;
                                    var activeMountValue = PlayDesignerData.ActiveMountEnum.NONE;

                                    switch (activeMountX)
                                    {
                                        case "In_Ground":
                                            activeMountValue = PlayDesignerData.ActiveMountEnum.IN_GROUND;
                                            break;
                                        case "Surface_Mount":
                                            activeMountValue = PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT;
                                            break;
                                        default:
                                            break;
                                    }

                                    var partNumberX = xComponent.Element("PartNumber").Value.ToString();
                                    // Files listed in the replacement log are swapped for their
                                    // new name before the component dictionary lookup, so the
                                    // lookup and the stored FileName both use the new name.
                                    if (_MainWindow.ReplacementLogXML.ContainsKey(fileNameX)) fileNameX = _MainWindow.ReplacementLogXML[fileNameX].NewFileName;

                                    // Flag defaults to empty and QtyOverride to 0 when absent. The
                                    // ID must be a valid Guid and DesignHeight a valid integer, or
                                    // the load fails.
                                    var cust = new PurchaseManager.DataStructures.Component2D
                                    {
                                        ID = new Guid(xComponent.Element("ID").Value),
                                        FileName = fileNameX,
                                        Flag = xComponent.Element("Flag") != null ? xComponent.Element("Flag").Value : string.Empty,
                                        Revision = xComponent.Element("Revision").Value,
                                        PartNumber = partNumberX,
                                        DesignHeight = Convert.ToInt32(xComponent.Element("DesignHeight").Value.ToString()),
                                        QtyOverride = xComponent.Element("QtyOverride") != null ? Convert.ToInt32(xComponent.Element("QtyOverride").Value.ToString()) : 0,
                                        ActiveMount = activeMountValue
                                    };

                                    var flagColor = xComponent.Element("FlagColor") != null ? xComponent.Element("FlagColor").Value : string.Empty;

                                    if (flagColor != string.Empty)
                                    {
                                        try
                                        {
                                            // An unparsable hex colour falls back to black. An
                                            // empty FlagColor leaves the component's brush
                                            // untouched.
                                            cust.FlagColor = GraphicsHelper.Converter.GetBrushFromHexString(flagColor);
                                        }
                                        catch
                                        {
                                            cust.FlagColor = System.Windows.Media.Brushes.Black;
                                        }
                                    }

                                    // Get Post Locations
                                    var postLocations = xComponent.Element("PostLocations");

                                    if (postLocations != null)
                                    {
                                        var restoredPostList = new List<System.Guid>();

                                        // Post IDs are collected in document order.
                                        foreach (var postInfo in postLocations.Elements("PostInformation"))
                                        {
                                            var currentPostID = new System.Guid(postInfo.Element("PostID").Value);
                                            restoredPostList.Add(currentPostID);
                                        }

                                        // IDs are restored only when their count equals the
                                        // PostLocations the new component already has. They are
                                        // paired by index, so the i-th saved ID goes to the i-th
                                        // post. On a count mismatch the existing posts are kept as
                                        // they are.
                                        if (restoredPostList.Count == cust.PostLocations.Count)
                                        {
                                            var updatedPosts = new List<PurchaseManager.DataStructures.PostInformation>();
                                            for (var i = 0; i < cust.PostLocations.Count; i++)
                                            {
                                                var postInfo = cust.PostLocations[i];
                                                postInfo.PostID = restoredPostList[i];
                                                updatedPosts.Add(postInfo);
                                            }

                                            cust.PostLocations = updatedPosts;
                                        }
                                    }

                                    // A known file replaces the stored part number with the
                                    // dictionary's, except for families containing "Terrain
                                    // Effects", which keep the part number from the file.
                                    if (PurchaseManager.DataStructures.ComponentDataDictionary.Instance.ContainsKey(fileNameX))
                                    {
                                        if (!PurchaseManager.DataStructures.ComponentDataDictionary.Instance[fileNameX].Family.Contains("Terrain Effects")) cust.PartNumber = PurchaseManager.DataStructures.ComponentDataDictionary.Instance[fileNameX].Partnumber;
                                    }
                                    else
                                    {
                                        // An unknown file shows one message per component, and
                                        // continue leaves that component out of the tab while the
                                        // rest still load.
                                        System.Windows.MessageBox.Show(string.Format("Cannot find the file: {0}. This KCD file contains invalid or discontinued files.", fileNameX));
                                        continue;
                                    }

                                    var accLocations = xComponent.Element("AccessoryLocations").Elements();

                                    if (accLocations.Count() > 0)
                                    {
                                        // Only the first accessory entry is used. Its text is
                                        // matched against the IDs of the components in the same
                                        // tab, and a match yields a one-item accessory list
                                        // holding that ID.
                                        string PostCapID = accLocations.First().Value;
                                        IEnumerable<XElement> postCaps = from cap in components2D where cap.Element("ID").Value == PostCapID select cap;

                                        if (postCaps.Count() > 0) cust.AccessoryLocations = new List<PurchaseManager.DataStructures.AccessoryInformation>() { new PurchaseManager.DataStructures.AccessoryInformation() { AccessoryID = new Guid(postCaps.First().Element("ID").Value) } };
                                    }

                                    // Components are keyed by ID string. A duplicate ID keeps the
                                    // first component.
                                    if (!DT.DesignTabComponentList.ContainsKey(cust.ID.ToString())) DT.DesignTabComponentList.Add(cust.ID.ToString(), cust);
                                }
                            }

                            var counts = true;
                            if (counts)
                            {
                                // All counts share one try. The first missing attribute stops the
                                // remaining assignments, while earlier ones stay, and the message
                                // is written to the console.
                                try
                                {
                                    DT.DT_Counts.CollarCount = Convert.ToInt32(bct.Element("StructureProperties").Attribute("CollarCount").Value);
                                    DT.DT_Counts.CollarCountR35 = bct.Element("StructureProperties").Attribute("CollarCountR35") != null ? Convert.ToInt32(bct.Element("StructureProperties").Attribute("CollarCountR35").Value) : 0;

                                    if (DT.DT_Counts.CollarCountR35 == 0)
                                    {
                                        // When the file gives no R35 collar count or gives 0, the
                                        // count is computed from the tab. It is replaced only by a
                                        // nonzero result.
                                        var collarsCount = PurchaseManager.Utilities.Utilities.GetR35CollarsCountForDesignTab(_MainWindow, DT);
                                        if (collarsCount != 0) DT.DT_Counts.CollarCountR35 = collarsCount;
                                    }

                                    DT.DT_Counts.DTD_HW2_Count = Convert.ToInt32(bct.Element("StructureProperties").Attribute("DTD_HW2_Count").Value);
                                    DT.DT_Counts.DTD_HW3_Count = Convert.ToInt32(bct.Element("StructureProperties").Attribute("DTD_HW3_Count").Value);
                                    DT.DT_Counts.ETE_HW_Count = Convert.ToInt32(bct.Element("StructureProperties").Attribute("ETE_HW_Count").Value);
                                    DT.DT_Counts.EHW = Convert.ToInt32(bct.Element("StructureProperties").Attribute("EHW").Value);
                                    DT.DT_Counts.EHW_Override = Convert.ToInt32(bct.Element("StructureProperties").Attribute("EHW_Override").Value);
                                    DT.DT_Counts.Powdercoat_Colors = Convert.ToInt32(bct.Element("ColorCounts").Attribute("Powdercoat_Colors").Value);
                                    DT.DT_Counts.PlayTuff_Colors = Convert.ToInt32(bct.Element("ColorCounts").Attribute("PlayTuff_Colors").Value);
                                    DT.DT_Counts.SystemType = bct.Element("StructureProperties").Attribute("SystemType").Value;
                                    DT.DT_Counts.ProductType = bct.Element("StructureProperties").Attribute("ProductType").Value;
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e.Message);
                                }
                            }

                            // Keys look like "Name_R|Number_R" with the same five-digit R twice.
                            // For example "Tower", "S1" and 12345 give "Tower_12345|S1_12345". A
                            // new R is drawn until the key is unused, with a 15 ms pause between
                            // draws.
                            var randomnumber = PurchaseManager.Utilities.Utilities.GetRandomNumber(10000, 99999);
                            var stemfilenameX = string.Format("{0}_{2}|{1}_{2}", DT.StructureName, DT.StructureNumber, randomnumber);

                            while (_DesignTabDictionary.ContainsKey(stemfilenameX))
                            {
                                System.Threading.Thread.Sleep(15);
                                randomnumber = PurchaseManager.Utilities.Utilities.GetRandomNumber(10000, 99999);
                                stemfilenameX = string.Format("{0}_{2}|{1}_{2}", DT.StructureName, DT.StructureNumber, randomnumber);
                            }

                            DT.Tag = stemfilenameX;
                            // DT already carries its components, counts and overrides when passed
                            // in, and the returned object replaces DT_Counts entirely.
                            DT.DT_Counts = GetDesignTabCounts(DT);
                            if (DT.CurrentPrice != null) DT.DT_Counts.CurrentRetailPrice = DT.CurrentPrice;
                            var xElementEnum = bct.Elements("ThumbnailImage") as IEnumerable<XElement>;

                            // Cards are built only for tabs with a ThumbnailImage. Tabs without
                            // one are still stored in the dictionary below.
                            if (xElementEnum.Count() > 0)
                            {
                                var xAttributEnum = xElementEnum.Descendants("ByteArray").Attributes() as IEnumerable<XAttribute>;
                                // The first attribute under the first ByteArray descendant is
                                // decoded from Base64. Invalid Base64 throws and fails the load.
                                DT.ByteArray = Convert.FromBase64String(xAttributEnum.First().Value);
                                DT.StructureImage.Source = GraphicsHelper.Converter.ByteToImage(DT.ByteArray);
                                System.Windows.Media.RenderOptions.SetBitmapScalingMode(DT.StructureImage, System.Windows.Media.BitmapScalingMode.HighQuality);

                                // This Tag is overwritten with the DesignTabData object further
                                // down.
                                var bordX = new System.Windows.Controls.Border
                                {
                                    Margin = new System.Windows.Thickness(5, 5, 0, 5),
                                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FF777777"),
                                    Tag = DT.StructureNumber
                                };
                                var stackX = new System.Windows.Controls.StackPanel
                                {
                                    Orientation = System.Windows.Controls.Orientation.Vertical,
                                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FF999999")
                                };
                                var gridX = new System.Windows.Controls.Grid { Tag = DT };
                                var imageX = new System.Windows.Controls.Image
                                {
                                    Source = DT.StructureImage.Source,
                                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                                    Width = 200,
                                    Height = 140,
                                    Tag = DT.StructureNumber
                                };
                                gridX.Children.Add(imageX);

                                // The glyph comes from the Segoe MDL2 Assets icon font. The
                                // button's Tag is set to the card's border further down.
                                var deleteBtnX = new System.Windows.Controls.Button
                                {
                                    Content = "\uE106",
                                    FontSize = 12,
                                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                    FontWeight = System.Windows.FontWeights.Normal,
                                    Background = System.Windows.Media.Brushes.Transparent,
                                    BorderThickness = new System.Windows.Thickness(0),
                                    Margin = new System.Windows.Thickness(0, 0, 0, 0),
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                                    Width = 20,
                                    Height = 22
                                };
                                deleteBtnX.Click += DeleteDesignTabBtn_Click;

                                gridX.Children.Add(deleteBtnX);
                                stackX.Children.Add(gridX);
                                // The two locals swap meanings: structureNameX holds the structure
                                // number and structureNumberX holds the name, and they are used
                                // that way in the rows and in DesignTabData below.
                                var structureNameX = DT.StructureNumber;
                                var structureNumberX = DT.StructureName;
                                var systemTypeX = PurchaseManager.Utilities.StringUtilities.ConvertEnumSystemTypeToFriendly(DT.SystemType);
                                var mountingTypeX = PurchaseManager.Utilities.StringUtilities.ConvertEnumMountingTypeToFriendly(DT.MountingType);
                                // Null post material, lock state and lock date fall back to
                                // "Steel", "Unlocked" and "---" for display.
                                var postMatX = DT.PostMaterial == null ? "Steel" : DT.PostMaterial;
                                var useZoneX = DT.UseZone;
                                var ageRangeX = PurchaseManager.Utilities.StringUtilities.ConvertEnumAgeRangeToFriendly(DT.AgeRange);
                                var surfaceTypeX = DT.SurfacingType;
                                var surfaceDepthX = DT.SurfacingDepth;
                                var lockStateX = DT.LockState == null ? "Unlocked" : DT.LockState;
                                var lockDateX = DT.LockDate == null ? "---" : DT.LockDate;
                                // The price comes from the counts that GetDesignTabCounts
                                // returned, and is copied back onto DT.
                                var currentPrice = DT.DT_Counts.CurrentRetailPrice;
                                DT.CurrentPrice = currentPrice;

                                var contentDataX = new List<PurchaseManager.DataStructures.FieldType>()
                                {
                                    new PurchaseManager.DataStructures.FieldType { Name = "Structure#", Value = structureNameX },
                                    new PurchaseManager.DataStructures.FieldType { Name = "System Type", Value = systemTypeX },
                                    new PurchaseManager.DataStructures.FieldType { Name = "Installation Type", Value = mountingTypeX },
                                    new PurchaseManager.DataStructures.FieldType { Name = "Post Material", Value = postMatX },
                                    new PurchaseManager.DataStructures.FieldType { Name = "Use Zone", Value = useZoneX },
                                    new PurchaseManager.DataStructures.FieldType { Name = "Price", Value = currentPrice },
                                };

                                // Surfacing rows are added only when the values are not the empty
                                // string, so the fixed rows come first and the lock rows always
                                // come last.
                                if (surfaceTypeX != string.Empty) contentDataX.Add(new PurchaseManager.DataStructures.FieldType { Name = "Surfacing Type", Value = surfaceTypeX });
                                if (surfaceDepthX != string.Empty) contentDataX.Add(new PurchaseManager.DataStructures.FieldType { Name = "Surfacing Depth", Value = surfaceDepthX });

                                contentDataX.Add(new PurchaseManager.DataStructures.FieldType { Name = "Lock Status", Value = lockStateX });
                                contentDataX.Add(new PurchaseManager.DataStructures.FieldType { Name = "Lock Date", Value = lockDateX });

                                var contentStackX = new System.Windows.Controls.StackPanel
                                {
                                    Orientation = System.Windows.Controls.Orientation.Vertical,
                                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFABABAB")
                                };

                                int originalIndexX = 1;
                                foreach (var data in contentDataX)
                                {
                                    // The first row has no margin, and each later row is pulled up
                                    // 8 units to tighten the list.
                                    var newThicknessX = originalIndexX == 1 ? new System.Windows.Thickness(0) : new System.Windows.Thickness(0, -8, 0, 0);
                                    CreateStructureDataHStack(contentStackX, newThicknessX, data.Name, data.Value);
                                    originalIndexX++;
                                }

                                if (contentStackX.Children.Count > 0)
                                    stackX.Children.Add(contentStackX);
                                bordX.Child = stackX;

                                //Design Tab list
                                var objInfoX = new PurchaseManager.DataStructures.DesignTabData();
                                objInfoX.PDVersion = designToolVer;
                                objInfoX.KCDFilename = filename;
                                objInfoX.StructureNumber = structureNameX;
                                objInfoX.StructureName = structureNumberX;
                                objInfoX.SystemType = systemTypeX;
                                objInfoX.InstallationType = mountingTypeX;
                                objInfoX.PostMaterial = postMatX;
                                // Splitting "32' x 40'" on 'x' and removing the apostrophes gives
                                // "32" for width and "40" for length.
                                objInfoX.UseZoneWidth = useZoneX.Split('x')[0].Trim().Replace("'", "");
                                objInfoX.UseZoneLength = useZoneX.Split('x')[1].Trim().Replace("'", "");
                                // Thumbnail bytes are kept both as encoded text and as the raw
                                // array.
                                objInfoX.Image = PurchaseManager.Utilities.Utilities.EncodeToString(DT.ByteArray);
                                objInfoX.ThumbnailByteArray = DT.ByteArray;
                                objInfoX.SurfacingType = surfaceTypeX;
                                objInfoX.SurfacingDepth = surfaceDepthX;
                                objInfoX.AgeRange = ageRangeX;
                                objInfoX.Budget = string.Empty;
                                objInfoX.ColorScheme = "See KCD";
                                objInfoX.Notes = string.Empty;

                                var dataObj = objInfoX;
                                dataObj.DictionaryKey = stemfilenameX;

                                if (_DesignTabDictionary.ContainsKey(stemfilenameX))
                                {
                                    randomnumber = PurchaseManager.Utilities.Utilities.GetRandomNumber(10000, 99999);
                                    stemfilenameX = string.Format("{0}_{2}|{1}_{2}", DT.StructureName, DT.StructureNumber, randomnumber);
                                    while (_DesignTabDictionary.ContainsKey(stemfilenameX))
                                    {
                                        System.Threading.Thread.Sleep(15);
                                        randomnumber = PurchaseManager.Utilities.Utilities.GetRandomNumber(10000, 99999);
                                        stemfilenameX = string.Format("{0}_{2}|{1}_{2}", DT.StructureName, DT.StructureNumber, randomnumber);
                                    }
                                    dataObj.DictionaryKey = stemfilenameX;
                                }

                                // Tags link the pieces: the border carries the data object and the
                                // delete button carries the border.
                                bordX.Tag = dataObj;
                                deleteBtnX.Tag = bordX;
                                // Each card is appended to the wrap panel, and the KCD content
                                // area is shown once any card exists.
                                DesignTabImagesWp.Children.Add(bordX);
                                KCDContentControl.Visibility = System.Windows.Visibility.Visible;
                            }

                            // DataDictionary
                            if (!_DesignTabDictionary.ContainsKey(stemfilenameX))
                            {
                                // A parsed copy of the tab's XML is stored, so the entry does not
                                // depend on the loaded document.
                                var bctu = XElement.Parse(bct.ToString());
                                DT.DesignTabXElement = bctu;
                                _DesignTabDictionary.Add(stemfilenameX, DT);
                            }
                            else
                            {
                                var bctu = XElement.Parse(bct.ToString());
                                DT.DesignTabXElement = bctu;

                                randomnumber = PurchaseManager.Utilities.Utilities.GetRandomNumber(10000, 99999);
                                // On this path a fresh key is drawn, and the random suffix is also
                                // appended to the tab's name and number. For example "Tower" and
                                // "S1" with 23456 become "Tower_23456" and "S1_23456".
                                stemfilenameX = string.Format("{0}_{2}|{1}_{2}", DT.StructureName, DT.StructureNumber, randomnumber);
                                while (_DesignTabDictionary.ContainsKey(stemfilenameX))
                                {
                                    System.Threading.Thread.Sleep(15);
                                    randomnumber = PurchaseManager.Utilities.Utilities.GetRandomNumber(10000, 99999);
                                    stemfilenameX = string.Format("{0}_{2}|{1}_{2}", DT.StructureName, DT.StructureNumber, randomnumber);
                                }

                                DT.Tag = stemfilenameX;
                                DT.StructureName += "_" + randomnumber;
                                DT.StructureNumber += "_" + randomnumber;

                                _DesignTabDictionary.Add(stemfilenameX, DT);
                            }
                        }
                    }

                    // True even when components were skipped for unknown files or some counts
                    // failed to parse, because those failures are handled inside the loop.
                    return true;
                }
                catch
                {
                    // Any unhandled failure in reading, decryption or parsing ends here. Entries
                    // and fields written before the failure are kept.
                    return false;
                }
            }

            return false;
        }

        #endregion

    }
}
