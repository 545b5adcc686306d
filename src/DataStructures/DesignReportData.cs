/*
 * Carries one row of design report figures for a distributor and quote type: overall cost, total,
 * counts and percentages for the original, revision and option groups, each group's total, and
 * sales year to date. Every property only stores and returns its value. Nothing here derives one
 * figure from another, so keeping TotalCount, the percentages and the group totals consistent with
 * each other is up to the code that fills the object.
 */
namespace PurchaseManager.DataStructures
{
    public class DesignReportData
	{
        public DesignReportData() { }

        #region Private Variables
        
        /// <summary>
        /// An ID of -1 is the starting value until a caller assigns one.
        /// </summary>
        private int _ID = -1;
		private string _Distributor = string.Empty;
		private string _QuoteType = string.Empty;
		private double _OverallCost = 0.0;
		private double _Total = 0.0;
		private int _OriginalCount = 0;
		private int _RevisionCount = 0;
		private int _OptionCount = 0;
		/// <summary>
		/// TotalCount is stored independently, so it need not equal OriginalCount + RevisionCount +
		/// OptionCount; for example, counts of 2, 3 and 1 leave it at 0 until it is set to 6.
		/// </summary>
		private int _TotalCount = 0;
		/// <summary>
		/// These percentages are stored as given, not computed from the counts. Whether they are
		/// fractions or values out of 100 is left to the caller.
		/// </summary>
		private double _OriginalPercent = 0.0;
		private double _RevisionPercent = 0.0;
		private double _OptionPercent = 0.0;
		private double _OriginalTotal = 0.0;
		private double _RevisionTotal = 0.0;
		private double _OptionTotal = 0.0;
		private double _SalesYTD = 0.0;
		#endregion // Private Variables

		#region Public Properties

		public int ID
		{
			get
			{
				return _ID;
			}
			set
			{
				_ID = value;
			}
		}

		public string Distributor
		{
			get
			{
				return _Distributor;
			}
			set
			{
				_Distributor = value;
			}
		}

		public string QuoteType
		{
			get
			{
				return _QuoteType;
			}
			set
			{
				_QuoteType = value;
			}
		}

		public double OverallCost
		{
			get
			{
				return _OverallCost;
			}
			set
			{
				_OverallCost = value;
			}
		}

		public double Total
		{
			get
			{
				return _Total;
			}
			set
			{
				_Total = value;
			}
		}

		public int OriginalCount
		{
			get
			{
				return _OriginalCount;
			}
			set
			{
				_OriginalCount = value;
			}
		}

		public int RevisionCount
		{
			get
			{
				return _RevisionCount;
			}
			set
			{
				_RevisionCount = value;
			}
		}

		public int OptionCount
		{
			get
			{
				return _OptionCount;
			}
			set
			{
				_OptionCount = value;
			}
		}

		public int TotalCount
		{
			get
			{
				return _TotalCount;
			}
			set
			{
				_TotalCount = value;
			}
		}

		public double OriginalPercent
		{
			get
			{
				return _OriginalPercent;
			}
			set
			{
				_OriginalPercent = value;
			}
		}

		public double RevisionPercent
		{
			get
			{
				return _RevisionPercent;
			}
			set
			{
				_RevisionPercent = value;
			}
		}

		public double OptionPercent
		{
			get
			{
				return _OptionPercent;
			}
			set
			{
				_OptionPercent = value;
			}
		}

		public double OriginalTotal
		{
			get
			{
				return _OriginalTotal;
			}
			set
			{
				_OriginalTotal = value;
			}
		}

		public double RevisionTotal
		{
			get
			{
				return _RevisionTotal;
			}
			set
			{
				_RevisionTotal = value;
			}
		}

		public double OptionTotal
		{
			get
			{
				return _OptionTotal;
			}
			set
			{
				_OptionTotal = value;
			}
		}

		public double SalesYTD
		{
			get
			{
				return _SalesYTD;
			}
			set
			{
				_SalesYTD = value;
			}
		}
		#endregion // Public Properties
	}
}
