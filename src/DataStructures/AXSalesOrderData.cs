/*
 * Builds the header of a sales-order export from the shared ProjectProperties instance. The
 * constructor copies project values into the properties, composes the delivery street and the full
 * delivery address, and fixes the attachment line number, type and memo. It never reads the mw and
 * pmw arguments, so the result depends only on ProjectProperties.Instance at the moment of
 * construction. Strings are immutable, so later reassignments on the project properties do not
 * reach an instance that has already been built.
 */
using System;
using PurchaseManager.UI;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The sales-order header fields of the AX export.
    /// </summary>
    public class AXSalesOrderData
    {
        /// <summary>
        /// The sales-order header of the AX export, taken from the project properties of the
        /// purchase being exported. Fields the project properties don't hold stay empty.
        /// </summary>
        public AXSalesOrderData(MainWindow mw, PurchaseManagerWindow pmw)
        {
            // The singleton is read once here. Every value assigned below comes from this same
            // instance.
            ProjectProperties pp = ProjectProperties.Instance;
            CustAccount = pp.AccountNum;
            // ProjectNumber fills both CustomerReference and AttachmentCustomerReference, so the
            // header and its attachment entry carry the same reference.
            CustomerReference = pp.ProjectNumber;
            CustGroup = pp.CustGroup;
            DlvMode = pp.DlvMode;
            DlvTerm = pp.DlvTerm;
            ProjectType = pp.ProjectType;
            ReceiptDateRequested = pp.RequestedRecieptDate;
            ShippingDateRequested = pp.RequestedShipDate;
            // ProjectName fills both CustomerRequisition and ExternalItemDescription.
            CustomerRequisition = pp.ProjectName;
            ExternalItemDescription = pp.ProjectName;
            DeliveryName = pp.DeliveryLocationName;
            // The second street line is joined with a newline only when it is not exactly
            // string.Empty. For example, "12 Main St" with "Suite 4" gives "12 Main St\nSuite 4",
            // while an empty second line gives "12 Main St". A null or whitespace-only second line
            // is not equal to string.Empty, so it takes the join branch.
            DeliveryStreet = pp.DeliveryStreetAddress2 == string.Empty ? pp.DeliveryStreetAddress : pp.DeliveryStreetAddress + "\n" + pp.DeliveryStreetAddress2;
            // DeliveryAddress reads DeliveryStreet, so DeliveryStreet must be assigned first. For
            // example, street "12 Main St", city "Springfield", state "IL" and zip "62701" give
            // "12 Main St\nSpringfield, IL 62701". If city, state and zip are empty, the comma and
            // spaces still remain.
            DeliveryAddress = string.Format("{0}\n{1}, {2} {3}", DeliveryStreet, pp.DeliveryCity, pp.DeliveryState, pp.DeliveryZip);
            DeliveryZipCode = pp.DeliveryZip;
            DeliveryCity = pp.DeliveryCity;
            DeliveryState = pp.DeliveryState;
            DeliveryCountryRegionId = pp.DeliveryCountry;
            PaymentTerms = pp.PaymentTerms;
            SalesResponsibleFirstName = pp.SalesResponsibleFirstName;
            SalesResponsibleLastName = pp.SalesResponsibleLastName;
            SalesTakerFirstName = pp.SalesTakerFirstName;
            SalesTakerLastName = pp.SalesTakerLastName;
            Freight = pp.Freight;
            // The attachment line number is fixed at "1" and the type at "Notes", so the header
            // describes a single notes attachment.
            AttachmentLineNumber = "1";
            AttachmentCustomerReference = pp.ProjectNumber;
            AttachmentType = "Notes";
            AttachmentNotes = pp.ProjectNotes;
            AttachmentNoteRestriction = pp.AttachmentNoteRestriction;
            // The memo is a constant literal, the same for every export, and is not taken from the
            // project properties.
            AttachmentNotesMemo = "quavivansystems";
        }

        /// <summary>
        /// Property initialisers run before the constructor body. Every value the constructor
        /// assigns therefore replaces these empty defaults, including a null coming from
        /// ProjectProperties.
        /// </summary>
        public string CustAccount { get; set; } = string.Empty;
        public string CustomerReference { get; set; } = string.Empty;
        public string CustGroup { get; set; } = string.Empty;
        public string DlvMode { get; set; } = string.Empty;
        public string DlvTerm { get; set; } = string.Empty;
        /// <summary>
        /// The constructor never sets CurrencyCode, LanguageId, DlvReason, SalesGroup, SalesUnitId,
        /// TaxGroup, URL or DeliveryCounty. They stay string.Empty unless they are assigned
        /// afterwards.
        /// </summary>
        public string CurrencyCode { get; set; } = string.Empty;
        public string ProjectType { get; set; } = string.Empty;
        public string LanguageId { get; set; } = string.Empty;
        public string DlvReason { get; set; } = string.Empty;
        public string SalesGroup { get; set; } = string.Empty;
        public string SalesUnitId { get; set; } = string.Empty;
        public string TaxGroup { get; set; } = string.Empty;
        public string URL { get; set; } = string.Empty;
        /// <summary>
        /// The requested receipt and ship dates stay as the strings found in the project
        /// properties. Nothing here parses or reformats them.
        /// </summary>
        public string ReceiptDateRequested { get; set; } = string.Empty;
        public string ShippingDateRequested { get; set; } = string.Empty;
        public string CustomerRequisition { get; set; } = string.Empty;
        public string DeliveryName { get; set; } = string.Empty;
        public string DeliveryAddress { get; set; } = string.Empty;
        public string DeliveryStreet { get; set; } = string.Empty;
        public string DeliveryZipCode { get; set; } = string.Empty;
        public string DeliveryCity { get; set; } = string.Empty;
        public string DeliveryCounty { get; set; } = string.Empty;
        public string DeliveryState { get; set; } = string.Empty;
        public string DeliveryCountryRegionId { get; set; } = string.Empty;
        public string PaymentTerms { get; set; } = string.Empty;
        public string SalesResponsibleFirstName { get; set; } = string.Empty;
        public string SalesResponsibleLastName { get; set; } = string.Empty;
        public string SalesTakerFirstName { get; set; } = string.Empty;
        public string SalesTakerLastName { get; set; } = string.Empty;
        public string Freight { get; set; } = string.Empty;
        public string AttachmentLineNumber { get; set; } = string.Empty;
        public string AttachmentCustomerReference { get; set; } = string.Empty;
        public string AttachmentType { get; set; } = string.Empty;
        public string AttachmentNotes { get; set; } = string.Empty;
        public string AttachmentNoteRestriction { get; set; } = string.Empty;
        public string AttachmentNotesMemo { get; set; } = string.Empty;
        public string ExternalItemDescription { get; set; } = string.Empty;
    }
}
