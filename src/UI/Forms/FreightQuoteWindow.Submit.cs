/*
 * Runs the freight request and quote form's submit flow and its helper controls. SubmitBtn_Click
 * validates the form with ValidateFRQ, builds a record, and looks up the trimmed FR number text in
 * _ReportLinetems. A changed existing record is updated and a new one is created, then the user
 * may print a PDF and open an email composer, the form is cleared and the list is reloaded through
 * PopulateFreightQuoteDatabase(1). The other handlers copy text into paired boxes, set the
 * _ActiveSort and _SortDirection fields that the reload reads, toggle calendar popups and write
 * picked dates as month/day/year. One handler copies every loaded record to the clipboard as
 * tab-separated text.
 */
namespace PurchaseManager.UI.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Globalization;
    using System.IO;
    using Utilities;
    using DataStructures;
    using System.Printing;
    using SQLTables;

    /// <summary>
    /// Interaction logic for FreightQuoteWindow.xaml
    /// </summary>
    public partial class FreightQuoteWindow : Window
    {
        #region Button Events

        /// <summary>
        /// Returns true only when a company and a distributor contact are selected, a state is
        /// chosen, the state territory, city, zip and country boxes are non-empty, and the order
        /// amount parses above zero. On failure it paints every missing field's border red and
        /// switches the tab control to the page that holds a gap. The FQ number and final freight
        /// rule only colours a border. It has no part in the result, which the first condition
        /// alone decides.
        /// </summary>
        private bool ValidateFRQ()
        {
            // Runs before any border is painted, so the red markings set below are added after
            // whatever ClearValidationFRQ resets.
            ClearValidationFRQ();

            // Dollar signs and thousands separators are stripped before parsing with the current
            // culture, so "$1,250.00" becomes "1250.00" and parses to 1250. Text that still fails
            // to parse leaves 0, which fails the OrderAmount > 0 requirement.
            double.TryParse(this.OrderAmountTb.Text.Trim().Replace("$", "").Replace(",", ""), out double OrderAmount);
            double.TryParse(this.FQAmountTb.Text.Trim().Replace("$", "").Replace(",", ""), out double FrightAmount);
            // A blank or unparseable final freight box parses to 0, and the FQ number rule below
            // treats 0 as missing.
            double.TryParse(this.FinalFreightTb.Text.Trim().Replace("$", "").Replace(",", ""), out double FinalFrightAmount);



            // All of these must hold at once for the form to pass. The contact check here needs a
            // selected contact, and a typed email alone does not satisfy it.
            if ((this.CompanyNameCb.SelectedIndex != -1 && this.cbDistributorContact.SelectedIndex != -1 && this.StateTerritoryTb.Text != string.Empty && OrderAmount > 0 && this.CityTb.Text != string.Empty  &&
                (this.StateCb.SelectedIndex != -1 && this.ZipTb.Text != string.Empty && this.CountryTb.Text != string.Empty))) { return true; }
            else
            {
                // When any address field is missing, the tab control switches to the address page
                // (index 1) so the red borders set below are visible.
                if (!(this.CityTb.Text != string.Empty && this.StateTerritoryTb.Text != string.Empty && this.StateCb.SelectedIndex != -1 && this.ZipTb.Text != string.Empty && this.CountryTb.Text != string.Empty))
                {
                    this.FreightTabControl.SelectedIndex = 1;
                }
                if (this.CityTb.Text == string.Empty) { this.CityTb.BorderBrush = Brushes.Red; }
                if (this.StateCb.SelectedIndex == -1) { this.StateCbBorder.BorderBrush = Brushes.Red; }
                if (this.ZipTb.Text == string.Empty) { this.ZipTb.BorderBrush = Brushes.Red; }
                if (this.CountryTb.Text == string.Empty) { this.CountryTb.BorderBrush = Brushes.Red; }
                

                // This switch runs after the address check, so it wins when both groups have gaps.
                // A missing city plus a zero order amount first selects tab 1, then ends on tab 0.
                if (!(this.CompanyNameCb.SelectedIndex != -1 && this.StateTerritoryTb.Text != string.Empty && OrderAmount > 0))
                {
                    this.FreightTabControl.SelectedIndex = 0;
                }
                if (this.CompanyNameCb.SelectedIndex == -1) { this.CompanyNameBorder.BorderBrush = Brushes.Red; }
                if (this.StateTerritoryTb.Text == string.Empty) { this.StateTerritoryTb.BorderBrush = Brushes.Red; }
                // Covers both zero or negative amounts and text that failed to parse, because a
                // failed parse leaves the value at 0.
                if (OrderAmount <= 0) { this.OrderAmountTb.BorderBrush = Brushes.Red; }



                // A final freight value is only flagged when an FQ number has been entered. A
                // request without a quote number can leave the final freight box blank.
                if (this.FQNumberTb.Text != string.Empty && FinalFrightAmount == 0)
                {
                    this.FinalFreightTb.BorderBrush = Brushes.Red;
                }



                // Both contact borders turn red only when no contact is selected and the email box
                // is also empty. A selected contact or a typed email suppresses the marking, yet
                // the method still returns false without a selected contact.
                if (this.cbDistributorContact.SelectedIndex == -1 && this.ContactEmailTb.Text == string.Empty) { this.ContactSelectionBorder.BorderBrush = Brushes.Red;
                    this.ContactEmailBorder.BorderBrush = Brushes.Red;
                }

                // Every failing path returns false here, after all applicable borders and the tab
                // switch have been set.
                return false;
            }
        }


        /// <summary>
        /// Handles the Click event of the SubmitBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            // Verbose is fixed to false in this method, so each Speech.Say status line below is
            // skipped unless this value is changed.
            bool Verbose = false;

            // When _MainWindow.NS is null, the method sets ErrorMessage and returns before
            // validation, so nothing is saved, printed or emailed. Later steps read FRName and
            // FREmail from NS for the email CC entry.
            if (this._MainWindow.NS == null)
            {
                this.ErrorMessage = "GetNotificationSettings Error. Unable to connect to the Quavivan database server.";
                return;
            }


            // Runs before ValidateFRQ, which parses OrderAmountTb, so validation sees whatever
            // CalcOrderAmountTb leaves in that box.
            this.CalcOrderAmountTb();

            if (this.ValidateFRQ())
            {
                // The record is built from the current form contents. A blank FRNumber on it is
                // filled from the trimmed FR number box, so the comparison and save below use the
                // same key that the dictionary lookup uses.
                FreightQuoteRecordExt FRQRecord = this.CreateFreightQuoteRecord();
                if (FRQRecord.FRNumber == string.Empty)
                    FRQRecord.FRNumber =this.FRNumberTb.Text.Trim();

                // The trimmed FR number text is the key into _ReportLinetems. A hit means an
                // existing record goes to the update path, and a miss goes to the create path
                // below. ValidateFRQ has already required a company, so one of the two branches
                // runs on every valid submit.
                if (this.CompanyNameCb.SelectedIndex != -1 && this._ReportLinetems.ContainsKey(this.FRNumberTb.Text.Trim()))
                {
                    // The stored ID is copied onto the new record so UpdateFreightQuote receives
                    // the same ID as the loaded record.
                    FRQRecord.ID = this._ReportLinetems[this.FRNumberTb.Text.Trim()].ID;

                    // Parts are compared by position: the counts must match, then each index must
                    // agree on part number, description and quantity. The same two parts saved in
                    // swapped order count as a change.
                    bool PurchasesPartsMatch = true;
                    if (FRQRecord.PurchasesPartsList.Count != this._ReportLinetems[this.FRNumberTb.Text.Trim()].PurchasesPartsList.Count)
                    {
                        PurchasesPartsMatch = false;
                    }
                    else if (FRQRecord.PurchasesPartsList.Count != 0)
                    {
                        // Both lists have the same count here, so indexing the stored list with
                        // LinetemCounter stays in range for every pass of the loop.
                        List<PurchasesPartsExt> LinetemList = this._ReportLinetems[this.FRNumberTb.Text.Trim()].PurchasesPartsList;

                        int LinetemCounter = 0;
                        foreach (PurchasesPartsExt PartsTab in FRQRecord.PurchasesPartsList)
                        {
                            if (PartsTab.PartNumber != LinetemList[LinetemCounter].PartNumber ||
                                PartsTab.Description != LinetemList[LinetemCounter].Description ||
                                PartsTab.Qty !=  LinetemList[LinetemCounter].Qty
                                )
                            {
                                PurchasesPartsMatch = false;
                                break;
                            }
                            LinetemCounter++;
                        }
                    }

                    // Design tab rows are compared the same positional way, on structure number,
                    // quantity and DT_Counts.CurrentRetailPrice only. Other fields on a row do not
                    // trigger an update.
                    bool DesignTabInfoMatch = true;
                    if (FRQRecord.DesignTabInfoList.Count != this._ReportLinetems[this.FRNumberTb.Text.Trim()].DesignTabInfoList.Count)
                    {
                        DesignTabInfoMatch = false;
                    }
                    else if (FRQRecord.DesignTabInfoList.Count != 0)
                    {
                        List<DesignTabInformation> LinetemList = this._ReportLinetems[this.FRNumberTb.Text.Trim()].DesignTabInfoList;

                        int LinetemCounter = 0;
                        foreach (DesignTabInformation Linetem in FRQRecord.DesignTabInfoList)
                        {
                            if (Linetem.StructureNumber != LinetemList[LinetemCounter].StructureNumber ||
                                Linetem.Qty != LinetemList[LinetemCounter].Qty ||
                                Linetem.DT_Counts.CurrentRetailPrice != LinetemList[LinetemCounter].DT_Counts.CurrentRetailPrice
                                )
                            {
                                DesignTabInfoMatch = false;
                                break;
                            }
                            LinetemCounter++;
                        }
                    }

                    // Ship-to data counts as unchanged only when all nine shipping and contact
                    // fields are equal to the stored values.
                    bool SameShipTo = true;
                    Shipping ShipData = this._ReportLinetems[this.FRNumberTb.Text.Trim()].ShippingData;
                    if (FRQRecord.ShippingData.ShipName != ShipData.ShipName ||
                        FRQRecord.ShippingData.ShipAddress1 != ShipData.ShipAddress1 ||
                        FRQRecord.ShippingData.ShipAddress2 != ShipData.ShipAddress2 ||
                        FRQRecord.ShippingData.ShipCity != ShipData.ShipCity ||
                        FRQRecord.ShippingData.ShipState != ShipData.ShipState ||
                        FRQRecord.ShippingData.ShipPostalCode != ShipData.ShipPostalCode ||
                        FRQRecord.ShippingData.ShipCountry != ShipData.ShipCountry ||
                        FRQRecord.ShippingData.ContactName != ShipData.ContactName ||
                        FRQRecord.ShippingData.ContactPhone != ShipData.ContactPhone
                        ) { SameShipTo = false; }

                    // Any difference in these record fields, or any of the three flags above set
                    // to false, sends the record to the update path. When nothing differs, the
                    // else branch below skips saving and leaves the form as it is.
                    if (FRQRecord.CompanyName != this._ReportLinetems[this.FRNumberTb.Text.Trim()].CompanyName ||
                        FRQRecord.CompanyAbbrev != this._ReportLinetems[this.FRNumberTb.Text.Trim()].CompanyAbbrev ||
                        FRQRecord.CompanyAccountNum != this._ReportLinetems[this.FRNumberTb.Text.Trim()].CompanyAccountNum ||
                        FRQRecord.StateTerritory != this._ReportLinetems[this.FRNumberTb.Text.Trim()].StateTerritory ||
                        FRQRecord.FRNumber != this._ReportLinetems[this.FRNumberTb.Text.Trim()].FRNumber ||
                        FRQRecord.FQNumber != this._ReportLinetems[this.FRNumberTb.Text.Trim()].FQNumber ||
                        FRQRecord.ProjectName != this._ReportLinetems[this.FRNumberTb.Text.Trim()].ProjectName ||
                        FRQRecord.PurchaseID != this._ReportLinetems[this.FRNumberTb.Text.Trim()].PurchaseID ||
                        FRQRecord.OrderID != this._ReportLinetems[this.FRNumberTb.Text.Trim()].OrderID ||
                        FRQRecord.Date != this._ReportLinetems[this.FRNumberTb.Text.Trim()].Date ||
                        FRQRecord.Carrier != this._ReportLinetems[this.FRNumberTb.Text.Trim()].Carrier ||
                        FRQRecord.OrderAmount != this._ReportLinetems[this.FRNumberTb.Text.Trim()].OrderAmount ||
                        FRQRecord.FQAmount != this._ReportLinetems[this.FRNumberTb.Text.Trim()].FQAmount ||
                        FRQRecord.FinalFreight != this._ReportLinetems[this.FRNumberTb.Text.Trim()].FinalFreight ||
                        FRQRecord.Notes != this._ReportLinetems[this.FRNumberTb.Text.Trim()].Notes ||
                        SameShipTo == false ||
                        PurchasesPartsMatch == false ||
                        DesignTabInfoMatch == false
                        )
                    {
                        // The label depends only on whether an FQ number is present. It is used in
                        // the speech text and in the print and email prompt titles.
                        string FRParent = "Freight Request";
                        if (FRQRecord.FQNumber != string.Empty)
                            FRParent = "Freight Quote";

                        if (Verbose)
                            Speech.Say(string.Format("Updating existing {0} {1}", FRParent, this.FRNumberTb.Text.Trim()), 1);

                        // Writes the changed record before any prompts appear, so declining print
                        // or email does not undo the update.
                        GALMELIN_Operations.UpdateFreightQuote("FreightQuotes", FRQRecord);

                        // Users whose UserClass matches this string, compared case-insensitively,
                        // are asked whether to print and whether to email. Every other user goes
                        // to the else branch, which always creates the PDF and never shows the
                        // prompts.
                        if (this._MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                        {
                            string QuestionText = string.Format("Print a copy of the {0}?", FRParent);
                            MessageBoxResult DoPrint = MessageBox.Show(QuestionText, string.Format("Print {0}", FRParent), MessageBoxButton.YesNo, MessageBoxImage.Question);

                            if (DoPrint == MessageBoxResult.Yes)
                            {
                                // The amount passed to CreateLegacyFRPDF is parsed from
                                // FinalFreightTb, not OrderAmountTb, with "$" and "," stripped.
                                // Text that fails to parse passes 0.
                                double OrderAmount;
                                double.TryParse(this.FinalFreightTb.Text.Trim().Replace("$", "").Replace(",", ""), out OrderAmount);

                                PDFFunctions.CreateLegacyFRPDF(this._MainWindow, this._Distributor, FRQRecord, OrderAmount);
                            }

                            // The same MessageBoxResult variable is reused for the email question.
                            // The print answer has already been acted on, so overwriting it is
                            // harmless.
                            QuestionText = string.Format("Email the {0}?", FRParent);
                            DoPrint = MessageBox.Show(QuestionText, string.Format("Email {0}", FRParent), MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (DoPrint == MessageBoxResult.Yes)
                            {
                                bool DoEmail = true;

                                if (DoEmail = true)
                                {
                                    // Distributor data is loaded on demand when the company list
                                    // is empty, so the DistributorContacts lookup below has data
                                    // to check.
                                    if (this._MainWindow.DistributorCompanies.Count == 0)
                                        this._MainWindow.LoadDistributorData();

                                    // Email is only offered when DistributorContacts has a key
                                    // equal to the record's company name. Otherwise the email step
                                    // silently does nothing.
                                    if (this._MainWindow.DistributorContacts.ContainsKey(FRQRecord.CompanyName))
                                    {
                                        // The contact's display text is taken from the combo box's
                                        // shown item. ValidateFRQ required a selection, so
                                        // SelectedIndex is valid for the Items index on the next
                                        // lines.
                                        string Contact = this.cbDistributorContact.SelectionBoxItem.ToString();
                                        string ContactFirst = string.Empty;
                                        string ContactLast = string.Empty;

                                        string Email = this.ContactEmailTb.Text.Trim();

                                        DistributorContactExt DC =  (this.cbDistributorContact.Items[this.cbDistributorContact.SelectedIndex] as ComboBoxItem).Tag as DistributorContactExt;
                                        string ContactID = DC.ContactID.ToString();

                                        // The name is split on single spaces and only the first
                                        // two pieces are kept. "Mary Ann Smith" gives first "Mary"
                                        // and last "Ann". A one-word name such as "Jordan" leaves
                                        // ContactFirst empty, which blocks the email below.
                                        if (Contact.Contains(" "))
                                        {
                                            List<string> Split = Contact.Split(' ').ToList();

                                            ContactFirst = Split[0].Trim();
                                            ContactLast = Split[1].Trim();
                                        }

                                        // An email is composed only when the contact name has a
                                        // first part and the email box is non-empty.
                                        if (ContactFirst != string.Empty && Email != string.Empty)
                                        {
                                            // The To entry pairs the full contact display text
                                            // with the typed email. The single CC entry comes from
                                            // FRName and FREmail on _MainWindow.NS.
                                            DataStructures.EmailData WPEmailData = new DataStructures.EmailData()
                                            {
                                                ToList = new List<(string name, string address)> { (Contact, Email) },
                                                CCList = new List<(string name, string address)> { (this._MainWindow.NS.FRName, this._MainWindow.NS.FREmail) }
                                            };

                                            // The subject uses "Quote" only when an FQ number
                                            // exists and FinalFreight is above zero. An FQ number
                                            // with zero final freight keeps the "Request" subject
                                            // even though FRParent above says "Freight Quote".
                                            WPEmailData.Subject = "Freight Request Updated";
                                            if (FRQRecord.FQNumber != string.Empty && FRQRecord.FinalFreight > 0)
                                            {
                                                WPEmailData.Subject = "Freight Quote Updated";
                                            }



                                            // The composer receives the record, the prepared
                                            // addresses and subject, and the currently selected
                                            // company filter. Inside this branch the user-class
                                            // check below is already known to match, so the dialog
                                            // is shown.
                                            EmailComposer WEmailComposer = new EmailComposer(this._MainWindow, FRQRecord, WPEmailData, string.Empty, this._SelectedCompany);
                                            if (this._MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                                WEmailComposer.ShowDialog();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // This path for other user classes asks no questions. It always builds
                            // the PDF from the parsed final freight amount, where unparseable text
                            // gives 0.
                            double OrderAmount;
                            double.TryParse(this.FinalFreightTb.Text.Trim().Replace("$", "").Replace(",", ""), out OrderAmount);
                            PDFFunctions.CreateLegacyFRPDF(this._MainWindow, this._Distributor, FRQRecord, OrderAmount);

                            // Loads distributor data on demand, as the prompted path does, before
                            // the contact lookup.
                            if (this._MainWindow.DistributorCompanies.Count == 0)
                                this._MainWindow.LoadDistributorData();

                            // The contact, name split and email rules here match the prompted path
                            // above.
                            if (this._MainWindow.DistributorContacts.ContainsKey(FRQRecord.CompanyName))
                            {
                                string Contact = this.cbDistributorContact.SelectionBoxItem.ToString();
                                string ContactFirst = string.Empty;
                                string ContactLast = string.Empty;

                                string Email = this.ContactEmailTb.Text.Trim();

                                DistributorContactExt DC = (this.cbDistributorContact.Items[this.cbDistributorContact.SelectedIndex] as ComboBoxItem).Tag as DistributorContactExt;
                                string ContactID = DC.ContactID.ToString();

                                if (Contact.Contains(" "))
                                {
                                    List<string> Split = Contact.Split(' ').ToList();

                                    ContactFirst = Split[0].Trim();
                                    ContactLast = Split[1].Trim();
                                }

                                // Needs a first name part from the contact text and a non-empty
                                // email, as above.
                                if (ContactFirst != string.Empty && Email != string.Empty)
                                {
                                    DataStructures.EmailData WPEmailData = new DataStructures.EmailData()
                                    {
                                        ToList = new List<(string name, string address)> { (Contact, Email) },
                                        CCList = new List<(string name, string address)> { (this._MainWindow.NS.FRName, this._MainWindow.NS.FREmail) }
                                    };

                                    WPEmailData.Subject = "Freight Request Updated";
                                    if (FRQRecord.FQNumber != string.Empty && FRQRecord.FinalFreight > 0)
                                    {
                                        WPEmailData.Subject = "Freight Quote Updated";
                                    }



                                    // The user-class check is false on this path, so the composer
                                    // is constructed but ShowDialog is not called.
                                    EmailComposer WEmailComposer = new EmailComposer(this._MainWindow, FRQRecord, WPEmailData, string.Empty, this._SelectedCompany);
                                    if (this._MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                        WEmailComposer.ShowDialog();
                                }
                            }
                        }


                        // Clears the form only after the update and any print or email steps have
                        // finished, because those steps read the form's text boxes and contact
                        // selection.
                        this.ClearFreightQuote(true);

                        // For the matching user class, the distributor filter goes back to its
                        // first entry and _SelectedCompany is set to "All" before the list reload.
                        if (this._MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                        {
                            cbDistributors.SelectedIndex = 0;
                            this._SelectedCompany = "All";
                        }

                        // Reloads the list with the same argument every handler in this class
                        // passes, so the saved change appears.
                        this.PopulateFreightQuoteDatabase(1);

                        // When the DebugBeep setting is on, two short tones (700 Hz, then 1100 Hz,
                        // 39 ms each) signal a completed save.
                        if (PDU.Instance.DebugBeep)
                        {
                            System.Console.Beep(700, 39);
                            System.Console.Beep(1100, 39);
                        }

                    }
                    else
                    {
                        // With no differences found, nothing is saved and the form is not cleared,
                        // so the user's entries stay in place.
                        if (Verbose)
                            Speech.Say(string.Format("No changes found. Update cancelled."), 1);
                    }
                }
                else if (this.CompanyNameCb.SelectedIndex != -1 && !this._ReportLinetems.ContainsKey(this.FRNumberTb.Text.Trim()))
                {
                    // The create path is taken when the FR number is not yet a key in
                    // _ReportLinetems. Unlike the update path, every user gets the print and email
                    // prompts here. Only showing the composer depends on the user class.
                    string FRParent = "Freight Request";
                    if (FRQRecord.FQNumber != string.Empty)
                        FRParent = "Freight Quote";

                    if (Verbose)
                        Speech.Say(string.Format("Creating a new {0}", FRParent), 1);


                    //// Create Data to print
                    GALMELIN_Operations.CreateFreightQuote("FreightQuotes", FRQRecord);

                    // The print prompt appears after CreateFreightQuote has already stored the
                    // record, so answering No only skips the PDF.
                    string QuestionText = string.Format("Print a copy of the {0}?", FRParent);
                    MessageBoxResult DoPrint = MessageBox.Show(QuestionText, string.Format("Print {0}", FRParent), MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (DoPrint == MessageBoxResult.Yes)
                    {
                        // As on the update path, the PDF amount is parsed from FinalFreightTb with
                        // "$" and "," removed, and a failed parse passes 0.
                        double OrderAmount;
                        double.TryParse(this.FinalFreightTb.Text.Trim().Replace("$", "").Replace(",", ""), out OrderAmount);

                        PDFFunctions.CreateLegacyFRPDF(this._MainWindow, this._Distributor, FRQRecord, OrderAmount);
                    }

                    QuestionText = string.Format("Email the {0}?", FRParent);

                    DoPrint = MessageBox.Show(QuestionText, string.Format("Email {0}", FRParent), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (DoPrint == MessageBoxResult.Yes)
                    {
                        bool DoEmail = true;

                        if (DoEmail = true)
                        {
                            // Distributor data is loaded when the company list is empty, before
                            // DistributorContacts is checked for the record's company name.
                            if (this._MainWindow.DistributorCompanies.Count == 0)
                                this._MainWindow.LoadDistributorData();

                            if (this._MainWindow.DistributorContacts.ContainsKey(FRQRecord.CompanyName))
                            {
                                // Contact text, the first and last split and the email box feed
                                // the same checks as the update path.
                                string Contact = this.cbDistributorContact.SelectionBoxItem.ToString();
                                string ContactFirst = string.Empty;
                                string ContactLast = string.Empty;

                                string Email = this.ContactEmailTb.Text.Trim();

                                DistributorContactExt DC = (this.cbDistributorContact.Items[this.cbDistributorContact.SelectedIndex] as ComboBoxItem).Tag as DistributorContactExt;
                                string ContactID = DC.ContactID.ToString();

                                if (Contact.Contains(" "))
                                {
                                    List<string> Split = Contact.Split(' ').ToList();

                                    ContactFirst = Split[0].Trim();
                                    ContactLast = Split[1].Trim();
                                }

                                // Composing requires both a first name part and a non-empty email
                                // box.
                                if (ContactFirst != string.Empty && Email != string.Empty)
                                {
                                    DataStructures.EmailData WPEmailData = new DataStructures.EmailData()
                                    {
                                        ToList = new List<(string name, string address)> { (Contact, Email) },
                                        CCList = new List<(string name, string address)> { (this._MainWindow.NS.FRName, this._MainWindow.NS.FREmail) }
                                    };

                                    // New records get "Sent" subjects, while updates use
                                    // "Updated". The "Quote" wording again needs both an FQ number
                                    // and FinalFreight above zero.
                                    WPEmailData.Subject = "Freight Request Sent";
                                    if (FRQRecord.FQNumber != string.Empty && FRQRecord.FinalFreight > 0)
                                    {
                                        WPEmailData.Subject = "Freight Quote Sent";
                                    }


                                    // Users outside the matching class reach this point after
                                    // answering Yes, but the composer is not shown to them.
                                    EmailComposer WEmailComposer = new EmailComposer(this._MainWindow, FRQRecord, WPEmailData,  string.Empty, this._SelectedCompany);
                                    if (this._MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                                        WEmailComposer.ShowDialog();
                                }
                            }
                        }
                    }

                    // The form is cleared only after the create, print and email steps, because
                    // each of them reads the form.
                    this.ClearFreightQuote(true);

                    // The distributor filter and _SelectedCompany are reset for the matching user
                    // class, as on the update path.
                    if (this._MainWindow.UserInformation.UserClass.ToUpper() == "QUAVIVAN")
                    {
                        cbDistributors.SelectedIndex = 0;
                        this._SelectedCompany = "All";
                    }

                    // Reloads the list so the newly created record appears and becomes a key in
                    // _ReportLinetems for later submits.
                    this.PopulateFreightQuoteDatabase(1);

                    // Only the create path refreshes the companies list, by invoking its click
                    // handler directly with null sender and arguments.
                    this.RefreshCompaniesBtn_Click(null, null);

                    // Optional two-tone debug beep, as on the update path.
                    if (PDU.Instance.DebugBeep)
                    {
                        System.Console.Beep(700, 39);
                        System.Console.Beep(1100, 39);
                    }
                    
                }
            }
            else
            {
                // Shown whenever ValidateFRQ returns false. ValidateFRQ has already coloured the
                // missing fields and switched the tab.
                MessageBox.Show(
                    "Required fields have not been filled out.\nPlease make sure to fill out all of the fields marked in blue and try again.",
                    "Validation Failed",
                    MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the FQNumberTb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void FQNumberTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire while the window's XAML is still being loaded, before the named
            // elements exist, so both boxes are checked for null first.
            if (this.FQNumberTb != null && this.FQNumberTb2 != null)
            {
                // Sets the mirror first, so it still holds the typed text when _ReportLinetems is
                // empty and the loop below does not run. In that case the foreground colour is
                // also left unchanged.
                this.FQNumberTb2.Text = this.FQNumberTb.Text;

                // Each pass overwrites the colour and the mirror text until a record matches,
                // which ends the loop so that the match decides the final state.
                foreach (FreightQuoteRecordExt Item in this._ReportLinetems.Values)
                {
                    // The match is case-insensitive, so "fq100" matches a stored "FQ100". A match
                    // blanks the mirror box and turns the text blue.
                    if (this.FQNumberTb.Text.ToUpper() == Item.FQNumber.ToUpper())
                    {
                        this.FQNumberTb2.Text = string.Empty;
                        this.FQNumberTb.Foreground = Brushes.Blue;
                        break;
                    }
                    else
                    {
                        this.FQNumberTb2.Text = this.FQNumberTb.Text;
                        this.FQNumberTb.Foreground = Brushes.Black;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the FQAmountTb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void FQAmountTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The second amount box always shows the same text as the first. The null guard covers
            // events raised during window loading.
            if (this.FQAmountTb != null && this.FQAmountTb2 != null)
            {
                this.FQAmountTb2.Text = this.FQAmountTb.Text;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the FinalFreightTb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void FinalFreightTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The second final freight box always shows the same text as the first. The null guard
            // covers events raised during window loading.
            if (this.FinalFreightTb != null && this.FinalFreightTb2 != null)
            {
                this.FinalFreightTb2.Text = this.FinalFreightTb.Text;
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the ShippingCoCb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void ShippingCoCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, and then the text box is left as
            // it is. Each item is read as a ComboBoxItem, so items must be of that type for
            // Content to be reached.
            if (this.ShippingCoCb != null && this.ShippingCoCb.SelectedIndex != -1 && this.ShippingCoTb != null)
            {
                // Copies the chosen carrier's trimmed display text into ShippingCoTb, where the
                // user can still edit it.
                this.ShippingCoTb.Text = (this.ShippingCoCb.Items[this.ShippingCoCb.SelectedIndex] as ComboBoxItem).Content.ToString().Trim();
            }
        }

        /// <summary>
        /// Handles the Click event of the SortFQ control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SortFQ_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && sender is Button)
            {
                // The clicked button's Name selects the sort key. A name that matches no case
                // leaves _ActiveSort unchanged, but the list is still reloaded.
                string BtnName = (sender as Button).Name.ToString();

                switch (BtnName)
                {
                    case "NumberBtn":
                        {
                            // The number column uses "None" as its key rather than a field name.
                            this._ActiveSort = "None";
                        }
                        break;
                    case "FTypeBtn":
                        {
                            this._ActiveSort = "Type";
                        }
                        break;
                    case "DateBtn":
                        {
                            this._ActiveSort = "Date";
                        }
                        break;
                    case "AbbrevBtn":
                        {
                            this._ActiveSort = "Abbrev";
                        }
                        break;
                    case "ProjectNameBtn":
                        {
                            this._ActiveSort = "ProjectName";
                        }
                        break;
                    case "CarrierBtn":
                        {
                            this._ActiveSort = "Carrier";
                        }
                        break;
                    case "StatusBtn":
                        {
                            this._ActiveSort = "Status";
                        }
                        break;
                }

                // Reloads the list so PopulateFreightQuoteDatabase can apply the sort key just
                // set.
                this.PopulateFreightQuoteDatabase(1);
            }
        }

        /// <summary>
        /// Handles the Checked event of the DateSearchCb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DateSearchCb_Checked(object sender, RoutedEventArgs e)
        {
            // Full opacity together with hit testing enables the date range controls while date
            // search is on.
            this.DateStack.Opacity = 1;
            this.DateStack.IsHitTestVisible = true;
        }

        /// <summary>
        /// Handles the Unchecked event of the DateSearchCb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DateSearchCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Half opacity with hit testing off greys out the date controls and makes them ignore
            // clicks.
            this.DateStack.Opacity = 0.5f;
            this.DateStack.IsHitTestVisible = false;

            // Both calendar popups are collapsed so neither stays open over the disabled date
            // area.
            this.FQ_To_Calendar.Visibility = Visibility.Collapsed;
            this.FQ_From_Calendar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the Click event of the FromDateCalendarBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the popup between Collapsed and Visible. A Hidden popup matches neither test
            // and is left as it is.
            if (this.FQ_From_Calendar.Visibility == Visibility.Collapsed)
                this.FQ_From_Calendar.Visibility = Visibility.Visible;
            else if (this.FQ_From_Calendar.Visibility == Visibility.Visible)
                this.FQ_From_Calendar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the Click event of the ToDateCalendarBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the To popup the same way. A Hidden value is left unchanged.
            if (this.FQ_To_Calendar.Visibility == Visibility.Collapsed)
                this.FQ_To_Calendar.Visibility = Visibility.Visible;
            else if (this.FQ_To_Calendar.Visibility == Visibility.Visible)
                this.FQ_To_Calendar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the Checked event of the SortOrderCb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SortOrderCb_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the box selects ascending order, and the list is reloaded at once with the
            // current _ActiveSort.
            this._SortDirection = "Ascending";
            this.PopulateFreightQuoteDatabase(1);
        }

        /// <summary>
        /// Handles the Unchecked event of the SortOrderCb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SortOrderCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking selects descending order and reloads the list immediately.
            this._SortDirection = "Descending";
            this.PopulateFreightQuoteDatabase(1);
        }

        /// <summary>
        /// Handles the SelectedDatesChanged event of the FQ_From_Calendar control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void FQ_From_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // The picked date is written into FromDateTb and the calendar closes.
            // SelectedDate.Value is read directly, so the handler needs a date to be selected when
            // it runs.
            if (sender is System.Windows.Controls.Calendar)
            {
                CultureInfo CI = CultureInfo.CurrentCulture;

                System.Windows.Controls.Calendar SelectedCalendar = sender as System.Windows.Controls.Calendar;

                // The culture name is compared in upper case. For en-US the short date pattern
                // already gives month/day/year, and every other culture is formatted by hand into
                // the same order with no zero padding, so the text box always reads month first.
                if (CI.ToString().ToUpper() == "EN-US")
                {
                    FromDateTb.Text = SelectedCalendar.SelectedDate.Value.ToShortDateString();
                    SelectedCalendar.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime dtTime = SelectedCalendar.SelectedDate.Value;
                    FromDateTb.Text = string.Format("{0}/{1}/{2}", dtTime.Month, dtTime.Day, dtTime.Year);
                    SelectedCalendar.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Handles the SelectedDatesChanged event of the FQ_To_Calendar control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void FQ_To_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same steps as the From calendar, writing into ToDateTb and closing the popup.
            if (sender is System.Windows.Controls.Calendar)
            {
                CultureInfo CI = CultureInfo.CurrentCulture;

                System.Windows.Controls.Calendar SelectedCalendar = sender as System.Windows.Controls.Calendar;

                // en-US uses ToShortDateString, and every other culture is built by hand as
                // month/day/year, so both dates share one layout.
                if (CI.ToString().ToUpper() == "EN-US")
                {
                    this.ToDateTb.Text = SelectedCalendar.SelectedDate.Value.ToShortDateString();
                    SelectedCalendar.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DateTime dtTime = SelectedCalendar.SelectedDate.Value;
                    this.ToDateTb.Text = string.Format("{0}/{1}/{2}", dtTime.Month, dtTime.Day, dtTime.Year);
                    SelectedCalendar.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the GenerateFQNumBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void GenerateFQNumBtn_Click(object sender, RoutedEventArgs e)
        {
            // The number is only generated after the user confirms and when the FR number box is
            // non-empty.
            MessageBoxResult Print = MessageBox.Show("Generate Freight Quote #?", "Freight Quote Number", MessageBoxButton.YesNo);
            if (Print == MessageBoxResult.Yes)
            {
                if (this.FRNumberTb.Text.Trim() != string.Empty)
                {
                    if (sender is Button)
                    {
                        Button Btn = sender as Button;
                        // The FQ number is "FQ" followed by the trimmed FR number, so " 12345 "
                        // gives "FQ12345". Setting the text raises FQNumberTb_TextChanged, which
                        // mirrors it and colours it blue if a loaded record already has that FQ
                        // number.
                        this.FQNumberTb.Text = string.Format("FQ{0}", this.FRNumberTb.Text.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the BugReportCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BugReportCommand_Click(object sender, RoutedEventArgs e)
        {
            // The file name is appended directly to BinariesPath, so that path must end with a
            // directory separator for File.Exists to find the executable.
            string FileName = PDU.Instance.BinariesPath + "PCFeedback.exe";

            // The feedback program is started only when the file exists. Otherwise the user gets a
            // message box and nothing runs.
            if (File.Exists(FileName))
                Utilities.Run(FileName, false, false, "Freight_Quote_Request");
            else
                MessageBox.Show("Cannot find the [User Feedback / Report Bug] application in your PlayDesigner folder. Please contact the Quavivan Software Development Department to resolve this issue.");
        }

        #region Export...

        /// <summary>
        /// Handles the Click event of the ExportBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            List<string> DataElements = new List<string>()
            {
                "ID",
                "FRNumber",
                "FQNumber",
                "PurchaseID",
                "OrderID",
                "ProjectName",
                "Date",
                "CompanyName",
                "CompanyAbbrev",
                "CompanyAccountNum",
                "Carrier",
                "StateTerritory",
                "OrderAmount",
                "FQAmount",
                "FinalFreight",
                "Notes",
                "FQNotes",
                "FQStatus",
            };
            // The header row lists eighteen tab-separated columns in the same order as the
            // placeholders in the per-record format string below. Changing one requires changing
            // the other.
            string ClipBoradData = string.Format("ID\tFRNumber\tFQNumber\tPurchaseID\tOrderID\tProjectName\tDate\tCompanyName\tCompanyAbbrev\tCompanyAccountNum\tCarrier\tStateTerritory\tOrderAmount\tFQAmount\tFinalFreight\tNotes\tFQNotes\tFQStatus\n");
            int LinetemCouner = 0;
            foreach (FreightQuoteRecordExt Rec in this._ReportLinetems.Values)
            {
                LinetemCouner++;

                // Records whose project name contains this marker, in any letter case, are left
                // out of the export.
                if (Rec.ProjectName.ToUpper().Contains("TEST - DO NOT PROCESS"))
                {
                    continue;
                }

                try
                {
                    // An "Active" record dated more than 30 days ago is relabelled "Expired" on
                    // the record itself. The change stays on the object held in _ReportLinetems,
                    // not only in the exported text. For example, an active record dated 31 days
                    // ago exports as Expired.
                    DateTime FQTimeStamp = Rec.DateTime.AddDays(30);

                    bool FQExpired = Rec.FQStatus.ToString().ToUpper() == "ACTIVE" && FQTimeStamp < DateTime.Now;
                    if (FQExpired)
                        Rec.FQStatus = "Expired";
                }
                catch
                {
                    // Any exception here, such as a null FQStatus, is only written to the console.
                    // The record is still exported with its existing status.
                    Console.WriteLine("Date Parse Error");
                }


                // Each value is written with its default string form and no quoting. A tab or
                // newline inside a value such as Notes becomes a column or row break in the pasted
                // data.
                ClipBoradData += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\t{17}\n",
                    Rec.ID,
                    Rec.FRNumber,
                    Rec.FQNumber,
                    Rec.PurchaseID,
                    Rec.OrderID,
                    Rec.ProjectName,
                    Rec.Date,
                    Rec.CompanyName,
                    Rec.CompanyAbbrev,
                    Rec.CompanyAccountNum,
                    Rec.Carrier,
                    Rec.StateTerritory,
                    Rec.OrderAmount,
                    Rec.FQAmount,
                    Rec.FinalFreight,
                    Rec.Notes,
                    Rec.FQNotes,
                    Rec.FQStatus);
            }

            // The whole table, header included, is placed on the clipboard as plain text, ready to
            // paste into a spreadsheet as tab-separated columns.
            Clipboard.SetData(DataFormats.Text, ClipBoradData);
            Speech.Say("Freight Quote Data Exported to clipboard", 2);
        }
        #endregion // Export

        /// <summary>
        /// Handles the Click event of the FQDateCalendarBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void FQDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Any exception while toggling is written to the console and the click is otherwise
            // ignored.
            try
            {
                if (this.FQCalendar.Visibility == Visibility.Collapsed)
                {
                    // The handler is detached while SelectedDate is reset to null. Otherwise the
                    // reset would raise FQCalendar_SelectedDatesChanged, whose SelectedDate.Value
                    // read fails on null. The reset also lets the user pick the same date again
                    // and still raise the event.
                    this.FQCalendar.SelectedDatesChanged -= this.FQCalendar_SelectedDatesChanged;
                    this.FQCalendar.SelectedDate = null;
                    this.FQCalendar.SelectedDatesChanged += this.FQCalendar_SelectedDatesChanged;

                    // The calendar is shown only after its selection has been cleared and the
                    // handler reattached.
                    this.FQCalendar.Visibility = Visibility.Visible;
                }
                else if (this.FQCalendar.Visibility == Visibility.Visible)
                    this.FQCalendar.Visibility = Visibility.Collapsed;
            }
            catch (Exception Except)
            {
                Console.WriteLine(Except.Message);
            }
        }

        /// <summary>
        /// Handles the SelectedDatesChanged event of the FQCalendar control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void FQCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the From and To handlers, failures here are caught and written to the
            // console, so a null SelectedDate cannot end the event handler with an exception.
            try
            {
                if (sender is System.Windows.Controls.Calendar)
                {
                    CultureInfo CI = CultureInfo.CurrentCulture;

                    System.Windows.Controls.Calendar SelectedCalendar = sender as System.Windows.Controls.Calendar;

                    // Writes FQDateTb as month/day/year: en-US through its short date pattern and
                    // other cultures by hand without zero padding. The calendar closes after each
                    // pick.
                    if (CI.ToString().ToUpper() == "EN-US")
                    {
                        FQDateTb.Text = SelectedCalendar.SelectedDate.Value.ToShortDateString();
                        SelectedCalendar.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        DateTime dtTime = SelectedCalendar.SelectedDate.Value;
                        FQDateTb.Text = string.Format("{0}/{1}/{2}", dtTime.Month, dtTime.Day, dtTime.Year);
                        SelectedCalendar.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception Except)
            {
                Console.WriteLine(Except.Message);
            }
        }
        #endregion // Button Events
    }
}
