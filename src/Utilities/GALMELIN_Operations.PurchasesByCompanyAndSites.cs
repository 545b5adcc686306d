using PurchaseManager.DataStructures;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static PurchaseManager.Utilities.Utilities;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        internal static List<PurchasesExt> GetPurchaseByCompanyName(string tablename, string orderbyField, string CompanyName, bool showTests, string projectname = "", string purchaseid = "", string repname = "", string poNumber = "", string soNumber = "", 
            string cnText = "", string prNumber = "", string desired_Status = "", DateTime FromDate = default, DateTime ToDate = default, string dateSort = "", bool pendingFreight = false, bool LoadRevisions = false)
        {
            // Revisions are loaded before the query so each row can be matched to its history as
            // it is read.
            if (LoadRevisions == true)
            {
                PurchaseRevisions = GetPurchaseRevisions("PurchaseVault.Revisions");
                // A null map is retried once after a delay. If it is still null, the rows are
                // read without revisions.
                if (PurchaseRevisions == null)
                {
                    ThreadDelay();
                    PurchaseRevisions = GetPurchaseRevisions("PurchaseVault.Revisions");
                }
            }

            // The WHERE clauses and their parameters are built in step. Every placeholder named in
            // a clause in searchdata needs a matching entry in parameters.
            List<PurchasesExt> data = new List<PurchasesExt>();
            List<string> searchdata = new List<string>();
            List<SqlParameter> parameters = new List<SqlParameter>();

            try
            {
                // The shared sqlConnection field is replaced on every call, and the using block
                // below disposes it.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table name is put into the SQL text directly, not passed as a
                        // parameter. Callers must pass a plain table name.
                        var sql = string.Format("USE {0};" +
                            "\nSELECT * FROM [{1}]", _DBDC, tablename);
                        if (repname != string.Empty)
                        {
                            // A double quote anywhere in the text switches to an exact match, with
                            // the quotes stripped and the text trimmed. For example, "Smith" in
                            // quotes matches only Smith, while Smith without quotes matches any
                            // ContactName that contains it.
                            if (repname.Contains("\""))
                            {
                                searchdata.Add("[ContactName] = @ContactName");
                                parameters.Add(new SqlParameter("@ContactName", repname.Replace("\"", "").Trim()));
                            }
                            else
                            {
                                searchdata.Add("[ContactName] LIKE '%' + @ContactName + '%'");
                                parameters.Add(new SqlParameter("@ContactName", repname));
                            }
                        }

                        // Pending freight means no estimate yet but a final freight amount is set.
                        // Both columns are compared to the text '0'.
                        if (pendingFreight)
                            searchdata.Add(string.Format("[FreightEstimate] = '0' AND [FreightFinal] != '0'"));

                        // A null name still passes this check, because null != string.Empty. The
                        // ?? then searches for an empty company name.
                        if (CompanyName != string.Empty)
                        {
                            searchdata.Add("[CompanyName] = @CompanyName");
                            // The company is always matched exactly. Quotes have no special
                            // meaning here.
                            parameters.Add(new SqlParameter("@CompanyName", CompanyName ?? string.Empty));
                        }

                        if (projectname != string.Empty)
                        {
                            // With showTests set, project rows are not filtered for test entries.
                            if (showTests == true)
                            {
                                if (projectname.Contains("\""))
                                {
                                    searchdata.Add("[ProjectName] = @ProjectName");
                                    parameters.Add(new SqlParameter("@ProjectName", projectname.Replace("\"", "").Trim()));
                                }
                                else
                                {
                                    searchdata.Add("[ProjectName] LIKE '%' + @ProjectName + '%'");
                                    parameters.Add(new SqlParameter("@ProjectName", projectname));
                                }
                            }
                            else
                            {
                                if (projectname.Contains("\""))
                                {
                                    // The pattern has no wildcards, so this removes only a project
                                    // whose name is exactly the test title.
                                    searchdata.Add("[ProjectName] = @ProjectName AND NOT [ProjectName] LIKE 'TEST - DO NOT PROCESS'");
                                    parameters.Add(new SqlParameter("@ProjectName", projectname.Replace("\"", "").Trim()));
                                }
                                else
                                {
                                    // The test exclusion is joined with AND to the search term, so
                                    // both must hold for a row to be kept.
                                    searchdata.Add("[ProjectName] LIKE '%' + @ProjectName + '%' AND NOT [ProjectName] LIKE " +
                                        "'TEST - DO NOT PROCESS'");
                                    parameters.Add(new SqlParameter("@ProjectName", projectname));
                                }
                            }

                        }

                        // With no project term and tests hidden, this removes any project whose
                        // name contains the test title anywhere, because of the % wildcards.
                        if (projectname == string.Empty && showTests == false)
                        {
                            searchdata.Add(string.Format("NOT [ProjectName] LIKE '%TEST - DO NOT PROCESS%'", projectname));
                        }

                        // This and the blocks below follow the same rule as the contact name:
                        // quoted text is an exact, trimmed match, and anything else is a substring
                        // match.
                        if (purchaseid != string.Empty)
                        {
                            if (purchaseid.Contains("\""))
                            {
                                searchdata.Add("[PurchaseID] = @PurchaseID");
                                parameters.Add(new SqlParameter("@PurchaseID", purchaseid.Replace("\"", "").Trim()));
                            }
                            else
                            {
                                searchdata.Add("[PurchaseID] LIKE '%' + @PurchaseID + '%'");
                                parameters.Add(new SqlParameter("@PurchaseID", purchaseid));
                            }
                        }

                        if (poNumber != string.Empty)
                        {
                            if (poNumber.Contains("\""))
                            {
                                searchdata.Add("[ProjectPONum] = @ProjectPONum");
                                parameters.Add(new SqlParameter("@ProjectPONum", poNumber.Replace("\"", "").Trim()));
                            }
                            else
                            {
                                searchdata.Add("[ProjectPONum] LIKE '%' + @ProjectPONum + '%'");
                                parameters.Add(new SqlParameter("@ProjectPONum", poNumber));
                            }
                        }

                        if (soNumber != string.Empty)
                        {
                            if (soNumber.Contains("\""))
                            {
                                searchdata.Add("[SONumber] = @SONumber");
                                parameters.Add(new SqlParameter("@SONumber", soNumber.Replace("\"", "").Trim()));
                            }
                            else
                            {
                                searchdata.Add("[SONumber] LIKE '%' + @SONumber + '%'");
                                parameters.Add(new SqlParameter("@SONumber", soNumber));
                            }
                        }

                        // The cnText filter searches GeneralNotes, which is read back as
                        // CustomerNotes below.
                        if (cnText != string.Empty)
                        {
                            if (cnText.Contains("\""))
                            {
                                searchdata.Add("[GeneralNotes] = @GeneralNotes");
                                parameters.Add(new SqlParameter("@GeneralNotes", cnText.Replace("\"", "").Trim()));
                            }
                            else
                            {
                                searchdata.Add("[GeneralNotes] LIKE '%' + @GeneralNotes + '%'");
                                parameters.Add(new SqlParameter("@GeneralNotes", cnText));
                            }
                        }

                        if (prNumber != string.Empty)
                        {
                            if (prNumber.Contains("\""))
                            {
                                searchdata.Add("[ProjectNumber] = @ProjectNumber");
                                parameters.Add(new SqlParameter("@ProjectNumber", prNumber.Replace("\"", "").Trim()));
                            }
                            else
                            {
                                searchdata.Add("[ProjectNumber] LIKE '%' + @ProjectNumber + '%'");
                                parameters.Add(new SqlParameter("@ProjectNumber", prNumber));
                            }
                        }

                        // The status is always an exact match. A null status becomes a search for
                        // an empty status.
                        if (desired_Status != string.Empty)
                        {
                            searchdata.Add("[Status] = @Status");
                            parameters.Add(new SqlParameter("@Status", desired_Status ?? string.Empty));
                        }


                        // The first clause takes WHERE and every later one takes AND. With no
                        // clauses, every row in the table is returned.
                        if (searchdata.Count == 1)
                        {
                            sql = sql + " WHERE " + searchdata[0];
                        }
                        else if (searchdata.Count > 1)
                        {
                            foreach (string query in searchdata)
                            {
                                // The first clause is found by comparing text. Each clause text
                                // here is distinct, so only the first one gets WHERE.
                                if (query == searchdata.First())
                                    sql = sql + " WHERE " + query;
                                else
                                    sql = sql + " AND " + query;
                            }
                        }

                        // The sort column is put into the SQL text inside brackets, not as a
                        // parameter, so it must be a real column name.
                        sql += string.Format(" ORDER BY [{0}]", orderbyField);
                        using (SqlCommand command = new SqlCommand(sql, sqlConnection))
                        {
                            // This adds only the parameters whose clauses were added above, so
                            // placeholders and values stay paired.
                            command.Parameters.AddRange(parameters.ToArray());

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PurchasesExt pdd = new PurchasesExt
                                        {

                                            ID = reader["ID"].ToString().Trim(),

                                            Flag = reader["Flag"].ToString().Trim(),
                                            PDUserName = reader["PDUserName"].ToString().Trim(),
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            ReferencePurchaseID = reader["ReferencePurchaseID"].ToString().Trim(),
                                            SONumber = reader["SONumber"].ToString().Trim(),
                                            BONumber = reader["BONumber"].ToString().Trim(),
                                            Date = reader["Date"].ToString().Trim(),
                                            SubmitDate = (reader["SubmitDate"] == null || reader["SubmitDate"].ToString().Trim() == string.Empty) ? reader["Date"].ToString().Trim() : reader["SubmitDate"].ToString().Trim(),
                                            CompanyName = reader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                            ContactName = reader["ContactName"].ToString().Trim().Trim(),
                                            ContactPhone = reader["ContactPhone"].ToString().Trim(),
                                            ContactFax = reader["ContactFax"].ToString().Trim(),
                                            ContactCell = reader["ContactCell"].ToString().Trim(),
                                            ContactEmail = reader["ContactEmail"].ToString().Trim(),
                                            SalesResponsibleFirstName = reader["SalesResponsibleFirstName"] != null ? reader["SalesResponsibleFirstName"].ToString().Trim() : string.Empty,
                                            SalesResponsibleLastName = reader["SalesResponsibleLastName"] != null ? reader["SalesResponsibleLastName"].ToString().Trim() : string.Empty,
                                            ProjectName = reader["ProjectName"].ToString().ToUpper().Trim(),
                                            ProjectNumber = reader["ProjectNumber"].ToString().Trim(),
                                            OrderHold = Convert.ToInt32(reader["OrderHold"].ToString().Trim()),
                                            ShipPref = Convert.ToInt32(reader["ShipPref"].ToString().Trim()),
                                            ProjectStandard = reader["ProjectStandard"].ToString().Trim(),
                                            ProjectType = reader["ProjectType"].ToString().Trim(),
                                            CustomerType = reader["CustomerType"].ToString().Trim(),
                                            ProjectContract = reader["ProjectContract"].ToString().Trim(),
                                            ProjectPONum = reader["ProjectPONum"].ToString().Trim(),
                                            ProjectEstShipDate = reader["ProjectEstShipDate"].ToString().Trim(),
                                            HoldToDate = reader["HoldToDate"].ToString().Trim(),
                                            AdjShipDate = reader["AdjShipDate"].ToString().Trim(),
                                            ShipDateTime = reader["ShipDateTime"].ToString().Trim(),
                                            GoodwillWarranty = reader["GoodwillWarranty"].ToString().Trim(),
                                            ProjectNotes = reader["ProjectNotes"].ToString().Trim(),
                                            InternalNotes = reader["InternalNotes"].ToString().Trim(),
                                            CustomerNotes = reader["GeneralNotes"].ToString().Trim(),
                                            PromoBoxChecked = ((reader["PromoBoxChecked"].ToString().Trim() == "1") ? 1 : 0) != 0,
                                            PromoBoxSelection = reader["PromoBoxSelection"].ToString().Trim(),
                                            FQNumber = reader["FQNumber"].ToString().Trim(),
                                            Status = reader["Status"].ToString().Trim(),
                                            CCEmailName = reader["CCEmailName"] != null ? reader["CCEmailName"].ToString().Trim() : string.Empty,
                                            CCEmailAddress = reader["CCEmailAddress"] != null ? reader["CCEmailAddress"].ToString().Trim() : string.Empty,
                                            KCDFilename = reader["KCDFilename"].ToString().Trim(),
                                            LockTotal = Convert.ToDouble(reader["LockTotal"].ToString().Trim()),
                                            DesignTabsTotal = Convert.ToDouble(reader["DesignTabsTotal"].ToString().Trim()),
                                            DesignTabsDPTotal = Convert.ToDouble(reader["DesignTabsDPTotal"].ToString().Trim()),
                                            PartsTotal = Convert.ToDouble(reader["PartsTotal"].ToString().Trim()),
                                            PartsDPTotal = Convert.ToDouble(reader["PartsDPTotal"].ToString().Trim()),
                                            FreightEstimate = Convert.ToDouble(reader["FreightEstimate"].ToString().Trim()),
                                            FreightFinal = Convert.ToDouble(reader["FreightFinal"].ToString().Trim()),
                                            PurchaseTotal = Convert.ToDouble(reader["PurchaseTotal"].ToString().Trim()),
                                            PurchaseDPTotal = Convert.ToDouble(reader["PurchaseDPTotal"].ToString().Trim()),
                                            SurchargePercent = reader["SurchargePercent"].ToString().Trim(),
                                            TrackingNumber = reader["TrackingNumber"].ToString().Trim(),
                                            ShippingCompany = reader["ShippingCompany"].ToString().Trim(),
                                            HasCustom = ((reader["HasCustom"].ToString().Trim() == "1") ? 1 : 0) != 0,
                                            HasThirdParty = ((reader["HasThirdParty"].ToString().Trim() == "1") ? 1 : 0) != 0,
                                            HasPromoCodes = (reader["HasPromoCodes"].ToString().Trim() == "1" ? 1 : 0) != 0,
                                            AwaitingParts = (reader["AwaitingParts"].ToString().Trim() == "1" ? 1 : 0) != 0,
                                            IsBackorder = (reader["IsBackorder"].ToString().Trim() == "1" ? 1 : 0) != 0
                                        };

                                        // A failed parse leaves the count at 0. A ship date other
                                        // than the text 1/1/1900 12:00:00 AM is then counted as
                                        // one shipment, so a row that has a date but a 0 count
                                        // reports 1.
                                        int shipDateCount = 0;
                                        try
                                        {
                                            int.TryParse(reader["ShipDateCount"].ToString().Trim(), out shipDateCount);
                                            if (shipDateCount == 0 && pdd.ShipDateTime != "1/1/1900 12:00:00 AM")
                                                shipDateCount = 1;

                                            pdd.ShipDateCount = shipDateCount;
                                        }
                                        catch { }

                                        // Orders that have no revision entry, or all orders
                                        // when revisions could not be read, keep whatever
                                        // RevisionsList they were created with.
                                        if (LoadRevisions && PurchaseRevisions != null)
                                        {
                                            if (PurchaseRevisions.ContainsKey(pdd.PurchaseID))
                                                pdd.RevisionsList = PurchaseRevisions[pdd.PurchaseID];
                                        }

                                        data.Add(pdd);
                                    }
                                }
                            }
                        }
                    }
                }

                // Dates are filtered in memory after the query, and only when both bounds differ
                // from default(DateTime). Setting only one bound applies no date filter.
                if (FromDate != new DateTime() && ToDate != new DateTime())
                {
                    if (dateSort != string.Empty)
                    {
                        // Both bounds are inclusive. A dateSort value that matches none of these
                        // cases leaves the list unfiltered.
                        switch (dateSort)
                        {
                            case "Purchase Date":
                                data = data.Where(p => p.DateTime >= FromDate && p.DateTime <= ToDate).ToList();
                                break;

                            case "Est. Ship Date":
                                // Stored date strings go through Strings.ConvertStringToDateTime.
                                // How unparseable text compares against the bounds depends on what
                                // that helper returns.
                                data = data.Where(p => Strings.ConvertStringToDateTime(p.ProjectEstShipDate) >= FromDate && Strings.ConvertStringToDateTime(p.ProjectEstShipDate) <= ToDate).ToList();
                                break;

                            case "Hold To Date":
                                data = data.Where(p => Strings.ConvertStringToDateTime(p.HoldToDate) >= FromDate && Strings.ConvertStringToDateTime(p.HoldToDate) <= ToDate).ToList();
                                break;

                            case "Adj. Ship Date":
                                data = data.Where(p => Strings.ConvertStringToDateTime(p.AdjShipDate) >= FromDate && Strings.ConvertStringToDateTime(p.AdjShipDate) <= ToDate).ToList();
                                break;

                            case "Ship Date":
                                data = data.Where(p => Strings.ConvertStringToDateTime(p.ShipDateTime) >= FromDate && Strings.ConvertStringToDateTime(p.ShipDateTime) <= ToDate).ToList();
                                break;
                        }
                    }
                    else
                    {
                        // With no sort field chosen, the filter uses the purchase DateTime.
                        data = data.Where(p => p.DateTime >= FromDate && p.DateTime <= ToDate).ToList();
                    }
                }
            }
            catch
            {
                // Any failure, whether connecting, querying, converting or filtering, returns null
                // rather than the rows gathered so far. Callers must check for null.
                Console.WriteLine(string.Format($"Error in function GetPurchaseByCompanyName"));
                return null;
            }

            return data;
        }

        /// <summary>
        /// This reads install details for one purchase. If several rows match, the last one read
        /// wins. If none match, an empty PurchasesInstall is returned rather than null.
        /// </summary>
        internal static PurchasesInstall GetInstallDataByPurchaseID(string tablename, string PurchaseID)
        {
            PurchasesInstall idd = new PurchasesInstall();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The USE statement and the fully qualified table name both point at
                        // _DBDC.
                        using (SqlCommand command = new SqlCommand(string.Format($"USE {_DBDC};" +
                        $"\nSELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [PurchaseID] = @PurchaseID"), sqlConnection))
                        {
                            // A null PurchaseID is sent as an empty string, so it matches only
                            // rows whose key is empty.
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        idd.PurchaseID = reader["PurchaseID"].ToString();
                                        idd.Date = reader["Date"].ToString();
                                        idd.InstallName = reader["InstallName"].ToString();
                                        idd.InstallAddress1 = reader["InstallAddress1"].ToString();
                                        idd.InstallAddress2 = reader["InstallAddress2"].ToString();
                                        idd.InstallCity = reader["InstallCity"].ToString();
                                        idd.InstallState = reader["InstallState"].ToString();
                                        idd.InstallZip = reader["InstallZip"].ToString();
                                        idd.InstallCountry = reader["InstallCountry"].ToString();
                                        idd.InstallContactName = reader["InstallContactName"].ToString();
                                        idd.InstallContactPhone = reader["InstallContactPhone"].ToString();
                                        idd.InstallType = reader["InstallType"].ToString();
                                    }
                                }
                            }
                        }
                    }
                }

                // This only logs the connection state. After the using block has disposed the
                // connection, it normally reports Closed.
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format($"GetInstallDataByPurchaseID > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format($"GetInstallDataByPurchaseID > Connection Open"));
            }
            catch
            {
                // Errors return null, which is different from the empty object returned when no
                // row matches.
                Console.WriteLine(string.Format($"Error in function GetInstallDataByPurchaseID"));
                return null;
            }

            return idd;
        }

        /// <summary>
        /// This reads every install row into a map keyed by PurchaseID.
        /// </summary>
        internal static Dictionary<string, PurchasesInstall> GetAllInstallDataForPurchases(string tablename)
        {
            Dictionary<string, PurchasesInstall> returnData = new Dictionary<string, PurchasesInstall>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format($"USE {_DBDC};" +
                        $"\nSELECT * FROM [{_DBDC}].[dbo].[{tablename}]"), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PurchasesInstall idd = new PurchasesInstall
                                        {
                                            PurchaseID = reader["PurchaseID"].ToString(),
                                            Date = reader["Date"].ToString(),
                                            InstallName = reader["InstallName"].ToString(),
                                            InstallAddress1 = reader["InstallAddress1"].ToString(),
                                            InstallAddress2 = reader["InstallAddress2"].ToString(),
                                            InstallCity = reader["InstallCity"].ToString(),
                                            InstallState = reader["InstallState"].ToString(),
                                            InstallZip = reader["InstallZip"].ToString(),
                                            InstallCountry = reader["InstallCountry"].ToString(),
                                            InstallContactName = reader["InstallContactName"].ToString(),
                                            InstallContactPhone = reader["InstallContactPhone"].ToString(),
                                            InstallType = reader["InstallType"].ToString()
                                        };

                                        // When a PurchaseID repeats, the first row read is kept
                                        // and later ones are skipped, so the order the rows come
                                        // back in decides which one stays.
                                        if (!returnData.ContainsKey(idd.PurchaseID))
                                            returnData.Add(idd.PurchaseID, idd);

                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format($"GetAllInstallDataForPurchases > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format($"GetAllInstallDataForPurchases > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format($"Error in function GetAllInstallDataForPurchases"));
                return null;
            }

            return returnData;
        }

        /// <summary>
        /// This reads customer details for one purchase. The last matching row wins, and no match
        /// gives an empty object.
        /// </summary>
        internal static CustomerInformation GetCustomerDataByPurchaseID(string tablename, string PurchaseID)
        {
            CustomerInformation cid = new CustomerInformation();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Unlike the install query there is no USE prefix. The fully qualified
                        // name selects the database.
                        using (SqlCommand command = new SqlCommand(string.Format($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [PurchaseID] = @PurchaseID"), sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        cid.PurchaseID = reader["PurchaseID"].ToString();
                                        cid.Date = reader["Date"].ToString();
                                        cid.Organization = reader["Organization"].ToString();
                                        cid.CustomerName = reader["CustomerName"].ToString();
                                        cid.Address1 = reader["Address1"].ToString();
                                        cid.Address2 = reader["Address2"].ToString();
                                        cid.City = reader["City"].ToString();
                                        cid.State = reader["State"].ToString();
                                        cid.Zip = reader["Zip"].ToString();
                                        cid.Country = reader["Country"].ToString();
                                        cid.Phone = reader["Phone"].ToString();
                                        cid.Fax = reader["Fax"].ToString();
                                        cid.Email = reader["Email"].ToString();
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format($"GetCustomerDataByPurchaseID > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format($"GetCustomerDataByPurchaseID > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format($"Error in function GetCustomerDataByPurchaseID"));
                return null;
            }

            return cid;
        }

        /// <summary>
        /// This reads delivery and MK delivery details for one purchase. The last matching row
        /// wins, and no match gives an empty PurchasesDeliveryExt.
        /// </summary>
        internal static PurchasesDeliveryExt GetDeliveryDataByPurchaseID(string tablename, string PurchaseID)
        {
            PurchasesDeliveryExt idd = new PurchasesDeliveryExt();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [PurchaseID] = @PurchaseID"), sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        idd.PurchaseID = reader["PurchaseID"].ToString();
                                        idd.Date = reader["Date"].ToString();
                                        idd.DeliveryName = reader["DeliveryName"].ToString();
                                        idd.DeliveryAddress1 = reader["DeliveryAddress1"].ToString();
                                        idd.DeliveryAddress2 = reader["DeliveryAddress2"].ToString();
                                        idd.DeliveryCity = reader["DeliveryCity"].ToString();
                                        idd.DeliveryState = reader["DeliveryState"].ToString();
                                        idd.DeliveryZip = reader["DeliveryZip"].ToString();
                                        idd.DeliveryCountry = reader["DeliveryCountry"].ToString();
                                        idd.DeliveryContactName = reader["DeliveryContactName"].ToString();
                                        idd.DeliveryContactPhone = reader["DeliveryContactPhone"].ToString();
                                        idd.DeliveryNotes = reader["DeliveryNotes"].ToString();
                                        idd.MKDeliveryName = reader["MKDeliveryName"].ToString();
                                        idd.MKDeliveryAddress1 = reader["MKDeliveryAddress1"].ToString();
                                        idd.MKDeliveryAddress2 = reader["MKDeliveryAddress2"].ToString();
                                        idd.MKDeliveryCity = reader["MKDeliveryCity"].ToString();
                                        idd.MKDeliveryState = reader["MKDeliveryState"].ToString();
                                        idd.MKDeliveryZip = reader["MKDeliveryZip"].ToString();
                                        idd.MKDeliveryCountry = reader["MKDeliveryCountry"].ToString();
                                        idd.MKDeliveryContactName = reader["MKDeliveryContactName"].ToString();
                                        idd.MKDeliveryContactPhone = reader["MKDeliveryContactPhone"].ToString();
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format($"GetDeliveryDataByPurchaseID > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format($"GetDeliveryDataByPurchaseID > Connection Open"));
            }
            catch
            {
                Console.WriteLine(string.Format($"Error in function GetDeliveryDataByPurchaseID"));
                return null;
            }

            return idd;
        }

        /// <summary>
        /// This reads every delivery row into a map keyed by PurchaseID, keeping the first row for
        /// each key.
        /// </summary>
        internal static Dictionary<string, PurchasesDeliveryExt> GetAllDeliveryDataForPurchases(string tablename)
        {
            Dictionary<string, PurchasesDeliveryExt> returnData = new Dictionary<string, PurchasesDeliveryExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]"), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PurchasesDeliveryExt idd = new PurchasesDeliveryExt
                                        {
                                            PurchaseID = reader["PurchaseID"].ToString(),
                                            Date = reader["Date"].ToString(),
                                            DeliveryName = reader["DeliveryName"].ToString(),
                                            DeliveryAddress1 = reader["DeliveryAddress1"].ToString(),
                                            DeliveryAddress2 = reader["DeliveryAddress2"].ToString(),
                                            DeliveryCity = reader["DeliveryCity"].ToString(),
                                            DeliveryState = reader["DeliveryState"].ToString(),
                                            DeliveryZip = reader["DeliveryZip"].ToString(),
                                            DeliveryCountry = reader["DeliveryCountry"].ToString(),
                                            DeliveryContactName = reader["DeliveryContactName"].ToString(),
                                            DeliveryContactPhone = reader["DeliveryContactPhone"].ToString(),
                                            DeliveryNotes = reader["DeliveryNotes"].ToString(),
                                            MKDeliveryName = reader["MKDeliveryName"].ToString(),
                                            MKDeliveryAddress1 = reader["MKDeliveryAddress1"].ToString(),
                                            MKDeliveryAddress2 = reader["MKDeliveryAddress2"].ToString(),
                                            MKDeliveryCity = reader["MKDeliveryCity"].ToString(),
                                            MKDeliveryState = reader["MKDeliveryState"].ToString(),
                                            MKDeliveryZip = reader["MKDeliveryZip"].ToString(),
                                            MKDeliveryCountry = reader["MKDeliveryCountry"].ToString(),
                                            MKDeliveryContactName = reader["MKDeliveryContactName"].ToString(),
                                            MKDeliveryContactPhone = reader["MKDeliveryContactPhone"].ToString()
                                        };

                                        if (!returnData.ContainsKey(idd.PurchaseID))
                                            returnData.Add(idd.PurchaseID, idd);
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format($"GetAllDeliveryDataForPurchases > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format($"GetAllDeliveryDataForPurchases > Connection Open"));
            }
            catch
            {
                // Unlike the other readers, a failure here does not return null. The map is
                // returned holding whatever rows were added before the error, which may be none.
                Console.WriteLine(string.Format($"Error in function GetAllDeliveryDataForPurchases"));
            }

            return returnData;
        }
    }
}
