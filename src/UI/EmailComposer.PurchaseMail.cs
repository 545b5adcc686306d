/*
 * Builds the text of one outgoing purchase notification while the composer window is being
 * constructed. The subject string in the incoming EmailData picks the window title, the subject
 * line and the body. The constructor reads the purchase record. The accepted and design review
 * cases also read parts, quote item and pricing caches held on MainWindow, and fill any that are
 * still empty before using them. Each switch case writes its finished body into MessageTb once; a
 * subject that no case knows falls back to the message carried in the EmailData. When the user
 * class test and the subject test at the top both pass, the constructor ends by calling Send
 * itself.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using Newtonsoft.Json;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using StringHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Xps.Packaging;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for EmailComposer.xaml
    /// </summary>
    public partial class EmailComposer : Window
    {
        /// <summary>
        /// Takes three main inputs: the main window, which owns the shared parts, quote item and
        /// pricing caches; the purchase to describe; and the EmailData whose Subject selects the
        /// template. determineThirdParty and determineCustomItems tell the accepted and design
        /// review cases to rebuild those item lists from the purchase. When the flags are false,
        /// the thirdpartyitems and customitems strings passed in are printed as they are. extra is
        /// read only by the adjusted ship date update case, where it carries the new adjusted date
        /// text shown beside the previous one.
        /// </summary>
        public EmailComposer(MainWindow mw, PurchasesExt purchase, EmailData emaildata, bool determineThirdParty = false, string thirdpartyitems = "", bool determineCustomItems = false, string customitems = "", string extra = "")
        {
            // InitializeComponent has to run first because it creates the named controls that
            // every later line writes to, such as UseTLSBtn, AttachmentStack, SMTPRow, SubjectTb,
            // MessageTb and MessageScroller. Any access to those fields before this call would
            // find them unassigned.
            InitializeComponent();

            // The main window is stored before anything else runs, because the user checks below
            // and the cache loads in two of the cases read it through this field. The mw parameter
            // is used directly only for the TLS label and the GetPDPricing calls.
            _MainWindow = mw;
            // The button label mirrors the TLS flag on mw.NS as it stands when the window opens:
            // true shows "TLS On" and false shows "TLS Off". Nothing in this constructor changes
            // the flag, so the label and the flag agree at the start.
            UseTLSBtn.Content = mw.NS.TLS ? "TLS On" : "TLS Off";

            // Only the user whose User_Name equals PDU.Instance.DevUser sees the attachment
            // controls. The test is an ordinary C# string equality, which is exact and
            // case-sensitive. Any other name collapses the panel, including the same name written
            // in another casing. The panel's state is not revisited anywhere in this constructor.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                AttachmentStack.Visibility = Visibility.Visible;
            else
                AttachmentStack.Visibility = Visibility.Collapsed;


            // skipSend starts false, and only the user class test just below can raise it. The
            // flag is read once, at the very end, after MessageTb has been filled. Because of that
            // order, any automatic send happens only once the body text for the chosen subject has
            // been fully built.
            var skipSend = false;

            // The EmailData is kept on the window so that other members can reach it after
            // construction. The rest of this constructor keeps reading the local emaildata
            // parameter.
            _EmailData = emaildata;

            // Any user class other than "QUAVIVAN" (compared upper-cased, so any casing of the
            // staff class counts) is marked for an immediate send. "Freight Quote Rejected" is the
            // one exception: it stays open because its body ends with an empty "Reason for
            // Rejection" section that the user must fill in.
            if (_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN" && emaildata.Subject != "Freight Quote Rejected")
            {
                // Example: a user whose class is anything other than the checked value, opening a
                // "Freight Updated" notice, gets skipSend set to true and the notice is sent from
                // the end of the constructor. The same user opening "Freight Quote Rejected"
                // leaves skipSend false and the window simply waits for input.
                skipSend = true;

            }

            // A zero-height grid row hides whatever sits in the SMTP row for every caller.
            // UpdateLayout then forces WPF to run its measure and arrange pass straight away. As a
            // result, the collapsed row is already in effect before the body text is written and
            // before the later ScrollToBottom calls measure the scroller.
            SMTPRow.Height = new GridLength(0);
            this.UpdateLayout();

            // message collects the body piece by piece inside whichever case runs. Each case
            // copies it to MessageTb.Text only once the body is complete, so the text box never
            // shows a half-built message.
            var message = string.Empty;
            // Recipients are set up from emaildata before the pending parts rewrite below. When
            // the suffixed variant is used, Initialize_Recipients therefore still sees the subject
            // with its " - Pending Parts" ending.
            Initialize_Recipients(emaildata);

            // pendingParts remembers that the suffixed variant was requested. This is needed
            // because the subject itself is rewritten next and can no longer tell the two variants
            // apart.
            var pendingParts = false;

            // The pending parts variant shares the purchase sent template. The subject is cut back
            // to the plain text so the switch finds that case, and the outgoing subject line
            // carries no suffix. The only visible difference is the Status line, which reads
            // "Pending Parts" instead of the computed status.
            if (emaildata.Subject == "Quavivan Purchase Sent - Pending Parts")
            {
                emaildata.Subject = "Quavivan Purchase Sent";
                pendingParts = true;
            }

            // Cases match the subject by exact, case-sensitive string comparison. A subject with
            // different spacing, casing or punctuation matches no case and leaves MessageTb empty
            // for the fallback after the switch. Each case sets its own window title, which may
            // differ from the subject text.
            switch (emaildata.Subject)
            {
                case "Quavivan Purchase Sent":
                    Title = "Purchase Sent";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    // The opening paragraph depends on the two freight figures. With
                    // FreightEstimate 40, the case prints the submitted-for-review paragraph. With
                    // FreightEstimate 0 and FreightFinal 0, it prints the on-hold-until-freight
                    // paragraph. With FreightEstimate 0 and FreightFinal 125, neither branch
                    // matches, so the body starts directly at the Purchase ID line with no opening
                    // paragraph and no _DoNotReply text.
                    if (purchase.FreightEstimate != 0)
                    {
                        message += $"{_DoNotReply}\n\n";
                        message += $"This notification is to inform you that the order noted below has been submitted successfully. We will review your submittal and notify you when the order has been accepted.\n\n";
                    }
                    else if (purchase.FreightEstimate == 0 && purchase.FreightFinal == 0)
                    {
                        message += $"{_DoNotReply}\n\n";
                        message += $"This notification is to inform you that the order noted below has been submitted successfully and has been placed on hold until your purchase is reviewed and a freight estimate is generated.\n\n" +
                            $"If you have attached a freight quote or an emailed freight estimate that is deemed to be valid for this order, we will enter that amount as the freight charge for this order and change the status of your order to pending with no further action required on your part.  If we have to calculate the freight, a notification with further instructions will be sent to you when the freight estimate has been calculated.\n\n";
                    }
                    // The identifying block lists Purchase ID, distributor, project name, PO
                    // number and project number in this order. Most cases below repeat the block
                    // as separate statements, so any change to its layout has to be made in each
                    // case one by one.
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    // The promotion line appears only when the box is checked and a selection is
                    // set. A checked box with an empty selection prints nothing, and so does a
                    // selection left behind after the box was cleared. Every case that prints the
                    // identifying block applies this same rule.
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    // For the normal variant, the Status line reuses the freight test from the
                    // opening paragraph. With FreightEstimate 0 and FreightFinal 0 it prints
                    // "Pending Freight". With FreightEstimate 0 and FreightFinal 125 it prints
                    // purchase.Status. Any nonzero FreightEstimate also prints purchase.Status.
                    if (!pendingParts)
                        message += $"Status: {(purchase.FreightEstimate != 0 ? purchase.Status : (purchase.FreightEstimate == 0 && purchase.FreightFinal == 0) ? "Pending Freight" : purchase.Status)}\n\n";
                    else
                        message += $"Status: Pending Parts\n\n";
                    message += $"Please note that this shipment will be delivered to the address indicated below.  If this address is incomplete, your shipment may be delayed.  If an updated shipping address is required, please contact the Order Fulfillment department.\n\n";
                    // The freight quote number is printed only when one is recorded. Its line ends
                    // with a single newline, so it sits directly above the contact lines or the
                    // delivery address heading.
                    if (purchase.FQNumber != string.Empty)
                    {
                        message += $"Freight Quote #: {purchase.FQNumber}\n";
                    }
                    // This case refreshes the delivery fields by passing the purchase through
                    // GetDeliveryOrInstallData and keeping the object it returns. The flag pair
                    // (true, false) is the one used wherever delivery fields are read afterwards,
                    // while the install case passes (false, true). Every DeliveryData value read
                    // below comes from the returned purchase.
                    purchase = GetDeliveryOrInstallData(purchase, true, false);
                    // The contact block is optional. With a name and a phone number it prints two
                    // lines. With a name but no phone it prints the name followed by a blank line.
                    // With no name it prints nothing, even when a phone number is set. The other
                    // cases that show a contact use this same three-way rule.
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    message += $"If this order was submitted in error and you want to cancel it, please click on File > Load Purchase or click on the blue Load button on the toolbar. Click the [C] Cancel button to the right of the purchase to cancel it.\n\n";
                    // Customer notes are printed only when present. They come after the
                    // cancellation instructions and just before the closing reminder, which has no
                    // trailing newline.
                    if (purchase.CustomerNotes != string.Empty)
                        message += $"Notes: {purchase.CustomerNotes}\n\n";
                    message += $"As a reminder, you can check the status of all orders on file at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Load button in the toolbar.";
                    // The finished text is written to MessageTb in one assignment. Unlike the
                    // quote, parts update and freight rejection cases further down, this case
                    // neither scrolls the view nor moves focus to the box.
                    MessageTb.Text = message;

                    break;
                case "Quavivan Purchase Accepted":

                    Dictionary<string, PartsTableExt> prePartsDict;
                    // The purchasing parts table is read fresh every time this case runs, and here
                    // it is used only to look up kit entries and their sub-items. A null result is
                    // retried after Utilities.ThreadDelay with no upper limit. The constructor,
                    // and with it the opening of the window, therefore waits until a load returns
                    // a dictionary.
                    prePartsDict = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", false);
                    while (prePartsDict == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        prePartsDict = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", false);
                    }

                    // The component data singleton is filled from the XML at ComponentDataPath
                    // only while it is empty. Later windows reuse whatever the first load put
                    // there instead of reading the file again.
                    if (ComponentDataDictionary.Instance.Count == 0)
                    {
                        ComponentDataDictionary.Instance.ReadComponentDataXML(_MainWindow.ComponentDataPath);
                    }

                    // The parts cache on MainWindow is filled on first use and then shared with
                    // later windows. Its retry loop waits without limit, like the purchasing parts
                    // load above. The manufacturers it holds are what the third party and custom
                    // passes over purchase.Parts read below.
                    if (_MainWindow.PartsDictionary.Count == 0)
                    {
                        _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                        while (_MainWindow.PartsDictionary == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                        }
                    }

                    if (_MainWindow.QuoteItemsDictionary.Count == 0)
                    {
                        // Skip Re-loading PD Pricing incase it needs updated
                        var skipReload = _MainWindow.PD_Pricing.Count == 0;

                        // skipReload is true exactly when the pricing cache is still empty at this
                        // point, and that value is passed through to GetQuoteItemsFromDatabase
                        // unchanged. The pricing itself is loaded by the GetPDPricing call further
                        // down, which runs only if PD_Pricing is still empty by then. The retry
                        // loop here waits without limit, like the other loads.
                        _MainWindow.QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, skipReload);
                        while (_MainWindow.QuoteItemsDictionary == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _MainWindow.QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, skipReload);
                        }
                    }

                    // componentsDict turns the per-key lists of quote items into a single lookup
                    // by each item's own Partnumber. The third party pass over loose parts reads
                    // Manufacturer from it.
                    var componentsDict = new Dictionary<string, ComponentData>();

                    // Build a Dictionary Based on Partnumber
                    // We will need this for reading the manufacturer for Quote Items
                    foreach (var l in _MainWindow.QuoteItemsDictionary.Values)
                    {
                        foreach (var item in l)
                        {
                            // Checking ContainsKey before Add avoids the exception that
                            // Dictionary.Add throws on a duplicate key. It also means that when a
                            // part number appears in several lists, the first one enumerated is
                            // kept, and later entries with their manufacturers are ignored.
                            if (!componentsDict.ContainsKey(item.Partnumber))
                            {
                                componentsDict.Add(item.Partnumber, item);
                            }
                        }
                    }

                    // Pricing must be present before the item passes run. Both passes admit a
                    // detail component only when PD_Pricing has an entry for its part number, so a
                    // component without pricing is never listed as third party or custom.
                    if (_MainWindow.PD_Pricing.Count == 0)
                        Utilities.Utilities.GetPDPricing(mw);

                    // With determineThirdParty set, the list passed in is discarded and rebuilt
                    // from two sources. The first is the components of each detail line, judged by
                    // the manufacturer in their pricing entry. The second is the loose parts,
                    // judged by the manufacturer found for each part in the caches.
                    if (determineThirdParty)
                    {
                        thirdpartyitems = string.Empty;
                        foreach (var item in purchase.Detail)
                        {
                            foreach (var item2 in item.ComponentsDictionary.Values)
                            {
                                // A component counts as third party when its priced manufacturer
                                // is anything other than "QUAVIVAN", compared upper-cased.
                                // Components with no pricing entry are left out of the list
                                // entirely.
                                if (_MainWindow.PD_Pricing.ContainsKey(item2.PartNumber) && _MainWindow.PD_Pricing[item2.PartNumber].Manufacturer.ToUpper() != "QUAVIVAN")
                                {
                                    // Example of kit expansion for a detail component: if the
                                    // component is found in the purchasing parts table with two
                                    // sub-items, the list gets one "[part] description" line
                                    // followed by two "* [sub] (qty) description" lines. A
                                    // component missing from that table, or a kit with no
                                    // sub-items, gives just the single bracketed line.
                                    if (prePartsDict.ContainsKey(item2.PartNumber))
                                    {
                                        var kitItem = prePartsDict[item2.PartNumber];
                                        thirdpartyitems += $"[{item2.PartNumber}] {item2.Description}\n";
                                        if (kitItem.SubItemsExt.Count > 0)
                                        {
                                            foreach (var kt in kitItem.SubItemsExt)
                                            {
                                                thirdpartyitems += $"* [{kt.PartNumber}] ({kt.Qty}) {kt.Description}\n";
                                            }
                                        }
                                    }
                                    else
                                        thirdpartyitems += $"[{item2.PartNumber}] {item2.Description}\n";
                                }
                            }
                        }
                        // The parts section starts with a newline as a separator. If no detail
                        // component qualified and no part qualifies either, the list ends up as a
                        // lone newline. That is why the header test further down rejects that
                        // exact string as well as the empty one.
                        if (purchase.Parts.Count > 0)
                        {
                            thirdpartyitems += $"\n";
                            foreach (var item in purchase.Parts)
                            {
                                // Surcharge lines never appear in the third party list. The test
                                // upper-cases the part number first, so any casing of SURCHARGE is
                                // skipped.
                                if (item.PartNumber.ToUpper() == "SURCHARGE")
                                    continue;

                                // partInfo labels the printed line. A part found only in
                                // PartsDictionary keeps the label "Part". A part found in
                                // QuoteItemsDictionary becomes "Quote Item" and takes its
                                // manufacturer from componentsDict, overriding whatever
                                // PartsDictionary supplied. A part found in neither keeps the
                                // Manufacturer value it already carried.
                                var partInfo = "Part";
                                if (_MainWindow.PartsDictionary.ContainsKey(item.PartNumber))
                                {
                                    // The manufacturer is written back onto the part object inside
                                    // purchase.Parts. The looked-up value therefore stays on the
                                    // purchase after this window has been built, and the custom
                                    // pass further down sees it too.
                                    item.Manufacturer = _MainWindow.PartsDictionary[item.PartNumber].Manufacturer;
                                    partInfo = "Part";
                                }

                                if (_MainWindow.QuoteItemsDictionary.ContainsKey(item.PartNumber))
                                {
                                    item.Manufacturer = componentsDict[item.PartNumber].Manufacturer;
                                    partInfo = "Quote Item";
                                }

                                // The manufacturer is compared upper-cased, so any casing of the
                                // literal in the test counts as not third party. Any other value
                                // counts as third party, including an empty Manufacturer left on a
                                // part that neither cache knows.
                                if (item.Manufacturer.ToUpper() != "QUAVIVAN")
                                {
                                    // For a loose part that is found in the purchasing parts
                                    // table, the second line names that table's own record,
                                    // indented with four spaces. The detail branch above lists the
                                    // kit's sub-items instead. A part not in the table gives only
                                    // the labelled line.
                                    if (prePartsDict.ContainsKey(item.PartNumber))
                                    {
                                        var kitItem = prePartsDict[item.PartNumber];
                                        thirdpartyitems += $"{partInfo}# [{item.PartNumber}] {item.Description}\n";                                   
                                        thirdpartyitems += $"    * [{kitItem.PartNumber}] {kitItem.Description}\n";
                                    }
                                    else
                                        thirdpartyitems += $"{partInfo}# [{item.PartNumber}] {item.Description}\n";
                                }
                            }
                        }
                    }

                    // The title and subject are set only after the lists have been built. The
                    // subject is the incoming subject text with the project name appended in
                    // brackets.
                    Title = "Purchase Accepted";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message += $"This notification is to inform you that the order noted below has been accepted. The Quavivan team thanks you for the order and will keep you notified throughout the production process. Your estimated shipment date is also provided below.\n\nYour next notification for this order will be sent when this order is released for production.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {purchase.Status}\n\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    // The hold date and the adjusted ship date are printed only when they are
                    // non-empty and do not contain the filtered default date string. The estimated
                    // ship date above them is printed unconditionally, even when it is empty.
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    message += $"Please note that this shipment will be delivered to the address indicated below.  If this address is incomplete, your shipment may be delayed.  If an updated shipping address is required, please contact the Order Fulfillment department.\n\n";
                    if (purchase.FQNumber != string.Empty)
                    {
                        message += $"Freight Quote #: {purchase.FQNumber}\n";
                    }
                    // This case makes no GetDeliveryOrInstallData call. The contact and address
                    // block therefore prints whatever DeliveryData the purchase carried when it
                    // was passed in.
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    // The third party header needs real content before it is printed. An empty
                    // list, or the lone newline left when only the parts separator was added,
                    // suppresses both the header and the list. A list supplied by the caller goes
                    // through the same test.
                    if (thirdpartyitems != string.Empty && thirdpartyitems != $"\n")
                    {
                        message += $"This purchase contains the following 3rd Party Items:\n";
                        message += $"{thirdpartyitems}";
                    }
                    // HasCustom gates the whole custom section. When it is false nothing is
                    // printed, even if the caller passed a non-empty customitems string or asked
                    // for the list to be rebuilt.
                    if (purchase.HasCustom)
                    {
                        if (determineCustomItems)
                        {
                            customitems = string.Empty;
                            foreach (var item in purchase.Detail)
                            {
                                foreach (var item2 in item.ComponentsDictionary.Values)
                                {
                                    // A detail component counts as custom when its pricing entry
                                    // has a nonzero MinLeadTime or has EngFlag set. For example,
                                    // MinLeadTime 0 with EngFlag false is left out, while
                                    // MinLeadTime 10 with EngFlag false is listed. A component
                                    // with no pricing entry is left out whatever its other data
                                    // says.
                                    if (_MainWindow.PD_Pricing.ContainsKey(item2.PartNumber) && (_MainWindow.PD_Pricing[item2.PartNumber].MinLeadTime != 0 || _MainWindow.PD_Pricing[item2.PartNumber].EngFlag))
                                    {
                                        if (prePartsDict.ContainsKey(item2.PartNumber))
                                        {
                                            var kitItem = prePartsDict[item2.PartNumber];
                                            customitems += $"[{item2.PartNumber}] {item2.Description}\n";
                                            if (kitItem.SubItemsExt.Count > 0)
                                            {
                                                foreach (var kt in kitItem.SubItemsExt)
                                                {
                                                    customitems += $"* [{kt.PartNumber}] ({kt.Qty}) {kt.Description}\n";
                                                }
                                            }
                                        }
                                        else
                                            customitems += $"[{item2.PartNumber}] {item2.Description}\n";
                                    }
                                }
                            }
                            // Loose parts are judged by their own Custom flag. The lookup just
                            // before refreshes Manufacturer on the part object but takes no part
                            // in the custom decision. Surcharge lines are not skipped here, unlike
                            // in the third party pass, so a surcharge part flagged Custom would
                            // appear in the list.
                            if (purchase.Parts.Count > 0)
                            {
                                customitems += $"\n";
                                foreach (var item in purchase.Parts)
                                {
                                    if (_MainWindow.PartsDictionary.ContainsKey(item.PartNumber))
                                        item.Manufacturer = _MainWindow.PartsDictionary[item.PartNumber].Manufacturer;

                                    if (item.Custom)
                                    {
                                        if (prePartsDict.ContainsKey(item.PartNumber))
                                        {
                                            var kitItem = prePartsDict[item.PartNumber];
                                            customitems += $"Part# [{item.PartNumber}] {item.Description}\n";
                                            customitems += $"    * [{kitItem.PartNumber}] {kitItem.Description}\n";
                                        }
                                        else
                                            customitems += $"Part# [{item.PartNumber}] {item.Description}\n";
                                    }
                                }
                            }
                        }
                        // This uses the same emptiness test as the third party list: an empty
                        // string or a lone newline prints no header and no list.
                        if (customitems != string.Empty && customitems != $"\n")
                        {
                            message += $"This purchase contains the following Custom Items:\n";
                            message += $"{customitems}";
                        }
                    }
                    // This blank line ends whichever item section was printed last. When neither
                    // section printed, it sits directly after the blank line that closes the
                    // address block.
                    message += $"\n";
                    message += $"If this order was placed in error and you want to cancel, please call Quavivan right away. (555)010-0199\n\n";
                    message += $"As a reminder, you can check the status of all orders on file at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Load button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Design Review Required":

                    // This case repeats the acceptance case's data loading under different local
                    // names. All sections of a C# switch share one declaration space, and
                    // prePartsDict and componentsDict are already declared by the case above.
                    Dictionary<string, PartsTableExt> partsDict;
                    partsDict = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", false);
                    while (partsDict == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        partsDict = GALMELIN_Operations.GetPurchasingPartsFromDatabase("PurchasingParts", false);
                    }

                    if (ComponentDataDictionary.Instance.Count == 0)
                    {
                        ComponentDataDictionary.Instance.ReadComponentDataXML(_MainWindow.ComponentDataPath);
                    }

                    if (_MainWindow.PartsDictionary.Count == 0)
                    {
                        _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                        while (_MainWindow.PartsDictionary == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                        }
                    }

                    if (_MainWindow.QuoteItemsDictionary.Count == 0)
                    {
                        // Skip Re-loading PD Pricing incase it needs updated
                        var skipReload = _MainWindow.PD_Pricing.Count == 0;

                        _MainWindow.QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, skipReload);
                        while (_MainWindow.QuoteItemsDictionary == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _MainWindow.QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, skipReload);
                        }
                    }

                    var componentsDict2 = new Dictionary<string, ComponentData>();

                    // Build a Dictionary Based on Partnumber
                    // We will need this for reading the manufacturer for Quote Items
                    foreach (var l in _MainWindow.QuoteItemsDictionary.Values)
                    {
                        foreach (var item in l)
                        {
                            if (!componentsDict2.ContainsKey(item.Partnumber))
                            {
                                componentsDict2.Add(item.Partnumber, item);
                            }
                        }
                    }

                    if (_MainWindow.PD_Pricing.Count == 0)
                        Utilities.Utilities.GetPDPricing(mw);

                    // The third party and custom passes below follow the same rules as in the
                    // acceptance case, using partsDict and componentsDict2 in place of that case's
                    // locals. A change to either copy has to be mirrored in the other, or the two
                    // notices will list items differently.
                    if (determineThirdParty)
                    {
                        thirdpartyitems = string.Empty;
                        foreach (var item in purchase.Detail)
                        {
                            foreach (var item2 in item.ComponentsDictionary.Values)
                            {
                                if (_MainWindow.PD_Pricing.ContainsKey(item2.PartNumber) && _MainWindow.PD_Pricing[item2.PartNumber].Manufacturer.ToUpper() != "QUAVIVAN")
                                {
                                    if (partsDict.ContainsKey(item2.PartNumber))
                                    {
                                        var kitItem = partsDict[item2.PartNumber];
                                        thirdpartyitems += $"[{item2.PartNumber}] {item2.Description}\n";
                                        if (kitItem.SubItemsExt.Count > 0)
                                        {
                                            foreach (var kt in kitItem.SubItemsExt)
                                            {
                                                thirdpartyitems += $"* [{kt.PartNumber}] ({kt.Qty}) {kt.Description}\n";
                                            }
                                        }
                                    }
                                    else
                                        thirdpartyitems += $"[{item2.PartNumber}] {item2.Description}\n";
                                }
                            }
                        }
                        if (purchase.Parts.Count > 0)
                        {
                            thirdpartyitems += $"\n";
                            foreach (var item in purchase.Parts)
                            {
                                if (item.PartNumber.ToUpper() == "SURCHARGE")
                                    continue;

                                var partInfo = "Part";
                                if (_MainWindow.PartsDictionary.ContainsKey(item.PartNumber))
                                {
                                    item.Manufacturer = _MainWindow.PartsDictionary[item.PartNumber].Manufacturer;
                                    partInfo = "Part";
                                }

                                if (_MainWindow.QuoteItemsDictionary.ContainsKey(item.PartNumber))
                                {
                                    item.Manufacturer = componentsDict2[item.PartNumber].Manufacturer;
                                    partInfo = "Quote Item";
                                }

                                if (item.Manufacturer.ToUpper() != "QUAVIVAN")
                                {
                                    if (partsDict.ContainsKey(item.PartNumber))
                                    {
                                        var kitItem = partsDict[item.PartNumber];
                                        thirdpartyitems += $"{partInfo}# [{item.PartNumber}] {item.Description}\n";
                                        thirdpartyitems += $"    * [{kitItem.PartNumber}] {kitItem.Description}\n";
                                    }
                                    else
                                        thirdpartyitems += $"{partInfo}# [{item.PartNumber}] {item.Description}\n";
                                }
                            }
                        }
                    }

                    // Here the window title carries the company abbreviation, the project name and
                    // the purchase ID. The subject is a copy of that title, not the incoming
                    // subject with the project name appended as in the other cases.
                    Title = $"Design Review Required [{purchase.CompanyAbbrev}] {purchase.ProjectName} ({purchase.PurchaseID})";
                    SubjectTb.Text = Title;
                    message += $"{_DoNotReply}\n\n";
                    message += $"This notification is to inform you that the purchase noted below has been accepted and is ready for the Design Review.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {purchase.Status}\n\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    message += $"Please note that this shipment will be delivered to the address indicated below.  If this address is incomplete, your shipment may be delayed.  If an updated shipping address is required, please contact the Order Fulfillment department.\n\n";
                    if (purchase.FQNumber != string.Empty)
                    {
                        message += $"Freight Quote #: {purchase.FQNumber}\n";
                    }
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    if (thirdpartyitems != string.Empty && thirdpartyitems != $"\n")
                    {
                        message += $"This purchase contains the following 3rd Party Items:\n";
                        message += $"{thirdpartyitems}";
                    }
                    if (purchase.HasCustom)
                    {
                        if (determineCustomItems)
                        {
                            customitems = string.Empty;
                            foreach (var item in purchase.Detail)
                            {
                                foreach (var item2 in item.ComponentsDictionary.Values)
                                {
                                    if (_MainWindow.PD_Pricing.ContainsKey(item2.PartNumber) && (_MainWindow.PD_Pricing[item2.PartNumber].MinLeadTime != 0 || _MainWindow.PD_Pricing[item2.PartNumber].EngFlag))
                                    {
                                        if (partsDict.ContainsKey(item2.PartNumber))
                                        {
                                            var kitItem = partsDict[item2.PartNumber];
                                            customitems += $"[{item2.PartNumber}] {item2.Description}\n";
                                            if (kitItem.SubItemsExt.Count > 0)
                                            {
                                                foreach (var kt in kitItem.SubItemsExt)
                                                {
                                                    customitems += $"* [{kt.PartNumber}] ({kt.Qty}) {kt.Description}\n";
                                                }
                                            }
                                        }
                                        else
                                            customitems += $"[{item2.PartNumber}] {item2.Description}\n";
                                    }
                                }
                            }
                            if (purchase.Parts.Count > 0)
                            {
                                customitems += $"\n";
                                foreach (var item in purchase.Parts)
                                {
                                    if (_MainWindow.PartsDictionary.ContainsKey(item.PartNumber))
                                        item.Manufacturer = _MainWindow.PartsDictionary[item.PartNumber].Manufacturer;

                                    if (item.Custom)
                                    {
                                        if (partsDict.ContainsKey(item.PartNumber))
                                        {
                                            var kitItem = partsDict[item.PartNumber];
                                            customitems += $"Part# [{item.PartNumber}] {item.Description}\n";
                                            customitems += $"    * [{kitItem.PartNumber}] {kitItem.Description}\n";
                                        }
                                        else
                                            customitems += $"Part# [{item.PartNumber}] {item.Description}\n";
                                    }
                                }
                            }
                        }
                        if (customitems != string.Empty && customitems != $"\n")
                        {
                            message += $"This purchase contains the following Custom Items:\n";
                            message += $"{customitems}";
                        }
                    }
                    message += $"\n";
                    message += $"If this order was placed in error and you want to cancel, please call Quavivan right away. (555)010-0199\n\n";
                    message += $"As a reminder, you can check the status of all orders on file at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Load button in the toolbar.";
                    MessageTb.Text = message;
                    break;
                case "Quavivan Purchase Rejected":

                    Title = "Purchase Rejected";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the order noted below has been rejected. There are a variety of reasons why orders can be rejected. Please contact your Quavivan Order Fulfillment Team at (555)010-0199 to further discuss the status of this order.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    // The Status line is fixed text here, regardless of what purchase.Status
                    // holds. The same is true of the cancelled, on hold, released, on-dock,
                    // shipped, awaiting parts and freight or ship-date cases below, so their
                    // bodies never reflect the stored status.
                    message += $"Status: Rejected\n\n";
                    if (purchase.CustomerNotes != string.Empty)
                        message += $"Notes: {purchase.CustomerNotes}\n\n";
                    message += $"As a reminder, you can check the status of all orders on file at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Load button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Quavivan Purchase Cancelled":

                    Title = $"Purchase Cancelled";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the order noted below has been cancelled. Please contact your Quavivan Order Fulfillment Team at (555)010-0199 to further discuss this order if you have any further questions or feel that an error has been made.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"Cancelled"}\n\n";
                    // The closing reminder here points to the Purchase Dashboard button. The
                    // submission, acceptance, design review and backorder cases point to the Load
                    // button instead.
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Quavivan Purchase On Hold":

                    Title = "Purchase On Hold";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the order noted below has been placed on hold. There are a variety of reasons why holds can be placed on orders. Please contact your Quavivan Order Fulfillment Team at (555)010-0199 to further discuss the status of this order.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"On Hold"}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Quavivan Purchase Released":

                    Title = "Purchase Released";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the order noted below has been released for production. Your estimated shipment date is also provided below. Your next notification for this order will be sent once production has been completed.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"Released"}\n\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    message += $"Please note that this shipment will be delivered to the address indicated below.  If this address is incomplete, your shipment may be delayed.  If an updated shipping address is required, please contact the Order Fulfillment department.\n\n";
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    // The released notice adds a carrier line when ShippingCompany is set. No
                    // GetDeliveryOrInstallData call runs in this case, so the address comes from
                    // the purchase exactly as it was passed in.
                    if (purchase.ShippingCompany != string.Empty)
                    {
                        message += $"Carrier: {purchase.ShippingCompany}\n\n";
                    }
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Quavivan Purchase On-Dock":

                    Title = "Quavivan Purchase On-Dock";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that production for the order noted below has been completed and your equipment is being prepared for shipment. Your next notification for this order will be sent upon shipment.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"On Dock"}\n\n";
                    // The on-dock notice prints the contact and address before the ship dates,
                    // while the release and acceptance cases print the dates first. It takes
                    // DeliveryData from the purchase as passed in.
                    message += $"The delivery address is provided below along with your estimated shipment date and a listing of any back ordered items that will not be included with this shipment.\n\nIf this delivery address is not correct, please contact the Quavivan Shipping Department as soon as possible.\n\n";
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    if (purchase.ShippingCompany != string.Empty)
                    {
                        message += $"Carrier: {purchase.ShippingCompany}\n\n";
                    }
                    if (purchase.CustomerNotes != string.Empty)
                        message += $"Notes: {purchase.CustomerNotes}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Quavivan Purchase Shipped":

                    Title = "Purchase Shipped";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the order noted below is on its way to the delivery address provided with the order. Tracking information along with any notes regarding this order are provided below.\n\nThis completes the scheduled notifications for this order.\n\nYour Quavivan team thanks you for your purchase!\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"Shipped"}\n\n";
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    // The shipping company and the tracking number are each optional and
                    // independent of each other. A tracking number with no company still prints
                    // its own line.
                    if (purchase.ShippingCompany != string.Empty)
                        message += $"Shipping Company: {purchase.ShippingCompany}\n\n";
                    if (purchase.TrackingNumber != string.Empty)
                        message += $"Tracking/PRO#: {purchase.TrackingNumber}\n\n";
                    if (purchase.CustomerNotes != string.Empty)
                        message += $"Notes: {purchase.CustomerNotes}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "On Dock Awaiting Parts":
                    Title = "(Awaiting Parts) Quavivan Purchase On-Dock";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the purchase noted below has been assigned a status of \"On Dock – Awaiting Parts\". Please see the notes at the bottom of this notification for a list of the delayed items for this order.\n\nIf Quavivan chooses to ship this order without one or more of the delayed items included, the status will be changed to \"Shipped with Backorder\", and you will receive a notification with tracking information along with a list of the items that have been placed on backorder.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"On Dock Awaiting Parts"}\n\n";
                    if (purchase.CustomerNotes != string.Empty)
                        message += $"Notes: {purchase.CustomerNotes}\n\n";
                    // Each entry of AwaitingPartsList is printed on its own line through string
                    // interpolation, so the entry's ToString result is what appears. An empty list
                    // prints no heading at all.
                    if (purchase.AwaitingPartsList.Count > 0)
                    {
                        string partsList = string.Empty;
                        foreach (var item in purchase.AwaitingPartsList)
                        {
                            partsList += $"{item}\n";
                        }
                        // Example: two entries give "first", a newline, "second", a newline, and
                        // then the two newlines added here. The list is followed by a blank line
                        // before the closing reminder.
                        message += $"Waiting for the following Parts:\n{partsList}\n\n";
                    }
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Shipped with Backorder":

                    Title = "(w/ Backorder) Quavivan Purchase Shipped";
                    // Compared with the plain shipped case, only the title and the opening
                    // paragraph change. The Status line still reads "Shipped", and the address
                    // comes from the purchase as passed in.
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the purchase noted below is on its way to the delivery address provided with the order. Tracking information is provided below. Please note that this order contains parts that have been backordered and will not arrive complete.\n\nA backorder email notification will be sent containing information about the backordered items for this order.\n\nPlease refer to Purchase Manager for details regarding the status of the backordered items along with the expected ship date.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"Shipped"}\n\n";
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    if (purchase.ShippingCompany != string.Empty)
                        message += $"Shipping Company: {purchase.ShippingCompany}\n\n";
                    if (purchase.TrackingNumber != string.Empty)
                        message += $"Tracking/PRO#: {purchase.TrackingNumber}\n\n";
                    if (purchase.CustomerNotes != string.Empty)
                        message += $"Notes: {purchase.CustomerNotes}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Delivery Address Modified":

                    Title = "Delivery Address Modified";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the delivery address for the order noted below has been modified.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {purchase.Status}\n\n";
                    message += $"The delivery address is provided below along with your estimated shipment date.\n\nIf this delivery address is not correct, please contact the Quavivan Shipping Department as soon as possible.\n\n";
                    // Here the delivery data is refreshed only after the status paragraph has been
                    // written. Only the lines that follow depend on the refreshed purchase.
                    purchase = GetDeliveryOrInstallData(purchase, true, false);
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    if (purchase.CustomerNotes != string.Empty)
                        message += $"Notes: {purchase.CustomerNotes}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Install Address Modified":

                    Title = "Install Address Modified";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the install address for the order noted below has been modified.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {purchase.Status}\n\n";
                    message += $"The install address is provided below along with your estimated shipment date.\n\nIf this install address is not correct, please contact the Quavivan Shipping Department as soon as possible.\n\n";
                    // The install case asks GetDeliveryOrInstallData with the flag pair reversed
                    // and then reads only InstallData. No delivery lines are printed in this
                    // notice.
                    purchase = GetDeliveryOrInstallData(purchase, false, true);
                    if (purchase.InstallData.InstallContactName != string.Empty)
                    {
                        message += $"Install Contact: {purchase.InstallData.InstallContactName}\n";
                        if (purchase.InstallData.InstallContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.InstallData.InstallContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Install Address:\n";
                    message += $"{purchase.InstallData.InstallAddress1}\n";
                    if (purchase.InstallData.InstallAddress2 != string.Empty)
                        message += $"{purchase.InstallData.InstallAddress2}\n";
                    // The install city line puts a comma after the city but only a space between
                    // the state and the zip code. The delivery blocks separate all three values
                    // with commas.
                    message += $"{purchase.InstallData.InstallCity}, {purchase.InstallData.InstallState} {purchase.InstallData.InstallZip}\n";
                    message += $"{purchase.InstallData.InstallCountry}\n\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    if (purchase.CustomerNotes != string.Empty)
                        message += $"Notes: {purchase.CustomerNotes}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Freight Updated":
                    Title = "Freight Updated";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that a freight estimate has been applied to the order noted below. We ask that you access this order in Quavivan Purchase Manager (or the Purchase Manager Load interface) and accept the freight quote. This will complete the submittal process and begin the processing of your order.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"Pending"}\n\n";
                    if (purchase.ShippingCompany != string.Empty)
                        message += $"Shipping Company: {purchase.ShippingCompany}\n\n";
                    if (purchase.TrackingNumber != string.Empty)
                        message += $"Tracking/PRO#: {purchase.TrackingNumber}\n\n";
                    // The amount shown as "Freight Estimate" is FreightFinal, formatted by
                    // Numbers.ConvertToCurrencyText. FreightEstimate is not read anywhere in this
                    // case.
                    message += $"Freight Estimate: {Numbers.ConvertToCurrencyText(purchase.FreightFinal)}\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    purchase = GetDeliveryOrInstallData(purchase, true, false);
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Est. Ship Date Changed":

                    Title = "Estimated Ship Date Changed";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that your estimated ship date changed and is noted below.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"Pending"}\n\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    purchase = GetDeliveryOrInstallData(purchase, true, false);
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Adj. Ship Date Changed":

                    Title = "Adjusted Ship Date Changed";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that your adjusted ship date changed and is noted below.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"Pending"}\n\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    purchase = GetDeliveryOrInstallData(purchase, true, false);
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Adj. Ship Date Updated":

                    Title = "Adjusted Ship Date Updated";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that your adjusted ship date was updated and is noted below.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"Pending"}\n\n";
                    // The estimated ship date gets two tabs after its label when extra is set and
                    // one tab otherwise. The two-tab form matches the "New Adj. Ship Date" line
                    // that extra can add below.
                    if (extra != string.Empty )
                    {
                        message += $"Est. Ship Date:\t\t{purchase.ProjectEstShipDate}\n\n";
                    }
                    else
                        message += $"Est. Ship Date:\t{purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    // The adjusted date block takes one of two shapes. With no usable previous
                    // adjusted date and a non-blank extra, a single "Adj. Ship Date" line shows
                    // extra. Otherwise the block shows the previous date, when one is set, and
                    // then the new one. Example: previous date Y and extra X print "Prev." Y
                    // followed by "New" X; previous Y with an empty extra prints only the "Prev."
                    // line.
                    if ((purchase.AdjShipDate.Trim() == string.Empty || purchase.AdjShipDate.Contains("1/1/1900")) && extra.Trim() != string.Empty)
                    {
                        if (extra.Trim() != string.Empty && !extra.Contains("1/1/1900"))
                            message += $"Adj. Ship Date:\t{extra}\n\n";
                    }
                    else
                    {
                        if (purchase.AdjShipDate.Trim() != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                            message += $"Prev. Adj. Ship Date:\t{purchase.AdjShipDate}\n";
                        // When extra is empty or contains the filtered default date string, the
                        // "New" line is replaced by a bare newline. The block still ends with the
                        // blank line that the rest of the body expects.
                        if (extra != string.Empty && !extra.Contains("1/1/1900"))
                            message += $"New Adj. Ship Date:\t\t{extra}\n\n";
                        else
                            message += $"\n";
                    }
                    purchase = GetDeliveryOrInstallData(purchase, true, false);
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    message += $"As a reminder, you can check the status of all orders at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Purchase Dashboard button in the toolbar.";
                    MessageTb.Text = message;

                    break;
                case "Freight Quote Rejected":

                    Title = "Freight Quote Rejected";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that the freight estimate has been rejected.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {"Pending"}\n\n";
                    message += $"Rejected Freight Estimate: {Numbers.ConvertToCurrencyText(purchase.FreightFinal)}\n";
                    message += $"Est. Ship Date: {purchase.ProjectEstShipDate}\n\n";
                    if (purchase.HoldToDate != string.Empty && !purchase.HoldToDate.Contains("1/1/1900"))
                        message += $"Hold To Ship Date: {purchase.HoldToDate}\n\n";
                    if (purchase.AdjShipDate != string.Empty && !purchase.AdjShipDate.Contains("1/1/1900"))
                        message += $"Adj. Ship Date: {purchase.AdjShipDate}\n\n";
                    message += $"Reason for Rejection:\n\n";
                    MessageTb.Text = message;
                    // The body ends on the "Reason for Rejection" heading alone. ScrollToBottom
                    // brings that heading into view, and Focus gives MessageTb keyboard focus so
                    // the reason can be typed straight away.
                    MessageScroller.ScrollToBottom();
                    MessageTb.Focus();
                    break;
                case "Freight Quote Needed":

                    Title = "Freight Quote Needed";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that a freight calculation is needed for the following Purchase.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {purchase.Status}\n\n";
                    // The quote request notices stop after the Status line, then scroll to the end
                    // and take focus like the rejection case. For these subjects, the automatic
                    // send at the end still runs whenever the user class test raised skipSend.
                    MessageTb.Text = message;
                    MessageScroller.ScrollToBottom();
                    MessageTb.Focus();
                    break;
                case "Parts Quote Needed":

                    Title = "Parts Quote Needed";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you that a Parts Quote is needed for the following Purchase.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    // In this notice the project number comes before the PO number, the reverse of
                    // the order used by the other cases.
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {purchase.Status}\n\n";
                    MessageTb.Text = message;
                    MessageScroller.ScrollToBottom();
                    MessageTb.Focus();
                    break;
                case "Purchase Parts Updated":

                    Title = "Purchase Parts Updated";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message = $"This notification is to inform you your requested Parts have been updated for the following Purchase.\n\n";
                    message += $"Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {purchase.Status}\n\n";
                    purchase = GetDeliveryOrInstallData(purchase, true, false);
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    if (purchase.Parts.Count > 0)
                    {
                        foreach (var item in purchase.Parts)
                        {
                            // A part shows its color only when both Material and Color are set and
                            // neither is "---". Example: Material "Oak", Color "White", Qty 2
                            // gives "[P1] desc White (2)". Material "---" with the same color
                            // gives "[P1] desc --- (2)". Each part line starts with a tab.
                            if (item.Material != string.Empty && item.Material != "---" && item.Color != string.Empty && item.Color != "---")
                                message += $"\t[{item.PartNumber}] {item.Description} {item.Color} ({item.Qty})\n";
                            else
                                message += $"\t[{item.PartNumber}] {item.Description} {"---"} ({item.Qty})\n";
                        }
                    }
                    // The closing instruction starts with a newline, so it is separated from the
                    // last part line. When the purchase has no parts, it follows the blank line
                    // that closes the address block.
                    message += $"\nPlease open the Purchase Manager and approve the updated Parts.\nYou can check if there are any pending Part Updates by click File > Check Pending Part Updates in the Purchase Manager.";
                    MessageTb.Text = message;
                    MessageScroller.ScrollToBottom();
                    MessageTb.Focus();
                    break;

                case "Quavivan Backorder Created":

                    Title = "Backorder Sent";
                    SubjectTb.Text = $"{emaildata.Subject} - [{purchase.ProjectName}]";
                    message += $"{_DoNotReply}\n\n";
                    message += $"This notification is to inform you that the backorder noted below has been submitted successfully.\n\n";
                    message += $"Backorder Purchase ID: {purchase.PurchaseID}\n";
                    message += $"Original Purchase ID: {purchase.ReferencePurchaseID}\n";
                    message += $"Distributor: {purchase.CompanyName}\n";
                    message += $"Project Name: {purchase.ProjectName}\n";
                    message += $"PO#: {purchase.ProjectPONum}\n";
                    message += $"Project #: {purchase.ProjectNumber}\n";
                    if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty)
                        message += $"Promotion: {purchase.PromoBoxSelection}\n";
                    message += $"Status: {purchase.Status}\n\n";
                    // The "Backorder Items" heading is printed only when at least one of the three
                    // sources has entries. The lines follow in a fixed order: detail lines, then
                    // backorder items, then loose parts. Every line has the form "(qty) part
                    // description".
                    if (purchase.Detail.Count > 0 || purchase.BackorderItems.Count > 0 || purchase.Parts.Count > 0)
                    {
                        message += $"Backorder Items:\n";
                        if (purchase.Detail.Count > 0)
                        {
                            foreach (var res in purchase.Detail)
                            {
                                message += $"({res.Qty}) {res.PartNumber} {res.Description} \n";
                            }
                        }
                        if (purchase.BackorderItems.Count > 0)
                        {
                            foreach (var res in purchase.BackorderItems)
                            {
                                // BackorderItems is enumerated as key/value pairs, and every entry
                                // in each Value collection gets its own line. The keys themselves
                                // are never printed.
                                foreach (var res1 in res.Value)
                                    message += $"({res1.Qty}) {res1.PartNumber} {res1.Description} \n";
                            }
                        }
                        if (purchase.Parts.Count > 0)
                        {
                            foreach (var res in purchase.Parts)
                            {
                                message += $"({res.Qty}) {res.PartNumber} {res.Description} \n";
                            }
                        }
                        message += $"\n";
                    }
                    message += $"Please note that this shipment will be delivered to the address indicated below.  If this address is incomplete, your shipment may be delayed.  If an updated shipping address is required, please contact the Order Fulfillment department.\n\n";
                    if (purchase.FQNumber != string.Empty)
                    {
                        message += $"Freight Quote #: {purchase.FQNumber}\n";
                    }
                    purchase = GetDeliveryOrInstallData(purchase, true, false);
                    if (purchase.DeliveryData.DeliveryContactName != string.Empty)
                    {
                        message += $"Delivery Contact: {purchase.DeliveryData.DeliveryContactName}\n";
                        if (purchase.DeliveryData.DeliveryContactPhone != string.Empty)
                            message += $"Contact Phone#: {purchase.DeliveryData.DeliveryContactPhone}\n";
                        else
                            message += $"\n";
                    }
                    message += $"Delivery Address:\n";
                    message += $"{purchase.DeliveryData.DeliveryAddress1}\n";
                    if (purchase.DeliveryData.DeliveryAddress2 != string.Empty)
                        message += $"{purchase.DeliveryData.DeliveryAddress2}\n";
                    message += $"{purchase.DeliveryData.DeliveryCity}, {purchase.DeliveryData.DeliveryState}, {purchase.DeliveryData.DeliveryZip}\n";
                    message += $"{purchase.DeliveryData.DeliveryCountry}\n\n";
                    if (purchase.CustomerNotes != string.Empty)
                        message += $"Notes: {purchase.CustomerNotes}\n\n";
                    message += $"As a reminder, you can check the status of all orders on file at any time by accessing your order history using Quavivan Purchase Manager and clicking the blue Load button in the toolbar.";
                    MessageTb.Text = message;
                    break;

                case "Customer Journey":

                    Title = "Customer Journey";
                    // The Customer Journey notice uses its own subject, "[CJ]" followed by the
                    // project name, and has no opening paragraph and no _DoNotReply text.
                    SubjectTb.Text = $"[CJ] {purchase.ProjectName}";
                    // Every field in this notice falls back to "N/A" when empty, so no line is
                    // ever printed with a blank value.
                    message += $"Project Name: {(purchase.ProjectName != string.Empty ? purchase.ProjectName : "N/A")}\n";
                    message += $"Purchase ID: {(purchase.PurchaseID != string.Empty ? purchase.PurchaseID : "N/A")}\n";
                    message += $"Sales Order #: {(purchase.SONumber != string.Empty ? purchase.SONumber : "N/A")}\n";
                    message += $"Project #: {(purchase.ProjectNumber != string.Empty ? purchase.ProjectNumber : "N/A")}\n";
                    message += $"PO#: {(purchase.ProjectPONum != string.Empty ? purchase.ProjectPONum : "N/A")}\n\n";
                    message += $"Purchase Date: {(purchase.Date != string.Empty ? purchase.Date : "N/A")}\n";
                    message += $"Ship Date: {(purchase.ShipDateTime != string.Empty ? purchase.ShipDateTime : "N/A")}\n";

                    // A shipped purchase with a ship date count of 0 is shown as having 1. The
                    // value is written to purchase.ShipDateCount itself, not only into the text.
                    if (purchase.Status == "Shipped" && purchase.ShipDateCount == 0)
                        purchase.ShipDateCount = 1;

                    message += $"Ship Date Count: {purchase.ShipDateCount}\n\n";
                    message += $"Distributor: {(purchase.CompanyName != string.Empty ? purchase.CompanyName : "N/A")}\n";
                    message += $"Contact Name: {(purchase.ContactName != string.Empty ? purchase.ContactName : "N/A")}\n";
                    message += $"Contact Phone: {(purchase.ContactPhone != string.Empty ? purchase.ContactPhone : "N/A")}\n";
                    message += $"Contact Cell: {(purchase.ContactCell != string.Empty ? purchase.ContactCell : "N/A")}\n";
                    message += $"Contact Email: {(purchase.ContactEmail != string.Empty ? purchase.ContactEmail : "N/A")}\n";
                    // Each half of the sales responsible name falls back on its own. Example:
                    // first name F and last name L print "F L". An empty first name prints "[N/A]
                    // L". An empty last name prints "F [N/A]". The trailing space in the first
                    // half keeps the two halves apart in every combination.
                    message += $"Sales Responsible: {(purchase.SalesResponsibleFirstName != string.Empty ? purchase.SalesResponsibleFirstName + " " : "[N/A] ")}";
                    message += $"{(purchase.SalesResponsibleLastName != string.Empty ? purchase.SalesResponsibleLastName : "[N/A]")}\n";
                    MessageTb.Text = message;
                    break;
            }

            // No shown case leaves MessageTb empty, so this fallback applies when the subject
            // matches no case. The body is then the message text the EmailData already carried,
            // shown unchanged.
            if (MessageTb.Text == string.Empty)
                MessageTb.Text = emaildata.Message;

            // closeAfterSend is set before the optional Send call below, so any code in Send that
            // reads it already sees true, whichever path leads to Send.
            closeAfterSend = true;

            // When skipSend was raised by the user class test at the top, Send runs here, during
            // construction, after the subject and body have been filled in.
            if (skipSend)
                Send();
        }
    }
}
