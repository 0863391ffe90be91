namespace Weltador.Mobile.MWorkOrder.Data
{
   using System;
   using WelriVio.Data;

   /// <summary>
   /// Represents a mobile work order.
   /// </summary>
   [Table]
   [Index(Name = "ix_mobile_work_order", Columns = "MobileWorkOrderSeq", Unique = true)]
   public class MobileWorkOrderRow : RowBase
   {
      /// <summary>
      /// Every column except the sequence is nullable, so a row can exist before all of its server
      /// fields are known.
      /// </summary>
      private Nullable<Boolean> _addedDownloadedJournalEntry;
      private Nullable<MobileAssignmentType> _assignmentType;
      private Nullable<Int64> _executionInstanceSeq;
      private Nullable<MobileKeepReturn> _keepReturn;
      /// <summary>
      /// MobileWorkOrderSeq is not nullable and is unique by the table index, so two rows must
      /// never share the same value.
      /// </summary>
      private Int64 _mobileWorkOrderSeq;
      private Nullable<FndBoolean> _onHold;
      private String _originatingSystemId;
      private Nullable<FndBoolean> _planningNeeded;
      private Nullable<FndBoolean> _rejected;
      private Nullable<MobileReturnTravel> _returnTravel;
      private Nullable<FndBoolean> _revisit;
      private String _sourceTaskId;
      private Nullable<FndBoolean> _suspend;
      private Nullable<Int64> _taskSeq;
      private String _userId;
      private Nullable<Int64> _woNo;

      /// <summary>
      /// Gets or sets a value indicating whether this work order has been added to the journal downloaded list.
      /// </summary>
      [Column(Storage = "_addedDownloadedJournalEntry")]
      public Nullable<Boolean> AddedDownloadedJournalEntry
      {
         get
         {
            return _addedDownloadedJournalEntry;
         }

         set
         {
            // Lifted equality on nullable values treats null as equal to null and unequal to any
            // value, so clearing a set value still raises a change.
            if (_addedDownloadedJournalEntry != value)
            {
               // The property name passed here must match the property exactly, or listeners bound
               // to it will not see the change.
               SetProperty(ref _addedDownloadedJournalEntry, value, "AddedDownloadedJournalEntry");
            }
         }
      }

      /// <summary>
      /// Gets a value indicating whether this instance is a pool.
      /// </summary>
      /// <value>
      ///   <c>true</c> if this instance is pool; otherwise, <c>false</c>.
      /// </value>
      public Boolean IsPool
      {
         get
         {
            // Both pool kinds count here, so code that only needs to tell PoolKeep apart must test
            // IsPoolKeep as well.
            return AssignmentType == MobileAssignmentType.Pool || AssignmentType == MobileAssignmentType.PoolKeep;
         }
      }

      /// <summary>
      /// Gets a value indicating whether this instance is a pool keep.
      /// </summary>
      /// <value>
      ///   <c>true</c> if this instance is pool keep; otherwise, <c>false</c>.
      /// </value>
      public Boolean IsPoolKeep
      {
         get
         {
            // Neither IsPool nor IsPoolKeep raises a change notification of its own, so bindings
            // to them do not refresh when AssignmentType changes.
            return AssignmentType == MobileAssignmentType.PoolKeep;
         }
      }

      /// <summary>
      /// Gets or sets the assignment type.
      /// </summary>
      [Column(Storage = "_assignmentType")]
      public Nullable<MobileAssignmentType> AssignmentType
      {
         get
         {
            return _assignmentType;
         }

         set
         {
            // The equality check runs before SetProperty so that assigning an unchanged value does
            // not raise a change notification.
            if (_assignmentType != value)
            {
               SetProperty(ref _assignmentType, value, "AssignmentType");
            }
         }
      }

      /// <summary>
      /// Gets or sets the execution instance seq.
      /// </summary>
      [Column(Storage = "_executionInstanceSeq")]
      public Nullable<Int64> ExecutionInstanceSeq
      {
         get
         {
            return _executionInstanceSeq;
         }

         set
         {
            if (_executionInstanceSeq != value)
            {
               SetProperty(ref _executionInstanceSeq, value, "ExecutionInstanceSeq");
            }
         }
      }

      /// <summary>
      /// Gets or sets the keep return.
      /// </summary>
      [Column(Storage = "_keepReturn")]
      public Nullable<MobileKeepReturn> KeepReturn
      {
         get
         {
            return _keepReturn;
         }

         set
         {
            if (_keepReturn != value)
            {
               SetProperty(ref _keepReturn, value, "KeepReturn");
            }
         }
      }

      /// <summary>
      /// Gets or sets the mobile work order seq.
      /// </summary>
      [Column(Storage = "_mobileWorkOrderSeq")]
      public Int64 MobileWorkOrderSeq
      {
         get
         {
            return _mobileWorkOrderSeq;
         }

         set
         {
            // A new row starts at zero here, so every unsaved row would clash on the unique index
            // until it is given a value.
            if (_mobileWorkOrderSeq != value)
            {
               SetProperty(ref _mobileWorkOrderSeq, value, "MobileWorkOrderSeq");
            }
         }
      }

      /// <summary>
      /// Gets or sets on hold.
      /// </summary>
      [Column(Storage = "_onHold")]
      public Nullable<FndBoolean> OnHold
      {
         get
         {
            return _onHold;
         }

         set
         {
            // OnHold holds a three-state value: a null value is distinct from either flag value
            // and must be handled apart from both.
            if (_onHold != value)
            {
               SetProperty(ref _onHold, value, "OnHold");
            }
         }
      }

      /// <summary>
      /// Gets or sets the originating system id.
      /// </summary>
      [Column(Storage = "_originatingSystemId")]
      public String OriginatingSystemId
      {
         get
         {
            return _originatingSystemId;
         }

         set
         {
            // String inequality compares contents, not references, so assigning an equal string
            // built elsewhere raises no change.
            if (_originatingSystemId != value)
            {
               SetProperty(ref _originatingSystemId, value, "OriginatingSystemId");
            }
         }
      }

      /// <summary>
      /// Gets or sets planning needed.
      /// </summary>
      [Column(Storage = "_planningNeeded")]
      public Nullable<FndBoolean> PlanningNeeded
      {
         get
         {
            return _planningNeeded;
         }

         set
         {
            if (_planningNeeded != value)
            {
               SetProperty(ref _planningNeeded, value, "PlanningNeeded");
            }
         }
      }

      /// <summary>
      /// Gets or sets the rejected.
      /// </summary>
      [Column(Storage = "_rejected")]
      public Nullable<FndBoolean> Rejected
      {
         get
         {
            return _rejected;
         }

         set
         {
            if (_rejected != value)
            {
               SetProperty(ref _rejected, value, "Rejected");
            }
         }
      }

      /// <summary>
      /// Gets or sets return travel.
      /// </summary>
      [Column(Storage = "_returnTravel")]
      public Nullable<MobileReturnTravel> ReturnTravel
      {
         get
         {
            return _returnTravel;
         }

         set
         {
            if (_returnTravel != value)
            {
               // The name given here must stay in step with the property name, since it is passed
               // as a literal and not checked by the compiler.
               SetProperty(ref _returnTravel, value, "ReturnTravel");
            }
         }
      }

      /// <summary>
      /// Gets or sets the revisit.
      /// </summary>
      [Column(Storage = "_revisit")]
      public Nullable<FndBoolean> Revisit
      {
         get
         {
            return _revisit;
         }

         set
         {
            if (_revisit != value)
            {
               SetProperty(ref _revisit, value, "Revisit");
            }
         }
      }

      /// <summary>
      /// Gets or sets the source task id.
      /// </summary>
      [Column(Storage = "_sourceTaskId")]
      public String SourceTaskId
      {
         get
         {
            return _sourceTaskId;
         }

         set
         {
            if (_sourceTaskId != value)
            {
               SetProperty(ref _sourceTaskId, value, "SourceTaskId");
            }
         }
      }

      /// <summary>
      /// Gets or sets the suspend.
      /// </summary>
      [Column(Storage = "_suspend")]
      public Nullable<FndBoolean> Suspend
      {
         get
         {
            return _suspend;
         }

         set
         {
            // Suspend, like OnHold, may be null, so checks against one flag value do not cover the
            // unset case.
            if (_suspend != value)
            {
               SetProperty(ref _suspend, value, "Suspend");
            }
         }
      }

      /// <summary>
      /// Gets or sets the task seq.
      /// </summary>
      [Column(Storage = "_taskSeq")]
      public Nullable<Int64> TaskSeq
      {
         get
         {
            return _taskSeq;
         }

         set
         {
            if (_taskSeq != value)
            {
               SetProperty(ref _taskSeq, value, "TaskSeq");
            }
         }
      }

      /// <summary>
      /// Gets or sets the user id.
      /// </summary>
      [Column(Storage = "_userId")]
      public String UserId
      {
         get
         {
            return _userId;
         }

         set
         {
            if (_userId != value)
            {
               SetProperty(ref _userId, value, "UserId");
            }
         }
      }

      /// <summary>
      /// Gets or sets the wo no.
      /// </summary>
      [Column(Storage = "_woNo")]
      public Nullable<Int64> WoNo
      {
         get
         {
            return _woNo;
         }

         set
         {
            if (_woNo != value)
            {
               SetProperty(ref _woNo, value, "WoNo");
            }
         }
      }
   }
}
