/*
 * Turns a list of work tasks into status groups for a by-state view. LoadData stores the enabled
 * home options and the tasks, then GetStatusGroups builds the groups: one StatusGroup for each
 * distinct execution state, plus separate allocated and pool groups. Groups are filtered by those
 * options and ordered by StatusGroupComparer. The options array is shared state read by both
 * IsHomeOptionEnabled and the comparer, so it has to be set before any group is built. Selecting a
 * group runs StatusGroupSelectionChangedCommand, which navigates with the keys of that group's
 * tasks.
 */
using Weltador.Mobile.MWorkOrder.Core;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main
{
	using System.Data;
	using System.Text;
	using Converters;
	using Data;
	using Data.Enumerations;
	using Data.Interfaces;
	using Data.Models;
	using Localisation.Properties;
	using WelriVio.UI;
	using WelriVio.Utility;

	public class WorkOrderByStateViewModel : ViewModelBase, IWorkOrderByStateViewModel
    {

        private readonly IAppNavigationService _navigationService;
        private readonly IDataHandler _workOrderDataHandler;
        /// <summary>
        /// Bound to the selection of a group; its parameter is the selected StatusGroup, which is
        /// passed on to GoToStatusGroupWorkOrdersPage.
        /// </summary>
        public Command StatusGroupSelectionChangedCommand { get; private set; }
        
        public WorkOrderByStateViewModel(IAppNavigationService navigationService, IDataHandler dataHandler)
        {
            _navigationService = navigationService;
            _workOrderDataHandler = dataHandler;
            StatusGroupSelectionChangedCommand =
                Command.FromMethod<StatusGroup>(GoToStatusGroupWorkOrdersPage);
            TitleText = Resources.ByState;
        }


        #region Fields


        /// <summary>
        /// Home option codes from the last LoadData call; null or empty means every group is
        /// allowed. Read by IsHomeOptionEnabled and handed to StatusGroupComparer when sorting.
        /// </summary>
        private string[] _enabledHomeOptions;

        private string _titleText;
        public string TitleText
        {
            get { return _titleText; }
            set
            {
                SetProperty(ref _titleText, value);
            }
        }
        /// <summary>
        /// Holds the tasks passed to LoadData; the groups are built from this list and do not read
        /// it again afterwards.
        /// </summary>
        private ObservableCollection<TaskObject> _workTaskBases = new ObservableCollection<TaskObject>();
        public ObservableCollection<TaskObject> WorkTasks
        {
            get { return _workTaskBases; }
            set
            {
                SetProperty(ref _workTaskBases, value);
            }
        }

        /// <summary>
        /// Replaced as a whole on each rebuild rather than edited in place, so bindings see a new
        /// collection through SetProperty.
        /// </summary>
        private ObservableCollection<StatusGroup> _workOrderStatusGroups = new ObservableCollection<StatusGroup>();

        public ObservableCollection<StatusGroup> WorkOrderStatusGroups
        {
            get { return _workOrderStatusGroups; }
            set
            {
                SetProperty(ref _workOrderStatusGroups, value);
            }
        }

        private StatusGroup _selectedWorkOrderStatusGroup;
        public StatusGroup SelectedWorkOrderStatusGroup
        {
            get { return _selectedWorkOrderStatusGroup; }
            set { SetProperty(ref _selectedWorkOrderStatusGroup, value); }
        }

        /// <summary>
        /// Collapsed when there are no groups, which covers both a null collection and one emptied
        /// by filtering. It is computed, so callers must raise its change notification after
        /// replacing WorkOrderStatusGroups.
        /// </summary>
        public Visibility ControlVisibility => WorkOrderStatusGroups == null || WorkOrderStatusGroups.Any() == false
            ? Visibility.Collapsed
            : Visibility.Visible;


        #endregion


        #region Method
        /// <summary>
        /// The options are stored before the groups are built because the filtering and the sort
        /// both read them.
        /// </summary>
        public void LoadData(IEnumerable<TaskObject> workTasks, string[] enabledHomeOptions)
        {
            _enabledHomeOptions = enabledHomeOptions;
            WorkTasks = new ObservableCollection<TaskObject>(workTasks);
            WorkTasksUpdated(WorkTasks);
        }
        #endregion

        #region Work Orders
        /// <summary>
        /// Only a non-empty list rebuilds the groups; the visibility notification is raised in
        /// either case.
        /// </summary>
        private void WorkTasksUpdated(IEnumerable<TaskObject> workOrders)
        {
            if (workOrders != null && workOrders.Any())
            {
                GetStatusGroups(workOrders.ToList());

            }

            OnPropertyChanged(nameof(ControlVisibility));
        }

        #endregion
        #region Status Groups
        /// <summary>
        /// Each group keeps totalWo, the count of every task passed in, so a group's Count can be
        /// shown against the whole. For example, 3 accepted tasks out of 10 gives Count 3 and
        /// TotalCount 10.
        /// </summary>
        private void GetStatusGroups(IEnumerable<TaskObject> workTasks)
        {
            if (workTasks == null) return;

            int totalWo = workTasks.Count();

            ExecutionInstanceStateToColourValueConverter converter = new ExecutionInstanceStateToColourValueConverter();

            List<StatusGroup> statusGroups = new List<StatusGroup>();

            // Each distinct Objstate yields at most one group. The state is converted to
            // ExecutionInstanceState only for the option check and the label; the raw value is
            // still used for matching and colour.
            foreach (var state in workTasks.Select(x => x.WorkTask.JtExecutionInstance.Objstate).Distinct())
            {
                if (IsHomeOptionEnabled(state.Value.ToExecutionInstanceState(), isPool: false, isAllocated: false))
                {
                    // Assigned tasks are left out here because they get their own allocated group.
                    // Pool tasks with Objstate 0 are left out because they go to the pool group,
                    // but pool tasks in any other state stay in their state's group.
                    var statusGroupWorkTasks =
                        workTasks.Where( x => x.WorkTask.IsAssigned == false)
                            .Where(x => x.WorkTask.JtExecutionInstance?.Objstate == state)
                            .Where(x => x.WorkTask.IsPool == false || (x.WorkTask.IsPool && x.WorkTask.JtExecutionInstance.Objstate != 0))
                            .Select(x => x.WorkTask)
                            .ToArray();

                    // A state whose tasks were all filtered out produces no group.
                    if (statusGroupWorkTasks.Length > 0)
                    {
                        // The converter receives the raw Objstate value; if it returns something
                        // other than a SolidColorBrush, the group's Background is null.
                        SolidColorBrush colour = converter.Convert(state, null, null, null) as SolidColorBrush;
                        statusGroups.Add(
                            new StatusGroup(state.Value.ToExecutionInstanceState(), workTasks: statusGroupWorkTasks, totalWo, colour)
                        );
                    }
                }
            }

            // Get Status Group for Assigned
            if (IsHomeOptionEnabled(ExecutionInstanceState.Assigned, isPool: false, isAllocated: true))
            {
                var workTasksAssigned = workTasks
                    .Where(x => x.WorkTask.IsAssigned)
                    .Select(x => x.WorkTask).ToArray();

                if (workTasksAssigned.Any())
                {
                    var finalSg = new StatusGroup(
                                ExecutionInstanceState.Assigned,
                                workTasks: workTasksAssigned,
                                totalWo, // Total count will always be all WorkOrders
                                colour: new SolidColorBrush(Color.FromArgb(255, 122, 122, 148)),
                                Resources.Allocated
                                );
                    // The comparer reads this flag to order the allocated group ahead of the state
                    // groups when option order does not decide.
                    finalSg.IsAllocated = true;
                    // The insert position does not decide the final order, since the list is
                    // sorted afterwards and List.Sort is not stable for equal items.
                    statusGroups.Insert(0, finalSg);
                }

            }

            // Home option "STATE_NEW" controls this group, the same code that controls the
            // ordinary Assigned state group, so enabling it shows both.
            if (IsHomeOptionEnabled(ExecutionInstanceState.Assigned, isPool: true, isAllocated: false))
            {
                // Only pool tasks with Objstate 0 belong here; other pool tasks were already
                // placed in the loop above.
                var tasks = workTasks
                   .Where(x => x.WorkTask.IsPool && x.WorkTask.JtExecutionInstance?.Objstate == 0)
                   .Select(x => x.WorkTask).ToList();

                if (tasks.Any())
                {
                    var finalSg = new StatusGroup(
                                ExecutionInstanceState.Assigned,
                                workTasks: tasks,
                                totalWo, // Total count will always be all WorkOrders
                                colour: new SolidColorBrush(Color.FromArgb(255, 92, 125, 163)),
                                Resources.Pool
                                );
                    // The pool group carries the Assigned state, so this flag is what tells it
                    // apart from the state group in both StateToHomeOption and the comparer.
                    finalSg.IsPool = true;
                    statusGroups.Insert(0, finalSg);
                }
            }

            // Sorting uses the same options array that filtered the groups, so the order follows
            // the order of the enabled codes.
            statusGroups.Sort(new StatusGroupComparer(_enabledHomeOptions));
            WorkOrderStatusGroups = new ObservableCollection<StatusGroup>(statusGroups);

            // Raised here as well as in WorkTasksUpdated because replacing the collection does not
            // notify the computed ControlVisibility.
            OnPropertyChanged(nameof(ControlVisibility));
        }
        /// <summary>
        /// Converts each task in the group to its key with ToKey and hands the array of keys to the
        /// navigation service.
        /// </summary>
        private void GoToStatusGroupWorkOrdersPage(StatusGroup selectedStatusGroup)
        {
            _navigationService.NavigateToExecutionInstances(selectedStatusGroup.WorkOrders.Select(x => x.ToKey()).ToArray());
        }

        /// <summary>
        /// Bindable summary for one group: state, label, tasks, the total across all groups, and
        /// the tile colour.
        /// </summary>
        public class StatusGroup : ViewModelBase
        {
            private ExecutionInstanceState _state;
            public ExecutionInstanceState State
            {
                get => _state;
                private set => SetProperty(ref _state, value);
            }

            private string _stateLabel;
            public string StateLabel
            {
                get => _stateLabel;
                private set => SetProperty(ref _stateLabel, value);
            }

            /// <summary>
            /// The number of tasks across all groups at build time, not the size of this group.
            /// </summary>
            private int _totalCount;
            public int TotalCount
            {
                get => _totalCount;
                set => SetProperty(ref _totalCount, value);
            }

            /// <summary>
            /// Setting a different reference raises change notifications for both WorkOrders and
            /// Count, because Count is derived from it.
            /// </summary>
            private IEnumerable<WorkTask> _workOrders;
            public IEnumerable<WorkTask> WorkOrders
            {
                get => _workOrders;
                set
                {
                    if (_workOrders != value)
                    {
                        _workOrders = value;
                        OnPropertyChanged(nameof(WorkOrders));
                        OnPropertyChanged(nameof(Count));
                    }
                }
            }

            /// <summary>
            /// Returns 0 for a null or empty sequence; otherwise it enumerates the sequence, so it
            /// is recounted on every read.
            /// </summary>
            public int Count => WorkOrders == null || WorkOrders.Any() == false ? 0 : WorkOrders.Count();

            private SolidColorBrush _background;
            public SolidColorBrush Background
            {
                get => _background;
                set
                {
                    if (_background != value)
                    {
                        _background = value;
                        OnPropertyChanged(nameof(Background));
                    }
                }
            }

            /// <summary>
            /// Set after construction by GetStatusGroups, and read only by the ordering logic.
            /// </summary>
            public bool IsPool { get; set; }
            public bool IsAllocated { get; set; }
            public StatusGroup(ExecutionInstanceState state, IEnumerable<WorkTask> workTasks, int totalWo, SolidColorBrush colour = null, string stateLabel = null)
            {
                State = state;
                // An empty or null label falls back to the localised name of the state; the
                // allocated and pool groups pass their own labels.
                StateLabel = string.IsNullOrEmpty(stateLabel) ? state.ToLocalisedString() : stateLabel;
                WorkOrders = workTasks;
                TotalCount = totalWo;
                Background = colour;
            }
        }

        /// <summary>
        /// Orders groups first by where their home option code appears in the enabled list, then by
        /// a fixed order: allocated, pool, Assigned, Accepted, OnRoute, WorkStarted,
        /// WaitingAtLocation, and finally by enum name.
        /// </summary>
        private class StatusGroupComparer : IComparer<StatusGroup>
        {
            private List<string> _enabledHomeOptions;

            public StatusGroupComparer(string[] enabledHomeOptions)
            {
                // The array is copied into a list so that IndexOf can be used to rank the codes.
                _enabledHomeOptions = (enabledHomeOptions != null) ? enabledHomeOptions.ToList() : null;
            }

            public int Compare(StatusGroup xItem, StatusGroup yItem)
            {
                // Option order is used only when a list was given. For example, with
                // ["STATE_ACC","STATE_ALL"], the Accepted group (index 0) sorts before the
                // allocated group (index 1).
                if (_enabledHomeOptions != null && _enabledHomeOptions.Count > 0)
                {
                    string xOption = StateToHomeOption(xItem.State, xItem.IsPool, xItem.IsAllocated);
                    string yOption = StateToHomeOption(yItem.State, yItem.IsPool, yItem.IsAllocated);

                    // A code that is missing from the list, including null for an unmapped state,
                    // gets -1 and so sorts before every listed code.
                    int xIndex = _enabledHomeOptions.IndexOf(xOption);
                    int yIndex = _enabledHomeOptions.IndexOf(yOption);

                    // Equal indices, such as the pool group and the Assigned state group that
                    // share "STATE_NEW", fall through to the fixed order below.
                    if (xIndex != yIndex)
                    {
                        return xIndex.CompareTo(yIndex);
                    }
                }

                // The allocated flag is checked before the pool flag, so a group with both flags
                // set ranks as allocated.
                if (yItem.IsAllocated && xItem.IsAllocated)
                {
                    return 0;
                }
                else if (xItem.IsAllocated && !yItem.IsAllocated)
                {
                    return -1;
                }
                else if (yItem.IsAllocated && !xItem.IsAllocated)
                {
                    return 1;
                }
                else if (yItem.IsPool && xItem.IsPool)
                {
                    return 0;
                }
                else if (xItem.IsPool && !yItem.IsPool)
                {
                    return -1;
                }
                else if (yItem.IsPool && !xItem.IsPool)
                {
                    return 1;
                }

                // Past the flag checks, neither group is allocated or pool. Each block below
                // places one state ahead of all remaining ones, and two groups in the same state
                // compare equal.
                ExecutionInstanceState xState = xItem.State;
                ExecutionInstanceState yState = yItem.State;

                if (yState == ExecutionInstanceState.Assigned && xState == ExecutionInstanceState.Assigned)
                {
                    return 0;
                }
                else if (xState == ExecutionInstanceState.Assigned && yState != ExecutionInstanceState.Assigned)
                {
                    return -1;
                }
                else if (yState == ExecutionInstanceState.Assigned && xState != ExecutionInstanceState.Assigned)
                {
                    return 1;
                }

                if (yState == ExecutionInstanceState.Accepted && xState == ExecutionInstanceState.Accepted)
                {
                    return 0;
                }
                else if (xState == ExecutionInstanceState.Accepted && yState != ExecutionInstanceState.Accepted)
                {
                    return -1;
                }
                else if (yState == ExecutionInstanceState.Accepted && xState != ExecutionInstanceState.Accepted)
                {
                    return 1;
                }

                if (yState == ExecutionInstanceState.OnRoute && xState == ExecutionInstanceState.OnRoute)
                {
                    return 0;
                }
                else if (xState == ExecutionInstanceState.OnRoute && yState != ExecutionInstanceState.OnRoute)
                {
                    return -1;
                }
                else if (yState == ExecutionInstanceState.OnRoute && xState != ExecutionInstanceState.OnRoute)
                {
                    return 1;
                }

                if (yState == ExecutionInstanceState.WorkStarted && xState == ExecutionInstanceState.WorkStarted)
                {
                    return 0;
                }
                else if (xState == ExecutionInstanceState.WorkStarted && yState != ExecutionInstanceState.WorkStarted)
                {
                    return -1;
                }
                else if (yState == ExecutionInstanceState.WorkStarted && xState != ExecutionInstanceState.WorkStarted)
                {
                    return 1;
                }

                if (yState == ExecutionInstanceState.WaitingAtLocation && xState == ExecutionInstanceState.WaitingAtLocation)
                {
                    return 0;
                }
                else if (xState == ExecutionInstanceState.WaitingAtLocation && yState != ExecutionInstanceState.WaitingAtLocation)
                {
                    return -1;
                }
                else if (yState == ExecutionInstanceState.WaitingAtLocation && xState != ExecutionInstanceState.WaitingAtLocation)
                {
                    return 1;
                }

                // Compare their string values of their enums last
                return string.Compare(xState.ToString(), yState.ToString());
            }
        }

        /// <summary>
        /// With no options, or an empty array, every group is allowed. Otherwise the group's code
        /// must appear in the array; a state that maps to null is never allowed.
        /// </summary>
        private bool IsHomeOptionEnabled(ExecutionInstanceState state, bool isPool, bool isAllocated)
        {
            if (_enabledHomeOptions == null || _enabledHomeOptions.Length == 0) return true;

            string option = StateToHomeOption(state, isPool, isAllocated);

            return _enabledHomeOptions.Contains(option);
        }

        /// <summary>
        /// Maps a group to the home option code that controls it. The pool flag wins over the
        /// allocated flag, and both override the state.
        /// </summary>
        public static string StateToHomeOption(ExecutionInstanceState state, bool isPool, bool isAllocated)
        {
            if (isPool)
            {
                return "STATE_NEW";
            }
            else if (isAllocated)
            {
                return "STATE_ALL";
            }

            // Only these five states have codes. Assigned shares "STATE_NEW" with the pool group.
            switch (state)
            {
                case ExecutionInstanceState.Assigned: return "STATE_NEW";
                case ExecutionInstanceState.Accepted: return "STATE_ACC";
                case ExecutionInstanceState.OnRoute: return "STATE_OR";
                case ExecutionInstanceState.WorkStarted: return "STATE_S";
                case ExecutionInstanceState.WaitingAtLocation: return "STATE_WD";
            }

            // Any other state has no code, so it is filtered out whenever options are set, and it
            // ranks first by index in the comparer.
            return null;
        }

        #endregion
    }
}
