/*
 * Validates the design-services request window and, when it passes, turns the window's controls
 * into a DesignServicesData object. ValidateForm gathers empty required text boxes and unselected
 * required combo boxes into two lists. Which fields are required depends on PosterSwitch, the
 * DesignServicesCb index and the manual-entry structure tabs. On failure it paints red borders,
 * jumps to the relevant tab and shows a message box listing every failure.
 * GetDesignServicesDataFromForm runs ValidateForm first and builds the data object only when it
 * returns true. The object holds the flat form fields, the structures found in the image panel and
 * the manual-entry structures, each in a dictionary keyed by a structure name.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Collections.Generic;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using PurchaseManager.UI.Helpers;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Diagnostics.PerformanceData;
using System.Xaml;
using System.Timers;
using System.Runtime.ConstrainedExecution;
using Renci.SshNet.Sftp;

namespace PurchaseManager.UI.Forms
{
	/// <summary>
	/// Interaction logic for DesignServicesForm2.xaml
	/// </summary>
	public partial class DesignServicesForm2 : Window
	{
		/// <summary>
		/// Returns true only when both failure lists are empty, CheckAttachments reported success,
		/// the poster image rule holds and the audit rule holds. SpeechEnabled only controls the
		/// spoken result; highlighting, tab switching and the dialog happen on failure either way.
		/// </summary>
		private bool ValidateForm(bool SpeechEnabled)
		{
			// Each flag marks one section of the form; after the checks they decide which tab is
			// selected and which lines go into the error message.
			bool ProjectInfoFail = false, DistributorInfoFail = false, DeliveryInfoFail = false, InstallationInfoFail = false, GraphicsCbFail = false, NoImages = false, AuditFail = false;
			// -----------------------------------
			bool FileStatus = CheckAttachments(true);
			// CheckAttachments runs before ClearValidation, so its result is captured first and
			// the cleanup that follows does not affect FileStatus.
			ClearValidation();

			// -----------------------------------
			List<TextBox> TextBoxesThatFailedValidation = new List<TextBox>();
			// The lists keep the order in which failures are found, and the error dialog prints
			// control names in that same order.
			List<ComboBox> ComboBoxesThatFailedValidation = new List<ComboBox>();

			// The _Req lists are rebuilt on every call, so their contents always match the current
			// switch and combo states.
			_ReqProjectTextBoxes = new List<TextBox>() { ProjectNameTb, RetailBudgetTb };
			foreach (TextBox Tb in _ReqProjectTextBoxes)
			{
				// Only a truly empty string fails; a box holding just spaces passes this check.
				if (Tb.Text == string.Empty)
				{
					TextBoxesThatFailedValidation.Add(Tb);
					ProjectInfoFail = true;
				}
			}
			_ReqProjectComboBoxes = new List<ComboBox>() { ProjectTypeCb, RequestTypeCb };
			// With the poster switch on, the request type stops being required, while the graphics
			// combos below become required instead.
			if(PosterSwitch.IsChecked == true)
				_ReqProjectComboBoxes.Remove(RequestTypeCb);
			foreach (ComboBox Cbo in _ReqProjectComboBoxes)
			{
				if (Cbo.SelectedIndex == -1)
				{
					ComboBoxesThatFailedValidation.Add(Cbo);
					ProjectInfoFail = true;
				}
			}
			_ReqGraphicsComboBoxes = new List<ComboBox>() { GraphicsTypeCb, GraphicsFormatCb, PerimeterCb};
			if (PosterSwitch.IsChecked == true)
			{
				foreach (ComboBox Cbo in _ReqGraphicsComboBoxes)
				{
					if (Cbo.SelectedIndex == -1)
					{
						ComboBoxesThatFailedValidation.Add(Cbo);
						GraphicsCbFail = true;
					}
				}
				// NoImages is set here only for poster requests; the later audit check sets it
				// again on its own condition.
				if (DesignTabImagesWp.Children.Count == 0)
					NoImages = true;
			}
			

			// Validate the textboxes in the Distributor TabItem of the Order Tab
			_ReqDistributorTextBoxes = new List<TextBox>() { SalesResponsibleFirstNameTb, SalesResponsibleLastNameTb, EmailTb };
			foreach (TextBox Tb in _ReqDistributorTextBoxes)
			{
				if (Tb.Text == string.Empty)
				{
					TextBoxesThatFailedValidation.Add(Tb);
					DistributorInfoFail = true;
				}
			}
			// With DesignServicesCb at index 2, the delivery and installation fields are never
			// checked, so those flags stay false.
			if (DesignServicesCb.SelectedIndex != 2) // Expert Review
			{
				_ReqDeliveryTextBoxes = new List<TextBox>() { DeliveryCityTb, DeliveryZipTb, };
				foreach (TextBox Tb in _ReqDeliveryTextBoxes)
				{
					if (Tb.Text == string.Empty)
					{
						TextBoxesThatFailedValidation.Add(Tb);
						DeliveryInfoFail = true;
					}
				}
			}
			// Validate the textboxes in the Installation TabItem of the Order Tab
			if (DesignServicesCb.SelectedIndex != 2) // Expert Review
			{
				_ReqInstallTextBoxes = new List<TextBox>() { InstallCityTb, InstallZipTb };
				foreach (TextBox Tb in _ReqInstallTextBoxes)
				{
					if (Tb.Text == string.Empty)
					{
						TextBoxesThatFailedValidation.Add(Tb);
						InstallationInfoFail = true;
					}
				}
			}
			// Only failures on the extra structure tabs set this flag; Structure 1 failures fail
			// validation through the lists but do not steer the tab or scroll position.
			bool ManualStructuresFail = false;
			// When the structure count combo shows "0", no structure fields are checked at all.
			if (StructureNumCb.SelectionBoxItem.ToString() != "0")
			{
				foreach (var item in ManualEntryStructureTabControl.Items)
				{
					// A TabItem with no Tag is read through the fixed S1 controls on the form, not
					// through a StructureStackData.
					if (item is TabItem && (item as TabItem).Tag == null) // Structure 1 is the Primary TabControl
					{

						if (S1SystemTypeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(S1SystemTypeCb);
						}
						string SystemType = Utilities.Utilities.GetComboBoxCurrentSelection(S1SystemTypeCb);
						// A "Revolution" system type does not need a post material; any other
						// selection, or none, requires it.
						if (SystemType != "Revolution" && S1PostMaterialCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(S1PostMaterialCb);
						}
						if (S1AgeRangeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(S1AgeRangeCb);
						}
						if (ColorSchemeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(ColorSchemeCb);
						}

						if (S1InstallTypeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(S1InstallTypeCb);
						}

						if (S1UZ_WidthTb.Text == string.Empty)
						{
							// Storing the use-zone border in Tag lets the failure pass paint that
							// border red as well as the text box's own parent border.
							S1UZ_WidthTb.Tag = S1UZBorder;
							TextBoxesThatFailedValidation.Add(S1UZ_WidthTb);
						}
						if (S1UZ_LengthTb.Text == string.Empty)
						{
							S1UZ_LengthTb.Tag = S1UZBorder;
							TextBoxesThatFailedValidation.Add(S1UZ_LengthTb);
						}

						if (S1SurfacingTypeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(S1SurfacingTypeCb);
						}

						// The depth can only be filled in if the surfacing type is not none
						if (S1SurfacingDepthCb.Visibility == Visibility.Visible && S1SurfacingDepthCb.SelectedIndex == -1)
						{
							// For Structure 1 the depth is required only while its combo is
							// visible; the extra structures instead test that a surfacing type is
							// selected and is not "None".
							ComboBoxesThatFailedValidation.Add(S1SurfacingDepthCb);
						}

						if (S1StructureBudgetTb.Text == string.Empty)
						{
							TextBoxesThatFailedValidation.Add(S1StructureBudgetTb);
						}
					}
					else if (item is TabItem && (item as TabItem).Tag != null && (item as TabItem).Tag is StructureStackData)
					{

						// Tabs whose Tag is anything other than StructureStackData fall through
						// both branches and are not validated.
						TabItem TI = item as TabItem;
						StructureStackData SSD = TI.Tag as StructureStackData;

						if (SSD.SystemTypeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(SSD.SystemTypeCb);
							ManualStructuresFail = true;
						}
						string SystemType = Utilities.Utilities.GetComboBoxCurrentSelection(SSD.SystemTypeCb);
						if (SystemType != "Revolution" && SSD.PostMaterialCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(SSD.PostMaterialCb);
							ManualStructuresFail = true;
						}
						if (SSD.AgeRangeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(SSD.AgeRangeCb);
							ManualStructuresFail = true;
						}
						if (SSD.ColorSchemeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(SSD.ColorSchemeCb);
							ManualStructuresFail = true;
						}
						if (SSD.InstallTypeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(SSD.InstallTypeCb);
							ManualStructuresFail = true;
						}

						if (SSD.UZWidthTb.Text == string.Empty)
						{
							// As with Structure 1, the shared use-zone border is stored in Tag so
							// both width and length failures redden it.
							SSD.UZWidthTb.Tag = SSD.UseZoneBorder;
							TextBoxesThatFailedValidation.Add(SSD.UZWidthTb);
							ManualStructuresFail = true;
						}
						if (SSD.UZLengthTb.Text == string.Empty)
						{
							SSD.UZLengthTb.Tag = SSD.UseZoneBorder;
							TextBoxesThatFailedValidation.Add(SSD.UZLengthTb);
							ManualStructuresFail = true;
						}

						if (SSD.SurfacingTypeCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(SSD.SurfacingTypeCb);
							ManualStructuresFail = true;
						}

						// The depth can only be filled in if the surfacing type is not none
						if (SSD.SurfacingTypeCb.SelectedIndex != -1 && Utilities.Utilities.GetComboBoxCurrentSelection(SSD.SurfacingTypeCb) != "None" && SSD.SurfacingDepthCb.SelectedIndex == -1)
						{
							ComboBoxesThatFailedValidation.Add(SSD.SurfacingDepthCb);
							ManualStructuresFail = true;
						}

						if (SSD.BudgetTb.Text == string.Empty)
						{
							TextBoxesThatFailedValidation.Add(SSD.BudgetTb);
							ManualStructuresFail = true;
						}
					}
				}
			}

			// Despite its name, true means this rule passed. It becomes false only when the poster
			// switch is on, there are no images, DesignServicesCb is at index 1 and the graphics
			// type is not "Graphics Revision". Example: index 1, empty image panel and type "New
			// Graphics" gives false, so validation fails.
			bool FlythruVideoFail = true;
			// Check the flythru video
			if(PosterSwitch.IsChecked == true)
			{
				// A poster request that is not a graphics revision cannot be submitted without any KCD images
				if (NoImages && DesignServicesCb.SelectedIndex == 1 && GraphicsTypeCb.SelectionBoxItem.ToString() != "Graphics Revision")
					FlythruVideoFail = false;
			}
			// At index 2 an empty image panel always fails validation through AuditFail, whatever
			// the poster switch says.
			if (DesignServicesCb.SelectedIndex == 2 && DesignTabImagesWp.Children.Count == 0)
			{
				NoImages = true;
				AuditFail = true;
			}

			// -----------------------------------
			// If the list is empty, all are entered, return true
			if (TextBoxesThatFailedValidation.Count == 0 && ComboBoxesThatFailedValidation.Count == 0 && FileStatus == true && FlythruVideoFail == true && AuditFail == false)
			{
				// The number passed to Speech.Say is the same on success and failure.
				if (SpeechEnabled)
					Speech.Say("Validation Successful", 2);

				return true;
			}
			else
			{
				if (SpeechEnabled)
					Speech.Say("Validation Failed", 2);

				// Show the red error color on any textboxes that failed
				foreach (TextBox Tb in TextBoxesThatFailedValidation)
				{
					// Controls are expected to sit directly inside a Border; a control with any
					// other parent is listed but not coloured.
					if (Tb.Parent is Border)
						(Tb.Parent as Border).BorderBrush = Brushes.Red;
					// This picks up the use-zone borders stored in Tag during the structure
					// checks.
					if (Tb.Tag != null && Tb.Tag is Border)
					{
						(Tb.Tag as Border).BorderBrush = Brushes.Red;
					}
				}
				// Show the red error color on any comboboxes that failed
				foreach (ComboBox Cb in ComboBoxesThatFailedValidation)
				{
					if (Cb.Parent is Border)
						(Cb.Parent as Border).BorderBrush = Brushes.Red;
				}
				// The tab assignments run from the highest index down, so the last matching one
				// wins and the earliest failing section is shown. Example: failures in distributor
				// and delivery select tab 1.
				if (!FileStatus)
				{
					ProposalTabControl.SelectedIndex = 4; // Audit Tab
				}

				// The installation and delivery tabs are chosen only while visible, so a hidden
				// tab is never selected.
				if (InstallationInfoFail && InstallationTab.Visibility == Visibility.Visible)
				{
					ProposalTabControl.SelectedIndex = 3;
				}
				if (DeliveryInfoFail && DeliveryTab.Visibility == Visibility.Visible)
				{
					ProposalTabControl.SelectedIndex = 2;
				}
				if (DistributorInfoFail)
				{
					ProposalTabControl.SelectedIndex = 1;
				}
				// Within tab 0 the scroll calls also override each other: project failures scroll
				// to the top, which beats the structure middle, which beats the graphics bottom.
				if (ProjectInfoFail || GraphicsCbFail || ManualStructuresFail)
				{
					ProposalTabControl.SelectedIndex = 0;
					if(GraphicsCbFail)
						ProjectInfoScroller.ScrollToBottom();
					if (ManualStructuresFail)
					{
						// The middle offset is half the scroller's Height property, not half its
						// scrollable content.
						ProjectInfoScroller.ScrollToVerticalOffset(ProjectInfoScroller.Height / 2);
					}
					if (ProjectInfoFail)
						ProjectInfoScroller.ScrollToTop();
				}


				// Error message with information
				string ErrorMessage = string.Empty;

				// This text appears only at DesignServicesCb index 1, because the rule that sets
				// the flag false already requires that index.
				if (FlythruVideoFail == false && DesignServicesCb.SelectedIndex == 1)
				{
					ErrorMessage += string.Format("You cannot submit a poster request without a KCD.\nPlease click on the [Add KCD] button to add a KCD file.\n\n");
				}
				if (ProjectInfoFail)
					ErrorMessage += string.Format("Project Information Missing\n");
				else
					ErrorMessage += string.Format("Project Information Ok\n");
				// The structure line appears only at index 0, the graphics line only at index 1,
				// and the distributor, delivery and installation lines at every index except 2.
				if (ManualStructuresFail && DesignServicesCb.SelectedIndex == 0)
					ErrorMessage += string.Format("Manual Entry Structures Information Missing\n");
				else if(DesignServicesCb.SelectedIndex == 0)
					ErrorMessage += string.Format("Manual Entry Structures Information Ok\n");
				if (DistributorInfoFail && DesignServicesCb.SelectedIndex != 2)
					ErrorMessage += string.Format("Distributor Information Missing\n");
				else if(DesignServicesCb.SelectedIndex != 2)
					ErrorMessage += string.Format("Distributor Information Ok\n");
				if (DeliveryInfoFail && DesignServicesCb.SelectedIndex != 2)
					ErrorMessage += string.Format("Delivery Information Missing\n");
				else if (DesignServicesCb.SelectedIndex != 2)
					ErrorMessage += string.Format("Delivery Information Ok\n");
				if (InstallationInfoFail && DesignServicesCb.SelectedIndex != 2)
					ErrorMessage += string.Format("Installation Information Missing\n");
				else if (DesignServicesCb.SelectedIndex != 2)
					ErrorMessage += string.Format("Installation Information Ok\n");
				if (GraphicsCbFail && DesignServicesCb.SelectedIndex == 1)
					ErrorMessage += string.Format("Graphics Request Information Missing\n");
				else if(DesignServicesCb.SelectedIndex == 1)
					ErrorMessage += string.Format("Graphics Request Information Ok\n");
				if (!FileStatus)
					ErrorMessage += string.Format("File Attachment or KCD Error\n");
				else
					ErrorMessage += string.Format("File Attachments Ok\n");
				// Control Name values are listed, one per line, after the section summary so each
				// failing field can be identified.
				if (TextBoxesThatFailedValidation.Count > 0)
				{
					ErrorMessage += string.Format("\nTextBoxesThatFailedValidation [{0}]:\n", TextBoxesThatFailedValidation.Count);
					string TextBoxNames = string.Empty;
					foreach (TextBox Tb in TextBoxesThatFailedValidation)
					{
						TextBoxNames += string.Format("{0}\n", Tb.Name);
					}
					ErrorMessage += string.Format("{0}", TextBoxNames);
				}
				if (ComboBoxesThatFailedValidation.Count > 0)
				{
					ErrorMessage += string.Format("\nComboBoxesThatFailedValidation [{0}]:\n", ComboBoxesThatFailedValidation.Count);
					string ComboBoxNames = string.Empty;
					foreach (ComboBox Cb in ComboBoxesThatFailedValidation)
					{
						ComboBoxNames += string.Format("{0}\n", Cb.Name);
					}
					ErrorMessage += string.Format("{0}", ComboBoxNames);
				}
				if (AuditFail)
					ErrorMessage += string.Format("Audit Data Missing\n");
				// The dialog is modal, so the method returns false only after the user closes it.
				ScrollerMsgBox Box = new ScrollerMsgBox("Error Details", ErrorMessage, "Arial", Brushes.WhiteSmoke, 300, 200);
				Box.ShowDialog();

				return false;
			}
		}

		/// <summary>
		/// Returns null when validation fails; otherwise returns a populated object. Because it
		/// calls ValidateForm, a failure still highlights fields and opens the error dialog.
		/// </summary>
		private DesignServicesData GetDesignServicesDataFromForm()
		{
			// Stays null unless the validation branch completes and assigns the built object.
			DesignServicesData DSData = null;

			// Date and Time use the SQL Server clock with no zero padding. Example: 9:05:03 on 3
			// July gives "7/3/YYYY" and "9:5:3 (09:05:03…)", where the bracket holds TimeOfDay's
			// own text. A blank proposal number is replaced by a generated one from the
			// 10000000–99999999 range.
			if (ValidateForm(false))
			{
				// Get the DateTime.Now SQLServer version
				DateTime SQLServerTime = GALMELIN_Operations.GetSQLServerTime();
				// Initialize new instance of DesignServicesData and populate it
				DesignServicesData Data = new DesignServicesData()
				{
					Date = string.Format("{0}/{1}/{2}", SQLServerTime.Month, SQLServerTime.Day, SQLServerTime.Year),
					Time = string.Format("{0}:{1}:{2} ({3})", SQLServerTime.Hour, SQLServerTime.Minute, SQLServerTime.Second, SQLServerTime.TimeOfDay),
					ProposalNum = ProposalNumberTb.Text.Trim() != string.Empty ? ProposalNumberTb.Text.Trim() : string.Format("{0}", Utilities.Utilities.GenerateProposalNumber(10000000, 99999999)),
					DesignService = DesignServicesCb.SelectionBoxItem.ToString(),
					UserName = _MainWindow.UserInformation.User_Name,
					ProjectName = ProjectNameTb.Text,
					ProjectNumber = ProjectNumberTb.Text,
					ProjectStandard = ProjectStandardCb.SelectionBoxItem.ToString(),
					AgeRange = StringUtilities.ConvertFriendlyAgeRangeToText(ProjectAgeRangeCb.SelectionBoxItem.ToString()),
					UseZoneWidth = UZ_WidthTb.Text,
					UseZoneLength = UZ_LengthTb.Text,
					ProjectType = ProjectTypeCb.SelectionBoxItem.ToString(),
					Option = OptionCb.SelectionBoxItem.ToString(),
					Phase = PhaseCb.SelectionBoxItem.ToString(),
					BidSubmissionDate = BidSubmissionDateTb.Text,
					RequestType = RequestTypeCb.SelectedIndex != -1 ? RequestTypeCb.SelectionBoxItem.ToString() : string.Empty,
					PurchaseContract = PurchaseContractCb.SelectionBoxItem.ToString(),
					ExpectedRetailBudget = RetailBudgetTb.Text,
					ADACompliance = ADAChkBox.IsChecked == true ? true : false,
					ACAD2D = ACAD2DChkBox.IsChecked == true ? true : false,

					Graphics = PosterSwitch.IsChecked == true ? true : false,

					ChildCap = true,
					FallHeight = true,
					SQFT = SQFTChkBox.IsChecked == true? true : false,
					PlayAdv = PlayAdvChkBox.IsChecked == true ? true : false,
					ValueEng = ValueEngChkBox.IsChecked == true ? true : false,
					TextingOption = TextingSwitch.IsChecked == true ? "TopView" : "SitePlan",

					StructureFootings = StructureFootingsChkBox.IsChecked == true ? true : false,
					SiteFootings = SiteFootingsChkBox.IsChecked == true ? true : false,
					Site3D = Site3DChkBox.IsChecked == true ? true : false,
					FrontElevation = FrontChkBox.IsChecked == true ? true : false,
					BackElevation = BackChkBox.IsChecked == true ? true : false,
					LeftElevation = LeftChkBox.IsChecked == true ? true : false,
					RightElevation = RightChkBox.IsChecked == true ? true : false,
					QuadElevation = RightChkBox.IsChecked == true ? true : false,
					// Only relevant to playdesigner advantage
					ProposalOptions = string.Empty,
					FreestandingItems = FreestandingItemsTb.Text.Trim(),
					SwingItems = SwingItemsTb.Text.Trim(),
					OtherItems = OtherItemsTb.Text.Trim(),
					GraphicsType = GraphicsTypeCb.SelectionBoxItem.ToString(),
					PerimeterEquipment = PerimeterCb.SelectionBoxItem.ToString(),
					GraphicsFormat = GraphicsFormatCb.SelectionBoxItem.ToString(),
					FlyThru = FlyThruSwitch.IsChecked == true ? true : false,
					DigiDeck = DigiDeckSwitch.IsChecked == true ? true : false,
					GraphicsNotes = GraphicsNotesTb.Text,
					GeneralNotes = GeneralNotesTb.Text,
					CompanyName = CompanyNameTb.Text,
					CompanyAbbrev = CompanyAbbrevTb.Text.Trim(),
					RepFirstName = FirstNameTb.Text,
					RepLastName = LastNameTb.Text,
					RepPhone = PhoneTb.Text,
					RepFax = FaxTb.Text,
					RepEmail = EmailTb.Text,
					SalesResponsibleFirstName = SalesResponsibleFirstNameTb.Text,
					SalesResponsibleLastName = SalesResponsibleLastNameTb.Text,
					DeliveryLocationName = DeliveryLocationNameTb.Text,
					DeliveryStreetAddress = DeliveryAddressLine1Tb.Text,
					DeliveryStreetAddress2 = DeliveryAddressLine2Tb.Text,
					DeliveryCity = DeliveryCityTb.Text,
					DeliveryState = DeliveryStateTb.Text,
					DeliveryZip = DeliveryZipTb.Text,
					DeliveryCountry = DeliveryCountryTb.Text,
					DeliveryContact = string.Empty,
					DeliveryContactPhone = string.Empty,
					InstallLocationName = InstallLocationNameTb.Text,
					InstallStreetAddress = InstallAddressLine1Tb.Text,
					InstallStreetAddress2 = InstallAddressLine2Tb.Text,
					InstallCity = InstallCityTb.Text,
					InstallState = InstallStateTb.Text,
					InstallZip = InstallZipTb.Text,
					InstallCountry = InstallCountryTb.Text,
					AttachedFiles = _AttachedFiles,
					KCD = _KCDCount > 0 ? true : false,
				};
				// Default all elevations to false
				Data.FrontElevation = false;
				// These assignments replace the elevation values set in the initializer, including
				// QuadElevation, which the initializer read from RightChkBox. The checkboxes count
				// only while ElevationsSwitch is on.
				Data.BackElevation = false;
				Data.LeftElevation = false;
				Data.RightElevation = false;
				Data.QuadElevation = false;
				if (ElevationsSwitch.IsChecked == true)
				{
					Data.FrontElevation = FrontChkBox.IsChecked == true ? true : false;
					Data.BackElevation  = BackChkBox.IsChecked == true ? true : false;
					Data.LeftElevation  = LeftChkBox.IsChecked == true ? true : false;
					Data.RightElevation = RightChkBox.IsChecked == true ? true : false;
					Data.QuadElevation  = QuadChkBox.IsChecked == true ? true : false;
				}

				// Loop through the DesignTabImages and add any set DesignTabData (Ones with actual TabData)
				if (KCDContentControl.Visibility == Visibility.Visible)
				{
					// Initialize a counter to track the number of structures that were added to the list
					// This will be the key to the HashMap in the FlyThru SO Addendum
					int Counter = 1;
					// Tracks distinct PDVersion values so each version appears once in the joined
					// string.
					List<string> PDVersions = new List<string>();
					string PDVersionsString = string.Empty;
					// Only Border children with a child and a DesignTabData tag count, and Counter
					// advances only for those, so keys run "Structure 1", "Structure 2" and so on
					// without gaps.
					foreach (UIElement ui in DesignTabImagesWp.Children)
					{
						if (ui is Border && (ui as Border).Child != null && (ui as Border).Tag != null && (ui as Border).Tag is DesignTabData)
						{
							Border b = ui as Border;
							DesignTabData DTD = b.Tag as DesignTabData;
							if (!PDVersions.Contains(DTD.PDVersion))
							{
								PDVersions.Add(DTD.PDVersion);
								PDVersionsString += string.Format("{0}, ", DTD.PDVersion);
							}
							// The thumbnail bytes are decoded from the Image string, and an empty
							// array is used when Image is null or empty.
							DTD.ThumbnailByteArray = DTD.Image != null && DTD.Image != string.Empty ? Utilities.Utilities.DecodeToBytes(DTD.Image): new byte[] { };
							// TotalPrice accumulates every counted structure's Price onto the
							// value the new object started with.
							Data.TotalPrice += DTD.Price;
							Data.DesignTabDataList.Add(string.Format("Structure {0}", Counter), DTD);
							Counter++;
						}
					}
					// Removes the trailing separator left by the loop. Example: versions A, B, A
					// build "A, B, ", which becomes "A, B".
					if (PDVersionsString.Length >= 2 && PDVersionsString.Substring(PDVersionsString.Length - 2, 2) == ", ")
						PDVersionsString = PDVersionsString.Substring(0, PDVersionsString.Length - 2);
					Data.PDVersions = PDVersionsString;
				}
				// Loop through ManualStructures and Structure 1 and add any set DesignTabData (Ones with actual TabData)
				if (ManualEntryStructureTabControl.Visibility == Visibility.Visible)
				{
					// Create the structure 1 DesignTabData
					DesignTabData S0 = new DesignTabData()
					{
						KCDFilename = "None",
						StructureNumber = "Structure 1",
						StructureName = string.Empty,
						SystemType = StringUtilities.ConvertFriendlySystemTypeToText(S1SystemTypeCb.SelectionBoxItem.ToString()),
						InstallationType = StringUtilities.ConvertFriendlyInstallationTypeToEnum(S1InstallTypeCb.SelectionBoxItem.ToString()),
						PostMaterial = S1PostMaterialCb.SelectionBoxItem.ToString(),
						UseZoneWidth = S1UZ_WidthTb.Text,
						UseZoneLength = S1UZ_LengthTb.Text,
						AgeRange = StringUtilities.ConvertFriendlyAgeRangeToText(S1AgeRangeCb.SelectionBoxItem.ToString()),
						Budget = S1StructureBudgetTb.Text,
						SurfacingType = S1SurfacingTypeCb.SelectionBoxItem.ToString(),
						SurfacingDepth = S1SurfacingDepthCb.SelectionBoxItem.ToString(),
						ColorScheme = ColorSchemeCb.SelectionBoxItem.ToString(),
						Notes = NotesTb.Text,
						Image = string.Empty,
					};

					// Structure 1 is keyed by MultiTabTemplate's header. If that key is taken, a
					// "|" plus a random number from GetRandomNumber(10000, 99999) is appended, and
					// the loop retries until the key is unused.
					if (!Data.ManualStructuresList.ContainsKey(MultiTabTemplate.Header.ToString()))
						Data.ManualStructuresList.Add(MultiTabTemplate.Header.ToString(), S0);
					else
					{
						// Generate a random number for this file
						string RandomNumber = GetRandomNumber(10000, 99999).ToString();
						//Name of each file in "(Blockname)(UniqueRandomNumber)"
						string NewFileName = String.Format("{0}|{1}", MultiTabTemplate.Header.ToString(), RandomNumber);
						while (Data.ManualStructuresList.ContainsKey(NewFileName))
						{
							// Each retry pauses the calling thread for 30 ms before drawing a new
							// number, so repeated collisions stall the window.
							System.Threading.Thread.Sleep(30);
							RandomNumber = GetRandomNumber(10000, 99999).ToString();
							NewFileName = String.Format("{0}|{1}", MultiTabTemplate.Header.ToString(), RandomNumber);
						}
						Data.ManualStructuresList.Add(NewFileName, S0);
					}

					// Initialize a counter to track the number of structures that were added to the list
					// This will be the key to the HashMap in the FlyThru SO Addendum
					int Counter = 2;
					// Will contain the StructueStackData, the key will be the current value of the counter
					Dictionary<int, StructureStackData> ManualStructuresDictionary = new Dictionary<int, StructureStackData>();
					// Counter starts at 2 because Structure 1 was added above. It advances for
					// every tagged tab, even one whose Tag is not StructureStackData, so
					// dictionary keys can skip numbers.
					foreach (var item in ManualEntryStructureTabControl.Items)
					{
						// The Structure 1 tab is recognised by its header text, not by its null
						// Tag as in validation.
						if (item is TabItem && (item as TabItem).Header.ToString() == "Structure 1")
							continue; // Ignore Structure 1 TabItem, we already took care of it above

						if ((item as TabItem) != null && (item as TabItem).Tag != null)
						{
							TabItem TI = item as TabItem;
							if( TI.Tag is StructureStackData)
							{
								StructureStackData SSD = TI.Tag as StructureStackData;
								ManualStructuresDictionary.Add(Counter, SSD);
							}
							Counter++;
						}
					}
					// Fill the manual structures list
					if(ManualStructuresDictionary.Count > 0)
					{
						// Counter2 renumbers from 2 in enumeration order and ignores the
						// dictionary keys. Example: keys 2 and 4 become "Structure 2" and
						// "Structure 3".
						int Counter2 = 2;
						foreach (KeyValuePair<int, StructureStackData> KVP in ManualStructuresDictionary)
						{
							// Unlike Structure 1, each extra structure carries its thumbnail,
							// encoded back to a string from ThumbnailByteArray, or an empty string
							// when there are no bytes.
							DesignTabData NewDTD = new DesignTabData()
							{
								KCDFilename = "None",
								StructureNumber = string.Format("Structure {0}",Counter2),
								StructureName = string.Empty,
								SystemType = StringUtilities.ConvertFriendlySystemTypeToText(KVP.Value.SystemTypeCb.SelectionBoxItem.ToString()),
								InstallationType = StringUtilities.ConvertFriendlyInstallationTypeToEnum(KVP.Value.InstallTypeCb.SelectionBoxItem.ToString()),
								PostMaterial = KVP.Value.PostMaterialCb.SelectionBoxItem.ToString(),
								UseZoneWidth = KVP.Value.UZWidthTb.Text,
								UseZoneLength = KVP.Value.UZLengthTb.Text,
								AgeRange = StringUtilities.ConvertFriendlyAgeRangeToText(KVP.Value.AgeRangeCb.SelectionBoxItem.ToString()),
								Budget = KVP.Value.BudgetTb.Text,
								SurfacingType = KVP.Value.SurfacingTypeCb.SelectionBoxItem.ToString(),
								SurfacingDepth = KVP.Value.SurfacingDepthCb.SelectionBoxItem.ToString(),
								ColorScheme = KVP.Value.ColorSchemeCb.SelectionBoxItem.ToString(),
								Notes = KVP.Value.NotesTb.Text,
								Image = KVP.Value.ThumbnailByteArray != null? Utilities.Utilities.EncodeToString(KVP.Value.ThumbnailByteArray) : string.Empty,
							};

							string KeyString = string.Format("Structure {0}", Counter2);
							// A key already used, for example by Structure 1's header, gets the
							// same random "|" suffix treatment as Structure 1.
							if (!Data.ManualStructuresList.ContainsKey(KeyString))
								Data.ManualStructuresList.Add(KeyString, NewDTD);
							else
							{
								// Generate a random number for this file
								string RandomNumber = GetRandomNumber(10000, 99999).ToString();
								//Name of each file in "(Blockname)(UniqueRandomNumber)"
								string NewFileName = String.Format("{0}|{1}", KeyString, RandomNumber);
								while (Data.ManualStructuresList.ContainsKey(NewFileName))
								{
									System.Threading.Thread.Sleep(30);
									RandomNumber = GetRandomNumber(10000, 99999).ToString();
									NewFileName = String.Format("{0}|{1}", KeyString, RandomNumber);
								}
								Data.ManualStructuresList.Add(NewFileName, NewDTD);
							}
							Counter2++;
						}
					}
				}
				// Data is handed out only after both structure passes finish, so callers never see
				// a partly filled object.
				DSData = Data;
			}
			return DSData;
		}
	}
}
