/*
 * Lets metadata-driven code read and write values on a MessageRowData. Reads look in the row's
 * ColumnData by column name first, then in extra values added per member. Writes only capture the
 * auto-increment id.
 */
using System;
using System.Collections.Generic;
using WelriVio.Database;
using WelriVio.Metadata;

namespace WelriVio.AppData.Messages
{
    public class MessageRowDataAccessor : IAccessValue
    {
        private IDictionary<IMetaDataMember, object> _additionalValues;

        public MessageRowDataAccessor()
        {
            _additionalValues = new Dictionary<IMetaDataMember, object>();
        }

        public MessageRowDataAccessor(bool exludeServerPrimaryKey)
            : this()
        {
            ExcludeServerPrimaryKey = exludeServerPrimaryKey;
        }

        /// <summary>
        /// Throws on a null member or row, and on a row that is not MessageRowData. If
        /// ExcludeServerPrimaryKey is set, server primary key members report not found.
        /// </summary>
        public bool GetValue(IMetaDataMember member, object row, out object value)
        {
            if (member == null)
            {
                throw new ArgumentNullException(nameof(member));
            }
            if (row == null)
            {
                throw new ArgumentNullException(nameof(row));
            }

            var messageRow = row as MessageRowData;
            if (messageRow == null)
            {
                throw new ArgumentOutOfRangeException(nameof(row));
            }

            if (ExcludeServerPrimaryKey && member.ServerPrimaryKey)
            {
                value = null;
                return false;
            }

            return messageRow.ColumnData.TryGetValue(member.ColumnName, out value) || _additionalValues.TryGetValue(member, out value);
        }

        public bool AlwaysFound => false;

        public bool ReadOnly => false;

        public bool ExcludeServerPrimaryKey { get; private set; }

        /// <summary>
        /// Only auto-increment members are kept, as SyncRowId; a value that is not a long becomes
        /// null, and any other member or row type is ignored.
        /// </summary>
        public void SetValue(IMetaDataMember member, object row, object value)
        {
            var messageRow = row as MessageRowData;
            if ((messageRow != null) && member.AutoIncrement)
            {
                messageRow.SyncRowId = value as long?;
            }
        }

        /// <summary>
        /// Later calls for the same member overwrite earlier ones; these values are used only when
        /// ColumnData lacks the column.
        /// </summary>
        public void AddValue(IMetaDataMember member, object value)
        {
            if (member == null)
            {
                throw new ArgumentNullException(nameof(member));
            }

            _additionalValues[member] = value;
        }
    }
}
