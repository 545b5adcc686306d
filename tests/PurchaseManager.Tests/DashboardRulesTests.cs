using System;
using System.Collections.Generic;
using System.IO;
using PurchaseManager.DataStructures;
using PurchaseManager.UI;
using Xunit;

namespace PurchaseManager.Tests
{
    // Rules that the dashboards rest on, taken where they run without a window.
    public class DashboardRulesTests
    {
        const string Purchasing = "PurchaseManager.UI.PurchasingDashboard";

        static string WriteCsv(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "pm-po-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(path, lines);
            return path;
        }

        // The PO check of the purchasing dashboard, joined as AutoCheckLineItemStack joins
        // it: the header file gives each purchase its PO (a PO row may name several purchases,
        // "|" between them), the line file gives that PO's lines, and these are written out as the
        // check shows them. A purchase that no PO names has no entry, which the check reports as
        // "No data found".
        [Fact]
        public void PoCheckFindsAPurchasesLinesThroughItsPo()
        {
            string header = WriteCsv("PurchId,Reference", "PO100,P1234", "PO101,P2000|P2001");
            string lines = WriteCsv("Modified,Item,Qty,Color,DeliveryDate,LineStatus,Vendor,PO,Warehouse,ConfirmedDeliveryDate",
                "3/1/2026,ABC123,4,Red,4/1/2026,Open order,V1,PO100,W1,",
                "3/1/2026,XYZ1234567,2,,,Open order,V1,PO100,W2,4/15/2026",
                "3/1/2026,QQQ1,1,Blue,,Open order,V1,PO101,W1,");

            var byPO = (Dictionary<string, List<string>>)WindowCode.Run(Purchasing, "GetPOHeaderFileData", header, "POHeaderData.csv");
            var poOfPurchase = (Dictionary<string, string>)WindowCode.Run(Purchasing, "GetPurchaseIDPOFromDictionary", byPO);
            var linesOfPO = (Dictionary<string, List<POLineData>>)WindowCode.Run(Purchasing, "GetPOLineData", lines, "POLineData.csv");
            string output = (string)WindowCode.Run(Purchasing, "GenerateOutputString", new PurchasingDashData { PurchaseID = "P1234" }, linesOfPO[poOfPurchase["P1234"]]);

            Assert.Equal("PO100", poOfPurchase["P1234"]);
            Assert.Equal("PO101", poOfPurchase["P2001"]);
            Assert.False(poOfPurchase.ContainsKey("P9999"));
            Assert.Equal("ABC123 \t\t(4) Red [W1]\nDelivery Date: 4/1/2026\n\n"
                       + "XYZ1234567 \t(2) N/A [W2]\nConfirmed Delivery Date: 4/15/2026\n\n", output);
        }

        // A line row that does not split into ten fields (a value holding a comma) is
        // skipped without stopping the read, and canceled lines are left out, so a PO whose lines
        // are all canceled has no lines to show.
        [Fact]
        public void PoLinesSkipMalformedAndCanceledRows()
        {
            string lines = WriteCsv("Modified,Item,Qty,Color,DeliveryDate,LineStatus,Vendor,PO,Warehouse,ConfirmedDeliveryDate",
                "3/1/2026,ABC123,4,Red, Blue,,Open order,V1,PO100,W1,",
                "3/1/2026,DEF456,1,Red,,Open order,V1,PO100,W1,",
                "3/1/2026,GHI789,1,Red,,Canceled,V1,PO200,W1,");

            var linesOfPO = (Dictionary<string, List<POLineData>>)WindowCode.Run(Purchasing, "GetPOLineData", lines, "POLineData.csv");

            Assert.Equal("DEF456", Assert.Single(linesOfPO["PO100"]).ItemNumber);
            Assert.False(linesOfPO.ContainsKey("PO200"));
        }
    }
}
