/*
 * Reads and writes tables in a MySQL "erp" database: parent/component (BKBM) rows, component
 * master (BKIC) rows and WOBOM rows, plus raw scripts, single-field updates, and creating and
 * dropping tables. Every method builds a connection string from a settings object, opens a
 * connection, runs one command and closes it again; most of them overwrite the static
 * connectionString, and several also replace the static connection. Get_BKICMSTR_Data fills the
 * static ComponentMasterDictionary cache, and the by-key and by-subcomponent lookups only read
 * that cache, so it must be loaded first. OpenConnection records every connection it opens in a
 * static list that only CloseAllConnection empties.
 */
namespace PurchaseManager.Utilities
{
   using System.Collections.Generic;
   using MySql.Data.MySqlClient;
   using DataStructures;
   using System.Windows;
   using System;
   using System.Linq;

   /// <summary>
   /// Almost everything here is static, so connection strings, the current connection, the
   /// open-connection list and the component cache are shared by every caller and every thread.
   /// Apart from a few instance members such as OpenConnections and GetTableNames, callers use the
   /// type without creating an instance.
   /// </summary>
   public class MySQL_NS1
   {
      /// <summary>
      /// Cache of component master rows, keyed by trimmed BKIC_PROD_CODE. Get_BKICMSTR_Data adds to
      /// it, while Get_BKBMMSTR_Data_By_Key, Get_BKBM_Query_Data_By_Key and both
      /// Get_BKICMSTR_Data_By_SubComponent overloads only read it. Those readers return empty lists
      /// until it has been filled. Assigning through the setter swaps the cache for every caller at
      /// once.
      /// </summary>
      public static Dictionary<string, BKICMSTR_LineItem> ComponentMasterDictionary { get => _ComponentMasterDictionary; set => _ComponentMasterDictionary = value; }

      /// <summary>
      /// The table name is put into query text with string.Format, not passed as a parameter, so
      /// whatever is assigned here becomes part of the SQL exactly as written. It drives every BKBM
      /// read and insert except Get_BKBM_Query_Data_By_Key, which names its own table.
      /// </summary>
      public static string BKBMTableName { get => _BKBMTableName; set => _BKBMTableName = value; }
      public static string BKHBTableName { get => _BKHBTableName; set => _BKHBTableName = value; }
      /// <summary>
      /// Target of both InsertIntoBKICMSTR overloads and source of Get_BKICMSTR_Data. Like the
      /// other table names, it is inserted into the SQL verbatim.
      /// </summary>
      public static string BKICTableName { get => _BKICTableName; set => _BKICTableName = value; }

      /// <summary>
      /// Instance accessor over the static list, so every instance sees the same connections that
      /// OpenConnection has recorded from any caller.
      /// </summary>
      public List<MySqlConnection> OpenConnections { get => _openConnections; }

      #region Definitions
      /// <summary>
      /// Static field initializers run in textual order, so this settings object must stay above
      /// MySQLConnection and connectionString, which read its ServerIP, UserID and Password. If it
      /// were moved below them, type initialization would hit a null reference. Because it is
      /// created only once, the Get_ read methods always use the values it held at that moment.
      /// </summary>
      private static QuavivanInternalSettings _QuavivanInternalSettings = new QuavivanInternalSettings();
      /// <summary>
      /// Entries accumulate across calls to Get_BKICMSTR_Data. No method here removes or replaces
      /// one, so a code keeps the first row loaded for it.
      /// </summary>
      static Dictionary<string, BKICMSTR_LineItem> _ComponentMasterDictionary = new Dictionary<string, BKICMSTR_LineItem>();
      /// <summary>
      /// The defaults point at tables whose names end in _test. Queries go to other tables only
      /// after a caller assigns the public properties above.
      /// </summary>
      static string _BKBMTableName = "bkbmmstr_test";
      static string _BKHBTableName = "bkhb_test";
      static string _BKICTableName = "bkicmstr_test";

      private UserType PlayDesignerUser = new UserType();
      private static MySQLConnectionData MySQLConnection = new MySQLConnectionData()
      {
         Server = _QuavivanInternalSettings.ServerIP,
         Database = "erp",
         UID = _QuavivanInternalSettings.UserID,
         Password = _QuavivanInternalSettings.Password
      };

      private static string _Domain = "garrolixinc";
      private static string companyname = _Domain;

      // Connection stuff
      static private string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", _QuavivanInternalSettings.ServerIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
      /// <summary>
      /// Shared connection object. CreateMySQLTable, DropTable, both UpdateField overloads,
      /// Run_SQL_Script and Run_SQL_Scripts each replace it with a new object built from their own
      /// connection data. Which server and database it targets therefore depends on which of them
      /// ran last. The parameterless InsertIntoBKBMMSTR closes whatever it holds at the time.
      /// </summary>
      private static MySqlConnection connection = new MySqlConnection(connectionString);
      public static int Pricing_TimeStamp = 0;
      /// <summary>
      /// Grows by one entry each time OpenConnection succeeds. CloseConnection does not remove
      /// entries, so a closed connection stays listed until CloseAllConnection clears the list.
      /// Opening the same object twice lists it twice.
      /// </summary>
      private static List<MySqlConnection> _openConnections = new List<MySqlConnection>();

      #endregion
      #region Accessors
      /// <summary>
      /// Returns true only after Open succeeds and the connection has been recorded. A
      /// MySqlException is turned into false so callers can simply skip their command. Any other
      /// exception type from Open is not caught and reaches the caller.
      /// </summary>
      private static bool OpenConnection(MySqlConnection connection)
      {
         try
         {
            connection.Open();
            // Add comes after Open, so a connection that failed to open never enters the list.
            _openConnections.Add(connection);
            return true;
         }
         catch (MySqlException ex)
         {
            // Error numbers 0 and 1042 print the server message and 1045 prints an authentication
            // line. Any other number prints nothing, but the method still returns false.
            switch (ex.Number)
            {
               case 0:
                  Console.WriteLine(string.Format("Server Error {0} - {1}", ex.Number, ex.Message));
                  break;
               case 1042:
                  Console.WriteLine(string.Format("Server Error {0} - {1}", ex.Number, ex.Message));
                  break;
               case 1045:
                  Console.WriteLine(string.Format("Authentication Error {0} - Invalid Username or Password", ex.Number));
                  break;
            }
            return false;
         }
      }

