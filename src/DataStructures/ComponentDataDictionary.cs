namespace PurchaseManager.DataStructures
{
    public class ComponentDataDictionary
    {
        public static ComponentDataDictionary Instance { get; } = new ComponentDataDictionary();
    }
}
