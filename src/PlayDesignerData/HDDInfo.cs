/*
 * Holds one logical disk's details as independent string properties, filled and read from outside
 * with no logic of its own. SystemMemory rides along on each disk object even though it describes
 * the machine, not the drive.
 */
using System;

namespace PlayDesignerData
{
    /// <summary>
    /// The properties of a logical disk as WMI (Win32_LogicalDisk) gives them, each as text, with
    /// the system memory beside them.
    /// </summary>
    public class HDDInfo
    {
        #region Properties
        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public String Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public String SystemName
        {
            get { return _SystemName; }
            set { _SystemName = value; }
        }
        public String VolumeName
        {
            get { return _VolumeName; }
            set { _VolumeName = value; }
        }
        public String VolumeSerialNumber
        {
            get { return _VolumeSerialNumber; }
            set { _VolumeSerialNumber = value; }
        }
        public String FileSystem
        {
            get { return _FileSystem; }
            set { _FileSystem = value; }
        }
        /// <summary>
        /// DriveType and MediaType are kept as text, not enums, so code that branches on them has
        /// to match the exact strings stored.
        /// </summary>
        public String DriveType
        {
            get { return _DriveType; }
            set { _DriveType = value; }
        }
        public String MediaType
        {
            get { return _MediaType; }
            set { _MediaType = value; }
        }
        /// <summary>
        /// Size and FreeSpace are text, so used space needs both parsed first: Size "1000" and
        /// FreeSpace "250" give 750 only after conversion. An empty value, the default, fails a
        /// plain int.Parse.
        /// </summary>
        public String Size
        {
            get { return _Size; }
            set { _Size = value; }
        }
        public String FreeSpace
        {
            get { return _FreeSpace; }
            set { _FreeSpace = value; }
        }
        public String SystemMemory
        {
            get { return _SystemMemory; }
            set { _SystemMemory = value; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Fields start as empty strings, so a disk object that was never filled reads as "" rather
        /// than null.
        /// </summary>
        private String _Name = string.Empty;
        private String _Description = string.Empty;
        private String _SystemName = string.Empty;
        private String _VolumeName = string.Empty;
        private String _VolumeSerialNumber = string.Empty;
        private String _FileSystem = string.Empty;
        private String _DriveType = string.Empty;
        private String _MediaType = string.Empty;
        private String _Size = string.Empty;
        private String _FreeSpace = string.Empty;
        private String _SystemMemory = string.Empty;
        #endregion
    }
}
