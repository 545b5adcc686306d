using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class AccessoryInformation
    {
        public Guid AccessoryID { get; set; }
    }
}
