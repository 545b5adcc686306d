/*
 * Two output kinds, with SITEPLAN as 0 and TOPVIEW as 1.
 */
namespace PurchaseManager.DataStructures
{
    public enum OutputType
    {
        SITEPLAN,
        TOPVIEW
    }
}
