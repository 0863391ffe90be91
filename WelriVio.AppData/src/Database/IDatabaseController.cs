using WelriVio.AppData.Model;

namespace WelriVio.AppData.Database
{
    /// <summary>
    /// The app's database, from which data contexts are made.
    /// </summary>
    public interface IDatabaseController : IDataContextProvider
    {
    }
}
