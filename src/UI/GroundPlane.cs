/*
 * Empty 3D visual container whose constructor sets nothing up.
 */
using System.Windows.Media.Media3D;
namespace PurchaseManager.UI
{
	public class GroundPlane : ModelVisual3D
	{
		public GroundPlane()
		{
		}
	}
}
