using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
/// <summary>
/// Row of the local material request line table. LineItemNo and MaintMaterialOrderNo together must
/// be unique, so two rows with the same pair cannot both be stored.
/// </summary>
[Table]
[Index(Name="ix_maint_material_req_line", Columns="LineItemNo, MaintMaterialOrderNo", Unique=true)]
public class MaintMaterialReqLineRow : RowBase
{
	private string _catalogContract;
	private string _catalogNo;
	private string _conditionCode;
	private DateTime? _dateRequired;
	/// <summary>
	/// Nullable double rather than bool, so a closed flag is kept as a number and null means no
	/// value has been set.
	/// </summary>
	private double? _isClosed;
	private long? _jobId;
	/// <summary>
	/// Non-nullable and part of the unique index, so a row that never sets this column holds 0 and
	/// collides with any other row of the same order that also holds 0.
	/// </summary>
	private long _lineItemNo;
	private double? _listPrice;
	/// <summary>
	/// Second half of the unique index. Like LineItemNo it defaults to 0 when never set.
	/// </summary>
	private long _maintMaterialOrderNo;
	private string _owner;
	private string _partDescription;
	private string _partNo;
	private PartOwnership? _partOwnership;
	private double? _peggedQty;
	private long? _pickList;
	private double? _planQty;
	private double? _qty;
	private double? _qtyAssigned;
	private double? _qtyReturned;
	private string _requisitionNo;
	private string _serialNo;
	private string _spareContract;
	private MaintMatReqSup? _supplyCode;
	private long? _taskSeq;
	private long? _woNo;


	/// <summary>
	/// Leaves every column at its default: null for strings and nullable types, 0 for the two key
	/// numbers.
	/// </summary>
	public MaintMaterialReqLineRow()
	{	
	}

	

	/// <summary>Exposed as 'Catalog Site' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>The site to search on. If not specifed, the search will be done on the maintenance organization site.</summary>
	[Column(Storage="_catalogContract")]
	public string CatalogContract
	{
		get { return _catalogContract; }
		set 
		{ 
			// Skips SetProperty when the value is unchanged, so assigning the same value again
			// raises no change notification. String comparison here is by value, not by reference.
			if(_catalogContract != value)
			{
				SetProperty(ref this._catalogContract, value, "CatalogContract");
			}
		}
	}

	/// <summary>Exposed as 'Catalog' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Alphanumeric value identifying an entry in the Shop Material Catalog window. The reference to the Shop Material Catalog is the part number and condition code of the material.</summary>
	[Column(Storage="_catalogNo")]
	public string CatalogNo
	{
		get { return _catalogNo; }
		set 
		{ 
			if(_catalogNo != value)
			{
				SetProperty(ref this._catalogNo, value, "CatalogNo");
			}
		}
	}

	/// <summary>Exposed as 'Condition Code' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>A code for the classification of the condition of parts. The user defines the categories, for example, NEW, FAIR, USED. This qualification is a prerequisite for the part.</summary>
	[Column(Storage="_conditionCode")]
	public string ConditionCode
	{
		get { return _conditionCode; }
		set 
		{ 
			if(_conditionCode != value)
			{
				SetProperty(ref this._conditionCode, value, "ConditionCode");
			}
		}
	}

	/// <summary>Exposed as 'Date Required' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Target date for when the material should be available for the work order.</summary>
	[Column(Storage="_dateRequired")]
	public DateTime? DateRequired
	{
		get { return _dateRequired; }
		set 
		{ 
			// Lifted comparison on DateTime?: null to null counts as equal, and null to any date
			// counts as a change.
			if(_dateRequired != value)
			{
				SetProperty(ref this._dateRequired, value, "DateRequired");
			}
		}
	}

	/// <summary>Exposed as 'Material Closed' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Indicates whether the line has been closed.</summary>
	[Column(Storage="_isClosed")]
	public double? IsClosed
	{
		get { return _isClosed; }
		set 
		{ 
			// Lifted double? comparison. NaN never equals itself, so assigning NaN again still
			// calls SetProperty every time.
			if(_isClosed != value)
			{
				SetProperty(ref this._isClosed, value, "IsClosed");
			}
		}
	}

