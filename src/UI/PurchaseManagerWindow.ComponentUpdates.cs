/*
 * Keeps the local component library in step with the revision numbers in
 * ComponentDataDictionary.Instance, and reads design data out of KCD files. CheckComponentVersion
 * and CheckUpdateComponent compare a local revision with the dictionary's and, when the local copy
 * is older or incomplete, download the 2D XAML, 3D XAML and, unless the family name contains
 * POSTS, the JPG over SFTP into _LibraryPath\family\file\. LoadConvertComponent2D reads a
 * component XAML, rewrites old CLR namespaces so XamlReader can resolve the types, and asks
 * CheckUpdateComponent for newer files. ReadColorsFromKCDFile turns each DesignTab of a plain or
 * encrypted KCD into a DesignTabInformation, loading every component through
 * LoadConvertComponent2D and merging fence ties into one line. The remaining helpers look up
 * material, category, lead time, discounts and sub items in the main window's dictionaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using GraphicsHelper;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using PlayDesignerData;
using PurchaseManager.UI;
using Newtonsoft.Json;
using System.Windows.Xps.Packaging;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Returns true after replacing a component's files from the server and false when nothing
        /// was downloaded. A name missing from ComponentDataDictionary.Instance gives false at
        /// once. When both XAML files exist, it downloads only if the local revision is lower than
        /// the dictionary's, both are non-negative and the user is a REP with a LOCAL library. When
        /// either XAML is missing, it downloads whatever the revisions or user type. Both revision
        /// conversions run outside any try, so a non-numeric revision throws out of this method.
        /// </summary>
        private bool CheckComponentVersion(string revision, string comp2d_filename, string familyname)
        {
            if (ComponentDataDictionary.Instance.ContainsKey(comp2d_filename))
            {
                int clientRevision = Convert.ToInt32(revision);
                int serverRevision = Convert.ToInt32(ComponentDataDictionary.Instance[comp2d_filename].Revision);

                // Existence checks and deletes look under _SupportPath\Library, while downloads go
                // under _LibraryPath. For example, _SupportPath "C:\S\", family "Slides" and file
                // "X1" give "C:\S\Library\Slides\X1\", which is checked for X1.jpg, X1.xaml and
                // X1-3D.xaml.
                string basePath = string.Format("{0}Library\\{1}\\{2}\\", _SupportPath, familyname, comp2d_filename);
                bool hasJPGFile = File.Exists(basePath + comp2d_filename + ".jpg");
                bool hasXamlFile = File.Exists(basePath + comp2d_filename + ".xaml");
                bool has3DXamlFile = File.Exists(basePath + comp2d_filename + "-3D.xaml");

                // The revision comparison needs both XAML files. The JPG's presence never affects
                // the choice, because POSTS families have no image.
                if (hasXamlFile && has3DXamlFile)
                {
                    // A negative revision on either side skips the sync and falls through to
                    // return false.
                    if ((clientRevision >= 0) && (serverRevision >= 0))
                    {
                        if ((clientRevision < serverRevision))
                        {
                            #region Sync Details
                            try
                            {
                                // Both comparisons are case-insensitive. Any other user type or
                                // library gets false even when the local copy is older, and its
                                // files stay as they are.
                                if (PDU.Instance.UserType.ToUpper() == "REP" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
                                {
                                    #region DeletingOldFile
                                    // Delete old config, XAML, and JPG
                                    try
                                    {
                                        // The image delete has its own empty catch, so a locked
                                        // JPG does not stop the update. The two XAML deletes are
                                        // not wrapped, so a failure there goes to the outer catch
                                        // and returns false before anything is downloaded.
                                        File.Delete(basePath + comp2d_filename + ".jpg");
                                    }
                                    catch { }
                                    File.Delete(basePath + comp2d_filename + ".xaml");
                                    File.Delete(basePath + comp2d_filename + "-3D.xaml");

                                    #endregion DeletingOldFile

                                    #region DownloadNewFile
                                    // The remote folder uses forward slashes, for example
                                    // "/Slides/X1/", and the local target is _LibraryPath +
                                    // "Slides\X1\".
                                    string sftpDLDir = "/" + familyname + "/" +
                                                       comp2d_filename + "/";
                                    string componentLibraryLocation = _LibraryPath;
                                    string localDataDir = componentLibraryLocation +
                                                          familyname + "\\" +
                                                          comp2d_filename + "\\";

                                    string pdXamlPath = localDataDir + comp2d_filename + ".xaml";
                                    string xaml2DFilename = comp2d_filename + ".xaml";
                                    string xaml3DFilename = comp2d_filename + "-3D.xaml";
                                    string jpgFilename = comp2d_filename + ".jpg";

                                    // The root, family and component folders are created one level
                                    // at a time so that SFTPDownloadFile has an existing target
                                    // directory.
                                    if (!Directory.Exists(componentLibraryLocation))
                                        Directory.CreateDirectory(componentLibraryLocation);
                                    if (!Directory.Exists(componentLibraryLocation + familyname))
                                        Directory.CreateDirectory(componentLibraryLocation + familyname);
                                    if (!Directory.Exists(componentLibraryLocation + familyname + "\\" + comp2d_filename))
                                        Directory.CreateDirectory(componentLibraryLocation + familyname + "\\" + comp2d_filename);

                                    // GTPWEBSRV1
                                    string temp_Host1 = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
                                    string temp_Usn1_1 = "JypEBpxkaHGGSAxZc5imUgizRAasllzZBQIdP6wsyM0=";
                                    string temp_Pwd1_1 = "fhgLsQ6x2Et3wtAwWaBSFWijQT8vsykOFSI4bSd6qbw=";
                                    // The host, user name and password are decrypted with
                                    // Security.Decrypt and the shared salt on every call. Port 22
                                    // is the standard SSH/SFTP port.
                                    string usn1_1 = Security.Decrypt(temp_Usn1_1, Utilities.GALMELIN_Quavivan.Salt);
                                    string pwd1_1 = Security.Decrypt(temp_Pwd1_1, Utilities.GALMELIN_Quavivan.Salt);
                                    string host1_1 = Security.Decrypt(temp_Host1, Utilities.GALMELIN_Quavivan.Salt);
                                    int port1_1 = 22;
                                    var sftpCredentials1_1 = new SFTPCredentials()
                                    {
                                        Host = host1_1,
                                        Port = port1_1,
                                        UserName = usn1_1,
                                        Password = pwd1_1
                                    };

                                    // Get new config and XAML
                                    Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, xaml2DFilename, sftpDLDir, localDataDir); // ID.XAML
                                    Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, xaml3DFilename, sftpDLDir, localDataDir); // ID-3D.XAML
                                    // A family whose upper-cased name contains POSTS (for example
                                    // "Posts-Steel") gets no image. "Slides" gets all three files.
                                    if (!familyname.ToUpper().Contains("POSTS"))
                                    {
                                        Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, jpgFilename, sftpDLDir, localDataDir); // ID.JPG
                                    }

                                    #endregion DownloadNewFile

                                    // True tells the caller that the component's files were
                                    // replaced from the server.
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The error reaches the console only. The caller just sees false,
                                // and files deleted before the failure stay deleted.
                                Console.WriteLine(ex.Message);
                                return false;
                            }

                            #endregion Sync Details
                        }
                    }
                }
                else
                {
                    // This branch runs when at least one XAML file is missing. Any partial set is
                    // cleared first, so that old and new files are not mixed, and then the full
                    // set is downloaded.
                    if (hasJPGFile)
                    {
                        try
                        {
                            File.Delete(basePath + comp2d_filename + ".jpg");
                        }
                        catch { }
                    }
                    if (hasXamlFile) File.Delete(basePath + comp2d_filename + ".xaml");
                    if (has3DXamlFile) File.Delete(basePath + comp2d_filename + "-3D.xaml");
                    #region DownloadNewFile
                    string sftpDLDir = "/" + familyname + "/" +
                                       comp2d_filename + "/";
                    string componentLibraryLocation = _LibraryPath;
                    string localDataDir = componentLibraryLocation +
                                          familyname + "\\" +
                                          comp2d_filename + "\\";

                    string pdXamlPath = localDataDir + comp2d_filename + ".xaml";
                    string xaml2DFilename = comp2d_filename + ".xaml";
                    string xaml3DFilename = comp2d_filename + "-3D.xaml";
                    string jpgFilename = comp2d_filename + ".jpg";

                    if (!Directory.Exists(componentLibraryLocation))
                        Directory.CreateDirectory(componentLibraryLocation);
                    if (!Directory.Exists(componentLibraryLocation + familyname))
                        Directory.CreateDirectory(componentLibraryLocation + familyname);
                    if (!Directory.Exists(componentLibraryLocation + familyname + "\\" + comp2d_filename))
                        Directory.CreateDirectory(componentLibraryLocation + familyname + "\\" + comp2d_filename);

                    // GTPWEBSRV1
                    string temp_Host1 = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
                    string temp_Usn1_1 = "JypEBpxkaHGGSAxZc5imUgizRAasllzZBQIdP6wsyM0=";
                    string temp_Pwd1_1 = "fhgLsQ6x2Et3wtAwWaBSFWijQT8vsykOFSI4bSd6qbw=";
                    string usn1_1 = Security.Decrypt(temp_Usn1_1, Utilities.GALMELIN_Quavivan.Salt);
                    string pwd1_1 = Security.Decrypt(temp_Pwd1_1, Utilities.GALMELIN_Quavivan.Salt);
                    string host1_1 = Security.Decrypt(temp_Host1, Utilities.GALMELIN_Quavivan.Salt);
                    int port1_1 = 22;
                    var sftpCredentials1_1 = new SFTPCredentials()
                    {
                        Host = host1_1,
                        Port = port1_1,
                        UserName = usn1_1,
                        Password = pwd1_1
                    };

                    // Get new config and XAML
                    Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, xaml2DFilename, sftpDLDir, localDataDir); // ID.XAML
                    Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, xaml3DFilename, sftpDLDir, localDataDir); // ID-3D.XAML
                    if (!familyname.ToUpper().Contains("POSTS"))
                    {
                        Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, jpgFilename, sftpDLDir, localDataDir); // ID.JPG
                    }

                    #endregion DownloadNewFile

                    // Download errors in this branch are not caught here, so they go to the caller
                    // instead of producing false.
                    return true;


                }
                // Reached when both XAML files exist and the local revision is not older, or when
                // a revision is negative.
                return false;
            }
            else
            {
                // A component unknown to the dictionary has no server revision to compare against,
                // so nothing is touched.
                return false;
            }
        }

        /// <summary>
        /// Builds one DesignTabInformation per DesignTab element, in file order. A path that does
        /// not exist gives an empty list. The existence check uses the name as given, but reading
        /// uses the name with ".kcd" appended when it is missing. The attributes AgeRange,
        /// StructureNumber, SystemType, ProductType, MountingType, UseZoneWidth and UseZoneLength
        /// are required: a missing one throws KeyNotFoundException and nothing is returned.
        /// </summary>
        public List<DesignTabInformation> ReadColorsFromKCDFile(string filename)
        {
            List<DesignTabInformation> tabs = new List<DesignTabInformation>();

            DateTime myNow = GALMELIN_Operations.GetSQLServerTime();
            if (File.Exists(filename))
            {
                string txtFile = filename;
                // The check is a case-insensitive "contains", so a name with ".KCD" anywhere in it
                // is used unchanged.
                if (!filename.ToUpper().Contains(".KCD")) txtFile = filename + ".kcd";
                XDocument xdoc = null;

                List<string> lines = StringUtilities.ReadTxtListFromFile(txtFile);
                // The first five characters of the first line decide the format. "<?xml" means
                // plain XML, and anything else is treated as AES-encrypted and decrypted in
                // memory. The file must have a first line at least five characters long.
                string line = lines[0].Substring(0, 5);

                if (line != "<?xml")
                {
                    // The decryption key is itself stored encrypted and is recovered with the same
                    // salt as the SFTP credentials.
                    string kcdKey = Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", GALMELIN_Quavivan.Salt);
                    xdoc = Utilities.AES.DecryptKCDToMemory(txtFile, kcdKey);
                }
                else
                    xdoc = XDocument.Load(txtFile);

                // Only direct children of the root named DesignTab become tabs. Other root
                // children are ignored.
                var query = from elem in xdoc.Root.Elements()
                            where elem.Name == "DesignTab"
                            select elem;

                var tabList = query.ToList();
                int structureCount = 0;
                foreach (var tab in tabList)
                {
                    var q = from elem in tab.Elements()
                            select elem;

                    var info = new DesignTabInformation();
                    var data = q.ToList();
                    // The first child element of a tab carries the design's attributes, which are
                    // copied into a name-to-value map so they can be looked up by name.
                    var bAttributes = data[0].Attributes().ToList();
                    Dictionary<string, string> dAttributes = new Dictionary<string, string>();
                    foreach (var bAttribute in bAttributes)
                    {
                        dAttributes.Add(bAttribute.Name.ToString(), bAttribute.Value);
                    }
                
                    // DrawnBy is the one optional attribute, and it defaults to "---" when absent.
                    if (!dAttributes.ContainsKey("DrawnBy"))
                    {
                        dAttributes.Add("DrawnBy", "---");
                    }
                    var sAttributes = data[1].Attributes().ToList();
                    // The first child is just the attributes
                    info.AgeRange = dAttributes["AgeRange"];

                    info.StructureNumber = dAttributes["StructureNumber"];

                    info.DrawnBy = dAttributes["DrawnBy"];
                    info.SystemType = dAttributes["SystemType"];

                    info.ProductType = dAttributes["ProductType"];
                    // The check is case-insensitive. Any product type other than STRUCTURE has its
                    // system type replaced with "None", whatever the file says.
                    if (info.ProductType.ToUpper() != "STRUCTURE")
                        info.SystemType = "None";

                    info.MountingType = dAttributes["MountingType"];

                    var width = dAttributes["UseZoneWidth"];

                    var length = dAttributes["UseZoneLength"];
                    // Each dimension is rounded up to whole feet. For example, width "30.2" and
                    // length "45" give "31' x 45'".
                    var widthDbl = Math.Ceiling(Convert.ToDouble(width));
                    var lengthDbl = Math.Ceiling(Convert.ToDouble(length));
                    info.UseZone = string.Format("{0}' x {1}'", widthDbl, lengthDbl);

                    // The structure name is the value of the tab's first attribute, whatever that
                    // attribute is called.
                    string structureName = tab.Attributes().First() != null ? tab.Attributes().First().Value.ToString() : "";
                    info.StructureName = structureName;

                    structureCount++;

                    // This element is all of the color schemes for this design
                    //  we need to store them so we can load them later when we need to 

                    var csq = from colorsetting in tab.Elements()
                              where colorsetting.Name == "ColorScheme"
                              select colorsetting;

                    // Elements() here flattens the children of every ColorScheme element. In each
                    // child, the first attribute is the prefix and the last is the color. When a
                    // prefix repeats, the first occurrence is kept.
                    foreach (var element in csq.Elements())
                    {
                        var prefix = element.Attributes().First().Value;
                        var color = element.Attributes().Last().Value;

                        var ci = new PlayDesignerData.COLOR.ColorableItem() { Prefix = prefix, ColorValue = color };

                        if (!info.DesignTabColorScheme.ContainsKey(prefix)) info.DesignTabColorScheme.Add(prefix, ci);
                    }

                    #region Component2D elements

                    var comp2d = from comp in tab.Elements()
                                 where comp.Name == "Component2D"
                                 select comp;

                    foreach (var element in comp2d)
                    {
                        // FileName, ActiveMount, PartNumber, ID, Revision and DesignHeight are
                        // required child elements. Flag, FlagColor, QtyOverride and ColorOverrides
                        // may be absent.
                        string fname = element.Element("FileName").Value;
                        string am = element.Element("ActiveMount").Value;
                        // Any ActiveMount text other than the three known values leaves the mount
                        // as NONE.
                        ActiveMountEnum amEnum = ActiveMountEnum.NONE;
                        switch (am.ToUpper())
                        {
                            case "IN_GROUND":
                                amEnum = ActiveMountEnum.IN_GROUND;
                                break;
                            case "SURFACE_MOUNT":
                                amEnum = ActiveMountEnum.SURFACE_MOUNT;
                                break;
                            case "NONE":
                                amEnum = ActiveMountEnum.NONE;
                                break;
                            default:
                                break;
                        }
                        string partNumber = element.Element("PartNumber").Value.ToString();

                        // The replacement log maps retired file names to their successors. The
                        // swap happens before loading, so the library lookup and the stored
                        // FileName both use the new name.
                        if (_MainWindow.ReplacementLogXML.ContainsKey(fname))
                            fname = _MainWindow.ReplacementLogXML[fname].NewFileName;

                        // LoadConvertComponent2D may download missing files first. It gives null
                        // for unknown, absent or unreadable components, and those components are
                        // skipped without any message.
                        Component2D match = LoadConvertComponent2D(fname, _LibraryPath);
                        if (match == null) continue;

                        // Footing points and post locations come from the library file, and the
                        // remaining fields come from the KCD. When absent, Flag defaults to an
                        // empty string and QtyOverride to 0.
                        Component2D component = new Component2D()
                        {
                            ID = new Guid(element.Element("ID").Value),
                            FileName = fname,
                            Flag = element.Element("Flag") != null ? element.Element("Flag").Value : string.Empty,
                            Revision = element.Element("Revision").Value,
                            PartNumber = partNumber,
                            DesignHeight = Convert.ToInt32(element.Element("DesignHeight").Value.ToString()),
                            QtyOverride = element.Element("QtyOverride") != null ? Convert.ToInt32(element.Element("QtyOverride").Value.ToString()) : 0,
                            ActiveMount = amEnum,
                            FootingPoints = match.FootingPoints != null ? match.FootingPoints : new List<FootingPoint>(),
                            PostLocations = match.PostLocations != null ? match.PostLocations : new List<PostInformation>()
                        };

                        string temp = element.Element("FlagColor") != null ? element.Element("FlagColor").Value : string.Empty;
                        // A FlagColor that fails to parse as hex falls back to black. An absent or
                        // empty FlagColor leaves the component's default brush.
                        if (temp != string.Empty)
                        {
                            try
                            {
                                component.FlagColor = Converter.GetBrushFromHexString(temp);
                            }
                            catch
                            {
                                component.FlagColor = Brushes.Black;
                            }
                        }

                        // The part number in the dictionary takes precedence over the one stored
                        // in the KCD. A name the dictionary lacks gets a message box, and the
                        // component is dropped from the tab.
                        if (ComponentDataDictionary.Instance.ContainsKey(fname))
                            component.PartNumber = ComponentDataDictionary.Instance[fname].Partnumber;
                        else
                        {
                            MessageBox.Show(string.Format("Cannot find the file: {0}. This KCD file contains invalid or discontinued files.", fname));
                            continue;
                        }

                        component.ColorOverrides = new Dictionary<string, string>();

                        if (element.Element("ColorOverrides") != null)
                        {
                            // Each override needs both a Prefix and a Color attribute. A repeated
                            // prefix makes Dictionary.Add throw ArgumentException, which aborts
                            // the whole read.
                            var tempList = element.Element("ColorOverrides").Elements().ToList();
                            foreach (var _element in tempList)
                            {
                                component.ColorOverrides.Add(_element.Attribute("Prefix").Value, _element.Attribute("Color").Value);
                            }
                        }

                        // Load component 3D Models and load onto global values
                        string componentFileName = string.Empty;
                        // The 3D model path is built under _SupportPath\Library from the
                        // component's Family and FileName.
                        componentFileName = string.Format("{0}Library\\{1}\\{2}\\", _SupportPath, component.Family, component.FileName);

                        try
                        {
                            // Any failure loading the 3D model shows a file-not-found box and is
                            // not rethrown, so the component is still added to the tab.
                            LoadComponent3D(component.ID, componentFileName + component.FileName + "-3D.xaml", new Matrix3D());
                        }
                        catch
                        {
                            MessageBox.Show(string.Format("PlayDesigner XAML 3D Error - File Not Found\nID: {0}\r\nFilename: {1}\r\nLocation: {2}", component.ID, component.FileName + "-3D.xaml", componentFileName), "File not found");
                        }

                        // Components are keyed by the ID string. When an ID repeats, the first one
                        // read is kept.
                        if (!info.DesignTabComponentList.ContainsKey(component.ID.ToString()))
                            info.DesignTabComponentList.Add(component.ID.ToString(), component);
                    }

                    #region Check for Fence Ties and adjust quantity accordingly

                    // Fence ties are merged into one line. A 540407 entry adds its Qty +
                    // QtyOverride, and a 540407x5 entry adds 5 regardless of its own quantities.
                    // For example, two 540407 entries of 1 + 2 and one 540407x5 give 3 + 3 + 5 =
                    // 11.
                    List<Component2D> fenceTies = new List<Component2D>();
                    int fenceTieQty = 0;

                    foreach (var component in info.DesignTabComponentList)
                    {
                        if (component.Value.PartNumber == "540407")
                        {
                            fenceTieQty = fenceTieQty + component.Value.Qty + component.Value.QtyOverride;
                            fenceTies.Add(component.Value);
                        }
                        else if (component.Value.PartNumber == "540407x5")
                        {
                            fenceTieQty = fenceTieQty + 5;
                            fenceTies.Add(component.Value);
                        }
                    }

                    // Removal runs after the scan because removing from the dictionary while
                    // enumerating it would throw.
                    if (fenceTies.Count() > 0)
                    {
                        foreach (var fenceTie in fenceTies)
                        {
                            info.DesignTabComponentList.Remove(fenceTie.ID.ToString());
                        }

                        // Add fence tie back in and update quantity
                        Component2D tie = new Component2D()
                        {
                            ID = Guid.NewGuid(),
                            ComponentName = "Border Timber w/ Stake",
                            FileName = "540400-BorderTimber_FemalePivot",
                            PartNumber = "540407",
                            Qty = 1,
                            QtyOverride = fenceTieQty - 1
                        };

                        // The merged tie gets Qty 1 and QtyOverride total − 1, so it still sums to
                        // the total (11 becomes 1 + 10). Its fresh GUID cannot collide with the
                        // removed keys.
                        info.DesignTabComponentList.Add(tie.ID.ToString(), tie);

                    }

                    #endregion Check for Fence Ties and adjust quantity accordingly

                    #endregion Component2D elements
                    tabs.Add(info);
                }
            }


            return tabs;
        }

        /// <summary>
        /// Acts only when UserLibrary is exactly "Local" (a case-sensitive match) and the main
        /// window reports an internet connection. With a component, it downloads when the
        /// component's revision is below the dictionary's; a name the dictionary lacks counts as up
        /// to date. With null, it treats fileName as a new component and always downloads. Returns
        /// true whenever a download ran. Download errors are not caught here.
        /// </summary>
        public bool CheckUpdateComponent(Component2D component2D, string familyName, string fileName)
        {
            bool doesUpdate = false;
            if (_MainWindow.UserInformation.UserLibrary == "Local")
            {
                int clientRevision = 0;
                int serverRevision = 0;
                string temp_Host1 = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
                string temp_Usn1_1 = "JypEBpxkaHGGSAxZc5imUgizRAasllzZBQIdP6wsyM0=";
                string temp_Pwd1_1 = "fhgLsQ6x2Et3wtAwWaBSFWijQT8vsykOFSI4bSd6qbw=";
                string usn1_1 = Security.Decrypt(temp_Usn1_1, Utilities.GALMELIN_Quavivan.Salt);
                string pwd1_1 = Security.Decrypt(temp_Pwd1_1, Utilities.GALMELIN_Quavivan.Salt);
                string host1_1 = Security.Decrypt(temp_Host1, Utilities.GALMELIN_Quavivan.Salt);
                int port1_1 = 22;

                // Offline, the method returns false without touching any files.
                bool hasInternet = _MainWindow.InternetConnected;
                if (hasInternet)
                {
                    #region Implementation
                    // Pull down new component from the service
                    if (component2D != null)
                    {
                        // The revision string must be numeric. Convert.ToInt32 gives 0 for null
                        // and throws on other text.
                        clientRevision = Convert.ToInt32(component2D.Revision);
                        if (ComponentDataDictionary.Instance.ContainsKey(fileName))
                            serverRevision = Convert.ToInt32(ComponentDataDictionary.Instance[fileName].Revision);
                        else
                            serverRevision = clientRevision;
                        if (clientRevision < serverRevision)
                        {
                            doesUpdate = true;
                            // The family comes from the component only when both its FileName and
                            // Family are set. Otherwise the familyName argument is used.
                            string fam = (component2D.FileName != null && component2D.Family != null) ? component2D.Family : familyName;
                            string fnames = (component2D.FileName != null) ? _SupportPath + "LIBRARY\\" + fam + "\\" + component2D.FileName + "\\" : fileName;

                            // The remote and local paths use component2D.FileName, not the
                            // fileName argument.
                            string sftpDLDir = "/" + fam + "/" +
                                                                        component2D.FileName + "/";
                            string componentLibraryLocation = _LibraryPath;
                            string configFilename = component2D.FileName + ".xaml";
                            string xaml3DFilename = component2D.FileName + "-3D.xaml";
                            string jpgFilename = component2D.FileName + ".jpg";
                            string localDataDir = componentLibraryLocation +
                                                                        fam + "\\" +
                                                                        component2D.FileName + "\\";
                            string localConfigWithPath = localDataDir + configFilename;
                            // make sure the directory exists for us to store the files we download:
                            if (!Directory.Exists(componentLibraryLocation))
                                Directory.CreateDirectory(componentLibraryLocation);
                            if (!Directory.Exists(componentLibraryLocation + fam))
                                Directory.CreateDirectory(componentLibraryLocation + fam);
                            if (!Directory.Exists(componentLibraryLocation + fam + "\\" + component2D.FileName))
                                Directory.CreateDirectory(componentLibraryLocation + fam + "\\" + component2D.FileName);

                            var sftpCredentials1_1 = new SFTPCredentials()
                            {
                                Host = host1_1,
                                Port = port1_1,
                                UserName = usn1_1,
                                Password = pwd1_1
                            };

                            // Get new config and XAML
                            Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, configFilename, sftpDLDir, localDataDir); // ID.XAML
                            Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, xaml3DFilename, sftpDLDir, localDataDir); // ID-3D.XAML
                            if (!fam.ToUpper().Contains("POSTS"))
                            {
                                Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, jpgFilename, sftpDLDir, localDataDir); // ID.JPG
                            }

                            return doesUpdate;
                        }

                    }
                    else if (component2D == null)
                    {

                        // message that this is a new component in the service and it will be downloaded.
                        string sftpDLDir = "/" + familyName + "/" +
                                                    fileName + "/";
                        string componentLibraryLocation = _LibraryPath;
                        string configFilename = fileName + ".xaml";
                        string xaml3DFilename = fileName + "-3D.xaml";
                        string jpgFilename = fileName + ".jpg";
                        string localDataDir = componentLibraryLocation +
                                                    familyName + "\\" +
                                                    fileName + "\\";
                        // make sure the directory exists for us to store the files we download:
                        if (!Directory.Exists(componentLibraryLocation))
                            Directory.CreateDirectory(componentLibraryLocation);
                        if (!Directory.Exists(componentLibraryLocation + familyName))
                            Directory.CreateDirectory(componentLibraryLocation + familyName);
                        if (!Directory.Exists(componentLibraryLocation + familyName + "\\" + fileName))
                            Directory.CreateDirectory(componentLibraryLocation + familyName + "\\" + fileName);

                        var sftpCredentials1_1 = new SFTPCredentials()
                        {
                            Host = host1_1,
                            Port = port1_1,
                            UserName = usn1_1,
                            Password = pwd1_1
                        };

                        // Get new config and XAML
                        Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, configFilename, sftpDLDir, localDataDir); // ID.XAML
                        Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, xaml3DFilename, sftpDLDir, localDataDir); // ID-3D.XAML
                        if (!familyName.ToUpper().Contains("POSTS"))
                        {
                            Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials1_1, jpgFilename, sftpDLDir, localDataDir); // ID.JPG
                        }


                        // When debugging is enabled, each new-component download plays a short
                        // 1600 Hz beep lasting 40 ms.
                        if (PDU.Instance.DebugBeep)
                        {
                            Console.Beep(1600, 40);
                        }
                        return true;

                    }
                }
                #endregion Implementation
            }

            // False here means the library is not Local, there is no connection, or the component
            // was not older than the server's.
            return doesUpdate;
        }

        /// <summary>
        /// Parses a component from LibraryPath\family\file\file.xaml, with the family taken from
        /// the dictionary. For example, "C:\Lib\" with Slides/X1 gives "C:\Lib\Slides\X1\X1.xaml".
        /// Returns null for an empty name, a name the dictionary lacks, a file still missing after
        /// the download attempt, or any exception during download, parsing or conversion.
        /// </summary>
        public Component2D LoadConvertComponent2D(string fileName, string LibraryPath)
        {
            try
            {
                string xamlPath = string.Empty;

                if (fileName != string.Empty && ComponentDataDictionary.Instance.ContainsKey(fileName))
                {
                    string familyName = ComponentDataDictionary.Instance[fileName].Family;

                    xamlPath = LibraryPath + string.Format("{0}\\{1}\\{1}.xaml", familyName, fileName);
                    bool shouldCheckForUpdate = true;

                    // For a Local library, a missing XAML triggers a full download of the
                    // component, so the File.Exists check below can then find the new file.
                    if(shouldCheckForUpdate) if (!File.Exists(xamlPath) && _MainWindow.UserInformation.UserLibrary == "Local") CheckUpdateComponent(null, familyName, fileName);

                    if (File.Exists(xamlPath))
                    {
                        #region Updating Algorithm

                        // this code takes the 1.6.0.0 files (assuming they are all of just those) and converts 
                        // them to 1.6.9.5 so that they are loaded correctly.

                        string xamlText = File.ReadAllText(xamlPath);
                        // Replacing "Data_Structures" first means the second pattern matches text
                        // that originally had either spelling. The rewrite points the XAML's types
                        // at the PurchaseManager assembly so XamlReader.Load can resolve them.
                        string tempXaml = StringUtilities.SafeReplace(xamlText, "Data_Structures", "DataStructures", true);
                        string newXaml = StringUtilities.SafeReplace(tempXaml, "clr-namespace:PlayDesigner.DataStructures;assembly=PlayDesigner", "clr-namespace:PurchaseManager.DataStructures;assembly=PurchaseManager", true);

                        byte[] byteArray = Encoding.UTF8.GetBytes(newXaml);
                        MemoryStream stream = new MemoryStream(byteArray);
                        // If the XAML root is not a Component2D, the cast throws and the outer
                        // catch turns that into null.
                        Component2D component = (Component2D)XamlReader.Load(stream);

                        //IF connected to internet then pull down a new version of the Component if it is out of date
                        if (true && _MainWindow.UserInformation.UserLibrary == "Local") CheckUpdateComponent(component, familyName, fileName);

                        // Every positive SupportLength is increased by 3 on each load; for
                        // example, "24" becomes "27". Zero and negative values stay unchanged, and
                        // non-numeric text throws, which gives null.
                        foreach (FootingPoint fp in component.FootingPoints)
                        {
                            double length = Convert.ToDouble(fp.SupportLength);
                            if (length > 0) fp.SupportLength = (length + 3.0).ToString();
                        }
                        // FileName is always set to the requested name, whatever the XAML
                        // contained.
                        component.FileName = fileName;
                        return component;

                        #endregion Updating Algorithm
                    }


                    else return null;
                }
                else return null;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Scans the parts by their PartNumber property rather than by dictionary key and returns
        /// the first match's material. An empty string means the part was not found.
        /// </summary>
        private string GetPartMaterialFromPartNumber(string PartNumber)
        {
            string returnValue = string.Empty;
            foreach (PartsTableExt parts in _MainWindow.PartsDictionary.Values)
            {
                if (parts.PartNumber == PartNumber)
                {
                    return parts.Material;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Uses the same linear scan as the material lookup and returns the first matching part's
        /// lead time text. An empty string means the part was not found.
        /// </summary>
        private string GetPartLeadTimeFromPartNumber(string PartNumber)
        {
            string returnValue = string.Empty;
            foreach (PartsTableExt parts in _MainWindow.PartsDictionary.Values)
            {
                if (parts.PartNumber == PartNumber)
                {
                    return parts.LeadTime;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// A part that is not found gets a lead time of 28 days.
        /// </summary>
        private int GetPartLeadTimeDaysFromPartNumber(string PartNumber)
        {
            int returnValue = 28;
            foreach (PartsTableExt parts in _MainWindow.PartsDictionary.Values)
            {
                if (parts.PartNumber == PartNumber)
                {
                    return parts.LeadTimeDays;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Loads PD_Pricing the first time it is found empty. When the part's pricing names a group
        /// in LeadTimesDictionary, the group's lead time is used. For the Quavivan group whose
        /// stored value differs from the distributor-adjusted default, that default is used
        /// instead. Otherwise, the part's own lead time text is parsed. Each result is raised to
        /// the part's MinLeadTime. For example, Quavivan stored "21", distributor override 35 and
        /// MinLeadTime 40 give 40; with MinLeadTime 10 they give 35.
        /// </summary>
        private int GetLeadTimeForPartNumber(string partNumber)
        {
            if (_MainWindow.PD_Pricing.Count == 0) Utilities.Utilities.GetPDPricing(_MainWindow);

            // The default group lead time comes from the "Quavivan" entry. A distributor value
            // other than -1 overrides it, so -1 means "no distributor override".
            int grandefault = Convert.ToInt32(_MainWindow.LeadTimesDictionary["Quavivan"].LeadTime);
            if (_Distributor.QuavivanLeadtime != -1) grandefault = _Distributor.QuavivanLeadtime;

            if (_MainWindow.PD_Pricing.ContainsKey(partNumber))
            {
                int days = 0;
                string grandeGroup = _MainWindow.PD_Pricing[partNumber].LeadTime;

                //Higher-level Override
                if (_MainWindow.LeadTimesDictionary.ContainsKey(grandeGroup))
                {
                    // With no distributor override, grandefault equals the stored value, so this
                    // test fails and the else branch reads the same number from the dictionary.
                    if (grandeGroup == "Quavivan" && _MainWindow.LeadTimesDictionary[grandeGroup].LeadTime != grandefault.ToString())
                    {
                        PlayDesignerPricingExt compPdp = _MainWindow.PD_Pricing[partNumber];
                        days = grandefault;
                        if (compPdp.MinLeadTime > days) days = compPdp.MinLeadTime;

                        return days;
                    }
                    else
                    {
                        PlayDesignerPricingExt compPdp = _MainWindow.PD_Pricing[partNumber];
                        LeadTimes lt = _MainWindow.LeadTimesDictionary[grandeGroup];
                        int pdlt;
                        // An unparsable group lead time leaves pdlt at 0, so MinLeadTime alone
                        // decides the result.
                        Int32.TryParse(lt.LeadTime, out pdlt);
                        days = pdlt;
                        if (compPdp.MinLeadTime > days) days = compPdp.MinLeadTime;

                        return days;
                    }
                }
                else
                {
                    //Partcode Lead Time
                    PlayDesignerPricingExt compPdp = _MainWindow.PD_Pricing[partNumber];
                    // Unparsable lead time text leaves days at 0 before the MinLeadTime floor is
                    // applied.
                    Int32.TryParse(compPdp.LeadTime, out days);

                    if (compPdp.MinLeadTime > days) days = compPdp.MinLeadTime;

                    return days;
                }
            }
            else if (partNumber == "SURCHARGE")
            {
                // A SURCHARGE line without a pricing entry contributes no lead time.
                return 0;
            }
            else if (_MainWindow.PD_Pricing.ContainsKey(partNumber))
            {
                return grandefault;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The part number when the parts dictionary holds it, else an empty string.
        /// </summary>
        private string IsPartNumberInPartsDictionary(string PartNumber)
        {
            return _MainWindow.PartsDictionary.ContainsKey(PartNumber) ? PartNumber : string.Empty;
        }

        /// <summary>
        /// The part's regular discount from the parts dictionary; 0 for a part not in it.
        /// </summary>
        private double GetRegDiscountForPart(string PartNumber)
        {
            return _MainWindow.PartsDictionary.ContainsKey(PartNumber) ? _MainWindow.PartsDictionary[PartNumber].Discount : 0d;
        }

        /// <summary>
        /// Empties the attachments list; each entry holds its file in the Tag.
        /// </summary>
        private void ClearAttachments()
        {
            AttachmentListView.Items.Clear();
        }

        /// <summary>
        /// Uses the same linear scan by PartNumber and returns the first matching part's category,
        /// or an empty string.
        /// </summary>
        private string GetCategoryFromPartNumber(string PartNumber)
        {
            string returnValue = string.Empty;
            foreach (PartsTableExt parts in _MainWindow.PartsDictionary.Values)
            {
                if (parts.PartNumber == PartNumber)
                {
                    return parts.Category;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the matching part's own SubItemsExt list, not a copy, so changes made by a
        /// caller affect the part. A part that is not found gets a new empty list.
        /// </summary>
        private List<PurchasesPartsDetailExt> GetSubItemsForPartNumber(string PartNumber)
        {
            foreach (PartsTableExt parts in _MainWindow.PartsDictionary.Values)
            {
                if (parts.PartNumber == PartNumber)
                {
                    return parts.SubItemsExt;
                }
            }
            return new List<PurchasesPartsDetailExt>();
        }

        /// <summary>
        /// Builds a map from part number to ComponentData across all quote item lists on every
        /// call, keeping the first entry seen for each part number. A part number that is not found
        /// gives an empty string.
        /// </summary>
        private string GetQuoteItemLeadTimeFromPartNumber(string PartNumber)
        {
            string returnValue = string.Empty;

            Dictionary<string, ComponentData> viewValues = new Dictionary<string, ComponentData>();
            foreach (var c in _MainWindow.QuoteItemsDictionary.Values)
            {
                foreach (var c2 in c)
                {
                    if (!viewValues.ContainsKey(c2.Partnumber))
                    {
                        viewValues.Add(c2.Partnumber, c2);
                    }
                }
            }

            if (viewValues.ContainsKey(PartNumber))
            {
                ComponentData cToCompare = viewValues[PartNumber];
                return cToCompare.LeadTime;
            }

            return returnValue;
        }

        #region SSH/SCP

        /// <summary>
        /// Opens a KCD the same way ReadColorsFromKCDFile does, takes the root's first attribute
        /// value as the purchase ID, and looks up its PurchaseVault entry. It then branches on
        /// whether the root has more than one attribute, building the revisions folder
        /// "/KCD/{id}/REVISIONS/" in both branches; for example, ID "P100" gives
        /// "/KCD/P100/REVISIONS/". It returns nothing.
        /// </summary>
        public static void ReviseKCD(string kcdPath, int newRev)
        {
            string purchaseid = string.Empty;

            List<string> lines = StringUtilities.ReadTxtListFromFile(kcdPath);
            // As in ReadColorsFromKCDFile, a first line starting with "<?xml" is read as plain
            // XML, and anything else is decrypted with the stored key.
            string line = lines[0].Substring(0, 5);

            XDocument xdoc = null;
            if (line != "<?xml")
            {
                string kcdKey = Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", GALMELIN_Quavivan.Salt);
                xdoc = Utilities.AES.DecryptKCDToMemory(kcdPath, kcdKey);
            }
            else
                xdoc = XDocument.Load(kcdPath);

            if (xdoc != null)
            {
                var attribs = xdoc.Root.Attributes();

                if (attribs != null)
                {
                    if (attribs.First() != null) purchaseid = attribs.First().Value;
                }

                #region GetRevisionNumber

                // Lookup the revision number via the purchses ID.
                if (purchaseid != string.Empty)
                {
                    var pvEntry = GALMELIN_Operations.GetPurchaseVaultEntryByPurchaseID("PurchaseVault", purchaseid);
                    // The lookup is retried with a delay between attempts until an entry comes
                    // back. There is no retry limit, so the calling thread waits until the entry
                    // exists.
                    while (pvEntry == null)
                    {
                        Utilities.Utilities.ThreadDelay();

                        pvEntry = GALMELIN_Operations.GetPurchaseVaultEntryByPurchaseID("PurchaseVault", purchaseid);
                    }

                    // A root carrying at most one attribute (just the purchase ID) is handled as a
                    // first revision.
                    if (attribs.Count() <= 1)
                    {
                        string value = "1";
                        DateTime myNow = GALMELIN_Operations.GetSQLServerTime();
                        string timestamp = myNow.ToString();
                        string user = _Username;

                        string folderLocation = string.Format("/KCD/{0}/", pvEntry.PurchaseID);
                        string revLocation = string.Format("{0}REVISIONS/", folderLocation);
                        string uploadLocation = revLocation;
                    }
                    else
                    {
                        var attribBy = "";
                        var attribDateTime = "";
                        var attribRevision = "";

                        string folderLocation = string.Format("/KCD/{0}/", pvEntry.PurchaseID);
                        string revLocation = string.Format("{0}REVISIONS/", folderLocation);
                        string uploadLocation = revLocation;
                    }
                }

                #endregion GetRevisionNumber

            }
        }

        #endregion SSH/SCP
    }
}
