/*
 * Reads quote catalog items, pricing-override log entries and user records from SQL Server tables
 * and turns each row into the program's data objects. Every method follows the same path. It
 * replaces the class-level sqlConnection with a new connection built from _SQL_Connection_String,
 * opens it through OpenSQLConnection, runs one SELECT and maps each row field by field from
 * trimmed strings. The using block then disposes the connection. The two quote-item readers first
 * reload _InternalOnlyQuoteItems, then check the current user's class and the _InternalOnlyTest
 * flag to decide which part numbers the caller may see. Exceptions are caught and written to the
 * console, and most methods then return null, so callers must tell null (an error) apart from an
 * empty collection.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Data;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        /// <summary>
        /// Builds the quote catalog grouped by Category: each key is a category name, and each list
        /// holds that category's items in the order the reader returns them, sorted by Category. It
        /// returns null when any step throws. It returns an empty dictionary when the internal-only
        /// list is null, the connection fails to open, or no row survives the filters. With
        /// getpricing true it first calls Utilities.GetPDPricing(mw). Items whose part numbers are
        /// keys of mw.PD_Pricing are left out.
        /// </summary>
        internal static Dictionary<string, List<DataStructures.ComponentData>> GetQuoteItemsFromDatabase(MainWindow mw, string tableName, string filter, bool showinactive, bool getpricing)
        {
            // Created before the try so that the early exits without an error (a null
            // internal-only list or a failed connection) still hand back an empty, non-null
            // dictionary.
            var NewDictionary = new Dictionary<string, List<DataStructures.ComponentData>>();
            try
            {
                // Runs before the query because the row loop below checks mw.PD_Pricing; with
                // getpricing false, whatever that dictionary already holds is used.
                if (getpricing)
                    Utilities.GetPDPricing(mw);

                // Reloaded on every call and stored in the class-level field, so the exclusion
                // tests below use the list read for this call; a null result skips the whole
                // query.
                _InternalOnlyQuoteItems = GetInternalOnlyParts("InternalOnlyQuoteItems");
                if (_InternalOnlyQuoteItems != null)
                {
                    // Assigns the shared class-level field, which every method here replaces with
                    // its own new connection.
                    sqlConnection = new SqlConnection(_SQL_Connection_String);
                    if (OpenSQLConnection(sqlConnection))
                    {
                        using (sqlConnection)
                        {
                            // Default query with no filter. With showinactive false only rows
                            // whose Active column equals 'Yes' are read; with true, every row is
                            // read.
                            var condition = showinactive ? string.Empty : " WHERE [Active]='Yes'";
                            var queryString = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]{condition} ORDER BY [Category]";
                            // A null filter also takes this branch, since null is neither empty
                            // nor "All". It then binds an empty string, matching only rows whose
                            // Filter column is empty.
                            if (filter != string.Empty && filter != "All")
                            {
                                // The condition is rebuilt so the filter clause joins correctly.
                                // For example, filter "Pumps" with showinactive false gives "...
                                // WHERE [Active]='Yes' AND [Filter] = @filter ORDER BY
                                // [Category]", and with showinactive true gives "... WHERE
                                // [Filter] = @filter ORDER BY [Category]". The filter value
                                // travels as a parameter, while tableName and _DBDC are placed
                                // directly into the text.
                                condition = showinactive ? " WHERE" : " WHERE [Active]='Yes' AND";
                                queryString = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]{condition} [Filter] = @filter ORDER BY [Category]";
                            }
                            using (var command = new SqlCommand(queryString, sqlConnection))
                            {
                                // Bound in both cases, but the query text refers to it only when
                                // the filter branch was taken.
                                command.Parameters.AddWithValue("@filter", (object)filter ?? string.Empty);
                                using (var reader = command.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        while (reader.Read())
                                        {
                                            // Trimmed so the membership tests against
                                            // _InternalOnlyQuoteItems compare without surrounding
                                            // spaces.
                                            var partnum = reader["PartNumber"].ToString().Trim();

                                            // For any user class other than QUAVIVAN
                                            // (case-insensitive), internal-only parts fall into
                                            // the empty block and are dropped.
                                            if (PurchaseManager.DataStructures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" && _InternalOnlyQuoteItems.Contains(partnum))
                                            { }
                                            else
                                            {
                                                // The test flag hides internal-only parts even from
                                                // QUAVIVAN users, so the outside view can be checked
                                                // from inside.
                                                if (_InternalOnlyTest && _InternalOnlyQuoteItems.Contains(partnum))
                                                    continue;

                                                var qi = new DataStructures.ComponentData()
                                                {
                                                    ID = reader["ID"].ToString().Trim(),
                                                    Category = reader["Category"].ToString().Trim(),
                                                    Partnumber = reader["PartNumber"].ToString().Trim(),
                                                    Name = reader["Name"].ToString().Trim(),
                                                    Manufacturer = reader["Manufacturer"].ToString().Trim(),
                                                    LeadTime = reader["LeadTime"].ToString().Trim(),
                                                    Price = Convert.ToDouble(reader["Price"].ToString().Trim()),
                                                    Discount = Convert.ToDouble(reader["Discount"].ToString().Trim()),
                                                    Freight = Convert.ToDouble(reader["Freight"].ToString().Trim()),
                                                    Filter = reader["Filter"].ToString().Trim(),
                                                    Active = reader["Active"].ToString().Trim()
                                                };
                                                // A database NULL arrives as DBNull, whose ToString
                                                // is empty. TryParse then fails and sets lVal to 0,
                                                // so an empty or unparsable surcharge becomes 0
                                                // instead of an error.
                                                var lSurcharge = reader["Surcharge"] != null ? reader["Surcharge"].ToString() : string.Empty;
                                                double lVal;
                                                double.TryParse(lSurcharge, out lVal);
                                                qi.Surcharge = lVal;

                                                // Parts that already have an entry in mw.PD_Pricing
                                                // are excluded from the catalog; only part numbers
                                                // absent from it are grouped.
                                                if (!mw.PD_Pricing.ContainsKey(qi.Partnumber))
                                                {
                                                    // The first item seen for a category creates its
                                                    // list; because rows arrive sorted by Category, each
                                                    // list fills in one run.
                                                    if (!NewDictionary.ContainsKey(qi.Category))
                                                        NewDictionary.Add(qi.Category, new List<DataStructures.ComponentData>());

                                                    // The key exists at this point, so each surviving
                                                    // item is appended to its category's list.
                                                    if (NewDictionary.ContainsKey(qi.Category))
                                                        NewDictionary[qi.Category].Add(qi);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is written, not the stack trace; the null return is how the
                // caller learns of the failure.
                Console.WriteLine(string.Format("GetQuoteItemsFromDatabase Error:\n\n{0}", e.Message));
                return null;
            }

            // Reached on success and on both early exits without an error, so the value here is
            // never null.
            return NewDictionary;
        }

        /// <summary>
        /// Looks up one part by exact part number in the given table and returns it as
        /// ComponentData, or null when no visible row matches. Unlike GetQuoteItemsFromDatabase, it
        /// ignores the Active column and does not consult mw.PD_Pricing, but it applies the same
        /// internal-only rules to each row.
        /// </summary>
        internal static DataStructures.ComponentData GetQuoteItemBypartNumber(string tableName, string partnumber)
        {
            // Stays null when the internal-only list is null, the connection fails, no row
            // matches, or every matching row is hidden from this user.
            DataStructures.ComponentData qi = null;
            try
            {
                // Reloaded on each lookup, as in the catalog reader, so the field reflects the
                // latest list.
                _InternalOnlyQuoteItems = GetInternalOnlyParts("InternalOnlyQuoteItems");
                if (_InternalOnlyQuoteItems != null)
                {
                    sqlConnection = new SqlConnection(_SQL_Connection_String);
                    if (OpenSQLConnection(sqlConnection))
                    {
                        using (sqlConnection)
                        {
                            // There is no Active condition, so inactive parts are returned too. A
                            // null partnumber binds an empty string.
                            var queryString = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}] WHERE [PartNumber]=@partnumber ORDER BY [Category]";

                            using (var command = new SqlCommand(queryString, sqlConnection))
                            {
                                command.Parameters.AddWithValue("@partnumber", (object)partnumber ?? string.Empty);
                                using (var reader = command.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        // Each visible row replaces qi, so when several rows share
                                        // the part number, the last one in Category order is
                                        // returned.
                                        while (reader.Read())
                                        {
                                            var partnum = reader["PartNumber"].ToString().Trim();

                                            // Same visibility rule as the catalog reader: a user
                                            // whose class is not QUAVIVAN (compared
                                            // case-insensitively) never receives an internal-only
                                            // part.
                                            if (PurchaseManager.DataStructures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" && _InternalOnlyQuoteItems.Contains(partnum))
                                            { }
                                            else
                                            {
                                                // With the test flag on, internal-only parts are
                                                // hidden from QUAVIVAN users as well.
                                                if (_InternalOnlyTest && _InternalOnlyQuoteItems.Contains(partnum))
                                                    continue;

                                                // The same numeric conversions as the catalog reader
                                                // apply; a bad Price, Discount or Freight value
                                                // throws before qi is reassigned.
                                                qi = new DataStructures.ComponentData()
                                                {
                                                    ID = reader["ID"].ToString().Trim(),
                                                    Category = reader["Category"].ToString().Trim(),
                                                    Partnumber = reader["PartNumber"].ToString().Trim(),
                                                    Name = reader["Name"].ToString().Trim(),
                                                    Manufacturer = reader["Manufacturer"].ToString().Trim(),
                                                    LeadTime = reader["LeadTime"].ToString().Trim(),
                                                    Price = Convert.ToDouble(reader["Price"].ToString().Trim()),
                                                    Discount = Convert.ToDouble(reader["Discount"].ToString().Trim()),
                                                    Freight = Convert.ToDouble(reader["Freight"].ToString().Trim()),
                                                    Filter = reader["Filter"].ToString().Trim(),
                                                    Active = reader["Active"].ToString().Trim()
                                                };
                                                // A NULL or unparsable surcharge becomes 0, as in
                                                // the catalog reader.
                                                var lSurcharge = reader["Surcharge"] != null ? reader["Surcharge"].ToString() : string.Empty;
                                                double lVal;
                                                double.TryParse(lSurcharge, out lVal);
                                                qi.Surcharge = lVal;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the other readers, this does not return null on error. It falls through
                // and returns qi, which is either null or the item built from an earlier row
                // before the exception.
                Console.WriteLine(string.Format("GetQuoteItemBypartNumber Error:\n\n{0}", e.Message));
            }

            return qi;
        }

        #region Pricing Overrides

        /// <summary>
        /// Reads every row of the PlayDesignerOverrideLog table, ordered by ID, into
        /// PricingOverride objects. Fields are kept as trimmed strings except the numeric Override
        /// and CostPercent. Returns null if anything throws and an empty list if the connection
        /// does not open.
        /// </summary>
        public static List<PlayDesignerData.PricingOverride> GetPricingOverrideLog()
        {
            var lPricingOverrides = new List<PlayDesignerData.PricingOverride>();

            try
            {
                // The table name is fixed and, unlike the quote-item queries, has no _DBDC prefix,
                // so it resolves in the connection's default database.
                var tableName = "PlayDesignerOverrideLog";

                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The list comes back in ID order.
                        using (var command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] ORDER BY [ID]", tableName), sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var ovr = new PlayDesignerData.PricingOverride();
                                        // These null checks pass for database NULLs as well,
                                        // because a NULL column is DBNull; such a value is stored
                                        // as an empty string after ToString.
                                        if (reader["ID"] != null)
                                            ovr.ID = reader["ID"].ToString().Trim();

                                        if (reader["TimeStamp"] != null)
                                            ovr.TimeStamp = reader["TimeStamp"].ToString().Trim();

                                        if (reader["ProjectName"] != null)
                                            ovr.ProjectName = reader["ProjectName"].ToString().Trim();

                                        if (reader["HardwareID"] != null)
                                            ovr.HardwareID = reader["HardwareID"].ToString().Trim();

                                        if (reader["KCDFilename"] != null)
                                            ovr.KCDFilename = reader["KCDFilename"].ToString().Trim();

                                        if (reader["DesignTab"] != null)
                                            ovr.DesignTab = reader["DesignTab"].ToString().Trim();

                                        if (reader["Description"] != null)
                                            ovr.Description = reader["Description"].ToString().Trim();

                                        // Override has no empty-string guard, so a NULL or blank
                                        // Override throws and the whole log read returns null.
                                        if (reader["Override"] != null)
                                            ovr.Override = Convert.ToDouble(reader["Override"].ToString().Trim());

                                        // CostPercent and CostCode are assigned only when
                                        // non-blank; rows without them keep the PricingOverride
                                        // defaults.
                                        if (reader["CostPercent"] != null && reader["CostPercent"].ToString().Trim() != string.Empty)
                                            ovr.CostPercent = Convert.ToDouble(reader["CostPercent"].ToString().Trim());

                                        if (reader["CostCode"] != null && reader["CostCode"].ToString().Trim() != string.Empty)
                                            ovr.CostCode = reader["CostCode"].ToString().Trim();

                                        lPricingOverrides.Add(ovr);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPricingOverrideLog Error:\n\n{0}", e.Message));
                return null;
            }

            // Diagnostic output only. On the normal path the using block has already disposed the
            // connection, so Closed is reported after a successful read.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("SQL Connection Open"));
            }

            return lPricingOverrides;
        }

        #endregion

        #region Get PDUS Users

        /// <summary>
        /// Loads all rows whose Active column is '1' from the given user table and keys them as
        /// KeyDefinition selects: "" keys by ID, "User_Name" by user name and "Company_Name" by
        /// company name. Any other value, null included, reads every row but adds none, which gives
        /// an empty dictionary. When keys repeat, the first row read wins. Returns null when
        /// anything throws.
        /// </summary>
        public static Dictionary<string, DataStructures.PlayDesignerUserExt> GetPlayDesignerUserExtDictionary(string tableName, string KeyDefinition)
        {
            var lPlayDesignerUsers = new Dictionary<string, DataStructures.PlayDesignerUserExt>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The tableName is inserted into the command text, while the Active value
                        // is a fixed literal.
                        using (var command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active] = '1'", tableName), sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var pu = new DataStructures.PlayDesignerUserExt();
                                        // Every column named below must exist in the result,
                                        // because the indexer throws for an unknown name. ID must
                                        // be whole-number text. Either failure makes the method
                                        // return null for the whole table.
                                        pu.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        pu.Company_Name = reader["Company_Name"] != null ? reader["Company_Name"].ToString().Trim() : string.Empty;
                                        // A stored "---" becomes an empty string, so callers see
                                        // an empty account number rather than the placeholder;
                                        // Contact_ID follows the same rule.
                                        pu.AccountNum = reader["AccountNum"] != null ? reader["AccountNum"].ToString().Trim() != "---" ? reader["AccountNum"].ToString().Trim() : string.Empty : string.Empty;
                                        pu.Contact_ID = reader["Contact_ID"] != null ? reader["Contact_ID"].ToString().Trim() != "---" ? reader["Contact_ID"].ToString().Trim() : string.Empty : string.Empty;
                                        pu.Company_Abbrev = reader["Company_Abbrev"] != null ? reader["Company_Abbrev"].ToString().Trim() : string.Empty;
                                        pu.SerialNumber = reader["SerialNumber"] != null ? reader["SerialNumber"].ToString().Trim() : string.Empty;
                                        pu.User_Name = reader["User_Name"] != null ? reader["User_Name"].ToString().Trim() : string.Empty;
                                        pu.Email = reader["Email"] != null ? reader["Email"].ToString().Trim() : string.Empty;
                                        // A NULL Cypher column comes through as an empty string,
                                        // because DBNull's ToString is empty.
                                        pu.Cypher = reader["Cypher"].ToString().Trim();
                                        pu.Department = reader["Department"] != null ? reader["Department"].ToString().Trim() : "---";
                                        pu.HardwareID = reader["HardwareID"] != null ? reader["HardwareID"].ToString().Trim() : "---";
                                        pu.CPU_ID = reader["CPU_ID"] != null ? reader["CPU_ID"].ToString().Trim() : "---";
                                        pu.CPU_Name = reader["CPU_Name"] != null ? reader["CPU_Name"].ToString().Trim() : "---";
                                        pu.CPU_Family = reader["CPU_Family"] != null ? reader["CPU_Family"].ToString().Trim() : "---";
                                        pu.CPU_Cores = reader["CPU_Cores"] != null ? reader["CPU_Cores"].ToString().Trim() : "---";
                                        pu.CPU_Score = reader["CPU_Score"] != null ? reader["CPU_Score"].ToString().Trim() : "---";
                                        pu.HDD_Serial = reader["HDD_Serial"] != null ? reader["HDD_Serial"].ToString().Trim() : "---";
                                        pu.HDD_Name = reader["HDD_Name"] != null ? reader["HDD_Name"].ToString().Trim() : "---";
                                        pu.HDD_Space = reader["HDD_Space"] != null ? reader["HDD_Space"].ToString().Trim() : "---";
                                        pu.HDD_ID = reader["HDD_ID"] != null ? reader["HDD_ID"].ToString().Trim() : "---";
                                        pu.BIOS_SM = reader["BIOS_SM"] != null ? reader["BIOS_SM"].ToString().Trim() : "---";
                                        pu.BIOS_Serial = reader["BIOS_Serial"] != null ? reader["BIOS_Serial"].ToString().Trim() : "---";
                                        pu.BIOS_Caption = reader["BIOS_Caption"] != null ? reader["BIOS_Caption"].ToString().Trim() : "---";
                                        pu.BIOS_Maker = reader["BIOS_Maker"] != null ? reader["BIOS_Maker"].ToString().Trim() : "---";
                                        pu.BIOS_ID = reader["BIOS_ID"] != null ? reader["BIOS_ID"].ToString().Trim() : "---";
                                        pu.SystemMemory = reader["SystemMemory"] != null ? reader["SystemMemory"].ToString().Trim() : "---";
                                        pu.UserLibrary = reader["UserLibrary"] != null ? reader["UserLibrary"].ToString().Trim() : "Local";
                                        pu.UserFeatures = reader["UserFeatures"] != null ? reader["UserFeatures"].ToString().Trim() : "Rep";
                                        pu.UserClass = reader["UserClass"] != null ? reader["UserClass"].ToString().Trim() : "Distributor";
                                        pu.UserType = reader["UserType"] != null ? reader["UserType"].ToString().Trim() : "Rep";
                                        // A stored user type of Developer, in any letter case, is
                                        // reported as Administrator for every user except one
                                        // specific account name; TrueUserType gets the same rule
                                        // just below.
                                        if (pu.UserType.ToUpper() == "DEVELOPER" && pu.User_Name != "DevUser1")
                                            pu.UserType = "Administrator";
                                        pu.TrueUserType = reader["TrueUserType"] != null ? reader["TrueUserType"].ToString().Trim() : "Rep";
                                        if (pu.TrueUserType.ToUpper() == "DEVELOPER" && pu.User_Name != "DevUser1")
                                            pu.TrueUserType = "Administrator";
                                        pu.RegNumber = reader["RegNumber"] != null ? reader["RegNumber"].ToString().Trim() : "---";
                                        // PriceAdjustment, Pricing, Active, AX and PM stay strings
                                        // here; any numeric meaning is left to the caller.
                                        pu.PriceAdjustment = reader["PriceAdjustment"] != null ? reader["PriceAdjustment"].ToString().Trim() : "1";
                                        pu.Pricing = reader["Pricing"] != null ? reader["Pricing"].ToString().Trim() : "0";
                                        pu.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : "0";
                                        pu.AX = reader["AX"] != null ? reader["AX"].ToString().Trim() : "0";
                                        pu.PM = reader["PM"] != null ? reader["PM"].ToString().Trim() : "0";
                                        if (reader["KCDDWG"] != null)
                                        {
                                            // Only the exact text "1" after trimming sets KCDDWG
                                            // to true; any other value, including the empty text
                                            // from a NULL, gives false.
                                            pu.KCDDWG = reader["KCDDWG"].ToString().Trim() == "1" ? true : false;
                                        }
                                        else
                                            pu.KCDDWG = false;
                                        pu.Version = reader["Version"] != null ? reader["Version"].ToString().Trim() : "---";

                                        pu.PMVersion = reader["PMVersion"] != null ? reader["PMVersion"].ToString().Trim() : "---";

                                        pu.PLVersion = reader["PLVersion"] != null ? reader["PLVersion"].ToString().Trim() : "---";

                                        pu.TimeStamp = reader["TimeStamp"] != null ? reader["TimeStamp"].ToString().Trim() : "---";
                                        pu.ActivityTimeStamp = reader["ActivityTimeStamp"] != null ? reader["ActivityTimeStamp"].ToString().Trim() : "---";

                                        // Chooses the dictionary key. Calling ContainsKey before
                                        // Add keeps the first row for a repeated key instead of
                                        // throwing. Example: two active rows with the same user
                                        // name and KeyDefinition "User_Name" leave only the row
                                        // read first.
                                        switch (KeyDefinition)
                                        {
                                            case "":
                                                if (!lPlayDesignerUsers.ContainsKey(pu.ID.ToString()))
                                                    lPlayDesignerUsers.Add(pu.ID.ToString(), pu);
                                                break;
                                            case "User_Name":
                                                if (!lPlayDesignerUsers.ContainsKey(pu.User_Name))
                                                    lPlayDesignerUsers.Add(pu.User_Name, pu);
                                                break;
                                            case "Company_Name":
                                                if (!lPlayDesignerUsers.ContainsKey(pu.Company_Name))
                                                    lPlayDesignerUsers.Add(pu.Company_Name, pu);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    // Returning from inside the using blocks disposes the
                                    // connection and skips the console status block, which runs
                                    // only when the connection did not open or no reader was
                                    // returned.
                                    return lPlayDesignerUsers;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPlayDesignerUserExtDictionary Error:\n\n{0}", e.Message));
                return null;
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("SQL Connection Open"));
            }

            // At this point the dictionary is empty.
            return lPlayDesignerUsers;
        }

        /// <summary>
        /// Returns a plain list of the active users of one company, matched exactly on Company_Name
        /// through a bound parameter; a null companyname binds an empty string. Rows are kept in
        /// reader order, and rows sharing a name or ID are all kept. Returns null on any exception.
        /// </summary>
        public static List<DataStructures.PlayDesignerUserExt> GetPlayDesignerUserExtDictionary(string tableName, string companyname, string KeyDefinition)
        {
            var lPlayDesignerUsers = new List<DataStructures.PlayDesignerUserExt>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Both conditions must hold: the company must match and Active must be
                        // '1'.
                        using (var command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [Company_Name] = @companyname AND [Active] = '1'", tableName), sqlConnection))
                        {
                            command.Parameters.AddWithValue("@companyname", (object)companyname ?? string.Empty);
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Maps the same columns as the dictionary overload, with
                                        // the same "---"-to-empty rule for AccountNum and
                                        // Contact_ID and the same ID conversion, which throws on
                                        // non-numeric text.
                                        var pu = new DataStructures.PlayDesignerUserExt()
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            Company_Name = reader["Company_Name"] != null ? reader["Company_Name"].ToString().Trim() : string.Empty,
                                            AccountNum = reader["AccountNum"] != null ? reader["AccountNum"].ToString().Trim() != "---" ? reader["AccountNum"].ToString().Trim() : string.Empty : string.Empty,
                                            Contact_ID = reader["Contact_ID"] != null ? reader["Contact_ID"].ToString().Trim() != "---" ? reader["Contact_ID"].ToString().Trim() : string.Empty : string.Empty,
                                            Company_Abbrev = reader["Company_Abbrev"] != null ? reader["Company_Abbrev"].ToString().Trim() : string.Empty,
                                            SerialNumber = reader["SerialNumber"] != null ? reader["SerialNumber"].ToString().Trim() : string.Empty,
                                            User_Name = reader["User_Name"] != null ? reader["User_Name"].ToString().Trim() : string.Empty,
                                            Email = reader["Email"] != null ? reader["Email"].ToString().Trim() : string.Empty,
                                            Cypher = reader["Cypher"].ToString().Trim(),
                                            Department = reader["Department"] != null ? reader["Department"].ToString().Trim() : "---",
                                            HardwareID = reader["HardwareID"] != null ? reader["HardwareID"].ToString().Trim() : "---",
                                            CPU_ID = reader["CPU_ID"] != null ? reader["CPU_ID"].ToString().Trim() : "---",
                                            CPU_Name = reader["CPU_Name"] != null ? reader["CPU_Name"].ToString().Trim() : "---",
                                            CPU_Family = reader["CPU_Family"] != null ? reader["CPU_Family"].ToString().Trim() : "---",
                                            CPU_Cores = reader["CPU_Cores"] != null ? reader["CPU_Cores"].ToString().Trim() : "---",
                                            CPU_Score = reader["CPU_Score"] != null ? reader["CPU_Score"].ToString().Trim() : "---",
                                            HDD_Serial = reader["HDD_Serial"] != null ? reader["HDD_Serial"].ToString().Trim() : "---",
                                            HDD_Name = reader["HDD_Name"] != null ? reader["HDD_Name"].ToString().Trim() : "---",
                                            HDD_Space = reader["HDD_Space"] != null ? reader["HDD_Space"].ToString().Trim() : "---",
                                            HDD_ID = reader["HDD_ID"] != null ? reader["HDD_ID"].ToString().Trim() : "---",
                                            BIOS_SM = reader["BIOS_SM"] != null ? reader["BIOS_SM"].ToString().Trim() : "---",
                                            BIOS_Serial = reader["BIOS_Serial"] != null ? reader["BIOS_Serial"].ToString().Trim() : "---",
                                            BIOS_Caption = reader["BIOS_Caption"] != null ? reader["BIOS_Caption"].ToString().Trim() : "---",
                                            BIOS_Maker = reader["BIOS_Maker"] != null ? reader["BIOS_Maker"].ToString().Trim() : "---",
                                            BIOS_ID = reader["BIOS_ID"] != null ? reader["BIOS_ID"].ToString().Trim() : "---",
                                            SystemMemory = reader["SystemMemory"] != null ? reader["SystemMemory"].ToString().Trim() : "---"
                                        };
                                        pu.UserLibrary = reader["UserLibrary"] != null ? reader["UserLibrary"].ToString().Trim() : "Local";
                                        pu.UserFeatures = reader["UserFeatures"] != null ? reader["UserFeatures"].ToString().Trim() : "Rep";
                                        pu.UserClass = reader["UserClass"] != null ? reader["UserClass"].ToString().Trim() : "Distributor";
                                        pu.UserType = reader["UserType"] != null ? reader["UserType"].ToString().Trim() : "Rep";
                                        // Same Developer-to-Administrator rule as the dictionary
                                        // reader, applied to both UserType and TrueUserType.
                                        if (pu.UserType.ToUpper() == "DEVELOPER" && pu.User_Name != "DevUser1")
                                            pu.UserType = "Administrator";
                                        pu.TrueUserType = reader["TrueUserType"] != null ? reader["TrueUserType"].ToString().Trim() : "Rep";
                                        if (pu.TrueUserType.ToUpper() == "DEVELOPER" && pu.User_Name != "DevUser1")
                                            pu.TrueUserType = "Administrator";
                                        pu.RegNumber = reader["RegNumber"] != null ? reader["RegNumber"].ToString().Trim() : "---";
                                        pu.PriceAdjustment = reader["PriceAdjustment"] != null ? reader["PriceAdjustment"].ToString().Trim() : "1";
                                        pu.Pricing = reader["Pricing"] != null ? reader["Pricing"].ToString().Trim() : "0";
                                        pu.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : "0";
                                        pu.AX = reader["AX"] != null ? reader["AX"].ToString().Trim() : "0";
                                        pu.PM = reader["PM"] != null ? reader["PM"].ToString().Trim() : "0";
                                        if (reader["KCDDWG"] != null)
                                        {
                                            pu.KCDDWG = reader["KCDDWG"].ToString().Trim() == "1" ? true : false;
                                        }
                                        else
                                            pu.KCDDWG = false;
                                        // Here a blank Version or PMVersion is replaced by "---",
                                        // so callers see "---" rather than an empty string for a
                                        // NULL or empty column.
                                        pu.Version = reader["Version"] != null ? reader["Version"].ToString().Trim() != string.Empty ? reader["Version"].ToString().Trim() : "---" : "---";
                                        pu.PMVersion = reader["PMVersion"] != null ? reader["PMVersion"].ToString().Trim() != string.Empty ? reader["PMVersion"].ToString().Trim() : "---" : "---";

                                        pu.TimeStamp = reader["TimeStamp"] != null ? reader["TimeStamp"].ToString().Trim() : "---";
                                        pu.ActivityTimeStamp = reader["ActivityTimeStamp"] != null ? reader["ActivityTimeStamp"].ToString().Trim() : "---";

                                        lPlayDesignerUsers.Add(pu);
                                    }
                                    // As in the dictionary overload, returning here skips the
                                    // status block, which runs only when the connection did not
                                    // open.
                                    return lPlayDesignerUsers;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPlayDesignerUserExtDictionary Error:\n\n{0}", e.Message));
                return null;
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("SQL Connection Open"));
            }

            return lPlayDesignerUsers;
        }

        /// <summary>
        /// Uses the same selection and keying as the two-argument GetPlayDesignerUserExtDictionary:
        /// only active rows are read, KeyDefinition "" keys by ID, "User_Name" or "Company_Name"
        /// key by those fields, and the first row wins on duplicates. Any other KeyDefinition
        /// yields an empty dictionary. It sets no KCDDWG, PMVersion or PLVersion, so those keep the
        /// values PlayDesignerUserExt starts with.
        /// </summary>
        public static Dictionary<string, DataStructures.PlayDesignerUserExt> GetPlayDesignerUserDictionaryData(string tableName, string KeyDefinition)
        {
            var lPlayDesignerUsers = new Dictionary<string, DataStructures.PlayDesignerUserExt>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (var command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active] = '1'", tableName), sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var pu = new DataStructures.PlayDesignerUserExt();
                                        // A non-numeric ID, or any column named below that is
                                        // absent, throws and makes the method return null.
                                        pu.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        pu.Company_Name = reader["Company_Name"] != null ? reader["Company_Name"].ToString().Trim() : string.Empty;
                                        pu.AccountNum = reader["AccountNum"] != null ? reader["AccountNum"].ToString().Trim() != "---" ? reader["AccountNum"].ToString().Trim() : string.Empty : string.Empty;
                                        pu.Contact_ID = reader["Contact_ID"] != null ? reader["Contact_ID"].ToString().Trim() != "---" ? reader["Contact_ID"].ToString().Trim() : string.Empty : string.Empty;
                                        pu.Company_Abbrev = reader["Company_Abbrev"] != null ? reader["Company_Abbrev"].ToString().Trim() : string.Empty;
                                        pu.SerialNumber = reader["SerialNumber"] != null ? reader["SerialNumber"].ToString().Trim() : string.Empty;
                                        pu.User_Name = reader["User_Name"] != null ? reader["User_Name"].ToString().Trim() : string.Empty;
                                        pu.Email = reader["Email"] != null ? reader["Email"].ToString().Trim() : string.Empty;
                                        pu.Cypher = reader["Cypher"].ToString().Trim();
                                        pu.Department = reader["Department"] != null ? reader["Department"].ToString().Trim() : "---";
                                        pu.HardwareID = reader["HardwareID"] != null ? reader["HardwareID"].ToString().Trim() : "---";
                                        pu.CPU_ID = reader["CPU_ID"] != null ? reader["CPU_ID"].ToString().Trim() : "---";
                                        pu.CPU_Name = reader["CPU_Name"] != null ? reader["CPU_Name"].ToString().Trim() : "---";
                                        pu.CPU_Family = reader["CPU_Family"] != null ? reader["CPU_Family"].ToString().Trim() : "---";
                                        pu.CPU_Cores = reader["CPU_Cores"] != null ? reader["CPU_Cores"].ToString().Trim() : "---";
                                        pu.CPU_Score = reader["CPU_Score"] != null ? reader["CPU_Score"].ToString().Trim() : "---";
                                        pu.HDD_Serial = reader["HDD_Serial"] != null ? reader["HDD_Serial"].ToString().Trim() : "---";
                                        pu.HDD_Name = reader["HDD_Name"] != null ? reader["HDD_Name"].ToString().Trim() : "---";
                                        pu.HDD_Space = reader["HDD_Space"] != null ? reader["HDD_Space"].ToString().Trim() : "---";
                                        pu.HDD_ID = reader["HDD_ID"] != null ? reader["HDD_ID"].ToString().Trim() : "---";
                                        pu.BIOS_SM = reader["BIOS_SM"] != null ? reader["BIOS_SM"].ToString().Trim() : "---";
                                        pu.BIOS_Serial = reader["BIOS_Serial"] != null ? reader["BIOS_Serial"].ToString().Trim() : "---";
                                        pu.BIOS_Caption = reader["BIOS_Caption"] != null ? reader["BIOS_Caption"].ToString().Trim() : "---";
                                        pu.BIOS_Maker = reader["BIOS_Maker"] != null ? reader["BIOS_Maker"].ToString().Trim() : "---";
                                        pu.BIOS_ID = reader["BIOS_ID"] != null ? reader["BIOS_ID"].ToString().Trim() : "---";
                                        pu.SystemMemory = reader["SystemMemory"] != null ? reader["SystemMemory"].ToString().Trim() : "---";

                                        pu.UserLibrary = reader["UserLibrary"] != null ? reader["UserLibrary"].ToString().Trim() : "Local";
                                        pu.UserFeatures = reader["UserFeatures"] != null ? reader["UserFeatures"].ToString().Trim() : "Rep";
                                        pu.UserClass = reader["UserClass"] != null ? reader["UserClass"].ToString().Trim() : "Distributor";
                                        pu.UserType = reader["UserType"] != null ? reader["UserType"].ToString().Trim() : "Rep";
                                        // Same Developer-to-Administrator rule as the other user
                                        // readers.
                                        if (pu.UserType.ToUpper() == "DEVELOPER" && pu.User_Name != "DevUser1")
                                            pu.UserType = "Administrator";
                                        pu.TrueUserType = reader["TrueUserType"] != null ? reader["TrueUserType"].ToString().Trim() : "Rep";
                                        if (pu.TrueUserType.ToUpper() == "DEVELOPER" && pu.User_Name != "DevUser1")
                                            pu.TrueUserType = "Administrator";
                                        pu.RegNumber = reader["RegNumber"] != null ? reader["RegNumber"].ToString().Trim() : "---";
                                        pu.PriceAdjustment = reader["PriceAdjustment"] != null ? reader["PriceAdjustment"].ToString().Trim() : "1";
                                        pu.Pricing = reader["Pricing"] != null ? reader["Pricing"].ToString().Trim() : "0";
                                        pu.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : "0";
                                        pu.AX = reader["AX"] != null ? reader["AX"].ToString().Trim() : "0";
                                        pu.PM = reader["PM"] != null ? reader["PM"].ToString().Trim() : "0";
                                        pu.Version = reader["Version"] != null ? reader["Version"].ToString().Trim() : "---";

                                        pu.TimeStamp = reader["TimeStamp"] != null ? reader["TimeStamp"].ToString().Trim() : "---";
                                        pu.ActivityTimeStamp = reader["ActivityTimeStamp"] != null ? reader["ActivityTimeStamp"].ToString().Trim() : "---";

                                        // Repeated keys keep the first row read, as in the other
                                        // dictionary reader.
                                        switch (KeyDefinition)
                                        {
                                            case "":
                                                if (!lPlayDesignerUsers.ContainsKey(pu.ID.ToString()))
                                                    lPlayDesignerUsers.Add(pu.ID.ToString(), pu);
                                                break;
                                            case "User_Name":
                                                if (!lPlayDesignerUsers.ContainsKey(pu.User_Name))
                                                    lPlayDesignerUsers.Add(pu.User_Name, pu);
                                                break;
                                            case "Company_Name":
                                                if (!lPlayDesignerUsers.ContainsKey(pu.Company_Name))
                                                    lPlayDesignerUsers.Add(pu.Company_Name, pu);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPlayDesignerUserDictionaryData Error:\n\n{0}", e.Message));
                return null;
            }

            // Unlike the other user readers, this block also runs after a successful read, and
            // then reports Closed because the using block has disposed the connection.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("SQL Connection Open"));
            }

            // Null comes only from the catch; a connection that fails to open yields an empty
            // dictionary.
            return lPlayDesignerUsers;
        }

        #endregion
    }

}
