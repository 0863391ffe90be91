/*
 * A Windows background task that, each time its time trigger fires, takes one location reading and
 * appends it to a file in the app's local folder. Each entry is a caret-separated line holding the
 * UTC time, latitude and longitude. Registering asks for background access, removes any earlier
 * registration with the same name, saves the chosen accuracy in local settings and sets a
 * repeating trigger. Run reads that saved accuracy back before it locates. Static helpers let the
 * app read the stored lines back as positions in local time, or delete the file. A cancellation
 * source field connects the Canceled event to the pending location request.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace WelriVio.BackgroundTasks
{
   public sealed class GpsTrackingBackgroundTask : IBackgroundTask
   {
      const string TaskName = "GpsTrackingBackgroundTask";
      const string TaskEntryPoint = "WelriVio.BackgroundTasks.GpsTrackingBackgroundTask";
      const string TrackingFileName = "GpsTracking.txt";
      const string UmaSettingGroup = "Uma";
      const string GpsTrackingSettingGroup = "GpsTracking";
      const string DesiredAccuracySettingName = "DesiredAccuracy";

      /// <summary>
      /// Created in Run and set back to null in its finally block or by OnCanceled, so a second
      /// cancel finds null and does nothing.
      /// </summary>
      private CancellationTokenSource _cancellationTokenSource;

      public async void Run(IBackgroundTaskInstance taskInstance)
      {
         var deferral = taskInstance.GetDeferral();

         try
         {
            taskInstance.Canceled += this.OnCanceled;
            if (_cancellationTokenSource is null)
            {
               _cancellationTokenSource = new CancellationTokenSource();
            }
            // The token is taken into a local so that nulling the field later does not detach it
            // from the request being awaited.
            var cancellationToken = _cancellationTokenSource.Token;

            var locator = new Geolocator();
            locator.DesiredAccuracy = GetDesiredAccuracy();
            // AsTask with the token lets a cancel abort the location request. The resulting
            // exception is swallowed below, so no position is saved.
            var pos = await locator.GetGeopositionAsync().AsTask(cancellationToken);
            await SavePositionAsync(pos);
         }
         catch (Exception)
         {
            // ignore
         }
         finally
         {
            _cancellationTokenSource = null;
            // Completing the deferral in finally tells the system the task has ended, whether or
            // not a position was written.
            deferral.Complete();
         }
      }

      private async Task SavePositionAsync(Geoposition pos)
      {
         var timeStamp = DateTimeOffset.UtcNow;
         var latitude = pos.Coordinate.Point.Position.Latitude;
         var longitude = pos.Coordinate.Point.Position.Longitude;

         // XmlConvert writes text that does not depend on culture, so GetTrackedPositions can
         // parse it back with the same converters on any locale.
         var posStr = string.Join("^",
            System.Xml.XmlConvert.ToString(timeStamp),
            System.Xml.XmlConvert.ToString(latitude),
            System.Xml.XmlConvert.ToString(longitude)
            );

         var line = posStr + System.Environment.NewLine;

         StorageFile file = await ApplicationData.Current.LocalFolder.CreateFileAsync(TrackingFileName, CreationCollisionOption.OpenIfExists);
         await FileIO.AppendTextAsync(file, line);

         // shrink log-file to size
         var fileProperties = await file.GetBasicPropertiesAsync();
         // The file grows until it passes 7500 bytes and is then cut back to its newest 100 lines.
         if (fileProperties.Size > 7500)
         {
            await ShrinkFileLines(file, 100);
         }
      }

      private static async Task ShrinkFileLines(StorageFile file, int lineCount)
      {
         var lines = await FileIO.ReadLinesAsync(file);
         // New lines are appended at the end, so removing index 0 drops the oldest first. For
         // example, 130 lines loses its first 30.
         while (lines.Count > lineCount)
         {
            lines.RemoveAt(0);
         }
         await FileIO.WriteLinesAsync(file, lines);
      }

      private void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
      {
         if (_cancellationTokenSource != null)
         {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource = null;
         }
      }

      public static IAsyncOperation<IEnumerable<GpsTrackingPosition>> GetTrackedPositionsAsync()
      {
         return GetTrackedPositions().AsAsyncOperation();
      }

      private static async Task<IEnumerable<GpsTrackingPosition>> GetTrackedPositions()
      {
         List<GpsPositionSnapshot> posList = new List<GpsPositionSnapshot>();
         // OpenIfExists creates an empty file when none exists, so reading before any tracking
         // returns an empty list.
         StorageFile file = await ApplicationData.Current.LocalFolder.CreateFileAsync(TrackingFileName, CreationCollisionOption.OpenIfExists);
         var lines = await FileIO.ReadLinesAsync(file);
         foreach (var line in lines)
         {
            // Each line is expected to hold the three fields written by SavePositionAsync. A line
            // with fewer fields makes the index throw, and the whole read fails.
            var parts = line.Split('^');
            DateTimeOffset timestamp = System.Xml.XmlConvert.ToDateTimeOffset(parts[0]).ToLocalTime();

            var latitude = System.Xml.XmlConvert.ToDouble(parts[1]);
            var longitude = System.Xml.XmlConvert.ToDouble(parts[2]);
            posList.Add(new GpsPositionSnapshot(timestamp, latitude, longitude));
         }
         return posList;
      }

      public static IAsyncAction ClearTrackingDataAsync()
      {
         return ClearTrackingData().AsAsyncAction();
      }

      private static async Task ClearTrackingData()
      {
         // TryGetItemAsync yields null when the file is absent, so clearing with no data does
         // nothing.
         var file = await ApplicationData.Current.LocalFolder.TryGetItemAsync(TrackingFileName);
         if (file != null)
         {
            await file.DeleteAsync();
         }
      }

      public static IAsyncOperation<IBackgroundTaskRegistration> RegisterAsync(TimeSpan period)
      {
         return RegisterAsync(period, PositionAccuracy.Default);
      }

      public static IAsyncOperation<IBackgroundTaskRegistration> RegisterAsync(TimeSpan period, PositionAccuracy accuracy)
      {
         return Register(period, accuracy).AsAsyncOperation();
      }

      private static async Task<IBackgroundTaskRegistration> Register(TimeSpan period, PositionAccuracy accuracy)
      {
         try
         {
            var status = BackgroundExecutionManager.GetAccessStatus();
            // Access is requested only while the status is Unspecified. An earlier denial is not
            // asked again and leads to a null result.
            if (status == BackgroundAccessStatus.Unspecified)
            {
               status = await BackgroundExecutionManager.RequestAccessAsync();
            }
            switch (status)
            {
               case BackgroundAccessStatus.Unspecified:
               case BackgroundAccessStatus.DeniedByUser:
               case BackgroundAccessStatus.DeniedBySystemPolicy:
                  return null;
            }

            // unregister if background task already exists
            var existingTask = GetRegisteredTask();
            if (existingTask != null)
            {
               // Passing true also cancels a running instance, so only one registration under
               // TaskName remains.
               existingTask.Unregister(true);
            }

            SetDesiredAccuracy(accuracy);

            // timeTrigger is measured in minutes
            var timeTrigger = new TimeTrigger((uint)Math.Max(15, (int)Math.Ceiling(period.TotalMinutes)), false);
            var builder = new BackgroundTaskBuilder();
            builder.Name = TaskName;
            builder.TaskEntryPoint = TaskEntryPoint;
            builder.SetTrigger(timeTrigger);
            return builder.Register();
         }
         catch (Exception)
         {
            // Any failure while registering is reported as null, the same result as a denied
            // access.
            return null;
         }
      }

      private static void SetDesiredAccuracy(PositionAccuracy accuracy)
      {
         var container = GetGpsTrackingDataContainer();
         // Stored as the enum's name so GetDesiredAccuracy can parse it back in a later background
         // run.
         container.Values[DesiredAccuracySettingName] = accuracy.ToString();
      }

      private static PositionAccuracy GetDesiredAccuracy()
      {
         var container = GetGpsTrackingDataContainer();
         if (container.Values.TryGetValue(DesiredAccuracySettingName, out var value))
         {
            // A missing, non-string or unparseable value falls back to PositionAccuracy.Default.
            if (value is string && Enum.TryParse((string)value, out PositionAccuracy accuracy))
            {
               return accuracy;
            }
         }
         return PositionAccuracy.Default;
      }

      private static ApplicationDataContainer GetGpsTrackingDataContainer()
      {
         // With Always, each container is opened if present and created if not, giving the nested
         // Uma then GpsTracking settings.
         return ApplicationData.Current.LocalSettings.CreateContainer(UmaSettingGroup, ApplicationDataCreateDisposition.Always)
            .CreateContainer(GpsTrackingSettingGroup, ApplicationDataCreateDisposition.Always);
      }

      public static IBackgroundTaskRegistration GetRegisteredTask()
      {
         foreach (var reg in BackgroundTaskRegistration.AllTasks)
         {
            // Registrations are matched by name alone, and the first match is returned.
            if (reg.Value.Name == TaskName)
            {
               return reg.Value;
            }
         }
         return null;
      }
   }
}
