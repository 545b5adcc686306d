/*
 * Helper methods for this partial window reset the design-services form and switch its layout
 * between proposal, audit/re-lock and graphics modes. They also fill combo boxes from database
 * list types and bring in KCD files and attachments. A chosen KCD file is read into memory and
 * written under the KCD work path with a random name. Only when ReadKCDFile accepts that copy does
 * the form record it in the _KCD_ fields and enable saving. Attachments pass an extension block
 * list and a 20,000,000-byte cap tracked in _TotalAttachmentSize, which CreateAttachmentLineItem
 * raises per row; ClearDesignServices resets this shared state.
 */
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using Newtonsoft.Json;
using MimeKit;
using MySql.Data.MySqlClient;
using MySqlX.XDevAPI.Relational;
using Org.BouncyCastle.Asn1.Crmf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.BarCodes;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Attachment = System.Net.Mail.Attachment;
using FlowDocument = System.Windows.Documents.FlowDocument;
using ListViewItem = System.Windows.Controls.ListViewItem;
using Orientation = System.Windows.Controls.Orientation;
using Path = System.IO.Path;
using TextBox = System.Windows.Controls.TextBox;

namespace PurchaseManager.UI.Forms
{
	/// <summary>
	/// Interaction logic for DesignServicesForm2.xaml
	/// </summary>
	public partial class DesignServicesForm2: Window
	{
		/// <summary>
		/// Returns the form to its starting state. It drops the loaded KCD, its stream, file name
		/// and path, the collected design tabs and the attachments, then blanks every registered
		/// text box group and combo box, and finally draws a fresh proposal number.
		/// </summary>
		private void ClearDesignServices()
		{
			ClearValidation();
			// Zeroing the count together with nulling the stream and path keeps the KCD fields
			// consistent, since AddKCD sets all four together only after a successful read.
			_KCDCount = 0;
			_KCD_MemoryStream = null;
			_KCD_Filename = string.Empty;
			_KCD_FullPath = string.Empty;
			_ClientLetter = null;
			_Underlay = null;
			_Custom3DViews = null;
			_GeneralOutput = null;
			_ActiveTitle = "Proposal Request";

			foreach (TextBox tb in _ProjectInfoTextBoxes)
				tb.Text = string.Empty;
			foreach (TextBox tb in _NoKCDTextBoxes)
				tb.Text = string.Empty;
			foreach (TextBox tb in _ConsultantInfoTextBoxes)
				tb.Text = string.Empty;
			foreach (TextBox tb in _ShippingInfoTextBoxes)
				tb.Text = string.Empty;
			foreach (TextBox tb in _InstallInfoTextBoxes)
				tb.Text = string.Empty;
			foreach (System.Windows.Controls.ComboBox cb in _ComboBoxes)
				cb.SelectedIndex = -1;

			// Option and phase start on their first entry rather than on no selection, so the form
			// always shows a default for them.
			OptionCb.SelectedIndex = 0;
			PhaseCb.SelectedIndex = 0;
			S1SurfacingTypeCb.SelectedIndex = -1;
			S1SurfacingDepthCb.SelectedIndex = -1;
			// The depth label and box are hidden, not collapsed, so they keep their space in the
			// layout while no surfacing type is chosen.
			S1SurfacingDepthLbl.Visibility = Visibility.Hidden;
			S1SurfacingDepthCb.Visibility = Visibility.Hidden;


			// StructureNumCb is the one combo in the no-KCD group that resets to its first item;
			// every other combo in that group goes to -1, meaning no selection.
			List<string> zeroIndexCombos = new List<string> { "StructureNumCb" };
			foreach (System.Windows.Controls.ComboBox cb in _NoKCDComboBoxes)
			{
				if(zeroIndexCombos.Contains(cb.Name))
					cb.SelectedIndex = 0;
				else
					cb.SelectedIndex = -1;
			}
			foreach (System.Windows.Controls.CheckBox cb in _NoKCDCheckBoxes)
				cb.IsChecked = false;

			

			SameAsDeliveryAddressCb.IsChecked = false;

			// Attachments are cleared before the design-tab dictionary and the save button is
			// disabled, so nothing from the previous request can be saved until a new KCD is
			// added.
			ClearAttachments();
			_DesignTabDictionary.Clear();
			ToggleSaveDesignTabsBtn(false);
			DesignServicesCb.SelectedIndex = 0;

			ProposalMessageStack.Visibility = Visibility.Visible;
			GraphicsMessageStack.Visibility = Visibility.Collapsed;

			List<SliderSwitch> switchControls = new List<SliderSwitch> { FlyThruSwitch, ElevationsSwitch };
			foreach(SliderSwitch ssw in switchControls)
				ssw.IsChecked = false;

			// ADA compliance and texting are the only options in this list that default to on
			// after a reset; every other option here starts unchecked.
			ADAChkBox.IsChecked = true;
			ACAD2DChkBox.IsChecked = false;
			ValueEngChkBox.IsChecked = false;
			SQFTChkBox.IsChecked = false;
			PlayAdvChkBox.IsChecked = false;
			FrontChkBox.IsChecked = false;
			BackChkBox.IsChecked = false;
			LeftChkBox.IsChecked = false;
			RightChkBox.IsChecked = false;
			QuadChkBox.IsChecked = false;
			TextingSwitch.IsChecked = true;
			StructureFootingsChkBox.IsChecked = false;
			SiteFootingsChkBox.IsChecked = false;
			Site3DChkBox.IsChecked = false;

			_xKCD = null;
			KCDContentControl.Visibility = Visibility.Collapsed;
			PosterSwitch.IsChecked = false;

			// A new number is drawn from the 10000000 to 99999999 range on each reset, so a
			// cleared form never reuses the previous request's proposal number.
			ProposalNumberTb.Text = $"{Utilities.Utilities.GenerateProposalNumber(10000000, 99999999)}";
		}

