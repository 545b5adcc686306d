/*
 * Reads purchase-request data from SQL Server tables into the application's record types:
 * installers, freight quotes, site and shipping addresses, part lines, file attachments and
 * request headers. Every method follows one pattern. It stores a new SqlConnection in the shared
 * static sqlConnection field and opens it through OpenSQLConnection. It then runs a SELECT against
 * the database named by _DBDC and the table passed in, and maps each row by column name. Row
 * values are sent as parameters, but table names are formatted straight into the SQL text. Most
 * methods turn an exception into a console message and a null result. GetPartRequests and the
 * GetPartsQuotes methods assemble full records by calling the per-table readers, using each
 * request's PRNumber as the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        /// <summary>
        /// Returns the installer row for a purchase ID as a PurchaseInstaller, copying fourteen
        /// columns as untrimmed text. If several rows match, each Read overwrites the same object,
        /// so the last row returned wins. If no row matches, or the connection cannot be opened,
        /// the caller gets an empty PurchaseInstaller rather than null. Null comes back only when
        /// an exception is thrown, for example for an unknown table or a missing column name.
        /// </summary>
        internal static DataStructures.PurchaseInstaller GetInstallerByPurchaseID(string tablename, string PurchaseID)
        {

            // Created up front so the method has a non-null result to return when no row matches
            // or the connection is not opened.
            DataStructures.PurchaseInstaller purchaseInstaller = new DataStructures.PurchaseInstaller();

            try
            {
                // The connection is kept in the static sqlConnection field shared by every method
                // here, so each call replaces whatever connection an earlier call left there.
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                // When OpenSQLConnection reports failure, the query is skipped, no exception is
                // raised and the empty object is returned.
                if (OpenSQLConnection(sqlConnection))
                {
                    // Disposing the connection at the end of this block closes it, so it is not
                    // left open in the shared field after the read.
                    using (sqlConnection)
                    {
                        // The table name is written into the SQL text inside square brackets,
                        // while the purchase ID travels as a parameter. A null ID is sent as an
                        // empty string, which matches only rows whose PurchaseID is empty.
                        string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PurchaseID] = @PurchaseID", _DBDC, tablename);

                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            sqlcmd.Parameters.AddWithValue("@PurchaseID", PurchaseID ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    // Each row writes into the same object's fields, so only the
                                    // values of the last matching row survive.
                                    while (reader.Read())
                                    {



                                        // ToString on a database NULL gives an empty string, so
                                        // NULL columns arrive as empty text. Unlike the other
                                        // readers in this class, these values are not trimmed, so
                                        // padding from fixed-width columns is kept.
                                        purchaseInstaller.PurchaseID = reader["PurchaseID"].ToString();
                                        purchaseInstaller.Date = reader["Date"].ToString();
                                        purchaseInstaller.InstallerCompanyName = reader["InstallerCompanyName"].ToString();
                                        purchaseInstaller.InstallerAddress1 = reader["InstallerAddress1"].ToString();
                                        purchaseInstaller.InstallerAddress2 = reader["InstallerAddress2"].ToString();
                                        purchaseInstaller.InstallerCity = reader["InstallerCity"].ToString();
                                        purchaseInstaller.InstallerState = reader["InstallerState"].ToString();
                                        purchaseInstaller.InstallerZip = reader["InstallerZip"].ToString();
                                        purchaseInstaller.InstallerCountry= reader["InstallerCountry"].ToString();
                                        purchaseInstaller.InstallerContactName = reader["InstallerContactName"].ToString();
                                        purchaseInstaller.InstallerContactPhone= reader["InstallerContactPhone"].ToString();
                                        purchaseInstaller.InstallerContactCell = reader["InstallerContactCell"].ToString();
                                        purchaseInstaller.InstallerContactFax = reader["InstallerContactFax"].ToString();
                                        purchaseInstaller.InstallerContactEmail = reader["InstallerContactEmail"].ToString();



                                    }
                                }
                            }
                        }
                    }
                }

                // This reads the shared field after the using block. When the block ran, the
                // connection has been disposed and reports Closed. The message is console
                // diagnostics only and does not affect the result.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(String.Format("GetInstallerByPurchaseID > Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(String.Format("GetInstallerByPurchaseID > Connection Open"));

            }
            catch (Exception ex)
            {
                // Any exception is reduced to this fixed message without its details, and the
                // caller sees null.
                Console.WriteLine(String.Format("Error in function GetInstallerByPurchaseID"));

                return null;
            }

            return purchaseInstaller;
        }

        /// <summary>
        /// Returns the freight quote for a part-quote number, trimming every text column and
        /// parsing ID as an integer. With several matching rows, the last one replaces earlier
        /// ones; with none, an empty PartFreightQuote is returned. A NULL ID reads as an empty
        /// string, and Convert.ToInt32 throws on that or any non-numeric text. The catch turns that
        /// into a null result.
        /// </summary>
        public static DataStructures.PartFreightQuote GetPartFreightQuoteByPQNum(string tablename, string PQNumber)
        {

            DataStructures.PartFreightQuote partFreightQuote = new DataStructures.PartFreightQuote();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PQNumber]=@PQNumber", _DBDC, tablename);

                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            // A null PQNumber is sent as an empty-string parameter rather than as
                            // SQL NULL.
                            sqlcmd.Parameters.AddWithValue("@PQNumber", PQNumber ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {

                                       // A new object is built for each row rather than filled in
                                       // place, so a later row replaces every field of an earlier
                                       // one, including fields it leaves empty.
                                       partFreightQuote = new DataStructures.PartFreightQuote()
                                       {
                                           ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                           FQNumber = reader["FQNumber"].ToString().Trim(),
                                           PQNumber = reader["PQNumber"].ToString().Trim(),
                                           Key = reader["Key"].ToString().Trim(),
                                           Date = reader["Date"].ToString().Trim(),
                                           Carrier = reader["Carrier"].ToString().Trim(),
                                           FQAmount = reader["FQAmount"].ToString().Trim(),
                                           Notes = reader["Notes"].ToString().Trim(),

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
                // Exception details are dropped; only the method name is printed before null is
                // returned.
                Console.WriteLine(String.Format("Error in function GetPartFreightQuoteByPQNum"));

                return null;
            }

            return partFreightQuote;
        }


        /// <summary>
        /// Reads the site address for a request key into SQLTables.Shipping, renaming columns on
        /// the way: LocationName becomes ShipName, AddressLine1 and AddressLine2 become
        /// ShipAddress1 and ShipAddress2, and Zip becomes ShipPostalCode. The last matching row
        /// wins, no match yields an empty Shipping object, and an exception yields null.
        /// GetPartRequests calls it with the PartRequestSiteData table and retries while it returns
        /// null.
        /// </summary>
        internal static SQLTables.Shipping GetPartRequestShipData(string tablename, string Key)
        {


            SQLTables.Shipping shippingData = new SQLTables.Shipping();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Key] = @Key", _DBDC, tablename);

                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            // Key is matched against the [Key] column; GetPartRequests and
                            // GetPartsQuotes pass a request's PRNumber here.
                            sqlcmd.Parameters.AddWithValue("@Key", Key ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {

                                        // Every value is trimmed, so fixed-width columns come back
                                        // without trailing spaces and a NULL column becomes an
                                        // empty string.
                                        shippingData = new SQLTables.Shipping()
                                        {
                                            Key = reader["Key"].ToString().Trim(),
                                            ShipName = reader["LocationName"].ToString().Trim(),
                                            ShipAddress1 = reader["AddressLine1"].ToString().Trim(),
                                            ShipAddress2 = reader["AddressLine2"].ToString().Trim(),
                                            ShipCity = reader["City"].ToString().Trim(),
                                            ShipState = reader["State"].ToString().Trim(),
                                            ShipPostalCode = reader["Zip"].ToString().Trim(),
                                            ShipCountry = reader["Country"].ToString().Trim(),
                                            ContactName = reader["ContactName"].ToString().Trim(),
                                            ContactPhone = reader["ContactPhone"].ToString().Trim()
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
                Console.WriteLine(String.Format("Error in function GetPartRequestShipData"));

                return null;
            }

            return shippingData;
        }

        /// <summary>
        /// Performs the same lookup as GetPartRequestShipData, plus five freight-quote columns:
        /// FQNumber, FQCarrier, FQDate, FQAmount and FQNotes. The table it reads must therefore
        /// carry both the address columns and these quote columns. The same rules apply: the last
        /// row wins, no match gives an empty ShippingExt, and an exception gives null.
        /// </summary>
        internal static DataStructures.ShippingExt GetPartRequestShipDataExt(string tablename, string Key)
        {


            DataStructures.ShippingExt shippingData = new DataStructures.ShippingExt();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Key] = @Key", _DBDC, tablename);

                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            sqlcmd.Parameters.AddWithValue("@Key", Key ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {

                                        // Looking up a column name the result set lacks makes the
                                        // SqlDataReader indexer throw IndexOutOfRangeException,
                                        // which ends in the catch and a null result.
                                        shippingData = new DataStructures.ShippingExt()
                                        {
                                            Key = reader["Key"].ToString().Trim(),
                                            ShipName = reader["LocationName"].ToString().Trim(),
                                            ShipAddress1 = reader["AddressLine1"].ToString().Trim(),
                                            ShipAddress2 = reader["AddressLine2"].ToString().Trim(),
                                            ShipCity = reader["City"].ToString().Trim(),
                                            ShipState = reader["State"].ToString().Trim(),
                                            ShipPostalCode = reader["Zip"].ToString().Trim(),
                                            ShipCountry = reader["Country"].ToString().Trim(),
                                            ContactName = reader["ContactName"].ToString().Trim(),
                                            ContactPhone = reader["ContactPhone"].ToString().Trim(),
                                            FQNumber = reader["FQNumber"].ToString().Trim(),
                                            FQCarrier = reader["FQCarrier"].ToString().Trim(),
                                            FQDate = reader["FQDate"].ToString().Trim(),
                                            FQAmount = reader["FQAmount"].ToString().Trim(),
                                            FQNotes = reader["FQNotes"].ToString().Trim(),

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
                Console.WriteLine(String.Format("Error in function GetPartRequestShipDataExt"));

                return null;
            }

            return shippingData;
        }

        /// <summary>
        /// Collects the distinct trimmed FQCarrier values from every row of the table, in the order
        /// they are first read. No WHERE clause is used, so the whole table is scanned. A NULL or
        /// blank carrier adds an empty string to the list, once. An empty list means the table is
        /// empty or the connection did not open; null means an exception.
        /// </summary>
        internal static List<string> GetCarriersFromPQs(string tablename)
        {

            List<string> carrierList = new List<string>();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Whole-table query with no parameters; with no ORDER BY, the order of the
                        // carriers follows whatever order the server returns rows in.
                        string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);

                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        string carrier = reader["FQCarrier"].ToString().Trim();

                                        // List.Contains compares strings ordinally and
                                        // case-sensitively, so Ground and ground stay as two
                                        // entries. Each check is linear, so the cost grows with
                                        // rows times distinct carriers.
                                        if (!carrierList.Contains(carrier))
                                        {
                                            carrierList.Add(carrier);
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
                Console.WriteLine(String.Format("Error in function GetCarriersFromPQs"));

                return null;
            }

            return carrierList;
        }


        /// <summary>
        /// Returns one PurchasesPartsExt per row whose Key matches, in the order the reader yields
        /// them, since there is no ORDER BY. Duplicate rows are kept. Column names differ from
        /// property names: Key feeds PurchaseID, Price feeds MSRP and AdjPrice feeds TotalCost. An
        /// empty list means no rows or an unopened connection; null means an exception.
        /// </summary>
        internal static List<DataStructures.PurchasesPartsExt> GetPartRequestDetails(string tablename, string Key)
        {

            List<DataStructures.PurchasesPartsExt> PartRecordsList = new List<DataStructures.PurchasesPartsExt>();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Key] = @Key", _DBDC, tablename);

                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            // The key is usually a PRNumber; a null key becomes an empty string
                            // and matches only rows with an empty Key.
                            sqlcmd.Parameters.AddWithValue("@Key", Key ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {

                                        // ID, Qty and the price fields all stay strings, so no
                                        // numeric parsing can fail in this reader; only an unknown
                                        // table or column name leads to the null result.
                                        DataStructures.PurchasesPartsExt part = new DataStructures.PurchasesPartsExt()
                                        {

                                            ID = reader["ID"] != null ? reader["ID"].ToString().Trim() : "-1",
                                            PurchaseID = reader["Key"].ToString().Trim(),
                                            ParentPN = reader["ParentPN"].ToString().Trim(),
                                            ParentID = reader["ParentID"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Color = reader["Color"].ToString().Trim(),
                                            Qty = reader["Qty"] != null ? reader["Qty"].ToString().Trim() : "0",
                                            MSRP = reader["Price"].ToString().Trim(),
                                            Discount = reader["Discount"].ToString().Trim(),
                                            TotalCost = reader["AdjPrice"].ToString().Trim(),
                                    };

                                        // Every row is added, including repeats, so callers that
                                        // total quantities or costs see each stored line.
                                        PartRecordsList.Add(part);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("Error in function GetPartRequestDetails"));

                return null;
            }

            return PartRecordsList;
        }


        /// <summary>
        /// Maps the stored file names for a request key to FileInfo objects, keeping only paths
        /// that exist on disk when the method runs. Entries are keyed by the bare file name, so if
        /// two rows point at a.pdf in different folders, only the first one read is kept. A row
        /// whose ID cannot be parsed, or whose Filename is empty, throws inside the loop, and the
        /// whole call returns null.
        /// </summary>
        internal static Dictionary<string, System.IO.FileInfo> GetPartRequestFiles(string tablename, string Key)
        {


            Dictionary<string, System.IO.FileInfo> fileInfo = new Dictionary<string, System.IO.FileInfo>();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Key] = @Key", _DBDC, tablename);

                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            sqlcmd.Parameters.AddWithValue("@Key", Key ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // The ID column is parsed for every row before the file is
                                        // checked, so a NULL or non-numeric ID makes the whole
                                        // call return null, even for files that exist.
                                        int ID = reader["ID"] != null ? Convert.ToInt32(reader["ID"].ToString().Trim()) : -1;
                                        string key = reader["Key"].ToString().Trim();
                                        string filename = reader["Filename"].ToString().Trim();
                                        string description = reader["Description"].ToString().Trim();


                                        // FileInfo is built before the existence check.
                                        // Constructing it does not touch the disk, but an empty
                                        // path throws ArgumentException and ends the call in the
                                        // catch.
                                        System.IO.FileInfo file = new System.IO.FileInfo(filename);

                                        // File.Exists returns false both for missing files and for
                                        // paths it cannot check, so those rows are left out
                                        // without any message.
                                        if (System.IO.File.Exists(filename))
                                        {
                                            // file.Name is the name without its directory, and the
                                            // first row with a given name wins.
                                            if (!fileInfo.ContainsKey(file.Name))
                                                fileInfo.Add(file.Name, file);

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
                Console.WriteLine(String.Format("Error in function GetPartRequestFiles"));

                return null;
            }

            return fileInfo;
        }

        /// <summary>
        /// Builds attachment descriptions for a request key, keyed by file name, and keeps rows
        /// even when the file no longer exists. For an existing file, the name, folder, byte size
        /// and a rebuilt path come from the disk. For a missing file, the stored Filename string
        /// becomes the key and the name, the folder comes from GetDirectoryNameFromFullPath, and
        /// the Description column is placed in FileSize. PurchaseID is set from the Key argument.
        /// The first entry per key wins, and any exception returns null.
        /// </summary>
        internal static Dictionary<string, DataStructures.FileAttachmentInfoExt> GetPartRequestAttachments(string tablename, string Key)
        {



            Dictionary<string, DataStructures.FileAttachmentInfoExt> attachmentsDictionary = new Dictionary<string, DataStructures.FileAttachmentInfoExt>();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Key] = @Key", _DBDC, tablename);

                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            sqlcmd.Parameters.AddWithValue("@Key", Key ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // As in GetPartRequestFiles, an unparsable ID fails the
                                        // whole call before the file is examined.
                                        int ID = reader["ID"] != null ? Convert.ToInt32(reader["ID"].ToString().Trim()) : -1;
                                        string key = reader["Key"].ToString().Trim();
                                        string filename = reader["Filename"].ToString().Trim();
                                        // Description is used below as the size text when the file
                                        // is missing from disk.
                                        string description = reader["Description"].ToString().Trim();


                                        // Existing files take their metadata from disk, while
                                        // missing files fall back to the strings stored in the
                                        // row.
                                        if (System.IO.File.Exists(filename))
                                        {
                                            System.IO.FileInfo fileinfo = new System.IO.FileInfo(filename);

                                            DataStructures.FileAttachmentInfoExt attachmentInfo = new DataStructures.FileAttachmentInfoExt()
                                            {
                                                Filename = fileinfo.Name,
                                                DirectoryName = fileinfo.DirectoryName,
                                                FullPath = string.Format("{0}\\{1}", fileinfo.DirectoryName, fileinfo.Name),
                                                FileSize = fileinfo.Length.ToString(),
                                                PurchaseID = Key

                                            };

                                            // Existing files are keyed by their bare name, so two
                                            // stored paths with the same file name collapse to the
                                            // first one read.
                                            if (!attachmentsDictionary.ContainsKey(attachmentInfo.Filename))
                                                attachmentsDictionary.Add(attachmentInfo.Filename, attachmentInfo);

                                        }
                                        else
                                        {
                                            // This returns the prefix up to and including the last
                                            // backslash, or an empty string when the stored value
                                            // has none.
                                            string fileDirectory = GALMELIN_Operations.GetDirectoryNameFromFullPath(filename);


                                            // Here Filename keeps the full stored value, so
                                            // missing files are keyed by their stored string
                                            // rather than by a bare name.
                                            DataStructures.FileAttachmentInfoExt attachmentInfo = new DataStructures.FileAttachmentInfoExt()
                                            {
                                                Filename = filename,
                                                DirectoryName = fileDirectory,
                                                FullPath = string.Format("{0}\\{1}", fileDirectory, filename),
                                                FileSize = description,
                                                PurchaseID = Key

                                            };

                                            if (!attachmentsDictionary.ContainsKey(attachmentInfo.Filename))
                                                attachmentsDictionary.Add(attachmentInfo.Filename, attachmentInfo);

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
                Console.WriteLine(String.Format("Error in function GetPartRequestAttachments"));

                return null;
            }

            return attachmentsDictionary;
        }


        /// <summary>
        /// Returns the part of a path before its last segment, keeping the trailing backslash. For
        /// C:\docs\a.pdf (13 characters), the split gives C:, docs and a.pdf; removing the 5
        /// characters of a.pdf leaves C:\docs\. A path with no backslash returns an empty string. A
        /// path ending in a backslash is returned unchanged, because its last segment is empty. A
        /// null path throws inside the try and also yields an empty string.
        /// </summary>
        private static string GetDirectoryNameFromFullPath(string fullName)
        {
            string directoryName = string.Empty;

            try
            {

                if (fullName.Contains("\\"))
                {
                    // The delimiter is the single backslash character.
                    char delimiter = "\\".ToCharArray()[0];
                    List<string> items = fullName.Split(delimiter).ToList<string>();
                    string filename = items.Last<string>();
                    // Cutting by the last segment's length keeps everything before it, including
                    // the final separator.
                    directoryName = fullName.Substring(0, fullName.Length - filename.Length);


                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("Error in function GetDirectoryNameFromFullPath"));

            }

            return directoryName;
        }

        /// <summary>
        /// Loads request headers from the table, newest Date first, optionally filtered to one
        /// company abbreviation, and keys them by PRNumber. When lite is false, each record is
        /// filled from five detail readers, using its PRNumber as the key. Each of those calls is
        /// repeated after Utilities.ThreadDelay for as long as it returns null. An exception here
        /// returns the records gathered so far instead of null.
        /// </summary>
        internal static Dictionary<string, DataStructures.PartRequestRecordExt> GetPartRequests(string tablename, string abbrev, bool simulateRep, bool lite)
        {
            Dictionary<string, DataStructures.PartRequestRecordExt> records = new Dictionary<string, DataStructures.PartRequestRecordExt>();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tablename);
                    // An empty abbrev means no filter. A null abbrev is not equal to string.Empty,
                    // so it takes the filtered path and is sent as an empty string, matching only
                    // rows whose CompanyAbbrev is empty.
                    if (abbrev != string.Empty)
                    {
                        commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [CompanyAbbrev]=@abbrev", _DBDC, tablename);
                    }
                    // Appended after the optional WHERE so both query forms sort by Date
                    // descending; the leading space keeps the clause apart from the table name or
                    // the parameter.
                    commandString = commandString + String.Format(" ORDER BY [Date] Desc");

                    // The using statement captures this connection object now. The detail readers
                    // called inside the loop put their own connections into the shared
                    // sqlConnection field, but disposal at the end of this block still targets the
                    // outer connection.
                    using (sqlConnection)
                    {
                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            if (abbrev != string.Empty)
                                sqlcmd.Parameters.AddWithValue("@abbrev", abbrev ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // ProjectName is upper-cased, and ExistingPG is true only
                                        // when the trimmed text is exactly 1; any other value,
                                        // including an empty string, gives false. A NULL or
                                        // non-numeric ID throws from Convert.ToInt32 and ends the
                                        // loop in the catch, keeping only earlier rows.
                                        DataStructures.PartRequestRecordExt partRequestRecord = new DataStructures.PartRequestRecordExt()
                                        {

                                            ID = reader["ID"] != null ? Convert.ToInt32(reader["ID"].ToString().Trim()) : -1,
                                            PRNumber = reader["PRNumber"].ToString().Trim(),
                                            PQNumber = reader["PQNumber"].ToString().Trim(),
                                            Status = reader["Status"].ToString().Trim(),
                                            ProjectName = reader["ProjectName"].ToString().ToUpper().Trim(),
                                            Date = reader["Date"].ToString().Trim(),
                                            CompanyName = reader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                            CompanyAccountNum = reader["CompanyAccountNum"].ToString().Trim(),
                                            ContactID = reader["ContactID"].ToString().Trim(),
                                            StateTerritory = reader["StateTerritory"].ToString().Trim(),
                                            ExistingPG = reader["ExistingPG"].ToString().Trim() == "1" ? true : false,
                                            YearOrdered = reader["YearOrdered"].ToString().Trim(),
                                            SystemType = reader["SystemType"].ToString().Trim(),
                                            ReqReason = reader["ReqReason"].ToString().Trim(),
                                            SalesResponsibleFirstName = reader["SalesResponsibleFirstName"].ToString().Trim(),
                                            SalesResponsibleLastName = reader["SalesResponsibleLastName"].ToString().Trim(),
                                            Notes = reader["Notes"].ToString().Trim(),
                                        };

                                        // With lite set, the detail readers are skipped, and the
                                        // parts list, site, shipping and file members are left
                                        // unset by this method.
                                        if (!lite)
                                        {
                                            // Each detail table stores the request number in its
                                            // [Key] column, so PRNumber is passed as the key.
                                            partRequestRecord.PurchasesPartsList = GALMELIN_Operations.GetPartRequestDetails("PartRequestDetails", partRequestRecord.PRNumber);
                                            // A null return means the reader hit an exception, so
                                            // the call is repeated after Utilities.ThreadDelay
                                            // until it succeeds. An empty list counts as success
                                            // and ends the loop.
                                            while (partRequestRecord.PurchasesPartsList == null)
                                            {
                                                Utilities.ThreadDelay();
                                                partRequestRecord.PurchasesPartsList = GALMELIN_Operations.GetPartRequestDetails("PartRequestDetails", partRequestRecord.PRNumber);
                                            }

                                            // Site data comes from PartRequestSiteData, using the
                                            // same retry rule.
                                            partRequestRecord.SiteData = GALMELIN_Operations.GetPartRequestShipData("PartRequestSiteData", partRequestRecord.PRNumber);
                                            while (partRequestRecord.SiteData == null)
                                            {
                                                Utilities.ThreadDelay();
                                                partRequestRecord.SiteData = GALMELIN_Operations.GetPartRequestShipData("PartRequestSiteData", partRequestRecord.PRNumber);
                                            }

                                            // Address and freight-quote fields together come from
                                            // PartRequestShipData, again retried while null.
                                            partRequestRecord.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", partRequestRecord.PRNumber);
                                            while (partRequestRecord.ShippingDataExt == null)
                                            {
                                                Utilities.ThreadDelay();
                                                partRequestRecord.ShippingDataExt = GALMELIN_Operations.GetPartRequestShipDataExt("PartRequestShipData", partRequestRecord.PRNumber);
                                            }

                                            // Both file readers query PartRequestFiles. This one
                                            // keeps only files that exist on disk, keyed by bare
                                            // name.
                                            partRequestRecord.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", partRequestRecord.PRNumber);
                                            while (partRequestRecord.AttachedFilesList == null)
                                            {
                                                Utilities.ThreadDelay();
                                                partRequestRecord.AttachedFilesList = GALMELIN_Operations.GetPartRequestFiles("PartRequestFiles", partRequestRecord.PRNumber);
                                            }

                                            // This reader also keeps rows whose files are missing,
                                            // building their entries from the stored strings as
                                            // GetPartRequestAttachments describes.
                                            partRequestRecord.FileAttachmentsDictionary = GALMELIN_Operations.GetPartRequestAttachments("PartRequestFiles", partRequestRecord.PRNumber);
                                            while (partRequestRecord.FileAttachmentsDictionary == null)
                                            {
                                                Utilities.ThreadDelay();
                                                partRequestRecord.FileAttachmentsDictionary = GALMELIN_Operations.GetPartRequestAttachments("PartRequestFiles", partRequestRecord.PRNumber);
                                            }

                                        }

                                        // Rows arrive newest first, so the first row seen for a
                                        // PRNumber is the one kept and older duplicates are
                                        // dropped.
                                        if (!records.ContainsKey(partRequestRecord.PRNumber))
                                            records.Add(partRequestRecord.PRNumber, partRequestRecord);


                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // No return here: the partly filled dictionary falls through to the return below.
                Console.WriteLine(String.Format("Error in function GetPartRequests"));

            }

            return records;
        }


        /// <summary>
        /// Loads request headers that have a PQNumber, optionally filtered by company abbreviation,
        /// keyed by PQNumber, and attaches the same five detail sets as GetPartRequests. Each
        /// detail reader is called once with no retry, so a failed read leaves that member null on
        /// the record. There is no ORDER BY, so which row wins for a repeated PQNumber depends on
        /// the order the server returns rows. Any exception returns null, discarding records
        /// already read.
        /// </summary>
        internal static Dictionary<string, DataStructures.PartRequestRecordExt> GetPartsQuotes(string tablename, string abbrev)
        {
            Dictionary<string, DataStructures.PartRequestRecordExt> records = new Dictionary<string, DataStructures.PartRequestRecordExt>();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tablename);
                    // As in GetPartRequests, an empty abbrev reads every row, and a null abbrev is
                    // sent as an empty filter value.
                    if (abbrev != string.Empty)
                        commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [CompanyAbbrev]=@abbrev", _DBDC, tablename);

                    using (sqlConnection)
                    {
                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            if (abbrev != string.Empty)
                                sqlcmd.Parameters.AddWithValue("@abbrev", abbrev ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Rows without a quote number are skipped before any
                                        // detail query runs, which also keeps an empty string out
                                        // of the dictionary keys.
                                        if (reader["PQNumber"].ToString().Trim() == string.Empty)
                                            continue;

                                        // A NULL or non-numeric ID makes Convert.ToInt32 throw,
                                        // and the whole call returns null.
                                        DataStructures.PartRequestRecordExt partRequestRecord = new DataStructures.PartRequestRecordExt()
                                        {

                                            ID = reader["ID"] != null ? Convert.ToInt32(reader["ID"].ToString().Trim()) : -1,
                                            PRNumber = reader["PRNumber"].ToString().Trim(),
                                            PQNumber = reader["PQNumber"].ToString().Trim(),
                                            Status = reader["Status"].ToString().Trim(),
                                            ProjectName = reader["ProjectName"].ToString().ToUpper().Trim(),
                                            Date = reader["Date"].ToString().Trim(),
                                            CompanyName = reader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                            CompanyAccountNum = reader["CompanyAccountNum"].ToString().Trim(),
                                            ContactID = reader["ContactID"].ToString().Trim(),
                                            StateTerritory = reader["StateTerritory"].ToString().Trim(),
                                            ExistingPG = reader["ExistingPG"].ToString().Trim() == "1" ? true : false,
                                            YearOrdered = reader["YearOrdered"].ToString().Trim(),
                                            SystemType = reader["SystemType"].ToString().Trim(),
                                            ReqReason = reader["ReqReason"].ToString().Trim(),
                                            SalesResponsibleFirstName = reader["SalesResponsibleFirstName"].ToString().Trim(),
                                            SalesResponsibleLastName = reader["SalesResponsibleLastName"].ToString().Trim(),
                                            Notes = reader["Notes"].ToString().Trim(),


                                        };





                                        List<DataStructures.PurchasesPartsExt> prequestList = GetPartRequestDetails("PartRequestDetails", partRequestRecord.PRNumber);
                                        partRequestRecord.PurchasesPartsList = GetPartRequestDetails("PartRequestDetails", partRequestRecord.PRNumber);

                                        // Detail tables are looked up by PRNumber even though this
                                        // dictionary is keyed by PQNumber.
                                        partRequestRecord.SiteData = GetPartRequestShipData("PartRequestSiteData", partRequestRecord.PRNumber);

                                        partRequestRecord.ShippingDataExt = GetPartRequestShipDataExt("PartRequestShipData", partRequestRecord.PRNumber);

                                        partRequestRecord.AttachedFilesList = GetPartRequestFiles("PartRequestFiles", partRequestRecord.PRNumber);

                                        partRequestRecord.FileAttachmentsDictionary = GetPartRequestAttachments("PartRequestFiles", partRequestRecord.PRNumber);


                                        // The first row read for each PQNumber is kept, and later
                                        // rows with the same number are dropped, including their
                                        // detail queries' results.
                                        if (!records.ContainsKey(partRequestRecord.PQNumber))
                                            records.Add(partRequestRecord.PQNumber, partRequestRecord);

                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("Error in function GetPartsQuotes"));

                return null;
            }

            return records;
        }

        /// <summary>
        /// Reads a lightweight set of quote headers keyed by PQNumber. Only ID, PRNumber, PQNumber,
        /// Status, ProjectName, Date and CompanyAbbrev are copied, and no detail tables are read.
        /// Rows with an empty PQNumber are skipped, the first row per PQNumber is kept, and an
        /// exception returns null.
        /// </summary>
        internal static Dictionary<string, DataStructures.PartRequestRecordExt> GetActivePartsQuotes(string tablename, string abbrev)
        {
            Dictionary<string, DataStructures.PartRequestRecordExt> records = new Dictionary<string, DataStructures.PartRequestRecordExt>();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tablename);
                    // With an abbreviation, the query keeps only that company's rows whose Status
                    // is exactly the literal Ready.
                    if (abbrev != string.Empty)
                        commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [CompanyAbbrev]=@abbrev AND [Status]='Ready'", _DBDC, tablename);

                    using (sqlConnection)
                    {
                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            if (abbrev != string.Empty)
                                sqlcmd.Parameters.AddWithValue("@abbrev", abbrev ?? string.Empty);

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Skipping blank quote numbers keeps an empty string out
                                        // of the dictionary keys.
                                        if (reader["PQNumber"].ToString().Trim() == string.Empty)
                                            continue;

                                        // A NULL or non-numeric ID makes Convert.ToInt32 throw,
                                        // and the whole call returns null.
                                        DataStructures.PartRequestRecordExt partRequestRecord = new DataStructures.PartRequestRecordExt()
                                        {

                                            ID = reader["ID"] != null ? Convert.ToInt32(reader["ID"].ToString().Trim()) : -1,
                                            PRNumber = reader["PRNumber"].ToString().Trim(),
                                            PQNumber = reader["PQNumber"].ToString().Trim(),
                                            Status = reader["Status"].ToString().Trim(),
                                            ProjectName = reader["ProjectName"].ToString().ToUpper().Trim(),
                                            Date = reader["Date"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),                                            

                                        };

                                        if (!records.ContainsKey(partRequestRecord.PQNumber))
                                            records.Add(partRequestRecord.PQNumber, partRequestRecord);


                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("Error in function GetPartsQuotes"));

                return null;
            }

            return records;
        }

        /// <summary>
        /// Returns one full request record for a quote number within a company, with all five
        /// detail sets attached, each read once without retries. If several rows come back, each
        /// replaces the previous one, so the last row read is returned. With no rows, the caller
        /// gets an empty PartRequestRecordExt.
        /// </summary>
        internal static DataStructures.PartRequestRecordExt GetPartsQuotes(string tablename, string abbrev, string PQNumber)
        {
            DataStructures.PartRequestRecordExt partRequestRecord = new DataStructures.PartRequestRecordExt();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tablename);
                    if (abbrev != string.Empty)
                        commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [CompanyAbbrev]=@abbrev AND [PQNumber]=@PQNumber", _DBDC, tablename);

                    using (sqlConnection)
                    {
                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {
                            if (abbrev != string.Empty)
                            {
                                sqlcmd.Parameters.AddWithValue("@abbrev", abbrev ?? string.Empty);
                                // Both values are parameters, so the abbreviation and quote number
                                // are matched exactly as passed, with null sent as an empty
                                // string.
                                sqlcmd.Parameters.AddWithValue("@PQNumber", PQNumber ?? string.Empty);
                            }

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Built in a separate variable and copied to the result
                                        // only after its details are attached, so the returned
                                        // record never holds a half-filled row.
                                        DataStructures.PartRequestRecordExt watchEntryRequest = new DataStructures.PartRequestRecordExt()
                                        {

                                            ID = reader["ID"] != null ? Convert.ToInt32(reader["ID"].ToString().Trim()) : -1,
                                            PRNumber = reader["PRNumber"].ToString().Trim(),
                                            PQNumber = reader["PQNumber"].ToString().Trim(),
                                            Status = reader["Status"].ToString().Trim(),
                                            ProjectName = reader["ProjectName"].ToString().ToUpper().Trim(),
                                            Date = reader["Date"].ToString().Trim(),
                                            CompanyName = reader["CompanyName"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                            CompanyAccountNum = reader["CompanyAccountNum"].ToString().Trim(),
                                            ContactID = reader["ContactID"].ToString().Trim(),
                                            StateTerritory = reader["StateTerritory"].ToString().Trim(),
                                            ExistingPG = reader["ExistingPG"].ToString().Trim() == "1" ? true : false,
                                            YearOrdered = reader["YearOrdered"].ToString().Trim(),
                                            SystemType = reader["SystemType"].ToString().Trim(),
                                            ReqReason = reader["ReqReason"].ToString().Trim(),
                                            SalesResponsibleFirstName = reader["SalesResponsibleFirstName"].ToString().Trim(),
                                            SalesResponsibleLastName = reader["SalesResponsibleLastName"].ToString().Trim(),
                                            Notes = reader["Notes"].ToString().Trim(),


                                        };





                                        // Each detail reader gets PRNumber as its key. Any of them
                                        // can return null on error, and that null is stored on the
                                        // record as is.
                                        List<DataStructures.PurchasesPartsExt> prequestList = GetPartRequestDetails("PartRequestDetails", watchEntryRequest.PRNumber);
                                        watchEntryRequest.PurchasesPartsList = prequestList;

                                        SQLTables.Shipping siteData = GetPartRequestShipData("PartRequestSiteData", watchEntryRequest.PRNumber);
                                        watchEntryRequest.SiteData = siteData;

                                        DataStructures.ShippingExt shippingDataExt = GetPartRequestShipDataExt("PartRequestShipData", watchEntryRequest.PRNumber);
                                        watchEntryRequest.ShippingDataExt = shippingDataExt;

                                        // AttachedFilesList holds only files present on disk,
                                        // while the attachments read next also cover missing ones.
                                        Dictionary<string, System.IO.FileInfo> files = GetPartRequestFiles("PartRequestFiles", watchEntryRequest.PRNumber);
                                        watchEntryRequest.AttachedFilesList = files;

                                        Dictionary<string, DataStructures.FileAttachmentInfoExt> fileInfoAttachments = GetPartRequestAttachments("PartRequestFiles", watchEntryRequest.PRNumber);
                                        watchEntryRequest.FileAttachmentsDictionary = fileInfoAttachments;

                                        partRequestRecord = watchEntryRequest;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // This message includes ex.Message before null is returned.
                Console.WriteLine(String.Format("Error in function GetPartsQuotes\n\n{0}", ex.Message));

                return null;
            }

            return partRequestRecord;
        }

        /// <summary>
        /// Returns the distinct trimmed PRNumber values from the main table, followed by any new
        /// ones from the archive table, each in reader order. The archive is read on a second
        /// connection only when archivetablename is not empty. A null archive name is not equal to
        /// string.Empty, so it is formatted into the query as an empty table name, and the
        /// resulting SqlException returns null. Failure to open either connection only leaves that
        /// table's numbers out.
        /// </summary>
        internal static List<string> GetPartReqPRNums(string tablename, string archivetablename)
        {
            List<string> PRNums = new List<string>();

            try
            {
                sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The whole main table is read with no filter or ORDER BY.
                        string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tablename);
                        using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                        {

                            using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                            {

                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {

                                        string prnum = reader["PRNumber"].ToString().Trim();

                                        // List.Contains keeps the list distinct using
                                        // case-sensitive comparison; a blank PRNumber is kept once
                                        // as an empty string.
                                        if (!PRNums.Contains(prnum))
                                            PRNums.Add(prnum);

                                    }

                                }
                            }
                        }
                    }
                }

                // This runs after the first using block has disposed its connection, so a fresh
                // connection is put into the shared field.
                if (archivetablename != string.Empty)
                {
                    sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

                    if (OpenSQLConnection(sqlConnection))
                    {
                        using (sqlConnection)
                        {
                            string commandString = String.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, archivetablename);
                            using (System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(commandString, sqlConnection))
                            {

                                using (System.Data.SqlClient.SqlDataReader reader = sqlcmd.ExecuteReader())
                                {

                                    if (reader != null)
                                    {
                                        while (reader.Read())
                                        {

                                            string prnum = reader["PRNumber"].ToString().Trim();

                                            // Numbers already seen in the main table are not added
                                            // again, so main-table entries keep their earlier
                                            // positions and only archive-only numbers are
                                            // appended.
                                            if (!PRNums.Contains(prnum))
                                                PRNums.Add(prnum);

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
                Console.WriteLine(String.Format("Error in function GetPartReqPRNums"));

                // An error in either query discards the numbers already collected from both
                // tables.
                return null;
            }

            return PRNums;
        }





    }
}
