/*
 * Shows and edits notification settings: per-group on/off switches plus recipient name and email
 * boxes. The constructor fills the controls from the main window's eNotif settings object, and
 * Window_Closing copies the control values into static fields exposed through public properties.
 * Because the fields are static, every instance shares one set of values, and they stay readable
 * after the window has closed. While the window is open, a main window whose user has any
 * EditTables permission is minimized, then restored when this window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms
{
    public partial class NotificationsWindow : Window
    {
        /// <summary>
        /// Owner window, set once in the constructor and used for its UserPermissions and
        /// WindowState in the render and closing handlers.
        /// </summary>
        private MainWindow _MainWindow;

        /// <summary>
        /// One flag per notification group, shared by all instances. They stay false until a window
        /// closes, because PopulateFields writes only to the switches, not to these fields.
        /// </summary>
        private static bool _DEV_Notification = false;
        private static bool _OF_Notification = false;
        private static bool _DR_Notification = false;
        private static bool _OP_Notification = false;
        private static bool _ENG_Notification = false;
        private static bool _PNG_Notification = false;
        private static bool _ACT_Notification = false;
        private static bool _SHP_Notification = false;
        private static bool _FR_Notification = false;
        private static bool _CJ_Notification = false;
        /// <summary>
        /// Recipient name and email pairs, one per recipient slot. OP has three slots, and ENG, SHP
        /// and CJ have two each. They start empty and are overwritten only in Window_Closing.
        /// </summary>
        private static string _DEVName = string.Empty;
        private static string _DEVEmail = string.Empty;
        private static string _DRName = string.Empty;
        private static string _DREmail = string.Empty;
        private static string _OFName = string.Empty;
        private static string _OFEmail = string.Empty;
        private static string _OP1Name = string.Empty;
        private static string _OP1Email = string.Empty;
        private static string _OP2Name = string.Empty;
        private static string _OP2Email = string.Empty;
        private static string _OP3Name = string.Empty;
        private static string _OP3Email = string.Empty;
        private static string _ENG1Name = string.Empty;
        private static string _ENG1Email = string.Empty;
        private static string _ENG2Name = string.Empty;
        private static string _ENG2Email = string.Empty;
        private static string _PNGName = string.Empty;
        private static string _PNGEmail = string.Empty;
        private static string _ACTName = string.Empty;
        private static string _ACTEmail = string.Empty;
        private static string _SHP1Name = string.Empty;
        private static string _SHP1Email = string.Empty;
        private static string _SHP2Name = string.Empty;
        private static string _SHP2Email = string.Empty;
        private static string _FRName = string.Empty;
        private static string _FREmail = string.Empty;
        private static string _CJ1Name = string.Empty;
        private static string _CJ1Email = string.Empty;
        private static string _CJ2Name = string.Empty;
        private static string _CJ2Email = string.Empty;

        /// <summary>
        /// Instance-style wrappers over the static flags. Setting one through any
        /// NotificationsWindow changes it for every other instance.
        /// </summary>
        public bool DEV_Notification { get { return _DEV_Notification; } set { _DEV_Notification = value; } }
        public bool OF_Notification { get { return _OF_Notification; } set { _OF_Notification = value; } }
        public bool DR_Notification { get { return _DR_Notification; } set { _DR_Notification = value; } }
        public bool OP_Notification { get { return _OP_Notification; } set { _OP_Notification = value; } }
        public bool ENG_Notification { get { return _ENG_Notification; } set { _ENG_Notification = value; } }
        public bool PNG_Notification { get { return _PNG_Notification; } set { _PNG_Notification = value; } }
        public bool ACT_Notification { get { return _ACT_Notification; } set { _ACT_Notification = value; } }
        public bool SHP_Notification { get { return _SHP_Notification; } set { _SHP_Notification = value; } }
        public bool FR_Notification { get { return _FR_Notification; } set { _FR_Notification = value; } }
        public bool CJ_Notification { get { return _CJ_Notification; } set { _CJ_Notification = value; } }

        /// <summary>
        /// Wrappers over the static name and email fields. Nothing here trims or validates values:
        /// text from the boxes is stored exactly as typed, empty or not.
        /// </summary>
        public string DEVName { get { return _DEVName; } set { _DEVName = value; } }
        public string DEVEmail { get { return _DEVEmail; } set { _DEVEmail = value; } }
        public string DRName { get { return _DRName; } set { _DRName = value; } }
        public string DREmail { get { return _DREmail; } set { _DREmail = value; } }
        public string OFName { get { return _OFName; } set { _OFName = value; } }
        public string OFEmail { get { return _OFEmail; } set { _OFEmail = value; } }
        public string OP1Name { get { return _OP1Name; } set { _OP1Name = value; } }
        public string OP1Email { get { return _OP1Email; } set { _OP1Email = value; } }
        public string OP2Name { get { return _OP2Name; } set { _OP2Name = value; } }
        public string OP2Email { get { return _OP2Email; } set { _OP2Email = value; } }
        public string OP3Name { get { return _OP3Name; } set { _OP3Name = value; } }
        public string OP3Email { get { return _OP3Email; } set { _OP3Email = value; } }
        public string ENG1Name { get { return _ENG1Name; } set { _ENG1Name = value; } }
        public string ENG1Email { get { return _ENG1Email; } set { _ENG1Email = value; } }
        public string ENG2Name { get { return _ENG2Name; } set { _ENG2Name = value; } }
        public string ENG2Email { get { return _ENG2Email; } set { _ENG2Email = value; } }
        public string PNGName { get { return _PNGName; } set { _PNGName = value; } }
        public string PNGEmail { get { return _PNGEmail; } set { _PNGEmail = value; } }
        public string ACTName { get { return _ACTName; } set { _ACTName = value; } }
        public string ACTEmail { get { return _ACTEmail; } set { _ACTEmail = value; } }
        public string SHP1Name { get { return _SHP1Name; } set { _SHP1Name = value; } }
        public string SHP1Email { get { return _SHP1Email; } set { _SHP1Email = value; } }
        public string SHP2Name { get { return _SHP2Name; } set { _SHP2Name = value; } }
        public string SHP2Email { get { return _SHP2Email; } set { _SHP2Email = value; } }
        public string FRName { get { return _FRName; } set { _FRName = value; } }
        public string FREmail { get { return _FREmail; } set { _FREmail = value; } }
        public string CJ1Name { get { return _CJ1Name; } set { _CJ1Name = value; } }
        public string CJ1Email { get { return _CJ1Email; } set { _CJ1Email = value; } }
        public string CJ2Name { get { return _CJ2Name; } set { _CJ2Name = value; } }
        public string CJ2Email { get { return _CJ2Email; } set { _CJ2Email = value; } }

        /// <summary>
        /// Takes the main window so the settings can be loaded from mw.eNotif and the window state
        /// can be toggled later. A null mw throws when eNotif is read.
        /// </summary>
        public NotificationsWindow(MainWindow mw)
        {
            // Must run before PopulateFields, because the named controls stay null until Connect
            // assigns them during component loading.
            InitializeComponent();
            _MainWindow = mw;
            // Loads only the controls from eNotif. The static properties keep their previous
            // values until this window closes.
            PopulateFields(mw.eNotif);
        }

        /// <summary>
        /// Runs once the window has first rendered, so the main window is minimized only after this
        /// one is visible.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The same permission test appears in Window_Closing, so a main window minimized here
            // is restored to Normal there.
            if (_MainWindow.UserPermissions.EditTables != (int)PermissionLevel.None)
                _MainWindow.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Copies each eNotif value into its matching control, one to one, with no conversion.
        /// eNotif must not be null.
        /// </summary>
        private void PopulateFields(NotificationSettings eNotif)
        {
            // Switches are set before the text boxes. The two groups write different controls, so
            // their order does not matter.
            NS_OF_Notification.IsChecked = eNotif.OF_Notification;
            NS_DR_Notification.IsChecked = eNotif.DR_Notification;
            NS_OP_Notification.IsChecked = eNotif.OP_Notification;
            NS_ENG_Notification.IsChecked = eNotif.ENG_Notification;
            NS_PNG_Notification.IsChecked = eNotif.PNG_Notification;
            NS_ACT_Notification.IsChecked = eNotif.ACT_Notification;
            NS_SHP_Notification.IsChecked = eNotif.SHP_Notification;
            NS_CJ_Notification.IsChecked = eNotif.CJ_Notification;
            NS_FR_Notification.IsChecked = eNotif.FR_Notification;
            NS_DEV_Notification.IsChecked = eNotif.DEV_Notification;

            // Each slot's name goes to a RecipientName box and its email to the matching Recipient
            // box.
            DEV_RecipientNameTb.Text = eNotif.DEVName;
            DEV_RecipientTb.Text = eNotif.DEVEmail;
            OF_RecipientNameTb.Text = eNotif.OFName;
            OF_RecipientTb.Text = eNotif.OFEmail;
            DR_RecipientNameTb.Text = eNotif.DRName;
            DR_RecipientTb.Text = eNotif.DREmail;
            OP_RecipientName1Tb.Text = eNotif.OP1Name;
            OP_Recipient1Tb.Text = eNotif.OP1Email;
            OP_RecipientName2Tb.Text = eNotif.OP2Name;
            OP_Recipient2Tb.Text = eNotif.OP2Email;
            OP_RecipientName3Tb.Text = eNotif.OP3Name;
            OP_Recipient3Tb.Text = eNotif.OP3Email;
            ENG_RecipientName1Tb.Text = eNotif.ENG1Name;
            ENG_Recipient1Tb.Text = eNotif.ENG1Email;
            ENG_RecipientName2Tb.Text = eNotif.ENG2Name;
            ENG_Recipient2Tb.Text = eNotif.ENG2Email;
            PNG_RecipientNameTb.Text = eNotif.PNGName;
            PNG_RecipientTb.Text = eNotif.PNGEmail;
            ACT_RecipientNameTb.Text = eNotif.ACTName;
            ACT_RecipientTb.Text = eNotif.ACTEmail;
            SHP_RecipientName1Tb.Text = eNotif.SHP1Name;
            SHP_Recipient1Tb.Text = eNotif.SHP1Email;
            SHP_RecipientName2Tb.Text = eNotif.SHP2Name;
            SHP_Recipient2Tb.Text = eNotif.SHP2Email;
            FR_RecipientNameTb.Text = eNotif.FRName;
            FR_RecipientTb.Text = eNotif.FREmail;
            CJ_RecipientName1Tb.Text = eNotif.CJName1;
            CJ_Recipient1Tb.Text = eNotif.CJEmail1;
            CJ_RecipientName2Tb.Text = eNotif.CJName2;
            CJ_Recipient2Tb.Text = eNotif.CJEmail2;
        }

        /// <summary>
        /// Does the capture for every way of closing, whether the Save and Exit button or the
        /// window's own close command. It never sets e.Cancel, so the close always goes ahead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Box text is copied as is into the shared static properties. A box cleared by the
            // user leaves an empty string.
            DEVName = DEV_RecipientNameTb.Text;
            DEVEmail = DEV_RecipientTb.Text;
            OFName = OF_RecipientNameTb.Text;
            OFEmail = OF_RecipientTb.Text;
            DRName = DR_RecipientNameTb.Text;
            DREmail = DR_RecipientTb.Text;
            OP1Name = OP_RecipientName1Tb.Text;
            OP1Email = OP_Recipient1Tb.Text;
            OP2Name = OP_RecipientName2Tb.Text;
            OP2Email = OP_Recipient2Tb.Text;
            OP3Name = OP_RecipientName3Tb.Text;
            OP3Email = OP_Recipient3Tb.Text;
            ENG1Name = ENG_RecipientName1Tb.Text;
            ENG1Email = ENG_Recipient1Tb.Text;
            ENG2Name = ENG_RecipientName2Tb.Text;
            ENG2Email = ENG_Recipient2Tb.Text;
            PNGName = PNG_RecipientNameTb.Text;
            PNGEmail = PNG_RecipientTb.Text;
            ACTName = ACT_RecipientNameTb.Text;
            ACTEmail = ACT_RecipientTb.Text;
            SHP1Name = SHP_RecipientName1Tb.Text;
            SHP1Email = SHP_Recipient1Tb.Text;
            SHP2Name = SHP_RecipientName2Tb.Text;
            SHP2Email = SHP_Recipient2Tb.Text;
            FRName = FR_RecipientNameTb.Text;
            FREmail = FR_RecipientTb.Text;
            CJ1Name = CJ_RecipientName1Tb.Text;
            CJ1Email = CJ_Recipient1Tb.Text;
            CJ2Name = CJ_RecipientName2Tb.Text;
            CJ2Email = CJ_Recipient2Tb.Text;

            // Comparing with true turns a null IsChecked into false, so each flag ends up strictly
            // on or off.
            DEV_Notification = NS_DEV_Notification.IsChecked == true;
            OF_Notification = NS_OF_Notification.IsChecked == true;
            DR_Notification = NS_DR_Notification.IsChecked == true;
            OP_Notification = NS_OP_Notification.IsChecked == true;
            ENG_Notification = NS_ENG_Notification.IsChecked == true;
            PNG_Notification = NS_PNG_Notification.IsChecked == true;
            ACT_Notification = NS_ACT_Notification.IsChecked == true;
            SHP_Notification = NS_SHP_Notification.IsChecked == true;
            FR_Notification = NS_FR_Notification.IsChecked == true;
            CJ_Notification = NS_CJ_Notification.IsChecked == true;

            // Restores the main window only under the condition that minimized it in
            // Window_ContentRendered.
            if (_MainWindow.UserPermissions.EditTables != (int)PermissionLevel.None)
                _MainWindow.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Has no save logic of its own. Saving happens because Close raises Closing.
        /// </summary>
        private void SaveAndExitBtn_Click(object sender, RoutedEventArgs e)
        {
            // Raises the Closing event, and Window_Closing then copies all the values before the
            // window goes away.
            Close();
        }
    }
}
