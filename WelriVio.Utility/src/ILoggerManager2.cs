using System;

namespace WelriVio.Utility
{
   /// <summary>
   /// Interface for logging manager.
   /// </summary>
   public interface ILoggerManager2 : ILoggerManager, IDisposable
   {
      /// <summary>
      /// Gets a single <see cref="ILogger"/> for the manager.
      /// </summary>
      ILogger Logger { get; }

      /// <summary>
      /// Gets a single <see cref="IPerfLogger"/> for the manager.
      /// </summary>
      IPerfLogger PerfLogger { get; }

      /// <summary>
      /// Gets a single <see cref="IInsightsLogger"/> for the manager.
      /// </summary>
      IInsightsLogger Insights { get; }
      
      /// <summary>
      /// Adds a new regular <see cref="ILogger"/>.
      /// </summary>
      /// <param name="logger"><see cref="ILogger"/> to add</param>
      void AddLogger(ILogger logger);

      /// <summary>
      /// Adds a new performance <see cref="IPerfLogger"/>.
      /// </summary>
      /// <param name="logger"><see cref="IPerfLogger"/> to add</param>
      void AddLogger(IPerfLogger logger);

      /// <summary>
      /// Adds a new insights <see cref="IInsightsLogger"/>.
      /// </summary>
      /// <param name="logger"><see cref="IInsightsLogger"/> to add</param>
      void AddLogger(IInsightsLogger logger);

      /// <summary>
      /// Removes a regular <see cref="ILogger"/> from the manager.
      /// </summary>
      /// <param name="logger"><see cref="ILogger"/> to remove</param>
      void RemoveLogger(ILogger logger);

      /// <summary>
      /// Removes a performance <see cref="IPerfLogger"/> from the manager.
      /// </summary>
      /// <param name="logger"><see cref="IPerfLogger"/> to remove</param>
      void RemoveLogger(IPerfLogger logger);

      /// <summary>
      /// Removes a insights <see cref="IInsightsLogger"/> from the manager.
      /// </summary>
      /// <param name="logger"><see cref="IInsightsLogger"/> to remove</param>
      void RemoveLogger(IInsightsLogger logger);
   }
}
