/*
 * Wraps the Type of an Android Activity subclass so that a navigation target can be passed around
 * as a value.
 */
using System;
using Android.App;

namespace WelriVio.UI.Services
{
    public class NavigationLocation
    {
        private NavigationLocation()
        { }

        public Type Location { get; private set; }

        public static NavigationLocation FromActivity<T>() where T : Activity
        {
            return new NavigationLocation { Location = typeof(T) };
        }
    }
}
