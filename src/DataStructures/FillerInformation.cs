using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class FillerInformation
    {
        public bool LongLength { get; set; }
        public double Height { get; set; }
    }
}
