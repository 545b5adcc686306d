/*
 * Loads, refreshes and saves component and design-tab data for the viewer window. Opening a file
 * goes from a search dialog to OpenFileDialogWindow, then ReadKCDFile, then the model colouring.
 * Library components are kept as "Family\fileName\fileName.xaml" plus a "-3D.xaml" copy under a
 * library folder. DownloadComponent loads them through LoadComponent2D and calls
 * CheckUpdateComponent to fetch missing or older copies over SFTP. SaveKCDAs rebuilds the selected
 * design tab from the live colour scheme and component overrides, copies every other part of the
 * loaded document, and writes the result where the user chooses.
 */
using System;
using System.CodeDom.Compiler;
using Renci.SshNet;
using System.Collections.Generic;
using Renci.SshNet.Sftp;
using System.Linq;
using PurchaseManager.DataStructures;
using System.IO;
using Microsoft.Win32;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using System.Threading;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using System.Reflection;
using AppHelpers = PurchaseManager.Utilities.Utilities;
using System.Diagnostics;
using System.Windows.Threading;
using PurchaseManager.Utilities;
using System.Net.NetworkInformation;

namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for PlayViewer.xaml
	/// </summary>
	public partial class PlayViewer : Window
	{
        #region KCD Support Fields, Properties, Methods

        /// <summary>
		/// Returns the filename of the standard component to be used in RH5/RH3
        /// when the current component is selected for replacement
		/// </summary>
		public static string GetStandardAttachmentFromAllowedAtachments(Component2D component, string systemType)
        {
            // Stays empty when nothing matches or an exception is caught, so callers get an empty
            // string rather than null. The component passed in is changed: its AttachmentType is
            // forced to "Standard" before the search.
            string filename = string.Empty;

            try
            {
                component.AttachmentType = "Standard";

                // Categories whose key contains "Theme" are skipped. The remaining categories are
                // walked in the dictionary's own order, and the first file that passes every test
                // is returned.
                IEnumerable<KeyValuePair<string, List<string>>> filteredDict = ComponentDataDictionary.Instance.CategoryDictionary.Where((cat) => { return !cat.Key.Contains("Theme"); });

                foreach (KeyValuePair<string, List<string>> entry in filteredDict)
                {
                    List<string> cat = entry.Value;

                    foreach(string fname in cat)
                    {
                        // A file fits when its SystemType equals the requested one or is "All".
                        // "RH5" also accepts "R5" files, and "RH3" also accepts "R35" files. For
                        // example, a request for "RH3" takes a file marked "R35" but rejects one
                        // marked "R5".
                        bool systemTypeMatch = false;

                        if (ComponentDataDictionary.Instance[fname].SystemType == systemType || ComponentDataDictionary.Instance[fname].SystemType == "All")
                            systemTypeMatch = true;

                        if (systemType == "RH5" && ComponentDataDictionary.Instance[fname].SystemType == "R5")
                            systemTypeMatch = true;
                        else if (systemType == "RH3" && ComponentDataDictionary.Instance[fname].SystemType == "R35")
                            systemTypeMatch = true;

                        // Only categories listed in the component's AllowedAttachments are
                        // considered, whatever the file's system type.
                        if (systemTypeMatch && component.AllowedAttachments.Contains(entry.Key))
                        {
                            bool standardMatch = false;

                            // AttachmentType was set to "Standard" above, so standardMatch becomes
                            // true exactly when the file's Theme is "None" or "Standard".
                            if (component.AttachmentType == "Standard" && ComponentDataDictionary.Instance[fname].Theme == "None")
                                standardMatch = true;
                            else if (component.AttachmentType == "Standard" && ComponentDataDictionary.Instance[fname].Theme == "Standard")
                                standardMatch = true;
                            else if (component.AttachmentType == "None" && ComponentDataDictionary.Instance[fname].Theme == "None")
                                standardMatch = true;
                            else if (component.AttachmentType == "None" && ComponentDataDictionary.Instance[fname].Theme == "Standard")
                                standardMatch = true;

                            // With standardMatch true this condition cannot hold, so "None" and
                            // "Standard" themes fall through to the return. With standardMatch
                            // false, the next test skips every theme except "Any" and "Custom".
                            // For example, a file themed "Holiday" is skipped, while one themed
                            // "Custom" is returned.
                            if (standardMatch && 
                                ComponentDataDictionary.Instance[fname].Theme != "None" && 
                                ComponentDataDictionary.Instance[fname].Theme != "Standard")
                            {
                                continue;
                            }
                            else if (!standardMatch &&
                                ComponentDataDictionary.Instance[fname].Theme != "Any" && 
                                ComponentDataDictionary.Instance[fname].Theme != "Custom" &&
                                ComponentDataDictionary.Instance[fname].Theme != component.AttachmentType)
                            {
                                continue;
                            }
                            else
                            {
                                filename = ComponentDataDictionary.Instance[fname].FileName;
                                return filename;
                            }
                        }
                    }
                }
            }            
            catch (Exception ex)
            {
                // Failures such as a file name with no dictionary entry are only written to the
                // console, and the empty filename is returned.
                Console.WriteLine(ex.Message);
            }

            return filename;
        }

        /// <summary>
        /// Returns a loaded 2D component for fileName, downloading it into LibraryPath first when
        /// the local xaml is missing or zero bytes long. An existing copy is loaded once, checked
        /// against the dictionary revision, and loaded again if a newer version was fetched.
        /// LibraryPath must end with a path separator. For example, "C:\Lib\" with family "Rails"
        /// and file "R100" gives "C:\Lib\Rails\R100\R100.xaml".
        /// </summary>
        private Component2D DownloadComponent(string LibraryPath, string fileName, string Family)
        {
            FileInfo file = null;
            string Comp2D_Fullpath = LibraryPath + string.Format("{0}\\{1}\\{1}.xaml", Family, fileName);
            if (File.Exists(Comp2D_Fullpath))
            {
                file = new FileInfo(Comp2D_Fullpath);
            }

            if (file == null || file.Length == 0)
            {
                //Download file to local library
                if (CheckUpdateComponent(null, LibraryPath, Family, fileName))
                {
                    // A null component makes CheckUpdateComponent fetch both the 2D and 3D files,
                    // so the load reads the freshly downloaded copy.
                    return LoadComponent2D(fileName, LibraryPath);
                }
            }
            else if (file != null && file.Length > 0)
            {
                // See if its updated
                Component2D component = LoadComponent2D(fileName, LibraryPath);
                // The first load supplies the local Revision for the comparison. A true result
                // means both files were fetched again, so the stale object is replaced.
                if (CheckUpdateComponent(component, LibraryPath, Family, fileName))
                    component = LoadComponent2D(fileName, LibraryPath);
                return component; 
            }

            return null;
        }

        /// <summary>
        /// Recolours the 3D scene from the first design tab's components. For each 2D component it
        /// looks up the 3D counterpart by ID in the viewport. It then adds colour swatches to
        /// ActiveColorStack through a group dictionary shared across the loop, and colours that
        /// model.
        /// </summary>
        private void RollThroughComponent2DComponents()
        {
            try
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();

                // key: displayText, value: prefix
                Dictionary<string, string> groupDict = new Dictionary<string, string>();

                // The swatch panel is emptied first so repeated runs do not stack duplicate
                // swatches from an earlier pass.
                ActiveColorStack.Children.Clear();

                Dictionary<string, Component2D>.ValueCollection vals = DesignTabComponentList[0].Values;

                List<string> shownList = new List<string>();

                // Get all Components from DesignTabComponentList[0]
                foreach(Component2D component in vals)
                {
                    // Get 3D counterpart
                    Component3D component3D = GetComponent3DFromID(component.ID, _quavivanViewport3D);

                    CreateSwatchesForPrefix(groupDict, component3D);
                    ColorModel(component3D);
                }

                watch.Stop();

                // The elapsed time is rounded to two decimals for the log line. For example,
                // 1.23456 s is logged as "1.23 seconds".
                string elapsed = Math.Round(watch.Elapsed.TotalSeconds, 2).ToString() + " seconds";
                var msg = string.Format("RollThroughComponent2DComponents completed in {0}", elapsed);
                Console.WriteLine(msg);
            }
            catch(Exception ex)
            {
                // Any failure ends the pass at that component, so models later in the collection
                // keep their previous colours.
                Console.WriteLine($"{MethodBase.GetCurrentMethod().Name}\n{ex.Message}");
            }
        }
        #endregion

        #region Command Handlers
        /// <summary>
        /// Toolbar command entry point. It shares the confirm-and-load flow with OpenFileBtn_Click.
        /// </summary>
        private void OpenCommand_Click(object sender, RoutedEventArgs e)
        {
            OpenFileCommand();
        }

        /// <summary>
        /// Opens the KCDFile (asking for one when no filename is given)
        /// and enables the viewer controls when it was read
        /// </summary>
        private void OpenFileDialogWindow(string filename, string designtabName)
        {
            try
            {
                // The filename banner is hidden up front and shown again only after a successful
                // read. A cancelled or failed open therefore leaves it hidden.
                KCDFilenameStack.Visibility = Visibility.Hidden;

                bool isOpened = false;

                // An empty filename means no file was chosen yet, so the user is asked. Cancelling
                // the dialog leaves FileName empty, which fails the ".KCD" test below and changes
                // nothing else.
                if (filename == string.Empty)
                {
                    OpenFileDialog dlg = new OpenFileDialog()
                    {
                        Filter = "KCD Files|*.kcd"
                    };

                    dlg.ShowDialog();

                    filename = dlg.FileName;
                }

                // The extension test is case-insensitive through ToUpper. It matches ".KCD"
                // anywhere in the path, not only at the end.
                if (filename.ToUpper().Contains(".KCD"))
                {
                    FileInfo info = new FileInfo(filename);


                    if (filename != null && filename != string.Empty)
                    {
                        string fname = info.Name;
                        string fullfilepath = filename;

                        // The active name is stored before the read, so OpenFileCommand asks for
                        // confirmation next time even if this read fails.
                        _ActiveFilename = fname;

                        string libraryPath = _MainWindow.SupportPath + "LIBRARY\\";

                        // ReadKCDFile fills the design tab and component state that the zoom,
                        // camera and ColorModels calls below depend on, so these must run after
                        // it.
                        isOpened = ReadKCDFile(filename, designtabName);
                        if (isOpened)
                        {
                            FilenameTb.Text = info.Name;
                            DesignTabNmeTb.Text = _DesignTabHeader;
                            FilenameTb.ToolTip = info.FullName;

                            KCDFilenameStack.Visibility = Visibility.Visible;

                            OpenDesignTabInPDBtn.Visibility = Visibility.Visible;

                            // The view is zoomed to extents both before and after the camera reset
                            // to "SW", fitting the model to the new camera orientation.
                            ZoomToExtents3D();
                            ResetCamera("SW");

                            // Controls are enabled by setting full opacity together with
                            // IsHitTestVisible rather than IsEnabled. The failure branch below
                            // reverses both properties.
                            ReloadDesignTabFromKCDBtn.Opacity = 1.0;
                            ReloadDesignTabFromKCDBtn.IsHitTestVisible = true;

                            SaveKCDAsBtn.Opacity = 1.0;
                            SaveKCDAsBtn.IsHitTestVisible = true;

                            DesignTabInfoBtn.Opacity = 1.0;
                            DesignTabInfoBtn.IsHitTestVisible = true;

                            ZoomToExtents3D();
                        }
                    }

                    if (isOpened)
                    {
                        ColorModels();

                        OptionsStack.Opacity = 1.0;
                        OptionsStack.IsHitTestVisible = true;

                        CloseCommand.Opacity = 1.0;
                        CloseCommand.IsHitTestVisible = true;

                        RefreshCommand.Opacity = 1.0;
                        RefreshCommand.IsHitTestVisible = true;
                    }
                    else
                    {
                        // After a failed read the options, close and refresh controls are dimmed
                        // to half opacity and stop taking clicks.
                        OptionsStack.Opacity = 0.5;
                        OptionsStack.IsHitTestVisible = false;

                        CloseCommand.Opacity = 0.5;
                        CloseCommand.IsHitTestVisible = false;

                        RefreshCommand.Opacity = 0.5;
                        RefreshCommand.IsHitTestVisible = false;
                    }
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine($"{MethodBase.GetCurrentMethod().Name}\n{ex.Message}");
            }
        }

        /// <summary>
        /// Opens a KCD chosen in LocalSearchWindow. When a model is already open (_ActiveFilename
        /// non-empty), the user must confirm replacing it. The load runs only when the search
        /// window reports OpenFile with a non-empty path that exists on disk.
        /// </summary>
        private void OpenFileCommand()
        {
            try
            {
                if (_ActiveFilename != String.Empty)
                {
                    MessageBoxResult res = MessageBox.Show("Are you sure you want to close the current model and open a new one?", "Open New Model", MessageBoxButton.YesNo);
                    
                    if (res == MessageBoxResult.Yes)
                    {
                        LocalSearchWindow lsw = new LocalSearchWindow(_PMW, _MainWindow);

                        lsw.ShowDialog();


                        if (lsw.OpenFile && lsw.Filename != string.Empty && File.Exists(lsw.Filename))
                        {
                            KCDFilenameStack.Visibility = Visibility.Hidden;

                            // Selection is cleared before loading so no highlight refers to
                            // objects from the model being replaced.
                            _quavivanViewport3D.ClearSelected();
                           
                            // Invoke blocks until the work runs at ContextIdle priority, after
                            // pending higher-priority dispatcher work. WaitBorder stays visible
                            // for the whole of OpenFileDialogWindow. CheckUpdateComponent checks
                            // that visibility to decide whether to list "Downloading ..." lines.
                            this.Dispatcher.Invoke(() =>
                            {
                                WaitTb.Text = "Loading KCD File..";
                                WaitBorder.Visibility = Visibility.Visible;

                                OpenFileDialogWindow(lsw.Filename, "");

                                // The wait overlay and its text are restored afterwards so the
                                // next load starts from the same state.
                                WaitBorder.Visibility = Visibility.Hidden;
                                WaitTb.Text = "Please wait..";
                            }, DispatcherPriority.ContextIdle);
                        }
                    }
                }
                else
                {
                    // With no model open, the same search and load sequence runs without the
                    // confirmation prompt.
                    LocalSearchWindow lsw = new LocalSearchWindow(_PMW, _MainWindow);

                    lsw.ShowDialog();
                    

                    if (lsw.OpenFile && lsw.Filename != string.Empty && File.Exists(lsw.Filename))
                    {
                        KCDFilenameStack.Visibility = Visibility.Hidden;

                        _quavivanViewport3D.ClearSelected();

                        this.Dispatcher.Invoke(() =>
                        {
                            WaitTb.Text = "Loading KCD File..";
                            WaitBorder.Visibility = Visibility.Visible;

                            OpenFileDialogWindow(lsw.Filename, "");

                            WaitBorder.Visibility = Visibility.Hidden;
                            WaitTb.Text = "Please wait..";
                        }, DispatcherPriority.ContextIdle);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{MethodBase.GetCurrentMethod().Name}\n{ex.Message}");
            }
        }

        /// <summary>
        /// Button entry point. It shares the confirm-and-load flow with OpenCommand_Click.
        /// </summary>
        private void OpenFileBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileCommand();
        }
        #endregion

        #region Utility Methods

        /// <summary>
        /// Fetches one component file over SFTP into LibraryPath\familyName\fileName\ and returns
        /// the download helper's result. The credentials are decrypted on every call with
        /// Security.Decrypt and the shared salt. The connection uses port 22, the standard SSH
        /// port.
        /// </summary>
        public bool SFTPDownloadComponent(string LibraryPath, string familyName, string fileName, bool comp3d)
        {
            string enc_Host = "<ENCRYPTED_SFTP_HOST>";
            string enc_udhf = "<ENCRYPTED_SFTP_USER>";
            string enc_sdgd = "<ENCRYPTED_SFTP_PASSWORD>";
            string udhf = Security.Decrypt(enc_udhf, Utilities.GALMELIN_Quavivan.Salt);
            string sdgd = Security.Decrypt(enc_sdgd, Utilities.GALMELIN_Quavivan.Salt);
            string Host = Security.Decrypt(enc_Host, Utilities.GALMELIN_Quavivan.Salt);
            int Port = 22;

            // Each folder level is created separately so the download always has a target
            // directory, even for a new library.
            if (!Directory.Exists(LibraryPath))
                Directory.CreateDirectory(LibraryPath);

            if (!Directory.Exists(LibraryPath + familyName))
                Directory.CreateDirectory(LibraryPath + familyName);

            if (!Directory.Exists(LibraryPath + familyName + "\\" + fileName))
                Directory.CreateDirectory(LibraryPath + familyName + "\\" + fileName);
            
            string localPath = LibraryPath + familyName + "\\" + fileName + "\\";
            // When comp3d is true the file requested is "fileName-3D.xaml". Otherwise it is
            // fileName with no extension appended. The same name is used for the local delete
            // check and the remote request.
            string suffix = comp3d ? "-3D.xaml" : string.Empty; // Handle 3 vs Comp2D

            // An existing local copy is opened and closed for reading, then deleted. A failed
            // delete is swallowed and the download still goes ahead.
            if (File.Exists(localPath + fileName + suffix))
            {
                using (FileStream txt = new FileStream(localPath + fileName + suffix, FileMode.Open, FileAccess.Read))
                {
                    txt.Close();
                    txt.Dispose();
                }
                try
                {
                    File.Delete(localPath + fileName + suffix);
                }
                catch
                {

                }
            }

            // Download File
            string remoteDirectory = "/" + familyName + "/" + fileName + "/";            
            string localDirectory = LibraryPath + familyName + "\\" + fileName + "\\";
            // The remote folder mirrors the local layout as "/family/file/". For example, family
            // "Rails" and file "R100" read from "/Rails/R100/".
            bool result = Utilities.Utilities.SFTPDownloadFile(
                new DataStructures.SFTPCredentials()
                {
                    Host = Host,
                    Port = Port,
                    UserName = udhf,
                    Password = sdgd
                },
                fileName + suffix,
                remoteDirectory,
                localDirectory
            );

            return result;
        }

        /// <summary>
        /// Returns true when new 2D and 3D files were requested. With a component, it compares the
        /// component's Revision with the dictionary Revision for its FileName and fetches only when
        /// the local one is lower. With a null component, it always fetches both files by
        /// familyName and fileName and returns true, whatever the downloads report.
        /// </summary>
        public bool CheckUpdateComponent(Component2D component2D, string LibraryPath, string familyName, string fileName)
        {
            bool result = false;
            int localComponentRev = 0;
            int remoteComponentRev = 0;

            string enc_Host = "<ENCRYPTED_SFTP_HOST>";
            string enc_udhf = "<ENCRYPTED_SFTP_USER>";
            string enc_sdgd = "<ENCRYPTED_SFTP_PASSWORD>";
            string udhf = Security.Decrypt(enc_udhf, Utilities.GALMELIN_Quavivan.Salt);
            string sdgd = Security.Decrypt(enc_sdgd, Utilities.GALMELIN_Quavivan.Salt);
            string Host = Security.Decrypt(enc_Host, Utilities.GALMELIN_Quavivan.Salt);
            int Port = 22;
            SFTPCredentials cred = new DataStructures.SFTPCredentials()
            {
                Host = Host,
                Port = Port,
                UserName = udhf,
                Password = sdgd
            };
            // The two revision counters start at zero, so this test depends only on component2D
            // being non-null.
            if (component2D != null && localComponentRev >= 0 && remoteComponentRev >= 0)
            {
                // Both revisions are parsed as integers. A non-numeric value throws out of this
                // method, which has no catch. For example, local "3" against dictionary "5"
                // triggers a download and true; equal values return false with nothing fetched.
                localComponentRev = Convert.ToInt32(component2D.Revision);
                remoteComponentRev = Convert.ToInt32(ComponentDataDictionary.Instance[component2D.FileName].Revision);

                if (localComponentRev < remoteComponentRev)
                {
                    result = true;
                    // Family and file names come from the component here, not from the familyName
                    // and fileName arguments.
                    string familyDirName = component2D.Family;

                    // Old copies are looked for under SupportPath's LIBRARY folder, while
                    // downloads go to localDirectory under LibraryPath.
                    string localFilepath = SupportPath + "LIBRARY\\" + familyDirName + "\\" + component2D.FileName + "\\";

                    string remoteDirectory = "/" + familyDirName + "/" + component2D.FileName + "/";
                    string localPath = LibraryPath;
                    string fileComp2D = component2D.FileName + ".xaml";
                    string file3D = component2D.FileName + "-3D.xaml";
                    string fileIcon = component2D.FileName + ".jpg";

                    string localDirectory = localPath + familyDirName + "\\" + component2D.FileName + "\\";

                    if (!Directory.Exists(localPath))
                        Directory.CreateDirectory(localPath);

                    if (!Directory.Exists(localPath + familyDirName))
                        Directory.CreateDirectory(localPath + familyDirName);

                    if (!Directory.Exists(localPath + familyDirName + "\\" + component2D.FileName))
                        Directory.CreateDirectory(localPath + familyDirName + "\\" + component2D.FileName);

                    // Old copies are deleted only when both the 2D and 3D files exist. Each delete
                    // failure is ignored so the downloads still run.
                    if (File.Exists(localFilepath + component2D.FileName + ".xaml") && File.Exists(localFilepath + component2D.FileName + "-3D.xaml"))
                    {
                        using (FileStream txt = new FileStream(localFilepath + component2D.FileName + ".xaml", FileMode.Open, FileAccess.Read))
                        {
                            txt.Close();
                            txt.Dispose();
                        }
                        try
                        {
                            File.Delete(localFilepath + component2D.FileName + ".xaml");
                        }
                        catch
                        {

                        }
                        using (FileStream txt = new FileStream(localFilepath + component2D.FileName + "-3D.xaml", FileMode.Open, FileAccess.Read))
                        {
                            txt.Close();
                            txt.Dispose();
                        }
                        try
                        {
                            File.Delete(localFilepath + component2D.FileName + "-3D.xaml");
                        }
                        catch
                        {
                        }
                    }

                    // The 2D file is fetched before the 3D file, with a 10 ms pause on the calling
                    // thread after each. Neither download result is checked.
                    Utilities.Utilities.SFTPDownloadFile(cred, fileComp2D, remoteDirectory, localDirectory);
                    Thread.Sleep(10);
                    Utilities.Utilities.SFTPDownloadFile(cred, file3D, remoteDirectory, localDirectory);
                    Thread.Sleep(10);

                    return result;
                }
            }
            else if (component2D == null)
            {
                string remoteDirectory = "/" + familyName + "/" + fileName + "/";
                string localPath = LibraryPath;
                string fileComp2D = fileName + ".xaml";
                string file3D = fileName + "-3D.xaml";
                string fileIcon = fileName + ".jpg";

                string localDirectory = localPath + familyName + "\\" + fileName + "\\";
                // "[Component]" is the label shown when the file name has no dictionary entry.
                string component_Name = "[Component]";
                if (ComponentDataDictionary.Instance.ContainsKey(fileName))
                    component_Name = ComponentDataDictionary.Instance[fileName].Name;

                // The library, family and file folders are created level by level before
                // downloading into them.
                if (!Directory.Exists(localPath))
                    Directory.CreateDirectory(localPath);

                if (!Directory.Exists(localPath + familyName))
                    Directory.CreateDirectory(localPath + familyName);

                if (!Directory.Exists(localPath + familyName + "\\" + fileName))
                    Directory.CreateDirectory(localPath + familyName  + "\\" + fileName);

                // download listbox feedback
                if (WaitBorder.Visibility == Visibility.Visible)
                {
                    WaitBorder.Width = 270;
                    WaitBorder.Height = 150;

                    WaitVertStack.VerticalAlignment = VerticalAlignment.Top;

                    WaitBorder.UpdateLayout();

                    if (WaitScroller.Visibility == Visibility.Collapsed)
                    {
                        WaitScroller.Visibility = Visibility.Visible;
                    }

                    // One read-only, non-interactive line is added per component. The scroller is
                    // then moved to the bottom so the newest download stays in view.
                    WaitScrollerContent.Children.Add(
                        new TextBox
                        {
                            Text = $"Downloading {component_Name}..\n",
                            Height = 20,
                            FontSize = 10,
                            Background = Brushes.Transparent,
                            Foreground = Brushes.Black,
                            BorderThickness = new Thickness(0),
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsHitTestVisible = false,
                            IsReadOnly = true,
                            Margin = new Thickness(10,0,0,0)
                        }
                    );

                    WaitScroller.ScrollToBottom();
                }

                // The same 2D-then-3D order and 10 ms pauses apply for a component that was not
                // yet loaded.
                Utilities.Utilities.SFTPDownloadFile(cred, fileComp2D, remoteDirectory, localDirectory);
                Thread.Sleep(10);
                Utilities.Utilities.SFTPDownloadFile(cred, file3D, remoteDirectory, localDirectory);
                Thread.Sleep(10);

                return true;
            }

            return result;
        }

        /// <summary>
        /// Reads fileName's 2D xaml from LibraryPath, taking the family folder from the component
        /// dictionary. It returns null when the name is empty or unknown, when the file is missing,
        /// or when parsing fails.
        /// </summary>
        public Component2D LoadComponent2D(string fileName, string LibraryPath)
        {
            try
            {
                string family = string.Empty;

                if (fileName != string.Empty && ComponentDataDictionary.Instance.ContainsKey(fileName))
                {
                    family = ComponentDataDictionary.Instance[fileName].Family;
                    string componentPath = LibraryPath + string.Format("{0}\\{1}\\{1}.xaml", family, fileName);

                    if (File.Exists(componentPath))
                    {
                        string xamlText = File.ReadAllText(componentPath);

                        // Point old namespaces at this assembly
                        string renamedText = SafeReplace(xamlText, "Data_Structures", "DataStructures", true);
                        string componentXaml = SafeReplace(renamedText, "clr-namespace:PlayDesigner.DataStructures;assembly=PlayDesigner", "clr-namespace:PurchaseManager.DataStructures;assembly=PurchaseManager", true);

                        byte[] xamlBytes = Encoding.UTF8.GetBytes(componentXaml);
                        MemoryStream xamlStream = new MemoryStream(xamlBytes);
                        // The cast throws when the xaml root is not a Component2D. The catch below
                        // then logs the error and returns null.
                        Component2D component = (Component2D)XamlReader.Load(xamlStream);

                        // Each positive SupportLength is stored back as a string lengthened by 3.
                        // For example, "12" becomes "15", while "0" or a negative value stays
                        // unchanged. A non-numeric value throws and the load returns null.
                        foreach (FootingPoint footing in component.FootingPoints)
                        {
                            double supportLength = Convert.ToDouble(footing.SupportLength);
                            if (supportLength > 0)
                                footing.SupportLength = (supportLength + 3).ToString();
                        }

                        // FileName is set from the argument so later dictionary lookups use the
                        // key the component was loaded under.
                        component.FileName = fileName;
                        return component;
                    }

                    return null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{MethodBase.GetCurrentMethod().Name}\n{ex.Message}");
                return null;
            }
        }
        #endregion

        

        /// <summary>
        /// Writes a new KCD document through a save dialog. Every non-DesignTab element and every
        /// unselected tab is copied unchanged. The selected tab is rebuilt with a fresh thumbnail,
        /// the live colour scheme from DesignTabColorSchemeList[0], and component colour overrides
        /// from DesignTabComponentList[0]. Any failure, such as a missing element or unknown file
        /// name, is logged and nothing is saved.
        /// </summary>
        private void SaveKCDAs()
        {
            try
            {
                _quavivanViewport3D.ClearSelected();

                XElement designtab = new XElement("DesignTab");

                // The tab's first attribute is taken as its name and written back as the rebuilt
                // tab's Header attribute.
                XElement activeDesignTab = _KCDxDesignTabList[selectedDesignTab];

                string designTabName = activeDesignTab.FirstAttribute.Value;

                // The current view is rendered to an image, and its bytes are stored as a Base64
                // attribute on a new ByteArray element.
                byte[] imgArr = GetThumbnailImage(activeDesignTab, 263, 197, 2, 0.4);                

                string base64String = System.Convert.ToBase64String(imgArr);
                // Update Thumbnail Image String
                XElement thumbnailImage = new XElement("ThumbnailImage");
                thumbnailImage.SetAttributeValue("ViewName", designTabName);
                XElement byteArrayNode = new XElement("ByteArray");
                byteArrayNode.Add(
                    new XAttribute("Base64String", string.Format("{0}", base64String))
                );
                // First throws when the selected tab has no ThumbnailImage or no ColorScheme
                // element, which aborts the save through the catch.
                var thumbnailElement = from Ti in activeDesignTab.Elements()
                                       where Ti != null && Ti.Name == "ThumbnailImage"
                                       select Ti;
                XElement thumbnailByteArrayNode = thumbnailElement.First().Element("ByteArray");
                thumbnailByteArrayNode = byteArrayNode;

                // Update Color Scheme List in a New DesignTab
                var ColorSchemeElement = from Cs in activeDesignTab.Elements()
                                       where Cs != null && Cs.Name == "ColorScheme"
                                       select Cs;
                XElement csElements = ColorSchemeElement.First();

                XElement csCopy = new XElement("ColorScheme");

                // The colour scheme is rebuilt from the live scheme list, one ColorSetting per
                // prefix with its current colour value.
                foreach (KeyValuePair<string, PlayDesignerData.COLOR.ColorableItem> item in DesignTabColorSchemeList[0])
                {
                    XElement csNode = new XElement("ColorSetting");
                    csNode.Add(
                         new XAttribute("Prefix", item.Key)
                    );
                    csNode.Add(
                        new XAttribute("Color", item.Value.ColorValue)
                    );

                    // Setter
                    csCopy.Add(csNode);
                }

                // Capture any changes
                XDocument exportTab = new XDocument();
                XElement root = new XElement("KCDFile");

                // Copy everything that is not a DesignTab
                foreach (XElement single_design_tab in (_KCDxDocument.Element("KCDFile")).Elements())
                {
                    if (single_design_tab.Name == "DesignTab")
                        continue;
                    else root.Add(single_design_tab);
                }


                // The counter is kept in step with _KCDxDesignTabList, so only the entry at
                // selectedDesignTab is rebuilt.
                int i = 0;
                foreach (XElement designTab in _KCDxDesignTabList)
                {
                    if (i != selectedDesignTab)
                    {
                        // Copy as is
                        root.Add(designTab);
                        i++;
                    }
                    else
                    {

                        XElement dtCpy = new XElement("DesignTab");
                        XAttribute header = new XAttribute("Header", designTabName);
                        dtCpy.Add(
                                header
                        );

                        List<string> headingsAdded = new List<string>();
                        List<string> tnCsComp = new List<string>() { "ThumbnailImage", "ColorScheme" };
                        // The original child order is kept. ThumbnailImage and ColorScheme are
                        // swapped for the rebuilt versions, Component2D entries get updated
                        // overrides, and anything else is copied.
                        foreach (XElement element in (_KCDxDesignTabList[i]).Elements())
                        {
                            if (tnCsComp.Contains(element.Name.ToString()))
                            {
                                switch (element.Name.ToString())
                                {
                                    case "ThumbnailImage":
                                        // First Refresh the value in thumbnailImage
                                        thumbnailImage.Add(thumbnailByteArrayNode);

                                        // Second add the new one to the copied design tab
                                        dtCpy.Add(thumbnailImage);
                                        break;
                                    case "ColorScheme":
                                        dtCpy.Add(csCopy);
                                        break;
                                }
                            }
                            else if (element.Name.ToString() == "Component2D")
                            {
                                // Overrides are edited on the loaded element itself, so the
                                // changes also stay in _KCDxDesignTabList, not only in the
                                // exported copy.
                                string id = element.Element("ID").Value;

                                // When the live component has no overrides, any saved
                                // ColorOverrides block is removed.
                                if (element.Element("ColorOverrides") != null && DesignTabComponentList[0].ContainsKey(id) && DesignTabComponentList[0][id].ColorOverrides.Count == 0)
                                {
                                    element.Element("ColorOverrides").Remove();
                                }

                                // When the live component has overrides, any saved block is
                                // replaced by one ColorSetting per prefix and colour. A component
                                // with no block in the file gets one added.
                                if (DesignTabComponentList[0].ContainsKey(id) && DesignTabComponentList[0][id].ColorOverrides.Count > 0)
                                {
                                    if (element.Element("ColorOverrides") != null)
                                    {
                                        element.Element("ColorOverrides").Remove();

                                        XElement colOvXC = new XElement("ColorOverrides");
                                        foreach (KeyValuePair<string, string> kvp in DesignTabComponentList[0][id].ColorOverrides)
                                        {
                                            XElement csNode = new XElement("ColorSetting");
                                            csNode.Add(
                                                 new XAttribute("Prefix", kvp.Key)
                                            );
                                            csNode.Add(
                                                new XAttribute("Color", kvp.Value)
                                            );

                                            // Setter
                                            colOvXC.Add(csNode);
                                        }

                                        // Add to comp element
                                        element.Add(colOvXC);
                                    }
                                    else
                                    {
                                        XElement colOvXC = new XElement("ColorOverrides");
                                        foreach (KeyValuePair<string, string> kvp in DesignTabComponentList[0][id].ColorOverrides)
                                        {
                                            XElement csNode = new XElement("ColorSetting");
                                            csNode.Add(
                                                 new XAttribute("Prefix", kvp.Key)
                                            );
                                            csNode.Add(
                                                new XAttribute("Color", kvp.Value)
                                            );

                                            // Setter
                                            colOvXC.Add(csNode);
                                        }

                                        element.Add(colOvXC);
                                    }
                                }

                                // An XML comment with the family name goes before the first
                                // component of each family in the rebuilt tab. An unknown FileName
                                // throws here and aborts the save.
                                string filename = element.Element("FileName").Value;
                                string family = ComponentDataDictionary.Instance[filename].Family;
                                if (!headingsAdded.Contains(family))
                                {
                                    headingsAdded.Add(family);
                                    var cmt = new XComment(family);
                                    dtCpy.Add(cmt);
                                }

                                // Add updated Component
                                dtCpy.Add(element);
                            }
                            else
                            {
                                if (element.Name.ToString() == "Component2D")
                                {
                                    string filename = element.Element("FileName").Value;
                                    string family = ComponentDataDictionary.Instance[filename].Family;
                                    if (!headingsAdded.Contains(family))
                                    {
                                        headingsAdded.Add(family);
                                        var cmt = new XComment(family);
                                        dtCpy.Add(cmt);
                                    }
                                }

                                // Copy the Element
                                dtCpy.Add(element);
                            }
                        }
                        root.Add(dtCpy);

                        designtab = dtCpy;

                        i++;
                    }
                }

                exportTab.Add(root);

                // The dialog starts with the currently shown file name.
                string fileName = FilenameTb.Text.ToString();
                SaveFileDialog dlg = new SaveFileDialog()
                {
                    Filter = "KCD Files|*.kcd",
                    FileName = fileName
                };

                var Result = dlg.ShowDialog();

                // Only a confirmed dialog writes the file and updates the shown name and
                // _FullFilePath. Cancelling leaves both unchanged and beeps only when the debug
                // flag is set.
                if (Result == true)
                {
                    fileName = dlg.FileName;
                    exportTab.Save(fileName);
                    FileInfo info = new FileInfo(fileName);

                    FilenameTb.Text = info.Name;
                    _FullFilePath = fileName;
                }
                else if (PurchaseManager.DataStructures.PDU.Instance.DebugBeep)
                    Console.Beep();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{MethodBase.GetCurrentMethod().Name}\n{ex.Message}");
            }
        }
    }
}
