/*
 * Estimates how many PDF pages a freight request fills by simulating design tabs and purchased
 * parts being packed into pages of fixed slot capacity. Page capacity is the _SlotsPerPage field
 * times four, each design tab costs four slots, and each part costs whatever GetSlotCostForSCPart
 * returns for it. One of four layouts is chosen by whether design tabs, parts, both or neither are
 * present. When both are present, design tabs take space first and parts fill what is left, with
 * new pages opened as parts run out of room. Any exception is written to the console and the count
 * reached so far is returned.
 */
using PdfSharp.Pdf;
using System;
using System.Linq;
namespace PurchaseManager.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// The count is built from FreightReq's DesignTabInfoList and PurchasesPartsList, measured
        /// against pages of _SlotsPerPage * 4 slots.
        /// </summary>
        private static int GetLegacyTotalPagesForFR(int slotsPerPage, DataStructures.FreightQuoteRecordExt FreightReq, double freighttotal)
        {
            // Counting starts at one page, and this starting value is what comes back if an
            // exception is caught before any branch changes it.
            int Pages = 1;
            // Exceptions inside this block, including any from GetSlotCostForSCPart or from
            // reading the lists, are caught below rather than passed to the caller.
            try
            {
                // Each design tab costs four slots, so 3 tabs give 12.
                int DesignTabCount = FreightReq.DesignTabInfoList.Count() * 4;                
                int PartsCount = FreightReq.PurchasesPartsList.Count();
                int counter = 0;
                // Page capacity comes from the _SlotsPerPage field. For example, 5 gives 20 slots
                // per page.
                int FullPageSlots = _SlotsPerPage * 4;
                // CurrentCount holds the free slots on the page being filled, starting from an
                // empty page.
                int CurrentCount = FullPageSlots;
                int CumulativeSlotsConsumed = 0;
                // Parts-only layout: parts are packed from the first page.
                if (DesignTabCount == 0 && FreightReq.PurchasesPartsList.Count() > 0)
                {
                    foreach (var part in FreightReq.PurchasesPartsList)
                    {
                        int partSlotCount = GetSlotCostForSCPart(part);
                        CumulativeSlotsConsumed += partSlotCount;
                        if (CurrentCount - partSlotCount >= 0)
                        {
                            CurrentCount -= partSlotCount;
                            // Looks ahead at the next part's cost so the page can be closed early
                            // when that part won't fit. The last part looks ahead to 0.
                            int nextPartSlotCount = counter < FreightReq.PurchasesPartsList.Count() - 1? GetSlotCostForSCPart(FreightReq.PurchasesPartsList[counter + 1]) : 0;
                            // A part that exactly fills the page closes it, and the next part
                            // starts on a fresh page.
                            if (CurrentCount == 0)
                            {
                                CurrentCount = FullPageSlots;
                                ++Pages;
                            }
                            else
                            {
                                bool SpaceLeft = CurrentCount > 0;
                                bool IsLastPart = counter == FreightReq.PurchasesPartsList.Count() - 1;
                                // The strict comparison treats a next part that would exactly use
                                // up the free slots as not fitting. With 20 slots and parts of 10
                                // and 10, the first leaves 10, the page closes (Pages 2), and the
                                // second closes another (Pages 3).
                                bool NextPartFits = CurrentCount - nextPartSlotCount > 0;
                                // The page is also closed after the last part, so the count goes
                                // one past the page holding it. With 20 slots and parts of 8 and
                                // 8, the parts share a page and the result is 2.
                                if ((SpaceLeft && !IsLastPart && !NextPartFits) || IsLastPart)
                                {
                                    CurrentCount = FullPageSlots;
                                    ++Pages;
                                }
                            }                            
                        }
                        // The counter is the current part's index, used for the look-ahead and the
                        // last-part test. It advances for every part, whether or not the part was
                        // placed.
                        counter++;                                                                        
                    }
                    return Pages;
                }
                else if (DesignTabCount > 0 && FreightReq.PurchasesPartsList.Count() == 0)
                {
                    //If there are underprints and no parts in the requisition, the only pages consumed will be by the IMPs
                    Pages = 1;
                    // Design-only layout: design slots that fit on one page give 2, matching the
                    // extra page the part layouts count.
                    if (DesignTabCount <= FullPageSlots) return 2;
                    else
                    {
                        if (DesignTabCount > FullPageSlots)
                        {                            
                            // For example, 6 tabs (24 slots) on 20-slot pages gives ceiling(1.2) =
                            // 2, so the result is 3.
                            Pages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(DesignTabCount) / FullPageSlots));
                            return Pages+1;
                        }
                    }                    
                }
                else if (DesignTabCount > 0 && FreightReq.PurchasesPartsList.Count() > 0)
                {
                    /*  DesignTabCount      -- number of underprints
                        counter             -- number of parts in the requisition
                    */
                    Pages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(DesignTabCount) / FullPageSlots));
                    //If the number of underprints are fewer than the maximum number of slots in a page, we can include parts in the same page
                    if (DesignTabCount <= FullPageSlots)
                    {
                        // Parts begin in the space the design tabs leave on the first page. For
                        // example, 2 tabs on a 20-slot page leave 12.
                        CurrentCount = FullPageSlots - DesignTabCount;
                        //We start calculating the parts of the requisition from the beginning as these will fill in the space available on the front
                        foreach (var part in FreightReq.PurchasesPartsList)
                        {
                            int partSlotCount = GetSlotCostForSCPart(part);
                            if (CurrentCount - partSlotCount >= 0)
                            {
                                CurrentCount -= partSlotCount;
                                int nextPartSlotCount = counter < FreightReq.PurchasesPartsList.Count() - 1 ? GetSlotCostForSCPart(FreightReq.PurchasesPartsList[counter + 1]) : 0;
                                if (CurrentCount == 0)
                                {
                                    CurrentCount = FullPageSlots;
                                    ++Pages;
                                }
                                else
                                {
                                    bool SpaceLeft = CurrentCount > 0;
                                    bool IsLastPart = counter == FreightReq.PurchasesPartsList.Count() - 1;
                                    bool NextPartFits = CurrentCount - nextPartSlotCount > 0;
                                    if ((SpaceLeft && !IsLastPart && !NextPartFits) || IsLastPart)
                                    {
                                        CurrentCount = FullPageSlots;
                                        ++Pages;
                                    }
                                }
                            }
                            else if (CurrentCount - partSlotCount < 0)
                            {
                                // A part that overflows opens a new page, and its own cost is
                                // taken from the fresh page.
                                CurrentCount = FullPageSlots;
                                // Unlike the parts-only layout, a part that doesn't fit here is
                                // still counted, on a newly opened page.
                                ++Pages;
                                CurrentCount -= partSlotCount;
                                int nextPartSlotCount = counter < FreightReq.PurchasesPartsList.Count() - 1 ? GetSlotCostForSCPart(FreightReq.PurchasesPartsList[counter + 1]) : 0;
                                if (CurrentCount == 0)
                                {
                                    CurrentCount = FullPageSlots;
                                    ++Pages;
                                }
                                else
                                {
                                    bool SpaceLeft = CurrentCount > 0;
                                    bool IsLastPart = counter == FreightReq.PurchasesPartsList.Count() - 1;
                                    bool NextPartFits = CurrentCount - nextPartSlotCount > 0;
                                    if ((SpaceLeft && !IsLastPart && !NextPartFits) || IsLastPart)
                                    {
                                        CurrentCount = FullPageSlots;
                                        ++Pages;
                                    }
                                }
                            }
                            counter++;
                        }
                        return Pages;
                    }
                    else
                    {
                        if (DesignTabCount > FullPageSlots)
                        {
                            //Parts start in the space left on the last underprint page
                            Pages = 1;
                            double WIPPages = Math.Ceiling(Convert.ToDouble(DesignTabCount) / FullPageSlots);
                            // UnderPrintRemainder is the number of design slots on the last,
                            // partly filled design page. For example, 24 slots on 20-slot pages
                            // leave 4.
                            double UnderPrintRemainder = Convert.ToDouble(DesignTabCount) % FullPageSlots;
                            // The space left on the last design page, or a full page when the
                            // design slots divide evenly.
                            CurrentCount = FullPageSlots - Convert.ToInt32(UnderPrintRemainder);
                            // Parts are packed with the same fit, look-ahead and last-part rules
                            // used in the other layouts. Pages here counts only the pages used
                            // from the last design page onward.
                            foreach (var part in FreightReq.PurchasesPartsList)
                            {
                                int partSlotCount = GetSlotCostForSCPart(part);
                                // A part that overflows closes the page and starts on a fresh one.
                                if (CurrentCount - partSlotCount < 0) { CurrentCount = FullPageSlots; ++Pages; }
                                if (CurrentCount - partSlotCount >= 0)
                                {
                                    CurrentCount -= partSlotCount;
                                    int nextPartSlotCount = counter < FreightReq.PurchasesPartsList.Count() - 1 ? GetSlotCostForSCPart(FreightReq.PurchasesPartsList[counter + 1]) : 0;
                                    if (CurrentCount == 0)
                                    {
                                        CurrentCount = FullPageSlots;
                                        ++Pages;
                                    }
                                    else
                                    {
                                        bool SpaceLeft = CurrentCount > 0;
                                        bool IsLastPart = counter == FreightReq.PurchasesPartsList.Count() - 1;
                                        bool NextPartFits = CurrentCount - nextPartSlotCount > 0;
                                        if ((SpaceLeft && !IsLastPart && !NextPartFits) || IsLastPart)
                                        {
                                            CurrentCount = FullPageSlots;
                                            ++Pages;
                                        }
                                    }
                                }
                                counter++;
                            }

                            // This is always true in this branch, and DesignTabCount is always
                            // above FullPageSlots here. So the full design pages are added to the
                            // part-based page count above; the final return is reached only if
                            // these checks are bypassed.
                            if (DesignTabCount > 0)
                            {
                                if (DesignTabCount <= FullPageSlots) return Pages;
                                else
                                {
                                    if (DesignTabCount > FullPageSlots)
                                    {
                                        // Integer division adds only the full design pages,
                                        // because the partial one is already the first page
                                        // counted above. For example, 24 design slots with one
                                        // 10-slot part gives 2 (from 16 free slots down to 6, then
                                        // closed as last part) plus 1, so 3.
                                        Pages = DesignTabCount / FullPageSlots + Pages;
                                        return Pages;
                                    }
                                }
                            }
                            return Pages;
                        }
                    }
                }
                else if (DesignTabCount == 0 && FreightReq.PurchasesPartsList.Count() == 0)
                {
                    // With no design tabs and no parts, the result is 0 instead of the starting
                    // single page.
                    return 0;
                }
            }
            catch (Exception pdfex) { Console.WriteLine(pdfex.Message);  }
            // Reached after an exception, or when the design-only branch falls through.
            return Pages;
        }
    }
}
