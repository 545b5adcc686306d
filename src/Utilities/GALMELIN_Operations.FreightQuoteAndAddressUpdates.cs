/*
 * Writes edited purchase-manager data back to SQL tables, mostly one column at a time through
 * UpdateTableField, with the row picked by a key column such as ID, PurchaseID or AnnouncementID.
 * For freight quotes, the stored record is read first so that only changed header columns are
 * written. Then the child rows for the quote's FRNumber are deleted and inserted again inside a
 * single TransactionScope. The other methods write fixed groups of columns without comparing, with
 * no transaction, so a failure partway keeps the columns already written. The quote update reports
 * through a bool and ErrorMessage, while the others return an error string, or an empty string on
 * success.
 */
using MimeKit;
using MimeKit.Text;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using static SQLTables.SQLTable_Operations;
using Rect = System.Windows.Rect;
using StringUtilities = PurchaseManager.Utilities.StringUtilities;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        #region QUOTES

        ///<summary>Updates existing data using data from the fqr object</summary>
        internal static bool UpdateFreightQuote(string tableName, FreightQuoteRecordExt fqr)
        {
            // Any exception from the reads, the column updates or the inserts is caught below,
            // written to the console, and turned into a false result.
            try
            {
                // The ID text is both the lookup value for the stored record and the key value for
                // every header column update.
                string ID = fqr.ID.ToString();
                // The stored copy is read so each column can be compared with fqr and only the
                // differing ones written back.
                FreightQuoteRecordExt fqrold = GetFreightQuoteByID(tableName, "ID", ID, false);
                // One retry is made if the first read fails, so a read that keeps failing falls
                // through to the error branch below.
                if (fqrold == null)
                {
                    // Pauses before the second read attempt.
                    Utilities.ThreadDelay();
                    fqrold = GetFreightQuoteByID(tableName, "ID", ID, false);
                }

                // This branch is reached when the retry above also returns no record.
                if (fqrold == null)
                {
                    // ErrorMessage is set because the bool result carries no detail; the exception
                    // path below does not set it.
                    ErrorMessage = "GetFreightQuoteByID Error. Unable to connect to the Quavivan database server.";
                    return false;
                }

                // update fields in database for field values that are not equal. If any of these
                // updates fails, false is returned before the child rows below are touched.
                bool updated = true;
                // The &= operator does not short-circuit, so a failed column update does not stop
                // the later comparisons and updates from running; only the final result is
                // affected.
                if (fqrold.FRNumber != fqr.FRNumber) updated &= UpdateTableField(tableName, "FRNumber", fqr.FRNumber, "ID", ID);
                if (fqrold.FQNumber != fqr.FQNumber) updated &= UpdateTableField(tableName, "FQNumber", fqr.FQNumber, "ID", ID);
                if (fqrold.PurchaseID != fqr.PurchaseID) updated &= UpdateTableField(tableName, "PurchaseID", fqr.PurchaseID, "ID", ID);
                if (fqrold.OrderID != fqr.OrderID) updated &= UpdateTableField(tableName, "OrderID", fqr.OrderID, "ID", ID);
                // ProjectName is compared case-insensitively, so a change only in letter case,
                // such as "Acme" to "ACME", is not written. A null ProjectName on either side
                // throws and ends in the catch.
                if (fqrold.ProjectName.ToUpper() != fqr.ProjectName.ToUpper()) updated &= UpdateTableField(tableName, "ProjectName", fqr.ProjectName, "ID", ID);
                if (fqrold.Date != fqr.Date) updated &= UpdateTableField(tableName, "Date", fqr.Date, "ID", ID);
                if (fqrold.CompanyName != fqr.CompanyName) updated &= UpdateTableField(tableName, "CompanyName", fqr.CompanyName, "ID", ID);
                if (fqrold.CompanyAbbrev != fqr.CompanyAbbrev) updated &= UpdateTableField(tableName, "CompanyAbbrev", fqr.CompanyAbbrev, "ID", ID);
                if (fqrold.CompanyAccountNum != fqr.CompanyAccountNum) updated &= UpdateTableField(tableName, "CompanyAccountNum", fqr.CompanyAccountNum, "ID", ID);
                if (fqrold.ContactID != fqr.ContactID) updated &= UpdateTableField(tableName, "ContactID", fqr.ContactID, "ID", ID);
                if (fqrold.ContactFirstName != fqr.ContactFirstName) updated &= UpdateTableField(tableName, "ContactFirstName", fqr.ContactFirstName, "ID", ID);
                if (fqrold.ContactLastName != fqr.ContactLastName) updated &= UpdateTableField(tableName, "ContactLastName", fqr.ContactLastName, "ID", ID);
                if (fqrold.ContactEmail != fqr.ContactEmail) updated &= UpdateTableField(tableName, "ContactEmail", fqr.ContactEmail, "ID", ID);
                if (fqrold.Carrier != fqr.Carrier) updated &= UpdateTableField(tableName, "Carrier", fqr.Carrier, "ID", ID);
                if (fqrold.StateTerritory != fqr.StateTerritory) updated &= UpdateTableField(tableName, "StateTerritory", fqr.StateTerritory, "ID", ID);
                // The three amounts are turned into text with ToString before being passed as the
                // new column value.
                if (fqrold.OrderAmount != fqr.OrderAmount) updated &= UpdateTableField(tableName, "OrderAmount", fqr.OrderAmount.ToString(), "ID", ID);
                if (fqrold.FQAmount != fqr.FQAmount) updated &= UpdateTableField(tableName, "FQAmount", fqr.FQAmount.ToString(), "ID", ID);
                if (fqrold.FinalFreight != fqr.FinalFreight) updated &= UpdateTableField(tableName, "FinalFreight", fqr.FinalFreight.ToString(), "ID", ID);
                if (fqrold.Notes != fqr.Notes) updated &= UpdateTableField(tableName, "Notes", fqr.Notes, "ID", ID);
                if (fqrold.FQNotes != fqr.FQNotes) updated &= UpdateTableField(tableName, "FQNotes", fqr.FQNotes, "ID", ID);
                if (fqrold.FQStatus != fqr.FQStatus) updated &= UpdateTableField(tableName, "FQStatus", fqr.FQStatus, "ID", ID);
                // The transaction scope has not been created yet, so header columns that were
                // written before a failed one stay changed.
                if (!updated)
                    return false;

                #region QuotePrintPack

                // All four child tables keyed by FRNumber are cleared before being rewritten, so
                // the print pack always mirrors the lists on fqr rather than merging with old
                // rows. The deletes and inserts share one transaction, so an exception during the
                // inserts below undoes the deletes and keeps the old children, while the header
                // fields above stay updated.
                using var scope = new System.Transactions.TransactionScope();
                // The deletes use the FRNumber now on fqr, the same key the inserts below use.
                DeleteFreightQuotesData("FreightQuotesDetails", fqr.FRNumber);
                DeleteFreightQuotesData("FreightQuotesShipData", fqr.FRNumber);
                DeleteFreightQuotesData("FreightQuotesDesignTabs", fqr.FRNumber);
                DeleteFreightQuotesData("FreightQuotesComponents", fqr.FRNumber);

                #region FreightQuotesDetails
                // Each child section opens its own connection, one after another, inside the
                // transaction above.
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    // A SqlConnection opened inside an active TransactionScope enlists in it by
                    // default, which puts these inserts in the same transaction as the deletes.
                    connection.Open();

                    // The table name is placed into the SQL with string.Format from a constant,
                    // and every value goes in through a parameter.
                    string sql1 = string.Empty;
                    foreach (PurchasesPartsExt part in fqr.PurchasesPartsList)
                    {
                        sql1 = string.Format("INSERT INTO [dbo].[{0}] (" +
                            "[Key], " +
                            "[ParentPN], " +
                            "[ParentID], " +
                            "[PartNumber], " +
                            "[Description], " +
                            "[Color], " +
                            "[Qty], " +
                            "[Price], " +
                            "[Discount], " +
                            "[AdjPrice]" +
                            ") VALUES (" +
                            "@Key, " +
                            "@ParentPN, " +
                            "@ParentID, " +
                            "@PartNumber, " +
                            "@Description, " +
                            "@Color, " +
                            "@Qty, " +
                            "@Price, " +
                            "@Discount, " +
                            "@AdjPrice" +
                            ")", "FreightQuotesDetails");

                        // One insert runs per part, so an empty PurchasesPartsList leaves no
                        // detail rows for this FRNumber.
                        using (SqlCommand insertCommand = new SqlCommand(sql1, connection))
                        {
                            insertCommand.Parameters.AddWithValue("@Key", fqr.FRNumber.Trim());
                            // Each string is trimmed before storage. A null part property throws
                            // here, and the throw rolls back the deletes.
                            insertCommand.Parameters.AddWithValue("@PartNumber", part.PartNumber.Trim());
                            insertCommand.Parameters.AddWithValue("@ParentPN", part.ParentPN.Trim());
                            insertCommand.Parameters.AddWithValue("@ParentID", part.ParentID.Trim());
                            insertCommand.Parameters.AddWithValue("@Description", part.Description.Trim());
                            insertCommand.Parameters.AddWithValue("@Color", part.Color.Trim());
                            // A failed parse leaves the value at 0, so a Qty of "" or "abc" is
                            // stored as 0. double.TryParse uses the current culture here.
                            double.TryParse(part.Qty, out double qty);
                            insertCommand.Parameters.AddWithValue("@Qty", qty);
                            // MSRP is stored in the Price column and TotalCost in AdjPrice.
                            double.TryParse(part.MSRP, out double price);
                            insertCommand.Parameters.AddWithValue("@Price", price);
                            double.TryParse(part.Discount, out double discount);
                            insertCommand.Parameters.AddWithValue("@Discount", discount);
                            double.TryParse(part.TotalCost, out double finalprice);
                            insertCommand.Parameters.AddWithValue("@AdjPrice", finalprice);
                            insertCommand.ExecuteNonQuery();
                        }
                    }
                }
                #endregion

                #region FreightQuotesShipData
                // Shipping data gets exactly one row per quote, so there is no loop here, unlike
                // the other child tables.
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    string sql1 = string.Empty;
                    sql1 = string.Format("INSERT INTO [dbo].[{0}] (" +
                        "[Key], " +
                        "[LocationName], " +
                        "[AddressLine1], " +
                        "[AddressLine2], " +
                        "[City], " +
                        "[State], " +
                        "[Zip], " +
                        "[Country], " +
                        "[ContactName], " +
                        "[ContactPhone]" +
                        ") VALUES (" +
                        "@Key, " +
                        "@LocationName, " +
                        "@AddressLine1, " +
                        "@AddressLine2, " +
                        "@City, " +
                        "@State, " +
                        "@Zip, " +
                        "@Country, " +
                        "@ContactName, " +
                        "@ContactPhone" +
                        ")", "FreightQuotesShipData");

                    using (SqlCommand insertCommand = new SqlCommand(sql1, connection))
                    {
                        insertCommand.Parameters.AddWithValue("@Key", fqr.FRNumber);
                        // ShippingData must not be null. A null property gives a parameter whose
                        // value is null rather than DBNull, and SqlClient treats that as a
                        // parameter that was not supplied, so the insert throws.
                        insertCommand.Parameters.AddWithValue("@LocationName", fqr.ShippingData.ShipName);
                        insertCommand.Parameters.AddWithValue("@AddressLine1", fqr.ShippingData.ShipAddress1);
                        insertCommand.Parameters.AddWithValue("@AddressLine2", fqr.ShippingData.ShipAddress2);
                        insertCommand.Parameters.AddWithValue("@City", fqr.ShippingData.ShipCity);
                        insertCommand.Parameters.AddWithValue("@State", fqr.ShippingData.ShipState);
                        insertCommand.Parameters.AddWithValue("@Zip", fqr.ShippingData.ShipPostalCode);
                        insertCommand.Parameters.AddWithValue("@Country", fqr.ShippingData.ShipCountry);
                        insertCommand.Parameters.AddWithValue("@ContactName", fqr.ShippingData.ContactName);
                        insertCommand.Parameters.AddWithValue("@ContactPhone", fqr.ShippingData.ContactPhone);

                        insertCommand.ExecuteNonQuery();
                    }
                }

                #endregion

                #region FreightQuotesDesignTabs & Components
                // Design tabs and their components share this one connection. Each tab's row is
                // inserted before its component rows.
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    string sql1 = string.Empty;
                    foreach (DesignTabInformation DTI in fqr.DesignTabInfoList)
                    {
                        sql1 = string.Format("INSERT INTO [dbo].[{0}] (" +
                            "[Key], " +
                            "[StructureNum], " +
                            "[StructureName], " +
                            "[SystemType], " +
                            "[InstallType], " +
                            "[PostMaterial], " +
                            "[UseZone], " +
                            "[Qty], " +
                            "[Price], " +
                            "[AdjPrice], " +
                            "[LockStatus], " +
                            "[LockDate], " +
                            "[ImageString]" +
                            ") VALUES (" +
                            "@Key, " +
                            "@StructureNum, " +
                            "@StructureName, " +
                            "@SystemType, " +
                            "@InstallType, " +
                            "@PostMaterial, " +
                            "@UseZone, " +
                            "@Qty, " +
                            "@Price, " +
                            "@AdjPrice, " +
                            "@LockStatus, " +
                            "@LockDate, " +
                            "@ImageString" +
                            ")", "FreightQuotesDesignTabs");

                        using (SqlCommand insertCommand = new SqlCommand(sql1, connection))
                        {
                            insertCommand.Parameters.AddWithValue("@Key", fqr.FRNumber.Trim());
                            // Each nullable string falls back to an empty string, or to a default,
                            // so no parameter ends up with a null value.
                            insertCommand.Parameters.AddWithValue("@StructureNum", DTI.StructureNumber != null ? DTI.StructureNumber : string.Empty);
                            insertCommand.Parameters.AddWithValue("@StructureName", DTI.StructureName != null ? DTI.StructureName : string.Empty);
                            insertCommand.Parameters.AddWithValue("@SystemType", DTI.SystemType != null ? DTI.SystemType : string.Empty);
                            insertCommand.Parameters.AddWithValue("@InstallType", DTI.MountingType != null ? DTI.MountingType : string.Empty);
                            // A missing PostMaterial is stored as "Steel", and a missing Qty is
                            // stored as "1".
                            insertCommand.Parameters.AddWithValue("@PostMaterial", DTI.PostMaterial != null ? DTI.PostMaterial : "Steel");
                            insertCommand.Parameters.AddWithValue("@UseZone", DTI.UseZone != null ? DTI.UseZone : string.Empty);
                            insertCommand.Parameters.AddWithValue("@Qty", DTI.Qty != null ? DTI.Qty : "1");
                            // Price stores the text form CurrentPrice, while AdjPrice below is
                            // computed from the numeric CurrentPriceValue.
                            insertCommand.Parameters.AddWithValue("@Price", DTI.CurrentPrice != null ? DTI.CurrentPrice : string.Empty);

                            // Qty is parsed again for the AdjPrice multiplier. A null, unparsable
                            // or zero Qty becomes 1. For example, Qty "3" with CurrentPriceValue
                            // 125 stores 375, and a null Qty with the same price stores 125.
                            double.TryParse(DTI.Qty, out double qty);
                            if (qty == 0) qty = 1;

                            // A CurrentPriceValue of 0 stores an empty string in AdjPrice instead
                            // of a number.
                            if (DTI.CurrentPriceValue != 0) insertCommand.Parameters.AddWithValue("@AdjPrice", DTI.CurrentPriceValue * qty);
                            else insertCommand.Parameters.AddWithValue("@AdjPrice", string.Empty);

                            insertCommand.Parameters.AddWithValue("@LockStatus", DTI.LockState != null ? DTI.LockState : string.Empty);
                            insertCommand.Parameters.AddWithValue("@LockDate", DTI.LockDate != null ? DTI.LockDate : string.Empty);
                            // The byte array is stored in text form produced by
                            // Utilities.EncodeToString. Without a byte array, an empty string is
                            // stored.
                            insertCommand.Parameters.AddWithValue("@ImageString", DTI.ByteArray != null ? Utilities.EncodeToString(DTI.ByteArray) : string.Empty);

                            insertCommand.ExecuteNonQuery();
                        }

                        // The dictionary key is not stored. Each component row repeats the parent
                        // tab's StructureNum and StructureName, which ties it to that tab under
                        // the same FRNumber.
                        foreach (KeyValuePair<string, Component2D> comp in DTI.DesignTabComponentList)
                        {
                            // The same sql1 variable is reused for the component insert text.
                            sql1 = string.Format("INSERT INTO [dbo].[{0}] (" +
                                "[Key], " +
                                "[StructureNum], " +
                                "[StructureName], " +
                                "[Filename], " +
                                "[PartNumber], " +
                                "[ComponentName], " +
                                "[Family], " +
                                "[SystemType], " +
                                "[Qty], " +
                                "[QtyOverride], " +
                                "[DesignHeight], " +
                                "[ActiveMount], " +
                                "[Revision]" +
                                ") VALUES (" +
                                "@Key, " +
                                "@StructureNum, " +
                                "@StructureName, " +
                                "@Filename, " +
                                "@PartNumber, " +
                                "@ComponentName, " +
                                "@Family, " +
                                "@SystemType, " +
                                "@Qty, " +
                                "@QtyOverride, " +
                                "@DesignHeight, " +
                                "@ActiveMount, " +
                                "@Revision" +
                                ")", "FreightQuotesComponents");

                            using (SqlCommand insertCommand = new SqlCommand(sql1, connection))
                            {
                                insertCommand.Parameters.AddWithValue("@Key", fqr.FRNumber.Trim());
                                insertCommand.Parameters.AddWithValue("@StructureNum", DTI.StructureNumber != null ? DTI.StructureNumber : string.Empty);
                                insertCommand.Parameters.AddWithValue("@StructureName", DTI.StructureName != null ? DTI.StructureName : string.Empty);
                                insertCommand.Parameters.AddWithValue("@Filename", comp.Value.FileName != null ? comp.Value.FileName : string.Empty);
                                insertCommand.Parameters.AddWithValue("@PartNumber", comp.Value.PartNumber != null ? comp.Value.PartNumber : string.Empty);
                                insertCommand.Parameters.AddWithValue("@ComponentName", comp.Value.ComponentName != null ? comp.Value.ComponentName : string.Empty);
                                insertCommand.Parameters.AddWithValue("@Family", comp.Value.Family != null ? comp.Value.Family : string.Empty);
                                insertCommand.Parameters.AddWithValue("@SystemType", comp.Value.SystemType != null ? comp.Value.SystemType : string.Empty);
                                // Qty, QtyOverride and DesignHeight are passed as they are,
                                // without the null fallbacks used for the string fields.
                                insertCommand.Parameters.AddWithValue("@Qty", comp.Value.Qty);
                                insertCommand.Parameters.AddWithValue("@QtyOverride", comp.Value.QtyOverride);
                                insertCommand.Parameters.AddWithValue("@DesignHeight", comp.Value.DesignHeight);
                                // ActiveMount is stored as the text from its ToString.
                                insertCommand.Parameters.AddWithValue("@ActiveMount", comp.Value.ActiveMount.ToString());
                                insertCommand.Parameters.AddWithValue("@Revision", comp.Value.Revision != null ? comp.Value.Revision : string.Empty);

                                insertCommand.ExecuteNonQuery();
                            }
                        }
                    }
                }
                #endregion

                #endregion

                // Complete marks the transaction to commit when the scope is disposed. If this
                // line is not reached, disposal rolls back the child deletes and inserts.
                scope.Complete();
                return true;

            }
            catch (Exception ex)
            {
                // Only the exception message is written, to the console. The caller sees false.
                Console.WriteLine(string.Format("UpdateFreightQuote Error:\n\n{0}", ex.Message));
            }

            // Reached only after an exception, because every other path returns earlier.
            return false;
        }

        #endregion

        /// <summary>
        /// Writes seven version columns to the row whose ID is "1", without comparing them to
        /// stored values. The bool results of UpdateTableField are ignored, so only an exception
        /// produces the returned error text. Columns written before the exception stay changed.
        /// </summary>
        public static string UpdateApplicationDBAppData(ApplicationDBVersion PVV, string tableName)
        {
            try
            {
                // All seven updates target the same fixed row, ID "1".
                UpdateTableField(tableName, "Description", PVV.Description, "ID", "1");
                UpdateTableField(tableName, "Application_Version", PVV.Application_Version, "ID", "1");
                UpdateTableField(tableName, "Alpha", PVV.Alpha, "ID", "1");
                UpdateTableField(tableName, "Application_Updated", PVV.Application_Updated, "ID", "1");
                UpdateTableField(tableName, "Previous_Filename", PVV.Previous_Filename, "ID", "1");
                UpdateTableField(tableName, "Application_Filename", PVV.Application_Filename, "ID", "1");
                UpdateTableField(tableName, "Application_Update_Size", PVV.Application_Update_Size, "ID", "1");
            }
            catch (Exception ex)
            {
                // The error text names this method and carries the exception message. An empty
                // string means no exception occurred.
                return string.Format("UpdateApplicationDBAppData Error:\n\n{0}", ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Updates the title, date and content of one row in PurchasesAnnouncements, matched by
        /// AnnouncementID. Returns an empty string unless an exception occurs.
        /// </summary>
        public static string UpdatePurchasesAnnouncement(AnnouncementData announcementData)
        {
            try
            {
                string announcementtableName = "PurchasesAnnouncements";
                // In the title, single quotes are replaced with backticks through
                // StringUtilities.SafeReplace before being written. The date and content are
                // passed unchanged.
                UpdateTableField(announcementtableName, "Title", StringUtilities.SafeReplace(announcementData.Title, "'", "`", true), "AnnouncementID", announcementData.AnnouncementID);
                UpdateTableField(announcementtableName, "Date", announcementData.Date, "AnnouncementID", announcementData.AnnouncementID);
                UpdateTableField(announcementtableName, "Content", announcementData.Content, "AnnouncementID", announcementData.AnnouncementID);
            }
            catch (Exception ex)
            {
                return string.Format("UpdatePurchasesAnnouncement Error:\n\n{0}", ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// The two flags choose which column groups are written. The delivery group has ten
        /// columns, including DeliveryNotes. The MK group has nine columns and no notes column.
        /// With both flags false nothing is written and an empty string is returned.
        /// </summary>
        public static string UpdateDeliveryAddress(string tableName, PurchasesDeliveryExt deliverydata,
            string PurchaseID, bool updateDelivery, bool updateMK)
        {
            try
            {
                // Writes the delivery address columns of the row matched by PurchaseID.
                if (updateDelivery)
                {
                    UpdateTableField(tableName, "DeliveryName", deliverydata.DeliveryName, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "DeliveryAddress1", deliverydata.DeliveryAddress1, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "DeliveryAddress2", deliverydata.DeliveryAddress2, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "DeliveryCity", deliverydata.DeliveryCity, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "DeliveryState", deliverydata.DeliveryState, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "DeliveryZip", deliverydata.DeliveryZip, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "DeliveryCountry", deliverydata.DeliveryCountry, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "DeliveryContactName", deliverydata.DeliveryContactName, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "DeliveryContactPhone", deliverydata.DeliveryContactPhone, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "DeliveryNotes", deliverydata.DeliveryNotes, "PurchaseID", PurchaseID);
                }

                // Writes the MK-prefixed address columns of the same row. This group does not
                // depend on updateDelivery.
                if (updateMK)
                {
                    UpdateTableField(tableName, "MKDeliveryName", deliverydata.MKDeliveryName, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "MKDeliveryAddress1", deliverydata.MKDeliveryAddress1, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "MKDeliveryAddress2", deliverydata.MKDeliveryAddress2, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "MKDeliveryCity", deliverydata.MKDeliveryCity, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "MKDeliveryState", deliverydata.MKDeliveryState, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "MKDeliveryZip", deliverydata.MKDeliveryZip, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "MKDeliveryCountry", deliverydata.MKDeliveryCountry, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "MKDeliveryContactName", deliverydata.MKDeliveryContactName, "PurchaseID", PurchaseID);
                    UpdateTableField(tableName, "MKDeliveryContactPhone", deliverydata.MKDeliveryContactPhone, "PurchaseID", PurchaseID);
                }
            }
            catch (Exception ex)
            {
                // Update results are not checked, so only an exception yields this error text. Any
                // columns written before the exception stay changed.
                return string.Format("UpdateDeliveryAddress Error:\n\n{0}", ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Writes ten customer address and contact columns to the row matched by PurchaseID. Only
        /// an exception makes the result non-empty.
        /// </summary>
        public static string UpdateCABData(string tableName, PurchasesCABData CABdata, string PurchaseID)
        {
            try
            {
                UpdateTableField(tableName, "CustomerOrgName", CABdata.CustomerOrgName, "PurchaseID", PurchaseID);
                UpdateTableField(tableName, "AddressLine1", CABdata.AddressLine1, "PurchaseID", PurchaseID);
                UpdateTableField(tableName, "AddressLine2", CABdata.AddressLine2, "PurchaseID", PurchaseID);
                UpdateTableField(tableName, "City", CABdata.City, "PurchaseID", PurchaseID);
                UpdateTableField(tableName, "State", CABdata.State, "PurchaseID", PurchaseID);
                UpdateTableField(tableName, "Zip", CABdata.Zip, "PurchaseID", PurchaseID);
                UpdateTableField(tableName, "Country", CABdata.Country, "PurchaseID", PurchaseID);
                UpdateTableField(tableName, "CustomerName", CABdata.CustomerName, "PurchaseID", PurchaseID);
                UpdateTableField(tableName, "CustomerPhone", CABdata.CustomerPhone, "PurchaseID", PurchaseID);
                UpdateTableField(tableName, "CustomerEmail", CABdata.CustomerEmail, "PurchaseID", PurchaseID);
            }
            catch (Exception ex)
            {
                return string.Format("UpdateCABData Error:\n\n{0}", ex.Message);
            }

            return string.Empty;
        }

        public static string UpdateInstallAddress(string tableName, SQLTables.PurchasesInstall installdata, string PurchaseID)
        {
            // Collects a log line for each column whose update returned true. The log is only used
            // in the error message below.
            string updateString = string.Empty;
            try
            {
                // Each successful update appends a line of the form "column > new value
                // [PurchaseID]". For example, a city of Springfield on purchase P1 adds
                // "InstallCity > Springfield [P1]".
                if (UpdateTableField(tableName, "InstallName", installdata.InstallName, "PurchaseID", PurchaseID))
                    updateString += string.Format("InstallName > {0} [{1}]\n", installdata.InstallName, PurchaseID);

                if (UpdateTableField(tableName, "InstallAddress1", installdata.InstallAddress1, "PurchaseID", PurchaseID))
                    updateString += string.Format("InstallAddress1 > {0} [{1}]\n", installdata.InstallAddress1, PurchaseID);

                if (UpdateTableField(tableName, "InstallAddress2", installdata.InstallAddress2, "PurchaseID", PurchaseID))
                    updateString += string.Format("InstallAddress2 > {0} [{1}]\n", installdata.InstallAddress2, PurchaseID);

                if (UpdateTableField(tableName, "InstallCity", installdata.InstallCity, "PurchaseID", PurchaseID))
                    updateString += string.Format("InstallCity > {0} [{1}]\n", installdata.InstallCity, PurchaseID);

                if (UpdateTableField(tableName, "InstallState", installdata.InstallState, "PurchaseID", PurchaseID))
                    updateString += string.Format("InstallState > {0} [{1}]\n", installdata.InstallState, PurchaseID);

                if (UpdateTableField(tableName, "InstallZip", installdata.InstallZip, "PurchaseID", PurchaseID))
                    updateString += string.Format("InstallZip > {0} [{1}]\n", installdata.InstallZip, PurchaseID);

                if (UpdateTableField(tableName, "InstallCountry", installdata.InstallCountry, "PurchaseID", PurchaseID))
                    updateString += string.Format("InstallCountry > {0} [{1}]\n", installdata.InstallCountry, PurchaseID);

                if (UpdateTableField(tableName, "InstallContactName", installdata.InstallContactName, "PurchaseID", PurchaseID))
                    updateString += string.Format("InstallContactName > {0} [{1}]\n", installdata.InstallContactName, PurchaseID);

                if (UpdateTableField(tableName, "InstallContactPhone", installdata.InstallContactPhone, "PurchaseID", PurchaseID))
                    updateString += string.Format("InstallContactPhone > {0} [{1}]\n", installdata.InstallContactPhone, PurchaseID);
            }
            catch (Exception ex)
            {
                // On an exception, the error text lists the columns already written before the
                // failing one, followed by the exception message.
                return string.Format("UpdateInstallAddress Error:\n\n{0}\n\n{1}", updateString, ex.Message);
            }

            // On success the collected log is dropped and an empty string is returned, the same as
            // in the other update methods.
            return string.Empty;
        }
    }
}
