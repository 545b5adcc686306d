/*
 * Reads purchase and viewer records from SQL Server tables into in-memory objects: proposal
 * hyperlinks, revision histories, vault entries, viewer users and quote requests. Every method
 * follows the same path: it puts a new connection into the shared sqlConnection field, opens it
 * through OpenSQLConnection, runs one SELECT against a table named by the caller in the _DBDC
 * database, and maps each row by column name into HyperlinkType, Revisions, PlayViewerUser or
 * PurchaseVault objects. Results come back as lists, or as dictionaries keyed by PurchaseID, and
 * two methods then narrow their list by date in memory. Any exception is swallowed, logged as a
 * fixed console line and turned into a null return, while a connection that fails to open yields
 * an empty result instead.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

using SQLTables;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        #region Proposal Hyperlinks
        /// <summary>
        /// Returns the hyperlink rows whose ProposalNum column equals the argument, mapping
        /// ProposalNum to Key and trimming each text value. A null ProposalNum is sent as an empty
        /// string, so it matches only rows with an empty ProposalNum. Returns null on any
        /// exception, and an empty list when the connection could not be opened or no row matched.
        /// </summary>
        internal static List<HyperlinkType> GetProposalHyperlinks(string tablename, string ProposalNum)
        {
            // Created before the try so that callers get this non-null empty list when
            // OpenSQLConnection reports failure; only the catch path returns null.
            List<HyperlinkType> results = new List<HyperlinkType>();
            try
            {
                // The connection goes into the class-level sqlConnection field rather than a
                // local, so after this call the field refers to this method's connection; each
                // method in this class overwrites it the same way.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // When OpenSQLConnection returns false, the query is skipped entirely and control
                // falls through to return the empty list.
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    // Wrapping the already-opened field in using disposes and closes the
                    // connection when the block ends, including when the reader or the row mapping
                    // throws.
                    using (sqlConnection)
                    {
                        // The table name is written straight into the text, because SQL parameters
                        // cannot stand for identifiers, while the ProposalNum value goes through
                        // @ProposalNum; _DBDC fills the database part of the three-part name.
                        string command = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [ProposalNum] = @ProposalNum";
                        // create command and assign the query and connection from the constructor
                        using (SqlCommand cmd = new SqlCommand(command, sqlConnection))
                        {
                            // The null-coalescing matters: a parameter whose value is C# null
                            // counts as not supplied and makes the command fail, so null is turned
                            // into an empty string instead.
                            cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                            // Execute command 
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // ToString on a DBNull column gives an empty string, so a
                                        // null Name, Hyperlink or VisibleTo becomes "" rather than
                                        // null. A column missing from the result set throws
                                        // IndexOutOfRangeException, which the catch turns into a
                                        // null return.
                                        HyperlinkType row = new HyperlinkType
                                        {
                                            Key = reader["ProposalNum"].ToString().Trim(),
                                            Name = reader["Name"].ToString().Trim(),
                                            Hyperlink = reader["Hyperlink"].ToString().Trim(),
                                            VisibleTo = reader["VisibleTo"].ToString().Trim()
                                        };
                                        // Rows are appended in the order the server returns them;
                                        // the query has no ORDER BY, so that order is not fixed.
                                        results.Add(row);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // The bare catch drops the exception details, so the caller only sees null and
                // must treat it as different from the empty list returned when nothing matched.
                Console.WriteLine(string.Format("Error in function GetProposalHyperlinks"));
                return null;
            }

            // Reached both after a successful read and when the connection did not open, so an
            // empty list means either no matching rows or no connection.
            return results;
        }
        #endregion Proposal Hyperlinks

        #region Proposal Revisions
        /// <summary>
        /// Loads the revision rows for one proposal by filtering on the ProposalNum column, but
        /// maps each row into a Revisions object carrying its PurchaseID column rather than the
        /// proposal number. A Revision value that is empty or not an integer makes Convert.ToInt32
        /// throw, and the whole call then returns null instead of skipping that row.
        /// </summary>
        internal static List<Revisions> GetRevisionsByProposalNum(string tablename, string ProposalNum)
        {
            List<Revisions> results = new List<Revisions>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // Same shape as the hyperlink query, with the identifier interpolated and
                        // the value passed as a parameter; this table must supply PurchaseID,
                        // Filename, Revision, RevBy, RevDate and RevNotes columns for the mapping
                        // below.
                        string command = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [ProposalNum] = @ProposalNum";
                        // create command and assign the query and connection from the constructor
                        using (SqlCommand cmd = new SqlCommand(command, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                            // Execute command 
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Revision is converted from trimmed text, so a stored " 3
                                        // " reads as 3, while DBNull gives "" and
                                        // Convert.ToInt32("") throws FormatException. RevDate
                                        // stays as text in whatever form ToString gives for the
                                        // column's type.
                                        Revisions row = new Revisions
                                        {
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            RevBy = reader["RevBy"].ToString().Trim(),
                                            RevDate = reader["RevDate"].ToString().Trim(),
                                            RevNotes = reader["RevNotes"].ToString().Trim()
                                        };
                                        results.Add(row);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any row that fails to convert discards every row already read, since the partial
                // list is not returned.
                Console.WriteLine(string.Format("Error in function GetRevisionsByProposalNum"));
                return null;
            }

            return results;
        }

        /// <summary>
        /// Reads every row of the table and groups them into lists keyed by the trimmed PurchaseID
        /// column, each list keeping the order in which the reader returned its rows. An empty
        /// table or a connection that did not open gives an empty dictionary; any exception gives
        /// null.
        /// </summary>
        internal static Dictionary<string, List<Revisions>> GetProposalRevisions(string tablename)
        {
            Dictionary<string, List<Revisions>> results = new Dictionary<string, List<Revisions>>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // No WHERE clause: the whole table is read into memory in one pass.
                        string command = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]";
                        // create command and assign the query and connection from the constructor
                        using (SqlCommand cmd = new SqlCommand(command, sqlConnection))
                        {
                            // Execute command 
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Same mapping as GetRevisionsByProposalNum; the trimmed
                                        // PurchaseID read here also serves as the grouping key
                                        // below.
                                        Revisions row = new Revisions
                                        {
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            RevBy = reader["RevBy"].ToString().Trim(),
                                            RevDate = reader["RevDate"].ToString().Trim(),
                                            RevNotes = reader["RevNotes"].ToString().Trim()
                                        };
                                        // The first row for a PurchaseID creates its list and
                                        // later rows append to it. Example: rows (A,1), (B,1),
                                        // (A,2) give A → [1,2] and B → [1]. Keys use the default
                                        // case-sensitive string comparison, so "a" and "A" form
                                        // separate groups, while trimming before the lookup puts
                                        // "A " and "A" into one.
                                        if (!results.ContainsKey(row.PurchaseID))
                                        {
                                            results.Add(row.PurchaseID, new List<Revisions> { row });
                                        }
                                        else
                                            results[row.PurchaseID].Add(row);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalRevisions"));
                return null;
            }

            return results;
        }
        #endregion Proposal Revisions

        #region PlayViewer

        /// <summary>
        /// Looks up a viewer by the Cypher column and returns one PlayViewerUser. The loop
        /// overwrites the same object for each matching row and rows come ordered by ID, so when
        /// several rows share a Cypher the one with the highest ID wins. With no match the caller
        /// gets a PlayViewerUser whose fields hold their default values, not null.
        /// </summary>
        internal static PlayViewerUser GetPlayViewerUserFromCypher(string tableName, string userCypher)
        {
            // Created up front so that the no-match case and the failed-open case both return this
            // blank object.
            PlayViewerUser returnData = new PlayViewerUser();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // ORDER BY [ID] is what makes the last row read, and so the one returned,
                        // the match with the largest ID.
                        using (SqlCommand cmd = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tableName}] WHERE [Cypher] = @Cypher ORDER BY [ID]", sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@Cypher", userCypher ?? string.Empty);
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // Every field is assigned on each pass, so nothing from an
                                    // earlier matching row survives into the returned object.
                                    while (reader.Read())
                                    {
                                        // ID goes through ToString first, so a DBNull ID becomes
                                        // "" and Convert.ToInt32 throws, ending in a null return.
                                        // Unlike the revision and vault methods, the text columns
                                        // here are not trimmed.
                                        returnData.ID = Convert.ToInt32(reader["ID"].ToString());
                                        returnData.UserID = reader["UserID"].ToString();
                                        returnData.Date = reader["Date"].ToString();
                                        returnData.FirstName = reader["FirstName"].ToString();
                                        returnData.LastName = reader["LastName"].ToString();
                                        returnData.Email = reader["Email"].ToString();
                                        returnData.City = reader["City"].ToString();
                                        returnData.State = reader["State"].ToString();
                                        returnData.ZipCode = reader["ZipCode"].ToString();
                                        returnData.Country = reader["Country"].ToString();
                                        returnData.Cypher = reader["Cypher"].ToString();
                                        returnData.IP = reader["IP"].ToString();
                                        returnData.IP_HostName = reader["IP_HostName"].ToString();
                                        returnData.IP_City = reader["IP_City"].ToString();
                                        returnData.IP_State = reader["IP_State"].ToString();
                                        returnData.IP_Country = reader["IP_Country"].ToString();
                                        // The flag is true only when the column's text is exactly
                                        // "1"; any other text, including the empty string from
                                        // DBNull, gives false.
                                        returnData.Promotions = reader["Promotions"].ToString() == "1" ? true : false;
                                        returnData.Active = reader["Active"].ToString() == "1" ? true : false;
                                    }
                                }
                            }
                        }
                    }
                }
                // close connection
                if (ShowConsoleMessages == true)
                {
                    // This check runs after the using block has disposed the connection, so after
                    // a successful open the state reads Closed; the messages print only when
                    // ShowConsoleMessages is true.
                    if (sqlConnection.State == ConnectionState.Closed)
                        Console.WriteLine(string.Format("GetPlayViewerUserFromCypher > Connection Closed"));
                    else if (sqlConnection.State == ConnectionState.Open)
                        Console.WriteLine(string.Format("GetPlayViewerUserFromCypher > Connection Open"));
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPlayViewerUserFromCypher"));
                return null;
            }
            return returnData;
        }

        /// <summary>
        /// Searches viewer users by an optional name and an optional date range. The name is split
        /// into first and last parts that become equality filters in SQL, while the date range is
        /// applied in memory to the rows the query returned. An empty name returns every row before
        /// date filtering; a null name makes name.Split throw, which ends in a null return.
        /// </summary>
        internal static List<PlayViewerUser> GetPlayViewerUser(string tableName, string name, DateTime FromDate, DateTime ToDate)
        {
            List<PlayViewerUser> returnData = new List<PlayViewerUser>();
            try
            {
                // results holds the raw query rows and returnData is later taken from it, so if
                // the query never runs both stay empty lists.
                List<PlayViewerUser> results = new List<PlayViewerUser>();
                List<string> optionalCommands = new List<string>();
                string firstname = string.Empty;
                string lastname = string.Empty;
                // Only the exact empty string skips parsing; a name made only of spaces still goes
                // through Split.
                if (name != string.Empty)
                {
                    // Splitting on a single space keeps empty parts, which changes how odd spacing
                    // is read: " Lee" gives ["", "Lee"], so firstname is "" and only LastName is
                    // filtered, while "Ann  Lee" with two spaces gives three parts and only "Ann"
                    // is used.
                    List<string> _names = name.Split(' ').ToList();
                    // Exactly two parts map to first and last name; one part, or three or more,
                    // uses only the first part as the first name, so "Mary Ann Lee" filters on
                    // FirstName = "Mary" alone.
                    if (_names.Count == 2)
                    {
                        firstname = _names[0].Trim();
                        lastname = _names[1].Trim();
                    }
                    else
                        firstname = _names[0].Trim();
                }

                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // This query switches the session's database with USE and then names the
                        // table without database or schema, where the other methods use three-part
                        // names; the database name is inserted without brackets.
                        string command = $"USE {_DBDC};\nSELECT * FROM [{tableName}]";

                        // Each non-empty name part adds one condition and empty parts add none, so
                        // the list holds zero, one or two entries.
                        if (firstname != string.Empty)
                            optionalCommands.Add("FirstName = @FirstName");
                        if (lastname != string.Empty)
                            optionalCommands.Add("LastName = @LastName");

                        // One condition becomes the WHERE clause; with two, the first gets WHERE
                        // and the next AND, giving "... WHERE FirstName = @FirstName AND LastName
                        // = @LastName".
                        if (optionalCommands.Count == 1)
                        {
                            command += " WHERE " + optionalCommands[0];
                        }
                        else if (optionalCommands.Count > 1)
                        {
                            foreach (string _command in optionalCommands)
                            {
                                // The comparison is by string value, which singles out the first
                                // entry here because the two possible conditions differ in text.
                                if (_command == optionalCommands.First())
                                    command += " WHERE " + _command;
                                else
                                    command += " AND " + _command;
                            }
                        }

                        using (SqlCommand cmd = new SqlCommand(command, sqlConnection))
                        {
                            // Parameters are added under the same emptiness tests that added their
                            // conditions, so every placeholder in the text has a value and no
                            // extra parameter is sent.
                            if (firstname != string.Empty)
                                cmd.Parameters.AddWithValue("@FirstName", firstname);
                            if (lastname != string.Empty)
                                cmd.Parameters.AddWithValue("@LastName", lastname);

                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // A fresh object per row, so each row becomes its own
                                        // entry, in server order since this query has no ORDER BY.
                                        PlayViewerUser newEntry = new PlayViewerUser();
                                        newEntry.ID = Convert.ToInt32(reader["ID"].ToString());
                                        newEntry.UserID = reader["UserID"].ToString();
                                        newEntry.Date = reader["Date"].ToString();
                                        newEntry.FirstName = reader["FirstName"].ToString();
                                        newEntry.LastName = reader["LastName"].ToString();
                                        newEntry.Email = reader["Email"].ToString();
                                        newEntry.City = reader["City"].ToString();
                                        newEntry.State = reader["State"].ToString();
                                        newEntry.ZipCode = reader["ZipCode"].ToString();
                                        newEntry.Country = reader["Country"].ToString();
                                        newEntry.Cypher = reader["Cypher"].ToString();
                                        newEntry.IP = reader["IP"].ToString();
                                        newEntry.IP_HostName = reader["IP_HostName"].ToString();
                                        newEntry.IP_City = reader["IP_City"].ToString();
                                        newEntry.IP_State = reader["IP_State"].ToString();
                                        newEntry.IP_Country = reader["IP_Country"].ToString();
                                        newEntry.Promotions = reader["Promotions"].ToString() == "1" ? true : false;
                                        newEntry.Active = reader["Active"].ToString() == "1" ? true : false;
                                        results.Add(newEntry);
                                    }
                                }
                            }
                        }
                    }
                }
                // close connection
                if (ShowConsoleMessages == true)
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                        Console.WriteLine(string.Format("GetPlayViewerUser > Connection Closed"));
                    else if (sqlConnection.State == ConnectionState.Open)
                        Console.WriteLine(string.Format("GetPlayViewerUser > Connection Open"));
                }

                // Without a date range the full query result is what gets returned.
                returnData = results;

                // Both bounds must differ from DateTime.MinValue for the filter to apply; if
                // either is MinValue no date filtering happens, so a caller cannot give just one
                // bound.
                if (FromDate != DateTime.MinValue && ToDate != DateTime.MinValue)
                {
                    // The range is inclusive at both ends and compares against the DateTime
                    // property of PlayViewerUser, not the Date text read from the row. Example:
                    // with ToDate at midnight, an entry at exactly that midnight is kept but one
                    // later the same day is dropped, because ToDate carries no later time.
                    var filteredResults = results.Where(data => data.DateTime >= FromDate && data.DateTime <= ToDate);
                    returnData = filteredResults.ToList();
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPlayViewerUser"));
                return null;
            }

            return returnData;
        }

        /// <summary>
        /// Returns every row of the table as PlayViewerUser objects, with the same column mapping
        /// and flag rule as the Cypher lookup. An empty table or a connection that fails to open
        /// gives an empty list; any exception, including a row whose ID is not an integer, gives
        /// null.
        /// </summary>
        internal static List<PlayViewerUser> GetAllPlayViewerUsers(string tableName)
        {
            List<PlayViewerUser> results = new List<PlayViewerUser>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // ORDER BY [ID] fixes the list order, ascending by ID.
                        using (SqlCommand cmd = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tableName}] ORDER BY [ID]", sqlConnection))
                        {
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PlayViewerUser newEntry = new PlayViewerUser();
                                        newEntry.ID = Convert.ToInt32(reader["ID"].ToString());
                                        newEntry.UserID = reader["UserID"].ToString();
                                        newEntry.Date = reader["Date"].ToString();
                                        newEntry.FirstName = reader["FirstName"].ToString();
                                        newEntry.LastName = reader["LastName"].ToString();
                                        newEntry.Email = reader["Email"].ToString();
                                        newEntry.City = reader["City"].ToString();
                                        newEntry.State = reader["State"].ToString();
                                        newEntry.ZipCode = reader["ZipCode"].ToString();
                                        newEntry.Country = reader["Country"].ToString();
                                        newEntry.Cypher = reader["Cypher"].ToString();
                                        newEntry.IP = reader["IP"].ToString();
                                        newEntry.IP_HostName = reader["IP_HostName"].ToString();
                                        newEntry.IP_City = reader["IP_City"].ToString();
                                        newEntry.IP_State = reader["IP_State"].ToString();
                                        newEntry.IP_Country = reader["IP_Country"].ToString();
                                        newEntry.Promotions = reader["Promotions"].ToString() == "1" ? true : false;
                                        newEntry.Active = reader["Active"].ToString() == "1" ? true : false;
                                        results.Add(newEntry);
                                    }
                                }
                            }
                        }
                    }
                }
                // close connection
                if (ShowConsoleMessages == true)
                {
                    // As in the other viewer methods, these state messages print only when
                    // ShowConsoleMessages is true, and by this point the connection has been
                    // disposed.
                    if (sqlConnection.State == ConnectionState.Closed)
                        Console.WriteLine(string.Format("GetAllPlayViewerUsers > Connection Closed"));
                    else if (sqlConnection.State == ConnectionState.Open)
                        Console.WriteLine(string.Format("GetAllPlayViewerUsers > Connection Open"));
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetAllPlayViewerUsers"));
                return null;
            }
            return results;
        }
        #endregion PlayViewer

        #region PlayViewerQuoteRequests
        /// <summary>
        /// Returns quote-request rows as PlayViewerUser objects, optionally filtered in SQL by a
        /// substring of Filename and in memory by an inclusive date range. This table is read for
        /// Mail, Drawings, Catalog, Message and Filename instead of the Cypher, IP, Promotions and
        /// Active columns, so those properties keep their defaults on the returned objects.
        /// </summary>
        internal static List<PlayViewerUser> GetPlayViewerQuoteRequests(string tableName, string quotenum, DateTime FromDate, DateTime ToDate)
        {
            List<PlayViewerUser> returnData = new List<PlayViewerUser>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // The clause is built whenever quotenum differs from the empty string, so
                        // null builds it too; the wildcards are joined in SQL around the
                        // parameter, so quotenum "123" matches a Filename of "Q-1234.pdf". The
                        // trailing space separates the clause from ORDER BY.
                        string optionalCommands = quotenum != string.Empty ? "WHERE [Filename] LIKE '%' + @QuoteNum + '%' " : string.Empty;
                        // With no filter, optionalCommands is empty and the text reads "...
                        // [table] ORDER BY [ID]".
                        string command = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}] {optionalCommands}ORDER BY [ID]";

                        using (SqlCommand cmd = new SqlCommand(command, sqlConnection))
                        {
                            // A null quotenum passes this test and is sent as "", so the pattern
                            // becomes '%' + '' + '%' and matches every non-null Filename.
                            // Characters such as % or _ inside quotenum act as LIKE wildcards,
                            // since the value is not escaped.
                            if (quotenum != string.Empty)
                                cmd.Parameters.AddWithValue("@QuoteNum", quotenum ?? string.Empty);

                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PlayViewerUser newEntry = new PlayViewerUser();
                                        newEntry.ID = Convert.ToInt32(reader["ID"].ToString());
                                        newEntry.UserID = reader["UserID"].ToString();
                                        newEntry.Date = reader["Date"].ToString();
                                        newEntry.FirstName = reader["FirstName"].ToString();
                                        newEntry.LastName = reader["LastName"].ToString();
                                        newEntry.Email = reader["Email"].ToString();
                                        newEntry.City = reader["City"].ToString();
                                        newEntry.State = reader["State"].ToString();
                                        newEntry.ZipCode = reader["ZipCode"].ToString();
                                        newEntry.Country = reader["Country"].ToString();
                                        // Same "1"-only rule as the other flags: any other text,
                                        // the empty string from DBNull included, gives false.
                                        newEntry.Mail = reader["Mail"].ToString() == "1" ? true : false;
                                        newEntry.Drawings = reader["Drawings"].ToString() == "1" ? true : false;
                                        newEntry.Catalog = reader["Catalog"].ToString() == "1" ? true : false;
                                        newEntry.Message = reader["Message"].ToString();
                                        newEntry.Filename = reader["Filename"].ToString();
                                        returnData.Add(newEntry);
                                    }
                                }
                            }
                        }
                    }
                }
                // close connection
                if (ShowConsoleMessages == true)
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                        Console.WriteLine(string.Format("GetPlayViewerQuoteRequests > Connection Closed"));
                    else if (sqlConnection.State == ConnectionState.Open)
                        Console.WriteLine(string.Format("GetPlayViewerQuoteRequests > Connection Open"));
                }

                // Same two-bound rule as GetPlayViewerUser: the filter applies only when neither
                // bound is DateTime.MinValue, and it runs after the query, so rows outside the
                // range are still read from the server.
                if (FromDate != DateTime.MinValue && ToDate != DateTime.MinValue)
                {
                    var filteredResults = returnData.Where(data => data.DateTime >= FromDate && data.DateTime <= ToDate);
                    returnData = filteredResults.ToList();
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPlayViewerQuoteRequests"));
                return null;
            }
            return returnData;
        }
        #endregion PlayViewerQuoteRequests

        #region Purchase Vault
        /// <summary>
        /// Maps every row of a vault table into PurchaseVault objects keyed by trimmed PurchaseID.
        /// Unlike the revision methods, which gather all rows per key, this keeps one entry per
        /// PurchaseID, the first row read for that key, and later duplicates are dropped without
        /// notice.
        /// </summary>
        internal static Dictionary<string, PurchaseVault> GetPurchaseVaultEntries(string tablename)
        {
            Dictionary<string, PurchaseVault> results = new Dictionary<string, PurchaseVault>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // No ORDER BY, so when duplicates exist, which row is kept depends on the
                        // order the server returns.
                        using (SqlCommand cmd = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]", sqlConnection))
                        {
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // UserDeletable and UserModifiable are read as integers,
                                        // so a DBNull or non-numeric value in either, as in
                                        // Revision, throws and turns the whole call into a null
                                        // return.
                                        PurchaseVault newEntry = new PurchaseVault
                                        {
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            Status = reader["Status"].ToString().Trim(),
                                            Notes = reader["Notes"].ToString().Trim(),
                                            CheckInDate = reader["CheckInDate"].ToString().Trim(),
                                            CheckIn_User = reader["CheckIn_User"].ToString().Trim(),
                                            CheckIn_Notes = reader["CheckIn_Notes"].ToString().Trim(),
                                            CheckOutDate = reader["CheckOutDate"].ToString().Trim(),
                                            CheckOut_User = reader["CheckOut_User"].ToString().Trim(),
                                            CheckOut_Notes = reader["CheckOut_Notes"].ToString().Trim(),
                                            UserDeletable = Convert.ToInt32(reader["UserDeletable"].ToString().Trim()),
                                            UserModifiable = Convert.ToInt32(reader["UserModifiable"].ToString().Trim())
                                        };
                                        // ContainsKey guards Add, which would throw
                                        // ArgumentException on a repeated key and end the call
                                        // with null.
                                        if (!results.ContainsKey(newEntry.PurchaseID))
                                        {
                                            results.Add(newEntry.PurchaseID, newEntry);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // close connection

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchaseVaultEntries > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchaseVaultEntries > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchaseVaultEntries"));
                // Null here also covers a failed conversion of Revision or either user flag on any
                // row.
                return null;
            }

            return results;
        }

        /// <summary>
        /// Fetches the vault row for one PurchaseID. If several rows match, each replaces the
        /// previous object and the last one read is returned; if none match, a blank PurchaseVault
        /// is returned, and null comes back only after an exception.
        /// </summary>
        internal static PurchaseVault GetPurchaseVaultEntryByPurchaseID(string tablename, string PurchaseID)
        {
            PurchaseVault DatabasePurchaseVaultEntry = new PurchaseVault();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE PurchaseID = @PurchaseID", sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // PurchaseID is taken from the argument, not the column,
                                        // so it is untrimmed and exactly as passed; a null
                                        // argument queries for "" but leaves PurchaseID null on
                                        // any row found.
                                        DatabasePurchaseVaultEntry = new PurchaseVault
                                        {
                                            PurchaseID = PurchaseID,
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            Status = reader["Status"].ToString().Trim(),
                                            Notes = reader["Notes"].ToString().Trim(),
                                            CheckInDate = reader["CheckInDate"].ToString().Trim(),
                                            CheckIn_User = reader["CheckIn_User"].ToString().Trim(),
                                            CheckIn_Notes = reader["CheckIn_Notes"].ToString().Trim(),
                                            CheckOutDate = reader["CheckOutDate"].ToString().Trim(),
                                            CheckOut_User = reader["CheckOut_User"].ToString().Trim(),
                                            CheckOut_Notes = reader["CheckOut_Notes"].ToString().Trim(),
                                            UserDeletable = Convert.ToInt32(reader["UserDeletable"].ToString().Trim()),
                                            UserModifiable = Convert.ToInt32(reader["UserModifiable"].ToString().Trim())
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchaseVaultEntryByPurchaseID"));
                return null;
            }

            return DatabasePurchaseVaultEntry;
        }

        /// <summary>
        /// Builds the same PurchaseID-keyed lists as GetProposalRevisions, with the same grouping
        /// and failure behavior; the difference is that its connection-state message prints
        /// whenever that point is reached, without the ShowConsoleMessages check.
        /// </summary>
        internal static Dictionary<string, List<Revisions>> GetRevisions(string tablename)
        {
            Dictionary<string, List<Revisions>> results = new Dictionary<string, List<Revisions>>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        string command = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]";
                        // create command and assign the query and connection from the constructor
                        using (SqlCommand cmd = new SqlCommand(command, sqlConnection))
                        {
                            // Execute command 
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        Revisions row = new Revisions
                                        {
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            RevBy = reader["RevBy"].ToString().Trim(),
                                            RevDate = reader["RevDate"].ToString().Trim(),
                                            RevNotes = reader["RevNotes"].ToString().Trim()
                                        };
                                        // Same rule as GetProposalRevisions: the first row for a
                                        // key creates its list and later rows append in reader
                                        // order.
                                        if (!results.ContainsKey(row.PurchaseID))
                                            results.Add(row.PurchaseID, new List<Revisions> { row });
                                        else
                                            results[row.PurchaseID].Add(row);
                                    }
                                }
                            }
                        }
                    }
                }
                // close connection
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetRevisions > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetRevisions > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetRevisions"));
                return null;
            }

            return results;
        }

        /// <summary>
        /// Returns the revision rows whose PurchaseID column equals the argument, each carrying the
        /// argument as its PurchaseID. Rows come back in server order, since no ORDER BY is given,
        /// so a caller that needs them by revision number must sort them.
        /// </summary>
        internal static List<Revisions> GetRevisionsByPurchaseID(string tablename, string PurchaseID)
        {
            List<Revisions> results = new List<Revisions>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        string command = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [PurchaseID] = @PurchaseID";
                        // create command and assign the query and connection from the constructor
                        using (SqlCommand cmd = new SqlCommand(command, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            // Execute command 
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // As in the vault lookup, PurchaseID is the untrimmed
                                        // argument, and a null argument leaves it null even though
                                        // the query matched on "".
                                        Revisions row = new Revisions
                                        {
                                            PurchaseID = PurchaseID,
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            RevBy = reader["RevBy"].ToString().Trim(),
                                            RevDate = reader["RevDate"].ToString().Trim(),
                                            RevNotes = reader["RevNotes"].ToString().Trim()
                                        };
                                        results.Add(row);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // The catch also covers a Revision that is not an integer, so one bad row discards
                // all rows already read.
                Console.WriteLine(string.Format("Error in function GetRevisionsByPurchaseID"));
                return null;
            }
            return results;
        }
        #endregion Purchase Vault
    }
}
