/*
 * Builds a process-wide lookup of ComponentData records, keyed by file name, from the component
 * XML document held by ComponentDataDictionary. PopulateDictionary checks that the named file
 * exists and then calls ReadListFromXML. That call refills the filler tables on
 * QuavivanComponents, loads the omitted-family, category and theme lists, clears the dictionary
 * and adds the components of omitted families. PopulateDictionary then adds the components of
 * every other family whose name lacks THEME, one family at a time, through AddComponentData.
 * ReadListFromXML must run before AddComponentData or PopulateFamilyNames, because both read
 * _omitFamilies and only ReadListFromXML assigns it.
 */
using PurchaseManager.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using System;
using System.Linq;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Singleton dictionary from component file name to parsed ComponentData; it has entries only
    /// after PopulateDictionary or ReadListFromXML has run.
    /// </summary>
    public class SearchDataDictionary : Dictionary<string, ComponentData>
    {
        /// <summary>
        /// Deferred LINQ query over the XML, so each Contains call re-reads the
        /// FamiliesToOmitFromLibraryTree element; it stays null until ReadListFromXML assigns it.
        /// </summary>
        private IEnumerable<string> _omitFamilies;
        private IEnumerable<string> _ValidCategories;
        private IEnumerable<string> _ValidThemes;
        private IEnumerable<string> _componentsWithoutPostCaps;
        /// <summary>
        /// Reference to ComponentDataDictionary's document, captured once in the constructor; every
        /// read in this class goes through it rather than through the file name passed in.
        /// </summary>
        private XDocument ComponentDataXML; //from ComponentDataDictionary
        public IEnumerable<string> ValidCategories
        {
            get { return this._ValidCategories; }
            set { this._ValidCategories = value; }
        }
        public IEnumerable<string> ValidThemes
        {
            get { return this._ValidThemes; }
            set { this._ValidThemes = value; }
        }
        /// <summary>
        /// Last path given to PopulateDictionary or ReadListFromXML; ReadListFromXML keeps it when
        /// passed an empty string, and PopulateFamilyNames checks again that it exists.
        /// </summary>
        private string _fileName = string.Empty;
        private List<string> _familyNames = new List<string>();
        /// <summary>
        /// Created during type initialization, so ComponentDataDictionary.Instance must already
        /// hold its XML when this class is first used.
        /// </summary>
        private static readonly SearchDataDictionary _Instance = new SearchDataDictionary();

        private SearchDataDictionary()
        {
            this.ComponentDataXML = ComponentDataDictionary.Instance.ComponentDataXML;
        }
        public static SearchDataDictionary Instance
        {
            get { return _Instance; }
        }
        /// <summary>
        /// Reloads all entries; the file name is only checked for existence, and the data come from
        /// ComponentDataXML.
        /// </summary>
        public void PopulateDictionary(string fileName)
        {
            bool consoleDebug_Loading = false;
            this.Clear();

            if (consoleDebug_Loading)
            {
                Console.WriteLine("-------------------------------------------------------");
                Console.WriteLine("Populating Component Data: Starting");
            }

            this._fileName = fileName;
            if (!File.Exists(this._fileName)) { throw new System.ArgumentException("Component Data file does not exist!"); }

            // Fills the fillers, the lookup lists and the omitted-family entries; it also throws
            // if the file is missing or any part of the read fails.
            this.ReadListFromXML(fileName);

            this._familyNames.Clear();
            // Sorting before Distinct leaves the names in ascending order, because Distinct keeps
            // first occurrences; families in the omit list, or whose upper-cased name contains
            // THEME, are skipped, so their components are not added here.
            this._familyNames = this.ComponentDataXML.Root.Element("Components")
                            .Descendants("Component")
                            .OrderBy(comp => comp.Element("Family").Value)
                            .Where(comp => !_omitFamilies.Contains(comp.Element("Family").Value)
                                && !comp.Element("Family").Value.ToString().ToUpper().Contains("THEME"))
                            .Select(comp => comp.Element("Family").Value).Distinct().ToList();

            int countdebug = 0;
            // Components are added family by family, so a file name used in two families is
            // reported as a duplicate under the family that sorts later.
            foreach (string familyName in this._familyNames)
            {
                IEnumerable<XElement> components = this.ComponentDataXML.Root.Element("Components").Descendants("Component").Where(comp => comp.Element("Family").Value == familyName);
                // Used only for the optional console summary.
                countdebug = countdebug + (components).Count();
                string tempstring = string.Empty;
                foreach (XElement component in components)
                {
                    //Try to add the ComponentData class to the list
                    this.AddComponentData(component);                    
                }
            }

            if (consoleDebug_Loading)
            {
                Console.WriteLine("Populating Component Data: Complete (" + countdebug.ToString() + ")");
                Console.WriteLine("-------------------------------------------------------");
            }
        }
        /// <summary>
        /// Parses one Component element into a ComponentData and adds it under its FileName,
        /// returning its Name, or an empty string after a message box when that FileName is already
        /// a key. A missing required element such as Description, Obsolete, Size or AgeAppropriate
        /// throws, and so does a non-numeric Weight or ChildCapacity; the caller decides whether to
        /// swallow that.
        /// </summary>
        private string AddComponentData(XElement component)
        {
            //Declaration
            ComponentData compDa = new ComponentData();
            string PostCapString, CompOrgString, CompStdString;
            
            //Assignment
            compDa.Name = component.Attribute("Name").Value;
            compDa.FileName = component.Attribute("FileName").Value;
            compDa.Partnumber = component.Attribute("PartNumber").Value;
            compDa.Family = component.Element("Family").Value;
            try
            {
                // Falls back to None when the element is absent, when its value is not in
                // ValidCategories, or when the check throws.
                compDa.Category = "None";
                if (component.Element("Category") != null)
                {
                    string category = component.Element("Category").Value;
                    if (ValidCategories.Contains(category))
                        compDa.Category = category;
                }
            }
            catch
            {
                compDa.Category = "None";
            }
            compDa.Description = component.Element("Description").Value;
            // Optional element: an empty string when it is absent.
            compDa.GroundType = (component.Elements("GroundType").Any()) ? component.Element("GroundType").Value : string.Empty;
            
            //Construct AgeSettings and AgeAppropriateFor
            foreach (XElement age in component.Element("AgeAppropriate").Descendants())
            {
                // Each child's Ages attribute selects one of seven fixed bands, and a child with
                // any other value is ignored; a recognized child must carry Appropriate and the
                // three integer height attributes.
                if (age.Attribute("Ages").Value == "Age6_23")
                {
                    compDa.AgeSettings.AgeAppropriateFor["Age6_23"] = age.Attribute("Appropriate").Value;
                    compDa.AgeSettings.MinDesignHeight.Add("Age6_23", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                    compDa.AgeSettings.MaxDesignHeight.Add("Age6_23", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                    compDa.AgeSettings.PrefDesignHeight.Add("Age6_23", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                }
                else if (age.Attribute("Ages").Value == "Age2_5")
                {
                    compDa.AgeSettings.AgeAppropriateFor["Age2_5"] = age.Attribute("Appropriate").Value;
                    compDa.AgeSettings.MinDesignHeight.Add("Age2_5", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                    compDa.AgeSettings.MaxDesignHeight.Add("Age2_5", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                    compDa.AgeSettings.PrefDesignHeight.Add("Age2_5", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                }
                else if (age.Attribute("Ages").Value == "Age5_12")
                {
                    compDa.AgeSettings.AgeAppropriateFor["Age5_12"] = age.Attribute("Appropriate").Value;
                    compDa.AgeSettings.MinDesignHeight.Add("Age5_12", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                    compDa.AgeSettings.MaxDesignHeight.Add("Age5_12", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                    compDa.AgeSettings.PrefDesignHeight.Add("Age5_12", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                }
                else if (age.Attribute("Ages").Value == "Age2_12")
                {
                    compDa.AgeSettings.AgeAppropriateFor["Age2_12"] = age.Attribute("Appropriate").Value;
                    compDa.AgeSettings.MinDesignHeight.Add("Age2_12", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                    compDa.AgeSettings.MaxDesignHeight.Add("Age2_12", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                    compDa.AgeSettings.PrefDesignHeight.Add("Age2_12", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                }
                else if (age.Attribute("Ages").Value == "Age9_14")
                {
                    compDa.AgeSettings.AgeAppropriateFor["Age9_14"] = age.Attribute("Appropriate").Value;
                    compDa.AgeSettings.MinDesignHeight.Add("Age9_14", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                    compDa.AgeSettings.MaxDesignHeight.Add("Age9_14", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                    compDa.AgeSettings.PrefDesignHeight.Add("Age9_14", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                }                
                else if (age.Attribute("Ages").Value == "Age13plus")
                {
                    compDa.AgeSettings.AgeAppropriateFor["Age13plus"] = age.Attribute("Appropriate").Value;
                    compDa.AgeSettings.MinDesignHeight.Add("Age13plus", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                    compDa.AgeSettings.MaxDesignHeight.Add("Age13plus", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                    compDa.AgeSettings.PrefDesignHeight.Add("Age13plus", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                }
                else if (age.Attribute("Ages").Value == "Age14plus")
                {
                    compDa.AgeSettings.AgeAppropriateFor["Age14plus"] = age.Attribute("Appropriate").Value;
                    compDa.AgeSettings.MinDesignHeight.Add("Age14plus", Convert.ToInt32(age.Attribute("MinDesignHeight").Value));
                    compDa.AgeSettings.MaxDesignHeight.Add("Age14plus", Convert.ToInt32(age.Attribute("MaxDesignHeight").Value));
                    compDa.AgeSettings.PrefDesignHeight.Add("Age14plus", Convert.ToInt32(age.Attribute("PrefDesignHeight").Value));
                }
            }

            compDa.Obsolete = component.Element("Obsolete").Value;
            compDa.Size = component.Element("Size").Value;
            compDa.Weight = Convert.ToDouble(component.Element("Weight").Value);
            compDa.ChildCapacity = Convert.ToDouble(component.Element("ChildCapacity").Value);
            // The explicit string cast gives null instead of throwing when SystemType is absent;
            // the PostSize check below may replace it.
            compDa.SystemType = (string)component.Element("SystemType");
            PostCapString = "error";
            try
            {
                // When PostCap is missing, .Value on null throws and the catch sets True, so such
                // components default to needing post caps.
                PostCapString = (component.Element("PostCap").Value != null ? component.Element("PostCap").Value : "True");
            }
            catch
            {
                PostCapString = "True";
            }
            // Any text other than exactly True or False leaves PostCapsRequired as ComponentData
            // initialized it.
            if (PostCapString == "True")
            {
                compDa.PostCapsRequired = true;
            }
            else if (PostCapString == "False")
            {
                compDa.PostCapsRequired = false;
            }
            // An absent or empty CompOrg becomes Uncertified; CompStd below likewise becomes None.
            CompOrgString = (string)component.Element("CompOrg") ?? string.Empty;
            if (CompOrgString != string.Empty)
            {
                compDa.CompOrg = component.Element("CompOrg").Value;
            }
            else compDa.CompOrg = "Uncertified";
            CompStdString = (string)component.Element("CompStd") ?? string.Empty;
            if (CompStdString != string.Empty)
            {
                compDa.CompStd = component.Element("CompStd").Value;
            }
            else compDa.CompStd = "None";
            // PostSize is used only when SystemType is absent; with both present, or neither, the
            // value from the cast above stands.
            if (component.Element("PostSize") != null && component.Element("SystemType") == null)
                compDa.SystemType = component.Element("PostSize").Value;
            else if (component.Element("PostSize") == null && component.Element("SystemType") != null)
                compDa.SystemType = component.Element("SystemType").Value;
            compDa.ZoneStandard = component.Element("ZoneStandard").Value;
            compDa.MountingType = component.Element("MountingType").Value;


            MatingRule mr;
            if (component.Element("MatesWith") != null)
            {
                // Each descendant's text is the mate key; AllowableZOffset takes precedence over
                // FixedZ, and a mate with neither attribute keeps MatingRule's default Type and
                // Value.
                foreach (XElement mate in component.Element("MatesWith").Descendants())
                {
                    mr = new MatingRule();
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

                    compDa.MatesWith.Add(mate.Value, mr);
                }
            }

            //Required Post Height
            if (component.Element("RequiredPostHeight") != null)
            {
                compDa.RequiredPostHeight = Convert.ToDouble(component.Element("RequiredPostHeight").Value);
            }
            else
            {
                // An absent RequiredPostHeight is stored as 0.
                compDa.RequiredPostHeight = 0;
            }

            //Determine whether or not the component is to be omitted from the treeview.
            if (this._omitFamilies.Contains(compDa.Family))
                compDa.OmitFromTreeView = true;
            else
                compDa.OmitFromTreeView = false;
            
            //Add the component to the dictionary, return the name
            try
            {
                // Dictionary.Add throws on an existing key, and the catch turns that into a
                // message box instead of stopping the load.
                this.Add(compDa.FileName, compDa);
                return compDa.Name;
            }
            catch
            {
                MessageBox.Show("Duplicate Key Detected: " + compDa.FileName, "Component Data Error");
                return string.Empty;
            }            
        }
        /// <summary>
        /// Loads the lookup lists and filler tables from ComponentDataXML and adds only the
        /// components whose family is in the omit list. An empty fileName reuses the stored path.
        /// Any failure outside the per-component loop is rethrown, wrapped with the path in the
        /// message.
        /// </summary>
        public void ReadListFromXML(string fileName)
        {

            if (fileName != string.Empty)
                this._fileName = fileName;

            if (!File.Exists(this._fileName)) { throw new System.ArgumentException(this._fileName + " does not exist!"); }

            try
            {
                /////////////all filler crap
                QuavivanComponents.Instance.R35Fillers.Clear();
                QuavivanComponents.Instance.R35Posts.Clear();
                QuavivanComponents.Instance.R5Fillers.Clear();
                QuavivanComponents.Instance.R5Posts.Clear();
                QuavivanComponents.Instance.RVPosts.Clear();

                IEnumerable<XElement> r5Fillers = from elem in this.ComponentDataXML.Root.Element("Fillers").Element("R5Fillers").Elements("Filler") select elem;
                foreach (XElement fil in r5Fillers)
                {
                    // Fillers are keyed by FileName, with Height parsed as an integer and Long as
                    // a boolean; a duplicate FileName or a bad value aborts the whole read through
                    // the outer catch.
                    string fillerFileName = fil.Attribute("FileName").Value;
                    FillerInformation fi = new FillerInformation();
                    fi.Height = Convert.ToInt32(fil.Attribute("Height").Value);
                    fi.LongLength = Convert.ToBoolean(fil.Attribute("Long").Value);
                    QuavivanComponents.Instance.R5Fillers.Add(fillerFileName, fi);
                }

                IEnumerable<XElement> r35Fillers = from elem in this.ComponentDataXML.Root.Element("Fillers").Element("R35Fillers").Elements("Filler") select elem;
                foreach (XElement fil in r35Fillers)
                {
                    string fillerFileName = fil.Attribute("FileName").Value;
                    FillerInformation fi = new FillerInformation();
                    fi.Height = Convert.ToInt32(fil.Attribute("Height").Value);
                    fi.LongLength = Convert.ToBoolean(fil.Attribute("Long").Value);
                    QuavivanComponents.Instance.R35Fillers.Add(fillerFileName, fi);
                }
                /////////////all filler crap
                
                this._omitFamilies = from elem in this.ComponentDataXML.Root.Element("FamiliesToOmitFromLibraryTree").Elements("Family") select elem.Value;
                // Like _omitFamilies just above, these queries are deferred, so they read the XML
                // each time they are enumerated instead of copying the values now.
                this._ValidCategories = from elem in this.ComponentDataXML.Root.Element("ValidCategories").Elements("Category") select elem.Value;
                this._ValidThemes = from elem in this.ComponentDataXML.Root.Element("ValidThemes").Elements("Theme") select elem.Value;
                // Starts the entries empty so a reread does not collide with earlier keys;
                // PopulateDictionary adds the remaining families afterwards.
                this.Clear();                
                foreach (XElement component in this.ComponentDataXML.Root.Element("Components").Descendants("Component"))
                {
                    try
                    {
                        // Only omitted-family components are added here; an error on one component
                        // is swallowed so that it does not stop the rest.
                        if (this._omitFamilies.Contains(component.Element("Family").Value))
                        {
                            this.AddComponentData(component);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception e)
            {
                // Uses the argument rather than the stored path, so an empty argument gives a
                // message without a path.
                throw new Exception("Error reading from " + fileName, e);
            }
        }

        

        /// <summary>
        /// Returns the sorted, distinct family names outside the omit list and also stores them in
        /// _familyNames; unlike PopulateDictionary, it keeps families whose name contains THEME.
        /// ReadListFromXML must have set _omitFamilies first.
        /// </summary>
        public List<string> PopulateFamilyNames()
        {
            if (!File.Exists(this._fileName)) { throw new System.ArgumentException("Component Data file does not exist!"); }
            this._familyNames.Clear();
            this._familyNames = this.ComponentDataXML.Root.Element("Components")
                            .Descendants("Component")
                            .OrderBy(comp => comp.Element("Family").Value)
                            .Where(comp => !_omitFamilies.Contains(comp.Element("Family").Value))
                            .Select(comp => comp.Element("Family").Value).Distinct().ToList();

            return this._familyNames;
        }



        
    }
}
