/*
 * Looks up a proposal by number. The constructor fills the grid from the ProposalsExt entries;
 * Enter, the lookup button and a grid pick all pass a number to Lookup, which searches the table
 * chosen in TableCb and writes the outcome to StatusTb.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Help
{
    /// <summary>
    /// Looks a proposal up by its number and shows whether the chosen proposal table holds it,
    /// and for which project. The proposals of the extension table are listed to pick from.
    /// </summary>
    public partial class ProposalLookupWindow : Window
    {
        private MainWindow _MainWindow = null;

        public ProposalLookupWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            Dictionary<string, DesignServicesData> proposals = GALMELIN_Operations.GetAllProposalExt(PDU.Instance.ProposalDataSource["Proposals"]["ProposalsExt"]);
            // A null result leaves the grid empty rather than unbound. Rows are listed with the
            // highest ProposalNum first.
            ProposalsGrid.ItemsSource = proposals != null ? proposals.Values.OrderByDescending(p => p.ProposalNum).ToList() : new List<DesignServicesData>();
        }

        private string SourceTable
        {
            // With nothing picked in TableCb, the table defaults to "Proposals".
            get { return TableCb.SelectedItem is ComboBoxItem cbi ? cbi.Content.ToString() : "Proposals"; }
        }

        private void Lookup(string proposalNum)
        {
            // Blank or whitespace-only input changes nothing, so the last status stays on screen.
            if (proposalNum.Trim() == string.Empty) return;

            // The number is trimmed, so " 123 " finds the same proposal as "123".
            DesignServicesData proposal = GALMELIN_Operations.GetProposalByProposalNum(PDU.Instance.ProposalDataSource[SourceTable]["Proposals"], proposalNum.Trim());
            if (proposal == null)
            {
                StatusTb.Text = string.Format("Proposal {0} was not found in {1}.", proposalNum.Trim(), SourceTable);
            }
            else
            {
                StatusTb.Text = string.Format("Proposal {0}: {1}", proposal.ProposalNum, proposal.ProjectName);
            }
        }

        private void ProposalNumTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) Lookup(ProposalNumTb.Text);
        }

        private void LookupBtn_Click(object sender, RoutedEventArgs e)
        {
            Lookup(ProposalNumTb.Text);
        }

        private void ProposalsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ProposalsGrid.SelectedItem is DesignServicesData proposal)
            {
                // The box is filled first, so it shows the number that was looked up.
                ProposalNumTb.Text = proposal.ProposalNum;
                Lookup(proposal.ProposalNum);
            }
        }
    }
}
