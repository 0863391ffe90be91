/*
 * Holds one customer address record as a table row. The class attributes declare the table and a
 * unique index on AddressId plus CustomerId, and each property maps to a column whose Storage
 * string names its backing field. Every property follows one pattern: the getter returns the
 * field, and the setter compares the new value with the field and calls the inherited SetProperty
 * only when they differ, passing the field by reference. Every field here is a string or a
 * nullable type, so a row built with the parameterless constructor has all columns null until
 * assigned.
 */
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// The unique index covers AddressId and CustomerId, the two Mandatory columns, so the pair
    /// identifies a row: (A1, C1) and (A1, C2) can coexist, but a second (A1, C1) breaks the index.
    /// </summary>
    [Table]
    [Index(Name = "ix_customer_info_address", Columns = "AddressId, CustomerId", Unique = true)]
    public class CustomerInfoAddressRow : RowBase
    {
        /// <summary>
        /// Each field is named only by the Storage string in its column attribute, which the
        /// compiler does not check, so renaming a field leaves that string pointing at the old name
        /// unless it is edited too.
        /// </summary>
        private System.String _address;
        private System.String _addressId;
        private System.String _addressLov;
        private System.String _address1;
        private System.String _address2;
        private System.String _city;
        private System.Double? _commId;
        private System.String _country;
        private System.String _county;
        private System.String _customerId;
        private System.Boolean? _defaultDomain;
        private System.String _eanLocation;
        private System.String _endCustAddrId;
        private System.String _endCustomerId;
        private System.String _inCity;
        private System.String _jurisdictionCode;
        private System.String _name;
        private global::Weltador.Mobile.MWorkOrder.Data.OutputMediaType? _outputMedia;
        private System.String _party;
        private global::Weltador.Mobile.MWorkOrder.Data.PartyType? _partyType;
        private System.String _primaryContact;
        private System.String _secondaryContact;
        private System.String _state;
        private System.DateTime? _validFrom;
        private System.DateTime? _validTo;
        private System.String _zipCode;

        public CustomerInfoAddressRow()
            : base()
        {
        }
        
        [Column(Storage="_address")]
        public System.String Address
        {
            get { return _address; }
            // String != compares by value and is case-sensitive, so assigning "Main St" over "main
            // st" reaches SetProperty while reassigning an equal string does not; null and the
            // empty string count as different.
            set { if (_address != value) SetProperty(ref _address, value);}
        }
        
        /// <summary>
        /// Marked Mandatory, yet a freshly built row leaves it null until it is assigned.
        /// </summary>
        [Column(Storage="_addressId", Mandatory=true)]
        public System.String AddressId
        {
            get { return _addressId; }
            set { if (_addressId != value) SetProperty(ref _addressId, value);}
        }
        
        [Column(Storage="_addressLov")]
        public System.String AddressLov
        {
            get { return _addressLov; }
            set { if (_addressLov != value) SetProperty(ref _addressLov, value);}
        }
        
        [Column(Storage="_address1")]
        public System.String Address1
        {
            get { return _address1; }
            set { if (_address1 != value) SetProperty(ref _address1, value);}
        }
        
        [Column(Storage="_address2")]
        public System.String Address2
        {
            get { return _address2; }
            set { if (_address2 != value) SetProperty(ref _address2, value);}
        }
        
        [Column(Storage="_city")]
        public System.String City
        {
            get { return _city; }
            set { if (_city != value) SetProperty(ref _city, value);}
        }
        
        [Column(Storage="_commId")]
        public System.Double? CommId
        {
            get { return _commId; }
            // Lifted != on Double?: null over null is equal and skips SetProperty, 3.0 over null
            // differs, and since NaN never equals itself, assigning NaN over NaN still calls
            // SetProperty.
            set { if (_commId != value) SetProperty(ref _commId, value);}
        }
        
        [Column(Storage="_country")]
        public System.String Country
        {
            get { return _country; }
            set { if (_country != value) SetProperty(ref _country, value);}
        }
        
        [Column(Storage="_county")]
        public System.String County
        {
            get { return _county; }
            set { if (_county != value) SetProperty(ref _county, value);}
        }
        
        [Column(Storage="_customerId", Mandatory=true)]
        public System.String CustomerId
        {
            get { return _customerId; }
            set { if (_customerId != value) SetProperty(ref _customerId, value);}
        }
        
        [Column(Storage="_defaultDomain")]
        public System.Boolean? DefaultDomain
        {
            get { return _defaultDomain; }
            // Three states, null, true and false; moving from null to false counts as a change and
            // calls SetProperty.
            set { if (_defaultDomain != value) SetProperty(ref _defaultDomain, value);}
        }
        
        [Column(Storage="_eanLocation")]
        public System.String EanLocation
        {
            get { return _eanLocation; }
            set { if (_eanLocation != value) SetProperty(ref _eanLocation, value);}
        }
        
        [Column(Storage="_endCustAddrId")]
        public System.String EndCustAddrId
        {
            get { return _endCustAddrId; }
            set { if (_endCustAddrId != value) SetProperty(ref _endCustAddrId, value);}
        }
        
        [Column(Storage="_endCustomerId")]
        public System.String EndCustomerId
        {
            get { return _endCustomerId; }
            set { if (_endCustomerId != value) SetProperty(ref _endCustomerId, value);}
        }
        
        [Column(Storage="_inCity")]
        public System.String InCity
        {
            get { return _inCity; }
            set { if (_inCity != value) SetProperty(ref _inCity, value);}
        }
        
        [Column(Storage="_jurisdictionCode")]
        public System.String JurisdictionCode
        {
            get { return _jurisdictionCode; }
            set { if (_jurisdictionCode != value) SetProperty(ref _jurisdictionCode, value);}
        }
        
        [Column(Storage="_name")]
        public System.String Name
        {
            get { return _name; }
            set { if (_name != value) SetProperty(ref _name, value);}
        }
        
        [Column(Storage="_outputMedia")]
        public global::Weltador.Mobile.MWorkOrder.Data.OutputMediaType? OutputMedia
        {
            get { return _outputMedia; }
            // Nullable enum comparison: null stays distinct from every member, including the one
            // whose value is zero.
            set { if (_outputMedia != value) SetProperty(ref _outputMedia, value);}
        }
        
        [Column(Storage="_party")]
        public System.String Party
        {
            get { return _party; }
            set { if (_party != value) SetProperty(ref _party, value);}
        }
        
        [Column(Storage="_partyType")]
        public global::Weltador.Mobile.MWorkOrder.Data.PartyType? PartyType
        {
            get { return _partyType; }
            set { if (_partyType != value) SetProperty(ref _partyType, value);}
        }
        
        [Column(Storage="_primaryContact")]
        public System.String PrimaryContact
        {
            get { return _primaryContact; }
            set { if (_primaryContact != value) SetProperty(ref _primaryContact, value);}
        }
        
        [Column(Storage="_secondaryContact")]
        public System.String SecondaryContact
        {
            get { return _secondaryContact; }
            set { if (_secondaryContact != value) SetProperty(ref _secondaryContact, value);}
        }
        
        [Column(Storage="_state")]
        public System.String State
        {
            get { return _state; }
            set { if (_state != value) SetProperty(ref _state, value);}
        }
        
        /// <summary>
        /// ValidFrom and ValidTo are independent nullable columns; nothing in this class checks
        /// that one comes before the other.
        /// </summary>
        [Column(Storage="_validFrom")]
        public System.DateTime? ValidFrom
        {
            get { return _validFrom; }
            // DateTime equality compares ticks and ignores Kind, so a Utc value assigned over a
            // Local one with the same ticks skips SetProperty and the field keeps the old Kind.
            set { if (_validFrom != value) SetProperty(ref _validFrom, value);}
        }
        
        [Column(Storage="_validTo")]
        public System.DateTime? ValidTo
        {
            get { return _validTo; }
            set { if (_validTo != value) SetProperty(ref _validTo, value);}
        }
        
        [Column(Storage="_zipCode")]
        public System.String ZipCode
        {
            get { return _zipCode; }
            set { if (_zipCode != value) SetProperty(ref _zipCode, value);}
        }
    }
}
