/*
 * Collects GPS positions from two sources and hands them to a subclass for storage. TryStartAsync
 * requests one position, registers a background task with the timer interval and accuracy, then
 * enables the timer. On each tick, positions buffered by the background task are saved and cleared
 * first, and their newest timestamp moves _lastUpdate forward. A foreground poll then runs only if
 * no position arrived within the last interval. Disposing unregisters the background task.
 */
#region Using Directives

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Devices.Geolocation;
using Windows.ApplicationModel.Background;
using WelriVio.Services;
using WelriVio.Utility;
using WelriVio.BackgroundTasks;

#endregion

namespace WelriVio.Framework.Services
{
    public abstract class GpsTrackingService : TimerService
    {
        /// <summary>
        /// Applied to each Geolocator created here and passed to the background task when it is
        /// registered.
        /// </summary>
        public PositionAccuracy DesiredAccuracy { get; set; }


        public GpsTrackingService(ILogger logger)
            : base(logger)
        {
            DesiredAccuracy = PositionAccuracy.Default;
        }


        public async Task<bool> TryStartAsync()
        {
            try
            {
                // Make sure we have location permissions
                await new Geolocator
                {
                    DesiredAccuracy = DesiredAccuracy
                }.GetGeopositionAsync();

                // Start the background task
                if (await GpsTrackingBackgroundTask.RegisterAsync(TimerInterval, DesiredAccuracy) == null)
                    Logger?.Warning("Unable to start GPS tracking background task");

                // Enable the service timer
                IsTimerEnabled = true;
                // Returns true even when background registration failed; only the warning above
                // records that.
                return true;
            }
            catch (Exception)
            {
                // A failure before the timer is enabled leaves the timer off.
                Logger?.Warning("Unable to start GPS tracking service");
                return false;
            }
        }

        /// <summary>
        /// This is async void, so exceptions cannot reach the caller and are logged here instead.
        /// </summary>
        protected override async void OnTick()
        {
            try
            {
                // Save any positions stored during background task execution
                await SaveBackgroundTaskPositions();

                // Check if we also need to poll location
                if (_lastUpdate <= DateTime.Now.Subtract(TimerInterval))
                {
                    // Example: with a five minute interval and _lastUpdate at 10:00, a tick at
                    // 10:04 skips polling and a tick at 10:05 polls.
                    var geolocator = new Geolocator
                    {
                        DesiredAccuracy = DesiredAccuracy
                    };

                    // Get location if available
                    if (geolocator.LocationStatus != PositionStatus.Disabled && geolocator.LocationStatus != PositionStatus.NotAvailable)
                    {
                        var position = await geolocator.GetGeopositionAsync();

                        await SavePositionsAsync(new []
                        {
                            new GpsTrackingPosition(
                                DateTimeOffset.Now,
                                position.Coordinate.Point.Position.Latitude,
                                position.Coordinate.Point.Position.Longitude)
                        });
                        // Set only after the save succeeds, so a failed save leaves the next tick
                        // due to poll again.
                        _lastUpdate = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        private async Task SaveBackgroundTaskPositions()
        {
            try
            {
                // Read positions stored by the background task
                var positions = await GpsTrackingBackgroundTask.GetTrackedPositionsAsync();

                // Get the latest timestamp saved
                foreach (var position in positions)
                {
                    var dt = position.DateTime.DateTime;
                    // Keeps only the maximum, so the order of the batch does not matter.
                    if (dt > _lastUpdate)
                    {
                        _lastUpdate = dt;
                    }
                }

                // Anything left to save?
                if (positions.Any())
                {
                    // Save to storage
                    await SavePositionsAsync(positions);

                    // Clear read locations
                    await GpsTrackingBackgroundTask.ClearTrackingDataAsync();
                }
            }
            catch (Exception ex)
            {
                // If saving throws, clearing is skipped and the same buffered positions are read
                // again on the next tick.
                LogException(ex);
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stop any registered background task
                var bgTask = GpsTrackingBackgroundTask.GetRegisteredTask();
                if (bgTask != null)
                {
                    // Passing true also cancels an instance of the task that is currently running.
                    bgTask.Unregister(true);
                }
            }

            // Continue with service disposal
            base.Dispose(disposing);
        }

        /// <summary>
        /// Receives either one polled position or a whole background batch to persist.
        /// </summary>
        protected abstract Task SavePositionsAsync(System.Collections.Generic.IEnumerable<GpsTrackingPosition> positions);

        /// <summary>
        /// MinValue makes the first tick poll unless buffered positions are newer than one interval
        /// ago.
        /// </summary>
        private DateTime _lastUpdate = DateTime.MinValue;
    }
}
