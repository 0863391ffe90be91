/*
 * Loads the pool tasks from the data handler, wraps each one in a PoolTaskSummary and offers them
 * as a list that can be sorted and filtered, where choosing an item opens that task's detail page.
 * The constructor registers the filter groups and then the sorting options, restoring the sort
 * choice and direction from settings under the keys "Sort" and "SortDescending". OnUpdateAsync
 * rebuilds Items in one deferred refresh and reselects the task that was selected before, matched
 * by TaskSeq. The _isReselecting flag keeps that reselection from navigating. Any data change that
 * touches JtTaskRow reloads the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Filters;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.Parameters;
using WelriVio.Framework.UI;
using WelriVio.Utility;
using Prism.Events;
using WelriVio.Database;
using WelriVio.Services;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.PoolTasks
{
    public class PoolTasksListData : ListData<PoolTaskSummary>
    {
        private readonly IDataHandler _data;
        private readonly IAppNavigationService _navigationService;
        private readonly ISettings _settings;
        private readonly IAppParameters _appParams;
        private readonly IPriorities _priorities;

        private readonly PriorityComparer _priorityComparer = new PriorityComparer();

        /// <summary>
        /// True only while OnUpdateAsync assigns SelectedItem after a reload; OnSelectedItemChanged
        /// reads it to skip navigation.
        /// </summary>
        private bool _isReselecting;

        public PoolTasksListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator, IAppNavigationService navigationService, ISettings settings, IAppParameters appParams, IPriorities priorities)
            : base(uiController, eventAggregator)
        {
            _data = data;
            _navigationService = navigationService;
            _settings = settings;
            _appParams = appParams;
            _priorities = priorities;

            // PopulateSortingOptions assigns SortType while _sortType is still null, so that first
            // choice is applied to Items but is not written back to settings.
            PopulateFilterOptions();
            PopulateSortingOptions();
            // Search matches the items by this summary (the list's own layout).
            OnPoolTaskSummarySizeShowChanged();
        }

        private FilterGroup<PoolTaskSummary> _typeFilters;
        private FilterGroup<PoolTaskSummary> _priorityFilters;
        private FilterGroup<PoolTaskSummary> _dateFilters;
        private GeneratedFilterGroup<PoolTaskSummary> _assignmentTypeFilter;

        private SelectableItem<SortingType> _sortType;

        public SelectableItem<SortingType> SortType
        {
            get
            {
                return _sortType;
            }
            set
            {
                // Example: if "Priority" is stored, the constructor assigns the Priority option
                // with initialLoad true and nothing is saved; a later pick of WoNumber is saved.
                bool initialLoad = (_sortType == null);
                if (SetProperty(ref _sortType, value))
                {
                    // order the items without refetching
                    Items.RefreshSort();

                    // A null SortType is not stored; OnSortItem then sorts as if DueDate had been
                    // chosen.
                    if (SortType != null && !initialLoad)
                    {
                        _settings.Set("Sort", SortType.Value);
                    }
                }
            }
        }

        private bool _sortDescending;

        public bool SortDescending
        {
            get { return _sortDescending; }
            set
            {
                // Unlike SortType, every change is saved, including the one made at construction
                // when the stored value is true, because the field starts as false.
                if (_sortDescending != value)
                {
                    _sortDescending = value;
                    OnPropertyChanged(() => SortDescending);
                    Items.RefreshSort();
                    _settings.Set("SortDescending", SortDescending);
                }
            }
        }

        private ObservableCollection<SelectableItem<SortingType>> _sortingOptions;

        public ObservableCollection<SelectableItem<SortingType>> SortingOptions
        {
            get { return _sortingOptions; }
            set
            {
                if (_sortingOptions != value)
                {
                    _sortingOptions = value;
                    OnPropertyChanged(() => SortingOptions);
                }
            }
        }

        public async Task LoadAsync()
        {
            await UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // The selection is remembered by TaskSeq because the reload builds new summary
            // objects, so the old reference would match none of them.
            long? previousTaskSeq = null;

            if (SelectedItem != null)
            {
                previousTaskSeq = SelectedItem.JtTask.TaskSeq;
            }

            PoolTaskSummary reselect = null;

            IEnumerable<PoolTask> data = await _data.GetPoolTasks();

            IEnumerable<PoolTaskSummary> workOrders = new List<PoolTaskSummary>();

            // If GetPoolTasks returns null, the list is still cleared and the selection ends up
            // null.
            if (data != null)
            {
                // Select is lazy, so the summaries are built while the foreach below runs inside
                // the deferred refresh.
                workOrders = data.Select(i => new PoolTaskSummary(i.JtTask, i.MobileWorkOrder, i.Priority));
            }

            // Clearing and adding happen inside one DeferRefresh scope, so the list refreshes once
            // when the scope ends rather than once for each item.
            using (Items.DeferRefresh())
            {
                Items.Clear();

                foreach (var wt in workOrders)
                {
                    // Items without a priority are still added; only those that have one get a
                    // category mapped from their PriorityId.
                    if (wt.Priority != null)
                    {
                        wt.Priority.PriorityCategory = _priorities.MapCategory(wt.Priority.PriorityId);
                    }

                    Items.Add(wt);

                    // If several items share the TaskSeq, the last one wins; if the task is no
                    // longer in the pool, reselect stays null and the selection is cleared.
                    if (wt.JtTask.TaskSeq == previousTaskSeq)
                    {
                        reselect = wt;
                    }
                }
            }

            // Set after the refill so OnSelectedItemChanged runs once for the reselected task,
            // without navigating.
            _isReselecting = true;
            // The finally block resets the flag even if the setter or its handlers throw, so later
            // user selections still navigate.
            try
            {
                SelectedItem = reselect;
            }
            finally
            {
                _isReselecting = false;
            }
        }

        private void PopulateSortingOptions()
        {
            SortingOptions = new ObservableCollection<SelectableItem<SortingType>>()
            {
                new SelectableItem<SortingType>(Resources.ScheduledStartDate, SortingType.DueDate),
                new SelectableItem<SortingType>(Resources.Object, SortingType.Object),
                new SelectableItem<SortingType>(Resources.Priority, SortingType.Priority),
                new SelectableItem<SortingType>(Resources.WorkOrderNo, SortingType.WoNumber),
                new SelectableItem<SortingType>(Resources.WorkType, SortingType.WorkType),
            };

            // The sort comes from the app parameter, a non-empty stored "Sort" value overrides it,
            // and when neither matches an option the first option (scheduled start date) is used.
            SortingType defaultSortingType = _appParams.GetMobileWorkOrderSortOrder();

            if (!string.IsNullOrEmpty(_settings.Get("Sort")))
            {
                defaultSortingType = _settings.GetEnum("Sort", defaultSortingType);
            }

            var selectedSort = SortingOptions.FirstOrDefault(x => x.Value == defaultSortingType);
            if (selectedSort == null)
            {
                selectedSort = SortingOptions.First();
            }

            SortType = selectedSort;

            // Direction defaults to ascending when nothing is stored.
            SortDescending = _settings.GetBoolean("SortDescending", false);

        }

        /// <summary>
        /// A negative result places x before y. The sort key is chosen by SortType, and the result
        /// is negated for descending order.
        /// </summary>
        protected override int OnSortItem(PoolTaskSummary x, PoolTaskSummary y)
        {
            int results = 0;

            // primary sort by the user
            switch (SortType == null ? SortingType.DueDate : SortType.Value)
            {
                case SortingType.WoNumber:
                    // Work order numbers are compared as ordinal strings, so 100 sorts before 20.
                    // Equal numbers fall back to ActualStart.
                    results = Compare(x, x.MobileWorkOrder.MobileWorkOrderSeq.ToString(), y, y.MobileWorkOrder.MobileWorkOrderSeq.ToString());
                    break;

                case SortingType.WorkType:
                    results = Compare(x, x.JtTask.WorkTypeId, y, y.JtTask.WorkTypeId);
                    break;

                case SortingType.Priority:
                    // Priority order comes entirely from PriorityComparer, with no tie-breaker on
                    // start time.
                    results = _priorityComparer.Compare(x.Priority, y.Priority);
                    break;
            }

            if (SortDescending)
            {
                // Negating also reverses the rule in Compare, so in descending order items with
                // empty values come first.
                results = -results;
            }

            return results;
        }

        /// <summary>
        /// Null values count as empty, and an empty value sorts after any non-empty one. Two
        /// non-empty values are compared ordinally. A tie, including two empty values, falls back
        /// to ActualStart, where a task with no start sorts before any dated one.
        /// </summary>
        private static int Compare(PoolTaskSummary x, string xValue, PoolTaskSummary y, string yValue)
        {
            xValue = xValue ?? string.Empty;
            yValue = yValue ?? string.Empty;

            // Do not show empty items on top
            if (String.IsNullOrEmpty(xValue) && !String.IsNullOrEmpty(yValue))
            {
                return 1;
            }

            if (String.IsNullOrEmpty(yValue) && !String.IsNullOrEmpty(xValue))
            {
                return -1;
            }

            int results = String.Compare(xValue, yValue, StringComparison.Ordinal);
            if (results != 0)
            {
                return results;
            }

            return Comparer<DateTime?>.Default.Compare(x.JtTask.ActualStart, y.JtTask.ActualStart);
        }

        private static int Compare(ExecutionInstanceSummary x, double xValue, ExecutionInstanceSummary y, double yValue)
        {
            var results = xValue.CompareTo(yValue);
            if (results != 0)
            {
                return results;
            }

            return Comparer<DateTime?>.Default.Compare(x.ExecutionInstanceRow.AllocatedStart, y.ExecutionInstanceRow.AllocatedStart);
        }

        /// <summary>
        /// Each group is built in full and then registered with FilterManager, and the groups are
        /// added in the order shown. Every fixed group starts with the All filter.
        /// </summary>
        private void PopulateFilterOptions()
        {
            // 1. Type Filters
            _typeFilters = new FilterGroup<PoolTaskSummary>(Resources.Type);
            _typeFilters.AddFilter(CreateFilter(PoolTaskFilter.All));
            _typeFilters.AddFilter(CreateFilter(PoolTaskFilter.Material));
            _typeFilters.AddFilter(CreateFilter(PoolTaskFilter.Tool));

            FilterManager.AddFilter(_typeFilters);

            // 2. Date Filters
            _dateFilters = new FilterGroup<PoolTaskSummary>(Resources.ScheduledStartDate);
            _dateFilters.AddFilter(CreateFilter(PoolTaskFilter.All));
            _dateFilters.AddFilter(CreateFilter(PoolTaskFilter.Today));
            _dateFilters.AddFilter(CreateFilter(PoolTaskFilter.ScheduledStartInTheNextWeek));
            _dateFilters.AddFilter(CreateFilter(PoolTaskFilter.ScheduledStartInTheNextTwoWeeks));
            _dateFilters.AddFilter(CreateFilter(PoolTaskFilter.ScheduledStartInTheNextMonth));
            FilterManager.AddFilter(_dateFilters);

            // 3. Priority Filters
            _priorityFilters = new FilterGroup<PoolTaskSummary>(Resources.Priority);
            _priorityFilters.AddFilter(CreateFilter(PoolTaskFilter.All));
            _priorityFilters.AddFilter(CreateFilter(PoolTaskFilter.VeryHigh));
            _priorityFilters.AddFilter(CreateFilter(PoolTaskFilter.PriorityHigh));
            _priorityFilters.AddFilter(CreateFilter(PoolTaskFilter.PriorityMedium));
            _priorityFilters.AddFilter(CreateFilter(PoolTaskFilter.PriorityLow));
            FilterManager.AddFilter(_priorityFilters);

            // 4. State Filters
            _assignmentTypeFilter = new GeneratedFilterGroup<PoolTaskSummary>(Resources.State, x => x.MobileWorkOrder.AssignmentType, x => x.MobileWorkOrder.AssignmentType.ToLocalisedString(PoolTask.MappingSource), Resources.All);
            FilterManager.AddFilter(_assignmentTypeFilter);
        }

        /// <summary>
        /// Each call returns a new filter from FilterHelper, so each group holds its own All filter
        /// rather than a shared one.
        /// </summary>
        private static Filter<PoolTaskSummary> CreateFilter(PoolTaskFilter filterType)
        {
            return FilterHelper.CreateFilter(filterType);
        }

        protected override void OnSelectedItemChanged()
        {
            base.OnSelectedItemChanged();

            // Clearing or restoring the selection, as a reload can, never triggers navigation.
            if (SelectedItem != null && !_isReselecting)
            {
                // The detail page is addressed by the work order sequence, work order number and
                // task sequence of the chosen summary.
                TaskNavParam param = TaskNavParam.FromTask(SelectedItem.MobileWorkOrder.MobileWorkOrderSeq, SelectedItem.JtTask.WoNo, SelectedItem.JtTask.TaskSeq);
                _navigationService.NavigateToPoolTaskDetail(param);
            }
        }

        /// <summary>
        /// Every change is passed to the base class, but the list reloads only when the change set
        /// holds JtTaskRow changes.
        /// </summary>
        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            if (args.ChangeSet.HasChanges<JtTaskRow>())
            {
                await UpdateAsync();
            }
        }

        protected override bool OnFilterItem(PoolTaskSummary item)
        {
            return base.OnFilterItem(item);
        }

        private void OnPoolTaskSummarySizeShowChanged()
        {
            // The summary definition is always looked up for the small PoolTaskSummary layout.
            ItemSummaryDef = SummaryDefController.GetSummaryDef(typeof(PoolTaskSummary), PoolTaskSummary.SmallLayoutName);
        }

        /// <summary>
        /// Filters are reapplied inside a deferred refresh, so the list updates once.
        /// </summary>
        protected virtual void OnRefreshFilter()
        {
            using (Items.DeferRefresh())
            {
                Items.RefreshFilter();
            }
        }
    }
}
