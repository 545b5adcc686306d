/*
 * Four backorder modes, numbered from zero in declaration order.
 */
namespace PurchaseManager.DataStructures
{
    public enum BackorderMode
    {
        OnDockAwaitingParts,
        EditAwaitingParts,
        ShipWithBackorder,
        Backorder,
    }
}
