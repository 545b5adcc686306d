using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Help
{
    /// <summary>
    /// Looks a proposal up by its number and shows every field the proposal tables hold for it.
    /// The proposals of the extension table are listed to pick from.
    /// </summary>
    public partial class ProposalLookupWindow : Window
    {
        private MainWindow _MainWindow = null;
        private List<KeyValuePair<string, string>> _Details = new List<KeyValuePair<string, string>>();

        public ProposalLookupWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            Dictionary<string, DesignServicesData> proposals = GALMELIN_Operations.GetAllProposalExt(PDU.Instance.ProposalDataSource["Proposals"]["ProposalsExt"]);
            ProposalsGrid.ItemsSource = proposals != null ? proposals.Values.OrderByDescending(p => p.ProposalNum).ToList() : new List<DesignServicesData>();
        }

        private string SourceTable
        {
            get { return TableCb.SelectedItem is ComboBoxItem cbi ? cbi.Content.ToString() : "Proposals"; }
        }

        private void Lookup(string proposalNum)
        {
            if (proposalNum.Trim() == string.Empty) return;

            DesignServicesData proposal = GALMELIN_Operations.GetProposalByProposalNum(PDU.Instance.ProposalDataSource[SourceTable]["Proposals"], proposalNum.Trim());
            _Details = new List<KeyValuePair<string, string>>();
            if (proposal == null)
            {
                StatusTb.Text = string.Format("Proposal {0} was not found in {1}.", proposalNum.Trim(), SourceTable);
            }
            else
            {
                foreach (PropertyInfo property in typeof(DesignServicesData).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0
                                                                                                  && (p.PropertyType == typeof(string) || p.PropertyType.IsPrimitive)))
                {
                    object value = property.GetValue(proposal);
                    _Details.Add(new KeyValuePair<string, string>(property.Name, value != null ? value.ToString() : string.Empty));
                }
                StatusTb.Text = string.Format("Proposal {0}: {1}", proposal.ProposalNum, proposal.ProjectName);
            }
            DetailsGrid.ItemsSource = _Details;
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
                ProposalNumTb.Text = proposal.ProposalNum;
                Lookup(proposal.ProposalNum);
            }
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> detail in _Details) sb.AppendLine(string.Format("{0}\t{1}", detail.Key, detail.Value));
            Clipboard.SetText(sb.ToString());
        }
    }
}
