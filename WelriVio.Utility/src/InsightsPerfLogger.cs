using System;

namespace WelriVio.Utility
{
   /// <summary>
   /// Channels performance entries to an insights target.
   /// </summary>
   public class InsightsPerfLogger : IPerfLogger
   {
      private readonly IInsightsLogger _insights;

      /// <summary>
      /// Initializes an instance of the <see cref="InsightsPerfLogger"/> type.
      /// </summary>
      /// <param name="insights">Insights target to be used.</param>
      public InsightsPerfLogger(IInsightsLogger insights)
      {
         _insights = insights;
      }

      /// <summary>
      /// Logs a performance entry with group, name and duration. The description is automatically
      /// derived from the group and name.
      /// </summary>
      /// <param name="group">Group name for the performance event. Typically the module name.</param>
      /// <param name="name">Name of the performance event. Typically the method name.</param>
      /// <param name="milliseconds">Elapsed time in millisecond for the event.</param>
      public void Log(string group, string name, int milliseconds)
      {
         // Entries share one event name per group and name, e.g. "PerfLogger-Sync-Load", so the
         // sink can aggregate durations.
         var eventName = $"PerfLogger-{group}-{name}";
         var duration = TimeSpan.FromMilliseconds(milliseconds);
         // The event is assumed to have ended just now, so its start is back-dated by the duration
         // using local time.
         var startTime = DateTimeOffset.Now.Subtract(duration);
         _insights.TrackTime(eventName, startTime, duration);
      }
   }
}
