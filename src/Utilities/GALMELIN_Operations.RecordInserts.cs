/*
 * Writes application records to SQL Server tables and reads one list of company names back. Each
 * insert method opens its own SqlConnection from _SQL_Connection_String, builds an INSERT whose
 * table name is bracket-quoted with every ] doubled, and binds all values as named parameters.
 * Most insert methods return an empty string on success or an error message; the change-log
 * methods return nothing and only print failures. CreateBugReportRecord calls
 * CreateBugReportFileRecord to store an attachment. CreateFreightQuote writes a quote and its
 * child rows to five tables inside one TransactionScope. GetPartReqCompanies is the one method
 * that uses the class-wide sqlConnection field rather than a local connection.
 */
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        #region Company

        /// <summary>
        /// Gets the part request companies.
        /// </summary>
        /// <param name="tablename">The tablename.</param>
        /// <returns></returns>
        internal static List<string> GetPartReqCompanies(string tablename)
        {
            // Collects company names in the order they are first seen. A name is added only if its
            // trimmed text is not already present, so "ABC " and "ABC" count as one entry.
            List<string> returnval = new List<string>();
            try
            {
                // Assigns the class-wide sqlConnection field, not a local variable, so the object
                // is shared state of the partial class. It is also the object whose state is
                // logged after the using block below.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // OpenSQLConnection decides whether the query runs at all. When it returns false,
                // the method goes straight to the state log and returns an empty list, not null.
                if (OpenSQLConnection(sqlConnection))
                {
                    // Reads from the database named by _DBDC rather than the connection's default
                    // database. Doubling ] keeps the name inside one bracket pair, so "Parts]X"
                    // becomes [Parts]]X]. A null name becomes empty and gives [], which the server
                    // rejects; that error ends in the catch.
                    string dc = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, (tablename ?? string.Empty).Replace("]", "]]"));

                    // Disposing the field here leaves it holding a disposed connection once the
                    // read is finished. Any code that uses the field again must assign a new
                    // connection first.
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(dc, sqlConnection))
                        {
                            using (SqlDataReader rdr = command.ExecuteReader())
                            {
                                if (rdr != null)
                                {
                                    while (rdr.Read())
                                    {
                                        // Every row must have a CompanyName column; a missing
                                        // column throws and the method returns null. A DBNull
                                        // value turns into an empty string through ToString, so
                                        // one empty entry can appear in the list.
                                        string company = rdr["CompanyName"].ToString().Trim();

                                        if (!returnval.Contains(company))
                                            returnval.Add(company);
                                    }
                                }
                            }
                        }
                    }
                }

                // After the using block the connection has been disposed, so this normally logs
                // Closed. It only reports the state and never changes the result.
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPartReqCompanies > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPartReqCompanies > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPartReqCompanies"));
                // Any exception from opening, querying or reading gives null rather than an empty
                // list. Callers must tell null (failure) apart from empty (no rows, or the
                // connection did not open).
                return null;
            }
            return returnval;
        }

        #endregion Company

        #region ClaimsUsers

        /// <summary>
        /// Creates the claim user.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        internal static string CreateClaimUser(string tableName, ClaimsUser user)
        {
            // Contract shared by the string-returning insert methods: an empty string means the
            // row was written, and anything else is the method name followed by the exception
            // message. Callers test for empty.
            try
            {
                // The connection is local and is disposed on every exit path, including when
                // ExecuteNonQuery throws.
                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    // The table is looked up in the dbo schema of the connection's default
                    // database, unlike the company query, which names its database. The table name
                    // is escaped the same way.
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([User_Name], [Warranty], [Goodwill], [Admin], [Active]) VALUES (@User_Name, @Warranty, @Goodwill, @Admin, @Active)", (tableName ?? string.Empty).Replace("]", "]]"));

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        // If User_Name is null, the parameter value is null. ADO.NET then treats
                        // the parameter as not supplied, the insert fails, and the error string is
                        // returned.
                        sqlCmd.Parameters.AddWithValue("@User_Name", user.User_Name);
                        // The flags are sent as the strings "1" and "0", not as bools, and the
                        // server converts them to the column type. For example, Warranty true is
                        // sent as "1".
                        sqlCmd.Parameters.AddWithValue("@Warranty", (user.Warranty) ? "1" : "0");
                        sqlCmd.Parameters.AddWithValue("@Goodwill", (user.Goodwill) ? "1" : "0");
                        sqlCmd.Parameters.AddWithValue("@Admin", (user.Admin) ? "1" : "0");
                        sqlCmd.Parameters.AddWithValue("@Active", (user.Active) ? "1" : "0");
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception error)
            {
                return string.Format("CreateClaimUser Error: {0}", error.Message);
            }

            return string.Empty;
        }

        #endregion ClaimsUsers

        #region TimeData

        /// <summary>
        /// Creates the time data record.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="ptd">The PTD.</param>
        /// <returns></returns>
        internal static string CreateTimeDataRecord(string tableName, ProposalsTimeData ptd)
        {
            try
            {
                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    // The 23 names in the column list and the 23 in the VALUES list pair up by
                    // position. A new field needs an entry in both lists and a matching
                    // AddWithValue call below.
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([UserName], [MemberName], [Department], [ProposalNum], [ProjectNumber], [ProjectName], [StartMonth], [StartDay], [StartYear], [EndMonth], [EndDay], [EndYear], [StartHour], [StartMinute], [StartSecond], [StartAMPM], [EndHour], [EndMinute], [EndSecond], [EndAMPM], [TimeSeconds], [TimeFormatted], [TimeStamp]) VALUES (@UserName, @MemberName, @Department, @ProposalNum, @ProjectNumber, @ProjectName, @StartMonth, @StartDay, @StartYear, @EndMonth, @EndDay, @EndYear, @StartHour, @StartMinute, @StartSecond, @StartAMPM, @EndHour, @EndMinute, @EndSecond, @EndAMPM, @TimeSeconds, @TimeFormatted, @TimeStamp)", (tableName ?? string.Empty).Replace("]", "]]"));

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        sqlCmd.Parameters.AddWithValue("@UserName", ptd.UserName);
                        sqlCmd.Parameters.AddWithValue("@MemberName", ptd.MemberName);
                        sqlCmd.Parameters.AddWithValue("@Department", ptd.Department);
                        sqlCmd.Parameters.AddWithValue("@ProposalNum", ptd.ProposalNum);
                        sqlCmd.Parameters.AddWithValue("@ProjectNumber", ptd.ProjectNumber);
                        sqlCmd.Parameters.AddWithValue("@ProjectName", ptd.ProjectName);
                        // The start and end dates and clock parts are stored in separate columns,
                        // each as given, with an AM/PM marker. No date arithmetic or range check
                        // happens here, so a day such as 31 in a 30-day month passes through to
                        // the server unchanged.
                        sqlCmd.Parameters.AddWithValue("@StartMonth", ptd.StartMonth);
                        sqlCmd.Parameters.AddWithValue("@StartDay", ptd.StartDay);
                        sqlCmd.Parameters.AddWithValue("@StartYear", ptd.StartYear);
                        sqlCmd.Parameters.AddWithValue("@EndMonth", ptd.EndMonth);
                        sqlCmd.Parameters.AddWithValue("@EndDay", ptd.EndDay);
                        sqlCmd.Parameters.AddWithValue("@EndYear", ptd.EndYear);
                        sqlCmd.Parameters.AddWithValue("@StartHour", ptd.StartHour);
                        sqlCmd.Parameters.AddWithValue("@StartMinute", ptd.StartMinute);
                        sqlCmd.Parameters.AddWithValue("@StartSecond", ptd.StartSecond);
                        sqlCmd.Parameters.AddWithValue("@StartAMPM", ptd.StartAMPM);
                        sqlCmd.Parameters.AddWithValue("@EndHour", ptd.EndHour);
                        sqlCmd.Parameters.AddWithValue("@EndMinute", ptd.EndMinute);
                        sqlCmd.Parameters.AddWithValue("@EndSecond", ptd.EndSecond);
                        sqlCmd.Parameters.AddWithValue("@EndAMPM", ptd.EndAMPM);
                        // TimeSeconds is stored as its ToString text, while TimeFormatted carries
                        // the display form prepared by the caller.
                        sqlCmd.Parameters.AddWithValue("@TimeSeconds", ptd.TimeSeconds.ToString());
                        sqlCmd.Parameters.AddWithValue("@TimeFormatted", ptd.TimeFormatted);
                        // A timestamp whose text is exactly "1/1/0001 12:00:00 AM" is stored as an
                        // empty string. Any other text, including the same moment written in
                        // another format, is stored unchanged.
                        sqlCmd.Parameters.AddWithValue("@TimeStamp", (ptd.TimeStamp != "1/1/0001 12:00:00 AM") ? ptd.TimeStamp.ToString() : string.Empty);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception error)
            {
                return string.Format("CreateTimeDataRecord Error: {0}", error.Message);
            }

            return string.Empty;
        }

        #endregion TimeData

        #region Bug Reports

        /// <summary>
        /// Creates the bug report record.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="brd">The BRD.</param>
        /// <param name="reply">The reply.</param>
        /// <param name="replyUser">The reply user.</param>
        /// <returns></returns>
        internal static string CreateBugReportRecord(string tableName, BugReportData brd, string reply, string replyUser)
        {
            try
            {
                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    // The 11 columns follow the same position rule as the other inserts. Reply and
                    // ReplyUser are the only two values that do not come from brd.
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([Application], [BRNumber], [Username], [Date], [Subject], [Feedback], [OriginalFeedback], [Reply], [ReplyUser], [Filename], [FileSize]) VALUES (@Application, @BRNumber, @Username, @Date, @Subject, @Feedback, @OriginalFeedback, @Reply, @ReplyUser, @Filename, @FileSize)", (tableName ?? string.Empty).Replace("]", "]]"));

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        sqlCmd.Parameters.AddWithValue("@Application", brd.Application);
                        sqlCmd.Parameters.AddWithValue("@BRNumber", brd.BRNumber);
                        sqlCmd.Parameters.AddWithValue("@Username", brd.Username);
                        // Date is converted with ToString, so the stored text follows the current
                        // culture's date format.
                        sqlCmd.Parameters.AddWithValue("@Date", brd.Date.ToString());
                        sqlCmd.Parameters.AddWithValue("@Subject", brd.Subject);
                        sqlCmd.Parameters.AddWithValue("@Feedback", brd.Feedback);
                        sqlCmd.Parameters.AddWithValue("@OriginalFeedback", brd.OriginalFeedback);
                        // The reply text and the replying user come from the method's arguments.
                        // The same report data can therefore be stored again with a different
                        // reply.
                        sqlCmd.Parameters.AddWithValue("@Reply", reply);
                        sqlCmd.Parameters.AddWithValue("@ReplyUser", replyUser);
                        sqlCmd.Parameters.AddWithValue("@Filename", brd.Filename);
                        sqlCmd.Parameters.AddWithValue("@FileSize", brd.FileSize);
                        sqlCmd.ExecuteNonQuery();
                    }
                }

                // The attachment row is written only when the filename is not empty and a file
                // object is attached. A null Filename passes the first test, because null differs
                // from the empty string. The second insert runs after the report's connection is
                // disposed, with no shared transaction, so the report row stays even if this step
                // fails.
                if (brd.Filename != string.Empty && brd.AttachedFile != null)
                {
                    // The file row shares the report's BRNumber, which links the two. Because the
                    // name is bracketed as a whole, [dbo].[BugReports.Files] is one table whose
                    // name contains a dot, not a separate schema.
                    CreateBugReportFileRecord("BugReports.Files", brd);
                }
            }
            catch (Exception error)
            {
                return string.Format("CreateBugReportRecord Error: {0}", error.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates the bug report file record.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="br">The br.</param>
        /// <returns></returns>
        internal static string CreateBugReportFileRecord(string tableName, BugReportData br)
        {
            try
            {
                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    // The attachment is stored as four columns: the report number, the name, the
                    // size and the content.
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([BRNumber], [Filename], [FileSize], [ByteArray]) VALUES (@BRNumber, @Filename, @FileSize, @ByteArray)", (tableName ?? string.Empty).Replace("]", "]]"));

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        sqlCmd.Parameters.AddWithValue("@BRNumber", br.BRNumber);
                        sqlCmd.Parameters.AddWithValue("@Filename", br.Filename);
                        sqlCmd.Parameters.AddWithValue("@FileSize", br.FileSize);
                        // br.AttachedFile must not be null here; otherwise the property access
                        // throws and the catch returns the error string. The bytes are stored as
                        // the text that Utilities.EncodeToString produces, and a null array is
                        // stored as an empty string.
                        sqlCmd.Parameters.AddWithValue("@ByteArray", (br.AttachedFile.ByteArray != null) ? Utilities.EncodeToString(br.AttachedFile.ByteArray) : string.Empty);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception error)
            {
                // Any failure, from connecting through to the insert, comes back as this message,
                // and no row is written.
                return string.Format("CreateBugReportFileRecord Error: {0}", error.Message);
            }

            return string.Empty;
        }

        #endregion Bug Reports

        #region FreightQuotes

        /// <summary>
        /// Creates the freight quote.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="fqr">The fqr.</param>
        /// <returns></returns>
        internal static bool CreateFreightQuote(string tableName, FreightQuoteRecordExt fqr)
        {
            try
            {
                // FrNum starts as the caller's FRNumber. A non-empty FRNumber is used as it is and
                // is not checked against the existing numbers.
                string FrNum = fqr.FRNumber;
                // Pauses the thread for 30 ms before the existing numbers are read, for every call
                // whether or not a number is generated.
                System.Threading.Thread.Sleep(30);

                // Reads the existing FR numbers once from the table named FreightQuotes, whatever
                // tableName is. The loop below checks new numbers against this one snapshot.
                List<string> FrNums = GetFRNumbers("FreightQuotes");

                if (fqr.FRNumber == string.Empty)
                {
                    // When FRNumber is empty, FrNum also starts empty, so the loop runs at least
                    // once. It keeps drawing until the value is not in the snapshot. For example,
                    // if the first draw 4821937 is already listed, it waits another 100 ms and
                    // draws again.
                    while (FrNum == string.Empty || FrNums.Contains(FrNum))
                    {
                        System.Threading.Thread.Sleep(100);
                        // Each draw takes at least 100 ms because the pause comes before it. The
                        // bounds passed give seven-digit numbers.
                        FrNum = Utilities.GetRandomNumber(1000000, 9999999).ToString();
                    }
                }

                // Every connection opened inside this scope enlists in its ambient transaction.
                // Nothing is committed until Complete is called at the end.
                using (var scope = new System.Transactions.TransactionScope())
                {
                // FreightQuotes Table
                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    // Each table group opens its own connection inside one transaction scope. An
                    // exception partway through returns false, and the rows written before it are
                    // rolled back.
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    // The main table name comes from tableName and is escaped. The child tables
                    // below use fixed names: FreightQuotesDesignTabs, FreightQuotesComponents,
                    // FreightQuotesDetails and FreightQuotesShipData.
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([CompanyName], [CompanyAbbrev], [CompanyAccountNum], [ContactID], [ContactFirstName], [ContactLastName], [ContactEmail], [StateTerritory], [ProjectName], [PurchaseID], [OrderID], [FRNumber], [FQNumber], [Date], [Carrier], [OrderAmount], [FQAmount], [FinalFreight], [Notes], [FQNotes], [FQStatus]) VALUES (@CompanyName, @CompanyAbbrev, @CompanyAccountNum, @ContactID, @ContactFirstName, @ContactLastName, @ContactEmail, @StateTerritory, @ProjectName, @PurchaseID, @OrderID, @FRNumber, @FQNumber, @Date, @Carrier, @OrderAmount, @FQAmount, @FinalFreight, @Notes, @FQNotes, @FQStatus)", (tableName ?? string.Empty).Replace("]", "]]"));

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        // Each header value goes through ToString, so a null field throws
                        // NullReferenceException. The scope then rolls back and the method returns
                        // false.
                        sqlCmd.Parameters.AddWithValue("@CompanyName", fqr.CompanyName.ToString());
                        sqlCmd.Parameters.AddWithValue("@CompanyAbbrev", fqr.CompanyAbbrev.ToString());
                        sqlCmd.Parameters.AddWithValue("@CompanyAccountNum", fqr.CompanyAccountNum.ToString());
                        sqlCmd.Parameters.AddWithValue("@ContactID", fqr.ContactID.ToString());
                        sqlCmd.Parameters.AddWithValue("@ContactFirstName", fqr.ContactFirstName.ToString());
                        sqlCmd.Parameters.AddWithValue("@ContactLastName", fqr.ContactLastName.ToString());
                        sqlCmd.Parameters.AddWithValue("@ContactEmail", fqr.ContactEmail.ToString());
                        sqlCmd.Parameters.AddWithValue("@StateTerritory", fqr.StateTerritory.ToString());
                        sqlCmd.Parameters.AddWithValue("@ProjectName", fqr.ProjectName.ToString());
                        // Binds the generated or supplied FrNum, not fqr.FRNumber. The same value
                        // becomes the Key of every child row and links them to this quote.
                        sqlCmd.Parameters.AddWithValue("@FRNumber", FrNum);
                        sqlCmd.Parameters.AddWithValue("@FQNumber", fqr.FQNumber.ToString());
                        sqlCmd.Parameters.AddWithValue("@PurchaseID", fqr.PurchaseID.ToString());
                        sqlCmd.Parameters.AddWithValue("@OrderID", fqr.OrderID.ToString());
                        sqlCmd.Parameters.AddWithValue("@Date", fqr.Date.ToString());
                        sqlCmd.Parameters.AddWithValue("@Carrier", fqr.Carrier.ToString());
                        sqlCmd.Parameters.AddWithValue("@OrderAmount", fqr.OrderAmount.ToString());
                        sqlCmd.Parameters.AddWithValue("@FQAmount", fqr.FQAmount.ToString());
                        sqlCmd.Parameters.AddWithValue("@FinalFreight", fqr.FinalFreight.ToString());
                        sqlCmd.Parameters.AddWithValue("@Notes", fqr.Notes.ToString());
                        sqlCmd.Parameters.AddWithValue("@FQNotes", fqr.FQNotes.ToString());
                        sqlCmd.Parameters.AddWithValue("@FQStatus", fqr.FQStatus.ToString());
                        sqlCmd.ExecuteNonQuery();
                    }
                }

                // FreightQuotesDesignTabs
                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;

                    // Writes one row per design tab, followed by that tab's component rows, all on
                    // this one connection. An empty list writes nothing to either table.
                    foreach (var dti in fqr.DesignTabInfoList)
                    {
                        sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([Key], [StructureNum], [StructureName], [SystemType], [InstallType], [PostMaterial], [UseZone], [Qty], [Price], [AdjPrice], [LockStatus], [LockDate], [ImageString]) VALUES (@Key, @StructureNum, @StructureName, @SystemType, @InstallType, @PostMaterial, @UseZone, @Qty, @Price, @AdjPrice, @LockStatus, @LockDate, @ImageString)", "FreightQuotesDesignTabs");

                        using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                        {
                            sqlCmd.Parameters.AddWithValue("@Key", FrNum);
                            // Null text fields on the tab become empty strings. PostMaterial
                            // defaults to "Steel" and Qty defaults to "1" instead.
                            sqlCmd.Parameters.AddWithValue("@StructureNum", (dti.StructureNumber != null) ? dti.StructureNumber : string.Empty);
                            sqlCmd.Parameters.AddWithValue("@StructureName", (dti.StructureName != null) ? dti.StructureName : string.Empty);
                            sqlCmd.Parameters.AddWithValue("@SystemType", (dti.SystemType != null) ? dti.SystemType : string.Empty);
                            sqlCmd.Parameters.AddWithValue("@InstallType", (dti.MountingType != null) ? dti.MountingType : string.Empty);
                            sqlCmd.Parameters.AddWithValue("@PostMaterial", (dti.PostMaterial != null) ? dti.PostMaterial : "Steel");
                            sqlCmd.Parameters.AddWithValue("@UseZone", (dti.UseZone != null) ? dti.UseZone : string.Empty);
                            sqlCmd.Parameters.AddWithValue("@Qty", (dti.Qty != null) ? dti.Qty : "1");
                            sqlCmd.Parameters.AddWithValue("@Price", (dti.CurrentPrice != null) ? dti.CurrentPrice : string.Empty);

                            double temp;
                            // If Qty is null or does not parse, TryParse leaves temp at 0, and the
                            // next step turns that into 1. For example, Qty "3" with
                            // CurrentPriceValue 250 gives an AdjPrice of 750; Qty "abc" or null
                            // gives 250.
                            double.TryParse(dti.Qty, out temp);

                            if (temp == 0)
                                temp = 1;

                            // A price value of 0 stores an empty string instead of a number. The
                            // AdjPrice column therefore receives either a number or empty text,
                            // and the server must accept both.
                            if (dti.CurrentPriceValue != 0)
                                sqlCmd.Parameters.AddWithValue("@AdjPrice", dti.CurrentPriceValue * temp);
                            else
                                sqlCmd.Parameters.AddWithValue("@AdjPrice", string.Empty);

                            sqlCmd.Parameters.AddWithValue("@LockStatus", (dti.LockState != null) ? dti.LockState : string.Empty);
                            sqlCmd.Parameters.AddWithValue("@LockDate", (dti.LockDate != null) ? dti.LockDate : string.Empty);
                            // The tab image bytes are stored as text from
                            // Utilities.EncodeToString, and a null array is stored as an empty
                            // string.
                            sqlCmd.Parameters.AddWithValue("@ImageString", (dti.ByteArray != null) ? Utilities.EncodeToString(dti.ByteArray) : string.Empty);
                            sqlCmd.ExecuteNonQuery();
                        }

                        // FreightQuotesComponents
                        foreach (var cmpnt in dti.DesignTabComponentList)
                        {
                            sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([Key], [StructureNum], [StructureName], [Filename], [PartNumber], [ComponentName], [Family], [SystemType], [Qty], [QtyOverride], [DesignHeight], [ActiveMount], [Revision]) VALUES (@Key, @StructureNum, @StructureName, @Filename, @PartNumber, @ComponentName, @Family, @SystemType, @Qty, @QtyOverride, @DesignHeight, @ActiveMount, @Revision)", "FreightQuotesComponents");

                            using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                            {
                                sqlCmd.Parameters.AddWithValue("@Key", FrNum);
                                // The structure number and name are copied from the parent tab.
                                // Component rows can then be matched to their tab as well as to
                                // the quote through Key.
                                sqlCmd.Parameters.AddWithValue("@StructureNum", (dti.StructureNumber != null) ? dti.StructureNumber : string.Empty);
                                sqlCmd.Parameters.AddWithValue("@StructureName", (dti.StructureName != null) ? dti.StructureName : string.Empty);
                                sqlCmd.Parameters.AddWithValue("@Filename", (cmpnt.Value.FileName != null) ? cmpnt.Value.FileName : string.Empty);
                                sqlCmd.Parameters.AddWithValue("@PartNumber", (cmpnt.Value.PartNumber != null) ? cmpnt.Value.PartNumber : string.Empty);
                                sqlCmd.Parameters.AddWithValue("@ComponentName", (cmpnt.Value.ComponentName != null) ? cmpnt.Value.ComponentName : string.Empty);
                                sqlCmd.Parameters.AddWithValue("@Family", (cmpnt.Value.Family != null) ? cmpnt.Value.Family : string.Empty);
                                sqlCmd.Parameters.AddWithValue("@SystemType", (cmpnt.Value.SystemType != null) ? cmpnt.Value.SystemType : string.Empty);
                                // Qty, QtyOverride and DesignHeight get no null defaults, unlike
                                // the text fields. ActiveMount is stored as its ToString text.
                                sqlCmd.Parameters.AddWithValue("@Qty", cmpnt.Value.Qty);
                                sqlCmd.Parameters.AddWithValue("@QtyOverride", cmpnt.Value.QtyOverride);
                                sqlCmd.Parameters.AddWithValue("@DesignHeight", cmpnt.Value.DesignHeight);
                                sqlCmd.Parameters.AddWithValue("@ActiveMount", cmpnt.Value.ActiveMount.ToString());
                                sqlCmd.Parameters.AddWithValue("@Revision", (cmpnt.Value.Revision != null) ? cmpnt.Value.Revision : string.Empty);
                                sqlCmd.ExecuteNonQuery();
                            }
                        }
                    }
                }

                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;

                    // Writes one details row per purchased part, and nothing when the list is
                    // empty.
                    foreach (var fr in fqr.PurchasesPartsList)
                    {
                        // FreightQuotesDetails
                        sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([Key], [ParentPN], [ParentID], [PartNumber], [Description], [Color], [Qty], [Price], [Discount], [AdjPrice]) VALUES (@Key, @ParentPN, @ParentID, @PartNumber, @Description, @Color, @Qty, @Price, @Discount, @AdjPrice)", "FreightQuotesDetails");

                        using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                        {
                            sqlCmd.Parameters.AddWithValue("@Key", FrNum);
                            // These values are passed as they are, with no defaults. Each must be
                            // non-null, because ADO.NET rejects a null parameter value as not
                            // supplied. One failed row rolls back the whole quote.
                            sqlCmd.Parameters.AddWithValue("@ParentPN", fr.ParentPN);
                            sqlCmd.Parameters.AddWithValue("@ParentID", fr.ParentID);
                            sqlCmd.Parameters.AddWithValue("@PartNumber", fr.PartNumber);
                            sqlCmd.Parameters.AddWithValue("@Description", fr.Description);
                            sqlCmd.Parameters.AddWithValue("@Color", fr.Color);
                            sqlCmd.Parameters.AddWithValue("@Qty", fr.Qty);
                            // The Price column receives MSRP and the AdjPrice column receives
                            // TotalCost; the names differ between the part record and the table.
                            sqlCmd.Parameters.AddWithValue("@Price", fr.MSRP);
                            sqlCmd.Parameters.AddWithValue("@Discount", fr.Discount);
                            sqlCmd.Parameters.AddWithValue("@AdjPrice", fr.TotalCost);
                            sqlCmd.ExecuteNonQuery();
                        }
                    }
                }

                // Shipping addresses
                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    // Writes exactly one shipping row per quote from fqr.ShippingData. A null
                    // ShippingData throws and undoes every insert made before it.
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([Key], [LocationName], [AddressLine1], [AddressLine2], [City], [State], [Zip], [Country], [ContactName], [ContactPhone]) VALUES (@Key, @LocationName, @AddressLine1, @AddressLine2, @City, @State, @Zip, @Country, @ContactName, @ContactPhone)", "FreightQuotesShipData");

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        sqlCmd.Parameters.AddWithValue("@Key", FrNum);
                        sqlCmd.Parameters.AddWithValue("@LocationName", fqr.ShippingData.ShipName);
                        sqlCmd.Parameters.AddWithValue("@AddressLine1", fqr.ShippingData.ShipAddress1);
                        sqlCmd.Parameters.AddWithValue("@AddressLine2", fqr.ShippingData.ShipAddress2);
                        sqlCmd.Parameters.AddWithValue("@City", fqr.ShippingData.ShipCity);
                        sqlCmd.Parameters.AddWithValue("@State", fqr.ShippingData.ShipState);
                        sqlCmd.Parameters.AddWithValue("@Zip", fqr.ShippingData.ShipPostalCode);
                        sqlCmd.Parameters.AddWithValue("@Country", fqr.ShippingData.ShipCountry);
                        sqlCmd.Parameters.AddWithValue("@ContactName", fqr.ShippingData.ContactName);
                        sqlCmd.Parameters.AddWithValue("@ContactPhone", fqr.ShippingData.ContactPhone);
                        sqlCmd.ExecuteNonQuery();
                    }
                }

                    // Complete is the last statement in the scope. If any insert above throws,
                    // this line is skipped, and disposing the scope discards every row written for
                    // the quote.
                    scope.Complete();
                }

                // True means every group was written. False means some step threw, and no rows of
                // this quote were kept.
                return true;
            }
            catch (Exception error)
            {
                // Logs only the exception message; the caller sees just the false result.
                Console.WriteLine(string.Format("Error in the CreateFreightQuote function\n\n{0}", error.Message));
                return false;
            }
        }

        #endregion FreightQuotes

        #region Misc

        /// <summary>
        /// Creates the distribute address book record using the users credentials as encryption.
        /// This allows createing an Administrator users contact record and making it accessible
        /// to other users of the address book.
        /// </summary>
        /// <param name="contact">The contact.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public static string CreateDistAddressBookRecord(DistAddressBookRecord contact, string tableName)
        {
            // The username is read outside the try block, so an exception here reaches the caller
            // instead of coming back as an error string.
            string username = PDU.Instance.User_Name;

            try
            {
                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    // Nine columns are stored: the company identifiers and the username as plain
                    // values, plus six contact fields.
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([CompanyID], [CompanyName], [UserName], [Position], [FirstName], [LastName], [Phone], [Cell], [Email]) VALUES (@CompanyID, @CompanyName, @UserName, @Position, @FirstName, @LastName, @Phone, @Cell, @Email)", (tableName ?? string.Empty).Replace("]", "]]"));

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        sqlCmd.Parameters.AddWithValue("@CompanyID", contact.CompanyID);
                        sqlCmd.Parameters.AddWithValue("@CompanyName", contact.CompanyName);
                        // The username is stored in the row and is the same value passed as the
                        // second argument to every Encrypt call. The row therefore records which
                        // value its contact fields were encrypted with.
                        sqlCmd.Parameters.AddWithValue("@UserName", username);
                        // Position, names, phone numbers and email go through Security.Encrypt one
                        // by one, with the current username each time.
                        sqlCmd.Parameters.AddWithValue("@Position", Security.Encrypt(contact.Position, username));
                        sqlCmd.Parameters.AddWithValue("@FirstName", Security.Encrypt(contact.FirstName, username));
                        sqlCmd.Parameters.AddWithValue("@LastName", Security.Encrypt(contact.LastName, username));
                        sqlCmd.Parameters.AddWithValue("@Phone", Security.Encrypt(contact.Phone, username));
                        sqlCmd.Parameters.AddWithValue("@Cell", Security.Encrypt(contact.Cell, username));
                        sqlCmd.Parameters.AddWithValue("@Email", Security.Encrypt(contact.Email, username));
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception error)
            {
                // Any failure in connecting, encrypting or inserting returns this message, and no
                // row is written.
                return string.Format("CreateDistAddressBookRecord Error: {0}", error.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Creates the change log entries.
        /// </summary>
        /// <param name="purchaseID">The purchase ID.</param>
        /// <param name="changesLogentry">The changes logentry.</param>
        /// <param name="mw">The MainWindow class reference.</param>
        public static void CreateChangeLogEntries(string purchaseID, string changesLogentry, MainWindow mw)
        {
            try
            {
                // Takes the time from GetSQLServerTime, not the local clock, and formats it once.
                // Date and Time therefore get identical text holding both date and time in the
                // current culture's format.
                DateTime time = GetSQLServerTime();
                string datetime = time.ToString();

                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    // The name is fixed and bracketed as a whole, so [dbo].[Purchases.ChangeLog]
                    // is one table whose name contains a dot.
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Date], [Time], [UserName], [LogEntry]) VALUES (@PurchaseID, @Date, @Time, @UserName, @LogEntry)", "Purchases.ChangeLog");

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        sqlCmd.Parameters.AddWithValue("@PurchaseID", purchaseID);
                        sqlCmd.Parameters.AddWithValue("@Date", datetime);
                        sqlCmd.Parameters.AddWithValue("@Time", datetime);
                        // mw must not be null. A null reference here is caught like any other
                        // failure, and the entry is not written.
                        sqlCmd.Parameters.AddWithValue("@UserName", mw.TrueUserName);
                        sqlCmd.Parameters.AddWithValue("@LogEntry", changesLogentry);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                // Failures are only printed to the console. Nothing is returned or rethrown, so
                // callers cannot tell whether the entry was written.
                Console.WriteLine(string.Format("Error in function CreateChangeLogEntries"));
            }
        }

        /// <summary>
        /// Creates the proposal change log entries.
        /// </summary>
        /// <param name="ProposalNum">The proposal number.</param>
        /// <param name="changesLogentry">The changes logentry.</param>
        /// <param name="mw">The MainWindow class reference.</param>
        public static void CreateProposalChangeLogEntries(string ProposalNum, string changesLogentry, MainWindow mw)
        {
            try
            {
                DateTime time = GetSQLServerTime();
                string datetime = time.ToString();

                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    // This entry goes to Proposals.ChangeLog and is keyed by ProposalNum instead
                    // of PurchaseID. The time handling and columns otherwise match the purchase
                    // log.
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [Date], [Time], [UserName], [LogEntry]) VALUES (@ProposalNum, @Date, @Time, @UserName, @LogEntry)", "Proposals.ChangeLog");

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        sqlCmd.Parameters.AddWithValue("@ProposalNum", ProposalNum);
                        sqlCmd.Parameters.AddWithValue("@Date", datetime);
                        sqlCmd.Parameters.AddWithValue("@Time", datetime);
                        // The user name comes from mw.TrueUserName; the overload below takes it as
                        // a plain argument instead.
                        sqlCmd.Parameters.AddWithValue("@UserName", mw.TrueUserName);
                        sqlCmd.Parameters.AddWithValue("@LogEntry", changesLogentry);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                // Errors are swallowed the same way as in the purchase log, so a missing entry
                // leaves only this console line.
                Console.WriteLine(string.Format("Error in function CreateProposalChangeLogEntries"));
            }
        }

        /// <summary>
        /// Creates the proposal change log entries used when mw class is not set.
        /// </summary>
        /// <param name="ProposalNum">The proposal number.</param>
        /// <param name="changesLogentry">The changes logentry.</param>
        /// <param name="UserName">Name of the user.</param>
        public static void CreateProposalChangeLogEntries(string ProposalNum, string changesLogentry, string UserName)
        {
            try
            {
                DateTime time = GetSQLServerTime();
                // Uses the same server time for both Date and Time, formatted once in the current
                // culture.
                string datetime = time.ToString();

                using (var sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();

                    string sqlQuery = string.Empty;
                    sqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [Date], [Time], [UserName], [LogEntry]) VALUES (@ProposalNum, @Date, @Time, @UserName, @LogEntry)", "Proposals.ChangeLog");

                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConnection))
                    {
                        sqlCmd.Parameters.AddWithValue("@ProposalNum", ProposalNum);
                        sqlCmd.Parameters.AddWithValue("@Date", datetime);
                        sqlCmd.Parameters.AddWithValue("@Time", datetime);
                        // The name comes straight from the argument. A null UserName makes ADO.NET
                        // report the parameter as not supplied, and the insert fails.
                        sqlCmd.Parameters.AddWithValue("@UserName", UserName);
                        sqlCmd.Parameters.AddWithValue("@LogEntry", changesLogentry);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                // Prints the same text as the MainWindow overload, so the console output does not
                // show which overload failed.
                Console.WriteLine(string.Format("Error in function CreateProposalChangeLogEntries"));
            }
        }

        #endregion Misc
    }
}
