/*
 * Builds the continuation pages of a price-quote PDF with PDFsharp, one US Letter page for each
 * page after the first. Each pass of the loop adds a page to the caller's PdfDocument and draws
 * the logo, the fixed header boxes, column titles, footer notes and a "Page n of m" line. It then
 * writes its slice of price-factored order lines, continuing after the lines that
 * MaxLinesPerFirstPage reserves for page one. Optional lines that are not factored into totals are
 * appended only on the last page, and only if they fit. Fonts, spacing, page capacities and the
 * non-KCD colour come from fields of the partial window class; line items are read from
 * _CurrentOrder, while header text comes from the order argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System.Windows.Threading;
using PurchaseManager.UI.Forms;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for QuotesReportWindow.xaml
    /// </summary>
    public partial class QuotesReportWindow : Window
    {
        /* --- additional pages --- */

        /* --- ProductPrice --- */
        private List<PdfPage> CreatePriceQuote_AdditionalPage(PdfDocument document, Order order, bool ShowDates, int TotalPages)
        {
            // Holds only the pages finished without an exception. AddPage has already put every
            // page into document, so the returned list can be shorter than the number of pages
            // added.
            List<PdfPage> tmpPgs = new List<PdfPage>();
            // TotalPages counts the first page, so one fewer continuation page is needed. With
            // TotalPages of 1 or less the loop below never runs, nothing is added to document and
            // an empty list is returned.
            int AdditionalPages = TotalPages - 1;
            // Declared outside the page loop, so once any pass sets it true it stays true for
            // every later page. It decides whether lines flagged NonPDItem get the "**" marker and
            // the special foreground colour.
            bool NonKCDItems = false;

            if (AdditionalPages > 0)
            {
                // z numbers the continuation pages from 1. It drives both the slice of lines taken
                // for this page and the printed page number (z + 1).
                for (int z = 1; z <= AdditionalPages; z++)
                {
                    // Both queries are deferred LINQ, so they are rebuilt on every page and
                    // re-enumerate _CurrentOrder.OrderDetails each time they are used, including
                    // each Count() call below. Ordering by SortOrder keeps the split between pages
                    // stable, so the slices taken for consecutive pages follow on from each other.
                    var FactoredLines = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == true).OrderBy(od => od.SortOrder);
                    // Lines with FactorPrice false are the optional items that are listed but not
                    // counted in totals. They are printed only after all factored lines, on the
                    // final page.
                    var NonFactoredLines = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == false).OrderBy(od => od.SortOrder);
                    // The scan runs only when the order argument reports Loaded as false. When
                    // Loaded is true, NonKCDItems stays false and no line gets the "**" marker or
                    // the special colour.
                    if (!order.Loaded)
                    {
                        // Only factored lines are scanned, so optional lines never turn
                        // NonKCDItems on.
                        foreach (OrderDetail od in FactoredLines)
                        {
                            // The flag turns on when at least one factored line is not flagged
                            // NonPDItem. As a result, NonPDItem lines are marked only when they
                            // share the order with lines that lack that flag.
                            if (!od.NonPDItem) NonKCDItems = true;
                        }
                    }
                    // Reset on each page. It is set when any factored line drawn on this page is
                    // flagged NonPDItem, and together with NonKCDItems it decides whether the
                    // footnote explaining the "**" marker is printed on this page.
                    bool HasFactoredNonKCD = false;
                    var OrderLines = FactoredLines.Skip(MaxLinesPerFirstPage + ((z - 1) * MaxLinesPerAdditionalPage)).Take(MaxLinesPerAdditionalPage);
                    // The page joins the document here, before any drawing, so it stays in the
                    // document even if the drawing below throws.
                    PdfPage additionalpage = document.AddPage();
                    // An exception while drawing ends work on this page only. The message goes to
                    // the console, the page is not added to tmpPgs, and the loop continues with
                    // the next z.
                    try
                    {
                        double oY = 72;

                        // 612 by 792 points is US Letter at 72 points per inch. Every coordinate
                        // below is in points from the top-left corner.
                        additionalpage.Width = 612;
                        additionalpage.Height = 792;

                        // XGraphics draws shapes and images, and XTextFormatter lays text out
                        // inside a rectangle. The formatter's Alignment carries over between
                        // calls, which is why it is set again before each DrawString.
                        XGraphics gfx = XGraphics.FromPdfPage(additionalpage);
                        XTextFormatter tf = new XTextFormatter(gfx);

                        // x and y stay 0 and are added to every coordinate, so they act as a
                        // single offset for the whole layout.
                        double x = 0;
                        double y = 0;
                        {
                            // Logo
                            string image_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\QuavivanBWLogo320x76.png";
                            // The default logo path is under LocalApplicationData. Users whose
                            // UserType is not REP (compared case-insensitively through ToUpper)
                            // get the copy under SupportPath instead, but only if that file
                            // exists; otherwise the default path stays.
                            if (_MainWindow.UserInformation.UserType.ToUpper() != "REP" && System.IO.File.Exists(_MainWindow.SupportPath + @"IMAGES\QuavivanBWLogo320x76.png"))
                                image_path = _MainWindow.SupportPath + @"IMAGES\QuavivanBWLogo320x76.png";

                            // This is the download target folder. It is the same folder as the
                            // default image_path, so a downloaded logo is found by the existence
                            // check that follows.
                            string localImagesFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\";
                            // image_path can point at SupportPath only when that file exists. So
                            // whenever this branch runs, it holds the LocalApplicationData path,
                            // and a fresh download lands exactly where the next check looks.
                            if (!System.IO.File.Exists(image_path))
                            {
                                // Dispatcher.Invoke runs the download through the window's
                                // dispatcher and waits for it to finish, so the logo check below
                                // sees its outcome. Background priority lets higher-priority
                                // dispatcher work run first.
                                this.Dispatcher.Invoke(() =>
                                {
                                    string un = "YOUR_SFTP_USERNAME";
                                    string pswd = "YOUR_SFTP_PASSWORD";
                                    // The host name is produced by Security.Decrypt from a stored
                                    // value. The user name, password and fixed port 22 go straight
                                    // into the SFTPCredentials.
                                    string host = Security.Decrypt("MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=", "YOUR_DECRYPTION_KEY");
                                    SFTPCredentials creds = new SFTPCredentials
                                    {
                                        Host = host,
                                        Port = 22,
                                        UserName = un,
                                        Password = pswd
                                    };
                                    // Fetches the logo file from the remote root directory into
                                    // localImagesFolder. The boolean result only controls the
                                    // audible signal; a failed download leaves the file missing,
                                    // and the page is drawn without a logo.
                                    bool DownloadedNewLogo = GTPWEBSRV1.SFTPDownloadFile(creds, "QuavivanBWLogo320x76.png", @"/", localImagesFolder);
                                    // TripleBeep signals a successful download audibly and has no
                                    // effect on the PDF.
                                    if (DownloadedNewLogo) Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                                }, DispatcherPriority.Background);
                            }
                            // Checked again after the download attempt. If the file is still
                            // missing, this page simply has no logo and drawing continues.
                            if (System.IO.File.Exists(image_path))
                            {
                                // The image is loaded from disk again for every continuation page.
                                var logo = PdfSharp.Drawing.XImage.FromFile(image_path);
                                // Drawn at the top-left corner at a fixed size in points,
                                // regardless of the image's pixel dimensions.
                                gfx.DrawImage(logo, 10 + x, 10 + y, 160.008223214495, 38.0019530134426);
                            }
                        }


                        // Header //
                        // box description white outer
                        XColor bgWhite_all1 = new XColor();
                        bgWhite_all1.A = 255;
                        bgWhite_all1.R = 255;
                        bgWhite_all1.G = 255;
                        bgWhite_all1.B = 255;
                        XColor fBlack_all1 = new XColor();
                        fBlack_all1.A = 255;
                        fBlack_all1.R = 0;
                        fBlack_all1.G = 0;
                        fBlack_all1.B = 0;
                        XPen BorderBlack_all1 = new XPen(fBlack_all1, 1.25);
                        // This is the large frame around the line-item area, running from y 155 to
                        // 685. Item rows start at 161, just inside its top edge, and the footer
                        // notes begin at 695, just below it.
                        XRect rect_all1 = new XRect(10 + x, 155 + y, 590, 530);
                        gfx.DrawRectangle(BorderBlack_all1, new XSolidBrush(bgWhite_all1), rect_all1);

                        // box description white outer
                        XColor bgWhite_all2 = new XColor();
                        bgWhite_all2.A = 255;
                        bgWhite_all2.R = 255;
                        bgWhite_all2.G = 255;
                        bgWhite_all2.B = 255;
                        XColor fBlack_all2 = new XColor();
                        fBlack_all2.A = 255;
                        fBlack_all2.R = 0;
                        fBlack_all2.G = 0;
                        fBlack_all2.B = 0;
                        XPen BorderBlack_all2 = new XPen(fBlack_all2, 1.25);
                        // The four small boxes at x 380/489 and y 40/79 form a two-by-two grid.
                        // The top row frames Quote Date and Quote No. with their values; the
                        // bottom row frames the Project Number label and value.
                        XRect rect_all2 = new XRect(380 + x, 40 + y, 110, 40);
                        gfx.DrawRectangle(BorderBlack_all2, new XSolidBrush(bgWhite_all2), rect_all2);

                        // box description white outer
                        XColor bgWhite_all3 = new XColor();
                        bgWhite_all3.A = 255;
                        bgWhite_all3.R = 255;
                        bgWhite_all3.G = 255;
                        bgWhite_all3.B = 255;
                        XColor fBlack_all3 = new XColor();
                        fBlack_all3.A = 255;
                        fBlack_all3.R = 0;
                        fBlack_all3.G = 0;
                        fBlack_all3.B = 0;
                        XPen BorderBlack_all3 = new XPen(fBlack_all3, 1.25);
                        XRect rect_all3 = new XRect(489 + x, 40 + y, 110, 40);
                        gfx.DrawRectangle(BorderBlack_all3, new XSolidBrush(bgWhite_all3), rect_all3);

                        // box description white outer
                        XColor bgWhite_all4 = new XColor();
                        bgWhite_all4.A = 255;
                        bgWhite_all4.R = 255;
                        bgWhite_all4.G = 255;
                        bgWhite_all4.B = 255;
                        XColor fBlack_all4 = new XColor();
                        fBlack_all4.A = 255;
                        fBlack_all4.R = 0;
                        fBlack_all4.G = 0;
                        fBlack_all4.B = 0;
                        XPen BorderBlack_all4 = new XPen(fBlack_all4, 1.25);
                        XRect rect_all4 = new XRect(380 + x, 79 + y, 110, 30);
                        gfx.DrawRectangle(BorderBlack_all4, new XSolidBrush(bgWhite_all4), rect_all4);

                        // box description white outer
                        XColor bgWhite_all5 = new XColor();
                        bgWhite_all5.A = 255;
                        bgWhite_all5.R = 255;
                        bgWhite_all5.G = 255;
                        bgWhite_all5.B = 255;
                        XColor fBlack_all5 = new XColor();
                        fBlack_all5.A = 255;
                        fBlack_all5.R = 0;
                        fBlack_all5.G = 0;
                        fBlack_all5.B = 0;
                        XPen BorderBlack_all5 = new XPen(fBlack_all5, 1.25);
                        XRect rect_all5 = new XRect(489 + x, 79 + y, 110, 30);
                        gfx.DrawRectangle(BorderBlack_all5, new XSolidBrush(bgWhite_all5), rect_all5);

                        // start content of box
                        // Model
                        XColor bgWhite1 = new XColor();
                        // With alpha 0 this fill brush is fully transparent, so its DrawRectangle
                        // call paints nothing visible and only the text drawn into the same
                        // rectangle shows. The same pattern repeats for every labelled box below.
                        bgWhite1.A = 0;
                        bgWhite1.R = 255;
                        bgWhite1.G = 255;
                        bgWhite1.B = 255;
                        XColor fBlack1 = new XColor();
                        fBlack1.A = 255;
                        fBlack1.R = 0;
                        fBlack1.G = 0;
                        fBlack1.B = 0;
                        // Column titles sit in one row at y 138, just above the frame. Their x
                        // positions roughly line up with the item columns drawn at row_start:
                        // Model# at 15, description at 105, Qty at 300, list price at 330, Disc. %
                        // at 405, discounted price at 445 and extended price at 523.
                        XRect rect1 = new XRect(10 + x, 138 + y, 85, 15);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite1), rect1);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Model#", xFont_A10B, new XSolidBrush(fBlack1), rect1, XStringFormats.TopLeft);

                        // Product Description
                        XColor bgWhite2 = new XColor();
                        bgWhite2.A = 0;
                        bgWhite2.R = 255;
                        bgWhite2.G = 255;
                        bgWhite2.B = 255;
                        XColor fBlack2 = new XColor();
                        fBlack2.A = 255;
                        fBlack2.R = 0;
                        fBlack2.G = 0;
                        fBlack2.B = 0;
                        XRect rect2 = new XRect(105 + x, 138 + y, 175, 15);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite2), rect2);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Product Description", xFont_A10B, new XSolidBrush(fBlack2), rect2, XStringFormats.TopLeft);


                        // List Price
                        XColor bgWhite5 = new XColor();
                        bgWhite5.A = 0;
                        bgWhite5.R = 255;
                        bgWhite5.G = 255;
                        bgWhite5.B = 255;
                        XColor fBlack5 = new XColor();
                        fBlack5.A = 255;
                        fBlack5.R = 0;
                        fBlack5.G = 0;
                        fBlack5.B = 0;
                        XRect rect5 = new XRect(325 + x, 138 + y, 70, 15);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite5), rect5);
                        // Right alignment inside the 70-point box keeps this title flush with the
                        // right-aligned price figures in the rows below.
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString("List Price", xFont_A10B, new XSolidBrush(fBlack5), rect5, XStringFormats.TopLeft);


                        // In-House Document: Quavivan Price Quotation 
                        XColor bgWhite6 = new XColor();
                        bgWhite6.A = 0;
                        bgWhite6.R = 255;
                        bgWhite6.G = 255;
                        bgWhite6.B = 255;
                        XColor fBlack6 = new XColor();
                        fBlack6.A = 255;
                        fBlack6.R = 0;
                        fBlack6.G = 0;
                        fBlack6.B = 0;
                        // The large bold title block sits at the top right, above the quote date
                        // and quote number boxes.
                        XRect rect6 = new XRect(430 + x, 10 + y, 170, 26);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite6), rect6);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("PRICE QUOTATION", xFont_A18B, new XSolidBrush(fBlack6), rect6, XStringFormats.TopLeft);


                        // Disc. %
                        XColor bgWhite7 = new XColor();
                        bgWhite7.A = 0;
                        bgWhite7.R = 255;
                        bgWhite7.G = 255;
                        bgWhite7.B = 255;
                        XColor fBlack7 = new XColor();
                        fBlack7.A = 255;
                        fBlack7.R = 0;
                        fBlack7.G = 0;
                        fBlack7.B = 0;
                        XRect rect7 = new XRect(395 + x, 138 + y, 40, 15);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite7), rect7);
                        // Centred to line up with the centred discount percentages in the rows
                        // below.
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Disc. %", xFont_A10B, new XSolidBrush(fBlack7), rect7, XStringFormats.TopLeft);


                        // Qty
                        XColor bgWhite8 = new XColor();
                        bgWhite8.A = 0;
                        bgWhite8.R = 255;
                        bgWhite8.G = 255;
                        bgWhite8.B = 255;
                        XColor fBlack8 = new XColor();
                        fBlack8.A = 255;
                        fBlack8.R = 0;
                        fBlack8.G = 0;
                        fBlack8.B = 0;
                        XRect rect8 = new XRect(300 + x, 138 + y, 25, 15);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite8), rect8);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Qty", xFont_A10B, new XSolidBrush(fBlack8), rect8, XStringFormats.TopLeft);


                        // Ext. Price
                        XColor bgWhite11 = new XColor();
                        bgWhite11.A = 0;
                        bgWhite11.R = 255;
                        bgWhite11.G = 255;
                        bgWhite11.B = 255;
                        XColor fBlack11 = new XColor();
                        fBlack11.A = 255;
                        fBlack11.R = 0;
                        fBlack11.G = 0;
                        fBlack11.B = 0;
                        XRect rect11 = new XRect(523 + x, 138 + y, 70, 15);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite11), rect11);
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString("Ext. Price", xFont_A10B, new XSolidBrush(fBlack11), rect11, XStringFormats.TopLeft);




                        // In-House Document: PRICE QUOTE NO. Input-Data.
                        XColor bgWhite13 = new XColor();
                        bgWhite13.A = 0;
                        bgWhite13.R = 255;
                        bgWhite13.G = 255;
                        bgWhite13.B = 255;
                        XColor fBlack13 = new XColor();
                        fBlack13.A = 255;
                        fBlack13.R = 0;
                        fBlack13.G = 0;
                        fBlack13.B = 0;
                        // This is the label for the top-right box of the grid; its value is drawn
                        // just beneath it at 500, 62.
                        XRect rect13 = new XRect(500 + x, 45 + y, 90, 16);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite13), rect13);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Quote No.", xFont_A10B, new XSolidBrush(fBlack13), rect13, XStringFormats.TopLeft);


                        // In-House Document: DATE Input-Data.
                        XColor bgWhite14 = new XColor();
                        bgWhite14.A = 0;
                        bgWhite14.R = 255;
                        bgWhite14.G = 255;
                        bgWhite14.B = 255;
                        XColor fBlack14 = new XColor();
                        fBlack14.A = 255;
                        fBlack14.R = 0;
                        fBlack14.G = 0;
                        fBlack14.B = 0;
                        XRect rect14 = new XRect(387 + x, 45 + y, 90, 16);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite14), rect14);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Quote Date", xFont_A10B, new XSolidBrush(fBlack14), rect14, XStringFormats.TopLeft);


                        // In-House Document: Project Number label.
                        XColor bgWhite15 = new XColor();
                        bgWhite15.A = 0;
                        bgWhite15.R = 255;
                        bgWhite15.G = 255;
                        bgWhite15.B = 255;
                        XColor fBlack15 = new XColor();
                        fBlack15.A = 255;
                        fBlack15.R = 0;
                        fBlack15.G = 0;
                        fBlack15.B = 0;
                        // The Project Number label sits in the lower-left grid box, and its value
                        // goes into the lower-right box at 500, 88 rather than below the label.
                        XRect rect15 = new XRect(387 + x, 86 + y, 95, 16);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite15), rect15);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Project Number", xFont_A10B, new XSolidBrush(fBlack15), rect15, XStringFormats.TopLeft);


                        // Phone  
                        XColor bgWhite16 = new XColor();
                        bgWhite16.A = 0;
                        bgWhite16.R = 255;
                        bgWhite16.G = 255;
                        bgWhite16.B = 255;
                        XColor fBlack16 = new XColor();
                        fBlack16.A = 255;
                        fBlack16.R = 0;
                        fBlack16.G = 0;
                        fBlack16.B = 0;
                        // The contact lines are stacked on the left under the logo: the company
                        // line at y 50, the address at 65 and the phone line at 80, each 290
                        // points wide.
                        XRect rect16 = new XRect(10 + x, 80 + y, 290, 18);


                        gfx.DrawRectangle(new XSolidBrush(bgWhite16), rect16);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Tel: (555) 555-0100 Fax: (555) 555-0101", xFont_A10, new XSolidBrush(fBlack16), rect16, XStringFormats.TopLeft);

                        // Disc. Price Ea.
                        XColor bgWhite23 = new XColor();
                        bgWhite23.A = 0;
                        bgWhite23.R = 255;
                        bgWhite23.G = 255;
                        bgWhite23.B = 255;
                        XColor fBlack23 = new XColor();
                        fBlack23.A = 255;
                        fBlack23.R = 0;
                        fBlack23.G = 0;
                        fBlack23.B = 0;
                        XRect rect23 = new XRect(445 + x, 138 + y, 70, 15);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite23), rect23);

                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString("Disc. Price Ea.", xFont_A10B, new XSolidBrush(fBlack23), rect23, XStringFormats.TopLeft);



                        // Quote validity
                        XColor bgWhite24 = new XColor();
                        bgWhite24.A = 0;
                        bgWhite24.R = 255;
                        bgWhite24.G = 255;
                        bgWhite24.B = 255;
                        XColor fBlack24 = new XColor();
                        fBlack24.A = 255;
                        fBlack24.R = 0;
                        fBlack24.G = 0;
                        fBlack24.B = 0;
                        // The footer notes are fixed text stacked every 10 points from y 695 to
                        // 745 in the 9-point font. Each spans the full 590-point width, and they
                        // print on every continuation page.
                        XRect rect24 = new XRect(10 + x, 695 + y, 590, 10);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite24), rect24);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("* This price quote is valid for 30 days from the date but only up to the end of the fiscal year.", xFont_A9, new XSolidBrush(fBlack24), rect24, XStringFormats.TopLeft);


                        // Prior year pricing
                        XColor bgWhite25 = new XColor();
                        bgWhite25.A = 0;
                        bgWhite25.R = 255;
                        bgWhite25.G = 255;
                        bgWhite25.B = 255;
                        XColor fBlack25 = new XColor();
                        fBlack25.A = 255;
                        fBlack25.R = 0;
                        fBlack25.G = 0;
                        fBlack25.B = 0;
                        XRect rect25 = new XRect(10 + x, 705 + y, 590, 10);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite25), rect25);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("* All quoted pricing issued in the previous year is invalid at the beginning of the new year.", xFont_A9, new XSolidBrush(fBlack25), rect25, XStringFormats.TopLeft);


                        // Online orders
                        XColor bgWhite26 = new XColor();
                        bgWhite26.A = 0;
                        bgWhite26.R = 255;
                        bgWhite26.G = 255;
                        bgWhite26.B = 255;
                        XColor fBlack26 = new XColor();
                        fBlack26.A = 255;
                        fBlack26.R = 0;
                        fBlack26.G = 0;
                        fBlack26.B = 0;
                        XRect rect26 = new XRect(10 + x, 715 + y, 590, 10);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite26), rect26);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("* Online orders must be submitted with a PlayDesigner KCD file. Only Structure tabs must be locked.", xFont_A9, new XSolidBrush(fBlack26), rect26, XStringFormats.TopLeft);


                        // Prices may not include shipping, installation, safety surfacing or applicable taxes.
                        XColor bgWhite27 = new XColor();
                        bgWhite27.A = 0;
                        bgWhite27.R = 255;
                        bgWhite27.G = 255;
                        bgWhite27.B = 255;
                        XColor fBlack27 = new XColor();
                        fBlack27.A = 255;
                        fBlack27.R = 0;
                        fBlack27.G = 0;
                        fBlack27.B = 0;
                        XRect rect27 = new XRect(10 + x, 725 + y, 590, 10);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite27), rect27);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("* Prices may not include shipping, installation, safety surfacing or applicable taxes.", xFont_A9, new XSolidBrush(fBlack27), rect27, XStringFormats.TopLeft);


                        // Freight margin
                        XColor bgWhite28 = new XColor();
                        bgWhite28.A = 0;
                        bgWhite28.R = 255;
                        bgWhite28.G = 255;
                        bgWhite28.B = 255;
                        XColor fBlack28 = new XColor();
                        fBlack28.A = 255;
                        fBlack28.R = 0;
                        fBlack28.G = 0;
                        fBlack28.B = 0;
                        XRect rect28 = new XRect(10 + x, 735 + y, 590, 10);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite28), rect28);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("* Allow a margin of at least 15% over freight estimate due to fluctuations of freight costs.", xFont_A9, new XSolidBrush(fBlack28), rect28, XStringFormats.TopLeft);



                        // Optional items
                        XColor bgWhite30 = new XColor();
                        bgWhite30.A = 0;
                        bgWhite30.R = 255;
                        bgWhite30.G = 255;
                        bgWhite30.B = 255;
                        XColor fBlack30 = new XColor();
                        fBlack30.A = 255;
                        fBlack30.R = 0;
                        fBlack30.G = 0;
                        fBlack30.B = 0;
                        XRect rect30 = new XRect(10 + x, 745 + y, 590, 10);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite30), rect30);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("* Optional item prices are not factored into the quote totals and may not include freight and other charges. Please call for more information.", xFont_A9, new XSolidBrush(fBlack30), rect30, XStringFormats.TopLeft);

                        // Address
                        XColor bgWhite33 = new XColor();
                        bgWhite33.A = 0;
                        bgWhite33.R = 255;
                        bgWhite33.G = 255;
                        bgWhite33.B = 255;
                        XColor fBlack33 = new XColor();
                        fBlack33.A = 255;
                        fBlack33.R = 0;
                        fBlack33.G = 0;
                        fBlack33.B = 0;
                        XRect rect33 = new XRect(10 + x, 65 + y, 290, 18);


                        gfx.DrawRectangle(new XSolidBrush(bgWhite33), rect33);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("123 North Valley Drive", xFont_A10, new XSolidBrush(fBlack33), rect33, XStringFormats.TopLeft);

                        // Company line
                        XColor bgWhite34 = new XColor();
                        bgWhite34.A = 0;
                        bgWhite34.R = 255;
                        bgWhite34.G = 255;
                        bgWhite34.B = 255;
                        XColor fBlack34 = new XColor();
                        fBlack34.A = 255;
                        fBlack34.R = 0;
                        fBlack34.G = 0;
                        fBlack34.B = 0;
                        XRect rect34 = new XRect(10 + x, 50 + y, 290, 18);


                        gfx.DrawRectangle(new XSolidBrush(bgWhite34), rect34);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("A ZalviRia Company", xFont_A10, new XSolidBrush(fBlack34), rect34, XStringFormats.TopLeft);


                        // Review notice
                        XColor bgWhite36 = new XColor();
                        bgWhite36.A = 0;
                        bgWhite36.R = 255;
                        bgWhite36.G = 255;
                        bgWhite36.B = 255;
                        XColor fBlack36 = new XColor();
                        fBlack36.A = 255;
                        fBlack36.R = 0;
                        fBlack36.G = 0;
                        fBlack36.B = 0;
                        // This notice box is 600 wide, 10 points wider than the notes above it,
                        // and sits between the notes and the page number.
                        XRect rect36 = new XRect(10 + x, 759 + y, 600, 14);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite36), rect36);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.", xFont_A9, new XSolidBrush(fBlack36), rect36, XStringFormats.TopLeft);

                        // Project Info 
                        XColor bgWhite37 = new XColor();
                        bgWhite37.A = 0;
                        bgWhite37.R = 255;
                        bgWhite37.G = 255;
                        bgWhite37.B = 255;
                        XColor fBlack37 = new XColor();
                        fBlack37.A = 255;
                        fBlack37.R = 0;
                        fBlack37.G = 0;
                        fBlack37.B = 0;
                        XRect rect37 = new XRect(10 + x, 110 + y, 350, 23);


                        gfx.DrawRectangle(new XSolidBrush(bgWhite37), rect37);
                        tf.Alignment = XParagraphAlignment.Left;
                        // The project name comes from the order argument and is drawn in the
                        // larger bold font. The text formatter lays it out within the 350-by-23
                        // box.
                        tf.DrawString(order.ProjectName, xFont_A14B, new XSolidBrush(fBlack37), rect37, XStringFormats.TopLeft);

                        // Project Number value
                        XColor bgWhite38 = new XColor();
                        bgWhite38.A = 0;
                        bgWhite38.R = 255;
                        bgWhite38.G = 255;
                        bgWhite38.B = 255;
                        XColor fBlack38 = new XColor();
                        fBlack38.A = 255;
                        fBlack38.R = 0;
                        fBlack38.G = 0;
                        fBlack38.B = 0;
                        XRect rect38 = new XRect(500 + x, 88 + y, 95, 16);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite38), rect38);
                        tf.Alignment = XParagraphAlignment.Left;
                        // The project number, quote date and quote number are strings taken from
                        // the order and drawn as they are in the 9-point font, with no formatting
                        // applied here.
                        tf.DrawString(order.ProjectNumber, xFont_C9, new XSolidBrush(fBlack38), rect38, XStringFormats.TopLeft);

                        // Quote Date value
                        XColor bgWhite39 = new XColor();
                        bgWhite39.A = 0;
                        bgWhite39.R = 255;
                        bgWhite39.G = 255;
                        bgWhite39.B = 255;
                        XColor fBlack39 = new XColor();
                        fBlack39.A = 255;
                        fBlack39.R = 0;
                        fBlack39.G = 0;
                        fBlack39.B = 0;
                        XRect rect39 = new XRect(387 + x, 62 + y, 90, 15);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite39), rect39);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.QuoteDate, xFont_C9, new XSolidBrush(fBlack39), rect39, XStringFormats.TopLeft);

                        // Quote Number value
                        XColor bgWhite40 = new XColor();
                        bgWhite40.A = 0;
                        bgWhite40.R = 255;
                        bgWhite40.G = 255;
                        bgWhite40.B = 255;
                        XColor fBlack40 = new XColor();
                        fBlack40.A = 255;
                        fBlack40.R = 0;
                        fBlack40.G = 0;
                        fBlack40.B = 0;
                        XRect rect40 = new XRect(500 + x, 62 + y, 95, 15);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite40), rect40);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.QuoteNumber, xFont_C9, new XSolidBrush(fBlack40), rect40, XStringFormats.TopLeft);

                        // The first page is page 1, so continuation page z prints as z + 1. With
                        // TotalPages 4, z runs from 1 to 3 and the footer reads Page 2 of 4, Page
                        // 3 of 4 and Page 4 of 4.
                        int PageNoCount = z + 1;

                        XColor bgWhite41 = new XColor();
                        bgWhite41.A = 0;
                        bgWhite41.R = 255;
                        bgWhite41.G = 255;
                        bgWhite41.B = 255;
                        XColor fBlack41 = new XColor();
                        fBlack41.A = 255;
                        fBlack41.R = 0;
                        fBlack41.G = 0;
                        fBlack41.B = 0;
                        XRect rect41 = new XRect(10 + x, 773 + y, 590, 18);

                        gfx.DrawRectangle(new XSolidBrush(bgWhite41), rect41);
                        tf.Alignment = XParagraphAlignment.Center;
                        // Centred across the full 590-point width at y 773, below the notice line.
                        tf.DrawString(string.Format("Page {0} of {1}", PageNoCount, TotalPages), xFont_A10B, new XSolidBrush(fBlack41), rect41, XStringFormats.TopLeft);

                        // This is the top of the first item row. Each drawn line moves it down by
                        // LineItemVSpacing, and the position carries on from the factored lines
                        // into the optional lines below. The rows fit inside the frame only while
                        // the page capacity times LineItemVSpacing stays within the space between
                        // 161 and 685.
                        double row_start = 161;

                        foreach (OrderDetail od in OrderLines)
                        {
                            // OrderLines comes only from FactoredLines, so FactorPrice is true
                            // here and IsKCD stays true. Every line in this loop therefore uses
                            // the regular font and either black or the non-KCD colour.
                            bool IsKCD = true;
                            if (!od.FactorPrice) IsKCD = false;
                            // Any NonPDItem line on the page arms the footnote, even when
                            // NonKCDItems is false and the line itself gets no marker.
                            if (od.NonPDItem) HasFactoredNonKCD = true;

                            // *--- Model# ---*
                            XColor bgWhite42 = new XColor();
                            bgWhite42.A = 0;
                            bgWhite42.R = 255;
                            bgWhite42.G = 255;
                            bgWhite42.B = 255;

                            XColor fBlack42 = new XColor();
                            fBlack42.A = 255;
                            fBlack42.R = 0;
                            fBlack42.G = 0;
                            fBlack42.B = 0;

                            // Gray is the colour for lines not factored into the price; in this
                            // loop it can only be picked through IsKCD.
                            XColor fGray42 = new XColor();
                            fGray42.A = 255;
                            fGray42.R = 154;
                            fGray42.G = 154;
                            fGray42.B = 154;

                            // Each row is 16 points tall. The item columns start at x 15, five
                            // points to the right of where the Model# title sits at 10.
                            XRect rect42 = new XRect(15 + x, row_start + y, 80, 16);

                            gfx.DrawRectangle(new XSolidBrush(bgWhite42), rect42);
                            tf.Alignment = XParagraphAlignment.Left;
                            // The colour is decided in two steps: gray for non-factored lines,
                            // then the non-KCD colour overrides it for NonPDItem lines when
                            // NonKCDItems is set. The same two steps repeat for every column of
                            // the row.
                            if (!IsKCD) fBlack42 = fGray42;
                            if (NonKCDItems && od.NonPDItem) fBlack42 = xTbNonKCD_ForegroundColor;
                            // The "**" prefix ties the product number to the footnote of the same
                            // prefix printed near the bottom of the page.
                            string sProdNum = NonKCDItems && od.NonPDItem ? string.Format("**{0}", od.ProductNum) : od.ProductNum;
                            tf.DrawString(sProdNum, IsKCD ? xFont_C8 : xFont_C8i, new XSolidBrush(fBlack42), rect42, XStringFormats.TopLeft);

                            // *--- Product Description ---*
                            XColor bgWhite43 = new XColor();
                            bgWhite43.A = 0;
                            bgWhite43.R = 255;
                            bgWhite43.G = 255;
                            bgWhite43.B = 255;

                            XColor fBlack43 = new XColor();
                            fBlack43.A = 255;
                            fBlack43.R = 0;
                            fBlack43.G = 0;
                            fBlack43.B = 0;

                            XColor fGray43 = new XColor();
                            fGray43.A = 255;
                            fGray43.R = 154;
                            fGray43.G = 154;
                            fGray43.B = 154;

                            // The description box is 190 wide and ends at 105 + 190 = 295, five
                            // points before the Qty column starts at 300.
                            XRect rect43 = new XRect(105 + x, row_start + y, 190, 16);

                            gfx.DrawRectangle(new XSolidBrush(bgWhite43), rect43);
                            tf.Alignment = XParagraphAlignment.Left;
                            string sProdDesc = string.Format("{0}", od.ProductDesc);
                            // The "[Optional]" prefix marks lines not factored into totals.
                            // FactorPrice is always true in this loop, so the prefix appears only
                            // in the optional-items loop further down.
                            if (!od.FactorPrice)
                            {
                                sProdDesc = string.Format("[Optional] {0}", od.ProductDesc);
                            }
                            if (!IsKCD) fBlack43 = fGray43;
                            if (NonKCDItems && od.NonPDItem) fBlack43 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(sProdDesc, IsKCD ? xFont_C8 : xFont_C8i, new XSolidBrush(fBlack43), rect43, XStringFormats.TopLeft);

                            // *--- Qty ---*
                            XColor bgWhite45 = new XColor();
                            bgWhite45.A = 0;
                            bgWhite45.R = 255;
                            bgWhite45.G = 255;
                            bgWhite45.B = 255;

                            XColor fBlack45 = new XColor();
                            fBlack45.A = 255;
                            fBlack45.R = 0;
                            fBlack45.G = 0;
                            fBlack45.B = 0;

                            XColor fGray45 = new XColor();
                            fGray45.A = 255;
                            fGray45.R = 154;
                            fGray45.G = 154;
                            fGray45.B = 154;

                            XRect rect45 = new XRect(300 + x, row_start + y, 25, 16);

                            gfx.DrawRectangle(new XSolidBrush(bgWhite45), rect45);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!IsKCD) fBlack45 = fGray45;
                            if (NonKCDItems && od.NonPDItem) fBlack45 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(od.Qty.ToString(), IsKCD ? xFont_C8 : xFont_C8i, new XSolidBrush(fBlack45), rect45, XStringFormats.TopLeft);

                            // *--- List Price ---*
                            XColor bgWhite46 = new XColor();
                            bgWhite46.A = 0;
                            bgWhite46.R = 255;
                            bgWhite46.G = 255;
                            bgWhite46.B = 255;

                            XColor fBlack46 = new XColor();
                            fBlack46.A = 255;
                            fBlack46.R = 0;
                            fBlack46.G = 0;
                            fBlack46.B = 0;

                            XColor fGray46 = new XColor();
                            fGray46.A = 255;
                            fGray46.R = 154;
                            fGray46.G = 154;
                            fGray46.B = 154;

                            XRect rect46 = new XRect(330 + x, row_start + y, 70, 16);

                            gfx.DrawRectangle(new XSolidBrush(bgWhite46), rect46);
                            tf.Alignment = XParagraphAlignment.Right;
                            // The list price shown is UnitPrice plus PriceOverride, so an override
                            // changes the price before any discount is applied.
                            // StringHelper.Numbers.ConvertToCurrencyText does the formatting.
                            string str_price = StringHelper.Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);
                            if (!IsKCD) fBlack46 = fGray46;
                            if (NonKCDItems && od.NonPDItem) fBlack46 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(str_price, IsKCD ? xFont_C8 : xFont_C8i, new XSolidBrush(fBlack46), rect46, XStringFormats.TopLeft);

                            // *--- Discount % ---*
                            XColor bgWhite47 = new XColor();
                            bgWhite47.A = 0;
                            bgWhite47.R = 255;
                            bgWhite47.G = 255;
                            bgWhite47.B = 255;

                            XColor fBlack47 = new XColor();
                            fBlack47.A = 255;
                            fBlack47.R = 0;
                            fBlack47.G = 0;
                            fBlack47.B = 0;

                            XColor fGray47 = new XColor();
                            fGray47.A = 255;
                            fGray47.R = 154;
                            fGray47.G = 154;
                            fGray47.B = 154;

                            XRect rect47 = new XRect(405 + x, row_start + y, 30, 16);

                            gfx.DrawRectangle(new XSolidBrush(bgWhite47), rect47);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!IsKCD) fBlack47 = fGray47;
                            if (NonKCDItems && od.NonPDItem) fBlack47 = xTbNonKCD_ForegroundColor;
                            // DiscountPercent is printed as a ready-made string, while the price
                            // calculations below use the numeric Discount field of the same line.
                            tf.DrawString(od.DiscountPercent, IsKCD ? xFont_C8 : xFont_C8i, new XSolidBrush(fBlack47), rect47, XStringFormats.TopLeft);

                            // *--- Disc. Price Ea. ---*
                            XColor bgWhite48 = new XColor();
                            bgWhite48.A = 0;
                            bgWhite48.R = 255;
                            bgWhite48.G = 255;
                            bgWhite48.B = 255;

                            XColor fBlack48 = new XColor();
                            fBlack48.A = 255;
                            fBlack48.R = 0;
                            fBlack48.G = 0;
                            fBlack48.B = 0;

                            XColor fGray48 = new XColor();
                            fGray48.A = 255;
                            fGray48.R = 154;
                            fGray48.G = 154;
                            fGray48.B = 154;

                            XRect rect48 = new XRect(445 + x, row_start + y, 70, 16);

                            gfx.DrawRectangle(new XSolidBrush(bgWhite48), rect48);
                            tf.Alignment = XParagraphAlignment.Right;
                            // Discount is a percentage applied to the overridden price. Example:
                            // UnitPrice 100, PriceOverride 20 and Discount 10 give 120 * 90 / 100
                            // = 108.
                            double discPrice = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;
                            string str_price2 = StringHelper.Numbers.ConvertToCurrencyText(discPrice);
                            if (!IsKCD) fBlack48 = fGray48;
                            if (NonKCDItems && od.NonPDItem) fBlack48 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(str_price2, IsKCD ? xFont_C8 : xFont_C8i, new XSolidBrush(fBlack48), rect48, XStringFormats.TopLeft);

                            // *--- Ext. Price ---*
                            XColor bgWhite49 = new XColor();
                            bgWhite49.A = 0;
                            bgWhite49.R = 255;
                            bgWhite49.G = 255;
                            bgWhite49.B = 255;

                            XColor fBlack49 = new XColor();
                            fBlack49.A = 255;
                            fBlack49.R = 0;
                            fBlack49.G = 0;
                            fBlack49.B = 0;

                            XColor fGray49 = new XColor();
                            fGray49.A = 255;
                            fGray49.R = 154;
                            fGray49.G = 154;
                            fGray49.B = 154;

                            XRect rect49 = new XRect(523 + x, row_start + y, 70, 16);

                            gfx.DrawRectangle(new XSolidBrush(bgWhite49), rect49);
                            tf.Alignment = XParagraphAlignment.Right;
                            // The extended price is the discounted unit price times Qty.
                            // Continuing the example with Qty 3: 108 * 3 = 324.
                            double ext_price = ((od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100) * od.Qty;
                            string str_ext_price = StringHelper.Numbers.ConvertToCurrencyText(ext_price);
                            if (!IsKCD) fBlack49 = fGray49;
                            if (NonKCDItems && od.NonPDItem) fBlack49 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(str_ext_price, IsKCD ? xFont_C8 : xFont_C8i, new XSolidBrush(fBlack49), rect49, XStringFormats.TopLeft);


                            // Moves to the next row. The next line, or the first optional line, is
                            // drawn at the new position.
                            row_start = row_start + LineItemVSpacing;


                        }
                        // Optional lines print only on the last continuation page, only when that
                        // page's factored lines leave room, and only if all of them fit together.
                        // Example with a capacity of 25: 10 factored plus 15 optional totals 25,
                        // so both groups print. With 16 optional lines none print here, and this
                        // method adds no further page for them.
                        if (OrderLines.Count() < MaxLinesPerAdditionalPage && OrderLines.Count() + NonFactoredLines.Count() <= MaxLinesPerAdditionalPage && z == AdditionalPages)
                        {
                            // Write not added into the price total
                            foreach (OrderDetail od in NonFactoredLines)
                            {
                                // Every line here has FactorPrice false, so IsKCD is always false.
                                // Text uses the italic font, and every column except Model# gets
                                // the gray brush chosen inside its DrawString call.
                                bool IsKCD = true;
                                if (!od.FactorPrice) IsKCD = false;

                                // *--- Model# ---*
                                XColor bgWhite42 = new XColor();
                                bgWhite42.A = 0;
                                bgWhite42.R = 255;
                                bgWhite42.G = 255;
                                bgWhite42.B = 255;

                                XColor fBlack42 = new XColor();
                                fBlack42.A = 255;
                                fBlack42.R = 0;
                                fBlack42.G = 0;
                                fBlack42.B = 0;

                                XColor fGray42 = new XColor();
                                fGray42.A = 255;
                                fGray42.R = 154;
                                fGray42.G = 154;
                                fGray42.B = 154;

                                // Model# draws with fBlack42 directly, so it prints in black or,
                                // for a marked NonPDItem line, in the non-KCD colour rather than
                                // gray.
                                if (NonKCDItems && od.NonPDItem) fBlack42 = xTbNonKCD_ForegroundColor;
                                XRect rect42 = new XRect(15 + x, row_start + y, 80, 16);

                                gfx.DrawRectangle(new XSolidBrush(bgWhite42), rect42);
                                tf.Alignment = XParagraphAlignment.Left;
                                // The same "**" marker rule as the factored rows applies to
                                // optional NonPDItem lines.
                                string sProdNum = NonKCDItems && od.NonPDItem ? string.Format("**{0}", od.ProductNum) : od.ProductNum;
                                tf.DrawString(sProdNum, IsKCD ? xFont_C8 : xFont_C8i, new XSolidBrush(fBlack42), rect42, XStringFormats.TopLeft);

                                // *--- Product Description ---*
                                XColor bgWhite43 = new XColor();
                                bgWhite43.A = 0;
                                bgWhite43.R = 255;
                                bgWhite43.G = 255;
                                bgWhite43.B = 255;

                                XColor fBlack43 = new XColor();
                                fBlack43.A = 255;
                                fBlack43.R = 0;
                                fBlack43.G = 0;
                                fBlack43.B = 0;

                                XColor fGray43 = new XColor();
                                fGray43.A = 255;
                                fGray43.R = 154;
                                fGray43.G = 154;
                                fGray43.B = 154;

                                if (NonKCDItems && od.NonPDItem) fBlack43 = xTbNonKCD_ForegroundColor;
                                XRect rect43 = new XRect(105 + x, row_start + y, 190, 16);

                                gfx.DrawRectangle(new XSolidBrush(bgWhite43), rect43);
                                tf.Alignment = XParagraphAlignment.Left;
                                string sProdDesc = string.Format("{0}", od.ProductDesc);
                                if (!od.FactorPrice)
                                {
                                    sProdDesc = string.Format("[Optional] {0}", od.ProductDesc);
                                }
                                // The brush is chosen by IsKCD inside the call, and since IsKCD is
                                // false here, this is the gray brush.
                                tf.DrawString(sProdDesc, IsKCD ? xFont_C8 : xFont_C8i, IsKCD ? new XSolidBrush(fBlack43) : new XSolidBrush(fGray43), rect43, XStringFormats.TopLeft);


                                // *--- Qty ---*
                                XColor bgWhite45 = new XColor();
                                bgWhite45.A = 0;
                                bgWhite45.R = 255;
                                bgWhite45.G = 255;
                                bgWhite45.B = 255;

                                XColor fBlack45 = new XColor();
                                fBlack45.A = 255;
                                fBlack45.R = 0;
                                fBlack45.G = 0;
                                fBlack45.B = 0;

                                XColor fGray45 = new XColor();
                                fGray45.A = 255;
                                fGray45.R = 154;
                                fGray45.G = 154;
                                fGray45.B = 154;

                                XRect rect45 = new XRect(300 + x, row_start + y, 25, 16);

                                if (NonKCDItems && od.NonPDItem) fBlack45 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(bgWhite45), rect45);
                                tf.Alignment = XParagraphAlignment.Center;
                                tf.DrawString(od.Qty.ToString(), IsKCD ? xFont_C8 : xFont_C8i, IsKCD ? new XSolidBrush(fBlack45) : new XSolidBrush(fGray45), rect45, XStringFormats.TopLeft);

                                // *--- List Price ---*
                                XColor bgWhite46 = new XColor();
                                bgWhite46.A = 0;
                                bgWhite46.R = 255;
                                bgWhite46.G = 255;
                                bgWhite46.B = 255;

                                XColor fBlack46 = new XColor();
                                fBlack46.A = 255;
                                fBlack46.R = 0;
                                fBlack46.G = 0;
                                fBlack46.B = 0;

                                XColor fGray46 = new XColor();
                                fGray46.A = 255;
                                fGray46.R = 154;
                                fGray46.G = 154;
                                fGray46.B = 154;

                                XRect rect46 = new XRect(330 + x, row_start + y, 70, 16);

                                if (NonKCDItems && od.NonPDItem) fBlack46 = xTbNonKCD_ForegroundColor;
                                gfx.DrawRectangle(new XSolidBrush(bgWhite46), rect46);
                                tf.Alignment = XParagraphAlignment.Right;
                                string str_price = StringHelper.Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);
                                tf.DrawString(str_price, IsKCD ? xFont_C8 : xFont_C8i, IsKCD ? new XSolidBrush(fBlack46) : new XSolidBrush(fGray46), rect46, XStringFormats.TopLeft);

                                // *--- Discount % ---*
                                XColor bgWhite47 = new XColor();
                                bgWhite47.A = 0;
                                bgWhite47.R = 255;
                                bgWhite47.G = 255;
                                bgWhite47.B = 255;

                                XColor fBlack47 = new XColor();
                                fBlack47.A = 255;
                                fBlack47.R = 0;
                                fBlack47.G = 0;
                                fBlack47.B = 0;

                                XColor fGray47 = new XColor();
                                fGray47.A = 255;
                                fGray47.R = 154;
                                fGray47.G = 154;
                                fGray47.B = 154;

                                XRect rect47 = new XRect(405 + x, row_start + y, 30, 16);
                                if (NonKCDItems && od.NonPDItem) fBlack47 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(bgWhite47), rect47);
                                tf.Alignment = XParagraphAlignment.Center;
                                tf.DrawString(od.DiscountPercent, IsKCD ? xFont_C8 : xFont_C8i, IsKCD ? new XSolidBrush(fBlack47) : new XSolidBrush(fGray47), rect47, XStringFormats.TopLeft);


                                // *--- Disc. Price Ea. ---*
                                XColor bgWhite48 = new XColor();
                                bgWhite48.A = 0;
                                bgWhite48.R = 255;
                                bgWhite48.G = 255;
                                bgWhite48.B = 255;

                                XColor fBlack48 = new XColor();
                                fBlack48.A = 255;
                                fBlack48.R = 0;
                                fBlack48.G = 0;
                                fBlack48.B = 0;

                                XColor fGray48 = new XColor();
                                fGray48.A = 255;
                                fGray48.R = 154;
                                fGray48.G = 154;
                                fGray48.B = 154;

                                XRect rect48 = new XRect(445 + x, row_start + y, 70, 16);
                                if (NonKCDItems && od.NonPDItem) fBlack48 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(bgWhite48), rect48);
                                tf.Alignment = XParagraphAlignment.Right;
                                // The discounted and extended prices use the same formula as the
                                // factored rows.
                                double discPrice = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;
                                string str_price2 = StringHelper.Numbers.ConvertToCurrencyText(discPrice);
                                tf.DrawString(str_price2, IsKCD ? xFont_C8 : xFont_C8i, IsKCD ? new XSolidBrush(fBlack48) : new XSolidBrush(fGray48), rect48, XStringFormats.TopLeft);


                                // *--- Ext. Price ---*
                                XColor bgWhite49 = new XColor();
                                bgWhite49.A = 0;
                                bgWhite49.R = 255;
                                bgWhite49.G = 255;
                                bgWhite49.B = 255;

                                XColor fBlack49 = new XColor();
                                fBlack49.A = 255;
                                fBlack49.R = 0;
                                fBlack49.G = 0;
                                fBlack49.B = 0;

                                XColor fGray49 = new XColor();
                                fGray49.A = 255;
                                fGray49.R = 154;
                                fGray49.G = 154;
                                fGray49.B = 154;

                                XRect rect49 = new XRect(523 + x, row_start + y, 70, 16);
                                if (NonKCDItems && od.NonPDItem) fBlack49 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(bgWhite49), rect49);
                                tf.Alignment = XParagraphAlignment.Right;
                                double ext_price = ((od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100) * od.Qty;
                                string str_ext_price = StringHelper.Numbers.ConvertToCurrencyText(ext_price);
                                tf.DrawString(str_ext_price, IsKCD ? xFont_C8 : xFont_C8i, IsKCD ? new XSolidBrush(fBlack49) : new XSolidBrush(fGray49), rect49, XStringFormats.TopLeft);

                                // Keeps advancing the same row_start, so optional rows follow the
                                // last factored row without a gap.
                                row_start = row_start + LineItemVSpacing;

                            }

                        }
                        // The two-line footnote prints only when marking is active (NonKCDItems)
                        // and at least one NonPDItem line was drawn on this page from the factored
                        // set. Optional lines never set HasFactoredNonKCD.
                        if (NonKCDItems & HasFactoredNonKCD)
                        {
                            XColor bgWhite = new XColor()
                            {
                                A = 255,
                                R = 255,
                                G = 255,
                                B = 255
                            };

                            // This colour (0, 90, 255) is blue and is used for the footnote text.
                            XColor fBlack = new XColor()
                            {
                                A = 255,
                                R = 0,
                                G = 90,
                                B = 255
                            };

                            // A fresh 9-point Arial font is created here rather than using one of
                            // the shared font fields.
                            XFont fnt = new XFont("Arial", 9, XFontStyleEx.Regular);
                            // The footnote sits in a 150-point box at the right end of the first
                            // two footer-note rows, y 695 and 705. Its second line starts 10
                            // points further right.
                            XRect rect = new XRect(450 + x, 695 + y, 150, 10);

                            gfx.DrawRectangle(new XSolidBrush(bgWhite), rect);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("** Blue line items will not be present", fnt, new XSolidBrush(fBlack), rect, XStringFormats.TopLeft);

                            // The second footnote line rebuilds the same colours and font, and
                            // moves its box down 10 points to y 705.
                            bgWhite = new XColor()
                            {
                                A = 255,
                                R = 255,
                                G = 255,
                                B = 255
                            };

                            fBlack = new XColor()
                            {
                                A = 255,
                                R = 0,
                                G = 90,
                                B = 255
                            };

                            fnt = new XFont("Arial", 9, XFontStyleEx.Regular);
                            rect = new XRect(460 + x, 705 + y, 150, 10);

                            gfx.DrawRectangle(new XSolidBrush(bgWhite), rect);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("in the audited KCD.", fnt, new XSolidBrush(fBlack), rect, XStringFormats.TopLeft);
                        }


                        // Reached only if every drawing step above succeeded.
                        tmpPgs.Add(additionalpage);
                    }
                    catch (Exception ex)
                    {
                        // Only the message is written to the console and the exception is not
                        // rethrown. The caller sees the failure only as a page missing from the
                        // returned list.
                        Console.WriteLine(ex.Message);
                    }

                }
            }
            // The pages are in page order, starting with z = 1, and the same PdfPage objects are
            // already in document.
            return tmpPgs;
        }
    }
}
