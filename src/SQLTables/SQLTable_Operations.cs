using System;
using System.Data.SqlClient;
using PurchaseManager.Utilities;

namespace SQLTables
{
    /// <summary>
    /// Operations on whole groups of table rows, over the data layer's connection.
    /// </summary>
    public static class SQLTable_Operations
    {
        /// <summary>
        /// Deletes every row of a freight quote's child table (details, ship data, design tabs,
        /// components) whose Key is the given FRNumber. Returns false after logging any error.
        /// </summary>
        internal static bool DeleteFreightQuotesData(string tableName, string FRNumber)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(GALMELIN_Operations._SQL_Connection_String))
                {
                    connection.Open();

                    string query = string.Format("DELETE FROM [dbo].[{0}] WHERE [Key] = @Key;", tableName.Replace("]", "]]"));

                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@Key", FRNumber);
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"DeleteFreightQuotesData Error:\n\n{ex.Message}");
            }

            return false;
        }
    }
}
