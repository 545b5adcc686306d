using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using PdfSharp.Pdf;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using Xunit;

namespace PurchaseManager.Tests
{
    // The documents the program writes without a server, and the data layer's rule that runs without one. The public
    // PDF makers need the launcher window and a save dialog, so the pages are made by the program's own page
    // builders, as those makers call them. Where the SQL server's clock is asked for, the program's own fallback
    // (no time) is taken. Freight- and part-request first pages need the launcher's user, part-request and parts
    // rows its parts catalogue, design-services detail pages a WPF image: none of those is made here.
    public class DocumentTests
    {
        static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;

        static string TempPath(string name)
        {
            var dir = Path.Combine(Path.GetTempPath(), "pm-docs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        // The logo the program reads from its support folder: a 1x1 BMP at 72 dpi.
        static string Logo()
        {
            var bmp = new byte[58];
            bmp[0] = (byte)'B'; bmp[1] = (byte)'M';
            BitConverter.GetBytes(58).CopyTo(bmp, 2);
            BitConverter.GetBytes(54).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(1).CopyTo(bmp, 18);
            BitConverter.GetBytes(1).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
            BitConverter.GetBytes(4).CopyTo(bmp, 34);
            BitConverter.GetBytes(2835).CopyTo(bmp, 38);
            BitConverter.GetBytes(2835).CopyTo(bmp, 42);
            var path = TempPath("logo.bmp");
            File.WriteAllBytes(path, bmp);
            return path;
        }

        // A design tab as the KCD reader fills it. Its constructor makes a WPF Image, which can't be made here,
        // so the tab is made without it and given every field the freight pages read.
        static DesignTabInformation Tab(string productType, string number)
        {
            var tab = (DesignTabInformation)RuntimeHelpers.GetUninitializedObject(typeof(DesignTabInformation));
            tab.ProductType = productType;
            tab.StructureNumber = number;
            tab.AgeRange = "5-12";
            tab.PostMaterial = string.Empty;
            tab.ColorScheme = "Natural";
            tab.Qty = "3";
            tab.SystemType = "Round-5";
            tab.MountingType = "In_Ground";
            tab.UseZone = "Standard";
            return tab;
        }

        static FreightQuoteRecordExt Quote(params DesignTabInformation[] tabs)
        {
            return new FreightQuoteRecordExt { FQNumber = "FQ-1001", ProjectName = "Maple Park", DesignTabInfoList = tabs.ToList() };
        }

        static List<PdfPage> FreightDetails(PdfDocument document, FreightQuoteRecordExt quote)
        {
            TestFonts.Use();
            typeof(PDFFunctions).GetField("_LogoPath", Private).SetValue(null, Logo());
            return (List<PdfPage>)typeof(PDFFunctions).GetMethod("CreateLegacyFRDetails", Private).Invoke(null, new object[] { document, quote });
        }

        [Fact]
        public void FreightQuoteDetailPageShowsEachDesignTab()
        {
            var document = new PdfDocument();
            FreightDetails(document, Quote(Tab("Structure", "S-101"), Tab("Site_Furnishings", "B-200")));
            var path = TempPath("FreightQuote.pdf");
            document.Save(path);

            string text = PdfText.Read(path);
            Assert.Contains("S-101", text);
            Assert.Contains("Steel", text);      // an empty post material prints as Steel
            Assert.Contains("Natural", text);
            Assert.Contains("B-200", text);
            Assert.Contains("Round-5", text);
            Assert.Contains("Maple Park - Page 2 of 2", text);
        }

        [Fact]
        public void FreightQuoteFirstPageCountsItsDetailPages()
        {
            var quote = Quote(Enumerable.Range(1, 8).Select(i => Tab("Structure", "S-" + i)).ToArray());
            var pages = FreightDetails(new PdfDocument(), quote);

            Assert.Equal(2, pages.Count);
            int total = (int)typeof(PDFFunctions).GetMethod("GetLegacyTotalPagesForFR", Private).Invoke(null, new object[] { 7, quote, 0d });
            Assert.Equal(pages.Count + 1, total);
        }

        static PurchasesExt Purchase(string projectNumber)
        {
            return new PurchasesExt
            {
                PurchaseID = "P2041",
                Date = "3/4/2026",
                ProjectName = "Maple Park",
                ProjectNumber = projectNumber,
                PurchaseDPTotal = 10000,
                FreightEstimate = 500,
                FreightFinal = 750,
                Detail = Enumerable.Range(1, 8).Select(i => new PurchasesDetailExt { PartNumber = "S-" + i }).ToList()
            };
        }

        // Page 1 of the submittal (or backorder) confirmation, as CreateLegacySubmittalConfirmationPDF makes it
        // before its save dialog. (The server's clock can't be had here; the purchase's own date is printed.)
        static string SubmittalFirstPage(PurchasesExt purchase)
        {
            TestFonts.Use();
            typeof(PDFFunctions).GetField("_LogoPath", Private).SetValue(null, Logo());
            var document = new PdfDocument();
            typeof(PDFFunctions).GetMethod("CreateLegacySubmittalConfirmation_Pg1", Private).Invoke(null, new object[] { document, purchase, true });
            var path = TempPath("SubmittalConfirmation.pdf");
            document.Save(path);
            return PdfText.Read(path);
        }

        [Fact]
        public void SubmittalConfirmationFirstPageShowsThePurchaseAndItsTotal()
        {
            string text = SubmittalFirstPage(Purchase("J-77"));

            Assert.Contains("P2041", text);
            Assert.Contains("3/4/2026", text);
            Assert.Contains("Total Distributor Price w/ Freight", text);
            Assert.Contains("$10,750.00", text);              // the final freight, not the estimate, is added
            Assert.Contains("Maple Park - Page 1 of 3", text); // eight design tabs, seven a detail page
        }

        [Fact]
        public void BackorderConfirmationFirstPageShowsNoPrices()
        {
            string text = SubmittalFirstPage(Purchase("J-77 [B/O]"));

            Assert.Contains("Maple Park - Page 1 of 3", text);
            Assert.DoesNotContain("Total Distributor Price", text);
            Assert.DoesNotContain("$10,750.00", text);
        }

        // The data layer formats table names into [dbo].[{0}]: a closing bracket in a name is doubled so that it
        // can't end the quoting. (Its other rules need the SQL server.)
        [Fact]
        public void TableNameStaysInsideItsBrackets()
        {
            var escape = typeof(GALMELIN_Operations).GetMethod("EscapeTableName", Private);
            Assert.Equal("Promo]];DROP TABLE Purchases--", escape.Invoke(null, new object[] { "Promo];DROP TABLE Purchases--" }));
        }

        // The purchase editor saves a KCD file with AES.EncryptFile; every KCD reader opens it with
        // AES.DecryptKCDToMemory.
        [Fact]
        public void EncryptedKcdFileReadsBackAsItsXml()
        {
            var plain = TempPath("design.xml");
            File.WriteAllText(plain, "<KCD><DesignTab Name=\"Tab 1\" StructureNumber=\"S-101\" /></KCD>");
            var kcd = TempPath("design.kcd");

            Assert.True(AES.EncryptFile(plain, kcd, "PMTest01"));
            Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(kcd));

            XDocument xdoc = AES.DecryptKCDToMemory(kcd, "PMTest01");
            Assert.Equal("S-101", xdoc.Root.Element("DesignTab").Attribute("StructureNumber").Value);
        }

        // The local search lists a plain KCD file when any one of its design tabs meets the criteria set.
        [Fact]
        public void LocalSearchListsOnlyKcdFilesWithATabMeetingTheCriteria()
        {
            static FileInfo Kcd(string name, params string[] ageRanges)
            {
                var path = TempPath(name);
                new XDocument(new XElement("KCDFile", new XElement("ProjectProperties"),
                    ageRanges.Select(a => new XElement("DesignTab", new XElement("StructureProperties", new XAttribute("AgeRange", a))))))
                    .Save(path);
                return new FileInfo(path);
            }
            const string Window = "PurchaseManager.UI.LocalSearchWindow";
            SearchInformation.Instance.AgeRange = "Age5_12";
            try
            {
                Assert.False((bool)WindowCode.Run(Window, "FindMatches", Kcd("Toddler.kcd", "Age2_5")));
                Assert.True((bool)WindowCode.Run(Window, "FindMatches", Kcd("Mixed.kcd", "Age5_12", "Age2_5")));
            }
            finally
            {
                SearchInformation.Instance.AgeRange = "Any";
            }
        }
    }
}
