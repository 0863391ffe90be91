/*
 * Holds one maintenance material allocation as a table row. Each property maps to a private field,
 * and writes go to the inherited SetProperty only when the value changes. The unique index spans
 * eleven columns: every string among them is marked Mandatory, and the three long ones cannot hold
 * null. The four columns outside the key are handling unit, quantity, task sequence and work order
 * number, and they are the only nullable ones.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// The eleven columns form one unique key, so two allocations are distinct if any one of them
	/// differs. For example, the same part and lot in a different location is a separate row.
	/// </summary>
	[Index(Name = "ix_maint_material_allocation", Columns = "ActivitySeq, ConfigurationId, EngChgLevel, LineItemNo, LocationNo, LotBatchNo, MaintMaterialOrderNo, PartNo, SerialNo, SpareContract, WaivDevRejNo", Unique=true)]
	[Table]
	public class MaintMaterialAllocationRow : RowBase
	{
		/// <summary>
		/// ActivitySeq, LineItemNo and MaintMaterialOrderNo are non-nullable longs. They start at
		/// zero, and zero counts as a key value until they are set.
		/// </summary>
		private long _activitySeq;
		private string _configurationId;
		private string _engChgLevel;
		/// <summary>
		/// HandlingUnitId, TaskSeq and WoNo are nullable longs outside the key, so they can be
		/// cleared without affecting the row's identity.
		/// </summary>
		private long? _handlingUnitId;
		private long _lineItemNo;
		private string _locationNo;
		private string _lotBatchNo;
		private long _maintMaterialOrderNo;
		private string _partNo;
		/// <summary>
		/// QtyAssigned is a nullable double. The lifted != treats two nulls as equal, so resetting
		/// an unset quantity makes no SetProperty call, while 2.5 replacing 2.0 does.
		/// </summary>
		private double? _qtyAssigned;
		private string _serialNo;
		private string _spareContract;
		private long? _taskSeq;
		private string _waivDevRejNo;
		private long? _woNo;

		[Column(Storage="_activitySeq")]
		public long ActivitySeq
		{  
			get
			{  
			    return _activitySeq;  
			}  
			// Every property here uses this setter pattern: it compares first and calls
			// SetProperty with the property's own name only on a change. Repeating the same
			// ActivitySeq assignment therefore does nothing.
			set
			{  
				if (_activitySeq != value)
					SetProperty(ref _activitySeq, value, "ActivitySeq");
			}  
		}

		[Column(Storage="_configurationId", Mandatory=true)]
		public string ConfigurationId
		{  
			get
			{  
			    return _configurationId;  
			}  
			set
			{  
				if (_configurationId != value)
					SetProperty(ref _configurationId, value, "ConfigurationId");
			}  
		}

		[Column(Storage="_engChgLevel", Mandatory=true)]
		public string EngChgLevel
		{  
			get
			{  
			    return _engChgLevel;  
			}  
			set
			{  
				if (_engChgLevel != value)
					SetProperty(ref _engChgLevel, value, "EngChgLevel");
			}  
		}

		[Column(Storage="_handlingUnitId")]
		public long? HandlingUnitId
		{  
			get
			{  
			    return _handlingUnitId;  
			}  
			set
			{  
				if (_handlingUnitId != value)
					SetProperty(ref _handlingUnitId, value, "HandlingUnitId");
			}  
		}

		[Column(Storage="_lineItemNo")]
		public long LineItemNo
		{  
			get
			{  
			    return _lineItemNo;  
			}  
			set
			{  
				if (_lineItemNo != value)
					SetProperty(ref _lineItemNo, value, "LineItemNo");
			}  
		}

		[Column(Storage="_locationNo", Mandatory=true)]
		public string LocationNo
		{  
			get
			{  
			    return _locationNo;  
			}  
			set
			{  
				if (_locationNo != value)
					SetProperty(ref _locationNo, value, "LocationNo");
			}  
		}

		[Column(Storage="_lotBatchNo", Mandatory=true)]
		public string LotBatchNo
		{  
			get
			{  
			    return _lotBatchNo;  
			}  
			set
			{  
				if (_lotBatchNo != value)
					SetProperty(ref _lotBatchNo, value, "LotBatchNo");
			}  
		}

		[Column(Storage="_maintMaterialOrderNo")]
		public long MaintMaterialOrderNo
		{  
			get
			{  
			    return _maintMaterialOrderNo;  
			}  
			set
			{  
				if (_maintMaterialOrderNo != value)
					SetProperty(ref _maintMaterialOrderNo, value, "MaintMaterialOrderNo");
			}  
		}

		[Column(Storage="_partNo", Mandatory=true)]
		public string PartNo
		{  
			get
			{  
			    return _partNo;  
			}  
			set
			{  
				if (_partNo != value)
					SetProperty(ref _partNo, value, "PartNo");
			}  
		}

		[Column(Storage="_qtyAssigned")]
		public double? QtyAssigned
		{  
			get
			{  
			    return _qtyAssigned;  
			}  
			set
			{  
				if (_qtyAssigned != value)
					SetProperty(ref _qtyAssigned, value, "QtyAssigned");
			}  
		}

		/// <summary>
		/// SerialNo is a Mandatory key column compared by string content. Re-assigning an equal
		/// serial number held in a different string instance leaves the row untouched.
		/// </summary>
		[Column(Storage="_serialNo", Mandatory=true)]
		public string SerialNo
		{  
			get
			{  
			    return _serialNo;  
			}  
			set
			{  
				if (_serialNo != value)
					SetProperty(ref _serialNo, value, "SerialNo");
			}  
		}

		[Column(Storage="_spareContract", Mandatory=true)]
		public string SpareContract
		{  
			get
			{  
			    return _spareContract;  
			}  
			set
			{  
				if (_spareContract != value)
					SetProperty(ref _spareContract, value, "SpareContract");
			}  
		}

		[Column(Storage="_taskSeq")]
		public long? TaskSeq
		{  
			get
			{  
			    return _taskSeq;  
			}  
			set
			{  
				if (_taskSeq != value)
					SetProperty(ref _taskSeq, value, "TaskSeq");
			}  
		}

		[Column(Storage="_waivDevRejNo", Mandatory=true)]
		public string WaivDevRejNo
		{  
			get
			{  
			    return _waivDevRejNo;  
			}  
			set
			{  
				if (_waivDevRejNo != value)
					SetProperty(ref _waivDevRejNo, value, "WaivDevRejNo");
			}  
		}

		/// <summary>
		/// WoNo is not part of the unique index. Two allocations whose eleven key columns match
		/// collide under the index even if their WoNo values differ.
		/// </summary>
		[Column(Storage="_woNo")]
		public long? WoNo
		{  
			get
			{  
			    return _woNo;  
			}  
			set
			{  
				if (_woNo != value)
					SetProperty(ref _woNo, value, "WoNo");
			}  
		}

	}
}
