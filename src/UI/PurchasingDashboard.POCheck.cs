/*
 * Loads purchase-order header and line CSV exports into cached dictionaries and formats their
 * lines for display against dashboard entries. It also exports the dashboard to the clipboard and
 * handles window placement and sizing. ReadPOHeaderData and ReadPOLineData each copy their CSV to
 * a temp file and parse that copy. AutoCheckLineItemStack fills the shared _POHeaderData and
 * _POLineData fields from them whenever the header cache is null or empty, then maps a PurchaseID
 * to a PO number and that PO number to its lines, which GenerateOutputString turns into text.
 * GetDisplayData finds the monitor under a point, and CenterWindow uses it to place the window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace PurchaseManager.UI {
	public partial class PurchasingDashboard : Window {
		#region PDU
		/// <summary>
		/// Parses a comma-separated line file into lists of POLineData keyed by PO number (column
		/// 7), keeping file order within each list. When the file is missing, it shows an error box
		/// naming the file and its folder and returns null.
		/// </summary>
		private Dictionary<string, List<POLineData>> GetPOLineData(string destinationTempPath, string filename) {
			Dictionary<string, List<POLineData>> data = new Dictionary<string, List<POLineData>>();
			if(File.Exists(destinationTempPath)) {
				using(TextReader reader = File.OpenText(destinationTempPath)) {
					string input = string.Empty;
					int line_counter = 1;
					while ((input = reader.ReadLine()) != null) {
						// The first line is a header row and is skipped. The counter only matters
						// for telling that first line apart.
						if(line_counter == 1) { line_counter++; continue; }
						// A plain comma split does no quote handling, so a field that contains a
						// comma yields more than 10 parts and the row is dropped below.
						List<string> parsed_linedata = input.Split(',').ToList().Select(s => s.ToString()).ToList();
						if(parsed_linedata.Count != 10) {
							Console.WriteLine(string.Format("Parsing error!"));
							continue;
						}
						string date_modified = parsed_linedata[0];
						string item_number = parsed_linedata[1];
						string qty = parsed_linedata[2];
						string color = parsed_linedata[3];
						string delivery_date = parsed_linedata[4];
						string line_status = parsed_linedata[5];
						string vendor_account = parsed_linedata[6];
						string po_num = parsed_linedata[7];
						string warehouse = parsed_linedata[8];
						string confirm_dd = parsed_linedata[9];
						// Canceled lines never enter the result, so a PO whose lines are all
						// canceled has no key at all.
						if(line_status == "Canceled") continue;
						POLineData d = new POLineData() { ModifiedDateTimeTxt = date_modified, ItemNumber = item_number, Qty = qty, Color = color, DeliveryDate = delivery_date, LineStatus = line_status, VendorAccount = vendor_account, PONumber = po_num, Warehouse = warehouse, ConfirmedDeliveryDate = confirm_dd };
						// The first line seen for a PO creates its list, and later lines for the
						// same PO are appended to it.
						if(!data.ContainsKey(po_num)) data.Add(po_num, new List<POLineData>() { d });
						else data[po_num].Add(d);
						line_counter++;
					} // while ((input = reader.ReadLine()) != null)
					return data;
				} // using(TextReader reader = File.OpenText(destinationTempPath))
			} else { // no file at destination for use
				string dir = new FileInfo(destinationTempPath).DirectoryName.ToString();
				MessageBox.Show(string.Format("Cannot find the file {0} in the path:\n{1}", filename, dir), "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error);
				return null;
			}
		}
		/// <summary>
		/// Returns a map of PurchaseID to PO number built from the header CSV, or null when the
		/// file is missing or any step throws.
		/// </summary>
		private Dictionary<string, string> ReadPOHeaderData(string filepath) {
			try {
				string temp_path = _PODataTempPath + "POHeaderData_Temp.csv";
				string filename = string.Empty;
				if(File.Exists(filepath)) {
					FileInfo finfo = new FileInfo(filepath);
					filename = finfo.Name;
					Dictionary<string, List<string>> POHeaderDictionary = new Dictionary<string, List<string>>();
					Dictionary<string, string> PurchaseIDPODictionary = new Dictionary<string, string>(); // <PurchaseID, PONo>
					// The work runs through Dispatcher.Invoke, which is synchronous, so the two
					// dictionaries assigned inside the lambda are already set when the method
					// returns them below. An exception thrown inside is rethrown by Invoke and
					// ends in the catch.
					Action del = new Action(() => {
						// Parsing reads this temp copy rather than the source path, and the copy
						// overwrites any earlier temp file.
						File.Copy(filepath, temp_path, true);
						Console.WriteLine("Creating POHeaderData_temp.csv...");
						string combined_dest_path = temp_path + filename;
						// When a file exists at the temp path with the source file name appended,
						// and that path differs from the source, it is copied back over the source
						// path.
						if(combined_dest_path != filepath && File.Exists(combined_dest_path)) {
							File.Copy(combined_dest_path, filepath, true);
							Console.WriteLine("Updating local POHeaderData.csv...");
							if(DataStructures.PDU.Instance.DebugBeep) Console.Beep(1000, 39);
						}
						POHeaderDictionary = GetPOHeaderFileData(temp_path, filename);
						PurchaseIDPODictionary = GetPurchaseIDPOFromDictionary(POHeaderDictionary);
					});
					// CurrentDispatcher is the dispatcher of the calling thread.
					Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
					dispatcher.Invoke(del, DispatcherPriority.Normal);
					return PurchaseIDPODictionary;
				}
			} catch(Exception ex) {
				Console.WriteLine(ex.Message);
			}
			return null;
		}
		/// <summary>
		/// Same copy-then-parse sequence as ReadPOHeaderData, but for the line CSV. It returns PO
		/// number to lines, or null when the source is missing, when GetPOLineData finds no temp
		/// file, or on an exception.
		/// </summary>
		private Dictionary<string, List<POLineData>> ReadPOLineData(string filepath) {
			try {
				string temp_path = _PODataTempPath + "POLineData_Temp.csv";
				string filename = string.Empty;
				if(File.Exists(filepath)) {
					FileInfo finfo = new FileInfo(filepath);
					filename = finfo.Name;
					Dictionary<string, List<POLineData>> POLineDataDictionary = new Dictionary<string, List<POLineData>>();
					Action del = new Action(() => {
						File.Copy(filepath, temp_path, true);
						Console.WriteLine("Creating POHeaderData_temp.csv...");
						string combined_dest_path = temp_path + filename;
						if(combined_dest_path != filepath && File.Exists(combined_dest_path)) {
							File.Copy(combined_dest_path, filepath, true);
							Console.WriteLine("Updating local POHeaderData.csv...");
							if(DataStructures.PDU.Instance.DebugBeep) Console.Beep(1000, 39);
						}
						POLineDataDictionary = GetPOLineData(temp_path, filename);
					});
					Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
					dispatcher.Invoke(del, DispatcherPriority.Normal);
					return POLineDataDictionary;
				}
			} catch(Exception ex) {
				Console.WriteLine(ex.Message);
			}
			return null;
		}
		/// <summary>
		/// Builds one text block per line item: item number, tab padding, quantity, color and
		/// warehouse, then any delivery dates. It returns an empty string when either argument is
		/// null. Only the null check reads li.
		/// </summary>
		private string GenerateOutputString(PurchaseManager.DataStructures.PurchasingDashData li, List<POLineData> linedata) {
			string output = string.Empty;
			try {
				if(li != null && linedata != null) {
					foreach(POLineData line in linedata) {
						string itemnumber = line.ItemNumber;
						// Item numbers longer than 6 characters get one tab and shorter ones get
						// two, so the quantity column lines up. For example, "AB123" (length 5) is
						// followed by two tabs.
						string itemdesc = itemnumber.Length > 6 ? string.Format("\t") : string.Format("\t\t");
						string qty = line.Qty;
						string color = line.Color;
						string deliverydate = line.DeliveryDate;
						string confirmeddeliverydate = line.ConfirmedDeliveryDate;
						// An empty item number or quantity is left out entirely, and an empty
						// color prints as N/A. For example, item "AB123", qty "4", color "",
						// warehouse "W1" gives "AB123 \t\t(4) N/A [W1]".
						output += string.Format("{0}{1}{2}{3} [{4}]", itemnumber.Length > 0 ? itemnumber + " " : "", itemdesc, qty.Length > 0 ? "(" + qty + ") " : "", color.Length > 0 ? color : "N/A", line.Warehouse);
						// Each date sits on its own line with blank lines around it. An empty date
						// adds nothing.
						if(deliverydate != string.Empty) {
							output += string.Format("\nDelivery Date: {0}\n", deliverydate);
						}
						if(confirmeddeliverydate != string.Empty) {
							output += string.Format("\nConfirmed Delivery Date: {0}\n", confirmeddeliverydate);
						}
						output += string.Format("\n");
					} // foreach(POLineData line in linedata)
				} // if(li != null && linedata != null)
			} catch(Exception ex) {
				Console.WriteLine(ex.Message);
			}
			return output;
		}
		/// <summary>
		/// Runs only when the current user name, encrypted with the first 11 characters of the
		/// config salt, appears in PDU.DevUserNames. With CheckAllOpen and a null data argument, it
		/// reports every expanded dashboard entry in one message box. With CheckAllOpen false and a
		/// non-null item, it reports that item in a scrollable box. Any other combination shows
		/// nothing.
		/// </summary>
		private void AutoCheckLineItemStack(bool CheckAllOpen, DataStructures.PurchasingDashData data) {
			try {
				PlayDesignerData.PlayDesignerConfig config = new PlayDesignerData.PlayDesignerConfig();
				string encrypted = PlayDesignerData.UTILITIES.Security.Encrypt(PurchaseManager.DataStructures.PDU.Instance.User_Name, config.Salt.Substring(0, 11));
				if(PurchaseManager.DataStructures.PDU.DevUserNames.Contains(encrypted)) {
					// The header and line caches are read together only while the header cache is
					// null or empty. After a successful load, later calls reuse the cached data
					// without rereading the CSV files.
					if(_POHeaderData == null || _POHeaderData.Count == 0) {
						string headerdata_path = PurchaseManager.DataStructures.PDU.Instance.PODataPath + "POHeaderData.csv";
						string linedata_path = PurchaseManager.DataStructures.PDU.Instance.PODataPath + "POLineData.csv";
						_POHeaderData = ReadPOHeaderData(headerdata_path); // <PurchaseID, PONo>
						_POLineData = ReadPOLineData(linedata_path); // <PO Number, List<LinesData>>
					}
					if(CheckAllOpen && data == null) {// check all open lineitems and output separate display messages
						string output = string.Empty;
						foreach(StackPanel sp in PurchasingLineItemStack.Children) {
							// Only panels whose Tag is a PurchasingDashData marked Expanded are
							// reported, and each adds one section to a single combined message.
							if(sp.Tag is PurchaseManager.DataStructures.PurchasingDashData && (sp.Tag as PurchaseManager.DataStructures.PurchasingDashData).Expanded) {
								PurchaseManager.DataStructures.PurchasingDashData li = sp.Tag as PurchaseManager.DataStructures.PurchasingDashData;
								if(_POHeaderData.ContainsKey(li.PurchaseID)) {
									string ponum = _POHeaderData[li.PurchaseID];
									if(_POLineData.ContainsKey(ponum)) {
										List<POLineData> linedata = _POLineData[ponum];
										string lineoutput = GenerateOutputString(li, linedata);
										// Each section starts with "PurchaseID [PONo]", followed
										// by the formatted lines. An ID with no header match, or
										// with no line data for its PO, gets a "No data found"
										// line instead.
										output += string.Format("{0}\n{1}\n", string.Format("{0} [{1}]", li.PurchaseID, ponum), lineoutput);
									} else { // did not find PONo
										string s = string.Format("No data found for the PurchaseID: {0}", li.PurchaseID);
										output += string.Format("{0}\n\n", s);
									}
								} else { // did not find PurchaseID
									string s = string.Format("No data found for the PurchaseID: {0}", li.PurchaseID);
									output += string.Format("{0}\n\n", s);
								}
							} // if(sp.Tag is PurchaseManager.DataStructures.PurchasingDashData && (sp.Tag as PurchaseManager.DataStructures.PurchasingDashData).Expanded)
						} // foreach(StackPanel sp in PurchasingLineItemStack.Children)
						// When no panel is expanded, the output stays empty and no box is shown.
						if(output != string.Empty) {
							MessageBox.Show(output, "Expanded Lineitem AX Data", MessageBoxButton.OK, MessageBoxImage.None);
						}
					} else if(!CheckAllOpen && data != null) { // output to individual display
						PurchaseManager.DataStructures.PurchasingDashData li = data;
						// add info about shipdates
						if(_TimestampDictionary.ContainsKey(li.PurchaseID)) {
							li.EstShipDate = _TimestampDictionary[li.PurchaseID].EstShipDate;
							li.AdjShipDate = _TimestampDictionary[li.PurchaseID].AdjShipDate;
						}
						if(_POHeaderData.ContainsKey(li.PurchaseID)) {
							string ponum = _POHeaderData[li.PurchaseID];
							if(_POLineData.ContainsKey(ponum)) {
								List<POLineData> linedata = _POLineData[ponum];
								string lineoutput = GenerateOutputString(li, linedata);
								// A date equal to the "1/1/1900 12:00:00 AM" string is left out of
								// the text.
								string estship_txt = li.EstShipDate != "1/1/1900 12:00:00 AM" ? string.Format("Est. Ship Date: {0}\n", li.EstShipDate) : string.Empty;
								string adjship_txt = li.AdjShipDate != "1/1/1900 12:00:00 AM" ? string.Format("Est. Ship Date: {0}\n", li.AdjShipDate) : string.Empty;
								// Adds a blank line after whichever date line comes last. With
								// only the first date present, it gets the extra newline. If the
								// second date is present, the second gets it instead.
								if(estship_txt != string.Empty && adjship_txt == string.Empty) estship_txt += string.Format("\n");
								if(estship_txt == string.Empty && adjship_txt != string.Empty || estship_txt != string.Empty && adjship_txt != string.Empty) adjship_txt += string.Format("\n");
								string output = string.Format("{0}\n{1}{2}{3}\n", string.Format("[{0}]", ponum), estship_txt, adjship_txt, lineoutput);
								// The text goes into a fixed 640 by 480 box in Courier New, a
								// monospaced font, so the tab-padded columns line up.
								PurchaseManager.UI.Helpers.ScrollerMsgBox msgbox = new PurchaseManager.UI.Helpers.ScrollerMsgBox(string.Format("{0}", li.PurchaseID), output, "Courier New", Brushes.WhiteSmoke, 640, 480, false);
								msgbox.ShowDialog();
							} else {
								MessageBox.Show(string.Format("No data found for the PurchaseID: {0}", li.PurchaseID), string.Format("{0}", li.PurchaseID), MessageBoxButton.OK, MessageBoxImage.None);
							} // line data
						} else {
							MessageBox.Show(string.Format("No data found for the PurchaseID: {0}", li.PurchaseID), string.Format("{0}", li.PurchaseID), MessageBoxButton.OK, MessageBoxImage.None);
						} // header data
					} // single checkbtn
				} // if(PurchaseManager.DataStructures.PDU.DevUserNames.Contains(encrypted))
			} catch(Exception ex) {
				Console.WriteLine(ex.Message);
			}
		}
		/// <summary>
		/// Reports every expanded entry at once.
		/// </summary>
		private void AutoCheckLineItemsBtn_Click(object sender, RoutedEventArgs e) {
			AutoCheckLineItemStack(true, null);
		}
		/// <summary>
		/// Each check button carries its dashboard entry in Tag. Clicks from any other sender are
		/// ignored.
		/// </summary>
		private void CheckBtn_Click(object sender, RoutedEventArgs e) {
			if(sender is Button && (sender as Button).Tag is PurchaseManager.DataStructures.PurchasingDashData) {
				AutoCheckLineItemStack(false, (sender as Button).Tag as PurchaseManager.DataStructures.PurchasingDashData);
			}
		}
		private void AutoCheckAllLineItemsBtn_Click(object sender, RoutedEventArgs e) {
		}
		/// <summary>
		/// Builds a tab-separated report of dashboard entries, newest first, with a detail table
		/// under each entry that has details. It copies the report to the clipboard as text and
		/// announces it by speech. An exception, including an unparsable date, is logged and leaves
		/// the clipboard unchanged.
		/// </summary>
		private void ExportBtn_Click(object sender, RoutedEventArgs e) {
			try {
				if(_MainWindow.PartsDictionary.Count == 0) {
					_MainWindow.PartsDictionary = PurchaseManager.Utilities.GALMELIN_Quavivan.GetPartsFromDatabase(false, PurchaseManager.DataStructures.PDU.Instance.PartsTableName);
					// Loading retries after a delay for as long as the database call returns null,
					// so this click blocks until parts are available.
					while(_MainWindow.PartsDictionary == null) {
						PurchaseManager.Utilities.Utilities.ThreadDelay();
						_MainWindow.PartsDictionary = PurchaseManager.Utilities.GALMELIN_Quavivan.GetPartsFromDatabase(false, PurchaseManager.DataStructures.PDU.Instance.PartsTableName);
					} // while(_MainWindow.PartsDictionary == null)
				}
				if(_MainWindow.PD_Pricing.Count == 0) PurchaseManager.Utilities.Utilities.GetPDPricing(_MainWindow);
				string output = string.Format("Purchasing Data\n\nDate\tPurchaseID\tDistributor\tSales Rep\tProjectName\t\t\t\t\tStatus\n");
				// Dates are parsed as en-US, so "3/4/2024" sorts as March 4.
				var sorted_dashboard_lines = _DashboardLines.Values.OrderByDescending(item => DateTime.Parse(item.Date, CultureInfo.GetCultureInfo("en-us")));
				foreach(PurchaseManager.DataStructures.PurchasingDashData item in sorted_dashboard_lines) {
					output += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t\t\t\t\t{5}\n", item.Date, item.PurchaseID, item.CompanyAbbrev, item.ContactName, item.ProjectName, item.Completed ? "Completed" : "Pending");
					if(_DetailDictionary.ContainsKey(item.PurchaseID)) {
						// Details from _DetailDictionary replace the entry's own list before it is
						// printed.
						item.Details = _DetailDictionary[item.PurchaseID];
					} // if(_DetailDictionary.ContainsKey(item.PurchaseID))
					if(item.Details.Count > 0) {
						output += string.Format("\t#\tPart #\tVendor Part#\tDescription\tManufacturer\tPrice\tQty\tPurchased\tPO#\tShip Date\tShipsToSite\tEst. Delivery Date\n");
						int i = 1;
						foreach(PurchaseManager.DataStructures.PurchasingDashDetail line in item.Details) {
							// Custom lines are skipped unless they are also third-party. The row
							// number i counts only printed lines.
							if(line.Custom && !line.ThirdParty) continue;
							string price = "---";
							string partdesc = line.Description;
							if(_MainWindow.PD_Pricing.ContainsKey(line.PartNumber)) partdesc = _MainWindow.PD_Pricing[line.PartNumber].Name;
							string vendorparts = string.Empty;
							if(_MainWindow.PurchasingPartsDictionary.ContainsKey(line.PartNumber)) {
								foreach(PurchaseManager.DataStructures.PurchasesPartsDetailExt item3 in _MainWindow.PurchasingPartsDictionary[line.PartNumber].SubItemsExt) vendorparts += string.Format("{0}, ", item3.PartNumber);
								// Vendor part numbers are joined with ", " and the trailing
								// separator is trimmed. When no vendor parts are found, the column
								// shows "?".
								if(vendorparts.EndsWith(", ")) vendorparts = vendorparts.Substring(0, vendorparts.Length - 2);
							}
							if(vendorparts == string.Empty) vendorparts = "?";
							string manufacturer = line.Manufacturer;
							if(_MainWindow.PartsDictionary.ContainsKey(line.PartNumber)) {
								manufacturer = _MainWindow.PartsDictionary[line.PartNumber].Manufacturer;
								// Price starts as "---" and takes the parts table price when the
								// part is there.
								price = _MainWindow.PartsDictionary[line.PartNumber].Price.ToString();
							} // if(_MainWindow.PartsDictionary.ContainsKey(line.PartNumber))
							if(_MainWindow.PD_Pricing.ContainsKey(line.PartNumber)) {
								// A PD_Pricing price overrides the parts table price unless the
								// manufacturer contains "PCS". For example, a part in both tables
								// with manufacturer "Acme" shows the PD_Pricing price.
								if(!manufacturer.Contains("PCS")) price = _MainWindow.PD_Pricing[line.PartNumber].Price.ToString();
							} // PD_Pricing                     
							output += string.Format("\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\n", i.ToString(), line.PartNumber, vendorparts, partdesc, manufacturer, price, line.Qty, line.Purchased ? "Yes" : "No", line.PCPONum, line.ShipDate, line.ShipsToSite ? "Yes" : "No", line.DeliveryDate);
							i++;
						} // foreach(PurchaseManager.DataStructures.PurchasingDashDetail line in item.Details)
					} // if(item. Details.Count > 0)
				} // foreach(PurchaseManager.DataStructures.PurchasingDashData item in sorted_dashboard_lines)
				// Text format is used, so pasting into a spreadsheet splits the tab-separated
				// columns into cells.
				Clipboard.SetData(DataFormats.Text, output);
				PurchaseManager.Utilities.Speech.Say("Results copied to clipboard", 2);
			} catch(Exception ex) {
				Console.WriteLine(ex.Message);
			}
		}
		#endregion PDU
		#region Binded Properties for DataGrid & Paging
		/// <summary>
		/// Returns the first monitor whose horizontal span, in device-independent units, contains
		/// the point's X coordinate. It returns null when none matches or on an exception. The
		/// point is divided by the scale, so it is expected in device pixels.
		/// </summary>
		public PurchaseManager.DataStructures.DisplayHWClass GetDisplayData(Point screen_mp) {
			PurchaseManager.DataStructures.DisplayHWClass result = null;
			try {
				Matrix toDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
				// M11 is the horizontal device scale of this window. For example, it is 1.5 at 144
				// DPI, so a screen 2880 pixels wide becomes 1920 units.
				double DPI = toDevice.M11;
				Dictionary<string, PurchaseManager.DataStructures.DisplayHWClass> dispDict = new Dictionary<string, PurchaseManager.DataStructures.DisplayHWClass>();
				foreach(System.Windows.Forms.Screen s in System.Windows.Forms.Screen.AllScreens) {
					// Screen bounds are in pixels and are divided by the scale to match WPF units.
					// Only this window's scale is applied to every screen.
					PurchaseManager.DataStructures.DisplayHWClass d = new PurchaseManager.DataStructures.DisplayHWClass() {
						DeviceName = s.DeviceName.Substring(4, s.DeviceName.Length - 4), // silly .net MAX_PATH limitation - see https://stackoverflow.com/questions/25192789/system-windows-forms-screen-devicename-max-path-limitation
						Bounds = new PurchaseManager.DataStructures.DispBounds() { X = s.Bounds.X / DPI, Y = s.Bounds.Y / DPI, Width = s.Bounds.Width / DPI, Height = s.Bounds.Height / DPI },
						WorkArea = new PurchaseManager.DataStructures.DispBounds() { X = s.WorkingArea.X / DPI, Y = s.WorkingArea.Y / DPI, Width = s.WorkingArea.Width / DPI, Height = s.WorkingArea.Height / DPI },
						DPI = DPI,
						PrimaryScreen = s.Primary
					};
					// Screens are keyed by device name with its first four characters dropped, and
					// a duplicate name keeps the first screen seen.
					if(!dispDict.ContainsKey(d.DeviceName)) dispDict.Add(d.DeviceName, d);
				}
				foreach(PurchaseManager.DataStructures.DisplayHWClass d in dispDict.Values) {
					Double mpx = screen_mp.X / DPI;
					// Only X is tested, so with vertically stacked monitors the first one in the
					// horizontal range is returned.
					if(d.Bounds.X <= mpx && d.Bounds.X + d.Resolution.X >= mpx) {
						result = d;
						break;
					}
				}
			} catch(Exception ex) {
				Console.WriteLine(ex.Message);
			}
			return result;
		}
		public void CenterWindow() {
			System.Windows.Point mp = GetMousePosition();
			PurchaseManager.DataStructures.DisplayHWClass display = GetDisplayData(mp);
			Double window_width = this.Width;
			Double window_height = this.Height;
			// The window is centered on the display under the mouse, offset from the work area
			// origin. It sits 30 units above true vertical center.
			this.Left = display.WorkArea.X + display.Resolution.X / 2 - window_width / 2;
			this.Top = display.WorkArea.Y + display.Resolution.Y / 2 - (window_height / 2 + 30);
		}
		private void WindowSizeChanged() {
			// Banker's rounding is used, so 800.5 shows as 800 and 801.5 shows as 802.
			var W = Math.Round(this.Width, MidpointRounding.ToEven);
			var H = Math.Round(this.Height, MidpointRounding.ToEven);
			this.WindowSizeTb.Text = string.Format("{0} x {1}", W, H);
			// The scroller fills the window height minus a fixed 245 units.
			PurchasingScroller.Height = H - 245;
		}
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
			WindowSizeChanged();
		}
		private void Window_StateChanged(object sender, EventArgs e) {
			// Maximizing is undone at once, and the window is re-centered at its normal size.
			if(WindowState == WindowState.Maximized) {
				WindowState = WindowState.Normal;
				CenterWindow();
			}
		}
		private void Window_Closed(object sender, EventArgs e) {
			// Forces a full garbage collection after the window closes.
			GC.Collect();
		}
		#endregion PDU
	}
}
