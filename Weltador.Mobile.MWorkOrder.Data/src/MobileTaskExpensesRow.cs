/*
 * Holds one expense transaction reported against a task as a table row, keyed uniquely by
 * TransactionId. Stored columns follow the same pattern as the other rows: a private field plus a
 * setter that calls the inherited SetProperty only when the new value differs. Two read-only
 * properties have no Column attribute and derive their values from stored columns. StateId turns
 * the State text into StateIdEnum, and CalculatedCost divides CostAmount by Quantity. Both are
 * recomputed on every read, so they follow State, CostAmount and Quantity without extra
 * bookkeeping.
 */
using System;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Utility;


namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// TransactionId is the only indexed column and is declared unique. Because it is a
    /// non-nullable long, rows whose id was never assigned all carry 0.
    /// </summary>
    [Table]
    [Index(Name = "ix_mobile_task_expenses", Columns = "TransactionId", Unique = true)]
    public class MobileTaskExpensesRow : RowBase
    {
        /// <summary>
        /// Lists the states that StateId can report. A stored State must match a member name
        /// exactly, including case, to parse.
        /// </summary>
        public enum StateIdEnum
        {
            Authorized,
            Transferred,
            Reposted,
            Reported,
            Posted
        }

        private string _authorizedBy;
        private DateTime? _authorizedDate;
        private string _company;
        private double? _costAmount;
        private string _costCategoryId;
        private string _createdBy;
        private DateTime? _createdDate;
        /// <summary>
        /// Demand and transaction types are nullable enums, so a row may hold no type at all. The
        /// lifted != in their setters treats null as different from every member.
        /// </summary>
        private JtTaskDemandType? _demandType;
        private string _employeeId;
        private long? _executionInstanceSeq;
        private string _organizationId;
        private string _organizationSite;
        private double? _overheadCost;
        private double? _quantity;
        private string _reportComment;
        private long? _resourceGroupSeq;
        private long? _resourceSeq;
        private string _site;
        private string _state;
        private long? _taskResourceSeq;
        /// <summary>
        /// Here TaskSeq is nullable, so an expense row need not name a task, unlike the purchase
        /// requisition line, whose TaskSeq is a plain long.
        /// </summary>
        private long? _taskSeq;
        private string _timeTypeId;
        private DateTime? _transactionDate;
        private long _transactionId;
        private JtTaskTransactionType? _transactionType;
        private string _unitCode;

        /// <summary>
        /// Has no setter and is evaluated from State on each read, so assigning State is the only
        /// way to change it.
        /// </summary>
        public MobileTaskExpensesRow.StateIdEnum StateId
        {
            get
            {
                StateIdEnum lStateId;
                // This overload of Enum.TryParse is case-sensitive and also accepts numeric text.
                // "Posted" gives Posted and "3" gives Reported, while "posted" or a null State
                // fails. A failed parse reports Authorized, the first member, so an unset or
                // unrecognised State reads the same as a genuine Authorized one.
                if (Enum.TryParse(this.State, out lStateId))
                    return (StateIdEnum)lStateId;
                else
                    return StateIdEnum.Authorized;
            }
        }

        /// <summary>
        /// Unit cost derived from the total cost and the quantity. OverheadCost plays no part in
        /// it.
        /// </summary>
        public double CalculatedCost
        {
            get
            {
                // Returns 0 when either operand is null; for example, CostAmount 150 with Quantity
                // null gives 0.
                if (!CostAmount.HasValue || !Quantity.HasValue)
                    return 0;

                // Worked case: CostAmount 150 and Quantity 4 give 37.5. The division is done in
                // double, so a Quantity of 0 yields positive or negative infinity, or NaN when
                // CostAmount is also 0, instead of throwing.
                return (double) (CostAmount.Value/Quantity.Value);
            }
        }

        [Column(Storage = "_authorizedBy")]
        public string AuthorizedBy
        {
            get { return _authorizedBy; }
            set
            {
                if (_authorizedBy != value)
                    SetProperty(ref _authorizedBy, value, "AuthorizedBy");
            }
        }

        [Column(Storage = "_authorizedDate")]
        public DateTime? AuthorizedDate
        {
            get { return _authorizedDate; }
            set
            {
                if (_authorizedDate != value)
                    SetProperty(ref _authorizedDate, value, "AuthorizedDate");
            }
        }

        [Column(Storage = "_company")]
        public string Company
        {
            get { return _company; }
            set
            {
                if (_company != value)
                    SetProperty(ref _company, value, "Company");
            }
        }

        /// <summary>
        /// CostAmount is the dividend of CalculatedCost, so changing it alters CalculatedCost at
        /// the next read. No SetProperty call is ever made under the name CalculatedCost.
        /// </summary>
        [Column(Storage = "_costAmount")]
        public double? CostAmount
        {
            get { return _costAmount; }
            set
            {
                if (_costAmount != value)
                    SetProperty(ref _costAmount, value, "CostAmount");
            }
        }

        [Column(Storage = "_costCategoryId")]
        public string CostCategoryId
        {
            get { return _costCategoryId; }
            set
            {
                if (_costCategoryId != value)
                    SetProperty(ref _costCategoryId, value, "CostCategoryId");
            }
        }

        [Column(Storage = "_createdBy")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set
            {
                if (_createdBy != value)
                    SetProperty(ref _createdBy, value, "CreatedBy");
            }
        }

        [Column(Storage = "_createdDate")]
        public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set
            {
                if (_createdDate != value)
                    SetProperty(ref _createdDate, value, "CreatedDate");
            }
        }

        [Column(Storage = "_demandType")]
        public JtTaskDemandType? DemandType
        {
            get { return _demandType; }
            set
            {
                if (_demandType != value)
                    SetProperty(ref _demandType, value, "DemandType");
            }
        }

        [Column(Storage = "_employeeId")]
        public string EmployeeId
        {
            get { return _employeeId; }
            set
            {
                if (_employeeId != value)
                    SetProperty(ref _employeeId, value, "EmployeeId");
            }
        }

        [Column(Storage = "_executionInstanceSeq")]
        public long? ExecutionInstanceSeq
        {
            get { return _executionInstanceSeq; }
            set
            {
                if (_executionInstanceSeq != value)
                    SetProperty(ref _executionInstanceSeq, value, "ExecutionInstanceSeq");
            }
        }

        [Column(Storage = "_organizationId")]
        public string OrganizationId
        {
            get { return _organizationId; }
            set
            {
                if (_organizationId != value)
                    SetProperty(ref _organizationId, value, "OrganizationId");
            }
        }

        [Column(Storage = "_organizationSite")]
        public string OrganizationSite
        {
            get { return _organizationSite; }
            set
            {
                if (_organizationSite != value)
                    SetProperty(ref _organizationSite, value, "OrganizationSite");
            }
        }

        [Column(Storage = "_overheadCost")]
        public double? OverheadCost
        {
            get { return _overheadCost; }
            set
            {
                if (_overheadCost != value)
                    SetProperty(ref _overheadCost, value, "OverheadCost");
            }
        }

        /// <summary>
        /// Quantity is the divisor of CalculatedCost. Null makes that result 0, and 0 makes it
        /// non-finite.
        /// </summary>
        [Column(Storage = "_quantity")]
        public double? Quantity
        {
            get { return _quantity; }
            set
            {
                if (_quantity != value)
                    SetProperty(ref _quantity, value, "Quantity");
            }
        }

        [Column(Storage = "_reportComment")]
        public string ReportComment
        {
            get { return _reportComment; }
            set
            {
                if (_reportComment != value)
                    SetProperty(ref _reportComment, value, "ReportComment");
            }
        }

        [Column(Storage = "_resourceGroupSeq")]
        public long? ResourceGroupSeq
        {
            get { return _resourceGroupSeq; }
            set
            {
                if (_resourceGroupSeq != value)
                    SetProperty(ref _resourceGroupSeq, value, "ResourceGroupSeq");
            }
        }

        [Column(Storage = "_resourceSeq")]
        public long? ResourceSeq
        {
            get { return _resourceSeq; }
            set
            {
                if (_resourceSeq != value)
                    SetProperty(ref _resourceSeq, value, "ResourceSeq");
            }
        }

        [Column(Storage = "_site")]
        public string Site
        {
            get { return _site; }
            set
            {
                if (_site != value)
                    SetProperty(ref _site, value, "Site");
            }
        }

        /// <summary>
        /// State is stored as free text and is interpreted only by StateId. Any value written here
        /// that does not parse reads back through StateId as Authorized.
        /// </summary>
        [Column(Storage = "_state")]
        public string State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                    SetProperty(ref _state, value, "State");
            }
        }

        [Column(Storage = "_taskResourceSeq")]
        public long? TaskResourceSeq
        {
            get { return _taskResourceSeq; }
            set
            {
                if (_taskResourceSeq != value)
                    SetProperty(ref _taskResourceSeq, value, "TaskResourceSeq");
            }
        }

        [Column(Storage = "_taskSeq")]
        public long? TaskSeq
        {
            get { return _taskSeq; }
            set
            {
                if (_taskSeq != value)
                    SetProperty(ref _taskSeq, value, "TaskSeq");
            }
        }

        [Column(Storage = "_timeTypeId")]
        public string TimeTypeId
        {
            get { return _timeTypeId; }
            set
            {
                if (_timeTypeId != value)
                    SetProperty(ref _timeTypeId, value, "TimeTypeId");
            }
        }

        [Column(Storage = "_transactionDate")]
        public DateTime? TransactionDate
        {
            get { return _transactionDate; }
            set
            {
                if (_transactionDate != value)
                    SetProperty(ref _transactionDate, value, "TransactionDate");
            }
        }

        [Column(Storage = "_transactionId")]
        public long TransactionId
        {
            get { return _transactionId; }
            set
            {
                if (_transactionId != value)
                    SetProperty(ref _transactionId, value, "TransactionId");
            }
        }

        [Column(Storage = "_transactionType")]
        public JtTaskTransactionType? TransactionType
        {
            get { return _transactionType; }
            set
            {
                if (_transactionType != value)
                    SetProperty(ref _transactionType, value, "TransactionType");
            }
        }

        [Column(Storage = "_unitCode")]
        public string UnitCode
        {
            get { return _unitCode; }
            set
            {
                if (_unitCode != value)
                    SetProperty(ref _unitCode, value, "UnitCode");
            }
        }
    }
}
