/*
 * Reads purchase data from SQL Server tables into in-memory collections for the rest of the class.
 * The methods share one pattern: each assigns a new SqlConnection to the shared sqlConnection
 * field and asks OpenSQLConnection to open it. It then builds a SELECT against
 * [_DBDC].[dbo].[tablename] and walks a SqlDataReader row by row, trimming each column's string
 * form before storing it. The using block around the shared field disposes the connection once
 * reading ends, and most methods then log the connection state to the console. Exceptions are
 * swallowed after a console message, and every method except GetPurchaseTimeStamps then returns
 * null, so callers must tell null (failure) apart from an empty result (no rows or a connection
 * that did not open).
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using SQLTables;
using System.Windows;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        #region SQL Querys

        /// <summary>
        /// Groups every row of the table by trimmed PurchaseID, keeping rows in the order the
        /// reader returns them. For rows (A,1),(B,1),(A,2) the result is A -&gt; [rev 1, rev 2] and
        /// B -&gt; [rev 1]. No ORDER BY is sent, so that order is whatever the server yields.
        /// </summary>
        internal static Dictionary<string, List<Revisions>> GetPurchaseRevisions(string tablename)
        {
            // Stays empty when OpenSQLConnection returns false, so an empty dictionary can mean
            // either no rows or no connection.
            Dictionary<string, List<Revisions>> dicRevs = new Dictionary<string, List<Revisions>>();
            try
            {
                // Overwrites the shared static field, as every query in this class does at its
                // start, so the field holds the connection of the most recent call.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // Disposing here closes the connection when reading ends, including when a
                    // read throws on its way to the catch below.
                    using (sqlConnection)
                    {

                        // The database and table names are spliced into the text inside square
                        // brackets rather than passed as parameters, because SQL Server does not
                        // accept parameters for object names.
                        string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);

                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // Read advances one row per pass and returns false after the
                                    // last row, so a table with no rows leaves dicRevs empty.
                                    while (reader.Read())
                                    {
                                        // Revision goes through Convert.ToInt32 on the trimmed
                                        // text, so a blank or non-numeric value throws
                                        // FormatException. The catch then turns that into a null
                                        // result for the whole call. RevDate is kept as raw text
                                        // and is not parsed.
                                        Revisions revision = new Revisions
                                        {
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            RevBy = reader["RevBy"].ToString().Trim(),
                                            RevDate = reader["RevDate"].ToString().Trim(),
                                            RevNotes = reader["RevNotes"].ToString().Trim(),
                                        };

                                        // The first row for an ID creates its list and later rows
                                        // with the same ID append to it, so no revision row is
                                        // dropped.
                                        if (!dicRevs.ContainsKey(revision.PurchaseID))
                                        {
                                            dicRevs.Add(revision.PurchaseID, new List<Revisions> { revision });
                                        }
                                        else
                                            dicRevs[revision.PurchaseID].Add(revision);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // The exception itself is discarded; only the method name reaches the console.
                Console.WriteLine(string.Format("Error in function GetPurchaseRevisions"));
                // Returning null instead of the partly filled dictionary tells the caller the read
                // failed part way.
                return null;
            }

            return dicRevs;
        }
        /// <summary>
        /// Maps each PurchaseID to its project name in upper case. Only the first row seen for an
        /// ID counts; a later row with the same ID and a different name is ignored.
        /// </summary>
        internal static Dictionary<string, string> GetPurchaseProjectNames(string tablename)
        {
            Dictionary<string, string> queryPurchases = new Dictionary<string, string>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {

                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);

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
                                        string purchaseID = reader["PurchaseID"].ToString().Trim();
                                        // Upper-cased with the current culture, the same treatment
                                        // GetPurchases gives ProjectName, so names from both
                                        // methods come out in the same case.
                                        string projectName = reader["ProjectName"].ToString().ToUpper().Trim();

                                        // The duplicate check keeps the first name. Calling Add
                                        // alone would throw ArgumentException on a repeated key
                                        // and send the whole call to the catch.
                                        if (!queryPurchases.ContainsKey(purchaseID))
                                            queryPurchases.Add(purchaseID, projectName);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchaseProjectNames"));
                // Null signals failure; an empty dictionary means no rows or no connection.
                return null;
            }
            // In the normal path this runs after the using block has disposed the connection, so
            // it prints Closed. When OpenSQLConnection returned false, it reports whatever state
            // that call left.
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetPurchaseProjectNames > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetPurchaseProjectNames > Connection Open"));
            return queryPurchases;
        }
        /// <summary>
        /// Counts third-party rows per PurchaseID into the X coordinate of a System.Windows.Point;
        /// Y starts at 0 and this method does not change it. For example, rows with ThirdParty 1,
        /// 0, 1 for one ID give X = 2.
        /// </summary>
        internal static Dictionary<string, Point> GetPurchasingDetailCounts(string tablename)
        {
            // Keyed by trimmed PurchaseID; the dictionary is returned empty if the connection does
            // not open.
            Dictionary<string, Point> queryPurchases = new Dictionary<string, Point>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {

                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);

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
                                        string purchaseID = reader["PurchaseID"].ToString().Trim();
                                        // Only the exact trimmed text "1" counts as third party;
                                        // any other text, including the empty string a NULL
                                        // produces, counts as not third party.
                                        bool isThirdParty = reader["ThirdParty"].ToString().Trim() == "1";

                                        if (!queryPurchases.ContainsKey(purchaseID))
                                        {
                                            // The first row seeds X with 1 or 0 directly, so the
                                            // count includes that row.
                                            Point pt = new Point(isThirdParty ? 1 : 0, 0);
                                            queryPurchases.Add(purchaseID, pt);
                                        }
                                        else
                                        {
                                            int isThirdPointer = isThirdParty ? 1 : 0;
                                            // Point is a struct, so pt is a copy; writing it back
                                            // into the dictionary is what makes the increment
                                            // stick.
                                            Point pt = queryPurchases[purchaseID];
                                            if (isThirdPointer != 0)
                                                pt.X += 1;
                                            queryPurchases[purchaseID] = pt;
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
                Console.WriteLine(string.Format("Error in function GetPurchasingDetailCounts"));
                return null;
            }
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetPurchasingDetailCounts > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetPurchasingDetailCounts > Connection Open"));
            return queryPurchases;
        }
        /// <summary>
        /// Returns the distinct trimmed PurchaseIDs in the order they are first read.
        /// </summary>
        internal static List<string> GetPurchaseIDList(string tablename)
        {
            List<string> queryPurchases = new List<string>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {

                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);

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
                                        // A NULL PurchaseID arrives as DBNull, whose ToString is
                                        // empty, so it appears in the list once as an empty
                                        // string.
                                        string purchaseID = reader["PurchaseID"].ToString().Trim();

                                        // Contains keeps the list free of duplicates while
                                        // preserving first-seen order.
                                        if (!queryPurchases.Contains(purchaseID))
                                            queryPurchases.Add(purchaseID);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchaseIDList"));
                return null;
            }

            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetPurchaseIDList > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetPurchaseIDList > Connection Open"));
            return queryPurchases;
        }
        internal static List<ChangeLogData> GetChangeLogForPurchaseID(string tablename, string purchaseID)
        {
            List<ChangeLogData> changeLogs = new List<ChangeLogData>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // Only the PurchaseID value is parameterized, so that value never becomes part
                    // of the SQL text.
                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID]=@PurchaseID", _DBDC, tablename);
                    if (purchaseID != string.Empty)
                    {
                        using (sqlConnection)
                        {
                            using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                            {
                                // Null is replaced by an empty string before binding, so the
                                // parameter never carries null.
                                command.Parameters.AddWithValue("@PurchaseID", (object)purchaseID ?? string.Empty);
                                using (SqlDataReader reader = command.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        while (reader.Read())
                                        {
                                            // ID goes through Convert.ToInt32 on text, so a blank
                                            // ID throws and the catch returns null for the whole
                                            // log.
                                            ChangeLogData cLog = new ChangeLogData
                                            {
                                                ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                                PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                                UserName = reader["UserName"].ToString().Trim(),
                                                LogEntry = reader["LogEntry"].ToString().Trim()
                                            };
                                            // The TryParse result is ignored. An unparsable or
                                            // NULL Date leaves dtDate at DateTime.MinValue, which
                                            // is stored in its short-date form instead of failing.
                                            // The formatting follows the current culture.
                                            DateTime.TryParse(reader["Date"].ToString().Trim(), out DateTime dtDate); cLog.Date = dtDate.ToShortDateString();
                                            // Time follows the same pattern, but only the
                                            // time-of-day part is kept, through ToLongTimeString
                                            // in the current culture. An unparsable value gives
                                            // the long-time form of midnight.
                                            DateTime.TryParse(reader["Time"].ToString().Trim(), out DateTime dtTime); cLog.Time = dtTime.ToLongTimeString();

                                            changeLogs.Add(cLog);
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
                Console.WriteLine(string.Format("Error in function GetChangeLogForPurchaseID"));
                // As elsewhere, null signals failure, while an empty list means no entries, an
                // empty ID, or a connection that did not open.
                return null;
            }
             
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetChangeLogForPurchaseID > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetChangeLogForPurchaseID > Connection Open"));
            return changeLogs;
        }
        /// <summary>
        /// Collects the distinct values of PurchaseID, ProjectNumber and ProjectPONum into the
        /// collections held by a new PurchaseUniqueKeys. It is the only public method here and the
        /// only one that selects named columns instead of *. The collections must already exist on
        /// the new object; if one is null, the NullReferenceException is caught and the method
        /// returns null.
        /// </summary>
        public static PurchaseUniqueKeys GetPurchaseUniqueKeys(string tablename)
        {
            PurchaseUniqueKeys uniqueKeys = new PurchaseUniqueKeys();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {

                    using (sqlConnection)
                    {

                        // Only these three columns are selected, so reading any other column name
                        // from this reader would throw.
                        using (SqlCommand command = new SqlCommand(string.Format("SELECT PurchaseID, ProjectNumber, ProjectPONum FROM [{0}].[dbo].[{1}]", _DBDC, tablename), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Each column is deduplicated on its own, so a blank or
                                        // NULL ProjectNumber appears at most once, as an empty
                                        // string.
                                        string purchaseIDStr = reader["PurchaseID"].ToString().Trim();
                                        if (!uniqueKeys.ExistingPurchaseIDs.Contains(purchaseIDStr))
                                            uniqueKeys.ExistingPurchaseIDs.Add(purchaseIDStr);
                                        string projectNumStr = reader["ProjectNumber"].ToString().Trim();
                                        if (!uniqueKeys.ExistingProjectNumbers.Contains(projectNumStr))
                                            uniqueKeys.ExistingProjectNumbers.Add(projectNumStr);
                                        string projectPONumStr = reader["ProjectPONum"].ToString().Trim();
                                        if (!uniqueKeys.ExistingProjectPONums.Contains(projectPONumStr))
                                            uniqueKeys.ExistingProjectPONums.Add(projectPONumStr);
                                    }
                                }
                            }
                        }
                    }
                }
                // Here the state log sits inside the try, so it is skipped when the read throws.
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchaseUniqueKeys > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchaseUniqueKeys > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchaseUniqueKeys"));
                // Null rather than a partly filled object marks the failure.
                return null;
            }
             
            return uniqueKeys;
        }
        /// <summary>
        /// Fills one PurchasesTimeStamps for the given PurchaseID. If several rows match, each row
        /// overwrites the fields, so the last row read wins. If none match, the new object is
        /// returned as constructed. The PurchaseID property is not set on the result.
        /// </summary>
        internal static PurchasesTimeStamps GetPurchaseTimeStamps(string tablename, string PurchaseID)
        {
            // Created before the try, so the catch path below can still return it.
            PurchasesTimeStamps timeStamps = new PurchasesTimeStamps();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {

                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] = @PurchaseID", _DBDC, tablename);

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            // A null PurchaseID is bound as an empty string, which matches only
                            // rows whose PurchaseID equals ''.
                            command.Parameters.AddWithValue("@PurchaseID", (object)PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        timeStamps.Date = reader["Date"].ToString().Trim();
                                        // A NULL column comes back as DBNull, whose ToString is
                                        // empty. SubmitDate therefore falls back to Date whenever
                                        // the column is NULL or blank: both "  " and NULL yield
                                        // Date's text.
                                        timeStamps.SubmitDate = reader["SubmitDate"] != null && reader["SubmitDate"].ToString().Trim() != string.Empty ? reader["SubmitDate"].ToString().Trim() : reader["Date"].ToString().Trim();
                                        // The ProjectEstShipDate column feeds the EstShipDate
                                        // property; the column and property names differ.
                                        timeStamps.EstShipDate = reader["ProjectEstShipDate"].ToString().Trim();
                                        timeStamps.HoldToDate = reader["HoldToDate"].ToString().Trim();
                                        timeStamps.AdjShipDate = reader["AdjShipDate"].ToString().Trim(); 
                                        timeStamps.StatusStart = reader["StatusStart"].ToString().Trim();
                                        timeStamps.StatusFinish = reader["StatusFinish"].ToString().Trim();
                                        timeStamps.AcceptTimestamp = reader["AcceptTimestamp"].ToString().Trim();
                                        timeStamps.DesignReviewStart = reader["DesignReviewStart"].ToString().Trim();
                                        timeStamps.DesignReviewFinish = reader["DesignReviewFinish"].ToString().Trim();
                                        timeStamps.OrderReviewStart = reader["OrderReviewStart"].ToString().Trim();
                                        timeStamps.OrderReviewFinish = reader["OrderReviewFinish"].ToString().Trim();
                                        timeStamps.ReleaseDateTime = reader["ReleaseDateTime"].ToString().Trim();
                                        timeStamps.OnDockDateTime = reader["OnDockDateTime"].ToString().Trim();
                                        timeStamps.ShipDateTime = reader["ShipDateTime"].ToString().Trim();
                                    }
                                }
                            }
                        }
                    }
                }
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchaseTimeStamps > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchaseTimeStamps > Connection Open"));
            }
            catch
            {
                // Unlike the other methods, this catch does not return null. A failure part way
                // through a row hands back an object holding only the fields assigned before the
                // exception.
                Console.WriteLine(string.Format("Error in function GetPurchaseTimeStamps"));
            }
            return timeStamps;
        }
        /// <summary>
        /// Builds a map from PurchaseID to its time stamps for every row in the table. For
        /// duplicate IDs the first row read is kept and later ones are skipped entirely, whereas
        /// GetPurchaseTimeStamps keeps the last row.
        /// </summary>
        internal static Dictionary<string, PurchasesTimeStamps> GetAllPurchaseTimeStamps(string tablename)
        {
            Dictionary<string, PurchasesTimeStamps> allPurchases = new Dictionary<string, PurchasesTimeStamps>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {

                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);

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
                                        string purchaseID = reader["PurchaseID"].ToString().Trim();

                                        // Checking first keeps Add from throwing on a repeated ID,
                                        // which would otherwise discard the whole map through the
                                        // catch.
                                        if (!allPurchases.ContainsKey(purchaseID))
                                        {
                                            // Uses the same column-to-property mapping as
                                            // GetPurchaseTimeStamps, including the SubmitDate
                                            // fallback to Date, and additionally sets PurchaseID.
                                            PurchasesTimeStamps timeStamps = new PurchasesTimeStamps
                                            {
                                                PurchaseID = purchaseID,
                                                Date = reader["Date"].ToString().Trim(),
                                                SubmitDate = reader["SubmitDate"] != null && reader["SubmitDate"].ToString().Trim() != string.Empty ? reader["SubmitDate"].ToString().Trim() : reader["Date"].ToString().Trim(),
                                                EstShipDate = reader["ProjectEstShipDate"].ToString().Trim(),
                                                HoldToDate = reader["HoldToDate"].ToString().Trim(),
                                                AdjShipDate = reader["AdjShipDate"].ToString().Trim(),
                                                StatusStart = reader["StatusStart"].ToString().Trim(),
                                                StatusFinish = reader["StatusFinish"].ToString().Trim(),
                                                AcceptTimestamp = reader["AcceptTimestamp"].ToString().Trim(),
                                                DesignReviewStart = reader["DesignReviewStart"].ToString().Trim(),
                                                DesignReviewFinish = reader["DesignReviewFinish"].ToString().Trim(),
                                                OrderReviewStart = reader["OrderReviewStart"].ToString().Trim(),
                                                OrderReviewFinish = reader["OrderReviewFinish"].ToString().Trim(),
                                                ReleaseDateTime = reader["ReleaseDateTime"].ToString().Trim(),
                                                OnDockDateTime = reader["OnDockDateTime"].ToString().Trim(),
                                                ShipDateTime = reader["ShipDateTime"].ToString().Trim()
                                            };

                                            allPurchases.Add(purchaseID, timeStamps);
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
                Console.WriteLine(string.Format("Error in function GetPurchaseTimeStamps"));
                return null;
            }
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetAllPurchaseTimeStamps > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetAllPurchaseTimeStamps > Connection Open"));
            return allPurchases;
        }
        /// <summary>
        /// Reads purchases whose Status marks them on dock, then keeps those whose OnDockDT lies
        /// between FromDate and ToDate inclusive, sorted ascending by OnDockDT. The date filter
        /// runs in memory after the connection is disposed, not in SQL.
        /// </summary>
        internal static List<PurchasesTimeStamps> GetPurchaseTimeStampsByDateRange(string tablename, DateTime FromDate, DateTime ToDate, bool ShowODA)
        {
            // The dictionary removes duplicate PurchaseIDs before the date filter; the list below
            // receives the filtered and sorted result.
            Dictionary<string, PurchasesTimeStamps> allPurchases = new Dictionary<string, PurchasesTimeStamps>();
            List<PurchasesTimeStamps> allPurchasesOnDock = new List<PurchasesTimeStamps>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // The default query matches the status 'On Dock' exactly. ShowODA widens it
                    // with LIKE to any status containing that text, such as one with extra words
                    // before or after it. ShowODA has no effect on the date filter.
                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Status]='On Dock'", _DBDC, tablename);
                    if (ShowODA)
                        queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Status] like '%On Dock%'", _DBDC, tablename);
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
                                        string purchaseID = reader["PurchaseID"].ToString().Trim();

                                        if (!allPurchases.ContainsKey(purchaseID))
                                        {
                                            // Besides the time stamps, this variant copies
                                            // ProjectName (not upper-cased here), company
                                            // abbreviation, PO and SO numbers, both totals and
                                            // Status, all as trimmed strings.
                                            PurchasesTimeStamps timeStamps = new PurchasesTimeStamps
                                            {
                                                PurchaseID = purchaseID,
                                                Date = reader["Date"].ToString().Trim(),
                                                SubmitDate = reader["SubmitDate"] != null && reader["SubmitDate"].ToString().Trim() != string.Empty ? reader["SubmitDate"].ToString().Trim() : reader["Date"].ToString().Trim(),
                                                ProjectName = reader["ProjectName"].ToString().Trim(),
                                                CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                                ProjectPONum = reader["ProjectPONum"].ToString().Trim(),
                                                SONumber = reader["SONumber"].ToString().Trim(),
                                                PurchaseTotal = reader["PurchaseTotal"].ToString().Trim(),
                                                PurchaseDPTotal = reader["PurchaseDPTotal"].ToString().Trim(),
                                                Status = reader["Status"].ToString().Trim(),
                                                EstShipDate = reader["ProjectEstShipDate"].ToString().Trim(),
                                                HoldToDate = reader["HoldToDate"].ToString().Trim(),
                                                AdjShipDate = reader["AdjShipDate"].ToString().Trim(),
                                                StatusStart = reader["StatusStart"].ToString().Trim(),
                                                StatusFinish = reader["StatusFinish"].ToString().Trim(),
                                                AcceptTimestamp = reader["AcceptTimestamp"].ToString().Trim(),
                                                DesignReviewStart = reader["DesignReviewStart"].ToString().Trim(),
                                                DesignReviewFinish = reader["DesignReviewFinish"].ToString().Trim(),
                                                OrderReviewStart = reader["OrderReviewStart"].ToString().Trim(),
                                                OrderReviewFinish = reader["OrderReviewFinish"].ToString().Trim(),
                                                ReleaseDateTime = reader["ReleaseDateTime"].ToString().Trim(),
                                                OnDockDateTime = reader["OnDockDateTime"].ToString().Trim(),
                                                ShipDateTime = reader["ShipDateTime"].ToString().Trim()
                                            };

                                            // The first row per PurchaseID wins; later duplicates
                                            // are ignored.
                                            allPurchases.Add(purchaseID, timeStamps);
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
                Console.WriteLine(string.Format("Error in function GetPurchaseTimeStampsByDateRange"));
                return null;
            }
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetPurchaseTimeStampsByDateRange > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetPurchaseTimeStampsByDateRange > Connection Open"));
            // If either bound is default(DateTime), no filtering happens and the empty list
            // created at the top is returned, not the full set. For example, with FromDate set and
            // ToDate left at default, the result is empty even though rows were read.
            if (FromDate != default && ToDate != default)
                allPurchasesOnDock = allPurchases.Values.Where(data => data.OnDockDT >= FromDate && data.OnDockDT <= ToDate).OrderBy(data => data.OnDockDT).ToList();
            return allPurchasesOnDock;
        }
        /// <summary>
        /// Loads one full purchase record into a PurchasesExt; additionalFields also reads the
        /// lock, purchase, design-tab and parts totals. The result is null on any exception, and
        /// also when the stored PurchaseID is the empty string.
        /// </summary>
        internal static PurchasesExt GetPurchases(string tablename, string PurchaseID, bool additionalFields)
        {
            // Its fields are filled only as rows are read.
            PurchasesExt singlePurchase = new PurchasesExt();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {

                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] = @PurchaseID", _DBDC, tablename);

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            // A null PurchaseID is bound as an empty string, as in the other
                            // single-ID queries.
                            command.Parameters.AddWithValue("@PurchaseID", (object)PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // Fields are overwritten on each row, so with duplicate IDs
                                    // the last row read is the one returned.
                                    while (reader.Read())
                                    {
                                        singlePurchase.PDUserName = reader["PDUserName"].ToString().Trim();
                                        singlePurchase.Flag = reader["Flag"].ToString().Trim();
                                        singlePurchase.PurchaseID = reader["PurchaseID"].ToString().Trim();
                                        singlePurchase.ReferencePurchaseID = reader["ReferencePurchaseID"].ToString().Trim();
                                        singlePurchase.SONumber = reader["SONumber"].ToString().Trim();
                                        singlePurchase.BONumber = reader["BONumber"].ToString().Trim();
                                        singlePurchase.CompanyName = reader["CompanyName"].ToString().Trim();
                                        singlePurchase.CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim();
                                        singlePurchase.ContactName = reader["ContactName"].ToString().Trim();
                                        singlePurchase.ContactPhone = reader["ContactPhone"].ToString().Trim();
                                        singlePurchase.ContactFax = reader["ContactFax"].ToString().Trim();
                                        singlePurchase.ContactCell = reader["ContactCell"].ToString().Trim();
                                        singlePurchase.ContactEmail = reader["ContactEmail"].ToString().Trim();
                                        // A NULL column arrives as DBNull, whose ToString is
                                        // empty, so a missing name ends up as an empty string.
                                        singlePurchase.SalesResponsibleFirstName = reader["SalesResponsibleFirstName"] != null ? reader["SalesResponsibleFirstName"].ToString().Trim() : string.Empty;
                                        singlePurchase.SalesResponsibleLastName = reader["SalesResponsibleLastName"] != null ? reader["SalesResponsibleLastName"].ToString().Trim() : string.Empty;
                                        // Upper-cased like the names in GetPurchaseProjectNames,
                                        // so both methods produce names in the same case.
                                        singlePurchase.ProjectName = reader["ProjectName"].ToString().ToUpper().Trim();
                                        singlePurchase.ProjectNumber = reader["ProjectNumber"].ToString().Trim();
                                        singlePurchase.OrderHold = Convert.ToInt32(reader["OrderHold"].ToString().Trim());
                                        singlePurchase.ShipPref = Convert.ToInt32(reader["ShipPref"].ToString().Trim());
                                        singlePurchase.Date = reader["Date"].ToString().Trim();
                                        singlePurchase.SubmitDate = reader["SubmitDate"] != null && reader["SubmitDate"].ToString().Trim() != string.Empty ? reader["SubmitDate"].ToString().Trim() : reader["Date"].ToString().Trim();
                                        singlePurchase.ProjectStandard = reader["ProjectStandard"].ToString().Trim();
                                        singlePurchase.ProjectType = reader["ProjectType"].ToString().Trim();
                                        singlePurchase.CustomerType = reader["CustomerType"].ToString().Trim();
                                        singlePurchase.ProjectPONum = reader["ProjectPONum"].ToString().Trim();
                                        singlePurchase.ProjectEstShipDate = reader["ProjectEstShipDate"].ToString().Trim();
                                        singlePurchase.HoldToDate = reader["HoldToDate"].ToString().Trim();
                                        singlePurchase.AdjShipDate = reader["AdjShipDate"].ToString().Trim(); 
                                        singlePurchase.ShipDateTime = reader["ShipDateTime"].ToString().Trim();
                                        singlePurchase.ShipDateCount = Convert.ToInt32(reader["ShipDateCount"].ToString().Trim()); 
                                        singlePurchase.FreightEstimate = Convert.ToDouble(reader["FreightEstimate"].ToString().Trim());
                                        singlePurchase.FreightFinal = Convert.ToDouble(reader["FreightFinal"].ToString().Trim());
                                        singlePurchase.ProjectNotes = reader["ProjectNotes"].ToString().Trim();
                                        singlePurchase.KCDFilename = reader["KCDFilename"].ToString().Trim();
                                        // Each of these flags is true only for the exact trimmed
                                        // text "1"; anything else, including NULL, gives false.
                                        singlePurchase.PlaygroundAdventures = reader["PlaygroundAdventures"].ToString().Trim() == "1";
                                        singlePurchase.HasCustom = reader["HasCustom"].ToString().Trim() == "1";
                                        singlePurchase.HasThirdParty = reader["HasThirdParty"].ToString().Trim() == "1";
                                        singlePurchase.HasPromoCodes = reader["HasPromoCodes"].ToString().Trim() == "1";
                                        singlePurchase.AwaitingParts = reader["AwaitingParts"].ToString().Trim() == "1";
                                        singlePurchase.IsBackorder = reader["IsBackorder"].ToString().Trim() == "1";
                                        singlePurchase.InternalNotes = reader["InternalNotes"].ToString().Trim();
                                        // The GeneralNotes column is stored as CustomerNotes.
                                        singlePurchase.CustomerNotes = reader["GeneralNotes"].ToString().Trim();
                                        // This raw text is replaced below by the string form of
                                        // the parsed number.
                                        singlePurchase.SurchargePercent = reader["SurchargePercent"].ToString().Trim();
                                        singlePurchase.TrackingNumber = reader["TrackingNumber"].ToString().Trim();
                                        singlePurchase.ShippingCompany = reader["ShippingCompany"].ToString().Trim();
                                        singlePurchase.PromoBoxChecked = reader["PromoBoxChecked"].ToString().Trim() == "1";
                                        singlePurchase.PromoBoxSelection = reader["PromoBoxSelection"].ToString().Trim();
                                        singlePurchase.GoodwillWarranty = reader["GoodwillWarranty"].ToString().Trim();
                                        singlePurchase.FQNumber = reader["FQNumber"].ToString().Trim();
                                        singlePurchase.Status = reader["Status"].ToString().Trim(); 
                                        singlePurchase.CCEmailName = reader["CCEmailName"].ToString().Trim();
                                        singlePurchase.CCEmailAddress = reader["CCEmailAddress"].ToString().Trim();
                                        // TryParse is used here instead of Convert, so a blank or
                                        // invalid SurchargeAmount yields 0 rather than an
                                        // exception.
                                        string surchargeAmt = reader["SurchargeAmount"] != null ? reader["SurchargeAmount"].ToString().Trim() : "0";
                                        double.TryParse(surchargeAmt, out double surchargeAmount);
                                        singlePurchase.SurchargeAmount = surchargeAmount;
                                        string surchargePct = reader["SurchargePercent"] != null ? reader["SurchargePercent"].ToString().Trim() : "0";
                                        double.TryParse(surchargePct, out double surchargePercent);
                                        // Normalizes the earlier raw text: "7.50" parses to 7.5
                                        // and is stored as "7.5", while "abc" fails to parse and
                                        // is stored as "0". Parsing and formatting both follow the
                                        // current culture.
                                        singlePurchase.SurchargePercent = surchargePercent.ToString();
                                        singlePurchase.ProjectContract = reader["ProjectContract"].ToString().Trim(); 
                                        if (additionalFields)
                                        {
                                            singlePurchase.LockTotal = Convert.ToDouble(reader["LockTotal"].ToString().Trim());
                                            singlePurchase.PurchaseTotal = Convert.ToDouble(reader["PurchaseTotal"].ToString().Trim());
                                            singlePurchase.PurchaseDPTotal = Convert.ToDouble(reader["PurchaseDPTotal"].ToString().Trim());
                                            singlePurchase.DesignTabsTotal = Convert.ToDouble(reader["DesignTabsTotal"].ToString().Trim());
                                            singlePurchase.DesignTabsDPTotal = Convert.ToDouble(reader["DesignTabsDPTotal"].ToString().Trim());
                                            singlePurchase.PartsTotal = Convert.ToDouble(reader["PartsTotal"].ToString().Trim());
                                            singlePurchase.PartsDPTotal = Convert.ToDouble(reader["PartsDPTotal"].ToString().Trim());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchases > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchases > Connection Open"));

            }
            catch (Exception Exc)
            {
                // This is the one catch here that logs the exception message along with the method
                // name.
                Console.WriteLine(string.Format("Error in function GetPurchases\n{0}", Exc.Message));
                return null;
            }

            // A record is handed back only when the PurchaseID read from the row is not the empty
            // string; otherwise the caller gets null.
            return singlePurchase.PurchaseID != string.Empty ? singlePurchase : null;
        }


        #endregion
    }
}
