/*
 * Exposes the what's-new log entries as a list of strings.
 */
using System;
using System.Collections.Generic;

namespace PurchaseManager.UI.Information
{
    public partial class WhatsNew
    {
        #region - Properties -

        /// <summary>
        /// Getter only, so callers cannot replace the list itself.
        /// </summary>
        public List<String> WhatsNewLog { get { return _WhatsNewLog; } }

        #endregion
    }
}
