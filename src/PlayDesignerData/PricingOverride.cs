/*
 * Holds one price override as plain get/set properties with no logic of their own. Every text
 * field starts as string.Empty and every number starts at 0D. No setter checks or converts its
 * value, so a caller that fills it from a table row or a line item must do its own parsing and
 * validation.
 */
using System;

namespace PlayDesignerData
{
    /// <summary>
    /// A price override of a design tab (a LineItem of a KCD's price overrides), or a row of the
    /// PlayDesignerOverrideLog table.
    /// </summary>
    public class PricingOverride
    {
        #region Properties
        public String ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        /// <summary>
        /// TimeStamp is kept as text and nothing here parses it, so its format is whatever the
        /// caller stored.
        /// </summary>
        public String TimeStamp
        {
            get { return _TimeStamp; }
            set { _TimeStamp = value; }
        }
        public String ProjectName
        {
            get { return _ProjectName; }
            set { _ProjectName = value; }
        }
        public String HardwareID
        {
            get { return _HardwareID; }
            set { _HardwareID = value; }
        }
        public String KCDFilename
        {
            get { return _KCDFilename; }
            set { _KCDFilename = value; }
        }
        public String DesignTab
        {
            get { return _DesignTab; }
            set { _DesignTab = value; }
        }
        public String Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        /// <summary>
        /// Override, Percent and CostPercent all default to 0D, so an unset value cannot be told
        /// apart from an explicit zero.
        /// </summary>
        public Double Override
        {
            get { return _Override; }
            set { _Override = value; }
        }
        public Double Percent
        {
            get { return _Percent; }
            set { _Percent = value; }
        }
        public Double CostPercent
        {
            get { return _CostPercent; }
            set { _CostPercent = value; }
        }
        public String CostCode
        {
            get { return _CostCode; }
            set { _CostCode = value; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Strings start as string.Empty rather than null, so a property of a fresh instance reads
        /// as empty unless a caller assigns null.
        /// </summary>
        private String _ID = string.Empty;
        private String _TimeStamp = string.Empty;
        private String _ProjectName = string.Empty;
        private String _HardwareID = string.Empty;
        private String _KCDFilename = string.Empty;
        private String _DesignTab = string.Empty;
        private String _Description = string.Empty;
        private Double _Override = 0D;
        private Double _Percent = 0D;
        private Double _CostPercent = 0D;
        private String _CostCode = string.Empty;
        #endregion
    }
}
