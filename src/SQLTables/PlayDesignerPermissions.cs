/*
 * Carries one user's permission flags as plain integer properties, each backed by a private field
 * that starts at 0. The setters store any int without checks, so a value outside the documented
 * range, such as 3 or -1, is kept as given. User_ID and User_Name identify whose flags these are.
 * PlayDesignerUser builds one of these objects for each new user record, so a fresh user holds 0
 * in every flag.
 */
namespace SQLTables
{
    /// <summary>
    /// Permissions of one PlayDesigner user (PlayDesignerUsers.Permissions table).
    /// Each permission is 0 (no access), 1 (full access) or 2 (simulation).
    /// </summary>
    public class PlayDesignerPermissions
    {
        #region Private Members

        /// <summary>
        /// ID is this permissions row's own key, separate from User_ID; both start at 0 and a fresh
        /// object keeps that until a caller sets them.
        /// </summary>
        private int _ID = 0;
        /// <summary>
        /// User_ID is not checked against any user here, and nothing in this class ties it to
        /// PlayDesignerUser.ID, so matching the two is up to the code that fills them.
        /// </summary>
        private int _User_ID = 0;
        /// <summary>
        /// User_Name is a separate string from the user record's User_Name, so assigning one does
        /// not change the other.
        /// </summary>
        private string _User_Name = string.Empty;
        /// <summary>
        /// The flags from here down all use the same int field with a zero default; adding a
        /// permission means a new field and a matching property, with no central list to update in
        /// this class.
        /// </summary>
        private int _PurchaseManager = 0;
        private int _ManagePurchaseRequests = 0;
        private int _ProcessPurchaseRequests = 0;
        private int _ManagePlayDesignerPricing = 0;
        private int _ManageFreight = 0;
        private int _QuoteFreight = 0;
        private int _ManageSubAssemblies = 0;
        private int _ManageSubComponents = 0;
        private int _ManageQuoteItems = 0;
        private int _ManagePurchaseParts = 0;
        private int _ManageSpecLinks = 0;
        private int _ManageGeneralSpecs = 0;
        private int _ManageSpecifications = 0;
        /// <summary>
        /// PlayViewer and the two PlayViewer* flags are independent ints; nothing here makes the
        /// sub-flags depend on PlayViewer being set.
        /// </summary>
        private int _PlayViewer = 0;
        private int _PlayViewerQuoteRequests = 0;
        private int _PlayViewerUsers = 0;
        private int _ManageDistributorData = 0;
        private int _LeadTimes = 0;
        private int _DesignServices = 0;
        /// <summary>
        /// ManagePermissions is stored like every other flag; this class does not stop it from
        /// being set while the other flags stay at 0.
        /// </summary>
        private int _ManagePermissions = 0;
        private int _EditTables = 0;
        private int _Announcements = 0;
        private int _PDMAccess = 0;
        private int _ManagePlayDesignerVersionData = 0;
        private int _ManagePlayDesignerUsers = 0;
        private int _ManagePromoCodes = 0;
        private int _ManageQuoteReminders = 0;
        private int _ManagePartsQuotes = 0;
        private int _ManagePurchasing = 0;

        #endregion

        #region Public Properties

        /// <summary>
        /// Properties are plain pass-throughs with no validation or change notification, so a value
        /// written is exactly the value read back.
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public int User_ID
        {
            get { return _User_ID; }
            set { _User_ID = value; }
        }

        public string User_Name
        {
            get { return _User_Name; }
            set { _User_Name = value; }
        }

        /// <summary>
        /// PurchaseManager is separate from ManagePurchaseRequests, ProcessPurchaseRequests and
        /// ManagePurchasing; each is read and written on its own.
        /// </summary>
        public int PurchaseManager
        {
            get { return _PurchaseManager; }
            set { _PurchaseManager = value; }
        }

