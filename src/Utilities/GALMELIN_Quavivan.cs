/*
 * Reads and writes SQL Server tables through static helpers. Each helper builds a SqlConnection
 * from _SQL_Connection_String, opens it through OpenSQLConnection, runs one or more commands and
 * maps the rows into strings, dictionaries or data-structure objects. Most readers assign their
 * connection to the shared static sqlConnection field, dispose it with a using block and then log
 * its state, so the field's state after a call reflects whichever method assigned it last.
 * Failures are mostly caught and printed to the console and reported through a per-method value
 * such as false, an empty string, null, zero or DateTime.MinValue. GetUpdatedPricing keeps a cache
 * behind a lock and reloads it only when the PricingVersion timestamp on the server is newer than
 * the one stored at the last reload.
 */
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        /// <summary>
        /// Public accessor for the static salt field. GetPlayDesignerStatus passes salt as the key
        /// to Security.Decrypt, so a value set here changes what every later status check decrypts.
        /// </summary>
        public static string Salt { get => salt; set => salt = value; }

        /// <summary>
        /// Opens the connection unconditionally and reports how long Open took. Only a SqlException
        /// is caught, so any other exception from Open, such as one for a connection that is
        /// already open, goes to the caller.
        /// </summary>
        private static Boolean OpenSQLConnection1(SqlConnection connection)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            try
            {
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

                sw.Start();
                connection.Open();
                sw.Stop();

                // The time is rounded to two decimals before it is compared with "0". For example,
                // 0.004 s rounds to 0 and prints nothing, while 1.237 s prints as 1.24.
                double elapsed_time = Math.Round(sw.Elapsed.TotalSeconds, 2);
                if (elapsed_time.ToString() != "0") Console.WriteLine("GALMELIN_Quavivan connection took " + elapsed_time.ToString() + " seconds");

                return true;

            }
            catch (SqlException ex)
            {

                // Only error numbers 0, 1042 and 1045 print a message. Any other SqlException
                // number returns false without output.
                switch (ex.Number)
                {
                    case 0:
                        {
                            Console.WriteLine(String.Format("Error [{0}] - Cannot connect to Server: {1}.", ex.Number, _SRVDC));
                            break;
                        }
                    case 1042:
                        {
                            Console.WriteLine(String.Format("Error [{0}] - Cannot connect to Host.", ex.Number));
                            break;
                        }
                    case 1045:
                        {
                            Console.WriteLine(String.Format("Error [{0}] - Invalid Username or Password.", ex.Number));
                            break;
                        }
                }
                return false;
            }
