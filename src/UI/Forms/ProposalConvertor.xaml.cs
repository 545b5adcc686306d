/*
 * Turns an existing design-services proposal into a graphics request and submits it. The
 * constructor fills the option lists from database list tables, shows the test controls only for
 * listed users, downloads the proposal's KCD from the SFTP server into the local work folder and
 * reads it. ReadKCDFile parses each DesignTab into a card in DesignTabImagesWp and stores a
 * detached copy of the tab in _DesignTabDictionary; the cards' DesignTabData and the dictionary
 * are the two sources the submit step later draws from. The Yes/No buttons move the user between
 * replacing the KCD and confirming the submit. SubmitGraphicsRequest writes the database rows,
 * rebuilds a KCD in memory with SaveKCD, uploads it and the attachments, sends notifications,
 * builds the PDF, logs the result, removes temporary copies and closes the window.
 */
using Microsoft.Win32;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using PlayDesignerData;
using SQLTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using GraphicsHelper;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ProposalConvertor.xaml
    /// </summary>
    public partial class ProposalConvertor : Window
    {
        static string _ActiveTitle = "Design Services";

        private MainWindow _MainWindow;

        private DesignServicesData _Proposal;

        /// <summary>
        /// The first KCD document read becomes this base document. The DesignTab elements of that
        /// read and of every later read are added to its root, so it collects tabs across files.
        /// </summary>
        private XDocument _xKCD = null;

        private string _RepAccountNum = String.Empty;

        /// <summary>
        /// Maps each KCD path passed to ReadKCDFile to the distinct structure numbers found in it.
        /// An entry is created on the first read of a path and grows on later reads of the same
        /// path.
        /// </summary>
        private Dictionary<string, List<string>> _KCDStructureIndex = new Dictionary<string, List<string>>();

        /// <summary>
        /// Holds one DesignTabInformation per key "StructureName|StructureNumber", each with a
        /// detached copy of its DesignTab XML. The first tab read with a given key wins and later
        /// tabs with the same key are not stored. SaveKCD writes its structures only from here, the
        /// delete button removes entries, and ReplaceKCD clears it.
        /// </summary>
        private Dictionary<string, DesignTabInformation> _DesignTabDictionary = new Dictionary<string, DesignTabInformation>();

        /// <summary>
        /// Replaced in the constructor by the distributor that matches the current user's company
        /// abbreviation. SaveKCD copies its AccountNum into the project properties of the KCD it
        /// builds.
        /// </summary>
        private DistributorCompanyExt Distributor = new DistributorCompanyExt();

        /// <summary>
        /// When this element is set, SaveKCD writes it into the new KCD unchanged. While it is
        /// null, SaveKCD writes a ClientLetter element dated with the server's current date.
        /// </summary>
        private XElement _ClientLetter = null;

        /// <summary>
        /// When set, SaveKCD writes this element as the Underlay. While null, SaveKCD writes a
        /// default Underlay with an empty image stream.
        /// </summary>
        private XElement _Underlay = null;

        /// <summary>
        /// When set, SaveKCD writes this element unchanged. While null, SaveKCD writes an empty
        /// Custom3DViews element.
        /// </summary>
        private XElement _Custom3DViews = null;

        /// <summary>
        /// When set, SaveKCD writes this element unchanged. While null, SaveKCD writes a default
        /// GeneralOutput with every report flag "False" and this program's file version.
        /// </summary>
        private XElement _GeneralOutput = null;

        public string ErrorMessage { get; set; }

        /// <summary>
        /// ReadKCDFile works through this property rather than the field. A dictionary assigned
        /// through the setter therefore receives all later reads.
        /// </summary>
        public Dictionary<string, List<string>> KCDStructureIndex
        {
            get { return _KCDStructureIndex; }
            set { _KCDStructureIndex = value; }
        }

        /// <summary>
        /// Runs synchronously on the UI thread, including the database list reads and the SFTP
        /// download, so the window appears only after they finish. The proposal's number and date
        /// are shown in the form before the number is replaced at the end of the constructor.
        /// </summary>
        public ProposalConvertor(MainWindow mw, DesignServicesData proposal)
        {
            InitializeComponent();
            _MainWindow = mw;
            // Keeps this window above the other windows of the desktop, including the main window
            // that opened it.
            this.Topmost = true;

            // Looked up from the abbreviation of the signed-in user's company, not from the
            // company named in the proposal.
            Distributor = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);

            #region Comboboxes
            // Each combo box is filled from the database list table whose name is passed.
            // GetComboBoxItemsFromDatabase blocks until that table returns rows.
            GetComboBoxItemsFromDatabase("PosterType", GraphicsTypeCb);
            GetComboBoxItemsFromDatabase("PerimeterType", PerimeterCb);
            GetComboBoxItemsFromDatabase("PosterFormat", GraphicsFormatCb);
            #endregion

            #region Set controls
            // Collects the user names allowed to see the test controls: the configured testers
            // followed by the main window's design managers. A name that appears in both lists is
            // harmless because the list is only searched with Contains.
            List<string> AllowTestOutput = new List<string>();
            foreach (string username in PDU.Instance.Testers)
                AllowTestOutput.Add(username);

            foreach (string username in _MainWindow.DesignMgrs)
                AllowTestOutput.Add(username);

            // The developer user or any collected name sees TestModeStack. Only the developer user
            // and one other fixed user name have the TestSwitch setting honoured at submit time,
            // where it turns the notification emails off.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser || AllowTestOutput.Contains(_MainWindow.UserInformation.User_Name))
                TestModeStack.Visibility = Visibility.Visible;
            else
                TestModeStack.Visibility = Visibility.Collapsed;
            #endregion

            // string.Format with "{0}" turns a null project name or number into an empty string,
            // so the text boxes never receive null.
            ProjectNameTb.Text = string.Format("{0}", proposal.ProjectName);
            ProposalNumTb.Text = string.Format("{0}", proposal.ProposalNum);
            DateTime temp;
            // When the stored date does not parse, temp keeps DateTime.MinValue and the box shows
            // 1/1/1. Parsed dates are shown as month/day/year with no zero padding.
            DateTime.TryParse(proposal.Date, out temp);
            ProposalDateTb.Text = string.Format("{0}/{1}/{2}", temp.Month, temp.Day, temp.Year);

            #region Read the KCD file and load the KCD_WORK folder
            // Builds SFTP credentials for port 22. The host comes from the configuration, and the
            // user name and password come from fixed encrypted strings. All three are decrypted
            // with the configuration's salt.
            PlayDesignerConfig Config = new PlayDesignerConfig();
            SFTPCredentials creds = new SFTPCredentials()
            {
                Host = Security.Decrypt(Config.SFTP_Host, Config.Salt),
                Port = 22,
                UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME_PLACEHOLDER", Config.Salt),
                Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD_PLACEHOLDER", Config.Salt)
            };

            // The local name is "P" followed by the trimmed proposal number plus ".kcd". For
            // proposal number " 12345 " this gives "P12345.kcd" inside KCD_WORK_Path +
            // "PROPOSALS\\". The path is joined by plain concatenation, so KCD_WORK_Path must
            // already end with a separator.
            string sLocalPDFile = string.Format("P{0}.kcd", proposal.ProposalNum.Trim());
            string BASE_Path = PDU.Instance.KCD_WORK_Path + "PROPOSALS\\";
            string sPlayDesignerKCDFilename = string.Format("{0}P{1}.kcd", BASE_Path, proposal.ProposalNum.Trim());

            // The remote folder uses the proposal number without trimming. The KCD lives in its
            // ORIGINAL subfolder, which is the same layout SubmitGraphicsRequest uploads to.
            string sPathPD = string.Format("/PROPOSALS/KCD/{0}/", proposal.ProposalNum);
            string sPathKCD = string.Format("{0}ORIGINAL/", sPathPD);
            string sPathAttachments = string.Format("{0}REVISIONS/", sPathPD);

            // The download runs only when the remote file exists. The read below depends only on
            // the local file, so a non-empty local copy with the same name is read even when
            // nothing was downloaded.
            bool KCDFileExists = PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPFile(creds, sLocalPDFile, sPathKCD);
            if (KCDFileExists)
            {
                PurchaseManager.Utilities.GTPWEBSRV1.SFTPDownloadFile(creds, sLocalPDFile, sPathKCD, BASE_Path);
            }

            if (File.Exists(sPlayDesignerKCDFilename) && new FileInfo(sPlayDesignerKCDFilename).Length > 0)
            {
                ReadKCDFile(sPlayDesignerKCDFilename, true);
            }
            #endregion

            // Marks the request type and gives _Proposal a fresh random number between 10000000
            // and 99999999. ProposalNumTb still shows the source proposal's number until
            // SubmitGraphicsRequest overwrites it with yet another generated number.
            proposal.DesignService = "Graphics Request";
            proposal.ProposalNum = string.Format("{0}", PurchaseManager.Utilities.Utilities.GenerateProposalNumber(10000000, 99999999));
            _Proposal = proposal;
        }

        /// <summary>
        /// Rebuilds a combo box from the rows of a database list table. Each kept row becomes a
        /// ComboBoxItem whose Content is later read back as SelectionBoxItem when the request is
        /// submitted.
        /// </summary>
        private void GetComboBoxItemsFromDatabase(string tablename, ComboBox cb)
        {
            string tableName = tablename;
            cb.Items.Clear();

            List<ListType> ListTypeRows = PurchaseManager.Utilities.GALMELIN_Quavivan.GetAllListTypesFromDatabase(tablename);
            // A null result is retried after ThreadDelay with no limit. The loop keeps the UI
            // thread waiting until the table returns a list; an empty list ends the loop at once
            // and leaves the box empty.
            while (ListTypeRows == null)
            {
                PurchaseManager.Utilities.Utilities.ThreadDelay();
                ListTypeRows = PurchaseManager.Utilities.GALMELIN_Quavivan.GetAllListTypesFromDatabase(tablename);
            }

            foreach (ListType lt in ListTypeRows)
            {
                // "Not Specified" is offered only to Quavivan-class users. Inactive rows are
                // always skipped.
                if (lt.Type == "Not Specified" && _MainWindow.UserInformation.UserClass != "Quavivan")
                {

                }
                else
                {
                    // Only rows whose Active value is exactly 1 are shown.
                    if (lt.Active == 1)
                    {
                        // For a type of the form "code|label" only the text after the first bar is
                        // shown, trimmed. For example "7| Vinyl" shows "Vinyl", and "a|b|c" shows
                        // only "b". Types without a bar are shown as they are.
                        string s = lt.Type.Contains("|") ? lt.Type.Split('|')[1].Trim() : lt.Type;
                        ComboBoxItem cbi = new ComboBoxItem() { Content = s };
                        cb.Items.Add(cbi);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a proposed KCD file for input to the _Proposal object for output to the PDF
        /// </summary>
        public void ReadKCDFile(string filename, bool silent)
        {
            // Reads one KCD and adds its structures to the window. Missing or empty files are
            // ignored without a message. Each DesignTab becomes a DesignTabInformation; tabs with
            // a thumbnail also get a card in DesignTabImagesWp tagged with a DesignTabData, and
            // each new name/number key gets a detached XML copy in _DesignTabDictionary. The
            // silent parameter does not change what this method does.
            if (File.Exists(filename) && new FileInfo(filename).Length > 0)
            {
                string sProposalFileName = filename;
                // The ".kcd" extension is added when the name does not contain it in any letter
                // case. The longer name is used for the first-line read and for the plain XML
                // load.
                if (!filename.ToUpper().Contains(".KCD"))
                    sProposalFileName = filename + ".kcd";

                XDocument xdoc = null;
                List<string> Lines = StringUtilities.ReadTxtListFromFile(sProposalFileName);
                // The first five characters of the first line decide the format. A file starting
                // with "<?xml" is loaded as plain XML; anything else is decrypted into memory with
                // AES, using a passkey that is itself decrypted with the database helper's salt. A
                // first line shorter than five characters makes Substring throw, and nothing here
                // catches it.
                string xmlChk = Lines[0].Substring(0, 5);
                if (xmlChk != "<?xml")
                {
                    string passkey = Security.Decrypt("ENCRYPTED_KCD_PASSKEY_PLACEHOLDER", GALMELIN_Quavivan.Salt);
                    xdoc = AES.DecryptKCDToMemory(filename, passkey);
                }
                else
                    xdoc = XDocument.Load(sProposalFileName);

                if (!KCDStructureIndex.ContainsKey(filename))
                    KCDStructureIndex.Add(filename, new List<string>());

                #region Get PVersion
                // The version tag comes from the PlayDesignerVersion attribute of the first child
                // of GeneralOutput, with "PurchaseManager" replaced by "PM_". A file written by
                // SaveKCD's default GeneralOutput carries "PurchaseManager" plus the file version,
                // so "PurchaseManager2.1" is read back as "PM_2.1". A missing element, child or
                // attribute is caught and leaves "Unknown".
                var outputelements = xdoc.Root.Element("GeneralOutput");
                string pdversion = "Unknown";

                try
                {
                    IEnumerable<XElement> outputelement = from elem in outputelements.Elements()
                                                                 select elem;

                    List<XElement> outputlist = outputelement.ToList();

                    XElement element = outputlist[0];

                    pdversion = element.Attribute("PlayDesignerVersion").Value.Replace("PurchaseManager", "PM_");
                }
                catch { }
                #endregion

                #region Read Project Properties

                // A KCD without a ProjectProperties element throws here, outside any try, and the
                // whole read stops before any tab is handled.
                XElement projectproperty = xdoc.Root.Element("ProjectProperties");
                IEnumerable<XElement> projectpropertyelement = from elem in projectproperty.Elements()
                                                               select elem;
                List<XElement> projectpropertylist = projectpropertyelement.ToList();

                IEnumerable<XAttribute> attriblist = from attrib in projectproperty.Attributes()
                                                     select attrib;
                List<XAttribute> projectpropertyattriblist = attriblist.ToList();

                // Keys on the attribute name. XML allows each name only once per element, so
                // ToDictionary cannot meet a duplicate key.
                var attrs = projectpropertyattriblist.ToDictionary(p => p.Name.ToString());

                #endregion

                var IsValidKCD = true;
                bool appendDesignTabs = false;
                if (IsValidKCD)
                {
                    // Both branches set appendDesignTabs, so the tabs of every file read are added
                    // to _xKCD. LINQ to XML copies an element that already has a parent when it is
                    // added, so the tabs also stay in xdoc, which the loop below walks.
                    if (_xKCD == null)
                    {
                        _xKCD = xdoc;
                        appendDesignTabs = true;
                    }
                    else
                    {
                        appendDesignTabs = true;
                    }
                }

                if (IsValidKCD)
                {
                    // Only direct children of the root named DesignTab count; nested elements with
                    // that name are not read.
                    IEnumerable<XElement> designtabelements = from elem in xdoc.Root.Elements()
                                                              where elem.Name == "DesignTab"
                                                              select elem;
                    List<XElement> designtablist = designtabelements.ToList();

                    if (appendDesignTabs)
                    {
                        foreach (XElement designtab in designtablist)
                            _xKCD.Root.Add(designtab);

                        appendDesignTabs = false;
                    }

                    int i = 0;

                    // Each tab is handled in document order. An exception on one tab, such as a
                    // missing required attribute, ends the read. Cards and dictionary entries made
                    // for earlier tabs stay in place.
                    foreach (XElement designtab in designtablist)
                    {
                        IEnumerable<XElement> designtabelement = from elem in designtab.Elements()
                                                                 select elem;
                        DesignTabInformation dr = new DesignTabInformation();
                        dr.PlayDesignerVer = pdversion;

                        List<XElement> designtablist2 = designtabelement.ToList();

                        bool dodesigntype = true;
                        if (dodesigntype)
                        {
                            // The first child element of the tab supplies the structure's
                            // properties as attributes. A tab with no child elements throws here.
                            List<XAttribute> designtabattributes = designtablist2[0].Attributes().ToList();
                            Dictionary<string, string> keyValues = new Dictionary<string, string>();

                            foreach (XAttribute dt in designtabattributes)
                            {
                                keyValues.Add(dt.Name.ToString(), dt.Value);
                            }

                            // "DrawnBy" is optional in the file and shows as "---" when absent.
                            // The keys read below have no such default and throw
                            // KeyNotFoundException when missing.
                            if (!keyValues.ContainsKey("DrawnBy"))
                            {
                                keyValues.Add("DrawnBy", "---");
                            }

                            XElement XStructureProps = null;
                            // Finds the first child named DesignLock in any letter case. When
                            // there is none, locklist stays empty and the tab remains unlocked.
                            foreach (XElement ele in designtablist2)
                                if (ele.Name.ToString().ToUpper() == "DESIGNLOCK")
                                {
                                    XStructureProps = ele;
                                    break;
                                }

                            List<XAttribute> locklist = new List<XAttribute>();

                            if (XStructureProps != null)
                            {
                                locklist = XStructureProps.Attributes().ToList();
                                dr.DesignLockElement = XStructureProps;
                            }

                            dr.AgeRange = keyValues["AgeRange"];
                            dr.StructureNumber = keyValues["StructureNumber"];
                            // The name is the value of the tab element's first attribute, whatever
                            // that attribute is called. It is assigned again with the same value
                            // after the lock check.
                            dr.StructureName = designtab.Attributes().First().Value;
                            // Records the structure number under this file's index entry, once per
                            // distinct number.
                            if (!KCDStructureIndex[filename].Contains(dr.StructureNumber))
                                KCDStructureIndex[filename].Add(dr.StructureNumber);
                            dr.DrawnBy = keyValues["DrawnBy"];
                            dr.SystemType = keyValues["SystemType"];
                            dr.ProductType = keyValues["ProductType"];
                            // For any product type other than "STRUCTURE" in any case, the system
                            // type is forced to "None". This value also goes into the lock string
                            // that SaveKCD builds.
                            if (dr.ProductType.ToUpper() != "STRUCTURE")
                                dr.SystemType = "None";
                            dr.MountingType = keyValues["MountingType"];
                            string useZoneWidth = keyValues["UseZoneWidth"];
                            string useZoneLength = keyValues["UseZoneLength"];
                            double zw = Math.Ceiling(Convert.ToDouble(useZoneWidth));
                            double zl = Math.Ceiling(Convert.ToDouble(useZoneLength));
                            dr.UseZone = string.Format("{0}' x {1}'", zw, zl);

                            string Value = string.Empty;
                            string nowtime = string.Empty;

                            // A lock is read only when the DesignLock element has a non-empty
                            // first attribute. Both lock attributes are decrypted with a passkey
                            // that is itself decrypted using the configured salt plus "inc". From
                            // each decrypted text only the part before the first '~' is used: from
                            // the first attribute a number turned into currency text, and from the
                            // second a lock time.
                            if (locklist.Count > 0 && locklist[0].Value.ToString() != "")
                            {
                                try
                                {
                                    string LockPass = Security.Decrypt("ENCRYPTED_LOCK_PASSKEY_PLACEHOLDER", PDU.Instance.Salt + "inc");
                                    string LockValue = locklist[0].Value;
                                    string headerValue = Security.Decrypt(LockValue, LockPass);
                                    if (headerValue != string.Empty)
                                    {
                                        string[] pair = headerValue.Split('~');
                                        string val = pair[0];
                                        Value = StringUtilities.ConvertToCurrencyText(Convert.ToDouble(val));
                                    }

                                    // The second lock attribute is required. With only one
                                    // attribute the index throws, the outer catch ends the check,
                                    // and the tab stays unlocked.
                                    string nowLockValue = locklist[1].Value;
                                    string nowheaderValue = Security.Decrypt(nowLockValue, LockPass);
                                    if (nowheaderValue != string.Empty)
                                    {
                                        string[] pair = nowheaderValue.Split('~');
                                        string val = pair[0];
                                        nowtime = val;
                                    }

                                    // Starts from the server's current time. An empty or
                                    // unparsable lock time therefore counts as a lock made just
                                    // now.
                                    DateTime NowLockTime = GALMELIN_Operations.GetSQLServerTime();
                                    try
                                    {
                                        if (nowtime != string.Empty)
                                            NowLockTime = Convert.ToDateTime(nowtime);
                                    }
                                    catch { }

                                    // The lock holds while lock time plus LockDuration days is not
                                    // earlier than the server time. With a duration of 30 days, a
                                    // lock made 10 days ago is valid and one made 40 days ago is
                                    // not. Any decrypt or parse failure above is swallowed and
                                    // leaves the tab unlocked.
                                    bool lockValid = NowLockTime.AddDays(_MainWindow.LockDuration) >= GALMELIN_Operations.GetSQLServerTime();

                                    if (lockValid)
                                    {
                                        // Only a valid lock sets DesignLock. SaveKCD re-encrypts
                                        // the DesignLock element only for tabs marked here.
                                        dr.DesignLock = true;
                                        dr.LockState = "Locked";
                                    }
                                }
                                catch { }
                            }

                            string hdr = designtab.Attributes().First() != null ? designtab.Attributes().First().Value.ToString() : "";
                            dr.StructureName = hdr;
                        }

                        var displayimgelement = designtab.Elements("ThumbnailImage");
                        if (displayimgelement == null)
                        {
                            displayimgelement = null;
                        }


                        var structureImageThumbnail = displayimgelement;
                        // Only tabs with a ThumbnailImage element get a card, a DesignTabData and
                        // so a place in the submitted list. Tabs without one are still saved in
                        // _DesignTabDictionary below, so SaveKCD writes them even though no card
                        // shows them.
                        if (structureImageThumbnail.Count() > 0)
                        {
                            // The image is the first attribute of the first ByteArray element
                            // under the thumbnail, read as Base64. Text that is not valid Base64
                            // makes FromBase64String throw and ends the read.
                            IEnumerable<XAttribute> att = from data in structureImageThumbnail.Descendants("ByteArray").Attributes()
                                                          select data;

                            #region Get Image
                            dr.ByteArray = Convert.FromBase64String(att.First().Value);
                            dr.StructureImage.Source = GraphicsHelper.Converter.ByteToImage(dr.ByteArray);
                            RenderOptions.SetBitmapScalingMode(dr.StructureImage, BitmapScalingMode.HighQuality);

                            // Each card is a Border holding a vertical StackPanel. The panel holds
                            // the thumbnail with the delete button over it, followed by the
                            // property rows.
                            Border DesignTabBorder = new Border();
                            DesignTabBorder.Margin = new Thickness(5, 5, 0, 5);
                            DesignTabBorder.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FF777777");
                            // This first Tag holds the structure number only until the
                            // DesignTabData replaces it further down.
                            DesignTabBorder.Tag = dr.StructureNumber;

                            StackPanel designTabStackPanel = new StackPanel();
                            designTabStackPanel.Orientation = Orientation.Vertical;
                            designTabStackPanel.Background = Converter.GetBrushFromHexString("#FF999999");

                            // The image and the button share one Grid cell. Because of its right
                            // and top alignment, the 20 by 22 button sits over the image's
                            // top-right corner.
                            var box = new Grid();

                            Image im = new Image();
                            im.Source = dr.StructureImage.Source;
                            im.HorizontalAlignment = HorizontalAlignment.Left;
                            im.VerticalAlignment = VerticalAlignment.Top;
                            im.Width = 200;
                            im.Height = 140;
                            im.Tag = dr.StructureNumber;
                            box.Children.Add(im);

                            // The glyph comes from the Segoe MDL2 Assets font, so the button shows
                            // an icon rather than text.
                            var btn = new Button
                            {
                                Content = "\uE106",
                                FontSize = 12,
                                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                                FontWeight = FontWeights.Normal,
                                Background = System.Windows.Media.Brushes.Transparent,
                                BorderThickness = new Thickness(0),
                                Margin = new Thickness(0, 0, 0, 0),
                                HorizontalContentAlignment = HorizontalAlignment.Center,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                HorizontalAlignment = HorizontalAlignment.Right,
                                VerticalAlignment = VerticalAlignment.Top,
                                Width = 20,
                                Height = 22
                            };
                            btn.Click += DeleteDesignTabBtn_Click;
                            box.Children.Add(btn);
                            designTabStackPanel.Children.Add(box);

                            #region Property Fields and Values
                            string StructureNumber = dr.StructureNumber;
                            string StructureName = dr.StructureName;

                            string SystemType = StringUtilities.ConvertEnumSystemTypeToFriendly(dr.SystemType);
                            string MountingType = StringUtilities.ConvertEnumMountingTypeToFriendly(dr.MountingType);
                            // A null post material is shown and stored as "Steel".
                            string PostMaterial = dr.PostMaterial == null ? "Steel" : dr.PostMaterial;
                            string UseZone = dr.UseZone;
                            string AgeRange = StringUtilities.ConvertEnumAgeRangeToFriendly(dr.AgeRange);

                            string SurfacingType = dr.SurfacingType;
                            string SurfacingDepth = dr.SurfacingDepth;

                            // A null lock state is shown as "Unlocked" and a null lock date as
                            // "---".
                            string lockState = dr.LockState == null ? "Unlocked" : dr.LockState;
                            string lockDate = dr.LockDate == null ? "---" : dr.LockDate;
                            #endregion

                            #region Create Fields
                            // Six rows are always present, in this order. Surfacing rows may
                            // follow, and the two lock rows always come last, so every card has at
                            // least eight rows.
                            List<FieldType> fieldList = new List<FieldType>()
                            {
                                new FieldType()
                                {
                                    Name = "Structure#",
                                    Value = StructureNumber
                                },
                                new FieldType()
                                {
                                    Name = "System Type",
                                    Value = SystemType
                                },
                                new FieldType()
                                {
                                    Name = "Installation Type",
                                    Value = MountingType
                                },
                                new FieldType()
                                {
                                    Name = "Post Material",
                                    Value = PostMaterial
                                },
                                new FieldType()
                                {
                                    Name = "Use Zone",
                                    Value = UseZone
                                },
                                new FieldType()
                                {
                                    Name = "Age Range",
                                    Value = AgeRange
                                }
                            };

                            // Only an exactly empty string hides a surfacing row. A null value is
                            // not equal to string.Empty, so it still adds the row with no text.
                            if (SurfacingType != string.Empty)
                                fieldList.Add(new FieldType()
                                {
                                    Name = "Surfacing Type",
                                    Value = SurfacingType
                                });

                            if (SurfacingDepth != string.Empty)
                                fieldList.Add(new FieldType()
                                {
                                    Name = "Surfacing Depth",
                                    Value = SurfacingDepth
                                });

                            fieldList.Add(new FieldType()
                            {
                                Name = "Lock Status",
                                Value = lockState
                            });
                            fieldList.Add(new FieldType()
                            {
                                Name = "Lock Date",
                                Value = lockDate
                            });

                            StackPanel hs = new StackPanel();
                            hs.Orientation = Orientation.Vertical;
                            hs.Background = Converter.GetBrushFromHexString("#FFABABAB");

                            int recordNum = 1;
                            foreach (FieldType ft in fieldList)
                            {
                                // The first row keeps its place; each later row is pulled up 8
                                // units so the 26-unit rows sit closer together.
                                Thickness margin = recordNum == 1 ? new Thickness(0) : new Thickness(0, -8, 0, 0);

                                CreateStructureDataHStack(hs, margin, ft.Name, ft.Value);
                                recordNum++;
                            }

                            // hs always has children at this point, because fieldList holds at
                            // least eight entries.
                            if (hs.Children.Count > 0) designTabStackPanel.Children.Add(hs);
                            #endregion

                            DesignTabBorder.Child = designTabStackPanel;

                            // DesignTabData carries the friendly texts shown on the card, not the
                            // raw values from the file. SubmitGraphicsRequest gathers these
                            // objects from the cards into _Proposal.DesignTabDataList.
                            var dt = new DesignTabData();
                            dt.PDVersion = pdversion;
                            // For a file chosen through ReplaceKCD this is the path of the
                            // random-named copy, not the path the user picked.
                            dt.KCDFilename = filename;
                            dt.StructureNumber = StructureNumber;
                            dt.StructureName = StructureName;
                            dt.SystemType = SystemType;
                            dt.InstallationType = MountingType;
                            dt.PostMaterial = PostMaterial;
                            // Splits the use-zone text on 'x' and drops the feet marks. "25' x
                            // 30'" gives width "25" and length "30", which
                            // CreateDesignServiceOutputPDF joins back as "25' x 30'".
                            dt.UseZoneWidth = UseZone.Split('x')[0].Trim().Replace("'", "");
                            dt.UseZoneLength = UseZone.Split('x')[1].Trim().Replace("'", "");
                            // The thumbnail bytes are stored as a string. SubmitGraphicsRequest
                            // turns them back into bytes with DecodeToBytes.
                            dt.Image = Utilities.Utilities.EncodeToString(dr.ByteArray);
                            dt.SurfacingType = SurfacingType;
                            dt.SurfacingDepth = SurfacingDepth;
                            dt.AgeRange = AgeRange;
                            dt.Budget = string.Empty;
                            dt.ColorScheme = "See KCD";
                            dt.Notes = string.Empty;

                            // Sets the tag chain that DeleteDesignTabBtn_Click and
                            // SubmitGraphicsRequest depend on: the button's Tag is the card
                            // Border, and the Border's Tag is the DesignTabData.
                            DesignTabBorder.Tag = dt;
                            btn.Tag = DesignTabBorder;

                            DesignTabImagesWp.Children.Add(DesignTabBorder);

                            // The content area becomes visible once a card exists.
                            // SubmitGraphicsRequest gathers cards only while it is visible.
                            KCDContentControl.Visibility = Visibility.Visible;
                            #endregion
                        }

                        i++;

                        #region Save DesignTab
                        // The key joins name and number with '|', for example "Tower A|S100". A
                        // later tab with the same key still gets its own card but no dictionary
                        // entry, so both cards share one entry, and deleting either card removes
                        // it.
                        string dictionarykey = string.Format("{0}|{1}", dr.StructureName, dr.StructureNumber);
                        if (!_DesignTabDictionary.ContainsKey(dictionarykey))
                        {
                            // Parsing the tab's text makes a detached deep copy. SaveKCD can then
                            // rename its Header, replace its DesignLock and add it to a new
                            // document without changing xdoc or _xKCD.
                            XElement savedElement = XElement.Parse(designtab.ToString());
                            dr.DesignTabXElement = savedElement;
                            _DesignTabDictionary.Add(dictionarykey, dr);
                        }
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Adds one label/value row to a card. Both parts are borderless, transparent TextBoxes.
        /// The label, 105 units wide, cannot be clicked or tabbed to; the value, 80 units wide, is
        /// read-only but its text can still be selected.
        /// </summary>
        private void CreateStructureDataHStack(StackPanel destinationStack, Thickness margin, string fieldName, string fieldValue)
        {
            StackPanel hs = new StackPanel();
            hs.Orientation = Orientation.Horizontal;
            hs.Margin = margin;

            TextBox tb = new TextBox();
            tb.Text = fieldName;
            tb.Width = 105;
            tb.Height = 26;
            tb.FontWeight = FontWeights.DemiBold;
            tb.HorizontalContentAlignment = HorizontalAlignment.Left;
            tb.VerticalContentAlignment = VerticalAlignment.Center;
            tb.Padding = new Thickness(3, 3, 0, 0);
            tb.BorderThickness = new Thickness(0);
            tb.Background = Brushes.Transparent;
            tb.IsHitTestVisible = false;
            tb.IsTabStop = false;
            hs.Children.Add(tb);

            TextBox tbv = new TextBox();
            tbv.Text = fieldValue;
            tbv.Width = 80;
            tbv.Height = 26;
            tbv.FontWeight = FontWeights.Normal;
            tbv.HorizontalContentAlignment = HorizontalAlignment.Left;
            tbv.VerticalContentAlignment = VerticalAlignment.Center;
            tbv.Padding = new Thickness(3, 3, 0, 0);
            tbv.BorderThickness = new Thickness(0);
            tbv.Background = Brushes.Transparent;
            tbv.IsReadOnly = true;
            tbv.IsTabStop = false;
            hs.Children.Add(tbv);

            destinationStack.Children.Add(hs);
        }

        /// <summary>
        /// Removes a card after the user confirms. The type checks make sure the Button, Border,
        /// DesignTabData tag chain set in ReadKCDFile is present. Otherwise the click does nothing.
        /// </summary>
        private void DeleteDesignTabBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is Border && ((sender as Button).Tag as Border).Tag is DesignTabData)
            {
                Button btn = (sender as Button);
                Border b = (btn.Tag as Border);
                DesignTabData dt = (b.Tag as DesignTabData);

                string message = string.Format("Remove DesignTab {0}?", dt.StructureNumber);
                MessageBoxResult mbresult = MessageBox.Show(message, "Remove DesignTab", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbresult == MessageBoxResult.Yes)
                {
                    // Rebuilds the key from the card's DesignTabData. Name and number were copied
                    // from the same DesignTabInformation that formed the key in ReadKCDFile, so
                    // the two keys match, and SaveKCD will no longer write this structure.
                    string dictKey = string.Format("{0}|{1}", dt.StructureName, dt.StructureNumber);
                    if (_DesignTabDictionary.ContainsKey(dictKey))
                        _DesignTabDictionary.Remove(dictKey);

                    DesignTabImagesWp.Children.Remove(b);

                    // Hiding the content area when the last card is gone keeps
                    // SubmitGraphicsRequest from gathering an empty set of cards.
                    if (DesignTabImagesWp.Children.Count == 0)
                        KCDContentControl.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Lets the user pick one local KCD that replaces the current cards. The file is copied
        /// into the work folder and the copy is read.
        /// </summary>
        private void ReplaceKCD()
        {
            MessageBox.Show(string.Format("Please be sure to Add KCD files from your local computer.\n" +
                    "Attempting to Add a KCD file from a protected source \n" +
                    "such as a server or online storage location, may result\n" +
                    "in Submit Errors."), "File Warning", MessageBoxButton.OK);

            OpenFileDialog ofd = new OpenFileDialog()
            {
                Filter = "Quavivan KCD File|*.kcd",
                Multiselect = false
            };
            ofd.ShowDialog();

            // Cancelling the dialog leaves FileName empty, so nothing is cleared and the current
            // cards stay.
            if (ofd.FileName != null && ofd.FileName != string.Empty)
            {
                // The cards, the dictionary and the proposal's tab list are cleared before the
                // file is checked. A locked or unreadable file therefore leaves the window with no
                // structures. _xKCD and KCDStructureIndex keep what earlier reads added.
                DesignTabImagesWp.Children.Clear();
                _DesignTabDictionary.Clear();
                _Proposal.DesignTabDataList.Clear();

                // check if the file is locked
                FileStream fs;
                // TryOpenRead retries a locked file once a second, up to 1000 times. A false
                // result from it means the file could not be opened.
                var isFileLocked = !Utilities.Utilities.TryOpenRead(ofd.FileName, 1000, out fs);

                if (!isFileLocked)
                {
                    FileInfo kcdFileInfo = new FileInfo(ofd.FileName);
                    FileInfo fi = new FileInfo(ofd.FileName);
                    // Only names containing ".KCD" in any letter case go on; others are dropped
                    // without a message.
                    if (fi.Name.ToUpper().Contains(".KCD"))
                    {
                        // copy the file to the KCD_WORK folder

                        string rnd = PurchaseManager.Utilities.Utilities.GetRandomNumber(1000000, 9999999).ToString();
                        string destinationfile = PDU.Instance.KCD_WORK_Path + "\\PROPOSALS\\KCD_" + rnd + ".kcd";
                        File.Copy(fi.FullName, destinationfile);

                        // read the file

                        if (File.Exists(destinationfile) && new FileInfo(destinationfile).Length > 0)
                        {
                            ReadKCDFile(destinationfile, false);
                        }
                        else
                            MessageBox.Show("Unable to read the selected KCD because security on your computer has prevented access to the file.", "Add KCD Failed", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
                else
                    MessageBox.Show("The selected file appears to be locked and cannot be added at this time.", "Add KCD Failed", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        /// <summary>
        /// Handles the Yes and No buttons of the first question, matching the button text in any
        /// letter case. Yes opens ReplaceKCD and keeps this question shown; No moves on to the
        /// submit question in QStack2. Any other text does nothing.
        /// </summary>
        private void UploadKCDYesNoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button tb = sender as Button;
                switch (tb.Content.ToString().ToUpper())
                {
                    case "YES":
                        ReplaceKCD();
                        break;
                    case "NO":
                        QStack1.Visibility = Visibility.Collapsed;
                        QStack2.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the submit question. Yes starts SubmitGraphicsRequest; No returns to the first
        /// question by showing QStack1 again. Any other text does nothing.
        /// </summary>
        private void SubmitYesNoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button tb = sender as Button;
                switch (tb.Content.ToString().ToUpper())
                {
                    case "YES":
                        SubmitGraphicsRequest();
                        break;
                    case "NO":
                        QStack1.Visibility = Visibility.Visible;
                        QStack2.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }

        /// <summary>
        /// Deletes the temporary copies made during submit. A file that cannot be deleted is
        /// reported to the console and skipped, so the remaining files are still tried.
        /// </summary>
        private void DeleteFilesFromList(List<string> TempFilesToDelete)
        {
            try
            {
                foreach (string f in TempFilesToDelete)
                {
                    if (File.Exists(f))
                    {
                        try
                        {
                            File.Delete(f);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);
                        }
                    }
                }
            }
            catch { }
        }

        #region 4 Output Methods
        /// <summary>
        /// Creates the text output for the Design Services Proposal on upload of a KCD file. The
        /// design service names the request in the PDF ("Graphics Request", "Proposal Request", ...).
        /// </summary>
        internal static void CreateDesignServiceOutputPDF(MainWindow mw, DesignServicesData FormData, string designService)
        {
            #region Creating the output PDF
            // Builds the lines of the output PDF. Structures read from a KCD come first and use
            // their structure number as part number. Manually entered structures follow and are
            // numbered "Structure 1", "Structure 2" and so on. Addresses, attachments, the contact
            // and the form answers are then packed into one ProposalExt for the PDF helper.
            List<PurchasesDetailExt> purchasedetaillist = new List<PurchasesDetailExt>();

            if (FormData.DesignTabDataList.Count > 0)
            {
                foreach (DesignTabData dt in FormData.DesignTabDataList.Values)
                {
                    List<string> customs = new List<string>();
                    // Only the system type goes in as a custom item for KCD structures. Surfacing
                    // data is given only through SMInfo.
                    customs.Add(string.Format("System Type|{0}", dt.SystemType));

                    PurchasesDetailExt pem = new PurchasesDetailExt()
                    {
                        Image = dt.Image,
                        PartNumber = dt.StructureNumber,
                        Description = dt.StructureName,
                        ProductType = "Structure",
                        MountingType = dt.InstallationType,
                        SMInfo = dt.InstallationType == "Surface_Mount" ? string.Format("[Type: {0}, Depth: {1}]", dt.SurfacingType, dt.SurfacingDepth) : string.Empty,
                        PostMaterial = dt.PostMaterial,
                        UseZone = string.Format("{0}' x {1}'", dt.UseZoneWidth, dt.UseZoneLength),
                        AgeRange = dt.AgeRange,
                        CustomItemsList = customs,
                        PromoCode = dt.ColorScheme,
                    };
                    purchasedetaillist.Add(pem);
                }
            }

            if (FormData.ManualStructuresList.Count > 0)
            {
                int cnt = 1;
                foreach (DesignTabData dt in FormData.ManualStructuresList.Values)
                {
                    List<string> customs = new List<string>();
                    // The system type is converted to friendly text. When the converter returns an
                    // empty string, the raw value is used instead.
                    string cType = PurchaseManager.Utilities.StringUtilities.ConvertEnumSystemTypeToFriendly(dt.SystemType);
                    if (cType == string.Empty) cType = dt.SystemType;

                    // Manual structures carry system type, surfacing type and surfacing depth as
                    // "Name|Value" custom items, where KCD structures carry only the system type.
                    customs.Add(string.Format("System Type|{0}", cType));
                    customs.Add(string.Format("Surfacing Type|{0}", dt.SurfacingType));
                    customs.Add(string.Format("Surfacing Depth|{0}", dt.SurfacingDepth));

                    PurchasesDetailExt pem = new PurchasesDetailExt()
                    {
                        PartNumber = string.Format("Structure {0}", cnt),
                        Description = dt.StructureName,
                        ProductType = "Structure",
                        MountingType = StringUtilities.ConvertEnumMountingTypeToFriendly(dt.InstallationType),
                        SMInfo = dt.InstallationType == "Surface_Mount" ? string.Format("[Type: {0}, Depth: {1}]", dt.SurfacingType, dt.SurfacingDepth) : string.Empty,
                        PostMaterial = dt.PostMaterial,
                        UseZone = string.Format("{0}' x {1}'", dt.UseZoneWidth, dt.UseZoneLength),
                        AgeRange = StringUtilities.ConvertEnumAgeRangeToFriendly(dt.AgeRange),
                        CustomItemsList = customs,
                        PromoCode = dt.ColorScheme,
                        Note = dt.Notes
                    };
                    purchasedetaillist.Add(pem);
                    // The counter grows only for manual structures, so their part numbers start at
                    // 1 no matter how many KCD structures come before them.
                    cnt++;
                }
            }

            PurchasesDeliveryExt purchasedelivery =
                new PurchasesDeliveryExt()
                {
                    DeliveryName = FormData.DeliveryLocationName,
                    DeliveryAddress1 = FormData.DeliveryStreetAddress,
                    DeliveryAddress2 = FormData.DeliveryStreetAddress2,
                    DeliveryCity = FormData.DeliveryCity,
                    DeliveryState = FormData.DeliveryState,
                    DeliveryZip = FormData.DeliveryZip,
                    DeliveryCountry = FormData.DeliveryCountry
                };

            PurchasesInstall installinfo =
                new PurchasesInstall()
                {
                    InstallName = FormData.InstallLocationName,
                    InstallAddress1 = FormData.InstallStreetAddress,
                    InstallAddress2 = FormData.InstallStreetAddress2,
                    InstallCity = FormData.InstallCity,
                    InstallState = FormData.InstallState,
                    InstallZip = FormData.InstallZip,
                    InstallCountry = FormData.InstallCountry
                };

            // Copies the attachments into a new dictionary and skips any repeated key, so Add
            // cannot throw on a duplicate.
            Dictionary<string, FileAttachmentInfoExt> attachments = new Dictionary<string, FileAttachmentInfoExt>();
            foreach (KeyValuePair<string, FileAttachmentInfoExt> kv in FormData.AttachedFiles)
            {
                if (!attachments.ContainsKey(kv.Key))
                    attachments.Add(kv.Key, kv.Value);
            }

            // The contact for the PDF comes from the user named in the form data, through that
            // user's Contact_ID.
            PlayDesignerUser user = GALMELIN_Quavivan.GetPlayDesignerUserByUserName("PlayDesignerUsers", FormData.UserName);
            DistributorContactExt contact = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", user.Contact_ID);

            string cname = string.Empty;
            // The contact name is filled only when a first name exists, and the cell number only
            // when one is stored. Otherwise both stay empty.
            if (contact.Contact_First_Name != string.Empty)
                cname = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name);

            string cnum = string.Empty;
            if (contact.Contact_Cell != string.Empty)
                cnum = string.Format("{0}", contact.Contact_Cell);



            // The proposal number becomes the PurchaseID. Each bool answer is written as "Yes" or
            // "No", while ChildCap and FallHeight are always "Yes". designService names the
            // request type in the PDF.
            ProposalExt pData = new ProposalExt()
            {
                PurchaseID = FormData.ProposalNum,
                ProjectName = FormData.ProjectName,
                ProjectNumber = FormData.ProjectNumber,
                CompanyName = FormData.CompanyName,
                ProjectStandard = FormData.ProjectStandard,
                ProjectType = FormData.ProjectType,
                ProjectContract = FormData.PurchaseContract,
                ProjectEstShipDate = FormData.BidSubmissionDate,
                ContactName = cname,
                SalesResponsibleFirstName = FormData.SalesResponsibleFirstName,
                SalesResponsibleLastName = FormData.SalesResponsibleLastName,
                ContactPhone = FormData.RepPhone,
                ContactCell = cnum,
                ContactFax = FormData.RepFax,
                ContactEmail = FormData.RepEmail,
                CustomerNotes = FormData.GeneralNotes,
                ProjectNotes = FormData.ProposalOptions,
                Detail = purchasedetaillist,
                DeliveryData = purchasedelivery,
                FileAttachments = attachments,
                InstallData = installinfo,

                AgeRange = FormData.AgeRange,
                ExpectedRetailBudget = FormData.ExpectedRetailBudget,
                ADACompliance = FormData.ADACompliance == true ? "Yes" : "No",
                ACAD2D = FormData.ACAD2D == true ? "Yes" : "No",
                Graphics = FormData.Graphics == true ? "Yes" : "No",
                ChildCap = "Yes",
                FallHeight = "Yes",
                SQFT = FormData.SQFT == true ? "Yes" : "No",
                PlayAdv = FormData.PlayAdv == true ? "Yes" : "No",
                Option = FormData.Option,
                Phase = FormData.Phase,
                RequestType = FormData.RequestType,
                DesignService = designService,
                GraphicsType = FormData.GraphicsType,
                GraphicsFormat = FormData.GraphicsFormat,
                FlyThrough = FormData.FlyThru == true ? "Yes" : "No",
                DigiDeck = FormData.DigiDeck == true ? "Yes" : "No",
                PerimeterEquipment = FormData.PerimeterEquipment,
                GraphicsNotes = FormData.GraphicsNotes,
                FreestandingItems = FormData.FreestandingItems,
                SwingItems = FormData.SwingItems,
                OtherItems = FormData.OtherItems,
            };
            if (pData != null)
            {
                // The distributor is found by the proposal's company name. An unknown name passes
                // null to the PDF helper.
                DistributorCompanyExt dc = mw.DistributorCompanies.ContainsKey(pData.CompanyName) ? mw.DistributorCompanies[pData.CompanyName] : null;
                PurchaseManager.Utilities.PDFFunctions.CreateLegacyDCPDF(mw, dc, pData);
            }
            #endregion
        }

        /// <summary>
        /// Create an XDocument representation of the data to export to the hard drive
        /// </summary>
        private XDocument SaveKCD(DesignServicesData FormData, bool SaveToDisk, string filename)
        {
            // Builds a new KCD from _DesignTabDictionary and the shared project-property
            // singletons, and returns it. With no stored tabs or an empty tab list in FormData,
            // the returned document is empty and has no root. SubmitGraphicsRequest calls it with
            // SaveToDisk false and no file name, so no dialog opens and nothing is written to
            // disk.
            XDocument xdoc = new XDocument();

            if (_DesignTabDictionary.Count > 0 && FormData.DesignTabDataList.Count > 0)
            {
                bool? result = false;
                this.Cursor = Cursors.Wait;

                // The default name is "P" plus the trimmed proposal number, with no extension.
                string sKCDFilename = string.Format("P{0}", FormData.ProposalNum.Trim());
                // A save to disk without a file name opens a save dialog. When the dialog is
                // cancelled, only the cursor is reset; the default name stays and the document is
                // still built below.
                if (SaveToDisk && filename == string.Empty)
                {
                    SaveFileDialog sfd = new SaveFileDialog()
                    {
                        Filter = "KCD Files |*.kcd",
                        RestoreDirectory = true,
                        FileName = sKCDFilename
                    };

                    // If the dialog throws, it is shown again with no file name, and the result
                    // of that second dialog is used.
                    try { result = sfd.ShowDialog(); }
                    catch
                    {
                        sfd.FileName = string.Empty;
                        result = sfd.ShowDialog();
                    }

                    if (result == true)
                    {
                        sKCDFilename = sfd.FileName;
                    }
                    else
                    {
                        this.Cursor = Cursors.Arrow;
                    }
                }
                else if (SaveToDisk && filename != string.Empty)
                {
                    sKCDFilename = filename;
                }

                // Any exception while building ends the build. It is swallowed here, so the method
                // still returns whatever document had been built so far.
                try
                {
                    // begin the save process
                    if (sKCDFilename != string.Empty)
                    {
                        XElement xroot = new XElement("KCDFile");
                        xdoc = new XDocument(xroot);

                        #region write nodes
                        bool setConstants = true;
                        if (setConstants)
                        {
                            // The ADA counts on the shared ProjectProperties singleton are reset
                            // to zero before they are written. Values on the singleton that this
                            // method does not set, such as Budget or OrderDate, are written as the
                            // singleton currently holds them.
                            ProjectProperties.Instance.SP_ADA_Counts.OEC = 0;
                            ProjectProperties.Instance.SP_ADA_Counts.OAC = 0;
                            ProjectProperties.Instance.SP_ADA_Counts.ORC = 0;
                            ProjectProperties.Instance.SP_ADA_Counts.OGC = 0;
                            ProjectProperties.Instance.SP_ADA_Counts.OTC = 0;
                        }

                        ProjectProperties.Instance.SalesResponsibleFirstName = FormData.SalesResponsibleFirstName;
                        ProjectProperties.Instance.SalesResponsibleLastName = FormData.SalesResponsibleLastName;

                        ProjectProperties.Instance.ProjectName = FormData.ProjectName;
                        ProjectProperties.Instance.ProjectNumber = FormData.ProjectNumber;

                        // The account number comes from the distributor found for the signed-in
                        // user in the constructor.
                        ProjectProperties.Instance.AccountNum = Distributor.AccountNum;
                        ProjectProperties.Instance.ProjectNotes = FormData.GeneralNotes;
                        ProjectProperties.Instance.ProjectType = FormData.ProjectType;

                        // Always written as the RoofHeightOverride value of "0".
                        int zRoofHeight = 0;

                        DealerInformation.Instance.CompanyName = FormData.CompanyName;
                        DealerInformation.Instance.RepAbbrev = FormData.CompanyAbbrev;

                        string sContactName = string.Empty;
                        // Both database lookups below are retried after ThreadDelay with no limit
                        // until they return non-null, which keeps the UI thread waiting meanwhile.
                        Dictionary<string, PlayDesignerUserExt> pduexttable = PurchaseManager.Utilities.GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary("PlayDesignerUsers", "User_Name");
                        while (pduexttable == null)
                        {
                            PurchaseManager.Utilities.Utilities.ThreadDelay();
                            pduexttable = PurchaseManager.Utilities.GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary("PlayDesignerUsers", "User_Name");
                        }
                        // The sales contact name is filled only when the form's user exists in the
                        // table and the linked contact has a first name. Otherwise it is written
                        // empty.
                        if (pduexttable.ContainsKey(FormData.UserName))
                        {
                            PlayDesignerUserExt pdue = pduexttable[FormData.UserName];
                            DistributorContactExt dce = PurchaseManager.Utilities.GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", pdue.Contact_ID);
                            while (dce == null)
                            {
                                PurchaseManager.Utilities.Utilities.ThreadDelay();
                                dce = PurchaseManager.Utilities.GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", pdue.Contact_ID);
                            }

                            if (dce.Contact_First_Name != string.Empty)
                            {
                                sContactName = string.Format("{0} {1}", dce.Contact_First_Name, dce.Contact_Last_Name);
                            }
                        }
                        DealerInformation.Instance.SalesContactName = sContactName;

                        ProjectProperties.Instance.DeliveryLocationName = FormData.DeliveryLocationName;
                        ProjectProperties.Instance.DeliveryStreetAddress = FormData.DeliveryStreetAddress;
                        ProjectProperties.Instance.DeliveryStreetAddress2 = FormData.DeliveryStreetAddress2;
                        ProjectProperties.Instance.DeliveryCity = FormData.DeliveryCity;
                        ProjectProperties.Instance.DeliveryState = FormData.DeliveryState;
                        ProjectProperties.Instance.DeliveryZip = FormData.DeliveryZip;
                        ProjectProperties.Instance.DeliveryCountry = FormData.DeliveryCountry;
                        ProjectProperties.Instance.DeliveryContact = string.Empty;
                        ProjectProperties.Instance.DeliveryContactPhone = string.Empty;

                        // The install address is always written as given, never as the same as
                        // shipping or as to be decided.
                        ProjectProperties.Instance.InstallSameAsShipping = false;
                        ProjectProperties.Instance.InstallToBeDetermined = false;
                        ProjectProperties.Instance.InstallLocationName = FormData.InstallLocationName;
                        ProjectProperties.Instance.InstallStreetAddress = FormData.InstallStreetAddress;
                        ProjectProperties.Instance.InstallStreetAddress2 = FormData.InstallStreetAddress2;
                        ProjectProperties.Instance.InstallCity = FormData.InstallCity;
                        ProjectProperties.Instance.InstallState = FormData.InstallState;
                        ProjectProperties.Instance.InstallZip = FormData.InstallZip;
                        ProjectProperties.Instance.InstallCountry = FormData.InstallCountry;
                        ProjectProperties.Instance.InstallContactPhone = string.Empty;
                        ProjectProperties.Instance.InstallContact = string.Empty;

                        // The file version of the running assembly. It is written into the default
                        // GeneralOutput, where ReadKCDFile later reads it back with the "PM_"
                        // prefix.
                        var assem = Assembly.GetExecutingAssembly();
                        FileVersionInfo info = FileVersionInfo.GetVersionInfo(assem.Location);
                        string version = info.FileVersion;

                        /* DESIGN WITH ASTM USE ZONES */
                        #region ASTM Standards
                        if (FormData.ProjectStandard.Contains("ASTM F1487"))
                            ProjectProperties.Instance.ASTMUseZone = true;
                        else
                            ProjectProperties.Instance.ASTMUseZone = false;
                        #endregion

                        // XAttribute rejects a null value by throwing, so any null property on the
                        // singletons ends the build through the outer catch. The project
                        // properties hold everything except the underlay, letter, views, output
                        // and structures.
                        XElement xproperties = new XElement("ProjectProperties",
                            new XAttribute("ProjectName", ProjectProperties.Instance.ProjectName),
                            new XAttribute("Budget", ProjectProperties.Instance.Budget),
                            new XAttribute("OrderDate", ProjectProperties.Instance.OrderDate),
                            new XAttribute("ProjectNumber", ProjectProperties.Instance.ProjectNumber),
                            new XAttribute("AccountNum", ProjectProperties.Instance.AccountNum),
                            new XAttribute("CustGroup", ProjectProperties.Instance.CustGroup),
                            new XAttribute("ProjectNotes", ProjectProperties.Instance.ProjectNotes),
                            new XAttribute("ProjectType", ProjectProperties.Instance.ProjectType),
                            new XAttribute("RequestedShipDate", ProjectProperties.Instance.RequestedShipDate),
                            new XAttribute("RequestedRecieptDate", ProjectProperties.Instance.RequestedRecieptDate),
                            new XAttribute("SalesOriginId", ProjectProperties.Instance.SalesOriginId),
                            new XAttribute("Contract", ProjectProperties.Instance.Contract),

                            new XAttribute("DlvMode", ProjectProperties.Instance.DlvMode),
                            new XAttribute("DlvTerm", ProjectProperties.Instance.DlvTerm),
                            new XAttribute("PaymentTerms", ProjectProperties.Instance.PaymentTerms),
                            new XAttribute("PayMode", ProjectProperties.Instance.PayMode),
                            new XAttribute("SalesResponsibleFirstName", ProjectProperties.Instance.SalesResponsibleFirstName),
                            new XAttribute("SalesResponsibleLastName", ProjectProperties.Instance.SalesResponsibleLastName),
                            new XAttribute("SalesTakerFirstName", ProjectProperties.Instance.SalesTakerFirstName),
                            new XAttribute("SalesTakerLastName", ProjectProperties.Instance.SalesTakerLastName),

                            new XAttribute("Freight", ProjectProperties.Instance.Freight),
                            new XAttribute("CustomerName", ProjectProperties.Instance.CustomerName),
                            new XAttribute("Zone", ProjectProperties.Instance.ASTMUseZone),
                            new XAttribute("SP_OEC", ProjectProperties.Instance.SP_ADA_Counts.OEC),
                            new XAttribute("SP_OAC", ProjectProperties.Instance.SP_ADA_Counts.OAC),
                            new XAttribute("SP_ORC", ProjectProperties.Instance.SP_ADA_Counts.ORC),
                            new XAttribute("SP_OGC", ProjectProperties.Instance.SP_ADA_Counts.OGC),
                            new XAttribute("SP_OTC", ProjectProperties.Instance.SP_ADA_Counts.OTC));

                        XElement xAttachmentNotes = new XElement("AttachmentNotes");
                        // Each attachment note keeps its line number. An empty note type is
                        // written as "Internal". Only "External" notes keep their note and memo as
                        // plain text; all other notes are encrypted with a fixed key.
                        foreach (var notes in ProjectProperties.Instance.AttachmentNotesDictionary)
                        {
                            XElement xNote = new XElement("AttachmentNote");
                            XAttribute xLineNumber = new XAttribute("LineNumber", notes.Key);
                            xNote.Add(xLineNumber);

                            XAttribute xNoteType = new XAttribute("NoteType", notes.Value.NoteType != string.Empty ? notes.Value.NoteType : "Internal");
                            xNote.Add(xNoteType);

                            XElement xNoteValue = new XElement(
                                "Note",
                                xNoteType.Value == "External" ? notes.Value.Note : Security.Encrypt(notes.Value.Note, "NOTES_KEY_PLACEHOLDER"));
                            xNote.Add(xNoteValue);

                            XElement xNoteMemo = new XElement(
                                "Memo",
                                xNoteType.Value == "External" ? notes.Value.Memo : Security.Encrypt(notes.Value.Memo, "NOTES_KEY_PLACEHOLDER"));
                            xNote.Add(xNoteMemo);

                            xAttachmentNotes.Add(xNote);
                        }
                        xproperties.Add(xAttachmentNotes);

                        // These global settings are fixed: automatic calculation and metric units
                        // off, and no roof height override.
                        XElement xsettings = new XElement("GlobalSettings",
                            new XAttribute("AutoCalc", "False"),
                            new XAttribute("MetricUnits", "False"),
                            new XAttribute("RoofHeightOverride", zRoofHeight.ToString()));
                        xproperties.Add(xsettings);

                        XElement xconfigRep = new XElement("DealerInformation",
                            new XAttribute("CompanyName", DealerInformation.Instance.CompanyName),
                            new XAttribute("RepAbbrev", DealerInformation.Instance.RepAbbrev),
                            new XAttribute("SalesContactName", DealerInformation.Instance.SalesContactName));
                        xproperties.Add(xconfigRep);

                        XElement xconfigCust = new XElement("CustomerAddress",
                            new XAttribute("Line1", ProjectProperties.Instance.CustomerAddressLine1),
                            new XAttribute("Line2", ProjectProperties.Instance.CustomerAddressLine2),
                            new XAttribute("City", ProjectProperties.Instance.CustomerAddressCity),
                            new XAttribute("State", ProjectProperties.Instance.CustomerAddressState),
                            new XAttribute("Zip", ProjectProperties.Instance.CustomerAddressZip),
                            new XAttribute("Country", ProjectProperties.Instance.CustomerCountry),
                            new XAttribute("Phone", ProjectProperties.Instance.CustomerAddressPhone),
                            new XAttribute("Contact", ProjectProperties.Instance.CustomerAddressContact));
                        xproperties.Add(xconfigCust);

                        XElement xsp = new XElement("Shipping",
                            new XAttribute("Name", ProjectProperties.Instance.DeliveryLocationName),
                            new XAttribute("StreetAddress", ProjectProperties.Instance.DeliveryStreetAddress),
                            new XAttribute("StreetAddress2", ProjectProperties.Instance.DeliveryStreetAddress2),
                            new XAttribute("City", ProjectProperties.Instance.DeliveryCity),
                            new XAttribute("State", ProjectProperties.Instance.DeliveryState),
                            new XAttribute("Zip", ProjectProperties.Instance.DeliveryZip),
                            new XAttribute("Country", ProjectProperties.Instance.DeliveryCountry),
                            new XAttribute("Contact", ProjectProperties.Instance.DeliveryContact),
                            new XAttribute("Phone", ProjectProperties.Instance.DeliveryContactPhone));
                        xproperties.Add(xsp);

                        XElement xip = new XElement("Installation",
                            new XAttribute("SameAsShipping", ProjectProperties.Instance.InstallSameAsShipping),
                            new XAttribute("TBD", ProjectProperties.Instance.InstallToBeDetermined),

                            new XAttribute("Name", ProjectProperties.Instance.InstallLocationName),
                            new XAttribute("StreetAddress", ProjectProperties.Instance.InstallStreetAddress),
                            new XAttribute("StreetAddress2", ProjectProperties.Instance.InstallStreetAddress2),
                            new XAttribute("City", ProjectProperties.Instance.InstallCity),
                            new XAttribute("State", ProjectProperties.Instance.InstallState),
                            new XAttribute("Zip", ProjectProperties.Instance.InstallZip),
                            new XAttribute("Country", ProjectProperties.Instance.InstallCountry),
                            new XAttribute("Phone", ProjectProperties.Instance.InstallContactPhone),
                            new XAttribute("Contact", ProjectProperties.Instance.InstallContact));
                        xproperties.Add(xip);

                        // Write ProjectProperties
                        xdoc.Root.Add(xproperties);

                        // Insert Underlay if present
                        if (_Underlay != null)
                        {
                            // An underlay kept from an earlier file is reused as it is. The
                            // default below has an empty image, a scale and opacity of 1, and a
                            // fixed transform.
                            xdoc.Root.Add(_Underlay);
                        }
                        else
                        {
                            XElement xunderlay = new XElement("Underlay",
                                new XElement("ImageStream", ""),
                                new XElement("ScaleFactor", "1"),
                                new XElement("Opacity", "1"),
                                new XElement("UnderlayTransform", "1,0,0,1,5000,5000"));

                            xdoc.Root.Add(xunderlay);
                        }

                        // Write ClientLetter
                        if (_ClientLetter != null)
                        {
                            xdoc.Root.Add(_ClientLetter);
                        }
                        else
                        {
                            // The default client letter is dated with the server's date in the
                            // short date format of the current culture.
                            DateTime ServerTimeDate = PurchaseManager.Utilities.GALMELIN_Operations.GetSQLServerTime();
                            XElement xclientletter = new XElement("ClientLetter",
                            new XAttribute("Date", ServerTimeDate.Date.ToShortDateString()));
                            xdoc.Root.Add(xclientletter);
                        }

                        // Write Custom3DViews
                        if (_Custom3DViews != null)
                        {
                            xdoc.Root.Add(_Custom3DViews);
                        }
                        else
                        {
                            XElement xcustomview = new XElement("Custom3DViews");
                            xdoc.Root.Add(xcustomview);
                        }

                        // Write GeneralOutput
                        if (_GeneralOutput != null)
                        {
                            xdoc.Root.Add(_GeneralOutput);
                        }
                        else
                        {
                            XElement xsettingreports = new XElement("GeneralOutput");

                            // The default output section turns every report off and records this
                            // program's file version, which ReadKCDFile later reads back.
                            XElement xreports = new XElement("OutputReports",
                                new XAttribute("BOM", "False"),
                                new XAttribute("ClientLetter", "False"),
                                new XAttribute("ComplianceListing", "False"),
                                new XAttribute("DesignSummary", "False"),
                                new XAttribute("OrderForm", "False"),
                                new XAttribute("PrintedView3D", "False"),
                                new XAttribute("PEMCoverPage", "False"),
                                new XAttribute("PrintedView3DCustom", "False"),
                                new XAttribute("RepPriceQuote", "False"),
                                new XAttribute("TopViewSite", "False"),
                                new XAttribute("TopViewStructure", "False"),
                                new XAttribute("TopViewFooting", "False"),
                                new XAttribute("SitePlanFooting", "False"),
                                new XAttribute("PlayDesignerVersion", string.Format("PurchaseManager{0}", version)));

                            XElement xprint3D = new XElement("PrintedView3D",
                                new XAttribute("SelectedViews", string.Empty));
                            xreports.Add(xprint3D);
                            xsettingreports.Add(xreports);

                            XElement xtopviewsitenotes = new XElement("TopViewSite");
                            xsettingreports.Add(xtopviewsitenotes);

                            xdoc.Root.Add(xsettingreports);
                        }

                        #region STRUCTURE
                        // Writes every stored tab in dictionary order. The first tab with a given
                        // Header keeps it; a repeat is renamed with "_" plus the running count of
                        // tabs written so far. For headers A, B, A the third tab becomes "A_3". A
                        // tab without a Header attribute throws, and the outer catch ends the
                        // build.
                        List<string> DTabHeaders = new List<string>();
                        int structcnt = 1;
                        foreach (KeyValuePair<string, DesignTabInformation> kv in _DesignTabDictionary)
                        {
                            // xdtab is the element stored in the dictionary, not a copy. The
                            // Header rename and the new DesignLock therefore remain on it for
                            // later calls to this method.
                            XElement xdtab = kv.Value.DesignTabXElement;
                            string val = xdtab.Attribute("Header").Value;
                            if (!DTabHeaders.Contains(val))
                            {
                                DTabHeaders.Add(val);
                                #region Apply DesignLock
                                try
                                {
                                    // Only tabs whose lock was valid when read are handled. From
                                    // the decrypted LockValue and LockDate only the text before
                                    // the first '~' is kept. It is then joined with structure
                                    // number, system type, project name and project number, such
                                    // as "S100~None~Park~P1", and encrypted again with the
                                    // configured salt. Any failure leaves the tab's lock as read.
                                    if (kv.Value.DesignLock)
                                    {
                                        XElement xDesignLock = new XElement("DesignLock");
                                        string pname = ProjectProperties.Instance.ProjectName;
                                        string pnumber = ProjectProperties.Instance.ProjectNumber;
                                        string sNumber = kv.Value.StructureNumber + "~" + kv.Value.SystemType + "~" + pname + "~" + pnumber;
                                        string lockValue = xdtab.Element("DesignLock").Attribute("LockValue").Value;
                                        string lockDate = xdtab.Element("DesignLock").Attribute("LockDate").Value;
                                        string headerValue = Security.Decrypt(lockValue, PDU.Instance.Salt);
                                        string headerDate = Security.Decrypt(lockDate, PDU.Instance.Salt);
                                        string val2 = headerValue.Split('~')[0].Trim();
                                        string val3 = headerDate.Split('~')[0].Trim();
                                        string newvalue = Security.Encrypt(val2 + "~" + sNumber, PDU.Instance.Salt);
                                        string newdate = Security.Encrypt(val3 + "~" + sNumber, PDU.Instance.Salt);
                                        if (xdtab.Element("DesignLock") != null)
                                            xdtab.Element("DesignLock").Remove();
                                        xDesignLock.SetAttributeValue("LockValue", newvalue);
                                        xDesignLock.SetAttributeValue("LockDate", newdate);
                                        // The new lock is put right after StructureProperties.
                                        // When the tab has no such element, the old lock has
                                        // already been removed and no new one is added.
                                        XElement sProps = xdtab.Element("StructureProperties");
                                        if (sProps != null)
                                            sProps.AddAfterSelf(xDesignLock);
                                    }
                                }
                                catch { }
                                #endregion

                                // The first save adds the detached tab itself; a later save adds a
                                // copy, because LINQ to XML copies elements that already have a
                                // parent.
                                xdoc.Root.Add(xdtab);
                                structcnt++;
                            }
                            else
                            {
                                // The renamed header is added to the list but is not checked
                                // against headers already in it.
                                val = string.Format("{0}_{1}", val, structcnt);
                                xdtab.Attribute("Header").Value = val;
                                DTabHeaders.Add(val);

                                #region Apply DesignLock
                                try
                                {
                                    if (kv.Value.DesignLock)
                                    {
                                        XElement xDesignLock = new XElement("DesignLock");
                                        string pname = ProjectProperties.Instance.ProjectName;
                                        string pnumber = ProjectProperties.Instance.ProjectNumber;
                                        string sNumber = kv.Value.StructureNumber + "~" + kv.Value.SystemType + "~" + pname + "~" + pnumber;
                                        string lockValue = xdtab.Element("DesignLock").Attribute("LockValue").Value;
                                        string lockDate = xdtab.Element("DesignLock").Attribute("LockDate").Value;
                                        string headerValue = Security.Decrypt(lockValue, PDU.Instance.Salt);
                                        string headerDate = Security.Decrypt(lockDate, PDU.Instance.Salt);
                                        string val2 = headerValue.Split('~')[0].Trim();
                                        string val3 = headerDate.Split('~')[0].Trim();
                                        string newvalue = Security.Encrypt(val2 + "~" + sNumber, PDU.Instance.Salt);
                                        string newdate = Security.Encrypt(val3 + "~" + sNumber, PDU.Instance.Salt);
                                        if (xdtab.Element("DesignLock") != null)
                                            xdtab.Element("DesignLock").Remove();
                                        xDesignLock.SetAttributeValue("LockValue", newvalue);
                                        xDesignLock.SetAttributeValue("LockDate", newdate);
                                        // For a renamed tab the new lock is added as the tab's
                                        // last child, not after StructureProperties.
                                        xdtab.Add(xDesignLock);
                                    }
                                }
                                catch { }
                                #endregion

                                xdoc.Root.Add(xdtab);
                                structcnt++;
                            }
                        }

                        #endregion

                        // Creates the work folder and its PROPOSALS folder when they are missing.
                        // The file is written only when no file with that name exists yet, so an
                        // existing file is left as it is, without a message.
                        if (SaveToDisk)
                        {
                            if (!Directory.Exists(PDU.Instance.KCD_WORK_Path))
                                Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);

                            string BASE_Path = PDU.Instance.KCD_WORK_Path + "PROPOSALS\\";
                            if (!Directory.Exists(BASE_Path))
                                Directory.CreateDirectory(BASE_Path);

                            if (!File.Exists(sKCDFilename))
                            {
                                xdoc.Save(sKCDFilename);
                                this.UpdateLayout();
                                Console.WriteLine(string.Format("{0} saved successfully.", sKCDFilename));
                                this.Cursor = Cursors.Arrow;
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        this.Cursor = Cursors.Arrow;
                    }
                }
                catch { }
            }

            // Resets the cursor on every path, including the early exit when there are no tabs.
            this.Cursor = Cursors.Arrow;

            return xdoc;
        }
        #endregion

        /// <summary>
        /// If valid the DesignTab DesignServicesData Request will be sent to Quavivan
        /// </summary>
        private async void SubmitGraphicsRequest()
        {
            #region Matching Method Variables
            // Runs the whole submit on the UI thread and awaits only the two delays. Each step
            // adds lines to SubmitLog, and lines starting with "ERROR:" later decide which emails
            // are sent. The steps are: copy form values, confirm, gather cards, write database
            // rows, check the stored proposal, then build and upload the KCD and attachments,
            // notify, create the PDF and log. When the check fails, the proposal is trashed and
            // only an error report is made.
            List<string> TempFilesToDelete = new List<string>();
            string databaseError = string.Empty;
            string databaseDetailsError = string.Empty;
            string databaseAttachedFilesError = string.Empty;
            string databaseKCDError = string.Empty;
            string xdocError = string.Empty;
            string SubmitLog = string.Empty;
            #endregion

            if (_Proposal != null)
            {
                _Proposal.ProjectName = ProjectNameTb.Text.Trim();

                // Each option is the text of the item shown in its combo box, which is the label
                // that GetComboBoxItemsFromDatabase added.
                _Proposal.GraphicsType = GraphicsTypeCb.SelectionBoxItem.ToString();
                _Proposal.PerimeterEquipment = PerimeterCb.SelectionBoxItem.ToString();
                _Proposal.GraphicsFormat = GraphicsFormatCb.SelectionBoxItem.ToString();
                // A switch left in the indeterminate state counts as off.
                _Proposal.FlyThru = FlyThruSwitch.IsChecked.GetValueOrDefault();
                _Proposal.DigiDeck = DigiDeckSwitch.IsChecked.GetValueOrDefault();
                _Proposal.GraphicsNotes = GraphicsNotesTb.Text;

                _Proposal.Graphics = true;
                // The KCD flag is set when at least one card exists, before the user confirms.
                _Proposal.KCD = DesignTabImagesWp.Children.Count > 0;

                // The proposal number is generated again here, so the stored number, the KCD name
                // and the remote folders all use this new number. Its ID and date come from the
                // server's time, the date written as month/day/year.
                _Proposal.ProposalNum = string.Format("{0}", PurchaseManager.Utilities.Utilities.GenerateProposalNumber(10000000, 99999999));

                DateTime ServerTime = PurchaseManager.Utilities.GALMELIN_Operations.GetSQLServerTime();
                string UniqueProposalID = PurchaseManager.Utilities.StringUtilities.ReturnUniqueValue(ServerTime);
                _Proposal.ProposalID = UniqueProposalID;
                _Proposal.Date = string.Format("{0}/{1}/{2}", ServerTime.Month, ServerTime.Day, ServerTime.Year);

                #region FTP connection
                PlayDesignerConfig Config = new PlayDesignerConfig();
                SFTPCredentials creds = new SFTPCredentials()
                {
                    Host = Security.Decrypt(Config.SFTP_Host, Config.Salt),
                    Port = 22,
                    UserName = Security.Decrypt("ENCRYPTED_SFTP_USERNAME_PLACEHOLDER", Config.Salt),
                    Password = Security.Decrypt("ENCRYPTED_SFTP_PASSWORD_PLACEHOLDER", Config.Salt)
                };
                #endregion

                #region Submit Message
                // The success message names the service set in the constructor.
                string successmessage = string.Format(
                    "{0} Submitted to Quavivan.\n" +
                    "Press Ok to generate the {0} PDF.", _Proposal.DesignService);

                string message = string.Format("Submit Graphics Request?");
                MessageBoxResult confirm = MessageBox.Show(message, "Submit", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // Answering No leaves the window open with the form values already copied into
                // _Proposal.
                if (confirm == MessageBoxResult.Yes)
                #endregion
                {
                    #region Gather DesignTabs
                    // Cards are gathered in display order under the keys "Structure 1", "Structure
                    // 2" and so on. The versions of their source files are listed once each:
                    // versions "PM_1", "PM_1", "PM_2" give "PM_1, PM_2" once the trailing ", " is
                    // cut.
                    if (KCDContentControl.Visibility == Visibility.Visible)
                    {
                        int kcount = 1;
                        List<string> VersionList = new List<string>();
                        string VerstionListText = string.Empty;
                        foreach (var kborder in DesignTabImagesWp.Children)
                        {
                            if (kborder is Border && (kborder as Border).Child != null && (kborder as Border).Tag != null && (kborder as Border).Tag is DesignTabData)
                            {
                                Border kb = (kborder as Border);
                                DesignTabData dt = (kb.Tag as DesignTabData);
                                if (!VersionList.Contains(dt.PDVersion))
                                {
                                    VersionList.Add(dt.PDVersion);
                                    VerstionListText += string.Format("{0}, ", dt.PDVersion);
                                }
                                // Restores the thumbnail bytes from the string stored in
                                // ReadKCDFile. A null or empty image gives an empty array.
                                dt.ThumbnailByteArray = dt.Image != null && dt.Image != string.Empty ? Utilities.Utilities.DecodeToBytes(dt.Image) : new byte[] { };
                                _Proposal.DesignTabDataList.Add(string.Format("Structure {0}", kcount), dt);
                                kcount++;
                            }
                        }
                        if (VerstionListText.Substring(VerstionListText.Length - 2, 2) == ", ") VerstionListText = VerstionListText.Substring(0, VerstionListText.Length - 2);
                        _Proposal.PDVersions = VerstionListText;
                    }
                    #endregion

                    // ProposalNumTb must show the new number before the KCD name below is formed
                    // from it.
                    ProposalNumTb.Text = _Proposal.ProposalNum;
                    ProposalDateTb.Text = _Proposal.Date;

                    #region Proposals Database Table
                    databaseError = PurchaseManager.Utilities.GALMELIN_Operations.CreateProposal(_Proposal, _MainWindow.UserInformation.User_Name, "Proposals");
                    // The second call's result is appended to the first, so an error from either
                    // call is seen.
                    databaseError += PurchaseManager.Utilities.GALMELIN_Operations.CreateProposalExt(_Proposal, "ProposalsExt");
                    #endregion

                    #region Proposal Details Database Table
                    // Manual structures go to the Details table. KCD structures go to the KCD
                    // table through the same CreateProposalDetails call with a different table
                    // name. Attachment records follow. Each step runs only when its list has
                    // entries, and the table names come from the configured data-source map.
                    if (_Proposal.ManualStructuresList.Count > 0)
                    {
                        string Message = string.Format("Writing the Proposal Details to the table:\n{0}", PDU.Instance.ProposalDataSource["Proposals"]["Details"]);
                        SubmitLog += Message + string.Format("\n\n");

                        databaseDetailsError = PurchaseManager.Utilities.GALMELIN_Operations.CreateProposalDetails(_Proposal, PDU.Instance.ProposalDataSource["Proposals"]["Details"]);
                        if (databaseDetailsError != string.Empty)
                            SubmitLog += string.Format("ERROR: Database error writing to the table {0}:\n{1}\n\n", PDU.Instance.ProposalDataSource["Proposals"]["Details"], databaseDetailsError);
                    }
                    #endregion

                    #region Proposal KCD Database Table
                    if (_Proposal.DesignTabDataList.Count > 0)
                    {
                        string Message = string.Format("Writing the Proposal KCD to the table:\n{0}", PDU.Instance.ProposalDataSource["Proposals"]["KCD"]);
                        SubmitLog += Message + string.Format("\n\n");

                        databaseKCDError = PurchaseManager.Utilities.GALMELIN_Operations.CreateProposalDetails(_Proposal, PDU.Instance.ProposalDataSource["Proposals"]["KCD"]);
                        if (databaseKCDError != string.Empty)
                            SubmitLog += string.Format("ERROR: Database error writing to the table {0}:\n{1}\n\n", PDU.Instance.ProposalDataSource["Proposals"]["KCD"], databaseKCDError);
                    }
                    #endregion

                    #region Proposal FileAttachments Database Table
                    if (_Proposal.AttachedFiles.Count > 0)
                    {
                        string Message = string.Format("Writing the Proposal Attachment Files to the table:\n{0}", PDU.Instance.ProposalDataSource["Proposals"]["AttachedFiles"]);
                        SubmitLog += Message + string.Format("\n\n");

                        databaseAttachedFilesError = PurchaseManager.Utilities.GALMELIN_Operations.CreateProposalAttachedFiles(_Proposal, PDU.Instance.ProposalDataSource["Proposals"]["AttachedFiles"]);
                        if (databaseAttachedFilesError != string.Empty)
                            SubmitLog += string.Format("ERROR: Database error writing to the table {0}:\n{1}\n\n", PDU.Instance.ProposalDataSource["Proposals"]["AttachedFiles"], databaseAttachedFilesError);
                    }
                    #endregion

                    // After the pause, the proposal is read back by its new number. The files are
                    // sent only when that record exists with a non-empty number and none of the
                    // four database calls returned an error.
                    await Utilities.Utilities.DelayWrite(3);
                    DesignServicesData testprop = PurchaseManager.Utilities.GALMELIN_Operations.GetProposalByProposalNum("Proposals", _Proposal.ProposalNum);

                    bool nodatabaseErrors = false;
                    if (databaseError == string.Empty && databaseDetailsError == string.Empty && databaseKCDError == string.Empty && databaseAttachedFilesError == string.Empty)
                        nodatabaseErrors = true;


                    if (testprop != null && testprop.ProposalNum != string.Empty && nodatabaseErrors)
                    {
                        #region Write KCD

                        // Builds the KCD in memory only. A null result would be logged and shown
                        // as an error.
                        XDocument xdocument = SaveKCD(_Proposal, false, string.Empty);
                        xdocError = xdocument == null ? "Error generating KCD file" : string.Empty;
                        if (xdocError != string.Empty)
                        {
                            SubmitLog += string.Format("ERROR: Unable to generate the KCD file from the existing DesignTabs.\n\n");
                            MessageBox.Show("Unable to generate the KCD file from the existing DesignTabs.", "KCD Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                        }

                        // The KCD is uploaded only when tabs were gathered from the cards.
                        if (xdocError == string.Empty && _Proposal.DesignTabDataList.Count > 0)
                        {
                            string KCD_Filename = string.Format("P{0}", ProposalNumTb.Text.Trim());
                            string proposalsPath = PDU.Instance.KCD_WORK_Path + "PROPOSALS\\";
                            string savefilepath = proposalsPath;
                            string savefilename = KCD_Filename + ".kcd";
                            // The local copy gets an eight-digit random suffix, so for number
                            // 12345678 it could be "P1234567840112233.kcd". It is uploaded under
                            // the plain name "P12345678.kcd" into
                            // /PROPOSALS/KCD/12345678/ORIGINAL/, the folder the constructor
                            // downloads from.
                            string randomfilename = KCD_Filename + PurchaseManager.Utilities.Utilities.GetRandomNumber(10000000, 99999999).ToString() + ".kcd";

                            string ProposalNumFolderPath = string.Format("/PROPOSALS/KCD/{0}/", _Proposal.ProposalNum);
                            if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, ProposalNumFolderPath))
                            {
                                PurchaseManager.Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, ProposalNumFolderPath, false);
                            }

                            try
                            {
                                bool speechEnabled = true;

                                #region KCD_ORIGINAL Directory
                                string KCD_ORIGINAL_Path = string.Format("{0}ORIGINAL/", ProposalNumFolderPath);
                                // Each remote folder is created when missing and then checked
                                // again. A folder that is still missing adds an "ERROR:" line that
                                // later switches the emails to the error branch.
                                if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, KCD_ORIGINAL_Path))
                                {
                                    string Message = string.Format("Creating the remote directory:\n{0}", KCD_ORIGINAL_Path);
                                    SubmitLog += Message + string.Format("\n\n");
                                    PurchaseManager.Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, KCD_ORIGINAL_Path, false);
                                }
                                if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, KCD_ORIGINAL_Path))
                                {
                                    string Message = string.Format("ERROR: Cannot find the remote directory:\n{0}", KCD_ORIGINAL_Path);
                                    SubmitLog += Message + string.Format("\n\n");
                                }
                                #endregion

                                #region KCD_REVISIONS Directory
                                string KCD_REVISIONS_Path = string.Format("{0}REVISIONS/", ProposalNumFolderPath);
                                if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, KCD_REVISIONS_Path))
                                {
                                    string Message = string.Format("Creating the remote directory:\n{0}", KCD_REVISIONS_Path);
                                    SubmitLog += Message + string.Format("\n\n");
                                    PurchaseManager.Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, KCD_REVISIONS_Path, false);
                                }
                                if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, KCD_REVISIONS_Path))
                                {
                                    string Message = string.Format("ERROR: Cannot find the remote directory:\n{0}", KCD_REVISIONS_Path);
                                    SubmitLog += Message + string.Format("\n\n");
                                }
                                #endregion

                                #region PROPOSAL Directory
                                if (!Directory.Exists(savefilepath))
                                {
                                    string Message = string.Format("Creating the local directory:\n{0}", savefilepath);
                                    SubmitLog += Message + string.Format("\n\n");

                                    try
                                    {
                                        Directory.CreateDirectory(savefilepath);
                                    }
                                    catch
                                    {
                                        SubmitLog += string.Format("ERROR: Unable to create the local directory:\n{0}\n\n", savefilepath);
                                    }
                                }
                                #endregion

                                #region KCD File
                                string localsavePath = savefilepath + randomfilename;
                                // The local copy is written to the work folder and put on the
                                // delete list once it exists, so it is removed when the submit
                                // ends.
                                xdocument.Save(localsavePath);

                                if (File.Exists(localsavePath))
                                {
                                    string Message = string.Format("Uploading the file:\n{0}\nto the path:\n{1}", randomfilename, (KCD_ORIGINAL_Path + savefilename));
                                    SubmitLog += Message + string.Format("\n\n");
                                    PurchaseManager.Utilities.GTPWEBSRV1.UploadKCDToVault(creds, randomfilename, savefilename, savefilepath, KCD_ORIGINAL_Path);
                                    string MessageB = string.Format("Adding file:\n{0}\nto TempFilesToDelete List", localsavePath);
                                    SubmitLog += MessageB + string.Format("\n\n");
                                    TempFilesToDelete.Add(localsavePath);

                                    if (speechEnabled) PurchaseManager.Utilities.Speech.Say("Uploading KCD file", 2);

                                    // The upload is confirmed by looking for the file under its
                                    // final name in ORIGINAL.
                                    if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPFile(creds, savefilename, KCD_ORIGINAL_Path))
                                    {
                                        string MessageC = string.Format("ERROR: Cannot find the file:\n{0}\nin the remote path:\n{1}", savefilename, KCD_ORIGINAL_Path);
                                        SubmitLog += MessageC + string.Format("\n\n");
                                    }
                                }
                                else
                                {
                                    string Message = string.Format("ERROR: Cannot find the file:\n{0}\nin the path:\n{1}", randomfilename, localsavePath);
                                    SubmitLog += Message + string.Format("\n\n");

                                    PurchaseManager.Utilities.Speech.Say(Message.Replace("ERROR: ", ""), 2);
                                }
                                #endregion
                            }
                            catch (Exception e)
                            {
                                bool speechEnabled = true;

                                string failMessage = "An unknown error has prevented the KCD file from uploading to Quavivan.";
                                SubmitLog += failMessage + string.Format("\n\n");

                                if (speechEnabled) PurchaseManager.Utilities.Speech.Say(failMessage, 1);
                                MessageBox.Show(failMessage, "KCD Upload Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                            }
                        }
                        #endregion

                        #region Transfer Attachments
                        // Each attachment file is handled on its own. A missing source file is
                        // logged with "ERROR:" and skipped.
                        if (_Proposal.AttachedFiles.Count > 0)
                        {
                            #region Configuration and Booleans
                            bool speechEnabled = true;
                            bool debug = true;

                            if (speechEnabled && _Proposal.AttachedFiles.Count > 0)
                                PurchaseManager.Utilities.Speech.Say("Uploading Attached files", 2);

                            SubmitLog += string.Format("Starting to Upload Attached files ({0})\n", _Proposal.AttachedFiles.Count);
                            SubmitLog += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n\n", _Proposal.AttachedFiles.Count);
                            #endregion

                            #region Read KID files in Dictionary
                            foreach (KeyValuePair<string, FileAttachmentInfoExt> file in _Proposal.AttachedFiles)
                            {
                                // The source path joins the attachment's folder and file name with
                                // a backslash.
                                string attachmentFullPath = string.Format("{0}\\{1}", file.Value.DirectoryName, file.Value.Filename);
                                if (!File.Exists(attachmentFullPath))
                                {
                                    SubmitLog += string.Format("ERROR: Cannot find: {0}\nSkipping File Attachment\n\n", attachmentFullPath);
                                }
                                else
                                {
                                    string mesesage = string.Format("Initializing Upload of {0}", file.Value.Filename);
                                    SubmitLog += mesesage + string.Format("\n\n");
                                    if (debug) Console.WriteLine(mesesage);

                                    #region Assure all FTP folders are created
                                    // Attachments go under /PROPOSALS/{number}/ATTACHMENTS/, a
                                    // different tree from the KCD's /PROPOSALS/KCD/{number}/. The
                                    // folders are checked again for each file.
                                    string ProposalNumFolderPath = string.Format("/PROPOSALS/{0}/", _Proposal.ProposalNum);
                                    if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, ProposalNumFolderPath))
                                    {
                                        string Message = string.Format("Creating FTP directory {0}", ProposalNumFolderPath);
                                        SubmitLog += Message + string.Format("\n\n");
                                        if (debug) Console.WriteLine(Message);

                                        PurchaseManager.Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, ProposalNumFolderPath, false);
                                    }
                                    if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, ProposalNumFolderPath))
                                    {
                                        SubmitLog += string.Format("ERROR: Proposal Folder {0} not found on FTP\n\n", ProposalNumFolderPath);
                                    }

                                    string Attachment_Path = string.Format("{0}ATTACHMENTS/", ProposalNumFolderPath);
                                    if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, Attachment_Path))
                                    {
                                        string Message = string.Format("Creating FTP directory {0}", Attachment_Path);
                                        SubmitLog += Message + string.Format("\n\n");
                                        if (debug) Console.WriteLine(Message);

                                        PurchaseManager.Utilities.GTPWEBSRV1.CreateSFTPDirectory(creds, Attachment_Path, false);
                                    }
                                    if (!PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPDirectory(creds, Attachment_Path))
                                    {
                                        SubmitLog += string.Format("ERROR: Attachments Folder {0} not found on FTP\n\n", Attachment_Path);
                                    }
                                    #endregion

                                    #region COPY the original file to the working file
                                    string proposalsPath = PDU.Instance.KCD_WORK_Path + "PROPOSALS\\";

                                    string randomNum = PurchaseManager.Utilities.Utilities.GetRandomNumber(10000000, 99999999).ToString();
                                    FileInfo fi = new FileInfo(attachmentFullPath);

                                    // The working copy's name has its spaces removed and carries a
                                    // random eight-digit number and the original extension, so
                                    // copies of the same file do not collide in the work folder.
                                    string updatedFilename = file.Value.Filename.Replace(" ", "");

                                    int extLength = fi.Extension.Length;
                                    int fvLength = updatedFilename.Length;
                                    string FilenameNum = updatedFilename.Substring(0, fvLength - (extLength + 1)) + randomNum + string.Format("{0}", fi.Extension);

                                    string copylocation = proposalsPath + FilenameNum;
                                    // When a copy with that name already exists, it is deleted and
                                    // copied again, each step logging its own failure. Either way
                                    // the copy goes on the delete list.
                                    if (File.Exists(attachmentFullPath))
                                    {
                                        if (!File.Exists(copylocation))
                                        {
                                            string Message = string.Format("Copying file:\n{0}\nto the copy path:\n{1}", attachmentFullPath, copylocation);
                                            SubmitLog += Message + string.Format("\n\n");
                                            if (debug) Console.WriteLine(Message);

                                            Directory.CreateDirectory(proposalsPath);
                                            File.Copy(attachmentFullPath, copylocation);

                                            string MessageB = string.Format("Adding file:\n{0}\nto TempFilesToDelete List", copylocation);
                                            SubmitLog += MessageB + string.Format("\n\n");
                                            TempFilesToDelete.Add(copylocation);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                File.Delete(copylocation);
                                                SubmitLog += string.Format("Deleted the file:\n{0}\n\n", copylocation);
                                            }
                                            catch
                                            {
                                                SubmitLog += string.Format("ERROR: Unable to delete the duplicate file:\n{0}\n\n", copylocation);
                                            }
                                            try
                                            {
                                                File.Copy(attachmentFullPath, copylocation);
                                                SubmitLog += string.Format("Copied the file:\n{0}to the path:{1}\n\n", attachmentFullPath, copylocation);
                                            }
                                            catch
                                            {
                                                SubmitLog += string.Format("ERROR: Unable to copy the file:\n{0}to the path:{1}\n\n", attachmentFullPath, copylocation);
                                            }

                                            TempFilesToDelete.Add(copylocation);
                                        }
                                    }
                                    #endregion

                                    // Only a non-empty copy is uploaded, stored under the
                                    // attachment's original file name in ATTACHMENTS. An empty or
                                    // missing copy adds an "ERROR:" line instead.
                                    if (File.Exists(copylocation) && new FileInfo(copylocation).Length > 0)
                                    {
                                        string Message = string.Format("Uploading the file:\n{0}\nto path:\n{1}", file.Value.Filename, Attachment_Path);
                                        SubmitLog += Message + string.Format("\n\n");

                                        PurchaseManager.Utilities.GTPWEBSRV1.UploadKCDToVault(creds,
                                            FilenameNum,
                                            file.Value.Filename,
                                            proposalsPath,
                                            Attachment_Path);
                                    }
                                    else if (File.Exists(copylocation) && new FileInfo(copylocation).Length == 0)
                                    {
                                        SubmitLog += string.Format("ERROR: Source Location found but the file is empty\n\n");
                                    }
                                    else if (!File.Exists(copylocation))
                                    {
                                        SubmitLog += string.Format("ERROR: Source Location not found: {0}\n\n", copylocation);
                                    }

                                    // Once the log holds any error, the whole log is shown again
                                    // after every later attachment.
                                    if (SubmitLog.ToUpper().Contains("ERROR:"))
                                        MessageBox.Show(SubmitLog, "File Upload Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                                }
                            }
                            #endregion
                        }
                        #endregion

                        #region Email Notifications
                        // With no "ERROR:" in the log, the user is told the request was sent and a
                        // card email goes to the graphics board. For the developer user or the
                        // second fixed user name, the TestSwitch decides: on turns both emails
                        // off, off turns both on.
                        if (!SubmitLog.ToUpper().Contains("ERROR:"))
                        {
                            #region Message Body - No Errors

                            bool SendNotificationEmail = true;
                            bool SendTrelloEmail = true;

                            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser || _MainWindow.UserInformation.User_Name == "Developer.PC")
                            { 
                                // overrides for the Team Check Emails //
                                if (TestSwitch.IsChecked.GetValueOrDefault())
                                {
                                    SendNotificationEmail = false;
                                    SendTrelloEmail = false;
                                }
                                else
                                {
                                    SendNotificationEmail = true;
                                    SendTrelloEmail = true;
                                }
                            }

                            if (SendNotificationEmail)
                            {
                                // The recipient is the contact found for the proposal's user name.
                                Utilities.Utilities.GetNameAndEmailFromUsername(_Proposal.UserName, out string contactname, out string contactemail);

                                EmailData emaildata = new EmailData() 
                                { 
                                    ToList = new List<(string name, string email)>() { (contactname, contactemail) },
                                    Subject = "Graphics Request Sent"
                                };

                                // The composer receives the proposal and the email data, with an
                                // empty log.
                                EmailComposer emc = new EmailComposer(_MainWindow, _Proposal, emaildata, string.Empty);
                                // The composer opens only for Quavivan-class users. For everyone
                                // else it is created but not shown.
                                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") emc.ShowDialog();
                            }

                            if (SendTrelloEmail)
                            {
                                string GraphicsName = "Trello Graphics Board";
                                string GraphicsTrelloEmail = "graphics.board+BOARD_ID_PLACEHOLDER@boards.trello.com";

                                EmailData emaildata = new EmailData();
                                emaildata.Subject = "Trello > Graphics Department";
                                emaildata.ToList = new List<(string name, string email)>() { (GraphicsName, GraphicsTrelloEmail) };
                                emaildata.CCList = new List<(string name, string email)>() { ("Graphics Department", "graphics@company.example") };

                                EmailComposer emc = new EmailComposer(_MainWindow, _Proposal, emaildata, string.Empty);
                                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") emc.ShowDialog();
                            }

                            // The PDF is created only after the user closes the success message.
                            MessageBox.Show(successmessage, "Submittal Successful", MessageBoxButton.OK);
                            #endregion

                            CreateDesignServiceOutputPDF(_MainWindow, _Proposal, "Graphics Request");
                        }
                        else
                        {
                            #region Message Body - With Errors
                            // The error branch notifies the user but does not send the board
                            // email, except when the developer override turns both emails on. A
                            // report containing the full log is prepared for the developer
                            // address, and the composer is shown only to the developer user.
                            EmailData emaildata = new EmailData();
                            bool SendNotificationEmail = true;
                            bool SendTrelloEmail = false;

                            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser || _MainWindow.UserInformation.User_Name == "Developer.PC")
                            {
                                // overrides for the Team Check Emails //
                                if (TestSwitch.IsChecked.GetValueOrDefault())
                                {
                                    SendNotificationEmail = false;
                                    SendTrelloEmail = false;
                                }
                                else
                                {
                                    SendNotificationEmail = true;
                                    SendTrelloEmail = true;
                                }
                            }

                            if (SendNotificationEmail)
                            {
                                PurchaseManager.Utilities.Utilities.GetNameAndEmailFromUsername(_Proposal.UserName, out string contactname, out string contactemail);
                                emaildata = new EmailData() { ToList = new List<(string name, string email)>() { (contactname, contactemail) } };
                                emaildata.Subject = "Graphics Request Sent with some errors";

                                EmailComposer emc = new EmailComposer(_MainWindow, _Proposal, emaildata, string.Empty);
                                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") emc.ShowDialog();
                            }

                            if (SendTrelloEmail)
                            {
                                string GraphicsName = "Trello Graphics Board";
                                string GraphicsTrelloEmail = "graphics.board+BOARD_ID_PLACEHOLDER@boards.trello.com";

                                emaildata = new EmailData();
                                emaildata.Subject = "Trello > Graphics Department";
                                emaildata.ToList = new List<(string name, string email)>() { (GraphicsName, GraphicsTrelloEmail) };
                                emaildata.CCList = new List<(string name, string email)>() { ("Graphics Department", "graphics@company.example") };

                                EmailComposer emc = new EmailComposer(_MainWindow, _Proposal, emaildata, string.Empty);
                                if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") emc.ShowDialog();
                            }

                            bool sendErrorReport = true;
                            if (sendErrorReport)
                            {
                                EmailData devemaildata = new EmailData();
                                devemaildata.Subject = "Design Services Error Report";
                                devemaildata.ToList = new List<(string name, string email)>() { ("Developer Contact", "developer@company.example") };
                                SubmitLog = string.Format("**** Submit Failure due to file upload errors ****\n\n") + SubmitLog;

                                EmailComposer emc = new EmailComposer(_MainWindow, _Proposal, devemaildata, SubmitLog);
                                if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser) emc.ShowDialog();
                            }

                            // Shows the full log in a scrolling 640 by 480 box. The PDF is still
                            // created afterwards.
                            PurchaseManager.UI.Helpers.ScrollerMsgBox smb = new PurchaseManager.UI.Helpers.ScrollerMsgBox(
                                "Submittal Sent with some errors. ", SubmitLog, "Arial", System.Windows.Media.Brushes.WhiteSmoke, 640, 480);
                            smb.ShowDialog();
                            #endregion

                            CreateDesignServiceOutputPDF(_MainWindow, _Proposal, "Graphics Request");
                        }
                        #endregion

                        // The log is stored against the proposal number in the design-services
                        // log, in both email branches.
                        PurchaseManager.Utilities.GALMELIN_Operations.UpdateDesignServicesLog("Proposals.Log", _Proposal.ProposalNum, SubmitLog);
                    }
                    else
                    {
                        // The database check failed, so the stored proposal is moved to the trash,
                        // and none of the files are sent.
                        PurchaseManager.Utilities.GALMELIN_Operations.TrashRestoreProposal(_Proposal.ProposalNum, true, "Proposals");
                        #region Email Notifications
                        bool sendErrorReport = true;

                        if (sendErrorReport)
                        {
                            #region Message Body

                            EmailData devemaildata = new EmailData();
                            devemaildata.Subject = "Design Services Error Report";
                            devemaildata.ToList = new List<(string name, string email)>() { ("Developer Contact", "developer@company.example") };

                            SubmitLog = string.Format("**** Submit Failure due to database errors ****\n\n") + SubmitLog;

                            // Adds the KCD build error, when there is one, to the report sent to
                            // the developer address.
                            if (xdocError != string.Empty)
                                SubmitLog += string.Format("KCD Write Error:\n{0}", xdocError);

                            SubmitLog += string.Format("**** No KCD file or File Attachments were uploaded. ****\n");

                            EmailComposer emc = new EmailComposer(_MainWindow, _Proposal, devemaildata, SubmitLog);
                            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser) emc.ShowDialog();
                            #endregion
                        }
                        #endregion

                        PurchaseManager.UI.Helpers.ScrollerMsgBox smb = new PurchaseManager.UI.Helpers.ScrollerMsgBox(
                                "Error Sending Submittal", SubmitLog, "Arial", System.Windows.Media.Brushes.WhiteSmoke, 640, 480);
                        smb.ShowDialog();

                        PurchaseManager.Utilities.GALMELIN_Operations.UpdateDesignServicesLog("Proposals.Log", _Proposal.ProposalNum, SubmitLog);
                    }

                    // Waits before deleting the temporary copies, then closes the window. After a
                    // database failure the delete list is empty.
                    await Utilities.Utilities.DelayWrite(3);
                    DeleteFilesFromList(TempFilesToDelete);
                    this.Close();
                }
            }
            else
            {
                MessageBox.Show("Error Submitting Proposal. Please fill out any missing information before submitting.", "DesignServicesData Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        private void AddFilesBtn_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
