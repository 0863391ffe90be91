using System;
using WelriVio.Data;


namespace Weltador.Mobile.MWorkOrder.Data
{
	[Table]
	[Index(Name = "ix_cause", Columns = "ErrCause, ErrType, FailingComponent, FunctionId, ItemClassId", Unique = true)]
	public class CauseRow : RowBase
	{
		private string _causeDescription;
		private string _errCause;
		private string _errType;
		private string _failingComponent;
		private string _functionId;
		private string _itemClassId;
		private string _note;
		private string _parentItemClassId;
		private string _propagated;
		public CauseRow()
		{
		}
		
		/// <summary>
		/// Column storage for property <see cref="CauseDescription"/>.
		/// </summary>
		[Column(Storage = "_causeDescription")]
		public string CauseDescription
		{
			get 
			{
				return _causeDescription; 
			}
			set
			{
				if ( _causeDescription != value )
				{
					SetProperty(ref _causeDescription, value, "CauseDescription");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="ErrCause"/>.
		/// </summary>
		[Column(Storage = "_errCause", Mandatory = true)]
		public string ErrCause
		{
			get 
			{
				return _errCause; 
			}
			set
			{
				if ( _errCause != value )
				{
					SetProperty(ref _errCause, value, "ErrCause");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="ErrType"/>.
		/// </summary>
		[Column(Storage = "_errType", Mandatory = true)]
		public string ErrType
		{
			get 
			{
				return _errType; 
			}
			set
			{
				if ( _errType != value )
				{
					SetProperty(ref _errType, value, "ErrType");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="FailingComponent"/>.
		/// </summary>
		[Column(Storage = "_failingComponent", Mandatory = true)]
		public string FailingComponent
		{
			get 
			{
				return _failingComponent; 
			}
			set
			{
				if ( _failingComponent != value )
				{
					SetProperty(ref _failingComponent, value, "FailingComponent");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="FunctionId"/>.
		/// </summary>
		[Column(Storage = "_functionId", Mandatory = true)]
		public string FunctionId
		{
			get 
			{
				return _functionId; 
			}
			set
			{
				if ( _functionId != value )
				{
					SetProperty(ref _functionId, value, "FunctionId");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="ItemClassId"/>.
		/// </summary>
		[Column(Storage = "_itemClassId", Mandatory = true)]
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
		/// Column storage for property <see cref="Note"/>.
		/// </summary>
		[Column(Storage = "_note")]
		public string Note
		{
			get 
			{
				return _note; 
			}
			set
			{
				if ( _note != value )
				{
					SetProperty(ref _note, value, "Note");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="ParentItemClassId"/>.
		/// </summary>
		[Column(Storage = "_parentItemClassId")]
		public string ParentItemClassId
		{
			get 
			{
				return _parentItemClassId; 
			}
			set
			{
				if ( _parentItemClassId != value )
				{
					SetProperty(ref _parentItemClassId, value, "ParentItemClassId");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="Propagated"/>.
		/// </summary>
		[Column(Storage = "_propagated")]
		public string Propagated
		{
			get 
			{
				return _propagated; 
			}
			set
			{
				if ( _propagated != value )
				{
					SetProperty(ref _propagated, value, "Propagated");
				}
			}
		}

	}
}
