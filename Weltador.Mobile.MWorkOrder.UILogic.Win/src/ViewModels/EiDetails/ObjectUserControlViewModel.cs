/*
 * View model for the execution instance object form, built on ObjectFormData, that reloads the
 * execution instance whenever a WorkOrderObjectFormStateEvent is published while the view is
 * shown. Navigating to the view subscribes the reload handler and navigating away removes it, each
 * time after the base class has done its own navigation work. Validation is delegated to the form
 * data.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Navigation;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Events.Events;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.Framework.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    public class ObjectUserControlViewModel : EiDetailsViewModel<ObjectFormData>, IExecutionInstanceObjectUserControlViewModel, INavigationAware
    {
        public ObjectUserControlViewModel(IWorkTaskContext workTaskContext, IEventAggregator eventAggregator,
            IDataHandler dataHandler, IUiController uiController, IUpdateHandler updateHandler,
            IAppLookupService lookupController, IUser userInfo, IRoamingProfile roamingProfile, 
            IAppNavigationService appNavigationService, IAppPermissions permissions, WelriVio.UI.Services.IDialogService dialogService)
            : base(workTaskContext, eventAggregator, roamingProfile, "EIObject")
        {
            FormData = new ObjectFormData(dataHandler, uiController, updateHandler, lookupController, userInfo, 
                appNavigationService, permissions, dialogService);
        }

        /// <summary>
        /// Declared async void so it fits the event's subscriber delegate. The payload is ignored
        /// and the whole execution instance is loaded again.
        /// </summary>
        public async void UpdateObjectState(EventArgs obj)
        {
            await LoadExecutionInstance();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // Unsubscribing with the same method reference undoes the subscription made in
            // OnNavigatedTo, so repeated visits don't stack handlers.
            EventAggregator.GetEvent<WorkOrderObjectFormStateEvent>().Unsubscribe(UpdateObjectState);
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            EventAggregator.GetEvent<WorkOrderObjectFormStateEvent>().Subscribe(UpdateObjectState);
        }

        public async Task<bool> ValidateForm()
        {
            return await FormData.ValidateAsync();
        }
    }
}