#pragma warning restore CA1416 // Validate platform compatibility
        }
        /// <summary>
        /// The connection helper used by every method below. It opens the connection only when its
        /// State is not Open, so calling it twice on the same connection is harmless, and it turns
        /// any exception into a false result without logging anything.
        /// </summary>
        private static Boolean OpenSQLConnection(SqlConnection connection)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            try
            {
                // Any state other than Open, including Closed, Broken or Connecting, leads to an
                // Open call.
                if(connection.State != ConnectionState.Open) connection.Open();
                return true;
            }
            catch
            {
                // The exception is discarded, so callers see only false and the cause of the
                // failure is not printed.
                return false;
            }
        }
        /// <summary>
        /// Logs and closes the given connection. Only a SqlException is caught, and it is shown to
        /// the user in a WPF MessageBox rather than printed, before false is returned.
        /// </summary>
        private static Boolean CloseSQLConnection(SqlConnection connection)
        {
            try
            {
                Console.WriteLine("SQL Connection Closing");
                connection.Close();
                return true;
            }
            catch (SqlException ex1)
            {
                MessageBox.Show(ex1.Message);
                return false;
            }

        }

        /// <summary>
        /// Sets one field of the rows whose WhereField equals WhereValue. The names are bracketed
        /// into the statement; both values are passed as parameters.
        /// </summary>
        public static bool UpdateTableField(string tableName, string fieldName, string fieldValue, string WhereField, string WhereValue)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
                {
                    if (!OpenSQLConnection(cnn)) return false;

                    // Each name has every ']' doubled before it is wrapped in brackets, so it
                    // stays one identifier. For example, a field named a]b becomes [a]]b]. Only
                    // the two values travel as parameters.
                    string UpdateSQLString = string.Format("UPDATE [dbo].[{0}] SET [{1}] = @fieldValue WHERE [{2}] = @whereValue;", tableName.Replace("]", "]]"), fieldName.Replace("]", "]]"), WhereField.Replace("]", "]]"));

                    using (SqlCommand updateCommand = new SqlCommand(UpdateSQLString, cnn))
                    {
                        // fieldValue is trimmed before it is sent. A null fieldValue throws here,
                        // and the catch below turns that into false.
                        updateCommand.Parameters.AddWithValue("@fieldValue", fieldValue.Trim());
                        // A null WhereValue matches rows whose WhereField is an empty string, not
                        // rows where it is NULL.
                        updateCommand.Parameters.AddWithValue("@whereValue", WhereValue ?? string.Empty);
                        // The affected-row count is ignored, so an update that matches no rows
                        // still returns true.
                        updateCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("UpdateTableField Error:\n\n{0}", ex.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the current date and time from the SQL server. Returns DateTime.MinValue when the
        /// server cannot be reached.
        /// </summary>
        public static DateTime GetSQLServerTime()
        {
            // MinValue stays the result when the open fails, when the scalar is null or DBNull,
            // and when the query throws. Callers cannot tell these cases apart.
            DateTime serverTime = DateTime.MinValue;
            try
            {
                using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
                {
                    if (OpenSQLConnection(cnn))
                    {
                        // GETDATE() returns the server's local clock, which is not adjusted to the
                        // client's time zone.
                        using (SqlCommand command = new SqlCommand("SELECT GETDATE()", cnn))
                        {
                            object result = command.ExecuteScalar();
                            if (result != null && result != DBNull.Value) serverTime = (DateTime)result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetSQLServerTime Error: {0}", ex.Message));
            }
            return serverTime;
        }
#pragma warning restore CA1416 // Validate platform compatibility
        /// <summary>
        /// Decides whether the pricing cache must be reloaded by comparing the PricingVersion row
        /// for tableName with the timestamp of the last reload. It has no try/catch, so an
        /// exception from ExecuteScalar reaches GetUpdatedPricing and leaves the lock through the
        /// lock statement.
        /// </summary>
        private static bool IsPricingUpdated(string tableName, DateTime currentLastModified)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            using (var connection = new SqlConnection(_SQL_Connection_String))
            {
                if (!OpenSQLConnection(connection)) return true; // Default to refresh on failure

                string query = "SELECT LastModified FROM PricingVersion WHERE TableName = @TableName";
                using (var command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@TableName", tableName);
                    object result = command.ExecuteScalar();

                    if (result == null || result == DBNull.Value) return true; // Refresh if no entry exists

                    DateTime serverLastModified = (DateTime)result;
                    // The comparison is strict. With a cached 10:00 and a server 10:05 it returns
                    // true, and with equal values it returns false, so an unchanged table keeps
                    // its cache.
                    return serverLastModified > currentLastModified; // Refresh only if server timestamp is newer
                }
            }
#pragma warning restore CA1416 // Validate platform compatibility
        }
        /// <summary>
        /// Reads the same PricingVersion timestamp as IsPricingUpdated. It returns
        /// DateTime.MinValue when the connection cannot be opened or no row exists for tableName.
        /// </summary>
        private static DateTime GetServerLastModified(string tableName)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            using (var connection = new SqlConnection(_SQL_Connection_String))
            {
                if (!OpenSQLConnection(connection)) return DateTime.MinValue;

                string query = "SELECT LastModified FROM PricingVersion WHERE TableName = @TableName";
                using (var command = new SqlCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@TableName", tableName);
                    object result = command.ExecuteScalar();

                    return result != null && result != DBNull.Value ? (DateTime)result : DateTime.MinValue;
                }
            }
#pragma warning restore CA1416 // Validate platform compatibility
        }
        /// <summary>
        /// Returns pricing for tableName from a single cached dictionary guarded by _lock, so
        /// concurrent callers check and reload one at a time. The cache is reused only when it
        /// exists and IsPricingUpdated reports no newer server timestamp.
        /// </summary>
        public static Dictionary<string, PlayDesignerPricingExt> GetUpdatedPricing(string tableName)
        {
            lock (_lock)
            {
                // On the first call _cachedPricing is null, so the server check is skipped and the
                // data is loaded directly.
                if (_cachedPricing != null && !IsPricingUpdated(tableName, _lastModified))
                {
                    return _cachedPricing; // Return cached data if unchanged
                }

                // A null result leaves the previous cache and _lastModified untouched. Null is
                // still returned to this caller.
                var newPricing = GetPlayDesignerPricing(tableName);
                if (newPricing != null)
                {
                    _cachedPricing = newPricing;
                    // The timestamp is read in a second query after the data. If the row is
                    // missing, MinValue is stored, and the next IsPricingUpdated call reports a
                    // reload as needed again.
                    _lastModified = GetServerLastModified(tableName); // Fetch actual LastModified
                }

                return newPricing;
            }
        }

        /// <summary>
        /// Loads log rows from tableName and groups them by CompanyAbbrev, keeping reader order
        /// within each list. It returns an empty dictionary when the connection cannot be opened.
        /// It has no try/catch, so a missing column or a query error reaches the caller.
        /// </summary>
        public static Dictionary<string, List<KCDDWGLog>> GetKCDToDWGLogEntries(string tableName, string RepAbbrev)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            Dictionary<string, List<KCDDWGLog>> dict = new Dictionary<string, List<KCDDWGLog>>();
            // Overwrites the shared sqlConnection field. The using block below disposes it, so it
            // is closed once the method returns normally.
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    string query = string.Format("SELECT * FROM [dbo].[{0}]", tableName);
                    // An empty RepAbbrev reads every row. A null RepAbbrev is not equal to
                    // string.Empty, so it takes the filtered branch and, through the coalesce
                    // below, matches rows whose CompanyAbbrev is an empty string.
                    if (RepAbbrev != string.Empty)
                    {
                        query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [CompanyAbbrev] = @RepAbbrev", tableName);
                    }
                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        if (RepAbbrev != string.Empty) command.Parameters.AddWithValue("@RepAbbrev", (object)RepAbbrev ?? string.Empty);
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    KCDDWGLog item = new KCDDWGLog();

                                    // The indexer returns DBNull.Value rather than null for a NULL
                                    // column, and its text is empty. The null checks therefore
                                    // never choose the fallback, and NULL columns become empty
                                    // strings.
                                    string id = reader["ID"] != null ? reader["ID"].ToString().Trim() : "-1";
                                    int i = 0;
                                    Int32.TryParse(id, out i);
                                    // TryParse leaves i at 0 when the text is not an integer, so
                                    // both an unparsable ID and a stored ID of 0 end up as -1.
                                    item.ID = i != 0 ? i : -1;
                                    string date = reader["Date"] != null ? reader["Date"].ToString().Trim() : string.Empty;
                                    item.Date = date;
                                    string username = reader["UserName"] != null ? reader["UserName"].ToString().Trim() : string.Empty;
                                    item.UserName = username;
                                    string companyabbrev = reader["CompanyAbbrev"] != null ? reader["CompanyAbbrev"].ToString().Trim() : string.Empty;
                                    item.CompanyAbbrev = companyabbrev;
                                    string filename = reader["FileName"] != null ? reader["FileName"].ToString().Trim() : string.Empty;
                                    item.FileName = filename;
                                    string sourcedirectory = reader["SourceDirectory"] != null ? reader["SourceDirectory"].ToString().Trim() : string.Empty;
                                    item.SourceDirectory = sourcedirectory;
                                    string filesize = reader["FileSize"] != null ? reader["FileSize"].ToString().Trim() : string.Empty;
                                    item.FileSize = filesize;

                                    // Rows with an empty CompanyAbbrev are grouped together under
                                    // the empty-string key.
                                    if (!dict.ContainsKey(item.CompanyAbbrev))
                                    {
                                        dict.Add(item.CompanyAbbrev, new List<KCDDWGLog>() { item });
                                    }
                                    else
                                    {
                                        dict[item.CompanyAbbrev].Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return dict;

#pragma warning restore CA1416 // Validate platform compatibility
        }
        /// <summary>
        /// Looks up one column value in the rows where fieldName equals fieldValue. The value from
        /// the last row read wins. If no row matches, the connection fails to open or any exception
        /// occurs, an empty string is returned, so "not found" and "failed" look the same.
        /// </summary>
        public static String GetTableData(String tableName, String fieldName, String fieldValue, String targetField)
        {
            String target = string.Empty;
            try
            {
#pragma warning disable CA1416 // Validate platform compatibility
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // The table and column names are placed inside brackets as given, without the ']'
                // doubling used in UpdateTableField. Only fieldValue is a parameter.
                string query = string.Format("SELECT [{2}] FROM [dbo].[{0}] WHERE [{1}] = @FieldValue", tableName, fieldName, targetField);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            // A null fieldValue is sent as an empty string, so it matches
                            // empty-string rows, not NULL ones.
                            command.Parameters.AddWithValue("@FieldValue", (object)fieldValue ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Reading by targetField requires the selected column's
                                        // name to match it. A NULL value reads as DBNull and
                                        // yields an empty string.
                                        target = reader[targetField].ToString().Trim();
                                    }
                                }
                            }
                        }
                    }
                }

#pragma warning restore CA1416 // Validate platform compatibility
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetTableData Error:\n\n{0}", ex.Message));
                return string.Empty;
            }
            return target;
        }
        /// <summary>
        /// Column-oriented query. It returns one list per column, where position k in every list
        /// comes from row k. Zero matching rows give an empty dictionary with no keys. Any
        /// exception, including a null whereFields or RequiredData list, gives null.
        /// </summary>
        public static Dictionary<string, List<string>> GetTableData
            (String tableName, List<(string, string)> whereFields, List<string> RequiredData)
        {
            Dictionary<string, List<string>> targetValues = new Dictionary<string, List<string>>();
            try
            {
#pragma warning disable CA1416 // Validate platform compatibility
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                String where = string.Empty;
                // Builds the WHERE text with numbered parameters. For example,
                // [("A","x"),("B","y")] becomes "[A] = @where1 AND [B] = @where2", and the values
                // bind to @where1 and @where2 below in the same order.
                if(whereFields.Count >= 1)
                {
                    int i = 1;
                    foreach(var f in whereFields)
                    {
                        if (whereFields.Count >= 1 && i == 1)
                            where += string.Format(@"[{0}] = @where{1}", f.Item1, i);
                        else if (whereFields.Count > 1 && i > 1)
                            where += string.Format(@" AND [{0}] = @where{1}", f.Item1, i);
                        i++;
                    }
                }

                String requiredFields = "*";
                // An empty RequiredData list, or one whose first entry is "*", selects every
                // column, and any later entries are then ignored. For example, ["C","D"] becomes
                // "[C], [D]".
                if(RequiredData.Count >= 1 && RequiredData.First() != "*")
                {
                    int i = 1;
                    requiredFields = string.Empty;
                    foreach(var f in RequiredData)
                    {
                        if (i == 1) requiredFields += string.Format(@"[{0}]", f);
                        else
                        {
                            requiredFields += string.Format(@", [{0}]", f);
                        }
                        i++;
                    }
                }

                // An empty whereFields list leaves where empty, so no WHERE clause is added and
                // every row of the table is returned.
                string query = "SELECT " + requiredFields + " FROM [dbo].[" + tableName + "]" + (where != string.Empty ? " WHERE " + where : string.Empty);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            // Parameter numbering must start at 1 and follow the same list order
                            // as the WHERE builder above, or values would bind to the wrong
                            // columns.
                            int p = 1;
                            foreach (var f in whereFields)
                            {
                                command.Parameters.AddWithValue("@where" + p, (object)f.Item2 ?? string.Empty);
                                p++;
                            }
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // With "*", the keys are the result-set column names from
                                        // GetName. Otherwise they are the RequiredData entries,
                                        // which must match the selected column names for
                                        // reader[key] to succeed.
                                        foreach(var key in (requiredFields == "*" ? Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList() : RequiredData))
                                        {
                                            if(!targetValues.ContainsKey(key))
                                            {
                                                // Values are trimmed text. A NULL column adds an
                                                // empty string, which keeps the lists aligned by
                                                // row.
                                                targetValues.Add(key, new List<string> { reader[key].ToString().Trim() });
                                            }
                                            else targetValues[key].Add(reader[key].ToString().Trim());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

#pragma warning restore CA1416 // Validate platform compatibility
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetTableData Error:\n\n{0}", ex.Message));
                return null;
            }
            return targetValues;
        }

        /// <summary>
        /// Fills one VersionType from a settings table by running a separate query for each User
        /// key. The queries share one open connection, and each reader is disposed before the next
        /// command runs, because a connection can hold only one open reader unless MARS is enabled.
        /// The method has no try/catch, so a missing column or a bad value propagates to the
        /// caller.
        /// </summary>
        public static VersionType GetPDApplicationData(String tableName)
        {
            VersionType targetValues = new VersionType();
            String name = "Rep";
#pragma warning disable CA1416 // Validate platform compatibility
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    name = "Rep";
                    // The User value is a fixed literal inside the text. Only tableName varies
                    // from outside.
                    string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // In every block below, each row read overwrites the same
                                    // properties, so the last matching row wins. Properties whose
                                    // key has no row keep the defaults of a new VersionType.
                                    targetValues.Application_Version = reader["Application_Version"].ToString().Trim();
                                    // The Rep row supplies both the general and the Rep-specific
                                    // version and date. The Rep values are trimmed, while most
                                    // values in the following blocks are stored untrimmed.
                                    targetValues.Rep_Application_Version = targetValues.Application_Version;
                                    targetValues.Application_Alpha = reader["Alpha"].ToString().Trim();
                                    targetValues.Rep_Application_Filename = reader["Application_Filename"].ToString().Trim();
                                    targetValues.Rep_Application_FileSize = reader["Application_Update_Size"].ToString().Trim();
                                    string date = reader["Application_Updated"].ToString().Trim();
                                    targetValues.Rep_Application_Date = date;
                                    targetValues.Application_Updated = date;
                                    targetValues.MateTypeRulesVersion = reader["MateTypeRules"].ToString().Trim();
                                    targetValues.ComponentDataVersion = reader["ComponentData"].ToString().Trim();
                                    targetValues.FreightDataVersion = reader["FreightData"].ToString().Trim();
                                    targetValues.FillerDataVersion = reader["FillerData"].ToString().Trim();
                                    targetValues.ColorDataVersion = reader["ColorData"].ToString().Trim();
                                    targetValues.ReplacementLogVersion = reader["ReplacementLog"].ToString().Trim();
                                    targetValues.RevisionNotesVersion = reader["RevisionNotes"].ToString().Trim();
                                    targetValues.CustomDataVersion = reader["CustomData"].ToString();
                                    targetValues.RotoDataVersion = reader["RotoData"].ToString();
                                    targetValues.AXDataVersion = reader["AXData"].ToString();
                                }
                            }
                        }
                    }

                    // The same connection is reused for every key, relying on the previous reader
                    // having been disposed by its using block.
                    name = "Internal";
                    query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    targetValues.Internal_Application_Version = reader["Application_Version"].ToString();
                                    targetValues.Internal_Alpha = reader["Alpha"].ToString().Trim();
                                    targetValues.Internal_Application_Filename = reader["Application_Filename"].ToString();
                                    targetValues.Internal_Application_FileSize = reader["Application_Update_Size"].ToString();
                                    targetValues.Internal_Application_Date = reader["Application_Updated"].ToString();
                                    targetValues.MateTypeRulesInternalVersion = reader["MateTypeRules"].ToString();
                                    targetValues.ComponentDataInternalVersion = reader["ComponentData"].ToString();
                                    targetValues.FreightDataInternalVersion = reader["FreightData"].ToString().Trim();
                                    targetValues.FillerDataInternalVersion = reader["FillerData"].ToString();
                                    targetValues.ColorDataInternalVersion = reader["ColorData"].ToString();
                                    targetValues.ReplacementLogInternalVersion = reader["ReplacementLog"].ToString();
                                    targetValues.CustomDataInternalVersion = reader["CustomData"].ToString();
                                    targetValues.RotoDataInternalVersion = reader["RotoData"].ToString();
                                    targetValues.AXDataInternalVersion = reader["AXData"].ToString();
                                }
                            }
                        }
                    }

                    name = "IT";
                    query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    targetValues.IT_Application_Version = reader["Application_Version"].ToString();
                                    targetValues.IT_Alpha = reader["Alpha"].ToString().Trim();
                                    targetValues.IT_Application_Filename = reader["Application_Filename"].ToString();
                                    targetValues.IT_Application_FileSize = reader["Application_Update_Size"].ToString();
                                    targetValues.IT_Application_Date = reader["Application_Updated"].ToString();
                                    targetValues.MateTypeRulesITVersion = reader["MateTypeRules"].ToString();
                                    targetValues.ComponentDataITVersion = reader["ComponentData"].ToString();
                                    targetValues.FreightDataITVersion = reader["FreightData"].ToString().Trim();
                                    targetValues.FillerDataITVersion = reader["FillerData"].ToString();
                                    targetValues.ColorDataITVersion = reader["ColorData"].ToString();
                                    targetValues.ReplacementLogITVersion = reader["ReplacementLog"].ToString();
                                    targetValues.CustomDataITVersion = reader["CustomData"].ToString();
                                    targetValues.RotoDataITVersion = reader["RotoData"].ToString();
                                    targetValues.AXDataITVersion = reader["AXData"].ToString();
                                }
                            }
                        }
                    }

                    name = "Launcher";
                    query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    targetValues.Launcher_Version = reader["Application_Version"].ToString();
                                    targetValues.Launcher_Filename = reader["Application_Filename"].ToString();
                                    targetValues.Launcher_Date = reader["Application_Updated"].ToString();
                                    targetValues.Launcher_FileSize = reader["Application_Update_Size"].ToString();
                                }
                            }
                        }
                    }

                    name = "Points";
                    query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // Application_Version is stored as the Points text. The ?. and
                                    // ?? operators only guard against null, and a NULL column
                                    // arrives as DBNull and yields an empty string.
                                    targetValues.Points = reader["Application_Version"]?.ToString() ?? "";
                                    // Application_Updated is split on '-'. Each of the first two
                                    // parts loses its first two characters and is parsed as a
                                    // double. For example, "ab1.5-cd2" gives 1.5 and 2.
                                    var DateString = (reader["Application_Updated"]?.ToString() ?? "").Split('-');

                                    targetValues.Freestanding_Multiplier = Convert.ToDouble(DateString[0].Substring(2, DateString[0].Length - 2));
                                    targetValues.SiteFurnishings_Multiplier = Convert.ToDouble(DateString[1].Substring(2, DateString[1].Length - 2));
                                }
                            }
                        }
                    }

                    name = "XML_Path_Internal";
                    query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    targetValues.Internal_XML_Path = reader["Description"].ToString();
                                }
                            }
                        }
                    }

                    name = "XML_Path_IT";
                    query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    targetValues.IT_XML_Path = reader["Description"].ToString();
                                }
                            }
                        }
                    }

                    name = "Update_Path_Internal";
                    query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    targetValues.Update_Path_Internal = reader["Description"].ToString();
                                }
                            }
                        }
                    }

                    name = "Update_Path_IT";
                    query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    targetValues.Update_Path_IT = reader["Description"].ToString();
                                }
                            }
                        }
                    }

                    name = "PMForceUpdate";
                    query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, name);

                    using (SqlCommand command = new SqlCommand(query, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // Previous_Filename and Application_Filename of the
                                    // PMForceUpdate row feed the remote and development
                                    // force-update values respectively.
                                    targetValues.RemoteForceUpdate = reader["Previous_Filename"].ToString();
                                    targetValues.DevForceUpdate = reader["Application_Filename"].ToString();
                                }
                            }
                        }
                    }
                }
            }

            // After the using block the connection is disposed, so when the open succeeded this
            // normally logs "Closed".
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("SQL Connection Closed"));
#pragma warning disable CA1416 // Validate platform compatibility
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("SQL Connection Open"));
#pragma warning restore CA1416 // Validate platform compatibility
            }
