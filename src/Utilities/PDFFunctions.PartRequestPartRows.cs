/*
 * Draws the rows of a part-request PDF with PdfSharp, and builds, saves and opens the legacy
 * part-request document. CreateLegacyPRPDF stores the main window and distributor in shared static
 * fields. The row methods read those fields for PartsDictionary and PriceAdjustment, so they must
 * be set before any row is drawn. The header and part rows lay out the same seven columns from
 * shared width fields, with 5-point gaps after a 10-point left inset, so titles line up with
 * values; sub-part rows use their own fixed widths and sit further right. Each drawing method
 * catches its own exceptions and writes the message to the console.
 */
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Draws one part row at (DX, DY). When the part has a thumbnail entry in PartsDictionary,
        /// the row begins with a thumbnail block; otherwise only the seven text columns are drawn.
        /// Both branches place each column 5 points after the previous one ends, starting 10 points
        /// right of DX. Any exception is written to the console and the rest of the row is skipped.
        /// </summary>
        static void CreatePROutputPartItem(PartsTableExt part, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor)
        {
            // Both "" and "---" mean no thumbnail. The part must also be found in the dictionary,
            // keyed by part number, or the plain branch below is used.
            if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber) &&
                _MainWindow.PartsDictionary[part.PartNumber].Thumbnail != string.Empty &&
                _MainWindow.PartsDictionary[part.PartNumber].Thumbnail != "---")
            {
                // An exception anywhere in this block, including while loading the thumbnail,
                // stops the row at the point it was reached.
                try
                {
                    PartsTableExt partInfo = _MainWindow.PartsDictionary[part.PartNumber];

                    #region First column: Image
                    // Repeats the outer thumbnail test, so inside this branch it is always true.
                    if (partInfo.Thumbnail != string.Empty && partInfo.Thumbnail != "---")
                    {
                        string ImagesFolderPath = PDU.Instance.KCD_IMAGES_Path;
                        // Paths are joined by plain concatenation, so KCD_IMAGES_Path must already
                        // end with a backslash for PARTS to land inside it. Missing PARTS and
                        // THUMBNAIL folders are created here, so the File.Exists check below only
                        // fails on a missing file.
                        string ImagesPartsFolderPath = ImagesFolderPath + "PARTS" + "\\";
                        if (!Directory.Exists(ImagesPartsFolderPath)) Directory.CreateDirectory(ImagesPartsFolderPath);
                        string ThumbnailPartsFolderPath = ImagesPartsFolderPath + "THUMBNAIL" + "\\";
                        if (!Directory.Exists(ThumbnailPartsFolderPath)) Directory.CreateDirectory(ThumbnailPartsFolderPath);
                        string ThumbnailsFilePath = ThumbnailPartsFolderPath + partInfo.Thumbnail;
                        BitmapSource ImagebitmapSource = null;
                        BitmapImage bitmapImage = null;
                        double LeftOffset = 10d;
                        double TopOffset = 5d;
                        double ExtendHeight = 11d;
                        // A missing thumbnail file leaves xImage null; the white block is still
                        // drawn, just without a picture.
                        if (File.Exists(ThumbnailsFilePath))
                        {
                            bitmapImage = new BitmapImage(new Uri(ThumbnailsFilePath, UriKind.Absolute));
                            ImagebitmapSource = bitmapImage;
                        }

                        // XImageFromBitmapSource turns the WPF bitmap into an image PdfSharp can
                        // draw; no conversion is attempted when no file was loaded.
                        XImage xImage = ImagebitmapSource != null ? XImageFromBitmapSource(ImagebitmapSource) : null;
                        // The picture size is fixed. The white block is 4 points wider and 11
                        // points taller than the picture (about 94.2 by 88.3), and the picture's
                        // top sits 6 points below the block's top.
                        double imageWidth = 90.2125895585424d;
                        double imageHeight = 77.32507676056d;

                        XRect LogoRectangle = new XRect(DX + LeftOffset, DY + TopOffset, imageWidth + 4, imageHeight + ExtendHeight);

                        // draw the white image background rectangle
                        gfx.DrawRectangle(XBrushes.White, LogoRectangle);

                        // draw the image which needs an adjustment of LeftOffset used in the first white rectangle
                        if (xImage != null)
                            gfx.DrawImage(xImage, LeftOffset + 2, DY + TopOffset + 6, imageWidth, imageHeight);
                    }
                    #endregion

                    #region Second Column: Part details
                    double ParRetail = 0.0;
                    double ParPrice = part.Price * _Distributor.PriceAdjustment;
                    // Retail is price times PriceAdjustment times Qty, but only for a parent row,
                    // where PartNumber equals ParentPN ignoring case; any other row gets 0.
                    // Example: Price 20, PriceAdjustment 1.5 and Qty 3 give ParPrice 30 and retail
                    // 90.
                    ParRetail = part.PartNumber.ToUpper() == part.ParentPN.ToUpper() ? ParPrice * part.Qty : 0.0;
                    // A zero retail, whether from a child row or from a zero price or quantity,
                    // becomes "---". This string then picks the row style in every column below.
                    string ParRetailString = ParRetail == 0.0 ? "---" : StringUtilities.ConvertToCurrencyText(ParRetail);
                    XBrush ParRetailBackColor = FieldBackColor; ;

                    #region Part#
                    // DX moves 10 points right before the first text column; every later column
                    // position is built from this shifted value.
                    DX += 10;
                    XRect PartNumRectangle = new XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                    XBrush PartNumBackColor = ContentBackColor;
                    // Rows without a retail value use the field background and show the part
                    // number in regular type behind three spaces, so they read as indented under a
                    // bold parent row.
                    if (ParRetailString == "---")
                    {
                        PartNumRectangle = new XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                        PartNumBackColor = FieldBackColor;
                    }
                    gfx.DrawRectangle(PartNumBackColor, PartNumRectangle);
                    tf.Alignment = XParagraphAlignment.Left;
                    if (ParRetailString == "---")
                        tf.DrawString("   " + part.PartNumber, _BodyFont10, XBrushes.Black, PartNumRectangle, XStringFormats.TopLeft);
                    else
                        tf.DrawString(part.PartNumber, _BodyFontBold10, XBrushes.Black, PartNumRectangle, XStringFormats.TopLeft);
                    #endregion

                    #region Description
                    // PartNumBackColor, chosen above, is reused as the background of every column
                    // so the whole row shares one style.
                    double DescDX = DX + PartNumRectangle.Width + 5;
                    XRect DescRectangle = new XRect(DescDX, DY, DescWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(PartNumBackColor, DescRectangle);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(part.Description, _BodyFont10, XBrushes.Black, DescRectangle, XStringFormats.TopLeft);
                    #endregion

                    #region Color
                    double ColorDX = DescDX + DescRectangle.Width + 5;
                    XRect ColorRectangle = new XRect(ColorDX, DY, ColorWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(PartNumBackColor, ColorRectangle);
                    tf.Alignment = XParagraphAlignment.Right;
                    // Color is written in the 7-point font, unlike the other columns.
                    tf.DrawString(part.Color.ToString(), _BodyFont7, XBrushes.Black, ColorRectangle, XStringFormats.TopLeft);
                    #endregion

                    #region Qty
                    // Equals ColorDX + ColorWidth + 5, the same Qty position the header and the
                    // plain branch compute.
                    double QtyDX = DescDX + DescRectangle.Width + ColorRectangle.Width + 10;
                    XRect QtyRectangle = new XRect(QtyDX, DY, QtyWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(PartNumBackColor, QtyRectangle);
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString(part.Qty.ToString(), _BodyFont10, XBrushes.Black, QtyRectangle, XStringFormats.TopLeft);
                    #endregion

                    #region Retail
                    double RetailDX = QtyDX + QtyRectangle.Width + 5;
                    XRect RetailRectangle = new XRect(RetailDX, DY, RetailWidth, _BodyFont10.Size + 3);
                    XBrush RetailForeColor = XBrushes.Black;
                    tf.Alignment = XParagraphAlignment.Right;
                    gfx.DrawRectangle(PartNumBackColor, RetailRectangle);
                    // Both branches draw the same thing, so the retail cell shows either the
                    // currency amount or "---".
                    if (ParRetailString != "---")
                    {
                        tf.DrawString(ParRetailString, _BodyFont10, RetailForeColor, RetailRectangle, XStringFormats.TopLeft);
                    }
                    else
                    {
                        tf.DrawString(ParRetailString, _BodyFont10, RetailForeColor, RetailRectangle, XStringFormats.TopLeft);
                    }
                    #endregion

                    #region Discount
                    double DiscDX = RetailDX + RetailRectangle.Width + 5;
                    XRect DiscRectangle = new XRect(DiscDX, DY, DiscWidth, _BodyFont10.Size + 3);
                    tf.Alignment = XParagraphAlignment.Center;
                    // The discount percent is shown only on parent rows. Child rows show "---" in
                    // its place, whatever their retail value.
                    string DiscStr = string.Format("{0}%", part.Discount);
                    gfx.DrawRectangle(PartNumBackColor, DiscRectangle);
                    DiscStr = part.PartNumber.ToUpper() != part.ParentPN.ToUpper() ? "---" : DiscStr;
                    if (ParRetailString != "---")
                    {
                        tf.DrawString(DiscStr, _BodyFont10, XBrushes.Black, DiscRectangle, XStringFormats.TopLeft);
                    }
                    else
                    {
                        tf.DrawString(DiscStr, _BodyFont10, XBrushes.Black, DiscRectangle, XStringFormats.TopLeft);
                    }

                    #endregion

                    #region Dist. Price
                    double DistPriceDX = DiscDX + DiscRectangle.Width + 5;
                    XRect DistPriceRectangle = new XRect(DistPriceDX, DY, DistPriceWidth, _BodyFont10.Size + 3);
                    tf.Alignment = XParagraphAlignment.Right;
                    // The distributor price applies the discount percent before the quantity and
                    // the adjustment. Example: Price 20, Discount 25, Qty 3 and PriceAdjustment
                    // 1.5 give 20 × 0.75 × 3 × 1.5 = 67.5. A 100 percent discount gives 0 and
                    // shows "---", like a child row.
                    double ParDistPrice = part.Price * ((100 - part.Discount) * .01) * part.Qty * _Distributor.PriceAdjustment;
                    ParDistPrice = part.PartNumber.ToUpper() != part.ParentPN.ToUpper() ? 0.0 : ParDistPrice; // Dist. Price = 0.0 when Part# != Parent#
                    string ParDistPriceString = ParDistPrice == 0.0 ? "---" : StringUtilities.ConvertToCurrencyText(ParDistPrice);
                    XBrush ParDistPriceForeColor = XBrushes.Black;
                    gfx.DrawRectangle(PartNumBackColor, DistPriceRectangle);
                    if (ParRetailString != "---")
                    {
                        tf.DrawString(ParDistPriceString, _BodyFont10, ParDistPriceForeColor, DistPriceRectangle, XStringFormats.TopLeft);
                    }
                    else
                    {
                        tf.DrawString(ParDistPriceString, _BodyFont10, ParDistPriceForeColor, DistPriceRectangle, XStringFormats.TopLeft);
                    }

                    #endregion
                    #endregion
                }
                catch (Exception ex)
                {
                    // The message goes to the console only. The row stays as far as it was drawn,
                    // and the caller gets no sign of the failure.
                    Console.WriteLine(ex.Message);
                }
            }
            else
            {
                // Plain branch: the same columns as above, without the thumbnail block.
                try
                {
                    double ParRetail = 0.0;
                    double ParPrice = part.Price * _Distributor.PriceAdjustment;
                    // Here the parent test compares the part numbers exactly, with case; the
                    // distributor price test below compares them upper-cased.
                    ParRetail = part.PartNumber == part.ParentPN ? ParPrice * part.Qty : 0.0;
                    string ParRetailString = ParRetail == 0.0 ? "---" : StringUtilities.ConvertToCurrencyText(ParRetail);
                    // Starts as the content background and switches to the field background below
                    // when the row has no retail value.
                    XBrush ParRetailBackColor = ContentBackColor;

                    #region Part#
                    DX += 10;
                    XRect PartNumRectangle = new XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                    if (ParRetailString == "---")
                    {
                        PartNumRectangle = new XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                        ParRetailBackColor = FieldBackColor;
                    }
                    gfx.DrawRectangle(ParRetailBackColor, PartNumRectangle);
                    tf.Alignment = XParagraphAlignment.Left;
                    if (ParRetailString == "---")
                        tf.DrawString("   " + part.PartNumber, _BodyFont10, XBrushes.Black, PartNumRectangle, XStringFormats.TopLeft);
                    else
                        tf.DrawString(part.PartNumber, _BodyFontBold10, XBrushes.Black, PartNumRectangle, XStringFormats.TopLeft);
                    #endregion

                    #region Description
                    double DescDX = DX + PartNumRectangle.Width + 5;
                    XRect DescRectangle = new XRect(DescDX, DY, DescWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ParRetailBackColor, DescRectangle);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(part.Description, _BodyFont10, XBrushes.Black, DescRectangle, XStringFormats.TopLeft);
                    #endregion

                    #region Color
                    double ColorDX = DescDX + DescRectangle.Width + 5;
                    XRect ColorRectangle = new XRect(ColorDX, DY, ColorWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ParRetailBackColor, ColorRectangle);
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString(part.Color.ToString(), _BodyFont7, XBrushes.Black, ColorRectangle, XStringFormats.TopLeft);
                    #endregion

                    #region Qty
                    // Computed directly from the Color column here; this gives the same position
                    // as in the thumbnail branch.
                    double QtyDX = ColorDX + ColorRectangle.Width + 5;
                    XRect QtyRectangle = new XRect(QtyDX, DY, QtyWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ParRetailBackColor, QtyRectangle);
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString(part.Qty.ToString(), _BodyFont10, XBrushes.Black, QtyRectangle, XStringFormats.TopLeft);
                    #endregion

                    #region Retail
                    double RetailDX = QtyDX + QtyRectangle.Width + 5;
                    XRect RetailRectangle = new XRect(RetailDX, DY, RetailWidth, _BodyFont10.Size + 3);
                    XBrush RetailForeColor = XBrushes.Black;
                    tf.Alignment = XParagraphAlignment.Right;
                    gfx.DrawRectangle(ParRetailBackColor, RetailRectangle);
                    if (ParRetailString != "---")
                    {
                        tf.DrawString(ParRetailString, _BodyFont10, RetailForeColor, RetailRectangle, XStringFormats.TopLeft);
                    }
                    else
                    {
                        tf.DrawString(ParRetailString, _BodyFont10, RetailForeColor, RetailRectangle, XStringFormats.TopLeft);
                    }
                    #endregion

                    #region Discount
                    double DiscDX = RetailDX + RetailRectangle.Width + 5;
                    XRect DiscRectangle = new XRect(DiscDX, DY, DiscWidth, _BodyFont10.Size + 3);
                    tf.Alignment = XParagraphAlignment.Center;
                    // Here the discount cell follows the retail string. Any row showing "---" for
                    // retail, including a parent row with a zero price, shows "---" for discount
                    // too.
                    string DiscStr = ParRetailString != "---" ? string.Format("{0}%", part.Discount) : string.Format("{0}", ParRetailString);
                    gfx.DrawRectangle(ParRetailBackColor, DiscRectangle);
                    if (ParRetailString != "---")
                    {
                        tf.DrawString(DiscStr, _BodyFont10, XBrushes.Black, DiscRectangle, XStringFormats.TopLeft);
                    }
                    else
                    {
                        tf.DrawString(DiscStr, _BodyFont10, XBrushes.Black, DiscRectangle, XStringFormats.TopLeft);
                    }

                    #endregion

                    #region Dist. Price
                    double DistPriceDX = DiscDX + DiscRectangle.Width + 5;
                    XRect DistPriceRectangle = new XRect(DistPriceDX, DY, DistPriceWidth, _BodyFont10.Size + 3);
                    tf.Alignment = XParagraphAlignment.Right;
                    // Same distributor price formula as in the thumbnail branch, zeroed for any
                    // row whose part number is not its parent number.
                    double ParDistPrice = part.Price * ((100 - part.Discount) * .01) * part.Qty * _Distributor.PriceAdjustment;
                    ParDistPrice = part.PartNumber.ToUpper() != part.ParentPN.ToUpper() ? 0.0 : ParDistPrice;
                    string ParDistPriceString = ParDistPrice == 0.0 ? "---" : StringUtilities.ConvertToCurrencyText(ParDistPrice);
                    XBrush ParDistPriceForeColor = XBrushes.Black;
                    gfx.DrawRectangle(ParRetailBackColor, DistPriceRectangle);
                    if (ParRetailString != "---")
                    {
                        tf.DrawString(ParDistPriceString, _BodyFont10, ParDistPriceForeColor, DistPriceRectangle, XStringFormats.TopLeft);
                    }
                    else
                    {
                        tf.DrawString(ParDistPriceString, _BodyFont10, ParDistPriceForeColor, DistPriceRectangle, XStringFormats.TopLeft);
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Draws the column titles for part rows. It uses the same 10-point inset, shared width
        /// fields and 5-point gaps as CreatePROutputPartItem, so each title sits over its column.
        /// Every cell is filled with ContentBackColor and labeled in bold.
        /// </summary>
        static void CreatePROutputPartHeader(XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor)
        {
            try
            {
                XBrush PartNumBackColor = FieldBackColor;

                #region Part#
                DX += 10;

                XRect PartNumRectangle = new XRect(DX, DY, PartNumWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, PartNumRectangle);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Part #", _BodyFontBold10, XBrushes.Black, PartNumRectangle, XStringFormats.TopLeft);
                #endregion

                #region Description
                double DescDX = DX + PartNumRectangle.Width + 5;
                XRect DescRectangle = new XRect(DescDX, DY, DescWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, DescRectangle);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Description", _BodyFontBold10, XBrushes.Black, DescRectangle, XStringFormats.TopLeft);
                #endregion

                #region Color
                double ColorDX = DescDX + DescRectangle.Width + 5;
                XRect ColorRectangle = new XRect(ColorDX, DY, ColorWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, ColorRectangle);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString("Color", _BodyFontBold10, XBrushes.Black, ColorRectangle, XStringFormats.TopLeft);
                #endregion

                #region Qty
                double QtyDX = ColorDX + ColorRectangle.Width + 5;
                XRect QtyRectangle = new XRect(QtyDX, DY, QtyWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, QtyRectangle);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString("Qty", _BodyFontBold10, XBrushes.Black, QtyRectangle, XStringFormats.TopLeft);
                #endregion

                #region Retail
                double RetailDX = QtyDX + QtyRectangle.Width + 5;
                XRect RetailRectangle = new XRect(RetailDX, DY, RetailWidth, _BodyFont10.Size + 3);
                XBrush RetailForeColor = XBrushes.Black;
                tf.Alignment = XParagraphAlignment.Right;
                gfx.DrawRectangle(ContentBackColor, RetailRectangle);
                tf.DrawString("Retail", _BodyFontBold10, RetailForeColor, RetailRectangle, XStringFormats.TopLeft);
                #endregion

                #region Discount
                double DiscDX = RetailDX + RetailRectangle.Width + 5;
                XRect DiscRectangle = new XRect(DiscDX, DY, DiscWidth, _BodyFont10.Size + 3);
                // The title is right aligned, while discount values in part rows are centered.
                tf.Alignment = XParagraphAlignment.Right;
                XBrush DiscForeColor = XBrushes.Black;
                gfx.DrawRectangle(ContentBackColor, DiscRectangle);
                tf.DrawString("Discount", _BodyFontBold10, DiscForeColor, DiscRectangle, XStringFormats.TopLeft);
                #endregion

                #region Dist. Price
                double DistPriceDX = DiscDX + DiscRectangle.Width + 5;
                XRect DistPriceRectangle = new XRect(DistPriceDX, DY, DistPriceWidth, _BodyFont10.Size + 3);
                tf.Alignment = XParagraphAlignment.Right;
                XBrush DistPriceForeColor = XBrushes.Black;
                gfx.DrawRectangle(ContentBackColor, DistPriceRectangle);
                tf.DrawString("Dist. Price", _BodyFontBold10, DistPriceForeColor, DistPriceRectangle, XStringFormats.TopLeft);
                #endregion
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Draws one sub-part row with the part number, a "Description" label and value, and a
        /// "Qty" label and value. Widths are fixed here rather than taken from the shared column
        /// widths. Measured from the incoming DX, the cells start at +50 (number, 100 wide), +155
        /// (label, 60), +220 (description, 200), +425 (label, 25) and +455 (quantity, 40), ending
        /// at +495. Labels use FieldBackColor and values use ContentBackColor.
        /// </summary>
        static void CreatePROutputSubPartItem(PurchasesPartsDetailExt subpart, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor)
        {
            try
            {
                // Together with the 10-point inset and a 5-point gap, this puts the sub-part
                // number 50 points right of the incoming DX, deeper than a part row's number
                // column at 10.
                double leftShift = 35;

                DX += 10;

                #region Sub-Part#
                XRect SubPartNumRectangle = new XRect(DX + leftShift + 5, DY, 100, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, SubPartNumRectangle);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(subpart.PartNumber, _BodyFont10, XBrushes.Black, SubPartNumRectangle, XStringFormats.TopLeft);
                #endregion

                #region Description Field
                double DescFieldDX = DX + leftShift + 5 + SubPartNumRectangle.Width + 5;
                XRect DescFieldRectangle = new XRect(DescFieldDX, DY, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, DescFieldRectangle);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Description", _BodyFontBold10, XBrushes.Black, DescFieldRectangle, XStringFormats.TopLeft);
                #endregion

                #region Description
                XRect DescRectangle = new XRect(DescFieldDX + DescFieldRectangle.Width + 5, DY, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, DescRectangle);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(subpart.Description, _BodyFont10, XBrushes.Black, DescRectangle, XStringFormats.TopLeft);
                #endregion

                #region Qty Field
                // Rebuilt from DescFieldDX: 60 for the label, 5, 200 for the description and 5 put
                // the Qty label 270 points after the description label.
                double QtyFieldDX = DescFieldDX + DescFieldRectangle.Width + 5 + DescRectangle.Width + 5;
                XRect QtyFieldRectangle = new XRect(QtyFieldDX, DY, 25, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, QtyFieldRectangle);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Qty", _BodyFontBold10, XBrushes.Black, QtyFieldRectangle, XStringFormats.TopLeft);
                #endregion

                #region Qty
                XRect QtyRectangle = new XRect(QtyFieldDX + QtyFieldRectangle.Width + 5, DY, 40, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, QtyRectangle);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString(subpart.Qty.ToString(), _BodyFont10, XBrushes.Black, QtyRectangle, XStringFormats.TopLeft);
                #endregion
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Builds the legacy part-request PDF and, if the user picks a file, saves and opens it.
        /// Unless the window and distributor are given and both distributor names are non-empty,
        /// only a message box appears. The window and distributor go into shared static fields that
        /// the row-drawing methods read, so they are set before any page is built.
        /// </summary>
        public static void CreateLegacyPRPDF(MainWindow mw, DistributorCompanyExt distributor, PartRequestRecordExt partReq, double freighttotal, bool surcharge)
        {
            if (mw != null && distributor != null && distributor.Company_Name != string.Empty && distributor.Company_Name_Abbrev != string.Empty)
            {
                _MainWindow = mw;
                _Distributor = distributor;

                // The logo path goes into the shared _LogoPath field before the first page is
                // drawn.
                _LogoPath = _MainWindow.SupportPath + "Images" + "\\" + "QuavivanBWLogo320x76.png";

                // Loads the parts list once if it is missing or empty. A load that returns null is
                // retried once after a delay; if it still fails, the PDF is not made.
                if (_MainWindow.PartsDictionary == null || _MainWindow.PartsDictionary.Count == 0)
                {
                    _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                    if (_MainWindow.PartsDictionary == null)
                    {
                        Utilities.ThreadDelay();
                        _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, PDU.Instance.PartsTableName);
                    }
                    if (_MainWindow.PartsDictionary == null)
                    {
                        MessageBox.Show("Unable to create the PDF at this time", "Unable to create PDF", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }

                Utilities.TerminateAcrobatProcess();

                PdfDocument Doc = new PdfDocument();
                Doc.Info.Title = "Part Request";

                // A first page that fails to draw stops the PDF instead of saving it half drawn.
                PdfPage Pg1;
                try { Pg1 = CreateLegacyPR_Pg1(Doc, partReq, freighttotal, surcharge); }
                catch (Exception)
                {
                    MessageBox.Show("Unable to create the PDF at this time", "Unable to create PDF", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                List<PdfPage> DetailPgArray = CreateLegacyPRDetails(Doc, partReq);

                XFont FooterFont10 = new XFont("Verdana", 10, XFontStyleEx.Regular);
                XStringFormat Center = new XStringFormat();
                Center.Alignment = XStringAlignment.Center;
                Center.LineAlignment = XLineAlignment.Far;

                // An empty PQNumber marks a request and any other value marks a quote; this choice
                // only changes the default file name.
                string NamePrefix = partReq.PQNumber == string.Empty ? "PartRequest" : "PartQuote";
                // The time comes from the SQL server rather than the local clock.
                DateTime now = GALMELIN_Operations.GetSQLServerTime();

                // Month, day, hour, minute and second are written without zero padding and without
                // a year. Example: March 5 at 14:07:09 gives PartRequest_351479.pdf.
                string DefaultFilename = string.Format("{0}_{1}{2}{3}{4}{5}.pdf", NamePrefix, now.Month, now.Day, now.Hour, now.Minute, now.Second);
                SaveFileDialog Dlg = new SaveFileDialog() { Filter = "PDF Files|*.pdf", FileName = DefaultFilename };
                // Cancelling the dialog drops the document without saving it.
                if (Dlg.ShowDialog() == true)
                {
                    DefaultFilename = Dlg.FileName;
                    try
                    {
                        // Saving and opening share one try block, so a failed save skips opening,
                        // and either failure reaches only the console.
                        Doc.Save(DefaultFilename);
                        Utilities.OpenPDF(DefaultFilename);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            else
                MessageBox.Show(string.Format("Unable to create the PDF at this time", new object[] { }), "Unable to create PDF", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }
}
