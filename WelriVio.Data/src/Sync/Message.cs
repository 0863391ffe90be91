/*
 * Defines the shapes that sync messages take. Incoming messages expose their rows as MessageData,
 * a set of table names each paired with a column-to-value dictionary, and each outgoing message
 * carries one MessageTableData. MessageRowDataAccessor lets metadata-driven database code read
 * column values from a MessageRowData and store an autoincrement value back as SyncRowId.
 * MessageInReceipt is a system table keyed by message id.
 */
using WelriVio.Database;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace WelriVio.Data.Sync
{
    public class MessageData
    {
        public IEnumerable<MessageTableData> TableData { get; set; }
    }

    public class MessageTableData
    {
        public string TableName { get; set; }

        public MessageRowData RowData { get; set; }
    }

    public class MessageRowData
    {
        public IReadOnlyDictionary<string, object> Data { get; set; }

        internal long? SyncRowId { get; set; }      // The primary key of sync file
    }

    public class MessageRowDataAccessor : IAccessValue
    {
        private readonly IDictionary<IMetaDataMember, object> m_additionalValues;

        public MessageRowDataAccessor()
        {
            m_additionalValues = new Dictionary<IMetaDataMember, object>();
        }

        public MessageRowDataAccessor(bool exludeServerPrimaryKey) : this()
        {
            this.ExcludeServerPrimaryKey = exludeServerPrimaryKey;
        }

        /// <summary>
        /// When the accessor was built to exclude server primary keys, such members are reported as
        /// not found with a null value. Otherwise the member's column name is looked up in the row.
        /// </summary>
        public bool GetValue(IMetaDataMember member, object row, out object value)
        {
            if (member == null)
                throw new ArgumentNullException(nameof(member));
            if (row == null)
                throw new ArgumentNullException(nameof(row));

            // A non-null row of any other type is rejected instead of being read.
            var crow = row as MessageRowData;
            if (crow == null)
                throw new ArgumentOutOfRangeException(nameof(row));

            if (this.ExcludeServerPrimaryKey && member.ServerPrimaryKey)
            {
                value = null;
                return false;
            }

            // Row values win, and values from AddValue are used only for columns absent from the row.
            return crow.Data.TryGetValue(member.ColumnName, out value) || m_additionalValues.TryGetValue(member, out value);
        }

        /// <summary>
        /// This is false because GetValue can report a member as missing.
        /// </summary>
        public bool AlwaysFound => false;

        public bool ReadOnly => false;

        public bool ExcludeServerPrimaryKey { get; private set; }

        /// <summary>
        /// Only autoincrement members on a MessageRowData are kept, stored as SyncRowId, which
        /// becomes null unless the value is a boxed long. Every other write is ignored, so Data is
        /// never changed here.
        /// </summary>
        public void SetValue(IMetaDataMember member, object row, object value)
        {
            var crow = row as MessageRowData;
            if (crow != null && member.AutoIncrement)
            {
                crow.SyncRowId = value as long?;
            }
        }

        /// <summary>
        /// The fallback value applies to every row this accessor reads. A second call for the same
        /// member replaces the first.
        /// </summary>
        public void AddValue(IMetaDataMember member, object value)
        {
            if (member == null)
                throw new ArgumentNullException(nameof(member));

            m_additionalValues[member] = value;
        }
    }

    public abstract class MessageIn
    {
        public long ServerMessageId { get; set; }
        public long? ClientRelatedMessageId { get; set; }
        /// <summary>
        /// For exceptional cases.
        /// </summary>
        public MessageType MessageType { get; set; }
        public string InitializationError { get; set; }

        public virtual string DebugString =>
            string.Format(CultureInfo.CurrentCulture, "{0} - {1}", ServerMessageId, MessageType);

        public abstract MessageData GetMessageData(IMetaModel metaModel);
    }

    [Table(System = true)]
    public class MessageInReceipt
    {
        [Column(PrimaryKey = true)]
        public long MessageId { get; set; }
    }

    public class MessageOut
    {
        public long ClientMessageId { get; set; }
        public bool Failing { get; set; }
        public string FailingReason { get; set; }
        public MessageType MessageType { get; set; }
        public MessageTableData Data { get; set; }
    }
}
