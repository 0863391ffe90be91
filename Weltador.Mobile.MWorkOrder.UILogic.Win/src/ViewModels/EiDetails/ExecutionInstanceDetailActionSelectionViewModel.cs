/*
 * Drives the action panel of an execution-instance detail page. It keeps the list of actions
 * available for the current work task and reloads it from the feature controller when the work
 * task context reports an instance or state change. A chosen action either becomes a hosted
 * control in ActionControl, opens a new-work page, or opens an integration. Choices arrive through
 * the SelectedAction setter or NavigateToAction, and both end in UpdateActionControl, which swaps
 * the hosted control and forwards navigation callbacks to its view model with a per-type state
 * dictionary. Page navigation sets _onScreen, which decides whether those callbacks are sent, and
 * editing-group events toggle IsEditingAllowed, which gates the setter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using EnableEditingGroupEvent = WelriVio.Framework.UI.Observables.EnableEditingGroupEvent;
using DisableEditingGroupEvent = WelriVio.Framework.UI.Observables.DisableEditingGroupEvent;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Features;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    public class ExecutionInstanceDetailActionSelectionViewModel : ExecutionInstanceViewModel, IActionSelectionViewModel, INavigationAware, IHasActionSelection
    {
        /// <summary>
        /// Raised by UpdateActionControl each time it gets past the _updatingItems guard, before
        /// the hosted control is replaced, unless _supressActionSelectedEvent is set.
        /// </summary>
        public event EventHandler ActionSelected;
        private bool _supressActionSelectedEvent;

        private IEventAggregator _eventAggregator;
        private UserControl _actionControl;
        /// <summary>
        /// Only UpdateActionControl assigns this, and a change notification is raised only when a
        /// different control instance is set.
        /// </summary>
        public UserControl ActionControl { get => _actionControl; private set { if (_actionControl != value) { _actionControl = value; OnPropertyChanged(() => ActionControl); } } }

        private readonly IExecutionInstanceViewController _executionInstanceViewController;
        private readonly IAppFeatureController _appFeatureController;
        private readonly IAppNavigationService _appNavigationService;
        private readonly IDataHandler _dataHandler;

        private bool _onScreen;
        /// <summary>
        /// True only while Actions is being replaced, so a SelectedAction change that arrives
        /// during that assignment leaves ActionControl untouched.
        /// </summary>
        private bool _updatingItems;
        /// <summary>
        /// Guards UpdateActionsAsync, so a change reported while a fetch is still awaited starts no
        /// second fetch and is dropped.
        /// </summary>
        private bool _updatingItemList;

        private IList<ActionFeature> _actions;

        public IList<ActionFeature> Actions { get => _actions; set { if (_actions != value) { _actions = value; OnPropertyChanged(() => Actions); } } }

        private ActionFeature _selectedAction;
        public ActionFeature SelectedAction
        {
            get => _selectedAction;
            set
            {
                // Values set while editing is disallowed, or equal to the current one, are ignored
                // and nothing is rebuilt.
                if (IsEditingAllowed && _selectedAction != value)
                {
                    // Clearing the selection ends with an empty UserControl in the panel.
                    if (value == null)
                    {
                        _selectedAction = value;
                        OnPropertyChanged(() => SelectedAction);
                        UpdateActionControl(null);
                    }

                    else if (value.Action == ExecutionInstanceActionType.Integration)
                    {
                        // The integration is never stored as the selection; OpenIntegration later
                        // re-raises SelectedAction so the view reads back the previous action.
                        OpenIntegration(value);
                    }
                    else
                    {
                        // Must be stored before UpdateActionControl, which reads the action back
                        // from SelectedAction rather than from its parameter.
                        _selectedAction = value;
                        OnPropertyChanged(() => SelectedAction);
                        // Stays null for action types not listed below, such as Materials, whose
                        // control is then hosted with no navigation parameter.
                        object parameter = null;

                        if (value.Action == ExecutionInstanceActionType.DynamicJsonPage)
                        {
                            parameter = NewWorkNavParam.FromExecutionInstance(WorkTaskContext.WorkTask, NewWorkNavParam.NewWorkType.Task);
                        }
                        else if (value.Action == ExecutionInstanceActionType.ReceiveParts)
                        {
                            parameter = NewWorkNavParam.FromExecutionInstance(WorkTaskContext.WorkTask, NewWorkNavParam.NewWorkType.Task);
                        }
                        else if (value.Action == ExecutionInstanceActionType.NewNonWork)
                        {
                            // Unlike the other new-work actions, this one builds its parameter
                            // from the task's JtTask instead of the whole work task.
                            parameter = NewWorkNavParam.FromTask(WorkTaskContext.WorkTask.JtTask, NewWorkNavParam.NewWorkType.Task);
                        }
                        else if (value.Action == ExecutionInstanceActionType.NewTask)
                        {
                            parameter = NewWorkNavParam.FromExecutionInstance(WorkTaskContext.WorkTask, NewWorkNavParam.NewWorkType.Task);
                        }
                        else if (value.Action == ExecutionInstanceActionType.NewWorkOrder)
                        {
                            parameter = NewWorkNavParam.FromExecutionInstance(WorkTaskContext.WorkTask, NewWorkNavParam.NewWorkType.WorkOrder);
                        }
                        else if (value.Action == ExecutionInstanceActionType.TaskSteps)
                        {
                            parameter = TaskStepsNavParam.FromTaskStep(WorkTaskContext.WorkTask.ToKey(), null, null);
                        }
                        else if (value.Action == ExecutionInstanceActionType.DocumentManagement)
                        {
                            parameter = DocumentNavParam.FromTask(WorkTaskContext.WorkTask.ToKey(), null);
                        }
                        else if (value.Action == ExecutionInstanceActionType.Pictures)
                        {
                            parameter = PictureNavParam.FromTask(WorkTaskContext.WorkTask.ToKey());
                        }
                       
                        // For the five new-work actions this navigates away; for the rest it hosts
                        // the action's control.
                        UpdateActionControl(parameter);
                    }
                }
            }
        }

        private IMeasurementViewModel _measurementViewModel;

        public IMeasurementViewModel MeasurementViewModel { get => _measurementViewModel; set { if (_measurementViewModel != value) { _measurementViewModel = value; OnPropertyChanged(() => MeasurementViewModel); } } }

        /// <summary>
        /// Holds one dictionary per hosted view model type, keyed by the type's full name, which
        /// outlives control swaps: going Materials, then Time, then Materials hands the Materials
        /// view model the same dictionary it had before.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> _state = new Dictionary<string, Dictionary<string, object>>();

        public ExecutionInstanceDetailActionSelectionViewModel(
            IWorkTaskContext executionInstanceContext,
            IEventAggregator eventAggregator,
            IExecutionInstanceViewController executionInstanceViewController,
            IAppFeatureController appFeatureController,
            IAppNavigationService appNavigationService,
            IDataHandler dataHandler)
            : base(executionInstanceContext, eventAggregator)
        {
            _executionInstanceViewController = executionInstanceViewController;
            _appFeatureController = appFeatureController;
            _appNavigationService = appNavigationService;
            _dataHandler = dataHandler;
            _eventAggregator = eventAggregator;
            // Ties this view model to its editing group so the enable and disable handlers below
            // react only to that group.
            EditingGroup = EditingGroupName;
            // Subscribed here and removed in OnNavigatedFrom.
            WorkTaskContext.WorkTaskChanged += WorkTaskContext_WorkTaskChanged;
            Actions = new List<ActionFeature>();
            
        }

        private void WorkTaskContext_WorkTaskChanged(object sender, WorkTaskChangedEventArgs e)
        {
            OnExecutionInstanceChanged(e);
        }

        protected override void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);
            // Other change types leave the action list as it is.
            if (e.ChangeType == ExecutionInstanceChangeType.ExecutionInstance || e.ChangeType == ExecutionInstanceChangeType.State)
            {
                UpdateActionsAsync();
            }
        }

        private async void UpdateActionsAsync()
        {
            // Does nothing until the context holds a work task.
            if (!_updatingItemList && WorkTaskContext.WorkTask != null)
            {
                _updatingItemList = true;
                // Materialized so Actions gets a fixed list rather than a lazily evaluated
                // sequence.
                var actions = (await _appFeatureController.GetExecutionInstanceActionsAsync(WorkTaskContext.WorkTask)).ToList();
                _updatingItems = true;
                Actions = actions;
                _updatingItems = false;
                _updatingItemList = false;
            }
        }

        private void UpdateActionControl(object navParam)
        {
            if (_updatingItems)
            {
                return;
            }

            // The previous hosted view model is captured before ActionControl is replaced, and
            // only while the page is on screen, because only then does it need an
            // OnActionNavigatedFrom.
            IActionNavigationAware oldNavigatingViewModel = null;

            var newEventArgs = new ActionNavigationEventArgs
            {
                ActionParameter = navParam
            };

            if (_onScreen)
            {
                // This view model is excluded because the hosted control may use it as its own
                // DataContext.
                if (ActionControl?.DataContext is IActionNavigationAware navigationAwareViewModel && navigationAwareViewModel != this)
                {
                    oldNavigatingViewModel = navigationAwareViewModel;
                }
            }

            var newFeature = SelectedAction;

            // Fires even for new-work actions that navigate away without changing ActionControl.
            if (!_supressActionSelectedEvent && ActionSelected != null)
            {
                ActionSelected(this, EventArgs.Empty);
            }

            if (newFeature != null)
            {
                // These actions open a separate new-work page instead of hosting a panel.
                // ActionControl keeps its current value and no panel gets navigation callbacks.
                if (newFeature.Action == ExecutionInstanceActionType.DynamicJsonPage || newFeature.Action == ExecutionInstanceActionType.ReceiveParts || newFeature.Action == ExecutionInstanceActionType.NewNonWork
                    || newFeature.Action == ExecutionInstanceActionType.NewTask || newFeature.Action == ExecutionInstanceActionType.NewWorkOrder)
                {
                    // For these actions the SelectedAction setter built a NewWorkNavParam, so the
                    // cast yields that parameter.
                    _appNavigationService.NavigateToNewWork(navParam as NewWorkNavParam);
                    return;
                }

                // A control that the view controller does not supply falls back to a blank
                // UserControl.
                ActionControl = _executionInstanceViewController.GetExecutionInstanceControl(newFeature.Action) ?? new UserControl();
                if (_onScreen)
                {
                    // Callbacks are sent only when the new DataContext is a different view model
                    // from the old one: if two actions' controls share one view model instance,
                    // switching between them sends neither callback.
                    if (ActionControl?.DataContext is IActionNavigationAware navigationAwareViewModel && navigationAwareViewModel != this && oldNavigatingViewModel != navigationAwareViewModel)
                    {
                        if (oldNavigatingViewModel != null)
                        {
                            // The outgoing view model is told first and receives the incoming
                            // action's arguments, then the incoming one is told; each gets its own
                            // state dictionary.
                            oldNavigatingViewModel.OnActionNavigatedFrom(newEventArgs, _currentDetailPageNavigationEventArgs, GetState(oldNavigatingViewModel));
                        }

                        navigationAwareViewModel.OnActionNavigatedTo(newEventArgs, _currentDetailPageNavigationEventArgs, GetState(navigationAwareViewModel));
                    }
                }
            }
            else
            {
                ActionControl = new UserControl();
            }
        }

        [SuppressMessage("Microsoft.VisualStudio.Threading.Analyzers", "VSTHRD100:Avoid async void methods", Justification = "Async void is used elsewhere because async task is used only for performance reasons, not control flow.")]
        [SuppressMessage("CodeCracker", "CC012:Asynchronous method can be terminated with the 'Async' suffix", Justification = "")]
        private async void OpenIntegration(ActionFeature feature)
        {
            // Needs both a work task and an ExecutionInstanceSeq; otherwise the integration is not
            // opened and the selection is not re-raised.
            if (WorkTaskContext.WorkTask != null && ExecutionInstanceSeq != null)
            {
                // The integration parameters are loaded by the sequence of the task's mobile work
                // order.
                var parameters = await _dataHandler.GetExecutionInstanceIntegrationParametersAsync(WorkTaskContext.WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
                await _appNavigationService.NavigateToIntegrationAsync(feature.Integration, parameters);

                // Delay to provide some 'flicker' so the user can see the screen is refreshing.
                await Task.Delay(1);
                // Re-raising without a change makes a bound selector re-read _selectedAction,
                // which still holds the action chosen before the integration.
                OnPropertyChanged(() => SelectedAction);
            }
        }

        private Dictionary<string, object> GetState(object viewModel)
        {
            // A null view model maps to one shared entry; any other is keyed by its runtime type,
            // so all instances of a type share state.
            var dictionaryKey = viewModel == null ? string.Empty : viewModel.GetType().FullName;
            if (!_state.TryGetValue(dictionaryKey, out var state))
            {
                state = new Dictionary<string, object>();
                _state[dictionaryKey] = state;
            }

            return state;
        }

        /// <summary>
        /// Selects an action from a navigation parameter without the IsEditingAllowed check the
        /// setter applies, returning false if no action in the current list matches, for example
        /// before the list has loaded.
        /// </summary>
        public bool NavigateToAction(object navParam)
        {
            var newFeature = GetFeatureForNavParam(navParam);

            if (newFeature != null)
            {
                // Assigned to the field so the setter's branching is skipped and navParam reaches
                // the hosted control unchanged.
                _selectedAction = newFeature;
                OnPropertyChanged(() => SelectedAction);
                UpdateActionControl(navParam);
                return true;
            }

            return false;
        }

        private ActionFeature GetFeatureForNavParam(object navigationParameter)
        {
            try
            {
                // A parameter that does not convert to this type may throw; the empty catch lets
                // the next check run.
                var purchaseRequestNavParam = NavigationParameter<PurchaseRequestNavParam>.FromNavigationParameter(navigationParameter);
                if (purchaseRequestNavParam != null)
                {
                    // Returns null if PurchaseRequest is not in the current action list, in which
                    // case the caller returns false.
                    return Actions.FirstOrDefault(x => x.Action == ExecutionInstanceActionType.PurchaseRequest);
                }
            }
            catch
            {
            }

            try
            {
                var poRecieptNavParam = NavigationParameter<PoReceiptNavParam>.FromNavigationParameter(navigationParameter);
                if (poRecieptNavParam != null)
                {
                    return Actions.FirstOrDefault(x => x.Action == ExecutionInstanceActionType.PoReceipts);
                }
            }
            catch
            {
            }

            // The task forms hand their own parameter objects to the navigation service for the
            // action that shows the row they saved or picked.
            ExecutionInstanceActionType? action = navigationParameter switch
            {
                MaterialsNavParam => ExecutionInstanceActionType.Materials,
                TimeReportNavParam => ExecutionInstanceActionType.Time,
                TaskExpensesNavParam => ExecutionInstanceActionType.Expenses,
                PictureNavParam => ExecutionInstanceActionType.Pictures,
                DocumentNavParam => ExecutionInstanceActionType.DocumentManagement,
                ReturnsNavParam => ExecutionInstanceActionType.Returns,
                MeasurementNavParam => ExecutionInstanceActionType.Measures,
                _ => null
            };
            // A recognised parameter type whose action is missing from Actions also yields null.
            return action == null ? null : Actions.FirstOrDefault(x => x.Action == action);
        }

        /// <summary>
        /// Saved on page arrival and passed to hosted view models in later action callbacks and in
        /// OnNavigatedFrom.
        /// </summary>
        private NavigationEventArgs _currentDetailPageNavigationEventArgs;

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            _currentDetailPageNavigationEventArgs = e;
            // From here on, UpdateActionControl sends navigation callbacks to hosted view models.
            _onScreen = true;

            if (ActionControl != null)
            {
                // The hosted view model gets the page event with its own dictionary from _state,
                // not the page's state.
                if (ActionControl.DataContext is INavigationAware navigationAware && navigationAware != this)
                {
                    navigationAware.OnNavigatedTo(e, GetState(navigationAware));
                }
            }
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // Cleared before forwarding, so action changes after leaving send no callbacks.
            _onScreen = false;

            if (ActionControl != null)
            {
                if (ActionControl.DataContext is INavigationAware navigationAware && navigationAware != this)
                {
                    // The saved arrival arguments are passed instead of e.
                    navigationAware.OnNavigatedFrom(_currentDetailPageNavigationEventArgs, GetState(navigationAware));
                }
            }

            // Stops context changes from refreshing the action list after the page is left.
            WorkTaskContext.WorkTaskChanged -= WorkTaskContext_WorkTaskChanged;
        }

        protected override void OnDisableEditingGroupEvent(DisableEditingGroupEvent obj)
        {
            // Events for other editing groups are ignored.
            if (obj.Group == EditingGroup)
            {
                IsEditingAllowed = false;
            }
        }

        protected override void OnEnableEditingGroupEvent(EnableEditingGroupEvent obj)
        {
            if (obj.Group == EditingGroup)
            {
                IsEditingAllowed = true;
            }
        }
    }
}
