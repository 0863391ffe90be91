/*
 * Shows the execution instances of the work tasks chosen by a navigation parameter as a selectable
 * list, and keeps the shared work-task context pointed at the selected one. Navigating to the page
 * stores the parameter, subscribes to data-sync changes and loads the list through UpdateList.
 * UpdateList runs again after sync reports and after execution-instance changes other than detail
 * refreshes. It restores the previous selection or picks the first item, updates the header and
 * the count flag, and leaves the page when nothing can be selected. The _updatingList flag spans
 * each reload, so selection changes caused by the reload are not pushed to history or to the
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Events.Events;
using EnableEditingGroupEvent = WelriVio.Framework.UI.Observables.EnableEditingGroupEvent;
using DisableEditingGroupEvent = WelriVio.Framework.UI.Observables.DisableEditingGroupEvent;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Profiles;
using WelriVio.UI;
using Prism.Events;

using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Navigation;
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Windows.UI.Popups;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    /// <summary>
    /// Adds page navigation callbacks to the base execution-instance view model. The base
    /// constructor receives the work-task context and the event aggregator, and this class keeps
    /// its own reference to the aggregator for the data-sync subscription.
    /// </summary>
    public class ExecutionInstanceListViewModel : ExecutionInstanceViewModel, IExecutionInstanceListViewModel, INavigationAware
    {
        #region Fields

        /// <summary>
        /// Layout of the list, fetched once in the constructor for the ExecutionInstanceSummary
        /// type under the name "List".
        /// </summary>
        private SummaryDef _detail;
        private IList<ExecutionInstanceSummary> _executionInstances;
        /// <summary>
        /// Starts as the MyWork text and is replaced by a count-based header on the first reload.
        /// </summary>
        private string _executionInstancesListHeader = Resources.MyWork;
        private bool _hasMultipleExecutionInstances;
        private ExecutionInstanceSummary _selectedExecutionInstance;
        private bool _isDesignerAllowed;

        private readonly IAppNavigationService _navigationService;
        private readonly IDataHandler _dataHandler;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDetailController _detailController;
        private readonly ILocalProfile _localProfile;
        private readonly IAppPermissions _permissions;
        private readonly IUser _userInfo;

        /// <summary>
        /// Navigation parameter from the last OnNavigatedTo; while it is null, UpdateList does
        /// nothing.
        /// </summary>
        private ExecutionInstancesNavParam _view;

        // Flag to indicate the list is being updated dynamically
        private bool _updatingList = false;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the list summary.
        /// </summary>
        public SummaryDef Detail
        {
            get => _detail;
            private set
            {
                if (_detail != value)
                {
                    _detail = value;
                    OnPropertyChanged(() => Detail);
                }
            }
        }

        /// <summary>
        /// Gets the execution instances associated with the mobile work order.
        /// </summary>
        public IList<ExecutionInstanceSummary> ExecutionInstances
        {
            get => _executionInstances;
            // The comparison is by reference, and UpdateList always assigns a new list, so each
            // reload raises a change notification even when the contents are the same.
            set
            {
                if (_executionInstances != value)
                {
                    _executionInstances = value;
                    OnPropertyChanged(() => ExecutionInstances);
                }
            }
        }

        /// <summary>
        /// Gets the header of the list control.
        /// </summary>
        public string ExecutionInstancesListHeader
        {
            get => _executionInstancesListHeader;
            set
            {
                if (_executionInstancesListHeader != value)
                {
                    _executionInstancesListHeader = value;
                    OnPropertyChanged(() => ExecutionInstancesListHeader);
                }
            }
        }

        /// <summary>
        /// Gets value indicating if there are multiple execution instances associated with this mobile work order.
        /// </summary>
        public bool HasMultipleExecutionInstances
        {
            get => _hasMultipleExecutionInstances;
            set
            {
                if (_hasMultipleExecutionInstances != value)
                {
                    _hasMultipleExecutionInstances = value;
                    OnPropertyChanged(() => HasMultipleExecutionInstances);
                }
            }
        }

        /// <summary>
        /// Bound to the list's selection; setting it only stores the value and notifies. The
        /// context learns of a choice through SelectedExecutionInstanceSelectionChangedCommand or
        /// through the explicit call in OnNavigatedTo.
        /// </summary>
        public ExecutionInstanceSummary SelectedExecutionInstance
        {
            get => _selectedExecutionInstance;
            set
            {
                if (_selectedExecutionInstance != value)
                {
                    _selectedExecutionInstance = value;
                    OnPropertyChanged(() => SelectedExecutionInstance);
                }
            }
        }

        /// <summary>
        /// Gets the open detail designer command.
        /// </summary>
        public ICommand OpenDetailDesignerCommand { get; private set; }

        /// <summary>
        /// Gets the selected work task selection changed command.
        /// </summary>
        public ICommand SelectedExecutionInstanceSelectionChangedCommand { get; private set; }

        public bool IsDesignerAllowed
        {
            get => _isDesignerAllowed;
            set
            {
                if (_isDesignerAllowed != value)
                {
                    _isDesignerAllowed = value;
                    OnPropertyChanged(() => IsDesignerAllowed);
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionInstanceListViewModel" /> class.
        /// </summary>
        public ExecutionInstanceListViewModel(
            IAppNavigationService navigationService,
            IDataHandler dataHandler,
            IEventAggregator eventAggregator,
            IDetailController detailController,
            ILocalProfile localProfile,
            IAppPermissions permissions,
            IWorkTaskContext executionInstanceContext,
            IUser userInfo) : base(executionInstanceContext, eventAggregator)
        {
            _navigationService = navigationService;
            _dataHandler = dataHandler;
            _eventAggregator = eventAggregator;
            _detailController = detailController;
            _localProfile = localProfile;
            _permissions = permissions;
            _userInfo = userInfo;
            // EditingGroup decides which enable and disable events this page reacts to in the two
            // editing-group overrides.
            EditingGroup = EditingGroupName;

            IsDesignerAllowed = permissions.CanUseDesigner();

            OpenDetailDesignerCommand = Command.FromMethod(OpenDetailDesigner);
            SelectedExecutionInstanceSelectionChangedCommand = Command.FromMethod<object>(SelectedExecutionInstanceSelectionChanged);

            // OpenDetailDesigner passes the same type and name pair, so the designer opens the
            // layout this list uses, together with the current items.
            Detail = _detailController.GetDetail(typeof(ExecutionInstanceSummary), "List");
        }

        #endregion

        #region Methods

        private void OpenDetailDesigner()
        {
            _detailController.OpenDetailDesigner(typeof(ExecutionInstanceSummary), "List", ExecutionInstances);
        }

        private void OnExecutionInstanceSelectionChanged(ExecutionInstanceSummary excutionInstance)
        {
            // A null selection, and any change made while UpdateList runs, is ignored. So only the
            // selection command and the explicit call in OnNavigatedTo reach the history store and
            // the context.
            if (excutionInstance != null && !_updatingList)
            {
                // The task and execution-instance sequence numbers are written to the recent
                // history in the local profile settings before the context switches to the
                // instance.
                new RecentDataStore(_localProfile.Settings).SaveExecutionInstanceToHistory(excutionInstance.ExecutionInstanceRow.TaskSeq, excutionInstance.ExecutionInstanceRow.ExecutionInstanceSeq);
                WorkTaskContext.SelectExecutionInstance(excutionInstance.ExecutionInstanceRow.ExecutionInstanceSeq,
                                                        excutionInstance.ExecutionInstanceRow.TaskSeq,
                                                        excutionInstance.MobileWorkOrder.MobileWorkOrderSeq);
            }
        }

        private void SelectedExecutionInstanceSelectionChanged(object param)
        {
            // The command argument is ignored; the bound selection is read from the backing field
            // instead.
            if (!_updatingList)
            {
                OnExecutionInstanceSelectionChanged(_selectedExecutionInstance);
            }
        }

        /// <summary>
        /// Called when the page is navigated to.
        /// </summary>
        /// <param name="e">The <see cref="Windows.UI.Xaml.Navigation.NavigationEventArgs" /> instance containing the event data.</param>
        public override async void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e, IDictionary<string, object> state)
        {
            // The base handler runs first, before the parameter is read and the list is loaded.
            base.OnNavigatedTo(e, state);

            var view = NavigationParameter<ExecutionInstancesNavParam>.FromNavigationParameter(e.Parameter);
            _view = view;
            // The subscription is made before the first UpdateList, so that when an empty list
            // navigates away OnNavigatedFrom removes it again. Handlers run on the UI thread
            // because they update bound properties and show dialogs.
            _eventAggregator.GetEvent<DataSyncChangesEvent>().Subscribe(OnExecutionInstancesChangedEvent, ThreadOption.UIThread);
            await UpdateList();

            // UpdateList suppresses the selection it makes through _updatingList, so the restored
            // or first item is pushed to the history and the context here.
            if (SelectedExecutionInstance != null)
            {
                OnExecutionInstanceSelectionChanged(SelectedExecutionInstance);
            }
            // A pool task (NavigateToPoolTaskDetail) comes as a TaskNavParam and has no execution
            // instance to list: the task itself is selected, so the page shows it and its Accept.
            else if (NavigationParameter<TaskNavParam>.FromNavigationParameter(e.Parameter) is { } task)
            {
                await WorkTaskContext.SelectTask(task.MobileWorkOrderSeq, task.TaskSeq);
            }
        }

        /// <summary>
        /// Called when the user navigates away from this page.
        /// </summary>
        /// <param name="e">Details about the navigation event.</param>
        public override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            // When the navigation URI marks an external target, the subscription is kept, so sync
            // changes still reload the list while the app is away.
            if (e.Uri?.ToString() != "app://external")
            {
                _eventAggregator.GetEvent<DataSyncChangesEvent>().Unsubscribe(OnExecutionInstancesChangedEvent);
            }
        }

        /// <summary>
        /// Events for other groups are ignored; only the group set in the constructor toggles
        /// IsEditingAllowed.
        /// </summary>
        protected override void OnDisableEditingGroupEvent(DisableEditingGroupEvent obj)
        {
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

        private async void OnExecutionInstancesChangedEvent(DataSyncChangesEventArgs e)
        {
            // The dialog appears only on the first report of a sync whose removed tasks include
            // the task now in the context. The list is reloaded in every case, and if that leaves
            // it empty, UpdateList navigates away.
            if (e.IsFirstReport && e.RemovedWorkTasks.Select(i => i.TaskSeq).Contains(WorkTaskContext.TaskSeq.Value))
            {
                await new MessageDialog(string.Format(Resources.WorkOrderRemovedFromDevice, WorkTaskContext.TaskSeq), Resources.AppTitle).ShowAsync();
            }
            await UpdateList();
        }

        /// <summary>
        /// The base handler runs before any reload.
        /// </summary>
        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);

            // The list is reloaded for any change except a details refresh.
            if (e.ChangeType != ExecutionInstanceChangeType.Details)
            {
                await UpdateList();
            }
        }

        /// <summary>
        /// Rebuilds the list from _view, keeps or chooses a selection, and sets the header and the
        /// multiple flag. The event handlers that call it are async void, so their reloads are not
        /// awaited by the event source.
        /// </summary>
        private async Task UpdateList()
        {
            if (_view != null)
            {
                _updatingList = true;
                // The key to restore comes from the current selection. On the first load, when
                // nothing is selected yet, it comes from the navigation parameter instead. The
                // execution-instance sequence in the built key may be null.
                var prevSelectedWorktask = (SelectedExecutionInstance == null)
                    ? _view.SelectedWorkTaskKey
                    : new WorkTaskKey(SelectedExecutionInstance.ActiveWorkOrder.WoNo,
                            SelectedExecutionInstance.MobileWorkOrder.MobileWorkOrderSeq,
                            SelectedExecutionInstance.JtTask.TaskSeq,
                            SelectedExecutionInstance.ExecutionInstanceRow?.ExecutionInstanceSeq);

                List<ExecutionInstanceSummary> showExecutionInstanceList = new List<ExecutionInstanceSummary>();
                // Explicit keys in the parameter are loaded directly. Otherwise the parameter is
                // used as a query for the user's work tasks, whose keys are then loaded the same
                // way; each task object is wrapped in a summary that holds the data handler.
                if (_view.WorkTaskKeys != null)
                {
                    foreach (var element in await _dataHandler.GetTaskObjectsAsync(_userInfo.UserId, _view.WorkTaskKeys))
                    {
                        showExecutionInstanceList.Add(new ExecutionInstanceSummary(element, _dataHandler));
                    }
                }
                else
                {
                    var workTasks = await _dataHandler.GetWorkTaskDataAsync(_userInfo.UserId, _view);
                    var objects = workTasks.Select(x => x.ToKey()).ToArray();
                    foreach (var element in await _dataHandler.GetTaskObjectsAsync(_userInfo.UserId, objects))
                    {
                        showExecutionInstanceList.Add(new ExecutionInstanceSummary(element, _dataHandler));
                    }
                }
                ExecutionInstances = showExecutionInstanceList;
                ExecutionInstanceSummary selectedExecutionInstance = null;
                // A match needs both the task sequence and the execution-instance sequence. For
                // example, with a previous key of task 5 and instance 2, an item with task 5 and
                // instance 3 does not match.
                if (prevSelectedWorktask != null)
                    selectedExecutionInstance = ExecutionInstances.FirstOrDefault(x => x.ExecutionInstanceRow.TaskSeq == prevSelectedWorktask.TaskSeq
                        && x.ExecutionInstanceRow.ExecutionInstanceSeq == prevSelectedWorktask.ExecutionInstanceSeq);

                // If the previous item is gone after a reload, the first item is chosen; an empty
                // list leaves null.
                if (selectedExecutionInstance == null)
                   selectedExecutionInstance = ExecutionInstances?.FirstOrDefault();


                // A count of 0 or 1 uses the singular header format, and 2 or more uses the plural
                // one; both are given the count, for example 3 gives the plural text with 3.
                if (ExecutionInstances.Count > 1)
                {
                    ExecutionInstancesListHeader = string.Format(Resources.ExecutionInstancesListHeader, ExecutionInstances.Count);
                }
                else
                {
                     ExecutionInstancesListHeader = string.Format(Resources.ExecutionInstancesListHeader1, ExecutionInstances.Count);
                }

                HasMultipleExecutionInstances = ExecutionInstances.Count > 1;
                SelectedExecutionInstance = selectedExecutionInstance;
                // The flag is cleared only after SelectedExecutionInstance is assigned, so a
                // selection change raised by that assignment is skipped.
                _updatingList = false;

                // An empty list leaves nothing to show, so the page goes back when it can and
                // otherwise opens the WorkOrders feature.
                if (SelectedExecutionInstance == null)
                {
                    if (_navigationService.CanGoBack())
                    {
                        _navigationService.GoBack();
                    }
                    else
                    {
                        _navigationService.NavigateToFeature(AppFeatureType.WorkOrders);
                    }
                }
            }
        }
        #endregion
    }
}
