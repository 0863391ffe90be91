/*
 * Extends IDataContextProvider with a method that creates an AppsDataContext.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
    public interface IAppsDataContextProvider : IDataContextProvider
    {
        AppsDataContext CreateDataContext();
    }
}
