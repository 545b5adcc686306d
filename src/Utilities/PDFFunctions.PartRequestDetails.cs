/*
 * Lays out the parts of a part request as extra PDF pages. Parts are grouped by parent ID and each
 * group is priced in layout slots: four for a part with a thumbnail, one for a part without.
 * Groups are then packed onto pages that hold _SlotsPerPage times four slots.
 * CreateLegacyPRDetails does the grouping and packing, then calls CreateLegacyAdditionalPRPage
 * once per packed page; that method adds the page to the document and draws the logo, title,
 * project name, each group's rows and a footer. Every slot-cost helper here treats an empty string
 * or "---" as no thumbnail. Fonts, brushes, _LogoPath, _DS_TitleName and _MainWindow are static
 * members of PDFFunctions that this code reads but never sets.
 */
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Cache;
using System.Net.Mail;
using System.Net.Security;
using System.Printing;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Builds the extra part pages for one part request and returns them in page order. Each
        /// page is also added to document as it is drawn. An empty PurchasesPartsList gives no
        /// groups and so an empty list.
        /// </summary>
        private static List<PdfPage> CreateLegacyPRDetails(PdfDocument document, PartRequestRecordExt partReq)
        {
            List<PdfPage> Pages = new List<PdfPage>();

            int ThumbNailsPerPage = 0;
            int ThumbNailsNotAvailablePerPage = 0;

            foreach (PurchasesPartsExt purchaseParts in partReq.PurchasesPartsList)
            {
                if (_MainWindow.PartsDictionary.ContainsKey(purchaseParts.PartNumber) && _MainWindow.PartsDictionary[purchaseParts.PartNumber].Thumbnail != string.Empty 
                    && _MainWindow.PartsDictionary[purchaseParts.PartNumber].Thumbnail != "---")
                    ThumbNailsPerPage += 1;
                else if (_MainWindow.PartsDictionary.ContainsKey(purchaseParts.PartNumber) && (_MainWindow.PartsDictionary[purchaseParts.PartNumber].Thumbnail == string.Empty || _MainWindow.PartsDictionary[purchaseParts.PartNumber].Thumbnail == "---"))
                {
                    ThumbNailsNotAvailablePerPage += 1;
                }
                else if (purchaseParts.PartNumber != purchaseParts.ParentPN)
                {
                    ThumbNailsNotAvailablePerPage += 1;
                }

            }
            int numPages1 = ThumbNailsPerPage;


            double numThumbNailsPerPageDouble = Convert.ToDouble(ThumbNailsPerPage);
            double numThumbNailsNotAvailablePerPageDouble = Convert.ToDouble(ThumbNailsNotAvailablePerPage);

            double NumThumbNailsNotAvailableRows = Math.Ceiling(numThumbNailsPerPageDouble * 4);
            double NumThumbNailsNotAvailableRowsPages = Math.Ceiling(numThumbNailsNotAvailablePerPageDouble);

            // Parts are converted to PartsTableExt rows, which carry the ParentID and Thumbnail
            // used below for grouping and costing. The converter is called only for a non-empty
            // list.
            List<PartsTableExt> parts = partReq.PurchasesPartsList.Count > 0 ? Utilities.ConvertListItemDetailToPartsTable(_MainWindow, partReq.PurchasesPartsList) : new List<PartsTableExt>();

            var result = parts.Select(part => part).ToList();

            Dictionary<string, List<PartsTableExt>> partsToParentIDDictionary = new Dictionary<string, List<PartsTableExt>>();
            // Sorting by ParentID sets the order in which keys are first added to the dictionary.
            // Because OrderBy is stable, each parent's parts also keep their original order.
            var partsByParentID = parts.OrderBy(part => part.ParentID);

            foreach (var part in partsByParentID)
            {
                // The first part seen for a ParentID creates its list and later parts append to
                // it, so every list holds at least one part.
                if (!partsToParentIDDictionary.ContainsKey(part.ParentID))
                {
                    partsToParentIDDictionary.Add(part.ParentID, new List<PartsTableExt> { part });
                }
                else
                {
                    partsToParentIDDictionary[part.ParentID].Add(part);
                }
            }

            List<DesignTabInformation> dt1 = new List<DesignTabInformation>();
            foreach (var part in partsToParentIDDictionary)
            {
                // Groups are the unit of paging and are never split across pages; each parent
                // makes one group, or several that each fit one page when its parts cost more
                // than a full page.
                List<PartsTableExt> chunk = new List<PartsTableExt>();
                int chunkCost = 0;
                foreach (var p in part.Value)
                {
                    // Worked example with _SlotsPerPage of 2, so eight slots: a parent whose parts
                    // cost 4, 4 and 1 fills the first chunk to exactly 8. Then 8 + 1 > 8 flushes
                    // that chunk, and the third part starts a new one.
                    int cost = (p.Thumbnail != string.Empty && p.Thumbnail != "---") ? 4 : 1;
                    // The Count check stops an empty chunk from being flushed, so a lone part that
                    // costs more than a page still forms its own chunk.
                    if (chunk.Count > 0 && chunkCost + cost > _SlotsPerPage * 4)
                    {
                        dt1.Add(new DesignTabInformation { ProductType = "Parts", Parts = chunk, Tag = part.Key.ToString() });
                        chunk = new List<PartsTableExt>();
                        chunkCost = 0;
                    }
                    chunk.Add(p);
                    chunkCost += cost;
                }
                // The last chunk is always added, and it is never empty because each parent's list
                // has at least one part.
                DesignTabInformation newParentPartReq = new DesignTabInformation { ProductType = "Parts", Parts = chunk, Tag = part.Key.ToString() };
                dt1.Add(newParentPartReq);
            }

            // totalPages is the key of the page being filled, not a count; it stays one past the
            // number of pages already closed.
            int totalPages = 1;
            int totalThumbNailSlots = GetTotalSlotCostForPart(dt1);
            // slotsPerPage is the room left on the page being filled. It is reset to a full page
            // each time a page is closed.
            double slotsPerPage = _SlotsPerPage * 4;

            Dictionary<int, List<DesignTabInformation>> groupedDesTabInfo = new Dictionary<int, List<DesignTabInformation>>();
            var newParentReqData = new List<DesignTabInformation>();
            // i is the group's index in dt1 and is used to look one group ahead. It matches the
            // list index because every group built above has ProductType "Parts".
            int i = 0;

            foreach (var part in dt1)
            {
                if (part.ProductType.ToUpper() == "PARTS")
                {
                    int slotCost1 = GetSlotCostForPart(part);

                    // A group is placed only if its whole cost fits the room left; groups are built
                    // to cost no more than a full page, and a group that does not fit skips
                    // without starting a new page.
                    if (slotsPerPage - slotCost1 >= 0)
                    {
                        slotsPerPage -= slotCost1;
                        newParentReqData.Add(part);

                        // Cost of the next group, or 0 for the last one. This lets the page close
                        // now if the next group would not fit.
                        int slotCost2 = i < dt1.Count() - 1 ? GetSlotCostForPart(dt1[i + 1]) : 0;

                        // Worked example with 12 slots per page and group costs 5, 6 and 4. After
                        // 5, 7 slots remain and 6 fits, so the page stays open. After 6, 1 slot
                        // remains and 4 does not fit, so the branch below closes page 1 with two
                        // groups. The third group leaves 8 and, being last, closes page 2.
                        if (slotsPerPage == 0)
                        {
                            groupedDesTabInfo.Add(totalPages, newParentReqData);
                            newParentReqData = new List<DesignTabInformation>();
                            slotsPerPage = _SlotsPerPage * 4;
                            totalPages += 1;
                        }
                        else if (slotsPerPage > 0 && i < dt1.Count() - 1 && slotsPerPage - slotCost2 < 0)
                        {
                            groupedDesTabInfo.Add(totalPages, newParentReqData);
                            newParentReqData = new List<DesignTabInformation>();
                            slotsPerPage = _SlotsPerPage * 4;
                            totalPages += 1;

                        }
                        else if (i == dt1.Count() - 1)
                        {
                            groupedDesTabInfo.Add(totalPages, newParentReqData);
                            newParentReqData = new List<DesignTabInformation>();
                            slotsPerPage = _SlotsPerPage * 4;
                            totalPages += 1;
                        }
                    }
                    i += 1;
                }
            }

            foreach (var page in groupedDesTabInfo)
            {
                // Page labels are offset by one, so two packed pages read "Page 2 of 3" and "Page
                // 3 of 3". The 100 is the starting Y for content, just under the header line at
                // 90.
                Pages.Add(CreateLegacyAdditionalPRPage(document, partReq.ProjectName, page.Key + 1, groupedDesTabInfo.Count + 1, page.Value, 100));
            }

            return Pages;
        }
        /// <summary>
        /// Slot cost of one group: four per part with a thumbnail and one per part without. For
        /// example, two thumbnailed parts plus one plain part cost 9. Chunking and packing in
        /// CreateLegacyPRDetails use this same rule, so chunk limits and page capacity agree.
        /// </summary>
        private static int GetSlotCostForPart(DesignTabInformation di)
        {
            int TotalCost = 0;
            foreach (var part in di.Parts)
            {
                if (part.Thumbnail != string.Empty && part.Thumbnail != "---") TotalCost += 4;
                else TotalCost += 1;
            }
            return TotalCost;
        }
        /// <summary>
        /// Works like GetSlotCostForPart but adds one slot for each entry in a part's SubItemsExt.
        /// For example, a thumbnailed part with two sub-items costs 6.
        /// </summary>
        private static int GetFullSlotCostForPart(DesignTabInformation di)
        {
            int TotalCost = 0;
            foreach (var part in di.Parts)
            {
                if (part.Thumbnail != string.Empty && part.Thumbnail != "---")
                {
                    TotalCost += 4;
                    foreach (var subItem in part.SubItemsExt)
                    {
                        TotalCost += 1;
                    }
                }
                else
                {
                    TotalCost += 1;
                    foreach (var subItem in part.SubItemsExt)
                    {
                        TotalCost += 1;
                    }
                }
            }
            return TotalCost;
        }

        /// <summary>
        /// Sums the per-part slot cost over every group in the list, using the same thumbnail rule.
        /// </summary>
        private static int GetTotalSlotCostForPart(List<DesignTabInformation> di)
        {
            int TotalCost = 0;
            foreach (var partGroup in di)
            {
                foreach (var part in partGroup.Parts)
                {
                    if (part.Thumbnail != string.Empty && part.Thumbnail != "---") TotalCost += 4; else TotalCost += 1;
                }
            }
            return TotalCost;
        }

        /// <summary>
        /// Files part under QuadPosition and creates the list on first use. A list that already
        /// holds four parts is left unchanged, so a fifth part for the same position is dropped
        /// without notice.
        /// </summary>
        private static void AddPartToPRQuad(int QuadPosition, PartsTableExt part, Dictionary<int, List<PartsTableExt>> PartsQuadDictionary)
        {
            if (PartsQuadDictionary.ContainsKey(QuadPosition))
            {
                if (PartsQuadDictionary[QuadPosition].Count < 4) PartsQuadDictionary[QuadPosition].Add(part);
            }
            else
            {
                PartsQuadDictionary.Add(QuadPosition, new List<PartsTableExt> { part });
            }
        }

        /// <summary>
        /// Adds a new page to document and draws one packed page on it: logo, title, project name,
        /// the groups in data from Y downward, and a footer. CurrentPage and TotalPages only feed
        /// the footer text.
        /// </summary>
        private static PdfPage CreateLegacyAdditionalPRPage(PdfDocument document, string projectName, double CurrentPage, double TotalPages, List<DesignTabInformation> data, int Y)
        {
            PdfPage page = document.AddPage();

            try
            {
                XGraphics gfx = XGraphics.FromPdfPage(page);
                XTextFormatter tf = new XTextFormatter(gfx);
                double DX = 435;

                // ADD IMAGE   
                XImage image = XImage.FromFile(_LogoPath);
                // Pixel size divided by dots per inch, times 72, gives the size in points. For
                // example, a 300-pixel-wide image at 150 dpi is drawn 144 points wide.
                double Width = image.PixelWidth * 72 / image.HorizontalResolution;
                double Height = image.PixelHeight * 72 / image.HorizontalResolution;
                gfx.DrawImage(image, 10, 10, Width, Height);

                double titleXShift = 0;
                // Titles containing "Quote" are shifted 20 points right. The 241-point title box
                // otherwise starts at x 477 (435 + 42).
                if (_DS_TitleName.Contains("Quote")) { titleXShift = 20; }

                // HEADER
                XRect rect = new XRect(DX + titleXShift + 42, 10, 241, _TitleFont18.Size + 3);
                gfx.DrawRectangle(_FieldBackColor, rect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(_DS_TitleName, _TitleFont18, XBrushes.Black, rect, XStringFormats.TopLeft);

                double ProjectNameY = 60;
                XRect ProjectNameRect = new XRect(10, ProjectNameY, 590, _HeadingFont16.Size + 3);
                gfx.DrawRectangle(_FieldBackColor, ProjectNameRect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(projectName, _HeadingFont16, XBrushes.Black, ProjectNameRect, XStringFormats.TopLeft);

                // Break line drawn 30 points below the project name bar, at y 90. The caller's
                // starting Y of 100 puts content just under it.
                gfx.DrawLine(_BreakLineColor, 10, ProjectNameY + 30, 600, ProjectNameY + 30);

                // The part column header is drawn once per page, before the first parts group that
                // has any parts.
                bool FoundFirstPart = false;
                int SubPosition = 20;
                int lineItemCount = 0;

                foreach (var dt in data)
                {
                    // Groups that are not parts are drawn as a fixed 92-point block. Every group
                    // passed from CreateLegacyPRDetails is a parts group.
                    if (dt.ProductType != "Parts")
                    {
                        CreateLegacyPROutputLineItem(dt, gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor);
                        Y += 92;
                        lineItemCount += 1;
                        
                    }
                    else if(dt.ProductType == "Parts")
                    {
                        // Parts are drawn in ParentPN order within the group. Each row advances Y
                        // by 23 without a thumbnail or 92 with one, so two thumbnailed parts and
                        // one plain part take 207 points.
                        var orderedParts = dt.Parts.OrderBy(part => part.ParentPN);
                        if (!FoundFirstPart && orderedParts.Count() > 0)
                        {
                            CreatePROutputPartHeader(gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor);
                            Y += SubPosition;
                            FoundFirstPart = true;
                        }

                        foreach (var part in orderedParts)
                        {
                            CreatePROutputPartItem(part, gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor);
                            if (part.Thumbnail == string.Empty || part.Thumbnail == "---") Y += 23;
                            else Y += 92;
                        }
                        lineItemCount += 1;
                    }
                }

                // The footer box is the page's media box shrunk by 10 points at top and bottom.
                // Centre alignment with far line alignment puts the text centred just above the
                // bottom edge.
                XRect FootMarkRect = page.MediaBox.ToXRect();
                FootMarkRect.Inflate(0, -10);
                XFont font = new XFont("Verdana", 10, XFontStyleEx.Regular);
                XStringFormat format = new XStringFormat();
                format.Alignment = XStringAlignment.Center;
                format.LineAlignment = XLineAlignment.Far;

                gfx.DrawString(string.Format("{0} - Page {1} of {2}", projectName, CurrentPage, TotalPages),
                  _BodyFont10, XBrushes.Black, FootMarkRect, format);
            }
            catch (Exception exc)
            {
                // Any exception stops drawing and is written to the console. The partly drawn page
                // is still returned and stays in the document.
                Console.WriteLine(exc.Message);
            }
            return page;
        }

        /// <summary>
        /// Draws one non-part line item, 92 points tall, starting at DY. It shows an optional
        /// thumbnail at the left and label/value pairs in two columns, with rows 20 points apart.
        /// Which rows appear depends on ProductType.
        /// </summary>
        private static void CreateLegacyPROutputLineItem(DesignTabInformation dt, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor)
        {
            try
            {
                double ThumbNailWidth = 112.76573694817868;
                double ThumbNailHeight = 62.75875825719036;
                // The left column starts 20 points right of the thumbnail. The right column starts
                // after one label and one field, plus margins.
                double FirstDelX = DX + ThumbNailWidth + 20;
                double SecondDelX = DX + ThumbNailWidth + _LabelWidth + _FieldWidth + 30;
                double ThirdDelX = DX + SecondDelX + _LabelWidth + _FieldWidth + 10;

                #region Thumbnails

                // The thumbnail is drawn only when image bytes exist, on a white box a little
                // larger than the image.
                if (dt.ThumbnailByteArray != null && dt.ThumbnailByteArray.Count() > 0)
                {
                    BitmapSource bitmapImage2 = GraphicsHelper.Imaging.LoadImage(dt.ThumbnailByteArray);
                    XImage thumbNail = XImageFromBitmapSource(bitmapImage2);

                    XRect backWhiteXRect = new XRect(DX + 10, DY, ThumbNailWidth + 4, ThumbNailHeight + 11);
                    gfx.DrawRectangle(XBrushes.White, backWhiteXRect);
                    gfx.DrawImage(thumbNail, 12, DY + 6, ThumbNailWidth, ThumbNailHeight);
                }
                #endregion

                #region Structure #

                XRect leftCol1XRect = new XRect(FirstDelX, DY, _LabelWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, leftCol1XRect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Structure #", _BodyFontBold10, XBrushes.Black, leftCol1XRect, XStringFormats.TopLeft);

                XRect leftCol2XRect = new XRect(FirstDelX + _LabelWidth + 5, DY, _FieldWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, leftCol2XRect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(dt.StructureNumber, _BodyFont10, XBrushes.Black, leftCol2XRect, XStringFormats.TopLeft);

                #endregion

                #region Age Range - Post Material - Color Scheme

                // Site_Furnishings items skip Age Range and the structure-only rows.
                if (dt.ProductType != "Site_Furnishings")
                {
                    XRect leftCol3XRect = new XRect(FirstDelX, DY + 20, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, leftCol3XRect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Age Range", _BodyFontBold10, XBrushes.Black, leftCol3XRect, XStringFormats.TopLeft);

                    XRect leftCol4XRect = new XRect(FirstDelX + _LabelWidth + 5, DY + 20, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, leftCol4XRect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(dt.AgeRange, _BodyFont9, XBrushes.Black, leftCol4XRect, XStringFormats.TopLeft);

                    // Post Material and Color Scheme are shown only when ProductType is STRUCTURE
                    // in any letter case.
                    if (dt.ProductType.ToUpper() == "STRUCTURE")
                    {
                        XRect leftCol5XRect = new XRect(FirstDelX, DY + 40, _LabelWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(FieldBackColor, leftCol5XRect);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Post Material", _BodyFontBold10, XBrushes.Black, leftCol5XRect, XStringFormats.TopLeft);

                        XRect leftCol6XRect = new XRect(FirstDelX + _LabelWidth + 5, DY + 40, _FieldWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(ContentBackColor, leftCol6XRect);
                        tf.Alignment = XParagraphAlignment.Left;
                        string PostMaterial = "Steel";
                        // An empty PostMaterial is shown as Steel.
                        PostMaterial = dt.PostMaterial == string.Empty ? "Steel" : dt.PostMaterial;
                        tf.DrawString(PostMaterial, _BodyFont9, XBrushes.Black, leftCol6XRect, XStringFormats.TopLeft);
                    }

                    if (dt.ProductType.ToUpper() == "STRUCTURE")
                    {
                        XRect leftCol7XRect = new XRect(FirstDelX, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(FieldBackColor, leftCol7XRect);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Color Scheme", _BodyFontBold10, XBrushes.Black, leftCol7XRect, XStringFormats.TopLeft);

                        XRect leftCol8XRect = new XRect(FirstDelX + _LabelWidth + 5, DY + 60, _FieldWidth, _BodyFont10.Size + 3);
                        gfx.DrawRectangle(ContentBackColor, leftCol8XRect);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(dt.ColorScheme, _BodyFont9, XBrushes.Black, leftCol8XRect, XStringFormats.TopLeft);
                    }
                }

                #endregion
                #region Qty
                // For any type other than exactly "Structure", Qty takes the fourth row at DY+60,
                // the row that Color Scheme uses for structures.
                if (dt.ProductType != "Structure")
                {
                    XRect leftCol9XRect = new XRect(FirstDelX, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, leftCol9XRect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Qty", _BodyFontBold10, XBrushes.Black, leftCol9XRect, XStringFormats.TopLeft);

                    XRect leftCol10XRect = new XRect(FirstDelX + _LabelWidth + 5, DY + 60, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, leftCol10XRect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(dt.Qty, _BodyFont9, XBrushes.Black, leftCol10XRect, XStringFormats.TopLeft);
                }

                #endregion

                #region System Type

                XRect rightCol1XRect = new XRect(SecondDelX, DY, _LabelWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(FieldBackColor, rightCol1XRect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("System Type", _BodyFontBold10, XBrushes.Black, rightCol1XRect, XStringFormats.TopLeft);

                XRect rightCol2XRect = new XRect(SecondDelX + _LabelWidth + 5, DY, _FieldWidth, _BodyFont10.Size + 3);
                gfx.DrawRectangle(ContentBackColor, rightCol2XRect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(dt.SystemType, _BodyFont9, XBrushes.Black, rightCol2XRect, XStringFormats.TopLeft);

                #endregion

                #region Mounting Type - Use Zone

                // Mounting Type and Use Zone fill right-column rows two and three for every type
                // except Site_Furnishings.
                if (dt.ProductType != "Site_Furnishings")
                {
                    XRect rightCol5XRect = new XRect(SecondDelX, DY + 20, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rightCol5XRect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Mounting Type", _BodyFontBold10, XBrushes.Black, rightCol5XRect, XStringFormats.TopLeft);

                    XRect rightCol6XRect = new XRect(SecondDelX + _LabelWidth + 5, DY + 20, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rightCol6XRect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(dt.MountingType, _BodyFont9, XBrushes.Black, rightCol6XRect, XStringFormats.TopLeft);

                    XRect rightCol7XRect = new XRect(SecondDelX, DY + 40, _LabelWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(FieldBackColor, rightCol7XRect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Use Zone", _BodyFontBold10, XBrushes.Black, rightCol7XRect, XStringFormats.TopLeft);

                    XRect rightCol8XRect = new XRect(SecondDelX + _LabelWidth + 5, DY + 40, _FieldWidth, _BodyFont10.Size + 3);
                    gfx.DrawRectangle(ContentBackColor, rightCol8XRect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(dt.UseZone, _BodyFont9, XBrushes.Black, rightCol8XRect, XStringFormats.TopLeft);
                }

                #endregion

                // Separator at DY+83, nine points above where the caller starts the next 92-point
                // item.
                gfx.DrawLine(_BreakLineColor, 10, DY + 83, 600, DY + 83);
            }
            catch (Exception exc)
            {
                // A failure ends drawing of this item only: the error text goes to the console and
                // the caller goes on to the next item.
                Console.WriteLine(exc.Message);
            }
        }
    }
}
