/*
 * Keeps at most one GPS tracking instance in a shared static field and writes the positions it
 * reports to the app database. Start and Stop take a one-slot semaphore before touching that
 * field, so overlapping calls run one after another. Start creates, retunes or clears the instance
 * depending on the interval, and SavePositionsAsync stores each batch it is handed.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.BackgroundTasks;
using WelriVio.Data;
using WelriVio.Framework.Services;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Win.Services
{
    public class AppGpsTrackingService : GpsTrackingService
    {
        private readonly IAppsDataContextProvider _db;

        private AppGpsTrackingService(ILogger logger, IAppsDataContextProvider db)
            : base(logger)
        {
            _db = db;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or observe its exceptions. A null, zero
        /// or negative interval takes the Stop path.
        /// </summary>
        public static async void Start(ILogger logger, IAppsDataContextProvider db, TimeSpan? trackingInterval)
        {
            if (trackingInterval != null && trackingInterval > TimeSpan.Zero)
            {
                await _instanceLock.WaitAsync();

                try
                {
                    var instance = _instance;

                    if (instance == null)
                        instance = new AppGpsTrackingService(logger, db);
                    else if (instance.TimerInterval == trackingInterval.Value)
                        return;

                    instance.TimerInterval = trackingInterval.Value;

                    // On failure the field becomes null, which also discards an existing instance
                    // whose interval was just changed.
                    if (!(await instance.TryStartAsync()))
                    {
                        instance.Dispose();
                        instance = null;
                    }

                    _instance = instance;
                }
                finally
                {
                    _instanceLock.Release();
                }
            }
            else
            {
                Stop();
            }
        }

        public static async void Stop()
        {
            await _instanceLock.WaitAsync();

            try
            {
                var instance = _instance;

                if (instance != null)
                {
                    instance.Dispose();
                    _instance = null;
                }
            }
            finally
            {
                _instanceLock.Release();
            }
        }

        protected override Task SavePositionsAsync(IEnumerable<GpsTrackingPosition> positions)
        {
            var db = _db.CreateDataContext();

            foreach (var position in positions)
            {
                // Each position is queued with the DateTime part of its timestamp and the fixed
                // "GPS" source, then committed together by one SubmitChanges.
                db.PerformSaveMobileDeviceLocation(position.DateTime.DateTime, position.Latitude, position.Longitude, "GPS");
            }

            db.SubmitChanges();

            // All work is done synchronously, so an already completed task is returned.
            return Task.FromResult(true);
        }

        private static AppGpsTrackingService _instance = null;
        private static SemaphoreSlim _instanceLock = new SemaphoreSlim(1);
    }
}
