/*
 * Reads rows from SQL Server tables into the program's data objects: queued emails with their
 * attachments, an email id check, a stored encrypted password, notification settings, version
 * rows, announcements, list types and promotion codes. Each querying method creates a new
 * connection from _SQL_Connection_String, stores it in the shared static sqlConnection field, and
 * runs its query only after OpenSQLConnection returns true. Table names are spliced into the SQL
 * text, while email ids and search terms are passed as parameters. GetEmailComposerData calls
 * GetAttachmentsFromTable once per email row, so the inner call replaces the shared field while
 * the outer reader is still open. Errors are caught and reported on the console, and the method
 * then returns null, false, an empty string or a partly filled result.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using PlayDesignerData;
using SQLTables;
using System.Linq;
using System.Text;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        /// <summary>
        /// Builds a map from EmailID to a fully loaded email, including its attachments read from
        /// attachmentsTable. Duplicate EmailIDs keep the first row read. The whole result becomes
        /// null if any attachment lookup returns null or any row fails to convert, so callers get
        /// either every email or nothing. If the connection does not open, the result is an empty
        /// map rather than null.
        /// </summary>
        public static Dictionary<string, EmailComposerData> GetEmailComposerData(string tablename, string attachmentsTable)
        {
            var list = new Dictionary<string, EmailComposerData>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    // The using statement captures the connection object held at this moment. The
                    // nested GetAttachmentsFromTable calls later assign new connections to the
                    // same static field, but the object disposed at the end of this block is still
                    // the one opened here.
                    using (sqlConnection)
                    {
                        using (var command = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]", sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Columns are read by name, so a missing column throws and
                                        // sends control to the catch. A NULL in a text column
                                        // becomes an empty string, because DBNull converts to
                                        // empty text. An ID that is not a valid integer also
                                        // throws in Convert.ToInt32.
                                        var emailData = new EmailComposerData
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            EmailID = reader["EmailID"].ToString().Trim(),
                                            Username = reader["Username"].ToString().Trim(),
                                            AppName = reader["AppName"].ToString().Trim(),
                                            ToData = reader["ToData"].ToString().Trim(),
                                            CCData = reader["CCData"].ToString().Trim(),
                                            BCCData = reader["BCCData"].ToString().Trim(),
                                            Subject = reader["Subject"].ToString().Trim(),
                                            Message = reader["Message"].ToString().Trim(),
                                            CueTimestamp = reader["CueTimestamp"].ToString().Trim(),
                                            SMTPTimestamp = reader["SMTPTimestamp"].ToString().Trim()
                                        };
                                        // The attachment query runs on a separate connection
                                        // created inside GetAttachmentsFromTable, which lets this
                                        // reader stay open while it runs. This means one extra
                                        // connection is opened per email row, including rows that
                                        // are later dropped as duplicates.
                                        emailData.Attachments = GetAttachmentsFromTable(attachmentsTable, emailData.EmailID);
                                        // An email with no attachments gets an empty list, not
                                        // null, so it is kept. Null comes only from the catch in
                                        // GetAttachmentsFromTable, and in that case the whole
                                        // email map is discarded.
                                        if (emailData.Attachments == null)
                                        {
                                            return null;
                                        }
                                        // Only the first row for a given EmailID is stored; later
                                        // rows with the same id are skipped without error.
                                        if (!list.ContainsKey(emailData.EmailID)) list.Add(emailData.EmailID, emailData);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure in the loop lands here, including a bad ID value or a missing
                // column. The rows already collected are not returned.
                Console.WriteLine($"Error in function GetEmailComposerData");
                return null;
            }
            return list;
        }

        /// <summary>
        /// Returns true only when the query succeeds and finds no row whose EmailID equals the
        /// given id. A connection that fails to open, or any error, yields false, so the id is
        /// treated as taken whenever the check cannot be completed.
        /// </summary>
        public static bool EmailIDUnique(string tablename, string emailid)
        {
            // The dictionary is filled only so its count can be tested afterwards. One matching
            // row is enough to make the result false.
            var list = new Dictionary<string, EmailComposerData>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (var command = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [EmailID]=@emailid", sqlConnection))
                        {
                            // A null id is searched as an empty string, so it reports unique only
                            // if no stored row has an empty EmailID.
                            command.Parameters.AddWithValue("@emailid", emailid ?? string.Empty);
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Only ID and EmailID are converted. A row whose ID is not
                                        // an integer throws here, which leads to the catch and a
                                        // false result.
                                        var emailData = new EmailComposerData
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            EmailID = reader["EmailID"].ToString().Trim()
                                        };
                                        if (!list.ContainsKey(emailData.EmailID)) list.Add(emailData.EmailID, emailData);
                                    }
                                }
                            }
                        }
                    }
                }
                else return false;
            }
            catch
            {
                // After an exception the id is reported as not unique.
                Console.WriteLine($"Error in function EmailIDUnique");
                return false;
            }
            // Worked example: for id "A1", zero matching rows gives true, while one or more rows
            // with EmailID "A1" give false.
            if (list.Count == 0) return true;
            else return false;
        }

        /// <summary>
        /// Returns every attachment row whose EmailID equals the given id, in the order the server
        /// returns them. No matches, or a connection that fails to open, gives an empty list. Null
        /// is returned only when an exception is caught, and GetEmailComposerData relies on that to
        /// tell failure apart from "no attachments".
        /// </summary>
        public static List<AttachmentData> GetAttachmentsFromTable(string tablename, string emailid)
        {
            var attachments = new List<AttachmentData>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // The connection is stored in the shared static field, which replaces whatever
                // connection a caller had placed there, such as the outer one in
                // GetEmailComposerData.
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (var command = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] where [EmailID]=@emailid", sqlConnection))
                        {
                            command.Parameters.AddWithValue("@emailid", emailid ?? string.Empty);
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // For a NULL ByteArray column, the cast gives null and DBNull
                                    // converts to empty text, so the attachment ends up with a
                                    // zero-length byte array rather than null.
                                    while (reader.Read())
                                    {
                                        // A binary ByteArray value is used as stored. A text value
                                        // is rebuilt using the system's default code page, so its
                                        // bytes depend on the machine's locale settings.
                                        var attachment = new AttachmentData
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            EmailID = reader["EmailID"].ToString().Trim(),
                                            Username = reader["Username"].ToString().Trim(),
                                            AppName = reader["AppName"].ToString().Trim(),
                                            Subject = reader["Subject"].ToString().Trim(),
                                            CueTimestamp = reader["CueTimestamp"].ToString().Trim(),
                                            SMTPTimestamp = reader["SMTPTimestamp"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            FullPath = reader["FullPath"].ToString().Trim(),
                                            ByteArray = reader["ByteArray"] as byte[] ?? Encoding.Default.GetBytes(reader["ByteArray"].ToString().Trim()),
                                        };
                                        // If FileSize is empty or not a number, TryParse fails and
                                        // leaves size at 0, so the attachment is still added, with
                                        // a size of zero. For example, "1024" gives 1024.0 and ""
                                        // gives 0.
                                        double.TryParse(reader["FileSize"].ToString().Trim(), out double size);
                                        attachment.FileSize = size;
                                        attachments.Add(attachment);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine($"Error in function GetAttachmentsFromTable");
                return null;
            }
            // An empty list here means either that no rows matched or that the connection never
            // opened. Callers cannot tell these two cases apart.
            return attachments;
        }

        /// <summary>
        /// Looks up one row by ID and recovers a plain password from it in two decryption steps.
        /// Any other outcome returns an empty string, including no row, more than one row, a failed
        /// open, or an exception.
        /// </summary>
        internal static string GetPasswordFromVault(string tableName, int ID)
        {
            // The config is created before the query because its Salt value is the key used to
            // decrypt the row's stored key.
            var palyDesignerConfig = new PlayDesignerConfig();

            var passwordData = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // ID is an int, so the quoted literal holds only its decimal digits and
                        // sign. The server then compares that text against the ID column.
                        var sqlString = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}] WHERE [ID]='{ID}'";

                        using (var command = new SqlCommand(sqlString, sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // Each matching row adds two entries. The count check below
                                    // therefore accepts exactly one matching row: zero rows give 0
                                    // entries and two rows give 4.
                                    while (reader.Read())
                                    {
                                        var encryptedpassword = reader["EncryptedPassword"].ToString().Trim();
                                        var encryptedkey = reader["EncryptedKey"].ToString().Trim();
                                        passwordData.Add(encryptedpassword);
                                        passwordData.Add(encryptedkey);
                                    }
                                }
                            }
                        }
                    }
                }

                // With passwordData holding [encrypted password, encrypted key], index 0 is the
                // password and index 1 is the key. This ordering depends on the two Add calls in
                // the read loop staying in their current order.
                if (passwordData.Count == 2)
                {
                    var epwd = passwordData[0];             // Encrypted password
                    var ecyp = passwordData[1];             // Encryption Key

                    // The decrypted key is the secret for the next step, so the two Decrypt calls
                    // must run in this order. Swapping them would use the wrong key for each
                    // value.
                    var salt = Security.Decrypt(ecyp, palyDesignerConfig.Salt);
                    var password = Security.Decrypt(epwd, salt);

                    return password;
                }

            }
            catch
            {
                Console.WriteLine($"Error in function GetPasswordFromVault");
            }
            // Every path that does not return a password ends here with an empty string, so
            // callers should treat an empty result as a failed lookup.
            return string.Empty;
        }

        /// <summary>
        /// Loads notification flags and names into one settings object. Each row overwrites every
        /// field, so with several rows the last one read wins. With no rows, or if the connection
        /// does not open, the caller gets a default-constructed object. Null is returned only after
        /// an exception.
        /// </summary>
        public static NotificationSettings GetNotificationSettings(string tablename)
        {
            // Created before the query so that an empty table still returns an object instead of
            // null.
            var notificationsettings = new NotificationSettings();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (var command = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]", sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        notificationsettings.DateModified = reader["DateModified"].ToString().Trim();
                                        notificationsettings.ModifiedBy = reader["ModifiedBy"].ToString().Trim();
                                        // A flag is on only when the column text, after trimming,
                                        // is exactly "1". Any other text, including empty text
                                        // from NULL, turns it off.
                                        notificationsettings.DEV_Notification = reader["DEVNotification"].ToString().Trim() == "1";
                                        notificationsettings.OF_Notification = reader["OFNotification"].ToString().Trim() == "1";
                                        notificationsettings.DR_Notification = reader["DRNotification"].ToString().Trim() == "1";
                                        notificationsettings.OP_Notification = reader["OPNotification"].ToString().Trim() == "1";
                                        notificationsettings.ENG_Notification = reader["ENGNotification"].ToString().Trim() == "1";
                                        notificationsettings.PNG_Notification = reader["PNGNotification"].ToString().Trim() == "1";
                                        notificationsettings.ACT_Notification = reader["ACTNotification"].ToString().Trim() == "1";
                                        notificationsettings.SHP_Notification = reader["SHPNotification"].ToString().Trim() == "1";
                                        notificationsettings.FR_Notification = reader["FRNotification"].ToString().Trim() == "1";
                                        notificationsettings.CJ_Notification = reader["CJNotification"].ToString().Trim() == "1";
                                        // Name and email columns are copied as trimmed text. A
                                        // NULL column becomes an empty string, not null.
                                        notificationsettings.DEVName = reader["DEVName"].ToString().Trim();
                                        notificationsettings.DEVEmail = reader["DEVEmail"].ToString().Trim();
                                        notificationsettings.OFName = reader["OFName"].ToString().Trim();
                                        notificationsettings.OFEmail = reader["OFEmail"].ToString().Trim();
                                        notificationsettings.DRName = reader["DRName"].ToString().Trim();
                                        notificationsettings.DREmail = reader["DREmail"].ToString().Trim();
                                        notificationsettings.OP1Name = reader["OP1Name"].ToString().Trim();
                                        notificationsettings.OP1Email = reader["OP1Email"].ToString().Trim();
                                        notificationsettings.OP2Name = reader["OP2Name"].ToString().Trim();
                                        notificationsettings.OP2Email = reader["OP2Email"].ToString().Trim();
                                        notificationsettings.OP3Name = reader["OP3Name"].ToString().Trim();
                                        notificationsettings.OP3Email = reader["OP3Email"].ToString().Trim();
                                        notificationsettings.ENG1Name = reader["ENG1Name"].ToString().Trim();
                                        notificationsettings.ENG1Email = reader["ENG1Email"].ToString().Trim();
                                        notificationsettings.ENG2Name = reader["ENG2Name"].ToString().Trim();
                                        notificationsettings.ENG2Email = reader["ENG2Email"].ToString().Trim();
                                        notificationsettings.PNGName = reader["PNGName"].ToString().Trim();
                                        notificationsettings.PNGEmail = reader["PNGEmail"].ToString().Trim();
                                        notificationsettings.ACTName = reader["ACTName"].ToString().Trim();
                                        notificationsettings.ACTEmail = reader["ACTEmail"].ToString().Trim();
                                        notificationsettings.SHP1Name = reader["SHP1Name"].ToString().Trim();
                                        notificationsettings.SHP1Email = reader["SHP1Email"].ToString().Trim();
                                        notificationsettings.SHP2Name = reader["SHP2Name"].ToString().Trim();
                                        notificationsettings.SHP2Email = reader["SHP2Email"].ToString().Trim();
                                        notificationsettings.FRName = reader["FRName"].ToString().Trim();
                                        notificationsettings.FREmail = reader["FREmail"].ToString().Trim();
                                        notificationsettings.CJName1 = reader["CJName1"].ToString().Trim();
                                        notificationsettings.CJEmail1 = reader["CJEmail1"].ToString().Trim();
                                        notificationsettings.CJName2 = reader["CJName2"].ToString().Trim();
                                        notificationsettings.CJEmail2 = reader["CJEmail2"].ToString().Trim();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // A failure partway through discards the values already copied and returns null.
                Console.WriteLine($"Error in function GetNotificationSettings");
                return null;
            }
            return notificationsettings;
        }

        /// <summary>
        /// Reads every version row into a map keyed by User, then returns the row for usertype, or
        /// null if there is none. The lookup uses the dictionary's default comparer, so it is
        /// case-sensitive. When a User appears more than once, the first row read is kept.
        /// </summary>
        internal static ApplicationDBVersion GetApplicationDBVersion(string tableName, string usertype)
        {
            // Rows from the whole table are collected first and filtered afterwards, so the query
            // itself does not depend on usertype.
            var categories = new Dictionary<string, ApplicationDBVersion>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {

                    using (sqlConnection)
                    {
                        var sqlString = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                        using (var command = new SqlCommand(sqlString, sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var category = new ApplicationDBVersion
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            User = reader["User"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Application_Version = reader["Application_Version"].ToString().Trim(),
                                            Alpha = reader["Alpha"].ToString().Trim(),
                                            Application_Updated = reader["Application_Updated"].ToString().Trim(),
                                            Previous_Filename = reader["Previous_Filename"].ToString().Trim(),
                                            Application_Filename = reader["Application_Filename"].ToString().Trim(),
                                            Application_Update_Size = reader["Application_Update_Size"].ToString().Trim(),
                                        };
                                        // Later rows with the same User are ignored, so row order
                                        // from the server decides which duplicate is kept.
                                        if (!categories.ContainsKey(category.User))
                                        {
                                            categories.Add(category.User, category);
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
                // This catch does not return, so any rows read before the error are still searched
                // below. A failure can therefore yield either a match or null.
                Console.WriteLine($"Error in function GetApplicationDBVersion");
            }

            // The usertype lookup sits outside the try, so a null usertype makes ContainsKey throw
            // to the caller instead of being caught.
            return categories.ContainsKey(usertype) ? categories[usertype] : null;
        }

        /// <summary>
        /// Works like GetApplicationDBVersion but fills PMVersion objects. It keys rows by User,
        /// keeps the first row per User, and returns the one matching usertype or null.
        /// </summary>
        internal static PMVersion GetPMVersions(string tableName, string usertype)
        {
            var categories = new Dictionary<string, PMVersion>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {

                    using (sqlConnection)
                    {
                        var sqlString = $"SELECT * FROM [{_DBDC}].[dbo].[{tableName}]";

                        using (var command = new SqlCommand(sqlString, sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var category = new PMVersion
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            User = reader["User"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Application_Version = reader["Application_Version"].ToString().Trim(),
                                            Alpha = reader["Alpha"].ToString().Trim(),
                                            Application_Updated = reader["Application_Updated"].ToString().Trim(),
                                            Previous_Filename = reader["Previous_Filename"].ToString().Trim(),
                                            Application_Filename = reader["Application_Filename"].ToString().Trim(),
                                            Application_Update_Size = reader["Application_Update_Size"].ToString().Trim(),
                                        };
                                        // Duplicate User values keep the earliest row read. For
                                        // example, two rows for "Admin" return the first row's
                                        // version fields.
                                        if (!categories.ContainsKey(category.User))
                                        {
                                            categories.Add(category.User, category);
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
                Console.WriteLine($"Error in function GetPMVersions");
                // Unlike GetApplicationDBVersion, an exception here discards any partial results
                // and returns null.
                return null;
            }
            return categories.ContainsKey(usertype) ? categories[usertype] : null;
        }

        /// <summary>
        /// Returns announcements in ascending SortOrder as sorted by the server. Each row gets a
        /// formatted date, a cleaned title and deserialized content. A connection that fails to
        /// open gives an empty list, and any exception gives null.
        /// </summary>
        internal static List<AnnouncementData> GetAnnouncementDataFromDatabase(string tablename)
        {
            List<AnnouncementData> announcementdatalist = new List<AnnouncementData>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The ORDER BY is what sets the list order. The loop only appends rows, so
                        // removing the clause would leave the order unspecified.
                        using (var command = new SqlCommand($"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] ORDER BY [SortOrder]", sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {

                                        var data = new AnnouncementData();
                                        data.AnnouncementID = reader["AnnouncementID"].ToString().Trim();
                                        // A SortOrder that is not an integer throws, and the whole
                                        // list is dropped via the catch.
                                        data.SortOrder = Convert.ToInt32(reader["SortOrder"].ToString().Trim());
                                        // The parsed value is cut to its date part and written
                                        // with the current culture's short date pattern, so the
                                        // stored text differs between machines with different
                                        // regional settings.
                                        data.Date = StringUtilities.ConvertStringToDateTime(reader["Date"].ToString().Trim()).Date.ToShortDateString();
                                        // Backticks in the title are replaced with apostrophes
                                        // through SafeReplace before the text is stored.
                                        data.Title = StringUtilities.SafeReplace(reader["Title"].ToString().Trim(), "`", "'", true);
                                        // Unlike the title, the content is not trimmed before the
                                        // backtick replacement and deserialization by
                                        // DeSerializeFD.
                                        data.ContentFD = data.DeSerializeFD(StringUtilities.SafeReplace(reader["Content"].ToString(), "`", "'", true));
                                        announcementdatalist.Add(data);
                                    }
                                }
                            }
                        }
                    }
                }
                // This runs after the using block has disposed the connection, so the logged state
                // reflects the connection after cleanup, or after a failed open.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                                Console.WriteLine($"GetAnnouncementDataFromDatabase > Connection Closed");
                            else if (sqlConnection.State == System.Data.ConnectionState.Open)
                                Console.WriteLine($"GetAnnouncementDataFromDatabase > Connection Open");
            }
            catch
            {
                Console.WriteLine($"Error in function GetAnnouncementDataFromDatabase");
                return null;
            }
            return announcementdatalist;
        }

        /// <summary>
        /// Finds the position of the entry whose Type matches criteria, ignoring letter case, for
        /// use as a selected index. For users of class QUAVIVAN every entry is counted. For other
        /// users, entries whose Type is exactly "Not Specified" are skipped and not counted.
        /// Example: for types [Not Specified, A, B] and criteria "b", QUAVIVAN gets 2 and other
        /// users get 1. No match, or an exception such as a null user or criteria, gives -1.
        /// </summary>
        private static int GetListTypeSelectedIndexFromValue(PlayDesignerUser user, List<ListType> listTypes, string criteria)
        {
            try
            {
                // Users of class QUAVIVAN see every entry, so the index counts all list types.
                if (user.UserClass.ToUpper() == "QUAVIVAN")
                {
                    // The counter rises once per entry examined, so the returned value is that
                    // entry's zero-based position in listTypes.
                    var counter = 0;
                    foreach (var listType in listTypes)
                    {
                        if (listType.Type.ToUpper() == criteria.ToUpper())
                            return counter;
                        counter++;
                    }
                }
                else
                {
                    var counter = 0;
                    foreach (var listType in listTypes)
                    {
                        // The skip uses an exact, case-sensitive comparison, while the criteria
                        // match below ignores case. An entry spelled "not specified" is therefore
                        // counted and can still match.
                        if (listType.Type == "Not Specified")
                            continue;
                        // The counter is incremented only after a non-matching, non-skipped entry,
                        // so it equals the index the entry would have in a list with the "Not
                        // Specified" entries removed.
                        if (listType.Type.ToUpper() == criteria.ToUpper())
                            return counter;
                        counter++;
                    }
                }
            }
            catch
            {
                Console.WriteLine($"Error in function GetListTypeSelectedIndexFromValue");
            }
            // Reached when nothing matched or after an exception, so -1 stands for both cases.
            return -1;
        }

        /// <summary>
        /// Appends the table's active rows to the list passed in and returns that same list. Null
        /// is returned when the connection does not open, when an exception occurs, or when the
        /// list argument is null, because Add then throws.
        /// </summary>
        public static List<ListType> GetListTypesFromDatabase(List<ListType> list, string tableName)
        {
            // This copies the reference, not the list, so the caller's list is changed in place
            // and entries already in it are kept.
            var listtypes = list;

            sqlConnection = new SqlConnection(_SQL_Connection_String);
            try
            {
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Unlike the other queries, the table is not qualified with _DBDC, so the
                        // name is resolved in the connection's current database. Only rows whose
                        // Active column equals '1' are read.
                        using (var command = new SqlCommand($"SELECT * FROM [dbo].[{tableName}] WHERE [Active] = '1'", sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var listtype = new ListType();
                                        listtype.ID = reader["ID"].ToString().Trim();
                                        listtype.Type = reader["Type"] != null ? reader["Type"].ToString().Trim() : string.Empty;
                                        listtype.Active = reader["Active"] != null ? Convert.ToInt32(reader["Active"].ToString().Trim()) : 0;
                                        listtype.UserDeletable = reader["UserDeletable"] != null ? Convert.ToInt32(reader["UserDeletable"].ToString().Trim()) : 0;
                                        listtype.UserModifiable = reader["UserModifiable"] != null ? Convert.ToInt32(reader["UserModifiable"].ToString().Trim()) : 0;
                                        // Rows are appended without any duplicate check, so
                                        // calling this twice with the same list adds each type
                                        // twice.
                                        listtypes.Add(listtype);
                                    }
                                    // A successful read returns from inside the using blocks, so
                                    // the state messages below run only when the connection did
                                    // not open.
                                    return listtypes;
                                }
                            }
                        }
                    }
                }
                // ShowConsoleMessages controls only these state lines; the error message in the
                // catch is written either way.
                if (ShowConsoleMessages)
                {
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                        Console.WriteLine($"SQL Connection Closed");
                    else if (sqlConnection.State == System.Data.ConnectionState.Open)
                        Console.WriteLine($"SQL Connection Open");
                }
            }
            catch
            {
                Console.WriteLine($"Error in function GetListTypesFromDatabase");
                return null;
            }
            // A connection that fails to open also ends with null here, so callers cannot tell it
            // apart from an error.
            return null;
        }

        /// <summary>
        /// Loads every promotion code into a map keyed by PromoCode. ProjectName is upper-cased and
        /// Active is true only for the text "1". If the connection does not open, the map is empty;
        /// after an exception the result is null.
        /// </summary>
        internal static Dictionary<string, PromoCodeDataExt> GetPromoCodesFromDatabase(string tablename)
        {
            var promocodes = new Dictionary<string, PromoCodeDataExt>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    var sqlString = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]";

                    using (sqlConnection)
                    {
                        using (var command = new SqlCommand(sqlString, sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // ProjectName is upper-cased before trimming while the
                                        // other columns are only trimmed, so callers comparing
                                        // project names should compare in upper case.
                                        var promocode = new PromoCodeDataExt
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            PromoCode = reader["PromoCode"].ToString().Trim(),
                                            DateCreated = reader["DateCreated"].ToString().Trim(),
                                            DateModified = reader["DateModified"].ToString().Trim(),
                                            DateQuoted = reader["DateQuoted"].ToString().Trim(),
                                            DateUsed = reader["DateUsed"].ToString().Trim(),
                                            DateExpired = reader["DateExpired"].ToString().Trim(),
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            CreatedBy = reader["CreatedBy"].ToString().Trim(),
                                            UsedBy = reader["UsedBy"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                            ProjectName = reader["ProjectName"].ToString().ToUpper().Trim(),
                                            ProjectNum = reader["ProjectNum"].ToString().Trim(),
                                            StructureNum = reader["StructureNum"].ToString().Trim(),
                                            Qty = reader["Qty"].ToString().Trim(),
                                            ProductType = reader["ProductType"].ToString().Trim(),
                                            PromoDiscount = reader["PromoDiscount"].ToString().Trim(),
                                            FromDate = reader["FromDate"].ToString().Trim(),
                                            ToDate = reader["ToDate"].ToString().Trim(),
                                            Notes = reader["Notes"].ToString().Trim(),
                                            SalesPerson = reader["SalesPerson"].ToString().Trim(),
                                            Active = reader["Active"].ToString().Trim() == "1"
                                        };
                                        // When two rows share a PromoCode, only the first row read
                                        // is stored, which also means one map entry per distinct
                                        // code.
                                        if (!promocodes.ContainsKey(promocode.PromoCode))
                                        {
                                            promocodes.Add(promocode.PromoCode, promocode);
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
                Console.WriteLine($"Error in function GetPromoCodesFromDatabase");
                return null;
            }
            // The ID, dates and numbers stay as text, so any parsing is left to the caller.
            return promocodes;
        }

        /// <summary>
        /// Searches promotion codes with optional filters. Each non-empty search term adds a
        /// substring LIKE test, and filter adds a status test. All tests are joined with AND.
        /// Unlike the other overload, an exception returns whatever rows were read before it,
        /// rather than null.
        /// </summary>
        internal static Dictionary<string, PromoCodeDataExt> GetPromoCodesFromDatabase(string tablename, string projectName, string promoCode, string structureNum, string filter)
        {
            var promocodes = new Dictionary<string, PromoCodeDataExt>();
            var sqlStrings = new List<string>();
            var sqlParameters = new List<SqlParameter>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The USE statement switches the batch to the _DBDC database, which is why
                        // the table name below is not prefixed with it.
                        var sqlString = $"USE {_DBDC};\nSELECT * FROM [{tablename}]";

                        // Only an exact empty string skips a term. A null term passes the test and
                        // becomes the pattern "%%", which matches every non-NULL value in that
                        // column.
                        if (projectName != string.Empty)
                        {
                            sqlStrings.Add($"[ProjectName] LIKE @projectName");
                            sqlParameters.Add(new SqlParameter("@projectName", $"%{projectName}%"));
                        }
                        if (promoCode != string.Empty)
                        {
                            sqlStrings.Add($"[PromoCode] LIKE @promoCode");
                            sqlParameters.Add(new SqlParameter("@promoCode", $"%{promoCode}%"));
                        }
                        if (structureNum != string.Empty)
                        {
                            sqlStrings.Add($"[StructureNum] LIKE @structureNum");
                            sqlParameters.Add(new SqlParameter("@structureNum", $"%{structureNum}%"));
                        }

                        // "Any" and any unrecognized filter value add no status test. "Ready" adds
                        // two tests: DateUsed equals "---" and DateQuoted is empty.
                        if (filter != "Any")
                        {
                            switch (filter)
                            {
                                // "Used" and "Quoted" each add one inequality test against the
                                // same marker values that "Ready" tests for equality.
                                case "Ready":
                                    sqlStrings.Add($"[DateUsed] = '{"---"}'");
                                    sqlStrings.Add($"[DateQuoted] = '{""}'");
                                    break;
                                case "Used":
                                    sqlStrings.Add($"[DateUsed] != '{"---"}'");
                                    break;
                                case "Quoted":
                                    sqlStrings.Add($"[DateQuoted] != '{""}'");
                                    break;
                            }
                        }

                        // Example: projectName "AB", empty promoCode and structureNum, and filter
                        // "Used" produce "SELECT * FROM [t] WHERE [ProjectName] LIKE @projectName
                        // AND [DateUsed] != '---'", with @projectName set to "%AB%". With no terms
                        // and filter "Any", no WHERE clause is added and the whole table is
                        // returned.
                        if (sqlStrings.Count == 1)
                        {
                            sqlString += $" WHERE {sqlStrings[0]}";
                        }
                        else if (sqlStrings.Count > 1)
                        {
                            foreach (var str in sqlStrings)
                            {
                                if (str == sqlStrings.First())
                                    sqlString += $" WHERE {str}";
                                else
                                    sqlString += $" AND {str}";
                            }
                        }

                        using (var command = new SqlCommand(sqlString, sqlConnection))
                        {
                            // The parameters are attached after the text is built, and each is
                            // added only with its matching LIKE test, so the names in the SQL and
                            // the parameter list line up.
                            command.Parameters.AddRange(sqlParameters.ToArray());
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var promocode = new PromoCodeDataExt
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            PromoCode = reader["PromoCode"].ToString().Trim(),
                                            DateCreated = reader["DateCreated"].ToString().Trim(),
                                            DateModified = reader["DateModified"].ToString().Trim(),
                                            DateQuoted = reader["DateQuoted"].ToString().Trim(),
                                            DateUsed = reader["DateUsed"].ToString().Trim(),
                                            DateExpired = reader["DateExpired"].ToString().Trim(),
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            CreatedBy = reader["CreatedBy"].ToString().Trim(),
                                            UsedBy = reader["UsedBy"].ToString().Trim(),
                                            CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim(),
                                            ProjectName = reader["ProjectName"].ToString().ToUpper().Trim(),
                                            ProjectNum = reader["ProjectNum"].ToString().Trim(),
                                            StructureNum = reader["StructureNum"].ToString().Trim(),
                                            Qty = reader["Qty"].ToString().Trim(),
                                            ProductType = reader["ProductType"].ToString().Trim(),
                                            PromoDiscount = reader["PromoDiscount"].ToString().Trim(),
                                            FromDate = reader["FromDate"].ToString().Trim(),
                                            ToDate = reader["ToDate"].ToString().Trim(),
                                            Notes = reader["Notes"].ToString().Trim(),
                                            SalesPerson = reader["SalesPerson"].ToString().Trim(),
                                            Active = reader["Active"].ToString().Trim() == "1"
                                        };
                                        // Matching rows that share a PromoCode keep the first one
                                        // read, the same rule as the single-argument overload.
                                        if (!promocodes.ContainsKey(promocode.PromoCode))
                                            promocodes.Add(promocode.PromoCode, promocode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine($"Error in function GetPromoCodesFromDatabase");
            }
            // With no matching rows, a failed connection or an early error, this is an empty or
            // partial dictionary, never null.
            return promocodes;
        }
    }
}
