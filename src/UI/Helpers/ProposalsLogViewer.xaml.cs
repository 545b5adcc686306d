using System;
using System.Linq;

using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;


namespace PurchaseManager.UI.Helpers
{
    /// <summary>
    /// Interaction logic for ProposalsLogViewer.xaml
    /// </summary>
    public partial class ProposalsLogViewer : Window
    {

        public string ErrorMessage { get; set; }

        /// <summary>
        /// ProposalsLogViewer - opens the viewer and searches for the given proposal number, if any.
        /// </summary>
        public ProposalsLogViewer(string proposalNum)
        {
            InitializeComponent();
            // The viewer stays above other windows so it is not lost behind the main tool after
            // opening.
            this.Topmost = true;
            // An empty number skips the search, leaving an empty form; a null number is not equal
            // to the empty string and still searches.
            if (proposalNum != string.Empty)
            {
                this.SearchProposalNumTb.Text = proposalNum;
                // Searching in the constructor means the results are already in the stack when the
                // window is first shown.
                RequestSearch();
            }
        }

        /// <summary>
        /// SearchBtn_Click - Event triggered when the Search button on the form is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            RequestSearch();
        }

        /// <summary>
        /// ClearProposalNumBtn_Click = clears the search form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearProposalNumBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SearchProposalNumTb.Text = string.Empty;
            // Clearing the results together with the text keeps the shown log from belonging to a
            // number no longer in the box.
            this.ProposalLogStack.Children.Clear();
        }

        /// <summary>
        /// SearchProposalNumTb_KeyDown - Event triggered when the Search Textbox is active.
        /// Provides opportunity to trigger the search on 'Enter' when the cursor is in the text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchProposalNumTb_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return starts a search, so typing does not query the database on every key.
            if (e.Key == Key.Return)
            {
                RequestSearch();
            }
        }

        /// <summary>
        /// RequestSearch - calls the Proposals Log Reading Method to get any proposals log entries
        /// that match the search textbox text.
        /// </summary>
        private void RequestSearch()
        {
            // Do the Log look-up in a separate mehtod
            PopulateProposalsLogScroller(this.SearchProposalNumTb.Text);
        }

        /// <summary>
        /// PopulateProposalsLogScroller - looks up the Proposals Log entry and the Proposals entry
        /// for the given proposal number and displays them in the log stack.
        /// </summary>
        /// <param name="ProposalNum">the proposal number associated with the log entry</param>
        private void PopulateProposalsLogScroller(string ProposalNum)
        {
            // Remove all WPF children first
            this.ProposalLogStack.Children.Clear();

            // Get the Proposals Log entry or entries that match the proposal number
            ProposalsLogType ProposalLogData = GALMELIN_Operations.GetProposalLogEntry("Proposals.Log", ProposalNum);
            // A null result is treated as a connection failure; the error is only stored in
            // ErrorMessage and nothing is shown, leaving the stack empty.
            if (ProposalLogData == null)
            {
                ErrorMessage = "GetProposalLogEntry Error. Unable to connect to the Quavivan database server.";
                return;
            }

            // Get the matching Proposals entry or entries that match the proposal number
            DesignServicesData ProposalData = GALMELIN_Operations.GetProposalByProposalNum("Proposals", ProposalNum);
            // Both lookups must succeed before anything is displayed, so a failure here also
            // leaves the stack cleared.
            if (ProposalData == null)
            {
                ErrorMessage = "GetProposalByProposalNum Error. Unable to connect to the Quavivan database server.";
                return;
            }

            // Compose the Proposals Log entry header based on the Proposals entry that matches
            // Initialize the strings that will hold the header fields
            string prefix = string.Empty;
            // Every field starts empty so that, when no proposal matches, the header test below
            // fails and no header is shown.
            string projectName = string.Empty;
            string userName = string.Empty;
            string compName = string.Empty;
            string compAbbrev = string.Empty;
            string attFileCount = string.Empty;
            string kcdFileCount = string.Empty;
            string originalKCDFilename = string.Empty;
            
            // If the DesignService data structure returned has real data
            if (ProposalData.ProposalNum != string.Empty)
            {
                prefix = ProposalData.DesignService;
                userName = ProposalData.UserName;
                projectName = ProposalData.ProjectName;
                compName = ProposalData.CompanyName;
                compAbbrev = ProposalData.CompanyAbbrev;
                attFileCount = ProposalData.AttachedFilesCount.ToString();
                kcdFileCount = ProposalData.KCDFilesCount.ToString();
                // The original file name is only reported when the submission log mentions an
                // /ORIGINAL/ path; for proposal 123 it reads "P123.kcd".
                originalKCDFilename = ((ProposalLogData.SubmitLog.Contains(@"/ORIGINAL/")) ? string.Format("P{0}.kcd", ProposalData.ProposalNum) : "[None]");
            }

            // Compose the Proposals Log entry header if a valid 'header' was found
            string proposalLogHeader =
                (compAbbrev != string.Empty) && (projectName != string.Empty) ?
                    string.Format("Username: {0}\nCompany Name: [{1}] {2}\n{3}: {4}\nProject Name: {5}\nAttached Files: {6}\nKCD Files: {7}\nOriginal KCD Filename: {8}\n\n",
                        userName, compAbbrev.ToUpper(), compName.ToUpper(), prefix, ProposalNum, projectName.ToUpper(), attFileCount, kcdFileCount, originalKCDFilename) : string.Empty;

            // Display the data structures returned from the searches of the Proposals.Log and Proposals tables
            if (ProposalLogData.ProposalNum != string.Empty)
            {
                // Test the Proposal Log Entry if it has errors in it.
                var ProposalEntry = new TextBox
                {
                    Text = proposalLogHeader + ProposalLogData.SubmitLog,
                    Padding = new Thickness(5),
                    Foreground = (ProposalLogData.SubmitLog.ToUpper().Contains(@"ERROR:")) ? Brushes.Salmon : Brushes.LightCyan,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    FontWeight = FontWeights.Normal,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    IsReadOnly = true
                };
                // populate the StackPanel
                this.ProposalLogStack.Children.Add(ProposalEntry);
            }
        }
    }
}
