/*
 * Provides the SQL Server data access for the purchasing dashboard: it reads detail rows grouped
 * or filtered by purchase, inserts header and detail rows, deletes a purchase's rows, and gathers
 * purchase dates, components and company abbreviations for reporting. Every method uses one
 * connection string that the static initializers build from values returned by Security.Decrypt.
 * The key for those calls is itself derived from an earlier decrypted value, so the fields below
 * must initialize in their written order. Read methods put a fresh connection in the shared static
 * sqlConnection, open it through OpenSQLConnection, and log its state after the using block has
 * disposed it; write methods use a local connection. For reporting, GetPurchasesDates builds the
 * PurchaseID-to-date map that GetPurchasesDetailComponents and GetCompanyAbbrevByPurchaseID use as
 * a filter; most readers signal failure with null, writers with a non-empty message.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using PurchaseManager.DataStructures;
using SQLTables;
using Renci.SshNet;
using MySql.Data.MySqlClient;
using MimeKit;
using MailKit.Net.Smtp;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        #region Private Funcionality vars
        /// <summary>
        /// This decryption uses a literal key, and its result is only raw material for the salt
        /// built on the next lines.
        /// </summary>
        private static string sbase = Security.Decrypt("5+qcdPvmF1I11eV2G8aFTLYpj63rVnD++ANvPMh+j4o=", "<decryption-key>");
        /// <summary>
        /// Splitting on '!' must give at least two non-empty pieces, because sb1[1] and the
        /// Substring calls below throw on fewer or empty pieces, which would fail the type
        /// initializer and make every member of this class unusable.
        /// </summary>
        private static string[] sb1 = sbase.Split('!');
        /// <summary>
        /// Keeps the first piece except its first character, which becomes 'k'; an illustrative
        /// piece "xab" would give "kab".
        /// </summary>
        private static string sb2 = "k" + sb1[0].Substring(1, sb1[0].Length - 1);
        /// <summary>
        /// Does the same to the second piece with 'c', so an illustrative "ycd" would give "ccd".
        /// </summary>
        private static string sb3 = "c" + sb1[1].Substring(1, sb1[1].Length - 1);
        /// <summary>
        /// The rebuilt second piece comes first, so the samples above give "ccd" + "kab" =
        /// "ccdkab"; this value is the key for the four decryptions below and is also exposed
        /// through Salt.
        /// </summary>
        private static string salt = sb3 + sb2;
        /// <summary>
        /// Server, database, user and password are each decrypted with the derived salt, so these
        /// lines depend on salt already being set above them.
        /// </summary>
        private static string _SRVDC = Security.Decrypt("/prsyqFH8NwKyHl40APBT2z2SPYW6bAIobP5VpQhc+4=", salt);
        private static string _DBDC = Security.Decrypt("Rmk1Mqj1YrbNGc6QuNsKIg==", salt);
        private static string _UDC = Security.Decrypt("/uA0bR2AthPWompk1RWmQA==", salt);
        private static string _PDC = Security.Decrypt("DYCJ2goQbAlci/h1/MHAw2vIICGFRSqD+LRR0vxrqfI=", salt);
        /// <summary>
        /// Built once from the decrypted parts, with up to 3 reconnect attempts 5 seconds apart and
        /// a 15-second open timeout; every method here connects with it, and the decrypted database
        /// name is also used as a prefix or USE target in the queries.
        /// </summary>
        internal static string _SQL_Connection_String = $"Server={_SRVDC}; Database={_DBDC}; UID={_UDC}; Pwd={_PDC};Encrypt=True; TrustServerCertificate=True; ConnectRetryCount=3; ConnectRetryInterval=5; Connection Timeout=15;";
        /// <summary>
        /// Table name qualified with an explicit PartRequests schema, unlike the dbo tables the
        /// queries below address.
        /// </summary>
        private static string _FQTableName = "PartRequests.FreightQuotes";
        /// <summary>
        /// Shared by the read methods: each replaces it with a new connection before opening, and
        /// the using block around its query disposes it, so after a normal run its State is Closed.
        /// </summary>
        private static SqlConnection sqlConnection = new SqlConnection(); // Initialize the SQL connection
        #endregion
        /// <summary>
        /// Controls only whether OpenSQLConnection prints its error text; it starts false, so
        /// failed opens are silent by default.
        /// </summary>
        private static bool ShowConsoleMessages = false;
        /// <summary>
        /// Static map from a string key to a list of Revisions, shared by all callers for the life
        /// of the process.
        /// </summary>
        private static Dictionary<string, List<Revisions>> _PurchaseRevisions = new Dictionary<string, List<Revisions>>();
        /// <summary>
        /// Process-wide error text that starts empty.
        /// </summary>
        internal static string ErrorMessage = string.Empty;

        #region Inventory Operations
        /// <summary>
        /// Loads the table's detail rows, all of them or only those whose CompanyAbbrev equals the
        /// argument, and groups them by PurchaseID. A connection that cannot be opened yields an
        /// empty dictionary, while any read or conversion exception yields null, so callers must
        /// tell these two cases apart.
        /// </summary>
        internal static Dictionary<string, List<PurchasingDashDetail>> GetAllPurchasingDashboardDetail(string tablename, string CompanyAbbrev)
        {
            Dictionary<string, List<PurchasingDashDetail>> retData = new Dictionary<string, List<PurchasingDashDetail>>();
            try
            {
                // Each call replaces the shared field with a new connection, so a connection
                // disposed by an earlier call is not reopened.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // When the open fails, the query is skipped and the still-empty dictionary is
                // returned.
                if (OpenSQLConnection(sqlConnection))
                {
                    // An empty CompanyAbbrev selects all rows; a null one is not equal to
                    // string.Empty, so it takes the filtered query and the parameter sends an
                    // empty string, matching only rows whose abbreviation is empty.
                    string query = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] ";
                    if (CompanyAbbrev != string.Empty) query = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [CompanyAbbrev] = @CompanyAbbrev";

                    // Disposing the shared connection here closes it once reading ends, also when
                    // an exception leaves the block.
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            if (CompanyAbbrev != string.Empty)
                                command.Parameters.AddWithValue("@CompanyAbbrev", CompanyAbbrev ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Columns are read as trimmed text; ID must parse as an
                                        // Int32, so a non-numeric or NULL ID throws and the whole
                                        // method returns null, and the flag columns count as true
                                        // only when their text is exactly "1".
                                        PurchasingDashDetail pd = new PurchasingDashDetail
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            ParentPartID = reader["ParentPartID"].ToString().Trim(),
                                            ParentPartNum = reader["ParentPartNum"].ToString().Trim(),
                                            Manufacturer = reader["Manufacturer"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Qty = reader["Qty"].ToString().Trim(),
                                            MSRP = reader["MSRP"].ToString().Trim(),
                                            Discount = reader["Discount"].ToString().Trim(),
                                            DistributorCost = reader["DistributorCost"].ToString().Trim(),
                                            TotalCost = reader["TotalCost"].ToString().Trim(),
                                            ThirdParty = reader["ThirdParty"].ToString().Trim() == "1" ? true : false,
                                            Custom = reader["Custom"].ToString().Trim() == "1" ? true : false,
                                            Backordered = reader["Backordered"].ToString().Trim() == "1" ? true : false,
                                            Flag = reader["Flag"].ToString().Trim(),
                                            Purchased = reader["Purchased"].ToString().Trim() == "1" ? true : false,
                                            PCPONum = reader["PCPONum"].ToString().Trim(),
                                            ShipDate = reader["ShipDate"].ToString().Trim(),
                                            ShipsToSite = reader["ShipsToSite"].ToString().Trim() == "1" ? true : false,
                                            DeliveryDate = reader["DeliveryDate"].ToString().Trim()
                                        };

                                        // Cleared first so the list holds only entries parsed from
                                        // this row's ColorList column.
                                        pd.ColorList.Clear();
                                        // A database NULL arrives as DBNull, whose text is empty,
                                        // so it skips parsing just like an empty column.
                                        string colorlist = reader["ColorList"] != null ? reader["ColorList"].ToString().Trim() : string.Empty;
                                        // Parsing runs only when the text contains '~'; a value
                                        // such as "P1~A~R|P2~B~G" splits on '|' into two entries,
                                        // and each splits on '~' into PartNumber, Prefix and
                                        // Value.
                                        if (colorlist.Contains("~"))
                                        {
                                            var splitlist = reader["ColorList"].ToString().Trim().Split('|').ToList();
                                            foreach (string cl in splitlist)
                                            {
                                                var splitcl = cl.Split('~').ToList();
                                                // Entries without exactly three parts, such as
                                                // "P3~A" or an empty piece left by a trailing '|',
                                                // are dropped without error.
                                                if (splitcl.Count == 3)
                                                {
                                                    string cln0 = splitcl[0].Trim();
                                                    string cln1 = splitcl[1].Trim();
                                                    string cln2 = splitcl[2].Trim();
                                                    Comp3DLookup colorc = new Comp3DLookup
                                                    {
                                                        PartNumber = cln0,
                                                        Prefix = cln1,
                                                        Value = cln2
                                                    };

                                                    pd.ColorList.Add(colorc);
                                                }
                                            }
                                        }

                                        // Rows are appended under their PurchaseID in the order
                                        // the reader returns them, and the first row of a purchase
                                        // creates its list.
                                        if (!retData.ContainsKey(pd.PurchaseID))
                                            retData.Add(pd.PurchaseID, new List<PurchasingDashDetail> { pd });
                                        else
                                            retData[pd.PurchaseID].Add(pd);
                                    }
                                }
                            }
                        }
                    }
                }

                // The using block has already disposed the connection, so a normal run reports
                // Closed here, and a failed open also leaves it Closed.
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetAllPurchasingDashboardDetail > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetAllPurchasingDashboardDetail > Connection Open"));

            }
            catch (Exception e)
            {
                // Any failure discards the rows read so far, and only the exception message is
                // printed.
                Console.WriteLine($"Error in function GetAllPurchasingDashboardDetail\n{e.Message}");
                return null;
            }

            return retData;
        }

        /// <summary>
        /// Returns the detail rows for one PurchaseID as a flat list in reader order, with the same
        /// result rules as the grouped reader: an empty list after a failed open, null after any
        /// exception.
        /// </summary>
        internal static List<PurchasingDashDetail> GetPurchasingDashboardDetail(string tablename, string PurchaseID)
        {
            List<PurchasingDashDetail> retData = new List<PurchasingDashDetail>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string query = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [PurchaseID] = @PurchaseID";

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            // A null PurchaseID is sent as an empty string, matching only rows
                            // whose PurchaseID is empty.
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // ID parsing and the rule that only the text "1" means
                                        // true are the same as in the grouped reader above.
                                        PurchasingDashDetail pd = new PurchasingDashDetail
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            ParentPartID = reader["ParentPartID"].ToString().Trim(),
                                            ParentPartNum = reader["ParentPartNum"].ToString().Trim(),
                                            Manufacturer = reader["Manufacturer"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Qty = reader["Qty"].ToString().Trim(),
                                            MSRP = reader["MSRP"].ToString().Trim(),
                                            Discount = reader["Discount"].ToString().Trim(),
                                            DistributorCost = reader["DistributorCost"].ToString().Trim(),
                                            TotalCost = reader["TotalCost"].ToString().Trim(),
                                            ThirdParty = reader["ThirdParty"].ToString().Trim() == "1" ? true : false,
                                            Custom = reader["Custom"].ToString().Trim() == "1" ? true : false,
                                            Backordered = reader["Backordered"].ToString().Trim() == "1" ? true : false,
                                            Flag = reader["Flag"].ToString().Trim(),
                                            Purchased = reader["Purchased"].ToString().Trim() == "1" ? true : false,
                                            PCPONum = reader["PCPONum"].ToString().Trim(),
                                            ShipDate = reader["ShipDate"].ToString().Trim(),
                                            ShipsToSite = reader["ShipsToSite"].ToString().Trim() == "1" ? true : false,
                                            DeliveryDate = reader["DeliveryDate"].ToString().Trim()
                                        };

                                        pd.ColorList.Clear();
                                        // Same ColorList format as above: '|' between entries, '~'
                                        // within one, and exactly three parts required.
                                        string colorlist = reader["ColorList"] != null ? reader["ColorList"].ToString().Trim() : string.Empty;
                                        if (colorlist.Contains("~"))
                                        {
                                            var splitlist = reader["ColorList"].ToString().Trim().Split('|').ToList();
                                            foreach (string cl in splitlist)
                                            {
                                                var splitcl = cl.Split('~').ToList();
                                                if (splitcl.Count == 3)
                                                {
                                                    string cln0 = splitcl[0].Trim();
                                                    string cln1 = splitcl[1].Trim();
                                                    string cln2 = splitcl[2].Trim();
                                                    Comp3DLookup colorc = new Comp3DLookup
                                                    {
                                                        PartNumber = cln0,
                                                        Prefix = cln1,
                                                        Value = cln2
                                                    };

                                                    pd.ColorList.Add(colorc);
                                                }
                                            }
                                        }

                                        retData.Add(pd);
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasingDashboardDetail > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasingDashboardDetail > Connection Open"));

            }
            catch (Exception e)
            {
                Console.WriteLine($"Error in function GetPurchasingDashboardDetail\n{e.Message}");
                return null;
            }

            return retData;
        }


        /// <summary>
        /// Inserts one dashboard header row built from pdb into the dbo table named by tableName.
        /// It returns an empty string on success or a message prefixed with the method name on any
        /// failure, so callers test the result for string.Empty instead of catching exceptions.
        /// </summary>
        internal static string CreatePurchasingDashboardData(string tableName, PurchasingDashData pdb)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                { 
                    // Open is called directly, so a connection failure goes to the catch and comes
                    // back as the returned message.
                    connection.Open();
                    string querystring = string.Empty;

                    querystring = $"INSERT INTO [dbo].[{tableName}] " +
                    $"([PDUserName], [Date], [ProjectName], [PurchaseID], [ReferencePurchaseID], [SONumber], [BONumber], [ProjectPONum], [ProjectNumber], [CompanyName], [CompanyAbbrev], [ContactName], [ContactPhone], [ContactFax], [ContactCell], [ContactEmail], [CustomCount], [ThirdPartyCount], [PurchaseStatus], [InternalNotes], [GeneralNotes], [AwaitingParts], [IsBackorder], [OrderHold], [Flag], [Completed], [Active]) " +
                    $"VALUES " +
                    $"(@PDUserName, @Date, @ProjectName, @PurchaseID, @ReferencePurchaseID, @SONumber, @BONumber, @ProjectPONum, @ProjectNumber, @CompanyName, @CompanyAbbrev, @ContactName, @ContactPhone, @ContactFax, @ContactCell, @ContactEmail, @CustomCount, @ThirdPartyCount, @PurchaseStatus, @InternalNotes, @GeneralNotes, @AwaitingParts, @IsBackorder, @OrderHold, @Flag, @Completed, @Active)";

                    using (SqlCommand cmd = new SqlCommand(querystring, connection))
                    {
                        cmd.Parameters.AddWithValue("@PDUserName", pdb.PDUserName);
                        cmd.Parameters.AddWithValue("@Date", pdb.Date);
                        cmd.Parameters.AddWithValue("@ProjectName", pdb.ProjectName);
                        cmd.Parameters.AddWithValue("@PurchaseID", pdb.PurchaseID);
                        cmd.Parameters.AddWithValue("@ReferencePurchaseID", pdb.ReferencePurchaseID);
                        cmd.Parameters.AddWithValue("@SONumber", pdb.SONumber);
                        cmd.Parameters.AddWithValue("@BONumber", pdb.BONumber);
                        cmd.Parameters.AddWithValue("@ProjectPONum", pdb.ProjectPONum);
                        cmd.Parameters.AddWithValue("@ProjectNumber", pdb.ProjectNumber);
                        cmd.Parameters.AddWithValue("@CompanyName", pdb.CompanyName);
                        cmd.Parameters.AddWithValue("@CompanyAbbrev", pdb.CompanyAbbrev);
                        cmd.Parameters.AddWithValue("@ContactName", pdb.ContactName);
                        cmd.Parameters.AddWithValue("@ContactPhone", pdb.ContactPhone);
                        cmd.Parameters.AddWithValue("@ContactFax", pdb.ContactFax);
                        cmd.Parameters.AddWithValue("@ContactCell", pdb.ContactCell);
                        cmd.Parameters.AddWithValue("@ContactEmail", pdb.ContactEmail);
                        cmd.Parameters.AddWithValue("@CustomCount", pdb.CustomCount);
                        cmd.Parameters.AddWithValue("@ThirdPartyCount", pdb.ThirdPartyCount);
                        cmd.Parameters.AddWithValue("@PurchaseStatus", pdb.PurchaseStatus);
                        cmd.Parameters.AddWithValue("@InternalNotes", pdb.InternalNotes);
                        cmd.Parameters.AddWithValue("@GeneralNotes", pdb.GeneralNotes);
                        // Booleans are stored as the text "1" or "0", the same form the readers in
                        // this file compare against.
                        cmd.Parameters.AddWithValue("@AwaitingParts", pdb.AwaitingParts ? "1" : "0");
                        cmd.Parameters.AddWithValue("@IsBackorder", pdb.IsBackorder ? "1" : "0");
                        cmd.Parameters.AddWithValue("@OrderHold", pdb.OrderHold ? "1" : "0");
                        cmd.Parameters.AddWithValue("@Flag", pdb.Flag);
                        // A new header is always written as not completed, whatever pdb holds.
                        cmd.Parameters.AddWithValue("@Completed", "0");
                        cmd.Parameters.AddWithValue("@Active", pdb.Active ? "1" : "0");
                        // Runs the insert once; any database error surfaces as the returned
                        // message, not as an exception.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // The message carries the method name so a caller can show it as it is.
                return $"CreatePurchasingDashboardData Error: {e.Message}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Inserts a single detail row and returns an empty string or an error message. The
        /// purchase-tracking columns are not copied from pdd: Purchased, PCPONum, ShipDate,
        /// ShipsToSite and DeliveryDate always start as "0" or empty for a new row.
        /// </summary>
        internal static string CreatePurchasingDashboardDataDetail(string tableName, PurchasingDashDetail pdd)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                { 
                    connection.Open();

                    string querystring = string.Empty;

                    querystring = $"INSERT INTO [dbo].[{tableName}] " +
                    $"([PurchaseID], [ParentPartID], [ParentPartNum], [Manufacturer], [PartNumber], [CompanyAbbrev], [Description], [ColorList], [Qty], [MSRP], [Discount], [DistributorCost], [TotalCost], [ThirdParty], [Custom], [Backordered], [Flag], [Purchased], [PCPONum], [ShipDate], [ShipsToSite], [DeliveryDate]) " +
                    $"VALUES " +
                    $"(@PurchaseID, @ParentPartID, @ParentPartNum, @Manufacturer, @PartNumber, @CompanyAbbrev, @Description, @ColorList, @Qty, @MSRP, @Discount, @DistributorCost, @TotalCost, @ThirdParty, @Custom, @Backordered, @Flag, @Purchased, @PCPONum, @ShipDate, @ShipsToSite, @DeliveryDate)";

                    using (SqlCommand cmd = new SqlCommand(querystring, connection))
                    {
                        cmd.Parameters.AddWithValue("@PurchaseID", pdd.PurchaseID);
                        cmd.Parameters.AddWithValue("@ParentPartID", pdd.ParentPartID);
                        cmd.Parameters.AddWithValue("@ParentPartNum", pdd.ParentPartNum);
                        cmd.Parameters.AddWithValue("@Manufacturer", pdd.Manufacturer);
                        cmd.Parameters.AddWithValue("@PartNumber", pdd.PartNumber);
                        cmd.Parameters.AddWithValue("@CompanyAbbrev", pdd.CompanyAbbrev);
                        cmd.Parameters.AddWithValue("@Description", pdd.Description);
                        cmd.Parameters.AddWithValue("@Qty", pdd.Qty);
                        cmd.Parameters.AddWithValue("@MSRP", pdd.MSRP);
                        cmd.Parameters.AddWithValue("@Discount", pdd.Discount);
                        cmd.Parameters.AddWithValue("@DistributorCost", pdd.DistributorCost);
                        cmd.Parameters.AddWithValue("@TotalCost", pdd.TotalCost);
                        cmd.Parameters.AddWithValue("@ThirdParty", pdd.ThirdParty ? "1" : "0");
                        cmd.Parameters.AddWithValue("@Custom", pdd.Custom ? "1" : "0");
                        cmd.Parameters.AddWithValue("@Backordered", pdd.Backordered ? "1" : "0");
                        cmd.Parameters.AddWithValue("@Flag", pdd.Flag);
                        // Fixed starting values for a row that has not been bought or shipped yet.
                        cmd.Parameters.AddWithValue("@Purchased", "0");
                        cmd.Parameters.AddWithValue("@PCPONum", "");
                        cmd.Parameters.AddWithValue("@ShipDate", "");
                        cmd.Parameters.AddWithValue("@ShipsToSite", "0");
                        cmd.Parameters.AddWithValue("@DeliveryDate", "");

                        // Serializes ColorList into the form the readers parse: each entry as
                        // PartNumber~Prefix~Value, with '|' only between entries; with two entries
                        // the counter is 1 and then 2, so '|' follows only the first, giving
                        // "P1~A~R|P2~B~G".
                        int i = 0;
                        string colorlist = string.Empty;
                        foreach (Comp3DLookup c in pdd.ColorList)
                        {
                            i++;
                            colorlist += $"{c.PartNumber}~{c.Prefix}~{c.Value}";
                            if (i < pdd.ColorList.Count)
                                colorlist += "|";
                        }

                        // An empty list stores an empty string, which the readers leave unparsed
                        // because it has no '~'.
                        if (colorlist != string.Empty)
                            cmd.Parameters.AddWithValue("@ColorList", colorlist);
                        else
                            cmd.Parameters.AddWithValue("@ColorList", string.Empty);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                return $"CreatePurchasingDashboardDataDetail Error: {e.Message}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Batch form of the single-detail insert, with every row sent over one connection opened
        /// once. Rows whose PartNumber is "SURCHARGE" in any letter case are skipped. No
        /// transaction wraps the loop, so when a row fails, the rows inserted before it remain and
        /// the remaining rows are not attempted.
        /// </summary>
        internal static string CreatePurchasingDashboardDataDetails(string tableName, List<PurchasingDashDetail> pddList)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    foreach (PurchasingDashDetail pdd in pddList)
                    {
                        // ToUpper makes the match case-insensitive; a null PartNumber throws here
                        // and ends the batch with an error message.
                        if (pdd.PartNumber.ToUpper() == "SURCHARGE")
                        {
                            //Do nothing, this part is a surcharge added to the Quote XML for JobBoss and should not be included here.
                        }
                        else
                        {
                            string querystring = string.Empty;

                            querystring = $"INSERT INTO [dbo].[{tableName}] " +
                            $"([PurchaseID], [ParentPartID], [ParentPartNum], [Manufacturer], [PartNumber], [CompanyAbbrev], [Description], [ColorList], [Qty], [MSRP], [Discount], [DistributorCost], [TotalCost], [ThirdParty], [Custom], [Backordered], [Flag], [Purchased], [PCPONum], [ShipDate], [ShipsToSite], [DeliveryDate]) " +
                            $"VALUES " +
                            $"(@PurchaseID, @ParentPartID, @ParentPartNum, @Manufacturer, @PartNumber, @CompanyAbbrev, @Description, @ColorList, @Qty, @MSRP, @Discount, @DistributorCost, @TotalCost, @ThirdParty, @Custom, @Backordered, @Flag, @Purchased, @PCPONum, @ShipDate, @ShipsToSite, @DeliveryDate)";

                            using (SqlCommand cmd = new SqlCommand(querystring, connection))
                            {
                                cmd.Parameters.AddWithValue("@PurchaseID", pdd.PurchaseID);
                                cmd.Parameters.AddWithValue("@ParentPartID", pdd.ParentPartID);
                                cmd.Parameters.AddWithValue("@ParentPartNum", pdd.ParentPartNum);
                                cmd.Parameters.AddWithValue("@Manufacturer", pdd.Manufacturer);
                                cmd.Parameters.AddWithValue("@PartNumber", pdd.PartNumber);
                                cmd.Parameters.AddWithValue("@CompanyAbbrev", pdd.CompanyAbbrev);
                                cmd.Parameters.AddWithValue("@Description", pdd.Description);
                                cmd.Parameters.AddWithValue("@Qty", pdd.Qty);
                                cmd.Parameters.AddWithValue("@MSRP", pdd.MSRP);
                                cmd.Parameters.AddWithValue("@Discount", pdd.Discount);
                                cmd.Parameters.AddWithValue("@DistributorCost", pdd.DistributorCost);
                                cmd.Parameters.AddWithValue("@TotalCost", pdd.TotalCost);
                                cmd.Parameters.AddWithValue("@ThirdParty", pdd.ThirdParty ? "1" : "0");
                                cmd.Parameters.AddWithValue("@Custom", pdd.Custom ? "1" : "0");
                                cmd.Parameters.AddWithValue("@Backordered", pdd.Backordered ? "1" : "0");
                                cmd.Parameters.AddWithValue("@Flag", pdd.Flag);
                                // Same reset values and the same ColorList serialization as
                                // CreatePurchasingDashboardDataDetail.
                                cmd.Parameters.AddWithValue("@Purchased", "0");
                                cmd.Parameters.AddWithValue("@PCPONum", "");
                                cmd.Parameters.AddWithValue("@ShipDate", "");
                                cmd.Parameters.AddWithValue("@ShipsToSite", "0");
                                cmd.Parameters.AddWithValue("@DeliveryDate", "");

                                int i = 0;
                                string colorlist = string.Empty;
                                foreach (Comp3DLookup c in pdd.ColorList)
                                {
                                    i++;
                                    colorlist += $"{c.PartNumber}~{c.Prefix}~{c.Value}";
                                    if (i < pdd.ColorList.Count)
                                        colorlist += "|";
                                }

                                if (colorlist != string.Empty)
                                    cmd.Parameters.AddWithValue("@ColorList", colorlist);
                                else
                                    cmd.Parameters.AddWithValue("@ColorList", string.Empty);

                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return $"CreatePurchasingDashboardDataDetails Error: {e.Message}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Deletes every row for a PurchaseID, first from the dashboard table and then from the
        /// details table, on one connection. The success text comes back even when no rows matched,
        /// because the affected-row counts are not read. If the first delete succeeds and the
        /// second throws, the header rows are already gone and the error text is returned.
        /// </summary>
        internal static string DeletePurchasingDashboardData(string PurchaseID, string DashboardTable, string DashDetailsTable)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();
                    string query;

                    // The USE statement switches to the configured database inside the same batch,
                    // so the unqualified table name resolves there.
                    query = $"USE {_DBDC};\nDELETE FROM [{DashboardTable}] WHERE PurchaseID=@PurchaseID;";

                    SqlCommand cmd = new SqlCommand(query, connection);
                    cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                    cmd.ExecuteNonQuery();

                    query = $"USE {_DBDC};\nDELETE FROM [{DashDetailsTable}] WHERE PurchaseID=@PurchaseID;";
                    // Built as a new command with its own parameter, because the earlier parameter
                    // belongs to the first command.
                    cmd = new SqlCommand(query, connection);
                    cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);
                    cmd.ExecuteNonQuery();
                }

                return $"All records with the PurchaseID: {PurchaseID} have been deleted.";
            }
            catch (Exception e)
            {
                return $"DeletePurchasingDashboardData Error:\n\n{e.Message}";
            }
        }

        /// <summary>
        /// Maps each PurchaseID to the text of its Date column, for rows whose Date contains
        /// reportyear, or for all rows when reportyear is "ALL" in any letter case. It returns null
        /// on a query failure and an empty map when the connection cannot be opened. A null
        /// reportyear throws before the try and reaches the caller.
        /// </summary>
        internal static Dictionary<string, string> GetPurchasesDates(string tablename, string reportyear)
        {
            Dictionary<string, string> retData = new Dictionary<string, string>();
            // Wrapping the argument in '%' matches it anywhere in the date text: "24" becomes
            // "%24%", which also matches a day or any other part containing 24.
            string query = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [Date] LIKE @ReportYear";
            if (reportyear.ToUpper() == "ALL")
                query = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]";

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            // The parameter is added in both cases; the unfiltered query has no
                            // placeholder, so it simply goes unused there.
                            command.Parameters.AddWithValue("@ReportYear", "%" + reportyear + "%");

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string pid = reader["PurchaseID"].ToString().Trim();
                                        string date = reader["Date"].ToString().Trim();

                                        // A repeated PurchaseID keeps the first date in reader
                                        // order.
                                        if (!retData.ContainsKey(pid))
                                            retData.Add(pid, date);
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasesDates > Connection Closed", new object[] { }));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasesDates > Connection Open", new object[] { }));
            }
            catch
            {
                // The exception detail is not printed, and the caller only sees null.
                Console.WriteLine(string.Format("Error in function GetPurchasesDates", new object[] { }));
                return null;
            }

            return retData;
        }

        /// <summary>
        /// Returns every row of the table with ID, PurchaseID, PartNumber and Description, but sets
        /// ComponentsString only for rows whose PurchaseID is a key of PurchasesDates and whose
        /// Components column is not empty. Rows outside the date map are still returned. A null
        /// PurchasesDates throws on the first row, and the method then returns null.
        /// </summary>
        internal static List<PurchasesDetailExt> GetPurchasesDetailComponents(string tablename, Dictionary<string, string> PurchasesDates)
        {
            List<PurchasesDetailExt> retData = new List<PurchasesDetailExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]", sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // ID stays text here, so a non-numeric ID does not fail as
                                        // it does in the dashboard readers.
                                        PurchasesDetailExt i = new PurchasesDetailExt
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                        };

                                        if (PurchasesDates.ContainsKey(i.PurchaseID))
                                        {
                                            // An empty Components column leaves ComponentsString
                                            // at its default.
                                            if (reader["Components"].ToString().Trim() != string.Empty)
                                            {
                                                i.ComponentsString = reader["Components"].ToString().Trim();
                                            }
                                        }

                                        retData.Add(i);
                                    }
                                }
                            }
                        }
                    }
                }

                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPurchasesDetailComponents > Connection Closed", new object[] { }));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPurchasesDetailComponents > Connection Open", new object[] { }));
            }
            catch
            {
                Console.WriteLine(string.Format("Error in function GetPurchasesDetailComponents", new object[] { }));
                return null;
            }
            return retData;
        }

        /// <summary>
        /// Reads the whole table and maps each PurchaseID found in PurchasesDates to its
        /// CompanyAbbrev. Unlike the other readers it never returns null: an exception only prints
        /// a message, and whatever was added before it is returned.
        /// </summary>
        internal static Dictionary<string, string> GetCompanyAbbrevByPurchaseID(string tablename, Dictionary<string, string> PurchasesDates)
        {
            Dictionary<string, string> retData = new Dictionary<string, string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string query = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]";

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PurchasesExt p = new PurchasesExt
                                        {
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim()
                                        };

                                        // Together the filter and the duplicate check keep each
                                        // key once, only for purchases in the date map, with the
                                        // first row's abbreviation.
                                        if (PurchasesDates.ContainsKey(p.PurchaseID) && !retData.ContainsKey(p.PurchaseID))
                                        {
                                            retData.Add(p.PurchaseID, p.CompanyAbbrev);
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
                Console.WriteLine(string.Format("Error in function GetCompanyAbbrevByPurchaseID", new object[] { }));
            }

            // Runs after the catch as well, so the connection state is logged even after a
            // failure.
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetCompanyAbbrevByPurchaseID > Connection Closed", new object[] { }));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetCompanyAbbrevByPurchaseID > Connection Open", new object[] { }));

            return retData;
        }
        #endregion

        /// <summary>
        /// All members are static, and the connection string and salt come from static
        /// initializers, so nothing needs setting up here.
        /// </summary>
        public GALMELIN_Operations()
        {

        }

        /// <summary>
        /// Exposes the derived salt, the key for the connection-string decryptions, to other code.
        /// </summary>
        public static string Salt { get => salt; }

        #region SQL Connection
        /// <summary>
        /// Opens the connection only when it is not already open and reports the outcome as a bool
        /// instead of throwing. Callers treat false as a reason to skip their query and return an
        /// empty collection, so an unreachable server looks like no data unless ShowConsoleMessages
        /// is set.
        /// </summary>
        private static Boolean OpenSQLConnection(SqlConnection connection)
        {
            try
            {
                if (connection.State != ConnectionState.Open) connection.Open();
                return true;
            }
            catch (Exception ex)
            {
                if (ShowConsoleMessages) Console.WriteLine(string.Format("OpenSQLConnection Error: {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Reads the current date and time from the SQL server, so every client stamps with the
        /// same clock. Returns DateTime.MinValue when the server cannot be reached.
        /// </summary>
        public static DateTime GetSQLServerTime()
        {
            // DateTime.MinValue remains the result after a failed open, a null or DBNull result,
            // or an exception.
            DateTime serverTime = DateTime.MinValue;
            try
            {
                using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
                {
                    if (OpenSQLConnection(cnn))
                    {
                        using (SqlCommand command = new SqlCommand("SELECT GETDATE()", cnn))
                        {
                            object result = command.ExecuteScalar();
                            // GETDATE returns a SQL datetime, which the provider hands back as a
                            // DateTime, so the cast holds for any non-null result.
                            if (result != null && result != DBNull.Value) serverTime = (DateTime)result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetSQLServerTime Error: {0}", ex.Message));
            }
            return serverTime;
        }
        #endregion

        #region FreightOperations
        /// <summary>
        /// Delay values in milliseconds: half a second for retries and one second between calls.
        /// </summary>
        private static int retryDelayMs = 500;
        private static int betweenCallDelayMs = 1000;
        #endregion
    }
}
