using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using SQLTables;
using Xunit;

namespace PurchaseManager.Tests
{
    // The rules in the data types that the jobs rest on. Colours as WPF values (System.Windows.Media)
    // can't be made here: PresentationCore's module initializer loads a Windows-only C++ module.

    // GetStatusTypesFromDatabase drops a row it has read before with List.Contains.
    public class StatusTypeRules
    {
        [Fact]
        public void RepeatedRowIsFoundAndChangedRowIsNot()
        {
            StatusType Row() => new StatusType { RepStatus = "Submitted", InternalStatus = "Pending", Abbrev = "SUB", Foreground = "#FF000000", Background = "#FFFFFFFF", Active = 1, UserModifiable = 1 };
            var read = new List<StatusType> { Row() };

            Assert.Contains(Row(), read);
            var changed = Row();
            changed.Active = 0;
            Assert.DoesNotContain(changed, read);
        }
    }

    // A purchase line's Components column: the old "file#qty^retail|..." text or the JSON list that
    // ComponentsListString writes (PurchaseDetailTool rewrites old lines in the new form).
    public class ComponentStringRules
    {
        [Fact]
        public void OldStyleLineIsRewrittenAsJsonThatReadsBack()
        {
            var old = new PurchasesDetailExt { ComponentsString = "H29328#1^45|E34900#18^396.5|H29328#2^90" };

            Assert.Equal(new[] { "H29328", "E34900" }, old.ComponentsDictionary.Keys);
            Assert.Equal(18, old.ComponentsDictionary["E34900"].Qty);
            Assert.Equal(396.5, old.ComponentsDictionary["E34900"].Retail);

            string json = old.ComponentsListString;
            // The tool offers to fill in part numbers while the JSON holds empty ones.
            Assert.Contains(@"""PartNumber"":""""", json);

            var reread = new PurchasesDetailExt { ComponentsString = json };
            Assert.Equal(json, reread.ComponentsListString);
            Assert.Equal(1, reread.ComponentsDictionary["H29328"].Qty);
        }
    }

    // A design tab as read from a purchase. Its constructor makes WPF controls (3D view, image), which
    // can't be made here: the tab is made without it and given the dictionary its initializer makes.
    public class DesignTabRules
    {
        static DesignTabInformation Tab()
        {
            var tab = (DesignTabInformation)RuntimeHelpers.GetUninitializedObject(typeof(DesignTabInformation));
            tab.ComponentsDictionary = new Dictionary<string, BasicCompData>();
            return tab;
        }

        [Fact]
        public void JsonComponentListIsRead()
        {
            // Part of the sample the class itself gives.
            var tab = Tab();
            tab.ComponentsString = @"[{""Filename"":""H29328"",""Qty"":1.0,""Retail"":45.0},{""Filename"":""E34900"",""Qty"":18.0,""Retail"":396.0},{""Filename"":""A30641"",""Qty"":1.0,""Retail"":0.01}]";

            Assert.Equal(new[] { "H29328", "E34900", "A30641" }, tab.ComponentsDictionary.Keys);
            Assert.Equal((18.0, 396.0), (tab.ComponentsDictionary["E34900"].Qty, tab.ComponentsDictionary["E34900"].Retail));
        }

        [Fact]
        public void EmptyComponentListIsRead()
        {
            // ComponentsListString gives an empty string for a tab with no components.
            var tab = Tab();
            tab.ComponentsString = string.Empty;

            Assert.Empty(tab.ComponentsDictionary);
        }
    }

    // Line prices are shown as currency text and read back from it.
    public class CurrencyRules
    {
        [Fact]
        public void LinePricesAreCurrencyTextThatReadsBack()
        {
            var line = new OrderDetail { UnitPrice = 1250, Discount = 15, Qty = 3 };

            Assert.Equal("$1,250.00", line.ListPrice);
            Assert.Equal("$1,062.50", line.DiscountPrice);
            Assert.Equal("$3,187.50", line.ExtendedPrice);
            Assert.Equal(3187.5, StringHelper.Numbers.GetDoubleFromCurrency(line.ExtendedPrice));
        }
    }

