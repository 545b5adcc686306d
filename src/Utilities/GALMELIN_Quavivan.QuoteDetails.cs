/*
 * Reads quote data from SQL Server tables in the database named by _DBDC: quote headers, their
 * line items, shipping addresses and per-part component lists. Each row becomes a PurchaseManager
 * data object, with every text column trimmed. Each method opens its own connection through
 * OpenSQLConnection, stores it in the shared static sqlConnection field and disposes it with a
 * using block, so every call replaces the connection left by the previous one.
 * GetPDQuotesByQuoteNumbers and GetPDQuoteByPartNumber load headers and then attach line items
 * from GetPDQuoteDetails, while the transfer overload of GetPDQuoteDetails calls
 * GetPDQuoteComponents for each line. Failures are printed to the console and returned as null,
 * which some callers here retry after Utilities.ThreadDelay; an empty collection means the query
 * ran but found nothing.
 */
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Data;
using System.Diagnostics;


namespace PurchaseManager.Utilities
{
	public partial class GALMELIN_Quavivan 
	{		
		// PDQuotes
		internal static Dictionary<string, PDQuotesType> GetPDQuotesByQuoteNumbers(string tableName, List<string> QuoteNumbers)
		{
			// retList is the result; tmpDict collects rows while the reader is open and keeps only
			// the first row seen for each QuoteNumber.
			Dictionary<string, PDQuotesType> retList = new Dictionary<string, PDQuotesType>();
			Dictionary<string, PDQuotesType> tmpDict = new Dictionary<string, PDQuotesType>();

			// An empty list returns null rather than an empty dictionary. Null is also returned
			// when the connection fails to open, when an exception is thrown, or when the line
			// items cannot be read after one retry.
			if (QuoteNumbers.Count > 0)
			{
				// Builds the SQL IN list by hand: each number is wrapped in single quotes,
				// embedded quotes are doubled and null is treated as empty, so A1 and O'B become
				// 'A1', 'O''B'.
				string QuoteNumbersString = string.Empty;
				int cnt = 0;
				foreach (string str in QuoteNumbers)
				{
					QuoteNumbersString += string.Format("'{0}'", (str ?? string.Empty).Replace("'", "''"));
					// cnt tracks the position so that a separator goes only between items, never
					// after the last one.
					if (cnt < QuoteNumbers.Count - 1) QuoteNumbersString += string.Format(", ");
					cnt++;
				}

				try
				{
					sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

					Stopwatch sw = new Stopwatch();
					if (OpenSQLConnection(sqlConnection))
					{
						// Only rows whose Active column is '1' are returned; the quote numbers are
						// inserted already quoted by the loop above.
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='1' AND [QuoteNumber] IN ({2})", _DBDC, tableName, QuoteNumbersString);
						sw.Start();
						using (sqlConnection)
						{
							using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
							{
								using (SqlDataReader rdr = cmd.ExecuteReader())
								{
									if (rdr != null)
									{
										while (rdr.Read())
										{
											// ID must hold an integer: Convert.ToInt32 throws
											// otherwise, and the catch below turns that into a
											// null result for the whole call.
											PDQuotesType quote = new PDQuotesType() {
												ID = Convert.ToInt32(rdr["ID"].ToString().Trim()),												
												QuoteNumber = rdr["QuoteNumber"].ToString().Trim(),
												QuoteType = rdr["QuoteType"].ToString().Trim(),
												QuoteOrigin = rdr["QuoteOrigin"].ToString().Trim(),
												CompanyName = rdr["CompanyName"].ToString().Trim(),
												SalesContactResponsible = rdr["SalesContactResponsible"].ToString().Trim(),
												Designer = rdr["Designer"].ToString().Trim(),
												ProjectName = rdr["ProjectName"].ToString().Trim(),
												ProjectNumber = rdr["ProjectNumber"].ToString().Trim(),
												ProjectType = rdr["ProjectType"].ToString().Trim(),
												City = rdr["City"].ToString().Trim(),
												State = rdr["State"].ToString().Trim(),
												Zip = rdr["Zip"].ToString().Trim(),
												Notes = rdr["Notes"].ToString().Trim(),
												OrderRetail = rdr["OrderRetail"].ToString().Trim(),
												OrderCost = rdr["OrderCost"].ToString().Trim(),
												Freight = rdr["Freight"].ToString().Trim(),
												TotalCost = rdr["TotalCost"].ToString().Trim(),
												TotalRetail = rdr["TotalRetail"].ToString().Trim(),
												Active = rdr["Active"].ToString().Trim()
											};
											// QuoteDate is stored as text in several shapes; the
											// branches below rewrite the recognised ones to
											// month/day/year and leave the rest unchanged.
											string OrderDateString = rdr["QuoteDate"].ToString().Trim();
											Dictionary<string, string> Months = new Dictionary<string, string>()
											{
												{"Jan", "1"},
												{"Feb", "2"},
												{"Mar", "3"},
												{"Apr", "4"},
												{"May", "5"},
												{"Jun", "6"},
												{"Jul", "7"},
												{"Aug", "8"},
												{"Sep", "9"},
												{"Oct", "10"},
												{"Nov", "11"},
												{"Dec", "12"}
											};

											// Dash dates with a month abbreviation in the middle
											// become month/day/year: "05-Mar-2021" splits into 05,
											// Mar and 2021 and becomes "3/05/2021". Once the
											// middle part matches, a third part must exist, so
											// "05-Mar" throws. A middle part that is not an exact
											// abbreviation, as in "05-March-2021", leaves the text
											// unchanged.
											if (OrderDateString.Contains("-") && (OrderDateString.Contains("Jan") || OrderDateString.Contains("Feb") || OrderDateString.Contains("Mar") || OrderDateString.Contains("Apr") || OrderDateString.Contains("May") || OrderDateString.Contains("Jun") || OrderDateString.Contains("Jul") || OrderDateString.Contains("Aug") || OrderDateString.Contains("Sep") || OrderDateString.Contains("Oct") || OrderDateString.Contains("Nov") || OrderDateString.Contains("Dec")))
											{
												List<string> tmpDateParts = OrderDateString.Split('-').ToList();
												if (Months.Keys.Contains(tmpDateParts[1]))
												{
													if (Months.ContainsKey(tmpDateParts[1])) OrderDateString = string.Format("{0}/{1}/{2}", Months[tmpDateParts[1]], tmpDateParts[0], tmpDateParts[2]);
													else OrderDateString = string.Format("{0}/{1}/{2}", "1", tmpDateParts[0], tmpDateParts[2]);

													// With the debug-beep flag on, a short tone marks
													// each date rewritten by this branch.
													if (PDU.Instance.DebugBeep) Console.Beep(1000, 40);
												}
											}
											else
											{
												// MM/DD/YYYY  
												List<string> tmpDateParts = OrderDateString.Split('/').ToList();
												// This handles year-first dates. For example,
												// "2021/03/05" becomes "03/05/2021" and leading
												// zeros are kept. Dates that are not three numeric
												// parts are left as they are.
												if (tmpDateParts.Count != 3 || !tmpDateParts.All(p => { int n; return int.TryParse(p, out n); })) { }
												else if (tmpDateParts[0].Length == 4 // YYYY/MM/DD
													&& Convert.ToInt32(tmpDateParts[1]) <= 12
													&& Convert.ToInt32(tmpDateParts[2]) >= 1 && Convert.ToInt32(tmpDateParts[2]) <= 31)
												{
													OrderDateString = string.Format("{0}/{1}/{2}", tmpDateParts[1], tmpDateParts[2], tmpDateParts[0]);
													if (PDU.Instance.DebugBeep) Console.Beep();

												}
												else
												if (Convert.ToInt32(tmpDateParts[0]) > 12 // DD/MM/YYYY
													&& Convert.ToInt32(tmpDateParts[1]) >= 1 && Convert.ToInt32(tmpDateParts[1]) <= 31
													&& tmpDateParts[2].Length == 4)
												{
													// Day-first dates are recognised only when the first
													// part exceeds 12, so "25/03/2021" becomes
													// "03/25/2021"; an ambiguous "03/05/2021" matches
													// neither branch and is kept as it is.
													OrderDateString = string.Format("{0}/{1}/{2}", tmpDateParts[1], tmpDateParts[0], tmpDateParts[2]);
													if (PDU.Instance.DebugBeep) Console.Beep();
												}
											}
											// Whatever form survives is stored as text; no
											// DateTime parsing happens here.
											quote.QuoteDate = OrderDateString;									

											// A row with a duplicate QuoteNumber is ignored, so
											// the first row the server returns wins.
											if (!tmpDict.ContainsKey(quote.QuoteNumber)) tmpDict.Add(quote.QuoteNumber, quote);
										}
                                    }
								}
							}
						}
						// This measures the header query and read only; the line-item load below
						// has its own stopwatch.
						sw.Stop();
						double elapsed = Math.Round(sw.Elapsed.TotalSeconds, 2);
						Console.WriteLine("GetPDQuotes took " + elapsed.ToString() + " seconds");
						
						retList.Clear();
						// Copies the de-duplicated headers into the result keyed by QuoteNumber;
						// tmpDict already has unique keys, so every entry carries over.
						IEnumerable<PDQuotesType> tmpValList = tmpDict.Select(lineitem => lineitem.Value);
						foreach (PDQuotesType pdq in tmpValList)
						{
							if (!retList.ContainsKey(pdq.QuoteNumber)) retList.Add(pdq.QuoteNumber, pdq);
						}

						// now get the line items...
						Stopwatch sw2 = new Stopwatch();
						sw2.Start();
						// Line items for every quote are loaded in one read of the whole
						// PDQuoteDetails table. A null result means that read failed; it is
						// retried once, and if it still fails, null is returned.
						Dictionary<string, List<OrderDetail>> tmpOrderDetails = GetPDQuoteDetails(string.Format("PDQuoteDetails"));
						if(tmpOrderDetails == null)
						{
							Utilities.ThreadDelay();
							tmpOrderDetails = GetPDQuoteDetails(string.Format("PDQuoteDetails"));
						}
						if(tmpOrderDetails == null)
							return null;
						// Quotes without rows in PDQuoteDetails keep whatever LineItems
						// PDQuotesType starts with; matched quotes receive the list object held in
						// the details dictionary.
						foreach (KeyValuePair<string, PDQuotesType> kp in retList)
						{
							if (tmpOrderDetails.ContainsKey(kp.Value.QuoteNumber)) kp.Value.LineItems = tmpOrderDetails[kp.Value.QuoteNumber];
						}
						sw2.Stop();
						double elapsed2 = Math.Round(sw2.Elapsed.TotalSeconds, 2);
						Console.WriteLine("GetPDQuoteDetails took " + elapsed2.ToString() + " seconds");

						return retList;
					}
					else return null;
				}
				catch (Exception ex)
				{
					// An exception from the connection, the query or a conversion ends the whole
					// call with null and a console message.
					Console.WriteLine(String.Format("GetPDQuotes Error:\n\n{0}", ex.Message));
					return null;
				}
			}
			else return null;
		}

