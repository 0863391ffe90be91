using System;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// Class used to represent a row in a <see cref="JtExecutionInstanceRow"/>
   /// </summary>
   [WelriVio.Data.Index( Name = "ix_jt_execution_instance", Columns = "ExecutionInstanceSeq, TaskSeq", Unique = true )]
   [WelriVio.Data.Table]
   public class JtExecutionInstanceRow: WelriVio.Data.RowBase
   {
      /// <summary>
      /// Converts current row to an instance of <see cref="Weltador.Mobile.MWorkOrder.Data.NavParams.EIKey"/>
      /// </summary>
      public EIKey ToKey()
      {
         // The key is built from the two columns of the unique index ix_jt_execution_instance. It
         // reads the current field values, so a key taken before either value changes no longer
         // matches the row.
         return new EIKey( ExecutionInstanceSeq, TaskSeq );
      }

      /// <summary>
      /// Stores data for property <see cref="AllocatedFinish"/>
      /// </summary>
      private DateTime? _allocatedFinish;
      /// <summary>
      /// Gets or sets the value of Allocated Finish
      /// </summary>
      [WelriVio.Data.Column( Storage = "_allocatedFinish" )]
      public DateTime? AllocatedFinish
      {
         get { return _allocatedFinish; }
         // DateTime? equality compares Ticks only and ignores Kind. Re-assigning the same instant
         // as UTC when it was stored as local time, with equal ticks, is therefore skipped.
         set { if( _allocatedFinish != value ) SetProperty<DateTime?>( ref _allocatedFinish, value, "AllocatedFinish" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="AllocatedHours"/>
      /// </summary>
      private double? _allocatedHours;
      /// <summary>
      /// Gets or sets the value of Allocated Hours
      /// </summary>
      [WelriVio.Data.Column( Storage = "_allocatedHours" )]
      public double? AllocatedHours
      {
         get { return _allocatedHours; }
         // The hours are stored on their own and are not derived from AllocatedStart or
         // AllocatedFinish, so the three values can disagree.
         set { if( _allocatedHours != value ) SetProperty<double?>( ref _allocatedHours, value, "AllocatedHours" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="AllocatedStart"/>
      /// </summary>
      private DateTime? _allocatedStart;
      /// <summary>
      /// Gets or sets the value of Allocated Start
      /// </summary>
      [WelriVio.Data.Column( Storage = "_allocatedStart" )]
      public DateTime? AllocatedStart
      {
         get { return _allocatedStart; }
         // Nothing here requires AllocatedStart to come before AllocatedFinish. Each setter checks
         // only its own field.
         set { if( _allocatedStart != value ) SetProperty<DateTime?>( ref _allocatedStart, value, "AllocatedStart" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="AssignmentFinish"/>
      /// </summary>
      private DateTime? _assignmentFinish;
      /// <summary>
      /// Gets or sets the value of Assignment Finish
      /// </summary>
      [WelriVio.Data.Column( Storage = "_assignmentFinish" )]
      public DateTime? AssignmentFinish
      {
         get { return _assignmentFinish; }
         set { if( _assignmentFinish != value ) SetProperty<DateTime?>( ref _assignmentFinish, value, "AssignmentFinish" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="AssignmentStart"/>
      /// </summary>
      private DateTime? _assignmentStart;
      /// <summary>
      /// Gets or sets the value of Assignment Start
      /// </summary>
      [WelriVio.Data.Column( Storage = "_assignmentStart" )]
      public DateTime? AssignmentStart
      {
         get { return _assignmentStart; }
         set { if( _assignmentStart != value ) SetProperty<DateTime?>( ref _assignmentStart, value, "AssignmentStart" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="CancelCause"/>
      /// </summary>
      private string _cancelCause;
      /// <summary>
      /// Gets or sets the value of Cancel Cause
      /// </summary>
      [WelriVio.Data.Column( Storage = "_cancelCause" )]
      public string CancelCause
      {
         get { return _cancelCause; }
         // CancelCause and IncompletionCause are independent strings. Setting one does not clear
         // the other.
         set { if( _cancelCause != value ) SetProperty<string>( ref _cancelCause, value, "CancelCause" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="CancelCommnet"/>
      /// </summary>
      private string _cancelCommnet;
      /// <summary>
      /// Gets or sets the value of Cancel Commnet
      /// </summary>
      [WelriVio.Data.Column( Storage = "_cancelCommnet" )]
      public string CancelCommnet
      {
         get { return _cancelCommnet; }
         // The property name is spelled exactly like the column and is passed as the change name.
         // Renaming it alone would break anything bound to this name.
         set { if( _cancelCommnet != value ) SetProperty<string>( ref _cancelCommnet, value, "CancelCommnet" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="CreatedBy"/>
      /// </summary>
      private string _createdBy;
      /// <summary>
      /// Gets or sets the value of Created By
      /// </summary>
      [WelriVio.Data.Column( Storage = "_createdBy" )]
      public string CreatedBy
      {
         get { return _createdBy; }
         set { if( _createdBy != value ) SetProperty<string>( ref _createdBy, value, "CreatedBy" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="CreatedDate"/>
      /// </summary>
      private DateTime? _createdDate;
      /// <summary>
      /// Gets or sets the value of Created Date
      /// </summary>
      [WelriVio.Data.Column( Storage = "_createdDate" )]
      public DateTime? CreatedDate
      {
         get { return _createdDate; }
         set { if( _createdDate != value ) SetProperty<DateTime?>( ref _createdDate, value, "CreatedDate" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="DownloadedDate"/>
      /// </summary>
      private DateTime? _downloadedDate;
      /// <summary>
      /// Gets or sets the value of Downloaded Date
      /// </summary>
      [WelriVio.Data.Column( Storage = "_downloadedDate" )]
      public DateTime? DownloadedDate
      {
         get { return _downloadedDate; }
         set { if( _downloadedDate != value ) SetProperty<DateTime?>( ref _downloadedDate, value, "DownloadedDate" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="ExecutionInstanceSeq"/>
      /// </summary>
      private long _executionInstanceSeq;
      /// <summary>
      /// Gets or sets the value of Execution Instance Seq
      /// </summary>
      [WelriVio.Data.Column( Storage = "_executionInstanceSeq" )]
      public long ExecutionInstanceSeq
      {
         get { return _executionInstanceSeq; }
         // ExecutionInstanceSeq is one of the two columns of the unique index and feeds ToKey. A
         // new row starts at 0, so set it before the row is stored or used as a key.
         set { if( _executionInstanceSeq != value ) SetProperty<long>( ref _executionInstanceSeq, value, "ExecutionInstanceSeq" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="FixedResource"/>
      /// </summary>
      private FndBoolean? _fixedResource;
      /// <summary>
      /// Gets or sets the value of Fixed Resource
      /// </summary>
      [WelriVio.Data.Column( Storage = "_fixedResource" )]
      public FndBoolean? FixedResource
      {
         get { return _fixedResource; }
         // FndBoolean? has three states. Null is distinct from either member, and moving from null
         // to a member counts as a change.
         set { if( _fixedResource != value ) SetProperty<FndBoolean?>( ref _fixedResource, value, "FixedResource" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="FixedStart"/>
      /// </summary>
      private DateTime? _fixedStart;
      /// <summary>
      /// Gets or sets the value of Fixed Start
      /// </summary>
      [WelriVio.Data.Column( Storage = "_fixedStart" )]
      public DateTime? FixedStart
      {
         get { return _fixedStart; }
         set { if( _fixedStart != value ) SetProperty<DateTime?>( ref _fixedStart, value, "FixedStart" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="FollowOn"/>
      /// </summary>
      private FndBoolean? _followOn;
      /// <summary>
      /// Gets or sets the value of Follow On
      /// </summary>
      [WelriVio.Data.Column( Storage = "_followOn" )]
      public FndBoolean? FollowOn
      {
         get { return _followOn; }
         set { if( _followOn != value ) SetProperty<FndBoolean?>( ref _followOn, value, "FollowOn" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="IncompletionCause"/>
      /// </summary>
      private string _incompletionCause;
      /// <summary>
      /// Gets or sets the value of Incompletion Cause
      /// </summary>
      [WelriVio.Data.Column( Storage = "_incompletionCause" )]
      public string IncompletionCause
      {
         get { return _incompletionCause; }
         set { if( _incompletionCause != value ) SetProperty<string>( ref _incompletionCause, value, "IncompletionCause" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="IncompletionCommnet"/>
      /// </summary>
      private string _incompletionCommnet;
      /// <summary>
      /// Gets or sets the value of Incompletion Commnet
      /// </summary>
      [WelriVio.Data.Column( Storage = "_incompletionCommnet" )]
      public string IncompletionCommnet
      {
         get { return _incompletionCommnet; }
         set { if( _incompletionCommnet != value ) SetProperty<string>( ref _incompletionCommnet, value, "IncompletionCommnet" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="Objevents"/>
      /// </summary>
      private string _objevents;
      /// <summary>
      /// Gets or sets the value of Objevents
      /// </summary>
      [WelriVio.Data.Column( Storage = "_objevents" )]
      public string Objevents
      {
         get { return _objevents; }
         // This is a free string kept apart from Objstate. Changing Objstate does not update it.
         set { if( _objevents != value ) SetProperty<string>( ref _objevents, value, "Objevents" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="Objstate"/>
      /// </summary>
      private JtExecutionInstanceStates? _objstate;
      /// <summary>
      /// Gets or sets the value of Objstate
      /// </summary>
      [WelriVio.Data.Column( Storage = "_objstate" )]
      public JtExecutionInstanceStates? Objstate
      {
         get { return _objstate; }
         // Objstate is a typed nullable enum, while State below is a plain string. The two are
         // separate columns and are not kept in step here.
         set { if( _objstate != value ) SetProperty<JtExecutionInstanceStates?>( ref _objstate, value, "Objstate" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="OrganizationSite"/>
      /// </summary>
      private string _organizationSite;
      /// <summary>
      /// Gets or sets the value of Organization Site
      /// </summary>
      [WelriVio.Data.Column( Storage = "_organizationSite" )]
      public string OrganizationSite
      {
         get { return _organizationSite; }
         set { if( _organizationSite != value ) SetProperty<string>( ref _organizationSite, value, "OrganizationSite" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="ResourceActAllocSeq"/>
      /// </summary>
      private long? _resourceActAllocSeq;
      /// <summary>
      /// Gets or sets the value of Resource Act Alloc Seq
      /// </summary>
      [WelriVio.Data.Column( Storage = "_resourceActAllocSeq" )]
      public long? ResourceActAllocSeq
      {
         get { return _resourceActAllocSeq; }
         // ResourceActAllocSeq is long? but ResourceActivitySeq below is double?. Compare them
         // carefully, because double loses precision beyond 2^53.
         set { if( _resourceActAllocSeq != value ) SetProperty<long?>( ref _resourceActAllocSeq, value, "ResourceActAllocSeq" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="ResourceActivitySeq"/>
      /// </summary>
      private double? _resourceActivitySeq;
      /// <summary>
      /// Gets or sets the value of Resource Activity Seq
      /// </summary>
      [WelriVio.Data.Column( Storage = "_resourceActivitySeq" )]
      public double? ResourceActivitySeq
      {
         get { return _resourceActivitySeq; }
         set { if( _resourceActivitySeq != value ) SetProperty<double?>( ref _resourceActivitySeq, value, "ResourceActivitySeq" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="ResourceId"/>
      /// </summary>
      private string _resourceId;
      /// <summary>
      /// Gets or sets the value of Resource Id
      /// </summary>
      [WelriVio.Data.Column( Storage = "_resourceId" )]
      public string ResourceId
      {
         get { return _resourceId; }
         set { if( _resourceId != value ) SetProperty<string>( ref _resourceId, value, "ResourceId" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="ResourceDescription"/>
      /// </summary>
      private string _resourceDescription;
      /// <summary>
      /// Gets or sets the value of Resource Description
      /// </summary>
      [WelriVio.Data.Column( Storage = "_resourceDescription" )]
      public string ResourceDescription
      {
         get { return _resourceDescription; }
         set { if( _resourceDescription != value ) SetProperty<string>( ref _resourceDescription, value, "ResourceDescription" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="ServiceGroup"/>
      /// </summary>
      private FndBoolean? _serviceGroup;
      /// <summary>
      /// Gets or sets whether the resource is a service group rather than a person
      /// </summary>
      [WelriVio.Data.Column( Storage = "_serviceGroup" )]
      public FndBoolean? ServiceGroup
      {
         get { return _serviceGroup; }
         set { if( _serviceGroup != value ) SetProperty<FndBoolean?>( ref _serviceGroup, value, "ServiceGroup" ); }
      }

      /// <summary>
      /// True when the resource is a service group; not stored.
      /// </summary>
      public bool IsServiceGroup => ServiceGroup == FndBoolean.True;

      /// <summary>
      /// Stores data for property <see cref="ResourceSeq"/>
      /// </summary>
      private long? _resourceSeq;
      /// <summary>
      /// Gets or sets the value of Resource Seq
      /// </summary>
      [WelriVio.Data.Column( Storage = "_resourceSeq" )]
      public long? ResourceSeq
      {
         get { return _resourceSeq; }
         set { if( _resourceSeq != value ) SetProperty<long?>( ref _resourceSeq, value, "ResourceSeq" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="SentDate"/>
      /// </summary>
      private DateTime? _sentDate;
      /// <summary>
      /// Gets or sets the value of Sent Date
      /// </summary>
      [WelriVio.Data.Column( Storage = "_sentDate" )]
      public DateTime? SentDate
      {
         get { return _sentDate; }
         set { if( _sentDate != value ) SetProperty<DateTime?>( ref _sentDate, value, "SentDate" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="State"/>
      /// </summary>
      private string _state;
      /// <summary>
      /// Gets or sets the value of State
      /// </summary>
      [WelriVio.Data.Column( Storage = "_state" )]
      public string State
      {
         get { return _state; }
         // State is stored independently of Objstate, so each one must be set if both should
         // agree.
         set { if( _state != value ) SetProperty<string>( ref _state, value, "State" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="TaskLeader"/>
      /// </summary>
      private FndBoolean? _taskLeader;
      /// <summary>
      /// Gets or sets the value of Task Leader
      /// </summary>
      [WelriVio.Data.Column( Storage = "_taskLeader" )]
      public FndBoolean? TaskLeader
      {
         get { return _taskLeader; }
         set { if( _taskLeader != value ) SetProperty<FndBoolean?>( ref _taskLeader, value, "TaskLeader" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="TaskResourceSeq"/>
      /// </summary>
      private long? _taskResourceSeq;
      /// <summary>
      /// Gets or sets the value of Task Resource Seq
      /// </summary>
      [WelriVio.Data.Column( Storage = "_taskResourceSeq" )]
      public long? TaskResourceSeq
      {
         get { return _taskResourceSeq; }
         set { if( _taskResourceSeq != value ) SetProperty<long?>( ref _taskResourceSeq, value, "TaskResourceSeq" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="TaskSeq"/>
      /// </summary>
      private long _taskSeq;
      /// <summary>
      /// Gets or sets the value of Task Seq
      /// </summary>
      [WelriVio.Data.Column( Storage = "_taskSeq" )]
      public long TaskSeq
      {
         get { return _taskSeq; }
         // TaskSeq is not nullable here and is the second column of the unique index and of ToKey.
         // The default 0 is a valid long, so an unset row still produces a key.
         set { if( _taskSeq != value ) SetProperty<long>( ref _taskSeq, value, "TaskSeq" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="TimeToCompleteUpdated"/>
      /// </summary>
      private DateTime? _timeToCompleteUpdated;
      /// <summary>
      /// Gets or sets the value of Time To Complete Updated
      /// </summary>
      [WelriVio.Data.Column( Storage = "_timeToCompleteUpdated" )]
      public DateTime? TimeToCompleteUpdated
      {
         get { return _timeToCompleteUpdated; }
         set { if( _timeToCompleteUpdated != value ) SetProperty<DateTime?>( ref _timeToCompleteUpdated, value, "TimeToCompleteUpdated" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="TimeToCompletion"/>
      /// </summary>
      private double? _timeToCompletion;
      /// <summary>
      /// Gets or sets the value of Time To Completion
      /// </summary>
      [WelriVio.Data.Column( Storage = "_timeToCompletion" )]
      public double? TimeToCompletion
      {
         get { return _timeToCompletion; }
         // TimeToCompletion and TimeToCompleteUpdated are separate fields. Setting the amount does
         // not stamp the update time.
         set { if( _timeToCompletion != value ) SetProperty<double?>( ref _timeToCompletion, value, "TimeToCompletion" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="VisitId"/>
      /// </summary>
      private long? _visitId;
      /// <summary>
      /// Gets or sets the value of Visit Id
      /// </summary>
      [WelriVio.Data.Column( Storage = "_visitId" )]
      public long? VisitId
      {
         get { return _visitId; }
         set { if( _visitId != value ) SetProperty<long?>( ref _visitId, value, "VisitId" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="WorkFinish"/>
      /// </summary>
      private DateTime? _workFinish;
      /// <summary>
      /// Gets or sets the value of Work Finish
      /// </summary>
      [WelriVio.Data.Column( Storage = "_workFinish" )]
      public DateTime? WorkFinish
      {
         get { return _workFinish; }
         set { if( _workFinish != value ) SetProperty<DateTime?>( ref _workFinish, value, "WorkFinish" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="WorkStart"/>
      /// </summary>
      private DateTime? _workStart;
      /// <summary>
      /// Gets or sets the value of Work Start
      /// </summary>
      [WelriVio.Data.Column( Storage = "_workStart" )]
      public DateTime? WorkStart
      {
         get { return _workStart; }
         set { if( _workStart != value ) SetProperty<DateTime?>( ref _workStart, value, "WorkStart" ); }
      }
   }
}
