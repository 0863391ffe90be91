using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using WelriVio.UI.Helpers;
using TabLayout = Android.Support.Design.Widget.TabLayout;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// An activity whose screen is a row of tabs over a pager of UmaTabView fragments. The tabs are
    /// added in SetupTabs; a tab added with a navigation parameter type gets the activity's
    /// parameter in its arguments.
    /// </summary>
    public abstract class UmaTabActivity : UmaActivity
    {
        private TabsAdapter _pagerAdapter;
        private TabLayout _tabLayout;
        private UmaTabPager _tabPager;
        private LinearLayout _headerButtonPanel;

        /// <summary>
        /// Adds the tabs; runs in OnCreate before the pager shows them.
        /// </summary>
        public abstract void SetupTabs();

        public int TabCount => _pagerAdapter.Count;

        protected TabLayout TabLayout => _tabLayout;

        public int SelectedIndex
        {
            get => _tabPager.CurrentItem;
            set => _tabPager.SetCurrentItem(value, false);
        }

        /// <summary>
        /// While false only the selected tab can be seen.
        /// </summary>
        public bool TabsEnabled
        {
            get => _tabPager?.PagingEnabled ?? true;
            set
            {
                if (_tabPager == null || _tabPager.PagingEnabled == value)
                    return;
                _tabPager.PagingEnabled = value;
                for (int i = 0; i < _tabLayout.TabCount; i++)
                {
                    var tabView = _tabLayout.GetTabAt(i).View;
                    tabView.Clickable = value;
                    tabView.Enabled = value || i == SelectedIndex;
                }
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.tab_activity);
            _tabPager = FindViewById<UmaTabPager>(Resource.Id.viewPagerContainer);
            _tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            _pagerAdapter = new TabsAdapter(SupportFragmentManager);
            if (_headerButtonPanel != null)
                ((ViewGroup)_tabPager.Parent).AddView(_headerButtonPanel, ((ViewGroup)_tabPager.Parent).IndexOfChild(_tabPager));
            SetupTabs();
            _tabPager.Adapter = _pagerAdapter;
            _tabLayout.SetupWithViewPager(_tabPager);
        }

        public void AddTab<T>(string title, int icon = 0) where T : UmaTabView, new()
        {
            _pagerAdapter.AddTab(typeof(T), title, icon, null, null);
        }

        public void AddTab<T>(string title, int icon, Action<T> onCreate) where T : UmaTabView, new()
        {
            _pagerAdapter.AddTab(typeof(T), title, icon, null, fragment => onCreate?.Invoke((T)fragment));
        }

        /// <summary>
        /// The tab gets the activity's navigation parameter of type TP in its arguments.
        /// </summary>
        public void AddTab<T, TP>(string title, int icon = 0) where T : UmaTabView, new() where TP : NavigationParameter<TP>
        {
            var arguments = new Bundle();
            NavigationHelper.SetNavigationParameter(arguments, NavigationHelper.GetNavigationParameter<TP>(Intent));
            _pagerAdapter.AddTab(typeof(T), title, icon, arguments, null);
        }

        public void ClearTabs()
        {
            _pagerAdapter.ClearTabs();
        }

        public void SetTabTitle<T>(string title) where T : UmaTabView
        {
            var position = _pagerAdapter.IndexOf(typeof(T));
            if (position < 0)
                return;
            _pagerAdapter.SetTitle(position, title);
            _tabLayout.GetTabAt(position)?.SetText(title);
        }

        public T GetTab<T>() where T : UmaTabView
        {
            var position = _pagerAdapter.IndexOf(typeof(T));
            return position < 0 ? null : (T)_pagerAdapter.GetItem(position);
        }

        /// <summary>
        /// Called before OnCreate, the panel is kept and shown above the pager once it exists.
        /// </summary>
        public void SetHeaderButtonPanel<T>(HeaderButtonPanel<T> headerButtonPanel) where T : struct
        {
            var parent = (ViewGroup)_tabPager?.Parent;
            if (_headerButtonPanel != null)
                parent?.RemoveView(_headerButtonPanel);
            _headerButtonPanel = headerButtonPanel;
            if (_headerButtonPanel != null)
                parent?.AddView(_headerButtonPanel, parent.IndexOfChild(_tabPager));
        }

        /// <summary>
        /// Pages of the tabs; it passes as the Support library's pager adapter too.
        /// </summary>
        private sealed class TabsAdapter : Android.Support.V4.App.FragmentPagerAdapter
        {
            private readonly List<TabInfo> _tabs = new List<TabInfo>();

            public TabsAdapter(FragmentManager fragmentManager) : base(fragmentManager)
            {
            }

            public override int Count => _tabs.Count;

            public void AddTab(Type type, string title, int icon, Bundle arguments, Action<object> onCreate)
            {
                _tabs.Add(new TabInfo { TabType = type, Title = title, Icon = icon, TabArgument = arguments, OnCreate = onCreate });
                NotifyDataSetChanged();
            }

            public void ClearTabs()
            {
                _tabs.Clear();
                NotifyDataSetChanged();
            }

            public int IndexOf(Type type) => _tabs.FindIndex(t => t.TabType == type);

            public void SetTitle(int position, string title) => _tabs[position].Title = title;

            public override Fragment GetItem(int position)
            {
                var tab = _tabs[position];
                if (tab.Fragment == null)
                {
                    tab.Fragment = (Fragment)Activator.CreateInstance(tab.TabType);
                    if (tab.TabArgument != null)
                        tab.Fragment.Arguments = tab.TabArgument;
                    tab.OnCreate?.Invoke(tab.Fragment);
                }
                return tab.Fragment;
            }

            /// <summary>
            /// The screen class and the position: two tabs of one class (Planned and Reported) keep their own fragments.
            /// </summary>
            public override long GetItemId(int position) => ((long)_tabs[position].TabType.GetHashCode() << 8) + position;

            public override int GetItemPosition(Java.Lang.Object @object)
            {
                var position = _tabs.FindIndex(t => t.Fragment == @object);
                return position < 0 ? PositionNone : position;
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                return new Java.Lang.String(_tabs[position].Title);
            }
        }
    }
}
