/*
 * Holds one item attached to a promotion: which item, how many, its description and type, and its
 * discount as a percent or an amount. Each field starts as an empty string or zero rather than
 * null.
 */
namespace PurchaseManager.DataStructures
{
    public class PromoLineItem
    {
        #region Private Members

        private string _ID = string.Empty;
        /// <summary>
        /// This is a text link to the owning promotion's code, and nothing here checks that it
        /// matches the PromoCodeDataExt.PromoLineItems list holding the item.
        /// </summary>
        private string _PromoCode = string.Empty;
        private string _ItemNumber = string.Empty;
        private int _ItemQty = 0;
        private string _ItemDescription = string.Empty;
        /// <summary>
        /// Both discount values are kept as unparsed text, so callers must convert them and decide
        /// which applies when both are filled.
        /// </summary>
        private string _ItemDiscountPercent = string.Empty;
        private string _ItemDiscountAmount = string.Empty;
        private string _ItemType = string.Empty;

        #endregion

        #region Public Properties

        public string ID
        {
            get => _ID;
            set => _ID = value;
        }

        public string PromoCode
        {
            get => _PromoCode;
            set => _PromoCode = value;
        }

        public string ItemNumber
        {
            get => _ItemNumber;
            set => _ItemNumber = value;
        }

        public int ItemQty
        {
            get => _ItemQty;
            set => _ItemQty = value;
        }

        public string ItemDescription
        {
            get => _ItemDescription;
            set => _ItemDescription = value;
        }

        public string ItemDiscountPercent
        {
            get => _ItemDiscountPercent;
            set => _ItemDiscountPercent = value;
        }

        public string ItemDiscountAmount
        {
            get => _ItemDiscountAmount;
            set => _ItemDiscountAmount = value;
        }

        public string ItemType
        {
            get => _ItemType;
            set => _ItemType = value;
        }

        #endregion
    }
}