		/// <summary>
		/// Loads the shipping address of one quote by a parameterised QuoteNumber, mapping
		/// LocationName, AddressLine1, AddressLine2, Zip and Country onto the Shipping fields.
		/// </summary>
		internal static SQLTables.Shipping GetPDQuotesShipping(string tableName, string QuoteNumber)
		{
			// Starts as an empty Shipping, so a missing row or an unopened connection returns that
			// empty object; only an exception returns null.
			SQLTables.Shipping retData = new SQLTables.Shipping();
			try
			{
				sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{

					using (sqlConnection)
					{
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [QuoteNumber] = @QuoteNumber", _DBDC, tableName);
						using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@QuoteNumber", QuoteNumber ?? string.Empty);
							using (SqlDataReader rdr = cmd.ExecuteReader())
							{
								if (rdr != null)
								{
									// retData is replaced on each row, so if one quote has several
									// rows the last one read is returned.
									while (rdr.Read())
									{
										retData = new SQLTables.Shipping()
										{
											ID = rdr["ID"].ToString().Trim(),
											OrderID = rdr["QuoteNumber"].ToString().Trim(),
											ShipName = rdr["LocationName"].ToString().Trim(),
											ShipAddress1 = rdr["AddressLine1"].ToString().Trim(),
											ShipAddress2 = rdr["AddressLine2"].ToString().Trim(),
											ShipCity = rdr["City"].ToString().Trim(),
											ShipState = rdr["State"].ToString().Trim(),
											ShipPostalCode = rdr["Zip"].ToString().Trim(),
											ShipCountry = rdr["Country"].ToString().Trim()
										};
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(String.Format("GetPDQuotesShipping Error:\n\n{0}", ex.Message));
				return null;
			}
			return retData;
		}

		/// <summary>
		/// Loads every shipping row in the table into a dictionary keyed by QuoteNumber, for bulk
		/// lookups instead of one query per quote.
		/// </summary>
		internal static Dictionary<string, SQLTables.Shipping> GetPDQuotesShipping(string tableName)
		{
			Dictionary<string, SQLTables.Shipping> retData = new Dictionary<string, SQLTables.Shipping>();
			try
			{
				sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{

					using (sqlConnection)
					{
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
						using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
						{
							using (SqlDataReader rdr = cmd.ExecuteReader())
							{
								if (rdr != null)
								{
									while (rdr.Read())
									{
										SQLTables.Shipping tmpShipping = new SQLTables.Shipping()
										{
											ID = rdr["ID"].ToString().Trim(),
											OrderID = rdr["QuoteNumber"].ToString().Trim(),
											ShipName = rdr["LocationName"].ToString().Trim(),
											ShipAddress1 = rdr["AddressLine1"].ToString().Trim(),
											ShipAddress2 = rdr["AddressLine2"].ToString().Trim(),
											ShipCity = rdr["City"].ToString().Trim(),
											ShipState = rdr["State"].ToString().Trim(),
											ShipPostalCode = rdr["Zip"].ToString().Trim(),
											ShipCountry = rdr["Country"].ToString().Trim()
										};
										// Only the first row per QuoteNumber is kept, the opposite
										// of the single-quote overload, where the last row wins.
										if (!retData.ContainsKey(tmpShipping.OrderID)) retData.Add(tmpShipping.OrderID, tmpShipping);

									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(String.Format("GetPDQuotesShipping Error:\n\n{0}", ex.Message));
				return null;
			}
			// An unopened connection gives an empty dictionary, not null.
			return retData;
		}

		/// <summary>
		/// Fetches the component list of one quote line by matching its OrderID as QuoteNumber and
		/// its ProductNum as PartNumber; null fields are sent as empty strings.
		/// </summary>
		internal static List<string> GetPDQuoteComponents(string tableName, OrderDetail orderDetail)
		{
			List<string> retData = new List<string>();
			try
			{
				sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{

					using (sqlConnection)
					{
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [QuoteNumber] = @QuoteNumber AND [PartNumber] = @PartNumber", _DBDC, tableName);
						using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@QuoteNumber", orderDetail.OrderID ?? string.Empty);
							cmd.Parameters.AddWithValue("@PartNumber", orderDetail.ProductNum ?? string.Empty);
							using (SqlDataReader rdr = cmd.ExecuteReader())
							{
								if (rdr != null)
								{
									while (rdr.Read())
									{
										// A non-integer ID throws and the method returns null,
										// which the transfer overload of GetPDQuoteDetails answers
										// by retrying.
										int ID = Convert.ToInt32(rdr["ID"].ToString().Trim());
										string QuoteNumber = rdr["QuoteNumber"].ToString().Trim();
										string Components = rdr["Components"].ToString().Trim();

										// format: component|qty
										char[] delimeter3 = String.Format("\t").ToCharArray();
										// Components holds tab-separated entries, and each list
										// element is one raw entry; an empty column yields a list
										// with a single empty string. With several matching rows,
										// the last row's list replaces the earlier ones.
										retData = Components.Split(delimeter3).ToList();
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(String.Format("GetPDQuoteComponents Error:\n\n{0}", ex.Message));
				return null;
			}
			// No matching row leaves the empty list; null means the read failed.
			return retData;
		}

		/// <summary>
		/// Applies the same component parsing to a whole quote, keyed by PartNumber; a part that
		/// appears on several rows keeps the first row's list.
		/// </summary>
		internal static Dictionary<string, List<string>> GetPDQuoteComponents(string tableName, string QuoteNumber)
		{
			Dictionary<string, List<string>> retData = new Dictionary<string, List<string>>();
			try
			{
				sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{

					using (sqlConnection)
					{
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [QuoteNumber] = @QuoteNumber", _DBDC, tableName);
						using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@QuoteNumber", QuoteNumber ?? string.Empty);
							using (SqlDataReader rdr = cmd.ExecuteReader())
							{
								if (rdr != null)
								{
									while (rdr.Read())
									{
										int ID = Convert.ToInt32(rdr["ID"].ToString().Trim());
										string PartNumber = rdr["PartNumber"].ToString().Trim();
										string Components = rdr["Components"].ToString().Trim();

										// format: component|qty
										char[] delimeter3 = String.Format("\t").ToCharArray();
										List<string> tmpData = Components.Split(delimeter3).ToList();
										if (!retData.ContainsKey(PartNumber)) retData.Add(PartNumber, tmpData);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(String.Format("GetPDQuoteComponents Error:\n\n{0}", ex.Message));
				return null;
			}
			return retData;
		}

		/// <summary>
		/// Builds the nested lookup described below from every row of the table. Each component's
		/// part number and name come from ComponentDataDictionary.Instance rather than from the
		/// row.
		/// </summary>
		internal static Dictionary<string, Dictionary<string, Dictionary<string, OrderDetail>>> GetPDQuoteComponentDetails(string tableName)
		{
			// quote number, Dict< part number, <component, orderdetail of component>
			Dictionary<string, Dictionary<string, Dictionary<string, OrderDetail>>> retData = new Dictionary<string, Dictionary<string, Dictionary<string, OrderDetail>>>();
			try
			{
				sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{

					using (sqlConnection)
					{
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
						using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
						{
							using (SqlDataReader rdr = cmd.ExecuteReader())
							{
								if (rdr != null)
								{
									while (rdr.Read())
									{
										// format: component|qty
										char[] delimeter3 = String.Format("\t").ToCharArray();
										
										string ID = rdr["ID"].ToString().Trim();
										string QuoteNumber = rdr["QuoteNumber"].ToString().Trim();
										string PartNumber = rdr["PartNumber"].ToString().Trim();
										// The row ID is appended so that two rows for the same
										// part in one quote stay apart: part P100 on row 7 becomes
										// the key "P100|7".
										PartNumber = PartNumber + "|" + ID;
										List<string> tmpData = rdr["Components"].ToString().Trim().Split(delimeter3).ToList();

										// tmpDict is rebuilt for each row and only ever holds the
										// single key PartNumber; the two branches below create its
										// list on the first known component and append to it
										// afterwards.
										Dictionary<string, List<OrderDetail>> tmpDict = new Dictionary<string, List<OrderDetail>>();
										foreach (string str in tmpData)
										{
											// Blank entries, such as the one left by a trailing
											// tab or an empty column, are skipped.
											if (str.Trim() == string.Empty) continue;

											List<string> tmpParts = str.Split('|').ToList(); // str = component name | qty
											string filename = tmpParts[0].Trim();
											// Each entry must be name|qty with a numeric quantity;
											// a missing or non-numeric quantity throws, and the
											// whole method returns null.
											double qty = Convert.ToDouble(tmpParts[1].Trim());

											// Components whose filename is not in
											// ComponentDataDictionary are dropped, so a row with
											// no known component adds nothing to the result.
											if (!tmpDict.ContainsKey(PartNumber) && PurchaseManager.DataStructures.ComponentDataDictionary.Instance.ContainsKey(filename))
											{
												// Component lines carry no pricing: price, weight
												// and discount are zero and NonPDItem is true. A
												// null Partnumber becomes an empty ProductNum.
												OrderDetail newComponent = new OrderDetail() {
													OrderID = QuoteNumber,
													ProductNum = (PurchaseManager.DataStructures.ComponentDataDictionary.Instance[filename].Partnumber != null ? PurchaseManager.DataStructures.ComponentDataDictionary.Instance[filename].Partnumber : ""),
													Filename = filename,
													Description = PurchaseManager.DataStructures.ComponentDataDictionary.Instance[filename].Name,
													Qty = qty,
													NonPDItem = true,
													PriceOverride = 0.0d,
													UnitPrice = 0.0d,
													UnitWeight = 0.0d,
													Discount = 0.0d
												};									

												tmpDict.Add(PartNumber, new List<OrderDetail>() { newComponent });
											}
											else if (tmpDict.ContainsKey(PartNumber) && PurchaseManager.DataStructures.ComponentDataDictionary.Instance.ContainsKey(filename))
											{
												OrderDetail tmpComponent = new OrderDetail()
												{
													OrderID = QuoteNumber,
													ProductNum = (PurchaseManager.DataStructures.ComponentDataDictionary.Instance[filename].Partnumber != null ? PurchaseManager.DataStructures.ComponentDataDictionary.Instance[filename].Partnumber : ""),
													Filename = filename,
													Description = PurchaseManager.DataStructures.ComponentDataDictionary.Instance[filename].Name,
													Qty = qty,
													NonPDItem = true,
													PriceOverride = 0.0d,
													UnitPrice = 0.0d,
													UnitWeight = 0.0d,
													Discount = 0.0d
												};
												
												tmpDict[PartNumber].Add(tmpComponent);
											}
										}
										// placed outside the loop...
										foreach (KeyValuePair<string, List<OrderDetail>> kp in tmpDict)
										{
											// The first part key for a quote creates the quote's
											// entry. Later keys are added to that entry unless
											// they are already present, which, since the key
											// includes the row ID, happens only for a repeated ID.
											if (!retData.ContainsKey(QuoteNumber))
											{
												Dictionary<string, OrderDetail> tmpComponentDict = new Dictionary<string, OrderDetail>();
												foreach(OrderDetail od in kp.Value)
                                                {
													// check for a component in the list twice.
													if(!tmpComponentDict.ContainsKey(od.Filename))
														tmpComponentDict.Add(od.Filename, od);
													else // increase count...
													{
														// When a filename repeats within one row, the first
														// entry is kept and its Qty goes up by 1 for each
														// repeat rather than by the repeat's own quantity:
														// "bolt|4" twice gives Qty 5.
														tmpComponentDict[od.Filename].Qty++;
													} 
                                                }
												
												retData.Add(QuoteNumber,
													new Dictionary<string, Dictionary<string, OrderDetail>>
													{
														{ kp.Key, tmpComponentDict }
													});
											}
											else if (retData.ContainsKey(QuoteNumber))
											{
												Dictionary<string, OrderDetail> tmpComponentDict = new Dictionary<string, OrderDetail>();
												foreach (OrderDetail od in kp.Value)
												{
													// check for a component in the list twice.
													if (!tmpComponentDict.ContainsKey(od.Filename))
														tmpComponentDict.Add(od.Filename, od);
													else // increase count...
													{
														tmpComponentDict[od.Filename].Qty++;
													}
												}
												if (!retData[QuoteNumber].ContainsKey(kp.Key)) retData[QuoteNumber].Add(kp.Key, tmpComponentDict);
											}
											
										}									

									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(String.Format("GetPDQuoteComponentDetails Error:\n\n{0}", ex.Message));
				return null;
			}
			return retData;
		}

		/// <summary>
		/// Returns the component rows of one quote unparsed. Components stays one tab-separated
		/// string, every matching row is kept in reader order, and nothing is de-duplicated.
		/// </summary>
		internal static List<OrderComponents> GetPDQuoteComponentsByQuoteNumber(string tableName, string QuoteNumber)
		{
			List<OrderComponents> retData = new List<OrderComponents>();
			try
			{
				sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{

					using (sqlConnection)
					{
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [QuoteNumber] = @QuoteNumber", _DBDC, tableName);
						using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@QuoteNumber", QuoteNumber ?? string.Empty);
							using (SqlDataReader rdr = cmd.ExecuteReader())
							{
								if (rdr != null)
								{
									while (rdr.Read())
									{
										OrderComponents newItem = new OrderComponents()
										{
											ID = rdr["ID"].ToString().Trim(),
											QuoteNumber = rdr["QuoteNumber"].ToString().Trim(),
											PartNumber = rdr["PartNumber"].ToString().Trim(),
											Components = rdr["Components"].ToString().Trim(),
										};
										
										retData.Add(newItem);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(String.Format("GetPDQuoteComponentsByQuoteNumber Error:\n\n{0}", ex.Message));
				return null;
			}
			return retData;
		}

		/// <summary>
		/// Loads every line item in the table grouped by QuoteNumber, which is how
		/// GetPDQuotesByQuoteNumbers attaches line items to its headers.
		/// </summary>
		internal static Dictionary<string, List<OrderDetail>> GetPDQuoteDetails(string tableName)
		{
			Dictionary<string, List<OrderDetail>> retList = new Dictionary<string, List<OrderDetail>>();
			try
			{
				sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{

					using (sqlConnection)
					{
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
						using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
						{
							using (SqlDataReader rdr = cmd.ExecuteReader())
							{
								if (rdr != null)
								{
									while (rdr.Read())
									{
										// Numeric columns go through ParseQuoteDetailDouble, so
										// blank or unreadable values become 0 instead of failing
										// the whole load; every line is flagged NonPDItem.
										OrderDetail detail = new OrderDetail()										
										{
											ID = rdr["ID"].ToString().Trim(),
											OrderID = rdr["QuoteNumber"].ToString().Trim(),
											ProductNum = rdr["PartNumber"].ToString().Trim(),
											Filename = rdr["Filename"].ToString().Trim(),											
											Description = rdr["Description"].ToString().Trim(),
											Qty = ParseQuoteDetailDouble(rdr["Qty"].ToString().Trim()),
											NonPDItem = true,
											BasePrice = rdr["BasePrice"].ToString().Trim(),
											PriceOverride = ParseQuoteDetailDouble(rdr["PriceOverrides"].ToString().Trim()),
											UnitPrice = ParseQuoteDetailDouble(rdr["UnitPrice"].ToString().Trim()),
											UnitWeight = ParseQuoteDetailDouble(rdr["UnitWeight"].ToString().Trim()),
											Discount = ParseQuoteDetailDouble(rdr["Discount"].ToString().Trim()),
											Notes = rdr["Notes"].ToString().Trim(),
										};
										
										// set these...
										if (detail.Filename == string.Empty && detail.ProductNum != string.Empty) detail.Filename = detail.ProductNum;

										// A blank Filename has already fallen back to the part
										// number above. Lines keep their reader order within each
										// quote.
										if (!retList.ContainsKey(detail.OrderID)) retList.Add(detail.OrderID, new List<OrderDetail>() { detail });
										else if(retList.ContainsKey(detail.OrderID)) // transfer list, so allow multiple identical ProductNums
										{										
											retList[detail.OrderID].Add(detail);
										}
									}

								}
							}
						}
					}
				}				
			}
			catch (Exception ex)
			{
				Console.WriteLine(String.Format("GetPDQuoteDetails Error:\n\n{0}", ex.Message));
				return null;
			}
			// An unopened connection returns an empty dictionary; only an exception returns null,
			// which the caller treats as a failed read.
			return retList;
		}

		/// <summary>
		/// Parses with the current culture's number format and maps anything unparsable to zero:
		/// "12.5" gives 12.5 under a culture that uses '.' as its decimal mark, and "" or "n/a"
		/// gives 0.
		/// </summary>
		private static double ParseQuoteDetailDouble(string value)
		{
			double result;
			return double.TryParse(value, out result) ? result : 0.0d;
		}

		// used to select a specific quote...
		internal static Dictionary<string, PDQuotesType> GetPDQuoteByPartNumber(string tableName, string partNumber)
		{
			// Collects each distinct QuoteNumber that has a row in tableName with exactly this
			// PartNumber, then loads those quotes from the PDQuotes table through
			// GetPDQuotesByQuoteNumbers.
			Dictionary<string, PDQuotesType> retData = new Dictionary<string, PDQuotesType>();
			List<string> quoteNumbers = new List<string>();

			try
			{
				sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					using (sqlConnection)
					{
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [PartNumber]=@PartNumber", _DBDC, tableName);
						using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
						{
							cmd.Parameters.AddWithValue("@PartNumber", partNumber ?? string.Empty);
							using (SqlDataReader rdr = cmd.ExecuteReader())
							{
								if (rdr != null)
								{
									while (rdr.Read())
									{
										string tmpPartNumber = rdr["PartNumber"].ToString().Trim();
										string tmpQuoteNumber = rdr["QuoteNumber"].ToString().Trim();

										// List.Contains keeps the numbers distinct, so a part
										// listed twice on one quote still loads that quote once.
										if (!quoteNumbers.Contains(tmpQuoteNumber)) quoteNumbers.Add(tmpQuoteNumber);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(String.Format("GetPDQuoteByPartNumber Error:\n\n{0}", ex.Message));
				return null;
			}
			// With no match, the empty dictionary is returned without a second query. Otherwise
			// the header load's result is passed through, including a null, and inactive quotes
			// are filtered out there.
			if(quoteNumbers.Count > 0)
            {
				retData = GetPDQuotesByQuoteNumbers(string.Format("PDQuotes"), quoteNumbers);
            }
			return retData;
		}

		// used for filling transfers 
		internal static List<OrderDetail> GetPDQuoteDetails(string tableName, string compTableName, string QuoteNumber)
		{
			// Loads the line items of one quote, or of every quote when QuoteNumber is empty or
			// "All", together with each line's component list. A null QuoteNumber matches neither
			// case, so it takes the filtered query and matches empty quote numbers.
			List<OrderDetail> retList = new List<OrderDetail>();
			try
			{
				sqlConnection = new System.Data.SqlClient.SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{

					using (sqlConnection)
					{
						string query = String.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
						if (QuoteNumber != string.Empty && QuoteNumber != "All") query = String.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [QuoteNumber] =@QuoteNumber", _DBDC, tableName);
						using (SqlCommand cmd = new SqlCommand(query, sqlConnection))
						{
							// The parameter is added in both cases; the unfiltered query simply
							// does not reference it.
							cmd.Parameters.AddWithValue("@QuoteNumber", QuoteNumber ?? string.Empty);
							using (SqlDataReader rdr = cmd.ExecuteReader())
							{
								if (rdr != null)
								{
									while (rdr.Read())
									{										
										OrderDetail detail = new OrderDetail()
										{											
											ID = rdr["ID"].ToString().Trim(),
											OrderID = rdr["QuoteNumber"].ToString().Trim(),
											ProductNum = rdr["PartNumber"].ToString().Trim(),
											Filename = rdr["Filename"].ToString().Trim(),											
											Qty = Convert.ToDouble(rdr["Qty"].ToString().Trim()),
											BasePrice = rdr["BasePrice"].ToString().Trim(),
											PriceOverride = Convert.ToDouble(rdr["PriceOverrides"].ToString().Trim()),
											UnitPrice = Convert.ToDouble(rdr["UnitPrice"].ToString().Trim()),
											UnitWeight = Convert.ToDouble(rdr["UnitWeight"].ToString().Trim()),
											Discount = Convert.ToDouble(rdr["Discount"].ToString().Trim()),
											Notes = rdr["Notes"].ToString().Trim(),
										};
										
										// set these...
										if (detail.Filename == string.Empty && detail.ProductNum != string.Empty) detail.Filename = detail.ProductNum;										

										string tmpDescription = rdr["Description"].ToString().Trim();

										// An "[Optional]" marker is stripped from the description
										// and clears FactorPrice; descriptions without it leave
										// FactorPrice as OrderDetail sets it.
										if (tmpDescription.Contains("[Optional]"))
										{
											tmpDescription = tmpDescription.Replace("[Optional]", "").Trim();
											detail.FactorPrice = false;
										}


										detail.Description = tmpDescription;

										retList.Add(detail);
									}
								}
							}
						}
					}
				}
				// Component lookups run after the line-item connection's using block has closed,
				// and each lookup opens its own connection. If the connection never opened,
				// retList is empty and the else branch runs.
				if(retList.Count > 0)
                {
					foreach(OrderDetail od in retList)
                    {
						od.ComponentsList = GetPDQuoteComponents(compTableName, od);
						// A null list means the read failed; the loop waits with
						// Utilities.ThreadDelay and retries until a list comes back, with no retry
						// limit.
						while(od.ComponentsList == null)
						{
							Utilities.ThreadDelay();
							od.ComponentsList = GetPDQuoteComponents(compTableName, od);
						}
                    }
                }
				else
                {
					// With no line items, the quote's component rows are returned instead, as one
					// OrderDetail per PartNumber carrying only the part, its component entries and
					// Discount set to -1. The same unlimited retry applies.
					Dictionary<string, List<string>> tmpComponentsList = GetPDQuoteComponents(compTableName, QuoteNumber);
					while (tmpComponentsList == null)
					{
						Utilities.ThreadDelay();
						tmpComponentsList = GetPDQuoteComponents(compTableName, QuoteNumber);
					}

					foreach(KeyValuePair<string, List<string>> kp in tmpComponentsList)
                    {
						retList.Add(new OrderDetail() { ProductNum = kp.Key, ComponentsList = kp.Value, Discount = -1 }); // special setting for discount
                    }
                }
			}
			catch (Exception ex)
			{
				// An exception, including one raised during the component lookups, returns null
				// for the whole set.
				Console.WriteLine(String.Format("GetPDQuoteDetails Error:\n\n{0}", ex.Message));
				return null;
			}
			return retList;
		}
	}
}
