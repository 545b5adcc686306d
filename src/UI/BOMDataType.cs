namespace PurchaseManager.UI
{
    public class BOMDataType
    {
    }
}
