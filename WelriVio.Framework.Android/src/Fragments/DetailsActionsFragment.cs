/*
 * Hosts a details fragment and an actions fragment side by side on tablets, or as two swipeable
 * tabs on other devices. OnCreateView picks the layout, and both layouts get their child fragments
 * from the same lazily created instances. On non-tablets, actions start hidden in portrait.
 * TabsEnabled and ShowActions both feed UpdatePagingEnabled, and ShowActions also feeds
 * UpdatePanelSizes. The three properties are saved in OnSaveInstanceState and restored in
 * OnViewCreated after the views exist.
 */
using System;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Graphics;
using Android.Text.Style;
using Google.Android.Material.Tabs;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Orientation = WelriVio.Utility.Orientation;
using Resource = WelriVio.Framework.Resource;
using SR = WelriVio.Localization.Strings;

namespace WelriVio.Framework.UI.Fragments
{  
   /// <summary>
   /// Subclasses supply the two child fragments through the abstract factory methods. Each factory
   /// is called at most once per instance while its cached field is still set.
   /// </summary>
   public abstract class DetailsActionsFragment<TDetails, TActions> : UmaFragment
         where TDetails : Fragment, new()
         where TActions : Fragment, new()
   {
      /// <summary>
      /// Bundle keys used to save and restore the selected tab, tab enabling and actions visibility
      /// across recreation.
      /// </summary>
      const string SelectedTabIndexState = "SelectedIndex";
      const string TabsEnabledState = "TabsEnabled";
      const string ShowActionsState = "ShowActions";
      bool _showActions;
      bool _tabsEnabled = true;
      /// <summary>
      /// Only the tab fields are set on non-tablets, and only the holder fields are set on tablets.
      /// Each unused set stays null, and members check for that.
      /// </summary>
      SplitPageAdapter _tabPagerAdapter;
      TabLayout _tabLayout;
      UmaTabPager _tabPager;
      FrameLayout _leftFragmentHolder;
      FrameLayout _rightFragmentHolder;

      protected abstract TDetails OnCreateDetailsFragment();
      protected abstract TActions OnCreateActionsFragment();

      /// <summary>
      /// Gets or sets a value indicating whether or not the user can switch between
      /// details and actions.
      /// </summary>
      public bool TabsEnabled
      {
         get
         {
            return _tabsEnabled;
         }

         set
         {
            // The body runs only when the value changes, so repeated assignments do not rewrite
            // the tab views.
            if (_tabsEnabled != value)
            {
               _tabsEnabled = value;

               if (_tabLayout != null)
               {
                  // Mark the now unselectable tab as semi-transparent
                  var tabStrip = (LinearLayout)_tabLayout.GetChildAt(0);
                  for (int i = 0; i < tabStrip.ChildCount; i++)
                  {
                     var tab = tabStrip.GetChildAt(i);
                     tab.Clickable = value;
                     tab.Enabled = value;

                     // The selected tab keeps full opacity. The others drop to 25% alpha while
                     // tabs are disabled and return to 1 when enabled.
                     if (i != SelectedTabIndex)
                     {
                        tab.Alpha = value ? 1f : 0.25f;
                     }
                  }
               }

               // Swiping must follow the same rule as tapping, so the pager is updated too.
               UpdatePagingEnabled();
            }
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether or not actions are showed or hidden.
      /// </summary>
      public bool ShowActions
      {
         get
         {
            return _showActions;
         }

         set
         {
            if (_showActions != value)
            {
               _showActions = value;

               if (_tabLayout != null)
               {
                  // Hiding the tab bar with Gone also frees its space. On tablets there is no tab
                  // bar, and only the panel weights change.
                  _tabLayout.Visibility = _showActions ? ViewStates.Visible : ViewStates.Gone;
               }

               if (!_showActions)
               {
                  // Show details if we're hiding actions
                  SelectedTabIndex = 0;
               }

               UpdatePagingEnabled();
               UpdatePanelSizes();
            }
         }
      }

      /// <summary>
      /// Gets or sets the selected tab index.
      /// </summary>
      public int SelectedTabIndex
      {
         get
         {
            // On tablets there is no tab layout, so this reads 0, and the setter below does
            // nothing.
            return _tabLayout?.SelectedTabPosition ?? 0;
         }

         set
         {
            if (_tabPager != null)
            {
               // The second argument turns off the smooth scroll, so the page changes immediately.
               _tabPager.SetCurrentItem(value, false);
            }
         }
      }

      /// <summary>
      /// Gets the details fragment.
      /// </summary>
      /// <returns>The details fragment.</returns>
      public TDetails GetDetailsFragment()
      {
         // The result is cached, so the tablet transaction and the pager adapter share one details
         // instance.
         if (_detailsFragment == null)
         {
            _detailsFragment = OnCreateDetailsFragment();
         }

         return _detailsFragment;
      }

      /// <summary>
      /// Gets the actions fragment.
      /// </summary>
      /// <returns>The actions fragment.</returns>
      protected virtual TActions GetActionsFragment()
      {
         // Uses the same lazy caching as GetDetailsFragment. The method is virtual so subclasses
         // can change how the actions fragment is obtained.
         if (_actionsFragment == null)
         {
            _actionsFragment = OnCreateActionsFragment();
         }

         return _actionsFragment;
      }

      TDetails _detailsFragment;
      TActions _actionsFragment;

      /// <summary>
      /// Called when the view is created.
      /// </summary>
      /// <param name="inflater">The inflater.</param>
      /// <param name="container">The container.</param>
      /// <param name="savedInstanceState">Saved state.</param>
      /// <returns>The view.</returns>
      public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
      {
         // On a phone, and in portrait, we want to show details only initially
         if (DeviceInfo.Orientation == Orientation.Portrait && DeviceInfo.Type == DeviceType.Phone)
         {
            // Assigns the field directly, not the property, because no views exist yet for the
            // setter to update.
            _showActions = false;
         }
         else
         {
            _showActions = true;
         }

         View view;

         if (DeviceInfo.Type == DeviceType.Tablet)
         {
            // The tablet layout holds two FrameLayouts whose weights UpdatePanelSizes adjusts
            // later.
            view = inflater.Inflate(Resource.Layout.SplitLayout, container, false);

            _leftFragmentHolder = view.FindViewById<FrameLayout>(Resource.Id.LeftFragment);
            _rightFragmentHolder = view.FindViewById<FrameLayout>(Resource.Id.RightFragment);

            // Find or create the details and actions fragments
            var transaction = ChildFragmentManager.BeginTransaction();
            // Replace puts each child fragment into its holder whether or not one is already
            // there.
            transaction.Replace(Resource.Id.LeftFragment, GetDetailsFragment());
            transaction.Replace(Resource.Id.RightFragment, GetActionsFragment());
            transaction.Commit();

            // Applies the 66/34 or 100/0 split that matches the _showActions value chosen above.
            UpdatePanelSizes();
         }
         else
         {
            view = inflater.Inflate(Resource.Layout.tab_switcher_bottom, container, false);
            _tabPager = view.FindViewById<UmaTabPager>(Resource.Id.tab_view_pager);
            _tabLayout = view.FindViewById<TabLayout>(Resource.Id.TabBar);
            // The adapter uses ChildFragmentManager, so the pages belong to this fragment and not
            // to the activity.
            _tabPagerAdapter = new SplitPageAdapter(ChildFragmentManager, this);
            _tabPager.Adapter = _tabPagerAdapter;
            // Links the tab bar to the pager, which creates one tab per adapter page and takes its
            // titles from GetPageTitleFormatted.
            _tabLayout.SetupWithViewPager(_tabPager);
            _tabLayout.Visibility = _showActions ? ViewStates.Visible : ViewStates.Gone;

            // Called only after SetupWithViewPager, because ApplyTabColors reads the tabs that
            // call creates.
            ApplyTabColors(_tabLayout);
         }
         return view;
      }

      public override void OnSaveInstanceState(Bundle outState)
      {
         base.OnSaveInstanceState(outState);

         // Reads through the properties, so on tablets the saved index is always 0.
         outState.PutInt(SelectedTabIndexState, SelectedTabIndex);
         outState.PutBoolean(TabsEnabledState, TabsEnabled);
         outState.PutBoolean(ShowActionsState, ShowActions);
      }

      public override void OnViewCreated(View view, Bundle savedInstanceState)
      {
         base.OnViewCreated(view, savedInstanceState);

         if (savedInstanceState != null)
         {
            // The index is restored first. Restoring ShowActions as false afterwards resets it to
            // 0.
            SelectedTabIndex = savedInstanceState.GetInt(SelectedTabIndexState, 0);
            TabsEnabled = savedInstanceState.GetBoolean(TabsEnabledState, true);
            // The setter acts only when the saved value differs from the device-based default set
            // in OnCreateView.
            ShowActions = savedInstanceState.GetBoolean(ShowActionsState, true);
         }

         // Runs even without saved state, so the pager starts with swiping that matches the
         // initial ShowActions.
         UpdatePagingEnabled();
      }

      void UpdatePanelSizes()
      {
         // Returns early on non-tablets, where neither holder exists.
         if (_leftFragmentHolder == null && _rightFragmentHolder == null)
         {
            return;
         }

         // Show details only making it take up full width, or else default to 66/34 
         int leftWidth = ShowActions ? 66 : 100;

         // See: http://stackoverflow.com/questions/11265194/android-change-layout-weight-programmatically
         var lpLeft = _leftFragmentHolder.LayoutParameters as LinearLayout.LayoutParams;
         if (lpLeft != null)
         {
            lpLeft.Weight = leftWidth;
            // The parameters are assigned back so the view lays itself out again with the new
            // weight.
            _leftFragmentHolder.LayoutParameters = lpLeft;
         }

         var lpRight = _rightFragmentHolder.LayoutParameters as LinearLayout.LayoutParams;
         if (lpRight != null)
         {
            lpRight.Weight = 100 - leftWidth;
            _rightFragmentHolder.LayoutParameters = lpRight;
         }
      }

      void UpdatePagingEnabled()
      {
         if (_tabPager != null)
         {
            // Swiping between pages works only when tabs are enabled and the actions page is
            // visible.
            _tabPager.PagingEnabled = TabsEnabled && ShowActions;
         }
      }

      void ApplyTabColors(TabLayout tabLayout)
      {
         //Setting the Background color of the Tab Bar
         tabLayout.SetBackgroundColor(ThemeService.GetBrandingColor(BrandElement.HeaderBackground).ToUIColor());

         //Setting the bold style type for first tab title
         for (int i = 0; i < _tabPagerAdapter.Count; i++)
         {
            // Page 0 starts selected, so only its title is bolded here. Later changes come from
            // the selection handlers.
            string tabTitle = tabLayout.GetTabAt(i).Text;
            SpannableString spannableTabTitle = new SpannableString(tabTitle);

            if (i == 0)
            {
               spannableTabTitle.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, tabTitle.Length, SpanTypes.ExclusiveExclusive);
            }

            tabLayout.GetTabAt(i).SetText(spannableTabTitle);
         }

         //Setting the Color for the Tab title
         UmaColor brandingColorHeaderText = ThemeService.GetBrandingColor(BrandElement.HeaderText);
         // The first argument colors unselected tabs with a variant of the header text color, and
         // the second colors the selected tab with the plain color.
         tabLayout.SetTabTextColors((int)brandingColorHeaderText.ToAlternativeColor(0.2).ToUIColor(), (int)brandingColorHeaderText.ToUIColor());

         //Setting the Color for the Tab indicator title
         tabLayout.SetSelectedTabIndicatorColor((int)ThemeService.GetBrandingColor(BrandElement.HeaderText).ToUIColor());
         // Converts 3 density-independent pixels to pixels. For example, a density of 2 gives a
         // 6-pixel indicator.
         tabLayout.SetSelectedTabIndicatorHeight((int)(3 * Resources.DisplayMetrics.Density));

         //Bold style type on focus event
         tabLayout.TabSelected += TabLayout_TabSelected;
         // These handlers are removed in OnDestroy.
         tabLayout.TabUnselected += TabLayout_TabUnselected;
      }

      private void TabLayout_TabUnselected(object sender, TabLayout.TabUnselectedEventArgs e)
      {
         StyleTabOnSelect(e.Tab, false);
      }

      private void TabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
      {
         StyleTabOnSelect(e.Tab, true);
      }

      /// <summary>
      /// Rebuilds the title as a span over its whole length, bold when selected and normal
      /// otherwise, then sets it back on the tab.
      /// </summary>
      private void StyleTabOnSelect(TabLayout.Tab tab, bool selected)
      {
         string tabTitle = tab.Text;
         SpannableString spannableTabTitle = new SpannableString(tabTitle);
         spannableTabTitle.SetSpan(new StyleSpan(selected ? TypefaceStyle.Bold : TypefaceStyle.Normal), 0, tabTitle.Length, SpanTypes.ExclusiveExclusive);
         tab.SetText(spannableTabTitle);
      }

      public override void OnDestroy()
      {
         // Only non-tablet layouts subscribed these handlers, so the check skips tablets.
         if (_tabLayout != null)
         {
            _tabLayout.TabSelected -= TabLayout_TabSelected;
            _tabLayout.TabUnselected -= TabLayout_TabUnselected;
         }

         base.OnDestroy();
      }

      /// <summary>
      /// Feeds the phone pager with exactly two pages, details at position 0 and actions at every
      /// other position. Both come from the owning fragment's cached instances.
      /// </summary>
      sealed class SplitPageAdapter : FragmentPagerAdapter
      {
         DetailsActionsFragment<TDetails, TActions> _splitFragment;

         public SplitPageAdapter(FragmentManager fm, DetailsActionsFragment<TDetails, TActions> splitFragment) : base(fm)
         {
            _splitFragment = splitFragment;
         }

         public override int Count
         {
            get
            {
               return 2;
            }
         }

         public override Fragment GetItem(int position)
         {
            if (position == 0)
               return _splitFragment.GetDetailsFragment();
            // FragmentPagerAdapter asks for an item only when its manager has no fragment for that
            // position yet.
            return _splitFragment.GetActionsFragment();
         }

         public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
         {
            // Titles are localized strings wrapped as Java character sequences for the tab bar.
            if (position == 0)
               return new Java.Lang.String(SR.Details);
            return new Java.Lang.String(SR.Actions);
         }
      }
   }
}
