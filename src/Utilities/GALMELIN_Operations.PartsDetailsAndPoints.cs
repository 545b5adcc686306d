/*
 * Reads purchase parts, sub-part detail rows, backorder rows, points data and customer address
 * data from SQL Server tables in the _DBDC database, and turns each row into the program's data
 * objects with trimmed text fields. Every method puts a new SqlConnection into the shared
 * sqlConnection field, opens it through OpenSQLConnection, disposes it with a using block and then
 * logs its final state. When the try block throws, a method returns null; a query that succeeds
 * with no rows gives an empty collection. The two GetAllPurchasesPartsExt overloads rely on this
 * difference: they retry the two detail lookups after Utilities.ThreadDelay while those return
 * null, then attach each part's detail list as SubPartsExt.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        /// <summary>
        /// For the given purchases, loads their parts from tablename and groups them by PurchaseID.
        /// When GetSubItems is set, it also attaches sub-part detail lists from the
        /// PurchasesPartsDetail table. It returns null if the part query throws. A successful query
        /// with no matching rows gives an empty dictionary instead.
        /// </summary>
        internal static Dictionary<string, List<PurchasesPartsExt>> GetAllPurchasesPartsExt(string tablename, List<PurchasesExt> data, bool GetSubItems)
        {
            // PurchaseIDList holds each distinct PurchaseID once, in first-seen order, and index i
            // in it pairs with placeholder @PurchaseIDi in strIDs.
            List<string> PurchaseIDList = new List<string>();
            string strIDs = string.Empty;
            foreach (PurchasesExt item in data)
            {
                if (!PurchaseIDList.Contains(item.PurchaseID))
                {
                    PurchaseIDList.Add(item.PurchaseID);
                    // Example: IDs "A", "B", "A" give the list [A, B] and strIDs "@PurchaseID0,
                    // @PurchaseID1, ". The repeated A adds no placeholder, so the placeholder
                    // count always equals the list count.
                    strIDs += "@PurchaseID" + (PurchaseIDList.Count - 1) + ", ";
                }
            }

            // Removes the trailing ", ". One placeholder is already 14 characters long, so any
            // purchase list that added an ID passes this check. An empty data list leaves strIDs
            // empty.
            if (strIDs.Length > 2)
                strIDs = strIDs.Substring(0, strIDs.Length - 2);

            // On failure the method returns null rather than this dictionary, so callers can tell
            // an error apart from purchases that simply have no parts.
            Dictionary<string, List<PurchasesPartsExt>> db_data = new Dictionary<string, List<PurchasesPartsExt>>();
            try
            {
                // sql connection object
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // The database and table names are formatted straight into the SQL text, so they
                // must be valid identifiers. Only the purchase IDs are sent as parameters.
                string query = string.Format("SELECT [PurchaseID],[PartNumber], [PromoCode], [Description], [Qty], [MSRP], [Discount], [PromoDiscount], [DistributorCost], [TotalCost] FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] IN ({2})", _DBDC, tablename, strIDs);

                // If OpenSQLConnection reports failure, the read is skipped and the method goes on
                // with the still-empty dictionary rather than returning null.
                if (OpenSQLConnection(sqlConnection))
                {
                    // close connection
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
                        {
                            // Binds @PurchaseID0 through @PurchaseID(n-1) in the same order the
                            // placeholders were built. A null ID is sent as an empty string.
                            for (int i = 0; i < PurchaseIDList.Count; i++)
                                cmd.Parameters.AddWithValue("@PurchaseID" + i, PurchaseIDList[i] ?? string.Empty);

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        // Every column is copied as trimmed text, so the numeric
                                        // fields stay strings on PurchasesPartsExt. A NULL column
                                        // arrives as DBNull, whose ToString gives an empty string.
                                        PurchasesPartsExt tmp = new PurchasesPartsExt();
                                        tmp.PurchaseID = rdr["PurchaseID"].ToString().Trim();
                                        tmp.PartNumber = rdr["PartNumber"].ToString().Trim();
                                        tmp.PromoCode = rdr["PromoCode"].ToString().Trim();
                                        tmp.Description = rdr["Description"].ToString().Trim();
                                        tmp.Qty = rdr["Qty"].ToString().Trim();
                                        tmp.MSRP = rdr["MSRP"].ToString().Trim();
                                        tmp.Discount = rdr["Discount"].ToString().Trim();
                                        tmp.DistributorCost = rdr["DistributorCost"].ToString().Trim();
                                        tmp.TotalCost = rdr["TotalCost"].ToString().Trim();

                                        // Groups rows by PurchaseID. The first row for an ID
                                        // creates its list and later rows append to it, keeping
                                        // the order the reader returns them.
                                        if (!db_data.ContainsKey(tmp.PurchaseID))
                                            db_data.Add(tmp.PurchaseID, new List<PurchasesPartsExt>() { tmp });
                                        else
                                            db_data[tmp.PurchaseID].Add(tmp);
                                    }
                                }
                            }
                        }
                    }
                }
                
                // The using block has disposed the connection by this point, so this normally logs
                // Closed. It is a console diagnostic only and does not affect the result.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetAllPurchasesPartsExt > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetAllPurchasesPartsExt > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetAllPurchasesPartsExt"));
                // Any exception from opening, querying or reading a column by name ends up here
                // and becomes a null result for the caller.
                return null;
            }


            // Sub-items are fetched only after the parts are loaded and the connection is
            // released, because each detail lookup reassigns and opens the same sqlConnection
            // field.
            if (GetSubItems && db_data.Count > 0)
            {
                foreach (KeyValuePair<string, List<PurchasesPartsExt>> item in db_data)
                {
                    // Both lookups read this one detail table, limited to the current purchase.
                    // One matches rows by ParentPartID and the other by ParentPartNum.
                    string subtablename = "PurchasesPartsDetail";
                    Dictionary<string, List<PurchasesPartsDetailExt>> PurchasesPartsDetailsByPartID = GetPurchasesPartsDetailsByPartID(subtablename, item.Key, item.Value);

                    // A null result means the lookup threw. The lookup is called again after
                    // Utilities.ThreadDelay as many times as needed until it returns a dictionary,
                    // which may be empty.
                    while (PurchasesPartsDetailsByPartID == null)
                    {
                        Utilities.ThreadDelay();
                        PurchasesPartsDetailsByPartID = GetPurchasesPartsDetailsByPartID(subtablename, item.Key, item.Value);
                    }

                    // This lookup runs even when every part has a PartID, because the choice
                    // between the two maps is made part by part below.
                    Dictionary<string, List<PurchasesPartsDetailExt>> PurchasesPartsExtDetails = GetPurchasesPartsExtDetails(subtablename, item.Key, item.Value);

                    // Same retry rule as above: only a non-null dictionary lets the loop move on
                    // to attaching sub-parts.
                    while (PurchasesPartsExtDetails == null)
                    {
                        Utilities.ThreadDelay();
                        PurchasesPartsExtDetails = GetPurchasesPartsExtDetails(subtablename, item.Key, item.Value);
                    }

                    foreach (PurchasesPartsExt subitem in item.Value)
                    {
                        // A part with a non-empty PartID is matched only through the PartID map;
                        // otherwise its PartNumber is used. Example: a part with PartID "17" takes
                        // the PartID map's list under "17"; a part with PartID "" and PartNumber
                        // "X-1" takes the part-number map's list under "X-1". A part without a
                        // matching key keeps its existing SubPartsExt.
                        if (subitem.PartID != null && subitem.PartID != string.Empty)
                        {
                            if (PurchasesPartsDetailsByPartID.ContainsKey(subitem.PartID))
                                subitem.SubPartsExt = PurchasesPartsDetailsByPartID[subitem.PartID];
                        }
                        else
                        {
                            if (PurchasesPartsExtDetails.ContainsKey(subitem.PartNumber))
                                subitem.SubPartsExt = PurchasesPartsExtDetails[subitem.PartNumber];
                        }
                    }
                }
            }

            return db_data;
        }
        /// <summary>
        /// Loads every row of tablename, with no purchase filter, into PurchasesPartsExt objects
        /// grouped by PurchaseID. Unlike the overload above, it reads PartID and the manufacturer,
        /// material, color, flag and surcharge columns. Sub-items are attached the same way when
        /// GetSubItems is set. It returns null on any exception in the table read.
        /// </summary>
        internal static Dictionary<string, List<PurchasesPartsExt>> GetAllPurchasesPartsExt(string tablename, bool GetSubItems)
        {

            Dictionary<string, List<PurchasesPartsExt>> db_data = new Dictionary<string, List<PurchasesPartsExt>>();
            try
            {
                // sql connection object
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // close connection
                    using (sqlConnection)
                    {
                        // SELECT * makes the reads below depend only on column names. A column
                        // missing from the table throws when read and sends the method to its
                        // catch.
                        using (SqlCommand cmd = new SqlCommand(string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename), sqlConnection))
                        {
                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        PurchasesPartsExt tmp = new PurchasesPartsExt();
                                        tmp.PurchaseID = rdr["PurchaseID"].ToString().Trim();
                                        tmp.PartID = rdr["PartID"].ToString().Trim();
                                        tmp.PartNumber = rdr["PartNumber"].ToString().Trim();
                                        tmp.PromoCode = rdr["PromoCode"].ToString().Trim();
                                        tmp.Description = rdr["Description"].ToString().Trim();
                                        tmp.Manufacturer = rdr["Manufacturer"].ToString().Trim();
                                        // Shortens the manufacturer value "Quavivan Systems" to
                                        // "Quavivan". Any other value is kept as read.
                                        if (tmp.Manufacturer == "Quavivan Systems")
                                            tmp.Manufacturer = "Quavivan";
                                        tmp.Material = rdr["Material"].ToString().Trim();
                                        tmp.Color = rdr["Color"].ToString().Trim();
                                        tmp.Qty = rdr["Qty"].ToString().Trim();
                                        tmp.MSRP = rdr["MSRP"].ToString().Trim();
                                        tmp.Discount = rdr["Discount"].ToString().Trim();
                                        tmp.DistributorCost = rdr["DistributorCost"].ToString().Trim();
                                        tmp.TotalCost = rdr["TotalCost"].ToString().Trim();
                                        // Only the trimmed text "1" counts as true, and any other
                                        // text, including an empty one from NULL, gives false.
                                        // ThirdParty and Backordered follow the same rule.
                                        tmp.Custom = (rdr["Custom"].ToString().Trim() == "1") ? true : false;
                                        tmp.ThirdParty = (rdr["ThirdParty"].ToString().Trim() == "1") ? true : false;
                                        tmp.Backordered = (rdr["Backordered"].ToString().Trim() == "1") ? true : false;

                                        if (rdr["Surcharge"] != null)
                                        {
                                            // Surcharge text that double.TryParse cannot read,
                                            // such as the empty string from a NULL, leaves dbl at
                                            // 0.0, because TryParse sets its out value to zero on
                                            // failure.
                                            string str = rdr["Surcharge"].ToString().Trim();
                                            double dbl = 0.0;
                                            double.TryParse(str, out dbl);
                                            tmp.Surcharge = dbl;
                                        }

                                        // Same grouping as the filtered overload: one list per
                                        // PurchaseID, in reader order.
                                        if (!db_data.ContainsKey(tmp.PurchaseID))
                                            db_data.Add(tmp.PurchaseID, new List<PurchasesPartsExt>() { tmp });
                                        else
                                            db_data[tmp.PurchaseID].Add(tmp);
                                    }
                                }
                            }
                        }
                    }
                }
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetAllPurchasesPartsExt > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetAllPurchasesPartsExt > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetAllPurchasesPartsExt"));
                return null;
            }

            // Same sub-item pass as the filtered overload. Here PartID was read from the table, so
            // parts that have one go through the ParentPartID lookup.
            if (GetSubItems && db_data.Count > 0)
            {

                foreach (KeyValuePair<string, List<PurchasesPartsExt>> item in db_data)
                {
                    string subtablename = "PurchasesPartsDetail";
                    Dictionary<string, List<PurchasesPartsDetailExt>> PurchasesPartsDetailsByPartID = GetPurchasesPartsDetailsByPartID(subtablename, item.Key, item.Value);

                    // Retries the ParentPartID lookup after Utilities.ThreadDelay until it stops
                    // returning null.
                    while (PurchasesPartsDetailsByPartID == null)
                    {
                        Utilities.ThreadDelay();
                        PurchasesPartsDetailsByPartID = GetPurchasesPartsDetailsByPartID(subtablename, item.Key, item.Value);
                    }

                    Dictionary<string, List<PurchasesPartsDetailExt>> PurchasesPartsExtDetails = GetPurchasesPartsExtDetails(subtablename, item.Key, item.Value);

                    // Retries the ParentPartNum lookup the same way until a dictionary comes back.
                    while (PurchasesPartsExtDetails == null)
                    {
                        Utilities.ThreadDelay();
                        PurchasesPartsExtDetails = GetPurchasesPartsExtDetails(subtablename, item.Key, item.Value);
                    }

                    foreach (PurchasesPartsExt subitem in item.Value)
                    {
                        // Chooses the map per part: a non-empty PartID uses the ParentPartID map,
                        // and otherwise PartNumber is looked up in the ParentPartNum map. Without
                        // a matching key the part's SubPartsExt is left as it was.
                        if (subitem.PartID != null && subitem.PartID != string.Empty)
                        {
                            if (PurchasesPartsDetailsByPartID.ContainsKey(subitem.PartID))
                                subitem.SubPartsExt = PurchasesPartsDetailsByPartID[subitem.PartID];
                        }
                        else
                        {
                            if (PurchasesPartsExtDetails.ContainsKey(subitem.PartNumber))
                                subitem.SubPartsExt = PurchasesPartsExtDetails[subitem.PartNumber];
                        }
                    }
                }
            }

            return db_data;
        }
        /// <summary>
        /// Loads the detail rows of one purchase whose ParentPartID is among the PartIDs of the
        /// given parts, and returns them keyed by ParentPartID. It returns null on any exception,
        /// which the GetAllPurchasesPartsExt callers treat as a signal to call again.
        /// </summary>
        internal static Dictionary<string, List<PurchasesPartsDetailExt>> GetPurchasesPartsDetailsByPartID(string tablename, string PurchaseID, List<PurchasesPartsExt> PurchasesParts)
        {
            // Distinct PartIDs of the given parts. They are used after the read to keep only rows
            // that belong to these parts.
            List<string> PartsIDList = new List<string>();
            foreach (PurchasesPartsExt item in PurchasesParts)
            {
                if (!PartsIDList.Contains(item.PartID))
                    PartsIDList.Add(item.PartID);
            }

            Dictionary<string, List<PurchasesPartsDetailExt>> db_data = new Dictionary<string, List<PurchasesPartsDetailExt>>();
            try
            {
                // sql connection object
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // close connection
                    using (sqlConnection)
                    {
                        string sIDs = string.Empty;
                        string query = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] = @PurchaseID", _DBDC, tablename);
                        // Adds one placeholder per part, including repeated ones. For example,
                        // three parts give " AND [ParentPartID] IN
                        // (@ParentPartID0,@ParentPartID1,@ParentPartID2)". With no parts the
                        // clause is left off and every row of the purchase is read, but the
                        // PartsIDList check then drops them all, giving an empty dictionary.
                        if (PurchasesParts.Count > 0)
                        {
                            for (int i = 0; i < PurchasesParts.Count; i++)
                                sIDs += $"@ParentPartID{i},";
                            // The loop always leaves a trailing comma, so this trim always runs
                            // when there is at least one part.
                            if (sIDs.Substring(sIDs.Length - 1, 1) == ",")
                                sIDs = sIDs.Substring(0, sIDs.Length - 1);
                            query += $" AND [ParentPartID] IN ({sIDs})";
                        }

                        using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            // Parameter i takes PurchasesParts[i].PartID, matching placeholder i.
                            // A null PartID is bound as an empty string.
                            for (int i = 0; i < PurchasesParts.Count; i++)
                                cmd.Parameters.AddWithValue($"@ParentPartID{i}", PurchasesParts[i].PartID ?? string.Empty);

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        var tmp = new PurchasesPartsDetailExt()
                                        {
                                            ID = rdr["PurchaseID"].ToString().Trim(),
                                            PurchaseID = rdr["PurchaseID"].ToString().Trim(),
                                            PartNumber = rdr["PartNumber"].ToString().Trim(),
                                            ParentPartID = rdr["ParentPartID"].ToString().Trim(),
                                            ParentPartNum = rdr["ParentPartNum"].ToString().Trim(),
                                            Description = rdr["Description"].ToString().Trim(),
                                            Material = rdr["Material"].ToString().Trim(),
                                            Color = rdr["Color"].ToString().Trim(),
                                            Qty = Convert.ToInt32(rdr["Qty"].ToString().Trim()),
                                            MSRP = Convert.ToDouble(rdr["MSRP"].ToString().Trim()),
                                            Discount = Convert.ToDouble(rdr["Discount"].ToString().Trim()),
                                            DistributorCost = Convert.ToDouble(rdr["DistributorCost"].ToString().Trim()),
                                            TotalCost = Convert.ToDouble(rdr["TotalCost"].ToString().Trim()),
                                            ThirdParty = (rdr["ThirdParty"].ToString().Trim() == "1") ? true : false
                                        };
                                        // Rows whose ParentPartID is not in PartsIDList are
                                        // skipped. Kept rows are grouped under their ParentPartID
                                        // in reader order.
                                        if (PartsIDList.Contains(tmp.ParentPartID))
                                        {
                                            if (!db_data.ContainsKey(tmp.ParentPartID))
                                                db_data.Add(tmp.ParentPartID, new List<PurchasesPartsDetailExt>() { tmp });
                                            else
                                                db_data[tmp.ParentPartID].Add(tmp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasesPartsDetailsByPartID > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasesPartsDetailsByPartID > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchasesPartsDetailsByPartID"));
                return null;
            }
            return db_data;
        }
        /// <summary>
        /// Works like GetPurchasesPartsDetailsByPartID, but matches detail rows on ParentPartNum
        /// against the parts' PartNumbers and keys the result by ParentPartNum. It returns null on
        /// any exception, which makes its callers retry.
        /// </summary>
        internal static Dictionary<string, List<PurchasesPartsDetailExt>> GetPurchasesPartsExtDetails(string tablename, string PurchaseID, List<PurchasesPartsExt> PurchasesParts)
        {
            // Distinct part numbers of the given parts. Rows whose ParentPartNum falls outside
            // this list are dropped after the read.
            List<string> NumList = new List<string>();
            foreach (PurchasesPartsExt item in PurchasesParts)
                if (!NumList.Contains(item.PartNumber))
                    NumList.Add(item.PartNumber);

            Dictionary<string, List<PurchasesPartsDetailExt>> db_data = new Dictionary<string, List<PurchasesPartsDetailExt>>();
            try
            {
                // sql connection object
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // close connection
                    using (sqlConnection)
                    {
                        string sIDs = string.Empty;
                        string query = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] = @PurchaseID", _DBDC, tablename);
                        // One @ParentPartNumi placeholder per part, with the trailing comma
                        // trimmed. With no parts the IN clause is left off, and the NumList check
                        // below then rejects every row.
                        if (PurchasesParts.Count > 0)
                        {
                            for (int i = 0; i < PurchasesParts.Count; i++)
                                sIDs += $"@ParentPartNum{i},";
                            if (sIDs.Substring(sIDs.Length - 1, 1) == ",")
                                sIDs = sIDs.Substring(0, sIDs.Length - 1);
                            query += $" AND [ParentPartNum] IN ({sIDs})";
                        }

                        using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            // Parameter i takes PurchasesParts[i].PartNumber, matching placeholder
                            // i. A null number is bound as an empty string.
                            for (int i = 0; i < PurchasesParts.Count; i++)
                                cmd.Parameters.AddWithValue($"@ParentPartNum{i}", PurchasesParts[i].PartNumber ?? string.Empty);

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        // The same strict numeric conversions as the PartID lookup
                                        // apply here: a NULL or non-numeric amount or quantity
                                        // throws and leads to a null return.
                                        var tmp = new PurchasesPartsDetailExt()
                                        {
                                            ID = rdr["PurchaseID"].ToString().Trim(),
                                            PurchaseID = rdr["PurchaseID"].ToString().Trim(),
                                            PartNumber = rdr["PartNumber"].ToString().Trim(),
                                            ParentPartID = rdr["ParentPartID"].ToString().Trim(),
                                            ParentPartNum = rdr["ParentPartNum"].ToString().Trim(),
                                            Description = rdr["Description"].ToString().Trim(),
                                            Material = rdr["Material"].ToString().Trim(),
                                            Color = rdr["Color"].ToString().Trim(),
                                            Qty = Convert.ToInt32(rdr["Qty"].ToString().Trim()),
                                            MSRP = Convert.ToDouble(rdr["MSRP"].ToString().Trim()),
                                            Discount = Convert.ToDouble(rdr["Discount"].ToString().Trim()),
                                            DistributorCost = Convert.ToDouble(rdr["DistributorCost"].ToString().Trim()),
                                            TotalCost = Convert.ToDouble(rdr["TotalCost"].ToString().Trim()),
                                            ThirdParty = (rdr["ThirdParty"].ToString().Trim() == "1") ? true : false
                                        };
                                        // Keeps only rows whose ParentPartNum belongs to the given
                                        // parts, grouped under that number in reader order.
                                        if (NumList.Contains(tmp.ParentPartNum))
                                        {
                                            if (!db_data.ContainsKey(tmp.ParentPartNum))
                                                db_data.Add(tmp.ParentPartNum, new List<PurchasesPartsDetailExt>() { tmp });
                                            else
                                                db_data[tmp.ParentPartNum].Add(tmp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasesPartsDetail > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasesPartsDetail > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchasesPartsExtDetails"));
                return null;
            }
            return db_data;
        }
        /// <summary>
        /// Returns every detail row of one purchase under one parent part number, as a plain list
        /// in reader order with no further filtering. It returns null on any exception.
        /// </summary>
        internal static List<PurchasesPartsDetailExt> GetPurchasesPartsDetail(string tablename, string PurchaseID, string ParentPartNumber)
        {
            List<PurchasesPartsDetailExt> data = new List<PurchasesPartsDetailExt>();
            try
            {
                // sql connection object
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // close connection
                    using (sqlConnection)
                    {
                        // Both filter values are passed as parameters. A null argument is sent as
                        // an empty string, so it matches only rows where that column holds the
                        // empty string.
                        using (SqlCommand cmd = new SqlCommand(string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE PurchaseID = @PurchaseID AND ParentPartNum = @ParentPartNum", _DBDC, tablename), sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            cmd.Parameters.AddWithValue("@ParentPartNum", ParentPartNumber ?? string.Empty);

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        PurchasesPartsDetailExt tmp = new PurchasesPartsDetailExt()
                                        {
                                            PurchaseID = rdr["PurchaseID"].ToString().Trim(),
                                            PartNumber = rdr["PartNumber"].ToString().Trim(),
                                            ParentPartID = rdr["ParentPartID"].ToString().Trim(),
                                            ParentPartNum = rdr["ParentPartNum"].ToString().Trim(),
                                            Description = rdr["Description"].ToString().Trim(),
                                            Material = rdr["Material"].ToString().Trim(),
                                            Color = rdr["Color"].ToString().Trim(),
                                            Qty = Convert.ToInt32(rdr["Qty"].ToString().Trim()),
                                            MSRP = Convert.ToDouble(rdr["MSRP"].ToString().Trim()),
                                            Discount = Convert.ToDouble(rdr["Discount"].ToString().Trim()),
                                            DistributorCost = Convert.ToDouble(rdr["DistributorCost"].ToString().Trim()),
                                            TotalCost = Convert.ToDouble(rdr["TotalCost"].ToString().Trim()),
                                            ThirdParty = (rdr["ThirdParty"].ToString().Trim() == "1") ? true : false
                                        };
                                        data.Add(tmp);
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasesPartsDetail > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasesPartsDetail > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchasesPartsDetail"));
                return null;
            }
            return data;
        }
        /// <summary>
        /// Returns the backorder rows whose ReferencePurchaseID and PurchaseID both equal the
        /// arguments, in reader order. It returns null on any exception.
        /// </summary>
        internal static List<BasicCompData> GetPurchasesBackorder(string tablename, string ReferencePurchaseID, string PurchaseID)
        {
            List<BasicCompData> data = new List<BasicCompData>();
            try
            {
                // sql connection object
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // close connection
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE ReferencePurchaseID = @ReferencePurchaseID AND PurchaseID = @PurchaseID", _DBDC, tablename), sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@ReferencePurchaseID", ReferencePurchaseID ?? string.Empty);
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        // Qty must convert as an integer or the call fails.
                                        // Backordered is true only when the trimmed text is "1".
                                        BasicCompData tmp = new BasicCompData()
                                        {
                                            ID = rdr["ID"].ToString().Trim(),
                                            ReferencePurchaseID = rdr["ReferencePurchaseID"].ToString().Trim(),
                                            PurchaseID = rdr["PurchaseID"].ToString().Trim(),
                                            DictionaryKey = rdr["DictionaryKey"].ToString().Trim(),
                                            Filename = rdr["Filename"].ToString().Trim(),
                                            PartNumber = rdr["PartNumber"].ToString().Trim(),
                                            Description = rdr["Description"].ToString().Trim(),
                                            Qty = Convert.ToInt32(rdr["Qty"].ToString().Trim()),
                                            Revision = rdr["Revision"].ToString().Trim(),
                                            Backordered = rdr["Backordered"].ToString().Trim() == "1"
                                        };
                                        data.Add(tmp);
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasesBackorder > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasesBackorder > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchasesBackorder"));
                return null;
            }
            return data;
        }
        /// <summary>
        /// Reads the points row of one purchase into a new PurchasesExt. If several rows match,
        /// each one overwrites the fields, so the last row read wins.
        /// </summary>
        internal static PurchasesExt GetPurchasesPointsData(string tablename, string PurchaseID)
        {
            PurchasesExt data = new PurchasesExt();
            try
            {
                // sql connection object
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string query = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] = @PurchaseID", _DBDC, tablename);

                    // close connection
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        data.PurchaseID = rdr["PurchaseID"].ToString().Trim();

                                        // int.TryParse leaves 0 for empty or non-numeric text, so
                                        // missing point counts read as zero instead of failing the
                                        // call.
                                        int tot;
                                        int.TryParse(rdr["TotalPoints"].ToString().Trim(), out tot);
                                        data.TotalPoints = tot;

                                        int spen;
                                        int.TryParse(rdr["SpentPoints"].ToString().Trim(), out spen);
                                        data.SpentPoints = spen;

                                        int avai;
                                        int.TryParse(rdr["PointsAvailable"].ToString().Trim(), out avai);
                                        data.PointsAvailable = avai;

                                        // PointSavings follows the same rule: unreadable text
                                        // gives 0.0.
                                        string pSav = rdr["PointSavings"].ToString().Trim();
                                        double pointSavings = 0.0;
                                        double.TryParse(pSav, out pointSavings);
                                        data.PointSavings = pointSavings;

                                        // The item list is copied as trimmed text without parsing.
                                        data.PointItemString = rdr["PointItemsList"].ToString().Trim();

                                    }
                                }
                            }
                        }
                    }
                }
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasesPointsData > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasesPointsData > Connection Open"));
            }
            catch (Exception e)
            {
                // Unlike the parts methods, this catch also prints the exception message before
                // returning null.
                Console.WriteLine(string.Format("Error in function GetPurchasesPointsData\n{0}", e.Message));
                return null;
            }
            // The object is returned only when its PurchaseID differs from the empty string. A
            // matched row sets PurchaseID to that row's trimmed value, so a row with a blank
            // PurchaseID column also makes the result null.
            return (data.PurchaseID != string.Empty) ? data : null;
        }
        /// <summary>
        /// Reads the customer organization, address and contact columns for one purchase into a new
        /// PurchasesCABData. When several rows match, the last one read wins. When none match, the
        /// object is still returned with its fields as constructed. It returns null only on an
        /// exception.
        /// </summary>
        internal static PurchasesCABData GetPurchasesCABData(string tablename, string PurchaseID)
        {
            PurchasesCABData data = new PurchasesCABData();
            try
            {
                // sql connection object
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string query = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] = @PurchaseID", _DBDC, tablename);

                    // close connection
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
                        {
                            // A null PurchaseID is sent as an empty string.
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        data.PurchaseID = rdr["PurchaseID"].ToString().Trim();

                                        data.CustomerOrgName = rdr["CustomerOrgName"].ToString().Trim();
                                        data.AddressLine1 = rdr["AddressLine1"].ToString().Trim();
                                        data.AddressLine2 = rdr["AddressLine2"].ToString().Trim();
                                        data.City = rdr["City"].ToString().Trim();
                                        data.State = rdr["State"].ToString().Trim();
                                        data.Zip = rdr["Zip"].ToString().Trim();
                                        data.Country = rdr["Country"].ToString().Trim();
                                        data.CustomerName = rdr["CustomerName"].ToString().Trim();
                                        data.CustomerPhone = rdr["CustomerPhone"].ToString().Trim();
                                        data.CustomerEmail = rdr["CustomerEmail"].ToString().Trim();
                                    }
                                }
                            }
                        }
                    }
                }
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasesCABData > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasesCABData > Connection Open"));
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error in function GetPurchasesCABData\n{0}", e.Message));
                return null;
            }
            return data;
        }
        /// <summary>
        /// Reads the whole points table into a dictionary keyed by PurchaseID, parsing the counts
        /// and savings with the same zero-on-failure rule as GetPurchasesPointsData. It returns
        /// null on any exception.
        /// </summary>
        internal static Dictionary<string, PurchasesExt> GetAllPurchasesPointsData(string tablename)
        {
            Dictionary<string, PurchasesExt> db_data = new Dictionary<string, PurchasesExt>();
            try
            {
                // sql connection object
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string query = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);

                    // close connection
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        PurchasesExt tmp = new PurchasesExt();
                                        tmp.PurchaseID = rdr["PurchaseID"].ToString().Trim();

                                        int tot;
                                        int.TryParse(rdr["TotalPoints"].ToString().Trim(), out tot);
                                        tmp.TotalPoints = tot;

                                        int spen;
                                        int.TryParse(rdr["SpentPoints"].ToString().Trim(), out spen);
                                        tmp.SpentPoints = spen;

                                        int avai;
                                        int.TryParse(rdr["PointsAvailable"].ToString().Trim(), out avai);
                                        tmp.PointsAvailable = avai;

                                        string pSav = rdr["PointSavings"].ToString().Trim();
                                        double pointSavings = 0.0;
                                        double.TryParse(pSav, out pointSavings);
                                        tmp.PointSavings = pointSavings;

                                        tmp.PointItemString = rdr["PointItemsList"].ToString().Trim();

                                        // Only the first row seen for a PurchaseID is stored, and
                                        // later duplicates are ignored. This is the opposite of
                                        // the single-purchase read, where the last row wins.
                                        if (!db_data.ContainsKey(tmp.PurchaseID))
                                        {
                                            db_data.Add(tmp.PurchaseID, tmp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasesPointsData > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasesPointsData > Connection Open"));
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error in function GetPurchasesPointsData\n{0}", e.Message));
                return null;
            }
            return db_data;
        }
    }
}
