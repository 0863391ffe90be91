using Android.App;
using AndroidX.Fragment.App;
using System;

namespace WelriVio.UI.Helpers
{
    /// <summary>
    /// Static class with helpers for dealing with Fragments
    /// </summary>
    public static class FragmentHelper
    {
        /// <summary>
        /// Checks if the query class is supported by Android Support Fragment Manager
        /// </summary>
        /// <param name="queryType">the class of interest to check if it is supported</param>
        /// <returns></returns>
        public static bool IsOfSupportFragmentType(Type queryType)
        {
            // A null type is never a fragment.
            if (queryType == null)
                return false;
            // IsSubclassOf is strict, so the AndroidX Fragment type itself returns false. Platform
            // fragments do not match.
            return queryType.IsSubclassOf(typeof(AndroidX.Fragment.App.Fragment));
        }

        /// <summary>
        /// Checks if the query class is supported by standard Android Fragment Manager
        /// </summary>
        /// <param name="queryType">the class of interest to check if it is supported</param>
        /// <returns></returns>
        public static bool IsOfFragmentType(Type queryType)
        {
            if (queryType == null)
                return false;
            // Only platform fragment subclasses match. AndroidX fragments belong to a separate
            // hierarchy and return false.
            return queryType.IsSubclassOf(typeof(global::Android.App.Fragment));
        }
    }
}
