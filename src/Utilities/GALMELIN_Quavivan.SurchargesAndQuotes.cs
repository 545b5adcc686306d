/*
 * Reads pricing settings, quote notes, quote reminders and PD quote records from SQL Server tables
 * into in-memory types. Every method follows the same path. It creates a new connection in the
 * shared static sqlConnection field and opens it through OpenSQLConnection. It then runs a SELECT
 * and maps each row column by column with ToString().Trim(), and a using block disposes the
 * connection. Because each call overwrites sqlConnection, the field only refers to the connection
 * of the most recent call. Errors are written to the console; most methods then return null, while
 * the reminder methods return whatever they had built. The PD quote readers also rewrite quote
 * date strings into month/day/year form. GetPDQuotes can also filter by a date range and attach
 * line items loaded by GetPDQuoteDetails.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PurchaseManager.DataStructures;
using MessageBox = System.Windows.MessageBox;

namespace PurchaseManager.Utilities
{
	public partial class GALMELIN_Quavivan
	{
		#region Price Increase Information

		/// <summary>
		/// Returns rows whose User column contains "PriceIncrease", keyed by the trimmed User text.
		/// The setting's value is read from the Application_Version column. The caller gets an
		/// empty dictionary if the connection could not be opened, and null if any step throws.
		/// </summary>
		public static Dictionary<string, FieldType> GetPriceIncreaseInformation(string tableName)
		{
			Dictionary<string, FieldType> dictResults = new Dictionary<string, FieldType>();

			try
			{
				// The new connection replaces whatever sqlConnection held before; the state check
				// after the try block reads this same field.
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					// tableName is inserted between brackets by string formatting. The LIKE
					// pattern has '%' on both sides, so a User value such as "PriceIncrease2" also
					// matches.
					string selectString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] like '%PriceIncrease%'", tableName);

					// The connection was already opened above. This using only disposes it once
					// the read finishes, and it is reached only when OpenSQLConnection returned
					// true.
					using (sqlConnection)
					{
						using (SqlCommand command = new SqlCommand(selectString, sqlConnection))
						{
							using (SqlDataReader reader = command.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										FieldType type = new FieldType();
										type.Name = reader["User"].ToString().Trim();
										type.Description = reader["Description"].ToString().Trim();
										type.Value = reader["Application_Version"].ToString().Trim();

										// Keys are the trimmed names, so "PriceIncrease " and
										// "PriceIncrease" collide. The first row read wins, and
										// later rows with the same name are dropped.
										if (!dictResults.ContainsKey(type.Name))
											dictResults.Add(type.Name, type);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(string.Format("GetPriceIncreaseInformation Error:\n\n{0}", e.Message));
				// Returning null rather than the partly filled dictionary lets callers tell a
				// failed read from a table with no matching rows.
				return null;
			}

			// This check only writes the connection state to the console and does not change the
			// result; after a normal read the using block has already closed the connection.
			if (sqlConnection.State == System.Data.ConnectionState.Closed)
				Console.WriteLine("GetPriceIncreaseInformation > Connection Closed");
			else if (sqlConnection.State == System.Data.ConnectionState.Open)
				Console.WriteLine("GetPriceIncreaseInformation > Connection Open");

			return dictResults;
		}

		// SURCHAGE

		public static Dictionary<string, FieldType> GetSurchargeInformation(string tableName)
		{
			// Works exactly like GetPriceIncreaseInformation but keeps rows whose User column
			// contains "Surcharge". It returns null on an exception and an empty dictionary when
			// the connection does not open.
			Dictionary<string, FieldType> dictResults = new Dictionary<string, FieldType>();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					string selectString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] like '%Surcharge%'", tableName);

					using (sqlConnection)
					{
						using (SqlCommand command = new SqlCommand(selectString, sqlConnection))
						{
							using (SqlDataReader reader = command.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										FieldType type = new FieldType();
										type.Name = reader["User"].ToString().Trim();
										type.Description = reader["Description"].ToString().Trim();
										type.Value = reader["Application_Version"].ToString().Trim();

										if (!dictResults.ContainsKey(type.Name))
											dictResults.Add(type.Name, type);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(string.Format("GetSurchargeInformation Error:\n\n{0}", e.Message));
				return null;
			}

			if (sqlConnection.State == System.Data.ConnectionState.Closed)
				Console.WriteLine("GetSurchargeInformation > Connection Closed");
			else if (sqlConnection.State == System.Data.ConnectionState.Open)
				Console.WriteLine("GetSurchargeInformation > Connection Open");

			return dictResults;
		}

		#endregion Price Increase Information

		#region Quote Notes

		/// <summary>
		/// Loads quote notes keyed by their numeric ID. When getInactive is true, the query keeps
		/// only rows whose Active is '1'; when false, every row is returned.
		/// </summary>
		internal static Dictionary<int, QuoteNote> GetQuoteNotes(string tablename, bool getInactive)
		{
			Dictionary<int, QuoteNote> dict = new Dictionary<int, QuoteNote>();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					// tablename is not bracketed, so the caller passes the table name exactly as
					// it should appear in the FROM clause.
					string selectString = string.Format("SELECT * FROM {0}", tablename);
					if (getInactive) selectString = string.Format("SELECT * FROM {0} WHERE [Active] = '1'", tablename);

					using (sqlConnection)
					{
						using (SqlCommand command = new SqlCommand(selectString, sqlConnection))
						{
							using (SqlDataReader reader = command.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										// ID and SortOrder go through Convert.ToInt32 on the
										// trimmed text, so a non-numeric or empty value throws and
										// the whole call returns null. Active is true only when
										// the trimmed text is exactly "1".
										QuoteNote quote = new QuoteNote
										{
											ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
											SortOrder = Convert.ToInt32(reader["SortOrder"].ToString().Trim()),
											Note = reader["Note"].ToString().Trim(),
											Active = reader["Active"].ToString().Trim() == "1" ? true : false
										};

										// If the table holds two rows with the same ID, the first
										// one read is kept.
										if (!dict.ContainsKey(quote.ID))
											dict.Add(quote.ID, quote);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(string.Format("GetQuoteNotes Error:\n\n{0}", e.Message));
				return null;
			}

			return dict;
		}

		/// <summary>
		/// Fetches one note by ID, and getInactive applies the same Active='1' filter as
		/// GetQuoteNotes. The id is written into the SQL as a quoted literal, for example [ID] =
		/// '42'.
		/// </summary>
		internal static QuoteNote GetQuoteNoteByID(string tablename, bool getInactive, int id)
		{
			Dictionary<int, QuoteNote> dict = new Dictionary<int, QuoteNote>();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					string selectString = string.Format("SELECT * FROM {0} WHERE [ID] = '{1}'", tablename, id);
					if (getInactive) selectString = string.Format("SELECT * FROM {0} WHERE [Active] = '1' AND [ID]='{1}'", tablename, id);

					using (sqlConnection)
					{
						using (SqlCommand command = new SqlCommand(selectString, sqlConnection))
						{
							using (SqlDataReader reader = command.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										QuoteNote quote = new QuoteNote
										{
											ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
											SortOrder = Convert.ToInt32(reader["SortOrder"].ToString().Trim()),
											Note = reader["Note"].ToString().Trim(),
											Active = reader["Active"].ToString().Trim() == "1" ? true : false
										};

										if (!dict.ContainsKey(quote.ID))
											dict.Add(quote.ID, quote);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(string.Format("GetQuoteNoteByID Error:\n\n{0}", e.Message));
				return null;
			}

			// Every row returned shares the requested ID, so after de-duplication the count is 0
			// or 1. Null therefore means no matching row, a failed connection or an error.
			if (dict.Count == 1) return dict.Values.First();
			else return null;
		}

		#endregion Quote Notes

		#region Quote Reminders
		/// <summary>
		/// The lookup uses a parameter. If nothing matches, the connection fails or an error
		/// occurs, the caller gets a blank QuoteReminderType, never null. If several rows match,
		/// each one overwrites _reminder, so the last row read is returned.
		/// </summary>
		internal static QuoteReminderType GetQuoteReminderByID(string ID)
		{
			QuoteReminderType _reminder = new QuoteReminderType();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					using (sqlConnection)
					{
						string selectString = "SELECT * FROM [Quavivan].[dbo].[QuoteReminders] WHERE [ID]=@ID";

						using (SqlCommand command = new SqlCommand(selectString, sqlConnection))
						{
							// A null ID is sent as the empty string.
							command.Parameters.AddWithValue("@ID", (object)ID ?? string.Empty);

							using (SqlDataReader reader = command.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										// The object initialiser is assigned only after every
										// column has been read. An exception partway through a row
										// therefore leaves _reminder at its previous value.
										_reminder = new QuoteReminderType
										{
											ID = reader["ID"].ToString().Trim(),
											Date = reader["Date"].ToString().Trim(),
											CompanyName = reader["CompanyName"].ToString().Trim(),
											AccountNum = reader["AccountNum"].ToString().Trim(),
											RepAbbrev = reader["RepAbbrev"].ToString().Trim(),
											Title = reader["Title"].ToString().Trim(),
											Reminder = reader["Reminder"].ToString().Trim(),
											Notes = reader["Notes"].ToString().Trim(),
											MessageBoxImage = reader["MessageBoxImage"].ToString().Trim(),
											Active = reader["Active"].ToString().Trim() == "1" ? true : false
										};
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(string.Format("GetQuoteReminderByID Error:\n\n{0}", e.Message));
			}

			return _reminder;
		}

		internal static List<QuoteReminderType> GetQuoteReminderForDistributor(string RepAbbrev, bool showactive)
		{
			List<QuoteReminderType> _reminders = new List<QuoteReminderType>();

			try
			{
				sqlConnection = new SqlConnection(_SQL_Connection_String);

				if (OpenSQLConnection(sqlConnection))
				{
					using (sqlConnection)
					{
						string selectString = string.Format("SELECT * FROM [Quavivan].[dbo].[QuoteReminders]");
						if (showactive) selectString = string.Format("SELECT * FROM [Quavivan].[dbo].[QuoteReminders] WHERE [Active] = '1'");

						// The C# comparison is ordinal and case-sensitive, so only the exact text
						// "All" skips the rep filter and uses the queries built just above.
						if (RepAbbrev != "All")
						{
							selectString = string.Format("SELECT * FROM [Quavivan].[dbo].[QuoteReminders] WHERE ([RepAbbrev] = @RepAbbrev OR [RepAbbrev] = 'ALL'){0}", (showactive ? " AND [Active] = '1'" : string.Empty));
						}

						using (SqlCommand command = new SqlCommand(selectString, sqlConnection))
						{
							// The parameter is added in every case, though the two unfiltered
							// queries do not refer to it.
							command.Parameters.AddWithValue("@RepAbbrev", (object)RepAbbrev ?? string.Empty);

							using (SqlDataReader reader = command.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										QuoteReminderType _reminder = new QuoteReminderType
										{
											ID = reader["ID"].ToString().Trim(),
											Date = reader["Date"].ToString().Trim(),
											CompanyName = reader["CompanyName"].ToString().Trim(),
											AccountNum = reader["AccountNum"].ToString().Trim(),
											RepAbbrev = reader["RepAbbrev"].ToString().Trim(),
											Title = reader["Title"].ToString().Trim(),
											Reminder = reader["Reminder"].ToString().Trim(),
											Notes = reader["Notes"].ToString().Trim(),
											MessageBoxImage = reader["MessageBoxImage"].ToString().Trim(),
											Active = reader["Active"].ToString().Trim() == "1" ? true : false
										};

										// Unlike the ID-keyed readers, rows are not de-duplicated
										// here; every row read is appended in reader order.
										_reminders.Add(_reminder);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(string.Format("GetQuoteReminderForDistributor Error:\n\n{0}", e.Message));
			}

			// After an exception the caller still gets the reminders read before the failure.
			return _reminders;
		}
		#endregion Quote Reminders

		#region PD Quotes
		/// <summary>
		/// Loads active quotes whose QuoteDate text contains the given year and groups them by
		/// company name. A null year becomes the empty string, and the pattern '%%' matches every
		/// non-null QuoteDate. The method returns null when the connection cannot be opened or any
		/// step throws.
		/// </summary>
		internal static Dictionary<string, List<PDQuotesType>> GetAllPDQuotes(string tableName, string year)
		{
			try
			{
				Dictionary<string, List<PDQuotesType>> dictQuotes = new Dictionary<string, List<PDQuotesType>>();

				sqlConnection = new SqlConnection(_SQL_Connection_String);

				System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

				if (OpenSQLConnection(sqlConnection))
				{
					// _DBDC fills the database part of the three-part table name, and @Year is
					// concatenated into the LIKE pattern on the server.
					string selectString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='1' AND [QuoteDate] LIKE '%' + @Year + '%'", _DBDC, tableName);

					sw.Start();
					using (sqlConnection)
					{

						using (SqlCommand command = new SqlCommand(selectString, sqlConnection))
						{
							command.Parameters.AddWithValue("@Year", (object)year ?? string.Empty);

							using (SqlDataReader reader = command.ExecuteReader())
							{
								if (reader != null)
								{
									while (reader.Read())
									{
										PDQuotesType type = new PDQuotesType
										{
											ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
											QuoteNumber = reader["QuoteNumber"].ToString().Trim(),
											QuoteType = reader["QuoteType"].ToString().Trim(),
											QuoteOrigin = reader["QuoteOrigin"].ToString().Trim(),
											CompanyName = reader["CompanyName"].ToString().Trim(),
											SalesContactResponsible = reader["SalesContactResponsible"].ToString().Trim(),
											Designer = reader["Designer"].ToString().Trim(),
											ProjectName = reader["ProjectName"].ToString().Trim(),
											ProjectNumber = reader["ProjectNumber"].ToString().Trim(),
											ProjectType = reader["ProjectType"].ToString().Trim(),
											City = reader["City"].ToString().Trim(),
											State = reader["State"].ToString().Trim(),
											Zip = reader["Zip"].ToString().Trim(),
											Notes = reader["Notes"].ToString().Trim(),
											OrderRetail = reader["OrderRetail"].ToString().Trim(),
											OrderCost = reader["OrderCost"].ToString().Trim(),
											Freight = reader["Freight"].ToString().Trim(),
											TotalCost = reader["TotalCost"].ToString().Trim(),
											TotalRetail = reader["TotalRetail"].ToString().Trim(),
											Active = reader["Active"].ToString().Trim()
										};

										// Could be '8-10-2019' or '8-Oct-2019' or '8/10/2019' or '08/10/2019', '2019-08-10'
										string qoutedate = reader["QuoteDate"].ToString().Trim();
										// Maps three-letter month abbreviations to month numbers
										// without leading zeros. The dictionary is rebuilt for
										// every row.
										Dictionary<string, string> dictMonths = new Dictionary<string, string>
										{
											{ "Jan", "1"},
											{ "Feb", "2" },
											{ "Mar", "3" },
											{ "Apr", "4" },
											{ "May", "5" },
											{ "Jun", "6" },
											{ "Jul", "7" },
											{ "Aug", "8" },
											{ "Sep", "9" },
											{ "Oct", "10" },
											{ "Nov", "11" },
											{ "Dec", "12" },
										};

										// Handles dash-separated dates that contain a month
										// abbreviation anywhere in the text. For example,
										// "8-Oct-2019" splits into ["8","Oct","2019"] and becomes
										// "10/8/2019". In "Oct-8-2019" the middle part "8" is not
										// a key, so the text stays unchanged.
										if (qoutedate.Contains("-") && (qoutedate.Contains("Jan") || qoutedate.Contains("Feb") || qoutedate.Contains("Mar") || qoutedate.Contains("Apr") || qoutedate.Contains("May") || qoutedate.Contains("Jun") || qoutedate.Contains("Jul") || qoutedate.Contains("Aug") || qoutedate.Contains("Sep") || qoutedate.Contains("Oct") || qoutedate.Contains("Nov") || qoutedate.Contains("Dec")))
										{
											List<string> split1;
											split1 = qoutedate.Split('-').ToList();

											// Its a string month try2 convert it
											if (dictMonths.Keys.Contains(split1[1]))
											{
												if (dictMonths.ContainsKey(split1[1]))
													qoutedate = string.Format("{0}/{1}/{2}", dictMonths[split1[1]], split1[0], split1[2]);
												else
													qoutedate = string.Format("{0}/{1}/{2}", "1", split1[0], split1[2]);
											}
										}
										else
										{
											// The separator is chosen in priority order '/', then
											// '-', then '.'; only the first one found is used for
											// splitting.
											List<string> split = new List<string>();

											if (qoutedate.Contains("/"))
											{
												split = qoutedate.Split('/').ToList();
											}
											else if (qoutedate.Contains("-"))
											{
												split = qoutedate.Split('-').ToList();
											}
											else if (qoutedate.Contains("."))
											{
												split = qoutedate.Split('.').ToList();
											}

											// YYY/MM/DD
											if ((split[0].Length == 4 && Convert.ToInt32(split[1]) <= 12) && (Convert.ToInt32(split[2]) >= 1 && Convert.ToInt32(split[2]) <= 31))
											{
												qoutedate = string.Format("{0}/{1}/{2}", split[1], split[2], split[0]);
											}
											// DD/MM/YYYY
											else if (Convert.ToInt32(split[0]) > 12 && (Convert.ToInt32(split[1]) >= 1 && Convert.ToInt32(split[1]) <= 31) && split[2].Length == 4)
											{
												qoutedate = string.Format("{0}/{1}/{2}", split[1], split[0], split[2]);
											}
										}

										// QuoteDate holds either the rewritten month/day/year text
										// or the original string when no rule matched.
										type.QuoteDate = qoutedate;

										// Company Name of Key
										if (!dictQuotes.ContainsKey(type.CompanyName))
											dictQuotes.Add(type.CompanyName, new List<PDQuotesType> { type });
										else
											dictQuotes[type.CompanyName].Add(type);
									}
								}
							}
						}
					}

					// The logged time covers the query and the row mapping, rounded to two decimal
					// places.
					sw.Stop();
					var ts = Math.Round(sw.Elapsed.TotalSeconds, 2);
					Console.WriteLine("GetAllPDQuotes took " + ts.ToString() + " seconds");

					return dictQuotes;
				}
				return null;
			}
			catch (Exception e)
			{
				Console.WriteLine(string.Format("GetAllPDQuotes Error:\n\n{0}", e.Message));
				return null;
			}
		}

		/// <summary>
		/// Returns quotes keyed by QuoteNumber, with their line items attached. If both showActive
		/// and showInactive are false, null is returned without touching the database. date is
		/// either empty, meaning no date filter, or "from|to".
		/// </summary>
		internal static Dictionary<string, PDQuotesType> GetPDQuotes(
			string tableName,
			List<SearchCriteria> searchCriteria,
			string date,
			bool showActive,
			bool showInactive)
		{
			try
			{
				if ( showActive || showInactive )
				{
					// Date Filtering
					DateTime FromDate = new DateTime(),
						ToDate = new DateTime();

					// "1/1/2019|1/31/2019" yields FromDate 1/1/2019 00:00 and ToDate 1/31/2019
					// 23:59. If the text has no '|', reading dates[1] throws and the method
					// returns null.
					if (date != string.Empty)
					{
						string[] dates = date.Split('|');
						FromDate = StringHelper.Strings.ConvertStringToDateTime(dates[0]);
						ToDate = StringHelper.Strings.ConvertStringToDateTime(dates[1]);

						ToDate = ToDate.Date.AddHours(23).AddMinutes(59);
					}

					Dictionary<string, PurchaseManager.DataStructures.PDQuotesType> dict = new Dictionary<string, PurchaseManager.DataStructures.PDQuotesType>();
					Dictionary<string, PurchaseManager.DataStructures.PDQuotesType> dict2 = new Dictionary<string, PurchaseManager.DataStructures.PDQuotesType>();

					sqlConnection = new SqlConnection(_SQL_Connection_String);
					System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

					if (OpenSQLConnection(sqlConnection))
					{
						// Active filter: showActive alone keeps '1', showInactive alone keeps '0',
						// and both flags together drop the filter.
						string selectString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='1'", _DBDC, tableName);
						if (showActive && showInactive)
							selectString = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
						else if (!showActive && showInactive)
							selectString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='0'", _DBDC, tableName);

						// Search criteria replace the query built above. Each criterion's Name is
						// placed as a bracketed column, and its Value is bound as @Search0,
						// @Search1 and so on. With two criteria the result is WHERE [A] Like '%' +
						// @Search0 + '%' AND [B] Like '%' + @Search1 + '%'.
						if (searchCriteria != null && searchCriteria.Count > 0)
						{
							selectString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tableName);
							if (searchCriteria.Count == 1)
								selectString += string.Format("WHERE [{0}] Like '%' + @Search0 + '%'", searchCriteria[0].Name);
							else if (searchCriteria.Count > 1)
							{
								selectString += string.Format("WHERE ");

								int index = 0;
								foreach (var search in searchCriteria)
								{
									if (index > 0) selectString += string.Format("AND ");

									selectString += string.Format("[{0}] Like '%' + @Search{1} + '%'", search.Name, index);
									index++;
								}
							}
							// Count is above zero here, so a WHERE clause already exists and the
							// Active condition can start with AND. When both flags are true, no
							// Active condition is added.
							if (showActive && !showInactive) selectString += string.Format(" AND [Active]='1'");
							if (!showActive && showInactive) selectString += string.Format(" AND [Active]='0'");
						}

						sw.Start();
						using (sqlConnection)
						{

							using (SqlCommand command = new SqlCommand(selectString, sqlConnection))
							{
								if (searchCriteria != null)
								{
									// The loop index matches the index used when the query text
									// was built, so each @SearchN gets the Value of the same
									// criterion.
									for (int i = 0; i < searchCriteria.Count; i++)
										command.Parameters.AddWithValue("@Search" + i, (object)searchCriteria[i].Value ?? string.Empty);
								}

								using (SqlDataReader reader = command.ExecuteReader())
								{
									if (reader != null)
									{
										while (reader.Read())
										{
											PDQuotesType type = new PDQuotesType
											{
												ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
												QuoteNumber = reader["QuoteNumber"].ToString().Trim(),
												QuoteType = reader["QuoteType"].ToString().Trim(),
												QuoteOrigin = reader["QuoteOrigin"].ToString().Trim(),
												CompanyName = reader["CompanyName"].ToString().Trim(),
												SalesContactResponsible = reader["SalesContactResponsible"].ToString().Trim(),
												Designer = reader["Designer"].ToString().Trim(),
												ProjectName = reader["ProjectName"].ToString().Trim(),
												ProjectNumber = reader["ProjectNumber"].ToString().Trim(),
												ProjectType = reader["ProjectType"].ToString().Trim(),
												City = reader["City"].ToString().Trim(),
												State = reader["State"].ToString().Trim(),
												Zip = reader["Zip"].ToString().Trim(),
												Notes = reader["Notes"].ToString().Trim(),
												OrderRetail = reader["OrderRetail"].ToString().Trim(),
												OrderCost = reader["OrderCost"].ToString().Trim(),
												Freight = reader["Freight"].ToString().Trim(),
												TotalCost = reader["TotalCost"].ToString().Trim(),
												TotalRetail = reader["TotalRetail"].ToString().Trim(),
												Active = reader["Active"].ToString().Trim()
											};

											// Could be '8-10-2019' or '8-Oct-2019' or '8/10/2019' or '08/10/2019', '2019-08-10'
											string qoutedate = reader["QuoteDate"].ToString().Trim();
											Dictionary<string, string> dictMonths = new Dictionary<string, string>
								{
									{ "Jan", "1"},
									{ "Feb", "2" },
									{ "Mar", "3" },
									{ "Apr", "4" },
									{ "May", "5" },
									{ "Jun", "6" },
									{ "Jul", "7" },
									{ "Aug", "8" },
									{ "Sep", "9" },
									{ "Oct", "10" },
									{ "Nov", "11" },
									{ "Dec", "12" },
								};

											if (qoutedate.Contains("-") && (qoutedate.Contains("Jan") || qoutedate.Contains("Feb") || qoutedate.Contains("Mar") || qoutedate.Contains("Apr") || qoutedate.Contains("May") || qoutedate.Contains("Jun") || qoutedate.Contains("Jul") || qoutedate.Contains("Aug") || qoutedate.Contains("Sep") || qoutedate.Contains("Oct") || qoutedate.Contains("Nov") || qoutedate.Contains("Dec")))
											{
												List<string> split1;
												split1 = qoutedate.Split('-').ToList();

												// Its a string month try2 convert it
												if (dictMonths.Keys.Contains(split1[1]))
												{
													if (dictMonths.ContainsKey(split1[1]))
														qoutedate = string.Format("{0}/{1}/{2}", dictMonths[split1[1]], split1[0], split1[2]);
													else
														qoutedate = string.Format("{0}/{1}/{2}", "1", split1[0], split1[2]);

													// When PDU.Instance.DebugBeep is on, a 1000 Hz, 40
													// ms beep marks each date converted from a month
													// name. The numeric conversions below use the
													// default beep.
													if (PDU.Instance.DebugBeep) Console.Beep(1000, 40);
												}
											}
											else
											{
												// The date is split on '/', '-' or '.', as in
												// GetAllPDQuotes.
												List<string> split = qoutedate.Split('/', '-', '.').ToList();

												// Dates that are not three numeric parts are left as they are.
												if (split.Count != 3 || !split.All(p => { int n; return int.TryParse(p, out n); })) { }
												// YYY/MM/DD
												else if ((split[0].Length == 4 && Convert.ToInt32(split[1]) <= 12) && (Convert.ToInt32(split[2]) >= 1 && Convert.ToInt32(split[2]) <= 31))
												{
													// Same year/month/day to month/day/year rewrite as
													// in GetAllPDQuotes, for example "2019-08-10"
													// becomes "08/10/2019".
													qoutedate = string.Format("{0}/{1}/{2}", split[1], split[2], split[0]);
													if (PDU.Instance.DebugBeep) Console.Beep();
												}
												// DD/MM/YYYY
												else if (Convert.ToInt32(split[0]) > 12 && (Convert.ToInt32(split[1]) >= 1 && Convert.ToInt32(split[1]) <= 31) && split[2].Length == 4)
												{
													qoutedate = string.Format("{0}/{1}/{2}", split[1], split[0], split[2]);

													if (PDU.Instance.DebugBeep) Console.Beep();
												}
											}

											type.QuoteDate = qoutedate;

											// Quote Number Key
											if (!dict.ContainsKey(type.QuoteNumber))
												dict.Add(type.QuoteNumber, type);
										}
									}
								}
							}
						}
						sw.Stop();
						var ts = Math.Round(sw.Elapsed.TotalSeconds, 2);
						Console.WriteLine("GetPDQuotes took " + ts.ToString() + " seconds");

						// The rewritten QuoteDate strings are parsed again and compared
						// inclusively against FromDate and ToDate. Both endpoints are evaluated
						// for each quote.
						if (date != string.Empty)
						{
							dict2.Clear();
							var items = dict.Where(lineitem => StringHelper.Strings.ConvertStringToDateTime(lineitem.Value.QuoteDate) >= FromDate && StringHelper.Strings.ConvertStringToDateTime(lineitem.Value.QuoteDate) <= ToDate).Select(lineitem => lineitem.Value);

							foreach (var item in items)
							{
								if ( !dict2.ContainsKey(item.QuoteNumber) )
									dict2.Add(item.QuoteNumber, item);
							}
						}
						else
						{
							dict2.Clear();
							// Without a date range, every quote read is copied into dict2
							// unchanged.
							var items = dict.Select(lineitem => lineitem.Value);

							foreach (var item in items)
							{
								if ( !dict2.ContainsKey(item.QuoteNumber) )
									dict2.Add(item.QuoteNumber, item);
							}
						}

						//GetPDQuoteDetails from database - vqoutes
						sw = new System.Diagnostics.Stopwatch();
						sw.Start();
						// The line items are keyed by quote number and loaded from the
						// PDQuoteDetails table as a whole, not only for the quotes selected here.
						Dictionary<string, List<OrderDetail>> dictLineItems = GetPDQuoteDetails("PDQuoteDetails");
						// This retries once; if line items still cannot be loaded, null is returned.
						if (dictLineItems == null)
						{
							// Utilities.ThreadDelay pauses between the first failed load and the
							// single retry.
							Utilities.ThreadDelay();
							dictLineItems = GetPDQuoteDetails("PDQuoteDetails");
						}
						if (dictLineItems == null)
							return null;

						// dict2 holds the same objects as dict, so setting LineItems here changes
						// the quotes that are returned. Quotes with no entry in dictLineItems keep
						// LineItems as it was on the new object.
						foreach (KeyValuePair<string, PDQuotesType> key in dict2)
						{
							if (dictLineItems.ContainsKey(key.Value.QuoteNumber))
								key.Value.LineItems = dictLineItems[key.Value.QuoteNumber];
						}

						sw.Stop();
						// This second timing covers only the detail load and the attaching loop,
						// because sw was replaced before GetPDQuoteDetails was called.
						ts = Math.Round(sw.Elapsed.TotalSeconds, 2);
						Console.WriteLine("GetPDQuoteDetails took " + ts.ToString() + " seconds");

						return dict2;
					}
					// Reached when OpenSQLConnection reports failure; no query is run.
					return null;
				}
				// Reached when neither showActive nor showInactive is set.
				return null;
			}
			catch (Exception e)
			{
				Console.WriteLine(string.Format("GetPDQuotes Error:\n\n{0}", e.Message));
				return null;
			}
		}
		#endregion PD Quotes
	}
}
