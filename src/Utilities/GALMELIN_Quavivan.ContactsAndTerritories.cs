/*
 * Reads distributor contacts, distributor companies, territory assignments and a state lookup
 * table from SQL Server, and turns each row into the program's data objects with every text column
 * trimmed. Each method builds a new connection into the shared sqlConnection field, formats the
 * table name into the query text, binds any filter value as a parameter, runs the query only if
 * OpenSQLConnection returns true, and disposes the connection when reading ends. The territory
 * methods resolve each TerritoryKey through _US_States, a state lookup keyed by ID that they load
 * on first use. Exceptions are caught and written to the console. The contact and company lookups
 * then return null; the others return whatever they had built.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using PurchaseManager.DataStructures;
using System.Data;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        #region SQL

        #region TBL: DistributorContactList

        /// <summary>
        /// Looks up one contact by ID and returns a fully populated object. If several rows share
        /// the ID, each one overwrites the previous, so the last row read is returned. When no row
        /// matches, the caller gets the placeholder built below rather than null; null comes back
        /// only when an exception was caught.
        /// </summary>
        public static DistributorContactExt GetDistributorContactByID(string tableName, string ID)
        {
            // Placeholder returned when no row matches. First name and email are set to empty
            // strings so callers can read them without a null check, while every other property
            // keeps its default value.
            DistributorContactExt contact = new DistributorContactExt()
            {
                Contact_First_Name = "",
                Contact_Email = ""
            };

            try
            {
                // Each call replaces the class-level sqlConnection field with a new connection,
                // and the state checks after the try block read that same field.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // The table name is written into the query text, while the ID value goes through
                // the @ID parameter.
                string queryString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [ID] = @ID",
                    tableName);

                // The query runs only when OpenSQLConnection returns true; otherwise the
                // placeholder is returned untouched.
                if (OpenSQLConnection(sqlConnection))
                {
                    // Disposing the connection at the end of this block closes it, which is why
                    // the state check after the try block normally logs Connection Closed.
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            // A null ID is sent as an empty string, because a parameter whose
                            // value is null counts as not supplied and the command would fail.
                            command.Parameters.AddWithValue("@ID", ID ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // A SQL NULL arrives as DBNull.Value rather than null, so
                                        // each != null test takes its first branch and DBNull's
                                        // ToString supplies an empty string; NULL columns
                                        // therefore become empty strings. A column name absent
                                        // from the result set throws, and the catch turns that
                                        // into a null return.
                                        DistributorContactExt newContact = new DistributorContactExt()
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Contact_First_Name = reader["Contact_First_Name"] != null ? reader["Contact_First_Name"].ToString().Trim() : string.Empty,
                                            Contact_Last_Name = reader["Contact_Last_Name"] != null ? reader["Contact_Last_Name"].ToString().Trim() : string.Empty,
                                            Company_Name = reader["Company_Name"] != null ? reader["Company_Name"].ToString().Trim() : string.Empty,
                                            Company_ID = reader["Company_ID"] != null ? reader["Company_ID"].ToString().Trim() : string.Empty,
                                            Contact_Address = reader["Contact_Address"] != null ? reader["Contact_Address"].ToString().Trim() : string.Empty,
                                            Contact_City = reader["Contact_City"] != null ? reader["Contact_City"].ToString().Trim() : string.Empty,
                                            Contact_State = reader["Contact_State"] != null ? reader["Contact_State"].ToString().Trim() : string.Empty,
                                            Contact_Zip = reader["Contact_Zip"] != null ? reader["Contact_Zip"].ToString().Trim() : string.Empty,
                                            Contact_Country = reader["Contact_Country"] != null ? reader["Contact_Country"].ToString().Trim() : string.Empty,
                                            Territory = reader["Territory"] != null ? reader["Territory"].ToString().Trim() : string.Empty,
                                            Contact_Notes = reader["Contact_Notes"] != null ? reader["Contact_Notes"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Address = reader["Contact_MailTo_Address"] != null ? reader["Contact_MailTo_Address"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_City = reader["Contact_MailTo_City"] != null ? reader["Contact_MailTo_City"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_State = reader["Contact_MailTo_State"] != null ? reader["Contact_MailTo_State"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Zip = reader["Contact_MailTo_Zip"] != null ? reader["Contact_MailTo_Zip"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Country = reader["Contact_MailTo_Country"] != null ? reader["Contact_MailTo_Country"].ToString().Trim() : string.Empty,
                                            Contact_Phone = reader["Contact_Phone"] != null ? reader["Contact_Phone"].ToString().Trim() : string.Empty,
                                            Contact_Fax = reader["Contact_Fax"] != null ? reader["Contact_Fax"].ToString().Trim() : string.Empty,
                                            Contact_Cell = reader["Contact_Cell"] != null ? reader["Contact_Cell"].ToString().Trim() : string.Empty,
                                            Contact_Email = reader["Contact_Email"] != null ? reader["Contact_Email"].ToString().Trim() : string.Empty,
                                            Contact_Position = reader["Contact_Position"] != null ? reader["Contact_Position"].ToString().Trim() : string.Empty,
                                            Department = reader["Department"] != null ? reader["Department"].ToString().Trim() : string.Empty,
                                            AuthCode = reader["AuthCode"] != null ? reader["AuthCode"].ToString().Trim() : string.Empty,
                                            Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : string.Empty
                                        };

                                        // Runs for every row, so with duplicate IDs the last row
                                        // read wins.
                                        contact = newContact;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any caught failure, including a column name the table lacks, the caller gets
                // null instead of the placeholder.
                Console.WriteLine(string.Format("GetDistributorContactByID Error:\n\n{0}", ex.Message));
                return null;
            }

            // This runs after the try block, so it is skipped when an exception returns null. Once
            // the using block has disposed the connection, the state is normally Closed.
            if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorContactByID > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorContactByID > Connection Open"));

            return contact;
        }

        /// <summary>
        /// Returns every row of the table as a contact with all fields filled, in the order the
        /// reader delivers them, or null if an exception is caught. An empty table, or
        /// OpenSQLConnection returning false, yields an empty list rather than null.
        /// </summary>
        public static List<DistributorContactExt> GetDistributorContactsList(string tableName)
        {
            List<DistributorContactExt> contacts = new List<DistributorContactExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // There is no WHERE clause, so inactive contacts are included, unlike in
                // GetDistributorContactsListByCompany.
                string queryString = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Uses the same mapping as GetDistributorContactByID: NULL
                                        // columns come out as empty strings, and a column the
                                        // table lacks throws and makes the method return null.
                                        DistributorContactExt newContact = new DistributorContactExt()
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Contact_First_Name = reader["Contact_First_Name"] != null ? reader["Contact_First_Name"].ToString().Trim() : string.Empty,
                                            Contact_Last_Name = reader["Contact_Last_Name"] != null ? reader["Contact_Last_Name"].ToString().Trim() : string.Empty,
                                            Company_Name = reader["Company_Name"] != null ? reader["Company_Name"].ToString().Trim() : string.Empty,
                                            Company_ID = reader["Company_ID"] != null ? reader["Company_ID"].ToString().Trim() : string.Empty,
                                            Contact_Address = reader["Contact_Address"] != null ? reader["Contact_Address"].ToString().Trim() : string.Empty,
                                            Contact_City = reader["Contact_City"] != null ? reader["Contact_City"].ToString().Trim() : string.Empty,
                                            Contact_State = reader["Contact_State"] != null ? reader["Contact_State"].ToString().Trim() : string.Empty,
                                            Contact_Zip = reader["Contact_Zip"] != null ? reader["Contact_Zip"].ToString().Trim() : string.Empty,
                                            Contact_Country = reader["Contact_Country"] != null ? reader["Contact_Country"].ToString().Trim() : string.Empty,
                                            Territory = reader["Territory"] != null ? reader["Territory"].ToString().Trim() : string.Empty,
                                            Contact_Notes = reader["Contact_Notes"] != null ? reader["Contact_Notes"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Address = reader["Contact_MailTo_Address"] != null ? reader["Contact_MailTo_Address"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_City = reader["Contact_MailTo_City"] != null ? reader["Contact_MailTo_City"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_State = reader["Contact_MailTo_State"] != null ? reader["Contact_MailTo_State"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Zip = reader["Contact_MailTo_Zip"] != null ? reader["Contact_MailTo_Zip"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Country = reader["Contact_MailTo_Country"] != null ? reader["Contact_MailTo_Country"].ToString().Trim() : string.Empty,
                                            Contact_Phone = reader["Contact_Phone"] != null ? reader["Contact_Phone"].ToString().Trim() : string.Empty,
                                            Contact_Fax = reader["Contact_Fax"] != null ? reader["Contact_Fax"].ToString().Trim() : string.Empty,
                                            Contact_Cell = reader["Contact_Cell"] != null ? reader["Contact_Cell"].ToString().Trim() : string.Empty,
                                            Contact_Email = reader["Contact_Email"] != null ? reader["Contact_Email"].ToString().Trim() : string.Empty,
                                            Contact_Position = reader["Contact_Position"] != null ? reader["Contact_Position"].ToString().Trim() : string.Empty,
                                            Department = reader["Department"] != null ? reader["Department"].ToString().Trim() : string.Empty,
                                            AuthCode = reader["AuthCode"] != null ? reader["AuthCode"].ToString().Trim() : string.Empty,
                                            Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : string.Empty
                                        };

                                        // Rows are not de-duplicated; two rows with the same ID
                                        // produce two entries.
                                        contacts.Add(newContact);
                                    }
                                }
                            }
                        }
                    }
                }

                // Here the connection state is logged inside the try block, so a caught exception
                // skips it.
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorContactsList > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorContactsList > Connection Open"));
            }
            catch (Exception ex)
            {
                // Returning null discards any contacts already added, so callers must check for
                // null separately from an empty list.
                Console.WriteLine(string.Format("GetDistributorContactsList Error:\n\n{0}", ex.Message));
                return null;
            }


            return contacts;
        }

        /// <summary>
        /// Returns the active contacts whose Company_Name equals companyName, or null if an
        /// exception is caught. Only six properties are filled; the rest keep their defaults.
        /// </summary>
        public static List<DistributorContactExt> GetDistributorContactsListByCompany(string tableName, string companyName)
        {
            List<DistributorContactExt> contacts = new List<DistributorContactExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // Active is compared with the text '1', so rows holding any other value, NULL
                // included, are left out.
                string queryString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Company_Name] = @CompanyName AND [Active]='1'",
                    tableName);

                // If OpenSQLConnection returns false, the empty list is returned, not null.
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            // A null companyName is sent as an empty string so the parameter
                            // always has a value; it then matches only rows whose Company_Name
                            // compares equal to an empty string.
                            command.Parameters.AddWithValue("@CompanyName", companyName ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Only ID, first and last name, company name, email and
                                        // Active are read. Address, phone, territory and the other
                                        // fields stay at their defaults, so callers that need them
                                        // must use the other contact methods.
                                        DistributorContactExt newContact = new DistributorContactExt()
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Contact_First_Name = reader["Contact_First_Name"] != null ? reader["Contact_First_Name"].ToString().Trim() : string.Empty,
                                            Contact_Last_Name = reader["Contact_Last_Name"] != null ? reader["Contact_Last_Name"].ToString().Trim() : string.Empty,
                                            Company_Name = reader["Company_Name"] != null ? reader["Company_Name"].ToString().Trim() : string.Empty,
                                            Contact_Email = reader["Contact_Email"] != null ? reader["Contact_Email"].ToString().Trim() : string.Empty,
                                            Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : string.Empty
                                        };

                                        contacts.Add(newContact);
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorContactsListByCompany > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorContactsListByCompany > Connection Open"));
            }
            catch (Exception ex)
            {
                // As in the other contact queries, a caught exception returns null rather than a
                // partial list.
                Console.WriteLine(string.Format("GetDistributorContactsListByCompany Error:\n\n{0}", ex.Message));
                return null;
            }


            return contacts;
        }
        #endregion

        #region TBL: DistributorCompanyList

        /// <summary>
        /// Finds the company whose Company_Name_Abbrev equals the upper-cased abbreviation and
        /// builds it from the first matching row. When no row matches or an exception is caught,
        /// the result is null. Unlike the contact lookup there is no placeholder object, so callers
        /// must handle null.
        /// </summary>
        public static DistributorCompanyExt GetDistributorCompanyFromAbbrev(string tableName, string abbrev)
        {
            // This variable is never assigned below. A found company is returned straight from the
            // read loop, so reaching the final return means null.
            DistributorCompanyExt company = null;

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // The abbreviation is passed as a parameter; only the table name is formatted into
                // the text.
                string queryString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Company_Name_Abbrev] = @Abbrev",
                    tableName);
                // Upper-casing uses the current culture, so 'abc' is sent as 'ABC'. A null abbrev
                // throws here, inside the try, and the method returns null through the catch.
                string abbrevUpper = abbrev.ToUpper();

                // If OpenSQLConnection returns false, the query is skipped and null is returned.
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@Abbrev", abbrevUpper);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                         // Text columns are read without a null test. A NULL value
                                         // becomes an empty string through DBNull's ToString, and
                                         // a missing column throws into the catch.
                                         string ID = reader["ID"].ToString().Trim();
                                         string AccountNum = reader["AccountNum"].ToString().Trim();
                                         string Company_Name = reader["Company_Name"].ToString().Trim();
                                         string Company_Name_Abbrev = reader["Company_Name_Abbrev"].ToString().Trim();
                                         string Company_Address = reader["Company_Address"].ToString().Trim();
                                         string Company_Address_Line2 = reader["Company_Address_Line2"].ToString().Trim();
                                         string Company_City = reader["Company_City"].ToString().Trim();
                                         string Company_State = reader["Company_State"].ToString().Trim();
                                         string Company_Zip = reader["Company_Zip"].ToString().Trim();
                                         string Company_Country = reader["Company_Country"].ToString().Trim();
                                         string Company_Territories = reader["Company_Territories"].ToString().Trim();
                                         string Company_Territories_Exclusive = reader["Company_Territories_Exclusive"].ToString().Trim();
                                         string Company_Territories_Notes = reader["Company_Territories_Notes"].ToString().Trim();
                                         string Company_Notes = reader["Company_Notes"].ToString().Trim();
                                         string Company_TollFree = reader["Company_TollFree"].ToString().Trim();
                                         string Company_Phone = reader["Company_Phone"].ToString().Trim();
                                         string Company_Fax = reader["Company_Fax"].ToString().Trim();
                                         string Company_Email = reader["Company_Email"].ToString().Trim();
                                         string Company_Website = reader["Company_Website"].ToString().Trim();
                                         string Company_Logo_Filename = reader["Company_Logo_Filename"].ToString().Trim();
                                         string Company_User_Name = reader["Company_User_Name"].ToString().Trim();
                                         string Company_Foreign = reader["Company_Foreign"].ToString().Trim();
                                         string Company_Main_Contact = reader["Company_Main_Contact"].ToString().Trim();
                                         string Company_Counties_Exclusive = reader["Company_Counties_Exclusive"].ToString().Trim();
                                         string Company_Counties_NonExclusive = reader["Company_Counties_NonExclusive"].ToString().Trim();
                                         string Company_MailTo_Address = reader["Company_MailTo_Address"].ToString().Trim();
                                         string Company_MailTo_Address_Line2 = reader["Company_MailTo_Address_Line2"].ToString().Trim();
                                         string Company_MailTo_City = reader["Company_MailTo_City"].ToString().Trim();
                                         string Company_MailTo_State = reader["Company_MailTo_State"].ToString().Trim();
                                         string Company_MailTo_Zip = reader["Company_MailTo_Zip"].ToString().Trim();
                                         string Company_MailTo_Country = reader["Company_MailTo_Country"].ToString().Trim();
                                         string Company_FreightTo_First_Name = reader["Company_FreightTo_First_Name"].ToString().Trim();
                                         string Company_FreightTo_Last_Name = reader["Company_FreightTo_Last_Name"].ToString().Trim();
                                         string Company_FreightTo_Phone = reader["Company_FreightTo_Phone"].ToString().Trim();
                                         string Company_FreightTo_Location_Name = reader["Company_FreightTo_Location_Name"].ToString().Trim();
                                         string Company_FreightTo_Address = reader["Company_FreightTo_Address"].ToString().Trim();
                                         string Company_FreightTo_Address2 = reader["Company_FreightTo_Address2"].ToString().Trim();
                                         string Company_FreightTo_City = reader["Company_FreightTo_City"].ToString().Trim();
                                         string Company_FreightTo_State = reader["Company_FreightTo_State"].ToString().Trim();
                                         string Company_FreightTo_Zip = reader["Company_FreightTo_Zip"].ToString().Trim();
                                         // Both discount factors default to 1.0 when the column is
                                         // NULL. Otherwise the trimmed text is parsed with the
                                         // current culture's number format, so for example '0.85'
                                         // becomes 0.85. Text that will not parse throws, and the
                                         // method then returns null.
                                         double DiscountAdjustment = reader["DiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(reader["DiscountAdjustment"].ToString().Trim()) : 1.0;
                                         double SFDiscountAdjustment = reader["SFDiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(reader["SFDiscountAdjustment"].ToString().Trim()) : 1.0;
                                         // PriceAdjustment starts at 1.0 and is replaced only by
                                         // non-empty text. A NULL column gives DBNull, whose
                                         // ToString is empty, so the 1.0 stands; '1.10' becomes
                                         // 1.1.
                                         double PriceAdjustment = 1.0;
                                         string priceadj_str = reader["PriceAdjustment"] != null ? reader["PriceAdjustment"].ToString().Trim() : "1";
                                         if (priceadj_str != string.Empty) PriceAdjustment = Convert.ToDouble(reader["PriceAdjustment"].ToString().Trim());
                                         string Active = reader["Active"].ToString().Trim();

                                        

                                        // Return item 
                                        DistributorCompanyExt newcomp_item = new DistributorCompanyExt()
                                        {
                                            ID = ID,
                                            AccountNum = AccountNum,
                                            Company_Name = Company_Name,
                                            Company_Name_Abbrev = Company_Name_Abbrev,
                                            Company_Address = Company_Address,
                                            Company_Address_Line2 = Company_Address_Line2,
                                            Company_City = Company_City,
                                            Company_State = Company_State,
                                            Company_Zip = Company_Zip,
                                            Company_Country = Company_Country,
                                            Company_Territories = Company_Territories,
                                            Company_Territories_Exclusive = Company_Territories_Exclusive,
                                            Company_Territories_Notes = Company_Territories_Notes,
                                            Company_Notes = Company_Notes,
                                            Company_TollFree = Company_TollFree,
                                            Company_Phone = Company_Phone,
                                            Company_Fax = Company_Fax,
                                            Company_Email = Company_Email,
                                            Company_Website = Company_Website,
                                            Company_Logo_Filename = Company_Logo_Filename,
                                            Company_User_Name = Company_User_Name,
                                            Company_Foreign = Company_Foreign,
                                            Company_Main_Contact = Company_Main_Contact,
                                            Company_Counties_Exclusive = Company_Counties_Exclusive,
                                            Company_Counties_NonExclusive = Company_Counties_NonExclusive,
                                            Company_MailTo_Address = Company_MailTo_Address,
                                            Company_MailTo_Address_Line2 = Company_MailTo_Address_Line2,
                                            Company_MailTo_City = Company_MailTo_City,
                                            Company_MailTo_State = Company_MailTo_State,
                                            Company_MailTo_Zip = Company_MailTo_Zip,
                                            Company_MailTo_Country = Company_MailTo_Country,
                                            Display_FreightTo = reader["Display_FreightTo"].ToString().Trim(),
                                            Company_FreightTo_Address = Company_FreightTo_Address,
                                            Company_FreightTo_City = Company_FreightTo_City,
                                            Company_FreightTo_State = Company_FreightTo_State,
                                            Company_FreightTo_Zip = Company_FreightTo_Zip,
                                            Company_FreightTo_First_Name = Company_FreightTo_First_Name,
                                            Company_FreightTo_Last_Name = Company_FreightTo_Last_Name,
                                            Company_FreightTo_Phone = Company_FreightTo_Phone,
                                            Company_FreightTo_Location_Name = Company_FreightTo_Location_Name,
                                            Company_FreightTo_Address2 = Company_FreightTo_Address2,
                                            PriceAdjustment = PriceAdjustment,
                                            DiscountAdjustment = DiscountAdjustment,
                                            SFDiscountAdjustment = SFDiscountAdjustment,
                                            Active = Active
                                        };

                                        // The leadtime text is parsed leniently: TryParse leaves 0
                                        // on failure, and 0 is then turned into -1. So '14' gives
                                        // 14, while an empty, NULL or non-numeric value and a
                                        // literal '0' all give -1.
                                        int leadtime;
                                        int.TryParse(reader["QuavivanLeadtime"].ToString().Trim(), out leadtime);
                                        if (leadtime == 0) leadtime = -1;
                                        newcomp_item.QuavivanLeadtime = leadtime; 

                                        // Returning from inside the using blocks still disposes
                                        // the reader, command and connection, but it skips the
                                        // connection-state logging below. Only the first matching
                                        // row is used, so extra rows with the same abbreviation
                                        // are ignored.
                                        return newcomp_item;

                                    }
                                }
                            }
                        }
                    }
                }

                // This is reached only when no row matched, or when the query never ran because
                // OpenSQLConnection returned false.
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorCompanyFromAbbrev > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorCompanyFromAbbrev > Connection Open"));
            }
            catch (Exception ex)
            {
                // The error is only logged. company is still null, so the caller receives
                // null.
                Console.WriteLine(string.Format("GetDistributorCompanyFromAbbrev Error:\n\n{0}", ex.Message));
            }

          

            return company;
        }

        #endregion

        #region TBL: DistributorCompanyList/TerritoryStates

        /// <summary>
        /// Builds a comma-separated list of the state names assigned to an account, such as 'Ohio,
        /// Texas', by reading each row's TerritoryKey and resolving it through _US_States. Keys
        /// that the lookup does not contain are skipped, and repeated keys appear repeatedly. The
        /// account value '---' returns an empty string without touching the database.
        /// </summary>
        public static string GetDistributorTerritory(string tableName, string AccountNum)
        {
                // The state lookup, keyed by state ID, is loaded lazily. If it comes back empty,
                // every key misses below and the load is tried again on the next call. Loading it
                // here, before sqlConnection is reassigned below, means the loader's connection is
                // finished before this method creates its own.
                if (_US_States.Count == 0) _US_States = GetDistributorTerritoryStates("DistributorTerritoryStates");

                string territory = string.Empty;

                // '---' is treated as no account and gives an empty territory string.
                if (AccountNum == "---") return territory;

                try
                {
                    sqlConnection = new SqlConnection(_SQL_Connection_String);
                    string queryString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [AccountNum] = @AccountNum",
                        tableName);

                    if (OpenSQLConnection(sqlConnection))
                    {
                        using (sqlConnection)
                        {
                            using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                            {
                                // A null AccountNum is sent as an empty string; only the exact
                                // value '---' skips the query.
                                command.Parameters.AddWithValue("@AccountNum", AccountNum ?? string.Empty);

                                using (SqlDataReader reader = command.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        while (reader.Read())
                                        {
                                            string TerritoryKey = reader["TerritoryKey"].ToString().Trim();

                                            // TerritoryKey must match a state ID exactly, case
                                            // included after trimming. No match gives an empty
                                            // name, and that row is dropped.
                                            string stateName = _US_States.ContainsKey(TerritoryKey) ? _US_States[TerritoryKey].State : string.Empty;

                                            if (stateName != string.Empty)
                                            {
                                                // Each name is followed by ', ', so after rows
                                                // resolving to Ohio and Texas the text is 'Ohio,
                                                // Texas, ' until the trim below.
                                                territory += string.Format("{0}, ", stateName);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorTerritory > Connection Closed"));
                    else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorTerritory > Connection Open"));

                    // Removes the final separator, so 'Ohio, Texas, ' becomes 'Ohio, Texas'. The
                    // length test keeps Substring from a negative start on an empty string.
                    // Because this sits inside the try, an exception during reading skips it, and
                    // any partial text keeps its trailing separator.
                    if (territory.Length > 2 &&
                        territory.Substring(territory.Length - 2, 2) == ", ")
                        territory = territory.Substring(0, territory.Length - 2);
                }
                catch (Exception ex)
                {
                    // The error is only logged; the caller receives whatever text was built,
                    // possibly empty.
                    Console.WriteLine(string.Format("GetDistributorTerritory Error:\n\n{0}", ex.Message));
                }

                return territory;
            
        }

        /// <summary>
        /// Returns the territories of an account as a dictionary keyed by resolved state name, each
        /// entry holding the row's IDs, company and territory key. Like GetDistributorTerritory, it
        /// loads the state lookup on first use, returns at once for '---' and drops keys the lookup
        /// lacks. On error, the entries read so far are returned.
        /// </summary>
        public static Dictionary<string, TerritoryType> GetDistributorTerritoryList(string tableName, string AccountNum)
        {
            
            // This is the same lazy load as in GetDistributorTerritory. Both methods share
            // _US_States, so whichever runs first fills it for the other.
            if (_US_States.Count == 0) _US_States = GetDistributorTerritoryStates("DistributorTerritoryStates");

            Dictionary<string, TerritoryType> territories = new Dictionary<string, TerritoryType>();

            if (AccountNum == "---") return territories;

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                string queryString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [AccountNum] = @AccountNum",
                    tableName);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@AccountNum", AccountNum ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string TerritoryKey = reader["TerritoryKey"].ToString().Trim();

                                        string stateName = _US_States.ContainsKey(TerritoryKey) ? _US_States[TerritoryKey].State : string.Empty;

                                        // Entries are keyed by state name, so when two rows
                                        // resolve to the same state only the first is kept.
                                        // GetDistributorTerritory, by contrast, repeats the name.
                                        if (stateName != string.Empty && !territories.ContainsKey(stateName))
                                        {
                                            // TerritoryName holds the resolved state name rather
                                            // than a column of this table; the other fields are
                                            // copied from the row as trimmed text.
                                            TerritoryType newstate_item = new TerritoryType()
                                            {
                                                ID = reader["ID"].ToString().Trim(),
                                                DistKey = reader["DistKey"].ToString().Trim(),
                                                AccountNum = reader["AccountNum"].ToString().Trim(),
                                                Company_Name = reader["Company_Name"].ToString().Trim(),
                                                TerritoryKey = reader["TerritoryKey"].ToString().Trim(),
                                                TerritoryName = stateName
                                            };

                                            territories.Add(stateName, newstate_item);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorTerritoryList > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorTerritoryList > Connection Open"));
            }
            catch (Exception ex)
            {
                // The dictionary is not cleared, so a failure mid-read still returns the entries
                // already added.
                Console.WriteLine(string.Format("GetDistributorTerritoryList Error:\n\n{0}", ex.Message));
            }

            return territories;
        }

        /// <summary>
        /// Reads the whole state table into a dictionary keyed by the ID column. This is the form
        /// GetDistributorTerritory and GetDistributorTerritoryList use to resolve TerritoryKey
        /// values. The first row with a given ID wins. On error, the states read so far are
        /// returned, possibly none.
        /// </summary>
        public static Dictionary<string, StateType> GetDistributorTerritoryStates(string tableName)
        {
            Dictionary<string, StateType> states = new Dictionary<string, StateType>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                string queryString = string.Format("SELECT * FROM [dbo].[{0}]",
                    tableName);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        StateType newstate_item = new StateType()
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            State = reader["State"].ToString().Trim(),
                                            Abbrev = reader["Abbrev"].ToString().Trim()
                                        };

                                        // A duplicate ID would make Add throw and end the read
                                        // early through the catch, so this check keeps the first
                                        // row and carries on.
                                        if (!states.ContainsKey(newstate_item.ID))
                                            states.Add(newstate_item.ID, newstate_item);

                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorTerritoryStates > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorTerritoryStates > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetDistributorTerritoryStates Error:\n\n{0}", ex.Message));
            }

            return states;
        }

        /// <summary>
        /// Reads the same kind of table as GetDistributorTerritoryStates but keys each entry by
        /// state name instead of ID, for lookups that start from a name. The first row for a given
        /// name is kept.
        /// </summary>
        public static Dictionary<string, StateType> GetDistributorTerritoryStatesDict(string tableName)
        {
            Dictionary<string, StateType> states = new Dictionary<string, StateType>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                string queryString = string.Format("SELECT * FROM [dbo].[{0}]",
                    tableName);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        StateType newstate_item = new StateType()
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            State = reader["State"].ToString().Trim(),
                                            Abbrev = reader["Abbrev"].ToString().Trim()
                                        };

                                        // Entries are keyed by State, so two IDs sharing a name
                                        // keep only the first row read. The comparison is
                                        // case-sensitive, so 'ohio' and 'Ohio' would be separate
                                        // keys.
                                        if (!states.ContainsKey(newstate_item.State))
                                            states.Add(newstate_item.State, newstate_item);

                                    }
                                }
                            }
                        }
                    }
                }

                // Unlike the other methods here, the connection state is logged only when
                // ShowConsoleMessages is set; errors below are logged regardless.
                if (ShowConsoleMessages)
                {
                    if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorTerritoryStatesDict > Connection Closed"));
                    else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorTerritoryStatesDict > Connection Open"));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetDistributorTerritoryStatesDict Error:\n\n{0}", ex.Message));
            }

            return states;
        }

        #endregion

        /// <summary>
        /// Returns the AccountNum of the row whose Company_Name matches, or an empty string when
        /// none matches or an error is caught. The company name comes first and the table name
        /// second, the reverse of the other methods here.
        /// </summary>
        public static string GetAccountNumForCompanyName(string companyname, string tableName)
        {
            string retval = string.Empty;

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                string queryString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Company_Name]=@CompanyName",
                    tableName);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            // A null companyname is sent as an empty string so the parameter
                            // always has a value.
                            command.Parameters.AddWithValue("@CompanyName", companyname ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Each matching row overwrites retval, so when several
                                        // rows share the company name, the last one read decides
                                        // the result.
                                        retval = reader["AccountNum"].ToString().Trim();
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetAccountNumForCompanyName > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetAccountNumForCompanyName > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetAccountNumForCompanyName Error:\n\n{0}", ex.Message));
            }

            // The same empty string is returned for no match, for OpenSQLConnection returning
            // false and for a caught exception.
            return retval;
        }

        #endregion

        
  }
}
