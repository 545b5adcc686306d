/*
 * Builds three tab-separated points reports, one each for the freestanding, swing and site
 * furnishings groups, and puts each on the clipboard. Each method takes its group's family names
 * from ComponentDataDictionary.Instance and fetches their components. Unless showAll is set, it
 * drops disqualified families, disqualified file names, obsolete components and components priced
 * at 99999.00. The rest are sorted by family, priced through Utilities.GetPriceForPart with the
 * given window, and given points as price times a PDU.Instance multiplier, rounded up. The class
 * has no fields, so each call reads the singletons afresh.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using StringHelper;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace PurchaseManager.UI.Reports
{
    /// <summary>
    /// Holds only static methods and no fields, so it is used without creating an instance.
    /// </summary>
    public class PointsReports
    {
        /// <summary>
        /// showAll skips every exclusion and lists each component of the freestanding families;
        /// showFilenames adds a sixth Filename column to the header and to every row.
        /// </summary>
        public static void FreestandingList(MainWindow mw, bool showAll, bool showFilenames)
        {
            // ToList makes a new list, so removing names below leaves the dictionary's own family
            // names untouched; the two disqualified lists are only read.
            List<String> Freestanding = ComponentDataDictionary.Instance.FreestandingFamilyNames.ToList();
            List<String> DisqualifiedFamiliesFromPoints = ComponentDataDictionary.Instance.DisqualifiedFamiliesFromPoints;
            List<String> DisqualifiedItemsFromPoints = ComponentDataDictionary.Instance.DisqualifiedItemsFromPoints;

            // Dropping these families before the lookup keeps their components from being fetched
            // at all; the Family test inside the loop below checks the same list again for each
            // component.
            if (!showAll)
            {
                // Remove the families you want to disclude from the Points Show
                foreach (string item in DisqualifiedFamiliesFromPoints)
                {
                    // List.Remove drops only the first match, so a family name listed twice in the
                    // group keeps one copy; the per-component Family test still excludes its
                    // items.
                    if (Freestanding.Contains(item))
                        Freestanding.Remove(item);
                }
            }

            //  Go Backwards compatible to Components
            List<ComponentData> freestandingList = new List<ComponentData>();
            if (!showAll)
            {
                // Remove the families you want to disclude from the Points Show
                foreach (var component in ComponentDataDictionary.Instance.GetComponentsForFamily(Freestanding))
                {
                    // A component is kept only if its file name and family are both not
                    // disqualified, its Obsolete text is not "true" in any letter case, and its
                    // looked-up price is not exactly 99999.00. For example, a component with
                    // Obsolete set to "True" is dropped even when its price is valid.
                    if (!DisqualifiedItemsFromPoints.Contains(component.FileName) && !DisqualifiedFamiliesFromPoints.Contains(component.Family) && component.Obsolete.ToUpper() != "TRUE" && Utilities.Utilities.GetPriceForPart(mw, component.Partnumber) != 99999.00)
                    {
                        freestandingList.Add(component);
                    }
                }
            }
            else
            {
                // With showAll the whole result of GetComponentsForFamily is used as is, so
                // obsolete and disqualified items stay and no price test is made.
                freestandingList = ComponentDataDictionary.Instance.GetComponentsForFamily(Freestanding);

            }

            // OrderBy is stable, so components of the same family keep the order in which
            // GetComponentsForFamily returned them.
            var sortedFreestandingList = freestandingList.OrderBy(comp => comp.Family);

            // Fields are separated by tabs and each line ends with a newline, so each field pastes
            // into its own column.
            string output = ($"Part Number\tName\tFamily\tRetail Price\tPoints\n");

            if (showFilenames)
                output = ($"Part Number\tName\tFamily\tRetail Price\tPoints\tFilename\n");

            // Each row's price comes from a fresh GetPriceForPart call, not from the one made in
            // the filter.
            foreach (ComponentData item in sortedFreestandingList)
            {
                // The price is looked up again here; GetPriceForPart scales it by the window's
                // PriceAdjustment, so 100.00 with an adjustment of 1.1 gives 110.00.
                double retailPrice = Utilities.Utilities.GetPriceForPart(mw, item.Partnumber);
                string formattedPrice = Numbers.ConvertToCurrencyText(retailPrice);
                // Points are price times multiplier, rounded up to a whole number: a price of
                // 12.30 with a multiplier of 2 gives 24.6, shown as 25, while 24.00 gives exactly
                // 48.
                string formattedPoints = Math.Ceiling(retailPrice * PDU.Instance.Freestanding_Multiplier).ToString();
                if (showFilenames)
                    output += ($"{item.Partnumber}\t{item.Name}\t{item.Family}\t{formattedPrice}\t{formattedPoints}\t{item.FileName}\n");
                else
                    output += ($"{item.Partnumber}\t{item.Name}\t{item.Family}\t{formattedPrice}\t{formattedPoints}\n");
            }

            // The report replaces whatever text was on the clipboard; the WPF Clipboard must be
            // called from an STA thread such as the UI thread.
            Clipboard.SetData(DataFormats.Text, output);
            Speech.Say("Freestanding Items added to clipboard", 2);
        }

        /// <summary>
        /// Follows the same steps as FreestandingList over SwingFamilyNames, with the same showAll
        /// and showFilenames behaviour.
        /// </summary>
        public static void SwingsList(MainWindow mw, bool showAll, bool showFilenames)
        {
            List<String> Swings = ComponentDataDictionary.Instance.SwingFamilyNames.ToList();
            List<String> DisqualifiedFamiliesFromPoints = ComponentDataDictionary.Instance.DisqualifiedFamiliesFromPoints;
            List<String> DisqualifiedItemsFromPoints = ComponentDataDictionary.Instance.DisqualifiedItemsFromPoints;

            if (!showAll)
            {
                // Remove the families you want to disclude from the Points Show
                foreach (string item in DisqualifiedFamiliesFromPoints)
                {
                    if (Swings.Contains(item))
                        Swings.Remove(item);
                }
            }

            //  Go Backwards compatible to Components
            List<ComponentData> swingsList = new List<ComponentData>();
            if (!showAll)
            {
                // Remove the families you want to disclude from the Points Show
                foreach (var component in ComponentDataDictionary.Instance.GetComponentsForFamily(Swings))
                {
                    // The same four tests as in the freestanding report decide which swing
                    // components are listed.
                    if (!DisqualifiedItemsFromPoints.Contains(component.FileName) && !DisqualifiedFamiliesFromPoints.Contains(component.Family) && component.Obsolete.ToUpper() != "TRUE" && Utilities.Utilities.GetPriceForPart(mw, component.Partnumber) != 99999.00)
                    {
                        swingsList.Add(component);
                    }
                }
            }
            else
            {
                // With showAll every swing component is listed, including obsolete and
                // disqualified ones.
                swingsList = ComponentDataDictionary.Instance.GetComponentsForFamily(Swings);

            }

            var sortedSwingsList = swingsList.OrderBy(comp => comp.Family);

            string output = ($"Part Number\tName\tFamily\tRetail Price\tPoints\n");

            if (showFilenames)
                output = ($"Part Number\tName\tFamily\tRetail Price\tPoints\tFilename\n");

            foreach (ComponentData item in sortedSwingsList)
            {
                double retailPrice = Utilities.Utilities.GetPriceForPart(mw, item.Partnumber);
                string formattedPrice = Numbers.ConvertToCurrencyText(retailPrice);
                // The price is looked up again, scaled by PriceAdjustment in GetPriceForPart, then
                // the points are rounded up to the next whole number.
                string formattedPoints = Math.Ceiling(retailPrice * PDU.Instance.Freestanding_Multiplier).ToString();
                if (showFilenames)
                    output += ($"{item.Partnumber}\t{item.Name}\t{item.Family}\t{formattedPrice}\t{formattedPoints}\t{item.FileName}\n");
                else
                    output += ($"{item.Partnumber}\t{item.Name}\t{item.Family}\t{formattedPrice}\t{formattedPoints}\n");
            }

            // Replaces the clipboard text with the swings report.
            Clipboard.SetData(DataFormats.Text, output);
            Speech.Say("Swings added to clipboard", 2);
        }

        /// <summary>
        /// Follows the same steps over SiteFurnishingsFamilyNames, with points from
        /// SiteFurnishings_Multiplier.
        /// </summary>
        public static void SiteFurnishingsList(MainWindow mw, bool showAll, bool showFilenames)
        {
            List<String> SiteFurnishings = ComponentDataDictionary.Instance.SiteFurnishingsFamilyNames.ToList();
            List<String> DisqualifiedFamiliesFromPoints = ComponentDataDictionary.Instance.DisqualifiedFamiliesFromPoints;
            List<String> DisqualifiedItemsFromPoints = ComponentDataDictionary.Instance.DisqualifiedItemsFromPoints;

            if (!showAll)
            {
                // Remove the families you want to disclude from the Points Show
                foreach (string item in DisqualifiedFamiliesFromPoints)
                {
                    if (SiteFurnishings.Contains(item))
                        SiteFurnishings.Remove(item);
                }
            }

            //  Go Backwards compatible to Components
            List<ComponentData> SiteFurnishingsList = new List<ComponentData>();
            if (!showAll)
            {
                // Remove the families you want to disclude from the Points Show
                foreach (var component in ComponentDataDictionary.Instance.GetComponentsForFamily(SiteFurnishings))
                {
                    // The same four tests decide which site furnishings are listed.
                    if (!DisqualifiedItemsFromPoints.Contains(component.FileName) && !DisqualifiedFamiliesFromPoints.Contains(component.Family) && component.Obsolete.ToUpper() != "TRUE" && Utilities.Utilities.GetPriceForPart(mw, component.Partnumber) != 99999.00)
                    {
                        SiteFurnishingsList.Add(component);
                    }
                }
            }
            else
            {
                // With showAll every site furnishing is listed, including obsolete and
                // disqualified ones.
                SiteFurnishingsList = ComponentDataDictionary.Instance.GetComponentsForFamily(SiteFurnishings);

            }

            var sortedSiteFurnishingsList = SiteFurnishingsList.OrderBy(comp => comp.Family);

            string output = ($"Part Number\tName\tFamily\tRetail Price\tPoints\n");

            if (showFilenames)
                output = ($"Part Number\tName\tFamily\tRetail Price\tPoints\tFilename\n");

            foreach (ComponentData item in sortedSiteFurnishingsList)
            {
                double retailPrice = Utilities.Utilities.GetPriceForPart(mw, item.Partnumber);
                string formattedPrice = Numbers.ConvertToCurrencyText(retailPrice);
                // With a multiplier of 3, a price of 10.10 gives 30.3, shown as 31 points.
                string formattedPoints = Math.Ceiling(retailPrice * PDU.Instance.SiteFurnishings_Multiplier).ToString();
                if (showFilenames)
                    output += ($"{item.Partnumber}\t{item.Name}\t{item.Family}\t{formattedPrice}\t{formattedPoints}\t{item.FileName}\n");
                else
                    output += ($"{item.Partnumber}\t{item.Name}\t{item.Family}\t{formattedPrice}\t{formattedPoints}\n");
            }

            // Replaces the clipboard text with the site furnishings report before the spoken
            // confirmation.
            Clipboard.SetData(DataFormats.Text, output);
            Speech.Say("Site Furnishings added to clipboard", 2);
        }
    }
}
