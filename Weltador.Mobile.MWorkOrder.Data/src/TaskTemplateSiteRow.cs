using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Localisation;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Represents the row for the entity TaskTemplateSite
    /// </summary>
    [Table]
    [Index(Name="ix_task_template_site", Columns="Contract, TaskTemplateId, TaskTemplateRev", Unique=true)]
    public class TaskTemplateSiteRow:
        RowBase
    {
        /// <summary>
        /// Backing field names must match the Storage strings in the Column attributes.
        /// </summary>
        private string _calendarId;
        private string _company;
        /// <summary>
        /// Contract, TaskTemplateId and TaskTemplateRev form the unique index
        /// ix_task_template_site, allowing one row per site for each template revision.
        /// </summary>
        private string _contract;
        private string _errorDescr;
        private string _orgCode;
        private string _signId;
        private string _state;
        private string _taskTemplateId;
        private string _taskTemplateRev;

        /// <summary>
        /// Constructs a row
        /// </summary>
        public TaskTemplateSiteRow()
        {
        }


        /// <summary>
        /// Gets or sets the value for CalendarId
        /// </summary>
        /// <remarks>
        /// <para>ID of the company calendar used for calendar based maintenance.</para>
        /// </remarks>
        [Column( Storage="_calendarId" )]
        public string CalendarId
        {
            get
            {
                return _calendarId;
            }
            set
            {
                if ( _calendarId != value )
                {
                    SetProperty( ref _calendarId, value, "CalendarId" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for Company
        /// </summary>
        /// <remarks>
        /// <para>Defines in the context of which company the task is defined.</para>
        /// </remarks>
        [Column( Storage="_company" )]
        public string Company
        {
            get
            {
                return _company;
            }
            set
            {
                if ( _company != value )
                {
                    SetProperty( ref _company, value, "Company" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for Contract
        /// </summary>
        /// <remarks>
        /// <para>Plant in which task has been specified. Part of the primary key.</para>
        /// </remarks>
        [Column( Storage="_contract", Mandatory=true  )]
        public string Contract
        {
            get
            {
                return _contract;
            }
            set
            {
                // String comparison is ordinal, so site codes that differ only in case count as a
                // change here and as different keys in the index.
                if ( _contract != value )
                {
                    SetProperty( ref _contract, value, "Contract" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for ErrorDescr
        /// </summary>
        /// <remarks>
        /// <para>Defines the error descriptor for the task.</para>
        /// </remarks>
        [Column( Storage="_errorDescr" )]
        public string ErrorDescr
        {
            get
            {
                return _errorDescr;
            }
            set
            {
                if ( _errorDescr != value )
                {
                    SetProperty( ref _errorDescr, value, "ErrorDescr" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for OrgCode
        /// </summary>
        /// <remarks>
        /// <para>Identifier for the design group.</para>
        /// </remarks>
        [Column( Storage="_orgCode" )]
        public string OrgCode
        {
            get
            {
                return _orgCode;
            }
            set
            {
                if ( _orgCode != value )
                {
                    SetProperty( ref _orgCode, value, "OrgCode" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for SignId
        /// </summary>
        /// <remarks>
        /// <para>Identifier of the person initiating the task.</para>
        /// </remarks>
        [Column( Storage="_signId" )]
        public string SignId
        {
            get
            {
                return _signId;
            }
            set
            {
                if ( _signId != value )
                {
                    SetProperty( ref _signId, value, "SignId" );
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value for State
        /// </summary>
        /// <remarks>
        /// <para>Current state of the task.</para>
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
                // Unlike State on the template row, no allowed values are listed here; any string
                // is stored as given.
                if ( _state != value )
                {
                    SetProperty( ref _state, value, "State" );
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
        

    }
}