#pragma warning restore CA1416 // Validate platform compatibility
            return targetValues;
        }
        /// <summary>
        /// Returns the comma-separated Description of the DesignMgr row as a list. Entries are not
        /// trimmed individually, so "A, B" gives "A" and " B", and an empty Description gives one
        /// empty string. It returns an empty list when there is no row and null on any exception.
        /// </summary>
        public static List<String> GetDesignMgrs(string tableName)
        {
            List<String> dms = new List<String>();
            try
            {
#pragma warning disable CA1416 // Validate platform compatibility
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User]='DesignMgr'", tableName);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        String DMs = reader["Description"].ToString().Trim();
                                        List<String> values = DMs.Split(',').ToList();
                                        // Each row replaces the list, so with several DesignMgr
                                        // rows only the last one is kept.
                                        dms = values;
                                    }
                                }
                            }
                        }
                    }
                }

#pragma warning restore CA1416 // Validate platform compatibility
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetDesignMgrs Error:\n\n{0}", ex.Message));
                return null;
            }

            // Logs the connection state on every successful return, regardless of
            // ShowConsoleMessages.
            if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDesignMgrs > Connection Closed"));
#pragma warning disable CA1416 // Validate platform compatibility
            else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDesignMgrs > Connection Open"));
#pragma warning restore CA1416 // Validate platform compatibility
            return dms;
        }
        /// <summary>
        /// Parses the Description of the MaxHoldToWeeks row as an integer. A missing row, a failed
        /// open and a parse error (including empty text) all give 0, the same as a stored 0.
        /// </summary>
        public static Int32 GetMaxHoldToWeeks(string tableName)
        {
            Int32 MaxHoldToWeeks = 0;
            try
            {
#pragma warning disable CA1416 // Validate platform compatibility
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User]='MaxHoldToWeeks'", tableName);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        String MaxHold = reader["Description"].ToString().Trim();
                                        // Convert.ToInt32 throws a FormatException for text such
                                        // as "" or "4 weeks". The catch below converts that into
                                        // 0.
                                        MaxHoldToWeeks = Convert.ToInt32(MaxHold);
                                    }
                                }
                            }
                        }
                    }
                }
            