	/// <summary>Exposed as 'Material Change Job ID' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>A unique reference to an online job.</summary>
	[Column(Storage="_jobId")]
	public long? JobId
	{
		get { return _jobId; }
		set 
		{ 
			if(_jobId != value)
			{
				SetProperty(ref this._jobId, value, "JobId");
			}
		}
	}

	/// <summary>Exposed as 'Line Item No' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Generated string that uniquely identifies an order line.</summary>
	[Column(Storage="_lineItemNo")]
	public long LineItemNo
	{
		get { return _lineItemNo; }
		set 
		{ 
			// Changing this key column on a stored row changes its place in the unique index.
			if(_lineItemNo != value)
			{
				SetProperty(ref this._lineItemNo, value, "LineItemNo");
			}
		}
	}

	/// <summary>Exposed as 'List Price' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Catalog price of the part in the specified currency and at a given net change. Catalog price for material categories used and not for part numbers.</summary>
	[Column(Storage="_listPrice")]
	public double? ListPrice
	{
		get { return _listPrice; }
		set 
		{ 
			// Double comparison is exact, so a value that differs only by rounding still counts as
			// a change.
			if(_listPrice != value)
			{
				SetProperty(ref this._listPrice, value, "ListPrice");
			}
		}
	}

	/// <summary>Exposed as 'Order No' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>A unique reference to a specific material order.</summary>
	[Column(Storage="_maintMaterialOrderNo")]
	public long MaintMaterialOrderNo
	{
		get { return _maintMaterialOrderNo; }
		set 
		{ 
			if(_maintMaterialOrderNo != value)
			{
				SetProperty(ref this._maintMaterialOrderNo, value, "MaintMaterialOrderNo");
			}
		}
	}

	/// <summary>Exposed as 'Owner' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Identity of the current owner of the order line.</summary>
	[Column(Storage="_owner")]
	public string Owner
	{
		get { return _owner; }
		set 
		{ 
			if(_owner != value)
			{
				SetProperty(ref this._owner, value, "Owner");
			}
		}
	}

	/// <summary>Exposed as 'Part No Description' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Description of the part.</summary>
	[Column(Storage="_partDescription")]
	public string PartDescription
	{
		get { return _partDescription; }
		set 
		{ 
			if(_partDescription != value)
			{
				SetProperty(ref this._partDescription, value, "PartDescription");
			}
		}
	}

	/// <summary>Exposed as 'Part No' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>The unique identity of the part in a particular site. An alphanumeric code.</summary>
	[Column(Storage="_partNo")]
	public string PartNo
	{
		get { return _partNo; }
		set 
		{ 
			if(_partNo != value)
			{
				SetProperty(ref this._partNo, value, "PartNo");
			}
		}
	}

	/// <summary>Exposed as 'Part Ownership' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Indicates the ownership of parts. Customer owned, Company owned or Consigned.</summary>
	[Column(Storage="_partOwnership")]
	public PartOwnership? PartOwnership
	{
		get { return _partOwnership; }
		set 
		{ 
			// Nullable enum comparison. Null is distinct from every member, including the member
			// whose value is 0.
			if(_partOwnership != value)
			{
				SetProperty(ref this._partOwnership, value, "PartOwnership");
			}
		}
	}

	/// <summary>Exposed as 'Demanded Qty' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>The quantity of material that is pegged to an end demand in terms of the inventory unit of measure.</summary>
	[Column(Storage="_peggedQty")]
	public double? PeggedQty
	{
		get { return _peggedQty; }
		set 
		{ 
			if(_peggedQty != value)
			{
				SetProperty(ref this._peggedQty, value, "PeggedQty");
			}
		}
	}

	/// <summary>
	/// Column with no entity description. It is stored and notified like the others.
	/// </summary>
	[Column(Storage="_pickList")]
	public long? PickList
	{
		get { return _pickList; }
		set 
		{ 
			if(_pickList != value)
			{
				SetProperty(ref this._pickList, value, "PickList");
			}
		}
	}

