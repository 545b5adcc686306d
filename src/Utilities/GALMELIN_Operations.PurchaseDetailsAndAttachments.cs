/*
 * Reads purchase line items and file-attachment records from SQL Server tables into
 * PurchasesDetailExt and FileAttachmentInfoExt objects, either for a single purchase through a
 * parameterized query or for many purchases at once, grouped into dictionaries keyed by the
 * trimmed PurchaseID. Every method assigns a new SqlConnection built from _SQL_Connection_String
 * to the shared static sqlConnection field, opens it through OpenSQLConnection, runs one SELECT
 * against the _DBDC database and disposes the connection when its using block ends. The detail
 * readers call GetFilenamesListForPurchase for rows flagged as having custom or third-party items.
 * GetPurchaseVaultComponents takes an already loaded detail list and overwrites its
 * ComponentsString values from another table. Every method catches exceptions in its try block,
 * logs to the console and returns null, so null means failure while an empty collection means no
 * rows or a connection that did not open.
 */
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;


namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        /// <summary>
        /// Loads every row of the given table whose PurchaseID equals the argument and returns one
        /// PurchasesDetailExt per row, in reader order. The flags choose which optional columns are
        /// read: components and image are read by default, while XElement and the promo columns are
        /// read only on request, so those columns need to exist only when their flag is set. The
        /// method returns an empty list when the connection does not open or no rows match, and
        /// null when anything in the try block throws.
        /// </summary>
        internal static List<PurchasesDetailExt> GetPurchasesDetails(string tablename, string PurchaseID, bool getcomponents = true, bool getimage = true, bool getXElement = false, bool getpromocode = false)
        {
            List<PurchasesDetailExt> data = new List<PurchasesDetailExt>();

            try
            {

                // The shared static field is replaced on every call, so after this line it refers
                // to this call's connection, and the state check at the end of the method reads
                // that same object.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // When OpenSQLConnection reports failure, the query is skipped entirely and the
                // method falls through to return the still-empty list.
                if (OpenSQLConnection(sqlConnection))
                {
                    // Wrapping the already opened field in using disposes it when the block ends,
                    // so the state logged below normally reads Closed.
                    using (sqlConnection)
                    {
                        // The table name is placed into the SQL text with brackets, while the
                        // purchase ID goes through a parameter. A null PurchaseID is sent as an
                        // empty string, which matches only rows with an empty PurchaseID.
                        string sqlcommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE PurchaseID = @PurchaseID", _DBDC, tablename);
                        using (SqlCommand command = new SqlCommand(sqlcommand, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Each text column is converted with ToString and trimmed,
                                        // so a NULL column arrives as an empty string rather than
                                        // null. DetailID is a fresh Guid on every read, so the
                                        // same row gets a different DetailID each time it is
                                        // loaded. HasCustomItems and Backordered are true only
                                        // when the trimmed text is exactly "1"; any other value,
                                        // including an empty string, gives false.
                                        PurchasesDetailExt x = new PurchasesDetailExt
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            DetailID = Guid.NewGuid().ToString(),
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Header = reader["Header"].ToString().Trim(),
                                            PromoCode = getpromocode ? reader["PromoCode"].ToString().Trim() : string.Empty,
                                            PromoDiscount = getpromocode ? reader["PromoDiscount"].ToString().Trim() : string.Empty,
                                            Description = reader["Description"].ToString().Trim(),
                                            Qty = reader["Qty"].ToString().Trim(),
                                            MSRP = reader["MSRP"].ToString().Trim(),
                                            Discount = reader["Discount"].ToString().Trim(),
                                            DistributorCost = reader["DistributorCost"].ToString().Trim(),
                                            TotalCost = reader["TotalCost"].ToString().Trim(),
                                            HasCustomItems = reader["HasCustomItems"].ToString().Trim() == "1" ? true : false,
                                            Backordered = reader["Backordered"].ToString().Trim() == "1" ? true : false,
                                            ProductType = reader["ProductType"].ToString().Trim(),
                                            MountingType = reader["MountingType"].ToString().Trim(),
                                            SMInfo = reader["SMInfo"].ToString().Trim(),
                                            AgeRange = reader["AgeRange"].ToString().Trim(),
                                            PostMaterial = reader["PostMaterial"].ToString().Trim(),
                                            UseZone = reader["UseZone"].ToString().Trim(),
                                        };
                                        // A NULL Surcharge column comes back as DBNull rather than
                                        // null, and its ToString is empty, so it reaches the
                                        // fallback below.
                                        if (reader["Surcharge"] != null)
                                        {
                                            string s = reader["Surcharge"].ToString().Trim();
                                            // TryParse leaves a at 0 when the text does not parse,
                                            // so an empty string, unparseable text and a stored
                                            // "0" all become 12.95. For example "7.50" gives 7.5,
                                            // while "" gives 12.95.
                                            double.TryParse(s, out double a);
                                            if (a == 0) a = 12.95;
                                            x.Surcharge = a;
                                        }
                                        // The filename lookup uses the method's PurchaseID
                                        // argument rather than the row's column. It is repeated
                                        // with ThreadDelay between attempts, and the loop ends
                                        // only when a non-null list comes back, so an empty list
                                        // is accepted at once while null keeps this call waiting.
                                        if (x.HasCustomItems)
                                        {
                                            x.CustomItemsList = GetFilenamesListForPurchase(@"Purchases.CustomItems", PurchaseID);
                                            while (x.CustomItemsList == null)
                                            {
                                                Utilities.ThreadDelay();
                                                x.CustomItemsList = GetFilenamesListForPurchase(@"Purchases.CustomItems", PurchaseID);
                                            }
                                        }
                                        // HasThirdPartyItems is set after the initializer but
                                        // follows the same rule: it is true only for a trimmed
                                        // "1", and only then is the third-party list fetched with
                                        // the same retry-until-non-null loop.
                                        x.HasThirdPartyItems = reader["HasThirdPartyItems"].ToString().Trim() == "1" ? true : false;
                                        if (x.HasThirdPartyItems)
                                        {
                                            x.ThirdPartyList = GetFilenamesListForPurchase(@"Purchases.ThirdPartyItems", PurchaseID);
                                            while (x.ThirdPartyList == null)
                                            {
                                                Utilities.ThreadDelay();
                                                x.ThirdPartyList = GetFilenamesListForPurchase(@"Purchases.ThirdPartyItems", PurchaseID);
                                            }
                                        }
                                        // Components and Image are assigned only when their text
                                        // is non-empty, so an empty column leaves whatever default
                                        // the PurchasesDetailExt type gives those members.
                                        if (getcomponents)
                                        {
                                            if (reader["Components"].ToString().Trim() != string.Empty)
                                            {
                                                x.ComponentsString = reader["Components"].ToString().Trim();
                                            }
                                        }
                                        if (getimage)
                                        {
                                            if (reader["Image"].ToString().Trim() != string.Empty) x.Image = reader["Image"].ToString().Trim();
                                        }
                                        // The XML text is parsed with XElement.Parse. Malformed
                                        // XML throws, and the catch below then discards every row
                                        // read so far and returns null for the whole call.
                                        if (getXElement)
                                            if (reader["XElement"].ToString().Trim() != string.Empty) x.xElement = System.Xml.Linq.XElement.Parse(reader["XElement"].ToString().Trim());


                                        data.Add(x);
                                    }
                                }
                            }

                        }
                    }
                }

                // This only logs the state of the shared connection. After the using block it is
                // normally Closed, and it stays in whatever state OpenSQLConnection left it when
                // opening failed.
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetPurchasesDetailsFromDatabase > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetPurchasesDetailsFromDatabase > Connection Open"));
            }
            catch
            {
                // Any failure, whether in opening, reading, the filename lookups or XML parsing,
                // turns the whole result into null. Callers must check for null separately from an
                // empty list.
                Console.WriteLine(string.Format("Error in function GetPurchasesDetailDataFromDatabase"));
                return null;
            }
            return data;
        }

        /// <summary>
        /// Loads detail rows for every distinct PurchaseID in the given purchase list with one IN
        /// query and groups them by purchase. getAllData set to false fills only PurchaseID and
        /// Description; when true, the other flags decide whether the promo and Discount columns
        /// are read. Purchases without detail rows get no dictionary key. The method returns an
        /// empty dictionary when the input has no purchases and null on any exception in the try
        /// block.
        /// </summary>
        internal static Dictionary<string, List<PurchasesDetailExt>> GetAllPurchasesDetailsFromDatabase(string tablename, List<PurchasesExt> data, bool getAllData, bool getpromocode, bool getdiscount)
        {
            // PurchaseIDs removes duplicate IDs, while IDs builds the quoted, comma-separated list
            // for the IN clause at the same time.
            List<string> PurchaseIDs = new List<string>();
            string IDs = string.Empty;
            foreach (PurchasesExt purchasesExt in data)
            {
                if (!PurchaseIDs.Contains(purchasesExt.PurchaseID))
                {
                    PurchaseIDs.Add(purchasesExt.PurchaseID);
                    // Each ID is wrapped in single quotes, and any embedded quote is doubled. A
                    // null ID becomes the empty literal ''. For example, A1 and O'B build "'A1',
                    // 'O''B', ", and the trailing ", " is removed below.
                    IDs = IDs + @"'" + (purchasesExt.PurchaseID ?? string.Empty).Replace("'", "''") + "', ";
                }
            }
            // This cuts the final two characters, which are the separator added after the last ID,
            // so "'A1', " becomes "'A1'".
            if (IDs.Length > 2) IDs = IDs.Substring(0, IDs.Length - 2);

            var Details = new Dictionary<string, List<PurchasesDetailExt>>();

            // With no purchases nothing is queried, and an empty dictionary is returned.
            if (PurchaseIDs.Count > 0)
            {
                try
                {

                    sqlConnection = new SqlConnection(_SQL_Connection_String);

                    // The ID list is placed into the SQL text instead of being passed as
                    // parameters. ORDER BY PurchaseID makes rows of one purchase arrive together,
                    // although the grouping below does not depend on that order.
                    string sqlcommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] IN ({2}) ORDER BY [PurchaseID]", _DBDC, tablename, IDs);

                    if (OpenSQLConnection(sqlConnection))
                    {
                        using (sqlConnection)
                        {
                            using (SqlCommand command = new SqlCommand(sqlcommand, sqlConnection))
                            {
                                using (SqlDataReader reader = command.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        while (reader.Read())
                                        {
                                            // The key is the row's trimmed PurchaseID, so it
                                            // matches the input IDs only if they have no
                                            // surrounding spaces.
                                            string PurchaseID = reader["PurchaseID"].ToString().Trim();

                                            PurchasesDetailExt x = new PurchasesDetailExt
                                            {
                                                PurchaseID = PurchaseID,
                                                Description = reader["Description"].ToString().Trim(),
                                            };
                                            // With getAllData false, only PurchaseID and
                                            // Description are set and no filename lookups are
                                            // made, which keeps a summary load to a single query.
                                            if (getAllData)
                                            {
                                                x.ID = reader["ID"].ToString().Trim();
                                                x.PartNumber = reader["PartNumber"].ToString().Trim();
                                                x.Header = reader["Header"].ToString().Trim();
                                                x.DetailID = Guid.NewGuid().ToString();
                                                // When getpromocode is false, the promo columns are
                                                // not read at all and both values are set to empty
                                                // strings.
                                                x.PromoCode = getpromocode ? reader["PromoCode"].ToString().Trim() : string.Empty;
                                                x.PromoDiscount = getpromocode ? reader["PromoDiscount"].ToString().Trim() : string.Empty;
                                                x.Qty = reader["Qty"].ToString().Trim();
                                                x.MSRP = reader["MSRP"].ToString().Trim();

                                                // When getdiscount is false, Discount is left
                                                // unassigned instead of being set to empty, unlike
                                                // the promo values.
                                                if (getdiscount) x.Discount = reader["Discount"].ToString().Trim();

                                                x.DistributorCost = reader["DistributorCost"].ToString().Trim();
                                                x.TotalCost = reader["TotalCost"].ToString().Trim();
                                                x.HasCustomItems = reader["HasCustomItems"].ToString().Trim() == "1" ? true : false;
                                                x.Backordered = reader["Backordered"].ToString().Trim() == "1" ? true : false;
                                                x.ProductType = reader["ProductType"].ToString().Trim();
                                                x.MountingType = reader["MountingType"].ToString().Trim();
                                                x.SMInfo = reader["SMInfo"].ToString().Trim();
                                                x.AgeRange = reader["AgeRange"].ToString().Trim();
                                                x.PostMaterial = reader["PostMaterial"].ToString().Trim();
                                                x.UseZone = reader["UseZone"].ToString().Trim();

                                                // The same Surcharge fallback applies as in
                                                // GetPurchasesDetails: NULL, empty, unparseable or
                                                // zero text becomes 12.95.
                                                if (reader["Surcharge"] != null)
                                                {
                                                    string s = reader["Surcharge"].ToString().Trim();
                                                    double.TryParse(s, out double a);
                                                    if (a == 0) a = 12.95;
                                                    x.Surcharge = a;
                                                }
                                                // Here the lookups use the row's PurchaseID, so each
                                                // purchase in the batch fetches its own custom-item
                                                // and third-party filename lists. A purchase with
                                                // several flagged rows triggers one lookup per row.
                                                if (x.HasCustomItems)
                                                {
                                                    x.CustomItemsList = GetFilenamesListForPurchase(@"Purchases.CustomItems", PurchaseID);
                                                    while (x.CustomItemsList == null)
                                                    {
                                                        Utilities.ThreadDelay();
                                                        x.CustomItemsList = GetFilenamesListForPurchase(@"Purchases.CustomItems", PurchaseID);
                                                    }
                                                }
                                                x.HasThirdPartyItems = reader["HasThirdPartyItems"].ToString().Trim() == "1" ? true : false;
                                                if (x.HasThirdPartyItems)
                                                {
                                                    x.ThirdPartyList = GetFilenamesListForPurchase(@"Purchases.ThirdPartyItems", PurchaseID);
                                                    while (x.ThirdPartyList == null)
                                                    {
                                                        Utilities.ThreadDelay();
                                                        x.ThirdPartyList = GetFilenamesListForPurchase(@"Purchases.ThirdPartyItems", PurchaseID);
                                                    }
                                                }
                                                // Unlike GetPurchasesDetails, Image is assigned even
                                                // when it is empty, while Components is still
                                                // assigned only when non-empty.
                                                if (reader["Components"].ToString().Trim() != string.Empty)
                                                {
                                                    x.ComponentsString = reader["Components"].ToString().Trim();
                                                }
                                                x.Image = reader["Image"].ToString().Trim();
                                            }
                                            // The first row of a purchase creates its list, and
                                            // later rows append to it in the order the reader
                                            // returns them.
                                            if (!Details.ContainsKey(PurchaseID))
                                            {
                                                Details.Add(PurchaseID, new List<PurchasesDetailExt>() { x });
                                            }
                                            else Details[PurchaseID].Add(x);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                catch
                {
                    Console.WriteLine(string.Format("Error in function GetAllPurchasesDetailsFromDatabase"));
                    return null;
                }
            }
            // This state check sits outside the try block and after the Count check, so it runs
            // whether or not a query was made and reads whatever the shared field holds at that
            // point.
            if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetPurchasesDetailsFromDatabase > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetPurchasesDetailsFromDatabase > Connection Open"));

            return Details;
        }

        /// <summary>
        /// This is a lighter variant of the batch loader. It selects only nine named columns and
        /// never calls the filename lookups. With getAllData true, PromoCode, PromoDiscount and
        /// Discount are always read, because there are no promo or discount flags here. ID
        /// building, grouping and the null-on-error behaviour match
        /// GetAllPurchasesDetailsFromDatabase.
        /// </summary>
        internal static Dictionary<string, List<PurchasesDetailExt>> GetAllPurchasesDetailsFromDatabase2(string tablename, List<PurchasesExt> data, bool getAllData)
        {
            List<string> PurchaseIDs = new List<string>();
            string IDs = string.Empty;
            foreach (PurchasesExt purchasesExt in data)
            {
                if (!PurchaseIDs.Contains(purchasesExt.PurchaseID))
                {
                    PurchaseIDs.Add(purchasesExt.PurchaseID);
                    IDs = IDs + @"'" + (purchasesExt.PurchaseID ?? string.Empty).Replace("'", "''") + "', ";
                }
            }
            if (IDs.Length > 2) IDs = IDs.Substring(0, IDs.Length - 2);

            var Details = new Dictionary<string, List<PurchasesDetailExt>>();

            if (PurchaseIDs.Count > 0)
            {
                try
                {
                    sqlConnection = new SqlConnection(_SQL_Connection_String);

                    // The column list must contain every column the loop below reads. Reading any
                    // other column by name from this reader would throw, and the catch would turn
                    // the whole result into null.
                    string sqlcommand = string.Format("SELECT [PurchaseID],[PromoCode], [Description], [Qty], [MSRP], [Discount], [PromoDiscount], [DistributorCost], [TotalCost] FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] IN ({2}) ORDER BY [PurchaseID]", _DBDC, tablename, IDs);

                    if (OpenSQLConnection(sqlConnection))
                    {
                        using (sqlConnection)
                        {
                            using (SqlCommand command = new SqlCommand(sqlcommand, sqlConnection))
                            {
                                using (SqlDataReader reader = command.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        while (reader.Read())
                                        {
                                            string PurchaseID = reader["PurchaseID"].ToString().Trim();

                                            PurchasesDetailExt x = new PurchasesDetailExt
                                            {
                                                PurchaseID = PurchaseID,
                                                Description = reader["Description"].ToString().Trim(),
                                            };
                                            // Without getAllData, each entry has only PurchaseID
                                            // and Description. ID, DetailID, Surcharge and the
                                            // flags are never set in this method.
                                            if (getAllData)
                                            {
                                                x.PromoCode = reader["PromoCode"].ToString().Trim();
                                                x.PromoDiscount = reader["PromoDiscount"].ToString().Trim();
                                                x.Qty = reader["Qty"].ToString().Trim();
                                                x.MSRP = reader["MSRP"].ToString().Trim();
                                                x.Discount = reader["Discount"].ToString().Trim();
                                                x.DistributorCost = reader["DistributorCost"].ToString().Trim();
                                                x.TotalCost = reader["TotalCost"].ToString().Trim();
                                            }
                                            // Rows are grouped by trimmed PurchaseID in read
                                            // order, as in the other batch loader.
                                            if (!Details.ContainsKey(PurchaseID))
                                            {
                                                Details.Add(PurchaseID, new List<PurchasesDetailExt>() { x });
                                            }
                                            else Details[PurchaseID].Add(x);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                catch
                {
                    Console.WriteLine(string.Format("Error in function GetAllPurchasesDetailsFromDatabase"));
                    return null;
                }
            }
            if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetPurchasesDetailsFromDatabase2 > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetPurchasesDetailsFromDatabase2 > Connection Open"));

            return Details;
        }

        /// <summary>
        /// This overload has no purchase list and reads the whole table, grouping every row by its
        /// trimmed PurchaseID. Field filling, including the Surcharge fallback, the filename
        /// lookups and the getAllData, getpromocode and getdiscount flags, matches the list-based
        /// GetAllPurchasesDetailsFromDatabase. The result may be empty when the table is empty or
        /// the connection does not open, and is null on an exception inside the try block.
        /// </summary>
        internal static Dictionary<string, List<PurchasesDetailExt>> GetAllPurchasesDetailsFromDatabase(string tablename, bool getAllData, bool getpromocode, bool getdiscount)
        {
            var Details = new Dictionary<string, List<PurchasesDetailExt>>();
            try
            {

                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // No WHERE clause is used, so the amount of work and the number of filename
                // lookups grow with the whole table.
                string sqlcommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] ORDER BY [PurchaseID]", _DBDC, tablename);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(sqlcommand, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string PurchaseID = reader["PurchaseID"].ToString().Trim();

                                        PurchasesDetailExt x = new PurchasesDetailExt
                                        {
                                            PurchaseID = PurchaseID,
                                            Description = reader["Description"].ToString().Trim(),
                                        };
                                        // In full mode, each flagged row calls
                                        // GetFilenamesListForPurchase once per list type, and each
                                        // call is retried until it returns a non-null value, so
                                        // this loop can run far longer than the single query
                                        // itself.
                                        if (getAllData)
                                        {
                                            x.ID = reader["ID"].ToString().Trim();
                                            x.PartNumber = reader["PartNumber"].ToString().Trim();
                                            x.Header = reader["Header"].ToString().Trim();
                                            x.DetailID = Guid.NewGuid().ToString();
                                            x.PromoCode = getpromocode ? reader["PromoCode"].ToString().Trim() : string.Empty;
                                            x.PromoDiscount = getpromocode ? reader["PromoDiscount"].ToString().Trim() : string.Empty;
                                            x.Qty = reader["Qty"].ToString().Trim();
                                            x.MSRP = reader["MSRP"].ToString().Trim();

                                            if (getdiscount) x.Discount = reader["Discount"].ToString().Trim();

                                            x.DistributorCost = reader["DistributorCost"].ToString().Trim();
                                            x.TotalCost = reader["TotalCost"].ToString().Trim();
                                            x.HasCustomItems = reader["HasCustomItems"].ToString().Trim() == "1" ? true : false;
                                            x.Backordered = reader["Backordered"].ToString().Trim() == "1" ? true : false;
                                            x.ProductType = reader["ProductType"].ToString().Trim();
                                            x.MountingType = reader["MountingType"].ToString().Trim();
                                            x.SMInfo = reader["SMInfo"].ToString().Trim();
                                            x.AgeRange = reader["AgeRange"].ToString().Trim();
                                            x.PostMaterial = reader["PostMaterial"].ToString().Trim();
                                            x.UseZone = reader["UseZone"].ToString().Trim();

                                            // A missing, zero or unparseable surcharge falls back
                                            // to 12.95 in the same way as the other loaders. For
                                            // example "3" gives 3.0, while "abc" gives 12.95.
                                            if (reader["Surcharge"] != null)
                                            {
                                                string s = reader["Surcharge"].ToString().Trim();
                                                double.TryParse(s, out double a);
                                                if (a == 0) a = 12.95;
                                                x.Surcharge = a;
                                            }
                                            if (x.HasCustomItems)
                                            {
                                                x.CustomItemsList = GetFilenamesListForPurchase(@"Purchases.CustomItems", PurchaseID);
                                                while (x.CustomItemsList == null)
                                                {
                                                    Utilities.ThreadDelay();
                                                    x.CustomItemsList = GetFilenamesListForPurchase(@"Purchases.CustomItems", PurchaseID);
                                                }
                                            }
                                            x.HasThirdPartyItems = reader["HasThirdPartyItems"].ToString().Trim() == "1" ? true : false;
                                            if (x.HasThirdPartyItems)
                                            {
                                                x.ThirdPartyList = GetFilenamesListForPurchase(@"Purchases.ThirdPartyItems", PurchaseID);
                                                while (x.ThirdPartyList == null)
                                                {
                                                    Utilities.ThreadDelay();
                                                    x.ThirdPartyList = GetFilenamesListForPurchase(@"Purchases.ThirdPartyItems", PurchaseID);
                                                }
                                            }
                                            if (reader["Components"].ToString().Trim() != string.Empty)
                                            {
                                                x.ComponentsString = reader["Components"].ToString().Trim();
                                            }
                                            x.Image = reader["Image"].ToString().Trim();
                                        }
                                        // Because the key comes from the row, every PurchaseID
                                        // present in the table ends up as a key, including an
                                        // empty string for rows whose PurchaseID is NULL or blank.
                                        if (!Details.ContainsKey(PurchaseID))
                                        {
                                            Details.Add(PurchaseID, new List<PurchasesDetailExt>() { x });
                                        }
                                        else Details[PurchaseID].Add(x);
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetAllPurchasesDetailsFromDatabase"));
                return null;
            }
            if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetPurchasesDetailsFromDatabase > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetPurchasesDetailsFromDatabase > Connection Open"));

            return Details;
        }
        /// <summary>
        /// Takes detail objects that are already loaded and fills their ComponentsString from rows
        /// of the given table that belong to one purchase. A table row matches a detail when the
        /// row's PurchaseID is a key in the grouping and its DetailID column equals the detail's ID
        /// (not its generated DetailID). Matched details get the row's Components text, or an empty
        /// string when that text is blank. The method returns every input detail, changed or not,
        /// flattened into a new list, or null on failure.
        /// </summary>
        internal static List<PurchasesDetailExt> GetPurchaseVaultComponents(string tablename, List<PurchasesDetailExt> details, string PurchaseID)
        {
            List<PurchasesDetailExt> data = new List<PurchasesDetailExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                Dictionary<string, List<PurchasesDetailExt>> Details = new Dictionary<string, List<PurchasesDetailExt>>();

                // The input is grouped by PurchaseID so that each table row only scans the details
                // of its own purchase. A detail with a null PurchaseID makes Dictionary throw, and
                // the catch then returns null.
                foreach (PurchasesDetailExt x in details)
                {
                    if (!Details.ContainsKey(x.PurchaseID))
                    {
                        Details.Add(x.PurchaseID, new List<PurchasesDetailExt>() { x });
                    }
                    else Details[x.PurchaseID].Add(x);
                }

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Only the single purchase passed as PurchaseID is queried, so details of
                        // other purchases in the input are carried through without any changes.
                        string sqlcommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE PurchaseID = @PurchaseID", _DBDC, tablename);
                        using (SqlCommand command = new SqlCommand(sqlcommand, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // The row's trimmed PurchaseID is used as the lookup key,
                                        // so it must match the input details' PurchaseID text
                                        // exactly.
                                        string p = reader["PurchaseID"].ToString().Trim();

                                        // This DetailID column is compared with each detail's ID
                                        // property below. The Guid DetailID set by the loaders
                                        // plays no part in the match.
                                        string id = reader["DetailID"].ToString().Trim();
                                        string components = string.Empty;
                                        if (reader["Components"].ToString().Trim() != string.Empty)
                                        {
                                            components = reader["Components"].ToString().Trim();
                                        }
                                        // Rows whose purchase has no input details are read and
                                        // ignored.
                                        if (Details.ContainsKey(p))
                                        {
                                            foreach (PurchasesDetailExt detail in Details[p])
                                            {
                                                // Every detail with a matching ID is overwritten, so
                                                // when several table rows share a DetailID, the last
                                                // one read wins. A blank Components column clears an
                                                // existing ComponentsString to empty.
                                                if (detail.ID == id) detail.ComponentsString = components;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // This flattens the groups into one list holding the same objects passed in, so
                // the ComponentsString changes are also visible through the caller's original
                // list.
                foreach (KeyValuePair<string, List<PurchasesDetailExt>> item in Details)
                {
                    foreach (PurchasesDetailExt x in item.Value) data.Add(x);
                }
            }
            catch
            {
                // A failure discards any partial updates from the returned value, but details
                // already changed in place keep their new ComponentsString.
                Console.WriteLine(string.Format("Error in function GetPurchaseVaultComponents"));
                return null;
            }
            if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetPurchaseVaultComponents > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetPurchaseVaultComponents > Connection Open"));

            return data;
        }
        /// <summary>
        /// Reads every attachment row in the table into a two-level dictionary: purchase ID to
        /// filename to attachment info. Within one purchase the first row seen for a filename is
        /// kept, and later rows with the same trimmed filename are dropped. The method returns an
        /// empty dictionary when the connection does not open and null on any exception. Unlike the
        /// detail loaders, it writes no connection-state log.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, FileAttachmentInfoExt>> GetAllPurchasesFileAttachments(string tablename)
        {
            Dictionary<string, Dictionary<string, FileAttachmentInfoExt>> FileAttachments = new Dictionary<string, Dictionary<string, FileAttachmentInfoExt>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Every column is selected, but only ID, PurchaseID, Filename, FileSize
                        // and DirectoryName are read. All of them must exist or the read throws.
                        string sqlcommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);
                        using (SqlCommand command = new SqlCommand(sqlcommand, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string ID = reader["ID"].ToString().Trim();
                                        string PurchaseID = reader["PurchaseID"].ToString().Trim();
                                        string Filename = reader["Filename"].ToString().Trim();
                                        string FileSize = reader["FileSize"].ToString().Trim();
                                        string DirectoryName = reader["DirectoryName"].ToString().Trim();
                                        // FullPath always joins with a backslash. For example,
                                        // DirectoryName "Docs" and Filename "a.pdf" give
                                        // "Docs\a.pdf", while an empty DirectoryName gives
                                        // "\a.pdf".
                                        string FullPath = string.Format(@"{0}\{1}", DirectoryName, Filename);

                                        FileAttachmentInfoExt x = new FileAttachmentInfoExt()
                                        {
                                            ID = ID,
                                            PurchaseID = PurchaseID,
                                            Filename = Filename,
                                            FileSize = FileSize,
                                            DirectoryName = DirectoryName,
                                            FullPath = FullPath
                                        };

                                        // The inner dictionary uses the default string comparer,
                                        // so filenames that differ only in letter case are stored
                                        // as separate entries.
                                        if (!FileAttachments.ContainsKey(PurchaseID))
                                        {
                                            FileAttachments.Add(PurchaseID, new Dictionary<string, FileAttachmentInfoExt>() { { x.Filename, x } });
                                        }
                                        else
                                        {
                                            // Duplicates are skipped rather than replaced, which
                                            // keeps the first row for each filename in read order.
                                            // Because the query has no ORDER BY, which row that is
                                            // depends on the order the server returns.
                                            if (!FileAttachments[PurchaseID].ContainsKey(x.Filename)) FileAttachments[PurchaseID].Add(x.Filename, x);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetAllPurchasesFileAttachments"));
                return null;
            }
            return FileAttachments;
        }
        /// <summary>
        /// Loads the attachment rows for one purchase, keyed by filename, with the same
        /// first-row-wins rule for repeated filenames as GetAllPurchasesFileAttachments. The
        /// purchase ID is passed as a parameter, and a null argument is sent as an empty string.
        /// The method returns an empty dictionary when nothing matches or the connection does not
        /// open, and null on any exception.
        /// </summary>
        internal static Dictionary<string, FileAttachmentInfoExt> GetPurchasesFileAttachments(string tablename, string PurchaseID)
        {
            Dictionary<string, FileAttachmentInfoExt> FileAttachments = new Dictionary<string, FileAttachmentInfoExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table name is formatted into the SQL text, while the purchase ID
                        // goes through the @PurchaseID parameter, just as in GetPurchasesDetails.
                        string sqlcommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE PurchaseID = @PurchaseID", _DBDC, tablename);
                        using (SqlCommand command = new SqlCommand(sqlcommand, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string ID = reader["ID"].ToString().Trim();
                                        // The row's own trimmed PurchaseID is stored instead of
                                        // the argument, so the object reflects the table's value,
                                        // including any difference in spacing or case from the
                                        // argument.
                                        string rowPurchaseID = reader["PurchaseID"].ToString().Trim();
                                        string Filename = reader["Filename"].ToString().Trim();
                                        string FileSize = reader["FileSize"].ToString().Trim();
                                        string DirectoryName = reader["DirectoryName"].ToString().Trim();
                                        string FullPath = string.Format(@"{0}\{1}", DirectoryName, Filename);

                                        FileAttachmentInfoExt x = new FileAttachmentInfoExt()
                                        {
                                            ID = ID,
                                            PurchaseID = rowPurchaseID,
                                            Filename = Filename,
                                            FileSize = FileSize,
                                            DirectoryName = DirectoryName,
                                            FullPath = FullPath
                                        };

                                        // A repeated filename keeps the entry from the first row
                                        // read.
                                        if (!FileAttachments.ContainsKey(x.Filename)) FileAttachments.Add(x.Filename, x);
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchasesFileAttachments"));
                return null;
            }
            return FileAttachments;
        }
        /// <summary>
        /// Counts attachment rows per trimmed PurchaseID across the whole table. Every row is
        /// counted, including rows with a repeated filename, so a count can be higher than the
        /// number of entries GetAllPurchasesFileAttachments returns for that purchase. Purchases
        /// with no rows are absent instead of being mapped to 0. The method returns null on any
        /// exception.
        /// </summary>
        internal static Dictionary<string, int> GetPurchasesFileAttachmentsCounts(string tablename)
        {
            Dictionary<string, int> FileAttachmentsCounts = new Dictionary<string, int>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // All columns are selected although only PurchaseID is read.
                        string sqlcommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);
                        using (SqlCommand command = new SqlCommand(sqlcommand, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string PurchaseID = reader["PurchaseID"].ToString().Trim();

                                        // The first row for an ID stores 1 and each later row adds
                                        // one. For example, rows for P1, P1 and P2 give P1 = 2 and
                                        // P2 = 1.
                                        if (!FileAttachmentsCounts.ContainsKey(PurchaseID)) FileAttachmentsCounts.Add(PurchaseID, 1);
                                        else FileAttachmentsCounts[PurchaseID]++;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchasesFileAttachmentsCounts"));
                return null;
            }
            return FileAttachmentsCounts;
        }
    }
}
