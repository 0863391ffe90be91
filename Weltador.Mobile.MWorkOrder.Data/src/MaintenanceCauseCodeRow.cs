using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
/// <summary>
/// Row of the cause code table, unique on ErrCause alone, so each cause code appears at most once
/// locally.
/// </summary>
[Table]
[Index(Name="ix_maintenance_cause_code", Columns="ErrCause", Unique=true)]
public class MaintenanceCauseCodeRow : RowBase
{
	/// <summary>
	/// Kept as a free string, not a boolean type. Its meaning depends on the exact text stored.
	/// </summary>
	private string _blockLovUse;
	private string _description;
	private string _errCause;


	public MaintenanceCauseCodeRow()
	{	
	}

	

	/// <summary>Exposed as 'Block From LOV' property of the MaintenanceCauseCode entity.</summary>
	/// <summary>Block From LOV</summary>
	[Column(Storage="_blockLovUse")]
	public string BlockLovUse
	{
		get { return _blockLovUse; }
		set 
		{ 
			if(_blockLovUse != value)
			{
				SetProperty(ref this._blockLovUse, value, "BlockLovUse");
			}
		}
	}

	/// <summary>Exposed as 'Description' property of the MaintenanceCauseCode entity.</summary>
	/// <summary>Description</summary>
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

	/// <summary>Exposed as 'Cause Code' property of the MaintenanceCauseCode entity.</summary>
	/// <summary>Error Cause</summary>
	[Column(Storage="_errCause", Mandatory=true)]
	public string ErrCause
	{
		get { return _errCause; }
		set 
		{ 
			// ErrCause is the unique and mandatory key. Comparison is ordinal and case-sensitive,
			// so codes that differ only in case count as different.
			if(_errCause != value)
			{
				SetProperty(ref this._errCause, value, "ErrCause");
			}
		}
	}

}
}
