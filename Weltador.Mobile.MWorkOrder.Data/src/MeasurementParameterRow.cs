using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
/// <summary>
/// Row of the measurement parameter table, unique and mandatory on ParameterCode.
/// </summary>
[Table]
[Index(Name="ix_measurement_parameter", Columns="ParameterCode", Unique=true)]
public class MeasurementParameterRow : RowBase
{
	private string _description;
	/// <summary>
	/// The property shares its name with its enum type, so inside this class the bare name refers
	/// to the property where the two would clash.
	/// </summary>
	private MeasurementParamType? _measurementParamType;
	/// <summary>
	/// Nullable enum, where null is distinct from every member. The property again shares its
	/// type's name.
	/// </summary>
	private MeterIdRequired? _meterIdRequired;
	private string _parameterCode;


	public MeasurementParameterRow()
	{	
	}

	

	/// <summary>Exposed as 'Description' property of the MeasurementParameter entity.</summary>
	/// <summary>Describes the measament.</summary>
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

	/// <summary>Exposed as 'Parameter Type' property of the MeasurementParameter entity.</summary>
	/// <summary>Describes whether the measament is of scheduling or reporting.</summary>
	[Column(Storage="_measurementParamType")]
	public MeasurementParamType? MeasurementParamType
	{
		get { return _measurementParamType; }
		set 
		{ 
			if(_measurementParamType != value)
			{
				SetProperty(ref this._measurementParamType, value, "MeasurementParamType");
			}
		}
	}

	/// <summary>Exposed as 'Close Meter with Parameter' property of the MeasurementParameter entity.</summary>
	/// <summary>Indicates that requirement like the job card has to have with measurement id.</summary>
	[Column(Storage="_meterIdRequired")]
	public MeterIdRequired? MeterIdRequired
	{
		get { return _meterIdRequired; }
		set 
		{ 
			if(_meterIdRequired != value)
			{
				SetProperty(ref this._meterIdRequired, value, "MeterIdRequired");
			}
		}
	}

	/// <summary>Exposed as 'Parameter' property of the MeasurementParameter entity.</summary>
	/// <summary>Unique = 'Y'. Mandatory = 'Y'. A code that identifies the measurement.</summary>
	[Column(Storage="_parameterCode", Mandatory=true)]
	public string ParameterCode
	{
		get { return _parameterCode; }
		set 
		{ 
			// The unique key. A code that differs only in case is stored as a separate parameter.
			if(_parameterCode != value)
			{
				SetProperty(ref this._parameterCode, value, "ParameterCode");
			}
		}
	}

}
}
