/*
 * Supplies framework data contexts and the meta model to callers.
 */
using WelriVio.Database;

namespace WelriVio.AppData.Model
{
    public interface IDataContextProvider
    {
        FwDataContext CreateDataContext();
        IMetaModel GetMetaModel();
    }
}
