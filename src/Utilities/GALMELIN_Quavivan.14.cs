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
            int count = -1;

            try
            {
                using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
                {
                    if (OpenSQLConnection(cnn))
                    {
                        string query = string.Format("SELECT COUNT(*) FROM [dbo].[{0}]", tableName.Replace("]", "]]"));
                        using (SqlCommand command = new SqlCommand(query, cnn))
                        {
                            count = Convert.ToInt32(command.ExecuteScalar());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetRecordCount Error:\n\n{0}", ex.Message));
            }

            return count;
        }

        /// <summary>
        /// Returns every value of keyField that stands in more than one row of the table.
        /// </summary>
        public static List<string> GetDuplicateKeys(string tableName, string keyField)
        {
            List<string> duplicates = new List<string>();

            try
            {
                using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
                {
                    if (OpenSQLConnection(cnn))
                    {
                        string query = string.Format("SELECT [{1}] FROM [dbo].[{0}] GROUP BY [{1}] HAVING COUNT(*) > 1", tableName.Replace("]", "]]"), keyField.Replace("]", "]]"));
                        using (SqlCommand command = new SqlCommand(query, cnn))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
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
            List<string> parts = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", tableName);
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string partNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;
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
                return null;
            }

            return parts;
        }

        /// <summary>
        /// Returns every FQNumber stored in the table, for the uniqueness check of a new number.
        /// </summary>
        internal static List<string> GetFQNumbers(string tableName)
        {
            List<string> fqNumbers = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT [FQNumber] FROM [dbo].[{0}]", tableName);
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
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
                Console.WriteLine(string.Format("GetFQNumbers Error:\n\n{0}", ex.Message));
            }

            return fqNumbers;
        }

        #endregion

        #region Parts Functions

        /// <summary>
        /// Loads the parts table keyed by part number, each part with its kit sub-items. Inactive
        /// parts are included only when showInactive is true, with their key prefixed by "__" as
        /// in GetDisabledPartsFromDatabase. Internal-only parts are left out for users whose class
        /// is not QUAVIVAN. Null only after an exception; callers retry on null.
        /// </summary>
        internal static Dictionary<string, PartsTableExt> GetPartsFromDatabase(bool showInactive, string tableName)
        {
            Dictionary<string, List<PurchasesPartsDetailExt>> partsSubItemsDictionary = GetPartsSubItemsFromDatabase();
            while (partsSubItemsDictionary == null)
            {
                Utilities.ThreadDelay();
                partsSubItemsDictionary = GetPartsSubItemsFromDatabase();
            }

            Dictionary<string, PartsTableExt> partsDictionary = new Dictionary<string, PartsTableExt>();
            try
            {
                _InternalOnlyParts = GetInternalOnlyParts("InternalOnlyParts");
                if (_InternalOnlyParts == null) return null;

                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = showInactive ? string.Format("SELECT * FROM [dbo].[{0}]", tableName) : string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1'", tableName);
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string partNumber = reader["PartNumber"] != null ? reader["PartNumber"].ToString().Trim() : string.Empty;

                                        if (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" && _InternalOnlyParts.Contains(partNumber))
                                            continue;
                                        if (_InternalOnlyTest && _InternalOnlyParts.Contains(partNumber))
                                            continue;

                                        PartsTableExt part = new PartsTableExt();
                                        part.ID = reader["ID"].ToString().Trim();
                                        part.PartNumber = partNumber;
                                        part.Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty;
                                        part.Description = reader["Description"] != null ? reader["Description"].ToString().Trim() : string.Empty;
                                        part.LeadTimeDays = reader["LeadTimeDays"] != null ? Convert.ToInt32(reader["LeadTimeDays"].ToString().Trim()) : 28; // forcing all parts to have a default leadtime of 28 days
                                        part.Price = reader["Price"] != null ? Convert.ToDouble(reader["Price"].ToString().Trim()) : 0.0;
                                        part.Weight = reader["Weight"] != null ? Convert.ToDouble(reader["Weight"].ToString().Trim()) : 0.0;
                                        part.Discount = reader["Discount"] != null ? Convert.ToDouble(reader["Discount"].ToString().Trim()) : 0.0;
                                        part.MaxQty = reader["MaxQty"] != null && reader["MaxQty"].ToString().Trim() != string.Empty ? Convert.ToDouble(reader["MaxQty"].ToString().Trim()) : 0;
                                        part.Qty = reader["Qty"] != null ? Convert.ToDouble(reader["Qty"].ToString().Trim()) : 0;
                                        part.Material = reader["Material"] != null ? reader["Material"].ToString().Trim() : string.Empty;
                                        part.Category = reader["Category"] != null ? reader["Category"].ToString().Trim() : string.Empty;
                                        part.Manufacturer = reader["Manufacturer"] != null ? reader["Manufacturer"].ToString().Trim() : string.Empty;
                                        part.Selectable = reader["Selectable"] != null ? reader["Selectable"].ToString().Trim() : string.Empty;
                                        part.Thumbnail = reader["Thumbnail"] != null ? reader["Thumbnail"].ToString().Trim() : string.Empty;
                                        part.FullImage = reader["FullImage"] != null ? reader["FullImage"].ToString().Trim() : string.Empty;
                                        part.LeadTime = reader["LeadTime"] != null ? reader["LeadTime"].ToString().Trim() : string.Empty;
                                        double temp;
                                        if (reader["Surcharge"] != null)
                                        {
                                            double.TryParse(reader["Surcharge"].ToString().Trim(), out temp);
                                            part.Surcharge = temp;
                                        }
                                        else
                                            part.Surcharge = 0;

                                        part.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : string.Empty;
                                        if (partsSubItemsDictionary.ContainsKey(part.PartNumber))
                                            part.SubItemsExt = partsSubItemsDictionary[part.PartNumber];

                                        if (part.Active == "0")
                                            part.PartNumber = string.Format("__{0}", part.PartNumber);

                                        if (!partsDictionary.ContainsKey(part.PartNumber))
                                            partsDictionary.Add(part.PartNumber, part);
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPartsFromDatabase > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPartsFromDatabase > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPartsFromDatabase Error:\n\n{0}", ex.Message));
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
                                        lt.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        lt.Name = reader["Name"].ToString().Trim();
                                        lt.LeadTime = reader["LeadTime"].ToString().Trim();
                                        lt.Manufacturer = reader["Manufacturer"].ToString().Trim();
                                        lt.DateModified = reader["DateModified"].ToString().Trim();
                                        lt.ModifiedBy = reader["ModifiedBy"].ToString().Trim();
                                        int val;
                                        int.TryParse(lt.LeadTime, out val);
                                        lt.LeadTimeValue = val;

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

        #region PlayDesigner Pricing Functions

        /// <summary>
        /// Builds one pricing item from the current row of the reader.
        /// </summary>
        private static PlayDesignerPricingExt ReadPlayDesignerPricing(SqlDataReader reader)
        {
            PlayDesignerPricingExt item = new PlayDesignerPricingExt();
            double dval;
            int ival;

            item.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
            item.Part_Number = reader["Part_Number"].ToString().Trim();
            item.Name = reader["Name"].ToString().Trim();
            item.ItemCategory = reader["ItemCategory"].ToString().Trim();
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
            int.TryParse(reader["MinLeadTime"].ToString().Trim(), out ival);
            item.MinLeadTime = ival;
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
            Dictionary<string, PlayDesignerPricingExt> pricing = new Dictionary<string, PlayDesignerPricingExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", tableName);
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PlayDesignerPricingExt item = ReadPlayDesignerPricing(reader);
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
            PlayDesignerPricingExt item = null;

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [ID] = @ID", tableName);
                        using (SqlCommand sqlCommand = new SqlCommand(query, sqlConnection))
                        {
                            sqlCommand.Parameters.AddWithValue("@ID", ID ?? string.Empty);
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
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

        #endregion
    }
}
