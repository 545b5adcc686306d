/*
 * Reads, creates, updates and deletes purchasing parts and the sub-item rows linked to them by
 * parent part number, and loads purchasing dashboard rows into dictionaries keyed by purchase ID.
 * Creating a part inserts the part row and then its sub-items. Updating a part reads the stored
 * copy, writes each changed column through UpdateTableField, and then replaces the sub-items by
 * deleting the stored ones and inserting the caller's list. The read methods put their connection
 * into the class-level sqlConnection field, so each call replaces what that field held before,
 * while the write methods open local connections. Errors are caught and written to the console,
 * and the methods signal them by returning null or false; several callers retry with
 * Utilities.ThreadDelay until a read returns non-null.
 */
using Newtonsoft.Json;
using PurchaseManager.DataStructures;
using static PurchaseManager.MainWindow;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Windows;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        // PURCHSING PARTS -- CRUD 
        internal static List<PurchasesPartsDetailExt> GetPurchasingPartsSubItemsByParent(string tableName, string ParentPartNumber)
        {
            // Collects every row whose Parent_PartNumber equals the given value. An empty list
            // means nothing matched, while null means the query threw, which lets callers tell the
            // two cases apart and retry only on null.
            List<PurchasesPartsDetailExt> newList = new List<PurchasesPartsDetailExt>();

            try
            {
                // The connection is stored in the shared sqlConnection field rather than a local,
                // replacing whatever an earlier read left there; the using block below disposes it
                // when reading ends.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table name is put into the statement text because an identifier
                        // cannot be a parameter; only the parent part number is sent as a
                        // parameter.
                        string sql1 = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Parent_PartNumber]=@ParentPartNumber", tableName);

                        using (SqlCommand command = new SqlCommand(sql1, sqlConnection))
                        {
                            // A null parent number is sent as an empty string, so it matches rows
                            // whose parent is empty text, not rows where the column is NULL.
                            command.Parameters.AddWithValue("@ParentPartNumber", ParentPartNumber ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PurchasesPartsDetailExt subitem = new PurchasesPartsDetailExt();
                                        // Every value is trimmed, so trailing spaces stored in a
                                        // column do not reach the object.
                                        subitem.ID = reader["ID"].ToString().Trim();
                                        subitem.ParentPartNum = reader["Parent_PartNumber"] != null ? reader["Parent_PartNumber"].ToString().Trim() : string.Empty;
                                        subitem.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        subitem.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        subitem.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        subitem.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        subitem.Weight = reader["Weight"] != null ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0;
                                        // Sub-item Qty is parsed as a whole number, so a stored
                                        // "2.5" throws here, unlike the part Qty read as a double
                                        // in GetPurchasingPartByID.
                                        subitem.Qty = reader["Qty"] != null ? Convert.ToInt32(reader["Qty"].ToString().Trim()) : 0;

                                        newList.Add(subitem);
                                    }
                                }
                            }
                        }
                    } //Close the SQL Connection
                }
            }
            catch (Exception ex)
            {
                // The exception is only written to the console; the null return is what the retry
                // loops in this class check for.
                Console.WriteLine(string.Format("GetPurchasingPartsSubItemsByParent Error:\n\n{0}", ex.Message));
                return null;
            }

            return newList;
        }
        /// <summary>
        /// Looks up a part using only the ID of the passed object. If no row matches, it returns an
        /// empty PartsTableExt rather than null, because null is kept for a failed query. When
        /// getSubItems is true, the sub-items are loaded using the PartNumber of the passed object,
        /// and the call retries until that load succeeds.
        /// </summary>
        internal static PartsTableExt GetPurchasingPartByID(string tableName, PartsTableExt part, bool getSubItems)
        {
            // This default object is what the caller receives when no row has the requested ID.
            PartsTableExt returnPart = new PartsTableExt();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string sql1 = string.Format("SELECT * FROM [dbo].[{0}] WHERE [ID]=@ID", tableName);

                        using (SqlCommand command = new SqlCommand(sql1, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@ID", part.ID ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // If several rows match, each pass replaces returnPart, so the
                                    // last row read is the one returned.
                                    while (reader.Read())
                                    {
                                        returnPart = new PartsTableExt();
                                        returnPart.ID = reader["ID"].ToString().Trim();
                                        returnPart.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        returnPart.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        returnPart.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        returnPart.Weight = reader["Weight"] != null ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0;
                                        // Qty is parsed as a double here, and UpdatePurchasingPart
                                        // compares this value against the caller's Qty to decide
                                        // whether to write it.
                                        returnPart.Qty = reader["Qty"] != null ? Convert.ToDouble(reader["Qty"].ToString().Trim()) : 0;
                                        returnPart.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        returnPart.Category = reader["Category"] != null ? reader["Category"].ToString().Trim() : string.Empty;
                                        returnPart.Manufacturer = reader["Manufacturer"] != null ? reader["Manufacturer"].ToString().Trim() : string.Empty;
                                        // Selectable and Active stay as trimmed text, so
                                        // UpdatePurchasingPart compares them as strings, and any
                                        // difference in spelling counts as a change.
                                        returnPart.Selectable = reader["Selectable"] != null ? reader["Selectable"].ToString().Trim() : string.Empty;
                                        returnPart.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : string.Empty;

                                        if(getSubItems)
                                        {
                                            // This nested read assigns a new connection to the
                                            // shared sqlConnection field while the outer reader is
                                            // still open. The outer using statement captured its
                                            // own connection object when it was entered, so that
                                            // earlier connection is still the one it disposes.
                                            returnPart.SubItemsExt = GetPurchasingPartsSubItemsByParent("PurchasingPartsSubItems", part.PartNumber);
                                            // The sub-item read is repeated after
                                            // Utilities.ThreadDelay for as long as it returns
                                            // null. An empty list ends the loop.
                                            while (returnPart.SubItemsExt == null)
                                            {
                                                Utilities.ThreadDelay();
                                                returnPart.SubItemsExt = GetPurchasingPartsSubItemsByParent("PurchasingPartsSubItems", part.PartNumber);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } //Close the SQL Connection
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPurchasingPartByID Error:\n\n{0}", ex.Message));
                // Null here means the query threw, which is different from the empty part returned
                // when no row matched.
                return null;
            }

            return returnPart;
        }
        /// <summary>
        /// Inserts one part row and then, if the part has any, its sub-item rows. The ID column is
        /// not written here. The boolean returned reflects the part insert and any exception; the
        /// true or false from CreatePurchasingSubItems is not used.
        /// </summary>
        internal static bool CreatePurchasingPart(string tableName, PartsTableExt part)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    // The connection is a local one, so this method does not touch the shared
                    // sqlConnection field used by the readers.
                    conn.Open();

                    string sql = string.Empty;

                    sql = string.Format("INSERT INTO [dbo].[{0}] " +
                        "([PartNumber], [Name], [Description], [Weight], [Qty], [Material], [Category], [Manufacturer], [Selectable], [Active]) VALUES " +
                        "(@PartNumber, @Name, @Description, @Weight, @Qty, @Material, @Category, @Manufacturer, @Selectable, @Active)", tableName);

                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        // Each value is sent as text through ToString. A null text property
                        // therefore throws before the insert runs, and the method returns false
                        // with nothing written. Weight and Qty reach the database in their text
                        // form, for example 2.5 as "2.5".
                        cmd.Parameters.AddWithValue("@PartNumber", part.PartNumber.ToString());
                        cmd.Parameters.AddWithValue("@Name", part.Name.ToString());
                        cmd.Parameters.AddWithValue("@Description", part.Description.ToString());
                        cmd.Parameters.AddWithValue("@Weight", part.Weight.ToString());
                        cmd.Parameters.AddWithValue("@Qty", part.Qty.ToString());
                        cmd.Parameters.AddWithValue("@Material", part.Material.ToString());
                        cmd.Parameters.AddWithValue("@Category", part.Category.ToString());
                        cmd.Parameters.AddWithValue("@Manufacturer", part.Manufacturer.ToString());
                        cmd.Parameters.AddWithValue("@Selectable", part.Selectable.ToString());
                        cmd.Parameters.AddWithValue("@Active", part.Active);
                        cmd.ExecuteNonQuery();
                    }

                    // SubItemsExt must not be null. A null list throws at this point, after the
                    // part row has already been inserted, so the method returns false even though
                    // the row exists.
                    if (part.SubItemsExt.Count() > 0)
                    {
                        // The sub-items are written through their own connection with no shared
                        // transaction, so the part row stays in the table if this step fails.
                        CreatePurchasingSubItems("PurchasingPartsSubItems", part);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreatePurchasingPart Error:\n\n{0}", ex.Message));
                return false;
            }
        }
        /// <summary>
        /// Inserts one row for each entry in part.SubItemsExt, each linked to part.PartNumber. An
        /// empty list inserts nothing and returns true. Each insert commits on its own, so an
        /// exception partway through keeps the rows already written and returns false.
        /// </summary>
        internal static bool CreatePurchasingSubItems(string tableName, PartsTableExt part)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sql = string.Empty;

                    sql = string.Format("INSERT INTO [dbo].[{0}] " +
                            "([PartNumber], [Parent_PartNumber], [Name], [Description], [Qty], [Weight], [Material], [Active]) VALUES " +
                            "(@PartNumber, @Parent_PartNumber, @Name, @Description, @Qty, @Weight, @Material, @Active)", tableName);

                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        foreach (PurchasesPartsDetailExt subitem in part.SubItemsExt)
                        {
                            // The same command is reused on every pass. Without the Clear, the
                            // second pass would add @PartNumber a second time and the statement
                            // would not execute.
                            cmd.Parameters.Clear();

                            cmd.Parameters.AddWithValue("@PartNumber", subitem.PartNumber.ToString());
                            // The parent comes from the part and not from subitem.ParentPartNum,
                            // so every row is attached to the part's current number.
                            cmd.Parameters.AddWithValue("@Parent_PartNumber", part.PartNumber.ToString());
                            cmd.Parameters.AddWithValue("@Name", subitem.Name.ToString());
                            cmd.Parameters.AddWithValue("@Description", subitem.Description.ToString());
                            cmd.Parameters.AddWithValue("@Qty", subitem.Qty.ToString());
                            cmd.Parameters.AddWithValue("@Weight", subitem.Weight.ToString());
                            cmd.Parameters.AddWithValue("@Material", subitem.Material.ToString());
                            // Every inserted sub-item is marked active as "1", whatever the
                            // in-memory item holds.
                            cmd.Parameters.AddWithValue("@Active", "1");
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreatePurchasingSubItems Error:\n\n{0}", ex.Message));
                return false;
            }
        }
        /// <summary>
        /// Updates a stored part by ID. It reads the stored copy, writes each changed column with a
        /// separate UpdateTableField call, and then replaces all sub-items. Only an empty-string ID
        /// is turned away before any database work, by returning false.
        /// </summary>
        internal static bool UpdatePurchasingPart(string tablename, PartsTableExt part)
        {
            if (part.ID != string.Empty)
            {
                try
                {
                    // Passing false skips the sub-item load, since only the column values are
                    // compared. The read is retried until it is non-null. If no row has this ID,
                    // the empty part that comes back differs in most fields, so those fields are
                    // sent as updates against an ID that matches no row.
                    var firstVersion = GetPurchasingPartByID(tablename, part, false);
                    while (firstVersion == null)
                    {
                        Utilities.ThreadDelay();
                        firstVersion = GetPurchasingPartByID(tablename, part, false);
                    }

                    // A leading "__" marker is removed first, so "__AB12" becomes "AB12". The
                    // caller's object is changed in place, and the stripped value is what gets
                    // compared, written and used to find sub-items. DeletePurchasingPart also
                    // checks for this prefix.
                    if (part.PartNumber.StartsWith("__", StringComparison.Ordinal)) part.PartNumber = part.PartNumber.Substring(2, part.PartNumber.Length - 2);

                    // Strings are compared with ==, which is ordinal and case-sensitive, so "ab"
                    // against "AB" triggers a write. Weight and Qty are compared as doubles and
                    // written as their ToString text.
                    if (firstVersion.PartNumber != part.PartNumber) UpdateTableField(tablename, "PartNumber", part.PartNumber, "ID", part.ID.ToString());
                    if (firstVersion.Name != part.Name) UpdateTableField(tablename, "Name", part.Name, "ID", part.ID.ToString());
                    if (firstVersion.Description != part.Description) UpdateTableField(tablename, "Description", part.Description, "ID", part.ID.ToString());
                    if (firstVersion.Weight != part.Weight) UpdateTableField(tablename, "Weight", part.Weight.ToString(), "ID", part.ID.ToString());
                    if (firstVersion.Qty != part.Qty) UpdateTableField(tablename, "Qty", part.Qty.ToString(), "ID", part.ID.ToString());
                    if (firstVersion.Material != part.Material) UpdateTableField(tablename, "Material", part.Material, "ID", part.ID.ToString());
                    if (firstVersion.Category != part.Category) UpdateTableField(tablename, "Category", part.Category, "ID", part.ID.ToString());
                    if (firstVersion.Manufacturer != part.Manufacturer) UpdateTableField(tablename, "Manufacturer", part.Manufacturer, "ID", part.ID.ToString());
                    if (firstVersion.Selectable != part.Selectable) UpdateTableField(tablename, "Selectable", part.Selectable, "ID", part.ID.ToString());
                    if (firstVersion.Active != part.Active) UpdateTableField(tablename, "Active", part.Active, "ID", part.ID.ToString());
                    // The delete must run before the insert. Both calls find and write rows by
                    // part.PartNumber, so running the insert first would let the delete remove the
                    // new rows as well.
                    DeletePurchasingSubItemsForPart("PurchasingPartsSubItems", part);
                    CreatePurchasingSubItems("PurchasingPartsSubItems", part);

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(string.Format("UpdatePurchasingPart Error:\n\n{0}", ex.Message));
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes the part row by ID. It then deletes the part's stored sub-items, but only if the
        /// in-memory SubItemsExt list is non-empty and the part number does not start with "__".
        /// Any exception returns false.
        /// </summary>
        internal static bool DeletePurchasingPart(string tableName, PartsTableExt partToDelete)
        {
            try
            {
                //Start SQL Connection for All other Operations
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sql = string.Empty;

                    sql = string.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", tableName);

                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        // A null ID is sent as an empty string, so it deletes only rows whose ID
                        // is empty text.
                        cmd.Parameters.AddWithValue("@ID", partToDelete.ID ?? string.Empty);
                        cmd.ExecuteNonQuery();
                    }

                    // SubItemsExt must not be null. A null list throws here after the part row is
                    // already gone, and the method returns false. Because the check uses the
                    // in-memory list, stored sub-items stay in place when that list is empty.
                    if (partToDelete.SubItemsExt.Count() > 0 && !partToDelete.PartNumber.StartsWith("__", StringComparison.Ordinal))
                        DeletePurchasingSubItemsForPart("PurchasingPartsSubItems", partToDelete);
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("DeletePurchasingPart Error:\n\n{0}", ex.Message));
                return false;
            }
        }
        /// <summary>
        /// Loads every sub-item and takes the group stored under partToDelete.PartNumber. It then
        /// deletes each row in that group by matching both its parent number and its ID. The lookup
        /// always reads PurchasingPartsSubItems, while the deletes target tableName.
        /// </summary>
        internal static bool DeletePurchasingSubItemsForPart(string tableName, PartsTableExt partToDelete)
        {
            try
            {
                // The full sub-item load is retried after a delay until it returns non-null.
                var subItems = GetPurchasingPartsSubItemsFromDatabase("PurchasingPartsSubItems");
                while (subItems == null)
                {
                    Utilities.ThreadDelay();
                    subItems = GetPurchasingPartsSubItemsFromDatabase("PurchasingPartsSubItems");
                }

                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sql = string.Empty;

                    // If no entry exists for this part number, nothing is deleted and the method
                    // still returns true.
                    if (subItems.ContainsKey(partToDelete.PartNumber))
                    {
                        var subs = subItems[partToDelete.PartNumber];
                        foreach (var subitem in subs)
                        {
                            // A new command runs for each sub-item, and a row is removed only when
                            // both the parent number and the ID match. A null value is sent as an
                            // empty string.
                            sql = string.Format("DELETE FROM [dbo].[{0}] WHERE [Parent_PartNumber] = @Parent_PartNumber AND [ID] = @ID;", tableName);

                            using (SqlCommand cmd = new SqlCommand(sql, conn))
                            {
                                cmd.Parameters.AddWithValue("@Parent_PartNumber", subitem.ParentPartNum ?? string.Empty);
                                cmd.Parameters.AddWithValue("@ID", subitem.ID ?? string.Empty);
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("DeletePurchasingSubItemsForPart Error:\n\n{0}", ex.Message));
                return false;
            }
        }
        // PURCHASING -- CRUD

        internal static Dictionary<string, PurchasingDashData> GetAllPurchasingDashboardData(string tableName, List<SearchCriteria> searchCriteria, string date, bool additionalFields)
        {
            // Builds a dictionary of dashboard rows keyed by PurchaseID, optionally filtered by
            // substring matches on columns and by a date range. Only the first row for each ID is
            // kept, and rows whose status contains REJECTED or CANCELLED are left out. Any
            // exception, including a badly formed date string, makes the method return null.
            Dictionary<string, PurchasingDashData> purchaseDataDict = new Dictionary<string, PurchasingDashData>();

            try
            {
                DateTime fromDate = new DateTime();
                DateTime toDate = new DateTime();
                string tod = "";
                string fromd = "";
                // The date string is expected as "month/day/year|month/day/year", and each half is
                // rebuilt as "year/month/day". A string with no '|' or fewer than three '/' parts
                // throws and returns null. A null date is not equal to string.Empty, so it reaches
                // Split and also returns null.
                if (date != string.Empty)
                {
                    var dateRange = date.Split(new char[] { '|' });

                    var splitFromDate = dateRange[0].Split(new char[] { '/' }).ToList();
                    string fmonth = splitFromDate[0].Trim();
                    string fday = splitFromDate[1].Trim();
                    string fyear = splitFromDate[2].Trim();
                    fromd = $"{fyear}/{fmonth}/{fday}";
                    fromDate = StringHelper.Strings.ConvertStringToDateTime(fromd);

                    var splitToDate = dateRange[1].Split(new char[] { '/' }).ToList();
                    string tmonth = splitToDate[0].Trim();
                    string tday = splitToDate[1].Trim();
                    string tyear = splitToDate[2].Trim();
                    tod = $"{tyear}/{tmonth}/{tday}";
                    toDate = StringHelper.Strings.ConvertStringToDateTime(tod);
                }
                

                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    List<SqlParameter> sqlParams = new List<SqlParameter>();
                    // With no criteria and no date, this unfiltered SELECT is the query that runs.
                    // The table is qualified with the database held in _DBDC.
                    string sql1 = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
                    if ((searchCriteria != null && searchCriteria.Count > 0) || date != string.Empty)
                    {
                        sql1 = string.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tableName);
                        // A single criterion produces "WHERE [Col] Like '%' + @Search0 + '%'", a
                        // substring match. For example, the value "ab" matches the text "LAB".
                        if (searchCriteria != null && searchCriteria.Count == 1)
                        {
                            // The column name from the criterion is wrapped in brackets after
                            // QuoteIdentifier, while its value is sent only as a parameter.
                            sql1 += string.Format("WHERE [{0}] Like '%' + @Search0 + '%'", QuoteIdentifier(searchCriteria[0].Name));
                            sqlParams.Add(new SqlParameter("@Search0", string.Format("{0}", searchCriteria[0].Value)));
                        }
                        else if (searchCriteria != null && searchCriteria.Count > 1)
                        {
                            sql1 += string.Format("WHERE ");

                            int count = 0;
                            // The criteria are joined with AND, and the parameters are numbered in
                            // order. Two criteria produce "[A] Like '%' + @Search0 + '%' AND [B]
                            // Like '%' + @Search1 + '%'".
                            foreach (var item in searchCriteria)
                            {
                                if (count > 0) sql1 += string.Format(" AND ");

                                sql1 += string.Format("[{0}] Like '%' + @Search{1} + '%'", QuoteIdentifier(item.Name), count);
                                sqlParams.Add(new SqlParameter("@Search" + count, string.Format("{0}", item.Value)));

                                count++;
                            }

                            if (date != string.Empty)
                            {
                                sql1 += string.Format(" AND ");

                                sql1 += string.Format("([Date] >= @FromDate) AND ([Date] <= @ToDate)");
                            }
                        }

                        // The date parameters are added once. The range clause starts with AND if
                        // the text already contains WHERE, and with WHERE otherwise. The search
                        // for "WHERE" scans the whole upper-cased statement.
                        if (date != string.Empty)
                        {
                            // The bounds are bound as the rebuilt "year/month/day" strings, not as
                            // DateTime values, and both ends of the range are inclusive.
                            sqlParams.Add(new SqlParameter("@FromDate", fromd));
                            sqlParams.Add(new SqlParameter("@ToDate", tod));

                            if (sql1.ToUpper().Contains("WHERE"))
                            {
                                sql1 += string.Format(" AND ([Date] >= @FromDate) AND ([Date] <= @ToDate)");
                            }
                            else
                            {
                                sql1 += string.Format(" WHERE ([Date] >= @FromDate) AND ([Date] <= @ToDate)");
                            }
                        }
                    }

                    // Disposing the connection here closes it. The state check after this block
                    // therefore reads a closed connection, which is also what it sees if
                    // OpenSQLConnection returned false.
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(sql1, sqlConnection))
                        {
                            // With no filters the parameter array is empty, and AddRange adds
                            // nothing.
                            command.Parameters.AddRange(sqlParams.ToArray());

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PurchasingDashData pData = new PurchasingDashData();
                                        // Columns are read by name without null checks. A NULL
                                        // converts to empty text, but CustomCount and
                                        // ThirdPartyCount go through Convert.ToInt32, so empty
                                        // text there throws and the whole call returns null.
                                        pData.PDUserName = reader["PDUserName"].ToString().Trim();
                                        pData.Date = reader["Date"].ToString().Trim();
                                        // ProjectName is upper-cased before trimming, so the
                                        // stored project names always come back in capitals.
                                        pData.ProjectName = reader["ProjectName"].ToString().ToUpper().Trim();
                                        pData.PurchaseID = reader["PurchaseID"].ToString().Trim();
                                        pData.ReferencePurchaseID = reader["ReferencePurchaseID"].ToString().Trim();
                                        pData.SONumber = reader["SONumber"].ToString().Trim();
                                        pData.BONumber = reader["BONumber"].ToString().Trim();
                                        pData.ProjectPONum = reader["ProjectPONum"].ToString().Trim();
                                        pData.ProjectNumber = reader["ProjectNumber"].ToString().Trim();
                                        pData.CompanyName = reader["CompanyName"].ToString().Trim();
                                        pData.CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim();
                                        pData.ContactName = reader["ContactName"].ToString().Trim();
                                        pData.CustomCount = Convert.ToInt32(reader["CustomCount"].ToString().Trim());
                                        pData.ThirdPartyCount = Convert.ToInt32(reader["ThirdPartyCount"].ToString().Trim());
                                        // A flag is true only when the trimmed text is exactly
                                        // "1". Any other value, including empty text, gives false.
                                        pData.AwaitingParts = reader["AwaitingParts"].ToString().Trim() == "1" ? true : false;
                                        pData.IsBackorder = reader["IsBackorder"].ToString().Trim() == "1" ? true : false;
                                        pData.OrderHold = reader["OrderHold"].ToString().Trim() == "1" ? true : false;
                                        pData.Flag = reader["Flag"].ToString().Trim();
                                        pData.Completed = reader["Completed"].ToString().Trim() == "1" ? true : false;
                                        pData.Active = reader["Active"].ToString().Trim() == "1" ? true : false;
                                        pData.PurchaseStatus = reader["PurchaseStatus"].ToString().Trim();

                                        // The note and contact columns are read only when they are
                                        // requested. Reading a column the table does not have
                                        // throws, so these columns have to exist only when
                                        // additionalFields is true.
                                        if (additionalFields)
                                        {
                                            pData.InternalNotes = reader["InternalNotes"].ToString().Trim();
                                            pData.GeneralNotes = reader["GeneralNotes"].ToString().Trim();
                                            pData.ContactPhone = reader["ContactPhone"].ToString().Trim();
                                            pData.ContactFax = reader["ContactFax"].ToString().Trim();
                                            pData.ContactCell = reader["ContactCell"].ToString().Trim();
                                            pData.ContactEmail = reader["ContactEmail"].ToString().Trim();
                                        }

                                        // The first row for a PurchaseID is kept. A status
                                        // containing REJECTED or CANCELLED anywhere, in any case,
                                        // is excluded, for example "Cancelled by buyer". An
                                        // excluded row does not claim its key, so a later row with
                                        // the same ID and another status is still added.
                                        if(!purchaseDataDict.ContainsKey(pData.PurchaseID) && !pData.PurchaseStatus.ToUpper().Contains("REJECTED") && !pData.PurchaseStatus.ToUpper().Contains("CANCELLED"))
                                            purchaseDataDict.Add(pData.PurchaseID, pData);
                                    }
                                }
                            }
                        }
                    } //Close the SQL Connection
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetAllPurchasingDashboardData > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetAllPurchasingDashboardData > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error in function GetAllPurchasingDashboardData\n{0}", ex.Message));
                return null;
            }

            return purchaseDataDict;
        }
        /// <summary>
        /// Loads the same dashboard mapping, filtered by exact equality on CompanyAbbrev, or
        /// returns all rows when the abbreviation is an empty string. It applies the same
        /// first-row-wins rule and the same REJECTED/CANCELLED exclusion as the search overload,
        /// and returns null on any exception.
        /// </summary>
        internal static Dictionary<string, PurchasingDashData> GetAllPurchasingDashboardData(string tablename, string CompanyAbbrev, bool additionalFields)
        {
            Dictionary<string, PurchasingDashData> purchaseDataDict = new Dictionary<string, PurchasingDashData>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string sql1 = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);
                    if (CompanyAbbrev != string.Empty)
                        sql1 = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [CompanyAbbrev] = @CompanyAbbrev", _DBDC, tablename);

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(sql1, sqlConnection))
                        {
                            if (CompanyAbbrev != string.Empty)
                                command.Parameters.AddWithValue("@CompanyAbbrev", CompanyAbbrev ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PurchasingDashData pData = new PurchasingDashData();
                                        pData.PDUserName = reader["PDUserName"].ToString().Trim();
                                        pData.Date = reader["Date"].ToString().Trim();
                                        pData.ProjectName = reader["ProjectName"].ToString().ToUpper().Trim();
                                        pData.PurchaseID = reader["PurchaseID"].ToString().Trim();
                                        pData.ReferencePurchaseID = reader["ReferencePurchaseID"].ToString().Trim();
                                        pData.SONumber = reader["SONumber"].ToString().Trim();
                                        pData.BONumber = reader["BONumber"].ToString().Trim();
                                        pData.ProjectPONum = reader["ProjectPONum"].ToString().Trim();
                                        pData.ProjectNumber = reader["ProjectNumber"].ToString().Trim();
                                        pData.CompanyName = reader["CompanyName"].ToString().Trim();
                                        pData.CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim();
                                        pData.ContactName = reader["ContactName"].ToString().Trim();
                                        pData.CustomCount = Convert.ToInt32(reader["CustomCount"].ToString().Trim());
                                        pData.ThirdPartyCount = Convert.ToInt32(reader["ThirdPartyCount"].ToString().Trim());
                                        pData.AwaitingParts = reader["AwaitingParts"].ToString().Trim() == "1" ? true : false;
                                        pData.IsBackorder = reader["IsBackorder"].ToString().Trim() == "1" ? true : false;
                                        pData.OrderHold = reader["OrderHold"].ToString().Trim() == "1" ? true : false;
                                        pData.Flag = reader["Flag"].ToString().Trim();
                                        pData.PurchaseStatus = reader["PurchaseStatus"].ToString().Trim();
                                        pData.Completed = reader["Completed"].ToString().Trim() == "1" ? true : false;
                                        pData.Active = reader["Active"].ToString().Trim() == "1" ? true : false;

                                        if (additionalFields)
                                        {
                                            pData.InternalNotes = reader["InternalNotes"].ToString().Trim();
                                            pData.GeneralNotes = reader["GeneralNotes"].ToString().Trim();
                                            pData.ContactPhone = reader["ContactPhone"].ToString().Trim();
                                            pData.ContactFax = reader["ContactFax"].ToString().Trim();
                                            pData.ContactCell = reader["ContactCell"].ToString().Trim();
                                            pData.ContactEmail = reader["ContactEmail"].ToString().Trim();
                                        }

                                        // As in the other overload, a duplicate PurchaseID or a
                                        // rejected or cancelled status keeps a row out of the
                                        // dictionary.
                                        if (!purchaseDataDict.ContainsKey(pData.PurchaseID) && !pData.PurchaseStatus.ToUpper().Contains("REJECTED") && !pData.PurchaseStatus.ToUpper().Contains("CANCELLED"))
                                            purchaseDataDict.Add(pData.PurchaseID, pData);
                                    }
                                }
                            }
                        }
                    } //Close the SQL Connection
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetAllPurchasingDashboardData > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetAllPurchasingDashboardData > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error in function GetAllPurchasingDashboardData\n{0}", ex.Message));
                return null;
            }

            return purchaseDataDict;
        }
        /// <summary>
        /// Returns the distinct PurchaseIDs in the order they are first read, limited to rows whose
        /// Active is '1' when activeOnly is set. Unlike the dashboard loaders, no status is
        /// filtered out here. A failure returns null.
        /// </summary>
        internal static List<string> GetPurchasingDashboardPIDS(string tablename, bool activeOnly)
        {
            List<string> pids = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string sql1 = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);
                    if (activeOnly)
                        sql1 = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active] = '1'", _DBDC, tablename);

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(sql1, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // The object is only a holder for the trimmed ID; no other
                                        // column is read.
                                        PurchasingDashData pData = new PurchasingDashData();
                                        pData.PurchaseID = reader["PurchaseID"].ToString().Trim();

                                        // List.Contains scans the whole list, so each duplicate
                                        // check costs time in proportion to the number of IDs
                                        // already collected.
                                        if (!pids.Contains(pData.PurchaseID))
                                            pids.Add(pData.PurchaseID);
                                    }
                                }
                            }
                        }
                    } //Close the SQL Connection
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasingDashboardPIDS > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasingDashboardPIDS > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error in function GetPurchasingDashboardPIDS\n{0}", ex.Message));
                return null;
            }

            return pids;
        }
        /// <summary>
        /// Prepares a column name for use inside square brackets by doubling each closing bracket,
        /// so "Col]x" becomes "Col]]x" and the bracketed name ends at the intended bracket. Callers
        /// add the outer brackets themselves. A null name formats as empty text and produces "[]".
        /// </summary>
        private static string QuoteIdentifier(object name)
        {
            return string.Format("{0}", name).Replace("]", "]]");
        }

    }
}
