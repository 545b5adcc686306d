/*
 * Holds the header data for one purchase order in a single shared object: revision details,
 * project and customer data, sales and payment terms, dealer information, and customer, delivery,
 * install and mulch/kits delivery addresses. Every reader gets the same instance through Instance,
 * so a value set anywhere is seen everywhere until it is set again or ClearProperties runs. Almost
 * all members are plain get/set wrappers over private fields that start empty, false or zero. The
 * City/State/Zip properties are built on each read from three other fields and ignore assignment.
 * InstallSameAsShipping is the one setter with side effects: it copies the delivery fields into
 * the install fields, so delivery must be filled in first, and ClearProperties depends on that
 * same order.
 */
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    // Singleton Pattern https://connect2id.com/blog/how-to-implement-the-singleton-pattern-in-csharp
    public class ProjectProperties
    {
        /// <summary>
        /// Created once when the type is initialized. Together with the private constructor, this
        /// keeps a single ProjectProperties object, and ClearProperties resets its fields rather
        /// than replacing it, so references obtained from Instance stay valid.
        /// </summary>
        private static readonly ProjectProperties _Instance = new ProjectProperties();

        private string _PurchaseID = string.Empty;
        public string PurchaseID { get { return _PurchaseID; } set { _PurchaseID = value; } }

        /// <summary>
        /// Starts at 0, and nothing in this class increments it, so any revision numbering depends
        /// on callers setting it.
        /// </summary>
        private int _Rev = 0;
        public int Rev { get { return _Rev; } set { _Rev = value; } }

        /// <summary>
        /// Revision and order dates are kept as plain strings with no parsing or format check, so
        /// any text is accepted as given.
        /// </summary>
        private string _RevDate = string.Empty;
        public string RevDate { get { return _RevDate; } set { _RevDate = value; } }

        private string _RevBy = string.Empty;
        public string RevBy { get { return _RevBy; } set { _RevBy = value; } }

        private string _RevNotes = string.Empty;
        public string RevNotes { get { return _RevNotes; } set { _RevNotes = value; } }

        private string _projectName = string.Empty;
        public string ProjectName { get { return _projectName; } set { _projectName = value; } }

        private bool _PlaygroundAventures = false;
        public bool PlaygroundAventures { get { return _PlaygroundAventures; } set { _PlaygroundAventures = value; } }

        private string _projectNumber = string.Empty;
        public string ProjectNumber { get { return _projectNumber; } set { _projectNumber = value; } }

        private string _projectNotes = string.Empty;
        public string ProjectNotes { get { return _projectNotes; } set { _projectNotes = value; } }

        private string _projectType = string.Empty;
        public string ProjectType { get { return _projectType; } set { _projectType = value; } }

        private string _orderDate = string.Empty;
        public string OrderDate { get { return _orderDate; } set { _orderDate = value; } }

        // General/Sales Information

        private string _customerName = string.Empty;
        public string CustomerName { get { return _customerName; } set { _customerName = value; } }

        private string _AccountNum = string.Empty;
        public string AccountNum { get { return _AccountNum; } set { _AccountNum = value; } }

        private string _CustGroup = string.Empty;
        public string CustGroup { get { return _CustGroup; } set { _CustGroup = value; } }

        /// <summary>
        /// The requested ship and receipt dates are likewise free text, and ClearProperties empties
        /// both.
        /// </summary>
        private string _RequestedShipDate = string.Empty;
        public string RequestedShipDate { get { return _RequestedShipDate; } set { _RequestedShipDate = value; } }

        private string _RequestedRecieptDate = string.Empty;
        public string RequestedRecieptDate { get { return _RequestedRecieptDate; } set { _RequestedRecieptDate = value; } }

        private string _SalesOriginId = string.Empty;
        public string SalesOriginId { get { return _SalesOriginId; } set { _SalesOriginId = value; } }

        private string _Contract = string.Empty;
        public string Contract { get { return _Contract; } set { _Contract = value; } }

        private string _DlvMode = string.Empty;
        public string DlvMode { get { return _DlvMode; } set { _DlvMode = value; } }

        private string _DlvTerm = string.Empty;
        public string DlvTerm { get { return _DlvTerm; } set { _DlvTerm = value; } }

        private string _PaymentTerms = string.Empty;
        public string PaymentTerms { get { return _PaymentTerms; } set { _PaymentTerms = value; } }

        private string _PayMode = string.Empty;
        public string PayMode { get { return _PayMode; } set { _PayMode = value; } }

        private string _SalesResponsibleFirstName = string.Empty;
        public string SalesResponsibleFirstName { get { return _SalesResponsibleFirstName; } set { _SalesResponsibleFirstName = value; } }

        private string _SalesResponsibleLastName = string.Empty;
        public string SalesResponsibleLastName { get { return _SalesResponsibleLastName; } set { _SalesResponsibleLastName = value; } }

        private string _SalesTakerFirstName = string.Empty;
        public string SalesTakerFirstName { get { return _SalesTakerFirstName; } set { _SalesTakerFirstName = value; } }

        private string _SalesTakerLastName = string.Empty;
        public string SalesTakerLastName { get { return _SalesTakerLastName; } set { _SalesTakerLastName = value; } }

        /// <summary>
        /// Starts as "Internal" rather than empty, and ClearProperties sets it back to "Internal",
        /// so after a reset it reads as an empty string only if a caller assigns one.
        /// </summary>
        private string _AttachmentNoteRestriction = "Internal";
        public string AttachmentNoteRestriction { get { return _AttachmentNoteRestriction; } set { _AttachmentNoteRestriction = value; } }

        private string _Freight = string.Empty;
        public string Freight { get { return _Freight; } set { _Freight = value; } }

        /// <summary>
        /// The getter hands out the live dictionary, so callers add or remove notes on the shared
        /// object directly. The setter swaps in a whole new dictionary, after which earlier
        /// references no longer point at the singleton's notes.
        /// </summary>
        private Dictionary<int, AttachmentNotes> _AttachmentNotesDictionary = new Dictionary<int, AttachmentNotes>();
        public Dictionary<int, AttachmentNotes> AttachmentNotesDictionary { get { return _AttachmentNotesDictionary; } set { _AttachmentNotesDictionary = value; } }

        // Operational

        private ADACountsType _SP_ADA_Counts = new ADACountsType();
        /// <summary>
        /// ClearProperties assigns a new ADACountsType here instead of resetting the existing one,
        /// so code that kept a reference to the old object keeps seeing the old counts.
        /// </summary>
        public ADACountsType SP_ADA_Counts { get { return _SP_ADA_Counts; } set { _SP_ADA_Counts = value; } }

        /// <summary>
        /// AutoCalculateSPCounts and AutoSetFillers start true; this class only stores them and
        /// never reads them itself.
        /// </summary>
        private bool _AutoCalculateSPCounts = true;
        public bool AutoCalculateSPCounts { get { return _AutoCalculateSPCounts; } set { _AutoCalculateSPCounts = value; } }

        private bool _AutoSetFillers = true;
        public bool AutoSetFillers { get { return _AutoSetFillers; } set { _AutoSetFillers = value; } }

        private bool _ASTMUseZone = false;
        public bool ASTMUseZone { get { return _ASTMUseZone; } set { _ASTMUseZone = value; } }

        /// <summary>
        /// Stored as a double and reset to 0 by ClearProperties; no range or sign check is applied.
        /// </summary>
        private double _budget = 0.0;
        public double Budget { get { return _budget; } set { _budget = value; } }

        // Dealer Information

        private string _dealerInformation = string.Empty;
        public string DealerInformation { get { return _dealerInformation; } set { _dealerInformation = value; } }

        private string _dealerInformation_CompanyName = string.Empty;
        public string DealerInformation_CompanyName { get { return _dealerInformation_CompanyName; } set { _dealerInformation_CompanyName = value; } }

        private string _dealerInformation_RepAbbrev = string.Empty;
        public string DealerInformation_RepAbbrev { get { return _dealerInformation_RepAbbrev; } set { _dealerInformation_RepAbbrev = value; } }

        private string _dealerInformation_SalesContactName = string.Empty;
        public string DealerInformation_SalesContactName { get { return _dealerInformation_SalesContactName; } set { _dealerInformation_SalesContactName = value; } }

        // Customer Address Information

        private string _customerAddressLine1 = string.Empty;
        /// <summary>
        /// The customer address fields are stored separately from the delivery and install
        /// addresses, and nothing in this class copies values between them.
        /// </summary>
        public string CustomerAddressLine1 { get { return _customerAddressLine1; } set { _customerAddressLine1 = value; } }

        private string _customerAddressLine2 = string.Empty;
        public string CustomerAddressLine2 { get { return _customerAddressLine2; } set { _customerAddressLine2 = value; } }

        private string _customerAddressCity = string.Empty;
        public string CustomerAddressCity { get { return _customerAddressCity; } set { _customerAddressCity = value; } }

        private string _customerAddressState = string.Empty;
        public string CustomerAddressState { get { return _customerAddressState; } set { _customerAddressState = value; } }

        private string _customerAddressZip = string.Empty;
        public string CustomerAddressZip { get { return _customerAddressZip; } set { _customerAddressZip = value; } }

        /// <summary>
        /// Built on every read as "City, State Zip" from the three fields above, so it always
        /// reflects their current values. For City "Town", State "ST" and Zip "12345" it returns
        /// "Town, ST 12345". With all three empty, as after ClearProperties, it returns a comma
        /// followed by two spaces, not an empty string. Assigning to it does nothing.
        /// </summary>
        public string CustomerAddressLine3 { get { return string.Format("{0}, {1} {2}", CustomerAddressCity, CustomerAddressState, CustomerAddressZip); } set { return; } }

        private string _customerAddressPhone = string.Empty;
        public string CustomerAddressPhone { get { return _customerAddressPhone; } set { _customerAddressPhone = value; } }

        private string _customerAddressContact = string.Empty;
        public string CustomerAddressContact { get { return _customerAddressContact; } set { _customerAddressContact = value; } }

        /// <summary>
        /// Not part of CustomerAddressLine3, which covers only city, state and zip.
        /// </summary>
        private string _customerCountry = string.Empty;
        public string CustomerCountry { get { return _customerCountry; } set { _customerCountry = value; } }

        // Install Location Information

        private bool _installSameAsShipping = false;
        /// <summary>
        /// Setting this to either true or false copies the current delivery name, street, second
        /// street line, city, state, zip, country, contact and phone over the install fields. Set the delivery fields first, or
        /// the install fields get the old values.
        /// </summary>
        public bool InstallSameAsShipping { get { return _installSameAsShipping; } 
            set 
            { 
                // The copy is one-off: later changes to the delivery fields are not mirrored, and
                // install values entered earlier are overwritten even when the flag already had
                // the same value. For example, setting DeliveryCity to "A" and then
                // InstallSameAsShipping to true gives InstallCity "A". Changing DeliveryCity to
                // "B" afterwards leaves InstallCity "A" until the flag is set again.
                _installSameAsShipping = value; 
                // InstallStreetAddress2 and InstallCountry are copied along with the rest.
                InstallLocationName = DeliveryLocationName;
                InstallStreetAddress = DeliveryStreetAddress;
                InstallStreetAddress2 = DeliveryStreetAddress2;
                InstallCity = DeliveryCity;
                InstallState = DeliveryState;
                InstallZip = DeliveryZip;
                InstallCountry = DeliveryCountry;
                InstallContact = DeliveryContact;
                InstallContactPhone = DeliveryContactPhone;
            } 
        }

        /// <summary>
        /// Only stores the flag; setting it does not change or clear any install address field.
        /// </summary>
        private bool _installToBeDetermined = false;
        public bool InstallToBeDetermined { get { return _installToBeDetermined; } set { _installToBeDetermined = value; } }

        private string _installLocationName = string.Empty;
        public string InstallLocationName { get { return _installLocationName; } set { _installLocationName = value; } }

        private string _installStreetAddress = string.Empty;
        public string InstallStreetAddress { get { return _installStreetAddress; } set { _installStreetAddress = value; } }

        private string _installStreetAddress2 = string.Empty;
        public string InstallStreetAddress2 { get { return _installStreetAddress2; } set { _installStreetAddress2 = value; } }

        /// <summary>
        /// Uses the same "City, State Zip" format as CustomerAddressLine3, read from the install
        /// fields. Writes are ignored, so callers must set InstallCity, InstallState and InstallZip
        /// individually.
        /// </summary>
        public string InstallCityStateZip { get { return string.Format("{0}, {1} {2}", InstallCity, InstallState, InstallZip); } set { return; } }

        private string _installCity = string.Empty;
        public string InstallCity { get { return _installCity; } set { _installCity = value; } }

        private string _installState = string.Empty;
        public string InstallState { get { return _installState; } set { _installState = value; } }

        private string _installZip = string.Empty;
        public string InstallZip { get { return _installZip; } set { _installZip = value; } }

        private string _installCountry = string.Empty;
        public string InstallCountry { get { return _installCountry; } set { _installCountry = value; } }

        private string _installContact = string.Empty;
        public string InstallContact { get { return _installContact; } set { _installContact = value; } }

        private string _installContactPhone = string.Empty;
        public string InstallContactPhone { get { return _installContactPhone; } set { _installContactPhone = value; } }

        /// <summary>
        /// DeliveryLocationName through DeliveryContactPhone are the nine fields read by the
        /// InstallSameAsShipping setter. Adding a delivery field does not extend that copy unless
        /// the setter is changed too.
        /// </summary>
        private string _deliveryLocationName = string.Empty;
        public string DeliveryLocationName { get { return _deliveryLocationName; } set { _deliveryLocationName = value; } }

        private string _deliveryStreetAddress = string.Empty;
        public string DeliveryStreetAddress { get { return _deliveryStreetAddress; } set { _deliveryStreetAddress = value; } }

        private string _deliveryStreetAddress2 = string.Empty;
        public string DeliveryStreetAddress2 { get { return _deliveryStreetAddress2; } set { _deliveryStreetAddress2 = value; } }

        private string _deliveryCity = string.Empty;
        public string DeliveryCity { get { return _deliveryCity; } set { _deliveryCity = value; } }

        private string _deliveryState = string.Empty;
        public string DeliveryState { get { return _deliveryState; } set { _deliveryState = value; } }

        private string _deliveryZip = string.Empty;
        public string DeliveryZip { get { return _deliveryZip; } set { _deliveryZip = value; } }

        private string _deliveryCountry = string.Empty;
        public string DeliveryCountry { get { return _deliveryCountry; } set { _deliveryCountry = value; } }

        private string _deliveryContact = string.Empty;
        public string DeliveryContact { get { return _deliveryContact; } set { _deliveryContact = value; } }

        private string _deliveryContactPhone = string.Empty;
        public string DeliveryContactPhone { get { return _deliveryContactPhone; } set { _deliveryContactPhone = value; } }

        /// <summary>
        /// Built from DeliveryCity, DeliveryState and DeliveryZip on each read.
        /// InstallSameAsShipping does not copy it, because InstallCityStateZip derives the same
        /// text from the copied install fields.
        /// </summary>
        public string DeliveryCityStateZip { get { return string.Format("{0}, {1} {2}", DeliveryCity, DeliveryState, DeliveryZip); } set { return; } }

        // Mulch/Kits Delivery Address
        private string _MKdeliveryLocationName = string.Empty;
        /// <summary>
        /// The mulch/kits delivery address is a separate set of fields: InstallSameAsShipping never
        /// reads or writes it, and ClearProperties empties all nine of its stored fields.
        /// </summary>
        public string MKDeliveryLocationName { get { return _MKdeliveryLocationName; } set { _MKdeliveryLocationName = value; } }

        private string _MKdeliveryStreetAddress = string.Empty;
        public string MKDeliveryStreetAddress { get { return _MKdeliveryStreetAddress; } set { _MKdeliveryStreetAddress = value; } }

        private string _MKdeliveryStreetAddress2 = string.Empty;
        public string MKDeliveryStreetAddress2 { get { return _MKdeliveryStreetAddress2; } set { _MKdeliveryStreetAddress2 = value; } }

        private string _MKdeliveryCity = string.Empty;
        public string MKDeliveryCity { get { return _MKdeliveryCity; } set { _MKdeliveryCity = value; } }

        private string _MKdeliveryState = string.Empty;
        public string MKDeliveryState { get { return _MKdeliveryState; } set { _MKdeliveryState = value; } }

        private string _MKdeliveryZip = string.Empty;
        public string MKDeliveryZip { get { return _MKdeliveryZip; } set { _MKdeliveryZip = value; } }

        private string _MKdeliveryCountry = string.Empty;
        public string MKDeliveryCountry { get { return _MKdeliveryCountry; } set { _MKdeliveryCountry = value; } }

        private string _MKdeliveryContact = string.Empty;
        public string MKDeliveryContact { get { return _MKdeliveryContact; } set { _MKdeliveryContact = value; } }

        private string _MKdeliveryContactPhone = string.Empty;
        public string MKDeliveryContactPhone { get { return _MKdeliveryContactPhone; } set { _MKdeliveryContactPhone = value; } }

        /// <summary>
        /// Uses the same format as the other City/State/Zip properties, built from the mulch/kits
        /// fields; assignments are ignored.
        /// </summary>
        public string MKDeliveryCityStateZip { get { return string.Format("{0}, {1} {2}", MKDeliveryCity, MKDeliveryState, MKDeliveryZip); } set { return; } }



        /// <summary>
        /// Private, so no other code can construct a second instance; the only object is the one
        /// created for _Instance.
        /// </summary>
        private ProjectProperties()
        {   
        }

        /// <summary>
        /// Callers reach every property through this, and there is no public way to replace the
        /// instance, so a new order reuses it after ClearProperties.
        /// </summary>
        public static ProjectProperties Instance
        {   
            get { return _Instance; }
        }

        /// <summary>
        /// Resets most of the fields for a new order. The following keep their values: PurchaseID,
        /// Rev, RevDate, RevBy, RevNotes, PlaygroundAventures, ProjectNotes, ProjectType,
        /// AccountNum, CustGroup, Contract, the DealerInformation_ subfields, the
        /// AttachmentNotesDictionary entries and the automatic options.
        /// </summary>
        public void ClearProperties()
        {
            // Clears in place on the shared instance, so every holder of Instance sees the reset
            // at once.
            ProjectName = string.Empty;
            ProjectNumber = string.Empty;
            CustomerName = string.Empty;

            // Dealer Information
            DealerInformation = string.Empty;

            // Customer Address Information
            CustomerAddressLine1 = string.Empty;
            CustomerAddressLine2 = string.Empty;
            CustomerAddressCity = string.Empty;
            CustomerAddressState = string.Empty;
            CustomerAddressZip = string.Empty;
            CustomerAddressPhone = string.Empty;
            CustomerAddressContact = string.Empty;
            CustomerCountry = string.Empty;

            Budget = 0;

            // General/Sales Information
            RequestedShipDate = string.Empty;
            RequestedRecieptDate = string.Empty;

            SalesOriginId = string.Empty;
            DlvMode = string.Empty;
            DlvTerm = string.Empty;
            PaymentTerms = string.Empty;
            PayMode = string.Empty;

            // Sales Responsible
            SalesResponsibleFirstName = string.Empty;
            SalesResponsibleLastName = string.Empty;

            // Sales Taker
            SalesTakerFirstName = string.Empty;
            SalesTakerLastName = string.Empty;

            // Notes
            AttachmentNoteRestriction = "Internal";


            // Operations
            Freight = string.Empty;
            SP_ADA_Counts = new ADACountsType();

            // Delivery Address
            DeliveryLocationName = string.Empty;
            DeliveryStreetAddress = string.Empty;
            DeliveryStreetAddress2 = string.Empty;
            DeliveryCity = string.Empty;
            DeliveryState = string.Empty;
            DeliveryZip = string.Empty;
            DeliveryCountry = string.Empty;
            DeliveryContact = string.Empty;
            DeliveryContactPhone = string.Empty;

            // Mulch/Kits Delivery Address
            MKDeliveryLocationName = string.Empty;
            MKDeliveryStreetAddress = string.Empty;
            MKDeliveryStreetAddress2 = string.Empty;
            MKDeliveryCity = string.Empty;
            MKDeliveryState = string.Empty;
            MKDeliveryZip = string.Empty;
            MKDeliveryCountry = string.Empty;
            MKDeliveryContact = string.Empty;
            MKDeliveryContactPhone = string.Empty;

            // Install Address
            InstallSameAsShipping = false;
            // The InstallSameAsShipping = false just above must stay after the delivery block. Its
            // setter copies the now-empty delivery fields into the install fields, and that copy
            // is what clears InstallStreetAddress2 and InstallCountry, which no line here assigns
            // directly. Moved earlier, it would copy the old delivery address into the install
            // fields instead.
            InstallToBeDetermined = false;
            InstallLocationName = string.Empty;
            InstallStreetAddress = string.Empty;
            InstallCity = string.Empty;
            InstallState = string.Empty;
            InstallZip = string.Empty;
            InstallContact = string.Empty;
            InstallContactPhone = string.Empty;

            OrderDate = string.Empty;

            // After a clear this flag reads true, whereas a newly created instance starts with
            // false, so code that checks it sees different values before the first clear and after
            // it.
            ASTMUseZone = true;
        }
    }
}
