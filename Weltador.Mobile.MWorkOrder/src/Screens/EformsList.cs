/*
 * Lists the surveys for an entry point taken from the launching intent and opens the one the user
 * picks. OnCreate builds up the activity, so Initialize sets ListData before OnStart loads it. The
 * load runs on every start, so returning to the screen reloads the list.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Helpers;
using WelriVio.UI.Summaries;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens
{
    /// <summary>
    /// The surveys offered at an entry point (the employee, a work task or an object); choosing one
    /// opens it.
    /// </summary>
    [Activity]
    public class EformsList : SummaryListActivity<SurveysListData, SurveySummary>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.EForms;
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(SurveysListData listData, IUiController uiController)
        {
            base.Initialize(uiController);
            ListData = listData;
        }

        protected override async void OnStart()
        {
            base.OnStart();
            var surveyParam = NavigationHelper.GetNavigationParameter<SurveyNavParam>(Intent);
            var objectParam = NavigationHelper.GetNavigationParameter<ObjectNavParam>(Intent);
            // The survey parameter's entry point comes first; without it, the object parameter's
            // contract and code form an object entry point, so the intent must carry one of the
            // two.
            var entryPoint = surveyParam?.EntryPoint ?? SurveyEntryPoint.ForObject(objectParam.MchContract, objectParam.MchCode);
            await ListData.LoadAsync(entryPoint);
        }

        protected override async void OnItemSelected(SurveySummary item)
        {
            // The selected summary is handed back to the list data, which opens that survey.
            await ListData.OpenSurveyAsync(item);
        }
    }
}
