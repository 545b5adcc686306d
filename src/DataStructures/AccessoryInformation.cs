using System;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The ID of an accessory placed on a component.
    /// </summary>
    public class AccessoryInformation
    {
        public Guid AccessoryID { get; set; }
    }
}
