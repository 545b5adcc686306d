namespace PurchaseManager.DataStructures
{
    public class MeshManager
    {
    }
}
