/*
 * Records one journal entry of a work order as a table row, with each entry identified by the pair
 * SeqNo and WoNo under a unique index. Each column is a private field whose property setter
 * reaches the inherited SetProperty only when the value actually changes. Besides free text and
 * notes, an entry can carry an old and a new value, an event type, a source, and task, task
 * resource, operation and row references. The references and types are nullable, so an entry may
 * leave them unset.
 */
using System;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Utility;


namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// SeqNo and WoNo together are declared unique, so a sequence number may repeat across work
    /// orders but not within one. Both are non-nullable longs that default to 0.
    /// </summary>
    [Table()]
    [Index(Name = "ix_work_order_journal", Columns = "SeqNo, WoNo", Unique = true)]
    public class WorkOrderJournalRow : RowBase, IWorkOrderChild
    {
        private DateTime? _entryDate;
        /// <summary>
        /// EventType and Source are nullable enums, where null means none was recorded. Their
        /// setters treat null and any member as different values.
        /// </summary>
        private WoJournalEventType? _eventType;
        private string _identity;
        private string _journalText;
        /// <summary>
        /// Old and new values are held as strings, so the setter comparison is textual. For
        /// example, changing "1.0" to "1" counts as a change and reaches SetProperty.
        /// </summary>
        private string _newValue;
        private string _note;
        private string _oldValue;
        private string _operationId;
        private string _operationRev;
        /// <summary>
        /// RowNo, TaskSeq and TaskResourceSeq are optional references, so unlike SeqNo and WoNo
        /// they may be null.
        /// </summary>
        private long? _rowNo;
        private long _seqNo;
        private WoJournalSource? _source;
        private long? _taskResourceSeq;
        private long? _taskSeq;
        private string _transactionNote;
        private string _valueSource;
        private long _woNo;

        [Column(Storage = "_entryDate")]
        public DateTime? EntryDate
        {
            get { return _entryDate; }
            set
            {
                // Because DateTime equality ignores DateTimeKind, an entry date that differs only
                // in Kind is treated as unchanged.
                if (_entryDate != value)
                    SetProperty(ref _entryDate, value, "EntryDate");
            }
        }

        [Column(Storage = "_eventType")]
        public WoJournalEventType? EventType
        {
            get { return _eventType; }
            set
            {
                if (_eventType != value)
                    SetProperty(ref _eventType, value, "EventType");
            }
        }

        [Column(Storage = "_identity")]
        public string Identity
        {
            get { return _identity; }
            set
            {
                if (_identity != value)
                    SetProperty(ref _identity, value, "Identity");
            }
        }

        [Column(Storage = "_journalText")]
        public string JournalText
        {
            get { return _journalText; }
            set
            {
                if (_journalText != value)
                    SetProperty(ref _journalText, value, "JournalText");
            }
        }

        [Column(Storage = "_newValue")]
        public string NewValue
        {
            get { return _newValue; }
            set
            {
                if (_newValue != value)
                    SetProperty(ref _newValue, value, "NewValue");
            }
        }

        [Column(Storage = "_note")]
        public string Note
        {
            get { return _note; }
            set
            {
                if (_note != value)
                    SetProperty(ref _note, value, "Note");
            }
        }

        [Column(Storage = "_oldValue")]
        public string OldValue
        {
            get { return _oldValue; }
            set
            {
                if (_oldValue != value)
                    SetProperty(ref _oldValue, value, "OldValue");
            }
        }

        [Column(Storage = "_operationId")]
        public string OperationId
        {
            get { return _operationId; }
            set
            {
                if (_operationId != value)
                    SetProperty(ref _operationId, value, "OperationId");
            }
        }

        [Column(Storage = "_operationRev")]
        public string OperationRev
        {
            get { return _operationRev; }
            set
            {
                if (_operationRev != value)
                    SetProperty(ref _operationRev, value, "OperationRev");
            }
        }

        [Column(Storage = "_rowNo")]
        public long? RowNo
        {
            get { return _rowNo; }
            set
            {
                if (_rowNo != value)
                    SetProperty(ref _rowNo, value, "RowNo");
            }
        }

        [Column(Storage = "_seqNo")]
        public long SeqNo
        {
            get { return _seqNo; }
            set
            {
                // Changing SeqNo or WoNo on a row moves it to another key of the unique index. The
                // guard here only compares the old and the new value.
                if (_seqNo != value)
                    SetProperty(ref _seqNo, value, "SeqNo");
            }
        }

        [Column(Storage = "_source")]
        public WoJournalSource? Source
        {
            get { return _source; }
            set
            {
                if (_source != value)
                    SetProperty(ref _source, value, "Source");
            }
        }

        [Column(Storage = "_taskResourceSeq")]
        public long? TaskResourceSeq
        {
            get { return _taskResourceSeq; }
            set
            {
                if (_taskResourceSeq != value)
                    SetProperty(ref _taskResourceSeq, value, "TaskResourceSeq");
            }
        }

        [Column(Storage = "_taskSeq")]
        public long? TaskSeq
        {
            get { return _taskSeq; }
            set
            {
                if (_taskSeq != value)
                    SetProperty(ref _taskSeq, value, "TaskSeq");
            }
        }

        [Column(Storage = "_transactionNote")]
        public string TransactionNote
        {
            get { return _transactionNote; }
            set
            {
                if (_transactionNote != value)
                    SetProperty(ref _transactionNote, value, "TransactionNote");
            }
        }

        [Column(Storage = "_valueSource")]
        public string ValueSource
        {
            get { return _valueSource; }
            set
            {
                if (_valueSource != value)
                    SetProperty(ref _valueSource, value, "ValueSource");
            }
        }

        /// <summary>
        /// WoNo ties the entry to its work order and forms the second part of the unique key with
        /// SeqNo.
        /// </summary>
        [Column(Storage = "_woNo")]
        public long WoNo
        {
            get { return _woNo; }
            set
            {
                if (_woNo != value)
                    SetProperty(ref _woNo, value, "WoNo");
            }
        }
    }
}
