/*
 * Base for the app's activities. OnCreate resolves the theme and navigation services, records the
 * activity as current, and chooses between the drawer icon and the up icon. When the app has a
 * navigation menu, SetContentView lays a hidden navigation view over the content; the home button
 * opens it and back closes it. Action menu items are kept in a list and the options menu is
 * rebuilt whenever one of them changes. StartActivityForResultAsync pairs each request code with a
 * TaskCompletionSource. Objects pass between activities through a static dictionary, keyed by an
 * id stored in the intent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using WelriVio.Framework;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Base of the app's activities: toolbar actions, the app's navigation menu behind the home
    /// button, and activities started for a result that carries an object.
    /// </summary>
    public class UmaActivity : AppCompatActivity, IDialogHandlerHost, IDialogActivity
    {
        /// <summary>
        /// The intent extra that holds the key into AsyncExtraData.
        /// </summary>
        private const string ExtraAsyncDataId = "ASYNC_EXTRA_DATA_ID";
        /// <summary>
        /// Request codes for StartActivityForResultAsync start here and go up by one for each call.
        /// </summary>
        private const int FirstAsyncRequestCode = 0x5000;

        /// <summary>
        /// Objects handed between activities in this process, by the id put in the intent.
        /// </summary>
        private static readonly Dictionary<int, object> AsyncExtraData = new Dictionary<int, object>();
        /// <summary>
        /// Ids start at 1, because GetIntExtra returns 0 when the extra is missing, and 0 therefore
        /// means no object.
        /// </summary>
        private static int _lastAsyncExtraDataId;

        /// <summary>
        /// The request intent is kept alongside its completion, so the request's object can be
        /// removed from the dictionary when the result arrives.
        /// </summary>
        private readonly Dictionary<int, (TaskCompletionSource<ActivityResultEventArgs> Completion, Intent Request)> _pendingResults = new Dictionary<int, (TaskCompletionSource<ActivityResultEventArgs>, Intent)>();
        private readonly List<ActionMenuItem> _actionMenuItems = new List<ActionMenuItem>();
        private int _nextRequestCode = FirstAsyncRequestCode;
        private IDialogHandler _dialogHandler;
        private INavigationService _navigationService;
        private StickyHeaderNavigationView _navigationView;
        private bool _homeAsDrawer;

        /// <summary>
        /// Whether the home button opens the app's navigation menu.
        /// </summary>
        public virtual bool ShowNavigationMenu => true;

        public virtual bool NavigationBackHandled => false;

        protected IThemeService ThemeService { get; private set; }

        public IDialogHandler DialogHandler
        {
            get
            {
                // Created on first use: the resolved dialog service if it is an IDialogHandler,
                // otherwise a new DialogService.
                if (_dialogHandler == null)
                    _dialogHandler = Resolver.TryResolve(out IDialogService dialogService) && dialogService is IDialogHandler handler ? handler : new DialogService(null);
                return _dialogHandler;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ThemeService = Resolver.TryResolve(out IThemeService themeService) ? themeService : new ThemeService();
            // If no navigation service is registered, the field stays null, and the ?. checks
            // below then treat the app as having no menu.
            Resolver.TryResolve(out _navigationService);
            // The activity is also set as current in OnResume, so the most recently resumed
            // activity is the current one.
            NavigationHelper.CurrentActivity = this;
            // The drawer icon is used only on the task root and only when an app menu exists; any
            // other activity shows the up arrow.
            if (ShowNavigationMenu && _navigationService?.HasAppMenu == true && IsTaskRoot)
                ShowHomeAsDrawerIcon();
            else
                ShowHomeAsUpIcon();
            RefreshToolbarColors();
        }

        protected override void OnResume()
        {
            base.OnResume();
            NavigationHelper.CurrentActivity = this;
        }

        /// <summary>
        /// An activity that implements INavigatedTo gets the navigation parameter (NAV_PARAM) and
        /// mode (NAV_MODE, New when missing) of the intent that started it, once created.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // A finishing activity is not given navigation data.
            if (!IsFinishing)
                RaiseNavigatedTo(Intent, null);
        }

        /// <summary>
        /// A running activity brought back with a new intent gets its parameter again, as a Refresh.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // The new intent replaces the old one, so later reads such as GetIntentAsyncExtraData
            // use it.
            Intent = intent;
            RaiseNavigatedTo(intent, Navigation.NavigationMode.Refresh);
        }

        private void RaiseNavigatedTo(Intent intent, Navigation.NavigationMode? mode)
        {
            if (!(this is Navigation.INavigatedTo navigatedTo))
                return;
            var parameter = intent?.GetStringExtra(NavigationHelper.ExtraNavigationParameter);
            // An explicit mode wins, such as Refresh from OnNewIntent. Otherwise the NAV_MODE
            // extra is used, and it falls back to New, so an intent without that extra gives New.
            var navigationMode = mode ?? (intent != null && intent.HasExtra(NavigationHelper.ExtraNavigationMode)
                ? (Navigation.NavigationMode)intent.GetIntExtra(NavigationHelper.ExtraNavigationMode, 0)
                : Navigation.NavigationMode.New);
            navigatedTo.OnNavigatedTo(new Navigation.NavigatedToArgs(navigationMode, parameter));
        }

        public override void SetContentView(int layoutResID)
        {
            // Layout ids are sent through the View overload, so layouts get the same
            // navigation-menu wrapping.
            SetContentView(LayoutInflater.Inflate(layoutResID, null));
        }

        public override void SetContentView(View view)
        {
            // Without an app menu, the content is set unchanged and _navigationView stays null.
            if (!ShowNavigationMenu || _navigationService?.HasAppMenu != true)
            {
                base.SetContentView(view);
                return;
            }

            // The navigation menu lies over the content, hidden until the home button opens it.
            var root = new FrameLayout(this);
            root.AddView(view, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            _navigationView = new StickyHeaderNavigationView(this) { Visibility = ViewStates.Gone };
            _navigationView.NavigationItemSelected += (sender, args) =>
            {
                // The menu closes before the click is handled; the result of the app menu's
                // OnClick decides whether the event counts as handled.
                CloseNavigationMenu();
                args.Handled = _navigationService.AppNavigationMenu.OnClick(args.MenuItem);
            };
            // It is added after the content, so the FrameLayout draws it on top.
            root.AddView(_navigationView, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            base.SetContentView(root);
        }

        protected void ShowHomeAsUpIcon()
        {
            _homeAsDrawer = false;
            // The up arrow is hidden on the task root, where there is nothing to go back to.
            SupportActionBar?.SetDisplayHomeAsUpEnabled(!IsTaskRoot);
        }

        protected void ShowHomeAsDrawerIcon()
        {
            // If no app menu is available, the flag is false and the home button acts as back.
            _homeAsDrawer = ShowNavigationMenu && _navigationService?.HasAppMenu == true;
            SupportActionBar?.SetDisplayHomeAsUpEnabled(_homeAsDrawer || !IsTaskRoot);
        }

        /// <summary>
        /// Paints the toolbar in the colors of the current branding.
        /// </summary>
        protected void RefreshToolbarColors()
        {
            if (ThemeService == null || SupportActionBar == null)
                return;
            SupportActionBar.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(ThemeService.GetBrandingColor(BrandElement.ToolbarBackgroundColor).ToUIColor()));
        }

        private void OpenNavigationMenu()
        {
            if (_navigationView == null)
                return;
            // The menu is cleared and rebuilt on every open, so it reflects the current state of
            // the app menu.
            _navigationView.Menu.Clear();
            _navigationService.AppNavigationMenu.OnCreateMenu(_navigationView);
            _navigationView.Visibility = ViewStates.Visible;
        }

        private void CloseNavigationMenu()
        {
            if (_navigationView != null)
                _navigationView.Visibility = ViewStates.Gone;
        }

        public override void OnBackPressed()
        {
            // While the navigation menu is open, back closes it instead of leaving the activity.
            if (_navigationView?.Visibility == ViewStates.Visible)
            {
                CloseNavigationMenu();
                return;
            }
            base.OnBackPressed();
        }

        /// <summary>
        /// The dialog fragment showing over this activity, if any.
        /// </summary>
        public AppCompatDialogFragment GetCurrentDialog()
        {
            // Takes the last of the fragments whose dialog is currently showing.
            return SupportFragmentManager.Fragments.OfType<AppCompatDialogFragment>().LastOrDefault(f => f.Dialog?.IsShowing == true);
        }

        #region Action menu

        public void AddActionMenuItem(ActionMenuItem menuItem)
        {
            _actionMenuItems.Add(menuItem);
            // Every property change invalidates the options menu, and OnPrepareOptionsMenu then
            // copies the new values onto the platform item.
            menuItem.PropertyChanged += ActionMenuItem_PropertyChanged;
            InvalidateOptionsMenu();
        }

        public void RemoveActionMenuItem(ActionMenuItem menuItem)
        {
            // Unsubscribing stops a removed item from invalidating the menu.
            menuItem.PropertyChanged -= ActionMenuItem_PropertyChanged;
            _actionMenuItems.Remove(menuItem);
            InvalidateOptionsMenu();
        }

        private void ActionMenuItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            InvalidateOptionsMenu();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Adds every action item, each with its own group, id and order.
            foreach (var actionMenuItem in _actionMenuItems)
                menu.Add(actionMenuItem);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            foreach (var actionMenuItem in _actionMenuItems)
                menu.FindItem(actionMenuItem.Id)?.SetProperties(actionMenuItem);
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // In drawer mode, home opens the navigation menu; otherwise it behaves like back.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                if (_homeAsDrawer)
                    OpenNavigationMenu();
                else
                    OnBackPressed();
                return true;
            }

            // Found by id; an item without OnSelected falls through to the base handling.
            var actionMenuItem = _actionMenuItems.Find(mi => mi.Id == item.ItemId);
            if (actionMenuItem?.OnSelected != null)
            {
                actionMenuItem.OnSelected(actionMenuItem, item);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #region Results with objects

        /// <summary>
        /// Starts the activity and completes with its result; the extra data is what the started
        /// activity reads with GetIntentAsyncExtraData.
        /// </summary>
        public Task<ActivityResultEventArgs> StartActivityForResultAsync(Intent intent, object extraData = null)
        {
            if (extraData != null)
                SetRequestAsyncExtraData(intent, extraData);
            // The code is unique within this activity instance. For example, the first call uses
            // 0x5000 and the next uses 0x5001.
            var requestCode = _nextRequestCode++;
            var completion = new TaskCompletionSource<ActivityResultEventArgs>();
            // Stored before the activity starts, so the result can always find its entry.
            _pendingResults[requestCode] = (completion, intent);
            StartActivityForResult(intent, requestCode);
            return completion.Task;
        }

        public Task<ActivityResultEventArgs> StartActivityForResultAsync(Intent intent, params object[] extraData)
        {
            // The whole array is passed as one object, so the started activity reads an object[].
            return StartActivityForResultAsync(intent, (object)extraData);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Unknown request codes are left to the base handling.
            if (_pendingResults.TryGetValue(requestCode, out var pending))
            {
                _pendingResults.Remove(requestCode);
                // Removes the request's object from the static dictionary once a result comes
                // back; the returned value is not needed.
                TakeAsyncExtraData(pending.Request);
                // The result's object is taken out of the dictionary with the result intent, so it
                // can be read only once.
                pending.Completion.TrySetResult(new ActivityResultEventArgs(resultCode, data, data == null ? null : TakeAsyncExtraData(data)));
            }
        }

        /// <summary>
        /// The object the starter of this activity passed with StartActivityForResultAsync.
        /// </summary>
        protected object GetIntentAsyncExtraData()
        {
            // Reading does not remove the entry, so the started activity can read its object more
            // than once.
            var id = Intent?.GetIntExtra(ExtraAsyncDataId, 0) ?? 0;
            lock (AsyncExtraData)
                return AsyncExtraData.TryGetValue(id, out var data) ? data : null;
        }

        /// <summary>
        /// Hands an object back with the result intent of this activity.
        /// </summary>
        protected void SetResultAsyncExtraData(Intent resultIntent, object data)
        {
            PutAsyncExtraData(resultIntent, data);
        }

        /// <summary>
        /// Replaces the object carried by a request intent.
        /// </summary>
        protected void SetRequestAsyncExtraData(Intent intent, object data)
        {
            PutAsyncExtraData(intent, data);
        }

        private static void PutAsyncExtraData(Intent intent, object data)
        {
            lock (AsyncExtraData)
            {
                // An id already in the intent is reused, so a second call replaces the object
                // instead of adding a new entry.
                var id = intent.GetIntExtra(ExtraAsyncDataId, 0);
                if (id == 0)
                {
                    id = ++_lastAsyncExtraDataId;
                    intent.PutExtra(ExtraAsyncDataId, id);
                }
                AsyncExtraData[id] = data;
            }
        }

        private static object TakeAsyncExtraData(Intent intent)
        {
            // Taking removes the entry, so a second take of the same intent returns null.
            var id = intent.GetIntExtra(ExtraAsyncDataId, 0);
            lock (AsyncExtraData)
            {
                if (!AsyncExtraData.TryGetValue(id, out var data))
                    return null;
                AsyncExtraData.Remove(id);
                return data;
            }
        }

        #endregion
    }
}
