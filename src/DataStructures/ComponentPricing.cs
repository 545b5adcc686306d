/*
 * Keeps shared per-part lookup tables of price, discount and lead time, and wraps a Component2D to
 * expose its display data and mate class. ComponentPricing is static: AddList empties and refills
 * its three dictionaries from a list of pricing records, and other code then reads them by part
 * number. ComponentType reads Name, Family and Category from ComponentDataDictionary, using the
 * wrapped component's file name as the key, and returns a fallback value when the lookup throws.
 * Its mate type is decided once, in the constructor, from the keys of the component's MatesWith
 * table.
 */
using Renci.SshNet.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PurchaseManager.DataStructures
{
    #region ComponentPricing Class

    /// <summary>
    /// Summary description for ComponentPricing.
    /// </summary>
    public static class ComponentPricing
    {
        /// <summary>
        /// When several records share a Part_Number, only the first one's price, discount and lead
        /// time are kept, because later duplicates fail the ContainsKey checks below. A null list
        /// throws at the foreach after the tables are already emptied, which leaves all three
        /// empty.
        /// </summary>
        public static void AddList(List<PlayDesignerPricingExt> prices)
        {
            // All three tables are cleared here, so no entries from earlier calls are kept.
            ComponentPrices.Clear();
            ComponentDiscounts.Clear();
            ComponentLeadTimes.Clear();
            foreach (PlayDesignerPricingExt p in prices)
            {
                if(!ComponentPrices.ContainsKey(p.Part_Number))
                    ComponentPrices.Add(p.Part_Number, p.Price);

                if (!ComponentDiscounts.ContainsKey(p.Part_Number))
                    ComponentDiscounts.Add(p.Part_Number, p.Discount);

                if( !ComponentLeadTimes.ContainsKey(p.Part_Number) )
                    ComponentLeadTimes.Add(p.Part_Number, new LeadTimes() { LeadTime = p.LeadTime });

            }
        }

        public static Dictionary<string, double> ComponentPrices = new Dictionary<string, double>();

        public static Dictionary<string, double> ComponentDiscounts = new Dictionary<string, double>();
        /// <summary>
        /// Each entry wraps the record's LeadTime in a new LeadTimes object with only that member
        /// set.
        /// </summary>
        public static Dictionary<string, LeadTimes> ComponentLeadTimes = new Dictionary<string, LeadTimes>();

    }
    #endregion
    #region ComponentType Class
    public class ComponentType
    {
        public string Name
        {
            get
            {
				// Any exception from the lookup, such as a null Component2D or a lookup failure on
				// the file name, is caught and turned into the text "ERROR".
				try
				{
					return ComponentDataDictionary.Instance[this.Component2D.FileName].Name;
				}
				catch
				{
					return "ERROR";
				}
            }
        }
        public Guid ID
        {
            get
            {
				try
				{
					return this.Component2D.ID;
				}
				catch
				{
					// Every failed read returns a different new Guid, so two reads of a broken
					// component never give equal IDs.
					return Guid.NewGuid();
				}
			}
		}
        public string Family
        {
            get
            {
				try
				{
					return ComponentDataDictionary.Instance[this.Component2D.FileName].Family;
				}
				catch
				{
					return "ERROR";
				}
            }
        }
        public string Category
        {
            get
            {
				try
				{
					return ComponentDataDictionary.Instance[this.Component2D.FileName].Category;
				}
				catch
				{
					return "ERROR";
				}
            }
        }


		#region Private Variables
		private Component2D _Component2D = new Component2D();
		private MateClass _MateType = MateClass.MATE;
		private string _Name = string.Empty;
		private string _Family = string.Empty;
		private Guid _ID = Guid.NewGuid();
		private bool _Attached = false;
		#endregion // Private Variables

		#region Constructors

		/// <summary>
		/// ComponentType Constructor
		/// </summary>
		public ComponentType()    { }

		/// <summary>
		/// MateType stays MATE unless MatesWith has one of the three post keys, in which case it
		/// becomes POST. Setting Component2D later does not recompute it.
		/// </summary>
		public ComponentType(Component2D component)
		{
			_Component2D = component;
			if( _Component2D.MatesWith.Keys.Contains("Posts") ||
				_Component2D.MatesWith.Keys.Contains("Posts - Revolution") ||
				_Component2D.MatesWith.Keys.Contains("Posts - Revolution - No Cap" ) )
			{
				_MateType = MateClass.POST;
			}
		}
		#endregion // Constructors

		public Component2D Component2D
		{
			get
			{
				return _Component2D;
			}
			set
			{
				_Component2D =value;
			}
		}

		public bool Attached
		{
			get
			{
				return _Attached;
			}
			set
			{
				_Attached = value;
			}
		}

		public MateClass MateType
		{
			get
			{
				return _MateType;
			}
			set
			{
				_MateType = value;
			}
		}
	}
	#endregion // ComponentType Class
}
