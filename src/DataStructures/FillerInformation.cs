namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A filler's height and whether it is the long one.
    /// </summary>
    public class FillerInformation
    {
        public bool LongLength { get; set; }
        public int Height { get; set; }
    }
}
