using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Forms;
using Xunit;

namespace PurchaseManager.Tests
{
    // The rules that the purchase editor, the dashboards and the freight windows rest on, where they
    // run without a window: points, freight quotes and ship dates. (A type derived from a WPF Visual,
    // i.e. every window, can't even be loaded here: PresentationCore's module initializer loads a
    // Windows-only C++ module.)
    public class PurchaseRulesTests
    {
        #region Points

        [Fact]
        public void PointsAreFiftyForEveryFullFiveThousandFromTenThousand()
        {
            Assert.Equal(0, Utilities.Utilities.GetPointFromAmount(9999.99));
            Assert.Equal(100, Utilities.Utilities.GetPointFromAmount(10000));
            Assert.Equal(100, Utilities.Utilities.GetPointFromAmount(14999.99));
            Assert.Equal(150, Utilities.Utilities.GetPointFromAmount(15000));
        }

        #endregion

        #region Freight quote

        // The freight tables as FreightQuote consolidates them from the server: group "EAST" serves
        // ABC in NY and NJ, group "WEST" serves ABC everywhere else and account 9001 anywhere.
        static Dictionary<string, FreightData> FreightTables()
        {
            FreightData east = new FreightData() { GroupName = "EAST" };
            east.Rows.Add(new FreightGroupData() { FreightGroup = "EAST", Min = 0, Max = 4999.99, FreightQuote = "$250.00" });
            east.Rows.Add(new FreightGroupData() { FreightGroup = "EAST", Min = 5000, Max = 19999.99, FreightQuote = "Manual" });
            east.Rows.Add(new FreightGroupData() { FreightGroup = "EAST", Min = 5000, Max = 19999.99, FreightQuote = "0.07" });
            east.Rows.Add(new FreightGroupData() { FreightGroup = "EAST", Min = 20000, Max = 99999, FreightQuote = "Manual" });
            east.Distributors.Add("ABC", new FreightRepData() { FreightGroup = "EAST", Abbrev = "ABC", AccountNum = "1001", Territories = "ny, NJ" });

            FreightData west = new FreightData() { GroupName = "WEST" };
            west.Rows.Add(new FreightGroupData() { FreightGroup = "WEST", Min = 0, Max = 99999, FreightQuote = "$400.00" });
            west.Distributors.Add("ABC", new FreightRepData() { FreightGroup = "WEST", Abbrev = "ABC", AccountNum = "1001", Territories = "CA" });
            west.Distributors.Add("XYZ", new FreightRepData() { FreightGroup = "WEST", Abbrev = "XYZ", AccountNum = "9001", Territories = "" });

            return new Dictionary<string, FreightData>() { { "EAST", east }, { "WEST", west } };
        }

        static FreightQuote Quote(double orderAmount, double subtractAmount, double addAmount, double moundsTotal, string abbrev, string accountNum, string territory)
        {
            // The constructor reads the tables from the server; the calculation is given them here.
            FreightQuote quote = (FreightQuote)RuntimeHelpers.GetUninitializedObject(typeof(FreightQuote));
            quote.Result = "Call";
            quote.Group = string.Empty;
            quote.Amount = "---";
            typeof(FreightQuote).GetMethod("Calculate", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(quote, new object[] { FreightTables(), orderAmount, subtractAmount, addAmount, moundsTotal, abbrev, accountNum, territory });
            return quote;
        }

        [Fact]
        public void FlatRateOfTheDistributorsTerritoryGroupPlusOverrides()
        {
            // 5,600 less 1,000 of items with their own freight falls in the $250 row; +35 of overrides.
            FreightQuote quote = Quote(5600, 1000, 35, 0, "abc", string.Empty, "nj");
            Assert.Equal("EAST", quote.Group);
            Assert.Equal(4600, quote.RetailTotal);
            Assert.Equal("$250.00", quote.Amount);
            Assert.Equal("$285.00", quote.Result);
        }

        [Fact]
        public void MultiplierRoundsUpToTheHundredAndAccountNumberFindsTheGroup()
        {
            // By account number when no abbreviation is given; a distributor with no territories
            // holds every one. 12,345 x 0.07 = 864.15, rounded up to $900.
            FreightQuote byAccount = Quote(12345, 0, 0, 0, string.Empty, "9001", "TX");
            Assert.Equal("WEST", byAccount.Group);
            Assert.Equal("$400.00", byAccount.Result);

            FreightQuote multiplied = Quote(12345, 0, 0, 0, "ABC", string.Empty, "NY");
            Assert.Equal(864.15, Convert.ToDouble(multiplied.Amount), 6);
            Assert.Equal("$900.00", multiplied.Result);
        }

        [Fact]
        public void OrdersThatMustBeQuotedByHandGiveCall()
        {
            Assert.Equal("Call", Quote(3000, 0, 0, 500, "ABC", string.Empty, "NY").Result);     // mounds
            Assert.Equal("Call", Quote(25000, 0, 0, 0, "ABC", string.Empty, "NY").Result);      // only a Manual row
            Assert.Equal("Call", Quote(3000, 3000, 0, 0, "ABC", string.Empty, "NY").Result);    // nothing left to ship
            Assert.Equal("Call", Quote(3000, 0, 0, 0, "QQQ", "9001", "TX").Result);             // the abbreviation rules out the account
            FreightQuote outside = Quote(3000, 0, 0, 0, "ABC", string.Empty, "FL");            // no group holds FL
            Assert.Equal(string.Empty, outside.Group);
            Assert.Equal("Call", outside.Result);
        }

        #endregion

        #region Ship dates

        [Fact]
        public void ShipDateGapIsCountedInWholeDaysWithoutMilliseconds()
        {
            // Accepting freight (dashboard, pending freight approval) moves the estimated ship date
            // by the gap between the order and its old ship date.
            var ordered = new DateTime(2024, 3, 1, 10, 0, 0, 900);
            Assert.Equal(14, Utilities.Utilities.GetDateDiff(ordered, new DateTime(2024, 3, 15, 10, 0, 0, 100)));
            Assert.Equal(13, Utilities.Utilities.GetDateDiff(ordered, new DateTime(2024, 3, 15, 9, 59, 59)));
        }

        #endregion
    }
}
