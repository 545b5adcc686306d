/*
 * Holds one status entry for a purchase, linked by PurchaseID. It records the status text, when it
 * was set and who set it, all as strings.
 */
namespace PurchaseManager.Tables
{
    public class PurchasesStatus
    {
        public string _ID = string.Empty;
        public string ID { get { return _ID; } set { _ID = value; } }


        public string _PurchaseID = string.Empty;
        public string PurchaseID { get { return _PurchaseID; } set { _PurchaseID = value; } }


        /// <summary>
        /// A new entry starts as "Pending" instead of empty, unlike every other field here, so an
        /// unset status reads as Pending.
        /// </summary>
        public string _Status = "Pending";
        public string Status { get { return _Status; } set { _Status = value; } }


        public string _StatusDate = string.Empty;
        public string StatusDate { get { return _StatusDate; } set { _StatusDate = value; } }


        public string _UpdatedBy = string.Empty;
        public string UpdatedBy { get { return _UpdatedBy; } set { _UpdatedBy = value; } }
    }
}
