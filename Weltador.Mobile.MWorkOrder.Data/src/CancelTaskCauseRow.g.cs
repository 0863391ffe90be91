using System;
using WelriVio.Data;


namespace Weltador.Mobile.MWorkOrder.Data
{
	[Index(Name = "ix_cancel_task_cause", Columns = "CancelTaskCause", Unique = true)]
	[Table]
	public class CancelTaskCauseRow : RowBase
	{
		private string _cancelTaskCause;
		private string _cancelTaskCauseDesc;
		private FndBoolean? _jtExecutionInstance;
		private FndBoolean? _jtTaskStep;
		public CancelTaskCauseRow()
		{
		}
		
		/// <summary>
		/// Column storage for property <see cref="CancelTaskCause"/>.
		/// </summary>
		[Column(Storage = "_cancelTaskCause", Mandatory = true)]
		public string CancelTaskCause
		{
			get 
			{
				return _cancelTaskCause; 
			}
			set
			{
				if ( _cancelTaskCause != value )
				{
					SetProperty(ref _cancelTaskCause, value, "CancelTaskCause");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="CancelTaskCauseDesc"/>.
		/// </summary>
		[Column(Storage = "_cancelTaskCauseDesc")]
		public string CancelTaskCauseDesc
		{
			get 
			{
				return _cancelTaskCauseDesc; 
			}
			set
			{
				if ( _cancelTaskCauseDesc != value )
				{
					SetProperty(ref _cancelTaskCauseDesc, value, "CancelTaskCauseDesc");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="JtExecutionInstance"/>.
		/// </summary>
		[Column(Storage = "_jtExecutionInstance")]
		public FndBoolean? JtExecutionInstance
		{
			get 
			{
				return _jtExecutionInstance; 
			}
			set
			{
				if ( _jtExecutionInstance != value )
				{
					SetProperty(ref _jtExecutionInstance, value, "JtExecutionInstance");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="JtTaskStep"/>.
		/// </summary>
		[Column(Storage = "_jtTaskStep")]
		public FndBoolean? JtTaskStep
		{
			get 
			{
				return _jtTaskStep; 
			}
			set
			{
				if ( _jtTaskStep != value )
				{
					SetProperty(ref _jtTaskStep, value, "JtTaskStep");
				}
			}
		}

	}
}
