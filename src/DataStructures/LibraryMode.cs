/*
 * Two library modes, with COMPONENT as 0 and THEME as 1.
 */
namespace PurchaseManager.DataStructures
{
    public enum LibraryMode
    {
        COMPONENT,
        THEME
    }
}
