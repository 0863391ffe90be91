/*
 * Drives the execution-instance detail page, combining five form view models with a list view
 * model and an action selection view model. Every child is registered in the constructor and gets
 * each navigation call from this page in that registration order. On arrival the page subscribes
 * to editing-group events that toggle CanNavigate, and computes ActionsEnabled from the work task
 * named in the navigation parameter. When the shared work-task context reports a new task, the
 * page loads its summary and builds the transition list. ChangeStateCommand validates all forms
 * before a Complete transition and then asks the context to change state.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using EnableEditingGroupEvent = WelriVio.Framework.UI.Observables.EnableEditingGroupEvent;
using DisableEditingGroupEvent = WelriVio.Framework.UI.Observables.DisableEditingGroupEvent;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    /// <summary>
    /// Also serves as the action selection host: NavigateToAction passes straight through to the
    /// injected action selection view model.
    /// </summary>
    public class ExecutionInstanceDetailPageViewModel : ExecutionInstanceViewModel, IHasActionSelection, INavigationAware
    {
        private readonly IWorkTaskContext _executionInstanceContext;
        private readonly IAppNavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDataHandler _dataHandler;
        private readonly IDialogService _dialogService;
        private readonly IUser _userInfo;

        private ExecutionInstanceListViewModel _executionInstanceListViewModel;
        private IActionSelectionViewModel _actionSelectionUserControlViewModel;

        /// <summary>
        /// Holds seven child view models, added in the constructor in a fixed order: detail,
        /// contact, planning, object, report-in, list, action selection; both navigation overrides
        /// loop over it in that order.
        /// </summary>
        private readonly List<INavigationAware> _navigationListeners = new List<INavigationAware>();

        private ExecutionInstanceSummary _executionInstance;
        /// <summary>
        /// Starts true and is set false or true only by the editing-group handlers when an event
        /// names EditingGroupName.
        /// </summary>
        private bool _canNavigate = true;

        private Visibility _isTimerVisible;
        private string _stopLabel;

        private Visibility _timerStopVisibility = Visibility.Collapsed;

        private bool _hasExecutionInstance;
        private bool _hasSecondaryTransitions;
        private bool _isTransitionButtonEnabled;
        private bool _actionsEnabled;

        public DetailUserControlViewModel DetailUserControlViewModel { get; }

        public ContactUserControlViewModel ContactUserControlViewModel { get; }

        public PlanningUserControlViewModel PlanningUserControlViewModel { get; }

        public ObjectUserControlViewModel ObjectUserControlViewModel { get; }

        public ReportInUserControlViewModel ReportInUserControlViewModel { get; }

        public ExecutionInstanceListViewModel ExecutionInstanceListViewModel
        {
            get { return _executionInstanceListViewModel; }
        }

        public IActionSelectionViewModel ExecutionInstanceActionSelectionUserControlViewModel
        {
            get { return _actionSelectionUserControlViewModel; }
        }

        public bool CanNavigate
        {
            get { return _canNavigate; }
            set { SetProperty(ref _canNavigate, value); }
        }


        public System.Windows.Input.ICommand ChangeStateCommand { get; private set; }
        public System.Windows.Input.ICommand TimerActionCommand { get; private set; }

        /// <summary>
        /// Compares by reference, and also raises DisplayLabel because that label is computed from
        /// this value and has no field of its own.
        /// </summary>
        public ExecutionInstanceSummary ExecutionInstance
        {
            get { return _executionInstance; }
            set
            {
                if (_executionInstance != value)
                {
                    _executionInstance = value;
                    OnPropertyChanged(() => ExecutionInstance);
                    OnPropertyChanged(() => DisplayLabel);
                }
            }
        }


        public Visibility IsTimerVisible
        {
            get
            {
                return _isTimerVisible;
            }
            set
            {
                if (_isTimerVisible != value)
                {
                    _isTimerVisible = value;
                    OnPropertyChanged(() => IsTimerVisible);
                }
            }
        }

        public string StopLabel
        {
            get { return _stopLabel; }
            set
            {
                if (_stopLabel != value)
                {
                    _stopLabel = value;
                    OnPropertyChanged(() => StopLabel);
                }
            }
        }

        public Visibility TimerStopButtonVisibility
        {
            get
            {
                return _timerStopVisibility;
            }
            set
            {
                if (_timerStopVisibility != value)
                {
                    _timerStopVisibility = value;
                    OnPropertyChanged(() => TimerStopButtonVisibility);
                }
            }
        }

        public bool HasExecutionInstance 
        {
            get { return _hasExecutionInstance; }
            set
            {
                if (_hasExecutionInstance != value)
                {
                    _hasExecutionInstance = value;
                    OnPropertyChanged(() => HasExecutionInstance);
                }
            }
        }

        /// <summary>
        /// The setter is private, yet ClearParameters assigns null here, so anything bound to this
        /// list must accept null as well as an empty collection.
        /// </summary>
        public ObservableCollection<SelectableItem<ExecutionInstanceTransition>> Transitions
        {
            get { return _transitions; }
            private set
            {
                if (_transitions != value)
                {
                    _transitions = value;
                    OnPropertyChanged(() => Transitions);
                }
            }
        }

        /// <summary>
        /// Assigned a new collection on every task change rather than edited in place, so bindings
        /// see a property change instead of collection events.
        /// </summary>
        public ObservableCollection<SelectableItem<ExecutionInstanceTransition>> SecondaryTransitions
        {
            get { return _secondaryTransitions; }
            set
            {
                if (_secondaryTransitions != value)
                {
                    _secondaryTransitions = value;
                    OnPropertyChanged(() => SecondaryTransitions);
                }
            }
        }

        public bool HasSecondaryTransitions 
        {
            get { return _hasSecondaryTransitions; }
            set
            {
                if (_hasSecondaryTransitions != value)
                {
                    _hasSecondaryTransitions = value;
                    OnPropertyChanged(() => HasSecondaryTransitions);
                }
            }
        }

        public bool IsTransitionButtonEnabled 
        {
            get { return _isTransitionButtonEnabled; }
            set
            {
                if (_isTransitionButtonEnabled != value)
                {
                    _isTransitionButtonEnabled = value;
                    OnPropertyChanged(() => IsTransitionButtonEnabled);
                }
            }
        }

        public bool ActionsEnabled 
        {
            get { return _actionsEnabled; }
            set
            {
                if (_actionsEnabled != value)
                {
                    _actionsEnabled = value;
                    OnPropertyChanged(() => ActionsEnabled);
                }
            }
        }

        /// <summary>
        /// Built on each read from two resource labels and the summary's display numbers; with
        /// WoNoDisplay "1001" and TaskNoDisplay "3" it reads "&lt;WONo&gt;: 1001, &lt;TaskNo&gt;:
        /// 3", and with no summary both values format as empty text.
        /// </summary>
        public string DisplayLabel
        {
            get { return string.Format("{0}: {1}, {2}: {3}", Resources.WONo, ExecutionInstance?.WoNoDisplay, Resources.TaskNo, ExecutionInstance?.TaskNoDisplay); }
        }
                
        /// <summary>
        /// Both transition fields start as empty collections, so bindings see an empty list until
        /// the first task change replaces them.
        /// </summary>
        private ObservableCollection<SelectableItem<ExecutionInstanceTransition>> _transitions = new ObservableCollection<SelectableItem<ExecutionInstanceTransition>>();

        private ObservableCollection<SelectableItem<ExecutionInstanceTransition>> _secondaryTransitions = new ObservableCollection<SelectableItem<ExecutionInstanceTransition>>();

        /// <summary>
        /// Arguments arrive through the constructor; the base constructor receives the same context
        /// and event aggregator, and each child view model is stored and registered as a navigation
        /// listener right after it is assigned.
        /// </summary>
        public ExecutionInstanceDetailPageViewModel
        (
            IAppNavigationService navigationService,
            IWorkTaskContext executionInstanceContext,
            ExecutionInstanceListViewModel executionInstanceListViewModel,
            DetailUserControlViewModel detailUserControlViewModel,
            ContactUserControlViewModel contactUserControlViewModel,
            PlanningUserControlViewModel planningUserControlViewModel,
            ObjectUserControlViewModel objectUserControlViewModel,
            ReportInUserControlViewModel reportInUserControlViewModel,
            IActionSelectionViewModel actionSelectionUserControlViewModel,
            IEventAggregator eventAggregator,
            IDataHandler dataHandler,
            IDialogService dialogService,
            IUser userInfo
        ) : base(executionInstanceContext, eventAggregator)
        {
            _navigationService = navigationService;
            _executionInstanceContext = executionInstanceContext;

            DetailUserControlViewModel = detailUserControlViewModel;
            _navigationListeners.Add(DetailUserControlViewModel);

            ContactUserControlViewModel = contactUserControlViewModel;
            _navigationListeners.Add(ContactUserControlViewModel);

            PlanningUserControlViewModel = planningUserControlViewModel;
            _navigationListeners.Add(PlanningUserControlViewModel);

            ObjectUserControlViewModel = objectUserControlViewModel;
            _navigationListeners.Add(ObjectUserControlViewModel);

            ReportInUserControlViewModel = reportInUserControlViewModel;
            _navigationListeners.Add(ReportInUserControlViewModel);

            _executionInstanceListViewModel = executionInstanceListViewModel;
            _navigationListeners.Add(_executionInstanceListViewModel);

            _actionSelectionUserControlViewModel = actionSelectionUserControlViewModel;
            _navigationListeners.Add(_actionSelectionUserControlViewModel);

            _eventAggregator = eventAggregator;
            _dataHandler = dataHandler;
            _dialogService = dialogService;
            _userInfo = userInfo;
            // Gives the base class's editing group the name this page's own navigation handlers
            // compare against, so both handler pairs react to the same group.
            EditingGroup = EditingGroupName;

            // Wraps ChangeStateAsync; the command parameter becomes the transition to apply.
            ChangeStateCommand = Command.FromAsyncMethod<object>(ChangeStateAsync);

            // Must start true, because ChangeStateAsync does nothing at all while this flag is
            // false.
            IsTransitionButtonEnabled = true;
        }

        /// <summary>
        /// The base call and the event subscriptions happen before the first await, but the
        /// children are notified only after the data handler calls finish; being async void, any
        /// exception from those calls cannot reach the navigation caller.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            // Subscriptions made here are removed in OnNavigatedFrom, except when the page is left
            // for the external URI.
            _eventAggregator.GetEvent<DisableEditingGroupEvent>().Subscribe(OnDisableExecutionInstanceActionNavigationEvent);
            _eventAggregator.GetEvent<EnableEditingGroupEvent>().Subscribe(OnEnableExecutionInstanceActionNavigationEvent);

            var navParam = NavigationParameter<ExecutionInstancesNavParam>.FromNavigationParameter(e.Parameter);

            // Only a parameter that names a work task whose details are found lets the visit-chain
            // check decide; a missing parameter, a missing key or a task that is not found all
            // leave actions enabled.
            if (navParam != null && navParam.SelectedWorkTaskKey != null)
            {
                var workTask = await _dataHandler.GetWorkTaskDetailsAsync(navParam.SelectedWorkTaskKey.MobileWorkOrderSeq);

                if (workTask != null)
                {
                    ActionsEnabled = await _dataHandler.IsVisitChainSatisfied(workTask);
                }
                else
                {
                    ActionsEnabled = true;
                }
            }
            else
            {
                ActionsEnabled = true;
            }

            foreach (var listener in _navigationListeners)
            {
                listener.OnNavigatedTo(e, state);
            }
        }

        public override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            if (e.Uri?.ToString() != "app://external")
            {
                _eventAggregator.GetEvent<DisableEditingGroupEvent>().Unsubscribe(OnDisableExecutionInstanceActionNavigationEvent);
                _eventAggregator.GetEvent<EnableEditingGroupEvent>().Unsubscribe(OnEnableExecutionInstanceActionNavigationEvent);

                foreach (var listener in _navigationListeners)
                {
                    listener.OnNavigatedFrom(e, state);
                }
            }
        }

        private bool CanGoToBackPage()
        {
            return CanNavigate;
        }

        /// <summary>
        /// Events for any other group name are ignored, so another page's editing cannot block this
        /// page's navigation.
        /// </summary>
        private void OnDisableExecutionInstanceActionNavigationEvent(DisableEditingGroupEvent obj)
        {
            if (obj.Group == EditingGroupName)
            {
                CanNavigate = false;
            }
        }

        /// <summary>
        /// Counterpart of the disable handler; navigation is allowed again once the same group ends
        /// editing.
        /// </summary>
        private void OnEnableExecutionInstanceActionNavigationEvent(EnableEditingGroupEvent obj)
        {
            if (obj.Group == EditingGroupName)
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Returns whatever the action selection view model reports for the given parameter.
        /// </summary>
        public bool NavigateToAction(object navParam)
        {
            return ExecutionInstanceActionSelectionUserControlViewModel.NavigateToAction(navParam);
        }

        /// <summary>
        /// Called with the base handling first; a null sequence in the event clears the page, while
        /// a value loads the summary and rebuilds both transition lists.
        /// </summary>
        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);

            if (e.MobileWorkOrderSeq != null)
            {
                // If no execution instance is found, the summary throws. That exception cannot be
                // caught by any caller because this handler is async void.
                ExecutionInstance = new ExecutionInstanceSummary(await _dataHandler.GetExecutionInstanceObjectAsync(e.MobileWorkOrderSeq.Value), _dataHandler);
                // The selectable transitions come from the shared context, which is expected to
                // already reflect the newly selected task.
                var primaryTransitions = _executionInstanceContext.SelectableTransitions;

                // Each transition is labelled for the task's current objstate, so the same
                // transition can show different text for different states.
                Transitions = new ObservableCollection<SelectableItem<ExecutionInstanceTransition>>(primaryTransitions.Select(x =>
                new SelectableItem<ExecutionInstanceTransition>(x.ToLocalisedString(ExecutionInstance.ExecutionInstanceRow?.Objstate), x)));

                // Built from an empty sequence, so the secondary list is always empty here and
                // HasSecondaryTransitions below is always false.
                SecondaryTransitions = new ObservableCollection<SelectableItem<ExecutionInstanceTransition>>(Enumerable.Empty<ExecutionInstanceTransition>().Select(x => new SelectableItem<ExecutionInstanceTransition>(x.ToLocalisedString(ExecutionInstance.ExecutionInstanceRow?.Objstate), x)));

                HasSecondaryTransitions = SecondaryTransitions.Any();
            }
            else
            {
                // Sets fields to null rather than to empty collections.
                ClearParameters();
            }

            // Recomputed after both branches, so it follows whatever ExecutionInstance ended up
            // holding.
            HasExecutionInstance = ExecutionInstance != null;
        }

        /// <summary>
        /// Resets every task-specific property; HasExecutionInstance is set false here and again by
        /// the caller.
        /// </summary>
        private void ClearParameters()
        {
            ExecutionInstance = null;
            Transitions = null;
            SecondaryTransitions = null;
            HasSecondaryTransitions = false;
            HasExecutionInstance = false;
        }

        /// <summary>
        /// IsTransitionButtonEnabled works as a busy flag: while one state change is awaiting,
        /// further command calls return without doing anything.
        /// </summary>
        private async Task ChangeStateAsync(object obj)
        {
            if (IsTransitionButtonEnabled)
            {
                IsTransitionButtonEnabled = false;
                // The command parameter has to be an ExecutionInstanceTransition, because the cast
                // expects that type.
                var primaryTransition = (ExecutionInstanceTransition)obj;

                // Form validation is only required for Complete, and is skipped entirely when the
                // report-in form data says its task WFC is active.
                if ((primaryTransition == ExecutionInstanceTransition.Complete) && !ReportInUserControlViewModel.FormData.IsReportInTaskWFCActive)
                {
                    // Each of the five forms is awaited in turn, and none is skipped when an
                    // earlier one fails, so every invalid form can be named below.
                    var detailsVaid = await DetailUserControlViewModel.ValidateForm();
                    var contactValid = await ContactUserControlViewModel.ValidateForm();
                    var objectValid = await ObjectUserControlViewModel.ValidateForm();
                    var planningValid = await PlanningUserControlViewModel.ValidateForm();
                    var reportinValid = await ReportInUserControlViewModel.ValidateForm();

                    // Invalid form titles are collected in a fixed order: report-in, object,
                    // detail, contact, planning, which differs from the validation order above.
                    StringBuilder uiFormNames = new StringBuilder();

                    if (!reportinValid)
                    {
                        uiFormNames.Append(ReportInUserControlViewModel.FormData.Title);
                        uiFormNames.Append(", ");
                    }
                    if (!objectValid)
                    {
                        uiFormNames.Append(ObjectUserControlViewModel.FormData.Title);
                        uiFormNames.Append(", ");
                    }
                    if (!detailsVaid)
                    {
                        uiFormNames.Append(DetailUserControlViewModel.FormData.Title);
                        uiFormNames.Append(", ");
                    }
                    if (!contactValid)
                    {
                        uiFormNames.Append(ContactUserControlViewModel.FormData.Title);
                        uiFormNames.Append(", ");
                    }
                    if (!planningValid)
                    {
                        uiFormNames.Append(PlanningUserControlViewModel.FormData.Title);
                        uiFormNames.Append(", ");
                    }

                    if (uiFormNames.Length > 0)
                    {
                        // Strips the trailing separator; "Report, Object, " becomes "Report,
                        // Object," after Trim and "Report, Object" after TrimEnd.
                        var formNames = uiFormNames.ToString().Trim().TrimEnd(',');
                        await _dialogService.Alert(Resources.CompleteWork, $"{Resources.ThereAreRequiredFieldsIn} {formNames} {Resources.Forms}.");
                        // The flag is reset before the early return so the user can fix the forms
                        // and try the transition again.
                        IsTransitionButtonEnabled = true;
                        return;
                    }
                }

                // The state change goes through the base class's WorkTaskContext; the flag is
                // released only after it completes.
                await WorkTaskContext.ChangeStateAsync(primaryTransition);
                IsTransitionButtonEnabled = true;
            }
        }

        /// <summary>
        /// Separate from the navigation handlers above: this override checks EditingGroup and
        /// switches IsEditingAllowed, while those switch CanNavigate for the same kind of event.
        /// </summary>
        protected override void OnDisableEditingGroupEvent(DisableEditingGroupEvent obj)
        {
            if (obj.Group == EditingGroup)
            {
                IsEditingAllowed = false;
            }
        }

        /// <summary>
        /// Mirrors the disable override and re-allows editing only for a matching group name.
        /// </summary>
        protected override void OnEnableEditingGroupEvent(EnableEditingGroupEvent obj)
        {
            if (obj.Group == EditingGroup)
            {
                IsEditingAllowed = true;
            }
        }
    }
}
