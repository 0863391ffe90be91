/*
 * Finds the row with a given RowId in a named table and returns that row's primary key as a key
 * reference.
 */
using System.Linq;
using WelriVio.Data;

namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemGetPkFromRowId : SystemFunction
    {
        public const string FunctionName = "GetPkFromRowId";

        public SystemGetPkFromRowId() : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            var tableName = parameters[0].GetString();
            var rowId = parameters[1].GetNumber();

            // A null table name, a null RowId or an unknown table each throw a ProcedureException
            // rather than returning null.
            if (tableName == null)
                throw new ProcedureException("TableName parameter of System.GetPkFromRowId cannot be null");

            if (rowId == null)
                throw new ProcedureException("RowId parameter of System.GetPkFromRowId cannot be null");

            var table = context.Metadata.MetaModel.GetTable(tableName);

            if (table == null)
                throw new ProcedureException($"System.GetPkFromRowId - Could not find table '{tableName}' in the local database");

            // If the table is not an ITable<RemoteRow>, the as-cast gives null and the function
            // returns null, the same result as when no row matches the RowId.
            var dbTable = context.DbDataContext.GetTable(table) as ITable<RemoteRow>;
            var row = dbTable?.FirstOrDefault(x => x.RowId == rowId.GetValueOrDefault());

            return row == null ? null : ObjPrimaryKey.FromPrimaryKey(context.Metadata.MetaModel, row).ToKeyRef();
        }
    }
}