	/// <summary>Exposed as 'Qty Per Operation' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>The system suggested quantity per operation. This is the unassigned line quantity.</summary>
	[Column(Storage="_planQty")]
	public double? PlanQty
	{
		get { return _planQty; }
		set 
		{ 
			if(_planQty != value)
			{
				SetProperty(ref this._planQty, value, "PlanQty");
			}
		}
	}

	/// <summary>Exposed as 'Qty On Order Line' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>The quantity of parts to be changed in the object.</summary>
	[Column(Storage="_qty")]
	public double? Qty
	{
		get { return _qty; }
		set 
		{ 
			if(_qty != value)
			{
				// Qty, PlanQty, QtyAssigned and QtyReturned are set independently. No code here
				// keeps them consistent with each other.
				SetProperty(ref this._qty, value, "Qty");
			}
		}
	}

	/// <summary>Exposed as 'Assigned Qty' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>The quantity taken from stock and assigned to an object up to the moment. The system updates this quantity in the order line and when the order is locked, every time there is a part change reported in a job.</summary>
	[Column(Storage="_qtyAssigned")]
	public double? QtyAssigned
	{
		get { return _qtyAssigned; }
		set 
		{ 
			if(_qtyAssigned != value)
			{
				SetProperty(ref this._qtyAssigned, value, "QtyAssigned");
			}
		}
	}

	/// <summary>Exposed as 'Qty Returned' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Quantity of material returned for credit.</summary>
	[Column(Storage="_qtyReturned")]
	public double? QtyReturned
	{
		get { return _qtyReturned; }
		set 
		{ 
			if(_qtyReturned != value)
			{
				SetProperty(ref this._qtyReturned, value, "QtyReturned");
			}
		}
	}

	/// <summary>Exposed as 'Requisitioned On' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Requisition number where this requisition is or has been entered.</summary>
	[Column(Storage="_requisitionNo")]
	public string RequisitionNo
	{
		get { return _requisitionNo; }
		set 
		{ 
			if(_requisitionNo != value)
			{
				SetProperty(ref this._requisitionNo, value, "RequisitionNo");
			}
		}
	}

	[Column(Storage="_serialNo")]
	public string SerialNo
	{
		get { return _serialNo; }
		set 
		{ 
			if(_serialNo != value)
			{
				SetProperty(ref this._serialNo, value, "SerialNo");
			}
		}
	}

	/// <summary>Exposed as 'Inventory Valuation Site' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Identity of the site to where inventory valuation, material cost and any inventory transactions generated by materials reported on this work order are transferred.</summary>
	[Column(Storage="_spareContract")]
	public string SpareContract
	{
		get { return _spareContract; }
		set 
		{ 
			if(_spareContract != value)
			{
				SetProperty(ref this._spareContract, value, "SpareContract");
			}
		}
	}

	/// <summary>Exposed as 'Supply Code' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Describes how the material is covered, that is, whether or not the material should be obtained from stock or a vendor.</summary>
	[Column(Storage="_supplyCode")]
	public MaintMatReqSup? SupplyCode
	{
		get { return _supplyCode; }
		set 
		{ 
			if(_supplyCode != value)
			{
				SetProperty(ref this._supplyCode, value, "SupplyCode");
			}
		}
	}

	/// <summary>Exposed as 'Operation No' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Generated alphanumeric code uniquely identifying an operation.</summary>
	[Column(Storage="_taskSeq")]
	public long? TaskSeq
	{
		get { return _taskSeq; }
		set 
		{ 
			if(_taskSeq != value)
			{
				SetProperty(ref this._taskSeq, value, "TaskSeq");
			}
		}
	}

	/// <summary>Exposed as 'Work Order No' property of the MaintMaterialReqLine entity.</summary>
	/// <summary>Generated alphanumeric code uniquely identifying a work order.</summary>
	[Column(Storage="_woNo")]
	public long? WoNo
	{
		get { return _woNo; }
		set 
		{ 
			if(_woNo != value)
			{
				SetProperty(ref this._woNo, value, "WoNo");
			}
		}
	}

}
}
