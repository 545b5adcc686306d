/*
 * Holds one machine's identification values as plain strings: company name, Windows user name, and
 * the BIOS serial, caption, ID, model and maker. Each property is a plain get/set over its own
 * private backing field, with no validation or trimming. A property that is never assigned reads
 * back as an empty string rather than null, but an explicit null assignment is stored and returned
 * as null.
 */
using System;

namespace PurchaseManager.Utilities
{
    /// <summary>
    /// 端末の型式情報.
    /// </summary>
    public class BIOSdata
    {
        #region Public Properties

        /// <summary>
        /// 社名（名前）
        /// </summary>
        public String Company_Name
        {
            get
            {
            return _Company_Name;
            }
            set
            {
            _Company_Name = value;
            }
        }
        /// <summary>
        /// Windowsユーザー名.
        /// </summary>
        public String User_Name
        {
            get
            {
            return _User_Name;
            }
            set
            {
            _User_Name = value;
            }
        }
        /// <summary>
        /// BIOSシリアル
        /// </summary>
        public String BIOS_Serial
        {
            get
            {
            return _BIOS_Serial;
            }
            set
            {
            _BIOS_Serial = value;
            }
        }
        /// <summary>
        /// BIOS名
        /// </summary>
        public String BIOS_Caption
        {
            get {
            return _BIOS_Caption;
            }
            set {
            _BIOS_Caption = value;
            }
        }
        /// <summary>
        /// プロセッサーID
        /// </summary>
        public String BIOS_ID
        {
            get
            {
            return _BIOS_ID;
            }
            set
            {
            _BIOS_ID = value;
            }
        }
        /// <summary>
        /// 機種名
        /// </summary>
        public String BIOS_SM
        {
            get
            {
            return _BIOS_SM;
            }
            set
            {
            _BIOS_SM = value;
            }
        }
        /// <summary>
        /// メーカー名
        /// </summary>
        public String BIOS_Maker
        {
            get
            {
            return _BIOS_Maker;
            }
            set
            {
            _BIOS_Maker = value;
            }
        }
        #endregion /Public Properties

        #region Private Members

        /// <summary>
        /// Every backing field starts as String.Empty so that callers can read or concatenate any
        /// property before it is filled without a null check.
        /// </summary>
        private String _Company_Name = String.Empty;
        private String _User_Name = String.Empty;
        private String _BIOS_Serial = String.Empty;
        private String _BIOS_Caption = String.Empty;
        private String _BIOS_ID = String.Empty;
        private String _BIOS_SM = String.Empty;
        private String _BIOS_Maker = String.Empty;
        #endregion /Private Members

        #region Public Methods

        /// <summary>
        /// Takes no arguments and does nothing itself; callers fill the properties afterwards, and
        /// any property they skip keeps its empty-string default.
        /// </summary>
        public BIOSdata()
        {
        }

        #endregion /Public Methods

    }
}
