/*
 * Hosts a set of tab fragments inside a fragment. OnCreateView inflates a tab bar and a pager,
 * lets the subclass register tabs through SetupTabs and AddTab, then binds the tab bar to the
 * pager and tints each tab icon with the tab text colors. TabsEnabled turns swiping and tab clicks
 * on and off together. When it turns them off, every tab except the selected one is dimmed, and
 * the text colors captured at that moment are used to restore the tabs later. Destruction is gated
 * by asking the currently shown tab, when it implements IAskToDestroy, whether it is ready.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.Core.Graphics.Drawable;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using WelriVio.UI.Helpers;
using Google.Android.Material.Tabs;

namespace WelriVio.UI.Controls
{
    [Obsolete("This class will be removed in the next version of Uma.Framework. Use UmaMenuActivity and FragmentHelper.CreateView for creating tabs instead.")]
    public abstract class UmaTabContainer : UmaFragment, IAskToDestroy
    {
        /// <summary>
        /// Created in OnCreateView just before SetupTabs runs, so AddTab and GetTab only work from
        /// that point on; the tab layout and pager read by TabCount, SelectedIndex and the
        /// TabsEnabled setter are also only set there.
        /// </summary>
        private TabPagerAdapter _pagerAdapter;
        private TabLayout _tabLayout;
        private UmaTabPager _tabPager;
        /// <summary>
        /// Null until a tab is first disabled with a text view inside it. While it is null,
        /// re-enabling a tab leaves its text color untouched.
        /// </summary>
        private Android.Content.Res.ColorStateList _tabTextColorStateList;
        private LinearLayout _headerButtonPanel;

        /// <summary>
        /// Called from OnCreateView after the pager adapter exists and before it is attached to the
        /// pager; implementations add their tabs here with AddTab.
        /// </summary>
        public abstract void SetupTabs();

        public int TabCount => _tabLayout.TabCount;

        public int SelectedIndex
        {
            get => _tabLayout.SelectedTabPosition;
            // Switches pages without the smooth-scroll animation; the tab layout follows because
            // it is bound to the pager in OnCreateView.
            set => _tabPager.SetCurrentItem(value, false);
        }

        public bool TabsEnabled
        {
            // Reads as enabled before the view has been created, while the setter needs the pager
            // to exist.
            get => _tabPager?.PagingEnabled ?? true;
            set
            {
                // Returning early on no change keeps the tab appearance from being applied twice.
                if (_tabPager.PagingEnabled == value) return;

                // Resolves the theme's selectableItemBackground drawable resource, used to restore
                // the touch feedback background of re-enabled tabs; the default argument gives 0
                // if the attribute cannot be resolved.
                int[] attributeId = { Resource.Attribute.selectableItemBackground };
                Android.Content.Res.TypedArray typedArray = Activity.ObtainStyledAttributes(attributeId);
                int enabledBackgroundResource = typedArray.GetResourceId(0, 0);

                _tabPager.PagingEnabled = value;

                // The first child of the TabLayout is taken as the strip holding one view per tab.
                var tabStrip = (LinearLayout)_tabLayout.GetChildAt(0);
                for (int i = 0; i < tabStrip.ChildCount; i++)
                {
                    var tabView = tabStrip.GetChildAt(i);

                    tabView.Clickable = value;
                    tabView.Enabled = value;
                    // All tabs lose or regain clickability, but only the unselected ones change
                    // appearance, so the selected tab stays fully visible while disabled.
                    if (i != SelectedIndex)
                    {
                        if (value)
                        {
                            SetTabEnabledAppearance(tabView, enabledBackgroundResource);
                        }
                        else
                        {
                            SetTabDisabledAppearance(tabView);
                        }
                    }
                }
            }
        }

        public void SetHeaderButtonPanel<T>(HeaderButtonPanel<T> headerButtonPanel) where T : struct
        {
            _headerButtonPanel = headerButtonPanel;
            AddHeaderButtonPanelToView();
        }

        private void AddHeaderButtonPanelToView()
        {
            var actionBarView = _tabPager.Parent as ViewGroup;
            if (_headerButtonPanel != null)
            {
                // Index 0 places the panel before the pager inside the pager's parent view group.
                actionBarView.AddView(_headerButtonPanel, 0);
                // If the size of the header button panel is not calculated yet then recalculate the layout post rendering
                if (_headerButtonPanel.Width == 0)
                {
                    _headerButtonPanel.Post(() =>
                    {
                        _headerButtonPanel.RequestLayout();
                        _headerButtonPanel.Invalidate();
                    });
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View containerView = inflater.Inflate(Resource.Layout.tab_switcher, null);
            View tabBarView = inflater.Inflate(Resource.Layout.tab_bar, null);

            // The tab bar layout may itself be the TabLayout or contain one with the TabBar id.
            _tabLayout = tabBarView as TabLayout ?? tabBarView.FindViewById<TabLayout>(Resource.Id.TabBar);
            _tabPager = containerView.FindViewById<UmaTabPager>(Resource.Id.tab_view_pager);

            _pagerAdapter = new TabPagerAdapter(ChildFragmentManager);
            SetupTabs();
            // Assigned after SetupTabs so the pager starts with every tab added there.
            _tabPager.Adapter = _pagerAdapter;

            _tabLayout.SetupWithViewPager(_tabPager);
            // Runs after SetupWithViewPager because that call creates the tabs that receive the
            // icons.
            SetTabIcons();

            // Stacks the tab bar above the pager container.
            var layout = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            layout.AddView(_tabLayout);
            layout.AddView(containerView);

            return layout;
        }

        private void SetTabIcons()
        {
            Android.Content.Res.ColorStateList tabTextColors = _tabLayout.TabTextColors;

            for (int i = 0; i < _pagerAdapter.Count; i++)
            {
                int resource = _pagerAdapter.GetIcon(i);

                // Icon values of 0 or below mean no icon. Tinting with the tab text color list
                // gives icons the same selected and unselected colors as the titles.
                if (resource > 0 && ImageHelper.TryGetDrawable(out Drawable drawable, Context, resource))
                {
                    // Wrapping lets DrawableCompat apply the tint list on every API level.
                    drawable = DrawableCompat.Wrap(drawable);
                    DrawableCompat.SetTintList(drawable, tabTextColors);
                    _tabLayout.GetTabAt(i).SetIcon(drawable);
                }
            }
        }

        public void AddTab<T>(string title, int icon = 0) where T : UmaTabView, new()
        {
            // icon is a drawable resource id; the default 0 leaves the tab without an icon because
            // SetTabIcons skips values not above 0.
            _pagerAdapter.AddTab<T>(title, icon, null);
        }

        public T GetTab<T>() where T : UmaTabView
        {
            return (T)_pagerAdapter.GetItemByTabType<T>();
        }

        public virtual async Task<bool> ReadyToDestroyAsync()
        {
            // Tabs that do not implement IAskToDestroy never block destruction.
            if (!(_pagerAdapter.CurrentFragment is IAskToDestroy tab))
                return true;

            return await tab.ReadyToDestroyAsync();
        }
        private void SetTabEnabledAppearance(View tabView, int enabledBackgroundResource)
        {
            tabView.SetBackgroundResource(enabledBackgroundResource);
            
            // The first TextView child is taken as the tab title; its colors are reset to the list
            // captured while disabling.
            if (tabView is TabLayout.TabView tabLayoutView && _tabTextColorStateList != null)
            {
                for (int j = 0; j < tabLayoutView.ChildCount; j++)
                {
                    if (tabLayoutView.GetChildAt(j) is TextView textView)
                    {
                        textView.SetTextColor(_tabTextColorStateList);
                        break;
                    }
                }
            }
        }

        private void SetTabDisabledAppearance(View tabView)
        {
            var tabLayoutView = tabView as TabLayout.TabView;

            if (tabLayoutView != null)
            {
                bool set = false;

                for (int j = 0; j < tabLayoutView.ChildCount; j++)
                {
                    if (tabLayoutView.GetChildAt(j) is TextView textView)
                    {
                        if(_tabTextColorStateList == null)
                        {
                            _tabTextColorStateList = textView.TextColors;
                        }

                        // Keeps the current RGB value but sets alpha to 30 out of 255, so the
                        // title appears faded.
                        Android.Graphics.Color color = new Color(textView.CurrentTextColor) { A = 30 };
                        textView.SetTextColor(color);

                        set = true;
                        break;
                    }
                }

                // Tabs without a text view are marked disabled by a light gray background instead;
                // re-enabling replaces it with the theme background.
                if(!set)
                {
                    tabView.Background = new ColorDrawable(Android.Graphics.Color.LightGray);
                }
            } else
            {
                tabView.Background = new ColorDrawable(Android.Graphics.Color.LightGray);
            }

        }
    }

    /// <summary>
    /// Custom Android ViewPager supporting disabeling of paging using swipe
    /// </summary>
    [Obsolete("This class will be removed in the next version of Uma.Framework.Use UmaMenuActivity and FragmentHelper.CreateView for creating tabs instead.")]
    public class UmaTabPager : AndroidX.ViewPager.Widget.ViewPager
    {
        /// <summary>
        /// When false, both touch handlers return false, so swipes neither change pages nor are
        /// intercepted from child views, while SetCurrentItem still switches pages.
        /// </summary>
        public bool PagingEnabled { get; set; } = true;

        public UmaTabPager(Android.Content.Context context)
            : base(context)
        { }

        public UmaTabPager(Android.Content.Context context, IAttributeSet attrs)
            : base(context, attrs)
        { }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return PagingEnabled && base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return PagingEnabled && base.OnInterceptTouchEvent(ev);
        }
    }
}
