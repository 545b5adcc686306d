/*
 * Reads freight quote and address book rows from SQL Server tables and turns them into record
 * objects, lists and dictionaries for the rest of the program. Each method builds a new connection
 * from the shared _SQL_Connection_String, stores it in the shared static sqlConnection field, and
 * opens it through OpenSQLConnection. It then runs one SELECT against the database named by _DBDC
 * and maps each row column by column. The freight quote readers can also call
 * GetFreightQuotesDetails, GetFreightQuotesShipData and GetFreightQuotesDesignTabs for each quote,
 * and they set the shared ErrorMessage when one of those returns null. Every method catches any
 * exception, writes a line to the console and returns null.
 */
using PurchaseManager.DataStructures;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        /// <summary>
        /// Builds one SELECT from the table name plus whichever filters have non-empty arguments,
        /// sorts it, and reads the rows into a dictionary keyed by FRNumber. The date range is then
        /// applied in memory. A null result means an exception or a failed detail lookup. An empty
        /// dictionary means either no matching rows or a connection that OpenSQLConnection did not
        /// open.
        /// </summary>
        internal static Dictionary<string, FreightQuoteRecordExt> GetFreightQuotesByCompany(string tablename, string orderbyField, string sortDirection, string companyAbbrev, bool showTests, string projectname, string FRNumber, string FQNumber, string amount, string desired_Status, DateTime FromDate, DateTime ToDate, string dateSort, bool getAllData)
        {
            // Keyed by FRNumber, so later rows that repeat an FRNumber are dropped. Because the
            // rows arrive in ORDER BY order, the first row in the chosen sort order is the one
            // kept.
            Dictionary<string, FreightQuoteRecordExt> FreightQuotes = new Dictionary<string, FreightQuoteRecordExt>();
            // Collects the WHERE conditions as text. The only values that go into them come from
            // the parameter names, and the values are bound later as SqlCommand parameters.
            List<string> list = new List<string>();

            try
            {
                // Assigns the shared static field rather than a local, so any other code that uses
                // sqlConnection sees this new connection object.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // When the open fails, the query is skipped entirely and the method falls through
                // to return the still-empty dictionary, not null.
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    // The using statement captures the object held in the field at this point, so
                    // that object is the one disposed when the block ends, even if the field is
                    // reassigned meanwhile.
                    using (sqlConnection)
                    {
                        // Unlike the other readers, this query switches database with a USE
                        // statement and then names the table unqualified. Doubling any closing
                        // bracket keeps the table name inside the [ ] delimiters.
                        string sqlCommand = string.Format("USE {0};\n" + "SELECT * FROM [{1}]", _DBDC, tablename.Replace("]", "]]"));
                        // Holds the value bound to @ProjectName. It differs from projectname only
                        // when quotes are stripped for an exact match below.
                        string projectFilter = projectname;

                        //companyAbbrev
                        if (companyAbbrev != string.Empty)
                            list.Add("[CompanyAbbrev] = @CompanyAbbrev");


                        // A project name wrapped in double quotes asks for an exact match. For
                        // example, "\"Bridge\"" binds Bridge and compares with =, while Bridge
                        // without quotes matches any name containing Bridge.
                        if (projectname != string.Empty)
                        {
                            //projectname
                            if (showTests == true)
                            {
                                // With showTests on, the project condition has no test-row
                                // exclusion, so rows whose name carries the test marker can still
                                // match.
                                if (projectname.Contains('"'))
                                {
                                    // Removes every double quote, not just the outer pair, and
                                    // trims the result. So "\" Bridge \"" becomes Bridge.
                                    projectFilter = projectname.Replace("\"", "").Trim();
                                    list.Add("[ProjectName] = @ProjectName");
                                }
                                else
                                    list.Add("[ProjectName] LIKE '%' + @ProjectName + '%'");
                            }
                            else
                            {
                                if (projectname.Contains('"'))
                                {
                                    projectFilter = projectname.Replace("\"", "").Trim();
                                    // This exclusion has no % wildcards, so it drops only names
                                    // equal to the marker text. The wildcard form used when no
                                    // project name is given drops any name that merely contains
                                    // it.
                                    list.Add("[ProjectName] = @ProjectName AND NOT [ProjectName] LIKE 'TEST - DO NOT PROCESS'");
                                }
                                else
                                    list.Add("[ProjectName] LIKE '%' + @ProjectName + '%' AND NOT [ProjectName] LIKE 'TEST - DO NOT PROCESS'");
                            }
                        }

                        // With no project name and tests hidden, this is the only project
                        // condition. It removes every row whose name contains the marker anywhere.
                        if(projectname == string.Empty && showTests == false)
                        {
                            // Written as a literal rather than a parameter, because the marker
                            // text is fixed.
                            list.Add("NOT [ProjectName] LIKE '%TEST - DO NOT PROCESS%'");
                        }

                        // FRNumber and FQNumber filters are substring matches. For example, 12
                        // matches FR123 and AB012.
                        if (FRNumber != string.Empty)
                        {
                            // The % signs are concatenated in SQL around the bound value, so
                            // wildcard characters typed by the user stay inside the parameter.
                            list.Add("[FRNumber] LIKE '%' + @FRNumber + '%'");
                        }

                        if (FQNumber != string.Empty)
                        {
                            list.Add("[FQNumber] LIKE '%' + @FQNumber + '%'");
                        }

                        

                        //desired status
                        if (desired_Status != string.Empty)
                            list.Add("[FQStatus] = @FQStatus");

                        //amount
                        if (amount != string.Empty)
                            list.Add("[FinalFreight] like '%' + @FinalFreight + '%'");





                        // Joins the conditions into one clause. For example, a company filter plus
                        // an FRNumber filter yields " WHERE [CompanyAbbrev] = @CompanyAbbrev AND
                        // [FRNumber] LIKE '%' + @FRNumber + '%'". With no conditions there is no
                        // WHERE clause and every row is read.
                        if (list.Count == 1)
                        {
                            sqlCommand += " WHERE " + list[0];
                        }
                        else if (list.Count > 1)
                        {
                            // The first element gets WHERE and each later one gets AND. The
                            // comparison is by string value, and the condition strings added above
                            // are all different from one another.
                            foreach (string item in list)
                            {
                                if (item == list.First())
                                    sqlCommand += " WHERE " + item;
                                else
                                    sqlCommand += " AND " + item;
                            }
                        }

                        //orderby
                        string st = sortDirection == "Descending" ? "desc" : "asc";

                        // "None" falls back to sorting by ID. Any direction other than exactly
                        // "Descending" sorts ascending.
                        if (orderbyField != "None")
                        {
                            // Maps the display names Status, Type and Abbrev, in any letter case,
                            // to their column names. Any other value is used directly as a column
                            // name.
                            if (orderbyField.ToUpper() == "STATUS")
                                orderbyField = "FQStatus";

                            if (orderbyField.ToUpper() == "TYPE")
                                orderbyField = "FQNumber";

                            if (orderbyField.ToUpper() == "ABBREV")
                                orderbyField = "CompanyAbbrev";
                            
                            // The column name is bracketed with closing brackets doubled, because
                            // a column name cannot be passed as a parameter.
                            sqlCommand += string.Format(" ORDER BY [{0}] {1}", orderbyField.Replace("]", "]]"), st);
                        }
                        else
                            sqlCommand += string.Format(" ORDER BY [ID] {0}", st);

                        // All six parameters are bound on every call, even those the built SQL
                        // does not reference. Each null argument is bound as an empty string.
                        using (SqlCommand cmd = new SqlCommand(sqlCommand, sqlConnection))
                        {
                            // A null companyAbbrev is not equal to string.Empty, so it still adds
                            // the company condition, and the condition then compares against an
                            // empty string here.
                            cmd.Parameters.AddWithValue("@CompanyAbbrev", companyAbbrev ?? string.Empty);
                            cmd.Parameters.AddWithValue("@ProjectName", projectFilter ?? string.Empty);
                            cmd.Parameters.AddWithValue("@FRNumber", FRNumber ?? string.Empty);
                            cmd.Parameters.AddWithValue("@FQNumber", FQNumber ?? string.Empty);
                            cmd.Parameters.AddWithValue("@FQStatus", desired_Status ?? string.Empty);
                            cmd.Parameters.AddWithValue("@FinalFreight", amount ?? string.Empty);

                            // The reader, command and connection are disposed by their using
                            // blocks on every exit path, including the early returns inside the
                            // loop.
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    // Every column except ID and OrderAmount goes through ToString
                                    // and Trim, so a NULL column becomes an empty string.
                                    // ProjectName is also upper-cased.
                                    while (dataReader.Read())
                                    {
                                        // A NULL ID or OrderAmount reads as DBNull, so the check
                                        // compares with DBNull.Value and falls back to -1 or 0.
                                        FreightQuoteRecordExt data = new FreightQuoteRecordExt
                                        {                                            
                                            ID = dataReader["ID"] != DBNull.Value ? Convert.ToInt32(dataReader["ID"].ToString().Trim()) : -1,
                                            FRNumber = dataReader["FRNumber"].ToString().Trim(),
                                            FQNumber = dataReader["FQNumber"].ToString().Trim(),
                                            PurchaseID = dataReader["PurchaseID"].ToString().Trim(),
                                            OrderID = dataReader["OrderID"].ToString().Trim(),
                                            ProjectName = dataReader["ProjectName"].ToString().ToUpper().Trim(),
                                            Date = dataReader["Date"].ToString().Trim(),
                                            CompanyName = dataReader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = dataReader["CompanyAbbrev"].ToString().Trim(),
                                            CompanyAccountNum = dataReader["CompanyAccountNum"].ToString().Trim(),
                                            ContactID = dataReader["ContactID"].ToString().Trim(),
                                            ContactFirstName = dataReader["ContactFirstName"].ToString().Trim(),
                                            ContactLastName = dataReader["ContactLastName"].ToString().Trim(),
                                            ContactEmail = dataReader["ContactEmail"].ToString().Trim(),
                                            Carrier = dataReader["Carrier"].ToString().Trim(),
                                            StateTerritory = dataReader["StateTerritory"].ToString().Trim(),
                                            OrderAmount = dataReader["OrderAmount"] != DBNull.Value ? Convert.ToDouble(dataReader["OrderAmount"].ToString().Trim()) : 0, 
                                            Notes = dataReader["Notes"].ToString().Trim(),
                                            FQNotes = dataReader["FQNotes"].ToString().Trim(),
                                            FQStatus = dataReader["FQStatus"].ToString().Trim(),
                                        };

                                        // FQAmount and FinalFreight are parsed leniently. TryParse
                                        // sets its output to 0 when the text is empty or not a
                                        // number in the current culture, so a bad value reads as 0
                                        // instead of throwing.
                                        string fqAmountText = dataReader["FQAmount"].ToString().Trim();String finalFreightText = dataReader["FinalFreight"].ToString().Trim();
                                        double fqAmount;
                                        double.TryParse(fqAmountText, out fqAmount);
                                        double finalFreight;
                                        double.TryParse(finalFreightText, out finalFreight);
                                        data.FQAmount = fqAmount;
                                        data.FinalFreight = finalFreight;

                                        // The three extra lookups run while this reader is still
                                        // open, once per row and in a fixed order, all keyed by
                                        // the row's FRNumber.
                                        if(getAllData == true)
                                        {
                                            // A null from any lookup discards every quote read so
                                            // far. The method returns null after setting
                                            // ErrorMessage, which tells the caller which lookup
                                            // failed.
                                            data.PurchasesPartsList = GetFreightQuotesDetails("FreightQuotesDetails", "Key", data.FRNumber);
                                            if (data.PurchasesPartsList == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesDetails Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }

                                            data.ShippingData = GetFreightQuotesShipData("FreightQuotesShipData", "Key", data.FRNumber);
                                            if (data.ShippingData == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesShipData Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }

                                            data.DesignTabInfoList = GetFreightQuotesDesignTabs("FreightQuotesDesignTabs", "FreightQuotesComponents", "Key", data.FRNumber);
                                            if (data.DesignTabInfoList == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesDesignTabs Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }
                                        }                                        



                                        // Rows whose FRNumber has already been added are skipped.
                                        // This also covers an empty FRNumber: only the first such
                                        // row is kept.
                                        if (!FreightQuotes.ContainsKey(data.FRNumber))
                                            FreightQuotes.Add(data.FRNumber, data);
                                    }
                                }
                            }
                        }
                    }

                    // The date filter runs in memory after the connection block has ended, and
                    // only when both bounds differ from default(DateTime). A single bound on its
                    // own is ignored.
                    if (FromDate != new DateTime() && ToDate != new DateTime())
                    {
                        if (dateSort != string.Empty)
                        {
                            // Only the value "Date" filters here. Any other non-empty dateSort
                            // value leaves the dictionary as the query returned it.
                            switch (dateSort)
                            {
                                case "Date":
                                    // Both bounds are inclusive and compare full DateTime values.
                                    // A ToDate at midnight therefore excludes records later on
                                    // that day.
                                    var quotesInRange = FreightQuotes.Values.Where(data => (data.DateTime >= FromDate && data.DateTime <= ToDate)).ToList();

                                    Dictionary<string, FreightQuoteRecordExt> sortedValues = new Dictionary<string, FreightQuoteRecordExt>();
                                    foreach (var item in quotesInRange)
                                    {
                                        if (!sortedValues.ContainsKey(item.FRNumber))
                                            sortedValues.Add(item.FRNumber, item);
                                    }

                                    FreightQuotes = sortedValues;

                                    break;
                            }
                        }
                        else
                        {
                            // An empty dateSort applies the same inclusive range filter as the
                            // "Date" case, then rebuilds the dictionary from the matches.
                            var dateList = FreightQuotes.Values.Where(data => (data.DateTime >= FromDate && data.DateTime <= ToDate)).ToList();

                            Dictionary<string, FreightQuoteRecordExt> sortedValues = new Dictionary<string, FreightQuoteRecordExt>();
                            foreach (var item in dateList)
                            {
                                if (!sortedValues.ContainsKey(item.FRNumber))
                                    sortedValues.Add(item.FRNumber, item);
                            }

                            FreightQuotes = sortedValues;
                        }
                    }
                }
            }
            catch
            {
                // Any exception, including a failed Convert on ID or OrderAmount or a null
                // argument that is dereferenced, ends up here and returns null.
                Console.WriteLine("Error in function GetFreightQuotesByCompany");
                return null;
            }

            // The caller receives either the filtered dictionary or, when the open failed, the
            // empty one created at the top.
            return FreightQuotes;
        }

        /// <summary>
        /// Returns each distinct trimmed FRNumber in the table, in the order the reader first
        /// returns them, with no filtering and no sorting. Returns null on any exception and an
        /// empty list when the connection does not open.
        /// </summary>
        internal static List<string> GetFRNumbers(string tablename)
        {
            List<string> FRNumbersList = new List<string>();
            try
            {
                // Same connection pattern as the other readers: the new connection is stored in
                // the shared static field before it is opened.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // The table is named as [database].[dbo].[table] with closing brackets
                        // doubled. This avoids the USE statement that GetFreightQuotesByCompany
                        // relies on.
                        using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + _DBDC + "].[dbo].[" + tablename.Replace("]", "]]") + "]", sqlConnection))
                        {
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // A NULL FRNumber becomes an empty string, so at most one
                                        // empty entry appears in the list.
                                        string number = dataReader["FRNumber"].ToString().Trim();

                                        // List.Contains keeps only the first occurrence, so the
                                        // list holds no duplicates and keeps first-seen order.
                                        if (!FRNumbersList.Contains(number))
                                            FRNumbersList.Add(number);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine("Error in function GetFRNumbers");
                return null;
            }

            return FRNumbersList;
        }
        /// <summary>
        /// Reads every row of the table with no filter or sort and maps it like
        /// GetFreightQuotesByCompany does. Rows are keyed by FRNumber, with the first row for each
        /// number kept.
        /// </summary>
        internal static Dictionary<string, FreightQuoteRecordExt> GetFreightQuotes(string tablename, bool getAllData)
        {
            Dictionary<string, FreightQuoteRecordExt> FreightQuotes = new Dictionary<string, FreightQuoteRecordExt>();

            try
            {
                // The shared field is overwritten here, just as in the other readers.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // Without an ORDER BY, which row counts as first for a repeated FRNumber
                        // depends on the order the server returns rows.
                        using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + _DBDC + "].[dbo].[" + tablename.Replace("]", "]]") + "]", sqlConnection))
                        {
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // Each string column is trimmed, and ProjectName is
                                        // upper-cased, so records from this overload compare the
                                        // same way as those from the filtered reader.
                                        FreightQuoteRecordExt data = new FreightQuoteRecordExt
                                        {
                                            ID = dataReader["ID"] != null ? Convert.ToInt32(dataReader["ID"].ToString().Trim()) : -1,
                                            FRNumber = dataReader["FRNumber"].ToString().Trim(),
                                            FQNumber = dataReader["FQNumber"].ToString().Trim(),
                                            PurchaseID = dataReader["PurchaseID"].ToString().Trim(),
                                            OrderID = dataReader["OrderID"].ToString().Trim(),
                                            ProjectName = dataReader["ProjectName"].ToString().ToUpper().Trim(),
                                            Date = dataReader["Date"].ToString().Trim(),
                                            CompanyName = dataReader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = dataReader["CompanyAbbrev"].ToString().Trim(),
                                            CompanyAccountNum = dataReader["CompanyAccountNum"].ToString().Trim(),
                                            ContactID = dataReader["ContactID"].ToString().Trim(),
                                            ContactFirstName = dataReader["ContactFirstName"].ToString().Trim(),
                                            ContactLastName = dataReader["ContactLastName"].ToString().Trim(),
                                            ContactEmail = dataReader["ContactEmail"].ToString().Trim(),
                                            Carrier = dataReader["Carrier"].ToString().Trim(),                                           
                                            StateTerritory = dataReader["StateTerritory"].ToString().Trim(),
                                            OrderAmount = dataReader["OrderAmount"] != null ? Convert.ToDouble(dataReader["OrderAmount"].ToString().Trim()) : 0,
                                            Notes = dataReader["Notes"].ToString().Trim(),
                                            FQNotes = dataReader["FQNotes"].ToString().Trim(),
                                            FQStatus = dataReader["FQStatus"].ToString().Trim(),
                                        };

                                        // A value that fails to parse leaves FQAmount or
                                        // FinalFreight at 0, as in the filtered reader.
                                        string fqAmountText = dataReader["FQAmount"].ToString().Trim();
                                        string finalFreightText = dataReader["FinalFreight"].ToString().Trim();
                                        double fqAmount;
                                        double.TryParse(fqAmountText, out fqAmount);
                                        double finalFreight;
                                        double.TryParse(finalFreightText, out finalFreight);
                                        data.FQAmount = fqAmount;
                                        data.FinalFreight = finalFreight;

                                        // When getAllData is set, the per-quote details, ship data
                                        // and design tabs are loaded in that order. The first null
                                        // result aborts the whole read with null and sets
                                        // ErrorMessage.
                                        if (getAllData == true)
                                        {
                                            data.PurchasesPartsList = GetFreightQuotesDetails("FreightQuotesDetails", "Key", data.FRNumber);
                                            if (data.PurchasesPartsList == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesDetails Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }

                                            data.ShippingData = GetFreightQuotesShipData("FreightQuotesShipData", "Key", data.FRNumber);
                                            if (data.ShippingData == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesShipData Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }

                                            data.DesignTabInfoList = GetFreightQuotesDesignTabs("FreightQuotesDesignTabs", "FreightQuotesComponents", "Key", data.FRNumber);
                                            if (data.DesignTabInfoList == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesDesignTabs Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }
                                        }                                        

                                        // Later rows with an FRNumber already present are
                                        // discarded.
                                        if (!FreightQuotes.ContainsKey(data.FRNumber))
                                            FreightQuotes.Add(data.FRNumber, data);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Both GetFreightQuotes overloads write the same console text, so the message does
                // not show which one failed.
                Console.WriteLine("Error in function GetFreightQuotes");
                return null;
            }

            return FreightQuotes;
        }

        /// <summary>
        /// Same as the table-wide overload, but the rows are limited by a parameterized match on
        /// the distributor's Company_Name_Abbrev. A null distributor throws when it is
        /// dereferenced, and the catch turns that into a null result.
        /// </summary>
        internal static Dictionary<string, FreightQuoteRecordExt> GetFreightQuotes(string tablename, DistributorCompany distributor, bool getAllData)
        {
            Dictionary<string, FreightQuoteRecordExt> FreightQuotes = new Dictionary<string, FreightQuoteRecordExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // The company condition is an exact = comparison, unlike the substring
                        // filters in GetFreightQuotesByCompany.
                        using (SqlCommand cmd = new SqlCommand(string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [CompanyAbbrev] = @CompanyAbbrev", _DBDC, tablename.Replace("]", "]]")), sqlConnection))
                        {
                            // A null abbreviation is bound as an empty string, so only rows with
                            // an empty CompanyAbbrev can match.
                            cmd.Parameters.AddWithValue("@CompanyAbbrev", distributor.Company_Name_Abbrev ?? string.Empty);

                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        FreightQuoteRecordExt data = new FreightQuoteRecordExt
                                        {
                                            ID = dataReader["ID"] != null ? Convert.ToInt32(dataReader["ID"].ToString().Trim()) : -1,
                                            FRNumber = dataReader["FRNumber"].ToString().Trim(),
                                            FQNumber = dataReader["FQNumber"].ToString().Trim(),
                                            PurchaseID = dataReader["PurchaseID"].ToString().Trim(),
                                            OrderID = dataReader["OrderID"].ToString().Trim(),
                                            ProjectName = dataReader["ProjectName"].ToString().ToUpper().Trim(),
                                            Date = dataReader["Date"].ToString().Trim(),
                                            CompanyName = dataReader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = dataReader["CompanyAbbrev"].ToString().Trim(),
                                            CompanyAccountNum = dataReader["CompanyAccountNum"].ToString().Trim(),
                                            ContactID = dataReader["ContactID"].ToString().Trim(),
                                            ContactFirstName = dataReader["ContactFirstName"].ToString().Trim(),
                                            ContactLastName = dataReader["ContactLastName"].ToString().Trim(),
                                            ContactEmail = dataReader["ContactEmail"].ToString().Trim(),
                                            Carrier = dataReader["Carrier"].ToString().Trim(),                                            
                                            StateTerritory = dataReader["StateTerritory"].ToString().Trim(),
                                            OrderAmount = dataReader["OrderAmount"] != null ? Convert.ToDouble(dataReader["OrderAmount"].ToString().Trim()) : 0,
                                            Notes = dataReader["Notes"].ToString().Trim(),
                                            FQNotes = dataReader["FQNotes"].ToString().Trim(),
                                            FQStatus = dataReader["FQStatus"].ToString().Trim(),
                                        };

                                        // FQAmount and FinalFreight are parsed with TryParse, so
                                        // unparseable text becomes 0.
                                        string fqAmountText = dataReader["FQAmount"].ToString().Trim();
                                        string finalFreightText = dataReader["FinalFreight"].ToString().Trim();
                                        double fqAmount;
                                        double.TryParse(fqAmountText, out fqAmount);
                                        double finalFreight;
                                        double.TryParse(finalFreightText, out finalFreight);
                                        data.FQAmount = fqAmount;
                                        data.FinalFreight = finalFreight;

                                        // The detail lookups run per row inside the open reader. A
                                        // null from any of them sets ErrorMessage and makes the
                                        // whole call return null.
                                        if (getAllData == true)
                                        {
                                            data.PurchasesPartsList = GetFreightQuotesDetails("FreightQuotesDetails", "Key", data.FRNumber);
                                            if (data.PurchasesPartsList == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesDetails Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }

                                            data.ShippingData = GetFreightQuotesShipData("FreightQuotesShipData", "Key", data.FRNumber);
                                            if (data.ShippingData == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesShipData Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }

                                            data.DesignTabInfoList = GetFreightQuotesDesignTabs("FreightQuotesDesignTabs", "FreightQuotesComponents", "Key", data.FRNumber);
                                            if (data.DesignTabInfoList == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesDesignTabs Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }
                                        }                                        

                                        // The first row for each FRNumber wins, and any later
                                        // duplicates are ignored.
                                        if (!FreightQuotes.ContainsKey(data.FRNumber))
                                            FreightQuotes.Add(data.FRNumber, data);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine("Error in function GetFreightQuotes");
                return null;
            }

            return FreightQuotes;
        }      

        /// <summary>
        /// Reads the rows whose given column equals fieldvalue and returns a single record. If no
        /// row matches, the blank record created on the first line comes back, not null. Null is
        /// returned only on an exception or a failed detail lookup.
        /// </summary>
        internal static FreightQuoteRecordExt GetFreightQuoteByID(string tablename, string field, string fieldvalue, bool GetDetails)
        {
            // This starting value is what the caller gets when the query returns no rows, so
            // callers must check its fields to tell "not found" from a real record.
            FreightQuoteRecordExt FreightQuote = new FreightQuoteRecordExt();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // Both the table name and the column name are bracketed with closing
                        // brackets doubled. Only the compared value is a parameter.
                        using (SqlCommand cmd = new SqlCommand(string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [{2}] = @FieldValue", _DBDC, tablename.Replace("]", "]]"), field.Replace("]", "]]")), sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@FieldValue", fieldvalue ?? string.Empty);

                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    // Each matching row replaces FreightQuote, so with several
                                    // matches the last row read is returned. Details are still
                                    // fetched for every row along the way.
                                    while (dataReader.Read())
                                    {
                                        // ID and OrderAmount compare with DBNull.Value, so a NULL
                                        // in either column yields -1 or 0 instead of a conversion
                                        // error.
                                        FreightQuote = new FreightQuoteRecordExt
                                        {
                                            ID = dataReader["ID"] != DBNull.Value ? Convert.ToInt32(dataReader["ID"].ToString().Trim()) : -1,
                                            FRNumber = dataReader["FRNumber"].ToString().Trim(),
                                            FQNumber = dataReader["FQNumber"].ToString().Trim(),
                                            PurchaseID = dataReader["PurchaseID"].ToString().Trim(),
                                            OrderID = dataReader["OrderID"].ToString().Trim(),
                                            ProjectName = dataReader["ProjectName"].ToString().ToUpper().Trim(),
                                            Date = dataReader["Date"].ToString().Trim(),
                                            CompanyName = dataReader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = dataReader["CompanyAbbrev"].ToString().Trim(),
                                            CompanyAccountNum = dataReader["CompanyAccountNum"].ToString().Trim(),
                                            ContactID = dataReader["ContactID"].ToString().Trim(),
                                            ContactFirstName = dataReader["ContactFirstName"].ToString().Trim(),
                                            ContactLastName = dataReader["ContactLastName"].ToString().Trim(),
                                            ContactEmail = dataReader["ContactEmail"].ToString().Trim(),
                                            Carrier = dataReader["Carrier"].ToString().Trim(),
                                            StateTerritory = dataReader["StateTerritory"].ToString().Trim(),
                                            OrderAmount = dataReader["OrderAmount"] != DBNull.Value ? Convert.ToDouble(dataReader["OrderAmount"].ToString().Trim()) : 0,                                            
                                            Notes = dataReader["Notes"].ToString().Trim(),
                                            FQNotes = dataReader["FQNotes"].ToString().Trim(),
                                            FQStatus = dataReader["FQStatus"].ToString().Trim(),
                                        };

                                        // Unparseable amount text leaves both values at 0.
                                        string fqAmountText = dataReader["FQAmount"].ToString().Trim();
                                        string finalFreightText = dataReader["FinalFreight"].ToString().Trim();
                                        double fqAmount;
                                        double.TryParse(fqAmountText, out fqAmount);
                                        double finalFreight;
                                        double.TryParse(finalFreightText, out finalFreight);
                                        FreightQuote.FQAmount = fqAmount;
                                        FreightQuote.FinalFreight = finalFreight;

                                        // GetDetails loads the detail list, the ship data and the
                                        // design tabs by FRNumber. Any null sets ErrorMessage and
                                        // returns null in place of the record.
                                        if (GetDetails == true)
                                        {
                                            FreightQuote.PurchasesPartsList = GetFreightQuotesDetails("FreightQuotesDetails", "Key", FreightQuote.FRNumber);
                                            if (FreightQuote.PurchasesPartsList == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesDetails Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }

                                            FreightQuote.ShippingData = GetFreightQuotesShipData("FreightQuotesShipData", "Key", FreightQuote.FRNumber);
                                            if (FreightQuote.ShippingData == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesShipData Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }

                                            FreightQuote.DesignTabInfoList = GetFreightQuotesDesignTabs("FreightQuotesDesignTabs", "FreightQuotesComponents", "Key", FreightQuote.FRNumber);
                                            if (FreightQuote.DesignTabInfoList == null)
                                            {
                                                ErrorMessage = "GetFreightQuotesDesignTabs Error. Unable to connect to the Quavivan database server.";
                                                return null;
                                            }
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
                // Returning null here lets callers tell a failure apart from the blank record
                // returned when nothing matches.
                Console.WriteLine("Error in function GetFreightQuoteByID");
                return null;
            }

            return FreightQuote;
        }

        //USER
        public static List<DistAddressBookRecord> GetAddressBookForCompanyUser(string tablename, string CompanyName, string UserName)
        {
            // Holds address book records despite its name. Rows are added in reader order with no
            // de-duplication.
            List<DistAddressBookRecord> FreightQuotes = new List<DistAddressBookRecord>();

            try
            {
                // Opens a new connection into the shared field, as the other readers do.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // Both CompanyName and UserName must match exactly for a row to be
                        // returned.
                        using (SqlCommand cmd = new SqlCommand(string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [CompanyName] = @CompanyName AND [UserName] = @UserName", _DBDC, tablename.Replace("]", "]]")), sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@CompanyName", CompanyName ?? string.Empty);
                            cmd.Parameters.AddWithValue("@UserName", UserName ?? string.Empty);

                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // The row's own CompanyName is stored, trimmed, rather
                                        // than the argument that was passed in.
                                        string cn = dataReader["CompanyName"].ToString().Trim();

                                        // A NULL ID turns into an empty string, which
                                        // Convert.ToInt32 cannot parse. The exception is caught
                                        // below and the whole call returns null.
                                        DistAddressBookRecord data = new DistAddressBookRecord
                                        {
                                            ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                                            CompanyID = dataReader["CompanyID"].ToString().Trim(),
                                            CompanyName = cn,
                                            UserName = dataReader["UserName"].ToString().Trim(),
                                            Position = dataReader["Position"].ToString().Trim(),
                                            FirstName = dataReader["FirstName"].ToString().Trim(),
                                            LastName = dataReader["LastName"].ToString().Trim(),
                                            Phone = dataReader["Phone"].ToString().Trim(),
                                            Cell = dataReader["Cell"].ToString().Trim(),
                                            Email = dataReader["Email"].ToString().Trim(),
                                        };

                                        // Only non-empty fields go through Security.Decrypt, so an
                                        // empty stored value stays empty. Every field is decrypted
                                        // with PDU.Instance.User_Name as the second argument, not
                                        // with the UserName read from the row.
                                        if (data.Position != string.Empty)
                                        {                                            
                                            data.Position = Security.Decrypt(data.Position, PDU.Instance.User_Name);
                                        }
                                        if (data.FirstName != string.Empty)
                                        {                                            
                                            data.FirstName = Security.Decrypt(data.FirstName, PDU.Instance.User_Name);
                                        }
                                        if (data.LastName != string.Empty)
                                        {                                            
                                            data.LastName = Security.Decrypt(data.LastName, PDU.Instance.User_Name);
                                        }
                                        if (data.Phone != string.Empty)
                                        {                                            
                                            data.Phone = Security.Decrypt(data.Phone, PDU.Instance.User_Name);
                                        }
                                        if (data.Cell != string.Empty)
                                        {                                            
                                            data.Cell = Security.Decrypt(data.Cell, PDU.Instance.User_Name);
                                        }
                                        if (data.Email != string.Empty)
                                        {                                            
                                            data.Email = Security.Decrypt(data.Email, PDU.Instance.User_Name);
                                        }

                                        // Each row is added after its fields are decrypted, so the
                                        // list holds the Security.Decrypt output.
                                        FreightQuotes.Add(data);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure, including one thrown from Security.Decrypt, returns null for the
                // whole list.
                Console.WriteLine("Error in function GetAddressBookForCompany");
                return null;
            }

            return FreightQuotes;
        }

        //DISTRIBUTOR
        public static List<DistAddressBookRecord> GetAddressBookForCompany1(string tablename, string CompanyName)
        {
            // Returns all address book rows for one company, with no user filter. Fields are
            // returned exactly as stored, with no call to Security.Decrypt.
            List<DistAddressBookRecord> FreightQuotes = new List<DistAddressBookRecord>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // An exact, parameterized match on CompanyName. A null name is bound as an
                        // empty string.
                        using (SqlCommand cmd = new SqlCommand(string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [CompanyName] = @CompanyName", _DBDC, tablename.Replace("]", "]]")), sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@CompanyName", CompanyName ?? string.Empty);

                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        string cn = dataReader["CompanyName"].ToString().Trim();

                                        // UserName is not read here, so it keeps whatever default
                                        // DistAddressBookRecord gives it.
                                        DistAddressBookRecord data = new DistAddressBookRecord
                                        {
                                            ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                                            CompanyID = dataReader["CompanyID"].ToString().Trim(),
                                            CompanyName = cn,
                                            Position = dataReader["Position"].ToString().Trim(),
                                            FirstName = dataReader["FirstName"].ToString().Trim(),
                                            LastName = dataReader["LastName"].ToString().Trim(),
                                            Phone = dataReader["Phone"].ToString().Trim(),
                                            Cell = dataReader["Cell"].ToString().Trim(),
                                            Email = dataReader["Email"].ToString().Trim(),
                                        };
                                        // Rows are appended in reader order, and duplicates are
                                        // kept.
                                        FreightQuotes.Add(data);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Returns null on any exception, such as a NULL ID that fails Convert.ToInt32.
                Console.WriteLine("Error in function GetAddressBookForCompany");
                return null;
            }

            return FreightQuotes;
        }

        /// <summary>
        /// Reads the whole table and groups the rows by trimmed CompanyName. For example, rows for
        /// A, B and A give A mapped to its first and third rows and B to its second. Fields are not
        /// decrypted.
        /// </summary>
        public static Dictionary<string, List<DistAddressBookRecord>> GetDistributorAddressBook1(string tablename)
        {
            // The default string comparer is case-sensitive, so company names that differ only in
            // case become separate keys.
            Dictionary<string, List<DistAddressBookRecord>> addressbook = new Dictionary<string, List<DistAddressBookRecord>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // No WHERE clause is used, so every company's rows are read in one pass.
                        using (SqlCommand cmd = new SqlCommand(string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename.Replace("]", "]]")), sqlConnection))
                        {
                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                if (dataReader != null)
                                {
                                    while (dataReader.Read())
                                    {
                                        // The trimmed company name serves both as the stored
                                        // CompanyName and as the grouping key.
                                        string cname = dataReader["CompanyName"].ToString().Trim();
                                        DistAddressBookRecord data = new DistAddressBookRecord
                                        {
                                            ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                                            CompanyID = dataReader["CompanyID"].ToString().Trim(),
                                            CompanyName = cname,
                                            UserName = dataReader["UserName"].ToString().Trim(),
                                            Position = dataReader["Position"].ToString().Trim(),
                                            FirstName = dataReader["FirstName"].ToString().Trim(),
                                            LastName = dataReader["LastName"].ToString().Trim(),
                                            Phone = dataReader["Phone"].ToString().Trim(),
                                            Cell = dataReader["Cell"].ToString().Trim(),
                                            Email = dataReader["Email"].ToString().Trim(),
                                        };

                                        // The first row for a company creates its list, and later
                                        // rows append to it in reader order.
                                        if (!addressbook.ContainsKey(cname))
                                        {
                                            addressbook.Add(cname, new List<DistAddressBookRecord>() { data });
                                        }
                                        else
                                        {
                                            addressbook[cname].Add(data);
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
                // Any exception, including a failed ID conversion on a single row, discards the
                // whole dictionary and returns null.
                Console.WriteLine("Error in function GetDistributorAddressBooks");
                return null;
            }

            // An empty dictionary means either no rows or a connection that did not open.
            return addressbook;
        }
        
    }
}
