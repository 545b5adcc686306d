/*
 * Writes plain KCD files into a fresh temp folder and checks what the purchase editor window's
 * private KCD readers give back, calling them by type and method name through WindowCode.Run. One
 * test saves a full file (project properties, dealer information, output reports, two design tabs)
 * and reads back its tab headers, version and project fields. The other gives a file with no tabs
 * or output section, and a zero-byte file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using PurchaseManager.DataStructures;
using Xunit;

namespace PurchaseManager.Tests
{
    // The purchase editor loads design tabs from KCD files through its KCD readers. The
    // writer (SaveKCD) reads the whole form, so the files here are written in the layout its code
    // gives, plain (the saved files are not encrypted).
    public class KcdTests
    {
        const string Window = "PurchaseManager.UI.PurchaseManagerWindow";

        static string TempFolder()
        {
            // The GUID gives each test its own folder. The trailing separator lets a file name be
            // joined with +, since GetPDVersionFromKCD takes the folder and the file name apart.
            string folder = Path.Combine(Path.GetTempPath(), "pm-kcd-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void SavedKcdReadsBackItsTabsVersionAndProject()
        {
            string folder = TempFolder();
            // GetDesignTabsHeadersFromKCD gives the DesignTab Header attributes in file order.
            // PlayGrndAdv "Yes" is checked to come back as PlaygroundAdventure true.
            new XDocument(new XElement("KCDFile", new XAttribute("PurchaseID", "P1234"),
                new XElement("ProjectProperties",
                    new XAttribute("ProjectName", "Riverside Park"),
                    new XAttribute("ProjectNumber", "RP-7"),
                    new XAttribute("PlayGrndAdv", "Yes"),
                    new XAttribute("ProjectType", "Park"),
                    new XAttribute("SalesResponsibleFirstName", "Ann"),
                    new XAttribute("Zone", true),
                    new XElement("DealerInformation",
                        new XAttribute("CompanyName", "Acme Play"),
                        new XAttribute("RepAbbrev", "ACMP"),
                        new XAttribute("SalesContactName", "Bob Lee"))),
                new XElement("ClientLetter", new XAttribute("Date", "3/4/2026")),
                new XElement("GeneralOutput",
                    new XElement("OutputReports", new XAttribute("BOM", "False"), new XAttribute("PlayDesignerVersion", "PurchaseManager1.2.3.4")),
                    new XElement("TopViewSite")),
                new XElement("DesignTab", new XAttribute("Header", "Tower Deck"), new XElement("StructureProperties")),
                new XElement("DesignTab", new XAttribute("Header", "Swing Set"), new XElement("StructureProperties"))))
                .Save(folder + "PRP_7.kcd");

            var headers = (List<string>)WindowCode.Run(Window, "GetDesignTabsHeadersFromKCD", folder + "PRP_7.kcd");
            var project = (ProjectData)WindowCode.Run(Window, "LoadProjectPropertiesFromKCD", folder + "PRP_7.kcd");

            Assert.Equal(new[] { "Tower Deck", "Swing Set" }, headers);
            Assert.Equal("PM_1.2.3.4", WindowCode.Run(Window, "GetPDVersionFromKCD", folder, "PRP_7.kcd"));
            Assert.Equal("Riverside Park", project.ProjectName);
            Assert.Equal("RP-7", project.ProjectNumber);
            Assert.True(project.PlaygroundAdventure);
            // With the Zone attribute true, the project's Standard is checked to read as ASTM.
            Assert.Equal("ASTM", project.Standard);
            Assert.Equal("Acme Play", project.CompanyName);
            Assert.Equal("Bob Lee", project.SalesContactName);
        }

        // A file with no design tabs and no output section loads nothing and gives "Unknown" as
        // its version; an empty file (a save cut short) gives an empty project.
        [Fact]
        public void KcdWithoutTabsOrContentLoadsNothing()
        {
            string folder = TempFolder();
            new XDocument(new XElement("KCDFile", new XElement("ProjectProperties", new XAttribute("ProjectName", "Riverside Park"))))
                .Save(folder + "NoTabs.kcd");
            // A zero-byte file is not valid XML, yet the project reader is expected to give an
            // empty ProjectName rather than throw.
            File.WriteAllText(folder + "Empty.kcd", string.Empty);

            Assert.Empty((List<string>)WindowCode.Run(Window, "GetDesignTabsHeadersFromKCD", folder + "NoTabs.kcd"));
            Assert.Equal("Unknown", WindowCode.Run(Window, "GetPDVersionFromKCD", folder, "NoTabs.kcd"));
            Assert.Equal(string.Empty, ((ProjectData)WindowCode.Run(Window, "LoadProjectPropertiesFromKCD", folder + "Empty.kcd")).ProjectName);
        }
    }
}
