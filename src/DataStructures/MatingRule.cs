namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// How a component mates with another: the kind of rule and its value.
    /// </summary>
    public class MatingRule
    {
        public MatingRuleType Type { get; set; }
        public double Value { get; set; }
    }
}
