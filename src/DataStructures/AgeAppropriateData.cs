using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Per age group: whether a component suits it and its minimum, maximum and preferred design heights.
    /// </summary>
    public class AgeAppropriateData
    {
        public Dictionary<string, string> AgeAppropriateFor { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, int> MinDesignHeight { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> MaxDesignHeight { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> PrefDesignHeight { get; set; } = new Dictionary<string, int>();
    }
}
