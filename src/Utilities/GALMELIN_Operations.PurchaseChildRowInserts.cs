/*
 * Writes the child rows of a purchase into SQL Server tables: detail lines, parts and their
 * sub-parts, points totals, CAB address data, attached files, install and installer records, and
 * customer records. Every method opens its own SqlConnection from _SQL_Connection_String, builds
 * an INSERT whose table name comes from the caller through EscapeTableName, binds every value as a
 * parameter, and runs one ExecuteNonQuery per row. No method uses a transaction, so rows inserted
 * before an exception stay in the table. Any exception is caught and returned as a string that
 * names the method and gives the exception message, while success returns String.Empty, so callers
 * must test the returned string rather than expect a throw. CreatePurchasesDetailRow is the only
 * method here that chains into others: after each detail row it may call the list-entry writer and
 * the vault-component writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;
using SQLTables;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        /// <summary>
        /// Create new Sql PurchasesDetail.PurchasesDetail By PurchaseID
        /// </summary>
        /// <param name="PurchaseID"></param>
        /// <param name="purchasedetails"></param>
        /// <param name="addXElement"></param>
        /// <param name="tableName"></param>
        /// <returns>
        /// String.Empty = Success
        /// Not null or empty = Error
        /// </returns>
        public static string CreatePurchasesDetailRow(string PurchaseID, List<PurchasesDetailExt> purchasedetails, bool addXElement, string tableName)
        {
            // The try block covers the connection, every detail insert and the follow-up helper
            // calls, so an exception at any detail ends the loop there and returns the error text.
            // Details inserted before that point remain in the table.
            try
            {
                // The connection stays open for the whole loop, and the using block disposes it on
                // both success and failure. The helpers called inside the loop open connections of
                // their own, so their writes are separate from the inserts made on this one.
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    // Each detail produces one INSERT. An empty list opens and closes the
                    // connection, writes nothing and returns String.Empty.
                    foreach (PurchasesDetailExt purchasedetail in purchasedetails)
                    {

                        // The two statements differ only in the XElement column. When addXElement
                        // is false, that column is left out of the column list, so the insert
                        // writes no value to it.
                        if (addXElement)
                        {
                            query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [PartNumber], [Header], [PromoCode], [PromoDiscount], [Description], [Qty], [MSRP], [Discount], [DistributorCost], [TotalCost], [HasCustomItems], [HasThirdPartyItems], [ProductType], [MountingType], [SMInfo], [AgeRange], [PostMaterial], [UseZone], [Components], [XElement], [Surcharge], [Image]) VALUES (@PurchaseID, @PartNumber, @Header, @PromoCode, @PromoDiscount, @Description, @Qty, @MSRP, @Discount, @DistributorCost, @TotalCost, @HasCustomItems, @HasThirdPartyItems, @ProductType, @MountingType, @SMInfo, @AgeRange, @PostMaterial, @UseZone, @Components, @XElement, @Surcharge, @Image)", EscapeTableName(tableName));
                        }
                        else
                        {
                            query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [PartNumber], [Header], [PromoCode], [PromoDiscount], [Description], [Qty], [MSRP], [Discount], [DistributorCost], [TotalCost], [HasCustomItems], [HasThirdPartyItems], [ProductType], [MountingType], [SMInfo], [AgeRange], [PostMaterial], [UseZone], [Components], [Surcharge], [Image]) VALUES (@PurchaseID, @PartNumber, @Header, @PromoCode, @PromoDiscount, @Description, @Qty, @MSRP, @Discount, @DistributorCost, @TotalCost, @HasCustomItems, @HasThirdPartyItems, @ProductType, @MountingType, @SMInfo, @AgeRange, @PostMaterial, @UseZone, @Components, @Surcharge, @Image)", EscapeTableName(tableName));
                        }

                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            // PurchaseID comes from the argument and not from the detail object,
                            // so every row written by one call carries the same purchase.
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID);
                            command.Parameters.AddWithValue("@PartNumber", purchasedetail.PartNumber);
                            command.Parameters.AddWithValue("@Header", purchasedetail.Header);
                            command.Parameters.AddWithValue("@PromoCode", purchasedetail.PromoCode);
                            command.Parameters.AddWithValue("@PromoDiscount", purchasedetail.PromoDiscount);
                            command.Parameters.AddWithValue("@Description", purchasedetail.Description);
                            command.Parameters.AddWithValue("@Qty", purchasedetail.Qty);
                            command.Parameters.AddWithValue("@MSRP", purchasedetail.MSRP);
                            command.Parameters.AddWithValue("@Discount", purchasedetail.Discount);
                            command.Parameters.AddWithValue("@DistributorCost", purchasedetail.DistributorCost);
                            command.Parameters.AddWithValue("@TotalCost", purchasedetail.TotalCost);
                            // Both flags are bound as the strings "1" and "0" rather than as bool
                            // values.
                            command.Parameters.AddWithValue("@HasCustomItems", purchasedetail.HasCustomItems ? "1" : "0");
                            command.Parameters.AddWithValue("@HasThirdPartyItems", purchasedetail.HasThirdPartyItems ? "1" : "0");
                            command.Parameters.AddWithValue("@ProductType", purchasedetail.ProductType);
                            command.Parameters.AddWithValue("@MountingType", purchasedetail.MountingType);
                            command.Parameters.AddWithValue("@SMInfo", purchasedetail.SMInfo);
                            command.Parameters.AddWithValue("@AgeRange", purchasedetail.AgeRange);
                            command.Parameters.AddWithValue("@PostMaterial", purchasedetail.PostMaterial);
                            command.Parameters.AddWithValue("@UseZone", purchasedetail.UseZone);
                            command.Parameters.AddWithValue("@Surcharge", purchasedetail.Surcharge);

                            // Before Components is bound, any entry in ComponentsDictionary whose
                            // Filename or DictionaryKey is empty is given its 1-based position in
                            // the dictionary as that value. This happens only when
                            // ComponentsListString is not empty.
                            if (purchasedetail.ComponentsListString != String.Empty)
                            {
                                // count rises for every entry, including entries whose fields are
                                // already set, so the value written is a position and not a count
                                // of filled entries. For example, with entries A (Filename "x")
                                // and B (Filename empty), B gets Filename "2".
                                int count = 1;
                                foreach (KeyValuePair<string, BasicCompData> kvp in purchasedetail.ComponentsDictionary)
                                {
                                    // The BasicCompData objects are changed in place, so the
                                    // caller's dictionary keeps the filled-in Filename and
                                    // DictionaryKey values after this method returns.
                                    if (kvp.Value.Filename == String.Empty)
                                        kvp.Value.Filename = count.ToString();
                                    if (kvp.Value.DictionaryKey == String.Empty)
                                        kvp.Value.DictionaryKey = count.ToString();
                                    count++;
                                }
                            }

                            // ComponentsListString is bound whether or not it is empty. The
                            // numbering above does not decide whether this parameter is added.
                            command.Parameters.AddWithValue("@Components", purchasedetail.ComponentsListString);

                            // XElement is serialized with ToString only when the flag is set and
                            // the object exists. In every other case the else branch binds an
                            // empty string.
                            if (addXElement && purchasedetail.xElement != null)
                                command.Parameters.AddWithValue("@XElement", purchasedetail.xElement.ToString());
                            else
                            {
                                // When PDU.Instance.DebugBeep is on, each detail that takes the
                                // empty-XElement path plays three falling tones of 800, 600 and
                                // 400 Hz, each lasting 39 ms, before it is inserted.
                                if (PDU.Instance.DebugBeep)
                                {
                                    Console.Beep(800, 39);
                                    Console.Beep(600, 39);
                                    Console.Beep(400, 39);
                                }
                                // The statement built without the XElement column does not
                                // reference @XElement, so in that case this parameter is bound but
                                // never used by the SQL text.
                                command.Parameters.AddWithValue("@XElement", string.Empty);
                            }

                            command.Parameters.AddWithValue("@Image", purchasedetail.Image);

                            // Runs once per detail after every parameter is bound. The list and
                            // vault writes below depend on this row having been inserted first.
                            command.ExecuteNonQuery();
                        }

                        // DeleteListEntriesByPurchaseID clears the whole PurchaseID and then this
                        // detail's list is inserted. A later detail with HasCustomItems therefore
                        // replaces the rows written for an earlier one. The strings returned by
                        // both helpers are not inspected, so a failure there does not change this
                        // method's result.
                        if (purchasedetail.HasCustomItems)
                        {
                            DeleteListEntriesByPurchaseID("Purchases.CustomItems", PurchaseID);

                            CreateListEntriesByPurchaseID("Purchases.CustomItems", purchasedetail.CustomItemsList, PurchaseID);
                        }

                        // Follows the same delete-then-insert pattern for third-party entries,
                        // scoped to the whole PurchaseID and run once for each detail that has the
                        // flag set.
                        if (purchasedetail.HasThirdPartyItems)
                        {
                            DeleteListEntriesByPurchaseID("Purchases.ThirdPartyItems", PurchaseID);

                            CreateListEntriesByPurchaseID("Purchases.ThirdPartyItems", purchasedetail.ThirdPartyList, PurchaseID);
                        }

                        // Runs for each detail with a non-empty ComponentsListString, always with
                        // revision "0". The helper reads back every detail stored for the
                        // purchase, including rows inserted earlier in this loop, and inserts a
                        // vault row for each one.
                        if (purchasedetail.ComponentsListString != String.Empty)
                            CreateVaultComponentsByPurchaseID("PurchaseVault.Components", "0", PurchaseID);
                    }
                }
            }
            catch (Exception e)
            {
                // Any non-empty return is a failure. The text is "CreatePurchasesDetailRow
                // Error:", two newlines, and the exception message.
                return String.Format("CreatePurchasesDetailRow Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Create new PurchaseVault.Components Entry for given Purchase Entries
        /// Called from CreatePurchasesDetailRow()
        /// </summary>
        /// <param name="rev"></param>
        /// <param name="PurchaseID"></param>
        /// <returns>
        /// Returns String.Empty for success
        /// </returns>
        public static string CreateVaultComponentsByPurchaseID(string tableName, string rev, string PurchaseID)
        {
            // Detail rows are read back from the database rather than passed in, so the vault rows
            // reflect what is stored at the moment of the call.
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = String.Empty;

                    // The source table is fixed as "PurchasesDetail" here, whatever tableName the
                    // detail writer used. The four flags are passed through as given.
                    List<PurchasesDetailExt> lPurchasedetails = GetPurchasesDetails("PurchasesDetail", PurchaseID, true, false, false, false);
                    // A null result is retried after Utilities.ThreadDelay. There is no retry
                    // count, so the loop ends only when GetPurchasesDetails returns a non-null
                    // list.
                    while (lPurchasedetails == null)
                    {
                        Utilities.ThreadDelay();
                        lPurchasedetails = GetPurchasesDetails("PurchasesDetail", PurchaseID, true, false, false, false);
                    }

                    // An empty but non-null list inserts nothing and returns String.Empty.
                    foreach (PurchasesDetailExt purchasedetail in lPurchasedetails)
                    {
                        // Each stored detail produces one vault row. The query text is the same on
                        // every pass, because the table name does not change.
                        query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [DetailID], [Revision], [CompCount], [Components]) VALUES (@PurchaseID, @DetailID, @Revision, @CompCount, @Components)", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID);
                            // DetailID is the ID read back from the stored detail, and it links
                            // the vault row to that detail row.
                            command.Parameters.AddWithValue("@DetailID", purchasedetail.ID);
                            // The revision is stored exactly as given. CreatePurchasesDetailRow
                            // always passes "0".
                            command.Parameters.AddWithValue("@Revision", rev);
                            // CompCount is the number of dictionary entries, so three components
                            // give 3. The Components column takes ComponentsString, not the
                            // ComponentsListString that the detail row stores.
                            command.Parameters.AddWithValue("@CompCount", purchasedetail.ComponentsDictionary.Count);
                            command.Parameters.AddWithValue("@Components", purchasedetail.ComponentsString);

                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreateVaultComponentsByPurchaseID Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Inserts one row per string into tableName, pairing PurchaseID with the string in the
        /// Filename column. Duplicate strings produce duplicate rows, and an empty list writes
        /// nothing and returns String.Empty.
        /// </summary>
        public static string CreateListEntriesByPurchaseID(string tableName, List<string> list, string PurchaseID)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = String.Empty;

                    foreach (string v in list)
                    {
                        // The text is rebuilt on every pass but never changes, since only the
                        // parameter values vary per row.
                        query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Filename]) VALUES (@PurchaseID, @Filename)", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            // All rows from one call share the PurchaseID argument. Existing rows
                            // for that purchase are not removed here, so callers that want
                            // replacement delete them first, as CreatePurchasesDetailRow does.
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID);
                            command.Parameters.AddWithValue("@Filename", v);

                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreateListEntriesByPurchaseID Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Create new Sql PurchasesParts.PurchasesParts By PurchaseID
        /// </summary>
        /// <param name="PurchaseID"></param>
        /// <param name="purchaseparts"></param>
        /// <param name="tableName"></param>
        /// <returns>
        /// String.Empty = Success
        /// Not null or empty = Error
        /// </returns>
        public static string CreatePurchasesPartsRow(string PurchaseID, List<PurchasesPartsExt> purchaseparts, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    // Each part produces one row. Sub-parts are not written here;
                    // CreatePurchasesPartsDetailRow writes them from the same kind of list.
                    foreach (PurchasesPartsExt purchasepart in purchaseparts)
                    {
                        query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [PartID], [PartNumber], [PromoCode], [Description], [Manufacturer], [Material], [Color], [Qty], [MSRP], [Discount], [DistributorCost], [TotalCost], [Custom], [ThirdParty], [BackOrdered], [Surcharge]) VALUES (@PurchaseID, @PartID, @PartNumber, @PromoCode, @Description, @Manufacturer, @Material, @Color, @Qty, @MSRP, @Discount, @DistributorCost, @TotalCost, @Custom, @ThirdParty, @BackOrdered, @Surcharge)", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID);
                            // PartID comes from the part object, while PurchaseID comes from the
                            // argument for every row.
                            command.Parameters.AddWithValue("@PartID", purchasepart.PartID);
                            command.Parameters.AddWithValue("@PartNumber", purchasepart.PartNumber);
                            command.Parameters.AddWithValue("@PromoCode", purchasepart.PromoCode);
                            command.Parameters.AddWithValue("@Description", purchasepart.Description);
                            command.Parameters.AddWithValue("@Manufacturer", purchasepart.Manufacturer);
                            command.Parameters.AddWithValue("@Material", purchasepart.Material);
                            command.Parameters.AddWithValue("@Color", purchasepart.Color);
                            command.Parameters.AddWithValue("@Qty", purchasepart.Qty);
                            command.Parameters.AddWithValue("@MSRP", purchasepart.MSRP);
                            // Discount has "%" removed, so "15%" becomes "15". DistributorCost and
                            // TotalCost lose only "$", so "$1,200.00" becomes "1,200.00" and keeps
                            // its comma. All three must be non-null strings, because Replace on
                            // null throws, and that exception is caught and returned as the error
                            // text.
                            command.Parameters.AddWithValue("@Discount", purchasepart.Discount.Replace("%", String.Empty));
                            command.Parameters.AddWithValue("@DistributorCost", purchasepart.DistributorCost.Replace("$", String.Empty));
                            command.Parameters.AddWithValue("@TotalCost", purchasepart.TotalCost.Replace("$", String.Empty));
                            // Custom, ThirdParty and Backordered are bound as the strings "1" and
                            // "0".
                            command.Parameters.AddWithValue("@Custom", purchasepart.Custom ? "1" : "0");
                            command.Parameters.AddWithValue("@ThirdParty", purchasepart.ThirdParty ? "1" : "0");
                            command.Parameters.AddWithValue("@BackOrdered", purchasepart.Backordered ? "1" : "0");
                            // Surcharge is bound as it is, with no symbol stripping, unlike the
                            // cost fields above.
                            command.Parameters.AddWithValue("@Surcharge", purchasepart.Surcharge);

                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreatePurchasesPartsRow Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Create new Sql PurchasesParts.PurchasesPartsDetail By PurchaseID
        /// </summary>
        /// <param name="PurchaseID"></param>
        /// <param name="Parts"></param>
        /// <param name="tableName"></param>
        /// <returns>
        /// String.Empty = Success
        /// Not null or empty = Error
        /// </returns>
        public static string CreatePurchasesPartsDetailRow(string PurchaseID, List<PurchasesPartsExt> Parts, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    // The outer loop walks the parts and the inner loop walks each part's
                    // SubPartsExt, writing one row per sub-part. A part with no sub-parts adds
                    // nothing.
                    foreach (PurchasesPartsExt part in Parts)
                    {
                        foreach (PurchasesPartsDetailExt Subpart in part.SubPartsExt)
                        {
                            query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [ParentPartID], [ParentPartNum], [PartNumber], [Description], [Material], [Color], [Qty], [MSRP], [Discount], [DistributorCost], [TotalCost], [ThirdParty]) VALUES (@PurchaseID, @ParentPartID, @ParentPartNum, @PartNumber, @Description, @Material, @Color, @Qty, @MSRP, @Discount, @DistributorCost, @TotalCost, @ThirdParty)", EscapeTableName(tableName));
                            using (SqlCommand command = new SqlCommand(query, conn))
                            {
                                command.Parameters.AddWithValue("@PurchaseID", PurchaseID);
                                // ParentPartID and ParentPartNum are taken from the sub-part
                                // itself, not from the enclosing part in the outer loop.
                                command.Parameters.AddWithValue("@ParentPartID", Subpart.ParentPartID);
                                command.Parameters.AddWithValue("@ParentPartNum", Subpart.ParentPartNum);
                                command.Parameters.AddWithValue("@PartNumber", Subpart.PartNumber);
                                command.Parameters.AddWithValue("@Description", Subpart.Description);
                                command.Parameters.AddWithValue("@Material", Subpart.Material);
                                command.Parameters.AddWithValue("@Color", Subpart.Color);
                                command.Parameters.AddWithValue("@Qty", Subpart.Qty);
                                command.Parameters.AddWithValue("@MSRP", Subpart.MSRP);
                                // Unlike CreatePurchasesPartsRow, Discount, DistributorCost and
                                // TotalCost are bound without stripping "%" or "$". ThirdParty is
                                // bound directly instead of being mapped to "1" or "0".
                                command.Parameters.AddWithValue("@Discount", Subpart.Discount);
                                command.Parameters.AddWithValue("@DistributorCost", Subpart.DistributorCost);
                                command.Parameters.AddWithValue("@TotalCost", Subpart.TotalCost);
                                command.Parameters.AddWithValue("@ThirdParty", Subpart.ThirdParty);

                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreatePurchasesPartsDetailRow Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Creates new Purchases.PointsData Entry for given PurchaseID
        /// Remove "if" statement if you don't want the entry unless the purchase has points  
        /// </summary>
        /// <param name="purchase"></param>
        /// <returns></returns>
        public static string CreatePurchasesPointsData(PurchaseManager.DataStructures.PurchasesExt purchase, string tableName)
        {
            // When TotalPoints is zero or negative, nothing is written and String.Empty is
            // returned, the same value as success.
            if (purchase.TotalPoints > 0)
            {
                try
                {
                    using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                    {
                        conn.Open();

                        string query = string.Empty;

                        // Only the assignment is inside the loop body, and the text is the same on
                        // every pass. The command below runs once after the loop.
                        foreach (PointsData pointsData in purchase.PointsDictionary.Values)
                            query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [TotalPoints], [SpentPoints], [PointsAvailable], [PointSavings], [PointItemsList]) VALUES (@PurchaseID, @TotalPoints, @SpentPoints, @PointsAvailable, @PointSavings, @PointItemsList)", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            // Every value comes from the purchase object and none from the
                            // PointsData entries, so at most one row is written per call.
                            // PointItemsList is stored in its string form.
                            command.Parameters.AddWithValue("@PurchaseID", purchase.PurchaseID);
                            command.Parameters.AddWithValue("@TotalPoints", purchase.TotalPoints);
                            command.Parameters.AddWithValue("@SpentPoints", purchase.SpentPoints);
                            command.Parameters.AddWithValue("@PointsAvailable", purchase.PointsAvailable);
                            command.Parameters.AddWithValue("@PointSavings", purchase.PointSavings);
                            command.Parameters.AddWithValue("@PointItemsList", purchase.PointItemsListString);

                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    return String.Format("CreatePurchasesPointsData Error:\n\n{0}", e.Message);
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Create new Purchases.PurchasesCABData for given PurchaseID
        /// </summary>
        /// <param name="purchase"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static string CreatePurchasesCABData(PurchaseManager.DataStructures.PurchasesExt purchase, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    // Writes a single row per call with no loop, taking all address and contact
                    // values from purchase.CABData.
                    query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [CustomerOrgName], [AddressLine1], [AddressLine2], [City], [State], [Zip], [Country], [CustomerName], [CustomerPhone], [CustomerEmail]) VALUES (@PurchaseID, @CustomerOrgName, @AddressLine1, @AddressLine2, @City, @State, @Zip, @Country, @CustomerName, @CustomerPhone, @CustomerEmail)", EscapeTableName(tableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        // PurchaseID comes from the purchase object, because this overload takes
                        // no separate ID argument.
                        command.Parameters.AddWithValue("@PurchaseID", purchase.PurchaseID);
                        command.Parameters.AddWithValue("@CustomerOrgName", purchase.CABData.CustomerOrgName);
                        command.Parameters.AddWithValue("@AddressLine1", purchase.CABData.AddressLine1);
                        command.Parameters.AddWithValue("@AddressLine2", purchase.CABData.AddressLine2);
                        command.Parameters.AddWithValue("@City", purchase.CABData.City);
                        command.Parameters.AddWithValue("@State", purchase.CABData.State);
                        command.Parameters.AddWithValue("@Zip", purchase.CABData.Zip);
                        command.Parameters.AddWithValue("@Country", purchase.CABData.Country);
                        command.Parameters.AddWithValue("@CustomerName", purchase.CABData.CustomerName);
                        command.Parameters.AddWithValue("@CustomerPhone", purchase.CABData.CustomerPhone);
                        command.Parameters.AddWithValue("@CustomerEmail", purchase.CABData.CustomerEmail);

                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreatePurchasesCABData Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Writes one row per dictionary value. The keys are not stored, and an empty dictionary
        /// writes nothing and returns String.Empty.
        /// </summary>
        public static string CreatePurchasesAttachedFilesRow(string PurchaseID, Dictionary<string, FileAttachmentInfoExt> Files, string tableName)
        {
            try
            {
                // Server time is fetched once before the connection opens, so every file row in
                // the call shares one timestamp. An exception from that call is caught like any
                // other.
                DateTime date = GetSQLServerTime();

                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    foreach (FileAttachmentInfoExt file in Files.Values)
                    {
                        query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Date], [Filename], [FileSize], [DirectoryName]) VALUES (@PurchaseID, @Date, @Filename, @FileSize, @DirectoryName)", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID);
                            // DateTime.ToString uses the current culture's format, so the stored
                            // text depends on the culture of the machine running this code.
                            command.Parameters.AddWithValue("@Date", date.ToString());
                            command.Parameters.AddWithValue("@Filename", file.Filename);
                            command.Parameters.AddWithValue("@FileSize", file.FileSize);
                            command.Parameters.AddWithValue("@DirectoryName", file.DirectoryName);

                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreatePurchasesAttachedFilesRow Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Behaves like the dictionary overload but iterates a list, so a file that appears twice
        /// produces two rows.
        /// </summary>
        public static string CreatePurchasesAttachedFilesRow(string PurchaseID, List<FileAttachmentInfoExt> Files, string tableName)
        {
            try
            {
                // As in the other overload, one server timestamp is taken for the whole batch
                // before any insert runs.
                DateTime date = GetSQLServerTime();

                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    foreach (FileAttachmentInfoExt file in Files)
                    {
                        query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Date], [Filename], [FileSize], [DirectoryName]) VALUES (@PurchaseID, @Date, @Filename, @FileSize, @DirectoryName)", EscapeTableName(tableName));

                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", PurchaseID);
                            // The date is sent as culture-formatted text, the same as in the
                            // dictionary overload.
                            command.Parameters.AddWithValue("@Date", date.ToString());
                            command.Parameters.AddWithValue("@Filename", file.Filename);
                            command.Parameters.AddWithValue("@FileSize", file.FileSize);
                            command.Parameters.AddWithValue("@DirectoryName", file.DirectoryName);

                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreatePurchasesAttachedFilesRow Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Create new Sql Purchases.PurchasesInstall By PurchaseID
        /// </summary>
        /// <param name="InstallData"></param>
        /// <param name="tableName"></param>
        /// <returns>
        /// String.Empty = Success
        /// Not null or empty = Error
        /// </returns>
        public static string CreatePurchasesInstallRow(PurchasesInstall InstallData, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    // Only an empty string triggers the default table name. A null tableName is
                    // passed to EscapeTableName unchanged.
                    if (tableName == String.Empty)
                        tableName = "PurchasesInstall";

                    // Writes a single install row per call.
                    query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Date], [InstallName], [InstallAddress1], [InstallAddress2], [InstallCity], [InstallState], [InstallZip], [InstallCountry], [InstallContactName], [InstallContactPhone], [InstallType]) VALUES (@PurchaseID, @Date, @InstallName, @InstallAddress1, @InstallAddress2, @InstallCity, @InstallState, @InstallZip, @InstallCountry, @InstallContactName, @InstallContactPhone, @InstallType)", EscapeTableName(tableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@PurchaseID", InstallData.PurchaseID);
                        // The Date value comes from InstallData and not from the server clock,
                        // unlike the attached-file writers.
                        command.Parameters.AddWithValue("@Date", InstallData.Date);
                        command.Parameters.AddWithValue("@InstallName", InstallData.InstallName);
                        command.Parameters.AddWithValue("@InstallAddress1", InstallData.InstallAddress1);
                        command.Parameters.AddWithValue("@InstallAddress2", InstallData.InstallAddress2);
                        command.Parameters.AddWithValue("@InstallCity", InstallData.InstallCity);
                        command.Parameters.AddWithValue("@InstallState", InstallData.InstallState);
                        command.Parameters.AddWithValue("@InstallZip", InstallData.InstallZip);
                        command.Parameters.AddWithValue("@InstallCountry", InstallData.InstallCountry);
                        command.Parameters.AddWithValue("@InstallContactName", InstallData.InstallContactName);
                        command.Parameters.AddWithValue("@InstallContactPhone", InstallData.InstallContactPhone);
                        command.Parameters.AddWithValue("@InstallType", InstallData.InstallType);

                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreatePurchasesInstallRow Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Create new Purchases.PurchasesInstaller by PurchaseID
        /// </summary>
        /// <param name="InstallerData"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static string CreatePurchasesInstallerRow(DataStructures.PurchaseInstaller InstallerData, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    // An empty string falls back to "PurchasesInstaller"; null is not replaced.
                    if (tableName == String.Empty)
                        tableName = "PurchasesInstaller";


                    query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Date], [InstallerCompanyName], [InstallerAddress1], [InstallerAddress2], [InstallerCity], [InstallerState], [InstallerZip], [InstallerCountry], [InstallerContactName], [InstallerContactPhone], [InstallerContactCell], [InstallerContactFax], [InstallerContactEmail]) VALUES (@PurchaseID, @Date, @InstallerCompanyName, @InstallerAddress1, @InstallerAddress2, @InstallerCity, @InstallerState, @InstallerZip, @InstallerCountry, @InstallerContactName, @InstallerContactPhone, @InstallerContactCell, @InstallerContactFax, @InstallerContactEmail)", EscapeTableName(tableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@PurchaseID", InstallerData.PurchaseID);
                        // The Date value is taken from InstallerData as supplied by the caller.
                        command.Parameters.AddWithValue("@Date", InstallerData.Date);
                        command.Parameters.AddWithValue("@InstallerCompanyName", InstallerData.InstallerCompanyName);
                        command.Parameters.AddWithValue("@InstallerAddress1", InstallerData.InstallerAddress1);
                        command.Parameters.AddWithValue("@InstallerAddress2", InstallerData.InstallerAddress2);
                        command.Parameters.AddWithValue("@InstallerCity", InstallerData.InstallerCity);
                        command.Parameters.AddWithValue("@InstallerState", InstallerData.InstallerState);
                        command.Parameters.AddWithValue("@InstallerZip", InstallerData.InstallerZip);
                        command.Parameters.AddWithValue("@InstallerCountry", InstallerData.InstallerCountry);
                        command.Parameters.AddWithValue("@InstallerContactName", InstallerData.InstallerContactName);
                        command.Parameters.AddWithValue("@InstallerContactPhone", InstallerData.InstallerContactPhone);
                        command.Parameters.AddWithValue("@InstallerContactCell", InstallerData.InstallerContactCell);
                        command.Parameters.AddWithValue("@InstallerContactFax", InstallerData.InstallerContactFax);
                        command.Parameters.AddWithValue("@InstallerContactEmail", InstallerData.InstallerContactEmail);

                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreatePurchasesInstallerRow Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }

        /// <summary>
        /// Create new Purchases.PurchasesCustomer by PurchaseID
        /// </summary>
        /// <param name="ci"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static string CreatePurchasesCustomerRow(DataStructures.CustomerInformation ci, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    string query = string.Empty;

                    // An empty string falls back to "PurchasesCustomer"; null is not replaced.
                    if (tableName == String.Empty)
                        tableName = "PurchasesCustomer";

                    query = String.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Date], [Organization], [CustomerName], [Address1], [Address2], [City], [State], [Zip], [Country], [Phone], [Fax], [Email]) VALUES (@PurchaseID, @Date, @Organization, @CustomerName, @Address1, @Address2, @City, @State, @Zip, @Country, @Phone, @Fax, @Email)", EscapeTableName(tableName));

                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        // PurchaseID and Date both come from the CustomerInformation object, so
                        // the caller must set them before this call.
                        command.Parameters.AddWithValue("@PurchaseID", ci.PurchaseID);
                        command.Parameters.AddWithValue("@Date", ci.Date);
                        command.Parameters.AddWithValue("@Organization", ci.Organization);
                        command.Parameters.AddWithValue("@CustomerName", ci.CustomerName);
                        command.Parameters.AddWithValue("@Address1", ci.Address1);
                        command.Parameters.AddWithValue("@Address2", ci.Address2);
                        command.Parameters.AddWithValue("@City", ci.City);
                        command.Parameters.AddWithValue("@State", ci.State);
                        command.Parameters.AddWithValue("@Zip", ci.Zip);
                        command.Parameters.AddWithValue("@Country", ci.Country);
                        command.Parameters.AddWithValue("@Phone", ci.Phone);
                        command.Parameters.AddWithValue("@Fax", ci.Fax);
                        command.Parameters.AddWithValue("@Email", ci.Email);

                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                return String.Format("CreatePurchasesCustomerRow Error:\n\n{0}", e.Message);
            }

            return String.Empty;
        }
    }
}
