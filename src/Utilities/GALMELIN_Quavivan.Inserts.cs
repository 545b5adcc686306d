/*
 * Writes new records into SQL Server tables for a purchasing application, including a readable
 * audit-log entry for data changes. Each method opens its own connection from the shared
 * _SQL_Connection_String, builds one parameterized INSERT, copies the fields of a data object into
 * its parameters and runs it. The table name is either fixed in the method or supplied by the
 * caller with closing brackets doubled. Every exception is caught inside the method and turned
 * into a false return, printed to the console except in the log writer, so callers must check the
 * bool. CreatePart chains into CreateSubItems, which writes a part's child rows to a fixed table
 * after the part row itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using PurchaseManager.DataStructures;
using PlayDesignerData;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        /// <summary>
        /// Writes one row to the fixed table PlayDesignerSQL.Log describing an operation on a
        /// target, and returns false on any exception without reporting it. The description
        /// sentence is built from the upper-cased operation and the target type, which may carry a
        /// new price after a bar. For example, operation "update", target "A123", targettype
        /// "part|12.50" and table "Parts" gives "The part A123 price was changed to 12.50 in the
        /// table Parts", stored with operation "UPDATE".
        /// </summary>
        public static bool CreatePlayDesignerSQLLogEntry(string operation, string target, string targettype, string username, string table)
        {
            try
            {
                string updateValue = "";
                // Only a target type containing "part|" is split, so a type such as "part" with no
                // bar keeps updateValue empty and is logged as a plain change.
                if (targettype.Contains("part|"))
                {
                    // Text after a second bar lands in a third element and is ignored; only the
                    // first two pieces are read.
                    List<string> lstTargetInfo = targettype.Split('|').ToList();

                    targettype = lstTargetInfo[0].Trim();
                    // A blank or whitespace-only value after the bar leaves updateValue empty,
                    // which later selects the plain "was updated" sentence instead of the price
                    // sentence.
                    updateValue = lstTargetInfo[1].Trim().Length > 0 ? lstTargetInfo[1].Trim() : string.Empty;                    
                } 

                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {                    
                    conn.Open();

                    string sqlLog = string.Empty;
                    // The log table name is fixed here, so the table argument only goes into the
                    // Table column and the description text, never into the SQL.
                    sqlLog = String.Format(@"INSERT INTO [dbo].[{0}] ([Date], [UserName], [Operation], [Description], [Table]) VALUES (@Date, @UserName, @Operation, @Description, @Table)", "PlayDesignerSQL.Log");
                    // The date is written as the local machine's time in the current culture's
                    // default string format, not as a DateTime parameter, so its text depends on
                    // the client's regional settings.
                    string dtTime = DateTime.Now.ToString();

                    string isWas = "was";
                    string opDescript = string.Empty;
                    // Matching is case-insensitive through ToUpper; any operation other than these
                    // three leaves opDescript empty, and the row then gets "---" as its
                    // description.
                    switch (operation.ToUpper())
                    {
                        case "DELETE":
                            opDescript = "deleted";
                            isWas = "was";
                            break;
                        case "UPDATE":
                            opDescript = "updated";
                            // With a price value the verb is dropped, because the part branch
                            // below replaces opDescript with the "price was changed to" phrase,
                            // which carries its own verb.
                            isWas = updateValue == string.Empty ? "was" : string.Empty;                            
                            break;
                        case "DELETEMULTIPLE":
                            opDescript = "deleted";
                            isWas = "were";
                            break;
                    }

                    using (SqlCommand cmd = new SqlCommand(sqlLog, conn))
                    {
                        cmd.Parameters.AddWithValue("@Date", dtTime);
                        cmd.Parameters.AddWithValue("@UserName", username);
                        cmd.Parameters.AddWithValue("@Operation", operation.ToUpper());

                        // opDescript is empty only when the operation was not one of the three
                        // recognized names.
                        if (opDescript != string.Empty)
                        {
                            // Parts are described as changed "in the table" while every other type
                            // is described as removed "from the table"; the comparison is exact,
                            // so a type such as "Part" takes the other branch.
                            if(targettype == "part")
                            {
                                // An empty updateValue gives, for example, "The part A123 was
                                // deleted in the table Parts".
                                if (updateValue == string.Empty)
                                    cmd.Parameters.AddWithValue("@Description", string.Format("The {0} {1} {2} {3} in the table {4}", targettype, target, isWas, opDescript, table));
                                else
                                {
                                    // This branch is taken whenever a value followed the bar, for
                                    // any of the three recognized operations, and it overwrites
                                    // the verb chosen by the switch.
                                    opDescript = "price was changed to " + updateValue;
                                    cmd.Parameters.AddWithValue("@Description", string.Format("The {0} {1} {2} in the table {3}", targettype, target, opDescript, table));
                                }                                    
                                
                            }  
                            else
                                cmd.Parameters.AddWithValue("@Description", string.Format("The {0} {1} {2} {3} from the table {4}", targettype, target, isWas, opDescript, table));
                        }                            
                        else
                        {
                            // Unrecognized operations still produce a log row, with the operation
                            // name kept and only the description replaced.
                            cmd.Parameters.AddWithValue("@Description", "---");
                        }                            

                        cmd.Parameters.AddWithValue("@Table", table);

                        // One row is inserted per call; nothing is read back, so success only
                        // means no exception was thrown.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch 
            {
                // Connection, SQL and formatting failures are all swallowed here without any
                // message, and an empty split or a null argument ends up here too.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts one row into the fixed table DistributorContacts.Ext linking a contact id to its
        /// Sales and Admin flags, and returns false after printing the error if anything throws.
        /// </summary>
        internal static bool CreateContactExt(DistributorContactExt contact)
        {
            try
            {
                string tableName = "DistributorContacts.Ext";

                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([Contact_ID], [Sales], [Admin]) VALUES (@Contact_ID, @Sales, @Admin)", tableName);

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        cmd.Parameters.AddWithValue("@Contact_ID", contact.ContactID.ToString());
                        // The flags are sent as the strings "1" and "0" rather than as booleans,
                        // leaving the conversion to the column type to SQL Server.
                        cmd.Parameters.AddWithValue("@Sales", contact.Sales ? "1" : "0");
                        cmd.Parameters.AddWithValue("@Admin", contact.Admin ? "1" : "0");

                        cmd.ExecuteNonQuery();
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the console; the stack trace and inner
                // exceptions are dropped.
                Console.WriteLine(string.Format("CreateContactExt Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts one installer row into the caller-named table, tagging it with the distributor's
        /// account number and name abbreviation so the row can be tied back to that distributor.
        /// </summary>
        internal static bool CreateInstaller(string tableName, PurchaseInstaller installer, DistributorCompanyExt distributor)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    // Doubling every closing bracket keeps the caller's table name inside the
                    // [dbo].[...] identifier, so a name such as "a]b" becomes [a]]b], which SQL
                    // Server reads as one name.
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([AccountNum], [Company_Abbrev], [InstallerCompanyName], [Address_Line1], [Address_Line2], [City], [State], [Zip], [Country], [ContactName], [ContactPhone], [ContactCell], [ContactFax], [ContactEmail], [Active]) VALUES (@AccountNum, @Company_Abbrev, @InstallerCompanyName, @Address_Line1, @Address_Line2, @City, @State, @Zip, @Country, @ContactName, @ContactPhone, @ContactCell, @ContactFax, @ContactEmail, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        // The two owner columns come from the distributor object, while every
                        // other column comes from the installer; both objects must be non-null or
                        // the null dereference is caught and the method returns false.
                        cmd.Parameters.AddWithValue("@AccountNum", distributor.AccountNum);
                        cmd.Parameters.AddWithValue("@Company_Abbrev", distributor.Company_Name_Abbrev);
                        cmd.Parameters.AddWithValue("@InstallerCompanyName", installer.InstallerCompanyName);
                        cmd.Parameters.AddWithValue("@Address_Line1", installer.InstallerAddress1);
                        cmd.Parameters.AddWithValue("@Address_Line2", installer.InstallerAddress2);
                        cmd.Parameters.AddWithValue("@City", installer.InstallerCity);
                        cmd.Parameters.AddWithValue("@State", installer.InstallerState);
                        cmd.Parameters.AddWithValue("@Zip", installer.InstallerZip);
                        cmd.Parameters.AddWithValue("@Country", installer.InstallerCountry);
                        cmd.Parameters.AddWithValue("@ContactName", installer.InstallerContactName);
                        cmd.Parameters.AddWithValue("@ContactPhone", installer.InstallerContactPhone);
                        cmd.Parameters.AddWithValue("@ContactCell", installer.InstallerContactCell);
                        cmd.Parameters.AddWithValue("@ContactFax", installer.InstallerContactFax);
                        cmd.Parameters.AddWithValue("@ContactEmail", installer.InstallerContactEmail);
                        // New installers are always created active, as the string "1", whatever
                        // state the installer object holds.
                        cmd.Parameters.AddWithValue("@Active", "1");                        

                        cmd.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateInstaller Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts one customer row into the caller-named table, following the same pattern as
        /// CreateInstaller: distributor account and abbreviation first, customer address and
        /// contact fields next, and Active forced to "1".
        /// </summary>
        internal static bool CreateCustomer(string tableName, PurchaseCustomer customer, DistributorCompanyExt distributor)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    // The column list matches CreateInstaller except for CustomerCompanyName, so
                    // the two methods can target tables of the same shape apart from that column.
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([AccountNum], [Company_Abbrev], [CustomerCompanyName], [Address_Line1], [Address_Line2], [City], [State], [Zip], [Country], [ContactName], [ContactPhone], [ContactCell], [ContactFax], [ContactEmail], [Active]) VALUES (@AccountNum, @Company_Abbrev, @CustomerCompanyName, @Address_Line1, @Address_Line2, @City, @State, @Zip, @Country, @ContactName, @ContactPhone, @ContactCell, @ContactFax, @ContactEmail, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        cmd.Parameters.AddWithValue("@AccountNum", distributor.AccountNum);
                        cmd.Parameters.AddWithValue("@Company_Abbrev", distributor.Company_Name_Abbrev);
                        cmd.Parameters.AddWithValue("@CustomerCompanyName", customer.CustomerCompanyName);
                        cmd.Parameters.AddWithValue("@Address_Line1", customer.CustomerAddress1);
                        cmd.Parameters.AddWithValue("@Address_Line2", customer.CustomerAddress2);
                        cmd.Parameters.AddWithValue("@City", customer.CustomerCity);
                        cmd.Parameters.AddWithValue("@State", customer.CustomerState);
                        cmd.Parameters.AddWithValue("@Zip", customer.CustomerZip);
                        cmd.Parameters.AddWithValue("@Country", customer.CustomerCountry);
                        cmd.Parameters.AddWithValue("@ContactName", customer.CustomerContactName);
                        cmd.Parameters.AddWithValue("@ContactPhone", customer.CustomerContactPhone);
                        cmd.Parameters.AddWithValue("@ContactCell", customer.CustomerContactCell);
                        cmd.Parameters.AddWithValue("@ContactFax", customer.CustomerContactFax);
                        cmd.Parameters.AddWithValue("@ContactEmail", customer.CustomerContactEmail);
                        cmd.Parameters.AddWithValue("@Active", "1");                        

                        cmd.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateCustomer Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts one delivery-location row into the caller-named table under the distributor's
        /// account number and abbreviation, always marked active.
        /// </summary>
        internal static bool CreateDeliveryLocation(string tableName, PurchasesDeliveryExt deliveryLocation, DistributorCompanyExt distributor)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    // Delivery locations carry only a contact name and phone, so this insert has
                    // twelve columns, without the cell, fax and email columns the customer and
                    // installer inserts write.
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([AccountNum], [Company_Abbrev], [LocationName], [Address_Line1], [Address_Line2], [City], [State], [Zip], [Country], [ContactName], [ContactPhone], [Active]) VALUES (@AccountNum, @Company_Abbrev, @LocationName, @Address_Line1, @Address_Line2, @City, @State, @Zip, @Country, @ContactName, @ContactPhone, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        cmd.Parameters.AddWithValue("@AccountNum", distributor.AccountNum);
                        cmd.Parameters.AddWithValue("@Company_Abbrev", distributor.Company_Name_Abbrev);
                        cmd.Parameters.AddWithValue("@LocationName", deliveryLocation.DeliveryName);
                        cmd.Parameters.AddWithValue("@Address_Line1", deliveryLocation.DeliveryAddress1);
                        cmd.Parameters.AddWithValue("@Address_Line2", deliveryLocation.DeliveryAddress2);
                        cmd.Parameters.AddWithValue("@City", deliveryLocation.DeliveryCity);
                        cmd.Parameters.AddWithValue("@State", deliveryLocation.DeliveryState);
                        cmd.Parameters.AddWithValue("@Zip", deliveryLocation.DeliveryZip);
                        cmd.Parameters.AddWithValue("@Country", deliveryLocation.DeliveryCountry);
                        cmd.Parameters.AddWithValue("@ContactName", deliveryLocation.DeliveryContactName);
                        cmd.Parameters.AddWithValue("@ContactPhone", deliveryLocation.DeliveryContactPhone);
                        cmd.Parameters.AddWithValue("@Active", "1");

                        cmd.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateDeliveryLocation Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts one quote reminder into the caller-named table, dated from the database server's
        /// clock rather than the local one.
        /// </summary>
        internal static bool CreateQuoteReminder(QuoteReminderType reminder, string tableName)
        {
            try
            {
                // The server time is fetched before this method opens its own connection, so an
                // exception from GetSQLServerTime is caught here and also yields false.
                DateTime serverTime = GetSQLServerTime();

                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([Date], [CompanyName], [AccountNum], [RepAbbrev], [Title], [Reminder], [Notes], [MessageBoxImage], [Active]) VALUES (@Date, @CompanyName, @AccountNum, @RepAbbrev, @Title, @Reminder, @Notes, @MessageBoxImage, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        // Only the date part is kept, as a short date string in the client's
                        // culture, so reminders created on the same server day share one Date
                        // value.
                        cmd.Parameters.AddWithValue("@Date", serverTime.ToShortDateString());
                        cmd.Parameters.AddWithValue("@CompanyName", reminder.CompanyName);
                        cmd.Parameters.AddWithValue("@AccountNum", reminder.AccountNum);
                        cmd.Parameters.AddWithValue("@RepAbbrev", reminder.RepAbbrev);
                        cmd.Parameters.AddWithValue("@Title", reminder.Title);
                        cmd.Parameters.AddWithValue("@Reminder", reminder.Reminder);
                        cmd.Parameters.AddWithValue("@Notes", reminder.Notes);
                        cmd.Parameters.AddWithValue("@MessageBoxImage", reminder.MessageBoxImage);
                        // Unlike the other inserts, Active is taken from the reminder object, so a
                        // reminder can be stored inactive.
                        cmd.Parameters.AddWithValue("@Active", reminder.Active ? "1" : "0");

                        cmd.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateQuoteReminder Error:\n\n{0}", ex.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts one general specification row into the caller-named table, sending each field as
        /// its ToString text.
        /// </summary>
        internal static bool CreateGenSpec(string tableName, GeneralSpecType genspec)
        {
            try
            {               
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([Name], [Specification], [TimeStamp], [SortOrder]) VALUES (@Name, @Specification, @TimeStamp, @SortOrder)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        // Calling ToString on each field means a null Name or Specification throws
                        // here; the exception is caught and the method returns false with nothing
                        // inserted.
                        cmd.Parameters.AddWithValue("@Name", genspec.Name.ToString());
                        cmd.Parameters.AddWithValue("@Specification", genspec.Specification.ToString());
                        // The timestamp is stored as the text of the object's own value, not as a
                        // server-side date, so its format depends on the field's type and the
                        // current culture.
                        cmd.Parameters.AddWithValue("@TimeStamp", genspec.TimeStamp.ToString());
                        cmd.Parameters.AddWithValue("@SortOrder", genspec.SortOrder.ToString());

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateGenSpec Error:\n\n{0}", ex.Message));
                return false;
            }            

            return true;
        }

        /// <summary>
        /// Inserts one row into the caller-named table linking an item, an assembly number and a
        /// part number to a specification id, and always marks the link active.
        /// </summary>
        internal static bool CreateSpecLink(string tableName, SpecLookupData speclink)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([ItemID], [SpecAssemblyNum], [PartNumber], [SpecID], [Active]) VALUES (@ItemID, @SpecAssemblyNum, @PartNumber, @SpecID, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        cmd.Parameters.AddWithValue("@ItemID", speclink.ItemID.ToString());
                        cmd.Parameters.AddWithValue("@SpecAssemblyNum", speclink.SpecAssemblyNum.ToString());
                        cmd.Parameters.AddWithValue("@PartNumber", speclink.PartNumber.ToString());
                        cmd.Parameters.AddWithValue("@SpecID", speclink.SpecID.ToString());
                        // Existing links are not checked, so calling this twice with the same data
                        // inserts two active rows.
                        cmd.Parameters.AddWithValue("@Active", "1");

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateSpecLink Error:\n\n{0}", ex.Message));
                return false;
            }            

            return true;
        }

        /// <summary>
        /// Inserts one lead-time row into the caller-named table, first filling three blank fields
        /// with defaults taken from the server time, the user and a fixed word.
        /// </summary>
        internal static bool CreateLeadTime(PlayDesignerUserExt pdu, LeadTimes newleadtime, string tableName)
        {
            try
            {
                // Each default applies only to a field that equals the empty string; a null field
                // is left as it is and fails later at ToString, which the catch turns into false.
                if (newleadtime.DateModified == string.Empty)
                    newleadtime.DateModified = GetSQLServerTime().ToShortDateString();

                // The modifier defaults to the user name from pdu; pdu is read only when
                // ModifiedBy is empty, so it may be null when that field is filled in.
                if (newleadtime.ModifiedBy == string.Empty)
                    newleadtime.ModifiedBy = pdu.User_Name;

                // A missing manufacturer is stored as the literal "Unknown" instead of an empty
                // string.
                if (newleadtime.Manufacturer == string.Empty)
                    newleadtime.Manufacturer = "Unknown";

                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([Name], [LeadTime], [Manufacturer], [DateModified], [ModifiedBy]) VALUES (@Name, @LeadTime, @Manufacturer, @DateModified, @ModifiedBy)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        cmd.Parameters.AddWithValue("@Name", newleadtime.Name.ToString());
                        cmd.Parameters.AddWithValue("@LeadTime", newleadtime.LeadTime.ToString());
                        cmd.Parameters.AddWithValue("@Manufacturer", newleadtime.Manufacturer.ToString());
                        cmd.Parameters.AddWithValue("@DateModified", newleadtime.DateModified.ToString());
                        cmd.Parameters.AddWithValue("@ModifiedBy", newleadtime.ModifiedBy.ToString());

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateLeadTime Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts a single sub-item row linked to its parent through the parent part's number,
        /// into the caller-named table.
        /// </summary>
        internal static bool CreateSubItem(string tableName, PartsTableExt part, PurchasesPartsDetailExt subitem)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([PartNumber], [Parent_PartNumber], [Name], [Description], [Price], [Discount], [Qty], [Weight], [Material], [Active]) VALUES (@PartNumber, @Parent_PartNumber, @Name, @Description, @Price, @Discount, @Qty, @Weight, @Material, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        cmd.Parameters.AddWithValue("@PartNumber", subitem.PartNumber.ToString());
                        // Parent_PartNumber is the only value taken from part; the rest of the row
                        // comes from subitem.
                        cmd.Parameters.AddWithValue("@Parent_PartNumber", part.PartNumber.ToString());
                        cmd.Parameters.AddWithValue("@Name", subitem.Name.ToString());
                        cmd.Parameters.AddWithValue("@Description", subitem.Description.ToString());
                        // The Price column is filled from the sub-item's MSRP value.
                        cmd.Parameters.AddWithValue("@Price", subitem.MSRP.ToString());
                        cmd.Parameters.AddWithValue("@Discount", subitem.Discount.ToString());
                        cmd.Parameters.AddWithValue("@Qty", subitem.Qty.ToString());
                        cmd.Parameters.AddWithValue("@Weight", subitem.Weight.ToString());
                        cmd.Parameters.AddWithValue("@Material", subitem.Material.ToString());
                        cmd.Parameters.AddWithValue("@Active", "1");

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateSubItem Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }        

        /// <summary>
        /// Inserts one row per entry in part.SubItemsExt into the caller-named table, reusing a
        /// single command and connection for all of them.
        /// </summary>
        internal static bool CreateSubItems(string tableName, PartsTableExt part)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([PartNumber], [Parent_PartNumber], [Name], [Description], [Price], [Discount], [Qty], [Weight], [Material], [Active]) VALUES (@PartNumber, @Parent_PartNumber, @Name, @Description, @Price, @Discount, @Qty, @Weight, @Material, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        // An empty SubItemsExt inserts nothing and still returns true.
                        foreach(PurchasesPartsDetailExt subitem in part.SubItemsExt)
                        {
                            // Clearing the parameters each pass is required because the command is
                            // reused; without it the second AddWithValue of "@PartNumber" would
                            // add a duplicate name and the insert would fail.
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@PartNumber", subitem.PartNumber.ToString());
                            cmd.Parameters.AddWithValue("@Parent_PartNumber", part.PartNumber.ToString());
                            cmd.Parameters.AddWithValue("@Name", subitem.Name.ToString());
                            cmd.Parameters.AddWithValue("@Description", subitem.Description.ToString());
                            cmd.Parameters.AddWithValue("@Price", subitem.MSRP.ToString());
                            cmd.Parameters.AddWithValue("@Discount", subitem.Discount.ToString());
                            cmd.Parameters.AddWithValue("@Qty", subitem.Qty.ToString());
                            cmd.Parameters.AddWithValue("@Weight", subitem.Weight.ToString());
                            cmd.Parameters.AddWithValue("@Material", subitem.Material.ToString());
                            cmd.Parameters.AddWithValue("@Active", "1");

                            // Each row is executed on its own, so if a later sub-item fails, the
                            // rows already inserted stay in the table and the method returns
                            // false.
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateSubItems Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts one part row into the caller-named table, then writes any sub-items through
        /// CreateSubItems. The sub-items go to the fixed table PartsSubItems whatever tableName is.
        /// </summary>
        internal static bool CreatePart(string tableName, PartsTableExt part)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([PartNumber], [Name], [Description], [LeadTimeDays], [Price], [Weight], [Discount], [MaxQty], [Qty], [Material], [Category], [Manufacturer], [Selectable], [Thumbnail], [FullImage], [LeadTime], [Surcharge], [Active]) VALUES (@PartNumber, @Name, @Description, @LeadTimeDays, @Price, @Weight, @Discount, @MaxQty, @Qty, @Material, @Category, @Manufacturer, @Selectable, @Thumbnail, @FullImage, @LeadTime, @Surcharge, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        cmd.Parameters.AddWithValue("@PartNumber", part.PartNumber.ToString());
                        cmd.Parameters.AddWithValue("@Name", part.Name.ToString());
                        cmd.Parameters.AddWithValue("@Description", part.Description.ToString());
                        // LeadTimeDays and Active are passed as their own values rather than as
                        // strings, so their parameter types are inferred from those fields' types
                        // instead of being sent as text.
                        cmd.Parameters.AddWithValue("@LeadTimeDays", part.LeadTimeDays);
                        cmd.Parameters.AddWithValue("@Price", part.Price.ToString());
                        cmd.Parameters.AddWithValue("@Weight", part.Weight.ToString());
                        cmd.Parameters.AddWithValue("@Discount", part.Discount.ToString());
                        cmd.Parameters.AddWithValue("@MaxQty", part.MaxQty.ToString());
                        cmd.Parameters.AddWithValue("@Qty", part.Qty.ToString());
                        cmd.Parameters.AddWithValue("@Material", part.Material.ToString());
                        cmd.Parameters.AddWithValue("@Category", part.Category.ToString());
                        cmd.Parameters.AddWithValue("@Manufacturer", part.Manufacturer.ToString());
                        cmd.Parameters.AddWithValue("@Selectable", part.Selectable.ToString());
                        cmd.Parameters.AddWithValue("@Thumbnail", part.Thumbnail.ToString());
                        cmd.Parameters.AddWithValue("@FullImage", part.FullImage.ToString());
                        cmd.Parameters.AddWithValue("@LeadTime", part.LeadTime.ToString());
                        cmd.Parameters.AddWithValue("@Surcharge", part.Surcharge.ToString());
                        // Active is copied from the part here, while the sub-item rows written
                        // below are always marked active.
                        cmd.Parameters.AddWithValue("@Active", part.Active);

                        cmd.ExecuteNonQuery();
                    }

                    // CreateSubItems opens a second connection while this one is still open, so
                    // each insert stands alone and no single transaction covers the part row and
                    // its sub-items.
                    if (part.SubItemsExt.Count() > 0)
                    {
                        // If the sub-items fail, the part row stays and this method returns
                        // false.
                        if (!CreateSubItems("PartsSubItems", part))
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreatePart Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts one quote item into the caller-named table, sending every field as text and
        /// always marking the item active.
        /// </summary>
        internal static bool CreateQuoteItem(ComponentData compdata, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = string.Empty;
                    sqlInsert = String.Format(@"INSERT INTO [dbo].[{0}] ([Category], [Partnumber], [Name], [Manufacturer], [LeadTime], [Price], [Discount], [Freight], [Filter], [Surcharge], [Active]) VALUES (@Category, @Partnumber, @Name, @Manufacturer, @LeadTime, @Price, @Discount, @Freight, @Filter, @Surcharge, @Active)", tableName.Replace("]", "]]"));

                    using (SqlCommand cmd = new SqlCommand(sqlInsert, conn))
                    {
                        cmd.Parameters.AddWithValue("@Category", compdata.Category.ToString());
                        cmd.Parameters.AddWithValue("@Partnumber", compdata.Partnumber.ToString());
                        cmd.Parameters.AddWithValue("@Name", compdata.Name.ToString());
                        cmd.Parameters.AddWithValue("@Manufacturer", compdata.Manufacturer.ToString());
                        // An empty lead time is stored as "---" so the column never holds a blank;
                        // the ToString is evaluated twice, and a null LeadTime throws before
                        // either branch, giving false.
                        cmd.Parameters.AddWithValue("@LeadTime", compdata.LeadTime.ToString() == string.Empty ? "---" : compdata.LeadTime.ToString());
                        cmd.Parameters.AddWithValue("@Price", compdata.Price.ToString());
                        cmd.Parameters.AddWithValue("@Discount", compdata.Discount.ToString());
                        cmd.Parameters.AddWithValue("@Freight", compdata.Freight.ToString());
                        cmd.Parameters.AddWithValue("@Filter", compdata.Filter.ToString());
                        cmd.Parameters.AddWithValue("@Surcharge", compdata.Surcharge.ToString());
                        // Active is the word "Yes" here, not the "1" used by the other inserts, so
                        // readers of this table must compare against that word.
                        cmd.Parameters.AddWithValue("@Active", "Yes");

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateQuoteItem Error:\n\n{0}", ex.Message));
                return false;
            }

            return true;
        }
    }
}
