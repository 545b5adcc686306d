/*
 * Two mate classes; POST is 0 and therefore the default value.
 */
namespace PurchaseManager.DataStructures
{
    public enum MateClass
    {
        POST,
        MATE
    }
}
