/*
 * Reads user registration, hardware and BIOS records and application version settings from SQL
 * Server tables into the program's data types. Every method follows the same path: it assigns a
 * new SqlConnection built from _SQL_Connection_String to the class's shared static sqlConnection
 * field, passes it to OpenSQLConnection, and queries only when that returns true; the using block
 * then disposes the connection. Rows are read with SqlDataReader and copied column by column,
 * mostly as trimmed strings. Two of the user readers compare each row's decrypted Cypher with its
 * user name to reject rows. Each method catches its own exceptions and turns them into null, an
 * empty object or an empty string pair, and most then write the connection state to the console.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        /// <summary>
        /// Looks up user rows in PlayDesignerUsers, either by the hardware triple in hardwareinfo
        /// or, when ID is not the empty string, by ID alone. Returns the single match directly;
        /// with several matches it picks one by drive name or company abbreviation, and returns
        /// null when nothing matches, no row is found, the connection does not open, or any
        /// exception is thrown.
        /// </summary>
        public static PlayDesignerUserExt GetPlayDesignerUserData(PlayDesignerUserExt hardwareinfo, string ID)
        {
            // Cleared when a row's decrypted Cypher does not equal its user name; checked after
            // the reader is closed to decide whether to call KillApp.
            bool isUnique = true;
            List<PlayDesignerUserExt> result = new List<PlayDesignerUserExt>();
            // Holds the most recently built row, which is what gets returned when exactly one row
            // was collected.
            PlayDesignerUserExt users = new PlayDesignerUserExt();
            try
            {
                string tableName = @"PlayDesignerUsers";
                // Each call replaces the class-wide sqlConnection with a fresh connection; the
                // using block below disposes it once the query finishes.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if(OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The default query requires HardwareID, HDD_Serial and HDD_Name to all
                        // equal the caller's values, so a row is found only when all three stored
                        // values match.
                        var str = string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [HardwareID] =@HardwareID AND [HDD_Serial] =@HDD_Serial AND [HDD_Name] =@HDD_Name", tableName);
                        // A null ID also differs from string.Empty, so it selects the ID query
                        // with @ID bound to an empty string. Example: ID "" keeps the hardware
                        // query, while ID "42" switches to the ID query with @ID bound to "42".
                        if (ID != string.Empty)
                        {
                            str = string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [ID] =@ID", tableName);
                        }                      
                        using (var command1 = new SqlCommand(str, sqlConnection))
                        {
                            // All four parameters are bound whichever query text was chosen; each
                            // query uses only the ones it names. Nulls in hardwareinfo become
                            // empty strings so every parameter carries a string value, while a
                            // null hardwareinfo itself throws here and the method returns null.
                            command1.Parameters.AddWithValue("@HardwareID", hardwareinfo.HardwareID ?? string.Empty);
                            command1.Parameters.AddWithValue("@HDD_Serial", hardwareinfo.HDD_Serial ?? string.Empty);
                            command1.Parameters.AddWithValue("@HDD_Name", hardwareinfo.HDD_Name ?? string.Empty);
                            command1.Parameters.AddWithValue("@ID", ID ?? string.Empty);
                            using (SqlDataReader reader = command1.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // A fresh object per row keeps each entry added to result
                                        // distinct.
                                        users = new PlayDesignerUserExt();
                                        // ID must hold integer text; anything Convert.ToInt32
                                        // cannot parse throws, and the outer catch turns that into
                                        // a null return.
                                        users.ID = System.Convert.ToInt32(reader["ID"].ToString().Trim());
                                        users.Company_Name = reader["Company_Name"].ToString().Trim();
                                        users.AccountNum = reader["AccountNum"].ToString().Trim();
                                        users.Company_Abbrev = reader["Company_Abbrev"].ToString().Trim();
                                        users.SerialNumber = reader["SerialNumber"].ToString().Trim();
                                        users.ContactID = reader["Contact_ID"].ToString().Trim();
                                        users.User_Name = reader["User_Name"].ToString().Trim();
                                        users.Cypher = reader["Cypher"].ToString().Trim();
                                        // Each row must pass this check: its Cypher column,
                                        // decrypted with the fixed key, must reproduce the row's
                                        // own user name. On a mismatch the row is not added and no
                                        // further rows are read.
                                        if (Security.Decrypt(users.Cypher, "<DECRYPTION_KEY>") != users.User_Name)
                                        {
                                            isUnique = false;
                                            break; // Kill the while loop to exit.
                                        }
                                        users.Department = reader["Department"].ToString().Trim();
                                        users.HardwareID = reader["HardwareID"].ToString().Trim();
                                        // Hardware and BIOS columns are copied as trimmed text; a
                                        // database NULL arrives as DBNull, whose ToString gives an
                                        // empty string.
                                        if (reader["CPU_ID"] != null) users.CPU_ID = reader["CPU_ID"].ToString().Trim();
                                        if (reader["CPU_Name"] != null) users.CPU_Name = reader["CPU_Name"].ToString().Trim();
                                        if (reader["CPU_Family"] != null) users.CPU_Family = reader["CPU_Family"].ToString().Trim();
                                        if (reader["CPU_Cores"] != null) users.CPU_Cores = reader["CPU_Cores"].ToString().Trim();
                                        if (reader["CPU_Score"] != null) users.CPU_Score = reader["CPU_Score"].ToString().Trim();
                                        if (reader["HDD_Serial"] != null) users.HDD_Serial = reader["HDD_Serial"].ToString().Trim();
                                        if (reader["HDD_Name"] != null) users.HDD_Name = reader["HDD_Name"].ToString().Trim();
                                        if (reader["HDD_Space"] != null) users.HDD_Space = reader["HDD_Space"].ToString().Trim();
                                        if (reader["HDD_ID"] != null) users.HDD_ID = reader["HDD_ID"].ToString().Trim();
                                        if (reader["BIOS_SM"] != null) users.BIOS_SM = reader["BIOS_SM"].ToString().Trim();
                                        if (reader["BIOS_Serial"] != null) users.BIOS_Serial = reader["BIOS_Serial"].ToString().Trim();
                                        if (reader["BIOS_Caption"] != null) users.BIOS_Caption = reader["BIOS_Caption"].ToString().Trim();
                                        if (reader["BIOS_Maker"] != null) users.BIOS_Maker = reader["BIOS_Maker"].ToString().Trim();
                                        if (reader["BIOS_ID"] != null) users.BIOS_ID = reader["BIOS_ID"].ToString().Trim();
                                        if (reader["SystemMemory"] != null) users.SystemMemory = reader["SystemMemory"].ToString().Trim();
                                        // The Contact_ID column fills both ContactID and
                                        // Contact_ID, so the two properties hold the same text.
                                        users.Contact_ID = reader["Contact_ID"].ToString().Trim();
                                        users.UserLibrary = reader["UserLibrary"].ToString().Trim();
                                        users.UserFeatures = reader["UserFeatures"].ToString().Trim();
                                        users.Email = reader["Email"].ToString().Trim();
                                        users.UserClass = reader["UserClass"].ToString().Trim();
                                        users.UserType = (reader["UserType"] != null ? reader["UserType"].ToString().Trim() : "Rep");
                                        users.TrueUserType = (reader["TrueUserType"] != null ? reader["TrueUserType"].ToString().Trim() : "Rep");
                                        if (reader["RegNumber"] != null) users.RegNumber = reader["RegNumber"].ToString().Trim();
                                        if (reader["Version"] != null) users.Version = reader["Version"].ToString().Trim();
                                        if (reader["TimeStamp"] != null) users.TimeStamp = reader["TimeStamp"].ToString().Trim();
                                        if (reader["ActivityTimeStamp"] != null) users.ActivityTimeStamp = reader["ActivityTimeStamp"].ToString().Trim();
                                        // PriceAdjustment is the one field here tested against
                                        // DBNull; a database NULL gives "1" instead of empty text.
                                        if (reader["PriceAdjustment"] != System.DBNull.Value) users.PriceAdjustment = reader["PriceAdjustment"].ToString().Trim(); else users.PriceAdjustment = "1";
                                        if (reader["Pricing"] != null) users.Pricing = reader["Pricing"].ToString().Trim(); else users.Pricing = "0";
                                        if (reader["AX"] != null) users.AX = reader["AX"].ToString().Trim(); else users.AX = "0";
                                        if (reader["PM"] != null) users.PM = reader["PM"].ToString().Trim(); else users.PM = "0";
                                        // KCDDWG becomes true only when the trimmed text is
                                        // exactly "1"; values such as "true", "01" or empty text
                                        // all give false.
                                        if (reader["KCDDWG"] != null) users.KCDDWG = (reader["KCDDWG"].ToString().Trim() == "1" ? true : false); else users.KCDDWG = false;
                                        if (reader["Active"] != null) users.Active = reader["Active"].ToString().Trim(); else users.Active = "0";
                                        // Rows rejected by the Cypher check never reach this line,
                                        // so result holds only rows read before any mismatch.
                                        result.Add(users);
                                    }
                                }
                            }
                        }
                    }
                    // Runs after the reader and connection have been disposed; a Cypher mismatch
                    // on any row read leads to KillApp before a result is chosen.
                    if (!isUnique) KillApp();

                    // With exactly one row, users is that row, since it was the last object
                    // assigned in the loop.
                    if (result.Count == 1)
                    {
                        return users;
                    }
                    else
                    {
                        // Zero rows also land here: the loop does nothing and execution falls
                        // through to the state logging and the null return. With several rows, the
                        // first one in reader order that passes either test below wins.
                        foreach (var userObj in result)
                        {
                            // Comparisons ignore case via ToUpper. A row whose HDD_Name is a real
                            // name rather than "HDD" is chosen when it equals the name
                            // Hardware.getVolumeName returns for drive "C". Example: stored
                            // "Windows" and volume "WINDOWS" match, while a stored "HDD" always
                            // goes to the next test instead.
                            if (userObj.HDD_Name.ToUpper() != "HDD" && userObj.HDD_Name.ToUpper() == Hardware.getVolumeName("C").ToUpper())
                            {
                                return userObj;
                            }
                            else if (userObj.HDD_Name.ToUpper() == "HDD" && userObj.Company_Abbrev.ToUpper() == DealerInformation.Instance.RepAbbrev.ToUpper())
                            {
                                // Drive is masked so match on C drive being from whatever the rep is supposed to be assigned too.
                                // If none are found, the user has more than 1 PD account and will need to select one.
                                return userObj;
                            }
                        }
                    }
                }

                // Reached when OpenSQLConnection returned false or no user was chosen, and printed
                // without checking ShowConsoleMessages. After the using block has disposed the
                // connection, a completed query reports Closed.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    System.Console.WriteLine(string.Format("GetPlayDesignerUserData > Connection Closed"));
                }
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    System.Console.WriteLine(string.Format("GetPlayDesignerUserData > Connection Open"));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including parse failures and a null hardwareinfo, is reported by
                // its message only and yields null.
                System.Console.WriteLine(string.Format("GetPlayDesignerUserData Error:\n\n{0}", ex.Message));
                return null;
            }
            // Every path that does not pick a user ends here with null, the same value returned on
            // exceptions, so callers cannot tell "no match" from "error".
            return null;
        }

        /// <summary>
        /// Reads BIOS fields for a user and company pair from tableName1, falling back to
        /// tableName2 when tableName1 yields no rows. Unlike the user lookup, it never returns
        /// null: with no rows or on an exception it returns an empty or partly filled
        /// PlayDesignerUserExt.
        /// </summary>
        public static PlayDesignerUserExt GetBIOSDataForUser(string Company_Name, string User_Name, string tableName1, string tableName2)
        {
            // Starts as an empty object, so callers receive a non-null value even when nothing is
            // found.
            PlayDesignerUserExt bios = new PlayDesignerUserExt();
            bool found = false;
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if(OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Only the table name is formatted into the SQL text; user and company
                        // values are passed as parameters.
                        using (var command = new System.Data.SqlClient.SqlCommand(string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [User_Name] = @User_Name AND [Company_Name] = @Company_Name", tableName1), sqlConnection))
                        {
                            command.Parameters.AddWithValue("@User_Name", User_Name ?? string.Empty);
                            command.Parameters.AddWithValue("@Company_Name", Company_Name ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Each row replaces bios, so with several matching rows
                                        // the last one read is returned.
                                        bios = new PlayDesignerUserExt()
                                        {
                                            Company_Name = (reader["Company_Name"] != null ? reader["Company_Name"].ToString().Trim() : string.Empty),
                                            User_Name = (reader["User_Name"] != null ? reader["User_Name"].ToString().Trim() : string.Empty),
                                            BIOS_Serial = (reader["BIOS_Serial"] != null ? reader["BIOS_Serial"].ToString().Trim() : string.Empty),
                                            BIOS_Caption = (reader["BIOS_Caption"] != null ? reader["BIOS_Caption"].ToString().Trim() : string.Empty),
                                            BIOS_ID = (reader["BIOS_ID"] != null ? reader["BIOS_ID"].ToString().Trim() : string.Empty),
                                            BIOS_SM = (reader["BIOS_SM"] != null ? reader["BIOS_SM"].ToString().Trim() : string.Empty),
                                            BIOS_Maker = (reader["BIOS_Maker"] != null ? reader["BIOS_Maker"].ToString().Trim() : string.Empty)
                                        };
                                        // Records that tableName1 produced at least one row, which
                                        // skips the tableName2 query.
                                        found = true;
                                    }
                                }
                            }
                        }
                        // This is to check replacements if records are nolonger needed.
                        if (!found)
                        {
                            // An empty tableName2 turns off the fallback, leaving bios as the
                            // empty object.
                            if (tableName2 != string.Empty)
                            {
                                // The second query reuses the same open connection only after the
                                // first reader was disposed, because a SqlConnection normally
                                // allows one open reader at a time.
                                using (var command = new System.Data.SqlClient.SqlCommand(string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [User_Name] = @User_Name AND [Company_Name] = @Company_Name", tableName2), sqlConnection))
                                {
                                    command.Parameters.AddWithValue("@User_Name", User_Name ?? string.Empty);
                                    command.Parameters.AddWithValue("@Company_Name", Company_Name ?? string.Empty);
                                    using (SqlDataReader reader = command.ExecuteReader())
                                    {
                                        if (reader != null)
                                        {
                                            while (reader.Read())
                                            {
                                                // Same field mapping as the first query; the last
                                                // row read wins here too.
                                                bios = new PlayDesignerUserExt()
                                                {
                                                    Company_Name = (reader["Company_Name"] != null ? reader["Company_Name"].ToString().Trim() : string.Empty),
                                                    User_Name = (reader["User_Name"] != null ? reader["User_Name"].ToString().Trim() : string.Empty),
                                                    BIOS_Serial = (reader["BIOS_Serial"] != null ? reader["BIOS_Serial"].ToString().Trim() : string.Empty),
                                                    BIOS_Caption = (reader["BIOS_Caption"] != null ? reader["BIOS_Caption"].ToString().Trim() : string.Empty),
                                                    BIOS_ID = (reader["BIOS_ID"] != null ? reader["BIOS_ID"].ToString().Trim() : string.Empty),
                                                    BIOS_SM = (reader["BIOS_SM"] != null ? reader["BIOS_SM"].ToString().Trim() : string.Empty),
                                                    BIOS_Maker = (reader["BIOS_Maker"] != null ? reader["BIOS_Maker"].ToString().Trim() : string.Empty)
                                                };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Printed without checking ShowConsoleMessages, as in the user lookup; a
                // connection disposed by the using block reports Closed.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    System.Console.WriteLine(string.Format("GetBIOSDataForUser > Connection Closed"));
                }
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    System.Console.WriteLine(string.Format("GetBIOSDataForUser > Connection Open"));
                }
            }
            catch (System.Exception ex)
            {
                // The error is only printed; execution continues and returns whatever bios held
                // when the exception occurred, which may already be a row from tableName1.
                System.Console.WriteLine(string.Format("GetBIOSDataForUser Error:\n\n{0}", ex.Message));
            }
            // Returned whether or not a row was found, so callers must inspect its fields rather
            // than test for null.
            return bios;
        }

        /// <summary>
        /// Loads every active user into a dictionary keyed by the ID text, skipping rows that fail
        /// the Cypher check. Returns an empty dictionary when the connection does not open, and
        /// null on any exception.
        /// </summary>
        public static Dictionary<string, UserType> SelectPlayDesignerUsers()
        {
            Dictionary<string, UserType> result = new Dictionary<string, UserType>();

            try
            {
                string tableName = @"PlayDesignerUsers";
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if(OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Only rows whose Active column equals '1' are read.
                        using (var command = new System.Data.SqlClient.SqlCommand(string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [Active] = '1'", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        UserType users = new UserType();
                                        // ID is the dictionary key; a repeated ID makes
                                        // Dictionary.Add throw, and the catch then discards all
                                        // users and returns null.
                                        users.ID = reader["ID"].ToString().Trim();
                                        users.CompanyName = reader["Company_Name"].ToString().Trim();
                                        users.CompanyAbbrev = reader["Company_Abbrev"].ToString().Trim();
                                        users.CompanySerial = reader["SerialNumber"].ToString().Trim();
                                        users.UserName = reader["User_Name"].ToString().Trim();
                                        users.ContactID = reader["Contact_ID"].ToString().Trim();
                                        users.Cypher = reader["Cypher"].ToString().Trim();
                                        // Unlike the single-user lookup, a mismatch here drops
                                        // only this row and reading continues; KillApp is not
                                        // called.
                                        if (Security.Decrypt(users.Cypher, "<DECRYPTION_KEY>") != users.UserName) continue;

                                        users.Department = reader["Department"].ToString().Trim();
                                        users.UserCredentials.HardwareID = reader["HardwareID"].ToString().Trim();
                                        users.UserCredentials.CPUID = reader["CPU_ID"].ToString().Trim();
                                        users.UserCredentials.HDD_Serial = reader["HDD_Serial"].ToString().Trim();
                                        users.UserCredentials.HDD_Name = reader["HDD_Name"].ToString().Trim();
                                        users.UserCredentials.HDD_ID = reader["HDD_ID"].ToString().Trim();
                                        users.UserCredentials.BIOS_SM = reader["BIOS_SM"].ToString().Trim();
                                        users.UserCredentials.BIOS_Serial = reader["BIOS_Serial"].ToString().Trim();
                                        users.UserCredentials.BIOS_Caption = reader["BIOS_Caption"].ToString().Trim();
                                        users.UserCredentials.BIOS_Maker = reader["BIOS_Maker"].ToString().Trim();
                                        users.UserCredentials.BIOS_ID = reader["BIOS_ID"].ToString().Trim();
                                        users.UserClass = reader["UserClass"].ToString().Trim();
                                        
                                        // Rep is the default role; UserType text not matched by
                                        // the switch below, including empty text, leaves it in
                                        // place.
                                        users.User = UserEnum.Rep;
                                        string userEnum = reader["UserType"].ToString().Trim();
                                        // Upper-casing makes the match ignore case, so "developer"
                                        // and "Developer" both reach the first case.
                                        switch (userEnum.ToUpper())
                                        {
                                            case "DEVELOPER":
                                                // A DEVELOPER row becomes Developer only for one
                                                // exact, case-sensitive user name; every other
                                                // DEVELOPER row is given Administrator instead.
                                                if (users.UserName == "SampleDev1") // Whitelist name for folks with account.
                                                {
                                                    users.User = UserEnum.Developer;
                                                    break;
                                                }
                                                users.User = UserEnum.Administrator;
                                                break;
                                            case "ADMINISTRATOR":
                                                users.User = UserEnum.Administrator;
                                                break;
                                            case "INTERNAL":
                                                users.User = UserEnum.Internal;
                                                break;
                                            case "SOLD":
                                                users.User = UserEnum.Sold;
                                                break;
                                        }
                                        users.RegNumber = reader["RegNumber"].ToString().Trim();
                                        users.PriceAdjustment = reader["PriceAdjustment"].ToString().Trim();
                                        // Pricing must parse as an integer; a NULL or empty column
                                        // gives empty text, Convert.ToInt32 throws, and the whole
                                        // load returns null.
                                        users.Pricing = System.Convert.ToInt32(reader["Pricing"].ToString().Trim());
                                        // AX and PM default to 0 for a database NULL; non-numeric
                                        // text still throws and ends the load with null.
                                        users.AX = reader["AX"] != System.DBNull.Value ? System.Convert.ToInt32(reader["AX"].ToString().Trim()) : 0;
                                        users.PM = reader["PM"] != System.DBNull.Value ? System.Convert.ToInt32(reader["PM"].ToString().Trim()) : 0;
                                        // Same rule as the single-user lookup: true only for the
                                        // exact text "1".
                                        users.KCDDWG = reader["KCDDWG"] != null && reader["KCDDWG"].ToString().Trim() == "1" ? true : false;
                                        // Active must parse as an integer as well; the query has
                                        // already limited rows to Active = '1'.
                                        users.Active = System.Convert.ToInt32(reader["Active"].ToString().Trim());
                                        // Add the entry to the list. 
                                        result.Add(users.ID, users);
                                    }
                                }
                            }
                        }
                    }
                }

                // Unlike the two lookups above, this method prints the connection state only when
                // ShowConsoleMessages is set.
                if (ShowConsoleMessages)
                {
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        System.Console.WriteLine(string.Format("SQL Connection Closed"));
                    }
                    else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    {
                        System.Console.WriteLine(string.Format("SQL Connection Open"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(string.Format("SelectPlayDesignerUsers Error:\n\n{0}", ex.Message));
                return null;
            }
            return result;
        }

        /// <summary>
        /// Reads every row of tableName and fills one VersionType, routing each row by its User
        /// column. Returns the filled object, an empty one if the connection does not open, and
        /// null on any exception.
        /// </summary>
        public static VersionType GetPlayDesignerApplicationData(string tableName)
        {
            VersionType version = new VersionType();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if(OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // There is no WHERE clause: the whole table is read, and rows whose User
                        // value has no case below are ignored.
                        string str = string.Format(@"SELECT * FROM [dbo].[{0}]", tableName);
                        using (var command1 = new System.Data.SqlClient.SqlCommand(str, sqlConnection))
                        {
                            using (SqlDataReader reader = command1.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string userCheck = reader["User"].ToString().Trim();
                                        // The match is exact and case-sensitive, and a later row
                                        // with the same User value overwrites the fields set by an
                                        // earlier one.
                                        switch (userCheck)
                                        {
                                            case "Rep":
                                                version.Application_Version = reader["Application_Version"].ToString().Trim();
                                                // The Rep row fills both the general Application_*
                                                // fields and the Rep_* copies, and its
                                                // Application_Updated text goes to both
                                                // Rep_Application_Date and Application_Updated.
                                                version.Rep_Application_Version = version.Application_Version;
                                                version.Application_Alpha = reader["Alpha"].ToString().Trim();
                                                version.Rep_Application_Filename = reader["Application_Filename"].ToString().Trim();
                                                version.Rep_Application_FileSize = reader["Application_Update_Size"].ToString().Trim();
                                                string appDate = reader["Application_Updated"].ToString().Trim();
                                                version.Rep_Application_Date = appDate;
                                                version.Application_Updated = appDate;
                                                version.MateTypeRulesVersion = reader["MateTypeRules"].ToString().Trim();
                                                version.ComponentDataVersion = reader["ComponentData"].ToString().Trim();
                                                version.FreightDataVersion = reader["FreightData"].ToString().Trim();
                                                version.FillerDataVersion = reader["FillerData"].ToString().Trim();
                                                version.ColorDataVersion = reader["ColorData"].ToString().Trim();
                                                version.ReplacementLogVersion = reader["ReplacementLog"].ToString().Trim();
                                                version.RevisionNotesVersion = reader["RevisionNotes"].ToString().Trim();
                                                // CustomData, RotoData and AXData are copied without
                                                // trimming, so any surrounding spaces are kept as
                                                // stored.
                                                version.CustomDataVersion = reader["CustomData"].ToString();
                                                version.RotoDataVersion = reader["RotoData"].ToString();
                                                version.AXDataVersion = reader["AXData"].ToString();
                                                break;
                                            // Internal and IT rows carry the same column set as
                                            // the Rep row and store it in their own Internal- and
                                            // IT-named fields.
                                            case "Internal":
                                                version.Internal_Application_Version = reader["Application_Version"].ToString();
                                                version.Internal_Alpha = reader["Alpha"].ToString().Trim();
                                                version.Internal_Application_Filename = reader["Application_Filename"].ToString();
                                                version.Internal_Application_FileSize = reader["Application_Update_Size"].ToString();
                                                version.Internal_Application_Date = reader["Application_Updated"].ToString();
                                                version.MateTypeRulesInternalVersion = reader["MateTypeRules"].ToString();
                                                version.ComponentDataInternalVersion = reader["ComponentData"].ToString();
                                                version.FreightDataInternalVersion = reader["FreightData"].ToString().Trim();
                                                version.FillerDataInternalVersion = reader["FillerData"].ToString();
                                                version.ColorDataInternalVersion = reader["ColorData"].ToString();
                                                version.ReplacementLogInternalVersion = reader["ReplacementLog"].ToString();
                                                version.CustomDataInternalVersion = reader["CustomData"].ToString();
                                                version.RotoDataInternalVersion = reader["RotoData"].ToString();
                                                version.AXDataInternalVersion = reader["AXData"].ToString();
                                                break;
                                            case "IT":
                                                version.IT_Application_Version = reader["Application_Version"].ToString();
                                                version.IT_Alpha = reader["Alpha"].ToString().Trim();
                                                version.IT_Application_Filename = reader["Application_Filename"].ToString();
                                                version.IT_Application_FileSize = reader["Application_Update_Size"].ToString();
                                                version.IT_Application_Date = reader["Application_Updated"].ToString();
                                                version.MateTypeRulesITVersion = reader["MateTypeRules"].ToString();
                                                version.ComponentDataITVersion = reader["ComponentData"].ToString();
                                                version.FreightDataITVersion = reader["FreightData"].ToString().Trim();
                                                version.FillerDataITVersion = reader["FillerData"].ToString();
                                                version.ColorDataITVersion = reader["ColorData"].ToString();
                                                version.ReplacementLogITVersion = reader["ReplacementLog"].ToString();
                                                version.CustomDataITVersion = reader["CustomData"].ToString();
                                                version.RotoDataITVersion = reader["RotoData"].ToString();
                                                version.AXDataITVersion = reader["AXData"].ToString();
                                                break;
                                            // Launcher, Library and LibraryUpdate rows use only
                                            // four columns: version, filename, updated text and
                                            // update size.
                                            case "Launcher":
                                                version.Launcher_Version = reader["Application_Version"].ToString();
                                                version.Launcher_Filename = reader["Application_Filename"].ToString();
                                                version.Launcher_Date = reader["Application_Updated"].ToString();
                                                version.Launcher_FileSize = reader["Application_Update_Size"].ToString();
                                                break;
                                            case "Points":
                                                // The Points row reuses the Application_Version
                                                // column for the Points text; the null-conditional
                                                // fallbacks give empty text when the reader returns
                                                // null.
                                                version.Points = reader["Application_Version"]?.ToString() ?? "";
                                                // Application_Updated must hold two segments joined
                                                // by '-'; each segment loses its first two
                                                // characters and the rest is parsed as a double.
                                                // Example: "ab1.5-cd2.0" splits into "ab1.5" and
                                                // "cd2.0", giving 1.5 and 2.0. Fewer than two
                                                // segments, a segment shorter than two characters,
                                                // or non-numeric text throws, and the method returns
                                                // null.
                                                string[] multipliers = (reader["Application_Updated"]?.ToString() ?? "").Split('-');
                                                version.Freestanding_Multiplier = System.Convert.ToDouble(multipliers[0].Substring(2, (multipliers[0].Length - 2)));
                                                version.SiteFurnishings_Multiplier = System.Convert.ToDouble(multipliers[1].Substring(2, (multipliers[1].Length - 2)));
                                                break;
                                            case "Library":
                                                version.Library_Version = reader["Application_Version"].ToString();
                                                version.Library_Filename = reader["Application_Filename"].ToString();
                                                version.Library_Date = reader["Application_Updated"].ToString();
                                                version.Library_Update_Size = reader["Application_Update_Size"].ToString();
                                                break;
                                            case "LibraryUpdate":
                                                version.LibraryUpdate_Version = reader["Application_Version"].ToString();
                                                version.LibraryUpdate_Filename = reader["Application_Filename"].ToString();
                                                version.LibraryUpdate_Date = reader["Application_Updated"].ToString();
                                                version.LibraryUpdate_Update_Size = reader["Application_Update_Size"].ToString();
                                                break;
                                            // These path rows take their value from the
                                            // Description column rather than from the version
                                            // columns.
                                            case "XML_Path_Internal":
                                                version.Internal_XML_Path = reader["Description"].ToString();
                                                break;
                                            case "XML_Path_IT":
                                                version.IT_XML_Path = reader["Description"].ToString();
                                                break;
                                            case "Update_Path_Internal":
                                                version.Update_Path_Internal = reader["Description"].ToString();
                                                break;
                                            case "Update_Path_IT":
                                                version.Update_Path_IT = reader["Description"].ToString();
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(string.Format("GetPlayDesignerApplicationData Error:\n\n{0}", ex.Message));
                // Any exception discards the partly filled version object.
                return null;
            }

            // Reached only when no exception occurred; the state message depends on
            // ShowConsoleMessages.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    System.Console.WriteLine(string.Format("SQL Connection Closed"));
                }
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    System.Console.WriteLine(string.Format("SQL Connection Open"));
                }
            }
            return version;
        }

        /// <summary>
        /// Returns the (Previous_Filename, Application_Filename) pair from the ForceUpdate row of
        /// tableName. Both strings are empty when no such row exists, the connection does not open,
        /// or an exception occurs.
        /// </summary>
        public static (string, string) GetPlayDesignerForceUpdateData(string tableName)
        {
            (string, string)  forceUpdate = (string.Empty, string.Empty);
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if(OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string userType = @"ForceUpdate";
                        // The User value is a fixed literal, so it is written into the SQL text
                        // directly instead of being passed as a parameter.
                        string str = string.Format(@"SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, userType);
                        using (var command1 = new System.Data.SqlClient.SqlCommand(str, sqlConnection))
                        {
                            using (SqlDataReader reader = command1.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // With several ForceUpdate rows, the last one read supplies
                                    // both values.
                                    while (reader.Read())
                                    {
                                        // A database NULL becomes empty text through ToString, so
                                        // an empty Item1 or Item2 can also mean a NULL column.
                                        forceUpdate.Item1 = reader["Previous_Filename"].ToString();
                                        forceUpdate.Item2 = reader["Application_Filename"].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(string.Format("GetPlayDesignerForceUpdateData Error:\n\n{0}", ex.Message));
                // Errors give the same empty pair as "no row found", so callers cannot tell the
                // two apart.
                return (string.Empty, string.Empty);
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    System.Console.WriteLine(string.Format("SQL Connection Closed"));
                }
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    System.Console.WriteLine(string.Format("SQL Connection Open"));
                }
            }
            // Callers receive the previous filename as Item1 and the current application filename
            // as Item2.
            return forceUpdate;
        }
    }
}
