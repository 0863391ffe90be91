/*
 * Helpers that drive an activity's UI by content description. A recursive search locates a view by
 * its description, and InvokeCommand uses that search to find a command's field view and click its
 * first clickable child.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Utils
{
    using WelriVio.UI;
    using WelriVio.UI.Controls;
    using WelriVio.UI.Model;
    using WelriVio.UI.Services;
    using Resource = Weltador.Mobile.MWorkOrder.Resource;

    public static class ActivityExtensions
    {
        /// <summary>
        /// Depth-first search: the root is checked before its children, children are visited in
        /// index order, and the first match wins. Returns null when nothing matches, and a null
        /// contentDescription throws on Equals.
        /// </summary>
        public static Android.Views.View FindViewWithContentDescription(this UmaActivity activity, Android.Views.View rootView,
        string contentDescription)
        {
            if (contentDescription.Equals(rootView.ContentDescription))
            {
                return rootView;
            }

            if (!(rootView is Android.Views.ViewGroup viewGroup))
            {
                return null;
            }

            for (var i = 0; i < viewGroup.ChildCount; i++)
            {
                var child = FindViewWithContentDescription(activity, viewGroup.GetChildAt(i), contentDescription);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// For a commandName such as "Save", this searches main_container for "Field_Save". The
        /// match must be a ContentView whose Content is a ViewGroup. Returns false when any of that
        /// is missing or when no child is clickable; otherwise it clicks only the first clickable
        /// child.
        /// </summary>
        public static bool InvokeCommand(this UmaActivity activity, string commandName)
        {
            var button = (activity.FindViewWithContentDescription(activity.FindViewById(Resource.Id.main_container),
                $"Field_{commandName}") as ContentView)?.Content as Android.Views.ViewGroup;

            if (!(button is Android.Views.ViewGroup viewGroup))
            {
                return false;
            }
            if (button != null && viewGroup.ChildCount > 0)
            {
                for (var i = 0; i < viewGroup.ChildCount; i++)
                {
                    if (viewGroup.GetChildAt(i).Clickable)
                    {
                        viewGroup.GetChildAt(i).CallOnClick();
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
