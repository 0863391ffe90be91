/*
 * Holds one table row with planned and actual start and finish times, the ActualConnectionType,
 * ActualObjConnLuName and ActualObjConnRowkey strings, a description, two state strings (Rowstate
 * and State), cancel and incompletion causes, and an optional WoNo. Every property reads its
 * private field directly. Every setter calls the inherited RowBase.SetProperty, passing the field
 * by ref and the property name, only when != says the new value differs. The table attributes
 * declare a unique index over ExecutionInstanceSeq and TaskSeq, so that pair identifies a row.
 */
using WelriVio.Data;
using System;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// The index Columns string names the key by property name, not by field name, so it has to
	/// follow any rename of ExecutionInstanceSeq or TaskSeq.
	/// </summary>
	[Table]
	[Index(Name = "ix_mobile_object_ei", Columns = "ExecutionInstanceSeq, TaskSeq", Unique = true)]
	public class MobileObjectEiRow : RowBase
	{
		private String _actualConnectionType;
		private DateTime? _actualFinish;
		private String _actualObjConnLuName;
		private String _actualObjConnRowkey;
		private DateTime? _actualStart;
		private String _cancelCause;
		private String _description;
		/// <summary>
		/// This is Int64, not Int64?, so a new row reads 0 here until it is assigned. Together with
		/// TaskSeq it must be distinct for each row, so two rows both left at 0 and 0 would share a
		/// key.
		/// </summary>
		private Int64 _executionInstanceSeq;
		private String _incompletionCause;
		private DateTime? _plannedFinish;
		private DateTime? _plannedStart;
		private String _rowstate;
		private String _state;
		private Int64 _taskSeq;
		private Int64? _woNo;

		[Column(Storage="_actualConnectionType")]
		public String ActualConnectionType
		{
			get { return this._actualConnectionType; }
			set
			{
				// String != compares ordinally and by case: changing "open" to "Open" counts as a
				// change and calls SetProperty, while assigning an equal string does not. Null and
				// the empty string count as different.
				if (this._actualConnectionType != value)
				{
					base.SetProperty(ref this._actualConnectionType, value, "ActualConnectionType");
				}
			}
		}

		[Column(Storage="_actualFinish")]
		public DateTime? ActualFinish
		{
			get { return this._actualFinish; }
			set
			{
				// DateTime equality compares ticks only, so a value with the same ticks but a
				// different Kind is treated as unchanged and the stored Kind is kept.
				if (this._actualFinish != value)
				{
					base.SetProperty(ref this._actualFinish, value, "ActualFinish");
				}
			}
		}

		[Column(Storage="_actualObjConnLuName")]
		public String ActualObjConnLuName
		{
			get { return this._actualObjConnLuName; }
			set
			{
				if (this._actualObjConnLuName != value)
				{
					base.SetProperty(ref this._actualObjConnLuName, value, "ActualObjConnLuName");
				}
			}
		}

		[Column(Storage="_actualObjConnRowkey")]
		public String ActualObjConnRowkey
		{
			get { return this._actualObjConnRowkey; }
			set
			{
				if (this._actualObjConnRowkey != value)
				{
					base.SetProperty(ref this._actualObjConnRowkey, value, "ActualObjConnRowkey");
				}
			}
		}

		[Column(Storage="_actualStart")]
		public DateTime? ActualStart
		{
			get { return this._actualStart; }
			set
			{
				if (this._actualStart != value)
				{
					base.SetProperty(ref this._actualStart, value, "ActualStart");
				}
			}
		}

		[Column(Storage="_cancelCause")]
		public String CancelCause
		{
			get { return this._cancelCause; }
			set
			{
				if (this._cancelCause != value)
				{
					base.SetProperty(ref this._cancelCause, value, "CancelCause");
				}
			}
		}

		[Column(Storage="_description")]
		public String Description
		{
			get { return this._description; }
			set
			{
				if (this._description != value)
				{
					base.SetProperty(ref this._description, value, "Description");
				}
			}
		}

		[Column(Storage="_executionInstanceSeq")]
		public Int64 ExecutionInstanceSeq
		{
			get { return this._executionInstanceSeq; }
			set
			{
				// On a fresh row, setting 0 matches the default value, so no SetProperty call is
				// made.
				if (this._executionInstanceSeq != value)
				{
					base.SetProperty(ref this._executionInstanceSeq, value, "ExecutionInstanceSeq");
				}
			}
		}

		[Column(Storage="_incompletionCause")]
		public String IncompletionCause
		{
			get { return this._incompletionCause; }
			set
			{
				if (this._incompletionCause != value)
				{
					base.SetProperty(ref this._incompletionCause, value, "IncompletionCause");
				}
			}
		}

		[Column(Storage="_plannedFinish")]
		public DateTime? PlannedFinish
		{
			get { return this._plannedFinish; }
			set
			{
				if (this._plannedFinish != value)
				{
					base.SetProperty(ref this._plannedFinish, value, "PlannedFinish");
				}
			}
		}

		[Column(Storage="_plannedStart")]
		public DateTime? PlannedStart
		{
			get { return this._plannedStart; }
			set
			{
				if (this._plannedStart != value)
				{
					base.SetProperty(ref this._plannedStart, value, "PlannedStart");
				}
			}
		}

		[Column(Storage="_rowstate")]
		public String Rowstate
		{
			get { return this._rowstate; }
			set
			{
				if (this._rowstate != value)
				{
					base.SetProperty(ref this._rowstate, value, "Rowstate");
				}
			}
		}

		[Column(Storage="_state")]
		public String State
		{
			get { return this._state; }
			set
			{
				if (this._state != value)
				{
					base.SetProperty(ref this._state, value, "State");
				}
			}
		}

		[Column(Storage="_taskSeq")]
		public Int64 TaskSeq
		{
			get { return this._taskSeq; }
			set
			{
				if (this._taskSeq != value)
				{
					base.SetProperty(ref this._taskSeq, value, "TaskSeq");
				}
			}
		}

		[Column(Storage="_woNo")]
		public Int64? WoNo
		{
			get { return this._woNo; }
			set
			{
				// Lifted != on Int64? treats null to null as no change, while null to 42 or 42 to
				// null is a change.
				if (this._woNo != value)
				{
					base.SetProperty(ref this._woNo, value, "WoNo");
				}
			}
		}
	}
}
