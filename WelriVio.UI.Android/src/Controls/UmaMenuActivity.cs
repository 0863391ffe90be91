using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Helpers;
using Java.Lang;
using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A menu activity that is to be used as the root activity for items in a Drawer Menu.
    /// </summary>
    public abstract class UmaMenuActivity : UmaActivity
    {
        // Indexes for the current, previous and next fragments which are selectable through the
        // prev/next footer buttons. By default no fragment is selected (-1).  
        private int _previousFragmentIndex = -1;
        /// <summary>
        /// Position of the shown page within the fragment-type menu items, or -1
        /// (MenuItemListScreenIndex) while the menu list itself is shown. Only this value is saved
        /// across recreation; previous and next are derived from it.
        /// </summary>
        private int _currentFragmentIndex = MenuItemListScreenIndex;
        private int _nextFragmentIndex = -1;

        /// <summary>
        /// Bundle key for the current index. It is written only when a child page is shown, so a
        /// missing key on restore means the menu list was visible.
        /// </summary>
        private const string CurrentFragmentIndexTag = "CurrentFragmentIndexTag";
        private const int MenuItemListScreenIndex = -1;
        private string _activityTitle;

        private Fragment _currentFragment;
        private RelativeLayout _actionToolbar;
        private Button _previousButton;
        private Button _nextButton;
        private AppBarLayout _appBarLayout;
        private float _appBarElevation;

        public ObservableCollection<MenuItem> Items { get; } = new ObservableCollection<MenuItem>();
        /// <summary>
        /// Subset of Items whose Tag is a Fragment type, in the order they were added. The
        /// prev/next buttons cycle only through these, so other drawer items are never reached by
        /// the footer.
        /// </summary>
        private ObservableCollection<MenuItem> _fragmentItems = new ObservableCollection<MenuItem>();

        /// <summary>
        /// Raised on item selection from the underlying platform.
        /// </summary>
        /// <param name="menuItem">The MenuItem which holds the Command and the Platform MenuItem</param>
        protected abstract void OnItemSelected(MenuItem menuItem, IMenuItem platformMenuItem);

        /// <summary>
        /// Called when the activity is first created.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ActionBarLayout);

            _activityTitle = Title;

            _actionToolbar = FindViewById<RelativeLayout>(Resource.Id.NavToolbar);
            _previousButton = FindViewById<Button>(Resource.Id.NavPrevious);
            _nextButton = FindViewById<Button>(Resource.Id.NavNext);
            _appBarLayout = FindViewById<AppBarLayout>(Resource.Id.AppBar);
            _appBarElevation = DisplayHelper.ConvertDpToPixel(3, this);

            // Set the first Fragment manually if the backstack is empty.
            // Other than this 'main' menu none of the menu item fragments should be au default pushed on the backstack at this point.
            if (SupportFragmentManager.BackStackEntryCount == 0)
            {
                // The menu list is placed without a back stack entry so that back from the first
                // child page returns to it, and back from the list itself falls through to the
                // activity.
                await NavigateToFragment(typeof(MenuListFragment), NavigationDirection.None, false);
            }

            // If the saved instance state contains any item indexes update the indexes.
            if (savedInstanceState?.ContainsKey(CurrentFragmentIndexTag) ?? false)
            {
                _currentFragmentIndex = savedInstanceState.GetInt(CurrentFragmentIndexTag);

                // Recomputes previous/next from the restored index because those two fields are
                // not saved.
                UpdateIndices(_currentFragmentIndex);

                var currentFragment = SupportFragmentManager.FindFragmentById(Resource.Id.FrameContent);
                // If the restored fragment is an UMA fragment set the corresponding title
                if (currentFragment is UmaFragment umaFragment && !string.IsNullOrEmpty(umaFragment.Title))
                    Title = umaFragment.Title;

                // Set the _currentFragment field to the restored fragment in case its not already set in OnBackStackChanged
                if (_currentFragment == null)
                    _currentFragment = currentFragment;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Handlers are attached only while resumed and detached in OnPause, so each resume
            // adds exactly one subscription per event.
            SupportFragmentManager.BackStackChanged += SupportFragmentManager_OnBackStackChanged;

            _previousButton.Click += PreviousButton_Click;
            _nextButton.Click += NextButton_Click;

            UpdateIndices(_currentFragmentIndex);
            // Invoked directly so that the toolbar and icon state match the back stack after
            // recreation, when no change event fires.
            SupportFragmentManager_OnBackStackChanged(this, EventArgs.Empty);
        }

        protected override void OnPause()
        {
            SupportFragmentManager.BackStackChanged -= SupportFragmentManager_OnBackStackChanged;

            _previousButton.Click -= PreviousButton_Click;
            _nextButton.Click -= NextButton_Click;
            base.OnPause();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Store the current fragment's menu item index to be able to highlight it on next init.
            if (_currentFragmentIndex != MenuItemListScreenIndex)
            {
                outState.PutInt(CurrentFragmentIndexTag, _currentFragmentIndex);
            }

            base.OnSaveInstanceState(outState);
        }
        
        public override async void OnBackPressed()
        {
            // A page that is not ready to be left cancels the back press, and neither the stack
            // nor the indices change.
            if (_currentFragment is IAskToDestroy askToDestroy && !await askToDestroy.ReadyToDestroyAsync()) return;

            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                // Pop back stack if there are fragments in the backstack
                SupportFragmentManager.PopBackStack(null, AndroidX.Fragment.App.FragmentManager.PopBackStackInclusive);
                UpdateIndices();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        private async void PreviousButton_Click(object sender, EventArgs e)
        {
            // Check if the type of the fragment item, there could be other menu items on the same menu level (e.g in settings).
            // In this case we check the type, so as we can fo dd cleanup for menu items in the collection that are supposed to be displayed in the Drawer menu only

            Type type = _fragmentItems[_previousFragmentIndex].Tag as Type;
            if (FragmentHelper.IsOfSupportFragmentType(type))
            {
                // Previous is added to the back stack with the left-to-right animation. Back still
                // returns to the menu list, because OnBackPressed pops inclusively.
                var shownFragment = _currentFragment;
                await NavigateToFragment(type, NavigationDirection.Previous, addToBackStack: true);
                if (_currentFragment == shownFragment) return;
            }
            UpdateIndices(_previousFragmentIndex);
        }

        private async void NextButton_Click(object sender, EventArgs e)
        {
            // Check if the type of the fragment item, there could be other menu items on the same menu level (e.g in settings).
            // In this case we check the type, so as we can fo dd cleanup for menu items in the collection that are supposed to be displayed in the Drawer menu only

            Type type = _fragmentItems[_nextFragmentIndex].Tag as Type;
            if (FragmentHelper.IsOfSupportFragmentType(type))
            {
                // Next uses the default addToBackStack of true, so both directions push an entry.
                var shownFragment = _currentFragment;
                await NavigateToFragment(type, NavigationDirection.Next);
                if (_currentFragment == shownFragment) return;
            }
            
            UpdateIndices(_nextFragmentIndex);
        }

        protected enum NavigationDirection
        {
            None,
            Previous,
            Next
        }

        /// <summary>
        /// Navigates to a UMA fragment from the given type.
        /// </summary>
        /// <param name="fragmentType">The type of fragment to navigate to.</param>
        /// <param name="navigationDirection">The direction to navigate.</param>
        /// <param name="addToBackStack">Determines whether to store the fragment on the back stack.</param>
        protected async Task NavigateToFragment(Type fragmentType, NavigationDirection navigationDirection = NavigationDirection.None, bool addToBackStack = true)
        {
            // The type is instantiated through its parameterless constructor, so it must be a
            // Fragment with one.
            if (!FragmentHelper.IsOfSupportFragmentType(fragmentType))
                throw new IllegalArgumentException("fragmentType must be a type subclass of Fragment");

            // When the current page refuses, nothing is created and _currentFragment stays
            // unchanged.
            if (_currentFragment is IAskToDestroy askToDestroy && !await askToDestroy.ReadyToDestroyAsync()) return;

            Fragment fragment = (Fragment)Activator.CreateInstance(fragmentType);
            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();

            switch (navigationDirection)
            {
                case NavigationDirection.Previous:
                    transaction.SetCustomAnimations(Resource.Animation.EnterFromLeft, Resource.Animation.ExitToRight);
                    break;
                case NavigationDirection.Next:
                    transaction.SetCustomAnimations(Resource.Animation.EnterFromRight, Resource.Animation.ExitToLeft);
                    break;
            }

            transaction.Replace(Resource.Id.FrameContent, fragment);

            if (addToBackStack)
            {
                // Tag is still null on a fragment that has not been committed, so this entry is
                // unnamed. That is fine because back pops the whole stack.
                transaction.AddToBackStack(fragment.Tag);
            }
            
            transaction.Commit();
            // Commit is asynchronous, so the field is set here rather than read back from the
            // container.
            _currentFragment = fragment;

            if (_currentFragment is UmaFragment umaFragment && !string.IsNullOrEmpty(umaFragment.Title))
                Title = umaFragment.Title;
        }

        /// <summary>
        /// Update the UI on entering or leaving a fragment.
        /// The action toolbar appears in 'child' fragments only to handle the selection of those fragments using the previous and next button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void SupportFragmentManager_OnBackStackChanged(object sender, EventArgs eventArgs)
        {
            // The footer appears only on a child page and only when there is a sibling to move to.
            // With one fragment item, pages behave like plain drawer entries.
            if (SupportFragmentManager.BackStackEntryCount > 0 && _fragmentItems.Count > 1)
            {
                ShowActionToolbar();
                ShowHomeAsUpIcon();
                // Show a slight shadow underneath the status bar even if the AppBarLayout has been collapsed
                SetAppBarLayoutElevation(0.1f);
            }
            else
            {
                HideActionToolbar();
                ShowHomeAsDrawerIcon();
                SetAppBarLayoutElevation(_appBarElevation);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar icon indicates that the drawer can be opened
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Updates the current anbd the indexes to the next and the previous item in the navigation drawer.
        /// </summary>
        /// <param name="currentIndex">The index of the current item</param>
        private void UpdateIndices(int currentIndex = MenuItemListScreenIndex)
        {
            _currentFragmentIndex = currentIndex;

            // With zero or one fragment items, previous and next are left untouched because the
            // footer is never shown in that case.
            if (_fragmentItems.Count <= 1)
                return;

            if (_currentFragmentIndex == MenuItemListScreenIndex)
            {
                _previousFragmentIndex = _nextFragmentIndex = -1;

                // Reset child fragment title
                Title = _activityTitle;

                return;
            }

            if (_currentFragmentIndex == 0)
            {
                _previousFragmentIndex = _fragmentItems.Count - 1;
                _nextFragmentIndex = 1;
            }
            else if (_currentFragmentIndex == _fragmentItems.Count - 1)
            {
                _previousFragmentIndex = _currentFragmentIndex - 1;
                _nextFragmentIndex = 0;
            }
            else
            {
                _previousFragmentIndex = _currentFragmentIndex - 1;
                _nextFragmentIndex = _currentFragmentIndex + 1;
            }

            // Update the UI with the title of the next and the previous item
            UpdateActionButtonsAppearance();
        }

        private void UpdateActionButtonsAppearance()
        {
            // Previous and next must already be valid indices; this is only called after
            // UpdateIndices computes them.
            _previousButton.Text = _fragmentItems[_previousFragmentIndex].Text;
            _nextButton.Text = _fragmentItems[_nextFragmentIndex].Text;

            var previousButtonIcon = _fragmentItems[_previousFragmentIndex].Icon;
            if (previousButtonIcon != null)
            {
                // The drawable is tinted in place, which also affects the drawable held by the
                // menu item.
                ImageHelper.ApplyColorFilter(previousButtonIcon, Android.Graphics.Color.White);
                _previousButton.SetCompoundDrawablesWithIntrinsicBounds(previousButtonIcon, null, null, null);
            }
            else
            {
                _previousButton.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
            }

            var nextButtonIcon = _fragmentItems[_nextFragmentIndex].Icon;
            if (nextButtonIcon != null)
            {
                ImageHelper.ApplyColorFilter(nextButtonIcon, Android.Graphics.Color.White);
                _nextButton.SetCompoundDrawablesWithIntrinsicBounds(null, null, nextButtonIcon, null);
            }
            else
            {
                _nextButton.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
            }
        }

        /// <summary>
        /// Updates the elevation of the AppBarLayout when the toolbar is visible since toolbar elevation is usually higher than that of the AppBarLayout
        /// </summary>
        /// <param name="elevation">The new elevation</param>
        private void SetAppBarLayoutElevation(float elevation)
        {
            // API 21 is the first level with StateListAnimator. On older devices the elevation is
            // left unchanged.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                StateListAnimator stateListAnimator = new StateListAnimator();
                // An empty state set matches every state, so the elevation applies whatever the
                // app bar state is, including collapsed.
                stateListAnimator.AddState(new int[0], ObjectAnimator.OfFloat(_appBarLayout, "elevation", elevation));
                _appBarLayout.StateListAnimator = stateListAnimator;
            }
        }

        /// <summary>
        /// Displays the Action Toolbar.
        /// </summary>
        protected void ShowActionToolbar()
        {
            _actionToolbar.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Hides the Action Toolbar.
        /// </summary>
        protected void HideActionToolbar()
        {
            _actionToolbar.Visibility = ViewStates.Gone;
        }

        protected void AddActionItem(MenuItem menuItem)
        {
            Items.Add(menuItem);
            // Every item reaches the subclass handler. Fragment items additionally update the
            // footer indices when they are selected.
            menuItem.OnSelected += OnItemSelected;

            // Check if the tag is a fragment, there could be other menu items on the same menu level (e.g in settings).
            // In this case we check the type, so as we can fo dd cleanup for menu items in the collection that are supposed to be displayed in the Drawer menu only
            if (FragmentHelper.IsOfSupportFragmentType(menuItem.Tag as Type))
            {
                _fragmentItems.Add(menuItem);
                menuItem.OnSelected += OnItemSelected_UpdateIndices;
            }
        }

        protected void AddActionItems(IEnumerable<MenuItem> menuItems)
        {
            foreach (var menuItem in menuItems)
                AddActionItem(menuItem);
        }

        private void OnItemSelected_UpdateIndices(MenuItem menuItem, IMenuItem platformMenuItem)
        {
            var index = _fragmentItems.IndexOf(menuItem);
            UpdateIndices(index);
        }
    }
}
