/*
 * Links a page's view model to a shared work-task context. It exposes the context's sequence
 * numbers as nullable pass-throughs. When the page is navigated to, it attaches to the context's
 * WorkTaskChanged event and subscribes to the aggregator's enable and disable editing-group
 * events. When the page is navigated from, it detaches and unsubscribes again. Derived view models
 * react through the protected virtual hooks, which do nothing here.
 */
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using EnableEditingGroupEvent = WelriVio.Framework.UI.Observables.EnableEditingGroupEvent;
using DisableEditingGroupEvent = WelriVio.Framework.UI.Observables.DisableEditingGroupEvent;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Observables;
using Prism.Events;
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    public class ExecutionInstanceViewModel : EditingViewModel
    {
        public const string EditingGroupName = "WorkTask";

        private IEventAggregator _eventAggregator;

        #region Private Data

        /// <summary>
        /// Starts as true, so editing is allowed until a derived class sets it otherwise.
        /// </summary>
        private bool _isEditingAllowed = true;

        #endregion Private Data

        #region Public Properties
        public bool IsEditingAllowed
        {
            get { return _isEditingAllowed; }
            protected set
            {
                // Setting the same value again raises no property change and no hook call.
                if (_isEditingAllowed != value)
                {
                    _isEditingAllowed = value;
                    OnPropertyChanged(() => IsEditingAllowed);
                    OnIsEditingAllowedChanged();
                }
            }
        }

        private readonly IWorkTaskContext _workTaskContext;

        public IWorkTaskContext WorkTaskContext => _workTaskContext;

        /// <summary>
        /// These four return null when the context is null instead of throwing.
        /// </summary>
        public long? ExecutionInstanceSeq => WorkTaskContext?.ExecutionInstanceSeq;

        public long? TaskSeq => WorkTaskContext?.TaskSeq;

        public long? MobileWorkOrderSeq => WorkTaskContext?.MobileWorkOrderSeq;

        public long? WoNo => WorkTaskContext?.WoNo;

        public bool FormLoaded { get; protected set; }
        #endregion Public Properties

        public ExecutionInstanceViewModel(IWorkTaskContext workTaskContext, IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _workTaskContext = workTaskContext;
            EditingGroup = EditingGroupName;
        }

        #region Navigation
        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // A Refresh navigation leaves the WorkTaskChanged subscription unchanged, and every
            // other mode adds it. C# events accept the same handler twice, so a duplicate add
            // would run OnExecutionInstanceChanged twice for each change.
            if (e?.NavigationMode != NavigationMode.Refresh)
            {
                _workTaskContext.WorkTaskChanged += OnExecutionInstanceChanged;
            }
            // These aggregator subscriptions are made on every navigation to the page, whatever
            // the mode, and are removed on every navigation away.
            _eventAggregator.GetEvent<EnableEditingGroupEvent>().Subscribe(OnEnableEditingGroupEvent);
            _eventAggregator.GetEvent<DisableEditingGroupEvent>().Subscribe(OnDisableEditingGroupEvent);
        }



        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            // A null e or null Uri gives null here, which differs from the string, so the handler
            // is detached in those cases too.
            if (e?.Uri?.ToString() != "app://external")
            {
                _workTaskContext.WorkTaskChanged -= OnExecutionInstanceChanged;
            }

            _eventAggregator.GetEvent<EnableEditingGroupEvent>().Unsubscribe(OnEnableEditingGroupEvent);
            _eventAggregator.GetEvent<DisableEditingGroupEvent>().Unsubscribe(OnDisableEditingGroupEvent);

        }
        /// <summary>
        /// Empty hooks that derived classes override to react to the editing-group events.
        /// </summary>
        protected virtual void OnEnableEditingGroupEvent(EnableEditingGroupEvent obj) { }

        protected virtual void OnDisableEditingGroupEvent(DisableEditingGroupEvent obj) { }

        #endregion Navigation

        #region EventAggregator
        /// <summary>
        /// Adapts the event's (sender, args) signature to the virtual hook and drops the sender.
        /// </summary>
        private void OnExecutionInstanceChanged(object sender, WorkTaskChangedEventArgs e)
        {
            OnExecutionInstanceChanged(e);
        }
        #endregion EventAggregator

        #region Virtual Methods
        protected virtual void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e) { }
        #endregion Virtual Methods
    }
}
