/*
 * Holds one time clocking entry for a task, with employee, site, company and several optional
 * sequence links. The Index attribute declares ClockingSeq unique. Most properties follow the
 * guarded-setter pattern, calling the inherited SetProperty only on a real change. Quantity is
 * computed from StartTime and StopTime on every read and has no stored field.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using WelriVio.Data;
    using System;

    /// <summary>
    /// Only ClockingSeq is declared unique. TaskSeq is nullable here, so a row may exist without
    /// any task.
    /// </summary>
    [Table]
    [Index(Name = "ix_mobile_task_clocking", Columns = "ClockingSeq", Unique = true)]
    public class MobileTaskClockingRow : RowBase
    {
        #region private variable 
        private JtTaskClockingCategory? _clockingCategory;
        /// <summary>
        /// This is the only non-nullable sequence in the row. It defaults to 0, and that value
        /// falls under the unique index like any other.
        /// </summary>
        private long _clockingSeq;
        private JtTaskClockingType? _clockingType;
        private string _clockoutComment;
        private string _company;
        private string _createdBy;
        private DateTime? _createdDate;
        private JtTaskDemandType? _demandType;
        private string _employeeId;
        /// <summary>
        /// These long? links have no Mandatory flag, so each may stay null and any combination of
        /// them may be set.
        /// </summary>
        private long? _executionInstanceSeq;
        private long? _groupClockingSeq;
        private long? _resourceGroupSeq;
        private long? _resourceSeq;
        private string _site;
        /// <summary>
        /// StartTime and StopTime together feed Quantity. If either is null, Quantity is null.
        /// </summary>
        private DateTime? _startTime;
        private DateTime? _stopTime;
        private long? _taskSeq;
        private string _timeTypeId;
        private long? _transactionId;
        /// <summary>
        /// WorkHours is stored on its own and is never derived from StartTime or StopTime in this
        /// class. Changing the times does not update it, and it can differ from Quantity.
        /// </summary>
        private double? _workHours;
        #endregion

        #region Public Properties
        /// <summary>
        /// The lifted != on this nullable enum treats null and null as equal, so only a real change
        /// of category, including to or from null, reaches SetProperty.
        /// </summary>
        [Column(Storage = "_clockingCategory")]
        public JtTaskClockingCategory? ClockingCategory
        {
            get { return _clockingCategory; }
            set
            {
                if (_clockingCategory != value)
                {
                    SetProperty(ref _clockingCategory, value);
                }
            }
        }

        [Column(Storage = "_clockingSeq")]
        public long ClockingSeq
        {
            get { return _clockingSeq; }
            set
            {
                if (_clockingSeq != value)
                {
                    SetProperty(ref _clockingSeq, value);
                }
            }
        }

        [Column(Storage = "_clockingType")]
        public JtTaskClockingType? ClockingType
        {
            get { return _clockingType; }
            set
            {
                if (_clockingType != value)
                {
                    SetProperty(ref _clockingType, value);
                }
            }
        }

        [Column(Storage = "_clockoutComment")]
        public string ClockoutComment
        {
            get { return _clockoutComment; }
            set
            {
                if (_clockoutComment != value)
                {
                    SetProperty(ref _clockoutComment, value);
                }
            }
        }

        [Column(Storage = "_company")]
        public string Company
        {
            get { return _company; }
            set
            {
                if (_company != value)
                {
                    SetProperty(ref _company, value);
                }
            }
        }

        [Column(Storage = "_createdBy")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set
            {
                if (_createdBy != value)
                {
                    SetProperty(ref _createdBy, value);
                }
            }
        }

        [Column(Storage = "_createdDate")]
        public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set
            {
                if (_createdDate != value)
                {
                    SetProperty(ref _createdDate, value);
                }
            }
        }

        [Column(Storage = "_demandType")]
        public JtTaskDemandType? DemandType
        {
            get { return _demandType; }
            set
            {
                if (_demandType != value)
                {
                    SetProperty(ref _demandType, value);
                }
            }
        }

        [Column(Storage = "_employeeId")]
        public string EmployeeId
        {
            get { return _employeeId; }
            set
            {
                if (_employeeId != value)
                {
                    SetProperty(ref _employeeId, value);
                }
            }
        }

        [Column(Storage = "_executionInstanceSeq")]
        public long? ExecutionInstanceSeq
        {
            get { return _executionInstanceSeq; }
            set
            {
                if (_executionInstanceSeq != value)
                {
                    SetProperty(ref _executionInstanceSeq, value);
                }
            }
        }

        [Column(Storage = "_groupClockingSeq")]
        public long? GroupClockingSeq
        {
            get { return _groupClockingSeq; }
            set
            {
                if (_groupClockingSeq != value)
                {
                    SetProperty(ref _groupClockingSeq, value);
                }
            }
        }

        [Column(Storage = "_resourceGroupSeq")]
        public long? ResourceGroupSeq
        {
            get { return _resourceGroupSeq; }
            set
            {
                if (_resourceGroupSeq != value)
                {
                    SetProperty(ref _resourceGroupSeq, value);
                }
            }
        }

        [Column(Storage = "_resourceSeq")]
        public long? ResourceSeq
        {
            get { return _resourceSeq; }
            set
            {
                if (_resourceSeq != value)
                {
                    SetProperty(ref _resourceSeq, value);
                }
            }
        }

        [Column(Storage = "_site")]
        public string Site
        {
            get { return _site; }
            set
            {
                if (_site != value)
                {
                    SetProperty(ref _site, value);
                }
            }
        }

        [Column(Storage = "_startTime")]
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    SetProperty(ref _startTime, value);
                }
            }
        }

        [Column(Storage = "_stopTime")]
        public DateTime? StopTime
        {
            get { return _stopTime; }
            set
            {
                if (_stopTime != value)
                {
                    SetProperty(ref _stopTime, value);
                }
            }
        }

        [Column(Storage = "_taskSeq")]
        public long? TaskSeq
        {
            get { return _taskSeq; }
            set
            {
                if (_taskSeq != value)
                {
                    SetProperty(ref _taskSeq, value);
                }
            }
        }

        [Column(Storage = "_timeTypeId")]
        public string TimeTypeId
        {
            get { return _timeTypeId; }
            set
            {
                if (_timeTypeId != value)
                {
                    SetProperty(ref _timeTypeId, value);
                }
            }
        }

        [Column(Storage = "_transactionId")]
        public long? TransactionId
        {
            get { return _transactionId; }
            set
            {
                if (_transactionId != value)
                {
                    SetProperty(ref _transactionId, value);
                }
            }
        }

        [Column(Storage = "_workHours")]
        public double? WorkHours
        {
            get
            {
                return _workHours;
            }
            set
            {
                if (_workHours != value)
                {
                    SetProperty(ref _workHours, value);
                }
            }
        }

        /// <summary>
        /// A read-only value with no backing field or Column attribute. It is recalculated from the
        /// two times on every read, and setting either time calls no SetProperty for it.
        /// </summary>
        public double? Quantity
        {
            get
            {
                // Both times must be present. A half-filled clocking, for example one with only a
                // start, gives null rather than 0.
                if (StartTime != null && StopTime != null)
                {
                    // The TimeSpan difference is turned into fractional hours and rounded to 4
                    // decimals. A start at 08:00 and a stop at 10:20 give 2h20m, which is
                    // 2.3333... hours and becomes 2.3333. A stop earlier than the start gives a
                    // negative result. The subtraction ignores DateTimeKind and works on raw
                    // ticks.
                    return Math.Round((double)(StopTime.Value - StartTime.Value).TotalHours, 4);
                }

                return null;
            }
        }

        #endregion
    }
}
