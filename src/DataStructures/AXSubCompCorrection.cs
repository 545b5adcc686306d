using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A correction for AX sub-components: the new part number and item type, and the prefixes it applies to.
    /// </summary>
    public class AXSubCompCorrection
    {
        public string NewItemType { get; set; } = string.Empty;
        public List<string> PrefixList { get; set; } = new List<string>();
        public string NewPartNumber { get; set; } = string.Empty;
    }
}