#pragma warning restore CA1416 // Validate platform compatibility
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetMaxHoldToWeeks Error:\n\n{0}", ex.Message));
                return 0;
            }
            if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetMaxHoldToWeeks > Connection Closed"));
#pragma warning disable CA1416 // Validate platform compatibility
            else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetMaxHoldToWeeks > Connection Open"));
#pragma warning restore CA1416 // Validate platform compatibility
            return MaxHoldToWeeks;
        }


        /// <summary>
        /// Returns the rows of tableName that are filtered on Active = '1' as ListType items in
        /// reader order. Any exception, including one from an integer conversion below, discards
        /// the whole list and returns null.
        /// </summary>
        public static List<SQLTables.ListType> GetListTypeFromDatabase(String tableName)
        {
            List<SQLTables.ListType> targetValues = new List<SQLTables.ListType>();
            try
            {
#pragma warning disable CA1416 // Validate platform compatibility
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active] = '1'", tableName);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        SQLTables.ListType item = new SQLTables.ListType();

                                        item.ID = reader["ID"].ToString().Trim();
                                        item.Type = reader["Type"] != null ? reader["Type"].ToString().Trim() : string.Empty;
                                        // A NULL Active, UserDeletable or UserModifiable column
                                        // reads as DBNull with empty text, so Convert.ToInt32
                                        // throws and the method returns null rather than using the
                                        // 0 fallback.
                                        item.Active = reader["Active"] != null ? Convert.ToInt32(reader["Active"].ToString().Trim()) : 0;
                                        item.UserDeletable = reader["UserDeletable"] != null ? Convert.ToInt32(reader["UserDeletable"].ToString().Trim()) : 0;
                                        item.UserModifiable = reader["UserModifiable"] != null ? Convert.ToInt32(reader["UserModifiable"].ToString().Trim()) : 0;

                                        targetValues.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }

