/*
 * Maps one stored table row. A unique index covers Contract, TaskName, TaskType, OperationNo and
 * TaskOrderNo, so no two rows may match on all five. Each property is a column backed by its own
 * private field. Each setter calls SetProperty only when the new value differs, so assigning an
 * equal value does nothing. Contract, TaskName and TaskType are mandatory columns; all the others
 * are optional.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// A step of a task carried out as a separate task (TaskContract, TaskId, TaskTypeDb name that
    /// task), or the row of such a task itself (Contract, TaskName, TaskType); TaskComplete is
    /// HISTORY once the step or task is completed.
    /// </summary>
    [Table]
    [Index(Name = "ix_active_separate_task_step", Columns = "Contract, TaskName, TaskType, OperationNo, TaskOrderNo", Unique = true)]
    public class ActiveSeparateTaskStepRow : RowBase
    {
        string _contract;
        /// <summary>
        /// Mandatory, and the first column of the unique index.
        /// </summary>
        [Column(Storage="_contract", Mandatory=true)]
        public string Contract
        {
            set { if (_contract != value) SetProperty(ref this._contract, value, "Contract"); }
            get { return this._contract; }
        }

        /// <summary>
        /// Optional, yet part of the unique index.
        /// </summary>
        Nullable<long> _operationNo;
        [Column(Storage="_operationNo")]
        public Nullable<long> OperationNo
        {
            set { if (_operationNo != value) SetProperty(ref this._operationNo, value, "OperationNo"); }
            get { return this._operationNo; }
        }

        string _taskComplete;
        [Column(Storage="_taskComplete")]
        public string TaskComplete
        {
            // Kept as a string rather than a flag; the class summary gives HISTORY as the
            // completed value.
            set { if (_taskComplete != value) SetProperty(ref this._taskComplete, value, "TaskComplete"); }
            get { return this._taskComplete; }
        }

        string _taskContract;
        [Column(Storage="_taskContract")]
        public string TaskContract
        {
            // Optional; together with TaskId and TaskTypeDb it names the separate task, outside
            // the unique index.
            set { if (_taskContract != value) SetProperty(ref this._taskContract, value, "TaskContract"); }
            get { return this._taskContract; }
        }

        string _taskId;
        [Column(Storage="_taskId")]
        public string TaskId
        {
            set { if (_taskId != value) SetProperty(ref this._taskId, value, "TaskId"); }
            get { return this._taskId; }
        }

        string _taskName;
        [Column(Storage="_taskName", Mandatory=true)]
        public string TaskName
        {
            // Mandatory, and part of the unique index.
            set { if (_taskName != value) SetProperty(ref this._taskName, value, "TaskName"); }
            get { return this._taskName; }
        }

        Nullable<long> _taskOrderNo;
        [Column(Storage="_taskOrderNo")]
        public Nullable<long> TaskOrderNo
        {
            // The last column of the unique index.
            set { if (_taskOrderNo != value) SetProperty(ref this._taskOrderNo, value, "TaskOrderNo"); }
            get { return this._taskOrderNo; }
        }

        Nullable<long> _taskSeq;
        [Column(Storage="_taskSeq")]
        public Nullable<long> TaskSeq
        {
            // Not part of the unique index, so rows may share a value here.
            set { if (_taskSeq != value) SetProperty(ref this._taskSeq, value, "TaskSeq"); }
            get { return this._taskSeq; }
        }

        string _taskType;
        [Column(Storage="_taskType", Mandatory=true)]
        public string TaskType
        {
            // Mandatory, and part of the unique index. TaskTypeDb below is optional and outside
            // the index.
            set { if (_taskType != value) SetProperty(ref this._taskType, value, "TaskType"); }
            get { return this._taskType; }
        }

        string _taskTypeDb;
        [Column(Storage="_taskTypeDb")]
        public string TaskTypeDb
        {
            set { if (_taskTypeDb != value) SetProperty(ref this._taskTypeDb, value, "TaskTypeDb"); }
            get { return this._taskTypeDb; }
        }
    }
}
