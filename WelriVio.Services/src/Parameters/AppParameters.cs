/*
 * Keeps the client parameter table as an in-memory name-to-value map. It is loaded from
 * MobileClientParam rows when the service starts, and reloaded on a background thread whenever a
 * data change touches that table. Each load builds a fresh dictionary under a lock and swaps it
 * in, so Get reads a complete map without locking. After the swap, keys that are new or have a
 * changed value are published together in one AppParameterChangedEvent.
 */
using System;
using System.Collections.Generic;
using WelriVio.AppData;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Services.Parameters
{
   public sealed class AppParameters : Service, IAppParameters, IParameters
   {
        #region Private definitions     

        private readonly IEventAggregator _eventAggregator;
        private readonly IDataContextProvider _dataContextProvider;
        /// <summary>
        /// Serialises loads so two reloads cannot interleave their read and swap; Get does not take
        /// it.
        /// </summary>
        private readonly object _updateLock = new object();
        /// <summary>
        /// The map is replaced whole rather than edited. It starts empty, so the first load reports
        /// every parameter as changed.
        /// </summary>
        private Dictionary<string, string> _values = new Dictionary<string, string>();

      #endregion

      #region Constructor

      public AppParameters(ILogger logger, IDataContextProvider dataContextProvider, IEventAggregator eventAggregator) : base(logger)
      {
         _dataContextProvider = dataContextProvider;
         _eventAggregator = eventAggregator;
      }

      #endregion 

      #region Service Implementation

      protected override void OnStart()
      {
         base.OnStart();
         
         //Synchronously when started
         LoadParameters();

         // Subscribed only after the synchronous first load, so the initial values do not depend
         // on an event arriving.
         _eventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged, ThreadOption.BackgroundThread);
      }

      protected override void OnStop()
      {
         _eventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);

         base.OnStop();
      }
      #endregion

      #region Private methods
      void OnDataChanged(DataChangedEventArgs args)
      {
         if (args.ChangeSet.HasChanges<MobileClientParam>())
         {
            ReloadParameters();
         }
      }

      private void LoadParameters()
      {
         Dictionary<string,string> newValues = new Dictionary<string, string>();
         Dictionary<string, string> oldValues;
         lock (_updateLock)
         {
            var dtx = _dataContextProvider.CreateDataContext();
            foreach (var rec in dtx.GetTable<MobileClientParam>())
            {
               // If a parameter name repeats, the last row read wins.
               newValues[rec.Parameter] = rec.Value;
            }
            oldValues = _values;
            _values = newValues;
         }
         // Published after the lock is released, so handlers do not run while it is held.
         FireAppParameterChangedEvent(oldValues, newValues);
      }
      
      private void FireAppParameterChangedEvent(Dictionary<string, string> oldValues, Dictionary<string, string> newValues)
      {
         List<string> paramClientCloudError = new List<string>();
         foreach (var kvp in newValues)
         {
            // Example: old {A=1,B=2} and new {A=1,B=3,C=4} report B and C. A key present only in
            // old is not listed.
            if (!oldValues.TryGetValue(kvp.Key, out var oldValue) || oldValue != kvp.Value)
            {
                paramClientCloudError.Add(kvp.Key);
            }
         }

         if (paramClientCloudError.Count > 0)
         {
            AppParameterChangedEventArgs args = new AppParameterChangedEventArgs(paramClientCloudError);
            _eventAggregator.GetEvent<AppParameterChangedEvent>().Publish(args);
         }
       }
      #endregion

      #region IAppParameters Implementation
      public void ReloadParameters()
      {
         LoadParameters();
      }

      public IParameters Parameters => this;

      public IParameters GetSubGroup(string path)
      {
         throw new NotSupportedException();
      }

      public string Get(string name)
      {
         // Unknown names return null, which the extension methods map to their defaults.
         if (_values.TryGetValue(name, out var value))
         {
            return value;
         }
         return null;
      }
      #endregion
   }
}
