using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// The one store of colour data (ColorData.xml): the colourable items, each material's palette,
    /// the face/core colour pairs and the colour schemes, with the lookups between them.
    /// The file is read as:
    /// <code>
    /// &lt;ColorData&gt;
    ///   &lt;ColorableItems&gt;&lt;ColorableItem Name="" Prefix="" Material="" Color="" /&gt;&lt;/ColorableItems&gt;
    ///   &lt;Materials&gt;&lt;Material Name=""&gt;&lt;Color Name="" FullName="" Value="#RRGGBB" /&gt;&lt;/Material&gt;&lt;/Materials&gt;
    ///   &lt;ColorPairs&gt;
    ///     &lt;ColorPair Name="" FaceName="" FaceMaterial="" FacePrefix="" CoreName="" CoreMaterial="" CorePrefix=""&gt;
    ///       &lt;Pair Face="" Core="" /&gt;
    ///     &lt;/ColorPair&gt;
    ///   &lt;/ColorPairs&gt;
    ///   &lt;ColorSchemes&gt;&lt;Scheme Name="" Default=""&gt;&lt;ColorSetting Name="" Color="" /&gt;&lt;/Scheme&gt;&lt;/ColorSchemes&gt;
    ///   &lt;ImageFiles&gt;&lt;File FileName="" /&gt;&lt;/ImageFiles&gt;
    /// &lt;/ColorData&gt;
    /// </code>
    /// </summary>
    public class ColorManager
    {
        #region Singleton
        private static readonly ColorManager _Instance = new ColorManager();

        public static ColorManager Instance
        {
            get { return _Instance; }
        }

        private ColorManager()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The colourable items in the order of the file.
        /// </summary>
        public List<ColorableItem> ColorableItemsList
        {
            get { return _ColorableItemsList; }
            set { _ColorableItemsList = value; }
        }
        /// <summary>
        /// The colourable items keyed by prefix.
        /// </summary>
        public Dictionary<string, ColorableItem> ColorableItemDictionary
        {
            get { return _ColorableItemDictionary; }
            set { _ColorableItemDictionary = value; }
        }
        /// <summary>
        /// Material name -> (colour name -> colour).
        /// </summary>
        public Dictionary<string, Dictionary<string, MaterialColor>> MaterialColorDictionary
        {
            get { return _MaterialColorDictionary; }
            set { _MaterialColorDictionary = value; }
        }
        /// <summary>
        /// The colour schemes keyed by name.
        /// </summary>
        public Dictionary<string, ColorScheme> ColorSchemeDictionary
        {
            get { return _ColorSchemeDictionary; }
            set { _ColorSchemeDictionary = value; }
        }
        #endregion

        #region Reading
        /// <summary>
        /// Reads the colourable items, palettes and colour pairs of a ColorData.xml file, and its
        /// colour schemes too when readSchemes is true. What was read before is replaced.
        /// </summary>
        public void ReadListFromXML(string filename, bool readSchemes)
        {
            try
            {
                XDocument doc = XDocument.Load(filename);
                XElement root = doc.Root;

                _ColorableItemsList.Clear();
                _ColorableItemDictionary.Clear();
                _MaterialColorDictionary.Clear();
                _ColorPairSettings.Clear();

                if (root.Element("ColorableItems") != null)
                {
                    foreach (XElement x in root.Element("ColorableItems").Elements("ColorableItem"))
                    {
                        ColorableItem item = new ColorableItem()
                        {
                            Name = (string)x.Attribute("Name") ?? string.Empty,
                            Prefix = (string)x.Attribute("Prefix") ?? string.Empty,
                            Material = (string)x.Attribute("Material") ?? string.Empty,
                            ColorValue = (string)x.Attribute("Color") ?? string.Empty
                        };
                        // The first item with a prefix wins.
                        if (!_ColorableItemDictionary.ContainsKey(item.Prefix))
                        {
                            _ColorableItemDictionary.Add(item.Prefix, item);
                            _ColorableItemsList.Add(item);
                        }
                    }
                }

                if (root.Element("Materials") != null)
                {
                    foreach (XElement xm in root.Element("Materials").Elements("Material"))
                    {
                        string material = (string)xm.Attribute("Name") ?? string.Empty;
                        if (!_MaterialColorDictionary.ContainsKey(material))
                            _MaterialColorDictionary.Add(material, new Dictionary<string, MaterialColor>());

                        foreach (XElement xc in xm.Elements("Color"))
                        {
                            MaterialColor mc = new MaterialColor()
                            {
                                Name = (string)xc.Attribute("Name") ?? string.Empty,
                                FullName = (string)xc.Attribute("FullName") ?? (string)xc.Attribute("Name") ?? string.Empty,
                                Value = (string)xc.Attribute("Value") ?? string.Empty
                            };
                            if (!_MaterialColorDictionary[material].ContainsKey(mc.Name))
                                _MaterialColorDictionary[material].Add(mc.Name, mc);
                        }
                    }
                }

                if (root.Element("ColorPairs") != null)
                {
                    foreach (XElement xp in root.Element("ColorPairs").Elements("ColorPair"))
                    {
                        ColorPairSetting cps = new ColorPairSetting()
                        {
                            Name = (string)xp.Attribute("Name") ?? string.Empty,
                            FaceName = (string)xp.Attribute("FaceName") ?? string.Empty,
                            FaceMaterial = (string)xp.Attribute("FaceMaterial") ?? string.Empty,
                            FacePrefix = (string)xp.Attribute("FacePrefix") ?? string.Empty,
                            CoreName = (string)xp.Attribute("CoreName") ?? string.Empty,
                            CoreMaterial = (string)xp.Attribute("CoreMaterial") ?? string.Empty,
                            CorePrefix = (string)xp.Attribute("CorePrefix") ?? string.Empty
                        };
                        foreach (XElement pair in xp.Elements("Pair"))
                        {
                            cps.FaceCoreList.Add(new PairColors()
                            {
                                Face = (string)pair.Attribute("Face") ?? string.Empty,
                                Core = (string)pair.Attribute("Core") ?? string.Empty
                            });
                        }
                        _ColorPairSettings.Add(cps);
                    }
                }

                if (readSchemes)
                    ReadSchemes(root);
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "ReadListFromXML", e.Message));
            }
        }

        /// <summary>
        /// Reads ColorData.xml in the support folder (which ends with a separator): its colourable
        /// items, palettes, pairs and colour schemes.
        /// </summary>
        public static void ReadColorSchemesFromXML(string supportPath)
        {
            Instance.ReadListFromXML(supportPath + "ColorData.xml", true);
        }

        private void ReadSchemes(XElement root)
        {
            _ColorSchemeDictionary.Clear();
            if (root.Element("ColorSchemes") == null)
                return;

            foreach (XElement xs in root.Element("ColorSchemes").Elements("Scheme"))
            {
                ColorScheme cs = new ColorScheme()
                {
                    Name = (string)xs.Attribute("Name") ?? string.Empty,
                    Default = (string)xs.Attribute("Default") ?? "False"
                };
                foreach (XElement xcs in xs.Elements("ColorSetting"))
                {
                    ColorSetting setting = new ColorSetting()
                    {
                        Name = (string)xcs.Attribute("Name") ?? string.Empty,
                        ColorName = (string)xcs.Attribute("Color") ?? string.Empty
                    };
                    ColorableItem item = GetColorableItemByName(setting.Name);
                    if (item != null)
                    {
                        setting.Prefix = item.Prefix;
                        setting.Material = item.Material;
                    }
                    cs.Add(setting);
                }
                // The first scheme with a name wins.
                if (!_ColorSchemeDictionary.ContainsKey(cs.Name))
                    _ColorSchemeDictionary.Add(cs.Name, cs);
            }
        }
        #endregion

        #region Lookups
        /// <summary>
        /// The colourable item with this prefix, or null.
        /// </summary>
        public ColorableItem GetColorableItemByPrefix(string prefix)
        {
            if (prefix == null)
                return null;
            ColorableItem item;
            return _ColorableItemDictionary.TryGetValue(prefix, out item) ? item : null;
        }

        /// <summary>
        /// The first colourable item with this name, or null.
        /// </summary>
        public ColorableItem GetColorableItemByName(string name)
        {
            return _ColorableItemsList.FirstOrDefault(i => i.Name == name);
        }

        /// <summary>
        /// The name of the colourable item with this prefix, or an empty string.
        /// </summary>
        public string GetColorNameByPrefix(string prefix)
        {
            ColorableItem item = GetColorableItemByPrefix(prefix);
            return item != null ? item.Name : string.Empty;
        }

        /// <summary>
        /// The prefix of the first colourable item (in file order) whose prefix begins the mesh
        /// name, compared case-sensitively; null when none does.
        /// </summary>
        public string GetPrefixFromMeshName(string meshName)
        {
            if (meshName == null)
                return null;
            foreach (ColorableItem item in _ColorableItemsList)
            {
                if (item.Prefix != string.Empty && meshName.StartsWith(item.Prefix, StringComparison.Ordinal))
                    return item.Prefix;
            }
            return null;
        }

        /// <summary>
        /// The palette of a material, or null when the material is unknown.
        /// </summary>
        public Dictionary<string, MaterialColor> GetColorDictionaryForMaterial(string material)
        {
            if (material == null)
                return null;
            Dictionary<string, MaterialColor> colors;
            return _MaterialColorDictionary.TryGetValue(material, out colors) ? colors : null;
        }

        /// <summary>
        /// The colour of the named colour in the palette of the prefix's material; transparent
        /// when the prefix, its material or the colour is unknown.
        /// </summary>
        public Color GetColorFromColorName(string prefix, string colorName)
        {
            MaterialColor mc = GetMaterialColor(prefix, colorName);
            return mc != null ? ColorFromValue(mc.Value) : Colors.Transparent;
        }

        /// <summary>
        /// A brush of the colour GetColorFromColorName gives.
        /// </summary>
        public SolidColorBrush GetBrushFromColorName(string prefix, string colorName)
        {
            return new SolidColorBrush(GetColorFromColorName(prefix, colorName));
        }

        /// <summary>
        /// The name of the first colour of the prefix's palette that equals the colour, or an empty
        /// string.
        /// </summary>
        public string GetColorNameFromColor(string prefix, Color color)
        {
            ColorableItem item = GetColorableItemByPrefix(prefix);
            Dictionary<string, MaterialColor> colors = item != null ? GetColorDictionaryForMaterial(item.Material) : null;
            if (colors != null)
            {
                foreach (MaterialColor mc in colors.Values)
                {
                    if (ColorFromValue(mc.Value) == color)
                        return mc.Name;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The colour pair settings of a colourable item name: those whose Name, FaceName or
        /// CoreName is that name. The list is empty when there are none.
        /// </summary>
        public List<ColorPairSetting> GetColorPairSettingsFromColorName(string colorName)
        {
            return _ColorPairSettings.Where(c => c.Name == colorName || c.FaceName == colorName || c.CoreName == colorName).ToList();
        }

        /// <summary>
        /// The core colours allowed with a face colour by the pair settings of a core name, as
        /// (core colour name, colour) in the core material's palette. Each core colour comes once.
        /// </summary>
        public List<KeyValuePair<string, Color>> GetCoreColors(string faceColorName, string coreName, string coreMaterial)
        {
            List<KeyValuePair<string, Color>> coreColors = new List<KeyValuePair<string, Color>>();
            Dictionary<string, MaterialColor> palette = GetColorDictionaryForMaterial(coreMaterial);
            if (palette == null)
                return coreColors;

            foreach (ColorPairSetting cps in _ColorPairSettings)
            {
                if (cps.CoreName != coreName)
                    continue;
                foreach (PairColors pc in cps.FaceCoreList)
                {
                    if (pc.Face == faceColorName && palette.ContainsKey(pc.Core) && !coreColors.Any(k => k.Key == pc.Core))
                        coreColors.Add(new KeyValuePair<string, Color>(pc.Core, ColorFromValue(palette[pc.Core].Value)));
                }
            }
            return coreColors;
        }

        /// <summary>
        /// The names of the colour schemes, in the order they were read.
        /// </summary>
        public List<string> GetSchemeList()
        {
            return _ColorSchemeDictionary.Keys.ToList();
        }

        private MaterialColor GetMaterialColor(string prefix, string colorName)
        {
            ColorableItem item = GetColorableItemByPrefix(prefix);
            Dictionary<string, MaterialColor> colors = item != null ? GetColorDictionaryForMaterial(item.Material) : null;
            MaterialColor mc;
            if (colors != null && colorName != null && colors.TryGetValue(colorName, out mc))
                return mc;
            return null;
        }

        /// <summary>
        /// A hex colour value ("#RRGGBB", "#AARRGGBB", with or without the '#') as a colour;
        /// transparent when it can't be read.
        /// </summary>
        private static Color ColorFromValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return Colors.Transparent;
            string hex = value.Trim();
            if (!hex.StartsWith("#"))
                hex = "#" + hex;
            try
            {
                return (Color)ColorConverter.ConvertFromString(hex);
            }
            catch (FormatException)
            {
                return Colors.Transparent;
            }
            catch (NotSupportedException)
            {
                return Colors.Transparent;
            }
        }
        #endregion

        #region Fields
        private List<ColorableItem> _ColorableItemsList = new List<ColorableItem>();
        private Dictionary<string, ColorableItem> _ColorableItemDictionary = new Dictionary<string, ColorableItem>();
        private Dictionary<string, Dictionary<string, MaterialColor>> _MaterialColorDictionary = new Dictionary<string, Dictionary<string, MaterialColor>>();
        private Dictionary<string, ColorScheme> _ColorSchemeDictionary = new Dictionary<string, ColorScheme>();
        private List<ColorPairSetting> _ColorPairSettings = new List<ColorPairSetting>();
        #endregion
    }
}
