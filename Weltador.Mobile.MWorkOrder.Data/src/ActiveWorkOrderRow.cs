using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// A work order that is active on the device, created by the server or on the device.
	/// </summary>
	[Table]
	[Index(Name = "ix_active_work_order", Columns = "WoNo", Unique = true)]
	public class ActiveWorkOrderRow : RowBase
	{
		private long _woNo;
		private string _company;
		private string _contract;
		private string _orgCode;
		private string _mchCode;
		private string _mchCodeContract;
		private string _mchCodeDescription;
		private string _workTypeId;
		private string _priorityId;
		private string _customerNo;
		private string _projectNo;
		private long? _activitySeq;
		private string _errDescr;
		private string _errSymptom;
		private string _errDiscoverCode;
		private string _itemClassId;
		private DateTime? _earliestStartDate;
		private DateTime? _latestFinish;
		private DateTime? _regDate;
		private DateTime? _planSDate;
		private DateTime? _planFDate;
		private DateTime? _fixedStartDate;
		private DateTime? _realSDate;
		private DateTime? _realFDate;
		private string _workMasterSign;
		private string _originatingSystemId;
		private string _source;
		private long? _sourceId;
		private double? _latitude;
		private double? _longitude;
		private bool? _insertInStructure;
		private bool? _hasConnectedCo;
		public ActiveWorkOrderRow()
		{
		}
		
		/// <summary>
		/// Column storage for property <see cref="WoNo"/>.
		/// </summary>
		[Column(Storage = "_woNo", Mandatory = true)]
		public long WoNo
		{
			get 
			{
				return _woNo; 
			}
			set
			{
				if ( _woNo != value )
				{
					SetProperty(ref _woNo, value, "WoNo");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="Company"/>.
		/// </summary>
		[Column(Storage = "_company")]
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
					SetProperty(ref _company, value, "Company");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="Contract"/>.
		/// </summary>
		[Column(Storage = "_contract")]
		public string Contract
		{
			get 
			{
				return _contract; 
			}
			set
			{
				if ( _contract != value )
				{
					SetProperty(ref _contract, value, "Contract");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="OrgCode"/>.
		/// </summary>
		[Column(Storage = "_orgCode")]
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
					SetProperty(ref _orgCode, value, "OrgCode");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="MchCode"/>.
		/// </summary>
		[Column(Storage = "_mchCode")]
		public string MchCode
		{
			get 
			{
				return _mchCode; 
			}
			set
			{
				if ( _mchCode != value )
				{
					SetProperty(ref _mchCode, value, "MchCode");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="MchCodeContract"/>.
		/// </summary>
		[Column(Storage = "_mchCodeContract")]
		public string MchCodeContract
		{
			get 
			{
				return _mchCodeContract; 
			}
			set
			{
				if ( _mchCodeContract != value )
				{
					SetProperty(ref _mchCodeContract, value, "MchCodeContract");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="MchCodeDescription"/>.
		/// </summary>
		[Column(Storage = "_mchCodeDescription")]
		public string MchCodeDescription
		{
			get 
			{
				return _mchCodeDescription; 
			}
			set
			{
				if ( _mchCodeDescription != value )
				{
					SetProperty(ref _mchCodeDescription, value, "MchCodeDescription");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="WorkTypeId"/>.
		/// </summary>
		[Column(Storage = "_workTypeId")]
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
					SetProperty(ref _workTypeId, value, "WorkTypeId");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="PriorityId"/>.
		/// </summary>
		[Column(Storage = "_priorityId")]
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
					SetProperty(ref _priorityId, value, "PriorityId");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="CustomerNo"/>.
		/// </summary>
		[Column(Storage = "_customerNo")]
		public string CustomerNo
		{
			get 
			{
				return _customerNo; 
			}
			set
			{
				if ( _customerNo != value )
				{
					SetProperty(ref _customerNo, value, "CustomerNo");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="ProjectNo"/>.
		/// </summary>
		[Column(Storage = "_projectNo")]
		public string ProjectNo
		{
			get 
			{
				return _projectNo; 
			}
			set
			{
				if ( _projectNo != value )
				{
					SetProperty(ref _projectNo, value, "ProjectNo");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="ActivitySeq"/>.
		/// </summary>
		[Column(Storage = "_activitySeq")]
		public long? ActivitySeq
		{
			get 
			{
				return _activitySeq; 
			}
			set
			{
				if ( _activitySeq != value )
				{
					SetProperty(ref _activitySeq, value, "ActivitySeq");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="ErrDescr"/>.
		/// </summary>
		[Column(Storage = "_errDescr")]
		public string ErrDescr
		{
			get 
			{
				return _errDescr; 
			}
			set
			{
				if ( _errDescr != value )
				{
					SetProperty(ref _errDescr, value, "ErrDescr");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="ErrSymptom"/>.
		/// </summary>
		[Column(Storage = "_errSymptom")]
		public string ErrSymptom
		{
			get 
			{
				return _errSymptom; 
			}
			set
			{
				if ( _errSymptom != value )
				{
					SetProperty(ref _errSymptom, value, "ErrSymptom");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="ErrDiscoverCode"/>.
		/// </summary>
		[Column(Storage = "_errDiscoverCode")]
		public string ErrDiscoverCode
		{
			get 
			{
				return _errDiscoverCode; 
			}
			set
			{
				if ( _errDiscoverCode != value )
				{
					SetProperty(ref _errDiscoverCode, value, "ErrDiscoverCode");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="ItemClassId"/>.
		/// </summary>
		[Column(Storage = "_itemClassId")]
		public string ItemClassId
		{
			get 
			{
				return _itemClassId; 
			}
			set
			{
				if ( _itemClassId != value )
				{
					SetProperty(ref _itemClassId, value, "ItemClassId");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="EarliestStartDate"/>.
		/// </summary>
		[Column(Storage = "_earliestStartDate")]
		public DateTime? EarliestStartDate
		{
			get 
			{
				return _earliestStartDate; 
			}
			set
			{
				if ( _earliestStartDate != value )
				{
					SetProperty(ref _earliestStartDate, value, "EarliestStartDate");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="LatestFinish"/>.
		/// </summary>
		[Column(Storage = "_latestFinish")]
		public DateTime? LatestFinish
		{
			get 
			{
				return _latestFinish; 
			}
			set
			{
				if ( _latestFinish != value )
				{
					SetProperty(ref _latestFinish, value, "LatestFinish");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="RegDate"/>.
		/// </summary>
		[Column(Storage = "_regDate")]
		public DateTime? RegDate
		{
			get 
			{
				return _regDate; 
			}
			set
			{
				if ( _regDate != value )
				{
					SetProperty(ref _regDate, value, "RegDate");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="PlanSDate"/>.
		/// </summary>
		[Column(Storage = "_planSDate")]
		public DateTime? PlanSDate
		{
			get 
			{
				return _planSDate; 
			}
			set
			{
				if ( _planSDate != value )
				{
					SetProperty(ref _planSDate, value, "PlanSDate");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="PlanFDate"/>.
		/// </summary>
		[Column(Storage = "_planFDate")]
		public DateTime? PlanFDate
		{
			get 
			{
				return _planFDate; 
			}
			set
			{
				if ( _planFDate != value )
				{
					SetProperty(ref _planFDate, value, "PlanFDate");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="FixedStartDate"/>.
		/// </summary>
		[Column(Storage = "_fixedStartDate")]
		public DateTime? FixedStartDate
		{
			get 
			{
				return _fixedStartDate; 
			}
			set
			{
				if ( _fixedStartDate != value )
				{
					SetProperty(ref _fixedStartDate, value, "FixedStartDate");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="RealSDate"/>.
		/// </summary>
		[Column(Storage = "_realSDate")]
		public DateTime? RealSDate
		{
			get 
			{
				return _realSDate; 
			}
			set
			{
				if ( _realSDate != value )
				{
					SetProperty(ref _realSDate, value, "RealSDate");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="RealFDate"/>.
		/// </summary>
		[Column(Storage = "_realFDate")]
		public DateTime? RealFDate
		{
			get 
			{
				return _realFDate; 
			}
			set
			{
				if ( _realFDate != value )
				{
					SetProperty(ref _realFDate, value, "RealFDate");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="WorkMasterSign"/>.
		/// </summary>
		[Column(Storage = "_workMasterSign")]
		public string WorkMasterSign
		{
			get 
			{
				return _workMasterSign; 
			}
			set
			{
				if ( _workMasterSign != value )
				{
					SetProperty(ref _workMasterSign, value, "WorkMasterSign");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="OriginatingSystemId"/>.
		/// </summary>
		[Column(Storage = "_originatingSystemId")]
		public string OriginatingSystemId
		{
			get 
			{
				return _originatingSystemId; 
			}
			set
			{
				if ( _originatingSystemId != value )
				{
					SetProperty(ref _originatingSystemId, value, "OriginatingSystemId");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="Source"/>.
		/// </summary>
		[Column(Storage = "_source")]
		public string Source
		{
			get 
			{
				return _source; 
			}
			set
			{
				if ( _source != value )
				{
					SetProperty(ref _source, value, "Source");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="SourceId"/>.
		/// </summary>
		[Column(Storage = "_sourceId")]
		public long? SourceId
		{
			get 
			{
				return _sourceId; 
			}
			set
			{
				if ( _sourceId != value )
				{
					SetProperty(ref _sourceId, value, "SourceId");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="Latitude"/>.
		/// </summary>
		[Column(Storage = "_latitude")]
		public double? Latitude
		{
			get 
			{
				return _latitude; 
			}
			set
			{
				if ( _latitude != value )
				{
					SetProperty(ref _latitude, value, "Latitude");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="Longitude"/>.
		/// </summary>
		[Column(Storage = "_longitude")]
		public double? Longitude
		{
			get 
			{
				return _longitude; 
			}
			set
			{
				if ( _longitude != value )
				{
					SetProperty(ref _longitude, value, "Longitude");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="InsertInStructure"/>.
		/// </summary>
		[Column(Storage = "_insertInStructure")]
		public bool? InsertInStructure
		{
			get 
			{
				return _insertInStructure; 
			}
			set
			{
				if ( _insertInStructure != value )
				{
					SetProperty(ref _insertInStructure, value, "InsertInStructure");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="HasConnectedCo"/>.
		/// </summary>
		[Column(Storage = "_hasConnectedCo")]
		public bool? HasConnectedCo
		{
			get 
			{
				return _hasConnectedCo; 
			}
			set
			{
				if ( _hasConnectedCo != value )
				{
					SetProperty(ref _hasConnectedCo, value, "HasConnectedCo");
				}
			}
		}

		/// <summary>
		/// The number shown for the work order: a work order created on the device has no number
		/// from the server yet (WoNo zero or below) and shows its originating system id instead.
		/// </summary>
		public string WoNoDisplay
		{
			get
			{
				if (WoNo <= 0)
					return OriginatingSystemId;
				return WoNo.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}
}
