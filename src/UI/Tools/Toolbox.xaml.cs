/*
 * A tool window that runs two maintenance jobs and opens two other tools as modal dialogs. The
 * SFTP scrub compares the entries under the KCD/ directory with the purchase IDs read from
 * "Purchases". It first lists the entries that match no ID, then, after the user confirms, runs
 * again and deletes them. The prefix job loads color and component data if needed, asks for a
 * family name, and parses each matching component's 3D XAML. It collects each component's mesh
 * names and color prefixes, then copies a tab-separated report to the clipboard. PrefixDictionary,
 * MissingFiles and Visual3DDictionary hold one prefix run's results and are cleared when each run
 * starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using Renci.SshNet;

namespace PurchaseManager.UI.Tools
{
    /// <summary>
    /// Interaction logic for Toolbox.xaml
    /// </summary>
    public partial class Toolbox : Window
    {
        /// <summary>
        /// Supplies SupportPath for the XML data files and is handed to the child tool windows.
        /// </summary>
        MainWindow _MainWindow;
        /// <summary>
        /// Root folder used by Load3DComponent to build library paths, separate from the main
        /// window's SupportPath.
        /// </summary>
        static string _SupportPath = @"C:\Users\Designer\AppData\Local\PlayDesigner\SUPPORT\";
        /// <summary>
        /// Static, so each new Toolbox overwrites it and the last constructed window's setting
        /// applies to all instances.
        /// </summary>
        static bool _debugBeep = false;

        /// <summary>
        /// Maps a component file name to the color prefixes found on its meshes; the first list
        /// stored for a file name is kept.
        /// </summary>
        public Dictionary<string, List<string>> PrefixDictionary { get => _PrefixDictionary; set => _PrefixDictionary = value; }
        private Dictionary<string, List<string>> _PrefixDictionary = new Dictionary<string, List<string>>();

        /// <summary>
        /// Full paths of 3D XAML files that were not on disk; they are appended to the clipboard
        /// report.
        /// </summary>
        List<string> MissingFiles = new List<string>();
        /// <summary>
        /// Holds one Component3D per file name; Dictionary.Add throws if the same file name is
        /// loaded twice in one run.
        /// </summary>
        public Dictionary<string, Visual3D> Visual3DDictionary { get => _Visual3DDictionary; set => _Visual3DDictionary = value; }
        private string _fileName = string.Empty;
        private Dictionary<string, Visual3D> _Visual3DDictionary = new Dictionary<string, Visual3D>();
        /// <summary>
        /// Set only when the purchase ID list comes back null.
        /// </summary>
        public string ErrorMessage { get; set; }

        public Toolbox(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            _debugBeep = PDU.Instance.DebugBeep;
        }
        private void ScrubPurchaseFTPServerBtn_Click(object sender, RoutedEventArgs e)
        {
            DeleteEveryPurchaseNotInPurchases();
        }
        /// <summary>
        /// Runs a dry pass that only lists names, shows any names found in a scrolling Yes/No box,
        /// and deletes only on Yes. An empty result also comes back when the ID list fails or KCD/
        /// is missing, so those cases show the "no un-linked" message too.
        /// </summary>
        private void DeleteEveryPurchaseNotInPurchases()
        {
            string directoryValues = DeleteEveryPurchaseNotInPurchases(false);
            if (directoryValues != string.Empty)
            {
                ScrollerMsgBox smb = new ScrollerMsgBox("SFTP Directory List", directoryValues, "Delete un-linked directories?", 190, 300, MessageBoxButton.YesNo);
                smb.ShowDialog();
                if (smb.MessageBoxResult == MessageBoxResult.Yes)
                {
                    DeleteEveryPurchaseNotInPurchases(true);
                }
            }
            else MessageBox.Show($"There are no un-linked Purchase Directories in the FTP.", "No Un-linked Files Found", MessageBoxButton.OK);
        }
        /// <summary>
        /// With false, returns the unmatched names separated by newlines. With true, deletes them
        /// and returns empty. Example: IDs {"A1","B2"} and a listing of ".", "..", "A1", "C3",
        /// "Encrypted" give "C3\n".
        /// </summary>
        private string DeleteEveryPurchaseNotInPurchases(bool deletePurchases)
        {
            // A null list marks a failed fetch; the method then returns empty before touching
            // SFTP.
            List<string> purchaseIDs = GALMELIN_Operations.GetPurchaseIDList("Purchases");
            if (purchaseIDs == null)
            {
                ErrorMessage = "GetPurchaseIDList Error. Unable to connect to the Brightfield database server.";
                return string.Empty;
            }
            else
            {
                SFTPCredentials sftpcred = new SFTPCredentials();
                // Relative remote path; each entry name is appended to it for the per-entry check
                // and delete, e.g. "KCD/C3".
                string directory = $@"KCD/";

                string host = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_HOST>", "<DECRYPTION_KEY>");
                string userName = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_USER>", "<DECRYPTION_KEY>");
                string password = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", "<DECRYPTION_KEY>");
                sftpcred.Host = host;
                sftpcred.UserName = userName;
                sftpcred.Password = password;
                sftpcred.Port = 22;
                if (GTPWEBSRV1.ExistsSFTPDirectory(sftpcred, directory))
                {
                    // Only the listing uses this client; the existence checks and deletes go
                    // through GTPWEBSRV1 with the same credentials.
                    SftpClient _sftpClient = new SftpClient(sftpcred.Host, sftpcred.Port, sftpcred.UserName, sftpcred.Password);
                    if (!_sftpClient.IsConnected)
                        _sftpClient.Connect();
                    IEnumerable<Renci.SshNet.Sftp.ISftpFile> listDirectory = _sftpClient.ListDirectory(directory);
                    if (_sftpClient.IsConnected)
                    {
                        _sftpClient.Disconnect();
                        _sftpClient.Dispose();
                    }
                    string lineOut = string.Empty;
                    int cnt = 0;
                    string vbr = $"\n";
                    // The foreach casts each ISftpFile to SftpFile.
                    foreach (Renci.SshNet.Sftp.SftpFile file in listDirectory)
                    {
                        // Skips the dot entries, empty names, the "Encrypted" entry and any name
                        // found exactly in the ID list (List.Contains is case-sensitive). The
                        // delete loop uses the same filter, so it works on the same set of names
                        // that was shown.
                        if (file.Name == "." || file.Name == ".." || file.Name == string.Empty
                                || purchaseIDs.Contains(file.Name) || file.Name == "Encrypted")
                            continue;
                        lineOut += $"{file.Name}{vbr}";
                    }
                    if (deletePurchases)
                    {
                        foreach (Renci.SshNet.Sftp.SftpFile file in listDirectory)
                        {
                            if (file.Name == "." || file.Name == ".." || file.Name == string.Empty
                                || purchaseIDs.Contains(file.Name) || file.Name == "Encrypted")
                                continue;
                            // Each path is checked again right before its delete, so an entry that
                            // fails the directory check is listed but not deleted.
                            if (GTPWEBSRV1.ExistsSFTPDirectory(sftpcred, directory + file.Name))
                            {
                                GTPWEBSRV1.DeleteSFTPDirectory(sftpcred, directory + file.Name);
                                // Plays a short tone for each delete, whatever the debug beep
                                // setting.
                                Console.Beep(800, 39);
                            }
                        }
                    }
                    else
                    {
                        // The dry pass ends here; the delete pass falls through and returns empty.
                        return lineOut;
                    }
                }
                else
                {
                    // A missing KCD/ directory gives an empty result, plus a beep when debug beeps
                    // are on.
                    if (_debugBeep) Console.Beep();
                }
            }
            return string.Empty;
        }
        private void GetPrefixesForAllComponentsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clears the shared results so the report covers only this run.
            PrefixDictionary.Clear();
            MissingFiles.Clear();
            Visual3DDictionary.Clear();
            
            // Color schemes are read only when none are loaded; the prefix lookups later depend on
            // them.
            if (PlayDesignerData.COLOR.ColorManager.Instance.ColorSchemeDictionary.Count == 0)
            {
                string filename = _MainWindow.SupportPath + $"ColorData.xml";
                PlayDesignerData.COLOR.ColorManager.Instance.ReadListFromXML(filename, true);
            }
            // Component data is read the same way, only when the dictionary is empty.
            if (ComponentDataDictionary.Instance.Count == 0)
            {
                string filename = _MainWindow.SupportPath + $"ComponentData.xml";
                ComponentDataDictionary.Instance.ReadComponentDataXML(filename);
            }           
            string family = string.Empty;

            UserPromptWindow upw = new UserPromptWindow("Family Name", new List<FieldType>()
            {
                new FieldType()
                {
                    Name = "FamilyName",
                    Description = "Family Name",
                    FieldWidth = 300,
                    Value = "",
                    ReadOnly = false
                }
            }, true, true);
            upw.Topmost = true;
            upw.ShowDialog();
            // Cancel leaves family empty. When family names are known, a name not in that list is
            // emptied too, which ends the job silently.
            if (!upw.Cancel)
            {
                family = upw.Fields["FamilyName"].Value;
                if (ComponentDataDictionary.Instance.FamilyNames.Count > 0)
                {
                    if (!ComponentDataDictionary.Instance.FamilyNames.Contains(family))
                        family = string.Empty;
                }
            }
            if (family != string.Empty) 
            {
                //LoadComponentData
                ProcessComponentDataXML(family);

                // The header comes first, then one row per prefix. A prefix list whose file name
                // has no ComponentDataDictionary entry adds no rows.
                string toClipboard = $"Component3D Prefixes\n\n";
                toClipboard += $"Part #\tFilename\tFamily\tPrefix\n";
                foreach (KeyValuePair<string, List<string>> kvp in PrefixDictionary)
                {
                    foreach (string prefix in kvp.Value)
                    {
                        ComponentData cd = ComponentDataDictionary.Instance.ContainsKey(kvp.Key) ? ComponentDataDictionary.Instance[kvp.Key] : null;
                        if(cd != null)
                            toClipboard += $"{cd.Partnumber}\t{kvp.Key}\t{cd.Family}\t{prefix}\n";
                    }
                }
                // Missing files follow in their own section, one full path per line.
                if (MissingFiles.Count > 0)
                {
                    toClipboard += $"\nMissing Files\n\n";
                    foreach (string f in MissingFiles)
                        toClipboard += $"{f}\n";
                }
                // Puts the report on the clipboard as plain text, then gives a spoken
                // confirmation.
                Clipboard.SetData(System.Windows.DataFormats.Text, toClipboard);
                PurchaseManager.Utilities.Speech.Say("Data written to clipboard", 1);
            }
        }

        /// <summary>
        /// Matches the family with ToUpper on both sides, so "slides" selects "Slides" components.
        /// Each match is loaded under a fresh Guid.
        /// </summary>
        public void ProcessComponentDataXML(string family)
        {
            List<string> filenames = new List<string>();
            List<string> currDirectories = new List<string>();
            if (ComponentDataDictionary.Instance.Count > 0)
            {
                List<ComponentData> compData = new List<ComponentData>();
                var filteredComps = from cd in ComponentDataDictionary.Instance.Values
                                    where cd.Family.ToUpper() == family.ToUpper()
                                    select cd;

                foreach(var comp in filteredComps)
                {
                    Load3DComponent(Guid.NewGuid(), comp.FileName, comp.Family);
                }
            }
        }

        /// <summary>
        /// Builds the path LIBRARY\family\fileName\fileName-3D.xaml under the support root. If
        /// family or fileName is empty, nothing is loaded and nothing is recorded as missing.
        /// </summary>
        public void Load3DComponent(Guid id, string fileName, string family)
        {
            string libraryPath = _SupportPath + $"\\LIBRARY\\";
            string fullPath = string.Empty;
            if (family != string.Empty && fileName != string.Empty)
            {
                fullPath = $"{libraryPath}\\{family}\\{fileName}\\{fileName}-3D.xaml";
                if (File.Exists(fullPath))
                {
                    System.Windows.Media.Media3D.Rect3D newBoxRect = System.Windows.Media.Media3D.Rect3D.Empty;
                    using (StreamReader xmlStream = new StreamReader(fullPath))
                    {
                        string xaml = xmlStream.ReadToEnd();
                        // Turns dynamic resource lookups into static ones, so references resolve
                        // against the document's own resources while it is parsed.
                        xaml = xaml.Replace("DynamicResource", "StaticResource");
                        xmlStream.Close();

                        // The root must be a Viewport3D whose first child is a ModelVisual3D;
                        // otherwise the casts throw.
                        Viewport3D xamlDoc = (Viewport3D)XamlReader.Parse(xaml);
                        ModelVisual3D geometryImage = (ModelVisual3D)xamlDoc.Children[0];
                        Component3D c3d = new Component3D(id);
                        c3d.Content = geometryImage.Content;
                        if (geometryImage.Content is Model3DGroup)
                        {
                            Model3DGroup m3g = geometryImage.Content as Model3DGroup;
                            if (m3g.Children.Count > 0)
                            {
                                // Mirror and Y offset are read only when the group's first child
                                // has a Transform3DGroup. Mirroring is detected by matching the
                                // exact scale element text in the raw XAML, so different spacing
                                // or attribute order won't match.
                                if (m3g.Children[0].Transform is Transform3DGroup)
                                {
                                    Transform3DGroup t3g = m3g.Children[0].Transform as Transform3DGroup;
                                    if (xaml.Contains(@"<ScaleTransform3D ScaleX=""-1"" ScaleY=""-1"" ScaleZ=""-1"" />")) c3d.Mirrored = true;
                                    // The Y offset is the OffsetY of the combined transform
                                    // matrix.
                                    c3d.YOffset = t3g.Value.OffsetY;
                                }
                            }
                        }
                        c3d.FileName = fileName;
                        c3d.FullPath = fullPath;
                        c3d.Family = family;
                        // Adds every MeshGeometry3D found in the viewport resources, stored with
                        // its resource key as its name.
                        foreach (DictionaryEntry resource in xamlDoc.Resources)
                        {
                            if (resource.Value is MeshGeometry3D)
                            {
                                c3d.Geometry.Add((MeshGeometry3D)resource.Value, (string)resource.Key);
                            }
                        }
                        // Index 0 is the mesh-name list and index 1 is the prefix list.
                        List<List<string>> meshAndPrefixLists = GetMeshPrefixesForComponent3D(c3d);
                        c3d.MeshList = meshAndPrefixLists[0];
                        c3d.PrefixList = meshAndPrefixLists[1];

                        Visual3DDictionary.Add(c3d.FileName, c3d);
                    }
                }
                else
                    MissingFiles.Add(fullPath);
            }
        }
        /// <summary>
        /// Looks up a prefix for each mesh name and keeps only the non-null ones. The prefix list
        /// can therefore be shorter than the mesh list and is not aligned with it by index. The
        /// same prefix list instance is stored in PrefixDictionary unless that file name is already
        /// present.
        /// </summary>
        private List<List<string>> GetMeshPrefixesForComponent3D(Component3D comp3d)
        {
            List<string> meshes = GetMeshListForComponent(comp3d);
            List<string> prefixes = new List<string>();
            foreach (string mesh in meshes)
            {
                if (PlayDesignerData.COLOR.ColorManager.Instance.GetPrefixFromMeshName(mesh) == null)
                    continue;
                else
                {
                    string prefix = PlayDesignerData.COLOR.ColorManager.Instance.GetPrefixFromMeshName(mesh);

                    prefixes.Add($"{prefix}");
                    
                }
            }
            List<List<string>> meshAndPrefixLists = new List<List<string>>();
            meshAndPrefixLists.Add(meshes);
            meshAndPrefixLists.Add(prefixes);
            if (!PrefixDictionary.ContainsKey(comp3d.FileName))
                PrefixDictionary.Add(comp3d.FileName, prefixes);
            return meshAndPrefixLists;
        }
        /// <summary>
        /// Reads mesh names from the values in Geometry, which are the resource keys added during
        /// loading.
        /// </summary>
        public static List<string> GetMeshListForComponent(Component3D component3D)
        {
            IEnumerable<string> comp3dMeshes =
            from mesh in component3D.Geometry
            select mesh.Value.ToString();
            return comp3dMeshes.ToList();
        }
        #region GetColorPrefixForLists

        /// <summary>
        /// Opens the color utility as a modal dialog, sharing the main window.
        /// </summary>
        private void ColorUtilityBtn_Click(object sender, RoutedEventArgs e)
        {
            ColorUtility colorUtility = new ColorUtility(_MainWindow);
            colorUtility.ShowDialog();
        }


        #endregion //GetColorPrefixForLists

        /// <summary>
        /// Opens the purchase detail tool as a modal dialog, sharing the main window.
        /// </summary>
        private void PurchaseDetailsToolBtn_Click(object sender, RoutedEventArgs e)
        {
            PurchaseDetailTool pdt = new PurchaseDetailTool(_MainWindow);
            pdt.ShowDialog();
        }
    }
}
