/*
 * Lock states with LOCKED as 0, which is the type's default value.
 */
namespace PurchaseManager.DataStructures
{
    public enum LockState
    {
        LOCKED,
        UNLOCKED
    }
}
