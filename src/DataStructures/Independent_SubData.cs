namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Sub-data standing on its own, listed in MainWindow.IndependentSubDataDictionary.
    /// </summary>
    public class Independent_SubData
    {
    }
}
