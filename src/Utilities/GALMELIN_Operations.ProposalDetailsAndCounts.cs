/*
 * Runs read-only queries against SQL Server tables whose names the caller passes in, inside the
 * database named by _DBDC. Each lookup returns promo details, proposal time records, change-log
 * rows, proposal keys, design rows, attachment lists or per-date counts and totals. Every method
 * follows the same path: it creates a new SqlConnection in the shared sqlConnection field, which
 * each call replaces, and opens it through OpenSQLConnection. It then runs a SELECT with the table
 * name bracket-escaped and values passed as parameters, and maps each row into strings, objects or
 * dictionaries. Any exception is caught and turned into a null return, so null means failure while
 * an empty result means no matching rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Data.SqlClient;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations : object
    {
        #region Method:   GetPromoCodeFromDetailByPurchaseID(string tablename, string PartNumber, string PurchaseID)
        /// <summary>
        /// Finds the rows of the given table that match both PurchaseID and PartNumber and returns
        /// their promo as "code|discount"; for example, PromoCode "SPRING" with PromoDiscount "10"
        /// gives "SPRING|10". Rows with either value blank are ignored. When several rows qualify,
        /// the last one read wins because each overwrites PromoInfo.
        /// </summary>
        internal static string GetPromoCodeFromDetailByPurchaseID(string tablename, string PartNumber, string PurchaseID)
        {
            // Stays the empty string unless some row supplies both a code and a discount. The same
            // value is returned when OpenSQLConnection reports failure and the query never runs.
            string PromoInfo = string.Empty;

            try
            {
                // Connect and download info
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // When OpenSQLConnection returns false the query is skipped without an exception,
                // so the caller gets the empty string, not null.
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    // The using block disposes the shared connection once reading ends, so the
                    // state check after it sees the connection as that disposal left it.
                    using (sqlConnection)
                    {
                        // Only the table name is formatted into the text, because identifiers
                        // cannot be parameters. Doubling each ']' keeps a name such as a]b inside
                        // its brackets as [a]]b]. A null tablename throws on Replace, and the
                        // method then returns null.
                        string sqlQuery = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] = @PurchaseID AND [PartNumber] = @PartNumber", _DBDC, tablename.Replace("]", "]]"));
                        using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                        {
                            // A null argument is sent as an empty string, so it can only match
                            // rows holding an empty value and never rows holding NULL.
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            cmd.Parameters.AddWithValue("@PartNumber", PartNumber ?? string.Empty);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        // ToString on a DBNull column yields an empty string, so
                                        // NULL and blank values both fail the non-empty check
                                        // below.
                                        string PromoCode = dr["PromoCode"].ToString().Trim();
                                        string PromoDiscount = dr["PromoDiscount"].ToString().Trim();

                                        if (PromoCode != string.Empty && PromoDiscount != string.Empty)
                                            PromoInfo = string.Format("{0}|{1}", PromoCode, PromoDiscount);
                                    }
                                }
                            }
                        }
                    }
                }

                //Check the state of the sql connection object
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("{0}", "GetPromoCodeFromDetailByPurchaseID > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("{0}", "GetPromoCodeFromDetailByPurchaseID > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPromoCodeFromDetailByPurchaseID"));
                // Returning null instead of the empty string lets callers tell a failed lookup
                // apart from a purchase that simply has no promo.
                return null;
            }
            return PromoInfo;
        }
        #endregion

        #region Method:   GetTimeDataForProposal(string tablename, string ProposalNum)
        /// <summary>
        /// Loads every time record for one proposal, keyed by its integer ID. Date and time parts
        /// stay as trimmed strings and ProjectName is upper-cased. Only ID and TimeSeconds are
        /// converted, and a NULL or non-numeric value in either makes Convert throw, which discards
        /// all rows and returns null.
        /// </summary>
        internal static Dictionary<int, ProposalsTimeData> GetTimeDataForProposal(string tablename, string ProposalNum)
        {
            Dictionary<int, ProposalsTimeData> retList = new Dictionary<int, ProposalsTimeData>();

            try
            {
                // Connect and download info
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    string sqlQuery = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ProposalNum]=@ProposalNum", _DBDC, tablename.Replace("]", "]]"));
                    // An empty proposal number skips the query and returns an empty dictionary. A
                    // null one is not equal to the empty string, so it is still queried and sent
                    // as an empty string. The connection is disposed either way.
                    using (sqlConnection)
                    {
                        if (ProposalNum != string.Empty)
                        {
                            using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                            {
                                cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                                using (SqlDataReader dr = cmd.ExecuteReader())
                                {
                                    if (dr != null)
                                    {
                                        while (dr.Read())
                                        {
                                            // Get Data
                                            ProposalsTimeData tempData = new ProposalsTimeData()
                                            {
                                                ID = Convert.ToInt32(dr["ID"].ToString().Trim()),
                                                ProposalNum = dr["ProposalNum"].ToString().Trim(),
                                                ProjectNumber = dr["ProjectNumber"].ToString().Trim(),
                                                UserName = dr["UserName"].ToString().Trim(),
                                                MemberName = dr["MemberName"].ToString().Trim(),
                                                Department = dr["Department"].ToString().Trim(),
                                                ProjectName = dr["ProjectName"].ToString().ToUpper().Trim(),

                                                StartMonth = dr["StartMonth"].ToString().Trim(),
                                                StartDay = dr["StartDay"].ToString().Trim(),
                                                StartYear = dr["StartYear"].ToString().Trim(),
                                                EndMonth = dr["EndMonth"].ToString().Trim(),
                                                EndDay = dr["EndDay"].ToString().Trim(),
                                                EndYear = dr["EndYear"].ToString().Trim(),

                                                StartHour = dr["StartHour"].ToString().Trim(),
                                                StartMinute = dr["StartMinute"].ToString().Trim(),
                                                StartSecond = dr["StartSecond"].ToString().Trim(),
                                                StartAMPM = dr["StartAMPM"].ToString().Trim(),

                                                EndHour = dr["EndHour"].ToString().Trim(),
                                                EndMinute = dr["EndMinute"].ToString().Trim(),
                                                EndSecond = dr["EndSecond"].ToString().Trim(),
                                                EndAMPM = dr["EndAMPM"].ToString().Trim(),

                                                TimeSeconds = Convert.ToDouble(dr["TimeSeconds"].ToString().Trim()),
                                                TimeFormatted = dr["TimeFormatted"].ToString().Trim(),
                                            };

                                            // A repeated ID keeps its first row, and later
                                            // duplicates are skipped rather than letting
                                            // Dictionary.Add throw.
                                            if (!retList.ContainsKey(tempData.ID))
                                                retList.Add(tempData.ID, tempData);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Check the state of the sql connection object
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("{0}", "GetTimeDataForProposal > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("{0}", "GetTimeDataForProposal > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetTimeDataForProposal"));
                // Null is reserved for exceptions. An empty dictionary instead means no rows, an
                // empty proposal number, or a connection that did not open.
                return null;
            }

            return retList;
        }
        #endregion

        #region Method:   GetTimeDataByID(string tablename, string ID)
        /// <summary>
        /// Fetches the time record whose ID column equals the given text, mapping the same columns
        /// and conversions as GetTimeDataForProposal.
        /// </summary>
        internal static ProposalsTimeData GetTimeDataByID(string tablename, string ID)
        {
            // Starts as a default object, so a skipped query, an unopened connection or no
            // matching row all return this blank record rather than null. Callers detect absence
            // by inspecting its fields.
            ProposalsTimeData retItem = new ProposalsTimeData();

            try
            {
                // Connect and download info
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    string sqlQuery = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ID]=@ID", _DBDC, tablename.Replace("]", "]]"));
                    using (sqlConnection)
                    {
                        // An empty string and "-1" both skip the query and return the blank
                        // record. A null ID passes both tests and is queried as an empty string.
                        if (ID != string.Empty && ID != "-1")
                        {
                            using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                            {
                                cmd.Parameters.AddWithValue("@ID", ID ?? string.Empty);
                                using (SqlDataReader dr = cmd.ExecuteReader())
                                {
                                    if (dr != null)
                                    {
                                        while (dr.Read())
                                        {
                                            // Get Data
                                            ProposalsTimeData tempData = new ProposalsTimeData()
                                            {
                                                ID = Convert.ToInt32(dr["ID"].ToString().Trim()),
                                                ProposalNum = dr["ProposalNum"].ToString().Trim(),
                                                ProjectNumber = dr["ProjectNumber"].ToString().Trim(),
                                                UserName = dr["UserName"].ToString().Trim(),
                                                MemberName = dr["MemberName"].ToString().Trim(),
                                                Department = dr["Department"].ToString().Trim(),
                                                ProjectName = dr["ProjectName"].ToString().ToUpper().Trim(),

                                                StartMonth = dr["StartMonth"].ToString().Trim(),
                                                StartDay = dr["StartDay"].ToString().Trim(),
                                                StartYear = dr["StartYear"].ToString().Trim(),
                                                EndMonth = dr["EndMonth"].ToString().Trim(),
                                                EndDay = dr["EndDay"].ToString().Trim(),
                                                EndYear = dr["EndYear"].ToString().Trim(),

                                                StartHour = dr["StartHour"].ToString().Trim(),
                                                StartMinute = dr["StartMinute"].ToString().Trim(),
                                                StartSecond = dr["StartSecond"].ToString().Trim(),
                                                StartAMPM = dr["StartAMPM"].ToString().Trim(),

                                                EndHour = dr["EndHour"].ToString().Trim(),
                                                EndMinute = dr["EndMinute"].ToString().Trim(),
                                                EndSecond = dr["EndSecond"].ToString().Trim(),
                                                EndAMPM = dr["EndAMPM"].ToString().Trim(),

                                                TimeSeconds = Convert.ToDouble(dr["TimeSeconds"].ToString().Trim()),
                                                TimeFormatted = dr["TimeFormatted"].ToString().Trim(),
                                            };

                                            // Each row read overwrites the previous one, so if the
                                            // table holds duplicate IDs the last row read is
                                            // returned.
                                            retItem = tempData;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Check the state of the sql connection object
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("{0}", "GetTimeDataByID > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("{0}", "GetTimeDataByID > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetTimeDataByID"));
                // Null here comes only from an exception, for example a row whose ID or
                // TimeSeconds does not convert.
                return null;
            }

            return retItem;
        }
        #endregion

        #region Method:   GetLogEntryForProposalNum(string tablename, string ProposalNum)
        /// <summary>
        /// Returns the change-log rows for a proposal in reader order, with no de-duplication. The
        /// ProposalNum column is stored in the PurchaseID property of ChangeLogData. Date and Time
        /// are reparsed and reformatted as display strings.
        /// </summary>
        internal static List<ChangeLogData> GetLogEntryForProposalNum(string tablename, string ProposalNum)
        {
            List<ChangeLogData> retList = new List<ChangeLogData>();

            try
            {
                // Connect and download info
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    string sqlQuery = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ProposalNum]=@ProposalNum", _DBDC, tablename.Replace("]", "]]"));
                    using (sqlConnection)
                    {
                        // An empty number returns an empty list without querying. A null number is
                        // still queried as an empty string.
                        if (ProposalNum != string.Empty)
                        {
                            using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                            {
                                cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                                using (SqlDataReader dr = cmd.ExecuteReader())
                                {
                                    if (dr != null)
                                    {
                                        while (dr.Read())
                                        {
                                            // ID must convert to an int, or the whole call returns
                                            // null instead of a partial list.
                                            ChangeLogData tempData = new ChangeLogData()
                                            {
                                                ID = Convert.ToInt32(dr["ID"].ToString().Trim()),
                                                PurchaseID = dr["ProposalNum"].ToString().Trim(),
                                                UserName = dr["UserName"].ToString().Trim(),
                                                LogEntry = dr["LogEntry"].ToString().Trim(),
                                            };

                                            DateTime dtDate;
                                            // The TryParse result is not checked, so a blank or
                                            // unparseable Date leaves DateTime.MinValue, which
                                            // then shows as the culture's form of year 1, month 1,
                                            // day 1.
                                            DateTime.TryParse(dr["Date"].ToString().Trim(), out dtDate);
                                            // ToShortDateString follows the current culture, so
                                            // the stored text can differ between machines for the
                                            // same row.
                                            tempData.Date = dtDate.ToShortDateString();

                                            DateTime dtTime;
                                            // A Time value holding only a time of day parses onto
                                            // the current date, and only the time part survives
                                            // the formatting below. For example, "14:05:30"
                                            // becomes "2:05:30 PM" under en-US.
                                            DateTime.TryParse(dr["Time"].ToString().Trim(), out dtTime);
                                            // An unparseable Time leaves MinValue, which formats
                                            // as midnight in the current culture's long time
                                            // pattern.
                                            tempData.Time = dtTime.ToLongTimeString();

                                            retList.Add(tempData);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Check the state of the sql connection object
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("{0}", "GetLogEntryForProposalNum > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("{0}", "GetLogEntryForProposalNum > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetLogEntryForProposalNum"));
                return null;
            }

            return retList;
        }
        #endregion

        #region Method:   GetProposalLogEntry(string tablename, string ProposalNum)
        /// <summary>
        /// Returns the ProposalsLogType row for a proposal; with several matching rows the last one
        /// read wins. Unlike the time and change-log lookups, an empty number is still queried, and
        /// no connection state is logged afterwards. ID is kept as a string, so no row can fail on
        /// conversion.
        /// </summary>
        public static ProposalsLogType GetProposalLogEntry(string tablename, string ProposalNum)
        {
            // A new empty object, not null, is returned when no row matches or the connection does
            // not open.
            ProposalsLogType retData = new ProposalsLogType();

            try
            {
                // Connect and download info
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        string SQLQuery = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ProposalNum]=@ProposalNum", _DBDC, tablename.Replace("]", "]]"));
                        using (SqlCommand cmd = new SqlCommand(SQLQuery, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        retData = new ProposalsLogType()
                                        {
                                            ID = dr["ID"].ToString().Trim(),
                                            ProposalNum = dr["ProposalNum"].ToString().Trim(),
                                            SubmitLog = dr["SubmitLog"].ToString().Trim()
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
                Console.WriteLine(string.Format("Error in function GetProposalLogEntry"));
                return null;
            }
            return retData;
        }
        #endregion

        #region Method:   GetProposalUniqueKeys(string tablename)
        /// <summary>
        /// Collects every ProposalNum in the table, trimmed and de-duplicated, in the order first
        /// seen. There is no WHERE clause, so the whole table is read.
        /// </summary>
        public static List<string> GetProposalUniqueKeys(string tablename)
        {
            List<string> keyList = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        // Selecting only ProposalNum limits each row to the one column the loop
                        // reads.
                        string sqlQuery = string.Format("SELECT ProposalNum FROM [{0}].[dbo].[{1}]", _DBDC, tablename.Replace("]", "]]"));
                        using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                        {
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        string testKey = dr["ProposalNum"].ToString().Trim();
                                        // List.Contains is a linear, case-sensitive scan, so "p1"
                                        // and "P1" stay separate while "P1 " and "P1" merge after
                                        // trimming. The work grows with the square of the number
                                        // of distinct keys.
                                        if (!keyList.Contains(testKey))
                                            keyList.Add(testKey);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalUniqueKeys"));
                return null;
            }
            return keyList;
        }
        #endregion

        #region Method:   GetProposalOptionsUniqueKeys(string tablename, string ProposalNum)
        /// <summary>
        /// Reads only rows whose ProposalNum equals the argument, so a non-empty list shows that
        /// the number exists in the table. The server's comparison decides which rows match, while
        /// the de-duplication below is exact. Spellings the server treats as equal can therefore
        /// come back as separate entries.
        /// </summary>
        public static List<string> GetProposalOptionsUniqueKeys(string tablename, string ProposalNum)
        {
            List<string> keyList = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        string sqlQuery = string.Format("SELECT [ProposalNum] FROM [{0}].[dbo].[{1}] WHERE [ProposalNum] = @ProposalNum", _DBDC, tablename.Replace("]", "]]"));
                        using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                        {
                            // A null number is sent as an empty string, so it looks up rows whose
                            // ProposalNum is empty.
                            cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        string testKey = dr["ProposalNum"].ToString().Trim();
                                        if (!keyList.Contains(testKey))
                                            keyList.Add(testKey);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalOptionsUniqueKeys"));
                return null;
            }
            return keyList;
        }
        #endregion

        #region Method:   GetProposalDetails(string tableName, string ProposalNum)
        /// <summary>
        /// Maps each matching row to a DesignTabData, one entry per row, with no de-duplication.
        /// Several columns are renamed: StructureNum becomes StructureNumber, UZ_Width and
        /// UZ_Length become UseZoneWidth and UseZoneLength, and StructureBudget becomes Budget.
        /// Every other field keeps its column's trimmed text.
        /// </summary>
        internal static List<DesignTabData> GetProposalDetails(string tableName, string ProposalNum)
        {
            List<DesignTabData> retList = new List<DesignTabData>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        string sqlQuery = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ProposalNum]=@ProposalNum", _DBDC, tableName.Replace("]", "]]"));
                        using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    // ID is the only converted field, so a NULL or non-numeric ID
                                    // throws and the caller gets null for the whole proposal.
                                    while (dr.Read())
                                    {
                                        // Get Data
                                        int rowID = Convert.ToInt32(dr["ID"].ToString().Trim());

                                        // Create Object
                                        DesignTabData tempData = new DesignTabData()
                                        {
                                            ID = rowID,
                                            ProposalNum = dr["ProposalNum"].ToString().Trim(),
                                            StructureNumber = dr["StructureNum"].ToString().Trim(),
                                            SystemType = dr["SystemType"].ToString().Trim(),
                                            InstallationType = dr["InstallationType"].ToString().Trim(),
                                            PostMaterial = dr["PostMaterial"].ToString().Trim(),
                                            UseZoneWidth = dr["UZ_Width"].ToString().Trim(),
                                            UseZoneLength = dr["UZ_Length"].ToString().Trim(),
                                            SurfacingType = dr["SurfacingType"].ToString().Trim(),
                                            SurfacingDepth = dr["SurfacingDepth"].ToString().Trim(),
                                            AgeRange = dr["AgeRange"].ToString().Trim(),
                                            Budget = dr["StructureBudget"].ToString().Trim(),
                                            ColorScheme = dr["ColorScheme"].ToString().Trim(),
                                            Notes = dr["Notes"].ToString().Trim(),
                                        };

                                        // Add to List
                                        retList.Add(tempData);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalDetails"));
                // Any exception, including a missing column named in the mapping, ends here with
                // null rather than a partial list.
                return null;
            }
            return retList;
        }
        #endregion

        #region Method:   GetProposalFileAttachmentsExt(string tablename, string ProposalNum)
        /// <summary>
        /// Returns a proposal's attachment rows keyed by file name, with VisibleTo copied onto each
        /// object. ID, FileSize and the other fields are kept as trimmed strings, so no conversion
        /// can fail.
        /// </summary>
        internal static Dictionary<string, FileAttachmentInfoExt> GetProposalFileAttachmentsExt(string tablename, string ProposalNum)
        {
            Dictionary<string, FileAttachmentInfoExt> retList = new Dictionary<string, FileAttachmentInfoExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        string sqlQuery = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE ProposalNum = @ProposalNum", _DBDC, tablename.Replace("]", "]]"));
                        using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        string FileID = dr["ID"].ToString().Trim();
                                        string FilePurchaseID = dr["ProposalNum"].ToString().Trim();
                                        string FileFilename = dr["Filename"].ToString().Trim();
                                        string FileSize = dr["FileSize"].ToString().Trim();
                                        string FileDirName = dr["DirectoryName"].ToString().Trim();
                                        // Directory and file name are joined with a backslash:
                                        // "Docs" and "plan.pdf" give "Docs\plan.pdf". A directory
                                        // already ending in a backslash gets a second one.
                                        string FileFullPath = string.Format("{0}\\{1}", FileDirName, FileFilename);
                                        string FileVisibleTo = dr["VisibleTo"].ToString().Trim();

                                        FileAttachmentInfoExt tempData = new FileAttachmentInfoExt()
                                        {
                                            ID = FileID,
                                            PurchaseID = FilePurchaseID,
                                            Filename = FileFilename,
                                            FileSize = FileSize,
                                            DirectoryName = FileDirName,
                                            FullPath = FileFullPath,
                                            VisibleTo = FileVisibleTo
                                        };

                                        // The key is the file name alone, compared
                                        // case-sensitively. Two rows with the same name in
                                        // different directories therefore collapse to the first
                                        // one read.
                                        if (!retList.ContainsKey(tempData.Filename))
                                            retList.Add(tempData.Filename, tempData);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalFileAttachmentsExt"));
                return null;
            }
            return retList;
        }
        #endregion

        #region Method:   GetProposalFileAttachments(string tablename, string ProposalNum)
        /// <summary>
        /// Runs the same query against the given table as GetProposalFileAttachmentsExt and keys
        /// results by file name in the same way.
        /// </summary>
        internal static Dictionary<string, FileAttachmentInfoExt> GetProposalFileAttachments(string tablename, string ProposalNum)
        {
            Dictionary<string, FileAttachmentInfoExt> retList = new Dictionary<string, FileAttachmentInfoExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        string sqlQuery = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE ProposalNum = @ProposalNum", _DBDC, tablename.Replace("]", "]]"));
                        using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        string FileID = dr["ID"].ToString().Trim();
                                        string FilePurchaseID = dr["ProposalNum"].ToString().Trim();
                                        string FileFilename = dr["Filename"].ToString().Trim();
                                        string FileSize = dr["FileSize"].ToString().Trim();
                                        string FileDirName = dr["DirectoryName"].ToString().Trim();
                                        string FileFullPath = string.Format("{0}\\{1}", FileDirName, FileFilename);
                                        string FileVisibleTo = dr["VisibleTo"].ToString().Trim();

                                        FileAttachmentInfoExt tempData = new FileAttachmentInfoExt()
                                        {
                                            ID = FileID,
                                            PurchaseID = FilePurchaseID,
                                            Filename = FileFilename,
                                            FileSize = FileSize,
                                            DirectoryName = FileDirName,
                                            FullPath = FileFullPath
                                        };

                                        // The first row per file name wins, as in the other
                                        // attachment readers.
                                        if (!retList.ContainsKey(tempData.Filename))
                                            retList.Add(tempData.Filename, tempData);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalFileAttachments"));
                return null;
            }
            return retList;
        }
        #endregion

        #region Method:   GetProposalKCDFiles(string tablename, string ProposalNum)
        /// <summary>
        /// Reads whichever table tablename names, using the same column layout, path joining and
        /// file-name keying as GetProposalFileAttachmentsExt.
        /// </summary>
        internal static Dictionary<string, FileAttachmentInfoExt> GetProposalKCDFiles(string tablename, string ProposalNum)
        {
            Dictionary<string, FileAttachmentInfoExt> retList = new Dictionary<string, FileAttachmentInfoExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        string sqlQuery = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE ProposalNum = @ProposalNum", _DBDC, tablename.Replace("]", "]]"));
                        using (SqlCommand cmd = new SqlCommand(sqlQuery, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@ProposalNum", ProposalNum ?? string.Empty);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        string FileID = dr["ID"].ToString().Trim();
                                        string FilePurchaseID = dr["ProposalNum"].ToString().Trim();
                                        string FileFilename = dr["Filename"].ToString().Trim();
                                        string FileSize = dr["FileSize"].ToString().Trim();
                                        string FileDirName = dr["DirectoryName"].ToString().Trim();
                                        string FileFullPath = string.Format("{0}\\{1}", FileDirName, FileFilename);
                                        string FileVisibleTo = dr["VisibleTo"].ToString().Trim();

                                        FileAttachmentInfoExt tempData = new FileAttachmentInfoExt()
                                        {
                                            ID = FileID,
                                            PurchaseID = FilePurchaseID,
                                            Filename = FileFilename,
                                            FileSize = FileSize,
                                            DirectoryName = FileDirName,
                                            FullPath = FileFullPath,
                                            VisibleTo = FileVisibleTo
                                        };

                                        // Duplicate file names keep their first row.
                                        if (!retList.ContainsKey(tempData.Filename))
                                            retList.Add(tempData.Filename, tempData);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalFileAttachmentsExt"));
                return null;
            }
            return retList;
        }
        #endregion

        #region Method:   GetDataCounts(string tableName, bool activeOnly)
        /// <summary>
        /// Counts rows per calendar day. Keys are "M/D/YYYY" strings built from the parsed Date
        /// column without zero padding, so month 3, day 5 gives "3/5/" plus the year, and every row
        /// from one day shares a key whatever its time. With activeOnly set, only rows whose Active
        /// column equals '1' are counted.
        /// </summary>
        internal static Dictionary<string, int> GetDataCounts(string tableName, bool activeOnly)
        {
            Dictionary<string, int> retDict = new Dictionary<string, int>();

            try
            {
                // Only Date is read from each row. The active form also selects Active, but the
                // loop never reads it.
                string SQLQuery = string.Format("SELECT [Date] FROM [{0}].[dbo].[{1}]", _DBDC, tableName.Replace("]", "]]"));
                if (activeOnly)
                    SQLQuery = string.Format("SELECT [Date], [Active] FROM [{0}].[dbo].[{1}] WHERE [Active]='1'", _DBDC, tableName.Replace("]", "]]"));

                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(SQLQuery, sqlConnection))
                        {
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        string dateString = dr["Date"].ToString().Trim();

                                        DateTime dateVal;
                                        // A blank or unparseable Date leaves DateTime.MinValue, so
                                        // all such rows are counted together under the key
                                        // "1/1/1".
                                        DateTime.TryParse(dateString, out dateVal);

                                        string dateInd = string.Format("{0}/{1}/{2}", dateVal.Month, dateVal.Day, dateVal.Year);
                                        // The first row of a day starts its count at 1. For
                                        // example, three rows on one day at different times end
                                        // with a value of 3.
                                        if (!retDict.ContainsKey(dateInd))
                                            retDict.Add(dateInd, 1);
                                        else
                                            retDict[dateInd]++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetDataCounts"));
                return null;
            }
            return retDict;
        }
        #endregion

        #region Method:   GetDataCounts(string tableName, bool activeOnly, string fieldName, string fieldValue)
        /// <summary>
        /// Counts rows per exact DateTime rather than per day, optionally filtered by Active and by
        /// one column equal to a value. Rows from one day at different times get separate keys, so
        /// callers wanting daily totals must group the keys themselves.
        /// </summary>
        internal static Dictionary<DateTime, int> GetDataCounts(string tableName, bool activeOnly, string fieldName, string fieldValue)
        {
            Dictionary<DateTime, int> retDict = new Dictionary<DateTime, int>();

            try
            {
                string SQLQuery = string.Format("SELECT [Date] FROM [{0}].[dbo].[{1}]", _DBDC, tableName.Replace("]", "]]"));
                if (activeOnly)
                    SQLQuery = string.Format("SELECT [Date], [Active] FROM [{0}].[dbo].[{1}] WHERE [Active]='1'", _DBDC, tableName.Replace("]", "]]"));

                // For the Purchases table the query is rebuilt without the Active filter, so
                // activeOnly has no effect there and any field filter is joined with WHERE.
                if (tableName == "Purchases")
                {
                    SQLQuery = string.Format("SELECT [Date] FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
                }

                // The extra filter applies only when both fieldName and fieldValue are non-empty.
                // The column name is bracket-escaped into the text, while the value travels as
                // @FieldValue. A null fieldName with a non-empty fieldValue passes this test,
                // throws on Replace, and returns null.
                if (fieldName != string.Empty && fieldValue != string.Empty)
                {
                    // Finding "[Active]" in the text means a WHERE clause already exists, so the
                    // condition is chained with AND. For example, activeOnly with fieldName "Dept"
                    // gives "... WHERE [Active]='1' AND [Dept]=@FieldValue".
                    if (SQLQuery.Contains("[Active]"))
                    {
                        SQLQuery += string.Format(" AND [{0}]=@FieldValue", fieldName.Replace("]", "]]"));
                    }
                    else
                    {
                        SQLQuery += string.Format(" WHERE [{0}]=@FieldValue", fieldName.Replace("]", "]]"));
                    }
                }

                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(SQLQuery, sqlConnection))
                        {
                            // @FieldValue is attached on every call but is referenced only when
                            // the filter above was appended.
                            cmd.Parameters.AddWithValue("@FieldValue", fieldValue ?? string.Empty);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        string dateString = dr["Date"].ToString().Trim();

                                        DateTime dateVal;
                                        // Unparseable dates fall back to DateTime.MinValue and are
                                        // all counted under that one key.
                                        DateTime.TryParse(dateString, out dateVal);

                                        if (!retDict.ContainsKey(dateVal))
                                            retDict.Add(dateVal, 1);
                                        else
                                            retDict[dateVal]++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetDataCounts"));
                return null;
            }
            return retDict;
        }
        #endregion

        #region Method:   GetDataAmounts(string tableName, bool activeOnly, string fieldName, string fieldValue)
        /// <summary>
        /// Sums PurchaseTotal per exact DateTime, using the same Active, Purchases and field-filter
        /// rules as the counting overload above. Amounts are produced only for tableName
        /// "Purchases", the one query form here that selects PurchaseTotal. For any other table,
        /// reading that column throws and the method returns null.
        /// </summary>
        internal static Dictionary<DateTime, double> GetDataAmounts(string tableName, bool activeOnly, string fieldName, string fieldValue)
        {
            Dictionary<DateTime, double> retDict = new Dictionary<DateTime, double>();

            try
            {
                string SQLQuery = string.Format("SELECT [Date] FROM [{0}].[dbo].[{1}]", _DBDC, tableName.Replace("]", "]]"));
                if (activeOnly)
                    SQLQuery = string.Format("SELECT [Date], [Active] FROM [{0}].[dbo].[{1}] WHERE [Active]='1'", _DBDC, tableName.Replace("]", "]]"));

                if (tableName == "Purchases")
                {
                    // The Purchases query drops the Active filter, so activeOnly has no effect for
                    // it.
                    SQLQuery = string.Format("SELECT [Date], [PurchaseTotal] FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
                }

                if (fieldName != string.Empty && fieldValue != string.Empty)
                {
                    if (SQLQuery.Contains("[Active]"))
                    {
                        SQLQuery += string.Format(" AND [{0}]=@FieldValue", fieldName.Replace("]", "]]"));
                    }
                    else
                    {
                        SQLQuery += string.Format(" WHERE [{0}]=@FieldValue", fieldName.Replace("]", "]]"));
                    }
                }

                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(SQLQuery, sqlConnection))
                        {
                            cmd.Parameters.AddWithValue("@FieldValue", fieldValue ?? string.Empty);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        string dateString = dr["Date"].ToString().Trim();
                                        double dblVal = Convert.ToDouble(dr["PurchaseTotal"].ToString().Trim());

                                        DateTime dateVal;
                                        DateTime.TryParse(dateString, out dateVal);

                                        // Totals that share a timestamp accumulate. For example,
                                        // two rows with the same Date and totals 10.5 and 4.5
                                        // leave 15 under that key.
                                        if (!retDict.ContainsKey(dateVal))
                                            retDict.Add(dateVal, dblVal);
                                        else
                                            retDict[dateVal] += dblVal;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetDataAmounts"));
                return null;
            }
            return retDict;
        }
        #endregion

        #region Method:   GetGraphingData(string tableName, bool activeOnly)
        /// <summary>
        /// Builds both a row count and a PurchaseTotal sum per calendar day in one pass, using the
        /// same "M/D/YYYY" key as the two-argument GetDataCounts. Unlike GetDataAmounts, it selects
        /// PurchaseTotal for every table name and takes no field filter.
        /// </summary>
        internal static Dictionary<string, GraphingData> GetGraphingData(string tableName, bool activeOnly)
        {
            Dictionary<string, GraphingData> retDict = new Dictionary<string, GraphingData>();

            try
            {
                string SQLQuery = string.Format("SELECT [Date], [PurchaseTotal] FROM [{0}].[dbo].[{1}]", _DBDC, tableName.Replace("]", "]]"));
                if (activeOnly)
                    SQLQuery = string.Format("SELECT [Date], [PurchaseTotal], [Active] FROM [{0}].[dbo].[{1}] WHERE [Active]='1'", _DBDC, tableName.Replace("]", "]]"));

                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection) == true)
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand cmd = new SqlCommand(SQLQuery, sqlConnection))
                        {
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        string dateString = dr["Date"].ToString().Trim();
                                        // A blank or unparseable total becomes 0, and the row is
                                        // still counted.
                                        double.TryParse( dr["PurchaseTotal"].ToString().Trim(), out double dblVal);

                                        DateTime dateVal;
                                        DateTime.TryParse(dateString, out dateVal);

                                        // Keying by this string merges all times within a day.
                                        // Unparseable dates share the key "1/1/1".
                                        string dateInd = string.Format("{0}/{1}/{2}", dateVal.Month, dateVal.Day, dateVal.Year);
                                        if (!retDict.ContainsKey(dateInd))
                                            retDict.Add(dateInd, new GraphingData() { Count = 1, Amount = dblVal });
                                        else
                                        {
                                            // Incrementing through the indexer changes the stored
                                            // object in place, which compiles only because
                                            // GraphingData is a reference type. For example,
                                            // totals 20 and 30 on one day end as Count 2 and
                                            // Amount 50.
                                            retDict[dateInd].Count++;
                                            retDict[dateInd].Amount += dblVal;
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
                Console.WriteLine(string.Format("Error in function GetDataCounts"));
                // As in the other readers, null marks an exception and an empty dictionary marks
                // no rows.
                return null;
            }
            return retDict;
        }
        #endregion
    } // Partial Class: GALMELIN_Operations
} // Namespace: PurchaseManager.Utilities
