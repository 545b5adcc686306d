/*
 * Carries a processor's details as a flat set of string properties with no logic. Each property
 * reads and writes its own backing field, none depends on another, and the object is filled and
 * read entirely from outside.
 */
using System;

namespace PlayDesignerData
{
    /// <summary>
    /// The properties of a processor as WMI (Win32_Processor) gives them, each as text.
    /// </summary>
    public class CPUInfo
    {
        #region Properties
        /// <summary>
        /// Architecture, Family, ProcessorType, Role and the status fields are kept as text rather
        /// than as numbers or enums, so any meaning a caller draws from them comes from parsing or
        /// matching that text.
        /// </summary>
        public String Architecture
        {
            get { return _Architecture; }
            set { _Architecture = value; }
        }
        public String Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }
        public String CpuStatus
        {
            get { return _CpuStatus; }
            set { _CpuStatus = value; }
        }
        /// <summary>
        /// Clock speeds, voltage, widths, cache size, load and core counts are strings too, so they
        /// sort and compare as text: "800" orders after "1200" because '8' is greater than '1'. A
        /// caller must parse them before doing arithmetic or ranking.
        /// </summary>
        public String CurrentClockSpeed
        {
            get { return _CurrentClockSpeed; }
            set { _CurrentClockSpeed = value; }
        }
        public String CurrentVoltage
        {
            get { return _CurrentVoltage; }
            set { _CurrentVoltage = value; }
        }
        public String DataWidth
        {
            get { return _DataWidth; }
            set { _DataWidth = value; }
        }
        public String Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public String DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; }
        }
        public String ExtClock
        {
            get { return _ExtClock; }
            set { _ExtClock = value; }
        }
        public String Family
        {
            get { return _Family; }
            set { _Family = value; }
        }
        public String L2CacheSize
        {
            get { return _L2CacheSize; }
            set { _L2CacheSize = value; }
        }
        /// <summary>
        /// Holds a single value as last set; a new set overwrites it, so it reflects one moment
        /// rather than any average.
        /// </summary>
        public String LoadPercentage
        {
            get { return _LoadPercentage; }
            set { _LoadPercentage = value; }
        }
        public String Manufacturer
        {
            get { return _Manufacturer; }
            set { _Manufacturer = value; }
        }
        public String MaxClockSpeed
        {
            get { return _MaxClockSpeed; }
            set { _MaxClockSpeed = value; }
        }
        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// Core and logical processor counts are separate values; since both are strings, an empty
        /// value means it was never set, not that the count is zero.
        /// </summary>
        public String NumberOfCores
        {
            get { return _NumberOfCores; }
            set { _NumberOfCores = value; }
        }
        public String NumberOfLogicalProcessors
        {
            get { return _NumberOfLogicalProcessors; }
            set { _NumberOfLogicalProcessors = value; }
        }
        /// <summary>
        /// Stored exactly as given, with no format or length check.
        /// </summary>
        public String ProcessorId
        {
            get { return _ProcessorId; }
            set { _ProcessorId = value; }
        }
        public String ProcessorType
        {
            get { return _ProcessorType; }
            set { _ProcessorType = value; }
        }
        public String Role
        {
            get { return _Role; }
            set { _Role = value; }
        }
        public String SocketDesignation
        {
            get { return _SocketDesignation; }
            set { _SocketDesignation = value; }
        }
        public String Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        public String StatusInfo
        {
            get { return _StatusInfo; }
            set { _StatusInfo = value; }
        }
        public String SystemName
        {
            get { return _SystemName; }
            set { _SystemName = value; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Each field starts as an empty string, so unset properties read as "" rather than null. A
        /// setter given null stores null, so readers that call string methods on a value still need
        /// to allow for it.
        /// </summary>
        private String _Architecture = string.Empty;
        private String _Caption = string.Empty;
        private String _CpuStatus = string.Empty;
        private String _CurrentClockSpeed = string.Empty;
        private String _CurrentVoltage = string.Empty;
        private String _DataWidth = string.Empty;
        private String _Description = string.Empty;
        private String _DeviceID = string.Empty;
        private String _ExtClock = string.Empty;
        private String _Family = string.Empty;
        private String _L2CacheSize = string.Empty;
        private String _LoadPercentage = string.Empty;
        private String _Manufacturer = string.Empty;
        private String _MaxClockSpeed = string.Empty;
        private String _Name = string.Empty;
        private String _NumberOfCores = string.Empty;
        private String _NumberOfLogicalProcessors = string.Empty;
        private String _ProcessorId = string.Empty;
        private String _ProcessorType = string.Empty;
        private String _Role = string.Empty;
        private String _SocketDesignation = string.Empty;
        private String _Status = string.Empty;
        private String _StatusInfo = string.Empty;
        private String _SystemName = string.Empty;
        #endregion
    }
}
