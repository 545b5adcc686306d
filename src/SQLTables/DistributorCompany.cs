/*
 * Holds one distributor company as plain get/set properties over private fields, with no
 * validation, parsing or behaviour of its own. Every field except PriceAdjustment is a string that
 * starts as string.Empty, so flag fields such as Active begin as neither "1" nor "0" until a
 * caller sets them. The record keeps three address blocks side by side: the main one, a mail-to
 * one and a freight-to one. Each has its own street, city, state, zip and country fields, and
 * nothing copies one block into another.
 */
namespace SQLTables
{
    /// <summary>
    /// Distributor company record (DistributorCompanies table). Active, Company_Foreign and
    /// Company_Territories_Exclusive are "1" or "0". PriceAdjustment is a multiplier and starts at 1.
    /// </summary>
    public class DistributorCompany
    {
        #region Private Members

        /// <summary>
        /// ID and AccountNum are both text and are kept apart; neither is derived from the other,
        /// and neither is checked for being numeric.
        /// </summary>
        private string _ID = string.Empty;
        private string _AccountNum = string.Empty;
        private string _Company_Name = string.Empty;
        private string _Company_Name_Abbrev = string.Empty;
        private string _Company_Address = string.Empty;
        private string _Company_Address_Line2 = string.Empty;
        private string _Company_City = string.Empty;
        private string _Company_State = string.Empty;
        private string _Company_Zip = string.Empty;
        private string _Company_Country = string.Empty;
        /// <summary>
        /// Territories are held in a single string, and any list inside it is in a format this
        /// class neither splits nor checks.
        /// </summary>
        private string _Company_Territories = string.Empty;
        /// <summary>
        /// Like Active and Company_Foreign, this starts as string.Empty, so on a fresh instance a
        /// test for "1" and a test for "0" both fail.
        /// </summary>
        private string _Company_Territories_Exclusive = string.Empty;
        private string _Company_Territories_Notes = string.Empty;
        private string _Company_Notes = string.Empty;
        private string _Company_TollFree = string.Empty;
        private string _Company_Phone = string.Empty;
        private string _Company_Fax = string.Empty;
        private string _Company_Email = string.Empty;
        private string _Company_Website = string.Empty;
        private string _Company_Logo_Filename = string.Empty;
        private string _Company_User_Name = string.Empty;
        private string _Company_Foreign = string.Empty;
        private string _Company_Main_Contact = string.Empty;
        /// <summary>
        /// Exclusive and non-exclusive counties are separate strings, and nothing here stops the
        /// same county from appearing in both.
        /// </summary>
        private string _Company_Counties_Exclusive = string.Empty;
        private string _Company_Counties_NonExclusive = string.Empty;
        /// <summary>
        /// The mail-to block starts empty and is never filled from the main address, so a caller
        /// that wants one address for both must copy it across.
        /// </summary>
        private string _Company_MailTo_Address = string.Empty;
        private string _Company_MailTo_Address_Line2 = string.Empty;
        private string _Company_MailTo_City = string.Empty;
        private string _Company_MailTo_State = string.Empty;
        private string _Company_MailTo_Zip = string.Empty;
        private string _Company_MailTo_Country = string.Empty;
        /// <summary>
        /// Display_FreightTo is a string like every other field here, and nothing in this class
        /// ties its value to whether the freight-to fields below are filled.
        /// </summary>
        private string _Display_FreightTo = string.Empty;
        private string _Company_FreightTo_First_Name = string.Empty;
        private string _Company_FreightTo_Last_Name = string.Empty;
        private string _Company_FreightTo_Phone = string.Empty;
        private string _Company_FreightTo_Location_Name = string.Empty;
        private string _Company_FreightTo_Address = string.Empty;
        private string _Company_FreightTo_Address2 = string.Empty;
        private string _Company_FreightTo_City = string.Empty;
        private string _Company_FreightTo_State = string.Empty;
        private string _Company_FreightTo_Zip = string.Empty;
        private string _Company_FreightTo_Country = string.Empty;
        /// <summary>
        /// PriceAdjustment is the only numeric field, and it starts at 1, so an unset multiplier
        /// leaves a price unchanged: 250 times 1 is still 250, whereas a default of 0 would turn it
        /// into 0.
        /// </summary>
        private double _PriceAdjustment = 1;
        /// <summary>
        /// Active is text rather than a Boolean, so its empty default has to be handled by any code
        /// that reads it as "1" or "0".
        /// </summary>
        private string _Active = string.Empty;

        #endregion

        #region Public Properties

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string AccountNum
        {
            get { return _AccountNum; }
            set { _AccountNum = value; }
        }

        public string Company_Name
        {
            get { return _Company_Name; }
            set { _Company_Name = value; }
        }

        public string Company_Name_Abbrev
        {
            get { return _Company_Name_Abbrev; }
            set { _Company_Name_Abbrev = value; }
        }

        public string Company_Address
        {
            get { return _Company_Address; }
            set { _Company_Address = value; }
        }

        public string Company_Address_Line2
        {
            get { return _Company_Address_Line2; }
            set { _Company_Address_Line2 = value; }
        }

        public string Company_City
        {
            get { return _Company_City; }
            set { _Company_City = value; }
        }

        public string Company_State
        {
            get { return _Company_State; }
            set { _Company_State = value; }
        }

        public string Company_Zip
        {
            get { return _Company_Zip; }
            set { _Company_Zip = value; }
        }

        public string Company_Country
        {
            get { return _Company_Country; }
            set { _Company_Country = value; }
        }

