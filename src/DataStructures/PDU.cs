namespace PurchaseManager.DataStructures
{
    public class PDU
    {
        public static PDU Instance { get; } = new PDU();
    }
}
