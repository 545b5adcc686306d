/*
 * Reads quote component rows from a SQL Server table and groups them by quote number, using a
 * connection string assembled from values decrypted when the class is first used. All three
 * readers share one flow: build a connection, open it through OpenSQLConnection, run a query, trim
 * each column into an OrderComponents, and append it to a list keyed by QuoteNumber. Each reader
 * returns an empty dictionary when the connection does not open and null when any exception is
 * thrown. The overloads differ only in which rows they ask for: the whole table, an OR-joined list
 * of quote numbers, or an IN list read in ordered pages.
 */
using MySqlX.XDevAPI.Common;
using PdfSharp;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Security.Policy;
using System.Windows;



namespace PurchaseManager.Utilities {
    public partial class GALMELIN_Quavivan {
        // Database information
        private static string sbase = Security.Decrypt("ENCRYPTED_CONFIG_PLACEHOLDER", "DECRYPTION_KEY_PLACEHOLDER");
        /// <summary>
        /// The decrypted value is split on '!', and the first character of each of the first two
        /// pieces is replaced before they are joined into the salt, so it must contain at least one
        /// '!' or class initialization fails.
        /// </summary>
        private static string[] sb1 = sbase.Split('!');
        private static string sb2 = "k" + sb1[0].Substring(1, sb1[0].Length - 1);
        private static string sb3 = "c" + sb1[1].Substring(1, sb1[1].Length - 1);
        private static string salt = $"{sb2}{sb3}";
        private static string _SRVDC = Security.Decrypt("", salt);
        private static string _DBDC = Security.Decrypt("", salt);
        private static string _UDC = Security.Decrypt("", salt);
        private static string _PDC = Security.Decrypt("", salt);/* Password is decrypted here */
        /// <summary>
        /// Traffic is encrypted but the server certificate is accepted without validation; a broken
        /// idle connection is retried 3 times, 5 seconds apart, and opening waits at most 15
        /// seconds.
        /// </summary>
        private static string _SQL_Connection_String = $"Server={_SRVDC}; Database={_DBDC}; UID={_UDC}; Pwd={_PDC};Encrypt=True;TrustServerCertificate=True; ConnectRetryCount=3; ConnectRetryInterval=5; Connection Timeout=15;";
        /// <summary>
        /// Shared by every reader below; each one replaces it with a new connection and disposes
        /// that one when it finishes.
        /// </summary>
        private static SqlConnection sqlConnection = new SqlConnection();
        private static bool ShowConsoleMessages = false;
        private static Dictionary<string, StateType> _US_States = new Dictionary<string, StateType>();