    // The component catalogue (one instance for the whole program, so its test runs alone): quote and
    // purchase lines take part numbers and names from it by file name, and the points rules and
    // reports read its family groups.
    [CollectionDefinition("ComponentData", DisableParallelization = true)]
    public class ComponentDataCollection { }

    [Collection("ComponentData")]
    public class ComponentDataRules
    {
        [Fact]
        public void ComponentsAreFoundByFileNameAndFamilyGroupsAreUpperCase()
        {
            string file = Path.Combine(Path.GetTempPath(), "pm-componentdata-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, @"<ComponentData>
  <FreestandingFamilyNames><Family>Slides</Family></FreestandingFamilyNames>
  <DisqualifiedFamiliesFromPoints><Family>Benches</Family></DisqualifiedFamiliesFromPoints>
  <Components>
    <Component Name=""Tube Slide"" FileName=""F34622R"" PartNumber=""10-3462""><Family>Slides</Family><Category>Slides</Category></Component>
    <Component Name=""Park Bench"" FileName=""H25044"" PartNumber=""20-2504""><Family>Benches</Family></Component>
  </Components>
</ComponentData>");
            var data = ComponentDataDictionary.Instance;
            data.ReadComponentDataXML(file);

            Assert.Equal(("10-3462", "Tube Slide"), (data["F34622R"].Partnumber, data["F34622R"].Name));
            Assert.Equal(new[] { "SLIDES" }, data.FreestandingFamilyNames);
            Assert.Equal(new[] { "Benches" }, data.DisqualifiedFamiliesFromPoints);
            // The points reports list the components of the (upper-case) freestanding families.
            Assert.Equal(new[] { "F34622R" }, data.GetComponentsForFamily(data.FreestandingFamilyNames).Select(c => c.FileName));
        }
    }

