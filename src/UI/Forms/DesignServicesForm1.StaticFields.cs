/*
 * Holds the static state of this window: lists that group its text boxes, combo boxes and check
 * boxes, plus dictionaries of attachments and proposal data keyed by string. Because every field
 * is static, all instances of the window share these collections for the life of the process.
 */
using MailKit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PurchaseManager.DataStructures;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Environment = System.Environment;

namespace PurchaseManager.UI.Forms
{
    public partial class DesignServicesForm1 : Window
    {
        #region Class Members
        //LISTS
        static List<TextBox> _ProjectInfoTextBoxes = new List<TextBox>();
        static List<TextBox> _NoKCDTextBoxes = new List<TextBox>();
        static List<TextBox> _ConsultantInfoTextBoxes = new List<TextBox>();
        static List<TextBox> _ShippingInfoTextBoxes = new List<TextBox>();
        static List<TextBox> _InstallInfoTextBoxes = new List<TextBox>();
        static List<ComboBox> _ComboBoxes = new List<ComboBox>();
        static List<ComboBox> _NoKCDComboBoxes = new List<ComboBox>();
        static List<CheckBox> _NoKCDCheckBoxes = new List<CheckBox>();
        //DATASTORAGE
        static string _ActiveTitle = "Proposal Request";
        /// <summary>
        /// Starts at zero; being a double, it can hold fractional sizes.
        /// </summary>
        static double _TotalAttachmentSize = 0;
        static string _RepAccountNum = string.Empty;
        /// <summary>
        /// Dictionary keys are unique, so calling Add with an existing key throws, while assigning
        /// through the indexer replaces the stored entry.
        /// </summary>
        static Dictionary<string, FileAttachmentInfoExt> _AttachedFiles = new Dictionary<string, FileAttachmentInfoExt>();
        static Dictionary<string, AttachmentData> _AttachedByteArrays = new Dictionary<string, AttachmentData>();
        static Dictionary<string, PurchaseVault> _ProposalVault = new Dictionary<string, PurchaseVault>();
        #endregion
    }
}
