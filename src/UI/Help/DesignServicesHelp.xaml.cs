/*
 * A help window that swaps the content of HelpContentStack according to which help button was
 * clicked. Some pages are read-only text boxes, and others are panels taken from separate help
 * windows. A speech synthesizer with Play, Pause and Stop buttons shares state through
 * _HelpSelection, _Voice and Paused. The constructor builds the What's New text and opens on the
 * interface page. The window cannot stay maximized, and the scroller's height follows the window's
 * height after the first render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Printing;
using System.Speech.Synthesis;
using MySql.Data.MySqlClient;
using PlayDesignerData;
using SQLTables;
using StringHelper;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Information;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DesignServicesHelp.xaml
	/// </summary>
	public partial class DesignServicesHelp : Window
	{
		#region PROPERTIES

		/// <summary>
		/// Text shown on the SUPPORT page.
		/// </summary>
		private string _ContactUs = String.Format("Sample Company\n" 
													+ "100 Example Street\n" 
													+ "Springfield, ST 00000\n" 
													+ "USA\n\n" 
													+ "Tel: (555) 010-0100\n" 
													+ "Toll - Free: (800) 555-0100\n" 
													+ "Fax: (555) 010-0101\n\n" 
													+ "Contact: info@company.example");

		private string _Funny1 = "Hello and thank you for calling The State Mental Hospital. " + Environment.NewLine
			+ "Please select from the following options menu. " + Environment.NewLine + Environment.NewLine
			+ "If you are obsessive-compulsive, press 1 repeatedly. " + Environment.NewLine
			+ "If you are co-dependent, please ask someone to press 2 for you. " + Environment.NewLine
			+ "If you have multiple personalities, press 3, 4, 5 and 6. " + Environment.NewLine
			+ "If you are paranoid, we know who you are and what you want, stay on the line so we can trace your call. " + Environment.NewLine
			+ "If you are delusional, press 7 and your call will be forwarded to the Mother Ship. " + Environment.NewLine
			+ "If you are schizophrenic, listen carefully and a little voice will tell you which number to press. " + Environment.NewLine
			+ "If you are manic-depressive, it doesn't matter which number you press, nothing will make you happy anyway. " + Environment.NewLine
			+ "If you are bipolar, please leave a message after the beep or before the beep or after the beep. " + Environment.NewLine
			+ "Please wait for the beep. " + Environment.NewLine
			+ "If you have short-term memory loss, call back later. " + Environment.NewLine
			+ "If you have low self-esteem, please hang up our operators are too busy to talk with you. ";

		/// <summary>
		/// Provides WhatsNewLog, whose entries are joined into _WhatsNew once, in the constructor.
		/// </summary>
		private DS_WhatsNew dswhatsnew = new PurchaseManager.UI.Information.DS_WhatsNew();
		private string _WhatsNew = String.Empty;
		/// <summary>
		/// Upper-cased name of the page being shown, starting as "INTERFACE". PlayBtn_Click reads
		/// it.
		/// </summary>
		private string _HelpSelection = String.Empty;
		private SpeechSynthesizer _Voice;
		/// <summary>
		/// True from a Pause click until the next Play or Stop, so that Play resumes speech instead
		/// of starting it.
		/// </summary>
		private bool Paused = false;

		private MainWindow _MainWindow;

		#endregion
		#region FUNCTIONS

		#region INIT / DIAGNOSTICS
		public DesignServicesHelp(MainWindow mw)
		{
			InitializeComponent();

			_MainWindow = mw;

			GetWhatsNew();

			// The panel is moved rather than copied: a WPF element can have only one logical
			// parent, so it is removed from the other window's grid before it is added here.
			DS_InterfaceHelp ihelp = new DS_InterfaceHelp(_MainWindow);
			StackPanel hc = ihelp.InterfaceHelpStack;
			hc.Margin = new Thickness(10);
			ihelp.MainGrid.Children.Remove(hc);

			HelpContentStack.Children.Add(hc);

			_HelpSelection = "INTERFACE";

			// Created last. StopVoice replaces this instance every time it runs.
			_Voice = new SpeechSynthesizer();
		}
		#region FILLERS
		private void GetWhatsNew()
		{
			_WhatsNew = String.Empty;

			// Entries are joined with no separator, so any line breaks must already be inside the
			// entries.
			foreach (string s in dswhatsnew.WhatsNewLog)
			{
				_WhatsNew += s;
			}
		}
		#endregion PAGE SUPPORT
		#endregion INIT / DIAGNOSTICS
		#region HELP
		private void SetPauseButtonToGray(double opacity, bool hitTestVisible, bool stop)
		{
			// When stop is true, StopVoice runs first. StopVoice calls back here with stop set to
			// false, so the two methods do not call each other endlessly.
			if (stop)
				StopVoice();

			PauseBtn.Background = Brushes.LightGray;
			PauseBtn.Opacity = opacity;
			PauseBtn.IsHitTestVisible = hitTestVisible;
		}
		private void PlayBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// While paused, Play clears the flag, resets the pause button's color and resumes.
				// Otherwise it dispatches on _HelpSelection.
				if (Paused)
				{
					Paused = false;
					PauseBtn.Background = Brushes.LightGray;
					_Voice.Resume();
				}
				else
				{
					if (sender is Button)
					{
						if (_HelpSelection != string.Empty)
						{
							switch (_HelpSelection)
							{
							}
						}
					}
				}
			}
			catch { }
		}
		/// <summary>
		/// A disposed synthesizer cannot be reused, so a new one is created after pending speech is
		/// cancelled. The pause button is then dimmed to 0.4 opacity and made unclickable.
		/// </summary>
		private void StopVoice()
		{
			try
			{
				_Voice.SpeakAsyncCancelAll();
				_Voice.Dispose();
				_Voice = new SpeechSynthesizer();
				Paused = false;
				SetPauseButtonToGray(.4, false, false);
			}
			catch { }
		}
		private void StopBtn_Click(object sender, RoutedEventArgs e)
		{
			StopVoice();
		}
		private void PauseBtn_Click(object sender, RoutedEventArgs e)
		{
			_Voice.Pause();
			Paused = true;
			// The orange background marks the paused state until Play or Stop resets it to light
			// gray.
			PauseBtn.Background = Brushes.Orange;
		}
		/// <summary>
		/// Pages are chosen by the clicked button's Name. Names in helpList load a panel from their
		/// own help window. Any other name gets a read-only text box.
		/// </summary>
		private void Help_Click(object sender, RoutedEventArgs e)
		{
			if (sender is Button)
			{
				Button b = sender as Button;

				HelpContentStack.Children.Clear();

				List<string> helpList = new List<string> { "Interface", 
															"ProjectInformation", 
															"DistributorInformation", 
															"DeliveryInformation", 
															"InstallationInformation", 
															"FileAttachments" };

				// This check is case-sensitive, but the names handled afterwards are compared in
				// upper case.
				if (!helpList.Contains(b.Name.ToString()))
				{
					TextBox tb = new TextBox
					{
						Name = "HelpContent",
						Width = 1425,
						Margin = new Thickness(3),
						Padding = new Thickness(3),
						HorizontalAlignment = HorizontalAlignment.Left,
						VerticalContentAlignment = VerticalAlignment.Top,
						BorderThickness = new Thickness(0),
						FontSize = 12,
						TextWrapping = TextWrapping.WrapWithOverflow,
						IsReadOnly = true
					};

					// Only text-box pages update _HelpSelection and enable Play. Only WHATSNEW and
					// SUPPORT put text in the box, so other names show an empty box. ATTACHMENTS
					// gets no box at all.
					_HelpSelection = b.Name.ToString().ToUpper();
					PlayBtn.Opacity = 1;
					PlayBtn.IsHitTestVisible = true;

					switch (b.Name.ToString().ToUpper())
					{
						case "WHATSNEW":
							tb.Text = _WhatsNew;
							break;
						case "SUPPORT":
							tb.Text = _ContactUs;
							break;
					}

					if (b.Name.ToString().ToUpper() != "ATTACHMENTS")
						HelpContentStack.Children.Add(tb);
				}
				else
				{
					// Each case creates that page's help window, detaches its InterfaceHelpStack
					// from its MainGrid, sets a margin of 10 and adds the panel here. These cases
					// leave _HelpSelection unchanged.
					switch (b.Name.ToString())
					{
						case "Interface":
							DS_InterfaceHelp ihelp = new DS_InterfaceHelp(_MainWindow);
							StackPanel hc1 = ihelp.InterfaceHelpStack;
							hc1.Margin = new Thickness(10);
							ihelp.MainGrid.Children.Remove(hc1);

							HelpContentStack.Children.Add(hc1);
							break;
						case "ProjectInformation":
							DS_ProjectInformationHelp prihelp = new DS_ProjectInformationHelp();
							StackPanel hc2 = prihelp.InterfaceHelpStack;
							hc2.Margin = new Thickness(10);
							prihelp.MainGrid.Children.Remove(hc2);

							HelpContentStack.Children.Add(hc2);
							break;
						case "DistributorInformation":
							DS_DistributorInfoHelp distribhelp = new DS_DistributorInfoHelp();
							StackPanel hc3 = distribhelp.InterfaceHelpStack;
							hc3.Margin = new Thickness(10);
							distribhelp.MainGrid.Children.Remove(hc3);

							HelpContentStack.Children.Add(hc3);
							break;
						case "DeliveryInformation":
							DS_DeliveryInfoHelp deliveryhelp = new DS_DeliveryInfoHelp();
							StackPanel hc4 = deliveryhelp.InterfaceHelpStack;
							hc4.Margin = new Thickness(10);
							deliveryhelp.MainGrid.Children.Remove(hc4);

							HelpContentStack.Children.Add(hc4);
							break;
						case "InstallationInformation":
							DS_InstallationInfoHelp instlhelp = new DS_InstallationInfoHelp();
							StackPanel hc5 = instlhelp.InterfaceHelpStack;
							hc5.Margin = new Thickness(10);
							instlhelp.MainGrid.Children.Remove(hc5);

							HelpContentStack.Children.Add(hc5);
							break;
						case "FileAttachments":
							DS_FileAttachmentsHelp attachhelp = new DS_FileAttachmentsHelp();
							StackPanel hc6 = attachhelp.InterfaceHelpStack;
							hc6.Margin = new Thickness(10);
							attachhelp.MainGrid.Children.Remove(hc6);

							HelpContentStack.Children.Add(hc6);
							break;
					}
				}
			}
		}
		private void ProposalReqTutorial_Click(object sender, RoutedEventArgs e)
		{

		}
		#endregion HELP EVENTS
		#region WINDOW EVENTS
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// For example, an ActualHeight of 700.4 rounds to 700, which gives the scroller a
			// height of 620 and leaves 80 pixels for the rest of the window.
			double nh = Math.Round(this.ActualHeight, 0);

			DSHelpScroller.Height = nh - 80;
		}
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// The handler is attached only after the first render, so size changes during the
			// initial layout do not resize the scroller.
			SizeChanged += Window_SizeChanged;
		}

		#region WINDOW MODE BUTTONS
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancels speech so it does not continue after the window has closed.
			StopVoice();
		}
		private void Window_StateChanged(object sender, EventArgs e)
		{
			// Maximizing is reverted to Normal as soon as the state changes.
			if (this.WindowState == WindowState.Maximized)
				this.WindowState = WindowState.Normal;
		}
		#endregion WINDOW MODE BUTTONS
		#endregion WINDOW EVENTS
		#endregion FUNCTIONS
	}
}