#pragma warning restore CA1416 // Validate platform compatibility
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetListTypeFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }
#pragma warning disable CA1416 // Validate platform compatibility
            // The connection state is logged only when ShowConsoleMessages is set, unlike
            // GetDesignMgrs and GetMaxHoldToWeeks.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("SQL Connection Open"));
            }
#pragma warning restore CA1416 // Validate platform compatibility
            return targetValues;
        }
        /// <summary>
        /// Same mapping as GetListTypeFromDatabase, but it returns every row, active or not. The
        /// same NULL-column behaviour leads to a null result.
        /// </summary>
        public static List<SQLTables.ListType> GetAllListTypesFromDatabase(String tableName)
        {
            // Requests for "SurfacingDepthLF" read the "SurfacingDepth" table instead, so both
            // names return the same rows.
            if (tableName == "SurfacingDepthLF") tableName = "SurfacingDepth";

            List<SQLTables.ListType> targetValues = new List<SQLTables.ListType>();
            try
            {
#pragma warning disable CA1416 // Validate platform compatibility
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        SQLTables.ListType item = new SQLTables.ListType();

                                        item.ID = reader["ID"].ToString().Trim();
                                        item.Type = reader["Type"] != null ? reader["Type"].ToString().Trim() : string.Empty;
                                        item.Active = reader["Active"] != null ? Convert.ToInt32(reader["Active"].ToString().Trim()) : 0;
                                        item.UserDeletable = reader["UserDeletable"] != null ? Convert.ToInt32(reader["UserDeletable"].ToString().Trim()) : 0;
                                        item.UserModifiable = reader["UserModifiable"] != null ? Convert.ToInt32(reader["UserModifiable"].ToString().Trim()) : 0;

                                        // When PDU.Dev is set, the "Graphics Revision" entry is
                                        // returned as active whatever its stored Active value.
                                        if (PDU.Dev && item.Type == "Graphics Revision")
                                            item.Active = 1;

                                        targetValues.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }

#pragma warning restore CA1416 // Validate platform compatibility
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetAllListTypesFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }
#pragma warning disable CA1416 // Validate platform compatibility
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("SQL Connection Open"));
            }
