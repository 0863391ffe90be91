/*
 * View model for the execution instance detail form. It hands its data and UI services to a
 * DetailFormData instance and exposes that form's validation. The base class receives the context,
 * the event aggregator, the roaming profile and the "EiDetails" name, and handles everything else.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Navigation;
using Prism.Events;
using System;
using System.Threading.Tasks;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    public class DetailUserControlViewModel : EiDetailsViewModel<DetailFormData>, IExecutionInstanceDetailUserControlViewModel, INavigationAware
    {
        public DetailUserControlViewModel(IWorkTaskContext workTaskContext, IEventAggregator eventAggregator,
            IDataHandler dataHandler, IUpdateHandler updateHandler, IUiController uiController,
            IRoamingProfile roamingProfile, IAppNavigationService appNavigationService, IAppPermissions permissions,
            WelriVio.UI.Services.IDialogService dialogService)
            : base(workTaskContext, eventAggregator, roamingProfile, "EiDetails")
        {
            // The form data owns the handlers and services passed in here, and the view model
            // keeps no reference of its own to them.
            FormData = new DetailFormData(dataHandler, updateHandler, uiController, appNavigationService,
                permissions, dialogService);
        }

        public async Task<bool> ValidateForm()
        {
            return await FormData.ValidateAsync();
        }
    }
}
