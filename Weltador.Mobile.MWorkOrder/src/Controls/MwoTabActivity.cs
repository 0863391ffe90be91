/*
 * Hosts a tabbed screen whose tabs are built asynchronously by subclasses and keeps the header in
 * step with how many tabs exist. OnCreate takes the pager's adapter and the tab strip, reads any
 * saved tab index, and starts InitializeTabs. InitializeTabs sets _initializing so the AddTab
 * overrides skip their per-tab refresh, awaits SetupTabsAsync, and then refreshes the adapter and
 * header once. It then restores the saved selection and, if a reattached tab has unsaved changes,
 * applies the disabled tab state again. UpdateHeader hides the tab strip when there is exactly one
 * tab and shows that tab's title in its place.
 */
using WelriVio.UI.Controls;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Utils;
using Android.App;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Widget;
using Fragment = Android.Support.V4.App.Fragment;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    [Activity]
    public abstract class MwoTabActivity : UmaTabActivity
    {
        /// <summary>
        /// Subclasses add their tabs here through AddTab. It takes the place of SetupTabs, which is
        /// sealed and empty below, and runs inside InitializeTabs while header refreshes are held
        /// back.
        /// </summary>
        public abstract Task SetupTabsAsync();

        /// <summary>
        /// Titles in the order tabs were added through the AddTab methods below; UpdateHeader reads
        /// the first entry when the adapter holds exactly one tab.
        /// </summary>
        readonly List<string> _tabTitles = new List<string>();

        /// <summary>
        /// With a single tab the header shows that tab's own title, so the value is only stored
        /// here; UpdateHeader applies it once there is more than one tab.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                if (TabCount > 1)
                {
                    base.Title = _title;
                }
            }
        }

        private AndroidX.Fragment.App.FragmentPagerAdapter _pagerAdapter;
        private TabLayout _tabLayout;
        private string _title;
        /// <summary>
        /// True while InitializeTabs runs, which makes AddTab skip its own adapter refresh and
        /// header update.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// Set by OnAttachFragment when a reattached tab reports unsaved changes; read by
        /// InitializeTabs after the tabs are rebuilt.
        /// </summary>
        private bool _reDisableTabs;


        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var pagerContainer = FindViewById<UmaTabPager>(Resource.Id.viewPagerContainer);
            _pagerAdapter = (AndroidX.Fragment.App.FragmentPagerAdapter)pagerContainer.Adapter;
            _tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);

            // -1 means nothing was saved, and InitializeTabs then leaves the default selection
            // alone.
            var previousSelectedTab = savedInstanceState?.GetInt("SELECTED_TAB_INDEX", -1) ?? -1;

            // Tab setup starts on the UI thread. Errors surface through PropagateErrors rather than
            // being lost in the discarded task.
            InitializeTabs(previousSelectedTab).PropagateErrors();
            _tabLayout.TabSelected += (sender, e) => OnTabSelected(e.Tab);
        }

        public override void OnAttachFragment(AndroidX.Fragment.App.Fragment fragment)
        {
            base.OnAttachFragment(fragment);
            if ((fragment as EditableTab)?.HasChanges ?? false)
            {
                _reDisableTabs = true;
            }
        }

        protected virtual void OnTabSelected(TabLayout.Tab tab)
        {
        }

        protected override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt("SELECTED_TAB_INDEX", SelectedIndex);
        }

        protected async Task InitializeTabs(int previousSelectedTab)
        {
            _initializing = true;
            await SetupTabsAsync();
            _pagerAdapter.NotifyDataSetChanged();
            UpdateHeader();
            if (previousSelectedTab >= 0)
            {
                // A saved index is restored only if it is still in range; for example, a saved 3
                // with two tabs is ignored.
                if (previousSelectedTab < TabCount)
                {
                    SelectedIndex = previousSelectedTab;
                }

                if (_reDisableTabs)
                {
                    // Setting true and then false runs the TabsEnabled setter with false after the
                    // rebuild, so the tabs stay locked while a tab holds changes.
                    TabsEnabled = true;
                    TabsEnabled = false;
                }
            }

            _initializing = false;
        }

        /// <summary>
        /// Sealed and empty so the base class's synchronous tab setup adds nothing; tabs come from
        /// SetupTabsAsync.
        /// </summary>
        public override sealed void SetupTabs()
        {
        }

        public new void AddTab<T>(string title, int icon = 0) where T : UmaTabView, new()
        {
            base.AddTab<T>(title, icon);
            _tabTitles.Add(title);
            if (!_initializing)
            {
                _pagerAdapter.NotifyDataSetChanged();
                UpdateHeader();
            }
        }

        public new void AddTab<T, TP>(string title, int icon = 0) where T : UmaTabView, new()
            where TP : WelriVio.UI.NavigationParameter<TP>
        {
            // Added immediately, so when called during setup the tab is included in the
            // batched refresh in InitializeTabs.
            base.AddTab<T, TP>(title, icon);
            _tabTitles.Add(title);
            if (!_initializing)
            {
                _pagerAdapter.NotifyDataSetChanged();
                UpdateHeader();
            }
        }

        protected void UpdateHeader()
        {
            // Zero tabs falls into the else branch, which shows the strip and _title. Title
            // changes are posted with RunOnUiThread because this can run after the await in
            // InitializeTabs.
            if (_pagerAdapter.Count == 1)
            {
                _tabLayout.Visibility = Android.Views.ViewStates.Gone;
                RunOnUiThread(() => base.Title = _tabTitles[0]);
            }
            else
            {
                _tabLayout.Visibility = Android.Views.ViewStates.Visible;
                RunOnUiThread(() => base.Title = _title);
            }
        }
    }
}
