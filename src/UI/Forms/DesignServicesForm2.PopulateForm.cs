/*
 * Fills the design services window from a DesignServicesData record and, for a preview, locks the
 * window into a read-only display. The method clears the form and maps the service name onto
 * DesignServicesCb. It then copies the record's scalar values into text boxes, check boxes and
 * switches, and picks combo box items by matching stored text through GetComboBoxIndexForValue.
 * The record itself can be changed along the way: its rep contact fields may be replaced from a
 * distributor contact found by user name, and its attachment lists may be fetched and stored on
 * it. Structure tabs come from ManualStructuresList, and calculation data in DesignTabDataList is
 * handed to LoadProposalData. The preview branch then hides the editing commands and disables or
 * makes read-only the input controls.
 */
using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;
using Microsoft.SqlServer.Server;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using static PurchaseManager.Utilities.Utilities;
using Image = System.Windows.Controls.Image;
using TextBox = System.Windows.Controls.TextBox;
using static System.Windows.Visibility;
using static System.Windows.Media.Brushes;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        /// <summary>
        /// Populates the design services data into the form controls based on the provided DesignServicesData object.
        /// </summary>
        /// <param name="dsd">The DesignServicesData object containing the data to populate.</param>
        /// <param name="preview">A boolean value indicating whether the populated data is for preview purposes.</param>
        public void PopulateDesignServicesData(DesignServicesData dsd, bool preview)
        {
            // A null record leaves the window exactly as it is; nothing is cleared or filled.
            if (dsd is not null)
            {
                // The form is cleared first so the new record starts from a blank form. Fields set
                // further down only when non-empty, such as company name and the rep details, keep
                // whatever value this call leaves in them.
                ClearDesignServices();

                // Service names map to fixed item positions in DesignServicesCb, and two names
                // share position 1. A name not listed here leaves the selection as it was.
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
                    default:
                        break;
                }

                // If nothing is selected after the switch, for example for an unknown or empty
                // service name, the first item is chosen so the combo box never stays blank.
                if (DesignServicesCb.SelectedIndex == -1)
                    DesignServicesCb.SelectedIndex = 0;

                // The proposal number is kept in _TempProposalID here; ProposalNumberTb itself is
                // only filled in the preview branch.
                _TempProposalID = dsd.ProposalNum;
                ProjectNameTb.Text = dsd.ProjectName;
                ProjectNumberTb.Text = dsd.ProjectNumber;
                UZ_WidthTb.Text = dsd.UseZoneWidth;
                UZ_LengthTb.Text = dsd.UseZoneLength;
                BidSubmissionDateTb.Text = dsd.BidSubmissionDate;
                RetailBudgetTb.Text = dsd.ExpectedRetailBudget;
                // Each item category box is ticked when its list text differs from the empty
                // string. The matching text box below receives the same text, so a ticked box
                // always comes with its list.
                FreestandingChkb.IsChecked = dsd.FreestandingItems != string.Empty;
                SwingsChkb.IsChecked = dsd.SwingItems != string.Empty;
                OtherChkb.IsChecked = dsd.OtherItems != string.Empty;
                FreestandingItemsTb.Text = dsd.FreestandingItems;
                SwingItemsTb.Text = dsd.SwingItems;
                OtherItemsTb.Text = dsd.OtherItems;
                GraphicsNotesTb.Text = dsd.GraphicsNotes;

                // Proposal options, when present, are placed before the general notes with a blank
                // line between them. For example, options "Add shade" and notes "Rush" give "Add
                // shade", an empty line, then "Rush".
                GeneralNotesTb.Text = dsd.ProposalOptions != string.Empty ? $"{dsd.ProposalOptions}\n\n{dsd.GeneralNotes}" : dsd.GeneralNotes;

                if (dsd.CompanyName != string.Empty) CompanyNameTb.Text = dsd.CompanyName;

                if (dsd.UserName != string.Empty)
                {
                    // PlayDesignerUsers is re-keyed by each user's UserName. When two entries
                    // share a user name, the first one enumerated is kept and later ones are
                    // skipped, which also avoids the exception Dictionary.Add throws on a
                    // duplicate key.
                    Dictionary<string, UserType> lookup = new Dictionary<string, UserType>();
                    foreach (KeyValuePair<string,UserType> kvu in _MainWindow.PlayDesignerUsers)
                    {
                        if (!lookup.ContainsKey(kvu.Value.UserName))
                        {
                            lookup.Add(kvu.Value.UserName, kvu.Value);
                        }
                    }

                    // For a known user with a contact ID, the distributor contact's details
                    // overwrite the rep fields on the record itself. The caller's object therefore
                    // changes, and the text boxes below show the contact's current data rather
                    // than what was saved.
                    if (lookup.ContainsKey(dsd.UserName))
                    {
                        var wdiUserInfo = lookup[dsd.UserName];
                        if (wdiUserInfo.ContactID != string.Empty)
                        {
                            // A null contact result leaves the rep fields as they were stored on
                            // the record.
                            var dci = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", wdiUserInfo.ContactID);
                            if (dci is not null)
                            {
                                dsd.RepFirstName = dci.Contact_First_Name;
                                dsd.RepLastName = dci.Contact_Last_Name;
                                dsd.RepPhone = dci.Contact_Phone;
                                dsd.RepFax = dci.Contact_Fax;
                                dsd.RepEmail = dci.Contact_Email;
                            }
                        }
                    }
                }

                // Each rep field is written only when non-empty, so an empty stored value does not
                // blank out what the box already holds.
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

                // Combo boxes are positioned by matching the stored text against their item text
                // rather than by a saved index, so item order in the lists does not matter.
                PurchaseContractCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.PurchaseContract, PurchaseContractCb);

                ProjectStandardCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.ProjectStandard, ProjectStandardCb);

                // The stored age range is first converted to its display form, because the project
                // age range combo lists the friendly text.
                string friendlyAgeRange = PurchaseManager.Utilities.StringUtilities.ConvertDSEnumAgeRangeToFriendly(dsd.AgeRange);
                ProjectAgeRangeCb.SelectedIndex = PurchaseManager.Utilities.Utilities.GetComboBoxIndexForValue(friendlyAgeRange, ProjectAgeRangeCb);

                ProjectTypeCb.SelectedIndex = PurchaseManager.Utilities.Utilities.GetComboBoxIndexForValue(dsd.ProjectType, ProjectTypeCb);

                OptionCb.SelectedIndex = PurchaseManager.Utilities.Utilities.GetComboBoxIndexForValue(dsd.Option, OptionCb);

                PhaseCb.SelectedIndex = PurchaseManager.Utilities.Utilities.GetComboBoxIndexForValue(dsd.Phase, PhaseCb);

                ADAChkBox.IsChecked = dsd.ADACompliance;
                ACAD2DChkBox.IsChecked = dsd.ACAD2D;
                PosterSwitch.IsChecked = dsd.Graphics;
                // These two switches are always turned on; no field of the record feeds them.
                ChildCapSwitch.IsChecked = true;
                FallHeightSwitch.IsChecked = true;

                SQFTChkBox.IsChecked = dsd.SQFT;
                PlayAdvChkBox.IsChecked = dsd.PlayAdv;
                FlyThruSwitch.IsChecked = dsd.FlyThru;
                DigiDeckSwitch.IsChecked = dsd.DigiDeck;
                ValueEngChkBox.IsChecked = dsd.ValueEng;
                // The texting switch is on only for the exact value "TopView". Any other value,
                // including a different casing, leaves it off.
                TextingSwitch.IsChecked = dsd.TextingOption == "TopView";
                StructureFootingsChkBox.IsChecked = dsd.StructureFootings;
                SiteFootingsChkBox.IsChecked = dsd.SiteFootings;
                Site3DChkBox.IsChecked = dsd.Site3D;

                // The elevations switch is derived rather than stored: it is on when at least one
                // of the five elevation flags is set.
                bool hasElevations = dsd.FrontElevation ||
                    dsd.BackElevation ||
                    dsd.LeftElevation ||
                    dsd.RightElevation ||
                    dsd.QuadElevation;
                ElevationsSwitch.IsChecked = hasElevations;
                // When the switch is on, the elevation panel is fully opaque and each flag is
                // copied. Otherwise the panel is dimmed to half opacity and all five boxes are
                // cleared explicitly, overriding any earlier state.
                if (ElevationsSwitch.IsChecked.GetValueOrDefault())
                {
                    ElevationsStack2b.Opacity = 1.0;
                    FrontChkBox.IsChecked = dsd.FrontElevation;
                    BackChkBox.IsChecked = dsd.BackElevation;
                    LeftChkBox.IsChecked = dsd.LeftElevation;
                    RightChkBox.IsChecked = dsd.RightElevation;
                    QuadChkBox.IsChecked = dsd.QuadElevation;
                }
                else
                {
                    ElevationsStack2b.Opacity = 0.5;
                    FrontChkBox.IsChecked = false;
                    BackChkBox.IsChecked = false;
                    LeftChkBox.IsChecked = false;
                    RightChkBox.IsChecked = false;
                    QuadChkBox.IsChecked = false;
                }

                GraphicsTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.GraphicsType, GraphicsTypeCb);
                PerimeterCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.PerimeterEquipment, PerimeterCb);
                GraphicsFormatCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.GraphicsFormat, GraphicsFormatCb);
                GraphicsNotesTb.Text = dsd.GraphicsNotes;

                // The structure count handler is detached while tabs are rebuilt, since setting
                // StructureNumCb below would otherwise fire it and build tabs again; it is
                // reattached further down, or just before the early return on a failed
                // calculation load.
                StructureNumCb.SelectionChanged -= StructureNumCb_SelectionChanged;

                // The structure count is used directly as the item index, so three manual
                // structures select item 3 of StructureNumCb.
                if (dsd.ManualStructuresList.Count > 0)
                {
                    StructureNumCb.SelectedIndex = dsd.ManualStructuresList.Count;

                    // i is the 1-based position of the structure. The first structure fills the
                    // fixed S1 controls, and each later structure gets its own tab built by
                    // CreateTabItemInTabControl with its position.
                    int i = 1;
                    foreach (KeyValuePair<string, DesignTabData> dtd in dsd.ManualStructuresList)
                    {
                        if (i == 1)
                        {
                            string systemType = StringUtilities.ConvertEnumSystemTypeToFriendlyPR(dtd.Value.SystemType);
                            S1SystemTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(systemType, S1SystemTypeCb);

                            string installType = StringUtilities.ConvertEnumMountingTypeToFriendlyPR(dtd.Value.InstallationType);
                            S1InstallTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(installType, S1InstallTypeCb);

                            S1PostMaterialCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.Value.PostMaterial, S1PostMaterialCb);

                            S1UZ_WidthTb.Text = dtd.Value.UseZoneWidth;
                            S1UZ_LengthTb.Text = dtd.Value.UseZoneLength;

                            string ar = StringUtilities.ConvertEnumAgeRangeToFriendly(dtd.Value.AgeRange);
                            // Only the "6-23" range is given a " Months" unit and every other
                            // range gets " Years". For example, "2-5" is looked up as "2-5 Years"
                            // and "6-23" as "6-23 Months", which must match the combo item text.
                            string ageRangeUnit = ar != "6-23" ? " Years" : " Months";
                            S1AgeRangeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue($"{ar}{ageRangeUnit}", S1AgeRangeCb);

                            S1StructureBudgetTb.Text = dtd.Value.Budget;
                            S1SurfacingTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.Value.SurfacingType, S1SurfacingTypeCb);

                            // The depth combo is refilled from the list that fits the surfacing
                            // type before the saved depth is matched. "Loose Fill" uses the
                            // SurfacingDepthLF list and every other type uses SurfacingDepth, so a
                            // depth valid for one type is not matched against the other type's
                            // items.
                            if (dtd.Value.SurfacingType == "Loose Fill")
                            {
                                S1SurfacingDepthCb.Items.Clear();
                                GetComboBoxItemsFromDatabase("SurfacingDepthLF", S1SurfacingDepthCb);
                                S1SurfacingDepthCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.Value.SurfacingDepth, S1SurfacingDepthCb);
                            }
                            else
                            {
                                S1SurfacingDepthCb.Items.Clear();
                                GetComboBoxItemsFromDatabase("SurfacingDepth", S1SurfacingDepthCb);
                                S1SurfacingDepthCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.Value.SurfacingDepth, S1SurfacingDepthCb);
                            }

                            // The value read here is the surfacing type combo's current selection.
                            // When it is "None", the depth label and combo are hidden but keep
                            // their layout space.
                            string surfacingDepth = Utilities.Utilities.GetComboBoxCurrentSelection(S1SurfacingTypeCb);
                            if (surfacingDepth == "None")
                            {
                                S1SurfacingDepthLbl.Visibility = Hidden;
                                S1SurfacingDepthCb.Visibility = Hidden;
                            }
                            else
                            {
                                S1SurfacingDepthLbl.Visibility = Visible;
                                S1SurfacingDepthCb.Visibility = Visible;
                            }

                            ColorSchemeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.Value.ColorScheme, ColorSchemeCb);
                            NotesTb.Text = dtd.Value.Notes;
                        }
                        else
                        {
                            CreateTabItemInTabControl(i, dtd.Value);
                            // The loop stops after the tab for the last counted structure.
                            if (i == dsd.ManualStructuresList.Count) { break; }
                        }

                        i++;
                    }

                    // Once the tabs are built, the tab control and template are shown and the
                    // first tab, which holds the S1 controls, is selected.
                    ManualEntryStructureTabControl.Visibility = Visible;
                    MultiTabTemplate.Visibility = Visible;
                    ManualEntryStructureTabControl.SelectedIndex = 0;
                }

                // When calculation data is present and fails to load, the company name is reset to
                // the signed-in user's company. Outside preview the structure count handler is
                // reattached and the method returns, so attachments are skipped; a preview goes on
                // so that it is still locked.
                if (dsd.DesignTabDataList.Count > 0)
                {
                    // On a successful load, the KCD content area is shown. The failure path is
                    // described in the comment above.
                    bool successCalculationLoad = LoadProposalData(dsd, false);
                    if (successCalculationLoad) { KCDContentControl.Visibility = Visible; }
                    else { CompanyNameTb.Text = _MainWindow.UserInformation.Company_Name; if (!preview) { StructureNumCb.SelectionChanged += StructureNumCb_SelectionChanged; return; } }
                }

                // A non-zero count with an empty AttachedFiles dictionary means only the count was
                // loaded with the record. In that case the list is fetched by proposal number and
                // stored back on the record.
                if (dsd.AttachedFilesCount > 0)
                {
                    if (dsd.AttachedFiles.Count == 0)
                    {
                        var attachedFiles = GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.AttachedFiles", dsd.ProposalNum);
                        dsd.AttachedFiles = attachedFiles;

                        // A null result is retried once after ThreadDelay; if it is still null no
                        // attachment lines are created.
                        if (dsd.AttachedFiles == null)
                        {
                            ThreadDelay();
                            attachedFiles = GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.AttachedFiles", dsd.ProposalNum);
                            dsd.AttachedFiles = attachedFiles;
                        }
                    }

                    // The null-conditional makes a list that is still null after the retry compare
                    // as false, so no line items are created. Otherwise each entry becomes one
                    // attachment line through CreateAttachmentLineItem.
                    if (dsd.AttachedFiles?.Count > 0)
                    {
                        foreach (KeyValuePair<string, FileAttachmentInfoExt> kvp in dsd.AttachedFiles) CreateAttachmentLineItem(kvp.Value);
                    }
                }

                // KCD files are fetched and retried the same way, but they are only stored on the
                // record; no controls are built from them here.
                if (dsd.KCDFilesCount > 0)
                {
                    if (dsd.KCDFiles.Count == 0)
                    {
                        var kcdFiles = GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.KCDFiles", dsd.ProposalNum);
                        dsd.KCDFiles = kcdFiles;

                        if (dsd.KCDFiles == null)
                        {
                            ThreadDelay();
                            kcdFiles = GALMELIN_Operations.GetProposalFileAttachmentsExt("Proposals.KCDFiles", dsd.ProposalNum);
                            dsd.KCDFiles = kcdFiles;
                        }
                    }
                }

                // The handler is reattached on the normal path before any preview locking. In a
                // preview StructureNumCb is disabled below, so the handler cannot be triggered by
                // the user there.
                StructureNumCb.SelectionChanged += StructureNumCb_SelectionChanged;
                if (preview)
                {
                    ProposalNumberTb.Text = dsd.ProposalNum;
                    // Topmost keeps the preview above other windows. The title is the upper-cased
                    // service name, so "Proposal Request" becomes "PROPOSAL REQUEST PREVIEW".
                    Topmost = true;
                    PreviewTitleTb.Text = $"{dsd.DesignService.ToUpper()} PREVIEW";
                    PreviewTitleTb.Visibility = Visible;
                    NewBtn.Visibility = Collapsed;
                    OpenSavedBtn.Visibility = Collapsed;
                    SaveBtn.Visibility = Collapsed;
                    AddDesignTabBtn.Visibility = Collapsed;
                    LoadProposalBtn.Visibility = Collapsed;
                    PartsRequestBtn.Visibility = Collapsed;
                    FreightRequestDashboardBtn.Visibility = Collapsed;
                    // Hidden keeps an element's layout space while Collapsed removes it, so the
                    // controls set to Hidden here leave gaps where they were.
                    DistributorDropdownBtn.Visibility = Hidden;
                    DistributorSelectionStack.Visibility = Collapsed;
                    DesignServicesCb.IsEnabled = false;
                    Warning1Tb.Visibility = Hidden;
                    Warning2Tb.Visibility = Hidden;
                    RecommendedStack.Visibility = Hidden;
                    FilesizeStack1.Visibility = Hidden;
                    FilesizeStack2.Visibility = Hidden;
                    FirstLineNoteTb.Visibility = Hidden;
                    SecondLineNoteTb.Visibility = Hidden;


                    // The text boxes are grouped by area of the form: project details, structure
                    // and item lists, contact, delivery address and install address.
                    List<TextBox> textBoxesToPreventInput1 = new List<TextBox>()
                    {
                        ProjectNameTb,
                        ProjectNumberTb,
                        BidSubmissionDateTb,
                        UZ_WidthTb,
                        UZ_LengthTb,
                        BidSubmissionDateTb,
                        RetailBudgetTb,
                        GraphicsNotesTb,
                        GeneralNotesTb
                    };


                    List<TextBox> textBoxesToPreventInput2 = new List<TextBox>()
                    {
                        NotesTb,
                        S1StructureBudgetTb,
                        S1UZ_WidthTb,
                        S1UZ_LengthTb,
                        NotesTb,
                        FreestandingItemsTb,
                        SwingItemsTb,
                        OtherItemsTb
                    };


                    List<TextBox> textBoxesToPreventInput3 = new List<TextBox>()
                    {
                        CompanyNameTb,
                        FirstNameTb,
                        LastNameTb,
                        PhoneTb,
                        FaxTb,
                        CellTb,
                        EmailTb,
                        SalesResponsibleFirstNameTb,
                        SalesResponsibleLastNameTb
                    };


                    List<TextBox> textBoxesToPreventInput4 = new List<TextBox>()
                    {
                        DeliveryLocationNameTb,
                        DeliveryAddressLine1Tb,
                        DeliveryAddressLine2Tb,
                        DeliveryCityTb,
                        DeliveryStateTb,
                        DeliveryZipTb,
                        DeliveryCountryTb
                    };


                    List<TextBox> textBoxesToPreventInput5 = new List<TextBox>()
                    {
                        InstallLocationNameTb,
                        InstallAddressLine1Tb,
                        InstallAddressLine2Tb,
                        InstallCityTb,
                        InstallStateTb,
                        InstallZipTb,
                        InstallCountryTb
                    };

                    // Union returns distinct elements. A box listed twice, such as
                    // BidSubmissionDateTb in the first list or NotesTb in the second, is therefore
                    // visited once.
                    var textBoxesToPreventInput = textBoxesToPreventInput1
                        .Union(textBoxesToPreventInput2)
                        .Union(textBoxesToPreventInput3)
                        .Union(textBoxesToPreventInput4)
                        .Union(textBoxesToPreventInput5);

                    // Text boxes are made read-only rather than disabled, so their content remains
                    // selectable while it cannot be edited.
                    foreach (TextBox tb in textBoxesToPreventInput) { tb.IsReadOnly = true; }

                    List<ComboBox> comboBoxesToDisable1 = new List<ComboBox>()
                    {
                        ProjectStandardCb,
                        ProjectAgeRangeCb,
                        ProjectTypeCb,
                        OptionCb,
                        PhaseCb,
                        RequestTypeCb,
                        PurchaseContractCb,
                        GraphicsTypeCb,
                        PerimeterCb,
                        GraphicsFormatCb
                    };


                    List<ComboBox> comboBoxesToDisable2 = new List<ComboBox>()
                    {
                        S1SystemTypeCb,
                        S1InstallTypeCb,
                        S1PostMaterialCb,
                        S1AgeRangeCb,
                        S1SurfacingTypeCb,
                        S1SurfacingDepthCb,
                        ColorSchemeCb,
                        StructureNumCb
                    };

                    var comboBoxesToDisable = comboBoxesToDisable1.Union(comboBoxesToDisable2);

                    // Combo boxes are both disabled and excluded from hit testing. StructureNumCb
                    // is included, so the number of structure tabs cannot change in a preview.
                    foreach (ComboBox cb in comboBoxesToDisable)
                    {
                        cb.IsHitTestVisible = false;
                        cb.IsEnabled = false;
                    }


                    List<CheckBox> checkBoxesToDisable = new List<CheckBox>()
                    {
                        FreestandingChkb,
                        SwingsChkb,
                        OtherChkb,
                        SameAsDeliveryAddressCb
                    };

                    // These item category and address check boxes are handled like the combo
                    // boxes: disabled and taken out of hit testing.
                    foreach (CheckBox cb in checkBoxesToDisable)
                    {
                        cb.IsHitTestVisible = false;
                        cb.IsEnabled = false;
                    }

                    List<Button> buttonsToDisable = new List<Button>()
                    {
                        BidSubmissionCalendarBtn,
                        AddAttachmentBtn,
                        ClearAllAttachmentsBtn,
                        CheckAttachmentsBtn
                    };


                    // Buttons are disabled and faded to 0.03 opacity, which makes them nearly
                    // invisible while they still occupy their place in the layout.
                    foreach (Button btn in buttonsToDisable)
                    {
                        btn.IsEnabled = false;
                        btn.Opacity = 0.03;
                    }


                    List<SliderSwitch> switchesToDisable = new List<SliderSwitch>()
                    {
                        FlyThruSwitch,
                        DigiDeckSwitch,
                        PosterSwitch,
                        TextingSwitch,
                        ElevationsSwitch
                    };

                    // Slider switches are only disabled, so they keep showing the values set from
                    // the record.
                    foreach (SliderSwitch ss in switchesToDisable)
                    {
                        ss.IsEnabled = false;
                    }


                    List<CheckBox> checkBoxesToDisable3 = new List<CheckBox>()
                    {
                        ADAChkBox,
                        ACAD2DChkBox,
                        ValueEngChkBox,
                        SQFTChkBox,
                        PlayAdvChkBox,
                        StructureFootingsChkBox,
                        SiteFootingsChkBox,
                        Site3DChkBox,
                        FrontChkBox,
                        BackChkBox,
                        LeftChkBox,
                        RightChkBox,
                        QuadChkBox
                    };

                    // The option and elevation check boxes are only disabled, which leaves their
                    // ticked state visible.
                    foreach (CheckBox cb in checkBoxesToDisable3)
                    {
                        cb.IsEnabled = false;
                    }


                    List<MenuItem> menusToHide = new List<MenuItem>()
                    {
                        FileMenu,
                        ImportMenu,
                        HelpMenu
                    };

                    // The File, Import and Help menus are hidden, which leaves their space in the
                    // menu bar.
                    foreach (MenuItem mi in menusToHide)
                    {
                        mi.Visibility = Hidden;
                    }

                    // A WhiteSmoke background marks a subset of the read-only boxes; the contact
                    // and address boxes keep their existing background.
                    ProjectNameTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    S1UZ_WidthTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    S1UZ_LengthTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    GraphicsNotesTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    BidSubmissionDateTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    RetailBudgetTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    UZ_WidthTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    UZ_LengthTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    S1StructureBudgetTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    NotesTb.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    TestModeStack.Visibility = Hidden;
                    ValidateBtn.Visibility = Hidden;
                    SubmitBtn.Visibility = Hidden;

                    ProposalNumberTb.Text = dsd.ProposalNum;

                    // The request type combo is filled only in a preview.
                    RequestTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dsd.RequestType, RequestTypeCb);

                    // When a request type item matches, both the option and phase stacks are
                    // collapsed, and then only the one named by the request type is shown. The
                    // comparison ignores case, so "Phase" shows PhaseCbStack alone.
                    if (RequestTypeCb.SelectedIndex != -1)
                    {
                        OptionCbStack.Visibility = Collapsed;
                        PhaseCbStack.Visibility = Collapsed;

                        if (dsd.RequestType.ToUpper() == "OPTION") OptionCbStack.Visibility = Visible;
                        if (dsd.RequestType.ToUpper() == "PHASE") PhaseCbStack.Visibility = Visible;
                    }

                    // With no attachments recorded, the attachments tab is collapsed entirely
                    // instead of showing an empty list.
                    if (dsd.AttachedFilesCount == 0)
                    {
                        AttachmentsTab.Visibility = Collapsed;
                    }
                }
            }
        }
    }
}
