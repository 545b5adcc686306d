/*
 * A process-wide singleton dictionary of ComponentData keyed by FileName, filled from one XML
 * file. ReadComponentDataXML must run first. It remembers the path, loads the document into
 * ComponentDataXML and reads the family group lists. It then clears and rebuilds the entries and
 * CategoryDictionary through AddComponentData, and finally derives FamilyNames. ReadFamilyFromXML
 * re-adds one family's entries from the cached document without reloading the file, and
 * GetComponentsForFamily queries the loaded entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The component catalogue read from the ComponentData XML, keyed by FileName. The family
    /// groups the points rules use are read from the same file: each is a root element of that
    /// name listing its entries, as FamiliesToOmitFromLibraryTree does.
    /// </summary>
    public class ComponentDataDictionary : Dictionary<string, ComponentData>
    {
        /// <summary>
        /// Created eagerly with the type. The private constructor below makes this the only
        /// instance.
        /// </summary>
        private static readonly ComponentDataDictionary _Instance = new ComponentDataDictionary();
        /// <summary>
        /// Remembers the last path, so a later call with an empty string reloads the same file.
        /// </summary>
        private string _fileName = string.Empty;

        private ComponentDataDictionary()
        {
        }

        public static ComponentDataDictionary Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// The loaded document, kept so ReadFamilyFromXML can re-read entries without touching the
        /// disk. It is null until the first successful read.
        /// </summary>
        public XDocument ComponentDataXML { get; set; }
        /// <summary>
        /// Holds the distinct, non-empty families of the loaded components, sorted with the default
        /// string comparer. Only ReadComponentDataXML rebuilds it.
        /// </summary>
        public List<string> FamilyNames { get; set; } = new List<string>();

        /// <summary>
        /// Category name to the file names of the components in it.
        /// </summary>
        public Dictionary<string, List<string>> CategoryDictionary { get; set; } = new Dictionary<string, List<string>>();

        public List<string> FreestandingFamilyNames { get; set; } = new List<string>();
        public List<string> SwingFamilyNames { get; set; } = new List<string>();
        public List<string> SiteFurnishingsFamilyNames { get; set; } = new List<string>();
        public List<string> FitnessFamilyNames { get; set; } = new List<string>();
        /// <summary>
        /// These five lists keep the file's letter case and are only trimmed, unlike the four
        /// family-name lists above, so comparisons against them must match case.
        /// </summary>
        public List<string> DisqualifiedFamiliesFromPoints { get; set; } = new List<string>();
        public List<string> DisqualifiedItemsFromPoints { get; set; } = new List<string>();
        public List<string> FamiliesThatDoNotAccumulatePoints { get; set; } = new List<string>();
        public List<string> ItemsThatDoNotAccumulatePoints { get; set; } = new List<string>();
        public List<string> InGroundPostRestricted { get; set; } = new List<string>();

        /// <summary>
        /// Reads the whole file: the family groups, then every component.
        /// </summary>
        public void ReadComponentDataXML(string fileName)
        {
            // An empty fileName keeps the previous path. On the first call that path is also
            // empty, so File.Exists fails and the method throws.
            if (fileName != string.Empty)
                this._fileName = fileName;

            // This throws before any state changes, so a missing file leaves the previous
            // catalogue in place.
            if (!File.Exists(this._fileName)) { throw new System.ArgumentException(this._fileName + " does not exist!"); }

            // A malformed file throws here, also before the lists or entries are touched.
            this.ComponentDataXML = XDocument.Load(this._fileName);
            XElement root = this.ComponentDataXML.Root;

            // The family groups hold family names in upper case, as the callers compare them.
            this.FreestandingFamilyNames = ReadList(root, "FreestandingFamilyNames", "Family", true);
            this.SwingFamilyNames = ReadList(root, "SwingFamilyNames", "Family", true);
            this.SiteFurnishingsFamilyNames = ReadList(root, "SiteFurnishingsFamilyNames", "Family", true);
            this.FitnessFamilyNames = ReadList(root, "FitnessFamilyNames", "Family", true);
            this.DisqualifiedFamiliesFromPoints = ReadList(root, "DisqualifiedFamiliesFromPoints", "Family", false);
            this.DisqualifiedItemsFromPoints = ReadList(root, "DisqualifiedItemsFromPoints", "Item", false);
            this.FamiliesThatDoNotAccumulatePoints = ReadList(root, "FamiliesThatDoNotAccumulatePoints", "Family", false);
            this.ItemsThatDoNotAccumulatePoints = ReadList(root, "ItemsThatDoNotAccumulatePoints", "Item", false);
            this.InGroundPostRestricted = ReadList(root, "InGroundPostRestricted", "Item", false);

            // Clearing both before re-adding drops components that are no longer in the file. If
            // AddComponentData throws partway, for example on a non-numeric Weight, the dictionary
            // holds only the components added so far.
            this.Clear();
            this.CategoryDictionary.Clear();
            foreach (XElement component in Components())
                this.AddComponentData(component);

            // Example: the families "B", "", "A", "B" give the list ["A", "B"].
            this.FamilyNames = this.Values.Select(comp => comp.Family).Where(family => family != string.Empty).Distinct().OrderBy(family => family).ToList();
        }

        /// <summary>
        /// Reads again the components of one family from the file last read.
        /// </summary>
        public void ReadFamilyFromXML(string family)
        {
            // With no loaded document there is nothing to read, so this returns without doing
            // anything.
            if (this.ComponentDataXML == null) return;

            // Family matches exactly and case-sensitively here, unlike in GetComponentsForFamily.
            // FamilyNames is not recomputed after this re-read.
            foreach (XElement component in Components().Where(comp => (string)comp.Element("Family") == family))
                this.AddComponentData(component);
        }

        /// <summary>
        /// The components of the given families, family by family in the order given. Family
        /// names match without regard to letter case.
        /// </summary>
        public List<ComponentData> GetComponentsForFamily(List<string> families)
        {
            List<ComponentData> components = new List<ComponentData>();
            // A family listed twice in families yields its components twice. Within one family,
            // order follows dictionary enumeration.
            foreach (string family in families)
                components.AddRange(this.Values.Where(comp => string.Equals(comp.Family, family, StringComparison.OrdinalIgnoreCase)));
            return components;
        }

        private IEnumerable<XElement> Components()
        {
            // A missing Components element yields an empty sequence rather than null. Descendants
            // finds Component elements at any depth, so nested groupings are flattened.
            XElement components = this.ComponentDataXML.Root.Element("Components");
            return components == null ? Enumerable.Empty<XElement>() : components.Descendants("Component");
        }

        private static List<string> ReadList(XElement root, string listName, string itemName, bool upperCase)
        {
            XElement list = root.Element(listName);
            // A missing list gives an empty list, so a group absent from the file is not an error.
            if (list == null) return new List<string>();
            // Only direct children named itemName count. Example: "  swing " reads as "SWING" when
            // upperCase is true, and as "swing" otherwise.
            return list.Elements(itemName).Select(item => upperCase ? item.Value.Trim().ToUpper() : item.Value.Trim()).ToList();
        }

        private void AddComponentData(XElement component)
        {
            ComponentData compDa = new ComponentData();

            // Missing attributes and elements become empty strings or the fixed defaults shown, so
            // the text fields set in this block are never null.
            compDa.Name = (string)component.Attribute("Name") ?? string.Empty;
            compDa.FileName = (string)component.Attribute("FileName") ?? string.Empty;
            compDa.Partnumber = (string)component.Attribute("PartNumber") ?? string.Empty;
            compDa.Family = (string)component.Element("Family") ?? string.Empty;
            compDa.Category = (string)component.Element("Category") ?? "None";
            compDa.Description = (string)component.Element("Description") ?? string.Empty;
            compDa.Theme = (string)component.Element("Theme") ?? "None";
            compDa.Revision = (string)component.Element("Revision") ?? "1";
            compDa.GroundType = (string)component.Element("GroundType") ?? string.Empty;
            compDa.EventType = (string)component.Element("EventType") ?? string.Empty;
            compDa.Obsolete = (string)component.Element("Obsolete") ?? string.Empty;
            compDa.Size = (string)component.Element("Size") ?? string.Empty;
            // SystemType falls back to a PostSize element when no SystemType element is present.
            compDa.SystemType = (string)component.Element("SystemType") ?? (string)component.Element("PostSize") ?? string.Empty;
            compDa.ZoneStandard = (string)component.Element("ZoneStandard") ?? string.Empty;
            compDa.MountingType = (string)component.Element("MountingType") ?? string.Empty;
            compDa.CompOrg = (string)component.Element("CompOrg") ?? "Uncertified";
            compDa.CompStd = (string)component.Element("CompStd") ?? "None";
            // Post caps are required unless the PostCap text is exactly "False". The text "false",
            // or any other text, still counts as required.
            compDa.PostCapsRequired = ((string)component.Element("PostCap") ?? "True") != "False";
            if (component.Element("Weight") != null) compDa.Weight = Convert.ToDouble(component.Element("Weight").Value);
            if (component.Element("ChildCapacity") != null) compDa.ChildCapacity = Convert.ToDouble(component.Element("ChildCapacity").Value);
            if (component.Element("RequiredPostHeight") != null) compDa.RequiredPostHeight = Convert.ToDouble(component.Element("RequiredPostHeight").Value);
            if (component.Element("AllowedAttachments") != null)
                compDa.AllowedAttachments = component.Element("AllowedAttachments").Elements().Select(att => att.Value).ToList();

            if (component.Element("AgeAppropriate") != null)
            {
                // Descendants visits every nested element, so any element at any depth with an
                // Ages attribute counts. Elements without Ages are skipped.
                foreach (XElement age in component.Element("AgeAppropriate").Descendants())
                {
                    string ages = (string)age.Attribute("Ages");
                    // The first entry for an age group wins and later duplicates are skipped. This
                    // keeps the four age tables in step, since Add would otherwise throw on the
                    // duplicate key.
                    if (ages == null || compDa.AgeSettings.MinDesignHeight.ContainsKey(ages)) continue;
                    compDa.AgeSettings.AgeAppropriateFor[ages] = (string)age.Attribute("Appropriate") ?? string.Empty;
                    // A missing height attribute defaults to 0, and non-integer text throws.
                    compDa.AgeSettings.MinDesignHeight.Add(ages, Convert.ToInt32((string)age.Attribute("MinDesignHeight") ?? "0"));
                    compDa.AgeSettings.MaxDesignHeight.Add(ages, Convert.ToInt32((string)age.Attribute("MaxDesignHeight") ?? "0"));
                    compDa.AgeSettings.PrefDesignHeight.Add(ages, Convert.ToInt32((string)age.Attribute("PrefDesignHeight") ?? "0"));
                }
            }

            if (component.Element("MatesWith") != null)
            {
                foreach (XElement mate in component.Element("MatesWith").Descendants())
                {
                    MatingRule mr = new MatingRule();
                    // AllowableZOffset takes precedence over FixedZ. With neither attribute, the
                    // rule keeps the type and value of a new MatingRule.
                    if (mate.Attribute("AllowableZOffset") != null)
                    {
                        mr.Type = MatingRuleType.OffsetPlusMinus;
                        mr.Value = Convert.ToDouble(mate.Attribute("AllowableZOffset").Value);
                    }
                    else if (mate.Attribute("FixedZ") != null)
                    {
                        mr.Type = MatingRuleType.FixedHeight;
                        mr.Value = Convert.ToDouble(mate.Attribute("FixedZ").Value);
                    }
                    // The element's text is the key, so a later element with the same text
                    // replaces the earlier rule.
                    compDa.MatesWith[mate.Value] = mr;
                }
            }

            // A later entry of the same file name replaces the earlier one.
            this[compDa.FileName] = compDa;

            // Category defaults to "None" above, so every component lands in some category. The
            // Contains check stops a re-read file name from being listed twice.
            if (!this.CategoryDictionary.ContainsKey(compDa.Category))
                this.CategoryDictionary.Add(compDa.Category, new List<string>());
            if (!this.CategoryDictionary[compDa.Category].Contains(compDa.FileName))
                this.CategoryDictionary[compDa.Category].Add(compDa.FileName);
        }
    }
}
