/*
 * Fills a window with one user's stored record and, for one user class, with that user's
 * permission flags. The constructor first calls UpdateInformationStack, which clears and grays a
 * fixed set of text boxes, then copies each user field into its box and sets four switches from
 * string flags. When the class matches, the constructor shows the price adjustment panel and
 * fetches the user's permission row from a named table. PopulatePermissions then writes each flag
 * as text and colors its box by that value. For every other class the permissions panel is
 * collapsed and no lookup is made.
 */
using SQLTables;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GraphicsHelper;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Information
{
    /// <summary>
    /// Interaction logic for PlayDesignerUserWindow.xaml
    /// </summary>
    public partial class PlayDesignerUserWindow : Window
    {
        public PlayDesignerUserWindow(PlayDesignerUser user)
        {
            InitializeComponent();
            // Runs before the class check, so every user gets the record fields filled whatever
            // the class.
            UpdateInformationStack(user);

            // The comparison ignores case: "quavivan" and "Quavivan" both match.
            if (user.UserClass.ToUpper() == "QUAVIVAN")
            {
                // The price adjustment box is filled for every user; only the visibility of its
                // panel depends on the class.
                PriceAdjStack.Visibility = Visibility.Visible;

                string table = "PlayDesignerUsers.Permissions";
                // The user name is the lookup key, and the table name string is passed through as
                // given.
                PlayDesignerPermissionsExt permissions = Utilities.GALMELIN_Quavivan.GetPlayDesignerPermissions(table, user.User_Name);
                PopulatePermissions(user, permissions);
            }
            else
            {
                // Collapsed rather than hidden, so the panel takes up no layout space.
                PermissionsStack.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Each permission is turned into text with ToString and then colored by that exact text,
        /// so the color follows the stored value as written.
        /// </summary>
        private void PopulatePermissions(PlayDesignerUser pdu, PlayDesignerPermissionsExt permissions)
        {
            PurchaseManagerBtn.Text = permissions.PurchaseManager.ToString();
            ManagePurchaseRequestsBtn.Text = permissions.ManagePurchaseRequests.ToString();
            ProcessPurchaseRequestsBtn.Text = permissions.ProcessPurchaseRequests.ToString();
            ManagePlayDesignerPricingBtn.Text = permissions.ManagePlayDesignerPricing.ToString();
            ManageFreightBtn.Text = permissions.ManageFreight.ToString();
            FreightQuoteBtn.Text = permissions.QuoteFreight.ToString();
            ManageSubAssembliesBtn.Text = permissions.ManageSubAssemblies.ToString();
            ManageSubComponentsBtn.Text = permissions.ManageSubComponents.ToString();
            ManageQuoteItemsBtn.Text = permissions.ManageQuoteItems.ToString();
            ManagePurchasePartsBtn.Text = permissions.ManagePurchaseParts.ToString();
            ManagePartRequestsBtn.Text = permissions.ManagePartsQuotes.ToString();
            ManageSpecLinksBtn.Text = permissions.ManageSpecLinks.ToString();
            ManageGenSpecsBtn.Text = permissions.ManageGeneralSpecs.ToString();
            ManageSpecificationsBtn.Text = permissions.ManageSpecifications.ToString();
            ManageDistributorDataBtn.Text = permissions.ManageDistributorData.ToString();
            LeadTimesBtn.Text = permissions.LeadTimes.ToString();
            DesignServicesBtn.Text = permissions.DesignServices.ToString();
            PlayViewerBtn.Text = permissions.PlayViewer.ToString();
            PlayViewerUsersBtn.Text = permissions.PlayViewerUsers.ToString();
            PlayViewerQuoteRequestsBtn.Text = permissions.PlayViewerQuoteRequests.ToString();
            ManagePurchasingBtn.Text = permissions.ManagePurchasing.ToString();
            ManagePromoCodesBtn.Text = permissions.ManagePromoCodes.ToString();
            ManageQuoteRemindersBtn.Text = permissions.ManageQuoteReminders.ToString();
            ManagePermissionsBtn.Text = permissions.ManagePermissions.ToString();
            EditTablesBtn.Text = permissions.EditTables.ToString();
            AnnouncementsBtn.Text = permissions.Announcements.ToString();
            PDMAccessBtn.Text = permissions.PDMAccess.ToString();
            ManagePlayDesignerVersionDataBtn.Text = permissions.ManagePlayDesignerVersionData.ToString();
            ManagePlayDesignerUsersBtn.Text = permissions.ManagePlayDesignerUsers.ToString();
            // Must list the same 29 boxes that are set above; a box left out would get its text
            // but keep its default background.
            List<TextBox> controls = new List<TextBox>()
        { PurchaseManagerBtn,
          ManagePurchaseRequestsBtn,
          ProcessPurchaseRequestsBtn,
          ManagePlayDesignerPricingBtn,
          ManageFreightBtn,
          FreightQuoteBtn,
          ManageSubAssembliesBtn,
          ManageSubComponentsBtn,
          ManageQuoteItemsBtn,
          ManagePurchasePartsBtn,
          ManagePartRequestsBtn,
          ManageSpecLinksBtn,
          ManageGenSpecsBtn,
          ManageSpecificationsBtn,
          ManageDistributorDataBtn,
          LeadTimesBtn,
          DesignServicesBtn,
          PlayViewerBtn,
          PlayViewerUsersBtn,
          PlayViewerQuoteRequestsBtn,
          ManagePurchasingBtn,
          ManagePromoCodesBtn,
          ManageQuoteRemindersBtn,
          ManagePermissionsBtn,
          EditTablesBtn,
          AnnouncementsBtn,
          PDMAccessBtn,
          ManagePlayDesignerVersionDataBtn,
          ManagePlayDesignerUsersBtn
        };
            foreach (TextBox textBox in controls)
            {
                // Colors by exact text: "0" is salmon, "1" is light green and "2" is light gray,
                // and any other text, such as "3", leaves the background unchanged. For example,
                // ManageFreight set to 1 gives "1" and a light green box.
                switch (textBox.Text)
                {
                    case "0":
                        textBox.Background = Brushes.Salmon;
                        break;
                    case "1":
                        textBox.Background = Brushes.LightGreen;
                        break;
                    case "2":
                        textBox.Background = Brushes.LightGray;
                        break;
                }
            }
        }

        /// <summary>
        /// Resets 26 record boxes to empty, read-only and gray. The library, features, class, type,
        /// department and email boxes aren't in this list, so UpdateInformationStack only
        /// overwrites them.
        /// </summary>
        private void ClearTextBoxes()
        {
            List<TextBox> textBoxes = new List<TextBox>() { CompanyNameTb, CompanyAbbrevTb, SerialNumberTb, UserNameTb,
                  HardwareIDTb, CPUIDTb, CPUNameTb, CPUFamilyTb, CPUCoresTb, CPUScoreTb, CypherTb,
                  HDDSerialTb, HDDNameTb, HDDSpaceTb, HDDIDTb, BIOSSMTb, BIOSSerialTb, BIOSCaptionTb,
                  BIOSMakerTb, BIOSIDTb, SystemMemoryTb, RegNumberTb, PriceAdjTb, TimeStampTb, ATSTb, VersionTb };

            foreach (TextBox textBox in textBoxes)
            {
                textBox.Text = string.Empty;
                textBox.IsReadOnly = true;
                // Brush built from an ARGB hex string: FF is full opacity and CBCBCB is a light
                // gray.
                textBox.Background = Converter.GetBrushFromHexString("#FFCBCBCB");
            }
        }

        private void UpdateInformationStack(PlayDesignerUser user)
        {
            // Shows the controls panel before filling it. Clearing first also resets the read-only
            // state and background of the listed boxes.
            UserControlsStack.Visibility = Visibility.Visible;
            ClearTextBoxes();
            CompanyNameTb.Text = user.Company_Name;
            CompanyAbbrevTb.Text = user.Company_Abbrev;
            SerialNumberTb.Text = user.SerialNumber;
            UserNameTb.Text = user.User_Name;
            CypherTb.Text = user.Cypher;
            UserLibraryTb.Text = user.UserLibrary;
            UserFeaturesTb.Text = user.UserFeatures;
            UserClassTb.Text = user.UserClass;
            UserTypeTb.Text = user.UserType;
            DepartmentTb.Text = user.Department;
            EmailTb.Text = user.Email;
            HardwareIDTb.Text = user.HardwareID;
            CPUIDTb.Text = user.CPU_ID;
            CPUNameTb.Text = user.CPU_Name;
            CPUFamilyTb.Text = user.CPU_Family;
            CPUCoresTb.Text = user.CPU_Cores;
            CPUScoreTb.Text = user.CPU_Score;
            HDDSerialTb.Text = user.HDD_Serial;
            HDDNameTb.Text = user.HDD_Name;
            HDDSpaceTb.Text = user.HDD_Space;
            HDDIDTb.Text = user.HDD_ID;
            BIOSSMTb.Text = user.BIOS_SM;
            BIOSSerialTb.Text = user.BIOS_Serial;
            BIOSCaptionTb.Text = user.BIOS_Caption;
            BIOSMakerTb.Text = user.BIOS_Maker;
            BIOSIDTb.Text = user.BIOS_ID;
            SystemMemoryTb.Text = user.SystemMemory;
            RegNumberTb.Text = user.RegNumber;
            PriceAdjTb.Text = user.PriceAdjustment;

            // The flags are strings, and only an exact "1" checks a switch; "0", "true", " 1" or
            // null all leave it unchecked.
            if (user.Pricing == "1") ActivePricingSwitch.IsChecked = true; else ActivePricingSwitch.IsChecked = false;
            if (user.AX == "1") AXSwitch.IsChecked = true; else AXSwitch.IsChecked = false;
            if (user.PM == "1") PMSwitch.IsChecked = true; else PMSwitch.IsChecked = false;
            if (user.Active == "1") ActiveSwitch.IsChecked = true; else ActiveSwitch.IsChecked = false;

            // Timestamps and version are copied as strings without parsing, so they show exactly
            // as stored.
            TimeStampTb.Text = user.TimeStamp;
            ATSTb.Text = user.ActivityTimeStamp;
            VersionTb.Text = user.Version;
        }
    }
}
