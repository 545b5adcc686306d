/*
 * Reads distributor companies, spec links, general specifications, status types and per-user
 * version rows from SQL Server into in-memory objects, and inserts rows into list-type tables.
 * Every reader follows the same path. It assigns a new SqlConnection built from
 * _SQL_Connection_String to the shared static sqlConnection field, and it queries only if
 * OpenSQLConnection returns true. It then walks a SqlDataReader row by row and lets the using
 * block dispose the connection. Errors are caught and written to the console. Most readers then
 * return null, but the filtered GetDistributorCompanies returns what it gathered,
 * GetListTypeSelectedIndexFromValue returns 0, and CreateListTypeRow returns the error text.
 */
using PlayDesignerData;
using PurchaseManager.DataStructures;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        /// <summary>
        /// Builds a map of distributor companies from tableName, keyed by company name, with the
        /// WHERE clause picked from the two flags. Unlike the two-argument overload, it leaves
        /// PriceAdjustment unset. On an error it returns the entries gathered so far instead of
        /// null. An empty dictionary means no rows matched or the connection did not open.
        /// </summary>
        public static Dictionary<string, DistributorCompanyExt> GetDistributorCompanies(string tableName, bool showInactive, bool showDomesticOnly)
        {
            // Created before the try so that the normal path and the error path return the same
            // instance. A failure in the middle of reading therefore yields a partial map, not
            // null.
            Dictionary<string, DistributorCompanyExt> distComps = new Dictionary<string, DistributorCompanyExt>();

            try
            {
                // Assigned to the shared static field, which the state check after the reader loop
                // reads again. Both must refer to the connection opened here.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // Every branch below reassigns this text, and the four branches cover all
                // combinations of two bools. This first value is therefore always replaced.
                var querystring = string.Format("SELECT * FROM [dbo].[{0}]", tableName);
                // Both flags false gives Active='1'. showInactive false with showDomesticOnly true
                // adds Company_Foreign='0'. showInactive true alone drops every filter. Both true
                // keeps only Company_Foreign='0'. Both columns are compared as the text '1' or
                // '0'.
                if (!showInactive && !showDomesticOnly) querystring = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1'", tableName);
                else if (!showInactive && showDomesticOnly) querystring = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' AND [Company_Foreign]='0'", tableName);
                else if (showInactive && !showDomesticOnly) querystring = string.Format("SELECT * FROM [dbo].[{0}]", tableName);
                else if (showInactive && showDomesticOnly) querystring = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Company_Foreign]='0'", tableName);

                // Rows are read only when OpenSQLConnection reports success; otherwise control
                // goes straight to the state logging and an empty dictionary comes back. The using
                // on sqlConnection disposes the shared connection when reading ends, including
                // when an exception leaves the block.
                if (OpenSQLConnection(sqlConnection))
                    using (sqlConnection)
                        using (SqlCommand dist_cmd = new SqlCommand(querystring, sqlConnection))
                            using (SqlDataReader reader = dist_cmd.ExecuteReader())
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        DistributorCompanyExt distributorCompany = new DistributorCompanyExt
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            AccountNum = reader["AccountNum"].ToString().Trim(),
                                            Company_Name = reader["Company_Name"].ToString().Trim(),
                                            Company_Name_Abbrev = reader["Company_Name_Abbrev"].ToString().Trim(),
                                            Company_Address = reader["Company_Address"].ToString().Trim(),
                                            Company_Address_Line2 = reader["Company_Address_Line2"].ToString().Trim(),
                                            Company_City = reader["Company_City"].ToString().Trim(),
                                            Company_State = reader["Company_State"].ToString().Trim(),
                                            Company_Zip = reader["Company_Zip"].ToString().Trim(),
                                            Company_Country = reader["Company_Country"].ToString().Trim(),
                                            Company_Territories = reader["Company_Territories"].ToString().Trim(),
                                            Company_Territories_Exclusive = reader["Company_Territories_Exclusive"].ToString().Trim(),
                                            Company_Territories_Notes = reader["Company_Territories_Notes"].ToString().Trim(),
                                            Company_Notes = reader["Company_Notes"].ToString().Trim(),
                                            Company_MailTo_Address = reader["Company_MailTo_Address"].ToString().Trim(),
                                            Company_MailTo_City = reader["Company_MailTo_City"].ToString().Trim(),
                                            Company_MailTo_State = reader["Company_MailTo_State"].ToString().Trim(),
                                            Company_MailTo_Zip = reader["Company_MailTo_Zip"].ToString().Trim(),
                                            Company_MailTo_Country = reader["Company_MailTo_Country"].ToString().Trim(),
                                            Company_TollFree = reader["Company_TollFree"].ToString().Trim(),
                                            Company_Phone = reader["Company_Phone"].ToString().Trim(),
                                            Company_Fax = reader["Company_Fax"].ToString().Trim(),
                                            Company_Email = reader["Company_Email"].ToString().Trim(),
                                            Company_Website = reader["Company_Website"].ToString().Trim(),
                                            Company_Logo_Filename = reader["Company_Logo_Filename"].ToString().Trim(),
                                            Company_User_Name = reader["Company_User_Name"].ToString().Trim(),
                                            Company_Foreign = reader["Company_Foreign"].ToString().Trim(),
                                            Company_Main_Contact = reader["Company_Main_Contact"].ToString().Trim(),
                                            Company_Counties_Exclusive = reader["Company_Counties_Exclusive"].ToString().Trim(),
                                            Company_Counties_NonExclusive = reader["Company_Counties_NonExclusive"].ToString().Trim(),
                                            DiscountAdjustment = reader["DiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(reader["DiscountAdjustment"].ToString().Trim()) : 1.0,
                                            SFDiscountAdjustment = reader["SFDiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(reader["SFDiscountAdjustment"].ToString().Trim()) : 1.0,
                                            Active = reader["Active"].ToString().Trim()
                                        };
                                        // Lead time is parsed outside the initializer because
                                        // TryParse needs an out variable. Unlike the adjustment
                                        // columns, a bad value here never throws.
                                        int leadtime;
                                        int.TryParse(reader["QuavivanLeadtime"].ToString().Trim(), out leadtime);
                                        // TryParse leaves 0 when the text is empty or not a whole
                                        // number, so a stored 0 and an unreadable value both end
                                        // up as -1. Anything reading QuavivanLeadtime should treat
                                        // -1 as "no lead time known", not as a real number of
                                        // days.
                                        if (leadtime == 0) leadtime = -1;
                                        distributorCompany.QuavivanLeadtime = leadtime;
                                        // Company_Name is the key, so for duplicate names only the
                                        // first row read is kept and later rows are dropped
                                        // without notice. With no ORDER BY, the server decides
                                        // which row comes first. Names are trimmed first, so a
                                        // name with trailing spaces collides with the same name
                                        // without them.
                                        if (!distComps.ContainsKey(distributorCompany.Company_Name)) distComps.Add(distributorCompany.Company_Name, distributorCompany);
                                    }
                // Diagnostic only. After the using block has disposed the connection, its state is
                // normally Closed. The format text has no placeholders, so the empty argument
                // array adds nothing to the message.
                if (sqlConnection.State == System.Data.ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorCompanies > Connection Closed", Array.Empty<object>()));
                else if (sqlConnection.State == System.Data.ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorCompanies > Connection Open", Array.Empty<object>()));
            }
            catch (Exception ex)
            {
                // Only the message is logged. Execution falls through to return the partially
                // filled dictionary.
                Console.WriteLine(string.Format("GetDistributorCompanies Error:\n\n{0}", ex.Message));
            }

            return distComps;
        }

        /// <summary>
        /// Looks up one company by an exact Company_Name match, sending the name as a parameter. It
        /// fills the same fields as the filtered overload, so PriceAdjustment stays unset. It
        /// returns null when nothing matches or the connection does not open. After an error it
        /// returns null or a company already read.
        /// </summary>
        public static DistributorCompanyExt GetDistributorCompanyByName(string tableName, string companyname)
        {
            // Stays null unless a row is read, so callers must check for null before use.
            DistributorCompanyExt distributorCompany = null;
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                var querystring = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Company_Name]=@CompanyName", tableName);
                if (OpenSQLConnection(sqlConnection))
                    using (sqlConnection)
                        using (SqlCommand dist_cmd = new SqlCommand(querystring, sqlConnection))
                        {
                            // A null name is sent as an empty string. It then matches only rows
                            // whose stored name is empty.
                            dist_cmd.Parameters.AddWithValue("@CompanyName", companyname ?? string.Empty);
                            using (SqlDataReader reader = dist_cmd.ExecuteReader())
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // Each matching row overwrites the previous object, so
                                        // when several rows share the name the last one read is
                                        // returned. NULL adjustment columns default to 1.0 here as
                                        // well.
                                        distributorCompany = new DistributorCompanyExt
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            AccountNum = reader["AccountNum"].ToString().Trim(),
                                            Company_Name = reader["Company_Name"].ToString().Trim(),
                                            Company_Name_Abbrev = reader["Company_Name_Abbrev"].ToString().Trim(),
                                            Company_Address = reader["Company_Address"].ToString().Trim(),
                                            Company_Address_Line2 = reader["Company_Address_Line2"].ToString().Trim(),
                                            Company_City = reader["Company_City"].ToString().Trim(),
                                            Company_State = reader["Company_State"].ToString().Trim(),
                                            Company_Zip = reader["Company_Zip"].ToString().Trim(),
                                            Company_Country = reader["Company_Country"].ToString().Trim(),
                                            Company_Territories = reader["Company_Territories"].ToString().Trim(),
                                            Company_Territories_Exclusive = reader["Company_Territories_Exclusive"].ToString().Trim(),
                                            Company_Territories_Notes = reader["Company_Territories_Notes"].ToString().Trim(),
                                            Company_Notes = reader["Company_Notes"].ToString().Trim(),
                                            Company_MailTo_Address = reader["Company_MailTo_Address"].ToString().Trim(),
                                            Company_MailTo_City = reader["Company_MailTo_City"].ToString().Trim(),
                                            Company_MailTo_State = reader["Company_MailTo_State"].ToString().Trim(),
                                            Company_MailTo_Zip = reader["Company_MailTo_Zip"].ToString().Trim(),
                                            Company_MailTo_Country = reader["Company_MailTo_Country"].ToString().Trim(),
                                            Company_TollFree = reader["Company_TollFree"].ToString().Trim(),
                                            Company_Phone = reader["Company_Phone"].ToString().Trim(),
                                            Company_Fax = reader["Company_Fax"].ToString().Trim(),
                                            Company_Email = reader["Company_Email"].ToString().Trim(),
                                            Company_Website = reader["Company_Website"].ToString().Trim(),
                                            Company_Logo_Filename = reader["Company_Logo_Filename"].ToString().Trim(),
                                            Company_User_Name = reader["Company_User_Name"].ToString().Trim(),
                                            Company_Foreign = reader["Company_Foreign"].ToString().Trim(),
                                            Company_Main_Contact = reader["Company_Main_Contact"].ToString().Trim(),
                                            Company_Counties_Exclusive = reader["Company_Counties_Exclusive"].ToString().Trim(),
                                            Company_Counties_NonExclusive = reader["Company_Counties_NonExclusive"].ToString().Trim(),
                                            DiscountAdjustment = reader["DiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(reader["DiscountAdjustment"].ToString().Trim()) : 1.0,
                                            SFDiscountAdjustment = reader["SFDiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(reader["SFDiscountAdjustment"].ToString().Trim()) : 1.0,
                                            Active = reader["Active"].ToString().Trim()
                                        };
                                        int leadtime;
                                        int.TryParse(reader["QuavivanLeadtime"].ToString().Trim(), out leadtime);
                                        // Same zero-to-minus-one lead-time mapping as the filtered
                                        // overload, so -1 marks an unknown lead time here too.
                                        if (leadtime == 0) leadtime = -1;
                                        distributorCompany.QuavivanLeadtime = leadtime;
                                    }
                        }
            }
            catch (Exception ex)
            {
                // If the error came after at least one row was read, the variable already holds
                // that company, and that object is what gets returned.
                Console.WriteLine(string.Format("GetDistributorCompanyByName Error:\n\n{0}", ex.Message));
            }

            return distributorCompany;
        }

        /// <summary>
        /// Reads every row of tableName with no Active or Company_Foreign filter. When skipKC is
        /// true, rows with one hard-coded Company_Name are left out. This overload also fills
        /// PriceAdjustment. It returns null instead of a partial map when anything throws.
        /// </summary>
        public static Dictionary<string, DistributorCompanyExt> GetDistributorCompanies(string tableName, bool skipKC)
        {
            Dictionary<string, DistributorCompanyExt> distComps = new Dictionary<string, DistributorCompanyExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                    using (sqlConnection)
                        using (SqlCommand dist_cmd = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName), sqlConnection))
                            using (SqlDataReader reader = dist_cmd.ExecuteReader())
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // The name is read first so the skip check can run before
                                        // the rest of the row is parsed. The comparison is exact
                                        // and case-sensitive after trimming.
                                        string comp_name = reader["Company_Name"].ToString().Trim();
                                        if (skipKC && comp_name == "Belrerio Craft, Inc.") continue;

                                        // Each column is read into a local before the object is
                                        // built. The values are the same trimmed texts the other
                                        // readers use, with NULL becoming an empty string.
                                        string id = reader["ID"].ToString().Trim();
                                        string accountNum = reader["AccountNum"].ToString().Trim();
                                        string comp_nameabbrev = reader["Company_Name_Abbrev"].ToString().Trim();
                                        string comp_address = reader["Company_Address"].ToString().Trim();
                                        string comp_address2 = reader["Company_Address_Line2"].ToString().Trim();
                                        string comp_city = reader["Company_City"].ToString().Trim();
                                        string comp_state = reader["Company_State"].ToString().Trim();
                                        string comp_zip = reader["Company_Zip"].ToString().Trim();
                                        string comp_country = reader["Company_Country"].ToString().Trim();
                                        string comp_territories = reader["Company_Territories"].ToString().Trim();
                                        string comp_territoriesexcl = reader["Company_Territories_Exclusive"].ToString().Trim();
                                        string comp_territoriesnotes = reader["Company_Territories_Notes"].ToString().Trim();
                                        string comp_notes = reader["Company_Notes"].ToString().Trim();
                                        string comp_mailto_address = reader["Company_MailTo_Address"].ToString().Trim();
                                        string comp_mailto_city = reader["Company_MailTo_City"].ToString().Trim();
                                        string comp_mailto_state = reader["Company_MailTo_State"].ToString().Trim();
                                        string comp_mailto_zip = reader["Company_MailTo_Zip"].ToString().Trim();
                                        string comp_mailto_country = reader["Company_MailTo_Country"].ToString().Trim();
                                        string comp_tollfree = reader["Company_TollFree"].ToString().Trim();
                                        string comp_phone = reader["Company_Phone"].ToString().Trim();
                                        string comp_fax = reader["Company_Fax"].ToString().Trim();
                                        string comp_email = reader["Company_Email"].ToString().Trim();
                                        string comp_website = reader["Company_Website"].ToString().Trim();
                                        string comp_logo_filename = reader["Company_Logo_Filename"].ToString().Trim();
                                        string comp_user_name = reader["Company_User_Name"].ToString().Trim();
                                        string comp_foreign_dist = reader["Company_Foreign"].ToString().Trim();
                                        string comp_maincontact = reader["Company_Main_Contact"].ToString().Trim();
                                        string comp_exclusivecountyofficenonapplic = reader["Company_Counties_Exclusive"].ToString().Trim();
                                        string comp_nonexclusivecountyofficenonapplic = reader["Company_Counties_NonExclusive"].ToString().Trim();
                                        double pa = 1;
                                        // The indexer returns DBNull rather than null for a NULL
                                        // column, and DBNull's text is empty. A NULL
                                        // PriceAdjustment therefore reaches the empty-string check
                                        // and pa keeps its default of 1. Text such as '1.05'
                                        // becomes 1.05. Non-numeric text throws, and the method
                                        // then returns null.
                                        string pa_stringval = reader["PriceAdjustment"] != null ? reader["PriceAdjustment"].ToString().Trim() : "1";
                                        if (pa_stringval != string.Empty) pa = Convert.ToDouble(reader["PriceAdjustment"].ToString().Trim());
                                        // NULL gives 1. Any other value is parsed as a double with
                                        // the current culture, the same rule as in the other two
                                        // company readers.
                                        double da = reader["DiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(reader["DiscountAdjustment"].ToString().Trim()) : 1;
                                        double sfda = reader["SFDiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(reader["SFDiscountAdjustment"].ToString().Trim()) : 1;
                                        string active = reader["Active"].ToString().Trim();
                                        DistributorCompanyExt distributorCompany = new DistributorCompanyExt
                                        {
                                            ID = id,
                                            AccountNum = accountNum,
                                            Company_Name = comp_name,
                                            Company_Name_Abbrev = comp_nameabbrev,
                                            Company_Address = comp_address,
                                            Company_Address_Line2 = comp_address2,
                                            Company_City = comp_city,
                                            Company_State = comp_state,
                                            Company_Zip = comp_zip,
                                            Company_Country = comp_country,
                                            Company_Territories = comp_territories,
                                            Company_Territories_Exclusive = comp_territoriesexcl,
                                            Company_Territories_Notes = comp_territoriesnotes,
                                            Company_Notes = comp_notes,
                                            Company_MailTo_Address = comp_mailto_address,
                                            Company_MailTo_City = comp_mailto_city,
                                            Company_MailTo_State = comp_mailto_state,
                                            Company_MailTo_Zip = comp_mailto_zip,
                                            Company_MailTo_Country = comp_mailto_country,
                                            Company_TollFree = comp_tollfree,
                                            Company_Phone = comp_phone,
                                            Company_Fax = comp_fax,
                                            Company_Email = comp_email,
                                            Company_Website = comp_website,
                                            Company_Logo_Filename = comp_logo_filename,
                                            Company_User_Name = comp_user_name,
                                            Company_Foreign = comp_foreign_dist,
                                            Company_Main_Contact = comp_maincontact,
                                            Company_Counties_Exclusive = comp_exclusivecountyofficenonapplic,
                                            Company_Counties_NonExclusive = comp_nonexclusivecountyofficenonapplic,
                                            PriceAdjustment = pa,
                                            DiscountAdjustment = da,
                                            SFDiscountAdjustment = sfda,
                                            Active = active
                                        };
                                        int leadtime;
                                        int.TryParse(reader["QuavivanLeadtime"].ToString().Trim(), out leadtime);
                                        // Same zero-to-minus-one lead-time mapping as the filtered
                                        // overload.
                                        if (leadtime == 0) leadtime = -1;
                                        distributorCompany.QuavivanLeadtime = leadtime;
                                        // Duplicate names keep the first row read; skipped rows
                                        // never reach this check.
                                        if (!distComps.ContainsKey(distributorCompany.Company_Name)) distComps.Add(distributorCompany.Company_Name, distributorCompany);
                                    }
                if (sqlConnection.State == System.Data.ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorCompanies > Connection Closed", Array.Empty<object>()));
                else if (sqlConnection.State == System.Data.ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorCompanies > Connection Open", Array.Empty<object>()));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetDistributorCompanies Error:\n\n{0}", ex.Message));
                // Unlike the filtered overload, an error discards everything read so far, so
                // callers of this overload must handle null.
                return null;
            }

            return distComps;
        }

        /// <summary>
        /// Groups spec links from tableName into lists keyed by either PartNumber or
        /// SpecAssemblyNum, chosen by keyfield without regard to case. Any other keyfield value
        /// still reads every row but adds nothing, giving an empty dictionary. Inactive rows are
        /// included only when showinactive is true.
        /// </summary>
        public static Dictionary<string, List<SpecLookupData>> GetSpecLinksDictionaryByPartNumber(string tableName, bool showinactive, string keyfield)
        {
            Dictionary<string, List<SpecLookupData>> specLinks = new Dictionary<string, List<SpecLookupData>>();

            try
            {
                // ORDER BY [ID] makes each list come out in ascending ID order, because rows are
                // appended as they are read.
                var querystring = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID]", tableName);
                if (showinactive) querystring = string.Format("SELECT * FROM [dbo].[{0}] ORDER BY [ID]", tableName);
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                    using (sqlConnection)
                        using (SqlCommand spec_cmd = new SqlCommand(querystring, sqlConnection))
                            using (SqlDataReader reader = spec_cmd.ExecuteReader())
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // ID must hold an integer; empty or non-numeric text
                                        // throws and the whole method returns null. Only the
                                        // trimmed text '1' counts as Active; any other value is
                                        // false.
                                        SpecLookupData specLink = new SpecLookupData
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            SpecAssemblyNum = reader["SpecAssemblyNum"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Active = reader["Active"].ToString().Trim() == "1" ? true : false
                                        };
                                        // keyfield is upper-cased on every row. A null keyfield
                                        // therefore throws on the first row read and the method
                                        // returns null, while a table with no rows still yields an
                                        // empty dictionary. 'partnumber' and 'PartNumber' both
                                        // select this branch.
                                        if (keyfield.ToUpper() == "PARTNUMBER")
                                        {
                                            // The first link for a key starts a new list, and
                                            // later links with the same key are appended. For
                                            // example, rows ID 3 (part P-1, spec S-A) and ID 7
                                            // (part P-1, spec S-B) give P-1 → [3, 7].
                                            if (!specLinks.ContainsKey(specLink.PartNumber)) { specLinks.Add(specLink.PartNumber, new List<SpecLookupData> { specLink }); }
                                            else specLinks[specLink.PartNumber].Add(specLink);
                                        }
                                        else if (keyfield.ToUpper() == "SPECASSEMBLYNUM")
                                        {
                                            if (!specLinks.ContainsKey(specLink.SpecAssemblyNum)) { specLinks.Add(specLink.SpecAssemblyNum, new List<SpecLookupData> { specLink }); }
                                            else specLinks[specLink.SpecAssemblyNum].Add(specLink);
                                        }
                                    }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetSpecLinksDictionaryByPartNumber Error:\n\n{0}", ex.Message));
                // Any partial grouping is dropped, so null signals an error and an empty
                // dictionary signals no matching rows.
                return null;
            }
            // This state check sits outside the try, after the using block has disposed the
            // connection. It only writes to the console.
            if (sqlConnection.State == System.Data.ConnectionState.Closed) Console.WriteLine(string.Format("GetSpecLinksDictionaryByPartNumber > Connection Closed", Array.Empty<object>()));
            else if (sqlConnection.State == System.Data.ConnectionState.Open) Console.WriteLine(string.Format("GetSpecLinksDictionaryByPartNumber > Connection Open", Array.Empty<object>()));
            return specLinks;
        }

        /// <summary>
        /// Returns every link whose PartNumber equals partnum, active or not, in ascending ID
        /// order. The list is empty when nothing matches or the connection does not open, and null
        /// after an error.
        /// </summary>
        public static List<SpecLookupData> GetSpecLinksbyPartNumber(string tableName, string partnum)
        {
            List<SpecLookupData> specLinks = new List<SpecLookupData>();
            try
            {
                var querystring = string.Format("SELECT * FROM [dbo].[{0}] WHERE [PartNumber]=@PartNumber ORDER BY [ID]", tableName);
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                    using (sqlConnection)
                        using (SqlCommand spec_cmd = new SqlCommand(querystring, sqlConnection))
                        {
                            // A null part number is sent as an empty string, so only rows with an
                            // empty PartNumber can match.
                            spec_cmd.Parameters.AddWithValue("@PartNumber", partnum ?? string.Empty);
                            using (SqlDataReader reader = spec_cmd.ExecuteReader())
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        SpecLookupData specLink = new SpecLookupData
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            SpecAssemblyNum = reader["SpecAssemblyNum"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Active = reader["Active"].ToString().Trim() == "1" ? true : false
                                        };
                                        // Nothing is deduplicated, so each returned row becomes
                                        // one entry in the list.
                                        specLinks.Add(specLink);
                                    }
                        }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetSpecLinksbyPartNumber Error:\n\n{0}", ex.Message));
                return null;
            }
            if (sqlConnection.State == System.Data.ConnectionState.Closed) Console.WriteLine(string.Format("GetSpecLinksbyPartNumber > Connection Closed", Array.Empty<object>()));
            else if (sqlConnection.State == System.Data.ConnectionState.Open) Console.WriteLine(string.Format("GetSpecLinksbyPartNumber > Connection Open", Array.Empty<object>()));
            return specLinks;
        }
        /// <summary>
        /// Returns every link whose SpecAssemblyNum equals specAssemblyNum, active or not, in
        /// ascending ID order. It gives an empty list when nothing matches or the connection does
        /// not open, and null after an error.
        /// </summary>
        public static List<SpecLookupData> GetSpecLinksbySpecAssemblyNum(string tableName, string specAssemblyNum)
        {
            List<SpecLookupData> specLinks = new List<SpecLookupData>();
            try
            {
                var querystring = string.Format("SELECT * FROM [dbo].[{0}] WHERE [SpecAssemblyNum]=@SpecAssemblyNum ORDER BY [ID]", tableName);
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                    using (sqlConnection)
                        using (SqlCommand spec_cmd = new SqlCommand(querystring, sqlConnection))
                        {
                            // A null value is sent as an empty string, so only rows with an empty
                            // SpecAssemblyNum can match.
                            spec_cmd.Parameters.AddWithValue("@SpecAssemblyNum", specAssemblyNum ?? string.Empty);
                            using (SqlDataReader reader = spec_cmd.ExecuteReader())
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // Same row mapping as the other spec-link readers. A
                                        // non-integer ID throws and the method returns null.
                                        SpecLookupData specLink = new SpecLookupData
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            SpecAssemblyNum = reader["SpecAssemblyNum"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Active = reader["Active"].ToString().Trim() == "1" ? true : false
                                        };
                                        specLinks.Add(specLink);
                                    }
                        }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetSpecLinksbyPartNumber Error:\n\n{0}", ex.Message));
                return null;
            }
            if (sqlConnection.State == System.Data.ConnectionState.Closed) Console.WriteLine(string.Format("GetSpecLinksbyPartNumber > Connection Closed", Array.Empty<object>()));
            else if (sqlConnection.State == System.Data.ConnectionState.Open) Console.WriteLine(string.Format("GetSpecLinksbyPartNumber > Connection Open", Array.Empty<object>()));
            return specLinks;
        }

        /// <summary>
        /// Loads general specifications keyed by Name. Rows with an empty Name are skipped, and for
        /// duplicate names the first row read wins. Returns null after any error, including a
        /// single bad row.
        /// </summary>
        internal static Dictionary<string, GeneralSpecType> GetGeneralSpecifications(string tableName)
        {
            Dictionary<string, GeneralSpecType> generalSpecifications = new Dictionary<string, GeneralSpecType>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The three-part name puts _DBDC in the database position. The table is
                        // therefore looked up there rather than in the connection's default
                        // database.
                        string querystring = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
                        using (SqlCommand gen_spec_cmd = new SqlCommand(querystring, sqlConnection))
                        {
                            using (SqlDataReader reader = gen_spec_cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // SortOrder must be an integer. An empty or non-numeric
                                        // value throws, and the catch discards the whole table by
                                        // returning null. TimeStamp is kept as text and not
                                        // parsed.
                                        GeneralSpecType generalSpec = new GeneralSpecType
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Name = reader["Name"].ToString().Trim(),
                                            Specification = reader["Specification"].ToString().Trim(),
                                            TimeStamp = reader["TimeStamp"].ToString().Trim(),
                                            SortOrder = Convert.ToInt32(reader["SortOrder"].ToString().Trim()),
                                        };
                                        // An empty Name would be a usable but meaningless key, so
                                        // such rows are left out; later duplicates of a name are
                                        // ignored.
                                        if (generalSpec.Name != string.Empty && !generalSpecifications.ContainsKey(generalSpec.Name))
                                        {
                                            generalSpecifications.Add(generalSpec.Name, generalSpec);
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
                Console.WriteLine(string.Format("GetGeneralSpecifications Error:\n\n{0}", ex.Message));
                return null;
            }

            return generalSpecifications;
        }

        /// <summary>
        /// Fetches one general specification by ID, sent as a parameter. When no row matches, the
        /// result is a default-constructed GeneralSpecType, not null. Null only signals an error,
        /// so callers cannot use null to detect a missing ID.
        /// </summary>
        internal static GeneralSpecType GetGenSpecByID(string tableName, string ID)
        {
            // Starting from a new instance is what makes a missing ID return an empty object
            // instead of null.
            GeneralSpecType generalSpecification = new GeneralSpecType();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string querystring = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ID]=@ID", _DBDC, tableName);
                        using (SqlCommand gen_spec_cmd = new SqlCommand(querystring, sqlConnection))
                        {
                            // A null ID is sent as an empty string.
                            gen_spec_cmd.Parameters.AddWithValue("@ID", ID ?? string.Empty);
                            using (SqlDataReader reader = gen_spec_cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // If several rows share the ID, each overwrites the last
                                        // and the final row read is returned.
                                        generalSpecification = new GeneralSpecType
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Name = reader["Name"].ToString().Trim(),
                                            Specification = reader["Specification"].ToString().Trim(),
                                            TimeStamp = reader["TimeStamp"].ToString().Trim(),
                                            SortOrder = Convert.ToInt32(reader["SortOrder"].ToString().Trim()),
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
                Console.WriteLine(string.Format("GetGenSpecByID Error:\n\n{0}", ex.Message));
                return null;
            }

            return generalSpecification;
        }

        /// <summary>
        /// Finds the position of projectType in listTypes by comparing Type without regard to case.
        /// For example, types [Bid, Order] and 'ORDER' give 1. When there is no match, or when a
        /// null list, projectType or Type throws, it returns 0, which looks the same as a match on
        /// the first item.
        /// </summary>
        private static int GetListTypeSelectedIndexFromValue(List<ListType> listTypes, string projectType)
        {
            // Advanced in step with the foreach, so the value returned is the list index of the
            // first match.
            int i = 0;
            try
            {
                foreach (ListType listType in listTypes)
                {
                    if (listType.Type.ToUpper() == projectType.ToUpper())
                        return i;
                    i++;
                }
            }
            catch (Exception ex)
            {
                // The error is only logged. Control continues to the final return of 0.
                Console.WriteLine(string.Format("GetListTypeSelectedIndexFromValue Error:\n\n{0}", ex.Message));
            }

            return 0;
        }

        /// <summary>
        /// Reads the StatusType table by its bare name, so the connection's default database and
        /// schema decide which table is used. Rows with an empty RepStatus are skipped. Returns
        /// null after any error.
        /// </summary>
        internal static List<StatusType> GetStatusTypesFromDatabase()
        {
            List<StatusType> statusTypes = new List<StatusType>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string querystring = string.Format("SELECT * FROM StatusType ");
                        using (SqlCommand status_cmd = new SqlCommand(querystring, sqlConnection))
                        {
                            using (SqlDataReader reader = status_cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // The indexer returns DBNull, not null, for NULL columns,
                                        // so the string fields end up empty through DBNull's text.
                                        // The three flag columns go through Convert.ToInt16, which
                                        // throws on empty or non-numeric text, and the method then
                                        // returns null.
                                        StatusType statusType = new StatusType
                                        {
                                            RepStatus = reader["RepStatus"] != null ? reader["RepStatus"].ToString().Trim() : string.Empty,
                                            InternalStatus = reader["InternalStatus"] != null ? reader["InternalStatus"].ToString().Trim() : string.Empty,
                                            Abbrev = reader["Abbrev"] != null ? reader["Abbrev"].ToString().Trim() : string.Empty,
                                            StatusNotes = reader["StatusNotes"] != null ? reader["StatusNotes"].ToString().Trim() : string.Empty,
                                            Foreground = reader["Foreground"] != null ? reader["Foreground"].ToString().Trim() : string.Empty,
                                            Background = reader["Background"] != null ? reader["Background"].ToString().Trim() : string.Empty,
                                            Active = Convert.ToInt16(reader["Active"].ToString().Trim()),
                                            UserDeletable = Convert.ToInt16(reader["UserDeletable"].ToString().Trim()),
                                            UserModifiable = Convert.ToInt16(reader["UserModifiable"].ToString().Trim()),
                                        };
                                        // Contains uses StatusType's own equality, so whether
                                        // repeated rows are dropped depends on how that type
                                        // compares instances.
                                        if (statusType.RepStatus != string.Empty && !statusTypes.Contains(statusType))
                                        statusTypes.Add(statusType);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetStatusTypesFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }
            // Runs after the try and only reports the connection state; the returned list is
            // unaffected.
            if (sqlConnection.State == System.Data.ConnectionState.Closed) Console.WriteLine(string.Format("GetStatusTypesFromDatabase > Connection Closed", Array.Empty<object>()));
            else if (sqlConnection.State == System.Data.ConnectionState.Open) Console.WriteLine(string.Format("GetStatusTypesFromDatabase > Connection Open", Array.Empty<object>()));
            return statusTypes;
        }

        /// <summary>
        /// Reads every version row, keeps the first row for each User value, and returns the one
        /// whose User equals usertype exactly, with case mattering. It returns null when there is
        /// no such row or after an error.
        /// </summary>
        internal static PMVersion GetPMVersions(string tableName, string usertype)
        {
            // Every row is loaded and indexed, even though only one entry is returned.
            Dictionary<string, PMVersion> pmVersions = new Dictionary<string, PMVersion>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string querystring = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
                        using (SqlCommand gen_spec_cmd = new SqlCommand(querystring, sqlConnection))
                        {
                            using (SqlDataReader reader = gen_spec_cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PMVersion pmversion = new PMVersion
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            User = reader["User"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Application_Version = reader["Application_Version"].ToString().Trim(),
                                            Alpha = reader["Alpha"].ToString().Trim(),
                                            Application_Updated = reader["Application_Updated"].ToString().Trim(),
                                            Previous_Filename = reader["Previous_Filename"].ToString().Trim(),
                                            Application_Filename = reader["Application_Filename"].ToString().Trim(),
                                            Application_Update_Size = reader["Application_Update_Size"].ToString().Trim(),
                                        };
                                        // The first row for a user wins; later rows with the same
                                        // User are ignored.
                                        if (!pmVersions.ContainsKey(pmversion.User))
                                        {
                                            pmVersions.Add(pmversion.User, pmversion);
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
                Console.WriteLine(string.Format("GetPMVersions Error:\n\n{0}", ex.Message));
                return null;
            }

            // This lookup runs outside the try block. A null usertype makes ContainsKey throw
            // ArgumentNullException to the caller instead of being logged.
            return pmVersions.ContainsKey(usertype) ? pmVersions[usertype] : null;
        }

        /// <summary>
        /// Inserts one row into tableName from NewType's four fields. Returns an empty string on
        /// success, and also when tableName is empty, in which case nothing is inserted. On failure
        /// it returns text starting with 'Error Message: ', so callers treat any non-empty result
        /// as an error.
        /// </summary>
        public static string CreateListTypeRow(ListType NewType, string tableName)
        {
            if (tableName != string.Empty)
            {
                try
                {
                    // Uses its own local connection instead of the shared static field, opened
                    // directly rather than through OpenSQLConnection and disposed by the using
                    // block. A failure to open lands in the catch and comes back as the returned
                    // message.
                    using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                    {
                        connection.Open();
                        string insertStatement = string.Empty;
                        // Values go through parameters while the table name is formatted into the
                        // statement. The parameter names only need to match between this text and
                        // the AddWithValue calls below.
                        insertStatement = string.Format("INSERT INTO [dbo].[{0}] ([Type], [Active], [Userdeletable], [UserModifiable]) VALUES (@Type, @Active, @Userdeletable, @UserModifiable)", tableName);
                        using (SqlCommand cmd = new SqlCommand(insertStatement, connection))
                        {
                            cmd.Parameters.AddWithValue("@Type", NewType.Type);
                            cmd.Parameters.AddWithValue("@Active", NewType.Active);
                            cmd.Parameters.AddWithValue("@Userdeletable", NewType.UserDeletable);
                            cmd.Parameters.AddWithValue("@UserModifiable", NewType.UserModifiable);
                            // The affected-row count is ignored. Success is judged only by the
                            // absence of an exception.
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    return string.Format("Error Message: {0}", ex.Message);
                }
            }

            return string.Empty;
        }
    }
}
