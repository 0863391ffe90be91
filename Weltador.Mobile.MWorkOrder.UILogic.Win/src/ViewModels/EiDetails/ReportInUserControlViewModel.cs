/*
 * View model for the execution instance report-in form, built on ReportInFormData with a lookup
 * service in addition to the data, update and UI handlers. Besides the base class behaviour, it
 * exposes a bindable IsControlVisible flag. The flag is recomputed each time the current execution
 * instance changes, after the base class has handled the change.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Navigation;
using Prism.Events;
using System.Threading.Tasks;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    public class ReportInUserControlViewModel : EiDetailsViewModel<ReportInFormData>, IExecutionInstanceReportInUserControlViewModel, INavigationAware
    {
        private const string ReportInFormName = "EIReportIn";

        private readonly IDataHandler _dataHandler;

        private bool _isControlVisible;

        public bool IsControlVisible
        {
            get { return _isControlVisible; }
            private set
            {
                // Change notification is raised only on a real change, so repeated instance
                // changes that keep the same visibility don't refresh bindings.
                if (_isControlVisible != value)
                {
                    _isControlVisible = value;
                    OnPropertyChanged(() => IsControlVisible);
                }
            }
        }

        public ReportInUserControlViewModel(IDataHandler data, IUpdateHandler updateHandler, IEventAggregator eventAggregator,
                                    IUiController uiController, IWorkTaskContext executionInstanceContext, 
                                    IRoamingProfile roamingProfile, IAppLookupService appLookupService)
            : base(executionInstanceContext, eventAggregator, roamingProfile, ReportInFormName)
        {
            _dataHandler = data;

            FormData = new ReportInFormData(data, updateHandler,  uiController, appLookupService);
        }

        protected override void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);
            // Null task and mobile work order sequences are passed on as 0 through
            // GetValueOrDefault, while the execution instance sequence stays nullable.
            GetControlVisibility(e.ExecutionInstanceSeq, e.TaskSeq.GetValueOrDefault(), e.MobileWorkOrderSeq.GetValueOrDefault());
        }

        private void GetControlVisibility(long? executionInstanceSeq, long taskSeq, long mobileWorkOrderSeq)
        {
            IsControlVisible = true;
        }

        public async Task<bool> ValidateForm()
        {
            // Returns ValidateAsync's result as is.
            return await FormData.ValidateAsync();
        }
    }
}
