/*
 * A flat record for one line of a bill of materials with one property per value. Each property
 * wraps a private field and adds no checks or conversions. ID is the only number; every other
 * value is a string that starts empty. So an empty string is what a value that was never set looks
 * like, and any numeric meaning must be parsed by the code that reads it.
 */
namespace PurchaseManager.DataStructures
{
    public class WOBOM_LineItem
    {
		/// <summary>
		/// The only int in the record, defaulting to 0, so an item whose ID was never assigned
		/// reads as 0.
		/// </summary>
		private int _ID = 0;
		public int ID { 
			get { return _ID; } 
			set { _ID = value; } 
		}

		private string _WOBOM_OPER = string.Empty;
		public string WOBOM_OPER { 
			get { return _WOBOM_OPER; } 
			set { _WOBOM_OPER = value; } 
		}
        
		private string _WOBOM_WOPRE = string.Empty;
        public string WOBOM_WOPRE { 
			get { return _WOBOM_WOPRE; } 
			set { _WOBOM_WOPRE = value; } 
		}
       
		private string _WOBOM_WOSUF = string.Empty;
        public string WOBOM_WOSUF { 
			get { return _WOBOM_WOSUF; } 
			set { _WOBOM_WOSUF = value; } 
		}
        
		private string _WOBOM_ASSY = string.Empty;
        public string WOBOM_ASSY { 
			get { return _WOBOM_ASSY; } 
			set { _WOBOM_ASSY = value; } 
		}
        
		private string _WOBOM_LINE = string.Empty;
        public string WOBOM_LINE { 
			get { return _WOBOM_LINE; } 
			set { _WOBOM_LINE = value; } 
		}
        
		private string _WOBOM_COMPCODE = string.Empty;
        public string WOBOM_COMPCODE { 
			get { return _WOBOM_COMPCODE; } 
			set { _WOBOM_COMPCODE = value; } 
		}
        
		private string _WOBOM_START = string.Empty;
        public string WOBOM_START { 
			get { return _WOBOM_START; } 
			set { _WOBOM_START = value; } 
		}
      
		private string _WOBOM_ASSYDESC = string.Empty;
		public string WOBOM_ASSYDESC { 
			get { return _WOBOM_ASSYDESC; } 
			set { _WOBOM_ASSYDESC = value; } 
		}
      
		private string _WOBOM_COMPDESC = string.Empty;
        public string WOBOM_COMPDESC { 
			get { return _WOBOM_COMPDESC; } 
			set { _WOBOM_COMPDESC = value; } 
		}
       
		/// <summary>
		/// Quantities from here on are kept as strings, so they are not checked as numbers on
		/// assignment; a caller doing arithmetic must parse them and handle an empty or non-numeric
		/// value.
		/// </summary>
		private string _WOBOM_QTYPER = string.Empty;
        public string WOBOM_QTYPER { 
			get { return _WOBOM_QTYPER; } 
			set { _WOBOM_QTYPER = value; } 
		}
       
		private string _WOBOM_SCRAPQTY = string.Empty;
        public string WOBOM_SCRAPQTY { 
			get { return _WOBOM_SCRAPQTY; } 
			set { _WOBOM_SCRAPQTY = value; } 
		}
       
		private string _WOBOM_TOTQTY = string.Empty;
        public string WOBOM_TOTQTY { 
			get { return _WOBOM_TOTQTY; } 
			set { _WOBOM_TOTQTY = value; } 
		}
       
		private string _WOBOM_ASSYQTY = string.Empty;
        public string WOBOM_ASSYQTY { 
			get { return _WOBOM_ASSYQTY; } 
			set { _WOBOM_ASSYQTY = value; } 
		}
       
		private string _WOBOM_QTYISSUED = string.Empty;
        public string WOBOM_QTYISSUED { 
			get { return _WOBOM_QTYISSUED; } 
			set { _WOBOM_QTYISSUED = value; } 
		}
      
		private string _WOBOM_ISSUED = string.Empty;
		public string WOBOM_ISSUED { 
			get { return _WOBOM_ISSUED; } 
			set { _WOBOM_ISSUED = value; } 
		}
     
		private string _WOBOM_UM = string.Empty;
        public string WOBOM_UM { 
			get { return _WOBOM_UM; } 
			set { _WOBOM_UM = value; } 
		}
      
		/// <summary>
		/// Like the quantities above, this value is held as raw text, so formatting and precision
		/// are whatever the code assigning it supplied.
		/// </summary>
		private string _WOBOM_EMATCST = string.Empty;
        public string WOBOM_EMATCST { 
			get { return _WOBOM_EMATCST; } 
			set { _WOBOM_EMATCST = value; } 
		}
     
		private string _WOBOM_AMATCST = string.Empty;
        public string WOBOM_AMATCST { 
			get { return _WOBOM_AMATCST; } 
			set { _WOBOM_AMATCST = value; } 
		}
      
		private string _WOBOM_REFERENCE = string.Empty;
        public string WOBOM_REFERENCE { 
			get { return _WOBOM_REFERENCE; } 
			set { _WOBOM_REFERENCE = value; } 
		}
       
		private string _WOBOM_OPTION = string.Empty;
        public string WOBOM_OPTION { 
			get { return _WOBOM_OPTION; } 
			set { _WOBOM_OPTION = value; } 
		}
        
		private string _WOBOM_VEND = string.Empty;
        public string WOBOM_VEND { 
			get { return _WOBOM_VEND; } 
			set { _WOBOM_VEND = value; } 
		}
       
		private string _WOBOM_EXTRA = string.Empty;
        public string WOBOM_EXTRA { 
			get { return _WOBOM_EXTRA; } 
			set { _WOBOM_EXTRA = value; } 
		}
        
		/// <summary>
		/// Stored as text, so sorting by this value compares strings, e.g. "10" sorts before "9".
		/// </summary>
		private string _WOBOM_SEQ = string.Empty;
        public string WOBOM_SEQ { 
			get { return _WOBOM_SEQ; } 
			set { _WOBOM_SEQ = value; } 
		}
       
		private string _WOBOM_REV = string.Empty;
        public string WOBOM_REV { 
			get { return _WOBOM_REV; } 
			set { _WOBOM_REV = value; } 
		}
       
		private string _WOBOM_BINLOC = string.Empty;
        public string WOBOM_BINLOC { 
			get { return _WOBOM_BINLOC; } 
			set { _WOBOM_BINLOC = value; } 
		}



		/// <summary>
		/// The parameterless constructor sets nothing beyond the field initializers, so a new item
		/// has ID 0 and every string empty until a caller assigns them through the setters.
		/// </summary>
		public WOBOM_LineItem() { }
	}
}
