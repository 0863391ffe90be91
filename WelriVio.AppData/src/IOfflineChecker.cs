using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData
{
    /// <summary>
    /// Tells whether a page would fail while the device is offline.
    /// </summary>
    public interface IOfflineChecker
    {
        Task<bool> WillFailAsOffline(EntityDataSource dataSource, IEnumerable<CpiCommandGroup> commandGroups, IEnumerable<CpiElementContent> elementsContent);
    }
}
