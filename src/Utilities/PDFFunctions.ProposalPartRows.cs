/*
 * Draws a distributor proposal's parts table into a PDF with PdfSharp and builds, saves and opens
 * the legacy distributor proposal PDF. CreateDCOutputPartHeader draws the column headings.
 * CreateDCOutputPartItem draws one part row, with a thumbnail box when the part has an image, and
 * CreateDCOutputSubPartItem draws an indented sub-part line. Every cell is laid out left to right
 * from DX with 5-point gaps and a height of the body font size plus 3. CreateLegacyDCPDF assigns
 * the static _MainWindow and _Distributor, which the row methods and GetLegacyTotalPagesForPR
 * read. GetLegacyTotalPagesForPR groups a request's parts by parent and packs the groups into
 * slot-limited pages to count them.
 */
#region Using Directives

using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Drawing.BarCodes;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

#endregion //Using Directives


namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        #region Major Methods


        /// <summary>
        /// Draws one part row at (DX, DY) in one of two ways. If the part number is in
        /// PartsDictionary and that entry has a non-empty Thumbnail, it first draws a white image
        /// box and the thumbnail, then the cells. Otherwise it draws only the cells. Both ways use
        /// the same cell widths (105, 265, 30, 60, 45, 60), so the columns start at DX+10 plus 0,
        /// 110, 380, 415, 480 and 530 and line up with CreateDCOutputPartHeader.
        /// </summary>
        private static void CreateDCOutputPartItem(PartsTableExt part, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor)
        {
            // ContainsKey runs first so the indexer cannot throw for an unknown part. The
            // Thumbnail tested is the dictionary entry's, not the one on the passed part.
            if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber) && _MainWindow.PartsDictionary[part.PartNumber].Thumbnail != string.Empty)
            {
                try
                {
                    PartsTableExt detailPart = _MainWindow.PartsDictionary[part.PartNumber];
                    // KCD_IMAGES_Path is joined by plain concatenation, so it must end with a
                    // separator. The PARTS and THUMBNAIL folders are created when missing, so the
                    // directory exists even when the image file does not.
                    string kcdPartsPath = PDU.Instance.KCD_IMAGES_Path + "PARTS\\";
                    if (!System.IO.Directory.Exists(kcdPartsPath))
                        System.IO.Directory.CreateDirectory(kcdPartsPath);

                    string kcdPartsThumbnailsPath = kcdPartsPath + "THUMBNAIL\\";
                    if (!System.IO.Directory.Exists(kcdPartsThumbnailsPath))
                        System.IO.Directory.CreateDirectory(kcdPartsThumbnailsPath);

                    string partimage1path = kcdPartsThumbnailsPath + detailPart.Thumbnail;

                    System.Windows.Media.Imaging.BitmapSource img = null;
                    System.Windows.Media.Imaging.BitmapImage bi = null;

                    // If the file is missing, img stays null and is still handed to
                    // XImageFromBitmapSource. Any exception raised there or later is caught below,
                    // and the remaining cells of this row are not drawn.
                    if (System.IO.File.Exists(partimage1path))
                    {
                        bi = new System.Windows.Media.Imaging.BitmapImage(new Uri(partimage1path, UriKind.Absolute));
                        img = bi;
                    }

                    XImage dcImg = XImageFromBitmapSource(img);

                    double imageWidth = 90.2125895585424;
                    double imageHeight = 77.32507676056;

                    // The white box starts at DX+10, DY+5 and is 4 points wider and 11 points
                    // taller than the image it frames.
                    XRect recImg = new XRect(DX + 10, DY + 5, imageWidth + 4, imageHeight + 11);

                    double xCenter = DX + imageWidth + 20;
                    double xRight = DX + imageWidth + _LabelWidth + _FieldWidth + 30;
                    double xFarRight = DX + xRight + _LabelWidth + _FieldWidth + 10;

                    //Draw part item picture section
                    gfx.DrawRectangle(XBrushes.White, recImg);
                    // The image's left edge is the fixed page coordinate 12, not a value derived
                    // from DX. Its top is DY+11, 6 points below the white box's top.
                    gfx.DrawImage(dcImg, 12, DY + 6 + 5, imageWidth, imageHeight);

                    double extPrice = 0;
                    // Retail is Price times the distributor's PriceAdjustment times Qty. For
                    // example, Price 50, adjustment 1.1 and Qty 2 give 110.
                    double price = part.Price * _Distributor.PriceAdjustment;
                    extPrice = price * part.Qty;

                    XBrush bkgrdColor = FieldBackColor;

                    // DX is a value parameter, so this shift only affects the cells drawn below.
                    // The image box above used the unshifted DX.
                    DX = DX + 10;

                    //PART #
                    XRect partnumField = new XRect(DX, DY, 105, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, partnumField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(part.PartNumber, _BodyFontBold10, XBrushes.Black, partnumField, XStringFormats.TopLeft);

                    //DESCRIPTION
                    double descX = DX + partnumField.Width + 5;
                    XRect descField = new XRect(descX, DY, 265, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, descField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(part.Description, _BodyFont10, XBrushes.Black, descField, XStringFormats.TopLeft);

                    //QTY
                    double qtyX = descX + descField.Width + 5;
                    XRect qtyField = new XRect(qtyX, DY, 30, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, qtyField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    tf.DrawString(part.Qty.ToString(), _BodyFont10, XBrushes.Black, qtyField, XStringFormats.TopLeft);

                    //RETAIL
                    double partX = qtyX + qtyField.Width + 5;
                    XRect partField = new XRect(partX, DY, 60, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, partField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    // A retail total of exactly 0 prints "---" instead of a currency string.
                    string retailstr = extPrice == 0 ? "---" : StringUtilities.ConvertToCurrencyText(extPrice);
                    XBrush retailClr = XBrushes.Black;

                    tf.DrawString(retailstr, _BodyFont10, retailClr, partField, XStringFormats.TopLeft);

                    //DISCOUNT
                    double discX = partX + partField.Width + 5;
                    XRect discField = new XRect(discX, DY, 45, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, discField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                    // Discount is printed as stored, in percentage points, so 15 prints "15%". In
                    // this branch it is printed even when retail shows "---".
                    string pcstr = string.Format("{0}%", part.Discount);

                    tf.DrawString(pcstr, _BodyFont10, XBrushes.Black, discField, XStringFormats.TopLeft);

                    //DIST PRICE
                    double extX = discX + discField.Width + 5;
                    XRect extField = new XRect(extX, DY, 60, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, extField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    // Distributor price is Price × (100 − Discount)/100 × Qty × PriceAdjustment.
                    // For example, Price 50, Discount 20, Qty 2 and adjustment 1.1 give 50 × 0.8 ×
                    // 2 × 1.1 = 88. A Discount above 100 makes the result negative.
                    double actualPrice = part.Price * ((100 - part.Discount) * .01) * part.Qty * _Distributor.PriceAdjustment;
                    string distpricestr = actualPrice == 0 ? "---" : StringUtilities.ConvertToCurrencyText(actualPrice);
                    XBrush priceClr = XBrushes.Black;

                    tf.DrawString(distpricestr, _BodyFont10, priceClr, extField, XStringFormats.TopLeft);
                }
                catch (Exception e)
                {
                    // Only the message is written to the console. Cells already drawn stay on the
                    // page and the caller is not told.
                    Console.WriteLine(e.Message);
                }
            }
            else
            {
                // This is the row for parts with no dictionary entry or no thumbnail. It has the
                // same cells and offsets as the branch above, so rows with and without images
                // share columns.
                try
                {
                    double extPrice = 0;
                    double price = part.Price * _Distributor.PriceAdjustment;
                    extPrice = price * part.Qty;

                    XBrush bkgrdColor = FieldBackColor;

                    DX = DX + 10;

                    //PART #
                    XRect labelField = new XRect(DX, DY, 105, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, labelField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(part.PartNumber, _BodyFontBold10, XBrushes.Black, labelField, XStringFormats.TopLeft);

                    //DESCRIPTION
                    double descX = DX + labelField.Width + 5;
                    XRect descField = new XRect(descX, DY, 265, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, descField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(part.Description, _BodyFont10, XBrushes.Black, descField, XStringFormats.TopLeft);

                    //QTY
                    double qtyX = descX + descField.Width + 5;
                    XRect qtyField = new XRect(qtyX, DY, 30, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, qtyField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    tf.DrawString(part.Qty.ToString(), _BodyFont10, XBrushes.Black, qtyField, XStringFormats.TopLeft);

                    //RETAIL
                    double partX = qtyX + qtyField.Width + 5;
                    XRect partField = new XRect(partX, DY, 60, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, partField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    string retailstr = extPrice == 0 ? "---" : StringUtilities.ConvertToCurrencyText(extPrice);
                    XBrush retailClr = XBrushes.Black;

                    tf.DrawString(retailstr, _BodyFont10, retailClr, partField, XStringFormats.TopLeft);

                    //DISCOUNT
                    double discX = partX + partField.Width + 5;
                    XRect discField = new XRect(discX, DY, 45, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, discField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                    // Unlike the thumbnail branch, the discount cell copies "---" when the retail
                    // cell shows "---" (zero retail), so a zero-priced row has no percentage.
                    string pcstr = retailstr != "---" ? string.Format("{0}%", part.Discount) : string.Format("{0}", retailstr);

                    tf.DrawString(pcstr, _BodyFont10, XBrushes.Black, discField, XStringFormats.TopLeft);

                    //DIST PRICE
                    double extX = discX + discField.Width + 5;
                    XRect extField = new XRect(extX, DY, 60, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, extField);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    double actualPrice = part.Price * ((100 - part.Discount) * .01) * part.Qty * _Distributor.PriceAdjustment;
                    string distpricestr = actualPrice == 0 ? "---" : StringUtilities.ConvertToCurrencyText(actualPrice);
                    XBrush priceClr = XBrushes.Black;

                    tf.DrawString(distpricestr, _BodyFont10, priceClr, extField, XStringFormats.TopLeft);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Draws the bold column headings using the same widths and 5-point gaps as
        /// CreateDCOutputPartItem, so each heading sits over its column. The Discount heading is
        /// right-aligned, while item rows centre their discount value.
        /// </summary>
        private static void CreateDCOutputPartHeader(XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor)
        {
            try
            {
                XBrush bkgrdColor = FieldBackColor;

                DX = DX + 10;

                //PART #
                XRect labelField = new XRect(DX, DY, 105, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, labelField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Part #", _BodyFontBold10, XBrushes.Black, labelField, XStringFormats.TopLeft);

                //DESCRIPTION
                double descX = DX + labelField.Width + 5;
                XRect descField = new XRect(descX, DY, 265, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, descField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Description", _BodyFontBold10, XBrushes.Black, descField, XStringFormats.TopLeft);

                //QTY
                double qtyX = descX + descField.Width + 5;
                XRect qtyField = new XRect(qtyX, DY, 30, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, qtyField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                tf.DrawString("Qty", _BodyFontBold10, XBrushes.Black, qtyField, XStringFormats.TopLeft);

                //RETAIL
                double partX = qtyX + qtyField.Width + 5;
                XRect partField = new XRect(partX, DY, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, partField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                XBrush retailClr = XBrushes.Black;
                tf.DrawString("Retail", _BodyFontBold10, retailClr, partField, XStringFormats.TopLeft);

                //DISCOUNT
                double discX = partX + partField.Width + 5;
                XRect discField = new XRect(discX, DY, 45, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, discField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                XBrush discClr = XBrushes.Black;
                tf.DrawString("Discount", _BodyFontBold10, discClr, discField, XStringFormats.TopLeft);

                //DIST PRICE
                double extX = discX + discField.Width + 5;
                XRect extField = new XRect(extX, DY, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, extField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                XBrush extClr = XBrushes.Black;

                tf.DrawString("Dist. Price", _BodyFontBold10, extClr, extField, XStringFormats.TopLeft);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Draws a sub-part line as label/value pairs. Labels are filled with FieldBackColor and
        /// values with ContentBackColor, and there are no price cells. From the shifted DX the
        /// cells sit at offsets 40 (part number, width 100), 145 (Description label, 60), 210
        /// (description, 200), 415 (Qty label, 25) and 445 (quantity, 40), ending at 485. That
        /// leaves it indented under the parent row's part number column.
        /// </summary>
        private static void CreateDCOutputSubPartItem(PurchasesPartsDetailExt subpart, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor)
        {
            try
            {
                DX = DX + 10;

                // PART # FIELD
                XRect partNumberField = new XRect(DX + 35 + 5, DY, 100, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, partNumberField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(subpart.PartNumber, _BodyFont10, XBrushes.Black, partNumberField, XStringFormats.TopLeft);

                // DESCRIPTION LABEL
                double descLabelX = DX + 35 + 5 + partNumberField.Width + 5;
                XRect descLabelField = new XRect(descLabelX, DY, 60, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, descLabelField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Description", _BodyFontBold10, XBrushes.Black, descLabelField, XStringFormats.TopLeft);

                // DESCRIPTION FIELD
                XRect descField = new XRect(descLabelX + descLabelField.Width + 5, DY, 200, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, descField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString(subpart.Description, _BodyFont10, XBrushes.Black, descField, XStringFormats.TopLeft);

                // QTY LABEL
                double qtyLabelX = descLabelX + descLabelField.Width + 5 + descField.Width + 5;
                XRect qtyLabelField = new XRect(qtyLabelX, DY, 25, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, qtyLabelField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Qty", _BodyFontBold10, XBrushes.Black, qtyLabelField, XStringFormats.TopLeft);

                // QTY FIELD
                XRect qtyField = new XRect(qtyLabelX + qtyLabelField.Width + 5, DY, 40, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, qtyField);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                tf.DrawString(subpart.Qty.ToString(), _BodyFont10, XBrushes.Black, qtyField, XStringFormats.TopLeft);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }



        /// <summary>
        /// Builds the legacy distributor proposal PDF, then asks for a file name and saves and
        /// opens it. The window, the project name, the distributor and both distributor names must
        /// be present. Otherwise it shows only an error box.
        /// </summary>
        public static void CreateLegacyDCPDF(MainWindow mw, DistributorCompanyExt distributor, ProposalExt proposal)
        {
            if (mw != null && proposal.ProjectName != string.Empty &&
                distributor != null && distributor.Company_Name != string.Empty && distributor.Company_Name_Abbrev != string.Empty)
            {
                // These statics are what the row drawing methods and GetLegacyTotalPagesForPR read
                // for the parts lookup and the price adjustment.
                _MainWindow = mw;
                _Distributor = distributor;

                _LogoPath = mw.SupportPath + "Images\\QuavivanBWLogo320x76.png";

                Utilities.TerminateAcrobatProcess();

                PdfDocument document = new PdfDocument();
                // The PDF's document title is the proposal's DesignService, which also names the
                // output file below.
                document.Info.Title = proposal.DesignService;

                List<PdfPage> kcdPagesList;

                PdfPage purchaseRequestPage = null;

                // A first page that fails to draw stops the PDF instead of saving it half drawn.
                try { purchaseRequestPage = CreateLegacyDC_Pg1(document, proposal, true); }
                catch (Exception)
                {
                    // The user sees a warning, and the method returns before any save dialog
                    // appears.
                    System.Windows.MessageBox.Show("Unable to create the PDF at this time", "Unable to create PDF", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }

                // Detail pages are built only when the proposal has a KCD file name or at least
                // one detail entry.
                if (proposal.KCDFilename != string.Empty || proposal.Detail.Count > 0)
                    kcdPagesList = CreateLegacyDCDetails(document, proposal);

                // Set fonts
                XFont font = new XFont("Verdana", 10, XFontStyleEx.Regular);

                // Set string format
                XStringFormat format = new XStringFormat();

                format.Alignment = XStringAlignment.Center;
                format.LineAlignment = XLineAlignment.Far;

                // 3) Save output file name
                string pName = proposal.DesignService.Replace(" ", "").Replace("/", "").Replace("-", "");
                if (pName == "AuditReLock")
                    pName = "AuditRelock";

                // The suggested name uses the SQL server's clock, not the local one. Its parts are
                // not zero-padded, so 3/7 14:05:09 gives "AuditRelock_371459.pdf".
                DateTime now = GALMELIN_Operations.GetSQLServerTime();
                string outputFname = string.Format("{0}_{1}{2}{3}{4}{5}.pdf", pName, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);

                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                // Set filter for file extension and default file extension 
                dlg.Filter = "PDF Files|*.pdf";
                dlg.FileName = outputFname;

                // Display SaveFileDialog by calling ShowDialog method 
                bool? result = dlg.ShowDialog();

                // ShowDialog returns a nullable bool. Only an explicit true saves; cancelling
                // leaves the built document unsaved.
                if (result == true)
                {
                    // Get the path/filename of the file 
                    outputFname = dlg.FileName;
                    try
                    {
                        // Save the document...
                        document.Save(outputFname);
                        // ...and start a viewer
                        Utilities.OpenPDF(outputFname);
                    }
                    catch (Exception e)
                    {
                        // A failed save or viewer launch is only written to the console, and the
                        // user gets no message.
                        Console.WriteLine(e.Message);
                    }
                }
            }
            else
            {
                // This box is shown for any failed check above, including a missing window or
                // distributor or empty distributor names, not only a missing project name.
                System.Windows.MessageBox.Show(string.Format("Cannot generate Proposal Request PDF, this project has no Project Name"), "Project Name Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Counts the pages for a part request by packing parent groups into pages of _SlotsPerPage
        /// × 4 slots. pages starts at 1 and goes up by one each time a page is closed, including
        /// after the last group. So a request whose groups fit on one page returns 2, and one with
        /// no parts returns 1. If an exception occurs, the count reached so far is returned.
        /// </summary>
        private static int GetLegacyTotalPagesForPR(int slotsPerPage, PartRequestRecordExt partReq, double freighttotal)
        {
            // Determine which (and how many) pages to create for this PR.
            int pages = 1;

            try
            {
                // The conversion runs only when the request has parts; otherwise an empty list is
                // used.
                List<PartsTableExt> designlist = partReq.PurchasesPartsList.Count > 0 ? Utilities.ConvertListItemDetailToPartsTable(_MainWindow, partReq.PurchasesPartsList) : new List<PartsTableExt>();
                // Parts are ordered by ParentID, and within a parent those with a non-empty
                // Thumbnail come first (key −10000 before −1). The "---" marker counts as
                // non-empty in this ordering, and OrderBy keeps the original order among ties.
                var designlistByParent = designlist.OrderBy(part => part.ParentID).ThenBy(part => part.Thumbnail != "" ? -10000 : -1);
                designlist = designlistByParent.ToList();

                Dictionary<string, List<PartsTableExt>> dict = new Dictionary<string, List<PartsTableExt>>();

                var designlistByParentSorted = designlist.OrderBy(part => part.ParentID).ThenBy(part => part.Thumbnail != "" ? -10000 : -1);

                // Groups the parts into one list per ParentID, keeping each parent's sorted order.
                foreach (PartsTableExt item in designlistByParentSorted)
                {
                    if (!dict.ContainsKey(item.ParentID))
                    {
                        dict.Add(item.ParentID, new List<PartsTableExt> { item });
                    }
                    else
                    {
                        dict[item.ParentID].Add(item);
                    }
                }

                // Will be used to calculate number of pages
                List<DesignTabInformation> intermediateTotallist = new List<DesignTabInformation>();

                foreach (KeyValuePair<string, List<PartsTableExt>> kvpair in dict)
                {
                    // A parent whose parts cost more than a full page makes several groups that
                    // each fit one page, as in CreateLegacyPRDetails.
                    List<PartsTableExt> chunk = new List<PartsTableExt>();
                    int chunkCost = 0;
                    foreach (var p in kvpair.Value)
                    {
                        // A part with a real thumbnail costs 4 slots and any other part costs 1. A
                        // thumbnail of "---" costs 1 here even though the sort above places it
                        // with the image parts.
                        int cost = (p.Thumbnail != string.Empty && p.Thumbnail != "---") ? 4 : 1;
                        // The Count check lets a single part that is larger than a page still
                        // start its own group. For example, with _SlotsPerPage 5 (20 slots), six
                        // thumbnail parts split into five parts (20 slots) and one part (4 slots).
                        if (chunk.Count > 0 && chunkCost + cost > _SlotsPerPage * 4)
                        {
                            intermediateTotallist.Add(new DesignTabInformation { ProductType = "Parts", Parts = chunk, Tag = kvpair.Key.ToString() });
                            chunk = new List<PartsTableExt>();
                            chunkCost = 0;
                        }
                        chunk.Add(p);
                        chunkCost += cost;
                    }
                    // The final, possibly partial, group for each parent is always added, so every
                    // parent yields at least one group.
                    DesignTabInformation newitemlist = new DesignTabInformation
                    {
                        ProductType = "Parts",
                        Parts = chunk,
                        Tag = kvpair.Key.ToString()
                    };
                    intermediateTotallist.Add(newitemlist);
                }

                // Groups are placed in order while their cost, from GetSlotCostForPart, fits the
                // slots left. The page is closed when it is exactly full, when the next group
                // would not fit, or after the last group.
                double remainingSlots = _SlotsPerPage * 4;//portrait partlist page
                Dictionary<int, List<DesignTabInformation>> totalTabList = new Dictionary<int, List<DesignTabInformation>>();
                List<DesignTabInformation> tabListPerDate = new List<DesignTabInformation>();
                int index = 0;
                foreach (var item in intermediateTotallist)
                {
                    if (item.ProductType.ToUpper() == "PARTS")
                    {
                        int value = GetSlotCostForPart(item);
                        if (remainingSlots - value >= 0)
                        {
                            remainingSlots = remainingSlots - value;
                            tabListPerDate.Add(item);

                            // The next group's cost is read ahead so the current page can close
                            // before a group that would overflow it. For the last group it is 0.
                            int nextPartSlots = index < intermediateTotallist.Count() - 1 ? GetSlotCostForPart(intermediateTotallist[index + 1]) : 0;

                            // A page filled exactly is closed at once, and a fresh page starts
                            // with the full slot count.
                            if (remainingSlots == 0)
                            {
                                totalTabList.Add(pages, tabListPerDate);
                                tabListPerDate = new List<DesignTabInformation>();
                                remainingSlots = _SlotsPerPage * 4;

                                pages++;
                            }
                            else if (remainingSlots > 0 && index < intermediateTotallist.Count() - 1 && remainingSlots - nextPartSlots < 0 || index == intermediateTotallist.Count() - 1)
                            {
                                // Because && binds tighter than ||, this closes the page when the
                                // next group will not fit in what remains, or when this is the
                                // last group. For example, with 20 slots, 6 left after placing a
                                // group and a next group costing 8, the page closes.
                                totalTabList.Add(pages, tabListPerDate);
                                tabListPerDate = new List<DesignTabInformation>();
                                remainingSlots = _SlotsPerPage * 4;

                                pages++;
                            }
                        }
                        // index is the position in intermediateTotallist that the look-ahead above
                        // uses. It advances for every group, including one that did not fit.
                        index++;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return pages;
        }



        #endregion //Major Methods




    }
}
