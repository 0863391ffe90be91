/*
 * Describes one workflow-configuration filter row as a table-mapped entity built on RowBase. Each
 * column has a private backing field named in its Column attribute's Storage string. Its property
 * setter compares the incoming value with that field and calls the inherited SetProperty only on a
 * difference, passing the property's own name. The unique index on ConfigurationSeq alone allows
 * one filter row per configuration sequence, while org-site rows keyed on the same sequence may be
 * many. No setter reads or changes another column, so properties can be assigned in any order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using WelriVio.Data;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// Table marks the class for table mapping, and the index declares
	/// ix_mobile_workflow_cfg_filter unique over ConfigurationSeq only, so two filter rows with the
	/// same ConfigurationSeq collide on it.
	/// </summary>
	[Table]
	[Index(Name = "ix_mobile_workflow_cfg_filter", Columns = "ConfigurationSeq", Unique = true)]
	public class MobileWorkflowCfgFilterRow : RowBase
	{
        /// <summary>
        /// The Storage strings below refer to these fields by name and are not compiler-checked, so
        /// renaming a field means changing its Storage literal as well. On a new row, every string
        /// and Nullable field here starts null.
        /// </summary>
        private Nullable<FndBoolean> _activeRevisionOnly;
        private Nullable<MaintConnectionType> _actualConnectionType;
        private string _actualObjectId;
        private string _actualObjectSite;
        private Nullable<FndBoolean> _allowNullContractId;
        private Nullable<FndBoolean> _allowNullCustomerNo;
        private Nullable<FndBoolean> _allowNullPriorityId;
        private Nullable<FndBoolean> _allowNullWorkTypeId;
        private long _configurationSeq;
        private string _contractId;
        private string _customerNo;
        private string _description;
        private string _itemClassId;
        private Nullable<long> _lineNo;
        private Nullable<FndBoolean> _partialMchCode;
        private Nullable<long> _pmNo;
        private string _pmRevision;
        private string _priorityId;
        private Nullable<MaintConnectionType> _reportedConnectionType;
        private string _reportedObjectId;
        private string _reportedObjectSite;
        private Nullable<long> _revisionNo;
        private Nullable<JtConnectedObject> _sourceConnectionLuName;
        private Nullable<long> _weight;
        private string _workTypeId;

        /// <summary>
        /// Does nothing, so every field keeps its language default: null, or 0 for the one
        /// non-nullable long, and the setters' equality guards compare against those defaults.
        /// </summary>
        public MobileWorkflowCfgFilterRow()
        {
        }

        [Column(Storage = "_activeRevisionOnly")]
        public Nullable<FndBoolean> ActiveRevisionOnly
        {
            get { return _activeRevisionOnly; }
            set
            {
                // Nullable != is the lifted operator: null against null counts as equal and skips
                // SetProperty, while null against a value counts as a change, so clearing a set
                // flag back to null still goes through SetProperty.
                if (_activeRevisionOnly != value)
                {
                    // The third argument must be the property's exact name; it is a plain literal
                    // the compiler does not tie to the property, so renaming the property needs
                    // this string changed too.
                    SetProperty(ref _activeRevisionOnly, value, "ActiveRevisionOnly");
                }
            }
        }

        [Column(Storage = "_actualConnectionType")]
        public Nullable<MaintConnectionType> ActualConnectionType
        {
            get { return _actualConnectionType; }
            set
            {
                if (_actualConnectionType != value)
                {
                    SetProperty(ref _actualConnectionType, value, "ActualConnectionType");
                }
            }
        }

        [Column(Storage = "_actualObjectId")]
        public string ActualObjectId
        {
            get { return _actualObjectId; }
            set
            {
                // String != is ordinal value equality, not reference equality. An equal string
                // built elsewhere skips SetProperty, but "A1" assigned over "a1" is a change.
                if (_actualObjectId != value)
                {
                    SetProperty(ref _actualObjectId, value, "ActualObjectId");
                }
            }
        }

        [Column(Storage = "_actualObjectSite")]
        public string ActualObjectSite
        {
            get { return _actualObjectSite; }
            set
            {
                if (_actualObjectSite != value)
                {
                    SetProperty(ref _actualObjectSite, value, "ActualObjectSite");
                }
            }
        }

        [Column(Storage = "_allowNullContractId")]
        public Nullable<FndBoolean> AllowNullContractId
        {
            get { return _allowNullContractId; }
            set
            {
                // The four AllowNull columns are independent of ContractId, CustomerNo, PriorityId
                // and WorkTypeId. No setter in this class reads a flag when the matching value is
                // assigned.
                if (_allowNullContractId != value)
                {
                    SetProperty(ref _allowNullContractId, value, "AllowNullContractId");
                }
            }
        }

        [Column(Storage = "_allowNullCustomerNo")]
        public Nullable<FndBoolean> AllowNullCustomerNo
        {
            get { return _allowNullCustomerNo; }
            set
            {
                if (_allowNullCustomerNo != value)
                {
                    SetProperty(ref _allowNullCustomerNo, value, "AllowNullCustomerNo");
                }
            }
        }

        [Column(Storage = "_allowNullPriorityId")]
        public Nullable<FndBoolean> AllowNullPriorityId
        {
            get { return _allowNullPriorityId; }
            set
            {
                if (_allowNullPriorityId != value)
                {
                    SetProperty(ref _allowNullPriorityId, value, "AllowNullPriorityId");
                }
            }
        }

        [Column(Storage = "_allowNullWorkTypeId")]
        public Nullable<FndBoolean> AllowNullWorkTypeId
        {
            get { return _allowNullWorkTypeId; }
            set
            {
                if (_allowNullWorkTypeId != value)
                {
                    SetProperty(ref _allowNullWorkTypeId, value, "AllowNullWorkTypeId");
                }
            }
        }

        [Column(Storage = "_configurationSeq")]
        public long ConfigurationSeq
        {
            get { return _configurationSeq; }
            set
            {
                // The field starts at 0, so setting ConfigurationSeq = 0 on a new row skips
                // SetProperty entirely, while a value such as 42 reaches it.
                if (_configurationSeq != value)
                {
                    SetProperty(ref _configurationSeq, value, "ConfigurationSeq");
                }
            }
        }

        [Column(Storage = "_contractId")]
        public string ContractId
        {
            get { return _contractId; }
            set
            {
                if (_contractId != value)
                {
                    SetProperty(ref _contractId, value, "ContractId");
                }
            }
        }

        [Column(Storage = "_customerNo")]
        public string CustomerNo
        {
            get { return _customerNo; }
            set
            {
                if (_customerNo != value)
                {
                    SetProperty(ref _customerNo, value, "CustomerNo");
                }
            }
        }

        [Column(Storage = "_description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetProperty(ref _description, value, "Description");
                }
            }
        }

        [Column(Storage = "_itemClassId")]
        public string ItemClassId
        {
            get { return _itemClassId; }
            set
            {
                if (_itemClassId != value)
                {
                    SetProperty(ref _itemClassId, value, "ItemClassId");
                }
            }
        }

        [Column(Storage = "_lineNo")]
        public Nullable<long> LineNo
        {
            get { return _lineNo; }
            set
            {
                // Nullable, so null and 0 are distinct: 0 over null calls SetProperty, null over
                // null does not. This differs from the non-nullable LineNo on transport task
                // lines.
                if (_lineNo != value)
                {
                    SetProperty(ref _lineNo, value, "LineNo");
                }
            }
        }

        [Column(Storage = "_partialMchCode")]
        public Nullable<FndBoolean> PartialMchCode
        {
            get { return _partialMchCode; }
            set
            {
                if (_partialMchCode != value)
                {
                    SetProperty(ref _partialMchCode, value, "PartialMchCode");
                }
            }
        }

        [Column(Storage = "_pmNo")]
        public Nullable<long> PmNo
        {
            get { return _pmNo; }
            set
            {
                if (_pmNo != value)
                {
                    SetProperty(ref _pmNo, value, "PmNo");
                }
            }
        }

        [Column(Storage = "_pmRevision")]
        public string PmRevision
        {
            get { return _pmRevision; }
            set
            {
                if (_pmRevision != value)
                {
                    SetProperty(ref _pmRevision, value, "PmRevision");
                }
            }
        }

        [Column(Storage = "_priorityId")]
        public string PriorityId
        {
            get { return _priorityId; }
            set
            {
                if (_priorityId != value)
                {
                    SetProperty(ref _priorityId, value, "PriorityId");
                }
            }
        }

        [Column(Storage = "_reportedConnectionType")]
        public Nullable<MaintConnectionType> ReportedConnectionType
        {
            get { return _reportedConnectionType; }
            set
            {
                if (_reportedConnectionType != value)
                {
                    // The reported and actual connection type, object id and site are separate
                    // parallel columns; no setter copies one set into the other.
                    SetProperty(ref _reportedConnectionType, value, "ReportedConnectionType");
                }
            }
        }

        [Column(Storage = "_reportedObjectId")]
        public string ReportedObjectId
        {
            get { return _reportedObjectId; }
            set
            {
                if (_reportedObjectId != value)
                {
                    SetProperty(ref _reportedObjectId, value, "ReportedObjectId");
                }
            }
        }

        [Column(Storage = "_reportedObjectSite")]
        public string ReportedObjectSite
        {
            get { return _reportedObjectSite; }
            set
            {
                if (_reportedObjectSite != value)
                {
                    SetProperty(ref _reportedObjectSite, value, "ReportedObjectSite");
                }
            }
        }

        [Column(Storage = "_revisionNo")]
        public Nullable<long> RevisionNo
        {
            get { return _revisionNo; }
            set
            {
                if (_revisionNo != value)
                {
                    SetProperty(ref _revisionNo, value, "RevisionNo");
                }
            }
        }

        [Column(Storage = "_sourceConnectionLuName")]
        public Nullable<JtConnectedObject> SourceConnectionLuName
        {
            get { return _sourceConnectionLuName; }
            set
            {
                // Typed as Nullable<JtConnectedObject>, not string, so it is compared with that
                // type's lifted != rather than string equality.
                if (_sourceConnectionLuName != value)
                {
                    SetProperty(ref _sourceConnectionLuName, value, "SourceConnectionLuName");
                }
            }
        }

        [Column(Storage = "_weight")]
        public Nullable<long> Weight
        {
            get { return _weight; }
            set
            {
                // A null weight and a weight of 0 are different values here, so moving from null
                // to 0, or from 0 to null, calls SetProperty.
                if (_weight != value)
                {
                    SetProperty(ref _weight, value, "Weight");
                }
            }
        }

        [Column(Storage = "_workTypeId")]
        public string WorkTypeId
        {
            get { return _workTypeId; }
            set
            {
                // Assigning the same value three times in a row calls SetProperty at most once, on
                // the first assignment and only if it differed from the field.
                if (_workTypeId != value)
                {
                    SetProperty(ref _workTypeId, value, "WorkTypeId");
                }
            }
        }
	}
}
