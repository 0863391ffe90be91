/*
 * Defines a table row for one piece of equipment, with seventy nullable fields and one property
 * over each. Each getter returns its field. Each setter hands a new value to the inherited
 * SetProperty only when it differs from the stored one. Attributes on the class and on each
 * property describe the table, a unique index over Contract and MchCode, and which field backs
 * which column. HasLatLng is the single computed member, derived from Latitude and Longitude. No
 * setter validates, converts or links one value to another, so related fields such as a code and
 * its description stay as they are unless callers set both.
 */
using WelriVio.Data;
using System;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Contract and MchCode together make up the declared unique index, and they are also the only
    /// two columns marked Mandatory below. Two rows sharing both values conflict with that
    /// declaration, while the same MchCode under two different Contract values does not.
    /// </summary>
    [Table]
    [Index(Name = "ix_equipment_object", Columns = "Contract, MchCode", Unique = true)]
    public class EquipmentObjectRow : RowBase, IGeoLocation
    {
        /// <summary>
        /// Every backing field starts as null, so a freshly built row holds no value in any column,
        /// the two mandatory key columns included, until callers assign them.
        /// </summary>
        private string _categoryId = null;
        /// <summary>
        /// Circuit, From, Location, Pipe, Process, Sup and To each come as a Contract field plus an
        /// MchCode field, the same two-part shape as this table's key. Each half is stored on its
        /// own, and nothing here checks that both halves are set together.
        /// </summary>
        private string _circuitContract = null;
        private string _circuitMchCode = null;
        private string _company = null;
        private string _contract = null;
        private string _costCenter = null;
        /// <summary>
        /// Flag-like values such as this one, HasConnection, HasStructure, IsCategoryObject and
        /// IsGeographicObject are kept as raw strings. The class never parses them, so any text is
        /// accepted and the setter comparisons are exact and case-sensitive.
        /// </summary>
        private string _createWo = null;
        private string _criticality = null;
        private string _data = null;
        /// <summary>
        /// This is the only enum-typed field. Null means no position has been set, which is
        /// distinct from every enum member, including one whose underlying value is zero.
        /// </summary>
        private System.Nullable<EquipmentMainPosition> _equipmentMainPosition = null;
        private string _fromContract = null;
        private string _fromMchCode = null;
        private string _groupDesc = null;
        private string _groupId = null;
        private string _hasConnection = null;
        private string _hasStructure = null;
        private string _info = null;
        private string _isCategoryObject = null;
        private string _isGeographicObject = null;
        private string _itemClassId = null;
        private string _keyRef = null;
        /// <summary>
        /// Latitude and Longitude are independent nullable doubles with no range check in this
        /// class. HasLatLng needs both to hold a value.
        /// </summary>
        private System.Nullable<double> _latitude = null;
        private string _locationContract = null;
        private string _locationId = null;
        private string _locationMchCode = null;
        private System.Nullable<double> _longitude = null;
        private string _luName = null;
        /// <summary>
        /// The four date fields (ManufacturedDate, ProductionDate, PurchDate, WarrExp) are nullable
        /// and have no ordering rule between them, so a warranty expiry earlier than the purchase
        /// date is stored without complaint.
        /// </summary>
        private System.Nullable<System.DateTime> _manufacturedDate = null;
        private string _manufacturerNo = null;
        /// <summary>
        /// The Mch...Description fields sit beside the matching code fields. Setting a code does
        /// not refresh its description, so a caller that changes one leaves the other as it was.
        /// </summary>
        private string _mchCircuitDescription = null;
        private string _mchCode = null;
        private string _mchCodeKeyValue = null;
        private string _mchDoc = null;
        private string _mchFromDescription = null;
        private string _mchLoc = null;
        private string _mchLocationDescription = null;
        private string _mchName = null;
        private string _mchPipesystemDescription = null;
        private string _mchPos = null;
        private string _mchProcessDescription = null;
        private string _mchToDescription = null;
        private string _mchType = null;
        private string _mchTypeDesc = null;
        private string _note = null;
        private string _objLevel = null;
        private string _objectNo = null;
        private string _objectRowKey = null;
        private string _objectType = null;
        /// <summary>
        /// Two separate status strings. Neither setter touches the other, so the two agree only if
        /// callers set both.
        /// </summary>
        private string _operationalStatus = null;
        private string _operationalStatusDb = null;
        private string _owner = null;
        private string _partNo = null;
        private string _partRev = null;
        private string _pipeContract = null;
        private string _pipeMchCode = null;
        private string _processContract = null;
        private string _processMchCode = null;
        private System.Nullable<System.DateTime> _productionDate = null;
        private System.Nullable<System.DateTime> _purchDate = null;
        /// <summary>
        /// Held as a double, so a sum such as 0.1 + 0.2 is stored as 0.30000000000000004 rather
        /// than 0.3.
        /// </summary>
        private System.Nullable<double> _purchPrice = null;
        private string _serialNo = null;
        private string _supContract = null;
        private string _supMchCode = null;
        private string _supMchName = null;
        private string _toContract = null;
        private string _toMchCode = null;
        private string _type = null;
        private string _typeKeyValue = null;
        private string _vendorNo = null;
        private System.Nullable<System.DateTime> _warrExp = null;

        /// <summary>
        /// True only when both coordinates hold a value. Latitude 59.3 with Longitude null gives
        /// false, while 0.0 with 0.0 gives true, because only presence is tested, not range. The
        /// property has no setter and no Column attribute, so it is recomputed on every read rather
        /// than stored.
        /// </summary>
        public bool HasLatLng
        {
            get
            {
                // Reads go through the public properties rather than the fields, so the result
                // matches what callers see from Latitude and Longitude.
                return (this.Latitude != null && this.Longitude != null);
            }
        }

        /// <summary>
        /// Does nothing beyond the field initializers, so every column starts null. Being public
        /// and parameterless, it lets code that needs a no-argument constructor create rows.
        /// </summary>
        public EquipmentObjectRow()
        {
        }

        /// <summary>
        /// Storage names the backing field as a plain string, repeated on every property. The
        /// compiler does not tie it to the field, so renaming a field without editing this string
        /// leaves the two out of step.
        /// </summary>
        [Column(Storage = "_categoryId")]
        public string CategoryId
        {
            get
            {
                return this._categoryId;
            }
            // Every setter in this class has the same shape: compare with the stored value and
            // call SetProperty only on a difference. Assigning the current value again therefore
            // never reaches SetProperty.
            set
            {
                // String inequality is ordinal and case-sensitive, so "A1" to "a1" counts as a
                // change, and so does null to an empty string.
                if ((this._categoryId != value))
                {
                    // SetProperty receives the field by reference together with the property name
                    // as a literal. The compiler does not check that literal against the
                    // property's real name.
                    SetProperty(ref this._categoryId, value, "CategoryId");
                }
            }
        }

        [Column(Storage = "_circuitContract")]
        public string CircuitContract
        {
            get
            {
                return this._circuitContract;
            }
            set
            {
                if ((this._circuitContract != value))
                {
                    SetProperty(ref this._circuitContract, value, "CircuitContract");
                }
            }
        }

        [Column(Storage = "_circuitMchCode")]
        public string CircuitMchCode
        {
            get
            {
                return this._circuitMchCode;
            }
            set
            {
                if ((this._circuitMchCode != value))
                {
                    SetProperty(ref this._circuitMchCode, value, "CircuitMchCode");
                }
            }
        }

        /// <summary>
        /// Company is a free string with no link to Contract or any other field in this class.
        /// </summary>
        [Column(Storage = "_company")]
        public string Company
        {
            get
            {
                return this._company;
            }
            set
            {
                if ((this._company != value))
                {
                    SetProperty(ref this._company, value, "Company");
                }
            }
        }

        /// <summary>
        /// Marked Mandatory and part of the unique key with MchCode, yet the setter still accepts
        /// null. The mandatory rule is therefore not applied at assignment time by this class.
        /// </summary>
        [Column(Storage = "_contract", Mandatory = true)]
        public string Contract
        {
            get
            {
                return this._contract;
            }
            set
            {
                if ((this._contract != value))
                {
                    SetProperty(ref this._contract, value, "Contract");
                }
            }
        }

        [Column(Storage = "_costCenter")]
        public string CostCenter
        {
            get
            {
                return this._costCenter;
            }
            set
            {
                if ((this._costCenter != value))
                {
                    SetProperty(ref this._costCenter, value, "CostCenter");
                }
            }
        }

        [Column(Storage = "_createWo")]
        public string CreateWo
        {
            get
            {
                return this._createWo;
            }
            set
            {
                if ((this._createWo != value))
                {
                    SetProperty(ref this._createWo, value, "CreateWo");
                }
            }
        }

        [Column(Storage = "_criticality")]
        public string Criticality
        {
            get
            {
                return this._criticality;
            }
            set
            {
                if ((this._criticality != value))
                {
                    SetProperty(ref this._criticality, value, "Criticality");
                }
            }
        }

        /// <summary>
        /// Data, Info and Note are unbounded strings as far as this class goes: no length limit or
        /// trimming is applied before SetProperty.
        /// </summary>
        [Column(Storage = "_data")]
        public string Data
        {
            get
            {
                return this._data;
            }
            set
            {
                if ((this._data != value))
                {
                    SetProperty(ref this._data, value, "Data");
                }
            }
        }

        [Column(Storage = "_equipmentMainPosition")]
        public System.Nullable<EquipmentMainPosition> EquipmentMainPosition
        {
            get
            {
                return this._equipmentMainPosition;
            }
            set
            {
                // For a nullable enum the lifted comparison counts null to a member, and a member
                // to null, as changes. Two equal members compare equal and skip SetProperty.
                if ((this._equipmentMainPosition != value))
                {
                    SetProperty(ref this._equipmentMainPosition, value, "EquipmentMainPosition");
                }
            }
        }

        [Column(Storage = "_fromContract")]
        public string FromContract
        {
            get
            {
                return this._fromContract;
            }
            set
            {
                if ((this._fromContract != value))
                {
                    SetProperty(ref this._fromContract, value, "FromContract");
                }
            }
        }

        [Column(Storage = "_fromMchCode")]
        public string FromMchCode
        {
            get
            {
                return this._fromMchCode;
            }
            set
            {
                if ((this._fromMchCode != value))
                {
                    SetProperty(ref this._fromMchCode, value, "FromMchCode");
                }
            }
        }

        [Column(Storage = "_groupDesc")]
        public string GroupDesc
        {
            get
            {
                return this._groupDesc;
            }
            set
            {
                if ((this._groupDesc != value))
                {
                    SetProperty(ref this._groupDesc, value, "GroupDesc");
                }
            }
        }

        [Column(Storage = "_groupId")]
        public string GroupId
        {
            get
            {
                return this._groupId;
            }
            set
            {
                if ((this._groupId != value))
                {
                    SetProperty(ref this._groupId, value, "GroupId");
                }
            }
        }

        /// <summary>
        /// "Y" to "y" passes this check as a change, because the comparison is ordinal.
        /// </summary>
        [Column(Storage = "_hasConnection")]
        public string HasConnection
        {
            get
            {
                return this._hasConnection;
            }
            set
            {
                if ((this._hasConnection != value))
                {
                    SetProperty(ref this._hasConnection, value, "HasConnection");
                }
            }
        }

        [Column(Storage = "_hasStructure")]
        public string HasStructure
        {
            get
            {
                return this._hasStructure;
            }
            set
            {
                if ((this._hasStructure != value))
                {
                    SetProperty(ref this._hasStructure, value, "HasStructure");
                }
            }
        }

        [Column(Storage = "_info")]
        public string Info
        {
            get
            {
                return this._info;
            }
            set
            {
                if ((this._info != value))
                {
                    SetProperty(ref this._info, value, "Info");
                }
            }
        }

        /// <summary>
        /// Because the text is compared exactly, "TRUE" to "True" is a change, even though both may
        /// be read as the same flag elsewhere.
        /// </summary>
        [Column(Storage = "_isCategoryObject")]
        public string IsCategoryObject
        {
            get
            {
                return this._isCategoryObject;
            }
            set
            {
                if ((this._isCategoryObject != value))
                {
                    SetProperty(ref this._isCategoryObject, value, "IsCategoryObject");
                }
            }
        }

        [Column(Storage = "_isGeographicObject")]
        public string IsGeographicObject
        {
            get
            {
                return this._isGeographicObject;
            }
            set
            {
                if ((this._isGeographicObject != value))
                {
                    SetProperty(ref this._isGeographicObject, value, "IsGeographicObject");
                }
            }
        }

        [Column(Storage = "_itemClassId")]
        public string ItemClassId
        {
            get
            {
                return this._itemClassId;
            }
            set
            {
                if ((this._itemClassId != value))
                {
                    SetProperty(ref this._itemClassId, value, "ItemClassId");
                }
            }
        }

        /// <summary>
        /// A free string. This class neither builds it from nor checks it against the other key
        /// fields.
        /// </summary>
        [Column(Storage = "_keyRef")]
        public string KeyRef
        {
            get
            {
                return this._keyRef;
            }
            set
            {
                if ((this._keyRef != value))
                {
                    SetProperty(ref this._keyRef, value, "KeyRef");
                }
            }
        }

        [Column(Storage = "_latitude")]
        public System.Nullable<double> Latitude
        {
            get
            {
                return this._latitude;
            }
            set
            {
                // The lifted double comparison counts null to 59.3 as a change and 59.3 to 59.3 as
                // no change. NaN to NaN is a change, because NaN never equals itself, so assigning
                // NaN repeatedly calls SetProperty every time.
                if ((this._latitude != value))
                {
                    SetProperty(ref this._latitude, value, "Latitude");
                }
            }
        }

        [Column(Storage = "_locationContract")]
        public string LocationContract
        {
            get
            {
                return this._locationContract;
            }
            set
            {
                if ((this._locationContract != value))
                {
                    SetProperty(ref this._locationContract, value, "LocationContract");
                }
            }
        }

        /// <summary>
        /// LocationId is stored apart from LocationContract and LocationMchCode, and no setter
        /// keeps these three consistent.
        /// </summary>
        [Column(Storage = "_locationId")]
        public string LocationId
        {
            get
            {
                return this._locationId;
            }
            set
            {
                if ((this._locationId != value))
                {
                    SetProperty(ref this._locationId, value, "LocationId");
                }
            }
        }

        [Column(Storage = "_locationMchCode")]
        public string LocationMchCode
        {
            get
            {
                return this._locationMchCode;
            }
            set
            {
                if ((this._locationMchCode != value))
                {
                    SetProperty(ref this._locationMchCode, value, "LocationMchCode");
                }
            }
        }

        /// <summary>
        /// Paired with Latitude for HasLatLng. Setting one coordinate does not clear or touch the
        /// other, so between two assignments a row can hold only half a location.
        /// </summary>
        [Column(Storage = "_longitude")]
        public System.Nullable<double> Longitude
        {
            get
            {
                return this._longitude;
            }
            set
            {
                if ((this._longitude != value))
                {
                    SetProperty(ref this._longitude, value, "Longitude");
                }
            }
        }

        [Column(Storage = "_luName")]
        public string LuName
        {
            get
            {
                return this._luName;
            }
            set
            {
                if ((this._luName != value))
                {
                    SetProperty(ref this._luName, value, "LuName");
                }
            }
        }

        [Column(Storage = "_manufacturedDate")]
        public System.Nullable<System.DateTime> ManufacturedDate
        {
            get
            {
                return this._manufacturedDate;
            }
            set
            {
                // DateTime equality compares ticks only. Replacing a value with one that has the
                // same ticks but a different Kind, say Utc instead of Local, is seen as no change,
                // and SetProperty is skipped.
                if ((this._manufacturedDate != value))
                {
                    SetProperty(ref this._manufacturedDate, value, "ManufacturedDate");
                }
            }
        }

        [Column(Storage = "_manufacturerNo")]
        public string ManufacturerNo
        {
            get
            {
                return this._manufacturerNo;
            }
            set
            {
                if ((this._manufacturerNo != value))
                {
                    SetProperty(ref this._manufacturerNo, value, "ManufacturerNo");
                }
            }
        }

        [Column(Storage = "_mchCircuitDescription")]
        public string MchCircuitDescription
        {
            get
            {
                return this._mchCircuitDescription;
            }
            set
            {
                if ((this._mchCircuitDescription != value))
                {
                    SetProperty(ref this._mchCircuitDescription, value, "MchCircuitDescription");
                }
            }
        }

        /// <summary>
        /// The second half of the unique key with Contract. Like Contract it is marked Mandatory,
        /// but the setter accepts null. Changing it on an existing row changes that row's key pair.
        /// </summary>
        [Column(Storage = "_mchCode", Mandatory = true)]
        public string MchCode
        {
            get
            {
                return this._mchCode;
            }
            set
            {
                if ((this._mchCode != value))
                {
                    SetProperty(ref this._mchCode, value, "MchCode");
                }
            }
        }

        /// <summary>
        /// Stored independently of MchCode. Nothing here derives it from MchCode or keeps the two
        /// in step, and the same holds for TypeKeyValue and Type.
        /// </summary>
        [Column(Storage = "_mchCodeKeyValue")]
        public string MchCodeKeyValue
        {
            get
            {
                return this._mchCodeKeyValue;
            }
            set
            {
                if ((this._mchCodeKeyValue != value))
                {
                    SetProperty(ref this._mchCodeKeyValue, value, "MchCodeKeyValue");
                }
            }
        }

        [Column(Storage = "_mchDoc")]
        public string MchDoc
        {
            get
            {
                return this._mchDoc;
            }
            set
            {
                if ((this._mchDoc != value))
                {
                    SetProperty(ref this._mchDoc, value, "MchDoc");
                }
            }
        }

        [Column(Storage = "_mchFromDescription")]
        public string MchFromDescription
        {
            get
            {
                return this._mchFromDescription;
            }
            set
            {
                if ((this._mchFromDescription != value))
                {
                    SetProperty(ref this._mchFromDescription, value, "MchFromDescription");
                }
            }
        }

        [Column(Storage = "_mchLoc")]
        public string MchLoc
        {
            get
            {
                return this._mchLoc;
            }
            set
            {
                if ((this._mchLoc != value))
                {
                    SetProperty(ref this._mchLoc, value, "MchLoc");
                }
            }
        }

        [Column(Storage = "_mchLocationDescription")]
        public string MchLocationDescription
        {
            get
            {
                return this._mchLocationDescription;
            }
            set
            {
                if ((this._mchLocationDescription != value))
                {
                    SetProperty(ref this._mchLocationDescription, value, "MchLocationDescription");
                }
            }
        }

        /// <summary>
        /// MchName is plain text beside MchCode. Renaming equipment here does not alter SupMchName
        /// on other rows that refer to it.
        /// </summary>
        [Column(Storage = "_mchName")]
        public string MchName
        {
            get
            {
                return this._mchName;
            }
            set
            {
                if ((this._mchName != value))
                {
                    SetProperty(ref this._mchName, value, "MchName");
                }
            }
        }

        [Column(Storage = "_mchPipesystemDescription")]
        public string MchPipesystemDescription
        {
            get
            {
                return this._mchPipesystemDescription;
            }
            set
            {
                if ((this._mchPipesystemDescription != value))
                {
                    SetProperty(ref this._mchPipesystemDescription, value, "MchPipesystemDescription");
                }
            }
        }

        [Column(Storage = "_mchPos")]
        public string MchPos
        {
            get
            {
                return this._mchPos;
            }
            set
            {
                if ((this._mchPos != value))
                {
                    SetProperty(ref this._mchPos, value, "MchPos");
                }
            }
        }

        [Column(Storage = "_mchProcessDescription")]
        public string MchProcessDescription
        {
            get
            {
                return this._mchProcessDescription;
            }
            set
            {
                if ((this._mchProcessDescription != value))
                {
                    SetProperty(ref this._mchProcessDescription, value, "MchProcessDescription");
                }
            }
        }

        [Column(Storage = "_mchToDescription")]
        public string MchToDescription
        {
            get
            {
                return this._mchToDescription;
            }
            set
            {
                if ((this._mchToDescription != value))
                {
                    SetProperty(ref this._mchToDescription, value, "MchToDescription");
                }
            }
        }

        [Column(Storage = "_mchType")]
        public string MchType
        {
            get
            {
                return this._mchType;
            }
            set
            {
                if ((this._mchType != value))
                {
                    SetProperty(ref this._mchType, value, "MchType");
                }
            }
        }

        [Column(Storage = "_mchTypeDesc")]
        public string MchTypeDesc
        {
            get
            {
                return this._mchTypeDesc;
            }
            set
            {
                if ((this._mchTypeDesc != value))
                {
                    SetProperty(ref this._mchTypeDesc, value, "MchTypeDesc");
                }
            }
        }

        [Column(Storage = "_note")]
        public string Note
        {
            get
            {
                return this._note;
            }
            set
            {
                if ((this._note != value))
                {
                    SetProperty(ref this._note, value, "Note");
                }
            }
        }

        /// <summary>
        /// Kept as a string, not a number, so the setter treats "01" and "1" as different values.
        /// </summary>
        [Column(Storage = "_objLevel")]
        public string ObjLevel
        {
            get
            {
                return this._objLevel;
            }
            set
            {
                if ((this._objLevel != value))
                {
                    SetProperty(ref this._objLevel, value, "ObjLevel");
                }
            }
        }

        [Column(Storage = "_objectNo")]
        public string ObjectNo
        {
            get
            {
                return this._objectNo;
            }
            set
            {
                if ((this._objectNo != value))
                {
                    SetProperty(ref this._objectNo, value, "ObjectNo");
                }
            }
        }

        /// <summary>
        /// Another free key-like string, set and compared as plain text with no link to Contract,
        /// MchCode or KeyRef.
        /// </summary>
        [Column(Storage = "_objectRowKey")]
        public string ObjectRowKey
        {
            get
            {
                return this._objectRowKey;
            }
            set
            {
                if ((this._objectRowKey != value))
                {
                    SetProperty(ref this._objectRowKey, value, "ObjectRowKey");
                }
            }
        }

        [Column(Storage = "_objectType")]
        public string ObjectType
        {
            get
            {
                return this._objectType;
            }
            set
            {
                if ((this._objectType != value))
                {
                    SetProperty(ref this._objectType, value, "ObjectType");
                }
            }
        }

        /// <summary>
        /// OperationalStatus and OperationalStatusDb are two independent strings. Changing one here
        /// leaves the other unchanged.
        /// </summary>
        [Column(Storage = "_operationalStatus")]
        public string OperationalStatus
        {
            get
            {
                return this._operationalStatus;
            }
            set
            {
                if ((this._operationalStatus != value))
                {
                    SetProperty(ref this._operationalStatus, value, "OperationalStatus");
                }
            }
        }

        [Column(Storage = "_operationalStatusDb")]
        public string OperationalStatusDb
        {
            get
            {
                return this._operationalStatusDb;
            }
            set
            {
                if ((this._operationalStatusDb != value))
                {
                    SetProperty(ref this._operationalStatusDb, value, "OperationalStatusDb");
                }
            }
        }

        [Column(Storage = "_owner")]
        public string Owner
        {
            get
            {
                return this._owner;
            }
            set
            {
                if ((this._owner != value))
                {
                    SetProperty(ref this._owner, value, "Owner");
                }
            }
        }

        /// <summary>
        /// PartNo and PartRev are separate columns, so a caller that changes the part number leaves
        /// the revision as it was.
        /// </summary>
        [Column(Storage = "_partNo")]
        public string PartNo
        {
            get
            {
                return this._partNo;
            }
            set
            {
                if ((this._partNo != value))
                {
                    SetProperty(ref this._partNo, value, "PartNo");
                }
            }
        }

        [Column(Storage = "_partRev")]
        public string PartRev
        {
            get
            {
                return this._partRev;
            }
            set
            {
                if ((this._partRev != value))
                {
                    SetProperty(ref this._partRev, value, "PartRev");
                }
            }
        }

        [Column(Storage = "_pipeContract")]
        public string PipeContract
        {
            get
            {
                return this._pipeContract;
            }
            set
            {
                if ((this._pipeContract != value))
                {
                    SetProperty(ref this._pipeContract, value, "PipeContract");
                }
            }
        }

        [Column(Storage = "_pipeMchCode")]
        public string PipeMchCode
        {
            get
            {
                return this._pipeMchCode;
            }
            set
            {
                if ((this._pipeMchCode != value))
                {
                    SetProperty(ref this._pipeMchCode, value, "PipeMchCode");
                }
            }
        }

        [Column(Storage = "_processContract")]
        public string ProcessContract
        {
            get
            {
                return this._processContract;
            }
            set
            {
                if ((this._processContract != value))
                {
                    SetProperty(ref this._processContract, value, "ProcessContract");
                }
            }
        }

        [Column(Storage = "_processMchCode")]
        public string ProcessMchCode
        {
            get
            {
                return this._processMchCode;
            }
            set
            {
                if ((this._processMchCode != value))
                {
                    SetProperty(ref this._processMchCode, value, "ProcessMchCode");
                }
            }
        }

        /// <summary>
        /// Follows the same ticks-only DateTime comparison as ManufacturedDate, so a change of Kind
        /// alone is not forwarded.
        /// </summary>
        [Column(Storage = "_productionDate")]
        public System.Nullable<System.DateTime> ProductionDate
        {
            get
            {
                return this._productionDate;
            }
            set
            {
                if ((this._productionDate != value))
                {
                    SetProperty(ref this._productionDate, value, "ProductionDate");
                }
            }
        }

        [Column(Storage = "_purchDate")]
        public System.Nullable<System.DateTime> PurchDate
        {
            get
            {
                return this._purchDate;
            }
            set
            {
                if ((this._purchDate != value))
                {
                    SetProperty(ref this._purchDate, value, "PurchDate");
                }
            }
        }

        [Column(Storage = "_purchPrice")]
        public System.Nullable<double> PurchPrice
        {
            get
            {
                return this._purchPrice;
            }
            set
            {
                // Doubles compare exactly here. A recomputed price that differs only in the last
                // binary digit, such as 0.30000000000000004 against 0.3, is treated as a change.
                if ((this._purchPrice != value))
                {
                    SetProperty(ref this._purchPrice, value, "PurchPrice");
                }
            }
        }

        /// <summary>
        /// Ordinal comparison means trailing spaces count: "S1 " and "S1" are different serial
        /// numbers to this setter.
        /// </summary>
        [Column(Storage = "_serialNo")]
        public string SerialNo
        {
            get
            {
                return this._serialNo;
            }
            set
            {
                if ((this._serialNo != value))
                {
                    SetProperty(ref this._serialNo, value, "SerialNo");
                }
            }
        }

        /// <summary>
        /// SupContract, SupMchCode and SupMchName are three independent values. SupMchName is not
        /// looked up from the other two.
        /// </summary>
        [Column(Storage = "_supContract")]
        public string SupContract
        {
            get
            {
                return this._supContract;
            }
            set
            {
                if ((this._supContract != value))
                {
                    SetProperty(ref this._supContract, value, "SupContract");
                }
            }
        }

        [Column(Storage = "_supMchCode")]
        public string SupMchCode
        {
            get
            {
                return this._supMchCode;
            }
            set
            {
                if ((this._supMchCode != value))
                {
                    SetProperty(ref this._supMchCode, value, "SupMchCode");
                }
            }
        }

        [Column(Storage = "_supMchName")]
        public string SupMchName
        {
            get
            {
                return this._supMchName;
            }
            set
            {
                if ((this._supMchName != value))
                {
                    SetProperty(ref this._supMchName, value, "SupMchName");
                }
            }
        }

        [Column(Storage = "_toContract")]
        public string ToContract
        {
            get
            {
                return this._toContract;
            }
            set
            {
                if ((this._toContract != value))
                {
                    SetProperty(ref this._toContract, value, "ToContract");
                }
            }
        }

        [Column(Storage = "_toMchCode")]
        public string ToMchCode
        {
            get
            {
                return this._toMchCode;
            }
            set
            {
                if ((this._toMchCode != value))
                {
                    SetProperty(ref this._toMchCode, value, "ToMchCode");
                }
            }
        }

        /// <summary>
        /// Type, MchType, ObjectType and LuName are separate string columns, and none is derived
        /// from another here.
        /// </summary>
        [Column(Storage = "_type")]
        public string Type
        {
            get
            {
                return this._type;
            }
            set
            {
                if ((this._type != value))
                {
                    SetProperty(ref this._type, value, "Type");
                }
            }
        }

        [Column(Storage = "_typeKeyValue")]
        public string TypeKeyValue
        {
            get
            {
                return this._typeKeyValue;
            }
            set
            {
                if ((this._typeKeyValue != value))
                {
                    SetProperty(ref this._typeKeyValue, value, "TypeKeyValue");
                }
            }
        }

        /// <summary>
        /// VendorNo and ManufacturerNo are separate strings. Setting one never fills in the other.
        /// </summary>
        [Column(Storage = "_vendorNo")]
        public string VendorNo
        {
            get
            {
                return this._vendorNo;
            }
            set
            {
                if ((this._vendorNo != value))
                {
                    SetProperty(ref this._vendorNo, value, "VendorNo");
                }
            }
        }

        /// <summary>
        /// The last of the nullable dates. Null and a set date compare unequal, so clearing a set
        /// expiry with null does reach SetProperty.
        /// </summary>
        [Column(Storage = "_warrExp")]
        public System.Nullable<System.DateTime> WarrExp
        {
            get
            {
                return this._warrExp;
            }
            set
            {
                if ((this._warrExp != value))
                {
                    SetProperty(ref this._warrExp, value, "WarrExp");
                }
            }
        }
    }
}