		/// <summary>
		/// Opacity, hit testing and IsEnabled are set together, so a disabled button looks dimmed
		/// at half opacity and also ignores mouse input.
		/// </summary>
		private void ToggleProposalRequestPDFBtn(bool enabled)
		{
			if (enabled)
			{
				ProposalRequestPDFBtn.Opacity = 1;
				ProposalRequestPDFBtn.IsHitTestVisible = true;
				ProposalRequestPDFBtn.IsEnabled = true;
			}
			else
			{
				ProposalRequestPDFBtn.Opacity = .5;
				ProposalRequestPDFBtn.IsHitTestVisible = false;
				ProposalRequestPDFBtn.IsEnabled = false;
			}
		}

		/// <summary>
		/// Follows the same three-property pattern as the proposal PDF button. AddKCD enables it
		/// after a successful read, and ClearDesignServices disables it.
		/// </summary>
		private void ToggleSaveDesignTabsBtn(bool enabled)
		{
			if (enabled)
			{
				SaveDesignTabsBtn.Opacity = 1;
				SaveDesignTabsBtn.IsHitTestVisible = true;
				SaveDesignTabsBtn.IsEnabled = true;
			}
			else
			{
				SaveDesignTabsBtn.Opacity = .5;
				SaveDesignTabsBtn.IsHitTestVisible = false;
				SaveDesignTabsBtn.IsEnabled = false;
			}
		}

		/// <summary>
		/// Fills the project number and name with random test values. The name prefix follows the
		/// selected service: index 0 gives P, 1 gives G and 2 gives A. For example "P12345678" with
		/// index 1 yields "TEST - DO NOT PROCESS G12345678". Any other index leaves the name
		/// unchanged.
		/// </summary>
		private void UpdateTestProjectName()
		{
			ProjectNumberTb.Text = "P" + Utilities.Utilities.GetRandomNumber(10000000, 99999999).ToString();
			// Drops the leading "P" so the same eight digits can be re-prefixed with the letter
			// for the selected service.
			string projectNum = ProjectNumberTb.Text.Substring(1, ProjectNumberTb.Text.Length - 1);

			switch (DesignServicesCb.SelectedIndex)
			{
				case 0:
					ProjectNameTb.Text = $"TEST - DO NOT PROCESS P{projectNum}";
					break;
				case 1:
					ProjectNameTb.Text = $"TEST - DO NOT PROCESS G{projectNum}";
					break;
				case 2:
					ProjectNameTb.Text = $"TEST - DO NOT PROCESS A{projectNum}";
					break;
			}
		}

