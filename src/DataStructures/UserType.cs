/*
 * Holds one user record as settable properties with no logic of its own. Every backing field
 * starts non-null: text at string.Empty, the int fields at 0, KCDDWG at false, User at
 * UserEnum.Rep and UserCredentials at a new HardwareCredentials, the last two types coming from
 * PurchaseManager.Utilities.
 */
using PurchaseManager.Utilities;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A PlayDesigner user as read from the users table, with the hardware the user is registered on.
    /// </summary>
    public class UserType
    {
        private string _ID = string.Empty;
        public string ID { get { return _ID; } set { _ID = value; } }

        private string _UserName = string.Empty;
        public string UserName { get { return _UserName; } set { _UserName = value; } }

        private string _CompanyName = string.Empty;
        public string CompanyName { get { return _CompanyName; } set { _CompanyName = value; } }

        private string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev { get { return _CompanyAbbrev; } set { _CompanyAbbrev = value; } }

        private string _CompanySerial = string.Empty;
        public string CompanySerial { get { return _CompanySerial; } set { _CompanySerial = value; } }

        private string _ContactID = string.Empty;
        public string ContactID { get { return _ContactID; } set { _ContactID = value; } }

        private string _Cypher = string.Empty;
        public string Cypher { get { return _Cypher; } set { _Cypher = value; } }

        private string _Department = string.Empty;
        public string Department { get { return _Department; } set { _Department = value; } }

        private string _UserClass = string.Empty;
        public string UserClass { get { return _UserClass; } set { _UserClass = value; } }

        /// <summary>
        /// A new user counts as UserEnum.Rep until User is set; the text UserClass above is not
        /// kept in step with this value.
        /// </summary>
        private UserEnum _User = UserEnum.Rep;
        public UserEnum User { get { return _User; } set { _User = value; } }

        private string _RegNumber = string.Empty;
        public string RegNumber { get { return _RegNumber; } set { _RegNumber = value; } }

        /// <summary>
        /// PriceAdjustment is text while Pricing below is an int; arithmetic on the adjustment
        /// needs a parse first.
        /// </summary>
        private string _PriceAdjustment = string.Empty;
        public string PriceAdjustment { get { return _PriceAdjustment; } set { _PriceAdjustment = value; } }

        private int _Pricing = 0;
        public int Pricing { get { return _Pricing; } set { _Pricing = value; } }

        private int _AX = 0;
        public int AX { get { return _AX; } set { _AX = value; } }

        private int _PM = 0;
        public int PM { get { return _PM; } set { _PM = value; } }

        private bool _KCDDWG = false;
        public bool KCDDWG { get { return _KCDDWG; } set { _KCDDWG = value; } }

        /// <summary>
        /// Active is an int, not a bool, so callers test it as a number; a new user starts at 0.
        /// </summary>
        private int _Active = 0;
        public int Active { get { return _Active; } set { _Active = value; } }

        /// <summary>
        /// Each UserType builds its own HardwareCredentials at construction, so two new users never
        /// share one unless a caller assigns the same object to both.
        /// </summary>
        private HardwareCredentials _UserCredentials = new HardwareCredentials();
        public HardwareCredentials UserCredentials { get { return _UserCredentials; } set { _UserCredentials = value; } }
    }
}
