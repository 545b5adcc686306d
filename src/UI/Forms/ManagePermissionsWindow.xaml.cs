/*
 * Lets one user's permission set be edited through sliders, with copy and paste of whole sets. The
 * constructor clones the incoming permissions into a working copy, fills every slider and its
 * value box from the incoming values, and collapses the admin stack unless admin rights are
 * allowed. The slider change handler maps a thumb position of 0, 5 or 10 back to a stored code of
 * 0, 2 or 1 and writes it into the working copy, which is exposed through PlayDesignerPermissions.
 * Copy stores a clone with its record and user identity cleared in CopiedPDPermissions. Paste
 * clones that clipboard onto this user's identity, keeps the admin fields when admin rights are
 * off, redisplays it and makes it the new working copy. The handlers share three pieces of state:
 * the working copy, the clipboard and the admin flag.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SQLTables;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManagePermissionsWindow.xaml
    /// </summary>
    public partial class ManagePermissionsWindow : Window
    {
        /// <summary>
        /// Replaced by the constructor with the user being edited. Its User_Name supplies the
        /// window title and the user-name box, and Paste passes it back into PopulatePermissions.
        /// </summary>
        private PlayDesignerUser _PlayDesignerUser = new PlayDesignerUser();

        /// <summary>
        /// Working copy that slider changes write into. The constructor replaces this first object
        /// with a clone of the caller's permissions, so edits go into the clone and never into the
        /// object passed in. A confirmed paste replaces it again, this time with the pasted clone.
        /// </summary>
        private PlayDesignerPermissionsExt _PlayDesignerPermissions = new PlayDesignerPermissionsExt();
        /// <summary>
        /// Clipboard shared with the caller. The constructor stores the caller's object as is,
        /// without cloning it, and Copy replaces the field with a fresh clone. If the caller passes
        /// null it stays null until Copy runs, and Paste reads it without a check.
        /// </summary>
        private PlayDesignerPermissionsExt _CopiedPDPermissions = new PlayDesignerPermissionsExt();

        /// <summary>
        /// When false, PopulatePermissions collapses the admin stack and Paste keeps the current
        /// values of the six admin fields instead of the clipboard's. Only the constructor assigns
        /// it.
        /// </summary>
        bool _AllowAdminRights = false;

        /// <summary>
        /// Setting this only swaps the stored user. It does not refresh the title or the user-name
        /// box.
        /// </summary>
        public PlayDesignerUser PlayDesignerUser { get { return _PlayDesignerUser; } set { _PlayDesignerUser = value; } }

        /// <summary>
        /// Exposes the working copy, including every slider change and any paste made in this
        /// window. Assigning a new object changes where later slider changes are written, but it
        /// does not move the sliders to that object's values.
        /// </summary>
        public PlayDesignerPermissionsExt PlayDesignerPermissions { get { return _PlayDesignerPermissions; } set { _PlayDesignerPermissions = value; } }

        /// <summary>
        /// Exposes the clipboard, so a set copied in this window can be read back from the window
        /// object. Assigning it changes what the next paste uses.
        /// </summary>
        public PlayDesignerPermissionsExt CopiedPDPermissions { get { return _CopiedPDPermissions; } set { _CopiedPDPermissions = value; } }
      

        /// <summary>
        /// Receives the user, that user's stored permissions, the current clipboard, and whether
        /// admin rows may be shown and pasted.
        /// </summary>
        public ManagePermissionsWindow(PlayDesignerUser pdu, PlayDesignerPermissionsExt permissions, PlayDesignerPermissionsExt PermissionsClipboard, bool AllowAdminRights)
        {
            // Builds the sliders and text boxes from XAML. It has to run before any of those
            // controls are touched below.
            InitializeComponent();

            // A null pdu throws when the title is built two steps later.
            _PlayDesignerUser = pdu;

            // The clipboard is kept by reference. Copy later replaces the field rather than
            // changing this object.
            _CopiedPDPermissions = PermissionsClipboard;

            _AllowAdminRights = AllowAdminRights;

            // The title shows only the user's name.
            this.Title = $"{_PlayDesignerUser.User_Name}";

            // With copyUser set to true, the trailing User_ID and User_Name arguments repeat the
            // source's own values and are ignored. The clone carries the same record ID, user and
            // permission values. The field is assigned before the sliders are filled, so any
            // change events raised while they are filled write into this clone and not into the
            // caller's object.
            _PlayDesignerPermissions = Clone(permissions, true, permissions.User_ID, permissions.User_Name);

        //Populate the permissions data
            PopulatePermissions(pdu, permissions, null,  true);


        }

        /// <summary>
        /// Shows the given permissions on the sliders; pdp overrides permissions when given
        /// </summary>
        /// <param name="pdu"></param>
        /// <param name="permissions"></param>
        /// <param name="pdp"></param>
        /// <param name="updateID"></param>
        private void PopulatePermissions(PlayDesignerUser pdu, PlayDesignerPermissionsExt permissions, PlayDesignerPermissionsExt pdp, bool updateID)
        {
            // pdp is the set to display, and null means permissions itself is displayed. The
            // constructor passes null. Paste passes the pasted clone while still giving the old
            // working copy as permissions.
            if (pdp == null)
                pdp = permissions;

            // Only the constructor passes true. Paste passes false, so the identity boxes keep
            // their text; the pasted set carries the same record ID and user anyway.
            if (updateID)
            {
                // The ID and user ID come from the displayed set, but the name comes from pdu. The
                // name box therefore shows the user object's name, not the permission record's
                // User_Name.
                IDTb.Text = pdp.ID.ToString();
                UserIDTb.Text = pdp.User_ID.ToString();
                // Calling ToString on a null User_Name throws here.
                UserNameTb.Text = pdu.User_Name.ToString();
            }

            // The last argument is the slider's position count. It is 2 for on/off permissions
            // that use only positions 0 and 10, and 3 for permissions that also have a middle
            // setting at 5. It must agree with the cases Slider_ValueChanged handles for the same
            // slider: PurchaseManager has only 0 and 10 there, so it is called with 2.
            ModifySliderValue(PurchaseManagerSlider, PurchaseManagerValue, pdp.PurchaseManager, 2);
            ModifySliderValue(ManagePurchaseRequestsSlider, ManagePurchaseRequestsValue, pdp.ManagePurchaseRequests, 2);
            ModifySliderValue(ProcessPurchaseRequestsSlider, ProcessPurchaseRequestsValue, pdp.ProcessPurchaseRequests, 2);
            // A three-position example: a stored ManagePlayDesignerPricing of 2 puts the thumb at
            // 5 and writes "2", and a stored 1 puts it at 10 and writes "1".
            ModifySliderValue(ManagePlayDesignerPricingSlider, ManagePlayDesignerPricingValue, pdp.ManagePlayDesignerPricing, 3);
            ModifySliderValue(ManageFreightSlider, ManageFreightValue, pdp.ManageFreight, 2);
            // The controls are named FreightQuote while the model field is QuoteFreight.
            // Slider_ValueChanged writes that same field for FreightQuoteSlider.
            ModifySliderValue(FreightQuoteSlider, FreightQuoteValue, pdp.QuoteFreight, 3);
            ModifySliderValue(ManageSubAssembliesSlider, ManageSubAssembliesValue, pdp.ManageSubAssemblies, 3);
            ModifySliderValue(ManageSubComponentsSlider, ManageSubComponentsValue, pdp.ManageSubComponents, 3);
            ModifySliderValue(ManageQuoteItemsSlider, ManageQuoteItemsValue, pdp.ManageQuoteItems, 3);
            ModifySliderValue(ManagePartsQuotesSlider, ManagePartsQuotesValue, pdp.ManagePartsQuotes, 3);
            ModifySliderValue(ManagePurchasePartsSlider, ManagePurchasePartsValue, pdp.ManagePurchaseParts, 3);
            ModifySliderValue(ManageSpecLinksSlider, ManageSpecLinksValue, pdp.ManageSpecLinks, 3);
            // The ManageGenSpecs controls pair with the ManageGeneralSpecs field, both here and in
            // Slider_ValueChanged.
            ModifySliderValue(ManageGenSpecsSlider, ManageGenSpecsValue, pdp.ManageGeneralSpecs, 3);
            ModifySliderValue(ManageSpecificationsSlider, ManageSpecificationsValue, pdp.ManageSpecifications, 3);
            // PlayViewer is on/off, while its QuoteRequests and Users sub-permissions below have a
            // middle setting.
            ModifySliderValue(PlayViewerSlider, PlayViewerValue, pdp.PlayViewer, 2);
            ModifySliderValue(PlayViewerQuoteRequestsSlider, PlayViewerQuoteRequestsValue, pdp.PlayViewerQuoteRequests, 3);
            ModifySliderValue(PlayViewerUsersSlider, PlayViewerUsersValue, pdp.PlayViewerUsers, 3);
            ModifySliderValue(ManageDistributorDataSlider, ManageDistributorDataValue, pdp.ManageDistributorData, 3);
            ModifySliderValue(LeadTimesSlider, LeadTimesValue, pdp.LeadTimes, 3);
            ModifySliderValue(DesignServicesSlider, DesignServicesValue, pdp.DesignServices, 2);
            // This line and the five after it fill the six fields that Paste keeps from the
            // current set when admin rights are off. All six are two-position.
            ModifySliderValue(ManagePermissionsSlider, ManagePermissionsValue, pdp.ManagePermissions, 2);                               
            ModifySliderValue(PDMAccessSlider, PDMAccessValue, pdp.PDMAccess, 2);
            ModifySliderValue(ManagePlayDesignerVersionDataSlider, ManagePlayDesignerVersionDataValue, pdp.ManagePlayDesignerVersionData, 2);
            ModifySliderValue(ManagePlayDesignerUsersSlider, ManagePlayDesignerUsersValue, pdp.ManagePlayDesignerUsers, 2);
            ModifySliderValue(EditTablesSlider, EditTablesValue, pdp.EditTables, 2);    
            ModifySliderValue(AnnouncementsSlider, AnnouncementsValue, pdp.Announcements, 2);
            // PromoCodes, QuoteReminders and Purchasing have three positions; the two address
            // permissions after them are on/off.
            ModifySliderValue(ManagePromoCodesSlider, ManagePromoCodesValue, pdp.ManagePromoCodes, 3);
            ModifySliderValue(ManageQuoteRemindersSlider, ManageQuoteRemindersValue, pdp.ManageQuoteReminders, 3);
            ModifySliderValue(ManagePurchasingSlider, ManagePurchasingValue, pdp.ManagePurchasing, 3);
            ModifySliderValue(CanModifyDeliveryAddressSlider, CanModifyDeliveryAddressValue, pdp.CanModifyDeliveryAddress, 2);
            ModifySliderValue(CanModifyInstallAddressSlider, CanModifyInstallAddressValue, pdp.CanModifyInstallAddress, 2);

            // Admin rows are only hidden, never removed. Their sliders are still filled above, and
            // clones still copy the admin values; a paste without admin rights keeps the current ones.
            if (!_AllowAdminRights)
                this.AdminPermissionsStack.Visibility = System.Windows.Visibility.Collapsed;


        }

        /// <summary>
        /// Go from permissions model values, to slider values depending on number of positions for the slider and specific updates slider
        /// </summary>
        /// <param name="slider"></param>
        /// <param name="tb"></param>
        /// <param name="value"></param>
        /// <param name="positions"></param>
        private void ModifySliderValue(Slider slider, TextBox tb, int value, int positions)
        {
            // Maps a stored code to a thumb position: 0 goes to 0, 1 goes to 10, and 2 goes to 5
            // on a three-position slider. A code outside 0 to 2 matches no branch, which leaves
            // both the slider and its box as they were. The text box is written directly because
            // WPF raises ValueChanged only when Value actually changes. If the thumb already sits
            // at the target, no handler runs, and only this line keeps the box in step.
            if (value == 0)
            {
                // Setting Value can raise the slider's change handler, which writes the same code
                // back into the working copy and the same text into tb. This line and the one
                // after it agree.
                slider.Value = value;
                tb.Text = "0";
            }
            else if (value == 2)
            {
                // Trace: value 2 with positions 3 gives thumb 5, and Slider_ValueChanged maps 5
                // back to code 2, so a round trip keeps the stored code.
                if (positions == 3)
                    slider.Value = 5;
                else
                    slider.Value = 10;

                tb.Text = "2";
            }

            else if (value == 1)
            {
                // Code 1 means full access and always sits at the right end, 10, whatever the
                // position count.
                slider.Value = 10;
                tb.Text = "1";
            }
        }


        private void ModifySimulationButton (int value, Button btn)
        {
            if (value > 0)
            {
                btn.Opacity = 1;
                btn.IsEnabled = true;
            }
            else
            {
                btn.Opacity = 0.4;
                btn.IsEnabled = false;
            }
        }

        private void UpdateSimulation (PlayDesignerPermissionsExt pp)
        {
           

        }


        /// <summary>
        /// Given a slider value set a new clone value and update its value text box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_ValueChanged (object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Senders that are not a Slider are ignored. The target field is chosen by the
            // slider's XAML Name string. If a slider is renamed in XAML without renaming its case
            // here, its moves stop reaching the model, and a slider with no case does nothing.
            if (sender is Slider)
            {
                Slider slider = (Slider)sender;

                switch (slider.Name)
                {
                    case "PurchaseManagerSlider":
                        // A switch on a double compares exactly. This two-position slider handles
                        // only 0 and 10, so any other value leaves both the model and the box as
                        // they were; that includes a stop between ticks, if the slider allows one.
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.PurchaseManager = 0;
                                PurchaseManagerValue.Text = "0";
                                break;
                            case 10:
                                // Position 10 is stored as code 1, not 10. The model keeps codes
                                // and the slider keeps positions.
                                this.PlayDesignerPermissions.PurchaseManager = 1; //0 - no access, 1 - full access, 2 - simulation 
                                PurchaseManagerValue.Text = "1";
                                break;

                        }
                        break;

                    // Same two-position mapping as the case above, written into
                    // ManagePurchaseRequests.
                    case "ManagePurchaseRequestsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManagePurchaseRequests = 0;
                                ManagePurchaseRequestsValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManagePurchaseRequests = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePurchaseRequestsValue.Text = "1";
                                break;

                        }
                        break;


                    case "ProcessPurchaseRequestsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ProcessPurchaseRequests = 0;
                                ProcessPurchaseRequestsValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ProcessPurchaseRequests = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ProcessPurchaseRequestsValue.Text = "1";
                                break;

                        }
                        break;

                    // Three-position pattern: positions 0, 5 and 10 map to codes 0, 2 and 1. The
                    // middle of the slider is code 2, not a value between 0 and 1. This is the
                    // reverse of ModifySliderValue with positions 3.
                    case "ManagePlayDesignerPricingSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManagePlayDesignerPricing = 0;
                                ManagePlayDesignerPricingValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManagePlayDesignerPricing = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePlayDesignerPricingValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManagePlayDesignerPricing = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePlayDesignerPricingValue.Text = "1";
                                break;                        
                        }
                        break;

                    // ManageFreight is two-position here and in PopulatePermissions, unlike
                    // FreightQuote just below.
                    case "ManageFreightSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManageFreight = 0;
                                ManageFreightValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManageFreight = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManageFreightValue.Text = "1";
                                break;
                        }
                        break;

                    // Writes QuoteFreight, the field PopulatePermissions reads for this slider.
                    case "FreightQuoteSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.QuoteFreight = 0;
                                FreightQuoteValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.QuoteFreight = 2; //0 - no access, 1 - full access, 2 - simulation 
                                FreightQuoteValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.QuoteFreight = 1; //0 - no access, 1 - full access, 2 - simulation 
                                FreightQuoteValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManageSubAssembliesSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManageSubAssemblies = 0;
                                ManageSubAssembliesValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManageSubAssemblies = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManageSubAssembliesValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManageSubAssemblies = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManageSubAssembliesValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManageSubComponentsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManageSubComponents = 0;
                                ManageSubComponentsValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManageSubComponents = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManageSubComponentsValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManageSubComponents = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManageSubComponentsValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManageQuoteItemsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManageQuoteItems = 0;
                                ManageQuoteItemsValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManageQuoteItems = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManageQuoteItemsValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManageQuoteItems = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManageQuoteItemsValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManagePartsQuotesSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManagePartsQuotes = 0;
                                ManagePartsQuotesValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManagePartsQuotes = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePartsQuotesValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManagePartsQuotes = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePartsQuotesValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManagePurchasePartsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManagePurchaseParts = 0;
                                ManagePurchasePartsValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManagePurchaseParts = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePurchasePartsValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManagePurchaseParts = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePurchasePartsValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManageSpecLinksSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManageSpecLinks = 0;
                                ManageSpecLinksValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManageSpecLinks = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManageSpecLinksValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManageSpecLinks = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManageSpecLinksValue.Text = "1";
                                break;
                        }
                        break;

                    // The slider name is shortened, but the field written is ManageGeneralSpecs.
                    case "ManageGenSpecsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManageGeneralSpecs = 0;
                                ManageGenSpecsValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManageGeneralSpecs = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManageGenSpecsValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManageGeneralSpecs = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManageGenSpecsValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManageSpecificationsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManageSpecifications = 0;
                                ManageSpecificationsValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManageSpecifications = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManageSpecificationsValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManageSpecifications = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManageSpecificationsValue.Text = "1";
                                break;
                        }
                        break;


                    // Two-position, so position 5 has no case here and changes nothing.
                    case "PlayViewerSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.PlayViewer = 0;
                                PlayViewerValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.PlayViewer = 1; //0 - no access, 1 - full access, 2 - simulation 
                                PlayViewerValue.Text = "1";
                                break;

                        }
                        break;

                    // PlayViewerQuoteRequests and PlayViewerUsers both accept position 5 and store
                    // it as code 2.
                    case "PlayViewerQuoteRequestsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.PlayViewerQuoteRequests = 0;
                                PlayViewerQuoteRequestsValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.PlayViewerQuoteRequests = 2; //0 - no access, 1 - full access, 2 - simulation 
                                PlayViewerQuoteRequestsValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.PlayViewerQuoteRequests = 1; //0 - no access, 1 - full access, 2 - simulation 
                                PlayViewerQuoteRequestsValue.Text = "1";
                                break;
                        }
                        break;

                    case "PlayViewerUsersSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.PlayViewerUsers = 0;
                                PlayViewerUsersValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.PlayViewerUsers = 2; //0 - no access, 1 - full access, 2 - simulation 
                                PlayViewerUsersValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.PlayViewerUsers = 1; //0 - no access, 1 - full access, 2 - simulation 
                                PlayViewerUsersValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManageDistributorDataSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManageDistributorData = 0;
                                ManageDistributorDataValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManageDistributorData = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManageDistributorDataValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManageDistributorData = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManageDistributorDataValue.Text = "1";
                                break;
                        }
                        break;

                    case "LeadTimesSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.LeadTimes = 0;
                                LeadTimesValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.LeadTimes = 2; //0 - no access, 1 - full access, 2 - simulation 
                                LeadTimesValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.LeadTimes = 1; //0 - no access, 1 - full access, 2 - simulation 
                                LeadTimesValue.Text = "1";
                                break;
                        }
                        break;

                    case "DesignServicesSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.DesignServices = 0;
                                DesignServicesValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.DesignServices = 1; //0 - no access, 1 - full access, 2 - simulation 
                                DesignServicesValue.Text = "1";
                                break;

                        }
                        break;

                    // First of the six admin fields that Paste keeps when admin rights are off.
                    // The other five follow in the next cases, and all six are on/off.
                    case "ManagePermissionsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManagePermissions = 0;
                                ManagePermissionsValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManagePermissions = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePermissionsValue.Text = "1";
                                break;

                        }
                        break;

                    case "EditTablesSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.EditTables = 0;
                                EditTablesValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.EditTables = 1; //0 - no access, 1 - full access, 2 - simulation 
                                EditTablesValue.Text = "1";
                                break;

                        }
                        break;

                    case "AnnouncementsSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.Announcements = 0;
                                AnnouncementsValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.Announcements = 1; //0 - no access, 1 - full access, 2 - simulation 
                                AnnouncementsValue.Text = "1";
                                break;

                        }
                        break;

                    case "PDMAccessSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.PDMAccess = 0;
                                PDMAccessValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.PDMAccess = 1;
                                PDMAccessValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManagePlayDesignerVersionDataSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManagePlayDesignerVersionData = 0;
                                ManagePlayDesignerVersionDataValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManagePlayDesignerVersionData = 1;
                                ManagePlayDesignerVersionDataValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManagePlayDesignerUsersSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManagePlayDesignerUsers = 0;
                                ManagePlayDesignerUsersValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManagePlayDesignerUsers = 1;
                                ManagePlayDesignerUsersValue.Text = "1";
                                break;
                        }
                        break;

                    // ManagePromoCodes and ManageQuoteReminders are three-position, so position 5
                    // stores code 2 even without the inline note.
                    case "ManagePromoCodesSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManagePromoCodes = 0;
                                ManagePromoCodesValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManagePromoCodes = 2;
                                ManagePromoCodesValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManagePromoCodes = 1;
                                ManagePromoCodesValue.Text = "1";
                                break;
                        }
                        break;

                    case "ManageQuoteRemindersSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManageQuoteReminders = 0;
                                ManageQuoteRemindersValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManageQuoteReminders = 2;
                                ManageQuoteRemindersValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManageQuoteReminders = 1;
                                ManageQuoteRemindersValue.Text = "1";
                                break;
                        }
                        break;

                    // ManagePurchasing is the last three-position case.
                    case "ManagePurchasingSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.ManagePurchasing = 0;
                                ManagePurchasingValue.Text = "0";
                                break;
                            case 5:
                                this.PlayDesignerPermissions.ManagePurchasing = 2; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePurchasingValue.Text = "2";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.ManagePurchasing = 1; //0 - no access, 1 - full access, 2 - simulation 
                                ManagePurchasingValue.Text = "1";
                                break;
                        }
                        break;

                    // The two address permissions close the switch and are on/off only.
                    case "CanModifyDeliveryAddressSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.CanModifyDeliveryAddress = 0;
                                CanModifyDeliveryAddressValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.CanModifyDeliveryAddress = 1;
                                CanModifyDeliveryAddressValue.Text = "1";
                                break;

                        }
                        break;

                    case "CanModifyInstallAddressSlider":
                        switch (slider.Value)
                        {
                            case 0:
                                this.PlayDesignerPermissions.CanModifyInstallAddress = 0;
                                CanModifyInstallAddressValue.Text = "0";
                                break;
                            case 10:
                                this.PlayDesignerPermissions.CanModifyInstallAddress = 1;
                                CanModifyInstallAddressValue.Text = "1";
                                break;

                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Builds a new object field by field instead of sharing the source, so slider changes on
        /// the result never reach the source. permissionSource is read without a null check, so a
        /// null clipboard throws at the first field access.
        /// </summary>
        private PlayDesignerPermissionsExt Clone(PlayDesignerPermissionsExt permissionSource, bool copyUser, int User_ID, string User_Name)
        {
            PlayDesignerPermissionsExt permissions = new PlayDesignerPermissionsExt();

            // The record ID is always copied. Callers change it afterwards when it must not carry
            // over: Copy sets it to 0, and Paste sets it back to the current record's ID.
            permissions.ID = permissionSource.ID;

            // With copyUser true, the clone keeps the source's user, which is how the constructor
            // calls it. With false, it takes the given User_ID and User_Name instead. Paste uses
            // that to move a copied set onto the user being edited, and Copy uses it to clear the
            // identity to 0 and an empty name.
            if (copyUser)
            {
                permissions.User_ID = permissionSource.User_ID;
                permissions.User_Name = permissionSource.User_Name;
            }
            else
            {
                permissions.User_ID = User_ID;
                permissions.User_Name = User_Name;
            }


            // Every permission field has to be copied here. A field left out keeps whatever a new
            // PlayDesignerPermissionsExt holds. A new permission therefore needs a line here, a
            // row in PopulatePermissions, a case in Slider_ValueChanged, and, if it is an admin
            // field, a line in Paste.
            permissions.PurchaseManager = permissionSource.PurchaseManager;
            permissions.ManagePurchaseRequests = permissionSource.ManagePurchaseRequests;
            permissions.ProcessPurchaseRequests = permissionSource.ProcessPurchaseRequests;
            permissions.ManagePlayDesignerPricing = permissionSource.ManagePlayDesignerPricing;
            permissions.ManageFreight = permissionSource.ManageFreight;
            permissions.QuoteFreight = permissionSource.QuoteFreight;
            permissions.ManageSubAssemblies = permissionSource.ManageSubAssemblies;           
            permissions.ManageSubComponents = permissionSource.ManageSubComponents;
            permissions.ManageQuoteItems = permissionSource.ManageQuoteItems;
            permissions.ManagePurchaseParts = permissionSource.ManagePurchaseParts;
            permissions.ManageSpecLinks = permissionSource.ManageSpecLinks;
            permissions.ManageGeneralSpecs = permissionSource.ManageGeneralSpecs;
            permissions.ManageSpecifications = permissionSource.ManageSpecifications;
            permissions.ManageDistributorData = permissionSource.ManageDistributorData;
            permissions.LeadTimes = permissionSource.LeadTimes;
            permissions.DesignServices = permissionSource.DesignServices;
            permissions.ManagePromoCodes = permissionSource.ManagePromoCodes;
            permissions.ManageQuoteReminders = permissionSource.ManageQuoteReminders;
            permissions.PlayViewer = permissionSource.PlayViewer;
            permissions.PlayViewerQuoteRequests = permissionSource.PlayViewerQuoteRequests;
            permissions.PlayViewerUsers = permissionSource.PlayViewerUsers;
            permissions.ManagePermissions = permissionSource.ManagePermissions;
            permissions.EditTables = permissionSource.EditTables;
            permissions.Announcements = permissionSource.Announcements;
            permissions.PDMAccess = permissionSource.PDMAccess;
            permissions.ManagePlayDesignerVersionData = permissionSource.ManagePlayDesignerVersionData;
            permissions.ManagePlayDesignerUsers = permissionSource.ManagePlayDesignerUsers;
            permissions.ManagePartsQuotes = permissionSource.ManagePartsQuotes;
            permissions.ManagePurchasing = permissionSource.ManagePurchasing;
            permissions.CanModifyDeliveryAddress = permissionSource.CanModifyDeliveryAddress;
            permissions.CanModifyInstallAddress = permissionSource.CanModifyInstallAddress;
            

            return permissions;
        }

        private void ToggleSimulationBtn_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void PastePermissionsBtn_Click(object sender, RoutedEventArgs e)
        {
            // The paste runs only after confirmation. Answering No leaves the sliders, the working
            // copy and the clipboard unchanged.
            MessageBoxResult pasteWarning = MessageBox.Show("Are you sure you wish to overwrite current permissions?", "Confirm Paste", MessageBoxButton.YesNo);

            if (pasteWarning == MessageBoxResult.Yes)
            {
                // The clipboard is cloned onto the user ID and name of the working copy, so the
                // clipboard object itself is never changed and can be pasted again.
                PlayDesignerPermissionsExt pasted = Clone(CopiedPDPermissions, false, _PlayDesignerPermissions.User_ID, _PlayDesignerPermissions.User_Name);
                // Clone copied the clipboard's record ID, which Copy set to 0. Putting back the
                // current record's ID keeps the pasted set tied to this user's record.
                pasted.ID = _PlayDesignerPermissions.ID;
                // Without admin rights, the six admin fields keep their current values whatever
                // the clipboard holds. Example: if the current ManagePermissions is 0, the
                // clipboard's is 1 and admin rights are off, the result stays 0.
                if (!_AllowAdminRights)
                {
                    pasted.ManagePermissions = _PlayDesignerPermissions.ManagePermissions;
                    pasted.EditTables = _PlayDesignerPermissions.EditTables;
                    pasted.Announcements = _PlayDesignerPermissions.Announcements;
                    pasted.PDMAccess = _PlayDesignerPermissions.PDMAccess;
                    pasted.ManagePlayDesignerVersionData = _PlayDesignerPermissions.ManagePlayDesignerVersionData;
                    pasted.ManagePlayDesignerUsers = _PlayDesignerPermissions.ManagePlayDesignerUsers;
                }
                // The sliders are filled from pasted while the old working copy is still in the
                // field. Any change events raised now write into the object that is about to be
                // replaced, but pasted already holds every value shown, so the result matches the
                // display. updateID is false because the identity boxes already show this user.
                PopulatePermissions(_PlayDesignerUser, _PlayDesignerPermissions, pasted, false);

                // From here on the window edits a copy of the clipboard set that keeps this
                // user's record ID and user fields. The clipboard object itself is not changed.
                _PlayDesignerPermissions = pasted;

                // Reached only after a confirmed paste, once the new working copy is in place.
                Utilities.Speech.Say("Permissions pasted", 1);
            }
        }

        private void CopyPermissionsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clones the working copy, including any slider changes and pastes made in this
            // window, with the user fields set to 0 and an empty name. Copying asks for no
            // confirmation and replaces any earlier clipboard.
            CopiedPDPermissions = Clone(PlayDesignerPermissions, false, 0, "");
            // Clone always copies the record ID, so it is set to 0 here. Paste replaces it with
            // the target record's ID in any case.
            CopiedPDPermissions.ID = 0;
            Utilities.Speech.Say("Permissions copied", 1);
        }
    }
}
