/*
 * Keeps service registrations in two layers, Session and DataReady, and starts or stops each layer
 * as the application moves between None, Session and DataReady. Registration picks the layer one
 * step above the current one, and creation is deferred until that layer first starts. Stopping a
 * layer removes its registrations, so those services must be registered again before the layer can
 * start anew. Start and stop times per service go to the performance logger, and a failing service
 * is logged without halting the rest of its layer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Services.Sync;
using WelriVio.Utility;

namespace WelriVio.Services
{
    public sealed class ServiceManager : IServiceManager, IDisposable
    {
        private readonly ILogger _logger;
        private readonly IPerfLogger _perfLogger;


        /// <summary>
        /// Pairs a registered type with its factory, the instance once created, and the layer it
        /// belongs to.
        /// </summary>
        private class ServiceRegistration
        {
            public Type ServiceType { get; set; }
            public Func<IService> CreateFunc { get; set; }

            public IService Service { get; set; }
            public ServiceLayer Layer { get; set; }
        }

        private readonly List<ServiceRegistration> _services = new List<ServiceRegistration>();

        public ServiceLayer CurrentServiceLayer { get; private set; }


        public ServiceManager(ILogger logger, IPerfLogger perfLogger)
        {
            _logger = logger;
            _perfLogger = perfLogger;
        }


        public async Task SwitchServiceLayerAsync(ServiceLayer layer)
        {
            if (layer == CurrentServiceLayer)
                return;

            // DataReady is reachable only from Session, so a jump from None to DataReady throws
            // before any state changes.
            if (layer == ServiceLayer.DataReady && CurrentServiceLayer != ServiceLayer.Session)
                throw new ArgumentOutOfRangeException(nameof(layer), layer, $"Current {nameof(CurrentServiceLayer)} must be {nameof(ServiceLayer.Session)}");

            var lastServiceLayer = CurrentServiceLayer;

            CurrentServiceLayer = layer;
            switch (layer)
            {
                // Going to None stops DataReady first and then Session, so the higher layer is
                // torn down before the lower one.
                case ServiceLayer.None:
                    await RemoveServicesAsync(ServiceLayer.DataReady);
                    await RemoveServicesAsync(ServiceLayer.Session);
                    break;
                case ServiceLayer.Session:
                    // Returning from DataReady only stops DataReady, because Session services are
                    // still running; coming from None starts Session.
                    if (lastServiceLayer == ServiceLayer.DataReady)
                        await RemoveServicesAsync(ServiceLayer.DataReady);
                    else
                        await StartServicesAsync(ServiceLayer.Session);
                    break;
                case ServiceLayer.DataReady:
                    await StartServicesAsync(ServiceLayer.DataReady);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(layer),layer, null);
            }
        }

        private async Task RemoveServicesAsync(ServiceLayer layer)
        {
            var services = new List<IService>();
            // The index advances only when nothing is removed, because RemoveAt shifts the next
            // entry into slot i. Registrations that never got an instance are dropped too.
            for(int i=0;i<_services.Count;)
            {
                var reg = _services[i];
                if (reg.Layer == layer)
                {
                    if(reg.Service != null) services.Add(reg.Service);
                    _services.RemoveAt(i);
                }
                else
                    i++;
            }

            // Services stop in reverse registration order, so a later-registered service stops
            // before the ones registered before it.
            services.Reverse();
            foreach (var service in services)
            {
                try
                {
                    var sw = Stopwatch.StartNew();
                    await service.StopAsync();
                    sw.Stop();
                    _perfLogger.Log(nameof(ServiceManager), "Stop-" + service.GetType().Name, (int)sw.ElapsedMilliseconds);
                }
                catch (Exception ex)
                {
                    _logger.HandleException(ExceptionType.Normal, ex);
                }
            }
        }

        private async Task StartServicesAsync(ServiceLayer layer)
        {
            // Copied to an array so registrations added while a start is awaited cannot break the
            // enumeration.
            var toStart = _services.Where(x => x.Layer == layer).ToArray();
            foreach (var service in toStart)
            {
                try
                {
                    // An existing instance is reused; otherwise the factory runs, and a null
                    // result is logged as an error for this service only.
                    var workingService = service.Service ?? service.CreateFunc();
                    if (workingService == null)
                        throw new InvalidOperationException($"Failed to create service of type {service.ServiceType}");
                    service.Service = workingService;
                    var sw = Stopwatch.StartNew();
                    await workingService.StartAsync();
                    sw.Stop();
                    _perfLogger.Log(nameof(ServiceManager), "Start-" + service.Service.GetType().Name, (int)sw.ElapsedMilliseconds);
                }
                catch (Exception ex)
                {
                    _logger.HandleException(ExceptionType.Normal, ex);
                }
            }
        }


        public void RegisterService<T>(Func<T> creator) where T : IService
        {
            // Services registered at None join Session, and those registered at Session join
            // DataReady; once DataReady is current, registration throws.
            ServiceLayer nextLayer;
            switch (CurrentServiceLayer)
            {
                case ServiceLayer.None:
                    nextLayer = ServiceLayer.Session;
                    break;
                case ServiceLayer.Session:
                    nextLayer = ServiceLayer.DataReady;
                    break;
                default:
                    throw new InvalidOperationException("Services cannot be registered once the application enters the data ready layer");
            }

            var serviceType = typeof(T);

            // Each type may be registered once across both layers; a layer switch that removes a
            // registration frees its type to be registered again.
            if(_services.Any(x => x.ServiceType == serviceType))
                throw new InvalidOperationException($"Service of type {serviceType} has already been registered");

            _services.Add(new ServiceRegistration
            {
                ServiceType= serviceType,
                Layer = nextLayer,
                CreateFunc = () => creator()
            });
        }

        public IReadOnlyList<SyncServiceStatus> GetSyncServiceStatuses()
        {
            var result = new List<SyncServiceStatus>();
            foreach (var registration in _services)
            {
                // Only running services that implement ISyncingService and have a non-null
                // LastStatus contribute; the result is a new array.
                if (registration?.Service?.IsRunning != true)
                    continue;
                if (!(registration.Service is ISyncingService syncingService))
                    continue;
                var status = syncingService.LastStatus;
                if (status != null)
                    result.Add(status);
            }

            return result.ToArray();
        }

        public void Dispose()
        {
            foreach (var reg in _services.ToArray())
            {
                try
                {
                    if (reg.Service != null)
                    {
                        var sw = Stopwatch.StartNew();
                        // Each stop runs on a pool thread and is blocked on, so disposal waits for
                        // every created service in turn, in registration order rather than the
                        // reversed order used by layer switches.
                        Task.Run(() => reg.Service.StopAsync()).GetAwaiter().GetResult();
                        sw.Stop();
                        _perfLogger.Log(nameof(ServiceManager), "Stop-" + reg.Service.GetType().Name,
                            (int)sw.ElapsedMilliseconds);
                    }
                }
                catch (Exception ex)
                {
                    _logger.HandleException(ExceptionType.Normal, ex);
                }
            }
            _services.Clear();
        }
    }
}
