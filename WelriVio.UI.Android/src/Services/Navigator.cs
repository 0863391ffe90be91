/*
 * Carries out page navigation by starting, finishing and reordering Android activities. The
 * registered lifecycle callbacks record each created activity and drop each destroyed one, keeping
 * a list from oldest to newest. Each navigation call first finds the activity type for a page
 * name, either from the registry or by scanning the loaded assemblies for [Page]. It then builds
 * an intent with the parameter and mode extras and starts it from the newest live activity. The
 * back calls finish activities in that list from the top down.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using WelriVio.UI.Helpers;
using WelriVio.UI.Navigation;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// The portable code's navigator (INavigator of WelriVio.UI) on Android: a page location is the
    /// activity marked [Page(name)] (or registered with RegisterPage); the parameter string and the
    /// mode travel in the intent (NAV_PARAM, NAV_MODE) to the activity's INavigatedTo. The stack of
    /// open activities is followed through the application's lifecycle callbacks.
    /// </summary>
    public class Navigator : Java.Lang.Object, INavigator, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Page name to activity type, shared by all navigators and compared without regard to
        /// case; it is filled by RegisterPage and by the assembly scan in PageType.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Type> Pages = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Weak references, so the list never keeps a closed activity alive; every access takes a
        /// lock on the list itself.
        /// </summary>
        private readonly List<WeakReference<Activity>> _stack = new List<WeakReference<Activity>>();

        public Navigator(Application application)
        {
            // Without this registration the stack stays empty, and Current then relies on
            // NavigationHelper.CurrentActivity alone.
            application.RegisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// The activity shown for a page name, where no [Page] attribute names it.
        /// </summary>
        public static void RegisterPage(string pageName, Type activityType)
        {
            Pages[pageName] = activityType;
        }

        /// <summary>
        /// A snapshot, oldest first, of the activities still live. It is taken under the lock, so
        /// the callers can finish activities from it without changing the list as they go.
        /// </summary>
        private IReadOnlyList<Activity> Stack
        {
            get
            {
                lock (_stack)
                {
                    // Prunes entries whose activity was collected, is finishing or is destroyed,
                    // so the finishing done by the back calls shows up at once.
                    _stack.RemoveAll(r => !r.TryGetTarget(out var a) || a.IsFinishing || a.IsDestroyed);
                    return _stack.Select(r => r.TryGetTarget(out var a) ? a : null).Where(a => a != null).ToList();
                }
            }
        }

        /// <summary>
        /// The newest tracked activity, or NavigationHelper's current activity when none is
        /// tracked.
        /// </summary>
        private Activity Current => Stack.LastOrDefault() ?? NavigationHelper.CurrentActivity;

        public Task<bool> NavigateToAsync(WelriVio.UI.Navigation.NavigationLocation location, string parameter, NavigationMode navigationMode = NavigationMode.Forward)
        {
            return Task.FromResult(Start(location, parameter, navigationMode, 0));
        }

        public Task<bool> NavigateToRootAsync(WelriVio.UI.Navigation.NavigationLocation location, string parameter, NavigationMode navigationMode = NavigationMode.Forward)
        {
            // NewTask with ClearTask removes the existing task's activities, so the page becomes
            // the only and root screen.
            return Task.FromResult(Start(location, parameter, navigationMode, ActivityFlags.NewTask | ActivityFlags.ClearTask));
        }

        /// <summary>
        /// The page opens on top of the root screen: the screens in between are closed.
        /// </summary>
        public async Task<bool> NavigateFromRootAsync(WelriVio.UI.Navigation.NavigationLocation location, string parameter, NavigationMode navigationMode = NavigationMode.Forward)
        {
            var type = PageType(location);
            if (type == null)
                return false;
            // The page type is resolved before this call, so an unknown page leaves the open
            // screens as they are.
            await NavigateBackToRootAsync();
            return Start(type, parameter, navigationMode, 0);
        }

        public Task<bool> NavigateBackToRootAsync()
        {
            var stack = Stack;
            // Finishes every activity except the oldest, newest first: with [A, B, C], C and then
            // B are closed and the result is true; with only [A] it is false.
            foreach (var activity in stack.Skip(1).Reverse())
                activity.Finish();
            return Task.FromResult(stack.Count > 1);
        }

        public bool CanNavigateBack()
        {
            var current = Current;
            // True when more than one screen is tracked, or when the current one is not its task's
            // root and so has screens beneath it.
            return current != null && (Stack.Count > 1 || !current.IsTaskRoot);
        }

        public Task<bool> NavigateBackAsync()
        {
            var current = Current;
            if (current == null)
                return Task.FromResult(false);
            current.Finish();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Closes the screens above the newest one showing the page; false when none does.
        /// </summary>
        public Task<bool> NavigateBackToPageAsync(string pageName, NavigationMode navigationMode)
        {
            var stack = Stack;
            // The newest match wins: with [A, B, C, B] and "B", index is 3 and nothing is closed;
            // with [A, B, C] it is 1 and C is finished.
            var index = stack.ToList().FindLastIndex(a => string.Equals(PageName(a.GetType()), pageName, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                return Task.FromResult(false);
            foreach (var activity in stack.Skip(index + 1).Reverse())
                activity.Finish();
            return Task.FromResult(true);
        }

        public Task<bool> NavigateToUrlAsync(string url)
        {
            if (string.IsNullOrEmpty(url))
                return Task.FromResult(false);
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            StartIntent(intent);
            return Task.FromResult(true);
        }

        private bool Start(WelriVio.UI.Navigation.NavigationLocation location, string parameter, NavigationMode navigationMode, ActivityFlags flags)
        {
            var type = PageType(location);
            return type != null && Start(type, parameter, navigationMode, flags);
        }

        private bool Start(Type activityType, string parameter, NavigationMode navigationMode, ActivityFlags flags)
        {
            var intent = new Intent(Application.Context, activityType);
            intent.AddFlags(flags);
            // A new screen gets New; Refresh asks the screen on top, when it is the same page, to
            // reload with the parameter.
            var current = Current;
            // Refresh holds only when the top screen is the same activity type. SingleTop then
            // sends the intent back to that screen instead of opening a second copy. Every other
            // case, Forward included, goes out as New.
            if (navigationMode == NavigationMode.Refresh && current?.GetType() == activityType)
                intent.AddFlags(ActivityFlags.SingleTop);
            else
                navigationMode = NavigationMode.New;
            if (parameter != null)
                intent.PutExtra(NavigationHelper.ExtraNavigationParameter, parameter);
            intent.PutExtra(NavigationHelper.ExtraNavigationMode, (int)navigationMode);
            StartIntent(intent);
            return true;
        }

        private void StartIntent(Intent intent)
        {
            // Starting from an activity keeps the new screen in that activity's task.
            var current = Current;
            if (current != null)
            {
                current.StartActivity(intent);
            }
            else
            {
                // Android requires NewTask when an activity is started from a context that is not
                // an activity.
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
        }

        private static Type PageType(WelriVio.UI.Navigation.NavigationLocation location)
        {
            if (!(location is PageLocation page) || string.IsNullOrEmpty(page.Name))
                return null;
            // A cached type skips the scan; PageLocation names are the only ones resolved.
            if (Pages.TryGetValue(page.Name, out var type))
                return type;
            // The first non-abstract Activity subclass whose [Page] name matches is taken.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // An assembly that partly fails to load still offers the types that did load.
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var t in types)
                {
                    if (typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(PageName(t), page.Name, StringComparison.OrdinalIgnoreCase))
                        return Pages.GetOrAdd(page.Name, t);
                }
            }
            return null;
        }

        private static string PageName(Type type) => type.GetCustomAttribute<PageAttribute>()?.PageName;

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            lock (_stack)
                _stack.Add(new WeakReference<Activity>(activity));
        }

        public void OnActivityDestroyed(Activity activity)
        {
            // Also drops references that were already collected.
            lock (_stack)
                _stack.RemoveAll(r => !r.TryGetTarget(out var a) || a == activity);
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
