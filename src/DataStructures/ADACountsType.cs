namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The ADA counts of a structure (EC, AC, RC, GC, TC) and their O-prefixed counterparts.
    /// </summary>
    public class ADACountsType
    {
        public int OEC { get; set; }
        public int OAC { get; set; }
        public int ORC { get; set; }
        public int OGC { get; set; }
        public int OTC { get; set; }
        public int EC { get; set; }
        public int AC { get; set; }
        public int RC { get; set; }
        public int GC { get; set; }
        public int TC { get; set; }
    }
}
