using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class LeadTimes
    {
        public string LeadTime { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public int ID { get; set; }
        public string Manufacturer { get; set; } = string.Empty;
        public string DateModified { get; set; } = string.Empty;
        public string ModifiedBy { get; set; } = string.Empty;
        public int LeadTimeValue { get; set; }
        public bool Updated { get; set; }
    }
}
