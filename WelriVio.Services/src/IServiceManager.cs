/*
 * Declares a manager that registers service factories, switches asynchronously between
 * ServiceLayer levels and reports sync service statuses. ServiceLayer lists None, Session and
 * DataReady in that order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVio.Services
{
    public interface IServiceManager : IDisposable
    {
        Task SwitchServiceLayerAsync(ServiceLayer layer);

        void RegisterService<T>(Func<T> creator) where T : IService;

        IReadOnlyList<Sync.SyncServiceStatus> GetSyncServiceStatuses();      
    }

    public enum ServiceLayer
    {
        None,
        Session,
        DataReady
    }
}
