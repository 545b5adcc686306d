/*
 * Holds the window's state as static fields, so every instance of the window shares one set of
 * control lists, attachment dictionaries and running values rather than each having its own.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PurchaseManager.DataStructures;
using SQLTables;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;


namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        #region Variables

        /// <summary>
        /// These lists start empty when the type loads and, being static, keep whatever is added to
        /// them for every instance of the window.
        /// </summary>
        private static List<TextBox> _ProjectInfoTextBoxes = new List<TextBox>();
        private static List<TextBox> _NoKCDTextBoxes = new List<TextBox>();
        private static List<TextBox> _ConsultantInfoTextBoxes = new List<TextBox>();
        private static List<TextBox> _ShippingInfoTextBoxes = new List<TextBox>();
        private static List<TextBox> _InstallInfoTextBoxes = new List<TextBox>();
        private static List<ComboBox> _ComboBoxes = new List<ComboBox>();
        private static List<ComboBox> _NoKCDComboBoxes = new List<ComboBox>();
        private static List<CheckBox> _NoKCDCheckBoxes = new List<CheckBox>();
        /// <summary>
        /// Starts at zero and is a double, so it can hold a fractional total.
        /// </summary>
        private static double _TotalAttachmentSize = 0;
        private static string _ActiveTitle = "Proposal Request";
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private static string _RepAccountNum = string.Empty;
        /// <summary>
        /// Each string key maps to at most one entry, so Add with an existing key throws, while
        /// assigning through the indexer replaces the entry.
        /// </summary>
        private static Dictionary<string, FileAttachmentInfoExt> _AttachedFiles = new Dictionary<string, FileAttachmentInfoExt>();
        private static Dictionary<string, AttachmentData> _AttachedByteArrays = new Dictionary<string, AttachmentData>();
        private static Dictionary<string, PurchaseVault> _ProposalVault = new Dictionary<string, PurchaseVault>();

        #endregion Variables
    }
}
