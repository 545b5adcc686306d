/*
 * Extends the distributor company record with a lead time and two discount adjustment values, all
 * held only in this class. The lead time starts at -1 and both adjustments start at 1 until
 * assigned.
 */
namespace PurchaseManager.DataStructures
{
    public class DistributorCompanyExt : SQLTables.DistributorCompany
    {
        private int _QuavivanLeadtime = -1;
        public int QuavivanLeadtime
        {
            get { return _QuavivanLeadtime; }
            set { _QuavivanLeadtime = value; }
        }

        private double _DiscountAdjustment = 1;
        public double DiscountAdjustment
        {
            get { return _DiscountAdjustment; }
            set { _DiscountAdjustment = value; }
        }

        private double _SFDiscountAdjustment = 1;
        public double SFDiscountAdjustment
        {
            get { return _SFDiscountAdjustment; }
            set { _SFDiscountAdjustment = value; }
        }
    }
}