        /// <summary>
        /// Returns every row of the table, with rows for the same quote kept in the order the
        /// reader yields them.
        /// </summary>
        internal static Dictionary<string, List<OrderComponents>> GetAllPDQuoteComponents(string tableName)
        {
            Dictionary<string, List<OrderComponents>> result = new Dictionary<string, List<OrderComponents>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table name is placed inside brackets without escaping, while the
                        // database name comes from the decrypted settings.
                        string query = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader r = cmd.ExecuteReader())
                            {
                                if (r != null)
                                {
                                    while (r.Read())
                                    {
                                        OrderComponents comp = new OrderComponents
                                        {
                                            ID = r["ID"].ToString().Trim(),
                                            QuoteNumber = r["QuoteNumber"].ToString().Trim(),
                                            PartNumber = r["PartNumber"].ToString().Trim(),
                                            Components = r["Components"].ToString().Trim()
                                        };

                                        // Example: rows (1,"Q7"), (2,"Q7"), (3,"Q9") give Q7 with
                                        // two items and Q9 with one item.
                                        if (!result.ContainsKey(comp.QuoteNumber))
                                            result.Add(comp.QuoteNumber, new List<OrderComponents> { comp });
                                        else
                                            result[comp.QuoteNumber].Add(comp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetAllPDQuoteComponents Error:\n\n{0}", e.Message));
                return null;
            }

            return result;
        }

        /// <summary>
        /// Returns only the rows whose QuoteNumber equals one of the given values; quote numbers
        /// that match nothing get no key at all.
        /// </summary>
        internal static Dictionary<string, List<OrderComponents>> GetAllPDQuoteComponents(string tableName, List<string> quoteNumbers)
        {
            Dictionary<string, List<OrderComponents>> result = new Dictionary<string, List<OrderComponents>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Single quotes are doubled so each value stays a literal, for example
                        // ["A1","O'B"] becomes QuoteNumber = 'A1' OR QuoteNumber = 'O''B'; a null
                        // entry becomes ''. An empty list leaves nothing after WHERE, the command
                        // throws, and the method returns null.
                        string whereClause = string.Join(" OR ", quoteNumbers.Select(q => $"QuoteNumber = '{q?.Replace("'", "''")}'"));
                        string query = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}] WHERE {whereClause}";

                        using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader r = cmd.ExecuteReader())
                            {
                                if (r != null)
                                {
                                    while (r.Read())
                                    {
                                        OrderComponents comp = new OrderComponents
                                        {
                                            ID = r["ID"].ToString().Trim(),
                                            QuoteNumber = r["QuoteNumber"].ToString().Trim(),
                                            PartNumber = r["PartNumber"].ToString().Trim(),
                                            Components = r["Components"].ToString().Trim()
                                        };

                                        if (!result.ContainsKey(comp.QuoteNumber))
                                            result.Add(comp.QuoteNumber, new List<OrderComponents> { comp });
                                        else
                                            result[comp.QuoteNumber].Add(comp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetAllPDQuoteComponents Error:\n\n{0}", e.Message));
                return null;
            }

            return result;
        }

        /// <summary>
        /// Runs the same filtered query as a series of pages of chunkSize rows over one open
        /// connection and merges every page into a single dictionary.
        /// </summary>
        internal static Dictionary<string, List<OrderComponents>> GetAllPDQuoteComponentsByChunks(string tableName, List<string> quoteNumbers, int chunkSize = 100)
        {
            Dictionary<string, List<OrderComponents>> result = new Dictionary<string, List<OrderComponents>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Uses the same quote escaping as the OR version, joined into a
                        // comma-separated IN list; an empty list produces IN (), which throws and
                        // makes the method return null.
                        string joined = string.Join(",", quoteNumbers.Select(q => $"'{q?.Replace("'", "''")}'"));
                        string baseQuery = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}] WHERE QuoteNumber IN ({joined})";

                        int offset = 0;
                        int totalProcessed = 0;

                        while (true)
                        {
                            // SQL Server accepts OFFSET only with an ORDER BY, and sorting on
                            // QuoteNumber and then ID keeps the page boundaries consistent from
                            // one query to the next.
                            string query = $"{baseQuery} ORDER BY QuoteNumber, ID OFFSET {offset} ROWS FETCH NEXT {chunkSize} ROWS ONLY";
                            using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
                            using (SqlDataReader r = cmd.ExecuteReader())
                            {
                                int chunkProcessed = 0;
                                while (r.Read())
                                {
                                    chunkProcessed++;

                                    OrderComponents comp = new OrderComponents
                                    {
                                        ID = r["ID"].ToString().Trim(),
                                        QuoteNumber = r["QuoteNumber"].ToString().Trim(),
                                        PartNumber = r["PartNumber"].ToString().Trim(),
                                        Components = r["Components"].ToString().Trim()
                                    };

                                    if (!result.ContainsKey(comp.QuoteNumber))
                                        result.Add(comp.QuoteNumber, new List<OrderComponents> { comp });
                                    else
                                        result[comp.QuoteNumber].Add(comp);
                                }

                                totalProcessed += chunkProcessed;

                                // If fewer rows returned than chunkSize, we're done
                                if (chunkProcessed < chunkSize)
                                    break;
                            }

                            // Runs only after a full page, so the next query starts right after
                            // the last row already read.
                            offset += chunkSize;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"GetAllPDQuoteComponentsByChunks Error:\n\n{e.Message}");
                return null;
            }

            return result;
        }


        /// <summary>
        /// Ends the current process through Process.Kill without any save or cleanup step first.
        /// </summary>
        public static void KillApp()
        {
            Process.GetCurrentProcess().Kill();
            GC.Collect();
            System.Windows.Application.Current.Shutdown();
        }
        /// <summary>
        /// The pricing cache starts null with its timestamp at DateTime.MinValue; _lock is a
        /// dedicated object for lock statements.
        /// </summary>
        private static Dictionary<string, PlayDesignerPricingExt> _cachedPricing = null;
        private static DateTime _lastModified = DateTime.MinValue;
        private static readonly object _lock = new object();

        /// <summary>
        /// Both internal-only lists start empty and the test flag starts off.
        /// </summary>
        private static List<string> _InternalOnlyQuoteItems = new List<string>();
        private static List<string> _InternalOnlyParts = new List<string>();
        private static bool _InternalOnlyTest = false;
    }
}
