/*
 * Maps one parameter row tied to equipment, with a unique index on ParameterCode plus TestPntSeq.
 * TestPntSeq is a plain Int64 that starts at 0; every other column is a string or a nullable value
 * that starts null. As in the other row classes, each setter compares against its field and calls
 * the inherited SetProperty only on a difference.
 */
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// The index pairs a Mandatory string with a non-nullable number, so (X, 5) and (Y, 5) coexist
    /// while a second (X, 5) does not.
    /// </summary>
    [Table]
    [Index(Name = "ix_equipment_object_param", Columns = "ParameterCode, TestPntSeq", Unique = true)]
    public class EquipmentObjectParamRow : RowBase
    {
        /// <summary>
        /// A nullable FndBoolean enum rather than bool, so it holds null or any member that enum
        /// defines.
        /// </summary>
        private global::Weltador.Mobile.MWorkOrder.Data.FndBoolean? _blockedForUse;
        private System.DateTime? _calStartDate;
        private System.String _contract;
        /// <summary>
        /// LastValue and MeterFlipValue are independent Double? columns; nothing here relates one
        /// to the other or limits their range.
        /// </summary>
        private System.Double? _lastValue;
        private System.String _luName;
        private System.String _mchCode;
        private System.Double? _meterFlipValue;
        private System.String _parameterCode;
        private System.String _parameterDescription;
        private global::Weltador.Mobile.MWorkOrder.Data.PmCriteria? _pmCriteria;
        private System.DateTime? _regDate;
        /// <summary>
        /// ResourceSeq is nullable while TestPntSeq is not, and only TestPntSeq belongs to the
        /// unique index.
        /// </summary>
        private System.Int64? _resourceSeq;
        private System.Int64 _testPntSeq;
        private System.String _testPointId;
        private System.String _unitCode;

        public EquipmentObjectParamRow()
            : base()
        {
        }
        
        [Column(Storage="_blockedForUse")]
        public global::Weltador.Mobile.MWorkOrder.Data.FndBoolean? BlockedForUse
        {
            get { return _blockedForUse; }
            set { if (_blockedForUse != value) SetProperty(ref _blockedForUse, value);}
        }
        
        [Column(Storage="_calStartDate")]
        public System.DateTime? CalStartDate
        {
            get { return _calStartDate; }
            // As with every DateTime? column, equality compares ticks only, so changing just the
            // Kind does not reach SetProperty.
            set { if (_calStartDate != value) SetProperty(ref _calStartDate, value);}
        }
        
        [Column(Storage="_contract")]
        public System.String Contract
        {
            get { return _contract; }
            set { if (_contract != value) SetProperty(ref _contract, value);}
        }
        
        [Column(Storage="_lastValue")]
        public System.Double? LastValue
        {
            get { return _lastValue; }
            set { if (_lastValue != value) SetProperty(ref _lastValue, value);}
        }
        
        [Column(Storage="_luName")]
        public System.String LuName
        {
            get { return _luName; }
            set { if (_luName != value) SetProperty(ref _luName, value);}
        }
        
        [Column(Storage="_mchCode")]
        public System.String MchCode
        {
            get { return _mchCode; }
            set { if (_mchCode != value) SetProperty(ref _mchCode, value);}
        }
        
        [Column(Storage="_meterFlipValue")]
        public System.Double? MeterFlipValue
        {
            get { return _meterFlipValue; }
            set { if (_meterFlipValue != value) SetProperty(ref _meterFlipValue, value);}
        }
        
        /// <summary>
        /// Mandatory and the first unique-index column; a fresh row leaves it null.
        /// </summary>
        [Column(Storage="_parameterCode", Mandatory=true)]
        public System.String ParameterCode
        {
            get { return _parameterCode; }
            set { if (_parameterCode != value) SetProperty(ref _parameterCode, value);}
        }
        
        [Column(Storage="_parameterDescription")]
        public System.String ParameterDescription
        {
            get { return _parameterDescription; }
            set { if (_parameterDescription != value) SetProperty(ref _parameterDescription, value);}
        }
        
        [Column(Storage="_pmCriteria")]
        public global::Weltador.Mobile.MWorkOrder.Data.PmCriteria? PmCriteria
        {
            get { return _pmCriteria; }
            // Null differs from every PmCriteria member, so moving from null to any member calls
            // SetProperty.
            set { if (_pmCriteria != value) SetProperty(ref _pmCriteria, value);}
        }
        
        [Column(Storage="_regDate")]
        public System.DateTime? RegDate
        {
            get { return _regDate; }
            set { if (_regDate != value) SetProperty(ref _regDate, value);}
        }
        
        [Column(Storage="_resourceSeq")]
        public System.Int64? ResourceSeq
        {
            get { return _resourceSeq; }
            set { if (_resourceSeq != value) SetProperty(ref _resourceSeq, value);}
        }
        
        /// <summary>
        /// Not marked Mandatory but never null: an unset TestPntSeq is 0 and still counts in the
        /// unique index.
        /// </summary>
        [Column(Storage="_testPntSeq")]
        public System.Int64 TestPntSeq
        {
            get { return _testPntSeq; }
            set { if (_testPntSeq != value) SetProperty(ref _testPntSeq, value);}
        }
        
        [Column(Storage="_testPointId")]
        public System.String TestPointId
        {
            get { return _testPointId; }
            set { if (_testPointId != value) SetProperty(ref _testPointId, value);}
        }
        
        [Column(Storage="_unitCode")]
        public System.String UnitCode
        {
            get { return _unitCode; }
            set { if (_unitCode != value) SetProperty(ref _unitCode, value);}
        }
    }
}
