/*
 * Draws the rows of a submittal or backorder confirmation PDF with PdfSharp, and builds and saves
 * the whole document. CreateLegacySubmittalConfirmationPDF checks the purchase and stores the main
 * window, distributor and logo path in shared static fields. It makes sure the parts catalogue is
 * loaded, copies points data onto the purchase and blocks output if a part lacks a colour. It then
 * builds the pages and saves them under a name taken from the server time. The row and header
 * methods read _MainWindow.PartsDictionary and _Distributor.PriceAdjustment, so that setup must
 * run before them. GetLegacyTotalPagesForDC estimates how many pages a proposal's parts will fill.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using PurchaseManager.DataStructures;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Drawing.Layout;


namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Draws one part row at (DX, DY). If the catalogue entry has a thumbnail, a white frame is
        /// drawn first and the image goes inside it when the file exists. Otherwise only text cells
        /// are drawn, and the description and "CLAIM" values get extra handling. Text cells are
        /// laid out the same way in both branches and line up with CreateSCOutputPartHeader: part
        /// number at DX+10 (width 105), description at DX+120 (265), qty at DX+390 (30), retail at
        /// DX+425 (60), discount at DX+490 (45) and distributor price at DX+540 (60). Each cell is
        /// _BodyFont10.Size + 3 high.
        /// </summary>
        private static void CreateSCOutputPartItem(PartsTableExt part, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor, Boolean backorder)
        {
            Boolean PSO = true;
            // The image branch is chosen only when the part number is a catalogue key and its
            // Thumbnail is non-empty. Parts missing from the catalogue fall through to the
            // text-only branch.
            if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber) && _MainWindow.PartsDictionary[part.PartNumber].Thumbnail != string.Empty) //Has image
            {
                try
                {
                    PartsTableExt pro = _MainWindow.PartsDictionary[part.PartNumber];
                    // The folders are joined by plain string concatenation, so KCD_IMAGES_Path
                    // must already end with a separator. The PARTS and THUMBNAIL folders are
                    // created if absent before the file name is appended.
                    string imagepath = PDU.Instance.KCD_IMAGES_Path + "PARTS\\";
                    if (!Directory.Exists(imagepath)) { Directory.CreateDirectory(imagepath); }
                    imagepath = imagepath + "THUMBNAIL\\";
                    if (!Directory.Exists(imagepath)) { Directory.CreateDirectory(imagepath); }
                    imagepath = imagepath + pro.Thumbnail;
                    BitmapSource img = null;
                    BitmapImage img2 = null;
                    // If the thumbnail file is missing, img stays null. The frame is still drawn
                    // below, but the image itself is skipped.
                    if (File.Exists(imagepath))
                    {
                        img2 = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                        img = img2;
                    }

                    XImage Part_image = XImageFromBitmapSource(img);
                    // The image is drawn at a fixed size in points. The frame is 4 points wider
                    // and 11 taller, offset (10, 5) from the row origin. For example, DX = 0 and
                    // DY = 100 give a frame at (10, 105) of about 94.2 × 88.3.
                    double width = 90.2125895585424;
                    double height = 77.32507676056;
                    XRect rect1 = new XRect(DX + 10, DY + 5, width + 4, height + 11);
                    double dx_n1 = DX + width + 20;
                    double dx_n2 = DX + width + _LabelWidth + _FieldWidth + 30;
                    double dx_n3 = DX + dx_n2 + _LabelWidth + _FieldWidth + 10;
                    gfx.DrawRectangle(XBrushes.White, rect1);
                    // The image top is DY + 11, which is 6 points below the frame's top edge.
                    if(img != null)
                        gfx.DrawImage(Part_image, 12, DY + 06 + 5, width, height);

                    double Itemtotal = 0;
                    // The retail total is the unit price scaled by the distributor's adjustment,
                    // times the quantity. For example, Price 100, adjustment 1.1 and Qty 2 give
                    // 220.
                    double adjustedprice = part.Price * _Distributor.PriceAdjustment;
                    Itemtotal = adjustedprice * part.Qty;
                    XBrush backcolor = FieldBackColor;
                    // DX is a by-value parameter, so moving it 10 points right only shifts the
                    // text cells of this row. The caller's coordinate is unchanged.
                    DX = DX + 10;
                    {
                        XRect rect = new XRect(DX, DY, 105, (_BodyFont10.Size + 3));
                        gfx.DrawRectangle(ContentBackColor, rect);
                        tf.Alignment = XParagraphAlignment.Left;
                        string partnum = part.PartNumber;
                        // Placeholder part numbers "---" whose description holds a '|' show the
                        // text before the first '|' instead. For example, "AB-12 | Shelf" shows
                        // "AB-12".
                        if (PSO && part.PartNumber == "---" && part.Description.Contains("|"))
                        {
                            partnum = part.Description.Split('|')[0].Trim();
                        }
                        tf.DrawString(partnum, _BodyFontBold10, XBrushes.Black, rect, XStringFormats.TopLeft);
                        double rect2dx = (DX + rect.Width) + 5;
                        XRect rect2 = new XRect(rect2dx, DY, 265, (_BodyFont10.Size + 3));
                        gfx.DrawRectangle(ContentBackColor, rect2);
                        tf.Alignment = XParagraphAlignment.Left;
                        // In this branch the full description is printed, including any text
                        // before a '|'.
                        tf.DrawString(part.Description, _BodyFont10, XBrushes.Black, rect2, XStringFormats.TopLeft);
                        double rect3dx = (rect2dx + rect2.Width) + 5;
                        XRect rect3 = new XRect(rect3dx, DY, 30, (_BodyFont10.Size + 3));
                        gfx.DrawRectangle(ContentBackColor, rect3);
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString(part.Qty.ToString(), _BodyFont10, XBrushes.Black, rect3, XStringFormats.TopLeft);
                        // Backorder rows stop after the Qty cell. The retail, discount and
                        // distributor price cells are drawn only for normal confirmations.
                        if (!backorder)
                        {
                            double rect4dx = (rect3dx + rect3.Width) + 5;
                            XRect rect4 = new XRect(rect4dx, DY, 60, (_BodyFont10.Size + 3));

                            gfx.DrawRectangle(ContentBackColor, rect4);
                            tf.Alignment = XParagraphAlignment.Right;
                            // A zero retail total is shown as "---" rather than as a currency
                            // amount.
                            string itemtotal2 = Itemtotal == 0 ? "---" : StringUtilities.ConvertToCurrencyText(Itemtotal);
                            XBrush currencybrush = XBrushes.Black;
                            tf.DrawString(itemtotal2, _BodyFont10, currencybrush, rect4, XStringFormats.TopLeft);
                            double rect5dx = (rect4dx + rect4.Width) + 5;
                            XRect rect5 = new XRect(rect5dx, DY, 45, (_BodyFont10.Size + 3));
                            gfx.DrawRectangle(ContentBackColor, rect5);
                            tf.Alignment = XParagraphAlignment.Center;
                            String discountstring = $"{part.Discount}%";
                            tf.DrawString(discountstring, _BodyFont10, XBrushes.Black, rect5, XStringFormats.TopLeft);
                            double rect6dx = (rect5dx + rect5.Width) + 5;
                            XRect rect6 = new XRect(rect6dx, DY, 60, (_BodyFont10.Size + 3));
                            gfx.DrawRectangle(ContentBackColor, rect6);
                            tf.Alignment = XParagraphAlignment.Right;
                            // Distributor price = Price × (100 − Discount)/100 × Qty ×
                            // PriceAdjustment. For example, Price 100, Discount 25, Qty 2 and
                            // adjustment 1.1 give 100 × 0.75 × 2 × 1.1 = 165. A discount of 100
                            // gives 0 and prints "---".
                            double distPrice = (part.Price * ((100 - part.Discount) * .01) * part.Qty) * _Distributor.PriceAdjustment;
                            string distPriceString = distPrice == 0 ? "---" : StringUtilities.ConvertToCurrencyText(distPrice);
                            XBrush distPriceBrush = XBrushes.Black;
                            tf.DrawString(distPriceString, _BodyFont10, distPriceBrush, rect6, XStringFormats.TopLeft);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the row where it occurred. Cells already drawn stay on
                    // the page, and the message goes only to the console.
                    Console.WriteLine(ex.Message);
                }
            }
            else
            {
                // Text-only row for parts with no thumbnail or no catalogue entry. The column
                // positions match the image branch.
                try
                {
                    double Itemtotal = 0;
                    double adjustedprice = part.Price * _Distributor.PriceAdjustment;
                    Itemtotal = adjustedprice * part.Qty;
                    XBrush backcolor = FieldBackColor;
                    DX = DX + 10;
                    {
                        XRect rect = new XRect(DX, DY, 105, (_BodyFont10.Size + 3));
                        gfx.DrawRectangle(ContentBackColor, rect);
                        tf.Alignment = XParagraphAlignment.Left;
                        string partnum = part.PartNumber;
                        if (PSO && part.PartNumber == "---" && part.Description.Contains("|"))
                        {
                            partnum = part.Description.Split('|')[0].Trim();
                        }
                        // A part number of "CLAIM", whether stored directly or taken from the
                        // description prefix, is printed as "---". The flag records that this
                        // substitution happened.
                        Boolean isCLAIM = false;
                        if (partnum == "CLAIM")
                        {
                            partnum = "---";
                            isCLAIM = true;
                        }
                        tf.DrawString(partnum, _BodyFontBold10, XBrushes.Black, rect, XStringFormats.TopLeft);
                        double rect2dx = (DX + rect.Width) + 5;
                        XRect rect2 = new XRect(rect2dx, DY, 265, (_BodyFont10.Size + 3));
                        gfx.DrawRectangle(ContentBackColor, rect2);
                        tf.Alignment = XParagraphAlignment.Left;
                        string datadescription = part.Description;
                        // For "---" placeholders, only the segment after the first '|' is printed,
                        // trimmed. For example, "AB-12 | Shelf | Oak" shows "Shelf", because
                        // segments after the second '|' are dropped.
                        if (part.PartNumber == "---" && part.Description.Contains("|"))
                            datadescription = part.Description.Split('|')[1].Trim();
                        tf.DrawString(datadescription, _BodyFont10, XBrushes.Black, rect2, XStringFormats.TopLeft);
                        double rect3dx = (rect2dx + rect2.Width) + 5;
                        XRect rect3 = new XRect(rect3dx, DY, 30, (_BodyFont10.Size + 3));
                        gfx.DrawRectangle(ContentBackColor, rect3);
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString(part.Qty.ToString(), _BodyFont10, XBrushes.Black, rect3, XStringFormats.TopLeft);
                        if (!backorder)
                        {
                            double rect4dx = (rect3dx + rect3.Width) + 5;
                            XRect rect4 = new XRect(rect4dx, DY, 60, (_BodyFont10.Size + 3));
                            gfx.DrawRectangle(ContentBackColor, rect4);
                            String discountstring = string.Empty;
                            tf.Alignment = XParagraphAlignment.Right;
                            string itemtotal2 = Itemtotal == 0 ? "---" : StringUtilities.ConvertToCurrencyText(Itemtotal);
                            XBrush currencybrush = XBrushes.Black;
                            tf.DrawString(itemtotal2, _BodyFont10, currencybrush, rect4, XStringFormats.TopLeft);
                            double rect5dx = (rect4dx + rect4.Width) + 5;
                            XRect rect5 = new XRect(rect5dx, DY, 45, (_BodyFont10.Size + 3));
                            gfx.DrawRectangle(ContentBackColor, rect5);
                            tf.Alignment = XParagraphAlignment.Center;
                            // The discount cell follows the retail cell. When retail shows "---"
                            // because the total is zero, the discount also shows "---"; otherwise
                            // it shows the value with a percent sign, such as "25%".
                            discountstring = itemtotal2 == "---" ? $"{itemtotal2}" : $"{part.Discount}%";
                            tf.DrawString(discountstring, _BodyFont10, XBrushes.Black, rect5, XStringFormats.TopLeft);
                            double rect6dx = (rect5dx + rect5.Width) + 5;
                            XRect rect6 = new XRect(rect6dx, DY, 60, (_BodyFont10.Size + 3));
                            gfx.DrawRectangle(ContentBackColor, rect6);
                            tf.Alignment = XParagraphAlignment.Right;
                            double distPrice = (part.Price * ((100 - part.Discount) * .01) * part.Qty) * _Distributor.PriceAdjustment;
                            string distPriceString = distPrice == 0 ? "---" : StringUtilities.ConvertToCurrencyText(distPrice);
                            XBrush distPriceBrush = XBrushes.Black;
                            tf.DrawString(distPriceString, _BodyFont10, distPriceBrush, rect6, XStringFormats.TopLeft);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only written to the console, so the caller continues with the
                    // next row.
                    Console.WriteLine(ex.Message);
                }
            }
        }
        /// <summary>
        /// Draws the bold column titles for the part rows. It uses the same x positions, widths and
        /// height as CreateSCOutputPartItem, so the backorder flag passed here must match the one
        /// used for the rows, or the price titles and cells will not line up.
        /// </summary>
        private static void CreateSCOutputPartHeader(XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor, Boolean backorder)
        {
            try
            {
                XBrush backcolor = FieldBackColor;
                DX = DX + 10;
                {
                    XRect rect = new XRect(DX, DY, 105, (_BodyFont10.Size + 3));
                    gfx.DrawRectangle(ContentBackColor, rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Part #", _BodyFontBold10, XBrushes.Black, rect, XStringFormats.TopLeft);
                    double rect2dx = (DX + rect.Width) + 5;
                    XRect rect2 = new XRect(rect2dx, DY, 265, (_BodyFont10.Size + 3));
                    gfx.DrawRectangle(ContentBackColor, rect2);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Description", _BodyFontBold10, XBrushes.Black, rect2, XStringFormats.TopLeft);
                    double rect3dx = (rect2dx + rect2.Width) + 5;
                    XRect rect3 = new XRect(rect3dx, DY, 30, (_BodyFont10.Size + 3));
                    gfx.DrawRectangle(ContentBackColor, rect3);
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString("Qty", _BodyFontBold10, XBrushes.Black, rect3, XStringFormats.TopLeft);
                    // For backorders only the Part #, Description and Qty titles are drawn,
                    // matching the shortened rows.
                    if (!backorder)
                    {
                        double rect4dx = (rect3dx + rect3.Width) + 5;
                        XRect rect4 = new XRect(rect4dx, DY, 60, (_BodyFont10.Size + 3));
                        gfx.DrawRectangle(ContentBackColor, rect4);
                        tf.Alignment = XParagraphAlignment.Right;
                        XBrush currencybrush = XBrushes.Black;
                        tf.DrawString("Retail", _BodyFontBold10, currencybrush, rect4, XStringFormats.TopLeft);
                        double rect5dx = (rect4dx + rect4.Width) + 5;
                        XRect rect5 = new XRect(rect5dx, DY, 45, (_BodyFont10.Size + 3));
                        gfx.DrawRectangle(ContentBackColor, rect5);
                        tf.Alignment = XParagraphAlignment.Right;
                        XBrush discountbrush = XBrushes.Black;
                        tf.DrawString("Discount", _BodyFontBold10, discountbrush, rect5, XStringFormats.TopLeft);
                        double rect6dx = (rect5dx + rect5.Width) + 5;
                        XRect rect6 = new XRect(rect6dx, DY, 60, (_BodyFont10.Size + 3));
                        gfx.DrawRectangle(ContentBackColor, rect6);
                        tf.Alignment = XParagraphAlignment.Right;
                        XBrush distPriceBrush = XBrushes.Black;
                        tf.DrawString("Dist. Price", _BodyFontBold10, distPriceBrush, rect6, XStringFormats.TopLeft);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Draws one sub-part row with its own layout. The part number sits at DX+25 (width 100),
        /// followed by a "Description" label cell at DX+130 (60) in the field colour and the
        /// description at DX+195 (195). Qty at DX+390 (30) lines up with the parent row's Qty
        /// column. A "Color" label at DX+430 (25) and the colour value at DX+460 (115) follow.
        /// Label cells use FieldBackColor and value cells use ContentBackColor.
        /// </summary>
        private static void CreateSCOutputSubPartItem(PurchasesPartsDetailExt subpart, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor, Boolean backorder)
        {
            try
            {
                DX = (DX + 0);
                {
                    double initialpad = 25;
                    XRect rect = new XRect(DX + initialpad, DY, 100, (_BodyFont10.Size + 3));
                    gfx.DrawRectangle(ContentBackColor, rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subpart.PartNumber, _BodyFont10, XBrushes.Black, rect, XStringFormats.TopLeft);
                    double rect3x = DX + initialpad + rect.Width + 5;
                    XRect rect3 = new XRect(rect3x, DY, 60, (_BodyFont10.Size + 3));
                    gfx.DrawRectangle(FieldBackColor, rect3);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Description", _BodyFontBold10, XBrushes.Black, rect3, XStringFormats.TopLeft);
                    XRect rect2 = new XRect(rect3x + rect3.Width + 5, DY, 195, (_BodyFont10.Size + 3));
                    gfx.DrawRectangle(ContentBackColor, rect2);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(subpart.Description, _BodyFont10, XBrushes.Black, rect2, XStringFormats.TopLeft);
                    // The Qty cell starts exactly where the description cell ends (DX+390), with
                    // no 5-point gap.
                    double rect5x = (rect3x) + rect3.Width + 5 + rect2.Width;
                    XRect rect5 = new XRect(rect5x, DY, 30, (_BodyFont10.Size + 3));
                    gfx.DrawRectangle(ContentBackColor, rect5);
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString(subpart.Qty.ToString(), _BodyFont10, XBrushes.Black, rect5, XStringFormats.TopLeft);
                    // This works out to rect3x + 300, which is DX+430. That leaves a 10-point gap
                    // after the Qty cell, which ends at DX+420.
                    double rect4x = (rect3x) + rect3.Width + rect2.Width + 10 + rect5.Width + 5;
                    XRect rect4 = new XRect(rect4x, DY, 25, (_BodyFont10.Size + 3));
                    gfx.DrawRectangle(FieldBackColor, rect4);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Color", _BodyFontBold10, XBrushes.Black, rect4, XStringFormats.TopLeft);
                    double rect6x = rect4x + rect4.Width + 5;
                    XRect rect6 = new XRect(rect6x, DY, 115, (_BodyFont10.Size + 3));
                    gfx.DrawRectangle(ContentBackColor, rect6);
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString(subpart.Color.ToString(), _BodyFont10, XBrushes.Black, rect6, XStringFormats.TopLeft);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Entry point for the confirmation PDF. A null main window, an empty project name, a null
        /// distributor, or an empty distributor name or abbreviation all lead to the same "no
        /// Project Name" message. Any exception thrown anywhere inside is reported as the file
        /// being open or unavailable.
        /// </summary>
        public static void CreateLegacySubmittalConfirmationPDF(MainWindow mw, DistributorCompanyExt distributor, PurchasesExt purchase)
        {
            try
            {
                if (mw != null && purchase.ProjectName != string.Empty && distributor != null && distributor.Company_Name != string.Empty && distributor.Company_Name_Abbrev != string.Empty)
                {
                    // These static fields are shared with the row, header and page methods. They
                    // must be set before any page is built.
                    _MainWindow = mw;
                    _Distributor = distributor;
                    // SupportPath is joined by concatenation, so it must end with a separator.
                    _LogoPath = mw.SupportPath + "Images\\QuavivanBWLogo320x76.png";

                    // The parts catalogue is loaded only when it is missing or empty. A failed load
                    // is retried once after a delay; if it still fails, the PDF is not generated.
                    if (_MainWindow.PartsDictionary == null || _MainWindow.PartsDictionary.Count == 0)
                    {
                        // The first argument and the table name are passed straight through to the
                        // loader. A null result is treated as failure, but an empty dictionary is
                        // accepted.
                        _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                        if (_MainWindow.PartsDictionary == null)
                        {
                            Utilities.ThreadDelay();
                            _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                        }
                        if (_MainWindow.PartsDictionary == null)
                        {
                            MessageBox.Show($"Cannot generate PDF because the parts list could not be loaded", "Parts Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    // Colour check: a part without sub-parts passes if it has a colour or has no
                    // material. A part with sub-parts passes only if none of its sub-parts has a
                    // material but no colour; the parent's own colour is not checked then. For
                    // example, Color "", Material "Oak" and no sub-parts fails. The first failure
                    // stops the loop, and an empty parts list passes.
                    Boolean colorcheckpass = true;
                    // Points values are copied onto the purchase so the page builders below see
                    // current totals. When no points data is returned, the purchase keeps whatever
                    // values it already had.
                    PurchasesExt pointsdata = GALMELIN_Operations.GetPurchasesPointsData(PDU.Instance.TableDictionary["PurchasesPointsData"], purchase.PurchaseID);
                    if (pointsdata != null)
                    {
                        purchase.TotalPoints = pointsdata.TotalPoints;
                        purchase.SpentPoints = pointsdata.SpentPoints;
                        purchase.PointsAvailable = pointsdata.PointsAvailable;
                        purchase.PointSavings = pointsdata.PointSavings;
                        purchase.PointsDictionary = pointsdata.PointsDictionary;
                    }
                    foreach (PurchasesPartsExt pp in purchase.Parts)
                    {
                        if ((pp.Color != string.Empty || pp.Material == string.Empty) && pp.SubPartsExt.Count <= 0)
                        {
                            ///continue on though each part check
                        }
                        else if (pp.SubPartsExt.Count > 0)
                        {
                            foreach (PurchasesPartsDetailExt subpp in pp.SubPartsExt)
                                if (subpp.Color == string.Empty && subpp.Material != string.Empty)
                                {
                                    colorcheckpass = false;
                                    break;
                                }
                            // The inner break only leaves the sub-part loop, so this second check
                            // is needed to stop scanning the remaining parts.
                            if (!colorcheckpass) { break; }
                        }
                        else
                        {
                            colorcheckpass = false;
                            break;
                        }
                    }
                    if (!colorcheckpass)
                    {
                        MessageBox.Show($"Cannot generate PDF because one or more parts is missing a color selection", "Missing Part Colors", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        //Create a new PDF document
                        Utilities.TerminateAcrobatProcess();

                        PdfDocument document = new PdfDocument();
                        // A "[B/O]" marker anywhere in the project number switches the title to
                        // the backorder wording.
                        if (!purchase.ProjectNumber.Contains("[B/O]"))
                            document.Info.Title = "Submittal Confirmation";
                        else
                            document.Info.Title = "Backorder Confirmation";

                        // Page one is created first and the detail pages after it, so they appear
                        // in that order in the document.
                        PdfPage pg1 = CreateLegacySubmittalConfirmation_Pg1(document, purchase, true);

                        List<PdfPage> data_pages = CreateLegacyPurchaseDetails(document, purchase);

                        //Create a font
                        XFont font = new XFont("Verdana", 10, XFontStyleEx.Regular);
                        XStringFormat format = new XStringFormat();
                        format.Alignment = XStringAlignment.Center;
                        format.LineAlignment = XLineAlignment.Far;

                        // Save the document...
                        DateTime sqlserver_time = GALMELIN_Operations.GetSQLServerTime();
                        // The date parts are not zero-padded. For example, 1 Feb at 03:04:05 gives
                        // "SubmittalConfirmation_12345.pdf".
                        String outputfilename = string.Format($"SubmittalConfirmation_{sqlserver_time.Month}{sqlserver_time.Day}{sqlserver_time.Hour}{sqlserver_time.Minute}{sqlserver_time.Second}.pdf");
                        if (purchase.ProjectNumber.Contains("[B/O]"))
                            outputfilename = string.Format($"BackorderConfirmation_{sqlserver_time.Month}{sqlserver_time.Day}{sqlserver_time.Hour}{sqlserver_time.Minute}{sqlserver_time.Second}.pdf");
                        // The goodwill and warranty-claim names are checked last, so they override
                        // the backorder name. The comparison ignores case because both sides are
                        // upper-cased.
                        if (purchase.GoodwillWarranty.ToUpper() == "GOODWILL")
                        {
                            outputfilename = string.Format($"GoodwillConfirmation_{sqlserver_time.Month}{sqlserver_time.Day}{sqlserver_time.Hour}{sqlserver_time.Minute}{sqlserver_time.Second}.pdf");
                        }
                        else if (purchase.GoodwillWarranty.ToUpper() == "WARRANTY CLAIM")
                        {
                            outputfilename = string.Format($"WarrantyClaimConfirmation_{sqlserver_time.Month}{sqlserver_time.Day}{sqlserver_time.Hour}{sqlserver_time.Minute}{sqlserver_time.Second}.pdf");
                        }

                        // The computed name is only a suggestion, and the user may pick another
                        // path. If the dialog is cancelled, the built document is never saved or
                        // opened.
                        SaveFileDialog saveFileDialog = new SaveFileDialog
                        {
                            Filter = "PDF Files|*.pdf",
                            FileName = outputfilename
                        };
                        bool? result = saveFileDialog.ShowDialog();
                        if (result == true)
                        {
                            outputfilename = saveFileDialog.FileName;
                            // A save failure, such as the target file being open elsewhere, is
                            // caught below and reported with the "already appears to be open"
                            // message.
                            document.Save(outputfilename);
                            Utilities.OpenPDF(outputfilename);
                        }
                    }
                }
                else
                {
                    MessageBox.Show($"Cannot generate PDF, this project has no Project Name", "Project Name Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception)
            {
                MessageBox.Show($"Cannot generate the PDF because the file already appears to be open or is unavailable.", "PDF Creation Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Estimates pages from layout slots. Each sub-part in Detail and each catalogue part with
        /// a thumbnail takes one slot. Catalogue parts without a thumbnail share slots,
        /// _PartsWithoutImagesPerSlot to a slot. Parts missing from the catalogue are not counted.
        /// One page is added on top of the slot pages. Any exception is logged and the method
        /// returns 0.
        /// </summary>
        private static int GetLegacyTotalPagesForDC(int slotsPerPage, ProposalExt purchase)
        {
            double Pages = 0;
            try
            {
                int totalsubparts = purchase.Detail.Count();
                int totalparts = purchase.Parts.Count();
                int totalpartswithimage = 0;
                int totalpartswithimagebuteqzero = 0;
                int prt2print = 0;
                foreach (PurchasesPartsExt pro in purchase.Parts)
                {
                    if (_MainWindow.PartsDictionary.ContainsKey(pro.PartNumber) && _MainWindow.PartsDictionary[pro.PartNumber].Thumbnail != string.Empty) //Has image
                    {
                        totalpartswithimage++;
                    }
                    else if (_MainWindow.PartsDictionary.ContainsKey(pro.PartNumber) && _MainWindow.PartsDictionary[pro.PartNumber].Thumbnail == string.Empty)
                    {
                        totalpartswithimagebuteqzero++;
                    }
                }

                prt2print = totalsubparts + totalpartswithimage;
                int totalPRTCount = prt2print;

                if (totalpartswithimage > 0 || totalpartswithimagebuteqzero > 0)
                {
                    // The grouped no-image parts are rounded up to whole slots. For example, with
                    // 3 per slot, 5 parts need 2 slots and 6 need exactly 2.
                    double NOI_Parts_per_slot = (totalpartswithimagebuteqzero / (double)_PartsWithoutImagesPerSlot);
                    if (totalpartswithimagebuteqzero % (double)_PartsWithoutImagesPerSlot == 0)
                    {
                        // When the no-image count divides evenly, pages are computed with integer
                        // division, then one is added. For example, 7 slots at 4 per page gives
                        // 7/4 = 1, plus 1 = 2.
                        totalPRTCount += Convert.ToInt32(NOI_Parts_per_slot);
                        Pages = (totalPRTCount / slotsPerPage) + 1;
                    }
                    else
                    {
                        totalPRTCount += Convert.ToInt32(Math.Ceiling(NOI_Parts_per_slot));
                        // Otherwise the slot count is rounded up. For example, with 3 sub-parts, 2
                        // thumbnail parts, 5 no-image parts at 3 per slot and 4 slots per page: 5
                        // + 2 = 7 slots, ceil(7/4) = 2, plus 1 = 3 pages.
                        Pages = Math.Ceiling(Convert.ToDouble(totalPRTCount) / Convert.ToDouble(slotsPerPage)) + 1;
                    }
                }
                else if (totalpartswithimagebuteqzero == 0)
                    Pages = Math.Ceiling(Convert.ToDouble(prt2print) / Convert.ToDouble(slotsPerPage) + 1);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Pages already holds a whole number, so the conversion does not change its value.
            return Convert.ToInt32(Pages);
        }
    }
}
