/*
 * Maps short system-type codes to display names through a fixed dictionary, and Instance exposes
 * one shared converter.
 */
using System.Collections.Generic;

namespace PurchaseManager.Utilities
{
    public class FieldConverter
    {

        //Constructors

        static readonly FieldConverter _Instance = new FieldConverter();

        public FieldConverter()
        {

        }

        //Properties

        public static FieldConverter Instance
        {
            get { return _Instance; }
        }

        //Methods

        private Dictionary<string, string> SystemTypeDictionary = new Dictionary<string, string>() {
            { "R35", "Round-3.5" },
            { "R5", "Round-5" },
            { "RH3", "Revolution Hybrid 3" },
            { "RH5", "Revolution Hybrid 5" },
            { "RV5", "Revolution" },
        };

        /// <summary>
        /// Lookup is case-sensitive and unknown codes pass through: "R5" gives "Round-5", while
        /// "r5" or "X9" come back unchanged. A null code throws from the dictionary.
        /// </summary>
        public string GetSystemTypeName(string systemType)
        {
            if (SystemTypeDictionary.ContainsKey(systemType))
                return SystemTypeDictionary[systemType];
            else
                return systemType;
        }
    }
}
