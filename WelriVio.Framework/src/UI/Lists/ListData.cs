/*
 * Ties list data to a Prism event aggregator: while the list is active it subscribes to
 * DataChangedEvent, and when it turns inactive it unsubscribes, so each published change reaches
 * the overridable OnDataChanged only while the list is active.
 */
using System;
using WelriVio.AppData;
using WelriVio.UI.Lists;
using WelriVio.UI.Summaries;
using Prism.Events;
using Unity;

namespace WelriVio.Framework.UI.Lists
{
    public abstract class ListData<T> : ListDataBase<T> where T : class
    {
        public IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Leaves EventAggregator null, so activation changes never subscribe to data changes.
        /// </summary>
        protected ListData()
        {
        }

        protected ListData([OptionalDependency]IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
        }

        protected ListData(ISummaryDefController summaryDefController, [OptionalDependency]IEventAggregator eventAggregator) : base(summaryDefController)
        {
            EventAggregator = eventAggregator;
        }
        
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (EventAggregator != null)
            {
                if (IsActive)
                {
                    // UIThread dispatch runs OnDataChanged on the UI thread whatever thread
                    // published the event.
                    EventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged, ThreadOption.UIThread);
                }
                else
                {
                    EventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
                }
            }
        }

        /// <summary>
        /// Default ignores changes; derived lists override it to react.
        /// </summary>
        protected virtual void OnDataChanged(DataChangedEventArgs args)
        {
        }
    }
}
