/*
 * Reads parts, kit sub-items, designer sub-components, sub-assemblies and colors from SQL Server
 * tables into lists and dictionaries keyed by part number or color. Each query method stores a
 * fresh SqlConnection in the shared static sqlConnection field and reads rows only when
 * OpenSQLConnection reports success. It maps each row by column name and returns null if anything
 * inside its try block throws, so callers can tell a failed read from an empty one.
 * GetDisabledPartsFromDatabase and GetPartByID depend on the sub-item readers and retry them while
 * they return null. GetPlayDesignerSubAssemblies takes the dictionary built by
 * GetPlayDesignerSubComponents to fill in descriptions and prefix lists.
 */
using MySql.Data.MySqlClient;
using Renci.SshNet.Messages.Authentication;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Security.RightsManagement;
using System.Windows;

namespace PurchaseManager.Utilities
{
    // ---------------- Purchase Manager DB Service Layer Class ------------ 03/14/2025 Revision ------------ //
    public partial class GALMELIN_Quavivan
    {
        // ------------------------------ Internal Methods ------------------------------ //
        #region Internal Methods:

        // used to get the sub items for a part - used in the part detail edit screen
        internal static List<DataStructures.PurchasesPartsDetailExt> GetPartsSubItemsForPart(string partnumber)
        {
            // Collects every PartsSubItems row whose parent number equals the argument, in reader
            // order. The list comes back empty when no row matches or the connection cannot be
            // opened, and null only when something in the try block throws.
            List<DataStructures.PurchasesPartsDetailExt> partSubItemsList = new List<DataStructures.PurchasesPartsDetailExt>();

            try
            {                
                // The parent number is bound as a parameter, while the table name is fixed in the
                // command text.
                string query = "SELECT * FROM [dbo].[PartsSubItems] WHERE [Parent_PartNumber]=@ParentPartNumber";
                // The new connection replaces whatever connection an earlier call left in the
                // shared static field, and the using block below disposes it once the read ends.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            // A null part number is sent as an empty string rather than with no
                            // value, so the query matches rows whose parent number is blank
                            // instead of failing for a missing parameter.
                            sqlCommand.Parameters.AddWithValue("@ParentPartNumber", (object)partnumber ?? string.Empty);
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DataStructures.PurchasesPartsDetailExt item = new DataStructures.PurchasesPartsDetailExt();
                                        // ID has no guard, and a database null reads as DBNull,
                                        // whose text form is empty, so it is stored as an empty
                                        // string.
                                        item.ID = reader["ID"].ToString().Trim();
                                        // Text columns are trimmed. A database null arrives as
                                        // DBNull, not null, so it passes this check and its empty
                                        // text form is stored.
                                        item.ParentPartNum = reader["Parent_PartNumber"] != null ? reader["Parent_PartNumber"].ToString().Trim() : string.Empty;
                                        item.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        item.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        item.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        item.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        // Numeric columns are parsed from their trimmed text with
                                        // Convert. Blank or non-numeric text throws, and the catch
                                        // below then drops the whole list and returns null; a
                                        // Weight of ' 2.5 ' gives 2.5.
                                        item.Weight = reader["Weight"] != null ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0.00;
                                        // Qty must be whole-number text, since Convert.ToInt32 on
                                        // a string such as '2.0' throws and fails the whole read
                                        // just as a bad Weight does.
                                        item.Qty = reader["Qty"] != null ? Convert.ToInt32(reader["Qty"].ToString().Trim()) : 0;
                                        // The table's Price column is stored in the sub-item's
                                        // MSRP field.
                                        item.MSRP = reader["Price"] != null ? Convert.ToDouble(reader["Price"].ToString().Trim()) : 0.00;
                                        item.Discount = reader["Discount"] != null ? Convert.ToDouble(reader["Discount"].ToString().Trim()) : 0.00;
                                        partSubItemsList.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }

                // After the using block, the connection has been disposed, so this normally logs
                // Closed. The log is only a trace and does not change the result.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPartsSubItemsForPart > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPartsSubItemsForPart > Connection Open"));
            }
            catch (Exception ex)
            {
                // Any failure, from opening the query to one bad number in one row, discards the
                // rows already read and signals the caller with null.
                Console.WriteLine(string.Format("GetPartsSubItemsForPart Error:\n\n{0}", ex.Message));
                return null;
            }
            return partSubItemsList;
        }

