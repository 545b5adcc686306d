/*
 * Holds one part's components on a quote in three separate forms: the raw SQL result text, an
 * ordered list of (component, count) pairs, and a dictionary of counts keyed by part number. None
 * of the three is derived from another, so whoever fills one has to fill or update the others to
 * keep them consistent.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class OrderComponents
    {
        private string _ID = string.Empty;
        public string ID { 
            get { return _ID; } 
            set { _ID = value; }
        }

        private string _QuoteNumber = string.Empty;
        public string QuoteNumber { 
            get { return _QuoteNumber; }
            set { _QuoteNumber = value; }
        }

        private string _PartNumber = string.Empty;
        public string PartNumber { 
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }

        // Components listed as SQL results
        private string _Components = string.Empty;
        public string Components { 
            get { return _Components; }
            set { _Components = value; }
        }

        // Components listed as a list of tuples with Component and its count
        private List<(string, int)> _ComponentsList = new List<(string, int)>();
        /// <summary>
        /// The list keeps insertion order and allows the same component to appear more than once,
        /// unlike ComponentsDictionary.
        /// </summary>
        public List<(string, int)> ComponentsList { 
            get { return _ComponentsList; }
            set { _ComponentsList = value; }
        }

        // Components listed by part number and the count
        private Dictionary<string, int> _ComponentsDictionary = new Dictionary<string, int>();
        /// <summary>
        /// One count per key; adding an existing part number with Add throws, while assigning
        /// through the indexer replaces the count.
        /// </summary>
        public Dictionary<string, int> ComponentsDictionary { 
            get { return _ComponentsDictionary; }
            set { _ComponentsDictionary = value; }
        }
    }
}
