using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MimeKit;
using PdfSharp.Pdf;
using PurchaseManager.DataStructures;
using PlayDesignerData.COLOR;
using PurchaseManager.Utilities;
using Xunit;

namespace PurchaseManager.Tests
{
    // Rules that the windows of the design-services, distributor, mail and report jobs rest on, taken
    // where they run without a window.
    public class WindowRulesTests
    {
        const string Timer = "PurchaseManager.UI.Forms.TimerWindow";
        const string Quotes = "PurchaseManager.UI.Forms.QuotesReportWindow";

        static object CallPrivateStatic(Type owner, string name, params object[] args)
        {
            return owner.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
        }

        // A 1x1 PNG stands in for the company logo that the PDFs draw in their heading.
        static string BlankLogo()
        {
            string path = Path.Combine(Path.GetTempPath(), "pm-logo-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            return path;
        }

        // The first page of the design-services request PDF, made as CreateLegacyDCPDF makes it
        // before its save dialog, for a proposal with one manual structure as
        // CreateDesignServiceOutputPDF fills it. (The structure pages need DesignTabInformation, whose
        // WPF image cannot be made here.)
        [Fact]
        public void DesignServiceRequestPdfHeadsTheRequestAndCountsItsStructurePage()
        {
            TestFonts.Use();
            typeof(PDFFunctions).GetField("_LogoPath", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, BlankLogo());
            var proposal = new ProposalExt
            {
                PurchaseID = "P1234",
                ProjectName = "Riverside Park",
                Date = "3/4/2026",
                DesignService = "Graphics Request",
                Phase = "2",
                Detail = new List<PurchasesDetailExt>
                {
                    new PurchasesDetailExt
                    {
                        PartNumber = "Structure 1",
                        Description = "Tower Deck",
                        ProductType = "Structure",
                        CustomItemsList = new List<string> { "System Type|Quad Post", "Surfacing Type|Wood Fiber", "Surfacing Depth|12" }
                    }
                }
            };

            var document = new PdfDocument();
            CallPrivateStatic(typeof(PDFFunctions), "CreateLegacyDC_Pg1", document, proposal, true);
            string path = Path.Combine(Path.GetTempPath(), "pm-dc-" + Guid.NewGuid().ToString("N") + ".pdf");
            document.Save(path);
            string text = PdfText.Read(path);

            Assert.Contains("P1234", text);
            Assert.Contains("3/4/2026", text);
            Assert.Contains("Bid Submission Date ---", text);
            Assert.Contains("Option [N/A] / Phase [2]", text);
            Assert.Contains("Riverside Park - Page 1 of 2", text);
        }

        // Files attached to one design-services request stay with that request.
        [Fact]
        public void AttachedFilesBelongToTheirOwnRequest()
        {
            var first = new DesignServicesData();
            var second = new DesignServicesData();
            first.AttachedFiles.Add("site.pdf", new FileAttachmentInfoExt());
            first.KCDFiles.Add("play.kcd", new FileAttachmentInfoExt());

            Assert.Empty(second.AttachedFiles);
            Assert.Empty(second.KCDFiles);
        }

        // The time total of a proposal in the timer window is the sum of its entries, written
        // out in hours, minutes and seconds.
        [Fact]
        public void ProposalTimeTotalIsTheSumOfItsEntriesWrittenOut()
        {
            var entries = new Dictionary<int, ProposalsTimeData>
            {
                { 1, new ProposalsTimeData { TimeSeconds = 3000 } },
                { 2, new ProposalsTimeData { TimeSeconds = 725 } }
            };
            double total = (double)WindowCode.Run(Timer, "GetTotalSecondsFromProposalTimeData", entries);

            Assert.Equal(3725, total);
            Assert.Equal("1 hour, 2 minutes, 5 seconds", WindowCode.Run(Timer, "GetFormattedProjectTime", total));
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(1, "1 second")]
        [InlineData(125, "2 minutes, 5 seconds")]
        public void ProposalTimeUnderAnHourIsWrittenInMinutesAndSeconds(double seconds, string expected)
        {
            Assert.Equal(expected, WindowCode.Run(Timer, "GetFormattedProjectTime", seconds));
        }

        // The price quote's page count, with the window's 23 lines on the first page and 34
        // on each later one.
        [Theory]
        [InlineData(23, 1)]
        [InlineData(24, 2)]
        [InlineData(57, 2)]
        [InlineData(58, 3)]
        public void PriceQuotePagesHold23LinesThen34(int lines, int pages)
        {
            var order = new Order();
            for (int i = 0; i < lines; i++)
                order.OrderDetails[i.ToString()] = new OrderDetail();

            Assert.Equal(pages, WindowCode.Run(Quotes, "GetTotalPagesForPQ", order, 23, 34));
        }

        // The distributor of a quote is found by its company name in any letter case, or
        // guessed from part of its abbreviation; no match gives an empty distributor, not null.
        [Fact]
        public void DistributorIsFoundByCompanyNameOrGuessedFromItsAbbreviation()
        {
            var distributors = new Dictionary<string, Distributor>
            {
                { "A", new Distributor { CompanyName = "Acme Play", RepAbbrev = "ACMP" } },
                { "B", new Distributor { CompanyName = "Blue Sky Recreation", RepAbbrev = "BSR" } }
            };

            var byName = (Distributor)WindowCode.Run(Quotes, "GetDistributorFromCompanyName", "BLUE SKY recreation", distributors);
            var byAbbrev = (Distributor)WindowCode.Run(Quotes, "GuessDistributorFromCompanyAbbrev", "cmp", distributors);
            var none = (Distributor)WindowCode.Run(Quotes, "GetDistributorFromCompanyName", "Nobody", distributors);

            Assert.Equal("BSR", byName.RepAbbrev);
            Assert.Equal("Acme Play", byAbbrev.CompanyName);
            Assert.NotNull(none);
            Assert.Equal(string.Empty, none.CompanyName);
        }

        // A promo code is imported from a KCD that the purchase window saved encrypted; the
        // promo window's reader gives back the document that was written (the salt here is the test's
        // own).
        [Fact]
        public void PromoImportReadsAnEncryptedKcdBack()
        {
            string plain = Path.Combine(Path.GetTempPath(), "pm-promo-" + Guid.NewGuid().ToString("N") + ".xml");
            string kcd = Path.ChangeExtension(plain, ".kcd");
            new XDocument(new XElement("KCDFile",
                new XElement("ProjectProperties", new XAttribute("ProjectName", "Riverside Park")))).Save(plain);

            Assert.True(AES.EncryptFile(plain, kcd, "TestSalt"));
            var read = (XDocument)WindowCode.Run("PurchaseManager.UI.Forms.ManagePromoCodes2", "DecryptKCDToMemory", kcd, "TestSalt");

            Assert.Equal("Riverside Park", read.Root.Element("ProjectProperties").Attribute("ProjectName").Value);
        }

        // The colour report names each mesh of a component by the first colourable item (in
        // the colour file's order) whose prefix begins the mesh name; a mesh of none gives null.
        [Fact]
        public void ColorReportFindsTheColourablePrefixOfAMesh()
        {
            List<ColorableItem> read = ColorManager.Instance.ColorableItemsList;
            ColorManager.Instance.ColorableItemsList = new List<ColorableItem>
            {
                new ColorableItem { Name = "Deck", Prefix = "DK" },
                new ColorableItem { Name = "Deck Trim", Prefix = "DKT" },
                new ColorableItem { Name = "Post", Prefix = "PST" }
            };
            const string Report = "PurchaseManager.UI.Reports.ColorReportWindow";
            try
            {
                Assert.Equal("DK", WindowCode.Run(Report, "GetPrefixFromMeshName", "DKT_Rail_01"));
                Assert.Equal("PST", WindowCode.Run(Report, "GetPrefixFromMeshName", "PST_Cap"));
                Assert.Null(WindowCode.Run(Report, "GetPrefixFromMeshName", "pst_cap"));
            }
            finally
            {
                ColorManager.Instance.ColorableItemsList = read;
            }
        }

        // The message that EmailComposer.Send hands to SMTP: sender, recipients, copies,
        // subject, body and attachments; rows left without an address are dropped.
        [Fact]
        public void MailMessageCarriesRecipientsCopiesBodyAndAttachments()
        {
            var data = new EmailData
            {
                FromList = new List<(string Name, string Email)> { ("Quavivan Systems", "noreply@example.com") },
                ToList = new List<(string Name, string Email)> { ("Ann Lee", "ann@example.com"), ("No Address", "") },
                CCList = new List<(string Name, string Email)> { ("Bob Ray", "bob@example.com") },
                BCCList = new List<(string Name, string Email)> { ("Cy Ode", "cy@example.com") },
                Subject = "Adj. Ship Date Updated",
                Message = "The new date is 5/1/2026."
            };
            var attachments = new List<AttachmentData> { new AttachmentData { Filename = "quote.pdf", ByteArray = new byte[] { 1, 2, 3 } } };

            MimeMessage message = MailKitFunctions.CreateMimeMessage(data, attachments);

            Assert.Equal("noreply@example.com", message.From.Mailboxes.Single().Address);
            Assert.Equal(new[] { "ann@example.com" }, message.To.Mailboxes.Select(m => m.Address));
            Assert.Equal("Ann Lee", message.To.Mailboxes.Single().Name);
            Assert.Equal(new[] { "bob@example.com" }, message.Cc.Mailboxes.Select(m => m.Address));
            Assert.Equal(new[] { "cy@example.com" }, message.Bcc.Mailboxes.Select(m => m.Address));
            Assert.Equal("Adj. Ship Date Updated", message.Subject);
            Assert.Equal("The new date is 5/1/2026.", message.TextBody.Trim());
            MimePart attachment = message.Attachments.OfType<MimePart>().Single();
            Assert.Equal("quote.pdf", attachment.FileName);
            using (var content = new MemoryStream())
            {
                attachment.Content.DecodeTo(content);
                Assert.Equal(new byte[] { 1, 2, 3 }, content.ToArray());
            }
        }

        // When the SMTP server cannot be reached, Send gets the failure's own message to show
        // rather than an exception.
        [Fact]
        public void MailThatCannotBeSentGivesTheErrorText()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();    // nothing listens on this port now
            var data = new EmailData
            {
                ToList = new List<(string Name, string Email)> { ("Ann Lee", "ann@example.com") },
                Subject = "Test",
                Server = "127.0.0.1",
                Port = port
            };

            string result = MailKitFunctions.MailKitSendEmail(data);

            // Send shows this text under "The email could not be sent.": the refused connection's own
            // message, as this machine words it.
            var refused = new System.Net.Sockets.SocketException((int)System.Net.Sockets.SocketError.ConnectionRefused);
            Assert.Equal(refused.Message, result);
        }
    }
}
