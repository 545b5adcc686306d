/*
 * Searches the contacts held by a ManageDistributorData window and lists each match as a row of
 * read-only text boxes in SearchResultsStack. A search runs on the search button or the Return key
 * in FilterTb. It walks every company's contact list in DistributorContacts and keeps a contact
 * when its first or last name contains the trimmed filter text. Each row's details button opens a
 * modal ContactDetailsWindow. When that window closes, the contacts are reloaded into the owner
 * window and the result list is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for ContactSearchWindow.xaml
    /// </summary>
    public partial class ContactSearchWindow : Window
    {
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Supplies everything the search reads: the DistributorContacts dictionary, the
        /// DistributorCompanies lookup used for row colours and the details dialog, and the column
        /// widths that line the result rows up with the owner's columns.
        /// </summary>
        private ManageDistributorData _ContactManagementWindow;

        /// <summary>
        /// Used only to pass on to ContactDetailsWindow.
        /// </summary>
        private MainWindow _MainWindow;
        public ContactSearchWindow(MainWindow mw, ManageDistributorData cmw)
        {
            InitializeComponent();
            _MainWindow = mw;
            _ContactManagementWindow = cmw;
        }

        /// <summary>
        /// The Return-key handler is attached here rather than in the constructor, so it is added
        /// once the window content has been rendered.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            FilterTb.KeyDown += SearchTb_KeyDown;
        }

        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search();
            }
        }

        /// <summary>
        /// An empty filter does nothing and leaves the previous results visible. A filter of only
        /// spaces gets past the check, trims to an empty string, and matches every contact, because
        /// Contains("") is true. The match is an ordinal, case-sensitive substring test, so "ann"
        /// matches "Joanne" but not "Ann".
        /// </summary>
        private void Search()
        {
            if (this.FilterTb.Text != String.Empty)
            {
                // Earlier rows are removed before matching, so a search that finds nothing leaves
                // the panel empty.
                this.SearchResultsStack.Children.Clear();

                List<DataStructures.DistributorContactExt> results = new List<DataStructures.DistributorContactExt>();

                // Each value in DistributorContacts is one company's list of contacts. Results
                // keep the dictionary's enumeration order followed by list order, and that order
                // sets the row numbers.
                foreach (KeyValuePair<string, List<DataStructures.DistributorContactExt>> kvp in this._ContactManagementWindow.DistributorContacts)
                {
                    foreach (DataStructures.DistributorContactExt dc in kvp.Value)
                    {
                        if (dc.Contact_First_Name.Contains(this.FilterTb.Text.Trim()) || dc.Contact_Last_Name.Contains(this.FilterTb.Text.Trim()))
                        {
                            results.Add(dc);
                        }
                    }
                }

                if (results.Count > 0)
                {
                    // Rows are numbered from 1. With three matches, CreateContactLineItem receives
                    // counts 1, 2 and 3 in result order.
                    int i = 1;
                    foreach (DataStructures.DistributorContactExt result in results)
                    {
                        this.CreateContactLineItem(result, i);
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one horizontal row for a contact and appends it to SearchResultsStack. All cells
        /// except the company cell take their width from the matching column of the owner window,
        /// so the rows align with that window's layout. The company cell has a fixed width of 297.
        /// </summary>
        private void CreateContactLineItem(DataStructures.DistributorContactExt contact, int count)
        {
            Brush fontColor = Brushes.Black;

            // Text turns red only when the contact's company is found and its Active value is "0".
            // A company name missing from DistributorCompanies leaves the text black.
            if (_ContactManagementWindow.DistributorCompanies.ContainsKey(contact.Company_Name))
            {
                if (_ContactManagementWindow.DistributorCompanies[contact.Company_Name].Active == "0")
                {
                    fontColor = Brushes.Red;
                }
            }

            System.Windows.VerticalAlignment verticalAlign = System.Windows.VerticalAlignment.Center;

            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3) };

            Brush backColor = Brushes.White;

            // An inactive contact, with Active equal to "0", gets a different background brush.
            // This is separate from the red text, so a row can show either marking, both or
            // neither.
            if (contact.Active == "0")
            {
                backColor = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            }

            TextBox numTb = new TextBox() { Text = count.ToString(), BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 0, 0), IsReadOnly = true, FontWeight = FontWeights.Normal, FontFamily = new FontFamily("Courier New"), FontSize = 12, Background = backColor, Foreground = fontColor, VerticalContentAlignment = verticalAlign, Width = this._ContactManagementWindow.NumberColumn.Width };
            sp.Children.Add(numTb);

            TextBox idTb = new TextBox() { Text = contact.ID, BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 0, 0), IsReadOnly = true, FontWeight = FontWeights.Normal, FontFamily = new FontFamily("Courier New"), FontSize = 12, Background = backColor, Foreground = fontColor, VerticalContentAlignment = verticalAlign, Width = this._ContactManagementWindow.IDColumn.Width };
            sp.Children.Add(idTb);
           
            
            TextBox firstNameTb = new TextBox() { BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 0, 0), IsReadOnly = true, FontWeight = FontWeights.Normal, FontFamily = new FontFamily("Courier New"), FontSize = 12, Background = backColor, Foreground = fontColor, Text = contact.Contact_First_Name, VerticalContentAlignment = verticalAlign, Width = this._ContactManagementWindow.FirstNameColumn.Width };
            sp.Children.Add(firstNameTb);

            TextBox lastNameTb = new TextBox() { BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 0, 0), IsReadOnly = true, FontWeight = FontWeights.Normal, FontFamily = new FontFamily("Courier New"), FontSize = 12, Background = backColor, Foreground = fontColor, Text = contact.Contact_Last_Name, VerticalContentAlignment = verticalAlign, Width = this._ContactManagementWindow.LastNameColumn.Width };
            sp.Children.Add(lastNameTb);

            TextBox emailTb = new TextBox() { BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 0, 0), IsReadOnly = true, FontWeight = FontWeights.Normal, FontFamily = new FontFamily("Courier New"), FontSize = 12, Background = backColor, Foreground = fontColor, Text = contact.Contact_Email, VerticalContentAlignment = verticalAlign, Width = this._ContactManagementWindow.EmailColumn.Width };
            sp.Children.Add(emailTb);

            TextBox phoneTb = new TextBox() { BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 0, 0), IsReadOnly = true, FontWeight = FontWeights.Normal, FontFamily = new FontFamily("Courier New"), FontSize = 12, Background = backColor, Foreground = fontColor, Text = contact.Contact_Phone, VerticalContentAlignment = verticalAlign, Width = this._ContactManagementWindow.PhoneColumn.Width };
            sp.Children.Add(phoneTb);

            TextBox companyTb = new TextBox(){  Text = contact.Company_Name, BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 0, 0), IsReadOnly = true, FontWeight = FontWeights.Normal, FontFamily = new FontFamily("Courier New"), FontSize = 12, Background = backColor, Foreground = fontColor, VerticalContentAlignment = verticalAlign, Width = 297};
            sp.Children.Add(companyTb);

            // The button's Tag holds the contact itself. DetailsBtn_Click uses it to find the
            // contact and its company.
            Button detailsBtn = new Button() { Content = "\uE2AF", IsEnabled = true, FontFamily = new FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Normal, Background = Brushes.WhiteSmoke, BorderThickness = new Thickness(0), Margin = new Thickness(5, 0, 0, 0), HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center, Width = 20, Height = 22, Tag = contact };
            detailsBtn.Click += new RoutedEventHandler(this.DetailsBtn_Click);
            detailsBtn.FontWeight = FontWeights.Bold;
            detailsBtn.Foreground = GraphicsHelper.Converter.GetBrushFromHexString("#FF0080C0");
            sp.Children.Add(detailsBtn);

            
            this.SearchResultsStack.Children.Add(sp);
        }


        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the details dialog only when the button's Tag is a DistributorContactExt whose
        /// company name is a key in DistributorCompanies. If either check fails, the click does
        /// nothing.
        /// </summary>
        private void DetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;

                if (btn.Tag != null && btn.Tag is DataStructures.DistributorContactExt)
                {
                    DataStructures.DistributorContactExt contact = btn.Tag as DataStructures.DistributorContactExt;

                    if (this._ContactManagementWindow.DistributorCompanies.ContainsKey(contact.Company_Name))
                    {
                        DataStructures.DistributorCompanyExt company = this._ContactManagementWindow.DistributorCompanies[contact.Company_Name];

                        ContactDetailsWindow cdw = new ContactDetailsWindow(this._MainWindow, company, contact, contact);
                        // ShowDialog blocks until the details window closes, so the reload below
                        // sees any changes made there.
                        cdw.ShowDialog();

                        // The current dictionary is saved before it is overwritten, because a null
                        // reload is replaced by this value further down.
                        var previousContacts = this._ContactManagementWindow.DistributorContacts;
                        this._ContactManagementWindow.DistributorContacts = Utilities.GALMELIN_Quavivan.GetDistributorContacts(DataStructures.PDU.Instance.DistributorContactsTable, true);

                        // A null result is retried once after a delay. If it is still null, the
                        // previous list is kept so the window stays responsive.
                        if (this._ContactManagementWindow.DistributorContacts == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            this._ContactManagementWindow.DistributorContacts = Utilities.GALMELIN_Quavivan.GetDistributorContacts(DataStructures.PDU.Instance.DistributorContactsTable, true);
                        }

                        if (this._ContactManagementWindow.DistributorContacts == null)
                        {
                            this._ContactManagementWindow.DistributorContacts = previousContacts;
                        }

                        // The shown rows were built from the contact objects that existed before
                        // the reload. The list is cleared and stays empty until the next search.
                        this.SearchResultsStack.Children.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same search as pressing Return in FilterTb.
        /// </summary>
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Search();
        }
    }
}
