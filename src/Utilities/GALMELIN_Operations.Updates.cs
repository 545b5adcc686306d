/*
 * Writes edited records back to SQL Server tables, one column at a time, through UpdateTableField.
 * UpdateTableField opens its own connection, builds an UPDATE from the given table and column
 * names, binds the value and key as parameters, and returns false after printing any error to the
 * console. The record methods combine those results with &=, so every field write still runs, but
 * one failure turns the whole result false. The part request and promo code updates then replace
 * child rows by deleting and reinserting them inside a TransactionScope. The other methods return
 * an empty string on success or an error text.
 */
using System;
using System.Data.SqlClient;
using System.IO;

namespace PurchaseManager.Utilities
{
  public partial class GALMELIN_Operations
	{
		#region Utility Functions (going away)

		/// <summary>
		/// Writes every start and end date and time field of a proposal time row by ID, then, if
		/// all were written, adds one change log entry. It returns an empty string on success or an
		/// error text. The connection opened here is not used by the field updates, which each
		/// open their own.
		/// </summary>
		public static string UpdateTimeDataRecord(string tableName, DataStructures.ProposalsTimeData ptd)
		{
			try
			{
				#region Open SQL Connection

				using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
				{
					// If the server cannot be reached, Open throws here and the catch returns
					// error text before any field is written.
					cnn.Open();
					string sqlStr = string.Empty;

					#region update Date/Time SQL Table

					// &= does not short-circuit, so every field is written even after one fails.
					// For example, if StartDay fails, the later fields are still written, updated
					// ends false, and no change log entry is made.
					bool updated = UpdateTableField(tableName, "StartMonth", ptd.StartMonth, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "StartDay", ptd.StartDay, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "StartYear", ptd.StartYear, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "EndMonth", ptd.EndMonth, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "EndDay", ptd.EndDay, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "EndYear", ptd.EndYear, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "StartHour", ptd.StartHour, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "StartMinute", ptd.StartMinute, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "StartSecond", ptd.StartSecond, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "StartAMPM", ptd.StartAMPM, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "EndHour", ptd.EndHour, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "EndMinute", ptd.EndMinute, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "EndSecond", ptd.EndSecond, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "EndAMPM", ptd.EndAMPM, "ID", ptd.ID.ToString());
					// UpdateTableField takes strings and trims them, so the values that are not
					// strings are turned into text with ToString first.
					updated &= UpdateTableField(tableName, "TimeSeconds", ptd.TimeSeconds.ToString(), "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "TimeFormatted", ptd.TimeFormatted, "ID", ptd.ID.ToString());
					updated &= UpdateTableField(tableName, "TimeStamp", ptd.TimeStamp.ToString(), "ID", ptd.ID.ToString());
					// Fields written before a failure stay written, because these updates run
					// outside any transaction.
					if (!updated)
						return "UpdateTimeDataRecord Error:\n\nNot every time field could be updated.";

					#endregion

						#region Create Change History Records
						
						// Builds the start part of the log text. For example, month 3, day 7, year
						// Y, hour 9, minute 05, second 00 and AM give "3/7/Y 9:05:00:AM", with the
						// AM/PM part joined by a colon.
						string changePart1 = string.Format("Start Date/Time: {0}/{1}/{2} {3}:{4}:{5}:{6}",
				              ptd.StartMonth, ptd.StartDay, ptd.StartYear, ptd.StartHour, ptd.StartMinute, ptd.StartSecond, ptd.StartAMPM);
				    string changePart2 = string.Format("Ends Date/Time: {0}/{1}/{2} {3}:{4}:{5}:{6}",
				              ptd.EndMonth, ptd.EndDay, ptd.EndYear, ptd.EndHour, ptd.EndMinute, ptd.EndSecond, ptd.EndAMPM);
				    string change = string.Format("Proposal/Poster time set to {0} - {1}.", changePart1, changePart2);

						// The log entry is keyed by ProposalNum, not by the row ID used for the
						// field updates.
						CreateProposalChangeLogEntries(ptd.ProposalNum, change, ptd.UserName);

						#endregion
				}

				#endregion
			}
			catch (System.Exception ex)
			{
				return string.Format("UpdateTimeDataRecord Error:\n\n{0}", ex.Message);
			}

			// An empty string is the success value; every failure path above returns non-empty
			// text.
			return string.Empty;
		}

		/// <summary>
		/// Writes a contact row by ID. The UserName column is set to the current user. Position,
		/// names, phone, cell and email are stored as the output of Security.Encrypt called with
		/// that user name, while CompanyID and CompanyName are stored as given.
		/// </summary>
		public static string UpdateDistAddressBookRecord(DataStructures.DistAddressBookRecord contact, string tableName)
		{
			// The user name is read once, so the value stored in UserName is the same one passed
			// to every Encrypt call for this row.
			var user = DataStructures.PDU.Instance.User_Name;

			try
			{
				#region Open SQL Connection

				using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
				{
					cnn.Open();
					string sqlStr = string.Empty;

					#region update SQL Table

					bool updated = UpdateTableField(tableName, "CompanyID", contact.CompanyID, "ID", contact.ID.ToString());
					updated &= UpdateTableField(tableName, "CompanyName", contact.CompanyName, "ID", contact.ID.ToString());
					updated &= UpdateTableField(tableName, "UserName", user, "ID", contact.ID.ToString());
					var encPos = Security.Encrypt(contact.Position, user);
					updated &= UpdateTableField(tableName, "Position", encPos, "ID", contact.ID.ToString());
					var encFirstName = Security.Encrypt(contact.FirstName, user);
					updated &= UpdateTableField(tableName, "FirstName", encFirstName, "ID", contact.ID.ToString());
					var encLastName = Security.Encrypt(contact.LastName, user);
					updated &= UpdateTableField(tableName, "LastName", encLastName, "ID", contact.ID.ToString());
					var encPhone = Security.Encrypt(contact.Phone, user);
					updated &= UpdateTableField(tableName, "Phone", encPhone, "ID", contact.ID.ToString());
					var encCell = Security.Encrypt(contact.Cell, user);
					updated &= UpdateTableField(tableName, "Cell", encCell, "ID", contact.ID.ToString());
					var encEmail = Security.Encrypt(contact.Email, user);
					updated &= UpdateTableField(tableName, "Email", encEmail, "ID", contact.ID.ToString());
					// No rollback is done here: fields written before the failing one keep their
					// new values.
					if (!updated)
						return "UpdateDistAddressBookRecord Error:\n\nNot every contact field could be updated.";

					#endregion
				}

				#endregion
			}
			catch (System.Exception ex)
			{
				return string.Format("UpdateDistAddressBookRecord Error:\n\n{0}", ex.Message);
			}

			return string.Empty;
		}

		/// <summary>
		/// Writes only the Active column. The row is matched by the original Type, so it is still
		/// found when the edited copy carries a different Type, but a changed Type itself is never
		/// written.
		/// </summary>
		public static string UpdateListType(SQLTables.ListType UpdatedType, SQLTables.ListType OriginalType, string tableName)
		{
			try
			{
				if (!UpdateTableField(tableName, "Active", UpdatedType.Active.ToString(), "Type", OriginalType.Type))
					return "UpdateListType Error:\n\nThe Active field could not be updated.";
			}
			catch (System.Exception ex)
			{
				return string.Format("UpdateListType Error:\n\n{0}", ex.Message);
			}
			return string.Empty;
		}

		/// <summary>
		/// This function updates an existing record in the PartRequests, PartRequestsDetails & SiteData SQL tables.
		/// If a main record field cannot be updated it returns false before any child rows are deleted.
		/// </summary>
		internal static bool UpdatePartRequest(string tableName, DataStructures.PartRequestRecordExt prr, bool updateFiles)
		{

			try
			{
				string recordID = prr.ID.ToString();

				#region Update main RR record

				// Each value is trimmed before it is written. A null string property throws a
				// NullReferenceException here, which the catch turns into a false result.
				bool updated = UpdateTableField(tableName, "Status", prr.Status.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "PRNumber", prr.PRNumber.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "PQNumber", prr.PQNumber.Trim(), "ID", recordID);
				// ProjectName is stored in upper case. Notes below is passed untrimmed, but
				// UpdateTableField trims every value anyway.
				updated &= UpdateTableField(tableName, "ProjectName", prr.ProjectName.ToUpper().Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "SalesResponsibleFirstName", prr.SalesResponsibleFirstName.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "SalesResponsibleLastName", prr.SalesResponsibleLastName.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "Date", prr.Date.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "CompanyName", prr.CompanyName.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "CompanyAbbrev", prr.CompanyAbbrev.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "CompanyAccountNum", prr.CompanyAccountNum.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "ContactID", prr.ContactID.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "StateTerritory", prr.StateTerritory.Trim(), "ID", recordID);
				// The boolean is stored as "1" or "0".
				updated &= UpdateTableField(tableName, "ExistingPG", prr.ExistingPG ? "1" : "0", "ID", recordID);
				updated &= UpdateTableField(tableName, "YearOrdered", prr.YearOrdered.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "SystemType", prr.SystemType.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "ReqReason", prr.ReqReason.Trim(), "ID", recordID);
				updated &= UpdateTableField(tableName, "Notes", prr.Notes, "ID", recordID);
				// This returns before the transaction scope exists, so no child rows are deleted
				// or inserted.
				if (!updated)
					return false;

        #endregion

        #region Delete Old PurchaseRequest data

        // Child rows are removed by PRNumber and then inserted again below, all in one
        // transaction, so when an insert fails the deletes are undone and the old child rows are
        // kept (the header fields written above stay changed). The trimmed PRNumber used here
        // must match the [Key] used by the inserts.
        using var scope = new System.Transactions.TransactionScope();
        // cmd holds the child table name passed to DeletePartRequestData, and it is reused for
        // each table in turn.
        string cmd = "PartRequestDetails";
				DeletePartRequestData(cmd, prr.PRNumber.Trim());

				// When updateFiles is false, the attachment rows are neither deleted nor
				// reinserted, so the stored list stays as it was.
				if (updateFiles) // only updated if user has chosen to add or remove a file
				{
					cmd = "PartRequestFiles";
					DeletePartRequestData(cmd, prr.PRNumber.Trim());
				}

				cmd = "PartRequestShipData";
				DeletePartRequestData(cmd, prr.PRNumber.Trim());

				cmd = "PartRequestSiteData";
				DeletePartRequestData(cmd, prr.PRNumber.Trim());

				// This is called with the same trimmed PR number and is paired with the freight
				// quote insert into _FQTableName at the end of this method.
				DeletePartFQRecord(prr.PRNumber.Trim());

        #endregion

        #region Add updated Purchase Request detail records

        // Connections opened inside the TransactionScope enlist in its ambient transaction, so
        // these inserts commit or roll back together with the deletes above.
        using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
				{
					cnn.Open();
					string queryStr = string.Empty;

					#region Create new Purchase Request Detail records

					// One detail row is inserted per part. An empty parts list leaves the request
					// with no detail rows.
					foreach (DataStructures.PurchasesPartsExt pp in prr.PurchasesPartsList)
					{
						// The table name here is the fixed "PartRequestDetails", not the tableName
						// argument.
						queryStr = string.Format(
							  "INSERT INTO [dbo].[{0}] ([Key], [ParentPN], [ParentID], [PartNumber], [Description], [Color], [Qty], [Price], [Discount], [AdjPrice]) VALUES (@Key, @ParentPN, @ParentID, @PartNumber, @Description, @Color, @Qty, @Price, @Discount, @AdjPrice)"
							  , "PartRequestDetails");

						using (SqlCommand cmd1 = new SqlCommand(queryStr, cnn))
						{
							cmd1.Parameters.AddWithValue("@Key", prr.PRNumber.Trim());
							cmd1.Parameters.AddWithValue("@PartNumber", pp.PartNumber.Trim());
							cmd1.Parameters.AddWithValue("@ParentPN", pp.ParentPN.Trim());
							cmd1.Parameters.AddWithValue("@ParentID", pp.ParentID.Trim());
							cmd1.Parameters.AddWithValue("@Description", pp.Description.Trim());
							cmd1.Parameters.AddWithValue("@Color", pp.Color.Trim());

							// TryParse uses the current culture and leaves 0 when the text cannot
							// be parsed. For example, Qty "2.5" is stored as 2.5, and "abc" or an
							// empty string is stored as 0.
							double d1;
							double.TryParse(pp.Qty, out d1);
							cmd1.Parameters.AddWithValue("@Qty", d1);
							double d2;
							// MSRP is stored in the Price column, and further down, TotalCost is
							// stored in AdjPrice.
							double.TryParse(pp.MSRP, out d2);
							cmd1.Parameters.AddWithValue("@Price", d2);
							double d3;
							double.TryParse(pp.Discount, out d3);
							cmd1.Parameters.AddWithValue("@Discount", d3);
							double d4;
							double.TryParse(pp.TotalCost, out d4);
							cmd1.Parameters.AddWithValue("@AdjPrice", d4);
							cmd1.ExecuteNonQuery();
						}
					}
					#endregion
				}

				#endregion

        #region Add updated File Attachments

        if (updateFiles) // only updates if user has chosen to add or remove a file
				{
					using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
					{
						#region Create new File Attachments records

						cnn.Open();
						string queryStr = string.Empty;

						// Rows are inserted in dictionary enumeration order, and the keys are not
						// used.
						foreach (DataStructures.FileAttachmentInfoExt fai in prr.FileAttachmentsDictionary.Values)
						{
							queryStr = string.Format(
								"INSERT INTO [dbo].[{0}] ([Key], [Filename], [Description]) VALUES (@Key, @Filename, @Description)"
								, "PartRequestFiles");

							// Joins the directory and file name with a backslash. For example,
							// "C:\Docs" and "a.pdf" give "C:\Docs\a.pdf", and this full path is
							// what gets stored.
							string filename = string.Format(@"{0}\{1}", fai.DirectoryName, fai.Filename);

							// An attachment whose file no longer exists on disk is skipped.
							// Because the old rows were deleted, it drops out of the stored list.
							if (File.Exists(filename))
							{
								var info = new FileInfo(filename);
								// The Description column receives the size text from
								// GetFileSizeTextFromLength, not any user-entered description.
								string length = Utilities.GetFileSizeTextFromLength(info.Length);

								using (SqlCommand cmd1 = new SqlCommand(queryStr, cnn))
								{
									cmd1.Parameters.AddWithValue("@Key", prr.PRNumber.Trim());
									cmd1.Parameters.AddWithValue("@Filename", filename);
									cmd1.Parameters.AddWithValue("@Description", length);
									cmd1.ExecuteNonQuery();
								}
							}
						}

						#endregion
					}
				}

				#endregion

        #region Create new Site data records

        // Exactly one site row is written per request, built from SiteData.
        using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
				{
					cnn.Open();
					string queryStr = string.Empty;

					#region Create new Site record

					queryStr = string.Format(
						"INSERT INTO [dbo].[{0}] ([Key], [LocationName], [AddressLine1], [AddressLine2], [City], [State], [Zip], [Country], [ContactName], [ContactPhone]) " +
						"VALUES (@Key, @LocationName, @AddressLine1, @AddressLine2, @City, @State, @Zip, @Country, @ContactName, @ContactPhone)"
						, "PartRequestSiteData");

					using (SqlCommand cmd1 = new SqlCommand(queryStr, cnn))
					{
						cmd1.Parameters.AddWithValue("@Key", prr.PRNumber.Trim());
						// The Ship* properties of SiteData map onto the LocationName, address and
						// Zip columns.
						cmd1.Parameters.AddWithValue("@LocationName", prr.SiteData.ShipName.Trim());
						cmd1.Parameters.AddWithValue("@AddressLine1", prr.SiteData.ShipAddress1.Trim());
						cmd1.Parameters.AddWithValue("@AddressLine2", prr.SiteData.ShipAddress2.Trim());
						cmd1.Parameters.AddWithValue("@City", prr.SiteData.ShipCity.Trim());
						cmd1.Parameters.AddWithValue("@State", prr.SiteData.ShipState.Trim());
						cmd1.Parameters.AddWithValue("@Zip", prr.SiteData.ShipPostalCode.Trim());
						cmd1.Parameters.AddWithValue("@Country", prr.SiteData.ShipCountry.Trim());
						cmd1.Parameters.AddWithValue("@ContactName", prr.SiteData.ContactName.Trim());
						cmd1.Parameters.AddWithValue("@ContactPhone", prr.SiteData.ContactPhone.Trim());
						cmd1.ExecuteNonQuery();
					}

					#endregion


				} // end Create new Site data records

        #endregion

        #region Create new record in PartRequestShipData table

        // Exactly one shipping row is written, carrying both the address and the freight quote
        // fields from ShippingDataExt.
        using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
				{
					cnn.Open();
					string queryStr = string.Empty;

					#region Create new Shipping Data record

					queryStr = string.Format("INSERT INTO [dbo].[{0}] ([Key], [LocationName], [AddressLine1], [AddressLine2], [City], [State], [Zip], [Country], [ContactName], [ContactPhone], [FQCarrier], [FQNumber], [FQDate], [FQAmount], [FQNotes]) VALUES " +
											   "(@Key, @LocationName, @AddressLine1, @AddressLine2, @City, @State, @Zip, @Country, @ContactName, @ContactPhone, @FQCarrier, @FQNumber, @FQDate, @FQAmount, @FQNotes)"
						, "PartRequestShipData");

					using (SqlCommand cmd1 = new SqlCommand(queryStr, cnn))
					{
						cmd1.Parameters.AddWithValue("@Key", prr.PRNumber.Trim());
						cmd1.Parameters.AddWithValue("@LocationName", prr.ShippingDataExt.ShipName.Trim());
						cmd1.Parameters.AddWithValue("@AddressLine1", prr.ShippingDataExt.ShipAddress1.Trim());
						cmd1.Parameters.AddWithValue("@AddressLine2", prr.ShippingDataExt.ShipAddress2.Trim());
						cmd1.Parameters.AddWithValue("@City", prr.ShippingDataExt.ShipCity.Trim());
						cmd1.Parameters.AddWithValue("@State", prr.ShippingDataExt.ShipState.Trim());
						cmd1.Parameters.AddWithValue("@Zip", prr.ShippingDataExt.ShipPostalCode.Trim());
						cmd1.Parameters.AddWithValue("@Country", prr.ShippingDataExt.ShipCountry.Trim());
						cmd1.Parameters.AddWithValue("@ContactName", prr.ShippingDataExt.ContactName.Trim());
						cmd1.Parameters.AddWithValue("@ContactPhone", prr.ShippingDataExt.ContactPhone.Trim());
						cmd1.Parameters.AddWithValue("@FQNumber", prr.ShippingDataExt.FQNumber.Trim());
						cmd1.Parameters.AddWithValue("@FQCarrier", prr.ShippingDataExt.FQCarrier.Trim());
						cmd1.Parameters.AddWithValue("@FQDate", prr.ShippingDataExt.FQDate.Trim());

						double d;
						// A zero or unparsable amount is stored as an empty string, and any other
						// amount as the double's text. For example, "125.50" becomes "125.5", and
						// "0" or "n/a" becomes "".
						double.TryParse(prr.ShippingDataExt.FQAmount, out d);
						cmd1.Parameters.AddWithValue("@FQAmount", d != 0 ? d.ToString() : string.Empty);

						// FQNotes is passed as is, without trimming, unlike the other fields.
						cmd1.Parameters.AddWithValue("@FQNotes", prr.ShippingDataExt.FQNotes);
						cmd1.ExecuteNonQuery();
					}

					#endregion
				}

				#endregion

        #region Create new record FQUnfilledData table

        // A freight quote row is inserted on every update, even when FQNumber is empty.
        using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
				{
					cnn.Open();
					string queryStr = string.Empty;

					#region Create new Freight Quote record

					// The target table comes from the class field _FQTableName.
					queryStr = string.Format("INSERT INTO [dbo].[{0}] ([FQNumber], [PQNumber], [Key], [Date], [Carrier], [FQAmount], [Notes]) VALUES " +
											   "(@FQNumber, @PQNumber, @Key, @Date, @Carrier, @FQAmount, @Notes)", _FQTableName);

					using (SqlCommand cmd1 = new SqlCommand(queryStr, cnn))
					{
						cmd1.Parameters.AddWithValue("@FQNumber", prr.ShippingDataExt.FQNumber.Trim());
						cmd1.Parameters.AddWithValue("@PQNumber", prr.PQNumber.Trim());
						cmd1.Parameters.AddWithValue("@Key", prr.PRNumber.Trim());
						// FQDate is stored untrimmed here, while the shipping row above stores it
						// trimmed.
						cmd1.Parameters.AddWithValue("@Date", prr.ShippingDataExt.FQDate);
						cmd1.Parameters.AddWithValue("@Carrier", prr.ShippingDataExt.FQCarrier.Trim());

						double prrAmt;
						double.TryParse(prr.ShippingDataExt.FQAmount, out prrAmt);
						// This uses the same zero-to-empty rule as the shipping row, so both
						// tables hold the same amount text.
						cmd1.Parameters.AddWithValue("@FQAmount", prrAmt != 0 ? prrAmt.ToString() : string.Empty);

						cmd1.Parameters.AddWithValue("@Notes", prr.ShippingDataExt.FQNotes);
						cmd1.ExecuteNonQuery();
					}

					#endregion
				}


				#endregion

				// Complete marks the work to commit when the scope is disposed at the end of the
				// try block. Any exception before this point skips Complete, so disposal rolls
				// back the deletes and inserts.
				scope.Complete();
				// updated is always true here, because a false value returned earlier.
				return updated;
			}
			catch (System.Exception ex)
			{
				// The message goes only to the console; the caller receives just false.
				System.Console.WriteLine(string.Format("UpdatePartRequest Error:\n\n{0}", ex.Message));
			}
			return false;
		}

		/// <summary>
		/// Updates a promo code row, writing only the fields that differ from the stored copy.
		/// DateModified is always set from the server clock. It returns false and sets ErrorMessage
		/// when the stored row cannot be read. When a field update fails it returns false and leaves
		/// the line items as they were; otherwise the line items are replaced, or kept as they were
		/// if replacing them fails.
		/// </summary>
		internal static bool UpdatePromoCode2(DataStructures.PromoCodeDataExt pc, string tablename)
		{
			// Stays false unless the method runs through to the line-item step.
			bool result = false;

			try
			{
		
				// Reads the stored row so that only changed fields are written. A null result is
				// treated as a connection failure.
				var pcOrig = GetPromoCodeByID(tablename, pc.ID);

				if (pcOrig == null)
				{
					// ErrorMessage is a class-wide value and is set only on this path.
					ErrorMessage = "GetPromoCodeByID Error. Unable to connect to the Quavivan database server.";
					return false;
				}

				// use the ID of the record that will be updated
				var recordID = pc.ID;
				// Starts true because each field write below is conditional. With no edits, only
				// DateModified is written.
				bool updated = true;

				// These are exact string comparisons. A value that differs only by surrounding
				// whitespace is still rewritten, and UpdateTableField trims it.
				if (pcOrig.PromoCode != pc.PromoCode) updated &= UpdateTableField(tablename, "PromoCode", pc.PromoCode.Trim(), "ID", recordID);
				if (pcOrig.DateCreated != pc.DateCreated) updated &= UpdateTableField(tablename, "DateCreated", pc.DateCreated.Trim(), "ID", recordID);
				// The timestamp comes from the database server's clock, so it does not depend on
				// the client machine's time.
				var dateModified = GetSQLServerTime().ToString();
				updated &= UpdateTableField(tablename, "DateModified", dateModified.Trim(), "ID", recordID);
				if (pcOrig.DateQuoted != pc.DateQuoted) updated &= UpdateTableField(tablename, "DateQuoted", pc.DateQuoted.Trim(), "ID", recordID);
				if (pcOrig.DateUsed != pc.DateUsed) updated &= UpdateTableField(tablename, "DateUsed", pc.DateUsed.Trim(), "ID", recordID);
				if (pcOrig.DateExpired != pc.DateExpired) updated &= UpdateTableField(tablename, "DateExpired", pc.DateExpired.Trim(), "ID", recordID);
				if (pcOrig.PurchaseID != pc.PurchaseID) updated &= UpdateTableField(tablename, "PurchaseID", pc.PurchaseID.Trim(), "ID", recordID);
				if (pcOrig.CreatedBy != pc.CreatedBy) updated &= UpdateTableField(tablename, "CreatedBy", pc.CreatedBy.Trim(), "ID", recordID);
				if (pcOrig.UsedBy != pc.UsedBy) updated &= UpdateTableField(tablename, "UsedBy", pc.UsedBy.Trim(), "ID", recordID);
				if (pcOrig.CompanyAbbrev != pc.CompanyAbbrev) updated &= UpdateTableField(tablename, "CompanyAbbrev", pc.CompanyAbbrev.Trim(), "ID", recordID);
				// The comparison ignores case, so an edit that only changes letter case, such as
				// "Alpha" to "ALPHA", is not written. The name is stored trimmed but not
				// upper-cased.
				if (pcOrig.ProjectName.ToUpper() != pc.ProjectName.ToUpper()) updated &= UpdateTableField(tablename, "ProjectName", pc.ProjectName.Trim(), "ID", recordID);
				if (pcOrig.ProjectNum != pc.ProjectNum) updated &= UpdateTableField(tablename, "ProjectNum", pc.ProjectNum.Trim(), "ID", recordID);
				if (pcOrig.StructureNum != pc.StructureNum) updated &= UpdateTableField(tablename, "StructureNum", pc.StructureNum.Trim(), "ID", recordID);
				if (pcOrig.Qty != pc.Qty) updated &= UpdateTableField(tablename, "Qty", pc.Qty.Trim(), "ID", recordID);
				if (pcOrig.ProductType != pc.ProductType) updated &= UpdateTableField(tablename, "ProductType", pc.ProductType.Trim(), "ID", recordID);
				if (pcOrig.PromoDiscount != pc.PromoDiscount) updated &= UpdateTableField(tablename, "PromoDiscount", pc.PromoDiscount.Trim(), "ID", recordID);
				if (pcOrig.FromDate != pc.FromDate) updated &= UpdateTableField(tablename, "FromDate", pc.FromDate.Trim(), "ID", recordID);
				if (pcOrig.ToDate != pc.ToDate) updated &= UpdateTableField(tablename, "ToDate", pc.ToDate.Trim(), "ID", recordID);
				if (pcOrig.Notes != pc.Notes) updated &= UpdateTableField(tablename, "Notes", pc.Notes, "ID", recordID);
				if (pcOrig.SalesPerson != pc.SalesPerson)
				{
					// An empty salesperson is stored as "---", and pc is changed too, so the
					// caller's object shows "---" afterwards.
					if (pc.SalesPerson == string.Empty)
						pc.SalesPerson = "---";

					updated &= UpdateTableField(tablename, "SalesPerson", pc.SalesPerson, "ID", recordID);
				}

				// Active is stored as "1" or "0".
				if (pcOrig.Active != pc.Active) updated &= UpdateTableField(tablename, "Active", pc.Active ? "1" : "0", "ID", recordID);
				// This returns before the transaction scope is opened, so the line items are left
				// untouched.
				if (!updated)
					return false;

				// Line items are kept in a table named after the promo table with ".LineItems"
				// appended. They are deleted by the new PromoCode value. If the code itself
				// changed, the items filed under the old code are not removed by this step.
				// The delete and the inserts share one transaction, so when either fails the old
				// line items are kept.
				string path = tablename + ".LineItems";
				using var scope = new System.Transactions.TransactionScope();
				// Both calls report by text. Concatenating them means any non-empty message from
				// either keeps Complete from running.
				string lineItemsError = DeletePromoCodeLineItems(path, pc.PromoCode.Trim());
				lineItemsError += CreatePromoCodeLineItems(path, pc);
				if (lineItemsError == string.Empty) scope.Complete();

				// The result reflects only the field writes. When the line items fail and are
				// rolled back, the method still returns true if every field was written.
				result = updated;
			}
			catch (System.Exception ex)
			{
				// Exceptions go only to the console, and result stays false.
				System.Console.WriteLine(string.Format("UpdatePromoCode2 Error:\n\n{0}", ex.Message));
			}

			return result;
		}

		/// <summary>
		/// Sets one column on every row whose WhereField matches WhereValue. The table and column
		/// names go into bracketed identifiers, while the values are bound as parameters. It
		/// returns true when the statement runs, even if no row matched, since the affected-row
		/// count is ignored.
		/// </summary>
		public static bool UpdateTableField(string tableName, string fieldName, string fieldValue, string WhereField, string WhereValue)
		{
			try
			{
				#region Open SQL Connection

				using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
				{
					cnn.Open();

					// For example, table "Proposals", field "StartDay" and where field "ID" give
					// "UPDATE [dbo].[Proposals] SET [StartDay] = @fieldValue WHERE [ID] =
					// @whereValue;".
					string UpdateSQLString = string.Format("UPDATE [dbo].[{0}] SET [{1}] = @fieldValue WHERE [{2}] = @whereValue;", 
            tableName, fieldName, WhereField);

					SqlCommand updateCommand = new SqlCommand(UpdateSQLString, cnn);

					using (updateCommand)
					{
						// The value is sent as text, so SQL Server converts it to the column's
						// type, for example "1" for a bit column or an ID string for a numeric
						// key. A null fieldValue throws here and ends as false.
						updateCommand.Parameters.AddWithValue("@fieldValue", fieldValue.Trim());
						// A null key becomes an empty string, so it matches rows whose key column
						// holds an empty value.
						updateCommand.Parameters.AddWithValue("@whereValue", WhereValue ?? string.Empty);
						updateCommand.ExecuteNonQuery();
					}
				}

				#endregion
			}
			catch (System.Exception ex)
			{
				// Errors are reported only on the console, and the caller sees false.
				System.Console.WriteLine(string.Format("UpdateTableField Error:\n\n{0}", ex.Message));
				return false;
			}
			return true;
		}

		/// <summary>
		/// This overload works the same way, but a row is changed only when both key columns match
		/// their values.
		/// </summary>
		public static bool UpdateTableField(string tableName, string fieldName, string fieldValue, string WhereField1, string WhereValue1, string WhereField2, string WhereValue2)
		{
			try
			{
				#region Open SQL Connection

				using (SqlConnection cnn = new SqlConnection(_SQL_Connection_String))
				{
					cnn.Open();

					// For example, keys "Type" and "Name" give "WHERE [Type] = @whereValue1 AND
					// [Name] = @whereValue2;".
					string UpdateSQLString = string.Format("UPDATE [dbo].[{0}] SET [{1}] = @fieldValue WHERE [{2}] = @whereValue1 AND [{3}] = @whereValue2;",
            tableName, fieldName, WhereField1, WhereField2);

					SqlCommand updateCommand = new SqlCommand(UpdateSQLString, cnn);

					using (updateCommand)
					{
						updateCommand.Parameters.AddWithValue("@fieldValue", fieldValue.Trim());
						// Each null key value becomes an empty string, as in the single-key
						// overload.
						updateCommand.Parameters.AddWithValue("@whereValue1", WhereValue1 ?? string.Empty);
						updateCommand.Parameters.AddWithValue("@whereValue2", WhereValue2 ?? string.Empty);
						updateCommand.ExecuteNonQuery();
					}
				}

				#endregion
			}
			catch (System.Exception ex)
			{
				System.Console.WriteLine(string.Format("UpdateTableField Error:\n\n{0}", ex.Message));
				return false;
			}
			// true means the statement ran without an exception, not that any row changed.
			return true;
		}

    #endregion Utility Functions
  }
}
