/*
 * Displays a shared sync-status data object as a tab and lets the user act on it: a rotating
 * indicator, status, detail, error and warning texts, and three buttons that run the data object's
 * triggers. The constructor builds the instance up through the container, which injects the
 * services and the status data before any lifecycle callback runs. Views are looked up once in
 * OnCreateTabView. Between OnResume and OnPause the tab listens to StatusChanged and marks the
 * data active, redrawing every view on each change. Pausing stops listening, marks it inactive and
 * stops the indicator spinning.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelriVio.AppData.Database;
using WelriVio.Framework.App;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Unity;

namespace WelriVio.Framework.UI.Activities
{
	using Android.Animation;
	using Android.App;
	using Android.Content;
	using Android.Content.Res;
	using Android.Graphics;
	using Android.Graphics.Drawables;
	using Android.OS;
	using Android.Runtime;
	using Android.Text;
	using Android.Text.Method;
	using Android.Views;
	using Android.Views.Animations;
	using Android.Widget;
	using WelriVio.Utility;
	using System;
	using Unity.Injection;

	public class SyncMonitorStatus : UmaTabView
	{
		private IDatabaseController _db;
		private IDialogService _dialogService;
		private ILoggerManager _loggerManager;
		private IActivityService _activityService;
		private ITouchApp _touchApp;
		private SyncMonitorStatusData _statusData;

		private ImageView _syncIndicatorImage;
		private Button _refreshLoginButton;
		private Button _initializeButton;
		private Button _refreshCacheButton;
		private TextView _syncStatusTextView;
		private TextView _syncDetailsTextView;
		private TextView _syncErrorTextView;
		private TextView _syncWarningsTextView;
		private Animation _animation;
		private LinearLayout _bottomButtonContainer;

		public SyncMonitorStatus()
		{
			// Keeps this fragment instance when the hosting activity is re-created, so the
			// injected fields set during BuildUp stay filled after a rotation.
			RetainInstance = true;
			// BuildUp calls the [InjectionMethod] Initialize below on this instance, so every
			// service field is set by the time the constructor returns.
			Resolver.BuildUp(this);
		}

		/// <summary>
		/// _statusData drives every view update and every button action. The other services are
		/// kept only for building the bug report dialog.
		/// </summary>
		[InjectionMethod]
		public void Initialize(
			IDatabaseController db,
			IDialogService dialogService,
			ILoggerManager loggerManager,
			SyncMonitorStatusData statusData,
			IActivityService activityService,
			ITouchApp touchApp)
		{
			_db = db;
			_dialogService = dialogService;
			_loggerManager = loggerManager;
			_statusData = statusData;
			_activityService = activityService;
			_touchApp = touchApp;
		}

		public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.SyncMonitorStatus, container, false);

			_refreshLoginButton = view.FindViewById<Button>(Resource.Id.button_refreshLogin);
			_refreshLoginButton.Click += ReloginButton_Click;

			_initializeButton = view.FindViewById<Button>(Resource.Id.button_initialize);
			_initializeButton.Click += InitializeButton_Click;

			_refreshCacheButton = view.FindViewById<Button>(Resource.Id.button_refresh_cache);
			_refreshCacheButton.Click += RefreshCacheButton_Click;

			_syncIndicatorImage = view.FindViewById<ImageView>(Resource.Id.sync_indicator);
			// Loaded once and reused. UpdateSyncIcon starts it only when no animation is attached,
			// so repeated status changes do not restart the rotation.
			_animation = AnimationUtils.LoadAnimation(Context, Resource.Animation.rotate_sync_indicator);

			_syncStatusTextView = view.FindViewById<TextView>(Resource.Id.sync_status);
			_syncDetailsTextView = view.FindViewById<TextView>(Resource.Id.sync_details);

			_syncErrorTextView = view.FindViewById<TextView>(Resource.Id.sync_error);
			_syncWarningsTextView = view.FindViewById<TextView>(Resource.Id.sync_warnings);

			_bottomButtonContainer = view.FindViewById<LinearLayout>(Resource.Id.bottom_button_container);

			// The indicator is 50 dp tall in portrait and 150 dp in landscape, converted to pixels
			// for this context. Setting the height changes LayoutParameters in place, so
			// RequestLayout is needed for it to take effect.
			_syncIndicatorImage.LayoutParameters.Height = PlatformServices.Provider.Orientation == Utility.Orientation.Portrait
				? (int)DisplayHelper.ConvertDpToPixel(50, Context)
				: (int)DisplayHelper.ConvertDpToPixel(150, Context);
			_syncIndicatorImage.RequestLayout();

			// The layout may lack this container, hence the null check. Portrait lays the buttons
			// out as a horizontal row, landscape as a vertical column.
			if (_bottomButtonContainer != null)
			{
				_bottomButtonContainer.Orientation = PlatformServices.Provider.Orientation == Utility.Orientation.Portrait
					? Android.Widget.Orientation.Horizontal
					: Android.Widget.Orientation.Vertical;
			}

			return view;
		}

		/// <summary>
		/// Reapplies only the button row direction on a configuration change. The indicator height
		/// is set only when the view is created.
		/// </summary>
		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);

			if (_bottomButtonContainer != null)
			{
				_bottomButtonContainer.Orientation = PlatformServices.Provider.Orientation == Utility.Orientation.Portrait
					? Android.Widget.Orientation.Horizontal
					: Android.Widget.Orientation.Vertical;
			}
		}

		public override void OnResume()
		{
			base.OnResume();

			// Subscribing here and unsubscribing in OnPause keeps exactly one handler attached
			// while visible. IsActive tells the data object that a view is showing it.
			_statusData.StatusChanged += StatusData_StatusChanged;
			_statusData.IsActive = true;

			// Redraws at once, because changes made while the tab was paused raised no handler
			// here.
			UpdateSyncStatus();
		}

		public override void OnPause()
		{
			base.OnPause();
			_statusData.StatusChanged -= StatusData_StatusChanged;
			_statusData.IsActive = false;

			// No updates arrive while paused, so the indicator is stopped and dimmed rather than
			// left spinning.
			UpdateSyncIcon(false);
		}

		private void StatusData_StatusChanged(object sender, EventArgs e)
		{
			UpdateSyncStatus();
		}

		private void UpdateSyncStatus()
		{
			UpdateSyncIcon(_statusData.IsSyncing);
			_syncIndicatorImage.SetColorFilter(_statusData.Color.ToUIColor());

			_syncStatusTextView.Text = _statusData.Status;
			_syncDetailsTextView.Text = _statusData.StatusDetail;

			_syncErrorTextView.Text = _statusData.FailingMessage;
			// Error and warning texts become Invisible, not Gone, when empty or null, so they keep
			// their space and the layout does not jump.
			_syncErrorTextView.Visibility = string.IsNullOrEmpty(_syncErrorTextView.Text)
				? ViewStates.Invisible
				: ViewStates.Visible;

			_syncWarningsTextView.Text = _statusData.WarningText;
			_syncWarningsTextView.Visibility = string.IsNullOrEmpty(_syncWarningsTextView.Text)
				? ViewStates.Invisible
				: ViewStates.Visible;

			_refreshLoginButton.Text = Strings.LoginAgain;
			// The relogin button is removed from the layout entirely (Gone) unless its trigger is
			// enabled.
			_refreshLoginButton.Visibility = _statusData.TriggerRefreshLogin.IsEnabled
				? ViewStates.Visible
				: ViewStates.Gone;

			_initializeButton.Text = Strings.Initialize;
			_initializeButton.Enabled = _statusData.TriggerInitialize.IsEnabled;
			// While initializing, the initialize and refresh cache buttons are hidden but keep
			// their space. Otherwise they show, enabled only when their trigger allows it.
			_initializeButton.Visibility = _statusData.IsInitializing
				? ViewStates.Invisible
				: ViewStates.Visible;

			_refreshCacheButton.Text = Strings.RefreshCache;
			_refreshCacheButton.Enabled = _statusData.TriggerRefreshCache.IsEnabled;
			_refreshCacheButton.Visibility = _statusData.IsInitializing
				? ViewStates.Invisible
				: ViewStates.Visible;
		}

		private void UpdateSyncIcon(bool isSyncing)
		{
			// Syncing means full opacity plus the spin. Otherwise the animation is cleared and the
			// icon drops to half opacity.
			if (isSyncing)
			{
				_syncIndicatorImage.Alpha = 1f;
				if (_syncIndicatorImage.Animation == null)
				{
					_syncIndicatorImage.StartAnimation(_animation);
				}
			}
			else
			{
				_syncIndicatorImage.ClearAnimation();
				_syncIndicatorImage.Alpha = 0.5f;
			}
		}

		private void ReloginButton_Click(object sender, EventArgs e)
		{
			// The triggers are run with a null parameter. Each click simply forwards to the
			// matching trigger on _statusData.
			_statusData.TriggerRefreshLogin.Execute(null);
		}

		private void InitializeButton_Click(object sender, EventArgs e)
		{
			_statusData.TriggerInitialize.Execute(null);
		}

		private void RefreshCacheButton_Click(object sender, EventArgs e)
		{
			_statusData.TriggerRefreshCache.Execute(null);
		}

		private void SendDeviceLogsButton_Click(object sender, EventArgs e)
		{
			new BugReporter(_db, _dialogService, _loggerManager, _activityService, _touchApp).ShowDialog();
		}
	}
}
