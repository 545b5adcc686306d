namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The stored value of a user permission: 0 no access, 1 full access, 2 simulation (the
    /// window opens but its data cannot be changed).
    /// </summary>
    public enum PermissionLevel
    {
        None = 0,
        Enabled = 1,
        Denied = 2,
    }
}
