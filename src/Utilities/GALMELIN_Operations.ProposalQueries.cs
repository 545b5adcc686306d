/*
 * Reads design-service proposals from SQL Server tables into DesignServicesData objects, either as
 * a filtered set keyed by ProposalNum or as one full record with its options, addresses,
 * attachments and notes. GetProposals and GetProposalByProposalNum first read RequestType from a
 * companion extension table, chosen by whether the main table name contains SAVED, and then copy
 * that value onto the rows they read from the main table. All methods except
 * GetInstallDeliveryForProposals store a new connection in the shared static sqlConnection field,
 * open it with OpenSQLConnection and, once it is open, dispose it through a using block.
 * GetInstallDeliveryForProposals instead relies on whatever that field already holds. Failures are
 * caught, a line naming the method is written to the console, and most methods then return null.
 */
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        #region Loading - Proposals

        /// <summary>
        /// Returns proposals keyed by ProposalNum. The result is null when showActive and
        /// showInactive are both false, when the connection does not open, or when any step throws.
        /// It is an empty dictionary when the query matches nothing. The SQL text is built from the
        /// two flags, the optional date range and the search criteria. For example, showActive
        /// alone with no criteria and an empty date gives "SELECT * FROM [db].[dbo].[table] WHERE
        /// [Active]='1'".
        /// </summary>
        internal static Dictionary<string, DesignServicesData> GetProposals(MainWindow mw, string tableName,
            List<SearchCriteria> searchCriteria, string date, bool showActive, bool showInactive, bool NoInstallAndDelivery)
        {
            // Filled in reader order. For each ProposalNum only the first row read is kept.
            Dictionary<string, DesignServicesData> cleaned_proposals = new Dictionary<string, DesignServicesData>();

            // The check upper-cases the name first, so "saved" in any case selects the
            // ProposalsExt.Saved table. Any other name reads ProposalsExt.
            string tableExt = !tableName.ToUpper().Contains("SAVED") ? "ProposalsExt" : "ProposalsExt.Saved";
            Dictionary<string, DesignServicesData> proposalExtList = GetAllProposalExt(tableExt);

            bool showCompleted = true;

            List<SqlParameter> parameters = new List<SqlParameter>();

            try
            {
                // When both flags are false nothing is queried, and control falls through to the
                // return null after the catch.
                if (showActive || showInactive)
                {
                    DateTime startDate = new DateTime();
                    DateTime endDate = new DateTime();

                    string endOfDateString = "";
                    string startOfDateString = "";

                    if (date != String.Empty)
                    {
                        // Expects "MM/DD/YYYY|MM/DD/YYYY" (start|end). A string without the '|' or
                        // with fewer than three slash-separated parts throws
                        // IndexOutOfRangeException, which the catch turns into a null result.
                        string[] dateParams = date.Split('|');

                        List<string> splitStartDate = dateParams[0].Split('/').ToList();

                        string startDateMonth = splitStartDate[0].Trim();
                        string startDateDay = splitStartDate[1].Trim();
                        string startDateYear = splitStartDate[2].Trim();

                        // Reorders the trimmed month, day and year parts. For example, a start
                        // part "MM / DD / YYYY" becomes "YYYY/MM/DD".
                        startOfDateString = string.Format("{0}/{1}/{2}", startDateYear, startDateMonth, startDateDay);

                        startDate = StringHelper.Strings.ConvertStringToDateTime(startOfDateString);

                        List<string> splitFinishDate = dateParams[1].Split('/').ToList();

                        string finishDateMonth = splitFinishDate[0].Trim();
                        string finishDateDay = splitFinishDate[1].Trim();
                        string finishDateYear = splitFinishDate[2].Trim();

                        endOfDateString = string.Format("{0}/{1}/{2}", finishDateYear, finishDateMonth, finishDateDay);

                        endDate = StringHelper.Strings.ConvertStringToDateTime(endOfDateString);

                        // Both bounds are passed as strings in the year/month/day form. SQL Server
                        // carries out the comparison with [Date], and both ends of the range are
                        // inclusive because of >= and <=.
                        parameters.Add(new SqlParameter("@startDate", startOfDateString));
                        parameters.Add(new SqlParameter("@endDate", endOfDateString));
                    }

                    // Replaces whatever connection the shared static field held. Later helpers in
                    // this class reassign the same field.
                    sqlConnection = new SqlConnection(_SQL_Connection_String);

                    // If the connection does not open, the whole query block is skipped and the
                    // method returns null after the catch.
                    bool isOpen = OpenSQLConnection(sqlConnection);

                    if (isOpen)
                    {
                        // Flag-only query. Active alone keeps rows with [Active]='1'. This text is
                        // used as it stands only when there are no criteria and no date.
                        string sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='1'", _DBDC, tableName);

                        // Both flags drop the Active filter entirely. Inactive alone keeps rows
                        // with [Active]='0'.
                        if (showActive && showInactive)
                            sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        else if (!showActive && showInactive)
                            sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='0'", _DBDC, tableName);

                        if ((searchCriteria != null && searchCriteria.Count > 0) || date != String.Empty)
                        {
                            // The trailing space lets the WHERE clauses below be appended
                            // directly.
                            sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tableName);

                            // A single criterion takes one of three forms: ShowCompleted "Yes"
                            // (handled by the comment below), ShowCompleted "No", or an ordinary
                            // column search. ShowCompleted with any other value adds nothing.
                            if (searchCriteria != null && searchCriteria.Count == 1)
                            {
                                if (searchCriteria.First().Name == "ShowCompleted" && searchCriteria.First().Value == "Yes")
                                {
                                    // "Yes" restores the Active filter chosen from the flags, so
                                    // later checks see "[Active]" in the text and do not add it again.
                                    sqlCommand = showActive && showInactive
                                        ? string.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tableName)
                                        : string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='{2}'", _DBDC, tableName, showActive ? "1" : "0");
                                }
                                else if (searchCriteria.First().Name == "ShowCompleted" && searchCriteria.First().Value == "No")
                                {
                                    // Keeps only rows where neither status equals 'Completed'.
                                    // Under SQL null logic, a row whose status is NULL fails the
                                    // NOT test as well and is left out.
                                    sqlCommand += string.Format("WHERE NOT [ProposalStatus] = 'Completed' AND NOT [PosterStatus] = 'Completed'");
                                }
                                else if (searchCriteria.First().Name != "ShowCompleted")
                                {
                                    // The column name comes straight from the criterion's Name,
                                    // and the value is bound through a parameter wrapped in %
                                    // wildcards. For example, Name "ProjectName" and Value "park"
                                    // give "WHERE [ProjectName] Like @value0" with "%park%", which
                                    // is a substring match.
                                    sqlCommand += string.Format("WHERE [{0}] Like @value0", searchCriteria[0].Name);
                                    parameters.Add(new SqlParameter("@value0", "%" + searchCriteria[0].Value + "%"));
                                }
                            }
                            else if (searchCriteria != null && searchCriteria.Count > 1)
                            {
                                // With several criteria the WHERE is written first, and each
                                // ordinary criterion becomes one Like clause joined by AND.
                                sqlCommand += string.Format("WHERE ");

                                // Counts only the criteria that became clauses. The first clause
                                // therefore gets no leading AND, and the parameter names stay
                                // consecutive. For example, [ProjectName, ShowCompleted=No,
                                // CompanyName] gives @value0 and @value1, and showCompleted
                                // becomes false.
                                int cntr = 0;

                                foreach (SearchCriteria field in searchCriteria)
                                {
                                    // ShowCompleted entries never become clauses. They only set
                                    // the flag, and when several appear, the last one wins.
                                    if (field.Name == "ShowCompleted" && field.Value == "No")
                                        showCompleted = false;

                                    else if (field.Name == "ShowCompleted" && field.Value == "Yes")
                                        showCompleted = true;

                                    else
                                    {
                                        if (cntr > 0)
                                            sqlCommand += string.Format(" AND ");

                                        // Same Like pattern as the single-criterion case, with
                                        // this clause's own numbered parameter.
                                        sqlCommand += string.Format("[{0}] Like @value{1}", field.Name, cntr);
                                        parameters.Add(new SqlParameter("@value" + cntr, "%" + field.Value + "%"));

                                        cntr++;
                                    }
                                }

                                if (date != String.Empty)
                                {
                                    sqlCommand += string.Format(" AND ");

                                    sqlCommand += string.Format("([Date] >= @startDate) AND ([Date] <= @endDate)");
                                }
                            }

                            // The text is checked for WHERE so that the date range either joins an
                            // existing condition with AND or starts the condition itself.
                            if (date != String.Empty)
                            {
                                if (sqlCommand.ToUpper().Contains("WHERE"))
                                {
                                    sqlCommand += string.Format(" AND ([Date] >= @startDate) AND ([Date] <= @endDate)");
                                }
                                else
                                {
                                    sqlCommand += string.Format(" WHERE ([Date] >= @startDate) AND ([Date] <= @endDate)");
                                }
                            }

                            // Adds the Active filter back only when the text does not already
                            // contain "[Active]", for example after the ShowCompleted "Yes" branch
                            // or when a criterion is named Active. When both flags are set, no
                            // Active filter is added.
                            if (showActive && !showInactive)
                            {
                                if (!sqlCommand.Contains("[Active]"))
                                    sqlCommand += string.Format(" AND [Active]='1'");
                            }

                            if (!showActive && showInactive)
                            {
                                if (!sqlCommand.Contains("[Active]"))
                                    sqlCommand += string.Format(" AND [Active]='0'");
                            }

                            // Set only by the multi-criterion loop, and appended after every other
                            // clause.
                            if (showCompleted == false)
                            {
                                sqlCommand += string.Format(" AND NOT [ProposalStatus] = 'Completed' AND NOT [PosterStatus] = 'Completed'");
                            }
                        }

                        // The using statement captures the connection object at this point.
                        // Helpers that later reassign the shared field do not change which
                        // connection is disposed here.
                        using (sqlConnection)
                        {
                            using (SqlCommand command = new SqlCommand(sqlCommand, sqlConnection))
                            {
                                command.Parameters.AddRange(parameters.ToArray());

                                using (SqlDataReader reader = command.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        while (reader.Read())
                                        {
                                            DesignServicesData proposal = new DesignServicesData
                                            {
                                                ID = reader["ID"].ToString().Trim(),
                                                UserName = reader["UserName"].ToString().Trim(),
                                                ProposalNum = reader["ProposalNum"].ToString().Trim(),
                                                DesignService = reader["DesignService"].ToString().Trim(),
                                                ProjectName = reader["ProjectName"].ToString().ToUpper().Trim(),
                                                ProjectNumber = reader["ProjectNumber"].ToString().Trim(),
                                                Date = reader["Date"].ToString().Trim()
                                            };

                                            // A database NULL is read as DBNull, and DBNull's
                                            // ToString gives an empty string. The "00:00:00"
                                            // default for NULL times therefore comes from the
                                            // empty-string checks further down.
                                            proposal.Time = reader["Time"] != null ? reader["Time"].ToString().Trim() : "00:00:00";
                                            proposal.ModifiedDate = reader["ModifiedDate"].ToString().Trim();
                                            proposal.ModifiedTime = reader["ModifiedTime"] != null ? reader["ModifiedTime"].ToString().Trim() : "00:00:00";
                                            proposal.PosterModDate = reader["PosterModDate"].ToString().Trim();
                                            proposal.PosterModTime = reader["PosterModTime"] != null ? reader["PosterModTime"].ToString().Trim() : "00:00:00";

                                            proposal.Option = reader["Option"].ToString().Trim();
                                            proposal.ProjectStandard = reader["ProjectStandard"].ToString().Trim();
                                            proposal.ProjectType = reader["ProjectType"].ToString().Trim();
                                            proposal.SurfacingType = reader["SurfacingType"].ToString().Trim();
                                            // Each flag is true only when the value's trimmed text
                                            // is exactly "1". Any other text, including the empty
                                            // string produced by NULL, gives false.
                                            proposal.ADACompliance = (reader["ADACompliance"].ToString().Trim() == "1" ? true : false);
                                            proposal.ACAD2D = (reader["ACAD2D"].ToString().Trim() == "1" ? true : false);
                                            // The Graphics properties are read from the Poster
                                            // columns: Graphics from Poster, GraphicsType from
                                            // PosterType and GraphicsStatus from PosterStatus.
                                            proposal.Graphics = (reader["Poster"].ToString().Trim() == "1" ? true : false);
                                            proposal.ChildCap = (reader["ChildCap"].ToString().Trim() == "1" ? true : false);
                                            proposal.FallHeight = (reader["FallHeight"].ToString().Trim() == "1" ? true : false);
                                            proposal.FlyThru = (reader["FlyThru"] != null ? (reader["FlyThru"].ToString().Trim() == "1" ? true : false) : false);
                                            proposal.DigiDeck = (reader["DigiDeck"] != null ? (reader["DigiDeck"].ToString().Trim() == "1" ? true : false) : false);
                                            proposal.ValueEng = (reader["ValueEng"].ToString().Trim() == "1" ? true : false);
                                            proposal.TextingOption = reader["TextingOption"].ToString().Trim();
                                            proposal.StructureFootings = (reader["StructureFootings"].ToString().Trim() == "1" ? true : false);
                                            proposal.SiteFootings = (reader["SiteFootings"].ToString().Trim() == "1" ? true : false);
                                            proposal.Site3D = (reader["Site3D"].ToString().Trim() == "1" ? true : false);
                                            proposal.FrontElevation = (reader["FrontElevation"].ToString().Trim() == "1" ? true : false);
                                            proposal.BackElevation = (reader["BackElevation"].ToString().Trim() == "1" ? true : false);
                                            proposal.LeftElevation = (reader["LeftElevation"].ToString().Trim() == "1" ? true : false);
                                            proposal.RightElevation = (reader["RightElevation"].ToString().Trim() == "1" ? true : false);
                                            proposal.QuadElevation = (reader["QuadElevation"].ToString().Trim() == "1" ? true : false);

                                            proposal.CompanyName = reader["CompanyName"].ToString().Trim();
                                            proposal.CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim();
                                            proposal.SalesResponsibleFirstName = reader["SalesResponsibleFirstName"].ToString().Trim();
                                            proposal.SalesResponsibleLastName = reader["SalesResponsibleLastName"].ToString().Trim();
                                            proposal.GraphicsType = reader["PosterType"].ToString().Trim();

                                            proposal.KCD = (reader["KCD"] != null ? (reader["KCD"].ToString().Trim() == "1" ? true : false) : false);
                                            proposal.ProposalStatus = reader["ProposalStatus"].ToString().Trim();
                                            proposal.GraphicsStatus = reader["PosterStatus"].ToString().Trim();
                                            proposal.Active = reader["Active"].ToString().Trim();

                                            // The stored service name "Poster Request" is
                                            // presented as "Graphics Request". Every other name is
                                            // kept as read.
                                            if (proposal.DesignService == "Poster Request")
                                                proposal.DesignService = "Graphics Request";

                                            // Applies only when the standard text contains both
                                            // "ASTM" and "-17". In that case String.Replace
                                            // changes every "-17" in the text to "-21".
                                            if (proposal.ProjectStandard.Contains("ASTM") && proposal.ProjectStandard.Contains("-17"))
                                                proposal.ProjectStandard = proposal.ProjectStandard.Replace("-17", "-21");

                                            double totalPrice = 0.0;
                                            // Parses with the current culture. Empty or unparsable
                                            // text leaves the price at 0.0.
                                            double.TryParse(reader["TotalPrice"].ToString().Trim(), out totalPrice);
                                            proposal.TotalPrice = totalPrice;

                                            // SortOrder is assigned only when the column has text.
                                            // An empty value or NULL leaves the object's default,
                                            // and unparsable text assigns 0.
                                            if (reader["SortOrder"] != null && reader["SortOrder"].ToString().Trim() != String.Empty)
                                            {
                                                int sortOrder = 0;
                                                Int32.TryParse(reader["SortOrder"].ToString().Trim(), out sortOrder);
                                                proposal.SortOrder = sortOrder;
                                            }

                                            if (proposal.Time == "")
                                                proposal.Time = "00:00:00";

                                            if (proposal.ModifiedTime == "")
                                                proposal.ModifiedTime = "00:00:00";

                                            if (proposal.PosterModTime == "")
                                                proposal.PosterModTime = "00:00:00";

                                            // When NoInstallAndDelivery is true, the fourteen
                                            // address columns are not read. Reading a column that
                                            // is missing from the result throws
                                            // IndexOutOfRangeException, and the method would then
                                            // return null.
                                            if (!NoInstallAndDelivery)
                                            {
                                                proposal.DeliveryLocationName = reader["DeliveryLocationName"].ToString().Trim();
                                                proposal.DeliveryStreetAddress = reader["DeliveryAddressLine1"].ToString().Trim();
                                                proposal.DeliveryStreetAddress2 = reader["DeliveryAddressLine2"].ToString().Trim();
                                                proposal.DeliveryCity = reader["DeliveryCity"].ToString().Trim();
                                                proposal.DeliveryState = reader["DeliveryState"].ToString().Trim();
                                                proposal.DeliveryZip = reader["DeliveryZip"].ToString().Trim();
                                                proposal.DeliveryCountry = reader["DeliveryCountry"].ToString().Trim();
                                                proposal.InstallLocationName = reader["InstallLocationName"].ToString().Trim();
                                                proposal.InstallStreetAddress = reader["InstallAddressLine1"].ToString().Trim();
                                                proposal.InstallStreetAddress2 = reader["InstallAddressLine2"].ToString().Trim();
                                                proposal.InstallCity = reader["InstallCity"].ToString().Trim();
                                                proposal.InstallState = reader["InstallState"].ToString().Trim();
                                                proposal.InstallZip = reader["InstallZip"].ToString().Trim();
                                                proposal.InstallCountry = reader["InstallCountry"].ToString().Trim();
                                            }

                                            int attachedFilesCount = 0;
                                            // Unparsable or NULL counts become 0.
                                            Int32.TryParse(reader["AttachedFilesCount"].ToString().Trim(), out attachedFilesCount);
                                            proposal.AttachedFilesCount = attachedFilesCount;

                                            int KCDFilesCount = 0;
                                            Int32.TryParse(reader["KCDFilesCount"].ToString().Trim(), out KCDFilesCount);
                                            proposal.KCDFilesCount = KCDFilesCount;

                                            // RequestType exists only in the extension table. A
                                            // proposal with no extension row keeps its default
                                            // RequestType.
                                            if (proposalExtList.ContainsKey(proposal.ProposalNum))
                                                proposal.RequestType = proposalExtList[proposal.ProposalNum].RequestType;

                                            // Rows whose project name contains "TEST - DO NOT
                                            // PROCESS" are hidden from every user except the one
                                            // whose name equals PDU.Instance.DevUser.
                                            bool isTestProposal = mw.UserInformation.User_Name != PDU.Instance.DevUser && proposal.ProjectName.ToUpper().Contains("TEST - DO NOT PROCESS");

                                            // Later rows with an already-seen ProposalNum are
                                            // dropped silently, so the first one read is the one
                                            // kept.
                                            if (!cleaned_proposals.ContainsKey(proposal.ProposalNum) &&
                                                !isTestProposal)
                                                cleaned_proposals.Add(proposal.ProposalNum, proposal);
                                        }
                                    }
                                }
                            }
                        }

                        // Reached after the reader is exhausted. The result may be empty.
                        return cleaned_proposals;
                    }
                }
            }
            catch
            {
                // Every exception lands here. The exception itself is discarded, and only the
                // method name is printed.
                Console.WriteLine(string.Format("Error in function GetProposals"));

                return null;
            }

            // Reached when both flags are false or when the connection did not open.
            return null;
        }

        /// <summary>
        /// Returns the full record for one active proposal, including extras such as use-zone
        /// sizes, item lists, attachments and the two note texts. If no active row matches, it
        /// returns an empty DesignServicesData rather than null. It returns null when the
        /// connection does not open or when anything throws.
        /// </summary>
        internal static DesignServicesData GetProposalByProposalNum(string tableName, string ProposalNum)
        {
            // Uses the same SAVED rule as GetProposals to choose the extension table.
            string tableExt = !tableName.ToUpper().Contains("SAVED") ? "ProposalsExt" : "ProposalsExt.Saved";
            DesignServicesData proposalExt = GetProposalExt(tableExt, ProposalNum);

            // This empty object is what the method returns when no row matches.
            DesignServicesData proposal = new DesignServicesData();

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            try
            {
                bool isOpen = OpenSQLConnection(sqlConnection);

                if (isOpen)
                {
                    // Only rows marked active are returned, so an inactive proposal yields the
                    // empty object.
                    string sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ProposalNum]=@proposalNum AND [Active]='1'", _DBDC, tableName);

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(sqlCommand, sqlConnection))
                        {
                            // A null ProposalNum is sent as an empty string instead of a NULL
                            // parameter.
                            command.Parameters.AddWithValue("@proposalNum", ProposalNum ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // Each matching row replaces the object built so far, so when
                                    // several rows match, the last one read is returned.
                                    while (reader.Read())
                                    {
                                        // GeneralNotes is the only text column here that is not
                                        // trimmed. ProjectName is upper-cased, as it is in
                                        // GetProposals.
                                        proposal = new DesignServicesData
                                        {
                                            ProposalNum = reader["ProposalNum"].ToString().Trim(),
                                            UserName = reader["UserName"].ToString().Trim(),
                                            ProposalStatus = reader["ProposalStatus"].ToString().Trim(),
                                            GraphicsStatus = reader["PosterStatus"].ToString().Trim(),
                                            DesignService = reader["DesignService"].ToString().Trim(),
                                            ProjectName = reader["ProjectName"].ToString().ToUpper().Trim(),
                                            ProjectNumber = reader["ProjectNumber"].ToString().Trim(),
                                            Date = reader["Date"].ToString().Trim(),
                                            Time = reader["Time"].ToString().Trim(),
                                            ModifiedDate = reader["ModifiedDate"].ToString().Trim(),
                                            ModifiedTime = reader["ModifiedTime"].ToString().Trim(),
                                            PosterModDate = reader["PosterModDate"].ToString().Trim(),
                                            PosterModTime = reader["PosterModTime"].ToString().Trim(),

                                            AgeRange = reader["AgeRange"].ToString().Trim(),
                                            UseZoneWidth = reader["UZ_Width"].ToString().Trim(),
                                            UseZoneLength = reader["UZ_Length"].ToString().Trim(),
                                            Option = reader["Option"].ToString().Trim(),
                                            Phase = reader["Phase"].ToString().Trim(),
                                            ProjectStandard = reader["ProjectStandard"].ToString().Trim(),
                                            ProjectType = reader["ProjectType"].ToString().Trim(),
                                            SurfacingType = reader["SurfacingType"].ToString().Trim(),
                                            BidSubmissionDate = reader["BidSubmissionDate"].ToString().Trim(),
                                            PurchaseContract = reader["PurchaseContract"].ToString().Trim(),
                                            ExpectedRetailBudget = reader["RetailBudget"].ToString().Trim(),
                                            ADACompliance = (reader["ADACompliance"].ToString().Trim() == "1" ? true : false),
                                            ACAD2D = (reader["ACAD2D"].ToString().Trim() == "1" ? true : false),
                                            Graphics = (reader["Poster"].ToString().Trim() == "1" ? true : false),
                                            ChildCap = (reader["ChildCap"].ToString().Trim() == "1" ? true : false),
                                            FallHeight = (reader["FallHeight"].ToString().Trim() == "1" ? true : false),
                                            FlyThru = (reader["FlyThru"].ToString().Trim() == "1" ? true : false),
                                            DigiDeck = (reader["DigiDeck"] != null ? (reader["DigiDeck"].ToString().Trim() == "1" ? true : false) : false),
                                            ValueEng = (reader["ValueEng"].ToString().Trim() == "1" ? true : false),
                                            TextingOption = reader["TextingOption"].ToString().Trim(),
                                            StructureFootings = (reader["StructureFootings"].ToString().Trim() == "1" ? true : false),
                                            SiteFootings = (reader["SiteFootings"].ToString().Trim() == "1" ? true : false),
                                            Site3D = (reader["Site3D"].ToString().Trim() == "1" ? true : false),
                                            FrontElevation = (reader["FrontElevation"].ToString().Trim() == "1" ? true : false),
                                            BackElevation = (reader["BackElevation"].ToString().Trim() == "1" ? true : false),
                                            LeftElevation = (reader["LeftElevation"].ToString().Trim() == "1" ? true : false),
                                            RightElevation = (reader["RightElevation"].ToString().Trim() == "1" ? true : false),
                                            QuadElevation = (reader["QuadElevation"].ToString().Trim() == "1" ? true : false),
                                            ProposalOptions = reader["ProposalOptions"].ToString().Trim(),

                                            DeliveryLocationName = reader["DeliveryLocationName"].ToString().Trim(),
                                            DeliveryStreetAddress = reader["DeliveryAddressLine1"].ToString().Trim(),
                                            DeliveryStreetAddress2 = reader["DeliveryAddressLine2"].ToString().Trim(),
                                            DeliveryCity = reader["DeliveryCity"].ToString().Trim(),
                                            DeliveryState = reader["DeliveryState"].ToString().Trim(),
                                            DeliveryZip = reader["DeliveryZip"].ToString().Trim(),
                                            DeliveryCountry = reader["DeliveryCountry"].ToString().Trim(),
                                            InstallLocationName = reader["InstallLocationName"].ToString().Trim(),
                                            InstallStreetAddress = reader["InstallAddressLine1"].ToString().Trim(),
                                            InstallStreetAddress2 = reader["InstallAddressLine2"].ToString().Trim(),
                                            InstallCity = reader["InstallCity"].ToString().Trim(),
                                            InstallState = reader["InstallState"].ToString().Trim(),
                                            InstallZip = reader["InstallZip"].ToString().Trim(),
                                            InstallCountry = reader["InstallCountry"].ToString().Trim(),

                                            CompanyName = reader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                            SalesResponsibleFirstName = reader["SalesResponsibleFirstName"].ToString().Trim(),
                                            SalesResponsibleLastName = reader["SalesResponsibleLastName"].ToString().Trim(),
                                            GraphicsType = reader["PosterType"].ToString().Trim(),

                                            GraphicsFormat = reader["PosterFormat"].ToString().Trim(),
                                            PerimeterEquipment = reader["PerimeterEquipment"].ToString().Trim(),
                                            GraphicsNotes = reader["PosterNotes"].ToString().Trim(),
                                            FreestandingItems = reader["Freestanding"].ToString().Trim(),
                                            SwingItems = reader["SwingItems"].ToString().Trim(),
                                            OtherItems = reader["OtherItems"].ToString().Trim(),
                                            GeneralNotes = reader["GeneralNotes"].ToString(),

                                            Active = reader["Active"].ToString().Trim()
                                        };

                                        // Applies the same service-name and standard rewrites as
                                        // GetProposals, so both methods present the same values.
                                        if (proposal.DesignService == "Poster Request")
                                            proposal.DesignService = "Graphics Request";

                                        if (proposal.ProjectStandard.Contains("ASTM") && proposal.ProjectStandard.Contains("-17"))
                                            proposal.ProjectStandard = proposal.ProjectStandard.Replace("-17", "-21");

                                        // Unparsable or NULL text gives a price of 0.0.
                                        double totalPrice = 0.0;
                                        Double.TryParse(reader["TotalPrice"].ToString().Trim(), out totalPrice);
                                        proposal.TotalPrice = totalPrice;

                                        // Supplies "00:00:00" for times that were NULL or empty in
                                        // the table.
                                        if (proposal.Time == "")
                                            proposal.Time = "00:00:00";

                                        if (proposal.ModifiedTime == "")
                                            proposal.ModifiedTime = "00:00:00";

                                        if (proposal.PosterModTime == "")
                                            proposal.PosterModTime = "00:00:00";

                                        int attachedFilesCount = 0;
                                        Int32.TryParse(reader["AttachedFilesCount"].ToString().Trim(), out attachedFilesCount);
                                        proposal.AttachedFilesCount = attachedFilesCount;

                                        int KCDFilesCount = 0;
                                        Int32.TryParse(reader["KCDFilesCount"].ToString().Trim(), out KCDFilesCount);
                                        proposal.KCDFilesCount = KCDFilesCount;

                                        // The extension value is copied only when it differs from
                                        // the empty string. Otherwise the proposal keeps its
                                        // default RequestType.
                                        if (proposalExt.RequestType != String.Empty)
                                            proposal.RequestType = proposalExt.RequestType;

                                        // The attachment table name is looked up in
                                        // PDU.Instance.ProposalDataSource under this tableName and
                                        // the key "AttachedFiles". A missing key throws
                                        // KeyNotFoundException, which makes the whole method
                                        // return null.
                                        proposal.AttachedFiles = GetProposalFileAttachmentsExt(PDU.Instance.ProposalDataSource[tableName]["AttachedFiles"], proposal.ProposalNum);

                                        // A null result means the helper failed. The call is
                                        // retried once after a delay; if it still fails, the
                                        // proposal gets no attachments.
                                        if (proposal.AttachedFiles == null)
                                        {
                                            Utilities.ThreadDelay();
                                            proposal.AttachedFiles = GetProposalFileAttachmentsExt(PDU.Instance.ProposalDataSource[tableName]["AttachedFiles"], proposal.ProposalNum) ?? new();
                                        }

                                        // The notes table is looked up under the key "Notes" in
                                        // the same way. The helper returns two entries for each
                                        // matching notes row.
                                        List<string> notes = GetProposalNotesByPurchaseID(PDU.Instance.ProposalDataSource[tableName]["Notes"], proposal.ProposalNum);

                                        // Same retry rule as for the attachments; if it still
                                        // fails, the notes are left unset. The notes helper
                                        // returns null only from its catch.
                                        if (notes == null)
                                        {
                                            Utilities.ThreadDelay();
                                            notes = GetProposalNotesByPurchaseID(PDU.Instance.ProposalDataSource[tableName]["Notes"], proposal.ProposalNum) ?? new();
                                        }

                                        // Exactly one notes row gives two entries, internal notes
                                        // first and distributor notes second. With no rows, or
                                        // with several, both note properties keep their defaults.
                                        if (notes.Count == 2)
                                        {
                                            proposal.InternalNotes = notes[0];
                                            proposal.DistributorNotes = notes[1];
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Returns the last matching row read, or the empty object when no row matched.
                    return proposal;
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalByProposalNum"));

                return null;
            }

            return null;
        }

        /// <summary>
        /// Fills only ProposalNum and RequestType from the extension table named by tableName. It
        /// returns an empty object when no row matches, and null when the connection does not open
        /// or the query throws.
        /// </summary>
        internal static DesignServicesData GetProposalExt(string tableName, string ProposalNum)
        {
            // This object is returned unchanged when no row matches.
            DesignServicesData proposal = new DesignServicesData();

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            try
            {
                bool isOpen = OpenSQLConnection(sqlConnection);

                if (isOpen)
                {
                    string sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ProposalNum]=@proposalNum", _DBDC, tableName);

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(sqlCommand, sqlConnection))
                        {
                            // A null ProposalNum is sent as an empty string.
                            command.Parameters.AddWithValue("@proposalNum", ProposalNum ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // Each row overwrites the same two properties, so when several
                                    // rows match, the last one read wins.
                                    while (reader.Read())
                                    {
                                        proposal.ProposalNum = reader["ProposalNum"].ToString().Trim();
                                        proposal.RequestType = reader["RequestType"].ToString().Trim();
                                    }
                                }
                            }
                        }
                    }

                    return proposal;
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalExt"));

                return null;
            }

            return null;
        }

        /// <summary>
        /// Reads every row of the extension table into a dictionary keyed by ProposalNum, keeping
        /// only ProposalNum and RequestType. It returns null when the connection does not open or
        /// the query throws.
        /// </summary>
        internal static Dictionary<string, DesignServicesData> GetAllProposalExt(string tableName)
        {
            Dictionary<string, DesignServicesData> dictionaryList = new Dictionary<string, DesignServicesData>();

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            try
            {
                bool isOpen = OpenSQLConnection(sqlConnection);

                if (isOpen)
                {
                    // There is no filter. The whole table is read on every call.
                    string sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(sqlCommand, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DesignServicesData proposal = new DesignServicesData();
                                        proposal.ProposalNum = reader["ProposalNum"].ToString().Trim();
                                        proposal.RequestType = reader["RequestType"].ToString().Trim();

                                        // Duplicate ProposalNum rows are skipped, so the first row
                                        // read for each key is the one kept.
                                        if (!dictionaryList.ContainsKey(proposal.ProposalNum))
                                            dictionaryList.Add(proposal.ProposalNum, proposal);
                                    }
                                }
                            }
                        }
                    }

                    return dictionaryList;
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetAllProposalExt"));

                return null;
            }

            return null;
        }

        #endregion

        #region GetProposalOptions

        /// <summary>
        /// Adds option flags and internal proposal notes to the proposal passed in, and returns
        /// that same object. If no row matches, the object comes back unchanged. It returns null
        /// when the connection does not open or anything throws.
        /// </summary>
        internal static DesignServicesData GetProposalOptions(string tableName, DesignServicesData proposal)
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            try
            {
                bool isOpen = OpenSQLConnection(sqlConnection);

                if (isOpen)
                {
                    string sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ProposalNum]=@proposalNum", _DBDC, tableName);

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(sqlCommand, sqlConnection))
                        {
                            // A null proposal throws here, inside the try block, so the call
                            // returns null.
                            command.Parameters.AddWithValue("@proposalNum", proposal.ProposalNum ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // Each matching row overwrites the fields on the caller's
                                    // object, so the last row read wins.
                                    while (reader.Read())
                                    {
                                        // The table's ID column is stored as OID.
                                        string oid = reader["ID"].ToString().Trim();
                                        // Each of these flags is true only when the value's
                                        // trimmed text is exactly "1".
                                        bool ACAD3D = reader["ACAD3D"].ToString().Trim() == "1" ? true : false;
                                        bool customSite = reader["CustomSite"].ToString().Trim() == "1" ? true : false;
                                        bool customReq = reader["CustomReq"].ToString().Trim() == "1" ? true : false;
                                        string intProposalNotes = reader["IntProposalNotes"].ToString().Trim();
                                        bool SQFT = reader["SQFT"].ToString().Trim() == "1" ? true : false;
                                        bool playAdv = reader["PlayAdv"].ToString().Trim() == "1" ? true : false;

                                        proposal.OID = oid;
                                        proposal.ACAD3D = ACAD3D;
                                        proposal.CustomSite = customSite;
                                        proposal.CustomReq = customReq;
                                        proposal.IntProposalNotes = intProposalNotes;
                                        proposal.SQFT = SQFT;
                                        proposal.PlayAdv = playAdv;
                                    }
                                }
                            }
                        }
                    }

                    return proposal;
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalOptions"));

                return null;
            }

            return null;
        }

        #endregion

        #region GetInstallDeliveryPropoosals

        /// <summary>
        /// Reads every active row of the table and returns a DesignServicesData holding only the
        /// delivery and install addresses of the last row read. It returns null when no row is
        /// read.
        /// </summary>
        internal static DesignServicesData GetInstallDeliveryForProposals(string tableName, string ProposalNum)
        {
            DesignServicesData proposal = null;

            try
            {
                string sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='1'", _DBDC, tableName);

                // Opens no connection of its own. It uses whatever the shared sqlConnection field
                // holds, which must already be open when the method is called, and the using block
                // disposes it afterwards.
                using (sqlConnection)
                {
                    using (SqlCommand command = new SqlCommand(sqlCommand, sqlConnection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                // Each row replaces the previous object, so only the final row's
                                // addresses survive.
                                while (reader.Read())
                                {
                                    proposal = new DesignServicesData
                                    {
                                        DeliveryLocationName = reader["DeliveryLocationName"].ToString().Trim(),
                                        DeliveryStreetAddress = reader["DeliveryAddressLine1"].ToString().Trim(),
                                        DeliveryStreetAddress2 = reader["DeliveryAddressLine2"].ToString().Trim(),
                                        DeliveryCity = reader["DeliveryCity"].ToString().Trim(),
                                        DeliveryState = reader["DeliveryState"].ToString().Trim(),
                                        DeliveryZip = reader["DeliveryZip"].ToString().Trim(),
                                        DeliveryCountry = reader["DeliveryCountry"].ToString().Trim(),
                                        InstallLocationName = reader["InstallLocationName"].ToString().Trim(),
                                        InstallStreetAddress = reader["InstallAddressLine1"].ToString().Trim(),
                                        InstallStreetAddress2 = reader["InstallAddressLine2"].ToString().Trim(),
                                        InstallCity = reader["InstallCity"].ToString().Trim(),
                                        InstallState = reader["InstallState"].ToString().Trim(),
                                        InstallZip = reader["InstallZip"].ToString().Trim(),
                                        InstallCountry = reader["InstallCountry"].ToString().Trim()
                                    };
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // The exception is swallowed, and the method goes on to return the current value
                // of proposal. That value is null, or the last row built before the failure.
                Console.WriteLine(string.Format("Error in function GetInstallDeliveryForProposals"));
            }

            return proposal;
        }

        /// <summary>
        /// Returns two entries per notes row, internal then distributor. An empty list means no row
        /// matched, and null means the query threw. GetProposalByProposalNum retries once on null.
        /// </summary>
        internal static List<string> GetProposalNotesByPurchaseID(string tablename, string ProposalNum)
        {
            // The list starts empty. It stays empty when the connection does not open or no row
            // matches, and GetProposalByProposalNum retries only on null, not on empty.
            List<string> notes = new List<string>();

            try
            {
                // Unlike the other methods, the connection is created inside the try block, so a
                // failure while constructing it also leads to the null result.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                bool isOpen = OpenSQLConnection(sqlConnection);

                if (isOpen)
                {
                    using (sqlConnection)
                    {
                        string sqlCommand = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [ProposalNum] = @proposalNum", _DBDC, tablename);

                        using (SqlCommand command = new SqlCommand(sqlCommand, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@proposalNum", ProposalNum ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Both values are trimmed. A NULL note is added as an
                                        // empty string, so each row always adds exactly two
                                        // entries.
                                        string internalNotes = reader["InternalNotes"].ToString().Trim();
                                        notes.Add(internalNotes);

                                        string distributorNotes = reader["DistributorNotes"].ToString().Trim();
                                        notes.Add(distributorNotes);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetProposalNotesByPurchaseID"));

                return null;
            }

            return notes;
        }

        #endregion
    }
}
