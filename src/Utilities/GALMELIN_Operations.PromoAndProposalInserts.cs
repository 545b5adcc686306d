/*
 * Inserts rows into SQL Server tables for promo codes and their line items, list-type rows,
 * purchase announcements, queued e-mails and their attachments, design-service log entries, and
 * proposals with their options and extension rows. Each insert method opens its own SqlConnection
 * from _SQL_Connection_String, builds an INSERT whose table name goes through EscapeTableName (the
 * announcement insert uses a fixed name instead), and binds every value as a parameter. Failures
 * are caught and returned as an error string; an empty string means success. Two-step writes
 * (promo then line items, e-mail then attachments, proposal then options) use separate connections
 * with no shared transaction, so rows from an earlier step stay in place if a later step fails.
 * Many flags are stored as the strings "1" and "0", and creation stamps come from GetSQLServerTime
 * rather than the local clock.
 */
namespace PurchaseManager.Utilities {
    #region Using
    using DataStructures;
    using MySql.Data.MySqlClient;
    using SQLTables;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;
    #endregion

    public partial class GALMELIN_Operations {

		#region Functions
		/// <summary>
		/// Writes the promo header row into tableName, then one row per entry of pc.PromoLineItems
		/// into a table named tableName plus ".LineItems". For example, tableName "Promos" sends
		/// the items to [dbo].[Promos.LineItems]. The header insert must succeed before any item is
		/// tried, because an exception jumps straight to the catch. A failure partway through the
		/// items leaves the header and the items already inserted. Returns an empty string on
		/// success or a message prefixed with the method name.
		/// </summary>
		public static string CreatePromoCode2(PromoCodeDataExt pc, string tableName) {
            try {
                using (SqlConnection SQLConnect = new SqlConnection(_SQL_Connection_String)) {
                    SQLConnect.Open();
                    string MyExecuteQuery = string.Empty;
                    // The escaped name sits inside [dbo].[...], so only the table part comes from
                    // the caller and the schema is always dbo.
                    MyExecuteQuery = string.Format("INSERT INTO [dbo].[{0}] ([PromoCode], [DateCreated], [DateModified], [DateQuoted], [DateExpired], [DateUsed], [PurchaseID], [CreatedBy], [UsedBy], [CompanyAbbrev], [ProjectName], [ProjectNum], [StructureNum], [Qty], [ProductType], [PromoDiscount], [FromDate], [ToDate], [Notes], [SalesPerson], [Active]) VALUES (@PromoCode, @DateCreated, @DateModified, @DateQuoted, @DateExpired, @DateUsed, @PurchaseID, @CreatedBy, @UsedBy, @CompanyAbbrev, @ProjectName, @ProjectNum, @StructureNum, @Qty, @ProductType, @PromoDiscount, @FromDate, @ToDate, @Notes, @SalesPerson, @Active)", EscapeTableName(tableName));
                    using (SqlCommand myCommand = new SqlCommand(MyExecuteQuery, SQLConnect)) {
                        myCommand.Parameters.AddWithValue("@PromoCode", pc.PromoCode);
                        // DateCreated is taken from the SQL Server clock, not from pc, so the
                        // stamp follows the server's time even when the client clock differs.
                        DateTime sqlTime = GetSQLServerTime();
                        myCommand.Parameters.AddWithValue("@DateCreated", sqlTime);
                        myCommand.Parameters.AddWithValue("@DateModified", pc.DateModified);
                        myCommand.Parameters.AddWithValue("@DateQuoted", pc.DateQuoted);
                        myCommand.Parameters.AddWithValue("@DateUsed", pc.DateUsed);
                        myCommand.Parameters.AddWithValue("@DateExpired", pc.DateExpired);
                        myCommand.Parameters.AddWithValue("@PurchaseID", pc.PurchaseID);
                        myCommand.Parameters.AddWithValue("@CreatedBy", pc.CreatedBy);
                        myCommand.Parameters.AddWithValue("@UsedBy", pc.UsedBy);
                        myCommand.Parameters.AddWithValue("@CompanyAbbrev", pc.CompanyAbbrev);
                        myCommand.Parameters.AddWithValue("@ProjectName", pc.ProjectName);
                        myCommand.Parameters.AddWithValue("@ProjectNum", pc.ProjectNum);
                        myCommand.Parameters.AddWithValue("@StructureNum", pc.StructureNum);
                        myCommand.Parameters.AddWithValue("@Qty", pc.Qty);
                        myCommand.Parameters.AddWithValue("@ProductType", pc.ProductType);
                        myCommand.Parameters.AddWithValue("@PromoDiscount", pc.PromoDiscount);
                        myCommand.Parameters.AddWithValue("@FromDate", pc.FromDate);
                        myCommand.Parameters.AddWithValue("@ToDate", pc.ToDate);
                        myCommand.Parameters.AddWithValue("@Notes", pc.Notes);
                        // An empty SalesPerson is stored as "---". A null value is not equal to
                        // string.Empty, so it is passed on unchanged.
                        myCommand.Parameters.AddWithValue("@SalesPerson", pc.SalesPerson == string.Empty ? "---" : pc.SalesPerson);
                        // Active is sent as the string "1" or "0", not as a bit or bool.
                        myCommand.Parameters.AddWithValue("@Active", (pc.Active ? "1" : "0"));
                        myCommand.ExecuteNonQuery();
                    }
                }
                // A second connection is opened only after the first has been disposed, so the
                // header is already committed on its own before any line item is written.
                using (SqlConnection SQLConnect = new SqlConnection(_SQL_Connection_String)) {
                    SQLConnect.Open();
                    string MyExecuteQuery2 = string.Empty;
                    // An empty item list still opens the connection but writes nothing. Every item
                    // row gets the header's PromoCode as its key, not a code of its own.
                    foreach (PromoLineItem li in pc.PromoLineItems) {
                        // The ".LineItems" suffix is added before escaping, so the dot becomes
                        // part of one bracketed table name and is not read as a schema separator.
                        MyExecuteQuery2 = string.Format("INSERT INTO [dbo].[{0}] ([PromoCode], [ItemNumber], [ItemDescription], [ItemQty], [ItemType], [ItemDiscountAmount], [ItemDiscountPercent]) VALUES (@PromoCode, @ItemNumber, @ItemDescription, @ItemQty, @ItemType, @ItemDiscountAmount, @ItemDiscountPercent)", EscapeTableName(tableName + ".LineItems"));
                        // A new command is built for each item, so parameters from the previous
                        // row never carry over.
                        using (SqlCommand myCommand = new SqlCommand(MyExecuteQuery2, SQLConnect)) {
                            myCommand.Parameters.AddWithValue("@PromoCode", pc.PromoCode);
                            myCommand.Parameters.AddWithValue("@ItemNumber", li.ItemNumber);
                            myCommand.Parameters.AddWithValue("@ItemDescription", li.ItemDescription);
                            myCommand.Parameters.AddWithValue("@ItemQty", li.ItemQty);
                            myCommand.Parameters.AddWithValue("@ItemType", li.ItemType);
                            myCommand.Parameters.AddWithValue("@ItemDiscountAmount", li.ItemDiscountAmount);
                            myCommand.Parameters.AddWithValue("@ItemDiscountPercent", li.ItemDiscountPercent);
                            myCommand.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex) { return string.Format("CreatePromoCode2 Error: {0}", ex.Message); }
            // Reached only when both connections finished without an exception.
            return string.Empty;
        }

        /// <summary>
        /// Inserts only the line items of pc into tableName, which is used exactly as given, with
        /// no suffix added. An empty list opens a connection and writes nothing. Rows inserted
        /// before a failure are kept, unless the caller's transaction is undone.
        /// </summary>
        public static string CreatePromoCodeLineItems(string tableName, PromoCodeDataExt pc) {
            try {
                using (SqlConnection SQLConnect = new SqlConnection(_SQL_Connection_String)) {
                    SQLConnect.Open();
                    string MyExecuteQuery = string.Empty;
                    foreach (PromoLineItem li in pc.PromoLineItems) {
                        MyExecuteQuery = string.Format("INSERT INTO [dbo].[{0}] ([PromoCode], [ItemNumber], [ItemDescription], [ItemQty], [ItemType], [ItemDiscountAmount], [ItemDiscountPercent]) VALUES (@PromoCode, @ItemNumber, @ItemDescription, @ItemQty, @ItemType, @ItemDiscountAmount, @ItemDiscountPercent)", EscapeTableName(tableName));
                        using (SqlCommand myCommand = new SqlCommand(MyExecuteQuery, SQLConnect)) {
                            // As in CreatePromoCode2, each row takes its PromoCode from pc, so all
                            // the items inserted here share the same code.
                            myCommand.Parameters.AddWithValue("@PromoCode", pc.PromoCode);
                            myCommand.Parameters.AddWithValue("@ItemNumber", li.ItemNumber);
                            myCommand.Parameters.AddWithValue("@ItemDescription", li.ItemDescription);
                            myCommand.Parameters.AddWithValue("@ItemQty", li.ItemQty);
                            myCommand.Parameters.AddWithValue("@ItemType", li.ItemType);
                            myCommand.Parameters.AddWithValue("@ItemDiscountAmount", li.ItemDiscountAmount);
                            myCommand.Parameters.AddWithValue("@ItemDiscountPercent", li.ItemDiscountPercent);
                            myCommand.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex) { return string.Format("CreatePromoCodeLineItems Error: {0}", ex.Message); }
            return string.Empty;
        }
        
        /// <summary>
        /// Inserts one row with the four fields of NewType. An empty tableName skips the insert and
        /// returns the same empty string as success. A null tableName gets past the check;
        /// EscapeTableName returns it as null, and string.Format renders it as nothing between the
        /// brackets, so the insert fails and the error string is returned.
        /// </summary>
        public static string CreateListTypeRow(ListType NewType, string tableName) {
            if (tableName != string.Empty) {
                try {
                    using ( SqlConnection SQLConnect = new SqlConnection (_SQL_Connection_String)) {
                        SQLConnect.Open ();
                        string MyExecuteQuery = string.Empty;
                        MyExecuteQuery = string.Format ("INSERT INTO [dbo].[{0}] ([Type], [Active], [Userdeletable], [UserModifiable]) VALUES (@Type, @Active, @Userdeletable, @UserModifiable)", EscapeTableName(tableName));
                        using ( SqlCommand myCommand = new SqlCommand (MyExecuteQuery, SQLConnect) ) {
                            // The four values are bound as the ListType properties hold them, with
                            // no "1"/"0" conversion, so their SQL types follow the .NET types of
                            // those properties.
                            myCommand.Parameters.AddWithValue("@Type", NewType.Type);
                            myCommand.Parameters.AddWithValue("@Active", NewType.Active);
                            myCommand.Parameters.AddWithValue("@Userdeletable", NewType.UserDeletable);
                            myCommand.Parameters.AddWithValue("@UserModifiable", NewType.UserModifiable);
                            myCommand.ExecuteNonQuery ();
                        }
                    }
                } catch ( Exception ex ) { return string.Format ( "CreateListTypeRow Error:\n\n{0}", ex.Message ); }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Inserts one announcement into the fixed table PurchasesAnnouncements. Because the name
        /// is a literal, it is formatted in without EscapeTableName. Returns an empty string on
        /// success or a prefixed error.
        /// </summary>
        public static string CreatePurchasesAnnouncement(AnnouncementData announcementData) {
            try {
                using ( SqlConnection SQLConnect = new SqlConnection (_SQL_Connection_String)) {
                    SQLConnect.Open ();
                    string MyExecuteQuery = string.Empty;
                    string tableName = "PurchasesAnnouncements";
                    MyExecuteQuery = string.Format ("INSERT INTO [dbo].[{0}] ([AnnouncementID], [SortOrder], [Date], [Title], [Content]) VALUES (@AnnouncementID, @SortOrder, @Date, @Title, @Content)", tableName);
                    using ( SqlCommand myCommand = new SqlCommand (MyExecuteQuery, SQLConnect) ) {
                        myCommand.Parameters.AddWithValue("@AnnouncementID", announcementData.AnnouncementID);
                        myCommand.Parameters.AddWithValue("@SortOrder", announcementData.SortOrder);
                        myCommand.Parameters.AddWithValue("@Date", announcementData.Date);
                        // Single quotes in the title are swapped for backticks before storage, so
                        // "Today's notes" is saved as "Today`s notes". The content below is stored
                        // without this replacement.
                        myCommand.Parameters.AddWithValue("@Title", StringUtilities.SafeReplace(announcementData.Title, "'", "`", true)  );
                        myCommand.Parameters.AddWithValue("@Content", announcementData.Content);
                        myCommand.ExecuteNonQuery ();
                    }
                }
            } catch ( Exception ex ) { return string.Format ( "CreatePurchasesAnnouncement Error:\n\n{0}", ex.Message ); }
            return string.Empty;
        }

        /// <summary>
        /// Queues one e-mail row in tableName and, when there are attachments, writes them to
        /// attachmentsTable under the same SMTP timestamp. Nothing is written unless both Subject
        /// and Message are non-empty. A message that is skipped returns an empty string, just like
        /// a success.
        /// </summary>
        public static string CreateEmailComposerRecord(string tableName, string attachmentsTable, string timestamp, EmailComposerData data) {
            try {
                // The server time is read on every call, even when an explicit timestamp or
                // data.SMTPTimestamp makes it unnecessary.
                string sqlTime = GetSQLServerTime().ToString();
                // The server time is used only when both the argument and data.SMTPTimestamp are
                // empty. If timestamp is "" and SMTPTimestamp is "T1", timestamp stays "" and the
                // row later stores "T1". If both are empty, the row stores the server time text.
                if (timestamp == string.Empty && data.SMTPTimestamp == string.Empty) timestamp = sqlTime;
                // Both fields are checked against string.Empty only. A null Subject or Message is
                // not equal to it and passes this check.
                if (data.Subject != string.Empty && data.Message != string.Empty) {
                    using (SqlConnection SQLConnect = new SqlConnection(_SQL_Connection_String)) {
                        SQLConnect.Open();
                        string MyExecuteQuery = string.Format("INSERT INTO [dbo].[{0}] ([EmailID], [Username], [AppName], [ToData], [CCData], [BCCData], [Subject], [Message], [CueTimestamp], [SMTPTimestamp], [Attachments])  VALUES (@EmailID, @Username, @AppName, @ToData, @CCData, @BCCData, @Subject, @Message, @CueTimestamp, @SMTPTimestamp, @Attachments)", EscapeTableName(tableName));
                        using (SqlCommand myCommand = new SqlCommand(MyExecuteQuery, SQLConnect)) {
                            myCommand.Parameters.AddWithValue("@EmailID", data.EmailID);
                            myCommand.Parameters.AddWithValue("@Username", data.Username);
                            myCommand.Parameters.AddWithValue("@AppName", data.AppName);
                            myCommand.Parameters.AddWithValue("@ToData", data.ToData);
                            myCommand.Parameters.AddWithValue("@CCData", data.CCData);
                            myCommand.Parameters.AddWithValue("@BCCData", data.BCCData);
                            myCommand.Parameters.AddWithValue("@Subject", data.Subject);
                            myCommand.Parameters.AddWithValue("@Message", data.Message);
                            myCommand.Parameters.AddWithValue("@CueTimestamp", data.CueTimestamp);
                            // A non-empty timestamp argument wins over data.SMTPTimestamp. The
                            // same rule is repeated in CreateEmailAttachmentsRecord, so both
                            // tables get the same value.
                            myCommand.Parameters.AddWithValue("@SMTPTimestamp", timestamp != string.Empty ? timestamp : data.SMTPTimestamp);

                            // The Attachments column stores only the number of attachments. The
                            // files themselves go to attachmentsTable.
                            myCommand.Parameters.AddWithValue("@Attachments", data.Attachments.Count);
                            myCommand.ExecuteNonQuery();
                        }
                    }
                    // Attachments are written only after the e-mail row succeeds, on their own
                    // connection. An attachment failure leaves the e-mail row in place, and the
                    // error string that call returns is passed back to the caller.
                    if (data.Attachments.Count > 0) {
                        // The resolved timestamp is passed on, so attachment rows match the e-mail
                        // row even when the server time was substituted above.
                        string attachmentsError = CreateEmailAttachmentsRecord(attachmentsTable, timestamp, data);
                        if (attachmentsError != string.Empty) return attachmentsError;
                    }
                }
            }
            catch (Exception ex) { return string.Format("CreateEmailComposerRecord Error: {0}", ex.Message); }
            return string.Empty;
        }

        /// <summary>
        /// Inserts one row per attachment, copying the e-mail's identifying fields into each row.
        /// With zero attachments no connection is opened and an empty string is returned. Rows
        /// written before a failure stay in place.
        /// </summary>
        public static string CreateEmailAttachmentsRecord(string tableName, string timestamp, EmailComposerData data) {
            if (data.Attachments.Count > 0) {
                try {
                    using (SqlConnection SQLConnect = new SqlConnection(_SQL_Connection_String)) {
                        SQLConnect.Open();
                        string MyExecuteQuery = string.Format("INSERT INTO [dbo].[{0}] ([EmailID], [Username], [AppName], [Subject], [CueTimestamp], [SMTPTimestamp], [Filename], [FullPath], [FileSize], [ByteArray])VALUES (@EmailID, @Username, @AppName, @Subject, @CueTimestamp, @SMTPTimestamp, @Filename, @FullPath, @FileSize, @ByteArray)", EscapeTableName(tableName));
                        // One command is prepared and reused for every attachment in the loop.
                        using (SqlCommand myCommand = new SqlCommand(MyExecuteQuery, SQLConnect)) {
                            foreach (AttachmentData attachment in data.Attachments) {
                                // The parameters are cleared on each pass. Without this, adding
                                // the same names again on the second attachment would make the
                                // command fail.
                                myCommand.Parameters.Clear();
                                myCommand.Parameters.AddWithValue("@EmailID", data.EmailID);
                                myCommand.Parameters.AddWithValue("@Username", data.Username);
                                myCommand.Parameters.AddWithValue("@AppName", data.AppName);
                                myCommand.Parameters.AddWithValue("@Subject", data.Subject);
                                myCommand.Parameters.AddWithValue("@CueTimestamp", data.CueTimestamp);
                                // An explicit timestamp wins over data.SMTPTimestamp, the same
                                // rule CreateEmailComposerRecord applies to the e-mail row.
                                myCommand.Parameters.AddWithValue("@SMTPTimestamp", timestamp != string.Empty ? timestamp : data.SMTPTimestamp);
                                myCommand.Parameters.AddWithValue("@Filename", attachment.Filename);
                                myCommand.Parameters.AddWithValue("@FullPath", attachment.FullPath);
                                myCommand.Parameters.AddWithValue("@FileSize", attachment.FileSize);
                                // The file bytes are stored as text decoded with Encoding.Default.
                                // Turning that text back into bytes needs the same
                                // Encoding.Default.
                                myCommand.Parameters.AddWithValue("@ByteArray", Encoding.Default.GetString(attachment.ByteArray));
                                myCommand.ExecuteNonQuery();
                            }
                        }
                    }
                }
                catch (Exception ex) { return string.Format("CreateEmailAttachmentsRecord Error: {0}", ex.Message); }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Adds a new log row for ProposalNum rather than changing an existing one. Each call
        /// appends another entry with SubmitLog as given.
        /// </summary>
        public static string UpdateDesignServicesLog(string tableName, string ProposalNum, string submitlog) {
            try {
                using ( SqlConnection SQLConnect = new SqlConnection (_SQL_Connection_String)) {
                    SQLConnect.Open ();
                    string MyExecuteQuery = string.Empty;
                    MyExecuteQuery = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [SubmitLog], [Origin]) VALUES (@ProposalNum, @SubmitLog, @Origin)", EscapeTableName(tableName));
                    using ( SqlCommand myCommand = new SqlCommand (MyExecuteQuery, SQLConnect) ) {
                        myCommand.Parameters.AddWithValue("@ProposalNum", ProposalNum);
                        myCommand.Parameters.AddWithValue("@SubmitLog", submitlog);
                        // Origin is always the constant "PM", the same tag the proposal inserts
                        // below write.
                        myCommand.Parameters.AddWithValue("@Origin", "PM");
                        myCommand.ExecuteNonQuery ();
                    }
                }
            } catch ( Exception ex ) { return string.Format ( "UpdateDesignServicesLog Error: {0}", ex.Message ); }
            return string.Empty;
        }

        /// <summary>
        /// Normalises proposal in place and then, when ProposalNum and tableName are both
        /// non-empty, inserts it and its options row. The changes to counts, standard and statuses
        /// stay on the caller's object even when no insert happens. tableName is not a table
        /// itself: it selects an entry in PDU.Instance.ProposalDataSource, whose "Proposals" and
        /// "Options" values name the real tables. Returns an empty string on success or when
        /// skipped, otherwise an error.
        /// </summary>
        public static string CreateProposal(DesignServicesData proposal, string UserName, string tableName) {
            // The stored counts are taken from the lists at insert time, so any counts the caller
            // set beforehand are overwritten.
            proposal.AttachedFilesCount = proposal.AttachedFiles.Count;
            proposal.KCDFilesCount = proposal.KCDFiles.Count;
            // Every "-17" in an ASTM standard becomes "-21". For example, "ASTM F1487-17" is saved
            // as "ASTM F1487-21". Standards without "ASTM" are left as they are.
            if (proposal.ProjectStandard.Contains("ASTM") && proposal.ProjectStandard.Contains("-17")) proposal.ProjectStandard = proposal.ProjectStandard.Replace("-17", "-21");
            // Proposal Request and Audit/Re-Lock start the proposal at "Not Started", and graphics
            // start there only when Graphics is true, otherwise "---". Every other service gets
            // proposal "---" and graphics "Not Started".
            if (proposal.DesignService == "Proposal Request" || proposal.DesignService == "Audit/Re-Lock") {
                proposal.ProposalStatus = "Not Started";
                if (proposal.Graphics == true) proposal.GraphicsStatus = "Not Started";
                else proposal.GraphicsStatus = "---";
            }
            else {
                proposal.ProposalStatus = "---";
                proposal.GraphicsStatus = "Not Started";
            }
            // When either value is empty, nothing is written and an empty string is returned,
            // which looks the same as success.
            if ( proposal.ProposalNum != string.Empty && tableName != string.Empty ) {
                try {
                    using ( SqlConnection SQLConnect = new SqlConnection (_SQL_Connection_String)) {
                        SQLConnect.Open ();
                        string MyExecuteQuery = string.Empty;
                        // The "Proposals" entry under tableName supplies the table name that is
                        // escaped and formatted into the query.
                        MyExecuteQuery = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [ProposalStatus], [UserName], [DesignService], [ProjectName], [ProjectNumber], [Date], [Time], [AgeRange], [UZ_Width], [UZ_Length], [Option], [Phase], [ProjectStandard], [ProjectType], [SurfacingType], [BidSubmissionDate], [PurchaseContract], [RetailBudget], [ADACompliance], [ACAD2D], [Poster], [ChildCap], [FallHeight], [AttachedFilesCount], [KCDFilesCount], [ProposalOptions], [DeliveryLocationName], [DeliveryAddressLine1], [DeliveryAddressLine2], [DeliveryCity], [DeliveryState], [DeliveryZip], [DeliveryCountry], [InstallLocationName], [InstallAddressLine1], [InstallAddressLine2], [InstallCity], [InstallState], [InstallZip], [InstallCountry], [CompanyName], [CompanyAbbrev], [SalesResponsibleFirstName], [SalesResponsibleLastName], [PosterStatus], [PosterType], [PosterFormat], [PerimeterEquipment], [PosterNotes], [FlyThru], [DigiDeck], [ValueEng], [TextingOption], [StructureFootings], [SiteFootings], [Site3D], [FrontElevation], [BackElevation], [LeftElevation], [RightElevation], [QuadElevation], [Freestanding], [SwingItems], [OtherItems], [GeneralNotes], [TotalPrice], [KCD], [Origin], [Active]) VALUES (@ProposalNum, @ProposalStatus, @UserName, @DesignService, @ProjectName, @ProjectNumber, @Date, @Time, @AgeRange, @UZ_Width, @UZ_Length, @Option, @Phase, @ProjectStandard, @ProjectType, @SurfacingType, @BidSubmissionDate, @PurchaseContract, @RetailBudget, @ADACompliance, @ACAD2D, @Poster, @ChildCap, @FallHeight, @AttachedFilesCount, @KCDFilesCount, @ProposalOptions, @DeliveryLocationName, @DeliveryAddressLine1, @DeliveryAddressLine2, @DeliveryCity, @DeliveryState, @DeliveryZip, @DeliveryCountry, @InstallLocationName, @InstallAddressLine1, @InstallAddressLine2, @InstallCity, @InstallState, @InstallZip, @InstallCountry, @CompanyName, @CompanyAbbrev, @SalesResponsibleFirstName, @SalesResponsibleLastName, @PosterStatus, @PosterType, @PosterFormat, @PerimeterEquipment, @PosterNotes, @FlyThru, @DigiDeck, @ValueEng, @TextingOption, @StructureFootings, @SiteFootings, @Site3D, @FrontElevation, @BackElevation, @LeftElevation, @RightElevation, @QuadElevation, @Freestanding, @SwingItems, @OtherItems, @GeneralNotes, @TotalPrice, @KCD, @Origin, @Active)", EscapeTableName(PDU.Instance.ProposalDataSource[tableName]["Proposals"]));
                        using ( SqlCommand myCommand = new SqlCommand (MyExecuteQuery, SQLConnect) ) {
                            myCommand.Parameters.AddWithValue("@ProposalNum", proposal.ProposalNum.Trim());
                            myCommand.Parameters.AddWithValue("@ProposalStatus", proposal.ProposalStatus.Trim());
                            // PosterStatus receives the GraphicsStatus computed above. The Poster
                            // columns in this insert are filled from the Graphics fields.
                            myCommand.Parameters.AddWithValue("@PosterStatus", proposal.GraphicsStatus.Trim());
                            myCommand.Parameters.AddWithValue("@UserName", UserName.Trim());
                            myCommand.Parameters.AddWithValue("@DesignService", proposal.DesignService.Trim());
                            myCommand.Parameters.AddWithValue("@ProjectName", proposal.ProjectName.Trim());
                            myCommand.Parameters.AddWithValue("@ProjectNumber", proposal.ProjectNumber.Trim());
                            DateTime sqlTime = GetSQLServerTime();
                            // The fallback date is month/day/year without leading zeros, so month
                            // 3 and day 7 give "3/7/" followed by the year.
                            string mydate = string.Format("{0}/{1}/{2}", sqlTime.Month, sqlTime.Day, sqlTime.Year);
                            string mytime = string.Format("{0}" , sqlTime.ToShortTimeString());
                            // A Date already set on the proposal is kept. The Time below always
                            // comes from the server clock, formatted as the current culture's
                            // short time.
                            myCommand.Parameters.AddWithValue("@Date", proposal.Date != string.Empty ? proposal.Date : mydate);
                            myCommand.Parameters.AddWithValue("@Time", mytime.Trim());
                            myCommand.Parameters.AddWithValue("@AgeRange", proposal.AgeRange.Trim());
                            myCommand.Parameters.AddWithValue("@UZ_Width", proposal.UseZoneWidth.Trim());
                            myCommand.Parameters.AddWithValue("@UZ_Length", proposal.UseZoneLength.Trim());
                            myCommand.Parameters.AddWithValue("@Option", proposal.Option.Trim());
                            myCommand.Parameters.AddWithValue("@Phase", proposal.Phase.Trim());
                            myCommand.Parameters.AddWithValue("@ProjectStandard", proposal.ProjectStandard.Trim());
                            myCommand.Parameters.AddWithValue("@ProjectType", proposal.ProjectType.Trim());
                            // SurfacingType is bound without Trim, unlike most text fields here.
                            // The same holds for GraphicsNotes, GeneralNotes and TotalPrice.
                            myCommand.Parameters.AddWithValue("@SurfacingType", proposal.SurfacingType);
                            myCommand.Parameters.AddWithValue("@BidSubmissionDate", proposal.BidSubmissionDate.Trim());
                            myCommand.Parameters.AddWithValue("@PurchaseContract", proposal.PurchaseContract.Trim());
                            myCommand.Parameters.AddWithValue("@RetailBudget", proposal.ExpectedRetailBudget.Trim());
                            // Each bool flag becomes the string "1" or "0". "== true" gives the
                            // same result as using the bool directly.
                            myCommand.Parameters.AddWithValue("@ADACompliance", proposal.ADACompliance == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@ACAD2D", proposal.ACAD2D == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@Poster", proposal.Graphics == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@ChildCap", proposal.ChildCap == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@FallHeight", proposal.FallHeight == true ? "1" : "0");

                            myCommand.Parameters.AddWithValue("@ValueEng", proposal.ValueEng == true ? "1" : "0");

                            myCommand.Parameters.AddWithValue("@TextingOption", proposal.TextingOption.Trim());
                            myCommand.Parameters.AddWithValue("@StructureFootings", proposal.StructureFootings == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@SiteFootings", proposal.SiteFootings == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@Site3D", proposal.Site3D == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@FrontElevation", proposal.FrontElevation == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@BackElevation", proposal.BackElevation == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@LeftElevation", proposal.LeftElevation == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@RightElevation", proposal.RightElevation == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@QuadElevation", proposal.QuadElevation == true ? "1" : "0");
                            // These counts were recalculated from the file lists at the top of the
                            // method.
                            myCommand.Parameters.AddWithValue("@AttachedFilesCount", proposal.AttachedFilesCount);
                            myCommand.Parameters.AddWithValue("@KCDFilesCount", proposal.KCDFilesCount);
                            myCommand.Parameters.AddWithValue("@ProposalOptions", proposal.ProposalOptions.Trim());

                            //DELIVERY//
                            myCommand.Parameters.AddWithValue("@DeliveryLocationName", proposal.DeliveryLocationName.Trim());
                            // DeliveryStreetAddress fills AddressLine1 and DeliveryStreetAddress2
                            // fills AddressLine2. The install block below follows the same
                            // mapping.
                            myCommand.Parameters.AddWithValue("@DeliveryAddressLine1", proposal.DeliveryStreetAddress.Trim());
                            myCommand.Parameters.AddWithValue("@DeliveryAddressLine2", proposal.DeliveryStreetAddress2.Trim());
                            myCommand.Parameters.AddWithValue("@DeliveryCity", proposal.DeliveryCity.Trim());
                            myCommand.Parameters.AddWithValue("@DeliveryState", proposal.DeliveryState.Trim());
                            myCommand.Parameters.AddWithValue("@DeliveryZip", proposal.DeliveryZip.Trim());
                            myCommand.Parameters.AddWithValue("@DeliveryCountry", proposal.DeliveryCountry.Trim());

                            //INSTALL//
                            myCommand.Parameters.AddWithValue("@InstallLocationName", proposal.InstallLocationName.Trim());
                            // The install address is bound independently of the delivery address,
                            // so the two can differ.
                            myCommand.Parameters.AddWithValue("@InstallAddressLine1", proposal.InstallStreetAddress.Trim());
                            myCommand.Parameters.AddWithValue("@InstallAddressLine2", proposal.InstallStreetAddress2.Trim());
                            myCommand.Parameters.AddWithValue("@InstallCity", proposal.InstallCity.Trim());
                            myCommand.Parameters.AddWithValue("@InstallState", proposal.InstallState.Trim());
                            myCommand.Parameters.AddWithValue("@InstallZip", proposal.InstallZip.Trim());
                            myCommand.Parameters.AddWithValue("@InstallCountry", proposal.InstallCountry.Trim());

                            myCommand.Parameters.AddWithValue("@CompanyName", proposal.CompanyName.Trim());
                            myCommand.Parameters.AddWithValue("@CompanyAbbrev", proposal.CompanyAbbrev.Trim());
                            myCommand.Parameters.AddWithValue("@SalesResponsibleFirstName", proposal.SalesResponsibleFirstName.Trim());
                            myCommand.Parameters.AddWithValue("@SalesResponsibleLastName", proposal.SalesResponsibleLastName.Trim());
                            // GraphicsType and GraphicsFormat are stored in the PosterType and
                            // PosterFormat columns.
                            myCommand.Parameters.AddWithValue("@PosterType", proposal.GraphicsType.Trim());
                            myCommand.Parameters.AddWithValue("@PosterFormat", proposal.GraphicsFormat.Trim());

                            myCommand.Parameters.AddWithValue("@PerimeterEquipment", proposal.PerimeterEquipment.Trim());
                            myCommand.Parameters.AddWithValue("@PosterNotes", proposal.GraphicsNotes);

                            myCommand.Parameters.AddWithValue("@FlyThru", proposal.FlyThru == true ? "1" : "0");
                            myCommand.Parameters.AddWithValue("@DigiDeck", proposal.DigiDeck == true ? "1" : "0");

                            myCommand.Parameters.AddWithValue("@Freestanding", proposal.FreestandingItems.Trim());
                            myCommand.Parameters.AddWithValue("@SwingItems", proposal.SwingItems.Trim());
                            myCommand.Parameters.AddWithValue("@OtherItems", proposal.OtherItems.Trim());
                            myCommand.Parameters.AddWithValue("@GeneralNotes", proposal.GeneralNotes);
                            myCommand.Parameters.AddWithValue("@TotalPrice", proposal.TotalPrice);

                            // The KCD flag is stored separately from KCDFilesCount, so the flag
                            // and the file count are not linked by this insert.
                            myCommand.Parameters.AddWithValue("@KCD", proposal.KCD == true ? "1" : "0");                          
                            myCommand.Parameters.AddWithValue("@Origin", "PM");
                            // Every new proposal is saved as active. Origin marks it with the
                            // constant "PM".
                            myCommand.Parameters.AddWithValue("@Active", "1");
                            myCommand.ExecuteNonQuery();
                        }
                    }
                    // The options row is written after the proposal row, on a separate connection
                    // with no shared transaction. An options failure leaves a proposal without
                    // options, and its returned error string is passed back to the caller.
                    string optionsError = CreateProposalOptions(proposal, PDU.Instance.ProposalDataSource[tableName]["Options"]);
                    // A failed options insert returns its own error. The proposal row written just
                    // before is kept.
                    if (optionsError != string.Empty) return optionsError;
                } catch (Exception ex) {
                    // Covers failures of the proposal insert and of the
                    // PDU.Instance.ProposalDataSource lookups.
                    return string.Format("CreateProposal Error:\n\n{0}", ex.Message);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Inserts one options row keyed by proposal.ProposalNum into tableName. Six flags are
        /// stored as "1"/"0" strings and IntProposalNotes as given. ProposalNum is written without
        /// the Trim that CreateProposal applies to the main row. Returns an empty string on success
        /// or a prefixed error.
        /// </summary>
        public static string CreateProposalOptions(DesignServicesData proposal, string tableName) {
            try {
                using ( SqlConnection SQLConnect = new SqlConnection ( _SQL_Connection_String ) ) {
                    SQLConnect.Open ();
                    string MyExecuteQuery = string.Empty;
                    MyExecuteQuery = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [ACAD3D], [CustomSite], [CustomReq], [IntProposalNotes], [SQFT], [PlayAdv], [Origin]) VALUES (@ProposalNum, @ACAD3D, @CustomSite, @CustomReq, @IntProposalNotes,@SQFT, @PlayAdv, @Origin)", EscapeTableName(tableName));
                    using ( SqlCommand myCommand = new SqlCommand (MyExecuteQuery, SQLConnect) ) {
                        myCommand.Parameters.AddWithValue("@ProposalNum", proposal.ProposalNum);
                        myCommand.Parameters.AddWithValue("@ACAD3D", proposal.ACAD3D == true ? "1" : "0");
                        myCommand.Parameters.AddWithValue("@CustomSite", proposal.CustomSite == true ? "1" : "0");
                        myCommand.Parameters.AddWithValue("@CustomReq", proposal.CustomReq == true ? "1" : "0");
                        myCommand.Parameters.AddWithValue("@IntProposalNotes", proposal.IntProposalNotes);
                        myCommand.Parameters.AddWithValue("@SQFT", proposal.SQFT == true ? "1" : "0");
                        myCommand.Parameters.AddWithValue("@PlayAdv", proposal.PlayAdv == true ? "1" : "0");
                        myCommand.Parameters.AddWithValue("@Origin", "PM");
                        myCommand.ExecuteNonQuery ();
                    }
                }
            }
            catch ( Exception ex ) { return string.Format ( "CreateProposalOptions Error: {0}", ex.Message ); }
            return string.Empty;
        }

        /// <summary>
        /// Inserts one extension row holding ProposalNum, RequestType and the "PM" origin into
        /// tableName. It runs on its own connection, so it is independent of the proposal and
        /// options inserts. Returns an empty string on success or a prefixed error.
        /// </summary>
        public static string CreateProposalExt(DesignServicesData proposal, string tableName) {
            try {
                using ( SqlConnection SQLConnect = new SqlConnection ( _SQL_Connection_String ) ) {
                    SQLConnect.Open ();
                    string MyExecuteQuery = string.Empty;
                    MyExecuteQuery = string.Format("INSERT INTO [dbo].[{0}] ([ProposalNum], [RequestType], [Origin]) VALUES (@ProposalNum, @RequestType, @Origin)", EscapeTableName(tableName));
                    using ( SqlCommand myCommand = new SqlCommand (MyExecuteQuery, SQLConnect) ) {
                        myCommand.Parameters.AddWithValue("@ProposalNum", proposal.ProposalNum);
                        myCommand.Parameters.AddWithValue("@RequestType", proposal.RequestType);
                        myCommand.Parameters.AddWithValue("@Origin", "PM");
                        myCommand.ExecuteNonQuery ();
                    }
                }
            }
            catch ( Exception ex ) { return string.Format ( "CreateProposalExt Error: {0}", ex.Message ); }
            return string.Empty;
        }

        /// <summary>
        /// Doubles every "]" so the name can sit between the brackets the callers put around it.
        /// For example, "a]b" becomes "a]]b" and is read by SQL Server as the single name a]b. A
        /// null name is returned as null, and "[" is left untouched because only "]" ends a
        /// bracketed name.
        /// </summary>
        private static string EscapeTableName(string tableName) {
            return tableName == null ? tableName : tableName.Replace("]", "]]");
        }
        #endregion Functions

    }//End Class.
}
