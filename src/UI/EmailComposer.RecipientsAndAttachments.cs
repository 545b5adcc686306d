/*
 * Prepares and edits outgoing notification emails in a WPF compose window, covering freight
 * request and quote notices and promo code announcements. The freight constructor loads the
 * recipients from EmailData, builds the subject and body from the record, and sends at once for
 * users outside the reviewing class. The promo constructor builds the body from the promo code and
 * its line items, and closes the window for users without the promo permission. Recipients appear
 * as rows in the To, CC and BCC stacks; rows are added through a prompt dialog and removed by each
 * row's X button. Attachments are kept in _AttachedFilesDictionary, keyed by full path, together
 * with a running byte total that the add, view and clear actions must keep in step.
 */
using Newtonsoft.Json;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PurchaseManager.UI
{
    public partial class EmailComposer : Window
    {
        /// <summary>
        /// Fills the window from a freight record and EmailData; the record's subject picks one of
        /// five body templates, and any other subject falls back to the message text supplied in
        /// emaildata.
        /// </summary>
        public EmailComposer(MainWindow mw, FreightQuoteRecordExt fqr, EmailData emaildata, string fullErrorMessage, string CompanyName)
        {
            InitializeComponent();

            _MainWindow = mw;
            // The TLS button label starts from the network settings flag; the toggle handler
            // further down changes only this label.
            UseTLSBtn.Content = mw.NS.TLS ? "TLS On" : "TLS Off";

            // The attachment panel is shown only when the user name exactly equals the developer
            // user; the comparison is case-sensitive.
            if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                AttachmentStack.Visibility = Visibility.Visible;
            else AttachmentStack.Visibility = Visibility.Collapsed;

            _SelectedCompany = CompanyName;
            AddressBookBtn.Visibility = Visibility.Visible;
            // Set to true further down for every user class except the reviewing one, and read at
            // the end of the constructor to decide whether Send() runs at once.
            bool bypassUserEntry = false;

            _EmailData = emaildata;

            // Only the "QUAVIVAN" class (compared case-insensitively) gets to review and edit
            // before sending; every other class takes the automatic path at the end of this
            // constructor.
            if (_MainWindow.UserInformation.UserClass.ToUpper() != "QUAVIVAN")
            {
                // Users outside the admin class send without reviewing the email.
                bypassUserEntry = true;
            }

            // Collapses the SMTP row to zero height, and UpdateLayout forces a layout pass so the
            // window measures itself without it.
            SMTPRow.Height = new GridLength(0);
            UpdateLayout();

            string wordWrap = string.Empty;
            // Recipients are loaded before the body, so that _ShowCC and _ShowBCC are already set
            // by the time Window_ContentRendered reads them.
            Initialize_Recipients(emaildata);

            // Each template opens with _DoNotReply and lists the request number, distributor and
            // project; the two quote templates also add the quote number, carrier and final
            // freight amount.
            switch (emaildata.Subject)
            {
                case "Freight Request Cancelled":
                    {
                        Title = "Freight Request Cancelled by Quavivan";
                        SubjectTb.Text = emaildata.Subject;

                        wordWrap += string.Format("{0}\n\n", _DoNotReply);
                        wordWrap += string.Format("This notification is to inform you that the Freight Request noted below has been cancelled.\n\n");
                        wordWrap += string.Format("Freight Request #: {0}\n", fqr.FRNumber);
                        wordWrap += string.Format("Distributor: {0}\n", fqr.CompanyName);
                        wordWrap += string.Format("Project Name: {0}\n\n", fqr.ProjectName);

                        // Only the cancellation notice leaves out the shipping block when the
                        // first address line is empty; the other four templates always include it,
                        // even when its fields are blank.
                        if (fqr.ShippingData.ShipAddress1 != string.Empty)
                        {
                            wordWrap += string.Format("\n");
                            wordWrap += string.Format("Shipping Information:\n");
                            wordWrap += string.Format("Location Name: {0}\n", fqr.ShippingData.ShipName);
                            wordWrap += string.Format("Address Line 1: {0}\n", fqr.ShippingData.ShipAddress1);
                            wordWrap += string.Format("Address Line 2: {0}\n", fqr.ShippingData.ShipAddress2);
                            wordWrap += string.Format("City: {0}\n", fqr.ShippingData.ShipCity);
                            wordWrap += string.Format("State: {0}\n", fqr.ShippingData.ShipState);
                            wordWrap += string.Format("Zip: {0}\n", fqr.ShippingData.ShipPostalCode);
                            wordWrap += string.Format("Country: {0}\n", fqr.ShippingData.ShipCountry);
                        }

                        MessageTb.Text = wordWrap;

                    }
                    break;

                case "Freight Request Sent":
                    {
                        Title = "Freight Request Submitted to Quavivan";
                        SubjectTb.Text = emaildata.Subject;
                        wordWrap += string.Format("{0}\n\n", _DoNotReply);
                        wordWrap += string.Format("This notification is to inform you that the Freight Request noted below has been submitted successfully.\n\n");
                        wordWrap += string.Format("Freight Request #: {0}\n", fqr.FRNumber);
                        wordWrap += string.Format("Distributor: {0}\n", fqr.CompanyName);
                        wordWrap += string.Format("Project Name: {0}\n\n", fqr.ProjectName);
                        wordWrap += string.Format("\n");
                        wordWrap += string.Format("Shipping Information:\n");
                        wordWrap += string.Format("Location Name: {0}\n", fqr.ShippingData.ShipName);
                        wordWrap += string.Format("Address Line 1: {0}\n", fqr.ShippingData.ShipAddress1);
                        wordWrap += string.Format("Address Line 2: {0}\n", fqr.ShippingData.ShipAddress2);
                        wordWrap += string.Format("City: {0}\n", fqr.ShippingData.ShipCity);
                        wordWrap += string.Format("State: {0}\n", fqr.ShippingData.ShipState);
                        wordWrap += string.Format("Zip: {0}\n", fqr.ShippingData.ShipPostalCode);
                        wordWrap += string.Format("Country: {0}\n", fqr.ShippingData.ShipCountry);

                        MessageTb.Text = wordWrap;
                    }
                    break;

                case "Freight Request Updated":
                    {
                        Title = "Freight Request Updated";
                        SubjectTb.Text = emaildata.Subject;

                        wordWrap += string.Format("{0}\n\n", _DoNotReply);
                        wordWrap += string.Format("This notification is to inform you that the Freight Request noted below has been updated successfully.\n\n");
                        wordWrap += string.Format("Freight Request #: {0}\n", fqr.FRNumber);
                        wordWrap += string.Format("Distributor: {0}\n", fqr.CompanyName);
                        wordWrap += string.Format("Project Name: {0}\n\n", fqr.ProjectName);
                        wordWrap += string.Format("\n");
                        wordWrap += string.Format("Shipping Information:\n");
                        wordWrap += string.Format("Location Name: {0}\n", fqr.ShippingData.ShipName);
                        wordWrap += string.Format("Address Line 1: {0}\n", fqr.ShippingData.ShipAddress1);
                        wordWrap += string.Format("Address Line 2: {0}\n", fqr.ShippingData.ShipAddress2);
                        wordWrap += string.Format("City: {0}\n", fqr.ShippingData.ShipCity);
                        wordWrap += string.Format("State: {0}\n", fqr.ShippingData.ShipState);
                        wordWrap += string.Format("Zip: {0}\n", fqr.ShippingData.ShipPostalCode);
                        wordWrap += string.Format("Country: {0}\n", fqr.ShippingData.ShipCountry);

                        MessageTb.Text = wordWrap;
                    }
                    break;

                case "Freight Quote Sent":

                    Title = "Freight Quote Submitted to Quavivan";
                    SubjectTb.Text = emaildata.Subject;

                    wordWrap += string.Format("{0}\n\n", _DoNotReply);
                    wordWrap += string.Format("This notification is to inform you that the Freight Quote noted below has been submitted successfully.\n\n");
                    wordWrap += string.Format("Freight Request #: {0}\n", fqr.FRNumber);
                    wordWrap += string.Format("Freight Quote #: {0}\n", fqr.FQNumber);
                    wordWrap += string.Format("Distributor: {0}\n", fqr.CompanyName);
                    wordWrap += string.Format("Project Name: {0}\n", fqr.ProjectName);
                    wordWrap += string.Format("Carrier: {0}\n", fqr.Carrier);
                    wordWrap += string.Format("Freight Quote: {0}\n\n", fqr.FinalFreight);
                    wordWrap += string.Format("\n");
                    wordWrap += string.Format("Shipping Information:\n");
                    wordWrap += string.Format("Location Name: {0}\n", fqr.ShippingData.ShipName);
                    wordWrap += string.Format("Address Line 1: {0}\n", fqr.ShippingData.ShipAddress1);
                    wordWrap += string.Format("Address Line 2: {0}\n", fqr.ShippingData.ShipAddress2);
                    wordWrap += string.Format("City: {0}\n", fqr.ShippingData.ShipCity);
                    wordWrap += string.Format("State: {0}\n", fqr.ShippingData.ShipState);
                    wordWrap += string.Format("Zip: {0}\n", fqr.ShippingData.ShipPostalCode);
                    wordWrap += string.Format("Country: {0}\n", fqr.ShippingData.ShipCountry);

                    MessageTb.Text = wordWrap;
                    break;

                case "Freight Quote Updated":

                    Title = "Freight Quote Updated";
                    SubjectTb.Text = emaildata.Subject;
                    wordWrap += string.Format("{0}\n\n", _DoNotReply);
                    wordWrap += string.Format("This notification is to inform you that the Freight Quote noted below has been updated successfully.\n\n");
                    wordWrap += string.Format("Freight Request #: {0}\n", fqr.FRNumber);
                    wordWrap += string.Format("Freight Quote #: {0}\n", fqr.FQNumber);
                    wordWrap += string.Format("Distributor: {0}\n", fqr.CompanyName);
                    wordWrap += string.Format("Project Name: {0}\n\n", fqr.ProjectName);
                    wordWrap += string.Format("Carrier: {0}\n", fqr.Carrier);
                    wordWrap += string.Format("Freight Quote: {0}\n", fqr.FinalFreight);
                    wordWrap += string.Format("\n");
                    wordWrap += string.Format("Shipping Information:\n");
                    wordWrap += string.Format("Location Name: {0}\n", fqr.ShippingData.ShipName);
                    wordWrap += string.Format("Address Line 1: {0}\n", fqr.ShippingData.ShipAddress1);
                    wordWrap += string.Format("Address Line 2: {0}\n", fqr.ShippingData.ShipAddress2);
                    wordWrap += string.Format("City: {0}\n", fqr.ShippingData.ShipCity);
                    wordWrap += string.Format("State: {0}\n", fqr.ShippingData.ShipState);
                    wordWrap += string.Format("Zip: {0}\n", fqr.ShippingData.ShipPostalCode);
                    wordWrap += string.Format("Country: {0}\n", fqr.ShippingData.ShipCountry);
                    MessageTb.Text = wordWrap;
                    break;

            }

            // MessageTb stays empty only when no case matched, because every template writes at
            // least the _DoNotReply line; in that case the caller's own message is used as the
            // body.
            if (MessageTb.Text == string.Empty)
                MessageTb.Text = emaildata.Message;

            // Set before the automatic Send() below, so it is already in place on both the
            // immediate-send path and the manual review path.
            closeAfterSend = true;
            if (bypassUserEntry)
                Send();

        }

        /// <summary>
        /// Builds a promo code announcement, but only for users whose ManagePromoCodes permission
        /// equals 1; for anyone else, a Loaded handler closes the window as soon as it appears.
        /// </summary>
        public EmailComposer(MainWindow mw, PromoCodeDataExt pc)
        {
            _MainWindow = mw;
            if (_MainWindow.UserPermissions.ManagePromoCodes == 1)
            {
                InitializeComponent();
                UseTLSBtn.Content = mw.NS.TLS ? "TLS On" : "TLS Off";
                // The flag is always true, so the Arial font is always applied to the body.
                bool emailchange = true;

                if (emailchange)
                {
                    // All Emails must use Arial ;
                    FontFamily fontFamily = new FontFamily("Arial");
                    MessageTb.FontFamily = fontFamily;
                    UpdateLayout();
                }
                // Turn off spell check for the body;
                MessageTb.SpellCheck.IsEnabled = false;

                if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser)
                    AttachmentStack.Visibility = Visibility.Visible;
                else AttachmentStack.Visibility = Visibility.Collapsed;

                Title = "Email Promo Code";
                SMTPRow.Height = new GridLength(0);
                UpdateLayout();

                // Optional lines are added only when their fields are non-empty, so a promo code
                // with no distributor, project name or project number produces just the heading
                // and the code.
                string wordWrap = string.Format("{0}\n\n", _DoNotReply);
                wordWrap += string.Format("The following Promotional Code has been created for your use.\n\n");
                wordWrap += string.Format("Promo Code:\t\t{0}\n\n", pc.PromoCode);

                if (pc.Distributor.Company_Name != string.Empty)
                    wordWrap += string.Format("Distributor:\t\t{0}\n", pc.Distributor.Company_Name);

                if (pc.ProjectName != string.Empty)
                    wordWrap += string.Format("Project Name:\t\t{0}\n", pc.ProjectName);

                if (pc.ProjectNum != string.Empty)
                    wordWrap += string.Format("Project #:\t\t{0}\n", pc.ProjectNum);


                // When the promo code has no line items but does have a structure number other
                // than "N/A" and a quantity other than "" or "0", a single line item is built from
                // those fields so the list section below can show it.
                if (pc.PromoLineItems.Count == 0 && pc.StructureNum != "" && pc.StructureNum != "N/A" && pc.Qty != "" && pc.Qty != "0")
                {
                    // If Qty is not an integer, TryParse leaves qty at 0 and the item is still
                    // added.
                    int.TryParse(pc.Qty, out int qty);

                    // A discount containing "%" goes into the percent field and anything else into
                    // the amount field; for example, "10%" gives percent "10%" and amount "",
                    // while "25" gives amount "25" and percent "".
                    PromoLineItem rec = new PromoLineItem()
                    {
                        ItemNumber = pc.StructureNum,
                        ItemDescription = pc.ProductType,
                        ItemQty = qty,

                        ItemType = pc.ProductType,
                        ItemDiscountAmount = pc.PromoDiscount.Contains("%") ? "" : pc.PromoDiscount,
                        ItemDiscountPercent = pc.PromoDiscount.Contains("%") ? pc.PromoDiscount : ""

                    };

                    // This adds the item to the caller's promo object itself, so the caller's line
                    // item list grows by one.
                    pc.PromoLineItems.Add(rec);
                }

                if (pc.PromoLineItems.Count > 0)
                {
                    wordWrap += string.Format("\n- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n");

                    wordWrap += string.Format("{0}\n\n", "[PartNumber] Description (Discount)");
                    foreach (PromoLineItem item in pc.PromoLineItems)
                    {
                        // Percent takes precedence over amount: a percent of "10%" shows "(10%)",
                        // an amount of "25" alone shows "(-$25)", and when both are empty nothing
                        // is shown.
                        var amt =
                            $"{(item.ItemDiscountPercent != string.Empty ? $"({item.ItemDiscountPercent})" : (item.ItemDiscountAmount != string.Empty ? $"(-${item.ItemDiscountAmount})" : ""))}";

                        // For example, item "ABC" described as "Widget" with a 10% discount
                        // becomes "[ABC] Widget (10%)".
                        var li = $"[{item.ItemNumber}] {item.ItemDescription} {amt}";

                        wordWrap += string.Format("{0}\n", li);
                    }

                    wordWrap += string.Format("\n");
                    wordWrap += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\n");
                    wordWrap += string.Format("To apply these discounts in Purchase Manager, click on the Purchase Summary Tab and click the\n[Apply Promo Code] button. If you enter the correct Promo Code and the purchases meets the Promo Code criteria, the Promo Discount will be applied to the appropriate line items.\n");
                }

                // The validity line comes after the line item section and its instructions, and it
                // appears only when FromDate is set; ToDate is printed as it is, even when empty.
                if (pc.FromDate != string.Empty)
                    wordWrap += string.Format("Valid From:\t\t{0} - {1}\n", pc.FromDate, pc.ToDate);

                // To recipients are cleared and none are added, so the user has to add them before
                // sending; unlike the freight constructor, this one never sends on its own.
                ToNameVertStack.Children.Clear();
                SubjectTb.Text = "Quavivan Promo Code";
                MessageTb.Text = wordWrap;
                closeAfterSend = true;

                SubjectTb.Focus();
            }
            else Loaded += (s, e) => Close();
        }

        /// <summary>
        /// Runs after the first render, and only when _SendEnabled is set; for each list that
        /// Initialize_Recipients left empty, the toggle handler runs once to flip that panel's
        /// visibility and button background.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (_SendEnabled)
            {
                if (!_ShowCC)
                    ToggleCCBtn_Click(ToggleCCBtn, null);

                // The same handler serves both panels; it reads the sender's Tag to tell CC from
                // BCC, so passing ToggleBCCBtn selects the BCC branch.
                if (!_ShowBCC)
                    ToggleCCBtn_Click(ToggleBCCBtn, null);
            }
        }

        /// <summary>
        /// Adds a recipient row to targetStack, made of a read-only name box, a read-only address
        /// box and an X button; if either the name or the email is empty, nothing is added.
        /// </summary>
        private void AddRecipient(StackPanel targetStack, string name, string email, int minLength)
        {
            if (name != string.Empty && email != string.Empty)
            {
                // Every row after the first gets a -7 top margin, which pulls the rows closer
                // together.
                int offset = 0;
                if (targetStack.Children.Count > 0)
                    offset = -7;

                StackPanel sp = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, offset, 0, 0)
                };

                // Read-only, excluded from hit testing and left out of the tab order, so the row
                // shows its text but cannot be edited or focused.
                TextBox tbName = new TextBox()
                {
                    Text = name,
                    Width = 225,
                    Padding = new Thickness(0, 3, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    IsHitTestVisible = false,
                    IsTabStop = false
                };
                sp.Children.Add(tbName);

                TextBox tbEmail = new TextBox()
                {
                    Text = email,
                    Width = 415,
                    Padding = new Thickness(0, 3, 0, 0),
                    Margin = new Thickness(5, 0, 5, 0),
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    IsReadOnly = true,
                    IsHitTestVisible = false,
                    IsTabStop = false
                };
                sp.Children.Add(tbEmail);

                // The X button borrows the style of the DeleteBtn element declared in the window.
                Button btnX = new Button()
                {
                    Content = "X",
                    FontFamily = new FontFamily("Arial"),
                    IsEnabled = true,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(3, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Width = 15,
                    Height = 20,
                    Style = DeleteBtn.Style,
                    Tag = new List<object> { sp, targetStack }
                };
                btnX.Click += DeleteBtn_Click;
                sp.Children.Add(btnX);

                targetStack.Children.Add(sp);
            }
        }

        /// <summary>
        /// The sender's Tag ("To", "CC" or "BCC", matched case-insensitively) picks the target
        /// stack; any other tag does nothing.
        /// </summary>
        private void AddRecipientBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                Button btn = sender as Button;
                string targetField = btn.Tag.ToString();

                // Adjust these for more room;
                double nameWidth = 150;
                double addressWidth = 300;


                switch (targetField.ToUpper())
                {
                    case "TO":
                        {
                            string name = string.Empty;
                            string address = string.Empty;
                            // The prompt is modal and has two fields keyed "Name" and "Address";
                            // their values are read back through Fields after the dialog closes.
                            UI.Helpers.UserPromptWindow userEntry = new UI.Helpers.UserPromptWindow("Add (To) Email Recipient", new List<FieldType>()
                            {
                                new FieldType(){ Name = "Name", Description = "Name", FieldWidth = nameWidth, Value= string.Empty,ReadOnly=false },
                                new FieldType(){ Name = "Address", Description = "Email Address", FieldWidth = addressWidth, Value = string.Empty, ReadOnly=false }

                            }, true, true);

                            userEntry.Topmost = true;

                            userEntry.ShowDialog();
                            if (!userEntry.Cancel)
                            {
                                name = userEntry.Fields["Name"].Value;
                                address = userEntry.Fields["Address"].Value;



                                // Only a row is added to the UI here; the ToList string list that
                                // Initialize_Recipients fills is not updated.
                                AddRecipient(ToNameVertStack, name, address, 7);
                            }
                        }
                        break;

                    case "CC":
                        {
                            string name = string.Empty;
                            string address = string.Empty;
                            UI.Helpers.UserPromptWindow userEntry = new UI.Helpers.UserPromptWindow("Add (CC) Email Recipient", new List<FieldType>()
                            {
                                new FieldType(){ Name = "Name", Description = "Name", FieldWidth = nameWidth, Value= string.Empty,ReadOnly=false },
                                new FieldType(){ Name = "Address", Description = "Email Address", FieldWidth = addressWidth, Value = string.Empty, ReadOnly=false }

                            }, true, true);

                            userEntry.Topmost = true;

                            userEntry.ShowDialog();
                            if (!userEntry.Cancel)
                            {
                                name = userEntry.Fields["Name"].Value;
                                address = userEntry.Fields["Address"].Value;



                                // If the prompt leaves either field empty, AddRecipient silently
                                // skips the entry.
                                AddRecipient(CCNameVertStack, name, address, 7);
                            }
                        }
                        break;

                    case "BCC":
                        {
                            string name = string.Empty;
                            string address = string.Empty;
                            UI.Helpers.UserPromptWindow userEntry = new UI.Helpers.UserPromptWindow("Add (BCC) Email Recipient", new List<FieldType>()
                            {
                                new FieldType(){ Name = "Name", Description = "Name", FieldWidth = nameWidth, Value= string.Empty,ReadOnly=false },
                                new FieldType(){ Name = "Address", Description = "Email Address", FieldWidth = addressWidth, Value = string.Empty, ReadOnly=false }

                            }, true, true);

                            userEntry.Topmost = true;

                            userEntry.ShowDialog();
                            if (!userEntry.Cancel)
                            {
                                name = userEntry.Fields["Name"].Value;
                                address = userEntry.Fields["Address"].Value;



                                AddRecipient(BCCNameVertStack, name, address, 7);
                            }
                        }
                        break;


                }


            }
        }

        /// <summary>
        /// Removes a recipient row by reading its X button's Tag: item 0 is the row and item 1 is
        /// the stack that contains it.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is List<object>)
            {
                Button btn = sender as Button;
                List<object> tag = btn.Tag as List<object>;

                StackPanel targetStack = null;
                StackPanel nameStack = null;

                if (tag[0] is StackPanel)
                    targetStack = tag[0] as StackPanel;

                if (tag[1] is StackPanel)
                    nameStack = tag[1] as StackPanel;

                // Nothing is removed unless both Tag items are StackPanels.
                if (nameStack != null && targetStack != null)
                {
                    // Original Stack
                    nameStack.Children.Remove(targetStack);
                }

            }
        }

        /// <summary>
        /// Each stack is cleared, then refilled from its list in EmailData; each recipient is
        /// stored as "name|address" in the matching string list and also added as a row.
        /// </summary>
        private void Initialize_Recipients(EmailData emaildata)
        {
            ToNameVertStack.Children.Clear();
            if (emaildata.ToList.Count > 0)
            {
                foreach ((string, string) recipient in emaildata.ToList)
                {
                    ToList.Add($"{recipient.Item1}|{recipient.Item2}");

                    // A recipient with an empty name or address still goes into ToList but gets no
                    // visible row, because AddRecipient skips such entries.
                    AddRecipient(ToNameVertStack, recipient.Item1, recipient.Item2, 7);
                }
            }

            CCNameVertStack.Children.Clear();
            if (emaildata.CCList.Count > 0)
            {
                // A non-empty CC list sets _ShowCC, so Window_ContentRendered leaves the CC panel
                // alone instead of toggling it.
                _ShowCC = true;
                foreach ((string, string) recipient in emaildata.CCList)
                {
                    // Original List;
                    CCList.Add($"{recipient.Item1}|{recipient.Item2}");

                    AddRecipient(CCNameVertStack, recipient.Item1, recipient.Item2, 7);
                }
            }

            BCCNameVertStack.Children.Clear();
            if (emaildata.BCCList.Count > 0)
            {
                // Likewise, a non-empty BCC list sets _ShowBCC, which stops the BCC panel from
                // being toggled after rendering.
                _ShowBCC = true;
                foreach ((string, string) recipient in emaildata.BCCList)
                {
                    // Original List;
                    BCCList.Add($"{recipient.Item1}|{recipient.Item2}");

                    AddRecipient(BCCNameVertStack, recipient.Item1, recipient.Item2, 7);
                }
            }
        }

        /// <summary>
        /// Loads delivery data, install data or both for a purchase and sets them on the object
        /// that was passed in; newPurchase refers to that same object, which is then returned.
        /// </summary>
        PurchasesExt GetDeliveryOrInstallData(PurchasesExt purchase, bool getDelivery, bool getInstall)
        {
            PurchasesExt newPurchase = purchase;

            if (getDelivery)
            {
                newPurchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", newPurchase.PurchaseID);
                // Keeps calling the lookup until it returns non-null, with a ThreadDelay pause
                // between attempts; there is no cap on attempts, so the method returns only once
                // the data is available.
                while (newPurchase.DeliveryData == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    newPurchase.DeliveryData = GALMELIN_Operations.GetDeliveryDataByPurchaseID("PurchasesDelivery", newPurchase.PurchaseID);
                }
            }

            if (getInstall)
            {
                newPurchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", newPurchase.PurchaseID);
                // Install data is loaded after delivery data and uses the same retry loop, so a
                // call that asks for both waits for each lookup in turn.
                while (newPurchase.InstallData == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    newPurchase.InstallData = GALMELIN_Operations.GetInstallDataByPurchaseID("PurchasesInstall", newPurchase.PurchaseID);
                }
            }

            return newPurchase;
        }

        /// <summary>
        /// Lets the user pick one file and adds it to the attachments if it keeps the total within
        /// 20,000,000 bytes, is not already attached and has no blocked extension.
        /// </summary>
        private void AddAttachmentBtn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fd = new Microsoft.Win32.OpenFileDialog();
            fd.Multiselect = false;
            fd.ShowDialog();

            // Cancelling the dialog leaves FileName empty, so nothing happens.
            if (fd.FileName != null && fd.FileName != string.Empty)
            {
                FileInfo fi = new FileInfo(fd.FileName);

                // 20E6 is 20,000,000 bytes; for example, with 15,000,000 already attached, a
                // 6,000,000-byte file makes 21,000,000 and is rejected.
                if (_TotalAttachmentSize + fi.Length <= 20E6) // 20MB limit;
                {
                    // The full path is the key, so the same file picked twice is rejected, while
                    // two different files that share a name are both accepted.
                    if (!_AttachedFilesDictionary.ContainsKey(fi.FullName) && File.Exists(fd.FileName))
                    {
                        ///  Checking for executable file types
                        List<string> NotAllowedExtensions = new List<string>() { ".EXE", ".COM", ".BAT", ".XLM", ".8CK", ".RUN", ".FRS", ".APP" };

                        // Upper-casing the extension makes the check case-insensitive, so ".exe"
                        // is blocked; a file without an extension gives "" and is allowed.
                        string fileNameExt = fi.Extension.ToUpper();
                        if (!NotAllowedExtensions.Contains(fileNameExt))
                        {
                            // The whole file is read into memory here, and its bytes are stored in
                            // the attachment record.
                            MemoryStream ms = new MemoryStream(File.ReadAllBytes(fd.FileName));

                            AttachmentData att = new AttachmentData()
                            {
                                Filename = fi.Name,
                                FullPath = fi.FullName,
                                FileSize = fi.Length,
                                ByteArray = ms.ToArray()
                            };

                            // The running total and the dictionary are updated together; the other
                            // attachment actions read and reset both.
                            _TotalAttachmentSize += fi.Length;
                            _AttachedFilesDictionary.Add(fi.FullName, att);

                            // Updates the count label and the size label after each successful
                            // add.
                            AttTb.Text = _AttachedFilesDictionary.Count().ToString();
                            AttSizeTb.Text = $"({StringHelper.Strings.GetFileSizeTextFromLength(_TotalAttachmentSize)})";

                            // Opacity 1 is the marker for the enabled state, so the View and
                            // Remove All buttons are enabled after the first attachment is added.
                            if (ViewAttachmentBtn.Opacity != 1)
                            {
                                ViewAttachmentBtn.Opacity = 1;
                                ViewAttachmentBtn.IsEnabled = true;
                                RemoveAllAttachmentsBtn.Opacity = 1;
                                RemoveAllAttachmentsBtn.IsEnabled = true;
                            }

                            if (_AttachedFilesDictionary.Count == 0)
                            {
                                ViewAttachmentBtn.Opacity = 0.4;
                                ViewAttachmentBtn.IsEnabled = false;
                                RemoveAllAttachmentsBtn.Opacity = 0.4;
                                RemoveAllAttachmentsBtn.IsEnabled = false;
                                _TotalAttachmentSize = 0;
                                AttTb.Text = "0";
                            }


                        }
                        else
                        {
                            MessageBox.Show($"Cannot add the file {fi.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(fi.Length)}) because\nexecutable file types are not allowed.", "Executable File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    else MessageBox.Show($"Cannot add the file {fi.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(fi.Length)}) because\nit is already in the attachment list.", "Attachment File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show($"Cannot add the file {fi.Name} ({Utilities.Utilities.GetFileSizeTextFromLength(fi.Length)}) because\ndoing so will exceed the 20MB file limit", "File Limit Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Opens the attachments window on the current dictionary and total, then takes back
        /// whatever dictionary and total it ends with, since the user may have removed files there.
        /// </summary>
        private void ViewAttachmentBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_AttachedFilesDictionary.Count > 0)
            {
                EmailAttachmentsWindow eaw = new EmailAttachmentsWindow(_AttachedFilesDictionary, _TotalAttachmentSize);
                eaw.ShowDialog();

                _AttachedFilesDictionary = eaw.AttachedFilesDictionary;
                _TotalAttachmentSize = eaw.TotalAttachmentSize;
                AttTb.Text = _AttachedFilesDictionary.Count().ToString();
                AttSizeTb.Text = $"({StringHelper.Strings.GetFileSizeTextFromLength(_TotalAttachmentSize)})";
                // If every attachment was removed, the View and Remove All buttons are dimmed to
                // 0.4 opacity and disabled, the opposite of what AddAttachmentBtn_Click sets.
                if (_AttachedFilesDictionary.Count == 0)
                {
                    ViewAttachmentBtn.Opacity = 0.4;
                    ViewAttachmentBtn.IsEnabled = false;
                    RemoveAllAttachmentsBtn.Opacity = 0.4;
                    RemoveAllAttachmentsBtn.IsEnabled = false;

                }

            }
        }

        /// <summary>
        /// Resets the composer by clearing all three recipient stacks, the subject and the body,
        /// emptying the attachment dictionary and setting the total to zero, then focusing the
        /// subject.
        /// </summary>
        private void ClearEmail()
        {
            ToNameVertStack.Children.Clear();
            CCNameVertStack.Children.Clear();
            BCCNameVertStack.Children.Clear();

            List<TextBox> txbList = new List<TextBox>()
            {
                  SubjectTb, MessageTb,
            };

            foreach (TextBox TextBox in txbList)
            {
                TextBox.Text = string.Empty;
            }

            // The dictionary and _TotalAttachmentSize are reset together so the 20MB check in
            // AddAttachmentBtn_Click starts again from zero.
            _AttachedFilesDictionary.Clear();
            _TotalAttachmentSize = 0;
            AttTb.Text = "0";
            AttSizeTb.Text = "(0 Bytes)";
            SubjectTb.Focus();
        }

        /// <summary>
        /// The button's background string holds the on/off state: "#FFEBEBEB" switches to
        /// "#FFFFCE29" and shows the panel, and "#FFFFCE29" switches back and hides it; any other
        /// background does nothing.
        /// </summary>
        private void ToggleCCBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = (Button)sender;
                string tooltip = btn.ToolTip.ToString();
                string type = btn.Tag.ToString().ToUpper();
                string background = btn.Background.ToString();
                switch (type)
                {
                    case "CC":
                        switch (background)
                        {
                            case "#FFEBEBEB":
                                {
                                    btn.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFFFCE29");
                                    CCStack.Visibility = Visibility.Visible;

                                    // Both directions clear every recipient row in the panel, so
                                    // showing or hiding CC drops any CC entries that were already
                                    // listed.
                                    CCNameVertStack.Children.Clear();
                                }
                                break;

                            case "#FFFFCE29":
                                {
                                    btn.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                                    CCStack.Visibility = Visibility.Collapsed;
                                    CCNameVertStack.Children.Clear();
                                }
                                break;
                        }

                        break;

                    // The BCC branch mirrors the CC branch, using BCCStack and BCCNameVertStack.
                    case "BCC":

                        switch (background)
                        {
                            case "#FFEBEBEB":
                                {
                                    btn.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFFFCE29");
                                    BCCStack.Visibility = Visibility.Visible;
                                    BCCNameVertStack.Children.Clear();
                                }
                                break;

                            case "#FFFFCE29":
                                {
                                    btn.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
                                    BCCStack.Visibility = Visibility.Collapsed;
                                    BCCNameVertStack.Children.Clear();
                                }
                                break;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Clears the email only after the user confirms with Yes; answering No leaves everything
        /// as it is.
        /// </summary>
        private void NewEmailBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show($"Clear and Compose and new email?", "New", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                ClearEmail();
            }
        }

        /// <summary>
        /// The spell check state and the button label are flipped separately; the new label is
        /// based on the current label text, not on IsEnabled.
        /// </summary>
        private void ToggleSpellCheckBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageTb.SpellCheck.IsEnabled = !MessageTb.SpellCheck.IsEnabled;
            if (ToggleSpellCheckBtn.Content.ToString() == "Spell Check On")
            {
                ToggleSpellCheckBtn.Content = "Spell Check Off";
            }
            else ToggleSpellCheckBtn.Content = "Spell Check On";

        }

        /// <summary>
        /// Switches the TLS button label between "TLS On" and "TLS Off"; nothing else is changed
        /// here.
        /// </summary>
        private void UseSSLBtn_Click(object sender, RoutedEventArgs e)
        {
            if (UseTLSBtn.Content.ToString() == "TLS Off")
            {
                UseTLSBtn.Content = "TLS On";
            }
            else UseTLSBtn.Content = "TLS Off";
        }
    }
}
