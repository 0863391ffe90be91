/*
 * Builds the action menu tab for an execution instance. After Unity injection reads the navigation
 * parameters, each resume or work-task-changed event reloads the work task and asks the
 * execution-instance handler which actions apply. It adds an item for each action the workflow
 * allows, stamps per-action counts onto those items, then appends items for mobile integrations.
 * Each item's OnSelected handler navigates to the matching screen with parameters derived from the
 * loaded work task. The work task and the item collection are fields reused across refreshes, and
 * the list view created in OnCreateTabView must exist before any refresh touches it.
 */
using Android.OS;
using Android.Views;
using Android.Support.V4.Content;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens.Measurements;
using Weltador.Mobile.MWorkOrder.Screens.ObjectInfo;
using Weltador.Mobile.MWorkOrder.Screens.WoActions;
using WelriVio.Framework;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;
using Weltador.Mobile.MWorkOrder.Screens.TimeReport;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.EiDetails
{
    public class ExecutionInstanceActionsMenu : UmaTabView
    {
        #region Construction

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // BuildUp lets the Unity container run the [InjectionMethod] Initialize on this
            // already-created fragment, so services and navigation parameters are only available
            // once base.OnCreate has returned and this call completes.
            Resolver.BuildUp(this);
        }

        /// <summary>
        /// Called by the container during BuildUp rather than directly. Stores the services and
        /// extracts both navigation parameters from the fragment Arguments; either may be null, and
        /// AddActionItems uses that to choose how to load the work task. The collection is created
        /// before subscribing, so the event handler never sees it null.
        /// </summary>
        [InjectionMethod]
        public void Initialize(INavigationService navigationService, IExecutionInstanceHandler executionInstanceHandler,
            IDataHandler dataHandler,
            IAppPermissions permissions, IAppNavigationService appNavigation, IUser userInfo, IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            _dataHandler = dataHandler;
            _executionInstanceHandler = executionInstanceHandler;
            _permissions = permissions;
            _appNavigationService = appNavigation;
            _userInfo = userInfo;
            _eventAggregator = eventAggregator;

            EiParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            TaskParam = NavigationHelper.GetNavigationParameter<TaskNavParam>(Arguments);

            _menuItems = new ObservableCollection<MenuItem>();

            // Whenever a WorkTaskChangedEvent is published, the accumulated items are discarded
            // and the menu is rebuilt. The token is kept so Dispose can unsubscribe.
            _subscriptionToken = _eventAggregator.GetEvent<WorkTaskChangedEvent>().Subscribe(args =>
            {
                _menuItems.Clear();

                RefreshActionMenus();
            });
        }
        #endregion

        #region Overrides of UmaTabView

        /// <summary>
        /// The returned MenuListView is the only view of this tab and is kept in a field, because
        /// every refresh clears and reassigns its Items.
        /// </summary>
        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _menuListView = new MenuListView(Context);
            
            return _menuListView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Rebuilding on each resume lets allowed actions and counts reflect changes made on
            // screens opened from this menu.
            RefreshActionMenus();
        }

        /// <summary>
        /// async void, so neither OnResume nor the event handler waits for it, and an exception
        /// thrown while loading is not returned to them. Clearing the list view first leaves it
        /// empty until AddActionItems assigns the collection again.
        /// </summary>
        private async void RefreshActionMenus()
        {
            _menuListView.Items.Clear();
            await AddActionItems();
        }

        /// <summary>
        /// Loads the work task, then builds items in a fixed order: workflow-allowed actions, then
        /// their counts, then integration items, and finally hands the collection to the list view.
        /// Counts are applied before integrations are added, so integration items never receive a
        /// count.
        /// </summary>
        private async Task AddActionItems()
        {
            // A task parameter takes precedence over an execution-instance parameter. When both
            // are null, _wt keeps whatever value a previous refresh left in it.
            if (TaskParam != null)
            {
                var taskData = await _dataHandler.GetTaskDataDetailAsync(TaskParam.MobileWorkOrderSeq,TaskParam.TaskSeq);

                // A WorkTask is built from the task detail only for pool work orders. For example,
                // with IsPool false, or with no detail found, _wt becomes null and the action
                // handler below is then called with null.
                _wt = taskData != null && taskData.MobileWorkOrder.IsPool
                    ? new WorkTask(taskData.MobileWorkOrder,
                        taskData.ActiveWorkOrder,
                        taskData.JtTask,
                        null,
                        taskData.Priority,
                        _userInfo.UserId)
                    : null;
            }
            else if (EiParam != null)
            {
                var selectedWorkTaskKey = EiParam?.SelectedWorkTaskKey;
                // With no selected key, _wt is left unchanged from the previous refresh.
                if (selectedWorkTaskKey != null)
                {
                    _wt = await _dataHandler.GetWorkTaskDetailsAsync(selectedWorkTaskKey.MobileWorkOrderSeq);
                }
            }

            // Despite its name, the result is used directly as a sequence and is not awaited. It
            // is enumerated here and again inside UpdateMenuItemsForAction.
            var actionTypes = _executionInstanceHandler.GetExecutionInstanceActionsAsync(_wt);
            foreach (var eiActionType in actionTypes)
            {
                // Actions are awaited one at a time, so items appear in the order the handler
                // returns the action types, minus any the workflow rejects.
                await AddMenuItemsForAction(eiActionType, _wt);
            }

            await UpdateMenuItemsForAction(actionTypes);

            // Only integrations of Path or Api feature type bound to the default screen become
            // menu items. ToArray fixes that set before the loop adds to the collection.
            var mobileIntegrations = (await _dataHandler.GetMobileIntegrationsAsync()).Where(x => (x.FeatureType == MobileExtFeatureType.Path || x.FeatureType == MobileExtFeatureType.Api) && x.Screen == MobileIntegrationScreen.DefaultScreen).ToArray();
            foreach (var mobileIntegration in mobileIntegrations)
            {
                _menuItems.Add(new MenuItemActionType(mobileIntegration.Name)
                {
                    ActionType = ExecutionInstanceActionType.Integration,
                    Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.Integration),
                    OnSelected = async (item, menuItem) =>
                    {
                        // _wt is read when the item is tapped, not when it is built, so the
                        // parameters come from whichever work task the most recent refresh loaded.
                        var parameters = await _dataHandler.GetExecutionInstanceIntegrationParametersAsync(_wt.MobileWorkOrderSeq);
                        await _appNavigationService.NavigateToIntegrationAsync(mobileIntegration, parameters);
                    }
                });
            }

            // Assigning the shared collection makes the list view show the action items and the
            // integration items together.
            _menuListView.Items = _menuItems;
        }

        /// <summary>
        /// Menu item tagged with the action it opens, so UpdateMenuItemsForAction can match items
        /// to the per-action counts. The tag is nullable, and items without one are skipped there.
        /// </summary>
        private class MenuItemActionType : MenuItem
        {
            public ExecutionInstanceActionType? ActionType { get; set; }

            public MenuItemActionType(string text, int? id = null) : base(text, id)
            {
            }
        }
        /// <summary>
        /// Adds at most one item for the given action. It adds none when the workflow forbids the
        /// matching workflow action, or when the action has no case below. Flags that pick the
        /// target screen or its options are evaluated here, at build time, so they reflect the
        /// state of the last refresh rather than the moment of the tap.
        /// </summary>
        private async Task AddMenuItemsForAction(ExecutionInstanceActionType action, WorkTask workTask)
        {
            var isAllowed = await _dataHandler.IsActionAllowedByWorkflow(workTask, action.GetWorkflowActionForEIActionType());
            if (!isAllowed)
                return;

            // Shared parameter for the cases that navigate with the execution-instance key of this
            // work task.
            var navParam = ExecutionInstancesNavParam.FromWorkTaskKey(workTask.ToKey());

            switch (action)
            {
                case ExecutionInstanceActionType.Materials:
                    // The five materials flags are computed up front and baked into the navigation
                    // parameter, which the materials tabs receive unchanged when the item is
                    // tapped.
                    var canShowNewMaterial = await MaterialsFormData.CanShowNew(workTask, _dataHandler);
                    var canShowQuickIssue = await MaterialsFormData.CanShowQuickIssue(workTask, _dataHandler);
                    var canShowPlanned = MaterialsFormData.CanShowPlanned(workTask);
                    var canShowReported = MaterialsFormData.CanShowReported(workTask);
                    var canShowUnIssue = await MaterialsFormData.CanShowUnIssue(workTask, _dataHandler);
                    var param = MaterialsNavParam.FromWorkTask(workTask.MobileWorkOrderSeq, canShowNewMaterial, canShowUnIssue, canShowQuickIssue, canShowPlanned, canShowReported);
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.Materials)
                    {
                        OnSelected = (item, menuItem) => { _navigationService.NavigateTo<MaterialTabs,MaterialsNavParam>(param); },
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.Materials),
                        ActionType = ExecutionInstanceActionType.Materials
                    });
                    break;

                case ExecutionInstanceActionType.Expenses:
                    var readOnly = workTask.AreExpensesReadOnly();
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.Expenses)
                    {
                        OnSelected = (item, menuItem) => _navigationService.NavigateTo<ExpenseTabs,ExecutionInstancesNavParam>(navParam),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.Expenses),
                        ActionType = ExecutionInstanceActionType.Expenses
                    });
                    break;

                case ExecutionInstanceActionType.Pictures:
                    var canShowNewPicture = await PictureFormData.CanAddNewPictureInternal(workTask, _dataHandler);
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.Pictures)
                    {
                        OnSelected = (item, menuItem) => _navigationService.NavigateTo<PicturesTabs,ExecutionInstancesNavParam>(navParam),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Weltador.Mobile.MWorkOrder.Resource.Drawable.Picture),
                        ActionType = ExecutionInstanceActionType.Pictures
                    });
                    break;

                case ExecutionInstanceActionType.Documents:
                    // Built from the _wt field rather than the workTask argument. AddActionItems
                    // passes _wt as that argument, so both refer to the same task during a
                    // refresh.
                    var docNavParam = DocumentNavParam.FromTask(_wt.ToKey(), null);
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.Documents)
                    {
                        OnSelected = (item, menuItem) => _navigationService.NavigateTo<DocumentsTab,DocumentNavParam>(docNavParam),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.Document),
                        ActionType = ExecutionInstanceActionType.Documents
                    });
                    break;
                case ExecutionInstanceActionType.TimeReport:
                    var canShowNewTimeReport = TimeReportFormData.CanShowNew(workTask);
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.TimeReport)
                    {
                        OnSelected = (item, menuItem) => _navigationService.NavigateTo <TimeReportTabs, ExecutionInstancesNavParam>(navParam),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.TimeReport),
                        ActionType = ExecutionInstanceActionType.TimeReport
                    });
                    break;
                case ExecutionInstanceActionType.Surveys:
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.EForms)
                    {
                        OnSelected = (item, menuItem) =>
                        {
                            // The survey entry point is assembled at tap time from the
                            // execution-instance, task and work-order sequences in the shared key,
                            // tagged with the ExecutionInstance workflow type.
                            var surveyParam = SurveyNavParam.ForSurveyEntryPoint(SurveyEntryPoint.ForExecutionInstance(
                                    navParam.SelectedWorkTaskKey.ExecutionInstanceSeq,
                                    navParam.SelectedWorkTaskKey.TaskSeq,
                                    navParam.SelectedWorkTaskKey.MobileWorkOrderSeq,
                                    MobileWorkflowType.ExecutionInstance));
                            _navigationService.NavigateTo<EformsList,SurveyNavParam>(surveyParam);
                        },
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.EFormIcon),
                        ActionType = ExecutionInstanceActionType.Surveys
                    });
                    break;

                case ExecutionInstanceActionType.Journal:
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.Journal)
                    {
                        OnSelected = (item, menuItem) => _navigationService.NavigateTo<JournalList,ExecutionInstancesNavParam>(navParam),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.Journal),
                        ActionType = ExecutionInstanceActionType.Journal
                    });
                    break;

                case ExecutionInstanceActionType.Measurements:
                     _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.Measurement)
                    {
                        OnSelected = (item, menuItem) => _navigationService.NavigateTo<ObjectMeasurementList,ObjectNavParam>(
                            ObjectNavParam.FromTask(_wt.JtTask.ActualObjConnLuName,
                                _wt.JtTask.ActualObjConnRowkey)),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.Measurement),
                        ActionType = ExecutionInstanceActionType.Measurements
                    });
                    break;
                        
                case ExecutionInstanceActionType.NewWork:
                    // NewWork, AddTask and NewNonWork all open the new-work flow from this
                    // execution instance. They differ only in the NewWorkType passed: QuickWo
                    // here, Task and NonWorkOrder below.
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.NewWorkOrder)
                    {
                        OnSelected = (item, menuItem) => _appNavigationService.NavigateToNewWork(NewWorkNavParam.FromExecutionInstance(workTask,NewWorkNavParam.NewWorkType.QuickWo)),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.NewWorkOrder),
                        ActionType = ExecutionInstanceActionType.NewWork
                    });
                    break;
                case ExecutionInstanceActionType.StopTime:
                    // No OnSelected is set for this item here. It still takes part in the count
                    // update because it carries an ActionType.
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.StopTime)
                    {
                        ActionType = ExecutionInstanceActionType.StopTime
                    });
                    break;

                case ExecutionInstanceActionType.Returns:
                    // canShowNew is captured at build time. Tapping opens ReturnsTab when it was
                    // true and ReturnsListActivity otherwise.
                    var canShowNew = await TaskReturnFormData.CanShowNew(workTask, _dataHandler);
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.Returns)
                    {
                        OnSelected = (item, menuItem) =>
                        {
                            if (canShowNew)
                            {
                                _navigationService.NavigateTo<ReturnsTab,ExecutionInstancesNavParam>(navParam);
                            }
                            else
                            {
                                _navigationService.NavigateTo<ReturnsListActivity,ExecutionInstancesNavParam>(navParam);
                            }
                        },
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.Return),
                        ActionType = ExecutionInstanceActionType.Returns
                    });
                    break;

                case ExecutionInstanceActionType.TaskSteps:
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.TaskSteps)
                    {
                        OnSelected = (item, menuItem) => _navigationService.NavigateTo<EiTaskStepList,ExecutionInstancesNavParam>(navParam),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.TaskSteps),
                        ActionType = ExecutionInstanceActionType.TaskSteps
                    });
                    break;
                    
                case ExecutionInstanceActionType.AddTask:
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.AddTask)
                    {
                        OnSelected = (item, menuItem) => _appNavigationService.NavigateToNewWork(NewWorkNavParam.FromExecutionInstance(workTask,NewWorkNavParam.NewWorkType.Task)),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.AddTask),
                        ActionType = ExecutionInstanceActionType.AddTask
                    });
                    break;
                case ExecutionInstanceActionType.NewNonWork:
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.NewWork)
                    {
                        OnSelected = (item, menuItem) => _appNavigationService.NavigateToNewWork(NewWorkNavParam.FromExecutionInstance(workTask,NewWorkNavParam.NewWorkType.NonWorkOrder)),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.NewWork),
                        ActionType = ExecutionInstanceActionType.NewNonWork
                    });
                    break;
                case ExecutionInstanceActionType.LinkedTasks:
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.LinkedTasks)
                    {
                        OnSelected = (item, menuItem) => _navigationService.NavigateTo<LinkedTaskList,TaskNavParam>(TaskNavParam.FromTask(workTask.MobileWorkOrderSeq,workTask.WoNo,workTask.TaskSeq)),
                        Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.LinkedTask),
                        ActionType = ExecutionInstanceActionType.LinkedTasks
                    });
                    break;
                case ExecutionInstanceActionType.ConnectedWorkAssignments:
                    // As with StopTime, no OnSelected is set here, but the ActionType lets a count
                    // be shown.
                    _menuItems.Add(new MenuItemActionType(Localisation.Properties.Resources.ConnectedWorkAssignments)
                    {
                        ActionType = ExecutionInstanceActionType.ConnectedWorkAssignments
                    });
                    break;
            }

        }

        /// <summary>
        /// Fetches the counts for all listed actions in one call and writes them as SubText on
        /// matching items. Items without a count entry, or with a count of zero or less, keep their
        /// existing SubText.
        /// </summary>
        private async Task UpdateMenuItemsForAction(IEnumerable<ExecutionInstanceActionType> actions)
        {
            var menuItemsCounts = await _dataHandler.GetEIActionsMenuCounts(actions, _wt);

            foreach (var menuItem in _menuItems)
            {
                var actionMenuItem = menuItem as MenuItemActionType;

                // Three kinds of item are passed over: those that are not MenuItemActionType,
                // those with no ActionType, and those whose action has no entry in the counts
                // dictionary.
                if (actionMenuItem == null || !actionMenuItem.ActionType.HasValue || !menuItemsCounts.ContainsKey(actionMenuItem.ActionType.Value))
                {
                    continue;
                }

                var menuItemCount = 0;
                // The key is known to be present from the check above, so TryGetValue always fills
                // the count.
                menuItemsCounts.TryGetValue(actionMenuItem.ActionType.Value, out menuItemCount);

                if (menuItemCount <= 0)
                {
                    continue;
                }

                // Task steps show progress rather than a bare count. With 3 completed steps out of
                // 7, the CompletedToTotal resource is formatted with 3 as {0} and 7 as {1}. Other
                // actions show the count alone, so a count of 5 becomes "5".
                if (actionMenuItem.ActionType == ExecutionInstanceActionType.TaskSteps)
                {
                    var compltedCount = await _dataHandler.GetCompletedActiveTaskStepsCount(_wt.TaskSeq);
                    actionMenuItem.SubText = string.Format(Localisation.Properties.Resources.CompletedToTotal, compltedCount, menuItemCount);
                }
                else
                {
                    actionMenuItem.SubText = menuItemCount.ToString();
                }
            }

            // Reassigned so the list view receives the collection carrying the updated SubText
            // values.
            _menuListView.Items = _menuItems;
        }
        #endregion

        #region Dispose
        
        /// <summary>
        /// Base disposal runs first. The WorkTaskChangedEvent subscription is then removed, so the
        /// event aggregator no longer calls back into RefreshActionMenus on this fragment.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The token stays null if Initialize never ran.
            if (_subscriptionToken != null)
            {
                _eventAggregator.GetEvent<WorkTaskChangedEvent>().Unsubscribe(_subscriptionToken);
            }
        }

        #endregion

        #region Fields

        private IAppNavigationService _appNavigationService;
        private INavigationService _navigationService;
        private IDataHandler _dataHandler;
        private IExecutionInstanceHandler _executionInstanceHandler;
        private IAppPermissions _permissions;
        private IUser _userInfo;
        /// <summary>
        /// Read from Arguments in Initialize. AddActionItems uses TaskParam first and falls back to
        /// EiParam.
        /// </summary>
        private TaskNavParam TaskParam;

        private ExecutionInstancesNavParam EiParam;

        /// <summary>
        /// Work task loaded by the latest refresh. It is read while building items and again later
        /// inside tap handlers.
        /// </summary>
        private WorkTask _wt;
        private MenuListView _menuListView;
        /// <summary>
        /// Reused across refreshes and handed to the list view. Within this class only the
        /// WorkTaskChangedEvent handler clears it.
        /// </summary>
        private ObservableCollection<MenuItem> _menuItems;
        /// <summary>
        /// Returned by Subscribe in Initialize and used by Dispose to unsubscribe.
        /// </summary>
        private SubscriptionToken _subscriptionToken;
        private IEventAggregator _eventAggregator;

        #endregion
    }
}
