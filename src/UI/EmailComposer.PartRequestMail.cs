/*
 * Builds the text of a notification email for a parts request or parts quote and, for most users,
 * sends it at once. The constructor stores the main window, company name and email data, and sets
 * up the TLS label, the attachment panel and the collapsed SMTP row. It then passes the email data
 * to Initialize_Recipients and picks one of five body templates by matching the subject exactly.
 * Each template appends lines to one local string in a fixed order and writes it to MessageTb at
 * the end of its case. Building a body can replace the record's attached-file list and query an
 * SFTP folder, so construction can wait on remote calls and retry delays. After the body is set,
 * closeAfterSend is raised and Send runs unless the user belongs to the one excluded user class.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;


using PlayDesignerData;

using Renci.SshNet;

using MailKit;
using MimeKit.Text;
using MimeKit;
using MailKit.Net.Smtp;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for EmailComposer.xaml
    /// </summary>
    public partial class EmailComposer : Window
    {

        /// <summary>
        /// Takes the main window, the request record whose fields fill the body, the email data,
        /// and the selected company name. The email data's Subject chooses the template, and its
        /// Message is the fallback body. Everything is done in the constructor, so the window's
        /// text is complete, and possibly already sent, before the caller gets the instance back.
        /// </summary>
        public EmailComposer(MainWindow mw, PartRequestRecordExt prr, EmailData emaildata, string fullErrorMessage, string CompanyName)
        {
            // Must run before anything else. Every later step writes to named XAML controls such
            // as UseTLSBtn, AttachmentStack, SMTPRow, SubjectTb and MessageTb, and those exist
            // only once the markup has been loaded.
            InitializeComponent();
            // The user checks below read the user information through this field rather than
            // through the parameter, so the field must be assigned before them.
            _MainWindow = mw;
            // The label is set once from the main window's TLS flag as it stands during
            // construction. It reads "TLS On" when mw.NS.TLS is true and "TLS Off" otherwise.
            // Later changes to the flag do not update it here.
            UseTLSBtn.Content = mw.NS.TLS ? "TLS On" : "TLS Off";
            // The attachment panel is shown only when the logged-in user name equals the
            // configured developer user under C#'s ordinal, case-sensitive string ==. For every
            // other user it is collapsed, which also removes it from layout rather than just
            // hiding it.
            if(_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser) AttachmentStack.Visibility = Visibility.Visible;
            else AttachmentStack.Visibility = Visibility.Collapsed;
            // The field takes the CompanyName parameter, not prr.CompanyName, so the two can
            // differ. The Distributor line in every body below prints the record's value, not this
            // one.
            _SelectedCompany = CompanyName;
            // Unlike the attachment panel, the address book button is made visible for every user,
            // with no user check.
            AddressBookBtn.Visibility = Visibility.Visible;
            // SMTPEdits starts false and is set only for non-Quavivan users. It later triggers the
            // automatic send.
            bool SMTPEdits = false;
            // Assigned before the subject switch and before the Send call at the end, so the field
            // already holds the incoming email data when Send starts.
            _EmailData = emaildata;

            // The user class is upper-cased before the compare. Any letter-case spelling of the
            // excluded class keeps SMTPEdits false. Any other value, including an empty string,
            // turns on the automatic send at the end of the constructor.
            if (_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
            {
                SMTPEdits = true;
            }

            // The SMTP row is collapsed to zero height for every user. UpdateLayout then forces an
            // immediate layout pass, so the grid is measured with that row hidden before the body
            // text is filled in.
            SMTPRow.Height = new GridLength(0);
            this.UpdateLayout();

            // Message gathers the whole body for whichever case runs. Each case assigns
            // MessageTb.Text only after its last append, so the text box never holds a half-built
            // body.
            string Message = string.Empty;

            // Recipients are set up from the email data before any template runs, so their setup
            // does not depend on which subject matches.
            Initialize_Recipients(emaildata);

            //? Check the applicable email option and build out the initial body based on defaults.
            switch (emaildata.Subject)
            {
                // Case labels are exact, case-sensitive string matches. A subject that differs
                // only in letter case or spacing matches none of the five cases. The body then
                // comes from the fallback after the switch.
                case "Parts Request Cancelled":
                    // The window title is fixed per case, while SubjectTb receives the subject
                    // string itself, which is the same text that selected this case.
                    this.Title = "Parts Request Cancelled by Quavivan";
                    SubjectTb.Text = emaildata.Subject;
                    // _DoNotReply opens every templated body, followed by one blank line. Because
                    // of this, a templated body is never an empty string, even when all record
                    // fields are empty.
                    Message += string.Format("{0}\n\n", _DoNotReply);
                    Message += string.Format("This notification is to inform you that the Parts Request noted below has been cancelled.\n\n");
                    // The three request templates print PRNumber here. The two quote templates
                    // print PQNumber instead.
                    Message += string.Format("Parts Request #: {0}\n", prr.PRNumber);
                    Message += string.Format("Distributor: {0}\n", prr.CompanyName);

                    // The person line is chosen in priority order: both sales names, first name
                    // only, last name only, and then the contact found by ContactID. For example,
                    // a first name with an empty last name gives "Salesperson Responsible:"
                    // followed by just the first name. A contact match switches the label to
                    // "Contact Name:".
                    string salesertext = string.Empty;

                    if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext = string.Format("Salesperson Responsible: {0} {1}", prr.SalesResponsibleFirstName, prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName == string.Empty) salesertext = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleFirstName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName == string.Empty)
                    {
                        // With both sales names empty, a non-empty ContactID is the only way to
                        // fill the line. An empty ContactID leaves salesertext as an empty string.
                        if (prr.ContactID != string.Empty)
                        {
                            // The lookup uses the request's ContactID.
                            DistributorContactExt dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            // The call is repeated once after a delay when it returns null. If it
                            // is still null, no contact line is produced.
                            if (dist == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            }
                            
                            // A contact whose first name is empty is skipped even if its last name
                            // is set, so the person text stays empty. A found contact prints first
                            // and last name separated by one space.
                            if (dist != null && dist.Contact_First_Name != string.Empty)
                            {
                                salesertext = string.Format("Contact Name: {0} {1}", dist.Contact_First_Name, dist.Contact_Last_Name);
                            }
                        }
                    }

                    // This line is written even when no name was found. In that case the body gets
                    // a bare blank line at this spot, so the lines that follow keep their place.
                    Message += string.Format("{0}\n", salesertext);
                    Message += string.Format("Project Name: {0}\n\n", prr.ProjectName);

                    // The three existing-playground lines appear only when YearOrdered is
                    // non-empty. An empty year drops the whole block, System Type included, even
                    // if SystemType has a value.
                    if (prr.YearOrdered != string.Empty)
                    {
                        Message += string.Format("Existing Playground: Yes\n");
                        Message += string.Format("Year Ordered: {0}\n", prr.YearOrdered);
                        Message += string.Format("System Type: {0}\n", prr.SystemType);
                    }

                    // The reason line is unconditional and is followed by a blank line before the
                    // parts heading.
                    Message += string.Format("Reason: {0}\n\n", prr.ReqReason);

                    Message += string.Format("The following parts were requested:\n");
                    // Parts appear in the order PurchasesPartsList enumerates them. An empty list
                    // leaves only the heading line before the next section.
                    foreach (var part in prr.PurchasesPartsList)
                    {
                        // Only the exact string "0" counts as unpriced. Values such as "0.00" or
                        // "$0" take the priced branch and show zero prices.
                        if (part.MSRP != "0")
                        {
                            double dtemp = 0;
                            // qtemp starts at 1, but TryParse writes 0 to its out value whenever
                            // parsing fails. An unparsable quantity therefore gives a total of 0,
                            // not the per-unit price.
                            double qtemp = 1;
                            double dpertemp = 0;
                            // Dollar signs and spaces are stripped before parsing, so "$ 120.00"
                            // parses as 120. An MSRP that still fails to parse yields 0, and both
                            // computed prices become 0.
                            double.TryParse(part.MSRP.Replace("$", "").Replace(" ", ""), out dtemp);
                            // Only the percent sign is removed, so "25%" becomes 25. An unparsable
                            // discount yields 0, which leaves the full MSRP as the discounted
                            // price.
                            double.TryParse(part.Discount.Replace("%", ""), out dpertemp);
                            double.TryParse(part.Qty, out qtemp);
                            // Worked example: MSRP 120 with discount 25 gives 120 × ((100 − 25) /
                            // 100) = 90 each. Parsing uses the current culture, so the decimal
                            // separator the strings need follows the machine's regional settings.
                            double dprice = dtemp * ((100 - dpertemp) / 100);
                            // Continuing the example, a quantity of 3 gives 90 × 3 = 270 as the
                            // total discounted price.
                            double tprice = dprice * qtemp;
                            // Retail and Discount are printed as the original strings. The two
                            // computed prices use default double formatting, so 90 prints as "90",
                            // with no currency sign and no fixed decimal places. The price details
                            // sit on a second, tab-indented line under the part line.
                            Message += string.Format("({0}) [{1}] {2} {3}\n\tRetail: {4} Discount: {5} Disc. Price Each: {6} Total Disc. Price: {7}\n", part.Qty, part.PartNumber, part.Description, part.Color, part.MSRP, part.Discount, dprice, tprice);
                        }
                        else
                        {
                            // Unpriced parts get only the quantity, bracketed part number,
                            // description and color on a single line.
                            Message += string.Format("({0}) [{1}] {2} {3}\n", part.Qty, part.PartNumber, part.Description, part.Color);
                        }

                    }

                    // In the cancellation body the site block is written only when ShipAddress1 is
                    // non-empty. The other four templates always write it, empty fields included.
                    if (prr.SiteData.ShipAddress1 != string.Empty)
                    {
                        Message += string.Format("\n");
                        Message += string.Format("Site Location:\n");
                        Message += string.Format("Location Name: {0}\n", prr.SiteData.ShipName);
                        Message += string.Format("Address Line 1: {0}\n", prr.SiteData.ShipAddress1);
                        Message += string.Format("Address Line 2: {0}\n", prr.SiteData.ShipAddress2);
                        Message += string.Format("City: {0}\n", prr.SiteData.ShipCity);
                        Message += string.Format("State: {0}\n", prr.SiteData.ShipState);
                        Message += string.Format("Zip: {0}\n", prr.SiteData.ShipPostalCode);
                        Message += string.Format("Country: {0}\n", prr.SiteData.ShipCountry);
                    }

                    // The shipping block follows the same rule in this template: it is skipped
                    // entirely when the shipping ShipAddress1 is empty.
                    if (prr.ShippingDataExt.ShipAddress1 != string.Empty)
                    {
                       Message += string.Format("\n");
                       Message += string.Format("Shipping Information:\n");
                       Message += string.Format("Location Name: {0}\n", prr.ShippingDataExt.ShipName);
                       Message += string.Format("Address Line 1: {0}\n", prr.ShippingDataExt.ShipAddress1);
                       Message += string.Format("Address Line 2: {0}\n", prr.ShippingDataExt.ShipAddress2);
                       Message += string.Format("City: {0}\n", prr.ShippingDataExt.ShipCity);
                       Message += string.Format("State: {0}\n", prr.ShippingDataExt.ShipState);
                       Message += string.Format("Zip: {0}\n", prr.ShippingDataExt.ShipPostalCode);
                       Message += string.Format("Country: {0}\n", prr.ShippingDataExt.ShipCountry);
                    }

                    // The freight quote block depends only on FQNumber being non-empty, the same
                    // rule in all five templates. A quote amount or notes without a number is not
                    // printed.
                    if (prr.ShippingDataExt.FQNumber != string.Empty)
                    {
                        Message += string.Format("\n");
                        Message += string.Format("FQ# {0}\n", prr.ShippingDataExt.FQNumber);
                        Message += string.Format("Carrier: {0}\n", prr.ShippingDataExt.FQCarrier);
                        Message += string.Format("Quote Amount: {0}\n", prr.ShippingDataExt.FQAmount);
                        Message += string.Format("FQ Notes: {0}\n", prr.ShippingDataExt.FQNotes);
                    }

                    // The cancellation body ends here. It never lists attachments and makes no
                    // file-list or SFTP calls.
                    MessageTb.Text = Message;
                    break;

                // The submission body matches the cancellation body through the parts list. It
                // differs in always writing the site and shipping blocks and in adding an
                // attachment list.
                case "Parts Request Sent":
                    this.Title = "Parts Request Submitted to Quavivan";
                    SubjectTb.Text = emaildata.Subject;
                    Message += string.Format("{0}\n\n", _DoNotReply);
                    Message += string.Format("This notification is to inform you that the Parts Request noted below has been submitted successfully.\n\n");
                    Message += string.Format("Parts Request #: {0}\n", prr.PRNumber);
                    Message += string.Format("Distributor: {0}\n", prr.CompanyName);

                    string salesertext2 = string.Empty;

                    if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext2 = string.Format("Salesperson Responsible: {0} {1}", prr.SalesResponsibleFirstName, prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName == string.Empty) salesertext2 = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleFirstName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext2 = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName == string.Empty)
                    {
                        if (prr.ContactID != string.Empty)
                        {
                            // This name fallback is the same as in the cancellation case. It reads
                            // the request's contact and retries once when the result is null.
                            DistributorContactExt dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            if (dist == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            }

                            if (dist != null && dist.Contact_First_Name != string.Empty)
                            {
                                salesertext2 = string.Format("Contact Name: {0} {1}", dist.Contact_First_Name, dist.Contact_Last_Name);
                            }
                        }
                    }
                    // As in every template, an empty person text still produces a blank line here.
                    Message += string.Format("{0}\n", salesertext2);
                    Message += string.Format("Project Name: {0}\n\n", prr.ProjectName);

                    if (prr.YearOrdered != string.Empty)
                    {
                        Message += string.Format("Existing Playground: Yes\n");
                        Message += string.Format("Year Ordered: {0}\n", prr.YearOrdered);
                        Message += string.Format("System Type: {0}\n", prr.SystemType);
                    }

                    Message += string.Format("Reason: {0}\n\n", prr.ReqReason);

                    Message += string.Format("The following parts were requested:\n");
                    foreach (var part in prr.PurchasesPartsList)
                    {
                        if (part.MSRP != "0")
                        {
                            double dtemp = 0;
                            double qtemp = 1;
                            double dpertemp = 0;
                            double.TryParse(part.MSRP.Replace("$", "").Replace(" ", ""), out dtemp);
                            double.TryParse(part.Discount.Replace("%", ""), out dpertemp);
                            double.TryParse(part.Qty, out qtemp);
                            double dprice = dtemp * ((100 - dpertemp) / 100);
                            double tprice = dprice * qtemp;
                            Message += string.Format("({0}) [{1}] {2} {3}\n\tRetail: {4} Discount: {5} Disc. Price Each: {6} Total Disc. Price: {7}\n", part.Qty, part.PartNumber, part.Description, part.Color, part.MSRP, part.Discount, dprice, tprice);
                        }
                        else
                        {
                            Message += string.Format("({0}) [{1}] {2} {3}\n", part.Qty, part.PartNumber, part.Description, part.Color);
                        }
                        
                    }

                    // The site and shipping blocks are unconditional here, so a record with no
                    // addresses still prints every label with an empty value.
                    Message += string.Format("\n");
                    Message += string.Format("Site Location:\n");
                    Message += string.Format("Location Name: {0}\n", prr.SiteData.ShipName);
                    Message += string.Format("Address Line 1: {0}\n", prr.SiteData.ShipAddress1);
                    Message += string.Format("Address Line 2: {0}\n", prr.SiteData.ShipAddress2);
                    Message += string.Format("City: {0}\n", prr.SiteData.ShipCity);
                    Message += string.Format("State: {0}\n", prr.SiteData.ShipState);
                    Message += string.Format("Zip: {0}\n", prr.SiteData.ShipPostalCode);
                    Message += string.Format("Country: {0}\n", prr.SiteData.ShipCountry);
                    Message += string.Format("\n");
                    Message += string.Format("Shipping Information:\n");
                    Message += string.Format("Location Name: {0}\n", prr.ShippingDataExt.ShipName);
                    Message += string.Format("Address Line 1: {0}\n", prr.ShippingDataExt.ShipAddress1);
                    Message += string.Format("Address Line 2: {0}\n", prr.ShippingDataExt.ShipAddress2);
                    Message += string.Format("City: {0}\n", prr.ShippingDataExt.ShipCity);
                    Message += string.Format("State: {0}\n", prr.ShippingDataExt.ShipState);
                    Message += string.Format("Zip: {0}\n", prr.ShippingDataExt.ShipPostalCode);
                    Message += string.Format("Country: {0}\n", prr.ShippingDataExt.ShipCountry);

                    if (prr.ShippingDataExt.FQNumber != string.Empty)
                    {
                        Message += string.Format("\n");
                        Message += string.Format("FQ# {0}\n", prr.ShippingDataExt.FQNumber);
                        Message += string.Format("Carrier: {0}\n", prr.ShippingDataExt.FQCarrier);
                        Message += string.Format("Quote Amount: {0}\n", prr.ShippingDataExt.FQAmount);
                        Message += string.Format("FQ Notes: {0}\n", prr.ShippingDataExt.FQNotes);
                    }

                    // Files are fetched only when the record arrives with an empty list. A record
                    // that already carries entries keeps them, and no fetch is made.
                    if (prr.AttachedFilesList.Count == 0)
                    {
                        //! get filenames that exist for the PR#.
                        var noFiles = prr.AttachedFilesList;
                        // The fetch is keyed by PRNumber under the "PartRequestFiles" name. Its
                        // result replaces the list on the record itself, so the caller's record
                        // holds the fetched list once construction finishes.
                        prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                        // A null result means the fetch did not complete. It is retried once after
                        // a delay. If it is still null, the empty list is kept, which skips the
                        // attachment section.
                        if (prr.AttachedFilesList == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                            if (prr.AttachedFilesList == null) prr.AttachedFilesList = noFiles;
                        }
                    }

                    // This template lists only file names, one line per entry taken from each
                    // entry's Value.Name, with no sent or failed marker.
                    if (prr.AttachedFilesList.Count > 0)
                    {
                        string FolderPath = string.Empty;
                        string FolderPathWDate = string.Empty;
                        PlayDesignerConfig pdcfg = new PlayDesignerConfig();
                        PurchaseManager.DataStructures.SFTPCredentials sftp = new PurchaseManager.DataStructures.SFTPCredentials();

                        sftp.Host = Security.Decrypt(pdcfg.SFTP_Host, pdcfg.Salt);
                        sftp.Port = 22;
                        sftp.UserName = Security.Decrypt("<ENCRYPTED_SFTP_USERNAME>", pdcfg.Salt);
                        sftp.Password = Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", pdcfg.Salt);

                        FolderPath = string.Format("/PARTREQ/{0}/", prr.PRNumber);
                        FolderPathWDate = string.Format("{0}ATTACHMENTS/", FolderPath);

                        Message += string.Format("\n");
                        Message += string.Format("File Attachments:\n");
                        foreach (var f in prr.AttachedFilesList)
                        {
                            Message += string.Format("{0}\n", f.Value.Name);
                        }
                    }

                    // The submission body is assigned in one step once the attachment section, if
                    // any, has been appended.
                    MessageTb.Text = Message;
                    break;

                // The update body is built like the submission body, but it labels each attachment
                // from a remote existence check. With many files, building it takes one remote
                // call per file.
                case "Parts Request Updated":
                    this.Title = "Parts Request Updated";
                    SubjectTb.Text = emaildata.Subject;
                    Message += string.Format("{0}\n\n", _DoNotReply);
                    Message += string.Format("This notification is to inform you that the Parts Request noted below has been updated successfully.\n\n");
                    Message += string.Format("Parts Request #: {0}\n", prr.PRNumber);
                    Message += string.Format("Distributor: {0}\n", prr.CompanyName);

                    string salesertext3 = string.Empty;

                    if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext3 = string.Format("Salesperson Responsible: {0} {1}", prr.SalesResponsibleFirstName, prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName == string.Empty) salesertext3 = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleFirstName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext3 = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName == string.Empty)
                    {
                        if (prr.ContactID != string.Empty)
                        {
                            // The same single retry on the contact lookup applies here.
                            DistributorContactExt dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            if (dist == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            }

                            if (dist != null && dist.Contact_First_Name != string.Empty)
                            {
                                salesertext3 = string.Format("Contact Name: {0} {1}", dist.Contact_First_Name, dist.Contact_Last_Name);
                            }
                        }
                    }

                    Message += string.Format("{0}\n", salesertext3);
                    Message += string.Format("Project Name: {0}\n\n", prr.ProjectName);

                    if (prr.YearOrdered != string.Empty)
                    {
                        Message += string.Format("Existing Playground: Yes\n");
                        Message += string.Format("Year Ordered: {0}\n", prr.YearOrdered);
                        Message += string.Format("System Type: {0}\n", prr.SystemType);
                    }

                    Message += string.Format("Reason: {0}\n\n", prr.ReqReason);

                    Message += string.Format("The following parts were requested:\n");
                    foreach (var part in prr.PurchasesPartsList)
                    {
                        if (part.MSRP != "0")
                        {
                            double dtemp = 0;
                            double qtemp = 1;
                            double dpertemp = 0;
                            double.TryParse(part.MSRP.Replace("$", "").Replace(" ", ""), out dtemp);
                            double.TryParse(part.Discount.Replace("%", ""), out dpertemp);
                            double.TryParse(part.Qty, out qtemp);
                            double dprice = dtemp * ((100 - dpertemp) / 100);
                            double tprice = dprice * qtemp;
                            Message += string.Format("({0}) [{1}] {2} {3}\n\tRetail: {4} Discount: {5} Disc. Price Each: {6} Total Disc. Price: {7}\n", part.Qty, part.PartNumber, part.Description, part.Color, part.MSRP, part.Discount, dprice, tprice);
                        }
                        else
                        {
                            Message += string.Format("({0}) [{1}] {2} {3}\n", part.Qty, part.PartNumber, part.Description, part.Color);
                        }
                    }

                    // Site and shipping blocks are always written in this template, unlike in the
                    // cancellation body.
                    Message += string.Format("\n");
                    Message += string.Format("Site Location:\n");
                    Message += string.Format("Location Name: {0}\n", prr.SiteData.ShipName);
                    Message += string.Format("Address Line 1: {0}\n", prr.SiteData.ShipAddress1);
                    Message += string.Format("Address Line 2: {0}\n", prr.SiteData.ShipAddress2);
                    Message += string.Format("City: {0}\n", prr.SiteData.ShipCity);
                    Message += string.Format("State: {0}\n", prr.SiteData.ShipState);
                    Message += string.Format("Zip: {0}\n", prr.SiteData.ShipPostalCode);
                    Message += string.Format("Country: {0}\n", prr.SiteData.ShipCountry);

                    Message += string.Format("\n");
                    Message += string.Format("Shipping Information:\n");
                    Message += string.Format("Location Name: {0}\n", prr.ShippingDataExt.ShipName);
                    Message += string.Format("Address Line 1: {0}\n", prr.ShippingDataExt.ShipAddress1);
                    Message += string.Format("Address Line 2: {0}\n", prr.ShippingDataExt.ShipAddress2);
                    Message += string.Format("City: {0}\n", prr.ShippingDataExt.ShipCity);
                    Message += string.Format("State: {0}\n", prr.ShippingDataExt.ShipState);
                    Message += string.Format("Zip: {0}\n", prr.ShippingDataExt.ShipPostalCode);
                    Message += string.Format("Country: {0}\n", prr.ShippingDataExt.ShipCountry);

                    if (prr.ShippingDataExt.FQNumber != string.Empty)
                    {
                        Message += string.Format("\n");
                        Message += string.Format("FQ# {0}\n", prr.ShippingDataExt.FQNumber);
                        Message += string.Format("Carrier: {0}\n", prr.ShippingDataExt.FQCarrier);
                        Message += string.Format("Quote Amount: {0}\n", prr.ShippingDataExt.FQAmount);
                        Message += string.Format("FQ Notes: {0}\n", prr.ShippingDataExt.FQNotes);
                    }

                    // The same fetch-only-when-empty rule applies. A list that is already filled
                    // is trusted as it stands and is not refreshed.
                    if (prr.AttachedFilesList.Count == 0)
                    {
                        //! get filenames that exist for the PR#.
                        var noFiles = prr.AttachedFilesList;
                        prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                        // A null result is retried once. If it is still null, the empty list is
                        // kept.
                        if (prr.AttachedFilesList == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                            if (prr.AttachedFilesList == null) prr.AttachedFilesList = noFiles;
                        }
                    }

                    // Credentials are rebuilt from a new configuration object each time this runs.
                    // The host and both login values pass through Security.Decrypt with the
                    // configuration's salt, and the port is fixed at 22, the standard SSH port.
                    if (prr.AttachedFilesList.Count > 0)
                    {
                        string FolderPath = string.Empty;
                        string FolderPathWDate = string.Empty;
                        PlayDesignerConfig pdcfg = new PlayDesignerConfig();
                        PurchaseManager.DataStructures.SFTPCredentials sftp = new PurchaseManager.DataStructures.SFTPCredentials();

                        sftp.Host = Security.Decrypt(pdcfg.SFTP_Host, pdcfg.Salt);
                        sftp.Port = 22;
                        sftp.UserName = Security.Decrypt("<ENCRYPTED_SFTP_USERNAME>", pdcfg.Salt);
                        sftp.Password = Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", pdcfg.Salt);

                        // For PRNumber 1234 the folder is "/PARTREQ/1234/", and the checked folder
                        // becomes "/PARTREQ/1234/ATTACHMENTS/". The trailing slash on the first
                        // string is what lets the second be joined without adding one.
                        FolderPath = string.Format("/PARTREQ/{0}/", prr.PRNumber);
                        FolderPathWDate = string.Format("{0}ATTACHMENTS/", FolderPath);

                        Message += string.Format("\n");
                        Message += string.Format("File Attachments:\n");

                        foreach (var f in prr.AttachedFilesList)
                        {
                            // ExistsSFTPFile is called once per file against the ATTACHMENTS
                            // folder, using the file's Value.Name. A file the check reports as
                            // absent is labelled "[Sent]", and one reported present is labelled
                            // "[Failed to send]".
                            if (!GTPWEBSRV1.ExistsSFTPFile(sftp, f.Value.Name, FolderPathWDate))
                            {
                                Message += string.Format("{0} [Sent]\n", f.Value.Name);
                            }
                            else Message += string.Format("{0} [Failed to send]\n", f.Value.Name);
                        }
                    }

                    // Assigned after all remote checks finish, so the text box shows nothing from
                    // this template until every file has been checked.
                    MessageTb.Text = Message;
                    break;

                // Quote templates print PQNumber in the header and say "were quoted", but their
                // file fetch and SFTP folder are still keyed by PRNumber.
                case "Parts Quote Sent":
                    this.Title = "Parts Quote Submitted to Quavivan";
                    SubjectTb.Text = emaildata.Subject;
                    Message += string.Format("{0}\n\n", _DoNotReply);
                    Message += string.Format("This notification is to inform you that the Parts Quote noted below has been submitted successfully.\n\n");
                    Message += string.Format("Parts Quote #: {0}\n", prr.PQNumber);
                    Message += string.Format("Distributor: {0}\n", prr.CompanyName);

                    string salesertext4 = string.Empty;

                    if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext4 = string.Format("Salesperson Responsible: {0} {1}", prr.SalesResponsibleFirstName, prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName == string.Empty) salesertext4 = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleFirstName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext4 = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName == string.Empty)
                    {
                        if (prr.ContactID != string.Empty)
                        {
                            // The same contact fallback applies to quotes, keyed by the request's
                            // contact.
                            DistributorContactExt dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            if (dist == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            }

                            if (dist != null && dist.Contact_First_Name != string.Empty)
                            {
                                salesertext4 = string.Format("Contact Name: {0} {1}", dist.Contact_First_Name, dist.Contact_Last_Name);
                            }
                        }
                    }

                    Message += string.Format("{0}\n", salesertext4);
                    Message += string.Format("Project Name: {0}\n\n", prr.ProjectName);

                    if (prr.YearOrdered != string.Empty)
                    {
                        Message += string.Format("Existing Playground: Yes\n");
                        Message += string.Format("Year Ordered: {0}\n", prr.YearOrdered);
                        Message += string.Format("System Type: {0}\n", prr.SystemType);
                    }

                    Message += string.Format("Reason: {0}\n\n", prr.ReqReason);

                    // The parts heading wording is the only change in the parts section. The
                    // per-part pricing is the same as in the request templates.
                    Message += string.Format("The following parts were quoted:\n");
                    foreach (var part in prr.PurchasesPartsList)
                    {
                        if (part.MSRP != "0")
                        {
                            double dtemp = 0;
                            double qtemp = 1;
                            double dpertemp = 0;
                            double.TryParse(part.MSRP.Replace("$", "").Replace(" ", ""), out dtemp);
                            double.TryParse(part.Discount.Replace("%", ""), out dpertemp);
                            double.TryParse(part.Qty, out qtemp);
                            double dprice = dtemp * ((100 - dpertemp) / 100);
                            double tprice = dprice * qtemp;
                            Message += string.Format("({0}) [{1}] {2} {3}\n\tRetail: {4} Discount: {5} Disc. Price Each: {6} Total Disc. Price: {7}\n", part.Qty, part.PartNumber, part.Description, part.Color, part.MSRP, part.Discount, dprice, tprice);
                        }
                        else
                        {
                            Message += string.Format("({0}) [{1}] {2} {3}\n", part.Qty, part.PartNumber, part.Description, part.Color);
                        }
                    }

                    Message += string.Format("\n");
                    Message += string.Format("Site Location:\n");
                    Message += string.Format("Location Name: {0}\n", prr.SiteData.ShipName);
                    Message += string.Format("Address Line 1: {0}\n", prr.SiteData.ShipAddress1);
                    Message += string.Format("Address Line 2: {0}\n", prr.SiteData.ShipAddress2);
                    Message += string.Format("City: {0}\n", prr.SiteData.ShipCity);
                    Message += string.Format("State: {0}\n", prr.SiteData.ShipState);
                    Message += string.Format("Zip: {0}\n", prr.SiteData.ShipPostalCode);
                    Message += string.Format("Country: {0}\n", prr.SiteData.ShipCountry);

                    Message += string.Format("\n");
                    Message += string.Format("Shipping Information:\n");
                    Message += string.Format("Location Name: {0}\n", prr.ShippingDataExt.ShipName);
                    Message += string.Format("Address Line 1: {0}\n", prr.ShippingDataExt.ShipAddress1);
                    Message += string.Format("Address Line 2: {0}\n", prr.ShippingDataExt.ShipAddress2);
                    Message += string.Format("City: {0}\n", prr.ShippingDataExt.ShipCity);
                    Message += string.Format("State: {0}\n", prr.ShippingDataExt.ShipState);
                    Message += string.Format("Zip: {0}\n", prr.ShippingDataExt.ShipPostalCode);
                    Message += string.Format("Country: {0}\n", prr.ShippingDataExt.ShipCountry);

                    if (prr.ShippingDataExt.FQNumber != string.Empty)
                    {
                        Message += string.Format("\n");
                        Message += string.Format("FQ# {0}\n", prr.ShippingDataExt.FQNumber);
                        Message += string.Format("Carrier: {0}\n", prr.ShippingDataExt.FQCarrier);
                        Message += string.Format("Quote Amount: {0}\n", prr.ShippingDataExt.FQAmount);
                        Message += string.Format("FQ Notes: {0}\n", prr.ShippingDataExt.FQNotes);
                    }

                    // The file fetch here also uses PRNumber, not PQNumber, so a quote finds the
                    // files stored under its request number.
                    if (prr.AttachedFilesList.Count == 0)
                    {
                        //! get filenames that exist for the PR#.
                        var noFiles = prr.AttachedFilesList;
                        prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                        // A null result is retried once. If it is still null, the empty list is
                        // kept.
                        if (prr.AttachedFilesList == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                            if (prr.AttachedFilesList == null) prr.AttachedFilesList = noFiles;
                        }
                    }

                    // This block checks each file against the request number's ATTACHMENTS folder
                    // and labels it the same way as the request update body.
                    if (prr.AttachedFilesList.Count > 0)
                    {
                        string FolderPath = string.Empty;
                        string FolderPathWDate = string.Empty;
                        PlayDesignerConfig pdcfg = new PlayDesignerConfig();
                        PurchaseManager.DataStructures.SFTPCredentials sftp = new PurchaseManager.DataStructures.SFTPCredentials();

                        sftp.Host = Security.Decrypt(pdcfg.SFTP_Host, pdcfg.Salt);
                        sftp.Port = 22;
                        sftp.UserName = Security.Decrypt("<ENCRYPTED_SFTP_USERNAME>", pdcfg.Salt);
                        sftp.Password = Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", pdcfg.Salt);

                        // The folder is built from PRNumber even though this body is headed with
                        // the quote number.
                        FolderPath = string.Format("/PARTREQ/{0}/", prr.PRNumber);
                        FolderPathWDate = string.Format("{0}ATTACHMENTS/", FolderPath);

                        Message += string.Format("\n");
                        Message += string.Format("File Attachments:\n");

                        foreach (var f in prr.AttachedFilesList)
                        {
                            if (!GTPWEBSRV1.ExistsSFTPFile(sftp, f.Value.Name, FolderPathWDate))
                            {
                                Message += string.Format("{0} [Sent]\n", f.Value.Name);
                            }
                            else Message += string.Format("{0} [Failed to send]\n", f.Value.Name);
                        }
                    }

                    MessageTb.Text = Message;
                    break;

                // The quote update body is built the same way as the quote submission body. Only
                // the title and the "updated" sentence differ.
                case "Parts Quote Updated":
                    this.Title = "Parts Quote Updated";
                    SubjectTb.Text = emaildata.Subject;
                    Message += string.Format("{0}\n\n", _DoNotReply);
                    Message += string.Format("This notification is to inform you that the Parts Quote noted below has been updated successfully.\n\n");
                    Message += string.Format("Parts Quote #: {0}\n", prr.PQNumber);
                    Message += string.Format("Distributor: {0}\n", prr.CompanyName);

                    string salesertext5 = string.Empty;

                    if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext5 = string.Format("Salesperson Responsible: {0} {1}", prr.SalesResponsibleFirstName, prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName != string.Empty && prr.SalesResponsibleLastName == string.Empty) salesertext5 = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleFirstName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName != string.Empty) salesertext5 = string.Format("Salesperson Responsible: {0}", prr.SalesResponsibleLastName);
                    else if (prr.SalesResponsibleFirstName == string.Empty && prr.SalesResponsibleLastName == string.Empty)
                    {
                        if (prr.ContactID != string.Empty)
                        {
                            // The same contact fallback applies here, with a single retry when no
                            // contact is returned.
                            DistributorContactExt dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            if (dist == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                dist = GALMELIN_Quavivan.GetDistributorContactByID(PDU.Instance.DistributorContactsTable, prr.ContactID);
                            }

                            if (dist != null && dist.Contact_First_Name != string.Empty)
                            {
                                salesertext5 = string.Format("Contact Name: {0} {1}", dist.Contact_First_Name, dist.Contact_Last_Name);
                            }
                        }
                    }

                    Message += string.Format("{0}\n", salesertext5);
                    Message += string.Format("Project Name: {0}\n\n", prr.ProjectName);

                    if (prr.YearOrdered != string.Empty)
                    {
                        Message += string.Format("Existing Playground: Yes\n");
                        Message += string.Format("Year Ordered: {0}\n", prr.YearOrdered);
                        Message += string.Format("System Type: {0}\n", prr.SystemType);
                    }

                    Message += string.Format("Reason: {0}\n\n", prr.ReqReason);

                    // The quoted-parts section uses the same price rules as the others: only the
                    // exact string "0" skips pricing, and failed parses become 0.
                    Message += string.Format("The following parts were quoted:\n");
                    foreach (var part in prr.PurchasesPartsList)
                    {
                        if (part.MSRP != "0")
                        {
                            double dtemp = 0;
                            double qtemp = 1;
                            double dpertemp = 0;
                            double.TryParse(part.MSRP.Replace("$", "").Replace(" ", ""), out dtemp);
                            double.TryParse(part.Discount.Replace("%", ""), out dpertemp);
                            double.TryParse(part.Qty, out qtemp);
                            double dprice = dtemp * ((100 - dpertemp) / 100);
                            double tprice = dprice * qtemp;
                            Message += string.Format("({0}) [{1}] {2} {3}\n\tRetail: {4} Discount: {5} Disc. Price Each: {6} Total Disc. Price: {7}\n", part.Qty, part.PartNumber, part.Description, part.Color, part.MSRP, part.Discount, dprice, tprice);
                        }
                        else
                        {
                            Message += string.Format("({0}) [{1}] {2} {3}\n", part.Qty, part.PartNumber, part.Description, part.Color);
                        }
                    }

                    Message += string.Format("\n");
                    Message += string.Format("Site Location:\n");
                    Message += string.Format("Location Name: {0}\n", prr.SiteData.ShipName);
                    Message += string.Format("Address Line 1: {0}\n", prr.SiteData.ShipAddress1);
                    Message += string.Format("Address Line 2: {0}\n", prr.SiteData.ShipAddress2);
                    Message += string.Format("City: {0}\n", prr.SiteData.ShipCity);
                    Message += string.Format("State: {0}\n", prr.SiteData.ShipState);
                    Message += string.Format("Zip: {0}\n", prr.SiteData.ShipPostalCode);
                    Message += string.Format("Country: {0}\n", prr.SiteData.ShipCountry);

                    Message += string.Format("\n");
                    Message += string.Format("Shipping Information:\n");
                    Message += string.Format("Location Name: {0}\n", prr.ShippingDataExt.ShipName);
                    Message += string.Format("Address Line 1: {0}\n", prr.ShippingDataExt.ShipAddress1);
                    Message += string.Format("Address Line 2: {0}\n", prr.ShippingDataExt.ShipAddress2);
                    Message += string.Format("City: {0}\n", prr.ShippingDataExt.ShipCity);
                    Message += string.Format("State: {0}\n", prr.ShippingDataExt.ShipState);
                    Message += string.Format("Zip: {0}\n", prr.ShippingDataExt.ShipPostalCode);
                    Message += string.Format("Country: {0}\n", prr.ShippingDataExt.ShipCountry);

                    if (prr.ShippingDataExt.FQNumber != string.Empty)
                    {
                        Message += string.Format("\n");
                        Message += string.Format("FQ# {0}\n", prr.ShippingDataExt.FQNumber);
                        Message += string.Format("Carrier: {0}\n", prr.ShippingDataExt.FQCarrier);
                        Message += string.Format("Quote Amount: {0}\n", prr.ShippingDataExt.FQAmount);
                        Message += string.Format("FQ Notes: {0}\n", prr.ShippingDataExt.FQNotes);
                    }

                    // This fetch and the null retry work the same as in the other cases. The
                    // result replaces the list on the shared record.
                    if (prr.AttachedFilesList.Count == 0)
                    {
                        //! get filenames that exist for the PR#.
                        var noFiles = prr.AttachedFilesList;
                        prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                        // A null result is retried once. If it is still null, the empty list is
                        // kept.
                        if (prr.AttachedFilesList == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            prr.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", prr.PRNumber);
                            if (prr.AttachedFilesList == null) prr.AttachedFilesList = noFiles;
                        }
                    }

                    // As elsewhere, the attachment section appears only when the list, fetched or
                    // given, has at least one entry.
                    if (prr.AttachedFilesList.Count > 0)
                    {
                        string FolderPath = string.Empty;
                        string FolderPathWDate = string.Empty;
                        PlayDesignerConfig pdcfg = new PlayDesignerConfig();
                        PurchaseManager.DataStructures.SFTPCredentials sftp = new PurchaseManager.DataStructures.SFTPCredentials();

                        sftp.Host = Security.Decrypt(pdcfg.SFTP_Host, pdcfg.Salt);
                        sftp.Port = 22;
                        sftp.UserName = Security.Decrypt("<ENCRYPTED_SFTP_USERNAME>", pdcfg.Salt);
                        sftp.Password = Security.Decrypt("<ENCRYPTED_SFTP_PASSWORD>", pdcfg.Salt);

                        FolderPath = string.Format("/PARTREQ/{0}/", prr.PRNumber);
                        FolderPathWDate = string.Format("{0}ATTACHMENTS/", FolderPath);

                        Message += string.Format("\n");
                        Message += string.Format("File Attachments:\n");

                        foreach (var f in prr.AttachedFilesList)
                        {
                            // This is one remote check per file. The labelling rule matches the
                            // other two templates that check files.
                            if (!GTPWEBSRV1.ExistsSFTPFile(sftp, f.Value.Name, FolderPathWDate))
                            {
                                Message += string.Format("{0} [Sent]\n", f.Value.Name);
                            }
                            else Message += string.Format("{0} [Failed to send]\n", f.Value.Name);
                        }
                    }

                    // Last assignment inside the switch. Each matching case sets the text exactly
                    // once.
                    MessageTb.Text = Message;
                    break;
            }

            // Because every templated body starts with the do-not-reply paragraph, it is never
            // empty. This fallback therefore takes effect only when no case matched and the box is
            // still empty, and it never replaces a templated body.
            if (MessageTb.Text == string.Empty) MessageTb.Text = emaildata.Message;

            // Set for every user and before the conditional Send, so the flag is already in place
            // whenever Send runs from here.
            closeAfterSend = true;

            // Only users whose UserClass is not "QUAVIVAN" (compared ignoring case) reach this
            // point. For them the composed message is sent from inside the constructor, before the
            // window is shown.
            if (SMTPEdits)
            {
                // Called directly from the constructor after the subject and body have been
                // written, so sending starts while the window is still being created and before
                // any caller can show it.
                Send();
            }
        }
    }
}
