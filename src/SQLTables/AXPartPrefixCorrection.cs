using System.Collections.Generic;

namespace SQLTables
{
    /// <summary>
    /// Prefix corrections for one part number: the PlayDesigner prefixes found for it and the
    /// AX prefix each one translates to.
    /// </summary>
    public class AXPartPrefixCorrection
    {
        #region Private Members

        private List<string> _PD_Prefixes = new List<string>();
        private Dictionary<string, string> _TranslationDictionary = new Dictionary<string, string>();

        #endregion

        #region Public Properties

        public List<string> PD_Prefixes
        {
            get { return _PD_Prefixes; }
            set { _PD_Prefixes = value; }
        }

        public Dictionary<string, string> TranslationDictionary
        {
            get { return _TranslationDictionary; }
            set { _TranslationDictionary = value; }
        }

        #endregion
    }
}
