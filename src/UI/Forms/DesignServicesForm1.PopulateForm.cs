/*
 * Fills the design services request window from a DesignServicesData record, either for editing or
 * as a read-only preview. PopulateDesignServicesData clears the form and maps the record onto the
 * three tabs. It may overwrite the record's rep contact fields from a distributor contact lookup,
 * and it builds one tab per extra manual structure. When the record has design tabs, it calls
 * LoadProposalData, which brings the proposal's .kcd file into the local KCD work folder over SFTP
 * (or reads a local copy) and loads it through ReadKCDFile. StructureNumCb's SelectionChanged
 * handler is detached while tabs are built and reattached before the later exits; in preview,
 * editing controls are then locked or hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PurchaseManager.UI.Forms
{
    public partial class DesignServicesForm1 : System.Windows.Window
    {
        /// <summary>
        /// Does nothing when dsd is null. The method writes back into dsd: the rep contact fields
        /// can be replaced from a distributor contact, and AttachedFiles and KCDFiles can be filled
        /// from the database, so the caller's object changes. When preview is true, the filled form
        /// is also made read-only and its editing buttons and menus are hidden.
        /// </summary>
        public void PopulateDesignServicesData(DataStructures.DesignServicesData dsd, bool preview)
        {
            if (null != dsd)
            {
                // Runs before any field is set, so the conditional assignments below (company
                // name, rep fields) fall on the cleared form whenever the record's value is empty.
                ClearDesignServices();

                // Maps the stored service name to a combo position; "Poster Request" and "Graphics
                // Request" both select index 1.
                switch (dsd.DesignService)
                {
                    case "Proposal Request":
                        DesignServicesCb.SelectedIndex = 0;
                        break;
                    case "Poster Request":
                    case "Graphics Request":
                        DesignServicesCb.SelectedIndex = 1;
                        break;
                    case "Audit/Re-Lock":
                        DesignServicesCb.SelectedIndex = 2;
                        break;
                }
                // A service name that matched no case leaves the combo as clearing left it; if
                // that is no selection (-1), index 0 is chosen.
                if (DesignServicesCb.SelectedIndex == -1) DesignServicesCb.SelectedIndex = 0;

                _TempProposalID = dsd.ProposalNum;

                //tab one details
                ProjectNameTb.Text = dsd.ProjectName;
                ProjectNumberTb.Text = dsd.ProjectNumber;
                UZ_WidthTb.Text = dsd.UseZoneWidth;
                UZ_LengthTb.Text = dsd.UseZoneLength;
                BidSubmissionDateTb.Text = dsd.BidSubmissionDate;
                RetailBudgetTb.Text = dsd.ExpectedRetailBudget;
                // A checkbox is ticked whenever its item text differs from string.Empty, so a null
                // item string also counts as ticked.
                FreestandingChkb.IsChecked = dsd.FreestandingItems != string.Empty;
                SwingsChkb.IsChecked = dsd.SwingItems != string.Empty;
                OtherChkb.IsChecked = dsd.OtherItems != string.Empty;
                FreestandingItemsTb.Text = dsd.FreestandingItems;
                SwingItemsTb.Text = dsd.SwingItems;
                OtherItemsTb.Text = dsd.OtherItems;
                GraphicsNotesTb.Text = dsd.GraphicsNotes;
                // Options text goes first, with a blank line before the notes: ProposalOptions
                // "Option A" and GeneralNotes "Fence" give "Option A\n\nFence". With no options,
                // only the general notes are shown.
                GeneralNotesTb.Text = dsd.ProposalOptions != string.Empty ? string.Format("{0}\n\n{1}", dsd.ProposalOptions, dsd.GeneralNotes) : dsd.GeneralNotes;

                //tab two details
                if (dsd.CompanyName != string.Empty) CompanyNameTb.Text = dsd.CompanyName;

                if (dsd.UserName != string.Empty)
                {
                    // PlayDesignerUsers is re-keyed by UserName. The first user seen with a given
                    // UserName wins and later ones are skipped, so a repeated name does not make
                    // Add throw.
                    Dictionary<string, DataStructures.UserType> tempUsersByUN = new Dictionary<string, DataStructures.UserType>();
                    foreach (KeyValuePair<string, DataStructures.UserType> kvpUser in _MainWindow.PlayDesignerUsers)
                    {
                        if (!tempUsersByUN.ContainsKey(kvpUser.Value.UserName))
                        {
                            tempUsersByUN.Add(kvpUser.Value.UserName, kvpUser.Value);
                        }
                    }

                    if (tempUsersByUN.ContainsKey(dsd.UserName))
                    {
                        DataStructures.UserType user = tempUsersByUN[dsd.UserName];
                        // The contact is looked up only for a matched user with a ContactID. When
                        // it is found, its five values overwrite the rep fields on dsd, so the
                        // current contact data beats what was saved with the request.
                        if (user.ContactID != string.Empty)
                        {
                            DataStructures.DistributorContactExt dce = Utilities.GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", user.ContactID);
                            if (null != dce)
                            {
                                dsd.RepFirstName = dce.Contact_First_Name;
                                dsd.RepLastName = dce.Contact_Last_Name;
                                dsd.RepPhone = dce.Contact_Phone;
                                dsd.RepFax = dce.Contact_Fax;
                                dsd.RepEmail = dce.Contact_Email;
                            }
                        }
                    }
                }

                // An empty rep field leaves its text box as clearing left it, rather than writing
                // an empty string into it.
                if (dsd.RepFirstName != string.Empty) FirstNameTb.Text = dsd.RepFirstName;
                if (dsd.RepLastName != string.Empty) LastNameTb.Text = dsd.RepLastName;
                if (dsd.RepPhone != string.Empty) PhoneTb.Text = dsd.RepPhone;
                if (dsd.RepFax != string.Empty) FaxTb.Text = dsd.RepFax;
                if (dsd.RepEmail != string.Empty) EmailTb.Text = dsd.RepEmail;
                SalesResponsibleFirstNameTb.Text = dsd.SalesResponsibleFirstName;
                SalesResponsibleLastNameTb.Text = dsd.SalesResponsibleLastName;
                DeliveryLocationNameTb.Text = dsd.DeliveryLocationName;
                DeliveryAddressLine1Tb.Text = dsd.DeliveryStreetAddress;
                DeliveryAddressLine2Tb.Text = dsd.DeliveryStreetAddress2;
                DeliveryCityTb.Text = dsd.DeliveryCity;
                DeliveryStateTb.Text = dsd.DeliveryState;
                DeliveryZipTb.Text = dsd.DeliveryZip;
                DeliveryCountryTb.Text = dsd.DeliveryCountry;
                InstallLocationNameTb.Text = dsd.InstallLocationName;
                InstallAddressLine1Tb.Text = dsd.InstallStreetAddress;
                InstallAddressLine2Tb.Text = dsd.InstallStreetAddress2;
                InstallCityTb.Text = dsd.InstallCity;
                InstallStateTb.Text = dsd.InstallState;
                InstallZipTb.Text = dsd.InstallZip;
                InstallCountryTb.Text = dsd.InstallCountry;

                // Each combo is set by finding the stored text among its items. The RequestType
                // check further down treats an index of -1 as no match.
                PurchaseContractCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.PurchaseContract, PurchaseContractCb);
                ProjectStandardCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.ProjectStandard, ProjectStandardCb);
                // The project age range is stored as an enum-style value, so it is converted to
                // display text before it is matched against the combo items.
                string tempAgeRange = Utilities.StringUtilities.ConvertDSEnumAgeRangeToFriendly(dsd.AgeRange);
                ProjectAgeRangeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(tempAgeRange, ProjectAgeRangeCb);
                ProjectTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.ProjectType, ProjectTypeCb);
                OptionCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.Option, OptionCb);
                PhaseCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.Phase, PhaseCb);

                // Most switches mirror the record's flags. ChildCapSwitch and FallHeightSwitch are
                // switched on whatever the record holds.
                ADASwitch.IsChecked = dsd.ADACompliance ? true : false;
                ACAD2DSwitch.IsChecked = dsd.ACAD2D ? true : false;
                PosterSwitch.IsChecked = dsd.Graphics ? true : false;
                ChildCapSwitch.IsChecked = true;
                FallHeightSwitch.IsChecked = true;
                SQFTSwitch.IsChecked = dsd.SQFT ? true : false;
                PlayAdvSwitch.IsChecked = dsd.PlayAdv ? true : false;
                FlyThruSwitch.IsChecked = dsd.FlyThru ? true : false;
                DigiDeckSwitch.IsChecked = dsd.DigiDeck ? true : false;
                ValueEngSwitch.IsChecked = dsd.ValueEng ? true : false;

                GraphicsTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.GraphicsType, GraphicsTypeCb);
                PerimeterCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.PerimeterEquipment, PerimeterCb);
                GraphicsFormatCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.GraphicsFormat, GraphicsFormatCb);
                GraphicsNotesTb.Text = dsd.GraphicsNotes;

                //tab three details
                StructureNumCb.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(StructureNumCb_SelectionChanged);
                if (dsd.ManualStructuresList.Count > 0)
                {
                    // The structure count is used directly as the combo index, so three structures
                    // select index 3.
                    StructureNumCb.SelectedIndex = dsd.ManualStructuresList.Count;

                    int cnt = 1;
                    // Entries are taken in dictionary order. The first fills the S1 controls on
                    // the existing tab, and each later one gets a new tab built by
                    // CreateTabItemInTabControl with its position. For three entries, S1 is filled
                    // and tabs 2 and 3 are created.
                    foreach (KeyValuePair<string, DataStructures.DesignTabData> kvpDTD in dsd.ManualStructuresList)
                    {
                        if (cnt == 1)
                        {
                            //fill in the existing tab
                            string tempSystemType = Utilities.StringUtilities.ConvertEnumSystemTypeToFriendlyPR(kvpDTD.Value.SystemType);
                            S1SystemTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(tempSystemType, S1SystemTypeCb);

                            string tempIntallType = Utilities.StringUtilities.ConvertEnumMountingTypeToFriendlyPR(kvpDTD.Value.InstallationType);
                            S1InstallTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(tempIntallType, S1InstallTypeCb);

                            S1PostMaterialCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(kvpDTD.Value.PostMaterial, S1PostMaterialCb);
                            S1UZ_WidthTb.Text = kvpDTD.Value.UseZoneWidth;
                            S1UZ_LengthTb.Text = kvpDTD.Value.UseZoneLength;

                            string tempStructAgeRange = Utilities.StringUtilities.ConvertEnumAgeRangeToFriendly(kvpDTD.Value.AgeRange);
                            // Only the "6-23" range gets the " Months" suffix; any other, such as
                            // "2-5", becomes "2-5 Years" before matching S1AgeRangeCb.
                            string tempAgeSuffix = tempStructAgeRange != "6-23" ? " Years" : " Months";
                            S1AgeRangeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(tempStructAgeRange + tempAgeSuffix, S1AgeRangeCb);
                            S1StructureBudgetTb.Text = kvpDTD.Value.Budget;
                            S1SurfacingTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(kvpDTD.Value.SurfacingType, S1SurfacingTypeCb);

                            // The depth list depends on the surfacing type: "SurfacingDepthLF"
                            // items for Loose Fill, and "SurfacingDepth" items for any other type.
                            // Items are cleared first so the lists do not stack, and the depth is
                            // selected only after the reload because its index depends on the
                            // loaded items.
                            if (kvpDTD.Value.SurfacingType == "Loose Fill")
                            {
                                S1SurfacingDepthCb.Items.Clear();
                                GetComboBoxItemsFromDatabase("SurfacingDepthLF", S1SurfacingDepthCb);
                                S1SurfacingDepthCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(kvpDTD.Value.SurfacingDepth, S1SurfacingDepthCb);
                            }
                            else
                            {
                                S1SurfacingDepthCb.Items.Clear();
                                GetComboBoxItemsFromDatabase("SurfacingDepth", S1SurfacingDepthCb);
                                S1SurfacingDepthCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(kvpDTD.Value.SurfacingDepth, S1SurfacingDepthCb);
                            }

                            // Visibility follows the combo's actual selection rather than the
                            // record's text. A selection of "None" hides the depth label and
                            // combo, and any other selection shows them.
                            string tempSurfacingType = Utilities.Utilities.GetComboBoxCurrentSelection(S1SurfacingTypeCb);
                            if (tempSurfacingType == "None")
                            {
                                S1SurfacingDepthLbl.Visibility = System.Windows.Visibility.Hidden;
                                S1SurfacingDepthCb.Visibility = System.Windows.Visibility.Hidden;
                            }
                            else
                            {
                                S1SurfacingDepthLbl.Visibility = System.Windows.Visibility.Visible;
                                S1SurfacingDepthCb.Visibility = System.Windows.Visibility.Visible;
                            }

                            ColorSchemeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(kvpDTD.Value.ColorScheme, ColorSchemeCb);
                            NotesTb.Text = kvpDTD.Value.Notes;
                        }
                        else
                        {
                            CreateTabItemInTabControl(cnt, kvpDTD.Value);

                            if (cnt == dsd.ManualStructuresList.Count) break;
                        }
                        cnt++;
                    }

                    // The manual structure tab area is shown only when at least one manual
                    // structure exists, and the first tab is selected.
                    ManualEntryStructureTabControl.Visibility = System.Windows.Visibility.Visible;
                    MultiTabTemplate.Visibility = System.Windows.Visibility.Visible;
                    ManualEntryStructureTabControl.SelectedIndex = 0;
                }

                //load the background previously entered information in the KCD ILLUSTRATION tab
                if (dsd.DesignTabDataList.Count > 0)
                {
                    // The illustration data is loaded only when the request has design tabs. If it
                    // fails to load, the company name is reset to the signed-in user's company.
                    // Outside preview the method then returns, so attachments and file lists are
                    // skipped; a preview goes on so that it is still locked.
                    bool loaded = LoadProposalData(dsd);
                    if (loaded)
                    {
                        KCDContentControl.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        CompanyNameTb.Text = _MainWindow.UserInformation.Company_Name;
                        if (!preview)
                        {
                            // The handler is reattached before this early return so that
                            // StructureNumCb keeps responding after the form is shown.
                            StructureNumCb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(StructureNumCb_SelectionChanged);
                            return;
                        }
                    }
                }

                // Attachments are fetched from the database only when the record reports some but
                // its list is empty; a list that is already loaded is reused as is.
                if (dsd.AttachedFilesCount > 0)
                {
                    //get file attachments from the database
                    if (dsd.AttachedFiles.Count == 0)
                    {
                        dsd.AttachedFiles = Utilities.GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.AttachedFiles", dsd.ProposalNum);
                        // A null result is retried once after a delay; if it is still null no
                        // attachment lines are created.
                        if (dsd.AttachedFiles == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            dsd.AttachedFiles = Utilities.GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.AttachedFiles", dsd.ProposalNum);
                        }
                    }

                    // The null-conditional check covers a fetch that was still null after the
                    // retry, and also an empty result.
                    if (dsd.AttachedFiles?.Count > 0)
                    {
                        // One attachment line item is created per file, in dictionary order.
                        foreach (KeyValuePair<string, DataStructures.FileAttachmentInfoExt> file in dsd.AttachedFiles) CreateAttachmentLineItem(file.Value);
                    }
                }

                // KCD files follow the same fetch-and-retry-once rule as attachments. They are
                // stored on dsd only; no line items are created for them here.
                if (dsd.KCDFilesCount > 0)
                {
                    if (dsd.KCDFiles.Count == 0)
                    {
                        dsd.KCDFiles = Utilities.GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.KCDFiles", dsd.ProposalNum);
                        if (dsd.KCDFiles == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            dsd.KCDFiles = Utilities.GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.KCDFiles", dsd.ProposalNum);
                        }
                    }
                }
                // The handler is reattached once all structure selection and tab building is done,
                // on the path that does not return early.
                StructureNumCb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(StructureNumCb_SelectionChanged);

                // Preview mode: the form is filled as above, then locked so the request can be
                // viewed but not edited or submitted.
                if (preview)
                {
                    ProposalNumberTb.Text = dsd.ProposalNum;
                    // The preview window is kept above other windows.
                    Topmost = true;
                    // The title is the upper-cased service name: "Proposal Request" gives
                    // "PROPOSAL REQUEST PREVIEW".
                    PreviewTitleTb.Text = string.Format("{0} PREVIEW", dsd.DesignService.ToUpper());
                    PreviewTitleTb.Visibility = System.Windows.Visibility.Visible;
                    NewBtn.Visibility = System.Windows.Visibility.Collapsed;
                    OpenSavedBtn.Visibility = System.Windows.Visibility.Collapsed;
                    SaveBtn.Visibility = System.Windows.Visibility.Collapsed;
                    AddDesignTabBtn.Visibility = System.Windows.Visibility.Collapsed;
                    LoadProposalBtn.Visibility = System.Windows.Visibility.Collapsed;
                    PartsRequestBtn.Visibility = System.Windows.Visibility.Collapsed;
                    FreightRequestDashboardBtn.Visibility = System.Windows.Visibility.Collapsed;
                    DistributorDropdownBtn.Visibility = System.Windows.Visibility.Hidden;
                    DistributorSelectionStack.Visibility = System.Windows.Visibility.Collapsed;
                    DesignServicesCb.IsEnabled = false;

                    Warning1Tb.Visibility = System.Windows.Visibility.Hidden;
                    Warning2Tb.Visibility = System.Windows.Visibility.Hidden;
                    RecommendedStack.Visibility = System.Windows.Visibility.Hidden;
                    FilesizeStack1.Visibility = System.Windows.Visibility.Hidden;
                    FilesizeStack2.Visibility = System.Windows.Visibility.Hidden;
                    FirstLineNoteTb.Visibility = System.Windows.Visibility.Hidden;
                    SecondLineNoteTb.Visibility = System.Windows.Visibility.Hidden;

                    List<System.Windows.Controls.TextBox> textBoxes = new List<System.Windows.Controls.TextBox>() { ProjectNameTb, ProjectNumberTb, BidSubmissionDateTb, UZ_WidthTb, UZ_LengthTb, BidSubmissionDateTb, RetailBudgetTb, GraphicsNotesTb, GeneralNotesTb };
                    List<System.Windows.Controls.TextBox> textBoxes2 = new List<System.Windows.Controls.TextBox>() { NotesTb, S1StructureBudgetTb, S1UZ_WidthTb, S1UZ_LengthTb, NotesTb, FreestandingItemsTb, SwingItemsTb, OtherItemsTb };
                    List<System.Windows.Controls.TextBox> textBoxes3 = new List<System.Windows.Controls.TextBox>() { CompanyNameTb, FirstNameTb, LastNameTb, PhoneTb, FaxTb, CellTb, EmailTb, SalesResponsibleFirstNameTb, SalesResponsibleLastNameTb };
                    List<System.Windows.Controls.TextBox> textBoxes4 = new List<System.Windows.Controls.TextBox>() { DeliveryLocationNameTb, DeliveryAddressLine1Tb, DeliveryAddressLine2Tb, DeliveryCityTb, DeliveryStateTb, DeliveryZipTb, DeliveryCountryTb };
                    List<System.Windows.Controls.TextBox> textBoxes5 = new List<System.Windows.Controls.TextBox>() { InstallLocationNameTb, InstallAddressLine1Tb, InstallAddressLine2Tb, InstallCityTb, InstallStateTb, InstallZipTb, InstallCountryTb };
                    // Union joins the five lists and drops any control that appears more than
                    // once, so each text box is made read-only a single time.
                    IEnumerable<System.Windows.Controls.TextBox> tbs = textBoxes.Union(textBoxes2).Union(textBoxes3).Union(textBoxes4).Union(textBoxes5);
                    foreach (System.Windows.Controls.TextBox tb in tbs)
                    {
                        tb.IsReadOnly = true;
                    }

                    List<System.Windows.Controls.ComboBox> comboBoxes = new List<System.Windows.Controls.ComboBox>() { ProjectStandardCb, ProjectAgeRangeCb, ProjectTypeCb, OptionCb, PhaseCb, RequestTypeCb, PurchaseContractCb, GraphicsTypeCb, PerimeterCb, GraphicsFormatCb };
                    List<System.Windows.Controls.ComboBox> comboBoxes2 = new List<System.Windows.Controls.ComboBox>() { S1SystemTypeCb, S1InstallTypeCb, S1PostMaterialCb, S1AgeRangeCb, S1SurfacingTypeCb, S1SurfacingDepthCb, ColorSchemeCb, StructureNumCb };
                    IEnumerable<System.Windows.Controls.ComboBox> cbs = comboBoxes.Union(comboBoxes2);
                    // Combos are made both non-hit-testable and disabled, so they can be neither
                    // clicked nor changed by keyboard.
                    foreach (System.Windows.Controls.ComboBox cb in cbs)
                    {
                        cb.IsHitTestVisible = false;
                        cb.IsEnabled = false;
                    }

                    List<System.Windows.Controls.CheckBox> checkBoxes = new List<System.Windows.Controls.CheckBox>() { FreestandingChkb, SwingsChkb, OtherChkb, SameAsDeliveryAddressCb };
                    foreach (System.Windows.Controls.CheckBox chk in checkBoxes)
                    {
                        chk.IsHitTestVisible = false;
                        chk.IsEnabled = false;
                    }

                    List<System.Windows.Controls.Button> buttons = new List<System.Windows.Controls.Button> { BidSubmissionCalendarBtn, AddAttachmentBtn, ClearAllAttachmentsBtn, CheckAttachmentsBtn };
                    // Buttons are disabled and set to 0.03 opacity, which leaves them nearly
                    // invisible but still taking up layout space.
                    foreach (System.Windows.Controls.Button btn in buttons)
                    {
                        btn.IsEnabled = false;
                        btn.Opacity = 0.03d;
                    }

                    // These switches are disabled so their on or off state stays as loaded from
                    // the record.
                    List<DataStructures.SliderSwitch> switches = new List<DataStructures.SliderSwitch> { ADASwitch, ACAD2DSwitch, ValueEngSwitch, FlyThruSwitch, DigiDeckSwitch };
                    foreach (DataStructures.SliderSwitch ss in switches)
                    {
                        ss.IsEnabled = false;
                    }

                    // The File, Import and Help menus are hidden, not collapsed, so the menu bar
                    // keeps its layout.
                    List<System.Windows.Controls.MenuItem> menuItems = new List<System.Windows.Controls.MenuItem> { FileMenu, ImportMenu, HelpMenu };
                    foreach (System.Windows.Controls.MenuItem mi in menuItems)
                    {
                        mi.Visibility = System.Windows.Visibility.Hidden;
                    }

                    TestModeStack.Visibility = System.Windows.Visibility.Hidden;
                    ValidateBtn.Visibility = System.Windows.Visibility.Hidden;
                    SubmitBtn.Visibility = System.Windows.Visibility.Hidden;

                    ProposalNumberTb.Text = dsd.ProposalNum;
                    // If the request type matches no combo item, the method returns here. The
                    // Option and Phase stacks are then left as they were.
                    RequestTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.RequestType, RequestTypeCb);
                    if (RequestTypeCb.SelectedIndex == -1) return;

                    // Both stacks are collapsed, and then only the one named by the request type
                    // is shown, compared case-insensitively through ToUpper. "Phase" shows
                    // PhaseCbStack, and any other type shows neither.
                    OptionCbStack.Visibility = System.Windows.Visibility.Collapsed;
                    PhaseCbStack.Visibility = System.Windows.Visibility.Collapsed;
                    if (dsd.RequestType.ToUpper() == "OPTION") OptionCbStack.Visibility = System.Windows.Visibility.Visible;
                    if (dsd.RequestType.ToUpper() == "PHASE") PhaseCbStack.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Returns true only when a non-empty .kcd file was found and ReadKCDFile succeeded. A
        /// missing or empty file returns false silently, while a failed read clears the form, shows
        /// a message and returns false. With local true, an existing file in the work folder is
        /// read without SFTP. The default path first downloads the file into that folder.
        /// PopulateDesignServicesData uses the default.
        /// </summary>
        private bool LoadProposalData(DataStructures.DesignServicesData proposal, bool local = false)
        {
            // The folder is built by plain concatenation, so KCD_WORK_Path must end with a
            // separator. A trimmed proposal number "123" later gives "...PROPOSALS\\P123.kcd".
            string tempProposalsFolder = DataStructures.PDU.Instance.KCD_WORK_Path + "PROPOSALS\\";

            DateTime serverTime = Utilities.GALMELIN_Operations.GetSQLServerTime();
            string timestamp = serverTime.ToString();

            if (local)
            {
                string localFilename = string.Format("{0}\\P{1}.kcd", tempProposalsFolder, proposal.ProposalNum.Trim());
                // The file must exist and be non-empty. Otherwise this branch is skipped and the
                // method ends with false.
                if (System.IO.File.Exists(localFilename) && (new System.IO.FileInfo(localFilename)).Length > 0)
                {
                    bool readLocal = ReadKCDFile(localFilename, false);
                    if (readLocal)
                    {
                        AdjustMinHeightForKCD();
                        ToggleSaveDesignTabsBtn(true);
                        // After a good read, pending deletions are attempted. A listed path that
                        // exists is dropped from _FilesToDelete even if Delete threw, because the
                        // exception is swallowed. A path that does not exist stays listed. Removal
                        // runs in a second loop because a List cannot be changed while it is being
                        // enumerated.
                        List<string> _FilesToDeleteCleanUp = new List<string>();
                        if (_FilesToDelete.Count > 0)
                        {
                            foreach (string file in _FilesToDelete)
                            {
                                if (System.IO.File.Exists(file))
                                {
                                    try { System.IO.File.Delete(file); }
                                    catch { }
                                    _FilesToDeleteCleanUp.Add(file);
                                }
                            }
                            foreach (string file in _FilesToDeleteCleanUp)
                            {
                                _FilesToDelete.Remove(file);
                            }
                        }
                    }
                    else
                    {
                        ClearDesignServices();
                        System.Windows.MessageBox.Show("Unable to read the KCD file, open cancelled.", "KCD File Read Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        return false;
                    }
                    return true;
                }
            }
            else
            {
                string filename = string.Format("{0}P{1}.kcd", tempProposalsFolder, proposal.ProposalNum.Trim());
                // Both the work folder and its PROPOSALS subfolder are created if missing, so the
                // download has a destination.
                if (!System.IO.Directory.Exists(DataStructures.PDU.Instance.KCD_WORK_Path)) System.IO.Directory.CreateDirectory(DataStructures.PDU.Instance.KCD_WORK_Path);
                if (!System.IO.Directory.Exists(tempProposalsFolder)) System.IO.Directory.CreateDirectory(tempProposalsFolder);

                PlayDesignerData.PlayDesignerConfig pdc = new PlayDesignerData.PlayDesignerConfig();
                // Host, user name and password are decrypted from configuration with the config
                // salt; the port is fixed at 22.
                DataStructures.SFTPCredentials proposalSFTPCreds = new DataStructures.SFTPCredentials
                {
                    Host = PlayDesignerData.UTILITIES.Security.Decrypt(pdc.SFTP_Host, pdc.Salt),
                    Port = 22,
                    UserName = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_USERNAME>", pdc.Salt),
                    Password = PlayDesignerData.UTILITIES.Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", pdc.Salt)
                };
                string SFTP_Fname = string.Format("P{0}.kcd", proposal.ProposalNum.Trim());
                // Proposal "123" gives the remote file "/PROPOSALS/KCD/123/ORIGINAL/P123.kcd".
                string SFTP_Folder = string.Format("/PROPOSALS/KCD/{0}/", proposal.ProposalNum);
                string SFTP_Folder_Orig = string.Format("{0}ORIGINAL/", SFTP_Folder);

                // The download runs only if the remote file exists. If it does not, a file already
                // in the local proposals folder is still read below.
                bool copiedFileToMachine = Utilities.GTPWEBSRV1.ExistsSFTPFile(proposalSFTPCreds, SFTP_Fname, SFTP_Folder_Orig);
                if (copiedFileToMachine)
                {
                    Utilities.GTPWEBSRV1.SFTPDownloadFile(proposalSFTPCreds, SFTP_Fname, SFTP_Folder_Orig, tempProposalsFolder);
                }

                bool localFileExists = System.IO.File.Exists(filename);
                if (localFileExists && (new System.IO.FileInfo(filename)).Length > 0)
                {
                    // ReadKCDFile gets true here and false in the local branch. The rest mirrors
                    // the local branch: pending deletions are attempted after success, and failure
                    // clears the form and shows a message.
                    bool readLocal = ReadKCDFile(filename, true);
                    if (readLocal)
                    {
                        AdjustMinHeightForKCD();
                        ToggleSaveDesignTabsBtn(true);
                        List<string> _FilesToDeleteCleanUp = new List<string>();
                        if (_FilesToDelete.Count > 0)
                        {
                            foreach (string file in _FilesToDelete)
                            {
                                if (System.IO.File.Exists(file))
                                {
                                    try { System.IO.File.Delete(file); }
                                    catch { }
                                    _FilesToDeleteCleanUp.Add(file);
                                }
                            }
                            foreach (string file in _FilesToDeleteCleanUp)
                            {
                                _FilesToDelete.Remove(file);
                            }
                        }
                    }
                    else
                    {
                        ClearDesignServices();
                        System.Windows.MessageBox.Show("Unable to read the KCD file, open cancelled.", "KCD File Read Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a whole number between minimum and maximum. NextDouble is in [0, 1), so the raw
        /// value stays below maximum, but rounding can reach it: with 1 and 10, 0.95 gives 9.55,
        /// which rounds to 10. Math.Round rounds halves to even, so 8.5 gives 8 and 9.5 gives 10. A
        /// new Random is created on every call.
        /// </summary>
        public static double GetRandomNumber(double minimum, double maximum)
        {
            Random random = new Random();
            return Math.Round(random.NextDouble() * (maximum - minimum) + minimum, 0);
        }
    }
}