      //Close connection
      private static bool CloseConnection(MySqlConnection connection)
      {
         // Close, Dispose and ClearPool run in that order, so the object cannot be used again as
         // it was. Clearing its pool keeps a pooled physical link from being handed to the next
         // connection with the same string.
         try
         {
            connection.Close();
            connection.Dispose();
            MySqlConnection.ClearPool(connection);
            return true;
         }
         catch (MySqlException ex)
         {
            // Failures are shown to the user in a WPF message box and reported as false. None of
            // the callers in this class check that result.
            MessageBox.Show(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// Ends every connection OpenConnection has recorded, from any caller, and then empties the
      /// list. Connections opened directly with Open, as in the insert methods, were never recorded
      /// and are not touched here.
      /// </summary>
      public static void CloseAllConnection()
      {
         // Pools are cleared before the loop, and each connection's own pool is cleared again
         // after it is closed.
         MySqlConnection.ClearAllPools();
         try
         {
            foreach (MySqlConnection c in _openConnections)
            {
               c.Close();
               c.Dispose();
               MySqlConnection.ClearPool(c);
            }
            // The list is emptied only after the whole loop finishes. If any Close throws a
            // MySqlException, the message box appears and every entry, including ones not yet
            // closed, stays in the list.
            _openConnections.Clear();
         }
         catch (MySqlException ex)
         {
            MessageBox.Show(ex.Message);
         }
      }

      /// <summary>
      /// Runs SELECT Now() on the caller's connection and returns the server's current time. The
      /// caller's connection goes through OpenConnection and CloseConnection, so it comes back
      /// closed and disposed.
      /// </summary>
      public static DateTime GetServerTime(MySqlConnection connection)
      {
         DateTime result = new DateTime();
         string query = "SELECT Now()";

         //open connection
         if (OpenConnection(connection) == true)
         {
            //create command and execute scalar
            MySqlCommand cmd = new MySqlCommand(query, connection);
            // The cast expects the driver to return a DateTime for the NOW() value. Any other
            // type, or a null result, throws here and reaches the caller.
            result = (DateTime)cmd.ExecuteScalar();

            //close connection
            CloseConnection(connection);
         }
         // If the connection could not be opened, result is still new DateTime(), which equals
         // DateTime.MinValue. Callers can compare against that value to detect the failure.
         return result;
      }
      /// <summary>
      /// Case-insensitive wrapper over Enum.Parse. For example,
      /// ParseEnum&lt;DayOfWeek&gt;("monday") returns DayOfWeek.Monday, while a name that matches
      /// no member throws ArgumentException.
      /// </summary>
      public static T ParseEnum<T>(string value)
      {
         return (T)Enum.Parse(typeof(T), value, true);
      }
      #endregion
      #region Table Methods

      // Create MySQL Table
      public static bool CreateMySQLTable(MySQLConnectionData connectionData, MySQLTable newTable)
      {
         // Overwrites both the shared connectionString and the shared connection with the caller's
         // connection data. Any later method that reuses the static connection without rebuilding
         // it will talk to this server.
         connectionString = "SERVER=" + connectionData.Server + ";" + "DATABASE=" +
            connectionData.Database + ";" + "UID=" + connectionData.UID + ";" + "PASSWORD=" + connectionData.Password + ";";

         connection = new MySqlConnection(connectionString);

         string arguments = string.Empty;
         // Each field becomes a backquoted name, its type and an optional DEFAULT, followed by ",
         // ". For example, field id of type INT NOT NULL AUTO_INCREMENT with no default, and field
         // qty of type INT with default 0, produce "`id` INT NOT NULL AUTO_INCREMENT, `qty` INT
         // DEFAULT 0, ". The trailing comma is what separates the last column from the PRIMARY KEY
         // clause.
         foreach (MySQLFieldData field in newTable.Fields)
         {
            // Both null and empty defaults mean no DEFAULT clause. Any other Default text is
            // inserted verbatim, so a string default must carry its own quotes.
            if (field.Default != null && field.Default != string.Empty)
               arguments += "`" + field.Name + "`" + " " + field.Type + " " + "DEFAULT" + " " + field.Default + ", ";
            else
               arguments += "`" + field.Name + "`" + " " + field.Type + ", ";
         }

         // With no fields, no SQL is sent and the method returns false.
         if (arguments != string.Empty)
         {
            // The primary key is always the column named id, so newTable.Fields must include a
            // field with exactly that name. The starting AUTO_INCREMENT value comes from
            // newTable.AutoIncrement, and the engine and charset are fixed here.
            string query = "CREATE TABLE " + "`" + newTable.Name + "` " + "(" + arguments + "PRIMARY KEY (`id`)" +
          ")" + " " + "ENGINE=InnoDB AUTO_INCREMENT=" + newTable.AutoIncrement.ToString() +
          " " + "DEFAULT CHARSET=utf8;";

            //create command and assign the query and connection from the constructor
            MySqlCommand cmd = new MySqlCommand(query, connection);

            //Execute command
            if (OpenConnection(connection))
            {
               // The statement is not wrapped in a try, so a MySQL error such as an existing table
               // throws straight to the caller.
               cmd.ExecuteNonQuery();
               CloseConnection(connection);
            }
         }

         // The return value reflects only whether column text was built. A failed OpenConnection,
         // which runs no statement, still returns true.
         return (arguments != string.Empty) ? true : false;
      }

      /// <summary>
      /// A collection query that returns the first column of each row as a list.
      /// </summary>
      /// <param name="cmd"></param>
      public static List<string> MySqlCollectionQuery(MySqlConnection connection, string cmd)
      {
         // The connection must already be open; this helper neither opens nor closes it. Column 0
         // of every row is collected as a string, in the order the server returns rows.
         List<string> tempList = new List<string>();

         MySqlCommand cmd1 = new MySqlCommand(cmd, connection);
         MySqlDataReader reader = cmd1.ExecuteReader();

         while (reader.Read())
         {
            // GetString throws on a NULL in the first column, and the loop has no catch, so the
            // exception reaches the caller.
            tempList.Add(reader.GetString(0));
         }
         // The reader is closed before returning because the connection can run another command
         // only after its open reader is closed.
         reader.Close();

         return tempList;
      }

      // A collection query that returns a list of tables for the selected database.
      private List<string> GetTableNames(string database, string server, MySQLConnectionData connection)
      {
         // The connection string is built here from the connection argument alone. Unlike most
         // methods, this one uses a local string and leaves the shared connectionString unchanged.
         string connectionString = "SERVER=" + connection.Server + ";" + "DATABASE=" +
             connection.Database + ";" + "UID=" + connection.UID + ";" + "PASSWORD=" + connection.Password + ";";

         List<string> tempList = new List<string>();

         // The using block disposes the connection even when Open or the query throws, and those
         // exceptions still propagate to the caller.
         using (MySqlConnection connect = new MySqlConnection(connectionString))
         {
            connect.Open();

            // SHOW TABLES returns one row per table in the database named in the connection
            // string, with the table name in column 0. That is the column MySqlCollectionQuery
            // reads.
            string cmd = "show tables";

            tempList = MySqlCollectionQuery(connect, cmd);
         }

         return tempList;
      }

      // Drop a chosen table
      public static bool DropTable(MySQLConnectionData connectionData, string table)
      {
         // The previous shared connection is closed and disposed before the static fields are
         // replaced, so any earlier holder of that object finds it closed.
         CloseConnection(connection);
         connectionString = "SERVER=" + connectionData.Server + ";" + "DATABASE=" +
            connectionData.Database + ";" + "UID=" + connectionData.UID + ";" + "PASSWORD=" + connectionData.Password + ";";

         connection = new MySqlConnection(connectionString);

         // The user is asked to confirm before anything reaches the server. Choosing No returns
         // false, and no SQL is sent.
         MessageBoxResult MsgBoxResult = MessageBox.Show(String.Format("Are you sure you want to drop the table: {0} ?", table),
             "Drop Table", MessageBoxButton.YesNo, MessageBoxImage.Question);
         if (MsgBoxResult == MessageBoxResult.Yes)
         {
            // The table text is appended unquoted and as given, so it may carry a database prefix.
            string query = "DROP TABLE " + table;

            //create command and assign the query and connection from the constructor
            MySqlCommand cmd = new MySqlCommand(query, connection);

            if (OpenConnection(connection) == true)                                   //Execute command
            {
               cmd.ExecuteNonQuery();
               CloseConnection(connection);
               Console.WriteLine(String.Format("The table: {0} has been dropped.", table), "Drop Table Successful");
            }

            // Once the user confirms, the result is true, whether or not the connection opened and
            // the DROP ran.
            return true;
         }
         return false;
      }

      // Update MySQL Table field
      public static void UpdateField(QuavivanInternalSettings connectionData, string tableName, string key, string keyName, string field, string FieldValue)
      {
         // Sets one column to a value in every row whose key column equals key. The connection
         // uses connectionData.DatabaseName, and the same name qualifies the table in the
         // statement. The shared connection and connection string are replaced along the way.
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" +
           connectionData.DatabaseName + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         try
         {
            connection = new MySqlConnection(connectionString);
            string query = string.Empty;

            // Only an empty field name skips the update, and the fresh, never-opened connection is
            // then passed to CloseConnection. A null field does not count as empty. It leaves the
            // SET column blank in the SQL, which the server rejects, landing in the catch below.
            if (field != string.Empty)
            {
               // Names are formatted in, and only the values are parameters. For example,
               // DatabaseName erp, tableName bkicmstr_test, field BKIC_PROD_DESC and keyName
               // BKIC_PROD_CODE give "UPDATE erp.bkicmstr_test SET BKIC_PROD_DESC = @FieldValue
               // WHERE BKIC_PROD_CODE = @Key;".
               query = string.Format("UPDATE {0}.{1} SET {2} = @FieldValue WHERE {3} = @Key;", connectionData.DatabaseName, tableName, field, keyName);

               MySqlCommand cmd = new MySqlCommand(query, connection);
               // A null value or key is sent as an empty string, not SQL NULL, so a null key
               // matches rows whose key column is the empty string.
               cmd.Parameters.AddWithValue("@FieldValue", FieldValue ?? string.Empty);
               cmd.Parameters.AddWithValue("@Key", key ?? string.Empty);

               //Execute command
               if (OpenConnection(connection))
               {
                  cmd.ExecuteNonQuery();
                  CloseConnection(connection);
               }
            }
            else
            {
               CloseConnection(connection);
            }
         }
         catch (MySqlException e)
         {
            // Only MySqlException is caught here. The message is shown in a message box and the
            // shared connection is closed; other exception types propagate.
            MessageBox.Show(e.Message);
            CloseConnection(connection);
         }
      }

      // Update MySQL Table field
      public static void UpdateField(QuavivanInternalSettings connectionData, string tableName, string key, string keyName, string field, string FieldValue, string secondarykeyValue, string secondarykeyName)
      {
         // Same flow as the overload above, with a second column that must also match. Both key
         // values go in as parameters, while both key column names are formatted into the SQL.
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" +
           connectionData.DatabaseName + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         try
         {
            connection = new MySqlConnection(connectionString);
            string query = string.Empty;

            if (field != string.Empty)
            {
               // For example, keyName BKBM_KEY with secondarykeyName BKBM_COMPONENT yields "...
               // WHERE BKBM_KEY = @Key AND BKBM_COMPONENT = @SecondaryKey;". A null secondary
               // value is sent as an empty string.
               query = string.Format("UPDATE {0}.{1} SET {2} = @FieldValue WHERE {3} = @Key AND {4} = @SecondaryKey;", connectionData.DatabaseName, tableName, field, keyName, secondarykeyName);

               MySqlCommand cmd = new MySqlCommand(query, connection);
               cmd.Parameters.AddWithValue("@FieldValue", FieldValue ?? string.Empty);
               cmd.Parameters.AddWithValue("@Key", key ?? string.Empty);
               cmd.Parameters.AddWithValue("@SecondaryKey", secondarykeyValue ?? string.Empty);

               //Execute command
               if (OpenConnection(connection))
               {
                  cmd.ExecuteNonQuery();
                  CloseConnection(connection);
               }
            }
            else
            {
               CloseConnection(connection);
            }
         }
         catch (MySqlException e)
         {
            MessageBox.Show(e.Message);
            CloseConnection(connection);
         }
      }

      #endregion

      /// <summary>
      /// Inserts one component master row and reports the outcome as a string: empty on success, or
      /// "Error Message: " followed by the exception text. Any exception, including one from Open,
      /// is turned into that string rather than thrown. The database is always erp, whatever
      /// connectionData.DatabaseName holds.
      /// </summary>
      public static string InsertIntoBKICMSTR(QuavivanInternalSettings connectionData, BKICMSTR_LineItem bkicmstr)
      {
         string error_message = string.Empty;
         // The shared connectionString is overwritten, but the insert itself uses the local
         // connection below.
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" + "erp" + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         try
         {
            // This local connection hides the static field of the same name. It is opened directly
            // rather than through OpenConnection, so it never enters the open list, and the using
            // block disposes it.
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
               connection.Open();

               string query = string.Empty;
               // The column list and the VALUES placeholders must stay in the same order and have
               // the same length. This overload includes BKIC_CURRENT_REV, which the settings-free
               // overload further down leaves out.
               query = string.Format(@"INSERT INTO {0} (BKIC_PROD_CODE, BKIC_PROD_DESC, BKIC_PROD_TYPE, BKIC_PROD_UM, BKIC_PROD_CAT, BKIC_PROD_TXBLE, BKIC_PROD_CLASS, BKIC_PROD_RLVL, BKIC_PROD_RAMT, BKIC_PROD_LSALE, BKIC_PROD_LORD, BKIC_PROD_LRCPT, BKIC_PROD_ADTR, BKIC_PROD_TO, BKIC_PROD_LSTC, BKIC_PROD_AVGC, BKIC_PROD_UOH, BKIC_PROD_UOSO, BKIC_PROD_TOTVL, BKIC_PROD_UOO, BKIC_PROD_USMTD, BKIC_PROD_GSMTD, BKIC_PROD_CMTD, BKIC_PROD_NSMTD, BKIC_PROD_NGMTD, BKIC_PROD_USYTD, BKIC_PROD_GSYTD, BKIC_PROD_CYTD, BKIC_PROD_NSYTD, BKIC_PROD_NGYTD, BKIC_PROD_USLYR, BKIC_PROD_GSLYR, BKIC_PROD_CLYR, BKIC_PROD_NSLYR, BKIC_PROD_NGLYR, BKIC_PROD_USVAR, BKIC_PROD_GSVAR, BKIC_PROD_CVAR, BKIC_PROD_NSVAR, BKIC_PROD_NGVAR, BKIC_PROD_GLA, BKIC_PROD_DPTA, BKIC_PROD_GLC, BKIC_PROD_DPTC, BKIC_PROD_GLS, BKIC_PROD_DPTS, BKIC_PROD_PRICE, BKIC_PROD_GLSNT, BKIC_PROD_DPTNT, BKIC_PROD_UBO, BKIC_PROD_PMAT, BKIC_PROD_MANUF, BKIC_PROD_NOTE, BKIC_PROD_AVLAB, BKIC_PROD_AVSET, BKIC_PROD_AVOP, BKIC_PROD_AVMAT, BKIC_PROD_AVFO, BKIC_PROD_AVVO, BKIC_PROD_EXTRA, BKIC_PROD_TAXIN, BKIC_PROD_ISUPC, BKIC_IS_DCODE, BKIC_PROD_LONGP, BKIC_CURRENT_REV) 
                  VALUES (@BKIC_PROD_CODE, @BKIC_PROD_DESC, @BKIC_PROD_TYPE, @BKIC_PROD_UM, @BKIC_PROD_CAT, @BKIC_PROD_TXBLE, @BKIC_PROD_CLASS, @BKIC_PROD_RLVL, @BKIC_PROD_RAMT, @BKIC_PROD_LSALE, @BKIC_PROD_LORD, @BKIC_PROD_LRCPT, @BKIC_PROD_ADTR, @BKIC_PROD_TO, @BKIC_PROD_LSTC, @BKIC_PROD_AVGC, @BKIC_PROD_UOH, @BKIC_PROD_UOSO, @BKIC_PROD_TOTVL, @BKIC_PROD_UOO, @BKIC_PROD_USMTD, @BKIC_PROD_GSMTD, @BKIC_PROD_CMTD, @BKIC_PROD_NSMTD, @BKIC_PROD_NGMTD, @BKIC_PROD_USYTD, @BKIC_PROD_GSYTD, @BKIC_PROD_CYTD, @BKIC_PROD_NSYTD, @BKIC_PROD_NGYTD, @BKIC_PROD_USLYR, @BKIC_PROD_GSLYR, @BKIC_PROD_CLYR, @BKIC_PROD_NSLYR, @BKIC_PROD_NGLYR, @BKIC_PROD_USVAR, @BKIC_PROD_GSVAR, @BKIC_PROD_CVAR, @BKIC_PROD_NSVAR, @BKIC_PROD_NGVAR, @BKIC_PROD_GLA, @BKIC_PROD_DPTA, @BKIC_PROD_GLC, @BKIC_PROD_DPTC, @BKIC_PROD_GLS, @BKIC_PROD_DPTS, @BKIC_PROD_PRICE, @BKIC_PROD_GLSNT, @BKIC_PROD_DPTNT, @BKIC_PROD_UBO, @BKIC_PROD_PMAT, @BKIC_PROD_MANUF, @BKIC_PROD_NOTE, @BKIC_PROD_AVLAB, @BKIC_PROD_AVSET, @BKIC_PROD_AVOP, @BKIC_PROD_AVMAT, @BKIC_PROD_AVFO, @BKIC_PROD_AVVO, @BKIC_PROD_EXTRA, @BKIC_PROD_TAXIN, @BKIC_PROD_ISUPC, @BKIC_IS_DCODE, @BKIC_PROD_LONGP, @BKIC_CURRENT_REV)", BKICTableName);

               using (MySqlCommand command = new MySqlCommand(query, connection))
               {
                  // AddWithValue infers each MySQL parameter type from the runtime type of the
                  // property value. The column types must therefore accept whatever the line item
                  // holds.
                  command.Parameters.AddWithValue("@BKIC_PROD_CODE", bkicmstr.BKIC_PROD_CODE);
                  command.Parameters.AddWithValue("@BKIC_PROD_DESC", bkicmstr.BKIC_PROD_DESC);
                  command.Parameters.AddWithValue("@BKIC_PROD_TYPE", bkicmstr.BKIC_PROD_TYPE);
                  command.Parameters.AddWithValue("@BKIC_PROD_UM", bkicmstr.BKIC_PROD_UM);
                  command.Parameters.AddWithValue("@BKIC_PROD_CAT", bkicmstr.BKIC_PROD_CAT);
                  command.Parameters.AddWithValue("@BKIC_PROD_TXBLE", bkicmstr.BKIC_PROD_TXBLE);
                  command.Parameters.AddWithValue("@BKIC_PROD_CLASS", bkicmstr.BKIC_PROD_CLASS);
                  command.Parameters.AddWithValue("@BKIC_PROD_RLVL", bkicmstr.BKIC_PROD_RLVL);
                  command.Parameters.AddWithValue("@BKIC_PROD_RAMT", bkicmstr.BKIC_PROD_RAMT);
                  command.Parameters.AddWithValue("@BKIC_PROD_LSALE", bkicmstr.BKIC_PROD_LSALE);
                  command.Parameters.AddWithValue("@BKIC_PROD_LORD", bkicmstr.BKIC_PROD_LORD);
                  command.Parameters.AddWithValue("@BKIC_PROD_LRCPT", bkicmstr.BKIC_PROD_LRCPT);
                  command.Parameters.AddWithValue("@BKIC_PROD_ADTR", bkicmstr.BKIC_PROD_ADTR);
                  command.Parameters.AddWithValue("@BKIC_PROD_TO", bkicmstr.BKIC_PROD_TO);
                  command.Parameters.AddWithValue("@BKIC_PROD_LSTC", bkicmstr.BKIC_PROD_LSTC);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVGC", bkicmstr.BKIC_PROD_AVGC);
                  command.Parameters.AddWithValue("@BKIC_PROD_UOH", bkicmstr.BKIC_PROD_UOH);
                  command.Parameters.AddWithValue("@BKIC_PROD_UOSO", bkicmstr.BKIC_PROD_UOSO);
                  command.Parameters.AddWithValue("@BKIC_PROD_TOTVL", bkicmstr.BKIC_PROD_TOTVL);
                  command.Parameters.AddWithValue("@BKIC_PROD_UOO", bkicmstr.BKIC_PROD_UOO);
                  command.Parameters.AddWithValue("@BKIC_PROD_USMTD", bkicmstr.BKIC_PROD_USMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_GSMTD", bkicmstr.BKIC_PROD_GSMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_CMTD", bkicmstr.BKIC_PROD_CMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_NSMTD", bkicmstr.BKIC_PROD_NSMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_NGMTD", bkicmstr.BKIC_PROD_NGMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_USYTD", bkicmstr.BKIC_PROD_USYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_GSYTD", bkicmstr.BKIC_PROD_GSYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_CYTD", bkicmstr.BKIC_PROD_CYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_NSYTD", bkicmstr.BKIC_PROD_NSYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_NGYTD", bkicmstr.BKIC_PROD_NGYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_USLYR", bkicmstr.BKIC_PROD_USLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_GSLYR", bkicmstr.BKIC_PROD_GSLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_CLYR", bkicmstr.BKIC_PROD_CLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_NSLYR", bkicmstr.BKIC_PROD_NSLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_NGLYR", bkicmstr.BKIC_PROD_NGLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_USVAR", bkicmstr.BKIC_PROD_USVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_GSVAR", bkicmstr.BKIC_PROD_GSVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_CVAR", bkicmstr.BKIC_PROD_CVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_NSVAR", bkicmstr.BKIC_PROD_NSVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_NGVAR", bkicmstr.BKIC_PROD_NGVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_GLA", bkicmstr.BKIC_PROD_GLA);
                  command.Parameters.AddWithValue("@BKIC_PROD_DPTA", bkicmstr.BKIC_PROD_DPTA);
                  command.Parameters.AddWithValue("@BKIC_PROD_GLC", bkicmstr.BKIC_PROD_GLC);
                  command.Parameters.AddWithValue("@BKIC_PROD_DPTC", bkicmstr.BKIC_PROD_DPTC);
                  command.Parameters.AddWithValue("@BKIC_PROD_GLS", bkicmstr.BKIC_PROD_GLS);
                  command.Parameters.AddWithValue("@BKIC_PROD_DPTS", bkicmstr.BKIC_PROD_DPTS);
                  command.Parameters.AddWithValue("@BKIC_PROD_PRICE", bkicmstr.BKIC_PROD_PRICE);
                  command.Parameters.AddWithValue("@BKIC_PROD_GLSNT", bkicmstr.BKIC_PROD_GLSNT);
                  command.Parameters.AddWithValue("@BKIC_PROD_DPTNT", bkicmstr.BKIC_PROD_DPTNT);
                  command.Parameters.AddWithValue("@BKIC_PROD_UBO", bkicmstr.BKIC_PROD_UBO);
                  command.Parameters.AddWithValue("@BKIC_PROD_PMAT", bkicmstr.BKIC_PROD_PMAT);
                  command.Parameters.AddWithValue("@BKIC_PROD_MANUF", bkicmstr.BKIC_PROD_MANUF);
                  command.Parameters.AddWithValue("@BKIC_PROD_NOTE", bkicmstr.BKIC_PROD_NOTE);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVLAB", bkicmstr.BKIC_PROD_AVLAB);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVSET", bkicmstr.BKIC_PROD_AVSET);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVOP", bkicmstr.BKIC_PROD_AVOP);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVMAT", bkicmstr.BKIC_PROD_AVMAT);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVFO", bkicmstr.BKIC_PROD_AVFO);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVVO", bkicmstr.BKIC_PROD_AVVO);
                  command.Parameters.AddWithValue("@BKIC_PROD_EXTRA", bkicmstr.BKIC_PROD_EXTRA);
                  command.Parameters.AddWithValue("@BKIC_PROD_TAXIN", bkicmstr.BKIC_PROD_TAXIN);
                  command.Parameters.AddWithValue("@BKIC_PROD_ISUPC", bkicmstr.BKIC_PROD_ISUPC);
                  command.Parameters.AddWithValue("@BKIC_IS_DCODE", bkicmstr.BKIC_IS_DCODE);
                  command.Parameters.AddWithValue("@BKIC_PROD_LONGP", bkicmstr.BKIC_PROD_LONGP);
                  command.Parameters.AddWithValue("@BKIC_CURRENT_REV", bkicmstr.BKIC_CURRENT_REV);

                  // A constraint failure such as a duplicate code throws here and becomes the
                  // returned error string.
                  command.ExecuteNonQuery();
               }
            }
         }
         catch (Exception ex)
         {
            // Callers tell success from failure by checking for an empty string.
            error_message = "Error Message: " + ex.Message;
         }

         return error_message;
      }

