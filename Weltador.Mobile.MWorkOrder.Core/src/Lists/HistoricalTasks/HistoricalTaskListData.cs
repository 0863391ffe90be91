/*
 * Loads historical execution-instance rows into a list of task summaries that can be searched and
 * filtered. LoadData takes navigation parameters whose Intent picks which data-handler query to
 * run: by execution instance, task, work order or object. It drops the instance the user navigated
 * from, orders the rows by TaskSeq and rebuilds Items in one deferred refresh. A CollectionChanged
 * handler keeps NoHistoricalTaskFound in step with the item count, so the empty-state flag follows
 * every change to Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.Utility;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.HistoricalTasks
{
    public class HistoricalTaskListData : ListData<HistoricalTaskSummary>
    {
        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IUser _userInfo;
        private readonly ISettings _settings;
        private readonly IAppNavigationService _navigationService;

        /// <summary>
        /// Backs the empty-state flag; it is written only by the CollectionChanged handler, from
        /// the item count.
        /// </summary>
        private bool _noHistoricalTaskFound;
        private HistoricalTaskSummary _selectedHistoricalTask;
        private string _userFilter;

        public HistoricalTaskFormData RelatedFormData { get; set; }

        /// <summary>
        /// Raises PropertyChanged only when the value actually flips, so repeated empty or
        /// non-empty updates don't notify bindings again.
        /// </summary>
        public bool NoHistoricalTaskFound
        {
            get => _noHistoricalTaskFound;
            set
            {
                if (_noHistoricalTaskFound != value)
                {
                    _noHistoricalTaskFound = value;
                    OnPropertyChanged(() => NoHistoricalTaskFound);
                }
            }
        }

        public HistoricalTaskSummary SelectedHistoricalTask
        {
            get => _selectedHistoricalTask;
            set => SetProperty(ref _selectedHistoricalTask, value);
        }

        /// <summary>
        /// Setting the filter text re-applies the collection filter right away; the null check lets
        /// the setter run before Items exists.
        /// </summary>
        public string UserFilter
        {
            get => _userFilter;
            set
            {
                SetProperty(ref _userFilter, value);
                Items?.RefreshFilter();
            }
        }

        public HistoricalTaskListData(
            IDataHandler dataHandler,
            IUiController uiController,
            IUser userInfo,
            ILocalProfile localProfile,
            IEventAggregator eventAggregator,
            IAppNavigationService navigationService
        )
            : base(uiController, eventAggregator)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            _userInfo = userInfo;
            _navigationService = navigationService;
            _settings = localProfile.Settings.GetSubGroup("Views/WorkOrderList");
            // Hooked in the constructor so the empty-state flag is right from the first load
            // onward.
            Items.CollectionChanged += HistoricalWo_CollectionChanged;
            // Search matches the items by the summary the list shows.
            ItemSummaryDef = SummaryDefController.GetSummaryDef(typeof(HistoricalTaskSummary));
        }

        private void HistoricalWo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender is the Items collection itself, so the cast holds for the one
            // subscription made here; a count of 0 after Clear sets the flag to true.
            NoHistoricalTaskFound = ((ViewableCollection<HistoricalTaskSummary>)sender).Count == 0;
        }

        public async Task LoadData(HistoricalExecutionInstancesNavParam parameters)
        {
            await GetHistoricalTaskData(parameters);
        }

        /// <summary>
        /// Chooses the query by Intent and then hands the rows to the synchronous overload; null
        /// parameters leave the list as it was.
        /// </summary>
        private async Task GetHistoricalTaskData(HistoricalExecutionInstancesNavParam parameters)
        {
            if (parameters != null)
            {
                IEnumerable<MobileObjectEiRow> data = null;

                switch (parameters?.Intent)
                {
                    case HistoricalExecutionInstancesNavParam.Intentions.ExecutionInstance:
                         data = await _dataHandler.GetMobileObjectEiRows(
                            parameters.EiKey.ExecutionInstanceSeq,
                            parameters.EiKey.TaskSeq
                        );
                        break;

                    case HistoricalExecutionInstancesNavParam.Intentions.Task:
                        data = await _dataHandler.GetMobileObjectEiRowsForTask(parameters.TaskSeq);
                        break;

                    case HistoricalExecutionInstancesNavParam.Intentions.WorkOrder:
                         data = await _dataHandler.GetMobileObjectEiRowsForWorkOrder(parameters.WoNo);
                        break;

                    // The object is looked up by Contract and MchCode first, and only its
                    // ObjectRowKey is passed on; if no object is found, the key passed is null.
                    case HistoricalExecutionInstancesNavParam.Intentions.Object:
                        var objectRowKey = (await _dataHandler.GetObjectAsync(parameters.Contract, parameters.MchCode))?.ObjectRowKey;
                        data = await _dataHandler.GetMobileObjectEiRows(objectRowKey);
                        break;

                    default:
                        break;
                }

                // The instance the user came from is removed only when both its execution-instance
                // and task sequence are given. For example, coming from instance 5, task 12
                // removes row (5, 12) but keeps (5, 13) and (6, 12).
                if (parameters.NavigatedFromExecutionInstanceSeq.HasValue)
                {
                    if (parameters.NavigatedFromTaskSeq.HasValue)
                    {
                        data = data.Where(x => !(x.ExecutionInstanceSeq == parameters.NavigatedFromExecutionInstanceSeq.Value && x.TaskSeq == parameters.NavigatedFromTaskSeq.GetValueOrDefault()));
                    }
                }

                GetHistoricalTaskData(data, parameters.Intent);
            }
        }

        /// <summary>
        /// Rebuilds Items from scratch inside DeferRefresh, so sorting and filtering run once for
        /// the whole batch and not once per added row. Null data leaves the list empty. Each
        /// summary is given the intent too, so it can show the rows differently per query type.
        /// </summary>
        private void GetHistoricalTaskData(IEnumerable<MobileObjectEiRow> data, HistoricalExecutionInstancesNavParam.Intentions intention)
        {
            using (Items.DeferRefresh())
            {
                Items.Clear();

                if (data != null)
                {
                    foreach (var eiRow in data.OrderBy(i => i.TaskSeq))
                    {
                        Items.Add(new HistoricalTaskSummary(eiRow, intention));
                    }
                }
            }
        }

        protected override void OnSelectedItemChanged()
        {
            base.OnSelectedItemChanged();
        }
    }
}
