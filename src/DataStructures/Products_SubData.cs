namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Sub-data of a product, listed per product in MainWindow.ProductSubDataDictionary.
    /// </summary>
    public class Products_SubData
    {
    }
}
