/*
 * View model for the execution instance planning form. It builds a PlanningFormData from the data,
 * UI and update handlers, passes the "EIPlanning" name to the base class, and forwards validation
 * to the form data.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Navigation;
using Prism.Events;
using System.Threading.Tasks;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.Framework.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    public class PlanningUserControlViewModel : EiDetailsViewModel< PlanningFormData>, IExecutionInstancePlanningUserControlViewModel, INavigationAware
    {
        public PlanningUserControlViewModel(IWorkTaskContext workTaskContext, IEventAggregator eventAggregator, IDataHandler dataHandler, IUiController uiController, IUpdateHandler updateHandler, IRoamingProfile roamingProfile)
        : base(workTaskContext, eventAggregator, roamingProfile, "EIPlanning")
        {
            FormData = new PlanningFormData(dataHandler, uiController, updateHandler);
        }

        public async Task<bool> ValidateForm()
        {
            // Returns the form's own validation result unchanged, so callers see exactly what
            // ValidateAsync reports.
            return await FormData.ValidateAsync();
        }
    }
}
