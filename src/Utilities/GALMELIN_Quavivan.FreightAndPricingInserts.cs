/*
 * Inserts single records into SQL Server tables: user permissions, freight settings, freight
 * quotes, pricing items, subcomponents, subassembly entries and distributor contacts. Each method
 * opens its own connection from the shared _SQL_Connection_String, formats the caller's table name
 * into the INSERT text, binds the record's values as named parameters and runs the statement once.
 * Any exception is caught, its message is written to the console and the method returns false
 * instead of throwing. Freight quotes are the one multi-step case. A quote number is chosen and
 * checked against existing ones, then used as the key for a header row, one detail row per freight
 * item and one ship-to row, each set written over its own connection.
 */
using MySqlX.XDevAPI.Relational;
using Renci.SshNet;
using Renci.SshNet.Common;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        /// <summary>
        /// Writes one permissions row for a Play Designer user into tableName, first filling the
        /// user name and ID from pdu when the permissions object leaves them unset. Returns true
        /// once the insert has run, and false if opening the connection, binding or executing
        /// throws.
        /// </summary>
        internal static bool CreatePlayDesignerPermissions(string tableName, PlayDesignerUserExt pdu, PlayDesignerPermissionsExt permissions)
        {
            try
            {
                // newItem holds the same value as permissions, so if the type is a class, the
                // defaults filled in below also appear on the caller's object.
                PlayDesignerPermissionsExt newItem = permissions;
                // Only an exact empty string is replaced. A null User_Name stays null, and
                // SqlClient treats a parameter whose value is null as not supplied, so the insert
                // throws and the method returns false.
                if (newItem.User_Name == string.Empty) newItem.User_Name = pdu.User_Name;
                // An ID of 0 counts as unset: with User_ID 0 and pdu.ID 42, the row gets 42. Any
                // nonzero ID is kept, even if it differs from pdu.ID.
                if (newItem.User_ID == 0) newItem.User_ID = pdu.ID;

                // A fresh connection is opened for each call, and the using block closes it even
                // when the insert throws.
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = String.Empty;

                    // Columns and VALUES placeholders are paired by position, and each placeholder
                    // needs a matching AddWithValue below. Adding a permission means changing all
                    // three places. tableName is pasted into the SQL text rather than bound, so it
                    // has to be a bare table name.
                    sqlInsert = string.Format("INSERT INTO [dbo].[{0}] ([User_ID], [User_Name], [PurchaseManager], [ManagePurchaseRequests], [ProcessPurchaseRequests], [ManagePlayDesignerPricing], [ManageFreight], [QuoteFreight], [ManageSubAssemblies], [ManageSubComponents], [ManageQuoteItems], [ManagePurchaseParts], [ManageSpecLinks], [ManageGeneralSpecs], [ManageSpecifications], [PlayViewer], [PlayViewerQuoteRequests], [PlayViewerUsers], [ManageDistributorData], [LeadTimes], [DesignServices], [ManagePermissions], [EditTables], [Announcements], [PDMAccess], [ManagePlayDesignerVersionData], [ManagePlayDesignerUsers], [ManagePromoCodes], [ManageQuoteReminders], [ManagePartsQuotes], [ManagePurchasing], [CanModifyDeliveryAddress], [CanModifyInstallAddress]) " +
                    "VALUES (@User_ID, @User_Name, @PurchaseManager, @ManagePurchaseRequests, @ProcessPurchaseRequests, @ManagePlayDesignerPricing, @ManageFreight, @QuoteFreight, @ManageSubAssemblies, @ManageSubComponents, @ManageQuoteItems, @ManagePurchaseParts, @ManageSpecLinks, @ManageGeneralSpecs, @ManageSpecifications, @PlayViewer, @PlayViewerQuoteRequests, @PlayViewerUsers, @ManageDistributorData, @LeadTimes, @DesignServices, @ManagePermissions, @EditTables, @Announcements, @PDMAccess, @ManagePlayDesignerVersionData, @ManagePlayDesignerUsers, @ManagePromoCodes, @ManageQuoteReminders, @ManagePartsQuotes, @ManagePurchasing, @CanModifyDeliveryAddress, @CanModifyInstallAddress)", tableName);

                    using (SqlCommand comm = new SqlCommand(sqlInsert, conn))
                    {
                        // Values are bound with their own .NET types and AddWithValue infers the
                        // SQL type. The freight methods below convert everything to text first
                        // instead.
                        comm.Parameters.AddWithValue("@User_ID", newItem.User_ID);
                        comm.Parameters.AddWithValue("@User_Name", newItem.User_Name);
                        comm.Parameters.AddWithValue("@PurchaseManager", newItem.PurchaseManager);
                        comm.Parameters.AddWithValue("@ManagePurchaseRequests", newItem.ManagePurchaseRequests);
                        comm.Parameters.AddWithValue("@ProcessPurchaseRequests", newItem.ProcessPurchaseRequests);
                        comm.Parameters.AddWithValue("@ManagePlayDesignerPricing", newItem.ManagePlayDesignerPricing);
                        comm.Parameters.AddWithValue("@ManageFreight", newItem.ManageFreight);
                        comm.Parameters.AddWithValue("@QuoteFreight", newItem.QuoteFreight);
                        comm.Parameters.AddWithValue("@ManageSubAssemblies", newItem.ManageSubAssemblies);
                        comm.Parameters.AddWithValue("@ManageSubComponents", newItem.ManageSubComponents);
                        comm.Parameters.AddWithValue("@ManageQuoteItems", newItem.ManageQuoteItems);
                        comm.Parameters.AddWithValue("@ManagePurchaseParts", newItem.ManagePurchaseParts);
                        comm.Parameters.AddWithValue("@ManageSpecLinks", newItem.ManageSpecLinks);
                        comm.Parameters.AddWithValue("@ManageGeneralSpecs", newItem.ManageGeneralSpecs);
                        comm.Parameters.AddWithValue("@ManageSpecifications", newItem.ManageSpecifications);
                        comm.Parameters.AddWithValue("@PlayViewer", newItem.PlayViewer);
                        comm.Parameters.AddWithValue("@PlayViewerQuoteRequests", newItem.PlayViewerQuoteRequests);
                        comm.Parameters.AddWithValue("@PlayViewerUsers", newItem.PlayViewerUsers);
                        comm.Parameters.AddWithValue("@ManageDistributorData", newItem.ManageDistributorData);
                        comm.Parameters.AddWithValue("@LeadTimes", newItem.LeadTimes);
                        comm.Parameters.AddWithValue("@DesignServices", newItem.DesignServices);
                        comm.Parameters.AddWithValue("@ManagePermissions", newItem.ManagePermissions);
                        comm.Parameters.AddWithValue("@EditTables", newItem.EditTables);
                        comm.Parameters.AddWithValue("@Announcements", newItem.Announcements);
                        comm.Parameters.AddWithValue("@PDMAccess", newItem.PDMAccess);
                        comm.Parameters.AddWithValue("@ManagePlayDesignerVersionData", newItem.ManagePlayDesignerVersionData);
                        comm.Parameters.AddWithValue("@ManagePlayDesignerUsers", newItem.ManagePlayDesignerUsers);
                        comm.Parameters.AddWithValue("@ManagePromoCodes", newItem.ManagePromoCodes);
                        comm.Parameters.AddWithValue("@ManageQuoteReminders", newItem.ManageQuoteReminders);
                        comm.Parameters.AddWithValue("@ManagePartsQuotes", newItem.ManagePartsQuotes);
                        comm.Parameters.AddWithValue("@ManagePurchasing", newItem.ManagePurchasing);
                        comm.Parameters.AddWithValue("@CanModifyDeliveryAddress", newItem.CanModifyDeliveryAddress);
                        comm.Parameters.AddWithValue("@CanModifyInstallAddress", newItem.CanModifyInstallAddress);

                        // The affected-row count is ignored, so a true result only means no
                        // exception was raised.
                        comm.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the console; the stack trace is dropped and
                // the caller sees just false.
                Console.WriteLine(string.Format("CreatePlayDesignerPermissions Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Inserts one freight-settings row. GroupName is stored in the Type column, and every
        /// value is converted to text with ToString before binding.
        /// </summary>
        internal static bool CreateFreightData(FreightData freightData, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = String.Empty;

                    sqlInsert = string.Format("INSERT INTO [dbo].[{0}] ([Type], [Active], [UserDeletable], [UserModifiable]) VALUES (@Type, @Active, @UserDeletable, @UserModifiable)", tableName);

                    using (SqlCommand comm = new SqlCommand(sqlInsert, conn))
                    {
                        // ToString on a null reference member throws here, and the catch turns
                        // that into a false return with nothing inserted.
                        comm.Parameters.AddWithValue("@Type", freightData.GroupName.ToString());
                        comm.Parameters.AddWithValue("@Active", freightData.Active.ToString());
                        comm.Parameters.AddWithValue("@UserDeletable", freightData.UserDeletable.ToString());
                        comm.Parameters.AddWithValue("@UserModifiable", freightData.UserModifiable.ToString());

                        comm.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateFreightData Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Inserts one freight group row with its Min, Max and FreightQuote values, all sent as
        /// text. The column types decide how the text is converted, and a value that does not
        /// convert makes the insert fail and return false.
        /// </summary>
        internal static bool CreateFreightGroupData(FreightGroupData freightGroupData, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = String.Empty;

                    // The four placeholders pair with the four columns by position, and each is
                    // bound exactly once below.
                    sqlInsert = string.Format("INSERT INTO [dbo].[{0}] ([FreightGroup], [Min], [Max], [FreightQuote]) VALUES (@FreightGroup, @Min, @Max, @FreightQuote)", tableName);

                    using (SqlCommand comm = new SqlCommand(sqlInsert, conn))
                    {
                        comm.Parameters.AddWithValue("@FreightGroup", freightGroupData.FreightGroup.ToString());
                        comm.Parameters.AddWithValue("@Min", freightGroupData.Min.ToString());
                        comm.Parameters.AddWithValue("@Max", freightGroupData.Max.ToString());
                        comm.Parameters.AddWithValue("@FreightQuote", freightGroupData.FreightQuote.ToString());

                        comm.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateFreightGroupData Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Inserts one freight rep row that ties a freight group to an abbreviation, an account
        /// number and territories, all sent as text via ToString.
        /// </summary>
        internal static bool CreateFreightRepData(FreightRepData freightRepData, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = String.Empty;

                    // tableName is formatted into the statement text, while the four values travel
                    // as parameters.
                    sqlInsert = string.Format("INSERT INTO [dbo].[{0}] ([FreightGroup], [Abbrev], [AccountNum], [Territories]) VALUES (@FreightGroup, @Abbrev, @AccountNum, @Territories)", tableName);

                    using (SqlCommand comm = new SqlCommand(sqlInsert, conn))
                    {
                        comm.Parameters.AddWithValue("@FreightGroup", freightRepData.FreightGroup.ToString());
                        comm.Parameters.AddWithValue("@Abbrev", freightRepData.Abbrev.ToString());
                        comm.Parameters.AddWithValue("@AccountNum", freightRepData.AccountNum.ToString());
                        comm.Parameters.AddWithValue("@Territories", freightRepData.Territories.ToString());

                        comm.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateFreightRepData Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Creates a freight quote across three tables: the header goes into tableName, item lines
        /// go into FreightQuotesDetails and the ship-to address goes into FreightQuotesShipData.
        /// Returns true only when all three steps finish without an exception.
        /// </summary>
        internal static bool CreateFreightQuote(string tableName, FreightQuoteRecordExt fqr)
        {
            try
            {
                // The quote number is drawn at random and turned into text with ToString, unless
                // the record already carries one. The result is stored as FQNumber and used as the
                // key for the detail and ship-to rows.
                string newFQNumber = Utilities.GetRandomNumber(1000000.0, 9999999.9).ToString();

                // Every draw of a number is followed or preceded by a 30 ms pause, so each retry
                // in the loop below adds another 30 ms.
                Thread.Sleep(30);

                // Existing quote numbers are always read from the FreightQuotes table, whatever
                // tableName the header is later written to.
                List<string> fqNumbers = GetFQNumbers("FreightQuotes");

                // A number already on the record is used in place of the drawn one. Either way
                // the uniqueness loop runs, and the value written is always newFQNumber.
                if (!string.IsNullOrEmpty(fqr.FQNumber)) newFQNumber = fqr.FQNumber;

                {
                    // Redraws until the number is not in the list. A supplied FQNumber that is
                    // already taken is replaced by a random one without notice, and fqr.FQNumber
                    // itself is never updated with the value actually stored.
                    while (fqNumbers.Contains(newFQNumber))
                    {
                        Thread.Sleep(30);

                        newFQNumber = Utilities.GetRandomNumber(1000000.0, 9999999.9).ToString();
                    }
                }

                // The header insert commits on its own. If the detail or ship-to inserts later
                // throw, this row stays and the method still returns false.
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    string sqlInsert = String.Empty;

                    sqlInsert = string.Format("INSERT INTO [dbo].[{0}] ([CompanyName], [CompanyAbbrev], [CompanyAccountNum], [StateTerritory], [ProjectName], [PurchaseID], [OrderID], [FQNumber], [Date], [Carrier], [OrderAmount], [FQAmount], [Notes]) VALUES (@CompanyName, @CompanyAbbrev, @CompanyAccountNum, @StateTerritory, @ProjectName, @PurchaseID, @OrderID, @FQNumber, @Date, @Carrier, @OrderAmount, @FQAmount, @Notes)", tableName);

                    using (SqlCommand comm = new SqlCommand(sqlInsert, conn))
                    {
                        comm.Parameters.AddWithValue("@CompanyName", fqr.CompanyName.ToString());
                        comm.Parameters.AddWithValue("@CompanyAbbrev", fqr.CompanyAbbrev.ToString());
                        comm.Parameters.AddWithValue("@CompanyAccountNum", fqr.CompanyAccountNum.ToString());
                        comm.Parameters.AddWithValue("@StateTerritory", fqr.StateTerritory.ToString());
                        comm.Parameters.AddWithValue("@ProjectName", fqr.ProjectName.ToString());
                        // The chosen newFQNumber is stored, not fqr.FQNumber, and that same value
                        // links this header to the detail and ship-to rows.
                        comm.Parameters.AddWithValue("@FQNumber", newFQNumber.ToString());
                        comm.Parameters.AddWithValue("@PurchaseID", fqr.PurchaseID.ToString());
                        comm.Parameters.AddWithValue("@OrderID", fqr.OrderID.ToString());
                        comm.Parameters.AddWithValue("@Date", fqr.Date.ToString());
                        comm.Parameters.AddWithValue("@Carrier", fqr.Carrier.ToString());
                        comm.Parameters.AddWithValue("@OrderAmount", fqr.OrderAmount.ToString());
                        comm.Parameters.AddWithValue("@FQAmount", fqr.FQAmount.ToString());
                        comm.Parameters.AddWithValue("@Notes", fqr.Notes.ToString());

                        comm.ExecuteNonQuery();
                    }
                }

                // A second connection serves every detail insert. An empty FreightItems list adds
                // no detail rows, while a null list throws and leaves the header already stored.
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    string newSqlQuery = String.Empty;

                    foreach (ListItemDetail item in fqr.FreightItems)
                    {
                        // The same SQL text and a new command are built for each item, and the
                        // target table is fixed rather than taken from tableName.
                        newSqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([Key], [PartNumber], [Description], [Qty]) VALUES (@Key, @PartNumber, @Description, @Qty)", "FreightQuotesDetails");

                        using (SqlCommand comm = new SqlCommand(newSqlQuery, conn))
                        {
                            // All lines of one quote share this Key, so the detail rows for a
                            // quote are found by its number.
                            comm.Parameters.AddWithValue("@Key", newFQNumber);
                            comm.Parameters.AddWithValue("@PartNumber", item.PartNumber);
                            comm.Parameters.AddWithValue("@Description", item.Description);
                            comm.Parameters.AddWithValue("@Qty", item.Qty);

                            comm.ExecuteNonQuery();
                        }
                    }
                }

                // A third connection writes exactly one ship-to row keyed by the same number. A
                // null ShippingData throws here, after the header and details are already stored.
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    string newSqlQuery = String.Empty;

                    // ShippingData members map onto differently named columns, for example
                    // ShipName to LocationName and ShipPostalCode to Zip.
                    newSqlQuery = string.Format("INSERT INTO [dbo].[{0}] ([Key], [LocationName], [AddressLine1], [AddressLine2], [City], [State], [Zip], [Country], [ContactName], [ContactPhone]) VALUES (@Key, @LocationName, @AddressLine1, @AddressLine2, @City, @State, @Zip, @Country, @ContactName, @ContactPhone)", "FreightQuotesShipData");

                    using (SqlCommand comm = new SqlCommand(newSqlQuery, conn))
                    {
                        comm.Parameters.AddWithValue("@Key", newFQNumber);
                        comm.Parameters.AddWithValue("@LocationName", fqr.ShippingData.ShipName);
                        comm.Parameters.AddWithValue("@AddressLine1", fqr.ShippingData.ShipAddress1);
                        comm.Parameters.AddWithValue("@AddressLine2", fqr.ShippingData.ShipAddress2);
                        comm.Parameters.AddWithValue("@City", fqr.ShippingData.ShipCity);
                        comm.Parameters.AddWithValue("@State", fqr.ShippingData.ShipState);
                        comm.Parameters.AddWithValue("@Zip", fqr.ShippingData.ShipPostalCode);
                        comm.Parameters.AddWithValue("@Country", fqr.ShippingData.ShipCountry);
                        comm.Parameters.AddWithValue("@ContactName", fqr.ShippingData.ContactName);
                        comm.Parameters.AddWithValue("@ContactPhone", fqr.ShippingData.ContactPhone);

                        comm.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, only the bare message is printed, without the method
                // name.
                Console.WriteLine(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Creates a new Play Designer Pricing item in the database.
        /// </summary>
        /// <param name="NewItem"></param>
        /// <param name="tableName"></param>
        public static bool CreatePlayDesignerPricing(PlayDesignerPricingExt NewItem, string tableName)
        {
            try
            {
                // The time is read from the database server once, before the connection below
                // opens, and is stored as its ToString text. If this lookup throws, nothing is
                // inserted and false is returned.
                string timestamp = GetSQLServerTime().ToString();

                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    // Insert item.
                    string sqlInsert = string.Empty;

                    // Columns and VALUES placeholders are paired by position, and each placeholder
                    // must have exactly one AddWithValue below, or SqlClient rejects the command
                    // when it runs.
                    sqlInsert = string.Format("INSERT INTO [dbo].[{0}] ([Part_Number], [Name], [ItemCategory], [Price], [LegacyPrice], [Weight], [Discount], [DiscountType], [Manufacturer], [LeadTime], [FreightOverride], [MinLeadTime], [EngFlag], [Surcharge], [TimeStamp], [ChildCap], [FallHeight], [FallHeightAdj], [ElevHeight], [StartDate], [EndDate]) " +
                        "VALUES (@Part_Number, @Name, @ItemCategory, @Price, @LegacyPrice, @Weight, @Discount, @DiscountType, @Manufacturer, @LeadTime, @FreightOverride, @MinLeadTime, @EngFlag, @Surcharge, @TimeStamp, @ChildCap, @FallHeight, @FallHeightAdj, @ElevHeight, @StartDate, @EndDate)", tableName);

                    using (SqlCommand comm = new SqlCommand(sqlInsert, conn))
                    {
                        // Values other than EngFlag and TimeStamp are bound with their own types,
                        // so a null reference member is sent as a missing parameter and fails the
                        // insert.
                        comm.Parameters.AddWithValue("@Part_Number", NewItem.Part_Number);
                        comm.Parameters.AddWithValue("@Name", NewItem.Name);
                        comm.Parameters.AddWithValue("@ItemCategory", NewItem.ItemCategory);
                        comm.Parameters.AddWithValue("@Price", NewItem.Price);
                        comm.Parameters.AddWithValue("@LegacyPrice", NewItem.LegacyPrice);
                        comm.Parameters.AddWithValue("@Weight", NewItem.Weight);
                        comm.Parameters.AddWithValue("@Discount", NewItem.Discount);
                        comm.Parameters.AddWithValue("@DiscountType", NewItem.DiscountType);
                        comm.Parameters.AddWithValue("@Manufacturer", NewItem.Manufacturer);
                        comm.Parameters.AddWithValue("@LeadTime", NewItem.LeadTime);
                        comm.Parameters.AddWithValue("@FreightOverride", NewItem.FreightOverride);
                        comm.Parameters.AddWithValue("@MinLeadTime", NewItem.MinLeadTime);
                        // EngFlag is converted to text here: true gives "1", and anything else,
                        // including false, gives "0".
                        comm.Parameters.AddWithValue("@EngFlag", NewItem.EngFlag == true ? "1" : "0");
                        comm.Parameters.AddWithValue("@Surcharge", NewItem.Surcharge);
                        // timestamp is already text, so calling ToString again leaves it
                        // unchanged.
                        comm.Parameters.AddWithValue("@TimeStamp", timestamp.ToString());
                        comm.Parameters.AddWithValue("@ChildCap", NewItem.ChildCap);
                        comm.Parameters.AddWithValue("@FallHeight", NewItem.FallHeight);
                        comm.Parameters.AddWithValue("@FallHeightAdj", NewItem.FallHeightAdj);
                        comm.Parameters.AddWithValue("@ElevHeight", NewItem.ElevHeight);
                        comm.Parameters.AddWithValue("@StartDate", NewItem.StartDate);
                        comm.Parameters.AddWithValue("@EndDate", NewItem.EndDate);

                        // One insert per call; the pricing row has no companion rows, unlike
                        // freight quotes.
                        comm.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreatePlayDesignerPricing Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Creates a new subcomponent record in the database.
        /// </summary>
        /// <param name="subcomp">The subcomponent to be created.</param>
        /// <param name="tableName">The name of the table to add the record to.</param>
        internal static bool CreateSubcomponentEntry(PlayDesignerSubComponents subcomp, string tableName)
        {
            try
            {
                // Opens a dedicated connection that the using block closes whether or not the
                // insert succeeds.
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    // Insert item.
                    string sqlInsert = string.Empty;

                    // Part numbers, description, system type, prefix list, category and Active
                    // come from subcomp, while the two price columns are filled separately below.
                    sqlInsert = string.Format("INSERT INTO [dbo].[{0}] ([PartNumber], [PD_PartNumber], [AX_PartNumber], [Description], [SystemType], [PrefixList], [Category], [Price], [LegacyPrice], [Active]) VALUES (@PartNumber, @PD_PartNumber, @AX_PartNumber, @Description, @SystemType, @PrefixList, @Category, @Price, @LegacyPrice, @Active)", tableName);

                    using (SqlCommand comm = new SqlCommand(sqlInsert, conn))
                    {
                        comm.Parameters.AddWithValue("@PartNumber", subcomp.PartNumber);
                        comm.Parameters.AddWithValue("@PD_PartNumber", subcomp.PD_PartNumber);
                        comm.Parameters.AddWithValue("@AX_PartNumber", subcomp.AX_PartNumber);
                        comm.Parameters.AddWithValue("@Description", subcomp.Description);
                        comm.Parameters.AddWithValue("@SystemType", subcomp.SystemType);
                        comm.Parameters.AddWithValue("@PrefixList", subcomp.PrefixList);
                        comm.Parameters.AddWithValue("@Category", subcomp.Category);
                        // Price and LegacyPrice are always written as empty strings, whatever
                        // subcomp holds.
                        comm.Parameters.AddWithValue("@Price", "");
                        comm.Parameters.AddWithValue("@LegacyPrice", "");
                        comm.Parameters.AddWithValue("@Active", subcomp.Active);

                        comm.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Failure is reported only through the console message and the false return value.
                Console.WriteLine(string.Format("CreateSubcomponentEntry Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Creates a new SubAssembly Entry in the database.
        /// </summary>
        /// <param name="SubAssemblyPN">The part number or name of the Subassembly the entry will be for.</param>
        /// <param name="subassem">An instance of a PlayDesignerSubAssemblies object containing all the required values to add to the table.</param>
        /// <param name="tableName">The name of the table to add the record to.</param>
        internal static bool CreateSubAssemblyEntry(string SubAssemblyPN, PlayDesignerSubAssemblies subassem, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    // Insert item.
                    string sqlInsert = string.Format("INSERT INTO [dbo].[{0}] ([SubAssemblyPN], [AX_SubAssemblyPN], [SubComponentPN], [PD_SubComponentPN], [AX_SubComponentPN], [SubComponentQty], [Active]) VALUES (@SubAssemblyPN, @AX_SubAssemblyPN, @SubComponentPN, @PD_SubComponentPN, @AX_SubComponentPN, @SubComponentQty, @Active)", tableName);

                    SqlCommand comm = new SqlCommand(sqlInsert, conn);
                    // SubAssemblyPN fills both SubAssemblyPN and AX_SubAssemblyPN. A null is
                    // replaced by an empty string, so it does not become a missing parameter that
                    // would fail the insert.
                    comm.Parameters.AddWithValue("@SubAssemblyPN", (object)SubAssemblyPN ?? string.Empty);
                    comm.Parameters.AddWithValue("@AX_SubAssemblyPN", (object)SubAssemblyPN ?? string.Empty);
                    // subassem.AX_SubComponentPN supplies all three subcomponent part-number
                    // columns: SubComponentPN, PD_SubComponentPN and AX_SubComponentPN.
                    comm.Parameters.AddWithValue("@SubComponentPN", (object)subassem.AX_SubComponentPN ?? string.Empty);
                    comm.Parameters.AddWithValue("@PD_SubComponentPN", (object)subassem.AX_SubComponentPN ?? string.Empty);
                    comm.Parameters.AddWithValue("@AX_SubComponentPN", (object)subassem.AX_SubComponentPN ?? string.Empty);
                    // If SubComponentQty is a non-nullable value type, boxing it never yields
                    // null, so the empty-string fallback can apply only when it is nullable or a
                    // reference.
                    comm.Parameters.AddWithValue("@SubComponentQty", (object)subassem.SubComponentQty ?? string.Empty);
                    // Every new entry is inserted as active, regardless of any flag in subassem.
                    comm.Parameters.AddWithValue("@Active", 1);
                    comm.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CreateSubAssemblyEntry Error:\n\n{0}", ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Inserts one distributor contact row. Every member, including Company_ID and Active, is
        /// sent as text via ToString, so a null reference member throws and the method returns
        /// false with nothing inserted.
        /// </summary>
        internal static bool CreateDistributorContact(string tableName, DistributorContactExt contact)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(GALMELIN_Quavivan._SQL_Connection_String))
                {
                    conn.Open();

                    string newQueryContact = String.Empty;

                    // The contact has two address sets, a physical one and a MailTo one, each with
                    // address, city, state, zip and country. Their placeholders pair with the
                    // columns by position.
                    newQueryContact = string.Format("INSERT INTO [dbo].[{0}] ([Contact_First_Name], [Contact_Last_Name], [Company_Name], [Company_ID], [Territory], [Contact_Address], [Contact_City], [Contact_State], [Contact_Zip], [Contact_Country], [Contact_MailTo_Address], [Contact_MailTo_City], [Contact_MailTo_State], [Contact_MailTo_Zip], [Contact_MailTo_Country], [Contact_Phone], [Contact_Fax], [Contact_Cell], [Contact_Email], [Contact_Position], [Contact_Notes], [Department], [AuthCode], [Active]) " +
                    "VALUES (@Contact_First_Name, @Contact_Last_Name, @Company_Name, @Company_ID,@Territory, @Contact_Address, @Contact_City, @Contact_State, @Contact_Zip, @Contact_Country, @Contact_MailTo_Address, @Contact_MailTo_City, @Contact_MailTo_State, @Contact_MailTo_Zip, @Contact_MailTo_Country, @Contact_Phone, @Contact_Fax, @Contact_Cell, @Contact_Email, @Contact_Position, @Contact_Notes, @Department, @AuthCode, @Active)", tableName);

                    using (SqlCommand comm = new SqlCommand(newQueryContact, conn))
                    {
                        comm.Parameters.AddWithValue("@Contact_First_Name", contact.Contact_First_Name.ToString());
                        comm.Parameters.AddWithValue("@Contact_Last_Name", contact.Contact_Last_Name.ToString());
                        comm.Parameters.AddWithValue("@Company_Name", contact.Company_Name.ToString());
                        comm.Parameters.AddWithValue("@Company_ID", contact.Company_ID.ToString());
                        comm.Parameters.AddWithValue("@Territory", contact.Territory.ToString());
                        comm.Parameters.AddWithValue("@Contact_Address", contact.Contact_Address.ToString());
                        comm.Parameters.AddWithValue("@Contact_City", contact.Contact_City.ToString());
                        comm.Parameters.AddWithValue("@Contact_State", contact.Contact_State.ToString());
                        comm.Parameters.AddWithValue("@Contact_Zip", contact.Contact_Zip.ToString());
                        comm.Parameters.AddWithValue("@Contact_Country", contact.Contact_Country.ToString());
                        comm.Parameters.AddWithValue("@Contact_MailTo_Address", contact.Contact_MailTo_Address.ToString());
                        comm.Parameters.AddWithValue("@Contact_MailTo_City", contact.Contact_MailTo_City.ToString());
                        comm.Parameters.AddWithValue("@Contact_MailTo_State", contact.Contact_MailTo_State.ToString());
                        comm.Parameters.AddWithValue("@Contact_MailTo_Zip", contact.Contact_MailTo_Zip.ToString());
                        comm.Parameters.AddWithValue("@Contact_MailTo_Country", contact.Contact_MailTo_Country.ToString());
                        comm.Parameters.AddWithValue("@Contact_Phone", contact.Contact_Phone.ToString());
                        comm.Parameters.AddWithValue("@Contact_Fax", contact.Contact_Fax.ToString());
                        comm.Parameters.AddWithValue("@Contact_Cell", contact.Contact_Cell.ToString());
                        comm.Parameters.AddWithValue("@Contact_Email", contact.Contact_Email.ToString());
                        comm.Parameters.AddWithValue("@Contact_Position", contact.Contact_Position.ToString());
                        comm.Parameters.AddWithValue("@Contact_Notes", contact.Contact_Notes.ToString());
                        comm.Parameters.AddWithValue("@Department", contact.Department.ToString());
                        comm.Parameters.AddWithValue("@AuthCode", contact.AuthCode.ToString());
                        comm.Parameters.AddWithValue("@Active", contact.Active.ToString());

                        // Runs the single insert. The connection is closed when the using block
                        // ends, including after an exception.
                        comm.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // The message is tagged with the method name so console output shows which insert
                // failed.
                Console.WriteLine(string.Format("CreateDistributorContact Error:\n\n{0}", ex.Message));
            }

            return false;
        }
    }
}
