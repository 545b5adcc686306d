/*
 * Builds, in the constructor, the list of release-note strings held by WhatsNew. Each entry is one
 * string: a version header, the SingleBreak and DoubleBreak separators, and one or more paragraphs
 * of item text. Each string is added right after it is built, newest version first and oldest
 * last, so the order of the Add calls is the order of the entries. From v1271 down to v1156 the
 * Add calls go through the WhatsNewLog member; from v1155 down to v1010 they go straight to the
 * _WhatsNewLog field. Nothing here reads, sorts, filters or removes entries.
 */
using System.Collections.Generic;
using System;
using PurchaseManager;

namespace PurchaseManager.UI.Information
{
    public partial class WhatsNew
    {
        /// <summary>
        /// Holds the entries in the order they are added. It is created at its declaration, before
        /// the constructor body runs, so the first Add never sees a null list. No code here clears
        /// or reorders it, so each new WhatsNew instance starts with an empty list and then gets
        /// the full set of entries.
        /// </summary>
        private List<string> _WhatsNewLog = new List<string>();
        /// <summary>
        /// Does all the work of building the log. Every entry is a string literal, so the log is
        /// rebuilt from scratch for each instance. To add a release, build its string at the top
        /// and add it before v1271; that keeps newest-first order without any sort step.
        /// </summary>
        public WhatsNew()
        {

            // Each entry is a single string. It starts with the header "Version x [dates]:" and a
            // SingleBreak, separates items with DoubleBreak, and ends with a DoubleBreak so that
            // entries shown one after another keep a blank gap. SingleBreak and DoubleBreak are
            // declared in WhatsNew.LineBreaks.cs.
            string v1271 = ("Version 1.2.7.1 [06/20/2025-7/2/2025]:" + SingleBreak + "[Purchase Manager] Updated the code that calculates discounts for PCD." 
                            + DoubleBreak + "[Purchase Manager] Updated the database code that gets Pricing and eliminated redundant pricing entries."
                            + DoubleBreak + "Build a tools to fix pricing issues in submitted purchases. At this time, the tool is only available to the developer. A future will make this feature available to Order Processing."
                            + DoubleBreak + "[Part Quote] Updated the part quote to add the surcharge to the total in the PDF."
                            + DoubleBreak);
            // This is the first Add in the constructor, so v1271 comes before every later entry. A
            // string that is built but never passed to Add would not appear in the log.
            WhatsNewLog.Add(v1271);

            // Single-item entry traced: the header, then SingleBreak, then the one item, then the
            // closing DoubleBreak. With only one item there is no DoubleBreak between items; the
            // final DoubleBreak is still needed so the next entry keeps its gap.
            string v1270 = ("Version 1.2.7.0 [06/20/2025-7/1/2025]:" + SingleBreak + "[Purchase Manager] Modified the Purchase Summary Tab Control to adjust column sizes to better accomodate the Surcharge column and Option buttons."
                            + DoubleBreak);
            // Each Add directly follows its string, so moving a block keeps the entry and its
            // position together.
            WhatsNewLog.Add(v1270);

            // Pieces that begin with a space and are joined without a DoubleBreak continue the
            // same paragraph. The leading space is the only thing separating the sentences, so
            // removing it would run the words together. The entry has five items.
            string v1269 = ("Version 1.2.6.9 [06/16/2025]:" + SingleBreak + "[Purchase Manager] Modified the Submit Purchase function to send SFTP files asynchronously."
                           + " This means that when Purchase Manager uploads files, it waits until each have transferred before attempting to tranfer the next file."
                           + " This should help users with slower connections to our SFTP server as it will hopefully reduce or eliminate socket errors resulting from multiple simultanious uploads."
                           + DoubleBreak + "[SQL] Created Asynchronous Sub-directory functons to check, create and delete remote directories on the SFTP server to support the new Async Submit method."
                           + DoubleBreak + "[Purchase Manager] Added 3 new buttons to the Customer Appreciation Box Information tab; Copy Customer Address, Copy Delivery Address and Clear CAB information."
                           + DoubleBreak + "The default Purchasing Contract is now set to None."
                           + DoubleBreak + "Fixed an isse where if a PromoCode is deleted, (returning a null when looked up) a Purchase could not be reviewed. Now the program does not assume the promocode must exist and if the promocode cannot be loaded, it will display the purchase anyway but without any promocode data."
                           + DoubleBreak);
            // Appended after v1270, keeping descending version order.
            WhatsNewLog.Add(v1269);

            // Four items, each begun by a DoubleBreak except the first, which follows the header's
            // SingleBreak.
            string v1268 = ("Version 1.2.6.8 [06/10/2025]:" + SingleBreak + "[Manage PlayDesigner Pricing] Fixed a pricing refresh issue."
                            + DoubleBreak + "[Purchase Manager Dashboard] Created a warning to users that opening a preview will reset the purchase form. Some users were previewing purchases while in Purchase Manager and were unaware that the preview was causing issues with the purchase. The program now warns the user that previewing a purchase will clear the purchase making sure that the purchase data is not corrupted by the dashboard."
                            + DoubleBreak + "[PM Update Content] The Purchase Manager update now contains the dynamic link libraries included with the PlayDesigner Update."
                            + DoubleBreak + "[Manage Purchase Requests] Created a more robust Preview Event handler to make sure no preview purchase event triggers a null crash."
                            + DoubleBreak);
            // Each entry ends with DoubleBreak and the next begins with its header, so consecutive
            // entries are set apart by that one gap.
            WhatsNewLog.Add(v1268);

            // Three items; the last is the CAB line-item change.
            string v1267 = ("Version 1.2.6.7 [05/29/2025]:" + SingleBreak + "Updated the KCD Reader to read the SurfaceMounts tag and decendents."
                            + DoubleBreak + "Updated the way Purchase Manager reads Surface-Mount information for KCD files. Purchase Manager now reads the data in the SurfaceMounts DesignTab tag to generate Surface-Mount plates on BOM and Purchase Line items."
                            + DoubleBreak + "Updated the Purchase Summary to include CAB line items even if their price is zero."
                            + DoubleBreak);
            WhatsNewLog.Add(v1267);

            // Three items. The second sentence of the first item is a continuation piece with a
            // leading space, so it stays in the first paragraph.
            string v1266 = ("Version 1.2.6.6 [04/09/2025]:" + SingleBreak + "[Purchase Manager] Updated the pricing server and pricing database functions to cache pricing and increase read performance."
                            + " The pricing function will populate a pricing cache and will check it against updates made to the server. If the server pricing is modified, the cache automatically updates."
                            + DoubleBreak + "[Manage Purchase Requests] Updated the purchase graphing function to allow split screen comparisons of previous months."
                            + DoubleBreak + "[PromoCodes] Added a graphing function for internal users to plot promo code data per distributor."
                            + DoubleBreak);
            WhatsNewLog.Add(v1266);

            // Two items. The space at the end of the first literal stays in the output just before
            // the DoubleBreak; concatenation never trims it.
            string v1265 = ("Version 1.2.6.5 [03/25/2025]:" + SingleBreak + "[Purchase Manager] Fixed an issue were the CCList was not being properly loaded from the database and therefore not factored into notification updates when the order status is updated. "
                            + DoubleBreak + "[SpecLinks] Updated the Populate Function to display the price-item name if the component has no name in the ComponentData dictionary."
                            + DoubleBreak);
            WhatsNewLog.Add(v1265);

            // The first item's continuation is joined with a trailing plus at the end of the line
            // rather than a leading one; the string is the same either way. Three items.
            string v1264 = ("Version 1.2.6.4 [03/20/2025]:" + SingleBreak + "[Purchase Manager] Fixed an issue which was not properly updating the Purchase Summary if a user added a large and small structure, then removed the large structure and if the smaller structure was under 25k, it was not properly deleting and re-calculating the Customer Appreciation Box." +
                             " It now always refreshed the CAB regardless of the dollar amount, recalculating fresh after any alteration to the purchase."
                            + DoubleBreak + "[Backorders] Updated the visual presentation of parts on Backorders so that if a backorder does not have any parts but has backorder items, the empty parts scroller is collapsed so that the backorder items are not pushed to the bottom of the page."
                            + DoubleBreak + "[Backorders] Automatically updating the Adjusted Ship Date on Backorders so that the Est. Ship date is calculated but the Adj. Ship Date will override the calcualted estimate."
                            + DoubleBreak);
            WhatsNewLog.Add(v1264);

            // Four items. The second runs across four literal pieces joined by leading spaces, so
            // it shows as a single paragraph.
            string v1263 = ("Version 1.2.6.3 [03/14/2025]:" + SingleBreak + "[Design Dashboard] Added a management function for the Design Dashboard which allowsAdmin Users to select multiple line items and change the status of all checked line items to 'Completed'"
                            + DoubleBreak + "[Purchase Manager] The Add DesignTab interface has been heavily modified to align Purchase Manager with the changes to the DesignLock in PlayDesigner."
                            + " DesignLocks are no longer broken after 180 days. Locked files will now remain locked."
                            + " In addition, the price evaluation system has been adjusted to properly price legacy KCD files."
                            + " A number of GUI tweaks have also been made to improve performance and readability."
                            + DoubleBreak + "[Backorder] Updated the Backorder submit code to hopefully fix an intermitant issue caused by network latency. The PurchaseManager call was being cancelled by a failed invoke."
                            + DoubleBreak + "Fixed an issue which was causing a long delay in opening the Manage Distributor interface for users unable to reach the Zalviria AX CustomerSync and ItemsSync."
                            + DoubleBreak);
            WhatsNewLog.Add(v1263);

            // One item with no separator between items.
            string v1262 = ("Version 1.2.6.2 [02/24/2025]:" + SingleBreak + "[Parts Quote] Updated the output of the Parts Quote to show a distributor total plus freight. The first page of the PDF shows the new total in the lower right."
                            + DoubleBreak);
            WhatsNewLog.Add(v1262);

            // Two items; the first spans three literal pieces.
            string v1261 = ("Version 1.2.6.1 [01/30/2025]:" + SingleBreak + "[Purchase Manager] Updated the GoodWill/Warranty Claim Feature to simplify the Estimated Ship Date capture in the the Project Information tab."
                            + " When a Purchase mode of Goodwill or Warranty Claim is selected, the Installation Information is no longer considered to be mandatory."
                            + " The Lead Time and the Estimated Ship date section will be replaced with a more simplified est. ship date box which is set by clicking the Calandar button."
                            + DoubleBreak + "[Manage Purchase Requests] All Goodwill or Warrnaty claim items will display with purple text. Further, selecting a line item in the list will now display in the top right hand corner in the gray box Goodwill or Warranty Claims. "
                            + DoubleBreak);
            WhatsNewLog.Add(v1261);

            // Three items. Inside the second item a SingleBreak, not a DoubleBreak, comes before
            // the part-number line, so the numbers appear on the next line with no gap and belong
            // to the same item.
            string v1260 = ("Version 1.2.6.0 [01/27/2025]:" + SingleBreak + "[Purchase Manager] Added the GoodWill/Warranty Claim Features for authorized Quavivan Customer Service Users."
                            + " A Manage Permissions button has been added to the Users Drop-Down which allows Admin Users to manage authorized users and permissions to Warranty or Goodwill."
                            + " Added the Add Claim Item button to the Parts Tab to allow Customer Service to populate the claims with items not currently in the system."
                            + " Added the Open Parts Interface button to bring up the Parts data entry interface which allows users to add or modify official parts in our system."
                            + " The Add Claim Item and Open Parts Interface buttons are only available when in Goodwill/Warranty Claim mode."
                            + " Each Claim item can be deleted or edited by the user. Edited Claim Items will shuffle to the bottom of the Parts Stack."
                            + DoubleBreak + "[Purchase Manager] Users can now add Customer Appreciation Boxes to their purchase as Parts using the part numbers:"
                            + SingleBreak + "CS-CAB-1, CS-CAB-2, and CS-CAB-3."
                            + DoubleBreak + "[Purchase Manager] It is no longer possible to request that the Maintenance Kit be sent to a different address when placing an order. Maintenance Kits will ship with the project."
                            + DoubleBreak);
            // Appended after v1261.
            WhatsNewLog.Add(v1260);

            // Three items. The SingleBreak before the part numbers keeps them visually attached to
            // the sentence that introduces them.
            string v1259 = ("Version 1.2.5.9 [01/13/2025]:" + SingleBreak + "[Purchase Manager] Added the Customer Appreciation Boxes to purchases depending on the total retail price of the purchase."
                            + " Purchases that meet the minimum retail price will receive for free, one of three Customer Appreciation Boxes (CAB)."
                            + " Users will be prompted to enter the customer address and customer email information when the purchase is placed."
                            + DoubleBreak + "[Purchase Manager] Users can now add Customer Appreciation Boxes to their purchase as Parts using the part numbers:"
                            + SingleBreak + "CS-CAB-1, CS-CAB-2, and CS-CAB-3."
                            + DoubleBreak + "[Purchase Manager] It is no longer possible to request that the Maintenance Kit be sent to a different address when placing an order. Maintenance Kits will ship with the project."
                            + DoubleBreak);
            WhatsNewLog.Add(v1259);

            // Single item; the header SingleBreak leads straight into it.
            string v1258 = ("Version 1.2.5.8 [11/25/2024]:" + SingleBreak + "[Design Services] Added the ability for users to show or not show completed proposals or graphics requests. There is a new switch located in the bottom/center of the toolbar labeled Show Completed. Switching this to No will hide all completed requests."
                            + DoubleBreak);
            WhatsNewLog.Add(v1258);

            // Five items, each starting with a bracketed area tag after a DoubleBreak.
            string v1257 = ("Version 1.2.5.7 [11/12/2024]:" + SingleBreak + "[Design Services] Updated the Design Services form to keep KCD files intact if the user only adds one KCD file. This means that the program will not auto-generate the KCD based on the designtabs listed but keep the originally uploaded KCD as is."
                            + DoubleBreak + "[PromoCode Interface] Updated the way the KCD reader counts Border timbers to make sure that x5 timbers and x1 timbers are properly counted."
                            + DoubleBreak + "[PromoCode Interface] Set the minimum qty to 1 on the PromoCode Line items."
                            + DoubleBreak + "[Design Services] Updated the Graphing system to show Poster Requests and Graphics Requests in the line graph."
                            + DoubleBreak + "[Design Services] [Graphics Requests] Added the ability for the Graphics Manager to add a note at the bottom of the interface when the user chooses Graphics Request. The Graphics Manager can use the Help Menu to edit the content of the Graphics Message at the bottom of the interface."
                            + DoubleBreak);
            WhatsNewLog.Add(v1257);

            // Three items.
            string v1256 = ("Version 1.2.5.6 [10/28/2024]:" + SingleBreak + "[Design Services] Updated the Design Services form to add additional Proposal Options for Elevations, Structure/Site Footings, Site 3D and Texting (TopView or Site)."
                            + DoubleBreak + "[Proposal Dashboard] Updated the Proposal Edit Window to include the new options."
                            + DoubleBreak + "[Proposal Output] Updated the Proposal Request PDF to include the new options."
                            + DoubleBreak);
            WhatsNewLog.Add(v1256);

            // One paragraph built from four literal pieces, each later piece starting with a
            // space.
            string v1255 = ("Version 1.2.5.5 [10/21/2024]:" + SingleBreak + "[Freight Request/Quote] Updated the Freight Request to make the Distributor Contact mandatory."
                            + " A drop-down has been added to allow users to select a Distributor Contact. The email of that contact will automatically populate from the Contact Database."
                            + " The Freight Request and Freight Quote PDF now also includes a summary at the bottom of the requested freight items."
                            + " Freight Requests will not show additional page details, only the summary however Freight Quotes will contain additional page details as always."
                            + DoubleBreak);
            WhatsNewLog.Add(v1255);

            // Three items.
            string v1254 = ("Version 1.2.5.4 [9/30/2024]:" + SingleBreak + "Updated the data structures and SQL tables to add an Origin field to the Proposals Tables. The Origin field is for debug purposes and will contain either PM or Web."
                            + DoubleBreak + "Updated the DelayWrite function to async and extended the time slightly."
                            + DoubleBreak + "Updated the KCD Save function to add the Playground Adventures attribute."
                            + DoubleBreak);
            WhatsNewLog.Add(v1254);


            // Four items.
            string v1253 = ("Version 1.2.5.3 [9/25/2024]:" + SingleBreak + "[PlayDesigner Users Report] Updated the report to properly determine the current versions of PD/PM/PL and to change the foreground color of the versions that are not current."
                            + DoubleBreak + "[Manage Purchase Requests] [Reports] Added the Promo Code Report to the list of reports. The report contents are controlled by the filters applied to the listing prior to running the report."
                            + DoubleBreak + "[Manage Purchase Requests] Added the filter 'Has Promo Codes' to the filter list. This filter will enable users to filter the listing to just Purchases which have promo codes applied to them. For more focused results, remember to constrain the list by date."
                            + DoubleBreak + "[Parts] Updated Purchase Manager so that price changes to the Parts table are logged."
                            + DoubleBreak);
            WhatsNewLog.Add(v1253);

            // Single long item kept in one literal.
            string v1252 = ("Version 1.2.5.2 [9/23/2024]:" + SingleBreak + "[Purchase Manager] Updated Purchase Manager to read PIP Box data from KCD files. When a KCD file with PIP box data is read, Purchase Manager will automatically add PIP Box Sets to the Parts Tab if the PIP Boxes were added in the KCD. Users can remove the PIP Boxes from the Parts Tab prior to submitting the purchase if they wish."
                            + DoubleBreak);
            WhatsNewLog.Add(v1252);

            // Five items.
            string v1251 = ("Version 1.2.5.1 [9/12/2024]:" + SingleBreak + "[Design Services] Updated Poster Requests to Graphics Requests. The Graphics Department does so much more than just Poster Requests. A new Graphics Type was also added: Graphics Revisions. This type of Graphics Request allows users to request Graphics work without needing to upload a KCD file."
                            + DoubleBreak + "[Design Services] Poster Requests PDF Output Documents will now be titled Graphics Requests."
                            + DoubleBreak + "[Design Services] The Graphics Type and Graphics Format fields replace the Poster Type and Poster Format fields."
                            + DoubleBreak + "[Design Services] Updated the form to remove the Child Capacity and Fall Height switches due to the fact that this information now comes standard with all proposals."
                            + DoubleBreak + "[Design Services] Updated the form to Add the Square Footage and Playground Adventures request switches. This change was made to the Design Services form, the Edit Proposal Interface, the Proposal Request output document, the database functions, and the database."
                            + DoubleBreak);
            WhatsNewLog.Add(v1251);

            // Four items.
            string v1250 = ("Version 1.2.5.0 [8/27/2024]:" + SingleBreak + "[Purchase Manager] [Internal] Updated Contacts Drop-down to only show active contacts."
                            + DoubleBreak + "[Manage Distributor Contacts] Fixed an issue where the Active/InActive button was not allowing inactive users to be re-activated."
                            + DoubleBreak + "[MainWindow] Updated how the program reports the version information for PD, PM and the PlayLauncher."
                            + DoubleBreak + "[Reports] [Internal] Updated the PlayDesigner Users report so that the latest version of PD and PM are automatically displayed in the filter fields at the top of the interface."
                            + DoubleBreak);
            WhatsNewLog.Add(v1250);

            // Eight items. The space at the end of the fifth item's literal stays before its
            // DoubleBreak.
            string v1249 = ("Version 1.2.4.9 [8/14/2024]:" + SingleBreak + "[Purchase Manager] Updated SQL Purchase data structures to include fields for Playground Adventures."
                            + DoubleBreak + "[Purchase Manager] Updated the Create Purchase Functions to include Playground Adventures data."
                            + DoubleBreak + "[Manage Purchase Requests] Updated the sidebar to display (P/A) to indicate that a purchase contains Playground Adventures"
                            + DoubleBreak + "[Manage Purchase Requests] Updated the [Components] button to display the Playground Adventures Sign w/ Subscription (highlighted blue)"
                            + DoubleBreak + "[Purchase Manager] Integrated Playground Adventures to all KCD Read functions. "
                            + DoubleBreak + "[Purchase Manager] Updated the BOM functions to display Playground Adventures Sign w/ Subscription for structures in the KCD."
                            + DoubleBreak + "[Purchase Manager] [DesignTab Tab] Updated [Add DesignTab] window to display Playground Adventures at the project and designtab levels."
                            + DoubleBreak + "[Dev] Updated PD/PM user management reporting."
                            + DoubleBreak);
            WhatsNewLog.Add(v1249);

            // Two items.
            string v1248 = ("Version 1.2.4.8 [7/30/2024]:" + SingleBreak + "[Database] Resolved an issue with the database that was blocking DB access for Purchase Manager."
                            + DoubleBreak + "[Dev] Updated PD/PM user management reporting."
                            + DoubleBreak);
            WhatsNewLog.Add(v1248);

            // Four items.
            string v1247 = ("Version 1.2.4.7 [7/15/2024]:" + SingleBreak + "[Freight Quote] Resolved an issue where designtabs that contained border timbersx5 bundles were not being priced properly."
                            + DoubleBreak + "[Freight Quote] Resolved an issue where deleting designtab elements after loading a freight quote did not properly recaclulate the freight quote total."
                            + DoubleBreak + "[Freight Quote] Resolved an issue where clearing the designtabs using the [Clear DesignTabs] button after loading a freight quote did not properly recaclulate the freight quote total."
                            + DoubleBreak + "Changed the behavior of the KCD button in the Proposals Dashboard after the user saves changes in the Edit Window. Prior to this change, the KCD button would become disabled after saving changes in the Edit Window requiring the user to refresh the Dashboard."
                            + DoubleBreak);
            WhatsNewLog.Add(v1247);

            // Five items.
            string v1246 = ("Version 1.2.4.6 [6/20/2024]:" + SingleBreak + "[Purchase Manager] Resolved an issue where the application was not always reading the Points Setting from the database and thus not revealing the points for some users."
                            + DoubleBreak + "[Manage Purchase Requests] Allowing access to the Match FreightEst to Freight final functionality. For authorized users, this button looks like a small car and is located below the Reject and Cancel buttons. This allows users to remove distributor notifications on orders where the Freight Estimate is zero and the Freight Final is greater than zero and the status is not Pending Freight."
                            + DoubleBreak + "[Purchase Manager] [Internal] It is now possible for Quavivan Internal users with permission to access Purchase Manager to view Pending Freight Approval content. If simulating a rep, the Freight Approval Window will show any purchases for the selected rep that require Freight approval."
                            + DoubleBreak + "[Purchase Manager] Updated the Pending Freight Approval window to not show Purchases that have already shipped or whos status is not Pending Freight."
                            + DoubleBreak + "[Purchase Manager] [Internal] It is now possible for Quavivan Internal users with permission to access Purchase Manager to view Pending Part Approval content. If simulating a rep, the Part Approval Window will show any purchases for the selected rep that require Part approval."
                            + DoubleBreak);
            WhatsNewLog.Add(v1246);

            // Nine items, the most in the 1.2.4.x entries.
            string v1245 = ("Version 1.2.4.5 [6/04/2024]:" + SingleBreak + "[Purchase Manager] Sorted the Customers, and Installers drop-down contents."
                            + DoubleBreak + "[Purchase Manager][Internal] Sorted the Distributors and Distributor Contacts in their respective Drop-downs."
                            + DoubleBreak + "[Purchase Manager] Updated the contents of the Submit Button so that if the user has not populated the Delivery Address Tab and there are items in the form, the contents of the Submit button will show 'Submit Pending Freight' instead of just 'Submit Purchase'."
                            + DoubleBreak + "[Purchase Manager] Updated the Freight and Refresh Freight buttons to always CreatePurchaseSummary after calculating freight."
                            + DoubleBreak + "[Purchase Manager] Eliminated redundant pricing sql queries, decreasing the chance of a bad database read. The program will now only repeat the data load if the pricing is not loaded after a price check."
                            + DoubleBreak + "[Purchase Manager] Updated the GetPricing function to make sure that the pricing data is available before pricing anything. If the pricing data is not available, the program will prompt the user to re-download the data until it succeeds. If the pricing data is not available, the program will not allow a purchase to submit to Quavivan."
                            + DoubleBreak + "Removed functions that required admin rights to; check O/S lock state and permissions, analyzed files to determine what process may be locking them."
                            + DoubleBreak + "Modified the Run function to remove Admin rights requirement for Elevated or Shell access."
                            + DoubleBreak + "Updated the [Add Quoted Parts] button so that if the user updated the Delivery state prior to clicking on the button, that it will now process the PQ# properly. Before this change, if a user updated the delivery state first and then clicked on the [Add Quoted Parts] button, the process would fail until the user cleared the delivery address."
                            + DoubleBreak);
            WhatsNewLog.Add(v1245);

            // Three items.
            string v1244 = ("Version 1.2.4.4 [5/10/2024]:" + SingleBreak + "Corrected an isssue in the Update Parts interface where new parts added to a Purchase were not recording properly with their assigned color. The Save function will now assign the partsColor to the part.Color field prior to processing the database update."
                            + DoubleBreak + "Modified the update system and removed the Local Administrator requirement for Purchase Manager."
                            + DoubleBreak + "[Purchase Manager] Added a Delivery State field in the Add Quoted Parts dialog. This should help users who did not remember to fill out the Delivery Tab information before clicking on Add Quoted parts. The Delivery state is required in order to calculate freight for quoted parts."
                            + DoubleBreak);
            WhatsNewLog.Add(v1244);

            // Four items.
            string v1243 = ("Version 1.2.4.3 [4/24/2024]:" + SingleBreak + "Updated the Points calculation to properly factor the quantity of freestanding/swing components to the spent points."
                            + DoubleBreak + "Updated the PDF output system to display the discounts for lineitems without promocodes in purchases with both promo code discounts and non-promocode discounts."
                            + DoubleBreak + "Fixed (visual error) the display of discounts to round off discounts to 3 decimal places instead of only 2."
                            + DoubleBreak + "Removed the EHW correction from the program because it is not always possible to identify what version of PD created the KCD and therefore it should not attempt to correct EHW for KCD files with an unknown PD version. In the previous PM version, it would try to detect the PD version and if the version was not greater than or equal to 1.7.4.7.7, it adjusted the price by removing the assumed old EHW pricing and replacing it with the current EHW pricing. This failed when it could not identify the PD version and it would corrupt the price of KCD files that already had the correct EHW."
                            + DoubleBreak);
            WhatsNewLog.Add(v1243);

            // Three items.
            string v1242 = ("Version 1.2.4.2 [4/24/2024]:" + SingleBreak + "Updated the Points calculation to properly factor the quantity of freestanding/swing components to the spent points."
                            + DoubleBreak + "Updated the PDF output system to display the discounts for lineitems without promocodes in purchases with both promo code discounts and non-promocode discounts."
                            + DoubleBreak + "Fixed (visual error) the display of discounts to round off discounts to 3 decimal places instead of only 2."
                            + DoubleBreak);
            WhatsNewLog.Add(v1242);

            // Two items.
            string v1241 = ("Version 1.2.4.1 [4/12/2024]:" + SingleBreak + "Updated the Promo Code system to be compatible with the Points Sale."
                            + DoubleBreak + "[Quavivan Direct] Created a special rule in the GetDiscount functions which will adjust discounts for PCD back to how they used to be before the discount system was changed to grant discounts on a per item basis."
                            + DoubleBreak);
            WhatsNewLog.Add(v1241);

            // Three items.
            string v1240 = ("Version 1.2.4.0 [4/10/2024]:" + SingleBreak + "Fixed an issue where emails were sending with a large delay due to the recipient information not propogating to the TOList prior to sending."
                            + DoubleBreak + "[Design Services Dashboard] Added the ability for reps to Add Hyper-Links in the Edit feature of the Proposals Dashboard. Reps can now click the [+ Hyperlink] button and submit a URL to cloud storage locations."
                            + DoubleBreak + "Added CC Email correction and backwards compatibility with older CC system."
                            + DoubleBreak);
            WhatsNewLog.Add(v1240);

            // One item. The whole bracketed sentence is literal text, not a tag.
            string v1239 = ("Version 1.2.3.9 [4/10/2024]:" + SingleBreak + "[Update failed to upload properly resulting in an error to the email system]"
                            + DoubleBreak);
                            // The extra indentation has no effect on the result; only the call
                            // order matters.
                            WhatsNewLog.Add(v1239);

            // Five items.
            string v1238 = ("Version 1.2.3.8 [4/09/2024]:" + SingleBreak + "[Purchase Manager] Upgraded the CC Email feature allowing multiple CC Recipients to be tracked per purchase. Users can add users from their own company, manually type in an email address or add a CC recipient out of their address book. Names in the CC Drop-down are now sorted alphabetically by first name (they were unsorted before)."
                            + DoubleBreak + "[Purchase Manager] Added a rep Address Book to be used with the new CC Email Feature. Users can save contacts in their address book and easily add them to their purchase CC List."
                            + DoubleBreak + "[Purchase Manager] Added a Customer drop-down in the Customer Information Tab so that it is easy to store repeat customers. Users can use the drop-down to select a customer and the customer data will automatically populate with the saved customer information."
                            + DoubleBreak + "[Design Services] Resolved an issue in Design Services where loaded or previewed requests did not have the original user's contact information listed."
                            + DoubleBreak + "[Purchasing Dashboard] Resolved an issue with the Purchasing Dashboard Export which was not showing items that were custom and third party. All third party items will now be shown, even if they are both custom and 3rd party."
                            + DoubleBreak);
            WhatsNewLog.Add(v1238);

            // Three items.
            string v1237 = ("Version 1.2.3.7 [4/03/2024]:" + SingleBreak + "Fixed an issue where the discount percentage in the Purchase Summary was not rounding correctly."
                            + DoubleBreak + "Resolved an issue where the pricing was not properly being written to the database."
                            + DoubleBreak + "Resolved a crash issue in the Purchase Review where if the program could not identify the PlayDesigner version, it would return an invalid syntax."
                            + DoubleBreak);
            WhatsNewLog.Add(v1237);

            // Five items. The fourth spans four literal pieces and the fifth spans two; in each,
            // the continuation pieces keep their leading spaces.
            string v1236 = ("Version 1.2.3.6 [4/02/2024]:" + SingleBreak + "Added additional code (RestForm) to the Purchase Manager to be sure to clear all previously loaded data before processing a new transaction."
                            + DoubleBreak + "Updated the Purchase Summary to consolidate multiple entries of the same part number by Designtab."
                            + DoubleBreak + "Updated the Freight Calculator to return 'Call' if the Retail Total (less mounds price and 3rd party price) of the Project exceeds 100,000 less ."
                            + DoubleBreak + "Updated the Promo Code function to allow designated Quavivan staff to create Promo Codes that contain multiple line items w/ discounts instead of just one item and one discount."
                            + " The updated interface now allows Promo Code Administrators to read a KCD file to automatically list all line items for a purchase. Unlike the previous version, Promo Code line items can each have their own discount and"
                            + " when applied by the end-user, all discounts will be applied to all of the corresponding purchase line items. Before, a unique Promo Code had to be assigned to each line item but now, only one Promo Code is needed for an entire purchase."
                            + " Older Promo Codes will still be honored by the system as they are automatically converted in Purchase Manager to the new standard."
                            + DoubleBreak + "[Purchase Manager] Updating the KCD Reader to manage the Extra Hardware count to match the latest calculation matrix in PlayDesigner. If the KCD was created using a version of PlayDesigner older than 1.7.4.7.7E,"
                            + " the Extra Hardware count will be updated to match the current calculation method in PlayDesigner. The retail price of the DesignTab will be re-calculated and the KCD XML will be adjusted automatically."
                            + DoubleBreak);
            WhatsNewLog.Add(v1236);

            // Three items.
            string v1235 = ("Version 1.2.3.5 [3/11/2024]:" + SingleBreak + "Updated all hard-coded references to the old GTP File server. Consolidated all server paths into the PDU class to centralize server pathing and make it easier to change server paths in the future."
                            + DoubleBreak + "Removed access to the SketchCanvas application and the Ray-Tracing application Kerkythea."
                            + DoubleBreak + "Updated internal pathing for local dev-only applications."
                            + DoubleBreak);
            WhatsNewLog.Add(v1235);

            // One item; its second sentence is joined with a leading space.
            string v1234 = ("Version 1.2.3.4 [2/28/2024]:" + SingleBreak + "Fixed an issue where designtabs with border timbers were updating the pricing on the Designtab properly, not updating the Purchase total properly and not printing properly on the PDF."
                            + " The PDF will now only show one lineitem for border timbers instead of showing the component timbers in qty 1 and qty 5 groups just as it appears in the Purchase Summary. All affected orders (1) have been refactored and adjusted at the database level."
                            + DoubleBreak);
            WhatsNewLog.Add(v1234);

            // One item.
            string v1233 = ("Version 1.2.3.3 [2/21/2024]:" + SingleBreak + "Fixed an issue where the border timber count was not reading properly for orders with mixed 5-count border timbers and 1-count border timbers. The BOM qty and Purchase Summary will now reflect this fix."
                            + DoubleBreak);
            WhatsNewLog.Add(v1233);

            // Two items.
            string v1232 = ("Version 1.2.3.2 [2/21/2024]:" + SingleBreak + "Updated Permissions so that the Mounds Freight button was only enabled for users with the ManageFreight Permission."
                            + DoubleBreak + "[Manage Purchase Requests] Added the new Purchase Data Report (Contracts) to the Export Menu which shows the ProjectContract"
                            + DoubleBreak);
            WhatsNewLog.Add(v1232);

            // Two items.
            string v1231 = ("Version 1.2.3.1 [2/08/2024]:" + SingleBreak + "Had to modify the server path of CustSync and ItemsSync and remove access to the Purchasing Data Entry check log."
                            + DoubleBreak + "Changed Permissions for Internal users with ManageDistributorData rights so that it was possible for those users to set Sales and Admin users in the Distributor Contacts function."
                            + DoubleBreak);
            WhatsNewLog.Add(v1231);

            // Nine items. In the seventh, "rules: " ends with a space and the next literal follows
            // with no break, so the rule sentences continue on the same line.
            string v1230 = ("Version 1.2.3.0 [2/06/2024]:" + SingleBreak + "[Manage Purchase Requests] Created a convertor to fix dates by foreign distributors using the data format of 2023-12-1. Previously, the program corrected for 2023/12/1 and did not understand delimitation by dash (-)."
                            + DoubleBreak + "[Manage PlayDesigner Users] Updated the Copy/Paste Permissions function to resolve an issue where the username and UserID of the user whos permissions were to be modified did not copy when the new persmissions were pasted."
                            + DoubleBreak + "[Quavivan Operations] Added a new Mounds Freight Calculator button the main menu. This will allow authorized users to modify the matrix of tables used to calculate freight for all Terrain Effects mounds."
                            + DoubleBreak + "[Quavivan Operations] Added a new AX BOM Data button the main menu. This will allow authorized users to lookup Quavivan BOM data from injected AX data which is currently updated manually."
                            + DoubleBreak + "Removed the Structure/Freestanding/Site Furnishings discount constraint and replaced it with per component discounting. All PlayDesigner components and price items have their own individual discounts and the quote system will honor the discounts per component for structures (displaying the average discount for all components) and all Freestanding and Site Furnishings will display their disount per line item."
                            + DoubleBreak + "Moved a number of settings from the MainWindow to the PDU class which allows functions to access the settings without calling MainWindow."
                            + DoubleBreak + "Updated the Color System with PlayViewer to allow Terrain Effects Mounds to follow the following rules: "
                            + "When a user sets any mound within a component to 'No Turf' or NT, all mounds will be set to NT. If the mounds in a component are already set to NT and the users applies a color to that mound, all mounds will be changed to that color."
                            + " If all mounds are set to a color and the user changes one of the mounds, that mound will change color and the other mound will remain colored as it was."
                            + DoubleBreak + "When a Terrain Effects component with mounds has 'No Turf' mounds, PurchaseManager will change the part number to include -NT. The price will change according to the new part number."
                            + DoubleBreak + "Freight for project with Terrain Effects will be calculated according to the new MoundsFreight table."
                            + DoubleBreak);
            WhatsNewLog.Add(v1230);

            // Three items.
            string v1229 = ("Version 1.2.2.9 [12/19/2023]:" + SingleBreak + "[Purchase Manager] Changed the code responsible for reading and writing the shipping preference so that PlayDesigner correctly records and displays whether the purchaser wants 3rd party items to ship with the purchase or separately."
                            + DoubleBreak + "[Purchase Review] Fixed an issue related to the unfinished Goodwill/Warranty Claim code where the Discount Dictionary was not checking to see if a lineitem had a promocode discount."
                            + DoubleBreak + "Updated the Manage PlayDesigner Users Interface to change the way the user listing populates. Removed Permission buttons for non-Quavivan Users and created a confirmation for any changes made to the Permissions table."
                            + DoubleBreak);
            WhatsNewLog.Add(v1229);

            // Five items; the third includes a continuation sentence.
            string v1228 = ("Version 1.2.2.8 [11/10/2023]:" + SingleBreak + "[Purchase Manager] A User lockout function has been added to allow Quavivan to specify downtime for Purchase Manager. The Administrator can specify what users are affected and when the downtime will be in affect."
                            + DoubleBreak + "[Manage Purchase Requests] The Export button has been renamed to Reports/Exports."
                            + DoubleBreak + "[Reports/Exports] A new report has been added called Third Party Report. This report will indicate the total third-party dollars and non-third party dollar for a given search result."
                            + " Filter and set a date range and run the Third Party Report."
                            + DoubleBreak + "[Proposals/Poster Requests] will no longer store thumbnail image data in the database. Thumbnails are read directly from the KCD file."
                            + DoubleBreak + "[Purchase Manager] Library updates are now silent in Purchase Manager."
                            + DoubleBreak);
            WhatsNewLog.Add(v1228);

            // Three items, each built from several literals joined by spaces.
            string v1227 = ("Version 1.2.2.7 [11/06/2023]:" + SingleBreak + "[Part Request/Quotes] If the distributor rep does not disclose colors when submitting a part request, Order Processing can now designate the colors as To Be Determined (TBD)"
                            + " and return the part quote with pricing and no colors. If the rep does submit colors, the standard part quote with colors will be returned."
                            + DoubleBreak + "[Purchase Manager] Purchase Manager will now read Part Requests which have material colors set by Quavivan to TBD as an empty color setting. This allows Order Processing to"
                            + " return part requests with pricing and without colors. Any part requests sent in without colors would result in the rep having to choose colors when they place their purchase. "
                            + DoubleBreak + "[Fix] Collar counts for R35 collars in nFuse systems will not be modified as PM creates a new KCD to submit to the FTP if there exists in the KCD an R35 Collar count. It will honor the R35 Collar count found in the KCD."
                            + " The previous code would sometimes overestimate the R35 collar counts on older KCD which lacked the proper collar count for r35 on nFuse structures."
                            + " This is because unlike PD, PM cannot determine which collars overlap other collars. This makes PM dependent on the collar counts saved when the KCD is saved in PD."
                            + DoubleBreak);
            WhatsNewLog.Add(v1227);

            // Two items.
            string v1226 = ("Version 1.2.2.6 [11/02/2023]:" + SingleBreak + "[Purchase Manager] Purchase Manager will now update the PlayDesigner library as it loads KCD files just like PlayDesigner."
                            + " It will now check to see if the JPG, XAML 2D and XAML 3D file exists and what revision the component2D file is in the library. If the files are missing or not the same revision as the current model in the ComponentData file,"
                            + " Purchase Mananger will download the library files needed automatically. This makes sure that if the user only uses Purchase Manager and not PlayDesigner, that their library will be up-to-date."
                            + DoubleBreak + "[Manage Purchase Requests] Updated the Purchase Review Hold To warning to wrap the text of the Flag text so that longer flag text will be displayed properly in the warning."
                            + DoubleBreak);
            WhatsNewLog.Add(v1226);

            string v1225 = ("Version 1.2.2.5 [11/01/2023]:" + SingleBreak + "[Purchase Manager] Purchase Manager will now limit the Hold To date to a Quavivan defined number of weeks. The initial limit set is 12 weeks beyond the estimated ship date determined by the current lead times."
                            + " If a purchase is given the est. ship date of 2/24/2024 then the maximum Hold To Date allowed will be 12 weeks (84 days, or 3 months) beyond that time or 5/24/2024."
                            + " This modification applies to the calendar the user clicks on to select the Hold To Date. The Calendar will show a minimum Hold to Date of one week after the Est."
                            + " Ship Date and a maximum Hold to Date of 12 weeks after the Estimated Ship Date.Quavivan will be able to modify the Hold to Date on behalf of the distributor if such a modification is approved in the Order Processing department."
                            + DoubleBreak + "[Manage Purchase Requests] The Manage Globals function has been updated to allow authorized users to change the maximum number of weeks allowed beyond the initial Estimated Ship Date to determine the maximum Hold To Date."
                            + "[Manage Purchase Requests] Updated the Purchase Review so that in the event that a KCD file contains component flags, a window will pop-up after the KCD file loads and displays all of the flags."
                            + " The window will show what DesignTab contains the flag and what specific components are affected by the flags. The window will remind the user that the BOM can contain flagged items, represented by bold text."
                            + " Users can see the flags of bold line items by right clicking the link on the right-most column in the BOM. The Window will also remind the user that they can re-open the Flags window by clicking Help > Show Flags."
                            + DoubleBreak);
            WhatsNewLog.Add(v1225);

            // Three items. The third spans four continuation pieces, each starting with a space.
            string v1224 = ("Version 1.2.2.4 [10/05/2023]:" + SingleBreak + "[Purchase Manager] Updated the validation system to remove the Installer Fax # as a required field."
                            + DoubleBreak + "[Purchase Manager] Fixed an issue where changes to the installer information was not being saved properly because of a type mismatch in the SQL Save function."
                            + DoubleBreak + "[Manage Purchase Requests] Changed the way Adj. Ship Date is modified by the user. Users must now click on the Update Adj. Ship Date (pencil) button"
                            + " next to the Adj. Ship date field to make changes to that field. Changes are saved to the database automatically and an email notification is generated which will"
                            + " display the previous Adj. Ship date in addition to the new Adj. Ship Date. If the Adj. Ship Date was blank initially, the notification will just show an Adj. Ship"
                            + " date and the original estimated ship date."
                            + DoubleBreak);
            WhatsNewLog.Add(v1224);

            // One item.
            string v1223 = ("Version 1.2.2.3 [9/26/2023]:" + SingleBreak + "[Purchase Manager] Updated the way PlayDesigner factors points for purchases to include the collars and hardware into the DesignTab total used to calculate points."
                            + DoubleBreak);
            WhatsNewLog.Add(v1223);

            // One item assembled from four literals.
            string v1222 = ("Version 1.2.2.2 [9/22/2023]:" + SingleBreak + "[Submittal Confirmation PDF Output] I fixed an issue which was causing the Estimated Ship Date to come in improperly"
                            + " in the Submittal Confirmation PDF. SQL Reads blank dates as '1/1/1900 12:00AM' not blank and I was only testing if the AdjShipDate was not blank"
                            + " instead of testing to see that the purchase was a backorder and to only display the Adjusted Ship Date if the field was not truly blank or was"
                            + " set to 1/1/1900 12:00AM."
                            + DoubleBreak);
            WhatsNewLog.Add(v1222);

            // One item.
            string v1221 = ("Version 1.2.2.1 [9/21/2023]:" + SingleBreak + "[Manage Purchase Requests] It is now possible to modify the Adj. Ship Date on Backorders. The Adj. Ship Date field will now be visible when users click on a Backorder. On B/O PDFs, the Estimated Ship Date will be modified to the Adj. Ship Date if the Adj. Ship Date is not blank. The email notification will also show the Adj. Ship Date in addition to the original Est. Ship Date."
                            + DoubleBreak);
            WhatsNewLog.Add(v1221);

            // One item.
            string v1220 = ("Version 1.2.2.0 [9/18/2023]:" + SingleBreak + "[Purchase Manager] Updated the Submittal Points code to fix an issue that occured if users did not spend any of their Points prior to clicking the submit button. Fixed an issue where the SQL Create function for the points system was triggered even if the user did not apply points."
                            + DoubleBreak);
            WhatsNewLog.Add(v1220);

            // One item.
            string v1219 = ("Version 1.2.1.9 [9/8/2023]:" + SingleBreak + "[Purchase Manager] Modified the notification code for changes made to the Adjusted Ship Date so that a BCC notification is sent to purchasing in addition to the distributor."
                            + DoubleBreak);
            WhatsNewLog.Add(v1219);

            string v1218 = ("Version 1.2.1.8 [9/5/2023]:" + SingleBreak + "[Design Services] Updated the hard-coded Design Trello Email address for all Trello card emails to point to Sam's Trello email address instead of Chris's Trello email address."
                            + DoubleBreak);
            WhatsNewLog.Add(v1218);

            // Two items.
            string v1217 = ("Version 1.2.1.7 [8/24/2023]:" + SingleBreak + "[Part Request/Quote] Disabled the 'Warranty Claim' option for all users. All warranty claim functions are intact, only the option was collapsed in the drop-down ComboBox."
                            + DoubleBreak + "[Design Services] Updated the validation system to better display errors or missing user input. The error list will now display exactly which TextBoxes and which ComboBoxes have not been filled out."
                            + DoubleBreak);
            WhatsNewLog.Add(v1217);

            // The \" sequences inside this entry's literals put double quotes into the displayed
            // text; an unescaped quote would end the literal.
            string v1216 = ("Version 1.2.1.6 [8/16/2023]:" + SingleBreak + "[Purchase Maanger - Main] Purchase Manager has been modifed so that a Rep user cannot Open Purchase Manager if PlayDesigner is already open."
                            + " This prevents update and operations issues for reps because the updates cannot function properly if PlayDesigner is running in the background. Quavivan users will still be able to run PM and PD at the same time,"
                            + " however the update issue remains for those users and they are advised to close PD before attempting to run PM updates."
                            + "[Manage Purchase Requests] Updated the interface to show Points on Purchases with applied Points. The Purchase Review will also show the point totals and how they were applied."
                            + DoubleBreak + "[Purchase Manager] Updated the Purchase Manager to work with the Points Promotion, allowing users to \"spend\" points in the Purchase Summary section. If the purchase qualifies for points and the user does not apply points prior to clicking Submit, the program will ask the user if they wish to cancel the submit and apply points."
                            + DoubleBreak + "Updated the Splash and Quavivan Operations graphics with a picture of Lakeside Park and Alex Turner."
                            + DoubleBreak + "The Submittal Confirmation has been modified to make more room for notes and to show the applied points on a qualifying purchase."
                            + DoubleBreak);
                        // The different indentation of this Add has no effect.
                        WhatsNewLog.Add(v1216);

            // Two items.
            string v1215 = ("Version 1.2.1.5 [7/12/2023]:" + SingleBreak + "[Manage Purchase Requests] Updated the Trello notification for Accepted Purchases so that only Purchases with DesignTabs will create a notification."
                            + DoubleBreak + "[Purchase Manager] Updated the Add Parts system to properly check leadtimes for Quote Items and Parts. Changed the condition for downloading the parts and pricing data."
                            + DoubleBreak);
            WhatsNewLog.Add(v1215);

            // One item, with a continuation literal that starts with a space.
            string v1214 = ("Version 1.2.1.4 [7/11/2023]:" + SingleBreak + "[Purchase Manager] Added the ability to process Quote Items within Parts Quotes. Previously, Quote Items could be added to Part Quotes"
                            + " however Purchase Manager had no way of reading the data and gave the user an error message saying that the part number(s) could not be found."
                            + DoubleBreak);
            WhatsNewLog.Add(v1214);

            // Three items; the closing DoubleBreak sits on the same line as the last item.
            string v1213 = ("Version 1.2.1.3 [7/10/2023]:" + SingleBreak + "[Purchase Manager] Fixed an issue in the SQL function that saves Purchases so that the ShipDateCount is set to zero on save instead of leaving it as a null. This resolves an issue where Purchase Manager closes when a user attempts to save and then reload a purchase."
                            + DoubleBreak + "[Design Services] [Proposals Dashboard] Added a trigger to the Proposal/Poster Completed Status which generates an Email to the Distributor informing them that their requested Design Services is completed."
                            + DoubleBreak + "[Manage Purchase Requests] Added a trigger to the status so that when a Purchase is Accepted, a notification is sent to the Design Department Trello Sold board informing them that the Purchase is ready for the Design Review." + DoubleBreak);
            WhatsNewLog.Add(v1213);

            // Two items written on fewer source lines; the line layout does not change the
            // resulting string.
            string v1212 = ("Version 1.2.1.2 [7/02/2023]:" + SingleBreak + "[Manage Purchase Requests] Renamed the Cancel Purchase Button to 'Cancel/Archive'."
                            + " The purpose of the Cancel/Archive button is to cancel the purchase and archive it so that the fields in the purchase can be used again by a rep to place a purchase." + DoubleBreak + "[Manage Purchase Requests] Updated the Cancel/Archive Button to log the username of the person who cancelled the purchase in the archive as well as the changelog. " + DoubleBreak);
            WhatsNewLog.Add(v1212);

            // Five items, all on one source line.
            string v1211 = ("Version 1.2.1.1 [6/20/2023]:" + SingleBreak + "[Manage Purchase Requests] [Export Menu] Added a new Purchase Data Report (Full Data). This report is identical to the Purchase Data Report but adds the header fields to the item details on each purchase. " + DoubleBreak + "[Manage Purchase Requests] [Export Menu] [Purchase Data Reports] Increased the report performance by reducing the number of promocode lookups needed." + DoubleBreak + "[Manage PlayDesigner users] Removed the Company Name text box and replaced it with a drop-down combobox. Added All and all company names to the drop-box for easy filtering. Changing the company name auto-filters the results." + DoubleBreak + "[PlayViewer Users] Updated the listing to sort all entries by DateTime in descending order. The most recent users will show first in the list." + DoubleBreak + "[Fix] [Manage Purchase Requests] Fixed an issue where the ShipDateCount was not being read properly in some instances when users attempted to preview a Purchase." + DoubleBreak);
            WhatsNewLog.Add(v1211);

            // Two items.
            string v1210 = ("Version 1.2.1.0 [6/15/2023]:" + SingleBreak + "[PlayViewer] Updated the KCD reader and component2D reader to understand mesh brush colors and how they affect color overrides to align with the new PlayDesigner color inheritance system." + DoubleBreak + "[Purchase Manager] Updated the KCD reader to understand mesh brush colors to align with the new PlayDesigner color inheritance system." + DoubleBreak);
            WhatsNewLog.Add(v1210);

            // One item.
            string v1209 = ("Version 1.2.0.9 [6/13/2023]:" + SingleBreak + "[Purchase Manager] [Settings > Distributor Data Viewer] Gave reps with Admin permissions the ability to make limited changes to Distributor Data. They can add new users and make changes to some company fields affecting Distributor Company and Contact data." + DoubleBreak);
            WhatsNewLog.Add(v1209);

            // Four items.
            string v1208 = ("Version 1.2.0.8 [6/06/2023]:" + SingleBreak + "[Purchasing Dashboard] Users can now check a line item against the AX data entry to verify that a purchase was made and that the appropriate quantity and color was entered into AX by clicking the dark box checkmark button on each lineitem." + DoubleBreak + "Updated the Purchases and Proposals Graphs to show vertical markers to indicate months and enabled users to click on the data points to get specific information on that data point. Previously, only a tooltip was available. Horizontal lines have been added to the Proposals graph to indicate activity levels." + DoubleBreak + "[Proposals Dashboard] Users will no longer be able to change the Distributor Notes on a proposal or poster request if the status is not set to 'Not Started'." + DoubleBreak + "[Proposals Dashboard] Users will no longer be able to trash a proposal or poster request if the status is not set to 'Not Started'. Quavivan users will still be able to trash any proposal or poster request without limit." + DoubleBreak);
            WhatsNewLog.Add(v1208);

            // Seven items on one source line.
            string v1207 = ("Version 1.2.0.7 [5/22/2023]:" + SingleBreak + "[Purchase Manager] Added an internet availability check before allowing some functions within Purchase Manager. Sometimes, users must have a good internet connection to open Purchase Manager, Add DesignTabs, Quote Items and Parts." + DoubleBreak + "[Purchase Mananger] Updated the Settings > Distributor Data Viewer to allow authorized users to not just review their distributor contacts but to add and update contacts, send update company information requests and export a list of contacts." + DoubleBreak + "[Purchase Manager] Added the SubmitDate field to the Purchases Table. This field will track the original submit date of a purchase so that even if the date is modified, we will always retain a record of the original submit date." + DoubleBreak + "[SQL] Updated all Purchase tables to include the SubmitDate field." + DoubleBreak + "[SQL Functions] Updated all Purchase Get, and Create functions to include the Submit Date. The field is only written upon creation of a purchase and cannot be modified." + DoubleBreak + "[Manage Purchase Requests] Updated the TimeStamps function to show the new Submit Date." + DoubleBreak + "[Purchase Manager] Update Purchases Dashboard Load function to load the Installer Information fields when a user loads a purchase from the Dashboard." + DoubleBreak);
            WhatsNewLog.Add(v1207);

            // One item.
            string v1206 = ("Version 1.2.0.6 [4/25/2023]:" + SingleBreak + "[Manage Purchase Requests] The Shipping Company had a blank option at one point and this prevented a crash in the event that no shipping company was selected on save. When this option was removed, a vulnerability in the code was revealed. This has been corrected by checking for unselected shipping company prior to saving changes." + DoubleBreak);
            WhatsNewLog.Add(v1206);

            // One item.
            string v1205 = ("Version 1.2.0.5 [3/30/2023]:" + SingleBreak + "[Purchase Manager] [Parts Request/Quotes] Updated the parts qty system to make sure that part Max Qty. is honored in both Purchase Manager and in the Parts Request System. It is not possible to add multiple parts if the parts have a maximum quantity other than zero." + DoubleBreak);
            WhatsNewLog.Add(v1205);

            // One item.
            string v1204 = ("Version 1.2.0.4 [3/29/2023]:" + SingleBreak + "[DLL] Updated a number of dynamic link libraries to better align with PlayDesigner." + DoubleBreak);
            WhatsNewLog.Add(v1204);

            // Two items.
            string v1203 = ("Version 1.2.0.3 [3/27/2023]:" + SingleBreak + "[Purchasing Manager] All custom items have been eliminated from the listing. This interface will no longer show entries with Custom items. Any entries that only contained custom items have been deleted." + DoubleBreak + "[Manage Purchase Requests] When capturing data for the Purchasing Dashboard, only third-party items will be captured from now on. If a Purchase does not have third-party items, a purchasing entry will not be created." + DoubleBreak);
            WhatsNewLog.Add(v1203);

            // Two items.
            string v1202 = ("Version 1.2.0.2 [3/23/2023]:" + SingleBreak + "[Purchase Manager] Updated the Add Quoted Parts system to improve how the application checks part numbers to ensure that Rubber Designs parts can only be purchased if no DesignTabs are present and if no other non-Rubber Designs parts are present in the order." + DoubleBreak + "[Purchase Manager] It will no longer be possible to add parts from Rubber Designs into Purchase Manager. In order to purchase Rubber Designs products, users must submit a Part Request using the Parts Request/Quote System. When a Part Quote and PQ# is received, users can then click the Add Quoted Item button in the parts tab to add Part Quotes which contain Rubber Designs products and a freight estimate. It will not be possible to create a Purchase with a mixture of Quavivan Products and Rubber Designs products." + DoubleBreak);
            WhatsNewLog.Add(v1202);

            // Five items.
            string v1201 = ("Version 1.2.0.1 [3/16/2023]:" + SingleBreak + "[Purchasing Dashboard] Hooked up the date filter to the search results and eliminted cancelled/rejected purchases from the results." + DoubleBreak + "[Freight Calculator] Increased the Width of the States field when editing the Distributor States in the Group listing." + DoubleBreak + "[Purchasing Dashboard] Fixed the Date filter to properly display purchases within a date range." + DoubleBreak + "[Manage Purchase Requests] [Export Menu] Added the On Dock Report which displays a report of all On Dock status items within a date range with the option to show OD or OD and ODA." + DoubleBreak + "[Manage Purchase Requests] When the status changes to ODA, Purchase Manager will now log the date in the OnDock Timestamp for the On Dock Awaiting Parts Status." + DoubleBreak);
            WhatsNewLog.Add(v1201);

            // Two items.
            string v1200 = ("Version 1.2.0.0 [2/21/2023]:" + SingleBreak + "[Design Services] Updated the validation function to not require the Request Type if the Design Service requested is a Poster Request." + DoubleBreak + "[Purchasing Dashboard] Hooked up the date filter to the search results and eliminted cancelled/rejected purchases from the results." + DoubleBreak);
            WhatsNewLog.Add(v1200);

            // Seven items.
            string v1199 = ("Version 1.1.9.9 [2/20/2023]:" + SingleBreak + "[Design Services] Enabled the Child Capacity and Fall height switches in the Proposal Request form." + DoubleBreak + "[Design Services] Added the Proposal Request Type (Request Type) field to the Proposal and Audit Request forms. These are the current Request Type selections; Original, Revision, Option, Phase." + DoubleBreak + "[Design Services] Moved the Option and Phase fields to the right of the Project Standard field and linked them to the Request Type. When a user selects the Request Type 'Option' the Option field will appear. When the user selects the 'Phase' request type, the Phase field will appear." + DoubleBreak + "[Design Services] Moved the Request switches below the Project Age Range field and removed the description of Value Engineering. The description will now appear when you however over the VE switch." + DoubleBreak + "[Proposals Dashboard] Updated the Edit function to allow Quavivan to modify the Child Capacity and Fall Height switches as well as the new Request Type field." + DoubleBreak + "Updated the database functions to include an extension data structure to capture the Request Type and updated the Read/Write functions to include the child cap and fall height." + DoubleBreak + "[PDF Output] Updated the Proposal Confirmation to include the new fields." + DoubleBreak);
            WhatsNewLog.Add(v1199);

            // One item.
            string v1198 = ("Version 1.1.9.8 [2/08/2023]:" + SingleBreak + "Removed the TerminateAcrobat function since the program no longer automatically opens PDFs after creating them." + DoubleBreak);
            WhatsNewLog.Add(v1198);

            // One item.
            string v1197 = ("Version 1.1.9.7 [1/31/2023]:" + SingleBreak + "Fixed Compiler related permission issues which was preventing access to protected functions." + DoubleBreak);
            WhatsNewLog.Add(v1197);

            // Three items.
            string v1196 = ("Version 1.1.9.6 [1/31/2023]:" + SingleBreak + "[PlayDesigner Permissions] Added Quavivan User permissions for updating the Delivery and Install address for Purchases in the Manage Purchase Requests interface. Only users with permissions to use these features will be allowed to make changes to the Delivery and Install Addresses on submitted Purchases once they are in the system." + DoubleBreak + "[Manage Purchase Requests] Added a permissions check to enable/disable the Delivery Address and Install Address buttons." + DoubleBreak + "[Purchase Dahsboard] Purchase Manager will refresh the status on the purchase every time the user attempts to cancel a purchase. This will prevent the user from cancelling accepted purchases. The email notification system has been updated to make sure to send an email to order processing when a rep cancels a purchase." + DoubleBreak);
            WhatsNewLog.Add(v1196);

            // Two items.
            string v1195 = ("Version 1.1.9.5 [1/16/2023]:" + SingleBreak + "[Manage Purchase Requests] Updated the [Update Parts] interface so that it does not zero the totals after the user saves changes. Before this change, it was calculating the totals only if a surcharge was present." + DoubleBreak + "[Email Composer] Updated the email composer to handle multiple TO, CC and BCC in outgoing emails. Further testing required and a future server-side email listener update is needed." + DoubleBreak);
            WhatsNewLog.Add(v1195);

            // One item.
            string v1194 = ("Version 1.1.9.4 [12/01/2022]:" + SingleBreak + "[Manage Purchase Requests] Fixed an issue where no status was being saved." + DoubleBreak);
            WhatsNewLog.Add(v1194);

            // One item.
            string v1193 = ("Version 1.1.9.3 [12/01/2022]:" + SingleBreak + "[Manage Purchase Requests] Modified the Save so that if the Status is static such as 'Shipped with Backorder', saving will no longer change the status. The only thing that can change the status of a Shipped with Backorder is if the backorder is cancelled." + DoubleBreak);
            WhatsNewLog.Add(v1193);

            // Three items.
            string v1192 = ("Version 1.1.9.2 [11/16/2022]:" + SingleBreak + "[Purchase Mananger] Added an error reporting notification that will report any SQL submit errors to the developer." + DoubleBreak + "[Purchase Mananger] [Purchase Summary] Updated the Purchase Summary to remove the Surcharge column when the Purchasing surcharge is set to zero in the database." + DoubleBreak + "[PDF Output] Removed the Promocode discount display in the Submittal Confirmation PDF detail pages until a better system to specifiy discounts for freestanding items that are broken out into individual line items is created. For the time being, the standard item discount will be displayed for all line items, even the ones with an applied promo-code." + DoubleBreak);
            WhatsNewLog.Add(v1192);

            // One item.
            string v1191 = ("Version 1.1.9.1 [11/14/2022]:" + SingleBreak + "[PDF Functions] Fixed a pagination issue where components with lots of sub-items exceed the page capacity were not being added properly to the page list. Added logic which checks to see if the entry is the last in the list and if it is, the application will add the overflow item to a new page and add the page to the list of pages in the PDF." + DoubleBreak);
            WhatsNewLog.Add(v1191);

            // Three items.
            string v1190 = ("Version 1.1.9.0 [11/08/2022]:" + SingleBreak + "[Manage Purchase Requests] Added entries in the ChangeLog when any user updates the Delivery Address or Install Address." + DoubleBreak + "[Manage Purchase Requests] Changed the behavior of the PDF button inside the Purchase Review. It will now display the legacy Submittal Confirmation to eliminate confusion." + DoubleBreak + "[Fix] [Parts Quotes] Removed the Surcharge notation on Parts Quotes where there is no active surcharge." + DoubleBreak);
            WhatsNewLog.Add(v1190);

            // Three items.
            string v1189 = ("Version 1.1.8.9 [10/19/2022]:" + SingleBreak + "[Purchasing Dashboard] [Export Function] [Internal] Updated the Export to sort by date and display the price of 3rd party items that are not part of a top level component. The columns were also adjusted to make it easier to distinguish the date column and sub-item number column." + DoubleBreak + "[Purchasing Dashboard] [Internal] When Project Names have been renamed, the process which displays which project names changed will now only run once." + DoubleBreak + "Updated the code that opens PDFs. PDFs are now opened using a self-terminating process so that when a PDF viewer is called, it will close the process when the user closes the viewer." + DoubleBreak);
            WhatsNewLog.Add(v1189);

            // Four items.
            string v1188 = ("Version 1.1.8.8 [10/14/2022]:" + SingleBreak + "[Manage Purchase Requests] Added the Contact Email to the Callback function which can be accessed by clicking the button in the lower right which looks light a 1980s telephone receiver." + DoubleBreak + "[Manage Purchase Requests] [Dev Only] Added the ability to roll through all Purchases and create Purchasing Data Entries for any not already in the Purchasing Dashboard." + DoubleBreak + "[Purchasing Dashboard] Fixed an issue which was not marking the component or part as third party under certain circumstances. This change affected the initial creating of the Purchasing Data entry as well as the re-build function in the dashboard and the process function in the Manage Purchasing Requests interface." + DoubleBreak + "[Manage SpecLinks] [Internal] Update the search so that the page number resets to page one on reset or on a fresh search. The rest now clears the description as well as the part number and resets the page number to 1. Pressing enter after entering either the part number or description searches for matches immedietly instead of waiting for the user to click the search button." + DoubleBreak);
            WhatsNewLog.Add(v1188);

            // Eight items on one source line.
            string v1187 = ("Version 1.1.8.7 [10/13/2022]:" + SingleBreak + "[Purchase Manager] Updated the Purchasing Data capture when purchases are submitted to capture 3rd party information for components, parts and quote items in addition to custom items." + DoubleBreak + "[Purchasing Dashboard] Updated the system to check for deleted Purchases and Renamed Projects. On opening the purchasing dashboard, the program will roll through all data and determine which projects have been renamed or deleted. The program will ask to confirm the deletion of line items however project names are automatically renamed." + DoubleBreak + "[Purchasing Dashboard] Expanding line items will now cause the system to lookup parts in the database to pull colors for subitems that are colored for any part which is 3rd party or contains 3rd party sub-components. Pressing the blue color palette button will display all of the colors selected for the sub-items of a part." + DoubleBreak + "[Purchasing Dashboard] Added the ability to review purchases and to list the components for a purchase complete with a highlight system for 3rd party components and custom components." + DoubleBreak + "[Purchasing Dashboard] Added the ability to rebuild purchasing entries in order to scrub the KCD file and rebuild line items. This is especially useful after changes have been made to improve the code since the rebuild will factor all of the new code features." + DoubleBreak + "[SpecLinks] Updated the Manage SpecLinks interface to include a description search and the color coding of descriptions to indicate whether or not a component has attachments." + DoubleBreak + "[Manage Purchase Requests] Updated the Purchasing Data function to capture parts and quote items data for 3rd party items. For Dev Users, a button has been added which allows the creation of Purchasing Data to be written to the database for any purchase. If a record already exists for the purchase, the program will ask the user to confirm the delete and replacement of existing data." + DoubleBreak + "[Manage Purchase Requests] A button has been added which allows Dev Users to set the Freight Estimate to match the Freight Final. This is useful in times when the Freight Final was modified prior to the approval of pending freight." + DoubleBreak);
            WhatsNewLog.Add(v1187);

            // Nine items.
            string v1186 = ("Version 1.1.8.6 [09/28/2022]:" + SingleBreak + "[Proposal Dashboard] Updated the look of the line items to color based on status. Completed status items will be colored green, On Hold will color gray, Tests will color yellow. All other status items will have a transparent background." + DoubleBreak + "[Proposal Dashboard] Optimized the search system to pull from memory instead of the database. The search will only pull from the database on startup and when the user clicks the refresh button. The Database is updated when the user changes the status and when the user saves from the Edit Window." + DoubleBreak + "[Proposal Dashboard] A new button has been added to the line items which looks like a magnifying glass and is under the heading PPR. This button allows users to preview the submitted proposal, poster request or audit request without closing the Dashboard." + DoubleBreak + "[Proposal Dashboard] Fixed an issue where users could not download the Final KCD from the Edit Window due to a bad path. It was looking for the file in the attachments folder instead of the kcdfiles folder. " + DoubleBreak + "[Purchases Dashboard] Optimized the search system to pull from memory instead of the database. The search will only pull from the database on startup and when the user clicks the refresh button." + DoubleBreak + "[Purchases Dashboard] [Edit Window] Changed the way the ReportLines data is updated when the user saves in the edit window. The Edit Window was also widened to accomodate longer filenames. " + DoubleBreak + "[Email Composer] Updated the way the program checks for 3rd part components when creating the accepted notification. Now, even if the HasThirdParty field says no, it will roll through all items to determine if what is in the purchase qualifies as a 3rd party item and display them in the notification." + DoubleBreak + "[Purchase Mananger] Fixed an issue where the part leadtime was not being read properly." + DoubleBreak + "[Manage Purchase Requests] [Export] Updated the Sales Schedule Update report to include a column for PurchaseID in the last column." + DoubleBreak);
            WhatsNewLog.Add(v1186);

            // Nine items. In the last one, a SingleBreak puts the list of permission level values
            // on its own line inside that item.
            string v1185 = ("Version 1.1.8.5 [09/22/2022]:" + SingleBreak + "[Purchase Manager] Fixed a display bug which was showing that the Maintanance Kit Shipping charge had a 100% discount. No discount will be shown for this item." + DoubleBreak + "[Purchase Manager] Quote Items will now generate Purchasing notifications when the Purchase is Accepted." + DoubleBreak + "[Purchase Manager] [Manange Purchase Requests] Quote Items that are not produced by Quavivan will now be listed in the Purchase Acceptance notification sent to Purchasing. The Purchasing Dashboard is now also updated with Quote Items." + DoubleBreak + "[PlayDesigner Permissions] The interface has been updated to include the Manage Purchasing permission and the Preview has been updated to reflect the latest Main Menu changes. Users with Purchase Parts full Permnissions and partial ManagePurchasing permissions can still fully manage Purchasing Data Entry even if they cannot make changes in the Purchasing Dashboard." + DoubleBreak + "[UserInformation] The Manange Purchasing permission has been added to the permissions list in the right hand side of the interface." + DoubleBreak + "[Purchasing Data Entry] When adding a new line item, the default setting for the active dropdown is now yes." + DoubleBreak + "[Quavivan Operations] [Main Menu] The Purchasing Dashboard is now available to any user who has the ManagePurchasing permissions. The Purchasing Dashboard shows all of the third party and custom items included with a Purchase. The vendor part numbers, colors and other information can be displayed by clicking on a purchase. Users with write permissions have the ability to mark purchasing complete on individual items as well as entire purchases. Users can also set the shipping and PO information on lineitems." + DoubleBreak + "[Quavivan Operations] [Main Menu] The Purchasing Data Entry is now available to any user who has the ManagePurchasing permissions." + DoubleBreak + "[PlayDesigner Permissions] Updated the permissions to include permissions for the Purchasing Functions. The SQL Functions were updated to read, create and update permissions for Purchasing. There are three levels of permissions for ManagePurchasing: " + SingleBreak + "1 = Full Access, 2 = Read Only Access, 0 = No access." + DoubleBreak);
            WhatsNewLog.Add(v1185);

            // Seven items. The sixth joins a second literal with a leading space, so its extra
            // sentences stay in one paragraph.
            string v1184 = ("Version 1.1.8.4 [09/19/2022]:" + SingleBreak + "[Proposal Dashboard] The Edit feature in the dashboard (pencil button) has been updated to allow internal users to change the Project Name and to change Proposal or Poster settings. All changes made in the edit feature are logged and the log is accessible at the bottom of the interface by clicking the change log button (to the right of the Trello button). " + DoubleBreak + "Poster Options that can be modified include the Poster Type, Poster Format, Borders/Curbing, FlyThrough, Digideck, and Poster Notes." + DoubleBreak + "Proposal Options include the ADA Compliance, ACAD 2D, ACAD 3D, Value Engineering, Custom Site Plan and Custom Request and Internal Proposal Notes." + DoubleBreak + "[Proposal Dashboard] [Timer Interface] Internal notes and timestamp is now correctly saving changes to the timestamp fields and internal notes." + DoubleBreak + "[Purchase Manager] If the user checks of the box indicating that the maintenance kit must ship separatly, a new Maintenance Kit Address section will appear in the Delivery Address Tab. Users will be prompted to fill out the address for the Maintenance Kit before they can click Submit." + DoubleBreak + "[Manange Purchase Requests] There is a new option in the Update Delivery Address feature which allows users to modify or enter the Maintenance Kit Address for a Purchase. Users must check off the Update Maintenance Kit Address checkbox." + " When users Review Purchases, if the Update Maintenance Kit Address checkbox is enabled, they will be able to see the maintenance kit address in the Delivery Address tab. The Maintenance Kit Address will also be shown in the Submittal Confrmation PDF. If the maintenance kit was not set to ship separatly, the maintenance kit address or field will not appear in the PDF." + DoubleBreak + "[Manange Purchase Requests] [Manage Globals] Updated the Manage Globals to allow users to edit the PriceIncreaseQuoteNote and PriceIncreaseMainNote." + DoubleBreak);
            WhatsNewLog.Add(v1184);

            // Six items.
            string v1183 = ("Version 1.1.8.3 [09/13/2022]:" + SingleBreak + "[Purchase Manager] The project name will now always be read as Upper Case in all areas of the Purchase Manager application." + DoubleBreak + "[Parts Quote] The retail price and estimated surcharge will now appear at the bottom of the Parts Quote. " + DoubleBreak + "[Parts Quote] The Site and Shipping information will now display properly in the Parts Quote PDF. " + DoubleBreak + "[Email Composer] Purchase Manager will now properly display the 3rd party and custom items on emails generated in the Manage Purchase Requests interface. " + DoubleBreak + "[Proposals Dashboard - Export] The Timestamp will now correctly show the date and time instead of showing the date/date time and time." + DoubleBreak + "[Developer Tools] PlayDesigner User Permissions can now be copied and pasted from one user to another in the Manage PlayDesigner Users > Permission Window" + DoubleBreak);
            WhatsNewLog.Add(v1183);

            // From here on, entries are written without the outer parentheses. The parentheses
            // only grouped the concatenation, so the resulting string is the same. Two items.
            string v1182 = "Version 1.1.8.2 [09/01/2022]:" + SingleBreak + "[Purchase Manager] Updated the way that Purchase Manager processes discounts per distributor. The program will now honor the limits of Structure, Freestanding and Site Furnishings distributor discounts and the discount will never exceed the maximum discount. If the individual component discount exceeds the maximum discount for that product type, Purchase Manager will lower the discount to match the appropriate discount for that product type." + DoubleBreak + "[PlayDesigner Pricing] Fixed the Reset button so that it does not cause the search to crash because the Manufacturer drop-down was not being reset to 'All'." + DoubleBreak;
            WhatsNewLog.Add(v1182);

            // Two items.
            string v1181 = "Version 1.1.8.1 [08/00/2022]:" + SingleBreak + "[Freight Request/Quote] Fixed an issue where the Powdercoat surcharge was coming in at 99999 instead of the standard price of 247. This was inflating the price of structures with more than 4 powdercoat colors by 99999." + DoubleBreak + "[Manage Purchase Requests] [Internal] Added a new Report and graph to the Export Menu which allows users to see the total sales per distributor for a given year (specified by the user). The Graph illustrates the sales figures in an easy to read bar graph." + DoubleBreak;
            WhatsNewLog.Add(v1181);

            // Two items.
            string v1180 = "Version 1.1.8.0 [08/22/2022]:" + SingleBreak + "[Manage Purchase Requests] [Update Parts] Fixed an issue where the GUID of the top-level part was being recorded for the subparts and preventing the program from getting the color for subparts. The Subpart color dictionary is now updated with the correct subpart guid and is able to load and save subpart colors correctly." + DoubleBreak + "[Manage Purchase Requests] [Update Parts] Adjusted the length of the color dropdowns to 200 pixels. Users can use the scrollwheel to select a color beyond the visible range." + DoubleBreak;
            WhatsNewLog.Add(v1180);

            // Six items.
            string v1179 = "Version 1.1.7.9 [08/15/2022]:" + SingleBreak + "[Part Quote - Internal] When updating Existing Part Requests, the program will now ask the Quavivan user if they wish to replace the file attachments. The default answer is No. Answering no means that no changes will be made to the file attachments. They will remain as they were when the customer submitted the Part Request. If the user answers Yes, the program will replace all of the file attachments with any new file attachments. Only files that are found on the local system will be uploaded. If there are existing file attachments, they should be saved locally and reinserted fresh in order for them to ulpload properly." + DoubleBreak + "[Purchases Dashboard] Updated the Export button to give users multiple export options. Added the PlayDesigner Users Report to allow reps to see the Computers assigned to Users that are registered for their company." + DoubleBreak + "[Quavivan Operations] The Main Menu has been modified so that the new Purchasing buttons are active or inactive depending on parts data entry permissions and dev permissions for the Purchasing Dashboard. The rights for the Purchasing Dashboard will change in the final release version." + DoubleBreak + "[Purchasing Dashboard] It is now possible to see the colors of the line items in the purchasing dashboard by clicking the color palette button." + DoubleBreak + "[Purchase Manager] Purchae Submittals now create Purchasing Dashboard entries complete with color information." + DoubleBreak + "[Purchase Manager] Corrected an issue where Purchases with entered Freight Quotes were remind the purchaser that the freight amount needed to be approved. The issue was solved by changing the estimated freight to match the freight final as referenced from the Freight Quote. With the Freight Estimate matching the Freight Final, the warning does not persist. Changes were made in PM and the Purchase SQL Create function." + DoubleBreak;
            WhatsNewLog.Add(v1179);

            // Seven items. The last item lists two tools, each placed on its own line by a
            // SingleBreak, and only the closing DoubleBreak ends the entry.
            string v1178 = "Version 1.1.7.8 [08/09/2022]:" + SingleBreak + "Modified the data structure to match changes made recently to PlayDesigner. The PlayDesigner Pricing Interface now includes the ChildCap, Fallheight, FallHeightAdj and ElevHeight fields. The SQL functions have been modified to load, save and update the new data fields." + DoubleBreak + "[Manage Purchase Requests] Purchase Manager will now load the Purchasing Contract field by default making it available in the Purchase Review as well as the Manage Purchase Requests Dashboard. Hovering over a Purchase in the Manage Purchase Requests Dashboard will show the Purchasing Contract (P/C) in the Gray sidebar to the right of PROMOCODES." + DoubleBreak + "Streamlined the email composer code base to prepare for future updates." + DoubleBreak + "Created keep-alive functions for Delivery Address and Install Address SQL Get functions with the Email Composer code which calls for address data." + DoubleBreak + "[Purchase Manager] Updated the Add Quoted Parts system to improve how the application checks part numbers to ensure that UltimateRB parts can only be purchased if no DesignTabs are present and if no other non-UltimateRB parts are present in the order." + DoubleBreak + "Started work on a new Purchasing Dashboard system which will make it easier for the Purchasing department to track the third party purchases to fullfil orders." + DoubleBreak + "Added two new developer tools to the toolbox;" + SingleBreak + "Scrub Purchase FTP (Deletes un-linked Purchase FTP directories and files) " + SingleBreak + "Get Component3D XAML Prefixes From Family (Created a list of prefixes keyed to filenames)" + DoubleBreak;
            WhatsNewLog.Add(v1178);

            // Seven items.
            string v1177 = "Version 1.1.7.7 [07/08/2022]:" + SingleBreak + "[Freight Quotes] Optimized the creation of Freight Quotes and resolved an issue which was causing a lot of stress on the database." + DoubleBreak + "[Freight Quotes] Added a new Freight Quote Info button for all users which displays information about the Freight Request which can be copied by the user." + DoubleBreak + "From this update forward, the notification data will only be read when the program starts instead of every time a notification is generated. Though this will mean a program restart is needed to read notification data, this will great improve database performance but eliminating a lot of table lookups." + DoubleBreak + "Consolidated the Distributor Company and Distributor Contacts loader to one function." + DoubleBreak + "[Purchase Manager] Fixed an issue where the FQ number was not accepted because of a parts mismatch even though the parts order did contain the correct parts." + DoubleBreak + "[Purchase Manager] Added information regarding the missing parts when the FQ number is rejected for parts mismatch." + DoubleBreak + "[Purchase Manager] Fixed an issue where clearing the applied FQ number did not reset the calculated freight properly." + DoubleBreak;
            WhatsNewLog.Add(v1177);

            // Two items.
            string v1176 = "Version 1.1.7.6 [07/05/2022]:" + SingleBreak + "[Freight Quotes] Updated the distributor filter to properly filter quotes by a specific distributor." + DoubleBreak + "Updated the ReplacementLog XML Reader to read the swing substitution data to match PlayDesigner." + DoubleBreak;
            WhatsNewLog.Add(v1176);

            // Five items.
            string v1175 = "Version 1.1.7.5 [07/01/2022]:" + SingleBreak + "[Proposals Dashboard] Updated the ChangeLog to include a time field. Increased the size of the interface to display the new time column." + DoubleBreak + "[Proposals Dashboard] Updated the Proposals/Poster Lookup function to widen the ID field and to allow right-click to transfer the proposal number to the field above for easy lookup of specific projects. The left click works as before." + DoubleBreak + "[Proposals Dashboard] [Export] Updated the export report to show the time/date stamps for proposals and posters." + DoubleBreak + "[Proposals Dashboard] [Edit] Updated the Edit Save Function so that if the Proposal Request or Poster Request status is changed, it will post a Modified Time/Date stamp to the database for either proposals or posters." + DoubleBreak + "[Manage Purchase Requests] Updated the ChangeLog to include a time field in the database. Extended the interface width to include the new column. Minor UI changes to display textboxes on the desired background color where the textboxes are transparent agains the background." + DoubleBreak;
            WhatsNewLog.Add(v1175);

            // Eight items. Here the plus sits at the end of each source line; the string is the
            // same as with a leading plus.
            string v1174 = "Version 1.1.7.4 [06/30/2022]:" + SingleBreak + "[Database] Updated the Proposals tables to include fields for modified date and time for proposals and posters." + DoubleBreak +
                "[Design Services] Protected various interface textboxes from user manipulation by making them read-only and not hitbox visible." + DoubleBreak +
                "[Manage Proposal Requests] [ChangeLog] Protected various interface textboxes from user manipulation by making them read-only and not hitbox visible." + DoubleBreak +
                "[Proposals Dashboard] [Lookup Window] Added a view Changelog button for Quavivan internal users." + DoubleBreak +
                "[Proposals Dashboard] Added a Proposal Changelog to record changes to proposals and poster requests. This will record a timestamp for the initial status change other than 'Not Started' for proposals and posters and any changes in the edit window." + DoubleBreak +
                "[Proposals Dashboard] [Edit Window] Added a view Changelog button for Quavivan internal users." + DoubleBreak +
                "[Proposals Dashboard] [Export] Added the column KCD Total to display the price of the KCD initially uploaded by the distributor for proposal or poster requests." + DoubleBreak +
                "[Manage Purchase Requests] [Exports] Added a discount column for the Purchase Data Report for reports with Components to make life easier for Accounting." + DoubleBreak;
            WhatsNewLog.Add(v1174);

            // One item.
            string v1173 = "Version 1.1.7.3 [06/20/2022]:" + SingleBreak + "[Manage Purchase Requests] Minor Update for the Purchase Reports to remove a carriage return from reports without components and to fix the column orientation of one of the fields." + DoubleBreak;
            WhatsNewLog.Add(v1173);

            // Seven items. In the third, a SingleBreak sets the list of status values on its own
            // line.
            string v1172 = "Version 1.1.7.2 [06/17/2022]:" + SingleBreak + "[Feedback/Bug Report] The Feedback/Bug Report function has been created as a standalone application. The buttons and commands now refer to the external application PCFeedbnack.exe instead of internal functions within all Quavivan Applications." + DoubleBreak +
                "[Feedback/Bug Report] The ListView will now show whether or not feedback was replied to as indicated by [R]." + DoubleBreak +
                "[Feedback/Bug Report] Has been updated to allow the developer to assign each feedback report to a status. The Status selections are limited to the following:" + SingleBreak + "Suggested, In Development, Completed, Rejected." + DoubleBreak +
                "[Design Services] Updated the Design Services Dashboard to include proposal status, an improved edit function, added final KCD and time capture functions." + DoubleBreak +
                "[Design Services] Updated the Design Services data structures and database tables to capture/store additional fields." + DoubleBreak +
                "[Manage Purchase Requests] Fixed a number of issues with the Update Components function." + DoubleBreak +
                "[Manage Purchase Requests] Updated the Purchase Reports to include manufacturer to reports which list components and consolidated the columns to make it easier to total columns." + DoubleBreak;
            WhatsNewLog.Add(v1172);

            string v1171 = "Version 1.1.7.1 [05/23/2022]:" + SingleBreak + "[PlayViewer] Updated the PlayViewer to only load component attachments once. The previous version did not check if the attachment had already been loaded"
                + " and loaded another attachment over the existing one and colored it using the global colors." + DoubleBreak + "[Parts Requests] Fixed an issue where if the ReqReason was set to Other, the program was not properly setting the selectedIndex of the drop-down "
                + "and not showing the custom reason for the request." + DoubleBreak + "[Parts Requests] Fixed an issue where if the contact for a Parts Request had more than one company and more than one contact ID (such as the case with PCD), "
                + "the program was confused and could not show the contact. The program will now check to see if the user has multiple contact numbers and convert the contact ID to match the user. [Manage Purchase Requests] "
                + "Fixed an issue where the attached files could not be deleted properly. The program will now clear and write the entries to the database when the user clicks on the save and exit button." + DoubleBreak;
            WhatsNewLog.Add(v1171);

            // Four items; the third includes a continuation sentence.
            string v1170 = "Version 1.1.7.0 [04/27/2022]:" + SingleBreak + "[Parts Quote] Updated the Check Parts button for internal users to update the pricing on expired part quotes." + DoubleBreak + "[Parts] [Export Btn] Updated the exporter to also export a manufacturer column for each part." + DoubleBreak + "[Email Notifications] Modified two email addresses for some of the notifications."
                + " Modified the subject of the Trello/Design email notification to reflect the Design Service." + DoubleBreak + "[Design Services] Updated the Proposals and Audit/Relock definitions at the top of the form. When the user selects the Audit/Relock, the General Notes are hidden." + DoubleBreak;
            WhatsNewLog.Add(v1170);

            // Six items.
            string v1169 = "Version 1.1.6.9 [04/12/2022]:" + SingleBreak + "[Purchase Manager] Fixed an issue where if the user loaded a saved Purchase with DesignTabs and submitted it for purchase, the saved KCD would be uploaded instead of the newly generated KCD with the correct PurchaseID. The program now renamed the uploaded KCD file if an identical filename exists for a saved Purchase with the same Project Number. This fixes an issue where the Quavivan order processing team could not review the purchase which had a KCD file Purchase ID that did not match the Purchase ID of the purchase." + DoubleBreak + "[Purchases Dashboard] Purchase Manager now correctly only displays the user's own saved Purchases when refreshing the Save Purchases list in the Purchases Dashboard." + DoubleBreak + "[Design Services] A new Design Service has been added, [Audit/Re-Lock]. This new service is for users who wish to submit a KCD for a quick Audit and Re-Lock. No PlayDesigner Output documents or Quote will be generated for this service. The user will simply receive the Audited and Re-locked KCD file." + DoubleBreak + "[Design Services] A new information bar has been created at the top of the Design Services interface to show the user what to expect when the requested Design Service is returned by the Design Department." + DoubleBreak + "[Design Services - PDF Output] The PDF output has been modified so that the correct title is displayed when printing a [Audit/Re-Lock]." + DoubleBreak + "[Proposals Dashboard] The Design Service drop-down has been modified to include the new [Audit/Re-Lock] option." + DoubleBreak;
            WhatsNewLog.Add(v1169);

            // Five items.
            string v1168 = "Version 1.1.6.8 [04/07/2022]:" + SingleBreak + "[Parts Requests/Quotes] Fixed a bug where the validation marks were not being cleared when a PQ was loaded or when the user used the Clear button. " + DoubleBreak + "[Parts Requests/Quotes] Fixed a validation issue which was not saving some changes made by the user to a parts request." + DoubleBreak + "[Parts Requests/Quotes] It is now possible to lookup projects with an apostrophe in the name without crashing the program." + DoubleBreak + "[Parts Requests/Quotes] The SQL database has been updated to include an ExistingPG field to record true or false, whether or not the request is for an existing Playground purchase." + DoubleBreak + "[Main Menu - Internal Users Only] Minor updat to the main menu so that button highlight colors are more apparent when users however over some of the buttons." + DoubleBreak;
            WhatsNewLog.Add(v1168);

            // Four items.
            string v1167 = "Version 1.1.6.7 [03/31/2022]:" + SingleBreak + "[Freight Requests/Quotes] Fixed a bug where the pricing of structures with collars was magnified because the program was pricing all collars at 99999 due to a KCD systemtype read error. " + DoubleBreak + "[Freight Requests/Quotes] Fixed a background color issue for the BOM feature in the Design Tab. The background will now appear as a light gray rather than black. " + DoubleBreak + "[Manage Purchase Requests - Export] The Purchases Graph has been updated to show the purchase amounts as well as the purchases count graphically." + DoubleBreak + "[Purchase Review] PurchaseManager will now lookup surcharges for inactive parts when loading the data for the Purchase Review. If the part has not been deleted and is inactive, the surcharge percent will be recovered and applied to the purchase Summary." + DoubleBreak;
            WhatsNewLog.Add(v1167);

            string v1166 = "Version 1.1.6.6 [03/30/2022]:" + SingleBreak + "[Manage Purchase Requests] Updated the Button content of the Backorder form so that the Submit Button says Submit Backorder instead of Submit Purchase." + DoubleBreak + "[Purchase Manager] Fixed a problem with the Integrated PlayViewer. Color Overrides were not saving properly after the user added additional color overrides to components that already had overrides. The new system now " +
                "[Quavivan Operations] [Main Menu] The Purchase Parts button has been " + DoubleBreak + "[Purchase Manager] The Color Report has been greatly improved, adding a search/filter function to make it easier to find the colors of specific components/items in the designtab." + DoubleBreak + "[Purchase Manager] Updating the colors using the PlayViewer will now update the color information passed to the ColorReportBtn, updating the color report." + DoubleBreak + "[Purchase Manager] When reading a KCD file, Purchase Manager will now evaluate the R35 collar counts and display R35 collars in the BOM even if the design tab System Type is R5." + DoubleBreak + "[Purchase Manager] When saving the KCD file or uploading the KCD file, Purchase Manager will count the R35 collars and write the number in the KCD if it is not already present." + DoubleBreak;
            WhatsNewLog.Add(v1166);

            // Three items.
            string v1165 = "Version 1.1.6.5 [03/18/2022]:" + SingleBreak + "[Manage Purchase Requests] Updated the Export Menu so that the Maps Export will now show the Product Type in column G." + DoubleBreak + "[Quavivan Operations] [Main Menu] The Purchase Parts button has been renamed to Parts so that there would be no confusion with the new Purchasing Data Entry button." + DoubleBreak + "[Purchasing Data Entry] The Purchase Data Entry interface allows Purchasing to enter top-level part numbers and link them to vendor part numbers which will be displayed in the Purchase Accepted Notification." + DoubleBreak;
            WhatsNewLog.Add(v1165);

            // Five items.
            string v1164 = "Version 1.1.6.4 [03/11/2022]:" + SingleBreak + "[Manage Purchase Requests] The Function used to create the Purchase Summary will now properly calculate the Surcharge for Reviewed Purchases, factoring all of the line item information to determine the surcharge on the fly. In some cases where 3rd party items existed in a reviewed purchase, a fixed surcharge amount was factored based on the global surcharge instead of the itemized surcharge." + DoubleBreak + "[Manage Purchase Requests] Added the Callback button to the left of the Save/Cancel buttons. The icon looks like a classic telephone receiver. This button will open a window with the Contact information of the person who submitted the purchase." + DoubleBreak + "Updated the Splashscreen and Main Menu image with the an image from the 2022 Buyer's Guide." + DoubleBreak + "[Purchase Manager] The SQL Purchase CREATE function will now record the SurchargeAmount of a purchase at the time of submittal." + DoubleBreak + "[Purchase Manager] The SQL PurchaseDetail CREATE function will now record the SurchargeAmount of a purchase detail at the time of submittal." + DoubleBreak;
            WhatsNewLog.Add(v1164);

            // Two items.
            string v1163 = "Version 1.1.6.3 [03/09/2022]:" + SingleBreak + "[Manage Purchase Requests] The program will now check for complete KCD files when Reviewing a Purchase. If the KCD file is not complete or is damaged in any way. It will not be possible to review the Purchase." + DoubleBreak + "[Purchase Manager] It will no longer be possible to add parts from UltimateTB into Purchase Manager. In order to purchase UltimateRB products, users must submit a Part Request using the Parts Request/Quote System. When a Part Quote and PQ# is received, users can then click the Add Quoted Item button in the parts tab to add Part Quotes which contain UltimateRB products and a freight estimate. It will not be possible to create a Purchase with a mixture of Quavivan Products and UltimateRB products." + DoubleBreak;
            WhatsNewLog.Add(v1163);

            // Five items; the fifth starts on the next source line after a trailing plus.
            string v1162 = "Version 1.1.6.2 [03/01/2022]:" + SingleBreak + "[Manage Purchase Requests] The Review Purchase function has been updated to resolve a preview purchase crash bug for orders that contained non-database part numbers such as the Maintenance Kit." + DoubleBreak + "[Purchase Parts] Added the ability to lookup how many times a part has been used in purchases. The new magnifying glass button will produce a list of purchase IDs and Project names where the part was used." + DoubleBreak + "[Purchase Parts] Removed the Materials column from the search list to add space. The Materials still list when the user howevers over the parts or clicks on a part." + DoubleBreak + "[Quote Items - Dev only] Added the ability to lookup how many times a quote item has been used in quotes. This feature is reserved for developers only. More work is needed to refine this lookup to include Preliminary quotes and purchases." + DoubleBreak +
                "[Internal] DesignMgr credentials are no longer hard-coded into the program and are now read from the database. This will allow for better flexibility for team assignments. The new feature also allows multiple people to be assigned Design Manager Permissions." + DoubleBreak;
            WhatsNewLog.Add(v1162);

            // Fourteen items, one per source line, the most in any single entry.
            string v1161 = "Version 1.1.6.1 [02/22/2022]:" + SingleBreak + "[Purchase Manager] Major update to the method used to calculate the surcharges on a purchase. All Purchase Summary line items will now have a calculated surcharge. The total surcharge line item is calculated by adding the individual line item surcharges." + DoubleBreak +
                "[Manage Purchase Requests] Updated the Internal and Customer Notes fields to taller scrollable textboxes which accept and display carriage returns." + DoubleBreak +
                "[Manage PlayDesigner Pricing] Updated the Internal and Customer Notes fields to taller scrollable textboxes which accept and display carriage returns." + DoubleBreak +
                "[Manage PlayDesigner Pricing] Updated the interface to allow users to filter by manufacturer using a drop-down instead of a basic textbox. " + DoubleBreak +
                "[Manage PlayDesigner Pricing] Added the Surcharge field to allow users to enter a custom surcharge per component. It is possible to right-click on the Surcharge field (now shown yellow) to automatically assign the default global surcharge percentage." + DoubleBreak +
                "[Manage PlayDesigner Pricing] Updated the Export feature to show the surcharge column." + DoubleBreak +
                "[Manage Purchase Parts] Updated the interface to allow users to filter by manufacturer. The manufacturer drop-down is also an excellent way to determine if incorrect data entry has occurred by looking at all of the manufacturer entries in the drop down." + DoubleBreak +
                "[Manage Purchase Parts] Added the Surcharge field to allow users to enter a custom surcharge per part." + DoubleBreak +
                "[Manage Purchase Parts] Updated the Export feature to show the surcharge column." + DoubleBreak +
                "[Manage Quote Items] Updated the interface to allow users to filter by manufacturer. " + DoubleBreak +
                "[Manage Quote Items] Added the Surcharge field to allow users to enter a custom surcharge per item." + DoubleBreak +
                "[Manage Quote Items] Updated the Export feature to show the surcharge column." + DoubleBreak +
                "[Freight Requests/Quotes] The expired status has now been implimented for all Freight Requests older than 30 days. It is possible for Logistics to update the Freight Request to restore it back to Active status. Reps will no longer be able to enter a FQ# of an expired FQ into the Purchase Manager." + DoubleBreak +
                "[Part Requests/Quotes] The expired status has now been implimented for all Part Requests older than 30 days. It is possible for Logistics to update the Freight Request to restore it back to Active status. Reps will no longer be able to enter a PQ# of an expired PQ into the Purchase Manager." + DoubleBreak;

            // The blank line before this Add has no effect.
            WhatsNewLog.Add(v1161);

            // One item.
            string v1160 = "Version 1.1.6.0 [02/14/2022]:" + SingleBreak + "[Purchase Manager] Fixed an issue where items flagged as custom engineering items did not get written to the database in the purchase detail table. " + DoubleBreak;

            WhatsNewLog.Add(v1160);

            // One item.
            string v1159 = "Version 1.1.5.9 [02/07/2022]:" + SingleBreak + "[Manage Purchase Requests] Added the new Maps Upload feature to the Export Menu. Only Shipped and Shipped with Backorder purchases will appear in the Maps Upload export." + DoubleBreak;

            WhatsNewLog.Add(v1159);

            // Two items.
            string v1158 = "Version 1.1.5.8 [02/01/2022]:" + SingleBreak + "[Parts Request/Quote] Fixed a major issue with the File attachment system. Restored damage to the database to recover file attachments." + DoubleBreak + "[Freight Requests/Quotes] Fixed a bug that was preventing the Freight Requests to Load from the database due to a flag issue with the Component2D data." + DoubleBreak;

            WhatsNewLog.Add(v1158);

            // Two items.
            string v1157 = "Version 1.1.5.7 [01/27/2022]:" + SingleBreak + "[Email Composer] Some syntax issues within the email composer have been fixed and some recipients have been rerouted to BCC instead of CC." + DoubleBreak + "[Purchase Manager][Manage Purchase Requests] A bug has been fixed from the last update which was causing crashes when Quavivan users attempted to Review Purchases and when users attempted to Add Design Tabs in the Purchase Manager." + DoubleBreak;

            WhatsNewLog.Add(v1157);

            // Five items. Here a DoubleBreak sometimes starts a source line after a trailing plus;
            // concatenation order, not line layout, decides where each break falls.
            string v1156 = "Version 1.1.5.6 [01/26/2022]:" + SingleBreak + "[Manage Purchase Requests - Export] Fixed an issue with the Component Search Report which was preventing the search from rolling through the sub-components properly." +
                " The search has now been updated to search both top level and sub-level part numbers." + DoubleBreak + "[Purchase Review] A fix has been added to read the discount for surcharges to zero instead of empty." +
                " The parts tab will now ignore the surcharge lineitem as it should only be listed in the purchase summary, not the parts tab." + DoubleBreak + "[Freight Quote/Request] Added an export feature to allow search results to be exported in a text-delimited format for import into a spreadsheet." +
                DoubleBreak + "[Parts Quote/Request] Added an export feature to allow search results to be exported in a text-delimited format for import into a spreadsheet." + DoubleBreak + "[Purchase Manager] Added Component Flag recognition to the BOM function and Component2D functions." + DoubleBreak;


            // Appended to WhatsNewLog; this is the last entry added through that member.
            WhatsNewLog.Add(v1156);

            // The oldest entry still added through WhatsNewLog is v1156 above; this one and every
            // entry after it go to _WhatsNewLog. Two items.
            string v1155 = "Version 1.1.5.5 [01/18/2022]:" + SingleBreak + "[Manage Purchase Requests] Updated the Update Parts function so that when the parts are adjusted, the Purchase Totals are also adjusted and a new Surcharge is calculated." + DoubleBreak + "[Design Services] Fixed a validation bug that was having an issue verifying the location of attached files. This has now been resolved and it will be possible to attach files once more to Proposal and Poster requests." + DoubleBreak;

            // From this entry on, strings are added straight to the _WhatsNewLog field instead of
            // through WhatsNewLog. They are built the same way.
            _WhatsNewLog.Add(v1155);

            // Six items. The In-Process and Backlog items each use SingleBreak to set a label line
            // and a status list under it, with no gap between them.
            string v1154 = "Version 1.1.5.4 [01/14/2022]:" + SingleBreak + "[Manage Purchase Requests] Updated the File Attachments button to fix the crash delete button crash bug and the file upload issues." + DoubleBreak + 
                "[Purchase Review] The save button issue in the Attachments tab has been resolved. Special thanks to Jordan Ellis for pointing out the issue." + DoubleBreak + 
                "[Manage Purchases Interface] Added the In-Process filter to the status filters." + SingleBreak +
                "In-Process is a filter which displays the following status types:" + SingleBreak +
                "Accepted, Design Review In-Process, Design Review Complete, Order Review In-Process, Order Review Complete, Released" + DoubleBreak +
                "Reminder: Backlog is a filter which displays the following status types:" + SingleBreak +
                "Accepted, Design Review In-Process, Design Review Complete, Order Review In-Process, Order Review Complete, Released, On-Dock, On-Dock Awaiting Parts" + DoubleBreak +
                "[Manage Purchases Interface - Export] Added the Component Search Report. This report allows users to find all purchases which contain a particular component." +
                " The report is identical to the Purchases Data Report. The user can choose whether to export the components list or not." + DoubleBreak +
                "[Promo Codes Interface] Added a Rep column in the list view to show the disctributor abbreviation." + DoubleBreak;
            _WhatsNewLog.Add(v1154);

            // One item; the second sentence is joined with a leading space.
            string v1153 = "Version 1.1.5.3 [01/12/2022]:" + SingleBreak + "[Attachments] Fixed an issue where the full path of an attachment was not being reported to the program and thus the attachments were failing to upload."
                + " This has now been fixed in Purchases, Proposal and Poster Requests, Parts Requests and Quote Requests." + DoubleBreak;
            _WhatsNewLog.Add(v1153);
            
            // One item.
            string v1152 = "Version 1.1.5.2 [01/12/2022]:" + SingleBreak + "[Freight Calculation] Fixed an issue where Purchase Manager could not properly run the freight calculation of a purchase with a total less than $7000 and contained only parts. The error reported that the object reference was not set to an instance of an object" + DoubleBreak;
            _WhatsNewLog.Add(v1152);

            // Two items.
            string v1151 = "Version 1.1.5.1 [01/10/2022]:" + SingleBreak + "[Notification Settings] Updated the notifications settings data structure and functions to capture and update two Customer Journey names/email addresses. This data is used to send notifications on shipped purchases." + DoubleBreak + "Updated the Purchase Review to account for the Freight when the Project Number starts with PQ and has a freight estimate entered. The Calculate Freight Function will not run if the Project Number starts with PQ." + DoubleBreak;
            _WhatsNewLog.Add(v1151);

            // One item.
            string v1150 = "Version 1.1.5.0 [12/01/2021]:" + SingleBreak + "Updated the minimum lead time for parts to match the Leadtime Set in the Quavivan Operations Interface. If an individual part's leadtime is less than the minimum parts leadtime, the leadtime will increase to the minimum parts leadtime." + DoubleBreak;
            _WhatsNewLog.Add(v1150);

            // Three items.
            string v1149 = "Version 1.1.4.9 [12/01/2021]:" + SingleBreak + "[Feedback / Bug Reporting] An update to the feedback and bug reporting system allows replies, shows more information per feedback and allows admins to update or modify submittals." + DoubleBreak + "[Manage Purchase Requests] Since surcharge amounts are not stored in the purchases table, it is not possible to determine if a purchase contains parts or just a surcharge so the contents listed in the Manage Purchases interface will show a P if the purchase contains either parts or a surcharge." + DoubleBreak +
                "[Manage Purchase Requests] Updated the Save function and the Notification functions so that when orders with 3rd party components or parts are accepted, a BCC notification is sent to purchasing." + DoubleBreak;
            _WhatsNewLog.Add(v1149);

            // Five items.
            string v1148 = "Version 1.1.4.8 [11/24/2021]:" + SingleBreak + "[Manage Purchase Requests] [Customer Journey] Updated the Save function to email IT when the status of an order is changed to Shipped for orders with DesignTabs that cost $7,000 or more. The number of times a ship date is modified is also recorded." + DoubleBreak +
                "[Manage Purchase Requests] When the user clicks on the Ship with Backorder button, the program will set the status of the original purchase to ship.. but after the user submits the backorder, it changes the status of the original purchase to Shipped with Backorder. This will prevent an issue which can occur if the user does not submit the backorder. Without this change, users had no way of switching the status unless they cancelled the purchase." + DoubleBreak +
                "[Manage Purchase Requests] A new button has been added to the left of the save button which will allow users to re-generate notifications based on the status. The status can be temporarily changed, the notification can be generated and then the user can just cancel the changes to restore the original status." + DoubleBreak +
                "[Customer Journey] An Email is generated and sent to two email addresses as designated by IT with specific information about a purchase." + DoubleBreak +
                "[Customer Journey] When the ship date is modified, the ShipDateCount of a purchase is also modified." + DoubleBreak;

            _WhatsNewLog.Add(v1148);

            // Two items.
            string v1147 = "Version 1.1.4.7 [11/16/2021]:" + SingleBreak + "[Purchase Manager] The highest leadtime function has been updated." + DoubleBreak + "[Manage Purchase Requests] [Review Purchase] When reviewing a purchase, the custom items dialog is now hidden by default." + DoubleBreak;
            _WhatsNewLog.Add(v1147);

            // Three items.
            string v1146 = "Version 1.1.4.6 [11/04/2021] NC:" + SingleBreak + "[Purchase Dashboard] Updated the way backorder lineitems look to make them stand out more to the distributors." + DoubleBreak + "[Manage Purchase Requests] [Shipped with Backorder] Updated the interface to show both the Original Purchase Customer Note and the Backorder Note in the same frame. Users no longer have to switch between the notes. Adjusted the instructions to reflect the change." + DoubleBreak + "Added the Feedbacak / Bug Reporting System." + DoubleBreak;
            _WhatsNewLog.Add(v1146);

            // One item.
            string v1145 = "Version 1.1.4.5 [10/27/2021]:" + SingleBreak + "Bug Fixes and general optimization." + DoubleBreak;
            _WhatsNewLog.Add(v1145);

            // Eight items.
            string v1144 = "Version 1.1.4.4 [10/21/2021]:" + SingleBreak + "[Fix] Fixed an issue for rep users with Full Purchase Manager rights where if they closed Design Services, it also closed Purchase Mananger. Now closing Design Services will not close Purchase Manager." + DoubleBreak +
                "[Manage Purchase Requests] The Backorder system is now online. " + DoubleBreak +
                "[Manage Purchase Requests] [Components Button] The Components button will now display awaiting parts or backorder items at the bottom of the list." + DoubleBreak +
                "[On Dock Awaiting Parts] It is no longer possible to change the status of a purchase to On Dock Awaiting Parts in the Manage interface. Users must now click on the On Dock Awaiting parts button and check off which items are being waiting on and then submit the status change. Users can also delete awaiting parts and revert the status to On Dock." + DoubleBreak +
                "[Ship with Backorder] It is no longer possible to change the status of a purchase to Shipped with Backorder in the Manage Purchases interface. Users must now click the Ship with Backorder button and follow the instructions on the page. Like the backorder button, users must select which items in the purchase are on backorder and fill out the est. ship date, BO# and also they must enter the Shipping Company and freight information." + DoubleBreak +
                "[Delete Backorder] Backorder can only be created if you Ship with Backorder. This generates a new backorder which appears as a purchase in the Dashboard and Manage Purchases Interface. Deleting a Backorder resets the status of the Original Purchase to Released and erases the ship date." + DoubleBreak +
                "[Manage Purchase Requests] [Export Menu] The Purchases graph now shows the total retail amount in addition to a transaction count in the tooltip." + DoubleBreak +
                "[Database] Updated Freight Rep Data to breakdown territory per state for each rep in the Freight Group Data." + DoubleBreak;
            _WhatsNewLog.Add(v1144);

            // The first item starts on the line after SingleBreak; the two items are joined the
            // same way as in single-line entries.
            string v1143 = "Version 1.1.4.3 [10/08/2021]:" + SingleBreak +
                "[Manage Purchase Requests] Updated the Manage Surcharges button to Manage Globals. Admins can now update the Surcharge and Pricing Increase data." + DoubleBreak +
                "[Database] Added the GetPriceIncrease function to pull price increase data for use with Quoting in PlayDesigner." + DoubleBreak;
            _WhatsNewLog.Add(v1143);

            // Four items.
            string v1142 = "Version 1.1.4.2 [10/07/2021]:" + SingleBreak +
                "[Specification Links] Enabled the Lines per Page drop-down" + DoubleBreak +
                "[Specification Links] The Lines per Page drop-down now allows the user to select 23, 50, 100, 500, 1000 or all records. If the user selects all, the application will warn the user that loading that many records may take a long time and asks the user if they wish to proceed." + DoubleBreak +
                "[Specification Links] changed the way the application displayed the links in the bottom left. It will now display the total links not just the number of linked PlayDesigner part numbers." + DoubleBreak +
                "[Specification Links] Updated the way line items are numbered in the list." + DoubleBreak;
            _WhatsNewLog.Add(v1142);

            // Three items.
            string v1141 = "Version 1.1.4.1 [10/07/2021]:" + SingleBreak +
                "[Specification Links] Added instructions and updated export functions." + DoubleBreak +
                "[Specification Links] Interface update and optimization w/ search Enter keydown event." + DoubleBreak +
                "[Purchase Manager] Some optimizations, reductions in database lookup through the use of global data reservoirs and added search Enter keydown events for a number of searches through the applicaton." + DoubleBreak;
            _WhatsNewLog.Add(v1141);


            // Four items.
            string v1140 = "Version 1.1.4.0 [10/06/2021]:" + SingleBreak +
                "[Specification Links] Re-write completed to handle multiple specLinks per part number. Search and indexing systems simplified." + DoubleBreak +
                "[Freight Request] Reduced database connections to load freight requests dashboard by globalizing pricing, surcharge and promobox lookup." + DoubleBreak +
                "Removed need for SQLAccess DLL module in Purchase Manager by internalizing all database functions." + DoubleBreak +
                "Updated additional connections to retry and added to the general connection string." + DoubleBreak;
            _WhatsNewLog.Add(v1140);


            // Eight items.
            string v1139 = "Version 1.1.3.9 [10/05/2021]:" + SingleBreak +
                "[Purchase Mananger] Updated database code responsible for downloading contact and distributor information to retry failed connections to database." + DoubleBreak +
                "[Freight Request] Fixed an issue where the Freight Request Dashboard was showing information from all reps instead of the selected Rep. Quavivan users can now search filter the freight requests by any rep." + DoubleBreak +
                "[Freight Request] Reduced the vertical height of the interface to make it easier for users with lower resolution or lower DPI screens to see all of the controls." + DoubleBreak +
                "[Freight Request] Updated database code to retry failed connections to database." + DoubleBreak +
                "[Freight Request] Changed the behavior of the Distributor Company Name Drop-down." + DoubleBreak +
                "[Freight Request] Adjusted the PDF output to properly point to the correct function for pages after page 1." + DoubleBreak +
                "[Freight Request] Adjusted the PDF output to not show the pricing information for Freight Requests." + DoubleBreak +
                "[Freight Request] Added tooltips to all dashboard buttons and change the cancel button from X to C." + DoubleBreak;
            _WhatsNewLog.Add(v1139);

            // One item.
            string v1138 = "Version 1.1.3.8 [9/30/2021]:" + SingleBreak +
                "[Purchase Manager] Fixed an issue where structure components were not saving to the database. As a result of this error, email notifications lacked component data and the components button yielded no results in the Manage Purchases interface." + DoubleBreak;
            _WhatsNewLog.Add(v1138);


            // Three items.
            string v1137 = "Version 1.1.3.7 [9/30/2021]:" + SingleBreak +
                "[Purchase Parts] Added pagination to the interface as well as a category filter. Export reports now honor the category selection. If the category is set to All then the export will export all parts however if the category is set to parts (for example), then only parts will be exported." + DoubleBreak +
                "[Database] Two database tables related to installer information for cancelled and saved purchases have been re-created to fix a field naming issue." + DoubleBreak +
                "[Purchase Manager] Fixed an issue where berms were being priced at 99,999 inflating the structure pricing and lock pricing." + DoubleBreak;
            _WhatsNewLog.Add(v1137);

            // Three items.
            string v1136 = "Version 1.1.3.6 [9/30/2021]:" + SingleBreak +
                "[Purchase Parts] Fixed an issue where the leadtime database read function was returning null because numeric leadtimes were not recognized as valid lead times." + DoubleBreak +
                "[Purchase Parts] Fixed an alignment issue with the sub-item labels and hid the subitem price fields." + DoubleBreak +
                "[Manage Purchase Requests - Internal] Changed the name of the button for the Submittal Confirmation from Submittal PDF to Original Submittal. This more accurately describes the function of the button since the button displays the historic PDF created at the time the rep submitted the purchase. The Submittal Confirmation created using the Review Purchase Interface reflects either an original or revised KCD. The user now has the ability to review either the original KCD [0] or a revision [>0] when they review a purchase which has DesignTabs. " + DoubleBreak;
            _WhatsNewLog.Add(v1136);


            // Seven items.
            string v1135 = "Version 1.1.3.5 [9/29/2021]:" + SingleBreak +
                "Updated the SQL GET functions to retry if the initial connection to the database server fails. Vital SQL GET functions will connect to the server on a loop until a good connection is achieved." + DoubleBreak +
                "[Manage Purchase Requests - Internal] Fixed an error which caused the [Release Purchases] and [Update Shipping Status] functions to filter the wrong set of records. (Thanks for reporting this Robin!)" + DoubleBreak +
                "[Manage Purchase Requests] Updated the way content is displayed. Purchases with surcharges only are no longer marked as having parts in the list." + DoubleBreak +
                "[Manage Purchase Requests] Added the backorder function to the developer version and proceeding with final testing." + DoubleBreak +
                "[Database Functions] Updated the update functions to use new parameter based update code to prevent data injection." + DoubleBreak +
                "[Proposals Dashboard Lookup Function] Updated the Graph to overlay Proposal Requests [Red] and Poster Requests [Blue]." + DoubleBreak +
                "[Notifications - Internal] Updated the notifications interface and database code." + DoubleBreak;
            _WhatsNewLog.Add(v1135);


            // Three items.
            string v1134 = "Version 1.1.3.4 [9/20/2021]:" + SingleBreak +
                "[Fix] Fixed a data issue which was preventing the purchase manager from properly reading from the database." + DoubleBreak +
                "[Purchase Mananger - Installers] It is now possible to delete Installer from the Edit Installers interface in Purchase Manager." + DoubleBreak +
                "[Internal] Changing the distributor selection now clears the installer fields and populates the installers drop-down for the selected Distributor." + DoubleBreak;
            _WhatsNewLog.Add(v1134);


            // One item.
            string v1133 = "Version 1.1.3.3 [9/14/2021]:" + SingleBreak +
                "[Internal Fix] The Review Purchase was not properly loading the extended information about a purchase. Install, Installer, and Delivery information was not loading due to some bad logic pertaining to the unfinished backorder functions. The logic has now been corrected to ensure proper data load." + DoubleBreak;
            _WhatsNewLog.Add(v1133);


            // Three items.
            string v1132 = "Version 1.1.3.2 [9/13/2021]:" + SingleBreak +
                "[Purchase Manager] Updated the leadtime function to reduce the leadtime to the Quavivan Part leadtime days when do designtabs are present in a purchase." + DoubleBreak +
                "[Purchases Dashboard] Updated the gray sidebar to display Customer Notes instead of the General/Project Notes is the Customer Note is filled out. If the Customer Note is blank, the Project Notes will display instead. The Customer Notes highlight in yellow if the string is not empty and the font size increases. The Purchase info button now displays both the General/Project Notes and the Customer Notes and glows yellow only if the Customer Notes are not blank." + DoubleBreak +
                "Changed the timeout duration for SQL connections." + DoubleBreak;
            _WhatsNewLog.Add(v1132);

            // Four items.
            string v1131 = "Version 1.1.3.1 [9/01/2021]:" + SingleBreak +
                "[Purchase Manager] Added the new Freight Request and Freight Request automation buttons to the top right of the Purchase Manager GUI. The Freight Request button opens the Freight Request interface and lets users either load/view Freight Requests or Quotes or can be used to create a new Freight Request." + DoubleBreak +
                "The Freight Request Automation button is the gray button to the right of the Freight Request button, creates a freight request based on what is populated in the Purchase. Any Project and Shipping Information, parts or DesignTabs loaded in the purchase will transfer to the Freight Request." + DoubleBreak +
                "[Quavivan Manager] Updated the Parts Request system to store a unique key for every part so that if the same part is added multiple times, the system will not double-up on the subitems for each iteration of the part." + DoubleBreak +
                "[Quavivan Operations] The Freight Request / Quote button is now enabled" + DoubleBreak;
            _WhatsNewLog.Add(v1131);

            // One item.
            string v1130 = "Version 1.1.3.0 [8/02/2021]:" + SingleBreak +
                "[Quavivan Operations] Added the ability to produce Freestanding, Swings and Site Furnishings Points reports. In Ops, click on Reports and click on one of the reports to place the contents into the clipboard." + DoubleBreak;
            _WhatsNewLog.Add(v1130);


            // One item.
            string v1129 = "Version 1.1.2.9 [7/28/2021]:" + SingleBreak +
                "[Purchase Manager] It is no longer possible to auto-calc freight if the shipping destination state is Hawaii. All shipments to Hawaii have to be estimated by the logistics department." + DoubleBreak;
            _WhatsNewLog.Add(v1129);

            // One item.
            string v1128 = "Version 1.1.2.8 [7/08/2021]:" + SingleBreak +
                "[Design Services] If the proposal fails validation or the form getter returns a null, a hard stop has been entered into the code to prevent any sort of upload and database write. If the error log contains errors, Design and the Software Developer are notified via an email notification that a particular proposal has submittal errors." + DoubleBreak;
            _WhatsNewLog.Add(v1128);

            // Two items.
            string v1127 = "Version 1.1.2.7 [7/02/2021]:" + SingleBreak +
                "[Purchase Manager] Fixed a severe flaw in the functionality of the Review Purchase feature in the Purchase Dashboard. The designtab and parts dictionaries are now backed up prior to opening a review and restored when the user closes the review window. Before this was fixed, any purchase in the purchase manager was being replaced by the temporary reviewed project if the user reviewed a purchase using the dashboard while the purchase manager was not empty." + DoubleBreak +
                "[PlayDesigner Pricing] The AddEngTime field has been replaced with the MinLeadTime field and used to determine the minimum leadtime for a given item flagged as custom or needing engineering oversight. The minimum engineering leadtime is only used when the number is higher than the default Quavivan leadtime." + DoubleBreak;
            _WhatsNewLog.Add(v1127);

            // One item.
            string v1126 = "Version 1.1.2.6 [7/01/2021]:" + SingleBreak +
                "[Purchase Manager] Updated the KCD file save code to remove illegal characters from filenames prior to upload and SQL updates. The issue was discovered when a user submitted a purchase with a backslash in the Project Number. The projectnumber was used to generate the filename and the use of an illegal character prevented the upload of the KCD file." + DoubleBreak;
            _WhatsNewLog.Add(v1126);

            // Three items.
            string v1125 = "Version 1.1.2.5 [6/18/2021]:" + SingleBreak +
                "[PlayDesigner Pricing] Updated the interface, data structures and SQL functions to accept a flag system for custom items that require the attention of Engineering post-sale. Prior to this update, the only way to track custom engineering items was to add additional engineering time. With this addition, an item can be flagged without any additional lead time." + DoubleBreak +
                "[Manage Purchase Requests] Updated all export functions to show the Promotion selected on Purchase." + DoubleBreak +
                "[Manage Purchase Requests] Updated the Third-Party and Custom buttons as well as the noification system to show component-level detail for custom and third-party items." + DoubleBreak;
            _WhatsNewLog.Add(v1125);

            // Two items.
            string v1124 = "Version 1.1.2.4 [6/10/2021]:" + SingleBreak +
                "[Design Services] Added the Value Engineering switch and a note on the Design Services form to inform users that they can indicate that they would like a Quavivan Designer to make changes to their design in an effort to save cost etc. This is tracked in the database in the ValueEng field, loads and saves to the form, and appears in the Proposal PDF." + DoubleBreak +
                "[Manage Quote Items] Added an export button to allow users to export the Quote Items in a delimited text format to the clipboard." + DoubleBreak;
            _WhatsNewLog.Add(v1124);

            // Five items.
            string v1123 = "Version 1.1.2.3 [6/09/2021]:" + SingleBreak +
                "[Purchase Manager - Main] Modified the speech functions to ignore exceptions on systems and virtual machines that are not equipped with an audio device." + DoubleBreak +
                "[Design Services] Updated the cancel notification function to also send an email to the design cancelled proposels Trello board." + DoubleBreak +
                "[Design Services] Removed the Proposal Status from the Proposals Dashboard and Edit Proposal interface." + DoubleBreak +
                "[Design Services] Added a note on the Design Services form to inform users that they should indicate in the General Notes if they would like a Quavivan Designer to make changes to their design in an effort to save cost etc." + DoubleBreak +
                "[Proposals Dashboard] Modfiied the SQL function to only load test proposals and poster requests only if the user is a designated developer." + DoubleBreak;
            _WhatsNewLog.Add(v1123);

            // Two items. The second introduces a sub-list whose lines start with three spaces and
            // each end in a SingleBreak. The last sub-line is followed by SingleBreak and then
            // DoubleBreak, so an extra line break comes before the gap.
            string v1122 = "Version 1.1.2.2 [6/08/2021]:" + SingleBreak +
                "[Design Services] Updated the email notification to show the Rep Email address in the Trello emails for Design and Graphics. Added a space between the sender information and the project information for clarity." + DoubleBreak +
                "[Purchases Dashboard] Updated the purchases dashboard with the following:" + SingleBreak +
                "   Review Purchase Button: [Looks like a gray button with a magnifying glass on it]" + SingleBreak +
                "   Allows users to see the historic submitted purchase form." + SingleBreak +
                "   Promotion sidebar information: Shows the selected promotion to applied to purchase." + SingleBreak +
                "   Freight Est./Freight Final Sidebar Fields." + SingleBreak +
                "   Freight Est./Freight Final Purchase Report Fields." + SingleBreak +
                "   New gray sidebar Separation lines to improve clarity." + SingleBreak +
                "   Updated the Export to show Promotion, and Shipping Company fields." + SingleBreak + DoubleBreak;

            _WhatsNewLog.Add(v1122);

            string v1121 = "Version 1.1.2.1 [5/28/2021]:" + SingleBreak +
                "[Purchase Manager] Updated the components SQL functions to export the component information in Json." + DoubleBreak +
                "[Purchase Manager] Rolled through all legacy purchases and updated the components information for all in Json format. The pricing was never captured originally so no prices will show for components entered prior to the 5/25 rollout." + DoubleBreak +
                "information in Json." + DoubleBreak;
            _WhatsNewLog.Add(v1121);

            // One item. The continuation line is not indented, which has no effect.
            string v1120 = "Version 1.1.2.0 [5/28/2021]:" + SingleBreak +
            "[Purchase Manager] Added functions to capture component information for purchases for storage in the SQL database. Component information is displayed in the Manage Purchase Requests interface." + DoubleBreak;
            _WhatsNewLog.Add(v1120);

            // Seven items.
            string v1119 = "Version 1.1.1.9 [5/25/2021]:" + SingleBreak +
            "[Manage Purchase Requests] Updated the Review Purchase - Purchase Summary to show the recorded Surcharge Percentange and amount instead of calculating a new Surcharge based on the current Surcharge Percentage." + DoubleBreak +
            "[Part Request / Part Quotes] The Distributor Selection Drop-down is now fully active and will filter the parts requests/quotes by distributor. " + DoubleBreak +
            "[Part Request / Part Quotes] It is now possible to search by Project Name and PR# as well as by date. Internal Users can also filter by distributor." + DoubleBreak +
            "[Purchase Manager] Users will no longer be asked if they wish to update part images when they click the Add Part button, if the images are missing, Purchase Manager will automatically download the images." + DoubleBreak +
            "[Purchase Manager] KCD files created in Purchase Manager will no longer be encrypted." + DoubleBreak +
            "[Part Request / Part Quotes] If Part Images are missing from the Purchase Manager folder, Purchase Manager will automatically download the Part Images and display a download dialog." + DoubleBreak +
            "[Part Request / Part Quotes] Updated the interface so that a Part Quote Date is automatically entered in the form to prevent users from accidentally forgetting to enter the value." + DoubleBreak;
            _WhatsNewLog.Add(v1119);


            // Four items.
            string v1118 = "Version 1.1.1.8 [5/19/2021]:" + SingleBreak +
                "[Manage Purchase Requests] A Promotion field has been added to the gray sidebar indicating any promotion that applies to a purchase. " + DoubleBreak +
                "[Submittal Confirmation PDF] A field has been added to the right of the PO# indicating any promotion applied to a purchase." + DoubleBreak +
                "[Database - Internal] Two new fields have been added to the purchase table, PromoBoxChecked and PromoBoxSelection." + DoubleBreak +
                "[Purchase Manager] Users can now indicate if they wish to apply a promotion to their purchase. A green PromoBox has been added to the Project Properties tab. Users can indicate that they wish to apply a promotion and can select from a list of available promotions. If a user switches on the promotion and does not select a promotion, the purchase validation will fail and the user will be asked to either turn off the promotion or pick a promotion from the list before submitting." + DoubleBreak;
            _WhatsNewLog.Add(v1118);

            // Three items.
            string v1117 = "Version 1.1.1.7 [5/17/2021]:" + SingleBreak +
                "[Manage Purchase Requests] The GUI has been enhanced for a cleaner look and aligned button placement." + DoubleBreak +
                "[Quotes Report] The Quotes report has been refreshed to display the component level data for all qupted line items. The date filter has also been modified to always show the current year in the From/To. It is now possible to sort descending or ascending and the default sort is by date instead of by id." + DoubleBreak +
                "[Purchase Manager] The Submittal Confirmation PDF exporter has been modified to paginate purchase lineitem overflow into subsequent pages." + DoubleBreak;
            _WhatsNewLog.Add(v1117);


            // One item.
            string v1116 = "Version 1.1.1.6 [5/07/2021]:" + SingleBreak +
                "[Purchase Manager] When a user accepts a Pending Freight amount, Purchase Manager recalculates the Est. Ship Date for the order based on the date the freight was accepted. The Final Freight is copied to the Freight field and this makes sure that the rep will not be constantly reminded to accept the freight. The order status is then changed from PFA (Pending Freight Approval) to Pending." + DoubleBreak;
            _WhatsNewLog.Add(v1116);

            // Five items.
            string v1115 = "Version 1.1.1.5 [5/04/2021]:" + SingleBreak +
                "[Purchase Manager] Leadtimes are now calculated on a per distributor basis. Each distributor can have a custom value for the Quavivan Leadtime." + DoubleBreak +
                "[Purchase Dashboard] If the Est. Ship Date is available and there is no Hold To Date and no Adj. Ship Date, display the Est. Ship Date." + DoubleBreak +
                "[Purchase Dashboard] If the Est. Ship Date is available and there is a Hold To Date and no Adj. Ship Date, display the Hold To Date. If there is an Adj. Ship date but the Hold To Date is a later date, show the Hold To Date instead of the Adj. Ship Date." + DoubleBreak +
                "[Purchase Dashboard] If the Est. Ship Date is available and there is a Hold To Date but it is less than the Adj. Ship Date and an Adj. Ship Date is available, display the Adj. Ship Date." + DoubleBreak +
                "[Purchase Manager] The datastructure for Distributor Company has been modified to include the QuavivanLeadtime field." + DoubleBreak;
            _WhatsNewLog.Add(v1115);

            // Two items. In the first, each numbered step sits on its own line through
            // SingleBreak, and only the DoubleBreak after the closing sentence ends that item.
            string v1114 = "Version 1.1.1.4 [4/27/2021]:" + SingleBreak +
                "[Manage Purchase Requests - Internal] It is now possible to update the status to Pending Freight if you add a Final Freight prior to clicking the save button." + SingleBreak +
                "Step 1) change the status to Pending Freight" + SingleBreak + "Step 2) Add a Final Freight" + SingleBreak +
                "Step 3) Click Save." + SingleBreak +
                "A Freight Update Notification will be sent to the customer so that they can approve the new Final Freight. Quavivan users MUST use the Proposals Dashboard in Purchase Manager to approve the freight on behalf of reps. " + DoubleBreak +
                "[Design Services] A bug was fixed that was allowing users to save the Design Service as Design Services instead of Proposal Request or Poster Request." + DoubleBreak;
            _WhatsNewLog.Add(v1114);

            // Three items.
            string v1113 = "Version 1.1.1.3 [4/23/2021]:" + SingleBreak +
                "[Email Composer] An email issue was corrected which was causing the email to fail to send a confirmation notification to the user and a warning to be displayed for some users that the recipient data for To, CC or BCC was incorrect. " + DoubleBreak +
                "[Design Services - Internal] The default contact selection index lookup was not linking the contact ID of the PlayDesigner User with the ID of the Contact." + DoubleBreak +
                "[Parts Quote Request] A help menu has been added with an option to run the Quavivan Teamviewer." + DoubleBreak;
            _WhatsNewLog.Add(v1113);

            // Two items.
            string v1112 = "Version 1.1.1.2 [4/23/2021]:" + SingleBreak +
                "[Email Composer] Updated the email composer so that it is not possible to send an email which contains multiple recipients for TO, CC and BCC. The program will not send email if there are multiple email recipients in these fields because the program does not parse the users and therefore attempts to send the email to the combined email addresses which is invalid email formatting." + DoubleBreak +
                "Quavivan Users will not be able to use the CC dropdown in Purchase Manager until the email system has been revised because internal purchases are hard-coded to automatically send a carbon copy of the purchase to Jordan Ellis and an additional CC recipient was causing serious problems for the email server." + DoubleBreak;
            _WhatsNewLog.Add(v1112);

            // Seven items.
            string v1111 = "Version 1.1.1.1 [4/15/2021]:" + SingleBreak +
                "[Manage Purchase Requests - Internal] Updated the Exporter to include the new Surcharge Field and Shipping Company Field." + DoubleBreak +
                "[Manage Purchase Requests - Internal] Fixed a GUI issue which was displaying the Shipping Adjustment interface instead of purchase data." + DoubleBreak +
                "[Manage Purchase Requests - Internal] Updated the Manage Surcharge interface to include a separate surcharge percent for Quotes." + DoubleBreak +
                "[Purchase Manager] Change Purchase database functions to load and save the current surcharge with the purchase data. " + DoubleBreak +
                "[Purchase Manager - Purchases Dashboard] Updated the interface to show the ship date for purchases with the status of shipped." + DoubleBreak +
                "[Parts Request / Parts Quote] Added the Unknown option at the top of the Year purchased drop-down." + DoubleBreak +
                "[Purchase Manager - Purchases Dashboard] Added the new Purchase Information button so that users can cut an paste data from the information window instead of writing information manually from a visual inspection of the gray side bar." + DoubleBreak;
            _WhatsNewLog.Add(v1111);

            // Five items. In the last one, a SingleBreak puts the second button description on its
            // own line inside the same item.
            string v1110 = "Version 1.1.1.0 [4/07/2021]:" + SingleBreak +
                "[Manage Purchase Requests - Internal] Updated the interface to include the Shipping Date field." + DoubleBreak +
                "[Manage Purchase Requests - Internal] When a user saves any changes to a purchase, the changes are now logged into the database. The Purchase ID, Date, Username and specific information on what changed is recorded." + DoubleBreak +
                "[Manage Purchase Requests - Internal] When using the Update Shipping Status button, updating checked items to Shipped or On-Dock will now prompt the user to enter a date to use for the transaction. The default date is today's date, but the user can now change it to any date. Entering an invalid date will cause the system to prompt the user again to enter a valid date. " + DoubleBreak +
                "[Manage Purchase Requests - Internal] Another attempt has been made to (finally) squish the pesky Adj. Ship Date bug. " + DoubleBreak +
                "[Manage Purchase Requests - Internal] The Shipping Status button function has been modified. The button [Show Released Purchases] (default) will display all released purchases and let users On-dock checked items." + SingleBreak + "The button [Show On Dock Purchases] will will display all on-dock purchases and let users Ship checked items." + DoubleBreak;
            _WhatsNewLog.Add(v1110);

            // One item.
            string v1109 = "Version 1.1.0.9 [4/01/2021]:" + SingleBreak +
                "Admin rights will be enforced and required until a solution is found that will allow standard users to have full access to wall PM/DS file related features." + DoubleBreak;
            _WhatsNewLog.Add(v1109);

            // Four items.
            string v1108 = "Version 1.1.0.8 [3/29/2021]:" + SingleBreak +
                "[Manage Promo Codes - Internal] I have modified the search so that it will now search for criteria even if it is not an exact match. Before this change, if you wanted to search for 'Maple Elementary' you had to write it out completely. Now you can search for 'Maple' and this will return all entries that contain that word." + DoubleBreak +
                "[Purchase Manager] The file upload system has been redesigned so that the uploader now creates a copy of the file to upload into memory and uploads the file in memory instead of uploading the file from the source directory. This will allow users to upload files from server location not located on their local computer without error. This affects KCD file uplooads, file attachments etc." + DoubleBreak +
                "[Design Services] The Fly-Through choice of the user will now appear in the Graphics Trello Card created when a Poster Request is submitted. " + DoubleBreak +
                "[Design Services] The file upload system has been redesigned so that the uploader now creates a copy of the file to upload into memory and uploads the file in memory instead of uploading the file from the source directory. This will allow users to upload files from server location not located on their local computer without error." + DoubleBreak;
            _WhatsNewLog.Add(v1108);

            // One item.
            string v1107 = "Version 1.1.0.7 [3/19/2021]:" + SingleBreak +
                "[Purchase Manager] Fixed an issue where orders with Material Surcharges were incorrectly marked as having 3rd party items because the manufacturer for the SURCHARGE item was listed as 'Quavivan Systems' instead of just 'Quavivan'." + DoubleBreak;
            _WhatsNewLog.Add(v1107);

            // Six items.
            string v1106 = "Version 1.1.0.6 [3/18/2021]:" + SingleBreak +
                "[Purchase Manager] Fixed an issue where the Material Surcharge loaded as a part in the parts tab instead of just appearing in the Purchase Summary when the user loads a purchase from the Purchase Dashboard." + DoubleBreak +
                "[Purchase Manager] Purchase Parts will now read and write the new manufacturer field for both parts and quote items. This information will be used to determine which parts in a purchase are third-party items or contain third-party components." + DoubleBreak +
                "{Purchase Review] I have modified the Show 3rd Party Items button so that it will now display parts or quote items if the manufacturer is not Quavivan. Before this change, only Quote items with an asterix in their part number where marked as third-party items." + DoubleBreak +
                "[Manage Purchase Parts] The Manufacturer field is now enabled and visible in the parts listing as well as the edit area in the bottom of the interface. The manufacturer is loaded and saved for use with Purchase Manager to determine if the item is a third-party item or not. If the Manufacturer is set to Quavivan, the item is not seen as a third-party item." + DoubleBreak +
                "[Manage Purchase Requests - Internal] I have modified the save purchase command to ignore Adj. Ship Date changes if the Adj. Ship Date is blank and the previous Adj. Ship Date recorded was also blank or contained 1/1/1900 in SQL." + DoubleBreak +
                "[Email Notifications] I have modified the email notification system to place the custom items list and the 3rd party item list at the bottom of the accepted purchase notification." + DoubleBreak;
            _WhatsNewLog.Add(v1106);

            // Five items. In the third, a SingleBreak puts the quoted note on the line after its
            // lead-in.
            string v1105 = "Version 1.1.0.5 [3/18/2021]:" + SingleBreak +
                "[Manage Purchase Requests] Changed the Review Purchase button so that a Material Surcharge is not shown for orders that were placed outside of the start/end of the Surcharge settings." + DoubleBreak +
                "[Internal] In Purchase Manager, changing the Company Name/Contact will now also change the CC drop-down to show contacts from the selected company instead of contacts from Quavivan." + DoubleBreak +
                "[Design Services] Added a note at the bottom of the window to remind reps of the following:" + SingleBreak +
                "Please note: Design will provide one quote per proposal request. Separate phases and options must be submitted on another request." + DoubleBreak +
                "[Part/Quote Request] Added an email notification to parts requests that are cancelled by Quavivan. Quavivan users can also manually generate a cancel parts request in the Administration tab." + DoubleBreak +
                "[Email Composer] If the CC or BCC entries are cleared, the email composer will no longer send the CC/BCC email out. A much more robust update is incoming to allow additional features. Until then, please only enter one To Name/Email, no more than one CC/BCC Name and Email Address per notification." + DoubleBreak;
            _WhatsNewLog.Add(v1105);

            // Three items.
            string v1104 = "Version 1.1.0.4 [3/09/2021]:" + SingleBreak +
                "[Manage Purchase Requests] Added the new Shipped Purchases Filter. This function will open a window allowing the user to select a month and a year. Clicking submit will change the search and filters in the search to display all of the shipped purchases for the selected month and year." + DoubleBreak +
                "[Manage Purchase Requests] The Search has been updated so that selecting the lines per page or changing the status does not initiate a search. The user must click the search button for the search to trigger. This greatly improves performance in many functions." + DoubleBreak +
                "[Manage Purchase Requests] The Reset has been updated to reset the new date filter fields." + DoubleBreak;
            _WhatsNewLog.Add(v1104);

            // Four items.
            string v1103 = "Version 1.1.0.3 [3/08/2021]:" + SingleBreak +
                "[Manage Purchase Requests] Made sure that the system does not generate an Adj. Ship Date Notification if the Adj. Ship Date is not set to 1/1/1900 which is the default SQL setting when the date is blank." + DoubleBreak +
                "[Manage Purchase Requests] Added a blank Shipper to the Shipping Company Drop-down so that the field can appear clear in the event a mistake was made." + DoubleBreak +
                "[Manage Purchase Requests] When the status is set to a non-Shipped status, the Ship Date will be deleted from the database." + DoubleBreak +
                "[PlayDesigner Pricing] Added a manufacturer search field so that components can be searched by manufacturer." + DoubleBreak;
            _WhatsNewLog.Add(v1103);

            // One item.
            string v1102 = "Version 1.1.0.2 [3/01/2021]:" + SingleBreak +
                "[Design Service] Removed the Child Capacity and Fall Height switches until a more robust solution is programmed." + DoubleBreak;
            _WhatsNewLog.Add(v1102);

            // One item.
            string v1101 = "Version 1.1.0.1 [2/25/2021]:" + SingleBreak +
                "An email server adjustment had to be made to fix outgoing email notification issues." + DoubleBreak;
            _WhatsNewLog.Add(v1101);

            // Seven items.
            string v1100 = "Version 1.1.0.0 [2/23/2021]:" + SingleBreak +
                "Updated the button style in the UserPromptWindow to the new rounded-corner button style." + DoubleBreak +
                "[Design Services] Updated the notification from email address so that emails never fail to have a proper from recipient." + DoubleBreak +
                "[Purchases Dashboard] Dates now correctly showing in the view for users with non-US date/time and corrected in the gray sidebar." + DoubleBreak +
                "[Parts Requests] Corrected an issue where the date was not being recorded or updated properly." + DoubleBreak +
                "[Submittal Confirmation] Canadian territories are now abbreviated so they fit better in the State field. Special thanks to Mr. Carter at Jaltedex for the suggestion." + DoubleBreak +
                "[Parts Requests] ContactID is now properly recorded for Part Req./Quoptes." + DoubleBreak +
                "[Parts Requests] Added the Contact ComboBox drop-down and made it a mandatory field." + DoubleBreak;

            _WhatsNewLog.Add(v1100);

            // Four items.
            string v1099 = "Version 1.0.9.9 [2/22/2021]:" + SingleBreak +
                "[Manage Purchase Requests - Internal] Added a new field, Shipping Company to the blue section. The Shipping Company is selectable from a drop-down and if the desired company is not in the list, users can click the green edit button (looks like a pencil) and this will allow them to add new Shipping Companies or Manage existing ones. This drop-down information is shared with other areas of the program such as the Parts Request System. When the Shipping Company is filled out, it will appear on the Freight Notifications from now on." + DoubleBreak +
                "[Manage Sub-Components] Clicking the green Add Subcomponent [+] button will now clear the ID so that new components can be added without modifying existing sub-components by mistake." + DoubleBreak +
                "[Parts Request Interface] All users can now add existing parts to a Parts Request." + DoubleBreak +
                "[Proposals Dashboard] From now on, all users can see the proposals of all other users within their company." + DoubleBreak;
            _WhatsNewLog.Add(v1099);

            // Two items.
            string v1098 = "Version 1.0.9.8 [2/18/2021]:" + SingleBreak +
                "[Manage Purchase Requests - Internal] Updated the Purchase listing to show the Shipped Date and to allow users to sort and navigate using either the Purchase Date, Est. Ship Date, Hold To Date, Adj. Ship Date or the Actual Ship Date." + DoubleBreak +
                "[Purchases Dashboard] Corrected the display of Est. Ship Date to take into account the new date field type which was causing the system to display blank dates as 1/1/1900." + DoubleBreak;
            _WhatsNewLog.Add(v1098);

            // Five items.
            string v1097 = "Version 1.0.9.7 [2/15/2021]:" + SingleBreak +
                "[Design Services] Protection has been added to the Read-KCD function so that if a KCD read fails, Design Services will not crash and instead display a message indicating that the KCD failed to read and cancel the load." + DoubleBreak +
                "[Manage Purchase Requests - Internal] The email composer has been modified so that the email body scroller is larger and properly displays the vertical scroll bar so that users can easily scroll without having to use the mouse wheel." + DoubleBreak +
                "[Manage Purchase Requests - Internal] The General Notes in the blue section has been renamed to Customer Notes." + DoubleBreak +
                "[Manage Purchase Requests - Internal] Additional space has been alloted for the buttons in the blue section and the TimeStamp button has been moved to the upper right hand corner of the button section." + DoubleBreak +
                "[Manage Purchase Requests - Internal] A Manage Surcharge button has been added for Dev users to manage the Surcharges in PlayDesigner's Quote System and in soon, Purchase Manager." + DoubleBreak;
            _WhatsNewLog.Add(v1097);

            // Three items.
            string v1096 = "Version 1.0.9.6 [2/12/2021]:" + SingleBreak +
                "[Parts Request/Quote - Internal] Modified the Parts Request to enter a date if no date is entered by the user. The Server DateTime is used." + DoubleBreak +
                "[Purchase Manager] The Surface Mount Type and Depth is now stored in the Purchases database when the user submits a purchase with designtabs that are surface-mounted. This Surface Mounting Type/Depth information is loaded in the SQL Get functions and is written in the Purchase Details SQL Create function." + DoubleBreak +
                "[Purchase Manager] The Submittal confirmation will now display the Surface Mount Type and Depth just below the Mounting Type field." + DoubleBreak;
            _WhatsNewLog.Add(v1096);

            // Three items.
            string v1095 = "Version 1.0.9.5 [2/09/2021]:" + SingleBreak +
                "[Manage Purchase Requests - Internal] Fixed a PDF page generator issue which was not properly placing designtab elements and parts elements. This fix should take care of the issue for all Submittal Confirmations." + DoubleBreak +
                "[Update Issue] An update issue for version 1.0.9.4 and all subsequent updates has been resolved. The problem was caused by an omitted dynamic link library. Users who skipped multiple PM updates found themselves unable to open PM. The inclusion of the DLL file in the update executable resolved the problem." + DoubleBreak +
                "[Parts Request/Quote - Internal] The voice messages have been replaced with messageboxes for all users except the dev." + DoubleBreak;
            _WhatsNewLog.Add(v1095);

            // Three items.
            string v1094 = "Version 1.0.9.4 [2/09/2021]:" + SingleBreak +
                "[Parts Request/Quote - Internal] Converted the Freight Quote Carrier text field into a drop-down. Added an edit button so that users can edit/add/delete/Toggle additional carriers." + DoubleBreak +
                "[Parts Request/Quote - Internal] Updated the database to record carrier data in a table so that users share a common list and can make changes to that list. It is not possible to delete entries that are used in records. To delete these, the records must first be changed to a new value." + DoubleBreak +
                "[Parts Request/Quote - Internal] The changing the Quote Amount field will now automatically change the FQ Date." + DoubleBreak;
            _WhatsNewLog.Add(v1094);

            // One item.
            string v1093 = "Version 1.0.9.3 [2/05/2021]:" + SingleBreak +
                "[Design Services Fix] The email headers for Proposal Revision notifications have been modified to fix a minor bug where the Rep Abbreviation and PR# were not populating in the correct positions." + DoubleBreak;
            _WhatsNewLog.Add(v1093);

            // Six items. In the fourth, the legend for the bracketed letters follows on its own
            // line after a SingleBreak.
            string v1092 = "Version 1.0.9.2 [2/04/2021]:" + SingleBreak +
                "[Purchase Manager] Added the ability for reps to review the Distributor Data (company and contact records) for their company. To view the Distributor Data, click on Settings > Distributor Data Viewer." + DoubleBreak +
                "[Design Services] Added the ability for reps to review the Distributor Data (company and contact records) for their company. To view the Distributor Data, click on Help > Distributor Data Viewer." + DoubleBreak +
                "[Design Services] Loading old proposals which had poster requests via the poster button will no longer load with poster information and the setting will be set to false." + DoubleBreak +
                "[Internal - Design Services] When users change the Distributor Notes or Attach new Attachments to a Proposal or Poster Request in the Dashboard, the email notification header has been modified as follows: Proposal Revision [N, A] [ABC] - (PR#3535345) TEST PROPOSAL NAME" + SingleBreak +
                "N = Notes were changed, A = Attachments were changes" + DoubleBreak +
                "[Internal - Parts Request] Email Notification [To] and [CC] Name and email fields can now be edited. There is still a limit of one To and 1 CC recipient. A Company Contacts button has been added at the bottom of the email composer." + DoubleBreak +
                "[Parts Request - Internal] Added a Distributor Data button in the Administration tab and also within the Email Composer/Notification window." + DoubleBreak;
            _WhatsNewLog.Add(v1092);

            // Five items.
            string v1091 = "Version 1.0.9.1 [2/03/2021]:" + SingleBreak +
                "[Internal - Manage Purchase Requests] Added Est. Ship Date, Hold To Date, Adj. Ship Date to the gray Sidebar. Added the Adj. Ship Date to the blue section when a user clicks on a Purchase. Updated the database functions to allow users to save Adj. Ship Date to the database." + DoubleBreak +
                "[Internal - Manage Purchase Requests] The Hold To Date and Adj Ship Date are now visible in the listing. It is possible for users to modify both the Hold To date and the Adj. Ship date. The notifications have been updated to show the Adj. Ship Date in the email body." + DoubleBreak +
                "[Internal - Manage Purchase Requests] Users can click on a purchase and then click on the new TimeStamp button to see all time stamps for a purchase." + DoubleBreak +
                "[Design Services] Changed the Subject Line of the Proposal/Poster Request Edit Notifications to indicate that the user has edited either the Attached Files, Distributor Note or both." + DoubleBreak +
                "[Design Services] The Parts Request button is now fully active for all users." + DoubleBreak;
            _WhatsNewLog.Add(v1091);

            // Three items.
            string v1090 = "Version 1.0.9.0 [2/03/2021]:" + SingleBreak +
                "Adjusted Purchase Manager so that the LockPrice is always converted to the Current Price." + DoubleBreak +
                "Updated the internal code of the PlayViewer to adjust pricing based not on the lock price but on the current price." + DoubleBreak +
                "Fixed a bug in the Purchase Parts interface so that when a new part is created, users will be able to save parts with sub-parts properly." + DoubleBreak;
            _WhatsNewLog.Add(v1090);

            // Four items.
            string v1089 = "Version 1.0.8.9 [1/29/2021]:" + SingleBreak +
                "[Internal] In the Quavivan Operations Main Menu, the [Parts Quote Request] button will become active for users with permission to work on Parts Quotes and Requests." + DoubleBreak +
                "[Parts Requests/Quotes] Added validation for the General Information tab; Existing Playground Question and Reason for Parts are now mandatory fields. If the parts are for an existing playground, Year Ordered and Project Name are also mandatory fields." + DoubleBreak +
                "[Parts Requests/Quotes] If an order is submitted and the Date field is not filled out, the field will be auto-filled with the date the request/quote was submitted." + DoubleBreak +
                "[Parts Requests/Quotes] It is now possible to print to PDF a Parts Request/Quote even if the Project Name is not filled out." + DoubleBreak;
            _WhatsNewLog.Add(v1089);

            // Eleven items.
            string v1088 = "Version 1.0.8.8 [1/28/2021]:" + SingleBreak +
                "Quavivan Users with permission to Process Purchase Requests now have permission to cancel Purchases in the Purchase Manager Purchases Dashboard." + DoubleBreak +
                "Added the Parts Request button to the Design Services and to Purchase Manager for all users." + DoubleBreak +
                "[Internal] Added the Administration Tab to the Parts Request/Quote System." + DoubleBreak +
                "[Design Services - Internal] Added the Lookup and Log Viewer to the Proposals Dashboard. The Lookup allows Quavivan users to lookup a specific proposal request and check if the file upload status for KCD and Attachments. The Lookup also has a search and graphing function which shows daily proposal hits in a line graph." + DoubleBreak +
                "[Proposals Dashboard] Added the Convert to Poster button which looks like a framed image. This will convert any Proposal Request into a Poster Request. The user will be shown a summary including the KCD information. The user can replace the KCD/DesignTab information with a new KCD file or submit the original file if no changes are needed." + DoubleBreak +
                "Updated the Purchase Manager help to include the Parts Request and Design Services buttons." + DoubleBreak +
                "[Internal] Updated the Purchase Accepted notification to include 3rd party and custom item lists to alert purchasing." + DoubleBreak +
                "[Internal - Dev Only] Added the ability to delete purchases using the Manage Purchase Requests Interface." + DoubleBreak +
                "[Parts Quotes] The Parts Quotes interface, PDF generator, pagination functions, SQL database structures, and validation function have been updated. PQ numbers mesh up with the Add Part Quote button in Purchase Manager. All items within a Parts Quote will load in the parts tab in Purchase Manager when the user enters a valid PQ# for their company." + DoubleBreak +
                "[Purchase Parts] Modified the Purchase Parts interface to include a Prefix checker. Clicking on the gray checkmark to the right of the material textbox will now force the program to check if the entered prefix is valid. Invalid prefixes will turn red. This applies to the material in the part and the subpart materials also." + DoubleBreak +
                "[Purchase Parts] Made a number of minor GUI changes to improve column width, fit and finish." + DoubleBreak;
            _WhatsNewLog.Add(v1088);

            // Four items.
            string v1087 = "Version 1.0.8.7 [12/09/2020]:" + SingleBreak +
                "[Purchase Manager] The CSA-Z614-14 has been replaced with CSA-Z614-20." + DoubleBreak +
                "[Design Services] The CSA-Z614-14 has been replaced with CSA-Z614-20." + DoubleBreak +
                "[Design Services] The subject line of the change notifications (cancel, notes and attachment file changes) has been modified to include the PR# and Project Name." + DoubleBreak +
                "[Internal - Purchase Parts] It is now possible to view inactive purchase parts in the list view." + DoubleBreak;
            _WhatsNewLog.Add(v1087);

            // Two items.
            string v1086 = "Version 1.0.8.6 [12/07/2020]:" + SingleBreak +
                "[Parts Quote Request] The new Parts Quote Request interface has been completed and is now in final testing." + DoubleBreak +
                "[Review Purchase] Minor changes to the interface to hide parts buttons that should not have been visible when reviewing a purchase." + DoubleBreak;
            _WhatsNewLog.Add(v1086);

            // One item.
            string v1085 = "Version 1.0.8.5 [12/07/2020]:" + SingleBreak +
                "[Design Services] The email notifications system has been modified to fix a contact record link issue which prevented users from sending notifications to Quavivan in some instances such as when the user cancelled a proposal/poster request." + DoubleBreak;
            _WhatsNewLog.Add(v1085);

            // Five items.
            string v1084 = "Version 1.0.8.4 [12/03/2020]:" + SingleBreak +
                "[Proposals Dashboard - Internal] Right-clicking on a Proposals Dashboard item that is logged into the Proposals.Log will result in the addition of a new feature in the menu called View Log. Clicking View log will display the Submittal log for that line item." + DoubleBreak +
                "[Quavivan Operations] Modified the PlayDesigner menu to consolidate some of the features including the new Proposal Lookup, and the Proposal Log Viewer." + DoubleBreak +
                "[Design Services] Editing a Proposal or Poster Request, i.e. changing the Distributor Notes or Uploading additional File Attachments will now cause the software to send an email notification to the Quavivan Design Department informing them of the changes." + DoubleBreak +
                "[Design Services] When reps make changes to a proposal or cancel it, the Design or Graphics departments are notified. When the Quavivan Design or Graphics departments make changes or cancel a proposal or poster request, the consultant is sent a notification." + DoubleBreak +
                "[Design Services] Cancelling a Proposal or Poster Request will now prompt the software to send an email notification to the Quavivan Design Department." + DoubleBreak;
            _WhatsNewLog.Add(v1084);

            // Six items.
            string v1083 = "Version 1.0.8.3 [11/24/2020]:" + SingleBreak +
                "[Purchase Manager] Updated the Parts tab so that users can now right-click on the +/- buttons on a parts lineitem and manually enter a quantity. If an invalid quantity is entered, the value of 1 is returned. Instructions at the top of the tab inform users of this new feature." + DoubleBreak +
                "[Purchase Manager] The quantity field on parts is no longer limited to 100 or less. The new maximum quantity is 9999." + DoubleBreak +
                "[Purchase Manager] Parts can now have leadtimes of greater than 4 weeks. The Add Parts interface has been updated to read the new parts LeadTime field and now calculates the LeadTimeDays automatically." + DoubleBreak +
                "[Purchase Parts] The Purchase Parts interface has been updated to include the new LeadTime field and now calculates the LeadTimeDays automatically. The interface will save, update and read the new field." + DoubleBreak +
                "[Proposals Dashboard - Internal] Changing the Proposal Status or Poster Status will no longer force a refresh of the dashboard line items. Instead, the change will write to the database and the lineitem will be modified to show the new status. This optimization should improve DB performance for Quavivan users. For admins, deleting a line item no longer forces the dashboard to revert back to page 1. The Dashboard will remain in the current page." + DoubleBreak +
                "[Design Services] The Submit system has been revised to include an error logging system. The entire submit process has been revised to help reduce the number of file upload errors due to file permission issues." + DoubleBreak;

            _WhatsNewLog.Add(v1083);

            // Seven items.
            string v1082 = "Version 1.0.8.2 [11/19/2020]:" + SingleBreak +
                "All timestamps in all aspects of Purchase Manager are now read from the Quavivan Server. This massive change will help users who are in different time zones with different Date/Time settings on their Windows Operating System. It will no longer be necessary to change your Date/Time settings in Windows to run Purchase Manager." + DoubleBreak +
                "[Design Services] The Options Notes field has been removed to eliminate confusing. All previous Options notes have been moved to the general notes section." + DoubleBreak +
                "[Purchase Manager] The lead times and Estimated ship date system has been updated so that only released items are shown as long as the Sales Order number is entered and the status is Released." + DoubleBreak +
                "[Manage Purchase Requests] The Update Shipping Status button has been updated so that only released items are shown as long as the Sales Order number is entered and the status is Released." + DoubleBreak +
                "[Proposals Dashboard] The date filter has been modified to utilize US Time/Date standards regardless of the Windows Time/Date Settings." + DoubleBreak +
                "[Manage Purchase Requests] The date filter has been modified to utilize US Time/Date standards regardless of the Windows Time/Date Settings." + DoubleBreak +
                "[Design Services - Internal] It is now possible for Quavivan internal users to change the status of Proposal Requests and Poster Requests in the Proposals Dashboard without clicking on the edit button." + DoubleBreak;
            _WhatsNewLog.Add(v1082);

            // The suffix in v1081X keeps this local separate from v1081 below. Two locals with the
            // same name in one method would not compile. Four items.
            string v1081X = "Version 1.0.8.1X [11/16/2020]:" + SingleBreak +
                "[Purchases Dashboard] Updated the status filter drop-down to included the status 'Shipped'." + DoubleBreak +
                "[Purchases Dashboard] Added an Export button so that users can export the search results to the clipboard." + DoubleBreak +
                "[Design Services] The Proposals Archive is now visible to the Design Manager." + DoubleBreak +
                "[Design Services] Changed the Date field definition to allow for better date filtering." + DoubleBreak;
            _WhatsNewLog.Add(v1081X);

            // Two items.
            string v1081 = "Version 1.0.8.1 [11/12/2020]:" + SingleBreak +
                "[Design Services] Added a time field to record time for submitted proposals and poster requests. Modified the dashboard to display and sort by the new time field. The Date sort is now linked to the time as well as the date." + DoubleBreak +
                "[Design Services] Added a Project Age Range drop-down in the Design Services Form. Modified the database to load and save the new field. Updated the output document to display the new Project Age Range in the top right hand section. Included the new Project Age Range in the email notifications and error report." + DoubleBreak;
            _WhatsNewLog.Add(v1081);

            // Four items.
            string v1080 = "Version 1.0.8.0 [11/06/2020]:" + SingleBreak +
                "[Design Services - Fix] Loading a Proposal will now fully populate the form including all KCD data. Designlock data is also preserved." + DoubleBreak +
                "[Design Services] The GUI of the Proposal Dashboard has been updated so that the interface is now dedicated to the display of proposal and poster requests. In order to see the details of a line item, right-click on it and select the View Details option." + DoubleBreak +
                "[Design Services] The Right-click option for each line item in the Dashboard allows users to capture data from the line item such as the company name, Proposal Number etc. or to view the details of a proposal or poster request." + DoubleBreak +
                "[Design Services - Internal Only] An Export button has been added to export proposal form data. This feature is in the early stages and will evolve as we discuss the type of output that is required." + DoubleBreak;
            _WhatsNewLog.Add(v1080);

            // One item.
            string v1079 = "Version 1.0.7.9 [11/05/2020]:" + SingleBreak +
                "[Design Services] The second optimization pass for Design Services is now complete and I am happy to report that the performance of the Proposals Dashboard has been greatly increased. The Edit button (pencil) in the Proposals Dashboard will now open 4x quicker than before." + DoubleBreak;
            _WhatsNewLog.Add(v1079);

            // Four items.
            string v1078 = "Version 1.0.7.8 [11/03/2020]:" + SingleBreak +
                "By default, Purchase Manager and Design Services will require Administrative rights on startup. Users of Windows 10 Home Edition all seemed to have issues uploading files whereas users of Windows 10 Professional did not have the same issues. It was observed that if the program was run as administrator, that files uploaded without issue." + DoubleBreak +
                "[Design Services] The error report has been updated to capture more information to help determine the cause of errors." + DoubleBreak +
                "[Parts Quote Request] A Distributor Info tab was added to capture distributor and distributor contact information." + DoubleBreak +
                "[Parts Quote Reqeust] A Validation system has been added to the Parts Quote Request function." + DoubleBreak;
            _WhatsNewLog.Add(v1078);

            // Three items.
            string v1077 = "Version 1.0.7.7 [11/02/2020]:" + SingleBreak +
                "[Design Services] When users Add a KCD file, the program will now read the project properties as well as any output document, underlay or designlock information. If another KCD file is added, the user is asked if they wish to update the Project Properties and output ducment and underlay settings. Answering yes, will replace the underlay and output document (site plan) with the information in the new KCD file." + DoubleBreak +
                "[Design Services] When uploading the KCD file to Quavivan, the Designlock will be updated to reflect the new Project Name. Without this dynamic update, the DesignLock would break because it is not a valid lock if the Project Name of the KCD does not match the Project name of the DesignTabs." + DoubleBreak +
                "[Parts Quote Reqeust] The Parts Quote Request System has been updated and is ready for final testing. It can only be accessed by designated testers at this time." + DoubleBreak;
            _WhatsNewLog.Add(v1077);

            // Seven items.
            string v1076 = "Version 1.0.7.6 [10/29/2020]:" + SingleBreak +
                "[Design Services - Proposals Dashboard] Minor GUI modification to move the Poster header to line up with the column." + DoubleBreak +
                "[Design Services] The W and L in soe of the interface elements have been modified so that they are no longer tabstops." + DoubleBreak +
                "[Design Services] A few tabstops have been added to the Manual Structures tabs so that the structure budget and notes field are now tab stops if more than one strcture is added." + DoubleBreak +
                "[Design Services] Minor changes have been made in the formatting of the Design/Graphics Trello emails." + DoubleBreak +
                "[Design Services] Note fields will now be capped in the PDF so that the text does not appear to overflow beyond the box. Users should be aware that long notes will appear to be cut off in the PDf but will still send fully to Design." + DoubleBreak +
                "[Design Services] The PlayDesigner version used to create a KCD DesignTab is now written to the database." + DoubleBreak +
                "[Design Services] The Error messages in the Submit function are no longer audio only. A messge box now alerts the user." + DoubleBreak;
            _WhatsNewLog.Add(v1076);

            // Four items.
            string v1075 = "Version 1.0.7.5 [10/27/2020]:" + SingleBreak +
                "[Purchase Manager] When users change colors in Purchase Manager by opening a DesignTab using the PlayViewer and they make color changes which alter the pricing, Purchase Manager will adjust the current price to reflect the new color changes. The BOM for the lineitem is automatically refactored and will now reflect the color changes with regards to color surcharges or upcharges. " + DoubleBreak +
                "[Purchase Manager] The User Information tab now shows the program paths for each user. This information should help diagnose issues with submittals." + DoubleBreak +
                "[Design Services] The Submit function has been restructured to first add a proposal record to the database and then upload the KCD and finally upload the attachment files. The final step is to send out email notifications and/or an error report as needed." + DoubleBreak +
                "[Design Services] The User Information tab now shows the program paths for each user. This information should help diagnose issues with submittals." + DoubleBreak;
            _WhatsNewLog.Add(v1075);

            // One item.
            string v1074 = "Version 1.0.7.4 [10/23/2020]:" + SingleBreak +
                "[Design Services] Added a function to copy any KCD the user is trying to add and decrypting the copy instead of the original so that it was not possible for the copy to be locked by any other process." + DoubleBreak;
            _WhatsNewLog.Add(v1074);

            // Nine items. The sixth item holds a numbered list. Each numbered line and each
            // wrapped line indented with five spaces ends in a SingleBreak, and the list item
            // numbered 9 closes with DoubleBreak.
            string v1073 = "Version 1.0.7.3 [10/22/2020]:" + SingleBreak +
                "[Proposals Dashboard] The database search speed has been increased from an average of 10 seconds per page to 3-4 seconds per page." + DoubleBreak +
                "[Internal - Proposals Dashboard] Admins can now view Proposals.Archive records." + DoubleBreak +
                 "[Design Services] The Proposals Dashboard has been updated again to simplify the interface and to make it more obvious when user is asking for the inclusion of a poster." + DoubleBreak +
                "[Design Services] Added the FlyThrough information on the Proposal/Poster PDF." + DoubleBreak +
                "[Design Services] Added Include Child Capacity and Fall Height switches." + DoubleBreak +
                "[Design Services] The Submit function has been modified as follows:" + SingleBreak +
                "1 - The order of operations has changed so that the database write occurs first. " + SingleBreak +
                "     If the database write is successful, the KCD file is generated and uploaded " + SingleBreak +
                "     and all of the attached files are uploaded." + SingleBreak +
                "2 - Much more informative error messages are generated if a submit failure occurs." + SingleBreak +
                "3 - When attempting to delete temp files, the functions will ignore locked files." + SingleBreak +
                "4 - Added a voice message indicating that the attached files are being uploaded." + SingleBreak +
                "5 - KCD files found in the work folder are overwritten before the KCD is uploaded." + SingleBreak +
                "6 - The uploader checks to see if the remote directories already exists before " + SingleBreak +
                "     attempting to create them." + SingleBreak +
                "7 - Only send notifications to Design or Graphics if there are no submit errors." + SingleBreak +
                "8 - The filenames of the attached files are now included in all Trello " + SingleBreak +
                "     notifications and Error Reports. Error Reports also contain the FullPath." + SingleBreak +
                "9 - Send an Error Report to the developer when submit fails." + DoubleBreak +
                "[Manage Purchase Requests] Clicking the Release Purchases button will once again filter by Order Review Completed (ORC). It is expected that when a Purchase that contains parts only is processed and assigned a SO#, that the user must then mark the status as ORC. In order for the status to be changed to ORC, the SO# must be entered prior to saving the ORC Status." + DoubleBreak +
                "[Manage Purchase Requests] Unlocked the Status Drop-down for all users. Saving the Purchase will now apply rules so that if a status change is requested that does not meet requirements, the status will revert back." + DoubleBreak +
                "[Manage Purchase Requests] The data sent to the status notifications has been changed so that the email body contain all of the updated data within the blue section of the Manage Purchase Request interface even if the information is not yet saved to the database." + DoubleBreak;
            _WhatsNewLog.Add(v1073);

            // Four items.
            string v1072 = "Version 1.0.7.2 [10/20/2020]:" + SingleBreak +
                "[Design Services] The Proposals Dashboard has been updated visually and functionally. The KCD/ATT column have been consolidated in the far right. The ATT button now is blue and contains the file count." + DoubleBreak +
                "The PDF Writer has been updated to parse older Proposal/Poster submittals that did not contain Surfacing Type/Depth." + DoubleBreak +
                "[Proposals Dashboard] Creating a Proposal/Poster Request PDF from the Dashboard will output the distributor contact info of the contact who submitted the proposal." + DoubleBreak +
                "The Proposal Attachment File Writer has been updated to always set the initial attachments to VisibleTo All." + DoubleBreak;
            _WhatsNewLog.Add(v1072);

            // One item.
            string v1071 = "Version 1.0.7.1 [10/19/2020]:" + SingleBreak + "A date bug was fixed that was prevented users from submitting purchases." + DoubleBreak;
            _WhatsNewLog.Add(v1071);

            string v1070 = "Version 1.0.7.0 [10/19/2020]:" + SingleBreak +
                "[Design Services] A Force Update command has been added to the help menu. Force update will download and run the latest version of the Designer Services and Purchase Manager and install it. This allows users to easily " + DoubleBreak +
                "[Design Services] Some users with DPI settings higher than 100% were reporting that the Submit button was being cut off on their screen. This was happening when people click the Add KCD commend, the program was setting the minimum height of the window to 971. At 125dpi, the effective resolution of their screen is 1440 x 810 because it is reducing the resolution to make fonts and images appear larger for the user. Since the program was stretching to a minimum height of 971 in stead of 810, it was cutting off the submit button. I have adjusted the program so that the minimum height is not modified when the user clicks on the green Add KCD button." + DoubleBreak +
                "The Purchase Manager validation system has been updated to check the Hold To Date and to make sure that it is always set to greater than or equal to the calculated estimated ship date, even if a user loads an old purchase which has an invalid Hold To Date." + DoubleBreak;
            _WhatsNewLog.Add(v1070);

            // Two items. The first carries a dash list. Each line, and each two-space-indented
            // wrapped line, ends in a SingleBreak, and the list's last line ends in a DoubleBreak.
            string v1069 = "Version 1.0.6.9 [10/19/2020]:" + SingleBreak +
                "[Design Services] The form has been modified as follows:" + SingleBreak +
                " - Surfacing Type from the Project Properties" + SingleBreak +
                " - Option and Phase fields have removed from the Manual Structure Tabs" + SingleBreak +
                " - Option and Phase fields have been added Project Properties" + SingleBreak +
                " - Surfacing Type and Surfacing Depth have been added to the Manual Structure Tabs" + SingleBreak +
                " - To match PlayDesigner, Surfacing Type now affects the contents of the Surfacing " + SingleBreak +
                "   Depth drop-down. A Surfacing Type of None removes the Surfacing Depth drop-down, " + SingleBreak +
                "   Loose Fill shows compressed depth and all other surfacing types show standard depths." + SingleBreak +
                " - The Proposal datastructure has been modified to accommodate the new field changes" + SingleBreak +
                " - The Proposal load and save functions have been modified to read/write the new fields" + SingleBreak +
                " - The Proposal validation function has been modifed to be in-line with the new changes" + SingleBreak +
                " - The Proposal/Poster Request Output document has been modified to show the new fields" + DoubleBreak +
                "[Design Services] The Proposals Dashboard now shows the Surfacing Type/Depth for selected line items. " + DoubleBreak;
            _WhatsNewLog.Add(v1069);

            // Ten items.
            string v1068 = "Version 1.0.6.8 [10/15/2020]:" + SingleBreak +
                "[Design Services] Adjusted the default Window size of Design Services to fit better on HD screens with a default dpi of 125. " + DoubleBreak +
                "[Design Services] The Attachments Tab has been modified to have a small height which makes this tab fit better on computers with lower resolution displays or displays with higher dpi settings." + DoubleBreak +
                "The Attachment count is saved to the database when the user saves any changes in the Edit Proposal interface. This keeps the count accurate and also affects the ATT button in the dashboard." + DoubleBreak +
                "[Manage Purchase Requests] It is no longer possible to set the status to Released, On Dock or Shipped unless a Sales Order Number is provided." + DoubleBreak +
                "[Design Services] The Validation function has been updated so that manual-entry structures with the system type Revolution do not have to have post material." + DoubleBreak +
                "[Design Services - Proposals Dashboard] The Sort Order switch control (ascending and descending) has been added to the dashboard." + DoubleBreak +
                "[Design Services - Proposals Dashboard] The default sort order is now by date in descending order. This way, the latest submittal appear at the top." + DoubleBreak +
                "[Design Services] The search function has been modified to track page numbers better. The search will default back to page one when a setting changes in the search parameters." + DoubleBreak +
                "[Design Services - Fix] The Submit Proposal function has been updated to disable the image encoder for manual-entry structures." + DoubleBreak +
                "[Utilities] two new utilities have been added to get the combobox current selected value and to get the combobox selected index for a given value." + DoubleBreak;
            _WhatsNewLog.Add(v1068);

            // Four items.
            string v1067 = "Version 1.0.6.7 [10/14/2020]:" + SingleBreak +
                "[Design Services] Project Number no longer has any bearing on the KCD file system. The default filename of the KCD is now based on the PRNumber." + DoubleBreak +
                "[Design Services] The Project Number column has been removed from the Proposals Dashboard." + DoubleBreak +
                "[Design Services] Users can no longer fill out the Project Number. The Project Number is only derived from the KCD files uploaded with the proposal. " + DoubleBreak +
                "The Manage Parts interface has been modified to clear the Thumbnail and Full Size image filenames between line item selection." + DoubleBreak;
            _WhatsNewLog.Add(v1067);

            // Four items.
            string v1066 = "Version 1.0.6.6 [10/12/2020]:" + SingleBreak +
                "All updates for Purchase Manager/Design Services are now mandatory. If the user is asked if they would like to update and they choose No, the program will close." + DoubleBreak +
                "An [Interface Help PDF] button has been added to the Design Services Interface help in the top right to allow users to download the print-friendly version of the Design Services Inteface Help PDF." + DoubleBreak +
                "[Internal] Opening the Proposals Dashboard from Quavivan Operations will now auto-minimize the Main Menu." + DoubleBreak +
                "When reading from the database, records with duplicate Proposal Numbers will be ignored. This will prevent errors for manually entered proposals or for testing. It is not possible in the new version of the program to submit a proposal number that already exists in the database." + DoubleBreak;
            _WhatsNewLog.Add(v1066);

            // Two items.
            string v1065 = "Version 1.0.6.5 [10/12/2020]:" + SingleBreak +
                "[Design Services] The Edit Proposal function has been updated to allow Quavivan users to add hyperlinks. Consultants can view any hyperlinks marked visible to all. Only Quavivan internal users can see or open links that are marked visible to Quavivan only. I must caution anyone from adding links to their local computer or any of the Quavivan servers. Be sure that all such links are visible to Quavivan only or reps will not be able to open them." + DoubleBreak +
                "[Internal] Testers can now submit test Proposals without being forced to email them." + DoubleBreak;
            _WhatsNewLog.Add(v1065);

            // Eight items.
            string v1064 = "Version 1.0.6.4 [10/08/2020]:" + SingleBreak +
                "[Internal] SO Number has been added to the Purchases data structure and to the Manage Purchase Requests interface. The Purchase Data Report has also been modified to include the SO#." + DoubleBreak +
                "[Internal] When reviewing a Purchase, the Order Delivery will now change if the On Hold is filled out." + DoubleBreak +
                "[Internal] A new Delivery Address note has been added to most notifications to warn the user that if the Delivery Address is not filled out properly, that there may be a shipping delay." + DoubleBreak +
                "[Design Services] All users can now open the Edit Proposal window by clicking the pencil button. Internal users get a few more options." + DoubleBreak +
                "[Design Services] It is no longer possible to trash proposals or poster requests if their status is not set to 'Not Started'." + DoubleBreak +
                "[Design Services - Fix] The Internal and Distributor Notes now load and save properly." + DoubleBreak +
                "[Design Services - Dev Only] The Delete function has been updated to delete both the database entries and associated files from the FTP. (KCD and Attachments)" + DoubleBreak +
                "[Internal] Notifications will now include the Project Name in the subject line." + DoubleBreak;
            _WhatsNewLog.Add(v1064);

            // Four items.
            string v1063 = "Version 1.0.6.3 [10/06/2020]:" + SingleBreak +
                "[Internal] Quavivan internal users can view all Proposal / Poster Requests in the dashboard while distributors can only see items they submitted." + DoubleBreak +
                "[Internal] Design Services proposal/poster dashboard line items can now be edited by Quavivan internal users. Users can change the proposal status, poster status, upload or modify attachments, and add internal or distributor notes." + DoubleBreak +
                "[Internal] Authorized users can now change the VisibleTo field on attached files. File can be set to visible to all or visible to Quavivan only. When Quavivan Staff loads a proposal, all attachments are visible and files marked as viewable by Quavivan are shown in blue in the File Attachments Tab." + DoubleBreak +
                "[Internal] Proposal Distributor notes can be viewed by reps when they click on the pencil button on line items in the Proposals Dashboard. When Quavivan internal users click on the pencil, the Edit Proposal Window will open." + DoubleBreak;
            _WhatsNewLog.Add(v1063);

            // Two items.
            string v1062 = "Version 1.0.6.2 [10/05/2020]:" + SingleBreak +
                "Design Services, a function of Purchase Manager is now live. It is possible to launch Designer Services from the PlayDesigner Launcher, PlayDesigner and Purchase Manager. It is possible to use Design Services even if the user does not have permission to run the full Purchase Manager." + DoubleBreak +
                "Security has been updated to enable Purchase Manager > Design Services functionality." + DoubleBreak;
            _WhatsNewLog.Add(v1062);

            // Two items.
            string v1061 = "Version 1.0.6.1 [10/02/2020]:" + SingleBreak +
                "[Internal] Fixed an error with the Update Parts button which was not properly casting a class and crashing the interface." + DoubleBreak +
                "{Internal - Manage Purchase Requests] Updated the interface to show the Hold-To Date in place of the Ship date in the event that the Hold-to date overrides the estimated ship date.. " + DoubleBreak;
            _WhatsNewLog.Add(v1061);

            // Three items.
            string v1060 = "Version 1.0.6.0 [10/02/2020]:" + SingleBreak +
                "Purchase Manager has been updated to automatically update the PD library when a DesignTab is added to a purchase. This function will only execute if the library path is local to the computer. Quavivan staff using the Internal or Dev server library will not be affected by this function. " + DoubleBreak +
                "[Internal] Updated the Purchase Data Report in the Manage Purchases interface to include the Install City, State and Zip in the output." + DoubleBreak +
                "[Internal] A logic error in the Update Parts function has been identified and fixed. When saving parts with subitems with colors, the function was not checking if the subpart had already been added in another section of the method before attempting to add it again." + DoubleBreak;
            _WhatsNewLog.Add(v1060);

            // Four items.
            string v1059 = "Version 1.0.5.9 [9/29/2020]:" + SingleBreak + "[Design Services] GUI Improvements and Documentation graphics update" + DoubleBreak +
                "[Design Services] Attachment tab update to modify the save button and display functions." + DoubleBreak +
                "[Manage Purchase Requests - Internal] A new button has been added called File Attachments. If the user has Process Purchase Permissions, they will be able to add or delete files to the purchase. If the user does not have Process permissions, they will only be able to download and view the attached files." + DoubleBreak +
                "DesignTab information in the Purchase Manager has been updated for all purchases sp that if the mounting type is Surface Mount, the Mounting field will now show the Mounting Type, Surfacing Type and Surfacing Depth." + DoubleBreak;
            _WhatsNewLog.Add(v1059);

            // Two items.
            string v1058 = "Version 1.0.5.8 [9/24/2020]:" + SingleBreak +
                "[Design Services - Internal] Fixed the Trello Email contents to include the zip code for the Install Address and Delivery Address." + DoubleBreak +
                "An update had to be made to the notication system because the database records were not including multiple recipients or CC or BCC when an email was sent do to an Email Composer Function issue. " + DoubleBreak;
            _WhatsNewLog.Add(v1058);

            // Seven items.
            string v1057 = "Version 1.0.5.7 [9/22/2020]:" + SingleBreak +
                "[Design Services - Internal] Fixed the Trello Email contents to include the zip code for the Install Address and Delivery Address." + DoubleBreak +
                "[Internal] When a purchase is accepted, a timestamp will be recorded in the database (AcceptTimestamp)." + DoubleBreak +
                "[Internal] The Manage Purchase Requests interface will now display the number of Attached files on a purchase." + DoubleBreak +
                "[Internal] The Review Purchase interface will now allow users to save the attachments in the Attachments tab by clicking the disk button next to each attachment." + DoubleBreak +
                "[Internal] The Sales Schedule Data Report has been modified to include the Estimated Ship Date in the H Column." + DoubleBreak +
                "The Design Services Help is now available. Design Services > Help > Documentation." + DoubleBreak +
                "Quavivan TeamViewer has been incorporated in all help menus for Quavivan Operations, Purchase Manager, and Design Services." + DoubleBreak;
            _WhatsNewLog.Add(v1057);

            // Seven items.
            string v1056 = "Version 1.0.5.6 [9/22/2020]:" + SingleBreak +
                "It is now possible to Download the KCD file associated with a Proposal or Poster Request in the Design Services > Proposal Dashboard by clicking the KCD button on the desired line item. if the KCD button is grayed-out, it means that the item does not have an associated KCD file." + DoubleBreak +
                "[Internal] Added two new buttons to the Manage Purchase Requests interface; Cancel Purchase and Reject Purchase." + DoubleBreak +
                "[Design Services] Added the ability to save Attachments in the Attachments Tab by clicking the Disk button next to each Attachment line item." + DoubleBreak +
                "[Design Services] Added the ability to Download all Attachments for a line item in the Proposals Dashboard by clicking the new ATT button." + DoubleBreak +
                "Re-Designed the Auto-Update function. The previous updater would start and then be eclipsed by the Purchase Manager interface. This new function will display the update notification in a static window and will stay in the foreground until the user closes it or clicks yes or no. Closing the update window is the same as clicking no. The update will be appear in a few minutes to remind the user of the update." + DoubleBreak +
                "Updated the Part Request function to request more information from the user. The PDF function has been updated to recognize the Part Request Questions and Asnwers and to display them properly. The Manage Purchase Requests > Update Parts interface has been modified to display the questions and answers of the part request in the yellow information section. " + DoubleBreak +
                "The PDF Functions have been consolidated into a single function stack that serves Purchase Manager and all of the Management interfaces. " + DoubleBreak;
            _WhatsNewLog.Add(v1056);

            // Nine items.
            string v1055 = "Version 1.0.5.5 [9/16/2020]:" + SingleBreak +
                "[Internal] Closing the Development log will now terminate any speech function before closing." + DoubleBreak +
                "[Internal] A small bug was fixed that prevented the status to show properly in the Manage Purchase Requests Interface." + DoubleBreak +
                "[Internal] The Update Delivery Address and Update Installation Address interfaces had an issue where if the purchase did not have entries for either delivery or install, the program would not save any changes since it only updated and did not create new records. That is now resolved and if the records are missing, new records are created." + DoubleBreak +
                "A new Email system is now in place which sends email via the Quavivan Web Server instead of through the Purchase Manager application directly." + DoubleBreak +
                "The Design Services interface now filters proposals on a per company basis for non-quavivan users. Users can only see proposals submitted by themselves only." + DoubleBreak +
                "Changed 'Other Items' to 'Site Amenities' on the Design Services form and output document." + DoubleBreak +
                "Made the Delivery City and Zip into required fields in the Design Services form." + DoubleBreak +
                "The validation function in Design Services form will now automatically select the correct tab to help users the locate the red highlighted items that failed the validation check." + DoubleBreak +
                "[Internal] Trello emails will now be sent after users submit Proposal or Poster Requests. The Design Department will receive Proposal Requests and Proposal Requests with the Include Poster option and the Graphics Department will receive Poster Requests." + DoubleBreak;
            _WhatsNewLog.Add(v1055);

            // Ten items.
            string v1054 = "Version 1.0.5.4 [9/10/2020]:" + SingleBreak +
                "Fixed a date sort issue in the Manage Purchases Interface." + DoubleBreak +
                "The Purchase Dashboard button in the Purchase Manager has been moved to the left of the Save button so that it is situated next to the Load button. In a future update, the Purchase Dashboard button will replace the Load button as they both have the same function." + DoubleBreak +
                "The latest version of Purchase Manager now records the version of the program with every purchase record. This should help us to determine if the user submitted a purchase using the latest version of the program." + DoubleBreak +
                "[Internal] The Submittal Confirmation PDF no longer requires that the SalesPersonResponsible fields be filled out to produce a PDF." + DoubleBreak +
                "[Internal] For users with access to the Manage Purchase Requests and the Process Purchase Request rights, the update parts button will now be visible on all purchases." + DoubleBreak +
                "The Design Services output document has been updated to allow the function to be called from anywhere in the code base. This allows the application to create Proposal/Poster Request PDFs from the Dashboard as well as from the Design Services interface." + DoubleBreak +
                "The Design Services interface has been updated to include switches instead of comboboxes for boolean fields." + DoubleBreak +
                "A new server-side email notification system is now in development for user with all PlayDesigner-based applications including PlayDesigner, PlayViewer, and Quavivan Operations/Purchase Manager. I have determined that the best solution is one where a service application in installed on the GTP Database Server which listens for records in the database and then processes each record as an email notification." + DoubleBreak +
                "[Internal] Updated the PromoCodes Datastructure to include an internal notes field. SQL functions updated to Get/Create/Update notes field data" + DoubleBreak +
                "[Internal] Updated the PromoCodes Interface to include an notes field." + DoubleBreak;
            _WhatsNewLog.Add(v1054);

            // Seven items.
            string v1053 = "Version 1.0.5.3 [9/10/2020]:" + SingleBreak +
                "[Fix] Made a number of quality of life updates to the Purchase Parts interface and fixed a number of bugs." + DoubleBreak +
                "[Internal - New Feature] I have added the ability to change the Install Address in the Manage Purchases interface." + DoubleBreak +
                "[Internal - New Feature] Clicking on a purchase in the Manage Purchases interface will now shift the Manage window to the top of the screen so that the bottom of the window is more acceessible." + DoubleBreak +
                "[Internal - New Feature] It is now possible for the user to enter Delivery Notes when editing the Delivery Address in the Manage Purchases interface." + DoubleBreak +
                "If a Purchase does not have any delivery address or install address database entries, editing the delivery or install address will now create fresh entries in the database. Prior to this update, if an entry was missing the database entry, it would not save the updated address information." + DoubleBreak +
                "The email notifications for Delivery Address and Install Address have been modified to fix status issues and to remove any mention that the order is ready to ship etc. " + DoubleBreak +
                "The Design Services PDF function is now complete and final testing is underway." + DoubleBreak;
            _WhatsNewLog.Add(v1053);

            // Four items.
            string v1052 = "Version 1.0.5.2 [9/03/2020]:" + SingleBreak +
                "[Fix] Made a number of quality of life updates to the Purchase Parts interface and fixed a number of bugs." + DoubleBreak +
                "[Fix] The SalespersonResponsible fields, when not present in the KCD file where not being applied from the database. PurchaseManager will now always populate the SalesPerson first/last name from the database." + DoubleBreak +
                "The Manage Purchases interface has been updated so that the SalesPersonResponsible fields are filled out from the database when generating the Purchase Preview." + DoubleBreak +
                "The Submittal Confirmation has been updated to allow more room in the Delivery Notes." + DoubleBreak;
            _WhatsNewLog.Add(v1052);

            // Five items.
            string v1051 = "Version 1.0.5.1 [9/01/2020]:" + SingleBreak +
                "The Sales Person field in the Purchase Dashboard will now show the Sales Person Responsible instead of the name of the user who submitted the Purchase. Until this update, the SalesPersonResponsible first and last name was not being written to the database and was only recorded in the purchase if the purchase included a KCD file." + DoubleBreak +
                "A new field has been added to the Purchase Dashboard Gray Sidebar (right side) : [Submitted By] which records the name of the user who submitted the purchase." + DoubleBreak +
                "While uploading file attachments for Purchases and Proposals, the application will try to catch upload errors and skip attached files that are not accessible due to server permissions and proceed without closing the Purchase Manager." + DoubleBreak +
                "[Internal] Added SalesPerson and Project Type to the export feature in the Manage Purchases Interface." + DoubleBreak +
                "[Fix] A bug has been fixed where if a Part was entered with a Thumnail of '---', the Purchase Manager used to think that the part had an image and would try to locate the image and if it did not find it, it would not add the part to the Submittal Confirmation. PM now ignores a value of '---' for Thumbnails or Full images on parts." + DoubleBreak;
            _WhatsNewLog.Add(v1051);

            // Four items. The \" escapes in the second item put literal quotes around the status
            // name.
            string v1050 = "Version 1.0.5.0 [9/01/2020]:" + SingleBreak +
                             "It is now possible to Accept a Parts Update and place the purchase On Hold. This allows a distributor to contact their customer with the parts information and receive confirmation before placing the order. Order that are On Hold will not be processed until they are set to Pending by the distributor using the Purchase Dashboard. To change the status of a purchase from On Hold to Pending, distributor must open the Purchase Dashboard in Purchase Manager and click the P button on the purchase. The program will ask them to confirm the changes. If the user confirms by clicking Yes, the purchase will be modified to show the new Purchase Date and Estimated Ship Date, the order status will change to Pending and a new Submittal Confirmation will be created." + DoubleBreak +
                             "The Purchase Dashboard has been updated to show a [P] button on order with the status \"On Hold\"." + DoubleBreak +
                             "The Pending Parts interface has been updated to include an Accept / Hold button." + DoubleBreak +
                             "The Pending Freight interface has been updated to include the Fields: New Date, New Est. Ship Date. When a user accepts a Freight Quote, the date of the purchase will change to the date the freight is accepted and the estimated ship date will update to factor the difference in days from the original purchase data to the current date." + DoubleBreak;
            _WhatsNewLog.Add(v1050);

            // Ten items.
            string v1049 = "Version 1.0.4.9 [8/28/2020]:" + SingleBreak +
                "A Check Pending Part Updates command has been added to the Purchase Manager's File menu. This allows users to accept/reject part updates which are a response to a Part Request which can be added to the Parts tab." + DoubleBreak +
                "A Part Request / Part Quote System has been added to the Purchase Manager. The new Request Part button has been added to the Parts Tab." + DoubleBreak +
                "The Load Purchase functions have been updated to recognize part requests." + DoubleBreak +
                "[Internal] Manage Purchases Interface will now show a new status, Pending Parts [PPQ]. When a purchase with the yellow status of PPQ is selected, a new button will appear in the bottom right called Update Parts. Pressing this button will open an interface which will allow users to modify parts on orders." + DoubleBreak +
                "The Parts tab help and images have been updated to include help on the new Request Part button." + DoubleBreak +
                "[Fix] The Submittal Confirmation has been re-factored to make sure that distributor pricing on the pages after page 1 reported the correct amounts." + DoubleBreak +
                "The Manage Purchases Interface will now sort test purchases to the bottom of the list so as to not interfere with day to day operations." + DoubleBreak +
                "The Status Pending Parts has been added and factored into all interfaces." + DoubleBreak +
                "The default search in the Load screen or Purchase Dashboard is now by date in decsending order. All other sorts now also honor the sort direction properly." + DoubleBreak +
                "The Add Parts button functionality in Purchase Manager has been updated to include an improved parts and quote items search. Users can now type in the search box and click enter or click the (magnifying glass) search button. Clicking on a results from the list will automatically find and select that part." + DoubleBreak;
            _WhatsNewLog.Add(v1049);

            // The last item lists two permissions, each on its own line through SingleBreak, and
            // the entry ends with the DoubleBreak after the second.
            string v1048 = "Version 1.0.4.8 [8/25/2020]:" + SingleBreak +
                "The Status Pending Parts has been added and factored into all interfaces." + DoubleBreak +
                "The default search in the Load screen or Purchase Dashboard is now by date in decsending order. All other sorts now also honor the sort direction properly." + DoubleBreak +
                "The Add Parts button functionality in Purchase Manager has been updated to include an improved parts and quote items search. Users can now type in the search box and click enter or click the (magnifying glass) search button. Clicking on a results from the list will automatically find and select that part." + DoubleBreak +
                "[Internal Fix] When hovering over a Purchase in the Manage Purchases Interface, purchase vault data will clear and the purchase revision notes will clear if there is no vault entry for the purchase." + DoubleBreak +
                "[Internal] The Purchase Review will now disable the CC Email button and display the email address of the CC email recipient. " + DoubleBreak +
                "[Fix] 540407x5 Border Timbers will now be counted properly as five items instead of six. (0-4 instead of 0-5). Border timbers will now appear as a single line item in the BOM and the Purchase Summary." + DoubleBreak +
                "[Fix] The Purchase Parts interface has been updated to fix an issue where the sub-parts stack was not visible after the user clicked the Add-Sub-Parts button (for new Parts)" + DoubleBreak +
                "Added a warning in the Attached Files tab in the Purchase Manager to warn users that " + DoubleBreak +
                "[Internal] The Purchase Data Report in Manage Purchases > Export has been updated to show an X or a blank instead of true or false for the fields HasCustom, HasThirdPary and HasPromoCode." + DoubleBreak +
                "[Internal] The Show Third-Party button function in the Manager Purchases interface has been re-written to accurately show all third-party items and their quantities." + DoubleBreak +
                "[Internal] Minor adjustment to the buttons in the Manage Purchases interface." + DoubleBreak +
                "[Internal] Only users with Process Purchases permissions can:" + SingleBreak +
                "(1) accept/reject purchases in the Review Purchase Interface. " + SingleBreak +
                "(2) Save changes to purchases in the Manager Purchases interface" + DoubleBreak;
            _WhatsNewLog.Add(v1048);

            // Six items.
            string v1047 = "Version 1.0.4.7 [8/24/2020]:" + SingleBreak +
                "It is now possible to submit a Purchase with a zero dollar amount and a zero freight. All such purchases are always Pending Freight." + DoubleBreak +
                "[Internal] Updated the Manage Purchases interface to sort by date in descending order by default. The most recent purchases will be displayed at the top." + DoubleBreak +
                "[Internal] Export Menu Button added to Manage Purchases interface. Select an export report to proceed. All results will be copied to the clipbaord and can then be pasted into an Excel Spreadsheet." + DoubleBreak +
                "Purchase Manager will now send a notification when the Hold To Date changes upon clicking Save in the Manage Purchases Interface." + DoubleBreak +
                "All dates will now display in US Standard format. (For example, 8/21/2020)" + DoubleBreak +
                "[Internal Fix] Fixed a bug withing the Review Purchase Window which was causing the Attachments Checker to fail because it was not able to find the original path of the files. The original path check had to be disabled for review and only enabled prior to submittal." + DoubleBreak;
            _WhatsNewLog.Add(v1047);

            // Six items.
            string v1046 = "Version 1.0.4.6 [8/21/2020]:" + SingleBreak +
                "[Internal] Design Services can now load and save Proposals with KCD content. KCD files are stored on the server during save and loaded into the work folder during load." + DoubleBreak +
                "[Internal Fix] The work folder will no longer purge for Quavivan internal users. " + DoubleBreak +
                "[Internal Fix] Shipping will receive a notification when an order is submitted without a freight estimate prompting them to calculate freight for purchases with the Pending Freight status. " + DoubleBreak +
                "[Fix] A bug has been fixed where the cursor does not revert from an arrow to the busy cursor when a save operation is completed." + DoubleBreak +
                "[Fix] HDDID and BIOSID will now deafult to string.Empty instead of '---'." + DoubleBreak +
                "[Fix] The Purchase Manager will now save the ASTM/CSA standard correctly in the Project Properties. The default standard is ASTM unless otherwise set to CSA when the user imports the Project Properties from a KCD when adding a DesignTab." + DoubleBreak;
            _WhatsNewLog.Add(v1046);

            // Six items.
            string v1045 = "Version 1.0.4.5 [8/18/2020]:" + SingleBreak +
                "The Purchase Manager Assembly version is now displayed in the top right hand corner of the menu bar." + DoubleBreak +
                "Moving forward, Quavivan users will not be alerted to approve Pending Freight Estimates when they open the Purchase Mananger. To Approve Pending Freight, click on the Load or Purchase Dashboard button and click either the thumbs up or thumbs down next to each purchase." + DoubleBreak +
                "[Internal] The Manage Purchaces interface has been modified to indicate if a Freight Quote has been sent out for purchases with the status Pending Freight. The status marker will change from [F] to [PFA] and the Sidebar will now also show the status as [PFA] Pending Freight Approval for Pending Freight purchases that have been processed." + DoubleBreak +
                "Purchase Manager will now alert users in advance if their contact information is not complete preventing them from submitting orders. The user must contact Quavivan to have their accounts updated in order to be able to Submit Purchases." + DoubleBreak +
                "The Submittal Confirmation will now display the Final Freight in place of the Freight Estimate is the Final Freight is not set to zero." + DoubleBreak +
                "When Adding Purchase Parts to the Purchase Manager, the Parts list and Quote Items list are populated fresh from the database every time the user clicks Add Part. This eliminates the need to exit the Purchase Manager in order to update the parts and quote items in the event a new part was added after the user had turned on the Purchase Manager." + DoubleBreak;
            _WhatsNewLog.Add(v1045);

            // Three items.
            string v1044 = "Version 1.0.4.4 [8/14/2020]:" + SingleBreak +
                "In the Delivery Locations Interface, Location Name is now enforced as a Save Requirement." + DoubleBreak +
                "It is now possible for reps to reject Freight Quotes for purchases in both the Load and Freight Estimate Approval interfaces." + DoubleBreak +
                "Fixed a bug where the part discount was not being calculated properly in the Purchase Summary." + DoubleBreak;
            _WhatsNewLog.Add(v1044);

            // Four items.
            string v1043 = "Version 1.0.4.3 [8/13/2020]:" + SingleBreak +
                "Updated the State/Territory field to include Canadian provinces." + DoubleBreak +
                "Consolidated the PM updates to include only the update for the Purchase Manager to eliminated DLL errors." + DoubleBreak +
                "Modified the Purchase Sent notification to include the general notes." + DoubleBreak +
                "Updated the Delivery Address and Delivery Locations interfaces to handle Canadian Provinces." + DoubleBreak;
            _WhatsNewLog.Add(v1043);

            // One item.
            string v1042 = "Version 1.0.4.2 [8/13/2020]:" + SingleBreak + "Fixed an issue where an error message was generated after Submiting an order, incorrectly telling the user that the purchase failed." + DoubleBreak;
            _WhatsNewLog.Add(v1042);

            // Thirteen items.
            string v1041 = "Version 1.0.4.1 [8/13/2020]:" + SingleBreak +
                "All KCD Files Encrypted by Default prior to uploading to the vault." + DoubleBreak +
                "[Internal] The Manage PD Users Interface has been updated to enable/disable user access to the Purchase Manager." + DoubleBreak +
                "Added a splash screen and a wait dialog to the application." + DoubleBreak +
                "Removed the Refresh XML/SQL option in Settings to prevent database spamming." + DoubleBreak +
                "Fixed an issue where the File Attachment where not being checked properly." + DoubleBreak +
                "Fixed an issue where Sub-Parts where not recording the Parent Part Number properly in the database." + DoubleBreak +
                "Removed the Generate Project Number option from the Settings menu and updated the blue Project Number field name to function as a button to allow the generation of a Project Number. This button is automatically disabled in the Review Process." + DoubleBreak +
                "[Internal] Updated the Manage Purchases initial page size to 20 and added a total record count in square brackets to the purchase count." + DoubleBreak +
                "[Internal] Updated the Freight Calculator interface to fix the way the buttons are managed when the user clicks the edit (pencil) and the Cancel (C) buttons. Minor UI tweak to the buttons to alter font weight to normal on buttons." + DoubleBreak +
                "Added the Force Update option under help to allow users to download and apply the latest Purchase Manager update." + DoubleBreak +
                "Updated the Help Interface to include the Tutorial Video 1 and to update some of the help windows." + DoubleBreak +
                "Adjusted the width of some of the fields in the Installation Address tab to match the width of the fields in the Delivery Address Tab." + DoubleBreak +
                "Updated the Load Purchase Interface to show all Purchases submitted by a distributor Company rather than filtering the transactions by the user who submitted the purchase." + DoubleBreak;
            _WhatsNewLog.Add(v1041);

            // Seven items.
            string v1040 = "Version 1.0.4.0 [8/10/2020]:" + SingleBreak +
                "Added the ability for system admins to delete Cancelled items from the SQL database." + DoubleBreak +
                "Improved the sorting in the Load Purchase Interface. When sorting by estimated ship date, if a hold to date is available, the hold to date replaces the estimated ship date for sorting purposes." + DoubleBreak +
                "Fixed an issue where the Estimated Ship Date was not populating in the Purchase Manager Purchase Review." + DoubleBreak +
                "The Purchase Manager has been updated to show items that require additional engineering time in the Project Information tab. Users can click on a button to view a list of items that require additional engineering time." + DoubleBreak +
                "Discovered and have begun fixing a TabStop/ReadOnly issue with a number of forms." + DoubleBreak +
                "Updated the logic of the Manage Purchases interface to handle the Design, Order Review buttons, On-Dock button and Ship Button more effeciently." + DoubleBreak +
                "Removed some of the testing speech from some functions." + DoubleBreak;
            _WhatsNewLog.Add(v1040);


            // Ten items.
            string v1039 = "Version 1.0.3.9 [8/05/2020]:" + SingleBreak +
                "The Help documentation is now functional and work has begun to populate the help information." + DoubleBreak +
                "Updated the Parts Interface to validate some of the fields that are converted into numbers before saving the Part in the database. (MaxQty, Price, Discount)" + DoubleBreak +
                "Updated the Delivery Address Modification interface so that if the user closes without saving or clicks cancel, the software will not try to update the record or send an email notification." + DoubleBreak +
                "Fixed an issue where Purchase Manager was not loading the PurchasePartsDetail from saved Purchases." + DoubleBreak +
                "In the Sub-Assembly interface, when a filter is applied, the filter textbox now is set to read-only until the filter is removed." + DoubleBreak +
                "In the Sub-Assembly interface, when adding a new Sub-Assembly, clicking submit will automatically check RotoData and if there is an entry for the new sub-assembly, the rotodata information will be shown automatically. When sub-components are added, the subcomponent will appear above the rotodata line items." + DoubleBreak +
                "The Quote Items interface has been modified so that the Part Number cannot be modified after their creation. Since quote items are keyed by part number, it is not possible to alter part numbers without causing database issues. " + DoubleBreak +
                "It is no longer possible to delete quote items that have been used in quotes since deleting such items will cause issues with the PDQuote historical data. Items that have not yet been used in Quotes can still be deleted." + DoubleBreak +
                "When adding a new Quote Item, Active now defaults to Yes." + DoubleBreak +
                "It is now possible to change the sort order in Quote Items from Ascending to Descending." + DoubleBreak;
            _WhatsNewLog.Add(v1039);

            // Seven items.
            string v1038 = "Version 1.0.3.8 [7/31/2020]:" + SingleBreak +
                "Fixed a sort issue in the Purchase Manager Load Purchase Interface. Estimated Ship Date will now properly sort in ascending or decending order." + DoubleBreak +
                "Removed Pricing from the Sub-Components Interface" + DoubleBreak +
                "Updated Quote Items to increase the items cap from 100 to 1000. Removed the [Next] and [All] buttons." + DoubleBreak +
                "Updated the Add Parts interface to remove items that have no colors and or are temporary quote items. Marked with an * items." + DoubleBreak +
                "Updated the SQL code to move more code to use paramaters instead of injection." + DoubleBreak +
                "Added the ability to view the 3D-XAML models of selected components in the Manage Sub-Assembly Interface. This will help with the data entry of sub-components as it will be much easier to count supports and evaluate the model." + DoubleBreak +
                "The Manage Sub-Components interface was modified to add the PrefixList field. This is used by the Sales Order Bridge to assign prefixes to sub-assemblies with SubComponents." + DoubleBreak;
            _WhatsNewLog.Add(v1038);

            // Ten items.
            string v1037 = "Version 1.0.3.7 [7/30/2020]:" + SingleBreak +
                "Purchase Manager has been updated to allow users to CC notifications to an additional individual. To add a CC to all outgoing notifications, the CC Email setting must be enabled in the Distributor Information Tab. An email address can be added by either selecting from the drop-down list or by entering an email address. This information is stored in the Purchase record when the purchase is saved or submitted." + DoubleBreak +
                "Purchase Manager's Delivery Information tab has been updated to allow users to select a Delivery Location from existing delivery locations specific to a Distributor. It is also possible for individuals to add or modify existing delivery locations." + DoubleBreak +
                "A number of changes have been made to all notifcation verbiage for outgoing email notifications." + DoubleBreak +
                "General Notes are now added to On Dock, Shipped and Delivery Address Changed notifications." + DoubleBreak +
                "The Manage Notifications interface has been modified to include Shipping and Accounting." + DoubleBreak +
                "The Manage Purchase Requests interface and the Process Purchase Requests interfaces have been consolidated into one interface, the Manage Purchase Requests interface. The Main Menu has been modified to remove the Process Purchase Requests button." + DoubleBreak +
                "The Permissions interfaces have all been modified to remove the Process Purchase Requests button." + DoubleBreak +
                "It is now possible in the Manage Purchases interface to update the delivery address of a purchase. The application will create an email notification after any change is made." + DoubleBreak +
                "Added the ability to delete Saved Purchases for all users in the Load Purchase interface." + DoubleBreak +
                "[Purchase Manager] Added the plus and minus (QTY) buttons for all users in the Parts Tab. Removed graphics from plus/minus buttons and re-designed them to use text content and style." + DoubleBreak;
            _WhatsNewLog.Add(v1037);


            // Seven items.
            string v1036 = "Version 1.0.3.6 [7/27/2020]:" + SingleBreak +
                "Added Status Filter, Sort Ordering (Ascending/Descending), and sorting by columns to the Load Function in Purchase Manager." + DoubleBreak +
                "Added a content column in the Load Function in Purchase Manager." + DoubleBreak +
                "[Fix] When the user clicks the New button and resets the form, the FinalFreight is also reset and freight is calculated normally for the order. Adding a new DesignTab or Part to an order which was Freight Pending > Pending will also reset the final freight for the purchase." + DoubleBreak +
                "When saving a Purchase, The Purchase Manager will now check to see if the Project Number is already used and if it is will ask the user if they wish to delete the old Save Project and replace it with the current Project. If the choice is No, it will indicate that the Project Name is already in use and to generate a new one and click the Save button again. To generate a new project number, erase the existing project number and click Settings > Generate Unique Project Number." + DoubleBreak +
                "[Fix] Parts that do not have a listed manufacturer now default to Quavivan Parts for the purpose of determining if a purchase contains 3rd-Party items." + DoubleBreak +
                "The On Dock notification will now show the delivery address and prompt the purchaser to contact Quavivan in the even that the delivery address is not correct." + DoubleBreak +
                "The Project Number will be auto-generated when adding Parts to an order without DesignTabs. This will only occur if the Project Number is blank. To generate a new project number, erase the existing project number and click Settings > Generate Unique Project Number." + DoubleBreak;
            _WhatsNewLog.Add(v1036);

            // Three items.
            string v1035 = "Version 1.0.3.5 [7/24/2020]:" + SingleBreak +
                "The Notifications system is fully online." + DoubleBreak +
                "Notification have been modifed per the GM specifications." + DoubleBreak +
                "The Manage/Process Purchases function has been updated to include the ability to modify the Est. Ship date and the Hold To Date in addition to the PRO # and feature that allows anyone with Purchase Management credentials to update the status of any order to any available value. Since notifications are now tied tothe status update, if a notification needs to be made after a status update, the email composer will automatically open." + DoubleBreak;
            _WhatsNewLog.Add(v1035);

            // Seven items.
            string v1034 = "Version 1.0.3.4 [7/24/2020]:" + SingleBreak +
                "Updated the logic to keep a dictionary of third-party items in a purchase for use with the Project Properties -> View (3rd-Party) Items list function." + DoubleBreak +
                "Added a Third-Party item alert and a button which allows users to view the 3rd-party items in their purchase." + DoubleBreak +
                "Updated the Manage PlayDesigner Pricing interface to add a discount search filter. This is especially useful for tracking down 3rd-party items as they usually have custom discount percentages." + DoubleBreak +
                "Manage Spec Links interface updated to include export functions. Use Export Unlisted to show all of the PlayDesigner items that do not have Specification links. Use the Export Specification Links function to list all of the Spec Links by Partnumber and correlating Specification Assembly number." + DoubleBreak +
                "Notifications Settings and Notifications Interface updated to include Accounting and Shipping." + DoubleBreak +
                "Updated functionality to send notifications in the event the status of a Purchase changes for Rejected, On Hold, Released, On Dock and Cancelled." + DoubleBreak +
                "Updated the Email Composition function to accept additional subject contingencies." + DoubleBreak;
            _WhatsNewLog.Add(v1034);


            // Three items.
            string v1033 = "Version 1.0.3.3 [7/22/2020]:" + SingleBreak +
                "Updated the Load interface to show the Estimated Ship Date or the Hold To Date in case the user selected the Hold Shipment option." + DoubleBreak +
                "Added the HoldToDate field the purchases tables. All Purchases will save and load this feild from now on." + DoubleBreak +
                "Updated the Submittal Confirmaton to show the Hold To Date in place of the estimated ship date in the event that the user requests a hold on a purchase request." + DoubleBreak;
            _WhatsNewLog.Add(v1033);


            // Seven items.
            string v1032 = "Version 1.0.3.2 [7/22/2020]:" + SingleBreak +
                "Audio messages have been added to help diagnose issues." + DoubleBreak +
                "Modified the PlayDesigner Pricing interface to eliminate the description field and the notes field. Removing these fields increased performance significantly." + DoubleBreak +
                "Removed the Installation Type ComboBox from the Installation Tab. Removed requirement and all reference to it. The Installation type is derived from the DesignTabs and line items in the purchase." + DoubleBreak +
                "Updated the KCD File search interface to the latest Microsoft file standards. The browse [...] button will now properly alter the search location text." + DoubleBreak +
                "Updated the Show 3rd-Party Items button in the Mange/Process Purchases interface to include third-party parts as well as DesignTab components." + DoubleBreak +
                "It is now possible for non-developer users to submit purchases." + DoubleBreak +
                "Updated the Submittal Confirmation to include Project Number and to change the label of the Total so that if there is no freight estimate, it will indicate that the Total does not include freight. (Standard and Legacy function)." + DoubleBreak;
            _WhatsNewLog.Add(v1032);


            // Nine items.
            string v1031 = "Version 1.0.3.1 [7/20/2020]:" + SingleBreak +
                "Optimized the email composer function." + DoubleBreak +
                "Created a SQL Script Execution function to help manage the Purchases tables in the SQL Database." + DoubleBreak +
                "Fixed the Add new Quote Item function in the Manage Quote Items interface so that it no longer sets the lead time field to read-only." + DoubleBreak +
                "The email notification for Purchases Sent has been modified so that the status shown in the email now properly reflects Pending or Pending Freight." + DoubleBreak +
                "The Purchase manager now stores information about DesignTabs and Parts regarding third-party items. This new information enables the logic to create restrictions or modifies existing functions in the event that an order contains third-party items." + DoubleBreak +
                "A new checkmark has been added and is required when a purchase contains third-party items and the purchaser chooses the option to ship third-party items separately. It will not be possible to submit an order without checking off the box if it is required." + DoubleBreak +
                "[PlayViewer] Fixed a bug in the LoadKCD function where the component attachment was not reading properly and in some cases was loading multiple attachments for components instead of the attachment saved in the KCD." + DoubleBreak +
                "[PlayViewer] Updated the PlayViewer to show a Loading dialog while it loads KCD XML data and prevented users from spamming the Preview in PlayViewer button as they waited for the PlayViewer to open. " + DoubleBreak +
                "Fixed a bug in BOM function which was failing to load the Surface-Mount plate information and pricing. Also fixed the enumeration of the SurfaceMountsDictionary in DT_Counts." + DoubleBreak;
            _WhatsNewLog.Add(v1031);

            // Eleven items. The blank lines inside the expression do not affect the string. Two
            // items carry asterisk sub-lists set off by SingleBreak. The \" escapes show the
            // literal quotes in the search example, and the last item is a line of three dashes.
            string v1030 = "Version 1.0.3.0 [7/09/2020]:" + SingleBreak +

              "A new sorting and search system has been added to Manage/Process Purchases. Users can now use quotation marks around a search field to perform an explicit search (meaning that it will search for that exact text). If quotes are not used, the search will look for any text that matches the criteria (Implicit search). (Explicit search: \"12345\", Implicit Search: 12345) " + DoubleBreak +
              "In Manage/Process Purchases, it is possible to set the sort order to either Descending or Ascending." + DoubleBreak +
              "Created a number of output functions to allow Distributors to preview Submittal Confirmations of legacy purchases. It is now possible to preview the Submittal Confirmation sent to Quavivan in Purchase Manager and also in the Manage/Process Purchases interface." + DoubleBreak +
              "Updated the BOM function in Purchase Manager to point to the latest (updated) SpecLinks table to match PlayDesigner." + DoubleBreak +
              "A number of permisson issues have been resolved (Admin/Dev users only)" + DoubleBreak +
              "[PlayDesigner] Opening a KCD with a valid PurchaseID using PlayDesigner will now force PlayDesigner to read the Project Name and Project Number from the database instead of the KCD. This change ensures that when the Project Name or Number are changed in the Purchase Manager, PlayDesigner's Project Properties will now reflect the updated data." + DoubleBreak +
              "When a Purchase is submitted, PM will now save more information about custom items and third-party items into the database. PM now also saves the thumbnail images of any DesignTab item into the database so that the image can be used to create the Submittal Confirmation PDF." + DoubleBreak +
              "Updated the ManagePurchases/ProcessPurchases listing:" + SingleBreak +
              "* No longer showing the DesignTab and Parts price in the listing" + SingleBreak +
              "* Added a field called D/P which shows if a purchase has Designtabs (D) or Parts (P).   DP means that the purchase has both DesignsTabs and Parts." + SingleBreak +
              "* Added a field to show the Purchase ID" + SingleBreak +
              "* Added a field to show the Estimated Ship Date" + DoubleBreak +

             "Modified the Mouse_Down function for ManagePurchases/ProcessPurchases line-items:" + SingleBreak +
             "* Added Internal Notes (Can be viewed by Quavivan Staff only) " + SingleBreak +
             "* Added General Notes (Can be viewed by all)" + SingleBreak +
             "* Updated the Custom Items, Third Part Items and Promo Code visials for enhanced visibility" + SingleBreak +
             "* Added the ability to show Custom/Third Party by adding buttons to the Purchase Details if the purchase has custom or third-party items (or both)" + DoubleBreak +
             "Modified the SQLTables library to include new fields for PurchasesDetail and PurchasesParts to track custom items and third-party items." + DoubleBreak +
             "---" + DoubleBreak;
            _WhatsNewLog.Add(v1030);

            // Seven items.
            string v1029 = "Version 1.0.2.9 [6/29/2020]:" + SingleBreak +
                "Fixed a minor error with the Quote Items interface so that the Active ComboBox is enabled properly when Adding a new Quote Item." + DoubleBreak +
                "Removed the Customer Type ComboBox field from the Purchase Manager." + DoubleBreak +
                "Modified the purchase validation functions to remove Customer Type and PO Number checking. It is now possible to submit a Purchase with a PO number that has been used in another Purchase." + DoubleBreak +
                "Added CMAS and removed Other from the Purchase Contract Types." + DoubleBreak +
                "Updated the Load Purchases interface to load purchases when the Load button in each line item is pressed instead of loading when the line item is pressed. Now, when the line item is pressed, the Purchase ID is copied to the filter in the Search Parameters." + DoubleBreak +
                "Finished round 1 of the distributor Purchase Manager testing." + DoubleBreak +
                "Added the ability to Cancel Purchases in the Load Purchases interface. Cancelled Purchases are saved to the Cancelled tables and then deleted from the Purchases tables." + DoubleBreak;
            _WhatsNewLog.Add(v1029);

            // Nine items.
            string v1028 = "Version 1.0.2.8 [6/23/2020]:" + SingleBreak +
                "The Distributor Data interface has been updated to rsolve a number of issues. Distributor discounts are now controlled by the Distributor Data Manager. These discounts are applied in all Quavivan Applications." + DoubleBreak +
                "Quote Items has been updated to resolve a number of small issues." + DoubleBreak +
                "The Purchase Parts interface has been modified to allow images to be assigned to any part. Authorized users can upload new part images and the Purchase Manager will automatically update the part images for all users." + DoubleBreak +
                "Purchase Manager has been updated to resolve a number of issues and to add a number of new features. It is now possible to create a Purchase on the behalf of any distributor by using the Distributor ComboBox (drop-down) and Distributor Contact ComboBox." + DoubleBreak +
                "The PDF output for Purchase Manager has been renamed to Submittal Confirmation and this new PDF now shows Distributor Pricing in addition to retail pricing." + DoubleBreak +
                "Purchase Manager has been updated to resolve a number of issues and to add a number of new features." + DoubleBreak +
                "A new Manage Promo Codes interface has been created to allow the creation of and management of Promo Codes." + DoubleBreak +
                "Promo Codes have been added to the Purchase Manager. Promo Codes are special discount codes that give users the ability to apply a very specific discount to a structure or a component or part in the Purchase Manager. When a Promo Code is created, a set of conditions are applied which contrains their use. When a promo code is used in a Purchase, its status changes to Used and it cannot be used again." + DoubleBreak +
                "A number of dynamic link libraries which are used in both the Purchase Manager and in PlayDesigner have been updated." + DoubleBreak;

            _WhatsNewLog.Add(v1028);

            // One item.
            string v1027 = "Version 1.0.2.7 [5/29/2020]:" + SingleBreak +
                "Quote Reminders have been added to the new Functions Menu for users with permissions. Quote Reminders allow us to add a quote reminder for a specific Quavivan Distributor to remind the Designers when a quote is created. General reminders can also be created that will appear when a quote is create. The objective is to create freiendly reminders that can be helpful and informative." + DoubleBreak;
            _WhatsNewLog.Add(v1027);

            // Named v1027Earlier because it shares its version with v1027 above and needs its own
            // local name. It is added after v1027, so it comes later in the list. Two items.
            string v1027Earlier = "Version 1.0.2.7 [5/14/2020]:" + SingleBreak +
                "Promo Codes have been added to Purchase manager. It is now possible to create Promo Codes that will impact quotes and sales. Promo Codes are created at the Sales Managerment level and applied to quotes at the Design/Quoting level. When promo codes are fully implimented, they will appear in the Quote System." + DoubleBreak +
                "Numerous change have been made to the UI of Purchase Manager affecting the Purchase Summary, bottom summary, and several supporting windows. " + DoubleBreak;
            _WhatsNewLog.Add(v1027Earlier);

            // Ten items.
            string v1026 = "Version 1.0.2.6 [5/14/2020]:" + SingleBreak +
                "The PDF output has been renamed from Order Acknowledgment to Submittal Confirmation. This makes name makes more sense since technically the Order Acknowledgment comes out of the Quavivan ERP system." + DoubleBreak +
                "[Fix] A correction was made to the PDF creator so that the logo image is pulled properly from the images directory. PD images and fonts are auto-downloaded on startup if they are missing." + DoubleBreak +
                "The designated Tester Users can now click on Help > Fill Form to automatically populate the form for easy testing and saving. This function was previously only available to the developer." + DoubleBreak +
                "The user credentials are pulled automatically on form load now and linked to the quavivan distributor comboboxes (Distributor/Distributor Contacts)" + DoubleBreak +
                "Purchase Manager Purchase.Saved records now include the username of the person who created the record. The Load Purchases screen will filter the records to only show saved Purchases made by the designated user." + DoubleBreak +
                "The mail client has been added to the Purchase Manager to enable email notifications and email relay over TLS." + DoubleBreak +
                "The PlayDesigner Pricing interface has been overhauled to fix a number of issues resulting from the addition of a number of new pricing fields and the new lead time system." + DoubleBreak +
                "The Update and Insert from spreadsheet buttons have been replaced with an update/Insert button that will determine if the entries pasted from a spreadsheet are updates or if they are new entries. The interface will show the user a list of changes and ask for confirmation before it executes." + DoubleBreak +
                "Design Services has been updated so that it allows users to load and save proposals to the database and create a new KCD file based on the designtabs in the interface and save it locally on the hard drive. Submitting the proposal saves to the database and uploads the newly generated KCD to the server." + DoubleBreak +
                "The Distributor Company and Distributor Contact forms have been updated to import data from the new user form and/or company data." + DoubleBreak;
            _WhatsNewLog.Add(v1026);

            // Seven items.
            string v1025 = "Version 1.0.2.5 [4/24/2020]:" + SingleBreak +
                "The PurchaseParts Manager now has search filters by Part Number and Description." + DoubleBreak +
                "It is now possible to save and load purchases. Purchase data is saved in the database Saved tables and the KCD file is saved on the user's local hard drive. To load from the saved data, click the load button and change the source from Purchases to Saved Purchases. Click on the item in the list to load." + DoubleBreak +
                "The parts SQL functions have been modified so that now the functions correctly save the discount and cost of each part." + DoubleBreak +
                "[Internal only] When adding DesignTabs, the interface will no longer show a prompt when loading unlocked structure DesignTabs." + DoubleBreak +
                "The Purchase Manager will now automatically purge the local work folder of any KCD files that are not saved in the database. The purge will only occur if the application successfully connects withthe SQL database." + DoubleBreak +
                "All SQL functions have been modified to allow the purchase functions to pick the purchase source tables so that the user can load and save data to either the submitted purchases tables or the saved tables." + DoubleBreak +
                "The Purchase Manager UI has been modified to show text and symbols on the buttons for additional clasrity and ease of use." + DoubleBreak;
            _WhatsNewLog.Add(v1025);

            // Four items.
            string v1024 = "Version 1.0.2.4 [4/21/2020]:" + SingleBreak +
            "The SQL functions for PlayDesigner Price Items, Quote Items, and Purchase Parts have been modified to factor lead time on a per item basis. Function for Get, Create and Update have been modified for each of the unique data structures. The changes have also been updated on all of the referenced dynamic link libraries." + DoubleBreak +
            "The LeadTimes interface has been updated and now allows authorized users to add new LeadTime settings." + DoubleBreak +
            "The QuoteItems interface has been modified to factor LeadTimes into every line item." + DoubleBreak +
            "The Purchase Manager has been updated to factor lead times on a per item basis and will now generate leadtimes by rolling through all purchase parts and designtab and their elements." + DoubleBreak;
            _WhatsNewLog.Add(v1024);

            // Three items.
            string v1023 = "Version 1.0.2.3 [4/16/2020]:" + SingleBreak +
                 "The Purchase Parts function has been revised and the Parts data has been updated." + DoubleBreak +
                 "The General Specification button and function has been added to the Main Menu." + DoubleBreak +
                 "PlayDesigner Permissions have been modified to include permissions for General Specifications and Specifications." + DoubleBreak;
            _WhatsNewLog.Add(v1023);

            // Five items.
            string v1022 = "Version 1.0.2.2 [4/14/2020]:" + SingleBreak +
                "The Specification Links button has been added to the Main Menu." + DoubleBreak +
                "PlayDesigner Permissions have been modified to include permissions for Specification Links so that authorized users may be able to modify the PlayDesigner.SpecLinks table via the Specification Link interface." + DoubleBreak +
                "The Specification Link interface has been created to allow users to view or make changes to the PlayDesigner Specification Links." + DoubleBreak +
                "SQL database functions have been added to allow users to Get, Create or Update SpecLinksData." + DoubleBreak +
                "The Main Menu, User Information Window, and Permissions Interface have been modified to include the new Specifications Links functionality." + DoubleBreak;
            _WhatsNewLog.Add(v1022);

            // Three items.
            string v1021 = "Version 1.0.2.1 [4/06/2020]:" + SingleBreak +
                "The Main Menu has been modified to include additional features." + DoubleBreak +
                "The Data strcuture has been modified affecting a number of dynamic link libraries and the SQL database." + DoubleBreak +
                "The Main Menu, User Information Window, and Permissions Interface have been modified to include the new functionality." + DoubleBreak;
            _WhatsNewLog.Add(v1021);

            // Four items.
            string v1020 = "Version 1.0.2.0 [3/26/2020]:" + SingleBreak +
                "It is now possible to restore trashed quotes. Check of the In-Active filter to show in-active (trashed) quotes. Click on the trash button of a trashed item to restore it. " + DoubleBreak +
                "[Design Services] Proposal Requests and other Design Services requests are now stored in the database. It is possible to trash and restore proposals." + DoubleBreak +
                "[Design Services] The file menu has been updated to include the new features. There are now three database repositories for design services data, Proposals, Saved Proposals and the Proposals Archive." + DoubleBreak +
                "Distributor discounts have been modified to match the latest update to PlayDesigner. Each distributor company now has the potential for custom discounts for Structures, Freestanding and Site Furnishings." + DoubleBreak;
            _WhatsNewLog.Add(v1020);

            // Four items.
            string v1019 = "Version 1.0.1.9 [3/17/2020]:" + SingleBreak +
                "The Quotes Report has been modified to show errors in the quotes data in red. Red data indicates that the quote totals do not syncronize with the quote details." + DoubleBreak +
                "The Sub-Assemblies and Sub-Components feature is now fully functional for all authorized users." + DoubleBreak +
                "Distributor Data has been modified to allow users to change the account number of a distributor in the Edit Distributor Company feature." + DoubleBreak +
                "The Raw Data Dumps have been modified to allow users to export raw data with detail and component-level line items. In order to export component-level data, the user must check off the Component Level Data checkbox." + DoubleBreak;
            _WhatsNewLog.Add(v1019);

            // Two items.
            string v1018 = "Version 1.0.1.8 [3/13/2020]:" + SingleBreak +
                "Two new features have been added; Raw Data Dump and Save Raw Data. These buttons allow users to export quote data for use with excel. The Raw Data dump includes line item detail for all quotes that have saved details." + DoubleBreak +
                "Quote Items have been migrated from XML to SQL. There is no visible change in the Quote Items interface." + DoubleBreak;
            _WhatsNewLog.Add(v1018);

            // One item.
            string v1017 = "Version 1.0.1.7 [3/12/2020]:" + SingleBreak +
                "Pricing has been modified to account for changes in PlayDesigner with regards to discounts." + DoubleBreak;
            _WhatsNewLog.Add(v1017);

            // Two items.
            string v1016 = "Version 1.0.1.6 [3/09/2020]:" + SingleBreak +
                "Lead Times have been added to the Quavivan Operations menu. Leads times are now integrated into the Purchase manager and will affect the calendars in the interface accordingly." + DoubleBreak +
                "A number of new permission feilds have been added to the Permissions table." + DoubleBreak;
            _WhatsNewLog.Add(v1016);

            // Four items.
            string v1015 = "Version 1.0.1.5 [3/09/2020]:" + SingleBreak +
               "The PDF Order Acknowledgment has now been linked to the validation system and a number of fields have been updated. A Freight Quote section has been added to convey freight quote information." + DoubleBreak +
               "The PC Users Window will now display the promotions field to indicate if the PV user has requested Quavivan Promotional information or special offers when they registered PlayViewer." + DoubleBreak +
               "The Company Information interface has been updated to populate the Foreign/Domestic and Exlcusive Territory comboboxes." + DoubleBreak +
               "The User PermissionsWindow, Information window and GetUserPermissions function has been updated to include Design Services." + DoubleBreak;
            _WhatsNewLog.Add(v1015);

            // A line of bar characters follows the header through SingleBreak and works as a rule
            // under it. Three items follow.
            string v1014 = "Version 1.0.1.4 [2/10/2020]:" + SingleBreak +
                "―――――――――――――――――――――――――――――――――――――――――――――――――――――――――――――――――――――――――――" + SingleBreak +
                "The Design Services function has been added to Quavivan Operations and the Purchase Manager. Users will be able to submit Proposal Requests, Poster Requests, Audits, Price Update Requests, Re-Locks etc. " + DoubleBreak +
                "The permissions function has been modified to account for the new Design Services option." + DoubleBreak +
                "The Quote Items Manager has been updated with additional fields to track the line item Manufacturer and Fixed Freight price override. In addition, an SOP has been added to the top of the interface and resitrctions for part number were added to ensure that Quote Items do not have the same part numbers are components already in PlayDesigner." + DoubleBreak;
            _WhatsNewLog.Add(v1014);

            // Two items.
            string v1013 = "Version 1.0.1.3 [-/--/2020]:" + SingleBreak +
                 "Notifications have been added to menu item click events. Users will be prompted to 'Please Wait' indicating that the program is loading the selected function." + DoubleBreak +
                 "The user permission window and functionality has been modified to add PDM access, and Design Services. A main menu simulation has been added for easier visualization. Press the >>> button in the permissions window to see the main menu simulation." + DoubleBreak;

            _WhatsNewLog.Add(v1013);

            // One item.
            string v1012 = "Version 1.0.1.2 [-/--/2020]:" + SingleBreak +
                        "The ComponentDataDictionary and ComponentData classes have been updated to match PlayDesigner. These are major classes and form the backbone of the PlayDesigner library index and data systems." + DoubleBreak;
            _WhatsNewLog.Add(v1012);


            // Three items.
            string v1011 = "Version 1.0.1.1 [-/--/2020]:" + SingleBreak +
                         "The main menu has been updated with large buttons and drop-down menus. " + DoubleBreak +
                         "A permission system has been created and implemented so that each user can be assigned specific functions in the main menu. " + DoubleBreak +
                         "The PlayDesigner PDM, SFTP and SQL database are now accessible by the Purchase Manager / Quavivan Operations." + DoubleBreak;
            _WhatsNewLog.Add(v1011);

            // Seven items. The dollar figures in the fourth item are literal note text; no code
            // here computes them.
            string v1010 = "Version 1.0.1.0 [-/--/2020]:" + SingleBreak +
                            "This is the alpha version of the Quavivan Operations Software." + DoubleBreak +
                            "A wait textbox has been added to many locations in the code to indicate to the user that the program is processing when a long wait is expected.  " + DoubleBreak +
                            "It is no longer possible to override the color of a post which has a dependent roof component. You can however select the roof and perform a post override color. This will override the post meshes in the roof as well as the posts supporting that roof. Roofs with swaged posts will always match the posts they are swaged to and the castings or brackets on plastic roofs will always match their supporting posts." + DoubleBreak +
                            "A revision has been made to the method used to calculate the finish upcharge. if a structure contains any of the new textured powdercoat colors, the upcharge is now derived by rounding up the structure's retail price to the nearest 10,000 and a charge of $200 is applied for every 10,000. For example, a structure which has one of the new powdercoat colors, priced at $16,458 will receive a finish upcharge of $400. (16458 rounded up to the nearst 10000 is 20000. 2000 divided by 10000 = 2 x $200 = $400)" + DoubleBreak +
                            "Orbital Shade roof fabric is now slightly transparent in the DesignTab Viewer." + DoubleBreak +
                            "[Dev] The Manage PlayDesigner users window will default sort by Company Name" + DoubleBreak +
                            "After a user submits a purchase to Quavivan successfully, the Purchase Manager now automatically creates the Order Acknowledgment PDF and displays it." + DoubleBreak;
            // Last Add in the constructor, so v1010 is the final entry in the list.
            _WhatsNewLog.Add(v1010);

        }
    }
}
