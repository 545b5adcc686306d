/*
 * Draws the first page of a legacy submittal (or backorder, goodwill or warranty) confirmation PDF
 * for one purchase, using PdfSharp. The method adds a page to the caller's document and draws onto
 * it. It draws the logo and a title chosen from the purchase's GoodwillWarranty value and any
 * "[B/O]" marker in its project number. It then lays out label/value boxes in horizontal bands
 * divided by rules: project details, company contacts, ship-to, install-to, general notes, price
 * totals and a disclaimer, ending with a "Page 1 of N" footer. All positions are absolute point
 * coordinates built from local constants, so moving one band means moving every band below it by
 * hand. Fonts, the logo path, the line pen and the slots-per-page count come from static members
 * shared with the rest of the partial class, and two of its brush fields are overwritten here.
 */
using System;

using System.Linq;
using System.Net.Mail;
using MailKit.Net.Smtp;
using MimeKit;
using Renci.SshNet;
using System.Windows;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Drawing.Layout;
using static PurchaseManager.Utilities.Utilities;
using System.Security.Cryptography;
using System.Windows.Ink;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        //--------------------------------------- Legacy for Submittal Confirmations -------------------------

        private static PdfPage CreateLegacySubmittalConfirmation_Pg1(PdfDocument document, PurchasesExt purchase, bool showPurchaseID)

        {
            // The page joins the document before drawing starts, so if anything below throws, the
            // document still holds this partly drawn page when the exception reaches the caller.
            PdfPage page = document.AddPage();
            try
            {
                // Every shape and line on the page goes through this one graphics object, and the
                // text formatter below wraps strings onto it.
                XGraphics graphics = XGraphics.FromPdfPage(page);
                // XTextFormatter wraps text to the width of each rectangle it is given. PdfSharp's
                // formatter only accepts a top-left string format, which is why every DrawString
                // call below passes XStringFormats.TopLeft and sets centring through tf.Alignment
                // instead.
                XTextFormatter tf = new XTextFormatter(graphics);

                // Backgrounds
                XBrush tBackColor = XBrushes.Transparent;
                // The gray brush kept here in a local fills every value box. Label boxes use the
                // transparent brush, so labels appear as bare text and values sit on shaded boxes.
                XBrush fieldBackColor = new XSolidBrush(XLightGray);
                // These assignments overwrite static fields of the partial class, so any other
                // method that reads them afterwards sees a transparent field brush and a gray
                // content brush. The title boxes below use this transparent field brush, so the
                // title has no background.
                _FieldBackColor = XBrushes.Transparent;
                _ContentBackColor = new XSolidBrush(XLightGray);

                #region Document Info and Icon
                //--------- Document Info ---------
                double fixX = 360d;

                // Logo
                XImage logo = XImage.FromFile(_LogoPath);
                // Converts the logo's pixel size to points at 72 per inch. For example, a
                // 300-pixel-wide image at 150 dpi becomes 300 * 72 / 150 = 144 points, so the logo
                // prints at its natural physical size.
                double fillWidth = logo.PixelWidth * 72 / logo.HorizontalResolution;
                double fillHeight = (double)logo.PixelHeight * 72 / logo.HorizontalResolution;
                // The logo's top-left corner is 10 points in from the top-left of the page. Its
                // height is not checked against the title band, so a tall image would run under
                // the fields that start near y = 45.
                graphics.DrawImage(logo, 10, 10, fillWidth, fillHeight);
                #endregion


                // Header 
                if (purchase.GoodwillWarranty.ToUpper() == "GOODWILL")
                {
                    // The box's x offset differs per title (522 here, 466 for warranty, 402 for
                    // submittal, 395 for backorder), while the width stays 241. Shorter titles are
                    // pushed further right so that their centred text ends up near the right edge.
                    XRect rc = new XRect(fixX + 42 + 120, 10d, 241d, _TitleFont18.Size + 3d);
                    graphics.DrawRectangle(_FieldBackColor, rc);
                    // The formatter keeps its alignment between calls, so each block sets it again
                    // before drawing. A block that skipped this would inherit whatever the
                    // previous block left.
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Goodwill", _TitleFont18, XBrushes.Black, rc, XStringFormats.TopLeft);
                }
                else if (purchase.GoodwillWarranty.ToUpper() == "WARRANTY CLAIM")
                {
                    // Any GoodwillWarranty value other than these two words (case-insensitive)
                    // falls through to the submittal/backorder branch below, including an empty
                    // string.
                    XRect rc = new XRect(fixX + 42 + 64, 10d, 241d, _TitleFont18.Size + 3d);
                    graphics.DrawRectangle(_FieldBackColor, rc);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Warranty Claim", _TitleFont18, XBrushes.Black, rc, XStringFormats.TopLeft);
                }
                else
                {
                    // The "[B/O]" marker in the project number selects the backorder title here.
                    // It also suppresses the whole totals block further down. A null ProjectNumber
                    // or GoodwillWarranty throws, and the catch below logs the error and passes it
                    // on to the caller.
                    if (!(purchase.ProjectNumber.Contains("[B/O]")))
                    {
                        // Submittal title at x = 360 + 42 = 402. The backorder box below starts 7
                        // points further left because its text is longer.
                        XRect rc = new XRect(fixX + 42, 10d, 241d, _TitleFont18.Size + 3d);
                        graphics.DrawRectangle(_FieldBackColor, rc);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Submittal Confirmation", _TitleFont18, XBrushes.Black, rc, XStringFormats.TopLeft);
                    }
                    else
                    {
                        XRect rc = new XRect(fixX + 35, 10d, 241d, _TitleFont18.Size + 3d);
                        graphics.DrawRectangle(_FieldBackColor, rc);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Backorder Confirmation", _TitleFont18, XBrushes.Black, rc, XStringFormats.TopLeft);
                    }
                }

                #region Date and Purchase ID fields


                // Create date portion
                double RHx = fixX + 85;
                // RHx is 445, so the "Date:" label sits at x 505 and the value box at x 545, 45
                // points from the top, just under the title.
                XRect dateText = new XRect(RHx + 60, 45d, 35d, _BodyFont10.Size + 3d);
                graphics.DrawRectangle(tBackColor, dateText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Date:", _BodyFontBold10, XBrushes.Black, dateText, XStringFormats.TopLeft);

                XRect date = new XRect(RHx + 100, 45d, 55d, _BodyFont10.Size + 3d);
                graphics.DrawRectangle(fieldBackColor, date);
                tf.Alignment = XParagraphAlignment.Center;
                // The server clock is queried on every call, even when the purchase already
                // carries a date and the result goes unused.
                DateTime sqlTimeDate = GALMELIN_Operations.GetSQLServerTime();
                // An empty Date falls back to the server's current date in the short date format
                // of the running culture, so the printed format can differ from a stored date
                // string.
                string distDate = purchase.Date != string.Empty ? purchase.Date : sqlTimeDate.ToShortDateString();
                tf.DrawString(distDate, _BodyFont10, XBrushes.Black, date, XStringFormats.TopLeft);



                // Create purchase ID portion
                if (showPurchaseID)
                {
                    // With the extra delta at 0, the Purchase ID row lands at y = 115 + 0 * 2 + 20
                    // = 135. That puts it in the right-hand column between the Project # row (y
                    // 130) and the PO row (y 150).
                    double initYpos = 115;
                    double idExtraLineBreakDelta = 0;
                    double idStandardLineBreakDelta = 20;

                    // The label spans x 265 to 370 and the value x 375 to 600, the same right-hand
                    // columns that the Promotion and Purchasing Contract rows use below.
                    XRect purchaseIdText = new XRect(265, initYpos + idExtraLineBreakDelta * 2 + idStandardLineBreakDelta, 105, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, purchaseIdText);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Purchase ID", _BodyFontBold10, XBrushes.Black, purchaseIdText, XStringFormats.TopLeft);

                    XRect purchaseId = new XRect(375, initYpos + idExtraLineBreakDelta * 2 + idStandardLineBreakDelta, 225, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, purchaseId);
                    tf.Alignment = XParagraphAlignment.Center;
                    // The ID is drawn only when the caller passes showPurchaseID, and the rows
                    // below do not move to fill the gap when it is hidden.
                    tf.DrawString(purchase.PurchaseID, _BodyFont10, XBrushes.Black, purchaseId, XStringFormats.TopLeft);
                }


                #endregion

                



                #region Project Name 

                // Only the project name and the first divider use this value of 100. The next
                // region resets yLoc to 110 before laying out its rows.
                double yLoc = 100;

                // Project Name 
                XRect projectNameText = new XRect(10, yLoc, 425, _HeadingFont16.Size + 3);
                graphics.DrawRectangle(tBackColor, projectNameText);
                tf.Alignment = XParagraphAlignment.Center;
                // The project name is centred in a 425-point box at y 100 and wraps if it is
                // longer than that. The rule below it sits at y 120.
                tf.DrawString(purchase.ProjectName, _HeadingFont16, XBrushes.Black, projectNameText, XStringFormats.TopLeft);




                // Divider line 
                graphics.DrawLine(_BreakLineColor, 10, yLoc + 20, 600, yLoc + 20);



                #endregion

                #region Project/PO Number, Promotion, Estimated Ship Date, Purchasing Contract 

                // From here on each row's top is yLoc + standardLineBreakDelta * n +
                // extraLineBreakDelta. With these values Project # lands at y 130, PO at 150, and
                // Estimated Ship Date and Purchasing Contract at 170.
                yLoc = 110;
                double standardLineBreakDelta = 20;
                double extraLineBreakDelta = 0;

                // Project Number 
                XRect jobNumberText = new XRect(10, yLoc + standardLineBreakDelta + extraLineBreakDelta, 135, _BodyFont10.Size + 3);
                // Label boxes are filled with the transparent brush, so only the bold text shows.
                // The value box beside it uses the gray fieldBackColor.
                graphics.DrawRectangle(tBackColor, jobNumberText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Project #", _BodyFontBold10, XBrushes.Black, jobNumberText, XStringFormats.TopLeft);

                // Value boxes in the left column start at x 150, 5 points after the 135-wide label
                // column that starts at x 10.
                XRect jobNumber = new XRect(150, yLoc + standardLineBreakDelta + extraLineBreakDelta, 110, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, jobNumber);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.ProjectNumber, _BodyFont10, XBrushes.Black, jobNumber, XStringFormats.TopLeft);




                // PO# 
                extraLineBreakDelta = 20;

                // Setting extraLineBreakDelta to 20 just above moves this row and every later row
                // in this region down by one line. The estimated-ship-date row adds both deltas
                // again and lands at 170.
                XRect poText = new XRect(10, yLoc + standardLineBreakDelta + extraLineBreakDelta, 135, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, poText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("PO #", _BodyFontBold10, XBrushes.Black, poText, XStringFormats.TopLeft);

                XRect po = new XRect(150, yLoc + standardLineBreakDelta + extraLineBreakDelta, 110, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, po);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.ProjectPONum, _BodyFont10, XBrushes.Black, po, XStringFormats.TopLeft);


                // Last Column 

                if (purchase.PromoBoxChecked && purchase.PromoBoxSelection != string.Empty) // If user entered a promo, include. If not, skip line entirely. 
                {
                    // The promotion shares the PO row (y 150) in the right column. When it is
                    // skipped, that slot is left blank rather than reused.
                    XRect promoText = new XRect(265, yLoc + standardLineBreakDelta + extraLineBreakDelta, 105, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, promoText);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Promotion", _BodyFontBold10, XBrushes.Black, promoText, XStringFormats.TopLeft);

                    XRect promo = new XRect(375, yLoc + standardLineBreakDelta + extraLineBreakDelta, 225, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, promo);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(purchase.PromoBoxSelection, _BodyFont10, XBrushes.Black, promo, XStringFormats.TopLeft);
                }



                // Estimated Ship Date 
                XRect estShipDateText = new XRect(10, yLoc + standardLineBreakDelta * 2 + extraLineBreakDelta, 135, _BodyFont10.Size + 3);
                // The asterisk on this label points to the footer disclaimer printed at the bottom
                // of the page.
                graphics.DrawRectangle(tBackColor, estShipDateText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Estimated Ship Date *", _BodyFontBold10, XBrushes.Black, estShipDateText, XStringFormats.TopLeft);

                XRect estShipDate = new XRect(150, yLoc + standardLineBreakDelta * 2 + extraLineBreakDelta, 110, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, estShipDate);
                tf.Alignment = XParagraphAlignment.Center;
                // The ship date shown has three candidates in increasing priority: the project
                // estimate, then a backorder's adjusted date, then a requested hold date. The
                // checks below apply them in that order.
                string showEstShipDate = purchase.ProjectEstShipDate;

                // The literal "1/1/1900 12:00:00 AM" is compared as a string and treated as "no
                // date". A date stored in any other text form of that value would not match and
                // would be printed.
                if (purchase.IsBackorder && purchase.AdjShipDate != string.Empty && purchase.AdjShipDate != "1/1/1900 12:00:00 AM") // Legacy (prior to August 2018 for supply chain created) backorder purchases 
                {
                    showEstShipDate = purchase.AdjShipDate;
                }

                // This stays empty unless a hold date is used. The footer reads it later and
                // appends the reminder only when it is non-empty.
                string holdShipReminder = string.Empty;
                if (purchase.HoldToDate != string.Empty && purchase.HoldToDate != "1/1/1900 12:00:00 AM") // No data is the default 
                {
                    // Because this check runs after the backorder check, a real hold date replaces
                    // an adjusted backorder date whenever both are set.
                    showEstShipDate = purchase.HoldToDate; // Will override backorder date if present has both.                 

                    holdShipReminder = string.Format("The estimated ship date has been modified to reflect the ship date you requested.");
                }

                // The date text is printed as stored, with no reformatting. A value like
                // "3/15/2024 12:00:00 AM" would print with its time part.
                tf.DrawString(showEstShipDate, _BodyFont10, XBrushes.Black, estShipDate, XStringFormats.TopLeft);




                // Purchasing Contract 
                XRect purContText = new XRect(265, yLoc + standardLineBreakDelta * 2 + extraLineBreakDelta, 105, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, purContText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Purchasing Contract", _BodyFontBold10, XBrushes.Black, purContText, XStringFormats.TopLeft);

                XRect purCont = new XRect(375, yLoc + standardLineBreakDelta * 2 + extraLineBreakDelta, 225, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, purCont);
                tf.Alignment = XParagraphAlignment.Center;
                // ProjectContract is printed as stored and wraps within the 225-point box if it is
                // long.
                string purchContract = purchase.ProjectContract;
                tf.DrawString(purchContract, _BodyFont10, XBrushes.Black, purCont, XStringFormats.TopLeft);



                // Divider line 
                double dividerLineLoc = yLoc + standardLineBreakDelta + extraLineBreakDelta + 40;

                // With yLoc 110 and both deltas at 20, this rule sits at y 190, 7 points below the
                // 13-point-high ship-date row that starts at 170.
                graphics.DrawLine(_BreakLineColor, 10, dividerLineLoc, 600, dividerLineLoc);

                #endregion

                #region Company Name, Contact Name, Contact Phone, Contact Fax 

                // This region bases its positions on yLoc (110) rather than on the divider above.
                // The 88 offset puts Company Name at y 198 and Contact Name at y 218.
                double extraYSpace = yLoc;
                double standardSpaceLineBreak = 20;
                // Changing yLoc earlier would shift this block too, because extraYSpace is copied
                // from it rather than fixed.
                double extraSpaceLineBreak = 88;

                // The company and contact values are 180 wide (x 150 to 330), which leaves room
                // for the phone and fax columns starting at x 335.
                XRect compNameText = new XRect(10, (extraYSpace + extraSpaceLineBreak), 135, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, compNameText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Company Name", _BodyFontBold10, XBrushes.Black, compNameText, XStringFormats.TopLeft);

                XRect compName = new XRect(150, (extraYSpace + extraSpaceLineBreak), 180, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, compName);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.CompanyName, _BodyFont10, XBrushes.Black, compName, XStringFormats.TopLeft);





                // This is the second row of the contact block, one standard line (20) below the
                // company name.
                XRect contNameText = new XRect(10, (extraYSpace + extraSpaceLineBreak + standardSpaceLineBreak), 135, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, contNameText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Contact Name", _BodyFontBold10, XBrushes.Black, contNameText, XStringFormats.TopLeft);

                XRect contName = new XRect(150, (extraYSpace + extraSpaceLineBreak + standardSpaceLineBreak), 180, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, contName);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.ContactName, _BodyFont10, XBrushes.Black, contName, XStringFormats.TopLeft);





                // Phone sits on the company row and fax on the contact row. The right-hand pair is
                // 80 wide for the label at x 335 and 100 wide for the value at x 420.
                XRect contPhoneText = new XRect(335, (extraYSpace + extraSpaceLineBreak), 80, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, contPhoneText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Contact Phone", _BodyFontBold10, XBrushes.Black, contPhoneText, XStringFormats.TopLeft);

                XRect contPhone = new XRect(420, (extraYSpace + extraSpaceLineBreak), 100, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, contPhone);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.ContactPhone, _BodyFont10, XBrushes.Black, contPhone, XStringFormats.TopLeft);





                XRect contFaxText = new XRect(335, (extraYSpace + extraSpaceLineBreak + standardSpaceLineBreak), 80, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, contFaxText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Contact Fax", _BodyFontBold10, XBrushes.Black, contFaxText, XStringFormats.TopLeft);

                XRect contFax = new XRect(420, (extraYSpace + extraSpaceLineBreak + standardSpaceLineBreak), 100, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, contFax);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.ContactFax, _BodyFont10, XBrushes.Black, contFax, XStringFormats.TopLeft);



                // Divider line 
                double dividerLineLoc2 = (extraYSpace + extraSpaceLineBreak + standardSpaceLineBreak + 20);

                // This rule sits at 110 + 88 + 20 + 20 = 238.
                graphics.DrawLine(_BreakLineColor, 10, dividerLineLoc2, 600, dividerLineLoc2);

                #endregion

                #region Ship To Sections (location, address, contact and notes)

                // The ship-to base becomes 140, and with the 105 offset below its first row lands
                // at y 245, then 265, 285 and 305 for the City, contact and notes rows.
                extraYSpace = yLoc + 30;
                // The same variable is reassigned to 260 for the install block. Any code added
                // between the two regions that reads it would get the ship-to value.
                double extraYSpace_Address = 105;

                // The location name and street address share the first row. Address2 is not drawn
                // in this row.
                XRect delLocNameText = new XRect(10, (extraYSpace + extraYSpace_Address), 135, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, delLocNameText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Ship To Location Name", _BodyFontBold10, XBrushes.Black, delLocNameText, XStringFormats.TopLeft);

                XRect delLocName = new XRect(150, (extraYSpace + extraYSpace_Address), 160, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, delLocName);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.DeliveryData.DeliveryName, _BodyFont10, XBrushes.Black, delLocName, XStringFormats.TopLeft);




                // The address label is only 50 wide (x 315 to 365) so that the value box can span
                // x 370 to 600.
                XRect delAddressText = new XRect(315, (extraYSpace + extraYSpace_Address), 50, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, delAddressText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Address", _BodyFontBold10, XBrushes.Black, delAddressText, XStringFormats.TopLeft);

                XRect delAddress = new XRect(370, (extraYSpace + extraYSpace_Address), 230, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, delAddress);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.DeliveryData.DeliveryAddress1, _BodyFont10, XBrushes.Black, delAddress, XStringFormats.TopLeft);





                // The City, State, Zip and Country row is indented to start at x 150 and has no
                // left-hand label, so it reads as a continuation of the address row above.
                XRect delCityText = new XRect(150, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak), 25, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, delCityText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("City", _BodyFontBold10, XBrushes.Black, delCityText, XStringFormats.TopLeft);

                XRect delCity = new XRect(180, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak), 130, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, delCity);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.DeliveryData.DeliveryCity, _BodyFont10, XBrushes.Black, delCity, XStringFormats.TopLeft);




                XRect delStateText = new XRect(315, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak), 30, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, delStateText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("State", _BodyFontBold10, XBrushes.Black, delStateText, XStringFormats.TopLeft);

                XRect delState = new XRect(350, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak), 20, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, delState);
                tf.Alignment = XParagraphAlignment.Center;
                // Values longer than two characters are replaced by the abbreviation the helper
                // returns for them, so a full state name fits the 20-point-wide box. Values of two
                // characters or fewer print as given, and a null state throws at the Length check.
                string delStateToFill = purchase.DeliveryData.DeliveryState;
                // The check uses length only, so a three-letter code also goes through the lookup.
                if (delStateToFill.Length > 2)
                    delStateToFill = Utilities.GetAbbrevForState(delStateToFill);
                tf.DrawString(delStateToFill, _BodyFont10, XBrushes.Black, delState, XStringFormats.TopLeft);

                




                XRect delZipText = new XRect(375, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak), 20, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, delZipText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Zip", _BodyFontBold10, XBrushes.Black, delZipText, XStringFormats.TopLeft);

                XRect delZip = new XRect(400, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak), 60, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, delZip);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.DeliveryData.DeliveryZip, _BodyFont10, XBrushes.Black, delZip, XStringFormats.TopLeft);




                XRect delCountryText = new XRect(465, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak), 45, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, delCountryText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Country", _BodyFontBold10, XBrushes.Black, delCountryText, XStringFormats.TopLeft);

                XRect delCountry = new XRect(515, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak), 85, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, delCountry);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.DeliveryData.DeliveryCountry, _BodyFont10, XBrushes.Black, delCountry, XStringFormats.TopLeft);





                XRect delContText = new XRect(10, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 2), 135, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, delContText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Ship To Contact Name", _BodyFontBold10, XBrushes.Black, delContText, XStringFormats.TopLeft);

                XRect delCont = new XRect(150, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 2), 160, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, delCont);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.DeliveryData.DeliveryContactName, _BodyFont10, XBrushes.Black, delCont, XStringFormats.TopLeft);






                XRect delContPhText = new XRect(315, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 2), 80, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, delContPhText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Contact Phone", _BodyFontBold10, XBrushes.Black, delContPhText, XStringFormats.TopLeft);

                XRect delContPh = new XRect(400, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 2), 75, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, delContPh);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.DeliveryData.DeliveryContactPhone, _BodyFont10, XBrushes.Black, delContPh, XStringFormats.TopLeft);





                #region Check if Maint Kit Checked

                // This flag decides whether the notes row is split to make room for a
                // maintenance-kit address box.
                bool checkMaintKitSkip = false;
                // A null Parts collection throws here, and the catch at the end logs and rethrows
                // the error.
                foreach (PurchasesPartsExt part in purchase.Parts)
                {
                    // The match is exact and case-sensitive on the part number. The loop stops at
                    // the first match, since one part is enough to switch the layout.
                    if (part.PartNumber == "MaintKitShip")
                    {
                        checkMaintKitSkip = true;
                        break;
                    }
                }

                #endregion

                #region Ship To Notes and Maint Kit Address 

                // Both branches draw the notes at the same y (305) and 100 points tall. Only the
                // width differs: 325 here so the kit box fits at x 480, and 450 in the else
                // branch.
                if (checkMaintKitSkip)
                {
                    XRect delNotestext = new XRect(10, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 3), 135, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, delNotestext);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Ship To Notes", _BodyFontBold10, XBrushes.Black, delNotestext, XStringFormats.TopLeft);

                    // Notes use the smaller 8-point font and wrap inside the 100-point-tall box.
                    XRect delNotes = new XRect(150, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 3), 325, 100);
                    graphics.DrawRectangle(fieldBackColor, delNotes);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(purchase.DeliveryData.DeliveryNotes, _BodyFont8, XBrushes.Black, delNotes, XStringFormats.TopLeft);

                    // The kit address box is 120 wide, from x 480 to the 600 margin, and lines up
                    // with the notes box vertically.
                    XRect maintKitAddresss = new XRect(480, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 3), 120, 100);
                    graphics.DrawRectangle(fieldBackColor, maintKitAddresss);
                    tf.Alignment = XParagraphAlignment.Center;
                    // This builds an address block of name, Address1, Address2, "City,State,Zip"
                    // and "Contact Phone" over five lines. string.Format turns null arguments into
                    // empty text, so missing fields leave only their separators.
                    string concatMaintKitAddress = string.Format("{0}\n{1}\n{2}\n{3},{4},{5}\n{6} {7}", purchase.DeliveryData.MKDeliveryName, purchase.DeliveryData.MKDeliveryAddress1, purchase.DeliveryData.MKDeliveryAddress2, purchase.DeliveryData.MKDeliveryCity, purchase.DeliveryData.MKDeliveryState, purchase.DeliveryData.MKDeliveryZip, purchase.DeliveryData.MKDeliveryContactName, purchase.DeliveryData.MKDeliveryContactPhone);
                    // When all eight kit fields are empty or null, the result is exactly these
                    // separators, and the box is left blank instead. If any single field is
                    // filled, the separators print along with it.
                    if (concatMaintKitAddress == string.Format("\n\n\n,,\n ")) // legacy no data
                        concatMaintKitAddress = string.Empty;
                    tf.DrawString(concatMaintKitAddress, _BodyFont8, XBrushes.Black, maintKitAddresss, XStringFormats.TopLeft);


                    // The kit label is drawn one row above its box, at y 285. That is the ship-to
                    // contact row, where the contact phone value ends at x 475, 5 points before
                    // this label starts.
                    XRect maintKitAddresssText = new XRect(480, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 2), 120, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, maintKitAddresssText);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Maintenance Kit Address", _BodyFontBold10, XBrushes.Black, maintKitAddresssText, XStringFormats.TopLeft);
                }
                else
                {
                    // Without a maintenance-kit part, the notes take the full width to the right
                    // margin.
                    XRect delNotestext = new XRect(10, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 3), 135, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, delNotestext);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Ship To Notes", _BodyFontBold10, XBrushes.Black, delNotestext, XStringFormats.TopLeft);

                    // This box is the same height as the kit branch's notes box, so the divider
                    // position below works for both branches.
                    XRect delNotes = new XRect(150, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 3), 450, 100);
                    graphics.DrawRectangle(fieldBackColor, delNotes);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(purchase.DeliveryData.DeliveryNotes, _BodyFont8, XBrushes.Black, delNotes, XStringFormats.TopLeft);
                }


                #endregion

                // Divider line 
                double dividerLineLoc3 = (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 3 + 100 + 7);

                // This rule sits at 140 + 105 + 60 + 100 + 7 = 412, just below the 100-point-tall
                // notes box, which ends at 405.
                graphics.DrawLine(_BreakLineColor, 10, dividerLineLoc3, 600, dividerLineLoc3);

                #endregion

                #region Install To Sections (location, address, contact)

                // This adds to the ship-to value of 140, giving 145, and the general-notes region
                // later reads that same 145. The install block therefore depends on the ship-to
                // region running first.
                extraYSpace = extraYSpace + 5;
                // With base 145, offset 260 and the 15 below, the install rows land at y 420, 440
                // and 460.
                extraYSpace_Address = 260;
                // The extra 15 points clear the 100-point-tall ship-to notes box and its divider
                // at 412.
                double extraYSpaceInstallOffset = 15; //to compensate for above box

                // The install section repeats the ship-to layout column for column, so the two
                // blocks line up vertically.
                XRect instLocNameText = new XRect(10, (extraYSpace + extraYSpace_Address) + extraYSpaceInstallOffset, 135, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, instLocNameText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Install Location Name", _BodyFontBold10, XBrushes.Black, instLocNameText, XStringFormats.TopLeft);

                XRect instLocName = new XRect(150, (extraYSpace + extraYSpace_Address) + extraYSpaceInstallOffset, 160, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, instLocName);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.InstallData.InstallName, _BodyFont10, XBrushes.Black, instLocName, XStringFormats.TopLeft);




                XRect instAddressText = new XRect(315, (extraYSpace + extraYSpace_Address) + extraYSpaceInstallOffset, 50, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, instAddressText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Address", _BodyFontBold10, XBrushes.Black, instAddressText, XStringFormats.TopLeft);

                XRect instAddress = new XRect(370, (extraYSpace + extraYSpace_Address) + extraYSpaceInstallOffset, 230, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, instAddress);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.InstallData.InstallAddress1, _BodyFont10, XBrushes.Black, instAddress, XStringFormats.TopLeft);





                XRect installCityText = new XRect(150, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak) + extraYSpaceInstallOffset, 25, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, installCityText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("City", _BodyFontBold10, XBrushes.Black, installCityText, XStringFormats.TopLeft);

                XRect installCity = new XRect(180, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak) + extraYSpaceInstallOffset, 130, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, installCity);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.InstallData.InstallCity, _BodyFont10, XBrushes.Black, installCity, XStringFormats.TopLeft);




                XRect installStateText = new XRect(315, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak) + extraYSpaceInstallOffset, 30, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, installStateText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("State", _BodyFontBold10, XBrushes.Black, installStateText, XStringFormats.TopLeft);

                XRect installState = new XRect(350, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak) + extraYSpaceInstallOffset, 20, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, installState);
                tf.Alignment = XParagraphAlignment.Center;
                // This uses the same abbreviation rule as the ship-to state: only values longer
                // than two characters are looked up, and a null value throws.
                string installStateToFill = purchase.InstallData.InstallState;
                if (installStateToFill.Length > 2)
                    installStateToFill = Utilities.GetAbbrevForState(installStateToFill);
                tf.DrawString(installStateToFill, _BodyFont10, XBrushes.Black, installState, XStringFormats.TopLeft);




                XRect installZipText = new XRect(375, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak) + extraYSpaceInstallOffset, 20, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, installZipText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Zip", _BodyFontBold10, XBrushes.Black, installZipText, XStringFormats.TopLeft);

                XRect installZip = new XRect(400, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak) + extraYSpaceInstallOffset, 60, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, installZip);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.InstallData.InstallZip, _BodyFont10, XBrushes.Black, installZip, XStringFormats.TopLeft);




                XRect instCountryText = new XRect(465, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak) + extraYSpaceInstallOffset, 45, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, instCountryText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Country", _BodyFontBold10, XBrushes.Black, instCountryText, XStringFormats.TopLeft);

                XRect instCountry = new XRect(515, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak) + extraYSpaceInstallOffset, 85, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, instCountry);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.InstallData.InstallCountry, _BodyFont10, XBrushes.Black, instCountry, XStringFormats.TopLeft);





                // The contact row has no maintenance-kit equivalent, so its right side ends after
                // the phone value at x 475.
                XRect instContText = new XRect(10, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 2) + extraYSpaceInstallOffset, 135, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, instContText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Install Contact Name", _BodyFontBold10, XBrushes.Black, instContText, XStringFormats.TopLeft);

                XRect instCont = new XRect(150, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 2) + extraYSpaceInstallOffset, 160, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, instCont);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.InstallData.InstallContactName, _BodyFont10, XBrushes.Black, instCont, XStringFormats.TopLeft);






                XRect instContPhText = new XRect(315, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 2) + extraYSpaceInstallOffset, 80, _BodyFont10.Size + 3);
                graphics.DrawRectangle(tBackColor, instContPhText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Install Phone", _BodyFontBold10, XBrushes.Black, instContPhText, XStringFormats.TopLeft);

                XRect instContPh = new XRect(400, (extraYSpace + extraYSpace_Address + standardSpaceLineBreak * 2) + extraYSpaceInstallOffset, 75, _BodyFont10.Size + 3);
                graphics.DrawRectangle(fieldBackColor, instContPh);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.InstallData.InstallContactPhone, _BodyFont10, XBrushes.Black, instContPh, XStringFormats.TopLeft);

                #endregion

                // Divider line 
                double dividerLineLoc4 = (extraYSpace + extraYSpace_Address + extraYSpaceInstallOffset + 60);

                // This rule sits at 145 + 260 + 15 + 60 = 480, 7 points below the install contact
                // row, which ends near 473.
                graphics.DrawLine(_BreakLineColor, 10, dividerLineLoc4, 600, dividerLineLoc4);

                #region General Notes and comment box

                // This comes out as 165 and then as secLineCoord 203. Adding the 285 below puts
                // General Notes at y 488, after the install divider at 480.
                double LHy = extraYSpace + 20;

                // secLineCoord is also the base for the totals section below, so changing it or
                // the notes box height moves the totals and footer too.
                double secLineCoord = LHy + 38;
                // This large offset is what actually places the notes. The small base values above
                // date from a layout that this offset now pushes well down the page.
                double lineSpaceResize = 285;

                // General NOTES SPACE ------------------------------------------------------------------------ //     

                // Notes section 
                XRect notesText = new XRect(10, secLineCoord + lineSpaceResize, 135, _BodyFont10.Size + 3);
                // The label is on the first line of the 113-point-tall notes box, which runs from
                // y 488 to 601.
                graphics.DrawRectangle(tBackColor, notesText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("General Notes", _BodyFontBold10, XBrushes.Black, notesText, XStringFormats.TopLeft);

                // ProjectNotes wraps inside 450 by 113 points at the 10-point body font.
                XRect notesTextContent = new XRect(150, secLineCoord + lineSpaceResize, 450, 113);
                graphics.DrawRectangle(fieldBackColor, notesTextContent);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(purchase.ProjectNotes, _BodyFont10, XBrushes.Black, notesTextContent, XStringFormats.TopLeft);



                // Divider line 
                double dividerLineLoc5 = secLineCoord + lineSpaceResize + notesTextContent.Height + 5;

                // The rule sits 5 points below the notes box, at 488 + 113 + 5 = 606.
                graphics.DrawLine(_BreakLineColor, 10, dividerLineLoc5, 600, dividerLineLoc5);
                #endregion

                #region DesignTabs section and comment box

                // The totals start at 203 + 113 + 10 + 20 + 268 = 614. Their rows then step down
                // by 15 or 20 points from there: titles 614, subtitles 629, amounts 644, grand
                // total 664 and points 684.
                double DT_YDelta = 268;
                // This reads notesTextContent.Height rather than a constant, so resizing the notes
                // box moves the totals by the same amount.
                double DT_StarterY = secLineCoord + notesTextContent.Height + 10 + 20 + DT_YDelta;
                // Every totals column is offset by 150, matching the x where value boxes start
                // elsewhere on the page. The column offsets below then place the columns at x 150,
                // 235, 330, 415 and 510.
                double dxRowOffset = 150;
                double dxColTitleOffset = 85;
                double columnOffset = 180;
                double columnOffset2 = 265;
                double columnOffset3 = 360;
                // This is opaque black built from ARGB components. A new solid brush is created
                // from it for each string, rather than sharing XBrushes.Black.
                XColor _tColorFont = new XColor { A = 255, R = 0, G = 0, B = 0 };

                #region DesignTabs and PartsTotals 

                // These aliases name the two sub-columns under each total group: retail at the
                // first offset and distributor price at the second.
                double DTCountXOffset = 0;
                double DTCountXOffset2 = dxColTitleOffset;
                double partsCountXOffset = columnOffset;
                double partsCountXOffset2 = columnOffset2;

                // When the marker is present the whole totals block is skipped. The divider and
                // footer below still use DT_StarterY, so they stay in place and a blank band is
                // left where the totals would have been.
                if (!(purchase.ProjectNumber.Contains("[B/O]")))
                {
                    // Titles
                    XRect DesignTabsTitleText = new XRect(DTCountXOffset + dxRowOffset, (0 + DT_StarterY), 165, _BodyFont10.Size + 3);
                    // Group titles sit on gray boxes. The DesignTabs and Parts groups each span
                    // two 80-point sub-columns (165 wide including the gap), and Freight is a
                    // single 90-point column ending at the 600 margin.
                    graphics.DrawRectangle(fieldBackColor, DesignTabsTitleText);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("DesignTabs", _BodyFontBold10, new XSolidBrush(_tColorFont), DesignTabsTitleText, XStringFormats.TopLeft);

                    XRect partsTotalTitle = new XRect(partsCountXOffset + dxRowOffset, (0 + DT_StarterY), 165, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, partsTotalTitle);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Parts / Charges", _BodyFontBold10, new XSolidBrush(_tColorFont), partsTotalTitle, XStringFormats.TopLeft);

                    XRect freightTotalTitle = new XRect(columnOffset3 + dxRowOffset, (0 + DT_StarterY), 90, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, freightTotalTitle);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Freight", _BodyFontBold10, new XSolidBrush(_tColorFont), freightTotalTitle, XStringFormats.TopLeft);

                    // Sub titles
                    XRect DesignTabsSubTitleRETAIL = new XRect(DTCountXOffset + dxRowOffset, (15 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, DesignTabsSubTitleRETAIL);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Retail", _BodyFont10, new XSolidBrush(_tColorFont), DesignTabsSubTitleRETAIL, XStringFormats.TopLeft);

                    XRect DesignTabsSubTitleDP = new XRect(DTCountXOffset2 + dxRowOffset, (15 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, DesignTabsSubTitleDP);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Dist. Price", _BodyFont10, new XSolidBrush(_tColorFont), DesignTabsSubTitleDP, XStringFormats.TopLeft);


                    XRect partsTotalSubTitleRETAIL = new XRect(partsCountXOffset + dxRowOffset, (15 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, partsTotalSubTitleRETAIL);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Retail", _BodyFont10, new XSolidBrush(_tColorFont), partsTotalSubTitleRETAIL, XStringFormats.TopLeft);

                    XRect partsTotalSubTitleDP = new XRect(partsCountXOffset2 + dxRowOffset, (15 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, partsTotalSubTitleDP);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Dist. Price", _BodyFont10, new XSolidBrush(_tColorFont), partsTotalSubTitleDP, XStringFormats.TopLeft);

                    XRect freightTotalSubTitleRETAIL = new XRect(columnOffset3 + dxRowOffset, (15 + DT_StarterY), 90, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, freightTotalSubTitleRETAIL);
                    tf.Alignment = XParagraphAlignment.Center;
                    // The freight subtitle defaults to "Est. Freight". The next checks may blank
                    // it or replace it with a freight quote number.
                    string freightAKAText = "Est. Freight";
                    // ToUpper does not change emptiness, so this check is simply "GoodwillWarranty
                    // is not empty". Any goodwill or warranty value blanks the subtitle, even when
                    // an FQ number exists.
                    if (purchase.GoodwillWarranty.ToUpper() != string.Empty)
                    {
                        freightAKAText = "";
                    }
                    else if (purchase.FQNumber != string.Empty)
                        freightAKAText = string.Format("FQ# {0}", purchase.FQNumber);
                    // Example: with an empty GoodwillWarranty and FQNumber "123", the subtitle
                    // reads "FQ# 123". With both empty it reads "Est. Freight".
                    tf.DrawString(freightAKAText, _BodyFont10, new XSolidBrush(_tColorFont), freightTotalSubTitleRETAIL, XStringFormats.TopLeft);

                    // Content 
                    XRect DesignTabsContentRETAIL = new XRect(DTCountXOffset + dxRowOffset, (30 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, DesignTabsContentRETAIL);
                    tf.Alignment = XParagraphAlignment.Center;
                    // Retail amounts use the regular font and distributor-price amounts the bold
                    // font, so the price the distributor pays stands out.
                    tf.DrawString(StringHelper.Numbers.ConvertToCurrencyText(purchase.DesignTabsTotal), _BodyFont10, new XSolidBrush(_tColorFont), DesignTabsContentRETAIL, XStringFormats.TopLeft);

                    XRect DesignTabsContentDP = new XRect(DTCountXOffset2 + dxRowOffset, (30 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, DesignTabsContentDP);
                    tf.Alignment = XParagraphAlignment.Center;
                    // The DesignTabs and Parts distributor totals are drawn separately here, while
                    // the grand total below uses PurchaseDPTotal. That is a separate field, not a
                    // sum worked out on this page.
                    tf.DrawString(StringHelper.Numbers.ConvertToCurrencyText(purchase.DesignTabsDPTotal), _BodyFontBold10, new XSolidBrush(_tColorFont), DesignTabsContentDP, XStringFormats.TopLeft);


                    XRect partsTotalContentRETAIL = new XRect(partsCountXOffset + dxRowOffset, (30 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, partsTotalContentRETAIL);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(StringHelper.Numbers.ConvertToCurrencyText(purchase.PartsTotal), _BodyFont10, new XSolidBrush(_tColorFont), partsTotalContentRETAIL, XStringFormats.TopLeft);

                    XRect partsTotalContentDP = new XRect(partsCountXOffset2 + dxRowOffset, (30 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, partsTotalContentDP);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(StringHelper.Numbers.ConvertToCurrencyText(purchase.PartsDPTotal), _BodyFontBold10, new XSolidBrush(_tColorFont), partsTotalContentDP, XStringFormats.TopLeft);

                    XRect freightTotalContentDP = new XRect(columnOffset3 + dxRowOffset, (30 + DT_StarterY), 90, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, freightTotalContentDP);
                    tf.Alignment = XParagraphAlignment.Center;
                    // The freight cell picks its text in this order: a nonzero final amount wins,
                    // then a nonzero estimate, and otherwise "Call". For example, an estimate of
                    // 150 with a final of 0 shows 150, and an estimate of 150 with a final of 175
                    // shows 175.
                    string freightText = purchase.FreightEstimate != 0 ? StringHelper.Numbers.ConvertToCurrencyText(purchase.FreightEstimate) : "Call";
                    // A final amount of exactly 0 counts as "no final" and does not override the
                    // estimate.
                    if (purchase.FreightFinal != 0) freightText = StringHelper.Numbers.ConvertToCurrencyText(purchase.FreightFinal);

                    // For goodwill or warranty purchases, "Call" is replaced by the estimate
                    // formatted as currency. Since "Call" only appears when the estimate is 0,
                    // this prints zero as a currency amount.
                    if (purchase.GoodwillWarranty.ToUpper() != string.Empty && freightText == "Call")
                    {
                        freightText = StringHelper.Numbers.ConvertToCurrencyText(purchase.FreightEstimate);
                    }
                    tf.DrawString(freightText, _BodyFontBold10, new XSolidBrush(_tColorFont), freightTotalContentDP, XStringFormats.TopLeft);


                    // Total titles 
                    XRect DesignTabsSubTitleRETAIL4 = new XRect(DTCountXOffset + dxRowOffset, (50 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, DesignTabsSubTitleRETAIL4);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Total Retail", _BodyFontBold10, XBrushes.Black, DesignTabsSubTitleRETAIL4, XStringFormats.TopLeft);

                    XRect DesignTabsSubTitleDP4 = new XRect(DTCountXOffset2 + dxRowOffset, (50 + DT_StarterY), 80, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, DesignTabsSubTitleDP4);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(StringHelper.Numbers.ConvertToCurrencyText(purchase.PurchaseTotal), _BodyFont10, XBrushes.Black, DesignTabsSubTitleDP4, XStringFormats.TopLeft);

                    XRect freightTotalsSubTitleRETAIL4 = new XRect(columnOffset + dxRowOffset, (50 + DT_StarterY), 170, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(tBackColor, freightTotalsSubTitleRETAIL4);
                    tf.Alignment = XParagraphAlignment.Center;
                    // The label depends only on FreightEstimate. A purchase with a nonzero final
                    // freight but a zero estimate is labelled "w/o Freight", even though the
                    // amount beside it includes the final freight.
                    string freightYesNo = purchase.FreightEstimate != 0 ? "Total Distributor Price w/ Freight" : "Total Distributor Price w/o Freight";
                    tf.DrawString(freightYesNo, _BodyFontBold10, new XSolidBrush(_tColorFont), freightTotalsSubTitleRETAIL4, XStringFormats.TopLeft);

                    XRect partsTotalContentDP4 = new XRect(columnOffset3 + dxRowOffset, (50 + DT_StarterY), 90, _BodyFont10.Size + 3);
                    graphics.DrawRectangle(fieldBackColor, partsTotalContentDP4);
                    tf.Alignment = XParagraphAlignment.Center;
                    // Freight is added to the total using the same priority as the freight cell:
                    // the final amount if it is nonzero, otherwise the estimate.
                    double amountToAdd = purchase.FreightEstimate;
                    if (purchase.FreightFinal != 0) amountToAdd = purchase.FreightFinal;
                    // Example: PurchaseDPTotal 1000 and FreightEstimate 150 with no final freight
                    // print 1150. With a final of 175 they print 1175.
                    tf.DrawString(StringHelper.Numbers.ConvertToCurrencyText(purchase.PurchaseDPTotal + amountToAdd), _BodyFontBold10, new XSolidBrush(_tColorFont), partsTotalContentDP4, XStringFormats.TopLeft);

                    // The points row is shown when SpentPoints is nonzero, but the amounts it
                    // prints come from PointSavings.
                    if (purchase.SpentPoints != 0)
                    {
                        XRect DesignTabsSubTitleRETAIL6 = new XRect(DTCountXOffset + dxRowOffset, (70 + DT_StarterY), 80, _BodyFont10.Size + 3);
                        graphics.DrawRectangle(tBackColor, DesignTabsSubTitleRETAIL6);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Point Savings", _BodyFontBold10, XBrushes.Black, DesignTabsSubTitleRETAIL6, XStringFormats.TopLeft);

                        XRect DesignTabsSubTitleDP6 = new XRect(DTCountXOffset2 + dxRowOffset, (70 + DT_StarterY), 80, _BodyFont10.Size + 3);
                        graphics.DrawRectangle(fieldBackColor, DesignTabsSubTitleDP6);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString(StringHelper.Numbers.ConvertToCurrencyText(purchase.PointSavings), _BodyFont10, XBrushes.Black, DesignTabsSubTitleDP6, XStringFormats.TopLeft);

                        XRect freightTotalsSubTitleRETAIL6 = new XRect(columnOffset + dxRowOffset, (70 + DT_StarterY), 170, _BodyFont10.Size + 3);
                        graphics.DrawRectangle(tBackColor, freightTotalsSubTitleRETAIL6);
                        tf.Alignment = XParagraphAlignment.Center;
                        string freightYesNoPoints = "Total Dist. Price w/ Freight & Points";
                        tf.DrawString(freightYesNoPoints, _BodyFontBold10, new XSolidBrush(_tColorFont), freightTotalsSubTitleRETAIL6, XStringFormats.TopLeft);

                        XRect partsTotalContentDP6 = new XRect(columnOffset3 + dxRowOffset, (70 + DT_StarterY), 90, _BodyFont10.Size + 3);
                        graphics.DrawRectangle(fieldBackColor, partsTotalContentDP6);
                        tf.Alignment = XParagraphAlignment.Center;
                        // Freight is chosen again here with the same final-over-estimate rule as
                        // above, so the two totals agree on freight.
                        double amountToAdd2 = purchase.FreightEstimate;
                        if (purchase.FreightFinal != 0) amountToAdd2 = purchase.FreightFinal;
                        // PointSavings is subtracted as given. Its sign is not checked, so a
                        // negative value would increase the total.
                        double amountToDeduct2 = purchase.PointSavings;
                        // Example: 1000 distributor total + 150 freight − 200 point savings = 950.
                        double pointsAndFreightCalc = purchase.PurchaseDPTotal + amountToAdd2 - amountToDeduct2;
                        tf.DrawString(StringHelper.Numbers.ConvertToCurrencyText(pointsAndFreightCalc), _BodyFontBold10, new XSolidBrush(_tColorFont), partsTotalContentDP6, XStringFormats.TopLeft);
                    }
                }


                #endregion

                // Divider line 
                double dividerLineLoc6 = DT_StarterY + 88;

                // The rule sits at 614 + 88 = 702, below the points row (684 to about 697). It is
                // drawn whether or not the totals were.
                graphics.DrawLine(_BreakLineColor, 10, dividerLineLoc6, 600, dividerLineLoc6);
                #endregion

                #region Footer

                // This disclaimer is what the asterisk on the Estimated Ship Date label points to.
                // It already ends with a space, so the hold reminder can be appended directly.
                string footerDisclaimer = "* Please note that the estimated shipping date is based on the most recent lead times reported by Production. Once your order is processed, an Order Confirmation will be provided with an updated shipping date estimate. ";
                // The reminder is added only when a real hold date replaced the ship date earlier
                // on this page.
                if (holdShipReminder != string.Empty) footerDisclaimer += holdShipReminder;

                // The footer box is 450 wide, from x 150 to the 600 margin, and three field
                // heights tall, starting 5 points under the last rule. Wrapped text beyond three
                // lines may not fit the box.
                XRect footerText = new XRect(DTCountXOffset + dxRowOffset, dividerLineLoc6 + 5, XUnit.FromPoint(450).Point, (_BodyFont10.Size + 3) * 3);
                graphics.DrawRectangle(tBackColor, footerText);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(footerDisclaimer, _BodyFontItalic9, new XSolidBrush(_tColorFont), footerText, XStringFormats.TopLeft);

                #endregion

                // Graphics page numbers
                XRect r = page.MediaBox.ToXRect();
                r.Inflate(0, -10); // 10 points gap from the page borders

                // Centre alignment with the far line alignment puts the page label at the bottom
                // centre of the shrunken page rectangle.
                XStringFormat format = new XStringFormat();
                format.Alignment = XStringAlignment.Center;
                // In PdfSharp, Far line alignment anchors the text to the bottom of the rectangle
                // rather than the top.
                format.LineAlignment = XLineAlignment.Far;

                // The total page count comes from a shared helper that takes the slots-per-page
                // setting and the purchase. This page cannot know how many pages later calls will
                // add.
                int pageChunks = GetLegacyTotalPagesForSC(_SlotsPerPage, purchase);
                // Example: a project named "Lobby" that spans 3 pages gets "Lobby - Page 1 of 3"
                // at the bottom.
                string showText = string.Format("{0} - Page 1 of {1}", purchase.ProjectName, pageChunks);
                graphics.DrawString(showText, _BodyFont10, XBrushes.Black, r, format);
            }
            catch (Exception e)
            {
                // Any exception is written to the console and then passed on, so the caller does
                // not treat a page drawn only up to the point of failure as complete.
                Console.WriteLine(e.Message);
                // A bare throw rethrows the same exception with its original stack trace, so the
                // caller sees where drawing failed.
                throw;
            }
            // The page is returned only after drawing succeeded. It is also already part of the
            // document, so the caller does not need to add it again.
            return page;
        }
    }
}
