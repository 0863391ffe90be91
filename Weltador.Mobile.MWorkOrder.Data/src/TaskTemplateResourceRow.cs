using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Localisation;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Represents the row for the entity TaskTemplateResource
    /// </summary>
    [Table]
    [Index(Name="ix_task_template_resource", Columns="TaskTempResourceSeq, TaskTemplateId, TaskTemplateRev, WorkListNo", Unique=true)]
    public class TaskTemplateResourceRow:
        RowBase
    {
        /// <summary>
        /// Backing fields are referenced by name in each Column Storage setting, so they must keep
        /// these exact names.
        /// </summary>
        private string _createdBy;
        private DateTime? _createdDate;
        private JtTaskDemandType? _demandType;
        private string _modifiedBy;
        private DateTime? _modifiedDate;
        private double? _planLineNo;
        private long? _plannedHours;
        /// <summary>
        /// Hours and quantity are whole numbers (long), so fractional amounts cannot be stored in
        /// this row.
        /// </summary>
        private long? _plannedQuantity;
        private string _remark;
        private string _resourceGroup;
        private string _resourceGroupDescription;
        private long? _resourceGroupSeq;
        /// <summary>
        /// TaskTempResourceSeq and WorkListNo are non-nullable long, so a new row starts with both
        /// at 0 until assigned.
        /// </summary>
        private long _taskTempResourceSeq;
        private string _taskTemplateId;
        private string _taskTemplateRev;
        private long _workListNo;

        /// <summary>
        /// Constructs a row
        /// </summary>
        public TaskTemplateResourceRow()
        {
        }


        /// <summary>
        /// Gets or sets the value for CreatedBy
        /// </summary>
        /// <remarks>
        /// <para>Contains the information about the user who created resource requirement record </para>
        /// </remarks>
        [Column( Storage="_createdBy" )]
        public string CreatedBy
        {
            get
            {
                return _createdBy;
            }
            set
            {
                if ( _createdBy != value )
                {
                    SetProperty( ref _createdBy, value, "CreatedBy" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for CreatedDate
        /// </summary>
        /// <remarks>
        /// <para>In this field data and time when a resource was registered as needed </para>
        /// </remarks>
        [Column( Storage="_createdDate" )]
        public DateTime? CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                if ( _createdDate != value )
                {
                    SetProperty( ref _createdDate, value, "CreatedDate" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for DemandType
        /// </summary>
        /// <remarks>
        /// <para>Indicator on whether the resource requirement is mandatory or not.</para>
        /// <para>Allowed values are:</para>
        /// <para> MANDATORY - Required resource </para>
        /// <para> OPTIONAL - Nice to have resource </para>
        /// </remarks>
        [Column( Storage="_demandType" )]
        public JtTaskDemandType? DemandType
        {
            get
            {
                return _demandType;
            }
            set
            {
                if ( _demandType != value )
                {
                    SetProperty( ref _demandType, value, "DemandType" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ModifiedBy
        /// </summary>
        /// <remarks>
        /// <para>Contains information about whoever did the last change to the source row </para>
        /// </remarks>
        [Column( Storage="_modifiedBy" )]
        public string ModifiedBy
        {
            get
            {
                return _modifiedBy;
            }
            set
            {
                if ( _modifiedBy != value )
                {
                    SetProperty( ref _modifiedBy, value, "ModifiedBy" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ModifiedDate
        /// </summary>
        /// <remarks>
        /// <para>Last modified date and time </para>
        /// </remarks>
        [Column( Storage="_modifiedDate" )]
        public DateTime? ModifiedDate
        {
            get
            {
                return _modifiedDate;
            }
            set
            {
                if ( _modifiedDate != value )
                {
                    SetProperty( ref _modifiedDate, value, "ModifiedDate" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for PlanLineNo
        /// </summary>
        /// <remarks>
        /// <para>Port Plan Line number for Docking.</para>
        /// </remarks>
        [Column( Storage="_planLineNo" )]
        public double? PlanLineNo
        {
            get
            {
                return _planLineNo;
            }
            set
            {
                if ( _planLineNo != value )
                {
                    SetProperty( ref _planLineNo, value, "PlanLineNo" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for PlannedHours
        /// </summary>
        /// <remarks>
        /// <para>Amount of hours allocated for the resource</para>
        /// </remarks>
        [Column( Storage="_plannedHours" )]
        public long? PlannedHours
        {
            get
            {
                return _plannedHours;
            }
            set
            {
                if ( _plannedHours != value )
                {
                    SetProperty( ref _plannedHours, value, "PlannedHours" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for PlannedQuantity
        /// </summary>
        /// <remarks>
        /// <para>Amount of resources of this resource type, which were requested to perform the task.</para>
        /// </remarks>
        [Column( Storage="_plannedQuantity" )]
        public long? PlannedQuantity
        {
            get
            {
                return _plannedQuantity;
            }
            set
            {
                if ( _plannedQuantity != value )
                {
                    SetProperty( ref _plannedQuantity, value, "PlannedQuantity" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for Remark
        /// </summary>
        /// <remarks>
        /// <para>Comment associated to a resource demand for the task.The comment is relevant to only provide further description on resource.</para>
        /// </remarks>
        [Column( Storage="_remark" )]
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if ( _remark != value )
                {
                    SetProperty( ref _remark, value, "Remark" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ResourceGroup
        /// </summary>
        /// <remarks>
        /// <para>Resource Group or Resource Leader for the resource required.</para>
        /// </remarks>
        [Column( Storage="_resourceGroup" )]
        public string ResourceGroup
        {
            get
            {
                return _resourceGroup;
            }
            set
            {
                if ( _resourceGroup != value )
                {
                    SetProperty( ref _resourceGroup, value, "ResourceGroup" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ResourceGroupDescription
        /// </summary>
        /// <remarks>
        /// <para>Resource Group or Resource Leader  Description</para>
        /// <para>General Account of Resource Group or Resource Leader Description</para>
        /// </remarks>
        [Column( Storage="_resourceGroupDescription" )]
        public string ResourceGroupDescription
        {
            get
            {
                return _resourceGroupDescription;
            }
            set
            {
                if ( _resourceGroupDescription != value )
                {
                    SetProperty( ref _resourceGroupDescription, value, "ResourceGroupDescription" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ResourceGroupSeq
        /// </summary>
        /// <remarks>
        /// <para>Sequence number to identify the Resource Group</para>
        /// </remarks>
        [Column( Storage="_resourceGroupSeq" )]
        public long? ResourceGroupSeq
        {
            get
            {
                return _resourceGroupSeq;
            }
            set
            {
                if ( _resourceGroupSeq != value )
                {
                    SetProperty( ref _resourceGroupSeq, value, "ResourceGroupSeq" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for TaskTempResourceSeq
        /// </summary>
        /// <remarks>
        /// <para>A sequence which uniqely identifies a resource record.</para>
        /// </remarks>
        [Column( Storage="_taskTempResourceSeq" )]
        public long TaskTempResourceSeq
        {
            get
            {
                return _taskTempResourceSeq;
            }
            set
            {
                // The unique index covers TaskTempResourceSeq, TaskTemplateId, TaskTemplateRev and
                // WorkListNo together, so two rows left with the default 0 sequence collide if
                // their other key columns also match.
                if ( _taskTempResourceSeq != value )
                {
                    SetProperty( ref _taskTempResourceSeq, value, "TaskTempResourceSeq" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for TaskTemplateId
        /// </summary>
        /// <remarks>
        /// <para>Unique identity of the task template.</para>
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
                // Mandatory is declared on the column; the setter still accepts null.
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
        /// <para>Revision of the task template.</para>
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
        /// Gets or sets the value for WorkListNo
        /// </summary>
        /// <remarks>
        /// <para>Identifier for the work list. Part of the primary key.</para>
        /// </remarks>
        [Column( Storage="_workListNo" )]
        public long WorkListNo
        {
            get
            {
                return _workListNo;
            }
            set
            {
                // WorkListNo carries no Mandatory flag, but as a non-nullable long it always holds
                // a value, 0 by default.
                if ( _workListNo != value )
                {
                    SetProperty( ref _workListNo, value, "WorkListNo" );
                }
            }
        }
        

    }
}
