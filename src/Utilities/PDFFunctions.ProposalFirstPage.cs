/*
 * Draws the first page of a legacy design-calculator proposal PDF. CreateLegacyDC_Pg1 appends one
 * page to the given PdfDocument and paints the fields of a ProposalExt onto it at fixed
 * coordinates, in points measured down and right from the top-left corner. Drawing runs from top
 * to bottom: a header with logo, title and dates, a right-hand grid of options, then full-width
 * divisions for project, customer, delivery, install, item lists, an optional graphics block and
 * customer notes, separated by horizontal break lines, and finally a footer. Fonts, the logo path,
 * the break-line pen, the slot count and two background brushes are static members of the partial
 * PDFFunctions class, and this method writes the two brushes. Most fields are a pair of calls: a
 * rectangle fill, then text laid into the same rectangle by one shared XTextFormatter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Drawing.Printing;
using System.Drawing;

using System.Printing;

using System.Data.SqlClient;

using PurchaseManager;

using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {

        #region Legacy Design Calculator Drawing
        /**************************************************
      * Legacy Design Calculator Drawing
      **************************************************/
        private static PdfPage CreateLegacyDC_Pg1(PdfDocument document, ProposalExt proposal, bool showProposalNum)
        {
            // Server time is fetched first, outside the try block, and it feeds only the date
            // fallback further down. If this call throws, the console write in the catch is
            // skipped, and no page has been added to the document yet.
            DateTime uploadTimestampServer = GALMELIN_Operations.GetSQLServerTime();

            // Add a blank page
            PdfPage page = document.AddPage();

            // Every exception from here to the footer is caught below, written to the console and
            // passed on to the caller.
            try
            {
                // Create graphics
                PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
                // Create Text formatting tool
                PdfSharp.Drawing.Layout.XTextFormatter tf = new PdfSharp.Drawing.Layout.XTextFormatter(gfx);
                // Text background color

                PdfSharp.Drawing.XBrush textBackColor = PdfSharp.Drawing.XBrushes.Transparent;
                // Value cells use this solid light-gray brush built from the class's XLightGray
                // color. Label cells use the transparent brush above, so labels appear as bare
                // bold text and values appear as shaded cells.
                PdfSharp.Drawing.XBrush textBackColorLG = new PdfSharp.Drawing.XSolidBrush(XLightGray);
                // Both are static fields of the class, assigned again on every call. The title box
                // below reads _FieldBackColor, and the values stay set for any later drawing in
                // the class that reads them.
                _FieldBackColor = PdfSharp.Drawing.XBrushes.Transparent;
                _ContentBackColor = new PdfSharp.Drawing.XSolidBrush(XLightGray);


                // inital offset for the draw of the document
                double xOffset = 405;
                // xOffset and yOffset anchor only the header: the title, the date and the bid-date
                // rows. The right-hand grid and all the divisions below use their own absolute
                // numbers, so changing these two moves nothing else on the page.
                double yOffset = 10;

                // Add the logo
                XImage logoImg = XImage.FromFile(_LogoPath);
                // Converts pixels to points at 72 points per inch using the image's resolution, so
                // the logo prints at a physical size rather than one point per pixel. For example,
                // a 300-pixel-wide image at 150 dpi becomes 300 * 72 / 150 = 144 points wide.
                double logoWidht = logoImg.PixelWidth * 72 / logoImg.HorizontalResolution;
                // The height is scaled by the same factor as the width, which keeps the logo's
                // proportions.
                double logoHeight = logoImg.PixelHeight * 72 / logoImg.HorizontalResolution;
                // The logo is placed at the top-left margin (10, 10). Nothing below is positioned
                // from the logo's size, so a larger image does not push any other content down.
                gfx.DrawImage(logoImg, 10, 10, logoWidht, logoHeight);


                // Design Service Name Section
                _DS_TitleName = proposal.DesignService;
                // The title's x shift is 0 by default and for titles containing Graphics, and 30
                // points for titles containing Audit/Re-Lock. Both are case-sensitive substring
                // tests, and the later test wins, so a title holding both words also shifts by 30.
                double graphicsTitleXOffset = 0;
                if (_DS_TitleName.Contains("Graphics")) graphicsTitleXOffset = 0;
                if (_DS_TitleName.Contains("Audit/Re-Lock")) graphicsTitleXOffset = 30;
                // With xOffset 405, the title box starts at x 447 (477 when shifted) and is 241
                // points wide. Its height is the title font size plus 3 points, the same
                // font-plus-3 rule that most single-line boxes in this method use.
                XRect psTrackingTitleNameFieldPlaceholder = new XRect(xOffset + 42 + graphicsTitleXOffset, yOffset, 241, _TitleFont18.Size + 3);
                // Each box is filled before its text is drawn, so the text lands on top. With an
                // opaque brush, swapping the two calls would hide the text. This particular brush
                // is transparent, so the title box itself shows nothing.
                gfx.DrawRectangle(_FieldBackColor, psTrackingTitleNameFieldPlaceholder);
                // Alignment is set before each DrawString because tf is one formatter shared by
                // all the fields. Its alignment is state that carries over from one call to the
                // next.
                tf.Alignment = XParagraphAlignment.Left;
                // XTextFormatter lays text into the rectangle and wraps it at the rectangle's
                // width. PDFsharp's formatter accepts only XStringFormats.TopLeft as the format
                // argument, which is why the formatter calls here pass it and set alignment
                // through tf.Alignment instead.
                tf.DrawString(_DS_TitleName, _TitleFont18, PdfSharp.Drawing.XBrushes.Black, psTrackingTitleNameFieldPlaceholder, XStringFormats.TopLeft);


                // Date Item Section
                double xLeftHeaderOffset = xOffset + 40;

                // Date Label
                XRect dateLabelPlaceholder = new XRect(xLeftHeaderOffset + 68, yOffset + 35, 35, _BodyFont10.Size + 3);
                // With the header offsets, the Date label starts at x 513, y 45, and its value
                // cell starts at x 545 and ends at x 600. Most rows on the page also end at x 600.
                gfx.DrawRectangle(textBackColor, dateLabelPlaceholder);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Date", _BodyFontBold10, XBrushes.Black, dateLabelPlaceholder, XStringFormats.TopLeft);
                //
                XRect dateFieldPlaceholder = new XRect(xLeftHeaderOffset + 100, yOffset + 35, 55, _BodyFont10.Size + 3);
                // The date value cell gets the light-gray fill, while its label box above uses the
                // transparent brush.
                gfx.DrawRectangle(textBackColorLG, dateFieldPlaceholder);
                tf.Alignment = XParagraphAlignment.Left;
                // An empty proposal date falls back to the server time fetched at the start,
                // written month/day/year without zero padding; month 3 and day 7 print as 3/7/
                // followed by the year. Only an exact empty string triggers the fallback.
                string dateValue = proposal.Date != string.Empty ? proposal.Date : string.Format("{0}/{1}/{2}", uploadTimestampServer.Month, uploadTimestampServer.Day, uploadTimestampServer.Year);
                tf.DrawString(dateValue, _BodyFont10, XBrushes.Black, dateFieldPlaceholder, XStringFormats.TopLeft);

                // Equipment to submit by Label
                XRect equipToSubByLabelPlaceholder = new XRect(xLeftHeaderOffset - 10, yOffset + 55, 120, _BodyFont10.Size + 3);
                // This row is labeled Bid Submission Date but shows ProjectEstShipDate. Its label
                // starts 10 points left of the header base, at x 435, y 65, and its value cell
                // lines up under the date cell at x 545.
                gfx.DrawRectangle(textBackColor, equipToSubByLabelPlaceholder);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Bid Submission Date", _BodyFontBold10, XBrushes.Black, equipToSubByLabelPlaceholder, XStringFormats.TopLeft);
                //
                XRect equipToSubByFieldPlaceholder = new XRect(xLeftHeaderOffset + 100, yOffset + 55, 55, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder);
                tf.Alignment = XParagraphAlignment.Left;
                // An empty ProjectEstShipDate prints as three dashes instead of leaving the shaded
                // cell blank.
                string equipSubDate = proposal.ProjectEstShipDate != string.Empty ? proposal.ProjectEstShipDate : "---";
                tf.DrawString(equipSubDate, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder, XStringFormats.TopLeft);

                
                

                // Section label above
                const double dataSectionLabelYpos = 85;

                // Column x axis position of the first column
                const double xOffsetRightSectionColA = 305;

                // Column label X positions and field offsets
                double colA, colAxcel,
                    colB, colBy,
                    colC, colCx, colCxcel;

                // These working variables are declared once and reused by the grid cells below.
                // Each cell reassigns the position values before drawing, except the Elevations
                // cell, which keeps the x values left by the Sq. Ft. cell just before it.
                // Reordering those two cells would therefore move Elevations.
                double currentxTextProjRow, currentxTextFieldRow;
                double currentyTextProjRow;
                string subDataLabel, subDataValue;
                PdfSharp.Drawing.XColor subDataLabelColor;
                PdfSharp.Drawing.XBrush subDataLabelColorBrush;

                // Right Top Rows
                {

                    // Grid columns: A starts at x 305, B at 397 and C at 490. Each offset is the
                    // gap from a column's label to its value cell, so A and B values start at 365
                    // and 457, and C values at 575. The Texting cell uses the shorter 40 offset,
                    // so its value starts at 530.
                    colA = xOffsetRightSectionColA;
                    colAxcel = 60; // Field offset

                    colB = 397;
                    colBy = 60; // Field offset

                    colC = 490;
                    colCx = 85; // Field offset
                    colCxcel = 40; // Text field offset
                }

                subDataLabelColor = new PdfSharp.Drawing.XColor()
                {
                    A = 255,
                    R = 165,
                    G = 216,
                    B = 228
                };

                // The label brush is transparent, so the Proposal #, budget and Texting label
                // boxes draw nothing visible. Only the gray value cells show as boxes.
                subDataLabelColorBrush = PdfSharp.Drawing.XBrushes.Transparent;


                // Proposal Number
                {

                    // Proposal # row: y = 85 + 0 + 20 = 105, the same height as the Project # row
                    // on the left. No other position depends on showProposalNum, so when it is
                    // false this slot is simply left blank and nothing below shifts up.
                    double pnY = 0;
                    double heightAdjustPN = 20;
                    if (showProposalNum)
                    {
                        // The label takes 115 points starting at x 305, and the value cell fills x
                        // 420 to 600.
                        XRect proposalNumberPlaceholder = new XRect(xOffsetRightSectionColA, dataSectionLabelYpos + pnY + heightAdjustPN, 115, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(subDataLabelColorBrush, proposalNumberPlaceholder);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Proposal #", _BodyFontBold10, XBrushes.Black, proposalNumberPlaceholder, XStringFormats.TopLeft);
                        //
                        XRect proposalIDPlaceholder = new XRect(xOffsetRightSectionColA + 115, dataSectionLabelYpos + pnY + heightAdjustPN, 180, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(textBackColorLG, proposalIDPlaceholder);
                        tf.Alignment = XParagraphAlignment.Left;
                        // Under the Proposal # label, the value drawn is the proposal's
                        // PurchaseID.
                        tf.DrawString(proposal.PurchaseID, _BodyFont10, XBrushes.Black, proposalIDPlaceholder, XStringFormats.TopLeft);
                    }

                    // Exp PC Equip Budget
                    double expPCEBudY = 20;
                    // Budget row: y = 85 + 20 + 20 = 125, one row below Proposal #.
                    double heightAdjustEPCEB = 20;

                    // The budget value cell is only 61 points wide (x 420 to 481), which leaves
                    // room for the Texting cell at x 490 on the same line.
                    XRect expPCEBudgetPlaceholder = new XRect(xOffsetRightSectionColA, dataSectionLabelYpos + expPCEBudY + heightAdjustEPCEB, 115, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(subDataLabelColorBrush, expPCEBudgetPlaceholder);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Exp. PC Equip. Budget", _BodyFontBold10, XBrushes.Black, expPCEBudgetPlaceholder, XStringFormats.TopLeft);
                    //
                    XRect expPCEBudgetFieldPlaceholder = new XRect(xOffsetRightSectionColA + 115, dataSectionLabelYpos + expPCEBudY + heightAdjustEPCEB, 61, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, expPCEBudgetFieldPlaceholder);
                    tf.Alignment = XParagraphAlignment.Left;

                    // The budget is drawn exactly as stored; no currency or number formatting is
                    // applied here.
                    string vRetailBudget = proposal.ExpectedRetailBudget;
                    tf.DrawString(vRetailBudget, _BodyFont10, XBrushes.Black, expPCEBudgetFieldPlaceholder, XStringFormats.TopLeft);

                }


                // ---
                // Texting Option
                {
                    double ets10Y = 20;
                    double heightAdjustEts10 = 20;

                    currentxTextProjRow = colC;
                    currentxTextFieldRow = colCxcel;
                    // Texting cell: y = 85 + 20 + 20 = 125, sharing the budget row. The local
                    // offsets inside each braced block are scoped to that block, so each row block
                    // can declare its own.
                    currentyTextProjRow = dataSectionLabelYpos + heightAdjustEts10;

                    // Row 10 Texting Option
                    subDataLabel = "Text";
                    // TextingOption is drawn as stored, with no fallback, so an empty value leaves
                    // the cell blank.
                    subDataValue = proposal.TextingOption;

                    XRect equipToSubByPlaceholder10 = new XRect(currentxTextProjRow, currentyTextProjRow + ets10Y, 40, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(subDataLabelColorBrush, equipToSubByPlaceholder10);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder10, XStringFormats.TopLeft);
                    //
                    XRect equipTextOptionPlaceholder10 = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + ets10Y, 70, _BodyFont10.Size + 3);
                    // The Texting value cell spans x 530 to 600 and ends at the page's common
                    // right edge.
                    gfx.DrawRectangle(textBackColorLG, equipTextOptionPlaceholder10);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipTextOptionPlaceholder10, XStringFormats.TopLeft);

                }

                // Row 11
                {
                    // Row 11 sits at y = 85 + 20 + 40 = 145. The ADA, Value Eng. and Struct.
                    // Footings cells all share that line.
                    double ets11Y = 40;
                    double heightAdjustEts11 = 20;

                    // ADA Row
                    currentxTextProjRow = colA;
                    currentxTextFieldRow = colAxcel;
                    // The ADA cell adds ets11Y when its rectangle is built, after this base of 85
                    // + 20 is set.
                    currentyTextProjRow = dataSectionLabelYpos + heightAdjustEts11;

                    // Row 11 ADA
                    subDataLabel = "ADA";
                    subDataValue = proposal.ADACompliance;

                    XRect equipToSubByPlaceholder11 = new XRect(currentxTextProjRow, currentyTextProjRow + ets11Y, 70, _BodyFont10.Size + 3);
                    // Grid label boxes in columns A and B are 70 points wide; most grid value
                    // cells are 25 points wide, and longer text wraps within them.
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder11);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder11, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder11 = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + ets11Y, 25, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder11);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder11, XStringFormats.TopLeft);

                    // Value Eng 
                    currentxTextProjRow = colB;
                    currentxTextFieldRow = colBy;
                    // Value Eng. builds its y the other way round: a base of 85 + 40, then + 20
                    // when the rectangle is made. This still gives 145 and keeps the cell level
                    // with ADA. The column-B cells of Rows 12 and 13 follow the same pattern.
                    currentyTextProjRow = dataSectionLabelYpos + ets11Y;

                    //
                    subDataLabel = "Value Eng.";
                    // Value Eng. and Elevations are the only grid cells with a fallback. An empty
                    // Value Eng. prints No, while the other single values print as stored.
                    subDataValue = proposal.ValueEng != string.Empty ? proposal.ValueEng : "No";

                    XRect equipToSubByPlaceholder11_ = new XRect(currentxTextProjRow, currentyTextProjRow + heightAdjustEts11, 70, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder11_);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder11_, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder11_ = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + heightAdjustEts11, 25, _BodyFont10.Size + 3);
                    // The Value Eng. value cell spans x 457 to 482, just before column C starts at
                    // 490.
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder11_);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder11_, XStringFormats.TopLeft);


                    // Row 11 Site Footing  
                    currentxTextProjRow = colC;
                    // Column-C cells use the 85-point field offset, so their label boxes are 100
                    // wide instead of 70, and their values start at x 575.
                    currentxTextFieldRow = colCx;
                    currentyTextProjRow = dataSectionLabelYpos + heightAdjustEts11;

                    //
                    subDataLabel = "Struct. Footings";
                    subDataValue = proposal.StructureFootings;

                    //
                    XRect equipToSubByPlaceholder11__ = new XRect(currentxTextProjRow, currentyTextProjRow + ets11Y, 100, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder11__);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder11__, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder11__ = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + ets11Y, 25, _BodyFont10.Size + 3);
                    // The Struct. Footings value cell spans x 575 to 600, matching the right edge
                    // of the rows above.
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder11__);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder11__, XStringFormats.TopLeft);

                }


                // Row 12
                {
                    // Row 12 sits at y = 85 + 20 + 60 = 165 and holds ACAD 2D, ACAD 3D and Site
                    // Footings.
                    double ets12Y = 60;
                    double heightAdjustEts12 = 20;

                    currentxTextProjRow = colA;
                    currentxTextFieldRow = colAxcel;
                    // ACAD 2D adds ets12Y to this base, so it lands at 165.
                    currentyTextProjRow = dataSectionLabelYpos + heightAdjustEts12;

                    // Row 12 ACAD 2D
                    //
                    subDataLabel = "ACAD 2D";
                    subDataValue = proposal.ACAD2D;

                    XRect equipToSubByPlaceholder12 = new XRect(currentxTextProjRow, currentyTextProjRow + ets12Y, 70, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder12);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder12, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder12 = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + ets12Y, 25, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder12);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder12, XStringFormats.TopLeft);

                    // Row 12 ACAD 3D 
                    currentxTextProjRow = colB;
                    currentxTextFieldRow = colBy;
                    // ACAD 3D swaps the two offsets as Value Eng. does: 85 + 60 + 20 is still 165.
                    currentyTextProjRow = dataSectionLabelYpos + ets12Y;

                    //
                    subDataLabel = "ACAD 3D";
                    subDataValue = proposal.ACAD3D;

                    //
                    XRect equipToSubByPlaceholder12_ = new XRect(currentxTextProjRow, currentyTextProjRow + heightAdjustEts12, 70, _BodyFont10.Size + 3);
                    // The ACAD 3D label box starts at column B, x 397, with its value at 457.
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder12_);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder12_, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder12_ = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + heightAdjustEts12, 25, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder12_);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder12_, XStringFormats.TopLeft);

                    // Row 12 Site Footings  
                    currentxTextProjRow = colC;
                    currentxTextFieldRow = colCx;
                    currentyTextProjRow = dataSectionLabelYpos + heightAdjustEts12;

                    //
                    subDataLabel = "Site Footings";
                    subDataValue = proposal.SiteFootings;

                    //
                    XRect equipToSubByPlaceholder12__ = new XRect(currentxTextProjRow, currentyTextProjRow + ets12Y, 100, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder12__);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder12__, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder12__ = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + ets12Y, 25, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder12__);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder12__, XStringFormats.TopLeft);



                }

                // Row 13
                {

                    // Row 13 puts Sq. Ft. at y = 85 + 20 + 80 = 185. Elevations then goes one line
                    // lower, at 205, still in column A.
                    double ets13Y = 80;
                    double heightAdjustEts13 = 20;

                    // Row 13 SQ FT
                    currentxTextProjRow = colA;
                    currentxTextFieldRow = colAxcel;
                    // This x and field offset stay in place for the Elevations cell that follows.
                    currentyTextProjRow = dataSectionLabelYpos + heightAdjustEts13;

                    //
                    subDataLabel = "Sq. Ft.";
                    subDataValue = proposal.SQFT;


                    XRect equipToSubByPlaceholder13 = new XRect(currentxTextProjRow, currentyTextProjRow + ets13Y, 70, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder13);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder13, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder13 = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + ets13Y, 25, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder13);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder13, XStringFormats.TopLeft);


                    // Row 13 Elevations (one line below)
                    currentyTextProjRow = dataSectionLabelYpos + heightAdjustEts13 + 20;

                    //
                    subDataLabel = "Elevations";
                    // Elevations shows N/A when none of the five flags equals exactly Yes. The
                    // test is case-sensitive, so yes or YES counts as not set. Otherwise it shows
                    // a comma-separated list of codes in the fixed order front, back, left, right,
                    // quad.
                    string elevationValueText = string.Empty;
                    if (proposal.FrontElevation != "Yes" && proposal.BackElevation != "Yes" && proposal.LeftElevation != "Yes" && proposal.RightElevation != "Yes" && proposal.QuadElevation != "Yes")
                    { 
                        elevationValueText = "N/A";
                    }
                    else
                    {
                        if (proposal.FrontElevation == "Yes") elevationValueText += "FR, ";
                        if (proposal.BackElevation == "Yes") elevationValueText += "BK, ";
                        if (proposal.LeftElevation == "Yes") elevationValueText += "LT, ";
                        if (proposal.RightElevation == "Yes") elevationValueText += "RT, ";
                        if (proposal.QuadElevation == "Yes") elevationValueText += "QD, ";

                        // Each code is appended with a trailing comma and space, so the last two
                        // characters are cut off. With Front and Right set, "FR, RT, " becomes
                        // "FR, RT". This branch runs only when at least one flag matched, so the
                        // string has at least four characters and the cut stays in range.
                        elevationValueText = elevationValueText.Substring(0, elevationValueText.Length - 2);
                    }
                    subDataValue = elevationValueText;

                    //
                    XRect equipToSubByPlaceholder13_ = new XRect(currentxTextProjRow, currentyTextProjRow + ets13Y, 70, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder13_);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder13_, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder13_ = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + ets13Y, 90, _BodyFont10.Size + 3);
                    // The Elevations value cell is 90 points wide (x 365 to 455) instead of 25,
                    // since it can hold a list of codes rather than one value.
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder13_);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder13_, XStringFormats.TopLeft);



                    // Row 13 PlayAdv
                    currentxTextProjRow = colB;
                    currentxTextFieldRow = colBy;
                    // Plgrd Adv. uses the swapped offsets as well: 85 + 80 + 20 = 185, level with
                    // Sq. Ft. and Site 3D.
                    currentyTextProjRow = dataSectionLabelYpos + ets13Y;

                    //
                    subDataLabel = "Plgrd Adv.";
                    subDataValue = proposal.PlayAdv;

                    // This label shows the proposal's PlayAdv value, drawn as stored.
                    XRect equipToSubByPlaceholder13__ = new XRect(currentxTextProjRow, currentyTextProjRow + heightAdjustEts13, 70, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder13__);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder13__, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder13__ = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + heightAdjustEts13, 25, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder13__);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder13__, XStringFormats.TopLeft);


                    // Row 13 Site 3D
                    currentxTextProjRow = colC;
                    currentxTextFieldRow = colCx;
                    // Site 3D completes Row 13 in column C, with its value at x 575, y 185.
                    currentyTextProjRow = dataSectionLabelYpos + heightAdjustEts13;

                    //
                    subDataLabel = "Site 3D";
                    subDataValue = proposal.Site3D;

                    //
                    XRect equipToSubByPlaceholder13___ = new XRect(currentxTextProjRow, currentyTextProjRow + ets13Y, 100, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, equipToSubByPlaceholder13___);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataLabel, _BodyFontBold10, XBrushes.Black, equipToSubByPlaceholder13___, XStringFormats.TopLeft);
                    //
                    XRect equipToSubByFieldPlaceholder13___ = new XRect(currentxTextProjRow + currentxTextFieldRow, currentyTextProjRow + ets13Y, 25, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, equipToSubByFieldPlaceholder13___);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subDataValue, _BodyFont10, XBrushes.Black, equipToSubByFieldPlaceholder13___, XStringFormats.TopLeft);


                }



                // Project Name Label
                double projNameYOffset = 80;
                // The project name heading spans x 10 to 435 at y 80, above the first grid row at
                // 105. A break line follows at y 100 across the full width from x 10 to 600.
                XRect projectNameLabelPlaceholder = new XRect(10, projNameYOffset, 425, _HeadingFont16.Size + 3);
                gfx.DrawRectangle(textBackColor, projectNameLabelPlaceholder);
                tf.Alignment = XParagraphAlignment.Left;

                // ProjectName also appears in the footer at the bottom of the page.
                tf.DrawString(proposal.ProjectName, _HeadingFont16, XBrushes.Black, projectNameLabelPlaceholder, XStringFormats.TopLeft);

                // page break line
                gfx.DrawLine(_BreakLineColor, 10, projNameYOffset + 20, 600, projNameYOffset + 20);


                // DIVISION #1


                // Project # Label and Field
                double pPdtYOffset = 85;
                // Left-column rows are built from a base of 85 + 20 = 105 plus a row step. The
                // step is 0 for Project # and is then set to 20. After that, row n sits at 105 +
                // 20 * n: Standard at 125, Type at 145, Contract at 165 and Age Range at 185.
                double pJPdtYOffset = 20;
                double pJIdtYOffset = 0;

                // Project # Label and Field
                XRect projNumLabel = new XRect(10, pPdtYOffset + pJPdtYOffset + pJIdtYOffset, 115, _BodyFont10.Size + 3);
                // Left-column labels take x 10 to 125, and their values take x 130 to 300, just
                // left of grid column A at 305.
                gfx.DrawRectangle(textBackColor, projNumLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Project #", _BodyFontBold10, XBrushes.Black, projNumLabel, XStringFormats.TopLeft);

                //
                XRect projNumField = new XRect(130, pPdtYOffset + pJPdtYOffset + pJIdtYOffset, 170, _BodyFont10.Size + 3);
                // The Project # value cell shares y 105 with the Proposal # row of the grid.
                gfx.DrawRectangle(textBackColorLG, projNumField);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.ProjectNumber, _BodyFont10, XBrushes.Black, projNumField, XStringFormats.TopLeft);



                // Project Standard  
                pJIdtYOffset = 20 + pJIdtYOffset;

                // Project Standard behind yoffset
                XRect projStandardLabel = new XRect(10, pPdtYOffset + pJPdtYOffset + pJIdtYOffset, 115, _BodyFont10.Size + 3);
                // From this row on the step is 20; Project Standard lands at 105 + 20 = 125.
                gfx.DrawRectangle(textBackColor, projStandardLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Project Standard", _BodyFontBold10, XBrushes.Black, projStandardLabel, XStringFormats.TopLeft);

                //
                XRect projStandardField = new XRect(130, pPdtYOffset + pJPdtYOffset + pJIdtYOffset, 170, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, projStandardField);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.ProjectStandard, _BodyFont10, XBrushes.Black, projStandardField, XStringFormats.TopLeft);


                // Project Type
                XRect projTypeLabel = new XRect(10, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 2, 115, _BodyFont10.Size + 3);
                // Later rows multiply the step rather than adding to it. If the step changes,
                // Type, Contract, Age Range, Option / Phase, Request Type and the break line under
                // them all move together.
                gfx.DrawRectangle(textBackColor, projTypeLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Project Type", _BodyFontBold10, XBrushes.Black, projTypeLabel, XStringFormats.TopLeft);

                //
                XRect projTypeField = new XRect(130, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 2, 170, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, projTypeField);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.ProjectType, _BodyFont10, XBrushes.Black, projTypeField, XStringFormats.TopLeft);


                // Purchasing contract
                XRect projContractLabel = new XRect(10, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 3, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, projContractLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Purchasing Contract", _BodyFontBold10, XBrushes.Black, projContractLabel, XStringFormats.TopLeft);

                //
                XRect projContractField = new XRect(130, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 3, 170, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, projContractField);
                tf.Alignment = XParagraphAlignment.Left;

                // The contract value is drawn as stored, with no fallback text.
                string contractNumValue = proposal.ProjectContract;
                tf.DrawString(contractNumValue, _BodyFont10, XBrushes.Black, projContractField, XStringFormats.TopLeft);


                // Age Range
                XRect projAgeRangLabel = new XRect(10, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 4, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, projAgeRangLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Project Age Range", _BodyFontBold10, XBrushes.Black, projAgeRangLabel, XStringFormats.TopLeft);

                //
                XRect projAgeRangField = new XRect(130, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 4, 170, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, projAgeRangField);
                tf.Alignment = XParagraphAlignment.Left;

                // AgeRange is turned into display text by a helper before it is drawn.
                string ageRangVal = StringUtilities.ConvertEnumAgeRangeToFriendly(proposal.AgeRange);
                tf.DrawString(ageRangVal, _BodyFont10, XBrushes.Black, projAgeRangField, XStringFormats.TopLeft);


                // Option / Phase
                double optionPhaseBYOffset = 20;
                // Option / Phase sits one extra row below Age Range: 185 + 20 = 205.
                XRect OPLabel = new XRect(10, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 4 + optionPhaseBYOffset, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, OPLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Option / Phase", _BodyFontBold10, XBrushes.Black, OPLabel, XStringFormats.TopLeft);

                //
                XRect OPField = new XRect(130, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 4 + optionPhaseBYOffset, 170, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, OPField);
                tf.Alignment = XParagraphAlignment.Left;
                // Value
                string projOPVal = string.Format("Option [{0}] / Phase [{1}]",
                                               proposal.Option == string.Empty ? "N/A" : proposal.Option,
                                               proposal.Phase == string.Empty ? "N/A" : proposal.Phase);
                // Each empty part becomes N/A on its own, so Option 2 with no phase prints Option
                // [2] / Phase [N/A].
                tf.DrawString(projOPVal, _BodyFont10, XBrushes.Black, OPField, XStringFormats.TopLeft);


                // Request Type
                XRect reqTypeLabel = new XRect(465, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 4 + optionPhaseBYOffset, 95, _BodyFont10.Size + 3);
                // Request Type shares the Option / Phase line at y 205 on the right. Its label
                // starts at x 465, and its value cell spans 540 to 600.
                gfx.DrawRectangle(textBackColor, reqTypeLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Request Type", _BodyFontBold10, XBrushes.Black, reqTypeLabel, XStringFormats.TopLeft);

                //
                XRect reqTypeField = new XRect(540, pPdtYOffset + pJPdtYOffset + pJIdtYOffset * 4 + optionPhaseBYOffset, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, reqTypeField);
                tf.Alignment = XParagraphAlignment.Left;
                // Value
                string reqTypeFieldVal = string.Format("{0}", proposal.RequestType != string.Empty ? proposal.RequestType : "N/A");
                tf.DrawString(reqTypeFieldVal, _BodyFont10, XBrushes.Black, reqTypeField, XStringFormats.TopLeft);


                // page break line
                double proj2FL = pPdtYOffset + pJPdtYOffset + pJIdtYOffset + optionPhaseBYOffset + projNameYOffset;
                gfx.DrawLine(_BreakLineColor, 10, proj2FL, 600, proj2FL);



                // DIVISION #2

                // Customer info
                double ptLabelYo = pPdtYOffset + 50 + optionPhaseBYOffset;
                // Customer block: the base is 85 + 50 + 20 = 155, and the 75-point heading puts
                // the first row at 230. Later rows step by 20 to 250, 270 and 290. Each row has a
                // left pair of cells at x 10 and 130 and a right pair at x 335 and 420.
                double ptoHeading = 75;

                // Company Name and Contact Phone share the first customer row at y 230.
                XRect ptLableLabel = new XRect(10, ptLabelYo + ptoHeading, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, ptLableLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Company Name", _BodyFontBold10, XBrushes.Black, ptLableLabel, XStringFormats.TopLeft);

                //
                XRect ptLableField = new XRect(130, ptLabelYo + ptoHeading, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, ptLableField);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.CompanyName, _BodyFont10, XBrushes.Black, ptLableField, XStringFormats.TopLeft);

                // Contact Phone
                XRect ptCPhoneLabel = new XRect(335, ptLabelYo + ptoHeading, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, ptCPhoneLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Contact Phone", _BodyFontBold10, XBrushes.Black, ptCPhoneLabel, XStringFormats.TopLeft);

                //
                XRect ptCPhoneField = new XRect(420, ptLabelYo + ptoHeading, 180, _BodyFont10.Size + 3);
                // Right-hand customer values span x 420 to 600; left-hand values span x 130 to
                // 330.
                gfx.DrawRectangle(textBackColorLG, ptCPhoneField);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.ContactPhone, _BodyFont10, XBrushes.Black, ptCPhoneField, XStringFormats.TopLeft);

                // Primary Contact Name
                XRect ptPContactLabel = new XRect(10, ptLabelYo + ptoHeading + 20, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, ptPContactLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Contact Name", _BodyFontBold10, XBrushes.Black, ptPContactLabel, XStringFormats.TopLeft);

                //
                XRect ptPContactField = new XRect(130, ptLabelYo + ptoHeading + 20, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, ptPContactField);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.ContactName, _BodyFont10, XBrushes.Black, ptPContactField, XStringFormats.TopLeft);

                // Primary Contact Mobile
                XRect ptPContactCellLabel = new XRect(335, ptLabelYo + ptoHeading + 20, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, ptPContactCellLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Contact Cell", _BodyFontBold10, XBrushes.Black, ptPContactCellLabel, XStringFormats.TopLeft);

                //
                XRect ptPContactCellField = new XRect(420, ptLabelYo + ptoHeading + 20, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, ptPContactCellField);
                tf.Alignment = XParagraphAlignment.Left;

                // Contact Name and Contact Cell share the second customer row at y 250.
                tf.DrawString(proposal.ContactCell, _BodyFont10, XBrushes.Black, ptPContactCellField, XStringFormats.TopLeft);

                // Contact Email
                XRect ptPContactEmailLabel = new XRect(10, ptLabelYo + ptoHeading + 40, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, ptPContactEmailLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Contact Email", _BodyFontBold10, XBrushes.Black, ptPContactEmailLabel, XStringFormats.TopLeft);

                //
                XRect ptPContactEmailField = new XRect(130, ptLabelYo + ptoHeading + 40, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, ptPContactEmailField);
                tf.Alignment = XParagraphAlignment.Left;

                // Contact Email and Contact Fax share the third row at y 270; both values are
                // drawn as stored.
                tf.DrawString(proposal.ContactEmail, _BodyFont10, XBrushes.Black, ptPContactEmailField, XStringFormats.TopLeft);

                //
                XRect ptPContactFaxLabel = new XRect(335, ptLabelYo + ptoHeading + 40, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, ptPContactFaxLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Contact Fax", _BodyFontBold10, XBrushes.Black, ptPContactFaxLabel, XStringFormats.TopLeft);

                //
                XRect ptPContactFaxField = new XRect(420, ptLabelYo + ptoHeading + 40, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, ptPContactFaxField);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.ContactFax, _BodyFont10, XBrushes.Black, ptPContactFaxField, XStringFormats.TopLeft);

                // Sales Person
                XRect ptSalesPersLabel = new XRect(10, ptLabelYo + ptoHeading + 60, 135, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, ptSalesPersLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Sales Person", _BodyFontBold10, XBrushes.Black, ptSalesPersLabel, XStringFormats.TopLeft);

                //
                XRect ptSalesPersField = new XRect(130, ptLabelYo + ptoHeading + 60, 200, _BodyFont10.Size + 3);
                // Sales Person and Attachments share the fourth row at y 290.
                gfx.DrawRectangle(textBackColorLG, ptSalesPersField);
                tf.Alignment = XParagraphAlignment.Left;

                // First and last names are joined with one space, so when both are empty a lone
                // space is drawn.
                string salesPersonValue = string.Format("{0} {1}", proposal.SalesResponsibleFirstName, proposal.SalesResponsibleLastName);
                tf.DrawString(salesPersonValue, _BodyFont10, XBrushes.Black, ptSalesPersField, XStringFormats.TopLeft);

                //
                XRect ptAttachmentLabel = new XRect(335, ptLabelYo + ptoHeading + 60, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, ptAttachmentLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Attachments", _BodyFontBold10, XBrushes.Black, ptAttachmentLabel, XStringFormats.TopLeft);

                //
                XRect ptAttachmentField = new XRect(420, ptLabelYo + ptoHeading + 60, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, ptAttachmentField);
                tf.Alignment = XParagraphAlignment.Left;

                // Only the number of attached files is shown, taken from Count on the collection;
                // the file names do not appear.
                tf.DrawString(proposal.FileAttachments.Count.ToString(), _BodyFont10, XBrushes.Black, ptAttachmentField, XStringFormats.TopLeft);


                // page break line
                double pt2FL = ptLabelYo + ptoHeading + 80;
                // Break line at 155 + 75 + 80 = 310, 20 points below the last customer row.
                gfx.DrawLine(_BreakLineColor, 10, pt2FL, 600, pt2FL);


                // DIVISION #3

                // Delivery Data
                double pLocLabelOff = ptLabelYo + 60;
                // Delivery block: 155 + 60 = 215, plus the 100-point heading, puts Ship To
                // Location at y 315. The city, state, zip and country line sits at 335.
                double plcoxHeight = 100;

                XRect pLocLabelLabel = new XRect(10, pLocLabelOff + plcoxHeight, 135, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, pLocLabelLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Ship To Location", _BodyFontBold10, XBrushes.Black, pLocLabelLabel, XStringFormats.TopLeft);

                // location Name
                XRect pLocLabelField = new XRect(130, pLocLabelOff + plcoxHeight, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, pLocLabelField);
                tf.Alignment = XParagraphAlignment.Left;

                // Delivery values are read from proposal.DeliveryData. If that object were null,
                // this access would throw; the catch would write the message and rethrow it.
                tf.DrawString(proposal.DeliveryData.DeliveryName, _BodyFont10, XBrushes.Black, pLocLabelField, XStringFormats.TopLeft);

                // Delivery Address
                XRect pLocLabelAddressLabel = new XRect(315, pLocLabelOff + plcoxHeight, 50, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, pLocLabelAddressLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Address", _BodyFontBold10, XBrushes.Black, pLocLabelAddressLabel, XStringFormats.TopLeft);

                // Address Value
                XRect pLocLabelAddressField = new XRect(370, pLocLabelOff + plcoxHeight, 230, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, pLocLabelAddressField);
                tf.Alignment = XParagraphAlignment.Left;

                // Only the first delivery address line is printed, in the 230-point cell from x
                // 370 to 600.
                tf.DrawString(proposal.DeliveryData.DeliveryAddress1, _BodyFont10, XBrushes.Black, pLocLabelAddressField, XStringFormats.TopLeft);

                // City Label
                XRect pLocCityLabel = new XRect(130, pLocLabelOff + plcoxHeight + 20, 25, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, pLocCityLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("City", _BodyFontBold10, XBrushes.Black, pLocCityLabel, XStringFormats.TopLeft);

                // City Value
                XRect pLocCityValue = new XRect(160, pLocLabelOff + plcoxHeight + 20, 90, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, pLocCityValue);
                tf.Alignment = XParagraphAlignment.Left;

                // Small labels (City 25 points, State 30, Zip 20, Country 45) sit just left of
                // their values across the second delivery line.
                tf.DrawString(proposal.DeliveryData.DeliveryCity, _BodyFont10, XBrushes.Black, pLocCityValue, XStringFormats.TopLeft);

                // Delivery State
                XRect pLocStateLabel = new XRect(255, pLocLabelOff + plcoxHeight + 20, 30, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, pLocStateLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("State", _BodyFontBold10, XBrushes.Black, pLocStateLabel, XStringFormats.TopLeft);

                // State Value
                XRect pLocStateValue = new XRect(290, pLocLabelOff + plcoxHeight + 20, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, pLocStateValue);
                tf.Alignment = XParagraphAlignment.Left;

                // The state is drawn as stored, in a cell from x 290 to 370.
                tf.DrawString(proposal.DeliveryData.DeliveryState, _BodyFont10, XBrushes.Black, pLocStateValue, XStringFormats.TopLeft);

                // Delivery Zip
                XRect pLocZipLabel = new XRect(375, pLocLabelOff + plcoxHeight + 20, 20, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, pLocZipLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Zip", _BodyFontBold10, XBrushes.Black, pLocZipLabel, XStringFormats.TopLeft);

                // Zip Value
                XRect pLocZipValue = new XRect(400, pLocLabelOff + plcoxHeight + 20, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, pLocZipValue);
                tf.Alignment = XParagraphAlignment.Left;

                // The zip is drawn as stored, in a cell from x 400 to 460.
                tf.DrawString(proposal.DeliveryData.DeliveryZip, _BodyFont10, XBrushes.Black, pLocZipValue, XStringFormats.TopLeft);

                // Delivery Country
                XRect pLocCountryLabel = new XRect(465, pLocLabelOff + plcoxHeight + 20, 45, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, pLocCountryLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Country", _BodyFontBold10, XBrushes.Black, pLocCountryLabel, XStringFormats.TopLeft);

                // Country Value
                XRect pLocCountryValue = new XRect(515, pLocLabelOff + plcoxHeight + 20, 85, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, pLocCountryValue);
                tf.Alignment = XParagraphAlignment.Left;

                // The country value ends the line, from x 515 to 600.
                tf.DrawString(proposal.DeliveryData.DeliveryCountry, _BodyFont10, XBrushes.Black, pLocCountryValue, XStringFormats.TopLeft);


                // page break line
                double pLocFL = pLocLabelOff + plcoxHeight + 40;
                // Break line at 215 + 100 + 40 = 355.
                gfx.DrawLine(_BreakLineColor, 10, pLocFL, 600, pLocFL);



                // Install Location
                double iLocLabelOff = pLocLabelOff - 10;
                // The install block reuses the delivery base minus 10: 205 + 155 puts Install
                // Location at y 360, its city line at 380 and its break line at 400. Moving the
                // delivery base therefore moves both blocks.
                double ilocHeading = 155;

                XRect iLocLabelLabel = new XRect(10, iLocLabelOff + ilocHeading, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, iLocLabelLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Install Location", _BodyFontBold10, XBrushes.Black, iLocLabelLabel, XStringFormats.TopLeft);

                // location Name
                XRect iLocLabelField = new XRect(130, iLocLabelOff + ilocHeading, 180, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, iLocLabelField);
                tf.Alignment = XParagraphAlignment.Left;

                // Install values are read from proposal.InstallData, with the same column layout
                // as the delivery block above.
                tf.DrawString(proposal.InstallData.InstallName, _BodyFont10, XBrushes.Black, iLocLabelField, XStringFormats.TopLeft);

                // Installation Address
                XRect iLocLabelAddressLabel = new XRect(315, iLocLabelOff + ilocHeading, 50, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, iLocLabelAddressLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Address", _BodyFontBold10, XBrushes.Black, iLocLabelAddressLabel, XStringFormats.TopLeft);

                // Address Value
                XRect iLocLabelAddressField = new XRect(370, iLocLabelOff + ilocHeading, 230, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, iLocLabelAddressField);
                tf.Alignment = XParagraphAlignment.Left;

                // As with delivery, only the first install address line is printed.
                tf.DrawString(proposal.InstallData.InstallAddress1, _BodyFont10, XBrushes.Black, iLocLabelAddressField, XStringFormats.TopLeft);

                // Install City Label
                XRect iLocCityLabel = new XRect(130, iLocLabelOff + ilocHeading + 20, 25, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, iLocCityLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("City", _BodyFontBold10, XBrushes.Black, iLocCityLabel, XStringFormats.TopLeft);

                // City Value
                XRect iLocCityValue = new XRect(160, iLocLabelOff + ilocHeading + 20, 90, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, iLocCityValue);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.InstallData.InstallCity, _BodyFont10, XBrushes.Black, iLocCityValue, XStringFormats.TopLeft);

                // Install State
                XRect iLocStateLabel = new XRect(255, iLocLabelOff + ilocHeading + 20, 30, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, iLocStateLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("State", _BodyFontBold10, XBrushes.Black, iLocStateLabel, XStringFormats.TopLeft);

                // State Value
                XRect iLocStateValue = new XRect(290, iLocLabelOff + ilocHeading + 20, 80, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, iLocStateValue);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.InstallData.InstallState, _BodyFont10, XBrushes.Black, iLocStateValue, XStringFormats.TopLeft);

                // Install Zip
                XRect iLocZipLabel = new XRect(375, iLocLabelOff + ilocHeading + 20, 20, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, iLocZipLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Zip", _BodyFontBold10, XBrushes.Black, iLocZipLabel, XStringFormats.TopLeft);

                // Zip Value
                XRect iLocZipValue = new XRect(400, iLocLabelOff + ilocHeading + 20, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, iLocZipValue);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.InstallData.InstallZip, _BodyFont10, XBrushes.Black, iLocZipValue, XStringFormats.TopLeft);

                // Install Country
                XRect iLocCountryLabel = new XRect(465, iLocLabelOff + ilocHeading + 20, 45, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, iLocCountryLabel);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString("Country", _BodyFontBold10, XBrushes.Black, iLocCountryLabel, XStringFormats.TopLeft);

                // Country Value
                XRect iLocCountryValue = new XRect(515, iLocLabelOff + ilocHeading + 20, 85, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColorLG, iLocCountryValue);
                tf.Alignment = XParagraphAlignment.Left;

                tf.DrawString(proposal.InstallData.InstallCountry, _BodyFont10, XBrushes.Black, iLocCountryValue, XStringFormats.TopLeft);


                // page break line
                double iLocFL = iLocLabelOff + ilocHeading + 40;
                gfx.DrawLine(_BreakLineColor, 10, iLocFL, 600, iLocFL);


                // Division 
                double ssYOffset = iLocLabelOff + 25;
                // The item rows chain from the install base too: 205 + 25 = 230, then + 40 = 270.
                double aboveBudgetYSpecSheet = ssYOffset + 40;
                double graphicsFieldLengthBodyByDefault = 135;
                // Adding 135 puts the item rows at y 405. Freestanding Items is at 405, Swings
                // Items at 425, Site Amenities at 445, and a break line follows at 465.
                double itemRowsY = aboveBudgetYSpecSheet + graphicsFieldLengthBodyByDefault;

                // Row 1 II
                XRect anboveBudgetLabel4 = new XRect(10, itemRowsY, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, anboveBudgetLabel4);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Freestanding Items", _BodyFontBold10, XBrushes.Black, anboveBudgetLabel4, XStringFormats.TopLeft);
                //
                XRect anboveBudgetField4 = new XRect(130, itemRowsY, 470, 15);
                // Item value cells use a fixed height of 15 rather than font size plus 3, and the
                // full 470-point width from x 130 to 600.
                gfx.DrawRectangle(textBackColorLG, anboveBudgetField4);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(proposal.FreestandingItems, _BodyFont10, XBrushes.Black, anboveBudgetField4, XStringFormats.TopLeft);

                // Row 2 II
                XRect anboveBudgetLabel5 = new XRect(10, itemRowsY + 20, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, anboveBudgetLabel5);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Swings Items", _BodyFontBold10, XBrushes.Black, anboveBudgetLabel5, XStringFormats.TopLeft);
                //
                XRect anboveBudgetField5 = new XRect(130, itemRowsY + 20, 470, 15);
                gfx.DrawRectangle(textBackColorLG, anboveBudgetField5);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(proposal.SwingItems, _BodyFont10, XBrushes.Black, anboveBudgetField5, XStringFormats.TopLeft);

                // Row 3 II
                XRect anboveBudgetLabel6 = new XRect(10, itemRowsY + 40, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, anboveBudgetLabel6);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Site Amenities", _BodyFontBold10, XBrushes.Black, anboveBudgetLabel6, XStringFormats.TopLeft);
                //
                XRect anboveBudgetField6 = new XRect(130, itemRowsY + 40, 470, 15);
                gfx.DrawRectangle(textBackColorLG, anboveBudgetField6);
                tf.Alignment = XParagraphAlignment.Left;
                // The Site Amenities row shows the proposal's OtherItems value.
                tf.DrawString(proposal.OtherItems, _BodyFont10, XBrushes.Black, anboveBudgetField6, XStringFormats.TopLeft);

                // page break line
                gfx.DrawLine(_BreakLineColor, 10, itemRowsY + 60, 600, itemRowsY + 60);


                // Graphics or Customer Notes Section
                double graphicsSectionY = itemRowsY + 65;

                // The graphics section starts at 405 + 65 = 470 and reserves 110 points. Customer
                // Notes therefore start at 580 by default, in a 175-point-tall box.
                double graphicsSectionHeight = 110;
                double customerNotesY = graphicsSectionY + graphicsSectionHeight;

                double customerNotesHeight = 175;

                double customerNotesWidth = 470;

                // The Graphics flag is upper-cased before comparison, so yes, Yes and YES all show
                // this section, unlike the case-sensitive elevation checks. ToUpper needs Graphics
                // to be non-null.
                if (proposal.Graphics.ToUpper() == "YES")
                {

                    // Row 13 II
                    XRect acustomNodeLabel = new XRect(10, graphicsSectionY, 115, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, acustomNodeLabel);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Graphics Type", _BodyFontBold10, XBrushes.Black, acustomNodeLabel, XStringFormats.TopLeft);
                    //
                    XRect acustomNodeField = new XRect(130, graphicsSectionY, 200, _BodyFont10.Size + 3);
                    // Graphics Type and Graphics Format share the first line of the section at y
                    // 470, on the same left/right columns as the customer block.
                    gfx.DrawRectangle(textBackColorLG, acustomNodeField);
                    tf.Alignment = XParagraphAlignment.Left;
                    string gtype = proposal.GraphicsType;
                    tf.DrawString(gtype, _BodyFont10, XBrushes.Black, acustomNodeField, XStringFormats.TopLeft);

                    // Graphics Format
                    XRect acustomNodeLabel2 = new XRect(335, graphicsSectionY, 115, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, acustomNodeLabel2);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Graphics Format", _BodyFontBold10, XBrushes.Black, acustomNodeLabel2, XStringFormats.TopLeft);
                    //
                    XRect acustomNodeField2 = new XRect(420, graphicsSectionY, 180, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, acustomNodeField2);
                    tf.Alignment = XParagraphAlignment.Left;
                    string gformat = proposal.GraphicsFormat;
                    // Graphics Format is drawn as stored, in the 180-point cell from x 420 to 600.
                    tf.DrawString(gformat, _BodyFont10, XBrushes.Black, acustomNodeField2, XStringFormats.TopLeft);

                    // Borders / Curbing
                    XRect acustomNodeLabel3 = new XRect(10, graphicsSectionY + _BodyFont10.Size + 8, 115, _BodyFont10.Size + 3);
                    // The second graphics line is one font height plus 8 below the section top;
                    // with a 10-point font that is y 488.
                    gfx.DrawRectangle(textBackColor, acustomNodeLabel3);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Borders / Curbing", _BodyFontBold10, XBrushes.Black, acustomNodeLabel3, XStringFormats.TopLeft);
                    //
                    XRect acustomNodeField3 = new XRect(130, graphicsSectionY + _BodyFont10.Size + 8, 200, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColorLG, acustomNodeField3);
                    tf.Alignment = XParagraphAlignment.Left;
                    string ttType3 = proposal.PerimeterEquipment;
                    tf.DrawString(ttType3, _BodyFont10, XBrushes.Black, acustomNodeField3, XStringFormats.TopLeft);

                    // Row 13 II
                    XRect acustomNodeLabel4 = new XRect(335, graphicsSectionY + _BodyFont10.Size + 8, 115, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, acustomNodeLabel4);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("FlyThrough", _BodyFontBold10, XBrushes.Black, acustomNodeLabel4, XStringFormats.TopLeft);
                    //
                    XRect acustomNodeField4 = new XRect(420, graphicsSectionY + _BodyFont10.Size + 8, 40, _BodyFont10.Size + 3);
                    // FlyThrough and DigiDeck have 40-point value cells, at x 420 and x 560.
                    gfx.DrawRectangle(textBackColorLG, acustomNodeField4);
                    tf.Alignment = XParagraphAlignment.Left;
                    string ttType4 = proposal.FlyThrough;
                    tf.DrawString(ttType4, _BodyFont10, XBrushes.Black, acustomNodeField4, XStringFormats.TopLeft);

                    // Row 13 II
                    XRect acustomNodeLabel5 = new XRect(485, graphicsSectionY + _BodyFont10.Size + 8, 95, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(textBackColor, acustomNodeLabel5);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("DigiDeck", _BodyFontBold10, XBrushes.Black, acustomNodeLabel5, XStringFormats.TopLeft);
                    //
                    XRect acustomNodeField5 = new XRect(560, graphicsSectionY + _BodyFont10.Size + 8, 40, _BodyFont10.Size + 3);
                    // The DigiDeck value cell spans x 560 to 600 and ends the second graphics
                    // line.
                    gfx.DrawRectangle(textBackColorLG, acustomNodeField5);
                    tf.Alignment = XParagraphAlignment.Left;
                    string ttType5 = proposal.DigiDeck;
                    tf.DrawString(ttType5, _BodyFont10, XBrushes.Black, acustomNodeField5, XStringFormats.TopLeft);

                    // Row 13 II
                    XRect acustomNodeLabel6 = new XRect(10, graphicsSectionY + (_BodyFont10.Size * 2) + 18, 115, _BodyFont10.Size + 3);
                    // Graphics Notes starts two font heights plus 18 below the section top (508
                    // with a 10-point font). Its value box is 60 points tall, and the formatter
                    // wraps the notes inside it.
                    gfx.DrawRectangle(textBackColor, acustomNodeLabel6);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Graphics Notes", _BodyFontBold10, XBrushes.Black, acustomNodeLabel6, XStringFormats.TopLeft);
                    //
                    XRect customNodeField6 = new XRect(130, graphicsSectionY + (_BodyFont10.Size * 2) + 18, 470, 60);
                    gfx.DrawRectangle(textBackColorLG, customNodeField6);
                    tf.Alignment = XParagraphAlignment.Left;
                    string ttType6 = proposal.GraphicsNotes;
                    tf.DrawString(ttType6, _BodyFont10, XBrushes.Black, customNodeField6, XStringFormats.TopLeft);

                    double bgAdj = 60;
                    // A second 60-point box is placed 60 points lower than the graphics notes box.
                    XRect customNodeField7 = new XRect(130, graphicsSectionY + (_BodyFont10.Size * 2) + 18 + bgAdj, 470, 60);
                    // This box is filled white rather than gray.
                    gfx.DrawRectangle(XBrushes.White, customNodeField7);
                    tf.Alignment = XParagraphAlignment.Left;
                    string ttType7 = string.Empty;
                    // It receives an empty string, so it adds no text. The section then closes
                    // with a break line at 470 + 105 = 575, just above where Customer Notes begin
                    // at 580.
                    tf.DrawString(ttType7, _BodyFont10, XBrushes.Black, customNodeField7, XStringFormats.TopLeft);

                    // page break line
                    gfx.DrawLine(_BreakLineColor, 10, graphicsSectionY + 105, 600, graphicsSectionY + 105);
                }
                else
                {
                    // Without graphics, Customer Notes move up to the section top at 470.
                    customerNotesY = graphicsSectionY;
                    // The notes box takes over the freed 110 points and grows to 285. Either way
                    // it ends at 755: 580 + 175 with graphics, or 470 + 285 without.
                    customerNotesHeight += 110;
                }


                // Customer Notes
                XRect customNodeLabel2 = new XRect(10, customerNotesY, 115, _BodyFont10.Size + 3);
                gfx.DrawRectangle(textBackColor, customNodeLabel2);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Customer Notes", _BodyFontBold10, XBrushes.Black, customNodeLabel2, XStringFormats.TopLeft);
                //
                XRect customNodeField2 = new XRect(130, customerNotesY, customerNotesWidth, customerNotesHeight);
                // The notes box spans x 130 to 600, using the width and the height chosen above.
                gfx.DrawRectangle(textBackColorLG, customNodeField2);
                tf.Alignment = XParagraphAlignment.Left;
                // When ProjectNotes is non-empty, the text is ProjectNotes, a blank line, then
                // CustomerNotes; otherwise it is CustomerNotes alone.
                string projNoteFieldValue = proposal.ProjectNotes != string.Empty ? string.Format("{0}\n\n{1}", proposal.ProjectNotes, proposal.CustomerNotes) : proposal.CustomerNotes;
                // The detail section is added only when the proposal has at least one detail
                // entry.
                if (proposal.Detail.Count > 0)
                {
                    // Formatting two newlines with an empty argument array just yields the
                    // newlines, which put a blank line before the detail notes.
                    projNoteFieldValue += string.Format("\n\n", new object[]{});
                    foreach (var pidDetail in proposal.Detail)
                    {
                        // One line is added per detail whose Note is non-empty, in collection
                        // order. A part A12 with note recheck gives "A12 Notes: recheck" plus a
                        // newline. Details with empty notes add nothing, but the blank separator
                        // line stays.
                        if (pidDetail.Note != string.Empty) projNoteFieldValue += string.Format("{0} Notes: {1}\n", pidDetail.PartNumber, pidDetail.Note);
                    }
                }

                // The formatter starts a new line at each newline character and wraps long lines
                // to the 470-point width.
                tf.DrawString(projNoteFieldValue, _BodyFont10, XBrushes.Black, customNodeField2, XStringFormats.TopLeft);

                // Future field pg 3
                XRect customNodeField3 = new XRect(130, customerNotesY + customerNotesHeight, customerNotesWidth, customerNotesHeight);
                // A white box of the same size is drawn directly beneath the notes box, starting
                // at 755, with an empty string, so it shows no text.
                gfx.DrawRectangle(XBrushes.White, customNodeField3);
                tf.Alignment = XParagraphAlignment.Left;
                string ttType3x = string.Empty;
                tf.DrawString(ttType3x, _BodyFont10, XBrushes.Black, customNodeField3, XStringFormats.TopLeft);


                // Footer
                XRect footer = page.MediaBox.ToXRect();
                // The footer area is the full page box shrunk by 10 points at the top and at the
                // bottom.
                footer.Inflate(0, -10);
                XFont font = new XFont("Verdana", 10, XFontStyleEx.Regular);
                XStringFormat format = new XStringFormat();
                format.Alignment = XStringAlignment.Center;
                // Centered alignment with far line alignment puts the footer text in the middle
                // horizontally, with its bottom 10 points above the page's bottom edge.
                format.LineAlignment = XLineAlignment.Far;

                // The total page count comes from a class helper given the static slots-per-page
                // setting and the proposal. A result of 3 makes the footer read the project name
                // followed by "- Page 1 of 3".
                int totalPages = PDFFunctions.GetLegacyTotalPagesForDC(_SlotsPerPage, proposal);
                // The footer uses gfx.DrawString rather than the formatter, because the formatter
                // accepts only top-left formatting and this text needs center and bottom
                // alignment.
                gfx.DrawString(string.Format("{0} - Page 1 of {1}", proposal.ProjectName, totalPages), _BodyFont10, XBrushes.Black, footer, format);

            }
            catch (Exception ex)
            {
                // Only the message is written to the console; the stack trace is not printed here.
                Console.WriteLine(ex.Message);
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see where the drawing failed.
                throw;
            }

            // The page is returned only when drawing succeeds. AddPage attached it to the document
            // at the start, so after a failure the document still holds this partly drawn page.
            return page;

        }
        #endregion
    }
}
