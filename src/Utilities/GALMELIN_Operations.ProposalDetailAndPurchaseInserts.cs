/*
 * Writes proposal and purchase records into SQL Server tables whose names the caller passes in.
 * Each public method opens its own connection from _SQL_Connection_String and builds an INSERT
 * whose table name is bracket-escaped by QuoteIdentifier and whose values are bound as parameters.
 * Exceptions are caught, so each method reports its outcome as a string: empty on success, or a
 * message prefixed with the method's name on failure. The proposal methods insert structure detail
 * rows, attached-file and KCD-file records, hyperlinks and notes. The purchase methods insert the
 * main purchase row after a uniqueness check, then its CC email rows and any backordered part
 * lines. No transaction spans the inserts in a loop, so a failure partway through leaves the rows
 * already written in place.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using PurchaseManager.DataStructures;
using System.IO;
using System.Diagnostics;
using SQLTables;
using Microsoft.Win32;
using static PurchaseManager.DataStructures.PDU;

#endregion



namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        // Escapes a table name for use inside [ ] brackets
        private static string QuoteIdentifier(string name)
        {
            // Doubling each closing bracket keeps the name from ending the [ ] quoting early; for
            // example "a]b" becomes "a]]b", which SQL Server reads back as the identifier a]b
            // inside "[a]]b]".
            return name == null ? null : name.Replace("]", "]]");
        }
		
		#region Proposal Ops

        // Creates new rows in the given proposal details table
        public static string CreateProposalDetails(DesignServicesData proposal, string tableName)
        {
            // Any failure is turned into the returned message, including a NullReferenceException
            // from trimming a null field; rows inserted by earlier passes of the loop stay in the
            // table.
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    var sqlCmd = string.Empty;

                    // The empty dictionary is always replaced by one of the two branches. The test
                    // upper-cases the table name first, so "proposaldetails_kcd" selects
                    // DesignTabDataList, while a name without KCD in any case selects
                    // ManualStructuresList.
                    var designTabData = new Dictionary<string, DesignTabData>();
                    if (tableName.ToUpper().Contains("KCD"))
                        designTabData = proposal.DesignTabDataList;
                    else
                        designTabData = proposal.ManualStructuresList;

                    // One INSERT runs per entry, and only the entry's Value is read. An empty
                    // dictionary inserts nothing and still returns the empty success string.
                    foreach (var dtd in designTabData)
                    {
                        // The statement text is identical on every pass; only the parameter values
                        // below change from row to row.
                        sqlCmd = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [StructureNum], [SystemType], [InstallationType], [PostMaterial], [UZ_Width], [UZ_Length], [SurfacingType], [SurfacingDepth], [AgeRange], [StructureBudget], [ColorScheme], [Price], [PDVersion], [Notes], [Origin]) VALUES (@ProposalNum, @StructureNum, @SystemType, @InstallationType, @PostMaterial, @UZ_Width, @UZ_Length, @SurfacingType, @SurfacingDepth, @AgeRange, @StructureBudget, @ColorScheme, @Price, @PDVersion, @Notes, @Origin)",
                            QuoteIdentifier(tableName));

                        // These system types always use steel posts
                        var listOfForcedToSteel = new List<string> { "RV5", "RH5", "RH3" };
                        // The match is exact and case-sensitive and runs on the untrimmed
                        // SystemType, so " RV5" is not forced. The assignment changes the
                        // DesignTabData object held by the proposal, so the caller sees "Steel"
                        // afterwards as well.
                        if (listOfForcedToSteel.Contains(dtd.Value.SystemType))
                        {
                            dtd.Value.PostMaterial = "Steel";
                        }

                        using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                        {
                            // Every string field except Notes is trimmed before binding. A null in
                            // any of those fields throws here, which ends the loop and returns an
                            // error message.
                            cmd.Parameters.AddWithValue("@ProposalNum", proposal.ProposalNum.Trim());
                            cmd.Parameters.AddWithValue("@StructureNum", dtd.Value.StructureNumber.Trim());
                            cmd.Parameters.AddWithValue("@SystemType", dtd.Value.SystemType.Trim());
                            cmd.Parameters.AddWithValue("@InstallationType", dtd.Value.InstallationType.Trim());
                            cmd.Parameters.AddWithValue("@PostMaterial", dtd.Value.PostMaterial.Trim());
                            cmd.Parameters.AddWithValue("@UZ_Width", dtd.Value.UseZoneWidth.Trim());
                            cmd.Parameters.AddWithValue("@UZ_Length", dtd.Value.UseZoneLength.Trim());
                            cmd.Parameters.AddWithValue("@SurfacingType", dtd.Value.SurfacingType.Trim());
                            cmd.Parameters.AddWithValue("@SurfacingDepth", dtd.Value.SurfacingDepth.Trim());
                            cmd.Parameters.AddWithValue("@AgeRange", dtd.Value.AgeRange.Trim());
                            cmd.Parameters.AddWithValue("@StructureBudget", dtd.Value.Budget.Trim());
                            cmd.Parameters.AddWithValue("@ColorScheme", dtd.Value.ColorScheme.Trim());
                            // Price is bound as its ToString text, so the parameter is inferred as
                            // a string rather than a number.
                            cmd.Parameters.AddWithValue("@Price", dtd.Value.Price.ToString());
                            cmd.Parameters.AddWithValue("@PDVersion", dtd.Value.PDVersion.Trim());
                            cmd.Parameters.AddWithValue("@Notes", dtd.Value.Notes);
                            // Every row written by this method is marked with the fixed origin
                            // "PM".
                            cmd.Parameters.AddWithValue("@Origin", "PM");

                            cmd.ExecuteNonQuery();
                        }

                    }

                    // An empty string is the success signal that every method in this file
                    // returns.
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                // The error prefix repeats the same case-insensitive KCD test, so the message
                // shows which list was being written.
                if (tableName.ToUpper().Contains("KCD"))
                    return string.Format("CreateProposalDetails.KCD Error: {0}", ex.Message);
                else
                    return string.Format("CreateProposalDetails Error: {0}", ex.Message);
            }
        }

        // Creates new rows in ProposalAttachedFiles
        // Does NOT upload files
        public static string CreateProposalAttachedFiles(DesignServicesData proposal, string tableName)
        {
            // Each value in proposal.AttachedFiles becomes one row; the dictionary keys are not
            // used. Only the records are written, as the header comment notes.
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    var sqlCmd = string.Empty;

                    foreach (var fileData in proposal.AttachedFiles.Values)
                    {
                        sqlCmd = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [Date], [Filename], [FileSize], [DirectoryName], [Origin], [VisibleTo]) VALUES (@ProposalNum, @Date, @Filename, @FileSize, @DirectoryName, @Origin, @VisibleTo)",
                            QuoteIdentifier(tableName));

                        using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                        {
                            cmd.Parameters.AddWithValue("@ProposalNum", proposal.ProposalNum);

                            // Server time is fetched again for every file, so rows written by one
                            // call can carry slightly different times.
                            var curDate = GetSQLServerTime();
                            // The date is built as month/day/year followed by TimeOfDay, with no
                            // zero padding. March 7 at 2:05:09.5 PM gives text that starts "3/7/"
                            // and ends " 14:05:09.5000000", because the default TimeSpan format
                            // includes fractional seconds when they are nonzero.
                            var dateString = string.Format("{0}/{1}/{2} {3}", curDate.Month, curDate.Day, curDate.Year, curDate.TimeOfDay);
                            cmd.Parameters.AddWithValue("@Date", dateString);

                            // Only null triggers these fallbacks: a null file size is stored as
                            // "0", while an empty string passes through unchanged.
                            cmd.Parameters.AddWithValue("@Filename", fileData.Filename != null ? fileData.Filename : "Unknown Filename");
                            cmd.Parameters.AddWithValue("@FileSize", fileData.FileSize != null ? fileData.FileSize : "0");
                            cmd.Parameters.AddWithValue("@DirectoryName", fileData.DirectoryName != null ? fileData.DirectoryName : "Unknown Directory");
                            cmd.Parameters.AddWithValue("@Origin", "PM");
                            // Rows from this bulk method are always visible to "All", unlike the
                            // single-file methods, which take VisibleTo from the attachment info.
                            cmd.Parameters.AddWithValue("@VisibleTo", "All");

                            cmd.ExecuteNonQuery();
                        }
                    }

                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return string.Format("CreateProposalAttachedFiles Error: {0}", ex.Message);
            }
        }

        // Puts new attached file info in database
        public static string CreateNewProposalAttachedFile(string proposalNum, FileAttachmentInfoExt fai, string tableName)
        {
            // This inserts a single record with the same columns and fallbacks as
            // CreateProposalAttachedFiles, for one FileAttachmentInfoExt instead of a whole
            // proposal.
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    var sqlCmd = string.Empty;

                    sqlCmd = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [Date], [Filename], [FileSize], [DirectoryName], [Origin], [VisibleTo]) VALUES (@ProposalNum, @Date, @Filename, @FileSize, @DirectoryName, @Origin, @VisibleTo)",
                        QuoteIdentifier(tableName));

                    using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                    {
                        cmd.Parameters.AddWithValue("@ProposalNum", proposalNum);

                        var curDate = GetSQLServerTime();
                        var dateString = string.Format("{0}/{1}/{2} {3}", curDate.Month, curDate.Day, curDate.Year, curDate.TimeOfDay);
                        cmd.Parameters.AddWithValue("@Date", dateString);

                        cmd.Parameters.AddWithValue("@Filename", fai.Filename != null ? fai.Filename : "Unknown Filename");
                        cmd.Parameters.AddWithValue("@FileSize", fai.FileSize != null ? fai.FileSize : "0");
                        cmd.Parameters.AddWithValue("@DirectoryName", fai.DirectoryName != null ? fai.DirectoryName : "Unknown Directory");
                        cmd.Parameters.AddWithValue("@Origin", "PM");
                        // Only an empty string maps to "All"; a null VisibleTo is bound as null.
                        cmd.Parameters.AddWithValue("@VisibleTo", fai.VisibleTo == "" ? "All" : fai.VisibleTo);

                        cmd.ExecuteNonQuery();
                    }

                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return string.Format("CreateNewProposalAttachedFile Error: {0}", ex.Message);
            }
        }

        // Puts new KCD file info in database
        public static string CreateNewProposalKCDFile(string proposalNum, FileAttachmentInfoExt fai, string tableName)
        {
            // This runs the same INSERT and binds the same values as
            // CreateNewProposalAttachedFile. The tableName argument decides where the row lands,
            // and the error prefix differs.
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    var sqlCmd = string.Empty;

                    sqlCmd = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [Date], [Filename], [FileSize], [DirectoryName], [Origin], [VisibleTo]) VALUES (@ProposalNum, @Date, @Filename, @FileSize, @DirectoryName, @Origin, @VisibleTo)",
                        QuoteIdentifier(tableName));

                    using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                    {
                        cmd.Parameters.AddWithValue("@ProposalNum", proposalNum);

                        var curDate = GetSQLServerTime();
                        var dateString = string.Format("{0}/{1}/{2} {3}", curDate.Month, curDate.Day, curDate.Year, curDate.TimeOfDay);
                        cmd.Parameters.AddWithValue("@Date", dateString);

                        cmd.Parameters.AddWithValue("@Filename", fai.Filename != null ? fai.Filename : "Unknown Filename");
                        cmd.Parameters.AddWithValue("@FileSize", fai.FileSize != null ? fai.FileSize : "0");
                        cmd.Parameters.AddWithValue("@DirectoryName", fai.DirectoryName != null ? fai.DirectoryName : "Unknown Directory");
                        cmd.Parameters.AddWithValue("@Origin", "PM");
                        // This applies the same rule as the attached-file version: an empty
                        // VisibleTo is stored as "All", and any other value is kept as given.
                        cmd.Parameters.AddWithValue("@VisibleTo", fai.VisibleTo == "" ? "All" : fai.VisibleTo);

                        cmd.ExecuteNonQuery();
                    }

                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return string.Format("CreateNewProposalKCDFile Error: {0}", ex.Message);
            }
        }

        // Puts new Proposal Hyperlink info in ProposalHyperlinks table
        public static string CreateNewProposalHyperlink(string proposalNum, HyperlinkType HL, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    var sqlCmd = string.Empty;

                    sqlCmd = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [Name], [Hyperlink], [VisibleTo]) VALUES (@ProposalNum, @Name, @Hyperlink, @VisibleTo)",
                        QuoteIdentifier(tableName));

                    // All four values come straight from the HyperlinkType object, with no
                    // trimming or null fallback.
                    using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                    {
                        cmd.Parameters.AddWithValue("@ProposalNum", HL.Key);
                        cmd.Parameters.AddWithValue("@Name", HL.Name);
                        cmd.Parameters.AddWithValue("@Hyperlink", HL.Hyperlink);
                        cmd.Parameters.AddWithValue("@VisibleTo", HL.VisibleTo);

                        cmd.ExecuteNonQuery();
                    }

                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return string.Format("CreateNewProposalHyperlink Error: {0}", ex.Message);
            }
        }

        // Creates a new row in DesignServicesNotes
        public static string CreateProposalNotes(DesignServicesData proposal, string tableName)
        {
            // Writes one notes row per call holding the proposal's internal and distributor notes.
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    var sqlCmd = string.Empty;

                    sqlCmd = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [InternalNotes], [DistributorNotes]) VALUES (@ProposalNum, @InternalNotes, @DistributorNotes)",
                        QuoteIdentifier(tableName));

                    using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                    {
                        // Unlike CreateProposalDetails, nothing here is trimmed; the values are
                        // bound exactly as they are held on the proposal.
                        cmd.Parameters.AddWithValue("@ProposalNum", proposal.ProposalNum);
                        cmd.Parameters.AddWithValue("@InternalNotes", proposal.InternalNotes);
                        cmd.Parameters.AddWithValue("@DistributorNotes", proposal.DistributorNotes);

                        cmd.ExecuteNonQuery();
                    }

                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return string.Format("CreateProposalNotes Error: {0}", ex.Message);
            }
        }
        #endregion

        #region Purchase Ops
        /// <summary>
        /// Inserts one purchase row, but only when its PurchaseID, and for most tables its
        /// ProjectNumber, is not already present. After a successful insert it writes every CC
        /// entry to the CC table. It returns an empty string on success, or an error message
        /// listing each duplicate or the database error.
        /// </summary>
        public static string CreatePurchasesRow(PurchasesExt purchase, string tableName)
        {
            var purchaseUniqueKeys = GetPurchaseUniqueKeys(tableName);

            // As long as the key lookup returns null, it waits with Utilities.ThreadDelay and asks
            // again, so the method does not continue until a key set is returned.
            while (purchaseUniqueKeys == null)
            {
                Utilities.ThreadDelay();

                purchaseUniqueKeys = GetPurchaseUniqueKeys(tableName);
            }

            // PurchaseID must never repeat, whatever the table.
            var isPurchaseIDUnique = !purchaseUniqueKeys.ExistingPurchaseIDs.Contains(purchase.PurchaseID);

            // The ProjectNumber check is skipped for tables whose names contain ".Cancelled" or
            // ".Saved", matched case-sensitively. For example, "Purchases.Saved" accepts a project
            // number that already exists, while "Purchases" rejects it.
            var isProjectNumUniqueCheck =
                (tableName.Contains(".Cancelled") || tableName.Contains(".Saved")) ||
                !purchaseUniqueKeys.ExistingProjectNumbers.Contains(purchase.ProjectNumber);

            if (isPurchaseIDUnique && isProjectNumUniqueCheck)
            {
                try
                {
                    using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                    {
                        conn.Open();

                        var sqlCmd = string.Empty;

                        // An empty table name falls back to "Purchases" for the INSERT.
                        if (tableName == string.Empty)
                            tableName = "Purchases";

                        sqlCmd = string.Format("INSERT INTO [dbo].[{0}] ([PDUserName], [Flag], [PurchaseID], [ReferencePurchaseID], [SONumber], [BONumber], [Date], [SubmitDate], [CompanyName], [CompanyAbbrev], [ContactName], [ContactPhone], [ContactFax], [ContactCell], [ContactEmail], [SalesResponsibleFirstName], [SalesResponsibleLastName], [CCEmailName], [CCEmailAddress], [ProjectName], [ProjectNumber], [ProjectStandard], [ProjectType], [CustomerType], [ProjectContract], [ProjectPONum], [ProjectEstShipDate], [HoldToDate], [AdjShipDate], [OrderHold], [ShipPref], [ShipDateCount], [StatusStart], [StatusFinish], [AcceptTimestamp], [DesignReviewStart], [DesignReviewFinish], [OrderReviewStart], [OrderReviewFinish], [ReleaseDateTime], [OnDockDateTime], [ShipDateTime], [ProjectNotes], [LockTotal], [DesignTabsTotal], [DesignTabsDPTotal], [PartsTotal], [PartsDPTotal], [FreightEstimate], [FreightFinal], [PurchaseTotal], [PurchaseDPTotal], [KCDFilename], [PlaygroundAdventures], [HasCustom], [HasThirdParty], [HasPromoCodes], [AwaitingParts], [IsBackorder], [InternalNotes], [GeneralNotes], [SurchargePercent], [SurchargeAmount], [TrackingNumber], [ShippingCompany], [PromoBoxChecked], [PromoBoxSelection], [GoodwillWarranty], [FQNumber], [Status], [Version])" +
                            " VALUES (@PDUserName, @Flag, @PurchaseID, @ReferencePurchaseID, @SONumber, @BONumber, @Date, @SubmitDate, @CompanyName, @CompanyAbbrev, @ContactName, @ContactPhone, @ContactFax, @ContactCell, @ContactEmail, @SalesResponsibleFirstName, @SalesResponsibleLastName, @CCEmailName, @CCEmailAddress, @ProjectName, @ProjectNumber, @ProjectStandard, @ProjectType, @CustomerType, @ProjectContract, @ProjectPONum, @ProjectEstShipDate, @HoldToDate, @AdjShipDate, @OrderHold, @ShipPref, @ShipDateCount, @StatusStart, @StatusFinish, @AcceptTimestamp, @DesignReviewStart, @DesignReviewFinish, @OrderReviewStart, @OrderReviewFinish, @ReleaseDateTime, @OnDockDateTime, @ShipDateTime, @ProjectNotes, @LockTotal, @DesignTabsTotal, @DesignTabsDPTotal, @PartsTotal, @PartsDPTotal, @FreightEstimate, @FreightFinal, @PurchaseTotal, @PurchaseDPTotal, @KCDFilename, @PlaygroundAdventures, @HasCustom, @HasThirdParty, @HasPromoCodes, @AwaitingParts, @IsBackorder, @InternalNotes, @GeneralNotes, @SurchargePercent, @SurchargeAmount, @TrackingNumber, @ShippingCompany, @PromoBoxChecked, @PromoBoxSelection, @GoodwillWarranty, @FQNumber, @Status, @Version)",
                            QuoteIdentifier(tableName));

                        using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                        {
                            cmd.Parameters.AddWithValue("@PDUserName", purchase.PDUserName);
                            cmd.Parameters.AddWithValue("@Flag", purchase.Flag);
                            cmd.Parameters.AddWithValue("@PurchaseID", purchase.PurchaseID);
                            cmd.Parameters.AddWithValue("@ReferencePurchaseID", purchase.ReferencePurchaseID);
                            cmd.Parameters.AddWithValue("@SONumber", purchase.SONumber);
                            cmd.Parameters.AddWithValue("@BONumber", purchase.BONumber);
                            cmd.Parameters.AddWithValue("@Date", purchase.Date);
                            
                            // SubmitDate is filled from the same purchase.Date value as the Date
                            // column.
                            cmd.Parameters.AddWithValue("@SubmitDate", purchase.Date);
                            cmd.Parameters.AddWithValue("@CompanyName", purchase.CompanyName);
                            cmd.Parameters.AddWithValue("@CompanyAbbrev", purchase.CompanyAbbrev);
                            cmd.Parameters.AddWithValue("@ContactName", purchase.ContactName);
                            cmd.Parameters.AddWithValue("@ContactPhone", purchase.ContactPhone);
                            cmd.Parameters.AddWithValue("@ContactFax", purchase.ContactFax);
                            cmd.Parameters.AddWithValue("@ContactCell", purchase.ContactCell);
                            cmd.Parameters.AddWithValue("@ContactEmail", purchase.ContactEmail);
                            cmd.Parameters.AddWithValue("@SalesResponsibleFirstName", purchase.SalesResponsibleFirstName);
                            cmd.Parameters.AddWithValue("@SalesResponsibleLastName", purchase.SalesResponsibleLastName);

                            // Only the first CC pair goes into the row's own columns. With no CCs,
                            // both columns get empty strings rather than nulls, and every entry,
                            // the first included, is written separately after the insert.
                            if (purchase.CCList.Count > 0)
                            {
                                var cc = purchase.CCList.First();
                                cmd.Parameters.AddWithValue("@CCEmailName", cc.Item1);
                                cmd.Parameters.AddWithValue("@CCEmailAddress", cc.Item2);
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("@CCEmailName", "");
                                cmd.Parameters.AddWithValue("@CCEmailAddress", "");
                            }

                            // Put more CC emails in PurchasesCCData table

                            cmd.Parameters.AddWithValue("@ProjectName", purchase.ProjectName);
                            cmd.Parameters.AddWithValue("@ProjectNumber", purchase.ProjectNumber);
                            cmd.Parameters.AddWithValue("@ProjectStandard", purchase.ProjectStandard);
                            cmd.Parameters.AddWithValue("@ProjectType", purchase.ProjectType);
                            cmd.Parameters.AddWithValue("@CustomerType", purchase.CustomerType);
                            cmd.Parameters.AddWithValue("@ProjectContract", purchase.ProjectContract);
                            cmd.Parameters.AddWithValue("@ProjectPONum", purchase.ProjectPONum);
                            cmd.Parameters.AddWithValue("@ProjectEstShipDate", purchase.ProjectEstShipDate);
                            cmd.Parameters.AddWithValue("@HoldToDate", purchase.HoldToDate);
                            cmd.Parameters.AddWithValue("@AdjShipDate", purchase.AdjShipDate);
                            cmd.Parameters.AddWithValue("@OrderHold", purchase.OrderHold);
                            cmd.Parameters.AddWithValue("@ShipPref", purchase.ShipPref);
                            // A new row starts with a ship-date count of "0" and blank status and
                            // review timestamps.
                            cmd.Parameters.AddWithValue("@ShipDateCount", "0");
                            cmd.Parameters.AddWithValue("@StatusStart", string.Empty);
                            cmd.Parameters.AddWithValue("@StatusFinish", string.Empty);
                            // When AcceptedDate is non-empty, the accept timestamp is set to the
                            // purchase Date, not to AcceptedDate itself; an empty AcceptedDate
                            // leaves it blank.
                            cmd.Parameters.AddWithValue("@AcceptTimestamp", purchase.AcceptedDate != string.Empty ? purchase.Date : string.Empty);
                            cmd.Parameters.AddWithValue("@DesignReviewStart", string.Empty);
                            cmd.Parameters.AddWithValue("@DesignReviewFinish", string.Empty);
                            cmd.Parameters.AddWithValue("@OrderReviewStart", string.Empty);
                            cmd.Parameters.AddWithValue("@OrderReviewFinish", string.Empty);
                            cmd.Parameters.AddWithValue("@ReleaseDateTime", string.Empty);
                            cmd.Parameters.AddWithValue("@OnDockDateTime", string.Empty);
                            cmd.Parameters.AddWithValue("@ShipDateTime", string.Empty);

                            cmd.Parameters.AddWithValue("@ProjectNotes", purchase.ProjectNotes);
                            cmd.Parameters.AddWithValue("@LockTotal", purchase.LockTotal);
                            cmd.Parameters.AddWithValue("@DesignTabsTotal", purchase.DesignTabsTotal);
                            cmd.Parameters.AddWithValue("@DesignTabsDPTotal", purchase.DesignTabsDPTotal);
                            cmd.Parameters.AddWithValue("@PartsTotal", purchase.PartsTotal);
                            cmd.Parameters.AddWithValue("@PartsDPTotal", purchase.PartsDPTotal);

                            // if it's an FQ and the final freight is set, make the estimate match for reporting
                            if (purchase.FQNumber != string.Empty && purchase.FreightEstimate == 0 && purchase.FreightFinal != 0)
                                purchase.FreightEstimate = purchase.FreightFinal;
                            // For example, with FQNumber "FQ1", an estimate of 0 and a final
                            // freight of 250, the estimate becomes 250. This also changes the
                            // purchase object the caller passed in.
                            cmd.Parameters.AddWithValue("@FreightEstimate", purchase.FreightEstimate);

                            cmd.Parameters.AddWithValue("@FreightFinal", purchase.FreightFinal);
                            cmd.Parameters.AddWithValue("@PurchaseTotal", purchase.PurchaseTotal);
                            cmd.Parameters.AddWithValue("@PurchaseDPTotal", purchase.PurchaseDPTotal);
                            cmd.Parameters.AddWithValue("@KCDFilename", purchase.KCDFilename);
                            // Booleans are stored as "1" or "0" text here and on the lines below;
                            // HasCustom, HasThirdParty and HasPromoCodes are bound as the types
                            // the purchase holds.
                            cmd.Parameters.AddWithValue("PlaygroundAdventures", purchase.PlaygroundAdventures ? "1" : "0");
                            cmd.Parameters.AddWithValue("@HasCustom", purchase.HasCustom);
                            cmd.Parameters.AddWithValue("@HasThirdParty", purchase.HasThirdParty);
                            cmd.Parameters.AddWithValue("@HasPromoCodes", purchase.HasPromoCodes);

                            cmd.Parameters.AddWithValue("@AwaitingParts", purchase.AwaitingParts ? "1" : "0");
                            cmd.Parameters.AddWithValue("@IsBackorder", purchase.IsBackorder ? "1" : "0");

                            cmd.Parameters.AddWithValue("@InternalNotes", purchase.InternalNotes);
                            // The GeneralNotes column is filled from the purchase's CustomerNotes.
                            cmd.Parameters.AddWithValue("@GeneralNotes", purchase.CustomerNotes);

                            cmd.Parameters.AddWithValue("@SurchargePercent", purchase.SurchargePercent);
                            cmd.Parameters.AddWithValue("@SurchargeAmount", purchase.SurchargeAmount);

                            cmd.Parameters.AddWithValue("@TrackingNumber", purchase.TrackingNumber);
                            cmd.Parameters.AddWithValue("@ShippingCompany", purchase.ShippingCompany);
                            cmd.Parameters.AddWithValue("@PromoBoxChecked", purchase.PromoBoxChecked ? "1" : "0");
                            cmd.Parameters.AddWithValue("@PromoBoxSelection", purchase.PromoBoxSelection);
                            cmd.Parameters.AddWithValue("@GoodwillWarranty", purchase.GoodwillWarranty);
                            cmd.Parameters.AddWithValue("@FQNumber", purchase.FQNumber);
                            cmd.Parameters.AddWithValue("@Status", purchase.Status);

                            // The version stored with each row is the file version of the running
                            // assembly, read from its file on disk.
                            Assembly assembly = Assembly.GetExecutingAssembly();
                            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                            string version = fileVersionInfo.FileVersion;
                            cmd.Parameters.AddWithValue("@Version", version);

                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Returning from the catch also skips the CC rows, so they are written only
                    // after the purchase row was inserted.
                    return string.Format("Error Message: {0}", ex.Message);
                }

                if (purchase.CCList.Count > 0)
                {
                    // The CC table name comes from PDU.Instance.TableDictionary rather than from
                    // tableName, so "Saved" or "Cancelled" purchases share the same CC table.
                    CreateCCEmailRows(PDU.Instance.TableDictionary["PurchasesCCData"], purchase);
                }

                return string.Empty;
            }
            else
            {
                // Messages accumulate, so when both checks fail the result reads "The PurchaseID
                // is already in the database. The ProjectNumber is already in the database. "
                // after the heading.
                var messageString = string.Empty;

                if (!isPurchaseIDUnique)
                    messageString += string.Format("The PurchaseID is already in the database. ");

                if (!isProjectNumUniqueCheck)
                    messageString += string.Format("The ProjectNumber is already in the database. ");

                return string.Format("CreatePurchasesRow Error:\n\n{0}", messageString);
            }
        }

        /// <summary>
        /// Inserts one row per CC entry, with Item1 as the name and Item2 as the email, all keyed
        /// by the purchase's PurchaseID. An empty list returns the empty string without opening a
        /// connection.
        /// </summary>
        public static string CreateCCEmailRows (string tableName, PurchasesExt purchase)
		{
            var val = string.Empty;

            if (purchase.CCList.Count > 0)
            {
                try
                {
                    using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                    {
                        conn.Open();

                        var sqlCmd = string.Empty;

                        // Every entry is written, including the first one, which
                        // CreatePurchasesRow also stores in the purchase row itself.
                        foreach(var c in purchase.CCList)
                        {
                            sqlCmd = string.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Name], [Email]) VALUES (@PurchaseID, @Name, @Email)",
                                QuoteIdentifier(tableName));

                            using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                            {
                                cmd.Parameters.AddWithValue("@PurchaseID", purchase.PurchaseID);
                                cmd.Parameters.AddWithValue("@Name", c.Item1);
                                cmd.Parameters.AddWithValue("@Email", c.Item2);

                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure stops the remaining inserts; rows already written stay, and the
                    // message is returned in place of the empty string.
                    val = string.Format("CreateCCEmailRow Error:\n\n{0}", ex.Message);
                }
            }

            return val;
        }

        /// <summary>
        /// Writes one row per backordered part, each tagged with the same ReferencePurchaseID and
        /// PurchaseID. An empty list inserts nothing and returns the empty string.
        /// </summary>
        public static string CreatePurchasesBackorder(string ReferencePurchaseID, string PurchaseID,
    List<BasicCompData> backordered, string tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_SQL_Connection_String))
                {
                    conn.Open();

                    var sqlCmd = string.Empty;
                    // Each BasicCompData supplies its own key, filename, part number, description,
                    // quantity and revision; only the two purchase IDs are shared by all rows.
                    foreach (var order in backordered)
                    {
                        sqlCmd =
                            string.Format("INSERT INTO [dbo].[{0}] ([ReferencePurchaseID], [PurchaseID], [DictionaryKey], [Filename], [PartNumber], [Description], [Qty], [Revision], [Backordered]) VALUES (@ReferencePurchaseID, @PurchaseID, @DictionaryKey, @Filename, @PartNumber, @Description, @Qty, @Revision, @Backordered)",
                            QuoteIdentifier(tableName));
                        using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                        {
                            cmd.Parameters.AddWithValue("@ReferencePurchaseID", ReferencePurchaseID);
                            cmd.Parameters.AddWithValue("@PurchaseID", PurchaseID);
                            cmd.Parameters.AddWithValue("@DictionaryKey", order.DictionaryKey);
                            cmd.Parameters.AddWithValue("@Filename", order.Filename);
                            cmd.Parameters.AddWithValue("@PartNumber", order.PartNumber);
                            cmd.Parameters.AddWithValue("@Description", order.Description);
                            cmd.Parameters.AddWithValue("@Qty", order.Qty);
                            cmd.Parameters.AddWithValue("@Revision", order.Revision);
                            // The Backordered flag is stored as "1" or "0" text, matching how
                            // booleans are written in CreatePurchasesRow.
                            cmd.Parameters.AddWithValue("@Backordered", order.Backordered ? "1" : "0");

                            cmd.ExecuteNonQuery();
                        }
                    }

                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return string.Format("CreatePurchasesBackorder Error:\n\n{0}", ex.Message);
            }
        }

        #endregion

    }
}
