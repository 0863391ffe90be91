/*
 * Routes the app's navigation requests to the right place. Most requests become page navigations
 * in the shell's frame, through a navigation service built on first use. Work-order actions go to
 * the page that is currently shown, and URL or deep-link integrations are opened with the system
 * launcher. Subscriptions to object and work task change events keep a record of the current work
 * order sequence and the current object's code and contract. RunSurveysAsync checks the entry
 * point, pool membership and available surveys before handing off to the wizard controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Navigation;
using Windows.System;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Win.Views;
using Weltador.Mobile.MWorkOrder.Win.Views.Dialogs;
using Weltador.Mobile.MWorkOrder.Win.Views.EiDetails;
using Weltador.Mobile.MWorkOrder.Win.Views.HistoricalTasks;
using Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Win.Views.Measurements;
using Weltador.Mobile.MWorkOrder.Win.Views.NewWorkOrder;
using Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Win.Views.PoolTasks;
using Weltador.Mobile.MWorkOrder.Win.Views.PoReceipts;
using Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls;
using Weltador.Mobile.MWorkOrder.Win.Views.StockDetails;
using WelriVio.Framework;
using WelriVio.Framework.UI.Pages;
using Prism.Events;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System.Diagnostics;

namespace Weltador.Mobile.MWorkOrder.Win.Services
{
    public class AppNavigationService : IAppNavigationService
    {
        /// <summary>
        /// Not readonly and not set in the constructor, because it wraps Shell.Current.AppFrame.
        /// SetupNavigation assigns it on first use, so every member that touches it calls
        /// SetupNavigation first.
        /// </summary>
        private INavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDataHandler _dataHandler;
        private readonly IWizardController _wizardController;
        private readonly BugReporter _bugReporter;
        private readonly ITouchApp _touchApp;

        /// <summary>
        /// Set from WorkTaskChangedEvent; the two object fields below are set from
        /// ObjectChangedEvent.
        /// </summary>
        private long? _currentWo;
        private string _currentMchCode;
        private string _currentMchContract;

        public AppNavigationService(IEventAggregator eventAggregator, IDataHandler dataHandler, IWizardController wizardController, BugReporter bugReporter, ITouchApp touchApp)
        {
            _eventAggregator = eventAggregator;
            _dataHandler = dataHandler;
            _wizardController = wizardController;
            _bugReporter = bugReporter;
            _touchApp = touchApp;

            // These subscriptions keep the current work order and object fields updated from
            // events published elsewhere through the same aggregator.
            _eventAggregator.GetEvent<ObjectChangedEvent>().Subscribe(Object_Changed);
            _eventAggregator.GetEvent<WorkTaskChangedEvent>().Subscribe(WorkOrder_Changed);
        }

        /// <summary>
        /// A new work task clears the object code and contract, so an object chosen under the
        /// previous work order is not carried over.
        /// </summary>
        private void WorkOrder_Changed(WorkTaskChangedEventArgs args)
        {
            _currentWo = args.ExecutionInstanceSeq;
            _currentMchContract = null;
            _currentMchCode = null;
        }

        /// <summary>
        /// Only the object fields change here; the current work order sequence is left as it was.
        /// </summary>
        private void Object_Changed(ObjectDetailChangedEventArgs obj)
        {
            _currentMchContract = obj.Contract;
            _currentMchCode = obj.MchCode;
        }

        public bool CanGoBack()
        {
            // Even a query builds the navigation service if needed, so it requires Shell.Current
            // to be available.
            SetupNavigation();
            return _navigationService.CanNavigateBack();
        }

        public void GoBack()
        {
            SetupNavigation();
            _navigationService.NavigateBack();
        }

        public bool NavigateToQuestionnaire(string survey)
        {
            SetupNavigation();
            return _navigationService.Navigate(typeof(QuestionnaireSelectedPage), survey);
        }

        public bool NavigateToExecutionInstanceDetail(ExecutionInstancesNavParam filter)
        {
            ////Note: Detail view is using execution instance filter
            SetupNavigation();
            // A null filter passes a null parameter to the page instead of throwing.
            return _navigationService.Navigate(typeof(ExecutionInstanceDetailPage), filter?.ToNavigationParameter());
        }

        public bool NavigateToExecutionInstanceList(ExecutionInstancesNavParam filter)
        {
            SetupNavigation();
            // Unlike the detail page, the list is opened through NavigateToRoot rather than
            // Navigate.
            return _navigationService.NavigateToRoot(typeof(ExecutionInstancesListPage), filter?.ToNavigationParameter());
        }

        public bool NavigateToObjectDetail(ObjectNavParam filter)
        {
            SetupNavigation();
            return _navigationService.Navigate(typeof(ObjectDetailPage), filter?.ToNavigationParameter());
        }

        public bool NavigateToStockDetail(StockNavParam navParam)
        {
            SetupNavigation();
            return _navigationService.Navigate(typeof(StockDetailPage), navParam?.ToNavigationParameter());
        }

        public bool NavigateToPoolTaskDetail(TaskNavParam navParam)
        {
            SetupNavigation();
            // Pool tasks use the same detail page as execution instances, with the task parameter
            // serialized the same way.
            return _navigationService.Navigate(typeof(ExecutionInstanceDetailPage), navParam?.ToNavigationParameter());
        }

        public bool NavigateToNewWork(NewWorkNavParam navParam)
        {
            SetupNavigation();
            return _navigationService.Navigate(typeof(NewWorkOrderPage), navParam?.ToNavigationParameter());
        }

        /// <summary>
        /// Overload that starts new work from an object's parameter rather than a NewWorkNavParam.
        /// </summary>
        public bool NavigateToNewWork(ObjectNavParam navParam)
        {
            SetupNavigation();
            return _navigationService.Navigate(typeof(NewWorkOrderPage), navParam?.ToNavigationParameter());
        }

        /// <summary>
        /// Maps a feature to a root page, a pushed page, a dialog or logout. For example, Objects
        /// opens ObjectsListPage with no parameter through NavigateToRoot and returns that call's
        /// result. Any value not listed throws ArgumentException.
        /// </summary>
        public bool NavigateToFeature(AppFeatureType featureType)
        {
            SetupNavigation();
            var result = false;

            switch (featureType)
            {
                case AppFeatureType.Home:
                    result = _navigationService.NavigateToRoot(typeof(MainPage), null);
                    break;

                case AppFeatureType.WorkOrders:
                    result = _navigationService.NavigateToRoot(typeof(ExecutionInstancesListPage), null);
                    break;

                case AppFeatureType.Objects:
                    result = _navigationService.NavigateToRoot(typeof(ObjectsListPage), null);
                    break;

                case AppFeatureType.Measurements:
                    result = _navigationService.NavigateToRoot(typeof(MeasurementsPage), null);
                    break;

                case AppFeatureType.PurchaseOrderReceipts:
                    result = _navigationService.NavigateToRoot(typeof(PoReceiptsListPage), null);
                    break;

                case AppFeatureType.Stock:
                    result = _navigationService.NavigateToRoot(typeof(StockPage), null);
                    break;

                case AppFeatureType.StockMove:
                    result = _navigationService.NavigateToRoot(typeof(InventoryDetailPage), null);
                    break;

                case AppFeatureType.Questionnaires:
                    result = _navigationService.NavigateToRoot(typeof(QuestionnairePage), null);
                    break;

                case AppFeatureType.SyncMonitor:
                    // SyncMonitor is the only feature opened with Navigate instead of
                    // NavigateToRoot.
                    result = _navigationService.Navigate(typeof(SyncMonitorPage), null);
                    break;

                case AppFeatureType.NewWorkOrder:
                    var newWorkParam = NewWorkNavParam.ForNewWorkOrder();
                    // The parameter comes from NewWorkNavParam.ForNewWorkOrder and is converted
                    // with ToNavigationParameter like the other typed parameters.
                    result = _navigationService.NavigateToRoot(typeof(NewWorkOrderPage), newWorkParam?.ToNavigationParameter());
                    break;

                case AppFeatureType.PoolTasks:
                    var taskpoolNavParam = ExecutionInstancesNavParam.FromFilter(WorkOrderFilter.Pool);
                    // Here the nav param object itself is passed, not the result of
                    // ToNavigationParameter.
                    result = _navigationService.NavigateToRoot(typeof(PoolTaskListPage), taskpoolNavParam);
                    break;

                case AppFeatureType.BugReport:
                    // Bug report, About and Logout show UI or act directly and report true without
                    // any page navigation.
                    _bugReporter.ShowDialog();
                    result = true;
                    break;

                case AppFeatureType.About:
                    // ShowAsync is not awaited, so true is returned as soon as the dialog is
                    // started.
                    new AboutDialogItem().ShowAsync();
                    result = true;
                    break;

                case AppFeatureType.Logout:
                    // LogoutAsync is not awaited either; the result does not reflect whether
                    // logout completes.
                    _touchApp.LogoutAsync();
                    result = true;
                    break;

                default:
                    throw new ArgumentException("Tried to navigate to unknown App Feature Type.");
            }
            return result;
        }

        /// <summary>
        /// Builds the wrapper once from the shell's current frame; later calls reuse it even if
        /// that frame changes.
        /// </summary>
        private void SetupNavigation()
        {
            if (_navigationService == null)
            {
                _navigationService = new NavigationService(Shell.Current.AppFrame);
            }
        }

        /// <summary>
        /// Only Url and Deeplink integrations are launched, with the URL built from the integration
        /// and the given parameters. Other feature types return false. Any exception, such as a URL
        /// the Uri constructor rejects or a null integration, is caught, written to debug output
        /// and turned into false.
        /// </summary>
        public async Task<bool> NavigateToIntegrationAsync(MobileIntegrationRow integration, IDictionary<string, object> parameters)
        {
            try
            {
                if (integration.FeatureType == MobileExtFeatureType.Url || integration.FeatureType == MobileExtFeatureType.Deeplink)
                {
                    // Returns the launcher's own success flag.
                    return await Launcher.LaunchUriAsync(new Uri(MobileIntegrations.GetParameterizedUrl(integration, parameters)));
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Integration navigation failed with exception {0}", e.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// The current page's action selection gets the first chance to handle the receipt. Only if
        /// it declines or is absent is PoReceiptDetailPage pushed with the parameter.
        /// </summary>
        public bool NavigateToPoReceipt(PoReceiptNavParam navParam)
        {
            SetupNavigation();
            if (NavigateToWorkOrderAction(navParam))
            {
                return true;
            }

            return _navigationService.Navigate(typeof(PoReceiptDetailPage), navParam?.ToNavigationParameter());
        }

        public bool NavigateToHistoricalTasks(HistoricalExecutionInstancesNavParam navParam)
        {
            SetupNavigation();
            return _navigationService.Navigate(typeof(HistoricalTaskDetailPage), navParam?.ToNavigationParameter());
        }

        /// <summary>
        /// Has no fallback page, so it returns false when the current page does not handle the
        /// action.
        /// </summary>
        public bool NavigateToPurchaseRequest(PurchaseRequestNavParam navParam)
        {
            return NavigateToWorkOrderAction(navParam);
        }

        private bool NavigateToWorkOrderAction(object navParam)
        {
            SetupNavigation();
            // The page shown in the shell's frame (a work order's detail page) takes the action;
            // a page whose DataContext is not an IHasActionSelection gives false.
            var actionSelection = (Shell.Current?.AppFrame?.Content as Page)?.DataContext as IHasActionSelection;
            // The property pattern is a null check: with no action selection, the result is false
            // and NavigateToAction is not called.
            return actionSelection is {} && actionSelection.NavigateToAction(navParam);
        }

        /// <summary>
        /// Delegates completely, so planning gets the same null handling and page as
        /// NavigateToExecutionInstanceDetail.
        /// </summary>
        public bool NavigateToSeparatePlanning(ExecutionInstancesNavParam navParam)
        {
            // Planning is shown on the work order's detail page.
            return NavigateToExecutionInstanceDetail(navParam);
        }

        // The work order actions below are offered to the current page's action selection, as
        // for purchase requests.
        public bool NavigateToMeasurementReading(MeasurementNavParam navParam) => NavigateToWorkOrderAction(navParam);

        public bool NavigateToMaterial(MaterialsNavParam navParam) => NavigateToWorkOrderAction(navParam);

        public bool NavigateToReturn(ReturnsNavParam navParam) => NavigateToWorkOrderAction(navParam);

        public bool NavigateToExpense(TaskExpensesNavParam navParam) => NavigateToWorkOrderAction(navParam);

        public bool NavigateToPicture(PictureNavParam navParam) => NavigateToWorkOrderAction(navParam);

        public bool NavigateToPicturesList(TaskStepsNavParam parameter) => NavigateToWorkOrderAction(parameter);

        public bool NavigateToNewPicture(TaskStepsNavParam parameter) => NavigateToWorkOrderAction(parameter);

        public bool NavigateToTimeReport(TimeReportNavParam navParam) => NavigateToWorkOrderAction(navParam);

        public bool NavigateToDocument(DocumentNavParam navParam) => NavigateToWorkOrderAction(navParam);

        public bool NavigateToAddDocument(DocumentNavParam navParam) => NavigateToWorkOrderAction(navParam);

        public bool NavigateToDocumentList(DocumentNavParam navParam) => NavigateToWorkOrderAction(navParam);

        /// <summary>
        /// The object parameter is handed to MeasurementsPage as is, without ToNavigationParameter.
        /// </summary>
        public bool NavigateToObjectMeasurementList(ObjectNavParam parameter)
        {
            SetupNavigation();
            return _navigationService.Navigate(typeof(MeasurementsPage), parameter);
        }

        /// <summary>
        /// Returns SurveyResult.FromNoSurveys when the parameter or its entry point is null, when
        /// the task is in a pool, or when no surveys are found. Otherwise it opens one survey or
        /// all of them through the wizard controller.
        /// </summary>
        public async Task<SurveyResult> RunSurveysAsync(SurveyNavParam navParam)
        {
            if (navParam?.EntryPoint == null)
            {
                return SurveyResult.FromNoSurveys();
            }

            // A non-null pool task for this work order and task sequence means surveys are skipped
            // for it.
            var pool = await _dataHandler.GetPoolTaskForSurvey(navParam.EntryPoint.MobileWorkOrderSeq, navParam.EntryPoint.TaskSeq);
            if (pool != null)
            {
                return SurveyResult.FromNoSurveys();
            }

            var surveys = await _dataHandler.GetSurveysAsync(navParam.EntryPoint, false);
            if (!surveys.Any())
            {
                return SurveyResult.FromNoSurveys();
            }

            // If any survey id is non-empty, only the first such id is opened. For example, ids
            // "", "S1", "S2" open "S1" alone. With no usable id, every survey for the entry point
            // is offered.
            if (navParam.SurveyIds.HasAny(i => !string.IsNullOrEmpty(i)))
            {
                return await _wizardController.OpenSurveyAsync(navParam.EntryPoint, navParam.SurveyIds.First(i => !string.IsNullOrEmpty(i)));
            }
            return await _wizardController.OpenSurveysAsync(navParam.EntryPoint);
        }
    }
}
