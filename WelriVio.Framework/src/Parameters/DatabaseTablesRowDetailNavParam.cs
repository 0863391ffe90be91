/*
 * Carries one row's data as string keys and values to a row-detail navigation target. The
 * dictionary is kept by reference and marked for data-contract serialization.
 */
using System.Collections.Generic;

using WelriVio.UI;
using System.Runtime.Serialization;

namespace WelriVio.Framework.Parameters
{
    [DataContract]
    public class DatabaseTablesRowDetailNavParam : NavigationParameter<DatabaseTablesRowDetailNavParam>
    {
        [DataMember]
        public Dictionary<string, string> RowData { get; private set; }
        public DatabaseTablesRowDetailNavParam(Dictionary<string, string> rowData)
        {
            RowData = rowData;
        }
    }
}
