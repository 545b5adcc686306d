using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp;
using System;
using PurchaseManager.DataStructures;
using System.Net.Mail;
using System.IO;
using System.Linq;
using MailKit;
using PdfSharp.Drawing.Layout;
using System.Windows.Resources;
using System.Drawing;
using Brush = System.Windows.Media.Brush;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for QuotesReportWindow.xaml
    /// </summary>
    public partial class QuotesReportWindow : Window
    {
        /// <summary>
        /// Adds one page to the document and draws the first page of the quote on it. The page is
        /// added before the try block, so it is always part of the document and always returned. If
        /// drawing throws, the page is returned half-drawn and the exception message is only
        /// written to the console.
        /// </summary>
        private PdfPage CreatePriceQuote_FirstPage(PdfDocument document, Order order, bool ShowDates, int TotalPages)
        {
            // Create an empty page
            PdfPage page1 = document.AddPage();
            try
            {
                // 612 by 792 points is US Letter portrait: 8.5 by 11 inches at 72 points per inch.
                // Every fixed coordinate below assumes this size.
                page1.Width = 612;
                page1.Height = 792;

                // Get an XGraphics object for drawing
                XGraphics gfxQuote = XGraphics.FromPdfPage(page1);

                // XTextFormatter handles word wrapping and alignment inside a rectangle. Its
                // Alignment property persists between calls, which is why each DrawString below
                // sets it again first.
                XTextFormatter tf = new XTextFormatter(gfxQuote);
                // Every rectangle adds these two offsets. Changing them moves the whole layout at
                // once, because no position is hard-coded without them.
                double xLeftOffSetAdjust = 0.0;
                double yTopOffSetAdjust = 0.0;

                // START Top Left Area //
                {
                    // The default logo location is the per-user LocalApplicationData folder.
                    string imgPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\" + @"QuavivanBWLogo320x76.png";
                    // Users whose type is not "REP" (compared case-insensitively through ToUpper)
                    // use the copy under SupportPath, but only if that file exists. Otherwise they
                    // keep the LocalApplicationData path.
                    if (_MainWindow.UserInformation.UserType.ToUpper() != "REP" && File.Exists(_MainWindow.SupportPath + @"IMAGES\" + @"QuavivanBWLogo320x76.png")) { imgPath = _MainWindow.SupportPath + @"IMAGES\" + @"QuavivanBWLogo320x76.png"; }
                    // A downloaded logo always lands in the LocalApplicationData folder, even when
                    // imgPath pointed at SupportPath. A later run then finds it through the
                    // default path.
                    string localImagesFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\";
                    // The download only runs when the chosen logo file is missing. A present file
                    // is never refreshed.
                    if (File.Exists(imgPath) == false)
                    {
                        // Dispatcher.Invoke is synchronous: the download runs on the UI thread,
                        // and this call waits until it finishes. That is why the File.Exists check
                        // below can see the new file in the same call. The UI stays blocked for
                        // the length of the transfer.
                        Dispatcher.Invoke(() =>
                        {
                            string sHostName = @"SFTP_USERNAME";
                            string sPassword = @"SFTP_PASSWORD";
                            // The host name is decrypted at run time rather than held as plain
                            // text.
                            string sHost = PlayDesignerData.UTILITIES.Security.Decrypt(@"ENCRYPTED_SFTP_HOST", "DECRYPTION_KEY");

                            // Port 22 is the standard SSH/SFTP port.
                            SFTPCredentials myCredentials = new SFTPCredentials()
                            {
                                Host = sHost,
                                Port = 22,
                                UserName = sHostName,
                                Password = sPassword
                            };

                            // Fetches the file from the remote root directory into
                            // localImagesFolder and reports success as a bool. A failed download
                            // is not an error here; the page is simply drawn without a logo.
                            bool sFTPDownloadSuccess = Utilities.GTPWEBSRV1.SFTPDownloadFile(myCredentials, @"QuavivanBWLogo320x76.png", "/", localImagesFolder);
                            // The audible beep is the only sign to the user that the logo was
                            // fetched.
                            if (sFTPDownloadSuccess)
                                Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                        }, System.Windows.Threading.DispatcherPriority.Background);
                    }
                    // This is checked again after the download attempt. If the file is still
                    // missing, the logo is skipped and the rest of the page is drawn as usual.
                    if (File.Exists(imgPath))
                    {
                        XImage imgQuavivanLogoBW = XImage.FromFile(imgPath);
                        // Drawn at about 160 by 38 points in the top-left corner, 10 points from
                        // each edge. That is half of the 320 by 76 in the file name, so the image
                        // keeps its aspect ratio (320/76 ≈ 160.008/38.002 ≈ 4.21).
                        gfxQuote.DrawImage(imgQuavivanLogoBW, 10.0 + xLeftOffSetAdjust, 10.0 + yTopOffSetAdjust, 160.008223214495, 38.0019530134426);
                    }
                }
                // END Top Left Area //

                // START Boxes //
                XColor xBoxFillColor1 = new XColor();
                // Every box uses an opaque white fill (A = 255) and a black 1.25 pt border. The
                // fill covers anything drawn earlier in the same area. So the boxes are drawn
                // before all text, and the text then sits on top of them.
                xBoxFillColor1.A = 255;
                xBoxFillColor1.R = 255;
                xBoxFillColor1.G = 255;
                xBoxFillColor1.B = 255;
                XColor xBoxFillColor = xBoxFillColor1;
                XColor xBoxLineColor1 = new XColor();
                xBoxLineColor1.A = 255;
                xBoxLineColor1.R = 0;
                xBoxLineColor1.G = 0;
                xBoxLineColor1.B = 0;
                XColor xBoxLineColor = xBoxLineColor1;
                XPen xBoxLine = new XPen(xBoxLineColor, 1.25);
                // The line-item area runs from y = 255 to 615, which takes in the column headings
                // at y = 238 only by its top edge. Item rows must stay inside this height.
                XRect xBoxCustomer = new XRect(10.0 + xLeftOffSetAdjust, 255.0 + yTopOffSetAdjust, 590.0, 360.0);
                gfxQuote.DrawRectangle(xBoxLine, new XSolidBrush(xBoxFillColor), xBoxCustomer);
                XColor xBoxFillColor1a = new XColor();
                xBoxFillColor1a.A = 255;
                xBoxFillColor1a.R = 255;
                xBoxFillColor1a.G = 255;
                xBoxFillColor1a.B = 255;
                xBoxFillColor = xBoxFillColor1a;
                XColor xBoxLineColor1a = new XColor();
                xBoxLineColor1a.A = 255;
                xBoxLineColor1a.R = 0;
                xBoxLineColor1a.G = 0;
                xBoxLineColor1a.B = 0;
                xBoxLineColor = xBoxLineColor1a;
                XPen xBoxLine1 = new XPen(xBoxLineColor, 1.25);
                // Memo box (left) and totals box (right) share the band from y = 625 to 690. The
                // terms notes start at y = 695, just below.
                XRect xBoxMemo = new XRect(10.0 + xLeftOffSetAdjust, 625.0 + yTopOffSetAdjust, 280.0, 65.0);
                gfxQuote.DrawRectangle(xBoxLine1, new XSolidBrush(xBoxFillColor), xBoxMemo);
                XColor xBoxFillColor1b = new XColor();
                xBoxFillColor1b.A = 255;
                xBoxFillColor1b.R = 255;
                xBoxFillColor1b.G = 255;
                xBoxFillColor1b.B = 255;
                xBoxFillColor = xBoxFillColor1b;
                XColor xBoxLineColor1b = new XColor();
                xBoxLineColor1b.A = 255;
                xBoxLineColor1b.R = 0;
                xBoxLineColor1b.G = 0;
                xBoxLineColor1b.B = 0;
                xBoxLineColor = xBoxLineColor1b;
                XPen xBoxLine_1 = new XPen(xBoxLineColor, 1.25);
                XRect xBoxShipping = new XRect(300.0 + xLeftOffSetAdjust, 625.0 + yTopOffSetAdjust, 300.0, 65.0);
                gfxQuote.DrawRectangle(xBoxLine_1, new XSolidBrush(xBoxFillColor), xBoxShipping);
                XColor xBoxFillColor1c = new XColor();
                xBoxFillColor1c.A = 255;
                xBoxFillColor1c.R = 255;
                xBoxFillColor1c.G = 255;
                xBoxFillColor1c.B = 255;
                xBoxFillColor = xBoxFillColor1c;
                XColor xBoxLineColor1c = new XColor();
                xBoxLineColor1c.A = 255;
                xBoxLineColor1c.R = 0;
                xBoxLineColor1c.G = 0;
                xBoxLineColor1c.B = 0;
                xBoxLineColor = xBoxLineColor1c;
                XPen xBoxQuoteUID = new XPen(xBoxLineColor, 1.25);
                // The quote date and quote number boxes sit side by side at y = 40. They overlap
                // by 1 point (380 + 110 = 490 against 489), so their shared border is drawn as a
                // single line.
                XRect xBoxQuoteDate = new XRect(380.0 + xLeftOffSetAdjust, 40.0 + yTopOffSetAdjust, 110.0, 40.0);
                gfxQuote.DrawRectangle(xBoxQuoteUID, new XSolidBrush(xBoxFillColor), xBoxQuoteDate);
                XColor xBoxFillColor1d = new XColor();
                xBoxFillColor1d.A = 255;
                xBoxFillColor1d.R = 255;
                xBoxFillColor1d.G = 255;
                xBoxFillColor1d.B = 255;
                xBoxFillColor = xBoxFillColor1d;
                XColor xBoxLineColor1d = new XColor();
                xBoxLineColor1d.A = 255;
                xBoxLineColor1d.R = 0;
                xBoxLineColor1d.G = 0;
                xBoxLineColor1d.B = 0;
                xBoxLineColor = xBoxLineColor1d;
                XPen xBoxQuoteTitle = new XPen(xBoxLineColor, 1.25);
                // Customer (left) and ship-to (right) boxes, each 290 wide, with a 10-point gap
                // between x = 300 and x = 310.
                XRect xBoxOrder = new XRect(10.0 + xLeftOffSetAdjust, 135.0 + yTopOffSetAdjust, 290.0, 75.0);
                gfxQuote.DrawRectangle(xBoxQuoteTitle, new XSolidBrush(xBoxFillColor), xBoxOrder);
                XColor xBoxFillColor1e = new XColor();
                xBoxFillColor1e.A = 255;
                xBoxFillColor1e.R = 255;
                xBoxFillColor1e.G = 255;
                xBoxFillColor1e.B = 255;
                xBoxFillColor = xBoxFillColor1e;
                XColor xBoxLineColor1e = new XColor();
                xBoxLineColor1e.A = 255;
                xBoxLineColor1e.R = 0;
                xBoxLineColor1e.G = 0;
                xBoxLineColor1e.B = 0;
                xBoxLineColor = xBoxLineColor1e;
                XPen xBoxQuoteTitle1 = new XPen(xBoxLineColor, 1.25);
                XRect xBoxLineItemHeaders = new XRect(310.0 + xLeftOffSetAdjust, 135.0 + yTopOffSetAdjust, 290.0, 75.0);
                gfxQuote.DrawRectangle(xBoxQuoteTitle1, new XSolidBrush(xBoxFillColor), xBoxLineItemHeaders);
                // From here on only the line colour is rebuilt. The fill reuses the last white
                // value still held in xBoxFillColor.
                XColor xBoxLineColor1f = new XColor();
                xBoxLineColor1f.A = 255;
                xBoxLineColor1f.R = 0;
                xBoxLineColor1f.G = 0;
                xBoxLineColor1f.B = 0;
                xBoxLineColor = xBoxLineColor1f;
                XPen xBoxQuote_Totals = new XPen(xBoxLineColor, 1.25);
                // The second row of header boxes starts at y = 79. This overlaps the 40 + 40 = 80
                // bottom of the first row by 1 point, again so the borders merge.
                XRect xBoxQuoteNumber = new XRect(489.0 + xLeftOffSetAdjust, 40.0 + yTopOffSetAdjust, 110.0, 40.0);
                gfxQuote.DrawRectangle(xBoxQuote_Totals, new XSolidBrush(xBoxFillColor), xBoxQuoteNumber);
                XColor xBoxLineColor1g = new XColor();
                xBoxLineColor1g.A = 255;
                xBoxLineColor1g.R = 0;
                xBoxLineColor1g.G = 0;
                xBoxLineColor1g.B = 0;
                xBoxLineColor = xBoxLineColor1g;
                XPen xBoxPagesandCommentText = new XPen(xBoxLineColor, 1.25);
                XRect xBoxProjectLabel = new XRect(380.0 + xLeftOffSetAdjust, 79.0 + yTopOffSetAdjust, 110.0, 30.0);
                gfxQuote.DrawRectangle(xBoxPagesandCommentText, new XSolidBrush(xBoxFillColor), xBoxProjectLabel);
                XColor xBoxLineColor1h = new XColor();
                xBoxLineColor1h.A = 255;
                xBoxLineColor1h.R = 0;
                xBoxLineColor1h.G = 0;
                xBoxLineColor1h.B = 0;
                xBoxLineColor = xBoxLineColor1h;
                XPen xBoxProjectNumberLine = new XPen(xBoxLineColor, 1.25);
                XRect xBoxProjectNumber = new XRect(489.0 + xLeftOffSetAdjust, 79.0 + yTopOffSetAdjust, 110.0, 30.0);
                gfxQuote.DrawRectangle(xBoxProjectNumberLine, new XSolidBrush(xBoxFillColor), xBoxProjectNumber);
                // END Boxes, remaining boxes are transparent. //

                XColor xBlankBackroundColor = new XColor();
                // Alpha 0 makes this brush fully transparent. The DrawRectangle calls that use it
                // leave no visible mark, and the boxes and lines under each text area stay
                // visible.
                xBlankBackroundColor.A = 0;
                xBlankBackroundColor.R = 255;
                xBlankBackroundColor.G = 255;
                xBlankBackroundColor.B = 255;
                XColor xBlankForegroundColor = new XColor();
                xBlankForegroundColor.A = 255;
                xBlankForegroundColor.R = 0;
                xBlankForegroundColor.G = 0;
                xBlankForegroundColor.B = 0;

                // START Quote Box Details //
                /* The top left of each text box is its (0.0) coordinate. */
                XRect xCustomerHead = new XRect(15.0 + xLeftOffSetAdjust, 140.0 + yTopOffSetAdjust, 280.0, 18.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xCustomerHead);
                tf.Alignment = XParagraphAlignment.Left;
                // XTextFormatter accepts only XStringFormats.TopLeft. Horizontal placement comes
                // from tf.Alignment instead, and vertical placement is always from the top of the
                // rectangle.
                tf.DrawString("Customer", xFont_A10B, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xCustomerHead, XStringFormats.TopLeft);
                XRect xShippingHead = new XRect(315.0 + xLeftOffSetAdjust, 140.0 + yTopOffSetAdjust, 280.0, 18.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xShippingHead);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Ship To", xFont_A10B, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xShippingHead, XStringFormats.TopLeft);
                // The label rectangle is 50 wide, and the contact name value starts right at x =
                // 60. Long label text wraps or overruns rather than pushing the value along.
                XRect xContactNameLabel = new XRect(10.0 + xLeftOffSetAdjust, 215.0 + yTopOffSetAdjust, 50.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xContactNameLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Contact Name", xFont_A10B, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xContactNameLabel, XStringFormats.TopLeft);
                XRect xTermsLabel = new XRect(310.0 + xLeftOffSetAdjust, 215.0 + yTopOffSetAdjust, 90.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xTermsLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Terms", xFont_A10B, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xTermsLabel, XStringFormats.TopLeft);
                XRect xMemoHead = new XRect(15.0 + xLeftOffSetAdjust, 632.0 + yTopOffSetAdjust, 60.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xMemoHead);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Memo", xFont_A10B, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xMemoHead, XStringFormats.TopLeft);

                // This footer line sits at y = 759, between the last terms note (745 + 10 = 755)
                // and the page number at y = 773.
                XRect xPageHeadNote = new XRect(10.0 + xLeftOffSetAdjust, 759.0 + yTopOffSetAdjust, 600.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xPageHeadNote);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.", xFont_A9, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xPageHeadNote, XStringFormats.TopLeft);
                // The terms notes are stacked 10 points apart from y = 695 to 745, each in a
                // 10-point-high rectangle. A 9-point font fits one line, so a note that wraps
                // loses its second line or collides with the next note.
                XRect xQuoteWarning = new XRect(10.0 + xLeftOffSetAdjust, 695.0 + yTopOffSetAdjust, 590.0, 10.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xQuoteWarning);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("* This price quote is valid for 30 days from the date but only up to the end of the fiscal year.", xFont_A9, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xQuoteWarning, XStringFormats.TopLeft);
                XRect xYearEndQuoteNote = new XRect(10.0 + xLeftOffSetAdjust, 705.0 + yTopOffSetAdjust, 590.0, 10.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xYearEndQuoteNote);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("* All quoted pricing issued in the previous year is invalid at the beginning of the new year.", xFont_A9, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xYearEndQuoteNote, XStringFormats.TopLeft);
                XRect xKCDNote = new XRect(10.0 + xLeftOffSetAdjust, 715.0 + yTopOffSetAdjust, 590.0, 10.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xKCDNote);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("* Online orders must be submitted with a PlayDesigner KCD file. Only Structure tabs must be locked.", xFont_A9, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xKCDNote, XStringFormats.TopLeft);
                XRect xpDLBCustomerServiceNote = new XRect(10.0 + xLeftOffSetAdjust, 725.0 + yTopOffSetAdjust, 590.0, 10.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xpDLBCustomerServiceNote);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("* Prices may not include shipping, installation, safety surfacing or applicable taxes.", xFont_A9, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xpDLBCustomerServiceNote, XStringFormats.TopLeft);
                XRect xpFreightEstimateMarginNote = new XRect(10.0 + xLeftOffSetAdjust, 735.0 + yTopOffSetAdjust, 590.0, 10.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xpFreightEstimateMarginNote);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("* Allow a margin of at least 15% over freight estimate due to fluctuations of freight costs.", xFont_A9, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xpFreightEstimateMarginNote, XStringFormats.TopLeft);
                XRect xpQuoteItemNote = new XRect(10.0 + xLeftOffSetAdjust, 745.0 + yTopOffSetAdjust, 590.0, 10.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xpQuoteItemNote);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("* Optional item prices are not factored into the quote totals and may not include freight and other charges. Please call for more information.", xFont_A9, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xpQuoteItemNote, XStringFormats.TopLeft);

                XRect xColumnHeadingPDItemNumber = new XRect(10.0 + xLeftOffSetAdjust, 238.0 + yTopOffSetAdjust, 85.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xColumnHeadingPDItemNumber);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Model#", xFont_A10B, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xColumnHeadingPDItemNumber, XStringFormats.TopLeft);
                XRect xColumnHeadingItemDesc = new XRect(105.0 + xLeftOffSetAdjust, 238.0 + yTopOffSetAdjust, 175.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xColumnHeadingItemDesc);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Product Description", xFont_A10B, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xColumnHeadingItemDesc, XStringFormats.TopLeft);
                XRect xColumnHeadingUnitPrice = new XRect(325.0 + xLeftOffSetAdjust, 238.0 + yTopOffSetAdjust, 70.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xColumnHeadingUnitPrice);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString("List Price", xFont_A10B, new XSolidBrush(XColor.FromArgb(0, 0, 0)), xColumnHeadingUnitPrice, XStringFormats.TopLeft);

                //Quote Title
                XRect xQuoteTitleBlank = new XRect(10.0 + xLeftOffSetAdjust, 110.0 + yTopOffSetAdjust, 350.0, 23.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xQuoteTitleBlank);
                tf.Alignment = XParagraphAlignment.Left;
                // The project name goes in a 350-wide, 23-high area in 14-point bold. A name that
                // wraps to a second line may not fit.
                tf.DrawString(order.ProjectName, xFont_A14B, new XSolidBrush(xBlankForegroundColor), xQuoteTitleBlank, XStringFormats.TopLeft);

                // This rectangle reaches past the 612-point page edge (536 + 170 = 706). The text
                // is left-aligned, so only the short word fits on the page.
                XRect xQuoteHeading = new XRect(536.0 + xLeftOffSetAdjust, 10.0 + yTopOffSetAdjust, 170.0, 26.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xQuoteHeading);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("QUOTE", xFont_A18B, new XSolidBrush(xBlankForegroundColor), xQuoteHeading, XStringFormats.TopLeft);

                //Vendor Address
                XRect xBlankd7 = new XRect(15.0 + xLeftOffSetAdjust, 160.0 + yTopOffSetAdjust, 280.0, 18.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlankd7);
                tf.Alignment = XParagraphAlignment.Left;
                // The company shown under "Customer" comes from the order's Distributor, not from
                // a separate customer record.
                tf.DrawString(order.Distributor.CompanyName, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlankd7, XStringFormats.TopLeft);

                //Contact Name and Terms
                XRect xContactName = new XRect(60.0 + xLeftOffSetAdjust, 216.0 + yTopOffSetAdjust, 230.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xContactName);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ContactName, xFont_C9, new XSolidBrush(xBlankForegroundColor), xContactName, XStringFormats.TopLeft);
                XRect xTerms = new XRect(350.0 + xLeftOffSetAdjust, 216.0 + yTopOffSetAdjust, 190.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xTerms);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.Terms, xFont_C9, new XSolidBrush(xBlankForegroundColor), xTerms, XStringFormats.TopLeft);

                //Remaining Column Headings
                XRect xColumnHeadingDiscPrice = new XRect(465.0 + xLeftOffSetAdjust, 238.0 + yTopOffSetAdjust, 70.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xColumnHeadingDiscPrice);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString("Disc. Price Ea.", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xColumnHeadingDiscPrice, XStringFormats.TopLeft);
                XRect xColumnHeadingDiscPerc = new XRect(400.0 + xLeftOffSetAdjust, 238.0 + yTopOffSetAdjust, 40.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xColumnHeadingDiscPerc);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Disc. %", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xColumnHeadingDiscPerc, XStringFormats.TopLeft);

                //Totals Labels
                XRect xRetailSubtotalLabel = new XRect(305.0 + xLeftOffSetAdjust, 632.0 + yTopOffSetAdjust, 75.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xRetailSubtotalLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Retail Subtotal", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xRetailSubtotalLabel, XStringFormats.TopLeft);
                XRect xShippingEstLabel = new XRect(305.0 + xLeftOffSetAdjust, 650.0 + yTopOffSetAdjust, 75.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xShippingEstLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Shipping Est.", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xShippingEstLabel, XStringFormats.TopLeft);
                XRect xRetailTotalLabel = new XRect(305.0 + xLeftOffSetAdjust, 669.0 + yTopOffSetAdjust, 75.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xRetailTotalLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Retail Total", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xRetailTotalLabel, XStringFormats.TopLeft);
                XRect xDiscSubtotalLabel = new XRect(455.0 + xLeftOffSetAdjust, 632.0 + yTopOffSetAdjust, 70.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xDiscSubtotalLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Disc. Subtotal", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xDiscSubtotalLabel, XStringFormats.TopLeft);
                XRect xDiscTotalLabel = new XRect(455.0 + xLeftOffSetAdjust, 669.0 + yTopOffSetAdjust, 70.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xDiscTotalLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Disc. Total", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xDiscTotalLabel, XStringFormats.TopLeft);

                XRect xColumnHeadingQty = new XRect(300.0 + xLeftOffSetAdjust, 238.0 + yTopOffSetAdjust, 25.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xColumnHeadingQty);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Qty", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xColumnHeadingQty, XStringFormats.TopLeft);
                XRect xColumnHeadingExtPrice = new XRect(543.0 + xLeftOffSetAdjust, 238.0 + yTopOffSetAdjust, 50.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xColumnHeadingExtPrice);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString("Ext. Price", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xColumnHeadingExtPrice, XStringFormats.TopLeft);

                XRect xBlank12 = new XRect(15.0 + xLeftOffSetAdjust, 175.0 + yTopOffSetAdjust, 280.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank12);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.Distributor.Address1, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank12, XStringFormats.TopLeft);
                XRect xBlankd8 = new XRect(15.0 + xLeftOffSetAdjust, 190.0 + yTopOffSetAdjust, 280.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlankd8);
                tf.Alignment = XParagraphAlignment.Left;
                // Builds "City, ST 12345". When City is exactly empty, the comma is dropped and
                // the result is "ST 12345". A null City is not equal to String.Empty, so it still
                // gets the ", ST 12345" form.
                var cityst = String.Format("{0}, {1} {2}", order.Distributor.City, order.Distributor.State, order.Distributor.PostalCode);
                if (order.Distributor.City == String.Empty)
                {
                    cityst = String.Format("{0} {1}", order.Distributor.State, order.Distributor.PostalCode);
                }
                tf.DrawString(cityst, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlankd8, XStringFormats.TopLeft);

                //Ship To Name
                XRect xBlank13 = new XRect(315.0 + xLeftOffSetAdjust, 160.0 + yTopOffSetAdjust, 280.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank13);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ShippingData.ShipName, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank13, XStringFormats.TopLeft);
                XRect xBlank14 = new XRect(315.0 + xLeftOffSetAdjust, 175.0 + yTopOffSetAdjust, 280.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank14);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ShippingData.ShipAddress1, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank14, XStringFormats.TopLeft);
                XRect xBlank15 = new XRect(315.0 + xLeftOffSetAdjust, 190.0 + yTopOffSetAdjust, 280.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank15);
                tf.Alignment = XParagraphAlignment.Left;
                // Same rule as the customer line. An empty ShipCity gives "ST 12345"; a null one
                // keeps the leading comma.
                var cityst1 = String.Format("{0}, {1} {2}", order.ShippingData.ShipCity, order.ShippingData.ShipState, order.ShippingData.ShipPostalCode);
                if (order.ShippingData.ShipCity == String.Empty)
                {
                    cityst1 = String.Format("{0} {1}", order.ShippingData.ShipState, order.ShippingData.ShipPostalCode);
                }
                tf.DrawString(cityst1, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank15, XStringFormats.TopLeft);

                //Quote Heading and ID
                XRect xBlankd2 = new XRect(500.0 + xLeftOffSetAdjust, 45.0 + yTopOffSetAdjust, 90.0, 16.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlankd2);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Quote No.", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xBlankd2, XStringFormats.TopLeft);
                XRect xBlankd3 = new XRect(387.0 + xLeftOffSetAdjust, 45.0 + yTopOffSetAdjust, 90.0, 16.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlankd3);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Quote Date", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xBlankd3, XStringFormats.TopLeft);
                XRect xBlankd4 = new XRect(387.0 + xLeftOffSetAdjust, 86.0 + yTopOffSetAdjust, 95.0, 16.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlankd4);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Project Number", xFont_A10B, new XSolidBrush(xBlankForegroundColor), xBlankd4, XStringFormats.TopLeft);
                XRect xBlank11 = new XRect(500.0 + xLeftOffSetAdjust, 88.0 + yTopOffSetAdjust, 95.0, 16.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank11);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ProjectNumber, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank11, XStringFormats.TopLeft);
                XRect xBlank16 = new XRect(387.0 + xLeftOffSetAdjust, 62.0 + yTopOffSetAdjust, 90.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank16);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.QuoteDate, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank16, XStringFormats.TopLeft);
                XRect xBlank17 = new XRect(500.0 + xLeftOffSetAdjust, 62.0 + yTopOffSetAdjust, 95.0, 15.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank17);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.QuoteNumber, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank17, XStringFormats.TopLeft);

                //Phone & Fax
                XRect xBlank1d = new XRect(10.0 + xLeftOffSetAdjust, 80.0 + yTopOffSetAdjust, 290.0, 18.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank1d);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Tel: (555) 010-0100 Fax: (555) 010-0101", xFont_A10, new XSolidBrush(xBlankForegroundColor), xBlank1d, XStringFormats.TopLeft);

                //Address
                XRect xBlank1c = new XRect(10.0 + xLeftOffSetAdjust, 65.0 + yTopOffSetAdjust, 290.0, 18.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank1c);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("100 Example Drive", xFont_A10, new XSolidBrush(xBlankForegroundColor), xBlank1c, XStringFormats.TopLeft);

                //Zalviria
                XRect xBlank1b = new XRect(10.0 + xLeftOffSetAdjust, 50.0 + yTopOffSetAdjust, 290.0, 18.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank1b);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("A ZalviRia Company", xFont_A10, new XSolidBrush(xBlankForegroundColor), xBlank1b, XStringFormats.TopLeft);

                //Subtotal
                XRect xBlank1a = new XRect(380.0 + xLeftOffSetAdjust, 632.0 + yTopOffSetAdjust, 70.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank1a);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString(order.RetailSubtotalText, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank1a, XStringFormats.TopLeft);

                //Frieght
                XRect xBlank19 = new XRect(380.0 + xLeftOffSetAdjust, 650.0 + yTopOffSetAdjust, 70.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank19);
                tf.Alignment = XParagraphAlignment.Right;
                // A shipping estimate of zero or less is shown as "---" instead of an amount. The
                // totals below still add the raw value.
                string rsst = order.ShippingEstimate > 0 ? order.ShippingEstimateText : "---";
                tf.DrawString(rsst, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank19, XStringFormats.TopLeft);

                //Total                          
                XRect xBlank1e = new XRect(380.0 + xLeftOffSetAdjust, 669.0 + yTopOffSetAdjust, 70.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank1e);
                tf.Alignment = XParagraphAlignment.Right;
                // Retail total = retail subtotal + shipping estimate, for example 1,000.00 +
                // 150.00 = 1,150.00. A non-positive estimate shown as "---" still takes part in
                // this sum.
                var rsst1 = StringHelper.Numbers.ConvertToCurrencyText(order.RetailSubtotal + order.ShippingEstimate);
                tf.DrawString(rsst1, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank1e, XStringFormats.TopLeft);

                //Discounted Subtotal
                XRect xBlank1f = new XRect(525.0 + xLeftOffSetAdjust, 632.0 + yTopOffSetAdjust, 70.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank1f);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString(order.DiscountedSubtotalText, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank1f, XStringFormats.TopLeft);

                //Discounted Total                          
                XRect xBlank20 = new XRect(525.0 + xLeftOffSetAdjust, 669.0 + yTopOffSetAdjust, 70.0, 14.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank20);
                tf.Alignment = XParagraphAlignment.Right;
                // Discounted total = discounted subtotal + the same shipping estimate, for example
                // 850.00 + 150.00 = 1,000.00. Shipping is never discounted.
                var rsst2 = StringHelper.Numbers.ConvertToCurrencyText(order.DiscountedSubtotal + order.ShippingEstimate);
                tf.DrawString(rsst2, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank20, XStringFormats.TopLeft);

                //Order Memo
                XRect xBlank1g = new XRect(15.0 + xLeftOffSetAdjust, 648.0 + yTopOffSetAdjust, 270.0, 35.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor), xBlank1g);
                tf.Alignment = XParagraphAlignment.Left;
                // The memo area is 270 by 35 points. At 9 points that holds about three wrapped
                // lines, and longer memos are cut off by the rectangle.
                tf.DrawString(order.Memo, xFont_C9, new XSolidBrush(xBlankForegroundColor), xBlank1g, XStringFormats.TopLeft);

                //Data Row
                double dPosY = 261.0;
                // Priced items (FactorPrice true) and optional items (FactorPrice false) are split
                // here, each sorted by SortOrder. These queries are lazy: every Count() and
                // foreach below runs them again over the current OrderDetails.
                IOrderedEnumerable<OrderDetail> _LineItems = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == true).OrderBy(od => od.SortOrder);
                IOrderedEnumerable<OrderDetail> _OptionalLineItems = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == false).OrderBy(od => od.SortOrder);
                // At most MaxLinesPerFirstPage priced items are drawn on this page.
                IEnumerable<OrderDetail> First38 = _LineItems.Take(MaxLinesPerFirstPage);
                bool kcdSuccess = false;
                bool checkNonKCDItem = false;
                // checkNonKCDItem is set only for an order that is not Loaded, and only when at
                // least one of the first-page priced items has NonPDItem false. It decides whether
                // NonPDItem rows get the special colour and the "**" prefix.
                if (!order.Loaded)
                {
                    foreach (OrderDetail ls in First38)
                    {
                        if (!ls.NonPDItem)
                            checkNonKCDItem = true;
                    }
                }
                // For every row, the later colour assignments win. The special non-KCD colour
                // overrides the grey colour for optional items when both apply.
                foreach (OrderDetail ls in First38)
                {
                    bool itemFactorsPrice = true;
                    if (!ls.FactorPrice)
                        itemFactorsPrice = false;
                    // kcdSuccess records that at least one drawn row has NonPDItem set. The legend
                    // at the bottom needs this together with checkNonKCDItem.
                    if (ls.NonPDItem)
                        kcdSuccess = true;

                    // These colours are rebuilt for every row. The foreground starts black and may
                    // be replaced below. The grey (154, 154, 154) is used for items that do not
                    // count toward the totals.
                    XColor xBlankBackroundColor1 = new XColor();
                    xBlankBackroundColor1.A = 0;
                    xBlankBackroundColor1.R = 255;
                    xBlankBackroundColor1.G = 255;
                    xBlankBackroundColor1.B = 255;
                    XColor xBlankForegroundColor1 = new XColor();
                    xBlankForegroundColor1.A = 255;
                    xBlankForegroundColor1.R = 0;
                    xBlankForegroundColor1.G = 0;
                    xBlankForegroundColor1.B = 0;
                    XColor xBlankForegroundColor1b = new XColor();
                    xBlankForegroundColor1b.A = 255;
                    xBlankForegroundColor1b.R = 154;
                    xBlankForegroundColor1b.G = 154;
                    xBlankForegroundColor1b.B = 154;

                    XRect xLineItemNumber = new XRect(15.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 80.0, 16.0);
                    gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemNumber);
                    tf.Alignment = XParagraphAlignment.Left;

                    // In this loop every item has FactorPrice true, so the grey branch never
                    // applies here. Only the non-KCD colour can change the text colour.
                    if (!itemFactorsPrice)
                        xBlankForegroundColor1 = xBlankForegroundColor1b;
                    if (checkNonKCDItem == true && ls.NonPDItem)
                        xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                    var itemNum = new string(new char[0]);
                    // The "**" prefix ties the row to the "** Blue line items" legend drawn at the
                    // bottom.
                    if (checkNonKCDItem == true && ls.NonPDItem)
                    {
                        itemNum = String.Format("**{0}", ls.ProductNum);
                    }
                    else
                    {
                        itemNum = ls.ProductNum;
                    }
                    tf.DrawString(itemNum, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemNumber, XStringFormats.TopLeft);


                    XRect xLineItemPDItemNumber = new XRect(105.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 190, 16.0);
                    gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemPDItemNumber);
                    tf.Alignment = XParagraphAlignment.Left;
                    var itemDesc = String.Format("{0}", ls.ProductDesc);
                    // "[Optional]" marks items left out of the totals, which matches the last
                    // terms note.
                    if (!ls.FactorPrice)
                    {
                        itemDesc = String.Format("[Optional] {0}", ls.ProductDesc);
                    }
                    if (!itemFactorsPrice)
                        xBlankForegroundColor1 = xBlankForegroundColor1b;
                    if (checkNonKCDItem == true && ls.NonPDItem)
                        xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(itemDesc, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemPDItemNumber, XStringFormats.TopLeft);

                    XRect xLineItemQty = new XRect(300.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 25.0, 16.0);
                    gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemQty);
                    tf.Alignment = XParagraphAlignment.Center;
                    if (!itemFactorsPrice)
                        xBlankForegroundColor1 = xBlankForegroundColor1b;
                    if (checkNonKCDItem == true && ls.NonPDItem)
                        xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(ls.Qty.ToString(), itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemQty, XStringFormats.TopLeft);

                    XRect xLineItemUnitPrice = new XRect(330.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 70.0, 16.0);
                    gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemUnitPrice);
                    tf.Alignment = XParagraphAlignment.Right;
                    // The list price shown is UnitPrice plus PriceOverride. The override is added
                    // to the unit price, not used in place of it.
                    var line1 = StringHelper.Numbers.ConvertToCurrencyText(ls.UnitPrice + ls.PriceOverride);
                    if (!itemFactorsPrice)
                        xBlankForegroundColor1 = xBlankForegroundColor1b;
                    if (checkNonKCDItem == true && ls.NonPDItem)
                        xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(line1, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemUnitPrice, XStringFormats.TopLeft);

                    XRect xLineItemDiscPerc = new XRect(405.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 30.0, 16.0);
                    gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemDiscPerc);
                    tf.Alignment = XParagraphAlignment.Center;
                    if (!itemFactorsPrice)
                        xBlankForegroundColor1 = xBlankForegroundColor1b;
                    if (checkNonKCDItem == true && ls.NonPDItem)
                        xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                    // DiscountPercent is drawn as given. The numeric Discount is what the price
                    // maths below uses, so the two must agree.
                    tf.DrawString(ls.DiscountPercent, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemDiscPerc, XStringFormats.TopLeft);

                    XRect xLineItemDiscPrice = new XRect(445.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 70.0, 16.0);
                    gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemDiscPrice);
                    tf.Alignment = XParagraphAlignment.Right;
                    // Discounted price each = (UnitPrice + PriceOverride) × (100 − Discount) /
                    // 100. For example, (200 + 20) × (100 − 15) / 100 = 187.00.
                    var line2a = (ls.UnitPrice + ls.PriceOverride) * (100.0 - ls.Discount) / 100.0;
                    var line2 = StringHelper.Numbers.ConvertToCurrencyText(line2a);
                    if (!itemFactorsPrice)
                        xBlankForegroundColor1 = xBlankForegroundColor1b;
                    if (checkNonKCDItem == true && ls.NonPDItem)
                        xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(line2, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemDiscPrice, XStringFormats.TopLeft);

                    XRect xLineItemDiscLine = new XRect(523.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 70.0, 16.0);
                    gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemDiscLine);
                    tf.Alignment = XParagraphAlignment.Right;
                    var line3a = (ls.UnitPrice + ls.PriceOverride) * (100.0 - ls.Discount) / 100.0;
                    // Extended price = discounted price each × Qty, for example 187.00 × 3 =
                    // 561.00. This is computed per row and not checked against the totals drawn
                    // above.
                    var line3 = StringHelper.Numbers.ConvertToCurrencyText(line3a * ls.Qty);
                    if (!itemFactorsPrice)
                        xBlankForegroundColor1 = xBlankForegroundColor1b;
                    if (checkNonKCDItem == true && ls.NonPDItem)
                        xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(line3, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemDiscLine, XStringFormats.TopLeft);

                    // Each row moves down by LineItemVSpacing. With no bound other than the item
                    // count, MaxLinesPerFirstPage × LineItemVSpacing must fit between 261 and the
                    // bottom of the item box at 615.
                    dPosY += LineItemVSpacing;
                }


                // Optional items appear on this page only when the quote has one page in total,
                // and only if priced plus optional items fit within MaxLinesPerFirstPage together.
                // Otherwise none are drawn here, not even part of them.
                if (TotalPages == 1)
                {
                    if (First38.Count() < MaxLinesPerFirstPage)
                    {
                        if ((First38.Count() + _OptionalLineItems.Count()) <= MaxLinesPerFirstPage)
                        {
                            // These rows continue from the dPosY left by the priced rows, so they
                            // always follow all priced items.
                            foreach (OrderDetail ls in _OptionalLineItems)
                            {
                                bool itemFactorsPrice = true;
                                if (!ls.FactorPrice)
                                    itemFactorsPrice = false;
                                if (ls.NonPDItem)
                                    kcdSuccess = true;

                                XColor xBlankBackroundColor1 = new XColor();
                                xBlankBackroundColor1.A = 0;
                                xBlankBackroundColor1.R = 255;
                                xBlankBackroundColor1.G = 255;
                                xBlankBackroundColor1.B = 255;
                                XColor xBlankForegroundColor1 = new XColor();
                                xBlankForegroundColor1.A = 255;
                                xBlankForegroundColor1.R = 0;
                                xBlankForegroundColor1.G = 0;
                                xBlankForegroundColor1.B = 0;
                                XColor xBlankForegroundColor1b = new XColor();
                                xBlankForegroundColor1b.A = 255;
                                xBlankForegroundColor1b.R = 154;
                                xBlankForegroundColor1b.G = 154;
                                xBlankForegroundColor1b.B = 154;

                                XRect xLineItemNumber = new XRect(15.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 80.0, 16.0);
                                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemNumber);
                                tf.Alignment = XParagraphAlignment.Left;
                                // In this loop FactorPrice is false, so rows draw grey in the
                                // italic font unless the non-KCD colour overrides it.
                                if (!itemFactorsPrice)
                                    xBlankForegroundColor1 = xBlankForegroundColor1b;
                                if (checkNonKCDItem == true && ls.NonPDItem)
                                    xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                                var itemNum = new string(new char[0]);
                                if (checkNonKCDItem == true && ls.NonPDItem)
                                {
                                    itemNum = String.Format("**{0}", ls.ProductNum);
                                }
                                else
                                {
                                    itemNum = ls.ProductNum;
                                }
                                tf.DrawString(itemNum, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemNumber, XStringFormats.TopLeft);


                                XRect xLineItemPDItemNumber = new XRect(105.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 190, 16.0);
                                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemPDItemNumber);
                                tf.Alignment = XParagraphAlignment.Left;
                                var itemDesc = String.Format("{0}", ls.ProductDesc);
                                if (!ls.FactorPrice)
                                {
                                    itemDesc = String.Format("[Optional] {0}", ls.ProductDesc);
                                }

                                if (!itemFactorsPrice)
                                    xBlankForegroundColor1 = xBlankForegroundColor1b;
                                if (checkNonKCDItem == true && ls.NonPDItem)
                                    xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                                tf.DrawString(itemDesc, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemPDItemNumber, XStringFormats.TopLeft);

                                XRect xLineItemQty = new XRect(300.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 25.0, 16.0);
                                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemQty);
                                tf.Alignment = XParagraphAlignment.Center;
                                if (!itemFactorsPrice)
                                    xBlankForegroundColor1 = xBlankForegroundColor1b;
                                if (checkNonKCDItem == true && ls.NonPDItem)
                                    xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                                tf.DrawString(ls.Qty.ToString(), itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemQty, XStringFormats.TopLeft);

                                XRect xLineItemUnitPrice = new XRect(330.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 70.0, 16.0);
                                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemUnitPrice);
                                tf.Alignment = XParagraphAlignment.Right;
                                var line1 = StringHelper.Numbers.ConvertToCurrencyText(ls.UnitPrice + ls.PriceOverride);
                                if (!itemFactorsPrice)
                                    xBlankForegroundColor1 = xBlankForegroundColor1b;
                                if (checkNonKCDItem == true && ls.NonPDItem)
                                    xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                                tf.DrawString(line1, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemUnitPrice, XStringFormats.TopLeft);

                                XRect xLineItemDiscPerc = new XRect(405.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 30.0, 16.0);
                                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemDiscPerc);
                                tf.Alignment = XParagraphAlignment.Center;
                                if (!itemFactorsPrice)
                                    xBlankForegroundColor1 = xBlankForegroundColor1b;
                                if (checkNonKCDItem == true && ls.NonPDItem)
                                    xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                                tf.DrawString(ls.DiscountPercent, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemDiscPerc, XStringFormats.TopLeft);

                                XRect xLineItemDiscPrice = new XRect(445.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 70.0, 16.0);
                                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemDiscPrice);
                                tf.Alignment = XParagraphAlignment.Right;
                                // The same discount formula as the priced rows is used. These
                                // amounts appear on the row but are not in the totals.
                                var line2a = (ls.UnitPrice + ls.PriceOverride) * (100.0 - ls.Discount) / 100.0;
                                var line2 = StringHelper.Numbers.ConvertToCurrencyText(line2a);
                                if (!itemFactorsPrice)
                                    xBlankForegroundColor1 = xBlankForegroundColor1b;
                                if (checkNonKCDItem == true && ls.NonPDItem)
                                    xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                                tf.DrawString(line2, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemDiscPrice, XStringFormats.TopLeft);

                                XRect xLineItemDiscLine = new XRect(523.0 + xLeftOffSetAdjust, dPosY + yTopOffSetAdjust, 70.0, 16.0);
                                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor1), xLineItemDiscLine);
                                tf.Alignment = XParagraphAlignment.Right;
                                var line3a = (ls.UnitPrice + ls.PriceOverride) * (100.0 - ls.Discount) / 100.0;
                                var line3 = StringHelper.Numbers.ConvertToCurrencyText(line3a * ls.Qty);
                                if (!itemFactorsPrice)
                                    xBlankForegroundColor1 = xBlankForegroundColor1b;
                                if (checkNonKCDItem == true && ls.NonPDItem)
                                    xBlankForegroundColor1 = xTbNonKCD_ForegroundColor;
                                tf.DrawString(line3, itemFactorsPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlankForegroundColor1), xLineItemDiscLine, XStringFormats.TopLeft);

                                dPosY += LineItemVSpacing;
                            }
                        }
                    }
                }


                //Non KDC (within audited KCD)
                if (kcdSuccess && checkNonKCDItem)
                {
                    // An opaque white fill. It is drawn at x = 450 on the same lines (y = 695 and
                    // 705) as the first two terms notes, and it covers any part of those notes
                    // that runs past x = 450.
                    XColor xOptionalActiveBoxFill = new XColor();
                    xOptionalActiveBoxFill.A = 255;
                    xOptionalActiveBoxFill.R = 255;
                    xOptionalActiveBoxFill.G = 255;
                    xOptionalActiveBoxFill.B = 255;
                    XColor xOptionalActiveLblForegroundColor = new XColor();
                    xOptionalActiveLblForegroundColor.A = 255;
                    xOptionalActiveLblForegroundColor.R = 0;
                    // This blue is the colour the legend text uses. Its wording refers to blue
                    // rows, so it assumes xTbNonKCD_ForegroundColor is also blue.
                    xOptionalActiveLblForegroundColor.G = 90;
                    xOptionalActiveLblForegroundColor.B = 255;

                    XFont nonKCDItemLblFont = new XFont(@"Arial", 9);
                    XRect xNonKCDStar = new XRect(450.0 + xLeftOffSetAdjust, 695.0 + yTopOffSetAdjust, 150.0, 10.0);
                    gfxQuote.DrawRectangle(new XSolidBrush(xOptionalActiveBoxFill), xNonKCDStar);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("** Blue line items will not be present", nonKCDItemLblFont, new XSolidBrush(xOptionalActiveLblForegroundColor), xNonKCDStar, XStringFormats.TopLeft);

                    XFont nonKCDItemLblFontB = new XFont(@"Arial", 9);
                    // The second legend line is indented 10 points so that it lines up after the
                    // "** " of the first line.
                    XRect xNonKCDStarB = new XRect(460.0 + xLeftOffSetAdjust, 705.0 + yTopOffSetAdjust, 150.0, 10.0);
                    gfxQuote.DrawRectangle(new XSolidBrush(xOptionalActiveBoxFill), xNonKCDStarB);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("in the audited KCD.", nonKCDItemLblFontB, new XSolidBrush(xOptionalActiveLblForegroundColor), xNonKCDStarB, XStringFormats.TopLeft);
                }

                //Page Number
                string sPageNumber = "1";
                // An opaque white background, so the page-number strip covers anything drawn under
                // it at y = 773 to 791.
                XColor xBlankBackroundColor2 = new XColor();
                xBlankBackroundColor2.A = 255;
                xBlankBackroundColor2.R = 255;
                xBlankBackroundColor2.G = 255;
                xBlankBackroundColor2.B = 255;
                XColor xBlankForegroundColor2 = new XColor();
                xBlankForegroundColor2.A = 255;
                xBlankForegroundColor2.R = 0;
                xBlankForegroundColor2.G = 0;
                xBlankForegroundColor2.B = 0;
                XRect xPageTitle = new XRect(10.0 + xLeftOffSetAdjust, 773 + yTopOffSetAdjust, 590.0, 18.0);
                gfxQuote.DrawRectangle(new XSolidBrush(xBlankBackroundColor2), xPageTitle);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(string.Format("Page {0} of {1}", sPageNumber, TotalPages), xFont_A10, new XSolidBrush(xBlankForegroundColor2), xPageTitle, XStringFormats.TopLeft);


            }
            catch (Exception E)
            {
                // Any failure, including a null order field or a missing logo file read, ends
                // drawing at that point. The caller still gets the page with whatever was drawn
                // before the failure.
                Console.WriteLine(E.Message);
            }
            return page1;
        }
    }
}
