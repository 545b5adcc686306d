/*
 * Freight carrier options numbered from zero in declaration order, so inserting a member renumbers
 * the ones after it.
 */
namespace PurchaseManager.DataStructures
{
    public enum FreightCarriersEnum
    {
        Broker,
        XPO,
        USF,
        UPS,
        Titan,
        Estes,
        _125,
        Peninsula,
        FedEx,
        Pickup,
        BestWay,
        OldDominion,
        LTL
    }
}
