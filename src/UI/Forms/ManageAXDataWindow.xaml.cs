/*
 * Loads lookup tables from an AXData.xml file in the support folder into dictionaries that the
 * window exposes as properties. The constructor copies the main window's support path, and
 * GetAXDataFromXML reads the file from that path, so the path must be set before loading. The load
 * fills active long prefixes, per-part prefix translations, suffix categories with a reverse
 * suffix-to-category map, and sub-component corrections, all from one loaded XDocument. A missing
 * file raises ArgumentException, while any failure during parsing is rethrown as
 * InvalidDataException wrapping the original error.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;
using System.Xml.Linq;
using SQLTables;
using MySql.Data.MySqlClient;
using PurchaseManager.DataStructures;
using StringHelper;

#endregion

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ManageAXDataWindow.xaml
    /// </summary>
    public partial class ManageAXDataWindow : Window
    {
        /// <summary>
        /// Reference to the owning main window; only its SupportPath is read here.
        /// </summary>
        MainWindow _MainWindow;
        public string SupportPath
        {
            get
            {
                return _SupportPath;
            }

            set
            {
                _SupportPath = value;
            }
        }

        public Dictionary<string, string> LongPrefixes
        {
            get
            {
                return _LongPrefixes;
            }

            set
            {
                _LongPrefixes = value;
            }
        }

        public Dictionary<string, AXPartPrefixCorrection> PartSpecificPrefixChanges
        {
            get
            {
                return _PartSpecificPrefixChanges;
            }

            set
            {
                _PartSpecificPrefixChanges = value;
            }
        }

        public Dictionary<string, List<string>> SuffixDictionary
        {
            get
            {
                return _SuffixDictionary;
            }

            set
            {
                _SuffixDictionary = value;
            }
        }

        public Dictionary<string, string> FilenameSuffixDictionary
        {
            get
            {
                return _FilenameSuffixDictionary;
            }

            set
            {
                _FilenameSuffixDictionary = value;
            }
        }

        public Dictionary<string, AXSubCompCorrection> SubComponentCorrections
        {
            get
            {
                return _SubComponentCorrections;
            }

            set
            {
                _SubComponentCorrections = value;
            }
        }

        /// <summary>
        /// Each backing store starts empty, so the properties never return null until a caller
        /// assigns null through a setter.
        /// </summary>
        private string _SupportPath = string.Empty;
        private Dictionary<string, string> _LongPrefixes = new Dictionary<string, string>();
        private Dictionary<string, AXPartPrefixCorrection> _PartSpecificPrefixChanges = new Dictionary<string, AXPartPrefixCorrection>();
        private Dictionary<string, List<string>> _SuffixDictionary = new Dictionary<string, List<string>>();
        private Dictionary<string, string> _FilenameSuffixDictionary = new Dictionary<string, string>();
        private Dictionary<string, AXSubCompCorrection> _SubComponentCorrections = new Dictionary<string, AXSubCompCorrection>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageAXDataWindow"/> class.
        /// </summary>
        public ManageAXDataWindow(MainWindow mw)
        {
            InitializeComponent();

            _MainWindow = mw;

            // Copied once at construction, so later changes to the main window's path are not seen
            // here.
            SupportPath = mw.SupportPath;
        }

        public void GetAXDataFromXML()
        {
            List<string> duplicatePartNumbers = new List<string>();
            // The path is joined by plain concatenation, so SupportPath must already end with a
            // directory separator or the file name fuses onto the last folder name.
            string xmlFilename = _SupportPath + "AXData.xml";

            // This check sits outside the try block, so a missing file surfaces as
            // ArgumentException rather than being wrapped below.
            if (!File.Exists(xmlFilename))
            {
                throw new ArgumentException(xmlFilename + " does not exist!");
            }

            try
            {
                //LongPrefixes
                LongPrefixes.Clear();

                XDocument doc = XDocument.Load(xmlFilename);

                // Active is compared after ToUpper, so "yes" and "Yes" both count; a Prefix
                // element lacking Active or Prefix throws and ends the whole load.
                IEnumerable<XElement> prefixes =
                    from prefix in doc.Root.Element("LongPrefixes").Descendants("Prefix").OrderBy(prefix => prefix.Attribute("Prefix").Value)
                    where prefix.Attribute("Active").Value.ToUpper() == "YES"
                    select prefix;

                foreach (XElement prefix in prefixes)
                {
                    string p = prefix.Attribute("Prefix").Value;
                    string ap = prefix.Attribute("AXPrefix").Value;
                    // Add throws on a repeated active prefix, which aborts loading with
                    // InvalidDataException.
                    LongPrefixes.Add(p, ap);
                }

                //PartSpecificPrefixChanges
                PartSpecificPrefixChanges.Clear();

                IEnumerable<XElement> partSpecificPrefixChangesList =
                    from pc in doc.Root.Element("PartSpecificPrefixChanges").Descendants("Part").OrderBy(pc => pc.Attribute("PartNumber").Value)
                    where pc.Attribute("Active").Value.ToUpper() == "YES"
                    select pc;

                // Built in a fresh dictionary and swapped in at the end, so the property ends up
                // holding a new instance rather than the cleared one.
                Dictionary<string, AXPartPrefixCorrection> pspcDict = new Dictionary<string, AXPartPrefixCorrection>();


                foreach (XElement pspc in partSpecificPrefixChangesList)
                {
                    string pn = pspc.Attribute("PartNumber").Value;
                    pspcDict.Add(pn, new AXPartPrefixCorrection());

                    // Every descendant under Corrections is treated as a correction and must carry
                    // a Key attribute.
                    IEnumerable<XElement> corrections =
                        from correction in pspc.Element("Corrections").Descendants()
                        select correction;

                    List<string> pfx = new List<string>();
                    foreach (XElement correction in corrections)
                    {
                        string key = correction.Attribute("Key").Value;

                        // For each correction the Prefixes list is rescanned and matched on Key
                        // ignoring case. Example: correction Key="A" with value X and prefixes P1
                        // and P2 keyed "a" give PD_Prefixes [P1, P2] and translations P1→X, P2→X.
                        IEnumerable<XElement> prefixesFound =
                            from prefix in pspc.Element("Prefixes").Descendants()
                            select prefix;

                        foreach (XElement pxFound in prefixesFound)
                        {
                            if (pxFound.Attribute("Key").Value.ToString().ToUpper() != key.ToUpper()) continue;
                            pfx.Add(pxFound.Value);

                            // When one prefix value matches several corrections, the first
                            // correction's value is kept, though the prefix is still added to pfx
                            // again.
                            if (!pspcDict[pn].TranslationDictionary.ContainsKey(pxFound.Value))
                                pspcDict[pn].TranslationDictionary.Add(pxFound.Value, correction.Value);
                        }
                    }

                    pspcDict[pn].PD_Prefixes = pfx;
                }

                PartSpecificPrefixChanges = pspcDict;

                //Posts
                SuffixDictionary.Clear();
                // Each direct child of Posts is a category named by its element name, and its
                // descendants' text values are the suffixes.
                IEnumerable<XElement> posts =
                    from suffix in doc.Root.Element("Posts").Elements()
                    select suffix;

                foreach (XElement post in posts)
                {
                    // A repeated category element name is skipped entirely after its first
                    // occurrence.
                    if (!SuffixDictionary.ContainsKey(post.Name.LocalName))
                    {
                        string categoryName = post.Name.LocalName;
                        SuffixDictionary.Add(categoryName, new List<string>());

                        foreach (XElement post2 in post.Descendants())
                        {
                            SuffixDictionary[categoryName].Add(post2.Value);
                            // Reverse map from suffix to category keeps the first category seen;
                            // this map is not cleared before loading, so entries from an earlier
                            // load remain.
                            if (!FilenameSuffixDictionary.ContainsKey(post2.Value)) FilenameSuffixDictionary.Add(post2.Value, categoryName);
                        }
                    }
                }

                //SubComponent Corrections
                SubComponentCorrections.Clear();
                // This section is optional, unlike the others, whose absence throws and aborts the
                // load.
                if (doc.Root.Element("SubComponentCorrections") != null)
                {
                    IEnumerable<XElement> subCompCorrections_ =
                        from item in doc.Root.Element("SubComponentCorrections").Elements()
                        select item;

                    foreach (XElement scc in subCompCorrections_)
                    {
                        // Entries without a PartNumber attribute or with an empty one are ignored.
                        if (scc.Attribute("PartNumber") != null && scc.Attribute("PartNumber").Value != string.Empty)
                        {
                            string item = scc.Attribute("PartNumber").Value;

                            // Only the first entry for a given part number is used; later ones are
                            // skipped here.
                            if (!SubComponentCorrections.ContainsKey(item))
                            {
                                IEnumerable<XElement> xml =
                                    from result in scc.Elements()
                                    select result;

                                string newPartNumber = string.Empty;

                                IEnumerable<string> npn = from value in xml
                                                          where value != null && value.Name == "NewPN"
                                                          select value.Value;

                                // NewPN is taken only when exactly one is present; zero or several
                                // leave the new part number empty.
                                if (npn.Count() == 1) newPartNumber = npn.First();

                                string newItemType = string.Empty;
                                IEnumerable<string> nit = from value in xml
                                                          where value != null && value.Name == "NewItemType"
                                                          select value.Value;

                                // Same rule as NewPN: one NewItemType element or else an empty
                                // string.
                                if (nit.Count() == 1) newItemType = nit.First();

                                IEnumerable<string> pfxs = from value in xml
                                                           where value != null && value.Name == "Prefix"
                                                           select value.Value;

                                List<string> prefixList = new List<string>();
                                // All Prefix children are kept in document order, and the list
                                // stays empty when there are none.
                                if (pfxs.Count() > 0) prefixList = pfxs.ToList();

                                AXSubCompCorrection scc2 = new AXSubCompCorrection()
                                {
                                    NewPartNumber = newPartNumber,
                                    NewItemType = newItemType,
                                    PrefixList = prefixList
                                };

                                if (!SubComponentCorrections.ContainsKey(item)) SubComponentCorrections.Add(item, scc2);
                                else duplicatePartNumbers.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps every parsing failure, including missing sections or attributes and
                // duplicate keys, keeping the original as the inner exception.
                throw new InvalidDataException(xmlFilename + " could not be read.", ex);
            }
        }

        private void ActiveBtn_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
