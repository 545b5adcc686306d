/*
 * Reads promotional-code records and their line items from SQL Server tables and maps each row
 * into PromoCodeDataExt or PromoLineItem objects, trimming every column value to text. The list
 * queries filter by distributor abbreviation or by optional search fields and key their results by
 * promo code or project name. Two of them set aside rows whose project name contains "TEST - DO
 * NOT PROCESS" and hand those back only when the current user is the dev user. The single-record
 * lookups keep the last matching row and then attach its line items through
 * GetPromoLineItemFromPromoCode. Every method assigns a new connection to the shared sqlConnection
 * field, queries only after OpenSQLConnection succeeds, and swallows exceptions with a console
 * message.
 */
using PdfSharp.Drawing;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
	public partial class GALMELIN_Operations
	{
		#region------------------------ Get Promo Codes ---------------------------------

		/// <summary>
		/// Returns the unexpired, unused promo codes for one distributor abbreviation, keyed by
		/// promo code. Keys use the default case-sensitive string comparer, and when several rows
		/// share a code only the first row read is kept. If the connection cannot be opened or the
		/// query throws, whatever was collected so far is returned rather than null, which may be
		/// an empty dictionary.
		/// </summary>
		internal static Dictionary<string, PromoCodeDataExt> GetPromoCodesByRepAbbrev(string tablename, string RepAbbrev)
		{
			// valuesReady holds the normal rows. valuesExpired holds rows from test projects,
			// which are returned only to the dev user.
			var valuesReady = new Dictionary<string, PromoCodeDataExt>();
			var valuesExpired = new Dictionary<string, PromoCodeDataExt>();
			var whereStmnt = new List<string>();

			try
			{
				// The shared class-level field is overwritten on every call. The using block below
				// disposes the connection when the query finishes.
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					using (sqlConnection)
					{
						// The "---" literals are matched exactly, so only rows whose DateUsed and
						// DateExpired both hold that text are returned. The abbreviation is passed
						// as a parameter, and a null abbreviation becomes an empty string.
						var sqlStatement = $"USE {_DBDC};\n" +
							$"SELECT * FROM [{tablename}] WHERE [CompanyAbbrev] = @RepAbbrev " +
							$"AND [DateUsed] = '{"---"}' " +
							$"AND [DateExpired] = '{"---"}'";

						using (SqlCommand cmd = new SqlCommand(sqlStatement, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@RepAbbrev", RepAbbrev ?? string.Empty);

							using (SqlDataReader reader = cmd.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										// Every column is read as text and trimmed, and a database
										// NULL becomes an empty string through ToString.
										// ProjectName is upper-cased, so the test-project check
										// and any later lookups ignore case. Active is true only
										// when the column text is exactly "1".
										var PromoCodeData = new PromoCodeDataExt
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
											Active = reader["Active"].ToString().Trim() == "1" ? true : false,
										};

										// A project name such as "BRIDGE (TEST - DO NOT PROCESS)"
										// lands in valuesExpired, and every other row goes to
										// valuesReady.
										if(!PromoCodeData.ProjectName.ToUpper().Contains("TEST - DO NOT PROCESS"))
										{
											if (!valuesReady.ContainsKey(PromoCodeData.PromoCode))
											{
												valuesReady.Add(PromoCodeData.PromoCode, PromoCodeData);
											}
										}
										else
										{
											if (!valuesExpired.ContainsKey(PromoCodeData.PromoCode))
											{
												valuesExpired.Add(PromoCodeData.PromoCode, PromoCodeData);
											}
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
				// The exception is discarded, and the method falls through to return the rows read
				// before the failure.
				Console.WriteLine($"Error in function GetPromoCodesByRepAbbrev");
			}

			// For the dev user both sets are merged, so test projects appear as well. This runs
			// after the try block, so it also happens when the query failed part-way.
			if (PDU.Instance.User_Name == PDU.Instance.DevUser)
			{
				var valuesAll = valuesReady.Union(valuesExpired).ToDictionary(p => p.Key, p => p.Value);

				valuesReady = valuesAll;
			}

			return valuesReady;
		}

		/// <summary>
		/// Lists the unused promo codes for one distributor, keyed by upper-cased project name, so
		/// each project appears once with the first row read for it. Unlike
		/// GetPromoCodesByRepAbbrev, this query does not check DateExpired and keeps test projects.
		/// </summary>
		internal static Dictionary<string, PromoCodeDataExt> GetPromoCodeProjectNamesByRepAbbrev(string tablename, string RepAbbrev)
		{
			var values = new Dictionary<string, PromoCodeDataExt>();
			var whereStmnt = new List<string>();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					using (sqlConnection)
					{
						var sqlStatement = $"USE {_DBDC};\n" +
							$"SELECT * FROM [{tablename}] WHERE [CompanyAbbrev] = @RepAbbrev " +
							$"AND [DateUsed] = '{"---"}'";

						using (SqlCommand cmd = new SqlCommand(sqlStatement, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@RepAbbrev", RepAbbrev ?? string.Empty);

							using (SqlDataReader reader = cmd.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										var PromoCodeData = new PromoCodeDataExt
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
											Active = reader["Active"].ToString().Trim() == "1" ? true : false,
										};

										// ProjectName was already upper-cased when read, so this
										// key matches however the name was stored.
										var projName = PromoCodeData.ProjectName.ToUpper();

										if (!values.ContainsKey(projName))
										{
											values.Add(projName, PromoCodeData);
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
				Console.WriteLine($"Error in function GetPromoCodeProjectNamesByRepAbbrev");
			}

			return values;
		}

		/// <summary>
		/// Loads every line item whose PromoCode column equals the given code, in reader order. An
		/// empty list means the code has no items, while null means the query threw; callers check
		/// for null before assigning.
		/// </summary>
		internal static List<PromoLineItem> GetPromoLineItemFromPromoCode(string tablename, string promocode)
		{
			var values = new List<PromoLineItem>();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					// This form names the database, schema and table in one three-part identifier
					// instead of a separate USE statement.
					var sqlStatement = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE PromoCode=@promocode";

					using (sqlConnection)
					{
						using (SqlCommand cmd = new SqlCommand(sqlStatement, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@promocode", promocode ?? string.Empty);

							using (SqlDataReader reader = cmd.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										// Convert.ToInt32 throws on an empty or non-numeric
										// ItemQty. The catch then returns null and drops every
										// item already read.
										var lItem = new PromoLineItem
										{
											ID = reader["ID"].ToString().Trim(),
											PromoCode = reader["PromoCode"].ToString().Trim(),
											ItemNumber = reader["ItemNumber"].ToString().Trim(),
											ItemQty = Convert.ToInt32(reader["ItemQty"].ToString().Trim()),
											ItemType = reader["ItemType"].ToString().Trim(),
											ItemDescription = reader["ItemDescription"].ToString().Trim(),
											ItemDiscountAmount = reader["ItemDiscountAmount"].ToString().Trim(),
											ItemDiscountPercent = reader["ItemDiscountPercent"].ToString().Trim(),
										};

										values.Add(lItem);
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				Console.WriteLine($"Error in function GetPromoLineItemFromPromoCode");
				// Returning null here, unlike the promo-code list methods that return partial
				// results, lets callers tell a failed read apart from a code with no line items.
				return null;
			}

			return values;
		}

		/// <summary>
		/// Reads the whole line-item table and groups the rows into one list per promo code,
		/// keeping reader order within each list. Returns null if any row fails to convert.
		/// </summary>
		internal static Dictionary<string, List<PromoLineItem>> GetPromoLineItemsFromDatabase(string tablename)
		{
			var values = new Dictionary<string, List<PromoLineItem>>();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					var sqlStatement = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}]";

					using (sqlConnection)
					{
						using (SqlCommand cmd = new SqlCommand(sqlStatement, sqlConnection))
						{
							using (SqlDataReader reader = cmd.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										var lItem = new PromoLineItem
										{
											ID = reader["ID"].ToString().Trim(),
											PromoCode = reader["PromoCode"].ToString().Trim(),
											ItemNumber = reader["ItemNumber"].ToString().Trim(),
											ItemQty = Convert.ToInt32(reader["ItemQty"].ToString().Trim()),
											ItemType = reader["ItemType"].ToString().Trim(),
											ItemDescription = reader["ItemDescription"].ToString().Trim(),
											ItemDiscountAmount = reader["ItemDiscountAmount"].ToString().Trim(),
											ItemDiscountPercent = reader["ItemDiscountPercent"].ToString().Trim(),
										};

										// The first row for a code creates its list, and later
										// rows for that code are appended. For example, three rows
										// for code "A1" give values["A1"] a list of three items.
										if (!values.ContainsKey(lItem.PromoCode))
										{
											values.Add(lItem.PromoCode, new List<PromoLineItem> { lItem });
										}
										else
										{
											values[lItem.PromoCode].Add(lItem);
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
				Console.WriteLine($"Error in function GetPromoLineItemsFromDatabase");
				return null;
			}

			return values;
		}

		/// <summary>
		/// Searches promo codes by optional substring fields and a status filter, and returns them
		/// keyed by promo code, with test projects split out as in GetPromoCodesByRepAbbrev. An
		/// empty string skips a field, and distributor "All" also skips the distributor clause.
		/// When GetLineItems is set, each returned record gets its line items from the
		/// "PromoCodes.LineItems" table.
		/// </summary>
		internal static Dictionary<string, PromoCodeDataExt> GetPromoCodesFromDatabase2(string tablename, string projectName, string promoCode, string structureNum, string distributor, string filter, bool GetLineItems = false)
		{
			var valuesReady = new Dictionary<string, PromoCodeDataExt>();
			var valuesExpired = new Dictionary<string, PromoCodeDataExt>();
			var whereStmnt = new List<string>();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					using (sqlConnection)
					{
						var sqlStatement = $"USE {_DBDC};\n" +
							$"SELECT * FROM [{tablename}]";

						// Each non-empty field adds one LIKE clause. The clauses are joined with
						// AND below, so every given field must match.
						if (projectName != string.Empty) whereStmnt.Add($"[ProjectName] LIKE @projectName");
						if (promoCode != string.Empty) whereStmnt.Add($"[PromoCode] LIKE @promoCode");
						if (distributor != string.Empty && distributor != "All") whereStmnt.Add($"[CompanyAbbrev] LIKE @distributor");
						if (structureNum != string.Empty) whereStmnt.Add($"[StructureNum] LIKE @structureNum");

						// "Ready" needs DateUsed to equal "---" and DateQuoted to be empty.
						// "Used", "Expired" and "Quoted" each add one inequality test. Any
						// unrecognised filter adds nothing, which behaves like "Any".
						if (filter != "Any")
						{
							switch (filter)
							{
								case "Ready":
									whereStmnt.Add($"[DateUsed] = '{"---"}'");
									whereStmnt.Add($"[DateQuoted] = '{""}'");
									break;
								case "Used":
									whereStmnt.Add($"[DateUsed] != '{"---"}'");
									break;
								case "Expired":
									whereStmnt.Add($"[DateExpired] != '{"---"}'");
									break;
								case "Quoted":
									whereStmnt.Add($"[DateQuoted] != '{""}'");
									break;
								default:
									break;
							}
						}

						// With clauses [A, B, C] the statement becomes "... WHERE A AND B AND C".
						// With no clauses, the whole table is read.
						if (whereStmnt.Count == 1)
						{
							sqlStatement = sqlStatement + $" WHERE " + whereStmnt[0];
						}
						else if (whereStmnt.Count > 1)
						{
							foreach (var stmnt in whereStmnt)
							{
								// The first clause is found by string equality with the list's
								// first entry. This works because no two clauses built above have
								// the same text.
								if (stmnt == whereStmnt.First())
									sqlStatement = sqlStatement + $" WHERE " + stmnt;
								else
									sqlStatement = sqlStatement + $" AND " + stmnt;
							}
						}

						using (SqlCommand cmd = new SqlCommand(sqlStatement, sqlConnection))
						{
							// All four parameters are always added, whether or not their clauses
							// were included. Each value is wrapped in % so that LIKE matches
							// anywhere; for example, projectName "BRIDGE" becomes "%BRIDGE%".
							cmd.Parameters.AddWithValue("@projectName", $"%{projectName}%");
							cmd.Parameters.AddWithValue("@promoCode", $"%{promoCode}%");
							cmd.Parameters.AddWithValue("@distributor", $"%{distributor}%");
							cmd.Parameters.AddWithValue("@structureNum", $"%{structureNum}%");

							using (SqlDataReader reader = cmd.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										var PromoCodeData = new PromoCodeDataExt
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
											Active = reader["Active"].ToString().Trim() == "1" ? true : false,
										};

										if (PromoCodeData.ProjectName.ToUpper().Contains("TEST - DO NOT PROCESS"))
										{
											if (!valuesExpired.ContainsKey(PromoCodeData.PromoCode))
												valuesExpired.Add(PromoCodeData.PromoCode, PromoCodeData);
										}
										else
										{
											if (!valuesReady.ContainsKey(PromoCodeData.PromoCode))
												valuesReady.Add(PromoCodeData.PromoCode, PromoCodeData);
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
			}


			// The line-item table is read in full once for each dictionary, and only codes present
			// in that dictionary receive their list. Codes without line items keep whatever
			// PromoLineItems the object started with.
			if (valuesReady != null & GetLineItems)
			{
				var LineItems = GetPromoLineItemsFromDatabase("PromoCodes.LineItems");

				foreach (var lItem in LineItems)
				{
					var promo = lItem.Key;
					var values = lItem.Value;

					if (valuesReady.ContainsKey(promo))
					{
						valuesReady[promo].PromoLineItems = values;
					}
				}
			}

			if (valuesExpired != null & GetLineItems)
			{
				var LineItems = GetPromoLineItemsFromDatabase("PromoCodes.LineItems");

				foreach (var lItem in LineItems)
				{
					var promo = lItem.Key;
					var values = lItem.Value;

					if (valuesExpired.ContainsKey(promo))
					{
						valuesExpired[promo].PromoLineItems = values;
					}
				}
			}

			// This is the same dev-user merge as in GetPromoCodesByRepAbbrev. It runs after line
			// items are attached, so merged test-project records carry them too.
			if (PDU.Instance.User_Name == PDU.Instance.DevUser)
			{
				var valuesAll = valuesReady.Union(valuesExpired).ToDictionary(x => x.Key, x => x.Value);

				valuesReady = valuesAll;
			}

			return valuesReady;
		}

		/// <summary>
		/// Fetches the promo code row with the given ID and attaches its line items. If several
		/// rows match, the last one read wins. If none match, the blank object created at the start
		/// is returned rather than null; null comes back only when the query throws.
		/// </summary>
		internal static PromoCodeDataExt GetPromoCodeByID(string tablename, string ID)
		{
			PromoCodeDataExt values = new PromoCodeDataExt();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					var sqlStatement = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [ID]=@ID";

					using (sqlConnection)
					{
						using (SqlCommand cmd = new SqlCommand(sqlStatement, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@ID", ID ?? string.Empty);

							using (SqlDataReader reader = cmd.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										var PromoCodeData = new PromoCodeDataExt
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
											Active = reader["Active"].ToString().Trim() == "1" ? true : false,
										};

										values = PromoCodeData;
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				Console.WriteLine($"Error in function GetPromoCodeByID");
				return null;
			}

			if (values != null)
			{
				// This lookup runs after the using block above has disposed the first connection,
				// and it reassigns the shared field to a connection of its own. A null result
				// leaves PromoLineItems unchanged.
				var LineItemList = GetPromoLineItemFromPromoCode("PromoCodes.LineItems", values.PromoCode);

				if (LineItemList != null) values.PromoLineItems = LineItemList;
			}

			return values;
		}

		/// <summary>
		/// Looks up a promo code record by its exact code and returns null when no row matches or
		/// the query throws. The timing covers the whole call, including the line-item fetch. Notes
		/// is not read by this method.
		/// </summary>
		internal static PromoCodeDataExt GetPromoCodeByPromoCode(string tablename, string PromoCode)
		{
			var sw = new Stopwatch();
			sw.Start();


			PromoCodeDataExt values = null;
			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					var sqlStatement = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE [PromoCode]=@PromoCode";

					using (sqlConnection)
					{
						using (SqlCommand cmd = new SqlCommand(sqlStatement, sqlConnection))
						{
							// A null code is sent as an empty string, so it matches only rows with
							// an empty PromoCode.
							cmd.Parameters.AddWithValue("@PromoCode", PromoCode ?? string.Empty);

							using (SqlDataReader reader = cmd.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										var PromoCodeData = new PromoCodeDataExt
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
											SalesPerson = reader["SalesPerson"].ToString().Trim(),
											Active = reader["Active"].ToString().Trim() == "1" ? true : false,
										};

										// When codes are duplicated, the last row read overwrites
										// the earlier ones.
										values = PromoCodeData;
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				Console.WriteLine($"Error in function GetPromoCodeByPromoCode");
				return null;
			}

			if (values != null)
			{
				var LineItemList = GetPromoLineItemFromPromoCode("PromoCodes.LineItems", values.PromoCode);

				if (LineItemList != null) values.PromoLineItems = LineItemList;
			}

			sw.Stop();
			// The elapsed time is rounded to two decimals in seconds and converted to minutes only
			// above 60. For example, 90.5 seconds prints as about 1.5083 minutes, because the
			// division is not rounded again.
			var timeLapse = Math.Round(sw.Elapsed.TotalSeconds, 2);
			var tUnit = "seconds";
			if (timeLapse > 60)
			{
				timeLapse = timeLapse / 60;
				tUnit = "minutes";
			}
			Console.WriteLine($"GetPromoCodeByPromoCode took {timeLapse} {tUnit}\n");

			return values;
		}

		/// <summary>
		/// Finds one promo code from a pipe-separated criteria string in this order: company
		/// abbreviation, project name, project number, structure number, product type, e.g.
		/// "ABC|MAIN ST|101|S-4|BOX". Fewer than five parts throws inside the try and returns null.
		/// An empty string skips the query and also returns null. Notes is not read.
		/// </summary>
		internal static PromoCodeDataExt GetPromoCodeByCriteria(string tablename, string criteria)
		{
			PromoCodeDataExt values = null;

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				// No query runs unless the connection opens and the criteria string is non-empty.
				if (OpenSQLConnection(sqlConnection) && criteria != string.Empty)
				{
					var critList = criteria.Split('|').ToList();
					var comp = critList[0].Trim();
					var proj = critList[1].Trim();
					var projNum = critList[2].Trim();
					var structNum = critList[3].Trim();
					var prodType = critList[4].Trim();

					string sqlStatement = string.Empty;
					string projValue = proj;

					// A project name without an apostrophe is compared for exact equality.
					if (!proj.Contains("'"))
						sqlStatement = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE " +
							$"[CompanyAbbrev]=@comp " +
							$"AND [ProjectName]=@proj " +
							$"AND [ProjectNum]=@projNum " +
							$"AND [StructureNum]=@structNum " +
							$"AND [ProductType]=@prodType";
					else
					{
						var split = proj.Split('\'').ToList();
						// With one apostrophe, "O'HARE PLAZA" splits into ["O", "HARE PLAZA"], and
						// the pattern becomes "%HARE PLAZA%", which drops the text before the
						// apostrophe.
						if (split.Count == 2)
						{
							sqlStatement = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE " +
								$"[CompanyAbbrev]=@comp " +
								$"AND [ProjectName] LIKE @proj " +
								$"AND [ProjectNum]=@projNum " +
								$"AND [StructureNum]=@structNum " +
								$"AND [ProductType]=@prodType";
							projValue = $"%{split[1].Trim()}%";
						}
						else if (split.Count > 2)
						{
							sqlStatement = $"SELECT * FROM [{_DBDC}].[dbo].[{tablename}] WHERE " +
								$"[CompanyAbbrev]=@comp " +
								$"AND [ProjectName] LIKE @proj " +
								$"AND [ProjectNum]=@projNum " +
								$"AND [StructureNum]=@structNum " +
								$"AND [ProductType]=@prodType";
							// With two or more apostrophes, "A'B'C" gives "%A B C%": the first
							// three pieces are joined with spaces and any further pieces are
							// ignored.
							projValue = $"%{split[0].Trim()} {split[1].Trim()} {split[2].Trim()}%";
						}
					}



					using (sqlConnection)
					{
						using (SqlCommand cmd = new SqlCommand(sqlStatement, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@comp", comp);
							cmd.Parameters.AddWithValue("@proj", projValue);
							cmd.Parameters.AddWithValue("@projNum", projNum);
							cmd.Parameters.AddWithValue("@structNum", structNum);
							cmd.Parameters.AddWithValue("@prodType", prodType);

							using (SqlDataReader reader = cmd.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										var PromoCodeData = new PromoCodeDataExt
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
											SalesPerson = reader["SalesPerson"].ToString().Trim(),
											Active = reader["Active"].ToString().Trim() == "1" ? true : false,
										};

										// When several rows share all five criteria, the last row
										// read wins.
										values = PromoCodeData;
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				Console.WriteLine($"Error in function GetPromoCodeByCriteria");
				return null;
			}

			// Line items are fetched only when a matching row was found.
			if (values != null)
			{
				var LineItemList = GetPromoLineItemFromPromoCode("PromoCodes.LineItems", values.PromoCode);

				if (LineItemList != null) values.PromoLineItems = LineItemList;
			}

			return values;
		}
		#endregion ---------------------------------------------------------------------



	}
}
