using WelriVio.Database;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
    /// <summary>
    /// The app's database controller: opens and logs into the local database and creates the app's
    /// data contexts.
    /// </summary>
    public interface IAppDatabaseController : IDatabaseController, IAppsDataContextProvider
    {
        IMetaModel GetMetaModel();
    }
}
