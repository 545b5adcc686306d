/*
 * NONE comes first, so default(ActiveMountEnum) and any unset field of this type are NONE.
 */
namespace PlayDesignerData
{
    public enum ActiveMountEnum
    {
        NONE,
        IN_GROUND,
        SURFACE_MOUNT
    }
}
