/*
 * Lays out the first page of a legacy parts request or quote with PdfSharp at fixed point
 * coordinates. The page runs top to bottom through a logo and title header, label and value rows
 * for request details, contact, site, shipping and freight, a general notes box, a price summary
 * and a footer. Each row is a rectangle painted first, then text placed inside it through one
 * XTextFormatter. Values come from the request record, the main window's user information and
 * distributor contacts, the SQL server clock and a page-count helper. The method also sets several
 * class-level fields (the title name and two back colours), and these keep their values after it
 * returns.
 */
using StringHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Media;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        #region PR_Legacy
        /// <summary>
        /// Draws page one of a legacy parts request or quote onto a new page of the document and
        /// returns that page. The page is added before the try block and is removed from the
        /// document again if drawing fails partway. freighttotal feeds the freight box, the combined total
        /// and the page count. surcharge switches on the surcharge column, the combined label and
        /// the warning lines at the bottom.
        /// </summary>
        private static PdfSharp.Pdf.PdfPage CreateLegacyPR_Pg1(PdfSharp.Pdf.PdfDocument document, PurchaseManager.DataStructures.PartRequestRecordExt partReq, double freighttotal, bool surcharge)
        {
            // cName starts as the user's company name and later serves as the key for the
            // distributor contact lookup. It may be replaced just before that lookup, so it is not
            // read again as the plain company name.
            string cName = _MainWindow.UserInformation.Company_Name;
            // The server clock is read before the page is added, so a failure here leaves the
            // document unchanged. Its only use on this page is the fallback date in the header
            // when the request has no date of its own.
            DateTime serverTime = GALMELIN_Operations.GetSQLServerTime();
            // Added outside the try block. A drawing failure removes this page from the document
            // again and passes the error on.
            PdfSharp.Pdf.PdfPage page = document.AddPage();
            // Every drawing step below sits inside this block, so any exception from loading the
            // logo, looking up values or laying out text reaches the handler that takes the page
            // out of the document again.
            try
            {
                // This single XGraphics carries every drawing call on the page. The XTextFormatter
                // wraps it so that strings are laid out inside a rectangle, wrapping at its width,
                // instead of being drawn at a single point.
                PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
                PdfSharp.Drawing.Layout.XTextFormatter tf = new PdfSharp.Drawing.Layout.XTextFormatter(gfx);
                // transBrush fills the label rectangles invisibly and backBrush fills the value
                // rectangles light gray. Each rectangle is drawn before its text, so the gray fill
                // sits behind the characters and does not cover them.
                PdfSharp.Drawing.XBrush transBrush = PdfSharp.Drawing.XBrushes.Transparent;
                PdfSharp.Drawing.XBrush backBrush = new PdfSharp.Drawing.XSolidBrush(XLightGray);

                // These are class-level fields, so the values set here stay in place after this
                // method returns. On this page only the title rectangle reads _FieldBackColor.
                _FieldBackColor = PdfSharp.Drawing.XBrushes.Transparent;
                _ContentBackColor = new PdfSharp.Drawing.XSolidBrush(XLightGray);

                // start_X marks the left edge of the right-hand header area. The title and date
                // positions below are offsets from it, so moving it shifts both.
                double start_X = 435.0;
                // The logo is loaded from disk on every call. A missing or unreadable file throws,
                // which sends control to the catch block and removes the page.
                PdfSharp.Drawing.XImage image = PdfSharp.Drawing.XImage.FromFile(_LogoPath);
                // Pixels become points at 72 per inch using the image's own resolution. For
                // example, a 300-pixel-wide logo at 96 dpi is drawn 300 * 72 / 96 = 225 points
                // wide. The height is also divided by the horizontal resolution, so the drawn
                // aspect ratio matches the pixel aspect ratio.
                double fWidth = image.PixelWidth * 72 / image.HorizontalResolution;
                double fHeight = image.PixelHeight * 72 / image.HorizontalResolution;
                // The logo's top-left corner is placed at 10,10, which is the same left margin
                // that every row and rule below uses.
                gfx.DrawImage(image, 10, 10, fWidth, fHeight);

                // An empty PQNumber selects the request title. Any other value, null included,
                // selects the quote title. The result is stored in a class field, not a local.
                _DS_TitleName = partReq.PQNumber == string.Empty ? "Parts Request" : "Parts Quote";
                double pq_ExtraSpace = 0.0;
                // The quote title is shifted 20 points to the right, so the title rectangle starts
                // at 435 + 42 = 477 for a request and at 497 for a quote.
                if (_DS_TitleName == "Parts Quote") pq_ExtraSpace = 20;
                // The rectangle height is the font size plus 3 points. Every single-line box in
                // this method uses the same padding, so these boxes grow if the fonts change.
                PdfSharp.Drawing.XRect titleRect = new PdfSharp.Drawing.XRect(start_X + 42 + pq_ExtraSpace, 10.0, 241, _TitleFont18.Size + 3);
                gfx.DrawRectangle(_FieldBackColor, titleRect);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // XTextFormatter accepts only XStringFormats.TopLeft. Horizontal placement is
                // therefore controlled through tf.Alignment, which is set again before every
                // DrawString in this method.
                tf.DrawString(_DS_TitleName, _TitleFont18, PdfSharp.Drawing.XBrushes.Black, titleRect, PdfSharp.Drawing.XStringFormats.TopLeft);

                double column_1_X = start_X + 10;
                // With column_1_X at 445, the Date label sits at x 513 and its value box at x 545,
                // both at y 45, below the title.
                PdfSharp.Drawing.XRect top_head_date_title = new PdfSharp.Drawing.XRect(column_1_X + 68, 45.0, 35, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, top_head_date_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Date", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, top_head_date_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect top_head_date_body = new PdfSharp.Drawing.XRect(column_1_X + 100, 45.0, 55, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, top_head_date_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // An empty request date falls back to the server time in the current culture's
                // short date format. Any non-empty value is printed exactly as stored.
                string PR_Date = partReq.Date != string.Empty ? partReq.Date : serverTime.ToShortDateString();
                tf.DrawString(PR_Date, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, top_head_date_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                // This Y coordinate is the base for the right-hand
                // column rows, which land at y 105 (quote number), 125 (reason) and 145 (system
                // type).
                double column_2_Y = 85.0;
                // The quote-number row appears only for quotes. When it is absent, the y 105 slot
                // on the right stays blank and the reason and system type rows keep their
                // positions.
                if (partReq.PQNumber != string.Empty)
                {
                    double column_2_PQNumber_headOffset = 0;
                    double column_2_PQNumber_firstOffset = 20;
                    // Labels on the right side start at x 305 with a width of 115. Their values
                    // start at x 420 with a width of 180, so they end at the 600-point right
                    // margin.
                    PdfSharp.Drawing.XRect top_head_pq_nums_title = new PdfSharp.Drawing.XRect(305.0, column_2_Y + column_2_PQNumber_headOffset + column_2_PQNumber_firstOffset, 115, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(transBrush, top_head_pq_nums_title);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Part Quote. #", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, top_head_pq_nums_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                    PdfSharp.Drawing.XRect top_head_pq_nums_body = new PdfSharp.Drawing.XRect(420.0, column_2_Y + column_2_PQNumber_headOffset + column_2_PQNumber_firstOffset, 180, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(backBrush, top_head_pq_nums_body);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(partReq.PQNumber, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, top_head_pq_nums_body, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // Each right-hand row adds its own fixed offsets to column_2_Y rather than
                // stacking on the row above. Leaving out the quote row therefore moves nothing
                // else.
                double column_2_ReqReasonOffset = 20;
                double column_2_ReqReasonFirstOffset = 20;
                PdfSharp.Drawing.XRect top_head_req_reason_title = new PdfSharp.Drawing.XRect(305.0, column_2_Y + column_2_ReqReasonOffset + column_2_ReqReasonFirstOffset, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, top_head_req_reason_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Reason For Parts", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, top_head_req_reason_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect top_head_req_reason_body = new PdfSharp.Drawing.XRect(420.0, column_2_Y + column_2_ReqReasonOffset + column_2_ReqReasonFirstOffset, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, top_head_req_reason_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // The reason and the system type are printed as stored, with no placeholder. An
                // empty value leaves a blank gray box, unlike the freight fields further down,
                // which show "---".
                string reason = partReq.ReqReason;
                tf.DrawString(reason, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, top_head_req_reason_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                double column_2_SysTypeOffset = 40;
                double column_2_SysTypeFirstOffset = 20;
                PdfSharp.Drawing.XRect top_head_sys_type_title = new PdfSharp.Drawing.XRect(305.0, column_2_Y + column_2_SysTypeOffset + column_2_SysTypeFirstOffset, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, top_head_sys_type_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("System Type", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, top_head_sys_type_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect top_head_sys_type_body = new PdfSharp.Drawing.XRect(420.0, column_2_Y + column_2_SysTypeOffset + column_2_SysTypeFirstOffset, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, top_head_sys_type_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.SystemType, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, top_head_sys_type_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                double start_Y = 80;
                // The project name heading runs across the left area at y 80, 425 wide. It sits in
                // the gap between the two right-hand header columns and the left-hand detail rows.
                PdfSharp.Drawing.XRect body_office_header_bg = new PdfSharp.Drawing.XRect(10.0, start_Y, 425, _HeadingFont16.Size + 3);
                gfx.DrawRectangle(transBrush, body_office_header_bg);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.ProjectName, _HeadingFont16, PdfSharp.Drawing.XBrushes.Black, body_office_header_bg, PdfSharp.Drawing.XStringFormats.TopLeft);
                // The rule from x 10 to 600 at y 100 separates the heading from the detail rows,
                // which begin at y 105.
                gfx.DrawLine(_BreakLineColor, 10, start_Y + 20, 600, start_Y + 20);


                // Left-column rows sit at 85 + 20 * n + spaceBetweenLine_below. With below set to
                // 0, the first row lands at 105.
                double spaceBetweenLine_above = 85.0, spaceBetweenLine_adjustment = 20, spaceBetweenLine_below = 0;

                PdfSharp.Drawing.XRect body_office_Num_title = new PdfSharp.Drawing.XRect(10.0, spaceBetweenLine_above + spaceBetweenLine_adjustment + spaceBetweenLine_below, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_office_Num_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Part Request #", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_office_Num_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_office_Num_body = new PdfSharp.Drawing.XRect(130.0, spaceBetweenLine_above + spaceBetweenLine_adjustment + spaceBetweenLine_below, 170, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_office_Num_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.PRNumber, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_office_Num_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                // Once below is 20, the following rows land at 125, 145, 165 and 185. The value
                // stays 20 from here on, and the rule after the attachments row also adds it, so
                // changing it moves that rule too.
                spaceBetweenLine_below = 20;
                PdfSharp.Drawing.XRect body_office_Playground_title = new PdfSharp.Drawing.XRect(10.0, spaceBetweenLine_above + spaceBetweenLine_adjustment + spaceBetweenLine_below, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_office_Playground_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Existing Playground", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_office_Playground_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_office_Playground_body = new PdfSharp.Drawing.XRect(130.0, spaceBetweenLine_above + spaceBetweenLine_adjustment + spaceBetweenLine_below, 170, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_office_Playground_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // The playground answer is derived, not stored: "Yes" when YearOrdered is
                // non-empty and "No" otherwise. The Year Purchased row below prints the same field
                // directly.
                string playground = partReq.YearOrdered != string.Empty ? "Yes" : "No";
                tf.DrawString(playground, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_office_Playground_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_office_YearPurchased_title = new PdfSharp.Drawing.XRect(10.0, spaceBetweenLine_above + (spaceBetweenLine_adjustment * 2) + spaceBetweenLine_below, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_office_YearPurchased_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Year Purchased", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_office_YearPurchased_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_office_YearPurchased_body = new PdfSharp.Drawing.XRect(130.0, spaceBetweenLine_above + (spaceBetweenLine_adjustment * 2) + spaceBetweenLine_below, 170, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_office_YearPurchased_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.YearOrdered, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_office_YearPurchased_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_office_ProjectName_title = new PdfSharp.Drawing.XRect(10.0, spaceBetweenLine_above + (spaceBetweenLine_adjustment * 3) + spaceBetweenLine_below, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_office_ProjectName_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Project Name", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_office_ProjectName_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                // This value box and the attachments box are 470 wide and reach the 600-point
                // margin. The boxes above are 170 wide, which leaves room for the right-hand
                // header column.
                PdfSharp.Drawing.XRect body_office_ProjectName_body = new PdfSharp.Drawing.XRect(130.0, spaceBetweenLine_above + (spaceBetweenLine_adjustment * 3) + spaceBetweenLine_below, 470, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_office_ProjectName_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                string projectName = partReq.ProjectName;
                tf.DrawString(projectName, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_office_ProjectName_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_office_AttachedFiles_title = new PdfSharp.Drawing.XRect(10.0, spaceBetweenLine_above + (spaceBetweenLine_adjustment * 4) + spaceBetweenLine_below, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_office_AttachedFiles_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Attached Files", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_office_AttachedFiles_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_office_AttachedFiles_body = new PdfSharp.Drawing.XRect(130.0, spaceBetweenLine_above + (spaceBetweenLine_adjustment * 4) + spaceBetweenLine_below, 470, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_office_AttachedFiles_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                // files starts as the AttachedFilesList count as text, and fileHelper collects
                // names joined with ", ". attachmentCount tracks the position in the loop so that
                // no separator follows the last name.
                string files = partReq.AttachedFilesList.Count.ToString();
                string fileHelper = string.Empty;
                int attachmentCount = 0;
                // Because useInternalMethod is true, the names come from AttachedFilesList
                // whenever it has entries. FileAttachmentsDictionary is consulted only when that
                // list is empty.
                bool useInternalMethod = true;

                if (partReq.AttachedFilesList.Count > 0 & useInternalMethod == true)
                {
                    foreach (KeyValuePair<string, System.IO.FileInfo> kvp in partReq.AttachedFilesList)
                    {
                        attachmentCount = attachmentCount + 1;
                        // FileInfo.Name is the file name without its directory, so full paths
                        // never appear on the page.
                        fileHelper = fileHelper + string.Format("{0}", kvp.Value.Name);
                        if (attachmentCount != partReq.AttachedFilesList.Count) fileHelper = fileHelper + string.Format(", ");
                    }
                }
                else
                {
                    // In this branch, a non-empty dictionary supplies both the names, taken from
                    // its keys, and the count that replaces the one read from the empty list.
                    if (partReq.FileAttachmentsDictionary.Count > 0)
                    {
                        foreach (KeyValuePair<string, DataStructures.FileAttachmentInfoExt> kvp in partReq.FileAttachmentsDictionary)
                        {
                            attachmentCount = attachmentCount + 1;
                            fileHelper = fileHelper + string.Format("{0}", kvp.Key);
                            if (attachmentCount != partReq.FileAttachmentsDictionary.Count) fileHelper = fileHelper + string.Format(", ");
                        }
                        files = partReq.FileAttachmentsDictionary.Count.ToString();
                    }
                }

                // Two files named a.pdf and b.png give "2 [a.pdf, b.png]". When neither source has
                // entries, the text is just "0" with no brackets.
                string finalValue = files != "0" ? string.Format("{0} [{1}]", files, fileHelper) : files;
                // Text longer than 90 characters is cut to its first 90 characters plus "...". A
                // 120-character list therefore prints as 93 characters, which keeps it to one line
                // in the 470-wide box.
                if (files != "0" && finalValue.Length > 90) finalValue = string.Format("{0}...", finalValue.Substring(0, 90));

                // This value uses _BodyUniFont9 rather than the _BodyFont10 used for the other
                // values, so the attachment names are drawn in a different font.
                tf.DrawString(finalValue, _BodyUniFont9, PdfSharp.Drawing.XBrushes.Black, body_office_AttachedFiles_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                // The rule sits at 85 + 20 + 20 + 80 = 205, just below the attachments row at 185,
                // and closes the request detail band.
                double fixBottom_LineToPC_BreakLine = spaceBetweenLine_above + spaceBetweenLine_adjustment + spaceBetweenLine_below + 80;
                gfx.DrawLine(_BreakLineColor, 10, fixBottom_LineToPC_BreakLine, 600, fixBottom_LineToPC_BreakLine);




                // The contact band is based on 85 + 50 = 135. With pcOffset at 75, its rows fall
                // at 210, 230, 250 and 270. Left labels sit at x 10 and right labels at x 335.
                double lastPosition = spaceBetweenLine_above + 50;

                double pcOffset = 75;
                PdfSharp.Drawing.XRect body_pc_CompanyName_title = new PdfSharp.Drawing.XRect(10.0, lastPosition + pcOffset, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_pc_CompanyName_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Company Name", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_pc_CompanyName_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_pc_CompanyName_body = new PdfSharp.Drawing.XRect(130.0, lastPosition + pcOffset, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_pc_CompanyName_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.CompanyName, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_pc_CompanyName_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                // dt starts as a newly constructed contact and is replaced only when a match is
                // found. The phone, name, cell, email and fax rows below therefore always have an
                // object to read, even without a match.
                DataStructures.DistributorContactExt dt = new DataStructures.DistributorContactExt();
                List<DataStructures.DistributorContactExt> listDT = new List<DataStructures.DistributorContactExt>();

                // The user's company name "Quavivan" is stored under the key "Quavivan Systems" in
                // DistributorContacts, so the key is mapped before the lookup.
                if (_MainWindow.UserInformation.Company_Name == "Quavivan") cName = "Quavivan Systems";
                // The contact list stored under the company key is searched for the entry whose ID
                // equals the user's Contact_ID. The first match ends the loop. If the key is
                // missing or no ID matches, dt stays the fresh instance.
                if (_MainWindow.DistributorContacts.ContainsKey(cName))
                {

                    listDT = _MainWindow.DistributorContacts[cName];
                    foreach (DataStructures.DistributorContactExt innerDT in listDT)
                    {
                        if (innerDT.ID == _MainWindow.UserInformation.Contact_ID)
                        {
                            dt = innerDT;
                            break;
                        }
                    }
                }


                // The phone label is only 80 wide at x 335, so its value box at x 420 lines up
                // with the right-hand header values above.
                PdfSharp.Drawing.XRect body_pc_CompanyPhone_title = new PdfSharp.Drawing.XRect(335.0, lastPosition + pcOffset, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_pc_CompanyPhone_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Contact Phone", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_pc_CompanyPhone_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_pc_CompanyPhone_body = new PdfSharp.Drawing.XRect(420.0, lastPosition + pcOffset, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_pc_CompanyPhone_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                string contact_Phone = dt.Contact_Phone;
                tf.DrawString(contact_Phone, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_pc_CompanyPhone_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_pc_contactfl_title = new PdfSharp.Drawing.XRect(10.0, lastPosition + pcOffset + 20, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_pc_contactfl_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Contact Name", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_pc_contactfl_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_pc_contactfl_body = new PdfSharp.Drawing.XRect(130.0, lastPosition + pcOffset + 20, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_pc_contactfl_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // The contact name is the first and last name from the matched contact, joined
                // with a single space.
                string contactName = string.Format("{0} {1}", dt.Contact_First_Name, dt.Contact_Last_Name);
                tf.DrawString(contactName, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_pc_contactfl_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_pc_contactCell_title = new PdfSharp.Drawing.XRect(335.0, lastPosition + pcOffset + 20, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_pc_contactCell_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Contact Cell", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_pc_contactCell_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_pc_contactCell_body = new PdfSharp.Drawing.XRect(420.0, lastPosition + pcOffset + 20, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_pc_contactCell_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                string contact_Cell = dt.Contact_Cell;
                tf.DrawString(contact_Cell, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_pc_contactCell_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_pc_contactCemail_title = new PdfSharp.Drawing.XRect(10.0, lastPosition + pcOffset + 40, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_pc_contactCemail_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Contact Email", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_pc_contactCemail_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_pc_contactemail_body = new PdfSharp.Drawing.XRect(130.0, lastPosition + pcOffset + 40, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_pc_contactemail_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                string contactEmail = dt.Contact_Email;
                tf.DrawString(contactEmail, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_pc_contactemail_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_pc_contactFax_title = new PdfSharp.Drawing.XRect(335.0, lastPosition + pcOffset + 40, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_pc_contactFax_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Contact Fax", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_pc_contactFax_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_pc_contactFax_body = new PdfSharp.Drawing.XRect(420.0, lastPosition + pcOffset + 40, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_pc_contactFax_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                string contactFax = dt.Contact_Fax;
                tf.DrawString(contactFax, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_pc_contactFax_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                // The sales person label is 135 wide and overlaps the value box that starts at x
                // 130. The gray value box is drawn after it and covers the overlapping area.
                PdfSharp.Drawing.XRect body_pc_salesPerson_title = new PdfSharp.Drawing.XRect(10.0, lastPosition + pcOffset + 60, 135, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_pc_salesPerson_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Sales Person", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_pc_salesPerson_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_pc_salesPerson_body = new PdfSharp.Drawing.XRect(130.0, lastPosition + pcOffset + 60, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_pc_salesPerson_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // The sales person comes from the request record, not from the contact lookup, so
                // it prints even when no contact matched.
                string salePerson = string.Format("{0} {1}", partReq.SalesResponsibleFirstName, partReq.SalesResponsibleLastName);
                tf.DrawString(salePerson, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_pc_salesPerson_body, PdfSharp.Drawing.XStringFormats.TopLeft);



                // The rule at 135 + 75 + 80 = 290 sits just under the sales person row at 270 and
                // closes the contact band.
                double pcTotalSpace = lastPosition + pcOffset + 80;
                gfx.DrawLine(_BreakLineColor, 10, pcTotalSpace, 600, pcTotalSpace);



                // The site band is based on 135 + 60 = 195. With the 100 offset, its first row is
                // at 295, the city, state, zip and country row is at 315, and its closing rule is
                // at 335.
                double lastPosition_h2 = lastPosition + 60;

                double os_header_ValueOffset = 100;
                PdfSharp.Drawing.XRect body_os_siteLocation_title = new PdfSharp.Drawing.XRect(10.0, lastPosition_h2 + os_header_ValueOffset, 135, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_os_siteLocation_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Site Location", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_os_siteLocation_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_os_siteLocation_body = new PdfSharp.Drawing.XRect(130.0, lastPosition_h2 + os_header_ValueOffset, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_os_siteLocation_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // These values come from partReq.SiteData. The Ship To band below reads
                // ShippingDataExt through the same property names and draws them at the same x
                // positions, so the two bands line up.
                tf.DrawString(partReq.SiteData.ShipName, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_os_siteLocation_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_os_Address_title = new PdfSharp.Drawing.XRect(315.0, lastPosition_h2 + os_header_ValueOffset, 50, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_os_Address_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Address", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_os_Address_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_os_Address_body = new PdfSharp.Drawing.XRect(370.0, lastPosition_h2 + os_header_ValueOffset, 230, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_os_Address_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.SiteData.ShipAddress1, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_os_Address_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                // The second address row starts at x 130, under the value column. City, State, Zip
                // and Country share the width from there to 600, ending with the country box at
                // 515 to 600.
                PdfSharp.Drawing.XRect body_os_City_title = new PdfSharp.Drawing.XRect(130.0, lastPosition_h2 + os_header_ValueOffset + 20, 25, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_os_City_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("City", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_os_City_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_os_City_body = new PdfSharp.Drawing.XRect(160.0, lastPosition_h2 + os_header_ValueOffset + 20, 90, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_os_City_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.SiteData.ShipCity, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_os_City_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_os_State_title = new PdfSharp.Drawing.XRect(255.0, lastPosition_h2 + os_header_ValueOffset + 20, 30, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_os_State_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("State", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_os_State_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_os_State_body = new PdfSharp.Drawing.XRect(290, lastPosition_h2 + os_header_ValueOffset + 20, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_os_State_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.SiteData.ShipState, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_os_State_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_os_Zip_title = new PdfSharp.Drawing.XRect(375.0, lastPosition_h2 + os_header_ValueOffset + 20, 20, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_os_Zip_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Zip", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_os_Zip_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_os_Zip_body = new PdfSharp.Drawing.XRect(400.0, lastPosition_h2 + os_header_ValueOffset + 20, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_os_Zip_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.SiteData.ShipPostalCode, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_os_Zip_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_os_Country_title = new PdfSharp.Drawing.XRect(465.0, lastPosition_h2 + os_header_ValueOffset + 20, 45, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_os_Country_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Country", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_os_Country_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_os_Country_body = new PdfSharp.Drawing.XRect(515.0, lastPosition_h2 + os_header_ValueOffset + 20, 85, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_os_Country_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.SiteData.ShipCountry, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_os_Country_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                double os_value_ValueOffset = lastPosition_h2 + os_header_ValueOffset + 40;
                gfx.DrawLine(_BreakLineColor, 10, os_value_ValueOffset, 600, os_value_ValueOffset);


                // The ship band is based on 195 - 10 = 185. With the 155 offset, the Ship To row
                // is at 340, its city row at 360, and its closing rule at 380.
                double lastPosition_h3 = lastPosition_h2 - 10;

                double ss_header_ValueOffset = 155;
                PdfSharp.Drawing.XRect body_ss_shipTo_title = new PdfSharp.Drawing.XRect(10.0, lastPosition_h3 + ss_header_ValueOffset, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_ss_shipTo_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Ship To", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_ss_shipTo_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_ss_shipTo_body = new PdfSharp.Drawing.XRect(130.0, lastPosition_h3 + ss_header_ValueOffset, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_ss_shipTo_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.ShippingDataExt.ShipName, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_ss_shipTo_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_ss_Address_title = new PdfSharp.Drawing.XRect(315.0, lastPosition_h3 + ss_header_ValueOffset, 50, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_ss_Address_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Address", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_ss_Address_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_ss_Address_body = new PdfSharp.Drawing.XRect(370.0, lastPosition_h3 + ss_header_ValueOffset, 230, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_ss_Address_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.ShippingDataExt.ShipAddress1, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_ss_Address_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                PdfSharp.Drawing.XRect body_ss_City_title = new PdfSharp.Drawing.XRect(130.0, lastPosition_h3 + ss_header_ValueOffset + 20, 25, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_ss_City_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("City", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_ss_City_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_ss_City_body = new PdfSharp.Drawing.XRect(160.0, lastPosition_h3 + ss_header_ValueOffset + 20, 90, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_ss_City_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.ShippingDataExt.ShipCity, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_ss_City_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_ss_State_title = new PdfSharp.Drawing.XRect(255.0, lastPosition_h3 + ss_header_ValueOffset + 20, 30, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_ss_State_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("State", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_ss_State_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_ss_State_body = new PdfSharp.Drawing.XRect(290, lastPosition_h3 + ss_header_ValueOffset + 20, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_ss_State_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.ShippingDataExt.ShipState, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_ss_State_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_ss_Zip_title = new PdfSharp.Drawing.XRect(375.0, lastPosition_h3 + ss_header_ValueOffset + 20, 20, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_ss_Zip_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Zip", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_ss_Zip_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_ss_Zip_body = new PdfSharp.Drawing.XRect(400.0, lastPosition_h3 + ss_header_ValueOffset + 20, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_ss_Zip_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.ShippingDataExt.ShipPostalCode, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_ss_Zip_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_ss_Country_title = new PdfSharp.Drawing.XRect(465.0, lastPosition_h3 + ss_header_ValueOffset + 20, 45, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_ss_Country_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Country", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_ss_Country_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_ss_Country_body = new PdfSharp.Drawing.XRect(515.0, lastPosition_h3 + ss_header_ValueOffset + 20, 85, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_ss_Country_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(partReq.ShippingDataExt.ShipCountry, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_ss_Country_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                // The rule at 380 anchors the freight rows, the freight notes, the general notes
                // and, through them, the price summary. Moving the shipping band moves everything
                // below it.
                double ss_value_ValueOffset = lastPosition_h3 + ss_header_ValueOffset + 40;
                gfx.DrawLine(_BreakLineColor, 10, ss_value_ValueOffset, 600, ss_value_ValueOffset);

                // The freight rows start 5 points below the rule, at 385. The freight notes follow
                // at 385 + 20 = 405.
                double sss_headerOffset = 5;
                PdfSharp.Drawing.XRect body_sss_freight_title = new PdfSharp.Drawing.XRect(10.0, ss_value_ValueOffset + sss_headerOffset, 135, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_sss_freight_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Freight Quote #", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_sss_freight_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_sss_freight_body = new PdfSharp.Drawing.XRect(130.0, ss_value_ValueOffset + sss_headerOffset, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_sss_freight_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // Empty freight fields print "---", so the boxes never appear blank. The same
                // substitution is applied to the date, carrier, amount and notes.
                string fqn = partReq.ShippingDataExt.FQNumber != string.Empty ? partReq.ShippingDataExt.FQNumber : "---";
                tf.DrawString(fqn, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_sss_freight_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_sss_Date_title = new PdfSharp.Drawing.XRect(215.0, ss_value_ValueOffset + sss_headerOffset, 35, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_sss_Date_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Date", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_sss_Date_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_sss_Date_body = new PdfSharp.Drawing.XRect(245.0, ss_value_ValueOffset + sss_headerOffset, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_sss_Date_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // A date string of "1/1/1" counts as missing in the same way as an empty string,
                // and prints "---".
                string fqDate = (partReq.ShippingDataExt.FQDate != string.Empty && partReq.ShippingDataExt.FQDate != "1/1/1") ? partReq.ShippingDataExt.FQDate : "---";
                tf.DrawString(fqDate, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_sss_Date_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                // The carrier label at x 310 is 50 wide and its value box starts at x 350. The
                // quote amount label follows at x 505 and its value at x 540.
                PdfSharp.Drawing.XRect body_sss_Carrier_title = new PdfSharp.Drawing.XRect(310.0, ss_value_ValueOffset + sss_headerOffset, 50, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_sss_Carrier_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Carrier", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_sss_Carrier_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_sss_Carrier_body = new PdfSharp.Drawing.XRect(350.0, ss_value_ValueOffset + sss_headerOffset, 145, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_sss_Carrier_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                string fqCarrier = partReq.ShippingDataExt.FQCarrier != string.Empty ? partReq.ShippingDataExt.FQCarrier : "---";
                tf.DrawString(fqCarrier, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_sss_Carrier_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_sss_Quote_title = new PdfSharp.Drawing.XRect(505.0, ss_value_ValueOffset + sss_headerOffset, 50, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_sss_Quote_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Quote", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_sss_Quote_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect body_sss_Quote_body = new PdfSharp.Drawing.XRect(540.0, ss_value_ValueOffset + sss_headerOffset, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(backBrush, body_sss_Quote_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // The freight quote amount is printed as stored text, not as currency. It does not
                // enter the computed totals, which use the freighttotal parameter instead.
                string fqAmount = partReq.ShippingDataExt.FQAmount != string.Empty ? partReq.ShippingDataExt.FQAmount : "---";
                tf.DrawString(fqAmount, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_sss_Quote_body, PdfSharp.Drawing.XStringFormats.TopLeft);


                double sss_headerOffset_2 = 20;
                PdfSharp.Drawing.XRect body_sss_freightNotes_title = new PdfSharp.Drawing.XRect(10.0, ss_value_ValueOffset + sss_headerOffset + sss_headerOffset_2, 135, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, body_sss_freightNotes_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Freight Notes", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, body_sss_freightNotes_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                // The freight notes box is 50 points tall rather than one line high, so
                // XTextFormatter can wrap several lines of notes inside it.
                PdfSharp.Drawing.XRect body_sss_freighNotes_body = new PdfSharp.Drawing.XRect(130.0, ss_value_ValueOffset + sss_headerOffset + sss_headerOffset_2, 470, 50);
                gfx.DrawRectangle(backBrush, body_sss_freighNotes_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                string fqNotes = partReq.ShippingDataExt.FQNotes != string.Empty ? partReq.ShippingDataExt.FQNotes : "---";
                tf.DrawString(fqNotes, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, body_sss_freighNotes_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                // The rule sits at 380 + 5 + 20 + 55 = 460, five points below the bottom of the
                // notes box at 455.
                gfx.DrawLine(_BreakLineColor, 10, ss_value_ValueOffset + sss_headerOffset + sss_headerOffset_2 + 55, 600, ss_value_ValueOffset + sss_headerOffset + sss_headerOffset_2 + 55);




                // General Notes --------------------------------------------------
                double n_cell_height = 150;
                double n_cell_width = 470;
                // The general notes start at 380 + 5 + 80 = 465 and the box runs 150 points tall,
                // down to 615.
                double n_start_Y = ss_value_ValueOffset + sss_headerOffset + 80;

                PdfSharp.Drawing.XRect generalNote_title = new PdfSharp.Drawing.XRect(10.0, n_start_Y, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(transBrush, generalNote_title);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("General Notes", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, generalNote_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect generalNote_body = new PdfSharp.Drawing.XRect(130.0, n_start_Y, n_cell_width, n_cell_height);
                gfx.DrawRectangle(backBrush, generalNote_body);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                // The notes are wrapped within the 470-wide box, starting at its top-left corner.
                tf.DrawString(partReq.Notes, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, generalNote_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                // The rule sits at 615 + 5 = 620. n_lineOffset adds 10 more, so the price summary
                // begins at 630.
                double n_lineHeight = n_start_Y + n_cell_height + 5;
                double n_lineOffset = 10;
                gfx.DrawLine(_BreakLineColor, 10, n_lineHeight, 600, n_lineHeight);


                double total_value = 0.0;
                double dt_value = 0.0;
                double dt_sur_value = 0.0;
                // Parts whose MSRP text is exactly "0" or "---" are left out of all three sums.
                // For the other parts, double.TryParse sets the out value to 0 when parsing fails,
                // so an unparsable price, quantity or discount counts as zero.
                var lisParts = partReq.PurchasesPartsList.Where(pt => pt.MSRP != "0" && pt.MSRP != "---");
                foreach (var part in lisParts.ToList())
                {
                    double.TryParse(part.MSRP, out double msrp);
                    double.TryParse(part.Qty, out double qty);
                    double.TryParse(part.Discount, out double disc);

                    // With MSRP 50, Qty 4, Discount 25 and Surcharge 10, g_total is 200 and
                    // discValue is 0.75. That adds 150 to total_value, 200 to dt_value and 20 to
                    // dt_sur_value.
                    double g_total = (msrp * qty);
                    double discValue = (100 - disc) / 100;
                    // The surcharge is a percentage of the undiscounted line amount, not the
                    // discounted one. A zero or negative Surcharge adds nothing.
                    double sur_value = part.Surcharge > 0 ? (g_total * (part.Surcharge / 100)) : 0;
                    // total_value is the discounted sum, shown under "Dist. Price". dt_value is
                    // the undiscounted sum, shown under "Retail Price".
                    total_value = total_value + (g_total * discValue);
                    dt_value = dt_value + (g_total);
                    dt_sur_value = dt_sur_value + (sur_value);
                }

                // All three sums are converted to currency text by StringHelper.Numbers before the
                // check below decides whether any of them are shown.
                string dt_String = StringHelper.Numbers.ConvertToCurrencyText(total_value);
                string dt_totalString = StringHelper.Numbers.ConvertToCurrencyText(dt_value);
                string dt_sur_String = StringHelper.Numbers.ConvertToCurrencyText(dt_sur_value);



                // The price summary is skipped entirely when the discounted total is not positive,
                // for example when no part is priced or every line has a 100 discount. The
                // surcharge warning lines further down are drawn either way.
                if (total_value > 0)
                {
                    double boxWidth = 80;
                    double boxOffsetX = 130.0;
                    // With boxOffsetY at 630, the headers sit at 630, the captions at 645, the
                    // values at 660, the second captions at 685 and the second values at 700.
                    double boxOffsetY = n_lineOffset + n_lineHeight;

                    // This is opaque black, the same colour as XBrushes.Black. A new XSolidBrush
                    // is built from it for each string in this block.
                    PdfSharp.Drawing.XColor fontColor = new PdfSharp.Drawing.XColor()
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };

                    int dix_partOffset = 0;
                    // The freight column starts 180 points right of the parts column, at x 310.
                    // The surcharge column sits a further 95 points right, at x 405.
                    int dix_freShippingOffset = 180;

                    // parts

                    PdfSharp.Drawing.XRect dxi_totalParts_title = new PdfSharp.Drawing.XRect(dix_partOffset + boxOffsetX, 0 + boxOffsetY, 165, _BodyFont10.Size + 3);
                    // Unlike the labels elsewhere, these section headers are drawn on the gray
                    // brush, which marks them as headings for the summary columns.
                    gfx.DrawRectangle(backBrush, dxi_totalParts_title);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Parts", _BodyFontBold10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalParts_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                    PdfSharp.Drawing.XRect dxi_totalParts_head = new PdfSharp.Drawing.XRect(dix_partOffset + boxOffsetX, 15 + boxOffsetY, boxWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(transBrush, dxi_totalParts_head);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Dist. Price", _BodyFont10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalParts_head, PdfSharp.Drawing.XStringFormats.TopLeft);

                    PdfSharp.Drawing.XRect dxi_totalParts_body = new PdfSharp.Drawing.XRect(dix_partOffset + boxOffsetX, 30 + boxOffsetY, boxWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(backBrush, dxi_totalParts_body);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(dt_String, _BodyFontBold10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalParts_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                    PdfSharp.Drawing.XRect dxi_totalParts_subHead = new PdfSharp.Drawing.XRect(dix_partOffset + boxOffsetX, 55 + boxOffsetY, boxWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(transBrush, dxi_totalParts_subHead);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Retail Price", _BodyFont10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalParts_subHead, PdfSharp.Drawing.XStringFormats.TopLeft);

                    PdfSharp.Drawing.XRect dxi_totalParts_subBody = new PdfSharp.Drawing.XRect(dix_partOffset + boxOffsetX, 70 + boxOffsetY, boxWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(backBrush, dxi_totalParts_subBody);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(dt_totalString, _BodyFontBold10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalParts_subBody, PdfSharp.Drawing.XStringFormats.TopLeft);


                    // freight

                    PdfSharp.Drawing.XRect dxi_totalFrei_title = new PdfSharp.Drawing.XRect(dix_freShippingOffset + boxOffsetX, 0 + boxOffsetY, 90, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(backBrush, dxi_totalFrei_title);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Freight", _BodyFontBold10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalFrei_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                    PdfSharp.Drawing.XRect dxi_totalFrei_head = new PdfSharp.Drawing.XRect(dix_freShippingOffset + boxOffsetX, 15 + boxOffsetY, 90, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(transBrush, dxi_totalFrei_head);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Est. Freight", _BodyFont10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalFrei_head, PdfSharp.Drawing.XStringFormats.TopLeft);

                    PdfSharp.Drawing.XRect dxi_totalFrei_body = new PdfSharp.Drawing.XRect(dix_freShippingOffset + boxOffsetX, 30 + boxOffsetY, 90, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(backBrush, dxi_totalFrei_body);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    string freighttotal_string;
                    // Any non-zero freight is printed as currency, negative values included.
                    // Exactly 0 prints "Call".
                    freighttotal_string = freighttotal != 0.0 ? Numbers.ConvertToCurrencyText(freighttotal) : "Call";
                    tf.DrawString(freighttotal_string, _BodyFontBold10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalFrei_body, PdfSharp.Drawing.XStringFormats.TopLeft);

                    // The combined line appears only for positive freight. With total_value 150,
                    // freight 40 and surcharge sum 20, it shows 190 when the surcharge flag is off
                    // and 210 when it is on.
                    if (freighttotal > 0)
                    {
                        PdfSharp.Drawing.XRect dxi_totalWithFrei_title = new PdfSharp.Drawing.XRect(dix_freShippingOffset + boxOffsetX, 55 + boxOffsetY, 150, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(transBrush, dxi_totalWithFrei_title);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        if (!surcharge)
                            tf.DrawString("Dist. Price w/ Freight", _BodyFont10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalWithFrei_title, PdfSharp.Drawing.XStringFormats.TopLeft);
                        else
                            tf.DrawString("Dist. Price w/ Freight + Surcharge", _BodyFont10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalWithFrei_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                        PdfSharp.Drawing.XRect dxi_totalWithFrei_body = new PdfSharp.Drawing.XRect(dix_freShippingOffset + boxOffsetX, 70 + boxOffsetY, 90, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(backBrush, dxi_totalWithFrei_body);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        string freighttotalplusdistprice;

                        // The freight plus distributor total is built first. When surcharge is
                        // set, it is overwritten with the version that adds dt_sur_value, so only
                        // one amount is ever drawn.
                        freighttotalplusdistprice = StringHelper.Numbers.ConvertToCurrencyText(freighttotal + total_value);

                        if (surcharge)
                            freighttotalplusdistprice = StringHelper.Numbers.ConvertToCurrencyText(freighttotal + total_value + dt_sur_value);

                        tf.DrawString(freighttotalplusdistprice, _BodyFontBold10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalWithFrei_body, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }

                    // The surcharge column shows dt_sur_value whenever the flag is set and the
                    // parts total is positive, even when the freight is 0 and the combined line is
                    // absent.
                    if (surcharge)
                    {
                        PdfSharp.Drawing.XRect dxi_totalSur_title = new PdfSharp.Drawing.XRect(dix_freShippingOffset + boxOffsetX + 95, 15 + boxOffsetY, 90, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(transBrush, dxi_totalSur_title);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString("Est. Surcharge", _BodyFont10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalSur_title, PdfSharp.Drawing.XStringFormats.TopLeft);

                        PdfSharp.Drawing.XRect dxi_totalSur_body = new PdfSharp.Drawing.XRect(dix_freShippingOffset + boxOffsetX + 95, 30 + boxOffsetY, 90, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(backBrush, dxi_totalSur_body);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString(dt_sur_String, _BodyFontBold10, new PdfSharp.Drawing.XSolidBrush(fontColor), dxi_totalSur_body, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                }

                if (surcharge)
                {
                    // The page box is shrunk by 40 points at top and bottom. With far line
                    // alignment, the text sits on that box's bottom edge, 40 points above the
                    // bottom of the page.
                    PdfSharp.Drawing.XRect bot1 = page.MediaBox.ToXRect();
                    bot1.Inflate(0, -40);
                    PdfSharp.Drawing.XStringFormat slf = new PdfSharp.Drawing.XStringFormat();
                    slf.Alignment = PdfSharp.Drawing.XStringAlignment.Center;
                    slf.LineAlignment = PdfSharp.Drawing.XLineAlignment.Far;
                    gfx.DrawString(string.Format("IMPORTANT: SURCHARGES ARE NOT CALCULATED AND ADDED TO PART QUOTES."), _BodyFont10, PdfSharp.Drawing.XBrushes.Black, bot1, slf);


                    // The second warning line uses a 30-point inset, so it sits 10 points below
                    // the first line and above the footer.
                    PdfSharp.Drawing.XRect bot2 = page.MediaBox.ToXRect();
                    bot2.Inflate(0, -30);
                    PdfSharp.Drawing.XStringFormat slf2 = new PdfSharp.Drawing.XStringFormat();
                    slf2.Alignment = PdfSharp.Drawing.XStringAlignment.Center;
                    slf2.LineAlignment = PdfSharp.Drawing.XLineAlignment.Far;
                    gfx.DrawString(string.Format("A SURCHARGE WILL BE ADDED WHEN YOU SUBMIT YOUR PURCHASE."), _BodyFont10, PdfSharp.Drawing.XBrushes.Black, bot2, slf2);
                }


                // The footer uses the same approach with a 10-point inset, placing it closest to
                // the bottom edge and below both warning lines.
                PdfSharp.Drawing.XRect footer = page.MediaBox.ToXRect();
                footer.Inflate(0, -10);
                PdfSharp.Drawing.XStringFormat format = new PdfSharp.Drawing.XStringFormat();
                format.Alignment = PdfSharp.Drawing.XStringAlignment.Center;
                format.LineAlignment = PdfSharp.Drawing.XLineAlignment.Far;
                // The total page count comes from GetLegacyTotalPagesForPR using the class's
                // _SlotsPerPage, the request and the freight amount. The footer then reads, for
                // example, "Project - Page 1 of 3".
                int totalPages = GetLegacyTotalPagesForPR(_SlotsPerPage, partReq, freighttotal);
                gfx.DrawString(string.Format("{0} - Page 1 of {1}", partReq.ProjectName, totalPages), _BodyFont10, PdfSharp.Drawing.XBrushes.Black, footer, format);
            }
            catch (Exception ex)
            {
                // Any drawing error is written to the console, the partly drawn page is taken out
                // of the document and the error is passed on to the caller.
                Console.WriteLine(ex.Message);
                document.Pages.Remove(page);
                // The bare throw re-raises the same exception with its original stack trace, after
                // the page has already been taken out of the document.
                throw;
            }
            // The page is returned only after every section, footer included, has been drawn
            // without an exception.
            return page;
        }
        #endregion PR_Legacy
    }
}
