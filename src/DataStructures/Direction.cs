/*
 * Four direction values, numbered 0 to 3 in declaration order.
 */
namespace PurchaseManager.DataStructures
{
    public enum Direction
    {
        Up,
        Down,
        Top,
        Bottom
    }
}
