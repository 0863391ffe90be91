/*
 * Holds an inventory part record as a table row identified by Contract plus PartNo, both flagged
 * Mandatory and covered by a unique index. Tracking and usage settings are stored as nullable
 * doubles, and descriptions and codes as optional strings. Every property keeps its value in a
 * private field. When a new value differs, the setter passes it to the inherited SetProperty with
 * the property's name.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// A PartNo can repeat across Contract values but may appear only once within one Contract.
    /// </summary>
    [Table]
    [Index(Name="ix_inventory_part", Columns="Contract, PartNo", Unique=true)]
    public class InventoryPartRow : RowBase
    {
        public InventoryPartRow()
        {
        }

        string _catalogMeas;
        [Column(Storage="_catalogMeas")]
        public string CatalogMeas
        {
            set { if (_catalogMeas != value) SetProperty(ref this._catalogMeas, value, "CatalogMeas"); }
            get { return this._catalogMeas; }
        }

        string _catalogNo;
        [Column(Storage="_catalogNo")]
        public string CatalogNo
        {
            set { if (_catalogNo != value) SetProperty(ref this._catalogNo, value, "CatalogNo"); }
            get { return this._catalogNo; }
        }

        /// <summary>
        /// Company is optional and not part of the key. The same Contract and PartNo therefore
        /// cannot be stored twice under different Company values.
        /// </summary>
        string _company;
        [Column(Storage="_company")]
        public string Company
        {
            set { if (_company != value) SetProperty(ref this._company, value, "Company"); }
            get { return this._company; }
        }

        /// <summary>
        /// ConditionCodeUsage and ConfigurableUsage are nullable doubles rather than bools or
        /// enums. This class applies no mapping to them, so callers see whatever number was stored,
        /// or null.
        /// </summary>
        Nullable<double> _conditionCodeUsage;
        [Column(Storage="_conditionCodeUsage")]
        public Nullable<double> ConditionCodeUsage
        {
            set { if (_conditionCodeUsage != value) SetProperty(ref this._conditionCodeUsage, value, "ConditionCodeUsage"); }
            get { return this._conditionCodeUsage; }
        }

        Nullable<double> _configurableUsage;
        [Column(Storage="_configurableUsage")]
        public Nullable<double> ConfigurableUsage
        {
            set { if (_configurableUsage != value) SetProperty(ref this._configurableUsage, value, "ConfigurableUsage"); }
            get { return this._configurableUsage; }
        }

        string _contract;
        [Column(Storage="_contract", Mandatory=true)]
        public string Contract
        {
            set { if (_contract != value) SetProperty(ref this._contract, value, "Contract"); }
            get { return this._contract; }
        }

        /// <summary>
        /// The tracking fields follow the same pattern: null and 0 are distinct values. Moving from
        /// null to 0 counts as a change and calls SetProperty.
        /// </summary>
        Nullable<double> _engSerialTracking;
        [Column(Storage="_engSerialTracking")]
        public Nullable<double> EngSerialTracking
        {
            set { if (_engSerialTracking != value) SetProperty(ref this._engSerialTracking, value, "EngSerialTracking"); }
            get { return this._engSerialTracking; }
        }

        /// <summary>
        /// ItemClassId is a plain optional string here. The row holds no reference object for it
        /// and does not check that it matches any item class.
        /// </summary>
        string _itemClassId;
        [Column(Storage="_itemClassId")]
        public string ItemClassId
        {
            set { if (_itemClassId != value) SetProperty(ref this._itemClassId, value, "ItemClassId"); }
            get { return this._itemClassId; }
        }

        Nullable<double> _lotBatchTracking;
        [Column(Storage="_lotBatchTracking")]
        public Nullable<double> LotBatchTracking
        {
            set { if (_lotBatchTracking != value) SetProperty(ref this._lotBatchTracking, value, "LotBatchTracking"); }
            get { return this._lotBatchTracking; }
        }

        string _partDesc;
        [Column(Storage="_partDesc")]
        public string PartDesc
        {
            set { if (_partDesc != value) SetProperty(ref this._partDesc, value, "PartDesc"); }
            get { return this._partDesc; }
        }

        /// <summary>
        /// PartNo starts null on a new row. Because it is Mandatory and in the key, it is expected
        /// to be set alongside Contract.
        /// </summary>
        string _partNo;
        [Column(Storage="_partNo", Mandatory=true)]
        public string PartNo
        {
            set { if (_partNo != value) SetProperty(ref this._partNo, value, "PartNo"); }
            get { return this._partNo; }
        }

        string _projectNo;
        [Column(Storage="_projectNo")]
        public string ProjectNo
        {
            set { if (_projectNo != value) SetProperty(ref this._projectNo, value, "ProjectNo"); }
            get { return this._projectNo; }
        }

        /// <summary>
        /// RecIssSerialTracking and SerialTracking are separate columns, and their setters keep
        /// them independent.
        /// </summary>
        Nullable<double> _recIssSerialTracking;
        [Column(Storage="_recIssSerialTracking")]
        public Nullable<double> RecIssSerialTracking
        {
            set { if (_recIssSerialTracking != value) SetProperty(ref this._recIssSerialTracking, value, "RecIssSerialTracking"); }
            get { return this._recIssSerialTracking; }
        }

        Nullable<double> _serialTracking;
        [Column(Storage="_serialTracking")]
        public Nullable<double> SerialTracking
        {
            set { if (_serialTracking != value) SetProperty(ref this._serialTracking, value, "SerialTracking"); }
            get { return this._serialTracking; }
        }

        /// <summary>
        /// UnitMeasure is compared as text, so a change in letter case counts as a new value.
        /// </summary>
        string _unitMeasure;
        [Column(Storage="_unitMeasure")]
        public string UnitMeasure
        {
            set { if (_unitMeasure != value) SetProperty(ref this._unitMeasure, value, "UnitMeasure"); }
            get { return this._unitMeasure; }
        }
    }
}
