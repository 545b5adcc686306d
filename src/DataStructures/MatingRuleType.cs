/*
 * Four mating rule kinds; OffsetPlus is first and so the default value.
 */
namespace PurchaseManager.DataStructures
{
        public enum MatingRuleType { OffsetPlus, OffsetMinus, OffsetPlusMinus, FixedHeight };

}
