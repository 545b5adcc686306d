/*
 * Holds one shared, process-wide record of the dealer a design-services form is filled in for. The
 * private constructor forces every caller through Instance, so a value set anywhere is seen
 * everywhere.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The dealer (distributor) a design-services form is filled in for: one shared instance.
    /// </summary>
    public class DealerInformation
    {
        /// <summary>
        /// Created eagerly when the type is first used. Being readonly, it is never replaced.
        /// </summary>
        private static readonly DealerInformation _Instance = new DealerInformation();

        private DealerInformation()
        {
        }

        public static DealerInformation Instance
        {
            get { return _Instance; }
        }

        private string _CompanyName = string.Empty;
        public string CompanyName { get { return _CompanyName; } set { _CompanyName = value; } }

        private string _RepAbbrev = string.Empty;
        public string RepAbbrev { get { return _RepAbbrev; } set { _RepAbbrev = value; } }

        private string _SalesContactName = string.Empty;
        public string SalesContactName { get { return _SalesContactName; } set { _SalesContactName = value; } }
    }
}