		/// <summary>
		/// Shows and hides panels for one of three modes; "Poster" and "Graphics" share one layout.
		/// A mode string matching none of the cases changes nothing. Each case also sets the window
		/// Title and _ActiveTitle, so those always match the layout last applied.
		/// </summary>
		private void UpdateLayoutByMode(string mode)
		{
			switch (mode)
			{
				// The proposal layout shows the proposal option panels plus the delivery,
				// installation and no-KCD panels, and it forces the poster switch off.
				case "Proposal":
					GeneralNotesStack.Visibility = Visibility.Visible;
					ADACompStack.Visibility = Visibility.Visible;
					ACADSwitchStack.Visibility = Visibility.Visible;
					ValueEngineeringStack.Visibility = Visibility.Visible;
					ProposalMessageStack.Visibility = Visibility.Visible;
					GraphicsMessageStack.Visibility = Visibility.Collapsed;
					SQFTStack.Visibility = Visibility.Visible;
					PGAdvStack.Visibility = Visibility.Visible;
					ValueEngineeringStack.Visibility = Visibility.Visible;
					ProposalReqTypeStack.Visibility = Visibility.Visible;
					PosterSwitch.IsChecked = false;
					ProposalOptionsStack.Visibility = Visibility.Visible;
					GraphicsDataStack.Visibility = Visibility.Collapsed;
					DeliveryTab.Visibility = Visibility.Visible;
					InstallationTab.Visibility = Visibility.Visible;
					NoKCDStack.Visibility = Visibility.Visible;
					ACADSwitchStack.Visibility = Visibility.Visible;

					// Attachment Switch:
					if (_PreviewMode && AttachedFiles.Count > 0)
						AttachmentsTab.Visibility = Visibility.Visible;

					ProposalDescStack.Visibility = Visibility.Visible;
					AuditRelockDescStack.Visibility = Visibility.Collapsed;
					GraphicsDescStack.Visibility = Visibility.Collapsed;
					AuditRelockInst.Visibility = Visibility.Collapsed;
					Title = "Design Services > Proposal Request";
					_ActiveTitle = "Proposal Request";
					break;
				// Audit/re-lock hides most proposal options and clears their check boxes, so no
				// value from an earlier mode is carried into this request.
				case "AuditRelock":
					ProposalMessageStack.Visibility = Visibility.Visible;
					GraphicsMessageStack.Visibility = Visibility.Collapsed;

					GeneralNotesStack.Visibility = Visibility.Hidden;    // Hide these stacks to keep from clearing out the stack height
					GeneralNotesTb.Text = string.Empty;                  // Reset   

					ProposalReqTypeStack.Visibility = Visibility.Visible;
					ADAChkBox.IsChecked = false;
					ADACompStack.Visibility = Visibility.Collapsed;
					ACAD2DChkBox.IsChecked = false;
					ACADSwitchStack.Visibility = Visibility.Collapsed;
					ValueEngineeringStack.Visibility = Visibility.Collapsed;
					ValueEngChkBox.IsChecked = false;
					// Child-capacity and fall-height are switched on here, unlike the other
					// options, which this mode clears.
					ChildCapSwitch.IsChecked = true;
					FallHeightSwitch.IsChecked = true;
					SQFTStack.Visibility = Visibility.Collapsed;
					SQFTChkBox.IsChecked = false;
					PGAdvStack.Visibility = Visibility.Collapsed;
					PlayAdvChkBox.IsChecked = false;
					ProposalOptionsStack.Visibility = Visibility.Collapsed;
					TextingSwitch.IsChecked = true;
					StructureFootingsChkBox.IsChecked = false;
					SiteFootingsChkBox.IsChecked = false;
					Site3DChkBox.IsChecked = false;
					ElevationsSwitch.IsChecked = false;
					FrontChkBox.IsChecked = false;
					BackChkBox.IsChecked = false;
					LeftChkBox.IsChecked = false;
					RightChkBox.IsChecked = false;
					QuadChkBox.IsChecked = false;
					PosterSwitch.IsChecked = false;
					GraphicsDataStack.Visibility = Visibility.Collapsed;
					DeliveryTab.Visibility = Visibility.Collapsed;
					InstallationTab.Visibility = Visibility.Collapsed;
					NoKCDStack.Visibility = Visibility.Collapsed;

					// StructureNumCb is reset to its first item, matching the default that
					// ClearDesignServices gives it.
					StructureNumCb.SelectedIndex = 0;

					// Unlike the other modes, this one always collapses the attachments tab, even
					// in preview with files attached.
					AttachmentsTab.Visibility = Visibility.Collapsed;

					GraphicsDescStack.Visibility = Visibility.Collapsed;
					ProposalDescStack.Visibility = Visibility.Collapsed;
					AuditRelockDescStack.Visibility = Visibility.Visible;
					AuditRelockInst.Visibility = Visibility.Visible;
					Title = "Design Services: Audit/Re-Lock";
					_ActiveTitle = "Audit/Re-Lock";

					break;
				case "Poster":
				case "Graphics":
					ProposalMessageStack.Visibility = Visibility.Collapsed;

					// The graphics notice appears only while _ShowGraphicsMsg is set; the proposal
					// notice is always hidden in this mode.
					if (_ShowGraphicsMsg)
						GraphicsMessageStack.Visibility = Visibility.Visible;
					else
						GraphicsMessageStack.Visibility = Visibility.Collapsed;

					ProposalReqTypeStack.Visibility = Visibility.Collapsed;
					GeneralNotesStack.Visibility = Visibility.Visible;
					// The poster switch is forced on for both the "Poster" and "Graphics" modes.
					PosterSwitch.IsChecked = true;
					GraphicsDataStack.Visibility = Visibility.Visible;
					ADACompStack.Visibility = Visibility.Collapsed;
					ACADSwitchStack.Visibility = Visibility.Collapsed;
					ValueEngineeringStack.Visibility = Visibility.Collapsed;
					SQFTStack.Visibility = Visibility.Collapsed;
					PGAdvStack.Visibility = Visibility.Collapsed;
					ACADSwitchStack.Visibility = Visibility.Collapsed;

					// In preview the tab appears only when files exist; otherwise its visibility
					// is left as it was.
					if (_PreviewMode && AttachedFiles.Count > 0)
						AttachmentsTab.Visibility = Visibility.Visible;

					NoKCDStack.Visibility = Visibility.Collapsed;

					ProposalDescStack.Visibility = Visibility.Collapsed;
					AuditRelockDescStack.Visibility = Visibility.Collapsed;
					GraphicsDescStack.Visibility = Visibility.Visible;
					ProposalOptionsStack.Visibility = Visibility.Collapsed;
					TextingSwitch.IsChecked = true;
					StructureFootingsChkBox.IsChecked = false;
					SiteFootingsChkBox.IsChecked = false;
					Site3DChkBox.IsChecked = false;
					ElevationsSwitch.IsChecked = false;
					FrontChkBox.IsChecked = false;
					BackChkBox.IsChecked = false;
					LeftChkBox.IsChecked = false;
					RightChkBox.IsChecked = false;
					QuadChkBox.IsChecked = false;
					AuditRelockInst.Visibility = Visibility.Collapsed;
					Title = "Design Services > Graphics Request";
					_ActiveTitle = "Graphics Request";
					break;
			}
		}

