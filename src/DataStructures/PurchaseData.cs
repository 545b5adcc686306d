/*
 * Bundles what is kept for one purchase under a file name, a project name and a date string:
 * design tab data, purchase details and purchase parts, each in a dictionary keyed by string.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class PurchaseData
    {
        private string _Filename = string.Empty;
        public string Filename { get { return _Filename; } set { _Filename = value; } }

        private string _ProjectName = string.Empty;
        public string ProjectName { get { return _ProjectName; } set { _ProjectName = value; } }

        private string _Date = string.Empty;
        public string Date { get { return _Date; } set { _Date = value; } }

        private Dictionary<string, DesignTabInformation> _DesignTabDictionary = new Dictionary<string, DesignTabInformation>();
        public Dictionary<string, DesignTabInformation> DesignTabDictionary { get { return _DesignTabDictionary; } set { _DesignTabDictionary = value; } }

        /// <summary>
        /// The backing field is public as well as the property, so code can reach the same
        /// dictionary either way, and an assignment through the setter changes what both names
        /// return.
        /// </summary>
        public Dictionary<string, PurchasesDetailExt> _PurchasesDetails = new Dictionary<string, PurchasesDetailExt>();
        public Dictionary<string, PurchasesDetailExt> PurchasesDetails { get { return _PurchasesDetails; } set { _PurchasesDetails = value; } }

        public Dictionary<string, PurchasesPartsExt> _PurchasesParts = new Dictionary<string, PurchasesPartsExt>();
        public Dictionary<string, PurchasesPartsExt> PurchasesParts { get { return _PurchasesParts; } set { _PurchasesParts = value; } }
    }
}
