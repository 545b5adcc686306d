/*
 * Lays out and draws the legacy freight request detail pages of a PDF with PdfSharp.
 * CreateLegacyFRDetails turns the request's design tab entries and its purchased parts into page
 * groups by spending a fixed slot budget per page, then hands each group to
 * CreateLegacyAdditionalFRPage. That method adds a page to the shared PdfDocument, draws the logo,
 * title, project name and footer, and stacks the items downward from a starting Y. Structure-like
 * entries are drawn by CreateLegacyFROutputLineItem and parts by the part header and row helpers.
 * Layout relies on static fonts, brushes, sizes and paths shared across the partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PdfSharp.Drawing;
using PurchaseManager.DataStructures;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Builds the detail pages for one freight request and returns them in order. Each returned
        /// page has already been appended to the document by CreateLegacyAdditionalFRPage.
        /// </summary>
        private static List<PdfPage> CreateLegacyFRDetails(PdfDocument document, FreightQuoteRecordExt freightReq)
        {
            List<PdfPage> pages = new List<PdfPage>();

            try
            {
                List<DesignTabInformation> dtList = freightReq.DesignTabInfoList;

                // Capacity of one page in slot units. Here it only decides whether every part fits
                // on a single page.
                var reqSlots = _SlotsPerPage * 4;

                var strCount = dtList.Count() * 4;
                var slots = Math.Ceiling(Convert.ToDouble(strCount));

                double scSlots = 0;
                int i = 0;
                // Sums the slot cost of every purchased part, so the total can be compared with
                // one page's budget below.
                if (freightReq.PurchasesPartsList.Count > 0)
                {
                    foreach (PurchasesPartsExt p in freightReq.PurchasesPartsList)
                    {
                        var currSlots = GetSlotCostForSCPart(p);
                        scSlots += currSlots;
                    }
                }

                // Detail pages are numbered from 2.
                var page = 2;

                var partList = new List<PartsTableExt>();

                if(freightReq.PurchasesPartsList.Count > 0)
                {
                    // Parts are converted only when there are any, so partList stays empty
                    // otherwise and the sort below works on nothing.
                    partList = Utilities.ConvertListItemDetailToPartsTable(_MainWindow, freightReq.PurchasesPartsList);
                }
                //Ensuring that Surcharge go to the bottom and all rows with images are at the top.
                var sortedparts = partList.OrderBy(lineitem => (lineitem.PartNumber.ToUpper() == "SURCHARGE") ? (10000) : (lineitem.Thumbnail != "") ? (-9000) : (-1));
                partList = sortedparts.ToList();

                // Single-page case: there are no design tab entries, and all parts together cost
                // no more than one page. Every part then goes into one Parts entry on one page.
                if (dtList.Count == 0 && freightReq.PurchasesPartsList.Count > 0 && scSlots <= reqSlots)
                {
                    DesignTabInformation DT = new DesignTabInformation()
                    {
                        ProductType = "Parts",
                        Parts = partList
                    };

                    List<DesignTabInformation> dtTempList = new List<DesignTabInformation>() { DT };

                    // With dtList empty, the union is just the new entry. The page is drawn as
                    // page 2 of 2.
                    var dtNewList = dtList.Union(dtTempList).ToList();

                    pages.Add(CreateLegacyAdditionalFRPage(document, freightReq.ProjectName, page, 2, dtNewList, 100));
                }
                else
                {

                    // Groups parts by ParentID. Each group becomes one Parts entry that is
                    // paginated as a unit.
                    Dictionary<string, List<PartsTableExt>> resultDictionary = new Dictionary<string, List<PartsTableExt>>();

                    // Applies the same ordering again, so every group keeps images first and
                    // surcharges last.
                    var orderedParts = partList.OrderBy(lineitem => (lineitem.PartNumber.ToUpper() == "SURCHARGE") ? (10000) : (lineitem.Thumbnail != "") ? (-9000) : (-1));
                    foreach (PartsTableExt p in orderedParts)
                    {
                        if (!resultDictionary.ContainsKey(p.ParentID))
                        {
                            resultDictionary.Add(p.ParentID, new List<PartsTableExt>() { p });
                        }
                        else
                        {
                            resultDictionary[p.ParentID].Add(p);
                        }
                    }

                    List<DesignTabInformation> resultList = new List<DesignTabInformation>();
                    foreach (KeyValuePair<string, List<PartsTableExt>> r in resultDictionary)
                    {
                        // The group's ParentID is kept in Tag.
                        DesignTabInformation DT = new DesignTabInformation()
                        {
                            ProductType = "Parts",
                            Parts = r.Value,
                            Tag = r.Key.ToString()
                        };
                        resultList.Add(DT);
                    }

                    // Union yields the design tab entries first and the part groups after them,
                    // dropping any duplicates by equality. So every structure-like entry is
                    // paginated before any parts.
                    List<DesignTabInformation> fullList = dtList.Union(resultList).ToList();

                    // Pagination state: FRcurrPage is the key of the page being filled, and
                    // FRremainSlots is that page's unspent budget. partIndex is the position of
                    // the current parts group in resultList, used for lookahead.
                    var FRcurrPage = 1;
                    var FRitemSize = 4;
                    var partIndex = 0;
                    // For example, with _SlotsPerPage of 3 the budget is 12, which holds three
                    // non-parts entries at 4 slots each.
                    double FRremainSlots = _SlotsPerPage * 4;
                    Dictionary<int, List<DesignTabInformation>> FRpagesGrp = new Dictionary<int, List<DesignTabInformation>>();

                    List<DesignTabInformation> FRgrpItems = new List<DesignTabInformation>();

                    var numCount = fullList.Count;

                    int lastContainerIndex = -1;

                    foreach (DesignTabInformation d in fullList)
                    {
                        lastContainerIndex++;

                        // Every non-parts entry costs a flat 4 slots, whatever its content.
                        if (d.ProductType.ToUpper() != "PARTS")
                        {
                            //Structures and Site Furnishing should be 4 slots
                            var currSize = Convert.ToDouble(FRitemSize);
                            // The entry is placed only if the open page still has at least 4
                            // slots.
                            if ((FRremainSlots - currSize) >= 0)
                            {
                                FRgrpItems.Add(d);
                                FRremainSlots -= currSize;
                                numCount -= 1;

                                // A page spent exactly to zero is closed, and a fresh budget is
                                // started.
                                if (FRremainSlots == 0)
                                {
                                    FRpagesGrp.Add(FRcurrPage, FRgrpItems);
                                    FRgrpItems = new List<DesignTabInformation>();
                                    FRremainSlots = _SlotsPerPage * 4;
                                    FRcurrPage += 1;
                                }
                                else if (numCount == 0 && FRremainSlots > 0)
                                {
                                    FRpagesGrp.Add(FRcurrPage, FRgrpItems);
                                    FRgrpItems = new List<DesignTabInformation>();
                                    FRremainSlots = _SlotsPerPage * 4;
                                    FRcurrPage += 1;
                                }

                            }
                        }
                        else if (d.ProductType.ToUpper() == "PARTS")
                        {
                            //Parts item size are determined by the parts count.
                            //Parts list should be done differently from Structures and Site Furnishing.

                            var currSize = GetFullSlotCostForPart(d);
                            // Part groups cost whatever GetFullSlotCostForPart reports, which
                            // depends on their rows.
                            var currRemain = FRremainSlots - currSize;

                            if (currRemain >= 0)
                            {
                                FRremainSlots -= currSize;
                                FRgrpItems.Add(d);

                                // Lookahead at the next group's cost, taken with
                                // GetSlotCostForPart. It is 0 when the current group is the last
                                // one in resultList.
                                var nextGrpItem = partIndex < resultList.Count() - 1 ? GetSlotCostForPart(resultList[partIndex + 1]) : 0;

                                if (FRremainSlots == 0)
                                {
                                    FRpagesGrp.Add(FRcurrPage, FRgrpItems);
                                    FRgrpItems = new List<DesignTabInformation>();
                                    FRremainSlots = _SlotsPerPage * 4;
                                    FRcurrPage += 1;
                                }
                                else if ((FRremainSlots > 0) && 
                                    (partIndex != freightReq.PurchasesPartsList.Count - 1) && 
                                    ((FRremainSlots - nextGrpItem) <= 0))
                                {
                                    // Closes the page early when the next group would use up or
                                    // overrun what is left, so that group starts on a fresh page.
                                    FRpagesGrp.Add(FRcurrPage, FRgrpItems);
                                    FRgrpItems = new List<DesignTabInformation>();
                                    FRremainSlots = _SlotsPerPage * 4;
                                    FRcurrPage += 1;
                                }
                                else if (partIndex == freightReq.PurchasesPartsList.Count - 1)
                                {
                                    FRpagesGrp.Add(FRcurrPage, FRgrpItems);
                                    FRgrpItems = new List<DesignTabInformation>();
                                    FRremainSlots = _SlotsPerPage * 4;
                                    FRcurrPage += 1;
                                }
                            }
                            else if (currRemain < 0)
                            {
                                //if we reach here, we know that this container cant fit. 

                                //Close pagination for group items. Add to page and move on to the next part container.
                                FRpagesGrp.Add(FRcurrPage, FRgrpItems);
                                // The group does not fit in what is left: the open page is closed,
                                // and the group is retried against an empty page.
                                FRgrpItems = new List<DesignTabInformation>();
                                FRremainSlots = _SlotsPerPage * 4;
                                FRcurrPage += 1;

                                //check if current container can fit current empty page
                                if ((FRremainSlots - currSize) > 0)
                                {
                                    // Reached only when the group costs strictly less than a full
                                    // page. A group costing exactly a full page, or more, takes
                                    // the else path and sits alone on a page that is closed at
                                    // once.
                                    FRgrpItems.Add(d);
                                    FRremainSlots -= currSize;
                                }
                                else
                                {
                                    //if current container cannot fit in a new page, add it on and force a page break.
                                    FRgrpItems.Add(d);
                                    FRpagesGrp.Add(FRcurrPage, FRgrpItems);
                                    FRgrpItems = new List<DesignTabInformation>();
                                    FRremainSlots = _SlotsPerPage * 4;
                                    FRcurrPage += 1;
                                }
                            }
                            else if (currRemain == 0)
                            {
                                FRpagesGrp.Add(FRcurrPage, FRgrpItems);
                                FRgrpItems = new List<DesignTabInformation>();
                                FRremainSlots = _SlotsPerPage * 4;
                                FRcurrPage += 1;
                            }

                            // partIndex advances once per parts group, keeping the lookahead in
                            // step with resultList.
                            partIndex += 1;

                        }
                    }

                    // Each group is drawn with consecutive numbers from 2. The total is the group
                    // count plus one, so one earlier page is counted in "Page x of y".
                    foreach (var r in FRpagesGrp)
                    {
                        pages.Add(CreateLegacyAdditionalFRPage(document, freightReq.ProjectName, page, FRpagesGrp.Count + 1, r.Value, 100));
                        page += 1;
                    }

                }

            }
            catch (Exception exp)
            {
                // Errors are only logged, with an optional beep. The caller receives whichever
                // pages were added before the failure.
                Console.WriteLine(exp.Message);
                if (DataStructures.PDU.Instance.DebugBeep)
                    Console.Beep(900, 40);
            }

            // Empty when nothing could be laid out or the failure happened before any page was
            // added.
            return pages;
        }


#pragma warning disable S3776 // Cognitive Complexity of methods should not be too high
        /// <summary>
        /// Adds one page to the document and draws the header, the given entries from Y downward,
        /// and a centered footer. The page is returned even if drawing fails partway.
        /// </summary>
        private static PdfPage CreateLegacyAdditionalFRPage(PdfDocument document, string projectName, double CurrentPage, double TotalPages, List<DesignTabInformation> data, int Y)
        {
            PdfPage page = document.AddPage();

            try
            {
                XGraphics gfx = XGraphics.FromPdfPage(page);
                XTextFormatter tf = new XTextFormatter(gfx);

                // Only positions the title box: its x is 430 + 32 = 462, or 482 when the title is
                // shifted.
                var slotWidth = 430;

                XImage xlogo;

                //Header
                double logoWidth;
                double logoHeight;

                xlogo = XImage.FromFile(_LogoPath);
                // Converts pixels to points at 72 per inch. For example, 300 px at 96 dpi gives
                // 225 pt. The height also uses the horizontal resolution.
                logoWidth = xlogo.PixelWidth * 72 / xlogo.HorizontalResolution;
                logoHeight = xlogo.PixelHeight * 72 / xlogo.HorizontalResolution;

                gfx.DrawImage(xlogo, 10, 10, logoWidth, logoHeight);

                double titlePlus = 0;
                // Titles containing "Quote" (case-sensitive) are moved 20 pt to the right.
                if (_FR_TitleName.Contains("Quote")) titlePlus = 20;

                XRect xRectProjectCostingQuoteLabel = new XRect(slotWidth + titlePlus + 32, 10, 241, _TitleFont18.Size + 3);
                gfx.DrawRectangle(_FieldBackColor, xRectProjectCostingQuoteLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(_FR_TitleName, _TitleFont18, XBrushes.Black, xRectProjectCostingQuoteLabel, XStringFormats.TopLeft);

                double projectTitleY = 60;

                //Project Title
                XRect xRectTitle = new XRect(10, projectTitleY, 590, _HeadingFont16.Size + 3);
                gfx.DrawRectangle(_FieldBackColor, xRectTitle);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(projectName, _HeadingFont16, XBrushes.Black, xRectTitle, XStringFormats.TopLeft);

                // Rule 30 pt below the project title, at y 90. Callers pass Y = 100, so content
                // starts just under it.
                gfx.DrawLine(_BreakLineColor, 10, projectTitleY + 30, 600, projectTitleY + 30);

                // Ensures the parts column header is drawn once per page, even when the page holds
                // several part groups.
                var partsFirstDisplay = false;

                var singlePartYSpace = 20;

                int loopCount = 0;
                foreach (DesignTabInformation dt in data)
                {
                    // This comparison is case-sensitive. Anything not exactly "Parts" is drawn as
                    // a line item.
                    if (dt.ProductType != "Parts")
                    {
                        CreateLegacyFROutputLineItem(dt, gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor);
                        // Each line item takes 92 pt. The line item draws its bottom rule at 83,
                        // which leaves a 9 pt gap.
                        Y += 92;
                        loopCount += 1;

                        continue;
                    }
                    else if (dt.ProductType == "Parts")
                    {
                        // OrderBy is stable, so rows with the same ParentID keep their
                        // images-first, surcharge-last order.
                        var orderedParts = dt.Parts.OrderBy(part => part.ParentID);

                        if ((partsFirstDisplay == false) && orderedParts.Count() > 0)
                        {
                            CreateFROutputPartHeader(gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor);
                            Y += singlePartYSpace;
                            partsFirstDisplay = true;
                        }
                        foreach (PartsTableExt part in orderedParts)
                        {
                            CreateFROutputPartItem(part, gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor);

                            // An empty thumbnail, or "---", counts as no image and gets a 23 pt
                            // row. Image rows get 92 pt.
                            if ((part.Thumbnail == string.Empty) || (part.Thumbnail == "---"))
                                Y += 23;
                            else
                                Y += 92;
                        }
                        loopCount += 1;
                        continue;
                    }
                }

                // Shrinks the page box by 10 pt at top and bottom. With far line alignment, the
                // footer sits 10 pt above the bottom edge.
                XRect box = page.MediaBox.ToXRect();
                box.Inflate(0, -10);

                var footerFont = new XFont("Verdana", 10, XFontStyleEx.Regular);

                XStringFormat format = new XStringFormat
                {
                    Alignment = XStringAlignment.Center,
                    LineAlignment = XLineAlignment.Far
                };

                // The page numbers are doubles. Whole values such as 2 and 3 print without
                // decimals.
                gfx.DrawString(string.Format("{0} - Page {1} of {2}", projectName, CurrentPage, TotalPages), _BodyFont10, XBrushes.Black, box, format);

            }
            catch (Exception exp)
            {
                // Only the message is logged. The page stays in the document with whatever was
                // drawn before the failure.
                Console.WriteLine(exp.Message);
            }
            return page;
        }
#pragma warning restore S3776 // Cognitive Complexity of methods should not be too high

       
        /// <summary>
        /// Draws one structure or site furnishing entry at vertical offset DY: a thumbnail on the
        /// left, then two columns of label and value rows 20 pt apart, ending in a rule.
        /// </summary>
        private static void CreateLegacyFROutputLineItem(DesignTabInformation dt, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor)
        {
            try
            {
                // Thumbnail size in points.
                const double thumbnailWidth = 112.76573694817868;
                const double thumbnailHeight = 62.75875825719036;

                // The first column starts 20 pt right of the thumbnail. The second starts after
                // one label, one field and a 30 pt gap.
                var thirdXValue = DX + thumbnailWidth + 20;
                var fourthXValue = DX + thumbnailWidth + _LabelWidth + _FieldWidth + 30;
                var sixthXValue = DX + fourthXValue + _LabelWidth + _FieldWidth + 10;

                // Falls back to the full image bytes. This writes them into dt, so later uses of
                // the same entry see a thumbnail too.
                if(dt.ByteArray != null && dt.ThumbnailByteArray == null) dt.ThumbnailByteArray = dt.ByteArray;

                if (dt.ThumbnailByteArray != null && dt.ThumbnailByteArray.Count() > 0)
                {
                    var imgSource = GraphicsHelper.Imaging.LoadImage(dt.ThumbnailByteArray);
                    XImage img = XImageFromBitmapSource(imgSource);

                    // The white backing is 4 pt wider and 11 pt taller than the image. The image's
                    // x is fixed at 12, which sits 2 pt inside the backing when DX is 0, as
                    // CreateLegacyAdditionalFRPage passes.
                    XRect rectImgBack = new XRect(DX + 10, DY, thumbnailWidth + 4, thumbnailHeight + 11);

                    gfx.DrawRectangle(XBrushes.White, rectImgBack);

                    gfx.DrawImage(img, 12, DY + 6, thumbnailWidth, thumbnailHeight);

                }

                // Each row is a label box, then a value box 5 pt to its right. Both are one body
                // line plus 3 pt tall.
                XRect rectFR_StructNumber = new XRect(thirdXValue, DY, _LabelWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, rectFR_StructNumber);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Structure #", _BodyFontBold10, XBrushes.Black, rectFR_StructNumber, XStringFormats.TopLeft);

                XRect rectFR_StructNumber_C = new XRect(thirdXValue + _LabelWidth + 5, DY, _FieldWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, rectFR_StructNumber_C);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(dt.StructureNumber, _BodyFont10, XBrushes.Black, rectFR_StructNumber_C, XStringFormats.TopLeft);

                // Site furnishings skip Age Range here, and Mounting Type and Use Zone below.
                if(dt.ProductType != "Site_Furnishings") 
                {
                    //AgeRange
                    XRect rectFR_AgeRange = new XRect(thirdXValue, DY + 20, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rectFR_AgeRange);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Age Range", _BodyFontBold10, XBrushes.Black, rectFR_AgeRange, XStringFormats.TopLeft);

                    XRect rectFR_AgeRange_C = new XRect(thirdXValue + _LabelWidth + 5, DY + 20, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rectFR_AgeRange_C);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(dt.AgeRange, _BodyFont9, XBrushes.Black, rectFR_AgeRange_C, XStringFormats.TopLeft);

                    // Upper-casing makes this check match any casing of "Structure".
                    if(dt.ProductType.ToUpper() == "STRUCTURE")
                    {
                        //PostMaterial
                        XRect rectFR_PostMaterial = new XRect(thirdXValue, DY + 40, _LabelWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(FieldBackColor, rectFR_PostMaterial);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Post Material", _BodyFontBold10, XBrushes.Black, rectFR_PostMaterial, XStringFormats.TopLeft);

                        XRect rectFR_PostMaterial_C = new XRect(thirdXValue + _LabelWidth + 5, DY + 40, _FieldWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(ContentBackColor, rectFR_PostMaterial_C);
                        tf.Alignment = XParagraphAlignment.Left;
                        var textValue = "Steel";
                        // An empty or missing post material is shown as Steel.
                        textValue = string.IsNullOrEmpty(dt.PostMaterial) ? "Steel" : dt.PostMaterial;
                        tf.DrawString(textValue, _BodyFont9, XBrushes.Black, rectFR_PostMaterial_C, XStringFormats.TopLeft);
                    }

                    if(dt.ProductType.ToUpper() == "STRUCTURE")
                    {
                        //ColorScheme
                        XRect rectFR_ColorScheme = new XRect(thirdXValue, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(FieldBackColor, rectFR_ColorScheme);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Color Scheme", _BodyFontBold10, XBrushes.Black, rectFR_ColorScheme, XStringFormats.TopLeft);

                        XRect rectFR_ColorScheme_C = new XRect(thirdXValue + _LabelWidth + 5, DY + 60, _FieldWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(ContentBackColor, rectFR_ColorScheme_C);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(dt.ColorScheme, _BodyFont9, XBrushes.Black, rectFR_ColorScheme_C, XStringFormats.TopLeft);
                    }
                }

                // This check is case-sensitive. Qty uses the DY + 60 row, which structures use for
                // Color Scheme. A missing quantity is shown as 1.
                if (dt.ProductType != "Structure")
                {
                    //Qty
                    XRect rectFR_Qty = new XRect(thirdXValue, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rectFR_Qty);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Qty", _BodyFontBold10, XBrushes.Black, rectFR_Qty, XStringFormats.TopLeft);

                    XRect rectFR_Qty_C = new XRect(thirdXValue + _LabelWidth + 5, DY + 60, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rectFR_Qty_C);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(dt.Qty != null ? dt.Qty : "1", _BodyFont9, XBrushes.Black, rectFR_Qty_C, XStringFormats.TopLeft);
                }

                //SystemType
                XRect rectFR_SystemType = new XRect(fourthXValue, DY, _LabelWidth, _BodyFont10.Size + 3);
                // System Type heads the second column for every entry type.
                gfx.DrawRectangle(FieldBackColor, rectFR_SystemType);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("System Type", _BodyFontBold10, XBrushes.Black, rectFR_SystemType, XStringFormats.TopLeft);

                XRect rectFR_SystemType_C = new XRect(fourthXValue + _LabelWidth + 5, DY, _FieldWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, rectFR_SystemType_C);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(dt.SystemType, _BodyFont9, XBrushes.Black, rectFR_SystemType_C, XStringFormats.TopLeft);

                if (dt.ProductType != "Site_Furnishings")
                {
                    //MountingType
                    XRect rectFR_MountingType = new XRect(fourthXValue, DY + 20, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rectFR_MountingType);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Mounting Type", _BodyFontBold10, XBrushes.Black, rectFR_MountingType, XStringFormats.TopLeft);

                    XRect rectFR_MountingType_C = new XRect(fourthXValue + _LabelWidth + 5, DY + 20, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rectFR_MountingType_C);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(dt.MountingType, _BodyFont9, XBrushes.Black, rectFR_MountingType_C, XStringFormats.TopLeft);

                    //UseZone
                    XRect rectFR_UseZone = new XRect(fourthXValue, DY + 40, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rectFR_UseZone);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Use Zone", _BodyFontBold10, XBrushes.Black, rectFR_UseZone, XStringFormats.TopLeft);

                    XRect rectFR_UseZone_C = new XRect(fourthXValue + _LabelWidth + 5, DY + 40, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rectFR_UseZone_C);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(dt.UseZone, _BodyFont9, XBrushes.Black, rectFR_UseZone_C, XStringFormats.TopLeft);
                }

                // Bottom rule 83 pt below the entry's top. The caller then moves down 92 pt for
                // the next entry.
                gfx.DrawLine(_BreakLineColor, 10, DY + 83, 600, DY + 83);
            }
            catch (Exception exp)
            {
                // Errors are logged, and the rest of the entry is left undrawn.
                Console.WriteLine(exp.Message);
            }
        }
    }
}
