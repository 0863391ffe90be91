/*
 * Builds the first tab of a work task as a column of collapsible cards, one for each of the five
 * overview forms handed in by injection. Initialize stores the forms in a fixed order, and
 * OnCreateTabView pairs each one with the title at the same index; only the planning card gets a
 * view-more link. Each OnStart reloads all five forms from the tab's arguments: an
 * execution-instance parameter loads them by work order, and otherwise a task parameter loads them
 * by work order and task. _forms stays empty until the build-up in OnCreate runs, so cards are
 * made only if that build-up comes before the tab view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Controls;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.EiDetails
{
    /// <summary>
    /// First tab of a work task: the details, planning, contact, object and report-in overviews,
    /// each in a card that can be collapsed.
    /// </summary>
    public class ExecutionInstanceOverview : UmaTabView
    {
        private readonly List<EiFormData> _forms = new List<EiFormData>();
        private IAppNavigationService _appNavigationService;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IAppNavigationService appNavigationService, DetailOverviewFormData detail, PlanningOverviewFormData planning,
            ContactOverviewFormData contact, ObjectOverviewFormData objectOverview, ReportInOverviewFormData reportIn)
        {
            _appNavigationService = appNavigationService;
            // This order must match the titles array in OnCreateTabView, which pairs by index, so
            // index 1 is planning in both.
            _forms.AddRange(new EiFormData[] { detail, planning, contact, objectOverview, reportIn });
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ExecutionInstanceOverview, container, false);
            var content = view.FindViewById<LinearLayout>(Resource.Id.overviewContent);
            // There are five titles for the five forms; a form added to _forms without a title
            // here would make titles[i] throw.
            var titles = new[] { Localisation.Properties.Resources.Details, Localisation.Properties.Resources.Planning, Localisation.Properties.Resources.Contact, Localisation.Properties.Resources.Object, Localisation.Properties.Resources.ReportIn };
            for (int i = 0; i < _forms.Count; i++)
            {
                var card = new OverviewFormLayout(Context) { Title = titles[i], Form = _forms[i].Form };
                if (_forms[i] is PlanningOverviewFormData)
                {
                    // Only the planning card offers view more, and it opens the separate planning
                    // screen through OpenPlanning.
                    card.ViewMoreAction = OpenPlanning;
                }
                content.AddView(card);
            }
            return view;
        }

        public override async void OnStart()
        {
            base.OnStart();
            // This runs on every start, so returning to the tab reloads all five forms.
            await LoadDataAsync();
        }

        private async Task LoadDataAsync()
        {
            var eiParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            var taskParam = NavigationHelper.GetNavigationParameter<TaskNavParam>(Arguments);
            foreach (var form in _forms)
            {
                // When both parameters are present, the execution-instance one wins; with neither,
                // no form is loaded.
                if (eiParam != null)
                {
                    // The forms load one after another, each awaited before the next one starts.
                    await form.LoadExecutionInstanceAsync(eiParam.SelectedWorkTaskKey.MobileWorkOrderSeq);
                }
                else if (taskParam != null)
                {
                    await form.LoadTaskAsync(taskParam.MobileWorkOrderSeq, taskParam.TaskSeq);
                }
            }
        }

        private void OpenPlanning()
        {
            var eiParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            // A tab opened with only a task parameter does nothing on view more, since there is no
            // execution-instance parameter to pass on.
            if (eiParam != null)
            {
                _appNavigationService.NavigateToSeparatePlanning(eiParam);
            }
        }
    }
}
