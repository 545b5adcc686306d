/*
 * Startup and background-upkeep part of the main window. It loads the user and device identity,
 * refuses to start under some conditions, and opens the first window the user sees, based on a
 * one-shot startup request file when one exists. It keeps local support files current by comparing
 * their version with the database and fetching newer copies over SFTP. A repeating timer checks
 * connectivity and the published application version on the UI thread. The database loaders retry
 * until they get a non-null answer, so they block the calling thread while the database is
 * unreachable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

using PlayDesignerData;

using Renci.SshNet;
using Renci.SshNet.Common;

using PurchaseManager.DataStructures;
using PurchaseManager.UI;
using PurchaseManager.UI.Forms;
using PurchaseManager.Utilities;

using SQLTables;

namespace PurchaseManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fills DistributorCompanies and then DistributorContacts, in that order. Each loader is
        /// retried after a ThreadDelay pause until it returns non-null, so this method does not
        /// return while the database cannot be reached.
        /// </summary>
        public void LoadDistributorData()
        {
            // A null result is treated as a failed query rather than an empty table, which is why
            // it is retried instead of accepted.
            DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
            while (DistributorCompanies == null)
            {
                Utilities.Utilities.ThreadDelay();
                DistributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PDU.Instance.DistributorCompaniesTable, true);
            }

            DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
            while (DistributorContacts == null)
            {
                Utilities.Utilities.ThreadDelay();
                DistributorContacts = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
            }
        }

        /// <summary>
        /// Compares family names case-insensitively under the current culture, so "segoe ui"
        /// matches "Segoe UI". The font collection is disposed before the result is returned.
        /// </summary>
        private static bool IsFontInstalled(string name)
        {
            using (var fonts = new InstalledFontCollection())
            {
                return fonts.Families.Any(x => x.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Asks the user whether to install the version held in PMV, which CheckConnectionAction
        /// fills. PMV must therefore already be loaded, or building the message fails and only the
        /// logged error remains.
        /// </summary>
        private void UpdatePurchaseManager()
        {
            try
            {
                string message = string.Format("Download and install Purchase Manager Update {0}?", PMV.Application_Version);
                MessageBoxResult mbr = MessageBox.Show(message, "PurchaseManager Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbr == MessageBoxResult.Yes)
                {
                    // Clearing the reminder first stops later timer ticks from checking versions
                    // again and opening the update window a second time while this download runs.
                    _UpdateReminder = false;
                    DownloadUpdate();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("ManualUpdateBtn_Click Error:\n{0}", ex.Message));
            }
        }

        /// <summary>
        /// Timer callback. It runs on a thread-pool thread, so it only forwards to
        /// CheckConnectionOnce, which moves the work onto the window's dispatcher.
        /// </summary>
        private void Callback(Object state)
        {
            CheckConnectionOnce();
        }

        /// <summary>
        /// One connectivity tick, run on the UI thread. The first failed check starts a grace
        /// period and announces it. A second consecutive failure disables the main grid and closes
        /// the window. Any successful check ends the grace period. The grace period therefore lasts
        /// one timer interval.
        /// </summary>
        private void CheckConnectionAction()
        {
            // Makes sure the application's local data folder exists before anything else in the
            // tick runs.
            string logp = PDU.Instance.LocalApplicationDataPath + "\\PurchaseManager\\";

            if (!Directory.Exists(logp))
                Directory.CreateDirectory(logp);

            bool writeLog = false;

            // The interval is turned into text for the spoken warning only.
            double sec = Convert.ToDouble(_TimerSeconds);
            double mins = Convert.ToDouble(_TimerMinutes);

            string duration = string.Empty;
            // The interval is turned into text. For example, _TimerSeconds 30 gives "30 seconds",
            // and 120 seconds with _TimerMinutes 2 gives "2 minutes". If neither branch matches,
            // duration stays empty.
            if (sec < 60)
                duration = sec.ToString() + " seconds";
            else if (sec > 60 && mins == 1)
                duration = mins.ToString() + " minute";
            else if (sec > 60 && mins > 1)
                duration = mins.ToString() + " minutes";

            // Stored in the shared InternetConnected property, so other code sees the result of
            // the latest tick.
            InternetConnected = Utilities.Utilities.IsInternetAvailable;

            // The first missed check starts the grace period but leaves the UI enabled.
            if (!InternetConnected && !InternetOfflineGracePeriodActive)
            {
                if (writeLog)
                    Console.WriteLine("Internet Status: Disconnected. Grace period starting.");

                InternetOfflineGracePeriodActive = true;
                string say = string.Format("Internet connection dropped. If the connection is not restored in the next {0}, Purchase Manager will close.", duration);
                Speech.Say(say, 2);
            }
            else if (!InternetConnected && InternetOfflineGracePeriodActive)
            {
                // The grid is disabled before the speech and Close, so the user cannot act during
                // the shutdown.
                MainGrid.IsEnabled = false;
                if (writeLog)
                    Console.WriteLine("Internet Status: Disconnected");

                string say = string.Format("Internet connection unavailable. Purchase Manager will now close.", duration);
                Speech.Say(say, 2);
                Close();
            }
            else if (InternetConnected)
            {
                // Reconnecting within the grace period cancels it and re-enables the grid.
                InternetOfflineGracePeriodActive = false;
                MainGrid.IsEnabled = true;
                if (writeLog)
                    Console.WriteLine("Internet Status: Connected");
            }

            // The version check runs on every tick until UpdatePurchaseManager clears
            // _UpdateReminder.
            if (_UpdateReminder)
            {
                // Retries until the published version record is available, blocking the UI thread
                // while it waits.
                PMV = GALMELIN_Operations.GetPMVersions("PurchaseManagerApplication", "User");
                while (PMV == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    PMV = GALMELIN_Operations.GetPMVersions("PurchaseManagerApplication", "User");
                }

                string version = GetAssemblyVersion();

                int pmverVal = Convert.ToInt32(PMV.Application_Version.Replace(".", ""));
                int locverVal = Convert.ToInt32(version.Replace(".", ""));

                _UpdateNeeded = (pmverVal > locverVal);

                // _KillSwitch suppresses the update prompt once the application has been marked
                // for shutdown.
                if (_UpdateNeeded && !_KillSwitch)
                {
                    AutoUpdatePurchaseManagerWindow();
                }
            }
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the timer thread until the tick finishes on the UI thread,
        /// which is required because the tick touches MainGrid and calls Close.
        /// </summary>
        private void CheckConnectionOnce()
        {
            var CallbackMethodInvoker = new System.Action(CheckConnectionAction);
            Dispatcher.Invoke(CallbackMethodInvoker, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Starts the connectivity timer. A zero due time means the first check runs at once, and
        /// then it repeats every given number of minutes. The new timer replaces the reference held
        /// in the timer field.
        /// </summary>
        private void CheckConnectionMinutes(double minutes)
        {
            // Repeats the check every given number of minutes, with the first check at once.
            timer = new System.Threading.Timer(Callback, null, TimeSpan.FromSeconds(0), TimeSpan.FromMinutes(minutes));
        }

        /// <summary>
        /// Same as CheckConnectionMinutes, but the period is given in seconds.
        /// </summary>
        private void CheckConnectionSeconds(double seconds)
        {
            timer = new System.Threading.Timer(Callback, null, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Reads the Win32 file version of the running assembly rather than its assembly version.
        /// </summary>
        public string GetAssemblyVersion()
        {
            try
            {
                Assembly add = Assembly.GetExecutingAssembly();
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(add.Location);
                return fvi.FileVersion;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetAssemblyVersion Error:\n{0}", ex.Message));
                // An empty string signals failure to callers. SavePMConfig writes it into the
                // Version element as it is.
                return string.Empty;
            }
        }

        /// <summary>
        /// Loads the per-user settings file from the program's folder under local application data,
        /// creating the folder when needed. After reading, the file is always written again through
        /// SavePMConfig, so a missing, corrupt or outdated file ends the call with the current
        /// layout.
        /// </summary>
        private void LoadPMConfig()
        {
            string localAppData_Path = string.Format("{0}\\{1}\\", PDU.Instance.LocalApplicationDataPath, ProgramName);
            if (!Directory.Exists(localAppData_Path))
                Directory.CreateDirectory(localAppData_Path);

            // The file name is fixed, and SavePMConfig builds the same path, so both methods act
            // on one file.
            string config = localAppData_Path + "PMConfig.xml";

            var fi = new FileInfo(config);
            // A missing or near-empty file (10 bytes or less) is replaced with defaults first, so
            // the Load below has a document to parse.
            if (!File.Exists(config) || fi.Length <= 10)
            {
                SavePMConfig();
            }

            try
            {
                // A missing SearchDirectory makes First throw, which lands in the catch. The catch
                // rewrites the file, and SearchPath keeps its prior value.
                XDocument xml = XDocument.Load(config);

                // SearchDirectory
                SearchPath = xml.Root.Element("Settings").Descendants("Paths").Descendants("SearchDirectory").First().Value;

                // HWAcceleration
                if (xml.Root.Element("Settings").Element("Graphics") != null)
                    if (xml.Root.Element("Settings").Descendants("Graphics").Descendants("HWAcceleration") != null)
                        HWAcceleration = xml.Root.Element("Settings").Descendants("Graphics").Descendants("HWAcceleration").First().Value.ToUpper() == "TRUE" ? true : false;
                // The menu text names the action that would toggle the current setting.
                if (HWAcceleration)
                    ToggleHWCommand.Header = "Disable Hardware Acceleration";
                else
                    ToggleHWCommand.Header = "Enable Hardware Acceleration";

                // Data Analysis Folder Path
                if (xml.Root.Element("Settings").Element("Paths") != null)
                    if (xml.Root.Element("Settings").Element("Paths").Element("DataAnalysisFolder") != null)
                        PDU.Instance.DataFolderPath = xml.Root.Element("Settings").Element("Paths").Element("DataAnalysisFolder").Value;

                // Rewrite the XML again to update any entries
                SavePMConfig();
            }
            catch
            {
                // Any parse or lookup failure falls back to rewriting the file from the values
                // currently in memory.
                SavePMConfig();
            }
        }

        /// <summary>
        /// Rebuilds the whole settings document from in-memory state and the current database
        /// server time, then replaces the file. The DataAnalysisFolder written is whichever of the
        /// fixed test folder or the desktop exists, not the value LoadPMConfig read.
        /// </summary>
        public void SavePMConfig()
        {
            // The server clock supplies the Date element, so this call depends on the database
            // being reachable.
            DateTime sdt = GALMELIN_Operations.GetSQLServerTime();

            string exe = PDU.Instance.BinariesPath + "QuavivanDesigner.exe";
            string localAppData_Path = string.Format("{0}\\{1}\\", PDU.Instance.LocalApplicationDataPath, ProgramName);
            if (!Directory.Exists(localAppData_Path))
                Directory.CreateDirectory(localAppData_Path);

            string config = localAppData_Path + "PMConfig.xml";

            // Build the PMConfig
            XDocument xml = new XDocument(new XElement("PMConfig"));

            // Settings
            var settings = new XElement("Settings",
                                            new XElement("Version", GetAssemblyVersion()),
                                            new XElement("UserInformation",
                                                new XElement("UserName", UserInformation.User_Name),
                                                new XElement("UserClass", UserInformation.UserClass),
                                                new XElement("UserType", UserInformation.UserType),
                                                new XElement("Date", sdt.ToString())),
                                            new XElement("Graphics",
                                                new XElement("HWAcceleration", HWAcceleration.ToString())),
                                            new XElement("Paths",
                                                new XElement("PMPath", localAppData_Path),
                                                new XElement("PDUser", File.Exists(exe).ToString()),
                                                new XElement("DataAnalysisFolder", Directory.Exists("D:\\TEST\\") ? "D:\\TEST\\" : Environment.GetFolderPath(Environment.SpecialFolder.Desktop)),
                                                new XElement("SearchDirectory", SearchPath)));

            // The Settings element is the only child of the PMConfig root. LoadPMConfig navigates
            // Settings/Paths and Settings/Graphics under it.
            xml.Root.Add(settings);

            // An existing file is deleted and then written. Any failure is swallowed, and a file
            // lost this way is rebuilt by the next LoadPMConfig because it is then missing.
            if (!File.Exists(config))
            {
                xml.Save(config);
            }
            else
            {
                try
                {
                    File.Delete(config);
                    xml.Save(config);
                }
                catch
                {
                    // Unable to save?
                }
            }
        }

        /// <summary>
        /// Picks the first window to show. If a one-shot startup file exists, its marker chooses
        /// between adding design tabs from KCD files, a proposal request form and a poster request
        /// form. Otherwise a plain Purchase Manager window opens for allowed users. Every path ends
        /// by setting _CanClose.
        /// </summary>
        private void OpenKCDFilesWithPurchaseManager(WaitWindow ww)
        {
            // Always true here, so the question is always asked, and the add-design-tabs path runs
            // only on a Yes answer.
            bool addDT_QuestionAnswered = true;

            string programData = PDU.Instance.LocalApplicationDataPath;

            // The startup file sits in a folder named after the program and shares its name, for
            // example <LocalAppData>\<ProgramName>\<ProgramName>.startup.
            string startupFile = string.Format("{0}\\{0}.startup", _ProgramName);
            string strFile = string.Format("{0}\\{1}", programData, startupFile);
            if (File.Exists(strFile))
            {
                // The request is read and then deleted, so it is handled on one start only. If the
                // delete fails, the same request is handled again on the next start.
                string kcdFile = File.ReadAllText(strFile);
                try
                {
                    File.Delete(strFile);
                }
                catch
                {
                    // Unable to delete the startup file?
                }

                List<FileInfo> KCDFileList = new List<FileInfo>();

                // The "**[" prefix marks a typed request. Any other content is treated as a plain
                // start.
                if (kcdFile != string.Empty && kcdFile.ToUpper().Contains("**["))
                {
                    // The markers are found on an upper-cased copy, but the Replace calls below
                    // match the exact upper-case text only, so a lower-case marker stays inside
                    // the file path.
                    if (kcdFile.ToUpper().Contains("**[ADD_DESIGNTABS]") && kcdFile.ToUpper().Contains(".KCD"))
                    {
                        // Example: "**[ADD_DESIGNTABS]|C:\a.kcd|C:\b.kcd" becomes
                        // "C:\a.kcd|C:\b.kcd", which the next line splits into two paths.
                        if (kcdFile.Contains("|")) kcdFile = kcdFile.Replace("**[ADD_DESIGNTABS]|", string.Empty);
                        else kcdFile = kcdFile.Replace("**[ADD_DESIGNTABS]", string.Empty);

                        // Only the single-path case is trimmed. Split paths keep any surrounding
                        // spaces.
                        List<string> files = (!kcdFile.Contains("|")) ? new List<string>() { kcdFile.Trim() } : kcdFile.Split('|').ToList();
                        string message = string.Empty;
                        // Builds the list shown in the question, one file name per line and
                        // without the folder.
                        foreach (var f in files)
                        {
                            message += string.Format("{0}", new FileInfo(f).Name);
                            if (f != files.Last())
                                message += string.Format("\n");
                        }

                        MessageBoxResult addDTMBR = MessageBoxResult.No;
                        if (addDT_QuestionAnswered)
                            addDTMBR = MessageBox.Show(string.Format("Open PurchaseManager and add the DesignTabs from the\nfollowing KCD file(s)?\n\n{0}", message), "Add DesignTabs from KCD", MessageBoxButton.YesNoCancel);

                        // Because && binds tighter than ||, and the flag is true, this reduces to
                        // the user answering Yes. No and Cancel both skip opening, and fall
                        // through to _CanClose.
                        if (addDT_QuestionAnswered && addDTMBR == MessageBoxResult.Yes || !addDT_QuestionAnswered)
                        {
                            // Users whose PM flag is "0" are shut down unless their class is
                            // exactly "Quavivan". This test is case-sensitive, unlike the
                            // upper-case checks below.
                            if (UserInformation.PM == "0" && UserInformation.UserClass != "Quavivan")
                            {
                                _KillSwitch = true;
                                KillApp("Permission Issue - Main Window Hard Kill");
                            }
                            else
                            {
                                // Loads pricing, quote items, parts and support XML before the
                                // window that uses them is built. The PlayDesigner user list is
                                // not reloaded.
                                GetData(refreshPDUser: false,
                                    getData: true,
                                    PM: true);

                                PurchaseManagerOpen = true;
                                
                                // The window opens only when the connection check passes at this
                                // moment. Otherwise nothing opens, though PurchaseManagerOpen has
                                // already been set.
                                if (Utilities.Utilities.IsInternetAvailable)
                                {
                                    PurchaseManagerWindow PMW = new PurchaseManagerWindow(this, ww, true, files);
                                    PMW.ShowDialog();
                                }
                            }
                        }
                    }
                    else if (kcdFile.ToUpper().Contains("**[PROPOSAL_REQUEST]"))
                    {
                        // Each valid path becomes one entry in KCDFileList. Without a ".KCD" in
                        // the text the list stays empty and the form still opens.
                        FileInfo kcdFileInfo = null;
                        if (kcdFile.ToUpper().Contains(".KCD"))
                        {
                            // Example: "**[PROPOSAL_REQUEST]C:\x.kcd" leaves "C:\x.kcd" as the
                            // single file.
                            string val = kcdFile.Replace("**[PROPOSAL_REQUEST]", string.Empty);
                            if (!val.Contains("|"))
                            {
                                kcdFileInfo = new FileInfo(val);
                                KCDFileList.Add(kcdFileInfo);
                            }
                            else
                            {
                                // Empty or blank pieces, such as those from a trailing "|", are
                                // skipped.
                                List<string> values = val.Split('|').ToList();
                                foreach (var v in values)
                                {
                                    if (v.Trim() != string.Empty)
                                    {
                                        kcdFileInfo = new FileInfo(v);
                                        KCDFileList.Add(kcdFileInfo);
                                    }
                                }
                            }
                        }

                        // The wait border is shown before the slow load. The form work is queued
                        // at ContextIdle, which is below rendering priority, so pending render
                        // work can run before it.
                        WaitBorder.Visibility = Visibility.Visible;
                        Thread.Sleep(15);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            GetData(refreshPDUser: false);

                            // "Proposal" selects the form's mode. The poster branch below builds
                            // the same form with "Graphics".
                            DesignServicesForm2 DSF = new DesignServicesForm2(this, ww, "Proposal", KCDFileList, false);
                            WaitBorder.Visibility = Visibility.Collapsed;
                            DSF.ShowDialog();
                        }), DispatcherPriority.ContextIdle);
                    }
                    else if (kcdFile.ToUpper().Contains("**[POSTER_REQUEST]"))
                    {
                        FileInfo kcdFileInfo = null;
                        if (kcdFile.ToUpper().Contains(".KCD"))
                        {
                            string val = kcdFile.Replace("**[POSTER_REQUEST]", string.Empty);
                            if (!val.Contains("|"))
                            {
                                kcdFileInfo = new FileInfo(val);
                                KCDFileList.Add(kcdFileInfo);
                            }
                            else
                            {
                                List<string> values = val.Split('|').ToList();
                                foreach (var v in values)
                                {
                                    if (v.Trim() != string.Empty)
                                    {
                                        kcdFileInfo = new FileInfo(v);
                                        KCDFileList.Add(kcdFileInfo);
                                    }
                                }
                            }
                        }

                        WaitBorder.Visibility = Visibility.Visible;
                        Thread.Sleep(15);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            GetData(refreshPDUser: false);

                            DesignServicesForm2 DSF = new DesignServicesForm2(this, ww, "Graphics", KCDFileList, false);
                            WaitBorder.Visibility = Visibility.Collapsed;
                            DSF.ShowDialog();
                        }), DispatcherPriority.ContextIdle);
                    }
                }
                else
                {
                    // Users whose class is Quavivan in any case get no Purchase Manager window on
                    // a plain start.
                    if (UserInformation.UserClass.ToUpper() != "QUAVIVAN")
                    {
                        // Inside this branch the class never equals "Quavivan" exactly, so only
                        // the PM flag decides between shutting down and opening.
                        if (UserInformation.PM == "0" && UserInformation.UserClass != "Quavivan")
                        {
                            _KillSwitch = true;
                            KillApp("Permission Issue - Main Window Hard Kill");
                        }
                        else
                        {
                            GetData(refreshPDUser: false,
                                getData: true,
                                PM: true);

                            PurchaseManagerOpen = true;
                            if (Utilities.Utilities.IsInternetAvailable)
                            {
                                PurchaseManagerWindow PMW = new PurchaseManagerWindow(this, ww, true);
                                PMW.ShowDialog();
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a startup file the behaviour matches the plain-start branch above.
                if (UserInformation.UserClass.ToUpper() != "QUAVIVAN")
                {
                    if (UserInformation.PM == "0" && UserInformation.UserClass != "Quavivan")
                    {
                        _KillSwitch = true;
                        KillApp("Permission Issue - Main Window Hard Kill");
                    }
                    else
                    {
                        GetData(refreshPDUser: false,
                            getData: true,
                            PM: true);

                        PurchaseManagerOpen = true;
                        if (Utilities.Utilities.IsInternetAvailable)
                        {
                            PurchaseManagerWindow PMW = new PurchaseManagerWindow(this, ww, true);
                            PMW.ShowDialog();
                        }
                    }
                }
            }

            // Set on every path, including the shutdown paths and the cases where no window
            // opened.
            _CanClose = true; // all done
        }

        /// <summary>
        /// For users of type REP, refreshes ColorData.xml when its version differs from the
        /// database, then fetches any listed image that is missing or empty, and the logo. For
        /// every user it checks that the Segoe MDL2 Assets font file exists, and if not, opens the
        /// font file in the shell so it can be installed.
        /// </summary>
        private void GetRequiredPlayDesignerImages()
        {
            // SupportPath and _SupportPath are both used in this method and are combined with the
            // same file names.
            string imgPath = SupportPath + "IMAGES\\";

            string userFontDir;

            if (UserInformation.UserType.ToUpper() == "REP")
            {
                if (!Directory.Exists(imgPath))
                    Directory.CreateDirectory(imgPath);

                // The list is rebuilt from the XML on each call. If ColorData.xml is missing, the
                // list stays empty and no images are fetched.
                RequiredImageFiles.Clear();

                if (File.Exists(_SupportPath + "ColorData.xml"))
                {
                    RequiredImageFiles = ReadImageFilesFromColorDataXML(_SupportPath + "ColorData.xml");
                }
                foreach (var imgFile in RequiredImageFiles)
                {
                    // Zero-length files count as missing, so an interrupted earlier download is
                    // retried.
                    if (!File.Exists(imgPath + imgFile) || (new System.IO.FileInfo(imgPath + imgFile).Length == 0))
                    {
                        GetRequiredImage(imgFile);
                    }
                }

                userFontDir = PDU.Instance.LocalApplicationDataPath;

                string LAD_Path = string.Format("{0}\\{1}", userFontDir, "PurchaseManager\\");
                if (!Directory.Exists(LAD_Path))
                    Directory.CreateDirectory(LAD_Path);

                imgPath = string.Format("{0}\\{1}", userFontDir, "PurchaseManager\\Images\\");
                if (!Directory.Exists(imgPath))
                    Directory.CreateDirectory(imgPath);

                // The logo is checked in the Images folder under local application data, the same
                // folder GetRequiredImage downloads into.
                string playLogoImg = imgPath + @"QuavivanBWLogo320x76.png";
                if (!File.Exists(playLogoImg))
                    GetRequiredImage(@"QuavivanBWLogo320x76.png");
            }

            // Only the font file in the system Fonts folder is checked, not the installed font
            // families.
            userFontDir = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + "\\";
            if (!File.Exists(userFontDir + "segmdl2.ttf"))
            {
                MessageBox.Show(string.Format("Your operating system is missing the font Segoe MDL2 Assets. PlayDesigner needs this font to function properly. After clicking okay, Windows will open the FontViewer so that you can install this required font. Please click the Install button in the Font Viewer to install the font."),
                    "Missing Font Detected",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                // With shell execute, Windows opens the .ttf file in the program registered for
                // fonts, where the user can install it.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = imgPath + @"segmdl2.ttf",
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Collects the FileName attribute of every File child under every ImageFiles element. File
        /// elements without the attribute are skipped.
        /// </summary>
        private static List<string> ReadImageFileNames(string filename)
        {
            List<string> images = new List<string>();
            try
            {
                XDocument xmlDoc = XDocument.Load(filename);
                IEnumerable<XElement> imageFilesElements = xmlDoc.Descendants("ImageFiles");
                foreach (XElement imageFilesElement in imageFilesElements)
                {
                    IEnumerable<XElement> fileElements = imageFilesElement.Elements("File");
                    foreach (XElement fileElement in fileElements)
                    {
                        XAttribute fileNameAttribute = fileElement.Attribute("FileName");
                        if (fileNameAttribute != null)
                        {
                            images.Add(fileNameAttribute.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On a load or parse error, the names gathered before the error are returned,
                // which may be none.
                Console.WriteLine("An error occurred: " + ex.Message);
            }
            return images;
        }

        /// <summary>
        /// Brings the local ColorData file up to the version the database lists, then returns the
        /// image names it declares. The download result is not checked, so if it fails the list
        /// comes from whatever file is left, or is empty.
        /// </summary>
        private List<string> ReadImageFilesFromColorDataXML(string filepath)
        {
            // Also refreshes the two pricing multipliers on PDU.Instance as a side effect.
            VersionType versionData = GetPlayDesignerVersionFromDatabase();

            string hostEnc = @"MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
            string userEnc = @"3I+9D2QBH5KZgRCCH/IICw==";
            string passwordEnc = @"eEdAUi/PgIOhF6GXC39unEe4/ffEm7LLL573CJ2mWfj=";

            string userDec = Security.Decrypt(userEnc, GALMELIN_Quavivan.Salt);
            string passwordDec = Security.Decrypt(passwordEnc, GALMELIN_Quavivan.Salt);
            string hostDec = Security.Decrypt(hostEnc, GALMELIN_Quavivan.Salt);
            int port = 22;

            SFTPCredentials credentials = new SFTPCredentials
            {
                Host = hostDec,
                Port = port,
                UserName = userDec,
                Password = passwordDec
            };

            // A missing or unreadable local file has an empty version, so it is fetched whenever
            // the database lists a non-empty version.
            string currentXMLVersion = GetXMLVersion(filepath);
            string databaseXMLVersion = versionData.ColorDataVersion;
            if (currentXMLVersion != databaseXMLVersion)
            {
                // Asethetic use, lets the user see something is required to do
                Utilities.Utilities.TripleBeep(1000, 1400, 1200);

                // The old file is removed first, so a failed download leaves no stale copy to be
                // read.
                try { File.Delete(filepath); } catch { /* Unable to delete?  Thats not going to work.  The file will be replaced anyway. */ }

                bool result = false;

                // This call fetches from the server's root folder into _SupportPath, unlike
                // DownloadXMLFilesAsNeeded, which takes the remote folder as a parameter.
                result = GTPWEBSRV1.SFTPDownloadFile(credentials, "ColorData.xml", "/", _SupportPath);
            }

            // Read the file path in
            return ReadImageFileNames(filepath);
        }

        /// <summary>
        /// Downloads each support XML file whose version differs from the version the database
        /// gives, into the support path chosen for this user's role.
        /// </summary>
        private void DownloadXMLFilesAsNeeded(string sftpFolder, PlayDesignerUserExt user)
        {
            // One database read supplies the expected version of all four files.
            VersionType versionData = GetPlayDesignerVersionFromDatabase();

            string hostEnc = @"MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
            string userEnc = @"3I+9D2QBH5KZgRCCH/IICw==";
            string passwordEnc = @"eEdAUi/PgIOhF6GXC39unEe4/ffEm7LLL573CJ2mWfj=";

            SFTPCredentials credentials = new SFTPCredentials
            {
                Host = Security.Decrypt(hostEnc, GALMELIN_Quavivan.Salt),
                Port = 22,
                UserName = Security.Decrypt(userEnc, GALMELIN_Quavivan.Salt),
                Password = Security.Decrypt(passwordEnc, GALMELIN_Quavivan.Salt)
            };

            // The keys must match the keys in XML_Filenames, because the lookup below throws for
            // an unknown key.
            Dictionary<string, string> databaseVersions = new Dictionary<string, string>
            {
                { "ComponentData", versionData.ComponentDataVersion },
                { "ColorData", versionData.ColorDataVersion },
                { "AXData", versionData.AXDataVersion },
                { "RotoData", versionData.RotoDataVersion }
            };

            foreach (KeyValuePair<string, string> dv in databaseVersions)
            {
                // Files are compared one by one, so only the files whose version changed are
                // fetched again.
                string filepath = SupportPath + XML_Filenames[dv.Key];

                // A missing local file has no version, so it is always downloaded.
                if (GetXMLVersion(filepath) != dv.Value)
                {
                    try { File.Delete(filepath); } catch { /* The file will be replaced anyway. */ }

                    // The download result is ignored. A failed fetch leaves the file missing, so
                    // the next call tries again.
                    GTPWEBSRV1.SFTPDownloadFile(credentials, XML_Filenames[dv.Key], sftpFolder, SupportPath);
                }
            }
        }

        /// <summary>
        /// The version of a support XML file, or an empty string when the file is missing or has
        /// no version.
        /// </summary>
        private string GetXMLVersion(string filepath)
        {
            if (!File.Exists(filepath))
                return string.Empty;

            try
            {
                XDocument doc = XDocument.Load(filepath);
                // Takes the first attribute of the Library element under the root, whatever its
                // name. For example, <Data><Library Version="12"/></Data> gives "12".
                return doc.Root.Element("Library").FirstAttribute.Value;
            }
            catch
            {
                // A missing Library element or an attribute-less one throws inside the try and
                // also ends here.
                return string.Empty;
            }
        }

        /// <summary>
        /// Loads the data the launched windows work from. refreshPDUser reloads the PlayDesigner
        /// users, getData the pricing, quote items and parts, and PM the support XML files.
        /// </summary>
        public void GetData(bool refreshPDUser = true, bool getData = false, bool PM = false)
        {
            // Each loader below retries with ThreadDelay until it gets non-null, so GetData blocks
            // until every requested part has loaded.
            if (refreshPDUser)
            {
                PlayDesignerUsers = GALMELIN_Quavivan.SelectPlayDesignerUsers();
                while (PlayDesignerUsers == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    PlayDesignerUsers = GALMELIN_Quavivan.SelectPlayDesignerUsers();
                }
            }

            // Quote items are loaded before parts. The bool passed to GetQuoteItemsData is what
            // makes pricing load with them.
            if (getData)
            {
                // Pricing is loaded together with the quote items.
                GetQuoteItemsData(true);

                PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                while (PartsDictionary == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                }
            }

            // The component, roto and replacement-log files are read unconditionally, while AXData
            // is skipped when its file is absent.
            if (PM)
            {
                ComponentDataDictionary.Instance.ReadComponentDataXML(_ComponentDataPath);
                if (File.Exists(_AXDataPath))
                    ReadAXDataXML(_AXDataPath);
                ReadRotoDataXML(_RotoDataPath);
                GetReplacementLogFromXML(_ReplacementLogPath);
            }

            // Set after every requested load, even when all three flags are false.
            DataPolled = true;
        }

        /// <summary>
        /// For REP users only, fetches one named file into the Images folder under local
        /// application data when it is missing or empty. The download is queued on the dispatcher
        /// at Background priority, so this method can return before the file arrives.
        /// </summary>
        public void GetRequiredImage(string file)
        {
            if (UserInformation.UserType.ToUpper() == "REP")
            {
                string userFontDir = PDU.Instance.LocalApplicationDataPath;

                string LAD_Path = string.Format("{0}\\{1}", userFontDir, "PurchaseManager\\");
                if (!Directory.Exists(LAD_Path))
                    Directory.CreateDirectory(LAD_Path);

                string imagePath = string.Format("{0}\\{1}", userFontDir, "PurchaseManager\\Images\\");
                if (!Directory.Exists(imagePath))
                    Directory.CreateDirectory(imagePath);

                // A zero-length file is deleted and fetched again, just like a missing one.
                if (!File.Exists(imagePath + file) || new System.IO.FileInfo(imagePath + file).Length == 0)
                {
                    if (File.Exists(imagePath + file))
                    {
                        try { File.Delete(imagePath + file); }
                        catch { /* Unable to delete?  Thats not going to work.  The file will be replaced anyway. */ }
                    }

                    Dispatcher.Invoke(new Action(() =>
                    {
                        PlayDesignerConfig PDC = new PlayDesignerConfig();

                        string hostEnc = @"MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
                        string userEnc = @"HQkMSguof1GqyxV5sAbzQw==";
                        string passwordEnc = @"HOxo+/GFq086UXou/u7F0bcmHV+TuthT6WY1lL2f1TK=";

                        // This download decrypts with the salt of a new PlayDesignerConfig, not
                        // the salt the other downloads here use, and reads from the remote
                        // "/PurchaseManager/" folder.
                        string userDec = Security.Decrypt(userEnc, PDC.Salt);
                        string passwordDec = Security.Decrypt(passwordEnc, PDC.Salt);
                        string hostDec = Security.Decrypt(hostEnc, PDC.Salt);

                        SFTPCredentials credentials = new SFTPCredentials
                        {
                            Host = hostDec,
                            Port = 22,
                            UserName = userDec,
                            Password = passwordDec
                        };

                        // The rising-to-falling beep marks a successful download. A failure is
                        // silent.
                        bool result = GTPWEBSRV1.SFTPDownloadFile(credentials, file, "/PurchaseManager/", imagePath);
                        if (result)
                            Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                    }), DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// Runs the startup checks in order. It fetches the status, runs the device check on the
        /// current UserInformation, reloads UserInformation from the database and hands it to PDU.
        /// It then blocks running alongside a process named PlayDesigner. It only sets KillMessage
        /// and _KillSwitch, and acting on them is up to the caller.
        /// </summary>
        private void InitializeSecurityCheck(bool bw)
        {
            /************************************************************
             *
             *  BEGIN SECURITY CHECK
             *
             * **********************************************************/

            GALMELIN_Quavivan.GetPlayDesignerStatus();

            // Run the hashcode device check
            PDU.InitializeDevUser(UserInformation, PDU.Instance.Salt);

            // Make sure the user can run PlayDesigner
            UserInformation = InitializeUserInformation();

            PDU.InitializeUserInformation(UserInformation);

            InternetConnected = Utilities.Utilities.IsInternetAvailable;

            // When PDU.PCU is true, the check for a running PlayDesigner process is skipped.
            if (!PDU.PCU)
            {
                // User cannot run PDU and PM simultaneously
                // Check if PlayDesigner is open

                Process[] openPDUser = Process.GetProcessesByName("PlayDesigner");
                // Any process with that exact name counts, including ones started by other users
                // in the same session list.
                if (openPDUser.Length != 0)
                {
                    KillMessage = "Unable to run Purchase Manager because PlayDesigner is running. Please close PlayDesigner and run Purchase Manager again. This program will now close.";
                    _KillSwitch = true;
                }
            }


            /************************************************************
            *
            *  END SECURITY CHECK
            *
            * **********************************************************/
        }

        /// <summary>
        /// Gathers this machine's hardware identifiers from drive "C" and asks the database for the
        /// matching user, retrying until it answers. The local variable named PDU hides the PDU
        /// member inside this method.
        /// </summary>
        public PlayDesignerUserExt InitializeUserInformation()
        {
            // Get Hardware Info
            HardwareCredentials credentials = Hardware.GetPlayDesignerCredentials("C");

            // This object only carries the hardware fields to the lookup. The database result
            // replaces it below.
            PlayDesignerUserExt PDU = new PlayDesignerUserExt()
            {
                HardwareID = credentials.HardwareID,
                CPU_ID = credentials.CPUID,

                HDD_Name = credentials.HDD_Name,
                HDD_Serial = credentials.HDD_Serial,

                BIOS_SM = credentials.BIOS_SM,
                BIOS_Serial = credentials.HDD_Serial,
                BIOS_Caption = credentials.BIOS_Caption,
                BIOS_Maker = credentials.BIOS_Maker
            };

            // Null is retried, so an unknown device keeps this loop waiting until the lookup
            // returns an object.
            PlayDesignerUser pdu = GALMELIN_Quavivan.GetPlayDesignerUserData(PDU, _UID);
            while (pdu == null)
            {
                Utilities.Utilities.ThreadDelay();
                pdu = GALMELIN_Quavivan.GetPlayDesignerUserData(PDU, _UID);
            }

            // Convert it to the local type
            PDU = pdu as PlayDesignerUserExt;

            // The as-cast yields null when the database returns a base PlayDesignerUser that is
            // not a PlayDesignerUserExt, so callers can receive null.
            return PDU;
        }

        /// <summary>
        /// Reads the application version record, retrying until it exists. It also copies the two
        /// pricing multipliers onto PDU.Instance, so every caller refreshes them.
        /// </summary>
        private VersionType GetPlayDesignerVersionFromDatabase()
        {
            // The record key is stored encrypted and decrypted with the GALMELIN_Operations salt
            // before the lookup.
            string versionDataIndex = Security.Decrypt("PLKHQ+0hOgvaV3nuNRlooqfm90wn5/xC9+Huma6z+Zg=", GALMELIN_Operations.Salt);
            VersionType versionData = GALMELIN_Quavivan.GetPlayDesignerApplicationData(versionDataIndex);
            while (versionData == null)
            {
                Utilities.Utilities.ThreadDelay();
                versionData = GALMELIN_Quavivan.GetPlayDesignerApplicationData(versionDataIndex);
            }

            PDU.Instance.SiteFurnishings_Multiplier = versionData.SiteFurnishings_Multiplier;
            PDU.Instance.Freestanding_Multiplier = versionData.Freestanding_Multiplier;

            return versionData;
        }
    }
}
