using System;
using System.Collections.Generic;
using System.Linq;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A distributor assigned to a freight group, by abbreviation and account number, optionally
    /// only for some territories. ID stays -1 until the row is read from or written to the table.
    /// </summary>
    public class FreightRepData
    {
        private int _ID = -1;
        public int ID { get { return _ID; } set { _ID = value; } }

        private string _FreightGroup = string.Empty;
        public string FreightGroup { get { return _FreightGroup; } set { _FreightGroup = value; } }

        private string _Abbrev = string.Empty;
        public string Abbrev { get { return _Abbrev; } set { _Abbrev = value; } }

        private string _AccountNum = string.Empty;
        public string AccountNum { get { return _AccountNum; } set { _AccountNum = value; } }

        private string _Territories = string.Empty;
        public string Territories { get { return _Territories; } set { _Territories = value; } }

        private bool _New = false;
        public bool New { get { return _New; } set { _New = value; } }

        /// <summary>
        /// Territories split at the commas, upper-cased, read afresh on every call; empty when no
        /// territory is given (the group then holds for every territory).
        /// </summary>
        public List<string> TerritoryList
        {
            get
            {
                return Territories.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(t => t.Trim().ToUpper()).Where(t => t != string.Empty).ToList();
            }
        }
    }
}
