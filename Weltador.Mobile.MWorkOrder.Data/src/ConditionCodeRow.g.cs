using System;
using WelriVio.Data;


namespace Weltador.Mobile.MWorkOrder.Data
{
	[Table]
	[Index(Name = "ix_condition_code", Columns = "ConditionCode", Unique = true)]
	public class ConditionCodeRow : RowBase
	{
		private string _conditionCode;
		private ConditionCodeType? _conditionCodeType;
		private string _description;
		public ConditionCodeRow()
		{
		}
		
		/// <summary>
		/// Column storage for property <see cref="ConditionCode"/>.
		/// </summary>
		[Column(Storage = "_conditionCode", Mandatory = true)]
		public string ConditionCode
		{
			get 
			{
				return _conditionCode; 
			}
			set
			{
				if ( _conditionCode != value )
				{
					SetProperty(ref _conditionCode, value, "ConditionCode");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="ConditionCodeType"/>.
		/// </summary>
		[Column(Storage = "_conditionCodeType")]
		public ConditionCodeType? ConditionCodeType
		{
			get 
			{
				return _conditionCodeType; 
			}
			set
			{
				if ( _conditionCodeType != value )
				{
					SetProperty(ref _conditionCodeType, value, "ConditionCodeType");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="Description"/>.
		/// </summary>
		[Column(Storage = "_description")]
		public string Description
		{
			get 
			{
				return _description; 
			}
			set
			{
				if ( _description != value )
				{
					SetProperty(ref _description, value, "Description");
				}
			}
		}

	}
}
