/*
 * Holds one table row for a time transaction reported against a task. It carries quantity and
 * unit, overhead and total cost, employee, company, site and organization fields, resource
 * references, authorization and creation stamps, and state data. Every property reads its private
 * field, and its setter calls the inherited SetProperty, passing the field by ref and the property
 * name, only when != finds a change. TaskSeq, ExecutionInstanceSeq and the resource sequence
 * numbers are nullable here, and TransactionId is the only unique key. Objstate holds a
 * MobileTaskTimeStates? value while State and Objevents are plain strings, and this class keeps no
 * link among the three.
 */
using WelriVio.Data;
using System;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// TransactionId alone is unique. As a non-nullable Int64 it reads 0 until set, so two rows
	/// both left at 0 would share a key.
	/// </summary>
	[Table]
	[Index(Name = "ix_mobile_task_time", Columns = "TransactionId", Unique = true)]
	public class MobileTaskTimeRow : RowBase
	{
		private String _authorizedBy;
		private DateTime? _authorizedDate;
		private String _company;
		private String _costCategoryId;
		private String _createdBy;
		private DateTime? _createdDate;
		private JtTaskDemandType? _demandType;
		private String _employeeId;
		/// <summary>
		/// This is Int64? here, so a time row may leave ExecutionInstanceSeq null, unlike
		/// MobileObjectEiRow, where it is a non-nullable key column.
		/// </summary>
		private Int64? _executionInstanceSeq;
		private String _objevents;
		private MobileTaskTimeStates? _objstate;
		/// <summary>
		/// This holds a nullable JtTaskTransactionType value; in the setter, null to null is not a
		/// change.
		/// </summary>
		private JtTaskTransactionType? _orderNo;
		private String _organizationId;
		private String _organizationSite;
		/// <summary>
		/// OverheadCost, Quantity and TotalCost are stored independently; nothing here computes
		/// TotalCost from Quantity or from the other cost.
		/// </summary>
		private Double? _overheadCost;
		private Double? _quantity;
		private String _reportComment;
		private Int64? _resourceGroupSeq;
		private Int64? _resourceSeq;
		private String _site;
		private String _state;
		private Int64? _taskResourceSeq;
		private Int64? _taskSeq;
		private String _timeTypeId;
		private Double? _totalCost;
		private DateTime? _transactionDate;
		private Int64 _transactionId;
		private String _unitCode;

		[Column(Storage="_authorizedBy")]
		public String AuthorizedBy
		{
			get { return this._authorizedBy; }
			set
			{
				if (this._authorizedBy != value)
				{
					base.SetProperty(ref this._authorizedBy, value, "AuthorizedBy");
				}
			}
		}

		[Column(Storage="_authorizedDate")]
		public DateTime? AuthorizedDate
		{
			get { return this._authorizedDate; }
			set
			{
				// DateTime equality ignores Kind, so an AuthorizedDate with equal ticks but a
				// different Kind is treated as unchanged and the stored Kind remains.
				if (this._authorizedDate != value)
				{
					base.SetProperty(ref this._authorizedDate, value, "AuthorizedDate");
				}
			}
		}

		[Column(Storage="_company")]
		public String Company
		{
			get { return this._company; }
			set
			{
				// String != is ordinal and case-sensitive: changing "abc" to "ABC" calls
				// SetProperty, while null and "" count as different.
				if (this._company != value)
				{
					base.SetProperty(ref this._company, value, "Company");
				}
			}
		}

		[Column(Storage="_costCategoryId")]
		public String CostCategoryId
		{
			get { return this._costCategoryId; }
			set
			{
				if (this._costCategoryId != value)
				{
					base.SetProperty(ref this._costCategoryId, value, "CostCategoryId");
				}
			}
		}

		[Column(Storage="_createdBy")]
		public String CreatedBy
		{
			get { return this._createdBy; }
			set
			{
				if (this._createdBy != value)
				{
					base.SetProperty(ref this._createdBy, value, "CreatedBy");
				}
			}
		}

		[Column(Storage="_createdDate")]
		public DateTime? CreatedDate
		{
			get { return this._createdDate; }
			set
			{
				if (this._createdDate != value)
				{
					base.SetProperty(ref this._createdDate, value, "CreatedDate");
				}
			}
		}

		[Column(Storage="_demandType")]
		public JtTaskDemandType? DemandType
		{
			get { return this._demandType; }
			set
			{
				if (this._demandType != value)
				{
					base.SetProperty(ref this._demandType, value, "DemandType");
				}
			}
		}

		[Column(Storage="_employeeId")]
		public String EmployeeId
		{
			get { return this._employeeId; }
			set
			{
				if (this._employeeId != value)
				{
					base.SetProperty(ref this._employeeId, value, "EmployeeId");
				}
			}
		}

		[Column(Storage="_executionInstanceSeq")]
		public Int64? ExecutionInstanceSeq
		{
			get { return this._executionInstanceSeq; }
			set
			{
				if (this._executionInstanceSeq != value)
				{
					base.SetProperty(ref this._executionInstanceSeq, value, "ExecutionInstanceSeq");
				}
			}
		}

		[Column(Storage="_objevents")]
		public String Objevents
		{
			get { return this._objevents; }
			set
			{
				if (this._objevents != value)
				{
					base.SetProperty(ref this._objevents, value, "Objevents");
				}
			}
		}

		[Column(Storage="_objstate")]
		public MobileTaskTimeStates? Objstate
		{
			get { return this._objstate; }
			set
			{
				// Lifted != on a nullable value means null to null makes no call, while a change
				// from null to any value, or back to null, makes one.
				if (this._objstate != value)
				{
					base.SetProperty(ref this._objstate, value, "Objstate");
				}
			}
		}

		[Column(Storage="_orderNo")]
		public JtTaskTransactionType? OrderNo
		{
			get { return this._orderNo; }
			set
			{
				if (this._orderNo != value)
				{
					base.SetProperty(ref this._orderNo, value, "OrderNo");
				}
			}
		}

		[Column(Storage="_organizationId")]
		public String OrganizationId
		{
			get { return this._organizationId; }
			set
			{
				if (this._organizationId != value)
				{
					base.SetProperty(ref this._organizationId, value, "OrganizationId");
				}
			}
		}

		[Column(Storage="_organizationSite")]
		public String OrganizationSite
		{
			get { return this._organizationSite; }
			set
			{
				if (this._organizationSite != value)
				{
					base.SetProperty(ref this._organizationSite, value, "OrganizationSite");
				}
			}
		}

		[Column(Storage="_overheadCost")]
		public Double? OverheadCost
		{
			get { return this._overheadCost; }
			set
			{
				if (this._overheadCost != value)
				{
					base.SetProperty(ref this._overheadCost, value, "OverheadCost");
				}
			}
		}

		[Column(Storage="_quantity")]
		public Double? Quantity
		{
			get { return this._quantity; }
			set
			{
				// NaN != NaN is true, so writing NaN over a stored NaN Quantity calls SetProperty
				// each time.
				if (this._quantity != value)
				{
					base.SetProperty(ref this._quantity, value, "Quantity");
				}
			}
		}

		[Column(Storage="_reportComment")]
		public String ReportComment
		{
			get { return this._reportComment; }
			set
			{
				if (this._reportComment != value)
				{
					base.SetProperty(ref this._reportComment, value, "ReportComment");
				}
			}
		}

		[Column(Storage="_resourceGroupSeq")]
		public Int64? ResourceGroupSeq
		{
			get { return this._resourceGroupSeq; }
			set
			{
				if (this._resourceGroupSeq != value)
				{
					base.SetProperty(ref this._resourceGroupSeq, value, "ResourceGroupSeq");
				}
			}
		}

		[Column(Storage="_resourceSeq")]
		public Int64? ResourceSeq
		{
			get { return this._resourceSeq; }
			set
			{
				if (this._resourceSeq != value)
				{
					base.SetProperty(ref this._resourceSeq, value, "ResourceSeq");
				}
			}
		}

		[Column(Storage="_site")]
		public String Site
		{
			get { return this._site; }
			set
			{
				if (this._site != value)
				{
					base.SetProperty(ref this._site, value, "Site");
				}
			}
		}

		/// <summary>
		/// State is free text and is not derived from or checked against Objstate in this class.
		/// </summary>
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

		/// <summary>
		/// TaskResourceSeq, ResourceSeq and ResourceGroupSeq are each Int64? and can stay null
		/// independently of one another.
		/// </summary>
		[Column(Storage="_taskResourceSeq")]
		public Int64? TaskResourceSeq
		{
			get { return this._taskResourceSeq; }
			set
			{
				if (this._taskResourceSeq != value)
				{
					base.SetProperty(ref this._taskResourceSeq, value, "TaskResourceSeq");
				}
			}
		}

		[Column(Storage="_taskSeq")]
		public Int64? TaskSeq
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

		[Column(Storage="_timeTypeId")]
		public String TimeTypeId
		{
			get { return this._timeTypeId; }
			set
			{
				if (this._timeTypeId != value)
				{
					base.SetProperty(ref this._timeTypeId, value, "TimeTypeId");
				}
			}
		}

		[Column(Storage="_totalCost")]
		public Double? TotalCost
		{
			get { return this._totalCost; }
			set
			{
				if (this._totalCost != value)
				{
					base.SetProperty(ref this._totalCost, value, "TotalCost");
				}
			}
		}

		[Column(Storage="_transactionDate")]
		public DateTime? TransactionDate
		{
			get { return this._transactionDate; }
			set
			{
				// TransactionDate and CreatedDate are separate columns, and neither is filled from
				// the other here.
				if (this._transactionDate != value)
				{
					base.SetProperty(ref this._transactionDate, value, "TransactionDate");
				}
			}
		}

		[Column(Storage="_transactionId")]
		public Int64 TransactionId
		{
			get { return this._transactionId; }
			set
			{
				// Changing the key on an existing row passes through the same SetProperty path as
				// any other column; nothing here blocks it.
				if (this._transactionId != value)
				{
					base.SetProperty(ref this._transactionId, value, "TransactionId");
				}
			}
		}

		[Column(Storage="_unitCode")]
		public String UnitCode
		{
			get { return this._unitCode; }
			set
			{
				// UnitCode is a free string, and nothing here checks it against Quantity.
				if (this._unitCode != value)
				{
					base.SetProperty(ref this._unitCode, value, "UnitCode");
				}
			}
		}
	}
}
