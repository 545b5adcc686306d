namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// The second form of the purchase requests window that the shipped purchases and report
    /// selectors also accept. Nothing opens it; it is the purchase requests window itself.
    /// </summary>
    public class ManagePurchaseRequests2 : ManagePurchaseRequests
    {
        public ManagePurchaseRequests2(MainWindow mw, string mode) : base(mw, mode)
        {
        }
    }
}
