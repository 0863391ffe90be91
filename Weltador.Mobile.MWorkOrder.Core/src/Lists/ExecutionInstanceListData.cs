/*
 * Holds the work-order execution list: it loads execution summaries for the current user, filters,
 * searches and sorts them, and opens the detail page for the selected row. The constructor builds
 * the filter groups and sorting options, restoring the saved sort from a settings subgroup.
 * SpecifyNavParam can then fix the rows to given work task keys and queue filters to switch on.
 * LoadAsync and later data-change events reload the rows through OnUpdateAsync, which applies the
 * queued filters once after the rows are in place. Sort and filter changes only re-run the list's
 * refresh on the items already loaded.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Prism.Events;
    using Prism.Mvvm;
    using Weltador.Mobile.MWorkOrder.Data.Enumerations;
    using Weltador.Mobile.MWorkOrder.Data.NavParams;
    using Weltador.Mobile.MWorkOrder.Localisation.Properties;
    using Weltador.Mobile.MWorkOrder.Core.Interfaces;
    using Weltador.Mobile.MWorkOrder.Core.Summaries;
    using Weltador.Mobile.MWorkOrder.Core.Utility;
    using Weltador.Mobile.MWorkOrder.Data.Interfaces;
    using WelriVio.Framework.Data;
    using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
    using WelriVio.Framework.Parameters;
    using WelriVio.Framework.Profiles;
    using WelriVio.Framework.UI;
    using WelriVio.Framework.UI.Lists;
    using WelriVio.UI.Filters;
    using System.Collections.ObjectModel;
   
    using WelriVio.UI.Observables;
    using WelriVio.Utility;
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Data.Utility;

    #endregion

    /// <summary>
    /// List model whose rows are ExecutionInstanceSummary objects; the base ListData supplies
    /// Items, the filter manager, search and selection, and this class plugs in loading, filtering,
    /// search, sorting and navigation through the overrides below.
    /// </summary>
    public class ExecutionInstanceListData : ListData<ExecutionInstanceSummary>
    {
        /// <summary>
        /// When true, OnFilterItem hides every row whose execution is not in the Assigned state
        /// before the filter groups are checked.
        /// </summary>
        private bool _onlyNewExecutionInstances;
        private SelectableItem<SortingType> _sortType;
        private bool _sortDescending;
        private ObservableCollection<SelectableItem<SortingType>> _sortingOptions;
        private readonly IDataHandler _dataHandler;
        private readonly IUser _userInfo;
        private readonly ISettings _settings;
        /// <summary>
        /// Used only by the Priority sort.
        /// </summary>
        private readonly PriorityComparer _priorityComparer = new PriorityComparer();
        private readonly IAppParameters _appParams;
        private readonly IAppNavigationService _navigationService;

        private readonly ILogger _logger;
        /// <summary>
        /// Pending navigation filters; ApplyNavParams consumes them after a reload and then clears
        /// the field, so they are applied once.
        /// </summary>
        private ExecutionInstancesNavParam _navParam;
        /// <summary>
        /// Stays set after the nav param is consumed, so every reload asks the data handler for the
        /// same keys; null when no nav param or no keys were given.
        /// </summary>
        private WorkTaskKey[] _workTaskKeys;

        private FilterGroup<ExecutionInstanceSummary> _typeFilters;
        private FilterGroup<ExecutionInstanceSummary> _dateFilters;
        private FilterGroup<ExecutionInstanceSummary> _stateFilter;
        /// <summary>
        /// Unnamed group added first to the filter manager; it holds filters created on demand from
        /// navigation values rather than the fixed options below.
        /// </summary>
        private FilterGroup<ExecutionInstanceSummary> _navigationFilter;
        private GeneratedFilterGroup<ExecutionInstanceSummary> _priorityFilters;
        /// <summary>
        /// Set even when a null nav param is passed, so SpecifyNavParam can succeed only once per
        /// instance.
        /// </summary>
        private bool _hasSpecifiedNavParam;

        /// <summary>
        /// Every filter built by CreateWoFilter, in creation order (type, then date, then state
        /// groups); ApplyNavParams searches it by Tag to find the filter to enable.
        /// </summary>
        private List<Filter<ExecutionInstanceSummary>> _woFilters = new List<Filter<ExecutionInstanceSummary>>();

        public bool OnlyNewExecutionInstances
        {
            get
            {
                return this._onlyNewExecutionInstances;
            }
            set
            {
                if (this._onlyNewExecutionInstances != value)
                {
                    this._onlyNewExecutionInstances = value;
                    this.OnPropertyChanged(() => this.OnlyNewExecutionInstances);
                    // Re-runs OnFilterItem over the loaded rows; no reload is needed.
                    this.Items.RefreshFilter();
                }
            }
        }

        public SelectableItem<SortingType> SortType
        {
            get
            {
                return this._sortType;
            }
            set
            {
                // True only while no sort type has been set yet, which is the first assignment
                // made by PopulateSortingOptions.
                var changing = _sortType == null;
                if (this.SetProperty(ref this._sortType, value, nameof(this.SortType)))
                {
                    this.Items.RefreshSort();
                    if (SortType != null && !changing)
                    {
                        // Skipped on that first assignment, so the default taken from the app
                        // parameters or settings is not written back as a user choice; later
                        // changes are saved under "Sort".
                        _settings.Set("Sort", SortType.Value);
                    }
                }
            }
        }

        public bool SortDescending
        {
            get
            {
                return this._sortDescending;
            }
            set
            {
                if (this._sortDescending != value)
                {
                    this._sortDescending = value;
                    this.OnPropertyChanged(() => this.SortDescending);
                    this.Items.RefreshSort();
                    // Saved on every real change, including the one PopulateSortingOptions makes
                    // when the stored value is true.
                    this._settings.Set("SortDescending", this.SortDescending);
                }
            }
        }

        public ObservableCollection<SelectableItem<SortingType>> SortingOptions
        {
            get
            {
                return this._sortingOptions;
            }
            set
            {
                // Assigning the same collection raises no change notification.
                if (ReferenceEquals(this._sortingOptions, value))
                {
                    return;
                }

                this._sortingOptions = value;
                this.OnPropertyChanged(() => this.SortingOptions);
            }
        }

        public ExecutionInstanceListData(IDataHandler workOrderDataHandler, IUiController uiController, IUser userInfo, ILocalProfile localProfile , IAppParameters appParams, IAppNavigationService navigationService, IEventAggregator eventAggregator, ILogger logger)
            : base(uiController, eventAggregator)
        {

            this._dataHandler = workOrderDataHandler;
            this._userInfo = userInfo;
            // Sort and SortDescending are both read from and written to this subgroup.
            this._settings = localProfile.Settings.GetSubGroup("Views/WorkOrderList");
            this._appParams = appParams;
            this._navigationService = navigationService;
            this._logger = logger;
            // Both populate methods use _settings and _appParams, so the assignments above must
            // come first.
            this.PopulateFilterOptions();
            this.PopulateSortingOptions();
            // Search matches the items by the summary the list shows.
            this.ItemSummaryDef = this.SummaryDefController.GetSummaryDef(typeof(ExecutionInstanceSummary));
        }

        /// <summary>
        /// To affect the first load, call this before LoadAsync; a second call throws even if the
        /// first passed null.
        /// </summary>
        public void SpecifyNavParam(ExecutionInstancesNavParam navParam)
        {
            if (this._hasSpecifiedNavParam)
            {
                throw new InvalidOperationException("NavParam has already been specified");
            }

            this._hasSpecifiedNavParam = true;
            this._navParam = navParam;
            // Given work orders (a home state group) stay the list's rows on every reload, as the
            // detail page's list keeps them.
            this._workTaskKeys = navParam?.WorkTaskKeys;
        }

        /// <summary>
        /// Runs after each reload but does nothing once _navParam has been consumed or when it
        /// carries no filters.
        /// </summary>
        private void ApplyNavParams()
        {
            if (this._navParam == null || this._navParam.Filters == null)
            {
                return;
            }

            foreach (var filter in this._navParam.Filters)
            {
                switch (filter)
                {
                    // Navigation date filters have no counterpart in the fixed groups, so a new
                    // one is created and added to the navigation group each time.
                    case WorkOrderFilter.NavigationToday:
                    case WorkOrderFilter.NavigationTomorrow:
                    case WorkOrderFilter.NavigationWeek:
                    case WorkOrderFilter.NavigationOverdue:
                        var newFilter = FilterHelper.CreateFilter(filter);
                        this._navigationFilter.AddFilter(newFilter);
                        // The filter is enabled only after it has been added to its group.
                        newFilter.IsEnabled = true;
                        break;
                    default:
                        // WorkOrderFilter.All is registered once per group (type, date and state),
                        // so FirstOrDefault enables only the one in the type group. A value with no
                        // filter in the groups (a quick filter such as PriorityHigh or Assigned)
                        // gets one in the navigation group.
                        var modelFilter = this._woFilters.Where(i => (WorkOrderFilter)i.Tag == filter).FirstOrDefault();
                        if (modelFilter == null)
                        {
                            modelFilter = FilterHelper.CreateFilter(filter);
                            this._navigationFilter.AddFilter(modelFilter);
                        }
                        if (modelFilter != null)
                        {
                            modelFilter.IsEnabled = true;
                        }

                        break;
                }
            }

            // EnableFilter takes the loaded items, so this depends on OnUpdateAsync having filled
            // Items before ApplyNavParams runs.
            if (!string.IsNullOrEmpty(this._navParam.Priority))
            {
                this._priorityFilters.EnableFilter(this.Items, this._navParam.Priority);
            }

            this._navParam = null;
        }

        public async Task LoadAsync()
        {
            await this.UpdateAsync();
        }

        /// <summary>
        /// The fetch sits outside the try, so a failure there reaches the caller and leaves the
        /// current rows untouched.
        /// </summary>
        protected override async Task OnUpdateAsync()
        {
            var executionInstanceDataModels = await _dataHandler.GetTaskObjectsAsync(_userInfo.UserId, this._workTaskKeys);
            try
            {
                // DeferRefresh holds back filter and sort refreshes until the block ends, so
                // clearing and refilling the rows refreshes the view once.
                using (this.Items.DeferRefresh())
                {
                    this.Items.Clear();
                    if (executionInstanceDataModels == null)
                    {
                        // This return leaves the whole method, so ApplyNavParams is skipped and
                        // any pending nav filters wait for the next reload that returns data.
                        return;
                    }  
                    
                    foreach (var taskObject in executionInstanceDataModels)
                    {
                        this.Items.Add(new ExecutionInstanceSummary(taskObject, this._dataHandler));
                    }
                }
            }
            catch (Exception e)
            {
                // An exception while building rows is only logged; the rows added so far stay and
                // ApplyNavParams still runs.
                _logger.Log(e.Message, MessageType.Error);
            }
           
            this.ApplyNavParams();
        }

        private void PopulateFilterOptions()
        {
            // Group order in the filter manager is navigation, type, date, priority, then state.
            this._navigationFilter = base.FilterManager.AddFilterGroup(string.Empty, true);
            this._typeFilters = new FilterGroup<ExecutionInstanceSummary>(Resources.Type);
            this._typeFilters.AddFilter(this.CreateWoFilter(WorkOrderFilter.All));
            this._typeFilters.AddFilter(this.CreateWoFilter(WorkOrderFilter.ServiceOrder));
            this._typeFilters.AddFilter(this.CreateWoFilter(WorkOrderFilter.BudgetedTime));
            base.FilterManager.AddFilter(this._typeFilters);
            this._dateFilters = new FilterGroup<ExecutionInstanceSummary>(Resources.ScheduledStartDate);
            this._dateFilters.AddFilter(this.CreateWoFilter(WorkOrderFilter.All));
            this._dateFilters.AddFilter(this.CreateWoFilter(WorkOrderFilter.Today));
            this._dateFilters.AddFilter(this.CreateWoFilter(WorkOrderFilter.Tomorrow));
            this._dateFilters.AddFilter(this.CreateWoFilter(WorkOrderFilter.Week));
            this._dateFilters.AddFilter(this.CreateWoFilter(WorkOrderFilter.Overdue));
            base.FilterManager.AddFilter(this._dateFilters);
            // Options are keyed by PriorityId and labelled by Description, falling back to the id
            // and then to NoPriority; for example a priority "1" with no description shows as "1",
            // and a row without a priority shows the NoPriority label.
            this._priorityFilters = new GeneratedFilterGroup<ExecutionInstanceSummary>(Resources.Priority, x => x.Priority?.PriorityId, x => x.Priority?.Description ?? x.Priority?.PriorityId ?? Resources.NoPriority, Resources.All);
            base.FilterManager.AddFilter(this._priorityFilters);
            this._stateFilter = new FilterGroup<ExecutionInstanceSummary>(Resources.State);
            this._stateFilter.AddFilter(this.CreateWoFilter(WorkOrderFilter.All));
            this._stateFilter.AddFilter(this.CreateWoFilter(WorkOrderFilter.WorkStarted));
            this._stateFilter.AddFilter(this.CreateWoFilter(WorkOrderFilter.ReadyToStart));
            this._stateFilter.AddFilter(this.CreateWoFilter(WorkOrderFilter.NotReadyToStart));
            this._stateFilter.AddFilter(this.CreateWoFilter(WorkOrderFilter.Deviated));
            this._stateFilter.AddFilter(this.CreateWoFilter(WorkOrderFilter.Completed));
            this._stateFilter.AddFilter(this.CreateWoFilter(WorkOrderFilter.Unplanned));
            this._stateFilter.AddFilter(this.CreateWoFilter(WorkOrderFilter.WorkTrainingActivity));
            this._stateFilter.AddFilter(this.CreateWoFilter(WorkOrderFilter.AdministrationActivity));
            base.FilterManager.AddFilter(this._stateFilter);
        }

        /// <summary>
        /// The new-only check runs first, so a row it rejects never reaches the filter groups in
        /// the base class.
        /// </summary>
        protected override bool OnFilterItem(ExecutionInstanceSummary item)
        {
            if (this.OnlyNewExecutionInstances)
            {
                if (!FilterNewExecutionInstances(item))
                {
                    return false;
                }
            }

            return base.OnFilterItem(item);
        }

        /// <summary>
        /// A row matches if the base summary search matches or its object code contains the search
        /// term, ignoring case in the current culture; for example "pump" matches "PUMP-12".
        /// </summary>
        protected override bool OnMatchSearchTerm(ExecutionInstanceSummary item)
        {
            try
            {
                if (base.OnMatchSearchTerm(item))
                {
                    return true;
                }

                return item.ActiveWorkOrder?.MchCode != null && item.ActiveWorkOrder.MchCode.IndexOf(this.SearchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
            catch
            {
                // Any exception while matching keeps the row visible instead of hiding it.
                return true;
            }
        }

        /// <summary>
        /// Only executions in the Assigned state count as new; a missing row is treated as not
        /// new.
        /// </summary>
        private static bool FilterNewExecutionInstances(ExecutionInstanceSummary item)
        {
            if (item.ExecutionInstanceRow?.Objstate != JtExecutionInstanceStates.Assigned)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Records each filter in _woFilters so ApplyNavParams can find it later by its Tag.
        /// </summary>
        private Filter<ExecutionInstanceSummary> CreateWoFilter(WorkOrderFilter filterType)
        {
            var filter = FilterHelper.CreateFilter(filterType);
            this._woFilters.Add(filter);
            return filter;
        }

        private void PopulateSortingOptions()
        {
            var sortingOptions = new ObservableCollection<SelectableItem<SortingType>>
            {              
                new SelectableItem<SortingType>(Resources.ScheduledStartDate, SortingType.DueDate),
                new SelectableItem<SortingType>(Resources.Object, SortingType.Object),
                new SelectableItem<SortingType>(Resources.Priority, SortingType.Priority),
                new SelectableItem<SortingType>(Resources.WorkOrderNo, SortingType.WoNumber),
                new SelectableItem<SortingType>(Resources.WorkType, SortingType.WorkType)
            };

            this.SortingOptions = sortingOptions;

            // The app parameter gives the default; a non-empty saved "Sort" value overrides it,
            // with DueDate as the fallback if the saved text cannot be read as a SortingType.
            var defaultSortingType = this._appParams.GetMobileWorkOrderSortOrder();

            if (!string.IsNullOrEmpty(_settings.Get("Sort")))
                defaultSortingType = this._settings.GetEnum<SortingType>("Sort", SortingType.DueDate);

            // If no option has the chosen value, the first option (scheduled start date) is used.
            this.SortType = sortingOptions.FirstOrDefault(x => x.Value == defaultSortingType) ?? sortingOptions.First();
            this.SortDescending = this._settings.GetBoolean("SortDescending", false);
        }

        /// <summary>
        /// A null SortType sorts by due date; descending order negates the whole result, tie-breaks
        /// and empty-value placement included.
        /// </summary>
        protected override int OnSortItem(ExecutionInstanceSummary x, ExecutionInstanceSummary y)
        {
            var result = 0;
            var sortType = this.SortType?.Value ?? SortingType.DueDate;

            switch (sortType)
            {
                case SortingType.DueDate:
                    // Comparer<DateTime?>.Default treats a null start as earlier than any date, so
                    // rows without an allocated start come first in ascending order.
                    result = Comparer<DateTime?>.Default.Compare(x.ExecutionInstanceRow?.AllocatedStart, y.ExecutionInstanceRow?.AllocatedStart);
                    break;
                case SortingType.WoNumber:
                    // Work order numbers are compared as doubles, with ties broken by allocated
                    // start.
                    result = Compare(x, (double)x.ActiveWorkOrder.WoNo, y, (double)y.ActiveWorkOrder.WoNo);
                    break;
                case SortingType.Object:
                    var xValue = x.ActiveWorkOrder?.MchCode;
                    var yValue = y.ActiveWorkOrder?.MchCode;
                    result = Compare(x, xValue, y, yValue);
                    break;
                case SortingType.Priority:                 
                    result = this._priorityComparer.Compare(x.Priority, y.Priority);
                    break;
                case SortingType.WorkType:
                    result = Compare(x, x.ActiveWorkOrder.WorkTypeId, y, y.ActiveWorkOrder.WorkTypeId);
                    break;
            }

            if (this.SortDescending)
            {
                result = -result;
            }

            return result;
        }

        /// <summary>
        /// Null becomes empty, and an empty value sorts after any non-empty one: comparing "" with
        /// "A" returns 1, so "A" comes first in ascending order. Two non-empty values use
        /// current-culture order, and equal values fall back to allocated start.
        /// </summary>
        private static int Compare(ExecutionInstanceSummary x, string xValue, ExecutionInstanceSummary y, string yValue)
        {
            if (xValue == null)
            {
                xValue = string.Empty;
            }

            if (yValue == null)
            {
                yValue = string.Empty;
            }

            if (string.IsNullOrEmpty(xValue) && !string.IsNullOrEmpty(yValue))
            {
                return 1;
            }

            if (string.IsNullOrEmpty(yValue) && !string.IsNullOrEmpty(xValue))
            {
                return -1;
            }

            var result = string.Compare(xValue, yValue, StringComparison.CurrentCulture);
            if (result != 0)
            {
                return result;
            }

            return Comparer<DateTime?>.Default.Compare(x.ExecutionInstanceRow.AllocatedStart, y.ExecutionInstanceRow.AllocatedStart);
        }

        /// <summary>
        /// Numeric comparison with the same allocated-start tie-break; for example two rows with
        /// work order 42 are ordered by start date.
        /// </summary>
        private static int Compare(ExecutionInstanceSummary x, double xValue, ExecutionInstanceSummary y, double yValue)
        {
            var result = xValue.CompareTo(yValue);
            if (result != 0)
            {
                return result;
            }

            return Comparer<DateTime?>.Default.Compare(x.ExecutionInstanceRow.AllocatedStart, y.ExecutionInstanceRow.AllocatedStart);
        }

        /// <summary>
        /// Being async void, a failure in the reload is not returned to whoever raised the event. A
        /// reload happens only when mobile work order or active work order rows changed.
        /// </summary>
        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            if (args.ChangeSet.HasChanges<MobileWorkOrderRow>() || args.ChangeSet.HasChanges<ActiveWorkOrderRow>())
            {               
                await this.UpdateAsync();
            }
        }

       protected override void OnSelectedItemChanged()
        {                   
            base.OnSelectedItemChanged();
            if (this.SelectedItem != null)
            {
                // The detail page is addressed by the selected row's work order number and its
                // mobile work order, task and execution instance sequence numbers.
                var navPraram = ExecutionInstancesNavParam.FromWorkTaskKey(new WorkTaskKey(
                    this.SelectedItem.ActiveWorkOrder.WoNo,
                    this.SelectedItem.MobileWorkOrder.MobileWorkOrderSeq,
                    this.SelectedItem.JtTask.TaskSeq,
                    this.SelectedItem.ExecutionInstanceRow.ExecutionInstanceSeq));

                this._navigationService.NavigateToExecutionInstanceDetail(navPraram);
            } 
        }
    }
}
