/*
 * Holds a user account as plain properties: identity and company fields, hardware descriptors,
 * type and class fields, pricing and status flags, and a nested permissions object. Every value
 * except ID and Permissions is a string that starts empty, so numbers, flags and timestamps are
 * stored as text, and nothing here parses or checks them. Each new instance builds its own
 * PlayDesignerPermissions, so Permissions is not null on a fresh object, though the setter accepts
 * null or another user's object.
 */
namespace SQLTables
{
    /// <summary>
    /// PlayDesigner user record (PlayDesignerUsers table) with the hardware it is registered on.
    /// Pricing, Active, AX and PM are "1" or "0"; PriceAdjustment is the text of a multiplier.
    /// Permissions starts as a set with no access.
    /// </summary>
    public class PlayDesignerUser
    {
        #region Private Members

        /// <summary>
        /// ID is the only integer key; it starts at 0, and this class does not tie it to
        /// Permissions.User_ID.
        /// </summary>
        private int _ID = 0;
        /// <summary>
        /// Company_Name, Company_Abbrev and AccountNum are kept separately, and nothing here checks
        /// that they describe the same company.
        /// </summary>
        private string _Company_Name = string.Empty;
        private string _AccountNum = string.Empty;
        private string _Contact_ID = string.Empty;
        private string _Company_Abbrev = string.Empty;
        /// <summary>
        /// SerialNumber, RegNumber and HardwareID are separate strings; this class never derives
        /// one from another.
        /// </summary>
        private string _SerialNumber = string.Empty;
        private string _User_Name = string.Empty;
        private string _Email = string.Empty;
        /// <summary>
        /// Cypher is stored and returned exactly as set, with no encoding or decoding in this
        /// class.
        /// </summary>
        private string _Cypher = string.Empty;
        private string _Department = string.Empty;
        /// <summary>
        /// The fields from HardwareID down to SystemMemory describe the registered machine. All are
        /// text, so CPU_Cores, CPU_Score, HDD_Space and SystemMemory stay unparsed strings in
        /// whatever format the source wrote.
        /// </summary>
        private string _HardwareID = string.Empty;
        private string _CPU_ID = string.Empty;
        private string _CPU_Name = string.Empty;
        private string _CPU_Family = string.Empty;
        private string _CPU_Cores = string.Empty;
        private string _CPU_Score = string.Empty;
        private string _HDD_Serial = string.Empty;
        private string _HDD_Name = string.Empty;
        private string _HDD_Space = string.Empty;
        private string _HDD_ID = string.Empty;
        private string _BIOS_SM = string.Empty;
        private string _BIOS_Serial = string.Empty;
        private string _BIOS_Caption = string.Empty;
        private string _BIOS_Maker = string.Empty;
        private string _BIOS_ID = string.Empty;
        private string _SystemMemory = string.Empty;
        private string _UserLibrary = string.Empty;
        private string _UserFeatures = string.Empty;
        private string _UserClass = string.Empty;
        /// <summary>
        /// UserType and TrueUserType are independent, so setting one does not change the other.
        /// </summary>
        private string _UserType = string.Empty;
        private string _TrueUserType = string.Empty;
        private string _RegNumber = string.Empty;
        /// <summary>
        /// PriceAdjustment is kept as text; turning it into a multiplier, and handling an unset
        /// value, are left to the code that reads it.
        /// </summary>
        private string _PriceAdjustment = string.Empty;
        /// <summary>
        /// Pricing, Active, AX and PM are strings rather than bools, so any text can be stored; on
        /// a fresh object they are empty, which is neither "1" nor "0".
        /// </summary>
        private string _Pricing = string.Empty;
        private string _Active = string.Empty;
        private string _AX = string.Empty;
        private string _PM = string.Empty;
        /// <summary>
        /// This object is created with the user, so each instance owns a separate permissions
        /// object, and the getter returns that same object, so changes made through
        /// user.Permissions land on this user.
        /// </summary>
        private PlayDesignerPermissions _Permissions = new PlayDesignerPermissions();
        /// <summary>
        /// Version is stored as given; nothing here compares or orders versions.
        /// </summary>
        private string _Version = string.Empty;
        /// <summary>
        /// TimeStamp and ActivityTimeStamp are two independent text stamps; neither is updated
        /// automatically when other properties change.
        /// </summary>
        private string _TimeStamp = string.Empty;
        private string _ActivityTimeStamp = string.Empty;

        #endregion

        #region Public Properties

