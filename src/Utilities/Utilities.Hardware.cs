/*
 * Reads processor, BIOS, baseboard and logical-disk properties from WMI and turns them into plain
 * text, dictionaries and a machine identifier. The identifier is built by slicing the first
 * processor's ID around the volume serial number of one drive. GetPlayDesignerCredentials packs
 * that same identifier together with the raw parts it came from and four BIOS values. The
 * single-value getters each run their own query and return the first readable value, "---" for a
 * null property, or a labelled Unknown text. getCPUInfo and getHDDInfo write into static fields
 * shared across calls and format them into multi-line summaries, while getCPUData and getHDDData
 * return every non-empty property plus a combined "Info" entry; GetSystemMemory refreshes the
 * memory figure that getHDDInfo prints.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using Newtonsoft.Json;
using Renci.SshNet;
using System.Linq;
using PlayDesignerData;

namespace PurchaseManager.Utilities
{
    /// <summary>
    /// Holds no instance state; everything shared lives in the three static fields at the bottom,
    /// which static initializers set before they are first read. No locking surrounds them, so
    /// calls to getCPUInfo, getHDDInfo or GetSystemMemory running at the same time write into the
    /// same objects.
    /// </summary>
    public static class Hardware
    {
        #region Member Functions
        //retrieves the hard drive ID of the local computer   
        public static string getUniqueID(string drive)
        {
            // An empty argument means "pick a drive automatically"; only string.Empty triggers the
            // search, so a null drive skips it and then throws a NullReferenceException at the
            // EndsWith check below.
            if (drive == string.Empty)
            {
                //find first local fixed disk
                foreach (DriveInfo compDrive in DriveInfo.GetDrives())
                {
                    // The first drive in GetDrives order that reports IsReady is chosen, whatever
                    // its drive type, so a ready removable or network drive listed earlier would
                    // be taken; if none is ready, drive stays empty and is passed on unchanged.
                    if (compDrive.IsReady)
                    {
                        // RootDirectory text has the form "C:\", which the trim below reduces to
                        // the bare letter the WMI lookups expect.
                        drive = compDrive.RootDirectory.ToString();
                        break;
                    }
                }
            }
            // Trimming two characters turns "C:\" (length 3) into "C"; a bare letter such as "D"
            // passes through untouched, but "D:" without the backslash is not trimmed and would
            // yield the device id "D::" in getVolumeSerial, so callers pass either a bare letter
            // or a full root.
            if (drive.EndsWith(":\\"))
            {
                //C:\ -> C
                drive = drive.Substring(0, drive.Length - 2);
            }

            // The volume serial comes straight from WMI; a failure in that lookup is not caught
            // here, so this method throws rather than returning a partial identifier.
            string volumeSerialNumber = getVolumeSerial(drive);
            // getCPUID catches failures of its own query, but returns an empty string when the
            // query lists no processor, and the slicing below then throws.
            string cpuId = getCPUID();
            // Rearranges the CPU ID around the volume serial: for a 16-character ID
            // "0123456789ABCDEF" and serial "A1B2C3D4", Substring(13) gives "DEF", Substring(1,4)
            // gives "1234" and Substring(4,4) gives "4567", producing "DEF1234A1B2C3D44567". The
            // ID must be at least 13 characters long or Substring throws
            // ArgumentOutOfRangeException.
            string uniqueID = cpuId.Substring(13) + cpuId.Substring(1, 4) + volumeSerialNumber + cpuId.Substring(4, 4);
            return uniqueID;
        }
        /// <summary>
        /// Repeats getUniqueID's drive selection and identifier formula and adds the volume name
        /// and BIOS strings. HardwareID equals getUniqueID's result for the same drive only as long
        /// as the two formulas stay identical, so a change to one has to be copied to the other.
        /// </summary>
        public static HardwareCredentials GetPlayDesignerCredentials(string drive)
        {
            // Same empty-string rule as getUniqueID: a null argument is not searched for and fails
            // at EndsWith.
            if (drive == string.Empty)
            {
                //find first local fixed disk
                foreach (DriveInfo compDrive in DriveInfo.GetDrives())
                {
                    if (compDrive.IsReady)
                    {
                        drive = compDrive.RootDirectory.ToString();
                        break;
                    }
                }
            }
            // Same trim as in getUniqueID: "C:\" becomes "C", and a bare letter is left as it is.
            if (drive.EndsWith(":\\"))
            {
                //C:\ -> C
                drive = drive.Substring(0, drive.Length - 2);
            }

            // Volume serial and volume name each open their own WMI object for the same letter; a
            // failed lookup ends the call before any credentials are built, while a null property
            // comes back as "Unknown".
            string volumeSerialNumber = getVolumeSerial(drive);
            string volumeName = getVolumeName(drive);
            string cpuId = getCPUID();
            // Identical slicing to getUniqueID, so the same 13-character minimum applies to cpuId;
            // the full unsliced cpuId is stored separately in CPUID.
            string uniqueID = cpuId.Substring(13) + cpuId.Substring(1, 4) + volumeSerialNumber + cpuId.Substring(4, 4);
            // Runs five separate Win32_BIOS queries; each field ends up as the value, "---" or a
            // labelled Unknown text, because the getters catch failures of individual property
            // reads.
            BIOSdata biosData = getBIOSData();

            // Carries the raw CPU ID, volume serial and volume name next to the derived
            // HardwareID, so every input to the identifier is present in the returned object.
            HardwareCredentials creds = new HardwareCredentials() {
                CPUID = cpuId,
                HDD_Serial = volumeSerialNumber,
                HDD_Name = volumeName,
                HardwareID = uniqueID,
                BIOS_SM = biosData.BIOS_SM,
                BIOS_Serial = biosData.BIOS_Serial,
                BIOS_Caption = biosData.BIOS_Caption,
                BIOS_Maker = biosData.BIOS_Maker
            };


            return creds;
        }
        /// <summary>
        /// Returns the SerialNumber of the first Win32_BIOS instance whose property can be read.
        /// The result takes one of three shapes: the value itself, "---" when the property exists
        /// but is null, or "BIOS Serial Number: Unknown" when no instance yields a value.
        /// </summary>
        public static string GetBIOSSerial()
        {
            // A fresh searcher is created on every call, so nothing is cached and each call
            // reaches WMI again; the searcher's Get sits outside the try, so a failure of the
            // query itself reaches the caller.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM  Win32_BIOS");

            foreach (ManagementObject share in searcher.Get()) {
                try
                {
                    // GetPropertyValue is evaluated twice, once for the null test and once for the
                    // text; the return exits on the first instance, so any further BIOS instances
                    // are never read.
                    return share.GetPropertyValue("SerialNumber") != null ? share.GetPropertyValue("SerialNumber").ToString() : "---";
                }
                catch { }

            }
            // Reached only when the query returns no instances or every property read threw; this
            // text includes its own label, whereas a successful value is returned bare.
            return "BIOS Serial Number: Unknown";
        }
        /// <summary>
        /// Same first-readable-instance pattern as GetBIOSSerial, reading SMBIOSBIOSVersion;
        /// getBIOSData stores the result as BIOS_SM.
        /// </summary>
        public static string GetBIOSSMBIOS()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS");

            foreach (ManagementObject share in searcher.Get()) {
                try {
                    // The null test and the read hit the same property; a throw from either is
                    // swallowed and the loop moves to the next instance.
                    return share.GetPropertyValue("SMBIOSBIOSVersion") != null ? share.GetPropertyValue("SMBIOSBIOSVersion").ToString() : "---";
                }
                catch { }

            }
            // Labelled fallback when no instance produced a value, distinct from the "---"
            // returned for a null property.
            return "SMBIOS Version: Unknown";
        }
        /// <summary>
        /// Reads IdentificationCode with the same first-readable-instance pattern; getBIOSData
        /// stores it as BIOS_ID.
        /// </summary>
        public static string GetBIOSSIDCODE()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS");

            foreach (ManagementObject share in searcher.Get()) {
                try {
                    return share.GetPropertyValue("IdentificationCode") != null ? share.GetPropertyValue("IdentificationCode").ToString() : "---"; ;
                }
                catch { }
            }
            // Fallback text for an empty query result or when every read threw.
            return "Identification Code: Unknown";
        }
        /// <summary>
        /// Reads Caption with the same pattern; getBIOSData stores it as BIOS_Caption, which
        /// GetPlayDesignerCredentials copies on.
        /// </summary>
        public static string GetBIOScaption()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS");

            foreach (ManagementObject share in searcher.Get()) {
                try {
                    return share.GetPropertyValue("Caption") != null ? share.GetPropertyValue("Caption").ToString() : "---";
                }
                catch { }
            }
            return "BIOS Caption: Unknown";
        }
        /// <summary>
        /// Reads Manufacturer from Win32_BIOS with the same pattern; GetBoardMaker reads the
        /// property of the same name from Win32_BaseBoard instead.
        /// </summary>
        public static string GetBIOSMaker()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS");

            foreach (ManagementObject share in searcher.Get()) {
                try {
                    return share.GetPropertyValue("Manufacturer") != null ? share.GetPropertyValue("Manufacturer").ToString() : "---";
                }
                catch { }
            }

            // Labelled fallback; the "BIOS" prefix keeps it apart from GetBoardMaker's fallback
            // text.
            return "BIOS Maker: Unknown";
        }
        /// <summary>
        /// Collects five BIOS strings through five independent queries; none depends on another, so
        /// their order inside the initializer does not matter, and each field falls back to its own
        /// getter's text when no value is found.
        /// </summary>
        public static BIOSdata getBIOSData()
        {
            BIOSdata data = new BIOSdata() { BIOS_Serial = GetBIOSSerial(), BIOS_Caption = GetBIOScaption(), BIOS_ID = GetBIOSSIDCODE(), BIOS_SM = GetBIOSSMBIOS(), BIOS_Maker = GetBIOSMaker() };

            return data;
        }
        /// <summary>
        /// Queries Win32_BaseBoard instead of Win32_BIOS but follows the same rule: the first
        /// readable instance's Manufacturer, "---" for null, or a labelled fallback.
        /// </summary>
        public static string GetBoardMaker()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard");

            foreach (ManagementObject share in searcher.Get()) {
                try {
                    // A throw while reading is swallowed so the loop can try another baseboard
                    // instance, if the query returned more than one.
                    return share.GetPropertyValue("Manufacturer") != null ? share.GetPropertyValue("Manufacturer").ToString() : "---";
                }
                catch { }
            }
            return "Board Maker: Unknown";
        }
        /// <summary>
        /// Reads the baseboard SerialNumber with the same three-way result as the BIOS getters.
        /// </summary>
        public static string GetBoardSerNo()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard");

            foreach (ManagementObject share in searcher.Get()) {
                try {
                    return share.GetPropertyValue("SerialNumber") != null ? share.GetPropertyValue("SerialNumber").ToString() : "---";
                }
                catch { }
            }
            // This fallback label differs from GetBIOSSerial's "BIOS Serial Number: Unknown", so
            // the two failure texts can be told apart.
            return "Serial Number: Unknown";
        }
        /// <summary>
        /// Reads the baseboard Product property, returned bare, as "---" when null, or as the
        /// labelled fallback.
        /// </summary>
        public static string GetBoardID()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard");

            foreach (ManagementObject share in searcher.Get()) {
                try {
                    return share.GetPropertyValue("Product") != null ? share.GetPropertyValue("Product").ToString() : "---";
                }
                catch { }
            }
            return "Product: Unknown";
        }
        
        //method to retrieve the logical disk's volume serial number
        public static string getVolumeSerial(string drive)                        
        {
            // Builds a WMI object path from the letter: drive "C" gives
            // win32_logicaldisk.deviceid="C:", so callers must pass the bare letter, not "C:" or
            // "C:\".
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
            // Get binds the object to the live disk; it is not wrapped in a try, so a letter WMI
            // cannot bind surfaces as an exception here and passes on to getUniqueID or
            // GetPlayDesignerCredentials.
            disk.Get();
            // A null serial comes back as "Unknown", and that text then becomes part of the
            // hardware ID built by the callers.
            string volumeSerialNumber = disk["VolumeSerialNumber"] != null ? disk["VolumeSerialNumber"].ToString() : "Unknown";
            // Disposed right after the read because the value has already been copied into a
            // string.
            disk.Dispose();
            return volumeSerialNumber;
        }
        /// <summary>
        /// Same path construction and error behaviour as getVolumeSerial, returning the volume
        /// label, or "Unknown" when the label property is null.
        /// </summary>
        public static string getVolumeName(string drive) 
        {
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
            disk.Get();
            string volumeName = disk["VolumeName"] != null ? disk["VolumeName"].ToString() : "Unknown";
            disk.Dispose();
            return volumeName;
        }
        // retrieve the CPU's unique id from microprocessor      
        public static string getCPUID()
        {
            // Starts empty so that, if the query succeeds but lists no processors, the empty
            // string is what comes back.
            string cpuID = "";
            try
            {
                // ManagementClass over win32_processor enumerates one instance per processor; only
                // the first is used below.
                var mbs = new ManagementClass("win32_processor");
                var mbsList = mbs.GetInstances();
                foreach (var mbo in mbsList)
                {
                    // The break keeps the first instance's processorID; a null Value makes
                    // ToString throw, which lands in the catch and yields the fixed fallback.
                    if (cpuID == "") { cpuID = mbo.Properties["processorID"].Value.ToString(); break; }
                }
            }
            catch
            {
                // Every machine whose processor query fails gets this same fixed text, so the
                // CPU-derived parts of getUniqueID are identical across all such machines; its 16
                // characters are enough for the slicing there.
                cpuID = "ZYARFBFF00020XX7";
            }
            return cpuID;
        }
        /// <summary>
        /// Reads NumberOfCores from each processor instance in turn; every successful read
        /// overwrites the previous one, so with several processor instances the result is the last
        /// instance's count, not a total.
        /// </summary>
        public static int getCPUCores()
        {
            // This starting value does not survive: int.TryParse always assigns its out variable
            // and sets 0 when the text does not parse, so a missing or unreadable count returns 0.
            int NumberOfCores = 1;
            var mbs = new ManagementClass("win32_processor");
            var mbsList = mbs.GetInstances();
            // A local CPUInfo serves as scratch space, so this method leaves the shared _CPU_Info
            // untouched.
            CPUInfo cpuinfo = new CPUInfo();
            foreach (var mbo in mbsList)
            {
                try
                {
                    // A null property throws inside ToString and is skipped by the empty catch,
                    // leaving the last good value in place.
                    cpuinfo.NumberOfCores = mbo.Properties["NumberOfCores"].Value.ToString();
                }
                catch { }
            }
            // Parses whatever text the loop left behind; for example "8" gives 8.
            int.TryParse(cpuinfo.NumberOfCores, out NumberOfCores);
            return NumberOfCores;
        }
        /// <summary>
        /// Same loop as getCPUCores but for NumberOfLogicalProcessors: the last readable instance
        /// wins and nothing is summed.
        /// </summary>
        public static int getLogicalCPUCores()
        {
            // As in getCPUCores, TryParse overwrites this with 0 when the stored text does not
            // parse.
            int NumberOfLogicalProcessors = 1;
            var mbs = new ManagementClass("win32_processor");
            var mbsList = mbs.GetInstances();
            CPUInfo cpuinfo = new CPUInfo();
            foreach (var mbo in mbsList)
            {
                try
                {
                    // A throw here is swallowed, keeping the value from an earlier instance if
                    // there was one.
                    cpuinfo.NumberOfLogicalProcessors = mbo.Properties["NumberOfLogicalProcessors"].Value.ToString();
                }
                catch { }
            }
            int.TryParse(cpuinfo.NumberOfLogicalProcessors, out NumberOfLogicalProcessors);
            return NumberOfLogicalProcessors;
        }
        /// <summary>
        /// Fills the shared _CPU_Info from the first processor instance that can be read in full
        /// and returns a three-line summary. Decoded fields keep the raw code with a label
        /// appended, e.g. Architecture "9" becomes "9 (x64)".
        /// </summary>
        public static string getCPUInfo()
        {
            var mbs = new ManagementClass("win32_processor");
            var mbsList = mbs.GetInstances();

            
            foreach (var mbo in mbsList)
            {
                
                // Each instance gets its own try: a required property that is null throws at
                // ToString, the half-filled _CPU_Info is left as it is, and the loop tries the
                // next instance.
                try {
                    #region CPU Properties

                    
                    // Only the listed codes get a label; any other value, such as "4", stays as
                    // the bare number because this switch has no default, unlike the one in
                    // getCPUData.
                    _CPU_Info.Architecture = mbo.Properties["Architecture"].Value.ToString();
                    switch(_CPU_Info.Architecture)
                    {
                        case "0":
                            _CPU_Info.Architecture += " (x86)";
                            break;
                        case "1":
                            _CPU_Info.Architecture += " (MIPS)";
                            break;
                        case "2":
                            _CPU_Info.Architecture += " (Alpha)";
                            break;
                        case "3":
                            _CPU_Info.Architecture += " (PowerPC)";
                            break;
                        case "5":
                            _CPU_Info.Architecture += " (ARM)";
                            break;
                        case "6":
                            _CPU_Info.Architecture += " (Itanium-based systems)";
                            break;
                        case "9":
                            _CPU_Info.Architecture += " (x64)";
                            break;
                    }
                    _CPU_Info.Caption = mbo.Properties["Caption"].Value.ToString();
                    // CpuStatus codes 0 through 7 are all covered here; any other value remains
                    // unlabelled.
                    _CPU_Info.CpuStatus = mbo.Properties["CpuStatus"].Value.ToString();
                    switch (_CPU_Info.CpuStatus)
                    {
                        case "0":
                            _CPU_Info.CpuStatus += " (Unknown)";
                            break;
                        case "1":
                            _CPU_Info.CpuStatus += " (CPU Enabled)";
                            break;
                        case "2":
                            _CPU_Info.CpuStatus += " (CPU Disabled by User via BIOS Setup)";
                            break;
                        case "3":
                            _CPU_Info.CpuStatus += " (CPU Disabled by BIOS (POST Error))";
                            break;
                        case "4":
                            _CPU_Info.CpuStatus += " (CPU Is Idle)";
                            break;
                        case "5":
                            _CPU_Info.CpuStatus += " (Reserved)";
                            break;
                        case "6":
                            _CPU_Info.CpuStatus += " (Reserved)";
                            break;
                        case "7":
                            _CPU_Info.CpuStatus += " (Other)";
                            break;
                    }
                    // These properties are read without a null test, so a null in any of them ends
                    // this instance's attempt through the catch below.
                    _CPU_Info.CurrentClockSpeed = mbo.Properties["CurrentClockSpeed"].Value.ToString();
                    _CPU_Info.CurrentVoltage = mbo.Properties["CurrentVoltage"].Value.ToString();
                    _CPU_Info.DataWidth = mbo.Properties["DataWidth"].Value.ToString();
                    _CPU_Info.Description = mbo.Properties["Description"].Value.ToString();
                    _CPU_Info.DeviceID = mbo.Properties["DeviceID"].Value.ToString();
                    _CPU_Info.ExtClock = mbo.Properties["ExtClock"].Value.ToString();

                    // Family codes that the switch does not list remain plain numbers. This table
                    // and the one in getCPUData are separate copies, so a label changed in one has
                    // to be changed in the other by hand.
                    _CPU_Info.Family = mbo.Properties["Family"].Value.ToString();
                    switch (_CPU_Info.Family)
                    {
                        case "1":
                            _CPU_Info.Family += " (Other)";
                            break;
                        case "2":
                            _CPU_Info.Family += " (Unknown)";
                            break;
                        case "3":
                            _CPU_Info.Family += " (8086)";
                            break;
                        case "4":
                            _CPU_Info.Family += " (8286)";
                            break;
                        case "5":
                            _CPU_Info.Family += " (Intel386™ Processor)";
                            break;
                        case "6":
                            _CPU_Info.Family += " (Intel486™ Processor)";
                            break;
                        case "7":
                            _CPU_Info.Family += " (8087)";
                            break;
                        case "8":
                            _CPU_Info.Family += " (80287)";
                            break;
                        case "9":
                            _CPU_Info.Family += " (80387)";
                            break;
                        case "10":
                            _CPU_Info.Family += " (80487)";
                            break;
                        case "11":
                            _CPU_Info.Family += " (Pentium Brand)";
                            break;
                        case "12":
                            _CPU_Info.Family += " (Pentium Pro)";
                            break;
                        case "13":
                            _CPU_Info.Family += " (Pentium II)";
                            break;
                        case "14":
                            _CPU_Info.Family += " (Pentium Processor with MMX™ Technology)";
                            break;
                        case "15":
                            _CPU_Info.Family += " (Celeron™)";
                            break;
                        case "16":
                            _CPU_Info.Family += " (Pentium II Xeon™)";
                            break;
                        case "17":
                            _CPU_Info.Family += " (Pentium III)";
                            break;
                        case "18":
                            _CPU_Info.Family += " (M1 Family)";
                            break;
                        case "19":
                            _CPU_Info.Family += " (M2 Family)";
                            break;
                        case "24":
                            _CPU_Info.Family += " (AMD Duron™ Processor Family)";
                            break;
                        case "25":
                            _CPU_Info.Family += " (K5 Family)";
                            break;
                        case "26":
                            _CPU_Info.Family += " (K6 Family)";
                            break;
                        case "27":
                            _CPU_Info.Family += " (K6-2)";
                            break;
                        case "28":
                            _CPU_Info.Family += " (K6-3)";
                            break;
                        case "29":
                            _CPU_Info.Family += " (AMD Athlon™ Processor Family)";
                            break;
                        case "30":
                            _CPU_Info.Family += " (AMD2900 Family)";
                            break;
                        case "31":
                            _CPU_Info.Family += " (K6-2+)";
                            break;
                        case "32":
                            _CPU_Info.Family += " (Power PC Family)";
                            break;
                        case "33":
                            _CPU_Info.Family += " (Power PC 601)";
                            break;
                        case "34":
                            _CPU_Info.Family += " (Power PC 603)";
                            break;
                        case "35":
                            _CPU_Info.Family += " (Power PC 603+)";
                            break;
                        case "36":
                            _CPU_Info.Family += " (Power PC 604)";
                            break;
                        case "37":
                            _CPU_Info.Family += " (Power PC 620)";
                            break;
                        case "38":
                            _CPU_Info.Family += " (Power PC X704)";
                            break;
                        case "39":
                            _CPU_Info.Family += " (Power PC 750)";
                            break;
                        case "48":
                            _CPU_Info.Family += " (Alpha Family)";
                            break;
                        case "49":
                            _CPU_Info.Family += " (Alpha 21064)";
                            break;
                        case "50":
                            _CPU_Info.Family += " (Alpha 21066)";
                            break;
                        case "51":
                            _CPU_Info.Family += " (Alpha 21164)";
                            break;
                        case "52":
                            _CPU_Info.Family += " (Alpha 21164PC)";
                            break;
                        case "53":
                            _CPU_Info.Family += " (Alpha 21164a)";
                            break;
                        case "54":
                            _CPU_Info.Family += " (Alpha 21264)";
                            break;
                        case "55":
                            _CPU_Info.Family += " (Alpha 21364)";
                            break;
                        case "64":
                            _CPU_Info.Family += " (MIPS Family)";
                            break;
                        case "65":
                            _CPU_Info.Family += " (MIPS R4000)";
                            break;
                        case "66":
                            _CPU_Info.Family += " (MIPS R4200)";
                            break;
                        case "67":
                            _CPU_Info.Family += " (MIPS R4400)";
                            break;
                        case "68":
                            _CPU_Info.Family += " (MIPS R4600)";
                            break;
                        case "69":
                            _CPU_Info.Family += " (MIPS R10000)";
                            break;
                        case "80":
                            _CPU_Info.Family += " (SPARC Family)";
                            break;
                        case "81":
                            _CPU_Info.Family += " (SuperSPARC)";
                            break;
                        case "82":
                            _CPU_Info.Family += " (microSPARC II)";
                            break;
                        case "83":
                            _CPU_Info.Family += " (microSPARC IIep)";
                            break;
                        case "84":
                            _CPU_Info.Family += " ( UltraSPARC)";
                            break;
                        case "85":
                            _CPU_Info.Family += " (ltraSPARC II)";
                            break;
                        case "86":
                            _CPU_Info.Family += " (UltraSPARC IIi)";
                            break;
                        case "87":
                            _CPU_Info.Family += " (UltraSPARC III)";
                            break;
                        case "88":
                            _CPU_Info.Family += " (UltraSPARC IIIi)";
                            break;
                        case "96":
                            _CPU_Info.Family += " (68040)";
                            break;
                        case "97":
                            _CPU_Info.Family += " (68xxx Family)";
                            break;
                        case "98":
                            _CPU_Info.Family += " (68000)";
                            break;
                        case "99":
                            _CPU_Info.Family += " (68010)";
                            break;
                        case "100":
                            _CPU_Info.Family += " (68020)";
                            break;
                        case "101":
                            _CPU_Info.Family += " (68030)";
                            break;
                        case "112":
                            _CPU_Info.Family += " (Hobbit Family)";
                            break;
                        case "120":
                            _CPU_Info.Family += " (Crusoe™ TM5000 Family)";
                            break;
                        case "121":
                            _CPU_Info.Family += " (Crusoe™ TM3000 Family)";
                            break;
                        case "122":
                            _CPU_Info.Family += " (Efficeon™ TM8000 Family)";
                            break;
                        case "128":
                            _CPU_Info.Family += " (Weitek)";
                            break;
                        case "130":
                            _CPU_Info.Family += " (Itanium™ Process)";
                            break;
                        case "131":
                            _CPU_Info.Family += " (AMD Athlon™ 64 Processor)";
                            break;
                        case "132":
                            _CPU_Info.Family += " (AMD Opteron™ Processor Family)";
                            break;
                        case "144":
                            _CPU_Info.Family += " (PA-RISC Family)";
                            break;
                        case "145":
                            _CPU_Info.Family += " (PA-RISC 8500)";
                            break;
                        case "146":
                            _CPU_Info.Family += " (PA-RISC 8000)";
                            break;
                        case "147":
                            _CPU_Info.Family += " (PA-RISC 7300LC)";
                            break;
                        case "148":
                            _CPU_Info.Family += " (PA-RISC 7200)";
                            break;
                        case "149":
                            _CPU_Info.Family += " (PA-RISC 7100LC)";
                            break;
                        case "150":
                            _CPU_Info.Family += " (PA-RISC 7100)";
                            break;
                        case "160":
                            _CPU_Info.Family += " (V30 Family)";
                            break;
                        case "176":
                            _CPU_Info.Family += " (Pentium III Xeon™ Processor)";
                            break;
                        case "177":
                            _CPU_Info.Family += " (Pentium III Processor with Intel SpeedStep™ Technology)";
                            break;
                        case "178":
                            _CPU_Info.Family += " (Pentium 4)";
                            break;
                        case "179":
                            _CPU_Info.Family += " (Intel Xeon™)";
                            break;
                        case "180":
                            _CPU_Info.Family += " (AS400 Family)";
                            break;
                        case "181":
                            _CPU_Info.Family += " (Intel Xeon™ Processor MP)";
                            break;
                        case "182":
                            _CPU_Info.Family += " (AMD Athlon™ XP Family)";
                            break;
                        case "183":
                            _CPU_Info.Family += " (AMD Athlon™ MP Family)";
                            break;
                        case "184":
                            _CPU_Info.Family += " (Intel Itanium 2)";
                            break;
                        case "185":
                            _CPU_Info.Family += " (Intel Pentium M Processor)";
                            break;
                        case "190":
                            _CPU_Info.Family += " (K7)";
                            break;
                        case "198":
                            _CPU_Info.Family += " (Intel Core™ i7-2760QM)";
                            break;
                        case "200":
                            _CPU_Info.Family += " (IBM390 Family)";
                            break;
                        case "201":
                            _CPU_Info.Family += " (G4)";
                            break;
                        case "202":
                            _CPU_Info.Family += " (G5)";
                            break;
                        case "203":
                            _CPU_Info.Family += " (G6)";
                            break;
                        case "204":
                            _CPU_Info.Family += " (z/Architecture Base)";
                            break;
                        case "250":
                            _CPU_Info.Family += " (i860)";
                            break;
                        case "251":
                            _CPU_Info.Family += " (i960)";
                            break;
                        case "260":
                            _CPU_Info.Family += " (SH-3)";
                            break;
                        case "261":
                            _CPU_Info.Family += " (SH-4)";
                            break;
                        case "280":
                            _CPU_Info.Family += " (ARM)";
                            break;
                        case "281":
                            _CPU_Info.Family += " (StrongARM)";
                            break;
                        case "300":
                            _CPU_Info.Family += " (6x86)";
                            break;
                        case "301":
                            _CPU_Info.Family += " (MediaGX)";
                            break;
                        case "302":
                            _CPU_Info.Family += " (MII)";
                            break;
                        case "320":
                            _CPU_Info.Family += " (WinChip)";
                            break;
                        case "350":
                            _CPU_Info.Family += " (DSP)";
                            break;
                        case "500":
                            _CPU_Info.Family += " (Video Processor)";
                            break;
                    }
                    // Read without a null test, so a processor reporting no L2 size fails the
                    // whole instance rather than leaving this field blank.
                    _CPU_Info.L2CacheSize = mbo.Properties["L2CacheSize"].Value.ToString();
                    // LoadPercentage alone gets a substitute: a null reading is stored as "0", so
                    // this field is always assigned on every successful pass.
                    if (!(mbo.Properties["LoadPercentage"].Value == null)) _CPU_Info.LoadPercentage = mbo.Properties["LoadPercentage"].Value.ToString(); else { _CPU_Info.LoadPercentage = "0"; }
                    _CPU_Info.Manufacturer = mbo.Properties["Manufacturer"].Value.ToString();
                    _CPU_Info.MaxClockSpeed = mbo.Properties["MaxClockSpeed"].Value.ToString();
                    _CPU_Info.Name = mbo.Properties["Name"].Value.ToString();
                    // Stored as text here for the summary; getCPUCores and getLogicalCPUCores
                    // query the same properties on their own and do not read these fields.
                    _CPU_Info.NumberOfCores = mbo.Properties["NumberOfCores"].Value.ToString();
                    _CPU_Info.NumberOfLogicalProcessors = mbo.Properties["NumberOfLogicalProcessors"].Value.ToString();
                    _CPU_Info.ProcessorId = mbo.Properties["ProcessorId"].Value.ToString();
                    // ProcessorType codes 1 through 6 get a label; other values stay bare.
                    _CPU_Info.ProcessorType = mbo.Properties["ProcessorType"].Value.ToString();
                    switch(_CPU_Info.ProcessorType)
                    {
                        case "1":
                            _CPU_Info.ProcessorType += " (Other)";
                            break;
                        case "2":
                            _CPU_Info.ProcessorType += " (Unknown)";
                            break;
                        case "3":
                            _CPU_Info.ProcessorType += " (Central Processor)";
                            break;
                        case "4":
                            _CPU_Info.ProcessorType += " (Math Processor)";
                            break;
                        case "5":
                            _CPU_Info.ProcessorType += " (DSP Processor)";
                            break;
                        case "6":
                            _CPU_Info.ProcessorType += " (Video Processor)";
                            break;
                    }
                    // These four fields are set only when WMI supplies a value, so a null leaves
                    // whatever an earlier call stored in the shared _CPU_Info, and the summary can
                    // show a socket text from that earlier call.
                    if (!(mbo.Properties["Role"].Value == null)) _CPU_Info.Role = mbo.Properties["Role"].Value.ToString();
                    if (!(mbo.Properties["SocketDesignation"].Value == null)) _CPU_Info.SocketDesignation = mbo.Properties["SocketDesignation"].Value.ToString();
                    if (!(mbo.Properties["Status"].Value == null)) _CPU_Info.Status = mbo.Properties["Status"].Value.ToString();
                    if (!(mbo.Properties["StatusInfo"].Value == null)) _CPU_Info.StatusInfo = mbo.Properties["StatusInfo"].Value.ToString();
                    // If StatusInfo still holds an earlier labelled text such as "3 (Enabled)", it
                    // matches no case, so no second label is appended.
                    switch(_CPU_Info.StatusInfo) {
                        case "1":
                            _CPU_Info.StatusInfo += " (Other)";
                            break;
                        case "2":
                            _CPU_Info.StatusInfo += " (Unknown)";
                            break;
                        case "3":
                            _CPU_Info.StatusInfo += " (Enabled)";
                            break;
                        case "4":
                            _CPU_Info.StatusInfo += " (Disabled)";
                            break;
                        case "5":
                            _CPU_Info.StatusInfo += " (Not Applicable)";
                            break;
                    }
                    // SystemName is read without a null test, so it too can end the attempt for
                    // this instance.
                    _CPU_Info.SystemName = mbo.Properties["SystemName"].Value.ToString();

                    
                    #endregion CPU Properties
                    // Returning inside the loop means only the first fully readable processor is
                    // described. Only Name, CurrentClockSpeed, both core counts, SocketDesignation
                    // and ProcessorId reach the text; the other fields set above stay only in
                    // _CPU_Info.
                    return "Name: " + _CPU_Info.Name + Environment.NewLine + "Clock Speed: " + _CPU_Info.CurrentClockSpeed + " Ghz., Cores: " + _CPU_Info.NumberOfCores + ", Logical Cores: " + _CPU_Info.NumberOfLogicalProcessors + Environment.NewLine + "CPU Socket: " + _CPU_Info.SocketDesignation + ", Processor ID: " + _CPU_Info.ProcessorId;
                }
                catch { }
                
            }
            // Reached when there are no processor instances or every instance threw; callers then
            // get an empty string, not an exception.
            return string.Empty;
        }
        /// <summary>
        /// Returns every non-empty property of the first processor instance that can be read, keyed
        /// by WMI property name, with the codes for Architecture, CpuStatus, Family, ProcessorType
        /// and StatusInfo given a label, plus an "Info" entry holding all pairs as text. Unlike
        /// getCPUInfo it touches no shared field.
        /// </summary>
        public static Dictionary<string,string> getCPUData()
        {
            var mbs = new ManagementClass("win32_processor");
            var mbsList = mbs.GetInstances();
            foreach (var mbo in mbsList)
            {
                try {
                     
                    // A new dictionary per instance, so a failure midway through one processor
                    // discards its partial entries before the next is tried.
                    Dictionary<string, string> dictData = new Dictionary<string, string>();
                    foreach (var property in mbo.Properties)
                    {
                        string key = string.Empty;
                        string value = string.Empty;

                        // Null and empty properties are left out entirely, so callers must check
                        // for a key before reading it; array-valued properties pass this test and
                        // are stored as their ToString text.
                        if (property.Value == null || property.Value.ToString() == string.Empty) continue;
                        key = property.Name.ToString();
                        value = property.Value.ToString();

                        // Each decoding switch below has a default that appends " (Unknown)", so
                        // an unlisted code like "4" becomes "4 (Unknown)" here, whereas getCPUInfo
                        // leaves it bare.
                        if (key == "Architecture")
                        {
                            switch (value)
                            {
                                case "0":
                                    value += " (x86)";
                                    break;
                                case "1":
                                    value += " (MIPS)";
                                    break;
                                case "2":
                                    value += " (Alpha)";
                                    break;
                                case "3":
                                    value += " (PowerPC)";
                                    break;
                                case "5":
                                    value += " (ARM)";
                                    break;
                                case "6":
                                    value += " (Itanium-based systems)";
                                    break;
                                case "9":
                                    value += " (x64)";
                                    break;
                                default:
                                    value += " (Unknown)";
                                    break;
                            }
                        }
                        
                        // CpuStatus uses the same labels as getCPUInfo, plus the " (Unknown)"
                        // default for values outside 0 to 7.
                        if (key == "CpuStatus")
                        {
                            switch (value)
                            {
                                case "0":
                                    value += " (Unknown)";
                                    break;
                                case "1":
                                    value += " (CPU Enabled)";
                                    break;
                                case "2":
                                    value += " (CPU Disabled by User via BIOS Setup)";
                                    break;
                                case "3":
                                    value += " (CPU Disabled by BIOS (POST Error))";
                                    break;
                                case "4":
                                    value += " (CPU Is Idle)";
                                    break;
                                case "5":
                                    value += " (Reserved)";
                                    break;
                                case "6":
                                    value += " (Reserved)";
                                    break;
                                case "7":
                                    value += " (Other)";
                                    break;
                                default:
                                    value += " (Unknown)";
                                    break;
                            }
                        }
                        
                        // Same Family labels as in getCPUInfo; codes missing from the list fall to
                        // the default and read as, for example, "107 (Unknown)".
                        if (key == "Family")
                        {
                            switch (value)
                            {
                                case "1":
                                    value += " (Other)";
                                    break;
                                case "2":
                                    value += " (Unknown)";
                                    break;
                                case "3":
                                    value += " (8086)";
                                    break;
                                case "4":
                                    value += " (8286)";
                                    break;
                                case "5":
                                    value += " (Intel386™ Processor)";
                                    break;
                                case "6":
                                    value += " (Intel486™ Processor)";
                                    break;
                                case "7":
                                    value += " (8087)";
                                    break;
                                case "8":
                                    value += " (80287)";
                                    break;
                                case "9":
                                    value += " (80387)";
                                    break;
                                case "10":
                                    value += " (80487)";
                                    break;
                                case "11":
                                    value += " (Pentium Brand)";
                                    break;
                                case "12":
                                    value += " (Pentium Pro)";
                                    break;
                                case "13":
                                    value += " (Pentium II)";
                                    break;
                                case "14":
                                    value += " (Pentium Processor with MMX™ Technology)";
                                    break;
                                case "15":
                                    value += " (Celeron™)";
                                    break;
                                case "16":
                                    value += " (Pentium II Xeon™)";
                                    break;
                                case "17":
                                    value += " (Pentium III)";
                                    break;
                                case "18":
                                    value += " (M1 Family)";
                                    break;
                                case "19":
                                    value += " (M2 Family)";
                                    break;
                                case "24":
                                    value += " (AMD Duron™ Processor Family)";
                                    break;
                                case "25":
                                    value += " (K5 Family)";
                                    break;
                                case "26":
                                    value += " (K6 Family)";
                                    break;
                                case "27":
                                    value += " (K6-2)";
                                    break;
                                case "28":
                                    value += " (K6-3)";
                                    break;
                                case "29":
                                    value += " (AMD Athlon™ Processor Family)";
                                    break;
                                case "30":
                                    value += " (AMD2900 Family)";
                                    break;
                                case "31":
                                    value += " (K6-2+)";
                                    break;
                                case "32":
                                    value += " (Power PC Family)";
                                    break;
                                case "33":
                                    value += " (Power PC 601)";
                                    break;
                                case "34":
                                    value += " (Power PC 603)";
                                    break;
                                case "35":
                                    value += " (Power PC 603+)";
                                    break;
                                case "36":
                                    value += " (Power PC 604)";
                                    break;
                                case "37":
                                    value += " (Power PC 620)";
                                    break;
                                case "38":
                                    value += " (Power PC X704)";
                                    break;
                                case "39":
                                    value += " (Power PC 750)";
                                    break;
                                case "48":
                                    value += " (Alpha Family)";
                                    break;
                                case "49":
                                    value += " (Alpha 21064)";
                                    break;
                                case "50":
                                    value += " (Alpha 21066)";
                                    break;
                                case "51":
                                    value += " (Alpha 21164)";
                                    break;
                                case "52":
                                    value += " (Alpha 21164PC)";
                                    break;
                                case "53":
                                    value += " (Alpha 21164a)";
                                    break;
                                case "54":
                                    value += " (Alpha 21264)";
                                    break;
                                case "55":
                                    value += " (Alpha 21364)";
                                    break;
                                case "64":
                                    value += " (MIPS Family)";
                                    break;
                                case "65":
                                    value += " (MIPS R4000)";
                                    break;
                                case "66":
                                    value += " (MIPS R4200)";
                                    break;
                                case "67":
                                    value += " (MIPS R4400)";
                                    break;
                                case "68":
                                    value += " (MIPS R4600)";
                                    break;
                                case "69":
                                    value += " (MIPS R10000)";
                                    break;
                                case "80":
                                    value += " (SPARC Family)";
                                    break;
                                case "81":
                                    value += " (SuperSPARC)";
                                    break;
                                case "82":
                                    value += " (microSPARC II)";
                                    break;
                                case "83":
                                    value += " (microSPARC IIep)";
                                    break;
                                case "84":
                                    value += " ( UltraSPARC)";
                                    break;
                                case "85":
                                    value += " (ltraSPARC II)";
                                    break;
                                case "86":
                                    value += " (UltraSPARC IIi)";
                                    break;
                                case "87":
                                    value += " (UltraSPARC III)";
                                    break;
                                case "88":
                                    value += " (UltraSPARC IIIi)";
                                    break;
                                case "96":
                                    value += " (68040)";
                                    break;
                                case "97":
                                    value += " (68xxx Family)";
                                    break;
                                case "98":
                                    value += " (68000)";
                                    break;
                                case "99":
                                    value += " (68010)";
                                    break;
                                case "100":
                                    value += " (68020)";
                                    break;
                                case "101":
                                    value += " (68030)";
                                    break;
                                case "112":
                                    value += " (Hobbit Family)";
                                    break;
                                case "120":
                                    value += " (Crusoe™ TM5000 Family)";
                                    break;
                                case "121":
                                    value += " (Crusoe™ TM3000 Family)";
                                    break;
                                case "122":
                                    value += " (Efficeon™ TM8000 Family)";
                                    break;
                                case "128":
                                    value += " (Weitek)";
                                    break;
                                case "130":
                                    value += " (Itanium™ Process)";
                                    break;
                                case "131":
                                    value += " (AMD Athlon™ 64 Processor)";
                                    break;
                                case "132":
                                    value += " (AMD Opteron™ Processor Family)";
                                    break;
                                case "144":
                                    value += " (PA-RISC Family)";
                                    break;
                                case "145":
                                    value += " (PA-RISC 8500)";
                                    break;
                                case "146":
                                    value += " (PA-RISC 8000)";
                                    break;
                                case "147":
                                    value += " (PA-RISC 7300LC)";
                                    break;
                                case "148":
                                    value += " (PA-RISC 7200)";
                                    break;
                                case "149":
                                    value += " (PA-RISC 7100LC)";
                                    break;
                                case "150":
                                    value += " (PA-RISC 7100)";
                                    break;
                                case "160":
                                    value += " (V30 Family)";
                                    break;
                                case "176":
                                    value += " (Pentium III Xeon™ Processor)";
                                    break;
                                case "177":
                                    value += " (Pentium III Processor with Intel SpeedStep™ Technology)";
                                    break;
                                case "178":
                                    value += " (Pentium 4)";
                                    break;
                                case "179":
                                    value += " (Intel Xeon™)";
                                    break;
                                case "180":
                                    value += " (AS400 Family)";
                                    break;
                                case "181":
                                    value += " (Intel Xeon™ Processor MP)";
                                    break;
                                case "182":
                                    value += " (AMD Athlon™ XP Family)";
                                    break;
                                case "183":
                                    value += " (AMD Athlon™ MP Family)";
                                    break;
                                case "184":
                                    value += " (Intel Itanium 2)";
                                    break;
                                case "185":
                                    value += " (Intel Pentium M Processor)";
                                    break;
                                case "190":
                                    value += " (K7)";
                                    break;
                                case "198":
                                    value += " (Intel Core™ i7-2760QM)";
                                    break;
                                case "200":
                                    value += " (IBM390 Family)";
                                    break;
                                case "201":
                                    value += " (G4)";
                                    break;
                                case "202":
                                    value += " (G5)";
                                    break;
                                case "203":
                                    value += " (G6)";
                                    break;
                                case "204":
                                    value += " (z/Architecture Base)";
                                    break;
                                case "250":
                                    value += " (i860)";
                                    break;
                                case "251":
                                    value += " (i960)";
                                    break;
                                case "260":
                                    value += " (SH-3)";
                                    break;
                                case "261":
                                    value += " (SH-4)";
                                    break;
                                case "280":
                                    value += " (ARM)";
                                    break;
                                case "281":
                                    value += " (StrongARM)";
                                    break;
                                case "300":
                                    value += " (6x86)";
                                    break;
                                case "301":
                                    value += " (MediaGX)";
                                    break;
                                case "302":
                                    value += " (MII)";
                                    break;
                                case "320":
                                    value += " (WinChip)";
                                    break;
                                case "350":
                                    value += " (DSP)";
                                    break;
                                case "500":
                                    value += " (Video Processor)";
                                    break;
                                default:
                                    value += " (Unknown)";
                                    break;
                            }
                        }
                        
                        // ProcessorType codes 1 through 6 are labelled; anything else gets "
                        // (Unknown)".
                        if (key == "ProcessorType")
                        {
                            switch (value)
                            {
                                case "1":
                                    value += " (Other)";
                                    break;
                                case "2":
                                    value += " (Unknown)";
                                    break;
                                case "3":
                                    value += " (Central Processor)";
                                    break;
                                case "4":
                                    value += " (Math Processor)";
                                    break;
                                case "5":
                                    value += " (DSP Processor)";
                                    break;
                                case "6":
                                    value += " (Video Processor)";
                                    break;
                                default:
                                    value += " (Unknown)";
                                    break;
                            }
                        }
                        
                        // StatusInfo codes 1 through 5 are labelled; anything else gets "
                        // (Unknown)".
                        if (key == "StatusInfo")
                        {
                            switch (value)
                            {
                                case "1":
                                    value += " (Other)";
                                    break;
                                case "2":
                                    value += " (Unknown)";
                                    break;
                                case "3":
                                    value += " (Enabled)";
                                    break;
                                case "4":
                                    value += " (Disabled)";
                                    break;
                                case "5":
                                    value += " (Not Applicable)";
                                    break;
                                default:
                                    value += " (Unknown)";
                                    break;
                            }
                        }

                        // WMI property names are unique within one object, so Add meets no
                        // duplicate key inside this loop.
                        dictData.Add(key, value.ToString());
                    }

                    // Joins the pairs as "Key: Value" lines with a newline between them and none
                    // after the last; entries Caption=X and Family=198 give "Caption: X\nFamily:
                    // 198 (Intel Core™ i7-2760QM)".
                    string data = string.Empty;
                    foreach(var pair in dictData)
                    {
                        data += string.Format("{0}: {1}", pair.Key, pair.Value);
                        // Comparing against the last key relies on keys being unique; Keys.Last()
                        // is recomputed on every pass.
                        if(pair.Key != dictData.Keys.Last()) data += string.Format("\n");
                    }
                    // Added after the text is built so the summary does not include itself; a
                    // property already named Info would make Add throw and send control to the
                    // catch.
                    dictData.Add("Info", data);

                    return dictData;
                    
                }
                catch { }

            }
            // Returned when no instance could be read; the dictionary then holds only the Info
            // key, so callers reading other keys must check for them.
            return new Dictionary<string, string>() { { "Info", "Unkown" } };
        }
        /// <summary>
        /// Reads the logical disk for a bare drive letter into the shared _HDD_Info and returns a
        /// six-line summary. It never throws: both a failed lookup and a missing property turn into
        /// an empty string.
        /// </summary>
        public static string getHDDInfo(string drive)
        {
            try
            {
                
                // Same path form as getVolumeSerial: drive "C" becomes
                // win32_logicaldisk.deviceid="C:".
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
                disk.Get();
                try
                {
                    #region HDD Variables
                    // Every property is read with ToString and no null test, so a volume lacking
                    // any of these values makes the inner catch return an empty string.
                    _HDD_Info.VolumeSerialNumber = disk["VolumeSerialNumber"].ToString();
                    _HDD_Info.Name = disk["Name"].ToString();
                    _HDD_Info.Description = disk["Description"].ToString();
                    _HDD_Info.SystemName = disk["SystemName"].ToString();
                    // Bytes are divided by 1,000,000,000 and rounded to a whole number with
                    // Math.Round's default to-even rule: 256,060,514,304 bytes gives 256.06 and
                    // prints "256GB", while exactly 500,500,000,000 gives 500.5 and rounds to
                    // "500GB".
                    _HDD_Info.Size = Math.Round(Convert.ToDouble(disk["Size"].ToString()) / (1000000000)).ToString() + "GB";
                    _HDD_Info.FreeSpace = Math.Round(Convert.ToDouble(disk["FreeSpace"].ToString()) / 1000000000).ToString() + "GB";
                    _HDD_Info.FileSystem = disk["FileSystem"].ToString();
                    _HDD_Info.VolumeName = disk["VolumeName"].ToString();
                    _HDD_Info.MediaType = disk["MediaType"].ToString();
                    // Uses the static _RAM, which holds the figure from static initialization or
                    // from the latest GetSystemMemory call; this method does not refresh it.
                    _HDD_Info.SystemMemory = _RAM.ToString() + "GB";
                    // Codes 1–11 and 13–22 share one label and 12 gets the fixed-disk label; other
                    // values, such as "0", stay unlabelled through the empty default.
                    switch (_HDD_Info.MediaType)
                    {
                        case "1":
                        case "2":
                        case "3":
                        case "4":
                        case "5":
                        case "6":
                        case "7":
                        case "8":
                        case "9":
                        case "10":
                        case "11":
                            _HDD_Info.MediaType += " (Removable media other than floppy)";
                            break;
                        case "12":
                            _HDD_Info.MediaType += " (Fixed hard disk media)";
                            break;
                        case "13":
                        case "14":
                        case "15":
                        case "16":
                        case "17":
                        case "18":
                        case "19":
                        case "20":
                        case "21":
                        case "22":
                            _HDD_Info.MediaType += " (Removable media other than floppy)";
                            break;
                        default:
                            break;
                    }
                    // DriveType codes 0 through 6 get a label; this switch has no default, so any
                    // other number is shown bare.
                    _HDD_Info.DriveType = disk["DriveType"].ToString();
                    switch(_HDD_Info.DriveType)
                    {
                        case "0":
                            _HDD_Info.DriveType += " (Unknown)";
                            break;
                        case "1":
                            _HDD_Info.DriveType += " (No Root Directory)";
                            break;
                        case "2":
                            _HDD_Info.DriveType += " (Removable Disk)";
                            break;
                        case "3":
                            _HDD_Info.DriveType += " (Local Disk)";
                            break;
                        case "4":
                            _HDD_Info.DriveType += " (Network Drive)";
                            break;
                        case "5":
                            _HDD_Info.DriveType += " (Compact Disc)";
                            break;
                        case "6":
                            _HDD_Info.DriveType += " (RAM Disk)";
                            break;
                    }

                    

                    #endregion HDD Variables

                    // Released before formatting because every needed value is already copied into
                    // _HDD_Info.
                    disk.Dispose();

                    // Eleven placeholders map in order to the fields above; the RAM slot takes
                    // SystemMemory, which already ends in "GB".
                    return String.Format("Name: {0},  Description: {1}\nSize: {2},  FreeSpace: {3}\nFileSystem: {4},  VolumeName: {5}\nVolume Serial Number: {6}\nMediaType: {7}, DriveType: {8}\nSystem Name: {9}, RAM: {10}", 
                        _HDD_Info.Name, _HDD_Info.Description, _HDD_Info.Size, _HDD_Info.FreeSpace, _HDD_Info.FileSystem, _HDD_Info.VolumeName,
                        _HDD_Info.VolumeSerialNumber, _HDD_Info.MediaType, _HDD_Info.DriveType, _HDD_Info.SystemName, _HDD_Info.SystemMemory);
                }
                catch { }
                // Reached when the inner catch swallowed a failure while reading properties;
                // _HDD_Info may then hold a mix of this call's values and earlier ones.
                return string.Empty;
            }
            catch
            {
                // Covers failures of the object path or Get, such as a letter WMI cannot bind.
                return string.Empty;
            }


        }
        /// <summary>
        /// Returns every non-empty property of the logical disk as strings keyed by WMI name, with
        /// MediaType and DriveType labelled, Size and FreeSpace in gigabytes with two decimals,
        /// plus an "Info" text of all pairs. Unlike getHDDInfo, the lookup sits outside the try, so
        /// a failing Get reaches the caller.
        /// </summary>
        public static Dictionary<string, string> getHDDData(string drive)
        {
            // Drive "C" becomes win32_logicaldisk.deviceid="C:"; a letter already ending in a
            // colon would be doubled.
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
            disk.Get();

            try
            {
                Dictionary<string, string> dictData = new Dictionary<string, string>();
                foreach (var property in disk.Properties)
                {
                    string key = string.Empty;
                    string value = string.Empty;

                    // Null and empty properties are skipped, so the dictionary's keys vary with
                    // what the volume reports.
                    if(property.Value == null || property.Value.ToString() == string.Empty) continue;
                    key = property.Name.ToString();
                    value = property.Value.ToString();

                    // Same grouping as getHDDInfo: 1–11 and 13–22 removable, 12 fixed, everything
                    // else bare.
                    if (key == "MediaType")
                    {
                        switch (value)
                        {
                            case "1":
                            case "2":
                            case "3":
                            case "4":
                            case "5":
                            case "6":
                            case "7":
                            case "8":
                            case "9":
                            case "10":
                            case "11":
                                value += " (Removable media other than floppy)";
                                break;
                            case "12":
                                value += " (Fixed hard disk media)";
                                break;
                            case "13":
                            case "14":
                            case "15":
                            case "16":
                            case "17":
                            case "18":
                            case "19":
                            case "20":
                            case "21":
                            case "22":
                                value += " (Removable media other than floppy)";
                                break;
                            default:
                                break;
                        }
                    }
                    // DriveType codes 0 through 6 get a label; there is no default here either.
                    if(key == "DriveType")
                    {
                        switch(value)
                        {
                            case "0":
                              value += " (Unknown)";
                                break;
                            case "1":
                                value += " (No Root Directory)";
                                break;
                            case "2":
                                value += " (Removable Disk)";
                                break;
                            case "3":
                                value += " (Local Disk)";
                                break;
                            case "4":
                                value += " (Network Drive)";
                                break;
                            case "5":
                                value += " (Compact Disc)";
                                break;
                            case "6":
                                value += " (RAM Disk)";
                                break;
                        }
                    }
                    // Two decimals here versus whole gigabytes in getHDDInfo: 256,060,514,304
                    // bytes becomes "256.06GB". The value is read again through disk["Size"], the
                    // same property the loop is on.
                    if(key == "Size") value = Math.Round(Convert.ToDouble(disk["Size"].ToString()) / (1000000000), 2).ToString() + "GB";
                    if (key == "FreeSpace") value = Math.Round(Convert.ToDouble(disk["FreeSpace"].ToString()) / 1000000000, 2).ToString() + "GB";

                    // Property names are unique on the object, so Add meets no duplicate within
                    // the loop.
                    dictData.Add(key, value.ToString());
                }
                // Released once all values are copied into the dictionary; the text below uses
                // only dictData.
                disk.Dispose();

                // Same joining as getCPUData: "Key: Value" pairs separated by newlines, with
                // nothing after the last pair.
                string data = string.Empty;
                foreach (var pair in dictData)
                {
                    data += string.Format("{0}: {1}", pair.Key, pair.Value);
                    if (pair.Key != dictData.Keys.Last()) data += string.Format("\n");
                }
                // Added last so the summary does not contain itself.
                dictData.Add("Info", data);
                return dictData;
            }
            catch
            {
                
            }

            // Returned when a property read or an Add threw after Get had succeeded; only the Info
            // key is present.
            return new Dictionary<string, string>() { { "Info", "Unknown" } };
        }
        /// <summary>
        /// Refreshes the shared _RAM from GetMemory.DisplayTotalRam and returns it with a "GB"
        /// suffix; getHDDInfo prints this same field, so calling this first makes the RAM figure in
        /// its summary current.
        /// </summary>
        public static string GetSystemMemory()
        {
            _RAM = GetMemory.DisplayTotalRam();
            return _RAM.ToString() + "GB";
        }
        /// <summary>
        /// Stores the CPU summary and the summary of drive "C" on the given settings object and
        /// returns updated; the drive letter is fixed, and either property becomes an empty string
        /// when its read fails.
        /// </summary>
        public static PlayDesignerConfig GetHardwareInfo(PlayDesignerConfig settings)
        {
            // updated is assigned from settings before the two properties are filled, and it is
            // what the method returns.
            PlayDesignerConfig updated = settings;
            settings.CPUproperties = getCPUInfo();
            // getHDDInfo also reads the static _RAM, so the memory figure in this text is whatever
            // GetSystemMemory or static initialization last stored.
            settings.HDDproperties = getHDDInfo("C");

            return updated;
        }
        #endregion Member Functions

        #region Member Variables
        /// <summary>
        /// Shared by every getCPUInfo call; fields that are set only when WMI supplies them keep
        /// values from earlier calls.
        /// </summary>
        private static CPUInfo _CPU_Info = new CPUInfo();
        /// <summary>
        /// Shared by every getHDDInfo call; a call that fails midway leaves some fields from this
        /// call and some from before.
        /// </summary>
        private static HDDInfo _HDD_Info = new HDDInfo();
        /// <summary>
        /// Set by the static initializer and replaced by each GetSystemMemory call; getHDDInfo
        /// reads it without refreshing it.
        /// </summary>
        private static uint _RAM = GetMemory.DisplayTotalRam();
        #endregion Member Variables  

    }
}
