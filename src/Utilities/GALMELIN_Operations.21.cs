using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        private static Dictionary<string, List<SQLTables.Revisions>> PurchaseRevisions { get => _PurchaseRevisions; set => _PurchaseRevisions = value; }

        #region List Functions

        /// <summary>
        /// Returns the [Filename] values stored for one purchase, in reader order. An empty list
        /// means none; null means the read failed, and callers retry on null.
        /// </summary>
        internal static List<string> GetFilenamesListForPurchase(string tableName, string PurchaseID)
        {
            List<string> list = new List<string>();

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
            try
            {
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
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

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
            return DeletePartRequestData(_FQTableName, Key);
        }

        /// <summary>
        /// Removes the child rows of one freight quote from the given table by their [Key]
        /// (the FRNumber).
        /// </summary>
        private static bool DeleteFreightQuotesData(string tableName, string FRNumber)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Format("DELETE FROM [dbo].[{0}] WHERE [Key] = @Key", EscapeTableName(tableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@Key", FRNumber == null ? string.Empty : FRNumber.Trim());
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("DeleteFreightQuotesData Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns one PurchasesPartsExt per line item stored for the freight quote, in reader
        /// order. Price maps to MSRP and AdjPrice to TotalCost. Null only after a failure.
        /// </summary>
        internal static List<PurchasesPartsExt> GetFreightQuotesDetails(string tableName, string keyField, string Key)
        {
            List<PurchasesPartsExt> PartRecordsList = new List<PurchasesPartsExt>();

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
            List<DesignTabInformation> designTabs = new List<DesignTabInformation>();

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
                                        string imageString = reader["ImageString"].ToString();
                                        DTI.ByteArray = imageString != string.Empty ? Utilities.DecodeToBytes(imageString) : null;

                                        designTabs.Add(DTI);
                                    }
                                }
                            }
                        }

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
                                        DesignTabInformation DTI = designTabs.Find(dt => dt.StructureNumber == structureNum && dt.StructureName == structureName);
                                        if (DTI == null) continue;

                                        Component2D comp = new Component2D();
                                        comp.FileName = reader["Filename"].ToString().Trim();
                                        comp.PartNumber = reader["PartNumber"].ToString().Trim();
                                        comp.ComponentName = reader["ComponentName"].ToString().Trim();
                                        comp.Family = reader["Family"].ToString().Trim();
                                        comp.SystemType = reader["SystemType"].ToString().Trim();
                                        comp.Qty = Convert.ToInt32(reader["Qty"].ToString().Trim());
                                        comp.QtyOverride = Convert.ToInt32(reader["QtyOverride"].ToString().Trim());
                                        comp.DesignHeight = Convert.ToInt32(reader["DesignHeight"].ToString().Trim());
                                        PlayDesignerData.ActiveMountEnum activeMount;
                                        if (Enum.TryParse(reader["ActiveMount"].ToString().Trim(), out activeMount))
                                            comp.ActiveMount = activeMount;
                                        comp.Revision = reader["Revision"].ToString().Trim();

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
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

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
            Dictionary<string, List<PurchasesPartsDetailExt>> subItemsDictionary = new Dictionary<string, List<PurchasesPartsDetailExt>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string sql1 = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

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
                                        subitem.ParentPartNum = reader["Parent_PartNumber"] != null ? reader["Parent_PartNumber"].ToString().Trim() : string.Empty;
                                        subitem.PartNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
                                        subitem.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        subitem.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        subitem.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        subitem.Weight = reader["Weight"] != null ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0;
                                        subitem.Qty = reader["Qty"] != null ? Convert.ToInt32(reader["Qty"].ToString().Trim()) : 0;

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
    }
}
