namespace PurchaseManager.DataStructures
{
    public class WireLines : System.Windows.Media.Media3D.ModelVisual3D
    {
    }
}
