using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class AXSalesOrderData
    {
        public string CustAccount { get; set; } = string.Empty;
        public string CustomerReference { get; set; } = string.Empty;
        public string CustGroup { get; set; } = string.Empty;
        public string DlvMode { get; set; } = string.Empty;
        public string DlvTerm { get; set; } = string.Empty;
        public string CurrencyCode { get; set; } = string.Empty;
        public string ProjectType { get; set; } = string.Empty;
        public string LanguageId { get; set; } = string.Empty;
        public string DlvReason { get; set; } = string.Empty;
        public string SalesGroup { get; set; } = string.Empty;
        public string SalesUnitId { get; set; } = string.Empty;
        public string TaxGroup { get; set; } = string.Empty;
        public string URL { get; set; } = string.Empty;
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
