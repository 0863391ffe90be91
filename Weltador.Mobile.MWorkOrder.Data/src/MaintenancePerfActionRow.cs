using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
/// <summary>
/// Row of the performed action table, unique on PerformedActionId.
/// </summary>
[Table]
[Index(Name="ix_maintenance_perf_action", Columns="PerformedActionId", Unique=true)]
public class MaintenancePerfActionRow : RowBase
{
	private string _description;
	/// <summary>
	/// Nullable state enum. Null means no state has been loaded, which is distinct from any state
	/// member.
	/// </summary>
	private MaintenancePerfActionStates? _objstate;
	private string _performedActionId;


	public MaintenancePerfActionRow()
	{	
	}

	

	/// <summary>Exposed as 'Description' property of the MaintenancePerfAction entity.</summary>
	/// <summary>Action description</summary>
	[Column(Storage="_description")]
	public string Description
	{
		get { return _description; }
		set 
		{ 
			if(_description != value)
			{
				SetProperty(ref this._description, value, "Description");
			}
		}
	}

	/// <summary>Exposed as 'State' property of the MaintenancePerfAction entity.</summary>
	/// <summary>Identifies state</summary>
	[Column(Storage="_objstate")]
	public MaintenancePerfActionStates? Objstate
	{
		get { return _objstate; }
		set 
		{ 
			if(_objstate != value)
			{
				SetProperty(ref this._objstate, value, "Objstate");
			}
		}
	}

	/// <summary>Exposed as 'Performed Action' property of the MaintenancePerfAction entity.</summary>
	/// <summary>Performed action decided for the duration</summary>
	[Column(Storage="_performedActionId", Mandatory=true)]
	public string PerformedActionId
	{
		get { return _performedActionId; }
		set 
		{ 
			// The key column. Reassigning it on a stored row changes the row's identity in the
			// unique index.
			if(_performedActionId != value)
			{
				SetProperty(ref this._performedActionId, value, "PerformedActionId");
			}
		}
	}

}
}
