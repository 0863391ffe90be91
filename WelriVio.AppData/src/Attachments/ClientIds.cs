using System.Linq;
using WelriVio.AppData.Model;
using ClientGeneratedKey = WelriVio.Data.ClientGeneratedKey;

namespace WelriVio.AppData.Attachments
{
    /// <summary>
    /// Keys for rows made on the device before the server gives them theirs: one falling counter
    /// per table column, starting at -1, so they never meet a server key.
    /// </summary>
    internal static class ClientIds
    {
        public static long Next(FwDataContext ctx, string tableName, string columnName)
        {
            var keys = ctx.ClientGeneratedKeys;
            var key = keys.FirstOrDefault(x => x.TableName == tableName && x.ColumnName == columnName);
            if (key == null)
            {
                key = new ClientGeneratedKey { TableName = tableName, ColumnName = columnName, ClientId = -1 };
                keys.InsertOnSubmit(key);
            }
            else
            {
                keys.Attach(key);
                key.ClientId--;
            }

            ctx.SubmitChanges(false);
            return key.ClientId;
        }
    }
}
