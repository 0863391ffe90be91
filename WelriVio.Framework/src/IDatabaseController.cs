/*
 * Declares how code obtains data contexts and the meta model, and the wider contract for creating,
 * logging into, exporting and deleting databases identified by an integer id.
 */
using WelriVio.Data;
using WelriVio.Database;

namespace WelriVio.Framework
{
    /// <summary>
    /// DataAccessor, UpdateHandler and AppParameters depend only on this narrower interface and
    /// call CreateDataContext for each new context they need.
    /// </summary>
    public interface IDataContextProvider
    {
        DataContext CreateDataContext();
        IMetaModel GetMetaModel();
    }

    public interface IDatabaseController : IDataContextProvider
    {
        bool DoesDatabaseExist(int id);
        void CreateDatabaseForUser(int id, string userName, string password);
        void CreateAndLoginDatabaseFromData(int id, string exportData, out string userName);

        bool Login(int id, string userName, string password);
        void DeleteDatabase(int id);
        int ConnectedDatabaseId { get; }
        void ChangePassword(string newPassword);

        /// <summary>
        /// Must ONLY be invoked by the framework.
        /// </summary>
        /// <returns>True if successful.</returns>
        bool ForceChangePassword(int id, string newPassword, bool keepLoggedIn = false);

        void ReloadMetaModel();

        string ExportData();
        byte[] ExportDataAsBytes();
        void Disconnect();

        bool TraceFlag { get; set; }
    }
}
