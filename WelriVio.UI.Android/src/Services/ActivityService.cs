using System;
using Android.Runtime;
using Android.App;
using Android.OS;
using Java.Lang;
using Android.Content;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// Registers itself with the application to follow activity lifecycle and expose the current
    /// activity.
    /// </summary>
    public class ActivityService : Java.Lang.Object, Application.IActivityLifecycleCallbacks, IActivityService
    {
        private Application _application;
        /// <summary>
        /// Weak references so the service never keeps a destroyed activity or its intent alive.
        /// </summary>
        private WeakReference<Activity> _currentActivity;
        private WeakReference<Intent> _currentIntent;
        private bool _activityRecreated;
        private bool _activityPaused;

        public ActivityService(Application application)
        {
            _application = application;
            application.RegisterActivityLifecycleCallbacks(this);
        }

        /// Gets the current <see cref="Activity" />.
        public Activity CurrentActivity => GetCurrentActivity();

        /// An <see cref="Activity"/> was just resumed.
        public event EventHandler<Activity> ActivityResumed;

        /// An <see cref="Activity"/> was just restarted.
        public event EventHandler<Activity> ActivityRestarted;

        /// An <see cref="Activity"/> was just started with a different intent.
        public event EventHandler<Activity> NewActivityStarted;

        /// A new <see cref="Activity"/> was just created.
        public event EventHandler<Activity> ActivityCreated;

        /// An <see cref="Activity"/> was just paused.
        public event EventHandler<Activity> ActivityPaused;

        /// An <see cref="Activity"/> was just resumed in the onResume lifecycle.
        public event EventHandler<Activity> ActivityResumedFromBackgrounding;

        /// Gets the current <see cref="Activity" />.
        private Activity GetCurrentActivity()
		{
            // A finishing activity is reported as no current activity.
            return _currentActivity != null && _currentActivity.TryGetTarget(out Activity activity) && !activity.IsFinishing
                ? activity
                : null;
        }

        /// Called when an <see cref="Activity"/> is created.
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
			_currentActivity = new WeakReference<Activity>(activity);

			Intent intent = null;

			_currentIntent?.TryGetTarget(out intent);

			// Same intent as the last started activity means the activity was recreated, such as
			// on a configuration change.
			if (intent == activity.Intent)
				_activityRecreated = true;

			ActivityCreated?.Invoke(this, activity);
		}

        /// Called when an <see cref="Activity"/> is destroyed.
        public void OnActivityDestroyed(Activity activity)
		{
            // Only clears when the destroyed activity is the current one, so destroying an older
            // activity leaves a newer one in place.
            if (Equals(GetCurrentActivity(), activity))
            {
                _currentActivity = null;
            }
        }

        /// Called when an <see cref="Activity"/> is paused.
        public void OnActivityPaused(Activity activity)
        {
            _activityPaused = true;
            ActivityPaused?.Invoke(this, activity);
        }

        /// Called when an <see cref="Activity"/> is resumed.
        public void OnActivityResumed(Activity activity)
        {
            // Picks up the resumed activity when none is tracked, such as after the current one
            // was destroyed.
            if (GetCurrentActivity() == null)
            {
                _currentActivity = new WeakReference<Activity>(activity);
            }
            // Fires the backgrounding event only after a pause, then clears the flag so it fires
            // once.
            if (_activityPaused)
            {
                ActivityResumedFromBackgrounding?.Invoke(this, activity);
                _activityPaused = false;
            }
            ActivityResumed?.Invoke(this, activity);
        }

        /// Called when an <see cref="Activity"/> saves its instance state.
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        /// Called when an <see cref="Activity"/> is started.
        public void OnActivityStarted(Activity activity)
        {
            if (_activityRecreated)
            {
                OnActivityRecreated(activity);
                // A recreation resets pause state, so the following resume is not reported as
                // coming from the background.
                _activityPaused = false;
                _activityRecreated = false;
            }
            else
            {
                Intent intent = null;

                _currentIntent?.TryGetTarget(out intent);

                if (intent != activity.Intent)
                    NewActivityStarted?.Invoke(this, activity);
            }

            // Stored so the next create or start can compare against this intent.
            _currentIntent = new WeakReference<Intent>(activity.Intent);
        }

        /// Called when an <see cref="Activity"/> is stopped.
        public void OnActivityStopped(Activity activity)
        {
        }

        /// Called by the OnActivityStarted of the lifecycle listener when the same <see cref="Activity"/> was enabled last.
        private void OnActivityRecreated(Activity activity)
        {
            ActivityRestarted?.Invoke(this, activity);
        }

        protected override void Dispose(bool disposing)
        {
			if (_application != null)
			{
                _application.UnregisterActivityLifecycleCallbacks(this);
                _application = null;
			}

			_currentActivity = null;

            base.Dispose(disposing);
        }
    }
}
