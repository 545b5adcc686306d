namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// The materials whose colours are counted separately; a ColorableItem's Material is compared
    /// with the upper-case name of a member.
    /// </summary>
    public enum MaterialType
    {
        POWDERCOAT,
        PLAYTUFF
    }
}
