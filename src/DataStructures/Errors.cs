/*
 * Gathers error messages in one shared list and later shows each as a modal dialog.
 */
using PurchaseManager.UI;
using PurchaseManager.UI.Helpers;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class Errors
    {
        private List<string> _errorList = new List<string>();

        private Errors()
        {
        }

        /// <summary>
        /// Created once when the type initializes. The private constructor prevents other
        /// instances, so every caller shares this list.
        /// </summary>
        private static readonly Errors _Instance = new Errors();

        public static Errors Instance { get { return _Instance; } }

        public void DisplayErrors()
        {
            // Each message opens its own modal window in insertion order, and the next window
            // waits until the current one closes. The list is cleared only after all of them have
            // been shown.
            foreach (string error in _errorList)
            {
                PurchaseManager.UI.Helpers.MessageWindow mw = new MessageWindow("Quavivan Content Error", error, 300, true);
                mw.ShowDialog();
            }
            _errorList.Clear();
        }

        public void AddError(string error)
        {
            // Exact duplicate texts are skipped, so repeated calls made before DisplayErrors
            // produce a single dialog.
            if (!_errorList.Contains(error))
                _errorList.Add(error);
        }
    }
}
