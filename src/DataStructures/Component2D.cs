/*
 * A WPF FrameworkElement that carries a placed component's identity, placement, colour overrides,
 * posts and attachments, and turns itself into AX export XML. AX_Save and AX_PCMItem_Save each
 * build a line element, write Qty as the caller's count plus QtyOverride, and fix Site and
 * Warehouse. Both then pass the element to AddAXColors, which appends colour data resolved through
 * PurchaseManagerWindow.GetAXColorByPrefix. Colour lookup tries ColorOverrides first and then the
 * colour scheme of the design tab passed in as a parameter, not the DesignTab property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Xml.Linq;
using PurchaseManager.UI;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A component placed on a design tab's canvas: what it is (file, part number, family, system), where it sits, its colours and posts, and how it is exported to AX.
    /// </summary>
    public class Component2D : FrameworkElement
    {
        public string Obsolete { get; set; } = string.Empty;
        public string Revision { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public Dictionary<string, MatingRule> MatesWith { get; set; } = new Dictionary<string, MatingRule>();
        public Guid ID { get; set; }
        public string SystemType { get; set; } = string.Empty;
        public PlayDesignerData.ActiveMountEnum ActiveMount { get; set; }
        public string Family { get; set; } = string.Empty;
        public int DesignHeight { get; set; }
        public List<PostInformation> RVPostLocations { get; set; } = new List<PostInformation>();
        public int Increment { get; set; }
        public Dictionary<string, int> MaxDesignHeight { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> PrefDesignHeight { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> MinDesignHeight { get; set; } = new Dictionary<string, int>();
        public int EC { get; set; }
        public int GC { get; set; }
        public List<string> GT { get; set; } = new List<string>();
        public List<FootingPoint> FootingPoints { get; set; } = new List<FootingPoint>();
        public string Flag { get; set; } = string.Empty;
        public Brush FlagColor { get; set; }
        public int QtyOverride { get; set; }
        public string ComponentName { get; set; } = string.Empty;
        public int Qty { get; set; }
        public string PartNumber { get; set; } = string.Empty;
        public List<PostInformation> PostLocations { get; set; } = new List<PostInformation>();
        public List<AccessoryInformation> AccessoryLocations { get; set; } = new List<AccessoryInformation>();
        /// <summary>
        /// Maps a colour prefix to a colour value. Keys match exactly and case-sensitively.
        /// AddAXColors writes one Attribute per entry, and an entry here takes precedence over the
        /// design tab's scheme in GetColorForPrefix.
        /// </summary>
        public Dictionary<string, string> ColorOverrides { get; set; } = new Dictionary<string, string>();
        public bool Locked { get; set; }
        public bool IsAttachment { get; set; }
        public int Layer { get; set; }
        public int ZIndex { get; set; }
        public string EventType { get; set; } = string.Empty;
        public string GroundType { get; set; } = string.Empty;
        public Point Position { get; set; }
        public double Rotation { get; set; }
        public Point InsertionPoint { get; set; }
        public double Discount { get; set; }
        public string AttachmentType { get; set; } = string.Empty;
        public List<string> AllowedAttachments { get; set; } = new List<string>();
        public List<Guid> DependentComponents { get; set; } = new List<Guid>();
        public string MountingType { get; set; } = string.Empty;
        public bool NEPIPBOX4 { get; set; }
        public bool NEPIPBOX6 { get; set; }
        public double PriceOverride { get; set; }
        public DesignTabInformation DesignTab { get; set; }
        /// <summary>
        /// When ExportPartNumber is non-null, it replaces PartNumber in AX_Save. AX_PCMItem_Save
        /// always writes PartNumber.
        /// </summary>
        public string ExportDescription { get; set; }
        public string ExportPartNumber { get; set; }
        public List<Guid> Posts { get; set; } = new List<Guid>();
        public List<AttachmentPoint> AttachmentPoints { get; set; } = new List<AttachmentPoint>();
        /// <summary>
        /// A non-empty ExportPrefix makes AddAXColors write a single ColorID for that prefix
        /// instead of one Attribute per override.
        /// </summary>
        public string ExportPrefix { get; set; } = string.Empty;
        public double Weight { get; set; }

        /// <summary>
        /// Exact, case-sensitive key match against ColorOverrides, as on Component3D.
        /// </summary>
        public bool HasOverrideForPrefix(string prefix)
        {
            // A null prefix throws ArgumentNullException from Dictionary.ContainsKey.
            return ColorOverrides.ContainsKey(prefix);
        }

        /// <summary>
        /// One BOM component line for the AX export: the part (or the sub-component part it is
        /// exported as), its count plus QtyOverride, and its colours as AX colour codes. A
        /// sub-component carries the colour of its ExportPrefix as ColorID; a whole component
        /// carries one Attribute per colour override.
        /// </summary>
        public XElement AX_Save(MainWindow mw, PurchaseManagerWindow pmw, DesignTabInformation dt, int count)
        {
            XElement component = new XElement("Component");
            // Only null falls back to PartNumber. For example, an ExportPartNumber of "" writes an
            // empty PartNumber element.
            component.Add(new XElement("PartNumber", ExportPartNumber ?? PartNumber));
            // Example: a count of 4 with a QtyOverride of 2 writes Qty 6. The sum is not clamped,
            // so a negative override lowers it.
            component.Add(new XElement("Qty", count + QtyOverride));
            component.Add(new XElement("Site", "GP"));
            component.Add(new XElement("Warehouse", "Ship"));
            AddAXColors(component, pmw, dt);
            return component;
        }

        /// <summary>
        /// One PCM item line for the AX export, in the layout of the product block's items, with
        /// the given cost, price and line number.
        /// </summary>
        public XElement AX_PCMItem_Save(MainWindow mw, PurchaseManagerWindow pmw, DesignTabInformation dt, int count, string salesCost, string salesPrice, int lineNumber)
        {
            // A new AXSalesOrderData is built from the two windows for each item. Its values fill
            // the description, date, delivery-mode and delivery-address elements below.
            AXSalesOrderData SOData = new AXSalesOrderData(mw, pmw);
            // This element writes PartNumber directly. LineAmount, LineDisc, LinePercent and
            // DeliveryCounty are written as empty text.
            XElement pcmItem = new XElement("PCMItem",
                new XElement("PartNumber", PartNumber),
                new XElement("ExternalItemDescription", SOData.ExternalItemDescription),
                new XElement("ReceiptDateRequested", SOData.ReceiptDateRequested),
                new XElement("ShippingDateRequested", SOData.ShippingDateRequested),
                new XElement("CostPrice", salesCost),
                new XElement("DlvMode", SOData.DlvMode),
                new XElement("LineAmount", ""),
                new XElement("LineDisc", ""),
                new XElement("LinePercent", ""),
                new XElement("DeliveryName", SOData.DeliveryName),
                new XElement("DeliveryAddress", SOData.DeliveryAddress),
                new XElement("DeliveryStreet", SOData.DeliveryStreet),
                new XElement("DeliveryZipCode", SOData.DeliveryZipCode),
                new XElement("DeliveryCity", SOData.DeliveryCity),
                new XElement("DeliveryCounty", ""),
                new XElement("DeliveryState", SOData.DeliveryState),
                new XElement("DeliveryCountryRegionId", SOData.DeliveryCountryRegionId),
                new XElement("SalesPrice", salesPrice),
                new XElement("Qty", count + QtyOverride),
                new XElement("Site", "GP"),
                new XElement("Warehouse", "Ship"),
                new XElement("LineNumber", lineNumber));
            // The colour elements are appended after LineNumber, so they end up as the item's last
            // children.
            AddAXColors(pcmItem, pmw, dt);
            return pcmItem;
        }

        /// <summary>
        /// Writes one of two colour layouts. If ExportPrefix is set, it writes a single ColorID for
        /// that prefix. Otherwise it writes one Attribute per ColorOverrides entry, named by the
        /// prefix, in dictionary enumeration order. With no ExportPrefix and no overrides, nothing
        /// is added.
        /// </summary>
        private void AddAXColors(XElement line, PurchaseManagerWindow pmw, DesignTabInformation dt)
        {
            if (!string.IsNullOrEmpty(ExportPrefix))
            {
                // If neither the overrides nor the tab's scheme know the prefix, GetColorForPrefix
                // returns an empty string and GetAXColorByPrefix receives that empty value.
                line.Add(new XElement("ColorID", pmw.GetAXColorByPrefix(ExportPrefix, GetColorForPrefix(dt, ExportPrefix))));
                // Returning here keeps the per-override Attributes out of a line that carries
                // ColorID.
                return;
            }
            foreach (KeyValuePair<string, string> colorOverride in ColorOverrides)
                line.Add(new XElement("Attribute", new XAttribute("name", colorOverride.Key), pmw.GetAXColorByPrefix(colorOverride.Key, colorOverride.Value)));
        }

        /// <summary>
        /// The component's own override for the prefix, else the design tab's colour for it.
        /// </summary>
        private string GetColorForPrefix(DesignTabInformation dt, string prefix)
        {
            if (ColorOverrides.ContainsKey(prefix)) return ColorOverrides[prefix];
            // A null design tab skips the scheme lookup. Example: for a prefix with no override
            // but with an entry in the tab's scheme, that entry's ColorValue is returned.
            if (dt != null && dt.DesignTabColorScheme.ContainsKey(prefix)) return dt.DesignTabColorScheme[prefix].ColorValue;
            // Returns an empty string, not null, when neither source has the prefix.
            return string.Empty;
        }
    }
}