		/// <summary>
		/// Refills a combo box. "InstallType" gets three fixed entries without a query; any other
		/// name is loaded through GetAllListTypesFromDatabase. Only entries with Active equal to 1
		/// become items.
		/// </summary>
		private void GetComboBoxItemsFromDatabase(string tablename, System.Windows.Controls.ComboBox cb)
		{
			// Keeps the name the caller asked for, because tablename may be rewritten to
			// "SurfacingDepth" below and the filters further down must still tell the two requests
			// apart.
			string requestedtable = tablename;
			cb.Items.Clear();

			if (tablename == "InstallType")
			{
				cb.Items.Add(new ComboBoxItem() { Content = "In-Ground Installation" });
				cb.Items.Add(new ComboBoxItem() { Content = "Surface-Mount Installation" });
				cb.Items.Add(new ComboBoxItem() { Content = "In-Ground & Surface-Mount" });
			}
			else
			{
				if (tablename == "SurfacingDepthLF")
				{
					// "SurfacingDepthLF" has no table of its own. It reads the SurfacingDepth
					// rows, and the filters below keep the other half of them.
					tablename = "SurfacingDepth";
				}
				List<ListType> ltlist = Utilities.GALMELIN_Quavivan.GetAllListTypesFromDatabase(tablename);

				// Retries once with a delay if the query returns null. If it is still null, the
				// combo box is left empty.
				if (ltlist == null)
				{
					Utilities.Utilities.ThreadDelay();
					ltlist = Utilities.GALMELIN_Quavivan.GetAllListTypesFromDatabase(tablename);
				}
				if (ltlist == null)
					return;

				foreach (ListType lt in ltlist)
				{
					// "Not Specified" entries are offered only to Quavivan-class users.
					if ((lt.Type == "Not Specified") && (_MainWindow.UserInformation.UserClass != "Quavivan"))
						continue;

					// The two depth lists split one table. "SurfacingDepth" drops any entry whose
					// text contains "COMPRESSED" in any case, and "SurfacingDepthLF" keeps only
					// those entries.
					if ((requestedtable == "SurfacingDepth") && (lt.Type.ToUpper().Contains("COMPRESSED")))
					{
						continue;
					}

					if ((requestedtable == "SurfacingDepthLF") && (!lt.Type.ToUpper().Contains("COMPRESSED")))
					{
						continue;
					}

					if (lt.Active == 1)
						{
						// For text containing a pipe, only the second segment is shown, trimmed.
						// "A | B" shows "B", and "X|Y|Z" shows "Y".
						string value = lt.Type.Contains("|") ? lt.Type.Split('|')[1].Trim() : lt.Type;
						ComboBoxItem cbi = new ComboBoxItem() { Content = value };
                        cb.Items.Add(cbi);
					}
				}
			}
		}

