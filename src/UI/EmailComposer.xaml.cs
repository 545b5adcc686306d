/*
 * A WPF window that pre-fills an outgoing email from caller data. Each constructor labels the TLS
 * button from mw.NS.TLS, shows the attachment panel only to the user whose name matches
 * PDU.Instance.DevUser, collapses the SMTP row, and passes the EmailData to Initialize_Recipients.
 * The two richer constructors then build a subject and a body. One is for a contact-deletion
 * request, which calls Send at once when autoSend is true. The other is for a purchase error
 * report.
 */
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static PurchaseManager.DataStructures.PDU;

namespace PurchaseManager.UI
	{
	/// <summary>
	/// Interaction logic for EmailComposer.xaml
	/// </summary>
	public partial class EmailComposer : Window
		{
		#region Data Structures
		private MainWindow	_MainWindow  = null;
		private bool		_SendEnabled = true;
		private bool		_ShowCC       = false;
		private bool		_ShowBCC      = false;
		/// <summary>
		/// Set to true by both data-filling constructors before any Send call, so the flag is
		/// already in place when sending starts.
		/// </summary>
		bool				closeAfterSend = false;

		List<string> ToList  = new List<string>();
		List<string> CCList  = new List<string>();
		List<string> BCCList = new List<string>();


		/// <summary>
		/// Static, so every EmailComposer instance reads and replaces the same dictionary.
		/// </summary>
		private static Dictionary<string, PurchasesDeliveryExt>     _DeliveryDictionary;
		public static Dictionary<string, PurchasesDeliveryExt>    DeliveryDictionary	{ get { return _DeliveryDictionary; } set { _DeliveryDictionary = value; } }

		private EmailData			_EmailData = null;
		private string	_SelectedCompany          = string.Empty;

		/// <summary>
		/// Running attachment size, kept beside the dictionary of attachments keyed by string.
		/// </summary>
		private double _TotalAttachmentSize = 0;
		private Dictionary<string, AttachmentData> _AttachedFilesDictionary     = new Dictionary<string, AttachmentData>();

		/// <summary>
		/// string.Format with no arguments returns this text unchanged.
		/// </summary>
		private string _DoNotReply = string.Format("*** PLEASE DO NOT REPLY TO THIS EMAIL. THIS MAILBOX IS UN-MONITORED ***");
		#endregion

		

		/// <summary>
		/// Only sets up the window and attachment visibility, leaving subject, body and recipients
		/// empty.
		/// </summary>
		public EmailComposer(MainWindow mw)
			{
			InitializeComponent();

			_MainWindow = mw;
			UseTLSBtn.Content = mw.NS.TLS ? "TLS On" : "TLS Off";

			if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
				{
				AttachmentStack.Visibility = Visibility.Visible;
				}
			else
				{
				AttachmentStack.Visibility = Visibility.Collapsed;
				}

			}

		public EmailComposer(MainWindow mw, string title, EmailData emaildata, string contactName)
			{
			InitializeComponent();

			_MainWindow = mw;
			UseTLSBtn.Content = mw.NS.TLS ? "TLS On" : "TLS Off";

			if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
				{
				AttachmentStack.Visibility = Visibility.Visible;
				}
			else
				{
				AttachmentStack.Visibility = Visibility.Collapsed;
				}

			bool autoSend = false;


			// Auto-send applies to every user class except "QUAVIVAN", compared case-insensitively
			// through ToUpper; only those users see the contact-deletion request before it goes
			// out.
			if(_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
				{
				autoSend = true;
				}

			_EmailData = emaildata;

			// A zero-height row hides the SMTP controls for this pre-filled composer.
			SMTPRow.Height = new GridLength(0.0);

			// Forces a layout pass now, so the collapsed row takes effect before the text boxes
			// are filled.
			this.UpdateLayout();

			string message  = string.Empty;

			List<(string, string)> _ToList = emaildata.ToList;

			Initialize_Recipients(emaildata);

			Title = title;

			// For example, title "Delete Contact" and contact "X" give the subject "Delete Contact
			// [X]".
			SubjectTb.Text = $"{Title} [{contactName}]";

			message += $"\n";

			// The leading newline added above puts a blank line before this sentence in the body.
			message += $"The user {emaildata.RequestingUsername}, from the company {emaildata.RequestingCompanyName} has requested that the following contact be deleted:\n{contactName}";

			MessageTb.Text = message;

			if (MessageTb.Text == string.Empty) MessageTb.Text = emaildata.Message;


			closeAfterSend = true;

			if(autoSend)
				Send();

			}

		public EmailComposer(MainWindow mw, List<string> errorlist, PurchasesExt purchase, EmailData emaildata)
			{
			InitializeComponent();

			_MainWindow = mw;
			UseTLSBtn.Content = mw.NS.TLS ? "TLS On" : "TLS Off";

			if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
				{
				AttachmentStack.Visibility = Visibility.Visible;
				}
			else
				{
				AttachmentStack.Visibility = Visibility.Collapsed;
				}

			bool autoSend = false;

			_EmailData = emaildata;

			SMTPRow.Height = new GridLength(0.0);

			this.UpdateLayout();

			string message  = string.Empty;

			List<(string, string)> _ToList = emaildata.ToList;

			Initialize_Recipients(emaildata);

			// This stays the title for any EmailData.Subject other than the dashboard-error text,
			// which is matched exactly.
			Title = "Purchase Submit Error"; // Default title

			if (_EmailData.Subject == "Purchase Manager Dashboard Error")
				{
				Title = "Purchase Manager Dashboard Error";
				}

			// Uses " - [project]" after the title, unlike the bracket-only form in the deletion
			// request.
			SubjectTb.Text = $"{Title} - [{purchase.ProjectName}]";

			// Join all the strings in errorlist as new lines in message
			foreach (string error in errorlist)
				{
				// Each error takes one line, in list order; an empty list leaves only the summary
				// block below.
				message += $"{error}\n";
				}

			message += $"\n- - - - - - - - - - - - - - - - - - - - - - - - - - -\n";
			message += $"Purchase ID: {purchase.PurchaseID}\n";
			message += $"Distributor: {purchase.CompanyName}\n";
			message += $"Project Name: {purchase.ProjectName}\n";
			message += $"PO#: {purchase.ProjectPONum}\n";
			message += $"Project #: {purchase.ProjectNumber}\n";
			// The promotion line is added only when the box is checked and a selection was made.
			if (purchase.PromoBoxChecked &&  purchase.PromoBoxSelection != string.Empty)
				message += $"Promotion: {purchase.PromoBoxSelection}\n";

			message += $"- - - - - - - - - - - - - - - - - - - - - - - - - - -\n";

			// Notes are followed by a blank line; the line is left out when the notes are empty.
			if(purchase.CustomerNotes != string.Empty)
				message += $"Notes: {purchase.CustomerNotes}\n\n";

			MessageTb.Text = message;

			if (MessageTb.Text == string.Empty) MessageTb.Text = emaildata.Message;

			closeAfterSend = true;

			if(autoSend)
				Send();
			}

		}
	}
