/*
 * Describes one material location record as a data row. Each private field backs a public
 * property, and that property's Column attribute names the field by string; eight string columns
 * are marked Mandatory. Every setter compares the new value with its field. It calls the inherited
 * SetProperty with the field, the value and the property's name only when the two differ, so
 * assigning an equal value makes no call. The class attributes declare a unique index over ten
 * columns and a second, non-unique index over Contract and PartNo. No property reads or changes
 * another, so each column is set independently.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// The unique index covers all ten columns together, so rows may repeat any nine of them. For
    /// example, two rows equal in everything except HandlingUnitId, 0 in one and 5 in the other,
    /// are distinct keys. The Contract and PartNo index allows duplicates.
    /// </summary>
    [Table]
    [Index(Name = "ix_mobile_material_location", Columns = "ActivitySeq, ConfigurationId, Contract, EcLevel, HandlingUnitId, LbNo, LocaNo, PartNo, SerialNo, WdrNo", Unique = true)]
    [Index(Name = "ix_mobile_material_location__contract_part_no", Columns = "Contract, PartNo")]
    public class MobileMaterialLocationRow : RowBase, IPartIdentity
    {
	#region Private fields

        /// <summary>
        /// ActivitySeq and HandlingUnitId are non-nullable longs in the unique key, so an unset
        /// value reads as 0, not null.
        /// </summary>
        long _activitySeq;
        string _conditionCode;
        string _configurationId;
        string _contract;
        string _currentPos;
        string _ecLevel;
        long _handlingUnitId;
        string _lbNo;
        string _locaName;
        string _locaNo;
        string _owner;
        string _partNo;
        PartOwnership? _partOwnership;
        string _projectId;
        /// <summary>
        /// Both quantities are nullable, so null and 0.0 are different values here. Moving from one
        /// to the other passes the change check and reaches SetProperty.
        /// </summary>
        double? _qtyOnhand;
        double? _qtyReserved;
        string _serialNo;
        string _wdrNo;

	#endregion
        #region Public Properties

        /// <summary>
        /// Each Storage string must keep naming its private field exactly, and each literal passed
        /// to SetProperty must keep matching its property name. The compiler checks neither.
        /// </summary>
        [Column(Storage = "_activitySeq")]
        public long ActivitySeq
            {
            get { return _activitySeq; }
            set
                {					
                    // The guard skips SetProperty when the value is unchanged. The setter never
                    // writes the field itself; it only passes it by ref to SetProperty with the
                    // new value.
                    if (_activitySeq != value)
                        {
						SetProperty(ref _activitySeq, value, "ActivitySeq");                    
                }
            }
        }
        [Column(Storage = "_conditionCode")]
        public string ConditionCode
            {
            get { return _conditionCode; }
            set
                {					
                    // String != compares contents ordinally, so "A" and "a", or null and "", count
                    // as different and reach SetProperty.
                    if (_conditionCode != value)
                        {
						SetProperty(ref _conditionCode, value, "ConditionCode");                    
                }
            }
        }
        /// <summary>
        /// ConfigurationId is one of the eight Mandatory strings, and all eight sit in the unique
        /// index. The non-mandatory strings, such as ConditionCode, CurrentPos and LocaName, are in
        /// neither index.
        /// </summary>
        [Column(Storage = "_configurationId", Mandatory = true)]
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
        [Column(Storage = "_contract", Mandatory = true)]
        public string Contract
            {
            get { return _contract; }
            set
                {					
                    if (_contract != value)
                        {
						SetProperty(ref _contract, value, "Contract");                    
                }
            }
        }
        [Column(Storage = "_currentPos")]
        public string CurrentPos
            {
            get { return _currentPos; }
            set
                {					
                    if (_currentPos != value)
                        {
						SetProperty(ref _currentPos, value, "CurrentPos");                    
                }
            }
        }
        [Column(Storage = "_ecLevel", Mandatory = true)]
        public string EcLevel
            {
            get { return _ecLevel; }
            set
                {					
                    if (_ecLevel != value)
                        {
						SetProperty(ref _ecLevel, value, "EcLevel");                    
                }
            }
        }
        [Column(Storage = "_handlingUnitId")]
        public long HandlingUnitId
            {
            get { return _handlingUnitId; }
            set
                {					
                    if (_handlingUnitId != value)
                        {
						SetProperty(ref _handlingUnitId, value, "HandlingUnitId");                    
                }
            }
        }
        /// <summary>
        /// Here LbNo is a column with its own field, unlike PartSerialCatalogRow, where LbNo only
        /// forwards to LotBatchNo.
        /// </summary>
        [Column(Storage = "_lbNo", Mandatory = true)]
        public string LbNo
            {
            get { return _lbNo; }
            set
                {					
                    if (_lbNo != value)
                        {
						SetProperty(ref _lbNo, value, "LbNo");                    
                }
            }
        }
        [Column(Storage = "_locaName")]
        public string LocaName
            {
            get { return _locaName; }
            set
                {					
                    if (_locaName != value)
                        {
						SetProperty(ref _locaName, value, "LocaName");                    
                }
            }
        }
        [Column(Storage = "_locaNo", Mandatory = true)]
        public string LocaNo
            {
            get { return _locaNo; }
            set
                {					
                    if (_locaNo != value)
                        {
						SetProperty(ref _locaNo, value, "LocaNo");                    
                }
            }
        }
        [Column(Storage = "_owner")]
        public string Owner
            {
            get { return _owner; }
            set
                {					
                    if (_owner != value)
                        {
						SetProperty(ref _owner, value, "Owner");                    
                }
            }
        }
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
        /// <summary>
        /// Lifted comparison on the nullable enum treats null and every member as different, so
        /// switching between null and any value always reaches SetProperty.
        /// </summary>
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
        [Column(Storage = "_projectId")]
        public string ProjectId
            {
            get { return _projectId; }
            set
                {					
                    if (_projectId != value)
                        {
						SetProperty(ref _projectId, value, "ProjectId");                    
                }
            }
        }
        /// <summary>
        /// With double?, NaN != NaN is true, so assigning NaN again calls SetProperty every time.
        /// Reassigning an equal finite value such as 3.0 does not.
        /// </summary>
        [Column(Storage = "_qtyOnhand")]
        public double? QtyOnhand
            {
            get { return _qtyOnhand; }
            set
                {					
                    if (_qtyOnhand != value)
                        {
						SetProperty(ref _qtyOnhand, value, "QtyOnhand");                    
                }
            }
        }
        [Column(Storage = "_qtyReserved")]
        public double? QtyReserved
            {
            get { return _qtyReserved; }
            set
                {					
                    if (_qtyReserved != value)
                        {
						SetProperty(ref _qtyReserved, value, "QtyReserved");                    
                }
            }
        }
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
        [Column(Storage = "_wdrNo", Mandatory = true)]
        public string WdrNo
            {
            get { return _wdrNo; }
            set
                {					
                    if (_wdrNo != value)
                        {
						SetProperty(ref _wdrNo, value, "WdrNo");                    
                }
            }
        }        
	#endregion
    }
}
