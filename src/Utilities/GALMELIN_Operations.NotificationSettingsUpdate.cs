/*************************************
 * Namespaces
**************************************/
using System;
using System.Data.SqlClient;
using System.Windows;

using PurchaseManager.DataStructures;
using PurchaseManager.UI.Forms;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Operations
    {
        /// <summary>
        /// Saves the notification settings dialog back to the single settings row, the one whose ID
        /// is "1", in the table named by tablename. Each value in the window (settings) is compared
        /// with the previously loaded values (nw), and only columns that differ are written, each
        /// by its own UpdateTableField call. The on/off flags are written first, then the names and
        /// email addresses. Returns true when the whole sequence finishes and false when any step
        /// throws.
        /// </summary>
        internal static bool UpdateNotificationSettings(string tablename, NotificationsWindow settings, NotificationSettings nw, string username)
        {
            // Stays false unless control reaches the end of the try block, so any exception makes
            // the caller see failure.
            bool retVal = false;

            // One try covers every write; if a call throws partway through, the remaining columns
            // are skipped, and columns already written are not undone here.
            try
            {
                // Set by any detected difference, and later decides whether DateModified and
                // ModifiedBy are stamped and which spoken message is played.
                bool updated = false;

                // Dev
                string devName = settings.DEVName;
                // The window's current values are copied into locals once, before any confirmation
                // dialog is shown, so every later comparison and write uses this snapshot.
                string devEmail = settings.DEVEmail;
                // Each department has one on/off flag, even where it has several name and email
                // pairs.
                bool devNotification = settings.DEV_Notification;

                // Docs
                string drName = settings.DRName;
                string drEmail = settings.DREmail;
                // The Docs values are compared and written under the DR prefix, both in the
                // NotificationSettings properties and in the column names.
                bool drNotification = settings.DR_Notification;

                // Operations 1
                string op1Name = settings.OP1Name;
                // Operations has three name and email pairs, OP1 to OP3, which share the single
                // OP_Notification flag read below.
                string op1Email = settings.OP1Email;

                // Operations 2
                string op2Name = settings.OP2Name;
                string op2Email = settings.OP2Email;

                // Operations 3
                string op3Name = settings.OP3Name;
                string op3Email = settings.OP3Email;
                // This one flag controls the OPNotification column for all three Operations
                // contacts.
                bool opNotification = settings.OP_Notification;

                // Engineering 1
                string eng1Name = settings.ENG1Name;
                // Engineering has two name and email pairs sharing the ENG_Notification flag.
                string eng1Email = settings.ENG1Email;

                // Engineering 2
                string eng2Name = settings.ENG2Name;
                string eng2Email = settings.ENG2Email;
                // Engineering's single flag maps to the ENGNotification column.
                bool engNotification = settings.ENG_Notification;

                // Office
                string ofName = settings.OFName;
                string ofEmail = settings.OFEmail;
                // Office values use the OF prefix, in the window properties and in the column
                // names.
                bool ofNotification = settings.OF_Notification;

                // Post NG
                string pngName = settings.PNGName;
                string pngEmail = settings.PNGEmail;
                // Post NG values use the PNG prefix throughout.
                bool pngNotification = settings.PNG_Notification;

                // Accounting
                string actName = settings.ACTName;
                string actEmail = settings.ACTEmail;
                // Accounting values use the ACT prefix throughout.
                bool actNotification = settings.ACT_Notification;

                // Shipping
                string shp1Name = settings.SHP1Name;
                string shp1Email = settings.SHP1Email;
                // Shipping has a second name and email pair, and both pairs share one flag.
                string shp2Name = settings.SHP2Name;
                string shp2Email = settings.SHP2Email;
                // SHP_Notification is written to the SHPNotification column.
                bool shpNotification = settings.SHP_Notification;

                // Final
                string frName = settings.FRName;
                string frEmail = settings.FREmail;
                // Final values use the FR prefix throughout.
                bool frNotification = settings.FR_Notification;

                // CJ
                string cj1Name = settings.CJ1Name;
                string cj1Email = settings.CJ1Email;
                // The window names these CJ1Name and CJ2Name, while the stored record and the
                // columns are named CJName1 and CJName2; the comparisons below pair them by that
                // mapping.
                string cj2Name = settings.CJ2Name;
                string cj2Email = settings.CJ2Email;
                // CJ has one flag covering both pairs.
                bool cjNotification = settings.CJ_Notification;

                #region Check for changes and update

                // Check for Dev notification change
                if (nw.DEV_Notification != devNotification)
                {
                    // Flags are written as the text "1" when on and "0" when off; for example,
                    // turning Dev on while nw.DEV_Notification is false writes "1" to
                    // DEVNotification in the row with ID "1".
                    UpdateTableField(tablename, "DEVNotification", devNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Check for Office notification change
                if (nw.OF_Notification != ofNotification)
                {
                    // The flags are checked in the order Dev, Office, Docs, Operations,
                    // Engineering, Post NG, Accounting, Shipping, Final, CJ, not in the order they
                    // were read above. Each one is written on its own.
                    UpdateTableField(tablename, "OFNotification", ofNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Check for Documentation notification change
                if (nw.DR_Notification != drNotification)
                {
                    // Same pattern as the Dev flag: the column is written only when the window
                    // value differs from the stored one.
                    UpdateTableField(tablename, "DRNotification", drNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Check for Operations notification change
                if (nw.OP_Notification != opNotification)
                {
                    // One write covers the Operations flag for all three contacts.
                    UpdateTableField(tablename, "OPNotification", opNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Check for Engineering notification change
                if (nw.ENG_Notification != engNotification)
                {
                    // One write covers the Engineering flag for both contacts.
                    UpdateTableField(tablename, "ENGNotification", engNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Check for Post NG notification change
                if (nw.PNG_Notification != pngNotification)
                {
                    // Post NG flag: the same one-column write, applied only when the value
                    // differs.
                    UpdateTableField(tablename, "PNGNotification", pngNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Check for Accounting notification change
                if (nw.ACT_Notification != actNotification)
                {
                    // Accounting flag: the same one-column write, applied only when the value
                    // differs.
                    UpdateTableField(tablename, "ACTNotification", actNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Check for Shipping notification change
                if (nw.SHP_Notification != shpNotification)
                {
                    // One write covers the Shipping flag for both contacts.
                    UpdateTableField(tablename, "SHPNotification", shpNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Check for Final notification change
                if (nw.FR_Notification != frNotification)
                {
                    // Final flag: the same one-column write, applied only when the value differs.
                    UpdateTableField(tablename, "FRNotification", frNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Check for CJ notification change
                if (nw.CJ_Notification != cjNotification)
                {
                    // The last flag check. After this, only the name and email comparisons can
                    // still set updated.
                    UpdateTableField(tablename, "CJNotification", cjNotification ? "1" : "0", "ID", "1");

                    // So we know later if DateModified field needs to be updated
                    updated = true;
                }

                // Name and email changes follow one pattern. A new non-empty value is written at
                // once. A value cleared to the empty string is written only after the user
                // confirms erasing the old value. The same pattern repeats for every name and
                // email below.
                if (nw.DEVName != devName)
                {
                    // updated is set as soon as a difference is seen, before the user is asked
                    // anything.
                    updated = true;

                    // Only an exact empty string leads to the confirmation. A null value is not
                    // equal to string.Empty, so it goes to the else branch and is passed straight
                    // to UpdateTableField.
                    if (devName == string.Empty)
                    {
                        // The prompt quotes the old value from nw, because the new one is empty;
                        // for example, clearing a stored name "Lee" asks "Erase the name Lee?".
                        string text = string.Format("Erase the name {0}?", nw.DEVName);
                        // MessageBox.Show is modal and blocks this method until the user answers,
                        // so clearing several fields produces one dialog after another, in the
                        // order of the checks below.
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        // Any reply other than Yes leaves the stored column unchanged.
                        if (reply == MessageBoxResult.Yes)
                        {
                            // The empty string itself is written, which clears the column rather
                            // than removing the row.
                            UpdateTableField(tablename, "DEVName", devName, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "DEVName", devName, "ID", "1");
                }

                // Check for email change
                if (nw.DEVEmail != devEmail)
                {
                    // Email changes use the same confirmation pattern as names, with an
                    // email-specific prompt and caption.
                    updated = true;

                    if (devEmail == string.Empty)
                    {
                        // The old address comes from nw, so the user sees exactly what would be
                        // erased.
                        string text = string.Format("Erase the email address {0}?", nw.DEVEmail);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            // Writes the empty string to DEVEmail only after a Yes reply.
                            UpdateTableField(tablename, "DEVEmail", devEmail, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "DEVEmail", devEmail, "ID", "1");
                }

                // Check for Office name change
                if (nw.OFName != ofName)
                {
                    // Office is checked right after Dev here, the same order the flags used.
                    updated = true;

                    if (ofName == string.Empty)
                    {
                        // The old Office name from nw is shown in the prompt.
                        string text = string.Format("Erase the name {0}?", nw.OFName);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "OFName", ofName, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "OFName", ofName, "ID", "1");
                }

                // Check for Office email change
                if (nw.OFEmail != ofEmail)
                {
                    // Office email follows the same write-or-confirm pattern.
                    updated = true;

                    if (ofEmail == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.OFEmail);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "OFEmail", ofEmail, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "OFEmail", ofEmail, "ID", "1");
                }



                // Check for Documentation name change
                if (nw.DRName != drName)
                {
                    // Documentation name uses the DRName column.
                    updated = true;

                    if (drName == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.DRName);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "DRName", drName, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "DRName", drName, "ID", "1");
                }

                // Check for Documentation email change
                if (nw.DREmail != drEmail)
                {
                    // Documentation email uses the DREmail column.
                    updated = true;

                    if (drEmail == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.DREmail);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "DREmail", drEmail, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "DREmail", drEmail, "ID", "1");
                }


                // Check for Operations 1 name change
                if (nw.OP1Name != op1Name)
                {
                    // Each of the three Operations contacts has its own OPnName and OPnEmail
                    // columns, checked separately.
                    updated = true;

                    if (op1Name == string.Empty)
                    {
                        // Clearing OP1Name asks about the old OP1Name value only; the other
                        // Operations contacts are not affected.
                        string text = string.Format("Erase the name {0}?", nw.OP1Name);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "OP1Name", op1Name, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "OP1Name", op1Name, "ID", "1");
                }

                // Check for Operations 1 email change
                if (nw.OP1Email != op1Email)
                {
                    // Operations 1 email uses the OP1Email column.
                    updated = true;

                    if (op1Email == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.OP1Email);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "OP1Email", op1Email, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "OP1Email", op1Email, "ID", "1");
                }


                // Check for Operations 2 name change
                if (nw.OP2Name != op2Name)
                {
                    // Operations 2 name uses the OP2Name column.
                    updated = true;

                    if (op2Name == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.OP2Name);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "OP2Name", op2Name, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "OP2Name", op2Name, "ID", "1");
                }

                // Check for Operations 2 email change
                if (nw.OP2Email != op2Email)
                {
                    // Operations 2 email uses the OP2Email column.
                    updated = true;

                    if (op2Email == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.OP2Email);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "OP2Email", op2Email, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "OP2Email", op2Email, "ID", "1");
                }


                // Check for Operations 3 name change
                if (nw.OP3Name != op3Name)
                {
                    // Operations 3 name uses the OP3Name column.
                    updated = true;

                    if (op3Name == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.OP3Name);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "OP3Name", op3Name, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "OP3Name", op3Name, "ID", "1");
                }

                // Check for Operations 3 email change
                if (nw.OP3Email != op3Email)
                {
                    // Operations 3 email uses the OP3Email column.
                    updated = true;

                    if (op3Email == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.OP3Email);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "OP3Email", op3Email, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "OP3Email", op3Email, "ID", "1");
                }



                // Check for Engineering 1 name change
                if (nw.ENG1Name != eng1Name)
                {
                    // Engineering 1 name uses the ENG1Name column.
                    updated = true;

                    if (eng1Name == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.ENG1Name);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "ENG1Name", eng1Name, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "ENG1Name", eng1Name, "ID", "1");
                }

                // Check for Engineering 1 email change
                if (nw.ENG1Email != eng1Email)
                {
                    // Engineering 1 email uses the ENG1Email column.
                    updated = true;

                    if (eng1Email == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.ENG1Email);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "ENG1Email", eng1Email, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "ENG1Email", eng1Email, "ID", "1");
                }


                // Check for Engineering 2 name change
                if (nw.ENG2Name != eng2Name)
                {
                    // Engineering 2 name uses the ENG2Name column.
                    updated = true;

                    if (eng2Name == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.ENG2Name);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "ENG2Name", eng2Name, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "ENG2Name", eng2Name, "ID", "1");
                }

                // Check for Engineering 2 email change
                if (nw.ENG2Email != eng2Email)
                {
                    // Engineering 2 email uses the ENG2Email column.
                    updated = true;

                    if (eng2Email == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.ENG2Email);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "ENG2Email", eng2Email, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "ENG2Email", eng2Email, "ID", "1");
                }


                // Check for Post NG name change
                if (nw.PNGName != pngName)
                {
                    // Post NG name uses the PNGName column.
                    updated = true;

                    if (pngName == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.PNGName);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "PNGName", pngName, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "PNGName", pngName, "ID", "1");
                }

                // Check for Post NG email change
                if (nw.PNGEmail != pngEmail)
                {
                    // Post NG email uses the PNGEmail column.
                    updated = true;

                    if (pngEmail == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.PNGEmail);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "PNGEmail", pngEmail, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "PNGEmail", pngEmail, "ID", "1");
                }


                // Check for Accounting name change
                if (nw.ACTName != actName)
                {
                    // Accounting name uses the ACTName column.
                    updated = true;

                    if (actName == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.ACTName);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "ACTName", actName, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "ACTName", actName, "ID", "1");
                }

                // Check for Accounting email change
                if (nw.ACTEmail != actEmail)
                {
                    // Accounting email uses the ACTEmail column.
                    updated = true;

                    if (actEmail == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.ACTEmail);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "ACTEmail", actEmail, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "ACTEmail", actEmail, "ID", "1");
                }

                // Check for Shipping 1 name change
                if (nw.SHP1Name != shp1Name)
                {
                    // Shipping 1 name uses the SHP1Name column.
                    updated = true;

                    if (shp1Name == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.SHP1Name);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "SHP1Name", shp1Name, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "SHP1Name", shp1Name, "ID", "1");
                }

                // Check for Shipping 1 email change
                if (nw.SHP1Email != shp1Email)
                {
                    // Shipping 1 email uses the SHP1Email column.
                    updated = true;

                    if (shp1Email == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.SHP1Email);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "SHP1Email", shp1Email, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "SHP1Email", shp1Email, "ID", "1");
                }


                // Check for Shipping 2 name change
                if (nw.SHP2Name != shp2Name)
                {
                    // Shipping 2 name uses the SHP2Name column.
                    updated = true;

                    if (shp2Name == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.SHP2Name);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "SHP2Name", shp2Name, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "SHP2Name", shp2Name, "ID", "1");
                }

                // Check for Shipping 2 email change
                if (nw.SHP2Email != shp2Email)
                {
                    // Shipping 2 email uses the SHP2Email column.
                    updated = true;

                    if (shp2Email == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.SHP2Email);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "SHP2Email", shp2Email, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "SHP2Email", shp2Email, "ID", "1");
                }

                // Check for Final name change
                if (nw.FRName != frName)
                {
                    // Final name uses the FRName column.
                    updated = true;

                    if (frName == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.FRName);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "FRName", frName, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "FRName", frName, "ID", "1");
                }

                // Check for Final email change
                if (nw.FREmail != frEmail)
                {
                    // Final email uses the FREmail column.
                    updated = true;

                    if (frEmail == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.FREmail);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "FREmail", frEmail, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "FREmail", frEmail, "ID", "1");
                }

                // Check for CJ 1 name change
                if (nw.CJName1 != cj1Name)
                {
                    // Here the window's cj1Name is compared with nw.CJName1 and written to the
                    // CJName1 column.
                    updated = true;

                    if (cj1Name == string.Empty)
                    {
                        // The prompt shows the stored CJName1 value.
                        string text = string.Format("Erase the name {0}?", nw.CJName1);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "CJName1", cj1Name, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "CJName1", cj1Name, "ID", "1");
                }

                // Check for CJ 1 email change
                if (nw.CJEmail1 != cj1Email)
                {
                    // The window's cj1Email is compared with nw.CJEmail1 and written to CJEmail1.
                    updated = true;

                    if (cj1Email == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.CJEmail1);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "CJEmail1", cj1Email, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "CJEmail1", cj1Email, "ID", "1");
                }

                // Check for CJ 2 name change
                if (nw.CJName2 != cj2Name)
                {
                    // The window's cj2Name is compared with nw.CJName2 and written to CJName2.
                    updated = true;

                    if (cj2Name == string.Empty)
                    {
                        string text = string.Format("Erase the name {0}?", nw.CJName2);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Name", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            UpdateTableField(tablename, "CJName2", cj2Name, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "CJName2", cj2Name, "ID", "1");
                }

                // Check for CJ 2 email change
                if (nw.CJEmail2 != cj2Email)
                {
                    // The last email check. The window's cj2Email maps to CJEmail2.
                    updated = true;

                    if (cj2Email == string.Empty)
                    {
                        string text = string.Format("Erase the email address {0}?", nw.CJEmail2);
                        MessageBoxResult reply = MessageBox.Show(text, "Erase Email Address", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (reply == MessageBoxResult.Yes)
                        {
                            // Writes the empty string to CJEmail2 only after a Yes reply.
                            UpdateTableField(tablename, "CJEmail2", cj2Email, "ID", "1");
                        }
                    }
                    else
                        UpdateTableField(tablename, "CJEmail2", cj2Email, "ID", "1");
                }

                #endregion Check for changes and update

                // True when at least one flag, name or email differed, even if the user then
                // declined an erase, so the row is stamped whenever a difference was seen.
                if (updated)
                {
                    // Update modified date field
                    DateTime now = GetSQLServerTime();

                    // DateTime.ToString() without a format uses the current culture's date and
                    // time pattern, so the text passed for DateModified depends on the machine's
                    // culture settings.
                    UpdateTableField(tablename, "DateModified", now.ToString(), "ID", "1");
                    // Records the caller-supplied username. These two stamp writes are separate
                    // calls, so a failure on the second leaves DateModified already written.
                    UpdateTableField(tablename, "ModifiedBy", username, "ID", "1");

                    // Speech.Say gives spoken feedback on the result, and the text differs between
                    // the changed and unchanged cases.
                    Speech.Say("Record updated.", 1);
                }
                else
                    Speech.Say("No changes recorded.", 1);

                // Return good status
                retVal = true;
            }
            catch (Exception ex)
            {
                // Errors go only to the console; nothing is shown to the user, and the method
                // returns false.
                Console.WriteLine(string.Format("UpdateNotificationSettings Error:\n\n{0}", ex.Message));
            }

            // True only when every comparison, write and stamp step completed without an
            // exception.
            return retVal;
        }

        /// <summary>
        /// Marks proposal rows as trashed or restored by changing their Active column, matched on
        /// ProposalNum, in the given table. It does not delete them.
        /// </summary>
        internal static bool TrashRestoreProposal(string ProposalNum, bool trash, string tableName)
        {
            try
            {
                // trash = true writes "0" (inactive) and trash = false writes "1" (active). The
                // row match uses ProposalNum as given, so every row with that value is changed.
                UpdateTableField(tableName, "Active", trash ? "0" : "1", "ProposalNum", ProposalNum);
                // Reached only when UpdateTableField returns without throwing.
                return true;
            }
            catch (Exception ex)
            {
                // Names the requested action in the log text, so the message reads "Trash Proposal
                // Error" or "Restore Proposal Error".
                string trashRestore = trash ? "Trash" : "Restore";
                Console.WriteLine(string.Format("{0} Proposal Error:\n\n{1}", trashRestore, ex.Message));
            }
            // Reached only after an exception, so false always means the Active write threw.
            return false;
        }
    }
}
