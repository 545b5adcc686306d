using Microsoft.Win32;
using MySqlX.XDevAPI.Relational;
using Renci.SshNet.Common;

using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Path = System.IO.Path;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using Brushes = System.Windows.Media.Brushes;
using Application = System.Windows.Application;
using PlayDesignerData;
using System.Drawing;
using System.Windows.Documents;
using Brush = System.Windows.Media.Brush;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for PurchasingDashboard.xaml
	/// </summary>
    public partial class PurchasingDashboard : Window
    {
        #region PURCHASING DATA

        /// <summary>
        /// called from the Rebuild Button
        /// grabs the purchase, its detail and parts, and rebuilds the purchasing data entry
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RebuildBtn_Click(object sender, RoutedEventArgs e)
        {

            // make sure this has been clicked from a Rebuild Button
            if (sender is Button && (sender as Button).Tag is PurchasingDashData)
            {
                // grab the button and the purchasing data line object
                Button btn = sender as Button;
                // The Tag type was checked above, so this cast always succeeds.
                PurchasingDashData pd_line = btn.Tag as PurchasingDashData;

                // create a variable to store the purchase from the purchases table associated with this
                // purchasing data line object
                PurchasesExt Purchase = GALMELIN_Operations.GetPurchases("Purchases", pd_line.PurchaseID, false);

                // if it tries to get the results back too fast, will be null - wait til it gets results
                while (Purchase == null)
                {
                    // little pause
                    Utilities.Utilities.ThreadDelay();

                    // The retry has no limit. A purchase ID that keeps returning null keeps this
                    // loop running on the UI thread.
                    Purchase = GALMELIN_Operations.GetPurchases("Purchases", pd_line.PurchaseID, false);
                }


                // get the purchase detail associated with the PO
                Purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", Purchase.PurchaseID, true, true, true, false);

                // if it tries to get the results back too fast, will be null - wait til it gets results
                while (Purchase.Detail == null)
                {
                    // little pause
                    Utilities.Utilities.ThreadDelay();

                    // The detail for the purchase must exist before the component loop, which
                    // enumerates it.
                    Purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", Purchase.PurchaseID, true, true, true, false);
                }

                // get the manual parts added to this po
                Purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", Purchase.PurchaseID);

                // if the results from this come back too fast, it will be null - wait til it has results
                while (Purchase.Parts == null)
                {
                    Utilities.Utilities.ThreadDelay();

                    // The parts list is polled until it is not null. An empty list ends the wait,
                    // and then no part lines are added.
                    Purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", Purchase.PurchaseID);
                }

                // get the backorder items - will be null if no backorders
                List<BasicCompData> backorder_items = GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder", Purchase.ReferencePurchaseID, Purchase.PurchaseID);

                // if time to get back to fast, backorder_items might be null - wait til has results
                while (Purchase.BackorderItems == null)
                {
                    Utilities.Utilities.ThreadDelay();

                    backorder_items = PurchaseManager.Utilities.GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder", Purchase.ReferencePurchaseID, Purchase.PurchaseID);
                }

                // create a dictionary to store the pricing, getting the pricing from playdesigner library
                // wait til has results
                Utilities.Utilities.GetPDPricing(_MainWindow);

                // get the quote items dictionary (LSEIs from the database) and if there are no entries
                // will not proceed
                if (_MainWindow.PartsDictionary.Count == 0)
                {
                    // The parts table is loaded once and then kept on the main window, so later
                    // rebuilds reuse it without reading the database again.
                    _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, DataStructures.PDU.Instance.PartsTableName);

                    // wait for the label to get the results back
                    while (_MainWindow.PartsDictionary == null)
                    {
                        // little pause
                        Utilities.Utilities.ThreadDelay();

                        // This polls until a result arrives. It blocks the UI thread, and if the
                        // call never returns a value it never ends.
                        _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase(false, DataStructures.PDU.Instance.PartsTableName);
                    }
                }


                // get the dictionary containing all of the quote items file names with a corresponding
                // Array of quote item objects - Key is the file name
                if (_MainWindow.QuoteItemsDictionary.Count == 0)
                {
                    // Quote items are loaded once and kept on the main window, keyed by file name.
                    _MainWindow.QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, DataStructures.PDU.Instance.QuoteItemsTableName, "All", false, false);

                    // wait for the label to get the results back
                    while (_MainWindow.QuoteItemsDictionary == null)
                    {
                        // little pause
                        Utilities.Utilities.ThreadDelay();

                        // This polls the same way as the parts table load above and blocks until a
                        // result arrives.
                        _MainWindow.QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(_MainWindow, DataStructures.PDU.Instance.QuoteItemsTableName, "All", false, false);
                    }
                }


                // create a new dictionary to store the component data for lookup by part number
                Dictionary<string, ComponentData> compdata_dictionary_bypartnumber = new Dictionary<string, ComponentData>();

                // enumerate the quoteitems dictionary values and transfer the component data for the dictionary by filename
                // to the compdata_dictionary_bypartnumber, by adding to the compdata_by_partnumber_list
                foreach (var quote_list in _MainWindow.QuoteItemsDictionary.Values)
                {
                    foreach (ComponentData cd in quote_list)
                    {
                        // The first quote file that lists a part number decides its ComponentData.
                        // Later duplicates from other files are ignored, so which one wins depends
                        // on how the quote items dictionary is enumerated.
                        if (!compdata_dictionary_bypartnumber.ContainsKey(cd.Partnumber))
                        {
                            compdata_dictionary_bypartnumber.Add(cd.Partnumber, cd);
                        }
                    }
                }


                // check to see if the Component Data dictionary has entries
                if (ComponentDataDictionary.Instance.Count == 0)
                {
                    // get the component data xml file from the directory
                    var filename = _MainWindow.SupportPath + "ComponentData.xml";

                    // read the data from the file and store in the dictionary
                    ComponentDataDictionary.Instance.ReadComponentDataXML(filename);
                }


                // create a list to store the third party detail line items and the manufarst (non quavivan) items
                List<PurchasingDashDetail> pd_thirdpartydetails_list = new List<PurchasingDashDetail>();
                List<PurchasingDashDetail> pd_custompartsdetails_list = new List<PurchasingDashDetail>();

                // enumerate the purchase detail dictionary and fill the lists
                foreach (PurchasesDetailExt pd in Purchase.Detail)
                {
                    // Details with no components add no lines here.
                    if (pd.ComponentsDictionary.Count > 0)
                    {
                        // enumerate the purchase detail data to find the third party line items/ custom parts
                        foreach (KeyValuePair<string, BasicCompData> kvp in pd.ComponentsDictionary)
                        {
                            // These flags are reset for each component. They only say whether this
                            // component produced a dashboard line.
                            bool did_add_thirdparty = false;
                            bool did_add_customparts = false;

                            // create the component data variable - used to reassign the component data, when
                            // the component dictionary does not contain the part number
                            ComponentData cd = null;

								// Backorder purchases add nothing from their detail components, so
								// the entry's detail lines for a backorder come only from the
								// manually added parts below.
								if (!Purchase.IsBackorder)
							    {
							        // if the component data dictionary does not contain, skip the line
							        if (ComponentDataDictionary.Instance.ContainsKey(kvp.Value.Filename))
							        {
							            // reassign the component data if does not contain the file name
							            cd = ComponentDataDictionary.Instance[kvp.Value.Filename];

							            // if the quavivan pricing dictionary has an entry for this part
							            if (_MainWindow.PD_Pricing.ContainsKey(cd.Partnumber))
							            {
							                // check the manufacturer - grab third party and custom items
							                if (_MainWindow.PD_Pricing[cd.Partnumber].Manufacturer.ToUpper() != "QUAVIVAN")
							                {
							                    // create a new line item object
							                    PurchasingDashDetail line_item = new PurchasingDashDetail()
							                    {
							                        PurchaseID = Purchase.PurchaseID,
							                        ParentPartNum = pd.PartNumber,
							                        PartNumber = cd.Partnumber,
							                        Manufacturer = _MainWindow.PD_Pricing.ContainsKey(kvp.Value.PartNumber) ? _MainWindow.PD_Pricing[kvp.Value.PartNumber].Manufacturer : "---",
							                        CompanyAbbrev = Purchase.CompanyAbbrev,
							                        Description = cd.Description,
							                        Qty = kvp.Value.Qty.ToString(),
							                        Backordered = kvp.Value.Backordered,
							                        ThirdParty = pd.HasThirdPartyItems,
							                        Custom = pd.HasCustomItems
							                    };

							                    // add to the architecture group list
							                    pd_thirdpartydetails_list.Add(line_item);

							                    // Any manufacturer other than Quavivan
							                    // (case-insensitive) makes this a third-party line.
							                    // Its Manufacturer comes from the pricing entry for
							                    // the detail's part number, or "---" if there is
							                    // none.
							                    did_add_thirdparty = true;
							                }
							                else
							                {
							                    // A Quavivan-made part counts as custom only if its
							                    // filename is in this detail's custom items list or
							                    // its pricing entry has the engineering flag set.
							                    // Any other Quavivan part is dropped.
							                    if ((pd.CustomItemsList.Count > 0 && pd.CustomItemsList.Contains(kvp.Value.Filename)) ||
							                    (_MainWindow.PD_Pricing.ContainsKey(kvp.Value.PartNumber) && _MainWindow.PD_Pricing[kvp.Value.PartNumber].EngFlag))
							                    {
							                        // Custom lines take their part number from the
							                        // detail component, while third-party lines take it
							                        // from the component data.
							                        did_add_customparts = true;

							                        // create a new line item object
							                        PurchasingDashDetail line_item = new PurchasingDashDetail()
							                        {
							                            PurchaseID = Purchase.PurchaseID,
							                            ParentPartNum = pd.PartNumber,
							                            PartNumber = kvp.Value.PartNumber,
							                            Manufacturer = _MainWindow.PD_Pricing.ContainsKey(kvp.Value.PartNumber) ? _MainWindow.PD_Pricing[kvp.Value.PartNumber].Manufacturer : "---",
							                            CompanyAbbrev = Purchase.CompanyAbbrev,
							                            Description = cd.Description,
							                            Qty = kvp.Value.Qty.ToString(),
							                            Backordered = kvp.Value.Backordered,
																							ThirdParty = pd.HasThirdPartyItems,
							                            Custom = pd.HasCustomItems
							                        };

							                        // add to the architecture group list
							                        pd_custompartsdetails_list.Add(line_item);
							                    }
							                }
							            }
							        }

							        // check flags - move to the next item in the line item dictionary
							        if (!did_add_thirdparty && !did_add_customparts)
							            continue;
							    }

                            
                        }
                    }
                }

                // add 'Third Party Line Items to the architecture group box lists
                foreach (PurchasesPartsExt pp in Purchase.Parts)
                {
                    // This is set only when a line is added, and it also becomes that line's
                    // ThirdParty value.
                    bool process_flag = false;
                    // if the quavivan pricing dictionary has an entry for this part
                    if (_MainWindow.PartsDictionary.ContainsKey(pp.PartNumber))
                    {
                        // A part found in the parts table is checked there first. The quote item
                        // component data is used only when the part number is missing from the
                        // parts table.
                        PartsTableExt pe = _MainWindow.PartsDictionary[pp.PartNumber];

                        // check the manufacturer - grab third party and custom items
                        if (pe.Manufacturer.ToUpper() != string.Empty && pe.Manufacturer.ToUpper() != "QUAVIVAN"
                            && pe.PartNumber.ToUpper() != "SURCHARGE")
                        {
                            // Parts with a blank manufacturer, Quavivan parts and the SURCHARGE
                            // part never make dashboard lines.
                            process_flag = true;

                            // create a new line item object
                            PurchasingDashDetail line_item = new PurchasingDashDetail()
                            {
                                PurchaseID = Purchase.PurchaseID,
                                PartNumber = pe.PartNumber,
                                CompanyAbbrev = Purchase.CompanyAbbrev,
                                Description = pe.Description,
                                Manufacturer = pp.Manufacturer,
                                Qty = pp.Qty.ToString(),
                                ThirdParty = process_flag,
                                Custom = pp.Custom
                            };

                            // add to the architecture group list
                            pd_thirdpartydetails_list.Add(line_item);
                        }
                    }
                    // else process the custom arrangements/costs
                    else if (compdata_dictionary_bypartnumber.ContainsKey(pp.PartNumber))
                    {
                        // get the component data
                        ComponentData component = compdata_dictionary_bypartnumber[pp.PartNumber];

                        // check the manufacturer - grab third party and custom items					
                        // quavivan should not have third party items
                        // the surcharge part is special - don't want this included
                        if (component.Manufacturer.ToUpper() != string.Empty && component.Manufacturer.ToUpper() != "QUAVIVAN"
                            && pp.PartNumber.ToUpper() != "SURCHARGE")
                        {
                            process_flag = true;

                            // create a new line item object
                            PurchasingDashDetail line_item = new PurchasingDashDetail()
                            {
                                PurchaseID = Purchase.PurchaseID,
                                PartNumber = component.Partnumber,
                                CompanyAbbrev = Purchase.CompanyAbbrev,
                                Description = component.Description,
                                Manufacturer = pp.Manufacturer,
                                Qty = pp.Qty.ToString(),
                                ThirdParty = process_flag,
                                Custom = pp.Custom
                            };

                            // add to the architecture group list
                            pd_thirdpartydetails_list.Add(line_item);
                        }
                    }

                    // skip..not found in either dictionary
                    if (!process_flag)
                        continue;
                }


                //
                // get the detail data from the dictionary - no need to delete this as it will
                // delete and re-created with the new pdu.purchasingdata - after message box
                //
                List<PurchasingDashDetail> dl_items = new List<PurchasingDashDetail>();

                // When the dashboard has no existing detail lines for this purchase, an empty list
                // is used instead.
                if (_DetailDictionary.ContainsKey(Purchase.PurchaseID))
                    dl_items = _DetailDictionary[Purchase.PurchaseID];

                // see if there are any items in any of the the architecture group boxes
                if (pd_thirdpartydetails_list.Count > 0 || pd_custompartsdetails_list.Count > 0)
                {
                    int old_thirdparty_items = 0, old_custompart_items = 0;

                    // ask to replace?
                    if (dl_items.Count > 0)
                    {
                        foreach (PurchasingDashDetail pdline in dl_items)
                        {
                            if (pd_thirdpartydetails_list.Count > 0)
                            {
                                foreach (PurchasingDashDetail tp_pdline in pd_thirdpartydetails_list)
                                {
                                    if (tp_pdline.PartNumber == pdline.PartNumber)
                                        old_thirdparty_items++;
                                }
                            }

                            if (pd_custompartsdetails_list.Count > 0)
                            {
                                foreach (PurchasingDashDetail cp_pdline in pd_custompartsdetails_list)
                                {
                                    if (cp_pdline.PartNumber == pdline.PartNumber)
                                        old_custompart_items++;
                                }
                            }
                        }
                    }

                    // ask if they wish to replace
                    string result;
                    result = string.Format("Replace the existing Purchasing Data Entry in the database?");

                    // Defaults to Yes so that non-dev users always go through with the rebuild.
                    MessageBoxResult mb_result = MessageBoxResult.Yes;

                    if (_MainWindow.UserInformation.User_Name == DataStructures.PDU.Instance.DevUser)
                    {
                        // Only the dev user is asked. Everyone else keeps the default Yes and
                        // rebuilds without a prompt.
                        mb_result = MessageBox.Show(result, "Rebuild Purchasing Data", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    }

                    // create a purgeable options object
                    if (mb_result == MessageBoxResult.Yes)
                    {
                        // get the component 3d lookup dictionary
                        Dictionary<string, Dictionary<string, Comp3DLookup>> _compoent3dlookup_dictionary = null;

                        // wait for results
                        while (_compoent3dlookup_dictionary == null)
                        {
                            // little pause
                            Utilities.Utilities.ThreadDelay();

                            // The lookup is fetched only on a confirmed rebuild. It maps each part
                            // number to its color lookups, keyed by prefix.
                            _compoent3dlookup_dictionary = GALMELIN_Operations.GetComponent3DLookup("Component3DLookup", "", "");
                        }

                        // create a string list to store all of the purchaseIDs
                        List<string> purchasing_dashboard_purchaseids = Utilities.GALMELIN_Operations.GetPurchasingDashboardPIDS("Purchasing.Dashboard", true);

                        // While this is true, color reading runs and the new entry is written.
                        // Setting it to false skips both the colors and the database write.
                        bool did_skip_colors = true; // used for testing and turning this function off if not needed

                        // check to see if skipping
                        if (did_skip_colors)
                        {
                            // If there is no design file this stays empty, and the entry is saved
                            // without colors.
                            List<DesignTabInformation> design_tabs = new List<DesignTabInformation>();

                            // get colors
                            if (Purchase.KCDFilename != string.Empty)
                            {

                                // check local path
                                if (!File.Exists(DataStructures.PDU.Instance.KCD_WORK_Path + Purchase.KCDFilename + ".kcd"))
                                {
                                    // get the sftp information
                                    PlayDesignerConfig pdc = new PlayDesignerConfig();

                                    // The host and credentials are decrypted with the config salt.
                                    // Port 22 is the standard SFTP port.
                                    SFTPCredentials sftp_credentials = new SFTPCredentials()
                                    {
                                        Host = PlayDesignerData.UTILITIES.Security.Decrypt(pdc.SFTP_Host, pdc.Salt),
                                        Port = 22,
                                        UserName = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_SFTP_USERNAME_PLACEHOLDER", pdc.Salt),
                                        Password = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_SFTP_PASSWORD_PLACEHOLDER", pdc.Salt)
                                    };

                                    // create the file path for the file download
                                    string filename = string.Format("{0}", Purchase.KCDFilename);
                                    string filename_withextension = string.Format("{0}.kcd", filename);
                                    // The remote folder is per purchase. For purchase "P100" the
                                    // file is looked for at /KCD/P100/ORIGINAL/<name>.kcd.
                                    string sftp_root_path = string.Format("/KCD/{0}/", Purchase.PurchaseID);
                                    string full_path = string.Format("{0}ORIGINAL/", sftp_root_path);

                                    // check if SSH has original kcd
                                    if (PurchaseManager.Utilities.GTPWEBSRV1.ExistsSFTPFile(sftp_credentials, filename_withextension, full_path))
                                    {
                                        // The file is downloaded only if it exists remotely.
                                        // Otherwise the check below finds no local file and colors
                                        // are skipped.
                                        PurchaseManager.Utilities.GTPWEBSRV1.SFTPDownloadFile(sftp_credentials, filename_withextension, full_path, DataStructures.PDU.Instance.KCD_WORK_Path);
                                    }
                                }

                                // check again, to see if local version now exists
                                if (File.Exists(DataStructures.PDU.Instance.KCD_WORK_Path + Purchase.KCDFilename + ".kcd"))
                                {

                                    // get the file path for the file to open
                                    string filepath = DataStructures.PDU.Instance.KCD_WORK_Path + Purchase.KCDFilename + ".kcd";

                                    // read the file into the variable
                                    design_tabs = ReadColorsFromKCDFile(filepath);

                                    // Every design tab is matched against both lists. A part
                                    // placed on several tabs gets the values from the last tab
                                    // processed.
                                    foreach (var dt in design_tabs)
                                    {
                                        // check for any items
                                        if (dt.DesignTabComponentList.Count > 0)
                                        {
                                            // find the parent architecture box
                                            foreach (KeyValuePair<string, Component2D> component in dt.DesignTabComponentList)
                                            {
                                                // get the Thirdparty parts
                                                foreach (var ar in pd_thirdpartydetails_list)
                                                {
                                                    // create the part number, if match, get all of the 3d overide lookups
                                                    if (component.Value.PartNumber.ToUpper() == ar.PartNumber.ToUpper())
                                                    {
                                                        // double check that database has located match
                                                        if (_compoent3dlookup_dictionary.ContainsKey(ar.PartNumber))
                                                        {
                                                            // found a match in the database, - set the color list to get the list of prefixes
                                                            Dictionary<string, Comp3DLookup> colors = _compoent3dlookup_dictionary[ar.PartNumber];

                                                            // The list holds the same Comp3DLookup objects that
                                                            // live in the lookup dictionary, so the color values
                                                            // set below change those shared objects. Two
                                                            // dashboard lines with the same part number end up
                                                            // with the same values, whichever component wrote
                                                            // them last.
                                                            ar.ColorList = colors.Values.ToList();

                                                            // enumerate the prefixes to find the matches in the Prefix List
                                                            foreach (Comp3DLookup cl in ar.ColorList)
                                                            {
                                                                // check the prefixes - see if there are any colors to apply
                                                                if (dt.DesignTabColorScheme.ContainsKey(cl.Prefix))
                                                                {
                                                                    // first check for 3d overides
                                                                    if (component.Value.ColorOverrides.ContainsKey(cl.Prefix))
                                                                        cl.Value = component.Value.ColorOverrides[cl.Prefix];
                                                                    else
                                                                        cl.Value = dt.DesignTabColorScheme[cl.Prefix].ColorValue;
                                                                }
                                                                else
                                                                {
                                                                    // check for 3d overides
                                                                    if (component.Value.ColorOverrides.ContainsKey(cl.Prefix))
                                                                        cl.Value = component.Value.ColorOverrides[cl.Prefix];
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // get the custom parts
                                                foreach (var ar in pd_custompartsdetails_list)
                                                {
                                                    // create the part number, if match, get all of the 3d overide lookups
                                                    if (component.Value.PartNumber.ToUpper() == ar.PartNumber.ToUpper())
                                                    {
                                                        // double check that database has located match
                                                        if (_compoent3dlookup_dictionary.ContainsKey(ar.PartNumber))
                                                        {
                                                            // found a match in the database, - set the color list to get the list of prefixes
                                                            Dictionary<string, Comp3DLookup> colors = _compoent3dlookup_dictionary[ar.PartNumber];

                                                            // Same shared-object assignment as for third-party
                                                            // lines. A custom line with the same part number as
                                                            // a third-party line shares its color objects.
                                                            ar.ColorList = colors.Values.ToList();

                                                            // enumerate the prefixes to find the matches in the Prefix List
                                                            foreach (Comp3DLookup cl in ar.ColorList)
                                                            {
                                                                // check the prefixes - see if there are any colors to apply
                                                                if (dt.DesignTabColorScheme.ContainsKey(cl.Prefix))
                                                                {
                                                                    // first check for 3d overides
                                                                    if (component.Value.ColorOverrides.ContainsKey(cl.Prefix))
                                                                        cl.Value = component.Value.ColorOverrides[cl.Prefix];
                                                                    else
                                                                        cl.Value = dt.DesignTabColorScheme[cl.Prefix].ColorValue;
                                                                }
                                                                else
                                                                {
                                                                    // check for 3d overides
                                                                    if (component.Value.ColorOverrides.ContainsKey(cl.Prefix))
                                                                        cl.Value = component.Value.ColorOverrides[cl.Prefix];
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }




                                    }
                                }
                            }

                            // create the new purchasing dashboard data object to create the new entry for this line item
                            PurchasingDashData pd_new_line_item = new PurchasingDashData()
                            {
                                PDUserName = _MainWindow.UserInformation.User_Name,
                                Date = Purchase.Date,
                                ProjectName = Purchase.ProjectName,
                                PurchaseID = Purchase.PurchaseID,
                                BONumber = Purchase.BONumber,
                                ProjectPONum = Purchase.ProjectPONum,
                                ProjectNumber = Purchase.ProjectNumber,
                                CompanyName = Purchase.CompanyName,
                                CompanyAbbrev = Purchase.CompanyAbbrev,
                                ContactName = Purchase.ContactName,
                                ContactPhone = Purchase.ContactPhone,
                                ContactFax = Purchase.ContactFax,
                                ContactCell = Purchase.ContactCell,
                                ContactEmail = Purchase.ContactEmail,
                                CustomCount = pd_custompartsdetails_list.Count,
                                ThirdPartyCount = pd_thirdpartydetails_list.Count,
                                AwaitingParts = Purchase.AwaitingParts,
                                IsBackorder = Purchase.IsBackorder,
                                OrderHold = Purchase.OrderHold != 0,
                                Active = true
                            };

                            // if not mixed, then send the list function to the data - for arch boxes
                            if (pd_thirdpartydetails_list.Count > 0 && pd_custompartsdetails_list.Count == 0)
                                pd_new_line_item.Details = pd_thirdpartydetails_list;
                            else
                            {
                                // This branch handles both mixed lists and the case where only
                                // custom parts were found. Third-party lines are added before
                                // custom lines.
                                pd_new_line_item.Details.Clear();

                                // add all to the Details data set
                                pd_new_line_item.Details.AddRange(pd_thirdpartydetails_list);
                                pd_new_line_item.Details.AddRange(pd_custompartsdetails_list);
                            }

                            // if the purchasing dashboard already contains this purchase - then need to delete first
                            // otherwise will run into duplicate entries
                            if (purchasing_dashboard_purchaseids.Contains(Purchase.PurchaseID))
                            {
                                // The old header and detail rows are removed before the new ones
                                // are written, because writing without deleting first leaves
                                // duplicate entries for this purchase.
                                Utilities.GALMELIN_Operations.DeletePurchasingDashboardData(pd_line.PurchaseID, _PurchasingDataTable, _PurchasingDetailTable);
                            }

                            // write the data to the purchasing dashboard
                            Utilities.GALMELIN_Operations.CreatePurchasingDashboardData("Purchasing.Dashboard", pd_new_line_item);

                            // write the data to the purchasing dashboard detail
                            Utilities.GALMELIN_Operations.CreatePurchasingDashboardDataDetails("Purchasing.Dashboard.Detail", pd_new_line_item.Details);
                        }

                        if (_MainWindow.UserInformation.User_Name == DataStructures.PDU.Instance.DevUser)
                        {
                            // The confirmation beeps sound only for the dev user.
                            System.Console.Beep(800, 40);
                            System.Console.Beep(1000, 40);
                        }

                        // Refreshes the current page after every confirmed rebuild.
                        RequestSearch(_PageNumber);
                    }
                }
            }
        }

        /// <summary>
        /// function called when COMPLETE/INCOMPLETE Checkbox is clicked - changed the purchasing data line entry
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CompleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // make sure this has been clicked from a Rebuild Button
            if (sender is Button && (sender as Button).Tag is PurchasingDashData)
            {
                // grab the button and the purchasing data line object
                Button btn = sender as Button;
                // The Tag type was checked above. The button toggles the state: a completed entry
                // offers Incomplete, an incomplete entry offers Complete.
                PurchasingDashData pd_line = btn.Tag as PurchasingDashData;

                // click the mark as complete operation first
                if (!pd_line.Completed)
                {
                    // The field is written only on Yes and only when the purchase ID is not empty.
                    // Both the local object and the database row change before the list is
                    // redrawn.
                    MessageBoxResult result = MessageBox.Show(
                        string.Format("Mark the Purchasing Data {0}\nas Completed?", pd_line.PurchaseID),
                        "Mark as Completed", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    // if yes, mark the line item as completed
                    if (result == MessageBoxResult.Yes && pd_line.PurchaseID != string.Empty)
                    {
                        // mark the line item as completed
                        pd_line.Completed = true;

                        // update the database
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard", "Completed", "1", "PurchaseID", pd_line.PurchaseID);

                        // repopulate the scroll columns
                        PopulatePurchasingDataScroller(_MainWindow, _PageNumber);
                    }
                }
                // INCOMPLETE option is next
                else
                {
                    // This is the reverse of the branch above and writes "0" to the Completed
                    // field.
                    MessageBoxResult result = MessageBox.Show(
                        string.Format("Mark the Purchasing Data {0}\nas Incompleted?", pd_line.PurchaseID),
                        "Mark as Incomplete", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    // if yes, mark the line item as incomplete
                    if (result == MessageBoxResult.Yes && pd_line.PurchaseID != string.Empty)
                    {
                        // mark the line item as incomplete
                        pd_line.Completed = false;

                        // update the database
                        Utilities.GALMELIN_Operations.UpdateTableField("Purchasing.Dashboard", "Completed", "0", "PurchaseID", pd_line.PurchaseID);

                        // repopulate the scroll columns
                        PopulatePurchasingDataScroller(_MainWindow, _PageNumber);
                    }
                }
            }
        }

        /// <summary>
        /// call the function to delete a single purchasing data entry
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // make sure this has been clicked from a Delete Button
            if (sender is Button && (sender as Button).Tag is PurchasingDashData)
            {
                // grab the button and the purchasing data line object
                Button btn = sender as Button;
                // The delete removes both the dashboard row and its detail rows for this purchase
                // ID, then the current page is redrawn.
                PurchasingDashData pd_line = btn.Tag as PurchasingDashData;

                // ask the user first
                MessageBoxResult result = MessageBox.Show(
                    string.Format("Are you sure you want to delete Purchasing Data {0}?", pd_line.PurchaseID),
                    "Delete Purchasing Data", MessageBoxButton.YesNo, MessageBoxImage.Question);

                // if yes, call the function to delete the entry from the purchasing data data
                if (result == MessageBoxResult.Yes)
                {
                    // call function to delete
                    Utilities.GALMELIN_Operations.DeletePurchasingDashboardData(pd_line.PurchaseID, _PurchasingDataTable, _PurchasingDetailTable);

                    // repopulate the scroll columns
                    PopulatePurchasingDataScroller(_MainWindow, _PageNumber);
                }
            }
        }

        /// <summary>
        /// handler for the move up/down arrows - currently does nothing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveUpDownBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// function finds the last sort order
        /// </summary>
        /// <returns></returns>
        private int GetLastSortOrder()
        {
            // Returns 0 when there are no dashboard lines, so a new sort order starts after 0.
            int result = 0;

            foreach (PurchasingDashData line_item in _DashboardLines.Values)
            {
                // Only the highest value matters. Ties and gaps in SortOrder are not checked.
                if (line_item.SortOrder > result)
                    result = line_item.SortOrder;
            }

            return result;
        }

        /// <summary>
        /// Generates a component report from the design tab of a PO
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComponentsReportBtn_Click(object sender, RoutedEventArgs e)
        {

            // make sure this has been clicked from a Components Report Button
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is PurchasingDashData)
            {
                // Only the purchase ID is passed on, not the dashboard line object.
                ComponentsReport(((sender as Button).Tag as PurchasingDashData).PurchaseID);
            }
        }
        #endregion
    }
}