		/// <summary>
		/// Async void, so failures surface only as message boxes. Nothing reaches the caller. The
		/// form's KCD state changes only when the copied file is non-empty and ReadKCDFile returns
		/// true.
		/// </summary>
		private async void AddKCD(object sender)
		{
			MessageBox.Show($"Please be sure to Add KCD files from your local computer.\nAttempting to Add a KCD file from a protected source \nsuch as a server or online storage location, may result\nin Submit Errors.", "File Warning", MessageBoxButton.OK);

			string filter = string.Empty;
			// The .kcd filter is applied only when the sender is a Button tagged "KCD"; any other
			// sender opens an unfiltered dialog.
			if (sender != null && sender is Button btn)
			{
				Button attachmentBtn = sender as Button;
				if (attachmentBtn.Tag != null && attachmentBtn.Tag.ToString() == "KCD")
				{
					filter = "Quavivan KCD File|*.kcd";
				}
			}

			var getKCD = new OpenFileDialog() { Multiselect = false };
			if (filter != string.Empty)
				getKCD.Filter = filter;
			getKCD.ShowDialog();

			// A cancelled dialog leaves FileName empty, so the method ends with no warning beyond
			// the initial notice.
			if (getKCD.FileName != null && getKCD.FileName != string.Empty)
			{
				FileInfo fi = new FileInfo(getKCD.FileName);
				List<string> ExecutableFileTypes = new List<string> { ".EXE", ".COM", ".BAT", ".XLM", ".8CK", ".RUN", ".FRS", ".APP" };
				string file_ext = fi.Extension.ToUpper();
				MemoryStream ms = null;
				// Files with an extension in the block list are never read. ms then stays null,
				// and the next check ends the method silently.
				if (!ExecutableFileTypes.Contains(file_ext))
				{
					try
					{
						ms = new MemoryStream(File.ReadAllBytes(getKCD.FileName));
					}
					catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
					{
						MessageBox.Show(ex.Message, "Add KCD Failed", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
				}

				// The name test is case-insensitive and matches ".KCD" anywhere in the file name,
				// not only at the end.
				if (ms != null && fi.Name.ToUpper().Contains(".KCD"))
				{
					// The copy is named KCD_ plus a seven-digit random number, such as
					// KCD_4821937.kcd, in the PROPOSALS folder under PDU.Instance.KCD_WORK_Path.
					string randNum = GetRandomNumber(1000000, 9999999).ToString();

					string targetfilename = $"KCD_" + randNum + ".kcd";
					string targetfile = $"{PDU.Instance.KCD_WORK_Path}\\PROPOSALS\\" + targetfilename;

					// Write the memory stream to a file
					try
					{
						await SaveMemoryStreamToFileAsync(ms, targetfile);
					}
					catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
					{
						MessageBox.Show(ex.Message, "Add KCD Failed", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}

					// The write can finish without throwing yet leave no usable file, so the copy
					// is checked for existence and a non-zero length before it is parsed.
					if (File.Exists(targetfile) && new FileInfo(targetfile).Length > 0)
					{
						// The copy, not the user's original path, is parsed. On success the
						// stream, the generated name and the work-folder path are stored as the
						// current KCD.
						var success = ReadKCDFile(targetfile, false);
						if (success)
						{
							_KCDCount++;
							_KCD_MemoryStream = ms;
							_KCD_Filename = targetfilename;
							_KCD_FullPath = targetfile;
							AdjustMinHeightForKCD();
							ToggleSaveDesignTabsBtn(true);
						}
						else
						{
							MessageBox.Show("Unable to read the selected KCD file.", "Add KCD Failed", MessageBoxButton.OK, MessageBoxImage.Error);
						}
					}
					else MessageBox.Show("Unable to read the selected KCD because security on your computer has prevented access to the file.", "Add KCD Failed", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}


		private void AddDesignTabBtn_Click(object sender, RoutedEventArgs e)
		{
			AddKCD(sender);
		}

		/// <summary>
		/// Copies the whole stream, from its start, to filePath, creating missing directories and
		/// overwriting any existing file. It throws ArgumentNullException for a null stream and
		/// ArgumentException for a blank path. Access and I/O errors are rethrown with a plain
		/// message wrapping the original exception.
		/// </summary>
		public static void SaveMemoryStreamToFile(MemoryStream ms, string filePath)
		{
			if (ms == null) throw new ArgumentNullException(nameof(ms), "MemoryStream cannot be null.");
			if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentException("File path cannot be null or empty.", nameof(filePath));

			try
			{
				// Reset the stream position to the beginning
				ms.Seek(0, SeekOrigin.Begin);

				// Ensure the directory exists
				string directory = Path.GetDirectoryName(filePath);
				if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
					Directory.CreateDirectory(directory);

				// Write the memory stream to a file
				using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
				{
					ms.CopyTo(fileStream);
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new UnauthorizedAccessException("You do not have permission to write to this file path.", ex);
			}
			catch (IOException ex)
			{
				throw new IOException("An error occurred while writing to the file.", ex);
			}
		}

		/// <summary>
		/// Behaves the same as SaveMemoryStreamToFile but copies asynchronously. The target is
		/// opened with FileShare.None and asynchronous I/O, so other handles cannot open it during
		/// the write. AddKCD awaits this method and catches the wrapped IOException and
		/// UnauthorizedAccessException.
		/// </summary>
		public static async Task SaveMemoryStreamToFileAsync(MemoryStream ms, string filePath)
		{
			if (ms == null) throw new ArgumentNullException(nameof(ms), "MemoryStream cannot be null.");
			if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentException("File path cannot be null or empty.", nameof(filePath));

			try
			{
				// Reset the stream position to the beginning
				ms.Seek(0, SeekOrigin.Begin);

				// Ensure the directory exists
				string directory = Path.GetDirectoryName(filePath);
				if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}

				// Write the memory stream to a file asynchronously
				using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, useAsync: true))
				{
					await ms.CopyToAsync(fileStream);
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new UnauthorizedAccessException("You do not have permission to write to this file path.", ex);
			}
			catch (IOException ex)
			{
				throw new IOException("An error occurred while writing to the file.", ex);
			}
		}

		/// <summary>
		/// Sums the amounts shown in the design tab panels. It expects each Border to hold a
		/// StackPanel of two children, whose second child is a panel with a StackPanel at index 7.
		/// That panel holds a label and a TextBox with currency text. Borders that do not match are
		/// skipped.
		/// </summary>
		private double CalcOrderAmountTb()
		{
			string strAmount = string.Empty;

			double amount = 0;

			foreach (var obj in DesignTabImagesWp.Children)
			{
				if (obj is Border)
				{
					try
					{
						Border border = (obj as Border);
						StackPanel stackPanel = border.Child as StackPanel;
						if (stackPanel.Children.Count == 2)
						{
							if (stackPanel.Children[1] is StackPanel)
							{
								StackPanel itemStack = stackPanel.Children[1] as StackPanel;

								// Quantity is fixed at 1, so each panel adds its parsed amount
								// once.
								double quantity = 1;

								if (itemStack.Children[7] is StackPanel)
								{
									StackPanel amountSP = itemStack.Children[7] as StackPanel;
									if (amountSP.Children.Count == 2)
									{
										if (amountSP.Children[1] is TextBox)
										{
											double lineAmount;
											string s = (amountSP.Children[1] as TextBox).Text.Trim();

											lineAmount = Numbers.GetDoubleFromCurrency(s);

											// Zero amounts are skipped; adding them would leave
											// the total unchanged anyway.
											if (lineAmount != 0)
												amount += (lineAmount * quantity);
										}
									}
								}
							}
						}
					}
					catch 
					{
						Console.WriteLine("Error Calculating Order Amount");
					}
				}
			}
			return amount;
		}

		private void UpdateTotalAttachmentSizeTb(double TotalAttachmentSize)
		{
			TotalAttachmentSizeTb.Text = Utilities.Utilities.GetFileSizeTextFromLength(TotalAttachmentSize);
		}

		/// <summary>
		/// Lets the user pick one file. Files not in the extension block list are read into
		/// AttachedByteArrays under a new GUID. A list row is added only if the running total plus
		/// this file stays within 20,000,000 bytes and the full path is not already in
		/// AttachedFiles.
		/// </summary>
		private void AddAttachmentBtn_Click(object sender, RoutedEventArgs e)
		{
			AttachmentData attachmentData = null;
			var getFile = new OpenFileDialog() { Multiselect = false };
			getFile.ShowDialog();
			if (getFile.FileName != null && getFile.FileName != string.Empty)
			{
				FileInfo fiCheck = new FileInfo(getFile.FileName);
				FileInfo fi = new FileInfo(getFile.FileName);
				List<string> ExecutableFileTypes = new List<string> { ".EXE", ".COM", ".BAT", ".XLM", ".8CK", ".RUN", ".FRS", ".APP" };
				string file_ext = fi.Extension.ToUpper();
				if (!ExecutableFileTypes.Contains(file_ext))
				{
					MemoryStream ms = new MemoryStream(File.ReadAllBytes(getFile.FileName));

					attachmentData = new AttachmentData()
					{
						Filename = fi.Name,
						FullPath = fi.FullName,
						FileSize = fi.Length,
						ByteArray = ms.ToArray(),
						ATTID = Guid.NewGuid().ToString()
					};

					AttachedByteArrays.Add(attachmentData.ATTID, attachmentData);
				}

				// The limit is decimal: 20 * 1e+6 is 20,000,000 bytes. With 19,500,000 bytes
				// attached, a 600,000-byte file gives 20,100,000 and is refused.
				if (_TotalAttachmentSize + fi.Length <= (20 * 1e+6))    // 20MB
				{
					// Check for File Already in List:
					if (!AttachedFiles.ContainsKey(fi.FullName))
					{
						FileAttachmentInfoExt fae = new FileAttachmentInfoExt()
						{
							Filename = fi.Name,
							DirectoryName = fi.DirectoryName,
							FullPath = $"{fi.DirectoryName}\\{fi.Name}",
							FileSize = fi.Length.ToString(),
							VisibleTo = "All",
							ATTID = attachmentData != null ? attachmentData.ATTID : string.Empty
						};

						CreateAttachmentLineItem(fae);
					}
					else MessageBox.Show($"Cannot add the file {fi.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(fi.Length)}) because\nit is already in the attachment list.", "Attachment File Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					MessageBox.Show($"Cannot add the file {fi.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(fiCheck.Length)}) because\ndoing so will exceed the 20MB file limit", "File Limit Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
		}

		/// <summary>
		/// Builds one row for AttachmentListView holding the name, the size and a save button, plus
		/// a delete button outside preview mode. The row is registered in AttachedFiles by full
		/// path, and its size is added to _TotalAttachmentSize, the value AddAttachmentBtn_Click
		/// checks against the limit.
		/// </summary>
		private void CreateAttachmentLineItem(FileAttachmentInfoExt fi)
		{
			// Attachments not visible to "All" are shown only to Quavivan-class users, in blue.
			// For anyone else no row is added and the total is unchanged.
			if (fi.VisibleTo != "All" && _MainWindow.UserInformation.UserClass != "Quavivan")
				return;

			ListViewItem ListViewItem = new ListViewItem();
			ListViewItem.HorizontalAlignment = HorizontalAlignment.Left;
			ListViewItem.VerticalContentAlignment = VerticalAlignment.Center;
			ListViewItem.Margin = new Thickness(5, 0, 0, 0);

			// Add to the Dictionary
			if (!AttachedFiles.ContainsKey(fi.FullPath))
				AttachedFiles.Add(fi.FullPath, fi);

			StackPanel fileNameSp = new StackPanel()
			{
				Orientation = Orientation.Horizontal,
				Background = Brushes.Transparent,
				Height = 24
			};

			// Filename
			TextBox filenametb = new TextBox()
			{
				Text = $"{fi.Filename}",
				Width = 250,
				FontWeight = FontWeights.Normal,
				FontSize = 11,
				HorizontalContentAlignment = HorizontalAlignment.Left,
				VerticalContentAlignment = VerticalAlignment.Center,
				BorderThickness = new Thickness(0),
				Background = Brushes.Transparent,
				Foreground = fi.VisibleTo == "All" ? Brushes.Black : Brushes.Blue,
				IsHitTestVisible = false
			};
			fileNameSp.Children.Add(filenametb);

			// File Size
			_TotalAttachmentSize += Convert.ToDouble(fi.FileSize);
			TextBox filesizetb = new TextBox()
			{
				Text = $"({Utilities.Utilities.GetFileSizeTextFromLength(Convert.ToDouble(fi.FileSize))})",
				Width = 75,
				FontWeight = FontWeights.Normal,
				FontSize = 11,
				HorizontalContentAlignment = HorizontalAlignment.Left,
				VerticalContentAlignment = VerticalAlignment.Center,
				BorderThickness = new Thickness(0),
				Background = Brushes.Transparent,
				Foreground = fi.VisibleTo == "All" ? Brushes.Black : Brushes.Blue,
				IsHitTestVisible = false
			};

			fileNameSp.Children.Add(filesizetb);

			// Save Button
			Button SaveBtn = new Button()
			{
				Content = "\xE105",
				IsEnabled = true,
				FontFamily = new FontFamily("Segoe MDL2 Assets"),
				FontWeight = FontWeights.Normal,
				Background = Brushes.Transparent,
				Foreground = fi.VisibleTo == "All" ? Brushes.Black : Brushes.Blue,
				BorderThickness = new Thickness(0),
				Margin = new Thickness(5, 0, 5, 0),
				HorizontalContentAlignment = HorizontalAlignment.Center,
				VerticalContentAlignment = VerticalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
				Width = 20,
				Height = 22,
				Tag = new List<object>() { fi, ListViewItem }
			};
			SaveBtn.Click += SaveAttachmentBtn_Click;

			fileNameSp.Children.Add(SaveBtn);

			// Preview mode gets no delete button, so attachments can be saved but not removed
			// there.
			if(!_PreviewMode)
			{
				// Delete Button
				Button DeleteBtn = new Button()
				{
					Content = "\xE106",
					IsEnabled = true,
					FontFamily = new FontFamily("Segoe MDL2 Assets"),
					FontWeight = FontWeights.Normal,
					Background = Brushes.Transparent,
					Foreground = fi.VisibleTo == "All" ? Brushes.Black : Brushes.Blue,
					BorderThickness = new Thickness(0),
					Margin = new Thickness(5, 0, 5, 0),
					HorizontalContentAlignment = HorizontalAlignment.Center,
					VerticalContentAlignment = VerticalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
					Width = 20,
					Height = 22,
					Tag = new List<object>() { fi, ListViewItem }
				};
				DeleteBtn.Click += DeleteAttachmentBtn_Click;

				fileNameSp.Children.Add(DeleteBtn);
			}

			ListViewItem.Content = fileNameSp;
			// The row's own Tag holds the attachment info for code that walks
			// AttachmentListView.Items.
			ListViewItem.Tag = fi;
			AttachmentListView.Items.Add(ListViewItem);
			// The size label is refreshed last, after _TotalAttachmentSize already includes this
			// file.
			UpdateTotalAttachmentSizeTb(_TotalAttachmentSize);
		}
	}
}
