/*
 * Holds a message's per-table data as a settable sequence.
 */
using System.Collections.Generic;

namespace WelriVio.AppData.Messages
{
    public class MessageData
    {
        public IEnumerable<MessageTableData> TableData
        {
            get;
            set;
        }
    }
}
