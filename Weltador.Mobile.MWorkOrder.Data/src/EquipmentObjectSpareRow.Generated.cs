/*
 * Maps one spare record for equipment, indexed uniquely on Contract plus MchSpareSeq. Contract is
 * the only Mandatory column, and MchSpareSeq is a non-nullable Double that starts at 0. Every
 * other column is a string or a nullable value that starts null, and each setter calls SetProperty
 * only when its value changes.
 */
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// MchCode is not in the index, so two rows with different MchCode values still collide when
    /// they share Contract and MchSpareSeq.
    /// </summary>
    [Table]
    [Index(Name = "ix_equipment_object_spare", Columns = "Contract, MchSpareSeq", Unique = true)]
    public class EquipmentObjectSpareRow : RowBase
    {
        /// <summary>
        /// AllowWoMatSite, HasSpareStructure and InventoryFlag are typed as strings rather than
        /// bool or enum, so the row accepts any text for them and compares it case-sensitively.
        /// </summary>
        private System.String _allowWoMatSite;
        private System.String _conditionCode;
        private System.String _conditionCodeDesc;
        private System.String _contract;
        private System.String _dimQuality;
        private System.String _drawingNo;
        private System.String _drawingPos;
        private System.String _hasSpareStructure;
        private System.String _inventoryFlag;
        private System.String _mchCode;
        private System.String _mchPart;
        /// <summary>
        /// Sequence held as a non-nullable Double; a new row holds 0.0, which counts in the unique
        /// index.
        /// </summary>
        private System.Double _mchSpareSeq;
        private System.String _note;
        private System.String _owner;
        private System.String _ownerName;
        private System.String _partDescription;
        private global::Weltador.Mobile.MWorkOrder.Data.PartOwnership? _partOwnership;
        private System.Double? _qty;
        /// <summary>
        /// SpareContract is a column separate from Contract; only Contract is Mandatory and
        /// indexed.
        /// </summary>
        private System.String _spareContract;
        private System.String _spareId;
        private System.String _typeDesignation;

        public EquipmentObjectSpareRow()
            : base()
        {
        }
        
        [Column(Storage="_allowWoMatSite")]
        public System.String AllowWoMatSite
        {
            get { return _allowWoMatSite; }
            set { if (_allowWoMatSite != value) SetProperty(ref _allowWoMatSite, value);}
        }
        
        [Column(Storage="_conditionCode")]
        public System.String ConditionCode
        {
            get { return _conditionCode; }
            set { if (_conditionCode != value) SetProperty(ref _conditionCode, value);}
        }
        
        [Column(Storage="_conditionCodeDesc")]
        public System.String ConditionCodeDesc
        {
            get { return _conditionCodeDesc; }
            set { if (_conditionCodeDesc != value) SetProperty(ref _conditionCodeDesc, value);}
        }
        
        /// <summary>
        /// The only Mandatory column and the first index column; null on a fresh row.
        /// </summary>
        [Column(Storage="_contract", Mandatory=true)]
        public System.String Contract
        {
            get { return _contract; }
            set { if (_contract != value) SetProperty(ref _contract, value);}
        }
        
        [Column(Storage="_dimQuality")]
        public System.String DimQuality
        {
            get { return _dimQuality; }
            set { if (_dimQuality != value) SetProperty(ref _dimQuality, value);}
        }
        
        [Column(Storage="_drawingNo")]
        public System.String DrawingNo
        {
            get { return _drawingNo; }
            set { if (_drawingNo != value) SetProperty(ref _drawingNo, value);}
        }
        
        [Column(Storage="_drawingPos")]
        public System.String DrawingPos
        {
            get { return _drawingPos; }
            set { if (_drawingPos != value) SetProperty(ref _drawingPos, value);}
        }
        
        [Column(Storage="_hasSpareStructure")]
        public System.String HasSpareStructure
        {
            get { return _hasSpareStructure; }
            set { if (_hasSpareStructure != value) SetProperty(ref _hasSpareStructure, value);}
        }
        
        [Column(Storage="_inventoryFlag")]
        public System.String InventoryFlag
        {
            get { return _inventoryFlag; }
            set { if (_inventoryFlag != value) SetProperty(ref _inventoryFlag, value);}
        }
        
        [Column(Storage="_mchCode")]
        public System.String MchCode
        {
            get { return _mchCode; }
            set { if (_mchCode != value) SetProperty(ref _mchCode, value);}
        }
        
        [Column(Storage="_mchPart")]
        public System.String MchPart
        {
            get { return _mchPart; }
            set { if (_mchPart != value) SetProperty(ref _mchPart, value);}
        }
        
        [Column(Storage="_mchSpareSeq")]
        public System.Double MchSpareSeq
        {
            get { return _mchSpareSeq; }
            // Double comparison treats 2 and 2.0 as equal, so reassigning either skips
            // SetProperty.
            set { if (_mchSpareSeq != value) SetProperty(ref _mchSpareSeq, value);}
        }
        
        [Column(Storage="_note")]
        public System.String Note
        {
            get { return _note; }
            set { if (_note != value) SetProperty(ref _note, value);}
        }
        
        [Column(Storage="_owner")]
        public System.String Owner
        {
            get { return _owner; }
            set { if (_owner != value) SetProperty(ref _owner, value);}
        }
        
        [Column(Storage="_ownerName")]
        public System.String OwnerName
        {
            get { return _ownerName; }
            set { if (_ownerName != value) SetProperty(ref _ownerName, value);}
        }
        
        [Column(Storage="_partDescription")]
        public System.String PartDescription
        {
            get { return _partDescription; }
            set { if (_partDescription != value) SetProperty(ref _partDescription, value);}
        }
        
        [Column(Storage="_partOwnership")]
        public global::Weltador.Mobile.MWorkOrder.Data.PartOwnership? PartOwnership
        {
            get { return _partOwnership; }
            // Nullable enum: null is distinct from every PartOwnership member.
            set { if (_partOwnership != value) SetProperty(ref _partOwnership, value);}
        }
        
        [Column(Storage="_qty")]
        public System.Double? Qty
        {
            get { return _qty; }
            // Double?, so fractional amounts such as 0.5 fit, and null stays distinct from 0.
            set { if (_qty != value) SetProperty(ref _qty, value);}
        }
        
        [Column(Storage="_spareContract")]
        public System.String SpareContract
        {
            get { return _spareContract; }
            set { if (_spareContract != value) SetProperty(ref _spareContract, value);}
        }
        
        [Column(Storage="_spareId")]
        public System.String SpareId
        {
            get { return _spareId; }
            set { if (_spareId != value) SetProperty(ref _spareId, value);}
        }
        
        [Column(Storage="_typeDesignation")]
        public System.String TypeDesignation
        {
            get { return _typeDesignation; }
            // Same guarded setter as the other string columns: assigning the current
            // TypeDesignation again does not reach SetProperty.
            set { if (_typeDesignation != value) SetProperty(ref _typeDesignation, value);}
        }
    }
}
