/*
 * Loads a purchase into the window. It reads design tabs from a KCD file, fetches the installer,
 * attachment, detail and parts records through GALMELIN_Operations, and turns them into design
 * tabs, line items and form fields. The full CreatePurchaseDataEntry takes the design-tab path
 * when the file yields a tab with a non-empty key; otherwise, when loadData is set, it rebuilds
 * the order info and parts list from the database. CreateBOPurchaseDataEntry does the same for a
 * backorder from data already held in the PurchasesExt, while the file-only overload loads design
 * tabs without touching the database. All three share state on _MainWindow
 * (PurchasesPartsDictionary, PurchasesDesignTabDictionaryTemp, PartsDictionary,
 * QuoteItemsDictionary) and call CreatePurchaseSummary after the line items exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        #region Other Methods
        /// <summary>
        /// Returns false when GetDesignTabsFromKCD gives null or when GetPurchasesData reports
        /// false; every other path returns true. When there is no usable design tab and loadData is
        /// false, only the installer data, attachment line items and CAB fields have been filled by
        /// the time it returns true.
        /// </summary>
        public bool CreatePurchaseDataEntry(DateTime timestamp, string FolderPath, string Filename, PurchasesExt purchase, bool MergeAllDesignTabs, bool loadData, bool saved)
        {
            // Set first because the GetPurchasesDetails calls further down query by
            // _ActivePurchaseID, not by purchase.PurchaseID.
            _ActivePurchaseID = purchase.PurchaseID;
            // Folder and file name are joined with no separator, so FolderPath has to end with one
            // for the result to be a usable path.
            string FullKCDPath = FolderPath + Filename;
            // An empty Filename skips reading any file and gives an empty dictionary, so the
            // purchase still loads from the database; only a null result from GetDesignTabsFromKCD
            // makes the method return false.
            var KitDesignDictionary = Filename != string.Empty ? GetDesignTabsFromKCD(FolderPath, Filename) : new Dictionary<string, XElement>();
            if (KitDesignDictionary != null)
            {
                var KitDesignList = KitDesignDictionary.Values.ToList();

                // The path stays empty unless both folder and file name are given, and that empty
                // path is what AddKCDToPurchase and LoadFile receive when the purchase has no kit
                // file.
                var filepath = (FolderPath != string.Empty && Filename != string.Empty) ? FullKCDPath : string.Empty;

                // Add .KCD at end of string if not there
                if (Filename != string.Empty && !FullKCDPath.ToUpper().Contains(".KCD"))
                    filepath = FullKCDPath + ".kcd";

                // Both header lists are built from the same dictionary keys here, whereas the
                // file-only overload reads the headers separately with
                // GetDesignTabsHeadersFromKCD.
                var designHeaderLists = KitDesignDictionary.Count > 0 ? KitDesignDictionary.Keys.ToList() : new List<string>();
                var kitDesignHeaders = KitDesignDictionary.Keys.ToList();
                // AddKCDToPurchase runs only when the file produced tabs. The first key of its
                // result later decides between the design-tab path and the database-only path.
                var designTabDictionary = KitDesignDictionary.Count > 0 ? AddKCDToPurchase(designHeaderLists, kitDesignHeaders, filepath, MergeAllDesignTabs)
                                                                        : new Dictionary<string, DesignTabInformation>();

                // Get rest of data
                purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);

                // Repeats the query after each ThreadDelay until it returns non-null. There is no
                // retry limit, so the method does not move on until installer data arrives.
                while (purchase.InstallerData == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    purchase.InstallerData = GALMELIN_Operations.GetInstallerByPurchaseID("PurchasesInstaller", purchase.PurchaseID);
                }

                // A null or empty attachment collection creates no attachment line items; each
                // attachment otherwise gets one line item.
                purchase.FileAttachments = GALMELIN_Operations.GetPurchasesFileAttachments("PurchasesAttachedFiles", purchase.PurchaseID);
                if (purchase.FileAttachments != null && purchase.FileAttachments.Count > 0)
                {
                    // Create line items for each Files Attached
                    foreach (FileAttachmentInfoExt lca in purchase.FileAttachments.Values)
                        CreateAttachmentLineItem(lca);
                }
                // CAB fields are written only when an organization name is present; an empty name
                // leaves whatever those controls already show.
                if (purchase.CABData.CustomerOrgName != string.Empty)
                {
                    CAB_CustomerOrgNameTb.Text = purchase.CABData.CustomerOrgName;
                    CAB_AddressLine1Tb.Text = purchase.CABData.AddressLine1;
                    CAB_AddressLine2Tb.Text = purchase.CABData.AddressLine2;
                    CAB_CityTb.Text = purchase.CABData.City;
                    // The state is a combo box, so the stored text is turned into an item index by
                    // GetSelectedIndexFromTextValue instead of being assigned as text.
                    CAB_StateCb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(CAB_StateCb, purchase.CABData.State);
                    CAB_ZipTb.Text = purchase.CABData.Zip;
                    CAB_CountryTb.Text = purchase.CABData.Country;
                    CAB_CustomerNameTb.Text = purchase.CABData.CustomerName;
                    CAB_CustomerPhoneTb.Text = purchase.CABData.CustomerPhone;
                    CAB_CustomerEmailTb.Text = purchase.CABData.CustomerEmail;
                }

                // The design-tab path needs at least one tab whose first key is non-empty. A
                // result whose first key is empty falls through to the database-only branch below,
                // even though tabs exist.
                if (designTabDictionary.Count > 0 && designTabDictionary.First().Key != string.Empty)
                {
                    #region Populate each Design Tab with data from SQL Database
                    // Load the components and design files or do everything else in this function
                    var list = new List<PurchasesDetailExt>();
                    // Detail rows are queried only when the purchase carries none, with retries
                    // until non-null. The last argument is true exactly when _ReviewPurchase is
                    // set.
                    if (purchase.Detail.Count == 0)
                    {
                        list = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", _ActivePurchaseID, true, true, false, _ReviewPurchase != null);
                        while (list == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            list = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", _ActivePurchaseID, true, true, false, _ReviewPurchase != null);
                        }
                    }
                    else
                    {
                        // Reuses the purchase's own detail rows, so no query is made in this case.
                        list = purchase.Detail; // Use the data we already have to save on extra requests.
                    }

                    // The file is loaded once, with the path that may have had .kcd appended,
                    // before any tab is handed to processDesignTabs.
                    LoadFile(timestamp, filepath, loadData, saved);

                    // Zero-based position of each tab in the order the dictionary enumerates it;
                    // processDesignTabs receives it together with the whole KitDesignList.
                    int index = 0;
                    foreach (KeyValuePair<string, DesignTabInformation> dictEntry in designTabDictionary)
                    {
                        // Each detail row is checked against the current tab and can overwrite its
                        // PromoCode, so the last matching row in list order wins. A STRUCTURE tab
                        // matches a row whose upper-cased part number equals StructureNumber as
                        // stored, which only works when StructureNumber is already upper case.
                        foreach (PurchasesDetailExt value in list.ToList())
                        {
                            if (dictEntry.Value.ProductType.ToUpper() == "STRUCTURE" && value.PartNumber.ToUpper() == dictEntry.Value.StructureNumber)
                            {
                                dictEntry.Value.PromoCode = value.PromoCode;
                            }
                            else if (dictEntry.Value.ProductType.ToUpper() != "STRUCTURE")
                            {
                                // Double check if it really is a component then in case it wasn't in the design or such
                                foreach (KeyValuePair<Guid, Component2D> value2 in dictEntry.Value.Component2DDictionary)
                                {
                                    // Both part numbers are upper-cased, so the match ignores
                                    // case. For example, component "ab-12" matches detail row
                                    // "AB-12", and that row's PromoCode is copied only when its
                                    // PromoDiscount is non-empty.
                                    if (value2.Value.PartNumber.ToUpper() == value.PartNumber.ToUpper())
                                    {
                                        if (value.PromoDiscount != string.Empty)
                                        {
                                            dictEntry.Value.PromoCode = value.PromoCode;
                                        }
                                    }
                                }
                            }
                        }
                        // Called after the tab's promo code is settled. It receives FullKCDPath
                        // without any appended .kcd, unlike LoadFile above.
                        processDesignTabs(FullKCDPath, index, timestamp, dictEntry, KitDesignList, KitDesignDictionary);
                        index++;
                    }
                    // Cleared only after every tab has been processed, so processDesignTabs can
                    // use its contents across the whole loop.
                    _MainWindow.PurchasesDesignTabDictionaryTemp.Clear();

                    // Sales fields are filled after the tabs and before the summary is built.
                    SalesResponsibleFirstNameTb.Text = purchase.SalesResponsibleFirstName;
                    SalesResponsibleLastNameTb.Text = purchase.SalesResponsibleLastName;

                    // The summary is built only after every tab's line items exist.
                    CreatePurchaseSummary(true);
                    // Growing and shrinking the window by one unit makes the layout re-measure, so
                    // the scroller picks up the items just added.
                    this.Height += 1; // Force scroller to adjust to size of items just loaded
                    this.Height -= 1;

                    // This path scrolls to the end, while the database-only path below scrolls to
                    // the top.
                    PurchaseScroller.ScrollToEnd();
                    // Make designer tab default if there is a kit, otherwise the parts order tab is default
                    if (KitDesignDictionary.Count > 0)
                        PurchaseTabControl.SelectedIndex = 1;
                    else
                        PurchaseTabControl.SelectedIndex = 2;

                    // Only sets the box to checked when a MaintKitShip part is found; unlike the
                    // database-only path, it never clears it first, so an earlier checked state
                    // stays.
                    if (_MainWindow.PurchasesPartsDictionary.Count() > 0)
                    {
                        foreach (var part in _MainWindow.PurchasesPartsDictionary.Values)
                        {
                            if (part.PartNumber == "MaintKitShip")
                            {
                                MaintenanceKitShipsWithStructureCb.IsChecked = true;
                                break;
                            }
                        }
                    }
                    #endregion
                    return true;
                }
                else
                {
                    // There is no Kit/Structure so check if we just want the original data.
                    if (loadData)
                    {
                        #region Populate PurchaseOrderInfo
                        /*
                         * This is just to create this structure in order to view and edit orders that don't
                         * have the Kit causing this to be null.
                         */
                        if (_MainWindow.PurchaseData == null || _BackorderPurchase == null)
                        {
                            // With no PurchaseData on the main window, or no backorder,
                            // GetPurchasesData gets null instead of a prepared object and loads
                            // the purchase by PurchaseID. A false result stops the method before
                            // any parts line items are built.
                            var found = GALMELIN_Operations.GetPurchasesData(this,
                                                                              _MainWindow,
                                                                              null,
                                                                              saved,
                                                                              purchase.PurchaseID,
                                                                              _ReviewPurchase != null);
                            if (!found) return false;
                        }
                        else
                        {
                            // Copy of the purchase with the PO number, hold, adjusted and ship
                            // dates, KCD file name, FQ number and promo selection blanked, and the
                            // custom, third-party and promo flags set false. Detail and Parts are
                            // taken from purchase.
                            PurchasesExt data = new PurchasesExt
                            {
                                PDUserName = purchase.PDUserName,
                                Flag = purchase.Flag,
                                PurchaseID = purchase.PurchaseID,
                                SONumber = purchase.SONumber,
                                CompanyName = purchase.CompanyName,
                                CompanyAbbrev = purchase.CompanyAbbrev,
                                ContactName = purchase.ContactName,
                                ContactPhone = purchase.ContactPhone,
                                ContactFax = purchase.ContactFax,
                                ContactCell = purchase.ContactCell,
                                ContactEmail = purchase.ContactEmail,
                                SalesResponsibleFirstName = purchase.SalesResponsibleFirstName,
                                SalesResponsibleLastName = purchase.SalesResponsibleLastName,
                                ProjectName = purchase.ProjectName,
                                ProjectNumber = purchase.ProjectNumber,
                                OrderHold = purchase.OrderHold,
                                ShipPref = purchase.ShipPref,
                                Date = purchase.Date,
                                ProjectStandard = purchase.ProjectStandard,
                                ProjectType = purchase.ProjectType,
                                CustomerType = purchase.CustomerType,
                                ProjectPONum = string.Empty,
                                ProjectEstShipDate = purchase.ProjectEstShipDate,
                                HoldToDate = string.Empty,
                                AdjShipDate = string.Empty,
                                ShipDateTime = string.Empty,
                                FreightEstimate = purchase.FreightEstimate,
                                FreightFinal = purchase.FreightFinal,
                                ProjectNotes = purchase.ProjectNotes,
                                KCDFilename = string.Empty,
                                HasCustom = false,
                                HasThirdParty = false,
                                HasPromoCodes = false,
                                InternalNotes = purchase.InternalNotes,
                                CustomerNotes = purchase.CustomerNotes,
                                SurchargePercent = purchase.SurchargePercent,
                                TrackingNumber = purchase.TrackingNumber,
                                ShippingCompany = purchase.ShippingCompany,
                                PromoBoxChecked = false,
                                PromoBoxSelection = string.Empty,
                                FQNumber = string.Empty,
                                Status = purchase.Status,
                                CCList = purchase.CCList,
                                Detail = purchase.Detail,
                                Parts = purchase.Parts
                            };
                            // The prepared copy goes in place of a fresh query. A false result
                            // returns false, as in the other branch.
                            var found = GALMELIN_Operations.GetPurchasesData(this,
                                                                              _MainWindow,
                                                                              data,
                                                                              saved,
                                                                              purchase.PurchaseID,
                                                                              _ReviewPurchase != null);
                            if (!found) return false;
                        }
                        // Only when _ReviewPurchase is unset does the date box get today's server
                        // date as month/day/year without leading zeros; month 3, day 5 gives
                        // "3/5/" followed by the year.
                        if (_ReviewPurchase == null)
                        {
                            var time = GALMELIN_Operations.GetSQLServerTime();
                            string timestamp2 = string.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
                            PurchaseDateTb.Text = timestamp2;
                        }
                        // Cleared first, then set if any detail row of _MainWindow.PurchaseData
                        // (not purchase.Detail) is MaintKitShip, so a box left checked by an
                        // earlier load does not carry over.
                        MaintenanceKitShipsWithStructureCb.IsChecked = false;
                        foreach (var value2 in _MainWindow.PurchaseData.Detail)
                        {
                            if (value2.PartNumber == "MaintKitShip")
                            {
                                MaintenanceKitShipsWithStructureCb.IsChecked = true;
                                break;
                            }
                        }

                        #endregion

                        #region Populate PartsOrders
                        // Cleared before rebuilding so keys from a previous load cannot mix with
                        // this purchase's line items.
                        _MainWindow.PurchasesPartsDictionary.Clear();
                        List<PartsTableExt> existingParts = new List<PartsTableExt>();
                        // When saved is true the table name becomes "PurchasesParts.Saved",
                        // otherwise plain "PurchasesParts".
                        var tableData = "PurchasesParts" + (saved ? ".Saved" : string.Empty);
                        var list = new List<PurchasesPartsExt>();
                        // Without a backorder the parts are queried with retries until non-null.
                        // With a backorder, purchase.Parts is used as it is.
                        if (_BackorderPurchase == null)
                        {
                            list = GALMELIN_Operations.GetPurchasesParts(tableData, purchase.PurchaseID);
                            while (list == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                list = GALMELIN_Operations.GetPurchasesParts(tableData, purchase.PurchaseID);
                            }
                            if (list == null) return false;
                        }
                        else
                            list = purchase.Parts;

                        foreach (PurchasesPartsExt value2 in list)
                        {
                            // Surcharge rows never become line items. The comparison upper-cases
                            // and trims first, so " surcharge " is skipped as well.
                            if (value2.PartNumber.ToUpper().Trim() == "SURCHARGE")
                                continue;
                            double discToUse = _BackorderPurchase != null ? 0 : value2.Discount != "---" ? Convert.ToDouble(value2.Discount) : 0;
                            double regDisc = _BackorderPurchase != null ? 0 : value2.Discount != "---" ? Convert.ToDouble(value2.Discount) : 0;
                            // A row whose discount, distributor cost and total cost are all "---"
                            // gets a working discount of 100. Its RegDiscount stays 0 unless the
                            // catalog supplies one on the next line.
                            if (value2.Discount == "---" && value2.DistributorCost == "---" && value2.TotalCost == "---") discToUse = 100;

                            // A part present in PartsDictionary takes the catalog discount as its
                            // RegDiscount, replacing the value read from the row.
                            if (_MainWindow.PartsDictionary.ContainsKey(value2.PartNumber))
                                regDisc = _MainWindow.PartsDictionary[value2.PartNumber].Discount;

                            // ItemID is parsed from PartID when that is non-empty, and malformed
                            // text throws; otherwise a fresh Guid is made. Category is "PM" only
                            // when the part number is in CAB_PartNumbers and MSRP is exactly the
                            // string "0", so "0.00" does not qualify. Images come from the catalog
                            // entry, or stay empty for parts not in PartsDictionary.
                            var tempTable = new PartsTableExt
                            {
                                ID = value2.ID,
                                PartNumber = value2.PartNumber,
                                ItemID = (value2.PartID != null && value2.PartID != string.Empty) ? new Guid(value2.PartID) : Guid.NewGuid(),
                                Name = string.Empty,
                                Description = value2.Description,
                                LeadTime = GetPartLeadTimeFromPartNumber(value2.PartNumber),
                                LeadTimeDays = GetPartLeadTimeDaysFromPartNumber(value2.PartNumber),
                                Manufacturer = value2.Manufacturer,
                                Price = (_BackorderPurchase != null) ? 0 : Convert.ToDouble(value2.MSRP),
                                PromoCode = (_ReviewPurchase != null) ? value2.PromoCode : string.Empty,
                                RegDiscount = regDisc,
                                Discount = discToUse,
                                Weight = 0, // Not needed for Purchasing
                                MaxQty = 0, // Can't Order Any!
                                Qty = Convert.ToDouble(value2.Qty),
                                Material = GetPartMaterialFromPartNumber(value2.PartNumber),
                                Color = value2.Color,
                                Category = (PDU.Instance.CAB_PartNumbers.Contains(value2.PartNumber) && value2.MSRP == "0") 
                                            ? "PM" : GetCategoryFromPartNumber(value2.PartNumber),
                                Selectable = "False", // So it doesn't show up in the designer ever
                                Thumbnail = (_MainWindow.PartsDictionary.ContainsKey(value2.PartNumber)) ? _MainWindow.PartsDictionary[value2.PartNumber].Thumbnail : "",
                                FullImage = (_MainWindow.PartsDictionary.ContainsKey(value2.PartNumber)) ? _MainWindow.PartsDictionary[value2.PartNumber].FullImage : "",
                                SubItemsExt = value2.SubPartsExt,
                                Surcharge = value2.Surcharge
                            };
                            
                            // && binds tighter than ||. With _ReviewPurchase unset, any catalog
                            // part takes the catalog surcharge. With it set, the catalog value is
                            // used only when the stored surcharge is 0. For example, with
                            // _ReviewPurchase set, stored 2.5 and catalog 3, the part keeps 2.5;
                            // stored 0 becomes 3.
                            if (_ReviewPurchase == null && value2.PartNumber.ToUpper() != "SURCHARGE" && _MainWindow.PartsDictionary.ContainsKey(value2.PartNumber) ||
                                (_MainWindow.PartsDictionary.ContainsKey(value2.PartNumber) && value2.PartNumber.ToUpper() != "SURCHARGE" && value2.Surcharge == 0D))
                            {
                                tempTable.Surcharge = _MainWindow.PartsDictionary[value2.PartNumber].Surcharge;
                            }
                            else if (_ReviewPurchase != null && value2.PartNumber.ToUpper() != "SURCHARGE" && !_MainWindow.PartsDictionary.ContainsKey(value2.PartNumber))
                            {
                                var surcharge = 0D;
                                PartsTableExt specificPart = GALMELIN_Quavivan.GetSpecificPartFromDatabase(value2.PartNumber, false, PDU.Instance.PartsTableName);
                                if (specificPart != null)
                                {
                                    surcharge = specificPart.Surcharge;
                                }
                                if (surcharge != 0D)
                                    tempTable.Surcharge = surcharge;                                
                            }

                            // Rebuilt for every part. When several quote lists hold the same part
                            // number, the entry seen first in enumeration order is kept.
                            var processedQuoteItemsDictionary = new Dictionary<string, ComponentData>();
                            foreach (KeyValuePair<string, List<ComponentData>> entry in _MainWindow.QuoteItemsDictionary)
                            {
                                foreach(ComponentData compData in entry.Value)
                                {
                                    if (!processedQuoteItemsDictionary.ContainsKey(compData.Partnumber)) processedQuoteItemsDictionary.Add(compData.Partnumber, compData);
                                }
                            }

                            // Runs after the catalog step, so a quote item's manufacturer always
                            // wins. Its surcharge also wins unless _ReviewPurchase is set.
                            if (processedQuoteItemsDictionary.ContainsKey(tempTable.PartNumber))
                            {
                                tempTable.Manufacturer = processedQuoteItemsDictionary[tempTable.PartNumber].Manufacturer;
                                if (_ReviewPurchase == null)
                                    tempTable.Surcharge = processedQuoteItemsDictionary[tempTable.PartNumber].Surcharge;
                            }
                            existingParts.Add(tempTable);
                        }

                        // Second pass turns the collected rows into line items. A part number of
                        // "---" gets an editable line item followed by a 30 ms sleep; others get a
                        // regular one.
                        foreach (PartsTableExt value in existingParts)
                        {
                            if (value.PartNumber.ToUpper() == "SURCHARGE") continue;
                            Guid newKey;
                            if (value.PartNumber == "---")
                            {
                                newKey = CreateEditablePartsLineItem(value);
                                System.Threading.Thread.Sleep(30);
                            }
                            else
                                newKey = CreatePartsLineItem(value, false);

                            // Keyed by the string form of the Guid each Create call returns. A key
                            // already present keeps the first part, but the line item has still
                            // been created.
                            if (!_MainWindow.PurchasesPartsDictionary.ContainsKey(newKey.ToString()))
                                _MainWindow.PurchasesPartsDictionary.Add(newKey.ToString(), value);

                            #region add subparts to kit lineitem
                            // Each stored sub-part becomes a line item attached under the line
                            // item identified by newKey.
                            foreach (PurchasesPartsDetailExt details in value.SubItemsExt)
                            {
                                CreateSubPartsLineItem(1, details, newKey, true);
                            }
                            #endregion
                        }
                        #endregion

                        // Backordered items are added only for a backorder, one line item per item
                        // in each list of BackorderItems.
                        if (_BackorderPurchase != null)
                        {
                            #region If a backorder, add the remaining backordered items and remove the ones that have been ordered already
                            var dictionary = purchase.BackorderItems;
                            foreach (KeyValuePair<string, List<BasicCompData>> dictEntry in dictionary)
                            {
                                foreach (BasicCompData item in dictEntry.Value)
                                    CreateBackorderLineItem(item, false);
                            }
                            #endregion
                        }
                            // Filled after the parts list and before the summary, in the same way
                            // as the design-tab path.
                            SalesResponsibleFirstNameTb.Text = purchase.SalesResponsibleFirstName;
                            SalesResponsibleLastNameTb.Text = purchase.SalesResponsibleLastName;

                        // The summary is rebuilt after every line item exists, and the view
                        // returns to the top.
                        CreatePurchaseSummary(true);
                        PurchaseScroller.ScrollToHome();

                        // Default open to the Parts Order tab
                        if (KitDesignDictionary.Count > 0)
                            PurchaseTabControl.SelectedIndex = 1;
                        else
                            PurchaseTabControl.SelectedIndex = 2;
                        return true;
                    }
                    else
                    {
                        // With no usable design tab and loadData false, the method stops after the
                        // installer, attachment and CAB steps and still reports success.
                        return true;
                    }
                }
            }
            else
                return false;
        }
        /// <summary>
        /// Builds the window for a backorder from the data already held in purchase. The active ID
        /// becomes ReferencePurchaseID rather than PurchaseID, so GetPurchasesData below is called
        /// for the referenced purchase. Unlike the main entry method it has no result to return,
        /// and backordered items are always added.
        /// </summary>
        public void CreateBOPurchaseDataEntry(DateTime timestamp, string FolderPath, string Filename, PurchasesExt purchase)
        {
            _ActivePurchaseID = purchase.ReferencePurchaseID;

            // Design tabs are built only when the purchase has detail rows. The temp tab
            // dictionary is cleared before processBODesignTabs rather than after, and the current
            // user name is passed along.
            if (purchase.Detail.Count > 0)
            {
                _MainWindow.PurchasesDesignTabDictionaryTemp.Clear();
                processBODesignTabs(timestamp, purchase, _MainWindow.UserInformation.User_Name);

                this.Height += 1; // Force scroller to adjust to size of items just loaded
                this.Height -= 1;

                PurchaseScroller.ScrollToEnd();
                // Make designer tab default if there is a kit, otherwise the parts order tab is default
                if (purchase.Detail.Count > 0)
                    PurchaseTabControl.SelectedIndex = 1;
                else
                    PurchaseTabControl.SelectedIndex = 2;
            }

            #region Populate PurchaseOrderInfo for the general tab
            // Unlike the copy in CreatePurchaseDataEntry, this one keeps ProjectPONum and
            // ReferencePurchaseID and also carries the customer, delivery, install and installer
            // data.
            PurchasesExt data = new PurchasesExt
            {
                PDUserName = purchase.PDUserName,
                Flag = purchase.Flag,
                PurchaseID = purchase.PurchaseID,
                ReferencePurchaseID = purchase.ReferencePurchaseID,
                SONumber = purchase.SONumber,
                CompanyName = purchase.CompanyName,
                CompanyAbbrev = purchase.CompanyAbbrev,
                ContactName = purchase.ContactName,
                ContactPhone = purchase.ContactPhone,
                ContactFax = purchase.ContactFax,
                ContactCell = purchase.ContactCell,
                ContactEmail = purchase.ContactEmail,
                SalesResponsibleFirstName = purchase.SalesResponsibleFirstName,
                SalesResponsibleLastName = purchase.SalesResponsibleLastName,
                ProjectName = purchase.ProjectName,
                ProjectNumber = purchase.ProjectNumber,
                OrderHold = purchase.OrderHold,
                ShipPref = purchase.ShipPref,
                Date = purchase.Date,
                ProjectStandard = purchase.ProjectStandard,
                ProjectType = purchase.ProjectType,
                CustomerType = purchase.CustomerType,
                ProjectPONum = purchase.ProjectPONum,
                ProjectEstShipDate = purchase.ProjectEstShipDate,
                HoldToDate = string.Empty,
                AdjShipDate = string.Empty,
                ShipDateTime = string.Empty,
                FreightEstimate = purchase.FreightEstimate,
                FreightFinal = purchase.FreightFinal,
                ProjectNotes = purchase.ProjectNotes,
                KCDFilename = string.Empty,
                HasCustom = false,
                HasThirdParty = false,
                HasPromoCodes = false,
                InternalNotes = purchase.InternalNotes,
                CustomerNotes = purchase.CustomerNotes,
                SurchargePercent = purchase.SurchargePercent,
                TrackingNumber = purchase.TrackingNumber,
                ShippingCompany = purchase.ShippingCompany,
                PromoBoxChecked = false,
                PromoBoxSelection = string.Empty,
                FQNumber = string.Empty,
                Status = purchase.Status,
                CCList = purchase.CCList,
                Detail = purchase.Detail,
                Parts = purchase.Parts,
                CustomerInformation = purchase.CustomerInformation,
                DeliveryData = purchase.DeliveryData,
                InstallData = purchase.InstallData,
                InstallerData = purchase.InstallerData
            };
            // Called with saved and the final flag both false, whatever _ReviewPurchase holds. The
            // method goes on to fill the tab regardless of what this returns.
            GALMELIN_Operations.GetPurchasesData(this, _MainWindow, data, false, _ActivePurchaseID, false);

            SalesResponsibleFirstNameTb.Text = data.SalesResponsibleFirstName;
            // The grey background marks the sales name fields on a backorder; the text comes from
            // the prepared copy.
            SalesResponsibleFirstNameTb.Background = Brushes.LightGray;
            SalesResponsibleLastNameTb.Text = data.SalesResponsibleLastName;
            SalesResponsibleLastNameTb.Background = Brushes.LightGray;

            // On a backorder the date box is always set to today's server date, with no
            // _ReviewPurchase check.
            var time = GALMELIN_Operations.GetSQLServerTime();
            string timestamp2 = string.Format("{0}/{1}/{2}", time.Month, time.Day, time.Year);
            PurchaseDateTb.Text = timestamp2;

            #endregion

            #region Populate the PartsOrder Tab
            // Cleared so only this backorder's parts end up keyed in the dictionary.
            _MainWindow.PurchasesPartsDictionary.Clear();
            var tempParts = new List<PartsTableExt>();
            // Built the same way as in the database-only path, except that PromoCode is kept when
            // _BackorderPurchase is set rather than _ReviewPurchase. With a backorder, price and
            // both discounts are 0.
            foreach (PurchasesPartsExt ppe in purchase.Parts)
            {
                var newPart = new PartsTableExt
                {
                    ID = ppe.ID,
                    PartNumber = ppe.PartNumber,
                    ItemID = (ppe.PartID != null && ppe.PartID != string.Empty) ? new Guid(ppe.PartID) : Guid.NewGuid(),
                    Name = string.Empty,
                    Description = ppe.Description,
                    LeadTime = GetPartLeadTimeFromPartNumber(ppe.PartNumber),
                    LeadTimeDays = GetPartLeadTimeDaysFromPartNumber(ppe.PartNumber),
                    Manufacturer = ppe.Manufacturer,
                    Price = (_BackorderPurchase != null) ? 0 : Convert.ToDouble(ppe.MSRP),
                    PromoCode = (_BackorderPurchase != null) ? ppe.PromoCode : string.Empty,
                    RegDiscount = (_BackorderPurchase != null) ? 0 : ppe.Discount != "---" ? Convert.ToDouble(ppe.Discount) : 0,
                    Discount = (_BackorderPurchase != null) ? 0 : ppe.Discount != "---" ? Convert.ToDouble(ppe.Discount) : 0,
                    Weight = 0, // Not needed for Purchasing
                    MaxQty = 0, // Can't Order Any!
                    Qty = Convert.ToDouble(ppe.Qty),
                    Material = GetPartMaterialFromPartNumber(ppe.PartNumber),
                    Color = ppe.Color,
                    Category = (PDU.Instance.CAB_PartNumbers.Contains(ppe.PartNumber) && ppe.MSRP == "0")
                            ? "PM" : GetCategoryFromPartNumber(ppe.PartNumber),
                    Selectable = "False", // So it doesn't show up in the designer ever
                    Thumbnail = (_MainWindow.PartsDictionary.ContainsKey(ppe.PartNumber)) ? _MainWindow.PartsDictionary[ppe.PartNumber].Thumbnail : "",
                    FullImage = (_MainWindow.PartsDictionary.ContainsKey(ppe.PartNumber)) ? _MainWindow.PartsDictionary[ppe.PartNumber].FullImage : "",
                    SubItemsExt = ppe.SubPartsExt,
                    Surcharge = ppe.Surcharge
                };
                // Same precedence as in the other method: catalog surcharge always applies without
                // _ReviewPurchase, and only over a stored 0 with it. There is no single-part
                // database fallback for parts missing from the catalog.
                if (_ReviewPurchase == null && ppe.PartNumber.ToUpper() != "SURCHARGE" && _MainWindow.PartsDictionary.ContainsKey(ppe.PartNumber) ||
                    (_MainWindow.PartsDictionary.ContainsKey(ppe.PartNumber) && ppe.PartNumber.ToUpper() != "SURCHARGE" && ppe.Surcharge == 0D))
                {
                    newPart.Surcharge = _MainWindow.PartsDictionary[ppe.PartNumber].Surcharge;
                }

                // Rebuilt per part, as in the other method; the first occurrence of a part number
                // across the quote lists is kept.
                var processedQuoteItemsDictionary = new Dictionary<string, ComponentData>();
                foreach (KeyValuePair<string, List<ComponentData>> entry in _MainWindow.QuoteItemsDictionary)
                {
                    foreach (ComponentData compData in entry.Value)
                    {
                        if (!processedQuoteItemsDictionary.ContainsKey(compData.Partnumber)) processedQuoteItemsDictionary.Add(compData.Partnumber, compData);
                    }
                }

                if (processedQuoteItemsDictionary.ContainsKey(newPart.PartNumber))
                {
                    newPart.Manufacturer = processedQuoteItemsDictionary[newPart.PartNumber].Manufacturer;
                    if (_ReviewPurchase == null)
                        newPart.Surcharge = processedQuoteItemsDictionary[newPart.PartNumber].Surcharge;
                }
                
                tempParts.Add(newPart);
            }

            foreach (PartsTableExt tpe in tempParts)
            {
                if (tpe.PartNumber.ToUpper() == "SURCHARGE") continue;
                Guid newKey;
                if (tpe.PartNumber == "---")
                {
                    newKey = CreateEditablePartsLineItem(tpe);
                    System.Threading.Thread.Sleep(30);
                }
                else
                    newKey = CreatePartsLineItem(tpe,false);

                // A duplicate key keeps the first part. When DebugBeep is on, it sounds an 800 Hz
                // tone for 60 ms.
                if (!_MainWindow.PurchasesPartsDictionary.ContainsKey(newKey.ToString()))
                    _MainWindow.PurchasesPartsDictionary.Add(newKey.ToString(), tpe);
                else
                    if (PDU.Instance.DebugBeep) Console.Beep(800, 60);

                #region add subparts to kit lineitem
                foreach (PurchasesPartsDetailExt details in tpe.SubItemsExt)
                {
                    CreateSubPartsLineItem(1, details, newKey, true);
                }
                #endregion
            }
            // Hidden only when the purchase has no parts at all. A list holding only SURCHARGE
            // rows keeps the scroller visible, because those rows are in tempParts even though
            // they got no line item.
            if (purchase.Parts.Count == 0 && tempParts.Count == 0) PartsOrderScroller.Visibility = System.Windows.Visibility.Collapsed;
            else PartsOrderScroller.Visibility = System.Windows.Visibility.Visible;
            #endregion


            #region Add the backordered items
            // Added whether or not _BackorderPurchase is set. BackorderItems must not be null,
            // since foreach over null throws.
            var dictionary = purchase.BackorderItems;
            foreach (KeyValuePair<string, List<BasicCompData>> dictEntry in dictionary)
            {
                foreach (BasicCompData item in dictEntry.Value)
                    CreateBackorderLineItem(item, false);
            }
            #endregion

            // The summary is built after the parts and backordered line items, then the view goes
            // to the top. Tab 1 is chosen when detail rows exist, otherwise tab 2.
            CreatePurchaseSummary(true);
            PurchaseScroller.ScrollToHome();

            // Default open to the Parts Order tab
            if (purchase.Detail.Count > 0)
                PurchaseTabControl.SelectedIndex = 1;
            else
                PurchaseTabControl.SelectedIndex = 2;
        }
        /// <summary>
        /// Loads only the design tabs of a KCD file, with no purchase and no database queries. It
        /// returns nothing, so a null file result or a result without a usable first tab simply
        /// leaves the window unchanged.
        /// </summary>
        public void CreatePurchaseDataEntry(DateTime timestamp, string FolderPath, string Filename, bool MergeAllDesignTabs, bool loadData)
        {
            // No .kcd is appended here, so the combined path is passed exactly as given to
            // AddKCDToPurchase, LoadFile and processDesignTabs.
            string FullKCDPath = FolderPath + Filename;
            // Check which PlayDesigner was used to create the file.
            string pdVersion = GetPDVersionFromKCD(FolderPath, Filename);
            var KitDesignDictionary = GetDesignTabsFromKCD(FolderPath, Filename);
            if (KitDesignDictionary != null)
            {
                var designLists = KitDesignDictionary.Values.ToList();
                // Headers are read from the file itself, while kitDesignHeaders come from the keys
                // of the tab dictionary.
                var designHeaderLists = GetDesignTabsHeadersFromKCD(FullKCDPath);
                var kitDesignHeaders = KitDesignDictionary.Keys.ToList();
                var designTabDictionary = AddKCDToPurchase(designHeaderLists, kitDesignHeaders, FullKCDPath, MergeAllDesignTabs);
                // Every tab is stamped with the designer version read from the file before any tab
                // is processed.
                foreach (string key in designTabDictionary.Keys)
                {
                    designTabDictionary[key].PlayDesignerVer = pdVersion;
                }

                // Same gate as the purchase path: at least one tab, and a non-empty first key.
                if (designTabDictionary.Count > 0 && designTabDictionary.First().Key != string.Empty)
                {
                    // Loaded once with saved false before the tab loop, mirroring the purchase
                    // path.
                    LoadFile(timestamp, FullKCDPath, loadData, false);
                    int index = 0;
                    foreach (KeyValuePair<string, DesignTabInformation> dictEntry in designTabDictionary)
                    {
                        // index gives each tab's zero-based position in dictionary enumeration
                        // order.
                        processDesignTabs(FullKCDPath, index, timestamp, dictEntry, designLists, KitDesignDictionary);
                        index++;
                    }
                    // Cleared only after all tabs are processed, as in the purchase path.
                    _MainWindow.PurchasesDesignTabDictionaryTemp.Clear();

                    // The summary is built after the tabs, and the one-unit height change makes
                    // the scroller re-measure before it scrolls to the end.
                    CreatePurchaseSummary(true);
                    this.Height += 1; // Force scroller to adjust to size of items just loaded
                    this.Height -= 1;
                    PurchaseScroller.ScrollToEnd();
                }
            }
        }
        #endregion
    }
}
