/*
 * Holds three separate lists of strings: existing purchase IDs, project numbers and project PO
 * numbers.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class PurchaseUniqueKeys
    {
        /// <summary>
        /// These are plain lists, so nothing here stops duplicates. A lookup with Contains compares
        /// strings case-sensitively and scans the whole list.
        /// </summary>
        private List<string> _ExistingPurchaseIDs = new List<string>();
        public List<string> ExistingPurchaseIDs { get { return _ExistingPurchaseIDs; } set { _ExistingPurchaseIDs = value; } }

        private List<string> _ExistingProjectNumbers = new List<string>();
        public List<string> ExistingProjectNumbers { get { return _ExistingProjectNumbers; } set { _ExistingProjectNumbers = value; } }

        private List<string> _ExistingProjectPONums = new List<string>();
        public List<string> ExistingProjectPONums { get { return _ExistingProjectPONums; } set { _ExistingProjectPONums = value; } }
    }
}
