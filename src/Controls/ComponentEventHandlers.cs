/*
 * Delegate signatures for handlers that receive the 3D model visual being selected or deselected.
 */
using System.Windows.Media.Media3D;

namespace PurchaseManager.Controls
{
    public delegate void ComponentDeselectedEventHandler(object sender, ModelVisual3D modelVisual3D);

    public delegate void ComponentSelectedEventHandler(object sender, ModelVisual3D modelVisual3D);
}
