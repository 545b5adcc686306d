/*
 * Pairs one sub-assembly part number, held in three separate text forms, with a sub-component
 * number and its quantity, plus two lists that start empty; Active is an int and starts at 0.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A sub-assembly row: the assembly part number and one of its sub-components with its quantity.
    /// </summary>
    public class PlayDesignerSubAssemblies
    {
        public string SubAssemblyPN { get; set; } = string.Empty;
        public string AX_SubAssemblyPN { get; set; } = string.Empty;
        public int Active { get; set; }
        public string SubComponentPN { get; set; } = string.Empty;
        public string PD_SubComponentPN { get; set; } = string.Empty;
        public string AX_SubComponentPN { get; set; } = string.Empty;
        public double SubComponentQty { get; set; }
        /// <summary>
        /// SubComponentList and SubComponent_PN_List are set independently; nothing here keeps them
        /// the same length.
        /// </summary>
        public List<PlayDesignerSubComponents> SubComponentList { get; set; } = new List<PlayDesignerSubComponents>();
        public int ID { get; set; }
        public List<string> SubComponent_PN_List { get; set; } = new List<string>();
    }
}
