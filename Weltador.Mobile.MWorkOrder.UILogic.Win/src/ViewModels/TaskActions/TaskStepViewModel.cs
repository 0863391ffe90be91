/*
 * Runs a task step page that pairs a list of task steps with a detail form for the selected step,
 * and passes the selection on to measurement, document and picture child view models. On arrival
 * it builds the filter list and decides whether steps can be completed. It then loads the steps of
 * the current work task and reselects the step saved in the page state, or else the first step.
 * Leaving the page unhooks the location handler, notifies the children and saves the selected
 * step's sequence for the next visit. Execution instance changes other than a state change reload
 * both the list and the form, and a toggle switch in the list completes or reopens a step.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Utility;
using WelriVio.Framework.UI.Forms;
using WelriVio.UI;
using WelriVio.UI.Filters;
using WelriVio.UI.Forms;
using WelriVio.UI.Lists;
using WelriVio.UI.Navigation;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class TaskStepViewModel :
        FormWithListViewModel<TaskStepFormData, TaskStepsListData, TaskStepSummary>,
        ITaskStepViewModel, INavigationAware, IActionNavigationAware
    {
        /// <summary>
        /// True while a completion toggle is being saved, so any toggle command that arrives in the
        /// meantime, including one caused by reverting the switch, is ignored.
        /// </summary>
        private bool _processing;

        /// <summary>
        /// State key under which OnNavigatedFrom stores the selected step's TaskStepSeq and
        /// OnNavigatedTo reads it back.
        /// </summary>
        private const string _previousTaskStepSeq = "PreviousTaskStepSeq";

        /// <summary>
        /// Arguments from the last OnNavigatedTo, reused when forwarding navigation to the child
        /// view models on item selection and on leaving the page.
        /// </summary>
        private NavigationEventArgs _navigationEventArgs;
        private IMeasurementViewModel _measurementViewModel;
        private IDocumentManagementViewModel _documentManagementViewModel;
        private IPicturesViewModel _picturesViewModel;
        private bool _canCompleteTaskSteps;
        private ObservableCollection<IFilter> _filters;
        private IFilter _selectedFilter;
        /// <summary>
        /// Kept as a field so SetCancelTaskStepVisibility can show or hide the action after it has
        /// been added to Actions.
        /// </summary>
        private FormDataAction _cancelTaskStepButton;

        public IMeasurementViewModel MeasurementViewModel
        {
            get => _measurementViewModel;
            set
            {
                if (_measurementViewModel != value)
                {
                    _measurementViewModel = value;
                    OnPropertyChanged(() => MeasurementViewModel);
                }
            }
        }

        public IDocumentManagementViewModel DocumentManagementViewModel
        {
            get => _documentManagementViewModel;
            set
            {
                if (_documentManagementViewModel != value)
                {
                    _documentManagementViewModel = value;
                    OnPropertyChanged(() => DocumentManagementViewModel);
                }
            }
        }

        public IPicturesViewModel PicturesViewModel
        {
            get => _picturesViewModel;
            set
            {
                if (_picturesViewModel != value)
                {
                    _picturesViewModel = value;
                    OnPropertyChanged(() => PicturesViewModel);
                }
            }
        }

        /// <summary>
        /// True only when the work task has an execution instance that is not completed; recomputed
        /// on every arrival at the page.
        /// </summary>
        public bool CanCompleteTaskSteps
        {
            get => _canCompleteTaskSteps;
            set
            {
                if (_canCompleteTaskSteps != value)
                {
                    _canCompleteTaskSteps = value;
                    OnPropertyChanged(() => CanCompleteTaskSteps);
                }
            }
        }

        public ObservableCollection<IFilter> Filters
        {
            get => _filters;
            set
            {
                if (_filters != value)
                {
                    _filters = value;
                    OnPropertyChanged(() => Filters);
                }
            }
        }

        public IFilter SelectedFilter
        {
            get => _selectedFilter;
            set
            {
                if (_selectedFilter != value)
                {
                    _selectedFilter = value;
                    OnPropertyChanged(() => SelectedFilter);
                }
            }
        }

        public ICommand ToggleTaskStepCompletionCommand { get; private set; }
        public ICommand ActionFilterSelectionChangedCommand { get; private set; }

        /// <summary>
        /// Stores the child view models, builds both commands and adds a cancel-step action bound
        /// to the form's cancel command; that action's visibility is set later by
        /// SetCancelTaskStepVisibility.
        /// </summary>
        public TaskStepViewModel(TaskStepFormData formData,
            TaskStepsListData listData,
            IEventAggregator eventAggregator,
            IWorkTaskContext workTaskContext,
            IMeasurementViewModel measurementViewModel,
            IDocumentManagementViewModel documentManagementViewModel,
            IPicturesViewModel picturesViewModel)
            : base(formData, listData, workTaskContext, eventAggregator)
        {
            ListData.RelatedFormData = FormData;
            MeasurementViewModel = measurementViewModel;
            DocumentManagementViewModel = documentManagementViewModel;
            PicturesViewModel = picturesViewModel;

            ToggleTaskStepCompletionCommand = Command.FromMethod<object>(OnTaskStepCompletedToggleCommand);
            ActionFilterSelectionChangedCommand = Command.FromMethod(OnActionFilterSelectionChangedCommand);

            _cancelTaskStepButton = new FormDataAction(Resources.CancelStep, Symbol.ClearSelection, FormData.CancelTaskStepCommand);
            Actions.Add(_cancelTaskStepButton);
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            _navigationEventArgs = e;
            // Paired with the unsubscription in OnNavigatedFrom, so repeated visits do not stack
            // handlers.
            FormData.LatLngActivated += FormData_LatLngActivated;

            LoadFilters();

            // Child detail sections start hidden on every arrival, whatever was shown on the
            // previous visit.
            FormData.DisplayMeasurementDetails = false;
            FormData.DisplayDocumentDetails = false;
            FormData.DisplayPictureDetails = false;

            // Example: with no ExecutionInstanceSeq the flag is false whatever the state; with a
            // sequence and a Completed state it is also false.
            CanCompleteTaskSteps = WorkTaskContext.ExecutionInstanceSeq.HasValue &&
                                   WorkTaskContext.WorkTask.ExecutionInstanceState.CurrentState !=
                                   JtExecutionInstanceStates.Completed;

            await ListData.LoadAsync(WorkTaskContext.WorkTask.ToKey());

            TaskStepSummary previousTaskStep = null;

            // The saved sequence is read only after the list has loaded. A sequence that matches
            // no loaded step leaves previousTaskStep null.
            if (state != null && state.TryGetValue(_previousTaskStepSeq, out object value) && value != null)
            {
                var previousTaskStepSeq = (long)value;
                previousTaskStep = ListData.Items.FirstOrDefault(x => x.TaskStep.TaskStepSeq == previousTaskStepSeq);
            }

            // Falls back to the first loaded step; with no items the selection becomes null.
            ListData.SelectedItem = previousTaskStep ?? ListData.Items?.FirstOrDefault();
        }

        /// <summary>
        /// Opens the map for the task step or the equipment object, depending on which source
        /// raised the event, but only when the form has coordinate text.
        /// </summary>
        private void FormData_LatLngActivated(object sender, LocationEventArgs e)
        {
            if (!string.IsNullOrEmpty(FormData.LatitudeLongitude))
            {
                if (e.SourceType == nameof(JtTaskStepRow))
                {
                    MapHelperExtentions.LauchMapWithQuery(FormData.TaskStep, description: null);
                }

                if (e.SourceType == nameof(EquipmentObjectRow))
                {
                    MapHelperExtentions.LauchMapWithQuery(FormData.EquipmentObject, description: null);
                }
            }
        }

        /// <summary>
        /// The children receive the arguments stored at arrival rather than e. When a step is
        /// selected, state must be non-null, because its sequence is written into it.
        /// </summary>
        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            FormData.LatLngActivated -= FormData_LatLngActivated;

            MeasurementViewModel.OnNavigatedFrom(_navigationEventArgs, state);
            DocumentManagementViewModel.OnNavigatedFrom(_navigationEventArgs, state);
            PicturesViewModel.OnNavigatedFrom(_navigationEventArgs, state);

            if (ListData.SelectedItem is { } item)
            {
                state[_previousTaskStepSeq] = item.TaskStep.TaskStepSeq;
            }
        }

        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            // A state change of the execution instance causes no reload.
            if (e.ChangeType == ExecutionInstanceChangeType.State)
                return;

            // The list is reloaded before the form, then the cancel action is reevaluated against
            // the updated execution instance.
            await ListData.LoadAsync(WorkTaskContext.WorkTask.ToKey());
            await FormData.ReloadAsync(WorkTaskContext.WorkTask);
            SetCancelTaskStepVisibility();
        }

        /// <summary>
        /// A null selection clears the form. Otherwise each child gets the summary as
        /// ActionParameter and its own empty state dictionary, so the children share no state.
        /// </summary>
        protected override async void ListData_OnItemSelected(TaskStepSummary item)
        {
            if (item == null)
            {
                FormData.LoadEmpty();
            }
            else
            {
                var taskStep = item.TaskStep;
                var actions = new ActionNavigationEventArgs { ActionParameter = item, SourcePageType = GetType() }; // The item parameter represents the TaskStepSummary

                MeasurementViewModel.OnActionNavigatedTo(actions, _navigationEventArgs, new Dictionary<string, object>());
                DocumentManagementViewModel.OnActionNavigatedTo(actions, _navigationEventArgs, new Dictionary<string, object>());
                PicturesViewModel.OnActionNavigatedTo(actions, _navigationEventArgs, new Dictionary<string, object>());

                // The form receives the selected step together with the sequences of all listed
                // steps, in list order.
                await FormData.LoadTaskStepAsync(taskStep.TaskStepSeq, WorkTaskContext.WorkTask.MobileWorkOrderSeq, ListData.Items?.Select(x => x.TaskStep.TaskStepSeq));

                SetCancelTaskStepVisibility();
            }
        }

        /// <summary>
        /// Hidden only when the execution instance's Objstate is Completed; with no execution
        /// instance the null comparison leaves the button visible.
        /// </summary>
        public void SetCancelTaskStepVisibility()
        {
            _cancelTaskStepButton.IsVisible = WorkTaskContext.WorkTask.JtExecutionInstance?.Objstate != JtExecutionInstanceStates.Completed;
        }

        /// <summary>
        /// e is the raw event argument from the view, and the ToggleSwitch that raised it carries
        /// the step summary as its DataContext.
        /// </summary>
        private async void OnTaskStepCompletedToggleCommand(object e)
        {
            if (e == null || _processing)
                return;

            var routedEventArgs = e as RoutedEventArgs;
            var sender = routedEventArgs.OriginalSource as ToggleSwitch;
            // Does nothing when the step's state already matches the switch. A null Objstate
            // counts as Notdone, so for a step with no state, switching off does nothing and
            // switching on requests completion.
            if (sender.DataContext is not TaskStepSummary summary ||
                (summary.TaskStep.Objstate ?? JtTaskStepStates.Notdone) == (sender.IsOn ? JtTaskStepStates.Done : JtTaskStepStates.Notdone))
                return;

            _processing = true;
            // If saving fails, the switch is flipped back so it matches the stored state again.
            if (!await ListData.ToggleStepCompletionAsync(summary))
            {
                sender.IsOn = !sender.IsOn;
            }
            _processing = false;
        }

        /// <summary>
        /// Builds the filter list from the filter manager, leaving out filter groups, and
        /// preselects the first enabled filter, or null if none is enabled.
        /// </summary>
        private void LoadFilters()
        {
            var filters = new ObservableCollection<IFilter>();
            foreach (var filter in ListData.FilterManager.Filters)
            {
                if (filter is IFilterGroup)
                {
                    continue;
                }
                filters.Add(filter);
            }

            Filters = filters;
            SelectedFilter = Filters.Where(x => x.IsEnabled).FirstOrDefault();
        }

        /// <summary>
        /// When the selection is cleared, the "all" filter is enabled if one exists; otherwise the
        /// chosen filter is enabled.
        /// </summary>
        private void OnActionFilterSelectionChangedCommand()
        {
            if (SelectedFilter == null)
            {
                var filter = ListData.FilterManager.Filters.FirstOrDefault(x => x.IsAllFilter);
                if (filter != null)
                {
                    filter.IsEnabled = true;
                }
            }
            else
            {
                SelectedFilter.IsEnabled = true;
            }
        }

        /// <summary>
        /// Action navigation ignores the action arguments and runs the ordinary page navigation
        /// logic.
        /// </summary>
        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedTo(e, state);
        }
    }
}
