/*
 * Builds the text of a design-services notification email in a window and, for most users and
 * subjects, sends it straight away. The constructor stores the main window and email data, labels
 * the TLS button, shows the attachment panel only for the developer account, hides the SMTP row,
 * and fills the recipients. It then picks a window title, subject and body by exact match on the
 * subject string, reading the body fields from the form data. When no case matched, it falls back
 * to the message carried in the email data. Finally it sets closeAfterSend and, when the earlier
 * user and subject check allowed it, calls Send.
 */
using MailKit.Net.Smtp;
using MimeKit;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace PurchaseManager.UI
{
    public partial class EmailComposer : Window
    {
        /// <summary>
        /// Takes the main window for user and settings lookups, the request form data the body
        /// fields come from, the email data whose Subject selects the template, and an error text
        /// that only the error-report template reads. Every matched case dereferences formdata and
        /// its lists and attachment collection, so a null there throws a NullReferenceException for
        /// any subject handled below.
        /// </summary>
        public EmailComposer(MainWindow mw, DesignServicesData formdata, EmailData emaildata, string fullErrorMessage)
        {
            // Loads the XAML-defined controls. UseTLSBtn, AttachmentStack, SMTPRow, SubjectTb and
            // MessageTb only exist after this call, so it has to stay first.
            InitializeComponent();

            // Stored before anything else runs, because the visibility check, the auto-send check
            // and the error report all reach the signed-in user through _MainWindow.
            _MainWindow = mw;
            // Only the button label is set here, from the TLS flag read through mw.NS: true gives
            // "TLS On" and false gives "TLS Off".
            UseTLSBtn.Content = mw.NS.TLS ? "TLS On" : "TLS Off";

            // The attachment panel shows only when the signed-in user name equals
            // PDU.Instance.DevUser exactly, using an ordinal, case-sensitive comparison. Every
            // other user gets Collapsed, which removes the panel from the layout instead of
            // leaving a blank gap as Hidden would.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                AttachmentStack.Visibility = Visibility.Visible;
            else
                AttachmentStack.Visibility = Visibility.Collapsed;

            // Auto-send flag. It stays false unless the check below sets it, and it is acted on
            // only at the very end, after the body has been built.
            bool send = false;

            // Kept in a field so members outside the constructor can reach the email data.
            _EmailData = emaildata;

            // Both conditions must hold for automatic sending. The user's class is upper-cased
            // before the comparison, so its casing does not matter, and it must differ from the
            // one excluded class. The subject must also not be "Freight Quote Rejected". A user in
            // the excluded class, or any user with that rejection subject, gets a filled-in window
            // that is not sent.
            if ((_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN") && (emaildata.Subject != "Freight Quote Rejected"))
            {
                send = true;
            }

            // A zero-height GridLength collapses the SMTP row of the grid so its controls take no
            // room. UpdateLayout then forces that layout pass now rather than on the next render.
            SMTPRow.Height = new GridLength(0);
            this.UpdateLayout();

            // Each case appends to msg in order and assigns it to MessageTb once at its end. If no
            // case matches, msg stays empty and is never used.
            string msg = string.Empty;

            // Recipients are filled from emaildata before the subject is shortened below, so that
            // method sees the subject exactly as it was passed in.
            Initialize_Recipients(emaildata);

            // The pending-parts purchase subject is cut down to its base form. No case in the
            // switch matches either form, so the body for these subjects always comes from the
            // fallback after the switch.
            if (emaildata.Subject == "Quavivan Purchase Sent - Pending Parts")
            {
                emaildata.Subject = "Quavivan Purchase Sent";
            }

            // Selects the template by an exact, case-sensitive match on the subject. Cases that
            // stack a Poster label and a Graphics label share one body, so both spellings of a
            // subject produce the same text.
            switch (emaildata.Subject)
            {
                #region Proposal Request Sent
                // Customer-facing confirmation. The window title is a fixed phrase, while
                // SubjectTb gets the subject unchanged.
                case "Proposal Request Sent":

                    this.Title = "Proposal Request Submitted to Quavivan";
                    SubjectTb.Text = emaildata.Subject;

                    // _DoNotReply opens every customer-facing notice, followed by a blank line.
                    // The error report and the three department templates further down leave it
                    // out.
                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the Proposal Request noted below has been submitted successfully.\n\n");

                    // The sent, cancelled, notes and attachment templates all use this four-line
                    // identity layout: each value on its own line, with an extra blank line after
                    // the project number to close the block.
                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    // Both counts come from list lengths, so DesignTabDataList and
                    // ManualStructuresList must be non-null. Empty lists print 0.
                    msg += string.Format("(KCD) DesignTabs: {0}\n", formdata.DesignTabDataList.Count);
                    msg += string.Format("Manual Structure Tabs: {0}\n\n", formdata.ManualStructuresList.Count);


                    msg += string.Format("Please allow 1-3 business days for completion of your graphics request.\n\n");

                    msg += string.Format("As a reminder, you can check the status of all of your Proposal Requests on file at any time by accessing your order history using Design Services and clicking the Load Submitted button in the toolbar.");
                    // Every matched case assigns a non-empty msg here. That is what lets the check
                    // after the switch leave the text alone.
                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Poster Request Sent
                case "Poster Request Sent":
                case "Graphics Request Sent":

                    // This is the same window Title property that the first case wrote as
                    // this.Title.
                    Title = "Graphics Request Submitted to Quavivan";
                    SubjectTb.Text = emaildata.Subject;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the Graphics Request noted below has been submitted successfully.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    msg += string.Format("(KCD) DesignTabs: {0}\n", formdata.DesignTabDataList.Count);
                    msg += string.Format("Manual Structure Tabs: {0}\n\n", formdata.ManualStructuresList.Count);

                    msg += string.Format("Please allow 1-3 business days for completion of your graphics request.\n\n");

                    msg += string.Format("As a reminder, you can check the status of all of your Graphics Requests on file at any time by accessing your order history using Design Services and clicking the Load Submitted button in the toolbar.");
                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Proposal Request Cancelled
                case "Proposal Request Cancelled":

                    // The title combines subject, proposal number and project. With ProposalNum
                    // 1234 and ProjectName "Park" it reads "Proposal Request Cancelled - (PR#1234)
                    // Park". SubjectTb still receives the bare subject.
                    Title = string.Format("{0} - (PR#{1}) {2}", emaildata.Subject, formdata.ProposalNum, formdata.ProjectName);
                    SubjectTb.Text = emaildata.Subject;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the following Proposal Request was cancelled by the consultant.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    msg += string.Format("This Proposal Request has been moved into the Proposals Archive.");
                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Poster Request Cancelled
                case "Poster Request Cancelled":
                case "Graphics Request Cancelled":

                    // Same layout as the proposal cancellation. Because emaildata.Subject goes
                    // into the title, a Poster subject shows Poster in the title, while the body
                    // text always says Graphics.
                    Title = string.Format("{0} - (PR#{1}) {2}", emaildata.Subject, formdata.ProposalNum, formdata.ProjectName);
                    SubjectTb.Text = emaildata.Subject;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the following Graphics Request was cancelled by the consultant.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    msg += string.Format("This Graphics Request has been moved into the Proposals Archive.");
                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Proposal Distributor Notes Changed
                case "Proposal Distributor Notes Changed":

                    // For revision notices the title doubles as the subject line. The bracketed
                    // letter follows the case: [N] for the notes case here, [A] for the attachment
                    // case and [N, A] for the combined case below. With CompanyAbbrev "ABC",
                    // ProposalNum 1234 and ProjectName "Park" the result is "Proposal Revision [N]
                    // [ABC] - (PR#1234) Park".
                    Title = string.Format("{0} [{1}] - (PR#{2}) {3}", "Proposal Revision [N]", formdata.CompanyAbbrev, formdata.ProposalNum, formdata.ProjectName);
                    // Copied from Title after Title is set, so these two lines must stay in this
                    // order.
                    SubjectTb.Text = Title;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the Distributor Notes for the following Proposal Request has been modified.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    // An empty notes string is printed as "[Notes Erased]", so the recipient sees
                    // a marker instead of a blank value. Any other text is printed as it is.
                    msg += string.Format("Distributor Notes: {0}\n\n", (formdata.DistributorNotes != string.Empty ? formdata.DistributorNotes : "[Notes Erased]"));

                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Poster Distributor Notes Changed
                case "Poster Distributor Notes Changed":
                case "Graphics Distributor Notes Changed":

                    // Graphics counterpart of the [N] title. It does not use emaildata.Subject, so
                    // Poster subjects also get Graphics in both the title and the subject.
                    Title = string.Format("{0} [{1}] - (PR#{2}) {3}", "Graphics Revision [N]", formdata.CompanyAbbrev, formdata.ProposalNum, formdata.ProjectName);
                    SubjectTb.Text = Title;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the Distributor Notes for the following Graphics Request has been modified.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    msg += string.Format("Distributor Notes: {0}\n\n", (formdata.DistributorNotes != string.Empty ? formdata.DistributorNotes : "[Notes Erased]"));

                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Proposal File Attachments Uploaded
                case "Proposal File Attachments Uploaded":

                    // The [A] variant of the revision title, built the same way as the [N] one
                    // above.
                    Title = string.Format("{0} [{1}] - (PR#{2}) {3}", "Proposal Revision [A]", formdata.CompanyAbbrev, formdata.ProposalNum, formdata.ProjectName);
                    SubjectTb.Text = Title;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the File Attachments were uploaded for the following Proposal Request.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    // The header is written even when AttachedFiles is empty. In that case the
                    // mail ends with the header and no names.
                    msg += string.Format("Attached Files:\n");
                    // Only each value's Filename is printed, one per line, in the collection's
                    // enumeration order. The string keys are not used, and customer mail carries
                    // no directory names.
                    foreach (KeyValuePair<string, FileAttachmentInfoExt> fa in formdata.AttachedFiles)
                    {
                        msg += string.Format("{0}\n", fa.Value.Filename);
                    }

                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Poster File Attachments Uploaded
                case "Poster File Attachments Uploaded":
                case "Graphics File Attachments Uploaded":

                    // Like the other revision titles, this one ignores emaildata.Subject, so
                    // Poster and Graphics subjects both get a title starting with "Graphics
                    // Revision".
                    Title = string.Format("{0} [{1}] - (PR#{2}) {3}", "Graphics Revision [A]", formdata.CompanyAbbrev, formdata.ProposalNum, formdata.ProjectName);
                    SubjectTb.Text = Title;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the File Attachments were uploaded for the following Graphics Request.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    msg += string.Format("Attached Files:\n");
                    foreach (KeyValuePair<string, FileAttachmentInfoExt> fa in formdata.AttachedFiles)
                    {
                        msg += string.Format("{0}\n", fa.Value.Filename);
                    }

                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Proposal Distributor Notes & File Attachments Uploaded
                case "Proposal Distributor Notes & File Attachments Uploaded":

                    // The combined [N, A] label is held in a local so it is written only once.
                    string proposal_rev2 = "Proposal Revision [N, A]";

                    // The chained assignment evaluates right to left: the formatted string goes to
                    // SubjectTb.Text, and that same value goes to Title, so the two always match.
                    Title = SubjectTb.Text = string.Format("{0} [{1}] - (PR#{2}) {3}", proposal_rev2, formdata.CompanyAbbrev, formdata.ProposalNum, formdata.ProjectName);

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the Distributor Notes and File Attachments were uploaded for the following Proposal Request.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    // Notes come before the file list and use the same empty-notes substitution as
                    // the notes-only template.
                    msg += string.Format("Distributor Notes: {0}\n\n", (formdata.DistributorNotes != string.Empty ? formdata.DistributorNotes : "[Notes Erased]"));

                    msg += string.Format("Attached Files:\n");
                    foreach (KeyValuePair<string, FileAttachmentInfoExt> fa in formdata.AttachedFiles)
                    {
                        msg += string.Format("{0}\n", fa.Value.Filename);
                    }

                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Poster Distributor Notes & File Attachments Uploaded
                case "Poster Distributor Notes & File Attachments Uploaded":
                case "Graphics Distributor Notes & File Attachments Uploaded":
                    
                    // The name differs from proposal_rev2 because locals declared in any switch
                    // section share the scope of the whole switch block, and C# forbids declaring
                    // one name twice in it.
                    string graphics_rev2 = "Graphics Revision [N, A]";

                    Title = SubjectTb.Text = string.Format("{0} [{1}] - (PR#{2}) {3}", graphics_rev2, formdata.CompanyAbbrev, formdata.ProposalNum, formdata.ProjectName);

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the Distributor Notes and File Attachments were uploaded for the following Graphics Request.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    msg += string.Format("Distributor Notes: {0}\n\n", (formdata.DistributorNotes != string.Empty ? formdata.DistributorNotes : "[Notes Erased]"));

                    msg += string.Format("Attached Files:\n");
                    foreach (KeyValuePair<string, FileAttachmentInfoExt> fa in formdata.AttachedFiles)
                    {
                        msg += string.Format("{0}\n", fa.Value.Filename);
                    }

                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Audit/Re-Lock Request Completed
                case "Audit/Re-Lock Request Completed":

                    // Completion notices use a fixed title with no proposal data and keep the bare
                    // subject. They list only the proposal number and project name, not the
                    // distributor or project number.
                    Title = "Audit/Re-Lock Request Completed";
                    SubjectTb.Text = emaildata.Subject;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the Audit/Re-Lock Request noted below has been completed. Please use the Design Services/Purchase Manager application to download your audited and relocked proposal.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Project Name: {0}\n\n", formdata.ProjectName);

                    msg += string.Format("In the Proposals Dashboard, find your project and click on the Pencil (edit) button on the right to access all files related to the poster request.\n\n");

                    msg += string.Format("If you have any questions, please contact the Quavivan Design Department: design@vendor.example");
                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Proposal Request Completed
                case "Proposal Request Completed":

                    // Same shape as the audit completion above; only the title and the opening
                    // sentence differ.
                    Title = "Proposal Request Completed";
                    SubjectTb.Text = emaildata.Subject;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the Proposal Request noted below has been completed. Please use the Design Services/Purchase Manager application to download your completed proposal.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Project Name: {0}\n\n", formdata.ProjectName);

                    msg += string.Format("In the Proposals Dashboard, find your project and click on the Pencil (edit) button on the right to access all files related to the poster request.\n\n");

                    msg += string.Format("If you have any questions, please contact the Quavivan Design Department: design@vendor.example");
                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Poster Request Completed
                case "Poster Request Completed":
                case "Graphics Request Completed":

                    // Poster and Graphics completion subjects both get this title, while SubjectTb
                    // keeps whichever spelling was passed.
                    Title = "Graphics Request Completed";
                    SubjectTb.Text = emaildata.Subject;

                    msg += string.Format("{0}\n\n", _DoNotReply);
                    msg += string.Format("This notification is to inform you that the Graphics Request noted below has been completed. Please use the Design Services/Purchase Manager application to download your completed poster.\n\n");

                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Project Name: {0}\n\n", formdata.ProjectName);

                    msg += string.Format("In the Proposals Dashboard, find your project and click on the Pencil (edit) button on the right to access all files related to the poster request.\n\n");

                    msg += string.Format("If you have any questions, please contact the Quavivan Design Department: design@vendor.example");
                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Design Services Error Report
                // Internal error report. It has no do-not-reply line, and it is the only template
                // that reads fullErrorMessage and the main window's company details.
                case "Design Services Error Report":
                    // The title and subject match. With DesignService "X", CompanyAbbrev "ABC",
                    // ProjectName "Park" and ProposalNum 1234 the title reads "Error Report (X)
                    // [ABC] Park (PR# 1234)".
                    Title = string.Format("Error Report ({0}) [{1}] {2} (PR# {3})", formdata.DesignService, formdata.CompanyAbbrev, formdata.ProjectName, formdata.ProposalNum);
                    SubjectTb.Text = Title;

                    // The error block is written only when fullErrorMessage is not the empty
                    // string. With an empty string the report starts at the dashed divider.
                    if (fullErrorMessage != string.Empty)
                    {
                        msg += string.Format("ERROR Messages:\n");
                        msg += string.Format("{0}\n\n", fullErrorMessage);
                    }

                    msg += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
                    // Username comes from the form data, while the company abbreviation and name
                    // come from the signed-in user on the main window, so this line mixes two
                    // sources.
                    msg += string.Format("Username: {0}  Company: ({1}) {2}  \n", formdata.UserName, _MainWindow.UserInformation.Company_Abbrev, _MainWindow.UserInformation.Company_Name);
                    // Adds the operating system name from the shared utility so the report records
                    // the machine it came from.
                    msg += string.Format("O/S: {0} \n", PurchaseManager.Utilities.Utilities.GetOSName());
                    msg += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n\n");

                    msg += string.Format("Date Submitted: {0}  \n", formdata.Date);
                    msg += string.Format("Time: {0}  \n", formdata.Time);
                    msg += string.Format("Bid Date: {0}  \n", formdata.BidSubmissionDate);
                    msg += string.Format("Proposal #: {0}  \n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}  \n", formdata.CompanyName);
                    msg += string.Format("Rep Name: {0} {1}  \n", formdata.RepFirstName, formdata.RepLastName);
                    msg += string.Format("Sales Responsible: {0} {1}  \n", formdata.SalesResponsibleFirstName, formdata.SalesResponsibleLastName);
                    msg += string.Format("Project Name: {0}  \n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}  \n\n", formdata.ProjectNumber);

                    msg += string.Format("Project Age Range: {0}\n", formdata.AgeRange);
                    msg += string.Format("Project Standard: {0}  \n", formdata.ProjectStandard);
                    msg += string.Format("Request Type: {0}  \n", formdata.RequestType);
                    msg += string.Format("Purchase Contract: {0}  \n", formdata.PurchaseContract);
                    msg += string.Format("Project Type (Market): {0}  \n", formdata.ProjectType);
                    msg += string.Format("Exp. Retail Budget: {0}  \n", formdata.ExpectedRetailBudget);
                    msg += string.Format("Option: {0}  \n", formdata.Option);
                    msg += string.Format("Phase: {0}  \n\n", formdata.Phase);

                    msg += string.Format("(KCD) DesignTabs: {0}  \n", formdata.DesignTabDataList.Count);
                    msg += string.Format("Manual Structure Tabs: {0}  \n", formdata.ManualStructuresList.Count);
                    // The printed count comes from AttachedFilesCount, while the list below is
                    // driven by the AttachedFiles collection itself.
                    msg += string.Format("Attached Files: {0}  \n\n", formdata.AttachedFilesCount);
                    // With no files, this guard skips both the per-file lines and the extra blank
                    // line.
                    if (formdata.AttachedFiles.Count > 0)
                    {
                        foreach (KeyValuePair<string, FileAttachmentInfoExt> fa in formdata.AttachedFiles)
                        {
                            msg += string.Format("Filename: {0}  \n", fa.Value.Filename);
                            // The full path joins DirectoryName and Filename with a backslash, so
                            // "C:\Docs" and "plan.pdf" give "C:\Docs\plan.pdf". The newline is
                            // appended separately after the formatted path.
                            msg += string.Format("Full Path: {0}\\{1}", fa.Value.DirectoryName, fa.Value.Filename) + string.Format("\n");
                        }

                        msg += string.Format("\n");
                    }

                    // Each boolean option prints as Yes or No rather than True or False.
                    msg += string.Format("ADA Compliance: {0}  \n", (formdata.ADACompliance ? "Yes" : "No"));
                    msg += string.Format("Include ACAD2D: {0}  \n", (formdata.ACAD2D ? "Yes" : "No"));
                    msg += string.Format("Include ACAD3D: {0}\n", (formdata.ACAD3D ? "Yes" : "No"));
                    msg += string.Format("Include Custom Request: {0}\n", (formdata.CustomReq ? "Yes" : "No"));
                    msg += string.Format("Include Custom Site: {0}\n", (formdata.CustomSite ? "Yes" : "No"));
                    msg += string.Format("Include Child Cap: {0}\n", (formdata.ChildCap ? "Yes" : "No"));
                    msg += string.Format("Include Fall Height: {0}\n\n", (formdata.FallHeight ? "Yes" : "No"));

                    msg += string.Format("Install Location Name: {0}  \n", formdata.InstallLocationName);
                    msg += string.Format("Install Address Line 1: {0}  \n", formdata.InstallStreetAddress);
                    msg += string.Format("Install Address Line 2: {0}  \n", formdata.InstallStreetAddress2);
                    msg += string.Format("Install City: {0}  \n", formdata.InstallCity);
                    msg += string.Format("Install State: {0}  \n", formdata.InstallState);
                    msg += string.Format("Install Zip: {0}  \n", formdata.InstallZip);
                    msg += string.Format("Install Country: {0}  \n", formdata.InstallCountry);
                    msg += string.Format("Install Contact: {0}  \n", formdata.InstallContact);
                    msg += string.Format("Install Contact Phone: {0}  \n\n", formdata.InstallContactPhone);

                    msg += string.Format("Delivery Location Name: {0}  \n", formdata.DeliveryLocationName);
                    msg += string.Format("Delivery Address Line 1: {0}  \n", formdata.DeliveryStreetAddress);
                    msg += string.Format("Delivery Address Line 2: {0}  \n", formdata.DeliveryStreetAddress2);
                    msg += string.Format("Delivery City: {0}  \n", formdata.DeliveryCity);
                    msg += string.Format("Delivery State: {0}  \n", formdata.DeliveryState);
                    msg += string.Format("Delivery Zip: {0}  \n", formdata.DeliveryZip);
                    msg += string.Format("Delivery Country: {0}  \n\n", formdata.DeliveryCountry);

                    msg += string.Format("Freestanding Items: {0}\n", formdata.FreestandingItems);
                    msg += string.Format("Swing Items: {0}\n", formdata.SwingItems);
                    msg += string.Format("Site Amenities: {0}\n\n", formdata.OtherItems);

                    // Graphics details appear only when formdata.Graphics is true. Otherwise the
                    // report goes straight to Proposal Options.
                    if (formdata.Graphics)
                    {
                        msg += string.Format("Graphics Type: {0}  \n", formdata.GraphicsType);
                        msg += string.Format("Graphics Format: {0}  \n", formdata.GraphicsFormat);
                        msg += string.Format("Borders / Curbing: {0}  \n", formdata.PerimeterEquipment);
                        msg += string.Format("Graphics Notes: {0}  \n\n", formdata.GraphicsNotes);
                    }

                    // Proposal Options and General Notes are printed unconditionally, even when
                    // their values are empty.
                    msg += string.Format("Proposal Options: {0}  \n\n", formdata.ProposalOptions);

                    msg += string.Format("General Notes: {0}  \n", formdata.GeneralNotes);

                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Trello > Design Department
                // Department request mail. It has no do-not-reply line, and unlike the error
                // report it lists the rep's email and leaves out full paths, the error text and
                // system details.
                case "Trello > Design Department":
                    // The service name goes before the word Request. With DesignService "X" the
                    // title reads "X Request [ABC] Park (PR# 1234)", and the subject is the same
                    // string.
                    Title = string.Format("{0} Request [{1}] {2} (PR# {3})", formdata.DesignService, formdata.CompanyAbbrev, formdata.ProjectName, formdata.ProposalNum);
                    SubjectTb.Text = Title;

                    // Date comes before Bid Date and then Time, which is a different order from
                    // the error report.
                    msg += string.Format("Date Submitted: {0}\n", formdata.Date);
                    msg += string.Format("Bid Date: {0}\n", formdata.BidSubmissionDate);
                    msg += string.Format("Time: {0}  \n", formdata.Time);
                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Rep Name: {0} {1}\n", formdata.RepFirstName, formdata.RepLastName);
                    msg += string.Format("Email: {0}\n", formdata.RepEmail);
                    msg += string.Format("Sales Responsible: {0} {1}\n\n", formdata.SalesResponsibleFirstName, formdata.SalesResponsibleLastName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    msg += string.Format("Project Age Range: {0}\n", formdata.AgeRange);
                    msg += string.Format("Project Standard: {0}\n", formdata.ProjectStandard);
                    msg += string.Format("Request Type: {0}  \n", formdata.RequestType);
                    msg += string.Format("Purchase Contract: {0}\n", formdata.PurchaseContract);
                    msg += string.Format("Project Type (Market): {0}\n", formdata.ProjectType);
                    msg += string.Format("Exp. Retail Budget: {0}\n", formdata.ExpectedRetailBudget);
                    msg += string.Format("Option: {0}\n", formdata.Option);
                    msg += string.Format("Phase: {0}\n\n", formdata.Phase);

                    msg += string.Format("(KCD) DesignTabs: {0}\n", formdata.DesignTabDataList.Count);
                    msg += string.Format("Manual Structure Tabs: {0}\n", formdata.ManualStructuresList.Count);
                    msg += string.Format("Attached Files: {0}\n\n", formdata.AttachedFilesCount);

                    // Only file names are listed, one per line. The trailing blank line is written
                    // only when there is at least one file.
                    if (formdata.AttachedFiles.Count > 0)
                    {
                        foreach (KeyValuePair<string, FileAttachmentInfoExt> fa in formdata.AttachedFiles)
                        {
                            msg += string.Format("Filename: {0}\n", fa.Value.Filename);
                        }
                        msg += string.Format("\n");
                    }

                    msg += string.Format("ADA Compliance: {0}\n", (formdata.ADACompliance ? "Yes" : "No"));
                    msg += string.Format("Include ACAD2D: {0}\n", (formdata.ACAD2D ? "Yes" : "No"));
                    msg += string.Format("Include ACAD3D: {0}\n", (formdata.ACAD3D ? "Yes" : "No"));
                    msg += string.Format("Include Custom Request: {0}\n", (formdata.CustomReq ? "Yes" : "No"));
                    msg += string.Format("Include Custom Site: {0}\n", (formdata.CustomSite ? "Yes" : "No"));
                    msg += string.Format("Include Child Cap: {0}\n", (formdata.ChildCap ? "Yes" : "No"));
                    msg += string.Format("Include Fall Height: {0}\n\n", (formdata.FallHeight ? "Yes" : "No"));

                    // Value Engineering appears only in this template and the sold template, not
                    // in the error report.
                    msg += string.Format("Value Engineering: {0}\n", (formdata.ValueEng ? "Yes" : "No"));
                    msg += string.Format("Install Location Name: {0}\n", formdata.InstallLocationName);
                    msg += string.Format("Install Address Line 1: {0}\n", formdata.InstallStreetAddress);
                    msg += string.Format("Install Address Line 2: {0}\n", formdata.InstallStreetAddress2);
                    msg += string.Format("Install City: {0}\n", formdata.InstallCity);
                    msg += string.Format("Install State: {0}\n", formdata.InstallState);
                    msg += string.Format("Install Zip: {0}\n", formdata.InstallZip);
                    msg += string.Format("Install Country: {0}\n", formdata.InstallCountry);
                    msg += string.Format("Install Contact: {0}\n", formdata.InstallContact);
                    msg += string.Format("Install Contact Phone: {0}\n\n", formdata.InstallContactPhone);

                    msg += string.Format("Delivery Location Name: {0}\n", formdata.DeliveryLocationName);
                    msg += string.Format("Delivery Address Line 1: {0}\n", formdata.DeliveryStreetAddress);
                    msg += string.Format("Delivery Address Line 2: {0}\n", formdata.DeliveryStreetAddress2);
                    msg += string.Format("Delivery City: {0}\n", formdata.DeliveryCity);
                    msg += string.Format("Delivery State: {0}\n", formdata.DeliveryState);
                    msg += string.Format("Delivery Zip: {0}\n", formdata.DeliveryZip);
                    msg += string.Format("Delivery Country: {0}\n\n", formdata.DeliveryCountry);

                    msg += string.Format("Freestanding Items: {0}\n", formdata.FreestandingItems);
                    msg += string.Format("Swing Items: {0}\n", formdata.SwingItems);
                    msg += string.Format("Site Amenities: {0}\n\n", formdata.OtherItems);

                    // Same Graphics gate as in the error report.
                    if (formdata.Graphics)
                    {
                        msg += string.Format("Graphics Type: {0}\n", formdata.GraphicsType);
                        msg += string.Format("Graphics Format: {0}\n", formdata.GraphicsFormat);
                        msg += string.Format("Borders / Curbing: {0}\n", formdata.PerimeterEquipment);
                        msg += string.Format("Graphics Notes: {0}\n\n", formdata.GraphicsNotes);
                    }

                    msg += string.Format("Proposal Options: {0}\n\n", formdata.ProposalOptions);

                    msg += string.Format("General Notes: {0}\n", formdata.GeneralNotes);

                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Trello > SOLD
                // The sold mail repeats the department request body field for field; only the
                // title differs.
                case "Trello > SOLD":
                    // The title leaves out the word Request, so the same example values give "X
                    // [ABC] Park (PR# 1234)".
                    Title = string.Format("{0} [{1}] {2} (PR# {3})", formdata.DesignService, formdata.CompanyAbbrev, formdata.ProjectName, formdata.ProposalNum);
                    SubjectTb.Text = Title;

                    msg += string.Format("Date Submitted: {0}\n", formdata.Date);
                    msg += string.Format("Bid Date: {0}\n", formdata.BidSubmissionDate);
                    msg += string.Format("Time: {0}  \n", formdata.Time);
                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Rep Name: {0} {1}\n", formdata.RepFirstName, formdata.RepLastName);
                    msg += string.Format("Email: {0}\n", formdata.RepEmail);
                    msg += string.Format("Sales Responsible: {0} {1}\n\n", formdata.SalesResponsibleFirstName, formdata.SalesResponsibleLastName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    msg += string.Format("Project Age Range: {0}\n", formdata.AgeRange);
                    msg += string.Format("Project Standard: {0}\n", formdata.ProjectStandard);
                    msg += string.Format("Request Type: {0}  \n", formdata.RequestType);
                    msg += string.Format("Purchase Contract: {0}\n", formdata.PurchaseContract);
                    msg += string.Format("Project Type (Market): {0}\n", formdata.ProjectType);
                    msg += string.Format("Exp. Retail Budget: {0}\n", formdata.ExpectedRetailBudget);
                    msg += string.Format("Option: {0}\n", formdata.Option);
                    msg += string.Format("Phase: {0}\n\n", formdata.Phase);

                    msg += string.Format("(KCD) DesignTabs: {0}\n", formdata.DesignTabDataList.Count);
                    msg += string.Format("Manual Structure Tabs: {0}\n", formdata.ManualStructuresList.Count);
                    msg += string.Format("Attached Files: {0}\n\n", formdata.AttachedFilesCount);

                    if (formdata.AttachedFiles.Count > 0)
                    {
                        foreach (KeyValuePair<string, FileAttachmentInfoExt> fa in formdata.AttachedFiles)
                        {
                            msg += string.Format("Filename: {0}\n", fa.Value.Filename);
                        }
                        msg += string.Format("\n");
                    }

                    msg += string.Format("ADA Compliance: {0}\n", (formdata.ADACompliance ? "Yes" : "No"));
                    msg += string.Format("Include ACAD2D: {0}\n", (formdata.ACAD2D ? "Yes" : "No"));
                    msg += string.Format("Include ACAD3D: {0}\n", (formdata.ACAD3D ? "Yes" : "No"));
                    msg += string.Format("Include Custom Request: {0}\n", (formdata.CustomReq ? "Yes" : "No"));
                    msg += string.Format("Include Custom Site: {0}\n", (formdata.CustomSite ? "Yes" : "No"));
                    msg += string.Format("Include Child Cap: {0}\n", (formdata.ChildCap ? "Yes" : "No"));
                    msg += string.Format("Include Fall Height: {0}\n\n", (formdata.FallHeight ? "Yes" : "No"));

                    msg += string.Format("Value Engineering: {0}\n", (formdata.ValueEng ? "Yes" : "No"));
                    msg += string.Format("Install Location Name: {0}\n", formdata.InstallLocationName);
                    msg += string.Format("Install Address Line 1: {0}\n", formdata.InstallStreetAddress);
                    msg += string.Format("Install Address Line 2: {0}\n", formdata.InstallStreetAddress2);
                    msg += string.Format("Install City: {0}\n", formdata.InstallCity);
                    msg += string.Format("Install State: {0}\n", formdata.InstallState);
                    msg += string.Format("Install Zip: {0}\n", formdata.InstallZip);
                    msg += string.Format("Install Country: {0}\n", formdata.InstallCountry);
                    msg += string.Format("Install Contact: {0}\n", formdata.InstallContact);
                    msg += string.Format("Install Contact Phone: {0}\n\n", formdata.InstallContactPhone);

                    msg += string.Format("Delivery Location Name: {0}\n", formdata.DeliveryLocationName);
                    msg += string.Format("Delivery Address Line 1: {0}\n", formdata.DeliveryStreetAddress);
                    msg += string.Format("Delivery Address Line 2: {0}\n", formdata.DeliveryStreetAddress2);
                    msg += string.Format("Delivery City: {0}\n", formdata.DeliveryCity);
                    msg += string.Format("Delivery State: {0}\n", formdata.DeliveryState);
                    msg += string.Format("Delivery Zip: {0}\n", formdata.DeliveryZip);
                    msg += string.Format("Delivery Country: {0}\n\n", formdata.DeliveryCountry);

                    msg += string.Format("Freestanding Items: {0}\n", formdata.FreestandingItems);
                    msg += string.Format("Swing Items: {0}\n", formdata.SwingItems);
                    msg += string.Format("Site Amenities: {0}\n\n", formdata.OtherItems);

                    if (formdata.Graphics)
                    {
                        msg += string.Format("Graphics Type: {0}\n", formdata.GraphicsType);
                        msg += string.Format("Graphics Format: {0}\n", formdata.GraphicsFormat);
                        msg += string.Format("Borders / Curbing: {0}\n", formdata.PerimeterEquipment);
                        msg += string.Format("Graphics Notes: {0}\n\n", formdata.GraphicsNotes);
                    }

                    msg += string.Format("Proposal Options: {0}\n\n", formdata.ProposalOptions);

                    msg += string.Format("General Notes: {0}\n", formdata.GeneralNotes);

                    MessageTb.Text = msg;
                    break;
                #endregion

                #region Trello > Graphics Department
                // Graphics department mail drops Request Type, the custom request, custom site and
                // ACAD3D flags, Value Engineering and both address blocks. It adds the Poster,
                // Fly-Through and DigiDeck flags instead.
                case "Trello > Graphics Department":
                    // The title uses a fixed Graphics Request prefix and does not read
                    // DesignService.
                    Title = string.Format("Graphics Request [{0}] {1} (PR# {2})", formdata.CompanyAbbrev, formdata.ProjectName, formdata.ProposalNum);
                    SubjectTb.Text = Title;

                    msg += string.Format("Date Submitted: {0}\n", formdata.Date);
                    msg += string.Format("Bid Date: {0}\n", formdata.BidSubmissionDate);
                    msg += string.Format("Time: {0}  \n", formdata.Time);
                    msg += string.Format("Proposal #: {0}\n", formdata.ProposalNum);
                    msg += string.Format("Distributor: {0}\n", formdata.CompanyName);
                    msg += string.Format("Rep Name: {0} {1}\n", formdata.RepFirstName, formdata.RepLastName);
                    msg += string.Format("Email: {0}\n", formdata.RepEmail);
                    msg += string.Format("Sales Responsible: {0} {1}\n\n", formdata.SalesResponsibleFirstName, formdata.SalesResponsibleLastName);
                    msg += string.Format("Project Name: {0}\n", formdata.ProjectName);
                    msg += string.Format("Project #: {0}\n\n", formdata.ProjectNumber);

                    msg += string.Format("Project Age Range: {0}\n", formdata.AgeRange);
                    msg += string.Format("Project Standard: {0}\n", formdata.ProjectStandard);
                    msg += string.Format("Purchase Contract: {0}\n", formdata.PurchaseContract);
                    msg += string.Format("Project Type (Market): {0}\n", formdata.ProjectType);
                    msg += string.Format("Exp. Retail Budget: {0}\n", formdata.ExpectedRetailBudget);
                    msg += string.Format("Option: {0}\n", formdata.Option);
                    msg += string.Format("Phase: {0}\n\n", formdata.Phase);

                    msg += string.Format("(KCD) DesignTabs: {0}\n", formdata.DesignTabDataList.Count);
                    msg += string.Format("Manual Structure Tabs: {0}\n", formdata.ManualStructuresList.Count);
                    msg += string.Format("Attached Files: {0}\n\n", formdata.AttachedFilesCount);

                    if (formdata.AttachedFiles.Count > 0)
                    {
                        foreach (KeyValuePair<string, FileAttachmentInfoExt> fa in formdata.AttachedFiles)
                        {
                            msg += string.Format("Filename: {0}\n", fa.Value.Filename);
                        }
                        msg += string.Format("\n");
                    }

                    msg += string.Format("ADA Compliance: {0}\n", (formdata.ADACompliance ? "Yes" : "No"));
                    msg += string.Format("Include ACAD2D: {0}\n", (formdata.ACAD2D ? "Yes" : "No"));
                    // The Graphics flag is printed under the label Include Poster here. The
                    // graphics lines below are written whether the flag is true or false.
                    msg += string.Format("Include Poster: {0}\n", (formdata.Graphics ? "Yes" : "No"));
                    msg += string.Format("Include Child Cap: {0}\n", (formdata.ChildCap ? "Yes" : "No"));
                    msg += string.Format("Include Fall Height: {0}\n\n", (formdata.FallHeight ? "Yes" : "No"));

                    msg += string.Format("Freestanding Items: {0}\n", formdata.FreestandingItems);
                    msg += string.Format("Swing Items: {0}\n", formdata.SwingItems);
                    msg += string.Format("Site Amenities: {0}\n\n", formdata.OtherItems);

                    msg += string.Format("Graphics Type: {0}\n", formdata.GraphicsType);
                    msg += string.Format("Graphics Format: {0}\n", formdata.GraphicsFormat);
                    msg += string.Format("Borders / Curbing: {0}\n", formdata.PerimeterEquipment);
                    msg += string.Format("Graphics Notes: {0}\n\n", formdata.GraphicsNotes);

                    msg += string.Format("Proposal Options: {0}\n\n", formdata.ProposalOptions);

                    // Fly-Through and DigiDeck each get their own paragraph, with a blank line
                    // after each.
                    msg += string.Format("Fly-Through: {0}\n\n", (formdata.FlyThru ? "Yes" : "No"));

                    msg += string.Format("DigiDeck: {0}\n\n", (formdata.DigiDeck ? "Yes" : "No"));

                    msg += string.Format("General Notes: {0}\n", formdata.GeneralNotes);

                    MessageTb.Text = msg;
                    break;
                #endregion
            }

            // Fallback for any subject that no case matched, such as the shortened purchase
            // subject or "Freight Quote Rejected". The body is taken from emaildata.Message, and
            // this path does not set Title or SubjectTb, so they keep whatever they held before.
            if (MessageTb.Text == string.Empty)
                MessageTb.Text = emaildata.Message;

            // Set after the body is built and before the optional Send call, so it is already true
            // whenever sending starts from here.
            closeAfterSend = true;

            // Sending runs inside the constructor, so an auto-sent mail goes out with the composed
            // text before the user can edit it. When send is false, the window is only filled in.
            if (send)
                Send();
        }
    }
}
