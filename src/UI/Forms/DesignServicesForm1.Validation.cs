/*
 * Checks the design services proposal form and, when every check passes, copies its controls into
 * a DesignServicesData record. ValidateForm goes through the project, graphics, distributor,
 * delivery, installation and structure fields and collects every blank text box and unselected
 * combo box. If nothing is collected it returns true; otherwise it paints the failing borders red,
 * switches to a failing tab and shows a summary dialog. GetDesignServicesDataFromForm calls
 * ValidateForm with speech off and returns null when it fails, so callers must check for null. On
 * success it stamps the time and copies the general fields, then builds per-structure entries from
 * the image panel and from the manual entry tabs.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm1.xaml
    /// </summary>
    public partial class DesignServicesForm1 : Window
    {
        #region Methods

        /// <summary>
        /// Returns true only when both problem lists are empty, CheckAttachments passed, the KCD
        /// check held and audit data is present. Any other outcome highlights fields, selects a
        /// tab, shows a modal dialog and returns false. SpeechEnabled only controls the spoken
        /// announcement of the result.
        /// </summary>
        private bool ValidateForm(bool SpeechEnabled)
        {
            // The per-section flags decide which tab is selected and which status lines the dialog
            // shows. The pass or fail decision rests on the problem lists and the attachment, KCD
            // and audit checks further down.
            bool validationfail = false;
            bool distributorValidationFail = false;
            bool deliveryValidationFail = false;
            bool installValidationFail = false;
            bool graphicsValidationFail = false;
            bool graphicsImageFileFail = false;
            bool auditDataMissing = false;

            // The attachment check runs before any field is inspected. Its result is used both in
            // the final success test and to select the attachments tab at index 4.
            bool attachmentsValid = CheckAttachments(true);

            ClearValidation();

            // Every failing control goes into one of these two lists. Their counts decide success,
            // and their contents drive the red borders and the list of control names in the
            // dialog.
            List<TextBox> problemTextBoxList = new List<TextBox>();
            List<ComboBox> problemComboBoxList = new List<ComboBox>();

            // Project tab validations.
            _ReqProjectTextBoxes = new List<TextBox>
            {
                ProjectNameTb,
                RetailBudgetTb
            };

            // Only a completely empty Text counts as missing, so a box holding only spaces passes.
            foreach (TextBox tb in _ReqProjectTextBoxes)
            {
                if (tb.Text == string.Empty)
                {
                    problemTextBoxList.Add(tb);
                    validationfail = true;
                }
            }

            _ReqProjectComboBoxes = new List<ComboBox>
            {
                ProjectTypeCb,
                RequestTypeCb
            };

            // With the poster switch on, a request type is no longer required. That is why
            // GetDesignServicesDataFromForm writes an empty RequestType when none is selected.
            if (PosterSwitch.IsChecked == true) _ReqProjectComboBoxes.Remove(RequestTypeCb);

            foreach (ComboBox cb in _ReqProjectComboBoxes)
            {
                if (cb.SelectedIndex == -1)
                {
                    problemComboBoxList.Add(cb);
                    validationfail = true;
                }
            }

            // Graphics request fields are only required when the poster switch is on.
            _ReqGraphicsComboBoxes = new List<ComboBox>
            {
                GraphicsTypeCb,
                GraphicsFormatCb,
                PerimeterCb
            };

            // Graphics combo boxes are only required in poster mode. An empty image panel here
            // sets graphicsImageFileFail, which feeds the KCD check further down instead of
            // failing on its own.
            if (PosterSwitch.IsChecked == true)
            {
                foreach (ComboBox cb in _ReqGraphicsComboBoxes)
                {
                    if (cb.SelectedIndex == -1)
                    {
                        problemComboBoxList.Add(cb);
                        graphicsValidationFail = true;
                    }
                }

                if (DesignTabImagesWp.Children.Count == 0) graphicsImageFileFail = true;
            }

            // Distributor tab validations.
            _ReqDistributorTextBoxes = new List<TextBox>
            {
                SalesResponsibleFirstNameTb,
                SalesResponsibleLastNameTb,
                EmailTb
            };

            // Failures here set distributorValidationFail, which later makes the dialog report
            // distributor information as missing and selects tab 1.
            foreach (TextBox tb in _ReqDistributorTextBoxes)
            {
                if (tb.Text == string.Empty)
                {
                    problemTextBoxList.Add(tb);
                    distributorValidationFail = true;
                }
            }

            // Delivery tab validations AND Installation tab validations IF this is NOT a comparison request.
            if (DesignServicesCb.SelectedIndex != 2)
            {
                // Delivery and installation city and zip are checked only outside the comparison
                // request. Each section has its own flag so the dialog and the tab selection can
                // treat them separately.
                _ReqDeliveryTextBoxes = new List<TextBox>
                {
                    DeliveryCityTb,
                    DeliveryZipTb
                };

                foreach (TextBox tb in _ReqDeliveryTextBoxes)
                {
                    if (tb.Text == string.Empty)
                    {
                        problemTextBoxList.Add(tb);
                        deliveryValidationFail = true;
                    }
                }

                _ReqInstallTextBoxes = new List<TextBox>
                {
                    InstallCityTb,
                    InstallZipTb
                };

                foreach (TextBox tb in _ReqInstallTextBoxes)
                {
                    if (tb.Text == string.Empty)
                    {
                        problemTextBoxList.Add(tb);
                        installValidationFail = true;
                    }
                }
            }

            // Only the StructureStackData branch below sets this flag. Untagged-tab problems still
            // fail validation through the problem lists, but they do not trigger the scroll to the
            // details section.
            bool detailsSectionValidationFail = false;
            // A structure count displayed as "0" skips every structure check.
            if (StructureNumCb.SelectionBoxItem.ToString() != "0")
            {
                // Untagged tabs are checked against the fixed S1 controls, and tabs tagged with
                // StructureStackData against that tab's own controls. Tabs with any other tag are
                // not checked.
                foreach (TabItem ti in ManualEntryStructureTabControl.Items)
                {
                    if (ti.Tag == null)
                    {
                        if (S1SystemTypeCb.SelectedIndex == -1) { problemComboBoxList.Add(S1SystemTypeCb); }

                        string sType = Utilities.Utilities.GetComboBoxCurrentSelection(S1SystemTypeCb);
                        // Post material is not required when the selected system type reads
                        // "Revolution".
                        if (sType != "Revolution" && S1PostMaterialCb.SelectedIndex == -1) { problemComboBoxList.Add(S1PostMaterialCb); }
                        if (S1AgeRangeCb.SelectedIndex == -1) { problemComboBoxList.Add(S1AgeRangeCb); }
                        if (ColorSchemeCb.SelectedIndex == -1) { problemComboBoxList.Add(ColorSchemeCb); }
                        if (S1InstallTypeCb.SelectedIndex == -1) { problemComboBoxList.Add(S1InstallTypeCb); }

                        if (S1UZ_WidthTb.Text == string.Empty)
                        {
                            // Storing the use-zone border in the text box's Tag lets the highlight
                            // loop paint that shared border red as well as the box's own parent.
                            S1UZ_WidthTb.Tag = S1UZBorder;
                            problemTextBoxList.Add(S1UZ_WidthTb);
                        }

                        if (S1UZ_LengthTb.Text == string.Empty)
                        {
                            S1UZ_LengthTb.Tag = S1UZBorder;
                            problemTextBoxList.Add(S1UZ_LengthTb);
                        }

                        if (S1SurfacingTypeCb.SelectedIndex == -1) { problemComboBoxList.Add(S1SurfacingTypeCb); }
                        // Surfacing depth is required for the S1 controls only while its combo box
                        // is visible.
                        if ((S1SurfacingDepthCb.Visibility == Visibility.Visible) && S1SurfacingDepthCb.SelectedIndex == -1) { problemComboBoxList.Add(S1SurfacingDepthCb); }
                        if (S1StructureBudgetTb.Text == string.Empty) { problemTextBoxList.Add(S1StructureBudgetTb); }
                    }
                    else if (ti.Tag != null && ti.Tag is StructureStackData)
                    {
                        // Every check in this branch both lists the control and sets
                        // detailsSectionValidationFail, so a stacked structure problem scrolls the
                        // project tab to its middle.
                        StructureStackData data = ti.Tag as StructureStackData;

                        if (data.SystemTypeCb.SelectedIndex == -1)
                        {
                            problemComboBoxList.Add(data.SystemTypeCb);
                            detailsSectionValidationFail = true;
                        }

                        string sType = Utilities.Utilities.GetComboBoxCurrentSelection(data.SystemTypeCb);
                        if (sType != "Revolution" && data.PostMaterialCb.SelectedIndex == -1)
                        {
                            problemComboBoxList.Add(data.PostMaterialCb);
                            detailsSectionValidationFail = true;
                        }

                        if (data.AgeRangeCb.SelectedIndex == -1)
                        {
                            problemComboBoxList.Add(data.AgeRangeCb);
                            detailsSectionValidationFail = true;
                        }

                        if (data.ColorSchemeCb.SelectedIndex == -1)
                        {
                            problemComboBoxList.Add(data.ColorSchemeCb);
                            detailsSectionValidationFail = true;
                        }

                        if (data.InstallTypeCb.SelectedIndex == -1)
                        {
                            problemComboBoxList.Add(data.InstallTypeCb);
                            detailsSectionValidationFail = true;
                        }

                        if (data.UZWidthTb.Text == string.Empty)
                        {
                            // Width and length share one use-zone border, which is stored in the
                            // Tag so both boxes can turn it red.
                            data.UZWidthTb.Tag = data.UseZoneBorder;
                            problemTextBoxList.Add(data.UZWidthTb);
                            detailsSectionValidationFail = true;
                        }

                        if (data.UZLengthTb.Text == string.Empty)
                        {
                            data.UZLengthTb.Tag = data.UseZoneBorder;
                            problemTextBoxList.Add(data.UZLengthTb);
                            detailsSectionValidationFail = true;
                        }

                        if (data.SurfacingTypeCb.SelectedIndex == -1)
                        {
                            problemComboBoxList.Add(data.SurfacingTypeCb);
                            detailsSectionValidationFail = true;
                        }

                        // Depth is required only after a surfacing type is chosen and that type is
                        // not "None". An unselected type is already reported above, so depth is
                        // not listed a second time.
                        if ((data.SurfacingTypeCb.SelectedIndex != -1) && (Utilities.Utilities.GetComboBoxCurrentSelection(data.SurfacingTypeCb) != "None") && data.SurfacingDepthCb.SelectedIndex == -1)
                        {
                            problemComboBoxList.Add(data.SurfacingDepthCb);
                            detailsSectionValidationFail = true;
                        }

                        if (data.BudgetTb.Text == string.Empty)
                        {
                            problemTextBoxList.Add(data.BudgetTb);
                            detailsSectionValidationFail = true;
                        }
                    }
                }
            }

            // Despite its name, true means the KCD check passed. It starts true and is cleared
            // only in poster mode when the image panel is empty, the service index is 1 and the
            // graphics type is not "Graphics Revision". Example: poster on, index 1, no images and
            // any other graphics type give false, which blocks success and adds the KCD line to
            // the dialog.
            bool kcdValidationFail = true;
            if (PosterSwitch.IsChecked == true)
            {
                if (graphicsImageFileFail && (DesignServicesCb.SelectedIndex == 1) && (GraphicsTypeCb.SelectionBoxItem.ToString() != "Graphics Revision"))
                {
                    kcdValidationFail = false;
                }
            }

            // For the comparison request (index 2), an empty image panel marks audit data as
            // missing, and that alone fails validation.
            if ((DesignServicesCb.SelectedIndex == 2) && (DesignTabImagesWp.Children.Count == 0))
            {
                graphicsImageFileFail = true;
                auditDataMissing = true;
            }

            // Validation success checklist: no missing or red fields, there are no attachment problems, and the KCD attachment check (only necessary if the graphics request switch is toggled) has passed.
            if (problemTextBoxList.Count == 0 && problemComboBoxList.Count == 0 && attachmentsValid && kcdValidationFail && auditDataMissing == false)
            {
                if (SpeechEnabled) Speech.Say("Validation Successful", 2);
                return true;
            }
            else
            {
                if (SpeechEnabled) Speech.Say("Validation Failed", 2);
                // Each problem text box gets its parent Border painted red. Use-zone boxes also
                // get the Border stored in their Tag painted red.
                foreach (TextBox tb in problemTextBoxList)
                {
                    if (tb.Parent is Border) (tb.Parent as Border).BorderBrush = Brushes.Red;
                    if (tb.Tag != null) if (tb.Tag is Border) (tb.Tag as Border).BorderBrush = Brushes.Red;
                }

                foreach (ComboBox cb in problemComboBoxList)
                {
                    if (cb.Parent is Border) (cb.Parent as Border).BorderBrush = Brushes.Red;
                }

                // Tabs are assigned from the highest index to the lowest, so when several sections
                // fail the last assignment wins and the user lands on the earliest failing tab.
                // The order is project 0, distributor 1, delivery 2, installation 3, attachments
                // 4. Example: a distributor failure together with an attachment failure ends on
                // tab 1.
                if (!attachmentsValid)
                {
                    ProposalTabControl.SelectedIndex = 4;
                }

                // Delivery and installation only take over the selected tab while their tab is
                // visible.
                if (installValidationFail && InstallationTab.Visibility == Visibility.Visible)
                {
                    ProposalTabControl.SelectedIndex = 3;
                }

                if (deliveryValidationFail && DeliveryTab.Visibility == Visibility.Visible)
                {
                    ProposalTabControl.SelectedIndex = 2;
                }

                if (distributorValidationFail)
                {
                    ProposalTabControl.SelectedIndex = 1;
                }

                // The scroll calls also override one another: graphics scrolls to the bottom,
                // details to half the scroller's Height, and missing project fields to the top.
                // Example: with a Height of 600 the details offset is 300, but a project failure
                // still ends at the top.
                if (validationfail | graphicsValidationFail | detailsSectionValidationFail)
                {
                    ProposalTabControl.SelectedIndex = 0;
                    if (graphicsValidationFail) ProjectInfoScroller.ScrollToBottom();
                    if (detailsSectionValidationFail)
                    {
                        ProjectInfoScroller.ScrollToVerticalOffset((ProjectInfoScroller.Height / 2));
                    }
                    if (validationfail) ProjectInfoScroller.ScrollToTop();
                }

                // The message gets one status line per section, limited to the sections relevant
                // to the chosen index. Structures are reported for 0, graphics for 1, and
                // distributor, delivery and installation for every index except 2.
                string message = string.Empty;
                if (kcdValidationFail == false && DesignServicesCb.SelectedIndex == 1)
                {
                    // The KCD line goes first because it is the only failure that no field
                    // highlight shows.
                    message += string.Format("You cannot submit a poster request without a KCD.\nPlease click on the [Add KCD] button to add a KCD file.\n\n");
                }

                if (validationfail)
                    message += string.Format("Project Information Missing\n");
                else
                    message += string.Format("Project Information Ok\n");

                if (detailsSectionValidationFail && DesignServicesCb.SelectedIndex == 0)
                    message += string.Format("Manual Entry Structures Information Missing\n");
                else if (DesignServicesCb.SelectedIndex == 0)
                    message += string.Format("Manual Entry Structures Information Ok\n");

                if (distributorValidationFail && DesignServicesCb.SelectedIndex != 2)
                    message += string.Format("Distributor Information Missing\n");
                else if (DesignServicesCb.SelectedIndex != 2)
                    message += string.Format("Distributor Information Ok\n");

                if (deliveryValidationFail && DesignServicesCb.SelectedIndex != 2)
                    message += string.Format("Delivery Information Missing\n");
                else if (DesignServicesCb.SelectedIndex != 2)
                    message += string.Format("Delivery Information Ok\n");

                if (installValidationFail && DesignServicesCb.SelectedIndex != 2)
                    message += string.Format("Installation Information Missing\n");
                else if (DesignServicesCb.SelectedIndex != 2)
                    message += string.Format("Installation Information Ok\n");

                if (graphicsValidationFail && DesignServicesCb.SelectedIndex == 1)
                    message += string.Format("Graphics Request Information Missing\n");
                else if (DesignServicesCb.SelectedIndex == 1)
                    message += string.Format("Graphics Request Information Ok\n");

                if (!attachmentsValid)
                    message += string.Format("File Attachment or KCD Error\n");
                else
                    message += string.Format("File Attachments Ok\n");

                // Failing controls are listed by their Name, one per line, after the count in
                // brackets. Example: two blank boxes produce "[2]" followed by two names.
                if ((problemTextBoxList.Count) > 0)
                {
                    message += string.Format("\nTextBoxesThatFailedValidation [{0}]:\n", problemTextBoxList.Count);
                    string tbList = string.Empty;
                    foreach (TextBox tb in problemTextBoxList)
                    {
                        tbList += string.Format("{0}\n", tb.Name);
                    }
                    message += string.Format("{0}", tbList);
                }

                if ((problemComboBoxList.Count) > 0)
                {
                    message += string.Format("\nComboBoxesThatFailedValidation [{0}]:\n", problemComboBoxList.Count);
                    string cbList = string.Empty;
                    foreach (ComboBox cb in problemComboBoxList)
                    {
                        cbList += string.Format("{0}\n", cb.Name);
                    }
                    message += string.Format("{0}", cbList);
                }

                // The audit line is added after the control lists because that failure has no
                // control to highlight.
                if (auditDataMissing) message += string.Format("Audit Data Missing\n");

                // ShowDialog is modal, so ValidateForm returns false only after the user closes
                // the dialog.
                ScrollerMsgBox m = new ScrollerMsgBox("Error Details", message, "Arial", Brushes.WhiteSmoke, 300, 200);
                m.ShowDialog();

                return false;
            }
        }

        /// <summary>
        /// Returns null when validation fails; ValidateForm(false) still shows its error dialog but
        /// stays silent. On success it returns a fully populated DesignServicesData.
        /// </summary>
        private PurchaseManager.DataStructures.DesignServicesData GetDesignServicesDataFromForm()
        {
            PurchaseManager.DataStructures.DesignServicesData wd = null;

            if (ValidateForm(false))
            {
                // The timestamp comes from GALMELIN_Operations.GetSQLServerTime. Date and Time are
                // built from unpadded components, so single digits stay single, and Time appends
                // the full TimeOfDay in parentheses.
                DateTime dt = Utilities.GALMELIN_Operations.GetSQLServerTime();
                PurchaseManager.DataStructures.DesignServicesData d = new PurchaseManager.DataStructures.DesignServicesData();

                d.Date = string.Format("{0}/{1}/{2}", dt.Month, dt.Day, dt.Year);
                d.Time = string.Format("{0}:{1}:{2} ({3})", dt.Hour, dt.Minute, dt.Second, dt.TimeOfDay);

                // A proposal number typed by the user is kept after trimming. A blank box gets a
                // number from GenerateProposalNumber called with the bounds 1e7 and 9.9999999e7.
                d.ProposalNum = ProposalNumberTb.Text.Trim() != string.Empty ? ProposalNumberTb.Text.Trim() : $"{Utilities.Utilities.GenerateProposalNumber(1e7, 9.9999999e7)}";
                d.DesignService = DesignServicesCb.SelectionBoxItem.ToString();
                d.UserName = _MainWindow.UserInformation.User_Name;

                d.ProjectName = ProjectNameTb.Text;
                d.ProjectNumber = ProjectNumberTb.Text;
                d.ProjectStandard = ProjectStandardCb.SelectionBoxItem.ToString();
                d.AgeRange = StringUtilities.ConvertFriendlyAgeRangeToText(ProjectAgeRangeCb.SelectionBoxItem.ToString());
                d.UseZoneWidth = UZ_WidthTb.Text;
                d.UseZoneLength = UZ_LengthTb.Text;
                d.ProjectType = ProjectTypeCb.SelectionBoxItem.ToString();
                d.Option = OptionCb.SelectionBoxItem.ToString();
                d.Phase = PhaseCb.SelectionBoxItem.ToString();
                d.BidSubmissionDate = BidSubmissionDateTb.Text;
                // Request type can be left unselected in poster mode, so it is guarded and falls
                // back to an empty string.
                d.RequestType = RequestTypeCb.SelectedIndex != -1 ? RequestTypeCb.SelectionBoxItem.ToString() : string.Empty;
                d.PurchaseContract = PurchaseContractCb.SelectionBoxItem.ToString();
                d.ExpectedRetailBudget = RetailBudgetTb.Text;
                d.ADACompliance = ADASwitch.IsChecked == true;
                d.ACAD2D = ACAD2DSwitch.IsChecked == true;
                d.Graphics = PosterSwitch.IsChecked == true;
                // ChildCap and FallHeight are set to true whatever the form shows.
                d.ChildCap = true;
                d.FallHeight = true;
                d.SQFT = SQFTSwitch.IsChecked == true;
                d.PlayAdv = PlayAdvSwitch.IsChecked == true;
                d.ValueEng = ValueEngSwitch.IsChecked == true;

                d.ProposalOptions = string.Empty;
                d.FreestandingItems = FreestandingItemsTb.Text.Trim();
                d.SwingItems = SwingItemsTb.Text.Trim();
                d.OtherItems = OtherItemsTb.Text.Trim();

                d.GraphicsType = GraphicsTypeCb.SelectionBoxItem.ToString();
                d.PerimeterEquipment = PerimeterCb.SelectionBoxItem.ToString();
                d.GraphicsFormat = GraphicsFormatCb.SelectionBoxItem.ToString();
                d.FlyThru = FlyThruSwitch.IsChecked == true;
                d.DigiDeck = DigiDeckSwitch.IsChecked == true;
                d.GraphicsNotes = GraphicsNotesTb.Text;
                d.GeneralNotes = GeneralNotesTb.Text;

                d.CompanyName = CompanyNameTb.Text;
                d.CompanyAbbrev = CompanyAbbrevTb.Text.Trim();
                d.RepFirstName = FirstNameTb.Text;
                d.RepLastName = LastNameTb.Text;
                d.RepPhone = PhoneTb.Text;
                d.RepFax = FaxTb.Text;
                d.RepEmail = EmailTb.Text;
                d.SalesResponsibleFirstName = SalesResponsibleFirstNameTb.Text;
                d.SalesResponsibleLastName = SalesResponsibleLastNameTb.Text;

                d.DeliveryLocationName = DeliveryLocationNameTb.Text;
                d.DeliveryStreetAddress = DeliveryAddressLine1Tb.Text;
                d.DeliveryStreetAddress2 = DeliveryAddressLine2Tb.Text;
                d.DeliveryCity = DeliveryCityTb.Text;
                d.DeliveryState = DeliveryStateTb.Text;
                d.DeliveryZip = DeliveryZipTb.Text;
                d.DeliveryCountry = DeliveryCountryTb.Text;
                d.DeliveryContact = string.Empty;
                d.DeliveryContactPhone = string.Empty;

                d.InstallLocationName = InstallLocationNameTb.Text;
                d.InstallStreetAddress = InstallAddressLine1Tb.Text;
                d.InstallStreetAddress2 = InstallAddressLine2Tb.Text;
                d.InstallCity = InstallCityTb.Text;
                d.InstallState = InstallStateTb.Text;
                d.InstallZip = InstallZipTb.Text;
                d.InstallCountry = InstallCountryTb.Text;

                // The attached file collection is assigned directly, and KCD is true whenever at
                // least one KCD has been counted.
                d.AttachedFiles = _AttachedFiles;
                d.KCD = _KCDCount > 0;

                // Image-panel structures are collected only while the KCD content is visible. Only
                // Border children whose Tag is DesignTabData count, and sNum numbers them from 1
                // in panel order.
                if (KCDContentControl.Visibility == Visibility.Visible)
                {
                    int sNum = 1;
                    List<string> PDV_History = new List<string> { };
                    string PDV_String = string.Empty;

                    foreach (UIElement u in DesignTabImagesWp.Children)
                    {
                        if (u is Border && (u as Border).Child != null && (u as Border).Tag != null && (u as Border).Tag is DataStructures.DesignTabData)
                        {
                            Border b = u as Border;
                            DesignTabData dtd = b.Tag as DesignTabData;

                            // PDV_History keeps each distinct PDVersion once, in first-seen order,
                            // and the string gets a trailing separator that is trimmed after the
                            // loop. Example: versions A, B, A give "A, B, ", which becomes "A, B".
                            if (!(PDV_History.Contains(dtd.PDVersion)))
                            {
                                PDV_History.Add(dtd.PDVersion);
                                PDV_String += string.Format("{0}, ", dtd.PDVersion);
                            }

                            // A null or empty Image gives an empty byte array instead of null.
                            dtd.ThumbnailByteArray = dtd.Image != null && dtd.Image != string.Empty ? Utilities.Utilities.DecodeToBytes(dtd.Image) : new byte[] { };

                            // TotalPrice is the sum of Price over every counted structure.
                            d.TotalPrice += dtd.Price;
                            d.DesignTabDataList.Add(string.Format("Structure {0}", sNum), dtd);

                            sNum++;
                        }
                    }

                    // The length check keeps Substring from failing when no version was added.
                    if (PDV_String.Length >= 2 && PDV_String.Substring(PDV_String.Length - 2, 2) == ", ") PDV_String = PDV_String.Substring(0, PDV_String.Length - 2);
                    d.PDVersions = PDV_String;
                }

                if (ManualEntryStructureTabControl.Visibility == Visibility.Visible)
                {
                    // Structure 1 is always built from the fixed S1 controls, with KCDFilename
                    // "None" and an empty image.
                    PurchaseManager.DataStructures.DesignTabData nDTD = new PurchaseManager.DataStructures.DesignTabData
                    {
                        KCDFilename = "None",
                        StructureNumber = "Structure 1",
                        StructureName = string.Empty,
                        SystemType = StringUtilities.ConvertFriendlySystemTypeToText(S1SystemTypeCb.SelectionBoxItem.ToString()),
                        InstallationType = StringUtilities.ConvertFriendlyInstallationTypeToEnum(S1InstallTypeCb.SelectionBoxItem.ToString()),
                        PostMaterial = S1PostMaterialCb.SelectionBoxItem.ToString(),
                        UseZoneWidth = S1UZ_WidthTb.Text,
                        UseZoneLength = S1UZ_LengthTb.Text,
                        AgeRange = StringUtilities.ConvertFriendlyAgeRangeToText(S1AgeRangeCb.SelectionBoxItem.ToString()),
                        Budget = S1StructureBudgetTb.Text,
                        SurfacingType = S1SurfacingTypeCb.SelectionBoxItem.ToString(),
                        SurfacingDepth = S1SurfacingDepthCb.SelectionBoxItem.ToString(),
                        ColorScheme = ColorSchemeCb.SelectionBoxItem.ToString(),
                        Notes = NotesTb.Text,
                        Image = string.Empty
                    };

                    // The entry is keyed by the template tab's header. If that key already exists,
                    // "|" and a number from GetRandomNumber(10000, 99999) are appended and redrawn
                    // until the key is unused, sleeping 30 ms between draws.
                    if (!d.ManualStructuresList.ContainsKey(MultiTabTemplate.Header.ToString())) d.ManualStructuresList.Add(MultiTabTemplate.Header.ToString(), nDTD);
                
                    else
                    {
                        string x = GetRandomNumber(10000,99999).ToString();
                        string s = string.Format("{0}|{1}", MultiTabTemplate.Header.ToString(), x);

                        // Just to be safe.
                        while (d.ManualStructuresList.ContainsKey(s))
                        {
                            Thread.Sleep(30);

                            x = GetRandomNumber(10000,99999).ToString();
                            s = string.Format("{0}|{1}", MultiTabTemplate.Header.ToString(), x);
                        }

                        d.ManualStructuresList.Add(s, nDTD);
                    }

                    // i starts at 2 because Structure 1 is already stored. It advances for every
                    // tagged tab other than "Structure 1", even when the tag is not
                    // StructureStackData, so ssds keys can skip numbers.
                    int i = 2;
                    Dictionary<int, StructureStackData> ssds = new Dictionary<int, StructureStackData> { };

                    foreach (TabItem ti in ManualEntryStructureTabControl.Items)
                    {
                        if (ti.Header.ToString() == "Structure 1")
                        {
                            // Already entered Structure 1, so skip (without decrementing number)..
                        }
                        else if (ti.Tag != null)
                        {
                            if (ti.Tag is StructureStackData) ssds.Add(i, ti.Tag as StructureStackData);

                            i++;
                        }
                    }

                    if (ssds.Count > 0)
                    {
                        // i2 renumbers the entries consecutively from 2 in the dictionary's
                        // enumeration order and ignores the ssds keys. Example: entries keyed 2
                        // and 4 in ssds are stored as Structure 2 and Structure 3.
                        int i2 = 2;
                        foreach (KeyValuePair<int, StructureStackData> kvp in ssds)
                        {
                            // The image is re-encoded from the tab's thumbnail bytes when they
                            // exist and is empty otherwise.
                            PurchaseManager.DataStructures.DesignTabData dtd = new PurchaseManager.DataStructures.DesignTabData
                            {
                                KCDFilename = "None",
                                StructureNumber = $"Structure {i2}",
                                StructureName = string.Empty,
                                SystemType = StringUtilities.ConvertFriendlySystemTypeToText(kvp.Value.SystemTypeCb.SelectionBoxItem.ToString()),
                                InstallationType = StringUtilities.ConvertFriendlyInstallationTypeToEnum(kvp.Value.InstallTypeCb.SelectionBoxItem.ToString()),
                                PostMaterial = kvp.Value.PostMaterialCb.SelectionBoxItem.ToString(),
                                UseZoneWidth = kvp.Value.UZWidthTb.Text,
                                UseZoneLength = kvp.Value.UZLengthTb.Text,
                                AgeRange = StringUtilities.ConvertFriendlyAgeRangeToText(kvp.Value.AgeRangeCb.SelectionBoxItem.ToString()),
                                Budget = kvp.Value.BudgetTb.Text,
                                SurfacingType = kvp.Value.SurfacingTypeCb.SelectionBoxItem.ToString(),
                                SurfacingDepth = kvp.Value.SurfacingDepthCb.SelectionBoxItem.ToString(),
                                ColorScheme = kvp.Value.ColorSchemeCb.SelectionBoxItem.ToString(),
                                Notes = kvp.Value.NotesTb.Text,
                                Image = kvp.Value.ThumbnailByteArray != null ? Utilities.Utilities.EncodeToString(kvp.Value.ThumbnailByteArray) : string.Empty
                            };

                            string sNumKey = string.Format("Structure {0}", i2);

                            // Collisions are handled as for Structure 1: an existing key gets a
                            // random "|" suffix that is redrawn until unique.
                            if (!d.ManualStructuresList.ContainsKey(sNumKey)) d.ManualStructuresList.Add(sNumKey, dtd);
                            else
                            {
                                string t = GetRandomNumber(10000,99999).ToString();
                                string s = string.Format("{0}|{1}", sNumKey, t);

                                // Just to be safe.
                                while (d.ManualStructuresList.ContainsKey(s))
                                {
                                    Thread.Sleep(30);

                                    t = GetRandomNumber(10000,99999).ToString();
                                    s = string.Format("{0}|{1}", sNumKey, t);
                                }

                                d.ManualStructuresList.Add(s, dtd);
                            }

                            i2++;
                        }
                    }
                }

                // wd stays null unless validation passed and every field was copied.
                wd = d;
            }

            return wd;
        }
        #endregion
    }
}
