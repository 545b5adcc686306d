/*
 * Loads user records from SQL Server tables into PlayDesignerUserExt objects in three ways: as a
 * dictionary of many users, as the one user matching this machine's hardware, or as one user found
 * by ID or user name. Every method builds a new SqlConnection from _SQL_Connection_String into the
 * shared static sqlConnection field and opens it through OpenSQLConnection. It then runs a SELECT
 * * with the table name formatted into the text and row values passed as parameters, and copies
 * each column into a property, trimmed, with a per-column fallback text. Because the field is
 * shared, each call replaces the connection the previous call left there, and the closing state
 * log reads whichever connection is current at that moment. Most paths rewrite a stored Developer
 * user type as Administrator unless the user name is one hard-coded value. The hardware lookup
 * also checks an encrypted column against the user name before it accepts a row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using PurchaseManager.DataStructures;
using System.Net.Sockets;
using System.Windows;
using System.ServiceProcess;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Xps.Packaging;
using System.Diagnostics.Contracts;
using MySql.Data.MySqlClient;
using Renci.SshNet.Security;



namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        #region "Core Functions"

        #region "Get Dictionaries of Data"

        /// <summary>
        /// Returns every row of tableName, keyed by the column KeyDefinition picks: an empty string
        /// keys by ID as text, "User_Name" by user name and "Company_Name" by company name. Any
        /// other value matches no case, so rows are read but none is added and an empty dictionary
        /// comes back. When ShowInactive is false, only rows whose Active column is '1' are
        /// selected. If the connection cannot be opened or an exception occurs, the result is an
        /// empty or partly filled dictionary, never null.
        /// </summary>
        public static Dictionary<string, PlayDesignerUserExt> GetPlayDesignerUserDictionaryData(string tableName, string KeyDefinition, Boolean ShowInactive)
        {
            Dictionary<string, PlayDesignerUserExt> playdesignerusers = new Dictionary<string, PlayDesignerUserExt>();
            // Replaced on every row; this first instance is never stored in the dictionary.
            PlayDesignerUserExt tmpUser = new PlayDesignerUserExt();

            try
            {
                // Overwrites the shared static connection field; the using block below disposes
                // this connection when reading ends, so the state check after it sees the disposed
                // object.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // The table name is formatted into the command text rather than passed as a
                // parameter. For example, "PlayDesignerUsers" with ShowInactive false gives SELECT
                // * FROM [dbo].[PlayDesignerUsers] WHERE [Active] = '1'.
                string adjustedTableName = string.Format(@"SELECT * FROM [dbo].[{0}]", tableName);
                // Active is compared as the text '1', so only rows storing exactly that value pass
                // the filter.
                if (!ShowInactive) adjustedTableName += string.Format(@" WHERE [Active] = '1'");

                // Rows are read only when OpenSQLConnection reports success; otherwise control
                // skips to the state log and an empty dictionary is returned.
                if (OpenSQLConnection(sqlConnection))
                {
                    // Disposes the connection when the block is left, including through the early
                    // return of the dictionary further down.
                    using (sqlConnection)
                    {
                        using (SqlCommand myCommand = new SqlCommand(adjustedTableName, sqlConnection))
                        {
                            using (SqlDataReader myReader = myCommand.ExecuteReader())
                            {
                                if (myReader != null)
                                {
                                    while (myReader.Read())
                                    {
                                        // Maps one row. AccountNum and Contact_ID holding "---"
                                        // become empty strings. Fallbacks differ by column: "---"
                                        // for most hardware fields, "Local", "Rep" and
                                        // "Distributor" for library, features and class, "1" for
                                        // PriceAdjustment and "0" for the flag-like columns.
                                        // Cypher is read without a fallback. ID goes through
                                        // Convert.ToInt32, so a non-numeric ID throws and ends the
                                        // whole read in the catch below; a column missing from the
                                        // table also throws when indexed. KCDDWG is true only for
                                        // the exact trimmed text "1"; "0", "true" or empty all
                                        // give false.
                                        tmpUser = new PlayDesignerUserExt
                                        {
                                            ID = Convert.ToInt32(myReader["ID"].ToString().Trim()),
                                            Company_Name = (myReader["Company_Name"] != null) ? myReader["Company_Name"].ToString().Trim() : string.Empty,
                                            AccountNum = (myReader["AccountNum"] != null) ? (myReader["AccountNum"].ToString().Trim() != "---") ? myReader["AccountNum"].ToString().Trim() : string.Empty : string.Empty,
                                            Contact_ID = (myReader["Contact_ID"] != null) ? (myReader["Contact_ID"].ToString().Trim() != "---") ? myReader["Contact_ID"].ToString().Trim() : string.Empty : string.Empty,
                                            Company_Abbrev = (myReader["Company_Abbrev"] != null) ? myReader["Company_Abbrev"].ToString().Trim() : string.Empty,
                                            SerialNumber = (myReader["SerialNumber"] != null) ? myReader["SerialNumber"].ToString().Trim() : string.Empty,
                                            User_Name = (myReader["User_Name"] != null) ? myReader["User_Name"].ToString().Trim() : string.Empty,
                                            Email = (myReader["Email"] != null) ? myReader["Email"].ToString().Trim() : string.Empty,
                                            Cypher = myReader["Cypher"].ToString().Trim(),
                                            Department = (myReader["Department"] != null) ? myReader["Department"].ToString().Trim() : "---",
                                            HardwareID = (myReader["HardwareID"] != null) ? myReader["HardwareID"].ToString().Trim() : "---",
                                            CPU_ID = (myReader["CPU_ID"] != null) ? myReader["CPU_ID"].ToString().Trim() : "---",
                                            CPU_Name = (myReader["CPU_Name"] != null) ? myReader["CPU_Name"].ToString().Trim() : "---",
                                            CPU_Family = (myReader["CPU_Family"] != null) ? myReader["CPU_Family"].ToString().Trim() : "---",
                                            CPU_Cores = (myReader["CPU_Cores"] != null) ? myReader["CPU_Cores"].ToString().Trim() : "---",
                                            CPU_Score = (myReader["CPU_Score"] != null) ? myReader["CPU_Score"].ToString().Trim() : "---",
                                            HDD_Serial = (myReader["HDD_Serial"] != null) ? myReader["HDD_Serial"].ToString().Trim() : "---",
                                            HDD_Name = (myReader["HDD_Name"] != null) ? myReader["HDD_Name"].ToString().Trim() : "---",
                                            HDD_Space = (myReader["HDD_Space"] != null) ? myReader["HDD_Space"].ToString().Trim() : "---",
                                            HDD_ID = (myReader["HDD_ID"] != null) ? myReader["HDD_ID"].ToString().Trim() : string.Empty,
                                            BIOS_SM = (myReader["BIOS_SM"] != null) ? myReader["BIOS_SM"].ToString().Trim() : "---",
                                            BIOS_Serial = (myReader["BIOS_Serial"] != null) ? myReader["BIOS_Serial"].ToString().Trim() : "---",
                                            BIOS_Caption = (myReader["BIOS_Caption"] != null) ? myReader["BIOS_Caption"].ToString().Trim() : "---",
                                            BIOS_Maker = (myReader["BIOS_Maker"] != null) ? myReader["BIOS_Maker"].ToString().Trim() : "---",
                                            BIOS_ID = (myReader["BIOS_ID"] != null) ? myReader["BIOS_ID"].ToString().Trim() : string.Empty,
                                            SystemMemory = (myReader["SystemMemory"] != null) ? myReader["SystemMemory"].ToString().Trim() : "---",
                                            UserLibrary = (myReader["UserLibrary"] != null) ? myReader["UserLibrary"].ToString().Trim() : "Local",
                                            UserFeatures = (myReader["UserFeatures"] != null) ? myReader["UserFeatures"].ToString().Trim() : "Rep",
                                            UserClass = (myReader["UserClass"] != null) ? myReader["UserClass"].ToString().Trim() : "Distributor",
                                            UserType = (myReader["UserType"] != null) ? myReader["UserType"].ToString().Trim() : "Rep",
                                            RegNumber = (myReader["RegNumber"] != null) ? myReader["RegNumber"].ToString().Trim() : "---",
                                            PriceAdjustment = (myReader["PriceAdjustment"] != null) ? myReader["PriceAdjustment"].ToString().Trim() : "1",
                                            Pricing = (myReader["Pricing"] != null) ? myReader["Pricing"].ToString().Trim() : "0",
                                            Active = (myReader["Active"] != null) ? myReader["Active"].ToString().Trim() : "0",
                                            AX = (myReader["AX"] != null) ? myReader["AX"].ToString().Trim() : "0",
                                            PM = (myReader["PM"] != null) ? myReader["PM"].ToString().Trim() : "0",
                                            KCDDWG = ((myReader["KCDDWG"] != null) ? myReader["KCDDWG"].ToString().Trim() == "1" ? 1 : 0 : 0) == 1,
                                            Version = (myReader["Version"] != null) ? myReader["Version"].ToString().Trim() : "---",
                                            TimeStamp = (myReader["TimeStamp"] != null) ? myReader["TimeStamp"].ToString().Trim() : "---",
                                            ActivityTimeStamp = (myReader["ActivityTimeStamp"] != null) ? myReader["ActivityTimeStamp"].ToString().Trim() : "---",
                                        };
                                        // The comparison ignores case, so a stored "developer" or
                                        // "DEVELOPER" for any user other than the one hard-coded
                                        // name becomes "Administrator". This runs after the
                                        // initializer because it needs User_Name already filled.
                                        if (tmpUser.UserType.ToUpper() == "DEVELOPER" && tmpUser.User_Name != "DevUser01") tmpUser.UserType = "Administrator";
                                        // Read from its own TrueUserType column and given the same
                                        // Developer-to-Administrator rewrite; other values, such
                                        // as "Rep", pass through as stored.
                                        tmpUser.TrueUserType = (myReader["TrueUserType"] != null) ? myReader["TrueUserType"].ToString().Trim() : "Rep";
                                        if (tmpUser.TrueUserType.ToUpper() == "DEVELOPER" && tmpUser.User_Name != "DevUser01") tmpUser.TrueUserType = "Administrator";

                                        // Exact, case-sensitive match on KeyDefinition, so
                                        // "user_name" or "ID" fall through every case and add
                                        // nothing.
                                        switch (KeyDefinition)
                                        {
                                            case "":
                                                // A row with ID 42 is stored under the key "42". The
                                                // ContainsKey guard keeps the first row read for a
                                                // key and skips later duplicates, which also avoids
                                                // the exception Dictionary.Add throws on a repeated
                                                // key.
                                                if (!playdesignerusers.ContainsKey(tmpUser.ID.ToString())) playdesignerusers.Add(tmpUser.ID.ToString(), tmpUser);
                                                break;

                                            case "User_Name":
                                                // Users with the same user name collapse to the
                                                // first one read. An empty user name is a valid key,
                                                // so only the first such row is kept.
                                                if (!playdesignerusers.ContainsKey(tmpUser.User_Name)) playdesignerusers.Add(tmpUser.User_Name, tmpUser);
                                                break;

                                            case "Company_Name":
                                                // Several users of one company give a single entry
                                                // holding whichever of them was read first.
                                                if (!playdesignerusers.ContainsKey(tmpUser.Company_Name)) playdesignerusers.Add(tmpUser.Company_Name, tmpUser);
                                                break;
                                        }
                                    }
                                    // Returning here disposes the reader, command and connection
                                    // in order, and skips the state log below.
                                    return playdesignerusers;
                                }
                            }
                        }
                    }
                }
                // Reached only when the connection did not open; the console line reports the
                // state of the shared connection at that point.
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine($@"GetPlayDesignerUserDictionaryData > Connection Closed");
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine($@"GetPlayDesignerUserDictionaryData > Connection Open");

            }
            catch (Exception ex)
            {
                // Execution continues to the final return, so the caller gets whatever rows were
                // added before the failure.
                Console.WriteLine($@"GetPlayDesignerUserDictionaryData Error:{'\n'}{'\n'}{ex.Message}");
            }

            return playdesignerusers;
        }

        /// <summary>
        /// Finds the user registered to this machine. It selects PlayDesignerUsers rows whose
        /// HardwareID, HDD_Serial and HDD_Name match hardwareinfo, checks each row's Cypher against
        /// its user name, and then picks one row. As a side effect it writes a TrueUserType into
        /// mw.TrueUserType, and for developer rows it reads mw.UserInformation.User_Name. It
        /// returns null when the connection cannot be opened, when no row matches, when several
        /// rows match but none passes the disk or dealer test, or on any exception.
        /// </summary>
        public static PlayDesignerUserExt GetPlayDesignerUserData(PlayDesignerUserExt hardwareinfo, MainWindow mw)
        {
            // Starts true and flips to false at the first row whose Cypher check fails; it is
            // acted on only after the reader and connection are closed.
            Boolean SafeHardwareCheck = true;
            // Fixed table name, unlike the other lookups, which take the table from the caller.
            var tablename = "PlayDesignerUsers";
            List<PlayDesignerUserExt> tmpUsers = new List<PlayDesignerUserExt>();
            // Always holds the last row built, which is what the single-match branch returns.
            PlayDesignerUserExt tmpUser = new PlayDesignerUserExt();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // All three hardware values must match the same row. A machine whose disk
                        // serial changed finds no row even though its HardwareID is stored.
                        string sqlcode = string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [HardwareID] = @HardwareID AND [HDD_Serial] = @HDDSerial AND [HDD_Name] = @HDDName", tablename);
                        using (SqlCommand myCommand = new SqlCommand(sqlcode, sqlConnection))
                        {
                            // A null property is sent as an empty string, which then matches only
                            // rows storing an empty string in that column.
                            myCommand.Parameters.AddWithValue("@HardwareID", hardwareinfo.HardwareID ?? string.Empty);
                            myCommand.Parameters.AddWithValue("@HDDSerial", hardwareinfo.HDD_Serial ?? string.Empty);
                            myCommand.Parameters.AddWithValue("@HDDName", hardwareinfo.HDD_Name ?? string.Empty);
                            using (SqlDataReader myReader = myCommand.ExecuteReader())
                            {
                                if (myReader != null)
                                {
                                    while (myReader.Read())
                                    {
                                        // User name as stored, trimmed; this is the value the
                                        // decrypted Cypher must equal exactly.
                                        string decryptedUserName = (myReader["User_Name"] != null) ? myReader["User_Name"].ToString().Trim() : string.Empty;
                                        string cyperValue = (myReader["Cypher"] != null) ? myReader["Cypher"].ToString().Trim() : string.Empty;

                                        // Accepts a row only when Cypher is non-empty and
                                        // Security.Decrypt of it with the fixed key string equals
                                        // the user name; the comparison is case-sensitive. The
                                        // first failing row stops the read with break, so any rows
                                        // after it are never examined or added to tmpUsers.
                                        if (cyperValue == string.Empty || Security.Decrypt(cyperValue, "Developer") != decryptedUserName)
                                        {
                                            SafeHardwareCheck = false;
                                            break;
                                        }

                                        // Differs from the dictionary mapping. UserType starts as
                                        // a placeholder "Rep" that is replaced below, and
                                        // TrueUserType is filled from the UserType column, not a
                                        // TrueUserType column. Most fallbacks are empty strings,
                                        // UserClass defaults to "Rep", and "---" is not cleared
                                        // from AccountNum. Email, Contact_ID, UserLibrary and
                                        // UserFeatures are not read, so they keep the values a new
                                        // PlayDesignerUserExt starts with.
                                        tmpUser = new PlayDesignerUserExt
                                        {
                                            ID = Convert.ToInt32(myReader["ID"].ToString().Trim()),
                                            Company_Name = (myReader["Company_Name"] != null) ? myReader["Company_Name"].ToString().Trim() : string.Empty,
                                            AccountNum = (myReader["AccountNum"] != null) ? myReader["AccountNum"].ToString().Trim() : string.Empty,
                                            Company_Abbrev = (myReader["Company_Abbrev"] != null) ? myReader["Company_Abbrev"].ToString().Trim() : string.Empty,
                                            SerialNumber = (myReader["SerialNumber"] != null) ? myReader["SerialNumber"].ToString().Trim() : string.Empty,
                                            User_Name = decryptedUserName,
                                            Cypher = cyperValue,
                                            UserType = "Rep",
                                            TrueUserType = (myReader["UserType"] != null) ? myReader["UserType"].ToString().Trim() : "Rep",
                                            UserClass = (myReader["UserClass"] != null) ? myReader["UserClass"].ToString().Trim() : "Rep",
                                            Department = (myReader["Department"] != null) ? myReader["Department"].ToString().Trim() : string.Empty,
                                            HardwareID = (myReader["HardwareID"] != null) ? myReader["HardwareID"].ToString().Trim() : string.Empty,
                                            CPU_ID = (myReader["CPU_ID"] != null) ? myReader["CPU_ID"].ToString().Trim() : string.Empty,
                                            CPU_Name = (myReader["CPU_Name"] != null) ? myReader["CPU_Name"].ToString().Trim() : string.Empty,
                                            CPU_Family = (myReader["CPU_Family"] != null) ? myReader["CPU_Family"].ToString().Trim() : string.Empty,
                                            CPU_Cores = (myReader["CPU_Cores"] != null) ? myReader["CPU_Cores"].ToString().Trim() : string.Empty,
                                            CPU_Score = (myReader["CPU_Score"] != null) ? myReader["CPU_Score"].ToString().Trim() : "0",
                                            HDD_Serial = (myReader["HDD_Serial"] != null) ? myReader["HDD_Serial"].ToString().Trim() : string.Empty,
                                            HDD_Name = (myReader["HDD_Name"] != null) ? myReader["HDD_Name"].ToString().Trim() : string.Empty,
                                            HDD_Space = (myReader["HDD_Space"] != null) ? myReader["HDD_Space"].ToString().Trim() : string.Empty,
                                            HDD_ID = (myReader["HDD_ID"] != null) ? myReader["HDD_ID"].ToString().Trim() : string.Empty,
                                            BIOS_SM = (myReader["BIOS_SM"] != null) ? myReader["BIOS_SM"].ToString().Trim() : string.Empty,
                                            BIOS_Serial = (myReader["BIOS_Serial"] != null) ? myReader["BIOS_Serial"].ToString().Trim() : string.Empty,
                                            BIOS_Caption = (myReader["BIOS_Caption"] != null) ? myReader["BIOS_Caption"].ToString().Trim() : string.Empty,
                                            BIOS_Maker = (myReader["BIOS_Maker"] != null) ? myReader["BIOS_Maker"].ToString().Trim() : string.Empty,
                                            BIOS_ID = (myReader["BIOS_ID"] != null) ? myReader["BIOS_ID"].ToString().Trim() : string.Empty,
                                            SystemMemory = (myReader["SystemMemory"] != null) ? myReader["SystemMemory"].ToString().Trim() : string.Empty,
                                            RegNumber = (myReader["RegNumber"] != null) ? myReader["RegNumber"].ToString().Trim() : string.Empty,
                                            Version = (myReader["Version"] != null) ? myReader["Version"].ToString().Trim() : string.Empty,
                                            TimeStamp = (myReader["TimeStamp"] != null) ? myReader["TimeStamp"].ToString().Trim() : string.Empty,
                                            ActivityTimeStamp = (myReader["ActivityTimeStamp"] != null) ? myReader["ActivityTimeStamp"].ToString().Trim() : string.Empty,
                                            PriceAdjustment = (myReader["PriceAdjustment"] != null) ? myReader["PriceAdjustment"].ToString().Trim() : "1",
                                            Pricing = (myReader["Pricing"] != null) ? myReader["Pricing"].ToString().Trim() : "0",
                                            AX = (myReader["AX"] != null) ? myReader["AX"].ToString().Trim() : "0",
                                            PM = (myReader["PM"] != null) ? myReader["PM"].ToString().Trim() : "0",
                                            KCDDWG = ((myReader["KCDDWG"] != null) ? myReader["KCDDWG"].ToString().Trim() == "1" ? 1 : 0 : 0) == 1,
                                            Active = (myReader["Active"] != null) ? myReader["Active"].ToString().Trim() : "0",
                                        };
                                        // Set for every accepted row, so with several rows the
                                        // window holds the last row's type unless the disk-name
                                        // branch below overwrites it.
                                        mw.TrueUserType = tmpUser.TrueUserType;

                                        // Derives the effective UserType from TrueUserType,
                                        // comparing without regard to case.
                                        if (tmpUser.TrueUserType.ToUpper() == "DEVELOPER" || tmpUser.TrueUserType.ToUpper() == "ADMINISTRATOR")
                                        {
                                            // For example, TrueUserType "Developer" while the
                                            // window's current user name equals
                                            // PDU.Instance.DevUser gives "Developer". The same
                                            // type for any other user gives "Administrator", and
                                            // "administrator" becomes "Administrator". Every other
                                            // type is copied as stored, such as "Rep".
                                            if (tmpUser.TrueUserType.ToUpper() == "DEVELOPER" && mw.UserInformation.User_Name == PDU.Instance.DevUser) tmpUser.UserType = "Developer";
                                            else tmpUser.UserType = "Administrator";
                                        }
                                        else tmpUser.UserType = tmpUser.TrueUserType;

                                        // Only rows that passed the Cypher check reach the
                                        // candidate list.
                                        tmpUsers.Add(tmpUser);
                                    }
                                }
                            }
                        }
                    }

                    // Runs after the usings have closed, and only when some row failed the Cypher
                    // check, before any user is chosen.
                    if (!SafeHardwareCheck) KillApp();

                    // With exactly one accepted row, tmpUser is that row because it was the last
                    // one built, and mw.TrueUserType already holds its type.
                    if (tmpUsers.Count == 1)
                    {
                        return tmpUser;
                    }
                    else
                    {

                        // With several accepted rows, the first match in query order wins. With
                        // zero rows the loop does nothing and the method ends in null.
                        foreach (var user in tmpUsers)
                        {
                            // Takes a row whose HDD_Name is a real label rather than the literal
                            // "HDD" and equals the current C volume name, ignoring case; for
                            // example "OS" matches a volume named "os". The volume name is looked
                            // up again on each iteration. mw.TrueUserType is reset here because
                            // the assignment above may have left another row's value.
                            if (user.HDD_Name.ToUpper() != "HDD" && user.HDD_Name.ToUpper() == Hardware.getVolumeName("C").ToUpper())
                            {
                                mw.TrueUserType = user.TrueUserType;
                                return user;
                            }
                            else if (user.HDD_Name.ToUpper() == "HDD")
                            {
                                // Rows holding the placeholder "HDD" are told apart by dealer
                                // abbreviation, ignoring case. mw.TrueUserType is not updated on
                                // this path, so it keeps the last accepted row's value.
                                if (user.Company_Abbrev.ToUpper() == DealerInformation.Instance.RepAbbrev.ToUpper())
                                {
                                    return user;
                                }
                            }
                        }
                    }
                }

                // Reached when the connection did not open or no row was selected; logs the state
                // of the shared connection.
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine($@"GetPlayDesignerUserData > Connection Closed");
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine($@"GetPlayDesignerUserData > Connection Open");
            }
            catch (Exception ex)
            {
                // Covers failures from opening, querying, Decrypt, Convert.ToInt32, a null mw or
                // the volume-name lookup; all of them end in null.
                Console.WriteLine($@"GetPlayDesignerUserData Error:{'\n'}{'\n'}{ex.Message}");
            }
            // Null is the single result for every path that did not return a user.
            return null;
        }

        /// <summary>
        /// Fetches the row of tableName whose ID equals the given text, with no Active filter, so
        /// inactive users are returned too. It returns a new, unfilled PlayDesignerUserExt when no
        /// row matches, the last row read when several match, and null when the connection cannot
        /// be opened or any exception occurs. Unlike the other lookups, it keeps UserType and
        /// TrueUserType exactly as stored, with no Developer rewrite, and defaults UserClass to
        /// "Rep".
        /// </summary>
        public static PlayDesignerUserExt GetPDUserByID(string tableName, string ID)
        {
            // Returned unchanged when the query yields no rows, so callers cannot tell "not found"
            // from a result by null alone.
            PlayDesignerUserExt user = new PlayDesignerUserExt();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string sqlcode = string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [ID] = @ID", tableName);
                        using (SqlCommand myCommand = new SqlCommand(sqlcode, sqlConnection))
                        {
                            // A null ID is sent as an empty string.
                            myCommand.Parameters.AddWithValue("@ID", ID ?? string.Empty);
                            using (SqlDataReader myReader = myCommand.ExecuteReader())
                            {
                                if (myReader != null)
                                {
                                    while (myReader.Read())
                                    {
                                        // Each row read replaces the previous object, so when
                                        // several rows share the ID only the last one survives.
                                        user = new PlayDesignerUserExt
                                        {
                                            ID = Convert.ToInt32(myReader["ID"].ToString().Trim()),
                                            Company_Name = (myReader["Company_Name"] != null) ? myReader["Company_Name"].ToString().Trim() : string.Empty,
                                            AccountNum = (myReader["AccountNum"] != null) ? myReader["AccountNum"].ToString().Trim() : string.Empty,
                                            Company_Abbrev = (myReader["Company_Abbrev"] != null) ? myReader["Company_Abbrev"].ToString().Trim() : string.Empty,
                                            SerialNumber = (myReader["SerialNumber"] != null) ? myReader["SerialNumber"].ToString().Trim() : string.Empty,
                                            User_Name = (myReader["User_Name"] != null) ? myReader["User_Name"].ToString().Trim() : string.Empty,
                                            Email = (myReader["Email"] != null) ? myReader["Email"].ToString().Trim() : string.Empty,
                                            Cypher = (myReader["Cypher"] != null) ? myReader["Cypher"].ToString().Trim() : string.Empty,
                                            Department = (myReader["Department"] != null) ? myReader["Department"].ToString().Trim() : string.Empty,
                                            Contact_ID = (myReader["Contact_ID"] != null) ? myReader["Contact_ID"].ToString().Trim() : string.Empty,
                                            PriceAdjustment = (myReader["PriceAdjustment"] != null) ? myReader["PriceAdjustment"].ToString().Trim() : "1",
                                            UserClass = (myReader["UserClass"] != null) ? myReader["UserClass"].ToString().Trim() : "Rep",
                                            UserType = (myReader["UserType"] != null) ? myReader["UserType"].ToString().Trim() : "Rep",
                                            TrueUserType = (myReader["TrueUserType"] != null) ? myReader["TrueUserType"].ToString().Trim() : "Rep",
                                            CPU_ID = (myReader["CPU_ID"] != null) ? myReader["CPU_ID"].ToString().Trim() : string.Empty,
                                            CPU_Name = (myReader["CPU_Name"] != null) ? myReader["CPU_Name"].ToString().Trim() : string.Empty,
                                            CPU_Family = (myReader["CPU_Family"] != null) ? myReader["CPU_Family"].ToString().Trim() : string.Empty,
                                            CPU_Cores = (myReader["CPU_Cores"] != null) ? myReader["CPU_Cores"].ToString().Trim() : string.Empty,
                                            CPU_Score = (myReader["CPU_Score"] != null) ? myReader["CPU_Score"].ToString().Trim() : string.Empty,
                                            HDD_Serial = (myReader["HDD_Serial"] != null) ? myReader["HDD_Serial"].ToString().Trim() : string.Empty,
                                            HDD_Name = (myReader["HDD_Name"] != null) ? myReader["HDD_Name"].ToString().Trim() : string.Empty,
                                            HDD_Space = (myReader["HDD_Space"] != null) ? myReader["HDD_Space"].ToString().Trim() : string.Empty,
                                            HDD_ID = (myReader["HDD_ID"] != null) ? myReader["HDD_ID"].ToString().Trim() : string.Empty,
                                            BIOS_SM = (myReader["BIOS_SM"] != null) ? myReader["BIOS_SM"].ToString().Trim() : string.Empty,
                                            BIOS_Serial = (myReader["BIOS_Serial"] != null) ? myReader["BIOS_Serial"].ToString().Trim() : string.Empty,
                                            BIOS_Caption = (myReader["BIOS_Caption"] != null) ? myReader["BIOS_Caption"].ToString().Trim() : string.Empty,
                                            BIOS_Maker = (myReader["BIOS_Maker"] != null) ? myReader["BIOS_Maker"].ToString().Trim() : string.Empty,
                                            BIOS_ID = (myReader["BIOS_ID"] != null) ? myReader["BIOS_ID"].ToString().Trim() : string.Empty,
                                            SystemMemory = (myReader["SystemMemory"] != null) ? myReader["SystemMemory"].ToString().Trim() : string.Empty,
                                            RegNumber = (myReader["RegNumber"] != null) ? myReader["RegNumber"].ToString().Trim() : string.Empty,
                                            Version = (myReader["Version"] != null) ? myReader["Version"].ToString().Trim() : string.Empty,
                                            TimeStamp = (myReader["TimeStamp"] != null) ? myReader["TimeStamp"].ToString().Trim() : string.Empty,
                                            ActivityTimeStamp = (myReader["ActivityTimeStamp"] != null) ? myReader["ActivityTimeStamp"].ToString().Trim() : string.Empty,
                                            Pricing = (myReader["Pricing"] != null) ? myReader["Pricing"].ToString().Trim() : "0",
                                            AX = (myReader["AX"] != null) ? myReader["AX"].ToString().Trim() : "0",
                                            PM = (myReader["PM"] != null) ? myReader["PM"].ToString().Trim() : "0",
                                            KCDDWG = ((myReader["KCDDWG"] != null) ? myReader["KCDDWG"].ToString().Trim() == "1" ? 1 : 0 : 0) == 1,
                                            Active = (myReader["Active"] != null) ? myReader["Active"].ToString().Trim() : "0",
                                        };
                                    }
                                }
                            }
                        }
                    }
                    // Returned after the usings have disposed the connection, including the
                    // unfilled instance when nothing matched.
                    return user;
                }
            }

            catch (Exception ex)
            {
                // Any row already mapped is discarded; the caller gets null, the same result as a
                // failed open.
                Console.WriteLine($@"GetPlayDesignerUserByID Error:{'\n'}{'\n'}{ex.Message}");
                return null;
            }

            // Reached only when OpenSQLConnection reported failure.
            return null;


        }

        #endregion

        #region "Get Individual Data"

        /// <summary>
        /// Reads the row of tableName with the given ID and Active = '1' into one
        /// PlayDesignerUserExt, assigning properties one at a time. There is no try/catch, so
        /// exceptions from opening, querying, a missing column or the ID parse reach the caller. It
        /// returns the instance with its starting values when no active row matches, and null only
        /// when the connection could not be opened. Contact_ID is not read here, unlike the
        /// user-name lookup below.
        /// </summary>
        public static PlayDesignerUserExt GetPlayDesignerUserByID(string tableName, string ID)
        {
            // A single instance is filled in place. Each row assigns every listed property, so
            // with several matching rows the last row's values are what remain.
            PlayDesignerUserExt UserData = new PlayDesignerUserExt();


            sqlConnection = new SqlConnection(_SQL_Connection_String);
            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    using (SqlCommand myCommand = new SqlCommand(string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [ID] = @ID AND [Active] = '1'", tableName), sqlConnection))
                    {
                        // A null ID is sent as an empty string; the Active filter in the text
                        // above is part of the same WHERE clause.
                        myCommand.Parameters.AddWithValue("@ID", ID ?? string.Empty);
                        using (SqlDataReader myReader = myCommand.ExecuteReader())
                        {
                            if (myReader != null)
                            {
                                while (myReader.Read())
                                {
                                    // Convert.ToInt32 throws on non-numeric text, and with no
                                    // catch here the exception leaves the method.
                                    UserData.ID = Convert.ToInt32(myReader["ID"].ToString().Trim());
                                    UserData.Company_Name = (myReader["Company_Name"] != null) ? myReader["Company_Name"].ToString().Trim() : string.Empty;
                                    UserData.AccountNum = (myReader["AccountNum"] != null) ? myReader["AccountNum"].ToString().Trim() : string.Empty;
                                    UserData.Company_Abbrev = (myReader["Company_Abbrev"] != null) ? myReader["Company_Abbrev"].ToString().Trim() : string.Empty;
                                    UserData.SerialNumber = (myReader["SerialNumber"] != null) ? myReader["SerialNumber"].ToString().Trim() : string.Empty;
                                    UserData.User_Name = (myReader["User_Name"] != null) ? myReader["User_Name"].ToString().Trim() : string.Empty;
                                    UserData.Cypher = myReader["Cypher"].ToString().Trim();
                                    UserData.Department = (myReader["Department"] != null) ? myReader["Department"].ToString().Trim() : "---";
                                    UserData.Email = (myReader["Email"] != null) ? myReader["Email"].ToString().Trim() : string.Empty;
                                    UserData.HardwareID = (myReader["HardwareID"] != null) ? myReader["HardwareID"].ToString().Trim() : "---";
                                    UserData.CPU_ID = (myReader["CPU_ID"] != null) ? myReader["CPU_ID"].ToString().Trim() : "---";
                                    UserData.CPU_Name = (myReader["CPU_Name"] != null) ? myReader["CPU_Name"].ToString().Trim() : "---";
                                    UserData.CPU_Family = (myReader["CPU_Family"] != null) ? myReader["CPU_Family"].ToString().Trim() : "---";
                                    UserData.CPU_Cores = (myReader["CPU_Cores"] != null) ? myReader["CPU_Cores"].ToString().Trim() : "---";
                                    UserData.CPU_Score = (myReader["CPU_Score"] != null) ? myReader["CPU_Score"].ToString().Trim() : "---";
                                    UserData.HDD_Serial = (myReader["HDD_Serial"] != null) ? myReader["HDD_Serial"].ToString().Trim() : "---";
                                    UserData.HDD_Name = (myReader["HDD_Name"] != null) ? myReader["HDD_Name"].ToString().Trim() : "---";
                                    UserData.HDD_Space = (myReader["HDD_Space"] != null) ? myReader["HDD_Space"].ToString().Trim() : "---";
                                    UserData.HDD_ID = (myReader["HDD_ID"] != null) ? myReader["HDD_ID"].ToString().Trim() : "---";
                                    UserData.BIOS_SM = (myReader["BIOS_SM"] != null) ? myReader["BIOS_SM"].ToString().Trim() : "---";
                                    UserData.BIOS_Serial = (myReader["BIOS_Serial"] != null) ? myReader["BIOS_Serial"].ToString().Trim() : "---";
                                    UserData.BIOS_Caption = (myReader["BIOS_Caption"] != null) ? myReader["BIOS_Caption"].ToString().Trim() : "---";
                                    UserData.BIOS_Maker = (myReader["BIOS_Maker"] != null) ? myReader["BIOS_Maker"].ToString().Trim() : "---";
                                    UserData.BIOS_ID = (myReader["BIOS_ID"] != null) ? myReader["BIOS_ID"].ToString().Trim() : "---";
                                    UserData.SystemMemory = (myReader["SystemMemory"] != null) ? myReader["SystemMemory"].ToString().Trim() : "---";
                                    UserData.UserLibrary = (myReader["UserLibrary"] != null) ? myReader["UserLibrary"].ToString().Trim() : "Local";
                                    UserData.UserFeatures = (myReader["UserFeatures"] != null) ? myReader["UserFeatures"].ToString().Trim() : "Rep";
                                    UserData.UserClass = (myReader["UserClass"] != null) ? myReader["UserClass"].ToString().Trim() : "Distributor";
                                    UserData.UserType = (myReader["UserType"] != null) ? myReader["UserType"].ToString().Trim() : "Rep";
                                    // Must stay after the User_Name assignment above, because the
                                    // check reads UserData.User_Name. For example, "Developer" for
                                    // any other user becomes "Administrator" before the remaining
                                    // fields are read.
                                    if (UserData.UserType.ToUpper() == "DEVELOPER" && UserData.User_Name != "DevUser01") UserData.UserType = "Administrator";

                                    UserData.RegNumber = (myReader["RegNumber"] != null) ? myReader["RegNumber"].ToString().Trim() : "---";
                                    UserData.PriceAdjustment = (myReader["PriceAdjustment"] != null) ? myReader["PriceAdjustment"].ToString().Trim() : "1";
                                    UserData.Pricing = (myReader["Pricing"] != null) ? myReader["Pricing"].ToString().Trim() : "0";
                                    UserData.AX = (myReader["AX"] != null) ? myReader["AX"].ToString().Trim() : "0";
                                    UserData.PM = (myReader["PM"] != null) ? myReader["PM"].ToString().Trim() : "0";
                                    UserData.KCDDWG = ((myReader["KCDDWG"] != null) ? myReader["KCDDWG"].ToString().Trim() == "1" ? 1 : 0 : 0) == 1;
                                    UserData.Active = (myReader["Active"] != null) ? myReader["Active"].ToString().Trim() : "0";
                                    UserData.Version = (myReader["Version"] != null) ? myReader["Version"].ToString().Trim() : "---";
                                    UserData.TimeStamp = (myReader["TimeStamp"] != null) ? myReader["TimeStamp"].ToString().Trim() : "---";
                                    UserData.ActivityTimeStamp = (myReader["ActivityTimeStamp"] != null) ? myReader["ActivityTimeStamp"].ToString().Trim() : "---";
                                }
                                // Returning inside the usings disposes the reader, command and
                                // connection, and skips the console log.
                                return UserData;
                            }
                        }
                    }
                }
            }
            // Logging happens only on the failed-open path and only when ShowConsoleMessages is
            // set.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine($@"SQL Connection Closed");
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine($@"SQL Connection Open");
            }

            // Null here means only that the connection could not be opened; a missing user yields
            // an unfilled instance instead.
            return null;
        }


        /// <summary>
        /// Same pattern as the ID lookup, but it selects the active row whose User_Name equals
        /// UserName, and it also reads Contact_ID. Without a try/catch, exceptions reach the
        /// caller. It returns an unfilled instance when no active row matches, the last row's
        /// values when several match, and null when the connection cannot be opened.
        /// </summary>
        public static PlayDesignerUserExt GetPlayDesignerUserByUserName(string tableName, string UserName)
        {
            PlayDesignerUserExt UserData = new PlayDesignerUserExt();

            sqlConnection = new SqlConnection(_SQL_Connection_String);
            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    using (SqlCommand myCommand = new SqlCommand(string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [User_Name] = @UserName AND [Active] = '1'", tableName), sqlConnection))
                    {
                        // A null user name is sent as an empty string, which matches only rows
                        // storing an empty user name.
                        myCommand.Parameters.AddWithValue("@UserName", UserName ?? string.Empty);
                        using (SqlDataReader myReader = myCommand.ExecuteReader())
                        {
                            if (myReader != null)
                            {
                                while (myReader.Read())
                                {
                                    // A non-numeric ID throws from Convert.ToInt32, and the
                                    // exception leaves the method.
                                    UserData.ID = Convert.ToInt32(myReader["ID"].ToString().Trim());
                                    UserData.Company_Name = (myReader["Company_Name"] != null) ? myReader["Company_Name"].ToString().Trim() : string.Empty;
                                    UserData.AccountNum = (myReader["AccountNum"] != null) ? myReader["AccountNum"].ToString().Trim() : string.Empty;
                                    UserData.Company_Abbrev = (myReader["Company_Abbrev"] != null) ? myReader["Company_Abbrev"].ToString().Trim() : string.Empty;
                                    UserData.SerialNumber = (myReader["SerialNumber"] != null) ? myReader["SerialNumber"].ToString().Trim() : string.Empty;
                                    UserData.User_Name = (myReader["User_Name"] != null) ? myReader["User_Name"].ToString().Trim() : string.Empty;
                                    // Read here but not in the ID-based lookup above, so the two
                                    // can return different Contact_ID values for the same user.
                                    UserData.Contact_ID = (myReader["Contact_ID"] != null) ? myReader["Contact_ID"].ToString().Trim() : string.Empty;
                                    UserData.Cypher = myReader["Cypher"].ToString().Trim();
                                    UserData.Department = (myReader["Department"] != null) ? myReader["Department"].ToString().Trim() : "---";
                                    UserData.Email = (myReader["Email"] != null) ? myReader["Email"].ToString().Trim() : string.Empty;
                                    UserData.HardwareID = (myReader["HardwareID"] != null) ? myReader["HardwareID"].ToString().Trim() : "---";
                                    UserData.CPU_ID = (myReader["CPU_ID"] != null) ? myReader["CPU_ID"].ToString().Trim() : "---";
                                    UserData.CPU_Name = (myReader["CPU_Name"] != null) ? myReader["CPU_Name"].ToString().Trim() : "---";
                                    UserData.CPU_Family = (myReader["CPU_Family"] != null) ? myReader["CPU_Family"].ToString().Trim() : "---";
                                    UserData.CPU_Cores = (myReader["CPU_Cores"] != null) ? myReader["CPU_Cores"].ToString().Trim() : "---";
                                    UserData.CPU_Score = (myReader["CPU_Score"] != null) ? myReader["CPU_Score"].ToString().Trim() : "---";
                                    UserData.HDD_Serial = (myReader["HDD_Serial"] != null) ? myReader["HDD_Serial"].ToString().Trim() : "---";
                                    UserData.HDD_Name = (myReader["HDD_Name"] != null) ? myReader["HDD_Name"].ToString().Trim() : "---";
                                    UserData.HDD_Space = (myReader["HDD_Space"] != null) ? myReader["HDD_Space"].ToString().Trim() : "---";
                                    UserData.HDD_ID = (myReader["HDD_ID"] != null) ? myReader["HDD_ID"].ToString().Trim() : "---";
                                    UserData.BIOS_SM = (myReader["BIOS_SM"] != null) ? myReader["BIOS_SM"].ToString().Trim() : "---";
                                    UserData.BIOS_Serial = (myReader["BIOS_Serial"] != null) ? myReader["BIOS_Serial"].ToString().Trim() : "---";
                                    UserData.BIOS_Caption = (myReader["BIOS_Caption"] != null) ? myReader["BIOS_Caption"].ToString().Trim() : "---";
                                    UserData.BIOS_Maker = (myReader["BIOS_Maker"] != null) ? myReader["BIOS_Maker"].ToString().Trim() : "---";
                                    UserData.BIOS_ID = (myReader["BIOS_ID"] != null) ? myReader["BIOS_ID"].ToString().Trim() : "---";
                                    UserData.SystemMemory = (myReader["SystemMemory"] != null) ? myReader["SystemMemory"].ToString().Trim() : "---";
                                    UserData.UserLibrary = (myReader["UserLibrary"] != null) ? myReader["UserLibrary"].ToString().Trim() : "Local";
                                    UserData.UserFeatures = (myReader["UserFeatures"] != null) ? myReader["UserFeatures"].ToString().Trim() : "Rep";
                                    UserData.UserClass = (myReader["UserClass"] != null) ? myReader["UserClass"].ToString().Trim() : "Distributor";
                                    UserData.UserType = (myReader["UserType"] != null) ? myReader["UserType"].ToString().Trim() : "Rep";
                                    // Depends on User_Name having been assigned a few lines
                                    // earlier; the hard-coded user keeps "Developer" and any other
                                    // developer row becomes "Administrator".
                                    if (UserData.UserType.ToUpper() == "DEVELOPER" && UserData.User_Name != "DevUser01") UserData.UserType = "Administrator";

                                    UserData.RegNumber = (myReader["RegNumber"] != null) ? myReader["RegNumber"].ToString().Trim() : "---";
                                    UserData.PriceAdjustment = (myReader["PriceAdjustment"] != null) ? myReader["PriceAdjustment"].ToString().Trim() : "1";
                                    UserData.Pricing = (myReader["Pricing"] != null) ? myReader["Pricing"].ToString().Trim() : "0";
                                    UserData.AX = (myReader["AX"] != null) ? myReader["AX"].ToString().Trim() : "0";
                                    UserData.PM = (myReader["PM"] != null) ? myReader["PM"].ToString().Trim() : "0";
                                    UserData.KCDDWG = ((myReader["KCDDWG"] != null) ? myReader["KCDDWG"].ToString().Trim() == "1" ? 1 : 0 : 0) == 1;
                                    UserData.Active = (myReader["Active"] != null) ? myReader["Active"].ToString().Trim() : "0";
                                    UserData.Version = (myReader["Version"] != null) ? myReader["Version"].ToString().Trim() : "---";
                                    UserData.TimeStamp = (myReader["TimeStamp"] != null) ? myReader["TimeStamp"].ToString().Trim() : "---";
                                    UserData.ActivityTimeStamp = (myReader["ActivityTimeStamp"] != null) ? myReader["ActivityTimeStamp"].ToString().Trim() : "---";
                                }
                                // Returned whether or not a row was read; the usings close the
                                // reader, command and connection as control leaves.
                                return UserData;
                            }
                        }
                    }
                }
            }
            // Reached only when the connection did not open; the state is printed only when
            // ShowConsoleMessages is set.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine($@"SQL Connection Closed");
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine($@"SQL Connection Open");
            }

            // Null here signals a failed open, while a missing or inactive user yields the
            // unfilled instance returned above.
            return null;
        }
        #endregion

        #endregion
    }

}