        public int ManagePurchaseRequests
        {
            get { return _ManagePurchaseRequests; }
            set { _ManagePurchaseRequests = value; }
        }

        public int ProcessPurchaseRequests
        {
            get { return _ProcessPurchaseRequests; }
            set { _ProcessPurchaseRequests = value; }
        }

        public int ManagePlayDesignerPricing
        {
            get { return _ManagePlayDesignerPricing; }
            set { _ManagePlayDesignerPricing = value; }
        }

        public int ManageFreight
        {
            get { return _ManageFreight; }
            set { _ManageFreight = value; }
        }

        public int QuoteFreight
        {
            get { return _QuoteFreight; }
            set { _QuoteFreight = value; }
        }

        public int ManageSubAssemblies
        {
            get { return _ManageSubAssemblies; }
            set { _ManageSubAssemblies = value; }
        }

        public int ManageSubComponents
        {
            get { return _ManageSubComponents; }
            set { _ManageSubComponents = value; }
        }

        public int ManageQuoteItems
        {
            get { return _ManageQuoteItems; }
            set { _ManageQuoteItems = value; }
        }

        public int ManagePurchaseParts
        {
            get { return _ManagePurchaseParts; }
            set { _ManagePurchaseParts = value; }
        }

        public int ManageSpecLinks
        {
            get { return _ManageSpecLinks; }
            set { _ManageSpecLinks = value; }
        }

        public int ManageGeneralSpecs
        {
            get { return _ManageGeneralSpecs; }
            set { _ManageGeneralSpecs = value; }
        }

        public int ManageSpecifications
        {
            get { return _ManageSpecifications; }
            set { _ManageSpecifications = value; }
        }

        public int PlayViewer
        {
            get { return _PlayViewer; }
            set { _PlayViewer = value; }
        }

        public int PlayViewerQuoteRequests
        {
            get { return _PlayViewerQuoteRequests; }
            set { _PlayViewerQuoteRequests = value; }
        }

        public int PlayViewerUsers
        {
            get { return _PlayViewerUsers; }
            set { _PlayViewerUsers = value; }
        }

        public int ManageDistributorData
        {
            get { return _ManageDistributorData; }
            set { _ManageDistributorData = value; }
        }

        public int LeadTimes
        {
            get { return _LeadTimes; }
            set { _LeadTimes = value; }
        }

        public int DesignServices
        {
            get { return _DesignServices; }
            set { _DesignServices = value; }
        }

        public int ManagePermissions
        {
            get { return _ManagePermissions; }
            set { _ManagePermissions = value; }
        }

        public int EditTables
        {
            get { return _EditTables; }
            set { _EditTables = value; }
        }

        public int Announcements
        {
            get { return _Announcements; }
            set { _Announcements = value; }
        }

        /// <summary>
        /// PDMAccess uses the same zero-default int field as the others, and no mapping to any
        /// outside system happens here.
        /// </summary>
        public int PDMAccess
        {
            get { return _PDMAccess; }
            set { _PDMAccess = value; }
        }

        public int ManagePlayDesignerVersionData
        {
            get { return _ManagePlayDesignerVersionData; }
            set { _ManagePlayDesignerVersionData = value; }
        }

        public int ManagePlayDesignerUsers
        {
            get { return _ManagePlayDesignerUsers; }
            set { _ManagePlayDesignerUsers = value; }
        }

        public int ManagePromoCodes
        {
            get { return _ManagePromoCodes; }
            set { _ManagePromoCodes = value; }
        }

        public int ManageQuoteReminders
        {
            get { return _ManageQuoteReminders; }
            set { _ManageQuoteReminders = value; }
        }

        public int ManagePartsQuotes
        {
            get { return _ManagePartsQuotes; }
            set { _ManagePartsQuotes = value; }
        }

        public int ManagePurchasing
        {
            get { return _ManagePurchasing; }
            set { _ManagePurchasing = value; }
        }

        #endregion
    }
}
