/*
 * Names a table and carries one row of message data, with its primary key and ETag strings.
 */
using WelriVio.Metadata;

namespace WelriVio.AppData.Messages
{
    public class MessageTableData
    {
        public string TableName
        {
            get;
            set;
        }

        public string PrimaryKeyString
        {
            get;
            set;
        }

        public string ETagString
        {
            get;
            set;
        }
        
        public MessageRowData RowData
        {
            get;
            set;
        }

        /// <summary>
        /// Converts the name to a server attribute name before the lookup. It returns null when
        /// there is no row data, no such column, or a value that is not a string.
        /// </summary>
        public string GetRowValue(string propertyName)
        {
            if (RowData?.ColumnData == null)
            {
                return null;
            }

            var columnName = RemoteNaming.ToServerAttributeName(propertyName);
            return RowData.ColumnData.TryGetValue(columnName, out object value)
                ? value as string
                : null;
        }
    }
}
