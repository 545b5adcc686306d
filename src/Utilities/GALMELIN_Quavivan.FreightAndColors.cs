/*
 * Loads lookup data from SQL Server tables into in-memory collections: color tables, freight
 * tables, and distributor installers, customers and companies. Every method assigns a new
 * SqlConnection to the shared static sqlConnection field and calls OpenSQLConnection. It then runs
 * a SELECT, trims the string form of each needed column and converts it where a number is wanted,
 * and builds a dictionary or list. Each method disposes the connection in its own using block, so
 * no method relies on a connection another one left open. A failed open yields an empty
 * collection, while an exception caught by a method's outer catch is logged to the console and
 * makes that method return null. The dictionary builders keep the first row for a repeated key,
 * and the _List variants keep every row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
public partial class GALMELIN_Quavivan
{
    #region New Get Color Functions


    /// <summary>
    /// Reads seven fixed color tables in turn over one connection, builds a dictionary for each and
    /// assigns it to the matching MainWindow property. It returns the dictionary built for the last
    /// table read (Colors.Vendor), an empty dictionary if the connection does not open, or null if
    /// any read or conversion throws. After a throw, the properties set for tables read before the
    /// failure keep their new dictionaries and the rest keep their previous values.
    /// </summary>
    internal static Dictionary<string, ColorsType> GetColorTables(MainWindow mw)
    {
        // Starts empty so that a failed open returns an empty dictionary rather than null.
        Dictionary<string, ColorsType> ListToPopulate = new Dictionary<string, ColorsType>();
        try
        {
            // Only the success path reaches the elapsed-time log; an exception jumps to the catch
            // before the stopwatch is stopped or printed.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // These names must match the switch case labels exactly, or a table is read but its
            // dictionary is stored nowhere on mw. Each name is bracketed whole, so
            // "Colors.HDPE_Layered" becomes [dbo].[Colors.HDPE_Layered] and the dot is part of the
            // table name, not a schema separator.
            List<string> TablesName = new List<string>
                { "Colors.HDPE_Layered", "Colors.HDPE_Solid", "Colors.LDPE", "Colors.PlayTuff", "Colors.Powdercoat", "Colors.Shrooms", "Colors.Vendor" };

            // Replaces the shared static connection field; the same object is used for all seven
            // queries below and checked for its state after the loop.
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                // Disposing at the end of this block closes the connection after the last table,
                // or when an exception leaves the block on its way to the catch.
                using (sqlConnection)
                {
                    foreach (var TableName in TablesName)
                    {
                        // A fresh dictionary per table gives each MainWindow property its own
                        // instance; reusing one dictionary would leave all seven properties
                        // pointing at the same merged contents.
                        ListToPopulate = new Dictionary<string, ColorsType>();
                        // _DBDC supplies the database name, and the query reads every column; only
                        // the columns named below are used, and a missing one makes the reader
                        // indexer throw IndexOutOfRangeException.
                        var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{TableName}]";

                        // These using var declarations live until the end of the current loop
                        // iteration, so the reader is disposed before the next table's
                        // ExecuteReader. SqlClient allows only one open reader per connection
                        // unless multiple active result sets are enabled.
                        using var sql_Command = new SqlCommand(commandText, sqlConnection);
                        {
                            using var sql_Reader = sql_Command.ExecuteReader();

                            if (sql_Reader != null)
                            {
                                while (sql_Reader.Read())
                                {
                                    ColorsType currentColor = new ColorsType();
                                    // A NULL ID reads as DBNull, whose ToString is an empty
                                    // string, and Convert.ToInt32("") throws FormatException,
                                    // which abandons every remaining table and returns null.
                                    currentColor.ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim());
                                    currentColor.Marketing_Color = sql_Reader["Marketing_Color"].ToString()!.Trim();
                                    currentColor.Color1 = sql_Reader["Color1"].ToString()!.Trim();
                                    currentColor.Color2 = sql_Reader["Color2"].ToString()!.Trim();
                                    currentColor.Color_Value = sql_Reader["Color_Value"].ToString()!.Trim();

                                    //For lookups in the UI, the dictionary key needs to combine Color1 and Color2 with a pipe "|" character
                                    string key = string.Empty;
                                    // Examples: Color1 "Red" and Color2 "Blue" give "Red|Blue";
                                    // Color1 "Red" with an empty Color2 gives "Red"; both empty
                                    // with Marketing_Color "Sand" gives "Sand". Rows with an empty
                                    // Color1 and a non-empty Color2, or with all three empty, keep
                                    // the empty-string key.
                                    if (currentColor.Color1 != string.Empty && currentColor.Color2 != string.Empty) key = $"{currentColor.Color1}|{currentColor.Color2}";
                                    else if (currentColor.Color1 != string.Empty && currentColor.Color2 == string.Empty) key = $"{currentColor.Color1}";
                                    else if (currentColor.Color1 == string.Empty && currentColor.Color2 == string.Empty && currentColor.Marketing_Color != string.Empty) key = $"{currentColor.Marketing_Color}";

                                    // The first row read for a key wins and later ones are dropped
                                    // without a message; all rows that fall through to the empty
                                    // key share it, so only the first of them is stored.
                                    if (!ListToPopulate.ContainsKey(key))
                                    {
                                        ListToPopulate.Add(key, currentColor);
                                    }
                                }

                                // Runs once per table after its rows are read, publishing that
                                // table's dictionary even when the table had no rows (an empty
                                // dictionary).
                                switch (TableName)
                                {
                                    case "Colors.HDPE_Layered":
                                        mw.HDPE_Layered_Dictionary = ListToPopulate;
                                        break;
                                    case "Colors.HDPE_Solid":
                                        mw.HDPE_Solid_Dictionary = ListToPopulate;
                                        break;
                                    case "Colors.LDPE":
                                        mw.LDPE_Dictionary = ListToPopulate;
                                        break;
                                    case "Colors.PlayTuff":
                                        mw.PlayTuff_Dictionary = ListToPopulate;
                                        break;
                                    case "Colors.Powdercoat":
                                        mw.Powdercoat_Dictionary = ListToPopulate;
                                        break;
                                    case "Colors.Shrooms":
                                        mw.Shrooms_Dictionary = ListToPopulate;
                                        break;
                                    case "Colors.Vendor":
                                        mw.Vendor_Dictionary = ListToPopulate;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            stopwatch.Stop();
            // Rounds to two decimal places, so an elapsed time of 1.2367 seconds prints as 1.24.
            Console.WriteLine("GetColorTables took " + Math.Round(stopwatch.Elapsed.TotalSeconds, 2).ToString() + " seconds");

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetColorTables Error:\n\n{0}",
                                            Ex.Message
                                            ));
            // Callers get null on any exception but a possibly empty dictionary on a failed open,
            // so they must handle both.
            return null;
        }

        // On the success path the using block has already disposed the connection, so this reports
        // Closed; when OpenSQLConnection returned false the block never ran and the state is
        // whatever that call left.
        if (sqlConnection!.State == ConnectionState.Closed) Console.WriteLine(String.Format("GetColorTables > Connection Closed", Array.Empty<object>()));
        else if (sqlConnection!.State == ConnectionState.Open) Console.WriteLine(String.Format("GetColorTables > Connection Open", Array.Empty<object>()));

        return ListToPopulate;
    }

    #endregion
    /// <summary>
    /// Builds one FreightByStateData per state abbreviation from the named table, keyed by
    /// StateAbbrev with the first row for each state kept. Returns an empty dictionary if the
    /// connection does not open and null if any row fails to convert.
    /// </summary>
    internal static Dictionary<string, FreightByStateData> GetFreightByState(string tableName)
    {
        var retVal = new Dictionary<string, FreightByStateData>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    // The whole table is read with no WHERE or ORDER BY, so rows arrive in
                    // whatever order the server returns them.
                    var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                FreightByStateData fstd = new FreightByStateData();
                                fstd.ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim());
                                fstd.StateAbbrev = sql_Reader["StateAbbrev"].ToString()!.Trim();
                                // Active, UserDeletable and UserModifiable must read as integer
                                // text such as "1"; a value whose string form is "True", or a NULL
                                // that becomes "", makes Convert.ToInt32 throw and the method
                                // return null.
                                fstd.Active = Convert.ToInt32(sql_Reader["Active"].ToString()!.Trim());
                                fstd.UserDeletable = Convert.ToInt32(sql_Reader["UserDeletable"].ToString()!.Trim());
                                fstd.UserModifiable = Convert.ToInt32(sql_Reader["UserModifiable"].ToString()!.Trim());

                                // Keeps the first row per state; a second row for the same
                                // abbreviation, e.g. a repeated "TX", is ignored without a
                                // message.
                                if (!retVal.ContainsKey(fstd.StateAbbrev))
                                    retVal.Add(fstd.StateAbbrev, fstd);

                            }

                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetFreightByState Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }
    /// <summary>
    /// Groups every row of the named table into lists keyed by FreightGroup, with each list in
    /// reader order. The grouping matches GetFreightGroupData; an empty dictionary comes back on a
    /// failed open and null on any conversion error.
    /// </summary>
    internal static Dictionary<string, List<FreightGroupData>> GetFreightByStateRows(string tableName)
    {
        var retVal = new Dictionary<string, List<FreightGroupData>>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                FreightGroupData fsrd = new FreightGroupData();
                                fsrd.ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim());
                                fsrd.FreightGroup = sql_Reader["FreightGroup"].ToString()!.Trim();
                                fsrd.Min = Convert.ToDouble(sql_Reader["Min"].ToString()!.Trim());
                                fsrd.Max = Convert.ToDouble(sql_Reader["Max"].ToString()!.Trim());
                                fsrd.FreightQuote = sql_Reader["FreightQuote"].ToString()!.Trim();

                                // Example: rows (A, 0–100), (A, 100–200), (B, 0–50) produce {"A":
                                // [row 1, row 2], "B": [row 3]}; the first row of a group creates
                                // its list and later rows append to it.
                                if (!retVal.ContainsKey(fsrd.FreightGroup))
                                {
                                    retVal.Add(fsrd.FreightGroup, new List<FreightGroupData>() { fsrd });
                                }
                                else
                                {
                                    retVal[fsrd.FreightGroup].Add(fsrd);
                                }
                            }

                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetFreightByStateRows Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }
    /// <summary>
    /// Reads the rows of tableName whose ID matches and keeps overwriting retVal, so the last
    /// matching row read is returned. The result is null when no row matches, the connection does
    /// not open, or a row fails to convert.
    /// </summary>
    internal static FreightData GetFreightData(string tableName, string ID)
    {
        FreightData retVal = null;
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}] WHERE [ID]=@ID";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        // ID is bound as a string parameter, so its text reaches the server as a
                        // value instead of being spliced into the command.
                        sql_Command.Parameters.AddWithValue("@ID", ID);

                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                // The initializer builds a new object on each matching row and
                                // replaces retVal, which is how the last matching row becomes the
                                // result.
                                retVal = new FreightData()
                                {
                                    ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim()),
                                    GroupName = sql_Reader["Type"].ToString()!.Trim(),
                                    Active = Convert.ToInt32(sql_Reader["Active"].ToString()!.Trim()),
                                    UserDeletable = Convert.ToInt32(sql_Reader["UserDeletable"].ToString()!.Trim()),
                                    UserModifiable = Convert.ToInt32(sql_Reader["UserModifiable"].ToString()!.Trim()),
                                };
                            }

                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetFreightData Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }
    /// <summary>
    /// Reads all rows of the named table into a dictionary keyed by GroupName, which holds the Type
    /// column. The first row per type is kept, an empty dictionary is returned on a failed open and
    /// null on any conversion error.
    /// </summary>
    internal static Dictionary<string, FreightData> GetFreightData(string tableName)
    {
        var retVal = new Dictionary<string, FreightData>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                FreightData fd = new FreightData();
                                fd.ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim());
                                fd.GroupName = sql_Reader["Type"].ToString()!.Trim();
                                fd.Active = Convert.ToInt32(sql_Reader["Active"].ToString()!.Trim());
                                fd.UserDeletable = Convert.ToInt32(sql_Reader["UserDeletable"].ToString()!.Trim());
                                fd.UserModifiable = Convert.ToInt32(sql_Reader["UserModifiable"].ToString()!.Trim());

                                // A repeated Type value is skipped, so two rows both typed "Truck"
                                // leave only the earlier one; GetFreightData_List keeps both.
                                if (!retVal.ContainsKey(fd.GroupName))
                                    retVal.Add(fd.GroupName, fd);

                            }

                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetFreightData Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }
    /// <summary>
    /// Groups every row of the named table into per-FreightGroup lists in reader order, so callers
    /// can scan a group's Min/Max ranges. Returns an empty dictionary if the connection does not
    /// open and null if any Min, Max or ID value fails to convert.
    /// </summary>
    internal static Dictionary<string, List<FreightGroupData>> GetFreightGroupData(string tableName)
    {
        var retVal = new Dictionary<string, List<FreightGroupData>>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                FreightGroupData fgd = new FreightGroupData();
                                fgd.ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim());
                                fgd.FreightGroup = sql_Reader["FreightGroup"].ToString()!.Trim();
                                fgd.Min = Convert.ToDouble(sql_Reader["Min"].ToString()!.Trim());
                                fgd.Max = Convert.ToDouble(sql_Reader["Max"].ToString()!.Trim());
                                fgd.FreightQuote = sql_Reader["FreightQuote"].ToString()!.Trim();

                                // The first row of a group creates its list and each later row
                                // with the same FreightGroup appends to it, so no row is dropped
                                // here.
                                if (!retVal.ContainsKey(fgd.FreightGroup))
                                {
                                    retVal.Add(fgd.FreightGroup, new List<FreightGroupData>() { fgd });
                                }
                                else
                                {
                                    retVal[fgd.FreightGroup].Add(fgd);
                                }
                            }
                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetFreightGroupData Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }
    /// <summary>
    /// Builds a two-level map from FreightGroup to Abbrev to FreightRepData. For example, rows (G1,
    /// AB), (G1, CD), (G2, AB) give {"G1": {"AB", "CD"}, "G2": {"AB"}}. An empty map comes back on
    /// a failed open and null on a conversion error.
    /// </summary>
    internal static Dictionary<string, Dictionary<string, FreightRepData>> GetFreightRepData(string tableName)
    {
        var retVal = new Dictionary<string, Dictionary<string, FreightRepData>>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                FreightRepData frd = new FreightRepData();
                                // Only ID is converted, so a NULL or non-numeric ID is the only
                                // conversion that can fail here; the text columns just become
                                // trimmed strings, with NULL as "".
                                frd.ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim());
                                frd.FreightGroup = sql_Reader["FreightGroup"].ToString()!.Trim();
                                frd.Abbrev = sql_Reader["Abbrev"].ToString()!.Trim();
                                frd.AccountNum = sql_Reader["AccountNum"].ToString()!.Trim();
                                frd.Territories = sql_Reader["Territories"].ToString()!.Trim();

                                if (!retVal.ContainsKey(frd.FreightGroup))
                                {
                                    // The first row of a group creates its inner dictionary
                                    // already holding that row under its Abbrev.
                                    retVal.Add(frd.FreightGroup, new Dictionary<string, FreightRepData>() { { frd.Abbrev, frd } });
                                }
                                else
                                {
                                    // A repeated (FreightGroup, Abbrev) pair keeps the first row
                                    // read and drops the later one without a message.
                                    if (!retVal[frd.FreightGroup].ContainsKey(frd.Abbrev)) retVal[frd.FreightGroup].Add(frd.Abbrev, frd);
                                }
                            }
                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetFreightRepData Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }


    /// <summary>
    /// Returns every row of the named table as FreightData in reader order, repeated Type values
    /// included, unlike the dictionary overload of GetFreightData. It returns an empty list on a
    /// failed open and null if any row fails to convert.
    /// </summary>
    internal static List<FreightData> GetFreightData_List(string tableName)
    {
        var retVal = new List<FreightData>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                FreightData fd = new FreightData();
                                fd.ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim());
                                fd.GroupName = sql_Reader["Type"].ToString()!.Trim();
                                fd.Active = Convert.ToInt32(sql_Reader["Active"].ToString()!.Trim());
                                fd.UserDeletable = Convert.ToInt32(sql_Reader["UserDeletable"].ToString()!.Trim());
                                fd.UserModifiable = Convert.ToInt32(sql_Reader["UserModifiable"].ToString()!.Trim());

                                // No key check here, so the list length equals the number of rows
                                // read.
                                retVal.Add(fd);
                            }

                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetFreightData_List Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }
    /// <summary>
    /// Returns every row as FreightGroupData in reader order without grouping; this is the flat
    /// form of GetFreightGroupData and fails the same way on a NULL or non-numeric ID, Min or Max.
    /// </summary>
    internal static List<FreightGroupData> GetFreightGroupData_List(string tableName)
    {
        var retVal = new List<FreightGroupData>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                FreightGroupData fgd = new FreightGroupData();
                                fgd.ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim());
                                fgd.FreightGroup = sql_Reader["FreightGroup"].ToString()!.Trim();
                                fgd.Min = Convert.ToDouble(sql_Reader["Min"].ToString()!.Trim());
                                fgd.Max = Convert.ToDouble(sql_Reader["Max"].ToString()!.Trim());
                                fgd.FreightQuote = sql_Reader["FreightQuote"].ToString()!.Trim();

                                retVal.Add(fgd);
                            }
                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetFreightGroupData_List Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }
    /// <summary>
    /// Returns every row as FreightRepData in reader order, keeping repeated (FreightGroup, Abbrev)
    /// pairs that GetFreightRepData would drop.
    /// </summary>
    internal static List<FreightRepData> GetFreightRepData_List(string tableName)
    {
        var retVal = new List<FreightRepData>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                FreightRepData frd = new FreightRepData();
                                frd.ID = Convert.ToInt32(sql_Reader["ID"].ToString()!.Trim());
                                frd.FreightGroup = sql_Reader["FreightGroup"].ToString()!.Trim();
                                frd.Abbrev = sql_Reader["Abbrev"].ToString()!.Trim();
                                frd.AccountNum = sql_Reader["AccountNum"].ToString()!.Trim();
                                frd.Territories = sql_Reader["Territories"].ToString()!.Trim();

                                retVal.Add(frd);
                            }
                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetFreightRepData_List Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }

    /// <summary>
    /// Loads the active installers for one distributor, keyed by installer company name, with the
    /// first row per name kept. Returns an empty dictionary on a failed open and null on any
    /// exception, including a null distributor.
    /// </summary>
    public static Dictionary<string, PurchaseInstaller> GetDistributorInstallers(string tableName, DistributorCompanyExt distributor)
    {
        var retVal = new Dictionary<string, PurchaseInstaller>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    // Unlike the freight queries, the table is named only as [dbo].[name], so it
                    // resolves in the connection's default database rather than in _DBDC; only
                    // rows with Active equal to '1' and the distributor's abbreviation are
                    // returned.
                    var commandText = $"SELECT * FROM [dbo].[{tableName}] WHERE [Company_Abbrev]=@Company_Abbrev AND [Active]='1'";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        // A null abbreviation is sent as an empty string, because SqlClient treats
                        // a parameter whose value is null as not supplied and the command would
                        // fail; the empty string simply matches rows whose Company_Abbrev is
                        // empty.
                        sql_Command.Parameters.AddWithValue("@Company_Abbrev", distributor.Company_Name_Abbrev ?? string.Empty);

                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                // ID is kept as trimmed text rather than converted, so a NULL ID
                                // gives an empty string instead of an exception.
                                PurchaseInstaller pi = new PurchaseInstaller()
                                {
                                    ID = sql_Reader["ID"].ToString()!.Trim(),
                                    InstallerCompanyName = sql_Reader["InstallerCompanyName"].ToString()!.Trim(),
                                    InstallerAddress1 = sql_Reader["Address_Line1"].ToString()!.Trim(),
                                    InstallerAddress2 = sql_Reader["Address_Line2"].ToString()!.Trim(),
                                    InstallerCity = sql_Reader["City"].ToString()!.Trim(),
                                    InstallerState = sql_Reader["State"].ToString()!.Trim(),
                                    InstallerZip = sql_Reader["Zip"].ToString()!.Trim(),
                                    InstallerCountry = sql_Reader["Country"].ToString()!.Trim(),
                                    InstallerContactName = sql_Reader["ContactName"].ToString()!.Trim(),
                                    InstallerContactPhone = sql_Reader["ContactPhone"].ToString()!.Trim(),
                                    InstallerContactCell = sql_Reader["ContactCell"].ToString()!.Trim(),
                                    InstallerContactFax = sql_Reader["ContactFax"].ToString()!.Trim(),
                                    InstallerContactEmail = sql_Reader["ContactEmail"].ToString()!.Trim(),
                                };

                                // Two active rows with the same InstallerCompanyName keep only the
                                // first, so installers are unique by company name in the result.
                                if (!retVal.ContainsKey(pi.InstallerCompanyName))
                                    retVal.Add(pi.InstallerCompanyName, pi);
                            }
                        }
                    }
                }
            }

            // This state log sits inside the try, so it runs only when no exception occurred;
            // after the using block the connection is normally Closed.
            if (sqlConnection!.State == ConnectionState.Closed) Console.WriteLine(String.Format("GetDistributorInstallers > Connection Closed", Array.Empty<object>()));
            else if (sqlConnection!.State == ConnectionState.Open) Console.WriteLine(String.Format("GetDistributorInstallers > Connection Open", Array.Empty<object>()));

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetDistributorInstallers Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }
    /// <summary>
    /// Loads the active customers for one distributor, keyed by customer company name, with the
    /// first row per name kept. It follows the same query, parameter and failure rules as
    /// GetDistributorInstallers, reading CustomerCompanyName instead of InstallerCompanyName.
    /// </summary>
    public static Dictionary<string, PurchaseCustomer> GetDistributorCustomers(string tableName, DistributorCompanyExt distributor)
    {
        var retVal = new Dictionary<string, PurchaseCustomer>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [dbo].[{tableName}] WHERE [Company_Abbrev]=@Company_Abbrev AND [Active]='1'";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        sql_Command.Parameters.AddWithValue("@Company_Abbrev", distributor.Company_Name_Abbrev ?? string.Empty);

                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                PurchaseCustomer customer = new PurchaseCustomer()
                                {
                                    ID = sql_Reader["ID"].ToString()!.Trim(),
                                    CustomerCompanyName = sql_Reader["CustomerCompanyName"].ToString()!.Trim(),
                                    CustomerAddress1 = sql_Reader["Address_Line1"].ToString()!.Trim(),
                                    CustomerAddress2 = sql_Reader["Address_Line2"].ToString()!.Trim(),
                                    CustomerCity = sql_Reader["City"].ToString()!.Trim(),
                                    CustomerState = sql_Reader["State"].ToString()!.Trim(),
                                    CustomerZip = sql_Reader["Zip"].ToString()!.Trim(),
                                    CustomerCountry = sql_Reader["Country"].ToString()!.Trim(),
                                    CustomerContactName = sql_Reader["ContactName"].ToString()!.Trim(),
                                    CustomerContactPhone = sql_Reader["ContactPhone"].ToString()!.Trim(),
                                    CustomerContactCell = sql_Reader["ContactCell"].ToString()!.Trim(),
                                    CustomerContactFax = sql_Reader["ContactFax"].ToString()!.Trim(),
                                    CustomerContactEmail = sql_Reader["ContactEmail"].ToString()!.Trim(),
                                };

                                // A second active customer row with the same company name is
                                // ignored, so the earlier row wins.
                                if (!retVal.ContainsKey(customer.CustomerCompanyName))
                                    retVal.Add(customer.CustomerCompanyName, customer);
                            }

                        }
                    }
                }
            }

            if (sqlConnection!.State == ConnectionState.Closed) Console.WriteLine(String.Format("GetDistributorCustomers > Connection Closed", Array.Empty<object>()));
            else if (sqlConnection!.State == ConnectionState.Open) Console.WriteLine(String.Format("GetDistributorCustomers > Connection Open", Array.Empty<object>()));

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetDistributorCustomers Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        return retVal;
    }

    /// <summary>
    /// Loads every active row of DistributorCompanies into Distributor objects. The key argument
    /// chooses the dictionary key: "Company Name" in any letter case keys by CompanyName, and "ID"
    /// in any letter case keys by the ID text. Any other value builds each row and adds none,
    /// returning an empty dictionary.
    /// </summary>
    public static Dictionary<string, Distributor> GetDistributorDataFromDatabase(string key)
    {
        var retVal = new Dictionary<string, Distributor>();
        try
        {
            sqlConnection = new SqlConnection(_SQL_Connection_String);
            // The table name is fixed here, and like the installer and customer queries it is not
            // qualified with _DBDC.
            string tableName = "DistributorCompanies";

            if (OpenSQLConnection(sqlConnection!))
            {
                using (sqlConnection)
                {
                    var commandText = $"SELECT * FROM [dbo].[{tableName}] WHERE [Active]='1'";

                    using var sql_Command = new SqlCommand(commandText, sqlConnection);
                    {
                        using var sql_Reader = sql_Command.ExecuteReader();

                        if (sql_Reader != null)
                        {
                            while (sql_Reader.Read())
                            {
                                // This per-row try means a row that fails, for example on an
                                // unparsable PriceAdjustment or a duplicate key, is logged and
                                // skipped while the remaining rows are still read; only errors
                                // outside it return null.
                                try
                                {
                                    // The three adjustment columns default to 1.0 when NULL.
                                    // TerritoriyExclusive is true only when the trimmed text
                                    // upper-cases to "TRUE", so " true " gives true and "1" gives
                                    // false. Inactive is true only when Active reads "0". Notes is
                                    // the only text field left untrimmed.
                                    Distributor dd = new Distributor()
                                    {
                                        Key = sql_Reader["ID"].ToString()!.Trim(),
                                        CompanyName = sql_Reader["Company_Name"] != null ? sql_Reader["Company_Name"].ToString()!.Trim() : string.Empty,
                                        RepAbbrev = sql_Reader["Company_Name_Abbrev"] != null ? sql_Reader["Company_Name_Abbrev"].ToString()!.Trim() : string.Empty,
                                        Address1 = sql_Reader["Company_Address"] != null ? sql_Reader["Company_Address"].ToString()!.Trim() : string.Empty,
                                        Address2 = sql_Reader["Company_Address_Line2"] != null ? sql_Reader["Company_Address_Line2"].ToString()!.Trim() : string.Empty,
                                        City = sql_Reader["Company_City"] != null ? sql_Reader["Company_City"].ToString()!.Trim() : string.Empty,
                                        State = sql_Reader["Company_State"] != null ? sql_Reader["Company_State"].ToString()!.Trim() : string.Empty,
                                        PostalCode = sql_Reader["Company_Zip"] != null ? sql_Reader["Company_Zip"].ToString()!.Trim() : string.Empty,
                                        PhoneNumber = sql_Reader["Company_Phone"] != null ? sql_Reader["Company_Phone"].ToString()!.Trim() : string.Empty,
                                        TollFreeNumber = sql_Reader["Company_TollFree"] != null ? sql_Reader["Company_TollFree"].ToString()!.Trim() : string.Empty,
                                        FaxNumber = sql_Reader["Company_Fax"] != null ? sql_Reader["Company_Fax"].ToString()!.Trim() : string.Empty,
                                        Email = sql_Reader["Company_Email"] != null ? sql_Reader["Company_Email"].ToString()!.Trim() : string.Empty,
                                        PriceAdjustment = sql_Reader["PriceAdjustment"] != DBNull.Value ? Convert.ToDouble(sql_Reader["PriceAdjustment"].ToString()!.Trim()) : 1.0,
                                        DiscountAdjustment = sql_Reader["DiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(sql_Reader["DiscountAdjustment"].ToString()!.Trim()) : 1.0,
                                        SFDiscountAdjustment = sql_Reader["SFDiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(sql_Reader["SFDiscountAdjustment"].ToString()!.Trim()) : 1.0,

                                        PrimaryContact = sql_Reader["Company_Main_Contact"] != null ? sql_Reader["Company_Main_Contact"].ToString()!.Trim() : string.Empty,

                                        Territoriy = sql_Reader["Company_Territories"] != null ? sql_Reader["Company_Territories"].ToString()!.Trim() : string.Empty,
                                        TerritoriyExclusive = sql_Reader["Company_Territories_Exclusive"] != null ? sql_Reader["Company_Territories_Exclusive"].ToString()!.Trim().ToUpper() == "TRUE" ? true : false : false,
                                        TerritoriyNotes = sql_Reader["Company_Territories_Notes"] != null ? sql_Reader["Company_Territories_Notes"].ToString()!.Trim() : string.Empty,

                                        Notes = sql_Reader["Company_Notes"] != null ? sql_Reader["Company_Notes"].ToString()! : string.Empty,

                                        Inactive = sql_Reader["Active"] != null ? sql_Reader["Active"].ToString()! == "0" ? true : false : true,
                                    };

                                    // Dictionary.Add throws ArgumentException on a repeated key,
                                    // so a second row with the same trimmed Company_Name lands in
                                    // the per-row catch and is dropped. For example, with key
                                    // "company name", two rows named "North" keep only the first.
                                    if (key.ToUpper() == "COMPANY NAME")
                                        retVal.Add(dd.CompanyName.Trim(), dd);
                                    else if (key.ToUpper() == "ID")
                                        retVal.Add(dd.Key, dd);
                                }
                                catch
                                {
                                    // The message carries no exception detail, so the failing row
                                    // and the cause are not shown; processing continues with the
                                    // next row.
                                    Console.WriteLine("Error Reading From DistributorCompanies");
                                }
                            }
                        }
                    }
                }
            }

        }
        catch (Exception Ex)
        {
            Console.WriteLine(String.Format("GetDistributorDataFromDatabase Error:\n\n{0}",
                                            Ex.Message
                                            ));
            return null;
        }

        // ShowConsoleMessages gates the state log only in this method; the other methods in this
        // file log their connection state unconditionally.
        if (ShowConsoleMessages)
        {
            if (sqlConnection!.State == ConnectionState.Closed) Console.WriteLine(String.Format("GetDistributorDataFromDatabase > Connection Closed", Array.Empty<object>()));
            else if (sqlConnection!.State == ConnectionState.Open) Console.WriteLine(String.Format("GetDistributorDataFromDatabase > Connection Open", Array.Empty<object>()));
        }

        // After a successful read the dictionary may still be empty, either because no active rows
        // exist or because key matched neither "COMPANY NAME" nor "ID".
        return retVal;
    }
}
}
