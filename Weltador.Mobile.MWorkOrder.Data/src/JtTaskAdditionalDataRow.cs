using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// More about a task from the server: its mobile task number and the source (work order) it was raised from;
	/// tasks with the same mobile task number are linked.
	/// </summary>
	[Table]
	[Index(Name = "ix_jt_task_additional_data", Columns = "TaskSeq", Unique = true)]
	public class JtTaskAdditionalDataRow : RowBase
	{
        private long _taskSeq;
        private string _mobileTaskNo;
        private long? _sourceId;

        [Column(Storage = "_taskSeq", Mandatory = true)]
        public long TaskSeq
        {
            get { return _taskSeq; }
            set
            {
                if (_taskSeq != value)
                {
                    SetProperty(ref _taskSeq, value, "TaskSeq");
                }
            }
        }

        [Column(Storage = "_mobileTaskNo")]
        public string MobileTaskNo
        {
            get { return _mobileTaskNo; }
            set
            {
                if (_mobileTaskNo != value)
                {
                    SetProperty(ref _mobileTaskNo, value, "MobileTaskNo");
                }
            }
        }

        [Column(Storage = "_sourceId")]
        public long? SourceId
        {
            get { return _sourceId; }
            set
            {
                if (_sourceId != value)
                {
                    SetProperty(ref _sourceId, value, "SourceId");
                }
            }
        }
	}
}