        /// <summary>
        /// Properties pass values straight through with no validation, trimming or change tracking,
        /// so a null written to a string property is read back as null despite the empty defaults.
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Company_Name
        {
            get { return _Company_Name; }
            set { _Company_Name = value; }
        }

        public string AccountNum
        {
            get { return _AccountNum; }
            set { _AccountNum = value; }
        }

        public string Contact_ID
        {
            get { return _Contact_ID; }
            set { _Contact_ID = value; }
        }

        public string Company_Abbrev
        {
            get { return _Company_Abbrev; }
            set { _Company_Abbrev = value; }
        }

        public string SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; }
        }

        public string User_Name
        {
            get { return _User_Name; }
            set { _User_Name = value; }
        }

        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public string Cypher
        {
            get { return _Cypher; }
            set { _Cypher = value; }
        }

        public string Department
        {
            get { return _Department; }
            set { _Department = value; }
        }

        public string HardwareID
        {
            get { return _HardwareID; }
            set { _HardwareID = value; }
        }

        public string CPU_ID
        {
            get { return _CPU_ID; }
            set { _CPU_ID = value; }
        }

        public string CPU_Name
        {
            get { return _CPU_Name; }
            set { _CPU_Name = value; }
        }

        public string CPU_Family
        {
            get { return _CPU_Family; }
            set { _CPU_Family = value; }
        }

        public string CPU_Cores
        {
            get { return _CPU_Cores; }
            set { _CPU_Cores = value; }
        }

        public string CPU_Score
        {
            get { return _CPU_Score; }
            set { _CPU_Score = value; }
        }

        public string HDD_Serial
        {
            get { return _HDD_Serial; }
            set { _HDD_Serial = value; }
        }

        public string HDD_Name
        {
            get { return _HDD_Name; }
            set { _HDD_Name = value; }
        }

        public string HDD_Space
        {
            get { return _HDD_Space; }
            set { _HDD_Space = value; }
        }

        public string HDD_ID
        {
            get { return _HDD_ID; }
            set { _HDD_ID = value; }
        }

        public string BIOS_SM
        {
            get { return _BIOS_SM; }
            set { _BIOS_SM = value; }
        }

        public string BIOS_Serial
        {
            get { return _BIOS_Serial; }
            set { _BIOS_Serial = value; }
        }

        public string BIOS_Caption
        {
            get { return _BIOS_Caption; }
            set { _BIOS_Caption = value; }
        }

        public string BIOS_Maker
        {
            get { return _BIOS_Maker; }
            set { _BIOS_Maker = value; }
        }

        public string BIOS_ID
        {
            get { return _BIOS_ID; }
            set { _BIOS_ID = value; }
        }

        public string SystemMemory
        {
            get { return _SystemMemory; }
            set { _SystemMemory = value; }
        }

        public string UserLibrary
        {
            get { return _UserLibrary; }
            set { _UserLibrary = value; }
        }

        public string UserFeatures
        {
            get { return _UserFeatures; }
            set { _UserFeatures = value; }
        }

        public string UserClass
        {
            get { return _UserClass; }
            set { _UserClass = value; }
        }

        public string UserType
        {
            get { return _UserType; }
            set { _UserType = value; }
        }

        public string TrueUserType
        {
            get { return _TrueUserType; }
            set { _TrueUserType = value; }
        }

        public string RegNumber
        {
            get { return _RegNumber; }
            set { _RegNumber = value; }
        }

        public string PriceAdjustment
        {
            get { return _PriceAdjustment; }
            set { _PriceAdjustment = value; }
        }

        public string Pricing
        {
            get { return _Pricing; }
            set { _Pricing = value; }
        }

        public string Active
        {
            get { return _Active; }
            set { _Active = value; }
        }

        public string AX
        {
            get { return _AX; }
            set { _AX = value; }
        }

        public string PM
        {
            get { return _PM; }
            set { _PM = value; }
        }

        /// <summary>
        /// The setter replaces the whole object and accepts null; after a null is set, reading a
        /// flag through Permissions throws a NullReferenceException.
        /// </summary>
        public PlayDesignerPermissions Permissions
        {
            get { return _Permissions; }
            set { _Permissions = value; }
        }

        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string TimeStamp
        {
            get { return _TimeStamp; }
            set { _TimeStamp = value; }
        }

        public string ActivityTimeStamp
        {
            get { return _ActivityTimeStamp; }
            set { _ActivityTimeStamp = value; }
        }

        #endregion
    }
}
