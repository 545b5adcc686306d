/*
 * Holds a machine's hardware identifiers for the CPU, disk and BIOS, together with a hardware ID,
 * as plain settable strings with no logic. Each property wraps a private field that starts as an
 * empty string, so an unset value reads as empty rather than null. Nothing here builds HardwareID
 * from the other fields; callers set each value themselves.
 */
namespace PurchaseManager.Utilities
{
    /// <summary>
    /// The hardware fingerprint of a machine: CPU, disk and BIOS identifiers and the hardware ID
    /// built from them.
    /// </summary>
    public class HardwareCredentials
    {
        private string _HardwareID = string.Empty;
        public string HardwareID { get { return _HardwareID; } set { _HardwareID = value; } }

        private string _CPUID = string.Empty;
        public string CPUID { get { return _CPUID; } set { _CPUID = value; } }

        /// <summary>
        /// The disk has three separate fields, for serial, name and ID, and the BIOS has five, each
        /// kept and set independently.
        /// </summary>
        private string _HDD_Serial = string.Empty;
        public string HDD_Serial { get { return _HDD_Serial; } set { _HDD_Serial = value; } }

        private string _HDD_Name = string.Empty;
        public string HDD_Name { get { return _HDD_Name; } set { _HDD_Name = value; } }

        private string _HDD_ID = string.Empty;
        public string HDD_ID { get { return _HDD_ID; } set { _HDD_ID = value; } }

        private string _BIOS_SM = string.Empty;
        public string BIOS_SM { get { return _BIOS_SM; } set { _BIOS_SM = value; } }

        private string _BIOS_Serial = string.Empty;
        public string BIOS_Serial { get { return _BIOS_Serial; } set { _BIOS_Serial = value; } }

        private string _BIOS_Caption = string.Empty;
        public string BIOS_Caption { get { return _BIOS_Caption; } set { _BIOS_Caption = value; } }

        private string _BIOS_Maker = string.Empty;
        public string BIOS_Maker { get { return _BIOS_Maker; } set { _BIOS_Maker = value; } }

        private string _BIOS_ID = string.Empty;
        public string BIOS_ID { get { return _BIOS_ID; } set { _BIOS_ID = value; } }
    }
}
