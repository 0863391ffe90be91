/*
 * Describes one serialized part as a data row. Each private field backs a public property whose
 * Column attribute names that field. Only PartNo and SerialNo are Mandatory, and together they
 * form the row's unique index. Every setter compares the incoming value with its field and calls
 * the inherited SetProperty, passing the field by ref, the value and the property's name, only
 * when they differ. Columns do not touch one another, with one exception: LbNo has no field or
 * column of its own and forwards to LotBatchNo. Dates, amounts, warranty ids and the enum-typed
 * states are all nullable, so null is a distinct value in every change check.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Each PartNo and SerialNo pair may occur once. The same serial number under two part numbers
    /// makes two rows, and so does one part number with two serial numbers.
    /// </summary>
    [Table]
    [Index(Name = "ix_part_serial_catalog", Columns = "PartNo, SerialNo", Unique = true)]
    public class PartSerialCatalogRow : RowBase, IPartIdentity
    {
	#region Private fields

        /// <summary>
        /// _acquisitionCost and both warranty id fields are double?, so their change checks use
        /// floating equality, not text or integer comparison.
        /// </summary>
        double? _acquisitionCost;
        string _alternateContract;
        string _alternateId;
        string _buyer;
        string _conditionCode;
        string _configurationId;
        string _currencyCode;
        double? _custWarrantyId;
        /// <summary>
        /// All date fields are DateTime?, and their equality compares ticks only, ignoring
        /// DateTimeKind.
        /// </summary>
        DateTime? _dateChanged;
        DateTime? _dateCreated;
        DateTime? _dateLocked;
        string _engPartRevision;
        DateTime? _installationDate;
        string _latestTransaction;
        /// <summary>
        /// The four enum-typed fields are nullable, so a row can hold no lock flag, state,
        /// condition or status at all.
        /// </summary>
        SerialPartLocked? _lockedForUpdate;
        string _lotBatchNo;
        string _manuPartNo;
        DateTime? _manufacturedDate;
        string _manufacturerNo;
        string _noteText;
        string _objevents;
        PartSerialCatalogStates? _objstate;
        SerialOperationalCond? _operationalCondition;
        SerialOperationalStatus? _operationalStatus;
        /// <summary>
        /// The owner, owning customer, owning vendor and ownership fields are separate columns.
        /// Nothing here derives one from another.
        /// </summary>
        string _ownerId;        
        string _owningCustomerNo;
        string _owningVendorNo;
        string _partNo;
        PartOwnership? _partOwnership;
        string _partialDisassemblyLevel;
        DateTime? _purchasedDate;
        /// <summary>
        /// The four renamed-from and renamed-to fields are plain strings. Setting them leaves
        /// PartNo and SerialNo, and therefore the unique key, unchanged.
        /// </summary>
        string _renamedFromPartNo;
        string _renamedFromSerialNo;
        string _renamedToPartNo;
        string _renamedToSerialNo;
        string _serialNo;
        string _serialRevision;
        /// <summary>
        /// _state is a string held apart from the typed _objstate. No code here keeps the two in
        /// step.
        /// </summary>
        string _state;
        double? _supWarrantyId;
        /// <summary>
        /// The four superior fields are independent strings, with no check that they name an
        /// existing row.
        /// </summary>
        string _superiorAlternateContract;
        string _superiorAlternateId;
        string _superiorPartNo;
        string _superiorSerialNo;
        string _supplierNo;
        string _userChanged;
        string _userCreated;
        DateTime? _warrantyExpires;
		#endregion
        #region Public Properties

        /// <summary>
        /// A cost of 0.0 and no cost are different values. Clearing 0.0 to null passes the check
        /// and reaches SetProperty.
        /// </summary>
        [Column(Storage = "_acquisitionCost")]
        public double? AcquisitionCost
            {
            get { return _acquisitionCost; }
            set
                {					
                    // Every setter in this class repeats this guard. SetProperty receives the
                    // field by ref with the new value, and the setter never assigns the field
                    // itself.
                    if (_acquisitionCost != value)
                        {
						SetProperty(ref _acquisitionCost, value, "AcquisitionCost");                    
                }
            }
        }
        /// <summary>
        /// AlternateContract and AlternateId are separate columns. Changing one never touches the
        /// other.
        /// </summary>
        [Column(Storage = "_alternateContract")]
        public string AlternateContract
            {
            get { return _alternateContract; }
            set
                {					
                    if (_alternateContract != value)
                        {
						SetProperty(ref _alternateContract, value, "AlternateContract");                    
                }
            }
        }
        [Column(Storage = "_alternateId")]
        public string AlternateId
            {
            get { return _alternateId; }
            set
                {					
                    if (_alternateId != value)
                        {
						SetProperty(ref _alternateId, value, "AlternateId");                    
                }
            }
        }
        [Column(Storage = "_buyer")]
        public string Buyer
            {
            get { return _buyer; }
            set
                {					
                    if (_buyer != value)
                        {
						SetProperty(ref _buyer, value, "Buyer");                    
                }
            }
        }
        /// <summary>
        /// String != compares contents ordinally, so "A" and "a", or null and "", count as a
        /// change.
        /// </summary>
        [Column(Storage = "_conditionCode")]
        public string ConditionCode
            {
            get { return _conditionCode; }
            set
                {					
                    if (_conditionCode != value)
                        {
						SetProperty(ref _conditionCode, value, "ConditionCode");                    
                }
            }
        }
        /// <summary>
        /// Unlike MobileMaterialLocationRow, ConfigurationId is not Mandatory here and is outside
        /// the index.
        /// </summary>
        [Column(Storage = "_configurationId")]
        public string ConfigurationId
            {
            get { return _configurationId; }
            set
                {					
                    if (_configurationId != value)
                        {
						SetProperty(ref _configurationId, value, "ConfigurationId");                    
                }
            }
        }
        [Column(Storage = "_currencyCode")]
        public string CurrencyCode
            {
            get { return _currencyCode; }
            set
                {					
                    if (_currencyCode != value)
                        {
						SetProperty(ref _currencyCode, value, "CurrencyCode");                    
                }
            }
        }
        /// <summary>
        /// The warranty id is numeric floating point. Reassigning 12 after 12.0 is no change, since
        /// both are the same double.
        /// </summary>
        [Column(Storage = "_custWarrantyId")]
        public double? CustWarrantyId
            {
            get { return _custWarrantyId; }
            set
                {					
                    if (_custWarrantyId != value)
                        {
						SetProperty(ref _custWarrantyId, value, "CustWarrantyId");                    
                }
            }
        }
        /// <summary>
        /// DateTime equality looks only at ticks. Assigning the same instant with a different
        /// DateTimeKind, such as Utc instead of Local, counts as unchanged and makes no SetProperty
        /// call, so the stored Kind stays as it was.
        /// </summary>
        [Column(Storage = "_dateChanged")]
        public DateTime? DateChanged
            {
            get { return _dateChanged; }
            set
                {					
                    if (_dateChanged != value)
                        {
						SetProperty(ref _dateChanged, value, "DateChanged");                    
                }
            }
        }
        /// <summary>
        /// No setter in this class fills DateCreated, DateChanged, UserCreated or UserChanged. They
        /// change only when a caller assigns them.
        /// </summary>
        [Column(Storage = "_dateCreated")]
        public DateTime? DateCreated
            {
            get { return _dateCreated; }
            set
                {					
                    if (_dateCreated != value)
                        {
						SetProperty(ref _dateCreated, value, "DateCreated");                    
                }
            }
        }
        /// <summary>
        /// DateLocked and LockedForUpdate are separate columns. Setting the lock flag leaves this
        /// date as it was, and the reverse also holds.
        /// </summary>
        [Column(Storage = "_dateLocked")]
        public DateTime? DateLocked
            {
            get { return _dateLocked; }
            set
                {					
                    if (_dateLocked != value)
                        {
						SetProperty(ref _dateLocked, value, "DateLocked");                    
                }
            }
        }
        [Column(Storage = "_engPartRevision")]
        public string EngPartRevision
            {
            get { return _engPartRevision; }
            set
                {					
                    if (_engPartRevision != value)
                        {
						SetProperty(ref _engPartRevision, value, "EngPartRevision");                    
                }
            }
        }
        [Column(Storage = "_installationDate")]
        public DateTime? InstallationDate
            {
            get { return _installationDate; }
            set
                {					
                    if (_installationDate != value)
                        {
						SetProperty(ref _installationDate, value, "InstallationDate");                    
                }
            }
        }
        [Column(Storage = "_latestTransaction")]
        public string LatestTransaction
            {
            get { return _latestTransaction; }
            set
                {					
                    if (_latestTransaction != value)
                        {
						SetProperty(ref _latestTransaction, value, "LatestTransaction");                    
                }
            }
        }
        /// <summary>
        /// Lifted enum comparison treats null and any member as different, so moving between them
        /// always reaches SetProperty.
        /// </summary>
        [Column(Storage = "_lockedForUpdate")]
        public SerialPartLocked? LockedForUpdate
            {
            get { return _lockedForUpdate; }
            set
                {					
                    if (_lockedForUpdate != value)
                        {
						SetProperty(ref _lockedForUpdate, value, "LockedForUpdate");                    
                }
            }
        }
        /// <summary>
        /// This is the only stored lot batch column. LbNo below reads and writes it, so both names
        /// always show the same value.
        /// </summary>
        [Column(Storage = "_lotBatchNo")]
        public string LotBatchNo
            {
            get { return _lotBatchNo; }
            set
                {					
                    if (_lotBatchNo != value)
                        {
						SetProperty(ref _lotBatchNo, value, "LotBatchNo");                    
                }
            }
        }
        [Column(Storage = "_manuPartNo")]
        public string ManuPartNo
            {
            get { return _manuPartNo; }
            set
                {					
                    if (_manuPartNo != value)
                        {
						SetProperty(ref _manuPartNo, value, "ManuPartNo");                    
                }
            }
        }
        [Column(Storage = "_manufacturedDate")]
        public DateTime? ManufacturedDate
            {
            get { return _manufacturedDate; }
            set
                {					
                    if (_manufacturedDate != value)
                        {
						SetProperty(ref _manufacturedDate, value, "ManufacturedDate");                    
                }
            }
        }
        [Column(Storage = "_manufacturerNo")]
        public string ManufacturerNo
            {
            get { return _manufacturerNo; }
            set
                {					
                    if (_manufacturerNo != value)
                        {
						SetProperty(ref _manufacturerNo, value, "ManufacturerNo");                    
                }
            }
        }
        [Column(Storage = "_noteText")]
        public string NoteText
            {
            get { return _noteText; }
            set
                {					
                    if (_noteText != value)
                        {
						SetProperty(ref _noteText, value, "NoteText");                    
                }
            }
        }
        /// <summary>
        /// Objevents is kept as one opaque string. Nothing here splits or checks its contents.
        /// </summary>
        [Column(Storage = "_objevents")]
        public string Objevents
            {
            get { return _objevents; }
            set
                {					
                    if (_objevents != value)
                        {
						SetProperty(ref _objevents, value, "Objevents");                    
                }
            }
        }
        /// <summary>
        /// Objstate is typed, while State below is a string. Setting either leaves the other
        /// unchanged.
        /// </summary>
        [Column(Storage = "_objstate")]
        public PartSerialCatalogStates? Objstate
            {
            get { return _objstate; }
            set
                {					
                    if (_objstate != value)
                        {
						SetProperty(ref _objstate, value, "Objstate");                    
                }
            }
        }
        [Column(Storage = "_operationalCondition")]
        public SerialOperationalCond? OperationalCondition
            {
            get { return _operationalCondition; }
            set
                {					
                    if (_operationalCondition != value)
                        {
						SetProperty(ref _operationalCondition, value, "OperationalCondition");                    
                }
            }
        }
        [Column(Storage = "_operationalStatus")]
        public SerialOperationalStatus? OperationalStatus
            {
            get { return _operationalStatus; }
            set
                {					
                    if (_operationalStatus != value)
                        {
						SetProperty(ref _operationalStatus, value, "OperationalStatus");                    
                }
            }
        }
        /// <summary>
        /// OwnerId, OwningCustomerNo, OwningVendorNo and PartOwnership change only through their
        /// own setters.
        /// </summary>
        [Column(Storage = "_ownerId")]
        public string OwnerId
            {
            get { return _ownerId; }
            set
                {					
                    if (_ownerId != value)
                        {
						SetProperty(ref _ownerId, value, "OwnerId");                    
                }
            }
        }        
        [Column(Storage = "_owningCustomerNo")]
        public string OwningCustomerNo
            {
            get { return _owningCustomerNo; }
            set
                {					
                    if (_owningCustomerNo != value)
                        {
						SetProperty(ref _owningCustomerNo, value, "OwningCustomerNo");                    
                }
            }
        }
        [Column(Storage = "_owningVendorNo")]
        public string OwningVendorNo
            {
            get { return _owningVendorNo; }
            set
                {					
                    if (_owningVendorNo != value)
                        {
						SetProperty(ref _owningVendorNo, value, "OwningVendorNo");                    
                }
            }
        }
        /// <summary>
        /// PartNo is Mandatory and half of the unique key. Changing it on an existing row changes
        /// that row's key, and the new PartNo and SerialNo pair must not already exist.
        /// </summary>
        [Column(Storage = "_partNo", Mandatory = true)]
        public string PartNo
            {
            get { return _partNo; }
            set
                {					
                    if (_partNo != value)
                        {
						SetProperty(ref _partNo, value, "PartNo");                    
                }
            }
        }
        [Column(Storage = "_partOwnership")]
        public PartOwnership? PartOwnership
            {
            get { return _partOwnership; }
            set
                {					
                    if (_partOwnership != value)
                        {
						SetProperty(ref _partOwnership, value, "PartOwnership");                    
                }
            }
        }
        /// <summary>
        /// PartialDisassemblyLevel is a free string with no range or format check here.
        /// </summary>
        [Column(Storage = "_partialDisassemblyLevel")]
        public string PartialDisassemblyLevel
            {
            get { return _partialDisassemblyLevel; }
            set
                {					
                    if (_partialDisassemblyLevel != value)
                        {
						SetProperty(ref _partialDisassemblyLevel, value, "PartialDisassemblyLevel");                    
                }
            }
        }
        [Column(Storage = "_purchasedDate")]
        public DateTime? PurchasedDate
            {
            get { return _purchasedDate; }
            set
                {					
                    if (_purchasedDate != value)
                        {
						SetProperty(ref _purchasedDate, value, "PurchasedDate");                    
                }
            }
        }
        /// <summary>
        /// RenamedFromPartNo is stored alongside PartNo, not instead of it. Setting it leaves the
        /// key columns unchanged.
        /// </summary>
        [Column(Storage = "_renamedFromPartNo")]
        public string RenamedFromPartNo
            {
            get { return _renamedFromPartNo; }
            set
                {					
                    if (_renamedFromPartNo != value)
                        {
						SetProperty(ref _renamedFromPartNo, value, "RenamedFromPartNo");                    
                }
            }
        }
        [Column(Storage = "_renamedFromSerialNo")]
        public string RenamedFromSerialNo
            {
            get { return _renamedFromSerialNo; }
            set
                {					
                    if (_renamedFromSerialNo != value)
                        {
						SetProperty(ref _renamedFromSerialNo, value, "RenamedFromSerialNo");                    
                }
            }
        }
        [Column(Storage = "_renamedToPartNo")]
        public string RenamedToPartNo
            {
            get { return _renamedToPartNo; }
            set
                {					
                    if (_renamedToPartNo != value)
                        {
						SetProperty(ref _renamedToPartNo, value, "RenamedToPartNo");                    
                }
            }
        }
        [Column(Storage = "_renamedToSerialNo")]
        public string RenamedToSerialNo
            {
            get { return _renamedToSerialNo; }
            set
                {					
                    if (_renamedToSerialNo != value)
                        {
						SetProperty(ref _renamedToSerialNo, value, "RenamedToSerialNo");                    
                }
            }
        }
        /// <summary>
        /// SerialNo is Mandatory and the other half of the unique key, with the same rule as PartNo
        /// when it changes.
        /// </summary>
        [Column(Storage = "_serialNo", Mandatory = true)]
        public string SerialNo
            {
            get { return _serialNo; }
            set
                {					
                    if (_serialNo != value)
                        {
						SetProperty(ref _serialNo, value, "SerialNo");                    
                }
            }
        }
        [Column(Storage = "_serialRevision")]
        public string SerialRevision
            {
            get { return _serialRevision; }
            set
                {					
                    if (_serialRevision != value)
                        {
						SetProperty(ref _serialRevision, value, "SerialRevision");                    
                }
            }
        }
        /// <summary>
        /// State is a free string. Objstate is the typed state column, and neither setter updates
        /// the other.
        /// </summary>
        [Column(Storage = "_state")]
        public string State
            {
            get { return _state; }
            set
                {					
                    if (_state != value)
                        {
						SetProperty(ref _state, value, "State");                    
                }
            }
        }
        /// <summary>
        /// The supplier warranty id uses double? like CustWarrantyId, so the same equality rules
        /// apply.
        /// </summary>
        [Column(Storage = "_supWarrantyId")]
        public double? SupWarrantyId
            {
            get { return _supWarrantyId; }
            set
                {					
                    if (_supWarrantyId != value)
                        {
						SetProperty(ref _supWarrantyId, value, "SupWarrantyId");                    
                }
            }
        }
        [Column(Storage = "_superiorAlternateContract")]
        public string SuperiorAlternateContract
            {
            get { return _superiorAlternateContract; }
            set
                {					
                    if (_superiorAlternateContract != value)
                        {
						SetProperty(ref _superiorAlternateContract, value, "SuperiorAlternateContract");                    
                }
            }
        }
        [Column(Storage = "_superiorAlternateId")]
        public string SuperiorAlternateId
            {
            get { return _superiorAlternateId; }
            set
                {					
                    if (_superiorAlternateId != value)
                        {
						SetProperty(ref _superiorAlternateId, value, "SuperiorAlternateId");                    
                }
            }
        }
        /// <summary>
        /// SuperiorPartNo and SuperiorSerialNo are set one at a time, so between the two
        /// assignments the row can hold a pair from different parts.
        /// </summary>
        [Column(Storage = "_superiorPartNo")]
        public string SuperiorPartNo
            {
            get { return _superiorPartNo; }
            set
                {					
                    if (_superiorPartNo != value)
                        {
						SetProperty(ref _superiorPartNo, value, "SuperiorPartNo");                    
                }
            }
        }
        [Column(Storage = "_superiorSerialNo")]
        public string SuperiorSerialNo
            {
            get { return _superiorSerialNo; }
            set
                {					
                    if (_superiorSerialNo != value)
                        {
						SetProperty(ref _superiorSerialNo, value, "SuperiorSerialNo");                    
                }
            }
        }
        [Column(Storage = "_supplierNo")]
        public string SupplierNo
            {
            get { return _supplierNo; }
            set
                {					
                    if (_supplierNo != value)
                        {
						SetProperty(ref _supplierNo, value, "SupplierNo");                    
                }
            }
        }
        [Column(Storage = "_userChanged")]
        public string UserChanged
            {
            get { return _userChanged; }
            set
                {					
                    if (_userChanged != value)
                        {
						SetProperty(ref _userChanged, value, "UserChanged");                    
                }
            }
        }
        [Column(Storage = "_userCreated")]
        public string UserCreated
            {
            get { return _userCreated; }
            set
                {					
                    if (_userCreated != value)
                        {
						SetProperty(ref _userCreated, value, "UserCreated");                    
                }
            }
        }
        /// <summary>
        /// WarrantyExpires follows the same ticks-only change check as the other dates. It is not
        /// compared with any other date here.
        /// </summary>
        [Column(Storage = "_warrantyExpires")]
        public DateTime? WarrantyExpires
            {
            get { return _warrantyExpires; }
            set
                {					
                    if (_warrantyExpires != value)
                        {
						SetProperty(ref _warrantyExpires, value, "WarrantyExpires");                    
                }
            }
        }
        #endregion

        #region IPartIdentity members

        /// <summary>
        /// LbNo has no Column attribute and no field. Reads and writes go through LotBatchNo, so
        /// the value lives only in _lotBatchNo and is stored once.
        /// </summary>
        public string LbNo
        {
            get { return LotBatchNo; }
            // Assigning through LbNo runs LotBatchNo's guard, so an equal value makes no call. A
            // change reaches SetProperty with the name "LotBatchNo", never "LbNo".
            set { LotBatchNo = value; }
        }

        #endregion
    }
}
