/*
 * Edits a fixed set of proposal fields. The constructor copies each value of the passed
 * DesignServicesData into its control. Save compares every control against that same object,
 * writes only the changed values to the Proposals or Options table by ProposalNum, collects one
 * log line per change and writes them as a single change-log entry. Only then does it copy the
 * control values back into DSD. The compare has to run before that copy-back, because afterwards
 * every before and after value would match and nothing would be written or logged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Lets internal users change a proposal's project name and its poster and proposal options.
    /// Save writes each changed field to the proposal tables, logs the changes in the proposal's
    /// change log and hands the edited proposal back in DSD; Cancel stays true otherwise.
    /// </summary>
    public partial class EditProposalWindow : Window
    {
        private MainWindow _MainWindow = null;
        /// <summary>
        /// The table names are looked up from PDU.Instance when the window is built. SaveBtn_Click
        /// reads the "Proposals" and "Options" keys and throws KeyNotFoundException if either is
        /// missing.
        /// </summary>
        private Dictionary<string, string> _Tables = PDU.Instance.ProposalDataSource["Proposals"];

        private DesignServicesData _DSD = null;
        /// <summary>
        /// The proposal, with the saved changes.
        /// </summary>
        public DesignServicesData DSD
        {
            get { return _DSD; }
            set { _DSD = value; }
        }

        private bool _Cancel = true;
        /// <summary>
        /// False once the changes were saved.
        /// </summary>
        public bool Cancel
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }

        public EditProposalWindow(MainWindow mw, DesignServicesData proposal)
        {
            InitializeComponent();
            _MainWindow = mw;
            _DSD = proposal;

            Title = string.Format("Edit Proposal {0}", proposal.ProposalNum);
            ProposalNumTb.Text = proposal.ProposalNum;
            ProjectNameTb.Text = proposal.ProjectName;
            PosterTypeTb.Text = proposal.GraphicsType;
            PosterFormatTb.Text = proposal.GraphicsFormat;
            PerimeterEquipmentTb.Text = proposal.PerimeterEquipment;
            PosterNotesTb.Text = proposal.GraphicsNotes;
            FlyThruCb.IsChecked = proposal.FlyThru;
            DigiDeckCb.IsChecked = proposal.DigiDeck;
            ADAComplianceCb.IsChecked = proposal.ADACompliance;
            ACAD2DCb.IsChecked = proposal.ACAD2D;
            ACAD3DCb.IsChecked = proposal.ACAD3D;
            ValueEngCb.IsChecked = proposal.ValueEng;
            CustomSiteCb.IsChecked = proposal.CustomSite;
            CustomReqCb.IsChecked = proposal.CustomReq;
            IntProposalNotesTb.Text = proposal.IntProposalNotes;
        }

        /// <summary>
        /// Writes the field when its value changed and adds a line to the change log.
        /// </summary>
        private void SaveField(List<string> log, string table, string column, string label, string before, string after)
        {
            // The comparison is exact and case-sensitive, and null differs from an empty text, so
            // an empty box over a null value is written as empty and logged.
            if (before == after) return;
            GALMELIN_Operations.UpdateTableField(table, column, after, "ProposalNum", _DSD.ProposalNum);
            // For example, a rename from Park A to Park B logs Project Name: "Park A" to "Park B".
            log.Add(string.Format("{0}: \"{1}\" to \"{2}\"", label, before, after));
        }

        private void SaveFlag(List<string> log, string table, string column, string label, bool before, bool after)
        {
            if (before == after) return;
            // Flags are stored as "1" or "0" and logged as Yes or No, e.g. FlyThrough: No to Yes.
            GALMELIN_Operations.UpdateTableField(table, column, after ? "1" : "0", "ProposalNum", _DSD.ProposalNum);
            log.Add(string.Format("{0}: {1} to {2}", label, before ? "Yes" : "No", after ? "Yes" : "No"));
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            string proposals = _Tables["Proposals"];
            string options = _Tables["Options"];
            List<string> log = new List<string>();

            // The name, type, format and borders texts are trimmed before the compare, so added
            // outer spaces alone change nothing. The two notes texts are not trimmed, so added
            // spaces there count as an edit.
            SaveField(log, proposals, "ProjectName", "Project Name", _DSD.ProjectName, ProjectNameTb.Text.Trim());
            SaveField(log, proposals, "PosterType", "Poster Type", _DSD.GraphicsType, PosterTypeTb.Text.Trim());
            SaveField(log, proposals, "PosterFormat", "Poster Format", _DSD.GraphicsFormat, PosterFormatTb.Text.Trim());
            SaveField(log, proposals, "PerimeterEquipment", "Borders/Curbing", _DSD.PerimeterEquipment, PerimeterEquipmentTb.Text.Trim());
            SaveField(log, proposals, "PosterNotes", "Poster Notes", _DSD.GraphicsNotes, PosterNotesTb.Text);
            // IsChecked == true turns an unchecked or indeterminate box into false.
            SaveFlag(log, proposals, "FlyThru", "FlyThrough", _DSD.FlyThru, FlyThruCb.IsChecked == true);
            SaveFlag(log, proposals, "DigiDeck", "Digideck", _DSD.DigiDeck, DigiDeckCb.IsChecked == true);
            SaveFlag(log, proposals, "ADACompliance", "ADA Compliance", _DSD.ADACompliance, ADAComplianceCb.IsChecked == true);
            SaveFlag(log, proposals, "ACAD2D", "ACAD 2D", _DSD.ACAD2D, ACAD2DCb.IsChecked == true);
            SaveFlag(log, proposals, "ValueEng", "Value Engineering", _DSD.ValueEng, ValueEngCb.IsChecked == true);
            // ACAD 3D, Custom Site Plan, Custom Request and the internal notes are written to the
            // Options table; the other fields go to Proposals.
            SaveFlag(log, options, "ACAD3D", "ACAD 3D", _DSD.ACAD3D, ACAD3DCb.IsChecked == true);
            SaveFlag(log, options, "CustomSite", "Custom Site Plan", _DSD.CustomSite, CustomSiteCb.IsChecked == true);
            SaveFlag(log, options, "CustomReq", "Custom Request", _DSD.CustomReq, CustomReqCb.IsChecked == true);
            SaveField(log, options, "IntProposalNotes", "Internal Proposal Notes", _DSD.IntProposalNotes, IntProposalNotesTb.Text);

            // All lines go into one entry, joined by newlines, and nothing is logged when no field
            // changed.
            if (log.Count > 0)
                GALMELIN_Operations.CreateProposalChangeLogEntries(_DSD.ProposalNum, string.Join("\n", log), _MainWindow);

            // The same trimmed and untrimmed values used above are copied back, so DSD matches
            // what was written.
            _DSD.ProjectName = ProjectNameTb.Text.Trim();
            _DSD.GraphicsType = PosterTypeTb.Text.Trim();
            _DSD.GraphicsFormat = PosterFormatTb.Text.Trim();
            _DSD.PerimeterEquipment = PerimeterEquipmentTb.Text.Trim();
            _DSD.GraphicsNotes = PosterNotesTb.Text;
            _DSD.FlyThru = FlyThruCb.IsChecked == true;
            _DSD.DigiDeck = DigiDeckCb.IsChecked == true;
            _DSD.ADACompliance = ADAComplianceCb.IsChecked == true;
            _DSD.ACAD2D = ACAD2DCb.IsChecked == true;
            _DSD.ValueEng = ValueEngCb.IsChecked == true;
            _DSD.ACAD3D = ACAD3DCb.IsChecked == true;
            _DSD.CustomSite = CustomSiteCb.IsChecked == true;
            _DSD.CustomReq = CustomReqCb.IsChecked == true;
            _DSD.IntProposalNotes = IntProposalNotesTb.Text;

            // Closing the window any other way leaves Cancel true, so a caller should read DSD
            // only when Cancel is false.
            Cancel = false;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Cancel = true;
            Close();
        }

        /// <summary>
        /// Shows the proposal's change log, oldest first.
        /// </summary>
        private void ChangeLogBtn_Click(object sender, RoutedEventArgs e)
        {
            // A null result counts as no entries. Entries are sorted by ID, which this view treats
            // as oldest first.
            List<ChangeLogData> entries = GALMELIN_Operations.GetLogEntryForProposalNum("Proposals.ChangeLog", _DSD.ProposalNum) ?? new List<ChangeLogData>();
            string text = entries.Count == 0 ? "No changes logged." :
                string.Join("\n\n", entries.OrderBy(l => l.ID).Select(l => string.Format("{0}  {1}\n{2}", l.Date, l.UserName, l.LogEntry)));
            ScrollerMsgBox msgBox = new ScrollerMsgBox(string.Format("Change Log: Proposal {0}", _DSD.ProposalNum), text, "Segoe UI", Brushes.WhiteSmoke, 700, 400);
            msgBox.ShowDialog();
        }
    }
}