#pragma warning restore CA1416 // Validate platform compatibility
            return targetValues;
        }
        /// <summary>
        /// Reports true when any row of a table whose name comes from Security.Decrypt with salt
        /// holds a status that decrypts to the expected value. It also sets Security.ByteKey as a
        /// side effect. Any exception is printed and gives false. A failed open gives false and
        /// leaves ByteKey unchanged.
        /// </summary>
        internal static Boolean GetPlayDesignerStatus()
        {
            Boolean result = false;

            try
            {
#pragma warning disable CA1416 // Validate platform compatibility

                // Holds the number read from the last row processed, which is not necessarily the
                // row whose status matched.
                Int32 _ByteKey = 0;

                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

                // The table name and every column name used below are produced at run time by
                // Security.Decrypt. Changing salt through the Salt property therefore changes
                // which table and columns are read.
                String table = Security.Decrypt("", salt);
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", table);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    sw.Start();
                                    while (reader.Read())
                                    {
                                        String tableField = Security.Decrypt("", salt);
                                        String valueField = Security.Decrypt("", salt);
                                        // The expected status is decrypted with valueField as its
                                        // key instead of salt.
                                        String valueCompare = Security.Decrypt("", valueField);

                                        String descriptionField = Security.Decrypt("", salt);

                                        // This column's text is decrypted with salt and then
                                        // parsed as an integer. A value that does not parse
                                        // throws, and the catch returns false before ByteKey is
                                        // updated.
                                        _ByteKey = Convert.ToInt32(Security.Decrypt(reader[tableField].ToString().Trim(), salt));

                                        String Status = reader[descriptionField].ToString().Trim();
                                        // The row's status is decrypted with valueField and
                                        // compared with valueCompare. Once a row matches, result
                                        // stays true for the remaining rows.
                                        if (Security.Decrypt(Status, valueField) == valueCompare) result = true;
                                    }
                                    sw.Stop();

                                    // On a match, ByteKey takes the last parsed number. Otherwise
                                    // the existing ByteKey is incremented by one, so it only
                                    // changes when the reader was opened.
                                    if (result) Security.ByteKey = _ByteKey;
                                    else Security.ByteKey = Security.ByteKey + 1;

                                }
                            }
                        }
                    }
                }

                if (ShowConsoleMessages)
                {
                    if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("SQL Connection Closed"));
