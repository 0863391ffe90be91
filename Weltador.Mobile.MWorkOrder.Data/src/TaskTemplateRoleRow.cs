using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Localisation;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Represents the row for the entity TaskTemplateRole
    /// </summary>
    [Table]
    [Index(Name="ix_task_template_role", Columns="TaskTemplateId, TaskTemplateRev, WorkListNo", Unique=true)]
    public class TaskTemplateRoleRow:
        RowBase
    {
        /// <summary>
        /// Backing field names must match the Storage strings in the Column attributes.
        /// </summary>
        private string _description;
        private double? _duration;
        private string _opStatusId;
        private string _remark;
        private string _taskTemplateId;
        private string _taskTemplateRev;
        /// <summary>
        /// The unique index is TaskTemplateId, TaskTemplateRev and WorkListNo, so each work list
        /// holds at most one role row per template revision.
        /// </summary>
        private long _workListNo;

        /// <summary>
        /// Constructs a row
        /// </summary>
        public TaskTemplateRoleRow()
        {
        }


        /// <summary>
        /// Gets or sets the value for Description
        /// </summary>
        /// <remarks>
        /// <para>Description of this PM role in the task.</para>
        /// </remarks>
        [Column( Storage="_description" )]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if ( _description != value )
                {
                    SetProperty( ref _description, value, "Description" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for Duration
        /// </summary>
        /// <remarks>
        /// <para>Time taken to execute the role.</para>
        /// </remarks>
        [Column( Storage="_duration" )]
        public double? Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                if ( _duration != value )
                {
                    SetProperty( ref _duration, value, "Duration" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for OpStatusId
        /// </summary>
        /// <remarks>
        /// <para>Operational status of the role.</para>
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
        /// Gets or sets the value for Remark
        /// </summary>
        /// <remarks>
        /// <para>Additional information about the PM role.</para>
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
        /// Gets or sets the value for TaskTemplateId
        /// </summary>
        /// <remarks>
        /// <para>An identifier used for the task template. Part of the primary key.</para>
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
        /// <para>Revision of the task template. Part of the primary key.</para>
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
                // A fresh row has WorkListNo 0, so two unassigned rows for the same template
                // revision break the unique index.
                if ( _workListNo != value )
                {
                    SetProperty( ref _workListNo, value, "WorkListNo" );
                }
            }
        }
        

    }
}
