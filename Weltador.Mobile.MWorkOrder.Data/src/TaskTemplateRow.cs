using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Localisation;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Represents the row for the entity TaskTemplate
    /// </summary>
    [Table]
    [Index(Name="ix_task_template", Columns="TaskTemplateId, TaskTemplateRev", Unique=true)]
    public class TaskTemplateRow:
        RowBase
    {
        /// <summary>
        /// Each backing field is named in the Storage of its Column attribute, so renaming a field
        /// without updating that string breaks the column mapping.
        /// </summary>
        private string _actionCodeId;
        private string _copiedRevision;
        private string _copiedTaskTempId;
        private DateTime? _creationDate;
        private string _definition;
        private string _doneBy;
        private double? _eliminationValue;
        private double? _executionTime;
        private DateTime? _lastChanged;
        private string _opStatusId;
        private string _priorityId;
        private string _reason;
        private string _replacedRevision;
        private string _replacesRevision;
        private DateTime? _revCreDate;
        private double? _revNo;
        private string _revisionControl;
        private FndBoolean? _schedMaintWin;
        private string _signatureId;
        private string _state;
        private PmPerformedDateBased? _stdJobPerfDateBased;
        /// <summary>
        /// TaskTemplateId and TaskTemplateRev together form the unique index ix_task_template, so
        /// no two rows may share the same pair.
        /// </summary>
        private string _taskTemplateId;
        /// <summary>
        /// Revision is held as a string key, separate from the numeric RevNo below; the index uses
        /// this string, not RevNo.
        /// </summary>
        private string _taskTemplateRev;
        private string _typeId;
        private DateTime? _validFrom;
        private DateTime? _validTo;
        private string _workDescription;
        private string _workTypeId;

        /// <summary>
        /// Constructs a row
        /// </summary>
        public TaskTemplateRow()
        {
        }


        /// <summary>
        /// Gets or sets the value for ActionCodeId
        /// </summary>
        /// <remarks>
        /// <para>The reason why the job was executed.</para>
        /// </remarks>
        [Column( Storage="_actionCodeId" )]
        public string ActionCodeId
        {
            get
            {
                return _actionCodeId;
            }
            set
            {
                // The inequality check is made before SetProperty, so assigning the current value
                // raises no change notice; string comparison here is ordinal and case-sensitive,
                // so "abc" and "ABC" count as a change.
                if ( _actionCodeId != value )
                {
                    SetProperty( ref _actionCodeId, value, "ActionCodeId" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for CopiedRevision
        /// </summary>
        /// <remarks>
        /// <para>The original revision where an alternative was created.</para>
        /// </remarks>
        [Column( Storage="_copiedRevision" )]
        public string CopiedRevision
        {
            get
            {
                return _copiedRevision;
            }
            set
            {
                if ( _copiedRevision != value )
                {
                    SetProperty( ref _copiedRevision, value, "CopiedRevision" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for CopiedTaskTempId
        /// </summary>
        /// <remarks>
        /// <para>The original task template where which alternate was created. </para>
        /// </remarks>
        [Column( Storage="_copiedTaskTempId" )]
        public string CopiedTaskTempId
        {
            get
            {
                return _copiedTaskTempId;
            }
            set
            {
                if ( _copiedTaskTempId != value )
                {
                    SetProperty( ref _copiedTaskTempId, value, "CopiedTaskTempId" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for CreationDate
        /// </summary>
        /// <remarks>
        /// <para>The date when the master data was created.</para>
        /// </remarks>
        [Column( Storage="_creationDate" )]
        public DateTime? CreationDate
        {
            get
            {
                return _creationDate;
            }
            set
            {
                // Nullable DateTime comparison treats null as different from any date and equal
                // only to null, so clearing a set date raises a notice but clearing an already
                // null one does not.
                if ( _creationDate != value )
                {
                    SetProperty( ref _creationDate, value, "CreationDate" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for Definition
        /// </summary>
        /// <remarks>
        /// <para>Definition of rest of the task template attributes.</para>
        /// </remarks>
        [Column( Storage="_definition" )]
        public string Definition
        {
            get
            {
                return _definition;
            }
            set
            {
                if ( _definition != value )
                {
                    SetProperty( ref _definition, value, "Definition" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for DoneBy
        /// </summary>
        /// <remarks>
        /// <para>The ID of a resource.</para>
        /// </remarks>
        [Column( Storage="_doneBy" )]
        public string DoneBy
        {
            get
            {
                return _doneBy;
            }
            set
            {
                if ( _doneBy != value )
                {
                    SetProperty( ref _doneBy, value, "DoneBy" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for EliminationValue
        /// </summary>
        /// <remarks>
        /// <para>Value for total elimination.</para>
        /// </remarks>
        [Column( Storage="_eliminationValue" )]
        public double? EliminationValue
        {
            get
            {
                return _eliminationValue;
            }
            set
            {
                // For double? the != operator follows IEEE rules, so assigning NaN when NaN is
                // already stored still counts as a change and raises a notice every time.
                if ( _eliminationValue != value )
                {
                    SetProperty( ref _eliminationValue, value, "EliminationValue" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ExecutionTime
        /// </summary>
        /// <remarks>
        /// <para>Time to complete the task.</para>
        /// </remarks>
        [Column( Storage="_executionTime" )]
        public double? ExecutionTime
        {
            get
            {
                return _executionTime;
            }
            set
            {
                if ( _executionTime != value )
                {
                    SetProperty( ref _executionTime, value, "ExecutionTime" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for LastChanged
        /// </summary>
        /// <remarks>
        /// <para>The date when the master data record was last changed.</para>
        /// </remarks>
        [Column( Storage="_lastChanged" )]
        public DateTime? LastChanged
        {
            get
            {
                return _lastChanged;
            }
            set
            {
                if ( _lastChanged != value )
                {
                    SetProperty( ref _lastChanged, value, "LastChanged" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for OpStatusId
        /// </summary>
        /// <remarks>
        /// <para>Identifier for the operational status of the task.</para>
        /// </remarks>
        [Column( Storage="_opStatusId" )]
        public string OpStatusId
        {
            get
            {
                return _opStatusId;
            }
            set
            {
                if ( _opStatusId != value )
                {
                    SetProperty( ref _opStatusId, value, "OpStatusId" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for PriorityId
        /// </summary>
        /// <remarks>
        /// <para>ID identifying the priority of the task.</para>
        /// </remarks>
        [Column( Storage="_priorityId" )]
        public string PriorityId
        {
            get
            {
                return _priorityId;
            }
            set
            {
                if ( _priorityId != value )
                {
                    SetProperty( ref _priorityId, value, "PriorityId" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for Reason
        /// </summary>
        /// <remarks>
        /// <para>Describes the task template.</para>
        /// </remarks>
        [Column( Storage="_reason" )]
        public string Reason
        {
            get
            {
                return _reason;
            }
            set
            {
                if ( _reason != value )
                {
                    SetProperty( ref _reason, value, "Reason" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ReplacedRevision
        /// </summary>
        /// <remarks>
        /// <para>The alternate revision where a revision was created.</para>
        /// </remarks>
        [Column( Storage="_replacedRevision" )]
        public string ReplacedRevision
        {
            get
            {
                return _replacedRevision;
            }
            set
            {
                if ( _replacedRevision != value )
                {
                    SetProperty( ref _replacedRevision, value, "ReplacedRevision" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ReplacesRevision
        /// </summary>
        /// <remarks>
        /// <para>The original revision of the task template to replace.</para>
        /// </remarks>
        [Column( Storage="_replacesRevision" )]
        public string ReplacesRevision
        {
            get
            {
                return _replacesRevision;
            }
            set
            {
                if ( _replacesRevision != value )
                {
                    SetProperty( ref _replacesRevision, value, "ReplacesRevision" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for RevCreDate
        /// </summary>
        /// <remarks>
        /// <para>Date when revision was created.</para>
        /// </remarks>
        [Column( Storage="_revCreDate" )]
        public DateTime? RevCreDate
        {
            get
            {
                return _revCreDate;
            }
            set
            {
                if ( _revCreDate != value )
                {
                    SetProperty( ref _revCreDate, value, "RevCreDate" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for RevNo
        /// </summary>
        /// <remarks>
        /// <para>The revision number.</para>
        /// </remarks>
        [Column( Storage="_revNo" )]
        public double? RevNo
        {
            get
            {
                return _revNo;
            }
            set
            {
                if ( _revNo != value )
                {
                    SetProperty( ref _revNo, value, "RevNo" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for RevisionControl
        /// </summary>
        /// <remarks>
        /// <para>Indicator on whether the task can be revised or not.</para>
        /// <para>Allowed values are:</para>
        /// <para> NOREV - There can not be any revision for this Job </para>
        /// <para> LIM_REVISION - There can be Limited revision for this Job. However can't be any changes in task template attributes. </para>
        /// <para> ALL_REVISION - There can be Alternative Revisions for this job.</para>
        /// </remarks>
        [Column( Storage="_revisionControl" )]
        public string RevisionControl
        {
            get
            {
                return _revisionControl;
            }
            set
            {
                // No check is made that the value is one of the allowed codes listed above; any
                // string, including null, is stored as given.
                if ( _revisionControl != value )
                {
                    SetProperty( ref _revisionControl, value, "RevisionControl" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for SchedMaintWin
        /// </summary>
        /// <remarks>
        /// <para>Pm Job Coordinated Maintenance.</para>
        /// </remarks>
        [Column( Storage="_schedMaintWin" )]
        public FndBoolean? SchedMaintWin
        {
            get
            {
                return _schedMaintWin;
            }
            set
            {
                // Nullable enum comparison: null and each defined value are distinct, so switching
                // between null and a value always raises a notice.
                if ( _schedMaintWin != value )
                {
                    SetProperty( ref _schedMaintWin, value, "SchedMaintWin" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for SignatureId
        /// </summary>
        /// <remarks>
        /// <para>The ID of the person who created the job.</para>
        /// </remarks>
        [Column( Storage="_signatureId" )]
        public string SignatureId
        {
            get
            {
                return _signatureId;
            }
            set
            {
                if ( _signatureId != value )
                {
                    SetProperty( ref _signatureId, value, "SignatureId" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for State
        /// </summary>
        /// <remarks>
        /// <para>State of the task.</para>
        /// <para>Allowed values are:</para>
        /// <para> PREPARATION </para>
        /// <para> RELEASED </para>
        /// </remarks>
        [Column( Storage="_state" )]
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                // As with RevisionControl, the allowed values are not enforced here; any string is
                // stored.
                if ( _state != value )
                {
                    SetProperty( ref _state, value, "State" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for StdJobPerfDateBased
        /// </summary>
        /// <remarks>
        /// <para>Standard Job Performed Date Based.</para>
        /// </remarks>
        [Column( Storage="_stdJobPerfDateBased" )]
        public PmPerformedDateBased? StdJobPerfDateBased
        {
            get
            {
                return _stdJobPerfDateBased;
            }
            set
            {
                if ( _stdJobPerfDateBased != value )
                {
                    SetProperty( ref _stdJobPerfDateBased, value, "StdJobPerfDateBased" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for TaskTemplateId
        /// </summary>
        /// <remarks>
        /// <para>An identifier used for the task template.</para>
        /// </remarks>
        [Column( Storage="_taskTemplateId", Mandatory=true  )]
        public string TaskTemplateId
        {
            get
            {
                return _taskTemplateId;
            }
            set
            {
                // Mandatory is declared on the column, but the setter itself accepts null or empty
                // without complaint.
                if ( _taskTemplateId != value )
                {
                    SetProperty( ref _taskTemplateId, value, "TaskTemplateId" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for TaskTemplateRev
        /// </summary>
        /// <remarks>
        /// <para>Revision of Task template. Part of primary key.</para>
        /// </remarks>
        [Column( Storage="_taskTemplateRev", Mandatory=true  )]
        public string TaskTemplateRev
        {
            get
            {
                return _taskTemplateRev;
            }
            set
            {
                if ( _taskTemplateRev != value )
                {
                    SetProperty( ref _taskTemplateRev, value, "TaskTemplateRev" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for TypeId
        /// </summary>
        /// <remarks>
        /// <para>Identifier for the type of the task.</para>
        /// </remarks>
        [Column( Storage="_typeId" )]
        public string TypeId
        {
            get
            {
                return _typeId;
            }
            set
            {
                if ( _typeId != value )
                {
                    SetProperty( ref _typeId, value, "TypeId" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ValidFrom
        /// </summary>
        /// <remarks>
        /// <para>Start date for validity.</para>
        /// </remarks>
        [Column( Storage="_validFrom" )]
        public DateTime? ValidFrom
        {
            get
            {
                return _validFrom;
            }
            set
            {
                if ( _validFrom != value )
                {
                    SetProperty( ref _validFrom, value, "ValidFrom" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ValidTo
        /// </summary>
        /// <remarks>
        /// <para>End date for validity.</para>
        /// </remarks>
        [Column( Storage="_validTo" )]
        public DateTime? ValidTo
        {
            get
            {
                return _validTo;
            }
            set
            {
                if ( _validTo != value )
                {
                    SetProperty( ref _validTo, value, "ValidTo" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for WorkDescription
        /// </summary>
        /// <remarks>
        /// <para>Detailed description of the task.</para>
        /// </remarks>
        [Column( Storage="_workDescription" )]
        public string WorkDescription
        {
            get
            {
                return _workDescription;
            }
            set
            {
                if ( _workDescription != value )
                {
                    SetProperty( ref _workDescription, value, "WorkDescription" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for WorkTypeId
        /// </summary>
        /// <remarks>
        /// <para>Identifies the person responsible for the execution of the task.</para>
        /// </remarks>
        [Column( Storage="_workTypeId" )]
        public string WorkTypeId
        {
            get
            {
                return _workTypeId;
            }
            set
            {
                if ( _workTypeId != value )
                {
                    SetProperty( ref _workTypeId, value, "WorkTypeId" );
                }
            }
        }
        

    }
}