      /// <summary>
      /// Inserts one BKBM row and returns an empty string on success or "Error Message: ..." on any
      /// exception. The database is fixed to erp, and the table comes from BKBMTableName.
      /// </summary>
      public static string InsertIntoBKBMMSTR(QuavivanInternalSettings connectionData, BKBMMSTR_LineItem bkbmmstr)
      {
         string error_message = string.Empty;
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" + "erp" + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         try
         {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
               connection.Open();

               string query = string.Empty;
               // PD_REV and BOM_REV are written here, while ID, SORT, PREFIX and MATERIAL, which
               // the read methods load, are not in the column list, so the table supplies them.
               // The settings-free overload further down writes neither PD_REV nor BOM_REV.
               query = string.Format(@"INSERT INTO {0} (BKBM_KEY, BKBM_PARENT, BKBM_PROD_LINE, BKBM_COMPONENT, BKBM_QTY_REQD,BKBM_REFERENCE, BKBM_PROD_TYPE, BKBM_PROD_SCRAP, BKBM_PROD_OP, BKBM_PROD_OPYN1, BKBM_PROD_OPYN2, BKBM_PROD_OPYN3, BKBM_PROD_OPYN4, BKBM_PROD_OPYN5, BKBM_PROD_OPYN6, BKBM_PROD_PRICE, BKBM_PROD_RTNUM, BKBM_PROD_DUPOP, BKBM_PROD_OPDSC, BKBM_PROD_VEND, BKBM_DATE1, BKBM_DATE2, BKBM_EXTRA, BKBM_REV, PD_REV, BOM_REV) 
                  VALUES (@BKBM_KEY, @BKBM_PARENT, @BKBM_PROD_LINE, @BKBM_COMPONENT, @BKBM_QTY_REQD, @BKBM_REFERENCE, @BKBM_PROD_TYPE, @BKBM_PROD_SCRAP, @BKBM_PROD_OP, @BKBM_PROD_OPYN1, @BKBM_PROD_OPYN2, @BKBM_PROD_OPYN3, @BKBM_PROD_OPYN4, @BKBM_PROD_OPYN5, @BKBM_PROD_OPYN6, @BKBM_PROD_PRICE, @BKBM_PROD_RTNUM, @BKBM_PROD_DUPOP, @BKBM_PROD_OPDSC, @BKBM_PROD_VEND, @BKBM_DATE1, @BKBM_DATE2, @BKBM_EXTRA, @BKBM_REV, @PD_REV, @BOM_REV)", BKBMTableName);

               using (MySqlCommand command = new MySqlCommand(query, connection))
               {
                  command.Parameters.AddWithValue("@BKBM_KEY", bkbmmstr.BKBM_KEY);
                  command.Parameters.AddWithValue("@BKBM_PARENT", bkbmmstr.BKBM_PARENT);
                  command.Parameters.AddWithValue("@BKBM_PROD_LINE", bkbmmstr.BKBM_PROD_LINE);
                  command.Parameters.AddWithValue("@BKBM_COMPONENT", bkbmmstr.BKBM_COMPONENT);
                  command.Parameters.AddWithValue("@BKBM_QTY_REQD", bkbmmstr.BKBM_QTY_REQD);
                  command.Parameters.AddWithValue("@BKBM_REFERENCE", bkbmmstr.BKBM_REFERENCE);
                  command.Parameters.AddWithValue("@BKBM_PROD_TYPE", bkbmmstr.BKBM_PROD_TYPE);

                  command.Parameters.AddWithValue("@BKBM_PROD_SCRAP", bkbmmstr.BKBM_PROD_SCRAP);
                  command.Parameters.AddWithValue("@BKBM_PROD_OP", bkbmmstr.BKBM_PROD_OP);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN1", bkbmmstr.BKBM_PROD_OPYN1);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN2", bkbmmstr.BKBM_PROD_OPYN2);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN3", bkbmmstr.BKBM_PROD_OPYN3);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN4", bkbmmstr.BKBM_PROD_OPYN4);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN5", bkbmmstr.BKBM_PROD_OPYN5);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN6", bkbmmstr.BKBM_PROD_OPYN6);
                  command.Parameters.AddWithValue("@BKBM_PROD_PRICE", bkbmmstr.BKBM_PROD_PRICE);
                  command.Parameters.AddWithValue("@BKBM_PROD_RTNUM", bkbmmstr.BKBM_PROD_RTNUM);
                  command.Parameters.AddWithValue("@BKBM_PROD_DUPOP", bkbmmstr.BKBM_PROD_DUPOP);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPDSC", bkbmmstr.BKBM_PROD_OPDSC);
                  command.Parameters.AddWithValue("@BKBM_PROD_VEND", bkbmmstr.BKBM_PROD_VEND);
                  command.Parameters.AddWithValue("@BKBM_DATE1", bkbmmstr.BKBM_DATE1);
                  command.Parameters.AddWithValue("@BKBM_DATE2", bkbmmstr.BKBM_DATE2);
                  command.Parameters.AddWithValue("@BKBM_EXTRA", bkbmmstr.BKBM_EXTRA);
                  command.Parameters.AddWithValue("@BKBM_REV", bkbmmstr.BKBM_REV);
                  command.Parameters.AddWithValue("@PD_REV", bkbmmstr.PD_REV);
                  command.Parameters.AddWithValue("@BOM_REV", bkbmmstr.BOM_REV);

                  // Errors from the server, such as a value the column type rejects, are caught
                  // below and returned as text.
                  command.ExecuteNonQuery();
               }
            }
         }
         catch (Exception ex)
         {
            error_message = "Error Message: " + ex.Message;
         }

         return error_message;
      }

      /// <summary>
      /// Runs a caller-supplied SELECT and returns up to 1000 rows. Each row becomes a list of its
      /// first nine columns as strings, keyed by column 0. Errors are shown in a message box, and
      /// whatever was collected so far is returned.
      /// </summary>
      public static Dictionary<string, List<string>> Run_Select_SQL_Script(QuavivanInternalSettings connectionData, string script)
      {
         // Row cap. The check at the bottom of the loop stops reading once this many rows have
         // been added.
         int database_limit = 1000;
         Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" +
           connectionData.DatabaseName + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         // Local connection; the shared static connection is left alone. It still goes through
         // OpenConnection, so it is added to the open list, and later it is closed with Close
         // rather than CloseConnection.
         MySqlConnection connection = new MySqlConnection(connectionString);

         try
         {
            // An empty script returns an empty dictionary without contacting the server.
            if (script != string.Empty)
            {
               if (OpenConnection(connection))                                   //Execute command
               {
                  MySqlCommand cmd = new MySqlCommand(script, connection);
                  MySqlDataReader dataReader = cmd.ExecuteReader();

                  int count = 0;
                  while (dataReader.Read()) // gets the row result.
                  {
                     // The query must return at least nine columns, and none of the first nine may
                     // be NULL. A missing column or a NULL throws, which aborts the whole read
                     // through the outer catch.
                     List<string> list = new List<string> { dataReader.GetString(0), dataReader.GetString(1),
                      dataReader.GetString(2), dataReader.GetString(3), dataReader.GetString(4), dataReader.GetString(5),
                      dataReader.GetString(6), dataReader.GetString(7), dataReader.GetString(8) };

                     // Column 0 must be unique across the result. A repeated value makes Add
                     // throw, and the method returns only the rows gathered before it.
                     dict.Add(dataReader.GetString(0), list);
                     // The check runs after the row is added. Row 1 is stored with count 0, and
                     // row 1000 is stored with count 999, which triggers the break, so the
                     // dictionary never holds more than 1000 entries.
                     if (count == (database_limit - 1)) { break; }
                     count++;
                  }
                  dataReader.Close();
                  try
                  {
                     // Close errors are swallowed so the rows already read are still returned.
                     connection.Close();
                  }
                  catch
                  {
                  }
               }
               return dict;
            }
            else
            {
               try
               {
                  connection.Close();
               }
               catch
               {
               }
            }
            return dict;
         }
         catch (Exception e)
         {
            // Any exception type is caught, including a duplicate key from dict.Add or a failure
            // from GetString, so a partial dictionary is returned rather than an error.
            MessageBox.Show(e.Message);
            try
            {
               connection.Close();
            }
            catch
            {
            }
            return dict;
         }
      }

      // Executes SQL script using the parameter string
      public static void Run_SQL_Script(QuavivanInternalSettings connectionData, string script)
      {
         // Executes a non-query script against connectionData's database, using a newly assigned
         // shared connection. Row counts are discarded and nothing is returned.
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" +
           connectionData.DatabaseName + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         try
         {
            connection = new MySqlConnection(connectionString);

            // An empty script runs nothing and just closes the fresh connection. A null script is
            // not empty and reaches MySqlCommand.
            if (script != string.Empty)
            {
               MySqlCommand cmd = new MySqlCommand(script, connection);

               //Execute command
               if (OpenConnection(connection))
               {
                  cmd.ExecuteNonQuery();
                  CloseConnection(connection);
               }
            }
            else
            {
               CloseConnection(connection);
            }
         }
         catch (MySqlException e)
         {
            // Only MySqlException is caught and shown. Other exception types propagate to the
            // caller.
            MessageBox.Show(e.Message);
            CloseConnection(connection);
         }
      }

      /// <summary>
      /// Executes SQL script using the parameter string
      /// </summary>
      /// <param name="connectionData"></param>
      /// <param name="scripts"></param>
      public static void Run_SQL_Scripts(QuavivanInternalSettings connectionData, List<string> scripts)
      {
         // Runs each non-empty script in list order. The single shared connection object is opened
         // and closed once per script, so every script commits on its own, with no transaction
         // across them.
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" +
           connectionData.DatabaseName + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         try
         {
            connection = new MySqlConnection(connectionString);
            // Each successful OpenConnection appends the same object to the open list again, so a
            // list of three scripts can leave three entries for one connection.
            foreach (string script in scripts)
            {
               if (script != string.Empty)
               {
                  MySqlCommand cmd = new MySqlCommand(script, connection);

                  //Execute command
                  if (OpenConnection(connection))
                  {
                     cmd.ExecuteNonQuery();
                     CloseConnection(connection);
                  }
               }
               else
               {
                  // Empty entries are skipped after closing the connection, and the loop moves on
                  // to the next script.
                  CloseConnection(connection);
               }
            }
         }
         catch (MySqlException e)
         {
            // The first MySqlException ends the loop, and later scripts in the list are not run.
            // Scripts that already ran stay applied.
            MessageBox.Show(e.Message);
            CloseConnection(connection);
         }
      }

      /// <summary>
      /// Returns the BKBM rows for one key and one component, ordered by SORT and then
      /// BKBM_PROD_TYPE. Connection settings come from the shared settings object, with the
      /// database fixed to erp, and the shared connection fields are not touched. If the connection
      /// cannot be opened, the list is empty.
      /// </summary>
      public static List<BKBMMSTR_LineItem> Get_BKBMMSTR_List(string bkbmkey, string bkbmcomponent)
      {
         string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", _QuavivanInternalSettings.ServerIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
         MySqlConnection connection = new MySqlConnection(connectionString);

         List<BKBMMSTR_LineItem> bkbmList = new List<BKBMMSTR_LineItem>();

         // The table must have SORT, PREFIX, MATERIAL, PD_REV and BOM_REV columns. Reading a
         // missing one by name throws for every row, and the loop below then skips every row.
         string query = string.Format(@"SELECT * FROM {0} WHERE BKBM_KEY=@BKBM_KEY AND BKBM_COMPONENT=@BKBM_COMPONENT order by SORT, BKBM_PROD_TYPE;", BKBMTableName);
         if (OpenConnection(connection) == true)
         {
            //create command accessing the connection
            MySqlCommand cmd = new MySqlCommand(query, connection);
            // A null argument is sent as an empty string, so it matches rows whose column is
            // empty, not NULL ones.
            cmd.Parameters.AddWithValue("@BKBM_KEY", bkbmkey ?? string.Empty);
            cmd.Parameters.AddWithValue("@BKBM_COMPONENT", bkbmcomponent ?? string.Empty);
            MySqlDataReader dataReader = cmd.ExecuteReader();
            while (dataReader.Read()) // gets the row result.
            {
               try
               {
                  // A NULL column reads as DBNull, whose ToString is empty, so text fields become
                  // "". ID, SORT and BKBM_QTY_REQD go through numeric conversion, so an empty or
                  // non-numeric value there throws. BKBM_QTY_REQD is normalized through double
                  // with the current culture: "2.500" becomes "2.5".
                  BKBMMSTR_LineItem temp = new BKBMMSTR_LineItem
                  {
                     ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                     SORT = Convert.ToInt32(dataReader["SORT"].ToString().Trim()),
                     BKBM_KEY = dataReader["BKBM_KEY"].ToString().Trim(),
                     BKBM_PARENT = dataReader["BKBM_PARENT"].ToString().Trim(),
                     BKBM_PROD_LINE = dataReader["BKBM_PROD_LINE"].ToString().Trim(),
                     BKBM_COMPONENT = dataReader["BKBM_COMPONENT"].ToString().Trim(),
                     BKBM_QTY_REQD = Convert.ToDouble(dataReader["BKBM_QTY_REQD"].ToString().Trim()).ToString(),
                     BKBM_REFERENCE = dataReader["BKBM_REFERENCE"].ToString().Trim(),
                     BKBM_PROD_TYPE = dataReader["BKBM_PROD_TYPE"].ToString().Trim(),
                     PREFIX = dataReader["PREFIX"].ToString().Trim(),
                     MATERIAL = dataReader["MATERIAL"].ToString().Trim(),
                     BKBM_REV = dataReader["BKBM_REV"].ToString().Trim(),
                     PD_REV = dataReader["PD_REV"].ToString().Trim(),
                     BOM_REV = dataReader["BOM_REV"].ToString().Trim(),
                     BKBM_PROD_SCRAP = dataReader["BKBM_PROD_SCRAP"].ToString().Trim(),
                     BKBM_PROD_OP = dataReader["BKBM_PROD_OP"].ToString().Trim(),
                     BKBM_PROD_OPYN1 = dataReader["BKBM_PROD_OPYN1"].ToString().Trim(),
                     BKBM_PROD_OPYN2 = dataReader["BKBM_PROD_OPYN2"].ToString().Trim(),
                     BKBM_PROD_OPYN3 = dataReader["BKBM_PROD_OPYN3"].ToString().Trim(),
                     BKBM_PROD_OPYN4 = dataReader["BKBM_PROD_OPYN4"].ToString().Trim(),
                     BKBM_PROD_OPYN5 = dataReader["BKBM_PROD_OPYN5"].ToString().Trim(),
                     BKBM_PROD_OPYN6 = dataReader["BKBM_PROD_OPYN6"].ToString().Trim(),
                     BKBM_PROD_PRICE = dataReader["BKBM_PROD_PRICE"].ToString().Trim(),
                     BKBM_PROD_RTNUM = dataReader["BKBM_PROD_RTNUM"].ToString().Trim(),
                     BKBM_PROD_DUPOP = dataReader["BKBM_PROD_DUPOP"].ToString().Trim(),
                     BKBM_PROD_OPDSC = dataReader["BKBM_PROD_OPDSC"].ToString().Trim(),
                     BKBM_PROD_VEND = dataReader["BKBM_PROD_VEND"].ToString().Trim(),
                     BKBM_DATE1 = dataReader["BKBM_DATE1"].ToString().Trim(),
                     BKBM_DATE2 = dataReader["BKBM_DATE2"].ToString().Trim(),
                     BKBM_EXTRA = dataReader["BKBM_EXTRA"].ToString().Trim()
                  };
                  bkbmList.Add(temp);
               }
               catch (Exception ex)
               {
                  // A row that fails conversion is written to the console and left out, and
                  // reading goes on with the next row.
                  Console.WriteLine(string.Format("{0}", ex.Message));
               }
            }
            // The reader is closed before the connection, which CloseConnection then closes and
            // disposes.
            dataReader.Close();
            CloseConnection(connection);
         }

         return bkbmList;
      }

      /// <summary>
      /// Same read as the two-argument overload, without the component filter, so every row of the
      /// key comes back in SORT and BKBM_PROD_TYPE order.
      /// </summary>
      public static List<BKBMMSTR_LineItem> Get_BKBMMSTR_List(string bkbmkey)
      {
         string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", _QuavivanInternalSettings.ServerIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
         MySqlConnection connection = new MySqlConnection(connectionString);

         List<BKBMMSTR_LineItem> bkbmList = new List<BKBMMSTR_LineItem>();

         // The key is the only filter; a null key is sent as an empty string.
         string query = string.Format(@"SELECT * FROM {0} WHERE BKBM_KEY=@BKBM_KEY order by SORT, BKBM_PROD_TYPE;", BKBMTableName);
         if (OpenConnection(connection) == true)
         {
            //create command accessing the connection
            MySqlCommand cmd = new MySqlCommand(query, connection);
            cmd.Parameters.AddWithValue("@BKBM_KEY", bkbmkey ?? string.Empty);
            MySqlDataReader dataReader = cmd.ExecuteReader();
            while (dataReader.Read()) // gets the row result.
            {
               try
               {
                  BKBMMSTR_LineItem temp = new BKBMMSTR_LineItem
                  {
                     ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                     SORT = Convert.ToInt32(dataReader["SORT"].ToString().Trim()),
                     BKBM_KEY = dataReader["BKBM_KEY"].ToString().Trim(),
                     BKBM_PARENT = dataReader["BKBM_PARENT"].ToString().Trim(),
                     BKBM_PROD_LINE = dataReader["BKBM_PROD_LINE"].ToString().Trim(),
                     BKBM_COMPONENT = dataReader["BKBM_COMPONENT"].ToString().Trim(),
                     BKBM_QTY_REQD = Convert.ToDouble(dataReader["BKBM_QTY_REQD"].ToString().Trim()).ToString(),
                     BKBM_REFERENCE = dataReader["BKBM_REFERENCE"].ToString().Trim(),
                     BKBM_PROD_TYPE = dataReader["BKBM_PROD_TYPE"].ToString().Trim(),
                     PREFIX = dataReader["PREFIX"].ToString().Trim(),
                     MATERIAL = dataReader["MATERIAL"].ToString().Trim(),
                     BKBM_REV = dataReader["BKBM_REV"].ToString().Trim(),
                     PD_REV = dataReader["PD_REV"].ToString().Trim(),
                     BOM_REV = dataReader["BOM_REV"].ToString().Trim(),
                     BKBM_PROD_SCRAP = dataReader["BKBM_PROD_SCRAP"].ToString().Trim(),
                     BKBM_PROD_OP = dataReader["BKBM_PROD_OP"].ToString().Trim(),
                     BKBM_PROD_OPYN1 = dataReader["BKBM_PROD_OPYN1"].ToString().Trim(),
                     BKBM_PROD_OPYN2 = dataReader["BKBM_PROD_OPYN2"].ToString().Trim(),
                     BKBM_PROD_OPYN3 = dataReader["BKBM_PROD_OPYN3"].ToString().Trim(),
                     BKBM_PROD_OPYN4 = dataReader["BKBM_PROD_OPYN4"].ToString().Trim(),
                     BKBM_PROD_OPYN5 = dataReader["BKBM_PROD_OPYN5"].ToString().Trim(),
                     BKBM_PROD_OPYN6 = dataReader["BKBM_PROD_OPYN6"].ToString().Trim(),
                     BKBM_PROD_PRICE = dataReader["BKBM_PROD_PRICE"].ToString().Trim(),
                     BKBM_PROD_RTNUM = dataReader["BKBM_PROD_RTNUM"].ToString().Trim(),
                     BKBM_PROD_DUPOP = dataReader["BKBM_PROD_DUPOP"].ToString().Trim(),
                     BKBM_PROD_OPDSC = dataReader["BKBM_PROD_OPDSC"].ToString().Trim(),
                     BKBM_PROD_VEND = dataReader["BKBM_PROD_VEND"].ToString().Trim(),
                     BKBM_DATE1 = dataReader["BKBM_DATE1"].ToString().Trim(),
                     BKBM_DATE2 = dataReader["BKBM_DATE2"].ToString().Trim(),
                     BKBM_EXTRA = dataReader["BKBM_EXTRA"].ToString().Trim()
                  };
                  bkbmList.Add(temp);
               }
               catch (Exception ex)
               {
                  // Rows that fail to map are logged and skipped; the list holds only rows that
                  // converted.
                  Console.WriteLine(string.Format("{0}", ex.Message));
               }
            }
            dataReader.Close();
            CloseConnection(connection);
         }
         return bkbmList;
      }

      /// <summary>
      /// Returns each distinct, non-empty BKBM_KEY in the table. The list keeps the ascending key
      /// order produced by the ORDER BY.
      /// </summary>
      public static List<string> Get_BKBMMSTR_Keys()
      {
         List<string> bkbmList = new List<string>();

         string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", _QuavivanInternalSettings.ServerIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
         MySqlConnection connection = new MySqlConnection(connectionString);

         // Every column of every row is fetched even though only BKBM_KEY is read.
         string query = string.Format(@"SELECT * FROM {0} order by BKBM_KEY;", BKBMTableName);
         if (OpenConnection(connection) == true)
         {
            //create command accessing the connection
            MySqlCommand cmd = new MySqlCommand(query, connection);
            MySqlDataReader dataReader = cmd.ExecuteReader();
            while (dataReader.Read()) // gets the row result.
            {
               try
               {
                  string key = dataReader["BKBM_KEY"].ToString().Trim();
                  // Keys are trimmed first, so "A1 " and "A1" count as one key. The Contains check
                  // scans the whole list for each row.
                  if (key != string.Empty && !bkbmList.Contains(key))
                     bkbmList.Add(key);
               }
               catch (Exception ex)
               {
                  Console.WriteLine(string.Format("{0}", ex.Message));
               }
            }
            dataReader.Close();
            CloseConnection(connection);
         }

         return bkbmList;
      }

      /// <summary>
      /// Returns the rows whose component equals the argument, keyed by their BKBM_KEY. It connects
      /// to a server address written into the method rather than the settings' ServerIP, so it may
      /// reach a different server from the list methods above.
      /// </summary>
      public static Dictionary<string, BKBMMSTR_LineItem> Get_BKBMMSTR_Data(string BKBM_COMPONENT)
      {
         string serverIP = "192.168.168.252";
         string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", serverIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
         MySqlConnection connection = new MySqlConnection(connectionString);

         Dictionary<string, BKBMMSTR_LineItem> dict = new Dictionary<string, BKBMMSTR_LineItem>();

         // Only the component filters the query; the result is unordered and may contain several
         // rows per key.
         string query = string.Format(@"SELECT * FROM {0} where BKBM_COMPONENT=@BKBM_COMPONENT;", BKBMTableName);
         if (OpenConnection(connection) == true)
         {
            //create command accessing the connection
            MySqlCommand cmd = new MySqlCommand(query, connection);
            cmd.Parameters.AddWithValue("@BKBM_COMPONENT", BKBM_COMPONENT ?? string.Empty);
            MySqlDataReader dataReader = cmd.ExecuteReader();
            while (dataReader.Read()) // gets the row result.
            {
               try
               {
                  BKBMMSTR_LineItem temp = new BKBMMSTR_LineItem
                  {
                     ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                     SORT = Convert.ToInt32(dataReader["SORT"].ToString().Trim()),
                     BKBM_KEY = dataReader["BKBM_KEY"].ToString().Trim(),
                     BKBM_PARENT = dataReader["BKBM_PARENT"].ToString().Trim(),
                     BKBM_PROD_LINE = dataReader["BKBM_PROD_LINE"].ToString().Trim(),
                     BKBM_COMPONENT = dataReader["BKBM_COMPONENT"].ToString().Trim(),
                     BKBM_QTY_REQD = Convert.ToDouble(dataReader["BKBM_QTY_REQD"].ToString().Trim()).ToString(),
                     BKBM_REFERENCE = dataReader["BKBM_REFERENCE"].ToString().Trim(),
                     BKBM_PROD_TYPE = dataReader["BKBM_PROD_TYPE"].ToString().Trim(),
                     PREFIX = dataReader["PREFIX"].ToString().Trim(),
                     MATERIAL = dataReader["MATERIAL"].ToString().Trim(),
                     BKBM_REV = dataReader["BKBM_REV"].ToString().Trim(),
                     PD_REV = dataReader["PD_REV"].ToString().Trim(),
                     BOM_REV = dataReader["BOM_REV"].ToString().Trim(),
                     BKBM_PROD_SCRAP = dataReader["BKBM_PROD_SCRAP"].ToString().Trim(),
                     BKBM_PROD_OP = dataReader["BKBM_PROD_OP"].ToString().Trim(),
                     BKBM_PROD_OPYN1 = dataReader["BKBM_PROD_OPYN1"].ToString().Trim(),
                     BKBM_PROD_OPYN2 = dataReader["BKBM_PROD_OPYN2"].ToString().Trim(),
                     BKBM_PROD_OPYN3 = dataReader["BKBM_PROD_OPYN3"].ToString().Trim(),
                     BKBM_PROD_OPYN4 = dataReader["BKBM_PROD_OPYN4"].ToString().Trim(),
                     BKBM_PROD_OPYN5 = dataReader["BKBM_PROD_OPYN5"].ToString().Trim(),
                     BKBM_PROD_OPYN6 = dataReader["BKBM_PROD_OPYN6"].ToString().Trim(),
                     BKBM_PROD_PRICE = dataReader["BKBM_PROD_PRICE"].ToString().Trim(),
                     BKBM_PROD_RTNUM = dataReader["BKBM_PROD_RTNUM"].ToString().Trim(),
                     BKBM_PROD_DUPOP = dataReader["BKBM_PROD_DUPOP"].ToString().Trim(),
                     BKBM_PROD_OPDSC = dataReader["BKBM_PROD_OPDSC"].ToString().Trim(),
                     BKBM_PROD_VEND = dataReader["BKBM_PROD_VEND"].ToString().Trim(),
                     BKBM_DATE1 = dataReader["BKBM_DATE1"].ToString().Trim(),
                     BKBM_DATE2 = dataReader["BKBM_DATE2"].ToString().Trim(),
                     BKBM_EXTRA = dataReader["BKBM_EXTRA"].ToString().Trim()
                  };
                  // When two matching rows share a BKBM_KEY, Add throws on the second one. That
                  // row is logged and dropped, so each key keeps only its first row.
                  dict.Add(temp.BKBM_KEY, temp);
               }
               catch (Exception ex)
               {
                  Console.WriteLine(string.Format("{0}", ex.Message));
               }
            }
            dataReader.Close();
            CloseConnection(connection);
         }

         return dict;
      }

      /// <summary>
      /// Returns the rows that match both a key and a component, keyed by BKBM_KEY. The argument
      /// order is key first, then component.
      /// </summary>
      public static Dictionary<string, BKBMMSTR_LineItem> Get_BKBMMSTR_Data(string BKBM_KEY, string BKBM_COMP)
      {
         string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", _QuavivanInternalSettings.ServerIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
         MySqlConnection connection = new MySqlConnection(connectionString);

         Dictionary<string, BKBMMSTR_LineItem> dict = new Dictionary<string, BKBMMSTR_LineItem>();

         // The component parameter is bound from the second argument and the key from the first,
         // whatever their order in the SQL.
         string query = string.Format(@"SELECT * FROM {0} where BKBM_COMPONENT=@BKBM_COMPONENT AND BKBM_KEY=@BKBM_KEY;", BKBMTableName);
         if (OpenConnection(connection) == true)
         {
            //create command accessing the connection
            MySqlCommand cmd = new MySqlCommand(query, connection);
            cmd.Parameters.AddWithValue("@BKBM_COMPONENT", BKBM_COMP ?? string.Empty);
            cmd.Parameters.AddWithValue("@BKBM_KEY", BKBM_KEY ?? string.Empty);
            MySqlDataReader dataReader = cmd.ExecuteReader();
            while (dataReader.Read()) // gets the row result.
            {
               try
               {
                  BKBMMSTR_LineItem temp = new BKBMMSTR_LineItem
                  {
                     ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                     SORT = Convert.ToInt32(dataReader["SORT"].ToString().Trim()),
                     BKBM_KEY = dataReader["BKBM_KEY"].ToString().Trim(),
                     BKBM_PARENT = dataReader["BKBM_PARENT"].ToString().Trim(),
                     BKBM_PROD_LINE = dataReader["BKBM_PROD_LINE"].ToString().Trim(),
                     BKBM_COMPONENT = dataReader["BKBM_COMPONENT"].ToString().Trim(),
                     BKBM_QTY_REQD = Convert.ToDouble(dataReader["BKBM_QTY_REQD"].ToString().Trim()).ToString(),
                     BKBM_REFERENCE = dataReader["BKBM_REFERENCE"].ToString().Trim(),
                     BKBM_PROD_TYPE = dataReader["BKBM_PROD_TYPE"].ToString().Trim(),
                     PREFIX = dataReader["PREFIX"].ToString().Trim(),
                     MATERIAL = dataReader["MATERIAL"].ToString().Trim(),
                     BKBM_REV = dataReader["BKBM_REV"].ToString().Trim(),
                     PD_REV = dataReader["PD_REV"].ToString().Trim(),
                     BOM_REV = dataReader["BOM_REV"].ToString().Trim(),
                     BKBM_PROD_SCRAP = dataReader["BKBM_PROD_SCRAP"].ToString().Trim(),
                     BKBM_PROD_OP = dataReader["BKBM_PROD_OP"].ToString().Trim(),
                     BKBM_PROD_OPYN1 = dataReader["BKBM_PROD_OPYN1"].ToString().Trim(),
                     BKBM_PROD_OPYN2 = dataReader["BKBM_PROD_OPYN2"].ToString().Trim(),
                     BKBM_PROD_OPYN3 = dataReader["BKBM_PROD_OPYN3"].ToString().Trim(),
                     BKBM_PROD_OPYN4 = dataReader["BKBM_PROD_OPYN4"].ToString().Trim(),
                     BKBM_PROD_OPYN5 = dataReader["BKBM_PROD_OPYN5"].ToString().Trim(),
                     BKBM_PROD_OPYN6 = dataReader["BKBM_PROD_OPYN6"].ToString().Trim(),
                     BKBM_PROD_PRICE = dataReader["BKBM_PROD_PRICE"].ToString().Trim(),
                     BKBM_PROD_RTNUM = dataReader["BKBM_PROD_RTNUM"].ToString().Trim(),
                     BKBM_PROD_DUPOP = dataReader["BKBM_PROD_DUPOP"].ToString().Trim(),
                     BKBM_PROD_OPDSC = dataReader["BKBM_PROD_OPDSC"].ToString().Trim(),
                     BKBM_PROD_VEND = dataReader["BKBM_PROD_VEND"].ToString().Trim(),
                     BKBM_DATE1 = dataReader["BKBM_DATE1"].ToString().Trim(),
                     BKBM_DATE2 = dataReader["BKBM_DATE2"].ToString().Trim(),
                     BKBM_EXTRA = dataReader["BKBM_EXTRA"].ToString().Trim()
                  };
                  // Every row here has the same BKBM_KEY, so the dictionary holds at most one
                  // entry, and later matching rows fail on Add and are logged.
                  dict.Add(temp.BKBM_KEY, temp);
               }
               catch (Exception ex)
               {
                  Console.WriteLine(string.Format("{0}", ex.Message));
               }
            }
            dataReader.Close();
            CloseConnection(connection);
         }
         return dict;
      }

      /// <summary>
      /// Loads the whole BKBM table in SORT and BKBM_PROD_TYPE order into a dictionary keyed by the
      /// row ID as text.
      /// </summary>
      public static Dictionary<string, BKBMMSTR_LineItem> Get_BKBMMSTR_Data()
      {
         string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", _QuavivanInternalSettings.ServerIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
         MySqlConnection connection = new MySqlConnection(connectionString);

         Dictionary<string, BKBMMSTR_LineItem> dict = new Dictionary<string, BKBMMSTR_LineItem>();

         // No filter is applied; the whole table is read in a single pass.
         string query = string.Format(@"SELECT * FROM {0} order by SORT, BKBM_PROD_TYPE;", BKBMTableName);
         if (OpenConnection(connection) == true)
         {
            //create command accessing the connection
            MySqlCommand cmd = new MySqlCommand(query, connection);
            MySqlDataReader dataReader = cmd.ExecuteReader();
            while (dataReader.Read()) // gets the row result.
            {
               try
               {
                  // Same mapping as the other readers. A row whose ID, SORT or quantity does not
                  // convert is skipped and never appears in the dictionary.
                  BKBMMSTR_LineItem temp = new BKBMMSTR_LineItem
                  {
                     ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                     SORT = Convert.ToInt32(dataReader["SORT"].ToString().Trim()),
                     BKBM_KEY = dataReader["BKBM_KEY"].ToString().Trim(),
                     BKBM_PARENT = dataReader["BKBM_PARENT"].ToString().Trim(),
                     BKBM_PROD_LINE = dataReader["BKBM_PROD_LINE"].ToString().Trim(),
                     BKBM_COMPONENT = dataReader["BKBM_COMPONENT"].ToString().Trim(),
                     BKBM_QTY_REQD = Convert.ToDouble(dataReader["BKBM_QTY_REQD"].ToString().Trim()).ToString(),
                     BKBM_REFERENCE = dataReader["BKBM_REFERENCE"].ToString().Trim(),
                     BKBM_PROD_TYPE = dataReader["BKBM_PROD_TYPE"].ToString().Trim(),
                     PREFIX = dataReader["PREFIX"].ToString().Trim(),
                     MATERIAL = dataReader["MATERIAL"].ToString().Trim(),
                     BKBM_REV = dataReader["BKBM_REV"].ToString().Trim(),
                     PD_REV = dataReader["PD_REV"].ToString().Trim(),
                     BOM_REV = dataReader["BOM_REV"].ToString().Trim(),
                     BKBM_PROD_SCRAP = dataReader["BKBM_PROD_SCRAP"].ToString().Trim(),
                     BKBM_PROD_OP = dataReader["BKBM_PROD_OP"].ToString().Trim(),
                     BKBM_PROD_OPYN1 = dataReader["BKBM_PROD_OPYN1"].ToString().Trim(),
                     BKBM_PROD_OPYN2 = dataReader["BKBM_PROD_OPYN2"].ToString().Trim(),
                     BKBM_PROD_OPYN3 = dataReader["BKBM_PROD_OPYN3"].ToString().Trim(),
                     BKBM_PROD_OPYN4 = dataReader["BKBM_PROD_OPYN4"].ToString().Trim(),
                     BKBM_PROD_OPYN5 = dataReader["BKBM_PROD_OPYN5"].ToString().Trim(),
                     BKBM_PROD_OPYN6 = dataReader["BKBM_PROD_OPYN6"].ToString().Trim(),
                     BKBM_PROD_PRICE = dataReader["BKBM_PROD_PRICE"].ToString().Trim(),
                     BKBM_PROD_RTNUM = dataReader["BKBM_PROD_RTNUM"].ToString().Trim(),
                     BKBM_PROD_DUPOP = dataReader["BKBM_PROD_DUPOP"].ToString().Trim(),
                     BKBM_PROD_OPDSC = dataReader["BKBM_PROD_OPDSC"].ToString().Trim(),
                     BKBM_PROD_VEND = dataReader["BKBM_PROD_VEND"].ToString().Trim(),
                     BKBM_DATE1 = dataReader["BKBM_DATE1"].ToString().Trim(),
                     BKBM_DATE2 = dataReader["BKBM_DATE2"].ToString().Trim(),
                     BKBM_EXTRA = dataReader["BKBM_EXTRA"].ToString().Trim()
                  };
                  // Keyed by row ID: a parent BKBM_KEY has one row per component.
                  dict.Add(temp.ID.ToString(), temp);
               }
               catch (Exception ex)
               {
                  Console.WriteLine(string.Format("{0}", ex.Message));
               }
            }
            dataReader.Close();
            CloseConnection(connection);
         }

         return dict;
      }

      /// <summary>
      /// Returns the BKBM rows for a key, but only when that key is in ComponentMasterDictionary
      /// and its BKIC_PROD_TYPE appears in AllowedTypes. Otherwise it returns an empty list without
      /// querying. The cache must have been filled by Get_BKICMSTR_Data beforehand.
      /// </summary>
      public static List<BKBMMSTR_LineItem> Get_BKBMMSTR_Data_By_Key(string BKBM_KEY, List<string> AllowedTypes)
      {
         List<BKBMMSTR_LineItem> bkbmList = new List<BKBMMSTR_LineItem>();

         // The cache is scanned with Where instead of a keyed lookup, comparing each entry with
         // the trimmed key. A null BKBM_KEY throws at Trim.
         IEnumerable<KeyValuePair<string, BKICMSTR_LineItem>> item = ComponentMasterDictionary.Where(BKIC_Item => BKIC_Item.Key == BKBM_KEY.Trim());

         // Count and First each enumerate the query, so the cache is scanned twice.
         if (item.Count() < 1)
            return bkbmList;

         // The type test is an exact, case-sensitive List.Contains. An empty AllowedTypes list
         // therefore always yields an empty result.
         if (AllowedTypes.Contains(item.First().Value.BKIC_PROD_TYPE))
         {
            // Connects to a server address written into the method rather than the settings'
            // ServerIP, with the database fixed to erp.
            string serverIP = "192.168.168.252";
            string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", serverIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
            MySqlConnection connection = new MySqlConnection(connectionString);

            // The table is qualified with erp here, unlike the other BKBM readers, which rely on
            // the connection's database.
            string query = string.Format(@"SELECT * FROM erp.{0} WHERE BKBM_KEY=@BKBM_KEY order by SORT, BKBM_PROD_TYPE;", BKBMTableName);
            if (OpenConnection(connection) == true)
            {
               //create command accessing the connection
               MySqlCommand cmd = new MySqlCommand(query, connection);
               // The parameter gets BKBM_KEY as passed, untrimmed, even though the cache lookup
               // above used the trimmed value.
               cmd.Parameters.AddWithValue("@BKBM_KEY", BKBM_KEY);
               MySqlDataReader dataReader = cmd.ExecuteReader();
               while (dataReader.Read()) // gets the row result.
               {
                  try
                  {
                     BKBMMSTR_LineItem temp = new BKBMMSTR_LineItem
                     {
                        ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                        SORT = Convert.ToInt32(dataReader["SORT"].ToString().Trim()),
                        BKBM_KEY = dataReader["BKBM_KEY"].ToString().Trim(),
                        BKBM_PARENT = dataReader["BKBM_PARENT"].ToString().Trim(),
                        BKBM_PROD_LINE = dataReader["BKBM_PROD_LINE"].ToString().Trim(),
                        BKBM_COMPONENT = dataReader["BKBM_COMPONENT"].ToString().Trim(),
                        BKBM_QTY_REQD = Convert.ToDouble(dataReader["BKBM_QTY_REQD"].ToString().Trim()).ToString(),
                        PREFIX = dataReader["PREFIX"].ToString().Trim(),
                        MATERIAL = dataReader["MATERIAL"].ToString().Trim(),
                        BKBM_REFERENCE = dataReader["BKBM_REFERENCE"].ToString().Trim(),
                        BKBM_PROD_TYPE = dataReader["BKBM_PROD_TYPE"].ToString().Trim(),
                        BKBM_PROD_SCRAP = dataReader["BKBM_PROD_SCRAP"].ToString().Trim(),
                        BKBM_PROD_OP = dataReader["BKBM_PROD_OP"].ToString().Trim(),
                        BKBM_PROD_OPYN1 = dataReader["BKBM_PROD_OPYN1"].ToString().Trim(),
                        BKBM_PROD_OPYN2 = dataReader["BKBM_PROD_OPYN2"].ToString().Trim(),
                        BKBM_PROD_OPYN3 = dataReader["BKBM_PROD_OPYN3"].ToString().Trim(),
                        BKBM_PROD_OPYN4 = dataReader["BKBM_PROD_OPYN4"].ToString().Trim(),
                        BKBM_PROD_OPYN5 = dataReader["BKBM_PROD_OPYN5"].ToString().Trim(),
                        BKBM_PROD_OPYN6 = dataReader["BKBM_PROD_OPYN6"].ToString().Trim(),
                        BKBM_PROD_PRICE = dataReader["BKBM_PROD_PRICE"].ToString().Trim(),
                        BKBM_PROD_RTNUM = dataReader["BKBM_PROD_RTNUM"].ToString().Trim(),
                        BKBM_PROD_DUPOP = dataReader["BKBM_PROD_DUPOP"].ToString().Trim(),
                        BKBM_PROD_OPDSC = dataReader["BKBM_PROD_OPDSC"].ToString().Trim(),
                        BKBM_PROD_VEND = dataReader["BKBM_PROD_VEND"].ToString().Trim(),
                        BKBM_DATE1 = dataReader["BKBM_DATE1"].ToString().Trim(),
                        BKBM_DATE2 = dataReader["BKBM_DATE2"].ToString().Trim(),
                        BKBM_EXTRA = dataReader["BKBM_EXTRA"].ToString().Trim(),
                        BKBM_REV = dataReader["BKBM_REV"].ToString().Trim(),
                        PD_REV = dataReader["PD_REV"].ToString().Trim(),
                        BOM_REV = dataReader["BOM_REV"].ToString().Trim()
                     };
                     bkbmList.Add(temp);
                  }
                  catch (Exception ex)
                  {
                     Console.WriteLine(string.Format("{0}", ex.Message));
                  }
               }
               dataReader.Close();
               CloseConnection(connection);
            }
         }
         return bkbmList;
      }

      /// <summary>
      /// Passes through the same cache and AllowedTypes gate as Get_BKBMMSTR_Data_By_Key. The key
      /// only decides whether the query runs: the query has no filter, so every row of
      /// erp.bkbm_query is returned.
      /// </summary>
      public static List<BKBMMSTR_LineItem> Get_BKBM_Query_Data_By_Key(string BKBM_KEY, List<string> AllowedTypes)
      {
         List<BKBMMSTR_LineItem> bkbmList = new List<BKBMMSTR_LineItem>();

         IEnumerable<KeyValuePair<string, BKICMSTR_LineItem>> item = ComponentMasterDictionary.Where(BKIC_Item => BKIC_Item.Key == BKBM_KEY.Trim());

         if (item.Count() < 1)
            return bkbmList;

         if (AllowedTypes.Contains(item.First().Value.BKIC_PROD_TYPE))
         {
            string serverIP = "192.168.168.252";
            string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", serverIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
            MySqlConnection connection = new MySqlConnection(connectionString);

            // The table name is fixed here rather than taken from BKBMTableName, and there is no
            // WHERE or ORDER BY clause.
            string query = string.Format(@"SELECT * FROM erp.bkbm_query;");


            // The new connection goes through CloseConnection before it is opened, which clears
            // the pool for this connection string first.
            CloseConnection(connection);
            if (OpenConnection(connection) == true)
            {
               //create command accessing the connection
               MySqlCommand cmd = new MySqlCommand(query, connection);
               MySqlDataReader dataReader = cmd.ExecuteReader();
               while (dataReader.Read()) // gets the row result.
               {
                  try
                  {
                     // Only ID, key, parent, component, quantity and product type are mapped.
                     // Every other field of the line item keeps its default value.
                     BKBMMSTR_LineItem temp = new BKBMMSTR_LineItem
                     {
                        ID = Convert.ToInt32(dataReader["ID"].ToString().Trim()),
                        BKBM_KEY = dataReader["BKBM_KEY"].ToString().Trim(),
                        BKBM_PARENT = dataReader["BKBM_PARENT"].ToString().Trim(),
                        BKBM_COMPONENT = dataReader["BKBM_COMPONENT"].ToString().Trim(),
                        BKBM_QTY_REQD = Convert.ToDouble(dataReader["BKBM_QTY_REQD"].ToString().Trim()).ToString(),
                        BKBM_PROD_TYPE = dataReader["BKBM_PROD_TYPE"].ToString().Trim(),
                     };
                     bkbmList.Add(temp);
                  }
                  catch (Exception ex)
                  {
                     Console.WriteLine(string.Format("{0}", ex.Message));
                  }
               }
               dataReader.Close();
               CloseConnection(connection);
            }
         }
         return bkbmList;
      }

      // Check if table exists
      public static bool CheckIfMySQLTableExist(string tableName, string serverName)
      {
         // Reports whether a table can be queried, treating the serverName argument as the
         // database name. It returns true only when the COUNT statement runs. A missing table or
         // an unreachable server gives false, through the catch or the failed open.
         try
         {
            // A fresh local settings object hides the static one, so changing DatabaseName here
            // does not affect the shared settings.
            QuavivanInternalSettings _QuavivanInternalSettings = new QuavivanInternalSettings();
            _QuavivanInternalSettings.DatabaseName = serverName;
            string connectionString = "SERVER=" + _QuavivanInternalSettings.ServerIP + ";" + "DATABASE=" + _QuavivanInternalSettings.DatabaseName + ";" + "UID=" + _QuavivanInternalSettings.UserID + ";" + "PASSWORD=" + _QuavivanInternalSettings.Password + ";";

            MySqlConnection connection = new MySqlConnection(connectionString);

            // Database and table names are formatted in unquoted; a name MySQL cannot resolve
            // raises the MySqlException that the catch turns into false.
            MySqlCommand cmd = new MySqlCommand(string.Format("SELECT COUNT(*) FROM {0}.{1}", serverName, tableName), connection);

            //Execute command
            if (OpenConnection(connection))
            {
               // ExecuteNonQuery is used only to make the server run the statement. The count
               // itself is discarded.
               cmd.ExecuteNonQuery();
               CloseConnection(connection);
               return true;
            }
         }
         catch (MySqlException ex)
         {
            // Only MySqlException means "does not exist"; other exception types propagate.
            Console.WriteLine(ex.Message);
            return false;
         }
         return false;
      }

      /// <summary>
      /// Loads component master rows from the given server, either all of them or the ones matching
      /// one code. Each row goes into the returned dictionary and also into the shared
      /// ComponentMasterDictionary. That cache is what the BKBM by-key and by-subcomponent lookups
      /// read.
      /// </summary>
      public static Dictionary<string, BKICMSTR_LineItem> Get_BKICMSTR_Data(string serverIP, string BKIC_PROD_CODE)
      {
         string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};", serverIP, "erp", _QuavivanInternalSettings.UserID, _QuavivanInternalSettings.Password);
         MySqlConnection connection = new MySqlConnection(connectionString);

         Dictionary<string, BKICMSTR_LineItem> dict = new Dictionary<string, BKICMSTR_LineItem>();

         // An empty code keeps the unfiltered query. Any other value, including null, selects the
         // filtered one. A null code is then bound as an empty string, so it matches only rows
         // with an empty product code.
         string query = string.Format(@"SELECT * FROM {0};", BKICTableName);

         if (BKIC_PROD_CODE != string.Empty)
            query = string.Format(@"SELECT * FROM {0} WHERE BKIC_PROD_CODE =@BKIC_PROD_CODE;", BKICTableName);

         if (OpenConnection(connection) == true)
         {
            //create command accessing the connection
            MySqlCommand cmd = new MySqlCommand(query, connection);
            // The parameter is added even for the unfiltered query, which has no placeholder to
            // bind it to.
            cmd.Parameters.AddWithValue("@BKIC_PROD_CODE", BKIC_PROD_CODE ?? string.Empty);
            MySqlDataReader dataReader = cmd.ExecuteReader();
            while (dataReader.Read()) // gets the row result.
            {
               try
               {
                  BKICMSTR_LineItem item = new BKICMSTR_LineItem();

                  // For a NULL column the reader yields DBNull.Value, which passes the != null
                  // test and turns into an empty string. A NULL ID therefore makes Convert.ToInt32
                  // throw, and the row is skipped. All these columns must exist in the table,
                  // because reading a missing name throws.
                  if (dataReader["ID"] != null)
                     item.ID = Convert.ToInt32(dataReader["ID"].ToString());

                  if (dataReader["BKIC_PROD_CODE"] != null)
                     item.BKIC_PROD_CODE = dataReader["BKIC_PROD_CODE"].ToString().Trim();
                  if (dataReader["BKIC_PROD_DESC"] != null)
                     item.BKIC_PROD_DESC = dataReader["BKIC_PROD_DESC"].ToString().Trim();
                  if (dataReader["BKIC_PROD_TYPE"] != null)
                     item.BKIC_PROD_TYPE = dataReader["BKIC_PROD_TYPE"].ToString().Trim();
                  if (dataReader["BKIC_PROD_UM"] != null)
                     item.BKIC_PROD_UM = dataReader["BKIC_PROD_UM"].ToString().Trim();
                  if (dataReader["BKIC_PROD_CAT"] != null)
                     item.BKIC_PROD_CAT = dataReader["BKIC_PROD_CAT"].ToString().Trim();
                  if (dataReader["BKIC_PROD_CLASS"] != null)
                     item.BKIC_PROD_CLASS = dataReader["BKIC_PROD_CLASS"].ToString().Trim();
                  if (dataReader["BKIC_CURRENT_REV"] != null)
                     item.BKIC_CURRENT_REV = dataReader["BKIC_CURRENT_REV"].ToString().Trim();

                  if (dataReader["PD_KEY"] != null)
                     item.PD_KEY = dataReader["PD_KEY"].ToString().Trim();
                  if (dataReader["FAMILY"] != null)
                     item.FAMILY = dataReader["FAMILY"].ToString().Trim();
                  if (dataReader["MATERIAL"] != null)
                     item.MATERIAL = dataReader["MATERIAL"].ToString().Trim();
                  if (dataReader["PREFIX"] != null)
                     item.PREFIX = dataReader["PREFIX"].ToString().Trim();

                  if (dataReader["DEPARTMENT"] != null)
                     item.DEPARTMENT = dataReader["DEPARTMENT"].ToString().Trim();
                  if (dataReader["UNIT"] != null)
                     item.UNIT = dataReader["UNIT"].ToString().Trim();
                  if (dataReader["WEIGHT"] != null)
                     item.WEIGHT = dataReader["WEIGHT"].ToString().Trim();
                  if (dataReader["PRICE"] != null)
                     item.PRICE = dataReader["PRICE"].ToString().Trim();

                  // These columns fill the nested ProductSubData object rather than the line item
                  // itself.
                  if (dataReader["NOTE"] != null)
                     item.ProductSubData.NOTE = dataReader["NOTE"].ToString().Trim();
                  if (dataReader["TYPE"] != null)
                     item.ProductSubData.TYPE = dataReader["TYPE"].ToString().Trim();
                  if (dataReader["HDWR"] != null)
                     item.ProductSubData.HDWR = dataReader["HDWR"].ToString().Trim();
                  if (dataReader["PACK"] != null)
                     item.ProductSubData.PACK = dataReader["PACK"].ToString().Trim();
                  if (dataReader["PAGE"] != null)
                     item.ProductSubData.PAGE = dataReader["PAGE"].ToString().Trim();
                  if (dataReader["SORTORDER"] != null)
                     item.ProductSubData.SORTORDER = dataReader["SORTORDER"].ToString().Trim();


                  // The two cost columns are converted only when they are not empty. A NULL or
                  // empty value leaves the property at its default instead of failing the row.
                  if (dataReader["BKIC_PROD_LSTC"] != null && dataReader["BKIC_PROD_LSTC"].ToString() != string.Empty)
                     item.BKIC_PROD_LSTC = Convert.ToDouble(dataReader["BKIC_PROD_LSTC"].ToString());

                  if (dataReader["BKIC_PROD_AVGC"] != null && dataReader["BKIC_PROD_AVGC"].ToString() != string.Empty)
                     item.BKIC_PROD_AVGC = Convert.ToDouble(dataReader["BKIC_PROD_AVGC"].ToString());

                  if (dataReader["BKIC_PROD_NOTE"] != null)
                     item.BKIC_PROD_NOTE = dataReader["BKIC_PROD_NOTE"].ToString().Trim();

                  // Codes are trimmed before use as keys, so padded duplicates collapse into one
                  // entry, and the first row read wins.
                  if (!dict.ContainsKey(item.BKIC_PROD_CODE.Trim()))
                     dict.Add(item.BKIC_PROD_CODE.Trim(), item);

                  // An item already cached under this code is kept, so running the load again does
                  // not refresh changed rows in the shared cache.
                  if (!_ComponentMasterDictionary.ContainsKey(item.BKIC_PROD_CODE.Trim()))
                     _ComponentMasterDictionary.Add(item.BKIC_PROD_CODE.Trim(), item);
               }
               catch (Exception ex)
               {
                  // A failing row is logged and skipped, and it is added to neither dictionary.
                  Console.WriteLine(string.Format("{0}", ex.Message));
               }
            }
            dataReader.Close();
            CloseConnection(connection);
         }
         return dict;
      }

      /// <summary>
      /// Finds the BKBM rows whose component equals the given code, then returns the cached master
      /// item for each of their keys. Keys missing from ComponentMasterDictionary are printed to
      /// the console and left out. An empty cache therefore gives an empty list even when BKBM rows
      /// exist.
      /// </summary>
      public static List<BKICMSTR_LineItem> Get_BKICMSTR_Data_By_SubComponent(string BKIC_PROD_CODE)
      {
         List<BKICMSTR_LineItem> bkicList = new List<BKICMSTR_LineItem>();
         // The by-component overload of Get_BKBMMSTR_Data keeps one row per BKBM_KEY, so each key
         // is looked up in the cache once.
         Dictionary<string, BKBMMSTR_LineItem> Data = Get_BKBMMSTR_Data(BKIC_PROD_CODE);

         // Select is lazy: Count and the loop below each enumerate the dictionary, and they see
         // the same keys.
         IEnumerable<string> MyBKBM_Children = Data.Select(BKBM_Item => BKBM_Item.Value.BKBM_KEY);

         if (MyBKBM_Children.Count() < 1)
            return bkicList;

         foreach (string MyBKBM_Item in MyBKBM_Children)
         {
            // Keys are trimmed again before the lookup to match how Get_BKICMSTR_Data stored them.
            if (_ComponentMasterDictionary.ContainsKey(MyBKBM_Item.Trim()))
               bkicList.Add(_ComponentMasterDictionary[MyBKBM_Item.Trim()]);
            else
                Console.WriteLine(string.Format("{0}", MyBKBM_Item.Trim()));
         }

         return bkicList;
      }

      /// <summary>
      /// Arguments arrive as component first, then key, and are passed to Get_BKBMMSTR_Data as key
      /// first, then component. That lookup returns at most one entry, so the list holds at most
      /// the cached master item for BKIC_KEY itself, and only when a row links that key to the
      /// component.
      /// </summary>
      public static List<BKICMSTR_LineItem> Get_BKICMSTR_Data_By_SubComponent(string BKIC_COMP, string BKIC_KEY)
      {
         List<BKICMSTR_LineItem> bkicList = new List<BKICMSTR_LineItem>();
         Dictionary<string, BKBMMSTR_LineItem> Data = Get_BKBMMSTR_Data(BKIC_KEY, BKIC_COMP);

         IEnumerable<string> MyBKBM_Children = Data.Select(BKBM_Item => BKBM_Item.Value.BKBM_KEY);

         if (MyBKBM_Children.Count() < 1)
            return bkicList;

         foreach (string MyBKBM_Item in MyBKBM_Children)
         {
            if (_ComponentMasterDictionary.ContainsKey(MyBKBM_Item.Trim()))
               bkicList.Add(_ComponentMasterDictionary[MyBKBM_Item.Trim()]);
            else
                Console.WriteLine(string.Format("{0}", MyBKBM_Item.Trim()));
         }
         
         return bkicList;
      }

      /// <summary>
      /// Inserts one WOBOM row into the table named wobom, using settings from a newly created
      /// settings object with the database fixed to erp. Like the other inserts, it returns an
      /// empty string on success or "Error Message: ..." for any exception.
      /// </summary>
      public static string InsertIntoWOBOM(WOBOM_LineItem woboLineItem)
      {
         // A new settings object is created on every call, so the values come from its constructor
         // rather than the shared static instance.
         QuavivanInternalSettings connectionData = new QuavivanInternalSettings();
         string error_message = string.Empty;
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" + "erp" + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         try
         {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
               connection.Open();

               string query = string.Empty;
               // The table name is a literal passed through string.Format, so neither
               // BKBMTableName nor BKICTableName affects where this row lands.
               query = string.Format(@"INSERT INTO {0} (WOBOM_OPER, WOBOM_WOPRE, WOBOM_WOSUF, WOBOM_ASSY, WOBOM_LINE, WOBOM_COMPCODE, WOBOM_START, WOBOM_ASSYDESC, WOBOM_COMPDESC, WOBOM_QTYPER, WOBOM_SCRAPQTY, WOBOM_TOTQTY, WOBOM_ASSYQTY, WOBOM_QTYISSUED, WOBOM_ISSUED, WOBOM_UM, WOBOM_EMATCST, WOBOM_AMATCST, WOBOM_REFERENCE, WOBOM_OPTION, WOBOM_VEND, WOBOM_EXTRA, WOBOM_SEQ, WOBOM_REV, WOBOM_BINLOC) 
                  VALUES (@WOBOM_OPER, @WOBOM_WOPRE, @WOBOM_WOSUF, @WOBOM_ASSY, @WOBOM_LINE, @WOBOM_COMPCODE, @WOBOM_START, @WOBOM_ASSYDESC, @WOBOM_COMPDESC, @WOBOM_QTYPER, @WOBOM_SCRAPQTY, @WOBOM_TOTQTY, @WOBOM_ASSYQTY, @WOBOM_QTYISSUED, @WOBOM_ISSUED, @WOBOM_UM, @WOBOM_EMATCST, @WOBOM_AMATCST, @WOBOM_REFERENCE, @WOBOM_OPTION, @WOBOM_VEND, @WOBOM_EXTRA, @WOBOM_SEQ, @WOBOM_REV, @WOBOM_BINLOC)", "wobom");

               using (MySqlCommand command = new MySqlCommand(query, connection))
               {
                  command.Parameters.AddWithValue("@WOBOM_OPER", woboLineItem.WOBOM_OPER);
                  command.Parameters.AddWithValue("@WOBOM_WOPRE", woboLineItem.WOBOM_WOPRE);
                  command.Parameters.AddWithValue("@WOBOM_WOSUF", woboLineItem.WOBOM_WOSUF);
                  command.Parameters.AddWithValue("@WOBOM_ASSY", woboLineItem.WOBOM_ASSY);
                  command.Parameters.AddWithValue("@WOBOM_LINE", woboLineItem.WOBOM_LINE);
                  command.Parameters.AddWithValue("@WOBOM_COMPCODE", woboLineItem.WOBOM_COMPCODE);
                  command.Parameters.AddWithValue("@WOBOM_START", woboLineItem.WOBOM_START);
                  command.Parameters.AddWithValue("@WOBOM_ASSYDESC", woboLineItem.WOBOM_ASSYDESC);
                  command.Parameters.AddWithValue("@WOBOM_COMPDESC", woboLineItem.WOBOM_COMPDESC);

                  command.Parameters.AddWithValue("@WOBOM_QTYPER", woboLineItem.WOBOM_QTYPER);
                  command.Parameters.AddWithValue("@WOBOM_SCRAPQTY", woboLineItem.WOBOM_SCRAPQTY);
                  command.Parameters.AddWithValue("@WOBOM_TOTQTY", woboLineItem.WOBOM_TOTQTY);

                  command.Parameters.AddWithValue("@WOBOM_ASSYQTY", woboLineItem.WOBOM_ASSYQTY);
                  command.Parameters.AddWithValue("@WOBOM_QTYISSUED", woboLineItem.WOBOM_QTYISSUED);
                  command.Parameters.AddWithValue("@WOBOM_ISSUED", woboLineItem.WOBOM_ISSUED);
                  command.Parameters.AddWithValue("@WOBOM_UM", woboLineItem.WOBOM_UM);

                  command.Parameters.AddWithValue("@WOBOM_EMATCST", woboLineItem.WOBOM_EMATCST);
                  command.Parameters.AddWithValue("@WOBOM_AMATCST", woboLineItem.WOBOM_AMATCST);
                  command.Parameters.AddWithValue("@WOBOM_REFERENCE", woboLineItem.WOBOM_REFERENCE);
                  command.Parameters.AddWithValue("@WOBOM_OPTION", woboLineItem.WOBOM_OPTION);

                  command.Parameters.AddWithValue("@WOBOM_VEND", woboLineItem.WOBOM_VEND);
                  command.Parameters.AddWithValue("@WOBOM_EXTRA", woboLineItem.WOBOM_EXTRA);
                  command.Parameters.AddWithValue("@WOBOM_SEQ", woboLineItem.WOBOM_SEQ);
                  command.Parameters.AddWithValue("@WOBOM_REV", woboLineItem.WOBOM_REV);
                  command.Parameters.AddWithValue("@WOBOM_BINLOC", woboLineItem.WOBOM_BINLOC);

                  command.ExecuteNonQuery();
               }
            }
         }
         catch (Exception ex)
         {
            // Every failure, from Open through ExecuteNonQuery, becomes the returned message
            // instead of an exception.
            error_message = "Error Message: " + ex.Message;
         }

         return error_message;
      }

      /// <summary>
      /// Settings-free overload: it takes connection values from a new settings object and writes
      /// every column of the other overload except BKIC_CURRENT_REV. That column is left for the
      /// table to fill.
      /// </summary>
      public static string InsertIntoBKICMSTR(BKICMSTR_LineItem bkicmstr)
      {
         QuavivanInternalSettings connectionData = new QuavivanInternalSettings();
         string error_message = string.Empty;
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" + "erp" + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         try
         {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
               connection.Open();

               string query = string.Empty;
               // The column list and VALUES list must stay aligned with each other and with the
               // parameters below; BKIC_CURRENT_REV is absent from all three.
               query = string.Format(@"INSERT INTO {0} (BKIC_PROD_CODE, BKIC_PROD_DESC, BKIC_PROD_TYPE, BKIC_PROD_UM, BKIC_PROD_CAT, BKIC_PROD_TXBLE, BKIC_PROD_CLASS, BKIC_PROD_RLVL, BKIC_PROD_RAMT, BKIC_PROD_LSALE, BKIC_PROD_LORD, BKIC_PROD_LRCPT, BKIC_PROD_ADTR, BKIC_PROD_TO, BKIC_PROD_LSTC, BKIC_PROD_AVGC, BKIC_PROD_UOH, BKIC_PROD_UOSO, BKIC_PROD_TOTVL, BKIC_PROD_UOO, BKIC_PROD_USMTD, BKIC_PROD_GSMTD, BKIC_PROD_CMTD, BKIC_PROD_NSMTD, BKIC_PROD_NGMTD, BKIC_PROD_USYTD, BKIC_PROD_GSYTD, BKIC_PROD_CYTD, BKIC_PROD_NSYTD, BKIC_PROD_NGYTD, BKIC_PROD_USLYR, BKIC_PROD_GSLYR, BKIC_PROD_CLYR, BKIC_PROD_NSLYR, BKIC_PROD_NGLYR, BKIC_PROD_USVAR, BKIC_PROD_GSVAR, BKIC_PROD_CVAR, BKIC_PROD_NSVAR, BKIC_PROD_NGVAR, BKIC_PROD_GLA, BKIC_PROD_DPTA, BKIC_PROD_GLC, BKIC_PROD_DPTC, BKIC_PROD_GLS, BKIC_PROD_DPTS, BKIC_PROD_PRICE, BKIC_PROD_GLSNT, BKIC_PROD_DPTNT, BKIC_PROD_UBO, BKIC_PROD_PMAT, BKIC_PROD_MANUF, BKIC_PROD_NOTE, BKIC_PROD_AVLAB, BKIC_PROD_AVSET, BKIC_PROD_AVOP, BKIC_PROD_AVMAT, BKIC_PROD_AVFO, BKIC_PROD_AVVO, BKIC_PROD_EXTRA, BKIC_PROD_TAXIN, BKIC_PROD_ISUPC, BKIC_IS_DCODE, BKIC_PROD_LONGP) 
                  VALUES (@BKIC_PROD_CODE, @BKIC_PROD_DESC, @BKIC_PROD_TYPE, @BKIC_PROD_UM, @BKIC_PROD_CAT, @BKIC_PROD_TXBLE, @BKIC_PROD_CLASS, @BKIC_PROD_RLVL, @BKIC_PROD_RAMT, @BKIC_PROD_LSALE, @BKIC_PROD_LORD, @BKIC_PROD_LRCPT, @BKIC_PROD_ADTR, @BKIC_PROD_TO, @BKIC_PROD_LSTC, @BKIC_PROD_AVGC, @BKIC_PROD_UOH, @BKIC_PROD_UOSO, @BKIC_PROD_TOTVL, @BKIC_PROD_UOO, @BKIC_PROD_USMTD, @BKIC_PROD_GSMTD, @BKIC_PROD_CMTD, @BKIC_PROD_NSMTD, @BKIC_PROD_NGMTD, @BKIC_PROD_USYTD, @BKIC_PROD_GSYTD, @BKIC_PROD_CYTD, @BKIC_PROD_NSYTD, @BKIC_PROD_NGYTD, @BKIC_PROD_USLYR, @BKIC_PROD_GSLYR, @BKIC_PROD_CLYR, @BKIC_PROD_NSLYR, @BKIC_PROD_NGLYR, @BKIC_PROD_USVAR, @BKIC_PROD_GSVAR, @BKIC_PROD_CVAR, @BKIC_PROD_NSVAR, @BKIC_PROD_NGVAR, @BKIC_PROD_GLA, @BKIC_PROD_DPTA, @BKIC_PROD_GLC, @BKIC_PROD_DPTC, @BKIC_PROD_GLS, @BKIC_PROD_DPTS, @BKIC_PROD_PRICE, @BKIC_PROD_GLSNT, @BKIC_PROD_DPTNT, @BKIC_PROD_UBO, @BKIC_PROD_PMAT, @BKIC_PROD_MANUF, @BKIC_PROD_NOTE, @BKIC_PROD_AVLAB, @BKIC_PROD_AVSET, @BKIC_PROD_AVOP, @BKIC_PROD_AVMAT, @BKIC_PROD_AVFO, @BKIC_PROD_AVVO, @BKIC_PROD_EXTRA, @BKIC_PROD_TAXIN, @BKIC_PROD_ISUPC, @BKIC_IS_DCODE, @BKIC_PROD_LONGP)", BKICTableName);

               using (MySqlCommand command = new MySqlCommand(query, connection))
               {
                  command.Parameters.AddWithValue("@BKIC_PROD_CODE", bkicmstr.BKIC_PROD_CODE);
                  command.Parameters.AddWithValue("@BKIC_PROD_DESC", bkicmstr.BKIC_PROD_DESC);
                  command.Parameters.AddWithValue("@BKIC_PROD_TYPE", bkicmstr.BKIC_PROD_TYPE);
                  command.Parameters.AddWithValue("@BKIC_PROD_UM", bkicmstr.BKIC_PROD_UM);
                  command.Parameters.AddWithValue("@BKIC_PROD_CAT", bkicmstr.BKIC_PROD_CAT);
                  command.Parameters.AddWithValue("@BKIC_PROD_TXBLE", bkicmstr.BKIC_PROD_TXBLE);
                  command.Parameters.AddWithValue("@BKIC_PROD_CLASS", bkicmstr.BKIC_PROD_CLASS);
                  command.Parameters.AddWithValue("@BKIC_PROD_RLVL", bkicmstr.BKIC_PROD_RLVL);
                  command.Parameters.AddWithValue("@BKIC_PROD_RAMT", bkicmstr.BKIC_PROD_RAMT);
                  command.Parameters.AddWithValue("@BKIC_PROD_LSALE", bkicmstr.BKIC_PROD_LSALE);
                  command.Parameters.AddWithValue("@BKIC_PROD_LORD", bkicmstr.BKIC_PROD_LORD);
                  command.Parameters.AddWithValue("@BKIC_PROD_LRCPT", bkicmstr.BKIC_PROD_LRCPT);
                  command.Parameters.AddWithValue("@BKIC_PROD_ADTR", bkicmstr.BKIC_PROD_ADTR);
                  command.Parameters.AddWithValue("@BKIC_PROD_TO", bkicmstr.BKIC_PROD_TO);
                  command.Parameters.AddWithValue("@BKIC_PROD_LSTC", bkicmstr.BKIC_PROD_LSTC);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVGC", bkicmstr.BKIC_PROD_AVGC);
                  command.Parameters.AddWithValue("@BKIC_PROD_UOH", bkicmstr.BKIC_PROD_UOH);
                  command.Parameters.AddWithValue("@BKIC_PROD_UOSO", bkicmstr.BKIC_PROD_UOSO);
                  command.Parameters.AddWithValue("@BKIC_PROD_TOTVL", bkicmstr.BKIC_PROD_TOTVL);
                  command.Parameters.AddWithValue("@BKIC_PROD_UOO", bkicmstr.BKIC_PROD_UOO);
                  command.Parameters.AddWithValue("@BKIC_PROD_USMTD", bkicmstr.BKIC_PROD_USMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_GSMTD", bkicmstr.BKIC_PROD_GSMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_CMTD", bkicmstr.BKIC_PROD_CMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_NSMTD", bkicmstr.BKIC_PROD_NSMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_NGMTD", bkicmstr.BKIC_PROD_NGMTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_USYTD", bkicmstr.BKIC_PROD_USYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_GSYTD", bkicmstr.BKIC_PROD_GSYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_CYTD", bkicmstr.BKIC_PROD_CYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_NSYTD", bkicmstr.BKIC_PROD_NSYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_NGYTD", bkicmstr.BKIC_PROD_NGYTD);
                  command.Parameters.AddWithValue("@BKIC_PROD_USLYR", bkicmstr.BKIC_PROD_USLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_GSLYR", bkicmstr.BKIC_PROD_GSLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_CLYR", bkicmstr.BKIC_PROD_CLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_NSLYR", bkicmstr.BKIC_PROD_NSLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_NGLYR", bkicmstr.BKIC_PROD_NGLYR);
                  command.Parameters.AddWithValue("@BKIC_PROD_USVAR", bkicmstr.BKIC_PROD_USVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_GSVAR", bkicmstr.BKIC_PROD_GSVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_CVAR", bkicmstr.BKIC_PROD_CVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_NSVAR", bkicmstr.BKIC_PROD_NSVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_NGVAR", bkicmstr.BKIC_PROD_NGVAR);
                  command.Parameters.AddWithValue("@BKIC_PROD_GLA", bkicmstr.BKIC_PROD_GLA);
                  command.Parameters.AddWithValue("@BKIC_PROD_DPTA", bkicmstr.BKIC_PROD_DPTA);
                  command.Parameters.AddWithValue("@BKIC_PROD_GLC", bkicmstr.BKIC_PROD_GLC);
                  command.Parameters.AddWithValue("@BKIC_PROD_DPTC", bkicmstr.BKIC_PROD_DPTC);
                  command.Parameters.AddWithValue("@BKIC_PROD_GLS", bkicmstr.BKIC_PROD_GLS);
                  command.Parameters.AddWithValue("@BKIC_PROD_DPTS", bkicmstr.BKIC_PROD_DPTS);
                  command.Parameters.AddWithValue("@BKIC_PROD_PRICE", bkicmstr.BKIC_PROD_PRICE);
                  command.Parameters.AddWithValue("@BKIC_PROD_GLSNT", bkicmstr.BKIC_PROD_GLSNT);
                  command.Parameters.AddWithValue("@BKIC_PROD_DPTNT", bkicmstr.BKIC_PROD_DPTNT);
                  command.Parameters.AddWithValue("@BKIC_PROD_UBO", bkicmstr.BKIC_PROD_UBO);
                  command.Parameters.AddWithValue("@BKIC_PROD_PMAT", bkicmstr.BKIC_PROD_PMAT);
                  command.Parameters.AddWithValue("@BKIC_PROD_MANUF", bkicmstr.BKIC_PROD_MANUF);
                  command.Parameters.AddWithValue("@BKIC_PROD_NOTE", bkicmstr.BKIC_PROD_NOTE);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVLAB", bkicmstr.BKIC_PROD_AVLAB);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVSET", bkicmstr.BKIC_PROD_AVSET);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVOP", bkicmstr.BKIC_PROD_AVOP);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVMAT", bkicmstr.BKIC_PROD_AVMAT);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVFO", bkicmstr.BKIC_PROD_AVFO);
                  command.Parameters.AddWithValue("@BKIC_PROD_AVVO", bkicmstr.BKIC_PROD_AVVO);
                  command.Parameters.AddWithValue("@BKIC_PROD_EXTRA", bkicmstr.BKIC_PROD_EXTRA);
                  command.Parameters.AddWithValue("@BKIC_PROD_TAXIN", bkicmstr.BKIC_PROD_TAXIN);
                  command.Parameters.AddWithValue("@BKIC_PROD_ISUPC", bkicmstr.BKIC_PROD_ISUPC);
                  command.Parameters.AddWithValue("@BKIC_IS_DCODE", bkicmstr.BKIC_IS_DCODE);
                  command.Parameters.AddWithValue("@BKIC_PROD_LONGP", bkicmstr.BKIC_PROD_LONGP);

                  command.ExecuteNonQuery();
               }
            }
         }
         catch (Exception ex)
         {
            // Errors come back as text in the same format as the other inserts.
            error_message = "Error Message: " + ex.Message;
         }

         return error_message;
      }

      /// <summary>
      /// Settings-free overload: it uses a new settings object and leaves PD_REV and BOM_REV out of
      /// the insert, so the table fills them.
      /// </summary>
      public static string InsertIntoBKBMMSTR(BKBMMSTR_LineItem bkbmmstr)
      {
         QuavivanInternalSettings connectionData = new QuavivanInternalSettings();
         string error_message = string.Empty;
         connectionString = "SERVER=" + connectionData.ServerIP + ";" + "DATABASE=" + "erp" + ";" + "UID=" + connectionData.UserID + ";" + "PASSWORD=" + connectionData.Password + ";";

         try
         {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
               connection.Open();

               string query = string.Empty;
               // The same column list as the two-argument overload minus PD_REV and BOM_REV; the
               // VALUES list and parameters must stay in step with it.
               query = string.Format(@"INSERT INTO {0} (BKBM_KEY, BKBM_PARENT, BKBM_PROD_LINE, BKBM_COMPONENT, BKBM_QTY_REQD, BKBM_REFERENCE, BKBM_PROD_TYPE, BKBM_PROD_SCRAP, BKBM_PROD_OP, BKBM_PROD_OPYN1, BKBM_PROD_OPYN2, BKBM_PROD_OPYN3, BKBM_PROD_OPYN4, BKBM_PROD_OPYN5, BKBM_PROD_OPYN6, BKBM_PROD_PRICE, BKBM_PROD_RTNUM, BKBM_PROD_DUPOP, BKBM_PROD_OPDSC, BKBM_PROD_VEND, BKBM_DATE1, BKBM_DATE2, BKBM_EXTRA, BKBM_REV) 
                  VALUES (@BKBM_KEY, @BKBM_PARENT, @BKBM_PROD_LINE, @BKBM_COMPONENT, @BKBM_QTY_REQD, @BKBM_REFERENCE, @BKBM_PROD_TYPE, @BKBM_PROD_SCRAP, @BKBM_PROD_OP, @BKBM_PROD_OPYN1, @BKBM_PROD_OPYN2, @BKBM_PROD_OPYN3, @BKBM_PROD_OPYN4, @BKBM_PROD_OPYN5, @BKBM_PROD_OPYN6, @BKBM_PROD_PRICE, @BKBM_PROD_RTNUM, @BKBM_PROD_DUPOP, @BKBM_PROD_OPDSC, @BKBM_PROD_VEND, @BKBM_DATE1, @BKBM_DATE2, @BKBM_EXTRA, @BKBM_REV)", BKBMTableName);

               using (MySqlCommand command = new MySqlCommand(query, connection))
               {
                  command.Parameters.AddWithValue("@BKBM_KEY", bkbmmstr.BKBM_KEY);
                  command.Parameters.AddWithValue("@BKBM_PARENT", bkbmmstr.BKBM_PARENT);
                  command.Parameters.AddWithValue("@BKBM_PROD_LINE", bkbmmstr.BKBM_PROD_LINE);
                  command.Parameters.AddWithValue("@BKBM_COMPONENT", bkbmmstr.BKBM_COMPONENT);
                  command.Parameters.AddWithValue("@BKBM_QTY_REQD", bkbmmstr.BKBM_QTY_REQD);
                  command.Parameters.AddWithValue("@BKBM_REFERENCE", bkbmmstr.BKBM_REFERENCE);
                  command.Parameters.AddWithValue("@BKBM_PROD_TYPE", bkbmmstr.BKBM_PROD_TYPE);

                  command.Parameters.AddWithValue("@BKBM_PROD_SCRAP", bkbmmstr.BKBM_PROD_SCRAP);
                  command.Parameters.AddWithValue("@BKBM_PROD_OP", bkbmmstr.BKBM_PROD_OP);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN1", bkbmmstr.BKBM_PROD_OPYN1);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN2", bkbmmstr.BKBM_PROD_OPYN2);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN3", bkbmmstr.BKBM_PROD_OPYN3);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN4", bkbmmstr.BKBM_PROD_OPYN4);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN5", bkbmmstr.BKBM_PROD_OPYN5);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPYN6", bkbmmstr.BKBM_PROD_OPYN6);
                  command.Parameters.AddWithValue("@BKBM_PROD_PRICE", bkbmmstr.BKBM_PROD_PRICE);
                  command.Parameters.AddWithValue("@BKBM_PROD_RTNUM", bkbmmstr.BKBM_PROD_RTNUM);
                  command.Parameters.AddWithValue("@BKBM_PROD_DUPOP", bkbmmstr.BKBM_PROD_DUPOP);
                  command.Parameters.AddWithValue("@BKBM_PROD_OPDSC", bkbmmstr.BKBM_PROD_OPDSC);
                  command.Parameters.AddWithValue("@BKBM_PROD_VEND", bkbmmstr.BKBM_PROD_VEND);
                  command.Parameters.AddWithValue("@BKBM_DATE1", bkbmmstr.BKBM_DATE1);
                  command.Parameters.AddWithValue("@BKBM_DATE2", bkbmmstr.BKBM_DATE2);
                  command.Parameters.AddWithValue("@BKBM_EXTRA", bkbmmstr.BKBM_EXTRA);
                  command.Parameters.AddWithValue("@BKBM_REV", bkbmmstr.BKBM_REV);

                  command.ExecuteNonQuery();
               }
            }
            // Outside the using block, connection names the static field, not the local one the
            // using block already disposed. This call therefore closes and disposes whatever
            // shared connection another method last stored, and clears its pool.
            CloseConnection(connection);
         }
         catch (Exception ex)
         {
            error_message = "Error Message: " + ex.Message;
            // Here too connection names the static field. If the static field holds null at this
            // point, CloseConnection throws a NullReferenceException, which this catch does not
            // handle.
            CloseConnection(connection);
         }

         // An empty string means the insert ran without an exception.
         return error_message;
      }
    }
}
