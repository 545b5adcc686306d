/*
 * Draws the first page of a freight request or quote PDF with PdfSharp, placing labels and values
 * at fixed point coordinates from the top of the page downward. The single method reads the
 * freight record and fetches the SQL server time as a fallback date. It then draws, in order, the
 * logo and title, the header numbers, the company and shipping blocks, the notes, the design and
 * parts summaries, an optional totals block and a page footer. Most vertical positions are sums of
 * local offsets, so moving one section means re-tracing the offsets of the sections below it. The
 * method also writes static fields (two background brushes and the title name) that keep their
 * values after it returns.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using System.Printing;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Draws page one of a legacy freight request or quote onto a new page of the document. An
        /// empty FQNumber means a request; any other value means a quote. freighttotal is shown
        /// only for quotes, where zero prints as "Call". A drawing failure is written to the
        /// console and passed on to the caller.
        /// </summary>
        private static PdfPage CreateLegacyFR_Pg1(PdfDocument document, PurchaseManager.DataStructures.FreightQuoteRecordExt FreightReq, double freighttotal)
        {
            var companyname = _MainWindow.UserInformation.Company_Name; if (_MainWindow.UserInformation.Company_Name == "Quavivan") companyname = "Quavivan Systems";
            // The server time is read before the page is added, and its only use below is as the
            // printed date when the record's Date is empty.
            var servertime = GALMELIN_Operations.GetSQLServerTime();

            // The page is added before the try block, so it is already part of the document if a
            // later drawing step throws and the catch rethrows the exception.
            PdfPage page = document.AddPage();
            try
            {
                // All drawing goes through this graphics object, and tf wraps text inside the
                // rectangles it is given. XTextFormatter accepts only XStringFormats.TopLeft,
                // which is why every call passes that format and sets horizontal placement through
                // tf.Alignment instead.
                var graphics = XGraphics.FromPdfPage(page);
                XTextFormatter tf = new XTextFormatter(graphics);

                // The method is static, so these are static fields and the values set here remain
                // after it returns. Below, label boxes use the transparent brush and value boxes
                // use the light gray one.
                _FieldBackColor = XBrushes.Transparent;
                _ContentBackColor = new XSolidBrush(XLightGray);

                double left_offset = 430;

                // A failure to load the logo is written to the console by the catch block and
                // rethrown, leaving the page blank.
                XImage image = XImage.FromFile(_LogoPath);
                // Pixel size is converted to points at 72 per inch. A 300-pixel-wide logo at 96
                // DPI becomes 300 * 72 / 96 = 225 points. Both dimensions divide by the horizontal
                // resolution, so the logo keeps its pixel aspect ratio.
                var img_w = image.PixelWidth * 72 / image.HorizontalResolution;
                var img_h = image.PixelHeight * 72 / image.HorizontalResolution;
                graphics.DrawImage(image, 10, 10, img_w, img_h);
                // The choice is stored in the static _FR_TitleName field, and the next step reads
                // it back to set the title shift. Only an exactly empty FQNumber counts as a
                // request.
                _FR_TitleName = FreightReq.FQNumber == string.Empty ? "Freight Request" : "Freight Quote";

                double quote_title_offset = 0;
                if (_FR_TitleName == "Freight Quote") quote_title_offset = 20;

                // The title box x is 430 + 32 = 462 for a request and 482 for a quote, 10 points
                // from the top. Its height is one title-font line plus 3 points.
                XRect request_title_rect = new XRect(left_offset + 32 + quote_title_offset, 10, 241, _TitleFont18.Size + 3);
                // The box is filled before its text is drawn, because the reverse order would
                // paint the fill over the text. Each field below repeats this fill-then-text
                // order.
                graphics.DrawRectangle(_FieldBackColor, request_title_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(_FR_TitleName, _TitleFont18, XBrushes.Black, request_title_rect, XStringFormats.TopLeft);

                double label_offset = left_offset + 10;
                // label_offset is 440, so the Date label spans x 508 to 543 and its value box
                // starts at 540, 45 points from the top, under the title.
                XRect date_label_rect = new XRect(label_offset + 68, 45, 35, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, date_label_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Date", _BodyFontBold10, XBrushes.Black, date_label_rect, XStringFormats.TopLeft);

                XRect date_rect = new XRect(label_offset + 100, 45, 55, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, date_rect);
                tf.Alignment = XParagraphAlignment.Center;
                // An empty record date falls back to the server clock's short date, which is
                // formatted by the current culture.
                string date = FreightReq.Date != string.Empty ? FreightReq.Date : servertime.ToShortDateString();
                tf.DrawString(date, _BodyFont10, XBrushes.Black, date_rect, XStringFormats.TopLeft);

                double request_offset = 85;

                // This header row appears only on quotes. With request_offset 85 and titleOffset
                // 20 it sits at y 105, with the label at x 305 to 420 and the number at x 420 to
                // 600. It shares its row with the Freight Request number drawn further down at x
                // 10 to 300.
                if (FreightReq.FQNumber != string.Empty)
                {
                    double fqOffset = 0;
                    double titleOffset = 20;


                    XRect fqName = new XRect(305, request_offset + fqOffset + titleOffset, 115, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(XBrushes.Transparent, fqName);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(
                        "Freight Quote #",
                        _BodyFontBold10, XBrushes.Black, fqName, XStringFormats.TopLeft);

                    XRect fqValue = new XRect(420, request_offset + fqOffset + titleOffset, 180, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(_ContentBackColor, fqValue);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(FreightReq.FQNumber, _BodyFont10, XBrushes.Black, fqValue, XStringFormats.TopLeft);
                }



                // request_offset changes from 85 to 80 here, so the project title and the first
                // divider use 80, while the quote-number row above has already used 85.
                left_offset = 60;
                double upper_offset = 20;
                request_offset = 80;
                

                // The project name is centered across x 10 to 435 at y 80, to the left of the Date
                // box.
                XRect project_label_rect = new XRect(10, request_offset, 425, _HeadingFont16.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, project_label_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(FreightReq.ProjectName, _HeadingFont16, XBrushes.Black, project_label_rect, XStringFormats.TopLeft);

                // The first divider runs at y 80 + 20 = 100 across the full width from 10 to 600.
                graphics.DrawLine(_BreakLineColor, 10, request_offset + upper_offset, 600, request_offset + upper_offset);
                
                
                double request_first_row_height = 85;
                double request_second_row_height = upper_offset;
                double request_titleOffset = 0;
                

                // The request-number row sits at y 85 + 20 + 0 = 105, on the same row as the quote
                // number on the right.
                XRect request_first_label_rect = new XRect(10, request_first_row_height + request_second_row_height + request_titleOffset, 115, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, request_first_label_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Freight Request #",
                    _BodyFontBold10, XBrushes.Black, request_first_label_rect, XStringFormats.TopLeft);


                XRect request_first_text_rect = new XRect(130, request_first_row_height + request_second_row_height + request_titleOffset, 170, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, request_first_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(FreightReq.FRNumber, _BodyFont10, XBrushes.Black, request_first_text_rect, XStringFormats.TopLeft);

                // Raising request_titleOffset to 20 places the next divider at 85 + 20 + 20 = 125,
                // just below the request-number row.
                request_titleOffset = upper_offset;
                double results_positionline = request_first_row_height + request_second_row_height + request_titleOffset;
                graphics.DrawLine(_BreakLineColor, 10, results_positionline, 600, results_positionline);

                

                // Company Section

                double company_firstY_offset = request_first_row_height - 25;
                // company_firstY_offset is 85 - 25 = 60. With this adjustment plus 5, the Company
                // Name row lands at y 140, and the contact rows follow at 160 and 180.
                double company_firsttitle_adjust = 75;

                XRect company_name_label_rect = new XRect(10, company_firstY_offset + company_firsttitle_adjust + 5, 115, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, company_name_label_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Company Name",
                    _BodyFontBold10, XBrushes.Black, company_name_label_rect, XStringFormats.TopLeft);

                XRect company_name_text_rect = new XRect(130, company_firstY_offset + company_firsttitle_adjust + 5, 250, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, company_name_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(FreightReq.CompanyName, _BodyFont10, XBrushes.Black, company_name_text_rect, XStringFormats.TopLeft);

                XRect contact_name_label_rect = new XRect(10, company_firstY_offset + company_firsttitle_adjust + 25, 115, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, contact_name_label_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Contact Name",
                    _BodyFontBold10, XBrushes.Black, contact_name_label_rect, XStringFormats.TopLeft);


                XRect contact_name_text_rect = new XRect(130, company_firstY_offset + company_firsttitle_adjust + 25, 250, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, contact_name_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                // First and last name are joined with one space, so two empty names print as a
                // lone space.
                string contact_name_value = FreightReq.ContactFirstName + " " + FreightReq.ContactLastName;
                tf.DrawString(contact_name_value, _BodyFont10, XBrushes.Black, contact_name_text_rect, XStringFormats.TopLeft);


                XRect company_emailname_label_rect = new XRect(10, company_firstY_offset + company_firsttitle_adjust + 45, 115, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, company_emailname_label_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Contact Email",
                    _BodyFontBold10, XBrushes.Black, company_emailname_label_rect, XStringFormats.TopLeft);


                XRect company_email_text_rect = new XRect(130, company_firstY_offset + company_firsttitle_adjust + 45, 250, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, company_email_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                string contact_email_value = FreightReq.ContactEmail;
                tf.DrawString(contact_email_value, _BodyFont10, XBrushes.Black, company_email_text_rect, XStringFormats.TopLeft);

                // End Company Section

                double drawLineOffset = company_firstY_offset + company_firsttitle_adjust + 45 + 25;
                // The divider after the company block is at 60 + 75 + 45 + 25 = 205.
                graphics.DrawLine(_BreakLineColor, 10, drawLineOffset, 600, drawLineOffset);



                // Shipping Section

                double shipping_top_offset = company_firstY_offset + 60;
                double shipping_firsttitle_height = 100;
                double shipping_secondtitle_height = shipping_top_offset + shipping_firsttitle_height + 40;
                // shipping_top_offset is 60 + 60 = 120, so this step brings the base back to 60.
                // With the 155 adjustment, the Ship To row sits at y 215, Address at 235, and the
                // city, state, zip and country row at 255.
                double shipping_firstY_offset = shipping_top_offset - 60;
                double shipping_firsttitle_adjust = 155;

                // Ship To labels the whole block. The Location and Address labels sit at x 130,
                // and their values span x 180 to 600.
                XRect fq_shipTo_label_rect = new XRect(10, shipping_firstY_offset + shipping_firsttitle_adjust, 115, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, fq_shipTo_label_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Ship To",
                    _BodyFontBold10, XBrushes.Black, fq_shipTo_label_rect, XStringFormats.TopLeft);

                XRect fq_location_name_rect = new XRect(130, shipping_firstY_offset + shipping_firsttitle_adjust, 50, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, fq_location_name_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Location",
                    _BodyFontBold10, XBrushes.Black, fq_location_name_rect, XStringFormats.TopLeft);

                XRect fq_location_text_rect = new XRect(180, shipping_firstY_offset + shipping_firsttitle_adjust, 420, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, fq_location_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                // ShippingData must be non-null here. A null would throw, and the catch block
                // would log and rethrow the exception.
                tf.DrawString(FreightReq.ShippingData.ShipName, _BodyFont10, XBrushes.Black, fq_location_text_rect, XStringFormats.TopLeft);

                XRect fq_address_name_rect = new XRect(130, shipping_firstY_offset + shipping_firsttitle_adjust + 20, 50, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, fq_address_name_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Address",
                    _BodyFontBold10, XBrushes.Black, fq_address_name_rect, XStringFormats.TopLeft);

                XRect fq_address_text_rect = new XRect(180, shipping_firstY_offset + shipping_firsttitle_adjust + 20, 420, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, fq_address_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(FreightReq.ShippingData.ShipAddress1, _BodyFont10, XBrushes.Black, fq_address_text_rect, XStringFormats.TopLeft);

                // The last shipping row packs five label/value pairs between x 130 and 600: City
                // value 160 to 250, State 290 to 370, Zip 400 to 460 and Country 515 to 600.
                XRect fq_city_name_rect = new XRect(130, shipping_firstY_offset + shipping_firsttitle_adjust + 40, 25, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, fq_city_name_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "City",
                    _BodyFontBold10, XBrushes.Black, fq_city_name_rect, XStringFormats.TopLeft);

                XRect fq_city_text_rect = new XRect(160, shipping_firstY_offset + shipping_firsttitle_adjust + 40, 90, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, fq_city_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(FreightReq.ShippingData.ShipCity, _BodyFont10, XBrushes.Black, fq_city_text_rect, XStringFormats.TopLeft);

                XRect fq_state_name_rect = new XRect(255, shipping_firstY_offset + shipping_firsttitle_adjust + 40, 30, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, fq_state_name_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "State",
                    _BodyFontBold10, XBrushes.Black, fq_state_name_rect, XStringFormats.TopLeft);

                XRect fq_state_text_rect = new XRect(290, shipping_firstY_offset + shipping_firsttitle_adjust + 40, 80, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, fq_state_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(FreightReq.ShippingData.ShipState, _BodyFont10, XBrushes.Black, fq_state_text_rect, XStringFormats.TopLeft);

                XRect fq_zip_name_rect = new XRect(375, shipping_firstY_offset + shipping_firsttitle_adjust + 40, 20, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, fq_zip_name_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Zip",
                    _BodyFontBold10, XBrushes.Black, fq_zip_name_rect, XStringFormats.TopLeft);

                XRect fq_zip_text_rect = new XRect(400, shipping_firstY_offset + shipping_firsttitle_adjust + 40, 60, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, fq_zip_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(FreightReq.ShippingData.ShipPostalCode, _BodyFont10, XBrushes.Black, fq_zip_text_rect, XStringFormats.TopLeft);

                XRect fq_country_name_rect = new XRect(465, shipping_firstY_offset + shipping_firsttitle_adjust + 40, 45, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, fq_country_name_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Country",
                    _BodyFontBold10, XBrushes.Black, fq_country_name_rect, XStringFormats.TopLeft);

                XRect fq_country_text_rect = new XRect(515, shipping_firstY_offset + shipping_firsttitle_adjust + 40, 85, _BodyFont10.Size + 3);
                graphics.DrawRectangle(_ContentBackColor, fq_country_text_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(FreightReq.ShippingData.ShipCountry, _BodyFont10, XBrushes.Black, fq_country_text_rect, XStringFormats.TopLeft);

                // This divider is at 60 + 155 + 40 + 20 = 275, one row below the city line.
                double drawLineOffset2 = shipping_firstY_offset + shipping_firsttitle_adjust + 40 + 20;
                graphics.DrawLine(_BreakLineColor, 10, drawLineOffset2, 600, drawLineOffset2);

                // End Shipping Section



                double del_notes_offset = 5 + drawLineOffset2;
                // The notes box starts 5 points below del_notes_offset (275 + 5 = 280 + 5), so at
                // y 285. It is 150 high and 470 wide, ending at x 600.
                double section_first_height = 150;
                double section_width = 470;

                XRect message_title_rect = new XRect(10, del_notes_offset + 5, 115, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, message_title_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Freight Notes",
                    _BodyFontBold10, XBrushes.Black, message_title_rect, XStringFormats.TopLeft);

                XRect message_request_rect = new XRect(130, del_notes_offset + 5, section_width, section_first_height);
                graphics.DrawRectangle(_ContentBackColor, message_request_rect);
                tf.Alignment = XParagraphAlignment.Center;
                // The formatter wraps the notes inside the box, and the box height stays 150
                // however long the text is.
                tf.DrawString(FreightReq.Notes, _BodyFont10, XBrushes.Black, message_request_rect, XStringFormats.TopLeft);

                // requestLineOffset = 280 + 5 + 150 + 5 = 440, a divider just under the notes box.
                // line_left is later reused as a plain 10-point vertical addend in the totals
                // block.
                double requestLineOffset = del_notes_offset + 5 + section_first_height + 5;
                double line_left = 10;
                graphics.DrawLine(_BreakLineColor, 10, requestLineOffset, 600, requestLineOffset);


                // Parts Summary Section

                double totalPartCalc = 0;
                string partNames = string.Empty;
                // One pass builds both the summary names and the retail total. An empty list
                // leaves the names empty and the total at 0.
                foreach (var part in FreightReq.PurchasesPartsList)
                {


                    // TryParse leaves 0 for unparsable or empty text, so such a part adds nothing
                    // and raises no error. For example, MSRP "12.50" with Qty "4" adds 50, while
                    // Qty "" adds 0.
                    double.TryParse(part.MSRP, out double msrp);
                    double.TryParse(part.Qty, out double qty);


                    // Only lines whose PartNumber equals ParentPN are named in the summary. Every
                    // line, named or not, still counts toward totalPartCalc.
                    if (part.PartNumber == part.ParentPN)
                        partNames += part.Description + ", ";

                    totalPartCalc += msrp * qty;
                }

                // This drops the trailing ", " left by the last appended name. With no named parts
                // the string stays empty, and it is replaced by "None" before drawing.
                if (partNames.EndsWith(", "))
                    partNames = partNames.Substring(0, partNames.Length - 2);


                // The total is formatted here but drawn only in the totals block further down.
                string totalpartcalc = StringHelper.Numbers.ConvertToCurrencyText(totalPartCalc);
                double totalDTcalc = 0;
                string DTNames = string.Empty;

                foreach (var part in FreightReq.DesignTabInfoList)
                {
                    // Each structure becomes one line ending in a comma and a newline, for example
                    // "(SN# 3) Description: X - System Type: Y," followed by "\n".
                    DTNames += "(SN# " + part.StructureNumber + ") Description: " + part.StructureName + " - System Type: " + part.SystemType + ",";
                    DTNames += "\n";
                    totalDTcalc += part.CurrentPriceValue;
                }


                // Removing two characters drops both the final comma and the final newline, so the
                // last line ends at its system type. An empty list leaves DTNames empty, and
                // unlike parts, no "None" text is substituted.
                if (DTNames.EndsWith("\n"))
                    DTNames = DTNames.Substring(0, DTNames.Length - 2);
                var totaldtcalc = StringHelper.Numbers.ConvertToCurrencyText(totalDTcalc);



                // The summary layout starts at 280 + 5 + 150 + 5 + 5 = 445, five points below the
                // notes divider at 440.
                drawLineOffset = del_notes_offset + 5 + section_first_height + 5 + 5;
                double xcoord = 130;
                double firstheight = 15;
                // This is opaque black. The same value is rebuilt before the parts summary, so
                // both summaries print in black.
                XColor titleColor = new XColor()
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect DT_Description_Title_rect = new XRect(xcoord, drawLineOffset, 470, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, DT_Description_Title_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "DesignTab Summary",
                    _BodyFontBold10, new XSolidBrush(titleColor), DT_Description_Title_rect, XStringFormats.TopLeft);

                // The DesignTab list box begins 15 points below its title, at y 460. It is nine
                // body lines of Size + 3 each in height.
                XRect DT_Description_Rect = new XRect(xcoord, drawLineOffset + firstheight, 470, (_BodyFont10.Size + 3) * 9);
                graphics.DrawRectangle(_ContentBackColor, DT_Description_Rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(DTNames, _BodyFont10, new XSolidBrush(titleColor), DT_Description_Rect, XStringFormats.TopLeft);

                // Stepping down 135 places the parts title at 580, below the design box.
                drawLineOffset += 135;
                titleColor = new XColor()
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect Part_Description_Title_rect = new XRect(xcoord, drawLineOffset, 470, _BodyFont10.Size + 3);
                graphics.DrawRectangle(XBrushes.Transparent, Part_Description_Title_rect);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(
                    "Parts / Charges Summary",
                    _BodyFontBold10, new XSolidBrush(titleColor), Part_Description_Title_rect, XStringFormats.TopLeft);

                // The parts box sits at y 595 and is six body lines tall. Its comma-separated
                // names wrap inside it.
                XRect Part_Description_Rect = new XRect(xcoord, drawLineOffset + firstheight, 470, (_BodyFont10.Size + 3) * 6);
                graphics.DrawRectangle(_ContentBackColor, Part_Description_Rect);
                tf.Alignment = XParagraphAlignment.Center;

                if (partNames == string.Empty) partNames = "None";
                tf.DrawString(partNames, _BodyFont10, new XSolidBrush(titleColor), Part_Description_Rect, XStringFormats.TopLeft);


                // This divider is at 280 + 5 + 150 + 5 + 240 = 680, below both summary boxes.
                var partdtlineoffset = del_notes_offset + 5 + section_first_height + 5 + 240;
                graphics.DrawLine(_BreakLineColor, 10, partdtlineoffset, 600, partdtlineoffset);



                // End of Parts Summary Section
                // Comment/Total Section


                if (FreightReq.FQNumber != string.Empty || (totalPartCalc > 0 || totalDTcalc > 0))
                {
                    // total title height
                    double totaltitleheight = 72;
                    // The totals block appears for any quote, and for a request only when either
                    // retail total is positive. A request with both totals at 0 goes straight to
                    // the footer. totaltitlewidth works as the block's left margin: each column x
                    // is a width constant plus 130.
                    double totaltitlewidth = 130;
                    // comment_title_y = 280 + 5 + 150 + 5 + 10 + 240 = 690, ten points below the
                    // 680 divider. Column heads sit at 690, the Retail captions at 705, the values
                    // at 720 and the grand total at 740.
                    double comment_title_y = del_notes_offset + 5 + section_first_height + 5 + line_left + 240;

                    XColor lightgrey = new XColor()
                    {
                        A = 255,
                        R = 235,
                        G = 235,
                        B = 235
                    };

                    XColor fontColor = new XColor()
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };

                    Int32 startwidth = 0;
                    Int32 nextwidth = 85;
                    Int32 nextnextwidth = 180;
                    Int32 thirdwidth = 265;
                    Int32 fourthwidth = 360;

                    // Column heads are DesignTabs at x 130 to 210 and Parts / Charges at x 310 to
                    // 475. For quotes only, Freight sits at x 490 to 580.
                    XRect DesignTab_Name_Title_rect = new XRect(startwidth + totaltitlewidth, (0 + comment_title_y), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(_ContentBackColor, DesignTab_Name_Title_rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(
                        "DesignTabs",
                        _BodyFontBold10, new XSolidBrush(fontColor), DesignTab_Name_Title_rect, XStringFormats.TopLeft);

                    XFont titleboldcomment = new XFont("Arial", 12, XFontStyleEx.Bold);
                    XRect Part_Name_Title_rect = new XRect(nextnextwidth + totaltitlewidth, (0 + comment_title_y), 165, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(_ContentBackColor, Part_Name_Title_rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(
                        "Parts / Charges",
                        _BodyFontBold10, new XSolidBrush(fontColor), Part_Name_Title_rect, XStringFormats.TopLeft);

                    // The Freight heading and its value exist only for quotes, which matches the
                    // title choice at the top.
                    if (FreightReq.FQNumber != string.Empty)
                    {
                        XFont titlebold = new XFont("Arial", 12, XFontStyleEx.Bold);
                        XRect freight_Name_Title_rect = new XRect(fourthwidth + totaltitlewidth, (0 + comment_title_y), 90, _BodyFont10.Size + 3);
                        graphics.DrawRectangle(_ContentBackColor, freight_Name_Title_rect);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString(
                            "Freight",
                            _BodyFontBold10, new XSolidBrush(fontColor), freight_Name_Title_rect, XStringFormats.TopLeft);
                    }

                    XRect DT_Title_Rect = new XRect(startwidth + totaltitlewidth, (15 + comment_title_y), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(XBrushes.Transparent, DT_Title_Rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(
                        "Retail",
                        _BodyFont10, new XSolidBrush(fontColor), DT_Title_Rect, XStringFormats.TopLeft);

                    XRect Part_Title_Rect = new XRect(nextnextwidth + totaltitlewidth, (15 + comment_title_y), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(XBrushes.Transparent, Part_Title_Rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(
                        "Retail",
                        _BodyFont10, new XSolidBrush(fontColor), Part_Title_Rect, XStringFormats.TopLeft);

                    // The value row shows the two sums built in the loops above, already formatted
                    // as currency text.
                    XRect DT_Value_Rect = new XRect(startwidth + totaltitlewidth, (30 + comment_title_y), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(_ContentBackColor, DT_Value_Rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(
                        totaldtcalc,
                        _BodyFont10, new XSolidBrush(fontColor), DT_Value_Rect, XStringFormats.TopLeft);

                    XRect Part_Value_Rect = new XRect(nextnextwidth + totaltitlewidth, (30 + comment_title_y), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(_ContentBackColor, Part_Value_Rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(
                        totalpartcalc,
                        _BodyFont10, new XSolidBrush(fontColor), Part_Value_Rect, XStringFormats.TopLeft);



                    if (FreightReq.FQNumber != string.Empty)
                    {
                        XRect freight_Value_Rect = new XRect(fourthwidth + totaltitlewidth, (30 + comment_title_y), 90, _BodyFont10.Size + 3);
                        graphics.DrawRectangle(_ContentBackColor, freight_Value_Rect);
                        tf.Alignment = XParagraphAlignment.Center;
                        // Zero freight prints as "Call" instead of an amount. Any nonzero value,
                        // negative included, is formatted as currency.
                        string freightstring = "Call";
                        if (freighttotal != 0)
                            freightstring = StringHelper.Numbers.ConvertToCurrencyText(freighttotal);
                        tf.DrawString(
                            freightstring,
                            _BodyFontBold10, new XSolidBrush(fontColor), freight_Value_Rect, XStringFormats.TopLeft);
                    }

                    // The Total Retail label sits at x 130, and its value at 85 + 130 = 215.
                    XRect DT_Total_Title_Rect = new XRect(startwidth + totaltitlewidth, (50 + comment_title_y), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(XBrushes.Transparent, DT_Total_Title_Rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(
                        "Total Retail",
                        _BodyFontBold10, XBrushes.Black, DT_Total_Title_Rect, XStringFormats.TopLeft);

                    XRect Part_Total_Title_Rect = new XRect(nextwidth + totaltitlewidth, (50 + comment_title_y), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(_ContentBackColor, Part_Total_Title_Rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    // The grand total adds only the parts and design sums, and freighttotal is not
                    // part of it. For example, parts 50 and design 1200 print 1250 whatever the
                    // freight.
                    tf.DrawString(
                        StringHelper.Numbers.ConvertToCurrencyText(totalPartCalc + totalDTcalc),
                        _BodyFont10, XBrushes.Black, Part_Total_Title_Rect, XStringFormats.TopLeft);
                }





                // End of Summary




                //End of Comment/Total Section


                double blankYOffset = requestLineOffset + 110;

                XFont sizefont = new XFont("Verdana", 10, XFontStyleEx.Regular);

                // Center alignment places the footer horizontally, and Far line alignment puts the
                // text at the bottom edge of the box it is drawn in.
                XStringFormat format = new XStringFormat();
                format.Alignment = XStringAlignment.Center;
                format.LineAlignment = XLineAlignment.Far;

                // Requests always report one page. For quotes, the count comes from
                // GetLegacyTotalPagesForFR with _SlotsPerPage, the record and the freight total.
                int numpages = 1;
                if (FreightReq.FQNumber != string.Empty)
                    numpages = GetLegacyTotalPagesForFR(_SlotsPerPage, FreightReq, freighttotal);

                // The page box is shrunk by 10 points at the top and the bottom, so the
                // bottom-aligned footer sits 10 points above the lower edge of the page.
                XRect box = page.MediaBox.ToXRect();
                box.Inflate(0, -10);

                // The footer reads, for example, "Main St Project - Page 1 of 3".
                graphics.DrawString(
                    string.Format("{0} - Page 1 of {1}", FreightReq.ProjectName, numpages), _BodyFont10, XBrushes.Black, box, format);

                // The caller receives the finished page, which is already part of the document
                // passed in.
                return page;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); throw; }
        }
    }
}
