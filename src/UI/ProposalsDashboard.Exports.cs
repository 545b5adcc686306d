/*
 * Handles the proposals dashboard's button, combo box and window events. These clear search
 * criteria and rerun the search, build a legacy PDF for one proposal, copy the listed rows to the
 * clipboard as tab-separated text, and keep the window sized and centred on the display under the
 * mouse. Each search started here sets the shared _PageNumber field to 1 first, except when the
 * completed-items switch is toggled. The PDF path reads the proposal and its detail rows from the
 * database, retries each failed read after a ThreadDelay, maps the results into ProposalExt and
 * related types, and hands them to PDFFunctions. Cached lookups on _MainWindow and the
 * _PlayDesignerUsers field are filled on first use and reused on later clicks.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PurchaseManager.UI
{
    public partial class ProposalsDashboard : Window
    {
        /// <summary>
        /// The project name box is cleared whatever the answer. Only a Yes reruns the search from
        /// page 1, so after a No the box is empty while the listed results still reflect the old
        /// text.
        /// </summary>
        private void ClearProjectNameBtn_Click(object sender, RoutedEventArgs e)
        {
            SearchProjectNameTb.Text = string.Empty;

            MessageBoxResult result = MessageBox.Show(ConfirmMessage + "?", ConfirmMessage, MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Comparing the result's name to "Yes" is the same test as result ==
            // MessageBoxResult.Yes.
            if (result.ToString() == "Yes")
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        /// <summary>
        /// Same pattern as the project name handler, applied to the designer box: the text is
        /// cleared at once and the search reruns only on Yes.
        /// </summary>
        private void ClearDesignerBtn_Click(object sender, RoutedEventArgs e)
        {
            SearchDesignerTb.Text = string.Empty;

            MessageBoxResult result = MessageBox.Show(ConfirmMessage + "?", ConfirmMessage, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result.ToString() == "Yes")
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        /// <summary>
        /// Resets the proposal number, company and project name criteria, and leaves the designer
        /// box as it is.
        /// </summary>
        private void ClearAllCriteriaBtn_Click(object sender, RoutedEventArgs e)
        {
            SearchProposalNumTb.Text = string.Empty;
            // The handler is detached while the index is reset because
            // CompanyNameCb_SelectionChanged starts its own page-1 search. Without this, a search
            // would run before the user answers the confirmation, even if they then answer No.
            CompanyNameCb.SelectionChanged -= CompanyNameCb_SelectionChanged;
            CompanyNameCb.SelectedIndex = 0;
            CompanyNameCb.SelectionChanged += CompanyNameCb_SelectionChanged;
            SearchProjectNameTb.Text = string.Empty;

            MessageBoxResult result = MessageBox.Show(ConfirmMessage + "?", ConfirmMessage, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result.ToString() == "Yes")
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void Report_ExportBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Builds a PDF for the proposal whose DesignServicesData sits in the clicked button's Tag;
        /// any other sender does nothing. The proposal is read again from the database by its
        /// number rather than taken from the tag. Then options, KCD rows and manual detail rows are
        /// read in that order, and a second null at any step sets ErrorMessage and ends the handler
        /// without a PDF.
        /// </summary>
        private void ProposalRequestPDFBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is DesignServicesData)
            {
                DesignServicesData dsd = (sender as Button).Tag as DesignServicesData;
                DesignServicesData proposal = GALMELIN_Operations.GetProposalByProposalNum("Proposals", dsd.ProposalNum);
                // A failed lookup is retried once. It blocks the UI thread while it waits, and if
                // the proposal still cannot be found the error branch below runs.
                if (proposal == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    proposal = GALMELIN_Operations.GetProposalByProposalNum("Proposals", dsd.ProposalNum);
                }
                if (proposal == null)
                {
                    ErrorMessage = "GetProposalByProposalNum Error. Unable to connect to the Quavivan database server.";
                }
                else
                {
                    // Options are merged into the fetched proposal, which later supplies
                    // ProjectNotes through its ProposalOptions value.
                    proposal = GALMELIN_Operations.GetProposalOptions(ProposalDataSource["Proposals"]["Options"], proposal);

                    // The detail lists come from the tables mapped under _ProposalsTableName,
                    // while the options above come from the "Proposals" entry.
                    List<DesignTabData> kcdStructs = GALMELIN_Operations.GetProposalDetails(ProposalDataSource[_ProposalsTableName]["KCD"], proposal.ProposalNum);
                    if (kcdStructs == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        kcdStructs = GALMELIN_Operations.GetProposalDetails(ProposalDataSource[_ProposalsTableName]["KCD"], proposal.ProposalNum);
                    }
                    if (kcdStructs == null)
                    {
                        ErrorMessage = "GetProposalDetails returned an error when trying to access the designtab data list. Unable to connect to the Quavivan database server.";
                    }
                    else
                    {
                        List<DesignTabData> manStructs = GALMELIN_Operations.GetProposalDetails(ProposalDataSource[_ProposalsTableName]["Details"], proposal.ProposalNum);
                        if (manStructs == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            manStructs = GALMELIN_Operations.GetProposalDetails(ProposalDataSource[_ProposalsTableName]["Details"], proposal.ProposalNum);
                        }
                        if (manStructs == null)
                        {
                            ErrorMessage = "GetProposalDetails returned an error when trying to access the manual structures list. Unable to connect to the Quavivan database server.";
                        }
                        else
                        {
                            // Convert the detail data to be used with the PDF creation
                            List<PurchasesDetailExt> purchDetails = new List<PurchasesDetailExt>();
                            // KCD rows come first in the PDF detail list and keep their raw stored
                            // values; manual rows follow with friendly conversions.
                            if (kcdStructs.Count > 0)
                            {
                                foreach (DesignTabData r in kcdStructs)
                                {
                                    List<string> custItemsKCD = new List<string>();

                                    custItemsKCD.Add(string.Format("System Type|{0}", r.SystemType));

                                    // Surface info is filled only when InstallationType is exactly
                                    // "Surface_Mount": type Rubber and depth 2 give "[Type:
                                    // Rubber, Depth: 2]". A use zone of width 40 and length 60
                                    // gives "40' x 60'". ColorScheme is carried in PromoCode.
                                    PurchasesDetailExt d = new PurchasesDetailExt
                                    {
                                        Image = r.Image,
                                        PartNumber = r.StructureNumber,
                                        Description = r.StructureName,
                                        ProductType = "Structure",
                                        MountingType = r.InstallationType,
                                        SMInfo = r.InstallationType == "Surface_Mount" ? string.Format("[Type: {0}, Depth: {1}]", r.SurfacingType, r.SurfacingDepth) : string.Empty,
                                        PostMaterial = r.PostMaterial,
                                        UseZone = string.Format("{0}' x {1}'", r.UseZoneWidth, r.UseZoneLength),
                                        AgeRange = r.AgeRange,
                                        CustomItemsList = custItemsKCD,
                                        PromoCode = r.ColorScheme
                                    };
                                    purchDetails.Add(d);
                                }
                            }

                            if (manStructs.Count > 0)
                            {
                                // Manual structures are labelled by position: the first is
                                // "Structure 1", the second "Structure 2", and so on.
                                int i = 1;
                                foreach (DesignTabData r in manStructs)
                                {
                                    List<string> custItemsMan = new List<string>();
                                    // When the friendly conversion gives an empty string, the raw
                                    // system type is shown instead.
                                    string st = StringUtilities.ConvertEnumSystemTypeToFriendly(r.SystemType);
                                    if (st == string.Empty) st = r.SystemType;

                                    custItemsMan.Add(string.Format("System Type|{0}", st));
                                    custItemsMan.Add(string.Format("Surfacing Type|{0}", r.SurfacingType));
                                    custItemsMan.Add(string.Format("Surfacing Depth|{0}", r.SurfacingDepth));

                                    // Unlike KCD rows, manual rows carry surfacing type and depth
                                    // as custom items and include the row's notes. The surface
                                    // check still compares the raw InstallationType, before it is
                                    // made friendly for MountingType.
                                    PurchasesDetailExt d = new PurchasesDetailExt
                                    {
                                        PartNumber = string.Format("Structure {0}", i),
                                        Description = r.StructureName,
                                        ProductType = "Structure",
                                        MountingType = StringUtilities.ConvertEnumMountingTypeToFriendly(r.InstallationType),
                                        SMInfo = r.InstallationType == "Surface_Mount" ? string.Format("[Type: {0}, Depth: {1}]", r.SurfacingType, r.SurfacingDepth) : string.Empty,
                                        PostMaterial = r.PostMaterial,
                                        UseZone = string.Format("{0}' x {1}'", r.UseZoneWidth, r.UseZoneLength),
                                        AgeRange = StringUtilities.ConvertEnumAgeRangeToFriendly(r.AgeRange),
                                        CustomItemsList = custItemsMan,
                                        PromoCode = r.ColorScheme,
                                        Note = r.Notes
                                    };
                                    purchDetails.Add(d);
                                    i++;
                                }
                            }

                            // Convert the delivery data to be used with the PDF creation
                            PurchasesDeliveryExt deliveryData = new PurchasesDeliveryExt
                            {
                                DeliveryName = proposal.DeliveryLocationName,
                                DeliveryAddress1 = proposal.DeliveryStreetAddress,
                                DeliveryAddress2 = proposal.DeliveryStreetAddress2,
                                DeliveryCity = proposal.DeliveryCity,
                                DeliveryState = proposal.DeliveryState,
                                DeliveryZip = proposal.DeliveryZip,
                                DeliveryCountry = proposal.DeliveryCountry
                            };

                            // Convert the install data to be used with the PDF creation
                            PurchasesInstall installData = new PurchasesInstall
                            {
                                InstallName = proposal.InstallLocationName,
                                InstallAddress1 = proposal.InstallStreetAddress,
                                InstallAddress2 = proposal.InstallStreetAddress2,
                                InstallCity = proposal.InstallCity,
                                InstallState = proposal.InstallState,
                                InstallZip = proposal.InstallZip,
                                InstallCountry = proposal.InstallCountry
                            };

                            // Attachments are copied into a fresh dictionary. For a repeated key
                            // only the first entry is kept, so Add never meets a key already
                            // present.
                            Dictionary<string, FileAttachmentInfoExt> attachments = new Dictionary<string, FileAttachmentInfoExt>();
                            foreach (KeyValuePair<string, FileAttachmentInfoExt> kv in proposal.AttachedFiles)
                            {
                                if (!attachments.ContainsKey(kv.Key)) attachments.Add(kv.Key, kv.Value);
                            }

                            // Flags become "Yes" or "No" strings for the PDF. ChildCap and
                            // FallHeight are set to "Yes" whatever the proposal holds, and
                            // ProjectEstShipDate takes the bid submission date.
                            ProposalExt proposalExt = new ProposalExt
                            {
                                PurchaseID = proposal.ProposalNum,
                                PDUserName = proposal.UserName,
                                ProjectName = proposal.ProjectName,
                                ProjectNumber = proposal.ProjectNumber,
                                CompanyName = proposal.CompanyName,
                                ProjectStandard = proposal.ProjectStandard,
                                ProjectType = proposal.ProjectType,
                                ProjectContract = proposal.PurchaseContract,
                                ProjectEstShipDate = proposal.BidSubmissionDate,
                                SalesResponsibleFirstName = proposal.SalesResponsibleFirstName,
                                SalesResponsibleLastName = proposal.SalesResponsibleLastName,
                                CustomerNotes = proposal.GeneralNotes,
                                ProjectNotes = proposal.ProposalOptions,
                                Detail = purchDetails,
                                DeliveryData = deliveryData,
                                FileAttachments = attachments,
                                InstallData = installData,
                                AgeRange = proposal.AgeRange,
                                ExpectedRetailBudget = proposal.ExpectedRetailBudget,
                                ADACompliance = proposal.ADACompliance ? "Yes" : "No",
                                ACAD2D = proposal.ACAD2D ? "Yes" : "No",
                                ACAD3D = proposal.ACAD3D ? "Yes" : "No",
                                Graphics = proposal.Graphics ? "Yes" : "No",
                                ChildCap = "Yes",
                                FallHeight = "Yes",
                                ValueEng = proposal.ValueEng ? "Yes" : "No",
                                SQFT = proposal.SQFT ? "Yes" : "No",
                                PlayAdv = proposal.PlayAdv ? "Yes" : "No",

                                Option = proposal.Option,
                                Phase = proposal.Phase,
                                RequestType = proposal.RequestType,
                                DesignService = proposal.DesignService,
                                GraphicsType = proposal.GraphicsType,
                                GraphicsFormat = proposal.GraphicsFormat,
                                FlyThrough = proposal.FlyThru ? "Yes" : "No",
                                DigiDeck = proposal.DigiDeck ? "Yes" : "No",
                                PerimeterEquipment = proposal.PerimeterEquipment,
                                GraphicsNotes = proposal.GraphicsNotes,
                                FreestandingItems = proposal.FreestandingItems,
                                SwingItems = proposal.SwingItems,
                                OtherItems = proposal.OtherItems,
                                TextingOption = proposal.TextingOption,
                                StructureFootings = proposal.StructureFootings ? "Yes" : "No",
                                SiteFootings = proposal.SiteFootings ? "Yes" : "No",
                                Site3D = proposal.Site3D ? "Yes" : "No",
                                FrontElevation = proposal.FrontElevation ? "Yes" : "No",
                                BackElevation = proposal.BackElevation ? "Yes" : "No",
                                LeftElevation = proposal.LeftElevation ? "Yes" : "No",
                                RightElevation = proposal.RightElevation ? "Yes" : "No",
                                QuadElevation = proposal.QuadElevation ? "Yes" : "No"
                            };

                            // Convert the DistributorCompany and DistributorContact data to be used with the PDF creation
                            DistributorCompanyExt company = _MainWindow.GetDistributorFromAbbrev(_MainWindow.UserInformation.Company_Abbrev);

                            // The logged-in user's contact is looked up in the cached distributor
                            // contacts. If the cache is empty, it is loaded here once, with one
                            // retry. If loading still fails, the contact list used below is empty
                            // and no contact is matched.
                            DistributorContactExt con = new DistributorContactExt();
                            if (_MainWindow.UserInformation.Company_Name != string.Empty && _MainWindow.UserInformation.Contact_ID != string.Empty)    // Should never be empty
                            {
                                if (_MainWindow.DistributorContacts.Count == 0)
                                {
                                    var contactsDict = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                                    if (contactsDict == null)
                                    {
                                        Utilities.Utilities.ThreadDelay();
                                        contactsDict = GALMELIN_Quavivan.GetDistributorContactsDictionary(PDU.Instance.DistributorContactsTable, true, true);
                                    }
                                    if (contactsDict != null) _MainWindow.DistributorContacts = contactsDict;
                                }

                                // When the cache is filled, this lookup assumes the user's company
                                // is already a key in it. If it is missing, the dictionary indexer throws.
                                List<DistributorContactExt> contacts = _MainWindow.DistributorContacts.Count > 0 ? _MainWindow.DistributorContacts[_MainWindow.UserInformation.Company_Name] : new List<DistributorContactExt>();
                                // The first contact whose ID equals the user's Contact_ID is used.
                                foreach (DistributorContactExt r in contacts)
                                {
                                    if (r.ID == _MainWindow.UserInformation.Contact_ID)
                                    {
                                        con = r;
                                        break;
                                    }
                                }

                                // Doing this here in case the user starts a proposal, but does not actually save it to the DB.
                                if (con.Contact_First_Name != string.Empty)
                                {
                                    // Writing the names back onto the tagged DesignServicesData
                                    // changes the object behind the dashboard row, not only the
                                    // PDF data.
                                    dsd.RepFirstName = con.Contact_First_Name;
                                    dsd.RepLastName = con.Contact_Last_Name;

                                    proposalExt.ContactName = string.Format("{0} {1}", dsd.RepFirstName, dsd.RepLastName);
                                    proposalExt.ContactPhone = con.Contact_Phone;
                                    proposalExt.ContactFax = con.Contact_Fax;
                                    proposalExt.ContactCell = con.Contact_Cell;
                                    proposalExt.ContactEmail = con.Contact_Email;
                                }
                            }

                            if (proposalExt != null)
                            {
                                // The contractor passed to the PDF is the distributor company
                                // keyed by the proposal's company name, or null when that name is
                                // not in the cache.
                                DistributorCompanyExt contractor = _MainWindow.DistributorCompanies.ContainsKey(proposalExt.CompanyName) ? _MainWindow.DistributorCompanies[proposalExt.CompanyName] : null;

                                // The designer user table is read only when the cached field is
                                // empty. A null result is retried after a delay, repeatedly, until
                                // a dictionary comes back, and the click does not finish before
                                // then.
                                if (_PlayDesignerUsers.Count == 0)
                                {
                                    _PlayDesignerUsers = GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary("PlayDesignerUsers", "User_Name");
                                    while (_PlayDesignerUsers == null)
                                    {
                                        Utilities.Utilities.ThreadDelay();
                                        _PlayDesignerUsers = GALMELIN_Quavivan.GetPlayDesignerUserExtDictionary("PlayDesignerUsers", "User_Name");
                                    }
                                }

                                // When the user named on the proposal is a known designer user,
                                // that user's own contact replaces the logged-in user's contact
                                // details set above.
                                if (_PlayDesignerUsers.ContainsKey(proposalExt.PDUserName))
                                {
                                    PlayDesignerUserExt pdu = _PlayDesignerUsers[proposalExt.PDUserName];

                                    // get the DistCo Name and ID from play des user table by User_Name
                                    DistributorContactExt con2 = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", pdu.Contact_ID);
                                    // A failed lookup is retried once. If there is still no
                                    // contact, the contact details above are kept.
                                    if (con2 == null)
                                    {
                                        Utilities.Utilities.ThreadDelay();
                                        con2 = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", pdu.Contact_ID);
                                    }
                                    if (con2 != null && con2.Contact_First_Name != string.Empty)
                                    {
                                        proposalExt.ContactName = string.Format("{0} {1}", con2.Contact_First_Name, con2.Contact_Last_Name);
                                        proposalExt.ContactPhone = con2.Contact_Phone;
                                        proposalExt.ContactCell = con2.Contact_Cell;
                                        proposalExt.ContactFax = con2.Contact_Fax;
                                        proposalExt.ContactEmail = con2.Contact_Email;
                                    }
                                }

                                // Receives the main window, the contractor, which may be null, and
                                // the assembled proposal.
                                PDFFunctions.CreateLegacyDCPDF(_MainWindow, contractor, proposalExt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one tab-separated text block: a header line plus one line per dashboard row, each
        /// ending in a newline, so it pastes into a spreadsheet as a grid. Which column set is used
        /// depends on whether the design service box shows "Graphics Request", compared ignoring
        /// case.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copy the results to the the clipboard and paste in Excel or Outlook

            bool gfx = false;
            // SelectionBoxItem is the item currently displayed in the box, turned to text for the
            // comparison.
            if (DesignServiceCb.SelectionBoxItem.ToString().ToUpper() == "GRAPHICS REQUEST") gfx = true;

            string workingStr = string.Empty;
            // The regular layout has 14 columns and the graphics layout 13. The header and the row
            // formats below must keep the same order and count, or pasted values land under the
            // wrong headings.
            if (!gfx) workingStr = string.Format("Date\tService\tPR#\tCompany\tConsultant\tProjectName\tKCD Price\tKCD\tADA\tACAD2D\tChildCap\tFallHeight\tProposal Status\tDesignTS\n");
            else workingStr = string.Format("Date\tService\tPR#\tCompany\tConsultant\tProjectName\tKCD Price\tKCD\tFlyThru\tDigiDeck\tRev\tGFX Status\tGraphicsTS\n");

            foreach (DesignServicesData r in _DashboardLines)
            {
                // Rows whose project name contains "TEST - DO NOT PROCESS", in any case, are left
                // out of the copy.
                if (r.ProjectName.ToUpper().Contains("TEST - DO NOT PROCESS"))
                {
                    continue;
                }

                string name = string.Format("{0} {1}", r.SalesResponsibleFirstName, r.SalesResponsibleLastName);

                // Boolean flags are shown as "X" or as an empty cell, so a false value leaves a
                // blank column.
                string adaX = r.ADACompliance ? "X" : string.Empty;
                string acad2DX = r.ACAD2D ? "X" : string.Empty;
                string gfxX = r.Graphics ? "X" : string.Empty;
                string ccX = r.ChildCap ? "X" : string.Empty;
                string ftX = r.FallHeight ? "X" : string.Empty;
                string flyX = r.FlyThru ? "X" : string.Empty;
                string ddX = r.DigiDeck ? "X" : string.Empty;
                string kcdX = r.KCD ? "X" : string.Empty;
                // Rev is marked only for the exact graphics type "Graphics Revision".
                string rev = r.GraphicsType == "Graphics Revision" ? "X" : string.Empty;

                // Only the text before the first space of the stored date is kept, dropping any
                // time part it carries, and the separate time field is appended. The graphics
                // timestamp is built the same way from the poster fields.
                string daTs = string.Format("{0} {1}", r.ModifiedDate.Split(' ')[0].Trim(), r.ModifiedTime.Trim());
                string gTs = string.Format("{0} {1}", r.PosterModDate.Split(' ')[0].Trim(), r.PosterModTime.Trim());

                if (!gfx)
                {
                    workingStr += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\n",
                                                r.Date, r.DesignService, r.ProposalNum, r.CompanyAbbrev, name, r.ProjectName, r.TotalPrice, kcdX, adaX, acad2DX, ccX, ftX, r.ProposalStatus, daTs);
                }
                else
                {
                    workingStr += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\n",
                                                r.Date, r.DesignService, r.ProposalNum, r.CompanyAbbrev, name, r.ProjectName, r.TotalPrice, kcdX, flyX, ddX, rev, r.GraphicsStatus, gTs);
                }
            }
            // Replaces the clipboard contents with the block as plain text.
            Clipboard.SetData(DataFormats.Text, workingStr);

            // The spoken message is the only confirmation this handler gives that the copy
            // happened.
            Speech.Say("Results copied to clipboard", 2);
        }

        private void ProposalsLogBtn_Click(object sender, RoutedEventArgs e)
        {
            // The log is only available when the user class is exactly "Quavivan". Other users get
            // no response from the click.
            if (_MainWindow.UserInformation.UserClass == "Quavivan")
            {
                PurchaseManager.UI.Helpers.ProposalsLogViewer log = new PurchaseManager.UI.Helpers.ProposalsLogViewer(string.Empty);
                log.ShowDialog();
            }
        }

        private void ProposalsLookupBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the lookup window modally, and only for users flagged by _QuavivanUser; for
            // others the click does nothing.
            if (_QuavivanUser)
            {
                PurchaseManager.UI.Help.ProposalLookupWindow help = new PurchaseManager.UI.Help.ProposalLookupWindow(_MainWindow);
                help.ShowDialog();
            }
        }

        /// <summary>
        /// Any company change restarts the search from page 1. ClearAllCriteriaBtn_Click detaches
        /// this handler while it resets the box.
        /// </summary>
        private void CompanyNameCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _PageNumber = 1;
            RequestSearch(_PageNumber);
        }

        // Looks for the display under the given screen point, with its bounds adjusted for the current DPI.
        public DisplayHWClass GetDisplayData(Point screen_mp)
        {
            // M11 of the device transform is the horizontal scale from device-independent units to
            // pixels, for example 1.5 at 144 DPI. Every screen value below is divided by it, so a
            // screen starting at pixel 2880 gets X 1920 at that scale.
            Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            double curDPI = m.M11;

            // Find all the displays that are attached to this computer.
            Dictionary<string, DisplayHWClass> displays = new Dictionary<string, DisplayHWClass>();
            // The key is the device name without its first four characters. A later screen with
            // the same key is skipped.
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                // Adjust the screen bounds, based on the current DPI.
                DisplayHWClass dhw = new DisplayHWClass
                {
                    DeviceName = screen.DeviceName.Substring(4, screen.DeviceName.Length - 4),
                    Bounds = new DispBounds
                    {
                        X = screen.Bounds.X / curDPI,
                        Y = screen.Bounds.Y / curDPI,
                        Width = screen.Bounds.Width / curDPI,
                        Height = screen.Bounds.Height / curDPI
                    },
                    WorkArea = new DispBounds
                    {
                        X = screen.WorkingArea.X / curDPI,
                        Y = screen.WorkingArea.Y / curDPI,
                        Width = screen.WorkingArea.Width / curDPI,
                        Height = screen.WorkingArea.Height / curDPI
                    },
                    DPI = curDPI,
                    PrimaryScreen = screen.Primary
                };
                if (!displays.ContainsKey(dhw.DeviceName)) displays.Add(dhw.DeviceName, dhw);
            }

            // pick the display that contains the provided coordinates.
            DisplayHWClass display = null;
            // Only the horizontal position is tested, against each display's X and its
            // Resolution.X, and the first match is returned. Null is returned when no display
            // contains the point. The point's X is divided by the same scale before the
            // comparison.
            foreach (DisplayHWClass d in displays.Values)
            {
                var displayX = screen_mp.X / curDPI;
                if (d.Bounds.X <= displayX && (d.Bounds.X + d.Resolution.X) >= displayX)
                {
                    display = d;
                    break;
                }
            }
            return display;
        }
        /// <summary>
        /// Places the window on the display under the mouse. Its horizontal centre goes to the
        /// middle of that display's width, measured from the work area's left edge, and its top is
        /// raised 30 units above vertical centre. For a work area at X 0, Resolution.X 1920 and a
        /// window 800 wide, Left is 960 - 400 = 560.
        /// </summary>
        public void CenterWindow()
        {
            System.Windows.Point mp = GetMousePosition();
            DisplayHWClass display = GetDisplayData(mp);

            double windowWidth = this.Width;
            double windowHeight = this.Height;

            this.Left = display.WorkArea.X + (display.Resolution.X / 2) - (windowWidth / 2);
            this.Top = display.WorkArea.Y + (display.Resolution.Y / 2) - ((windowHeight / 2) + 30);
        }
        /// <summary>
        /// Shows the rounded size in WindowSizeTb and keeps the proposals scroller 245 units
        /// shorter than the window, so a 900-high window gives a 655-high scroller.
        /// </summary>
        private void WindowSizeChanged()
        {
            var width = Math.Round(this.Width, 0);
            var height = Math.Round(this.Height, 0);
            WindowSizeTb.Text = string.Format("{0} x {1}", width, height);

            ProposalsScroller.Height = height - 245;
        }
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowSizeChanged();
        }
        /// <summary>
        /// Maximizing is undone: the window goes back to Normal and is re-centred on the display
        /// under the mouse.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
                CenterWindow();
            }
        }
        /// <summary>
        /// The main window is restored to Normal only when this dashboard was not opened from
        /// design services and the user's DesignServices permission is non-zero.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (!_OpenedFromDesignServices)
                if (_MainWindow.UserPermissions.DesignServices != 0) _MainWindow.WindowState = WindowState.Normal;
        }
        /// <summary>
        /// A refresh repopulates from page 1 through PopulateRequestsScroller rather than through
        /// RequestSearch.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            _PageNumber = 1;
            PopulateRequestsScroller(_MainWindow, _PageNumber, true);
        }
        /// <summary>
        /// Unlike the other search paths here, toggling this switch keeps the current page number.
        /// </summary>
        private void ShowCompletedSW_Checked(object sender, RoutedEventArgs e)
        {
            // So this method doesn't get called while constructing the page
            if (ProposalLineItemStack != null)
            {
                PopulateRequestsScroller(_MainWindow, _PageNumber, true);
            }
        }
    }
}
