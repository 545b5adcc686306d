/*
 * Holds notification settings as flat values: for each kind of notification an on/off flag plus
 * one to three recipient name and e-mail pairs, followed by the mail server's host, port, TLS
 * choice and sign-in. There are ten kinds, each with its own flag: DEV, OF, DR, OP, ENG, PNG, ACT,
 * SHP, CJ and FR. Every flag starts false, and every name, e-mail and sign-in text starts empty.
 * The class only stores values; it does not check that an enabled kind has an e-mail, nor that an
 * address is well formed.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Who is e-mailed for each kind of notification, whether that notification is on, and the
    /// SMTP server the mails go through (port and TLS default as in EmailData).
    /// </summary>
    public class NotificationSettings
    {
        /// <summary>
        /// Both kept as text; nothing in this class updates them when another value changes.
        /// </summary>
        private string _DateModified = string.Empty;
        public string DateModified { get { return _DateModified; } set { _DateModified = value; } }

        private string _ModifiedBy = string.Empty;
        public string ModifiedBy { get { return _ModifiedBy; } set { _ModifiedBy = value; } }

        /// <summary>
        /// Each kind's flag is independent of its names and e-mails: turning a flag off leaves the
        /// recipients in place, and filling in recipients does not turn a flag on.
        /// </summary>
        private bool _DEV_Notification = false;
        public bool DEV_Notification { get { return _DEV_Notification; } set { _DEV_Notification = value; } }

        private string _DEVName = string.Empty;
        public string DEVName { get { return _DEVName; } set { _DEVName = value; } }

        private string _DEVEmail = string.Empty;
        public string DEVEmail { get { return _DEVEmail; } set { _DEVEmail = value; } }

        private bool _OF_Notification = false;
        public bool OF_Notification { get { return _OF_Notification; } set { _OF_Notification = value; } }

        private string _OFName = string.Empty;
        public string OFName { get { return _OFName; } set { _OFName = value; } }

        private string _OFEmail = string.Empty;
        public string OFEmail { get { return _OFEmail; } set { _OFEmail = value; } }

        private bool _DR_Notification = false;
        public bool DR_Notification { get { return _DR_Notification; } set { _DR_Notification = value; } }

        private string _DRName = string.Empty;
        public string DRName { get { return _DRName; } set { _DRName = value; } }

        private string _DREmail = string.Empty;
        public string DREmail { get { return _DREmail; } set { _DREmail = value; } }

        /// <summary>
        /// OP has three numbered recipient pairs, ENG, SHP and CJ have two, and the other kinds
        /// have one; no list here gathers them, so each numbered pair has to be read by name.
        /// </summary>
        private bool _OP_Notification = false;
        public bool OP_Notification { get { return _OP_Notification; } set { _OP_Notification = value; } }

        private string _OP1Name = string.Empty;
        public string OP1Name { get { return _OP1Name; } set { _OP1Name = value; } }

        private string _OP1Email = string.Empty;
        public string OP1Email { get { return _OP1Email; } set { _OP1Email = value; } }

        private string _OP2Name = string.Empty;
        public string OP2Name { get { return _OP2Name; } set { _OP2Name = value; } }

        private string _OP2Email = string.Empty;
        public string OP2Email { get { return _OP2Email; } set { _OP2Email = value; } }

        private string _OP3Name = string.Empty;
        public string OP3Name { get { return _OP3Name; } set { _OP3Name = value; } }

        private string _OP3Email = string.Empty;
        public string OP3Email { get { return _OP3Email; } set { _OP3Email = value; } }

        private bool _ENG_Notification = false;
        public bool ENG_Notification { get { return _ENG_Notification; } set { _ENG_Notification = value; } }

        private string _ENG1Name = string.Empty;
        public string ENG1Name { get { return _ENG1Name; } set { _ENG1Name = value; } }

        private string _ENG1Email = string.Empty;
        public string ENG1Email { get { return _ENG1Email; } set { _ENG1Email = value; } }

        private string _ENG2Name = string.Empty;
        public string ENG2Name { get { return _ENG2Name; } set { _ENG2Name = value; } }

        private string _ENG2Email = string.Empty;
        public string ENG2Email { get { return _ENG2Email; } set { _ENG2Email = value; } }

        private bool _PNG_Notification = false;
        public bool PNG_Notification { get { return _PNG_Notification; } set { _PNG_Notification = value; } }

        private string _PNGName = string.Empty;
        public string PNGName { get { return _PNGName; } set { _PNGName = value; } }

        private string _PNGEmail = string.Empty;
        public string PNGEmail { get { return _PNGEmail; } set { _PNGEmail = value; } }

        private bool _ACT_Notification = false;
        public bool ACT_Notification { get { return _ACT_Notification; } set { _ACT_Notification = value; } }

        private string _ACTName = string.Empty;
        public string ACTName { get { return _ACTName; } set { _ACTName = value; } }

        private string _ACTEmail = string.Empty;
        public string ACTEmail { get { return _ACTEmail; } set { _ACTEmail = value; } }

        private bool _SHP_Notification = false;
        public bool SHP_Notification { get { return _SHP_Notification; } set { _SHP_Notification = value; } }

        private string _SHP1Name = string.Empty;
        public string SHP1Name { get { return _SHP1Name; } set { _SHP1Name = value; } }

        private string _SHP1Email = string.Empty;
        public string SHP1Email { get { return _SHP1Email; } set { _SHP1Email = value; } }

        private string _SHP2Name = string.Empty;
        public string SHP2Name { get { return _SHP2Name; } set { _SHP2Name = value; } }

        private string _SHP2Email = string.Empty;
        public string SHP2Email { get { return _SHP2Email; } set { _SHP2Email = value; } }

        private bool _CJ_Notification = false;
        public bool CJ_Notification { get { return _CJ_Notification; } set { _CJ_Notification = value; } }

        /// <summary>
        /// CJ puts the number after the word (CJName1, CJEmail1) while OP, ENG and SHP put it in
        /// the prefix (OP1Name), so a search by one pattern misses the other.
        /// </summary>
        private string _CJName1 = string.Empty;
        public string CJName1 { get { return _CJName1; } set { _CJName1 = value; } }

        private string _CJEmail1 = string.Empty;
        public string CJEmail1 { get { return _CJEmail1; } set { _CJEmail1 = value; } }

        private string _CJName2 = string.Empty;
        public string CJName2 { get { return _CJName2; } set { _CJName2 = value; } }

        private string _CJEmail2 = string.Empty;
        public string CJEmail2 { get { return _CJEmail2; } set { _CJEmail2 = value; } }

        /// <summary>
        /// FR is the last kind; the server values after it are not tied to any one flag.
        /// </summary>
        private bool _FR_Notification = false;
        public bool FR_Notification { get { return _FR_Notification; } set { _FR_Notification = value; } }

        private string _FRName = string.Empty;
        public string FRName { get { return _FRName; } set { _FRName = value; } }

        private string _FREmail = string.Empty;
        public string FREmail { get { return _FREmail; } set { _FREmail = value; } }

        /// <summary>
        /// Among the server values only the host, user name and password start empty; port and TLS
        /// start filled.
        /// </summary>
        private string _ServerHostName = string.Empty;
        public string ServerHostName { get { return _ServerHostName; } set { _ServerHostName = value; } }

        /// <summary>
        /// 587 with TLS on is the usual SMTP submission pairing, so changing one without the other
        /// can leave them out of step with what the server expects.
        /// </summary>
        private int _ServerPort = 587;
        public int ServerPort { get { return _ServerPort; } set { _ServerPort = value; } }

        private bool _TLS = true;
        public bool TLS { get { return _TLS; } set { _TLS = value; } }

        private string _SMTPUsername = string.Empty;
        public string SMTPUsername { get { return _SMTPUsername; } set { _SMTPUsername = value; } }

        private string _SMTPPassword = string.Empty;
        public string SMTPPassword { get { return _SMTPPassword; } set { _SMTPPassword = value; } }
    }
}
