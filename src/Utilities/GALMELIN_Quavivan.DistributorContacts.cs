/*
 * Reads distributor companies, serial numbers, delivery locations and contact records from SQL
 * Server tables and returns them as dictionaries or lists keyed by company name, contact ID or
 * location name. Each method follows the same steps: it stores a new SqlConnection in the shared
 * static sqlConnection field, opens it through OpenSQLConnection, runs one SELECT, maps each row
 * into an object, and lets a using block dispose the connection. Any exception is written to the
 * console and the method returns null. A failed open or an empty result still gives an empty
 * collection. Because the field is shared, the connection-state messages read whichever connection
 * the latest call stored there.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using SQLTables;
using PlayDesignerData;
using System.Windows;
using PurchaseManager.Utilities;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        /// <summary>
        /// Loads every active row of the named company table into RepCompanyData objects, keyed by
        /// trimmed company name. tableName is inserted into the SQL text inside brackets, not bound
        /// as a parameter, so it has to be an existing table name in dbo. The method returns null
        /// when anything throws. It returns an empty dictionary when no row matches or the
        /// connection does not open.
        /// </summary>
        public static Dictionary<string, RepCompanyData> GetDistributorData(string tableName)
        {
            // Created before the try, so a connection that never opens still leads to an empty,
            // non-null result instead of null.
            Dictionary<string, RepCompanyData> returnList = new Dictionary<string, RepCompanyData>();
            
            try
            {
                // Each call replaces the shared static field with a fresh connection; the state
                // check further down reads this same field, not a local.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // When the open fails, the query block is skipped and control falls through to the
                // logging and then the empty return.
                if (OpenSQLConnection(sqlConnection))
                {
                    // Disposing the shared connection here closes it at the end of the block, so
                    // by the time the state is logged it normally reports Closed.
                    using (sqlConnection)
                    {
                        // Only rows whose Active column equals 1 are read, so inactive companies
                        // never reach the dictionary.
                        string sqlString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active] = '1'", tableName);
                        using (SqlCommand cmd = new SqlCommand(sqlString, sqlConnection))
                        {
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // A SQL NULL comes back from the indexer as DBNull.Value,
                                        // not null, and DBNull.Value.ToString() is the empty
                                        // string, so NULL columns end up as empty strings. A
                                        // column name that the table lacks throws
                                        // IndexOutOfRangeException instead, which sends the whole
                                        // call to the catch and returns null.
                                        RepCompanyData object_from_query = new RepCompanyData
                                        {
                                            CompanyName = dataReader["Company_Name"] != null ? dataReader["Company_Name"].ToString().Trim() : string.Empty,
                                            CompanyAbbrev = dataReader["Company_Name_Abbrev"] != null ? dataReader["Company_Name_Abbrev"].ToString().Trim() : string.Empty,
                                            CompanyAddress = dataReader["Company_Address"] != null ? dataReader["Company_Address"].ToString().Trim() : string.Empty,
                                            CompanyCity = dataReader["Company_City"] != null ? dataReader["Company_City"].ToString().Trim() : string.Empty,
                                            CompanyState = dataReader["Company_State"] != null ? dataReader["Company_State"].ToString().Trim() : string.Empty,
                                            CompanyZip = dataReader["Company_Zip"] != null ? dataReader["Company_Zip"].ToString().Trim() : string.Empty,
                                            CompanyCountry = dataReader["Company_Country"] != null ? dataReader["Company_Country"].ToString().Trim() : string.Empty,
                                            CompanyLogo = dataReader["Company_Logo_Filename"] != null ? dataReader["Company_Logo_Filename"].ToString().Trim() : string.Empty
                                        };
                                        // Rows with a duplicate company name keep the first one
                                        // read, and later ones are dropped silently. The query has
                                        // no ORDER BY, so the server's row order decides which of
                                        // two rows sharing a name wins. The key is trimmed, so "A
                                        // " and "A" collide.
                                        if (!returnList.ContainsKey(object_from_query.CompanyName))
                                            returnList.Add(object_from_query.CompanyName, object_from_query);
                                    }
                                }
                            }
                        }
                    }
                }
                // Here the connection state is logged only when ShowConsoleMessages is set. The
                // delivery and contact methods further down log it unconditionally.
                if (ShowConsoleMessages)
                {
                    // States other than Closed and Open, such as Broken or Connecting, fall
                    // through both tests and print nothing.
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                        Console.WriteLine(string.Format("GetDistributorData > Connection Closed"));
                    else if (sqlConnection.State == System.Data.ConnectionState.Open)
                        Console.WriteLine(string.Format("GetDistributorData > Connection Open"));
                }
            }
            catch (Exception exSQL)
            {
                // Only the exception's Message is printed; the stack trace and any inner exception
                // are not shown.
                Console.WriteLine(string.Format("GetDistributorData Error:\n\n{0}", exSQL.Message));
                // Null is the only failure signal, so callers must test for null separately from
                // an empty dictionary, which means success with no rows.
                return null;
            }

            return returnList;
        }
        
        /// <summary>
        /// Maps each active company name to the text of its SerialNumber column. Unlike
        /// GetDistributorData, neither the name nor the serial is trimmed. A padded name in the
        /// table therefore gives a key here that differs from the trimmed key GetDistributorData
        /// builds for the same row.
        /// </summary>
        public static Dictionary<string, string> GetDistributorSerials(string tableName)
        {
            Dictionary<string, string> returnList = new Dictionary<string, string>();
            
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Rows come back sorted by company name, but rows that share a name have
                        // no defined order between them. When names repeat, the server still
                        // decides which serial survives.
                        string sqlString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active] = '1' ORDER BY [Company_Name]", tableName);
                        using (SqlCommand cmd = new SqlCommand(sqlString, sqlConnection))
                        {
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // A NULL Company_Name becomes "" through DBNull.ToString,
                                        // so all such rows share the empty key and only the first
                                        // keeps its serial.
                                        string companyname = dataReader["Company_Name"].ToString();
                                        if (!returnList.ContainsKey(companyname))
                                        {
                                            // A NULL SerialNumber is stored as the empty string in
                                            // the same way; a number-typed column is rendered with
                                            // its default ToString text.
                                            returnList.Add(companyname, dataReader["SerialNumber"].ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Gated by ShowConsoleMessages, the same way as in GetDistributorData.
                if (ShowConsoleMessages)
                {
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                        Console.WriteLine(string.Format("GetDistributorSerials > Connection Closed"));
                    else if (sqlConnection.State == System.Data.ConnectionState.Open)
                        Console.WriteLine(string.Format("GetDistributorSerials > Connection Open"));
                }
            }
            catch (Exception exSQL)
            {
                // Prints the message only; the partly filled dictionary is discarded.
                Console.WriteLine(string.Format("GetDistributorSerials Error:\n\n{0}", exSQL.Message));
                // Returning null here means a caller cannot tell which row or column caused the
                // failure.
                return null;
            }

            return returnList;
        }

        /// <summary>
        /// Loads the active delivery locations of one distributor, matched on its abbreviation,
        /// keyed by trimmed LocationName. A null distributor throws inside the try, so the method
        /// returns null. A null abbreviation is sent as the empty string, which matches only rows
        /// with an empty Company_Abbrev.
        /// </summary>
        public static Dictionary<string, DataStructures.PurchasesDeliveryExt> GetDistributorDeliveryLocations(string tableName, DataStructures.DistributorCompanyExt distributor)
        {
            Dictionary<string, DataStructures.PurchasesDeliveryExt> returnList = new Dictionary<string, DataStructures.PurchasesDeliveryExt>();
            
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The abbreviation is bound as a parameter; the table name is still
                        // spliced into the text and has to be a valid dbo table.
                        string sqlString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Company_Abbrev]=@CompanyAbbrev AND [Active]='1'", tableName);
                        using (SqlCommand cmd = new SqlCommand(sqlString, sqlConnection))
                        {
                            // A parameter whose Value is null counts as not supplied and makes the
                            // command fail, so the ?? turns a missing abbreviation into "".
                            cmd.Parameters.AddWithValue("@CompanyAbbrev", distributor.Company_Name_Abbrev ?? string.Empty);
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // These columns are read without null checks. A NULL
                                        // column still yields "" through DBNull.ToString, and each
                                        // value is trimmed before it is stored.
                                        DataStructures.PurchasesDeliveryExt object_from_query = new DataStructures.PurchasesDeliveryExt
                                        {
                                            ID = dataReader["ID"].ToString().Trim(),
                                            DeliveryName = dataReader["LocationName"].ToString().Trim(),
                                            DeliveryAddress1 = dataReader["Address_Line1"].ToString().Trim(),
                                            DeliveryAddress2 = dataReader["Address_Line2"].ToString().Trim(),
                                            DeliveryCity = dataReader["City"].ToString().Trim(),
                                            DeliveryState = dataReader["State"].ToString().Trim(),
                                            DeliveryZip = dataReader["Zip"].ToString().Trim(),
                                            DeliveryCountry = dataReader["Country"].ToString().Trim(),
                                            DeliveryContactName = dataReader["ContactName"].ToString().Trim(),
                                            DeliveryContactPhone = dataReader["ContactPhone"].ToString().Trim(),
                                        };
                                        // Two locations whose trimmed names are equal keep only
                                        // the first one read; the second is not reported.
                                        if (!returnList.ContainsKey(object_from_query.DeliveryName))
                                            returnList.Add(object_from_query.DeliveryName, object_from_query);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exSQL)
            {
                Console.WriteLine(string.Format("GetDistributorDeliveryLocations Error:\n\n{0}", exSQL.Message));
                return null;
            }

            // Logged unconditionally, after the try block. When an exception occurs this line is
            // never reached, because the catch has already returned null.
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
                Console.WriteLine(string.Format("GetDistributorDeliveryLocations > Connection Closed"));
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
                Console.WriteLine(string.Format("GetDistributorDeliveryLocations > Connection Open"));
            // Empty when the distributor has no active locations or the connection did not open.
            return returnList;
        }
        
        /// <summary>
        /// Reads the Sales and Admin flags of one contact from the fixed table
        /// DistributorContacts.Ext. It returns null when no row matches, when the open fails, or on
        /// any exception inside the try. A null result does not tell those cases apart.
        /// </summary>
        public static DataStructures.DistributorContactExt GetDistributorContactExt(string ContactID)
        {
            // Stays null unless at least one row is read.
            DataStructures.DistributorContactExt returnObj = null;

            // These two statements run before the try, unlike the other methods. An exception from
            // the connection constructor, such as one for a malformed connection string, goes to
            // the caller instead of becoming null.
            sqlConnection = new SqlConnection(_SQL_Connection_String);
            // The name is a literal formatted into the text. The dot sits inside the brackets, so
            // it names a single dbo table called DistributorContacts.Ext, not a schema and a
            // table.
            string _SQLstring = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Contact_ID] = @ContactID", "DistributorContacts.Ext");
            try
            {
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(_SQLstring, sqlConnection))
                        {
                            // A null ContactID is sent as "" so the command can execute, since a
                            // null parameter value counts as not supplied.
                            cmd.Parameters.AddWithValue("@ContactID", ContactID ?? string.Empty);
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    // If several rows share the Contact_ID, each one replaces the
                                    // previous object, so the last row read is the one returned.
                                    while (dataReader.Read())
                                    {
                                        // Contact_ID must hold an integer. Convert.ToInt32 throws
                                        // FormatException on other text, including the "" that a
                                        // NULL produces, and that ends the call with null. Sales
                                        // and Admin are true only for the value 1; NULL, 0 or 2
                                        // give false, and non-numeric text throws. Example: Sales
                                        // = 1 and Admin = NULL yield Sales true and Admin false.
                                        returnObj = new DataStructures.DistributorContactExt
                                        {
                                            ID = dataReader["ID"].ToString().Trim(),
                                            ContactID = Convert.ToInt32(dataReader["Contact_ID"].ToString().Trim()),
                                            Sales = dataReader["Sales"] != DBNull.Value ? (Convert.ToInt32(dataReader["Sales"].ToString().Trim()) == 1 ? true : false) : false,
                                            Admin = dataReader["Admin"] != DBNull.Value ? (Convert.ToInt32(dataReader["Admin"].ToString().Trim()) == 1 ? true : false) : false
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exSQL)
            {
                Console.WriteLine(string.Format("GetDistributorContactExt Error:\n\n{0}", exSQL.Message));
                return null;
            }
            // Null also when no row matched, the same as the error case.
            return returnObj;
        }

        /// <summary>
        /// Does the same lookup as GetDistributorContactExt but on a table the caller names, and
        /// returns a dictionary keyed by the parsed Contact_ID written back as text. Every returned
        /// row passes the same Contact_ID filter, so in practice the dictionary holds one entry at
        /// most, taken from the first row read. The key is the integer form, so a stored "007" is
        /// keyed as "7".
        /// </summary>
        public static Dictionary<string, DataStructures.DistributorContactExt> GetContactExtByContactID(string tableName, string ContactID)
        {
            Dictionary<string, DataStructures.DistributorContactExt> returnList = new Dictionary<string, DataStructures.DistributorContactExt>();
            
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table name is interpolated into the SQL text; only the contact ID is
                        // bound as a parameter.
                        string sqlString = $"SELECT * FROM [dbo].[{tableName}] WHERE [Contact_ID] = @ContactID";
                        using (SqlCommand cmd = new SqlCommand(sqlString, sqlConnection))
                        {
                            // Null is replaced by "" so the parameter always has a value when the
                            // command runs.
                            cmd.Parameters.AddWithValue("@ContactID", ContactID ?? string.Empty);
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        DataStructures.DistributorContactExt object_from_query = new DataStructures.DistributorContactExt
                                        {
                                            ID = dataReader["ID"].ToString().Trim(),
                                            ContactID = Convert.ToInt32(dataReader["Contact_ID"].ToString().Trim()),
                                            Sales = dataReader["Sales"] != DBNull.Value ? (Convert.ToInt32(dataReader["Sales"].ToString().Trim()) == 1 ? true : false) : false,
                                            Admin = dataReader["Admin"] != DBNull.Value ? (Convert.ToInt32(dataReader["Admin"].ToString().Trim()) == 1 ? true : false) : false
                                        };
                                        // The first row read for a given integer ID is kept; any
                                        // later row with the same value is ignored.
                                        if (!returnList.ContainsKey(object_from_query.ContactID.ToString()))
                                        {
                                            returnList.Add(object_from_query.ContactID.ToString(), object_from_query);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exSQL)
            {
                Console.WriteLine(string.Format("GetContactExtByContactID Error:\n\n{0}", exSQL.Message));
                return null;
            }

            // Logged unconditionally; skipped when the catch has already returned.
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
                Console.WriteLine(string.Format("GetContactExtByContactID > Connection Closed"));
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
                Console.WriteLine(string.Format("GetContactExtByContactID > Connection Open"));
            return returnList;
        }

        /// <summary>
        /// Builds a map from company name to that company's contacts, with each contact's Sales and
        /// Admin flags merged in from the DistributorContacts.Ext table. Two queries run in
        /// sequence on two separate connections. The first loads contacts keyed by their ID, the
        /// second updates the matching contacts, and only then are they grouped by company.
        /// showInactive false limits the first query to Active = 1; the extension query always
        /// reads every row.
        /// </summary>
        public static Dictionary<string, List<DataStructures.DistributorContactExt>> GetDistributorContacts(string tableName, bool showInactive)
        {
            // The flag is set to true, so the path taken keys contacts by ID, merges the extension
            // flags, and groups by company afterwards.
            Boolean useNewLogic = true;

            // Intermediate map from contact ID to contact, filled by the first query and updated
            // in place by the second.
            Dictionary<string, DataStructures.DistributorContactExt> returnList = new Dictionary<string, DataStructures.DistributorContactExt>();
            // Final result, company name to list of contacts, filled from returnList once the
            // merge is done.
            Dictionary<string, List<DataStructures.DistributorContactExt>> returnList2 = new Dictionary<string, List<DataStructures.DistributorContactExt>>();
            
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                var SQLstr = $"SELECT * FROM [dbo].[{tableName}]";
                // Without inactive rows, only contacts whose Active column equals 1 are loaded;
                // the caller's tableName is used in both forms of the query.
                if (!showInactive) SQLstr = $"SELECT * FROM [dbo].[{tableName}] WHERE [Active]='1'";
                
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(SQLstr, sqlConnection))
                        {
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // Every column is turned into trimmed text, and NULL
                                        // becomes "" through DBNull.ToString. Sales and Admin are
                                        // not read here; the second query fills them in.
                                        DataStructures.DistributorContactExt object_from_query = new DataStructures.DistributorContactExt
                                        {
                                            ID = dataReader["ID"].ToString().Trim(),
                                            Contact_First_Name = dataReader["Contact_First_Name"] != null ? dataReader["Contact_First_Name"].ToString().Trim() : string.Empty,
                                            Contact_Last_Name = dataReader["Contact_Last_Name"] != null ? dataReader["Contact_Last_Name"].ToString().Trim() : string.Empty,
                                            Company_Name = dataReader["Company_Name"] != null ? dataReader["Company_Name"].ToString().Trim() : string.Empty,
                                            Company_ID = dataReader["Company_ID"] != null ? dataReader["Company_ID"].ToString().Trim() : string.Empty,
                                            Contact_Address = dataReader["Contact_Address"] != null ? dataReader["Contact_Address"].ToString().Trim() : string.Empty,
                                            Contact_City = dataReader["Contact_City"] != null ? dataReader["Contact_City"].ToString().Trim() : string.Empty,
                                            Contact_State = dataReader["Contact_State"] != null ? dataReader["Contact_State"].ToString().Trim() : string.Empty,
                                            Contact_Zip = dataReader["Contact_Zip"] != null ? dataReader["Contact_Zip"].ToString().Trim() : string.Empty,
                                            Contact_Country = dataReader["Contact_Country"] != null ? dataReader["Contact_Country"].ToString().Trim() : string.Empty,
                                            Territory = dataReader["Territory"] != null ? dataReader["Territory"].ToString().Trim() : string.Empty,
                                            Contact_Notes = dataReader["Contact_Notes"] != null ? dataReader["Contact_Notes"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Address = dataReader["Contact_MailTo_Address"] != null ? dataReader["Contact_MailTo_Address"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_City = dataReader["Contact_MailTo_City"] != null ? dataReader["Contact_MailTo_City"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_State = dataReader["Contact_MailTo_State"] != null ? dataReader["Contact_MailTo_State"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Zip = dataReader["Contact_MailTo_Zip"] != null ? dataReader["Contact_MailTo_Zip"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Country = dataReader["Contact_MailTo_Country"] != null ? dataReader["Contact_MailTo_Country"].ToString().Trim() : string.Empty,
                                            Contact_Phone = dataReader["Contact_Phone"] != null ? dataReader["Contact_Phone"].ToString().Trim() : string.Empty,
                                            Contact_Fax = dataReader["Contact_Fax"] != null ? dataReader["Contact_Fax"].ToString().Trim() : string.Empty,
                                            Contact_Cell = dataReader["Contact_Cell"] != null ? dataReader["Contact_Cell"].ToString().Trim() : string.Empty,
                                            Contact_Email = dataReader["Contact_Email"] != null ? dataReader["Contact_Email"].ToString().Trim() : string.Empty,
                                            Contact_Position = dataReader["Contact_Position"] != null ? dataReader["Contact_Position"].ToString().Trim() : string.Empty,
                                            Department = dataReader["Department"] != null ? dataReader["Department"].ToString().Trim() : string.Empty,
                                            AuthCode = dataReader["AuthCode"] != null ? dataReader["AuthCode"].ToString().Trim() : string.Empty,
                                            Active = dataReader["Active"] != null ? dataReader["Active"].ToString().Trim() : string.Empty
                                        };
                                        if (useNewLogic)
                                        {
                                            // Keyed by the trimmed contact ID. A repeated ID keeps
                                            // the first row, and the later one is dropped before
                                            // grouping.
                                            if (!returnList.ContainsKey(object_from_query.ID))
                                                returnList.Add(object_from_query.ID, object_from_query);
                                        }
                                        else
                                        {
                                            if (!returnList2.ContainsKey(object_from_query.Company_Name))
                                            {
                                                returnList2.Add(object_from_query.Company_Name, new List<DataStructures.DistributorContactExt>() { object_from_query });
                                            }
                                            else returnList2[object_from_query.Company_Name].Add(object_from_query);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs after the first using block has ended and before the shared field receives
                // the connection for the second query.
                CloseSQLConnection(sqlConnection);

                if (useNewLogic)
                {
                    // A second, independent connection. If this open fails, the contacts are still
                    // grouped and returned, just without extension flags.
                    sqlConnection = new SqlConnection(_SQL_Connection_String);
                    // The interpolation only inserts a literal name, so the caller's tableName has
                    // no effect on this query.
                    SQLstr = $"SELECT * FROM [dbo].[{"DistributorContacts.Ext"}]";
                    
                    if (OpenSQLConnection(sqlConnection))
                    {
                        using (sqlConnection)
                        {
                            using (SqlCommand cmd = new SqlCommand(SQLstr, sqlConnection))
                            {
                                using (SqlDataReader dataReader = cmd.ExecuteReader())
                                {
                                    if (dataReader != null)
                                    {
                                        while (dataReader.Read())
                                        {
                                            // Same parsing rules as GetDistributorContactExt. A
                                            // non-integer Contact_ID, or a non-numeric Sales or
                                            // Admin value, throws and makes the whole method
                                            // return null, discarding the contacts already loaded.
                                            DataStructures.DistributorContactExt object_from_query = new DataStructures.DistributorContactExt
                                            {
                                                ID = dataReader["ID"].ToString().Trim(),
                                                ContactID = Convert.ToInt32(dataReader["Contact_ID"].ToString().Trim()),
                                                Sales = dataReader["Sales"] != DBNull.Value ? (Convert.ToInt32(dataReader["Sales"].ToString().Trim()) == 1 ? true : false) : false,
                                                Admin = dataReader["Admin"] != DBNull.Value ? (Convert.ToInt32(dataReader["Admin"].ToString().Trim()) == 1 ? true : false) : false
                                            };
                                            // The join compares text. Contact ID "42" from the
                                            // first table matches an extension row whose
                                            // Contact_ID parses to 42. Because the extension value
                                            // goes through int, a contact ID stored as "042" never
                                            // matches, and that contact keeps the type's default
                                            // Sales and Admin. Extension rows with no matching
                                            // contact are ignored, and when two rows share a
                                            // Contact_ID the last one read sets the flags.
                                            if (returnList.ContainsKey(object_from_query.ContactID.ToString()))
                                            {
                                                // The objects in returnList are updated in place, so
                                                // the grouped lists built below carry these values.
                                                returnList[object_from_query.ContactID.ToString()].Sales = object_from_query.Sales;
                                                returnList[object_from_query.ContactID.ToString()].Admin = object_from_query.Admin;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Runs after the second using block, at the same point in the sequence as the
                    // first close.
                    CloseSQLConnection(sqlConnection);
                    // Grouping happens after the merge, so every list holds the updated objects,
                    // in the order returnList enumerates them. Contacts whose company name was
                    // NULL or blank share the "" group.
                    foreach (KeyValuePair<string, DataStructures.DistributorContactExt> keyvaluepair in returnList)
                    {
                        if (!returnList2.ContainsKey(keyvaluepair.Value.Company_Name))
                        {
                            returnList2.Add(keyvaluepair.Value.Company_Name, new List<DataStructures.DistributorContactExt>()
                                                                                { keyvaluepair.Value });
                        }
                        else returnList2[keyvaluepair.Value.Company_Name].Add(keyvaluepair.Value);
                    }
                }
            }
            catch (Exception exSQL)
            {
                // An error in either query, including the extension query, ends up here.
                Console.WriteLine(string.Format("GetDistributorContacts Error:\n\n{0}", exSQL.Message));
                // Both partly filled dictionaries are discarded, so a failure in the extension
                // query also loses the contact data.
                return null;
            }

            // Logged unconditionally; it reports the state of the second connection, because the
            // field was replaced before the extension query.
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
                Console.WriteLine(string.Format("GetDistributorContacts > Connection Closed"));
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
                Console.WriteLine(string.Format("GetDistributorContacts > Connection Open"));
            // Company names are trimmed, so names that differ only in padding fall into one group.
            return returnList2;
        }
        
        /// <summary>
        /// Returns every contact whose Company_Name equals the given name, active or not, as a
        /// plain list in the order the server returns them. No de-duplication is done, so repeated
        /// rows show up repeatedly. A null name is sent as the empty string.
        /// </summary>
        public static List<DataStructures.DistributorContactExt> GetDistributorContactsForCompany(string tableName, string companyname)
        {
            List<DataStructures.DistributorContactExt> returnList = new List<DataStructures.DistributorContactExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // The company name is bound as a parameter; the table name is interpolated and has
                // to be a valid dbo table.
                string SQLstr = $"SELECT * FROM [dbo].[{tableName}] WHERE [Company_Name]=@CompanyName";
                
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(SQLstr, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@CompanyName", companyname ?? string.Empty);
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // Same column mapping as GetDistributorContacts. Sales and
                                        // Admin are not loaded here, so they keep the type's
                                        // defaults.
                                        DataStructures.DistributorContactExt object_from_query = new DataStructures.DistributorContactExt
                                        {
                                            ID = dataReader["ID"].ToString().Trim(),
                                            Contact_First_Name = dataReader["Contact_First_Name"] != null ? dataReader["Contact_First_Name"].ToString().Trim() : string.Empty,
                                            Contact_Last_Name = dataReader["Contact_Last_Name"] != null ? dataReader["Contact_Last_Name"].ToString().Trim() : string.Empty,
                                            Company_Name = dataReader["Company_Name"] != null ? dataReader["Company_Name"].ToString().Trim() : string.Empty,
                                            Company_ID = dataReader["Company_ID"] != null ? dataReader["Company_ID"].ToString().Trim() : string.Empty,
                                            Contact_Address = dataReader["Contact_Address"] != null ? dataReader["Contact_Address"].ToString().Trim() : string.Empty,
                                            Contact_City = dataReader["Contact_City"] != null ? dataReader["Contact_City"].ToString().Trim() : string.Empty,
                                            Contact_State = dataReader["Contact_State"] != null ? dataReader["Contact_State"].ToString().Trim() : string.Empty,
                                            Contact_Zip = dataReader["Contact_Zip"] != null ? dataReader["Contact_Zip"].ToString().Trim() : string.Empty,
                                            Contact_Country = dataReader["Contact_Country"] != null ? dataReader["Contact_Country"].ToString().Trim() : string.Empty,
                                            Territory = dataReader["Territory"] != null ? dataReader["Territory"].ToString().Trim() : string.Empty,
                                            Contact_Notes = dataReader["Contact_Notes"] != null ? dataReader["Contact_Notes"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Address = dataReader["Contact_MailTo_Address"] != null ? dataReader["Contact_MailTo_Address"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_City = dataReader["Contact_MailTo_City"] != null ? dataReader["Contact_MailTo_City"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_State = dataReader["Contact_MailTo_State"] != null ? dataReader["Contact_MailTo_State"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Zip = dataReader["Contact_MailTo_Zip"] != null ? dataReader["Contact_MailTo_Zip"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Country = dataReader["Contact_MailTo_Country"] != null ? dataReader["Contact_MailTo_Country"].ToString().Trim() : string.Empty,
                                            Contact_Phone = dataReader["Contact_Phone"] != null ? dataReader["Contact_Phone"].ToString().Trim() : string.Empty,
                                            Contact_Fax = dataReader["Contact_Fax"] != null ? dataReader["Contact_Fax"].ToString().Trim() : string.Empty,
                                            Contact_Cell = dataReader["Contact_Cell"] != null ? dataReader["Contact_Cell"].ToString().Trim() : string.Empty,
                                            Contact_Email = dataReader["Contact_Email"] != null ? dataReader["Contact_Email"].ToString().Trim() : string.Empty,
                                            Contact_Position = dataReader["Contact_Position"] != null ? dataReader["Contact_Position"].ToString().Trim() : string.Empty,
                                            Department = dataReader["Department"] != null ? dataReader["Department"].ToString().Trim() : string.Empty,
                                            AuthCode = dataReader["AuthCode"] != null ? dataReader["AuthCode"].ToString().Trim() : string.Empty,
                                            Active = dataReader["Active"] != null ? dataReader["Active"].ToString().Trim() : string.Empty
                                        };
                                        // Every row is appended; an empty list means no contact
                                        // matched or the connection did not open.
                                        returnList.Add(object_from_query);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exSQL)
            {
                // Prints the message only; the partial list is discarded.
                Console.WriteLine(string.Format("GetDistributorContactsForCompany Error:\n\n{0}", exSQL.Message));
                // Null separates failure from an empty list, which means no matching contacts.
                return null;
            }

            // Logged unconditionally; skipped when the catch has already returned.
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
                Console.WriteLine(string.Format("GetDistributorContactsForCompany > Connection Closed"));
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
                Console.WriteLine(string.Format("GetDistributorContactsForCompany > Connection Open"));
            return returnList;
        }

        /// <summary>
        /// Groups contacts by trimmed company name, optionally limited to active rows, and can
        /// leave out one fixed company entirely. Unlike GetDistributorContacts, it does not read
        /// the extension table, so Sales and Admin are never filled in. Every row is kept, so a
        /// repeated row shows up twice in its company's list.
        /// </summary>
        public static Dictionary<string, List<DataStructures.DistributorContactExt>> GetDistributorContactsDictionary(
            string tableName, bool ActiveOnly, bool skipKC)
        {
            Dictionary<string, List<DataStructures.DistributorContactExt>> returnList = new Dictionary<string, List<DataStructures.DistributorContactExt>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // Create Query String to retrieve either All or only Active Contacts
                string SQLstr = !ActiveOnly ? $"SELECT * FROM [dbo].[{tableName}]" : $"SELECT * FROM [dbo].[{tableName}] WHERE [Active]='1'";
                
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(SQLstr, sqlConnection))
                        {
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // The company name is read first, so the skip test can run
                                        // before the rest of the row is mapped.
                                        string companyName = dataReader["Company_Name"] != null ? dataReader["Company_Name"].ToString().Trim() : string.Empty;
                                        // With skipKC set, rows whose trimmed company name equals
                                        // this exact string are skipped. The comparison is ordinal
                                        // and case-sensitive, so any difference in spelling,
                                        // punctuation or case keeps the row.
                                        if (skipKC && companyName == "Belrerio Craft, Inc.")
                                            continue;
                                        
                                        // Company_Name reuses the already trimmed value; the other
                                        // columns follow the same NULL-to-"" mapping used
                                        // throughout this class.
                                        DataStructures.DistributorContactExt object_from_query = new DataStructures.DistributorContactExt
                                        {
                                            ID = dataReader["ID"].ToString().Trim(),
                                            Contact_First_Name = dataReader["Contact_First_Name"] != null ? dataReader["Contact_First_Name"].ToString().Trim() : string.Empty,
                                            Contact_Last_Name = dataReader["Contact_Last_Name"] != null ? dataReader["Contact_Last_Name"].ToString().Trim() : string.Empty,
                                            Company_Name = companyName,
                                            Company_ID = dataReader["Company_ID"] != null ? dataReader["Company_ID"].ToString().Trim() : string.Empty,
                                            Contact_Address = dataReader["Contact_Address"] != null ? dataReader["Contact_Address"].ToString().Trim() : string.Empty,
                                            Contact_City = dataReader["Contact_City"] != null ? dataReader["Contact_City"].ToString().Trim() : string.Empty,
                                            Contact_State = dataReader["Contact_State"] != null ? dataReader["Contact_State"].ToString().Trim() : string.Empty,
                                            Contact_Zip = dataReader["Contact_Zip"] != null ? dataReader["Contact_Zip"].ToString().Trim() : string.Empty,
                                            Contact_Country = dataReader["Contact_Country"] != null ? dataReader["Contact_Country"].ToString().Trim() : string.Empty,
                                            Territory = dataReader["Territory"] != null ? dataReader["Territory"].ToString().Trim() : string.Empty,
                                            Contact_Notes = dataReader["Contact_Notes"] != null ? dataReader["Contact_Notes"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Address = dataReader["Contact_MailTo_Address"] != null ? dataReader["Contact_MailTo_Address"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_City = dataReader["Contact_MailTo_City"] != null ? dataReader["Contact_MailTo_City"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_State = dataReader["Contact_MailTo_State"] != null ? dataReader["Contact_MailTo_State"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Zip = dataReader["Contact_MailTo_Zip"] != null ? dataReader["Contact_MailTo_Zip"].ToString().Trim() : string.Empty,
                                            Contact_MailTo_Country = dataReader["Contact_MailTo_Country"] != null ? dataReader["Contact_MailTo_Country"].ToString().Trim() : string.Empty,
                                            Contact_Phone = dataReader["Contact_Phone"] != null ? dataReader["Contact_Phone"].ToString().Trim() : string.Empty,
                                            Contact_Fax = dataReader["Contact_Fax"] != null ? dataReader["Contact_Fax"].ToString().Trim() : string.Empty,
                                            Contact_Cell = dataReader["Contact_Cell"] != null ? dataReader["Contact_Cell"].ToString().Trim() : string.Empty,
                                            Contact_Email = dataReader["Contact_Email"] != null ? dataReader["Contact_Email"].ToString().Trim() : string.Empty,
                                            Contact_Position = dataReader["Contact_Position"] != null ? dataReader["Contact_Position"].ToString().Trim() : string.Empty,
                                            Department = dataReader["Department"] != null ? dataReader["Department"].ToString().Trim() : string.Empty,
                                            AuthCode = dataReader["AuthCode"] != null ? dataReader["AuthCode"].ToString().Trim() : string.Empty,
                                            Active = dataReader["Active"] != null ? dataReader["Active"].ToString().Trim() : string.Empty
                                        };
                                            
                                        // The first contact of a company creates its list, and
                                        // later ones are appended in read order. Blank or NULL
                                        // company names share the "" key.
                                        if (!returnList.ContainsKey(object_from_query.Company_Name))
                                        {
                                            returnList.Add(object_from_query.Company_Name, new List<DataStructures.DistributorContactExt>()
                                                                                { object_from_query });
                                        }
                                        else returnList[object_from_query.Company_Name].Add(object_from_query);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exSQL)
            {
                // Prints the message only; the partly built dictionary is discarded.
                Console.WriteLine(string.Format("GetDistributorContactsDictionary Error:\n\n{0}", exSQL.Message));
                // A caller has to treat null as failure and an empty dictionary as no matching
                // contacts.
                return null;
            }

            // Logged unconditionally, under the label text shown in these messages.
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
                Console.WriteLine(string.Format("GetDistributorContacts > Connection Closed"));
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
                Console.WriteLine(string.Format("GetDistributorContacts > Connection Open"));
            // Empty when no row survived the Active and skip filters or the connection did not
            // open.
            return returnList;
        }
    }
}
