/*
 * Maps a table's client key to the server keys recorded for it in ClientKeysMap. Given a column
 * name as the third argument, it returns only that column's server key value. With no column name,
 * or when no key part matches it, it returns the whole ServerKeys string. Without a mapping row it
 * returns an empty string.
 */
using System.Linq;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Database;
using ClientKeysMap = WelriVio.Data.Transitions.ClientKeysMap;

namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal sealed class SystemGetServerKeys1 : SystemFunction
    {
        public const string FunctionName = "GetServerKeys";
        /// <summary>
        /// Set by SetupData and read after it in OnExecute. Being static, it is shared by all
        /// instances and overwritten by every SetupData call.
        /// </summary>
        private static IMetaTable _table;

        public SystemGetServerKeys1() : base(FunctionName, 3)
        {
        }

        /// <summary>
        /// Also called by SystemGetServerKeys2, so it reads only the first two arguments: table
        /// name and client key.
        /// </summary>
        public static ClientKeysMap SetupData(ProcedureContext context, FuncParam[] parameters)
        {
            var tableName = parameters[0].GetString();
            var clientKey = parameters[1].GetString();
            
            _table = context.Metadata.MetaModel.GetTable(tableName);

            return context.DbDataContext.ClientKeysMap.FirstOrDefault(x => x.TableName == tableName && x.ClientKeys == clientKey);
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            var columnName = parameters[2].GetString();

            var row = SetupData(context, parameters);

            if (row != null)
            {
                if (!string.IsNullOrEmpty(columnName))
                {
                    var serverGuidKeys = ObjPrimaryKey.FromKeySeparatedValues(_table, row.ServerKeys);
                    foreach (var keyValue in serverGuidKeys.Values)
                    {
                        if (keyValue.Item1.ColumnName == columnName)
                            return keyValue.Item2;
                    }
                }

                return row.ServerKeys;
            }

            return string.Empty;
        }
    }
}
