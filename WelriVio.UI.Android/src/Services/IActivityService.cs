/*
 * Exposes the current Android activity, plus events that each carry an Activity at points such as
 * creation, pausing, resuming and restarting.
 */
using System;
using Android.App;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// A small service for getting current activities.
    /// </summary>
    public interface IActivityService
    {
        Activity CurrentActivity { get; }

        event EventHandler<Activity> ActivityRestarted;
        event EventHandler<Activity> ActivityResumed;
        event EventHandler<Activity> NewActivityStarted;
        event EventHandler<Activity> ActivityCreated;
        event EventHandler<Activity> ActivityPaused;
        event EventHandler<Activity> ActivityResumedFromBackgrounding;
    }
}
