/*
 * Groups the design tab information and the extended parts rows for one PDF output into two lists,
 * both created empty so items can be added right after construction.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class PDFOutputData
    {
        #region Properties
        public List<DesignTabInformation> DesignTabs
        {
            get { return _DesignTabs; }
            set { _DesignTabs = value; }
        }
        public List<PartsTableExt> Parts
        {
            get { return _Parts; }
            set { _Parts = value; }
        }
        #endregion

        #region Fields
        private List<DesignTabInformation> _DesignTabs = new List<DesignTabInformation>();
        private List<PartsTableExt> _Parts = new List<PartsTableExt>();
        #endregion
    }
}
