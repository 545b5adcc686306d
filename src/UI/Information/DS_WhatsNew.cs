/*
 * Builds a release-notes list in memory for display. The constructor joins each release's header
 * and paragraphs into one string and appends it to a private list, which the WhatsNewLog property
 * hands out. Entries are appended from the highest version label down, so index 0 holds the most
 * recent notes and a caller walking the list in order shows newest first. Each header is followed
 * by the one-line break, and each entry ends with the two-line break; both are held in the static
 * fields at the bottom. As a result, entries joined end to end already come out separated by an
 * empty line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PurchaseManager.UI.Information
{
    /// <summary>
    /// Each new instance rebuilds the whole list from literals, so two instances hold equal but
    /// separate lists. The only shared state is the pair of static break strings, which every
    /// instance reads while building its entries.
    /// </summary>
    public class DS_WhatsNew
    {
        /// <summary>
        /// Exposes the notes with no setter, but the getter returns the backing list itself rather
        /// than a copy. A caller that adds, removes or reorders entries therefore changes what
        /// every later reader of the same instance sees. Callers that want newest-first display
        /// should keep the order as built, because the version text inside each string is never
        /// used to sort anything here.
        /// </summary>
        public List<string> WhatsNewLog
        {
            // Has no side effects and does no work beyond returning the reference, so reading it
            // repeatedly costs nothing and always yields the same list object for a given
            // instance.
            get
            {
                // Never returns null, because the field initializer below runs before the
                // constructor body, and nothing in this class assigns the field again.
                return _WhatsNewLog;
            }
        }


        /// <summary>
        /// Initialized at its declaration so the list already exists when the constructor body
        /// starts calling Add; C# runs instance field initializers ahead of the constructor body.
        /// It is not marked readonly, so a later assignment elsewhere in the class would replace
        /// the list that the property returns.
        /// </summary>
        List<string> _WhatsNewLog = new List<string>();

        /// <summary>
        /// All of the content is produced here. Each block builds one release's text by
        /// concatenation and appends it, and the order of the Add calls alone fixes each entry's
        /// index. To put a new release at the top, insert its string-and-Add pair before the first
        /// Add, so it lands at index 0 and pushes every older entry down by one. The constructor
        /// takes no input, and its only failure path is running out of memory.
        /// </summary>
        public DS_WhatsNew()
        {


            // Shows the layout every entry follows: header, SingleBreak, then paragraphs each
            // closed by DoubleBreak. Here that gives the header, one line feed, then three
            // paragraphs each followed by two line feeds. Literals joined without a break merge
            // into one paragraph, as with the first two body lines. The space that ends the
            // earlier literal is the only thing keeping its two sentences apart, so dropping it
            // would run two words together.
            string v1_2_5_7 = "Version 1.2.5.7 [11/12/2024]:" + SingleBreak +
                "Updated the Design Services form to keep KCD files intact if the user only adds one KCD file. " +
                "This means that the program will not auto-generate the KCD based on the designtabs listed but keep the originally uploaded KCD as is." + DoubleBreak +
                "Updated the Graphing system to show Poster Requests and Graphics Requests in the line graph." + DoubleBreak +
                "[Graphics Requests] Added the ability for the Graphics Manager to add a note at the bottom of the interface when the user chooses Graphics Request. " +
                "The Graphics Manager can use the Help Menu to edit the content of the Graphics Message at the bottom of the interface." + DoubleBreak;

            // First Add, so this text sits at index 0 and is the first entry any caller iterating
            // the list receives.
            _WhatsNewLog.Add(v1_2_5_7);

            // Six paragraphs. The first and the last each join two literals with no break between
            // them, and each relies on the space before the closing quote of the earlier literal
            // to separate the sentences once joined.
            string v1_2_5_1 = "Version 1.2.5.1 [9/12/2024]:" + SingleBreak +
                "Updated Poster Requests to Graphics Requests. The Graphics Department does so much more than just Poster Requests. " +
                "A new Graphics Type was also added: Graphics Revisions. This type of Graphics Request allows users to request Graphics work without needing to upload a KCD file." + DoubleBreak +
                "Poster Requests PDF Output Documents will now be titled Graphics Requests." + DoubleBreak +
                "The Graphics Type and Graphics Format fields replace the Poster Type and Poster Format fields." + DoubleBreak +
                "Updated the form to remove the Child Capacity and Fall Height switches due to the fact that this information now comes standard with all proposals." + DoubleBreak +
                "Updated the form to Add the Square Footage and Playground Adventures request switches. This change was made to the Design Services form, " +
                "the Edit Proposal Interface, the Proposal Request output document, the database functions, and the database." + DoubleBreak;

            // Lands at index 1. Position depends only on the order of these calls, never on the
            // version text inside the string.
            _WhatsNewLog.Add(v1_2_5_1);

            // One paragraph split over two body literals. The trailing space at the end of the
            // first literal keeps the last word of that line apart from the first word of the next
            // when they are concatenated.
            string v1_2_4_7 = "Version 1.2.4.7 [7/15/2024]:" + SingleBreak +
                "Changed the behavior of the KCD button in the Proposals Dashboard after the user saves changes in the Edit Window. Prior to this change, the KCD button " +
                "would become disabled after saving changes in the Edit Window requiring the user to refresh the Dashboard." + DoubleBreak;

            // Index 2. Each Add appends to the end of the list, so inserting a block anywhere
            // between two existing Adds shifts the index of every entry below it by one.
            _WhatsNewLog.Add(v1_2_4_7);

            // Smallest form an entry takes: header, one line feed, one paragraph, two line feeds.
            // The string therefore ends with two line feeds and no further text.
            string v1_2_3_8 = "Version 1.2.3.8 [4/09/2024]:" + SingleBreak +
                "Resolved an issue in Design Services where loaded or previewed requests did not have the original user's contact information listed properly." + DoubleBreak;

            // Appended directly after the block above, keeping the descending version order that
            // the rest of the constructor follows.
            _WhatsNewLog.Add(v1_2_3_8);

            // Single paragraph. The wording is plain display text; nothing in this class reads or
            // parses any part of the body, so editing it changes only what is shown.
            string v1_2_1_8 = "Version 1.2.1.8 [9/5/2023]:" + SingleBreak +
                "Updated the hard-coded Design Trello Email address for all Trello card emails to point to Alex's Trello email address instead of Jordan's Trello email address." + DoubleBreak;

            _WhatsNewLog.Add(v1_2_1_8);

            // Single paragraph in the same header-then-body layout. The string ends with
            // DoubleBreak, like every entry, so it never runs into the next entry when entries are
            // concatenated.
            string v1_2_1_7 = "Version 1.2.1.7 [8/24/2023]:" + SingleBreak +
                "Updated the validation system to better display errors or missing user input. The error list will now display exactly which TextBoxes and which ComboBoxes have not been filled out." + DoubleBreak;

            _WhatsNewLog.Add(v1_2_1_7);

            // Opens with a bracketed area tag. Tags like this lead many paragraphs further down,
            // but they are ordinary characters in the string; this class never groups or filters
            // entries by them. The body is one paragraph built from three literals, each ending in
            // a space before the next begins.
            string v1_2_1_6 = "Version 1.2.1.6 [8/16/2023]:" + SingleBreak +
                "[Purchase Maanger - Main] Purchase Manager has been modifed so that a Rep user cannot Open Purchase Manager if PlayDesigner is already open. " +
                "This prevents update and operations issues for reps because the updates cannot function properly if PlayDesigner is running in the background. " +
                "Quavivan users will still be able to run PM and PD at the same time, however the update issue remains for those users and they are advised to close PD before attempting to run PM updates." + DoubleBreak;

            // Appended after the three-literal paragraph above; the blank source line before it is
            // layout only.
            _WhatsNewLog.Add(v1_2_1_6);

            // Two paragraphs, each beginning with its own bracketed tag and each closed by
            // DoubleBreak, so they display as separate blocks under the one header.
            string v1_2_1_3 = "Version 1.2.1.3 [7/10/2023]:" + SingleBreak +
                "[Proposals Dashboard] Added a trigger to the Proposal/Poster Completed Status which generates an Email to the Distributor informing them that their requested Design Services is completed." + DoubleBreak +
                "[Manage Purchase Requests] Added a trigger to the status so that when a Purchase is Accepted, a notification is sent to the Design Department Trello Sold board informing them that the Purchase is ready for the Design Review." + DoubleBreak;

            _WhatsNewLog.Add(v1_2_1_3);

            // Only the string is stored, never the local's name, so the header written inside the
            // literal is the only thing that identifies this entry to a reader. The body has three
            // paragraphs, and the second joins two literals through the trailing space of the
            // first.
            string v1_1_2_5 = "Version 1.2.1.0 [6/15/2023-6/19/2023]:" + SingleBreak +
                "Fixed a pricing error which was pulling the wrong Powdercoat and PlayTuff surcharge amounts when determining the value of design tabs in Design Services." + DoubleBreak +
                "Added a function where the software creates a very detailed line by line pricing breakdown if users click on the DesignTab Thumbnail in Design Services. " +
                "Users can open an Excel file and paste into it to view the pricing details." + DoubleBreak +
                "Updated the color system to align with the new Color Inheritance functions in PlayDesigner and PlayViewer." + DoubleBreak;

            // Adds the entry built above. Its position after the previous Add places it below the
            // higher version label, keeping the list descending.
            _WhatsNewLog.Add(v1_1_2_5);

            // Three paragraphs. The first and the third each join two literals without a break, so
            // each displays as one block of text despite spanning two source lines.
            string v1_2_0_8 = "Version 1.2.0.8 [6/06/2023]:" + SingleBreak +
                "Updated the Proposals Graphs to show vertical markers to indicate months and enabled users to click on the data points to get specific information on that data point. Previously, only a tooltip was available. " +
                "Horizontal lines have been added to the Proposals graph to indicate activity levels." + DoubleBreak +
                "Users will no longer be able to change the Distributor Notes on a proposal or poster request if the status is not set to 'Not Started'." + DoubleBreak +
                "Users will no longer be able to trash a proposal or poster request if the status is not set to 'Not Started'. " +
                "Quavivan users will still be able to trash any proposal or poster request without limit." + DoubleBreak;

            // Appended in sequence. A reader iterating forward sees this entry after all the ones
            // added before it in the constructor.
            _WhatsNewLog.Add(v1_2_0_8);

            // Single-paragraph entry in the shortest layout: header, SingleBreak, one sentence,
            // DoubleBreak.
            string v1_1_2_5_2 = "Version 1.2.0.0 [2/21/2023]:" + SingleBreak +
                "Updated the validation function to not require the Request Type if the Design Service requested is a Poster Request." + DoubleBreak;

            _WhatsNewLog.Add(v1_1_2_5_2);

            // Seven paragraphs, each closed by DoubleBreak. The third spans two literals, joined
            // through the space at the end of the first, so it still reads as one block.
            string v1_1_2_5_1 = "Version 1.1.9.9 [2/20/2023]:" + SingleBreak +
                "Enabled the Child Capacity and Fall height switches in the Proposal Request form." + DoubleBreak +
                "Added the Proposal Request Type (Request Type) field to the Proposal and Audit Request forms. These are the current Request Type selections; Original, Revision, Option, Phase." + DoubleBreak +
                "Moved the Option and Phase fields to the right of the Project Standard field and linked them to the Request Type. When a user selects " +
                "the Request Type 'Option' the Option field will appear. When the user selects the 'Phase' request type, the Phase field will appear." + DoubleBreak +
                "Moved the Request switches below the Project Age Range field and removed the description of Value Engineering. The description will now appear when you however over the VE switch." + DoubleBreak +
                "[Proposals Dashboard] Updated the Edit function to allow Quavivan to modify the Child Capacity and Fall Height switches as well as the new Request Type field." + DoubleBreak +
                "Updated the database functions to include an extension data structure to capture the Request Type and updated the Read/Write functions to include the child cap and fall height." + DoubleBreak +
                "[PDF Output] Updated the Proposal Confirmation to include the new fields." + DoubleBreak;


            // The two blank lines above are source layout only; the expression already ended with
            // its semicolon, so they add nothing to the string.
            _WhatsNewLog.Add(v1_1_2_5_1);

            // One paragraph. The header is joined to it by a single line feed, so the body starts
            // on the line right under the header with no gap.
            string v1_1_2_4 = "Version 1.1.8.9 [10/19/2022]:" + SingleBreak +
                "Updated the code that opens PDFs. PDFs are now opened using a self-terminating process so that when a PDF viewer is called, it will close the process when the user closes the viewer." + DoubleBreak;

            _WhatsNewLog.Add(v1_1_2_4);

            // Six paragraphs. The blank source line in the middle is ignored by the compiler,
            // because the line before it ends with a plus sign and the expression simply
            // continues. Several paragraphs end with a space before DoubleBreak, so in those
            // paragraphs a trailing space precedes the line feeds in the stored text.
            string v1_1_2_3 = "Version 1.1.8.6 [09/28/2022]:" + SingleBreak +
                "[Proposal Dashboard] Updated the look of the line items to color based on status. Completed status items will be colored green, On Hold will color gray, Tests will color yellow. All other status items will have a transparent background." + DoubleBreak +
                "[Proposal Dashboard] Optimized the search system to pull from memory instead of the database. The search will only pull from the database on startup and when the user clicks the refresh button. " +
                "The Database is updated when the user changes the status and when the user saves from the Edit Window." + DoubleBreak +
                "[Proposal Dashboard] A new button has been added to the line items which looks like a magnifying glass and is under the heading PPR. " +
                "This button allows users to preview the submitted proposal, poster request or audit request without closing the Dashboard." + DoubleBreak +
                "[Proposal Dashboard] Fixed an issue where users could not download the Final KCD from the Edit Window due to a bad path. It was looking for the file in the attachments folder instead of the kcdfiles folder. " + DoubleBreak +

                "[Purchases Dashboard] Optimized the search system to pull from memory instead of the database. The search will only pull from the database on startup and when the user clicks the refresh button." + DoubleBreak +
                "[Purchases Dashboard] [Edit Window] Changed the way the ReportLines data is updated when the user saves in the edit window. The Edit Window was also widened to accomodate longer filenames. " + DoubleBreak;

            // Appended after the long entry above. Its size has no effect on the list, which holds
            // one string per Add regardless of length.
            _WhatsNewLog.Add(v1_1_2_3);

            // Four paragraphs, with blank source lines between them that, as above, do not break
            // the concatenation. The final literal is indented differently from the others;
            // indentation outside the quotes never reaches the string.
            string v1_1_2_2 = "Version 1.1.8.4 [09/19/2022]:" + SingleBreak +
                "[Proposal Dashboard] The Edit feature in the dashboard (pencil button) has been updated to allow internal users to change the Project Name and to change Proposal or Poster settings. " +
                "All changes made in the edit feature are logged and the log is accessible at the bottom of the interface by clicking the change log button (to the right of the Trello button). " + DoubleBreak +

                "Poster Options that can be modified include the Poster Type, Poster Format, Borders/Curbing, FlyThrough, Digideck, and Poster Notes." + DoubleBreak +

                "Proposal Options include the ADA Compliance, ACAD 2D, ACAD 3D, Value Engineering, Custom Site Plan and Custom Request and Internal Proposal Notes." + DoubleBreak +

               "[Proposal Dashboard] [Timer Interface] Internal notes and timestamp is now correctly saving changes to the timestamp fields and internal notes." + DoubleBreak;

            // Stored as one list element, even though it contains several paragraphs separated by
            // DoubleBreak.
            _WhatsNewLog.Add(v1_1_2_2);

            // Four tagged paragraphs, some with two tags, each closed by DoubleBreak so they
            // display as separate blocks.
            string v1_1_2_1 = "Version 1.1.7.5 [07/01/2022]:" + SingleBreak +
                "[Proposals Dashboard] Updated the ChangeLog to include a time field. Increased the size of the interface to display the new time column." + DoubleBreak +
                "[Proposals Dashboard] Updated the Proposals/Poster Lookup function to widen the ID field and to allow right-click to transfer the proposal number to the field above for easy lookup of specific projects. The left click works as before." + DoubleBreak +
                "[Proposals Dashboard] [Export] Updated the export report to show the time/date stamps for proposals and posters." + DoubleBreak +
                "[Proposals Dashboard] [Edit] Updated the Edit Save Function so that if the Proposal Request or Poster Request status is changed, it will post a Modified Time/Date stamp to the database for either proposals or posters." + DoubleBreak;

            // Adds the entry above. A caller splitting the list by entry gets this whole
            // multi-paragraph text as a single item.
            _WhatsNewLog.Add(v1_1_2_1);

            // Five tagged paragraphs. Quoted terms inside the text use single quotes, which need
            // no escaping in a C# string literal, unlike double quotes.
            string v1_1_2_0 = "Version 1.1.7.4 [06/30/2022]:" + SingleBreak +
                "[Design Services] Protected various interface textboxes from user manipulation by making them read-only and not hitbox visible." + DoubleBreak +
                "[Proposals Dashboard] [Lookup Window] Added a view Changelog button for Quavivan internal users." + DoubleBreak +
                "[Proposals Dashboard] Added a Proposal Changelog to record changes to proposals and poster requests. This will record a timestamp for the initial status change other than 'Not Started' for proposals and posters and any changes in the edit window." + DoubleBreak +
                "[Proposals Dashboard] [Edit Window] Added a view Changelog button for Quavivan internal users." + DoubleBreak +
                "[Proposals Dashboard] [Export] Added the column KCD Total to display the price of the KCD initially uploaded by the distributor for proposal or poster requests." + DoubleBreak;

            // Appended in sequence, below the higher version label above it.
            _WhatsNewLog.Add(v1_1_2_0);

            // Two paragraphs. The body literals are indented less than elsewhere, but only
            // characters inside the quotes become part of the string.
            string v1_1_1_9 = "Version 1.1.7.2[06/17/2022]:" + SingleBreak +
              "Updated the Design Services Dashboard to include proposal status, an improved edit function, added final KCD and time capture functions." + DoubleBreak +
              "Updated the Design Services data structures and database tables to capture/store additional fields." + DoubleBreak;

            // Appended in sequence; the string holds a header and two paragraphs.
            _WhatsNewLog.Add(v1_1_1_9);

            // Two paragraphs, each a single literal closed by DoubleBreak.
            string v1_1_1_8 = "Version 1.1.7.0 [04/27/2022]:" + SingleBreak +
                "Modified two email addresses for some of the notifications. Modified the subject of the Trello/Design email notification to reflect the Design Service." + DoubleBreak +
                "Updated the Proposals and Audit/Relock definitions at the top of the form. When the user selects the Audit/Relock, the General Notes are hidden." + DoubleBreak;

            // Appended in sequence. All entries stay in one flat list with no nesting by version.
            _WhatsNewLog.Add(v1_1_1_8);

            // Four tagged paragraphs. Square brackets inside the text are plain characters and
            // play no part in formatting.
            string v1_1_1_7 = "Version 1.1.6.9[04/12/2022]:" + SingleBreak +
                "[Design Services] A new Design Service has been added, [Audit/Re-Lock]. This new service is for users who wish to submit a KCD for a quick Audit and Re-Lock. No PlayDesigner Output documents or Quote will be generated for this service. The user will simply receive the Audited and Re-locked KCD file." + DoubleBreak +
                "[Design Services] A new information bar has been created at the top of the Design Services interface to show the user what to expect when the requested Design Service is returned by the Design Department." + DoubleBreak +
                "[Design Services - PDF Output] The PDF output has been modified so that the correct title is displayed when printing a [Audit/Re-Lock]." + DoubleBreak +
                "[Proposals Dashboard] The Design Service drop-down has been modified to include the new [Audit/Re-Lock] option." + DoubleBreak;

            // Appended in sequence, after the four-paragraph entry above.
            _WhatsNewLog.Add(v1_1_1_7);

            // One long paragraph held in a single literal; its length has no effect beyond the
            // displayed text.
            string v1_1_1_6 = "Version 1.1.6.4 [03/11/2022]:" + SingleBreak +
                "[Internal] [Lookup Button] The Lookup button is now available to all Quavivan Internal Users. The lookup specifically searches the FTP directory for the KCD files and attached files associated with a Design Service Request. The [Graph] button shows all of the Proposals and Posters in a line graph. Proposals are represented in red and posters in blue." + DoubleBreak;
            // Follows its string with no blank line, unlike most blocks; spacing between
            // statements has no effect on the result.
            _WhatsNewLog.Add(v1_1_1_6);

            // One short tagged paragraph, closed by DoubleBreak.
            string v1_1_1_5 = "Version 1.1.5.9 [02/07/2022]:" + SingleBreak +
                "[Proposals Dashboard] Minor code update to the internal functions to help expedite with future updates." + DoubleBreak;
            // Appended in sequence, with the same layout as the neighbouring entries.
            _WhatsNewLog.Add(v1_1_1_5);

            // Single tagged paragraph. The deeper indentation of the body literal is source layout
            // only.
            string v1_1_1_4 = "Version 1.1.5.7 [01/27/2022]:" + SingleBreak +
                    "[Email Composer] Some syntax issues within the email composer have been fixed and some recipients have been rerouted to BCC instead of CC." + DoubleBreak;
            // Appended in sequence, directly after its string.
            _WhatsNewLog.Add(v1_1_1_4);

            // Whole entry on one source line: header, SingleBreak, paragraph and DoubleBreak
            // concatenated in a single expression, giving the same layout as the multi-line
            // blocks.
            string v1_2_5 = "Version 1.1.5.5 [01/18/2022]:" + SingleBreak + "Fixed a validation bug that was having an issue verifying the location of attached files. This has now been resolved and it will be possible to attach files once more to Proposal and Poster requests." + DoubleBreak;
            // Appended in sequence. The local's name plays no part in what is stored.
            _WhatsNewLog.Add(v1_2_5);

            // One-line form again, with a single long paragraph after the header.
            string v1_1_5_3 = "Version 1.1.5.3 [01/12/2022]:" + SingleBreak + "A number of file attachment issues have been resolved in the Design Services interfaces. The datastructure was not returning the full path properly for attachments and thus the system could not find the files on the client systems and was unable to upload them. This issue affected all interfaces including the Dashboard edit interface." + DoubleBreak;
            // Appended in sequence, below the entry above.
            _WhatsNewLog.Add(v1_1_5_3);

            // The header carries extra text after the bracket before the colon. It stays part of
            // the header line because SingleBreak follows only after the colon.
            string v1_1_4_6 = "Version 1.1.4.6 [11/04/2021] NC:" + SingleBreak +
                  "Added the Feedback / Bug Reporting System." + DoubleBreak;
            // Appended in sequence, with its single-paragraph body.
            _WhatsNewLog.Add(v1_1_4_6);

            // Four paragraphs. The first has no tag and the other three each begin with one; every
            // paragraph is closed by DoubleBreak.
            string v1_1_3_5 = "Version 1.1.3.5 [9/29/2021]:" + SingleBreak +
                "Updated the SQL GET functions to retry if the initial connection to the database server fails. Vital SQL GET functions will connect to the server on a loop until a good connection is achieved." + DoubleBreak +
                "[Database Functions] Updated the update functions to use new parameter based update code to prevent data injection." + DoubleBreak +
                "[Proposals Dashboard Lookup Function] Updated the Graph to overlay Proposal Requests [Red] and Poster Requests [Blue]." + DoubleBreak +
                "[Notifications - Internal] Updated the notifications interface and database code." + DoubleBreak;
            // Appended in sequence, after the four-paragraph entry.
            _WhatsNewLog.Add(v1_1_3_5);

            // One paragraph held in a single long literal.
            string v1_1_3_1 = "Version 1.1.2.8 [7/08/2021]:" + SingleBreak +
                "If the proposal fails validation or the form getter returns a null, a hard stop has been entered into the code to prevent any sort of upload and database write. If the error log contains errors, Design and the Software Developer are notified via an email notification that a particular proposal has submittal errors." + DoubleBreak;
            // Appended in sequence; the stored string starts with the header line.
            _WhatsNewLog.Add(v1_1_3_1);

            // Single paragraph. Field names quoted in the prose are ordinary text, not references
            // this class resolves.
            string v1_1_2_9 = "Version 1.1.2.4 [6/10/2021]:" + SingleBreak +
                "Added the Value Engineering switch and a note on the Design Services form to inform users that they can indicate that they would like a Quavivan Designer to make changes to their design in an effort to save cost etc. This is tracked in the database in the ValueEng field, loads and saves to the form, and appears in the Proposal PDF." + DoubleBreak;
            // Appended in sequence, below the entry above.
            _WhatsNewLog.Add(v1_1_2_9);

            // Four paragraphs, the last one tagged, each closed by DoubleBreak.
            string v1_1_2_8 = "Version 1.1.2.3 [6/09/2021]:" + SingleBreak +
                "Updated the cancel notification function to also send an email to the design cancelled proposels Trello board." + DoubleBreak +
                "Removed the Proposal Status from the Proposals Dashboard and Edit Proposal interface." + DoubleBreak +
                "Added a note on the Design Services form to inform users that they should indicate in the General Notes if they would like a Quavivan Designer to make changes to their design in an effort to save cost etc." + DoubleBreak +
                "[Proposals Dashboard] Modfiied the SQL function to only load test proposals and poster requests only if the user is a designated developer." + DoubleBreak;
            // Appended in sequence; it sits after every entry with a higher version label.
            _WhatsNewLog.Add(v1_1_2_8);

            // One paragraph made of two sentences inside one literal.
            string v1_1_2_7 = "Version 1.1.2.2 [6/08/2021]:" + SingleBreak +
                "Updated the email notification to show the Rep Email address in the Trello emails for Design and Graphics. Added a space between the sender information and the project information for clarity." + DoubleBreak;
            // Appended in sequence, after the single-paragraph entry above.
            _WhatsNewLog.Add(v1_1_2_7);

            // Single paragraph in the shortest layout.
            string v1_1_1_3 = "Version 1.1.1.4 [4/27/2021]:" + SingleBreak +
                "A bug was fixed that was allowing users to save the Design Service as Design Services instead of Proposal Request or Poster Request." + DoubleBreak;
            // Appended in sequence, directly below its string.
            _WhatsNewLog.Add(v1_1_1_3);

            // Two paragraphs. The first ends with a space before DoubleBreak, so that space sits
            // at the end of its line in the stored text.
            string v1_1_1_2 = "Version 1.1.1.3 [4/23/2021]:" + SingleBreak +
                "An email issue was corrected which was causing the email to fail to send a confirmation notification to the user and a warning to be displayed for some users that the recipient data for To, CC or BCC was incorrect. " + DoubleBreak +
                "The default contact selection index lookup was not linking the contact ID of the PlayDesigner User with the ID of the Contact." + DoubleBreak;
            // Appended in sequence, with its two-paragraph body.
            _WhatsNewLog.Add(v1_1_1_2);

            // One tagged paragraph in a single literal.
            string v1_1_1_1 = "Version 1.1.1.2 [4/23/2021]:" + SingleBreak +
                "[Email Composer] Updated the email composer so that it is not possible to send an email which contains multiple recipients for TO, CC and BCC. The program will not send email if there are multiple email recipients in these fields because the program does not parse the users and therefore attempts to send the email to the combined email addresses which is invalid email formatting." + DoubleBreak;
            // Appended in sequence, after the tagged entry above.
            _WhatsNewLog.Add(v1_1_1_1);

            // Single paragraph, closed by DoubleBreak like every other entry.
            string v1_1_1_0 = "Version 1.1.0.9 [4/01/2021]:" + SingleBreak +
                "Admin rights will be enforced and required until a solution is found that will allow standard users to have full access to wall PM/DS file related features." + DoubleBreak;
            // Appended in sequence. The two blank lines that follow are layout only.
            _WhatsNewLog.Add(v1_1_1_0);


            // Two paragraphs. The first ends with a space before DoubleBreak, and the second is
            // one long literal.
            string v1_1_1_0_2 = "Version 1.1.0.8 [3/29/2021]:" + SingleBreak +
                "The Fly-Through choice of the user will now appear in the Graphics Trello Card created when a Poster Request is submitted. " + DoubleBreak +
                "The file upload system has been redesigned so that the uploader now creates a copy of the file to upload into memory and uploads the file in memory instead of uploading the file from the source directory. This will allow users to upload files from server location not located on their local computer without error." + DoubleBreak;
            // Appended in sequence, below the two-paragraph entry.
            _WhatsNewLog.Add(v1_1_1_0_2);

            // Uses SingleBreak in the middle of a paragraph. The body is the lead sentence, one
            // line feed, the quoted note, then two line feeds. The note therefore sits on the line
            // directly beneath the lead sentence with no empty line between them, unlike
            // paragraphs separated by DoubleBreak.
            string v1_1_1_0_5 = "Version 1.1.0.5 [3/18/2021]:" + SingleBreak +
                "Added a note at the bottom of the window to remind reps of the following:" +
                SingleBreak + "Please note: Design will provide one quote per proposal request. Separate phases and options must be submitted on another request." + DoubleBreak;

            // Appended in sequence, after the entry whose body holds a mid-paragraph line break.
            _WhatsNewLog.Add(v1_1_1_0_5);

            // One-line form: header, SingleBreak, one sentence, DoubleBreak.
            string v1_1_1_0_2_1 = "Version 1.1.0.2 [3/01/2021]:" + SingleBreak + "Removed the Child Capacity and Fall Height switches until a more robust solution is programmed." + DoubleBreak;
            // Appended in sequence, directly after its string.
            _WhatsNewLog.Add(v1_1_1_0_2_1);

            // One-line form holding a single sentence.
            string v1_1_1_0_1 = "Version 1.1.0.1 [2/25/2021]:" + SingleBreak + "An email server adjustment had to be made to fix outgoing email notification issues." + DoubleBreak;
            // Appended in sequence, below the entry above.
            _WhatsNewLog.Add(v1_1_1_0_1);

            // One-line form holding a single sentence.
            string v1_1_1_0_0 = "Version 1.1.0.0 [2/23/2021]:" + SingleBreak + "Updated the notification from email address so that emails never fail to have a proper from recipient." + DoubleBreak;
            // Appended in sequence. The two blank lines that follow are layout only.
            _WhatsNewLog.Add(v1_1_1_0_0);


            // One-line form holding a single sentence.
            string v1_1_0_9_9 = "Version 1.0.9.9 [2/22/2021]:" + SingleBreak + "From now on, all users can see the proposals of all other users within their company." + DoubleBreak;
            // Appended in sequence, directly after its string.
            _WhatsNewLog.Add(v1_1_0_9_9);

            // The body is three hyphens, so this entry shows its header followed by a short dash
            // line and then the usual two line feeds.
            string v1_1_0_9_8 = "Version 1.0.9.8 [2/18/2021]:" + SingleBreak + "---" + DoubleBreak;
            // Appended like any other entry; the short body does not change its position or how it
            // is stored.
            _WhatsNewLog.Add(v1_1_0_9_8);

            // One-line form with a longer single-sentence body.
            string v1_1_0_9_7 = "Version 1.0.9.7 [2/15/2021]:" + SingleBreak + "Protection has been added to the Read-KCD function so that if a KCD read fails, Design Services will not crash and instead display a message indicating that the KCD failed to read and cancel the load." + DoubleBreak;
            // Appended in sequence, directly after its string.
            _WhatsNewLog.Add(v1_1_0_9_7);

            // Starts its body with a bracketed tag, all on one source line.
            string v1_1_0_9_3 = "Version 1.0.9.3 [2/05/2021]:" + SingleBreak + "[Fix] The email headers for Proposal Revision notifications have been modified to fix a minor bug where the Rep Abbreviation and PR# were not populating in the correct positions." + DoubleBreak;
            // Appended in sequence, below the tagged entry above.
            _WhatsNewLog.Add(v1_1_0_9_3);

            // Continuation lines start with a plus sign instead of ending the previous line with
            // one; C# treats both the same, so the blank source lines in between still do not end
            // the expression. Inside the second tagged paragraph, a SingleBreak puts the legend
            // line directly under the example header with no empty line between them.
            string v1_1_0_9_2 = "Version 1.0.9.2 [2/04/2021]:" + SingleBreak +
                "Added the ability for reps to review the Distributor Data (company and contact records) for their company. To view the Distributor Data, click on Help > Distributor Data Viewer." + DoubleBreak +
                "Loading old proposals which had poster requests via the poster button will no longer load with poster information and the setting will be set to false." + DoubleBreak

                + "[Internal] When users change the Distributor Notes or Attach new Attachments to a Proposal or Poster Request in the Dashboard, the email notification header has been modified as follows: Proposal Revision [N, A] [XYZ] - (PR#3535345) TEST PROPOSAL NAME" +
                SingleBreak + "N = Notes were changed, A = Attachments were changes" + DoubleBreak

                + "[Internal - Parts Request] Email Notification [To] and [CC] Name and email fields can now be edited. There is still a limit of one To and 1 CC recipient. A Company Contacts button has been added at the bottom of the email composer." + DoubleBreak;

            // Appended in sequence, after the entry built from mixed continuation styles.
            _WhatsNewLog.Add(v1_1_0_9_2);

            // Two paragraphs, each a single literal closed by DoubleBreak.
            string v1_1_0_9_1 = "Version 1.0.9.1 [2/03/2021]:" + SingleBreak +
                "Changed the Subject Line of the Proposal/Poster Request Edit Notifications to indicate that the user has edited either the Attached Files, Distributor Note or both." + DoubleBreak +
                "The Parts Request button is now fully active for all users." + DoubleBreak;
            // Appended in sequence, with its two-paragraph body.
            _WhatsNewLog.Add(v1_1_0_9_1);

            // Four tagged paragraphs. Semicolons inside the text are characters within the literal
            // and do not end the statement.
            string v1_1_0_8_9 = "Version 1.0.8.9 [1/29/2021]:" + SingleBreak +
                "[Internal] In the Quavivan Operations Main Menu, the [Parts Quote Request] button will become active for users with permission to work on Parts Quotes and Requests." + DoubleBreak +
                "[Parts Requests/Quotes] Added validation for the General Information tab; Existing Playground Question and Reason for Parts are now mandatory fields. If the parts are for an existing playground, Year Ordered and Project Name are also mandatory fields." + DoubleBreak +
                "[Parts Requests/Quotes] If an order is submitted and the Date field is not filled out, the field will be auto-filled with the date the request/quote was submitted." + DoubleBreak +
                "[Parts Requests/Quotes] It is now possible to print to PDF a Parts Request/Quote even if the Project Name is not filled out." + DoubleBreak;
            // Appended in sequence, below the four-paragraph entry.
            _WhatsNewLog.Add(v1_1_0_8_9);

            // Four paragraphs, three of them tagged, each a single literal closed by DoubleBreak.
            string v1_1_0_8_8 = "Version 1.0.8.8 [1/28/2021]:" + SingleBreak +
                "Updated the Splashscreen and Main Menu image with the latest masterpiece from our Graphics Designer, Sam Rivers." + DoubleBreak +
                "[Internal] Manage Parts has been modified so that if a non-active part is made active, the dashes in the front of the part number are automatically removed when the user saves the part after setting it to active." + DoubleBreak +
                "[Internal] Added the Lookup and Log Viewer to the Proposals Dashboard. The Lookup allows Quavivan users to lookup a specific proposal request and check if the file upload status for KCD and Attachments. The Lookup also has a search and graphing function which shows daily proposal hits in a line graph." + DoubleBreak +
                "[Proposals Dashboard] Added the Convert to Poster button which looks like a framed image. This will convert any Proposal Request into a Poster Request. The user will be shown a summary including the KCD information. The user can replace the KCD/DesignTab information with a new KCD file or submit the original file if no changes are needed." + DoubleBreak;
            // Appended in sequence, after the entry above.
            _WhatsNewLog.Add(v1_1_0_8_8);

            // Two paragraphs. The second ends with a space before DoubleBreak.
            string v1_1_0_8_7 = "Version 1.0.8.7 [12/09/2020]:" + SingleBreak +
                "The CSA-Z614-14 has been replaced with CSA-Z614-20." + DoubleBreak +
                "The subject line of the change notifications (cancel, notes and attachment file changes) has been modified to include the PR# " + DoubleBreak;
            // Appended in sequence, directly after its string.
            _WhatsNewLog.Add(v1_1_0_8_7);

            // One paragraph in a single literal.
            string v1_1_0_8_5_1 = "Version 1.0.8.5 [12/07/2020]:" + SingleBreak +
                "The email notifications system has been modified to fix a contact record link issue which prevented users from sending notifications to Quavivan in some instances such as when the user cancelled a proposal/poster request." + DoubleBreak;
            // Appended in sequence, below the single-paragraph entry.
            _WhatsNewLog.Add(v1_1_0_8_5_1);

            // Three paragraphs, the first tagged, each closed by DoubleBreak.
            string v1_1_0_8_4 = "Version 1.0.8.4 [12/03/2020]:" + SingleBreak +
                "[Proposals Dashboard - Internal] Right-clicking on a Proposals Dashboard item that is logged into the Proposals.Log will result in the addition of a new feature in the menu called View Log. Clicking View log will display the Submittal log for that line item." + DoubleBreak +
                "Editing a Proposal or Poster Request, i.e. changing the Distributor Notes or Uploading additional File Attachments will now cause the software to send an email notification to the Quavivan Design Department informing them of the changes." + DoubleBreak +
                "Cancelling a Proposal or Poster Request will now prompt the Design Services software to send an email notification to the Quavivan Design Department." + DoubleBreak;
            // Appended in sequence, after the three-paragraph entry.
            _WhatsNewLog.Add(v1_1_0_8_4);

            // Three paragraphs, the second and third tagged.
            string v1_1_0_8_2 = "Version 1.0.8.2 [11/19/2020]:" + SingleBreak +
                "The Options Notes field has been removed to eliminate confusing. All previous Options notes have been moved to the general notes section." + DoubleBreak +
                "[Proposals Dashboard] The date filter has been modified to utilize US Time/Date standards regardless of the Windows Time/Date Settings." + DoubleBreak +
                "[Internal] It is now possible for Quavivan internal users to change the status of Proposal Requests and Poster Requests in the Proposals Dashboard without clicking on the edit button." + DoubleBreak;
            // Appended in sequence, below the entry above.
            _WhatsNewLog.Add(v1_1_0_8_2);

            // Five paragraphs, each one literal closed by DoubleBreak.
            string v1_1_0_8_1 = "Version 1.0.8.1 [11/12/2020]:" + SingleBreak +
                "Updated the submit function to clear the form even if an error sending attachment files occues. The error message includes a note at the top indicating that the user should check their Proposals Dashboard to review their submittals." + DoubleBreak +
                "The Proposals Archive is now visible to the Design Manager." + DoubleBreak +
                "Changed the Date field definition to allow for better date filtering." + DoubleBreak +
                "Added a time field to record time for submitted proposals and poster requests. Modified the dashboard to display and sort by the new time field. The Date sort is now linked to the time as well as the date." + DoubleBreak +
                "Added a Project Age Range drop-down in the Design Services Form. Modified the database to load and save the new field. Updated the output document to display the new Project Age Range in the top right hand section. Included the new Project Age Range in the email notifications and error report." + DoubleBreak;
            // Appended in sequence, after the five-paragraph entry.
            _WhatsNewLog.Add(v1_1_0_8_1);

            // Four paragraphs, three of them opening with bracketed tags.
            string v1_1_0_8_0 = "Version 1.0.8.0 [11/06/2020]:" + SingleBreak +
                "[Fix] Loading a Proposal will now fully populate the form including all KCD data. Designlock data is also preserved." + DoubleBreak +
                "The GUI of the Proposal Dashboard has been updated so that the interface is now dedicated to the display of proposal and poster requests. In order to see the details of a line item, right-click on it and select the View Details option." + DoubleBreak +
                "The Right-click option for each line item in the Dashboard allows users to capture data from the line item such as the company name, Proposal Number etc. or to view the details of a proposal or poster request." + DoubleBreak +
                "[Internal Only] An Export button has been added to export proposal form data. This feature is in the early stages and will evolve as we discuss the type of output that is required." + DoubleBreak;
            // Appended in sequence, below the entry above.
            _WhatsNewLog.Add(v1_1_0_8_0);

            // One paragraph. The body literal is indented one extra space, which never reaches the
            // string.
            string v1_1_0_7_9 = "Version 1.0.7.9 [11/05/2020]:" + SingleBreak +
                 "The second optimization pass for Design Services is now complete and I am happy to report that the performance of the Proposals Dashboard has been greatly increased. The Edit button (pencil) in the Proposals Dashboard will now open 4x quicker than before." + DoubleBreak;
            // Appended in sequence, directly after its string.
            _WhatsNewLog.Add(v1_1_0_7_9);

            // Two long paragraphs, each held in one literal and closed by DoubleBreak.
            string v1_1_0_7_7 = "Version 1.0.7.7 [11/02/2020]:" + SingleBreak +
                 "When users Add a KCD file, the program will now read the project properties as well as any output document, underlay or designlock information. If another KCD file is added, the user is asked if they wish to update the Project Properties and output ducment and underlay settings. Answering yes, will replace the underlay and output document (site plan) with the information in the new KCD file." + DoubleBreak +
                 "When uploading the KCD file to Quavivan, the Designlock will be updated to reflect the new Project Name. Without this dynamic update, the DesignLock would break because it is not a valid lock if the Project Name of the KCD does not match the Project name of the DesignTabs." + DoubleBreak;
            // Appended in sequence, after the two-paragraph entry.
            _WhatsNewLog.Add(v1_1_0_7_7);

            // Seven paragraphs, each one literal closed by DoubleBreak, so each displays as its
            // own block with an empty line after it.
            string v1_1_0_7_6 = "Version 1.0.7.6 [10/29/2020]:" + SingleBreak +
                "[Proposals Dashboard] Minor GUI modification to move the Poster header to line up with the column." + DoubleBreak +
                "The W and L in soe of the interface elements have been modified so that they are no longer tabstops." + DoubleBreak +
                "A few tabstops have been added to the Manual Structures tabs so that the structure budget and notes field are now tab stops if more than one strcture is added." + DoubleBreak +
                "Minor changes have been made in the formatting of the Design/Graphics Trello emails." + DoubleBreak +
                "Note fields will now be capped in the PDF so that the text does not appear to overflow beyond the box. Users should be aware that long notes will appear to be cut off in the PDf but will still send fully to Design." + DoubleBreak +
                "The PlayDesigner version used to create a KCD DesignTab is now written to the database." + DoubleBreak +
                "The Error messages in the Submit function are no longer audio only. A messge box now alerts the user." + DoubleBreak;
            // Appended in sequence, below the seven-paragraph entry.
            _WhatsNewLog.Add(v1_1_0_7_6);

            // Two paragraphs, each a single literal closed by DoubleBreak.
            string v1_1_0_7_5 = "Version 1.0.7.5 [10/27/2020]:" + SingleBreak +
                "The Submit function has been restructured to first add a proposal record to the database and then upload the KCD and finally upload the attachment files. The final step is to send out email notifications and/or an error report as needed." + DoubleBreak +
                "The User Information tab now shows the program paths for each user. This information should help diagnose issues with submittals." + DoubleBreak;
            // Appended in sequence. The blank line that follows is layout only.
            _WhatsNewLog.Add(v1_1_0_7_5);

            // The plus sign leads the continuation line after SingleBreak; the result is the usual
            // header, line feed, paragraph and DoubleBreak.
            string v1_1_0_7_4 = "Version 1.0.7.4 [10/23/2020]:" + SingleBreak
             + "Added a function to copy any KCD the user is trying to add and decrypting the copy instead of the original so that it was not possible for the copy to be locked by any other process." + DoubleBreak;
            // Appended in sequence, below the single-paragraph entry.
            _WhatsNewLog.Add(v1_1_0_7_4);


            // Holds a numbered list laid out with SingleBreak. Item 1 spans three display lines:
            // its literal, then two literals that start with five spaces, so the continuation
            // lines appear indented under the item text. Only the last item ends with DoubleBreak,
            // which closes the list and the entry. Inserting an item means adding SingleBreak
            // after it, or it will join the next item's line.
            string v1_1_0_7_3 = "Version 1.0.7.3 [10/22/2020]:" + SingleBreak +
                "[Proposals Dashboard] The database search speed has been increased from an average of 10 seconds per page to 3-4 seconds per page." + DoubleBreak +
                "The Proposals Dashboard has been updated again to simplify the interface and to make it more obvious when user is asking for the inclusion of a poster." + DoubleBreak +
                "Added the FlyThrough information on the Proposal/Poster PDF." + DoubleBreak +
                "Added Include Child Capacity and Fall Height switches." + DoubleBreak +
                "The Submit function has been modified as follows:" + SingleBreak +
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
                "9 - Send an Error Report to the developer when submit fails." + DoubleBreak;
            // Appended in sequence, after the entry containing the numbered list.
            _WhatsNewLog.Add(v1_1_0_7_3);


            // Four paragraphs, each a single literal closed by DoubleBreak.
            string v1_1_0_7_2 = "Version 1.0.7.2 [10/20/2020]:" + SingleBreak +
                "The Proposals Dashboard has been updated visually and functionally. The KCD/ATT column have been consolidated in the far right. The ATT button now is blue and contains the file count." + DoubleBreak +
                "The PDF Writer has been updated to parse older Proposal/Poster submittals that did not contain Surfacing Type/Depth." + DoubleBreak +
                "[Proposals Dashboard] Creating a Proposal/Poster Request PDF from the Dashboard will output the distributor contact info of the contact who submitted the proposal." + DoubleBreak +
                "The Proposal Attachment File Writer has been updated to always set the initial attachments to VisibleTo All." + DoubleBreak;
            // Appended in sequence. The two blank lines that follow are layout only.
            _WhatsNewLog.Add(v1_1_0_7_2);


            // One paragraph in a single literal.
            string v1_1_0_7_1 = "Version 1.0.7.1 [10/19/2020]:" + SingleBreak +
                "A date bug was fixed that was prevented users from submitting purchases." + DoubleBreak;
            // Appended in sequence, directly after its string.
            _WhatsNewLog.Add(v1_1_0_7_1);

            // Two paragraphs. The first ends with a space before DoubleBreak, and the second is
            // one long literal.
            string v1_1_0_7_0 = "Version 1.0.7.0 [10/19/2020]:" + SingleBreak +
                "A Force Update command has been added to the help menu. Force update will download and run the latest version of the Designer Services and Purchase Manager and install it. This allows users to easily " + DoubleBreak +
                "Some users with DPI settings higher than 100% were reporting that the Submit button was being cut off on their screen. This was happening when people click the Add KCD commend, the program was setting the minimum height of the window to 971. At 125dpi, the effective resolution of their screen is 1440 x 810 because it is reducing the resolution to make fonts and images appear larger for the user. Since the program was stretching to a minimum height of 971 in stead of 810, it was cutting off the submit button. I have adjusted the program so that the minimum height is not modified when the user clicks on the green Add KCD button." + DoubleBreak;
            // Appended in sequence, after the two-paragraph entry.
            _WhatsNewLog.Add(v1_1_0_7_0);

            // Header begins with a different word from most entries, so the header text is not
            // uniform and is best treated as display text. The body is a dash list: each item is a
            // literal starting with a space and a hyphen, ended by SingleBreak. Items that wrap
            // continue on literals starting with three spaces, which lines them up under the item
            // text. The list closes with DoubleBreak, followed by one more paragraph.
            string v1_1_0_6_9 = "Update 1.0.6.9 [10/19/2020]:" + SingleBreak +
                "The form has been modified as follows:" + SingleBreak +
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
                "The Proposals Dashboard now shows the Surfacing Type/Depth for selected line items. The status fields have been updated to add color to the status for better visualization." + DoubleBreak;
            // Appended in sequence, after the entry containing the dash list.
            _WhatsNewLog.Add(v1_1_0_6_9);

            // Eight paragraphs, each closed by DoubleBreak. Two are tagged and one starts with a
            // bracketed marker.
            string v1_1_0_6_8 = "Update 1.0.6.8 [10/15/2020]:" + SingleBreak +
                "Adjusted the default Window size of Design Services to fit better on HD screens with a default dpi of 125. " + DoubleBreak +
                "The Attachments Tab has been modified to have a small height which makes this tab fit better on computers with lower resolution displays or displays with higher dpi settings." + DoubleBreak +
                "The Attachment count is saved to the database when the user saves any changes in the Edit Proposal interface. This keeps the count accurate and also affects the ATT button in the dashboard." + DoubleBreak +
                "The Validation function has been updated so that manual-entry structures with the system type Revolution do not have to have post material." + DoubleBreak +
                "[Proposals Dashboard] The Sort Order switch control (ascending and descending) has been added to the dashboard." + DoubleBreak +
                "[Proposals Dashboard] The default sort order is now by date in descending order. This way, the latest submittal appear at the top." + DoubleBreak +
                "The search function has been modified to track page numbers better. The search will default back to page one when a setting changes in the search parameters." + DoubleBreak +
                "[Fix] The Submit Proposal function has been updated to disable the image encoder for manual-entry structures." + DoubleBreak;
            // Appended in sequence, below the eight-paragraph entry.
            _WhatsNewLog.Add(v1_1_0_6_8);

            // Three paragraphs. The last ends with a space before DoubleBreak.
            string v1_1_0_6_7 = "Update 1.0.6.7 [10/14/2020]:" + SingleBreak +
                "Project Number no longer has any bearing on the KCD file system. The default filename of the KCD is now based on the PRNumber." + DoubleBreak +
                "The Project Number column has been removed from the Proposals Dashboard." + DoubleBreak +
                "Users can no longer fill out the Project Number. The Project Number is only derived from the KCD files uploaded with the proposal. " + DoubleBreak;
            // Final Add, so this entry holds the highest index and is the last one a forward
            // iteration returns.
            _WhatsNewLog.Add(v1_1_0_6_7);

        }


        /// <summary>
        /// Static, so it is initialized before the first instance is constructed and is ready when
        /// the constructor concatenates. string.Format with no placeholders returns the format text
        /// unchanged, so this is exactly one line feed and no carriage return. If it were ever
        /// null, C# concatenation would treat it as empty: every header would run straight into its
        /// body instead of throwing. It is not readonly, so reassigning it changes the separators
        /// of every instance built afterwards.
        /// </summary>
        static string SingleBreak = string.Format("\n");
        /// <summary>
        /// Exactly two line feeds, which puts one empty line after each paragraph and after each
        /// entry. Entries are concatenated with it at their end, so the text never needs another
        /// separator between entries. It shares SingleBreak's initialization timing and null
        /// behaviour.
        /// </summary>
        static string DoubleBreak = string.Format("\n\n");

    }
}
