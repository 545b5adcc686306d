/*
 * A helper class for a WPF application, nearly all static, that loads and caches pricing and
 * lead-time tables on a MainWindow, prices parts and turns prices into points, maps between state
 * and province codes and display names, finds and reads ComboBox items, formats sizes, lengths and
 * version numbers, and wraps file, process, SFTP, XML and imaging tasks. Pricing flows from the
 * database into MainWindow.PD_Pricing through GetPDPricing, and the string GetPriceForPart
 * overload and the point methods then read that cache, so it must be filled before any price
 * lookup. Several loaders block the calling thread and retry until the database answers, with
 * ThreadDelay pacing some of those retries. The static fields database and uid are decrypted
 * during type initialization using companyname as the key, which must already be assigned above
 * them. Price lookups report failure with the value 99999, and many file and UI helpers catch
 * exceptions and return an empty, zero or null result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Management;
using System.Net;
using System.Printing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using Renci.SshNet;
using SQLTables;

namespace PurchaseManager.Utilities
{
    /// <summary>
    /// Holds shared static state (region lookup tables, compiled regexes, the access-denied log)
    /// next to the helpers; a few instance members handle saving downloaded images, while
    /// everything else is called on the type itself.
    /// </summary>
    public class Utilities
    {
        #region File properties

        // Error node code for when a file is busy/being utilized by a program.
        // eg. if you have excel with a doc open and you can't delete said doc.
        private const uint HRFileLocked = 0x80070020;

        /// <summary>
        /// Second HRESULT that FileIsLocked treats as a lock; its low 16 bits, 0x21, are also one
        /// of the two codes TryOpenRead tests.
        /// </summary>
        private const uint HRPortionOfFileLocked = 0x80070021;

        #endregion File properties

        #region Vars

        /// <summary>
        /// Also acts as the encryption key: companyname is assigned from it during static
        /// initialization, and both Encrypt and Decrypt hand companyname to Security.
        /// </summary>
        private static string _Domain = "nordavel";
        /// <summary>
        /// Static field initializers run in textual order, so this assignment must stay above
        /// database and uid; moved below them, Decrypt would read companyname while it is still
        /// null.
        /// </summary>
        private static string companyname = _Domain;
        /// <summary>
        /// Evaluated once, during type initialization; an exception thrown by Security.Decrypt here
        /// surfaces as a TypeInitializationException rather than at a normal call site.
        /// </summary>
        private static string database = Decrypt("");
        /// <summary>
        /// Decrypted with the same companyname key as database, and held for the life of the
        /// process.
        /// </summary>
        private static string uid = Decrypt("FxpRlBAPCBved8vua7wing==");

        /// <summary>
        /// Matches one or more decimal digits and nothing else, so "" and "12a" fail; \d in .NET
        /// also accepts non-ASCII Unicode digits, IgnoreCase has no effect on it, and Compiled
        /// builds the matcher only once because the field is static readonly.
        /// </summary>
        private static readonly Regex DigitsOnlyRegex = new Regex(@"^\d+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// True when the text ends in M or m (IgnoreCase), so a metric string such as the "3.05M"
        /// that ConvertDPIToMetricUnits produces would match.
        /// </summary>
        private static readonly Regex EndsWithMRegex = new Regex("M$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Matches text that begins with exactly four digits followed by a hyphen, such as
        /// "1234-AB"; the ^ anchor means only the start of the string is checked.
        /// </summary>
        private static readonly Regex YearPrefixRegex = new Regex(@"^\d{4}-", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Numbers every region: US postal codes 0–58 keyed by their two-letter code, Canadian
        /// provinces and territories 59–71 keyed by full name, and "NA" as 72. IntToStateName and
        /// StateAbbrevToStateName use the same keys and numbers, so adding a region means updating
        /// all three tables and, for a new province, GetAbbrevForState.
        /// </summary>
        public static Dictionary<string, int> StateAbbrevToInt = new Dictionary<string, int>()
        {
            { "AL", 0 }, { "AK", 1 }, { "AZ", 2 }, { "AR", 3 }, { "CA", 4 }, { "CO", 5 }, { "CT", 6 }, { "DE", 7 },
            { "FL", 8 }, { "GA", 9 }, { "HI", 10 }, { "ID", 11 }, { "IL", 12 }, { "IN", 13 }, { "IA", 14 }, { "KS", 15 },
            { "KY", 16 }, { "LA", 17 }, { "ME", 18 }, { "MD", 19 }, { "MA", 20 }, { "MI", 21 }, { "MN", 22 }, { "MS", 23 },
            { "MO", 24 }, { "MT", 25 }, { "NE", 26 }, { "NV", 27 }, { "NH", 28 }, { "NJ", 29 }, { "NM", 30 }, { "NY", 31 },
            { "NC", 32 }, { "ND", 33 }, { "OH", 34 }, { "OK", 35 }, { "OR", 36 }, { "PA", 37 }, { "RI", 38 }, { "SC", 39 },
            { "SD", 40 }, { "TN", 41 }, { "TX", 42 }, { "UT", 43 }, { "VT", 44 }, { "VA", 45 }, { "WA", 46 }, { "WV", 47 },
            { "WI", 48 }, { "WY", 49 }, { "AS", 50 }, { "DC", 51 }, { "FM", 52 }, { "GU", 53 }, { "MH", 54 }, { "MP", 55 },
            { "PW", 56 }, { "PR", 57 }, { "VI", 58 },
            { "Nunavut", 59 }, { "Quebec", 60 }, { "Northwest Territories", 61 }, { "Ontario", 62 }, { "British Columbia", 63 },
            { "Alberta", 64 }, { "Saskatchewan", 65 }, { "Manitoba", 66 }, { "Yukon", 67 }, { "Newfoundland and Labrador", 68 },
            { "New Brunswick", 69 }, { "Nova Scotia", 70 }, { "Prince Edward Island", 71 }, { "NA", 72 }
        };

        /// <summary>
        /// Reverse of StateAbbrevToInt, giving display text: US entries read "Name - XX", provinces
        /// appear as the bare name, and 72 reads "Other - NA". Indexing with a number outside 0–72
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> IntToStateName = new Dictionary<int, string>()
        {
            { 0, "Alabama - AL" }, { 1, "Alaska - AK" }, { 2, "Arizona - AZ" }, { 3, "Arkansas - AR" }, { 4, "California - CA" },
            { 5, "Colorado - CO" }, { 6, "Connecticut - CT" }, { 7, "Delaware - DE" }, { 8, "Florida - FL" }, { 9, "Georgia - GA" },
            { 10, "Hawaii - HI" }, { 11, "Idaho - ID" }, { 12, "Illinois - IL" }, { 13, "Indiana - IN" }, { 14, "Iowa - IA" },
            { 15, "Kansas - KS" }, { 16, "Kentucky - KY" }, { 17, "Louisiana - LA" }, { 18, "Maine - ME" }, { 19, "Maryland - MD" },
            { 20, "Massachusetts - MA" }, { 21, "Michigan - MI" }, { 22, "Minnesota - MN" }, { 23, "Mississippi - MS" },
            { 24, "Missouri - MO" }, { 25, "Montana - MT" }, { 26, "Nebraska - NE" }, { 27, "Nevada - NV" },
            { 28, "New Hampshire - NH" }, { 29, "New Jersey - NJ" }, { 30, "New Mexico - NM" }, { 31, "New York - NY" },
            { 32, "North Carolina - NC" }, { 33, "North Dakota - ND" }, { 34, "Ohio - OH" }, { 35, "Oklahoma - OK" },
            { 36, "Oregon - OR" }, { 37, "Pennsylvania - PA" }, { 38, "Rhode Island - RI" }, { 39, "South Carolina - SC" },
            { 40, "South Dakota - SD" }, { 41, "Tennessee - TN" }, { 42, "Texas - TX" }, { 43, "Utah - UT" },
            { 44, "Vermont - VT" }, { 45, "Virginia - VA" }, { 46, "Washington - WA" }, { 47, "West Virginia - WV" },
            { 48, "Wisconsin - WI" }, { 49, "Wyoming - WY" }, { 50, "American Samoa - AS" }, { 51, "District of Columbia - DC" },
            { 52, "Federated States of Micronesia - FM" }, { 53, "Guam - GU" }, { 54, "Marshall Islands - MH" },
            { 55, "Northern Mariana Islands - MP" }, { 56, "Palau - PW" }, { 57, "Puerto Rico - PR" }, { 58, "Virgin Islands - VI" },
            { 59, "Nunavut" }, { 60, "Quebec" }, { 61, "Northwest Territories" }, { 62, "Ontario" }, { 63, "British Columbia" },
            { 64, "Alberta" }, { 65, "Saskatchewan" }, { 66, "Manitoba" }, { 67, "Yukon" }, { 68, "Newfoundland and Labrador" },
            { 69, "New Brunswick" }, { 70, "Nova Scotia" }, { 71, "Prince Edward Island" }, { 72, "Other - NA" }
        };

        /// <summary>
        /// Uses the same keys as StateAbbrevToInt, but shows provinces as "Canada - Name", so for
        /// 59–71 this text differs from IntToStateName; code that compares display strings must
        /// stick to one of the two tables.
        /// </summary>
        public static Dictionary<string, string> StateAbbrevToStateName = new Dictionary<string, string>()
        {
            { "AL", "Alabama - AL" }, { "AK", "Alaska - AK" }, { "AZ", "Arizona - AZ" }, { "AR", "Arkansas - AR" },
            { "CA", "California - CA" }, { "CO", "Colorado - CO" }, { "CT", "Connecticut - CT" }, { "DE", "Delaware - DE" },
            { "FL", "Florida - FL" }, { "GA", "Georgia - GA" }, { "HI", "Hawaii - HI" }, { "ID", "Idaho - ID" },
            { "IL", "Illinois - IL" }, { "IN", "Indiana - IN" }, { "IA", "Iowa - IA" }, { "KS", "Kansas - KS" },
            { "KY", "Kentucky - KY" }, { "LA", "Louisiana - LA" }, { "ME", "Maine - ME" }, { "MD", "Maryland - MD" },
            { "MA", "Massachusetts - MA" }, { "MI", "Michigan - MI" }, { "MN", "Minnesota - MN" }, { "MS", "Mississippi - MS" },
            { "MO", "Missouri - MO" }, { "MT", "Montana - MT" }, { "NE", "Nebraska - NE" }, { "NV", "Nevada - NV" },
            { "NH", "New Hampshire - NH" }, { "NJ", "New Jersey - NJ" }, { "NM", "New Mexico - NM" }, { "NY", "New York - NY" },
            { "NC", "North Carolina - NC" }, { "ND", "North Dakota - ND" }, { "OH", "Ohio - OH" }, { "OK", "Oklahoma - OK" },
            { "OR", "Oregon - OR" }, { "PA", "Pennsylvania - PA" }, { "RI", "Rhode Island - RI" }, { "SC", "South Carolina - SC" },
            { "SD", "South Dakota - SD" }, { "TN", "Tennessee - TN" }, { "TX", "Texas - TX" }, { "UT", "Utah - UT" },
            { "VT", "Vermont - VT" }, { "VA", "Virginia - VA" }, { "WA", "Washington - WA" }, { "WV", "West Virginia - WV" },
            { "WI", "Wisconsin - WI" }, { "WY", "Wyoming - WY" }, { "AS", "American Samoa - AS" }, { "DC", "District of Columbia - DC" },
            { "FM", "Federated States of Micronesia - FM" }, { "GU", "Guam - GU" }, { "MH", "Marshall Islands - MH" },
            { "MP", "Northern Mariana Islands - MP" }, { "PW", "Palau - PW" }, { "PR", "Puerto Rico - PR" }, { "VI", "Virgin Islands - VI" },
            { "Nunavut", "Canada - Nunavut" }, { "Quebec", "Canada - Quebec" }, { "Northwest Territories", "Canada - Northwest Territories" },
            { "Ontario", "Canada - Ontario" }, { "British Columbia", "Canada - British Columbia" }, { "Alberta", "Canada - Alberta" },
            { "Saskatchewan", "Canada - Saskatchewan" }, { "Manitoba", "Canada - Manitoba" }, { "Yukon", "Canada - Yukon" },
            { "Newfoundland and Labrador", "Canada - Newfoundland and Labrador" }, { "New Brunswick", "Canada - New Brunswick" },
            { "Nova Scotia", "Canada - Nova Scotia" }, { "Prince Edward Island", "Canada - Prince Edward Island" }, { "NA", "Other - NA" }
        };

        public static int Pricing_TimeStamp = 0;

        /// <summary>
        /// Collects access-denied messages from WalkDirectoryTree for RecursiveFileSearch to print;
        /// nothing in this class clears it, so a second search also prints the first search's
        /// entries.
        /// </summary>
        private static StringCollection log = new StringCollection();

        private UserType PlayDesignerUser = new UserType();

        #endregion Vars

        #region SQL

        /// <summary>
        /// Returns the trimmed text of the item at position index in cb.Items, reading Content for
        /// a ComboBoxItem and Text for a TextBox. Every item advances the counter whatever its
        /// type, so index is the raw position; an index past the end, or one that lands on some
        /// other item type, gives an empty string.
        /// </summary>
        public static string GetSelectedValueFromIndex(ComboBox cb, int index)
        {
            // Convert a text index into an abbreviated state
            string selectedvalue = string.Empty;
            int itemIndex = 0;
            foreach (var item in cb.Items)
            {
                var comboBoxItem = item as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    if (itemIndex == index)
                    {
                        selectedvalue = comboBoxItem.Content.ToString().Trim();
                        break;
                    }
                }
                var textBox = item as TextBox;
                if (textBox != null)
                {
                    if (itemIndex == index)
                    {
                        selectedvalue = textBox.Text.Trim();
                        break;
                    }
                }
                itemIndex++;
            }
            return selectedvalue;
        }

        #region Build Dictionaries and Lists from MySQL Databases

        /// <summary>
        /// Converts a Dictionary of type SQLTables.PlayDesignerUser to PurchaseManager.PlayDesignerUserExt
        /// </summary>
        /// <param name="originalDict"></param>
        /// <returns></returns>
        public static Dictionary<string, PlayDesignerUserExt> ConvertDictionary(Dictionary<string, PlayDesignerUser> originalDict)
        {
            // Builds a new dictionary with the same keys as originalDict, copying each source user
            // into a PlayDesignerUserExt field by field. KCDDWG is not copied and is false in
            // every entry. The keys come from a dictionary, so they cannot collide and Add does
            // not throw; a null originalDict does throw.
            Dictionary<string, PlayDesignerUserExt> newDict = new Dictionary<string, PlayDesignerUserExt>();

            foreach (var item in originalDict)
            {
                // Create a new PlayDesignerUserExt object
                PlayDesignerUserExt newItem = new PlayDesignerUserExt
                {
                    // Copy matching properties
                    ID = item.Value.ID,
                    Company_Name = item.Value.Company_Name,
                    AccountNum = item.Value.AccountNum,
                    Contact_ID = item.Value.Contact_ID,
                    Company_Abbrev = item.Value.Company_Abbrev,
                    SerialNumber = item.Value.SerialNumber,
                    User_Name = item.Value.User_Name,
                    Email = item.Value.Email,
                    Cypher = item.Value.Cypher,
                    Department = item.Value.Department,
                    HardwareID = item.Value.HardwareID,
                    CPU_Name = item.Value.CPU_Name,
                    CPU_Family = item.Value.CPU_Family,
                    CPU_Cores = item.Value.CPU_Cores,
                    CPU_Score = item.Value.CPU_Score,
                    CPU_ID = item.Value.CPU_ID,
                    HDD_Serial = item.Value.HDD_Serial,
                    HDD_Name = item.Value.HDD_Name,
                    HDD_Space = item.Value.HDD_Space,
                    HDD_ID = item.Value.HDD_ID,
                    BIOS_SM = item.Value.BIOS_SM,
                    BIOS_Serial = item.Value.BIOS_Serial,
                    BIOS_Caption = item.Value.BIOS_Caption,
                    BIOS_Maker = item.Value.BIOS_Maker,
                    BIOS_ID = item.Value.BIOS_ID,
                    SystemMemory = item.Value.SystemMemory,
                    UserClass = item.Value.UserClass,
                    UserLibrary = item.Value.UserLibrary,
                    UserFeatures = item.Value.UserFeatures,
                    UserType = item.Value.UserType,
                    TrueUserType = item.Value.TrueUserType,
                    RegNumber = item.Value.RegNumber,
                    PriceAdjustment = item.Value.PriceAdjustment,
                    Pricing = item.Value.Pricing,
                    Active = item.Value.Active,
                    AX = item.Value.AX,
                    PM = item.Value.PM,
                    KCDDWG = false,
                    Permissions = item.Value.Permissions,
                    Version = item.Value.Version,
                    TimeStamp = item.Value.TimeStamp,
                    ActivityTimeStamp = item.Value.ActivityTimeStamp,
                };

                // Add the new object to the new dictionary with the same key
                newDict.Add(item.Key, newItem);
            }

            // Return the new dictionary of PlayDesignerUserExt
            return newDict;
        }

        /// <summary>
        /// Acquire the PlayDesigner item list from the PlayDesigner item pricing database.
        /// Keeps retrying until the pricing is acquired.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, PlayDesignerPricingExt> GetPDPricing(MainWindow _MainWindow)
        {
            // Get the initial record count
            int rc = GALMELIN_Quavivan.GetRecordCount(PDU.Instance.PricingTableName);

            // Count duplicate keys if found
            var duplicates = GALMELIN_Quavivan.GetDuplicateKeys(PDU.Instance.PricingTableName, "Part_Number");
            // The expected count is the table's row count minus one for each key reported as
            // duplicated. The table is reloaded only when the cache is empty or this count differs
            // from the number of cached entries; for example, 1,200 rows with 5 duplicated keys
            // give 1,195, and a cache that already holds 1,195 entries is reused without a query.
            int actual_record_count = rc - duplicates.Count;

            // Finally, acquire the list from the DB
            if (_MainWindow.PD_Pricing.Count == 0 || actual_record_count != _MainWindow.PD_Pricing.Count)
                _MainWindow.PD_Pricing = GALMELIN_Quavivan.GetPlayDesignerPricing(PDU.Instance.PricingTableName);

            // Check to see if pricing wasn't acquired.
            // Keep trying until connection is reestablished.
            while (_MainWindow.PD_Pricing == null)
            {
                // Retries back to back, with no ThreadDelay between attempts, and blocks the
                // calling thread until the query returns a dictionary.
                _MainWindow.PD_Pricing = GALMELIN_Quavivan.GetPlayDesignerPricing(PDU.Instance.PricingTableName);
            }

            if (_MainWindow.PD_Pricing == null)
            {
                string txt = "Unable to get Pricing from the Quavivan Server";
                System.Console.WriteLine(txt);

                return null;
            }
            else
            {
                // The logged figure is the expected count computed above, not the number of
                // entries actually loaded.
                System.Console.WriteLine(String.Format("Loaded {0} items.", actual_record_count));
                return _MainWindow.PD_Pricing;
            }
        }

        /// <summary>
        /// Loads the lead-time table into _MainWindow.LeadTimesDictionary and blocks until the
        /// query returns a non-null result. Unlike GetPDPricing, it reloads on every call and
        /// pauses with ThreadDelay between failed attempts, so during a database outage the caller
        /// stays in this loop until the connection returns.
        /// </summary>
        public static void GetLeadTimes(MainWindow _MainWindow)
        {
            // Finally, acquire the list from the DB
            _MainWindow.LeadTimesDictionary = GALMELIN_Quavivan.GetLeadTimesFromDatabase(PDU.Instance.LeadTimesTable);

            // Check to see if the lead times weren't acquired.
            // Keep trying until connection is reestablished.
            while (_MainWindow.LeadTimesDictionary == null)
            {
                ThreadDelay();
                _MainWindow.LeadTimesDictionary = GALMELIN_Quavivan.GetLeadTimesFromDatabase(PDU.Instance.LeadTimesTable);
            }
        }

        #endregion Build Dictionaries and Lists from MySQL Databases

        /// <summary>
        /// Maps a single letter to its position in the alphabet, ignoring case: "a" or "A" gives 1
        /// and "z" gives 26. Any other single character, and any string that is not exactly one
        /// character long, gives 0; a null string throws on Length.
        /// </summary>
        public static int GetLetterOrder(string Letter)
        {
            int order = 0;
            if (Letter.Length == 1)
            {
                char[] letterChars = Letter.ToUpper().ToCharArray();
                // 65 and 90 are the character codes of 'A' and 'Z', so subtracting 65 and adding 1
                // makes 'A' equal 1; for "c", 'C' is 67 and the result is 3.
                if (letterChars[0] < 65 || letterChars[0] > 90)
                {
                    return 0;
                }
                else
                    return letterChars[0] - 65 + 1;
            }
            return order;
        }

        /// <summary>
        /// Cuts value to its first maxLength characters: ("Slide", 3) gives "Sli", and a value no
        /// longer than maxLength comes back unchanged. Null or empty input is returned as is; a
        /// negative maxLength on a non-empty value makes Substring throw.
        /// </summary>
        public static string TruncateText(string value, int maxLength)
        {
            if (String.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Returns the value of the longest string in a string list.
        /// Returns 0 for an empty string list.
        /// </summary>
        /// <param name="valueList"></param>
        /// <returns></returns>
        public static int GetMaxCharacters(List<string> valueList)
        {
            // Measures trimmed lengths, so surrounding spaces don't count: {" ab ", "abcd"} gives
            // 4. An empty list gives 0, and a null item throws.
            int result = 0;

            foreach (var item in valueList)
            {
                if (result < item.Trim().Length)
                    result = item.Trim().Length;
            }

            return result;
        }

        /// <summary>
        /// Takes the result of a GetMultipleEntriesByField query with items of equal value
        /// and converts to a multiline string.
        /// </summary>
        /// <param name="duplicates"></param>
        /// <returns></returns>
        public static string ConvertDuplicatesToString(List<(string key, int count)> duplicates)
        {
            // Null and empty inputs both give an empty string rather than an empty line.
            if (duplicates == null || duplicates.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder resultBuilder = new StringBuilder();

            foreach (var duplicate in duplicates)
            {
                // Writes one line per entry as key, tab, count, each ended with
                // Environment.NewLine, the last one included: [("A",2),("B",3)] gives "A\t2" and
                // "B\t3" on two lines, followed by a trailing newline.
                resultBuilder.AppendLine($"{duplicate.key}\t{duplicate.count}");
            }

            return resultBuilder.ToString();
        }

        /// <summary>
        /// Rounds a number up to the nearest hundred.
        /// </summary>
        /// <param name="number"></param>
        /// <returns> the rounded number </returns>

        public static double RoundtoNearestHundred(double number)
        {
            // Ceiling rounds toward positive infinity, so 101 gives 200, an exact 100 stays 100,
            // and -150 gives -100.
            return Math.Ceiling(number / 100.0) * 100.0;
        }

        /// <summary>
        /// Shared pause between database retries: sleeps for PDU.Instance.RepeatTime on the calling
        /// thread, then beeps when PDU.Instance.DebugBeep is on.
        /// </summary>
        public static void ThreadDelay()
        {
            Thread.Sleep(PDU.Instance.RepeatTime);
            if (PDU.Instance.DebugBeep)
            {
                Console.Beep();
            }
        }

        /// <summary>
        /// Derive the point valuation's values from a 2DComponent class.
        /// </summary>
        /// <param name="mw"></param>
        /// <param name="comp"></param>
        /// <returns></returns>
        public static int GetPointPriceForComponent2D(MainWindow mw, Component2D comp)
        {
            // Points for a placed component are zero when its family or file name is on a
            // disqualified list. Otherwise the part price is multiplied and rounded up, using the
            // freestanding multiplier for freestanding, swing and fitness families and the
            // site-furnishings multiplier for site furnishings; with a multiplier of 0.1, a price
            // of 1250.40 gives Ceiling(125.04) = 126. A family on none of the four lists earns 0.
            // The disqualified lists are checked with the raw strings but the family lists with
            // the family upper-cased, so each kind of list must be stored in that case.
            if (ComponentDataDictionary.Instance.DisqualifiedFamiliesFromPoints.Contains(comp.Family)
                || ComponentDataDictionary.Instance.DisqualifiedItemsFromPoints.Contains(comp.FileName))
            {
                return 0;
            }

            int result = 0;

            double fm = PDU.Instance.Freestanding_Multiplier;
            double ssfm = PDU.Instance.SiteFurnishings_Multiplier;

            // This call resolves to the string overload, which reads mw.PD_Pricing, not to the
            // Component2D overload that reads ComponentPricing. A part missing from PD_Pricing
            // returns 99999, which is then multiplied like a real price.
            double mod_price = GetPriceForPart(mw, comp.PartNumber);

            if (ComponentDataDictionary.Instance.FreestandingFamilyNames.Contains(comp.Family.ToUpper()))
            {
                result = Convert.ToInt32(Math.Ceiling(mod_price * fm));
            }
            else if (ComponentDataDictionary.Instance.SwingFamilyNames.Contains(comp.Family.ToUpper()))
            {
                result = Convert.ToInt32(Math.Ceiling(mod_price * fm));
            }
            else if (ComponentDataDictionary.Instance.FitnessFamilyNames.Contains(comp.Family.ToUpper()))
            {
                result = Convert.ToInt32(Math.Ceiling(mod_price * fm));
            }
            else if (ComponentDataDictionary.Instance.SiteFurnishingsFamilyNames.Contains(comp.Family.ToUpper()))
            {
                result = Convert.ToInt32(Math.Ceiling(mod_price * ssfm));
            }

            return result;
        }

        /// <summary>
        /// Disqualifies parts the same way as GetPointPriceForComponent2D, but every family outside
        /// the site-furnishings list, unknown families included, is scored with the freestanding
        /// multiplier rather than earning 0. A null family throws on ToUpper.
        /// </summary>
        public static int GetPointPriceForPartNumber(MainWindow mw, string PartNumber, string filename, string family)
        {
            if (ComponentDataDictionary.Instance.DisqualifiedFamiliesFromPoints.Contains(family)
                || ComponentDataDictionary.Instance.DisqualifiedItemsFromPoints.Contains(filename))
            {
                return 0;
            }

            int result = 0;

            double mod_price = GetPriceForPart(mw, PartNumber);

            if (ComponentDataDictionary.Instance.SiteFurnishingsFamilyNames.Contains(family.ToUpper()))
            {
                result = Convert.ToInt32(Math.Ceiling(mod_price * PDU.Instance.SiteFurnishings_Multiplier));
            }
            else
            {
                result = Convert.ToInt32(Math.Ceiling(mod_price * PDU.Instance.Freestanding_Multiplier));
            }

            return result;
        }

        /// <summary>
        /// Probes each fixed URL in order and returns true on the first one that answers. Each
        /// probe is a blocking web request, so with no network this getter waits out the request
        /// timeout once per URL before it returns false.
        /// </summary>
        public static bool IsInternetAvailable
        {
            get
            {
                bool value = false;

                List<string> urls = new List<string>() {
                                                                "http://www.google.com",
                                                                "http://www.amazon.com",
                                };

                foreach (string url in urls)
                {
                    if (IsConnectionAvailable(url))
                    {
                        value = true;
                        break;
                    }
                }

                if (value)
                {
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Every failure is caught and reported as false, including DNS errors, timeouts and the
        /// WebException that GetResponse throws for an HTTP error status; only a response that
        /// actually arrives counts as available.
        /// </summary>
        private static bool IsConnectionAvailable(string url)
        {
            Uri SiteUri = new Uri(url);
            WebRequest rq;
            rq = WebRequest.Create(SiteUri);

            WebResponse rs = null;
            try
            {
                rs = rq.GetResponse();
                if (rs != null)
                {
                    rs.Close();
                    rq = null;
                    return true;
                }
                else
                {
                    rq = null;
                    return false;
                }
            }
            catch
            {
                rq = null;
                return false;
            }
        }

        /// <summary>
        /// Looks at the design tab's components that also appear in mw.Component3DDictionary,
        /// matched by ID as a string, and counts their geometry entries whose mesh-name prefix is
        /// exactly "KCR35_". Components missing from the dictionary, null entries and meshes with
        /// no recognised prefix are skipped; an empty dictionary gives 0 without walking the tab.
        /// </summary>
        public static int GetR35CollarsCountForDesignTab(MainWindow mw, DesignTabInformation designTab)
        {
            int count = 0;
            if (mw.Component3DDictionary.Count > 0)
            {
                foreach (var item in designTab.DesignTabComponentList)
                {
                    if (mw.Component3DDictionary.ContainsKey(item.Value.ID.ToString()))
                    {
                        Component3D curItem = mw.Component3DDictionary[item.Value.ID.ToString()];

                        if (curItem != null)
                        {
                            foreach (var subitem in curItem.Geometry)
                            {
                                string strPrefix = ColorManager.Instance.GetPrefixFromMeshName(subitem.Value.ToString());
                                if (strPrefix == null)
                                {
                                    continue;
                                }
                                else
                                if (strPrefix == "KCR35_")
                                    count++;
                            }
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Converts a WPF Color to SolidColorBrush (with transparency removed)
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static SolidColorBrush Convert_Color_To_SolidColorBrush(System.Windows.Media.Color color)
        {
            // Only the red, green and blue channels are kept, and FromRgb sets alpha to 255, so
            // #80FF0000 becomes an opaque #FFFF0000 brush.
            byte R = color.R;
            byte G = color.G;
            byte B = color.B;

            Color thisCol = Color.FromRgb(R, G, B);
            System.Windows.Media.SolidColorBrush scb = new System.Windows.Media.SolidColorBrush(thisCol);

            return scb;
        }

        /// <summary>
        /// Returns a Canadian or US state abbreviation for a passed full name.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static string GetAbbrevForState(string state)
        {
            // Translates only the thirteen Canadian full names that appear in StateAbbrevToInt
            // into two-letter codes; any other input, such as "TX", comes back unchanged. Matching
            // is exact and case-sensitive, so "ontario" is also returned untouched.
            string state_abbrev = state;

            switch (state)
            {
                case "Nunavut":
                    return "NU";

                case "Quebec":
                    return "QC";

                case "Northwest Territories":
                    return "NT";

                case "Ontario":
                    return "ON";

                case "British Columbia":
                    return "BC";

                case "Alberta":
                    return "AB";

                case "Saskatchewan":
                    return "SK";

                case "Manitoba":
                    return "MB";

                case "Yukon":
                    return "YT";

                case "Newfoundland and Labrador":
                    return "NL";

                case "New Brunswick":
                    return "NB";

                case "Nova Scotia":
                    return "NS";

                case "Prince Edward Island":
                    return "PE";

                default:
                    return state_abbrev;
            }
        }

        /// <summary>
        /// Returns a filename from a file path
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        public static string GetFileNameFromPath(string fullpath)
        {
            string result = string.Empty;

            // Splits only on the backslash; forward slashes are not treated as separators.
            char[] pathItems = string.Format("\\").ToCharArray();
            List<string> pathTokens = fullpath.Split(pathItems[0]).ToList();
            // The last token is the file name: "C:\a\b.txt" gives "b.txt", a path with no
            // backslash is returned whole, and a path that ends in a backslash gives an empty
            // string.
            result = pathTokens.Last();

            return result;
        }

        /// <summary>
        /// Returns a directory path from a directory file path
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        public static string GetDirectoryFromPath(string fullpath)
        {
            // Rebuilds the path from the remaining tokens, each followed by a backslash, so
            // "C:\a\b.txt" becomes "C:\a\" with a trailing separator.
            string result = string.Empty;

            char[] pathItems = string.Format("\\").ToCharArray();
            List<string> pathTokens = fullpath.Split(pathItems[0]).ToList();
            // List.Remove deletes the first token whose text equals the last token; for
            // "C:\a\b.txt" that is the file name, which leaves "C:" and "a".
            pathTokens.Remove(pathTokens.Last());

            foreach (var item in pathTokens)
                result += string.Format("{0}\\", item);

            // A path with no backslash leaves an empty list and an empty result, so the original
            // path is returned instead.
            if (result!=string.Empty)
                return result;
            return fullpath;
        }

        /// <summary>
        /// Useful for meta programming
        /// </summary>
        /// <param name="atype"></param>
        /// <returns></returns>
        public static List<string> PropertiesFromType(object atype)
        {
            // Returns the names of the public properties, instance and static, of the object's
            // runtime type rather than its declared type; null gives an empty list.
            // GetPropertiesNameOfClass returns the same names.
            if (atype == null)
                return new List<string>();

            Type t = atype.GetType();

            PropertyInfo[] props = t.GetProperties();
            List<string> result = new List<string>();

            foreach (var prop in props)
            {
                result.Add(prop.Name);
            }

            return result;
        }

        /// <summary>
        /// Useful for meta programming
        /// </summary>
        /// <param name="pObject"></param>
        /// <returns></returns>
        public static List<string> GetPropertiesNameOfClass(object pObject)
        {
            List<string> returnString = new List<string>();
            if (pObject != null)
            {
                foreach (PropertyInfo pInfo in pObject.GetType().GetProperties())
                {
                    returnString.Add(pInfo.Name);
                }
            }
            return returnString;
        }

        /// <summary>
        /// Useful for meta programming
        /// </summary>
        /// <param name="classObject"></param>
        /// <param name="bindingFlags"></param>
        /// <returns></returns>
        public static string[] GetTypePropertyNames(object classObject, BindingFlags bindingFlags)
        {
            // Unlike PropertiesFromType, this throws on null. It passes bindingFlags straight
            // through, so callers must include Instance or Static together with Public or
            // NonPublic, or they get an empty array.
            if (classObject == null) { throw new ArgumentNullException("classObject"); }

            Type type = classObject.GetType();
            PropertyInfo[] properties = type.GetProperties(bindingFlags);

            return (from property in properties
                    select property.Name).ToArray();
        }

        /// <summary>
        /// Prints 0 up to duration - 1, one number per second, so the task completes after about
        /// duration seconds; a zero or negative duration completes at once.
        /// </summary>
        public static async System.Threading.Tasks.Task DelayWrite(int duration)
        {
            for (int x = 0; x < duration; x++)
            {
                Console.WriteLine(x);
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Generates a hexadecimal proposal number in the given range that is not yet used by a proposal.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static string GenerateProposalNumber(double min, double max)
        {
            // Blocks until the existing proposal keys can be read, retrying with ThreadDelay. It
            // then draws random numbers in [min, max] until it finds one whose uppercase hex form
            // is not already a key; for example, 1048576 becomes "100000". The check compares hex
            // text, so existing keys must be stored in the same uppercase, unpadded form.
            List<string> existingKeys = GALMELIN_Operations.GetProposalUniqueKeys("Proposals");

            // Keep trying until connection is reestablished.
            while (existingKeys == null)
            {
                ThreadDelay();
                existingKeys = GALMELIN_Operations.GetProposalUniqueKeys("Proposals");
            }

            int number = Convert.ToInt32(GetRandomNumber(min, max));
            string proposalNumber = number.ToString("X").Trim();

            while (existingKeys.Contains(proposalNumber))
            {
                if (PDU.Instance.DebugBeep)
                    Console.Beep(1200, 39);

                number = Convert.ToInt32(GetRandomNumber(min, max));
                proposalNumber = number.ToString("X").Trim();
            }

            return proposalNumber;
        }

        /// <summary>
        /// Gets the contact name and email of a PlayDesigner user.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="name"></param>
        /// <param name="email"></param>
        public static void GetNameAndEmailFromUsername(string userName, out string name, out string email)
        {
            // Both outputs start empty and are filled only when the contact has a first name or an
            // email. The name is "First Last", so a missing last name leaves a trailing space.
            // Each call makes two lookups: the user by name, then the contact by the user's
            // Contact_ID.
            name = string.Empty;
            email = string.Empty;

            PlayDesignerUser user = GALMELIN_Quavivan.GetPlayDesignerUserByUserName("PlayDesignerUsers", userName);
            DistributorContactExt contact = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", user.Contact_ID);

            if (contact.Contact_First_Name != string.Empty)
                name = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name);

            if (contact.Contact_Email != string.Empty)
                email = contact.Contact_Email;
        }

        /// <summary>
        /// Makes the same two lookups as GetNameAndEmailFromUsername but returns only the email, so
        /// calling this and GetContactNameFromUsername1 together queries the database twice.
        /// </summary>
        public static string GetContactEmailFromUsername1(string userName)
        {
            string result = string.Empty;

            PlayDesignerUser user = GALMELIN_Quavivan.GetPlayDesignerUserByUserName("PlayDesignerUsers", userName);
            DistributorContactExt contact = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", user.Contact_ID);

            if (contact.Contact_Email != string.Empty)
                result = contact.Contact_Email;

            return result;
        }

        /// <summary>
        /// Returns "First Last" when the contact has a non-empty first name, and otherwise an empty
        /// string, even when a last name exists.
        /// </summary>
        public static string GetContactNameFromUsername1(string userName)
        {
            string result = string.Empty;

            PlayDesignerUser user = GALMELIN_Quavivan.GetPlayDesignerUserByUserName("PlayDesignerUsers", userName);
            DistributorContactExt contact = GALMELIN_Quavivan.GetDistributorContactByID("DistributorContacts", user.Contact_ID);

            if (contact.Contact_First_Name != string.Empty)
            {
                result = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name);
            }

            return result;
        }

        /// <summary>
        /// Returns the name of the operating system.
        /// </summary>
        /// <returns></returns>
        public static string GetOSName()
        {
            // Queries WMI for Win32_OperatingSystem and takes the Caption of the first result; no
            // result gives "Unknown". WMI failures are not caught.
            var name = (from x in new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem").Get().OfType<ManagementObject>()
                        select x.GetPropertyValue("Caption")).FirstOrDefault();

            return name != null ? name.ToString() : "Unknown";
        }

        /// <summary>
        /// Looks for a ComboBoxItem whose Content is a StackPanel with a TextBox as its first
        /// child, and whose text equals value exactly. Only ComboBoxItems advance the index. No
        /// match returns the number of ComboBoxItems, one past the last; an item of any other shape
        /// throws inside the loop, the error is logged, and the index reached at that item is
        /// returned.
        /// </summary>
        public static int GetSelectedIndexFromStackPanelValue(ComboBox cb, string value)
        {
            int index = 0;

            try
            {
                foreach (var item in cb.Items)
                {
                    if (item is ComboBoxItem)
                    {
                        ComboBoxItem cbItem = item as ComboBoxItem;
                        if (((cbItem.Content as StackPanel).Children[0] as TextBox).Text == value)
                            return index;
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return index;
        }

        /// <summary>
        /// Matches each ComboBoxItem's Content text against value without regard to case; other
        /// entries are skipped and not counted. No match returns the count of ComboBoxItems rather
        /// than -1, so a caller can only tell a miss from a real index by checking that count.
        /// </summary>
        public static int GetSelectedIndexFromTextValue(ComboBox cb, string value)
        {
            int index = 0;

            try
            {
                foreach (var item in cb.Items)
                {
                    if (item is ComboBoxItem)
                    {
                        ComboBoxItem cbItem = item as ComboBoxItem;
                        if (cbItem.Content.ToString().ToUpper() == value.ToUpper())
                            return index;
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return index;
        }

        /// <summary>
        /// Compares only the text before the first '|' in each item's content, trimmed and
        /// case-sensitive: "AB-100 | Slide" matches "AB-100" but not "ab-100". No match returns the
        /// ComboBoxItem count.
        /// </summary>
        public static int GetSelectedIndexFromQITextValue(ComboBox cb, string value)
        {
            int index = 0;

            try
            {
                foreach (var item in cb.Items)
                {
                    if (item is ComboBoxItem)
                    {
                        ComboBoxItem cbItem = item as ComboBoxItem;
                        List<string> tokens = cbItem.Content.ToString().Split('|').ToList();
                        string firstToken = tokens[0].ToString().Trim();
                        if (firstToken == value)
                            return index;
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return index;
        }

        /// <summary>
        /// Finds the company whose abbreviation equals abbrev, ignoring case and surrounding
        /// spaces, and returns its full name; with no match the caller's companyname is returned.
        /// That parameter hides the static field of the same name, so the static key is not used
        /// here. A company with a null abbreviation throws.
        /// </summary>
        public static string GetCompanyNameFromAbbrev(string abbrev, Dictionary<string, DistributorCompanyExt> DistributorCompanies, string companyname)
        {
            string result = companyname;

            foreach (var company in DistributorCompanies.Values)
            {
                if (company.Company_Name_Abbrev.ToUpper().Trim() == abbrev.ToUpper().Trim())
                {
                    result = company.Company_Name;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The selected item must be a ComboBoxItem; any other item type makes the as-cast null,
        /// and the Content access then throws. No selection gives an empty string.
        /// </summary>
        public static string GetComboBoxCurrentSelection(ComboBox cb)
        {
            if (cb.SelectedIndex != -1)
                return (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString().Trim();
            else
                return string.Empty;
        }

        /// <summary>
        /// Uses the same case-insensitive Content match as GetSelectedIndexFromTextValue, but
        /// returns -1 when nothing matches and does not catch exceptions.
        /// </summary>
        public static int GetComboBoxIndexForValue(string value, ComboBox cb)
        {
            int index = 0;

            foreach (var item in cb.Items)
            {
                if (item is ComboBoxItem)
                {
                    ComboBoxItem cbItem = item as ComboBoxItem;
                    if (cbItem.Content.ToString().ToUpper() == value.ToUpper())
                        return index;
                    index++;
                }
            }

            return -1;
        }

        /// <summary>
        /// Compares each item's ToString() without regard to case and counts every item, so it
        /// suits lists filled with plain strings; a null value throws on ToUpper.
        /// </summary>
        public static int GetComboBoxIndexForStringValue(string value, ComboBox cb)
        {
            int index = 0;

            foreach (var item in cb.Items)
            {
                if (item.ToString().ToUpper() == value.ToUpper())
                    return index;
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Returns the number of whole days between two dates (ignoring milliseconds).
        /// </summary>
        /// <param name="date1"></param>
        /// <param name="date2"></param>
        /// <returns></returns>
        public static int GetDateDiff(DateTime date1, DateTime date2)
        {
            // Rebuilding each date from year down to second drops the milliseconds and sets Kind
            // to Unspecified.
            DateTime start = new DateTime(date1.Year, date1.Month, date1.Day, date1.Hour, date1.Minute, date1.Second);
            DateTime end = new DateTime(date2.Year, date2.Month, date2.Day, date2.Hour, date2.Minute, date2.Second);

            // TimeSpan.Days truncates toward zero: 10:00 on one day to 09:59 the next gives 0, and
            // a date2 earlier than date1 gives a negative count.
            return end.Subtract(start).Days;
        }

        #endregion SQL

        #region World

        /// <summary>
        /// Gets the price for a part from the component pricing by part number
        /// </summary>
        /// <param name="comp2d">the component post or accessory to be checked</param>
        /// <returns></returns>
        public static double GetPriceForPart(MainWindow mw, Component2D comp2d)
        {
            // Prices a placed component from ComponentPricing.ComponentPrices rather than from mw.
            // Part numbers that contain "TOOL-" or "BERM", compared upper-cased, cost 0, and
            // "UC_METALUXE" returns 0 at once. A missing part is logged and leaves 99999; any
            // exception, such as a null PartNumber, is swallowed and also returns 99999.
            double result = 99999;
            // Error code extreme value for failure

            try
            {
                if (comp2d.PartNumber.ToUpper().Contains("TOOL-") || comp2d.PartNumber.ToUpper().Contains("BERM"))
                    result = 0;
                else
                {
                    if (comp2d.PartNumber.ToUpper().Contains("UC_METALUXE"))
                        return 0;

                    if (ComponentPricing.ComponentPrices.ContainsKey(comp2d.PartNumber))
                    {
                        result = ComponentPricing.ComponentPrices[comp2d.PartNumber];
                    }
                    else
                        Console.WriteLine(String.Format("Cannot find a price for the part number {0} in the PlayDesigner Pricing Table.", comp2d.PartNumber));
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Gets the price for Part Number (with System Type) from the PlayDesigner pricing table
        /// </summary>
        /// <param name="mw"></param>
        /// <param name="partNumber"></param>
        /// <param name="SystemType"></param>
        /// <returns></returns>
        public static double GetPriceForPartNumber(MainWindow mw, string partNumber, string SystemType)

        {
            // Returns the PD_Pricing price times mw.PriceAdjustment, so 200 × 1.05 gives 210. For
            // R5 or RH5 systems, the part AE-7190-R5 also adds the price of AE-7190-R5UC, taken
            // from GetPriceForPart. A missing part number leaves 99999 without the log line
            // GetPriceForPart writes, and exceptions such as a null SystemType are swallowed,
            // returning whatever value had been reached.
            double result = 99999;
            // Error code extreme value for failure

            try
            {
                bool GetSMP = true;

                if (partNumber.ToUpper().Contains("TOOL-") || partNumber.ToUpper().Contains("BERM"))
                    result = 0;
                else if (partNumber.ToUpper().Contains("UC_METALUXE"))
                    result = 0;
                else
                {
                    if (mw.PD_Pricing.ContainsKey(partNumber))
                    {
                        result = mw.PD_Pricing[partNumber].Price * mw.PriceAdjustment;
                    }

                    if ((SystemType.ToUpper() == "R5" || SystemType.ToUpper() == "RH5") & GetSMP)
                    {
                        if (partNumber == "AE-7190-R5")
                        {
                            double addR5UC = GetPriceForPart(mw, "AE-7190-R5UC");
                            return result + addR5UC;
                        }

                        if (mw.SurfaceMountPlatePN.Contains(partNumber))
                            return result;
                    }
                    return result;
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Gets the price for part from the PlayDesigner pricing table by part number
        /// </summary>
        /// <param name="partnumber">the selected part number to get the price for</param>
        /// <returns></returns>
        public static double GetPriceForPart(MainWindow mw, string partnumber)
        {
            // Returns the PD_Pricing price scaled by mw.PriceAdjustment, 0 for tool, berm and
            // UC_METALUXE parts, and 99999 with a console message when the part is absent.
            // Exceptions are swallowed, so a null partnumber or a null PD_Pricing also gives
            // 99999; callers that sum prices must check for 99999 themselves.
            double result = 99999;
            // Error code extreme value for failure

            try
            {
                if (partnumber.ToUpper().Contains("TOOL-") || partnumber.ToUpper().Contains("BERM"))
                    result = 0;
                else if (partnumber.ToUpper().Contains("UC_METALUXE"))
                    result = 0;
                else
                {
                    if (mw.PD_Pricing.ContainsKey(partnumber))
                    {
                        result = mw.PD_Pricing[partnumber].Price * mw.PriceAdjustment;
                    }
                    else
                        Console.WriteLine(String.Format("Cannot find a price for the part number {0} in the PlayDesigner Pricing Table.", partnumber));
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Returns the pricing record stored for partnumber. When the part is missing or the lookup
        /// throws, it returns a newly constructed PlayDesignerPricingExt with default field values
        /// instead of null.
        /// </summary>
        public static PlayDesignerPricingExt GetPriceDataForPart(MainWindow mw, string partnumber)
        {
            PlayDesignerPricingExt result = new PlayDesignerPricingExt();

            try
            {
                if (mw.PD_Pricing.ContainsKey(partnumber))
                {
                    result = mw.PD_Pricing[partnumber];
                }
            }
            catch
            {
            }
            return result;
        }

        #region Text Encoding Methods

        /// <summary>
        /// Returns a bytes equivalent to string.
        /// Each char string is two bytes.
        /// This needs to be applied in conjunction with shortening and validating column values.
        /// </summary>
        /// <param name="str">un-encoded string</param>
        /// <returns></returns>
        public static byte[] EncodeToBytes(string str)
        {
            // Copies the string's UTF-16 code units as they sit in memory, two bytes per char with
            // the low byte first on little-endian machines, so "AB" gives 41 00 42 00. No
            // byte-order mark is added, and a null string throws.
            byte[] result = new byte[str.Length * sizeof(char)];

            Buffer.BlockCopy(str.ToCharArray(), 0, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Returns a string from the encoded "length" string
        /// </summary>
        /// <param name="bytes">string of type '{"V","O","I","D","L","E","N","G","T","H"}'</param>
        /// <returns></returns>
        public static string DecodeToString(byte[] bytes)
        {
            // Inverse of EncodeToBytes. The byte count must be even: the copy length is
            // bytes.Length, which has to fit a char array of bytes.Length / 2 chars, so an odd
            // count throws ArgumentException.
            char[] result = new char[bytes.Length / sizeof(char)];

            Buffer.BlockCopy(bytes, 0, result, 0, bytes.Length);
            return new string(result);
        }

        /// <summary>
        /// Returns an encoded string from the length array
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string EncodeToString(byte[] bytes)
        {
            // Packs any byte array, odd lengths included, into a string whose first char is a
            // flag, '0' for an even length and '1' for an odd one, with the bytes following two
            // per char. A 3-byte array gives 3 chars: the flag, one full char, and a char that
            // holds the last byte with its other byte zero. Null gives an empty string, and an
            // empty array gives "0".
            if (bytes != null)
            {
                bool evenLength = bytes.Length % 2 == 0;

                char[] result = new char[1 + bytes.Length / sizeof(char) + (evenLength ? 0 : 1)];
                result[0] = evenLength ? '0' : '1';
                // Copying starts at byte offset 2, just past the flag char.
                Buffer.BlockCopy(bytes, 0, result, 1 * sizeof(char), bytes.Length);
                return new string(result);
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Decodes an encoded string to a bytes array
        /// </summary>
        /// <param name="str">string of type '{"V","O","I","D","L","E","N","G","T","H"}'</param>
        /// <returns></returns>
        public static byte[] DecodeToBytes(string str)
        {
            // Reverses EncodeToString: the flag char decides whether the last char carries one
            // byte or two. A 3-char string flagged '1' gives (3 - 1) × 2 - 1 = 3 bytes, and the
            // same length flagged '0' gives 4. An empty string gives an empty array.
            if (str != string.Empty)
            {
                bool evenLength = str[0] == '0';
                byte[] result = new byte[(str.Length - 1) * sizeof(char) + (evenLength ? 0 : -1)];
                char[] charArray = str.ToCharArray();
                Buffer.BlockCopy(charArray, 1 * sizeof(char), result, 0, result.Length);

                return result;
            }
            else
                return new byte[0];
        }

        #endregion Text Encoding Methods

        /// <summary>
        /// Turns back-order items into parts rows with zero price and discount, no colour, material
        /// or promo code, and Active set to "1". Each row gets a new random seven-digit ParentID,
        /// which is not checked against the others for repeats.
        /// </summary>
        public static List<PartsTableExt> ConvertBasicCompDataToPartsTable(MainWindow mw, List<BasicCompData> backorderItems)
        {
            List<PartsTableExt> result = new List<PartsTableExt>();

            foreach (var item in backorderItems)
            {
                PartsTableExt pt = new PartsTableExt()
                {
                    ID = item.ID,
                    ParentID = GetRandomNumber(1000000, 9999999).ToString(),
                    Description = item.Description,
                    PartNumber = item.PartNumber,
                    Price = 0,
                    Qty = Convert.ToDouble(item.Qty),
                    Color = string.Empty,
                    Material = string.Empty,
                    Discount = 0,
                    PromoCode = string.Empty,
                    Active = "1"
                };
                result.Add(pt);
            }
            return result;
        }

        public static List<PartsTableExt> ConvertPurchasesPartsToPartsTable(MainWindow mw, List<PurchasesPartsExt> parts)
        {
            List<PartsTableExt> result = new List<PartsTableExt>();

            // Before each row is built, a Discount of "---" is replaced with "100" on the caller's
            // own item, so the input list is changed as a side effect.
            foreach (var item in parts)
            {
                // Check to see if the app change the discount and cost from PC-Express and or an Overwrite
                if (item.Discount == "---")
                    item.Discount = "100";

                PartsTableExt pt = new PartsTableExt()
                {
                    ID = item.ID,
                    ParentID = GetRandomNumber(1000000, 9999999).ToString(),
                    Description = item.Description,
                    PartNumber = item.PartNumber,
                    Price = Convert.ToDouble(item.MSRP),

                    Qty = Convert.ToDouble(item.Qty),

                    Color = item.Color,
                    Material = item.Material,
                    Discount = item.PromoDiscount != string.Empty ? Convert.ToDouble(item.PromoDiscount) : Convert.ToDouble(item.Discount.Replace("%", "")),
                    PromoCode = item.PromoCode,
                    Active = item.Active ? "1" : "0"
                };
                // Pauses 20 ms per part on the calling thread, so converting n parts takes at
                // least n × 20 ms.
                Thread.Sleep(20);
                // When the part is listed in mw.PartsDictionary, the catalog fields come from
                // there, except that SubItemsExt comes from the purchase item and RegDiscount from
                // the catalog entry's Discount. A "CLAIM" line that is not in the catalog keeps
                // its own sub-parts; any other unlisted part gets no catalog data.
                if (mw.PartsDictionary.ContainsKey(item.PartNumber))
                {
                    PartsTableExt curItem = mw.PartsDictionary[item.PartNumber];
                    pt.Name = curItem.Name;
                    pt.Thumbnail = curItem.Thumbnail;
                    pt.FullImage = curItem.FullImage;
                    pt.Category = curItem.Category;
                    pt.LeadTimeDays = curItem.LeadTimeDays;
                    pt.LeadTime = curItem.LeadTime;
                    pt.SubItemsExt = item.SubPartsExt;
                    pt.Selectable = curItem.Selectable;
                    pt.MaxQty = curItem.MaxQty;
                    pt.Weight = curItem.Weight;
                    pt.RegDiscount = curItem.Discount;
                }
                else if (item.PartNumber == "CLAIM")
                {
                    foreach (var subitem in item.SubPartsExt)
                    {
                        pt.SubItemsExt = item.SubPartsExt;
                    }
                }

                result.Add(pt);
            }

            return result;
        }

        /// <summary>
        /// Unlike ConvertPurchasesPartsToPartsTable, this reads numbers with TryParse, so
        /// unparseable MSRP, Discount or Qty text becomes 0 instead of throwing. The input's
        /// ParentPN and ParentID are kept, and no ID is set.
        /// </summary>
        public static List<PartsTableExt> ConvertListItemDetailToPartsTable(MainWindow mw, List<PurchasesPartsExt> parts)
        {
            List<PartsTableExt> result = new List<PartsTableExt>();

            foreach (var item in parts)
            {
                double outPrice;
                double.TryParse(item.MSRP, out outPrice);

                double outDisc;
                double.TryParse(item.Discount, out outDisc);

                double outQty;
                double.TryParse(item.Qty, out outQty);

                PartsTableExt pt = new PartsTableExt()
                {
                    Description = item.Description,
                    PartNumber = item.PartNumber,
                    ParentPN = item.ParentPN,
                    ParentID = item.ParentID,
                    Price = outPrice,
                    Qty = outQty,
                    Color = item.Color,
                    Material = item.Material,
                    Discount = outDisc,
                    PromoCode = string.Empty,
                    Active = "1"
                };

                // For parts in the catalog, a price of 0, whether parsed or left by a failed
                // parse, is replaced with the catalog price, and the sub-items here come from the
                // catalog rather than from the input.
                if (mw.PartsDictionary.ContainsKey(item.PartNumber))
                {
                    PartsTableExt curItem = mw.PartsDictionary[item.PartNumber];
                    pt.Name = curItem.Name;
                    pt.Thumbnail = curItem.Thumbnail;
                    pt.FullImage = curItem.FullImage;
                    pt.Category = curItem.Category;
                    pt.LeadTimeDays = curItem.LeadTimeDays;
                    pt.LeadTime = curItem.LeadTime;
                    pt.SubItemsExt = curItem.SubItemsExt;
                    pt.Selectable = curItem.Selectable;
                    pt.MaxQty = curItem.MaxQty;
                    pt.Weight = curItem.Weight;
                    pt.RegDiscount = curItem.Discount;
                    pt.Price = pt.Price == 0 ? curItem.Price : pt.Price;
                }

                result.Add(pt);
            }

            return result;
        }

        /// <summary>
        /// Gets all services on the local machine.
        /// Key of listing is the Service name.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, PurchaseManager.DataStructures.ServiceType> GetAllServicesNames()
        {
            // Records each service that ServiceController.GetServices returns, keyed by
            // ServiceName, with ServiceType and Status stored as their enum names, such as
            // "Win32OwnProcess" and "Running". The ContainsKey check keeps the first entry if a
            // name ever repeats.
            Dictionary<string, PurchaseManager.DataStructures.ServiceType> services = new Dictionary<string, PurchaseManager.DataStructures.ServiceType>();
            ServiceController[] scServices;
            scServices = ServiceController.GetServices();
            foreach (ServiceController scTemp in scServices)
            {
                string serviceName = scTemp.ServiceName;
                string serviceDisplayName = scTemp.DisplayName;
                string serviceType = scTemp.ServiceType.ToString();
                string serviceStatus = scTemp.Status.ToString();

                if (!services.ContainsKey(serviceName))
                {
                    services.Add(serviceName, new PurchaseManager.DataStructures.ServiceType() { serviceName = serviceName, serviceDisplayName = serviceDisplayName, serviceType = serviceType, status = serviceStatus });
                }
            }
            return services;
        }

        /// <summary>
        /// Kills every process whose name matches processname, given without the ".exe" extension,
        /// except the current process, so passing the running program's own name closes its other
        /// instances. Kill is not wrapped in a try, so a process that cannot be terminated throws
        /// out of the loop and any later matches keep running.
        /// </summary>
        public static void CloseProcesses(string processname)
        {
            Process CurrentProcess = Process.GetCurrentProcess();
            int ItemID = CurrentProcess.Id;
            Process[] pShareMouseAll = Process.GetProcessesByName(processname);
            foreach (Process pItem in pShareMouseAll)
                if (pItem.Id != ItemID)
                    pItem.Kill();
        }

        /// <summary>
        /// Returns a friendly text string of bytes size
        /// </summary>
        /// <param name="length">double value representing the file size in bytes</param>
        /// <returns></returns>
        public static string GetFileSizeTextFromLength(double length)
        {
            string result = string.Empty;

            try
            {
                // Each threshold test uses a rounded value, and the text is then formatted: 50
                // gives "50 Bytes", 512.345 gives "512.35 Bytes", 2048 gives "2.05 KB", and
                // 2,500,000 gives "2.5 MB". Units are decimal, with 1 KB = 1000 bytes, and the
                // current culture formats the number; GetFileSizeDoubleFromText reads the text
                // back.
                if (Math.Round(length, 0) < 100)
                    result = length.ToString() + " Bytes";
                else if (Math.Round(length, 0) < 1000)
                    result = Math.Round(length, 2).ToString() + " Bytes";
                else if (Math.Round(length * .001, 0) < 1000)
                    result = Math.Round(length * .001, 2).ToString() + " KB";
                else if (Math.Round(length * .001, 0) > 1000)
                    result = Math.Round(length * .000001, 2).ToString() + " MB";
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("{0}\n{1}", "GetFileSizeTextFromLength", ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Reverses GetFileSizeTextFromLength by its suffix: "2.05 KB" gives 2050, and "2.5 MB"
        /// gives 2,500,000. Text with no known suffix or an unparseable number gives 0, and a null
        /// string is caught and also gives 0.
        /// </summary>
        public static double GetFileSizeDoubleFromText(string filesize)
        {
            double result = 0;

            try
            {
                if (filesize.Contains(" Bytes"))
                    double.TryParse(filesize.Replace(" Bytes", ""), out result);
                else
if (filesize.Contains(" KB"))
                {
                    double.TryParse(filesize.Replace(" KB", ""), out result);
                    result = result * 1000;
                }
                else if (filesize.Contains(" MB"))
                {
                    double.TryParse(filesize.Replace(" MB", ""), out result);
                    result = result * 1000000;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("{0}\n{1}", "GetFileSizeDoubleFromText", ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Returns true if a path can be written to
        /// </summary>
        /// <param name="destDir"></param>
        /// <returns></returns>
        public static bool HasFolderWritePermission(string destDir)
        {
            // A missing or empty path returns false before any ACL is read, and any failure while
            // reading the rules, such as access denied on the ACL itself, also returns false.
            if (String.IsNullOrEmpty(destDir) || !Directory.Exists(destDir)) return false;
            try
            {
                DirectorySecurity security = new DirectoryInfo(destDir).GetAccessControl();
                SecurityIdentifier users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                SecurityIdentifier administrators = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

                WindowsIdentity cur_identity = WindowsIdentity.GetCurrent();
                string name = cur_identity.Name;
                // Rules are matched only against the current user's own SID and the built-in Users
                // group; other group memberships are not considered, so write access granted only
                // through some other group gives false.
                string sid_primaryToken = cur_identity.User.Value;

                foreach (AuthorizationRule rule in security.GetAccessRules(true, true, typeof(SecurityIdentifier)))
                {
                    if ((rule.IdentityReference.ToString() == sid_primaryToken) || (rule.IdentityReference == users))
                    {
                        var fsAccessRule = (FileSystemAccessRule)rule;
                        // An Allow rule counts only if it carries every bit of the 197055 mask; a
                        // rule that grants only some of those bits does not return, and the scan
                        // moves on. Deny rules are skipped, not subtracted.
                        if (fsAccessRule.AccessControlType == AccessControlType.Allow)
                        {
                            // Try mask out 2 write permissions
                            if (((int)fsAccessRule.FileSystemRights & 197055) == 197055)
                                return true;
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Takes lowest and highest number and returns a random number in between that range.
        /// </summary>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        /// <returns></returns>
        public static double GetRandomNumber(double minimum, double maximum)
        {
            // NextDouble lies in [0, 1), so before rounding the value lies in [minimum, maximum).
            // Math.Round then rounds to the nearest whole number, halves to even, so the result
            // can equal maximum. A new Random is created on each call.
            Random random = new Random();
            return Math.Round(random.NextDouble() * (maximum - minimum) + minimum, 0);
        }
        
        /// <summary>
        /// Takes lowest and highest number and returns a random number in between that range.
        /// </summary>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        /// <returns></returns>
        public static int GetRandomInteger(int minimum, int maximum)
        {
            // Uses the same arithmetic as GetRandomNumber, cast to int, so both ends of the range
            // are reachable: (1, 6) can return 6, unlike Random.Next(1, 6).
            Random random = new Random();
            return Convert.ToInt32(Math.Round(random.NextDouble() * (maximum - minimum) + minimum, 0));
        }

        /// <summary>
        /// Chooses a decimal unit by range and rounds to one place: 999 gives "999 Bytes", 45,000
        /// gives "45 KB", 1,234,567 gives "1.2 MB", and 3,000,000,000 gives "3 GB". From 100,000
        /// bytes upward the size is shown in megabytes, so 100,000 reads "0.1 MB".
        /// </summary>
        public static string GetSizeTxt(long num)
        {
            try
            {
                /* 
                 * 1000000000f: 1 GB
                 * 1000000f:    1 MB  
                 * 1000f    :   1 KB
                 * 1f.      :   1 Byte
                 */

                string result = string.Empty;

                if (num < 1000L)
                    return string.Format("{0} Bytes", Convert.ToDouble(num));
                else if (num > 1000 && num < 100000)
                {
                    var converted = (Convert.ToDouble(num) / 1000f);
                    return string.Format("{0} KB", Math.Round(converted, 1));
                }
                else if (num >= 100000 && num < 1000000000L)
                {
                    var converted = (Convert.ToDouble(num) / 1000000f);
                    return string.Format("{0} MB", Math.Round(converted, 1));
                }
                else if (num >= 1000000000L)
                {
                    var converted = (Convert.ToDouble(num) / 1000000000L);
                    return string.Format("{0} GB", Math.Round(converted, 1));
                }
                else
                    return string.Format("{0} Bytes", Convert.ToDouble(num));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return string.Format("---");
            }        
        }


        /// <summary>
        /// Recursively calculates the size of a directory in bytes.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static long GetDirSize(DirectoryInfo d)
        {
            // Adds up the lengths of this folder's files, then recurses into each subfolder. A
            // failure is logged and the size gathered so far is kept: an unreadable subfolder
            // contributes only what its own call collected, and the parent's scan continues.
            long size = 0;

            try
            {
                FileInfo[] fis = d.GetFiles();
                DirectoryInfo[] dis;
                foreach (FileInfo fi in fis)
                    size += fi.Length;
                dis = d.GetDirectories();
                foreach (DirectoryInfo di in dis)
                    size += GetDirSize(di);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return size;
        }

        /// <summary>
        /// Returns one entry, under the key "Root", for the files directly inside d, plus one entry
        /// per immediate subfolder holding its recursive size. A subfolder named exactly "Root"
        /// makes Add throw a duplicate-key exception, which is logged, and the entries added so far
        /// are returned.
        /// </summary>
        public static Dictionary<string, long> GetDirSizeDictionary(DirectoryInfo d)
        {
            Dictionary<string, long> data = new Dictionary<string, long>();
            try
            {                
                FileInfo[] fis = d.GetFiles(); 
                long rootsize = 0;
                DirectoryInfo[] dis;
                foreach (FileInfo fi in fis)
                    rootsize += fi.Length;
                data.Add("Root", rootsize );
                dis = d.GetDirectories();
                foreach (DirectoryInfo di in dis)
                {
                    long size = 0;
                    size += GetDirSize(di);
                    data.Add(di.Name, size ) ;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return data;
        }

        /// <summary>
        /// Uses the same layout as GetDirSizeDictionary, with each size formatted by GetSizeTxt, so
        /// "Root" maps to text such as "45 KB".
        /// </summary>
        public static Dictionary<string, string> GetDirTxtSizeDictionary(DirectoryInfo d)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            try
            {
                FileInfo[] fis = d.GetFiles();
                long rootsize = 0;
                DirectoryInfo[] dis;
                foreach (FileInfo fi in fis)
                    rootsize += fi.Length;
                data.Add("Root", GetSizeTxt(rootsize));
                dis = d.GetDirectories();
                foreach (DirectoryInfo di in dis)
                {
                    long size = 0;
                    size += GetDirSize(di);
                    data.Add(di.Name, GetSizeTxt(size));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return data;
        }

        /// <summary>
        /// Downloads a file from a server using the SFTP (Ssh) protocol.
        /// </summary>
        /// <param name="creds"></param>
        /// <param name="filename"></param>
        /// <param name="SourcePath"></param>
        /// <param name="DestinationPath"></param>
        /// <returns></returns>
        public static bool SFTPDownloadFile(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                // The destination file is created, or truncated, before the connection is
                // attempted, so a failed connection or download still leaves an empty or partial
                // file at DestinationPath + filename. The paths are joined by plain concatenation,
                // so SourcePath and DestinationPath need their trailing separators. Every
                // exception becomes false.
                using (Stream fileStream = new FileStream(DestinationPath + filename, FileMode.Create))
                using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    sftp.Connect();
                    sftp.DownloadFile(SourcePath + filename, fileStream);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads a file from a server using the SFTP (Ssh) protocol.
        /// </summary>
        /// <param name="creds"></param>
        /// <param name="filename"></param>
        /// <param name="SourcePath"></param>
        /// <param name="DestinationPath"></param>
        /// <returns>True when the file was downloaded; false when the connection or the download failed.</returns>
        public static async Task<bool> SFTPDownloadAFile(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                // Runs the same blocking download as SFTPDownloadFile on a task started with
                // StartNew, which uses the thread pool under the default scheduler. Awaiting the
                // task rethrows any failure from the delegate, and the catch turns it into false.
                Task T = Task.Factory.StartNew(
                    delegate
                    {
                        using (Stream fileStream = new FileStream(DestinationPath + filename, FileMode.Create))
                        using (var sftp = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                        {
                            sftp.Connect();
                            sftp.DownloadFile(SourcePath + filename, fileStream);
                        }
                    }
                    );
                await T;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a brush vice from a hex string input
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static Brush GetBrushFromHexString(string hexString)
        {
            Brush c_New = Brushes.Transparent;

            BrushConverter converter = new BrushConverter();
            // BrushConverter accepts forms such as "#RRGGBB", "#AARRGGBB" and named colours like
            // "Red"; an unrecognised string throws rather than returning the Transparent starting
            // value.
            c_New = (Brush)converter.ConvertFromString(hexString);
            return c_New;
        }

        /// <summary>
        /// WPF / C# technicality issue when the input is a tiny bit off the expected value to the next level "whole number"
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static int GetNextWholeNumber(double number)
        {
            double x;
            //try to convert the right index value to an integer if possible.
            try
            {
                // Rounds up to the next integer, so 2.0000001 gives 3 and an exact 2.0 stays 2.
                // NaN, infinity or a value beyond the Int32 range makes Convert.ToInt32 throw
                // OverflowException, which is logged, and 0 is returned.
                x = Math.Ceiling(Convert.ToDouble(number));
                return Convert.ToInt32(x);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

                if (PDU.Instance.DebugBeep)
                    Console.Beep(900, 40);
            }

            return Convert.ToInt32(0);
        }

        /// <summary>
        /// Creates a xps document from an image
        /// </summary>
        /// <param name="documentPath"></param>
        /// <param name="resourcePath"></param>
        /// <param name="packagePath"></param>
        private static void CreatePackage(string documentPath, string resourcePath, string packagePath)
        {
            // Builds a package with two parts: the file at documentPath as text/xml and the file
            // at resourcePath as image/jpeg. Each path is used both to read its source file and,
            // as a relative URI, to name its part, so both must be relative paths that are valid
            // as part names.
            Uri xpsDocumentUri = PackUriHelper.CreatePartUri(new Uri(documentPath, UriKind.Relative));
            Uri imageUri = PackUriHelper.CreatePartUri(new Uri(resourcePath, UriKind.Relative));

            // FileMode.Create replaces any existing file at packagePath, and disposing the package
            // writes the parts to disk.
            using (Package package = Package.Open(packagePath, FileMode.Create))
            {
                PackagePart documentPart = package.CreatePart(xpsDocumentUri, "text/xml");

                using (FileStream fileStream = new FileStream(documentPath, FileMode.Open, FileAccess.Read))
                {
                    CopyStream(fileStream, documentPart.GetStream());
                }
                PackagePart imagePart = package.CreatePart(imageUri, "image/jpeg");

                using (FileStream fileStream = new FileStream(resourcePath, FileMode.Open, FileAccess.Read))
                {
                    CopyStream(fileStream, imagePart.GetStream());
                }
            }
        }

        /// <summary>
        /// Returns points for an amount:
        ///        $10,000 USD = 100 Points Awarded
        ///        $15,000 USD = 150 Points Awarded
        ///        $20,000 USD = 200 Points Awarded
        ///        Etc.
        /// </summary>
        /// <param name="amount">the amount give to the Dealer Partner in money.
        /// The amount needs to be pretax</param>
        /// <returns></returns>
        public static double GetPointFromAmount(double amount)
        {
            double result = 0;

            // Points start at 10,000 and then step by 50 for each whole 5,000: 12,400 gives
            // Floor(2.48) × 50 = 100, 17,000 gives 150, and 9,999 gives 0.
            if (amount >= 10000)
            {
                result = Math.Floor(amount / 5000) * 50;
            }

            return result;
        }

        /// <summary>
        /// Copies in 4,096-byte chunks until Read returns 0. The target is not flushed or closed
        /// here, so the caller keeps ownership of both streams.
        /// </summary>
        private static void CopyStream(Stream source, Stream target)
        {
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }

        /// <summary>
        /// Walks up the logical tree to find object of type T, starting from initial parent object.
        /// </summary>
        /// <typeparam name="T">Type of the parent to seek.</typeparam>
        /// <param name="child">Parent object.</param>
        /// <returns>
        ///   First parent object of type T or null if not found.
        /// </returns>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Starts at the child's logical parent, not at the child itself, and recurses upward;
            // reaching the root without finding a T returns null.
            var parent = LogicalTreeHelper.GetParent(child);

            if (parent == null)
                return null;

            var parentT = parent as T;
            if (parentT != null)
            {
                return parentT;
            }
            else
                return FindParent<T>(parent);
        }

        /// <summary>
        /// Corrects an angle to be within 0-360.
        /// Helpful when we need to adjust an angle: angle +/- 90, and we want to isolate from 0-360.
        /// </summary>
        /// <param name="angle"></param>
        /// <returns>angle within 0-360 </returns>
        public static double AngleChk(double angle)
        {
            // https://stackoverflow.com/questions/14496710/do-the-c-sharp-and-vb-net-modulus-operators-give-the-same-results
            return angle % 360 + (angle < 0 ? 360 : 0);
        }

        /// <summary>
        /// Walks up through Parent and returns the first ancestor whose Tag text equals tagName
        /// exactly; the child's own Tag is not tested. Parent is the logical parent, and the method
        /// returns null when no ancestor matches or child is null.
        /// </summary>
        public static FrameworkElement FindTaggedParent(FrameworkElement child, string tagName)
        {
            if (child != null)
            {
                for (; child.Parent != null; child = child.Parent as FrameworkElement)
                {
                    FrameworkElement cur = child.Parent as FrameworkElement;
                    if (cur.Tag != null)
                        if (cur.Tag.ToString() == tagName)
                            return child.Parent as FrameworkElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks a gui tree looking for a matching name. Returns the first element found.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static FrameworkElement FindChildByName(FrameworkElement parent, string name)
        {
            FrameworkElement child = null;
            // Searches the logical tree depth-first: it tests parent itself first, then each
            // FrameworkElement child in order, and returns the first match. Children that are not
            // FrameworkElements are skipped along with anything beneath them, and a null parent
            // throws.
            if (parent.Name == name)
            {
                return parent;
            }
            else
            {
                foreach (var item in LogicalTreeHelper.GetChildren(parent))
                {
                    if (item is FrameworkElement)
                    {
                        FrameworkElement cur = item as FrameworkElement;
                        child = FindChildByName(cur, name);
                        if (child != null)
                        {
                            return child;
                        }
                    }
                }

                return child;
            }
        }

        /// <summary>
        /// Reads the height from the fifth dash-separated field of the file name, so "A-B-C-D-96"
        /// gives 96, or 138 for an RV post, which adds 42. A name with fewer than five fields
        /// throws IndexOutOfRangeException, and a non-numeric field throws FormatException.
        /// </summary>
        public static int GetPostHeightfromFilename(string filename, bool RVPost)
        {
            string[] PartResult = filename.Split('-');
            if (RVPost)
                return Int32.Parse(PartResult[4]) + 42;

            return Int32.Parse(PartResult[4]);
        }

        /// <summary>
        /// Reads the sixth dash-separated field instead, so "A-B-C-D-E-120" gives 120; short or
        /// non-numeric names throw the same exceptions.
        /// </summary>
        public static int GetRVPostHeightfromFilename(string filename)
        {
            string[] PartResult = filename.Split('-');
            return Int32.Parse(PartResult[5]) ;
        }

        /// <summary>
        /// Reads the second dash-separated field as a number. For any system type other than RV5
        /// (compared without case), the result is that number's distance from 1000, so "P-1096"
        /// gives 96. For RV5 it is the distance from 10000, divided by 12 and truncated, so
        /// "P-10120" gives 10.
        /// </summary>
        public static int GetAbsPostHeightfromFile(string filename, string SystemType)
        {
            if(SystemType.ToUpper() !="RV5")
            {
                string[] PartResult = filename.Split('-');
                return (int)Math.Abs(1000.0 - Convert.ToDouble(PartResult[1]));
            }
            else
            {
                string[] PartResult = filename.Split('-');
                double calced = Math.Abs(10000.0 - Convert.ToDouble(PartResult[1]));
                return (int)Math.Abs(calced / 12);
            }
        }

        /// <summary>
        /// Converts a vector to an angle measurement.
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static double VectorToAngle(Vector vector)
        {
            // Rounds both components to two places, then measures the angle in degrees from the
            // positive Y axis by passing X first to Atan2, and negates it: (0, 1) gives 0, (1, 0)
            // gives -90, and (-1, 0) gives 90. Results lie between -180 and 180.
            double x = Math.Round(vector.X, 2);
            double y = Math.Round(vector.Y, 2);

            double result = Math.Atan2(x, y) / Math.PI * 180.0 * -1;

            return result;
        }

        /// <summary>
        /// ToArray copies the whole contents of the stream regardless of its Position, so the
        /// Base64 text covers every byte written; StrToImg turns that text back into a new stream
        /// positioned at 0.
        /// </summary>
        public static string ImgToStr(MemoryStream ms)
        {
            byte[] bl = ms.ToArray();
            return System.Convert.ToBase64String(bl);
        }

        public static MemoryStream StrToImg(string imgStr)
        {
            byte[] buf = System.Convert.FromBase64String(imgStr);
            return new MemoryStream(buf);
        }

        /// <summary>
        /// Loads the image and queues the JPEG save for when its download completes; nothing is
        /// written unless DownloadCompleted is raised.
        /// </summary>
        public void SavePhoto(string istrImagePath)
        {
            BitmapImage objImage = new BitmapImage(new Uri(istrImagePath, UriKind.RelativeOrAbsolute));
            objImage.DownloadCompleted += new EventHandler(objImage_DownloadCompleted);
        }

        /// <summary>
        /// Attaches the same save handler to an image supplied by the caller, so the save happens
        /// when that image's download completes.
        /// </summary>
        public void SaveBitmapImage(BitmapImage objImage)
        {
            objImage.DownloadCompleted += new EventHandler(objImage_DownloadCompleted);
        }

        /// <summary>
        /// Returns a line the length of the input
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string DLine(int length)
        {
            string result = string.Empty;

            // Because the loop starts at 1, the line is one character shorter than length:
            // DLine(5) gives four box-drawing characters, and a length of 1 or less gives an empty
            // string.
            for (int i = 1; i < length; i++)
            {
                result += "─";
            }

            return result;
        }

        /// <summary>
        /// Encodes the completed BitmapImage as a single-frame JPEG and writes it under a new GUID
        /// file name.
        /// </summary>
        private void objImage_DownloadCompleted(object sender, EventArgs e)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            System.Guid id = System.Guid.NewGuid();

            // The target folder is the root of drive C, and because each GUID is new, no existing
            // file is overwritten.
            string namePDFPage = "c:\\" + id.ToString() + ".jpg";
            encoder.Frames.Add(BitmapFrame.Create((BitmapImage)sender));
            using (var fileStream = new System.IO.FileStream(namePDFPage, System.IO.FileMode.Create))
            {
                encoder.Save(fileStream);
            }
        }

        /// <summary>
        /// Runs calls to a file. Can handle Administrator permissions as well as hidden shells.
        /// </summary>
        /// <param name="fileName">the path and name.suffix of the file.</param>
        /// <param name="RunAsAdmin"></param>
        /// <param name="UseShell"></param>
        /// <param name="arguments"></param>
        /// <returns>True if success. False if an error occurs.</returns>
        public static bool Run(string fileName, bool RunAsAdmin = false, bool UseShell = false, string arguments = "")
        {
            // Launches fileName through the shell, so a document opens in its associated program.
            // With RunAsAdmin, the "runas" verb requests elevation; declining the prompt raises
            // Win32Exception, which becomes false, while other failures, such as an empty file
            // name, still throw.
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
            };

            if (RunAsAdmin) processStartInfo.Verb = "runas";
            processStartInfo.UseShellExecute = true;

            try
            {
                Process.Start(processStartInfo);
                return true;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the new file's name and folder and asks whether to open it; on Yes it opens the
        /// file with the shell's default handler through Run.
        /// </summary>
        public static void OpenPDF(string fileName)
        {
            System.IO.FileInfo fileinfo = new FileInfo(fileName);

            MessageBoxResult openPDFResult = MessageBox.Show(string.Format("{0}\n\nCreated and saved to the directory:\n{1}\n\nOpen the file?", fileinfo.Name, fileinfo.Directory), "PDF Created", MessageBoxButton.YesNo);
            if (openPDFResult == MessageBoxResult.Yes)
                Run(fileName, false, false, "");
        }

        #region File open methods

        /// <summary>
        /// Calls the single-attempt TryOpen in a tight loop, without pausing, until the file opens
        /// or the timeout passes. A zero or negative timeout makes no attempt and returns false,
        /// and an IOException that is not a lock still throws on the first try.
        /// </summary>
        public static bool TryOpen(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare, TimeSpan timeout, out Stream stream)
        {
            var timeoutTime = DateTime.Now + timeout;
            while (DateTime.Now < timeoutTime)
            {
                if (TryOpen(path, fileMode, fileAccess, fileShare, out stream))
                    return true;
            }

            stream = null;
            return false;
        }

        /// <summary>
        /// Returns false only for the two lock HRESULTs. Any other IOException is rethrown with its
        /// stack trace intact, and exceptions that are not IOExceptions, such as
        /// UnauthorizedAccessException, propagate unchanged.
        /// </summary>
        public static bool TryOpen(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare, out Stream stream)
        {
            try
            {
                stream = File.Open(path, fileMode, fileAccess, fileShare);
                return true;
            }
            catch (IOException exception)
            {
                if (!FileIsLocked(exception))
                    throw;

                stream = null;
            }

            return false;
        }

        private static bool FileIsLocked(IOException ioException)
        {
            // Casting to uint lets the negative HRESULT compare directly with the unsigned
            // constants.
            uint hresult = (uint)Marshal.GetHRForException(ioException);
            return hresult == HRFileLocked ||
                   hresult == HRPortionOfFileLocked;
        }

        /// <summary>
        /// Returns the name of a processes in use by the file at the path.
        /// Returns null if the file is not found to be in use by a process.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetFileProcessName(string filePath)
        {
            // Returns the name of the first running process with a main window that has a module
            // whose name equals the file's name. Only loaded modules such as executables and DLLs
            // are examined, and only the name is compared, so same-named files in different
            // folders are not told apart.
            Process[] processes = Process.GetProcesses();
            var fileName = Path.GetFileName(filePath);

            foreach (Process process in processes)
            {
                if (process.MainWindowHandle != new IntPtr(0) && !process.HasExited)
                {
                    ProcessModule[] modules = new ProcessModule[process.Modules.Count];

                    foreach (ProcessModule module in process.Modules)
                    {
                        if (module.ModuleName == fileName)
                            return process.ProcessName;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Hit-tests source at point, then walks the visual parents from the hit element up to and
        /// including source, returning the first element whose exact runtime type is
        /// subElementType; subclasses do not match. Returns null when nothing is hit or no element
        /// on that path has the type.
        /// </summary>
        public static object GetUIElementFromParent(Type subElementType, UIElement source, Point point)
        {
            // Perform the hit test against a given portion of the visual object tree.
            UIElement hitTestResult = source.InputHitTest(point) as UIElement;

            if (hitTestResult != null)
            {
                if (hitTestResult.GetType() == subElementType)
                {
                    return hitTestResult;
                }

                while (hitTestResult != source)
                {
                    hitTestResult = VisualTreeHelper.GetParent(hitTestResult) as UIElement;
                    if (hitTestResult.GetType() == subElementType)
                    {
                        return hitTestResult;
                    }
                }
            }

            return null;
        }

        #endregion File open methods

        #region 3D

        /// <summary>
        /// Transforms all eight corners of the box and takes their axis-aligned bounds, so a
        /// rotation makes the result larger: a unit cube rotated 45° about Z comes out about 1.41
        /// wide in both X and Y. Rect3D.Empty is returned unchanged.
        /// </summary>
        public static Rect3D TransformBounds(Rect3D bounds, Matrix3D transform)
        {
            if (bounds == Rect3D.Empty) { return bounds; }

            double minx = bounds.X,
                miny = bounds.Y,
                minz = bounds.Z;
            double maxx = bounds.X + bounds.SizeX,
                maxy = bounds.Y + bounds.SizeY,
                maxz = bounds.Z + bounds.SizeZ;

            Point3D[] pts = new Point3D[]
            {
                new Point3D(minx, miny, minz),
                new Point3D(minx, miny, maxz),
                new Point3D(minx, maxy, minz),
                new Point3D(minx, maxy, maxz),
                new Point3D(maxx, miny, minz),
                new Point3D(maxx, miny, maxz),
                new Point3D(maxx, maxy, minz),
                new Point3D(maxx, maxy, maxz)
            };

            // Matrix3D.Transform on an array rewrites the points in place, which is why the same
            // array is read afterwards.
            transform.Transform(pts);

            Point3D p = pts[0];
            minx = maxx = p.X;
            miny = maxy = p.Y;
            minz = maxz = p.Z;

            for (int i = 1; i < pts.Length; i++)
            {
                p = pts[i];
                minx = Math.Min(minx, p.X);
                miny = Math.Min(miny, p.Y);
                minz = Math.Min(minz, p.Z);
                maxx = Math.Max(maxx, p.X);
                maxy = Math.Max(maxy, p.Y);
                maxz = Math.Max(maxz, p.Z);
            }

            // Rebuilding the box from the extremes of the transformed corners keeps the size
            // non-negative even when the transform mirrors an axis.
            return new Rect3D(minx, miny, minz, maxx - minx, maxy - miny, maxz - minz);
        }

        #endregion 3D

        public static bool ComparePointsWithTolerance(Point p1, Point p2, double tolerance)
        {
            // The comparison is strictly less than, so points exactly tolerance apart do not
            // match, and a tolerance of 0 matches nothing, not even identical points.
            if ((p1 - p2).Length < tolerance)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Technical method requires comparison against a screen DPI and PDF DPI and assumes low trigonometry work.
        /// Converter vars are DPI limiters. use 8 for 3D models. use Rulers for 2D.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="converter"></param>
        /// <returns>The fraction in lowest terms, e.g. "3/8" ("1/1" for a full inch), or empty for 0.</returns>
        public static string ConvertDecimalToFractionInches(double value, int converter = 8)
        {
            // Round to the nearest 8th of an inch (make the judgement call of the user)
            int value_converter = (int)Math.Round((value) * converter, MidpointRounding.ToEven);

            // check for value equalling 0.
            if (value_converter != 0)
            {
                try
                {
                    // Reduces value × converter, rounded half to even, over converter: 0.4 gives
                    // 3/8, 0.5 gives 4/8 = 1/2, and 0.99 gives 8/8 = 1/1, while 0.0625 gives 0.5,
                    // which rounds to 0 and so returns an empty string. BigInteger's GCD is never
                    // negative, so a negative value keeps its sign in the numerator, and -0.5
                    // gives -1/2.
                    int gcd = (int)System.Numerics.BigInteger.GreatestCommonDivisor(value_converter, converter);

                    return String.Format("{0}/{1}", value_converter / gcd, converter / gcd);
                }
                catch
                {
                    return string.Empty;
                }
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Multiplies by converter, 25 by default, and rounds half to even: 2.5 gives 62.5 and then
        /// "62MM", while 2.52 gives "63MM".
        /// </summary>
        public static string ConvertDecimalToMM(double value, int converter = 25)
        {
            // Round to the nearest even number (make the judgement call of the user)
            return String.Format("{0}MM", (int)Math.Round((value) * converter, MidpointRounding.ToEven));
        }

        /// <summary>
        /// Takes a dpi and returns adjusted decimal translations to an Imperial String of form X' - X".
        /// Assumes a 1/8th pricision of inches.
        /// eg. 8 -> 0' - 0 1/8"
        /// </summary>
        /// <param name="dpi"></param>
        /// <returns>Imperial String of form X' - X". With presicion to 1/8th </returns>
        public static string ConvertDPIToEnglishUnits(double dpi)
        {
            // Treats the input as inches. It divides by 12 for whole feet, converts the remainder
            // back to inches, and sends the leftover fraction to ConvertDecimalToFractionInches in
            // eighths; for 30.5 that is 2 feet, 6 inches and 1/2, giving 2' - 6 1/2".
            double decInFeet = dpi / 12f;
            int intfeet = (int)(decInFeet);
            double decInInches = (decInFeet - intfeet) * 12f;
            int intInches = (int)(decInInches);
            string fractionInches = " " + ConvertDecimalToFractionInches(decInInches - intInches);
            // A fraction that rounds up to a whole inch comes back as "1/1" and is carried into
            // the inch count, so 1.96 gives 0' - 2".
            if (fractionInches == " 1/1")
            {
                intInches = intInches + 1;
                fractionInches = "";
            }
            return String.Format("{0}' - {1}{2}\"", intfeet, intInches, fractionInches);
        }

        /// <summary>
        /// Also treats the input as inches, converts through feet at 0.3048 m each, and formats
        /// with two decimals: 120 gives 10 feet and "3.05M".
        /// </summary>
        public static string ConvertDPIToMetricUnits(double dpi)
        {
            double decInFeet = dpi / 12f;
            double decInMetres = decInFeet * 0.3048;
            return String.Format("{0:0.00}M", decInMetres);
        }

        // Contrary to its name, this method can convert any rendered element into an encodable bitmap source.
        public static BitmapSource CreateBitmapFromVisual(Visual target, Rect boundary, double dpiX, double dpiY)
        {
            // Renders target at its content bounds into a bitmap scaled for the requested DPI, so
            // content 200 × 100 units in size at 192 DPI gives a 400 × 200 pixel image. A null
            // target returns null.
            if (target == null)
            {
                return null;
            }
            Rect bounds = VisualTreeHelper.GetContentBounds(target);
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)(bounds.Width * dpiX / 96.0), (int)(bounds.Height * dpiY / 96.0), dpiX, dpiY, PixelFormats.Pbgra32);
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext ctx = dv.RenderOpen())
            {
                VisualBrush vb = new VisualBrush(target);
                ctx.DrawRectangle(vb, null, new Rect(new Point(), bounds.Size));
            }

            Point p = new Point(boundary.TopLeft.X + boundary.Width / 2.0, boundary.TopLeft.Y + boundary.Height / 2.0);

            rtb.Render(dv);
            return rtb;
        }

        /// <summary>
        /// Cuts a width × height pixel region centred on centerPoint out of source, rotating the
        /// source by -rotationAngle about that centre. Positions are converted from pixels to
        /// 96-DPI device-independent units for the Image and its transforms, while the output
        /// bitmap keeps the source DPI.
        /// </summary>
        public static BitmapSource GenerateCroppedImage(BitmapSource source, Point centerPoint, double width, double height, double rotationAngle)
        {
            var hdpi = source.DpiX;
            var vdpi = source.DpiY;
            double hresolution = 96d;  // default
            double vresolution = 96d;  // default

            // At 300 DPI, a centre at pixel 600 becomes 600 / 300 × 96 = 192 units.
            var _centerX = centerPoint.X / hdpi * hresolution;
            var _centerY = centerPoint.Y / vdpi * vresolution;

            int _width = (int)Math.Round(width, 0);
            int _height = (int)Math.Round(height, 0);
            var _renderWidth = _width / hdpi * hresolution;
            var _renderHeight = _height / vdpi * vresolution;
            var _imageWidth = source.PixelWidth / hdpi * hresolution;
            var _imageHeight = source.PixelHeight / vdpi * vresolution;

            // Center the bounding box on the article
            RotateTransform transform1 = new RotateTransform();
            transform1.CenterX = _centerX;
            transform1.CenterY = _centerY;
            transform1.Angle = rotationAngle * -1;

            // Render the bounding box on the source BitmapImage.
            TranslateTransform transform0 = new TranslateTransform();
            // After the rotation, this translation moves the centre to the middle of the output
            // area, so the point at centre minus half the render size becomes the new origin.
            transform0.X = -1 * (_centerX - _renderWidth / 2);
            transform0.Y = -1 * (_centerY - _renderHeight / 2);
            TransformGroup group = new TransformGroup();
            group.Children.Add(transform1);
            group.Children.Add(transform0);

            Image img = new Image();
            img.Stretch = Stretch.None;
            img.Source = source;
            img.RenderTransform = group;

            Canvas canvas = new Canvas();
            canvas.Children.Add(img);
            // Arranging the canvas lays it out without a window, which RenderTargetBitmap needs
            // before it can draw the canvas; Stretch.None keeps the image at its natural size so
            // the unit conversions above still hold.
            canvas.Arrange(new Rect(0, 0, source.PixelWidth, source.PixelHeight));

            // Actual BitMap size
            RenderTargetBitmap bmp = new RenderTargetBitmap(_width, _height, hdpi, vdpi, PixelFormats.Default);
            bmp.Render(canvas);

            return bmp;
        }

        /// <summary>
        /// Using the app name, returns the path of the pricing info file
        /// </summary>
        /// <param name="appName">The name the file is based on</param>
        /// <returns></returns>
        public static string GetFileName(string appName)
        {
            // The file lives in a fixed subfolder of the user's LocalApplicationData, named after
            // appName made safe for a file name, with a .pdp extension; the folder may not exist
            // yet, and WritePricingInfo creates it.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folder = Path.Combine(folder, "PlayDesigner");

            // Ensure appName is a valid filename
            string fileName = StringUtilities.ReturnSafeFileName(appName, true) + ".pdp";
            // Add in folder
            fileName = Path.Combine(folder, fileName);

            return fileName;
        }

        /// <summary>
        /// Reads the pricing date and the checks left from the pricing info file.
        /// Creates the file when it doesn't exist.
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="dateFound"></param>
        /// <param name="checksLeft"></param>
        public static void GetPricingInfo(string appName, out DateTime dateFound, out int checksLeft)
        {
            // Reads "checks-date" text from the info file. When the file is missing, it is created
            // with 0 checks and DateTime.MinValue as a short date, and those defaults are
            // returned; parse failures are logged and leave the defaults in place.
            dateFound = DateTime.MinValue;
            checksLeft = 0;

            string fileName = GetFileName(appName);

            if (File.Exists(fileName))
            {
                string convertedData = File.ReadAllText(fileName, Encoding.UTF8);

                string lineOut = convertedData;
                try
                {
                    // Splitting on '-' puts the check count in field 0 and the date in field 1.
                    // The date is parsed with US culture before the count, so a bad date leaves
                    // checksLeft at 0 even when the count is valid.
                    string[] splitLine = lineOut.Split('-');
                    dateFound = DateTime.Parse(splitLine[1], CultureInfo.GetCultureInfo("en-us"));
                    checksLeft = Convert.ToInt32(splitLine[0]);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(String.Format("{0}", ex.Message));
                }
            }
            else
            {
                WritePricingInfo(appName, dateFound.ToShortDateString(), checksLeft);
            }
        }

        /// <summary>
        /// Overwrites the info file with "checks-date", creating its folder first if needed; every
        /// failure is swallowed, so a failed write gives no sign to the caller.
        /// </summary>
        public static void WritePricingInfo(string appName, string pricingDateAsString, int pricingChecksLeft)
        {
            try
            {
                string fileName = GetFileName(appName);
                FileInfo qatFileInfo = new FileInfo(fileName);

                // The settings file's directory might not exist, if so then create it:
                if (!Directory.Exists(qatFileInfo.DirectoryName))
                    Directory.CreateDirectory(qatFileInfo.DirectoryName);

                string lineOut = string.Format("{0}-{1}", pricingChecksLeft, pricingDateAsString);
                string convertedData = lineOut;

                File.WriteAllText(fileName, convertedData, Encoding.UTF8);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts any version string to "length"
        /// </summary>
        /// <param name="numberstring">in form (Positive number with an arbitrary number of decimal places).(Positive number with an arbitrary number of decimal places).(Positive number with an arbitrary number of decimal places)</param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static int ConvertVersionToInt(string numberstring, int length)
        {
            // add a trailing digit in cases where versioning is of form: 0.0
            if (numberstring.Length < length)
                numberstring += ".0";

            // A version shorter than length gets ".0" appended, and the dot-separated parts are
            // then joined: with length 5, "1.2" becomes "1.2.0" and then 120, while "1.2.3" is
            // left as is and gives 123. Only one ".0" is added however short the string is, and
            // non-digits make Int32.Parse throw.
            string[] tokens = numberstring.Split('.');

            string final = string.Empty;
            foreach (var token in tokens)
            {
                final += token;
            }

            return Int32.Parse(final);
        }

        /// <summary>
        /// Converts any int to a version string semantic
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string ConvertVersionIntToString(int number)
        {
            int len = number.ToString().Length;
            char[] chars = number.ToString().ToCharArray();

            string final = string.Empty;

            for (int i = 0; i < len; i++)
            {
                final += chars[i].ToString();

                if (i < len - 1)
                    final += ".";
            }

            return final;
        }

        /// <summary>
        /// Twin method for GetLibraryVersion.
        /// A little slow to call the server each time for an Exception file, but it is safer than updating a patch of data string vars
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetLibraryVersionFromComponentDataXML(string fileName)
        {
            // Returns the first attribute of the root's Library element. XDocument.Load runs
            // outside the try, so malformed XML throws its parse exception to the caller, while a
            // missing Library element or attribute returns "ERROR"; a missing file throws
            // ArgumentException.
            if (File.Exists(fileName))
            {
                XDocument doc;
                doc = XDocument.Load(fileName);
                try
                {
                    string version = doc.Root.Element("Library").FirstAttribute.Value;
                    return version;
                }
                catch
                {
                    return "ERROR";
                }
            }
            else
            {
                // Throw an exception:
                throw new System.ArgumentException("Component Data file does not exist!");
            }
        }

        /// <summary>
        /// Twin method for GetLibraryVersion.
        /// A little slow to call the server each time for an Exception file, but it is safer than updating a patch of data string vars
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetFillerDataVersionFromXML(string fileName)
        {
            // Follows the same steps for the filler data file: the Library element's first
            // attribute, "ERROR" when that element or attribute is absent, an XML parse exception
            // for a malformed file, and ArgumentException when the file is missing.
            if (File.Exists(fileName))
            {
                XDocument doc;
                doc = XDocument.Load(fileName);
                try
                {
                    string version = doc.Root.Element("Library").FirstAttribute.Value;
                    return version;
                }
                catch
                {
                    return "ERROR";
                }
            }
            else
            {
                // Throw an exception:
                throw new System.ArgumentException("Filler Data file does not exist!");
            }
        }

        /// <summary>
        /// Reads the colour data file's version from the first attribute of its Library element,
        /// with the same "ERROR" and exception behaviour as the other version readers.
        /// </summary>
        public static string GetColorDataVersionFromXML(string fileName)
        {
            if (File.Exists(fileName))
            {
                XDocument doc;
                doc = XDocument.Load(fileName);
                try
                {
                    string version = doc.Root.Element("Library").FirstAttribute.Value;
                    return version;
                }
                catch
                {
                    return "ERROR";
                }
            }
            else
            {
                // Throw an exception:
                throw new System.ArgumentException("Color Data file does not exist!");
            }
        }

        /// <summary>
        /// Twin method for GetLibraryVersion.
        /// A little slow to call the server each time for an Exception file, but it is safer than updating a patch of data string vars
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMateTypeRulesVersionFromXML(string fileName)
        {
            // Reads the mate-type rules file's version from the first attribute of its Library
            // element; only a missing element or attribute is turned into "ERROR".
            if (File.Exists(fileName))
            {
                XDocument doc;
                doc = XDocument.Load(fileName);
                try
                {
                    string version = doc.Root.Element("Library").FirstAttribute.Value;
                    return version;
                }
                catch
                {
                    return "ERROR";
                }
            }
            else
            {
                // Throw an exception:
                throw new System.ArgumentException("MateTypeRules file does not exist!");
            }
        }

        public static string GetFrontImagesVersionFromXML(string fileName)
        {
            if (File.Exists(fileName))
            {
                XDocument doc;
                doc = XDocument.Load(fileName);
                try
                {
                    // This file keeps its version on a Main element instead of Library.
                    string version = doc.Root.Element("Main").FirstAttribute.Value;
                    return version;
                }
                catch
                {
                    return "ERROR";
                }
            }
            else
            {
                // Throw an exception:
                throw new System.ArgumentException("FrontImages file does not exist!");
            }
        }

        /// <summary>
        /// Reads the replacement log's version from the first attribute of its Library element; a
        /// malformed file throws from Load rather than returning "ERROR".
        /// </summary>
        public static string GetReplacementLogVersionFromXML(string fileName)
        {
            if (File.Exists(fileName))
            {
                XDocument doc;
                doc = XDocument.Load(fileName);
                try
                {
                    string version = doc.Root.Element("Library").FirstAttribute.Value;
                    return version;
                }
                catch
                {
                    return "ERROR";
                }
            }
            else
            {
                // Throw an exception:
                throw new System.ArgumentException("ReplacementLog file does not exist!");
            }
        }

        /// <summary>
        /// Reads the revision notes file's version from the first attribute of its Library element.
        /// </summary>
        public static string GetRevisionNotesVersionFromXML(string fileName)
        {
            if (File.Exists(fileName))
            {
                XDocument doc;
                doc = XDocument.Load(fileName);
                try
                {
                    string version = doc.Root.Element("Library").FirstAttribute.Value;
                    return version;
                }
                catch
                {
                    return "ERROR";
                }
            }
            else
            {
                // Throw an exception:
                throw new System.ArgumentException("RevisionNotes file does not exist!");
            }
        }

        /// <summary>
        /// Reads the same Library attribute as GetRevisionNotesVersionFromXML, so both return the
        /// same text for the same file.
        /// </summary>
        public static string GetRevisionNotesFromXML(string fileName)
        {
            if (File.Exists(fileName))
            {
                XDocument doc;
                doc = XDocument.Load(fileName);
                try
                {
                    string version = doc.Root.Element("Library").FirstAttribute.Value;
                    return version;
                }
                catch
                {
                    return "ERROR";
                }
            }
            else
            {
                // Throw an exception:
                throw new System.ArgumentException("Revision Notes file does not exist!");
            }
        }

        #region Security

        /// <summary>
        /// Encrypt and Decrypt both pass the static companyname to Security as the key, so both
        /// sides must run with the same _Domain value.
        /// </summary>
        public static string Encrypt(string StringToScramble)
        {
            return Security.Encrypt(StringToScramble, companyname);
        }

        public static string Decrypt(string StringToUnscramble)
        {
            return Security.Decrypt(StringToUnscramble, companyname);
        }

        #endregion Security

        /// <summary>
        /// Shrinks img to fit within maxWidth × maxHeight while keeping its aspect ratio, and never
        /// enlarges it: 400 × 200 into 300 × 300 becomes 300 × 150, and 200 × 400 into 300 × 300
        /// becomes 150 × 300. Sizes are read from img.Source in device-independent units, and img
        /// is changed in place and returned.
        /// </summary>
        public static System.Windows.Controls.Image ResizeImage(System.Windows.Controls.Image img, double maxWidth, double maxHeight)
        {
            double ow = img.Source.Width;
            double oh = img.Source.Height;
            double aspectRatio = ow / oh;

            // If the width is too large, use it instead.
            if (ow > maxWidth)
            {
                ow = maxWidth;
                oh = ow / aspectRatio;
            }

            // If the height is too large, use it instead.
            if (oh > maxHeight)
            {
                // Get the aspect ratio, and size the width by it.
                aspectRatio = ow / oh;
                // The height step works out the ratio again from the width and height already
                // reduced, which keeps the shape when both limits apply.
                oh = maxHeight;
                ow = oh * aspectRatio;
            }

            img.Width = ow;
            img.Height = oh;

            return img;
        }

        /// <summary>
        /// Used in particular to find access-locked directories
        /// </summary>
        public static void RecursiveFileSearch()
        {
            // Walks every ready logical drive, printing each file and collecting the directories
            // that deny access, then prints the collected messages and waits for a key press, so
            // it needs an attached console.
            string[] drives = Environment.GetLogicalDrives();

            foreach (string drive in drives)
            {
                DriveInfo di = new DriveInfo(drive);

                if (!di.IsReady)
                {
                    Console.WriteLine("The drive {0} could not be read", di.Name);
                    continue;
                }

                DirectoryInfo rootDir = di.RootDirectory;
                WalkDirectoryTree(rootDir);
            }

            Console.WriteLine("Files with restricted access:");

            foreach (string s in log)
            {
                Console.WriteLine(s);
            }

            Console.WriteLine("Press any key");
            Console.ReadKey();
        }

        /// <summary>
        /// Used in particular to find access-locked directories
        /// </summary>
        /// <param name="root"></param>
        public static void WalkDirectoryTree(DirectoryInfo root)
        {
            FileInfo[] files = null;
            DirectoryInfo[] subDirs = null;

            // First, process all the files directly under this folder
            try
            {
                // Only an UnauthorizedAccessException is logged for the final report; a directory
                // that has vanished is just printed. Either way files stays null, and that
                // directory's subfolders are not visited.
                files = root.GetFiles("*.*");
            }
            // This is thrown if we don't have access to the contents of a given directory.
            // Will print the log at the end of the method.
            catch (UnauthorizedAccessException e)
            {
                log.Add(e.Message);
            }

            catch (System.IO.DirectoryNotFoundException e)
            {
                Console.WriteLine(e.Message);
            }

            // GetDirectories runs outside the try, so an access failure while listing subfolders
            // propagates out of the whole walk instead of being logged.
            if (files != null)
            {
                foreach (FileInfo fi in files)
                {
                    // In this example, we only access the existing FileInfo object. If we
                    // want to open, delete or modify the file, then
                    // a try-catch block is required here to handle the case
                    // where the file has been deleted since the call to TraverseTree().
                    Console.WriteLine(fi.FullName);
                }

                // Now find all the subdirectories under this directory.
                subDirs = root.GetDirectories();

                foreach (DirectoryInfo dirInfo in subDirs)
                {
                    // Resursive call for each subdirectory.
                    WalkDirectoryTree(dirInfo);
                }
            }
        }

        /// <summary>
        /// Loads a 2D component from LibraryPath + Family\fileName\fileName.xaml, using the family
        /// recorded for fileName in ComponentDataDictionary, so LibraryPath needs its trailing
        /// backslash. Unknown or empty names and missing files return null, as does any load
        /// failure, which is logged.
        /// </summary>
        public static Component2D LoadComponent2D(string fileName, string LibraryPath)
        {
            try
            {
                string searchPath = string.Empty;

                // Make sure it's in the component2D dictionary before proceeding.
                if (fileName != string.Empty && ComponentDataDictionary.Instance.ContainsKey(fileName))
                {
                    searchPath = ComponentDataDictionary.Instance[fileName].Family;
                    string path_file = LibraryPath + string.Format("{0}\\{1}\\{1}.xaml", searchPath, fileName);

                    if (File.Exists(path_file))
                    {
                        string relPath = File.ReadAllText(path_file);

                        // Maps the markup's old namespace spellings onto the
                        // PurchaseManager.DataStructures namespace and assembly before parsing. If
                        // either replacement fails, SafeReplace returns an empty string,
                        // XamlReader.Load then throws, and the method returns null.
                        string remappedValue1 = SafeReplace(relPath, "Data_Structures", "DataStructures", true);
                        string remappedValue = SafeReplace(remappedValue1, "clr-namespace:PlayDesigner.DataStructures;assembly=PlayDesigner", "clr-namespace:PurchaseManager.DataStructures;assembly=PurchaseManager", true);
                        byte[] bytes = Encoding.UTF8.GetBytes(remappedValue);

                        MemoryStream stream = new MemoryStream(bytes);

                        Component2D res = (Component2D)System.Windows.Markup.XamlReader.Load(stream);

                        // Each positive SupportLength is increased by 3 and stored back as text,
                        // so "2.5" becomes "5.5". Zero and negative lengths are left alone, and a
                        // non-numeric one throws and makes the whole load return null.
                        foreach (FootingPoint item in res.FootingPoints)
                        {
                            double value = Convert.ToDouble(item.SupportLength);
                            if (value > 0)
                                item.SupportLength = (value + 3).ToString();
                        }

                        res.FileName = fileName;
                        return res;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }

            catch (Exception ex)
            {
                System.Console.WriteLine(String.Format("{0}\n{1}", "LoadComponent2D", ex.Message));
                return null;
            }
        }

        /// <summary>
        /// Replaced one or all instances of a string within a target string.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="find"></param>
        /// <param name="replace"></param>
        /// <param name="matchWholeWord"></param>
        /// <returns></returns>
        public static string SafeReplace(string input, string find, string replace, bool matchWholeWord)
        {
            try
            {
                // find is used as a regular expression without escaping, so a '.' in it matches
                // any character. With matchWholeWord it is wrapped in \b anchors, which only take
                // effect where find begins and ends with a word character. An invalid pattern is
                // logged and returns an empty string, not the input.
                string textToFind = matchWholeWord ? string.Format(@"\b{0}\b", find) : find;
                return Regex.Replace(input, textToFind, replace);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(String.Format("{0}\n{1}", "SafeReplace", ex.Message));
                return string.Empty;
            }
        }

        /// <summary>
        /// Clamps each frequency to 37–3000 Hz, inside the range Console.Beep accepts, and plays
        /// three 40 ms tones only when debug beeping is on; any failure while beeping is swallowed.
        /// </summary>
        public static void TripleBeep(int freq1, int freq2, int freq3)
        {
            if (freq1 < 37) freq1 = 37;
            if (freq2 < 37) freq2 = 37;
            if (freq3 < 37) freq3 = 37;

            if (freq1 > 3000) freq1 = 3000;
            if (freq2 > 3000) freq2 = 3000;
            if (freq3 > 3000) freq3 = 3000;

            try
            {
                if (PDU.Instance.DebugBeep)
                {
                    Console.Beep(freq1, 40);
                    Console.Beep(freq2, 40);
                    Console.Beep(freq3, 40);
                }
            }
            catch
            {
            }
        }

        

        internal void LoadExternalData(string filepath)
        {
            if (TryOpenRead(filepath, 5, out FileStream file))
            {
                using (file)
                using (StreamReader reader = new StreamReader(file))
                {
                }
            }
        }

        /// <summary>
        /// Opens path for reading, retrying once per second while the failure is a lock, so a
        /// timeout of 5 allows up to six attempts and about five seconds of waiting. Unlike
        /// TryOpen, any other IOException stops at once and returns false instead of throwing;
        /// exceptions that are not IOExceptions propagate.
        /// </summary>
        public static bool TryOpenRead(string path, int timeout, out FileStream file)
        {
            bool isLocked = false;
            bool keepTrying = true;
            do
            {
                try
                {
                    file = File.OpenRead(path);
                    return true;
                }
                catch (IOException localException)
                {
                    // The low 16 bits 0x20 and 0x21 are the low words of HRFileLocked and
                    // HRPortionOfFileLocked.
                    int i4HRESULT = Marshal.GetHRForException(localException) & 0xffff;
                    isLocked = ((i4HRESULT == 0x20) || (i4HRESULT == 0x21));
                    keepTrying = (isLocked && (timeout > 0));
                    if (keepTrying)
                    {
                        timeout--;
                        // A new ManualResetEvent that is never set simply times out after 1000 ms,
                        // so this acts as a one-second sleep.
                        new System.Threading.ManualResetEvent(false).WaitOne(1000);
                    }

                    continue;
                }
            } while (keepTrying);

            file = null;
            return false;
        }

        internal static void TerminateAcrobatProcess()
        {
        }

        /// <summary>
        /// Returns a random six digit number as a hexadecimal string.
        /// </summary>
        /// <returns></returns>
        public static string GenerateRandomNumber()
        {
            // Draws a number from 100000 to 999999 and returns its hex form, which has five
            // digits: 100000 gives "186A0" and 999999 gives "F423F".
            var result = Convert.ToInt32(GetRandomNumber(100000, 999999));

            string decimalText = result.ToString();

            string hexText = result.ToString("X");

            return hexText;
        }

        #endregion World

        #region Collection

        /// <summary>
        /// Finds all strings in a list that contain the listed fragemt
        /// </summary>
        /// <param name="StringList"></param>
        /// <param name="fragment"></param>
        /// <returns>List<string> only containing matching fragments </returns>
        internal static List<string> FindStringsContainingFragment(List<string> StringList, string fragment)
        {
            // Uses an ordinal, case-sensitive Contains, so "Slide-A" matches "Slide" but not
            // "slide". A null item throws, and an empty fragment matches every item.
            return StringList.Where(item => item.Contains(fragment)).ToList();
        }

        #endregion Collection
    }
}
