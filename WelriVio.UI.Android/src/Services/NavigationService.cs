/*
 * Wraps Android activity starts behind generic navigation calls. Each NavigateTo and
 * NavigateToRoot overload reduces to one private Start call, which carries the target activity
 * type, an optional parameter object and launch flags. Start serializes the parameter into a
 * string extra and marks the navigation mode as new. It launches from the current activity when
 * one is known, and otherwise from the application context as a new task. Back navigation finishes
 * the current activity, and it is reported as possible only when that activity is not the root of
 * its task.
 */
using System;
using Android.App;
using Android.Content;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Navigation;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// Starts the app's activities from the current one, with the navigation parameter in the intent.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private readonly ActivityService _activityService;

        public NavigationService(Application application)
        {
            _activityService = new ActivityService(application);
        }

        /// <summary>
        /// Prefers the activity tracked by the ActivityService and falls back to the one
        /// NavigationHelper holds, so it is null only when neither has one.
        /// </summary>
        public Activity CurrentActivity => _activityService.CurrentActivity ?? NavigationHelper.CurrentActivity;

        public INavigationMenu AppNavigationMenu { get; set; }

        public bool HasAppMenu => AppNavigationMenu != null;

        public void SetAppMenu<T>() where T : INavigationMenu, new()
        {
            AppNavigationMenu = new T();
        }

        public void NavigateTo<TActivity>() where TActivity : Activity
        {
            Start(typeof(TActivity), null, 0);
        }

        public void NavigateTo<TActivity, TNavParam>(TNavParam navParam) where TActivity : Activity where TNavParam : class
        {
            Start(typeof(TActivity), navParam, 0);
        }

        public void NavigateTo<TNavParam>(NavigationLocation location, TNavParam navParam) where TNavParam : class
        {
            Start(location.Location, navParam, 0);
        }

        public void NavigateToRoot<TActivity>() where TActivity : Activity
        {
            // NewTask together with ClearTask empties the existing task, so the started activity
            // becomes its root.
            Start(typeof(TActivity), null, ActivityFlags.NewTask | ActivityFlags.ClearTask);
        }

        public void NavigateToRoot<TActivity, TNavParam>(TNavParam navParam) where TActivity : Activity where TNavParam : class
        {
            Start(typeof(TActivity), navParam, ActivityFlags.NewTask | ActivityFlags.ClearTask);
        }

        public bool CanNavigateBack()
        {
            var activity = CurrentActivity;
            return activity != null && !activity.IsTaskRoot;
        }

        public void NavigateBack()
        {
            CurrentActivity?.Finish();
        }

        private void Start(Type activityType, object navParam, ActivityFlags flags)
        {
            var intent = new Intent(Application.Context, activityType);
            intent.AddFlags(flags);
            if (navParam != null)
            {
                // A NavigationParameter is serialized directly. Any other type needs a public
                // parameterless ToNavigationParameter method that returns a string, which is found
                // by reflection; otherwise the call throws.
                var serialized = navParam is NavigationParameter parameter
                    ? parameter.ToNavigationParameter()
                    : (string)navParam.GetType().GetMethod(nameof(NavigationParameter.ToNavigationParameter), Type.EmptyTypes).Invoke(navParam, null);
                intent.PutExtra(NavigationHelper.ExtraNavigationParameter, serialized);
                intent.PutExtra(NavigationHelper.ExtraNavigationMode, (int)NavigationMode.New);
            }

            var current = CurrentActivity;
            if (current != null)
            {
                current.StartActivity(intent);
            }
            else
            {
                // Starting an activity from a non-activity context needs the NewTask flag.
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
        }
    }
}
