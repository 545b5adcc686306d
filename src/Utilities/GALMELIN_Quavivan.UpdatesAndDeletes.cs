/*
 * Writes edits and deletions for SQL Server tables whose names the caller passes in. The pricing,
 * user, company and freight updates first read the stored row. They compare it property by
 * property with the edited object and call UpdateTableField once for each column that differs,
 * keyed on ID. The freight-group, annual-pricing, subcomponent and lead-time updates write their
 * columns without any comparison, and lead times are matched on Name instead of ID. Each delete
 * opens its own connection, puts the table name into the statement text and passes the row values
 * as parameters. Errors raised inside each method's try block are printed to the console and end
 * in either no return value or false.
 */
using Newtonsoft.Json.Linq;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Controls;

namespace PurchaseManager.Utilities
{
    public partial class GALMELIN_Quavivan
    {
        /// <summary>
        /// Brings the stored pricing row in line with Item by writing only the columns whose values
        /// differ, each through its own UpdateTableField call keyed on Item.ID. Nothing is
        /// returned, so a caller cannot tell a missing row or a failed write from success.
        /// </summary>
        public static void UpdatePlayDesignerPricing(PlayDesignerPricingExt Item, string tableName)
        {
            // This runs before the try block, so an exception from GetSQLServerTime reaches the
            // caller instead of being printed. The value is used only for the TimeStamp column
            // below.
            string currentTimestamp = GetSQLServerTime().ToString();
            string ID = Item.ID.ToString();

            try
            {
                // Retries the read once, after a pause through Utilities.ThreadDelay, if the row
                // cannot be read. A row that is still not found ends the call with no writes.
                PlayDesignerPricingExt pricing = GetPlayDesignerPricingByID(tableName, ID);
                if (pricing == null)
                {
                    Utilities.ThreadDelay();
                    pricing = GetPlayDesignerPricingByID(tableName, ID);
                }
                if (pricing == null)
                    return;

                // Each check compares the stored value with the edited one, and equal values cause
                // no write. For example, if only Price and Weight differ, exactly two
                // UpdateTableField calls run and every other column is left untouched.
                if (pricing.Part_Number != Item.Part_Number)
                    UpdateTableField(tableName, "Part_Number", Item.Part_Number, "ID", ID);
                if (pricing.Name != Item.Name)
                    UpdateTableField(tableName, "Name", Item.Name, "ID", ID);
                if (pricing.ItemCategory != Item.ItemCategory)
                    UpdateTableField(tableName, "ItemCategory", Item.ItemCategory, "ID", ID);
                if (pricing.Price != Item.Price)
                    UpdateTableField(tableName, "Price", Item.Price.ToString(), "ID", ID);
                if (pricing.LegacyPrice != Item.LegacyPrice)
                    UpdateTableField(tableName, "LegacyPrice", Item.LegacyPrice.ToString(), "ID", ID);
                if (pricing.Weight != Item.Weight)
                    UpdateTableField(tableName, "Weight", Item.Weight.ToString(), "ID", ID);
                if (pricing.Discount != Item.Discount)
                    UpdateTableField(tableName, "Discount", Item.Discount.ToString(), "ID", ID);
                if (pricing.DiscountType != Item.DiscountType)
                    UpdateTableField(tableName, "DiscountType", Item.DiscountType, "ID", ID);
                if (pricing.Manufacturer != Item.Manufacturer)
                    UpdateTableField(tableName, "Manufacturer", Item.Manufacturer, "ID", ID);
                if (pricing.LeadTime != Item.LeadTime)
                    UpdateTableField(tableName, "LeadTime", Item.LeadTime.ToString(), "ID", ID);
                if (pricing.FreightOverride != Item.FreightOverride)
                    UpdateTableField(tableName, "FreightOverride", Item.FreightOverride, "ID", ID);
                if (pricing.MinLeadTime != Item.MinLeadTime)
                    UpdateTableField(tableName, "MinLeadTime", Item.MinLeadTime.ToString(), "ID", ID);
                // The flag is written as "1" or "0" rather than through ToString.
                if (pricing.EngFlag != Item.EngFlag)
                    UpdateTableField(tableName, "EngFlag", Item.EngFlag ? "1" : "0", "ID", ID);
                if (pricing.Surcharge != Item.Surcharge)
                    UpdateTableField(tableName, "Surcharge", Item.Surcharge.ToString(), "ID", ID);
                // A differing TimeStamp is not copied from Item. The column instead receives the
                // server time read at the start, so the row records when this update ran.
                if (pricing.TimeStamp != Item.TimeStamp)
                    UpdateTableField(tableName, "TimeStamp", currentTimestamp, "ID", ID);
                if (pricing.ChildCap != Item.ChildCap)
                    UpdateTableField(tableName, "ChildCap", Item.ChildCap, "ID", ID);
                if (pricing.FallHeight != Item.FallHeight)
                    UpdateTableField(tableName, "FallHeight", Item.FallHeight, "ID", ID);
                if (pricing.FallHeightAdj != Item.FallHeightAdj)
                    UpdateTableField(tableName, "FallHeightAdj", Item.FallHeightAdj, "ID", ID);
                if (pricing.ElevHeight != Item.ElevHeight)
                    UpdateTableField(tableName, "ElevHeight", Item.ElevHeight, "ID", ID);
                if (pricing.StartDate != Item.StartDate)
                    UpdateTableField(tableName, "StartDate", Item.StartDate, "ID", ID);
                if (pricing.EndDate != Item.EndDate)
                    UpdateTableField(tableName, "EndDate", Item.EndDate, "ID", ID);
            }
            catch (Exception ex)
            {
                // Only the message is printed. Columns after the one whose write threw are never
                // written.
                Console.WriteLine($"UpdatePlayDesignerPricing Error:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Uses the same compare-then-write pattern as the pricing update, applied to a user row
        /// keyed on User.ID. Unlike the pricing update, a failed lookup is not retried.
        /// </summary>
        public static void UpdatePlayDesignerUserEntry(PlayDesignerUserExt User, string tableName)
        {
            // This runs outside the try block, so a failure while reading the server time reaches
            // the caller.
            string currentTimestamp = GetSQLServerTime().ToString();
            string ID = User.ID.ToString();

            try
            {
                // No null check follows this lookup. If no row matches, the first comparison
                // throws, the catch prints the error and no column is written.
                PlayDesignerUserExt pricing = GetPDUserByID(tableName, ID);

                if (pricing.Company_Name != User.Company_Name)
                    UpdateTableField(tableName, "Company_Name", User.Company_Name, "ID", ID);
                if (pricing.Company_Abbrev != User.Company_Abbrev)
                    UpdateTableField(tableName, "Company_Abbrev", User.Company_Abbrev, "ID", ID);
                if (pricing.SerialNumber != User.SerialNumber)
                    UpdateTableField(tableName, "SerialNumber", User.SerialNumber, "ID", ID);
                if (pricing.User_Name != User.User_Name)
                    UpdateTableField(tableName, "User_Name", User.User_Name, "ID", ID);
                if (pricing.Cypher != User.Cypher)
                    UpdateTableField(tableName, "Cypher", User.Cypher, "ID", ID);
                if (pricing.Department != User.Department)
                    UpdateTableField(tableName, "Department", User.Department, "ID", ID);
                if (pricing.Contact_ID != User.Contact_ID)
                    UpdateTableField(tableName, "Contact_ID", User.Contact_ID, "ID", ID);
                if (pricing.AccountNum != User.AccountNum)
                    UpdateTableField(tableName, "AccountNum", User.AccountNum, "ID", ID);
                if (pricing.Email != User.Email)
                    UpdateTableField(tableName, "Email", User.Email, "ID", ID);
                if (pricing.UserLibrary != User.UserLibrary)
                    UpdateTableField(tableName, "UserLibrary", User.UserLibrary, "ID", ID);
                if (pricing.UserFeatures != User.UserFeatures)
                    UpdateTableField(tableName, "UserFeatures", User.UserFeatures, "ID", ID);
                if (pricing.UserClass != User.UserClass)
                    UpdateTableField(tableName, "UserClass", User.UserClass, "ID", ID);
                if (pricing.UserType != User.UserType)
                    UpdateTableField(tableName, "UserType", User.UserType, "ID", ID);
                if (pricing.TrueUserType != User.TrueUserType)
                    UpdateTableField(tableName, "TrueUserType", User.TrueUserType, "ID", ID);
                if (pricing.RegNumber != User.RegNumber)
                    UpdateTableField(tableName, "RegNumber", User.RegNumber, "ID", ID);
                if (pricing.PriceAdjustment != User.PriceAdjustment)
                    UpdateTableField(tableName, "PriceAdjustment", User.PriceAdjustment, "ID", ID);
                if (pricing.Pricing != User.Pricing)
                    UpdateTableField(tableName, "Pricing", User.Pricing, "ID", ID);
                if (pricing.AX != User.AX)
                    UpdateTableField(tableName, "AX", User.AX, "ID", ID);
                if (pricing.PM != User.PM)
                    UpdateTableField(tableName, "PM", User.PM, "ID", ID);
                // KCDDWG is written as "1" or "0", the only column in this method converted from a
                // flag.
                if (pricing.KCDDWG != User.KCDDWG)
                    UpdateTableField(tableName, "KCDDWG", User.KCDDWG ? "1" : "0", "ID", ID);
                if (pricing.Version != User.Version)
                    UpdateTableField(tableName, "Version", User.Version, "ID", ID);
                // Unlike the pricing update, TimeStamp and ActivityTimeStamp take the values
                // carried by User rather than the server time.
                if (pricing.TimeStamp != User.TimeStamp)
                    UpdateTableField(tableName, "TimeStamp", User.TimeStamp, "ID", ID);
                if (pricing.ActivityTimeStamp != User.ActivityTimeStamp)
                    UpdateTableField(tableName, "ActivityTimeStamp", User.ActivityTimeStamp, "ID", ID);
                if (pricing.Active != User.Active)
                    UpdateTableField(tableName, "Active", User.Active, "ID", ID);
                if (pricing.HardwareID != User.HardwareID)
                    UpdateTableField(tableName, "HardwareID", User.HardwareID, "ID", ID);
                if (pricing.CPU_Name != User.CPU_Name)
                    UpdateTableField(tableName, "CPU_Name", User.CPU_Name, "ID", ID);
                if (pricing.CPU_Family != User.CPU_Family)
                    UpdateTableField(tableName, "CPU_Family", User.CPU_Family, "ID", ID);
                if (pricing.CPU_Cores != User.CPU_Cores)
                    UpdateTableField(tableName, "CPU_Cores", User.CPU_Cores, "ID", ID);
                if (pricing.CPU_Score != User.CPU_Score)
                    UpdateTableField(tableName, "CPU_Score", User.CPU_Score, "ID", ID);
                if (pricing.CPU_ID != User.CPU_ID)
                    UpdateTableField(tableName, "CPU_ID", User.CPU_ID, "ID", ID);
                if (pricing.HDD_Serial != User.HDD_Serial)
                    UpdateTableField(tableName, "HDD_Serial", User.HDD_Serial, "ID", ID);
                if (pricing.HDD_Name != User.HDD_Name)
                    UpdateTableField(tableName, "HDD_Name", User.HDD_Name, "ID", ID);
                if (pricing.HDD_Space != User.HDD_Space)
                    UpdateTableField(tableName, "HDD_Space", User.HDD_Space, "ID", ID);
                if (pricing.HDD_ID != User.HDD_ID)
                    UpdateTableField(tableName, "HDD_ID", User.HDD_ID, "ID", ID);
                if (pricing.BIOS_SM != User.BIOS_SM)
                    UpdateTableField(tableName, "BIOS_SM", User.BIOS_SM, "ID", ID);
                if (pricing.BIOS_Serial != User.BIOS_Serial)
                    UpdateTableField(tableName, "BIOS_Serial", User.BIOS_Serial, "ID", ID);
                if (pricing.BIOS_Caption != User.BIOS_Caption)
                    UpdateTableField(tableName, "BIOS_Caption", User.BIOS_Caption, "ID", ID);
                if (pricing.BIOS_Maker != User.BIOS_Maker)
                    UpdateTableField(tableName, "BIOS_Maker", User.BIOS_Maker, "ID", ID);
                if (pricing.BIOS_ID != User.BIOS_ID)
                    UpdateTableField(tableName, "BIOS_ID", User.BIOS_ID, "ID", ID);
                if (pricing.SystemMemory != User.SystemMemory)
                    UpdateTableField(tableName, "SystemMemory", User.SystemMemory, "ID", ID);
            }
            catch (Exception ex)
            {
                // Columns after the one that threw are not written, and the caller gets no signal
                // of the failure.
                Console.WriteLine($"UpdatePlayDesignerUserEntry Error:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Updates a distributor company row by comparing it with the stored copy and writing each
        /// differing column, keyed on company.ID. Returns true once all comparisons finish. Returns
        /// false if anything throws, including the case where no stored company has that ID.
        /// </summary>
        internal static bool UpdateDistributorCompany(string tableName, DistributorCompanyExt company)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    // Writes are keyed on the passed record's ID, and the stored copy is found by
                    // that same ID, so an edited abbreviation or name still finds this company's row.
                    string Key = company.ID;

                    // The full company collection is requested with false as the second argument,
                    // and its values are scanned for the matching ID. If none matches, comp is
                    // null, the first comparison throws, and the catch turns that into a false
                    // result.
                    DistributorCompanyExt comp = GetDistributorCompanies(tableName, false).Values.FirstOrDefault(c => c.ID == Key);
                    if (comp.AccountNum != company.AccountNum)
                        UpdateTableField(tableName, "AccountNum", company.AccountNum, "ID", Key);
                    if (comp.Company_Name != company.Company_Name)
                        UpdateTableField(tableName, "Company_Name", company.Company_Name, "ID", Key);
                    if (comp.Company_Name_Abbrev != company.Company_Name_Abbrev)
                        UpdateTableField(tableName, "Company_Name_Abbrev", company.Company_Name_Abbrev, "ID", Key);
                    if (comp.Company_Foreign != company.Company_Foreign)
                        UpdateTableField(tableName, "Company_Foreign", company.Company_Foreign, "ID", Key);
                    if (comp.Company_Address != company.Company_Address)
                        UpdateTableField(tableName, "Company_Address", company.Company_Address, "ID", Key);
                    if (comp.Company_Address_Line2 != company.Company_Address_Line2)
                        UpdateTableField(tableName, "Company_Address_Line2", company.Company_Address_Line2, "ID", Key);
                    if (comp.Company_City != company.Company_City)
                        UpdateTableField(tableName, "Company_City", company.Company_City, "ID", Key);
                    if (comp.Company_State != company.Company_State)
                        UpdateTableField(tableName, "Company_State", company.Company_State, "ID", Key);
                    if (comp.Company_Zip != company.Company_Zip)
                        UpdateTableField(tableName, "Company_Zip", company.Company_Zip, "ID", Key);
                    if (comp.Company_Country != company.Company_Country)
                        UpdateTableField(tableName, "Company_Country", company.Company_Country, "ID", Key);
                    if (comp.Company_Territories != company.Company_Territories)
                        UpdateTableField(tableName, "Company_Territories", company.Company_Territories, "ID", Key);
                    if (comp.Company_Notes != company.Company_Notes)
                        UpdateTableField(tableName, "Company_Notes", company.Company_Notes, "ID", Key);
                    if (comp.Company_TollFree != company.Company_TollFree)
                        UpdateTableField(tableName, "Company_TollFree", company.Company_TollFree, "ID", Key);
                    if (comp.Company_Phone != company.Company_Phone)
                        UpdateTableField(tableName, "Company_Phone", company.Company_Phone, "ID", Key);
                    if (comp.Company_Fax != company.Company_Fax)
                        UpdateTableField(tableName, "Company_Fax", company.Company_Fax, "ID", Key);
                    if (comp.Company_Email != company.Company_Email)
                        UpdateTableField(tableName, "Company_Email", company.Company_Email, "ID", Key);
                    if (comp.Company_Website != company.Company_Website)
                        UpdateTableField(tableName, "Company_Website", company.Company_Website, "ID", Key);
                    if (comp.Company_MailTo_Address != company.Company_MailTo_Address)
                        UpdateTableField(tableName, "Company_MailTo_Address", company.Company_MailTo_Address, "ID", Key);
                    if (comp.Company_MailTo_City != company.Company_MailTo_City)
                        UpdateTableField(tableName, "Company_MailTo_City", company.Company_MailTo_City, "ID", Key);
                    if (comp.Company_MailTo_State != company.Company_MailTo_State)
                        UpdateTableField(tableName, "Company_MailTo_State", company.Company_MailTo_State, "ID", Key);
                    if (comp.Company_MailTo_Zip != company.Company_MailTo_Zip)
                        UpdateTableField(tableName, "Company_MailTo_Zip", company.Company_MailTo_Zip, "ID", Key);
                    if (comp.Company_MailTo_Country != company.Company_MailTo_Country)
                        UpdateTableField(tableName, "Company_MailTo_Country", company.Company_MailTo_Country, "ID", Key);
                    if (comp.Company_FreightTo_Address != company.Company_FreightTo_Address)
                        UpdateTableField(tableName, "Company_FreightTo_Address", company.Company_FreightTo_Address, "ID", Key);
                    if (comp.Company_FreightTo_City != company.Company_FreightTo_City)
                        UpdateTableField(tableName, "Company_FreightTo_City", company.Company_FreightTo_City, "ID", Key);
                    if (comp.Company_FreightTo_State != company.Company_FreightTo_State)
                        UpdateTableField(tableName, "Company_FreightTo_State", company.Company_FreightTo_State, "ID", Key);
                    if (comp.Company_FreightTo_Zip != company.Company_FreightTo_Zip)
                        UpdateTableField(tableName, "Company_FreightTo_Zip", company.Company_FreightTo_Zip, "ID", Key);
                    if (comp.Company_FreightTo_Country != company.Company_FreightTo_Country)
                        UpdateTableField(tableName, "Company_FreightTo_Country", company.Company_FreightTo_Country, "ID", Key);
                    // These adjustment and lead-time values are converted with ToString before
                    // writing. The other company columns are passed through as they are.
                    if (comp.DiscountAdjustment != company.DiscountAdjustment)
                        UpdateTableField(tableName, "DiscountAdjustment", company.DiscountAdjustment.ToString(), "ID", Key);
                    if (comp.SFDiscountAdjustment != company.SFDiscountAdjustment)
                        UpdateTableField(tableName, "SFDiscountAdjustment", company.SFDiscountAdjustment.ToString(), "ID", Key);
                    if (comp.QuavivanLeadtime != company.QuavivanLeadtime)
                        UpdateTableField(tableName, "QuavivanLeadtime", company.QuavivanLeadtime.ToString(), "ID", Key);
                    if (comp.Active != company.Active)
                        UpdateTableField(tableName, "Active", company.Active, "ID", Key);
                }

                // True does not mean any column changed; it is also returned when every value
                // already matched.
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdateDistributorCompany Error:\n\n{ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Writes all four freight group columns unconditionally, keyed on the group's ID, without
        /// reading the stored row first. If a write throws, the later columns are skipped and false
        /// is returned.
        /// </summary>
        internal static bool UpdateFreightGroupData(FreightGroupData freightGroupData, string tableName)
        {
            try
            {
                // The same key string is reused for all four writes, so every write targets the
                // same row.
                string key = freightGroupData.ID.ToString();
                UpdateTableField(tableName, "FreightGroup", freightGroupData.FreightGroup, "ID", key);
                UpdateTableField(tableName, "Min", freightGroupData.Min.ToString(), "ID", key);
                UpdateTableField(tableName, "Max", freightGroupData.Max.ToString(), "ID", key);
                UpdateTableField(tableName, "FreightQuote", freightGroupData.FreightQuote, "ID", key);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdateFreightGroupData Error:\n\n{ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Compare-then-write update for a freight row. Returns true only when the stored row was
        /// found and each differing column was written. A missing row or an exception gives false.
        /// </summary>
        internal static bool UpdateFreightData(FreightData freightData, string tableName)
        {
            try
            {
                string ID = freightData.ID.ToString();

                // Same single retry as the pricing update. If the row is still not found,
                // storedFreightData stays null and the method returns false.
                FreightData storedFreightData = GetFreightData(tableName, ID);
                if (storedFreightData == null)
                {
                    Utilities.ThreadDelay();
                    storedFreightData = GetFreightData(tableName, ID);
                }

                // Only these four properties are compared and written by this method.
                if (storedFreightData != null)
                {
                    // GroupName is stored in the column named Type, not in a column matching the
                    // property name.
                    if (storedFreightData.GroupName != freightData.GroupName)
                        UpdateTableField(tableName, "Type", freightData.GroupName, "ID", ID);
                    if (storedFreightData.UserDeletable != freightData.UserDeletable)
                        UpdateTableField(tableName, "UserDeletable", freightData.UserDeletable.ToString(), "ID", ID);
                    if (storedFreightData.UserModifiable != freightData.UserModifiable)
                        UpdateTableField(tableName, "UserModifiable", freightData.UserModifiable.ToString(), "ID", ID);
                    if (storedFreightData.Active != freightData.Active)
                        UpdateTableField(tableName, "Active", freightData.Active.ToString(), "ID", ID);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdateFreightData Error:\n\n{ex.Message}");
                return false;
            }

            // Reached only when both reads returned null.
            return false;
        }

        /// <summary>
        /// Writes the entries flagged Updated, finding each row by a Name column equal to the
        /// dictionary key. LeadTime, Manufacturer and DateModified come from the entry and
        /// ModifiedBy comes from username; all four are written without reading the stored values.
        /// A dictionary that is empty, or that has no updated entries, returns true with no writes.
        /// </summary>
        internal static bool UpdateLeadTimes(Dictionary<string, LeadTimes> leadTimes, string tableName, string username)
        {
            try
            {
                foreach (KeyValuePair<string, LeadTimes> pair in leadTimes)
                {
                    // Entries not marked Updated are left alone. For example, with three entries
                    // of which one is updated, four column writes run, all for that single key.
                    if (!pair.Value.Updated)
                        continue;

                    UpdateTableField(tableName, "LeadTime", pair.Value.LeadTime, "Name", pair.Key);
                    UpdateTableField(tableName, "Manufacturer", pair.Value.Manufacturer, "Name", pair.Key);
                    UpdateTableField(tableName, "DateModified", pair.Value.DateModified, "Name", pair.Key);
                    UpdateTableField(tableName, "ModifiedBy", username, "Name", pair.Key);
                }

                // The Updated flags are not cleared here, so calling again with the same
                // dictionary writes the same entries again.
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdateLeadTimes Error:\n\n{ex.Message}");
                // Entries after the one whose write threw are not processed.
                return false;
            }
        }

        /// <summary>
        /// Writes only Price and LegacyPrice for Item.ID. Both are written unconditionally, with no
        /// read of the stored row and no timestamp change.
        /// </summary>
        public static void UpdateAnnualPlayDesignerPricing(PlayDesignerPricingExt Item, string tableName)
        {
            try
            {
                UpdateTableField(tableName, "Price", Item.Price.ToString(), "ID", Item.ID.ToString());
                UpdateTableField(tableName, "LegacyPrice", Item.LegacyPrice.ToString(), "ID", Item.ID.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine($"UpdateAnnualPlayDesignerPricing Error:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Overwrites all eight subcomponent columns for Item.ID without comparing against the
        /// stored row, so each call issues eight writes even when nothing changed.
        /// </summary>
        public static void UpdateSubcomponentEntry(PlayDesignerSubComponents Item, string tableName)
        {
            try
            {
                UpdateTableField(tableName, "PartNumber", Item.PartNumber, "ID", Item.ID.ToString());
                UpdateTableField(tableName, "PD_PartNumber", Item.PD_PartNumber, "ID", Item.ID.ToString());
                UpdateTableField(tableName, "AX_PartNumber", Item.AX_PartNumber, "ID", Item.ID.ToString());
                UpdateTableField(tableName, "Description", Item.Description, "ID", Item.ID.ToString());
                UpdateTableField(tableName, "SystemType", Item.SystemType, "ID", Item.ID.ToString());
                UpdateTableField(tableName, "Category", Item.Category, "ID", Item.ID.ToString());
                UpdateTableField(tableName, "PrefixList", Item.PrefixList, "ID", Item.ID.ToString());
                UpdateTableField(tableName, "Active", Item.Active.ToString(), "ID", Item.ID.ToString());
            }
            catch (Exception ex)
            {
                // A write that throws skips the remaining columns, and the void return hides the
                // failure from the caller.
                Console.WriteLine($"UpdateSubcomponentEntry Error:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Records one log entry for the whole batch, then deletes each list type by its Type
        /// value. Returns true only after the log write succeeds and every delete runs. An empty
        /// list, a failed log write or an exception gives false, and in the first two cases nothing
        /// is deleted.
        /// </summary>
        internal static bool DeleteListTypeFromTable(List<SQLTables.ListType> itemsToDelete, string tableName, string User)
        {
            // An empty list returns false at once, with no log entry and no delete.
            if (itemsToDelete.Count > 0)
            {
                try
                {
                    string event_type = "DELETE";
                    string plural = "ListType";
                    // A single item is logged as DELETE with ListType; two or more are logged as
                    // DELETEMULTIPLE with ListTypes.
                    if (itemsToDelete.Count > 1)
                    {
                        plural = "ListTypes";
                        event_type = "DELETEMULTIPLE";
                    }
                    string event_description = string.Empty;

                    // Builds a comma-separated list of the Type values; for types A, B and C the
                    // loop yields "A, B, C". The separator is added after each item for which !=
                    // against the list's last element holds. An earlier item that compares equal
                    // to the last one therefore gets no separator.
                    foreach (SQLTables.ListType listType in itemsToDelete)
                    {
                        event_description += listType.Type;

                        if (listType != itemsToDelete.Last())
                            event_description += ", ";
                    }

                    // The log entry is written before any delete, so the deletes run only once the
                    // event has been recorded.
                    bool result = CreatePlayDesignerSQLLogEntry(event_type, event_description, plural, User, tableName);
                    if (result)
                    {
                        foreach (SQLTables.ListType listType in itemsToDelete)
                        {
                            // Each item opens its own connection. A failure on one item stops the
                            // loop after the earlier deletes have already run, and the method
                            // returns false.
                            using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                            {
                                connection.Open();

                                string query = string.Empty;

                                // Matching on Type removes every row of the table with that Type
                                // value, not just a single row.
                                query = string.Format("DELETE FROM [dbo].[{0}] WHERE [Type] = @Type;", tableName);

                                // Execute the DELETE statement
                                SqlCommand command = new SqlCommand(query, connection);
                                // A null Type is sent as an empty string, so the statement then
                                // matches rows whose Type is empty.
                                command.Parameters.AddWithValue("@Type", (object)listType.Type ?? string.Empty);
                                command.ExecuteNonQuery();
                            }
                        }

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(string.Format("Error Message: {0}", ex.Message));
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes every row where both the installer name and the company abbreviation match. The
        /// guard rejects empty strings but not null, so a null name or abbreviation passes and is
        /// sent as an empty string. The affected-row count is not checked: true means the statement
        /// ran, even if no row matched.
        /// </summary>
        internal static bool DeleteInstallerByNameAndAbbrev(string tableName, string name, string abbrev)
        {
            if (name != string.Empty && abbrev != string.Empty)
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                    {
                        connection.Open();

                        // Construct the DELETE query
                        string query = string.Empty;

                        // The table name is placed into the text with string.Format because SQL
                        // parameters cannot stand for identifiers. The compared values go through
                        // parameters instead.
                        query = string.Format("DELETE FROM [dbo].[{0}] WHERE [InstallerCompanyName] = @Name AND [Company_Abbrev]=@Abbrev;", tableName);

                        // Create the command object
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@Name", name ?? string.Empty);
                            command.Parameters.AddWithValue("@Abbrev", abbrev ?? string.Empty);

                            // Execute the DELETE statement
                            command.ExecuteNonQuery();
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"DeleteInstallerByNameAndAbbrev Error:\n\n{ex.Message}");
                }
            }

            // Also reached after a caught exception, because the catch block prints without
            // returning.
            return false;
        }

        /// <summary>
        /// Performs the same two-column delete as the installer method, matched on
        /// CustomerCompanyName and Company_Abbrev. It has the same handling of empty and null input
        /// and the same meaning for true.
        /// </summary>
        internal static bool DeleteCustomerByNameAndAbbrev(string tableName, string name, string abbrev)
        {
            if (name != string.Empty && abbrev != string.Empty)
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                    {
                        connection.Open();

                        // Construct the DELETE query
                        string query = string.Empty;

                        query = string.Format("DELETE FROM [dbo].[{0}] WHERE [CustomerCompanyName] = @Name AND [Company_Abbrev]=@Abbrev;", tableName);

                        // Create the command object
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@Name", name ?? string.Empty);
                            command.Parameters.AddWithValue("@Abbrev", abbrev ?? string.Empty);

                            // Execute the DELETE statement
                            command.ExecuteNonQuery();
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"DeleteCustomerByNameAndAbbrev Error:\n\n{ex.Message}");
                }
            }

            // Reached for empty input or after a caught exception.
            return false;
        }

        /// <summary>
        /// Performs the same two-column delete as the installer method, matched on LocationName and
        /// Company_Abbrev.
        /// </summary>
        internal static bool DeleteDeliveryLocationByNameAndAbbrev(string tableName, string name, string abbrev)
        {
            if (name != string.Empty && abbrev != string.Empty)
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                    {
                        connection.Open();

                        // Construct the DELETE query
                        string query = string.Empty;

                        query = string.Format("DELETE FROM [dbo].[{0}] WHERE [LocationName] = @Name AND [Company_Abbrev]=@Abbrev;", tableName);

                        // Create the command object
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@Name", name ?? string.Empty);
                            command.Parameters.AddWithValue("@Abbrev", abbrev ?? string.Empty);

                            // Execute the DELETE statement
                            command.ExecuteNonQuery();
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"DeleteDeliveryLocationByNameAndAbbrev Error:\n\n{ex.Message}");
                }
            }

            // Reached for empty input or after a caught exception.
            return false;
        }

        /// <summary>
        /// Deletes the note whose ID matches. An ID of -1 skips the database and returns false. Any
        /// other value returns true once the statement runs, including an ID that matches no row.
        /// </summary>
        internal static bool DeleteQuoteNote(string tableName, QuoteNote note)
        {
            if (note.ID != -1)
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                    {
                        connection.Open();

                        // Construct the DELETE query
                        string query = string.Empty;

                        query = string.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", tableName);

                        // Create the command object
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@ID", note.ID);

                            // Execute the DELETE statement
                            command.ExecuteNonQuery();
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"DeleteQuoteNote Error:\n\n{ex.Message}");
                }
            }

            // Reached for an ID of -1 or after a caught exception.
            return false;
        }

        /// <summary>
        /// Reminder IDs are strings. An empty ID returns false without a query, while a null ID
        /// passes the guard and is sent as an empty string.
        /// </summary>
        internal static bool DeleteQuoteReminder(string tableName, QuoteReminderType reminder)
        {
            if (reminder.ID != string.Empty)
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                    {
                        connection.Open();

                        // Construct the DELETE query
                        string query = string.Empty;

                        query = string.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", tableName);

                        // Create the command object
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@ID", (object)reminder.ID ?? string.Empty);

                            // Execute the DELETE statement
                            command.ExecuteNonQuery();
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"DeleteQuoteReminder Error:\n\n{ex.Message}");
                }
            }

            // Reached for an empty ID or after a caught exception.
            return false;
        }

        /// <summary>
        /// Mirrors the note delete: -1 skips the query, and any other ID returns true once the
        /// statement runs.
        /// </summary>
        internal static bool DeleteLeadTime(string tableName, LeadTimes lt)
        {
            if (lt.ID != -1)
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                    {
                        connection.Open();

                        // Construct the DELETE query
                        string query = string.Empty;

                        query = string.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", tableName);

                        // Create the command object
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@ID", lt.ID);

                            // Execute the DELETE statement
                            command.ExecuteNonQuery();
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"DeleteLeadTime Error:\n\n{ex.Message}");
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same string-ID handling as the reminder delete: empty is skipped, and null is
        /// sent as an empty string.
        /// </summary>
        internal static bool DeleteGenSpec(string tableName, GeneralSpecType genspec)
        {
            if (genspec.ID != string.Empty)
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                    {
                        connection.Open();

                        // Construct the DELETE query
                        string query = string.Empty;

                        query = string.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", tableName);

                        // Create the command object
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@ID", (object)genspec.ID ?? string.Empty);

                            // Execute the DELETE statement
                            command.ExecuteNonQuery();
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"DeleteGenSpec Error:\n\n{ex.Message}");
                }
            }

            return false;
        }

        /// <summary>
        /// Here the value that skips the query is 0 rather than -1.
        /// </summary>
        internal static bool DeleteSpecLink(string tableName, SpecLookupData specLink)
        {
            if (specLink.ID != 0)
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                    {
                        connection.Open();

                        // Construct the DELETE query
                        string query = string.Empty;

                        query = string.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", tableName);

                        // Create the command object
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@ID", specLink.ID);

                            // Execute the DELETE statement
                            command.ExecuteNonQuery();
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"DeleteSpecLink Error:\n\n{ex.Message}");
                }
            }

            // Reached for an ID of 0 or after a caught exception.
            return false;
        }

        /// <summary>
        /// Deletes rows matching both AccountNum and TerritoryKey, with no guard on either value. A
        /// null in either is sent as an empty string, so the statement then matches rows where that
        /// column is empty. Returns true once the statement runs.
        /// </summary>
        internal static bool DeleteTerritory(string tableName, TerritoryType territory)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    // Construct the DELETE query
                    string query = string.Empty;

                    query = string.Format("DELETE FROM [dbo].[{0}] WHERE [AccountNum] = @AccountNum AND [TerritoryKey] = @TerritoryKey;", tableName);

                    // Create the command object
                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@AccountNum", (object)territory.AccountNum ?? string.Empty);
                        command.Parameters.AddWithValue("@TerritoryKey", (object)territory.TerritoryKey ?? string.Empty);

                        // Execute the DELETE statement
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"DeleteTerritory Error:\n\n{ex.Message}");
            }

            // Reached only after an exception was caught and printed.
            return false;
        }
    }
}
