/*
 * Shows the recorded milestone dates of one purchase, read from the Purchases table by purchase
 * ID, each as month/day/year. The constructor that takes only a project name and ID hides the
 * update button. The one that takes a PurchasesExt and the main window shows it. Clicking it asks
 * for a new adjusted ship date, writes it to the Purchases table, opens an email composer for the
 * purchase contact and CC list, and then updates the purchase object and the text box. If loading
 * fails, the window closes itself as soon as it is loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PurchaseManager.UI.Helpers;
using PurchaseManager.DataStructures;
using System.Globalization;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Microsoft.Win32;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for TimeStampsWindow.xaml
    /// </summary>
    public partial class TimeStampsWindow : Window
    {
        private string _ProjectName = string.Empty;
        private string _PurchaseID = string.Empty;
        private string _NewAdjShipDate = string.Empty;

        /// <summary>
        /// Holds the last adjusted ship date entered through the prompt. It is set only in the
        /// button handler, so it stays empty until a date has been entered.
        /// </summary>
        public string NewAdjShipDate
        {
            get { return _NewAdjShipDate; }
            set
            {
                _NewAdjShipDate = value;
            }
        }

        /// <summary>
        /// Stays null when the name/ID constructor is used. The button handler dereferences both
        /// fields, and the button is hidden in that case, so the handler can only run from the
        /// second constructor.
        /// </summary>
        private PurchasesExt purchase = null;
        private MainWindow _MainWindow = null;

        public TimeStampsWindow(string ProjectName, string PurchaseID)
        {
            InitializeComponent();

            _PurchaseID = PurchaseID;
            _ProjectName = ProjectName;

            UpdateFields();
            // Hidden because this constructor sets no purchase or main window for the update
            // handler to use.
            UpdateAdjShipDateBtn.Visibility = Visibility.Hidden;
        }

        public TimeStampsWindow(PurchasesExt p, MainWindow mw)
        {
            InitializeComponent();

            purchase = p;
            _MainWindow = mw;

            // Reads straight from p, so p must not be null here.
            _PurchaseID = purchase.PurchaseID;
            _ProjectName = purchase.ProjectName;

            UpdateFields();
            UpdateAdjShipDateBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Fetches the purchase's time stamps once and fills one text box per date. Any date that
        /// is blank or equal to the sentinel leaves its box untouched.
        /// </summary>
        private void UpdateFields()
        {
            try
            {
                // With an empty ID nothing is queried, and every box keeps its XAML content.
                if (_PurchaseID != string.Empty)
                {
                    PurchasesTimeStamps pts = GALMELIN_Operations.GetPurchaseTimeStamps("Purchases", _PurchaseID);
                    // Sentinel text that marks a date as not set. It is compared as a string, so
                    // only this exact text form counts as empty.
                    string emptyDate = "1/1/1900 12:00:00 AM";

                    ProjectNameTb.Text = _ProjectName;
                    PurchaseIDTb.Text = _PurchaseID;

                    // Month and day are not zero-padded, so month 3 and day 7 display as "3/7/"
                    // followed by the four-digit year. The time of day is dropped.
                    if (pts.Date != emptyDate && pts.Date != String.Empty)
                    {
                        // Parsed with en-US culture, so stored text is read month-first whatever
                        // the machine's culture is.
                        DateTime time = DateTime.Parse(pts.Date, CultureInfo.GetCultureInfo("en-us"));
                        DateTb.Text = String.Format("{0}/{1}/{2}",time.Month, time.Day, time.Year);
                    }

                    if (pts.SubmitDate != emptyDate && pts.SubmitDate != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.SubmitDate, CultureInfo.GetCultureInfo("en-us"));
                        SubmitDateTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.EstShipDate != emptyDate && pts.EstShipDate != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.EstShipDate, CultureInfo.GetCultureInfo("en-us"));
                        EstShipDateTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.HoldToDate != emptyDate && pts.HoldToDate != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.HoldToDate, CultureInfo.GetCultureInfo("en-us"));
                        HoldToDateTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.AdjShipDate != emptyDate && pts.AdjShipDate != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.AdjShipDate, CultureInfo.GetCultureInfo("en-us"));
                        AdjShipDateTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.AcceptTimestamp != emptyDate && pts.AcceptTimestamp != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.AcceptTimestamp, CultureInfo.GetCultureInfo("en-us"));
                        AcceptTimestampTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.DesignReviewStart != emptyDate && pts.DesignReviewStart != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.DesignReviewStart, CultureInfo.GetCultureInfo("en-us"));
                        DesignReviewStartTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.DesignReviewFinish != emptyDate && pts.DesignReviewFinish != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.DesignReviewFinish, CultureInfo.GetCultureInfo("en-us"));
                        DesignReviewFinishTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.OrderReviewStart != emptyDate && pts.OrderReviewStart != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.OrderReviewStart, CultureInfo.GetCultureInfo("en-us"));
                        OrderReviewStartTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.OrderReviewFinish != emptyDate && pts.OrderReviewFinish != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.OrderReviewFinish, CultureInfo.GetCultureInfo("en-us"));
                        OrderReviewFinishTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.ReleaseDateTime != emptyDate && pts.ReleaseDateTime != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.ReleaseDateTime, CultureInfo.GetCultureInfo("en-us"));
                        ReleaseDateTimeTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.OnDockDateTime != emptyDate && pts.OnDockDateTime != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.OnDockDateTime, CultureInfo.GetCultureInfo("en-us"));
                        OnDockDateTimeTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }

                    if (pts.ShipDateTime != emptyDate && pts.ShipDateTime != String.Empty)
                    {
                        DateTime time = DateTime.Parse(pts.ShipDateTime, CultureInfo.GetCultureInfo("en-us"));
                        ShipDateTimeTb.Text = String.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                    }
                }
            }
            catch
            { 
                // Closing is deferred to the Loaded event, so the window closes right after it is
                // first shown.
                Loaded += (s, e) => Close();
            }
        }

        /// <summary>
        /// Runs only for windows built with a purchase. The database, the purchase object and the
        /// text box change only after a non-empty date is entered.
        /// </summary>
        private void UpdateAdjShipDateBtn_Click(object sender, RoutedEventArgs e)
        {
            // The first field shows the current displayed date read-only. The second is the
            // editable field whose value is read back after the dialog closes.
            List<FieldType> Fields = new List<FieldType> { new FieldType { Name = "PreviousAdjShipDate", Description = "Previous Adj. Ship Date", FieldWidth = 80, ReadOnly = true, Value = AdjShipDateTb.Text, Password = false },
                                                           new FieldType { Name = "NewAdjShipDate", Description = "New Adj. Ship Date", FieldWidth = 80, ReadOnly = false, Value = string.Empty, Password = false } };

            UserPromptWindow upw = new UserPromptWindow("Enter New Adj. Ship Date", Fields, false, true);
            upw.ShowDialog();
            // An empty entry, as when nothing was typed, skips the update, the email and all state
            // changes.
            if (upw.Fields["NewAdjShipDate"].Value != string.Empty)
            {
                NewAdjShipDate = upw.Fields["NewAdjShipDate"].Value;

                // The new text is written as entered, with no parsing, to the row whose PurchaseID
                // matches the displayed ID.
                GALMELIN_Operations.UpdateTableField("Purchases", "AdjShipDate", NewAdjShipDate, "PurchaseID", PurchaseIDTb.Text);
                // The purchase handed to the composer carries the previously displayed date. The
                // new date goes in as the composer's last argument.
                purchase.AdjShipDate = AdjShipDateTb.Text;


                // The email is addressed to the purchase contact alone, and CC entries are added
                // below.
                EmailData ed = new EmailData()
                {
                    ToList = new List<(string DisplayName, string Email)> { (purchase.ContactName, purchase.ContactEmail) },
                    Subject = "Adj. Ship Date Updated"
                };

                // CC entries with an empty display name or an empty address are skipped.
                if (purchase.CCList.Count > 0)
                {
                    foreach ((string DisplayName, string Email) in purchase.CCList)
                    {
                        if (DisplayName != string.Empty && Email != string.Empty)
                        {
                            ed.CCList.Add((DisplayName, Email));
                        }
                    }
                }

                // Shown modally, so the lines below run only after the composer closes.
                EmailComposer ec = new EmailComposer(_MainWindow, purchase, ed, false, string.Empty, false, string.Empty, NewAdjShipDate);
                ec.ShowDialog();

                // The purchase object and the box now take the raw entered text, so it may differ
                // from the month/day/year format that UpdateFields produces.
                purchase.AdjShipDate = NewAdjShipDate;

                AdjShipDateTb.Text = NewAdjShipDate;
            }
        }
    }
}