        public string Company_Territories
        {
            get { return _Company_Territories; }
            set { _Company_Territories = value; }
        }

        /// <summary>
        /// This returns whatever text was stored, so code that expects "1" or "0" must also handle
        /// the empty default and any other value.
        /// </summary>
        public string Company_Territories_Exclusive
        {
            get { return _Company_Territories_Exclusive; }
            set { _Company_Territories_Exclusive = value; }
        }

        public string Company_Territories_Notes
        {
            get { return _Company_Territories_Notes; }
            set { _Company_Territories_Notes = value; }
        }

        public string Company_Notes
        {
            get { return _Company_Notes; }
            set { _Company_Notes = value; }
        }

        public string Company_TollFree
        {
            get { return _Company_TollFree; }
            set { _Company_TollFree = value; }
        }

        public string Company_Phone
        {
            get { return _Company_Phone; }
            set { _Company_Phone = value; }
        }

        public string Company_Fax
        {
            get { return _Company_Fax; }
            set { _Company_Fax = value; }
        }

        public string Company_Email
        {
            get { return _Company_Email; }
            set { _Company_Email = value; }
        }

        public string Company_Website
        {
            get { return _Company_Website; }
            set { _Company_Website = value; }
        }

        public string Company_Logo_Filename
        {
            get { return _Company_Logo_Filename; }
            set { _Company_Logo_Filename = value; }
        }

        public string Company_User_Name
        {
            get { return _Company_User_Name; }
            set { _Company_User_Name = value; }
        }

        /// <summary>
        /// Company_Foreign is stored as text like the other flags, and nothing here ties it to the
        /// value of Company_Country.
        /// </summary>
        public string Company_Foreign
        {
            get { return _Company_Foreign; }
            set { _Company_Foreign = value; }
        }

        public string Company_Main_Contact
        {
            get { return _Company_Main_Contact; }
            set { _Company_Main_Contact = value; }
        }

        public string Company_Counties_Exclusive
        {
            get { return _Company_Counties_Exclusive; }
            set { _Company_Counties_Exclusive = value; }
        }

        public string Company_Counties_NonExclusive
        {
            get { return _Company_Counties_NonExclusive; }
            set { _Company_Counties_NonExclusive = value; }
        }

        public string Company_MailTo_Address
        {
            get { return _Company_MailTo_Address; }
            set { _Company_MailTo_Address = value; }
        }

        public string Company_MailTo_Address_Line2
        {
            get { return _Company_MailTo_Address_Line2; }
            set { _Company_MailTo_Address_Line2 = value; }
        }

        public string Company_MailTo_City
        {
            get { return _Company_MailTo_City; }
            set { _Company_MailTo_City = value; }
        }

        public string Company_MailTo_State
        {
            get { return _Company_MailTo_State; }
            set { _Company_MailTo_State = value; }
        }

        public string Company_MailTo_Zip
        {
            get { return _Company_MailTo_Zip; }
            set { _Company_MailTo_Zip = value; }
        }

        public string Company_MailTo_Country
        {
            get { return _Company_MailTo_Country; }
            set { _Company_MailTo_Country = value; }
        }

        /// <summary>
        /// This is a plain copy of the field, with no check on whether freight-to data exists.
        /// </summary>
        public string Display_FreightTo
        {
            get { return _Display_FreightTo; }
            set { _Display_FreightTo = value; }
        }

        public string Company_FreightTo_First_Name
        {
            get { return _Company_FreightTo_First_Name; }
            set { _Company_FreightTo_First_Name = value; }
        }

        public string Company_FreightTo_Last_Name
        {
            get { return _Company_FreightTo_Last_Name; }
            set { _Company_FreightTo_Last_Name = value; }
        }

        public string Company_FreightTo_Phone
        {
            get { return _Company_FreightTo_Phone; }
            set { _Company_FreightTo_Phone = value; }
        }

        public string Company_FreightTo_Location_Name
        {
            get { return _Company_FreightTo_Location_Name; }
            set { _Company_FreightTo_Location_Name = value; }
        }

        public string Company_FreightTo_Address
        {
            get { return _Company_FreightTo_Address; }
            set { _Company_FreightTo_Address = value; }
        }

        public string Company_FreightTo_Address2
        {
            get { return _Company_FreightTo_Address2; }
            set { _Company_FreightTo_Address2 = value; }
        }

        public string Company_FreightTo_City
        {
            get { return _Company_FreightTo_City; }
            set { _Company_FreightTo_City = value; }
        }

        public string Company_FreightTo_State
        {
            get { return _Company_FreightTo_State; }
            set { _Company_FreightTo_State = value; }
        }

        public string Company_FreightTo_Zip
        {
            get { return _Company_FreightTo_Zip; }
            set { _Company_FreightTo_Zip = value; }
        }

        public string Company_FreightTo_Country
        {
            get { return _Company_FreightTo_Country; }
            set { _Company_FreightTo_Country = value; }
        }

        /// <summary>
        /// The setter accepts any double, including 0, negative values or NaN, without clamping;
        /// used as a multiplier, 0.9 turns a price of 250 into 225.
        /// </summary>
        public double PriceAdjustment
        {
            get { return _PriceAdjustment; }
            set { _PriceAdjustment = value; }
        }

        /// <summary>
        /// A caller comparing this to "1" gets false both for an inactive company and for a record
        /// whose Active was never set.
        /// </summary>
        public string Active
        {
            get { return _Active; }
            set { _Active = value; }
        }

        #endregion
    }
}
