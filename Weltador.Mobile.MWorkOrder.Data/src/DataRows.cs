/*
 * Declares five row classes that map table rows through attributes: a Table marker on each class,
 * a unique composite or single-column Index, and a Column attribute per property that names its
 * backing field through Storage. Each class derives from RowBase and exposes only fields and
 * properties, with no other logic. Every property setter follows the same pattern. It compares the
 * incoming value with the stored field and calls the inherited SetProperty, passing the field by
 * reference, only when the two differ. Reading a property returns the field directly. Assigning
 * the value a property already holds never reaches SetProperty.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Concrete row class for the ItemClassFunctionTable with corresponding database column properties and property value change events.
    ///</summary>
	[Table]
    [Index(Name = "ix_item_class_function", Columns = "FunctionId, ItemClassId", Unique = true)]
    public class ItemClassFunctionRow : RowBase
    {
        /// <summary>
        /// The empty public constructor leaves every field at its default. String and nullable
        /// fields start as null, and the few non-nullable long fields start at 0, until the caller
        /// or the data layer assigns them.
        /// </summary>
        public ItemClassFunctionRow() { }
        
        /// <summary>
        /// The Storage value on the Column attribute is the exact name of this field, given as a
        /// string. Renaming either the field or the string means renaming the other to match.
        /// </summary>
        private string _functionDesc;
		[Column(Storage = "_functionDesc")]	
		public string FunctionDesc
        {
            get { return _functionDesc; }
            set 
            {
                // For strings, != compares contents ordinally and case-sensitively, not
                // references. Assigning "PUMP" over an equal "PUMP" skips SetProperty, while
                // "pump" over "PUMP" calls it. Null and null compare equal, so clearing an
                // already-null value does nothing.
                if(_functionDesc != value)
                {
                    SetProperty(ref _functionDesc, value);
                }
            }
        }

        private string _functionId;
		/// <summary>
		/// Mandatory = true is set only on FunctionId and ItemClassId in this class. These are the
		/// two columns of the unique ix_item_class_function index.
		/// </summary>
		[Column(Mandatory = true, Storage = "_functionId")]	
		public string FunctionId
        {
            get { return _functionId; }
            set 
            {
                if(_functionId != value)
                {
                    SetProperty(ref _functionId, value);
                }
            }
        }

        private string _itemClassId;
		/// <summary>
		/// Together with FunctionId, this value forms the unique key. For example, ("F1", "C1") and
		/// ("F1", "C2") may both exist, but a second ("F1", "C1") row conflicts with the index.
		/// </summary>
		[Column(Mandatory = true, Storage = "_itemClassId")]	
		public string ItemClassId
        {
            get { return _itemClassId; }
            set 
            {
                if(_itemClassId != value)
                {
                    SetProperty(ref _itemClassId, value);
                }
            }
        }

        private string _note;
		[Column(Storage = "_note")]	
		public string Note
        {
            get { return _note; }
            set 
            {
                if(_note != value)
                {
                    SetProperty(ref _note, value);
                }
            }
        }

        /// <summary>
        /// Unlike ItemClassId, this column carries no Mandatory flag. It can stay null and is not
        /// part of the index.
        /// </summary>
        private string _parentItemClassId;
		[Column(Storage = "_parentItemClassId")]	
		public string ParentItemClassId
        {
            get { return _parentItemClassId; }
            set 
            {
                if(_parentItemClassId != value)
                {
                    SetProperty(ref _parentItemClassId, value);
                }
            }
        }

        /// <summary>
        /// The column is declared as a plain string rather than FndBoolean?. Any text can be stored
        /// here, and comparisons are textual.
        /// </summary>
        private string _propagated;
		[Column(Storage = "_propagated")]	
		public string Propagated
        {
            get { return _propagated; }
            set 
            {
                if(_propagated != value)
                {
                    SetProperty(ref _propagated, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Concrete row class for the JtCostCategoryTable with corresponding database column properties and property value change events.
    ///</summary>
	[Table]
    [Index(Name = "ix_jt_cost_category", Columns = "CostCategoryId, Site", Unique = true)]
    public class JtCostCategoryRow : RowBase
    {
        /// <summary>
        /// The constructor has an empty body like the other row classes. Both key columns,
        /// CostCategoryId and Site, start as null and must be assigned before the row satisfies its
        /// Mandatory flags.
        /// </summary>
        public JtCostCategoryRow() { }
        
        private string _costCategoryId;
		/// <summary>
		/// This is the first column of the unique ix_jt_cost_category index, paired with Site. The
		/// same category id may repeat across different sites but not within one site.
		/// </summary>
		[Column(Mandatory = true, Storage = "_costCategoryId")]	
		public string CostCategoryId
        {
            get { return _costCategoryId; }
            set 
            {
                if(_costCategoryId != value)
                {
                    SetProperty(ref _costCategoryId, value);
                }
            }
        }

        private string _description;
		[Column(Storage = "_description")]	
		public string Description
        {
            get { return _description; }
            set 
            {
                if(_description != value)
                {
                    SetProperty(ref _description, value);
                }
            }
        }

        private long? _lovOrderExpense;
		[Column(Storage = "_lovOrderExpense")]	
		public long? LovOrderExpense
        {
            get { return _lovOrderExpense; }
            set 
            {
                // For long?, != is the lifted comparison. Null versus null is equal, null versus 5
                // is unequal, and 5 versus 5 is equal. So switching between null and a number
                // always calls SetProperty, and reassigning the same number does not.
                if(_lovOrderExpense != value)
                {
                    SetProperty(ref _lovOrderExpense, value);
                }
            }
        }

        private long? _lovOrderExternal;
		[Column(Storage = "_lovOrderExternal")]	
		public long? LovOrderExternal
        {
            get { return _lovOrderExternal; }
            set 
            {
                if(_lovOrderExternal != value)
                {
                    SetProperty(ref _lovOrderExternal, value);
                }
            }
        }

        private string _salesPartNo;
		[Column(Storage = "_salesPartNo")]	
		public string SalesPartNo
        {
            get { return _salesPartNo; }
            set 
            {
                if(_salesPartNo != value)
                {
                    SetProperty(ref _salesPartNo, value);
                }
            }
        }

        private string _site;
		/// <summary>
		/// Site is Mandatory and is the second column of the unique index. A row with ("LAB", "S1")
		/// and another with ("LAB", "S2") can coexist.
		/// </summary>
		[Column(Mandatory = true, Storage = "_site")]	
		public string Site
        {
            get { return _site; }
            set 
            {
                if(_site != value)
                {
                    SetProperty(ref _site, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Concrete row class for the JtIncompletionCauseTable with corresponding database column properties and property value change events.
    ///</summary>
	[Table]
    [Index(Name = "ix_jt_incompletion_cause", Columns = "IncompletionCause", Unique = true)]
    public class JtIncompletionCauseRow : RowBase
    {
        /// <summary>
        /// The unique index uses one column, IncompletionCause. Each cause value may appear at most
        /// once in the table.
        /// </summary>
        public JtIncompletionCauseRow() { }
        
        private string _description;
		[Column(Storage = "_description")]	
		public string Description
        {
            get { return _description; }
            set 
            {
                if(_description != value)
                {
                    SetProperty(ref _description, value);
                }
            }
        }

        private string _incompletionCause;
		/// <summary>
		/// This is the only Mandatory column and the sole index key in this class. Description may
		/// remain null.
		/// </summary>
		[Column(Mandatory = true, Storage = "_incompletionCause")]	
		public string IncompletionCause
        {
            get { return _incompletionCause; }
            set 
            {
                if(_incompletionCause != value)
                {
                    SetProperty(ref _incompletionCause, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Concrete row class for the JtTaskCostLineTable with corresponding database column properties and property value change events.
    ///</summary>
	[Table]
    [Index(Name = "ix_jt_task_cost_line", Columns = "TaskCostLineSeq", Unique = true)]
    public class JtTaskCostLineRow : RowBase
    {
        /// <summary>
        /// Only TaskCostLineSeq is indexed, and it is unique. Every other column in this class is
        /// nullable and can be left unset.
        /// </summary>
        public JtTaskCostLineRow() { }
        
        private double? _costAmount;
		[Column(Storage = "_costAmount")]	
		public double? CostAmount
        {
            get { return _costAmount; }
            set 
            {
                // For double?, the lifted != treats NaN as unequal to itself. Assigning double.NaN
                // to a field that already holds NaN calls SetProperty every time. Any other equal
                // value, or null over null, skips the call.
                if(_costAmount != value)
                {
                    SetProperty(ref _costAmount, value);
                }
            }
        }

        private WorkOrderCostType? _costType;
		[Column(Storage = "_costType")]	
		public WorkOrderCostType? CostType
        {
            get { return _costType; }
            set 
            {
                // Nullable enum values compare by their underlying value through the lifted
                // operator. Null stands for "no cost type" and differs from every defined member.
                if(_costType != value)
                {
                    SetProperty(ref _costType, value);
                }
            }
        }

        private DateTime? _createdDate;
		[Column(Storage = "_createdDate")]	
		public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set 
            {
                // DateTime equality compares only ticks and ignores Kind. A UTC value and a local
                // value with identical ticks count as equal, so that assignment skips SetProperty.
                if(_createdDate != value)
                {
                    SetProperty(ref _createdDate, value);
                }
            }
        }

        private long? _expenseId;
		[Column(Storage = "_expenseId")]	
		public long? ExpenseId
        {
            get { return _expenseId; }
            set 
            {
                if(_expenseId != value)
                {
                    SetProperty(ref _expenseId, value);
                }
            }
        }

        private long? _expenseSeqNo;
		[Column(Storage = "_expenseSeqNo")]	
		public long? ExpenseSeqNo
        {
            get { return _expenseSeqNo; }
            set 
            {
                if(_expenseSeqNo != value)
                {
                    SetProperty(ref _expenseSeqNo, value);
                }
            }
        }

        /// <summary>
        /// FinallyPosted and Reposting share the FndBoolean? type. Each is nullable, so besides its
        /// defined values it can also be unset.
        /// </summary>
        private FndBoolean? _finallyPosted;
		[Column(Storage = "_finallyPosted")]	
		public FndBoolean? FinallyPosted
        {
            get { return _finallyPosted; }
            set 
            {
                if(_finallyPosted != value)
                {
                    SetProperty(ref _finallyPosted, value);
                }
            }
        }

        private long? _invTransactionId;
		[Column(Storage = "_invTransactionId")]	
		public long? InvTransactionId
        {
            get { return _invTransactionId; }
            set 
            {
                if(_invTransactionId != value)
                {
                    SetProperty(ref _invTransactionId, value);
                }
            }
        }

        private long? _invoiceId;
		[Column(Storage = "_invoiceId")]	
		public long? InvoiceId
        {
            get { return _invoiceId; }
            set 
            {
                if(_invoiceId != value)
                {
                    SetProperty(ref _invoiceId, value);
                }
            }
        }

        private long? _invoiceItemId;
		[Column(Storage = "_invoiceItemId")]	
		public long? InvoiceItemId
        {
            get { return _invoiceItemId; }
            set 
            {
                if(_invoiceItemId != value)
                {
                    SetProperty(ref _invoiceItemId, value);
                }
            }
        }

        private long? _invoiceRowNo;
		[Column(Storage = "_invoiceRowNo")]	
		public long? InvoiceRowNo
        {
            get { return _invoiceRowNo; }
            set 
            {
                if(_invoiceRowNo != value)
                {
                    SetProperty(ref _invoiceRowNo, value);
                }
            }
        }

        private long? _noteId;
		[Column(Storage = "_noteId")]	
		public long? NoteId
        {
            get { return _noteId; }
            set 
            {
                if(_noteId != value)
                {
                    SetProperty(ref _noteId, value);
                }
            }
        }

        private long? _planLineNo;
		[Column(Storage = "_planLineNo")]	
		public long? PlanLineNo
        {
            get { return _planLineNo; }
            set 
            {
                if(_planLineNo != value)
                {
                    SetProperty(ref _planLineNo, value);
                }
            }
        }

        /// <summary>
        /// Quantity is a long?, so it holds only whole numbers. CostAmount beside it is a double?
        /// and can carry fractions.
        /// </summary>
        private long? _quantity;
		[Column(Storage = "_quantity")]	
		public long? Quantity
        {
            get { return _quantity; }
            set 
            {
                if(_quantity != value)
                {
                    SetProperty(ref _quantity, value);
                }
            }
        }

        private long? _receiptSeq;
		[Column(Storage = "_receiptSeq")]	
		public long? ReceiptSeq
        {
            get { return _receiptSeq; }
            set 
            {
                if(_receiptSeq != value)
                {
                    SetProperty(ref _receiptSeq, value);
                }
            }
        }

        private long? _rentalTransactionId;
		[Column(Storage = "_rentalTransactionId")]	
		public long? RentalTransactionId
        {
            get { return _rentalTransactionId; }
            set 
            {
                if(_rentalTransactionId != value)
                {
                    SetProperty(ref _rentalTransactionId, value);
                }
            }
        }

        private string _reportComment;
		[Column(Storage = "_reportComment")]	
		public string ReportComment
        {
            get { return _reportComment; }
            set 
            {
                if(_reportComment != value)
                {
                    SetProperty(ref _reportComment, value);
                }
            }
        }

        private FndBoolean? _reposting;
		[Column(Storage = "_reposting")]	
		public FndBoolean? Reposting
        {
            get { return _reposting; }
            set 
            {
                if(_reposting != value)
                {
                    SetProperty(ref _reposting, value);
                }
            }
        }

        private long? _salesLineSeq;
		[Column(Storage = "_salesLineSeq")]	
		public long? SalesLineSeq
        {
            get { return _salesLineSeq; }
            set 
            {
                if(_salesLineSeq != value)
                {
                    SetProperty(ref _salesLineSeq, value);
                }
            }
        }

        /// <summary>
        /// This is the one non-nullable field in the class and the only column of the unique
        /// ix_jt_task_cost_line index. It starts at 0, so each row needs its own distinct value
        /// assigned for the index to hold.
        /// </summary>
        private long _taskCostLineSeq;
		[Column(Storage = "_taskCostLineSeq")]	
		public long TaskCostLineSeq
        {
            get { return _taskCostLineSeq; }
            set 
            {
                if(_taskCostLineSeq != value)
                {
                    SetProperty(ref _taskCostLineSeq, value);
                }
            }
        }

        private long? _taskSeq;
		[Column(Storage = "_taskSeq")]	
		public long? TaskSeq
        {
            get { return _taskSeq; }
            set 
            {
                // TaskSeq here is a nullable long, while JtTaskResourceRow declares its TaskSeq as
                // non-nullable. Values copied from this class into that one need a null check
                // first.
                if(_taskSeq != value)
                {
                    SetProperty(ref _taskSeq, value);
                }
            }
        }

        private long? _taskTransactionId;
		[Column(Storage = "_taskTransactionId")]	
		public long? TaskTransactionId
        {
            get { return _taskTransactionId; }
            set 
            {
                if(_taskTransactionId != value)
                {
                    SetProperty(ref _taskTransactionId, value);
                }
            }
        }

        /// <summary>
        /// TransactionSource is a nullable enum. The guard and the null behaviour match CostType
        /// above.
        /// </summary>
        private JtTaskTransactionSource? _transactionSource;
		[Column(Storage = "_transactionSource")]	
		public JtTaskTransactionSource? TransactionSource
        {
            get { return _transactionSource; }
            set 
            {
                if(_transactionSource != value)
                {
                    SetProperty(ref _transactionSource, value);
                }
            }
        }

        private string _unitOfMeasure;
		[Column(Storage = "_unitOfMeasure")]	
		public string UnitOfMeasure
        {
            get { return _unitOfMeasure; }
            set 
            {
                if(_unitOfMeasure != value)
                {
                    SetProperty(ref _unitOfMeasure, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Concrete row class for the JtTaskResourceTable with corresponding database column properties and property value change events.
    ///</summary>
	[Table]
    [Index(Name = "ix_jt_task_resource", Columns = "TaskResourceSeq, TaskSeq", Unique = true)]
    public class JtTaskResourceRow : RowBase
    {
        /// <summary>
        /// The unique ix_jt_task_resource index spans TaskResourceSeq and TaskSeq. For example,
        /// pairs (1, 10) and (1, 11) may coexist, but two rows both holding (1, 10) conflict.
        /// </summary>
        public JtTaskResourceRow() { }
        
        private string _createdBy;
		[Column(Storage = "_createdBy")]	
		public string CreatedBy
        {
            get { return _createdBy; }
            set 
            {
                if(_createdBy != value)
                {
                    SetProperty(ref _createdBy, value);
                }
            }
        }

        /// <summary>
        /// CreatedDate and ModifiedDate follow the DateTime? rules above, so a change of Kind alone
        /// with equal ticks is not applied. CreatedBy and ModifiedBy are free-form strings with no
        /// Mandatory flag.
        /// </summary>
        private DateTime? _createdDate;
		[Column(Storage = "_createdDate")]	
		public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set 
            {
                if(_createdDate != value)
                {
                    SetProperty(ref _createdDate, value);
                }
            }
        }

        private JtTaskDemandType? _demandType;
		[Column(Storage = "_demandType")]	
		public JtTaskDemandType? DemandType
        {
            get { return _demandType; }
            set 
            {
                if(_demandType != value)
                {
                    SetProperty(ref _demandType, value);
                }
            }
        }

        private string _modifiedBy;
		[Column(Storage = "_modifiedBy")]	
		public string ModifiedBy
        {
            get { return _modifiedBy; }
            set 
            {
                if(_modifiedBy != value)
                {
                    SetProperty(ref _modifiedBy, value);
                }
            }
        }

        private DateTime? _modifiedDate;
		[Column(Storage = "_modifiedDate")]	
		public DateTime? ModifiedDate
        {
            get { return _modifiedDate; }
            set 
            {
                if(_modifiedDate != value)
                {
                    SetProperty(ref _modifiedDate, value);
                }
            }
        }

        private long? _offset;
		[Column(Storage = "_offset")]	
		public long? Offset
        {
            get { return _offset; }
            set 
            {
                if(_offset != value)
                {
                    SetProperty(ref _offset, value);
                }
            }
        }

        private long? _planLineNo;
		[Column(Storage = "_planLineNo")]	
		public long? PlanLineNo
        {
            get { return _planLineNo; }
            set 
            {
                if(_planLineNo != value)
                {
                    SetProperty(ref _planLineNo, value);
                }
            }
        }

        /// <summary>
        /// PlannedHours and PlannedQuantity are both long?, so planned values are whole numbers. A
        /// fractional hour count cannot be stored in these fields.
        /// </summary>
        private long? _plannedHours;
		[Column(Storage = "_plannedHours")]	
		public long? PlannedHours
        {
            get { return _plannedHours; }
            set 
            {
                if(_plannedHours != value)
                {
                    SetProperty(ref _plannedHours, value);
                }
            }
        }

        private long? _plannedQuantity;
		[Column(Storage = "_plannedQuantity")]	
		public long? PlannedQuantity
        {
            get { return _plannedQuantity; }
            set 
            {
                if(_plannedQuantity != value)
                {
                    SetProperty(ref _plannedQuantity, value);
                }
            }
        }

        private string _remark;
		[Column(Storage = "_remark")]	
		public string Remark
        {
            get { return _remark; }
            set 
            {
                if(_remark != value)
                {
                    SetProperty(ref _remark, value);
                }
            }
        }

        private string _rentalPartNo;
		[Column(Storage = "_rentalPartNo")]	
		public string RentalPartNo
        {
            get { return _rentalPartNo; }
            set 
            {
                if(_rentalPartNo != value)
                {
                    SetProperty(ref _rentalPartNo, value);
                }
            }
        }

        private string _rentalSite;
		[Column(Storage = "_rentalSite")]	
		public string RentalSite
        {
            get { return _rentalSite; }
            set 
            {
                if(_rentalSite != value)
                {
                    SetProperty(ref _rentalSite, value);
                }
            }
        }

        private long? _resourceGroupSeq;
		[Column(Storage = "_resourceGroupSeq")]	
		public long? ResourceGroupSeq
        {
            get { return _resourceGroupSeq; }
            set 
            {
                if(_resourceGroupSeq != value)
                {
                    SetProperty(ref _resourceGroupSeq, value);
                }
            }
        }

        private long? _resourceSeq;
		[Column(Storage = "_resourceSeq")]	
		public long? ResourceSeq
        {
            get { return _resourceSeq; }
            set 
            {
                if(_resourceSeq != value)
                {
                    SetProperty(ref _resourceSeq, value);
                }
            }
        }

        /// <summary>
        /// SourcingOption is a nullable enum. Comparisons use its underlying value, and null
        /// differs from every member.
        /// </summary>
        private JtTaskSourcingOption? _sourcingOption;
		[Column(Storage = "_sourcingOption")]	
		public JtTaskSourcingOption? SourcingOption
        {
            get { return _sourcingOption; }
            set 
            {
                if(_sourcingOption != value)
                {
                    SetProperty(ref _sourcingOption, value);
                }
            }
        }

        /// <summary>
        /// TaskResourceSeq is non-nullable and starts at 0. It is the first column of the composite
        /// unique key.
        /// </summary>
        private long _taskResourceSeq;
		[Column(Storage = "_taskResourceSeq")]	
		public long TaskResourceSeq
        {
            get { return _taskResourceSeq; }
            set 
            {
                if(_taskResourceSeq != value)
                {
                    SetProperty(ref _taskResourceSeq, value);
                }
            }
        }

        /// <summary>
        /// TaskSeq is also non-nullable and starts at 0, and it completes the unique key. A new row
        /// left with both keys at 0 occupies the pair (0, 0).
        /// </summary>
        private long _taskSeq;
		[Column(Storage = "_taskSeq")]	
		public long TaskSeq
        {
            get { return _taskSeq; }
            set 
            {
                if(_taskSeq != value)
                {
                    SetProperty(ref _taskSeq, value);
                }
            }
        }

        /// <summary>
        /// WoNo is nullable and not part of the index. Several resource rows may share one value or
        /// leave it null.
        /// </summary>
        private long? _woNo;
		[Column(Storage = "_woNo")]	
		public long? WoNo
        {
            get { return _woNo; }
            set 
            {
                if(_woNo != value)
                {
                    SetProperty(ref _woNo, value);
                }
            }
        }
    }
}
