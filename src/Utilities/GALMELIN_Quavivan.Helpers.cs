/*
 * Static helpers that run SQL against tables whose names the caller passes in: row counts and
 * duplicate-key checks, readers that turn rows into parts, lead times, permissions, pricing and
 * freight quotes, and deletes, inserts and column-by-column updates. Each statement built here
 * puts the caller's table name in square brackets with any ']' doubled, and passes row values as
 * parameters. Every reader opens its own connection per call, many of them through the class-wide
 * sqlConnection field, and answers failure with a default: -1, an empty string or list, or null.
 * Writers report failure by returning false or an error message from their own catch, and most
 * updates go through UpdateTableField one column at a time, so a failure part way leaves the
 * earlier columns written.
 */
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        #region Table Functions

        /// <summary>
        /// Counts the rows of the table. Returns -1 when the count cannot be read.
        /// </summary>
        public static int GetRecordCount(string tableName)
        {
            // -1 is kept when OpenSQLConnection returns false or the query throws, so a caller can
            // tell a failed read from an empty table, which gives 0.
            int count = -1;

            try
            {
                using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
                {
                    if (OpenSQLConnection(cnn))
                    {
                        // Doubling ']' keeps the name inside one bracketed identifier: a table
                        // name "Parts]X" becomes "[Parts]]X]" in the statement. The same escaping
                        // is used for every caller-supplied table and column name in this file.
                        string query = string.Format("SELECT COUNT(*) FROM [dbo].[{0}]", tableName.Replace("]", "]]"));
                        using (SqlCommand command = new SqlCommand(query, cnn))
                        {
                            // COUNT(*) always returns exactly one row, so ExecuteScalar gives the
                            // count itself, which is converted to int.
                            count = Convert.ToInt32(command.ExecuteScalar());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is written to the console; the method then returns -1.
                Console.WriteLine(string.Format("GetRecordCount Error:\n\n{0}", ex.Message));
            }

            return count;
        }

        /// <summary>
        /// Returns every value of keyField that stands in more than one row of the table.
        /// </summary>
        public static List<string> GetDuplicateKeys(string tableName, string keyField)
        {
            // The list is returned empty after any failure, so an empty result means either no
            // duplicates or a failed read.
            List<string> duplicates = new List<string>();

            try
            {
                using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
                {
                    if (OpenSQLConnection(cnn))
                    {
                        // The rows are grouped on the key and only groups of two or more are kept:
                        // keys A, B, A, C, C give A and C. Rows whose key is NULL form a single
                        // group, so several NULL keys come back as one empty string.
                        string query = string.Format("SELECT [{1}] FROM [dbo].[{0}] GROUP BY [{1}] HAVING COUNT(*) > 1", tableName.Replace("]", "]]"), keyField.Replace("]", "]]"));
                        using (SqlCommand command = new SqlCommand(query, cnn))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // The column is read back by keyField because the SELECT
                                    // returns only that column under its own name. A NULL key
                                    // arrives as DBNull.Value, whose text is empty.
                                    duplicates.Add(reader[keyField].ToString().Trim());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetDuplicateKeys Error:\n\n{0}", ex.Message));
            }

            return duplicates;
        }

        /// <summary>
        /// Returns the part numbers listed in an internal-only table. Null only after an
        /// exception.
        /// </summary>
        internal static List<string> GetInternalOnlyParts(string tableName)
        {
            // The list starts empty; it is what comes back when OpenSQLConnection returns false,
            // while null is kept for the exception path.
            List<string> parts = new List<string>();

            try
            {
                // The new connection is stored in the class-wide sqlConnection field, which the
                // other readers in this file also reassign on each call.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    // The using block starts only after the open succeeded, and it closes the
                    // connection once the rows are read.
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // A NULL part number reaches this line as DBNull.Value,
                                        // not null, and its text is empty, so the next test drops
                                        // it.
                                        string partNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        // Empty part numbers are skipped and repeats are kept
                                        // once: rows "A", "", "A", "B" give ["A", "B"].
                                        if (partNumber != string.Empty && !parts.Contains(partNumber))
                                            parts.Add(partNumber);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetInternalOnlyParts Error:\n\n{0}", ex.Message));
                // Null marks an exception and differs from an empty list, which means no
                // internal-only parts; GetPartsFromDatabase stops its load on null.
                return null;
            }

            return parts;
        }

        /// <summary>
        /// Returns every FQNumber stored in the table, for the uniqueness check of a new number.
        /// </summary>
        internal static List<string> GetFQNumbers(string tableName)
        {
            // Unlike GetInternalOnlyParts, this list keeps repeats and empty values, so a
            // uniqueness check against it sees every stored row.
            List<string> fqNumbers = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT [FQNumber] FROM [dbo].[{0}]", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // A NULL FQNumber becomes an empty string here rather than
                                        // being skipped.
                                        fqNumbers.Add(reader["FQNumber"].ToString().Trim());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // No null is returned here: after an exception the caller gets the numbers read
                // before the failure, possibly none.
                Console.WriteLine(string.Format("GetFQNumbers Error:\n\n{0}", ex.Message));
            }

            return fqNumbers;
        }

        #endregion

        #region Parts Functions

        /// <summary>
        /// Builds one part from the current row of the reader.
        /// </summary>
        private static PartsTableExt ReadPart(SqlDataReader reader)
        {
            // Columns are read by name, so a column missing from the table makes the indexer
            // throw; the calling reader's catch then returns null for the whole load.
            PartsTableExt part = new PartsTableExt();
            // ID is kept as text; a NULL ID becomes an empty string.
            part.ID = reader["ID"].ToString().Trim();
            // A database NULL arrives as DBNull.Value, whose text is empty, so NULL text columns
            // in this method end up as empty strings.
            part.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
            part.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
            part.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
            part.LeadTimeDays = reader["LeadTimeDays"] != DBNull.Value ? Convert.ToInt32(reader["LeadTimeDays"].ToString().Trim()) : 28; // forcing all parts to have a default leadtime of 28 days
            part.Price = reader["Price"] != DBNull.Value ? Convert.ToDouble(reader["Price"].ToString().Trim()) : 0.0;
            part.Weight = reader["Weight"] != DBNull.Value ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0.0;
            part.Discount = reader["Discount"] != DBNull.Value ? Convert.ToDouble(reader["Discount"].ToString().Trim()) : 0.0;
            // MaxQty is tested on its trimmed text instead of DBNull, so NULL, blank and
            // whitespace-only values all give 0.
            part.MaxQty = reader["MaxQty"] != null && reader["MaxQty"].ToString().Trim() != string.Empty ? Convert.ToDouble(reader["MaxQty"].ToString().Trim()) : 0;
            part.Qty = reader["Qty"] != DBNull.Value ? Convert.ToDouble(reader["Qty"].ToString().Trim()) : 0;
            part.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
            part.Category = reader["Category"] != null ? reader["Category"].ToString().Trim() : string.Empty;
            part.Manufacturer = reader["Manufacturer"] != null ? reader["Manufacturer"].ToString().Trim() : string.Empty;
            part.Selectable = reader["Selectable"] != null ? reader["Selectable"].ToString().Trim() : string.Empty;
            part.Thumbnail = reader["Thumbnail"] != null ? reader["Thumbnail"].ToString().Trim() : string.Empty;
            part.FullImage = reader["FullImage"] != null ? reader["FullImage"].ToString().Trim() : string.Empty;
            part.LeadTime = reader["LeadTime"] != null ? reader["LeadTime"].ToString().Trim() : string.Empty;
            // temp receives the parse result for Surcharge below.
            double temp;
            if (reader["Surcharge"] != null)
            {
                // TryParse sets temp to 0 when the text does not parse, so a NULL or non-numeric
                // surcharge becomes 0 without throwing, unlike Price, Weight and Discount above.
                double.TryParse(reader["Surcharge"].ToString().Trim(), out temp);
                part.Surcharge = temp;
            }
            else
                part.Surcharge = 0;

            // Active stays as text; GetPartsFromDatabase compares it with "0" to mark inactive
            // parts.
            part.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : string.Empty;

            return part;
        }

        /// <summary>
        /// Loads the parts table keyed by part number, each part with its kit sub-items. Inactive
        /// parts are included only when showInactive is true, with their key prefixed by "__" as
        /// in GetDisabledPartsFromDatabase. Internal-only parts are left out for users whose class
        /// is not QUAVIVAN. Null only after an exception; callers retry on null.
        /// </summary>
        internal static Dictionary<string, PartsTableExt> GetPartsFromDatabase(bool showInactive, string tableName)
        {
            // The kit sub-items are loaded before the parts so each part can take its list while
            // its row is read.
            Dictionary<string, List<PurchasesPartsDetailExt>> partsSubItemsDictionary = GetPartsSubItemsFromDatabase();
            // The loop waits and repeats the read until it gets a dictionary; there is no attempt
            // limit, so this call blocks for as long as the sub-items read keeps returning null.
            while (partsSubItemsDictionary == null)
            {
                Utilities.ThreadDelay();
                partsSubItemsDictionary = GetPartsSubItemsFromDatabase();
            }

            Dictionary<string, PartsTableExt> partsDictionary = new Dictionary<string, PartsTableExt>();
            try
            {
                // The class-wide _InternalOnlyParts list is refreshed from the "InternalOnlyParts"
                // table on every load. A null list means that read threw, and the parts query is
                // not run at all.
                _InternalOnlyParts = GetInternalOnlyParts("InternalOnlyParts");
                if (_InternalOnlyParts == null) return null;

                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // With showInactive false the filter keeps only rows whose Active is '1',
                        // so the "__" prefix below only comes into play when showInactive is true.
                        string query = showInactive ? string.Format("SELECT * FROM [dbo].[{0}]", tableName.Replace("]", "]]")) : string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1'", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // The internal-only checks use the trimmed part number as
                                        // stored, before any "__" prefix is added.
                                        string partNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;

                                        // The class is compared in upper case, so "quavivan" and
                                        // "Quavivan" also see internal-only parts; any other class
                                        // skips them.
                                        if (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" && _InternalOnlyParts.Contains(partNumber))
                                            continue;
                                        // When _InternalOnlyTest is set, internal-only parts are
                                        // skipped for every user, including the QUAVIVAN class.
                                        if (_InternalOnlyTest && _InternalOnlyParts.Contains(partNumber))
                                            continue;

                                        PartsTableExt part = ReadPart(reader);
                                        // Sub-items are looked up by the unprefixed part number,
                                        // so an inactive part still gets its kit list.
                                        if (partsSubItemsDictionary.ContainsKey(part.PartNumber))
                                            part.SubItemsExt = partsSubItemsDictionary[part.PartNumber];

                                        // The part's own PartNumber is changed as well as its key:
                                        // an inactive "P100" is stored under "__P100" with
                                        // PartNumber "__P100", so it cannot collide with an active
                                        // row of the same number.
                                        if (part.Active == "0")
                                            part.PartNumber = string.Format("__{0}", part.PartNumber);

                                        // When two rows give the same key, the first one read is
                                        // kept and later ones are dropped.
                                        if (!partsDictionary.ContainsKey(part.PartNumber))
                                            partsDictionary.Add(part.PartNumber, part);
                                    }
                                }
                            }
                        }
                    }
                }

                // The state of the class-wide connection is written to the console after the read;
                // this has no effect on the result.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPartsFromDatabase > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPartsFromDatabase > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPartsFromDatabase Error:\n\n{0}", ex.Message));
                // Null here means an exception; a failed open instead returns the empty
                // dictionary.
                return null;
            }
            return partsDictionary;
        }

        #endregion

        #region Lead Times Functions

        /// <summary>
        /// Loads the lead times keyed by name. Null only after an exception; callers retry on
        /// null.
        /// </summary>
        internal static Dictionary<string, LeadTimes> GetLeadTimesFromDatabase(string tableName)
        {
            // The dictionary is returned empty when OpenSQLConnection returns false.
            Dictionary<string, LeadTimes> leadTimes = new Dictionary<string, LeadTimes>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        LeadTimes lt = new LeadTimes();
                                        // Convert.ToInt32 throws on a NULL or non-integer ID,
                                        // which makes the whole load return null.
                                        lt.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        lt.Name = reader["Name"].ToString().Trim();
                                        lt.LeadTime = reader["LeadTime"].ToString().Trim();
                                        lt.Manufacturer = reader["Manufacturer"].ToString().Trim();
                                        lt.DateModified = reader["DateModified"].ToString().Trim();
                                        lt.ModifiedBy = reader["ModifiedBy"].ToString().Trim();
                                        int val;
                                        // LeadTimeValue holds the numeric form of the text: "42"
                                        // gives 42, while text that is not a whole number, such as
                                        // "6-8 weeks", gives 0.
                                        int.TryParse(lt.LeadTime, out val);
                                        lt.LeadTimeValue = val;

                                        // When two rows share a name, the first one read is kept.
                                        if (!leadTimes.ContainsKey(lt.Name))
                                            leadTimes.Add(lt.Name, lt);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetLeadTimesFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }

            return leadTimes;
        }

        #endregion

        #region Delete Functions

        /// <summary>
        /// Removes every row of the table whose whereField equals whereValue. The names are
        /// bracketed into the statement and the value is passed as a parameter. Returns false
        /// after an exception.
        /// </summary>
        private static bool DeleteRowsWhere(string tableName, string whereField, object whereValue, string caller)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    // Open is called directly instead of through OpenSQLConnection, so a failed
                    // open throws into the catch and the method returns false.
                    connection.Open();

                    // Both the table and the column name are bracketed with ']' doubled; the value
                    // is passed only as @Value.
                    string query = string.Format("DELETE FROM [dbo].[{0}] WHERE [{1}] = @Value;", tableName.Replace("]", "]]"), whereField.Replace("]", "]]"));

                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        // A null value is sent as an empty string, not DBNull, so the statement
                        // compares the column with '' rather than with NULL.
                        command.Parameters.AddWithValue("@Value", whereValue ?? string.Empty);
                        // The affected-row count is not read, so the method returns true even when
                        // no row matched.
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // The caller's name labels the console message, so each wrapper below logs under
                // its own name.
                Console.WriteLine(string.Format("{0} Error:\n\n{1}", caller, ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Removes the row whose ID matches; failures and null handling are those of
        /// DeleteRowsWhere.
        /// </summary>
        internal static bool DeleteDistributorCompany(string tableName, string ID)
        {
            return DeleteRowsWhere(tableName, "ID", ID, "DeleteDistributorCompany");
        }

        /// <summary>
        /// Removes the row whose ID matches, in the same way as DeleteDistributorCompany.
        /// </summary>
        internal static bool DeleteRepContact(string tableName, string ID)
        {
            return DeleteRowsWhere(tableName, "ID", ID, "DeleteRepContact");
        }

        /// <summary>
        /// The part's ID, not its part number, picks the row, so a "__"-prefixed PartNumber from
        /// GetPartsFromDatabase makes no difference here.
        /// </summary>
        internal static bool DeletePart(string tableName, PartsTableExt part)
        {
            return DeleteRowsWhere(tableName, "ID", part.ID, "DeletePart");
        }

        /// <summary>
        /// Freight data keeps its group name in the [Type] column.
        /// </summary>
        internal static bool DeleteFreightDatabyGroupName(string groupName, string tableName)
        {
            return DeleteRowsWhere(tableName, "Type", groupName, "DeleteFreightDatabyGroupName");
        }

        /// <summary>
        /// Runs the same statement as DeleteFreightRepDataByGroup, on the FreightGroup column; the
        /// two differ only in the name written to the log.
        /// </summary>
        internal static bool DeleteFreightGroupDataByGroup(string groupName, string tableName)
        {
            return DeleteRowsWhere(tableName, "FreightGroup", groupName, "DeleteFreightGroupDataByGroup");
        }

        /// <summary>
        /// Same statement as DeleteFreightGroupDataByGroup; only the log label differs.
        /// </summary>
        internal static bool DeleteFreightRepDataByGroup(string groupName, string tableName)
        {
            return DeleteRowsWhere(tableName, "FreightGroup", groupName, "DeleteFreightRepDataByGroup");
        }

        /// <summary>
        /// Deletes each listed row by its ID. Returns false if any delete failed; the others
        /// are still made.
        /// </summary>
        internal static bool DeleteFreightRepData(List<FreightRepData> freightRepData, string tableName)
        {
            // result only goes from true to false, so one failed delete makes the whole call
            // false. An empty list deletes nothing and returns true.
            bool result = true;
            foreach (FreightRepData frd in freightRepData)
            {
                // A failed delete does not stop the loop; the remaining rows are still deleted.
                if (!DeleteRowsWhere(tableName, "ID", frd.ID, "DeleteFreightRepData"))
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Removes one sub-component row of a sub-assembly. The delete is logged first and made
        /// only when the log entry is written.
        /// </summary>
        internal static bool DeleteSubAssembly(string tableName, string SubAssemblyPN, int ID, string User)
        {
            try
            {
                // The log entry is written first, and a false return leaves the row in place. The
                // detail text joins the part number and ID: "SA-10" and 42 give "SA-10 - 42".
                if (!CreatePlayDesignerSQLLogEntry("DELETE", string.Format("{0} - {1}", SubAssemblyPN, ID), "SubAssembly", User, tableName))
                    return false;

                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    // A failed open throws into the catch below and the method returns false,
                    // after the log entry has already been written.
                    connection.Open();

                    // Both the sub-assembly part number and the ID must match, so only the one
                    // sub-component row is removed.
                    string query = string.Format("DELETE FROM [dbo].[{0}] WHERE [SubAssemblyPN] = @SubAssemblyPN AND [ID] = @ID;", tableName.Replace("]", "]]"));

                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        // A null part number is sent as an empty string; the cast to object lets
                        // the string and string.Empty meet in the ?? operator.
                        command.Parameters.AddWithValue("@SubAssemblyPN", (object)SubAssemblyPN ?? string.Empty);
                        command.Parameters.AddWithValue("@ID", ID);
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("DeleteSubAssembly Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Takes the part number and ID from the sub-assembly object and forwards to the overload
        /// above, which logs and deletes.
        /// </summary>
        internal static bool DeleteSubAssembly(string tableName, PlayDesignerSubAssemblies subassem, string User)
        {
            return DeleteSubAssembly(tableName, subassem.SubAssemblyPN, subassem.ID, User);
        }

        #endregion

        #region Update Functions

        /// <summary>
        /// The same as GALMELIN_Operations.UpdateListType, for list types kept in this database.
        /// </summary>
        public static string UpdateListType(SQLTables.ListType UpdatedType, SQLTables.ListType OriginalType, string tableName)
        {
            try
            {
                // Only the Active column is written, and the row is found by the original Type, so
                // a changed UpdatedType.Type is not stored by this call.
                UpdateTableField(tableName, "Active", UpdatedType.Active.ToString(), "Type", OriginalType.Type);
            }
            catch (Exception ex)
            {
                // Errors come back as message text; an empty string means success.
                return string.Format("UpdateListType Error:\n\n{0}", ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// The same as GALMELIN_Operations.UpdateApplicationDBAppData, for application tables
        /// kept in this database. Writes the row with ID 1.
        /// </summary>
        public static string UpdateApplicationDBAppData(ApplicationDBVersion PVV, string tableName)
        {
            try
            {
                // The seven columns are written one after another on the row with ID 1; if a later
                // write throws, the earlier ones stay written and the message is returned.
                UpdateTableField(tableName, "Description", PVV.Description, "ID", "1");
                UpdateTableField(tableName, "Application_Version", PVV.Application_Version, "ID", "1");
                UpdateTableField(tableName, "Alpha", PVV.Alpha, "ID", "1");
                UpdateTableField(tableName, "Application_Updated", PVV.Application_Updated, "ID", "1");
                UpdateTableField(tableName, "Previous_Filename", PVV.Previous_Filename, "ID", "1");
                UpdateTableField(tableName, "Application_Filename", PVV.Application_Filename, "ID", "1");
                UpdateTableField(tableName, "Application_Update_Size", PVV.Application_Update_Size, "ID", "1");
            }
            catch (Exception ex)
            {
                return string.Format("UpdateApplicationDBAppData Error:\n\n{0}", ex.Message);
            }

            return string.Empty;
        }

        internal static bool UpdateFreightRepData(FreightRepData freightRepData, string tableName)
        {
            try
            {
                // The numeric ID is turned into text because UpdateTableField takes the
                // where-value as a string; every column below is matched on it.
                string key = freightRepData.ID.ToString();
                UpdateTableField(tableName, "FreightGroup", freightRepData.FreightGroup, "ID", key);
                UpdateTableField(tableName, "Abbrev", freightRepData.Abbrev, "ID", key);
                UpdateTableField(tableName, "AccountNum", freightRepData.AccountNum, "ID", key);
                UpdateTableField(tableName, "Territories", freightRepData.Territories, "ID", key);

                // True means none of the four column writes threw.
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdateFreightRepData Error:\n\n{ex.Message}");
                return false;
            }
        }

        internal static bool UpdateGenSpec(string tableName, GeneralSpecType genspec)
        {
            try
            {
                // genspec.ID is passed as it is and picks the row for each of the four column
                // writes.
                UpdateTableField(tableName, "Name", genspec.Name, "ID", genspec.ID);
                UpdateTableField(tableName, "Specification", genspec.Specification, "ID", genspec.ID);
                UpdateTableField(tableName, "TimeStamp", genspec.TimeStamp, "ID", genspec.ID);
                // SortOrder is stored through its text form.
                UpdateTableField(tableName, "SortOrder", genspec.SortOrder.ToString(), "ID", genspec.ID);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdateGenSpec Error:\n\n{ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Writes the link fields of the rows stored for the part number.
        /// </summary>
        internal static bool UpdateSpecLinkByPartNumber(string tableName, PlayDesignerData.SpecLookupData speclink)
        {
            try
            {
                // Each column write finds its rows by PartNumber rather than by ID.
                UpdateTableField(tableName, "ItemID", speclink.ItemID, "PartNumber", speclink.PartNumber);
                UpdateTableField(tableName, "SpecAssemblyNum", speclink.SpecAssemblyNum, "PartNumber", speclink.PartNumber);
                UpdateTableField(tableName, "SpecID", speclink.SpecID.ToString(), "PartNumber", speclink.PartNumber);
                // The boolean is stored as the text "1" or "0", the same values the reads in this
                // file compare Active with.
                UpdateTableField(tableName, "Active", speclink.Active ? "1" : "0", "PartNumber", speclink.PartNumber);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdateSpecLinkByPartNumber Error:\n\n{ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Writes every column CreatePart writes, by the part's ID, then replaces the part's kit
        /// sub-items in the sub-items table.
        /// </summary>
        internal static bool UpdatePart(string tableName, string subTableName, PartsTableExt part)
        {
            try
            {
                // The part's ID picks the row, so PartNumber itself is among the columns rewritten
                // below.
                string key = part.ID;
                UpdateTableField(tableName, "PartNumber", part.PartNumber, "ID", key);
                UpdateTableField(tableName, "Name", part.Name, "ID", key);
                UpdateTableField(tableName, "Description", part.Description, "ID", key);
                UpdateTableField(tableName, "LeadTimeDays", part.LeadTimeDays.ToString(), "ID", key);
                UpdateTableField(tableName, "Price", part.Price.ToString(), "ID", key);
                UpdateTableField(tableName, "Weight", part.Weight.ToString(), "ID", key);
                UpdateTableField(tableName, "Discount", part.Discount.ToString(), "ID", key);
                UpdateTableField(tableName, "MaxQty", part.MaxQty.ToString(), "ID", key);
                UpdateTableField(tableName, "Qty", part.Qty.ToString(), "ID", key);
                UpdateTableField(tableName, "Material", part.Material, "ID", key);
                UpdateTableField(tableName, "Category", part.Category, "ID", key);
                UpdateTableField(tableName, "Manufacturer", part.Manufacturer, "ID", key);
                UpdateTableField(tableName, "Selectable", part.Selectable, "ID", key);
                UpdateTableField(tableName, "Thumbnail", part.Thumbnail, "ID", key);
                UpdateTableField(tableName, "FullImage", part.FullImage, "ID", key);
                UpdateTableField(tableName, "LeadTime", part.LeadTime, "ID", key);
                UpdateTableField(tableName, "Surcharge", part.Surcharge.ToString(), "ID", key);
                UpdateTableField(tableName, "Active", part.Active, "ID", key);

                // The old sub-items are removed by Parent_PartNumber, using the part number just
                // written. If that delete fails, the method returns false before CreateSubItems
                // runs, so the existing sub-item rows stay.
                if (!DeleteRowsWhere(subTableName, "Parent_PartNumber", part.PartNumber, "UpdatePart"))
                    return false;

                // The result of the rewrite of the part's kit sub-items becomes the result of the
                // whole update.
                return CreateSubItems(subTableName, part);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdatePart Error:\n\n{ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Writes every column CreateDistributorContact writes, by the contact's ID.
        /// </summary>
        internal static bool UpdateDistributorContact(string tableName, DistributorContactExt contact)
        {
            try
            {
                // Every contact column below is matched on the contact's ID.
                string key = contact.ID;
                UpdateTableField(tableName, "Contact_First_Name", contact.Contact_First_Name, "ID", key);
                UpdateTableField(tableName, "Contact_Last_Name", contact.Contact_Last_Name, "ID", key);
                UpdateTableField(tableName, "Company_Name", contact.Company_Name, "ID", key);
                UpdateTableField(tableName, "Company_ID", contact.Company_ID, "ID", key);
                UpdateTableField(tableName, "Territory", contact.Territory, "ID", key);
                UpdateTableField(tableName, "Contact_Address", contact.Contact_Address, "ID", key);
                UpdateTableField(tableName, "Contact_City", contact.Contact_City, "ID", key);
                UpdateTableField(tableName, "Contact_State", contact.Contact_State, "ID", key);
                UpdateTableField(tableName, "Contact_Zip", contact.Contact_Zip, "ID", key);
                UpdateTableField(tableName, "Contact_Country", contact.Contact_Country, "ID", key);
                UpdateTableField(tableName, "Contact_MailTo_Address", contact.Contact_MailTo_Address, "ID", key);
                UpdateTableField(tableName, "Contact_MailTo_City", contact.Contact_MailTo_City, "ID", key);
                UpdateTableField(tableName, "Contact_MailTo_State", contact.Contact_MailTo_State, "ID", key);
                UpdateTableField(tableName, "Contact_MailTo_Zip", contact.Contact_MailTo_Zip, "ID", key);
                UpdateTableField(tableName, "Contact_MailTo_Country", contact.Contact_MailTo_Country, "ID", key);
                UpdateTableField(tableName, "Contact_Phone", contact.Contact_Phone, "ID", key);
                UpdateTableField(tableName, "Contact_Fax", contact.Contact_Fax, "ID", key);
                UpdateTableField(tableName, "Contact_Cell", contact.Contact_Cell, "ID", key);
                UpdateTableField(tableName, "Contact_Email", contact.Contact_Email, "ID", key);
                UpdateTableField(tableName, "Contact_Position", contact.Contact_Position, "ID", key);
                UpdateTableField(tableName, "Contact_Notes", contact.Contact_Notes, "ID", key);
                UpdateTableField(tableName, "Department", contact.Department, "ID", key);
                // AuthCode and Active are written as their text forms.
                UpdateTableField(tableName, "AuthCode", contact.AuthCode.ToString(), "ID", key);
                UpdateTableField(tableName, "Active", contact.Active.ToString(), "ID", key);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdateDistributorContact Error:\n\n{ex.Message}");
                return false;
            }
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Reads one part by its part number, active parts only unless showInactive is true. An
        /// empty part comes back when none is found; null only after an exception.
        /// </summary>
        internal static PartsTableExt GetSpecificPartFromDatabase(string partNumber, bool showInactive, string tableName)
        {
            // An empty part comes back both when no row matches and when OpenSQLConnection returns
            // false.
            PartsTableExt part = new PartsTableExt();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // With showInactive false the row must also have Active = '1', so an
                        // inactive part is treated as not found.
                        string query = showInactive ? string.Format("SELECT * FROM [dbo].[{0}] WHERE [PartNumber]=@PartNumber", tableName.Replace("]", "]]")) : string.Format("SELECT * FROM [dbo].[{0}] WHERE [PartNumber]=@PartNumber AND [Active]='1'", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            // A null part number is sent as an empty string, which matches only
                            // rows whose PartNumber is ''.
                            sqlCommand.Parameters.AddWithValue("@PartNumber", (object)partNumber ?? string.Empty);
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                // Only the first matching row is read; any further rows with the
                                // same part number are ignored.
                                if (reader != null && reader.Read())
                                    part = ReadPart(reader);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetSpecificPartFromDatabase Error:\n\n{0}", ex.Message));
                // Null is kept for the exception path, distinct from the empty part above.
                return null;
            }

            return part;
        }

        /// <summary>
        /// Reads one field of the first row whose whereField equals whereValue. Empty when no row
        /// matches or the read fails.
        /// </summary>
        public static string GetTableFieldValue(string tableName, string fieldName, string WhereField, string WhereValue)
        {
            // Empty is returned for a missing row, a NULL field and a failed read alike, so
            // callers cannot tell these apart.
            string value = string.Empty;

            try
            {
                using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
                {
                    if (OpenSQLConnection(cnn))
                    {
                        // All three caller-supplied names are bracketed with ']' doubled; only the
                        // where-value is a parameter.
                        string query = string.Format("SELECT [{1}] FROM [dbo].[{0}] WHERE [{2}] = @whereValue;", tableName.Replace("]", "]]"), fieldName.Replace("]", "]]"), WhereField.Replace("]", "]]"));
                        using (SqlCommand command = new SqlCommand(query, cnn))
                        {
                            command.Parameters.AddWithValue("@whereValue", WhereValue ?? string.Empty);
                            // ExecuteScalar returns the first column of the first row: null when
                            // no row matches and DBNull.Value when the field is NULL, and both
                            // leave the value empty.
                            object result = command.ExecuteScalar();
                            if (result != null && result != DBNull.Value) value = result.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetTableFieldValue Error:\n\n{0}", ex.Message));
            }

            return value;
        }

        /// <summary>
        /// Reads one lead time by name. An empty LeadTimes comes back when the name is not found;
        /// null only after an exception.
        /// </summary>
        internal static LeadTimes GetLeadTimeByName(string tableName, string name)
        {
            // An empty LeadTimes is returned when the name is not found or OpenSQLConnection
            // returns false.
            LeadTimes lt = new LeadTimes();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Name] = @Name", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            sqlCommand.Parameters.AddWithValue("@Name", (object)name ?? string.Empty);
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                // Only the first row with that name is read.
                                if (reader != null && reader.Read())
                                {
                                    // A NULL or non-integer ID throws here, and the method returns
                                    // null.
                                    lt.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                    lt.Name = reader["Name"].ToString().Trim();
                                    lt.LeadTime = reader["LeadTime"].ToString().Trim();
                                    lt.Manufacturer = reader["Manufacturer"].ToString().Trim();
                                    lt.DateModified = reader["DateModified"].ToString().Trim();
                                    lt.ModifiedBy = reader["ModifiedBy"].ToString().Trim();
                                    int val;
                                    // The parse gives 0 for text that is not a whole number, as in
                                    // GetLeadTimesFromDatabase.
                                    int.TryParse(lt.LeadTime, out val);
                                    lt.LeadTimeValue = val;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetLeadTimeByName Error:\n\n{0}", ex.Message));
                return null;
            }

            return lt;
        }

        /// <summary>
        /// Reads the permissions row of one user. All permissions stay 0 when the user has no
        /// row; null only after an exception.
        /// </summary>
        public static PlayDesignerPermissionsExt GetPlayDesignerPermissions(string tableName, string userName)
        {
            // A new object is returned untouched when the user has no row or OpenSQLConnection
            // returns false.
            PlayDesignerPermissionsExt permissions = new PlayDesignerPermissionsExt();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User_Name] = @User_Name", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            sqlCommand.Parameters.AddWithValue("@User_Name", (object)userName ?? string.Empty);
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                // Only the first row for the user name is read.
                                if (reader != null && reader.Read())
                                {
                                    // Each column is converted with Convert.ToInt32, so one NULL
                                    // or non-integer value anywhere in the row throws, and the
                                    // caller gets null instead of a partly filled object.
                                    permissions.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                    permissions.User_ID = Convert.ToInt32(reader["User_ID"].ToString().Trim());
                                    permissions.User_Name = reader["User_Name"].ToString().Trim();
                                    permissions.PurchaseManager = Convert.ToInt32(reader["PurchaseManager"].ToString().Trim());
                                    permissions.ManagePurchaseRequests = Convert.ToInt32(reader["ManagePurchaseRequests"].ToString().Trim());
                                    permissions.ProcessPurchaseRequests = Convert.ToInt32(reader["ProcessPurchaseRequests"].ToString().Trim());
                                    permissions.ManagePlayDesignerPricing = Convert.ToInt32(reader["ManagePlayDesignerPricing"].ToString().Trim());
                                    permissions.ManageFreight = Convert.ToInt32(reader["ManageFreight"].ToString().Trim());
                                    permissions.QuoteFreight = Convert.ToInt32(reader["QuoteFreight"].ToString().Trim());
                                    permissions.ManageSubAssemblies = Convert.ToInt32(reader["ManageSubAssemblies"].ToString().Trim());
                                    permissions.ManageSubComponents = Convert.ToInt32(reader["ManageSubComponents"].ToString().Trim());
                                    permissions.ManageQuoteItems = Convert.ToInt32(reader["ManageQuoteItems"].ToString().Trim());
                                    permissions.ManagePurchaseParts = Convert.ToInt32(reader["ManagePurchaseParts"].ToString().Trim());
                                    permissions.ManageSpecLinks = Convert.ToInt32(reader["ManageSpecLinks"].ToString().Trim());
                                    permissions.ManageGeneralSpecs = Convert.ToInt32(reader["ManageGeneralSpecs"].ToString().Trim());
                                    permissions.ManageSpecifications = Convert.ToInt32(reader["ManageSpecifications"].ToString().Trim());
                                    permissions.PlayViewer = Convert.ToInt32(reader["PlayViewer"].ToString().Trim());
                                    permissions.PlayViewerQuoteRequests = Convert.ToInt32(reader["PlayViewerQuoteRequests"].ToString().Trim());
                                    permissions.PlayViewerUsers = Convert.ToInt32(reader["PlayViewerUsers"].ToString().Trim());
                                    permissions.ManageDistributorData = Convert.ToInt32(reader["ManageDistributorData"].ToString().Trim());
                                    permissions.LeadTimes = Convert.ToInt32(reader["LeadTimes"].ToString().Trim());
                                    permissions.DesignServices = Convert.ToInt32(reader["DesignServices"].ToString().Trim());
                                    permissions.ManagePermissions = Convert.ToInt32(reader["ManagePermissions"].ToString().Trim());
                                    permissions.EditTables = Convert.ToInt32(reader["EditTables"].ToString().Trim());
                                    permissions.Announcements = Convert.ToInt32(reader["Announcements"].ToString().Trim());
                                    permissions.PDMAccess = Convert.ToInt32(reader["PDMAccess"].ToString().Trim());
                                    permissions.ManagePlayDesignerVersionData = Convert.ToInt32(reader["ManagePlayDesignerVersionData"].ToString().Trim());
                                    permissions.ManagePlayDesignerUsers = Convert.ToInt32(reader["ManagePlayDesignerUsers"].ToString().Trim());
                                    permissions.ManagePromoCodes = Convert.ToInt32(reader["ManagePromoCodes"].ToString().Trim());
                                    permissions.ManageQuoteReminders = Convert.ToInt32(reader["ManageQuoteReminders"].ToString().Trim());
                                    permissions.ManagePartsQuotes = Convert.ToInt32(reader["ManagePartsQuotes"].ToString().Trim());
                                    permissions.ManagePurchasing = Convert.ToInt32(reader["ManagePurchasing"].ToString().Trim());
                                    permissions.CanModifyDeliveryAddress = Convert.ToInt32(reader["CanModifyDeliveryAddress"].ToString().Trim());
                                    permissions.CanModifyInstallAddress = Convert.ToInt32(reader["CanModifyInstallAddress"].ToString().Trim());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPlayDesignerPermissions Error:\n\n{0}", ex.Message));
                return null;
            }

            return permissions;
        }

        /// <summary>
        /// Returns the QuoteNumber of every active quote whose QuoteDate text holds the year, as
        /// GetAllPDQuotes selects them.
        /// </summary>
        internal static List<string> GetQuotesForYear(string tableName, string year)
        {
            // An empty list is returned when OpenSQLConnection returns false; after an exception
            // the quotes read so far are returned.
            List<string> quotes = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table is named in the _DBDC database; only tableName gets the ']'
                        // doubling. The pattern is joined inside SQL, so the year text can match
                        // anywhere in QuoteDate: "21" matches any date text holding "21", not only
                        // a year.
                        string selectString = string.Format("SELECT [QuoteNumber] FROM [{0}].[dbo].[{1}] WHERE [Active]='1' AND [QuoteDate] LIKE '%' + @Year + '%'", _DBDC, tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(selectString, sqlConnection))
                        {
                            // A null year is sent as an empty string, which makes the pattern '%%'
                            // and matches every active row with a non-null QuoteDate.
                            sqlCommand.Parameters.AddWithValue("@Year", (object)year ?? string.Empty);
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string quoteNumber = reader["QuoteNumber"].ToString().Trim();
                                        // A quote number stored more than once is listed once.
                                        if (!quotes.Contains(quoteNumber))
                                            quotes.Add(quoteNumber);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // No null comes back here: after an exception the caller gets the quote numbers
                // read before the failure.
                Console.WriteLine(string.Format("GetQuotesForYear Error:\n\n{0}", ex.Message));
            }

            return quotes;
        }

        /// <summary>
        /// Reads the freight quotes that CreateFreightQuote writes, keyed by FQNumber. Null only
        /// after an exception.
        /// </summary>
        internal static Dictionary<string, FreightQuoteRecordExt> GetFreightQuotes(string tableName)
        {
            // The dictionary is returned empty when OpenSQLConnection returns false.
            Dictionary<string, FreightQuoteRecordExt> freightQuotes = new Dictionary<string, FreightQuoteRecordExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        double orderAmount, fqAmount;
                                        // TryParse gives 0 for NULL or non-numeric amounts, so a
                                        // bad amount does not stop the load.
                                        double.TryParse(reader["OrderAmount"].ToString().Trim(), out orderAmount);
                                        double.TryParse(reader["FQAmount"].ToString().Trim(), out fqAmount);

                                        FreightQuoteRecordExt fqr = new FreightQuoteRecordExt
                                        {
                                            CompanyName = reader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                            CompanyAccountNum = reader["CompanyAccountNum"].ToString().Trim(),
                                            StateTerritory = reader["StateTerritory"].ToString().Trim(),
                                            ProjectName = reader["ProjectName"].ToString().Trim(),
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            OrderID = reader["OrderID"].ToString().Trim(),
                                            FQNumber = reader["FQNumber"].ToString().Trim(),
                                            Date = reader["Date"].ToString().Trim(),
                                            Carrier = reader["Carrier"].ToString().Trim(),
                                            OrderAmount = orderAmount,
                                            FQAmount = fqAmount,
                                            Notes = reader["Notes"].ToString().Trim()
                                        };

                                        // Freight quotes are keyed by FQNumber; for a repeated
                                        // number the first row read is kept.
                                        if (!freightQuotes.ContainsKey(fqr.FQNumber))
                                            freightQuotes.Add(fqr.FQNumber, fqr);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetFreightQuotes Error:\n\n{0}", ex.Message));
                return null;
            }

            return freightQuotes;
        }

        #endregion

        #region Distributor Functions

        /// <summary>
        /// Inserts one distributor company with the columns UpdateDistributorCompany writes.
        /// </summary>
        internal static bool CreateDistributorCompany(string tableName, DistributorCompanyExt company)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    // Open is called directly, so a failed open throws into the catch and the
                    // method returns false.
                    conn.Open();

                    // Only the table name comes from the caller; the column list is fixed and each
                    // value is a parameter of the same name.
                    string newQueryCompany = string.Format("INSERT INTO [dbo].[{0}] ([AccountNum], [Company_Name], [Company_Name_Abbrev], [Company_Foreign], [Company_Address], [Company_Address_Line2], [Company_City], [Company_State], [Company_Zip], [Company_Country], [Company_Territories], [Company_Notes], [Company_TollFree], [Company_Phone], [Company_Fax], [Company_Email], [Company_Website], [Company_MailTo_Address], [Company_MailTo_City], [Company_MailTo_State], [Company_MailTo_Zip], [Company_MailTo_Country], [Company_FreightTo_Address], [Company_FreightTo_City], [Company_FreightTo_State], [Company_FreightTo_Zip], [Company_FreightTo_Country], [DiscountAdjustment], [SFDiscountAdjustment], [QuavivanLeadtime], [Active]) " +
                        "VALUES (@AccountNum, @Company_Name, @Company_Name_Abbrev, @Company_Foreign, @Company_Address, @Company_Address_Line2, @Company_City, @Company_State, @Company_Zip, @Company_Country, @Company_Territories, @Company_Notes, @Company_TollFree, @Company_Phone, @Company_Fax, @Company_Email, @Company_Website, @Company_MailTo_Address, @Company_MailTo_City, @Company_MailTo_State, @Company_MailTo_Zip, @Company_MailTo_Country, @Company_FreightTo_Address, @Company_FreightTo_City, @Company_FreightTo_State, @Company_FreightTo_Zip, @Company_FreightTo_Country, @DiscountAdjustment, @SFDiscountAdjustment, @QuavivanLeadtime, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand comm = new SqlCommand(newQueryCompany, conn))
                    {
                        // Null text fields are sent as empty strings; the cast to object lets
                        // string.Empty sit on the other side of ??.
                        comm.Parameters.AddWithValue("@AccountNum", (object)company.AccountNum ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Name", (object)company.Company_Name ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Name_Abbrev", (object)company.Company_Name_Abbrev ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Foreign", (object)company.Company_Foreign ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Address", (object)company.Company_Address ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Address_Line2", (object)company.Company_Address_Line2 ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_City", (object)company.Company_City ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_State", (object)company.Company_State ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Zip", (object)company.Company_Zip ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Country", (object)company.Company_Country ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Territories", (object)company.Company_Territories ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Notes", (object)company.Company_Notes ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_TollFree", (object)company.Company_TollFree ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Phone", (object)company.Company_Phone ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Fax", (object)company.Company_Fax ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Email", (object)company.Company_Email ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_Website", (object)company.Company_Website ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_MailTo_Address", (object)company.Company_MailTo_Address ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_MailTo_City", (object)company.Company_MailTo_City ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_MailTo_State", (object)company.Company_MailTo_State ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_MailTo_Zip", (object)company.Company_MailTo_Zip ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_MailTo_Country", (object)company.Company_MailTo_Country ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_FreightTo_Address", (object)company.Company_FreightTo_Address ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_FreightTo_City", (object)company.Company_FreightTo_City ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_FreightTo_State", (object)company.Company_FreightTo_State ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_FreightTo_Zip", (object)company.Company_FreightTo_Zip ?? string.Empty);
                        comm.Parameters.AddWithValue("@Company_FreightTo_Country", (object)company.Company_FreightTo_Country ?? string.Empty);
                        // The numeric adjustments and the lead time are passed as their text form,
                        // not as numbers.
                        comm.Parameters.AddWithValue("@DiscountAdjustment", company.DiscountAdjustment.ToString());
                        comm.Parameters.AddWithValue("@SFDiscountAdjustment", company.SFDiscountAdjustment.ToString());
                        comm.Parameters.AddWithValue("@QuavivanLeadtime", company.QuavivanLeadtime.ToString());
                        // True is returned after the insert without reading the new row's ID.
                        comm.Parameters.AddWithValue("@Active", (object)company.Active ?? string.Empty);
                        comm.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateDistributorCompany Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Replaces the territories of one distributor: its rows are removed by account number
        /// and the given territories are inserted.
        /// </summary>
        internal static bool UpdateTerritoriesByCompany(string tableName, DistributorCompanyExt distributor, Dictionary<string, TerritoryType> territories)
        {
            try
            {
                // The distributor's existing territory rows are removed by its AccountNum first; a
                // failed delete returns false before any insert.
                if (!DeleteRowsWhere(tableName, "AccountNum", distributor.AccountNum, "UpdateTerritoriesByCompany"))
                    return false;

                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    // One open connection serves every insert in the loop.
                    conn.Open();

                    // Each value of the dictionary becomes one row; its keys are not written. An
                    // empty dictionary leaves the distributor with no rows and returns true.
                    foreach (TerritoryType tt in territories.Values)
                    {
                        // Each row takes its DistKey, AccountNum and Company_Name from the
                        // territory entry, not from the distributor used for the delete above.
                        string query = string.Format("INSERT INTO [dbo].[{0}] ([DistKey], [AccountNum], [Company_Name], [TerritoryKey]) VALUES (@DistKey, @AccountNum, @Company_Name, @TerritoryKey)", tableName.Replace("]", "]]"));
                        using (SqlCommand comm = new SqlCommand(query, conn))
                        {
                            comm.Parameters.AddWithValue("@DistKey", (object)tt.DistKey ?? string.Empty);
                            comm.Parameters.AddWithValue("@AccountNum", (object)tt.AccountNum ?? string.Empty);
                            comm.Parameters.AddWithValue("@Company_Name", (object)tt.Company_Name ?? string.Empty);
                            comm.Parameters.AddWithValue("@TerritoryKey", (object)tt.TerritoryKey ?? string.Empty);
                            // Each insert is its own statement with no shared transaction, so an
                            // exception part way leaves the old rows deleted and the inserts made
                            // so far in place.
                            comm.ExecuteNonQuery();
                        }
                    }
                }

                // True means the delete and every insert ran without throwing.
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("UpdateTerritoriesByCompany Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        #endregion

        #region Application Data

        /// <summary>
        /// Writes the application data back to the rows GetPlayDesignerApplicationData reads them
        /// from, each row chosen by its User column: Rep, Internal, IT, Launcher, Points and the
        /// path rows (their value in Description). The Points multipliers keep the two-character
        /// prefixes the stored text has before each number.
        /// </summary>
        internal static bool UpdatePlayDesignerAppData(VersionType PLApp, string tableName)
        {
            try
            {
                // The "Rep" row takes the rep version, file and data-version columns; the
                // "Internal" and "IT" groups below write the same columns to their own rows.
                UpdateTableField(tableName, "Application_Version", PLApp.Rep_Application_Version, "User", "Rep");
                UpdateTableField(tableName, "Alpha", PLApp.Application_Alpha, "User", "Rep");
                UpdateTableField(tableName, "Application_Updated", PLApp.Application_Updated, "User", "Rep");
                UpdateTableField(tableName, "Application_Filename", PLApp.Rep_Application_Filename, "User", "Rep");
                UpdateTableField(tableName, "Application_Update_Size", PLApp.Rep_Application_FileSize, "User", "Rep");
                UpdateTableField(tableName, "ComponentData", PLApp.ComponentDataVersion, "User", "Rep");
                UpdateTableField(tableName, "FreightData", PLApp.FreightDataVersion, "User", "Rep");
                UpdateTableField(tableName, "FillerData", PLApp.FillerDataVersion, "User", "Rep");
                UpdateTableField(tableName, "ColorData", PLApp.ColorDataVersion, "User", "Rep");
                UpdateTableField(tableName, "MateTypeRules", PLApp.MateTypeRulesVersion, "User", "Rep");
                UpdateTableField(tableName, "ReplacementLog", PLApp.ReplacementLogVersion, "User", "Rep");
                UpdateTableField(tableName, "RevisionNotes", PLApp.RevisionNotesVersion, "User", "Rep");
                // AXData is written only for the Rep row.
                UpdateTableField(tableName, "AXData", PLApp.AXDataVersion, "User", "Rep");

                UpdateTableField(tableName, "Application_Version", PLApp.Internal_Application_Version, "User", "Internal");
                UpdateTableField(tableName, "Alpha", PLApp.Internal_Alpha, "User", "Internal");
                UpdateTableField(tableName, "Application_Updated", PLApp.Internal_Application_Date, "User", "Internal");
                UpdateTableField(tableName, "Application_Filename", PLApp.Internal_Application_Filename, "User", "Internal");
                UpdateTableField(tableName, "Application_Update_Size", PLApp.Internal_Application_FileSize, "User", "Internal");
                UpdateTableField(tableName, "ComponentData", PLApp.ComponentDataInternalVersion, "User", "Internal");
                UpdateTableField(tableName, "FreightData", PLApp.FreightDataInternalVersion, "User", "Internal");
                UpdateTableField(tableName, "FillerData", PLApp.FillerDataInternalVersion, "User", "Internal");
                UpdateTableField(tableName, "ColorData", PLApp.ColorDataInternalVersion, "User", "Internal");
                UpdateTableField(tableName, "MateTypeRules", PLApp.MateTypeRulesInternalVersion, "User", "Internal");
                UpdateTableField(tableName, "ReplacementLog", PLApp.ReplacementLogInternalVersion, "User", "Internal");
                // CustomData and RotoData are written for the Internal and IT rows but not for the
                // Rep row.
                UpdateTableField(tableName, "CustomData", PLApp.CustomDataInternalVersion, "User", "Internal");
                UpdateTableField(tableName, "RotoData", PLApp.RotoDataInternalVersion, "User", "Internal");

                UpdateTableField(tableName, "Application_Version", PLApp.IT_Application_Version, "User", "IT");
                UpdateTableField(tableName, "Alpha", PLApp.IT_Alpha, "User", "IT");
                UpdateTableField(tableName, "Application_Updated", PLApp.IT_Application_Date, "User", "IT");
                UpdateTableField(tableName, "Application_Filename", PLApp.IT_Application_Filename, "User", "IT");
                UpdateTableField(tableName, "Application_Update_Size", PLApp.IT_Application_FileSize, "User", "IT");
                UpdateTableField(tableName, "ComponentData", PLApp.ComponentDataITVersion, "User", "IT");
                UpdateTableField(tableName, "FreightData", PLApp.FreightDataITVersion, "User", "IT");
                UpdateTableField(tableName, "FillerData", PLApp.FillerDataITVersion, "User", "IT");
                UpdateTableField(tableName, "ColorData", PLApp.ColorDataITVersion, "User", "IT");
                UpdateTableField(tableName, "MateTypeRules", PLApp.MateTypeRulesITVersion, "User", "IT");
                UpdateTableField(tableName, "ReplacementLog", PLApp.ReplacementLogITVersion, "User", "IT");
                UpdateTableField(tableName, "CustomData", PLApp.CustomDataITVersion, "User", "IT");
                UpdateTableField(tableName, "RotoData", PLApp.RotoDataITVersion, "User", "IT");

                // The path rows keep their value in Description, one row per path, picked by the
                // User column.
                UpdateTableField(tableName, "Description", PLApp.Internal_XML_Path, "User", "XML_Path_Internal");
                UpdateTableField(tableName, "Description", PLApp.IT_XML_Path, "User", "XML_Path_IT");
                UpdateTableField(tableName, "Description", PLApp.Update_Path_Internal, "User", "Update_Path_Internal");
                UpdateTableField(tableName, "Description", PLApp.Update_Path_IT, "User", "Update_Path_IT");

                // The Launcher row takes only version, date, file name and size.
                UpdateTableField(tableName, "Application_Version", PLApp.Launcher_Version, "User", "Launcher");
                UpdateTableField(tableName, "Application_Updated", PLApp.Launcher_Date, "User", "Launcher");
                UpdateTableField(tableName, "Application_Filename", PLApp.Launcher_Filename, "User", "Launcher");
                UpdateTableField(tableName, "Application_Update_Size", PLApp.Launcher_FileSize, "User", "Launcher");

                // The Points row keeps the points value in Application_Version and the two
                // multipliers as text in Application_Updated.
                UpdateTableField(tableName, "Application_Version", PLApp.Points, "User", "Points");
                // The stored multiplier text is read before it is overwritten, so the prefixes
                // come from what the row holds now. If the read fails it returns empty, the split
                // gives one part, and indexing the second part below throws.
                string[] multipliers = GetTableFieldValue(tableName, "Application_Updated", "User", "Points").Split('-');
                // The first two characters of each part are kept as a prefix and the numbers after
                // them are replaced: stored "xx1.2-yy0.9" with multipliers 1.5 and 1.1 gives
                // "xx1.5-yy1.1". A part shorter than two characters makes Substring throw.
                string multiplierText = string.Format("{0}{1}-{2}{3}",
                    multipliers[0].Substring(0, 2), PLApp.Freestanding_Multiplier.ToString(),
                    multipliers[1].Substring(0, 2), PLApp.SiteFurnishings_Multiplier.ToString());
                // Everything written before this point stays written if the multiplier step
                // throws; the catch then returns false.
                UpdateTableField(tableName, "Application_Updated", multiplierText, "User", "Points");

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("UpdatePlayDesignerAppData Error:\n\n{0}", ex.Message));
                return false;
            }
        }

        #endregion

        #region PlayDesigner Pricing Functions

        /// <summary>
        /// Builds one pricing item from the current row of the reader.
        /// </summary>
        private static PlayDesignerPricingExt ReadPlayDesignerPricing(SqlDataReader reader)
        {
            // Every text column is trimmed; a NULL text column becomes an empty string.
            PlayDesignerPricingExt item = new PlayDesignerPricingExt();
            // dval and ival are reused for each field; TryParse always assigns its out value, 0 on
            // failure, so nothing carries over from one field to the next.
            double dval;
            int ival;

            // ID is the only column converted with Convert.ToInt32, so a NULL or non-integer ID
            // throws and the calling reader returns null.
            item.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
            item.Part_Number = reader["Part_Number"].ToString().Trim();
            item.Name = reader["Name"].ToString().Trim();
            item.ItemCategory = reader["ItemCategory"].ToString().Trim();
            // Price, LegacyPrice, Weight, Discount and Surcharge fall back to 0 when their text
            // does not parse.
            double.TryParse(reader["Price"].ToString().Trim(), out dval);
            item.Price = dval;
            double.TryParse(reader["LegacyPrice"].ToString().Trim(), out dval);
            item.LegacyPrice = dval;
            double.TryParse(reader["Weight"].ToString().Trim(), out dval);
            item.Weight = dval;
            double.TryParse(reader["Discount"].ToString().Trim(), out dval);
            item.Discount = dval;
            item.DiscountType = reader["DiscountType"].ToString().Trim();
            item.Manufacturer = reader["Manufacturer"].ToString().Trim();
            item.LeadTime = reader["LeadTime"].ToString().Trim();
            item.FreightOverride = reader["FreightOverride"].ToString().Trim();
            // MinLeadTime gives 0 for NULL or non-integer text.
            int.TryParse(reader["MinLeadTime"].ToString().Trim(), out ival);
            item.MinLeadTime = ival;
            // Only the exact text "1" sets EngFlag; "0", NULL or any other text leaves it false.
            item.EngFlag = reader["EngFlag"].ToString().Trim() == "1";
            double.TryParse(reader["Surcharge"].ToString().Trim(), out dval);
            item.Surcharge = dval;
            item.TimeStamp = reader["TimeStamp"].ToString().Trim();
            item.ChildCap = reader["ChildCap"].ToString().Trim();
            item.FallHeight = reader["FallHeight"].ToString().Trim();
            item.FallHeightAdj = reader["FallHeightAdj"].ToString().Trim();
            item.ElevHeight = reader["ElevHeight"].ToString().Trim();
            item.StartDate = reader["StartDate"].ToString().Trim();
            item.EndDate = reader["EndDate"].ToString().Trim();

            return item;
        }

        /// <summary>
        /// Loads the PlayDesigner pricing keyed by part number; the first row of a repeated part
        /// number is kept. Null only after an exception; callers retry on null.
        /// </summary>
        public static Dictionary<string, PlayDesignerPricingExt> GetPlayDesignerPricing(string tableName)
        {
            // The dictionary is returned empty when OpenSQLConnection returns false.
            Dictionary<string, PlayDesignerPricingExt> pricing = new Dictionary<string, PlayDesignerPricingExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PlayDesignerPricingExt item = ReadPlayDesignerPricing(reader);
                                        // Rows with the same Part_Number after trimming keep only
                                        // the first one read.
                                        if (!pricing.ContainsKey(item.Part_Number))
                                            pricing.Add(item.Part_Number, item);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPlayDesignerPricing Error:\n\n{0}", ex.Message));
                return null;
            }

            return pricing;
        }

        /// <summary>
        /// Reads one pricing row by its ID. Null when the row is not found or the read fails;
        /// callers retry on null.
        /// </summary>
        internal static PlayDesignerPricingExt GetPlayDesignerPricingByID(string tableName, string ID)
        {
            // Starting from null makes "not found" and "open failed" come back as null too, the
            // same as an exception.
            PlayDesignerPricingExt item = null;

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [ID] = @ID", tableName.Replace("]", "]]"));
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            // The ID text is passed as a parameter; a null ID is sent as an empty
                            // string.
                            sqlCommand.Parameters.AddWithValue("@ID", ID ?? string.Empty);
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                // Only the first row with the ID is read.
                                if (reader != null && reader.Read())
                                    item = ReadPlayDesignerPricing(reader);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPlayDesignerPricingByID Error:\n\n{0}", ex.Message));
                return null;
            }

            return item;
        }

        /// <summary>
        /// Loads the PlayDesigner pricing grouped by its LeadTime category. Null only after an
        /// exception; callers retry on null.
        /// </summary>
        public static Dictionary<string, List<PlayDesignerPricingExt>> GetPlayDesignerPricingByLeadTimeCategory(string tableName)
        {
            // The flat pricing read is reused, so a null there, meaning an exception, passes
            // straight through.
            Dictionary<string, PlayDesignerPricingExt> pricing = GetPlayDesignerPricing(tableName);
            if (pricing == null) return null;

            Dictionary<string, List<PlayDesignerPricingExt>> categories = new Dictionary<string, List<PlayDesignerPricingExt>>();
            foreach (PlayDesignerPricingExt item in pricing.Values)
            {
                // A category list is created the first time its LeadTime text is seen; items with
                // an empty LeadTime share the "" key.
                if (!categories.ContainsKey(item.LeadTime))
                    categories.Add(item.LeadTime, new List<PlayDesignerPricingExt>());

                // Each part number is in the flat dictionary only once, so each item is in exactly
                // one category list.
                categories[item.LeadTime].Add(item);
            }

            return categories;
        }

        #endregion
    }
}
