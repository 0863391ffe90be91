/*
 * Maps each app-level navigation request to a concrete Android screen and hands it to the injected
 * navigation service, usually with the request's nav-param object passed through unchanged. Most
 * methods push a screen and report true. Two flows do more. Integrations either launch an external
 * APK or open a parameterized URL in the browser. Surveys are looked up through the data handler
 * and run as a separate activity whose result is awaited when the current activity supports it.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Screens;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using Weltador.Mobile.MWorkOrder.Screens.HistoricalTasks;
using Weltador.Mobile.MWorkOrder.Screens.Measurements;
using Weltador.Mobile.MWorkOrder.Screens.NewWork;
using Weltador.Mobile.MWorkOrder.Screens.ObjectInfo;
using Weltador.Mobile.MWorkOrder.Screens.Surveys;
using Weltador.Mobile.MWorkOrder.Screens.TimeReport;
using Weltador.Mobile.MWorkOrder.Screens.WoActions;
using WelriVio.UI.Services;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using System;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI;
using WelriVio.UI.Helpers;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Utils;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.ExecutionStates;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using WelriVio.UI.Controls;

namespace Weltador.Mobile.MWorkOrder.Services
{
    public partial class AppNavigationService : IAppNavigationService
    {
        /// <summary>
        /// Used for every screen push. NavigateToIntegration also casts it to the concrete
        /// NavigationService, so an injected implementation of another type makes that method throw
        /// InvalidCastException.
        /// </summary>
        private readonly INavigationService _navigationService;
        private readonly IDataHandler _dataHandler;
        private readonly IActivityService _activityService;

        public AppNavigationService(INavigationService navigationService, IDataHandler dataHandler, IActivityService activityService)
        {
            _navigationService = navigationService;
            _dataHandler = dataHandler;
            _activityService = activityService;
        }

        public bool CanGoBack()
        {
            return _navigationService.CanNavigateBack();
        }

        public void GoBack()
        {
            _navigationService.NavigateBack();
        }

        /// <summary>
        /// Only ExecutionList is mapped, to the tabbed home screen via the root variant. Any other
        /// value throws NotImplementedException instead of returning false.
        /// </summary>
        public bool NavigateToFeature(AppFeatureType featureType)
        {
            switch (featureType)
            {
                case AppFeatureType.ExecutionList:
                    _navigationService.NavigateToRoot<TabbedHomeScreen>();
                    return true;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Uses the root variant with the filter, unlike the detail screens below, which go through
        /// NavigateTo.
        /// </summary>
        public bool NavigateToExecutionInstanceList(ExecutionInstancesNavParam filter)
        {
            _navigationService.NavigateToRoot<ExecutionInstanceList, ExecutionInstancesNavParam>(filter);
            return true;
        }

        public bool NavigateToObjectDetail(ObjectNavParam filter)
        {
            _navigationService.NavigateTo<ObjectInfoTabs, ObjectNavParam>(filter);
            return true;
        }

        public bool NavigateToMeasurementReading(MeasurementNavParam navParam)
        {
            _navigationService.NavigateTo<MeasurementReading, MeasurementNavParam>(navParam);
            return true;
        }

        public bool NavigateToMaterial(MaterialsNavParam navParam)
        {
            _navigationService.NavigateTo<MaterialDetails, MaterialsNavParam>(navParam);
            return true;
        }

        public bool NavigateToReturn(ReturnsNavParam navParam)
        {
            return true;
        }

        public bool NavigateToExpense(TaskExpensesNavParam navParam)
        {
            _navigationService.NavigateTo<EditExpense, TaskExpensesNavParam>(navParam);
            return true;
        }

        public bool NavigateToPicture(PictureNavParam navParam)
        {
            _navigationService.NavigateTo<PicturesTabs, PictureNavParam>(navParam);
            return true;
        }

        public bool NavigateToTimeReport(TimeReportNavParam navParam)
        {
            _navigationService.NavigateTo<EditTime, TimeReportNavParam>(navParam);
            return true;
        }

        /// <summary>
        /// Opens the same DocumentsTab screen with the same param type as NavigateToDocumentList.
        /// Only NavigateToDocument goes to EditDocument.
        /// </summary>
        public bool NavigateToAddDocument(DocumentNavParam navParam)
        {
            _navigationService.NavigateTo<DocumentsTab, DocumentNavParam>(navParam);
            return true;
        }

        public bool NavigateToDocument(DocumentNavParam navParam)
        {
            _navigationService.NavigateTo<EditDocument, DocumentNavParam>(navParam);
            return true;
        }

        public bool NavigateToDocumentList(DocumentNavParam navParam)
        {
            _navigationService.NavigateTo<DocumentsTab, DocumentNavParam>(navParam);
            return true;
        }

        /// <summary>
        /// Runs the integration synchronously and wraps the result in an already completed task.
        /// </summary>
        public Task<bool> NavigateToIntegrationAsync(MobileIntegrationRow integration, IDictionary<string, object> parameters)
        {
            return Task.FromResult(NavigateToIntegration(integration, parameters));
        }

        /// <summary>
        /// Returns false without a dialog for any feature type other than Apk or Url. Each of the
        /// two handled types first checks its required field and shows a localized error dialog if
        /// it is null.
        /// </summary>
        private bool NavigateToIntegration(MobileIntegrationRow integration, IDictionary<string, object> parameters)
        {
            // The activity is read before the switch, so the cast runs even for feature types that
            // end up returning false.
            var activity = ((NavigationService)_navigationService).CurrentActivity;

            switch (integration.FeatureType)
            {
                case MobileExtFeatureType.Apk:
                    if (integration.AppId == null)
                    {
                        CommonStateMethods.ShowErrorDialog(Resources.YouMustSetAnApplicationID);
                        return false;
                    }
                    // The outcome of the APK start helper is returned as the navigation result.
                    return Utils.MobileIntegrations.StartApk(integration, activity, parameters);
                case MobileExtFeatureType.Url:
                    if (integration.Url == null)
                    {
                        CommonStateMethods.ShowErrorDialog(Resources.YouMustSetAValidURL);
                        return false;
                    }
                    // The URL is built from the integration row plus the caller's parameters and
                    // handed to the browser launcher. The method then reports true without any
                    // result from the launch.
                    AppLauncher.CommMethodLaunch(activity, AppLauncher.CommMethod.Browser, Core.Utility.MobileIntegrations.GetParameterizedUrl(integration, parameters));
                    return true;

            }

            return false;
        }

        /// <summary>
        /// Any path that shows no survey returns the shared no-surveys result. A cancelled survey
        /// activity gives a distinct cancelled result, so callers can tell skipping from aborting.
        /// </summary>
        public async Task<SurveyResult> RunSurveysAsync(SurveyNavParam navParam)
        {
            var noSurveys = SurveyResult.FromNoSurveys();
            // The null-conditional check runs first, so EntryPoint is never dereferenced when
            // navParam or EntryPoint is null. Surveys are also skipped when the data handler finds
            // a pool task for this work order and task sequence pair.
            if (navParam?.EntryPoint == null || await _dataHandler.GetPoolTaskForSurvey(navParam.EntryPoint.MobileWorkOrderSeq, navParam.EntryPoint.TaskSeq) != null)
            {
                return noSurveys;
            }
            var surveys = await _dataHandler.GetSurveysAsync(navParam.EntryPoint, false);
            if (!surveys.Any())
            {
                return noSurveys;
            }
            // Only an UmaActivity can await the survey result. From any other activity the survey
            // screen is pushed without waiting, and noSurveys is returned at once even though
            // surveys exist.
            if (_activityService.CurrentActivity is UmaActivity activity)
            {
                var intent = new Intent(activity, typeof(SurveyActivity));
                // The nav param travels inside the intent, so SurveyActivity reads it from there
                // rather than from the navigation service.
                NavigationHelper.SetNavigationParameter<SurveyNavParam>(intent, navParam);
                var result = await activity.StartActivityForResultAsync(intent);
                if (result.ResultCode == Result.Canceled)
                {
                    return SurveyResult.FromCancelled();
                }
                // The `as` cast yields null if the returned extra data is missing or is not a
                // SurveyResult.
                return result.ExtraData as SurveyResult;
            }
            else
            {
                _navigationService.NavigateTo<SurveyActivity, SurveyNavParam>(navParam);
                return noSurveys;
            }
        }

        public bool NavigateToObjectMeasurementList(ObjectNavParam navParam)
        {
            _navigationService.NavigateTo<ObjectMeasurementList, ObjectNavParam>(navParam);
            return true;
        }

        public bool NavigateToHistoricalTasks(HistoricalExecutionInstancesNavParam navParam)
        {
            _navigationService.NavigateTo<HistoricalTaskList, HistoricalExecutionInstancesNavParam>(navParam);
            return true;
        }

        public bool NavigateToSeparatePlanning(ExecutionInstancesNavParam navParam)
        {
            _navigationService.NavigateTo<ExecutionInstancePlanning, ExecutionInstancesNavParam>(navParam);
            return true;
        }

        public bool NavigateToNewWork(NewWorkNavParam navParam)
        {
            _navigationService.NavigateTo<NewWorkPager, NewWorkNavParam>(navParam);
            return true;
        }
    }


}