    // The library tree's component list. It reads the document the catalogue held when the list was
    // made (given to it here); older files give a component's PostSize in place of its SystemType.
    [Collection("ComponentData")]
    public class SearchDataRules
    {
        [Fact]
        public void PostSizeStandsInForAMissingSystemType()
        {
            string file = Path.Combine(Path.GetTempPath(), "pm-searchdata-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, @"<ComponentData>
  <Fillers><R5Fillers /><R35Fillers /></Fillers>
  <FamiliesToOmitFromLibraryTree /><ValidCategories /><ValidThemes />
  <Components>
    <Component Name=""Tube Slide"" FileName=""F34622R"" PartNumber=""10-3462""><Family>Slides</Family><Description>Slide</Description>
      <AgeAppropriate /><Obsolete>False</Obsolete><Size>Large</Size><Weight>120</Weight><ChildCapacity>2</ChildCapacity>
      <PostSize>R5</PostSize><ZoneStandard>6</ZoneStandard><MountingType>Post</MountingType></Component>
  </Components>
</ComponentData>");
            var search = SearchDataDictionary.Instance;
            typeof(SearchDataDictionary).GetField("ComponentDataXML", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(search, XDocument.Load(file));
            search.PopulateDictionary(file);

            Assert.Equal("R5", search["F34622R"].SystemType);
        }
    }

    // The KCD pickers open the chosen file with TryOpenRead before copying it.
    public class OpenReadRules
    {
        [Fact]
        public void ReadableFileIsOpened()
        {
            string file = Path.GetTempFileName();

            Assert.True(Utilities.Utilities.TryOpenRead(file, 0, out FileStream stream));
            using (stream) Assert.True(stream.CanRead);
        }
    }

    // Inches as feet, inches and eighths of an inch, the fraction in lowest terms.
    public class EnglishUnitsRules
    {
        [Fact]
        public void EighthsAreShownInLowestTerms()
        {
            Assert.Equal("0' - 3 3/8\"", Utilities.Utilities.ConvertDPIToEnglishUnits(3.375));
            Assert.Equal("0' - 3 3/4\"", Utilities.Utilities.ConvertDPIToEnglishUnits(3.75));
            Assert.Equal("0' - 3 1/2\"", Utilities.Utilities.ConvertDPIToEnglishUnits(3.5));
        }
    }

    // ColorManager is one instance for the whole program: the tests that read a colour file into it run
    // alone, with no other test class beside them.
    [CollectionDefinition("ColorManager", DisableParallelization = true)]
    public class ColorManagerCollection { }

    // ColorData.xml as the program reads it: colourable items, palettes, pairs and schemes.
    [Collection("ColorManager")]
    public class ColorDataRules
    {
        static void ReadColorData()
        {
            string support = Path.Combine(Path.GetTempPath(), "pm-colordata-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(support);
            File.WriteAllText(support + "ColorData.xml", @"<ColorData>
  <ColorableItems>
    <ColorableItem Name=""Posts"" Prefix=""KCP_"" Material=""Powdercoat"" Color=""Green"" />
    <ColorableItem Name=""Collars R35"" Prefix=""KCR35_"" Material=""Powdercoat"" Color=""Blue"" />
    <ColorableItem Name=""Panel Face"" Prefix=""KCF_"" Material=""PlayTuff"" Color=""Red"" />
    <ColorableItem Name=""Panel Core"" Prefix=""KCC_"" Material=""PlayTuffCore"" Color=""White"" />
  </ColorableItems>
  <Materials>
    <Material Name=""Powdercoat""><Color Name=""Green"" Value=""#FF00A000"" /><Color Name=""Blue"" FullName=""Royal Blue"" Value=""#FF0000C0"" /></Material>
    <Material Name=""PlayTuffCore""><Color Name=""White"" Value=""#FFFFFFFF"" /><Color Name=""Black"" Value=""#FF000000"" /></Material>
  </Materials>
  <ColorPairs>
    <ColorPair Name=""Panels"" FaceName=""Panel Face"" FaceMaterial=""PlayTuff"" FacePrefix=""KCF_"" CoreName=""Panel Core"" CoreMaterial=""PlayTuffCore"" CorePrefix=""KCC_"">
      <Pair Face=""Red"" Core=""White"" /><Pair Face=""Red"" Core=""Black"" /><Pair Face=""Tan"" Core=""Black"" />
    </ColorPair>
  </ColorPairs>
  <ColorSchemes>
    <Scheme Name=""Nature"" Default=""True""><ColorSetting Name=""Posts"" Color=""Green"" /></Scheme>
  </ColorSchemes>
</ColorData>");
            ColorManager.ReadColorSchemesFromXML(support);
        }

        [Fact]
        public void ItemsPalettesAndSchemesAreFoundByNameAndPrefix()
        {
            ReadColorData();
            var cm = ColorManager.Instance;

            Assert.Equal("Collars R35", cm.GetColorNameByPrefix("KCR35_"));
            Assert.Equal("KCP_", cm.GetColorableItemByName("Posts").Prefix);
            // The R35 collar count looks for meshes named after the collar prefix.
            Assert.Equal("KCR35_", cm.GetPrefixFromMeshName("KCR35_Collar_12"));
            Assert.Null(cm.GetPrefixFromMeshName("kcr35_collar"));
            Assert.Equal("Royal Blue", cm.GetColorDictionaryForMaterial("Powdercoat")["Blue"].FullName);
            Assert.Null(cm.GetColorDictionaryForMaterial("Wood"));

            var setting = cm.ColorSchemeDictionary["Nature"].Single();
            Assert.Equal(("KCP_", "Powdercoat", "Green"), (setting.Prefix, setting.Material, setting.ColorName));
        }

        [Fact]
        public void PairSettingsAnswerTheColorPairListLookups()
        {
            ReadColorData();
            var pairs = new ColorPairList();
            pairs.AddRange(ColorManager.Instance.GetColorPairSettingsFromColorName("Panel Face"));

            Assert.True(pairs.HasColorPairFacePrefix("KCF_"));
            Assert.Equal("Panel Core", pairs.LookupCoreNameFromFacePrefix("KCF_"));
            Assert.Equal("KCC_", pairs.LookupCorePrefixFromFacePrefix("KCF_"));
            Assert.Equal("PlayTuffCore", pairs.LookupCoreMaterialFromFacePrefix("KCF_"));
            Assert.Equal(string.Empty, pairs.LookupCoreNameFromFacePrefix("KCP_"));
            Assert.Equal(new[] { "White", "Black" }, pairs.GetCoreColorNamebyFace("Red", "Panel Core"));
            Assert.True(pairs.FilteredFaceColorList("KCF_", "Tan"));
            Assert.False(pairs.FilteredFaceColorList("KCF_", "Blue"));
        }
    }
}
