/*
 * One row of message data: key values and column values by name, plus SyncRowId, which
 * MessageRowDataAccessor.SetValue fills for auto-increment members.
 */
using System.Collections.Generic;

namespace WelriVio.AppData.Messages
{
    public class MessageRowData
    {
        public IReadOnlyDictionary<string, object> Keys
        {
            get;
            set;
        }

        public IReadOnlyDictionary<string, object> ColumnData
        {
            get;
            set;
        }
        
        internal long? SyncRowId
        {
            get;
            set;
        }
    }
}
