/*
 * Builds the detail pages of a proposal PDF with PdfSharp. CreateLegacyDCDetails turns each
 * purchase detail into a DesignTabInformation record and groups the purchase parts into buckets.
 * It then splits the combined list into groups of at most _SlotsPerPage items, each item taking
 * one slot. CreateLegacyAdditionalDCPage draws one page per group: logo, title, project name,
 * structure cards, parts rows and a footer page number, with each structure card drawn by
 * CreateLegacyDCOutputLineItem. Fonts, brushes, sizes and _MainWindow.PartsDictionary are shared
 * static state of PDFFunctions. Errors are caught and written to the console, so a caller gets
 * whatever pages were finished before the failure.
 */
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PurchaseManager;
using PurchaseManager.DataStructures;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Returns the pages it added to the document, in order. Structures come first, then parts
        /// with images, then parts without images. Page numbering starts at 2.
        /// </summary>
        static List<PdfPage> CreateLegacyDCDetails(PdfDocument document, ProposalExt purchase)
        {
            // Filled as pages are created, so the catch below still returns any pages finished
            // before an exception.
            List<PdfPage> pages = new List<PdfPage>();

            try
            {
                //  Create the details and capture thumbnails for each structure
                List<DesignTabInformation> dataList = new List<DesignTabInformation>();
                // Each detail line becomes one structure record; parts are handled separately
                // after this loop.
                foreach (PurchasesDetailExt structure in purchase.Detail)
                {
                    // These stay empty unless CustomItemsList has exactly one or exactly three
                    // entries; any other count leaves all three blank.
                    string system = string.Empty;
                    string surfacingType = string.Empty;
                    string surfacingDepth = string.Empty;

                    if (structure.CustomItemsList.Count == 1)
                    {
                        // Each custom item holds '|'-separated fields and only the second field is
                        // used. An entry with no '|' throws here, and the outer catch then ends
                        // the whole build.
                        system = structure.CustomItemsList[0].Split('|')[1].Trim();
                    }
                    if (structure.CustomItemsList.Count == 3)
                    {
                        // With three entries the order is fixed: system, surfacing type, then
                        // surfacing depth.
                        system = structure.CustomItemsList[0].Split('|')[1].Trim();
                        surfacingType = structure.CustomItemsList[1].Split('|')[1].Trim();
                        surfacingDepth = structure.CustomItemsList[2].Split('|')[1].Trim();
                    }

                    // "---" marks a missing discount or MSRP and maps to 0. A discount such as
                    // "15%" has its percent sign stripped and becomes 15.
                    DesignTabInformation detail = new DesignTabInformation
                    {
                        StructureName = structure.Description,
                        StructureNumber = structure.PartNumber,
                        PurchaseID = purchase.PurchaseID,
                        PromoCode = structure.PromoCode,
                        Discount = structure.Discount != "---" ? Convert.ToDouble(structure.Discount.Replace("%", "")) : 0,
                        Price = structure.MSRP != "---" ? Numbers.GetDoubleFromCurrency(structure.MSRP) : 0,
                        CurrentPrice = structure.MSRP != "---" ? structure.MSRP : "0",
                        ProductType = structure.ProductType,
                        MountingType = structure.MountingType,
                        SMInfo = structure.SMInfo,
                        AgeRange = structure.AgeRange,
                        PostMaterial = structure.PostMaterial,
                        SystemType = system,
                        SurfacingType = surfacingType,
                        SurfacingDepth = surfacingDepth,
                        UseZone = structure.UseZone,
                        Qty = structure.Qty,
                        ThumbnailByteArray = structure.Image != null && structure.Image != string.Empty ? Utilities.DecodeToBytes(structure.Image) : null,
                        ColorScheme = structure.PromoCode

                    };
                    // Records keep the order of purchase.Detail, which sets the order of the
                    // structure cards on the pages.
                    dataList.Add(detail);
                }

                // Only parts found in _MainWindow.PartsDictionary are counted. A part missing from
                // it adds to neither count, although it still appears in partsTable below.
                int partsWithImages = 0;
                int partsWithoutImages = 0;
                foreach (PurchasesPartsExt part in purchase.Parts)
                {
                    if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber) && _MainWindow.PartsDictionary[part.PartNumber].Thumbnail != string.Empty)
                        partsWithImages++;
                    else if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber) && _MainWindow.PartsDictionary[part.PartNumber].Thumbnail == string.Empty)
                        partsWithoutImages++;
                }

                // totalPartXY and currentPartXY set here are not used before totalPartXY is reset
                // in the multi-page branch.
                int countOfStructures = purchase.Detail.Count();
                int totalPartXY = countOfStructures + partsWithImages;
                int currentPartXY = 0;
                double structureCount = Convert.ToDouble(countOfStructures);
                double partsWithImageCount = Convert.ToDouble(partsWithImages);
                // Parts without images share a slot, so their count is divided by
                // _PartsWithoutImagesPerSlot and rounded up. For example, 7 such parts at 4 per
                // slot give 1.75, which rounds up to 2 slots. Rounding the whole-number counts of
                // structures and image parts leaves them unchanged.
                double partsWithoutImageCount = Convert.ToDouble(partsWithoutImages) / Convert.ToDouble(_PartsWithoutImagesPerSlot);
                double currectStructureCount = Math.Ceiling(structureCount);
                double currentPartsWithImageCount = Math.Ceiling(partsWithImageCount);
                double currentPartsWithoutImageCount = Math.Ceiling(partsWithoutImageCount);


                //    Items are laid out in the order: Structures, Parts with Image, Parts with no Image
                int currentPageNumber = 2;
                // Converts the purchase parts into table rows through _MainWindow, or uses an
                // empty list when there are no parts.
                List<PartsTableExt> partsTable = purchase.Parts.Count > 0 ? Utilities.ConvertPurchasesPartsToPartsTable(_MainWindow, purchase.Parts) : new List<PartsTableExt>();
                // Parts with a thumbnail get the lower sort key (-10000 against -1), so they come
                // first. OrderBy is stable, so parts within each group keep their input order. The
                // bucketing loop below depends on this order.
                var query = partsTable.OrderBy(lineitem => lineitem.Thumbnail != "" ? -10000 : -1);
                partsTable = query.ToList();
                // Single-page case: when structures, image parts and grouped image-less parts
                // together fit in _SlotsPerPage slots, everything goes on one page. All parts go
                // into one placeholder record rather than per-slot buckets.
                if (currectStructureCount + currentPartsWithImageCount + currentPartsWithoutImageCount <= _SlotsPerPage)
                {
                    DesignTabInformation partDetail = new DesignTabInformation
                    {
                        ProductType = "Parts",
                        Parts = partsTable
                    };

                    List<DesignTabInformation> partsPlaceHolder = new List<DesignTabInformation>() { partDetail };
                    // Union puts the parts record after the structures. Being a set operation, it
                    // also drops any record equal to an earlier one under DesignTabInformation's
                    // default equality.
                    List<DesignTabInformation> recordSet = dataList.Union(partsPlaceHolder).ToList();
                    // Labelled "Page 2 of 2", drawn starting at Y = 100.
                    pages.Add(CreateLegacyAdditionalDCPage(document, purchase.ProjectName, currentPageNumber, 2, recordSet, 100));

                }
                else
                {
                    // counter tracks how many image-less parts are in the current bucket; quadrent
                    // is the key of the bucket being filled.
                    int counter = 1;
                    int quadrent = 0;
                    Dictionary<int, List<PartsTableExt>> PartsQuadDictionary = new Dictionary<int, List<PartsTableExt>>();
                    // Because image parts are sorted first, each one gets its own bucket.
                    // Image-less parts then share buckets of _PartsWithoutImagesPerSlot. For
                    // example, with 2 image parts, 5 without and 4 per slot, bucket 0 and bucket 1
                    // each hold one image part, bucket 2 holds four parts and bucket 3 holds one.
                    foreach (PartsTableExt part in partsTable)
                    {
                        if (part.Thumbnail != string.Empty)
                        {
                            AddPartToQuad(quadrent, part, PartsQuadDictionary);
                            // An image part closes its bucket at once and resets the image-less
                            // count for the next bucket.
                            counter = 1;//  Must stop, since we just added odd man out
                            quadrent++;
                        }
                        else
                        {
                            AddPartToQuad(quadrent, part, PartsQuadDictionary);
                            // The bucket closes when it reaches _PartsWithoutImagesPerSlot parts;
                            // otherwise the next image-less part joins it.
                            if (counter == _PartsWithoutImagesPerSlot)
                            {
                                counter = 1;//  Must restart counter
                                quadrent++;
                            }
                            else
                                counter++;
                        }
                    }

                    List<DesignTabInformation> parts = new List<DesignTabInformation>();

                    // Each bucket becomes one "Parts" record. Its key is kept in Tag, and the
                    // record takes one slot in the pagination below.
                    foreach (KeyValuePair<int, List<PartsTableExt>> entry in PartsQuadDictionary)
                    {
                        DesignTabInformation partDetail = new DesignTabInformation
                        {
                            ProductType = "Parts",
                            Parts = entry.Value,
                            Tag = entry.Key.ToString()
                        };
                        parts.Add(partDetail);
                    }

                    // Structures come first, followed by the part buckets in key order of
                    // insertion.
                    List<DesignTabInformation> allDesigns = dataList.Union(parts).ToList();

                    bool consumer = true;
                    if (consumer)
                    {
                        // currentPositionInPerSlotCounter is the group key, starting at 1.
                        // quadrentsLeftPerColumn counts the slots still free on the page being
                        // filled.
                        int currentPositionInPerSlotCounter = 1;
                        double quadrentsLeftPerColumn = _SlotsPerPage;
                        Dictionary<int, List<DesignTabInformation>> MapToPDF = new Dictionary<int, List<DesignTabInformation>>();
                        List<DesignTabInformation> lineItemList = new List<DesignTabInformation>();
                        // Counts down only for structures, so it reaches 0 only when allDesigns
                        // has no parts records. In that case the last structure closes the final
                        // partial page.
                        totalPartXY = allDesigns.Count;
                        foreach (DesignTabInformation item in allDesigns)
                        {
                            // Both branches charge one slot per item. Since a full page resets the
                            // count to _SlotsPerPage immediately, the fit check always passes and
                            // no item is skipped.
                            if (item.ProductType.ToUpper() != "PARTS")
                            {
                                double SizeCheck = 1;//  Structure uses one spot
                                if (quadrentsLeftPerColumn - SizeCheck >= 0)//  Check to see if we can add this structure
                                {
                                    lineItemList.Add(item);
                                    quadrentsLeftPerColumn -= SizeCheck;
                                    totalPartXY--;
                                    // When the page is full, it is stored under the current key
                                    // and a new empty group is started.
                                    if (quadrentsLeftPerColumn == 0)//  Need to start another Slot
                                    {
                                        MapToPDF.Add(currentPositionInPerSlotCounter, lineItemList);
                                        lineItemList = new List<DesignTabInformation>();
                                        quadrentsLeftPerColumn = _SlotsPerPage;
                                        currentPositionInPerSlotCounter++;
                                    }
                                    else if (totalPartXY == 0 && quadrentsLeftPerColumn > 0)//  Need to close out this slot
                                    {
                                        MapToPDF.Add(currentPositionInPerSlotCounter, lineItemList);
                                        lineItemList = new List<DesignTabInformation>();
                                        quadrentsLeftPerColumn = _SlotsPerPage;
                                        currentPositionInPerSlotCounter++;
                                    }
                                }
                            }
                            else if (item.ProductType.ToUpper() == "PARTS")
                            {
                                // A parts record occupies one slot whatever number of part rows it
                                // holds.
                                double SizeCheck = 1;//  Part card takes one spot
                                if (quadrentsLeftPerColumn - SizeCheck >= 0)//  Check to see if we can add this part card
                                {
                                    lineItemList.Add(item);
                                    quadrentsLeftPerColumn -= SizeCheck;
                                    // The final item closes the last partial group. Because all
                                    // part records follow the structures, the last item is a part
                                    // whenever any part records exist.
                                    if (quadrentsLeftPerColumn == 0 || item == allDesigns.Last())//  Need to start another Slot or close out this slot
                                    {
                                        MapToPDF.Add(currentPositionInPerSlotCounter, lineItemList);
                                        lineItemList = new List<DesignTabInformation>();
                                        quadrentsLeftPerColumn = _SlotsPerPage;
                                        currentPositionInPerSlotCounter++;
                                    }
                                }
                            }
                        }


                        // Group key k is printed as page k + 1 of Count + 1, so numbering starts
                        // at 2 and the total includes page 1, which this method does not create.
                        // For example, three groups print pages 2, 3 and 4 of 4.
                        foreach (KeyValuePair<int, List<DesignTabInformation>> list in MapToPDF)
                        {
                            pages.Add(CreateLegacyAdditionalDCPage(document, purchase.ProjectName, (list.Key + 1), MapToPDF.Count + 1, list.Value, 100));
                        }

                    }
                }
            }
            catch (Exception ex)
            {

                // Exceptions are not rethrown; the pages collected so far are still returned.
                Console.WriteLine(ex.Message);
                // An audible cue is given only when the PDU debug flag is set.
                if (PDU.Instance.DebugBeep)
                    Console.Beep(900, 40);
            }

            return pages;
        }

        /// <summary>
        /// Appends a part to the list at QuadPosition, creating the list on first use. Once a list
        /// holds four parts, any further part for that key is silently dropped.
        /// </summary>
        static void AddPartToDCQuad(int QuadPosition, PartsTableExt part, Dictionary<int, List<PartsTableExt>> PartsQuadDictionary)
        {
            if (PartsQuadDictionary.ContainsKey(QuadPosition))
            {
                if (PartsQuadDictionary[QuadPosition].Count < 4)
                    PartsQuadDictionary[QuadPosition].Add(part);
            }
            else
            {
                PartsQuadDictionary.Add(QuadPosition, new List<PartsTableExt>() { part });
            }
        }

        /// <summary>
        /// Adds one page to the document and draws its header, the body rows from data starting at
        /// vertical offset Y, and a footer reading "Page CurrentPage of TotalPages".
        /// </summary>
        static PdfPage CreateLegacyAdditionalDCPage(PdfDocument document, string projectName, double CurrentPage, double TotalPages, List<DesignTabInformation> data, int Y)
        {
            // Create an empty page
            PdfPage page = document.AddPage();

            // Any drawing error is written to the console, and the page is still returned,
            // possibly only partly drawn.
            try
            {
                // Get an XGraphics object for drawing
                XGraphics gfx = XGraphics.FromPdfPage(page);
                XTextFormatter tf = new XTextFormatter(gfx);
                // Left edge of the title box before the title-specific shift and the extra 42
                // points are added.
                double rightColumn = 405;

                //************************************************************************************  
                //  Create Header
                //************************************************************************************                
                XImage image = XImage.FromFile(_LogoPath);

                // Converts pixels to points (72 per inch) using the image's resolution. Both width
                // and height use the horizontal resolution.
                double Width = image.PixelWidth * 72 / image.HorizontalResolution;
                double Height = image.PixelHeight * 72 / image.HorizontalResolution;

                // Draw Logo
                gfx.DrawImage(image, 10, 10, Width, Height);

                double adjustment = 0;
                // Titles containing these texts shift the title box further right: 20 points for
                // "Graphics" and 30 for "Audit/Re-Lock". The box width stays 241.
                if (_DS_TitleName.Contains("Graphics")) adjustment = 20;
                if (_DS_TitleName.Contains("Audit/Re-Lock")) adjustment = 30;

                XRect rectProjectName = new XRect(rightColumn + adjustment + 42, 10, 241, _TitleFont18.Size + 3);
                gfx.DrawRectangle(_FieldBackColor, rectProjectName);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(_DS_TitleName, _TitleFont18, XBrushes.Black, rectProjectName, XStringFormats.TopLeft);

                // Vertical position of the project-name band; the separator line is drawn 30
                // points below it.
                double DX = 60;

                XRect rectType = new XRect(10, DX, 590, _HeadingFont16.Size + 3);
                gfx.DrawRectangle(_FieldBackColor, rectType);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(projectName, _HeadingFont16, XBrushes.Black, rectType, XStringFormats.TopLeft);

                gfx.DrawLine(_BreakLineColor, 10, DX + 30, 600, DX + 30);

                //************************************************************************************  
                //  Create Body
                //************************************************************************************  
                bool partHeaderInserted = false;
                // Vertical space taken by the parts header row.
                int deltaParts = 20;
                int lineItemCount = 0;

                // Rows are drawn top to bottom. Y advances by 92 for each structure card and each
                // part with an image, and by 23 for each part without one. Nothing here checks for
                // running past the page bottom, so that limit comes from the grouping done by the
                // caller.
                foreach (DesignTabInformation dt in data)
                {
                    if (dt.ProductType != "Parts")
                    {
                        CreateLegacyDCOutputLineItem(dt, gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor);
                        Y = Y + 92;
                        lineItemCount++;
                    }
                    else if (dt.ProductType == "Parts")
                    {
                        // Sorting on the Thumbnail string puts empty thumbnails first, because the
                        // empty string sorts before any other text.
                        var partQuery = dt.Parts.OrderBy(part => part.Thumbnail);
                        // The parts column header is drawn once per page, before the first
                        // non-empty parts record.
                        if (!partHeaderInserted && partQuery.Count() > 0)
                        {
                            CreateDCOutputPartHeader(gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor);
                            Y = Y + deltaParts;
                            partHeaderInserted = true;
                        }

                        foreach (PartsTableExt part in partQuery)
                        {
                            CreateDCOutputPartItem(part, gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor);
                            // "---" is treated the same as an empty thumbnail and gets the short
                            // 23-point row.
                            if (part.Thumbnail == string.Empty || part.Thumbnail == "---")
                                Y = Y + 23;
                            else
                                Y = Y + 92;
                        }
                        lineItemCount++;
                    }
                }


                //  Add Page Numbers
                XRect PGbox = page.MediaBox.ToXRect();
                // Shrinks the page box by 10 points at top and bottom, so the footer, aligned Far
                // (bottom) and centred, sits 10 points above the bottom edge.
                PGbox.Inflate(0, -10);
                XFont sectionFont = new XFont("Verdana", 10, XFontStyleEx.Regular);

                var format = new XStringFormat();
                format.Alignment = XStringAlignment.Center;
                format.LineAlignment = XLineAlignment.Far;

                // CurrentPage and TotalPages are doubles, but they always hold whole numbers, so
                // they print without decimals, for example "Page 2 of 3".
                gfx.DrawString($"{projectName} - Page {CurrentPage} of {TotalPages}", _BodyFont10, XBrushes.Black, PGbox, format);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return page;
        }

        /// <summary>
        /// Draws one structure card at (DX, DY). The card has a thumbnail, two columns of label and
        /// value boxes at rows DY, DY+20, DY+40 and DY+60, and a separator at DY+83. This fits
        /// inside the 92-point step the page loop uses.
        /// </summary>
        static void CreateLegacyDCOutputLineItem(DesignTabInformation dt, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor)
        {
            try
            {
                //************************************************************************************  
                //  Create Thumbnail Image
                //************************************************************************************
                double thumbImageWidth = 112.76573694817868;
                // The thumbnail frame is 4 points wider and 11 points taller than the image drawn
                // inside it.
                double thumbImageHeight = 62.75875825719036;

                //  Laying out the positions of the rectangles per line item
                double r1Spot = DX + thumbImageWidth + 20;
                // r1Spot is the first label column to the right of the thumbnail. r2Spot starts
                // after a full label and value pair of that column plus spacing.
                double r2Spot = DX + thumbImageWidth + _LabelWidth + _FieldWidth + 30;
                double r3Spot = DX + r2Spot + _LabelWidth + _FieldWidth + 10;


                // No thumbnail is drawn when the byte array is missing or empty; the text columns
                // keep their positions.
                if (dt.ThumbnailByteArray != null && dt.ThumbnailByteArray.Count() > 0)
                {
                    System.Windows.Media.Imaging.BitmapSource bitMap = GraphicsHelper.Imaging.LoadImage(dt.ThumbnailByteArray);
                    XImage image = XImageFromBitmapSource(bitMap);
                    XRect rectThumbnail = new XRect(DX + 10, DY, thumbImageWidth + 4, thumbImageHeight + 11);
                    gfx.DrawRectangle(XBrushes.White, rectThumbnail);
                    // The image's x position is fixed at 12 rather than derived from DX. With DX =
                    // 0, which the page loop passes, it sits 2 points inside the frame drawn at DX
                    // + 10.
                    gfx.DrawImage(image, 12, DY + 6, thumbImageWidth, thumbImageHeight);
                }

                XRect rectStructNumberField = new XRect(r1Spot, DY, _LabelWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, rectStructNumberField);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Structure #", _BodyFontBold10, XBrushes.Black, rectStructNumberField, XStringFormats.TopLeft);

                XRect rectStructNumberValue = new XRect(r1Spot + _LabelWidth + 5, DY, _FieldWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, rectStructNumberValue);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(dt.StructureNumber, _BodyFont10, XBrushes.Black, rectStructNumberValue, XStringFormats.TopLeft);


                //************************************************************************************  
                //  Left Column 2
                //************************************************************************************

                if (dt.ProductType != "Site_Furnishings")
                {
                    // Age range, mounting type, use zone and surfacing are skipped for
                    // "Site_Furnishings", leaving those rows blank.
                    XRect rectAgeRangeField = new XRect(r1Spot, DY + 20, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rectAgeRangeField);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Age Range", _BodyFontBold10, XBrushes.Black, rectAgeRangeField, XStringFormats.TopLeft);

                    XRect rectAgeRangeValue = new XRect(r1Spot + _LabelWidth + 5, DY + 20, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rectAgeRangeValue);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(dt.AgeRange, _BodyFont10, XBrushes.Black, rectAgeRangeValue, XStringFormats.TopLeft);

                    // Post Material and Color Scheme are drawn only when ProductType is
                    // "STRUCTURE", ignoring case.
                    if (dt.ProductType.ToUpper() == "STRUCTURE")
                    {
                        XRect rectPostField = new XRect(r1Spot, DY + 40, _LabelWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(FieldBackColor, rectPostField);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Post Material", _BodyFontBold10, XBrushes.Black, rectPostField, XStringFormats.TopLeft);

                        XRect rectPostValue = new XRect(r1Spot + _LabelWidth + 5, DY + 40, _FieldWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(ContentBackColor, rectPostValue);
                        tf.Alignment = XParagraphAlignment.Center;

                        string PostMaterial = "Steel";//  Default
                        // An empty PostMaterial prints as "Steel".
                        PostMaterial = dt.PostMaterial == string.Empty ? "Steel" : dt.PostMaterial;
                        tf.DrawString(PostMaterial, _BodyFont10, XBrushes.Black, rectPostValue, XStringFormats.TopLeft);

                    }

                    if (dt.ProductType.ToUpper() == "STRUCTURE")
                    {
                        XRect rectColorField = new XRect(r1Spot, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(FieldBackColor, rectColorField);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Color Scheme", _BodyFontBold10, XBrushes.Black, rectColorField, XStringFormats.TopLeft);

                        XRect rectColorValue = new XRect(r1Spot + _LabelWidth + 5, DY + 60, _FieldWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(ContentBackColor, rectColorValue);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString(dt.ColorScheme, _BodyFont10, XBrushes.Black, rectColorValue, XStringFormats.TopLeft);

                    }
                }
                // Qty uses the same row (DY + 60) as Color Scheme. The comparison here is
                // case-sensitive, so only the exact value "Structure" omits it.
                if (dt.ProductType != "Structure")
                {
                    XRect rectQtyField = new XRect(r1Spot, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rectQtyField);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Qty", _BodyFontBold10, XBrushes.Black, rectQtyField, XStringFormats.TopLeft);

                    XRect rectQtyValue = new XRect(r1Spot + _LabelWidth + 5, DY + 60, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rectQtyValue);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(dt.Qty, _BodyFont10, XBrushes.Black, rectQtyValue, XStringFormats.TopLeft);
                }

                //************************************************************************************  
                //  Left Column 3
                //************************************************************************************
                XRect rectSystemTypeField = new XRect(r2Spot, DY, _LabelWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, rectSystemTypeField);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("System Type", _BodyFontBold10, XBrushes.Black, rectSystemTypeField, XStringFormats.TopLeft);

                XRect rectSystemTypeValue = new XRect(r2Spot + _LabelWidth + 5, DY, _FieldWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, rectSystemTypeValue);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(dt.SystemType, _BodyFont10, XBrushes.Black, rectSystemTypeValue, XStringFormats.TopLeft);


                if (dt.ProductType != "Site_Furnishings")
                {
                    XRect rectMountingTypeField = new XRect(r2Spot, DY + 20, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rectMountingTypeField);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Mounting Type", _BodyFontBold10, XBrushes.Black, rectMountingTypeField, XStringFormats.TopLeft);

                    XRect rectMountingTypeValue = new XRect(r2Spot + _LabelWidth + 5, DY + 20, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rectMountingTypeValue);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(dt.MountingType, _BodyFont10, XBrushes.Black, rectMountingTypeValue, XStringFormats.TopLeft);

                    XRect rectUseZoneField = new XRect(r2Spot, DY + 40, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rectUseZoneField);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Use Zone", _BodyFontBold10, XBrushes.Black, rectUseZoneField, XStringFormats.TopLeft);

                    XRect rectUseZoneValue = new XRect(r2Spot + _LabelWidth + 5, DY + 40, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rectUseZoneValue);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(dt.UseZone, _BodyFont10, XBrushes.Black, rectUseZoneValue, XStringFormats.TopLeft);

                    XRect rectSurfacingField = new XRect(r2Spot, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rectSurfacingField);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Surfacing", _BodyFontBold10, XBrushes.Black, rectSurfacingField, XStringFormats.TopLeft);

                    // The surfacing value box is a fixed 200 points wide rather than _FieldWidth,
                    // so the combined type and depth text has room.
                    XRect rectSurfacingValue = new XRect(r2Spot + _LabelWidth + 5, DY + 60, 200, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rectSurfacingValue);
                    tf.Alignment = XParagraphAlignment.Center;
                    // Normally prints "type, depth", for example "Wood Fiber, 12in". A type of
                    // "None" prints just "None", and an empty type prints "---", with the depth
                    // omitted in both cases.
                    string surfacingOutput = $"{dt.SurfacingType}, {dt.SurfacingDepth}";
                    if (dt.SurfacingType == "None" || dt.SurfacingType == string.Empty)
                    {
                        surfacingOutput = $"{(dt.SurfacingType == string.Empty ? "---" : dt.SurfacingType)}";
                    }
                    tf.DrawString(surfacingOutput, _BodyFont10, XBrushes.Black, rectSurfacingValue, XStringFormats.TopLeft);

                }

                // Separator under the card, spanning the same 10 to 600 width as the header line.
                gfx.DrawLine(_BreakLineColor, 10, DY + 83, 600, DY + 83);
            }
            catch (Exception ex)
            {
                // Errors stop the rest of this card but are not rethrown, so the page loop goes on
                // to the next item.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
