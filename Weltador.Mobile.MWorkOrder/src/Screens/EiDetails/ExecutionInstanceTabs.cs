/*
 * Shows an activity with an Overview tab and, when allowed, an Actions tab for one work task,
 * reached either through an execution-instance or a task navigation parameter. Unity injects the
 * data handler, the user and the event aggregator. Injection also subscribes to
 * WorkTaskChangedEvent, so the action-bar subtitle with the task number and state is refreshed
 * when the shown task changes. SetupTabs adds the tabs and then LoadData loads the work task into
 * _wt, sets the subtitle and fills the status button panel. Dispose removes the subscription.
 */
using System;
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Support.V4.Content;
using Weltador.Mobile.MWorkOrder.Controls;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;
using Prism.Events;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Screens.EiDetails
{
	/// <summary>
	/// This class is used to actually hold the tabs used in the EI view. It provides a fragment manager for
	/// the tabs and outlines the tab activity.
	/// </summary>
	/// <seealso cref="WelriVio.UI.Controls.UmaTabActivity" />
	/// <seealso cref="WelriVio.UI.Services.IBookmarkedLocation" />
	[Activity]
	public class ExecutionInstanceTabs : UmaTabActivity, IBookmarkedLocation
	{
		private IDataHandler _dataHandler;
		private IUser _userInfo;
		private IEventAggregator _eventAggregator;
		private WorkTask _wt;
		/// <summary>
		/// Only one of the two parameters is used. When the intent carries both, EiParam wins in
		/// SetupTabs and LoadData.
		/// </summary>
		private ExecutionInstancesNavParam EiParam;
		private TaskNavParam TaskParam;
		public StatusButtonPanel _statusButtonPanel;

		private SubscriptionToken _subscriptionToken;

		/// <summary>
		/// Gets the bookmark menu item.
		/// </summary>
		/// <value>The bookmark menu item.</value>
		public BookmarkItem BookmarkMenuItem { get; private set; }

		private string TaskSeqDisplay { get; set; }

		///----------------------------------------------------------------------------------------
		/// <summary>
		/// Called when [create].
		/// </summary>---------------------------------------------------------------------
		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Injection runs before base.OnCreate, so the data handler SetupTabs relies on is set,
			// and the header panel is in place before the base activity builds its views.
			Resolver.BuildUp(this);
			_statusButtonPanel = new StatusButtonPanel(this);

			SetHeaderButtonPanel(_statusButtonPanel);
			Title = Localisation.Properties.Resources.WorkTask;
			this.BookmarkMenuItem = new BookmarkItem(this.Title);
			BookmarkMenuItem.Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.menu_execution_details);
			
			base.OnCreate(savedInstanceState);
		}

		/// <summary>
		/// Called by Unity during Resolver.BuildUp, so the subscription is made once per BuildUp
		/// call.
		/// </summary>
		[InjectionMethod]
		public void Initialize(IDataHandler dataHandler, IUser userInfo, IEventAggregator eventAggregator)
		{
			_dataHandler = dataHandler;
			_userInfo = userInfo;
			_eventAggregator = eventAggregator;

			_subscriptionToken = _eventAggregator
				.GetEvent<WorkTaskChangedEvent>()
				.Subscribe(async (args) =>
				{
					// Runs on every WorkTaskChangedEvent; events for other tasks, or arriving
					// before _wt is loaded, are ignored.
					var workTask = await _dataHandler.GetWorkTaskDetailsAsync(args.MobileWorkOrderSeq);
					if (_wt == null || workTask == null || workTask.TaskSeq != _wt.TaskSeq)
						return;
					TaskSeqDisplay = await DisplayTaskSeq();
					SupportActionBar.Subtitle = string.Format(CultureInfo.CurrentCulture,
						Localisation.Properties.Resources.ExecutionInstanceStateHeader,
						TaskSeqDisplay,
						workTask.StateLabel);
				});
		}

		public async Task<string> DisplayTaskSeq()
		{
			// A negative TaskSeq is shown as its server key when one exists. For example, -5 with
			// a stored key shows that key, and -5 without one keeps the previous TaskSeqDisplay,
			// which is null on first load.
			if (_wt.TaskSeq < 0)
			{
				if (await _dataHandler.IsServerKeyPresent(_wt.TaskSeq))
				{
					TaskSeqDisplay = await _dataHandler.GetTaskSeqServerKey(_wt.TaskSeq);
				}
			}
			else
			{
				TaskSeqDisplay = _wt.TaskSeqDisplay;
			}
			return TaskSeqDisplay;
		}

		///----------------------------------------------------------------------------------------
		/// <summary>
		/// Adds tabs to the tab host.
		/// </summary>---------------------------------------------------------------------
		public override async void SetupTabs()
		{
			EiParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Intent);
			TaskParam = NavigationHelper.GetNavigationParameter<TaskNavParam>(Intent);

			if (EiParam != null)
			{
				// If the task cannot be loaded the activity closes instead of showing empty tabs.
				var task = await _dataHandler.GetWorkTaskDetailsAsync(EiParam.SelectedWorkTaskKey.MobileWorkOrderSeq);

				if (task == null)
				{
					OnBackPressed();
					return;
				}

				AddTab<ExecutionInstanceOverview, ExecutionInstancesNavParam>(Localisation.Properties.Resources.Overview);

				var isVisitChainSatisfied = await _dataHandler.IsVisitChainSatisfied(task);
				// The Actions tab is added only when the visit chain check passes. Otherwise only
				// Overview is shown.
				if (isVisitChainSatisfied)
				{
					AddTab<ExecutionInstanceActionsMenu, ExecutionInstancesNavParam>(Localisation.Properties.Resources.Actions);
				}
			}
			else if (TaskParam != null)
			{
				// With a task parameter both tabs are always added, with no visit chain check.
				AddTab<ExecutionInstanceOverview, TaskNavParam>(Localisation.Properties.Resources.Overview);
				AddTab<ExecutionInstanceActionsMenu, TaskNavParam>(Localisation.Properties.Resources.Actions);
			}

			// Runs even when neither parameter is present. _wt then stays null and no subtitle or
			// actions are loaded.
			LoadData();
		}

		private async void LoadData()
		{
			if (EiParam != null)
			{
				await LoadDataFromEi();
			}
			else if (TaskParam != null)
			{
				await LoadDataFromTask();
			}

			// The subtitle and status buttons need a loaded work task, so both are skipped when
			// loading gave null.
			if (_wt != null)
			{
				TaskSeqDisplay = await DisplayTaskSeq();
				SupportActionBar.Subtitle = string.Format(CultureInfo.CurrentCulture,
					Localisation.Properties.Resources.ExecutionInstanceStateHeader,
					TaskSeqDisplay,
					_wt.StateLabel);

				await _statusButtonPanel.LoadActions(_wt);
			}
		}

		private async Task LoadDataFromEi()
		{
			_wt = await _dataHandler.GetWorkTaskDetailsAsync(EiParam.SelectedWorkTaskKey.MobileWorkOrderSeq);
		}

		private async Task LoadDataFromTask()
		{
			var wo = await _dataHandler.GetMobileWorkOrder(TaskParam.TaskSeq, TaskParam.WoNo);

			// Both lookups use TaskParam.TaskSeq, the first together with the work order number.
			var taskData = await _dataHandler.GetTaskDataDetailAsync(wo.MobileWorkOrderSeq, TaskParam.TaskSeq);

			// Jt, Activity and pool assignments (as in the Actions tab) become a WorkTask; a null
			// taskData also yields null. wo is not null-checked.
			_wt = taskData?.MobileWorkOrder.AssignmentType == MobileAssignmentType.Jt || taskData?.MobileWorkOrder.AssignmentType == MobileAssignmentType.Activity || taskData?.MobileWorkOrder.IsPool == true ? 
                new WorkTask(taskData.MobileWorkOrder, taskData.ActiveWorkOrder, taskData.JtTask, null, taskData.Priority, _userInfo.UserId) : 
                null;
		}

		protected override void Dispose(bool disposing)
		{
			 base.Dispose(disposing);

			// The panel and the subscription are released after base disposal so the aggregator no
			// longer calls into this activity.
			_statusButtonPanel?.Dispose();

			//Prism Event Aggregation and Subscription Object, Used for event invokation
			if (_subscriptionToken != null)
				_eventAggregator.GetEvent<WorkTaskChangedEvent>().Unsubscribe(_subscriptionToken);

		}
	}
}
