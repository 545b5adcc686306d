/*
 * Builds a tab-separated table of non-obsolete components, ordered by family, and places it on the
 * clipboard as text. Prices come from GetPriceForPart, which reads the shared ComponentPricing
 * price table, and per-part discounts come from the shared discount table. Parts without a usable
 * price are left out. One flag chooses the column layout for both the header and the rows, so the
 * optional filename column lines up.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;

namespace PurchaseManager.UI.Reports
{
    public class ComponentDataReports
    {
        /// <summary>
        /// Generates and puts an easily importable ascii string that contains the component data information on the clipboard.
        /// </summary>
        public void ComponentDataListToClipbrd()
        {
            // Change if you need a filename added.
            bool includeFilename = true;
            // A multiplier applied to every retail price; at 1 the price passes through unchanged.
            double includeAllClientsDiscount = 1;

            List<DataStructures.ComponentData> tmpCompDataList = new List<DataStructures.ComponentData>(DataStructures.ComponentDataDictionary.Instance.Values);

            var orderedComponentDataList = from comp in tmpCompDataList
                                           where comp.Obsolete == "No"
                                           orderby comp.Family
                                           select comp;

            string clipboardStr;
            // The header is replaced when includeFilename is set, so its columns match the
            // eight-field rows written below.
            clipboardStr = string.Format("Part Number\tName\tFamily\tRetail Price\tDiscount\tDiscounted Price\tAttachments\n");
            if (includeFilename)
                clipboardStr = string.Format("Part Number\tName\tFamily\tRetail Price\tDiscount\tDiscounted Price\tFilename\tAttachments\n");

            foreach (DataStructures.ComponentData compData in orderedComponentDataList)
            {
                double price = GetPriceForPart(compData.Partnumber);
                // Skips parts that GetPriceForPart marks as unpriced: it returns 0 for TOOL- and
                // BERM- part numbers and 99999 when the part has no entry in the price table.
                if (price == 0 || price == 99999)
                    continue;

                double netPrice = price * includeAllClientsDiscount;
                string retailPriceText = StringHelper.Numbers.ConvertToCurrencyText(netPrice);

                double discountVal = DataStructures.ComponentPricing.ComponentDiscounts.ContainsKey(compData.Partnumber) ?
                    DataStructures.ComponentPricing.ComponentDiscounts[compData.Partnumber] : 0;
                string discountTxt = (discountVal != 0 ? string.Format("{0}%", discountVal) : "---");
                // A missing discount counts as 0, so the discounted price equals the net price.
                // For example, a net price of 200 with a discount of 15 gives 200 - 200 * 0.15 =
                // 170 and the text 15%.
                double totalPrice = netPrice - netPrice * (discountVal / 100);
                string discountedPriceText = StringHelper.Numbers.ConvertToCurrencyText(totalPrice);

                // The last column prints True or False. It is True when the part has allowed
                // attachments or a non-empty attachment filename.
                if (includeFilename)
                    clipboardStr += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\n",
                        compData.Partnumber, compData.Name, compData.Family, retailPriceText, discountTxt, discountedPriceText, compData.FileName, compData.AllowedAttachments.Count > 0 || compData.AttachmentFilename != string.Empty);
                else
                    clipboardStr += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\n",
                        compData.Partnumber, compData.Name, compData.Family, retailPriceText, discountTxt, discountedPriceText, compData.AllowedAttachments.Count > 0 || compData.AttachmentFilename != string.Empty);
            }
            Clipboard.SetData(DataFormats.Text, clipboardStr);
        }

        /// <summary>
        /// Returns 0 for TOOL- and BERM- part numbers, the table price when one exists, and 99999
        /// otherwise. An exception, such as the one a null part number raises, is written to the
        /// console and also yields 99999.
        /// </summary>
        public static double GetPriceForPart(string partnumber)
        {
            double computedPrice = 99999;
            try
            {
                if (partnumber.Contains("TOOL-") || partnumber.Contains("BERM-"))
                    return 0;

                if (PurchaseManager.DataStructures.ComponentPricing.ComponentPrices.ContainsKey(partnumber))
                    computedPrice = PurchaseManager.DataStructures.ComponentPricing.ComponentPrices[partnumber];
            }
            catch (Exception ex) { Console.WriteLine(string.Format("GetPriceForPart (Part Number) Error: {0}", ex.Message)); }
            return computedPrice;
        }
    }
}
