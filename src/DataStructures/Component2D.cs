using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;

namespace PurchaseManager.DataStructures
{
    public class Component2D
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
        public Dictionary<string, string> ColorOverrides { get; set; } = new Dictionary<string, string>();
        public bool Locked { get; set; }
        public bool IsAttachment { get; set; }
        public int Layer { get; set; }
        public int ZIndex { get; set; }
        public string EventType { get; set; } = string.Empty;
        public string GroundType { get; set; } = string.Empty;
        public Transform RenderTransform { get; set; }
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
        public string Name { get; set; } = string.Empty;
        public string ExportDescription { get; set; } = string.Empty;
        public string ExportPartNumber { get; set; } = string.Empty;
        public List<Guid> Posts { get; set; } = new List<Guid>();
        public List<AttachmentPoint> AttachmentPoints { get; set; } = new List<AttachmentPoint>();
        public string ExportPrefix { get; set; } = string.Empty;
        public double Weight { get; set; }
    }
}
