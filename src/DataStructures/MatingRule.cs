using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class MatingRule
    {
        public MatingRuleType Type { get; set; }
        public double Value { get; set; }
    }
}
