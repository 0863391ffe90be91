using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// A picture taken for a task, a task step or a survey answer.
	/// </summary>
	[Table]
	[Index(Name = "ix_mobile_work_order_picture", Columns = "SeqNo", Unique = true)]
	public class MobileWorkOrderPictureRow : RowBase
	{
		private long _seqNo;
		private long? _taskSeq;
		private long? _taskStepSeq;
		private long? _executionInstanceSeq;
		private long? _surveyAnswerId;
		private string _description;
		private string _filePath;
		private string _pictureFileStatus;
		private string _woState;
		private DateTime? _createdDate;
		public MobileWorkOrderPictureRow()
		{
		}
		
		/// <summary>
		/// Column storage for property <see cref="SeqNo"/>.
		/// </summary>
		[Column(Storage = "_seqNo", Mandatory = true)]
		public long SeqNo
		{
			get 
			{
				return _seqNo; 
			}
			set
			{
				if ( _seqNo != value )
				{
					SetProperty(ref _seqNo, value, "SeqNo");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="TaskSeq"/>.
		/// </summary>
		[Column(Storage = "_taskSeq")]
		public long? TaskSeq
		{
			get 
			{
				return _taskSeq; 
			}
			set
			{
				if ( _taskSeq != value )
				{
					SetProperty(ref _taskSeq, value, "TaskSeq");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="TaskStepSeq"/>.
		/// </summary>
		[Column(Storage = "_taskStepSeq")]
		public long? TaskStepSeq
		{
			get 
			{
				return _taskStepSeq; 
			}
			set
			{
				if ( _taskStepSeq != value )
				{
					SetProperty(ref _taskStepSeq, value, "TaskStepSeq");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="ExecutionInstanceSeq"/>.
		/// </summary>
		[Column(Storage = "_executionInstanceSeq")]
		public long? ExecutionInstanceSeq
		{
			get 
			{
				return _executionInstanceSeq; 
			}
			set
			{
				if ( _executionInstanceSeq != value )
				{
					SetProperty(ref _executionInstanceSeq, value, "ExecutionInstanceSeq");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="SurveyAnswerId"/>.
		/// </summary>
		[Column(Storage = "_surveyAnswerId")]
		public long? SurveyAnswerId
		{
			get 
			{
				return _surveyAnswerId; 
			}
			set
			{
				if ( _surveyAnswerId != value )
				{
					SetProperty(ref _surveyAnswerId, value, "SurveyAnswerId");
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
		
		/// <summary>
		/// Column storage for property <see cref="FilePath"/>.
		/// </summary>
		[Column(Storage = "_filePath")]
		public string FilePath
		{
			get 
			{
				return _filePath; 
			}
			set
			{
				if ( _filePath != value )
				{
					SetProperty(ref _filePath, value, "FilePath");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="PictureFileStatus"/>.
		/// </summary>
		[Column(Storage = "_pictureFileStatus")]
		public string PictureFileStatus
		{
			get 
			{
				return _pictureFileStatus; 
			}
			set
			{
				if ( _pictureFileStatus != value )
				{
					SetProperty(ref _pictureFileStatus, value, "PictureFileStatus");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="WoState"/>.
		/// </summary>
		[Column(Storage = "_woState")]
		public string WoState
		{
			get 
			{
				return _woState; 
			}
			set
			{
				if ( _woState != value )
				{
					SetProperty(ref _woState, value, "WoState");
				}
			}
		}
		
		/// <summary>
		/// Column storage for property <see cref="CreatedDate"/>.
		/// </summary>
		[Column(Storage = "_createdDate")]
		public DateTime? CreatedDate
		{
			get 
			{
				return _createdDate; 
			}
			set
			{
				if ( _createdDate != value )
				{
					SetProperty(ref _createdDate, value, "CreatedDate");
				}
			}
		}

		/// <summary>
		/// The picture taken on the device, kept in memory until it is written to its file.
		/// </summary>
		public object NativeImageData { get; set; }

		/// <summary>
		/// The key of what the picture belongs to: its task step, or else its task, in the form
		/// the task's documents and pictures are looked up by.
		/// </summary>
		public string F1KeyRef => TaskStepSeq != null
			? string.Format("JtTaskStep:TASK_SEQ={0}^TASK_STEP_SEQ={1}^", TaskSeq, TaskStepSeq)
			: string.Format("JtTask:TASK_SEQ={0}^", TaskSeq);

		public string GetFileName()
		{
			return System.IO.Path.GetFileName(FilePath);
		}
	}
}
