/*
 * Backs a "recently viewed" list of execution instances. Assigning ExecutionInstances asks a
 * RecentDataStore, built from the local profile settings, for the history subset. Setting that
 * history rebuilds one ExecutionInstanceSummary per history item and refreshes ControlVisibility.
 * Selecting a task object, or a summary that matches one, records the task in the store's history
 * and navigates to the execution instance detail, passing keys for every history entry plus the
 * selected one. The summary layout is loaded from the detail controller under the "RecentItem"
 * name. The same type and name are used to open its designer, and IsDesignerAllowed exposes the
 * permission check.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Profiles;
using WelriVio.UI;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main
{
	public class RecentExecutionInstanceViewModel : ViewModelBase, IRecentExecutionInstanceViewModel
	{
		public Command WorkOrderSelectionChangedCommand { get; private set; }
		public Command ExecutionInstanceDetailSelectionChangedCommand { get; private set; }
		public ICommand OpenRecentExecutionInstanceDetailDesignerCommand { get; private set; }

		private readonly IAppNavigationService _navigationService;
		private readonly IDataHandler _dataHandler;
		private readonly IDetailController _detailController;
		private readonly IAppPermissions _permissions;

		/// <summary>
		/// Created in the constructor from the local profile settings. It supplies the history
		/// subset and records each selection.
		/// </summary>
		private RecentDataStore _rds;

		private bool _isDesignerAllowed;
		public bool IsDesignerAllowed
		{
			get => _isDesignerAllowed;
			set
            {
				if(_isDesignerAllowed != value)
                {
					_isDesignerAllowed = value;
					SetProperty(ref _isDesignerAllowed, value);
				}
            }
		}

		private string _titleText;
		public string TitleText
		{
			get => _titleText;
			set => SetProperty(ref _titleText, value);
		}

		public ObservableCollection<TaskObject> ExecutionInstances
		{
			get => _executionInstances;
			set
			{
				// Assigning here starts a cascade. The store filters these into
				// ExecutionInstanceHistory, and that setter in turn rebuilds
				// ExecutionInstanceDetails.
				SetProperty(ref _executionInstances, value);
				SetupExecutionInstanceHistory(_executionInstances);
			}
		}

		public ObservableCollection<TaskObject> ExecutionInstanceHistory
		{
			get => _executionInstanceHistory;
			set
			{
				SetProperty(ref _executionInstanceHistory, value);
				// Summaries are rebuilt on every assignment, even when the new history holds the
				// same items.
				CreateExecutionInstanceDetailsData(_executionInstanceHistory);
                OnPropertyChanged(nameof(ControlVisibility));
			}
		}

		private ObservableCollection<ExecutionInstanceSummary> _executionInstanceDetails;
		public ObservableCollection<ExecutionInstanceSummary> ExecutionInstanceDetails
		{
			get => _executionInstanceDetails;
			set => SetProperty(ref _executionInstanceDetails, value);
		}

		private ExecutionInstanceSummary _executionInstanceDetail;
		public ExecutionInstanceSummary SelectedExecutionInstanceDetail
		{
			get => _executionInstanceDetail;
			set => SetProperty(ref _executionInstanceDetail, value);
		}

		private SummaryDef _recentDetail;
		public SummaryDef RecentDetail
		{
			get => _recentDetail;
			set => SetProperty(ref _recentDetail, value);
		}

		private ObservableCollection<TaskObject> _executionInstances = new ObservableCollection<TaskObject>();
		private ObservableCollection<TaskObject> _executionInstanceHistory = new ObservableCollection<TaskObject>();

		/// <summary>
		/// Collapsed for a null or empty history and Visible for one or more items; the
		/// ExecutionInstanceHistory setter raises the change.
		/// </summary>
		public Visibility ControlVisibility
		{
			get
			{
				if (_executionInstanceHistory == null || !_executionInstanceHistory.Any()) { return Visibility.Collapsed; }
				return Visibility.Visible;
			}
		}

		public RecentExecutionInstanceViewModel(IAppNavigationService navigationService, IDataHandler dataHandler, ILocalProfile localProfile, IDetailController detailController, IAppPermissions permissions)
		{
			_navigationService = navigationService;
			_dataHandler = dataHandler;
			_detailController = detailController;
			_permissions = permissions;

			// Evaluated once at construction, so a later change in permissions is not reflected
			// here.
			IsDesignerAllowed = permissions.CanUseDesigner();

			//command binding
			WorkOrderSelectionChangedCommand = Command.FromMethod<TaskObject>(ExecutionInstanceSelectionChanged);
			ExecutionInstanceDetailSelectionChangedCommand = Command.FromMethod<ExecutionInstanceSummary>(ExecutionInstanceDetailsSelectionChanged);
			OpenRecentExecutionInstanceDetailDesignerCommand = Command.FromMethod(OpenRecentExecutionInstanceDetailDesigner);

			_rds = new RecentDataStore(localProfile.Settings);

			// Loads the layout by the same type and "RecentItem" name that
			// OpenRecentExecutionInstanceDetailDesigner passes to the designer.
			RecentDetail = _detailController.GetDetail(typeof(ExecutionInstanceSummary), "RecentItem");

			TitleText = Resources.Recently_Viewed;
		}

		private void OpenRecentExecutionInstanceDetailDesigner()
		{
			// Passes the summaries currently built from the history along with the layout's type
			// and name.
			_detailController.OpenDetailDesigner(typeof(ExecutionInstanceSummary), "RecentItem", ExecutionInstanceDetails);
		}

		private void SetupExecutionInstanceHistory(IEnumerable<TaskObject> workTaskHistory)
		{
			// Reads the ExecutionInstances property rather than the parameter; from the setter
			// both refer to the same collection. If the store returns null, the previous history
			// and summaries are kept.
			var instances = _rds.GetExecutionInstanceHistory(ExecutionInstances);
			if (instances != null)
			{
				ExecutionInstanceHistory = new ObservableCollection<TaskObject>(instances);
			}				
		}

		private void CreateExecutionInstanceDetailsData(ObservableCollection<TaskObject> executionInstances)
		{
			ObservableCollection<ExecutionInstanceSummary> eiSummaryList = new ObservableCollection<ExecutionInstanceSummary>();

			foreach (TaskObject item in executionInstances)
			{
				// Each summary wraps its task object and the data handler, keeping the history's
				// order.
				var eSummary = new ExecutionInstanceSummary(item, _dataHandler);
				eiSummaryList.Add(eSummary);
			}

			ExecutionInstanceDetails = eiSummaryList;
		}

		private void ExecutionInstanceSelectionChanged(TaskObject workTask)
		{
			// Recorded before navigating, but ExecutionInstanceHistory itself is only rebuilt when
			// ExecutionInstances is assigned again.
			_rds.SaveExecutionInstanceToHistory(workTask);
			IEnumerable<WorkTaskKey> workTaskKeyValues;
			WorkTaskKey workTaskKeyValue;
			// The key list covers the whole history, not just the chosen task, whose own key is
			// passed separately.
			CreateKeysForNavigation(ExecutionInstanceHistory, workTask, out workTaskKeyValues, out workTaskKeyValue);
			var navParam = ExecutionInstancesNavParam.FromList(workTaskKeyValues, workTaskKeyValue);
			_navigationService.NavigateToExecutionInstanceDetail(navParam);
		}

		private void ExecutionInstanceDetailsSelectionChanged(object eid)
		{
			var summary = eid as ExecutionInstanceSummary;
			if(summary != null)
            {
				// Searches the full ExecutionInstances, not only the history, matching on both
				// ExecutionInstanceSeq and TaskSeq, and the first match wins. If the argument
				// isn't a summary or nothing matches, no navigation happens.
				var taskObject = ExecutionInstances.Where(x => (x.WorkTask.JtExecutionInstance.ExecutionInstanceSeq.Equals(summary.ExecutionInstanceRow.ExecutionInstanceSeq) && x.WorkTask.TaskSeq.Equals(summary.ExecutionInstanceRow.TaskSeq))).FirstOrDefault();

				if(taskObject != null)
                {
					ExecutionInstanceSelectionChanged(taskObject);
				}
			}
		}

		private void CreateKeysForNavigation(IEnumerable<TaskObject> workTasks, TaskObject workTask, out IEnumerable<WorkTaskKey> workTaskKeyValues, out WorkTaskKey workTaskKeyValue)
        {
			// Select is deferred, so the keys are computed only when the result is enumerated,
			// from the collection passed in.
			workTaskKeyValues = workTasks.Select(x => x.WorkTask.ToKey());
			// A null workTask gives a null current key while the key list is still produced.
			workTaskKeyValue = null;
			if (workTask != null)
			{
				workTaskKeyValue = workTask.WorkTask.ToKey();
			}
		}
	}
}
