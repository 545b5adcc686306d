using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One field of a prompt or setting: its name, label, width, value and the choices it offers.
    /// </summary>
    public class FieldType
    {
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public double FieldWidth { get; set; }
        public string Value { get; set; } = string.Empty;
        public bool ReadOnly { get; set; }
        public bool Password { get; set; }
        public List<string> ValueList { get; set; } = new List<string>();
        public FieldTypes Type { get; set; }
        public string QtyValue { get; set; } = string.Empty;
        public string ColorValue { get; set; } = string.Empty;
    }
}
