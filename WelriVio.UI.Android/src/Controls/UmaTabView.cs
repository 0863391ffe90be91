/*
 * Base fragment for a single tab. When it attaches, it checks that it is hosted by a
 * UmaTabContainer or a UmaTabActivity. The view a subclass returns from OnCreateTabView is wrapped
 * in a FrameLayout that fills its parent. Action menu items registered through AddActionMenuItem
 * are added to the options menu, updated from their own properties before each display, and
 * dispatched by id on selection. Any property change on an item makes the hosting activity rebuild
 * its menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Helpers;

namespace WelriVio.UI.Controls
{
    [Obsolete("This class will be removed in the next version of Uma.Framework. Use UmaMenuActivity and FragmentHelper.CreateView for creating tabs instead.")]
    public class UmaTabView : Fragment
    {
        private readonly List<ActionMenuItem> _actionMenuItems = new List<ActionMenuItem>();

        /// <summary>
        /// Hides the base Activity with the UmaActivity type; the cast throws if the host is
        /// another kind of activity.
        /// </summary>
        protected UmaActivity Activity => (UmaActivity)base.Activity;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            if (!(ParentFragment is UmaTabContainer) && !(base.Activity is UmaTabActivity))
            {
                throw new NotSupportedException("UmaTabView can only be used within a UmaTabActivity or UmaTabContainer");
            }
        }

        public sealed override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var fragmentView = new FrameLayout(Context);
            fragmentView.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            View tabView = OnCreateTabView(inflater, fragmentView, savedInstanceState);

            if (tabView != null)
            {
                // Skips adding when the subclass returned the container itself or already attached
                // its view as the first child, since adding a view that has a parent throws.
                if (tabView != fragmentView && (fragmentView.ChildCount == 0 || fragmentView.GetChildAt(0) != tabView))
                {
                    fragmentView.AddView(tabView);
                }
            }

            return fragmentView;
        }

        /// <summary>
        /// Default implementation for compability reasons
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public virtual View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Returning null leaves the tab with an empty frame.
            return null;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // We cannot cache a menu since it should always correspond to current fragment
            _actionMenuItems.ForEach(actionMenuItem =>
            {
                menu.Add(actionMenuItem);
                actionMenuItem.PropertyChanged += ActionMenuItem_PropertyChanged;
            });
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            foreach (var actionMenuItem in _actionMenuItems)
            {
                var platformMenuItem = menu.FindItem(actionMenuItem.Id);
                // Items not present in this menu are skipped.
                if (platformMenuItem == null) continue;

                platformMenuItem.SetProperties(actionMenuItem);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var actionMenuItem = _actionMenuItems.Find(mi => mi.Id == item.ItemId);
            // Returns false for unknown ids or items without a handler, leaving the selection to
            // other handlers.
            if (actionMenuItem?.OnSelected != null)
            {
                actionMenuItem.OnSelected(actionMenuItem, item);

                return true;
            }

            return false;
        }

        public void AddActionMenuItem(ActionMenuItem menuItem)
        {
            _actionMenuItems.Add(menuItem);
            // Marks this fragment as contributing to the options menu so OnCreateOptionsMenu gets
            // called for it.
            HasOptionsMenu = true;
        }

        private void ActionMenuItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Recreating the menu makes OnPrepareOptionsMenu copy the changed properties onto the
            // platform items.
            Activity?.InvalidateOptionsMenu();
        }
    }
}