#pragma warning disable CA1416 // Validate platform compatibility
                    else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("SQL Connection Open"));
#pragma warning restore CA1416 // Validate platform compatibility
                }

#pragma warning restore CA1416 // Validate platform compatibility
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPlayDesignerStatus Error:\n\n{0}", ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Collects the rows whose User contains "PromoBox" as name/value pairs keyed by the
        /// trimmed User text. It returns null on any exception and an empty dictionary when nothing
        /// matches or the open fails.
        /// </summary>
        public static Dictionary<string, FieldType> GetPromoBoxInformation(String tableName)
        {
            Dictionary<string, FieldType> targetValues = new Dictionary<string, FieldType>();
            try
            {
#pragma warning disable CA1416 // Validate platform compatibility
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // LIKE with a '%' on both sides matches "PromoBox" anywhere in the User
                        // value, not only as a prefix.
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] like '%PromoBox%'", tableName);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        FieldType newField = new FieldType();

                                        newField.Name = reader["User"].ToString().Trim();
                                        newField.Value = reader["Description"].ToString().Trim();

                                        // When two rows trim to the same User name, the first one
                                        // read is kept and later ones are skipped.
                                        if (!targetValues.ContainsKey(newField.Name)) targetValues.Add(newField.Name, newField);
                                    }
                                }
                            }
                        }
                    }
                }

#pragma warning restore CA1416 // Validate platform compatibility
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPromoBoxInformation Error:\n\n{0}", ex.Message));
                return null;
            }
            // Logged on every successful return, regardless of ShowConsoleMessages, under the
            // label "GetPromoInformation".
            if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetPromoInformation > Connection Closed"));
#pragma warning disable CA1416 // Validate platform compatibility
            else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetPromoInformation > Connection Open"));
#pragma warning restore CA1416 // Validate platform compatibility

            return targetValues;
        }
    }
}
