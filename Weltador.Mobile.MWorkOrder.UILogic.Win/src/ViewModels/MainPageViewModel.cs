/*
 * Backs the home page. The constructor stores the injected services and the five child panel view
 * models, then starts a load without awaiting it. The load fetches task objects, priorities and
 * enabled home options in parallel and hands the results to the panels. It then waits for the
 * feature counts, decides whether to show the empty-state message and sets HasLoaded. While the
 * page is navigated to, it listens for DataSyncChangesEvent: a first report reloads everything,
 * and later reports with task changes only refresh counts. It also holds bindable editor values
 * and signature bytes mirrored as a Base64 string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Framework.UI;
using WelriVio.UI;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Observables;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using WelriVio.UI.Navigation;
using Prism.Events;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;


namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    public class MainPageViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAppNavigationService _navigationService;
        private readonly IDataHandler _dataHandler;
        private readonly IUser _userInfo;
        private readonly IEventAggregator _eventAggregator;
        private ITwoFieldGroupingControlViewModel _twoFieldGroupingViewModel;
        private IRecentExecutionInstanceViewModel _recentWorkOrderViewModel;
        private IAppFeatureListViewModel _appFeatureListViewModel;
        private IWorkOrderByStateViewModel _workOrderByStateViewModel;
        private IQuickLinksViewModel _quickLinksViewModel;

        public ITwoFieldGroupingControlViewModel TwoFieldGroupingViewModel
        {
            get { return _twoFieldGroupingViewModel; }
        }

        public IRecentExecutionInstanceViewModel RecentWorkOrderViewModel
        {
            get { return _recentWorkOrderViewModel; }
        }

        public IAppFeatureListViewModel AppFeatureListViewModel
        {
            get { return _appFeatureListViewModel; }
        }
        
        /// <summary>
        /// Unlike the other panel properties, this one and QuickLinksViewModel have setters.
        /// LoadDataAsync reads the backing fields after its await, so a replacement assigned before
        /// loading ends is the instance that receives the data.
        /// </summary>
        public IWorkOrderByStateViewModel WorkOrderByStateViewModel
        {
            get { return _workOrderByStateViewModel; }
            set
            {
                SetProperty(ref _workOrderByStateViewModel, value);
            }
        }
        public IQuickLinksViewModel QuickLinksViewModel
        {
            get { return _quickLinksViewModel; }
            set
            {
                SetProperty(ref _quickLinksViewModel, value);
            }
        }
        public Visibility ControlVisibility
        {
            get { return _controlVisibility; }
            set
            {
                SetProperty(ref _controlVisibility, value);
            }
        }
        /// <summary>
        /// Starts Collapsed, so no empty-state message appears until ShowMessage has run at the end
        /// of a load.
        /// </summary>
        private Visibility _controlVisibility = Visibility.Collapsed;


        /// <summary>
        /// Only LoadDataAsync sets this, and only to true, so it stays true across later reloads;
        /// notification fires only on an actual change.
        /// </summary>
        public bool HasLoaded
        {
            //loading A opportinity to bind other commands after the data sserver data is loaded
            get { return _hasLoaded; }
            set
            {
                if (_hasLoaded != value)
                {
                    _hasLoaded = value;
                    OnPropertyChanged(() => HasLoaded);
                }
            }
        }
        private bool _hasLoaded;

        /// <summary>
        /// Starts as an empty collection, so a binding has a list before anything assigns
        /// ExecutionInstances.
        /// </summary>
        private ObservableCollection<WorkTask> _executionInstances = new ObservableCollection<WorkTask>();

        //Ctor /Lifespan
        public MainPageViewModel(IAppNavigationService navigationService, IDataHandler workOrderDataHandler, 
            ITwoFieldGroupingControlViewModel twoFieldGroupingViewModel, IRecentExecutionInstanceViewModel recentWorkOrderViewModel, 
            IAppFeatureListViewModel appFeatureListViewModel, 
            IWorkOrderByStateViewModel workOrderByStateViewModel, 
            IQuickLinksViewModel quickLinksViewModel,
            IUser userInfo, IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            _dataHandler = workOrderDataHandler;
            _userInfo = userInfo;

            _eventAggregator = eventAggregator;

            _twoFieldGroupingViewModel = twoFieldGroupingViewModel;
            _recentWorkOrderViewModel = recentWorkOrderViewModel;
            _workOrderByStateViewModel = workOrderByStateViewModel;
            _quickLinksViewModel = quickLinksViewModel;
            _appFeatureListViewModel = appFeatureListViewModel;

            // LoadDataAsync is async void, so the constructor returns before any data arrives and
            // the creating code cannot await or catch its failures.
            LoadDataAsync();
        }

        private async void LoadDataAsync()
        {
            // The counts task is started first but kept out of WhenAll, so the panel loads do not
            // wait for it; it is awaited just before ShowMessage.
            var countsTask = _appFeatureListViewModel.UpdateCounts();
            var taskObjectsTask = _dataHandler.GetTaskObjectsListAsync(_userInfo.UserId);
            var prioritiesTask = _dataHandler.GetPrioritiesAsync();
            var enabledHomeOptionsTask = _dataHandler.GetEnabledHomeOptions();
            // All three fetches run concurrently; if any faults, this await throws and no panel is
            // loaded.
            await Task.WhenAll(taskObjectsTask, enabledHomeOptionsTask, prioritiesTask);

            // Reading Result is non-blocking here because WhenAll has completed; ToArray
            // materializes once, so every panel shares the same array.
            var taskObjects = taskObjectsTask.Result.ToArray();
            var enabledHomeOptions = enabledHomeOptionsTask.Result.ToArray();
            var priorities = prioritiesTask.Result.ToArray();
            _twoFieldGroupingViewModel.LoadData(taskObjects, priorities);
            // The recent panel gets its own ObservableCollection over the array, so changes to
            // that collection do not touch the other panels' input.
            _recentWorkOrderViewModel.ExecutionInstances = new ObservableCollection<TaskObject>(taskObjects);
            _workOrderByStateViewModel.LoadData(taskObjects, enabledHomeOptions);
            _quickLinksViewModel.LoadData();

            // ShowMessage reads every panel's ControlVisibility, including the feature list's, so
            // it runs only after the counts have finished.
            await countsTask;
            ShowMessage(taskObjects);
            HasLoaded = true;
        }

        /// <summary>
        /// The message is considered only when all five panels are collapsed. If any panel is
        /// visible, ControlVisibility is set to Collapsed.
        /// </summary>
        private void ShowMessage(TaskObject[] executionInstances)
        {
            if (_twoFieldGroupingViewModel.ControlVisibility == Visibility.Collapsed && _recentWorkOrderViewModel.ControlVisibility == Visibility.Collapsed
                && _workOrderByStateViewModel.ControlVisibility == Visibility.Collapsed 
                && _quickLinksViewModel.ControlVisibility == Visibility.Collapsed && _appFeatureListViewModel.ControlVisibility == Visibility.Collapsed)
            {
                // With all panels collapsed, a null or empty array gives Visible, while an array
                // with one task gives Collapsed.
                ControlVisibility = executionInstances == null || !executionInstances.Any() ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                ControlVisibility = Visibility.Collapsed;
            }
        }

        private void OnExecutionInstancesChangedEvent(DataSyncChangesEventArgs e)
        {
            // The return skips the count refresh because the reload already calls UpdateCounts
            // itself.
            if (e.IsFirstReport)//when new data download it should make reload the data upon first report
            {
                LoadDataAsync();
                return;
            }

            // For example, a report with no new or removed tasks but HasPoolTasks set still
            // refreshes the counts.
            var hasTaskChange = e.NewWorkTasks.Any() || e.RemovedWorkTasks.Any();
            if (hasTaskChange || e.HasPoolTasks)//rare scenario - if pool tasks those will fall in to remove task so has pool tasks is a seperrate flag
            {
                UpdateCountOnSyncDataChanged();
            }
        }

        /// <summary>
        /// The wrapper lets the synchronous event handler start the count refresh without awaiting
        /// it.
        /// </summary>
        private async void UpdateCountOnSyncDataChanged()
        {
            await AppFeatureListViewModel.UpdateCounts();
        }

        // INavigationAware

        public void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // ThreadOption.UIThread delivers the handler on the UI thread, where it updates bound
            // properties and starts loads.
            _eventAggregator.GetEvent<DataSyncChangesEvent>().Subscribe(OnExecutionInstancesChangedEvent, ThreadOption.UIThread);
        }

        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            if (e.Uri?.ToString() != "app://external")
            {
                _eventAggregator.GetEvent<DataSyncChangesEvent>().Unsubscribe(OnExecutionInstancesChangedEvent);
            }
        }

        //Commands
        public Command GoToSyncPageCommand { get; private set; }
        public Command GoToWorkOrderDetailPageCommand { get; private set; }

        public Command TestCommand { get; private set; }

        public Command WorkOrderHistorySelectionChangedCommand { get; private set; }


        //Properties
        private WorkTask _selectedExecutionInstance;

        public WorkTask SelectedExecutionInstance
        {
            get { return _selectedExecutionInstance; }
            set
            {
                SetProperty(ref _selectedExecutionInstance, value);
            }
        }

        public ObservableCollection<WorkTask> ExecutionInstances
        {
            get { return _executionInstances; }
            set
            {
                SetProperty(ref _executionInstances, value);
            }
        }

        /// <summary>
        /// These bindable values each raise change notification through SetProperty; SetTestData
        /// and TestDataCommandAction fill them with fixed sets.
        /// </summary>
        DateTime? _datePart;
        public DateTime? DatePart
        {
            get { return _datePart; }
            set { SetProperty(ref _datePart, value); }
        }

        DateTime? _timePart;
        public DateTime? TimePart
        {
            get { return _timePart; }
            set { SetProperty(ref _timePart, value); }
        }

        DateTime _datePart2;
        public DateTime DatePart2
        {
            get { return _datePart2; }
            set { SetProperty(ref _datePart2, value); }
        }

        double? _doubleValue;
        public double? DoubleValue
        {
            get { return _doubleValue; }
            set { SetProperty(ref _doubleValue, value); }
        }

        int? _integerValue;
        public int? IntegerValue
        {
            get { return _integerValue; }
            set { SetProperty(ref _integerValue, value); }
        }

        double? _maximumValue;
        public double? MaximumValue
        {
            get { return _maximumValue; }
            set { SetProperty(ref _maximumValue, value); }
        }

        string _textValue;
        public string TextValue
        {
            get { return _textValue; }
            set { SetProperty(ref _textValue, value); }
        }

        bool _toggelBoolean;
        public bool ToggelBoolean
        {
            get { return _toggelBoolean; }
            set
            {
                SetProperty(ref _toggelBoolean, value);
                // Runs after SetProperty even when the value was unchanged, so setting true always
                // forces ToggelBoolean2 to false. ToggelBoolean2 can still be set on its own and
                // drift from the negation.
                ToggelBoolean2 = !_toggelBoolean;
            }
        }

        bool _toggelBoolean2;
        public bool ToggelBoolean2
        {
            get { return _toggelBoolean2; }
            set { SetProperty(ref _toggelBoolean2, value); }
        }

        ObservableCollection<SelectableItem<string>> _things;
        public ObservableCollection<SelectableItem<string>> Things
        {
            get { return _things; }
            set { SetProperty(ref _things, value); }
        }

        SelectableItem<string> _thing;
        public SelectableItem<string> Thing
        {
            get { return _thing; }
            set { SetProperty(ref _thing, value); }
        }

        DateTime? _dateTimeValue;
        public DateTime? DateTimeValue
        {
            get { return _dateTimeValue; }
            set { SetProperty(ref _dateTimeValue, value); }
        }

        /// <summary>
        /// Setting ToggelBoolean here also sets ToggelBoolean2 to false through its setter.
        /// </summary>
        private void SetTestData()
        {
            IntegerValue = 72;
            MaximumValue = 103;
            ToggelBoolean = true;
            List<SelectableItem<string>> things = new List<SelectableItem<string>>();

            for (int i = 0; i < 10; i++)
            {
                // Builds ten items whose strings run from "Item 0" to "Item 9", paired with "0" to
                // "9".
                things.Add(new SelectableItem<string>(string.Format("Item {0}", i), i.ToString()));
            }
            Things = new ObservableCollection<SelectableItem<string>>(things);

            DateTimeValue = new DateTime(1994, 07, 14, 5, 6, 23);
            DoubleValue = 3.14;
        }

        bool _useSecondTestDataSet;
        /// <summary>
        /// Each call alternates between two fixed value sets using _useSecondTestDataSet. The second set clears
        /// DatePart to null and resets DatePart2 to DateTime.MinValue.
        /// </summary>
        private void TestDataCommandAction()
        {
            // Both sets share this current timestamp.
            DateTimeValue = DateTime.Now;

            if (!_useSecondTestDataSet)
            {
                // DatePart2 is one day earlier than DatePart, for example 47 and 48 days before
                // now.
                DatePart = DateTime.Now.Subtract(TimeSpan.FromDays(47));
                DatePart2 = DateTime.Now.Subtract(TimeSpan.FromDays(48));
                IntegerValue = 25;
            }
            else
            {
                DatePart = null;
                DatePart2 = DateTime.MinValue;
                IntegerValue = 41;
            }
            // Flipping after the branch means the first call applies the first set, the second
            // call the other, and so on.
            _useSecondTestDataSet = !_useSecondTestDataSet;
        }


        //Actions
        private void OnGoToSyncPage()
        {
            _navigationService.NavigateToFeature(AppFeatureType.SyncMonitor);
        }

        private void GoToWorkOrderDetailPage()
        {
            // Passes null rather than a work order identifier.
            _navigationService.NavigateToExecutionInstanceDetail(null);
        }
        private void GoToExecutionInstance(WorkTask workTask)
        {
            // Passes the execution instance sequence, task sequence, mobile work order sequence
            // and work order number taken from the task.
            _navigationService.NavigateToExecutionInstance(workTask.JtExecutionInstance.ExecutionInstanceSeq, workTask.TaskSeq, workTask.MobileWorkOrderSeq, workTask.WoNo);
        }

        private string _singnatureToDisplay;
        public string SingnatureToDisplay
        {
            get => _singnatureToDisplay;
            set => SetProperty(ref _singnatureToDisplay, value);
        }
        private byte[] _signatureBytes;
        public byte[] SignatureBytes
        {
            get => _signatureBytes;
            set
            {
                // The comparison is by reference, so reassigning the same array after changing its
                // contents does not refresh the string. For example, null gives a null display
                // string and the bytes 1, 2, 3 give "AQID". The string updates before SetProperty,
                // so its notification fires first.
                if (value != _signatureBytes)
                    SingnatureToDisplay = value == null ? null : Convert.ToBase64String(value);
                SetProperty(ref _signatureBytes, value);
            }
        }
    }
}
