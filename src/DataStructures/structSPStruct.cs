/*
 * Small enumerations kept together; each numbers its members from zero in declaration order, so
 * the first member is the type's default value.
 */
namespace PurchaseManager.DataStructures
{
    #region TimeData

    public enum TimeDataEnum { Design, Graphics }

    #endregion

    #region UserLevel

    public enum UserEnum { Rep, Internal, Administrator, Developer, Sold, Unknown };

    #endregion

    #region Zoom

    public enum ZoomType { Extents, PrintArea };

    #endregion

    public enum pType { Structure, Freestanding, Swings, Fitness_Equipment, Site_Furnishings };

    public enum eType { R35, R5, RH3, RH5, RV5 };
    public enum eZone { CSA, ASTM };
    /// <summary>
    /// Reordering these ranges would change each member's numeric value.
    /// </summary>
    public enum eAgeRange { Age2_5, Age5_12, Age2_12, Age6_23, Age9_14, Age13plus, Age14plus};
    public enum eMountingType { Surface_Mount, In_Ground};
}
