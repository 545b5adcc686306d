/*
 * Three field kinds, numbered 0 to 2 in declaration order.
 */
namespace PurchaseManager.DataStructures
{
    public enum FieldTypes
    {
        Text,
        Color,
        SubItem
    }
}
