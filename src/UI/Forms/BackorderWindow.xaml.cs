/*
 * Drives a dialog that splits a purchase's line items into backordered or awaiting-parts
 * selections and writes the result to the database. The constructor fills the header fields and
 * builds rows for structure headers, components and parts, reading extra design tabs from a
 * downloaded KCD file when the purchase names one. It then lays out buttons for one of four
 * BackorderMode values and re-ticks rows saved earlier. Every row checkbox is registered in
 * _Checkboxes, and the Checked/Unchecked handlers keep the Backordered flags on the tagged data
 * objects in step with the ticks. The action buttons call CaptureCheckboxes to rebuild Detail,
 * Parts and BackorderItems from those flags, then store awaiting-parts records, mark the purchase
 * shipped, or turn the same PurchasesExt into a new backorder purchase opened in
 * PurchaseManagerWindow.
 */
using PurchaseManager.DataStructures;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for BackorderWindow.xaml
    /// </summary>
    public partial class BackorderWindow : Window
    {
        Dictionary<string, PurchasesDetailExt> _BackorderDictionary = new Dictionary<string, PurchasesDetailExt>();
        /// <summary>
        /// Maps a detail's DetailID, or a part's PartGUID, to every checkbox created for it. Header
        /// checkboxes carry Tag = List{detail}, component checkboxes carry Tag = List{component,
        /// detail}, and part checkboxes carry the PurchasesPartsExt itself. When a header checkbox
        /// exists it is registered before its component checkboxes; CaptureCheckboxes relies on
        /// that order, and the header handlers use the list to tick or untick a whole structure.
        /// </summary>
        Dictionary<string, List<CheckBox>> _Checkboxes = new Dictionary<string, List<CheckBox>>();

        private MainWindow _MainWindow;
        private PurchasesExt _Purchase;
        private DistributorCompanyExt _Distributor;
        private int _PageSize = 100;
        /// <summary>
        /// Starts as the purchase's CustomerNotes and follows edits in CustomerNoteTb once the
        /// window has rendered; the status-changing buttons write it back to the original
        /// purchase's GeneralNotes field.
        /// </summary>
        private string OriginalPurchaseCustomerNote = string.Empty;
        /// <summary>
        /// Text of BOCustomerNoteTb; becomes CustomerNotes of the new backorder in CreateBackorder
        /// and stays empty unless that box is edited after rendering.
        /// </summary>
        private string BackorderCustomerNote = string.Empty;
        /// <summary>
        /// Chooses the title, colours, action buttons and field groups the constructor shows.
        /// </summary>
        private BackorderMode _Mode = BackorderMode.Backorder;

        /// <summary>
        /// Rows saved earlier in the awaiting and backorder tables. They are loaded in the
        /// constructor only when the purchase is awaiting parts or is a backorder, and
        /// CheckboxesFromPurchase reads them to restore ticks; otherwise they stay empty and
        /// nothing is re-ticked.
        /// </summary>
        List<PurchasesDetailExt> awaiting_details = new List<PurchasesDetailExt>();
        List<PurchasesPartsExt> awaiting_parts = new List<PurchasesPartsExt>();
        List<BasicCompData> backorderitems = new List<BasicCompData>();

        /// <summary>
        /// Setup order matters: header fields first, then the rows, then the mode-specific layout,
        /// and last the restoring of saved ticks, which needs the checkboxes to exist already.
        /// </summary>
        public BackorderWindow(MainWindow mw, PurchasesExt purchase, BackorderMode bomode)
        {
            InitializeComponent();
            _MainWindow = mw;
            _Mode = bomode;
            _Purchase = purchase;
            // Captured before any text box is filled, so the note written back later starts from
            // the stored value.
            OriginalPurchaseCustomerNote = _Purchase.CustomerNotes;
            // Looked up from the purchase's company abbreviation; PopulatePurchase and
            // GetLeadTimeForPartNumber both dereference it.
            _Distributor = _MainWindow.GetDistributorFromAbbrev(_Purchase.CompanyAbbrev);

            // Runs before any row is built; the row builders read _MainWindow.LeadTimesDictionary
            // for each row's lead-time column.
            Utilities.Utilities.GetLeadTimes(_MainWindow);

            // The carrier combo is filled before PopulatePurchase, which selects the saved
            // shipping company by its text.
            PopulateShippingCoCb();

            bool statusok = PopulatePurchase(purchase);

            if (statusok)
            {
                PopulateLineItems();

                // Initial visibility of the SO-to-BO button. Unlike SONumTb_TextChanged there is
                // no 11-character test here, because that handler is attached only after
                // rendering.
                if (SONumTb.Text != string.Empty && SONumTb.Text.Contains("SO-"))
                {
                    TransformSOBtn.Visibility = Visibility.Visible;
                }

                // The two awaiting-parts modes share a grey layout and differ in whether the
                // Create or the Update button is visible. The two backorder modes use the
                // green/yellow layout, and ShipWithBackorder also shows carrier, tracking number
                // and ship date. Any other value keeps the XAML defaults.
                switch (_Mode)
                {
                    case BackorderMode.OnDockAwaitingParts:
                        this.Title = "Set Purchase Status";
                        CreateOnDockAwaitingPartsBtn.Visibility = Visibility.Visible;
                        CreateOnDockAwaitingPartsBtn.Margin = new Thickness(5, 0, 5, 0);
                        UpdateAwaitingPartsBtn.Visibility = Visibility.Hidden;
                        CreateOnDockAwaitingPartsBtn.Visibility = Visibility.Visible;
                        CreateBackOrderBtn.Visibility = Visibility.Hidden;
                        ShipAndCreateBackOrderBtn.Visibility = Visibility.Hidden;
                        ClearAwaitingPartsBtn.Visibility = Visibility.Visible;
                        BOPIDDateStack.Visibility = Visibility.Collapsed;
                        SONum2Stack.Visibility = Visibility.Visible;
                        SONumStack.Visibility = Visibility.Collapsed;
                        GreenStackPanel.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                        BOGrid.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                        BOFieldStack.Visibility = Visibility.Collapsed;
                        ShippingCoStack.Visibility = Visibility.Collapsed;
                        PROTrackingNumStack.Visibility = Visibility.Collapsed;
                        ShipDateStack.Visibility = Visibility.Collapsed;
                        Exp1Stack.Visibility = Visibility.Visible;
                        Exp2Stack.Visibility = Visibility.Hidden;
                        Exp3Stack.Visibility = Visibility.Hidden;
                        break;
                    case BackorderMode.EditAwaitingParts:
                        this.Title = "Edit Awaiting Parts";
                        CreateOnDockAwaitingPartsBtn.Visibility = Visibility.Visible;
                        CreateOnDockAwaitingPartsBtn.Margin = new Thickness(5, 0, 5, 0);
                        UpdateAwaitingPartsBtn.Visibility = Visibility.Visible;
                        CreateOnDockAwaitingPartsBtn.Visibility = Visibility.Hidden;
                        CreateBackOrderBtn.Visibility = Visibility.Hidden;
                        ShipAndCreateBackOrderBtn.Visibility = Visibility.Hidden;
                        ClearAwaitingPartsBtn.Visibility = Visibility.Visible;
                        BOPIDDateStack.Visibility = Visibility.Collapsed;
                        SONum2Stack.Visibility = Visibility.Visible;
                        SONumStack.Visibility = Visibility.Collapsed;
                        GreenStackPanel.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                        BOGrid.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                        BOFieldStack.Visibility = Visibility.Collapsed;
                        ShippingCoStack.Visibility = Visibility.Collapsed;
                        PROTrackingNumStack.Visibility = Visibility.Collapsed;
                        ShipDateStack.Visibility = Visibility.Collapsed;
                        Exp1Stack.Visibility = Visibility.Visible;
                        Exp2Stack.Visibility = Visibility.Hidden;
                        Exp3Stack.Visibility = Visibility.Hidden;
                        break;

                    // Only this mode exposes the carrier, PRO tracking and ship-date fields that
                    // ShipAndCreateBackOrderBtn_Click requires to be filled.
                    case BackorderMode.ShipWithBackorder:
                        this.Title = "Ship with Backorder";
                        UpdateAwaitingPartsBtn.Visibility = Visibility.Hidden;
                        CreateOnDockAwaitingPartsBtn.Visibility = Visibility.Hidden;
                        CreateBackOrderBtn.Visibility = Visibility.Hidden;
                        ShipAndCreateBackOrderBtn.Visibility = Visibility.Visible;
                        ClearAwaitingPartsBtn.Visibility = Visibility.Hidden;
                        BOPIDDateStack.Visibility = Visibility.Visible;
                        SONum2Stack.Visibility = Visibility.Hidden;
                        SONumStack.Visibility = Visibility.Visible;
                        GreenStackPanel.Background = Brushes.LightGreen;
                        BOGrid.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFFFCE29");
                        BOFieldStack.Visibility = Visibility.Visible;
                        ShippingCoStack.Visibility = Visibility.Visible;
                        PROTrackingNumStack.Visibility = Visibility.Visible;
                        ShipDateStack.Visibility = Visibility.Visible;
                        Exp1Stack.Visibility = Visibility.Hidden;
                        Exp2Stack.Visibility = Visibility.Visible;
                        Exp3Stack.Visibility = Visibility.Hidden;
                        break;
                    // Shipping fields are hidden here; CreateBackorder still needs SO#, BO# and an
                    // estimated ship date.
                    case BackorderMode.Backorder:
                        this.Title = "Backorder";
                        UpdateAwaitingPartsBtn.Visibility = Visibility.Hidden;
                        CreateOnDockAwaitingPartsBtn.Visibility = Visibility.Hidden;
                        CreateBackOrderBtn.Visibility = Visibility.Visible;
                        CreateBackOrderBtn.Margin = new Thickness(5, 0, 5, 0);
                        ShipAndCreateBackOrderBtn.Visibility = Visibility.Hidden;
                        ClearAwaitingPartsBtn.Visibility = Visibility.Hidden;
                        BOPIDDateStack.Visibility = Visibility.Visible;
                        SONum2Stack.Visibility = Visibility.Hidden;
                        GreenStackPanel.Background = Brushes.LightGreen;
                        BOGrid.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFFFCE29");
                        BOFieldStack.Visibility = Visibility.Visible;
                        ShippingCoStack.Visibility = Visibility.Collapsed;
                        PROTrackingNumStack.Visibility = Visibility.Collapsed;
                        ShipDateStack.Visibility = Visibility.Collapsed;
                        SONumStack.Visibility = Visibility.Visible;
                        Exp1Stack.Visibility = Visibility.Hidden;
                        Exp2Stack.Visibility = Visibility.Hidden;
                        Exp3Stack.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }


                // Only purchases already marked awaiting parts or already a backorder have saved
                // rows to restore.
                if (purchase.AwaitingParts || purchase.IsBackorder)
                {
                    // A null result is taken as a failed query and repeated after a delay, with no
                    // limit, so the dialog stays blocked until the database answers. The same
                    // pattern is used for the other loads in this window.
                    awaiting_details = Utilities.GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail.Awaiting", purchase.PurchaseID, true, true, false, false);
                    while (awaiting_details == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        awaiting_details = Utilities.GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail.Awaiting", purchase.PurchaseID, true, true, false, false);
                    }

                    awaiting_parts = Utilities.GALMELIN_Operations.GetPurchasesPartsExt("PurchasesParts.Awaiting", purchase.PurchaseID);
                    while (awaiting_parts == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        awaiting_parts = Utilities.GALMELIN_Operations.GetPurchasesPartsExt("PurchasesParts.Awaiting", purchase.PurchaseID);
                    }

                    // Falls back to the purchase's own ID when no reference is set; after
                    // PopulatePurchase the two are normally equal.
                    if (purchase.ReferencePurchaseID == string.Empty && purchase.AwaitingParts) purchase.ReferencePurchaseID = purchase.PurchaseID;

                    // Saved backorder rows are looked up by both the reference ID and the purchase
                    // ID.
                    backorderitems = Utilities.GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder", purchase.ReferencePurchaseID, purchase.PurchaseID);
                    while (backorderitems == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        backorderitems = Utilities.GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder", purchase.ReferencePurchaseID, purchase.PurchaseID);
                    }

                    // Must run after PopulateLineItems. It ticks existing checkboxes, and because
                    // their handlers are already attached, each tick also sets the Backordered
                    // flags on the tagged data.
                    CheckboxesFromPurchase(purchase);
                }
            }
            else this.Close();
        }
        /// <summary>
        /// Attaching these handlers only after the content has rendered keeps the text set during
        /// construction from firing them, so only user edits reach them.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            SONumTb.TextChanged += SONumTb_TextChanged;
            CustomerNoteTb.TextChanged += CustomerNoteTb_TextChanged;
            BOCustomerNoteTb.TextChanged += BOCustomerNoteTb_TextChanged;
        }

        /// <summary>
        /// Fills ShippingCoCb with one item per CarrierType list entry, using the trimmed Type text
        /// as each item's content.
        /// </summary>
        private void PopulateShippingCoCb()
        {
            List<ListType> lt_cartypes = Utilities.GALMELIN_Operations.GetListTypesFromDatabase(new List<ListType>(), "CarrierType");
            while (lt_cartypes == null)
            {
                Utilities.Utilities.ThreadDelay();
                lt_cartypes = Utilities.GALMELIN_Operations.GetListTypesFromDatabase(new List<ListType>(), "CarrierType");
            }

            if (lt_cartypes == null)
            {
                string errmsg = "GetListTypesFromDatabase Error. Unable to connect to the Quavivan database server.";
                System.Console.WriteLine(errmsg);
            }
            else
            {
                // Clearing the items also drops the current selection, so after a carrier edit the
                // carrier has to be picked again.
                ShippingCoCb.Items.Clear();
                foreach (ListType lt in lt_cartypes)
                {
                    ShippingCoCb.Items.Add(new ComboBoxItem() { Content = lt.Type.Trim() });
                }
            }
        }

        /// <summary>
        /// Shows the SO-to-BO button only for text that contains "SO-" and is exactly 11 characters
        /// long, e.g. "SO-" followed by eight more characters; any other text collapses it.
        /// </summary>
        private void SONumTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SONumTb.Text != string.Empty && SONumTb.Text.Contains("SO-") && SONumTb.Text.Length == 11)
            {
                TransformSOBtn.Visibility = Visibility.Visible;
            }
            else TransformSOBtn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Copies purchase fields into the header text boxes and prepares the values a new
        /// backorder would use: the database server's current date and a fresh backorder ID.
        /// Returns true once all fields are filled; the constructor builds rows only on true.
        /// </summary>
        public bool PopulatePurchase(PurchasesExt purchase)
        {
            ProjectNameTb.Text = purchase.ProjectName;
            PurchaseIDTb.Text = purchase.ReferencePurchaseID;
            PurchaseDateTb.Text = purchase.Date;

            // Server time rather than local time, so the backorder date and the generated ID
            // follow the database clock.
            DateTime dt = Utilities.GALMELIN_Operations.GetSQLServerTime();
            string ds = dt.ToShortDateString();
            BODateTb.Text = ds;

            // Overwrites ReferencePurchaseID with the purchase's own ID, replacing the value shown
            // above. From here on both IDs match until CreateBackorder swaps them, so the delete
            // and status calls keyed on ReferencePurchaseID address this purchase.
            purchase.ReferencePurchaseID = purchase.PurchaseID;
            PurchaseIDTb.Text = purchase.ReferencePurchaseID;

            // Generated from the server time; CreateBackorder reads this box back as the
            // PurchaseID of the new backorder.
            string boid = Utilities.StringUtilities.ReturnUniqueValue(dt);
            BOPurchaseIDTb.Text = boid;

            ProjectNumTb.Text = purchase.ProjectNumber;
            PONumTb.Text = purchase.ProjectPONum;

            SONumTb.Text = purchase.SONumber != string.Empty ? purchase.SONumber : string.Empty;
            SONum2Tb.Text = purchase.SONumber != string.Empty ? purchase.SONumber : string.Empty;

            BONumTb.Text = purchase.BONumber != string.Empty ? purchase.BONumber : string.Empty;

            DistributorNameTb.Text = _Distributor.Company_Name;
            SalesRespNameTb.Text = string.Format("{0} {1}", purchase.SalesResponsibleFirstName, purchase.SalesResponsibleLastName);

            // Selects the stored carrier by its text; the combo was filled in the constructor just
            // before this call.
            ShippingCoCb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(ShippingCoCb, _Purchase.ShippingCompany);
            TrackingNumTb.Text = _Purchase.TrackingNumber;
            BOShipDateTb.Text = string.Empty;
            try
            {
                // This text is the stored ship date treated as unset, and an empty string is
                // treated the same way; both leave BOShipDateTb blank.
                string nullValue = "1/1/1900 12:00:00 AM";
                if (_Purchase.ShipDateTime != nullValue && _Purchase.ShipDateTime != "")
                {
                    // Parsed as US English, then written as month/day/year without leading zeros;
                    // text that fails to parse lands in the catch and leaves the box empty.
                    DateTime dtshipdatetime = DateTime.Parse(_Purchase.ShipDateTime, System.Globalization.CultureInfo.GetCultureInfo("en-us"));
                    BOShipDateTb.Text = string.Format("{0}/{1}/{2}", dtshipdatetime.Month, dtshipdatetime.Day, dtshipdatetime.Year);
                }
            }
            catch
            {
                BOShipDateTb.Text = string.Empty;
            }
            BOEstShipDateTb.Text = string.Empty;
            // Setting this text leaves the note field as it is, because the TextChanged handler is
            // not attached yet.
            CustomerNoteTb.Text = OriginalPurchaseCustomerNote;

            return true;
        }

        /// <summary>
        /// Builds the visible rows in BOI_Stack. Parts are reloaded first. If the purchase names a
        /// KCD file, its design tabs become extra entries in _Purchase.Detail. Structure details
        /// then get a header row plus component rows, other details get component rows only, and
        /// parts other than SURCHARGE get part rows.
        /// </summary>
        public void PopulateLineItems()
        {
            //***** GET ALL PurchasesParts *****
            _Purchase.Parts = Utilities.GALMELIN_Operations.GetPurchasesParts("PurchasesParts", _Purchase.PurchaseID);
            // Same unbounded retry on null as the constructor's loads.
            while (_Purchase.Parts == null)
            {
                Utilities.Utilities.ThreadDelay();
                _Purchase.Parts = Utilities.GALMELIN_Operations.GetPurchasesParts("PurchasesParts", _Purchase.PurchaseID);
            }

            List<string> lst_headers = new List<string>();
            List<string> lst_prodtype = new List<string>();
            Dictionary<string, XElement> simulation_dict = new Dictionary<string, XElement>();
            DateTime sqltime = Utilities.GALMELIN_Operations.GetSQLServerTime();
            string dt = sqltime.ToString();

            // Design-tab data is read only when the purchase names a KCD file; after the download
            // below the file is expected at KCD_WORK_Path as <name>.kcd.
            if (_Purchase.KCDFilename.Trim() != string.Empty)
            {
                //Get simulation data from KCD only
                string localpathname = string.Format("{0}\\{1}.kcd", PDU.Instance.KCD_WORK_Path, _Purchase.KCDFilename.Trim());

                // Connection settings come from the configuration object, with host, user name and
                // password each decrypted using its salt; port 22 is fixed.
                PlayDesignerData.PlayDesignerConfig pdc = new PlayDesignerData.PlayDesignerConfig();
                SFTPCredentials sftp = new SFTPCredentials()
                {
                    Host = PlayDesignerData.UTILITIES.Security.Decrypt(pdc.SFTP_Host, pdc.Salt),
                    Port = 22,
                    UserName = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_SFTP_USERNAME", pdc.Salt),
                    Password = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_SFTP_PASSWORD", pdc.Salt)
                };
                string filename = string.Format("{0}.kcd", _Purchase.KCDFilename.Trim());
                // The remote folder is named by the reference ID, which PopulatePurchase has set
                // equal to the purchase ID.
                string ponum = _Purchase.PurchaseID;
                if (_Purchase != null)
                {
                    ponum = _Purchase.ReferencePurchaseID;
                }
                // Remote layout: /KCD/<id>/ORIGINAL/ holds the first file and
                // /KCD/<id>/REVISIONS/<n>/ holds the revised ones.
                string path = string.Format("/KCD/{0}/", ponum);
                string checkpath = string.Format("{0}ORIGINAL/", path);
                string checkrevpath = string.Format("{0}REVISIONS/", path);

                // Revisions for this purchase come from the configured revision table and are
                // retried until a list is returned.
                _Purchase.RevisionsList = Utilities.GALMELIN_Operations.GetRevisionsByPurchaseID(PDU.Instance.RevTableName, ponum);
                while (_Purchase.RevisionsList == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _Purchase.RevisionsList = Utilities.GALMELIN_Operations.GetRevisionsByPurchaseID(PDU.Instance.RevTableName, ponum);
                }

                string revnum = "Original";
                int maxrev = 0;
                List<int> revlist = new List<int>();
                string revstring = "0";
                // Builds a display string and finds the highest revision. For revisions 1 and 2
                // the loop yields "0, 1, 2" and maxrev 2; with no revisions the string stays "0"
                // and maxrev stays 0.
                if (_Purchase.RevisionsList.Count > 0)
                {
                    foreach (Revisions r in _Purchase.RevisionsList)
                    {
                        revlist.Add(r.Revision);
                        if (revstring == "0") revstring += ", ";
                        revstring += r.Revision.ToString();

                        if (r != _Purchase.RevisionsList.Last()) revstring += ", ";
                        if (r.Revision > maxrev) maxrev = r.Revision;
                    }
                }
                bool testexists = false;

                if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser && testexists)
                {
                    Helpers.UserPromptWindow upw = new Helpers.UserPromptWindow("Select Revision", new List<FieldType>()
                    {
                        new FieldType() {  Name = "AvailableRevs",       Description = "Available Revisions",FieldWidth = 300,Value = revstring, ReadOnly = true },
                        new FieldType() {  Name = "RevSelection",        Description = "Rev. Selection",     FieldWidth = 60, Value = maxrev.ToString()  }
                    }, true, true);
                    upw.Topmost = true;
                    upw.ShowDialog();
                    if (!upw.Cancel)
                    {
                        revnum = upw.Fields["RevSelection"].Value;
                    }
                }
                else revnum = maxrev.ToString();

                // When revnum comes from maxrev it holds the highest revision as text, so
                // revisions 1 and 2 give REVISIONS/2/ and no revisions give REVISIONS/0/.
                if (revnum != "Original")
                {
                    checkrevpath = string.Format("{0}REVISIONS/{1}/", path, revnum);
                }

                // Prefers the revision: when both the original and the chosen revision exist, the
                // revision is downloaded; when only the original exists, the original is. If the
                // original is missing nothing is downloaded, and a file already in the work folder
                // is used as it is.
                if (Utilities.GTPWEBSRV1.ExistsSFTPFile(sftp, filename, checkpath) && !Utilities.GTPWEBSRV1.ExistsSFTPFile(sftp, filename, checkrevpath))
                {
                    Utilities.GTPWEBSRV1.SFTPDownloadFile(sftp, filename, checkpath, PDU.Instance.KCD_WORK_Path);
                }
                else if (Utilities.GTPWEBSRV1.ExistsSFTPFile(sftp, filename, checkpath) && Utilities.GTPWEBSRV1.ExistsSFTPFile(sftp, filename, checkrevpath))
                {
                    Utilities.GTPWEBSRV1.SFTPDownloadFile(sftp, filename, checkrevpath, PDU.Instance.KCD_WORK_Path);
                }

                // A missing or empty local file skips design-tab loading, so the rows come only
                // from the details already on the purchase.
                if (System.IO.File.Exists(localpathname) && (new System.IO.FileInfo(localpathname).Length > 0))
                {
                    XDocument xdoc = null;
                    List<string> lst = Utilities.StringUtilities.ReadTxtListFromFile(localpathname);
                    // The first five characters of the first line decide the format: a plain XML
                    // file starts with the XML declaration and is loaded directly; anything else
                    // is treated as encrypted.
                    string scantype = lst[0].Substring(0, 5);

                    if (scantype != "<?xml")
                    {
                        // The key is obtained by decrypting a stored value with the helper's salt;
                        // if DecryptKCDToMemory yields null, no design tabs are added.
                        string encd5 = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_KCD_KEY",
                        Utilities.GALMELIN_Quavivan.Salt);

                        xdoc = Utilities.AES.DecryptKCDToMemory(localpathname, encd5);
                    }
                    else xdoc = XDocument.Load(localpathname);

                    if (xdoc != null)
                    {
                        var query = from c in xdoc.Root.Elements("DesignTab")
                                    select c;

                        string designtab_header;
                        string simulation_header;
                        int ctr = 0;

                        simulation_dict.Clear();

                        // Each DesignTab is keyed by its Header, and repeats get numeric keys from
                        // a counter, so every tab is kept. For headers A, B, A, A the keys become
                        // A, B, 0, 1.
                        foreach (XElement dtx in query)
                        {
                            designtab_header = dtx.Attribute("Header").Value;

                            if (!simulation_dict.ContainsKey(designtab_header)) { simulation_dict.Add(designtab_header, dtx); }
                            else
                            {
                                simulation_header = string.Format("{0}", ctr);
                                simulation_dict.Add(simulation_header, dtx);
                                ctr++;
                            }
                        }

                        List<XElement> newlist = simulation_dict.Values.ToList();

                        lst_headers = simulation_dict.Count > 0 ? simulation_dict.Keys.ToList() : new List<string>();
                        lst_prodtype = simulation_dict.Keys.ToList();

                        // Each tab becomes a PurchasesDetailExt appended to _Purchase.Detail,
                        // which is why the structure loop below also renders the KCD tabs.
                        foreach (KeyValuePair<string, XElement> kvp in simulation_dict)
                        {
                            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
                            CreateKCDLineHeaderItem(kvp.Value, sp);
                        }
                    }
                }
            }

            // ProductType is compared case-insensitively through ToUpper; only an exact
            // "STRUCTURE" goes to the first group.
            IEnumerable<PurchasesDetailExt> structures = _Purchase.Detail.Where(d => d.ProductType.ToUpper() == "STRUCTURE");
            IEnumerable<PurchasesDetailExt> notstructures = _Purchase.Detail.Where(d => d.ProductType.ToUpper() != "STRUCTURE");

            Brush gridspritebackground = GraphicsHelper.Converter.GetBrushFromHexString("#FFC5F0FE");
            Brush gridsecondary = Brushes.WhiteSmoke;
            // Row shading alternates on linecounter: odd counts use the blue brush, even counts
            // WhiteSmoke. The counter is shared by all structures, so shading continues from one
            // structure into the next.
            int linecounter = 1;

            foreach (PurchasesDetailExt pde in structures)
            {
                StackPanel headerstack = new StackPanel() { Orientation = Orientation.Horizontal };
                Expander exp = new Expander() { FontWeight = FontWeights.Bold, Header = headerstack };

                // Structures with more than one component are grouped in an Expander whose header
                // is the structure row. ExpandAllBtn_Click and CollapseAllBtn_Click act only on
                // these expanders.
                if (pde.ComponentsDictionary.Count > 1)
                {
                    CreateLineHeaderItem(pde, headerstack);

                    StackPanel sp = new StackPanel() { Orientation = Orientation.Vertical };
                    foreach (BasicCompData bcd in pde.ComponentsDictionary.Values)
                    {
                        CreateLineItem(bcd, pde, linecounter % 2 != 0 ? gridspritebackground : gridsecondary, sp);
                        linecounter += 1;
                    }
                    exp.Content = sp;
                    BOI_Stack.Children.Add(exp);
                }
                else
                {
                    // Flat layout: the header row and then the component rows go directly into
                    // BOI_Stack. A structure with zero components also lands here, with just its
                    // header.
                    CreateLineHeaderItem(pde, BOI_Stack);
                    foreach (BasicCompData bcd in pde.ComponentsDictionary.Values)
                    {
                        CreateLineItem(bcd, pde, linecounter % 2 != 0 ? gridspritebackground : gridsecondary, BOI_Stack);
                        linecounter += 1;
                    }
                }
            }

            Brush gridbackground = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            Brush grid2 = Brushes.WhiteSmoke;
            // Shading restarts at 1 for the non-structure rows, now alternating grey and
            // WhiteSmoke.
            linecounter = 1;

            // Non-structure details get no header row and no header checkbox, only one row per
            // component.
            foreach (PurchasesDetailExt pde in notstructures)
            {
                foreach (BasicCompData bcd in pde.ComponentsDictionary.Values)
                {
                    CreateLineItem(bcd, pde, linecounter % 2 != 0 ? gridbackground : grid2, BOI_Stack);
                    linecounter += 1;
                }
            }

            Brush partbackground = GraphicsHelper.Converter.GetBrushFromHexString("#FFABC7D1");
            Brush gridsecondarypart = Brushes.WhiteSmoke;

            // SURCHARGE parts are skipped here and again inside CreatePartLineItem, so they never
            // get a row or a checkbox.
            foreach (PurchasesPartsExt ppe in _Purchase.Parts)
            {
                if (ppe.PartNumber.ToUpper() == "SURCHARGE")
                {
                }
                else
                    CreatePartLineItem(ppe, partbackground, BOI_Stack);
            }

            // The clear button becomes usable only when both the status text and the AwaitingParts
            // flag say the purchase is awaiting parts.
            if (_Purchase.Status == "On Dock Awaiting Parts" && _Purchase.AwaitingParts)
            {
                ClearAwaitingPartsBtn.Opacity = 1;
                ClearAwaitingPartsBtn.IsTabStop = true;
                ClearAwaitingPartsBtn.IsHitTestVisible = true;
                ClearAwaitingPartsBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// The button's Tag names the list type to edit; after the editor closes, the carrier combo
        /// is rebuilt so added or renamed carriers appear. Errors only go to the console.
        /// </summary>
        private void EditCarriersBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    Button b = sender as Button;
                    if (b.Tag != null)
                    {
                        string listtype = b.Tag.ToString();

                        UI.Editors.EditListTypeWindow elt = new UI.Editors.EditListTypeWindow(_MainWindow, listtype);
                        elt.ShowDialog();

                        PopulateShippingCoCb();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Right-click clears the carrier selection.
        /// </summary>
        private void ShippingCoCb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShippingCoCb.SelectedIndex = -1;
        }

        /// <summary>
        /// Adds a bold header row for a structure detail: header text, description, a checkbox
        /// aligned under the backorder column, and an image button when the detail has a thumbnail.
        /// The checkbox Tag is a one-element list, which the handlers read as the whole structure.
        /// </summary>
        private void CreateLineHeaderItem(PurchasesDetailExt detail, StackPanel targetstack)
        {
            StackPanel sp_linerow = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 0),
                Background = Brushes.Transparent,
                IsHitTestVisible = true
            };
            double linerowheight = 26.0;

            TextBox tb_partnum = new TextBox()
            {
                Text = detail.Header,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black,
                Width = this.Header_PartNumLblTb.Width - 20,
                Height = linerowheight,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsTabStop = false,
                IsHitTestVisible = false
            };
            sp_linerow.Children.Add(tb_partnum);

            TextBox tb_desc = new TextBox()
            {
                Text = detail.Description,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black,
                Width = this.Header_DescLblTb.Width,
                Height = linerowheight,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsTabStop = false,
                IsHitTestVisible = false
            };
            sp_linerow.Children.Add(tb_desc);

            List<TextBox> controls = new List<TextBox>() { this.Header_QtyLblTb, this.Header_LeadTimeLblTb };

            // The checkbox is pushed right by the quantity and lead-time column widths plus 5
            // each, then 10 more in its margin. With column widths 60 and 80 this gives 65 + 85 =
            // 150, so a left margin of 160.
            double width = 0;
            foreach (TextBox ctrl in controls)
            {
                width += ctrl.Width + 5;
            }

            // IsChecked is set before the handlers are attached, so building the row fires no
            // handler and changes no flag.
            CheckBox cb_backorder = new CheckBox()
            {
                Margin = new Thickness(width + 10, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                IsChecked = detail.Backordered,
                Tag = new List<object>(){ detail }
            };
            cb_backorder.Checked += BackOrderCb_Checked;
            cb_backorder.Unchecked += BackOrderCb_Unchecked;
            sp_linerow.Children.Add(cb_backorder);

            // Registered under DetailID ahead of the component checkboxes built afterwards, which
            // keeps a header first in its list.
            if (!_Checkboxes.ContainsKey(detail.DetailID)) _Checkboxes.Add(detail.DetailID, new List<CheckBox>() { cb_backorder });
            else _Checkboxes[detail.DetailID].Add(cb_backorder);

            // Shown whenever Image is not the empty string; ImgBtn_Click checks again for null and
            // empty before decoding.
            if (detail.Image != string.Empty)
            {
                Button imgbtn = new Button()
                {
                    Content = "\xEB9F",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Foreground = GraphicsHelper.Converter.GetBrushFromHexString("#FF555555"),
                    Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFABABAB"),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(3, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    ToolTip = "View Thumbnail Image",
                    Tag = detail
                };
                imgbtn.Click += ImgBtn_Click;
                sp_linerow.Children.Add(imgbtn);
            }

            targetstack.Children.Add(sp_linerow);
        }

        /// <summary>
        /// Decodes the detail's stored image text back to bytes, the reverse of the EncodeToString
        /// call in CreateDetail, and shows it at 240 by 148 in a modal viewer titled with the
        /// detail's header.
        /// </summary>
        private void ImgBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasesDetailExt)
            {
                PurchasesDetailExt pde = (sender as Button).Tag as PurchasesDetailExt;
                if (pde.Image != null && pde.Image != string.Empty)
                {
                    byte[] image = Utilities.Utilities.DecodeToBytes(pde.Image);

                    System.Windows.Controls.Image img = new System.Windows.Controls.Image()
                    {
                        Width = 240,
                        Height = 148,
                        Source = GraphicsHelper.Converter.ByteToImage(image),
                        Tag = pde.Header
                    };

                    RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);

                    Helpers.ComponentRasterViewer crv = new Helpers.ComponentRasterViewer(img, pde.Header.ToString());
                    crv.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Turns one DesignTab element into a PurchasesDetailExt with one component per distinct
        /// part number. StructureProperties and each attribute read below must be present, since
        /// .Value is read without checks. Price fields are filled with "---".
        /// </summary>
        private PurchasesDetailExt CreateDetail(XElement dtx)
        {
            // Component names come from a shared dictionary loaded once, from ComponentData.xml in
            // the support folder. The path is built by plain concatenation, so SupportPath needs
            // its trailing separator.
            if (ComponentDataDictionary.Instance.Count == 0)
            {
                string support = _MainWindow.SupportPath;

                string filepath = support + "ComponentData.xml";
                ComponentDataDictionary.Instance.ReadComponentDataXML(filepath);
            }

            XElement structureProperties = dtx.Element("StructureProperties");
            string structurenumber = structureProperties.Attribute("StructureNumber").Value;
            string systemtype = structureProperties.Attribute("SystemType").Value;
            string productType = structureProperties.Attribute("ProductType").Value;
            string mountingtype = structureProperties.Attribute("MountingType").Value;
            string agerange = structureProperties.Attribute("AgeRange").Value;
            string uselength = structureProperties.Attribute("UseZoneLength").Value;
            string usewidth = structureProperties.Attribute("UseZoneWidth").Value;
            string postmaterial = structureProperties.Attribute("PostMaterial").Value;
            string header = dtx.Attribute("Header").Value;
            string qty = "1";
            string description = "Custom R5 Play System";

            // Structures are described by their system type; any other product type uses the tab
            // header as its description.
            if (productType.ToUpper() == "STRUCTURE")
            {
                description = string.Format("Custom {0} Play System", systemtype);
                qty = "1";
            }
            else description = header;

            byte[] bbytes = null;
            IEnumerable<XElement> th = dtx.Elements("ThumbnailImage");
            IEnumerable<XAttribute> bytearray;
            // The thumbnail is taken from the first attribute of the first ByteArray element under
            // ThumbnailImage and decoded from Base64.
            if (th != null && th.Count() > 0)
            {
                bytearray = from data in th.Descendants("ByteArray").Attributes()
                            select data;

                bbytes = Convert.FromBase64String(bytearray.First().Value);
            }

            // DetailID is a fresh GUID every time the file is read, so saved rows cannot be
            // matched by ID; CheckboxesFromPurchase matches design-tab details by PartNumber and
            // Header instead.
            PurchasesDetailExt pde = new PurchasesDetailExt()
            {
                ID = string.Empty,
                Header = header,
                DetailID = Guid.NewGuid().ToString(),
                PurchaseID = _Purchase.PurchaseID,
                PartNumber = structurenumber,
                PromoCode = string.Empty,
                PromoDiscount = string.Empty,
                Description = description,
                Qty = qty,
                MSRP = "---",
                Discount = "---",
                DistributorCost = "---",
                TotalCost = "---",
                HasCustomItems = false,
                Backordered = false,
                ProductType = productType,
                MountingType = mountingtype,
                SMInfo = string.Empty,
                AgeRange = agerange,
                PostMaterial = postmaterial,
                UseZone = string.Format("{0} x {1}", usewidth, uselength),
                ComponentsDictionary = new Dictionary<string, BasicCompData>(),
                xElement = dtx
            };

            if (bbytes != null) pde.Image = Utilities.Utilities.EncodeToString(bbytes);

            // Component2D children are the tab's components; elements with any other name are
            // ignored.
            IEnumerable<XElement> comp2dNodes = dtx.Elements().Where(comp2d => comp2d.Name == "Component2D");

            string id;
            string partnumber;
            string revision;
            string filename;
            string cdname = "---";
            double qtyoverride;
            BasicCompData cd;
            ComponentData compdata;

            foreach (XElement node in comp2dNodes)
            {
                // A missing ID element gets a new GUID; PartNumber, Revision, FileName and
                // QtyOverride must exist.
                id = node.Element("ID") != null ? node.Element("ID").Value : Guid.NewGuid().ToString();
                partnumber = node.Element("PartNumber").Value;
                revision = node.Element("Revision").Value;
                filename = node.Element("FileName").Value;
                cdname = "---";

                // A component found in the component dictionary takes its name as description, and
                // a manufacturer other than the one hard-coded name marks the detail as having
                // third-party items, listing each file once.
                if (ComponentDataDictionary.Instance.ContainsKey(filename))
                {
                    compdata = ComponentDataDictionary.Instance[filename];
                    cdname = compdata.Name;

                    if (compdata.Manufacturer.ToUpper() != "QUAVIVAN")
                    {
                        pde.HasThirdPartyItems = true;
                        if (!pde.ThirdPartyList.Contains(filename)) pde.ThirdPartyList.Add(filename);
                    }
                }

                // QtyOverride counts extra units on top of one: an override of 0 gives quantity 1,
                // an override of 2 gives 3.
                qtyoverride = 1 + Convert.ToDouble(node.Element("QtyOverride").Value);

                cd = new BasicCompData()
                {
                    ID = id,
                    PurchaseID = _Purchase.PurchaseID,
                    PartNumber = partnumber,
                    Revision = revision,
                    Description = cdname,
                    Qty = qtyoverride
                };

                // Components sharing a part number are merged by adding quantities; two nodes with
                // override 0 give one entry with quantity 2.
                if (!pde.ComponentsDictionary.ContainsKey(cd.PartNumber)) pde.ComponentsDictionary.Add(cd.PartNumber, cd);
                else pde.ComponentsDictionary[cd.PartNumber].Qty += qtyoverride;
            }
            
            return pde;
        }

        /// <summary>
        /// Builds the detail for a design tab, appends it to _Purchase.Detail and creates a header
        /// row with an unticked checkbox in the given panel. The checkbox is registered in
        /// _Checkboxes under the new DetailID and uses the same handlers as CreateLineHeaderItem,
        /// but there is no image button and the margin leaves out the extra 10.
        /// </summary>
        private PurchasesDetailExt CreateKCDLineHeaderItem(XElement dtx, StackPanel targetstack) 
        {
            //Create Data
            PurchasesDetailExt pde = CreateDetail(dtx);

            //Create Display Visual
            _Purchase.Detail.Add(pde);

            StackPanel sp_linerow = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 0),
                Background = Brushes.Transparent,
                IsHitTestVisible = true
            };
            double linerowheight = 26.0;

            TextBox tb_partnum = new TextBox()
            {
                Text = pde.Header,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black,
                Width = this.Header_PartNumLblTb.Width - 20,
                Height = linerowheight,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsTabStop = false,
                IsHitTestVisible = false
            };
            sp_linerow.Children.Add(tb_partnum);

            TextBox tb_desc = new TextBox()
            {
                Text = pde.Description,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black,
                Width = this.Header_DescLblTb.Width,
                Height = linerowheight,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsTabStop = false,
                IsHitTestVisible = false
            };
            sp_linerow.Children.Add(tb_desc);

            List<TextBox> controls = new List<TextBox>() { this.Header_QtyLblTb, this.Header_LeadTimeLblTb };

            double width = 0;
            foreach (TextBox ctrl in controls)
            {
                width += ctrl.Width + 5;
            }

            CheckBox cb_backorder = new CheckBox()
            {
                Height = 20,
                Width = 20,
                Margin = new Thickness(width, 0, 0, 0),
                IsChecked = false,
                Tag = new List<object>() { pde }
            };
            cb_backorder.Checked += BackOrderCb_Checked;
            cb_backorder.Unchecked += BackOrderCb_Unchecked;
            sp_linerow.Children.Add(cb_backorder);

            if (!_Checkboxes.ContainsKey(pde.DetailID)) _Checkboxes.Add(pde.DetailID, new List<CheckBox>() { cb_backorder });
            else _Checkboxes[pde.DetailID].Add(cb_backorder);

            targetstack.Children.Add(sp_linerow);

            // Sets the same element CreateDetail already stored, so the returned detail keeps its
            // source XML.
            pde.xElement = dtx;

            return pde;
        }

        /// <summary>
        /// Adds a row for one component of a detail: part number, description, quantity, lead time
        /// in weeks and a backorder checkbox. The row's Tag is the component, and the checkbox's
        /// Tag is {component, detail}, so the handlers can update both.
        /// </summary>
        private void CreateLineItem(BasicCompData bcd, PurchasesDetailExt detail, Brush background, StackPanel targetstack)
        {
            StackPanel sp_linerow = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 0),
                Background = background,
                IsHitTestVisible = true,
                Tag = bcd
            };
            double linerowheight = 26.0;

            TextBox tb_partnum = new TextBox()
            {
                Text = bcd.PartNumber,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.Black,
                Width = this.Header_PartNumLblTb.Width,
                Height = linerowheight,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsTabStop = false,
                IsHitTestVisible = false
            };
            sp_linerow.Children.Add(tb_partnum);

            TextBox tb_desc = new TextBox()
            {
                Text = bcd.Description,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.Black,
                Width = this.Header_DescLblTb.Width,
                Height = linerowheight,
                Margin = new Thickness(5, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsTabStop = false,
                IsHitTestVisible = false
            };
            sp_linerow.Children.Add(tb_desc);

            TextBox tb_qty = new TextBox()
            {
                Text = bcd.Qty.ToString(),
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.Black,
                Width = this.Header_QtyLblTb.Width,
                Height = linerowheight,
                Margin = new Thickness(5, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsTabStop = false,
                IsHitTestVisible = false
            };
            sp_linerow.Children.Add(tb_qty);

            // A lead time of 0 or less is shown as "---", which covers unpriced part numbers and
            // SURCHARGE.
            int leadtimer = GetLeadTimeForPartNumber(bcd.PartNumber);

            string leadtimestr = leadtimer > 0 ? string.Format("{0}", leadtimer) : "---";

            TextBox tb_leadtime = new TextBox()
            {
                Text = leadtimestr,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.Black,
                Width = this.Header_LeadTimeLblTb.Width,
                Height = linerowheight,
                Margin = new Thickness(5, 0, 0, 0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsTabStop = false,
                IsHitTestVisible = false
            };
            sp_linerow.Children.Add(tb_leadtime);

            CheckBox cb_backorder = new CheckBox()
            {
                Height = 20,
                Width = 20,
                Margin = new Thickness(10, 0, 0, 0),
                IsChecked = bcd.Backordered,
                Tag = new List<object>(){ bcd, detail }
            };
            cb_backorder.Checked += BackOrderCb_Checked;
            cb_backorder.Unchecked += BackOrderCb_Unchecked;
            sp_linerow.Children.Add(cb_backorder);

            // Registered under the parent detail's DetailID, so ticking or unticking the structure
            // header also changes this row.
            if (!_Checkboxes.ContainsKey(detail.DetailID)) _Checkboxes.Add(detail.DetailID, new List<CheckBox>() { cb_backorder });
            else _Checkboxes[detail.DetailID].Add(cb_backorder);

            sp_linerow.MouseEnter += HorizontalStack_MouseEnter;
            sp_linerow.MouseLeave += HorizontalStack_MouseLeave;

            targetstack.Children.Add(sp_linerow);
        }

        /// <summary>
        /// Adds a row for a purchase part, skipping SURCHARGE. Its checkbox Tag is the part object
        /// itself, and it uses the part handlers, which flip part.Backordered.
        /// </summary>
        private void CreatePartLineItem(PurchasesPartsExt part, Brush background, StackPanel targetstack)
        {
            if(part.PartNumber.ToUpper() != "SURCHARGE")
            {
                StackPanel sp_linerow = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = background,
                    IsHitTestVisible = true,
                    Tag = part
                };
                double linerowheight = 26.0;

                TextBox tb_partnum = new TextBox()
                {
                    Text = part.PartNumber,
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Normal,
                    Foreground = Brushes.Black,
                    Width = this.Header_PartNumLblTb.Width,
                    Height = linerowheight,
                    Margin = new Thickness(0, 0, 0, 0),
                    Background = Brushes.Transparent,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    IsTabStop = false,
                    IsHitTestVisible = false
                };
                sp_linerow.Children.Add(tb_partnum);

                TextBox tb_desc = new TextBox()
                {
                    Text = part.Description,
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Normal,
                    Foreground = Brushes.Black,
                    Width = this.Header_DescLblTb.Width,
                    Height = linerowheight,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = Brushes.Transparent,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    IsTabStop = false,
                    IsHitTestVisible = false
                };
                sp_linerow.Children.Add(tb_desc);

                TextBox tb_qty = new TextBox()
                {
                    Text = part.Qty.ToString(),
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Normal,
                    Foreground = Brushes.Black,
                    Width = this.Header_QtyLblTb.Width,
                    Height = linerowheight,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = Brushes.Transparent,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    IsTabStop = false,
                    IsHitTestVisible = false
                };
                sp_linerow.Children.Add(tb_qty);

                double leadtime = 0;
                if (_MainWindow.LeadTimesDictionary != null && _MainWindow.LeadTimesDictionary.Count > 0)
                {
                    // Every part shows the single "Quavivan Part" lead time. If the dictionary is
                    // loaded but lacks that key, this throws.
                    Double.TryParse(_MainWindow.LeadTimesDictionary["Quavivan Part"].LeadTime, out leadtime);
                }

                // A whole-number lead time prints without decimals, e.g. 4 gives "4"; 0 or a
                // failed parse shows "---".
                string leadtimestr = leadtime > 0 ? string.Format("{0}", leadtime) : "---";

                TextBox tb_leadtime = new TextBox()
                {
                    Text = leadtimestr,
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Normal,
                    Foreground = Brushes.Black,
                    Width = this.Header_LeadTimeLblTb.Width,
                    Height = linerowheight,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = Brushes.Transparent,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    IsTabStop = false,
                    IsHitTestVisible = false
                };
                sp_linerow.Children.Add(tb_leadtime);

                CheckBox cb_backorder = new CheckBox()
                {
                    Height = 20,
                    Width = 20,
                    Margin = new Thickness(10, 0, 0, 0),
                    IsChecked = part.Backordered,
                    Tag = part
                };
                cb_backorder.Checked += BackOrderPartCb_Checked;
                cb_backorder.Unchecked += BackOrderPartCb_Unchecked;
                sp_linerow.Children.Add(cb_backorder);

                // Part checkboxes are keyed by PartGUID rather than by a detail ID.
                if (!_Checkboxes.ContainsKey(part.PartGUID)) _Checkboxes.Add(part.PartGUID, new List<CheckBox>() { cb_backorder });
                else _Checkboxes[part.PartGUID].Add(cb_backorder);

                sp_linerow.MouseEnter += HorizontalStack_MouseEnter;
                sp_linerow.MouseLeave += HorizontalStack_MouseLeave;

                targetstack.Children.Add(sp_linerow);
            }
            
        }

        /// <summary>
        /// Marks the tagged part as backordered. A filled-in estimated ship date turns red to show
        /// it may no longer match the ticks; GenerateEstDateBtn_Click sets it back to black.
        /// </summary>
        private void BackOrderPartCb_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox && (sender as CheckBox).Tag != null && (sender as CheckBox).Tag is PurchasesPartsExt)
            {
                PurchasesPartsExt part = (sender as CheckBox).Tag as PurchasesPartsExt;
                part.Backordered = true;

                if(BOEstShipDateTb.Text != string.Empty) BOEstShipDateTb.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Mirror of the Checked handler: clears the part's flag and marks a non-empty estimate as
        /// stale.
        /// </summary>
        private void BackOrderPartCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox && (sender as CheckBox).Tag != null && (sender as CheckBox).Tag is PurchasesPartsExt)
            {
                PurchasesPartsExt part = (sender as CheckBox).Tag as PurchasesPartsExt;
                part.Backordered = false;

                if (BOEstShipDateTb.Text != string.Empty) BOEstShipDateTb.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Handles both kinds of detail checkboxes, told apart by the number of items in the Tag
        /// list.
        /// </summary>
        private void BackOrderCb_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox && (sender as CheckBox).Tag != null && (sender as CheckBox).Tag is List<object>)
            {
                List<object> list = (sender as CheckBox).Tag as List<object>;
                // Component box: flags the component and marks its detail as having a backorder.
                if (list.Count == 2)
                {
                    BasicCompData bcd = list[0] as BasicCompData;
                    PurchasesDetailExt detail = list[1] as PurchasesDetailExt;
                    bcd.Backordered = true;
                    detail.HasBackorder = true;
                }
                else if (list.Count == 1)
                {
                    // Header box: ticks every box registered under the detail's ID. Each component
                    // box that changes raises this handler again with a two-item Tag, which sets
                    // that component's flag; re-ticking the header itself raises nothing because
                    // its value does not change.
                    PurchasesDetailExt detail = list[0] as PurchasesDetailExt;
                    if (_Checkboxes.ContainsKey(detail.DetailID))
                    {
                        foreach (CheckBox cb in _Checkboxes[detail.DetailID]) cb.IsChecked = true;
                    }
                }

                if (BOEstShipDateTb.Text != string.Empty) BOEstShipDateTb.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Reverses the Checked handler. For a component it clears the component flag and drops the
        /// detail's HasBackorder only when no component is still flagged; for a header it unticks
        /// all boxes of the detail.
        /// </summary>
        private void BackOrderCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox && (sender as CheckBox).Tag != null && (sender as CheckBox).Tag is List<object>)
            {
                List<object> list = (sender as CheckBox).Tag as List<object>;
                if (list.Count == 2)
                {
                    BasicCompData bcd = list[0] as BasicCompData;
                    PurchasesDetailExt detail = list[1] as PurchasesDetailExt;
                    bcd.Backordered = false;

                    // Example: with three components of which one is still flagged, counter ends
                    // at 1 and HasBackorder stays true.
                    int counter = 0;
                    foreach (BasicCompData bcd2 in detail.ComponentsDictionary.Values)
                    {
                        if (bcd2.Backordered) counter += 1;
                    }
                    if (counter == 0) detail.HasBackorder = false;
                }
                else if (list.Count == 1)
                {
                    PurchasesDetailExt detail = list[0] as PurchasesDetailExt;
                    if (_Checkboxes.ContainsKey(detail.DetailID))
                    {
                        foreach (CheckBox cb in _Checkboxes[detail.DetailID]) cb.IsChecked = false;
                    }
                }

                if (BOEstShipDateTb.Text != string.Empty) BOEstShipDateTb.Foreground = Brushes.Red;
            }
        }

        private void HorizontalStack_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void HorizontalStack_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Returns a part's lead time in weeks from the default group value, the distributor
        /// override, the part's price-list group and its minimum lead time. Example: default entry
        /// "4", distributor value 6, part in the default group with MinLeadTime 3 gives 6; part in
        /// group "X" set to "8" with MinLeadTime 10 gives 10; a part not in PD_Pricing gives 0.
        /// </summary>
        private int GetLeadTimeForPartNumber(string partNumber)
        {
            // Pricing data is loaded on first use, when PD_Pricing is empty.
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
                    // When the distributor override differs from the default group's own value,
                    // parts in that group take the override; MinLeadTime still acts as a floor.
                    if (grandeGroup == "Quavivan" && _MainWindow.LeadTimesDictionary[grandeGroup].LeadTime != grandefault.ToString())
                    {
                        PlayDesignerPricingExt compPdp = _MainWindow.PD_Pricing[partNumber];
                        days = grandefault;
                        if (compPdp.MinLeadTime > days) days = compPdp.MinLeadTime;

                        return days;
                    }
                    else
                    {
                        // Any other listed group, or the default group without a differing
                        // override, uses the group's value; text that does not parse gives 0
                        // before the MinLeadTime floor.
                        PlayDesignerPricingExt compPdp = _MainWindow.PD_Pricing[partNumber];
                        LeadTimes lt = _MainWindow.LeadTimesDictionary[grandeGroup];
                        int pdlt;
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
                    // Parts whose group name is not in LeadTimesDictionary use their own LeadTime
                    // text, again floored by MinLeadTime.
                    Int32.TryParse(compPdp.LeadTime, out days);

                    if (compPdp.MinLeadTime > days) days = compPdp.MinLeadTime;

                    return days;
                }
            }
            else if (partNumber == "SURCHARGE")
            {
                // Reached for a SURCHARGE part number that is not in PD_Pricing; it counts as no
                // lead time.
                return 0;
            }
            else if (_MainWindow.PD_Pricing.ContainsKey(partNumber))
            {
                return grandefault;
            }
            else
            {
                // Unpriced part numbers contribute no lead time, so they never raise the estimate.
                return 0;
            }
        }

        /// <summary>
        /// Sets BOEstShipDateTb to the server date plus the longest lead time, in weeks, among
        /// flagged components and captured backorder items. Example: a highest lead time of 6 adds
        /// 42 days. At least one ticked box anywhere is required; otherwise an error is shown and
        /// the box is left as it was.
        /// </summary>
        private void GenerateEstDateBtn_Click(object sender, RoutedEventArgs e)
        {
            bool checkedexists = false;
            // Any ticked box counts, including part and header boxes.
            foreach (List<CheckBox> cblist in _Checkboxes.Values)
            {
                foreach (CheckBox cb in cblist) if (cb.IsChecked == true) { checkedexists = true; break; }
            }

            if (checkedexists)
            {
                string debugtext = string.Empty;
                int highestleadtime = 0;

                foreach (PurchasesDetailExt pde in _Purchase.Detail)
                {
                    // Only component rows whose Backordered flag is set count here. Ticked part
                    // rows add to the estimate only through the "Quavivan Part" floor below.
                    foreach (BasicCompData bcd in pde.ComponentsDictionary.Values) if (bcd.Backordered)
                        {
                            int leadtime = GetLeadTimeForPartNumber(bcd.PartNumber);
                            if (highestleadtime < leadtime) highestleadtime = leadtime;
                        }
                }

                // This local list shadows the backorderitems field; it gathers flagged components
                // already captured into _Purchase.BackorderItems by CaptureCheckboxes.
                List<BasicCompData> backorderitems = new List<BasicCompData>();
                foreach (List<BasicCompData> listbcd in _Purchase.BackorderItems.Values)
                {
                    foreach (BasicCompData bcd in listbcd)
                    {
                        if (bcd.Backordered) backorderitems.Add(bcd);
                    }
                }

                foreach (BasicCompData bcd in backorderitems)
                {
                    int leadtime = GetLeadTimeForPartNumber(bcd.PartNumber);
                    if (highestleadtime < leadtime) highestleadtime = leadtime;
                }

                int rvlt = 0;
                if (_MainWindow.LeadTimesDictionary != null && _MainWindow.LeadTimesDictionary.Count > 0) 
                {
                    Int32.TryParse(_MainWindow.LeadTimesDictionary["Quavivan Part"].LeadTime, out rvlt);
                    // The "Quavivan Part" lead time acts as a floor on the result whenever it is
                    // positive.
                    if (rvlt > 0 && highestleadtime < rvlt) highestleadtime = rvlt;
                }

                string duration = string.Format("{0} {1}{2}", highestleadtime, "week", highestleadtime == 1 ? string.Empty : "s");
                DateTime now = Utilities.GALMELIN_Operations.GetSQLServerTime();

                // Weeks become days here. The short date is then parsed back with the current
                // culture and rewritten as month/day/year without leading zeros, the same format
                // used for the loaded ship date.
                BOEstShipDateTb.Text = now.AddDays(highestleadtime * 7).ToShortDateString();
                System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                DateTime systemdate = DateTime.Parse(BOEstShipDateTb.Text, System.Globalization.CultureInfo.GetCultureInfo(culture.ToString()));
                BOEstShipDateTb.Text = string.Format("{0}/{1}/{2}", systemdate.Month, systemdate.Day, systemdate.Year);
                // Black marks the estimate as current; the checkbox handlers turn it red when
                // ticks change.
                BOEstShipDateTb.Foreground = Brushes.Black;
            }
            else
            {
                MessageBox.Show("It is not possible to create generate an estimated ship date without checking off at least one item from the list below.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the BO number from the SO number by replacing every "SO-" with "BO-"; "---" and
        /// empty text are left alone.
        /// </summary>
        private void TransformSOBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SONumTb.Text != "---" && SONumTb.Text != string.Empty && SONumTb.Text.Contains("SO-"))
            {
                BONumTb.Text = SONumTb.Text.Replace("SO-", "BO-");
            }
        }

        /// <summary>
        /// Only direct Expander children of BOI_Stack are affected, that is, structures with more
        /// than one component.
        /// </summary>
        private void ExpandAllBtn_Click(object sender, RoutedEventArgs e)
        {
            if (BOI_Stack != null && BOI_Stack.Children.Count > 0)
            {
                foreach (object ctrl in BOI_Stack.Children)
                {
                    if (ctrl is Expander)
                    {
                        (ctrl as Expander).IsExpanded = true;
                    }
                }
            }
        }

        private void CollapseAllBtn_Click(object sender, RoutedEventArgs e)
        {
            if (BOI_Stack != null && BOI_Stack.Children.Count > 0)
            {
                foreach (object ctrl in BOI_Stack.Children)
                {
                    if (ctrl is Expander)
                    {
                        (ctrl as Expander).IsExpanded = false;
                    }
                }
            }
        }

        private void ClearEstDateBtn_Click(object sender, RoutedEventArgs e)
        {
            BOEstShipDateTb.Text = string.Empty;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Rewrites the awaiting-parts records: existing records are deleted first, and nothing
        /// else happens if that fails. The ticks are then captured and stored as backorder, detail
        /// and part rows, and the status is updated, logged and the email offered only when every
        /// store succeeded.
        /// </summary>
        private void UpdateAwaitingPartsBtn_Click(object sender, RoutedEventArgs e)
        {
            bool clearsuccessful = ClearAwaitingPartsDatabaseRecords(false, false);

            if (clearsuccessful)
            {
                List<string> debug;
                bool haschecked = false;
                // With clearLists true, Detail and Parts afterwards hold only fully ticked
                // structures and ticked parts; ticked components go to BackorderItems.
                _Purchase = CaptureCheckboxes(_Purchase, true, out debug, out haschecked);
                if (haschecked)
                {
                    _Purchase.AwaitingParts = true;
                    List<string> result_list = new List<string>();

                    // AwaitingPartsList is rebuilt as readable lines, one per stored item.
                    _Purchase.AwaitingPartsList.Clear();

                    if (_Purchase.BackorderItems.Count > 0)
                    {
                        try
                        {
                            List<BasicCompData> backorderitems = new List<BasicCompData>();

                            // Each component keeps the detail ID it was filed under, so the stored
                            // row can be tied back to its structure.
                            foreach (KeyValuePair<string, List<BasicCompData>> kvp in _Purchase.BackorderItems)
                            {
                                foreach (BasicCompData bcd in kvp.Value)
                                {
                                    bcd.DictionaryKey = kvp.Key;
                                    backorderitems.Add(bcd);
                                    _Purchase.AwaitingPartsList.Add(string.Format("[Backorder Item] ({0}) {1} {2}", bcd.Qty, bcd.PartNumber, bcd.Description));
                                }
                            }

                            // A store call counts as successful when it returns an empty string;
                            // any other text is kept as an error, and exceptions are turned into
                            // such text.
                            string backorderresult = Utilities.GALMELIN_Operations.CreatePurchasesBackorder(_Purchase.ReferencePurchaseID, _Purchase.PurchaseID, backorderitems, "Purchases.Backorder");
                            result_list.Add(backorderresult);
                        }
                        catch (Exception ex)
                        {
                            result_list.Add(string.Format("Purchases.Backorder Error: {0}", ex.Message));
                        }
                    }

                    if (_Purchase.Detail.Count > 0)
                    {
                        try
                        {
                            foreach (PurchasesDetailExt pde in _Purchase.Detail)
                            {
                                _Purchase.AwaitingPartsList.Add(string.Format("[DesignTab Item] ({0}) {1} {2}", pde.Qty, pde.PartNumber, pde.Description));
                            }

                            // At this point Detail holds only fully ticked structures, which go to
                            // the awaiting detail table.
                            string detailresult = Utilities.GALMELIN_Operations.CreatePurchasesDetailRow(_Purchase.PurchaseID, _Purchase.Detail, true, "PurchasesDetail.Awaiting");
                            result_list.Add(detailresult);
                        }
                        catch (Exception ex)
                        {
                            result_list.Add(string.Format("PurchasesDetail.Awaiting Error: {0}", ex.Message));
                        }
                    }

                    if (_Purchase.Parts.Count > 0)
                    {
                        try
                        {
                            foreach (PurchasesPartsExt ppe in _Purchase.Parts)
                            {
                                _Purchase.AwaitingPartsList.Add(string.Format("[Part] ({0}) {1} {2}", ppe.Qty, ppe.PartNumber, ppe.Description));
                            }

                            string partsresult = Utilities.GALMELIN_Operations.CreatePurchasesPartsRow(_Purchase.PurchaseID, _Purchase.Parts, "PurchasesParts.Awaiting");
                            result_list.Add(partsresult);
                        }
                        catch (Exception ex)
                        {
                            result_list.Add(string.Format("PurchasesParts.Awaiting Error: {0}", ex.Message));
                        }
                    }

                    // Any non-empty result shows a message box and stops the status change below.
                    bool anyerrors = false;
                    if (result_list.Count > 0)
                    {
                        foreach (string resultstring in result_list)
                        {
                            if (resultstring != string.Empty)
                            {
                                anyerrors = true;
                                string caption = string.Format("{0}", resultstring);
                                MessageBox.Show(result_list[0], caption);
                            }
                        }
                    }

                    // Status, note and flag writes are each preceded by a change-log entry, all
                    // keyed by the reference ID, which here equals this purchase's ID.
                    if (!anyerrors)
                    {
                        string logentry = string.Format("The Status changed to {0}.\n", "On Dock Awaiting Parts");
                        Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, logentry, _MainWindow);
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "Status", "On Dock Awaiting Parts", "PurchaseID", _Purchase.ReferencePurchaseID);

                        DateTime time = Utilities.GALMELIN_Operations.GetSQLServerTime();
                        string timestamp = string.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                        // The on-dock date is stored as month/day/year from the server clock.
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "OnDockDateTime", timestamp, "PurchaseID", _Purchase.PurchaseID);

                        // Writes the possibly edited customer note back to GeneralNotes.
                        string ponote_logentry = string.Format("The Customer Notes changed to {0}.\n", OriginalPurchaseCustomerNote);
                        Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, ponote_logentry, _MainWindow);
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "GeneralNotes", OriginalPurchaseCustomerNote, "PurchaseID", _Purchase.ReferencePurchaseID);

                        string logentry2 = string.Format("The AwaitingParts changed to {0}.\n", "[1] Yes");
                        Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, logentry2, _MainWindow);
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "AwaitingParts", "1", "PurchaseID", _Purchase.ReferencePurchaseID);

                        bool signalvoice = true;

                        if (signalvoice)
                        {
                            Utilities.Speech.Say("Purchase Status changed to On Dock Awaiting Parts", 1);
                        }

                        // Recipients are the purchase contact plus each CC entry whose name and
                        // address are both filled.
                        EmailData ed = new EmailData()
                        {
                            ToList = new List<(string, string)>() { (_Purchase.ContactName, _Purchase.ContactEmail) },
                            Subject = "On Dock Awaiting Parts"
                        };

                        if (_Purchase.CCList.Count > 0)
                        {
                            foreach ((string fname, string email) in _Purchase.CCList)
                            {
                                if (fname != string.Empty && email != string.Empty)
                                {
                                    ed.CCList.Add((fname, email));
                                }
                            }
                        }

                        // A blind copy is added when that notification setting is on.
                        if (_MainWindow.NS.OF_Notification)
                        {
                            ed.BCCList.Add((_MainWindow.NS.OFName, _MainWindow.NS.OFEmail));
                        }

                        EmailComposer ec = new EmailComposer(_MainWindow, _Purchase, ed);
                        // The composer opens only for one particular UserClass value; for other
                        // users no email dialog appears, but the window still closes.
                        if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                            ec.ShowDialog();

                        this.Close();
                    }
                }
                else
                {
                    MessageBox.Show(
                        "It is not possible to set a purchase status 'On Dock Awaiting Parts' unless at least one item from the list above is checked.", 
                        "Items Not Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("Update failed due to database errors.",
                    "Update failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow as UpdateAwaitingPartsBtn_Click, but existing awaiting records are not deleted
        /// first and OnDockDateTime is not written; OnDockAwaitingParts mode shows this button to
        /// set the status for the first time.
        /// </summary>
        private void CreateOnDockAwaitingPartsBtn_Click(object sender, RoutedEventArgs e)
        {
            List<PurchasesDetailExt> detaillist = new List<PurchasesDetailExt>();
            List<PurchasesPartsExt> partslist = new List<PurchasesPartsExt>();

            List<string> debug;
            bool haschecked = false;
            _Purchase = CaptureCheckboxes(_Purchase, true, out debug, out haschecked);
            if (haschecked)
            {
                _Purchase.AwaitingParts = true;
                List<string> result_list = new List<string>();

                _Purchase.AwaitingPartsList.Clear();

                if (_Purchase.BackorderItems.Count > 0)
                {
                    try
                    {
                        List<BasicCompData> backorderitems = new List<BasicCompData>();

                        foreach (KeyValuePair<string, List<BasicCompData>> kvp in _Purchase.BackorderItems)
                        {
                            foreach (BasicCompData bcd in kvp.Value)
                            {
                                bcd.DictionaryKey = kvp.Key;
                                backorderitems.Add(bcd);
                                _Purchase.AwaitingPartsList.Add(string.Format("[Backorder Item] ({0}) {1} {2}", bcd.Qty, bcd.PartNumber, bcd.Description));
                            }
                        }

                        string backorderresult = Utilities.GALMELIN_Operations.CreatePurchasesBackorder(_Purchase.ReferencePurchaseID, _Purchase.PurchaseID, backorderitems, "Purchases.Backorder");
                        result_list.Add(backorderresult);
                    }
                    catch (Exception ex)
                    {
                        result_list.Add(string.Format("Purchases.Backorder Error: {0}", ex.Message));
                    }
                }

                if (_Purchase.Detail.Count > 0)
                {
                    try
                    {
                        foreach (PurchasesDetailExt pde in _Purchase.Detail)
                        {
                            _Purchase.AwaitingPartsList.Add(string.Format("[DesignTab Item] ({0}) {1} {2}", pde.Qty, pde.PartNumber, pde.Description));
                        }

                        string detailresult = Utilities.GALMELIN_Operations.CreatePurchasesDetailRow(_Purchase.PurchaseID, _Purchase.Detail, true, "PurchasesDetail.Awaiting");
                        result_list.Add(detailresult);
                    }
                    catch (Exception ex)
                    {
                        result_list.Add(string.Format("PurchasesDetail.Awaiting Error: {0}", ex.Message));
                    }
                }

                if (_Purchase.Parts.Count > 0)
                {
                    try
                    {
                        foreach (PurchasesPartsExt ppe in _Purchase.Parts)
                        {
                            _Purchase.AwaitingPartsList.Add(string.Format("[Part] ({0}) {1} {2}", ppe.Qty, ppe.PartNumber, ppe.Description));
                        }

                        string partsresult = Utilities.GALMELIN_Operations.CreatePurchasesPartsRow(_Purchase.PurchaseID, _Purchase.Parts, "PurchasesParts.Awaiting");
                        result_list.Add(partsresult);
                    }
                    catch (Exception ex)
                    {
                        result_list.Add(string.Format("PurchasesParts.Awaiting Error: {0}", ex.Message));
                    }
                }

                bool anyerrors = false;
                if (result_list.Count > 0)
                {
                    foreach (string resultstring in result_list)
                    {
                        if (resultstring != string.Empty)
                        {
                            anyerrors = true;
                            string caption = string.Format("{0}", resultstring);
                            MessageBox.Show(result_list[0], caption);
                        }
                    }
                }

                if (!anyerrors)
                {
                    string logentry = string.Format("The Status changed to {0}.\n", "On Dock Awaiting Parts");
                    Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, logentry, _MainWindow);
                    Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "Status", "On Dock Awaiting Parts", "PurchaseID", _Purchase.ReferencePurchaseID);

                    string ponote_logentry = string.Format("The Customer Notes changed to {0}.\n", OriginalPurchaseCustomerNote);
                    Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, ponote_logentry, _MainWindow);
                    Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "GeneralNotes", OriginalPurchaseCustomerNote, "PurchaseID", _Purchase.ReferencePurchaseID);

                    string logentry2 = string.Format("The AwaitingParts changed to {0}.\n", "[1] Yes");
                    Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, logentry2, _MainWindow);
                    Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "AwaitingParts", "1", "PurchaseID", _Purchase.ReferencePurchaseID);

                    bool signalvoice = true;

                    if (signalvoice)
                    {
                        Utilities.Speech.Say("Purchase Status changed to On Dock Awaiting Parts", 1);
                    }

                    EmailData ed = new EmailData()
                    {
                        ToList = new List<(string, string)>() { (_Purchase.ContactName, _Purchase.ContactEmail) },
                        Subject = "On Dock Awaiting Parts"
                    };

                    if (_Purchase.CCList.Count > 0)
                    {
                        foreach ((string fname, string email) in _Purchase.CCList)
                        {
                            if (fname != string.Empty && email != string.Empty)
                            {
                                ed.CCList.Add((fname, email));
                            }
                        }
                    }

                    if (_MainWindow.NS.OF_Notification)
                    {
                        ed.BCCList.Add((_MainWindow.NS.OFName, _MainWindow.NS.OFEmail));
                    }

                    EmailComposer ec = new EmailComposer(_MainWindow, _Purchase, ed);
                    if (_MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN") 
                        ec.ShowDialog();

                    this.Close();
                }
            }
            else
            {
                MessageBox.Show("It is not possible to set a purchase status 'On Dock Awaiting Parts' unless at least one item from the list above is checked.", "Items Not Selected", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds the purchase's item lists from the current ticks and returns the object it was
        /// given. A ticked header adds its detail to Detail only when every component is flagged,
        /// ticked components of structures not added go to BackorderItems under the detail ID, and
        /// ticked parts go to Parts. partdetaillist returns the headers added; HasCheckedItems
        /// reports whether any box was ticked.
        /// </summary>
        private PurchasesExt CaptureCheckboxes(PurchasesExt purchase, bool clearLists, out List<string> partdetaillist, out bool HasCheckedItems)
        {
            PurchasesExt purchaseresult = purchase;
            partdetaillist = new List<string>();

            // The Detail and Parts lists are emptied, but their objects live on in the checkbox
            // Tags. BackorderItems is not cleared here, so callers that need a fresh set clear it
            // beforehand.
            if (clearLists)
            {
                purchaseresult.Detail.Clear();
                purchaseresult.Parts.Clear();
            }

            HasCheckedItems = false;

            // When no box is ticked nothing is captured, and Detail and Parts stay empty if
            // clearLists was set.
            foreach (List<CheckBox> list in _Checkboxes.Values)
            {
                foreach (CheckBox cb in list)
                {
                    bool? chk = cb.IsChecked;
                    if (chk != null && chk.Value == true)
                    {
                        HasCheckedItems = true;
                        break;
                    }
                }
            }

            if (HasCheckedItems)
            {
                foreach (KeyValuePair<string, List<CheckBox>> kvp in _Checkboxes) //kvp.Key = _Purchase.Detail.DetailID; kvp.Value = checkboxes
                {
                    foreach (CheckBox cb in kvp.Value)
                    {
                        bool? chk = cb.IsChecked;
                        // Unticked boxes are skipped; a null IsChecked passes this test and is
                        // handled by the branches below.
                        if (chk.HasValue && chk.Value == false) { continue; }

                        else if (cb.Tag != null && cb.Tag is List<object>)
                        {
                            List<object> list = (cb.Tag as List<object>);
                            if (list.Count == 2)
                            {
                                BasicCompData bcd = list[0] as BasicCompData;
                                PurchasesDetailExt purchdetail = list[1] as PurchasesDetailExt;

                                // A header comes first in its list, so a fully flagged structure
                                // is already in Detail when its component boxes are reached; those
                                // components are then skipped instead of being stored twice.
                                bool testnodups = false;
                                foreach (PurchasesDetailExt pde in purchaseresult.Detail)
                                {
                                    if (pde.DetailID == kvp.Key)
                                    {
                                        testnodups = true;
                                        break;
                                    }
                                }

                                if (testnodups)
                                {
                                    continue;
                                }

                                // The component is added under the detail ID only when its flag is
                                // set, which the Checked handler does for ticked boxes.
                                if (bcd.Backordered)
                                {
                                    if (!purchaseresult.BackorderItems.ContainsKey(kvp.Key)) purchaseresult.BackorderItems.Add(kvp.Key, new List<BasicCompData>() { bcd });
                                    else purchaseresult.BackorderItems[kvp.Key].Add(bcd);
                                }
                            }
                            else if (list.Count == 1)
                            {
                                if (list[0] is PurchasesDetailExt)
                                {
                                    PurchasesDetailExt pde = list[0] as PurchasesDetailExt;

                                    // A structure counts as whole only if all its components are
                                    // flagged. Example: 3 of 4 flagged gives itemok false, and
                                    // those 3 are captured as backorder items instead. A structure
                                    // with no components passes.
                                    bool itemok = true;
                                    foreach (BasicCompData bcd in pde.ComponentsDictionary.Values)
                                    {
                                        if (!bcd.Backordered)
                                        {
                                            itemok = false;
                                            break;
                                        }
                                    }

                                    if (itemok)
                                    {
                                        // Deduplicated by Header, so a detail with two header
                                        // boxes under its ID is added once.
                                        if (!partdetaillist.Contains(pde.Header))
                                        {
                                            partdetaillist.Add(pde.Header);
                                            purchaseresult.Detail.Add(pde);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Part boxes carry the part as their Tag and are added when ticked.
                            if (cb.Tag != null && cb.Tag is PurchasesPartsExt && cb.IsChecked.GetValueOrDefault())
                            {
                                PurchasesPartsExt ppe = cb.Tag as PurchasesPartsExt;
                                purchaseresult.Parts.Add(ppe);
                            }
                        }
                    }
                }
            }

            return purchaseresult;
        }

        /// <summary>
        /// Re-ticks boxes for items saved earlier: components whose part number is in the saved
        /// backorder rows, headers matching a saved detail by PartNumber and Header, and parts
        /// matching a saved part by PartNumber. Matching is by content rather than ID because KCD
        /// details get new IDs each load. Ticking fires the handlers, so the Backordered flags
        /// follow.
        /// </summary>
        private void CheckboxesFromPurchase(PurchasesExt purchase)
        {
            List<string> lst = new List<string>();

            foreach (KeyValuePair<string, List<CheckBox>> kvp in _Checkboxes)
            {
                foreach (CheckBox cb in kvp.Value) //kvp.Value = checkboxes
                {
                    if (cb.Tag != null && cb.Tag is List<object>)
                    {
                        List<object> list = (cb.Tag as List<object>);
                        if (list.Count == 2)
                        {
                            BasicCompData detailcomp = list[0] as BasicCompData;
                            PurchasesDetailExt relatedpde = list[1] as PurchasesDetailExt;

                            // A saved part number ticks that component in every structure that
                            // contains it.
                            foreach (BasicCompData bcd in backorderitems)
                            {
                                if (bcd.PartNumber == detailcomp.PartNumber)
                                {
                                    cb.IsChecked = true;
                                    break;
                                }
                            }
                        }
                        else if (list.Count == 1)
                        {
                            if (list[0] is PurchasesDetailExt)
                            {
                                PurchasesDetailExt somepde = list[0] as PurchasesDetailExt;

                                foreach (PurchasesDetailExt pde in awaiting_details)
                                {
                                    if (pde.PartNumber == somepde.PartNumber && pde.Header == somepde.Header)
                                    {
                                        cb.IsChecked = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (cb.Tag != null && cb.Tag is PurchasesPartsExt)
                    {
                        PurchasesPartsExt ppe = cb.Tag as PurchasesPartsExt;
                        foreach (PurchasesPartsExt somepe in awaiting_parts)
                        {
                            if (ppe.PartNumber == somepe.PartNumber)
                            {
                                cb.IsChecked = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the open purchase object into a new backorder purchase and opens it in
        /// PurchaseManagerWindow. Steps: confirm, validate, recompute the estimate, reset header
        /// fields and totals, capture the ticked items, clear the original's awaiting records, load
        /// related data, then show the editor and close this window. It is async void, so callers
        /// carry on before it finishes.
        /// </summary>
        private async void CreateBackorder()
        {
            bool HasCheckedItems = false;
            foreach (List<CheckBox> list in _Checkboxes.Values)
            {
                foreach (CheckBox cb in list)
                {
                    bool? chk = cb.IsChecked;
                    if (chk != null && chk.Value == true)
                    {
                        HasCheckedItems = true;
                        break;
                    }
                }
            }

            string message = string.Format("Create Backorder from checked items?");
            // The confirmation comes before the checks, so the missing-field and no-ticks messages
            // appear only after the user answers Yes.
            MessageBoxResult confirm = MessageBox.Show(message, "Create Backorder", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (confirm == MessageBoxResult.Yes)
            {
                if (HasCheckedItems == true && BOEstShipDateTb.Text != string.Empty && BONumTb.Text != string.Empty && SONumTb.Text!= string.Empty)
                {
                    // The date in the box is kept as AdjShipDate before GenerateEstDateBtn_Click
                    // overwrites it; ProjectEstShipDate below receives the recomputed value.
                    _Purchase.AdjShipDate = BOEstShipDateTb.Text.Trim();

                    GenerateEstDateBtn_Click(null, null);

                    _Purchase.IsBackorder = true;
                    // Each backorder appends " [B/O]" to the project number.
                    _Purchase.ProjectNumber += " [B/O]";
                    // The original ID moves to ReferencePurchaseID and the ID generated in
                    // PopulatePurchase becomes the new PurchaseID, so later calls keyed on
                    // ReferencePurchaseID still address the original purchase.
                    _Purchase.ReferencePurchaseID = PurchaseIDTb.Text.Trim();
                    _Purchase.PurchaseID = BOPurchaseIDTb.Text.Trim();
                    _Purchase.Date = BODateTb.Text.Trim();
                    _Purchase.AcceptedDate = string.Empty;
                    _Purchase.HoldToDate = string.Empty;
                    _Purchase.ShipDateTime = string.Empty;
                    _Purchase.ProjectEstShipDate = BOEstShipDateTb.Text.Trim();
                    _Purchase.SONumber = BONumTb.Text.Trim();
                    _Purchase.BONumber = BONumTb.Text.Trim();
                    _Purchase.ProjectPONum = _Purchase.BONumber;
                    // The KCD file name is dropped only when the purchase had no details at all,
                    // checked before Detail is cleared.
                    if(_Purchase.Detail.Count == 0) _Purchase.KCDFilename = string.Empty;
                    _Purchase.Detail.Clear();
                    _Purchase.Parts.Clear();
                    _Purchase.BackorderItems.Clear();
                    // Totals, freight and flags are reset so the backorder starts without the
                    // original's pricing.
                    _Purchase.DesignTabsTotal = 0;
                    _Purchase.DesignTabsDPTotal = 0;
                    _Purchase.PartsTotal = 0;
                    _Purchase.PartsDPTotal = 0;
                    _Purchase.PurchaseDPTotal = 0;
                    _Purchase.PurchaseTotal = 0;
                    _Purchase.LockTotal = 0;
                    _Purchase.FQNumber = string.Empty;
                    _Purchase.FreightFinal = 0;
                    _Purchase.HasCustom = false;
                    _Purchase.HasThirdParty = false;
                    _Purchase.HasPromoCodes = false;
                    _Purchase.AwaitingParts = false;
                    _Purchase.CustomerNotes = BackorderCustomerNote;
                    _Purchase.Status = "Released";

                    List<string> partdetaillist;
                    // Detail, Parts and BackorderItems were just cleared, so the capture fills
                    // them with the ticked items only.
                    _Purchase = CaptureCheckboxes(_Purchase, true, out partdetaillist, out HasCheckedItems);

                    // Deletes the original purchase's awaiting records and sets its AwaitingParts
                    // field to 0; the returned result is not checked here.
                    ClearAwaitingPartsDatabaseRecords(false, false);

                    try
                    {
                        // Add delay between fetches with retry mechanism
                        await FetchPurchaseDataAsync(_Purchase);

                        // A missing customer record after loading is reported as a database
                        // connection problem.
                        if (_MainWindow != null && _Purchase != null && _Purchase.CustomerInformation != null)
                        {
                            try
                            {
                                WaitBorder.Visibility = Visibility.Visible;

                                // After the await, execution is back on the UI thread, so Invoke
                                // runs at once; the wait overlay stays visible while the modal
                                // editor is open.
                                Dispatcher.Invoke(() =>
                                {
                                    PurchaseManagerWindow pmw = new PurchaseManagerWindow(_MainWindow, _Purchase, string.Empty);
                                    pmw.ShowDialog();
                                    Close();
                                }, DispatcherPriority.Normal);

                                WaitBorder.Visibility = Visibility.Hidden;
                            }
                            catch (Exception ex)
                            {
                                WaitBorder.Visibility = Visibility.Hidden;
                                MessageBox.Show("Backorder Error:\n\n" + ex.Message + "\n\nStack Trace:\n" + ex.StackTrace);
                            }
                        }
                        else
                        {
                            MessageBox.Show(
                                "Unable to connect to the Quavivan database.",
                                "Operation Cancelled", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Failed to load purchase data: " + ex.Message, "Database Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // Tells missing fields apart from missing ticks; when nothing is ticked the
                    // second message is shown whatever the fields hold.
                    if (HasCheckedItems == true && (BOEstShipDateTb.Text == string.Empty || BONumTb.Text == string.Empty || SONumTb.Text == string.Empty))
                    {
                        MessageBox.Show("You must fill in the SO#, BO# and Est. Ship Date Fields to create a Backorder.", "Missing Information", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        MessageBox.Show("It is not possible to create a backorder without checking off at least one item from the list above.", "Backorder Items Not Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Loads customer, delivery, install and installer data by the reference ID and the CC list
        /// by the new purchase ID, one after another with a pause between calls. With the defaults
        /// there are four pauses of 1000 ms, so at least about 4 seconds plus query time.
        /// </summary>
        private async Task FetchPurchaseDataAsync(PurchasesExt purchase, int retryDelayMs = 500, int betweenCallDelayMs = 1000)
        {
            // Retries a fetch until it returns non-null, waiting retryDelayMs after a null result
            // or an exception. There is no limit, so an unavailable source keeps the backorder
            // from opening.
            async Task<T> TryFetchWithRetry<T>(Func<Task<T>> fetchFunc, string dataType)
            {
                while (true)
                {
                    try
                    {
                        T result = await fetchFunc();
                        if (result != null)
                            return result;

                        await Task.Delay(retryDelayMs);
                    }
                    catch (Exception)
                    {
                        await Task.Delay(retryDelayMs);
                    }
                }
            }

            // Fetch with delay between calls and retry mechanism
            purchase.CustomerInformation = await TryFetchWithRetry(() =>
                Task.Run(() => Utilities.GALMELIN_Operations.GetCustomerDataByPurchaseID("PurchasesCustomer", purchase.ReferencePurchaseID)),
                "CustomerInformation");
            await Task.Delay(betweenCallDelayMs);

            purchase.DeliveryData = await TryFetchWithRetry(() =>
                Task.Run(() => Utilities.GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", purchase.ReferencePurchaseID)),
                "DeliveryData");
            await Task.Delay(betweenCallDelayMs);

            purchase.InstallData = await TryFetchWithRetry(() =>
                Task.Run(() => Utilities.GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", purchase.ReferencePurchaseID)),
                "InstallData");
            await Task.Delay(betweenCallDelayMs);

            purchase.InstallerData = await TryFetchWithRetry(() =>
                Task.Run(() => Utilities.GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.ReferencePurchaseID)),
                "InstallerData");
            await Task.Delay(betweenCallDelayMs);

            // CC entries are read for the new PurchaseID, which CreateBackorder has just set to
            // the generated backorder ID.
            purchase.CCList = await TryFetchWithRetry(() =>
                Task.Run(() => Utilities.GALMELIN_Operations.GetCCListForPurchase("Purchases.CCData", purchase.PurchaseID)),
                "CCList");
        }

        /// <summary>
        /// Marks the original purchase as shipped and then creates the backorder from the ticked
        /// items. Requires at least one ticked box, an SO#, a carrier, a tracking number and a ship
        /// date before it asks for confirmation.
        /// </summary>
        private void ShipAndCreateBackOrderBtn_Click(object sender, RoutedEventArgs e)
        {
            bool HasCheckedItems = false;
            foreach (List<CheckBox> list in _Checkboxes.Values)
            {
                foreach (CheckBox cb in list)
                {
                    bool? chk = cb.IsChecked;
                    if (chk != null && chk.Value == true)
                    {
                        HasCheckedItems = true;
                        break;
                    }
                }
            }

            string shippingco = Utilities.Utilities.GetComboBoxCurrentSelection(ShippingCoCb);

            if (HasCheckedItems)
            {
                if (SONumTb.Text.Trim() != string.Empty && shippingco != string.Empty && TrackingNumTb.Text.Trim() != string.Empty && BOShipDateTb.Text.Trim() != string.Empty)
                {
                    string message = string.Format("Are you sure you want to change the status of this Purchase from {0} to Shipped with Backorder?", _Purchase.Status);
                    MessageBoxResult confirm = MessageBox.Show(message, "Ship and Create Backorder", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (confirm == MessageBoxResult.Yes)
                    {
                        #region Create Shipped with Backorder
                        // Each field write is preceded by a change-log entry and keyed by the
                        // reference ID, so it targets the original purchase. All of these writes,
                        // and the emails below, happen before CreateBackorder runs its own
                        // confirmation and its checks for BO# and estimated ship date.
                        string shipcologentry = string.Format("The Shipping Company changed to {0}.\n", shippingco);
                        Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, shipcologentry, _MainWindow);
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "ShippingCompany", shippingco, "PurchaseID", _Purchase.ReferencePurchaseID);

                        string trackingnumlogentry = string.Format("The TrackingNumber changed to {0}.\n", TrackingNumTb.Text.Trim());
                        Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, trackingnumlogentry, _MainWindow);
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "TrackingNumber", TrackingNumTb.Text.Trim(), "PurchaseID", _Purchase.ReferencePurchaseID);

                        string shipdatelogentry = string.Format("The ShipDateTime changed to {0}.\n", BOShipDateTb.Text.Trim());
                        Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, shipdatelogentry, _MainWindow);
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "ShipDateTime", BOShipDateTb.Text.Trim(), "PurchaseID", _Purchase.ReferencePurchaseID);

                        string ponote_logentry = string.Format("The Customer Notes changed to {0}.\n", OriginalPurchaseCustomerNote);
                        Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, ponote_logentry, _MainWindow);
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "GeneralNotes", OriginalPurchaseCustomerNote, "PurchaseID", _Purchase.ReferencePurchaseID);

                        string statuslogentry = string.Format("The Status changed to {0}.\n", "Shipped");
                        Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, statuslogentry, _MainWindow);
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "Status", "Shipped", "PurchaseID", _Purchase.ReferencePurchaseID);

                        // Related data is loaded and the shipping email offered only when the
                        // purchase has an SO number; each load is retried until non-null, blocking
                        // the UI thread.
                        if (_Purchase.SONumber != string.Empty)
                        {
                            _Purchase.CustomerInformation = Utilities.GALMELIN_Operations.GetCustomerDataByPurchaseID("PurchasesCustomer", _Purchase.ReferencePurchaseID);
                            while (_Purchase.CustomerInformation == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                _Purchase.CustomerInformation = Utilities.GALMELIN_Operations.GetCustomerDataByPurchaseID("PurchasesCustomer", _Purchase.ReferencePurchaseID);
                            }

                            _Purchase.DeliveryData = Utilities.GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", _Purchase.ReferencePurchaseID);
                            while (_Purchase.DeliveryData == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                _Purchase.DeliveryData = Utilities.GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", _Purchase.ReferencePurchaseID);
                            }

                            _Purchase.InstallData = Utilities.GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", _Purchase.ReferencePurchaseID);
                            while (_Purchase.InstallData == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                _Purchase.InstallData = Utilities.GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", _Purchase.ReferencePurchaseID);
                            }

                            _Purchase.InstallerData = Utilities.GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", _Purchase.ReferencePurchaseID);
                            while (_Purchase.InstallerData == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                _Purchase.InstallerData = Utilities.GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", _Purchase.ReferencePurchaseID);
                            }

                            if (_Purchase != null && _Purchase.Detail.Count == 0)
                            {
                                List<PurchasesDetailExt> pdelist = Utilities.GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", _Purchase.PurchaseID, true, true, false, true);
                                while (pdelist == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    pdelist = Utilities.GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", _Purchase.PurchaseID, true, true, false, true);
                                }
                            }

                            // The composer sees the tracking number just entered rather than the
                            // one loaded with the purchase.
                            _Purchase.TrackingNumber = TrackingNumTb.Text.Trim();
                            EmailData ed = new EmailData()
                            {
                                ToList = new List<(string, string)>() { (_Purchase.ContactName, _Purchase.ContactEmail) },
                                Subject = "Quavivan Purchase Shipped"
                            };

                            if (_Purchase.CCList.Count > 0)
                            {
                                foreach ((string fname, string email) in _Purchase.CCList)
                                {
                                    if (fname != string.Empty && email != string.Empty)
                                    {
                                        ed.CCList.Add((fname, email));
                                    }
                                }
                            }

                            EmailComposer ec = new EmailComposer(_MainWindow, _Purchase, ed);
                            ec.ShowDialog();

                            // Purchases whose design-tab total is 7000 or more also get a second
                            // email, addressed to the recipients in the notification settings.
                            if (_Purchase.DesignTabsTotal >= 7000)
                            {
                                ed = new EmailData()
                                {
                                    ToList = new List<(string, string)>() { (_MainWindow.NS.CJName1, _MainWindow.NS.CJEmail1) },
                                    CCList = new List<(string, string)>() { (_MainWindow.NS.CJName2, _MainWindow.NS.CJEmail2) },
                                    Subject = "Customer Journey"
                                };

                                EmailComposer ec2 = new EmailComposer(_MainWindow, _Purchase, ed);
                                ec2.ShowDialog();
                            }
                        }

                        //Create Backorder
                        CreateBackorder();
                        #endregion Create Shipped with Backorder
                    }
                }
                else
                {
                    MessageBox.Show(string.Format("In order to Ship a Purchase and create a backorder,\nthe following fields must be filled out:\n\nCarrier, PRO Tracking #, Ship Date, SO#"), "Missing Information", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("It is not possible to Ship and create a backorder without checking off at least one item from the list above.", "Backorder Items Not Selected", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CreateBackOrderBtn_Click(object sender, RoutedEventArgs e)
        {
            CreateBackorder();
        }

        /// <summary>
        /// Returns the index of the ComboBoxItem whose content matches value. For combo names
        /// containing "StateCb" only the text before the first '-' is compared, so "AB - Alpha"
        /// matches an item "AB". With no match the result is the number of ComboBoxItems, e.g. 3
        /// for three items; an exception is logged and returns the count reached so far.
        /// </summary>
        private int GetSelectedIndexFromValue(ComboBox cb, string value)
        {
            int counter = 0;

            try
            {
                if (cb.Name.Contains("StateCb"))
                {
                    foreach (var item in cb.Items)
                    {
                        if (item is ComboBoxItem)
                        {
                            ComboBoxItem cbitem = item as ComboBoxItem;

                            if (cbitem.Content.ToString() == value.Split('-').ToList()[0].Trim()) return counter;
                            else counter++;
                        }
                    }
                }
                else
                {
                    foreach (var item in cb.Items)
                    {
                        if (item is ComboBoxItem)
                        {
                            ComboBoxItem cbitem = item as ComboBoxItem;

                            if (cbitem.Content.ToString() == value) return counter;
                            else counter++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }

            return counter;
        }

        private void ClearBONumBtn_Click(object sender, RoutedEventArgs e)
        {
            BONumTb.Text = string.Empty;
        }

        /// <summary>
        /// Deletes the three awaiting record sets of the reference purchase and sets its
        /// AwaitingParts field to 0. Only when all four operations report success does it, on
        /// request, set the status to On Dock and close the window; otherwise it lists the failures
        /// in a message and returns false.
        /// </summary>
        private bool ClearAwaitingPartsDatabaseRecords(bool updatestatus, bool close)
        {
            bool backorderdeleted = Utilities.GALMELIN_Operations.DeleteAwaitingParts(_Purchase.ReferencePurchaseID, "Purchases.Backorder");
            bool detaildeleted = Utilities.GALMELIN_Operations.DeleteAwaitingParts(_Purchase.ReferencePurchaseID, "PurchasesDetail.Awaiting");
            bool partsdeleted = Utilities.GALMELIN_Operations.DeleteAwaitingParts(_Purchase.ReferencePurchaseID, "PurchasesParts.Awaiting");

            // The log entry and the field update run whatever the deletes returned.
            string ponote_logentry = string.Format("The AwaitingParts changed to {0}.\n", "[0] No");
            Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, ponote_logentry, _MainWindow);
            bool updatetable = Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "AwaitingParts", "0", "PurchaseID", _Purchase.ReferencePurchaseID);

            if (backorderdeleted && detaildeleted && partsdeleted && updatetable)
            {
                if (updatestatus)
                {
                    string logentry = string.Format("The Status changed to {0}.\n", "On Dock");
                    Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, logentry, _MainWindow);
                    Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "Status", "On Dock", "PurchaseID", _Purchase.ReferencePurchaseID);

                    bool signalvoice = true;

                    if (signalvoice)
                    {
                        Utilities.Speech.Say("Status Changed. All Parts listed as Awaiting Parts have been deleted.", 1);
                    }
                }
                // The window closes only on success, so the user can retry after an error.
                if (close) this.Close();

                return true;
            }
            else
            {
                string errormessage = string.Empty;

                if (!backorderdeleted) errormessage += string.Format("Unable to delete Backorder records");
                if (!detaildeleted) errormessage += string.Format("Unable to delete DesignTab (detail) records");
                if (!partsdeleted) errormessage += string.Format("Unable to delete Part records");
                if (!updatetable) errormessage += string.Format("Unable to update AwaitingParts field");

                MessageBox.Show(string.Format("The following errors occured while attempting to clear awaiting parts:\n\n{0}", errormessage));

                return false;
            }
        }

        /// <summary>
        /// For a purchase in 'On Dock Awaiting Parts' the shared clearing routine also resets the
        /// status to On Dock and closes the window. For other statuses the records are deleted here
        /// directly, and when the delete reports true the flag is reset and the window closed.
        /// </summary>
        private void ClearAwaitingPartsBtn_Click(object sender, RoutedEventArgs e)
        {
            if(_Purchase.Status == "On Dock Awaiting Parts")
            {
                string message = string.Format("Are you sure you want to delete the Awaiting Parts on this Purchase and set the status from 'On Dock Awaiting Parts' to 'On Dock'?");
                MessageBoxResult confirm = MessageBox.Show(message, "Delete Awaiting Parts", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (confirm == MessageBoxResult.Yes)
                {
                    ClearAwaitingPartsDatabaseRecords(true, true);
                }
            }
            else
            {
                string message = string.Format("Are you sure you want to delete the Awaiting Parts on this Purchase?");
                MessageBoxResult confirm = MessageBox.Show(message, "Delete Awaiting Parts", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (confirm == MessageBoxResult.Yes)
                {
                    bool deleted = Utilities.GALMELIN_Operations.DeleteAwaitingParts(_Purchase.ReferencePurchaseID, "Purchases.Backorder");
                    deleted = Utilities.GALMELIN_Operations.DeleteAwaitingParts(_Purchase.ReferencePurchaseID, "PurchasesDetail.Awaiting");
                    deleted = Utilities.GALMELIN_Operations.DeleteAwaitingParts(_Purchase.ReferencePurchaseID, "PurchasesParts.Awaiting");

                    if (deleted)
                    {
                        string ponote_logentry = string.Format("The AwaitingParts changed to {0}.\n", "[0] No");
                        Utilities.GALMELIN_Operations.CreateChangeLogEntries(_Purchase.ReferencePurchaseID, ponote_logentry, _MainWindow);
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchases", "AwaitingParts", "0", "PurchaseID", _Purchase.ReferencePurchaseID);

                        bool signalvoice = true;

                        if (signalvoice)
                        {
                            Utilities.Speech.Say("All Parts listed as Awaiting Parts have been deleted.", 1);
                        }
                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the ship date with the server date as a short date in the current culture, unlike
        /// the month/day/year form used when the date is loaded; a failing server call is only
        /// logged.
        /// </summary>
        private void SetShipDateBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime systemdate = Utilities.GALMELIN_Operations.GetSQLServerTime();
                BOShipDateTb.Text = systemdate.ToShortDateString();
            }
            catch(Exception)
            {
                Console.WriteLine("Database Server Error. The function GetSQLServerTime failed to get a server response.");
            }
        }

        /// <summary>
        /// Collapses the Expander that lost focus; the expanders created in PopulateLineItems are
        /// not hooked to this handler here.
        /// </summary>
        private void Expander_LostFocus(object sender, RoutedEventArgs e)
        {
            if(sender is Expander)
            {
                Expander ex = sender as Expander;
                ex.IsExpanded = false;
            }
        }

        /// <summary>
        /// Keeps the note that is written back in step with edits; attached in
        /// Window_ContentRendered.
        /// </summary>
        private void CustomerNoteTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            OriginalPurchaseCustomerNote = CustomerNoteTb.Text;
        }

        /// <summary>
        /// Keeps the backorder's note in step with edits; attached in Window_ContentRendered.
        /// </summary>
        private void BOCustomerNoteTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            BackorderCustomerNote = BOCustomerNoteTb.Text;
        }

        private void NoteSwitchCb_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void NoteSwitchCb_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ClearShipDateBtn_Click(object sender, RoutedEventArgs e)
        {
            BOShipDateTb.Text = string.Empty;
        }
    }
}
