/*
 * Estimates how many pages a purchase's PDF will take by treating each page as _SlotsPerPage * 4
 * slots and spending them on detail images, parts and backorder items in that order; it also turns
 * a WPF bitmap into a PDFsharp image. GetLegacyTotalPagesForSC picks a branch by which of
 * purchase.Detail, purchase.Parts and purchase.BackorderItems are empty. It asks
 * GetSlotCostForSCPart what each part costs, and counts a page each time the slots run out or the
 * next item would not fit. GetSlotCostForSCPart reads thumbnails from the shared static
 * _MainWindow.PartsDictionary, so _MainWindow has to be set before any count is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Supplies PartsDictionary for the slot costs; while it is null, GetSlotCostForSCPart
        /// throws, and GetLegacyTotalPagesForSC catches that and returns whatever page count it had
        /// reached.
        /// </summary>
        private static MainWindow _MainWindow;
        private static DistributorCompanyExt _Distributor;

        /// <summary>
        /// Private, so code outside the class cannot construct one and reaches it through Instance,
        /// which returns _Instance.
        /// </summary>
        private PDFFunctions() { }

        public static PDFFunctions Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// PDFsharp 6 makes an XImage from a stream, so the bitmap is encoded to PNG in memory
        /// first. The stream stays open for the XImage to read.
        /// </summary>
        private static PdfSharp.Drawing.XImage XImageFromBitmapSource(System.Windows.Media.Imaging.BitmapSource bitmapSource)
        {
            System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapSource));
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            encoder.Save(stream);
            // Save leaves the position at the end of the PNG data; rewinding to 0 lets FromStream
            // read the image from its first byte instead of finding nothing.
            stream.Position = 0;
            return PdfSharp.Drawing.XImage.FromStream(stream);
        }

        #region Creating PDF Functions

        /// <summary>
        /// Starts the count at one page and adds one each time a page of slots closes, including
        /// the page closed by the last item, so parts that fill a single page give 2. Page size
        /// comes from _SlotsPerPage. Any exception is caught and logged to the console.
        /// </summary>
        private static int GetLegacyTotalPagesForSC(int slotsPerPage, PurchasesExt purchase)
        {
            int pages = 1;
            try
            {
                // Each detail entry takes four slots, the size of one image; 5 details give 20
                // spots.
                int spotsForImages = (purchase.Detail.Count() * 4);
                int partsAmount = purchase.Parts.Count();

                int i1 = 0;
                // Slots on one page; with _SlotsPerPage of 3 this is 12. slotCountMinusSection
                // holds what is still free on the current page.
                int slotCount = _SlotsPerPage * 4;
                int slotCountMinusSection = slotCount;
                int totalSlotCostCounter = 0;

                // Parts or backorder items but no detail images, so the first page starts with
                // every slot free.
                if (spotsForImages == 0 && ( purchase.Parts.Count > 0 || purchase.BackorderItems.Count > 0))
                {
                    foreach (PurchasesPartsExt part in purchase.Parts)
                    {
                        int slotCostForPart = GetSlotCostForSCPart(part);
                        totalSlotCostCounter += slotCostForPart;
                        // A part fits only if its cost does not exceed the slots still free.
                        if (!(slotCountMinusSection - slotCostForPart < 0))
                        {
                            slotCountMinusSection = slotCountMinusSection - slotCostForPart;

                            // After the last part there is no next one, so the cost is 0 and the
                            // last-part test below decides instead.
                            int nextSlotCost = i1 < purchase.Parts.Count() - 1 ? GetSlotCostForSCPart(purchase.Parts[i1 + 1]) : 0;

                            // An exactly full page closes, and the next one starts with all slots
                            // free.
                            if (slotCountMinusSection == 0)
                            {
                                slotCountMinusSection = _SlotsPerPage * 4;
                                pages++;
                            }
                            else
                            {
                                bool slotCountIsGreaterThanZero = slotCountMinusSection > 0;
                                bool currentPartIsLastPart = i1 == purchase.Parts.Count() - 1;
                                bool slotCountMinusNextPartCostIsGreaterThanZero = slotCountMinusSection - nextSlotCost > 0;
                                // && binds tighter than ||, so the last-part test stands alone.
                                // Otherwise the page closes when the next part would not leave at
                                // least one slot free. With 12 slots and costs 4, 4, 1: 8 left
                                // (next 4 leaves 4), then 4 left (next 1 leaves 3), then 3 left on
                                // the last part, so the page closes and pages becomes 2.
                                if (slotCountIsGreaterThanZero && !currentPartIsLastPart && !slotCountMinusNextPartCostIsGreaterThanZero || currentPartIsLastPart)
                                {
                                    slotCountMinusSection = _SlotsPerPage * 4;
                                    pages++;
                                }
                            }
                        }
                        i1++;
                    }

                    // Backorder items are grouped as lists in a dictionary. They are flattened in
                    // the dictionary's enumeration order, and each costs one slot.
                    List<BasicCompData> backorderItems = new List<BasicCompData>();
                    foreach (List<BasicCompData> items in purchase.BackorderItems.Values)
                    {
                        foreach (BasicCompData item in items)
                        {
                            backorderItems.Add(item);
                        }
                    }
                    int i2 = 1;

                    foreach (BasicCompData backorderItem in backorderItems)
                    {
                        int slotCostForBackorderItem = 1;
                        totalSlotCostCounter += slotCostForBackorderItem;
                        if (!(slotCountMinusSection - slotCostForBackorderItem < 0))
                        {
                            slotCountMinusSection = slotCountMinusSection - slotCostForBackorderItem;

                            if (slotCountMinusSection == 0)
                            {
                                slotCountMinusSection = _SlotsPerPage * 4;
                                pages++;
                            }
                            else
                            {
                                bool slotCountIsGreaterThanZero = slotCountMinusSection > 0;
                                bool slotCountMinusCostOfNextUsedSlotIsGreaterThanZero = slotCountMinusSection - 1 > 0;
                                // This is true only when exactly one slot is free, so a backorder
                                // page closes with one slot unused. From 3 free, two items bring
                                // it to 1 and the page closes.
                                if (slotCountIsGreaterThanZero && !slotCountMinusCostOfNextUsedSlotIsGreaterThanZero)
                                {
                                    slotCountMinusSection = _SlotsPerPage * 4;
                                    pages++;
                                }
                            }
                        }
                        i2++;
                        i1++;
                    }
                    
                    //this is a band-aid for when users ONLY have backorder items
                    if (purchase.BackorderItems.Count > 0 && pages == 1) pages += 1;

                    return pages;
                }
                else if (spotsForImages > 0 && purchase.Parts.Count == 0)
                {
                    pages = 1;
                    if (spotsForImages <= slotCount)
                        return 2;
                    else if (spotsForImages > slotCount)
                    {
                        pages = Convert.ToInt32((Math.Ceiling(Convert.ToDouble(spotsForImages) / (slotCount))));
                        return pages + 1;
                    }
                }
                else if (spotsForImages > 0 && (purchase.Parts.Count > 0 || purchase.BackorderItems.Count > 0))
                {
                    // Detail images together with parts or backorders: the images take their pages
                    // first, and the parts continue from where the images stop.
                    pages = Convert.ToInt32((Math.Ceiling(Convert.ToDouble(spotsForImages) / (slotCount))));
                    // All images fit on one page, so pages is 1 here. The parts start in the slots
                    // the images leave; 2 details use 8 of 12 slots, leaving 4.
                    if (spotsForImages <= slotCount)
                    {
                        slotCountMinusSection = slotCount - spotsForImages;

                        foreach (PurchasesPartsExt part in purchase.Parts)
                        {
                            int slotCostForPart = GetSlotCostForSCPart(part);
                            if (!(slotCountMinusSection - slotCostForPart < 0))
                            {
                                slotCountMinusSection = slotCountMinusSection - slotCostForPart;

                                int nextSlotCost = i1 < purchase.Parts.Count() - 1 ? GetSlotCostForSCPart(purchase.Parts[i1 + 1]) : 0;

                                if (slotCountMinusSection == 0)
                                {
                                    slotCountMinusSection = slotCount;
                                    pages++;
                                }
                                else
                                {
                                    bool slotCountIsGreaterThanZero = slotCountMinusSection > 0;
                                    bool currentPartIsLastPart = i1 == purchase.Parts.Count() - 1;
                                    bool slotCountMinusNextPartCostIsGreaterThanZero = slotCountMinusSection - nextSlotCost > 0;
                                    if (slotCountIsGreaterThanZero && !currentPartIsLastPart && !slotCountMinusNextPartCostIsGreaterThanZero || currentPartIsLastPart)
                                    {
                                        slotCountMinusSection = slotCount;
                                        pages++;
                                    }
                                }
                            }
                            else if (slotCountMinusSection - slotCostForPart < 0)
                            {
                                slotCountMinusSection = slotCount;
                                pages++;

                                int nextSlotCost = i1 < purchase.Parts.Count() - 1 ? GetSlotCostForSCPart(purchase.Parts[i1 + 1]) : 0;

                                if (slotCountMinusSection == 0)
                                {
                                    slotCountMinusSection = slotCount;
                                    pages++;
                                }
                                else
                                {
                                    bool slotCountIsGreaterThanZero = slotCountMinusSection > 0;
                                    bool currentPartIsLastPart = i1 == purchase.Parts.Count() - 1;
                                    bool slotCountMinusNextPartCostIsGreaterThanZero = slotCountMinusSection - nextSlotCost > 0;
                                    if (slotCountIsGreaterThanZero && !currentPartIsLastPart && !slotCountMinusNextPartCostIsGreaterThanZero || currentPartIsLastPart)
                                    {
                                        slotCountMinusSection = slotCount;
                                        pages++;
                                    }
                                }
                            }
                            i1++;
                        }

                        List<BasicCompData> backorderItems = new List<BasicCompData>();
                        foreach (List<BasicCompData> items in purchase.BackorderItems.Values)
                        {
                            foreach (BasicCompData item in items)
                            {
                                backorderItems.Add(item);
                            }
                        }
                        int i2 = 1;
                        // Same single-slot rule as the backorder loop above, applied after the
                        // images and parts have used their share of the page.
                        foreach (BasicCompData backorderItem in backorderItems)
                        {
                            int slotCostForBackorderItem = 1;
                            if (!(slotCountMinusSection - slotCostForBackorderItem < 0))
                            {
                                slotCountMinusSection = slotCountMinusSection - slotCostForBackorderItem;

                                if (slotCountMinusSection == 0)
                                {
                                    slotCountMinusSection = slotCount;
                                    pages++;
                                }
                                else
                                {
                                    bool slotCountIsGreaterThanZero = slotCountMinusSection > 0;
                                    bool slotCountMinusCostOfNextUsedSlotIsGreaterThanZero = slotCountMinusSection - 1 > 0;
                                    if (slotCountIsGreaterThanZero && !slotCountMinusCostOfNextUsedSlotIsGreaterThanZero)
                                    {
                                        slotCountMinusSection = slotCount;
                                        pages++;
                                    }
                                }
                            }
                            else if (slotCountMinusSection - slotCostForBackorderItem < 0)
                            {
                                slotCountMinusSection = slotCount;
                                pages++;

                                if (slotCountMinusSection == 0)
                                {
                                    slotCountMinusSection = slotCount;
                                    pages++;
                                }
                                else
                                {
                                    bool slotCountIsGreaterThanZero = slotCountMinusSection > 0;
                                    bool slotCountMinusCostOfNextUsedSlotIsGreaterThanZero = slotCountMinusSection - 1 > 0;
                                    if (slotCountIsGreaterThanZero && !slotCountMinusCostOfNextUsedSlotIsGreaterThanZero)
                                    {
                                        slotCountMinusSection = slotCount;
                                        pages++;
                                    }
                                }
                            }
                            i2++;
                            i1++;
                        }

                        //this is a band-aid for when users ONLY have backorder items
                        if (purchase.BackorderItems.Count > 0 && pages == 1) pages += 1;

                        return pages;
                    }
                    else if (spotsForImages > slotCount)
                    {
                        // pages restarts at 1, replacing the ceiling computed above.
                        pages = 1;
                        double imageRest = Math.Ceiling(Convert.ToDouble(spotsForImages) / (slotCount));
                        double rest = Convert.ToDouble(spotsForImages) % (slotCount);
                        // rest is always below slotCount, so the ceiling is 1 when rest is above
                        // zero and 0 otherwise, and the starting remainder is 4 or 0. 20 spots on
                        // 12 slots give rest 8 and remainder 4; 24 spots give rest 0 and remainder
                        // 0.
                        slotCountMinusSection = (Convert.ToInt32(Math.Ceiling(rest / (slotCount))) * 4);
                        foreach (PurchasesPartsExt part in purchase.Parts)
                        {
                            int slotCostForPart = GetSlotCostForSCPart(part);
                            if (!(slotCountMinusSection - slotCostForPart < 0))
                            {
                                slotCountMinusSection = slotCountMinusSection - slotCostForPart;

                                // Same look-ahead as the first branch: the next part's cost, or 0
                                // after the last part.
                                int nextSlotCost = i1 < purchase.Parts.Count() - 1 ? GetSlotCostForSCPart(purchase.Parts[i1 + 1]) : 0;

                                if (slotCountMinusSection == 0)
                                {
                                    slotCountMinusSection = _SlotsPerPage * 4;
                                    pages++;
                                }
                                else
                                {
                                    bool slotCountIsGreaterThanZero = slotCountMinusSection > 0;
                                    bool currentPartIsLastPart = i1 == purchase.Parts.Count() - 1;
                                    bool slotCountMinusNextPartCostIsGreaterThanZero = slotCountMinusSection - nextSlotCost > 0;
                                    if (slotCountIsGreaterThanZero && !currentPartIsLastPart && !slotCountMinusNextPartCostIsGreaterThanZero || currentPartIsLastPart)
                                    {
                                        slotCountMinusSection = _SlotsPerPage * 4;
                                        pages++;
                                    }
                                }
                            }
                            i1++;
                        }

                        List<BasicCompData> backorderItems = new List<BasicCompData>();
                        foreach (List<BasicCompData> items in purchase.BackorderItems.Values)
                        {
                            foreach (BasicCompData item in items)
                            {
                                backorderItems.Add(item);
                            }
                        }
                        int i2 = 1;
                        // Backorder items use the same single-slot closing rule here, and the page
                        // resets to _SlotsPerPage * 4 slots.
                        foreach (BasicCompData backorderItem in backorderItems)
                        {
                            int slotCostForBackorderItem = 1;
                            if (!(slotCountMinusSection - slotCostForBackorderItem < 0))
                            {
                                slotCountMinusSection = slotCountMinusSection - slotCostForBackorderItem;

                                if (slotCountMinusSection == 0)
                                {
                                    slotCountMinusSection = _SlotsPerPage * 4;
                                    pages++;
                                }
                                else
                                {
                                    bool slotCountIsGreaterThanZero = slotCountMinusSection > 0;
                                    bool slotCountMinusCostOfNextUsedSlotIsGreaterThanZero = slotCountMinusSection - 1 > 0;
                                    if (slotCountIsGreaterThanZero && !slotCountMinusCostOfNextUsedSlotIsGreaterThanZero)
                                    {
                                        slotCountMinusSection = _SlotsPerPage * 4;
                                        pages++;
                                    }
                                }
                            }
                            i2++;
                            i1++;
                        }
                        // In this branch spotsForImages is above slotCount, so this returns
                        // ceil(spots / slotCount) + 1, the same value as with no parts at all. For
                        // example, 20 spots on 12 slots give 3.
                        if (spotsForImages > 0)
                        {
                            if (spotsForImages <= slotCount)
                                return pages;
                            else if (spotsForImages > slotCount)
                            {
                                pages = Convert.ToInt32((Math.Ceiling(Convert.ToDouble(spotsForImages) / (slotCount))));
                                return pages + 1;
                            }
                        }

                        //this is a band-aid for when users ONLY have backorder items
                        if (purchase.BackorderItems.Count > 0 && pages == 1) pages += 1;

                        return pages;
                    }
                }
                else if (spotsForImages == 0 && purchase.Parts.Count == 0 && purchase.BackorderItems.Count==0)
                    return 0;
            }
            catch (Exception ex)
            {
                // Errors such as a null _MainWindow in the slot lookups are only written to the
                // console, and the method goes on to return a count.
                Console.WriteLine(ex.Message);
            }
            // Each branch above returns on its own, so this line is reached after a caught
            // exception, carrying the pages counted before it.
            return pages;
        }

        /// <summary>
        /// Gives the slots one part takes on the page. A part in PartsDictionary costs 4 with a
        /// thumbnail and 1 with an empty one. A part not in the dictionary costs 1 if its number is
        /// CLAIM and 0 otherwise. Each sub-part then adds 4 with a thumbnail or 1 without. A part
        /// with a thumbnail plus two sub-parts, one with a thumbnail and one without, costs 4 + 4 +
        /// 1 = 9.
        /// </summary>
        private static int GetSlotCostForSCPart(PurchasesPartsExt part)
        {
            int slotCost = 0;
            if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber) && _MainWindow.PartsDictionary[part.PartNumber].Thumbnail != string.Empty)
                slotCost = 4;
            else if (_MainWindow.PartsDictionary.ContainsKey(part.PartNumber) && _MainWindow.PartsDictionary[part.PartNumber].Thumbnail == string.Empty)
                slotCost = 1;
            else if (!_MainWindow.PartsDictionary.ContainsKey(part.PartNumber) && part.PartNumber == "CLAIM")
                slotCost = 1;

            if (part.SubPartsExt.Count > 0)
            {
                foreach (PurchasesPartsDetailExt subPart in part.SubPartsExt)
                {
                    // A sub-part missing from PartsDictionary counts as having no thumbnail. The
                    // "---" value is then treated the same as empty, so it costs one slot.
                    string thumbnail = _MainWindow.PartsDictionary.ContainsKey(subPart.PartNumber) ? _MainWindow.PartsDictionary[subPart.PartNumber].Thumbnail : string.Empty;
                    if (thumbnail == "---") thumbnail = string.Empty;
                    if (thumbnail != string.Empty)
                        slotCost += 4;
                    else
                        slotCost++;
                }
            }
            return slotCost;
        }

        #endregion
    }
}
