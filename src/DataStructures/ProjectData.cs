using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class ProjectData
    {
        public string ProjectName { get; set; } = string.Empty;
        public string ProjectNumber { get; set; } = string.Empty;
        public string CompanyName { get; set; } = string.Empty;
        public string SalesContactName { get; set; } = string.Empty;
        public double ProjectPrice { get; set; }
        public bool PlaygroundAdventure { get; set; }
    }
}
