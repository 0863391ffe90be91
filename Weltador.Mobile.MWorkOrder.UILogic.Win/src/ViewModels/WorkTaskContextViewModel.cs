using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Forms;
using WelriVio.UI.Forms;
using Prism.Events;
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    public class WorkTaskContextViewModel<TFormData> : FormDataViewModel<TFormData>
        where TFormData : FormData
    {
        /// <summary>
        /// Same group name as ExecutionInstanceViewModel's constant.
        /// </summary>
        public const string EditingGroupName = "WorkTask";

        private readonly IWorkTaskContext _workTaskContext;

        public IWorkTaskContext WorkTaskContext => _workTaskContext;

        /// <summary>
        /// These four return null when the context is null.
        /// </summary>
        public long? ExecutionInstanceSeq => WorkTaskContext?.ExecutionInstanceSeq;

        public long? TaskSeq => WorkTaskContext?.TaskSeq;

        public long? MobileWorkOrderSeq => WorkTaskContext?.MobileWorkOrderSeq;

        public long? WoNo => WorkTaskContext?.WoNo;

        public WorkTaskContextViewModel(IWorkTaskContext workTaskContext, TFormData formData, IEventAggregator eventAggregator)
            : base(formData, eventAggregator)
        {
            _workTaskContext = workTaskContext;
            EditingGroup = EditingGroupName;
        }



        #region Navigation
        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // A null e also subscribes, because null differs from Refresh.
            if (e?.NavigationMode != NavigationMode.Refresh)
            {
                _workTaskContext.WorkTaskChanged += OnExecutionInstanceChanged;
            }
        }



        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // A null e or null Uri compares unequal, so the handler is removed.
            if (e?.Uri?.ToString() != "app://external")
            {
                _workTaskContext.WorkTaskChanged -= OnExecutionInstanceChanged;
            }
        }
        #endregion Navigation

        #region EventAggregator
        private void OnExecutionInstanceChanged(object sender, WorkTaskChangedEventArgs e)
        {
            // Forwards only the event arguments to the overridable hook.
            OnExecutionInstanceChanged(e);
        }
        #endregion EventAggregator

        #region Virtual Methods
        protected virtual void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e) { }
        #endregion Virtual Methods
    }
}
