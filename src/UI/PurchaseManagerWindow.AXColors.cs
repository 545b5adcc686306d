/*
 * Provides two lookups for the purchase manager window: one finds the components in a design tab
 * that hold a given post ID, and the other turns a colorable item's prefix and a displayed color
 * name into a color value string. The color lookup first waits until color tables can be obtained.
 * It then reads the item's material from ColorManager and chooses one of the main window's color
 * dictionaries by testing the material in a fixed order. In every branch the display full name is
 * swapped for the color's short name, and that short name is used as the key into the chosen
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Xml.Serialization;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System.Windows.Threading;
using System.Windows.Markup;
using PlayDesignerData.COLOR;
using PlayDesignerData;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Scans every component in the tab's DesignTabComponentList and returns those with a
        /// matching PostID in PostLocations or RVPostLocations. If nothing matches, the returned
        /// list is empty. A component is added once per matching post, so it can appear more than
        /// once, for example when the ID is in both lists.
        /// </summary>
        public static List<Component2D> GetDependentItemsForPostID(DesignTabInformation dt, Guid id)
        {
            List<Component2D> Parents = new List<Component2D>();
            foreach (Component2D c in dt.DesignTabComponentList.Values)
            {
                Component2D component = c;
                if (component.PostLocations.Count > 0)
                {
                    foreach (PostInformation post in component.PostLocations)
                    {
                        if (post.PostID == id) { Parents.Add(component); }
                    }
                }
                // RV post locations are checked separately from regular post locations, so a post
                // in either list makes the component count as dependent.
                if (component.RVPostLocations.Count > 0)
                {
                    foreach (PostInformation post in component.RVPostLocations)
                    {
                        if (post.PostID == id) { Parents.Add(component); }
                    }
                }
            }
            return Parents;
        }
        /// <summary>
        /// Returns the Color_Value from the dictionary for the material's family when the short
        /// color name is a key there. Otherwise it returns the short name, or the colorName passed
        /// in if no color's FullName matched it.
        /// </summary>
        internal string GetAXColorByPrefix(string prefix, string colorName)
        {
            bool functionCall = true;
            MainWindow mainWindow = _MainWindow;

            // An empty HDPE_Layered_Dictionary is taken to mean the color tables are not loaded
            // yet.
            if (mainWindow.HDPE_Layered_Dictionary.Count == 0)
            {
                Dictionary<string, ColorsType> ds = GALMELIN_Quavivan.GetColorTables(mainWindow);
                // Repeats GetColorTables with a ThreadDelay between attempts until it returns
                // non-null. This blocks the calling thread and has no limit on the number of
                // attempts.
                while (ds == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    ds = GALMELIN_Quavivan.GetColorTables(mainWindow);
                }
            }
            // The branch below is chosen by the Material of the item registered under this prefix,
            // not by the prefix itself.
            string itemNumber = ColorManager.Instance.GetColorableItemByPrefix(prefix).Material;
            List<string> hdpeList = new List<string>() { "HDPE_Solid", "Thick_HDPE", "HalfInch_HDPE", "HDPE_Wheels", "Western_HDPE_Solid", "Treehouse_HDPE", "Treehouse_HDPE_Bark" };
            List<string> vendorItems = new List<string>() { "NetCable", "NetEffects_Rope", "NetConnectors", "NetEffects_Powdercoat", "Decal", "Shade_Canopy", "SwingSeat_Elastomer", "SwingTire_Plastic", "Chain_Activity", "Chain_Swing", "Transition_Rock", "InjectionMolded_Rollers" };
            // This test and the PlayTuff test compare upper-cased text, so they ignore case. The
            // LDPE, HDPE-list, vendor-list and Shroom_Rubber tests are case-sensitive.
            if (itemNumber.ToUpper() == "POWDERCOAT")
            {
                XElement axColor = new XElement("Attribute");
                XAttribute axName = new XAttribute("name", prefix);
                axColor.Add(axName);
                Dictionary<string, MaterialColor> colors = ColorManager.Instance.GetColorDictionaryForMaterial(itemNumber);
                // The first color whose FullName equals colorName supplies its Name. For example,
                // a display name that matches one entry's FullName becomes that entry's Name, and
                // that Name is the key used below.
                foreach (var color in colors.Values)
                {
                    if (color.FullName == colorName)
                    {
                        colorName = color.Name;
                        break;
                    }
                }
                string axValue = colorName;
                // If the key is missing, the name is returned as it is instead of throwing.
                if (mainWindow.Powdercoat_Dictionary.ContainsKey(colorName))
                {
                    axValue = mainWindow.Powdercoat_Dictionary[colorName].Color_Value;
                }
                return axValue;
            }
            // Any material containing "PLAYTUFF" in any case, or exactly "THERMOPLASTIC", uses
            // PlayTuff_Dictionary.
            if ((itemNumber.ToUpper().Contains("PLAYTUFF")) || (itemNumber.ToUpper() == "THERMOPLASTIC"))
            {
                XElement axColor = new XElement("Attribute");
                XAttribute axName = new XAttribute("name", prefix);
                axColor.Add(axName);
                Dictionary<string, MaterialColor> colors = ColorManager.Instance.GetColorDictionaryForMaterial(itemNumber);
                foreach (var color in colors.Values)
                {
                    if (color.FullName == colorName)
                    {
                        colorName = color.Name;
                        break;
                    }
                }
                string axValue = colorName;
                if (mainWindow.PlayTuff_Dictionary.ContainsKey(colorName))
                {
                    axValue = mainWindow.PlayTuff_Dictionary[colorName].Color_Value;
                }
                return axValue;
            }
            // Runs before the HDPE list test, so any material containing "LDPE" goes to
            // LDPE_Dictionary. Names such as "Treehouse_HDPE" do not contain "LDPE" and fall
            // through to the next test.
            if ((itemNumber.Contains("LDPE")) || (itemNumber == "Conifer_Climber") || (itemNumber == "Conifer_Topper"))
            {
                XElement axColor = new XElement("Attribute");
                XAttribute axName = new XAttribute("name", prefix);
                axColor.Add(axName);
                Dictionary<string, MaterialColor> colors = ColorManager.Instance.GetColorDictionaryForMaterial(itemNumber);
                foreach (var color in colors.Values)
                {
                    if (color.FullName == colorName)
                    {
                        colorName = color.Name;
                        break;
                    }
                }
                string axValue = colorName;
                if (mainWindow.LDPE_Dictionary.ContainsKey(colorName))
                {
                    axValue = mainWindow.LDPE_Dictionary[colorName].Color_Value;
                }
                return axValue;
            }
            // Needs an exact match with one of the seven names in hdpeList, and all of them use
            // HDPE_Solid_Dictionary.
            if (hdpeList.Contains(itemNumber))
            {
                XElement axColor = new XElement("Attribute");
                XAttribute axName = new XAttribute("name", prefix);
                axColor.Add(axName);
                Dictionary<string, MaterialColor> colors = ColorManager.Instance.GetColorDictionaryForMaterial(itemNumber);
                foreach (var color in colors.Values)
                {
                    if (color.FullName == colorName)
                    {
                        colorName = color.Name;
                        break;
                    }
                }
                string axValue = colorName;
                if (mainWindow.HDPE_Solid_Dictionary.ContainsKey(colorName))
                {
                    axValue = mainWindow.HDPE_Solid_Dictionary[colorName].Color_Value;
                }
                return axValue;
            }
            // Needs an exact match with one of the twelve names in vendorItems, and all of them
            // use Vendor_Dictionary.
            if (vendorItems.Contains(itemNumber))
            {
                XElement axColor = new XElement("Attribute");
                XAttribute axName = new XAttribute("name", prefix);
                axColor.Add(axName);
                Dictionary<string, MaterialColor> colors = ColorManager.Instance.GetColorDictionaryForMaterial(itemNumber);
                foreach (var color in colors.Values)
                {
                    if (color.FullName == colorName)
                    {
                        colorName = color.Name;
                        break;
                    }
                }
                string axValue = colorName;
                if (mainWindow.Vendor_Dictionary.ContainsKey(colorName))
                {
                    axValue = mainWindow.Vendor_Dictionary[colorName].Color_Value;
                }
                return axValue;
            }
            // Materials containing "Shroom_Rubber" also use Vendor_Dictionary, but they are
            // matched by substring rather than by list membership.
            if (itemNumber.Contains("Shroom_Rubber"))
            {
                XElement axColor = new XElement("Attribute");
                XAttribute axName = new XAttribute("name", prefix);
                axColor.Add(axName);
                Dictionary<string, MaterialColor> colors = ColorManager.Instance.GetColorDictionaryForMaterial(itemNumber);
                foreach (var color in colors.Values)
                {
                    if (color.FullName == colorName)
                    {
                        colorName = color.Name;
                        break;
                    }
                }
                string axValue = colorName;
                if (mainWindow.Vendor_Dictionary.ContainsKey(colorName))
                {
                    axValue = mainWindow.Vendor_Dictionary[colorName].Color_Value;
                }
                return axValue;
            }
            // Every material not caught above, including an empty one, is looked up in
            // Powdercoat_Dictionary in the same way as the powdercoat branch.
            if (true)
            {
                XElement axColor = new XElement("Attribute");
                XAttribute axName = new XAttribute("name", prefix);
                axColor.Add(axName);
                Dictionary<string, MaterialColor> colors = ColorManager.Instance.GetColorDictionaryForMaterial(itemNumber);
                foreach (var color in colors.Values)
                {
                    if (color.FullName == colorName)
                    {
                        colorName = color.Name;
                        break;
                    }
                }
                string axValue = colorName;
                if (mainWindow.Powdercoat_Dictionary.ContainsKey(colorName))
                {
                    axValue = mainWindow.Powdercoat_Dictionary[colorName].Color_Value;
                }
                return axValue;
            }
        }
    }
}
