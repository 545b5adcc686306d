/*
 * Holds one purchase row as settable text properties: identifiers, totals, status and the
 * timestamp of each step. Every backing field starts as string.Empty. The only derived member is
 * OnDockDT, which turns OnDockDateTime into a DateTime through
 * StringHelper.Strings.ConvertStringToDateTime, so the text property stays the single source of
 * that value.
 */
using System;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The dates and times a purchase passed each step, as the Purchases table holds them (text).
    /// OnDockDT is read from OnDockDateTime on every read.
    /// </summary>
    public class PurchasesTimeStamps
    {
        /// <summary>
        /// Setters take any value, including null; only the initial string.Empty guarantees a
        /// non-null read, so a caller that assigns null gets null back.
        /// </summary>
        private string _PurchaseID = string.Empty;
        public string PurchaseID { get { return _PurchaseID; } set { _PurchaseID = value; } }

        private string _ProjectName = string.Empty;
        public string ProjectName { get { return _ProjectName; } set { _ProjectName = value; } }

        private string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev { get { return _CompanyAbbrev; } set { _CompanyAbbrev = value; } }

        private string _ProjectPONum = string.Empty;
        public string ProjectPONum { get { return _ProjectPONum; } set { _ProjectPONum = value; } }

        private string _SONumber = string.Empty;
        public string SONumber { get { return _SONumber; } set { _SONumber = value; } }

        /// <summary>
        /// PurchaseTotal and PurchaseDPTotal are text, not numbers: summing or comparing them needs
        /// a parse first, and an unset total reads as an empty string rather than zero.
        /// </summary>
        private string _PurchaseTotal = string.Empty;
        public string PurchaseTotal { get { return _PurchaseTotal; } set { _PurchaseTotal = value; } }

        private string _PurchaseDPTotal = string.Empty;
        public string PurchaseDPTotal { get { return _PurchaseDPTotal; } set { _PurchaseDPTotal = value; } }

        private string _Status = string.Empty;
        public string Status { get { return _Status; } set { _Status = value; } }

        /// <summary>
        /// Date, SubmitDate and the ship dates are text as well; ordering them as strings follows
        /// characters, not calendar order, unless the text format happens to sort that way.
        /// </summary>
        private string _Date = string.Empty;
        public string Date { get { return _Date; } set { _Date = value; } }

        private string _SubmitDate = string.Empty;
        public string SubmitDate { get { return _SubmitDate; } set { _SubmitDate = value; } }

        private string _EstShipDate = string.Empty;
        public string EstShipDate { get { return _EstShipDate; } set { _EstShipDate = value; } }

        private string _HoldToDate = string.Empty;
        public string HoldToDate { get { return _HoldToDate; } set { _HoldToDate = value; } }

        private string _AdjShipDate = string.Empty;
        public string AdjShipDate { get { return _AdjShipDate; } set { _AdjShipDate = value; } }

        /// <summary>
        /// StatusStart and StatusFinish are independent strings; nothing here checks that the
        /// finish follows the start or that Status agrees with them.
        /// </summary>
        private string _StatusStart = string.Empty;
        public string StatusStart { get { return _StatusStart; } set { _StatusStart = value; } }

        private string _StatusFinish = string.Empty;
        public string StatusFinish { get { return _StatusFinish; } set { _StatusFinish = value; } }

        private string _AcceptTimestamp = string.Empty;
        public string AcceptTimestamp { get { return _AcceptTimestamp; } set { _AcceptTimestamp = value; } }

        private string _DesignReviewStart = string.Empty;
        public string DesignReviewStart { get { return _DesignReviewStart; } set { _DesignReviewStart = value; } }

        private string _DesignReviewFinish = string.Empty;
        public string DesignReviewFinish { get { return _DesignReviewFinish; } set { _DesignReviewFinish = value; } }

        private string _OrderReviewStart = string.Empty;
        public string OrderReviewStart { get { return _OrderReviewStart; } set { _OrderReviewStart = value; } }

        private string _OrderReviewFinish = string.Empty;
        public string OrderReviewFinish { get { return _OrderReviewFinish; } set { _OrderReviewFinish = value; } }

        private string _ReleaseDateTime = string.Empty;
        public string ReleaseDateTime { get { return _ReleaseDateTime; } set { _ReleaseDateTime = value; } }

        private string _OnDockDateTime = string.Empty;
        public string OnDockDateTime { get { return _OnDockDateTime; } set { _OnDockDateTime = value; } }

        /// <summary>
        /// OnDockDateTime parsed on every read and never stored; empty gives default(DateTime).
        /// </summary>
        public DateTime OnDockDT
        {
            // Get-only: assign OnDockDateTime to change this value.
            get
            {
                // Only an exact empty string takes the default branch; null or whitespace text
                // passes this test and goes to the converter.
                if (OnDockDateTime != string.Empty)
                    return StringHelper.Strings.ConvertStringToDateTime(OnDockDateTime);
                else
                    return new DateTime();
            }
        }

        /// <summary>
        /// Unlike OnDockDateTime, this timestamp has no parsed DateTime companion; callers get only
        /// the raw text.
        /// </summary>
        private string _ShipDateTime = string.Empty;
        public string ShipDateTime { get { return _ShipDateTime; } set { _ShipDateTime = value; } }
    }
}
