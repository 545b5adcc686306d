/*
 * Lets the user pick a folder, scans it for .kcd files, tests each file's design tabs against the
 * criteria in the shared SearchInformation singleton, and lists the names of the files that pass.
 * Choosing a listed name maps it back to a full path through _MatchingFullnames and reads the
 * file, decrypting it when it does not start with an XML declaration. Each DesignTab element
 * becomes a DesignTabInformation with components, lock state, overrides and a computed retail
 * price. The detail panel shows one tab at a time: _currentDT indexes both _DesignTabData and the
 * thumbnail bytes in _byteArrayList, and the navigation handlers move it and then call
 * UpdateDesignTabInfo. Opening or merging replaces _SelectedFile with the full path, sets OpenFile
 * or MergeFile and closes the window, so the caller reads Filename once the window has closed.
 */
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using StringHelper;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for LocalSearchWindow.xaml
    /// </summary>
    public partial class LocalSearchWindow : Window
    {
        /// <summary>
        /// Supplies the saved search folder, config saving, the pricing table, the lock duration
        /// and the component replacement log. It is set once in the constructor and then read by
        /// the load and pricing code.
        /// </summary>
        private MainWindow _Mainwindow;
        /// <summary>
        /// The constructor hides this window's wait overlay. Its price table supplies the colour
        /// surcharges in Open's per-tab pricing.
        /// </summary>
        private PurchaseManagerWindow _PurchaseManagerWindow;
        /// <summary>
        /// Holds one design tab's result for each criterion while FindMatches runs. FindMatches
        /// does not assign ProjectName, ProjectNumber, LockState, Price or SelectedComponents, so
        /// those keep the enum default TRUE and never reject a tab.
        /// </summary>
        private class SearchCriteria
        {
            public Status ProjectName { get; set; }
            public Status ProjectNumber { get; set; }
            public Status LockState { get; set; }
            public Status AgeRange { get; set; }
            public Status Price { get; set; }
            public Status ModelNumber { get; set; }
            public Status SystemType { get; set; }
            public Status UseZoneLength { get; set; }
            public Status UseZoneWidth { get; set; }
            public Status ElevatedCount { get; set; }
            public Status AccessibleCount { get; set; }
            public Status RampAccessibleCount { get; set; }
            public Status GroundCount { get; set; }
            public Status TypeCount { get; set; }
            public Status SelectedComponents { get; set; }

            public string FileName { get; set; }

            /// <summary>
            /// Computed on every read. The two reads per tab in FindMatches each run MatchTest
            /// again, because nothing is cached.
            /// </summary>
            public bool Match
            {
                get
                {
                    return MatchTest();
                }
            }

            /// <summary>
            /// Returns false as soon as any criterion is FALSE. TRUE and IGNORE both pass, so a
            /// criterion the user left blank never excludes a file.
            /// </summary>
            private bool MatchTest()
            {
                if (this.ProjectName == Status.FALSE) return false;
                else if (this.ProjectNumber == Status.FALSE) return false;
                else if (this.LockState == Status.FALSE) return false;
                else if (this.AgeRange == Status.FALSE) return false;
                else if (this.Price == Status.FALSE) return false;
                else if (this.ModelNumber == Status.FALSE) return false;
                else if (this.SystemType == Status.FALSE) return false;
                else if (this.UseZoneLength == Status.FALSE) return false;
                else if (this.UseZoneWidth == Status.FALSE) return false;
                else if (this.ElevatedCount == Status.FALSE) return false;
                else if (this.AccessibleCount == Status.FALSE) return false;
                else if (this.RampAccessibleCount == Status.FALSE) return false;
                else if (this.GroundCount == Status.FALSE) return false;
                else if (this.TypeCount == Status.FALSE) return false;
                else if (this.SelectedComponents == Status.FALSE) return false;
                else return true;
            }
        }

        /// <summary>
        /// Unassigned Status fields take the default TRUE (0), so a SearchCriteria property that is
        /// never set passes MatchTest. FALSE is the only value that rejects a file.
        /// </summary>
        private enum Status
        {
            TRUE = 0,
            FALSE = 1,
            IGNORE = 2
        }

        /// <summary>
        /// Holds only the list entry name while the user browses. OpenKCD and the merge handler
        /// replace it with the full path just before closing, so the caller gets a full path only
        /// when OpenFile or MergeFile is true.
        /// </summary>
        public string Filename { get { return this._SelectedFile; } }
        /// <summary>
        /// OpenKCD sets this after it finds the selected file on disk, and the merge handler sets
        /// MergeFile instead. Each path sets only its own flag and then closes the window.
        /// </summary>
        public bool OpenFile { get { return this._OpenFile; } }

        public bool MergeFile { get { return this._MergeFile; } }

        /// <summary>
        /// ClearFoundFiles, Clearthumbnail and an empty list selection all clear this together with
        /// the thumbnail.
        /// </summary>
        public string _viewName
        {
            get; set;
        }

        /// <summary>
        /// Thumbnail bytes collected in tab order while a file loads. The navigation handlers index
        /// it with _currentDT, the same index they use for _DesignTabData.
        /// </summary>
        public List<Byte[]> _byteArrayList
        {
            get; set;
        }

        /// <summary>
        /// Maps a part number to its component for every checked box in the component tree.
        /// searchForKCDFiles assigns this dictionary to SearchInformation.SpecificEventsList before
        /// each search, and BtnReset clears it through that property.
        /// </summary>
        private Dictionary<string, ComponentData> _specificEventsList = new Dictionary<string, ComponentData>();
        /// <summary>
        /// Design tabs of the file shown in the detail panel. Open replaces the list on every load,
        /// and UpdateDesignTabInfo reads the entry at _currentDT.
        /// </summary>
        private List<DesignTabInformation> _DesignTabData = new List<DesignTabInformation>();
        /// <summary>
        /// Header of the previewed project: name, number, dealer fields and the summed price shown
        /// in the detail panel.
        /// </summary>
        private ProjectData _ProjectData = new ProjectData();
        /// <summary>
        /// Empty when nothing is selected. While browsing it holds a bare file name, which OpenKCD
        /// and the merge handler compare with Path.GetFileName of each stored path.
        /// </summary>
        private string _SelectedFile = string.Empty;
        /// <summary>
        /// Zero-based index of the tab on show. NavTb displays it plus one, so tab 0 appears as 1.
        /// </summary>
        private int _currentDT = 0;
        private bool _OpenFile = false;
        private bool _MergeFile = false;
        /// <summary>
        /// Maps a family name to its tree item. The map is rebuilt from scratch on every system
        /// type change.
        /// </summary>
        private readonly Dictionary<string, TreeViewItem> _masterTreeViewItems = new Dictionary<string, TreeViewItem>();
        /// <summary>
        /// Maps a file name to the folder of the first match. When a name is found in several
        /// folders, only the first folder is recorded.
        /// </summary>
        private Dictionary<string, string> _FileTreeDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Full paths of the matches, in scan order. List entries carry only file names, so every
        /// lookup scans this list and takes the first path with that name.
        /// </summary>
        private List<string> _MatchingFullnames = new List<string>();
        private List<DesignTabDataCounts> _DesignTabCountsList = new List<DesignTabDataCounts>();
        /// <summary>
        /// Last folder confirmed to exist. It is used whenever a typed or picked folder is missing,
        /// and only the constructor and searchForKCDFiles update it.
        /// </summary>
        private string _LastGoodDirectory = string.Empty;

        /// <summary>
        /// Builds the window, chooses the starting folder and runs a first search, so the window
        /// opens with results already listed. InitializeComponent has to run first, because
        /// ClearFoundFiles and the lines after it use named controls.
        /// </summary>
        public LocalSearchWindow(PurchaseManagerWindow ppw, MainWindow mw)
        {
            InitializeComponent();

            // The caller's wait overlay is hidden as soon as this window is built.
            ppw.WaitBorder.Visibility = Visibility.Collapsed;

            this.ClearFoundFiles();
            this._currentDT = 0;
            ThumbnailNavButtons.IsEnabled = false;
            ThumbnailNavButtons.Opacity = 0.4;

            this._PurchaseManagerWindow = ppw;
            this._Mainwindow = mw;
            // The saved search path is used while it still exists. Otherwise the user's desktop is
            // used, with a trailing backslash added.
            if (Directory.Exists(_Mainwindow.SearchPath)) tbRootDirectory.Text = _Mainwindow.SearchPath;
            else tbRootDirectory.Text = string.Format("{0}\\", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            // The trimmed starting folder becomes the fallback for every later folder change.
            this._LastGoodDirectory = tbRootDirectory.Text.Trim();

            ObjectDataProvider dataStructure = this.FindResource("DataStructures") as ObjectDataProvider;
            // The list box binds to the shared SearchInformation instance through this provider,
            // so setting FoundFiles refreshes the list.
            dataStructure.ObjectInstance = SearchInformation.Instance;

            // Called directly to build the component tree for the current system type. The handler
            // reads neither argument, so null is passed for both.
            SearchSystemType_SelectionChanged(null, null);
            if (tbRootDirectory.Text != string.Empty) SearchInformation.Instance.RootDirectory = tbRootDirectory.Text;
            
            if (tbRootDirectory.Text != string.Empty)
            {
                // The scan runs synchronously inside the constructor, so the window is not
                // returned to its creator until every folder has been read.
                searchForKCDFiles(tbRootDirectory.Text);
            }
        }

        /// <summary>
        /// Lets the user pick a folder with the WinForms folder dialog, owned by this window
        /// through GetIWin32Window. The chosen path, not the dialog result, decides what happens
        /// next. Any exception in the handler is swallowed and the previous folder and results
        /// stay.
        /// </summary>
        private void BtnGetDirectory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog FBD = new System.Windows.Forms.FolderBrowserDialog();
                System.Windows.Forms.DialogResult result = FBD.ShowDialog(this.GetIWin32Window());

                // A cancelled dialog returns an empty path, which falls back to the last good
                // folder.
                SearchInformation.Instance.RootDirectory = FBD.SelectedPath == string.Empty ?
                                                                this._LastGoodDirectory : FBD.SelectedPath;

                // Fallback order is the picked folder, then the last good folder, then the
                // desktop.
                if (Directory.Exists(SearchInformation.Instance.RootDirectory)) tbRootDirectory.Text = SearchInformation.Instance.RootDirectory;
                else
                {
                    if (Directory.Exists(this._LastGoodDirectory)) tbRootDirectory.Text = this._LastGoodDirectory;
                    else
                    {
                        tbRootDirectory.Text = string.Format("{0}\\", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                    }
                }
                // Each branch above assigns a non-empty path, so this test always passes here.
                // searchForKCDFiles validates the folder again.
                if (tbRootDirectory.Text != string.Empty)
                {
                    searchForKCDFiles(tbRootDirectory.Text);
                }
            }
            catch
            {

            }
            
        }

        /// <summary>
        /// Validates the folder, resets the result list and starts a scan. StartSearch reads
        /// SearchInformation.RootDirectory, not this argument, so a missing folder scans the last
        /// good one. For example, typing C:\Missing resets the box and RootDirectory to the last
        /// good folder and scans that folder instead.
        /// </summary>
        private void searchForKCDFiles(string searchpath)
        {
            // Only existing folders become the new last good folder. Otherwise the previous one is
            // restored in the text box.
            if (Directory.Exists(searchpath))
            {
                SearchInformation.Instance.RootDirectory = searchpath;
                this._LastGoodDirectory = searchpath;
            }
            else
            {
                tbRootDirectory.Text = this._LastGoodDirectory;
                SearchInformation.Instance.RootDirectory = this._LastGoodDirectory;
            }
             
            SearchInformation.Instance.FoundFiles = new List<string>();
            // The components checked in the tree are handed to SearchInformation before the scan
            // begins.
            SearchInformation.Instance.SpecificEventsList = this._specificEventsList;

            // An empty path shows a single placeholder entry instead of searching.
            if (searchpath == string.Empty)
            {
                // The placeholder is an ordinary list entry. Selecting it finds no matching path,
                // so nothing loads.
                List<string> tempfiles = new List<string>() { "Invalid Root Folder" };
                SearchInformation.Instance.FoundFiles = tempfiles;
            }
            else this.StartSearch();
        }

        /// <summary>
        /// Saves the typed folder as the search path in the config and then searches it. A folder
        /// that does not exist does nothing at all: there is no fallback search and nothing is
        /// saved.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(tbRootDirectory.Text.Trim()))
            {
                _Mainwindow.SearchPath = tbRootDirectory.Text.Trim();
                _Mainwindow.SavePMConfig();

                if (tbRootDirectory.Text != string.Empty)
                {
                    searchForKCDFiles(_Mainwindow.SearchPath);
                }
            }
        }

        /// <summary>
        /// Puts every criterion back to its no-filter value: "Any" for the text choices and 0 or
        /// empty for the rest. FindMatches treats these as IGNORE for every criterion it tests. The
        /// handler does not rerun the search or clear the current results.
        /// </summary>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            SearchInformation.Instance.ProjectName = string.Empty;
            SearchInformation.Instance.ProjectNumber = string.Empty;
            SearchInformation.Instance.AccessibleCount = 0;
            SearchInformation.Instance.AgeRange = "Any";
            SearchInformation.Instance.ElevatedCount = 0;
            SearchInformation.Instance.GroundCount = 0;
            SearchInformation.Instance.MaxPrice = 0;
            SearchInformation.Instance.MaxUseZoneLength = 0;
            SearchInformation.Instance.MaxUseZoneWidth = 0;
            SearchInformation.Instance.MinPrice = 0;
            SearchInformation.Instance.StructureNumber = string.Empty;
            SearchInformation.Instance.RampAccessibleCount = 0;
            SearchInformation.Instance.SystemType = "Any";
            SearchInformation.Instance.TypeCount = 0;
            SearchInformation.Instance.LockState = "Any";
            // Empties the shared component selection. This handler does not touch the check boxes
            // in the tree.
            SearchInformation.Instance.SpecificEventsList.Clear();
        }

        /// <summary>
        /// Saves the folder, resolves the selected name to a full path and closes the window with
        /// OpenFile set. Nothing happens when no file is selected or when the file has been removed
        /// since the scan.
        /// </summary>
        private void OpenKCD()
        {
            if (Directory.Exists(tbRootDirectory.Text.Trim()))
            {
                _Mainwindow.SearchPath = tbRootDirectory.Text.Trim();
                _Mainwindow.SavePMConfig();
            }

            if (_SelectedFile != string.Empty)
            {
                string selectedFilePath = string.Empty;
                // When two folders hold the same name, the path the scan found first is used.
                foreach (string pathandfilename in _MatchingFullnames)
                {
                    if (Path.GetFileName(pathandfilename) == _SelectedFile)
                    {
                        selectedFilePath = pathandfilename;
                        break;
                    }
                }
                
                if (File.Exists(selectedFilePath))
                {
                    // Replaced with the full path so that Filename gives the caller a path it can
                    // open.
                    this._SelectedFile = selectedFilePath;
                    this._OpenFile = true;
                    this.Close();
                }
            }
        }

        private void OpenBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenKCD();
        }

        /// <summary>
        /// Opens the root folder shown in the text box, not the selected file's folder, through the
        /// shell. The folder is also saved as the search path.
        /// </summary>
        private void BtnOpenFileLocation_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(tbRootDirectory.Text.Trim()))
            {
                _Mainwindow.SearchPath = tbRootDirectory.Text.Trim();
                _Mainwindow.SavePMConfig();

                if (Directory.Exists(tbRootDirectory.Text))
                {
                    if (sender is Button && tbRootDirectory.Text != string.Empty)
                    {
                        Button button = sender as Button;
                        this.OpenDirectory(tbRootDirectory.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the selection the same way as OpenKCD, but sets MergeFile and does not save the
        /// folder to the config.
        /// </summary>
        private void BtnMergeSearchFile_Click(object sender, RoutedEventArgs e)
        {
            if (_SelectedFile != string.Empty)
            {
                string selectedFilePath = string.Empty;
                foreach (string pathandfilename in _MatchingFullnames)
                {
                    if (Path.GetFileName(pathandfilename) == _SelectedFile)
                    {
                        selectedFilePath = pathandfilename;
                        break;
                    }
                }

                if (File.Exists(selectedFilePath))
                {
                    this._SelectedFile = selectedFilePath;
                    this._MergeFile = true;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Shows any exception that escapes Run in one message box, using the exception's full text
        /// including its stack trace.
        /// </summary>
        private void OpenDirectory(string path)
        {
            try
            {
                Run(path);
                
            }
            catch (Exception e)
            {
                MessageBox.Show("Exception - " + e);
            }
        }

        /// <summary>
        /// Starts the path through the shell. A Win32Exception returns false, and other exceptions
        /// go to OpenDirectory's message box.
        /// </summary>
        private static bool Run(string fileName)
        {
            // Shell execution lets a folder path open in the system file browser instead of being
            // started as a program.
            var startInfo = new ProcessStartInfo
            {
                FileName = fileName,
                UseShellExecute = true
            };

            try
            {
                Process.Start(startInfo);
                return true;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Handle this exception in the caller
                // as only the caller knows the context in which
                // the file was being opened.
            }

            return false;
        }

        /// <summary>
        /// Resets the preview and empties the bound result list. _MatchingFullnames and
        /// _FileTreeDictionary are left alone; StartSearch resets them itself.
        /// </summary>
        private void ClearFoundFiles()
        {
            this._currentDT = 0;
            this._viewName = string.Empty;
            this._byteArrayList = new List<byte[]>();
            this._DesignTabData = new List<DesignTabInformation>();
            this._SelectedFile = string.Empty;
            SelectedKCDThumnailImage.Source = null;
            ThumbnailNavButtons.IsEnabled = false;
            ThumbnailNavButtons.Opacity = 0.4;
            NavTb.Text = string.Empty;
            
            // Assigning a new list is what empties the list box, through the data provider set up
            // in the constructor.
            SearchInformation.Instance.FoundFiles = new List<string>();
            DesignTabInfo.Visibility = Visibility.Hidden;
        }

        private void BtnClearResults_Click(object sender, RoutedEventArgs e)
        {
            ClearFoundFiles();
        }

        /// <summary>
        /// Steps back one tab, updates the page box and shows that tab's thumbnail. If the image
        /// lookup fails, the exception is swallowed and the previous image stays, while the text
        /// fields still move to the new tab.
        /// </summary>
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stepping stops at the first tab. Next stops at the last tab.
            if (this._currentDT - 1 >= 0)
            {
                this._currentDT--;
                NavTb.Text = (this._currentDT + 1).ToString();
                try
                {
                    // An empty thumbnail list clears the image instead of indexing into it.
                    if (this._byteArrayList.Count() > 0)
                    {
                        SelectedKCDThumnailImage.Source = GraphicsHelper.Converter.ByteToImage(_byteArrayList[this._currentDT]);
                        RenderOptions.SetBitmapScalingMode(SelectedKCDThumnailImage, BitmapScalingMode.HighQuality);
                    }
                    else SelectedKCDThumnailImage.Source = null;
                        
                }
                catch
                {

                }

                this.UpdateDesignTabInfo();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// The upper bound comes from _DesignTabData, not from the thumbnail list. For example,
        /// with 3 tabs and _currentDT at 2, the test 2 + 1 &lt; 3 fails and nothing changes.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            
            if (this._currentDT + 1 < this._DesignTabData.Count())
            {
                this._currentDT++;
                NavTb.Text = (this._currentDT + 1).ToString();
                try
                {
                    if (this._byteArrayList.Count() > 0)
                    {
                        SelectedKCDThumnailImage.Source = GraphicsHelper.Converter.ByteToImage(_byteArrayList[this._currentDT]);
                        RenderOptions.SetBitmapScalingMode(SelectedKCDThumnailImage, BitmapScalingMode.HighQuality);
                    }
                    else SelectedKCDThumnailImage.Source = null;
                }
                catch
                {

                }
                this.UpdateDesignTabInfo();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Jumps to tab 0 through the same image and label steps as Prev and Next, with no range
        /// check.
        /// </summary>
        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            this._currentDT = 0;
            NavTb.Text = (this._currentDT + 1).ToString();
            try
            {
                if (this._byteArrayList.Count() > 0)
                {
                    SelectedKCDThumnailImage.Source = GraphicsHelper.Converter.ByteToImage(_byteArrayList[this._currentDT]);
                    RenderOptions.SetBitmapScalingMode(SelectedKCDThumnailImage, BitmapScalingMode.HighQuality);
                }
                else SelectedKCDThumnailImage.Source = null;
            }
            catch
            {

            }
            this.UpdateDesignTabInfo();
        }

        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no tabs this sets -1, and the following lookups throw.
            this._currentDT = _DesignTabData.Count() - 1;
            NavTb.Text = (this._currentDT + 1).ToString();
            try
            {
                if (this._byteArrayList.Count() > 0)
                {
                    SelectedKCDThumnailImage.Source = GraphicsHelper.Converter.ByteToImage(_byteArrayList[this._currentDT]);
                    RenderOptions.SetBitmapScalingMode(SelectedKCDThumnailImage, BitmapScalingMode.HighQuality);
                }
                else SelectedKCDThumnailImage.Source = null;
            }
            catch
            {

            }
            this.UpdateDesignTabInfo();
        }

        /// <summary>
        /// Jumps to the tab typed in NavTb, which is one-based, so "3" becomes index 2. A number
        /// past the last tab, such as "9" with 3 tabs, fails like unparsable text: the image step
        /// fails quietly, UpdateDesignTabInfo throws, and the outer catch restores the old index
        /// and clears the box.
        /// </summary>
        private void Submit()
        {
            // Kept so that a bad entry can be undone.
            int previousDT = this._currentDT;
            try
            {
                // Unparsable text gives 0, and the decrement makes -1. The image lookup fails
                // quietly, then UpdateDesignTabInfo throws and the outer catch clears the box.
                int.TryParse(this.NavTb.Text, out this._currentDT);
                this._currentDT--;
                try
                {
                    if (this._byteArrayList.Count() > 0)
                    {
                        SelectedKCDThumnailImage.Source = GraphicsHelper.Converter.ByteToImage(_byteArrayList[this._currentDT]);
                        RenderOptions.SetBitmapScalingMode(SelectedKCDThumnailImage, BitmapScalingMode.HighQuality);
                    }
                    else SelectedKCDThumnailImage.Source = null;
                }
                catch
                {
                }
                this.UpdateDesignTabInfo();
            }
            catch
            {
                this._currentDT = previousDT;
                this.NavTb.Text = string.Empty;
                return;
            }
        }
        
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            Submit();
        }

        /// <summary>
        /// Loads the preview for the clicked file name. It resolves the name through
        /// _MatchingFullnames and calls Open. A name with no existing file behind it, such as the
        /// placeholder entry, loads nothing.
        /// </summary>
        private void lbFoundFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox)
            {
                ListBox lb = sender as ListBox;
                // -1 comes from MouseDown clearing the selection, which must not reload anything.
                if (lb.SelectedIndex == -1) return;
                // An empty list or an empty entry clears the selection state and the thumbnail,
                // then stops.
                if (lb.Items.Count == 0 || lb.SelectedItem.ToString() == string.Empty)
                {
                    this._SelectedFile = string.Empty;
                    this._viewName = string.Empty;
                    this._byteArrayList = new List<byte[]>();
                    SelectedKCDThumnailImage.Source = null;
                    this.UpdateLayout();
                    return;
                }
                this._SelectedFile = lb.SelectedItem.ToString();
                // Reset before Open, because GetDesignTabData shows the thumbnail at _currentDT
                // while it loads. With index 0, the first tab's image is the one displayed.
                this._currentDT = 0;
                NavTb.Text = (this._currentDT + 1).ToString();

                string selectedFilePath = string.Empty;
                // The first full path whose file name equals the chosen name is used.
                foreach (string pathandfilename in this._MatchingFullnames)
                {
                    if (Path.GetFileName(pathandfilename) == this._SelectedFile)
                    {
                        selectedFilePath = pathandfilename;
                        break;
                    }
                }

                if (File.Exists(selectedFilePath))
                {
                    Open(selectedFilePath);
                }
            }
        }

        /// <summary>
        /// Rebuilds the family-grouped check boxes for the chosen system type. Entries whose
        /// SystemType is "ALL", in any letter case, are kept for every system type, along with
        /// entries whose type equals SearchInformation.SystemType.
        /// </summary>
        private void SearchSystemType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this._masterTreeViewItems.Clear();
            this._currentDT = 0;
            // With no component data loaded, the map stays empty.
            if (SearchDataDictionary.Instance.Count == 0) return;

            // The query is deferred and runs in the loop below. It orders entries by family and
            // then by name, so the boxes inside each family are alphabetical.
            var entryList =
                          from kvp in SearchDataDictionary.Instance
                          where kvp.Value.SystemType.ToUpper() == "ALL" || kvp.Value.SystemType == SearchInformation.Instance.SystemType
                          orderby kvp.Value.Family, kvp.Value.Name
                          select kvp.Value;


            var familyList = SearchDataDictionary.Instance.PopulateFamilyNames();

            foreach (var entry in entryList)
            {
                TreeViewItem targetTvItem;

                // The first entry of a family creates its tree item, and later entries of that
                // family reuse it.
                if (this._masterTreeViewItems.ContainsKey(entry.Family))
                {
                    targetTvItem = this._masterTreeViewItems[entry.Family];
                }
                else
                {
                    targetTvItem = new TreeViewItem() { Header = entry.Family };
                    this._masterTreeViewItems.Add(entry.Family, targetTvItem);
                }

                // Tag carries the ComponentData so that CheckBox_Checked can read its part number.
                CheckBox chkbox = new CheckBox() { Content = entry.Name, Tag = entry };
                // Checked and Unchecked share one handler, which branches on IsChecked.
                chkbox.Checked += CheckBox_Checked;
                chkbox.Unchecked += CheckBox_Checked;

                targetTvItem.Items.Add(chkbox);
            }
        }

        /// <summary>
        /// Keeps _specificEventsList in step with the boxes. The indexer assignment overwrites an
        /// existing key, so two boxes with the same part number leave one entry, and unchecking
        /// either of them removes it.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cbox = sender as CheckBox;
            ComponentData component = cbox.Tag as ComponentData;

            // Adding the same part number twice throws, because the dictionary key must be unique.
            if (cbox.IsChecked.GetValueOrDefault()) this._specificEventsList[component.Partnumber] = component;
            else this._specificEventsList.Remove(component.Partnumber);
        }

        /// <summary>
        /// Searches the root directory for matching KCD files and publishes the results
        /// </summary>
        public void StartSearch()
        {
            // Scans the folders from GetDirectories, tests each .kcd file with FindMatches and
            // publishes the matching names once at the end. Each file is read in full, and
            // decrypted when needed, during the scan.
            var directories = GetDirectories(SearchInformation.Instance.RootDirectory);

            List<string> files = new List<string>();
            // Both lookup tables are replaced before the scan, so paths from an earlier search can
            // never resolve a new selection.
            this._MatchingFullnames = new List<string>();
            this._FileTreeDictionary = new Dictionary<string, string>();
            ClearFoundFiles();
            // Forces a layout pass on the cleared window before the scan starts.
            this.UpdateLayout();
            foreach (var dir in directories)
            {
                DirectoryInfo Dir = new DirectoryInfo(dir);
                // Only the top level of each folder is listed here. Depth comes from the folder
                // list that GetDirectories builds.
                FileInfo[] files1 = Dir.GetFiles("*.kcd");

                foreach (FileInfo file in files1)
                {
                    if (FindMatches(file))
                    {
                        // Names go to the list and full paths go to _MatchingFullnames. A name
                        // found in two folders is listed twice, but both entries resolve to the
                        // first path.
                        files.Add(file.Name);
                        this._MatchingFullnames.Add(file.FullName);
                        // The first folder for a given file name is kept when the same name exists
                        // in several folders.
                        if (!this._FileTreeDictionary.ContainsKey(file.Name)) this._FileTreeDictionary.Add(file.Name, file.DirectoryName);
                    }
                }
            }

            SearchInformation.Instance.FoundFiles = files;
        }

        /// <summary>
        /// Tests a file against project name, project number and the tab criteria, and collects a
        /// Status for each check. Unlike FindMatches, project name and number must equal the
        /// criteria exactly, AgeRange has no "Any" case, use zones are compared unrounded, both
        /// price limits apply, and every selected part number is looked up among the tab's
        /// components.
        /// </summary>
        private bool CheckMatch(FileInfo file)
        {
            List<Status> fileResults = new List<Status>();
            XDocument xdoc = null;
            var textTable = StringUtilities.ReadTxtListFromFile(file.FullName);
            // A file whose first line is not an XML declaration goes through AES decryption;
            // otherwise it is loaded as plain XML. A first line shorter than five characters makes
            // Substring throw here.
            var firstLine = textTable[0].Substring(0, 5);
            if (firstLine != "<?xml")
            {
                string pw = Security.Decrypt("ENCRYPTED_FILE_PASSWORD_PLACEHOLDER", GALMELIN_Quavivan.Salt);
                xdoc = AES.DecryptKCDToMemory(file.FullName, pw);
            }
            else xdoc = XDocument.Load(file.FullName);

            // A decryption that yields no document counts as a non-match.
            if (xdoc == null) return false;
            var xelements = from element in xdoc.Root.Elements("DesignTab")
                            select element;
            var xProj = from element in xdoc.Root.Elements("ProjectProperties")
                        select element;

            #region Project Data
            // No try covers this part. A file without a ProjectProperties element makes First
            // throw, and a missing ProjectName or ProjectNumber attribute throws on Value, so the
            // exception leaves CheckMatch.
            string projName = xProj.First().Attribute("ProjectName").Value;
            // An empty ProjectName criterion is compared like any other value, so it passes only
            // files whose project name is also empty. ProjectNumber works the same way.
            if (SearchInformation.Instance.ProjectName == projName) fileResults.Add(Status.TRUE);
            else fileResults.Add(Status.FALSE);

            string projNum = xProj.First().Attribute("ProjectNumber").Value;
            if (SearchInformation.Instance.ProjectNumber == projNum) fileResults.Add(Status.TRUE);
            else fileResults.Add(Status.FALSE);

            #endregion

            foreach (XElement dt in xelements)
            {
                var comp = dt.Elements("StructureProperties");
                // A missing element or attribute, or a value that does not convert, ends this
                // tab's checks early. The results added before the failure stay in the list.
                try
                {

                    #region Structure Data
                    XElement structProperties = comp.First();
                    // Compared as plain text, so a criterion of "Any" passes only tabs that store
                    // "Any".
                    if (SearchInformation.Instance.AgeRange == structProperties.Attribute("AgeRange").Value) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    // A zero limit means "not set" and is recorded as IGNORE. A search for a price
                    // or use zone of exactly 0 can therefore not be expressed.
                    if (SearchInformation.Instance.MaxPrice == 0) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.MaxPrice >= Convert.ToDouble(structProperties.Attribute("Price").Value)) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    if (SearchInformation.Instance.MinPrice == 0) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.MinPrice <= Convert.ToDouble(structProperties.Attribute("Price").Value)) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    // The ModelNumber attribute is tried first and StructureNumber second. An
                    // exact match on either one passes.
                    if (SearchInformation.Instance.StructureNumber == string.Empty) fileResults.Add(Status.IGNORE);
                    else if (structProperties.Attribute("ModelNumber") != null && SearchInformation.Instance.StructureNumber == structProperties.Attribute("ModelNumber").Value) fileResults.Add(Status.TRUE);
                    else if (structProperties.Attribute("StructureNumber") != null && SearchInformation.Instance.StructureNumber == structProperties.Attribute("StructureNumber").Value) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    // Here an empty SystemType means no filter, whereas FindMatches uses "Any" for
                    // that.
                    if (SearchInformation.Instance.SystemType == string.Empty) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.SystemType == structProperties.Attribute("SystemType").Value) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    if (SearchInformation.Instance.MaxUseZoneLength == 0) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.MaxUseZoneLength >= Convert.ToDouble(structProperties.Attribute("UseZoneLength").Value)) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    if (SearchInformation.Instance.MaxUseZoneWidth == 0) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.MaxUseZoneWidth >= Convert.ToDouble(structProperties.Attribute("UseZoneWidth").Value)) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    // Count criteria are minimums: a tab passes when its count is at least the
                    // requested value. For example, asking for 2 accessible points accepts a tab
                    // with 3.
                    if (SearchInformation.Instance.ElevatedCount == 0) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.ElevatedCount <= Convert.ToInt32(structProperties.Attribute("ElevatedCount").Value)) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    if (SearchInformation.Instance.AccessibleCount == 0) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.AccessibleCount <= Convert.ToInt32(structProperties.Attribute("AccessibleCount").Value)) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    if (SearchInformation.Instance.RampAccessibleCount == 0) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.RampAccessibleCount <= Convert.ToInt32(structProperties.Attribute("RampAccessibleCount").Value)) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    if (SearchInformation.Instance.GroundCount == 0) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.GroundCount <= Convert.ToInt32(structProperties.Attribute("GroundCount").Value)) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);

                    if (SearchInformation.Instance.TypeCount == 0) fileResults.Add(Status.IGNORE);
                    else if (SearchInformation.Instance.TypeCount <= Convert.ToInt32(structProperties.Attribute("TypeCount").Value)) fileResults.Add(Status.TRUE);
                    else fileResults.Add(Status.FALSE);
                    #endregion
                    

                    #region Component Data
                    // Each selected part adds one result per tab: TRUE when any PartNumber under
                    // the tab's Component2D elements equals the key. For example, with two parts
                    // selected and only one present, the tab gets one TRUE and one FALSE, so it
                    // fails.
                    var currentSpecificEvents = SearchInformation.Instance.SpecificEventsList;
                    foreach (var kvp in currentSpecificEvents)
                    {
                        var specificevents = from element in dt.Elements("Component2D").Descendants("PartNumber")
                                             where element.Value == kvp.Key.ToString()
                                             select element;

                        if (specificevents.Count() > 0) fileResults.Add(Status.TRUE);
                        else fileResults.Add(Status.FALSE);
                    }
                    #endregion
                }
                catch
                {
                }
                // fileResults collects results for the project checks and for every tab seen so
                // far. A FALSE recorded for an earlier tab is still in the list when later tabs
                // are tested.
                if (fileResults.Contains(Status.FALSE)) continue;
                else return true;
            }
            // Reached when no tab returned true. With no DesignTab elements at all, only the two
            // project results decide.
            if (fileResults.Contains(Status.FALSE)) return false;
            else return true;
        }

        /// <summary>
        /// Decides whether a file is listed. It builds one SearchCriteria per design tab and
        /// returns true as soon as one passes. The tested criteria are age range, model or
        /// structure number, system type, the two use-zone limits and the five minimum counts. Any
        /// exception while reading or parsing returns false.
        /// </summary>
        private bool FindMatches(FileInfo file)
        {
            string filename = string.Empty;
            // This first instance is replaced for every tab below and is never added to
            // CriteriaList.
            SearchCriteria Scriteria = new SearchCriteria();
            List<SearchCriteria> CriteriaList = new List<SearchCriteria>();
            // Kept for the log line in the catch.
            filename = file.FullName;
            XDocument xdoc = null;

            try
            {
                var textTable = StringUtilities.ReadTxtListFromFile(file.FullName);
                // An unreadable, too-short or malformed file throws. The catch below turns that
                // into a non-match instead of stopping the whole search.
                var firstLine = textTable[0].Substring(0, 5);
                if (firstLine != "<?xml")
                {
                    string pw = Security.Decrypt("ENCRYPTED_FILE_PASSWORD_PLACEHOLDER", GALMELIN_Quavivan.Salt);
                    xdoc = AES.DecryptKCDToMemory(file.FullName, pw);
                }
                else
                {
                    xdoc = XDocument.Load(file.FullName);
                }

                if (xdoc == null) return false;

                // Each design tab is checked against the search criteria below; the file is a
                // match when one tab meets them all. Read or parse failures reach the catch and
                // return false.
                bool exportLog = true;
                if (exportLog)
                {
                    var xelements = from element in xdoc.Root.Elements("DesignTab")
                                    select element;
                    var xProj = from element in xdoc.Root.Elements("ProjectProperties")
                                select element;

                    // Tabs are tested in document order.
                    foreach (XElement dt in xelements)
                    {
                        var comp = dt.Elements("StructureProperties");
                        // A fresh instance per tab keeps one tab's FALSE from affecting another,
                        // unlike the single shared list in CheckMatch.
                        Scriteria = new SearchCriteria() { FileName = file.Name };
                        // A tab that throws, such as one without StructureProperties or with a
                        // missing attribute, is never added to CriteriaList, so it neither matches
                        // nor rejects the file.
                        try
                        {

                            #region Structure Data
                            XElement structProperties = comp.First();
                            // AgeRange is compared as exact text, and "Any" in the criteria turns
                            // the check off.
                            if (SearchInformation.Instance.AgeRange == "Any") Scriteria.AgeRange = Status.IGNORE;
                            else if (SearchInformation.Instance.AgeRange == structProperties.Attribute("AgeRange").Value) Scriteria.AgeRange = Status.TRUE;
                            else Scriteria.AgeRange = Status.FALSE;

                            if (SearchInformation.Instance.StructureNumber == string.Empty) Scriteria.ModelNumber = Status.IGNORE;
                            else if (structProperties.Attribute("ModelNumber") != null && SearchInformation.Instance.StructureNumber == structProperties.Attribute("ModelNumber").Value) Scriteria.ModelNumber = Status.TRUE;
                            else if (structProperties.Attribute("StructureNumber") != null)
                            {
                                // string.Contains is case-sensitive, so a search for "ab-100" does
                                // not match a stored "AB-100-X".
                                string sNum = structProperties.Attribute("StructureNumber").Value;
                                if (SearchInformation.Instance.StructureNumber == sNum) Scriteria.ModelNumber = Status.TRUE;
                                else
                                {
                                    // A substring match also counts here, so a search for a
                                    // shorter structure number accepts any longer number that
                                    // contains it.
                                    if (sNum.Contains(SearchInformation.Instance.StructureNumber))  // Handle KC-9000-FS and KC-9000-FSE
                                    {
                                        Scriteria.ModelNumber = Status.TRUE;
                                    }
                                    else Scriteria.ModelNumber = Status.FALSE;
                                }
                            }
                            else Scriteria.ModelNumber = Status.FALSE;

                            // Needs an exact, case-sensitive match on the stored system type
                            // unless the criteria say "Any".
                            if (SearchInformation.Instance.SystemType == "Any") Scriteria.SystemType = Status.IGNORE;
                            else if (SearchInformation.Instance.SystemType == structProperties.Attribute("SystemType").Value) Scriteria.SystemType = Status.TRUE;
                            else Scriteria.SystemType = Status.FALSE;

                            // The stored use zone is rounded before the comparison. A max of 30
                            // accepts 30.4 (rounds to 30) but rejects 30.5 (rounds to 30 when
                            // even-rounded, 31 otherwise), so results near the limit follow
                            // Math.Round's midpoint rule.
                            if (SearchInformation.Instance.MaxUseZoneLength == 0) Scriteria.UseZoneLength = Status.IGNORE;
                            else if (SearchInformation.Instance.MaxUseZoneLength >= Math.Round(Convert.ToDouble(structProperties.Attribute("UseZoneLength").Value), 0)) Scriteria.UseZoneLength = Status.TRUE;
                            else Scriteria.UseZoneLength = Status.FALSE;

                            // Width follows the same rounding rule as length.
                            if (SearchInformation.Instance.MaxUseZoneWidth == 0) Scriteria.UseZoneWidth = Status.IGNORE;
                            else if (SearchInformation.Instance.MaxUseZoneWidth >= Math.Round(Convert.ToDouble(structProperties.Attribute("UseZoneWidth").Value), 0)) Scriteria.UseZoneWidth = Status.TRUE;
                            else Scriteria.UseZoneWidth = Status.FALSE;

                            // The counts are minimums parsed with Convert.ToInt32. Stored text
                            // such as "2.5" throws, and the tab is dropped as described above.
                            if (SearchInformation.Instance.ElevatedCount == 0) Scriteria.ElevatedCount = Status.IGNORE;
                            else if (SearchInformation.Instance.ElevatedCount <= Convert.ToInt32(structProperties.Attribute("ElevatedCount").Value)) Scriteria.ElevatedCount = Status.TRUE;
                            else Scriteria.ElevatedCount = Status.FALSE;

                            if (SearchInformation.Instance.AccessibleCount == 0) Scriteria.AccessibleCount = Status.IGNORE;
                            else if (SearchInformation.Instance.AccessibleCount <= Convert.ToInt32(structProperties.Attribute("AccessibleCount").Value)) Scriteria.AccessibleCount = Status.TRUE;
                            else Scriteria.AccessibleCount = Status.FALSE;

                            if (SearchInformation.Instance.RampAccessibleCount == 0) Scriteria.RampAccessibleCount = Status.IGNORE;
                            else if (SearchInformation.Instance.RampAccessibleCount <= Convert.ToInt32(structProperties.Attribute("RampAccessibleCount").Value)) Scriteria.RampAccessibleCount = Status.TRUE;
                            else Scriteria.RampAccessibleCount = Status.FALSE;

                            if (SearchInformation.Instance.GroundCount == 0) Scriteria.GroundCount = Status.IGNORE;
                            else if (SearchInformation.Instance.GroundCount <= Convert.ToInt32(structProperties.Attribute("GroundCount").Value)) Scriteria.GroundCount = Status.TRUE;
                            else Scriteria.GroundCount = Status.FALSE;

                            if (SearchInformation.Instance.TypeCount == 0) Scriteria.TypeCount = Status.IGNORE;
                            else if (SearchInformation.Instance.TypeCount <= Convert.ToInt32(structProperties.Attribute("TypeCount").Value)) Scriteria.TypeCount = Status.TRUE;
                            else Scriteria.TypeCount = Status.FALSE;
                            #endregion

                            #region Component Data
                            var currentSpecificEvents = SearchInformation.Instance.SpecificEventsList;
                            #endregion
                            // Only tabs that completed every check above reach the list.
                            CriteriaList.Add(Scriteria);
                        }
                        catch
                        {

                        }
                    }

                    // Returns true for the first matching design tab. It returns false only when
                    // the loop reaches the last entry without a match. An empty CriteriaList falls
                    // through to true.
                    foreach (SearchCriteria criteria in CriteriaList)
                    {
                        if (criteria.Match) return true;
                        // Last() is compared by reference, so this false return fires only on the
                        // final entry. For example, with results [fail, pass], the first entry
                        // continues and the second returns true.
                        if (criteria.Match == false && CriteriaList.Last() == criteria)
                        {
                            return false;
                        }
                    }
                    // A file with no DesignTab elements, or whose tabs all threw before being
                    // added, therefore counts as a match.
                    return true;
                }
                else return true;
            }
            catch
            {
                // The file is left out of the results and the scan moves on to the next file.
                Console.WriteLine(string.Format("The file {0} is not well-formed and will be ignored.", filename));
                return false;
            }
        }

        private void LockStateCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { }

        private void CbAgeRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { }

        private void CbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {}


        /// <summary>
        /// Collects the folders that StartSearch scans, at most two levels below the root. For
        /// example, with R\A\B\C the list holds R, R\A and R\A\B but not C. A missing root gives an
        /// empty list, so nothing is scanned.
        /// </summary>
        private List<string> GetDirectories(string rootDirectory)
        {
            // Search covers the root, its immediate subfolders and their subfolders when
            // SearchSubDirectories is set; otherwise only the root. Folders that cannot be listed
            // are skipped.
            if (Directory.Exists(SearchInformation.Instance.RootDirectory))
            {
                // The root is always first, so its files are tested before any subfolder's.
                List<string> dirList = new List<string>() { SearchInformation.Instance.RootDirectory };

                string[] subDir = Directory.GetDirectories(SearchInformation.Instance.RootDirectory, "*.");
                // Grandchild folders are listed for every subfolder before the
                // SearchSubDirectories test, so this listing happens whether or not they are
                // added.
                var dd = new List<string[]>();
                foreach (var sd in subDir)
                {
                    try
                    {
                        dd.Add(Directory.GetDirectories(sd));
                    }
                    catch
                    {

                    }
                }


                // Without SearchSubDirectories, only the root is scanned.
                if (SearchInformation.Instance.SearchSubDirectories && subDir.Count() > 0)
                {
                    dirList.AddRange(subDir);
                    foreach (var dir in dd)
                    {
                        dirList.AddRange(dir);
                    }
                }

                // More than 1000 folders aborts the search with an empty list rather than scanning
                // them.
                if (dirList.Count > 1000)
                {
                    // The count includes the root, so a root with 1000 folders below it gives 1001
                    // and the search is stopped.
                    MessageBox.Show("Directory search returned too many directories. Please narrow your search parameters.", "Too many results");
                    return new List<string>();
                }
                else return dirList;
            }
            else return new List<string>();
        }

        /// <summary>
        /// Fills the detail panel from _ProjectData and the tab at _currentDT, and recolours the
        /// lock fields. Open and every navigation handler call it after changing the data or the
        /// index.
        /// </summary>
        private void UpdateDesignTabInfo()
        {
            // Requires a loaded design tab at _currentDT. An empty list or an out-of-range index
            // throws here.
            if (this._DesignTabData[this._currentDT].ProductType.ToUpper() != "STRUCTURE")
            {
                // Non-structure tabs hide the system type and post material rows. ProductType is
                // compared without regard to case.
                SystemTypeStack.Visibility = Visibility.Hidden;
                PostMaterialStack.Visibility = Visibility.Hidden;
            }
            else
            {
                SystemTypeStack.Visibility = Visibility.Visible;
                PostMaterialStack.Visibility = Visibility.Visible;
            }
            ProjectNameTb.Text = _ProjectData.ProjectName;
            ProjectNumTb.Text = _ProjectData.ProjectNumber;
            RepNameTb.Text = _ProjectData.CompanyName;
            ContactTb.Text = _ProjectData.SalesContactName;
            ProjectPriceTb.Text = StringUtilities.ConvertToCurrencyText(_ProjectData.ProjectPrice);

            OptionsTb.Text = _ProjectData.PlaygroundAdventure ? "Playground Adventures" : "---";
            // Shows a one-based position, for example "2 of 3" for index 1 of three tabs.
            DesignTabCountTb.Text = string.Format("{0} of {1}", this._currentDT + 1, _DesignTabData.Count());

            AgeRangeTb.Text = _DesignTabData[this._currentDT].ConvertedAgeRange();
            TabNameLbl.Text = _DesignTabData[this._currentDT].Header;
            ModelNumberTb.Text = _DesignTabData[this._currentDT].StructureNumber;
            SystemTypeTb.Text = _DesignTabData[this._currentDT].SystemType;
            MountingTypeTb.Text = _DesignTabData[this._currentDT].MountingType;
            ProductTypeTb.Text = _DesignTabData[this._currentDT].ProductType;

            // An empty post material is shown as Steel.
            PostMaterialTb.Text = _DesignTabData[this._currentDT].PostMaterial != string.Empty ?
                                                                _DesignTabData[this._currentDT].PostMaterial :
                                                                "Steel";
            UZ_LengthTb.Text = _DesignTabData[this._currentDT].UseZoneLength;
            UZ_WidthTb.Text = _DesignTabData[this._currentDT].UseZoneWidth;
            ElevatedTb.Content = _DesignTabData[this._currentDT].ElevatedCount;
            AccessibleTb.Content = _DesignTabData[this._currentDT].AccessibleCount;
            RampAccessibleTb.Content = _DesignTabData[this._currentDT].RampAccessibleCount;
            GroundCountTb.Content = _DesignTabData[this._currentDT].GroundCount;
            GroundTypesTb.Content = _DesignTabData[this._currentDT].TypeCount;

            #region Border
            Brush brush = System.Windows.Media.Brushes.LightGreen;
            Brush goldbrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFFFD02B");
            Brush redbrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFFA6A6C");
            Brush newcolor = _DesignTabData[this._currentDT].LockState == "Locked" ? brush : goldbrush;
            // A null date shows "---". An empty date is shown as it is.
            LockDateTb.Content = _DesignTabData[this._currentDT].LockDate == null ? LockDateTb.Content = "---" : LockDateTb.Content = _DesignTabData[this._currentDT].LockDate;
            LockDateTb.ToolTip = null;

            // A tab counts as locked whenever both date and price are present. This overwrites the
            // stored LockState.
            if (_DesignTabData[this._currentDT].LockDate != null && _DesignTabData[this._currentDT].LockDate != string.Empty
                && _DesignTabData[this._currentDT].LockPrice != null && _DesignTabData[this._currentDT].LockPrice != string.Empty)
            {
                this._DesignTabData[this._currentDT].LockState = "Locked";
                LockStateTb.Content = "Locked";
                LockStateBorder.Background = brush;
            }
            else
            {
                LockStateTb.Content = "Unlocked";
                LockStateBorder.Background = goldbrush;
            }

            // A null lock price shows "---", which the colour check below treats as having no lock
            // price.
            LockPriceTb.Content = _DesignTabData[this._currentDT].LockPrice != null ? _DesignTabData[this._currentDT].LockPrice : "---";
            // The current price is the tab price plus any Playground Adventures price. For
            // example, "$1,000.00" plus 250 shows $1,250.00.
            double currentprice = _DesignTabData[this._currentDT].CurrentPrice.GetDoubleFromCurrency();
            if (_DesignTabData[this._currentDT].PlaygroundAdvPrice > 0)
            {
                currentprice += _DesignTabData[this._currentDT].PlaygroundAdvPrice;
                CurrentPriceTb.Content = Numbers.ConvertToCurrencyText(currentprice);
            }
            else
            {
                CurrentPriceTb.Content = Numbers.ConvertToCurrencyText(currentprice);
            }

            // The lock price turns red when it differs from the current price. The comparison is
            // on the formatted text, so both sides must use the same currency format.
            if (LockPriceTb.Content.ToString().Trim() != "---" && LockPriceTb.Content.ToString().Trim() != CurrentPriceTb.Content.ToString().Trim()) LockPriceTb.Foreground = System.Windows.Media.Brushes.DarkRed;
            else LockPriceTb.Foreground = System.Windows.Media.Brushes.Black;

            #endregion
        }

        /// <summary>
        /// Resets the view name, the shown image and the collected thumbnail bytes together.
        /// </summary>
        private void Clearthumbnail()
        {
            this._viewName = string.Empty;
            SelectedKCDThumnailImage.Source = null;
            this._byteArrayList = new List<byte[]>();
        }

        /// <summary>
        /// Loads one file into the preview. It reads or decrypts the XML, fills _ProjectData from
        /// ProjectProperties and GeneralOutput, builds the tab list, totals the project price and
        /// shows the first tab. The file read and the decryption run before either try block, and
        /// each of the two parsing stages swallows its own exceptions.
        /// </summary>
        private void Open(string filename)
        {
            string cVer = "Unknown";
            // For example, "Plan" is read as "Plan.kcd". The test ignores case, so "Plan.KCD" is
            // used as given.
            string f = filename;
            // The extension is added when the name lacks ".kcd" anywhere in it.
            if (!filename.ToUpper().Contains(".KCD")) f = filename + ".kcd";
            XDocument xDocument = null;
            var textTable = StringUtilities.ReadTxtListFromFile(f);
            var firstLine = textTable[0].Substring(0, 5);
            if (firstLine != "<?xml")
            {
                string pw = Security.Decrypt("ENCRYPTED_FILE_PASSWORD_PLACEHOLDER", GALMELIN_Quavivan.Salt);
                xDocument = AES.DecryptKCDToMemory(f, pw);
            }
            else xDocument = XDocument.Load(f);

            // Returning here leaves the previous file's preview and lists in place, because they
            // are only reset below.
            if (xDocument == null) return;

            // Lists are reset before parsing, so a failed parse leaves empty data rather than the
            // previous file's.
            _byteArrayList = new List<byte[]>();
            _DesignTabData = new List<DesignTabInformation>();
            // The project price starts at 0 and collects each tab's price further down.
            _ProjectData = new ProjectData() { ProjectPrice = 0 };

            try
            {
                // ToDictionary throws on repeated element names. The catch then leaves the project
                // fields at their defaults and the version label unchanged.
                var pDictionary = xDocument.Root.Elements("ProjectProperties").Elements().ToDictionary(p => p.Name.LocalName);
                var attribDictionary = xDocument.Root.Elements("ProjectProperties").Attributes().ToDictionary(p => p.Name.LocalName);

                // Child element values are used first. The ProjectProperties attributes are used
                // only when the element is absent or its value is empty.
                _ProjectData.ProjectName = pDictionary.ContainsKey("ProjectName") ? pDictionary["ProjectName"].Value : string.Empty;
                _ProjectData.ProjectNumber = pDictionary.ContainsKey("ProjectNumber") ? pDictionary["ProjectNumber"].Value : string.Empty;

                if (_ProjectData.ProjectName == string.Empty) _ProjectData.ProjectName = attribDictionary.ContainsKey("ProjectName") ? attribDictionary["ProjectName"].Value : string.Empty;
                if (_ProjectData.ProjectNumber == string.Empty) _ProjectData.ProjectNumber = attribDictionary.ContainsKey("ProjectNumber") ? attribDictionary["ProjectNumber"].Value : string.Empty;


                // Only the exact value "Yes" turns the option on.
                _ProjectData.PlaygroundAdventure = (attribDictionary.ContainsKey("PlayGrndAdv") ? attribDictionary["PlayGrndAdv"].Value == "Yes" ? 1 : 0 : 0) == 1;

                // Dealer attributes are read first. Child elements then fill in any field that is
                // still empty.
                if (pDictionary.ContainsKey("DealerInformation"))
                {
                    var pDInfo = pDictionary["DealerInformation"];
                    foreach (XAttribute dInfo in pDInfo.Attributes())
                    {
                        switch (dInfo.Name.LocalName)
                        {
                            case "CompanyName":
                                _ProjectData.CompanyName = dInfo.Value;
                                break;
                            case "SalesContactName":
                                _ProjectData.SalesContactName = dInfo.Value;
                                break;
                        }
                    }
                    var d = pDInfo.Elements().ToDictionary(p => p.Name.LocalName);

                    if (_ProjectData.CompanyName == string.Empty) _ProjectData.CompanyName = d.ContainsKey("CompanyName") ? d["CompanyName"].Value : string.Empty;
                    if (_ProjectData.SalesContactName == string.Empty) _ProjectData.SalesContactName = d.ContainsKey("SalesContactName") ? d["SalesContactName"].Value : string.Empty;
                }

                // A missing GeneralOutput element makes the next line throw, and the catch skips
                // the version label.
                var generalOutput = xDocument.Root.Element("GeneralOutput");
                var parseGeneral = from elem in generalOutput.Elements() select elem;
                var parseGeneralList = parseGeneral.ToList();

                var genOutDictionary = parseGeneralList.ToDictionary(p => p.Name.LocalName);

                if (genOutDictionary.ContainsKey("OutputReports"))
                {
                    var outReports = genOutDictionary["OutputReports"];
                    var outRepElems = from elem in outReports.Elements() select elem;
                    var outRepElemList = outRepElems.ToList();
                    var outRepsDict = outRepElemList.ToDictionary(p => p.Name.LocalName);

                    var outrepAttribs = from attrib in outReports.Attributes() select attrib;
                    var outRepAttribList = outrepAttribs.ToList();
                    var outRepAttribDict = outRepAttribList.ToDictionary(p => p.Name.LocalName);

                    var playDesignerVersion = outRepAttribDict.ContainsKey("PlayDesignerVersion") ? outRepAttribDict["PlayDesignerVersion"] : null;
                    // If the version attribute is missing, this throws. The catch leaves the
                    // version label unchanged, and the tabs use "Unknown".
                    cVer = playDesignerVersion.Value;
                    // The long prefix is shortened to "PM" before it is shown.
                    if (cVer.Contains("PurchaseManager")) cVer = cVer.Replace("PurchaseManager", "PM");
                    this.PDVerLbl.Content = cVer;
                }
            }
            catch
            {
            }

            //Got Project data, now on to design tab data
            try
            {
                // custom drives the Custom badge below. It becomes true only while part numbers
                // are listed for the BOM output.
                bool custom = false;
                bool exportLog = false;
                // exportLog is always false, so design tabs always come from GetDesignTabData.
                if (exportLog)
                {
                    var xelements = from element in xDocument.Root.Elements("DesignTab")
                                    select element;
                    var xElemList = xelements.ToList();
                    foreach (XElement dt in xElemList)
                    {
                        var complete = dt.Elements("ThumbnailImage");
                        if (complete == null) complete = null;
                        if (complete.Count() > 0)
                        {
                            foreach (var attrib in complete.First().Attributes())
                            {
                                switch (attrib.Name.LocalName)
                                {
                                    case "ViewName":
                                        _viewName = attrib.Value;
                                        break;
                                }
                            }
                            var bitArray = from data in complete.Descendants("ByteArray").Attributes()
                                           select data;
                            _byteArrayList.Add(System.Convert.FromBase64String(bitArray.First().Value));
                            SelectedKCDThumnailImage.Source = GraphicsHelper.Converter.ByteToImage(_byteArrayList[this._currentDT]);
                            RenderOptions.SetBitmapScalingMode(SelectedKCDThumnailImage, BitmapScalingMode.HighQuality);
                        }
                        else
                        {
                            Clearthumbnail();
                        }
                        var comp = dt.Elements("StructureProperties");
                        if (comp == null) comp = null;
                        var attribList = from att in comp.Attributes() select att;
                        var dtd = new DesignTabInformation();
                        foreach (var attrib in attribList)
                        {
                            dtd.PostMaterial = "Steel";
                            switch (attrib.Name.ToString())
                            {
                                case "AgeRange":
                                    dtd.AgeRange = attrib.Value;
                                    break;
                                case "StructureNumber":
                                    dtd.StructureNumber = attrib.Value;
                                    break;
                                case "DrawnBy":
                                    dtd.DrawnBy = attrib.Value;
                                    break;
                                case "SystemType":
                                    dtd.SystemType = attrib.Value;
                                    break;
                                case "PlayGrndAdv":
                                    double.TryParse(attrib.Value, out double tempPGA);
                                    dtd.PlaygroundAdvPrice = tempPGA;
                                    break;
                                case "MountingType":
                                    dtd.MountingType = attrib.Value;
                                    break;
                                case "ProductType":
                                    dtd.ProductType = attrib.Value;
                                    break;
                                case "PostMaterial":
                                    dtd.PostMaterial = attrib.Value;
                                    break;
                                case "UseZoneLength":
                                    dtd.UseZoneLength = Math.Round(Convert.ToDouble(attrib.Value), 0).ToString() + " FT";
                                    break;
                                case "UseZoneWidth":

                                    dtd.UseZoneWidth = Math.Round(Convert.ToDouble(attrib.Value), 0).ToString() + " FT";
                                    break;
                                case "ElevatedCount":
                                    dtd.ElevatedCount = attrib.Value;
                                    break;
                                case "AccessibleCount":
                                    dtd.AccessibleCount = attrib.Value;
                                    break;
                                case "RampAccessibleCount":
                                    dtd.RampAccessibleCount = attrib.Value;
                                    break;
                                case "GroundCount":
                                    dtd.GroundCount = attrib.Value;
                                    break;
                                case "TypeCount":
                                    dtd.TypeCount = attrib.Value;
                                    break;
                            }
                        }
                        // A DesignTab without a Header attribute throws here, and the catch ends
                        // the whole tab loop.
                        dtd.Header = dt.Attribute("Header").Value;
                        dtd.PlayDesignerVer = cVer;

                        #region Lock Design
                        double lockValue = 0;
                        string lockDate = string.Empty;


                        var dLock = dt.Elements("DesignLock");
                        if (dLock == null) dLock = null;
                        var lockAttribList = from att in dLock select att;
                        try
                        {
                            dtd.LockState = "Unlocked";
                            if (lockAttribList.Count() != 0)
                            {
                                bool sameStruct = false;
                                bool sameProject = false;
                                string dLockEnc = string.Empty;
                                string dDateEnc = string.Empty;
                                foreach (var attrib in lockAttribList.First().Attributes())
                                {
                                    switch (attrib.Name.LocalName)
                                    {
                                        case "LockValue":
                                            if (attrib.Value != string.Empty)
                                            {
                                                dtd.LockState = "Locked";
                                                dLockEnc = attrib.Value;
                                                var decLockValue = Security.Decrypt(dLockEnc, "LOCK_KEY_PLACEHOLDER");
                                                // The decrypted lock value holds '~'-separated
                                                // parts: price first, then structure number, system
                                                // type, project name and project number, which are
                                                // compared below.
                                                var lockSplit = decLockValue.Split('~');
                                                string encProfESquired = lockSplit[0];

                                                if (encProfESquired != string.Empty) dtd.LockPrice = StringUtilities.ConvertToCurrencyText(Convert.ToDouble(encProfESquired));

                                                if (lockSplit[1].ToString() == dtd.StructureNumber && lockSplit[2].ToString() == dtd.SystemType && lockSplit[3].ToString() == _ProjectData.ProjectName && lockSplit[4].ToString() == _ProjectData.ProjectNumber)
                                                {
                                                    lockValue = Convert.ToDouble(encProfESquired);
                                                    dLockEnc = lockValue.ToString();
                                                    sameProject = true;
                                                }
                                                else
                                                {
                                                }
                                            }
                                            break;
                                        case "LockDate":
                                            if (attrib.Value != string.Empty)
                                            {
                                                dDateEnc = attrib.Value;
                                                lockDate = dDateEnc;
                                                var decLockValue = Security.Decrypt(dDateEnc, "LOCK_KEY_PLACEHOLDER");
                                                var dateSplit = decLockValue.Split('~');
                                                string dat = dateSplit[0];
                                                if (dat != string.Empty) dtd.LockDate = dat;

                                                if (dateSplit[1].ToString() == dtd.StructureNumber && dateSplit[2].ToString() == dtd.SystemType && dateSplit[3].ToString() == _ProjectData.ProjectName && dateSplit[4].ToString() == _ProjectData.ProjectNumber)
                                                {
                                                    lockDate = dat;
                                                    dDateEnc = dat;
                                                    // The current time comes from
                                                    // GALMELIN_Operations.GetSQLServerTime, not the
                                                    // local clock. The lock date is parsed as en-US, and
                                                    // the lock stays valid until LockDuration days after
                                                    // it.
                                                    DateTime now = GALMELIN_Operations.GetSQLServerTime();

                                                    if (lockDate == string.Empty) sameStruct = false;
                                                    else { if (now <= DateTime.Parse(lockDate, CultureInfo.GetCultureInfo("en-us")).AddDays(this._Mainwindow.LockDuration)) sameStruct = true; else sameStruct = false; }
                                                }
                                                else
                                                {
                                                }

                                            }
                                            break;
                                    }
                                    // Re-evaluated after each attribute. A lock needs both a value
                                    // and a date that both match structure, system and project,
                                    // and a date still within the lock duration.
                                    if (dLockEnc == string.Empty || dDateEnc == string.Empty) { dtd.LockState = "Unlocked"; }
                                    else if (dLockEnc != string.Empty && dDateEnc != string.Empty && sameProject != false && sameStruct) { dtd.LockState = "Locked"; }
                                    else if (!(dLockEnc != string.Empty && dDateEnc != string.Empty && sameProject != false) || !sameStruct) { dtd.LockState = "Invalid"; }
                                }
                            }
                        }
                        catch
                        {
                        }
                        #endregion
                        var components = dt.Elements("Component2D");
                        if (components == null) components = null;
                        var originalComponentList = from element in components.Elements() select element;

                        DesignTabDataCounts dtm = new DesignTabDataCounts();
                        try
                        {
                            if (dt.Element("StructureProperties") != null && dt.Element("StructureProperties").Attribute("CollarCount") != null)
                                dtm.CollarCount = Convert.ToInt32(dt.Element("StructureProperties").Attribute("CollarCount").Value);
                            if (dt.Element("StructureProperties") != null && dt.Element("StructureProperties").Attribute("CollarCountR35") != null)
                                dtm.CollarCountR35 = dt.Element("StructureProperties").Attribute("CollarCountR35") != null ? Convert.ToInt32(dt.Element("StructureProperties").Attribute("CollarCountR35").Value) : 0;
                            if (dt.Element("StructureProperties") != null && dt.Element("StructureProperties").Attribute("DTD_HW2_Count") != null)
                                dtm.DTD_HW2_Count = Convert.ToInt32(dt.Element("StructureProperties").Attribute("DTD_HW2_Count").Value);
                            if (dt.Element("StructureProperties") != null && dt.Element("StructureProperties").Attribute("DTD_HW3_Count") != null)
                                dtm.DTD_HW3_Count = Convert.ToInt32(dt.Element("StructureProperties").Attribute("DTD_HW3_Count").Value);
                            if (dt.Element("StructureProperties") != null && dt.Element("StructureProperties").Attribute("ETE_HW_Count") != null)
                                dtm.ETE_HW_Count = Convert.ToInt32(dt.Element("StructureProperties").Attribute("ETE_HW_Count").Value);
                            if (dt.Element("StructureProperties") != null && dt.Element("StructureProperties").Attribute("EHW") != null)
                            {
                                dtm.EHW = Convert.ToInt32(dt.Element("StructureProperties").Attribute("EHW").Value);
                            }
                            if (dt.Element("StructureProperties") != null && dt.Element("StructureProperties").Attribute("EHW_Override") != null)
                                dtm.EHW_Override = Convert.ToInt32(dt.Element("StructureProperties").Attribute("EHW_Override").Value);
                            if (dt.Element("StructureProperties") != null && dt.Element("StructureProperties").Attribute("SystemType") != null)
                                dtm.SystemType = dt.Element("StructureProperties").Attribute("SystemType").Value;
                            if (dt.Element("ColorCounts") != null && dt.Element("ColorCounts").Attribute("Powdercoat_Colors") != null)
                                dtm.Powdercoat_Colors = Convert.ToInt32(dt.Element("ColorCounts").Attribute("Powdercoat_Colors").Value);
                            if (dt.Element("ColorCounts") != null && dt.Element("ColorCounts").Attribute("PlayTuff_Colors") != null)
                                dtm.PlayTuff_Colors = Convert.ToInt32(dt.Element("ColorCounts").Attribute("PlayTuff_Colors").Value);
                        }
                        catch (Exception dex)
                        {
                            Console.WriteLine(dex.Message);
                        }
                        _DesignTabCountsList.Add(dtm);

                        #region Counts

                        #region Collars
                        double overridePrice = 0;
                        double priceToUsePerCollar = 99999;

                        // The collar price depends on the system type. Types other than the four
                        // listed keep the 99999 starting value.
                        double R35CollarPrice = Utilities.Utilities.GetPriceForPart(this._Mainwindow, "HS-1004-R35");
                        if (dtm.SystemType == "R5" || dtm.SystemType == "RH5")
                            priceToUsePerCollar = Utilities.Utilities.GetPriceForPart(this._Mainwindow, "HS-1004-R");
                        else if (dtm.SystemType == "R35" || dtm.SystemType == "RH3")
                            priceToUsePerCollar = R35CollarPrice;

                        string uprice_Collar = StringUtilities.ConvertToCurrencyText(priceToUsePerCollar);
                        string price_Collar = StringUtilities.ConvertToCurrencyText(priceToUsePerCollar * dtm.CollarCount);
                        string uprice_R35Collar = StringUtilities.ConvertToCurrencyText(R35CollarPrice);
                        string price_R35Collar = StringUtilities.ConvertToCurrencyText(R35CollarPrice * dtm.CollarCountR35);
                        // overridePrice totals collars, hardware and colour surcharges for this
                        // tab and is added to the project price at the end of the loop.
                        overridePrice += priceToUsePerCollar * dtm.CollarCount + R35CollarPrice * dtm.CollarCountR35;
                        #endregion

                        #region DTD_HW2
                        double priceofDTD_HW2 = Utilities.Utilities.GetPriceForPart(this._Mainwindow, "HS-1100-2");
                        string uprice_HW2 = StringUtilities.ConvertToCurrencyText(priceofDTD_HW2);
                        string price_HW2 = StringUtilities.ConvertToCurrencyText(priceofDTD_HW2 * dtm.DTD_HW2_Count);
                        overridePrice += priceofDTD_HW2 * dtm.DTD_HW2_Count;
                        #endregion

                        #region DTD_HW3
                        double priceofDTD_HW3 = Utilities.Utilities.GetPriceForPart(this._Mainwindow, "HS-1100-3");
                        string uprice_HW3 = StringUtilities.ConvertToCurrencyText(priceofDTD_HW3);
                        string price_HW3 = StringUtilities.ConvertToCurrencyText(priceofDTD_HW3 * dtm.DTD_HW3_Count);
                        overridePrice += priceofDTD_HW3 * dtm.DTD_HW3_Count;
                        #endregion

                        #region ETE_HW
                        double priceofETE_HW = Utilities.Utilities.GetPriceForPart(this._Mainwindow, "1236-H2");
                        string uprice_ETE_HW = StringUtilities.ConvertToCurrencyText(priceofETE_HW);
                        string price_ETE_HW = StringUtilities.ConvertToCurrencyText(priceofETE_HW * dtm.ETE_HW_Count);
                        overridePrice += priceofETE_HW * dtm.ETE_HW_Count;
                        #endregion

                        #region EHW

                        double priceofEHW = 99999;
                        if (dtm.SystemType == "R5") priceofEHW = Utilities.Utilities.GetPriceForPart(this._Mainwindow, "HS-1007-R5");
                        else if (dtm.SystemType == "R35") priceofEHW = Utilities.Utilities.GetPriceForPart(this._Mainwindow, "HS-1007-R35");
                        else if (dtm.SystemType == "RH3" || dtm.SystemType == "RH5") priceofEHW = Utilities.Utilities.GetPriceForPart(this._Mainwindow, "HS-1007-RH");
                        else if (dtm.SystemType == "RV5") priceofEHW = Utilities.Utilities.GetPriceForPart(this._Mainwindow, "HS-1007-RV");
                        string uprice_EHW = StringUtilities.ConvertToCurrencyText(priceofEHW);
                        string price_EHW = StringUtilities.ConvertToCurrencyText(priceofEHW * dtm.EHW);
                        overridePrice += priceofEHW * dtm.EHW;
                        #endregion

                        #region DT_Counts
                        string dt_Counts = string.Format("Collar Count:\t\t{0}\t(Price: {1}\tAdj. Price: {2})\n", dtm.CollarCount, uprice_Collar, price_Collar);
                        dt_Counts = string.Format("R35 Collar Count:\t\t{0}\t(Price: {1}\tAdj. Price: {2})\n", dtm.CollarCountR35, uprice_R35Collar, price_R35Collar);
                        dt_Counts += string.Format("DTD_HW2_Count:\t\t{0}\t(Price: {1}\tAdj. Price: {2})\n", dtm.DTD_HW2_Count, uprice_HW2, price_HW2);
                        dt_Counts += string.Format("DTD_HW3_Count:\t\t{0}\t(Price: {1}\tAdj. Price: {2})\n", dtm.DTD_HW3_Count, uprice_HW3, price_HW3);

                        dt_Counts += string.Format("ETE_HW_Count:\t\t{0}\t(Price: {1}\tAdj. Price: {2})\n", dtm.ETE_HW_Count, uprice_ETE_HW, price_ETE_HW);
                        dt_Counts += string.Format("EHW:\t\t\t{0}\t(Price: {1}\tAdj. Price: {2})\n", dtm.EHW, uprice_EHW, price_EHW);
                        dt_Counts += string.Format("EHW_Override:\t\t{0}\t(Price: {1}\tAdj. Price: {2})\n", dtm.EHW_Override, uprice_EHW, priceofEHW * dtm.EHW_Override);
                        // More than four powder-coat colours, or more than two PlayTuff_Colors,
                        // adds the surcharge from the price table.
                        if (dtm.Powdercoat_Colors > 4)
                        {
                            dt_Counts += string.Format("Powdercoat Colors: \t{0}\t(Surcharge: $200)\n", dtm.Powdercoat_Colors);
                            overridePrice += _PurchaseManagerWindow.GetPriceTableValueForPartNumber("SC_Powdercoat");
                        }
                        else
                        {
                            dt_Counts += string.Format("Powdercoat Colors: \t{0}\n", dtm.Powdercoat_Colors);
                        }

                        if (dtm.PlayTuff_Colors > 2)
                        {
                            dt_Counts += string.Format("PlayTuff Colors: \t\t{0}\t(Surcharge: $200)", dtm.PlayTuff_Colors);
                            overridePrice += _PurchaseManagerWindow.GetPriceTableValueForPartNumber("SC_PlayTuff");
                        }
                        else
                        {
                            dt_Counts += string.Format("PlayTuff Colors: \t\t{0}", dtm.PlayTuff_Colors);

                        }

                        #endregion

                        #endregion

                        _ProjectData.ProjectPrice += overridePrice;
                        _DesignTabData.Add(dtd);
                    }
                }
                else
                {
                    // If GetDesignTabData throws, _DesignTabData stays the empty list created
                    // above, and the catch skips the panel update.
                    _DesignTabData = GetDesignTabData(xDocument);

                    foreach (var dt in this._DesignTabData)
                    {
                        // The project price is the sum of the tab prices parsed from each tab's
                        // formatted price.
                        _ProjectData.ProjectPrice += dt.CurrentPriceValue;
                    }

                    bool outDebug = false;
                    if (outDebug)
                    {
                        string output = "BOM List\n--------------------------------------------------------------------\n";
                        foreach (DesignTabInformation dt in _DesignTabData)
                        {
                            _ProjectData.ProjectPrice += dt.CurrentPriceValue;
                            output += dt.StructureNumber + " - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n";
                            foreach (var tag in dt.DesignTabComponentList)
                            {
                                double price = Utilities.Utilities.GetPriceForPart(this._Mainwindow, tag.Value.PartNumber);
                                output += string.Format("[{0}] {1} {2}\n", tag.Value.PartNumber, tag.Value.ComponentName, price);
                                if (tag.Value.PartNumber.ToUpper().Contains("CUST"))
                                {
                                    custom = true;
                                }
                            }
                        }
                        ScrollerMsgBox smb = new ScrollerMsgBox("BOM List", output, "Courier New", Brushes.WhiteSmoke, 800, 600);
                        smb.ShowDialog();
                    }
                }

                // A part number containing CUST, in any letter case, marks the design as custom.
                // The badge then shows Yes in bold white on red.
                if (custom)
                {
                    this.CustomTb.Content = "Yes";
                    this.CustomTb.Background = Brushes.Red;
                    this.CustomTb.Foreground = Brushes.White;
                    this.CustomTb.FontWeight = FontWeights.Bold;
                }
                else
                {
                    this.CustomTb.Content = "No";
                    this.CustomTb.Background = Brushes.Transparent;
                    this.CustomTb.Foreground = Brushes.Black;
                    this.CustomTb.FontWeight = FontWeights.Normal;
                }

                // With zero tabs this throws, so the catch skips the lines below and the panel and
                // navigation keep their previous state.
                this.UpdateDesignTabInfo();

                // Navigation is enabled only when there is more than one tab to step through.
                if (this._DesignTabData.Count() > 1)
                {
                    ThumbnailNavButtons.IsEnabled = true;
                    ThumbnailNavButtons.Opacity = 1;
                }
                else
                {
                    ThumbnailNavButtons.IsEnabled = false;
                    ThumbnailNavButtons.Opacity = 0.4;
                }

                DesignTabInfo.Visibility = Visibility.Visible;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns each DesignTab element into a DesignTabInformation: structure properties, lock,
        /// thumbnail, colour scheme, price overrides, components, border timbers, counts and
        /// finally the priced totals. Only the count reading and the flag colour parsing have their
        /// own try blocks. Other failures leave the method, and Open's catch then drops every tab.
        /// </summary>
        private List<DesignTabInformation> GetDesignTabData(XDocument xDocument)
        {
            string cVer = "Unknown";
            List<DesignTabInformation> designTabs = new List<DesignTabInformation>();
            // Same as Elements("DesignTab"), in document order.
            var designTabElements = (from elem in xDocument.Root.Elements()
                                     where elem.Name == "DesignTab"
                                     select elem).ToList();
            int tabIndex = 0;

            // A missing GeneralOutput element, or an OutputReports element without a version
            // attribute, throws here and ends the load.
            var generalOutput = xDocument.Root.Element("GeneralOutput");
            var genOutDictionary = (from elem in generalOutput.Elements() select elem).ToList().ToDictionary(p => p.Name.LocalName);
            if (genOutDictionary.ContainsKey("OutputReports"))
            {
                var outReports = genOutDictionary["OutputReports"];
                var outRepsDict = (from elem in outReports.Elements() select elem).ToList().ToDictionary(p => p.Name.LocalName);
                var outRepAttribDict = (from attrib in outReports.Attributes() select attrib).ToList().ToDictionary(p => p.Name.LocalName);
                var playDesignerVersion = outRepAttribDict.ContainsKey("PlayDesignerVersion") ? outRepAttribDict["PlayDesignerVersion"] : null;
                cVer = playDesignerVersion.Value;
            }

            foreach (XElement designTab in designTabElements)
            {
                var dtd = new DesignTabInformation();
                var tabChildren = (from elem in designTab.Elements() select elem).ToList();
                // Child elements are read by position. The first child of each DesignTab must be
                // StructureProperties and the second DesignLock, or the wrong attributes are read.
                var structAttribs = tabChildren[0].Attributes().ToList();
                var structProps = new Dictionary<string, string>();
                foreach (XAttribute attrib in structAttribs)
                {
                    // Keys use Name.ToString(), so a namespaced attribute would be stored as
                    // "{namespace}name" and would not be found by the plain keys below.
                    structProps.Add(attrib.Name.ToString(), attrib.Value);
                }
                // DrawnBy is optional and shows "---" when absent.
                if (!structProps.ContainsKey("DrawnBy")) structProps.Add("DrawnBy", "---");
                var lockAttribs = tabChildren[1].Attributes().ToList();

                // Every tab gets the version read from GeneralOutput, or "Unknown" when there is
                // no OutputReports element.
                dtd.PlayDesignerVer = cVer;
                // These indexers throw KeyNotFoundException when an attribute is absent. The
                // exception ends the whole load and is swallowed by the catch in Open.
                dtd.AgeRange = structProps["AgeRange"];
                dtd.PostMaterial = structProps["PostMaterial"];
                // Unparsable text leaves the price at 0, so no sign component is added later.
                if (structProps.ContainsKey("PlayGrndAdv"))
                {
                    double.TryParse(structProps["PlayGrndAdv"], out double pgaPrice);
                    dtd.PlaygroundAdvPrice = pgaPrice;
                }
                dtd.StructureNumber = structProps["StructureNumber"];
                dtd.DrawnBy = structProps["DrawnBy"];
                dtd.SystemType = structProps["SystemType"];
                dtd.ProductType = structProps["ProductType"];
                // Non-structure products always show SystemType "None", whatever the file stores.
                if (dtd.ProductType.ToUpper() != "STRUCTURE") dtd.SystemType = "None";
                dtd.MountingType = structProps["MountingType"];

                // Use zones are rounded up to whole feet before display. For example, 12.2 becomes
                // 13, shown as "13' x 27'" and "13 FT"; the later Math.Round does not change a
                // value that is already whole.
                double useZoneWidth = Math.Ceiling(Convert.ToDouble(structProps["UseZoneWidth"]));
                double useZoneLength = Math.Ceiling(Convert.ToDouble(structProps["UseZoneLength"]));
                dtd.UseZone = string.Format("{0}' x {1}'", useZoneWidth, useZoneLength);
                dtd.UseZoneLength = Math.Round(useZoneLength, 0).ToString() + " FT";
                dtd.UseZoneWidth = Math.Round(useZoneWidth, 0).ToString() + " FT";
                // The counts are kept as the stored text and are not parsed here.
                dtd.ElevatedCount = structProps["ElevatedCount"];
                dtd.AccessibleCount = structProps["AccessibleCount"];
                dtd.RampAccessibleCount = structProps["RampAccessibleCount"];
                dtd.GroundCount = structProps["GroundCount"];
                dtd.TypeCount = structProps["TypeCount"];

                #region Lock Design
                string lockPrice = string.Empty;
                string lockDate = string.Empty;
                // The lock is read from the first DesignLock attribute only, and the date from the
                // second if it exists. A tab without a lock value keeps the default LockState and
                // lock fields.
                if (lockAttribs[0].Value.ToString() != "")
                {
                    // The lock key is itself decrypted first and then used to decrypt both lock
                    // fields. Each decrypted field is split on '~', with the value in part 0.
                    string lockKey = Security.Decrypt("ENCRYPTED_LOCK_PASSWORD_PLACEHOLDER", PDU.Instance.Salt + "inc");
                    // Only part 0 of the decrypted value, the price, is read here.
                    var lockSplit = Security.Decrypt(lockAttribs[0].Value, lockKey).Split('~');
                    string priceText = lockSplit[0];
                    // An empty price part is shown as the currency text for 0.
                    lockPrice = priceText != string.Empty ? StringUtilities.ConvertToCurrencyText(Convert.ToDouble(priceText)) : StringUtilities.ConvertToCurrencyText(0);

                    string dateEnc = string.Empty;
                    // The date sits in the second DesignLock attribute when there is one.
                    if (lockAttribs.Count > 1) dateEnc = lockAttribs[1].Value;
                    if (dateEnc != string.Empty)
                    {
                        var dateSplit = Security.Decrypt(dateEnc, lockKey).Split('~');
                        lockDate = dateSplit[0];
                    }
                    else lockDate = string.Empty;

                    if (lockDate != string.Empty && lockPrice != string.Empty)
                    {
                        dtd.DesignLock = true;
                        dtd.LockState = "Locked";
                        dtd.LockDate = lockDate;
                        dtd.LockPrice = lockPrice;
                    }
                    else
                    {
                        // Here DesignLock is set to false, and the lock date and price keep their
                        // defaults.
                        dtd.DesignLock = false;
                        dtd.LockState = "Unlocked";
                    }
                }
                #endregion

                // The structure name is the first attribute of the DesignTab element, whatever its
                // name.
                dtd.StructureName = designTab.Attributes().First() != null ? designTab.Attributes().First().Value.ToString() : "";

                #region Thumbnail
                var thumbnails = designTab.Elements("ThumbnailImage");
                if (thumbnails.Count() > 0)
                {
                    var byteArrayAttribs = from data in thumbnails.Descendants("ByteArray").Attributes() select data;
                    // Invalid base64 text throws FormatException, which ends the load.
                    dtd.ByteArray = System.Convert.FromBase64String(byteArrayAttribs.First().Value);
                    dtd.StructureImage.Source = GraphicsHelper.Converter.ByteToImage(dtd.ByteArray);
                    RenderOptions.SetBitmapScalingMode(dtd.StructureImage, BitmapScalingMode.HighQuality);
                    // The bytes are decoded a second time for the navigation list, separately from
                    // dtd.ByteArray.
                    _byteArrayList.Add(System.Convert.FromBase64String(byteArrayAttribs.First().Value));
                    // Shows the thumbnail at _currentDT during the load. Because the selection
                    // handler sets _currentDT to 0, the first tab's image is the one left on
                    // screen.
                    SelectedKCDThumnailImage.Source = GraphicsHelper.Converter.ByteToImage(_byteArrayList[this._currentDT]);
                    RenderOptions.SetBitmapScalingMode(SelectedKCDThumnailImage, BitmapScalingMode.HighQuality);
                }
                else
                {
                    Clearthumbnail();
                }
                tabIndex++;
                #endregion

                #region Color Scheme
                var colorSchemes = from colorsetting in designTab.Elements()
                                   where colorsetting.Name == "ColorScheme"
                                   select colorsetting;
                // The prefix is taken from the first attribute and the colour from the last. When
                // a prefix repeats, the first one is kept.
                foreach (XElement colorSetting in colorSchemes.Elements())
                {
                    string prefix = colorSetting.Attributes().First().Value;
                    string colorValue = colorSetting.Attributes().Last().Value;
                    ColorableItem item = new ColorableItem() { Prefix = prefix, ColorValue = colorValue };
                    if (!dtd.DesignTabColorScheme.ContainsKey(prefix)) dtd.DesignTabColorScheme.Add(prefix, item);
                }
                #endregion

                // Deferred query. The accessory lookup below searches it again for each component.
                var componentElements = from comp2d in designTab.Elements()
                                        where comp2d.Name == "Component2D"
                                        select comp2d;

                #region Price Overrides
                string total = "0";
                string costPercent = "0";
                string costCode = string.Empty;
                // Elements never returns null, so the tests that matter are the Count checks
                // below.
                var priceOverrides = designTab.Elements("PriceOverrides");
                // Override totals come in two layouts. With more than one attribute, each
                // attribute is encrypted on its own. With a single attribute, the decrypted text
                // is a '|'-separated list whose parts are decrypted again, with total, percent and
                // code at indices 2, 3 and 4.
                if (priceOverrides != null && priceOverrides.Elements("LineItem") != null)
                {
                    if (priceOverrides.Elements().Count() > 0)
                    {
                        // priceOverrides is a sequence, so these are the attributes of every
                        // PriceOverrides element together, and the layout test counts all of them.
                        foreach (XAttribute att in priceOverrides.Attributes())
                        {
                            if (priceOverrides.Attributes().Count() > 1)
                            {
                                switch (att.Name.ToString())
                                {
                                    case "Total":
                                        total = Security.Decrypt(att.Value, "OVERRIDE_KEY_PLACEHOLDER");
                                        break;
                                    case "CostPercent":
                                        costPercent = Security.Decrypt(att.Value, "OVERRIDE_KEY_PLACEHOLDER");
                                        break;
                                    case "CostCode":
                                        costCode = Security.Decrypt(att.Value, "OVERRIDE_KEY_PLACEHOLDER");
                                        break;
                                }
                            }
                            else
                            {
                                var encParts = Security.Decrypt(att.Value, "OVERRIDE_KEY_PLACEHOLDER").Split('|').ToList();
                                var decParts = new List<string>();
                                foreach (string part in encParts)
                                {
                                    decParts.Add(Security.Decrypt(part, "OVERRIDE_KEY_PLACEHOLDER"));
                                }
                                total = decParts[2];
                                costPercent = decParts[3];
                                costCode = decParts[4];
                            }
                        }

                        List<PricingOverride> overrideLog = new List<PricingOverride>() { new PricingOverride() };
                        bool checkOverrideLog = false;
                        // checkOverrideLog is always false, so neither the database comparison nor
                        // the discrepancy prompts below run.
                        if (checkOverrideLog)
                        {
                            overrideLog = GALMELIN_Quavivan.GetPricingOverrideLog();
                            while (overrideLog == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                overrideLog = GALMELIN_Quavivan.GetPricingOverrideLog();
                            }
                            string dbCostPercent = "0";
                            if (overrideLog.Count > 0 && overrideLog[0] != null) dbCostPercent = overrideLog[0].CostPercent.ToString();
                            else
                            {
                                overrideLog = new List<PricingOverride>() { new PricingOverride() };
                            }
                            if (costPercent != dbCostPercent) costPercent = dbCostPercent;
                        }

                        // Counts line items so that the override list is created at the first one.
                        int lineIndex = 0;
                        foreach (XElement lineItem in priceOverrides.Elements("LineItem"))
                        {
                            // DesignTab receives the element name, which is "LineItem" for every
                            // entry in this loop.
                            PricingOverride po = new PricingOverride() { DesignTab = lineItem.Name.ToString() };
                            string description = string.Empty;
                            string overrideValue = string.Empty;
                            string percent = string.Empty;
                            // A line item whose first attribute is named Data uses the packed '|'
                            // layout (description, override and percent at indices 2, 3 and 4).
                            // Otherwise each field has its own encrypted attribute.
                            if (lineItem.Attributes().First().Name == "Data")
                            {
                                XAttribute data = lineItem.Attributes().First();
                                var encParts = Security.Decrypt(data.Value, "OVERRIDE_KEY_PLACEHOLDER").Split('|').ToList();
                                var decParts = new List<string>();
                                foreach (string part in encParts)
                                {
                                    decParts.Add(Security.Decrypt(part, "OVERRIDE_KEY_PLACEHOLDER"));
                                }
                                description = decParts[2];
                                overrideValue = decParts[3];
                                percent = decParts[4];
                            }
                            else
                            {
                                // Each field is decrypted only when its attribute exists. A
                                // missing attribute leaves the field empty, and the raw-value
                                // rules below then apply.
                                if (lineItem.Attribute("Description") != null) description = Security.Decrypt(lineItem.Attribute("Description").Value, "OVERRIDE_KEY_PLACEHOLDER");
                                if (lineItem.Attribute("Override") != null) overrideValue = Security.Decrypt(lineItem.Attribute("Override").Value, "OVERRIDE_KEY_PLACEHOLDER");
                                if (lineItem.Attribute("Percent") != null) percent = Security.Decrypt(lineItem.Attribute("Percent").Value, "OVERRIDE_KEY_PLACEHOLDER");
                            }

                            // When decryption yields an empty string, the raw attribute text is
                            // used instead. For Override and Percent that raw text must parse as a
                            // number or Convert throws.
                            if (description == string.Empty && lineItem.Attribute("Description") != null) po.Description = lineItem.Attribute("Description").Value;
                            else po.Description = description;

                            // When the decrypted override is empty, the raw Override attribute
                            // must be present, or this line throws.
                            if (overrideValue == string.Empty) po.Override = Convert.ToDouble(lineItem.Attribute("Override").Value);
                            else
                            {
                                po.Override = Convert.ToDouble(overrideValue);
                                if (checkOverrideLog)
                                {
                                    double dbOverride = 0;
                                    try
                                    {
                                        if (!(overrideLog.Count < lineIndex - 1)) dbOverride = overrideLog[lineIndex].Override;
                                    }
                                    catch
                                    {
                                    }
                                    if (po.Override != dbOverride)
                                    {
                                        string question = "The Price Override in the KCD does not match the database. Update Price override with the value listing in the database?";
                                        MessageBoxResult answer = MessageBox.Show(question, "Price Override Discrepancy", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                        if (answer == MessageBoxResult.Yes)
                                        {
                                            MessageBox.Show(string.Format("The pricing override in the KCD file does not match the pricing override logged in the database. Setting the override amount from {0} to {1}", overrideValue, dbOverride));
                                            po.Override = dbOverride;
                                        }
                                    }
                                }
                            }

                            // Same fallback as Override: an empty decrypted percent needs a raw
                            // Percent attribute that parses as a number.
                            if (percent == string.Empty) po.Percent = Convert.ToDouble(lineItem.Attribute("Percent").Value);
                            else po.Percent = Convert.ToDouble(percent);

                            // The list is created at the first line item. A tab without line items
                            // keeps the PricingOverrides list that DT_Counts starts with.
                            if (lineIndex == 0) dtd.DT_Counts.PricingOverrides = new List<PricingOverride>();
                            dtd.DT_Counts.PricingOverrides.Add(po);
                            lineIndex++;
                        }
                    }
                }
                #endregion

                #region Components
                // Library files are looked up under the local application data folder.
                string libraryPath = PDU.Instance.LocalApplicationDataPath + "\\PlayDesigner\\SUPPORT\\LIBRARY\\";
                foreach (XElement compElement in componentElements)
                {
                    // FileName, ActiveMount, DesignHeight, ID, PartNumber and AccessoryLocations
                    // are read without null checks, so a component missing any of them throws and
                    // ends the load.
                    string fileName = compElement.Element("FileName").Value;
                    string revision = "0";
                    // The library copy supplies revision, family, footings and post locations. If
                    // the library file is missing, libraryComponent is null and the library
                    // values are skipped.
                    Component2D libraryComponent = Utilities.Utilities.LoadComponent2D(fileName, libraryPath);
                    // Revision stays "0" when the library file cannot be loaded.
                    if (libraryComponent != null) revision = libraryComponent.Revision;
                    string family = ComponentDataDictionary.Instance.ContainsKey(fileName) ? ComponentDataDictionary.Instance[fileName].Family : string.Empty;
                    string activeMountText = compElement.Element("ActiveMount").Value;
                    // Convert.ToInt32 parses the text, so a height such as "60.5" throws.
                    int designHeight = Convert.ToInt32(compElement.Element("DesignHeight").Value.ToString());
                    int qtyOverride = compElement.Element("QtyOverride") != null ? Convert.ToInt32(compElement.Element("QtyOverride").Value.ToString()) : 0;
                    Guid componentId = new Guid(compElement.Element("ID").Value);
                    string flag = compElement.Element("Flag") != null ? compElement.Element("Flag").Value : string.Empty;
                    string flagColor = compElement.Element("FlagColor") != null ? compElement.Element("FlagColor").Value : string.Empty;
                    // A missing NEPIPBOX element counts as "0", which sets neither box flag.
                    string nepipBox = compElement.Element("NEPIPBOX") != null ? compElement.Element("NEPIPBOX").Value : "0";

                    // Text other than the three known values leaves NONE. ToUpper makes the match
                    // case-insensitive.
                    ActiveMountEnum activeMount = ActiveMountEnum.NONE;
                    switch (activeMountText.ToUpper())
                    {
                        case "IN_GROUND":
                            activeMount = ActiveMountEnum.IN_GROUND;
                            break;
                        case "SURFACE_MOUNT":
                            activeMount = ActiveMountEnum.SURFACE_MOUNT;
                            break;
                        case "NONE":
                            activeMount = ActiveMountEnum.NONE;
                            break;
                    }

                    string partNumber = compElement.Element("PartNumber").Value.ToString();
                    // The replacement log is applied after the library load, so the revision and
                    // footings come from the old file name while the component is stored under the
                    // new one.
                    if (_Mainwindow.ReplacementLogXML.ContainsKey(fileName)) fileName = _Mainwindow.ReplacementLogXML[fileName].NewFileName;

                    // Surface-mount hardware needs the library copy, because the footings come
                    // from it.
                    if (activeMount == ActiveMountEnum.SURFACE_MOUNT && libraryComponent != null)
                    {
                        // Surface-mount hardware is collected for every non-post family. For posts
                        // it is collected only for "-SM" files or a MountingType of "Any".
                        if (!libraryComponent.Family.Contains("Posts") || libraryComponent.Family.Contains("Posts") && (libraryComponent.FileName.Contains("-SM") || libraryComponent.MountingType == "Any"))
                        {
                            var mounts = new Dictionary<string, SurfaceMountType>();
                            foreach (FootingPoint footing in libraryComponent.FootingPoints)
                            {
                                SurfaceMountType mount = new SurfaceMountType()
                                {
                                    PartNumber = footing.SM_PartNumber,
                                    SystemType = libraryComponent.SystemType,
                                    Description = footing.SM_Description,
                                    Dependents = new Dictionary<Guid, string>() { { libraryComponent.ID, libraryComponent.ComponentName } }
                                };
                                mount.Quantity = Convert.ToInt32(footing.SM_Qty);
                                // Only EFO and EFR footings seed Qty. Other footing types start at
                                // Qty 0, and Quantity is reset from Qty further down.
                                if (footing.FootingType == "EFO" || footing.FootingType == "EFR") mount.Qty = mount.Quantity;
                                // A footing with no quantity still counts as one mount unless its
                                // part number is "None".
                                if (mount.Quantity == 0 && mount.PartNumber != "None") mount.Quantity = 1;
                                if (!mounts.ContainsKey(mount.PartNumber)) mounts.Add(footing.SM_PartNumber, mount);
                                else
                                {
                                    // For example, two EFO footings that share part P, each with
                                    // SM_Qty 2: the first adds Qty 2, and the second raises it to
                                    // 4.
                                    mounts[footing.SM_PartNumber].Qty += mount.Quantity;
                                    if (!mounts[footing.SM_PartNumber].Dependents.ContainsKey(libraryComponent.ID))
                                        mounts[footing.SM_PartNumber].Dependents.Add(libraryComponent.ID, libraryComponent.ComponentName);
                                }
                            }

                            // This dictionary belongs to the tab, so it gathers mounts from every
                            // component in the tab.
                            var surfaceMounts = dtd.DT_Counts.SurfaceMountDictionary;
                            foreach (var kvp in mounts)
                            {
                                // "None" footings are never added to the design tab's
                                // surface-mount totals.
                                if (kvp.Key.ToString() == "None") continue;

                                // Quantity is overwritten with the accumulated Qty, so for
                                // non-EFO/EFR footings the first occurrence adds 0 and only
                                // repeats add their quantity.
                                kvp.Value.Quantity = (int)kvp.Value.Qty;
                                // Only the first dependent of each per-component entry is copied
                                // into the tab-wide entry.
                                var firstDependent = kvp.Value.Dependents.First();
                                if (!surfaceMounts.ContainsKey(kvp.Key))
                                {
                                    surfaceMounts.Add(kvp.Key, kvp.Value);
                                    if (!surfaceMounts[kvp.Key].Dependents.ContainsKey(firstDependent.Key))
                                        surfaceMounts[kvp.Key].Dependents.Add(firstDependent.Key, firstDependent.Value);
                                }
                                else surfaceMounts[kvp.Key].Qty += kvp.Value.Qty;

                                if (!surfaceMounts[kvp.Key].Dependents.ContainsKey(firstDependent.Key))
                                    surfaceMounts[kvp.Key].Dependents.Add(firstDependent.Key, firstDependent.Value);
                            }
                        }
                    }

                    // The saved component keeps its own ID, file name, flag, part number, height,
                    // quantity override and mount. Footings and post locations come from the
                    // library copy, or are empty lists when it is missing.
                    Component2D cmpToInclude = new Component2D()
                    {
                        ID = componentId,
                        FileName = fileName,
                        Flag = flag,
                        Revision = revision,
                        PartNumber = partNumber,
                        DesignHeight = designHeight,
                        QtyOverride = qtyOverride,
                        ActiveMount = activeMount,
                        FootingPoints = libraryComponent != null && libraryComponent.FootingPoints != null ? libraryComponent.FootingPoints : new List<FootingPoint>(),
                        PostLocations = libraryComponent != null && libraryComponent.PostLocations != null ? libraryComponent.PostLocations : new List<PostInformation>()
                    };

                    // Values other than "4" and "6" leave both flags at their defaults.
                    if (nepipBox != "0")
                    {
                        if (nepipBox == "4")
                        {
                            cmpToInclude.NEPIPBOX4 = true;
                            cmpToInclude.NEPIPBOX6 = false;
                        }
                        else if (nepipBox == "6")
                        {
                            cmpToInclude.NEPIPBOX4 = false;
                            cmpToInclude.NEPIPBOX6 = true;
                        }
                    }

                    if (flagColor != string.Empty)
                    {
                        try
                        {
                            // Text that GetBrushFromHexString cannot parse falls back to black.
                            cmpToInclude.FlagColor = GraphicsHelper.Converter.GetBrushFromHexString(flagColor);
                        }
                        catch
                        {
                            cmpToInclude.FlagColor = Brushes.Black;
                        }
                    }

                    XElement postLocations = compElement.Element("PostLocations");
                    if (postLocations != null)
                    {
                        // Post IDs are read in file order so that they line up with the library
                        // posts by position.
                        var postIds = new List<Guid>();
                        foreach (XElement postInfo in postLocations.Elements("PostInformation"))
                        {
                            postIds.Add(new Guid(postInfo.Element("PostID").Value));
                        }
                        // Saved post IDs are applied by position, and only when their count equals
                        // the library's post count. Otherwise the library IDs are kept.
                        if (postIds.Count == cmpToInclude.PostLocations.Count)
                        {
                            var posts = new List<PostInformation>();
                            for (int i = 0; i < cmpToInclude.PostLocations.Count; i++)
                            {
                                PostInformation post = cmpToInclude.PostLocations[i];
                                post.PostID = postIds[i];
                                posts.Add(post);
                            }
                            cmpToInclude.PostLocations = posts;
                        }
                    }

                    // Part numbers ending in "-NT" are kept as saved. Any other part number is
                    // replaced with the current dictionary part number. A file name missing from
                    // the dictionary shows a message and the component is skipped.
                    if (ComponentDataDictionary.Instance.ContainsKey(fileName) && partNumber.Substring(partNumber.Length - 3, 3) != "-NT") cmpToInclude.PartNumber = ComponentDataDictionary.Instance[fileName].Partnumber;
                    else if (ComponentDataDictionary.Instance.ContainsKey(fileName) && partNumber.Substring(partNumber.Length - 3, 3) == "-NT") cmpToInclude.PartNumber = partNumber;
                    else
                    {
                        // The message box appears during the load, once for each such component.
                        // continue skips the accessory and colour steps, so the component is left
                        // out. A part number shorter than three characters makes the Substring
                        // checks above throw instead, which ends the load.
                        MessageBox.Show(string.Format("Cannot find the file: {0}. This KCD file contains invalid or discontinued files.", fileName));
                        continue;
                    }

                    // Only the first accessory is linked, and only when a component with that ID
                    // exists in the same tab.
                    var accessories = compElement.Element("AccessoryLocations").Elements();
                    if (accessories.Count() > 0)
                    {
                        string PostCapID = accessories.First().Value;
                        var postCaps = from cap in componentElements
                                       where cap.Element("ID").Value == PostCapID
                                       select cap;
                        if (postCaps.Count() > 0)
                            cmpToInclude.AccessoryLocations = new List<AccessoryInformation>() { new AccessoryInformation() { AccessoryID = new Guid(postCaps.First().Element("ID").Value) } };
                    }

                    cmpToInclude.ColorOverrides = new Dictionary<string, string>();
                    // Mesh colours are applied only when a ColorOverrides element exists, because
                    // the mesh step sits inside this block.
                    if (compElement.Element("ColorOverrides") != null)
                    {
                        var colorOverrides = compElement.Element("ColorOverrides").Elements().ToList();
                        foreach (XElement colorOverride in colorOverrides)
                        {
                            // Prefix and Color attributes are required on each override. A missing
                            // one throws and ends the load.
                            string prefix = colorOverride.Attribute("Prefix").Value;
                            string color = colorOverride.Attribute("Color").Value;
                            // When a prefix appears more than once, the first colour wins.
                            if (!cmpToInclude.ColorOverrides.ContainsKey(prefix)) cmpToInclude.ColorOverrides.Add(prefix, color);
                        }

                        string brushName = string.Empty;
                        string meshPrefix = string.Empty;
                        XElement meshColors = compElement.Element("MeshColors");
                        if (meshColors != null)
                        {
                            if (meshColors.Attribute("BrushName") != null)
                            {
                                brushName = meshColors.Attribute("BrushName").Value;
                            }
                            if (meshColors.Attribute("Prefix") != null)
                            {
                                meshPrefix = meshColors.Attribute("Prefix").Value;
                            }
                            // The mesh brush only replaces a prefix that already has a colour
                            // override. It never adds a new one.
                            if (meshPrefix != string.Empty && brushName != string.Empty && cmpToInclude.ColorOverrides.ContainsKey(meshPrefix))
                            {
                                cmpToInclude.ColorOverrides[meshPrefix] = brushName;
                            }
                        }
                    }

                    // Components are keyed by ID, so a duplicated ID keeps the first entry.
                    if (!dtd.DesignTabComponentList.ContainsKey(cmpToInclude.ID.ToString()))
                    {
                        dtd.DesignTabComponentList.Add(cmpToInclude.ID.ToString(), cmpToInclude);
                    }
                }
                #endregion

                #region Border Timbers
                // All border timbers are folded into one combined line so the BOM shows a single
                // total. 540407 adds Qty+QtyOverride and 540407x5 adds 5. For example, two 540407
                // of 3 each plus one x5 give 11, stored as Qty 1 and QtyOverride 10, which still
                // sums to 11 in the price step.
                var borderTimbers = new List<Component2D>();
                int borderTimberCount = 0;
                // Scans the finished component list, so each timber entry, already unique by ID,
                // is counted once.
                foreach (var kvp in dtd.DesignTabComponentList)
                {
                    if (kvp.Value.PartNumber == "540407")
                    {
                        borderTimberCount += kvp.Value.Qty + kvp.Value.QtyOverride;
                        borderTimbers.Add(kvp.Value);
                    }
                    else if (kvp.Value.PartNumber == "540407x5")
                    {
                        borderTimberCount += 5;
                        borderTimbers.Add(kvp.Value);
                    }
                }
                if (borderTimbers.Count() > 0)
                {
                    // The originals are removed first, so the combined entry is the only timber
                    // line left.
                    foreach (Component2D timber in borderTimbers)
                    {
                        dtd.DesignTabComponentList.Remove(timber.ID.ToString());
                    }
                    Component2D combinedTimber = new Component2D()
                    {
                        ID = Guid.NewGuid(),
                        ComponentName = "Border Timber w/ Stake",
                        FileName = "540400-BorderTimber_FemalePivot",
                        PartNumber = "540407",
                        Qty = 1,
                        QtyOverride = borderTimberCount - 1
                    };
                    dtd.DesignTabComponentList.Add(combinedTimber.ID.ToString(), combinedTimber);
                }
                #endregion

                try
                {
                    XElement structProperties = designTab.Element("StructureProperties");
                    XElement colorCounts = designTab.Element("ColorCounts");
                    // Any missing count attribute throws here. Counts read before the failure are
                    // kept, and counts after it stay at their defaults.
                    dtd.DT_Counts.CollarCount = Convert.ToInt32(structProperties.Attribute("CollarCount").Value);
                    // A missing CollarCountR35 attribute reads as 0 instead of throwing.
                    dtd.DT_Counts.CollarCountR35 = structProperties.Attribute("CollarCountR35") != null ? Convert.ToInt32(structProperties.Attribute("CollarCountR35").Value) : 0;
                    // When the file has no R35 collar count, it is derived from the tab's
                    // components. A derived count of 0 leaves it at 0.
                    if (dtd.DT_Counts.CollarCountR35 == 0)
                    {
                        // The derivation reads dtd's component list, which is final at this point.
                        int r35Collars = Utilities.Utilities.GetR35CollarsCountForDesignTab(this._Mainwindow, dtd);
                        if (r35Collars != 0) dtd.DT_Counts.CollarCountR35 = r35Collars;
                    }
                    dtd.DT_Counts.DTD_HW2_Count = Convert.ToInt32(structProperties.Attribute("DTD_HW2_Count").Value);
                    dtd.DT_Counts.DTD_HW3_Count = Convert.ToInt32(structProperties.Attribute("DTD_HW3_Count").Value);
                    dtd.DT_Counts.ETE_HW_Count = Convert.ToInt32(structProperties.Attribute("ETE_HW_Count").Value);
                    dtd.DT_Counts.EHW = Convert.ToInt32(structProperties.Attribute("EHW").Value);
                    dtd.DT_Counts.EHW_Override = Convert.ToInt32(structProperties.Attribute("EHW_Override").Value);
                    dtd.DT_Counts.Powdercoat_Colors = Convert.ToInt32(colorCounts.Attribute("Powdercoat_Colors").Value);
                    dtd.DT_Counts.PlayTuff_Colors = Convert.ToInt32(colorCounts.Attribute("PlayTuff_Colors").Value);
                    // This stored system type, not dtd.SystemType, chooses the end hardware part
                    // in GetDesignTabCounts.
                    dtd.DT_Counts.SystemType = structProperties.Attribute("SystemType").Value;
                    dtd.DT_Counts.ProductType = structProperties.Attribute("ProductType").Value;
                }
                catch (Exception cex)
                {
                    Console.WriteLine(cex.Message);
                }

                // The Playground Adventures price is carried as a sign component with a price
                // override, so it is part of the BOM.
                if (dtd.PlaygroundAdvPrice > 0)
                {
                    Component2D pgaSign = new Component2D()
                    {
                        ID = Guid.NewGuid(),
                        ComponentName = "Playground Adventures Sign w/ Subscription",
                        FileName = "A2-1313-SUB",
                        PartNumber = "A2-1313-SUB",
                        PriceOverride = dtd.PlaygroundAdvPrice,
                        Qty = 1
                    };
                    // Added after the border timber step, so it is never folded into the timber
                    // line.
                    dtd.DesignTabComponentList.Add(pgaSign.ID.ToString(), pgaSign);
                }

                // The random suffix keeps tags for tabs with the same name distinct. For example,
                // "Tab1_45012|KC-100_45012".
                double tagSuffix = Utilities.Utilities.GetRandomNumber(10000, 99999);
                dtd.Tag = string.Format("{0}_{2}|{1}_{2}", dtd.StructureName, dtd.StructureNumber, tagSuffix);
                // Pricing must run after the component list, border timbers and sign are final,
                // because it prices whatever is in DesignTabComponentList.
                dtd.DT_Counts = GetDesignTabCounts(dtd);
                // CurrentPrice gets the formatted retail text. Open later totals CurrentPriceValue
                // across the tabs.
                dtd.CurrentPrice = dtd.DT_Counts.CurrentRetailPrice;
                designTabs.Add(dtd);
            }

            return designTabs;
        }

        /// <summary>
        /// Prices one design tab. It adds collars, the four hardware lines, colour surcharges,
        /// every component's unit price times Qty plus QtyOverride, and surface-mount footings,
        /// then adds the price overrides to the final text. The result is stored as currency text,
        /// together with the component list, in dt.DT_Counts, and that same object is returned.
        /// </summary>
        public DesignTabDataCounts GetDesignTabCounts(DesignTabInformation dt)
        {
            string tag = dt.Tag.ToString();
            // GetPriceForPart reads its prices through dt.MainWindow, so this is set before any
            // lookup.
            dt.MainWindow = this._Mainwindow;
            double price = 0.0;
            double postPrice = 0.0;
            Dictionary<string, PartsTableExt> compList = new Dictionary<string, PartsTableExt>();
            // The pricing table is loaded on first use so that GetPriceForPart has data.
            bool skip = this._Mainwindow.PD_Pricing.Count == 0;
            if (skip) Utilities.Utilities.GetPDPricing(this._Mainwindow);

            // 44 is the per-collar price for system types other than R5, RH5, R35 and RH3.
            double priceToUsePerCollar = 44;
            double R35CollarPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1004-R35");
            double R45CollarPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1004-R");
            // dt.SystemType is "None" for non-structure products, so those keep 44 per collar.
            if (dt.SystemType == "R5" || dt.SystemType == "RH5")
            {
                priceToUsePerCollar = R45CollarPrice;
            }
            else if (dt.SystemType == "R35" || dt.SystemType == "RH3")
            {
                priceToUsePerCollar = R35CollarPrice;
            }

            // For example, R5 with 10 collars at 12 gives 120, and 4 R35 collars at 15 add 60, for
            // 180.
            double price_Collar = priceToUsePerCollar * dt.DT_Counts.CollarCount;
            // R35 collars are priced separately and added on top of the system collars.
            if (dt.DT_Counts.CollarCountR35 > 0) price_Collar += (R35CollarPrice * dt.DT_Counts.CollarCountR35);
            price += price_Collar;

            double priceofDTD_HW2 = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1100-2");
            string uprice_HW2 = priceofDTD_HW2.FormatCurrency(false);
            string price_HW2 = (priceofDTD_HW2 * dt.DT_Counts.DTD_HW2_Count).FormatCurrency(false);
            // Each hardware line is the unit price times its count. For example, 3 at 20 adds 60.
            double dPrice_HW2 = priceofDTD_HW2 * dt.DT_Counts.DTD_HW2_Count;
            price += dPrice_HW2;

            double priceofDTD_HW3 = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1100-3");
            string uprice_HW3 = priceofDTD_HW3.FormatCurrency(false);
            string price_HW3 = (priceofDTD_HW3 * dt.DT_Counts.DTD_HW3_Count).FormatCurrency(false);
            double dPrice_HW3 = priceofDTD_HW3 * dt.DT_Counts.DTD_HW3_Count;
            price += dPrice_HW3;

            double priceofETE_HW = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "1236-H2");
            string uprice_ETE_HW = priceofETE_HW.FormatCurrency(false); ;
            string price_ETE_HW = (priceofETE_HW * dt.DT_Counts.ETE_HW_Count).FormatCurrency(false);
            double dPrice_ETE_HW = priceofETE_HW * dt.DT_Counts.ETE_HW_Count;
            price += dPrice_ETE_HW;

            // 99999 is the price left for system types with no end hardware part. The footing
            // checks below treat 99999 as "no price" and skip it.
            double priceofEHW = 99999;
            // Chosen from DT_Counts.SystemType, the value stored in the file, whereas the collars
            // above use dt.SystemType.
            if (dt.DT_Counts.SystemType == "R5") priceofEHW = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1007-R5");
            else if (dt.DT_Counts.SystemType == "R35") priceofEHW = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1007-R35");
            else if (dt.DT_Counts.SystemType == "RH3" || dt.DT_Counts.SystemType == "RH5") priceofEHW = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1007-RH");
            else if (dt.DT_Counts.SystemType == "RV5") priceofEHW = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "HS-1007-RV");
            string uprice_EHW = priceofEHW.FormatCurrency(false);
            string price_EHW = (priceofEHW * dt.DT_Counts.EHW).FormatCurrency(false);
            double dPrice_EHW = priceofEHW * dt.DT_Counts.EHW;
            price += dPrice_EHW;

            double PricingOverrideTotal = 0.0;
            // A single override uses its own value, and several overrides are summed. The total is
            // added only in the final retail price, not to price.
            if (dt.DT_Counts.PricingOverrides.Count > 0)
            {
                // For example, overrides of -200 and 50 give -150.
                PricingOverrideTotal = dt.DT_Counts.PricingOverrides.First().Override;
                if (dt.DT_Counts.PricingOverrides.Count > 1)
                {
                    PricingOverrideTotal = 0;
                    foreach (PricingOverride o in dt.DT_Counts.PricingOverrides)
                    {
                        PricingOverrideTotal += o.Override;
                    }
                }
                string uprice_POverride = StringUtilities.ConvertToCurrencyText(PricingOverrideTotal);
            }

            double surchargePowder = 0;
            // Surcharges apply only above 4 powder-coat colours or above 2 PlayTuff colours.
            if (dt.DT_Counts.Powdercoat_Colors > 4) surchargePowder = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "SC_Powdercoat");

            double surchargePlayTuff = 0;
            if (dt.DT_Counts.PlayTuff_Colors > 2) surchargePlayTuff = Utilities.Utilities.GetPriceForPart(dt.MainWindow, "SC_PlayTuff");

            price += surchargePowder + surchargePlayTuff;

            // Prices every component left in the list, including the combined timber and any sign
            // component.
            var comps = dt.DesignTabComponentList.Values.ToList();
            int ii = 1;
            foreach (Component2D c in comps)
            {
                StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
                string compName = "Unknown";
                if (ComponentDataDictionary.Instance.ContainsKey(c.FileName))
                    if (ComponentDataDictionary.Instance[c.FileName].Name != null)
                        compName = ComponentDataDictionary.Instance[c.FileName].Name;
                string fileName = c.FileName;
                string designHeight = c.DesignHeight.ToString();
                string revision = c.Revision;
                string qty = c.Qty.ToString();
                // The unit price is looked up by part number for every component, whatever its
                // mount.
                double unitPrice = Utilities.Utilities.GetPriceForPart(dt.MainWindow, c.PartNumber);
                List<PartsTableExt> footingPrices = new List<PartsTableExt>();
                double item_footing_price = 0;
                // Footings count only for surface-mounted components. In-ground and unmounted
                // components add only their unit price.
                if (c.ActiveMount == ActiveMountEnum.SURFACE_MOUNT)
                {
                    if (c.FootingPoints.Count() > 0)
                    {
                        foreach (FootingPoint f in c.FootingPoints)
                        {
                            FootingPoint ff = f;
                            // Post footings are priced only for "-SM" post files. Footings on
                            // other post files add nothing.
                            if (c.Family.ToUpper().Contains("POSTS") && c.FileName.Contains("-SM"))
                            {
                                // Totals the footings required for surface mounted posts.
                                double fQty = ff.Qty * Convert.ToInt32(c.Qty);
                                // Footing prices are looked up with the tab's system type.
                                double footingPrice = Utilities.Utilities.GetPriceForPartNumber(dt.MainWindow, f.SM_PartNumber, dt.SystemType);
                                // The entry's Qty is the footing Qty times the component Qty and
                                // feeds the per-part totals below. The price added above uses
                                // SM_Qty.
                                PartsTableExt entry = new PartsTableExt() { PartNumber = f.SM_PartNumber, Price = footingPrice, Qty = fQty };
                                if (f.SM_PartNumber.ToUpper() != "NONE" && footingPrice != 99999)
                                {
                                    // The footing price is unit price times SM_Qty times component
                                    // quantity. For example, $30 × 4 × 2 = $240.
                                    item_footing_price += footingPrice * Convert.ToDouble(ff.SM_Qty) * Convert.ToInt32(c.Qty);
                                    footingPrices.Add(entry);
                                }
                            }
                            else
                            {
                                // Totals the footings required for everything that is not a post.
                                if (!c.Family.ToUpper().Contains("POSTS"))
                                {
                                    double fQty = ff.Qty * Convert.ToInt32(c.Qty);
                                    double footingPrice = Utilities.Utilities.GetPriceForPartNumber(dt.MainWindow, f.SM_PartNumber, dt.SystemType);
                                    PartsTableExt entry = new PartsTableExt() { PartNumber = f.SM_PartNumber, Price = footingPrice, Qty = fQty };
                                    if (f.SM_PartNumber.ToUpper() != "NONE" && footingPrice != 99999)
                                    {
                                        item_footing_price += footingPrice * Convert.ToDouble(ff.SM_Qty) * Convert.ToInt32(c.Qty);
                                        footingPrices.Add(entry);
                                    }
                                }
                            }
                        }
                        // Footing entries are totalled by part number in compList, and quantities
                        // are added when a part repeats.
                        foreach (PartsTableExt entry in footingPrices)
                        {
                            if (entry.PartNumber.ToUpper() != "NONE")
                            {
                                if (!compList.ContainsKey(entry.PartNumber)) compList.Add(entry.PartNumber, entry);
                                else compList[entry.PartNumber].Qty += entry.Qty;
                            }
                        }
                    }
                }

                bool outDebug = false;
                if (outDebug)
                {
                    Console.WriteLine(string.Format("{0} {1}", c.ComponentName, unitPrice));
                    if (footingPrices.Count > 0)
                    {
                        Console.WriteLine(string.Format("Surface Mount Items:"));
                        foreach (PartsTableExt p in footingPrices) Console.WriteLine(string.Format("{0} {1}", p.PartNumber, p.Price));
                    }
                }
                // QtyOverride is added to Qty, which is how the combined border timber reaches its
                // full count.
                price += unitPrice * (c.Qty + c.QtyOverride);
                price += item_footing_price;
                // postPrice collects only footing costs, for the footing display text.
                postPrice += item_footing_price;
                ii++;
            }

            string disCollar = price_Collar.FormatCurrency(false);
            string disDTD2 = dPrice_HW2.FormatCurrency(false);
            string disDTD3 = dPrice_HW3.FormatCurrency(false);
            string disETE = dPrice_ETE_HW.FormatCurrency(false);
            string disEHW = dPrice_EHW.FormatCurrency(false);
            string disPLO = PricingOverrideTotal.FormatCurrency(false);
            string disPowder = surchargePowder.FormatCurrency(false);
            string disPlaytuf = surchargePlayTuff.FormatCurrency(false);
            string disFoot = postPrice.FormatCurrency(false);
            // The stored retail price is the formatted component total plus the override total.
            // For example, $10,000 + -$500 gives $9,500.00.
            string disTotPrice = string.Format("{0}", (price + PricingOverrideTotal).FormatCurrency(false));
            string bomTab = string.Format("BOM - {0}", tag);

            // Stored as currency text. Callers parse it back when they need totals.
            dt.DT_Counts.CurrentRetailPrice = disTotPrice;
            dt.DT_Counts.BOM = comps;

            // Returns the same DT_Counts object it filled, so assigning the result back to dt
            // changes nothing else.
            return dt.DT_Counts;
        }

        /// <summary>
        /// Builds a DesignTabInformation from StructureProperties and returns only its lock state:
        /// "Locked", "Unlocked", "Invalid", or "---" when decryption or splitting throws.
        /// </summary>
        private string GetLockStateFromString(XElement dt)
        {
            // Only the structure number and system type from this switch take part in the lock
            // comparisons below.
            var comp = dt.Elements("StructureProperties");
            if (comp == null) comp = null;
            var attribList = from att in comp.Attributes() select att;
            var d = new DesignTabInformation();
            foreach (var attrib in attribList)
            {
                d.PostMaterial = "Steel";
                switch (attrib.Name.ToString())
                {
                    case "AgeRange":
                        d.AgeRange = attrib.Value;
                        break;
                    case "StructureNumber":
                        d.StructureNumber = attrib.Value;
                        break;
                    case "DrawnBy":
                        d.DrawnBy = attrib.Value;
                        break;
                    case "SystemType":
                        d.SystemType = attrib.Value;
                        break;
                    case "MountingType":
                        d.MountingType = attrib.Value;
                        break;
                    case "PostMaterial":
                        d.PostMaterial = attrib.Value;
                        break;
                    case "UseZoneLength":
                        d.UseZoneLength = Math.Round(Convert.ToDouble(attrib.Value), 0).ToString() + " FT";
                        break;
                    case "UseZoneWidth":
                        d.UseZoneWidth = Math.Round(Convert.ToDouble(attrib.Value), 0).ToString() + " FT";
                        break;
                    case "ElevatedCount":
                        d.ElevatedCount = attrib.Value;
                        break;
                    case "AccessibleCount":
                        d.AccessibleCount = attrib.Value;
                        break;
                    case "RampAccessibleCount":
                        d.RampAccessibleCount = attrib.Value;
                        break;
                    case "GroundCount":
                        d.GroundCount = attrib.Value;
                        break;
                    case "TypeCount":
                        d.TypeCount = attrib.Value;
                        break;
                }
            }
            var lockValue = dt.Elements("DesignLock");
            if (lockValue == null) lockValue = null;
            var lockAttribList = from att in lockValue select att;
            try
            {
                // Without a DesignLock element, the state is whatever a new DesignTabInformation
                // starts with.
                if (lockAttribList.Count() != 0)
                {
                    bool sameStruct = false;
                    bool sameProject = false;
                    string dLockEnc = string.Empty;
                    string dDateEnc = string.Empty;
                    foreach (var attrib in lockAttribList.First().Attributes())
                    {
                        switch (attrib.Name.LocalName)
                        {
                            case "LockValue":
                                // An empty LockValue counts as no price and leaves dLockEnc empty.
                                if (attrib.Value != string.Empty)
                                {
                                    d.LockState = "Locked";
                                    dLockEnc = attrib.Value;
                                    var decLockValue = Security.Decrypt(dLockEnc, "LOCK_KEY_PLACEHOLDER");
                                    var lockSplit = decLockValue.Split('~');
                                    string encProfESquired = lockSplit[0];

                                    // The comparison uses _ProjectData, so the result depends on
                                    // the file that Open loaded most recently.
                                    if (lockSplit[1].ToString() == d.StructureNumber && lockSplit[2].ToString() == d.SystemType && lockSplit[3].ToString() == this._ProjectData.ProjectName && lockSplit[4].ToString() == this._ProjectData.ProjectNumber)
                                    {
                                        sameProject = true;
                                    }
                                }
                                break;
                            case "LockDate":
                                if (attrib.Value != string.Empty)
                                {
                                    dDateEnc = attrib.Value;
                                    var decLockValue = Security.Decrypt(dDateEnc, "LOCK_KEY_PLACEHOLDER");
                                    var dateSplit = decLockValue.Split('~');
                                    string dat = dateSplit[0];
                                    if (dat != string.Empty) d.LockDate = dat;

                                    // Here a matching date alone sets sameStruct. The date is not
                                    // compared with the current time.
                                    if (dateSplit[1].ToString() == d.StructureNumber && dateSplit[2].ToString() == d.SystemType && dateSplit[3].ToString() == this._ProjectData.ProjectName && dateSplit[4].ToString() == this._ProjectData.ProjectNumber)
                                    {
                                        sameStruct = true;
                                    }
                                }
                                break;
                        }
                        // The state is recomputed after every attribute, so the result reflects
                        // the last attribute seen. Both a price and a date that match structure,
                        // system and project are needed for "Locked".
                        if (dLockEnc != string.Empty && dDateEnc != string.Empty && (!sameProject || !sameStruct)) { d.LockState = "Invalid"; }
                        else if (dLockEnc == string.Empty && dDateEnc == string.Empty) { d.LockState = "Unlocked"; }
                        else if (dLockEnc != string.Empty && dDateEnc != string.Empty && sameProject != false && sameStruct) { d.LockState = "Locked"; }
                    }

                }
                var retVal = d.LockState;
                return retVal;
            }
            catch
            {
                return "---";
            }

        }

        private void lbFoundFiles_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBox)
            {
                ListBox ls = sender as ListBox;
                // Any mouse-down on the list clears the selection and the preview. A normal click
                // then selects the item again, which reloads it.
                ls.SelectedIndex = -1;
                this._SelectedFile = string.Empty;
                Clearthumbnail();
                this.DesignTabInfo.Visibility = Visibility.Hidden;
                // Navigation stays disabled and the detail panel hidden until a new selection
                // loads a file.
                ThumbnailNavButtons.IsEnabled = false;
                ThumbnailNavButtons.Opacity = 0.4;
            }
        }
        /// <summary>
        /// Opens the file that is currently selected. When _SelectedFile is empty, nothing happens.
        /// </summary>
        private void LbFoundFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenKCD();
        }

        /// <summary>
        /// Only Return is handled. Both tests run, but only one of the two boxes can have focus.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Return on the page box jumps to that tab. Return on the folder box searches
                    // that folder.
                    if (this.NavTb.IsFocused == true && this.NavTb.Text != string.Empty) this.Submit();
                    // A missing folder falls back to the last good one inside searchForKCDFiles.
                    if (this.tbRootDirectory.IsFocused == true && this.tbRootDirectory.Text != string.Empty)
                    {
                        searchForKCDFiles(tbRootDirectory.Text.Trim());
                    }
                    break;
            }
        }

        private void UpALevelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Drops the last folder. For example, "C:\A\B\" becomes "C:\A\". Empty parts from
            // trailing or doubled separators are removed first.
            var pDirs = this.tbRootDirectory.Text.Split('\\').ToList();
            if (pDirs.Count() > 0)
            {
                int v = pDirs.Count();
                for (int i = 0; i < pDirs.Count(); i++)
                {
                    if (pDirs[i] == string.Empty) pDirs.Remove(pDirs[i]);
                }
                int w = pDirs.Count() > 0 ? pDirs.Count() - 1 : 0;
                string newdir = string.Empty;
                foreach (var d in pDirs)
                {
                    if (d == pDirs.Last()) { continue; }
                    else newdir += string.Format("{0}\\", d.Trim());
                }
                // At a drive root such as "C:\", only one part remains and newdir stays empty. The
                // text is kept, and the same folder is searched again.
                if (newdir != string.Empty) this.tbRootDirectory.Text = newdir;
            }
            if (tbRootDirectory.Text != string.Empty)
            {
                searchForKCDFiles(tbRootDirectory.Text.Trim());
            }
        }
    }
}
