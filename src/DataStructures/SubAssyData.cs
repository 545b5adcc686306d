/*
 * Carries the details of one part or sub-assembly as plain get/set properties with no logic of its
 * own, so the code that fills it decides what each value means. Strings start empty, numbers start
 * at zero and the nested line-item list starts as an empty list, so a fresh object can be read
 * without null checks. Setters store values without validation or change notification, so views
 * bound to it will not refresh on their own.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class SubAssyData
    {

        private string _Filename = string.Empty;
        private string _PartNumber = string.Empty;
        private string _Description = string.Empty;
        private string _DBA_SubAssyName = string.Empty;
        /// <summary>
        /// Starts as an empty list so items can be added directly; the setter swaps in the caller's
        /// own list object and also accepts null.
        /// </summary>
        private List<BKBMMSTR_LineItem> _DBA_SubAssemblies = new List<BKBMMSTR_LineItem>();
        private string _Note = string.Empty;
        /// <summary>
        /// Qty, Weight and Price are doubles, so totals built from them can carry binary rounding
        /// error, for example 0.1 + 0.2 gives 0.30000000000000004.
        /// </summary>
        private double _Qty = 0.0;
        private double _Weight = 0.0;
        private double _Price = 0.0;
        private string _Unit = string.Empty;
        private string _Color = string.Empty;
        private string _Family = string.Empty;
        private string _Material = string.Empty;
        private string _Prefix = string.Empty;
        private string _Type = string.Empty;
        private string _HDWR = string.Empty;
        private string _PACK = string.Empty;
        private string _PAGE = string.Empty;
        /// <summary>
        /// Defaults to 0, so objects never given a SortOrder tie with each other when sorted on
        /// this value.
        /// </summary>
        private int _SortOrder = 0;

        public string Filename { get { return _Filename; } set { _Filename = value; } }
        public string PartNumber { get { return _PartNumber; } set { _PartNumber = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }
        public string DBA_SubAssyName { get { return _DBA_SubAssyName; } set { _DBA_SubAssyName = value; } } 
        public List<BKBMMSTR_LineItem> DBA_SubAssemblies { get { return _DBA_SubAssemblies; } set { _DBA_SubAssemblies = value; } }
        public string Note { get { return _Note; } set { _Note = value; } }
        public double Qty { get { return _Qty; } set { _Qty = value; } }
        public double Weight { get { return _Weight; } set { _Weight = value; } }
        public double Price { get { return _Price; } set { _Price = value; } }
        public string Unit { get { return _Unit; } set { _Unit = value; } }
        public string Color { get { return _Color; } set { _Color = value; } }
        public string Family { get { return _Family; } set { _Family = value; } }
        public string Material { get { return _Material; } set { _Material = value; } }
        public string Prefix { get { return _Prefix; } set { _Prefix = value; } }
        public string Type { get { return _Type; } set { _Type = value; } }
        public string HDWR { get { return _HDWR; } set { _HDWR = value; } }
        public string PACK { get { return _PACK; } set { _PACK = value; } }
        public string PAGE { get { return _PAGE; } set { _PAGE = value; } }
        public int SortOrder { get { return _SortOrder; } set { _SortOrder = value; } }
    }
}
