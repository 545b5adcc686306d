/*
 * Draws freight request PDFs with PdfSharp. CreateLegacyFRPDF checks its inputs and stores the
 * main window and distributor in shared static fields. It makes sure the parts dictionary is
 * loaded, builds the first page and, for a quote number, the detail pages. It then asks where to
 * save and opens the saved file. The row helpers each draw one table line at a given offset,
 * placing fixed-width columns left to right with 5-point gaps, and they read _MainWindow and
 * _Distributor, so those must be set first. GetDiscountForPart looks up a part's component
 * discount and scales it by a distributor adjustment.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PurchaseManager.DataStructures;
using System;
using System.IO;
using System.Net.Mail;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {

        private static readonly PDFFunctions _Instance = new PDFFunctions();



        /// <summary>
        /// Fonts are created once and reused for every row; the number in each name matches its
        /// point size.
        /// </summary>
        private static PdfSharp.Drawing.XFont _BodyFont10 = new PdfSharp.Drawing.XFont("Arial", 10, PdfSharp.Drawing.XFontStyleEx.Regular);
        private static PdfSharp.Drawing.XFont _BodyFont9 = new PdfSharp.Drawing.XFont("Arial", 9, PdfSharp.Drawing.XFontStyleEx.Regular);
        private static PdfSharp.Drawing.XFont _BodyFont8 = new PdfSharp.Drawing.XFont("Arial", 8, PdfSharp.Drawing.XFontStyleEx.Regular);
        private static PdfSharp.Drawing.XFont _BodyFont7 = new PdfSharp.Drawing.XFont("Arial", 7, PdfSharp.Drawing.XFontStyleEx.Regular);
        private static PdfSharp.Drawing.XFont _BodyUniFont9 = new PdfSharp.Drawing.XFont("Consolas", 9, PdfSharp.Drawing.XFontStyleEx.Regular);
        private static PdfSharp.Drawing.XFont _BodyFontItalic9 = new PdfSharp.Drawing.XFont("Arial", 9, PdfSharp.Drawing.XFontStyleEx.Italic);
        private static PdfSharp.Drawing.XFont _BodyFontItalic10 = new PdfSharp.Drawing.XFont("Arial", 10, PdfSharp.Drawing.XFontStyleEx.Italic);
        private static PdfSharp.Drawing.XFont _BodyFontBold9 = new PdfSharp.Drawing.XFont("Arial", 9, PdfSharp.Drawing.XFontStyleEx.Bold);
        private static PdfSharp.Drawing.XFont _BodyFontBold10 = new PdfSharp.Drawing.XFont("Arial", 10, PdfSharp.Drawing.XFontStyleEx.Bold);
        private static PdfSharp.Drawing.XFont _TitleFont18 = new PdfSharp.Drawing.XFont("Arial", 18, PdfSharp.Drawing.XFontStyleEx.Bold);
        private static PdfSharp.Drawing.XFont _HeadingFont16 = new PdfSharp.Drawing.XFont("Arial", 16, PdfSharp.Drawing.XFontStyleEx.Bold);
        /// <summary>
        /// Light gray at alpha 160 of 255, so shaded cells let part of the page show through;
        /// _ContentBackColor wraps it as a brush.
        /// </summary>
        private static PdfSharp.Drawing.XColor XLightGray = new PdfSharp.Drawing.XColor() { A = 160, R = 234, G = 234, B = 234 };
        private static PdfSharp.Drawing.XBrush _ContentBackColor = new PdfSharp.Drawing.XSolidBrush(XLightGray);
        /// <summary>
        /// A transparent fill, so a rectangle drawn with it leaves the page unshaded.
        /// </summary>
        private static PdfSharp.Drawing.XBrush _FieldBackColor = PdfSharp.Drawing.XBrushes.Transparent;
        private static PdfSharp.Drawing.XPen _BreakLineColor = PdfSharp.Drawing.XPens.Gray;


        private static Double _LabelWidth = 80;
        private static Double _FieldWidth = 90;
        private static String _LogoPath = string.Empty;
        private static string localappdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Resolves to the user's local application data folder followed by
        /// PurchaseManager\Images\, ending in a backslash so a file name can be appended directly.
        /// </summary>
        private static string _ImageSourcePath = String.Format("{0}\\{1}", localappdata, @"PurchaseManager\Images\");
        private static int _SlotsPerPage = 7;
        private static int _PartsWithImagesPerSlot = 1;
        private static int _PartsWithoutImagesPerSlot = 4;
        private static string _DS_TitleName = "Proposal Request";
        private static string _FR_TitleName = "Freight Request";

        /// <summary>
        /// Column widths in points for the part table. With the 10-point left inset and 5-point
        /// gaps, a row starting at DX = 0 spans part 10–95, description 100–315, color 320–380, qty
        /// 385–415 and retail 420–480.
        /// </summary>
        private static Double PartNumWidth = 85;
        private static Double DescWidth = 215;
        private static Double ColorWidth = 60;
        private static Double QtyWidth = 30;
        private static Double RetailWidth = 60;
        private static Double DiscWidth = 45;
        private static Double DistPriceWidth = 60;

        #region PDF FR Helper Functions

        /// <summary>
        /// Draws one part row at (DX, DY): a thumbnail box when the parts dictionary holds a
        /// picture for the part, then part number, description, color, quantity and extended retail
        /// price. The two branches lay out the same five cells, and only the first adds the image.
        /// </summary>
        private static void CreateFROutputPartItem(PartsTableExt part, PdfSharp.Drawing.XGraphics gfx, PdfSharp.Drawing.Layout.XTextFormatter tf, Double DX, Double DY, PdfSharp.Drawing.XBrush FieldBackColor, PdfSharp.Drawing.XBrush ContentBackColor)
        {
            // The picture branch runs only when the part is in the dictionary with a non-empty
            // thumbnail name; a part number missing from the dictionary falls to the plain branch
            // instead of throwing on the lookup.
            if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber) && _MainWindow.PartsDictionary[part.PartNumber].Thumbnail != string.Empty)
            {
                // Any exception here, including one from loading the image, is written to the
                // console, and the rest of the row is not drawn because the text cells share this
                // try.
                try
                {
                    PartsTableExt ptPic = _MainWindow.PartsDictionary[part.PartNumber];
                    // A thumbnail name of "---" counts as no picture: no box or image is drawn,
                    // but the text cells still are.
                    if (ptPic.Thumbnail != string.Empty && ptPic.Thumbnail != "---") //add display of the picture...
                    {
                        // Thumbnails are looked up in PARTS\THUMBNAIL under
                        // PDU.Instance.KCD_IMAGES_Path; both folders are created if absent, and an
                        // empty folder simply makes the File.Exists check below fail.
                        string filepath = PDU.Instance.KCD_IMAGES_Path + "PARTS\\";
                        if (!Directory.Exists(filepath)) Directory.CreateDirectory(filepath);
                        string ThumbnailPath = filepath + "THUMBNAIL\\";
                        if (!Directory.Exists(ThumbnailPath)) Directory.CreateDirectory(ThumbnailPath);
                        String sFile = String.Format("{0}{1}", ThumbnailPath, ptPic.Thumbnail);
                        BitmapSource src = null;
                        BitmapImage bitmap1 = null;

                        // When the file is absent, src stays null, no XImage is made and only the
                        // empty white box is drawn.
                        if (File.Exists(sFile))
                        {
                            bitmap1 = new BitmapImage(new Uri(sFile, UriKind.Absolute));
                            src = bitmap1;
                        }

                        PdfSharp.Drawing.XImage image = src != null ? XImageFromBitmapSource(src) : null;

                        // The image is scaled to this fixed size whatever the source file's own
                        // dimensions are.
                        Double w = 90.2125895585424;
                        Double h = 77.32507676056;

                        // The white box is 4 points wider and 11 taller than the image (about 94.2
                        // × 88.3) and starts at DX+10, DY+5; the image itself is drawn at y =
                        // DY+11.
                        PdfSharp.Drawing.XRect r = new PdfSharp.Drawing.XRect(DX + 10, DY + 5.0, w + 4, h + 11);

                        gfx.DrawRectangle(PdfSharp.Drawing.XBrushes.White, r);
                        if (image != null) gfx.DrawImage(image, 12, DY + 6 + 5.0, w, h);
                    }

                    // Extended price is Price × the distributor's PriceAdjustment × Qty: 20 × 0.5
                    // × 3 = 30 becomes currency text, while any zero total becomes "---".
                    Double ExtPrice = 0.0;
                    Double tmpPrice = part.Price * _Distributor.PriceAdjustment;
                    ExtPrice = tmpPrice * part.Qty;
                    String monestr = ExtPrice == 0.0 ? "---" : StringUtilities.ConvertToCurrencyText(ExtPrice);

                    // Shifting DX gives the 10-point left inset; every later column is placed
                    // relative to this shifted value.
                    DX += 10;
                    PdfSharp.Drawing.XRect r1 = new PdfSharp.Drawing.XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                    // Priced rows are shaded with ContentBackColor and use a bold part number;
                    // zero-priced rows switch to FieldBackColor and a regular part number indented
                    // by three spaces. All five cells of the row use this brush.
                    PdfSharp.Drawing.XBrush FieldBrush = ContentBackColor;
                    if (monestr == "---") r1 = new PdfSharp.Drawing.XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                    if (monestr == "---") FieldBrush = FieldBackColor;

                    gfx.DrawRectangle(FieldBrush, r1);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                    if (monestr == "---") tf.DrawString("   " + part.PartNumber, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, r1, PdfSharp.Drawing.XStringFormats.TopLeft);
                    else tf.DrawString(part.PartNumber, _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, r1, PdfSharp.Drawing.XStringFormats.TopLeft);

                    // Each column starts 5 points after the previous one's right edge, so for an
                    // original DX of 0 the description starts at 10 + 85 + 5 = 100.
                    Double x2_ = DX + r1.Width + 5;
                    PdfSharp.Drawing.XRect rx2 = new PdfSharp.Drawing.XRect(x2_, DY, DescWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBrush, rx2);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                    tf.DrawString(part.Description, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, rx2, PdfSharp.Drawing.XStringFormats.TopLeft);

                    Double x3_ = x2_ + rx2.Width + 5;
                    PdfSharp.Drawing.XRect rx3 = new PdfSharp.Drawing.XRect(x3_, DY, ColorWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBrush, rx3);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    // Color is the only cell drawn in 7-point text, right-aligned in its 60-point
                    // cell.
                    tf.DrawString(part.Color.ToString(), _BodyFont7, PdfSharp.Drawing.XBrushes.Black, rx3, PdfSharp.Drawing.XStringFormats.TopLeft);

                    // Adds the widths directly: x2_ + 215 + 60 + 10 is the same position as x3_ +
                    // 60 + 5, matching the plain branch.
                    Double x4_ = x2_ + rx2.Width + rx3.Width + 10;
                    PdfSharp.Drawing.XRect rx4 = new PdfSharp.Drawing.XRect(x4_, DY, QtyWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBrush, rx4);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    tf.DrawString(part.Qty.ToString(), _BodyFont10, PdfSharp.Drawing.XBrushes.Black, rx4, PdfSharp.Drawing.XStringFormats.TopLeft);

                    Double x8_ = x4_ + rx4.Width + 5;
                    PdfSharp.Drawing.XRect rx6 = new PdfSharp.Drawing.XRect(x8_, DY, RetailWidth, _BodyFont10.Size + 3);
                    PdfSharp.Drawing.XBrush FieldColor = PdfSharp.Drawing.XBrushes.Black;
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    gfx.DrawRectangle(FieldBrush, rx6);
                    if (monestr != "---")
                    {
                        tf.DrawString(monestr, _BodyFont10, FieldColor, rx6, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    else
                    {
                        tf.DrawString(monestr, _BodyFont10, FieldColor, rx6, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            else
            {
                // Same columns, price rule and shading as the picture branch, only without the
                // thumbnail box.
                try
                {
                    Double ExtPrice = 0.0;
                    Double tmpPrice = part.Price * _Distributor.PriceAdjustment;
                    ExtPrice = tmpPrice * part.Qty;
                    String monestr = ExtPrice == 0.0 ? "---" : StringUtilities.ConvertToCurrencyText(ExtPrice);
                    PdfSharp.Drawing.XBrush BackColor = ContentBackColor;
                    DX += 10;
                    PdfSharp.Drawing.XRect r1 = new PdfSharp.Drawing.XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                    if (monestr == "---") r1 = new PdfSharp.Drawing.XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                    if (monestr == "---") BackColor = FieldBackColor;

                    gfx.DrawRectangle(BackColor, r1);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                    if (monestr == "---") tf.DrawString("   " + part.PartNumber, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, r1, PdfSharp.Drawing.XStringFormats.TopLeft);
                    else tf.DrawString(part.PartNumber, _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, r1, PdfSharp.Drawing.XStringFormats.TopLeft);

                    Double x2 = DX + r1.Width + 5;
                    PdfSharp.Drawing.XRect rx2 = new PdfSharp.Drawing.XRect(x2, DY, DescWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(BackColor, rx2);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                    tf.DrawString(part.Description, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, rx2, PdfSharp.Drawing.XStringFormats.TopLeft);

                    Double x3 = x2 + rx2.Width + 5;
                    PdfSharp.Drawing.XRect rx3 = new PdfSharp.Drawing.XRect(x3, DY, ColorWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(BackColor, rx3);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    tf.DrawString(part.Color.ToString(), _BodyFont7, PdfSharp.Drawing.XBrushes.Black, rx3, PdfSharp.Drawing.XStringFormats.TopLeft);

                    Double x4 = x3 + rx3.Width + 5;
                    PdfSharp.Drawing.XRect rx4 = new PdfSharp.Drawing.XRect(x4, DY, QtyWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(BackColor, rx4);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    tf.DrawString(part.Qty.ToString(), _BodyFont10, PdfSharp.Drawing.XBrushes.Black, rx4, PdfSharp.Drawing.XStringFormats.TopLeft);

                    Double x8 = x4 + rx4.Width + 5;
                    PdfSharp.Drawing.XRect rx6 = new PdfSharp.Drawing.XRect(x8, DY, RetailWidth, _BodyFont10.Size + 3);
                    PdfSharp.Drawing.XBrush color = PdfSharp.Drawing.XBrushes.Black;
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    gfx.DrawRectangle(BackColor, rx6);
                    if (monestr != "---")
                    {
                        tf.DrawString(monestr, _BodyFont10, color, rx6, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    else
                    {
                        tf.DrawString(monestr, _BodyFont10, color, rx6, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        /// <summary>
        /// Draws the part-table headings with the same widths, gaps and 10-point inset as
        /// CreateFROutputPartItem, so each label lines up over its column; every heading cell is
        /// shaded with ContentBackColor and uses bold 10-point text.
        /// </summary>
        private static void CreateFROutputPartHeader(PdfSharp.Drawing.XGraphics gfx, PdfSharp.Drawing.Layout.XTextFormatter tf, Double DX, Double DY, PdfSharp.Drawing.XBrush FieldBackColor, PdfSharp.Drawing.XBrush ContentBackColor)
        {
            try
            {
                DX += 10;
                PdfSharp.Drawing.XRect r1 = new PdfSharp.Drawing.XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, r1);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                tf.DrawString("Part #", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, r1, PdfSharp.Drawing.XStringFormats.TopLeft);

                Double x2 = DX + r1.Width + 5;
                PdfSharp.Drawing.XRect rx2 = new PdfSharp.Drawing.XRect(x2, DY, DescWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, rx2);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                tf.DrawString("Description", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, rx2, PdfSharp.Drawing.XStringFormats.TopLeft);

                Double x3 = x2 + rx2.Width + 5;
                PdfSharp.Drawing.XRect rx3 = new PdfSharp.Drawing.XRect(x3, DY, ColorWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, rx3);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                tf.DrawString("Color", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, rx3, PdfSharp.Drawing.XStringFormats.TopLeft);

                Double x4 = x3 + rx3.Width + 5;
                PdfSharp.Drawing.XRect rx4 = new PdfSharp.Drawing.XRect(x4, DY, QtyWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, rx4);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                tf.DrawString("Qty", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, rx4, PdfSharp.Drawing.XStringFormats.TopLeft);

                Double x8 = x4 + rx4.Width + 5;
                PdfSharp.Drawing.XRect rx6 = new PdfSharp.Drawing.XRect(x8, DY, RetailWidth, _BodyFont10.Size + 3);
                PdfSharp.Drawing.XBrush color = PdfSharp.Drawing.XBrushes.Black;
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                gfx.DrawRectangle(ContentBackColor, rx6);
                tf.DrawString("Retail", _BodyFontBold10, color, rx6, PdfSharp.Drawing.XStringFormats.TopLeft);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Draws one sub-part line with its own fixed widths rather than the part-table widths. For
        /// an original DX of 0 the cells span 50–150 (part number), 155–215 ("Description" label),
        /// 220–420 (description), 425–450 ("Qty" label) and 455–495 (quantity). Label cells use
        /// FieldBackColor and value cells ContentBackColor.
        /// </summary>
        private static void CreateFROutputSubPartItem(PurchasesPartsDetailExt subpart, PdfSharp.Drawing.XGraphics gfx, PdfSharp.Drawing.Layout.XTextFormatter tf, Double DX, Double DY, PdfSharp.Drawing.XBrush FieldBackColor, PdfSharp.Drawing.XBrush ContentBackColor)
        {

            try
            {
                DX += 10;
                PdfSharp.Drawing.XRect r1 = new PdfSharp.Drawing.XRect(DX + 35 + 5, DY, 100, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, r1);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                tf.DrawString(subpart.PartNumber, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, r1, PdfSharp.Drawing.XStringFormats.TopLeft);

                Double x2 = DX + 35 + 5 + r1.Width + 5;
                PdfSharp.Drawing.XRect rx2 = new PdfSharp.Drawing.XRect(x2, DY, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, rx2);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                tf.DrawString("Description", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, rx2, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect rx3 = new PdfSharp.Drawing.XRect(x2 + rx2.Width + 5, DY, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, rx3);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                tf.DrawString(subpart.Description, _BodyFont10, PdfSharp.Drawing.XBrushes.Black, rx3, PdfSharp.Drawing.XStringFormats.TopLeft);

                Double x4 = x2 + rx2.Width + 5 + rx3.Width + 5;
                PdfSharp.Drawing.XRect rx4 = new PdfSharp.Drawing.XRect(x4, DY, 25, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, rx4);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                tf.DrawString("Qty", _BodyFontBold10, PdfSharp.Drawing.XBrushes.Black, rx4, PdfSharp.Drawing.XStringFormats.TopLeft);

                PdfSharp.Drawing.XRect rx6 = new PdfSharp.Drawing.XRect(x4 + rx4.Width + 5, DY, 40, _BodyFont10.Size + 3);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                gfx.DrawRectangle(ContentBackColor, rx6);
                tf.DrawString(subpart.Qty.ToString(), _BodyFont10, PdfSharp.Drawing.XBrushes.Black, rx6, PdfSharp.Drawing.XStringFormats.TopLeft);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region PDF CreationCode

        /// <summary>
        /// Builds and saves a freight request or quote PDF. A null window, a null distributor, or
        /// an empty company name or abbreviation shows the warning box and creates nothing.
        /// </summary>
        public static void CreateLegacyFRPDF(MainWindow mw, DistributorCompanyExt distributor, FreightQuoteRecordExt freightReq, Double freighttotal)
        {
            if (mw != null && distributor != null && distributor.Company_Name != string.Empty && distributor.Company_Name_Abbrev != string.Empty)
            {
                // The row helpers read these statics, for example _Distributor.PriceAdjustment, so
                // they must be set before any page is drawn; they keep the last caller's values
                // after this method returns.
                _MainWindow = mw;
                _Distributor = distributor;
                

                // Rebuilt from the current window's SupportPath on every call.
                _LogoPath = mw.SupportPath + "Images\\QuavivanBWLogo320x76.png";

                // An empty dictionary is reloaded as well as a null one. An empty result from the
                // database is accepted and the PDF goes ahead, with every part then drawn by the
                // branch without a thumbnail.
                if (_MainWindow.PartsDictionary == null || _MainWindow.PartsDictionary.Count == 0)
                {
                    _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                    // Retries once after a delay if the database returns no dictionary; if it is
                    // still missing, only a warning box is shown.
                    if (_MainWindow.PartsDictionary == null)
                    {
                        Utilities.ThreadDelay();
                        _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                    }
                    if (_MainWindow.PartsDictionary == null)
                    {
                        MessageBox.Show(String.Format("Unable to create the PDF at this time"), "Unable to create PDF", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }

                Utilities.TerminateAcrobatProcess();

                // Sets the document's title metadata, not text on a page.
                PdfSharp.Pdf.PdfDocument pDoc = new PdfSharp.Pdf.PdfDocument();
                pDoc.Info.Title = "Freight Request";

                // A first page that fails to draw stops the PDF instead of saving it half drawn.
                PdfPage pFirstPage;
                try { pFirstPage = CreateLegacyFR_Pg1(pDoc, freightReq, freighttotal); }
                catch (Exception)
                {
                    MessageBox.Show(String.Format("Unable to create the PDF at this time"), "Unable to create PDF", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // CreateLegacyFRDetails runs only when FQNumber is non-empty, which is also what
                // switches the default file name to FreightQuote.
                if (freightReq.FQNumber != string.Empty) CreateLegacyFRDetails(pDoc, freightReq);

                string filetemplate = freightReq.FQNumber == string.Empty ? "FreightRequest" : "FreightQuote";
                // The default name uses the database server's clock and joins month, day, hour,
                // minute and second without padding: March 7 at 14:05:09 gives
                // FreightQuote_371459.pdf.
                DateTime dt = GALMELIN_Operations.GetSQLServerTime();
                filetemplate = String.Format("{0}_{1}{2}{3}{4}{5}.pdf", filetemplate, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "PDF Files|*.pdf";
                dialog.FileName = filetemplate; // default file name
                bool? result = dialog.ShowDialog();

                // A cancelled or closed dialog returns false or null, so nothing is written and
                // the built document is dropped.
                if (result == true)
                {
                    String filepath = dialog.FileName;
                    try
                    {
                        // A failure while saving or opening is only written to the console; the
                        // user sees no message box.
                        pDoc.Save(filepath);
                        Utilities.OpenPDF(filepath);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            else
            {
                MessageBox.Show(String.Format("Unable to create the PDF at this time"), "Unable to create PDF", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns a part's discount rounded to two decimals. Family TOOLS, in any letter case,
        /// gives 0. Otherwise the ComponentPricing.ComponentDiscounts entry is scaled by the
        /// distributor's DiscountAdjustment, or by SFDiscountAdjustment when the product type is
        /// SITE_FURNISHINGS; for example 0.40 × 0.90 = 0.36. A part missing from the table gives 0
        /// with a console message. Any exception, such as a null family or product type, also gives
        /// 0 through the empty catch.
        /// </summary>
        private static Double GetDiscountForPart(string partnumber, string family, DesignTabInformation dti, DistributorCompanyExt Distributor)
        {
            Double tmpDiscount = 0;

            try
            {
                if (family.ToUpper() == "TOOLS") tmpDiscount = 0;
                else
                {
                    if (ComponentPricing.ComponentDiscounts.ContainsKey(partnumber))
                    {
                        if (dti.ProductType.ToUpper() != "SITE_FURNISHINGS")
                        {
                            tmpDiscount = Math.Round(ComponentPricing.ComponentDiscounts[partnumber] * Distributor.DiscountAdjustment, 2);
                        }
                        else tmpDiscount = Math.Round(ComponentPricing.ComponentDiscounts[partnumber] * Distributor.SFDiscountAdjustment, 2);
                    }
                    else Console.WriteLine(String.Format("Cannot find the discount for part number {0} in the PlayDesigner Pricing Table.", partnumber));

                }
            }
            catch { }

            return tmpDiscount;
        }

        #endregion
    }


}
