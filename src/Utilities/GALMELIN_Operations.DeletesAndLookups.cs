/*
 * Reads and deletes rows in the purchase manager's SQL Server tables: purchases, part requests,
 * freight quotes, promo codes, purchasing parts, claims users and options. It also writes delivery
 * rows, part request headers, vault entries and purchase status. Read methods assign the shared
 * static sqlConnection field, open it through OpenSQLConnection, run a parameterized SELECT and
 * map rows through trimmed ToString values; most log an exception to the console and return null,
 * which GetPurchasingPartsFromDatabase treats as a reason to retry. Deletes and inserts open a
 * local connection instead; most deletes funnel through DeleteRowsWhere and return a bool, while a
 * few return an error string that is empty on success. Composite deletes such as
 * DeleteFreightQuote and DeletePartsRequest chain several single-table deletes without checking
 * the child results, and table and column names are bracketed into the SQL while caller-supplied
 * values go in as parameters.
 */
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        /// <summary>
        /// Private static property that passes straight through to the _PurchaseRevisions field, a
        /// map from a string key to a list of SQLTables.Revisions rows; the setter replaces the
        /// whole map for every member of this partial class rather than merging into it.
        /// </summary>
        private static Dictionary<string, List<SQLTables.Revisions>> PurchaseRevisions { get => _PurchaseRevisions; set => _PurchaseRevisions = value; }

        #region List Functions

        /// <summary>
        /// Returns the [Filename] values stored for one purchase, in reader order. An empty list
        /// means none; null means the read failed, and callers retry on null.
        /// </summary>
        internal static List<string> GetFilenamesListForPurchase(string tableName, string PurchaseID)
        {
            // Created before the try so that a successful read with no matching rows still returns
            // an empty list rather than null.
            List<string> list = new List<string>();

            try
            {
                // Assigns the class-wide static sqlConnection field rather than a local; the using
                // block below disposes it when the read ends, and each read method in this class
                // replaces it with a fresh connection of its own.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // When OpenSQLConnection reports failure nothing is queried and the still-empty
                // list is returned, so the caller gets the same result as for a purchase with no
                // files, and a retry-on-null loop does not run.
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table name goes into the text through EscapeTableName, while the
                        // purchase ID is bound as @PurchaseID; a null ID is bound as an empty
                        // string, so it matches only rows whose PurchaseID is empty.
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [PurchaseID] = @PurchaseID", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Rows are appended in the order the reader returns them;
                                        // the SELECT has no ORDER BY, so that order is whatever
                                        // SQL Server chooses. Duplicate file names are kept, one
                                        // entry per row.
                                        list.Add(reader["Filename"].ToString().Trim());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from opening the connection to reading a row without a Filename
                // column, is logged and turned into null, so the caller can tell a failed read
                // from an empty one.
                Console.WriteLine(string.Format("GetFilenamesListForPurchase Error:\n\n{0}", ex.Message));
                return null;
            }

            return list;
        }

        /// <summary>
        /// Removes every row of the table that belongs to the purchase.
        /// </summary>
        public static string DeleteListEntriesByPurchaseID(string tableName, string PurchaseID)
        {
            // Returns an error string instead of a bool: String.Empty means the DELETE ran, and
            // any other value carries the exception message. Zero matching rows still counts as
            // success.
            try
            {
                // Unlike the read methods, this delete uses a local connection and leaves the
                // shared sqlConnection field alone; if Open throws, control goes to the catch and
                // the message is returned.
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Format("DELETE FROM [dbo].[{0}] WHERE [PurchaseID] = @PurchaseID", EscapeTableName(tableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                return string.Format("DeleteListEntriesByPurchaseID Error:\n\n{0}", e.Message);
            }

            return string.Empty;
        }

        #endregion

        #region Part Request / Freight Quote child rows

        /// <summary>
        /// Removes the child rows of one part request from the given table by their [Key].
        /// </summary>
        private static bool DeletePartRequestData(string tableName, string Key)
        {
            // Used by DeletePartsRequest for each child table and by DeletePartFQRecord. Returns
            // true when the statement ran, whatever the number of rows removed, and false after
            // logging an exception.
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    // Matches on the [Key] column, which these child tables use to hold the part
                    // request number; a null Key is bound as an empty string.
                    string query = string.Format("DELETE FROM [dbo].[{0}] WHERE [Key] = @Key", EscapeTableName(tableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@Key", Key ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("DeletePartRequestData Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the freight quote row that a part request wrote to the freight quote table
        /// under its request number.
        /// </summary>
        private static bool DeletePartFQRecord(string Key)
        {
            // Reuses the child-row delete against _FQTableName, so the freight quote table is
            // matched on its [Key] column just like the part request child tables.
            return DeletePartRequestData(_FQTableName, Key);
        }

        /// <summary>
        /// Returns one PurchasesPartsExt per line item stored for the freight quote, in reader
        /// order. Price maps to MSRP and AdjPrice to TotalCost. Null only after a failure.
        /// </summary>
        internal static List<PurchasesPartsExt> GetFreightQuotesDetails(string tableName, string keyField, string Key)
        {
            // An empty list, not null, is returned when no line items match or when
            // OpenSQLConnection reports failure.
            List<PurchasesPartsExt> PartRecordsList = new List<PurchasesPartsExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The statement is qualified with the database name in _DBDC. keyField is
                        // a column name chosen by the caller; doubling any ']' keeps it inside its
                        // brackets, so a name a]b becomes [a]]b]. Only the key value itself is a
                        // parameter.
                        string commandString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [{2}] = @Key", _DBDC, EscapeTableName(tableName), keyField.Replace("]", "]]"));

                        using (SqlCommand sqlcmd = new SqlCommand(commandString, sqlConnection))
                        {
                            sqlcmd.Parameters.AddWithValue("@Key", Key ?? string.Empty);

                            using (SqlDataReader reader = sqlcmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Each column is read through ToString().Trim(); a SQL
                                        // NULL reads as DBNull, whose ToString is empty, so
                                        // nullable text columns arrive as empty strings. A column
                                        // missing from the table makes the indexer throw and the
                                        // whole call returns null. The [Key] column lands in
                                        // PurchaseID, tying each line item back to the quote.
                                        PurchasesPartsExt part = new PurchasesPartsExt()
                                        {
                                            ID = reader["ID"] != null ? reader["ID"].ToString().Trim() : "-1",
                                            PurchaseID = reader["Key"].ToString().Trim(),
                                            ParentPN = reader["ParentPN"].ToString().Trim(),
                                            ParentID = reader["ParentID"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Color = reader["Color"].ToString().Trim(),
                                            Qty = reader["Qty"] != null ? reader["Qty"].ToString().Trim() : "0",
                                            MSRP = reader["Price"].ToString().Trim(),
                                            Discount = reader["Discount"].ToString().Trim(),
                                            TotalCost = reader["AdjPrice"].ToString().Trim(),
                                        };

                                        PartRecordsList.Add(part);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetFreightQuotesDetails Error:\n\n{0}", ex.Message));
                return null;
            }

            return PartRecordsList;
        }

        /// <summary>
        /// Reads the ship-to row of one freight quote. The LocationName, AddressLine and Zip
        /// columns map onto the Ship* properties; the last matching row wins. Null only after a
        /// failure.
        /// </summary>
        internal static SQLTables.Shipping GetFreightQuotesShipData(string tableName, string keyField, string Key)
        {
            // Starts as an empty Shipping object, so a quote with no ship-to row returns that
            // blank object rather than null.
            SQLTables.Shipping shippingData = new SQLTables.Shipping();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string commandString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [{2}] = @Key", _DBDC, EscapeTableName(tableName), keyField.Replace("]", "]]"));

                        using (SqlCommand sqlcmd = new SqlCommand(commandString, sqlConnection))
                        {
                            sqlcmd.Parameters.AddWithValue("@Key", Key ?? string.Empty);

                            using (SqlDataReader reader = sqlcmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Each row replaces shippingData with a new object instead
                                        // of filling in the old one, so fields from earlier rows
                                        // never mix into the result.
                                        shippingData = new SQLTables.Shipping()
                                        {
                                            Key = reader["Key"].ToString().Trim(),
                                            ShipName = reader["LocationName"].ToString().Trim(),
                                            ShipAddress1 = reader["AddressLine1"].ToString().Trim(),
                                            ShipAddress2 = reader["AddressLine2"].ToString().Trim(),
                                            ShipCity = reader["City"].ToString().Trim(),
                                            ShipState = reader["State"].ToString().Trim(),
                                            ShipPostalCode = reader["Zip"].ToString().Trim(),
                                            ShipCountry = reader["Country"].ToString().Trim(),
                                            ContactName = reader["ContactName"].ToString().Trim(),
                                            ContactPhone = reader["ContactPhone"].ToString().Trim()
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetFreightQuotesShipData Error:\n\n{0}", ex.Message));
                return null;
            }

            return shippingData;
        }

        /// <summary>
        /// Reads the design tabs of one freight quote, each with the components stored for it in
        /// the components table under the same key, structure number and structure name. The
        /// columns are those UpdateFreightQuote writes. Null only after a failure.
        /// </summary>
        internal static List<DesignTabInformation> GetFreightQuotesDesignTabs(string tableName, string componentsTableName, string keyField, string Key)
        {
            // Built in two passes over one connection: first the tab rows, then the component
            // rows, each component attached to a tab already loaded in this list.
            List<DesignTabInformation> designTabs = new List<DesignTabInformation>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The same keyField names the key column in both the tabs table and the
                        // components table, so both must use that column name.
                        string commandString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [{2}] = @Key", _DBDC, EscapeTableName(tableName), keyField.Replace("]", "]]"));

                        using (SqlCommand sqlcmd = new SqlCommand(commandString, sqlConnection))
                        {
                            sqlcmd.Parameters.AddWithValue("@Key", Key ?? string.Empty);

                            using (SqlDataReader reader = sqlcmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Some columns land under other property names:
                                        // InstallType fills MountingType, Price fills CurrentPrice
                                        // and LockStatus fills LockState.
                                        DesignTabInformation DTI = new DesignTabInformation();
                                        DTI.StructureNumber = reader["StructureNum"].ToString().Trim();
                                        DTI.StructureName = reader["StructureName"].ToString().Trim();
                                        DTI.SystemType = reader["SystemType"].ToString().Trim();
                                        DTI.MountingType = reader["InstallType"].ToString().Trim();
                                        DTI.PostMaterial = reader["PostMaterial"].ToString().Trim();
                                        DTI.UseZone = reader["UseZone"].ToString().Trim();
                                        DTI.Qty = reader["Qty"].ToString().Trim();
                                        DTI.CurrentPrice = reader["Price"].ToString().Trim();
                                        DTI.LockState = reader["LockStatus"].ToString().Trim();
                                        DTI.LockDate = reader["LockDate"].ToString().Trim();
                                        // ImageString is read without Trim and decoded only when
                                        // non-empty; an empty column leaves ByteArray null, so
                                        // code that shows the tab image has to allow for a tab
                                        // without a picture.
                                        string imageString = reader["ImageString"].ToString();
                                        DTI.ByteArray = imageString != string.Empty ? Utilities.DecodeToBytes(imageString) : null;

                                        designTabs.Add(DTI);
                                    }
                                }
                            }
                        }

                        // The second query runs only after the first reader's using block has
                        // closed it; a SqlConnection allows one open reader at a time unless
                        // multiple active result sets are enabled, so nesting the two readers
                        // would throw.
                        commandString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [{2}] = @Key", _DBDC, EscapeTableName(componentsTableName), keyField.Replace("]", "]]"));

                        using (SqlCommand sqlcmd = new SqlCommand(commandString, sqlConnection))
                        {
                            sqlcmd.Parameters.AddWithValue("@Key", Key ?? string.Empty);

                            using (SqlDataReader reader = sqlcmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string structureNum = reader["StructureNum"].ToString().Trim();
                                        string structureName = reader["StructureName"].ToString().Trim();
                                        // A component joins the first tab whose number and name
                                        // both match exactly after trimming: with tabs 1/A and
                                        // 2/B, a component row 2/B goes to the second tab, and a
                                        // row 3/C finds no tab and is skipped by the next line.
                                        DesignTabInformation DTI = designTabs.Find(dt => dt.StructureNumber == structureNum && dt.StructureName == structureName);
                                        if (DTI == null) continue;

                                        Component2D comp = new Component2D();
                                        comp.FileName = reader["Filename"].ToString().Trim();
                                        comp.PartNumber = reader["PartNumber"].ToString().Trim();
                                        comp.ComponentName = reader["ComponentName"].ToString().Trim();
                                        comp.Family = reader["Family"].ToString().Trim();
                                        comp.SystemType = reader["SystemType"].ToString().Trim();
                                        // Qty, QtyOverride and DesignHeight must hold integer
                                        // text; an empty or non-numeric value makes
                                        // Convert.ToInt32 throw, and the method then returns null
                                        // instead of a partial list of tabs.
                                        comp.Qty = Convert.ToInt32(reader["Qty"].ToString().Trim());
                                        comp.QtyOverride = Convert.ToInt32(reader["QtyOverride"].ToString().Trim());
                                        comp.DesignHeight = Convert.ToInt32(reader["DesignHeight"].ToString().Trim());
                                        // ActiveMount is assigned only when the stored text parses
                                        // as a PlayDesignerData.ActiveMountEnum name or number;
                                        // otherwise the component keeps the ActiveMount a new
                                        // Component2D starts with.
                                        PlayDesignerData.ActiveMountEnum activeMount;
                                        if (Enum.TryParse(reader["ActiveMount"].ToString().Trim(), out activeMount))
                                            comp.ActiveMount = activeMount;
                                        comp.Revision = reader["Revision"].ToString().Trim();

                                        // The component's own row ID is the dictionary key;
                                        // Dictionary.Add throws on a repeated key, so two
                                        // component rows with one ID under the same tab turn the
                                        // whole read into null.
                                        DTI.DesignTabComponentList.Add(reader["ID"].ToString().Trim(), comp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetFreightQuotesDesignTabs Error:\n\n{0}", ex.Message));
                return null;
            }

            return designTabs;
        }

        #endregion

        #region Promo Code Functions

        /// <summary>
        /// Removes the line items filed under one promo code from the ".LineItems" table.
        /// </summary>
        public static string DeletePromoCodeLineItems(string tableName, string PromoCode)
        {
            // Same contract as DeleteListEntriesByPurchaseID: an empty string on success, an error
            // message otherwise. DeletePromoCode compares the result with String.Empty to turn it
            // into a bool.
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    // Matches on [PromoCode]; DeletePromoCode passes the code already trimmed, and
                    // a null code is bound as an empty string.
                    string query = string.Format("DELETE FROM [dbo].[{0}] WHERE [PromoCode] = @PromoCode", EscapeTableName(tableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@PromoCode", PromoCode ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                return string.Format("DeletePromoCodeLineItems Error: {0}", ex.Message);
            }

            return string.Empty;
        }

        #endregion

        #region Purchasing Parts Functions

        /// <summary>
        /// Loads every purchasing sub-item, grouped by its parent part number. Null means the
        /// read failed; callers retry on null.
        /// </summary>
        internal static Dictionary<string, List<PurchasesPartsDetailExt>> GetPurchasingPartsSubItemsFromDatabase(string tableName)
        {
            // Stays empty, not null, when the table has no rows or OpenSQLConnection reports
            // failure.
            Dictionary<string, List<PurchasesPartsDetailExt>> subItemsDictionary = new Dictionary<string, List<PurchasesPartsDetailExt>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Reads the whole table with no filter, so every sub-item of every part is
                        // held in memory at once.
                        string sql1 = string.Format("SELECT * FROM [dbo].[{0}]", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(sql1, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PurchasesPartsDetailExt subitem = new PurchasesPartsDetailExt();
                                        subitem.ID = reader["ID"].ToString().Trim();
                                        // A NULL text column reads as DBNull, whose ToString is
                                        // empty, so it arrives in the sub-item as an empty string.
                                        subitem.ParentPartNum = reader["Parent_PartNumber"] != null ? reader["Parent_PartNumber"].ToString().Trim() : string.Empty;
                                        subitem.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        subitem.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        subitem.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        subitem.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        // Weight and Qty are parsed from their text; an empty or
                                        // non-numeric value throws, and the whole load returns
                                        // null, which GetPurchasingPartsFromDatabase answers by
                                        // retrying.
                                        subitem.Weight = reader["Weight"] != null ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0;
                                        subitem.Qty = reader["Qty"] != null ? Convert.ToInt32(reader["Qty"].ToString().Trim()) : 0;

                                        // Groups by parent part number: rows with parents P1, P1
                                        // and P2 give P1 with two items and P2 with one, each list
                                        // in reader order. Rows with an empty parent share the
                                        // empty-string key.
                                        if (!subItemsDictionary.ContainsKey(subitem.ParentPartNum))
                                            subItemsDictionary.Add(subitem.ParentPartNum, new List<PurchasesPartsDetailExt>());

                                        subItemsDictionary[subitem.ParentPartNum].Add(subitem);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPurchasingPartsSubItemsFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }

            return subItemsDictionary;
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
            // Single-statement delete behind most of the bool-returning deletes below; the caller
            // string only labels the console message, so each wrapper passes its own method name.
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    // Both names are bracketed: EscapeTableName handles the table and doubling ']'
                    // keeps the column name inside its brackets. A value that matches nothing
                    // deletes no rows and still returns true.
                    string query = string.Format("DELETE FROM [dbo].[{0}] WHERE [{1}] = @Value;", EscapeTableName(tableName), whereField.Replace("]", "]]"));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        // whereValue is an object, so AddWithValue takes the parameter's SQL type
                        // from the runtime type of the value; a string ID binds as text, an int as
                        // an integer, and null becomes an empty string.
                        command.Parameters.AddWithValue("@Value", whereValue ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }

                // Reached only when Open and ExecuteNonQuery both completed without throwing.
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0} Error:\n\n{1}", caller, ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Removes the single address book row whose [ID] equals the given text.
        /// </summary>
        internal static bool DeleteAddressBookEntry(string tableName, string ID)
        {
            return DeleteRowsWhere(tableName, "ID", ID, "DeleteAddressBookEntry");
        }

        /// <summary>
        /// Removes every attachment row of the purchase from the given table; this call runs only
        /// the SQL delete and does nothing else.
        /// </summary>
        internal static bool DeleteAllFileAttachmentsForPurchaseID(string tableName, string PurchaseID)
        {
            return DeleteRowsWhere(tableName, "PurchaseID", PurchaseID, "DeleteAllFileAttachmentsForPurchaseID");
        }

        /// <summary>
        /// Takes PurchaseID before tableName, the reverse of most wrappers here; both are strings,
        /// so swapped arguments still compile and would name the ID as the table.
        /// </summary>
        internal static bool DeleteAwaitingParts(string PurchaseID, string tableName)
        {
            return DeleteRowsWhere(tableName, "PurchaseID", PurchaseID, "DeleteAwaitingParts");
        }

        /// <summary>
        /// Removes the claims user row by its ID; UpdateClaimUser and GetPurchasesClaimsUsers use
        /// the same [ID] column.
        /// </summary>
        internal static bool DeleteClaimsUser(string tableName, string ID)
        {
            return DeleteRowsWhere(tableName, "ID", ID, "DeleteClaimsUser");
        }

        /// <summary>
        /// Removes one time data row by its [ID].
        /// </summary>
        internal static bool DeleteTimeData(string tableName, string ID)
        {
            return DeleteRowsWhere(tableName, "ID", ID, "DeleteTimeData");
        }

        /// <summary>
        /// Like DeleteAwaitingParts, takes the matching value before the table name; rows are
        /// matched on [ProposalNum].
        /// </summary>
        internal static bool DeleteProposal(string ProposalNum, string tableName)
        {
            return DeleteRowsWhere(tableName, "ProposalNum", ProposalNum, "DeleteProposal");
        }

        /// <summary>
        /// Removes the promo code row by its ID and its line items from the ".LineItems" table.
        /// </summary>
        internal static bool DeletePromoCode(string tableName, PromoCodeDataExt promo)
        {
            // The promo row is removed first; a failure there returns false before the line items
            // are touched. If the promo row goes but the line-item delete fails, the result is
            // false with the promo row already gone.
            if (!DeleteRowsWhere(tableName, "ID", promo.ID, "DeletePromoCode"))
                return false;

            // The line items live in a sibling table named by appending ".LineItems", so for a
            // table X they are deleted from X.LineItems, matched on the trimmed promo code.
            return DeletePromoCodeLineItems(tableName + ".LineItems", promo.PromoCode.Trim()) == string.Empty;
        }

        /// <summary>
        /// Removes a freight quote: its child rows by FRNumber, then its row in FreightQuotes by
        /// ID.
        /// </summary>
        internal static bool DeleteFreightQuote(FreightQuoteRecordExt fqr)
        {
            // Child rows go first, each table matched on the quote's FRNumber through
            // DeleteFreightQuotesData; their results are not checked, so the return value reflects
            // only the header delete below.
            SQLTables.SQLTable_Operations.DeleteFreightQuotesData("FreightQuotesDetails", fqr.FRNumber);
            SQLTables.SQLTable_Operations.DeleteFreightQuotesData("FreightQuotesShipData", fqr.FRNumber);
            SQLTables.SQLTable_Operations.DeleteFreightQuotesData("FreightQuotesDesignTabs", fqr.FRNumber);
            SQLTables.SQLTable_Operations.DeleteFreightQuotesData("FreightQuotesComponents", fqr.FRNumber);

            // The header row is matched on its ID, not on FRNumber, and always in the fixed table
            // FreightQuotes.
            return DeleteRowsWhere("FreightQuotes", "ID", fqr.ID, "DeleteFreightQuote");
        }

        /// <summary>
        /// Removes the purchase's rows from each named table; an empty name is skipped.
        /// </summary>
        internal static bool DeleteRecordsforProductID(string PurchaseID, params string[] tableNames)
        {
            // Starts true and only ever turns false, so one failed table makes the whole call
            // false while the loop still tries every remaining table. Tables (A, "", B) delete
            // from A and B; with no table names at all the result is true.
            bool result = true;
            foreach (string tableName in tableNames)
            {
                if (tableName == string.Empty) continue;

                if (!DeleteRowsWhere(tableName, "PurchaseID", PurchaseID, "DeleteRecordsforProductID"))
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Removes every row of each listed Type, as GALMELIN_Quavivan.DeleteListTypeFromTable does
        /// for the Quavivan tables. An empty list returns false.
        /// </summary>
        internal static bool DeleteListTypeFromTable(List<SQLTables.ListType> itemsToDelete, string tableName, string User)
        {
            // An empty list returns false before any SQL runs, so false does not by itself mean
            // that a delete failed.
            if (itemsToDelete.Count == 0) return false;

            bool result = true;
            foreach (SQLTables.ListType listType in itemsToDelete)
            {
                // One DELETE per entry on the [Type] column; a Type listed twice removes nothing
                // the second time and still counts as success.
                if (!DeleteRowsWhere(tableName, "Type", listType.Type, "DeleteListTypeFromTable"))
                    result = false;
            }
            return result;
        }

        #endregion

        #region Get Functions

        /// <summary>
        /// Returns the CC contacts stored for the purchase as (name, email) pairs. Null only after
        /// an exception.
        /// </summary>
        internal static List<(string, string)> GetCCListForPurchase(string tableName, string PurchaseID)
        {
            // Empty, not null, when the purchase has no CC rows or OpenSQLConnection reports
            // failure.
            List<(string, string)> ccList = new List<(string, string)>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [PurchaseID] = @PurchaseID", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Item1 is the Name column and Item2 the Email column,
                                        // both trimmed; duplicate contacts are kept, one tuple per
                                        // row.
                                        ccList.Add((reader["Name"].ToString().Trim(), reader["Email"].ToString().Trim()));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetCCListForPurchase Error:\n\n{0}", ex.Message));
                return null;
            }

            return ccList;
        }

        /// <summary>
        /// Maps each part number to its color lookups keyed by prefix. An empty part number or
        /// prefix leaves that filter off. Null only after an exception.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, Comp3DLookup>> GetComponent3DLookup(string tableName, string PartNumber, string Prefix)
        {
            Dictionary<string, Dictionary<string, Comp3DLookup>> lookup = new Dictionary<string, Dictionary<string, Comp3DLookup>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        List<string> where = new List<string>();
                        // The WHERE clause is assembled from the filters that apply: both values
                        // give [PartNumber] = @PartNumber AND [Prefix] = @Prefix, only a prefix
                        // gives [Prefix] = @Prefix, and neither reads the whole table. Only the
                        // empty string switches a filter off.
                        if (PartNumber != string.Empty) where.Add("[PartNumber] = @PartNumber");
                        if (Prefix != string.Empty) where.Add("[Prefix] = @Prefix");

                        string query = string.Format("SELECT * FROM [dbo].[{0}]", EscapeTableName(tableName));
                        if (where.Count > 0) query += " WHERE " + string.Join(" AND ", where);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            // Both parameters are bound whether or not the statement mentions
                            // them; a parameter left out of the WHERE clause has no effect on the
                            // rows returned.
                            command.Parameters.AddWithValue("@PartNumber", PartNumber ?? string.Empty);
                            command.Parameters.AddWithValue("@Prefix", Prefix ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        Comp3DLookup item = new Comp3DLookup
                                        {
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Prefix = reader["Prefix"].ToString().Trim(),
                                            Value = reader["Value"].ToString().Trim()
                                        };

                                        // Two-level map, part number then prefix. When one part
                                        // number and prefix pair appears in more than one row, the
                                        // first row read is kept and the later ones are ignored.
                                        if (!lookup.ContainsKey(item.PartNumber))
                                            lookup.Add(item.PartNumber, new Dictionary<string, Comp3DLookup>());

                                        if (!lookup[item.PartNumber].ContainsKey(item.Prefix))
                                            lookup[item.PartNumber].Add(item.Prefix, item);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetComponent3DLookup Error:\n\n{0}", ex.Message));
                return null;
            }

            return lookup;
        }

        /// <summary>
        /// Returns each company name that has a freight quote, once. Null only after an
        /// exception.
        /// </summary>
        internal static List<string> GetFQCompanies(string tableName)
        {
            // Empty, not null, when the table has no rows or OpenSQLConnection reports failure.
            List<string> companies = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // DISTINCT runs on the untrimmed column under its collation, so "ABC" and
                        // "ABC " can both come back; after Trim they are equal and the Contains
                        // check below keeps the first. Contains compares case-sensitively, so
                        // names that differ only in case both stay.
                        string query = string.Format("SELECT DISTINCT [CompanyName] FROM [dbo].[{0}]", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string company = reader["CompanyName"].ToString().Trim();
                                        if (!companies.Contains(company))
                                            companies.Add(company);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetFQCompanies Error:\n\n{0}", ex.Message));
                return null;
            }

            return companies;
        }

        /// <summary>
        /// Returns the purchases whose parts list holds the part number, keyed by PurchaseID.
        /// Null only after an exception.
        /// </summary>
        internal static Dictionary<string, PurchasesExt> GetPurchasesByPartNumber(string tableName, string PartNumber)
        {
            Dictionary<string, PurchasesExt> purchases = new Dictionary<string, PurchasesExt>();
            List<string> purchaseIDs = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The part lookup always reads the PurchasesParts table; tableName is used
                        // only for the per-purchase GetPurchases calls below.
                        string query = "SELECT DISTINCT [PurchaseID] FROM [dbo].[PurchasesParts] WHERE [PartNumber] = @PartNumber";

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PartNumber", PartNumber ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // IDs are collected first and the connection is disposed
                                        // before any purchase is loaded, so no reader is still
                                        // open when GetPurchases runs.
                                        purchaseIDs.Add(reader["PurchaseID"].ToString().Trim());
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (string PurchaseID in purchaseIDs)
                {
                    PurchasesExt purchase = GetPurchases(tableName, PurchaseID, false);
                    // Purchases that come back null or with an empty PurchaseID are dropped, and
                    // the ContainsKey test keeps one entry per ID, keyed by the ID as read from
                    // PurchasesParts.
                    if (purchase != null && purchase.PurchaseID != null && purchase.PurchaseID != string.Empty && !purchases.ContainsKey(PurchaseID))
                        purchases.Add(PurchaseID, purchase);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPurchasesByPartNumber Error:\n\n{0}", ex.Message));
                return null;
            }

            return purchases;
        }

        /// <summary>
        /// Loads the purchasing parts keyed by part number, each with its sub-items. Inactive
        /// parts are included only when showInactive is true. Null only after an exception.
        /// </summary>
        internal static Dictionary<string, PartsTableExt> GetPurchasingPartsFromDatabase(string tableName, bool showInactive = false)
        {
            // Sub-items are loaded first and retried with Utilities.ThreadDelay between tries
            // until the read returns non-null, so this method waits for as long as the sub-items
            // table cannot be read. The sub-items table name PurchasingPartsSubItems is fixed
            // here.
            Dictionary<string, List<PurchasesPartsDetailExt>> subItems = GetPurchasingPartsSubItemsFromDatabase("PurchasingPartsSubItems");
            while (subItems == null)
            {
                Utilities.ThreadDelay();
                subItems = GetPurchasingPartsSubItemsFromDatabase("PurchasingPartsSubItems");
            }

            Dictionary<string, PartsTableExt> partsDictionary = new Dictionary<string, PartsTableExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Without showInactive only rows whose [Active] column equals '1' are
                        // read; with it every row comes back, and Active is still copied to each
                        // part as text.
                        string sql1 = showInactive ? string.Format("SELECT * FROM [dbo].[{0}]", EscapeTableName(tableName)) : string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1'", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(sql1, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PartsTableExt part = new PartsTableExt();
                                        part.ID = reader["ID"].ToString().Trim();
                                        part.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        part.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        part.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        part.Weight = reader["Weight"] != null ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0;
                                        // Qty is parsed as a double here, while a sub-item's Qty
                                        // is parsed as an integer; a non-numeric Weight or Qty
                                        // throws and the whole load returns null.
                                        part.Qty = reader["Qty"] != null ? Convert.ToDouble(reader["Qty"].ToString().Trim()) : 0;
                                        part.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        part.Category = reader["Category"] != null ? reader["Category"].ToString().Trim() : string.Empty;
                                        part.Manufacturer = reader["Manufacturer"] != null ? reader["Manufacturer"].ToString().Trim() : string.Empty;
                                        part.Selectable = reader["Selectable"] != null ? reader["Selectable"].ToString().Trim() : string.Empty;
                                        part.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : string.Empty;

                                        // Sub-items are matched by exact part number, both sides
                                        // trimmed; a part with no entry keeps the SubItemsExt a
                                        // new PartsTableExt starts with. Every part row with the
                                        // same part number gets the same list object.
                                        if (subItems.ContainsKey(part.PartNumber))
                                            part.SubItemsExt = subItems[part.PartNumber];

                                        // Keyed by part number; when two rows share one, the first
                                        // row read wins.
                                        if (!partsDictionary.ContainsKey(part.PartNumber))
                                            partsDictionary.Add(part.PartNumber, part);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPurchasingPartsFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }

            return partsDictionary;
        }

        #endregion

        #region Claims Users

        /// <summary>
        /// Loads the claims users keyed by user name. Null only after an exception.
        /// </summary>
        internal static Dictionary<string, ClaimsUser> GetPurchasesClaimsUsers(string tableName)
        {
            // Empty, not null, when the table has no rows or OpenSQLConnection reports failure.
            Dictionary<string, ClaimsUser> users = new Dictionary<string, ClaimsUser>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // ID must hold integer text or the whole load returns
                                        // null. Each flag is true only for the exact text "1"
                                        // after trimming; "0", empty or any other value reads as
                                        // false.
                                        ClaimsUser user = new ClaimsUser
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            User_Name = reader["User_Name"].ToString().Trim(),
                                            Warranty = reader["Warranty"].ToString().Trim() == "1",
                                            Goodwill = reader["Goodwill"].ToString().Trim() == "1",
                                            Admin = reader["Admin"].ToString().Trim() == "1",
                                            Active = reader["Active"].ToString().Trim() == "1"
                                        };

                                        // Keyed by user name, case-sensitively; a repeated name
                                        // keeps the first row.
                                        if (!users.ContainsKey(user.User_Name))
                                            users.Add(user.User_Name, user);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPurchasesClaimsUsers Error:\n\n{0}", ex.Message));
                return null;
            }

            return users;
        }

        /// <summary>
        /// Writes the columns CreateClaimUser writes, by the user's ID.
        /// </summary>
        internal static bool UpdateClaimUser(string tableName, ClaimsUser user)
        {
            // Five separate UpdateTableField calls, one per column, each matched on the user's ID
            // as text. The &= operator still runs every call after a failed one, so a failed
            // Warranty write leaves the later columns written and the result false. Each write
            // stands alone, so a failure part way leaves the earlier columns changed.
            string key = user.ID.ToString();
            bool result = UpdateTableField(tableName, "User_Name", user.User_Name, "ID", key);
            result &= UpdateTableField(tableName, "Warranty", user.Warranty ? "1" : "0", "ID", key);
            result &= UpdateTableField(tableName, "Goodwill", user.Goodwill ? "1" : "0", "ID", key);
            result &= UpdateTableField(tableName, "Admin", user.Admin ? "1" : "0", "ID", key);
            result &= UpdateTableField(tableName, "Active", user.Active ? "1" : "0", "ID", key);
            return result;
        }

        #endregion

        #region FreightOperations

        /// <summary>
        /// Runs the fetch until it returns a result, waiting delayMs after each empty result or
        /// exception.
        /// </summary>
        internal static async Task<T> FetchUntilSuccessfulAsync<T>(Func<Task<T>> fetchFunc, string dataType, int delayMs)
        {
            // Loops with no attempt limit and no cancellation: a non-null result returns at once,
            // while a null result or any exception waits delayMs and tries again. Exceptions are
            // swallowed without a message, and a null result is logged only when
            // ShowConsoleMessages is set. For a non-nullable value type T, result != null is
            // always true, so the first call that does not throw returns.
            while (true)
            {
                try
                {
                    T result = await fetchFunc();
                    if (result != null)
                        return result;

                    if (ShowConsoleMessages) Console.WriteLine(string.Format("FetchUntilSuccessfulAsync: no {0} yet", dataType));
                    await Task.Delay(delayMs);
                }
                catch (Exception)
                {
                    await Task.Delay(delayMs);
                }
            }
        }

        #endregion

        #region Purchases Functions

        /// <summary>
        /// Create new Purchases.PurchasesDelivery by PurchaseID, with the columns
        /// GetDeliveryDataByPurchaseID reads. The MK delivery columns are written only when
        /// includeMKDelivery is true.
        /// </summary>
        /// <returns>
        /// String.Empty = Success
        /// Not null or empty = Error
        /// </returns>
        public static string CreatePurchasesDeliveryRow(PurchasesDeliveryExt DeliveryData, string tableName, bool includeMKDelivery)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    // An empty table name falls back to PurchasesDelivery; any other name is used
                    // as given.
                    if (tableName == String.Empty)
                        tableName = "PurchasesDelivery";

                    // The two statements differ only in the nine MK delivery columns, and the
                    // parameter block below binds the matching nine @MK parameters under the same
                    // flag; both have to follow includeMKDelivery, or the statement would name
                    // parameters that were never bound.
                    if (includeMKDelivery)
                        query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Date], [DeliveryName], [DeliveryAddress1], [DeliveryAddress2], [DeliveryCity], [DeliveryState], [DeliveryZip], [DeliveryCountry], [DeliveryContactName], [DeliveryContactPhone], [DeliveryNotes], [MKDeliveryName], [MKDeliveryAddress1], [MKDeliveryAddress2], [MKDeliveryCity], [MKDeliveryState], [MKDeliveryZip], [MKDeliveryCountry], [MKDeliveryContactName], [MKDeliveryContactPhone]) VALUES (@PurchaseID, @Date, @DeliveryName, @DeliveryAddress1, @DeliveryAddress2, @DeliveryCity, @DeliveryState, @DeliveryZip, @DeliveryCountry, @DeliveryContactName, @DeliveryContactPhone, @DeliveryNotes, @MKDeliveryName, @MKDeliveryAddress1, @MKDeliveryAddress2, @MKDeliveryCity, @MKDeliveryState, @MKDeliveryZip, @MKDeliveryCountry, @MKDeliveryContactName, @MKDeliveryContactPhone)", EscapeTableName(tableName));
                    else
                        query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Date], [DeliveryName], [DeliveryAddress1], [DeliveryAddress2], [DeliveryCity], [DeliveryState], [DeliveryZip], [DeliveryCountry], [DeliveryContactName], [DeliveryContactPhone], [DeliveryNotes]) VALUES (@PurchaseID, @Date, @DeliveryName, @DeliveryAddress1, @DeliveryAddress2, @DeliveryCity, @DeliveryState, @DeliveryZip, @DeliveryCountry, @DeliveryContactName, @DeliveryContactPhone, @DeliveryNotes)", EscapeTableName(tableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        // Values are bound exactly as they are held, with no Trim, unlike the part
                        // request insert below.
                        command.Parameters.AddWithValue("@PurchaseID", DeliveryData.PurchaseID);
                        command.Parameters.AddWithValue("@Date", DeliveryData.Date);
                        command.Parameters.AddWithValue("@DeliveryName", DeliveryData.DeliveryName);
                        command.Parameters.AddWithValue("@DeliveryAddress1", DeliveryData.DeliveryAddress1);
                        command.Parameters.AddWithValue("@DeliveryAddress2", DeliveryData.DeliveryAddress2);
                        command.Parameters.AddWithValue("@DeliveryCity", DeliveryData.DeliveryCity);
                        command.Parameters.AddWithValue("@DeliveryState", DeliveryData.DeliveryState);
                        command.Parameters.AddWithValue("@DeliveryZip", DeliveryData.DeliveryZip);
                        command.Parameters.AddWithValue("@DeliveryCountry", DeliveryData.DeliveryCountry);
                        command.Parameters.AddWithValue("@DeliveryContactName", DeliveryData.DeliveryContactName);
                        command.Parameters.AddWithValue("@DeliveryContactPhone", DeliveryData.DeliveryContactPhone);
                        command.Parameters.AddWithValue("@DeliveryNotes", DeliveryData.DeliveryNotes);

                        if (includeMKDelivery)
                        {
                            command.Parameters.AddWithValue("@MKDeliveryName", DeliveryData.MKDeliveryName);
                            command.Parameters.AddWithValue("@MKDeliveryAddress1", DeliveryData.MKDeliveryAddress1);
                            command.Parameters.AddWithValue("@MKDeliveryAddress2", DeliveryData.MKDeliveryAddress2);
                            command.Parameters.AddWithValue("@MKDeliveryCity", DeliveryData.MKDeliveryCity);
                            command.Parameters.AddWithValue("@MKDeliveryState", DeliveryData.MKDeliveryState);
                            command.Parameters.AddWithValue("@MKDeliveryZip", DeliveryData.MKDeliveryZip);
                            command.Parameters.AddWithValue("@MKDeliveryCountry", DeliveryData.MKDeliveryCountry);
                            command.Parameters.AddWithValue("@MKDeliveryContactName", DeliveryData.MKDeliveryContactName);
                            command.Parameters.AddWithValue("@MKDeliveryContactPhone", DeliveryData.MKDeliveryContactPhone);
                        }

                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreatePurchasesDeliveryRow Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Reads the Purchase Manager options from the row with ID 1. Null only after an
        /// exception.
        /// </summary>
        internal static PurchaseManagerOptions GetPurchaseManagerOptions(string tableName)
        {
            // Built before the try, so its defaults are what the caller gets when no row is read.
            PurchaseManagerOptions options = new PurchaseManagerOptions();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [ID] = @ID", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            // Only the row whose ID is 1 is read; the options are kept in that
                            // single row.
                            command.Parameters.AddWithValue("@ID", "1");

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                // Read at most once: when no row has ID 1 the options object keeps
                                // its defaults and is returned, not null.
                                if (reader != null && reader.Read())
                                {
                                    options.BOMFilename = reader["BOMFilename"].ToString().Trim();
                                    options.Start_Date = reader["Start_Date"].ToString().Trim();
                                    options.Start_Time = reader["Start_Time"].ToString().Trim();
                                    options.End_Date = reader["End_Date"].ToString().Trim();
                                    options.End_Time = reader["End_Time"].ToString().Trim();
                                    options.AffectedUsers = reader["AffectedUsers"].ToString().Trim();
                                    options.UserWhiteList = reader["UserWhiteList"].ToString().Trim();
                                    options.UserBlackList = reader["UserBlackList"].ToString().Trim();
                                    options.GraphicsMsgLine1 = reader["GraphicsMsgLine1"].ToString().Trim();
                                    options.GraphicsMsgLine2 = reader["GraphicsMsgLine2"].ToString().Trim();
                                    // ShowGraphicsMsg is true only for the exact text "1".
                                    options.ShowGraphicsMsg = reader["ShowGraphicsMsg"].ToString().Trim() == "1";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPurchaseManagerOptions Error:\n\n{0}", ex.Message));
                return null;
            }

            return options;
        }

        #endregion

        #region Freight Quote Functions

        /// <summary>
        /// Checks a freight quote number before it is applied to a purchase: "Invalid" when no
        /// quote of that number belongs to the company, "Applied" when it was applied already,
        /// "Expired" when an Active quote is more than 30 days old by the server clock, "Valid"
        /// for an Active quote. Any other status is "Invalid".
        /// </summary>
        internal static string ValidateFQNumber(string tableName, string FQNumber, string CompanyAbbrev)
        {
            // Starts as "Invalid", which is also what comes back when OpenSQLConnection fails, no
            // row matches or an exception is caught.
            string result = "Invalid";

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // Status and date are copied into locals so the reader and connection can
                    // close before the decision is made.
                    string status = string.Empty;
                    string date = string.Empty;
                    bool found = false;

                    using (sqlConnection)
                    {
                        // Both the number and the company abbreviation must match; the inputs are
                        // trimmed and null becomes an empty string.
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [FQNumber] = @FQNumber AND [CompanyAbbrev] = @CompanyAbbrev", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@FQNumber", FQNumber == null ? string.Empty : FQNumber.Trim());
                            command.Parameters.AddWithValue("@CompanyAbbrev", CompanyAbbrev == null ? string.Empty : CompanyAbbrev.Trim());

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                // Only the first matching row is examined; the status is
                                // upper-cased, so "applied", "Applied" and "APPLIED" compare
                                // alike.
                                if (reader != null && reader.Read())
                                {
                                    found = true;
                                    status = reader["FQStatus"].ToString().Trim().ToUpper();
                                    date = reader["Date"].ToString().Trim();
                                }
                            }
                        }
                    }

                    // The decision runs after the using block has disposed the connection.
                    if (found)
                    {
                        if (status == "APPLIED")
                            result = "Applied";
                        else if (status == "ACTIVE")
                        {
                            DateTime fqDate;
                            // The stored Date is parsed with en-US rules, month before day. The
                            // quote is Expired only when the date parses and date plus 30 days
                            // falls before the server time: a quote dated 31 days before the
                            // server time is Expired, one dated 29 days before is Valid. A date
                            // that fails to parse yields Valid.
                            if (DateTime.TryParse(date, System.Globalization.CultureInfo.GetCultureInfo("en-US"), System.Globalization.DateTimeStyles.None, out fqDate) && fqDate.AddDays(30) < GetSQLServerTime())
                                result = "Expired";
                            else
                                result = "Valid";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("ValidateFQNumber Error:\n\n{0}", ex.Message));
            }

            return result;
        }

        #endregion

        #region Part Request Functions

        /// <summary>
        /// Writes the header row of a part request into the table, with the columns GetPartRequests
        /// reads, under the given PRNumber. A non-empty status replaces the record's own. The child
        /// rows stay in the shared child tables, keyed by the PRNumber.
        /// </summary>
        internal static bool CreatePartRequestRecord(string PRNumber, string tableName, string status, DataStructures.PartRequestRecordExt prr)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Format("INSERT INTO [dbo].[{0}] ([PRNumber], [PQNumber], [Status], [ProjectName], [Date], [CompanyName], [CompanyAbbrev], [CompanyAccountNum], [ContactID], [StateTerritory], [ExistingPG], [YearOrdered], [SystemType], [ReqReason], [SalesResponsibleFirstName], [SalesResponsibleLastName], [Notes]) " +
                        "VALUES (@PRNumber, @PQNumber, @Status, @ProjectName, @Date, @CompanyName, @CompanyAbbrev, @CompanyAccountNum, @ContactID, @StateTerritory, @ExistingPG, @YearOrdered, @SystemType, @ReqReason, @SalesResponsibleFirstName, @SalesResponsibleLastName, @Notes)", EscapeTableName(tableName));

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        // A null PRNumber or a null text field on the record makes its Trim throw,
                        // which the catch logs and turns into false before anything is inserted.
                        cmd.Parameters.AddWithValue("@PRNumber", PRNumber.Trim());
                        cmd.Parameters.AddWithValue("@PQNumber", prr.PQNumber.Trim());
                        // A non-empty status argument overrides the record's own; an empty one
                        // keeps prr.Status, trimmed.
                        cmd.Parameters.AddWithValue("@Status", status != string.Empty ? status : prr.Status.Trim());
                        // ProjectName is stored trimmed and upper-cased, so the row does not keep
                        // the case the user typed.
                        cmd.Parameters.AddWithValue("@ProjectName", prr.ProjectName.ToUpper().Trim());
                        cmd.Parameters.AddWithValue("@Date", prr.Date.Trim());
                        cmd.Parameters.AddWithValue("@CompanyName", prr.CompanyName.Trim());
                        cmd.Parameters.AddWithValue("@CompanyAbbrev", prr.CompanyAbbrev.Trim());
                        cmd.Parameters.AddWithValue("@CompanyAccountNum", prr.CompanyAccountNum.Trim());
                        cmd.Parameters.AddWithValue("@ContactID", prr.ContactID.Trim());
                        cmd.Parameters.AddWithValue("@StateTerritory", prr.StateTerritory.Trim());
                        // The ExistingPG flag is stored as the text "1" or "0".
                        cmd.Parameters.AddWithValue("@ExistingPG", prr.ExistingPG ? "1" : "0");
                        cmd.Parameters.AddWithValue("@YearOrdered", prr.YearOrdered.Trim());
                        cmd.Parameters.AddWithValue("@SystemType", prr.SystemType.Trim());
                        cmd.Parameters.AddWithValue("@ReqReason", prr.ReqReason.Trim());
                        cmd.Parameters.AddWithValue("@SalesResponsibleFirstName", prr.SalesResponsibleFirstName.Trim());
                        cmd.Parameters.AddWithValue("@SalesResponsibleLastName", prr.SalesResponsibleLastName.Trim());
                        // Notes are bound untrimmed, keeping any leading and trailing whitespace.
                        cmd.Parameters.AddWithValue("@Notes", prr.Notes);
                        cmd.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreatePartRequestRecord Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Removes the header row of a part request from the table by its ID. With deleteData,
        /// its child rows go too (details, files, ship data, site data), and the freight quote
        /// row filed under its PRNumber and, when given, under ReferenceFQ.
        /// </summary>
        internal static bool DeletePartsRequest(string tableName, bool deleteData, string ReferenceFQ, DataStructures.PartRequestRecordExt prr)
        {
            // The header row is deleted first by its ID; if that fails nothing else is touched and
            // false is returned.
            if (!DeleteRowsWhere(tableName, "ID", prr.ID, "DeletePartsRequest"))
                return false;

            if (deleteData)
            {
                // The child tables and the freight quote table match on the trimmed PRNumber in
                // their [Key] column. Their results are not checked: once the header delete has
                // succeeded the method returns true even if a child delete failed.
                string key = prr.PRNumber.Trim();
                DeletePartRequestData("PartRequestDetails", key);
                DeletePartRequestData("PartRequestFiles", key);
                DeletePartRequestData("PartRequestShipData", key);
                DeletePartRequestData("PartRequestSiteData", key);
                DeletePartFQRecord(key);

                // The extra freight quote delete matches on the [FQNumber] column, unlike
                // DeletePartFQRecord above, which matches on [Key].
                if (ReferenceFQ != string.Empty)
                    DeleteRowsWhere(_FQTableName, "FQNumber", ReferenceFQ, "DeletePartsRequest");
            }

            return true;
        }

        #endregion

        #region Pending Approval Functions

        /// <summary>
        /// Accepts the final freight of a purchase waiting for freight approval: the final freight
        /// is copied to the freight estimate, the Est. Ship Date the caller set on the purchase is
        /// written, and with updateStatus the status goes from Pending Freight to Pending. The
        /// purchase date is not changed.
        /// </summary>
        internal static bool AcceptFinalFreightForPurchase(MainWindow mw, PurchasesExt purchase, bool updateStatus = true, string tableName = "Purchases")
        {
            try
            {
                string key = purchase.PurchaseID;

                // The in-memory purchase changes before any write, so after a failed write the
                // object and the row can differ; the caller learns of it only through the false
                // result.
                purchase.FreightEstimate = purchase.FreightFinal;
                // Each column is a separate UpdateTableField call keyed by PurchaseID; &= keeps
                // running the later writes after a failed one and folds every outcome into the
                // result. FreightEstimate is written as its ToString() text.
                bool result = UpdateTableField(tableName, "FreightEstimate", purchase.FreightEstimate.ToString(), "PurchaseID", key);
                result &= UpdateTableField(tableName, "ProjectEstShipDate", purchase.ProjectEstShipDate, "PurchaseID", key);

                if (updateStatus)
                {
                    // Status is set to Pending without checking its current value.
                    purchase.Status = "Pending";
                    result &= UpdateTableField(tableName, "Status", purchase.Status, "PurchaseID", key);
                }

                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("AcceptFinalFreightForPurchase Error:\n\n{0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Accepts a parts update and its freight: the purchase date, Est. Ship Date and totals the
        /// caller set on the purchase are written, a final freight (when there is one) is copied
        /// to the freight estimate, and with updateStatus the status goes to Pending, or On Hold
        /// when hold is true.
        /// </summary>
        internal static bool AcceptPartsUpdateAndFreight(MainWindow mw, PurchasesExt purchase, bool updateStatus, bool hold, string tableName)
        {
            try
            {
                string key = purchase.PurchaseID;

                // A zero FreightFinal means no final freight: with FreightFinal 0 and
                // FreightEstimate 125 the estimate stays 125 and 125 is written; with FreightFinal
                // 140 the estimate becomes 140 first.
                if (purchase.FreightFinal != 0)
                    purchase.FreightEstimate = purchase.FreightFinal;

                // Seven columns are written one call at a time, in this order; the totals are
                // written as the caller computed them, with no recalculation here.
                bool result = UpdateTableField(tableName, "Date", purchase.Date, "PurchaseID", key);
                result &= UpdateTableField(tableName, "ProjectEstShipDate", purchase.ProjectEstShipDate, "PurchaseID", key);
                result &= UpdateTableField(tableName, "FreightEstimate", purchase.FreightEstimate.ToString(), "PurchaseID", key);
                result &= UpdateTableField(tableName, "PartsTotal", purchase.PartsTotal.ToString(), "PurchaseID", key);
                result &= UpdateTableField(tableName, "PartsDPTotal", purchase.PartsDPTotal.ToString(), "PurchaseID", key);
                result &= UpdateTableField(tableName, "PurchaseTotal", purchase.PurchaseTotal.ToString(), "PurchaseID", key);
                result &= UpdateTableField(tableName, "PurchaseDPTotal", purchase.PurchaseDPTotal.ToString(), "PurchaseID", key);

                if (updateStatus)
                {
                    // hold picks On Hold over Pending; it has no effect when updateStatus is
                    // false.
                    purchase.Status = hold ? "On Hold" : "Pending";
                    result &= UpdateTableField(tableName, "Status", purchase.Status, "PurchaseID", key);
                }

                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("AcceptPartsUpdateAndFreight Error:\n\n{0}", ex.Message));
                return false;
            }
        }

        #endregion

        #region Purchase Vault

        /// <summary>
        /// Writes the first vault entry of a newly submitted purchase: its KCD file as the
        /// original (revision 0), checked in by the purchase's user at the server time, with the
        /// status "CHECKED-IN" that the dashboards look for. The other columns keep the
        /// PurchaseVault defaults.
        /// </summary>
        public static string CreateInitialPurchaseVaultEntry(PurchasesExt purchase)
        {
            try
            {
                // Revision 0 marks the original file. CheckInDate is the server time turned to
                // text by DateTime.ToString in the current culture. Notes, the check-out fields
                // and the UserDeletable and UserModifiable flags take the values a new
                // PurchaseVault starts with.
                SQLTables.PurchaseVault entry = new SQLTables.PurchaseVault
                {
                    PurchaseID = purchase.PurchaseID,
                    Filename = purchase.KCDFilename,
                    Revision = 0,
                    Status = "CHECKED-IN",
                    CheckInDate = GetSQLServerTime().ToString(),
                    CheckIn_User = purchase.PDUserName
                };

                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    // The vault table name comes from PDU.Instance.VaultTableName rather than a
                    // parameter, so every call writes to that one table.
                    string query = string.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Filename], [Revision], [Status], [Notes], [CheckInDate], [CheckIn_User], [CheckIn_Notes], [CheckOutDate], [CheckOut_User], [CheckOut_Notes], [UserDeletable], [UserModifiable]) " +
                        "VALUES (@PurchaseID, @Filename, @Revision, @Status, @Notes, @CheckInDate, @CheckIn_User, @CheckIn_Notes, @CheckOutDate, @CheckOut_User, @CheckOut_Notes, @UserDeletable, @UserModifiable)", EscapeTableName(PDU.Instance.VaultTableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@PurchaseID", entry.PurchaseID);
                        command.Parameters.AddWithValue("@Filename", entry.Filename);
                        command.Parameters.AddWithValue("@Revision", entry.Revision);
                        command.Parameters.AddWithValue("@Status", entry.Status);
                        command.Parameters.AddWithValue("@Notes", entry.Notes);
                        command.Parameters.AddWithValue("@CheckInDate", entry.CheckInDate);
                        command.Parameters.AddWithValue("@CheckIn_User", entry.CheckIn_User);
                        command.Parameters.AddWithValue("@CheckIn_Notes", entry.CheckIn_Notes);
                        command.Parameters.AddWithValue("@CheckOutDate", entry.CheckOutDate);
                        command.Parameters.AddWithValue("@CheckOut_User", entry.CheckOut_User);
                        command.Parameters.AddWithValue("@CheckOut_Notes", entry.CheckOut_Notes);
                        command.Parameters.AddWithValue("@UserDeletable", entry.UserDeletable);
                        command.Parameters.AddWithValue("@UserModifiable", entry.UserModifiable);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // Same contract as the other string-returning writes: String.Empty on success, an
                // error message otherwise. Because the entry is built inside the try, this also
                // covers a failure in GetSQLServerTime.
                return string.Format("CreateInitialPurchaseVaultEntry Error:\n\n{0}", e.Message);
            }

            return string.Empty;
        }

        #endregion
    }
}
