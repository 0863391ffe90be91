/*
 * Times named operations and reports elapsed milliseconds to an IPerfLogger sink. Track starts a
 * stopwatch inside a disposable, and disposing it sends group, name and milliseconds to the
 * logger, so a using block measures its body. The sinks here discard, trace through an ILogger, or
 * write to debug output.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace WelriVio.Utility
{
   public static class PerfLogger
   {
      /// <summary>
      /// Resolved from LoggerManager.Instance on every read, so it follows whatever sink is
      /// configured there.
      /// </summary>
      public static IPerfLogger Current { get { return LoggerManager.Instance.PerfLogger; } }

      public static IDisposable Track( this IPerfLogger perfLogger, string group, string name )
      {
         return new TrackedTime( perfLogger, group, name );
      }

      private class TrackedTime : IDisposable
      {
         private readonly IPerfLogger _logger;
         private readonly Stopwatch _sw;
         private readonly string _group;
         private readonly string _name;

         public TrackedTime( IPerfLogger logger, string group, string name )
         {
            _logger = logger;
            _group = group;
            _name = name;
            _sw = Stopwatch.StartNew();
         }

         public void Dispose()
         {
            // The cast to int drops any fractional part, so 12.9 elapsed milliseconds is reported
            // as 12.
            _logger.Log( _group, _name, (int)_sw.ElapsedMilliseconds );
         }
      }
   }

   public class NullPerfLogger : IPerfLogger
   {
      public void Log( string group, string name, int milliseconds )
      {
      }
   }

   public class LoggerPerfLogger : IPerfLogger
   {
      private readonly ILogger _logger;

      public LoggerPerfLogger( ILogger logger )
      {
         _logger = logger;
      }

      public void Log( string group, string name, int milliseconds )
      {
         // The number is formatted with the invariant culture before being passed as a format
         // argument.
         _logger.Trace( "{0}: {1} in {2}ms", group, name, milliseconds.ToString( CultureInfo.InvariantCulture ) );
      }
   }

   public class DebugPerfLogger : IPerfLogger
   {
      public void Log( string group, string name, int milliseconds )
      {
         // Any exception from debug output is swallowed, so this method does not throw into the
         // timed code.
         try
         {
            Debug.WriteLine( group + ": " + name + " in " + milliseconds.ToString( CultureInfo.InvariantCulture ) + "ms" );
         }
         catch
         {
         }
      }
   }
}
