using System;
using System.Collections.Generic;

namespace PurchaseManager.UI.Forms
{
    using PurchaseManager.DataStructures;
    using PurchaseManager.Utilities;

    /// <summary>
    /// The freight quoted for an order amount by the freight tables that FreightCalculator edits:
    /// the distributor (abbreviation, else account number) and territory pick the freight group,
    /// and the group's row holding the amount gives a flat rate ("$...") or a multiplier (rounded
    /// up to the nearest $100). Result is "Call" when no quote can be given.
    /// </summary>
    public class FreightQuote
    {
        private string _FreightDataTableName = "FreightData";
        private string _FreightGroupDataTableName = "FreightGroupData";
        private string _FreightRepDataTableName = "FreightRepData";

        /// <summary>
        /// The quoted freight as currency text, or "Call".
        /// </summary>
        public string Result { get; set; } = "Call";

        /// <summary>
        /// The freight group the distributor and territory fall in; empty when none.
        /// </summary>
        public string Group { get; set; } = string.Empty;

        /// <summary>
        /// The freight before rounding (a number), the flat rate ("$..."), or "---" when none.
        /// </summary>
        public string Amount { get; set; } = "---";

        /// <summary>
        /// The order amount the quote is based on: the order amount less the prices of the items
        /// with freight overrides.
        /// </summary>
        public double RetailTotal { get; set; } = 0;

        public FreightQuote(MainWindow mw, double orderAmount, double subtractAmount, double addAmount, double moundsTotal, string abbrev, string accountNum, string territory)
        {
            Dictionary<string, FreightData> freightData = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName);
            while (freightData == null)
            {
                Utilities.ThreadDelay();
                freightData = GALMELIN_Quavivan.GetFreightData(_FreightDataTableName);
            }

            Dictionary<string, List<FreightGroupData>> freightGroupData = GALMELIN_Quavivan.GetFreightGroupData(_FreightGroupDataTableName);
            while (freightGroupData == null)
            {
                Utilities.ThreadDelay();
                freightGroupData = GALMELIN_Quavivan.GetFreightGroupData(_FreightGroupDataTableName);
            }

            Dictionary<string, Dictionary<string, FreightRepData>> freightRepData = GALMELIN_Quavivan.GetFreightRepData(_FreightRepDataTableName);
            while (freightRepData == null)
            {
                Utilities.ThreadDelay();
                freightRepData = GALMELIN_Quavivan.GetFreightRepData(_FreightRepDataTableName);
            }

            // Consolidate the data.
            foreach (var fg in freightGroupData)
            {
                if (freightData.ContainsKey(fg.Key))
                    freightData[fg.Key].Rows = fg.Value;
            }
            foreach (var fs in freightRepData)
            {
                if (freightData.ContainsKey(fs.Key))
                    freightData[fs.Key].Distributors = fs.Value;
            }

            Calculate(freightData, orderAmount, subtractAmount, addAmount, moundsTotal, abbrev ?? string.Empty, accountNum ?? string.Empty, territory ?? string.Empty);
        }

        private void Calculate(Dictionary<string, FreightData> freightData, double orderAmount, double subtractAmount, double addAmount, double moundsTotal, string abbrev, string accountNum, string territory)
        {
            RetailTotal = orderAmount - subtractAmount;

            // The abbreviation takes priority; the account number is used only without one.
            if (abbrev != string.Empty) Group = GetGroup(freightData, abbrev, false, territory);
            else if (accountNum != string.Empty) Group = GetGroup(freightData, accountNum, true, territory);

            // Orders with mounds are always quoted by hand.
            if (moundsTotal > 0 || RetailTotal <= 0 || Group == string.Empty || !freightData.ContainsKey(Group))
                return;

            string freight = "Manual";
            foreach (FreightGroupData row in freightData[Group].Rows)
            {
                if (RetailTotal >= row.Min && RetailTotal <= row.Max && row.FreightQuote.ToUpper() != "MANUAL")
                {
                    freight = row.FreightQuote;
                    break;
                }
            }

            if (freight.Contains("$"))
            {
                // Flat rate
                Amount = freight;
                Result = (StringUtilities.GetDoubleFromCurrency(freight) + addAmount).FormatCurrency();
            }
            else if (freight.Contains("."))
            {
                // A decimal is meant for multiplication.
                double calcresult = RetailTotal * Convert.ToDouble(freight);
                Amount = calcresult.ToString();
                Result = (Utilities.RoundtoNearestHundred(calcresult) + addAmount).FormatCurrency();
            }
        }

        /// <summary>
        /// The group of the first distributor whose abbreviation (or account number) matches and
        /// whose territories hold the territory; a distributor with no territories holds every
        /// territory.
        /// </summary>
        private string GetGroup(Dictionary<string, FreightData> freightData, string key, bool byAccountNum, string territory)
        {
            foreach (var group in freightData)
            {
                foreach (FreightRepData rep in group.Value.Distributors.Values)
                {
                    string repKey = byAccountNum ? rep.AccountNum : rep.Abbrev;
                    if (repKey.ToUpper() != key.ToUpper())
                        continue;

                    if (territory == string.Empty || rep.TerritoryList.Count == 0 || rep.TerritoryList.Contains(territory.ToUpper()))
                        return group.Key;
                }
            }
            return string.Empty;
        }
    }
}