        // 02/01/2021 added method to get only disabled parts
        // 06/16/2021 fixed wrong parts returned and new query parm to get disabled parts only
        internal static Dictionary<string, DataStructures.PartsTableExt> GetDisabledPartsFromDatabase(string tableName)
        {
            // The full sub-item map is loaded first, so each disabled part can be given its kit
            // contents without one query per part.
            Dictionary<string, List < DataStructures.PurchasesPartsDetailExt >> partsSubItemsDictionary = GetPartsSubItemsFromDatabase();

            // A null map means the sub-item read threw. It is requested again after each
            // ThreadDelay with no cap, so this method does not go on until that read succeeds.
            while (partsSubItemsDictionary == null)
            {
                Utilities.ThreadDelay();
                partsSubItemsDictionary = GetPartsSubItemsFromDatabase();
            }

            // Keys are the part numbers after the '__' prefix below has been applied, so callers
            // look disabled parts up by the prefixed form.
            Dictionary<string, DataStructures.PartsTableExt> partsDictionary = new Dictionary<string, DataStructures.PartsTableExt>();
            try
            {                
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // only inactive parts are pulled here
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='0'", tableName);
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DataStructures.PartsTableExt part = new DataStructures.PartsTableExt();
                                        // ID is read without a guard, and a database null becomes
                                        // an empty string.
                                        part.ID = reader["ID"].ToString().Trim();
                                        // Text columns are trimmed. DBNull passes the null check
                                        // and is stored as an empty string.
                                        part.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        part.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        part.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        // The 28-day default applies when the column is DB
                                        // null. Any other value must convert, or the whole
                                        // method returns null.
                                        part.LeadTimeDays = reader["LeadTimeDays"] != DBNull.Value ? Convert.ToInt32(reader["LeadTimeDays"].ToString().Trim()) : 28; // forcing all parts to have a default leadtime of 28 days
                                        // Price, Weight and Discount are compared with
                                        // DBNull.Value, so a database null gives 0.0, while
                                        // non-numeric text still throws and makes the method
                                        // return null.
                                        part.Price = reader["Price"] != DBNull.Value ? Convert.ToDouble(reader["Price"].ToString().Trim()) : 0.0;
                                        part.Weight = reader["Weight"] != DBNull.Value ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0.0;
                                        part.Discount = reader["Discount"] != DBNull.Value ? Convert.ToDouble(reader["Discount"].ToString().Trim()) : 0.0;
                                        // MaxQty is also guarded against blank text. Other
                                        // numeric columns that are DB null take their defaults.
                                        part.MaxQty = reader["MaxQty"] != null && reader["MaxQty"].ToString().Trim() != string.Empty ? Convert.ToDouble(reader["MaxQty"].ToString().Trim()) : 0;
                                        part.Qty = reader["Qty"] != DBNull.Value ? Convert.ToDouble(reader["Qty"].ToString().Trim()) : 0;
                                        part.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        part.Category = reader["Category"] != null ? reader["Category"].ToString().Trim() : string.Empty;
                                        part.Manufacturer = reader["Manufacturer"] != null ? reader["Manufacturer"].ToString().Trim() : string.Empty;
                                        part.Selectable = reader["Selectable"] != null ? reader["Selectable"].ToString().Trim() : string.Empty;
                                        part.Thumbnail = reader["Thumbnail"] != null ? reader["Thumbnail"].ToString().Trim() : string.Empty;
                                        part.FullImage = reader["FullImage"] != null ? reader["FullImage"].ToString().Trim() : string.Empty;
                                        // LeadTime is kept as trimmed text, separate from the
                                        // numeric LeadTimeDays above.
                                        part.LeadTime = reader["LeadTime"] != null ? reader["LeadTime"].ToString().Trim() : string.Empty;
                                        // 11/10/2021 modified to watch for null Surcharge
                                        double temp;
                                        if (reader["Surcharge"] != null)
                                        {
                                            // When the text is blank or malformed, TryParse sets
                                            // temp to 0, so a bad Surcharge gives 0 instead of
                                            // failing the read the way the other numeric columns
                                            // do.
                                            double.TryParse(reader["Surcharge"].ToString().Trim(), out temp);                                            
                                            part.Surcharge = temp;
                                        }
                                        else
                                            part.Surcharge = 0;

                                        // Active is kept as trimmed text, and the prefix step
                                        // below depends on it.
                                        part.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : string.Empty;
                                        // 08/18/2021 added sub items list to part object - testing new ability to show kit sub items in part details screen
                                        if (partsSubItemsDictionary.ContainsKey(part.PartNumber))
                                            part.SubItemsExt = partsSubItemsDictionary[part.PartNumber];

                                        // The sub-item lookup above uses the plain part number,
                                        // before the prefix is added here. A part 'A100' whose
                                        // Active reads '0' is matched to its sub-items as 'A100'
                                        // and then stored under '__A100'.
                                        if (part.Active == "0")
                                            part.PartNumber = string.Format("__{0}", part.PartNumber);

                                        // When two rows end up with the same prefixed number, the
                                        // first one read is kept and later ones are dropped
                                        // without a message.
                                        if (!partsDictionary.ContainsKey(part.PartNumber))
                                            partsDictionary.Add(part.PartNumber, part);
                                    }
                                }
                            }
                        }
                    }
                }

                // Logs the connection state as a trace; the returned dictionary is unaffected.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetDisabledPartsFromDatabase > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetDisabledPartsFromDatabase > Connection Open"));
            }
            catch (Exception ex)
            {
                // One row that fails to convert makes the whole result null, even when every
                // earlier row mapped correctly.
                Console.WriteLine(string.Format("GetDisabledPartsFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }
            // The dictionary is empty when no row matches the filter or the connection could not
            // be opened.
            return partsDictionary;
        }

        internal static DataStructures.PartsTableExt GetPartByID(string tableName, DataStructures.PartsTableExt part, bool getSubItems)
        {
            // The part starts blank and is returned unchanged in four cases: the internal-only
            // list is null, the connection fails, no row has the ID, or the row is withheld below.
            // Callers get null only when something throws.
            DataStructures.PartsTableExt updatedPart = new DataStructures.PartsTableExt();

            // The internal-only list is reloaded into the shared _InternalOnlyParts field on every
            // call, overwriting what an earlier call stored there.
            try
            {
                // get list of internal only parts
                _InternalOnlyParts = GetInternalOnlyParts("InternalOnlyParts");

                // skip this part if INTERNAL ONLY part in list and this is not an internal user
                if (_InternalOnlyParts != null)
                {
                    // The database is queried only after the internal-only list has loaded. A null
                    // list skips straight to returning the blank part.
                    sqlConnection = new SqlConnection(_SQL_Connection_String);
                    if (OpenSQLConnection(sqlConnection))
                    {
                        using (sqlConnection)
                        {
                            // The ID is bound as a parameter, while the table name is formatted
                            // into the command text.
                            string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [ID]=@ID", tableName);
                            using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                            {
                                // A part whose ID is null is looked up with an empty string.
                                sqlCommand.Parameters.AddWithValue("@ID", (object)part.ID ?? string.Empty);
                                using (SqlDataReader reader = sqlCommand.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        // Each row that gets through replaces updatedPart, so if
                                        // several rows share the ID, the last one allowed through
                                        // is returned.
                                        while (reader.Read())
                                        {
                                            // The part number is read before the other columns
                                            // because the internal-only checks below need it
                                            // first.
                                            string partNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                            // Users whose class is anything other than QUAVIVAN,
                                            // in any letter case, get an empty part for
                                            // internal-only part numbers, because updatedPart
                                            // stays as the blank object created above.
                                            if (PurchaseManager.DataStructures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" && _InternalOnlyParts.Contains(partNumber))
                                            {
                                                //do nothing, skip it.
                                            }
                                            else
                                            {
                                                // 03/15/2024 option to test different user types
                                                if (_InternalOnlyTest && _InternalOnlyParts.Contains(partNumber))
                                                {
                                                    // With _InternalOnlyTest on, internal-only parts are
                                                    // hidden even from QUAVIVAN users, so the class can
                                                    // be checked as an outside user would see it.
                                                    continue;
                                                }

                                                // A fresh object for each accepted row stops fields
                                                // of an earlier row from carrying over.
                                                updatedPart = new DataStructures.PartsTableExt();
                                                updatedPart.ID = reader["ID"].ToString().Trim();
                                                updatedPart.PartNumber = partNumber;
                                                updatedPart.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                                updatedPart.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                                // Here the numeric checks compare with null, not
                                                // DBNull.Value. A database null in these columns
                                                // therefore reaches Convert as blank text, Convert
                                                // throws, and the caller receives null.
                                                updatedPart.LeadTimeDays = reader["LeadTimeDays"] != null ? Convert.ToInt32(reader["LeadTimeDays"].ToString().Trim()) : 28; // forcing all parts to have a default leadtime of 28 days
                                                updatedPart.Price = reader["Price"] != null ? Convert.ToDouble(reader["Price"].ToString().Trim()) : 0.0;
                                                updatedPart.Weight = reader["Weight"] != null ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0.0;
                                                updatedPart.Discount = reader["Discount"] != null ? Convert.ToDouble(reader["Discount"].ToString().Trim()) : 0.0;
                                                // Only MaxQty is also tested for blank text, so an
                                                // empty value becomes 0 instead of throwing.
                                                updatedPart.MaxQty = reader["MaxQty"] != null && reader["MaxQty"].ToString().Trim() != string.Empty ? Convert.ToDouble(reader["MaxQty"].ToString().Trim()) : 0;
                                                updatedPart.Qty = reader["Qty"] != null ? Convert.ToDouble(reader["Qty"].ToString().Trim()) : 0;
                                                updatedPart.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                                updatedPart.Category = reader["Category"] != null ? reader["Category"].ToString().Trim() : string.Empty;
                                                updatedPart.Manufacturer = reader["Manufacturer"] != null ? reader["Manufacturer"].ToString().Trim() : string.Empty;
                                                updatedPart.Selectable = reader["Selectable"] != null ? reader["Selectable"].ToString().Trim() : string.Empty;
                                                updatedPart.Thumbnail = reader["Thumbnail"] != null ? reader["Thumbnail"].ToString().Trim() : string.Empty;
                                                updatedPart.FullImage = reader["FullImage"] != null ? reader["FullImage"].ToString().Trim() : string.Empty;
                                                updatedPart.LeadTime = reader["LeadTime"] != null ? reader["LeadTime"].ToString().Trim() : string.Empty;
                                                // 11/10/2021 modified to watch for null Surcharge
                                                double temp;
                                                if (reader["Surcharge"] != null)
                                                {
                                                    // A Surcharge that does not parse leaves temp at 0,
                                                    // which is then stored.
                                                    double.TryParse(reader["Surcharge"].ToString().Trim(), out temp);
                                                    updatedPart.Surcharge = temp;
                                                }
                                                else
                                                    updatedPart.Surcharge = 0;
                                                // Active is copied as text and has no effect on
                                                // whether this method returns the row.
                                                updatedPart.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : string.Empty;

                                                // 04/09/2021 added option to also pull sub item records for kit parts - used at the catalog level.
                                                if (getSubItems)
                                                {
                                                    //get sub items                        
                                                    updatedPart.SubItemsExt = GetPartsSubItemsByParent("PartsSubItems", part.PartNumber);
                                                    // Sub-items are fetched by the caller's
                                                    // part.PartNumber, not the number just read. A null
                                                    // result, meaning a failed read, is retried after
                                                    // each ThreadDelay with no limit, so this call
                                                    // blocks until a read succeeds.
                                                    while (updatedPart.SubItemsExt == null)
                                                    {
                                                        Utilities.ThreadDelay();
                                                        updatedPart.SubItemsExt = GetPartsSubItemsByParent("PartsSubItems", part.PartNumber);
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
            }
            catch (Exception ex)
            {
                // The shared internal-only list may already have been replaced even when this
                // returns null.
                Console.WriteLine(string.Format("GetPartByID Error:\n\n{0}", ex.Message));
                return null;
            }

            // This path returns either the mapped row or the blank starting object, never null.
            return updatedPart;
        }

        internal static List<DataStructures.PurchasesPartsDetailExt> GetPartsSubItemsByParent(string tableName, string ParentPartNumber)
        {
            // Maps rows the same way as GetPartsSubItemsForPart, but the table name comes from the
            // caller and no connection state is logged. GetPartByID retries this method for as
            // long as it returns null.
            List<DataStructures.PurchasesPartsDetailExt> partSubItemsList = new List<DataStructures.PurchasesPartsDetailExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The parent number is a parameter, while the table name is formatted into
                        // the command text.
                        using (SqlCommand sqlCommand = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [Parent_PartNumber]=@ParentPartNumber", tableName), sqlConnection))
                        {
                            // A null parent number is sent as an empty string, which matches rows
                            // whose parent number is blank.
                            sqlCommand.Parameters.AddWithValue("@ParentPartNumber", (object)ParentPartNumber ?? string.Empty);
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DataStructures.PurchasesPartsDetailExt item = new DataStructures.PurchasesPartsDetailExt();
                                        item.ID = reader["ID"].ToString().Trim();
                                        item.ParentPartNum = reader["Parent_PartNumber"] != null ? reader["Parent_PartNumber"].ToString().Trim() : string.Empty;
                                        item.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        item.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        item.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        item.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        // Convert throws on blank or non-numeric text, so one bad
                                        // row makes this method return null, and GetPartByID then
                                        // keeps retrying it.
                                        item.Weight = reader["Weight"] != null ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0.00;
                                        // Qty must be whole-number text here: '3' gives 3, but
                                        // '3.0' throws.
                                        item.Qty = reader["Qty"] != null ? Convert.ToInt32(reader["Qty"].ToString().Trim()) : 0;
                                        item.MSRP = reader["Price"] != null ? Convert.ToDouble(reader["Price"].ToString().Trim()) : 0.00;
                                        item.Discount = reader["Discount"] != null ? Convert.ToDouble(reader["Discount"].ToString().Trim()) : 0.00;
                                        partSubItemsList.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPartsSubItemsByParent Error:\n\n{0}", ex.Message));
                return null;
            }
            return partSubItemsList;
        }

        internal static Dictionary<string, List<DataStructures.PurchasesPartsDetailExt>> GetPartsSubItemsFromDatabase()
        {
            // Maps each parent part number to its sub-items in reader order. A parent with no
            // sub-items gets no key.
            Dictionary<string, List<DataStructures.PurchasesPartsDetailExt>> partsSubItemsDictionary = new Dictionary<string, List<DataStructures.PurchasesPartsDetailExt>>();
            try
            {                
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The whole table is read with no filter, so the map covers every parent
                        // in one pass.
                        string query = string.Format("SELECT * FROM [dbo].[PartsSubItems]");
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DataStructures.PurchasesPartsDetailExt part = new DataStructures.PurchasesPartsDetailExt();
                                        part.ID = reader["ID"].ToString().Trim();
                                        part.ParentPartNum = reader["Parent_PartNumber"] != null ? reader["Parent_PartNumber"].ToString().Trim() : string.Empty;
                                        part.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        part.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        part.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        part.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        // Unlike the per-part readers, numeric columns go through
                                        // ReadSubItemDouble and ReadSubItemInt, so blank or
                                        // malformed values become 0 and cannot make the whole map
                                        // null.
                                        part.Weight = reader["Weight"] != null ? ReadSubItemDouble(reader["Weight"]) : 0.00;
                                        part.Qty = reader["Qty"] != null ? ReadSubItemInt(reader["Qty"]) : 0;
                                        part.MSRP = reader["Price"] != null ? ReadSubItemDouble(reader["Price"]) : 0.00;
                                        part.Discount = reader["Discount"] != null ? ReadSubItemDouble(reader["Discount"]) : 0.00;

                                        // Rows are grouped by parent: the first row for a parent
                                        // creates its list, and later rows are appended. Rows with
                                        // parents P1, P1 and P2 give P1 with two items and P2 with
                                        // one.
                                        if (!partsSubItemsDictionary.ContainsKey(part.ParentPartNum))
                                            partsSubItemsDictionary.Add(part.ParentPartNum, new List<DataStructures.PurchasesPartsDetailExt> { part });
                                        else if (partsSubItemsDictionary.ContainsKey(part.ParentPartNum))
                                            partsSubItemsDictionary[part.ParentPartNum].Add(part);
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPartsSubItemsFromDatabase > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPartsSubItemsFromDatabase > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPartsSubItemsFromDatabase Error:\n\n{0}", ex.Message));
                // GetDisabledPartsFromDatabase treats this null as a signal to wait and read
                // again.
                return null;
            }
            return partsSubItemsDictionary;
        }

        // 11/11/2024 added
        public static Dictionary<string, DataStructures.PlayDesignerSubComponents> GetPlayDesignerSubComponents(string tableName)
        {
            // Keys are AX_PartNumber values, which GetPlayDesignerSubAssemblies uses to find each
            // sub-component's description and prefix list.
            Dictionary<string, DataStructures.PlayDesignerSubComponents> playDesignerSubComponentsDictionary = new Dictionary<string, DataStructures.PlayDesignerSubComponents>();
            try
            {  
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        //note:::: filter by active = 1, only the most up to date part data is kept here
                        using (SqlCommand sqlCommand = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID]", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // ID and Active must be integer text, or the whole method
                                        // returns null. The string columns are copied untrimmed,
                                        // so keys keep any spaces stored around them.
                                        DataStructures.PlayDesignerSubComponents subComponent = new DataStructures.PlayDesignerSubComponents
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            PartNumber = reader["PartNumber"].ToString(),
                                            PD_PartNumber = reader["PD_PartNumber"].ToString(),
                                            AX_PartNumber = reader["AX_PartNumber"].ToString(),
                                            Description = reader["Description"].ToString(),
                                            SystemType = reader["SystemType"].ToString(),
                                            PrefixList = reader["PrefixList"].ToString(),
                                            Category = reader["Category"].ToString(),
                                            Active = Convert.ToInt32(reader["Active"].ToString().Trim()),
                                        };

                                        // Rows arrive in ID order, so when two active rows share
                                        // an AX_PartNumber, the one with the lower ID is kept and
                                        // the other is only logged.
                                        if (!playDesignerSubComponentsDictionary.ContainsKey(subComponent.AX_PartNumber))
                                            playDesignerSubComponentsDictionary.Add(subComponent.AX_PartNumber, subComponent);
                                        else
                                        {
                                            Console.WriteLine(string.Format("Duplicate record detected ({0}: {1})", subComponent.PartNumber, subComponent.Description));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPlayDesignerSubComponents > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPlayDesignerSubComponents > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPlayDesignerSubComponents Error:\n\n{0}", ex.Message));
                // Null tells the caller the read failed, as opposed to an empty dictionary when no
                // active rows exist.
                return null;
            }
            return playDesignerSubComponentsDictionary;
        }

        // 11/11/2024 added
        public static Dictionary<string, DataStructures.PlayDesignerSubAssemblies> GetPlayDesignerSubAssemblies(string tableName, Dictionary<string, DataStructures.PlayDesignerSubComponents> PD_SubComponentsDictionary)
        {
            // Maps each SubAssemblyPN to one object that gathers all of its sub-components. The
            // first row seen for an assembly becomes the stored object.
            Dictionary<string, DataStructures.PlayDesignerSubAssemblies> playDesignerSubAssembliesDictionary = new Dictionary<string, DataStructures.PlayDesignerSubAssemblies>();
            try
            {               
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        //note:::: filter by active = 1, only includes the most up to date part data
                        using (SqlCommand sqlCommand = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID] ", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DataStructures.PlayDesignerSubAssemblies subAssembly = new DataStructures.PlayDesignerSubAssemblies
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            SubAssemblyPN = reader["SubAssemblyPN"].ToString().Trim(),
                                            AX_SubAssemblyPN = reader["AX_SubAssemblyPN"].ToString().Trim(),
                                            SubComponentPN = reader["SubComponentPN"].ToString().Trim(),
                                            PD_SubComponentPN = reader["PD_SubComponentPN"].ToString().Trim(),
                                            AX_SubComponentPN = reader["AX_SubComponentPN"].ToString().Trim(),
                                            Active = Convert.ToInt32(reader["Active"].ToString().Trim()),
                                        };

                                        // Membership is tested and recorded with SubComponentPN.
                                        // On a freshly built row the list
                                        // is taken to start empty, so this check passes and every
                                        // row goes on to be merged.
                                        if (!subAssembly.SubComponent_PN_List.Contains(subAssembly.SubComponentPN))
                                        {
                                            // Because the part number is recorded on the row's own
                                            // object, a row that becomes the stored entry already
                                            // lists its first sub-component.
                                            subAssembly.SubComponent_PN_List.Add(subAssembly.SubComponentPN);

                                            // A blank or database-null SubComponentQty counts as
                                            // 1, and any other text must parse as a number, so '2'
                                            // gives 2.0.
                                            double qty = reader["SubComponentQty"].ToString() != string.Empty ? Convert.ToDouble(reader["SubComponentQty"].ToString()) : 1;
                                            // Both lookups use the trimmed AX_SubComponentPN. A
                                            // part missing from the sub-component map gets '---'
                                            // as its description and an empty prefix list, and a
                                            // null map throws here so the method returns null.
                                            string description = PD_SubComponentsDictionary.ContainsKey(subAssembly.AX_SubComponentPN) ? PD_SubComponentsDictionary[subAssembly.AX_SubComponentPN].Description : "---";
                                            string designer = PD_SubComponentsDictionary.ContainsKey(subAssembly.AX_SubComponentPN) ? PD_SubComponentsDictionary[subAssembly.AX_SubComponentPN].PrefixList : string.Empty;

                                            // The new sub-component takes this row's ID, so a
                                            // merged item keeps the ID of the row that first added
                                            // that part number.
                                            DataStructures.PlayDesignerSubComponents subComponent = new DataStructures.PlayDesignerSubComponents
                                            {
                                                ID = subAssembly.ID,
                                                PartNumber = subAssembly.SubComponentPN,
                                                AX_PartNumber = subAssembly.AX_SubComponentPN,
                                                Description = description,
                                                PrefixList = designer,
                                                Qty = qty,
                                            };

                                            // The row's own list gets the sub-component too, so a
                                            // row stored as a new entry starts with exactly one
                                            // item.
                                            subAssembly.SubComponentList.Add(subComponent);

                                            // A new assembly number stores the row object itself,
                                            // and later rows with that number are merged into it
                                            // instead of being stored.
                                            if (!playDesignerSubAssembliesDictionary.ContainsKey(subAssembly.SubAssemblyPN))
                                                playDesignerSubAssembliesDictionary.Add(subAssembly.SubAssemblyPN, subAssembly);
                                            else if (playDesignerSubAssembliesDictionary.ContainsKey(subAssembly.SubAssemblyPN))
                                            {
                                                // Membership is checked against the stored entry's
                                                // list, not the row's own list, because the row's
                                                // list holds only this row's part number.
                                                if (!playDesignerSubAssembliesDictionary[subAssembly.SubAssemblyPN].SubComponent_PN_List.Contains(subAssembly.SubComponentPN))
                                                {
                                                    playDesignerSubAssembliesDictionary[subAssembly.SubAssemblyPN].SubComponent_PN_List.Add(subAssembly.SubComponentPN);
                                                    playDesignerSubAssembliesDictionary[subAssembly.SubAssemblyPN].SubComponentList.Add(subComponent);
                                                }
                                                else
                                                {
                                                    // 02/21/2025 manage duplicate subcomponents for the same subassembly, let's combine them, adding the quanty to the other item.
                                                    DataStructures.PlayDesignerSubComponents dupSubComponent = new DataStructures.PlayDesignerSubComponents();
                                                    // The loop finds the first listed sub-component with
                                                    // the same part number. It compares PartNumber,
                                                    // which was set from SubComponentPN when that item
                                                    // was built.
                                                    foreach(DataStructures.PlayDesignerSubComponents item in playDesignerSubAssembliesDictionary[subAssembly.SubAssemblyPN].SubComponentList)
                                                    {
                                                        if(item.PartNumber == subAssembly.SubComponentPN)
                                                        {
                                                            dupSubComponent = item;
                                                            break;
                                                        }
                                                    }

                                                    if(dupSubComponent.PartNumber != string.Empty)
                                                    {
                                                        // The quantity is added to the item already held by
                                                        // the stored entry. Rows SA1/C1 with 2, SA1/C2 blank
                                                        // and SA1/C1 with 3 leave SA1 holding C1 at 5 and C2
                                                        // at 1.
                                                        dupSubComponent.Qty += subComponent.Qty;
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

                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPlayDesignerSubAssemblies > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPlayDesignerSubAssemblies > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPlayDesignerSubAssemblies Error:\n\n{0}", ex.Message));
                // Null means a row failed to convert or the map argument was null, and any partial
                // results are dropped.
                return null;
            }
            return playDesignerSubAssembliesDictionary;
        }

        // 11/11/2024 added
        public static List<DataStructures.PlayDesignerSubAssemblies> GetPlayDesignerSubAssembliesList(string tableName)
        {
            // Returns one object per active row in ID order, without the grouping and quantity
            // merging done by GetPlayDesignerSubAssemblies. SubComponentList is not filled by this
            // method.
            List<DataStructures.PlayDesignerSubAssemblies> playDesignerSubAssembliesList = new List<DataStructures.PlayDesignerSubAssemblies>();
            try
            {                
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        //note:::: filter by active = 1, only includes the most up to date part data
                        using (SqlCommand sqlCommand = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID] ", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // ID and Active must be integer text. The string columns
                                        // are trimmed, and a database null becomes an empty
                                        // string.
                                        DataStructures.PlayDesignerSubAssemblies subAssembly = new DataStructures.PlayDesignerSubAssemblies
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            SubAssemblyPN = reader["SubAssemblyPN"].ToString().Trim(),
                                            AX_SubAssemblyPN = reader["AX_SubAssemblyPN"].ToString().Trim(),
                                            SubComponentPN = reader["SubComponentPN"].ToString().Trim(),
                                            PD_SubComponentPN = reader["PD_SubComponentPN"].ToString().Trim(),
                                            AX_SubComponentPN = reader["AX_SubComponentPN"].ToString().Trim(),
                                            Active = Convert.ToInt32(reader["Active"].ToString().Trim()),
                                        };

                                        playDesignerSubAssembliesList.Add(subAssembly);
                                    }
                                }
                            }
                        }
                    }
                }

                // Unlike the other readers, this one logs the connection state only when
                // ShowConsoleMessages is set.
                if (ShowConsoleMessages)
                {
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                        Console.WriteLine(string.Format("GetPlayDesignerSubAssembliesList > Connection Closed"));
                    else if (sqlConnection.State == System.Data.ConnectionState.Open)
                        Console.WriteLine(string.Format("GetPlayDesignerSubAssembliesList > Connection Open"));
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPlayDesignerSubAssembliesList Error:\n\n{0}", ex.Message));
                return null;
            }
            return playDesignerSubAssembliesList;
        }

        // 04/18/2024 added for new configuration screen
        internal static Dictionary<string, DataStructures.ColorsType> GetColorsData(string tableName)
        {
            // Maps a color key to its row, and the key depends on which color columns are filled,
            // as set out below.
            Dictionary<string, DataStructures.ColorsType> colorsDictionary = new Dictionary<string, DataStructures.ColorsType>();

            try
            {
                // Times the whole read for the log line at the end.
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The query names the database through _DBDC as well as the table, so it
                        // reads from that database whatever the connection's default database is.
                        string query = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DataStructures.ColorsType color = new DataStructures.ColorsType();
                                        // ID must be integer text, or the method returns null.
                                        color.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        color.Marketing_Color = reader["Marketing_Color"].ToString().Trim();
                                        color.Color1 = reader["Color1"].ToString().Trim();
                                        color.Color2 = reader["Color2"].ToString().Trim();
                                        color.Color_Value = reader["Color_Value"].ToString().Trim();

                                        // Both colors give 'Color1|Color2', Color1 alone gives
                                        // Color1, and no colors give Marketing_Color. For Color1
                                        // 'Red' and Color2 'Blue', the key is 'Red|Blue'.
                                        string keyValue = string.Empty;
                                        if (color.Color1 != string.Empty && color.Color2 != string.Empty)
                                            keyValue = string.Format("{0}|{1}", color.Color1, color.Color2);
                                        else if (color.Color1 != string.Empty && color.Color2 == string.Empty)
                                            keyValue = string.Format("{0}", color.Color1);
                                        else if (color.Color1 == string.Empty && color.Color2 == string.Empty && color.Marketing_Color != string.Empty)
                                            keyValue = string.Format("{0}", color.Marketing_Color);

                                        // Rows that fit no rule, such as Color2 without Color1,
                                        // keep the starting empty key and share it, so only the
                                        // first of them is stored. Any later duplicate key is
                                        // likewise dropped without a message.
                                        if (!colorsDictionary.ContainsKey(keyValue))
                                        {
                                            colorsDictionary.Add(keyValue, color);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetColorsData > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetColorsData > Connection Open"));

                stopWatch.Stop();

                // Seconds are rounded to two places, so 1.2345 seconds logs as 1.23.
                Console.WriteLine("GetColorsData took " + Math.Round(stopWatch.Elapsed.TotalSeconds, 2).ToString() + " seconds");

            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetColorsData Error:\n\n{0}", ex.Message));
                // The timing line is not written when the read fails, because the exception skips
                // past it.
                return null;
            }
            return colorsDictionary;
        }

        // Reads a numeric sub-item column; blank, DB null or malformed text gives 0.
        private static double ReadSubItemDouble(object value)
        {
            // TryParse always assigns result, setting it to 0 on failure, and parses using the
            // current culture's number format, so ' 4.5 ' yields 4.5. ToString is called on the
            // argument, so it must not be null; callers check for null first.
            double result;
            double.TryParse(value.ToString().Trim(), out result);
            return result;
        }

        // Reads an integer sub-item column; blank, DB null or malformed text gives 0.
        private static int ReadSubItemInt(object value)
        {
            // int.TryParse rejects decimal text, so '2' yields 2 but '2.5' yields 0 rather than a
            // rounded value. The argument must not be null.
            int result;
            int.TryParse(value.ToString().Trim(), out result);
            return result;
        }

        #endregion Internal Methods
    }
}
