/*
 * Holds one distributor's record as plain settable properties over private fields, with no
 * validation or logic between them. Strings start empty rather than null, except Terms and the
 * three phone numbers, which start with fixed text. The three category discounts start at 0, and
 * PriceAdjustment, DiscountAdjustment and SFDiscountAdjustment start at 1. A new instance reads as
 * inactive until a caller sets Inactive to false, and each instance gets its own empty ContactIDs
 * list.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures {
    public class Distributor {
        public string Key {
            get { return _Key; }
            set { _Key = value; }
        }
        public string RepAbbrev {
            get { return _RepAbbrev; }
            set { _RepAbbrev = value; }
        }
        public string CompanyName {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        /// <summary>
        /// Defaults to true, so a Distributor built without setting this reads as inactive.
        /// </summary>
        public bool Inactive {
            get { return _Inactive; }
            set { _Inactive = value; }
        }
        public double PriceAdjustment {
            get { return _PriceAdjustment; }
            set { _PriceAdjustment = value; }
        }
        /// <summary>
        /// The getter hands out the stored list itself, so adding or removing IDs through it
        /// changes this distributor. The setter keeps whatever reference it is given, including
        /// null, without copying it.
        /// </summary>
        public List<string> ContactIDs {
            get { return _ContactIDs; }
            set { _ContactIDs = value; }
        }
        public string Address1 {
            get { return _Address1; }
            set { _Address1 = value; }
        }
        public string Address2 {
            get { return _Address2; }
            set { _Address2 = value; }
        }
        public string City {
            get { return _City; }
            set { _City = value; }
        }
        public string State {
            get { return _State; }
            set { _State = value; }
        }
        public string PostalCode {
            get {return _PostalCode;}
            set {_PostalCode = value;}
        }
        public string Terms {
            get { return _Terms; }
            set { _Terms = value; }
        }
        public string PrimaryContact {
            get { return _PrimaryContact; }
            set { _PrimaryContact = value; }
        }
        /// <summary>
        /// Unset numbers hold the placeholder pattern "(###) ###-####" rather than an empty string,
        /// so a check for an empty string does not detect a number that was never entered; the same
        /// holds for TollFreeNumber and FaxNumber.
        /// </summary>
        public string PhoneNumber {
            get { return _PhoneNumber; }
            set { _PhoneNumber = value; }
        }
        public string TollFreeNumber {
            get { return _TollFreeNumber; }
            set { _TollFreeNumber = value; }
        }
        public string FaxNumber {
            get { return _FaxNumber; }
            set { _FaxNumber = value; }
        }
        public string Email {
            get { return _Email; }
            set { _Email = value; }
        }
        public double StructureDiscount {
            get { return _StructureDiscount; }
            set { _StructureDiscount = value; }
        }
        public double FreestandingDiscount {
            get { return _FreestandingDiscount; }
            set { _FreestandingDiscount = value; }
        }
        public double SiteFurnishingsDiscount {
            get { return _SiteFurnishingsDiscount; }
            set { _SiteFurnishingsDiscount = value; }
        }
        public double DiscountAdjustment {
            get { return _DiscountAdjustment; }
            set { _DiscountAdjustment = value; }
        }
        public double SFDiscountAdjustment {
            get { return _SFDiscountAdjustment; }
            set { _SFDiscountAdjustment = value; }
        }
        /// <summary>
        /// Property and field names use the spelling Territoriy, and any reference to them by name
        /// has to match that spelling.
        /// </summary>
        public string Territoriy {
            get { return _Territoriy; }
            set { _Territoriy = value; }
        }
        public bool TerritoriyExclusive {
            get { return _TerritoriyExclusive; }
            set { _TerritoriyExclusive = value; }
        }
        public string TerritoriyNotes {
            get { return _TerritoriyNotes; }
            set { _TerritoriyNotes = value; }
        }
        public string Notes {
            get { return _Notes; }
            set { _Notes = value; }
        }

        private string _Key = string.Empty;
        private string _RepAbbrev = string.Empty;
        private string _CompanyName = string.Empty;
        private bool _Inactive = true;
        /// <summary>
        /// A neutral 1.0 here, like the two discount adjustments further down, sits beside category
        /// discounts that start at 0.
        /// </summary>
        private double _PriceAdjustment = 1.0;
        private List<string> _ContactIDs = new List<string>();
        private string _Address1 = string.Empty;
        private string _Address2 = string.Empty;
        private string _City = string.Empty;
        private string _State = string.Empty;
        private string _PostalCode = string.Empty;
        /// <summary>
        /// A new record carries this terms text until a caller replaces it.
        /// </summary>
        private string _Terms = "50% down, Net 30";
        private string _PrimaryContact = string.Empty;
        private string _PhoneNumber = "(###) ###-####";
        private string _TollFreeNumber = "(###) ###-####";
        private string _FaxNumber = "(###) ###-####";
        private string _Email = string.Empty;
        private double _StructureDiscount = 0;
        private double _FreestandingDiscount = 0;
        private double _SiteFurnishingsDiscount = 0;
        private double _DiscountAdjustment = 1;
        private double _SFDiscountAdjustment = 1;
        private string _Territoriy = string.Empty;
        private bool _TerritoriyExclusive = false;
        private string _TerritoriyNotes = string.Empty;
        private string _Notes = string.Empty;
    }
}
