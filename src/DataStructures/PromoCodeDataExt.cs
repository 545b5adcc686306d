/*
 * Extends the promo code record with notes, a salesperson, an expiry date and its line items, and
 * exposes the creation date as a parsed DateTime.
 */
using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class PromoCodeDataExt : SQLTables.PromoCodeData
    {
        #region Private Members

        private string _Notes = string.Empty;
        /// <summary>
        /// Starts as an empty list so items can be added without a null check, though the setter
        /// can still replace it with null.
        /// </summary>
        private List<PromoLineItem> _PromoLineItems = new List<PromoLineItem>();
        private string _SalesPerson = string.Empty;
        private string _DateExpired = string.Empty;

        #endregion

        #region Public Properties

        public string Notes
        {
            get => _Notes;
            set => _Notes = value;
        }

        public List<PromoLineItem> PromoLineItems
        {
            get => _PromoLineItems;
            set => _PromoLineItems = value;
        }

        public string SalesPerson
        {
            get => _SalesPerson;
            set => _SalesPerson = value;
        }

        public string DateExpired
        {
            get => _DateExpired;
            set => _DateExpired = value;
        }
        public DateTime DateTimeCreated
        {
            get
            {
                // TryParse uses the current culture, and when DateCreated is null or unparsable
                // the result is DateTime.MinValue rather than an exception.
                DateTime.TryParse(DateCreated, out DateTime Result);
                return Result;
            }
        }

        #endregion

        #region Public Methods

        public PromoCodeDataExt()
        {
            // Default Constructor
        }

        #endregion
    }
}
