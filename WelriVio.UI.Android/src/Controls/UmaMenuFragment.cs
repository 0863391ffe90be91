namespace WelriVio.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Views;
    using Android.Widget;

    using AndroidX.Fragment.App;

    using Google.Android.Material.AppBar;

    using WelriVio.UI.Helpers;


    /// <summary>
    ///     Provides a fragment for managing menu items and rendering fragments, based on which <see cref="MenuItem" />
    ///     were selected.
    /// </summary>
    public abstract class UmaMenuFragment : UmaFragment
    {
        private const string CurrentFragmentIndexTag = "CurrentFragmentIndexTag";

        private const int MenuItemListScreenIndex = -1;

        private string _activityTitle;

        private Fragment _currentFragment;

        private RelativeLayout _actionToolbar;

        private Button _previousButton;

        private Button _nextButton;

        private AppBarLayout _appBarLayout;

        private float _appBarElevation;

        private int _previousFragmentIndex = MenuItemListScreenIndex;

        private int _currentFragmentIndex = MenuItemListScreenIndex;

        private int _nextFragmentIndex = MenuItemListScreenIndex;

        /// <summary>Gets a <see cref="MenuItem" /> collection.</summary>
        public ObservableCollection<MenuItem> Items { get; } = new ObservableCollection<MenuItem>();

        /// <summary>Gets a <see cref="MenuItem" /> collection, which correspond to fragments.</summary>
        public ObservableCollection<MenuItem> FragmentItems { get; } = new ObservableCollection<MenuItem>();

        /// <summary>
        ///     A specific <see cref="MenuItem" /> <see cref="NavigationDirection" />.
        /// </summary>
        protected enum NavigationDirection
        {
            /// <summary>Not set.</summary>
            None = 0,

            /// <summary>Previous drill down.</summary>
            Previous = 1,

            /// <summary>Next drill down.</summary>
            Next = 2,
        }

        /// <summary>Gets or sets the title.</summary>
        public new string Title { get; set; }

        /// <summary>Invokes when the <see cref="MenuItem" /> is selected.</summary>
        /// <param name="menuItem">The <see cref="MenuItem" />.</param>
        /// <param name="platformMenuItem">The platform's <see cref="IMenuItem" /> representation.</param>
        protected abstract void OnItemSelected(MenuItem menuItem, IMenuItem platformMenuItem);

        /// <inheritdoc />
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent, so layout params from the container are not applied.
            var view = inflater.Inflate(Resource.Layout.ActionBarLayout, null);

            _activityTitle = Title;

            _actionToolbar = view.FindViewById<RelativeLayout>(Resource.Id.NavToolbar);
            _previousButton = view.FindViewById<Button>(Resource.Id.NavPrevious);
            _nextButton = view.FindViewById<Button>(Resource.Id.NavNext);

            _appBarLayout = view.FindViewById<AppBarLayout>(Resource.Id.AppBar);
            _appBarElevation = DisplayHelper.ConvertDpToPixel(3, Activity);

            return view;
        }

        /// <inheritdoc />
        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Fragment Manager adds the fragment in the container.
            if (ChildFragmentManager.BackStackEntryCount == 0)
            {
                await NavigateToFragment(typeof(MenuListFragment), NavigationDirection.None, false);
            }

            // Restores the indices of the fragment menu items.
            if (savedInstanceState?.ContainsKey(CurrentFragmentIndexTag) ?? false)
            {
                // Only saved when a sub-screen was open; with no key the indices stay at the menu
                // list.
                _currentFragmentIndex = savedInstanceState.GetInt(CurrentFragmentIndexTag);

                UpdateIndices(_currentFragmentIndex);

                // Get the current fragment.
                var fragment = ChildFragmentManager.FindFragmentById(Resource.Id.FrameContent);

                // Set the title and the current fragment references.
                if (fragment is UmaFragment umaFragment && !string.IsNullOrEmpty(umaFragment.Title))
                {
                    Title = umaFragment.Title;
                }

                // The restored fragment is kept only when no reference was set by the navigation
                // above.
                _currentFragment ??= fragment;
            }
        }

        /// <inheritdoc />
        public override void OnResume()
        {
            base.OnResume();

            // Handlers are added here and removed in OnPause, so they never run while the view is
            // paused or subscribe twice.
            ChildFragmentManager.BackStackChanged += ChildFragmentManager_OnBackStackChanged;
            _previousButton.Click += PreviousButton_Click;
            _nextButton.Click += NextButton_Click;

            UpdateIndices(_currentFragmentIndex);
            // Sets toolbar visibility once, because back-stack changes made while paused were not
            // observed.
            ChildFragmentManager_OnBackStackChanged(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public override void OnPause()
        {
            ChildFragmentManager.BackStackChanged -= ChildFragmentManager_OnBackStackChanged;
            _previousButton.Click -= PreviousButton_Click;
            _nextButton.Click -= NextButton_Click;

            base.OnPause();
        }

        /// <inheritdoc />
        public override void OnSaveInstanceState(Bundle outState)
        {
            if (_currentFragmentIndex != MenuItemListScreenIndex)
            {
                outState.PutInt(CurrentFragmentIndexTag, _currentFragmentIndex);
            }

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        ///     This method is called when the back button in the action bar is pressed OR the device back button is pressed.
        /// </summary>
        /// <returns>A <see cref="NavigationBackResult"/> indicating if the fragment has already performed the back navigation (with Finish), or if the method has not handled it and the navigation must continue. </returns>
        public override NavigationBackResult OnBackPressed()
        {
            // A sub-screen on the child back stack means this fragment handles the back press
            // (read before the pop, which the async work may still be doing).
            var handled = ChildFragmentManager.BackStackEntryCount > 0;
            DoOnBackPressed();

            return handled ? NavigationBackResult.AlreadyHandled : base.OnBackPressed();
        }

        private async void DoOnBackPressed()
        {
            // Check to see if the current fragment implements IAskToDestroy, and ask it.
            if (_currentFragment is IAskToDestroy askToDestroyFragment && !await askToDestroyFragment.ReadyToDestroyAsync())
            {
                return;
            }

            // Return to the menu list by clearing the whole back stack.
            if (ChildFragmentManager.BackStackEntryCount > 0)
            {
                // An inclusive pop with a null name clears every entry, so Back always returns
                // straight to the menu list, not one screen back.
                ChildFragmentManager.PopBackStack(null, AndroidX.Fragment.App.FragmentManager.PopBackStackInclusive);
                UpdateIndices();
            }
        }

        private async void PreviousButton_Click(object sender, EventArgs e)
        {
            // Only valid when more than one fragment item exists, since with one item the indices
            // stay at -1; the toolbar is shown only in that case.
            var nextFragmentType = FragmentItems[_previousFragmentIndex].Tag as Type;
            if (FragmentHelper.IsOfSupportFragmentType(nextFragmentType))
            {
                var shownFragment = _currentFragment;
                await NavigateToFragment(nextFragmentType, NavigationDirection.Previous);
                if (_currentFragment == shownFragment)
                {
                    return;
                }
            }

            // Indices advance even if the type check failed and nothing was navigated.
            UpdateIndices(_previousFragmentIndex);
        }

        private async void NextButton_Click(object sender, EventArgs e)
        {
            var nextFragmentType = FragmentItems[_nextFragmentIndex].Tag as Type;
            if (FragmentHelper.IsOfSupportFragmentType(nextFragmentType))
            {
                var shownFragment = _currentFragment;
                await NavigateToFragment(nextFragmentType, NavigationDirection.Next);
                if (_currentFragment == shownFragment)
                {
                    return;
                }
            }

            UpdateIndices(_nextFragmentIndex);
        }

        protected async Task NavigateToFragment(Type fragmentType, NavigationDirection navigationDirection = NavigationDirection.None, bool addToBackStack = true)
        {
            // Check if the requested type is of the supported type.
            if (!FragmentHelper.IsOfSupportFragmentType(fragmentType))
            {
                // Runs before the IAskToDestroy check, so a bad type throws even when the current
                // fragment would refuse.
                throw new Java.Lang.IllegalArgumentException("fragmentType must be a type subclass of Fragment");
            }

            // Check to see if the current fragment implements IAskToDestroy, and ask it.
            if (_currentFragment is IAskToDestroy askToDestroyFragment && !await askToDestroyFragment.ReadyToDestroyAsync())
            {
                return;
            }

            // Instantiate the new fragment.
            var newFragment = (Fragment)Activator.CreateInstance(fragmentType);

            // Get the fragment transaction.
            var ft = ChildFragmentManager.BeginTransaction();
            switch (navigationDirection)
            {
                case NavigationDirection.Previous:
                    ft.SetCustomAnimations(Resource.Animation.EnterFromLeft, Resource.Animation.ExitToRight);
                    break;

                case NavigationDirection.Next:
                    ft.SetCustomAnimations(Resource.Animation.EnterFromRight, Resource.Animation.ExitToLeft);
                    break;
            }

            // Replace fragment in container.
            ft.Replace(Resource.Id.FrameContent, newFragment);

            // Create a name when we add the fragment into the back stack.
            if (addToBackStack)
            {
                // A fragment created by Activator has no tag yet, so the back-stack entry is named
                // null; the inclusive pop with null still clears it.
                ft.AddToBackStack(newFragment.Tag);
            }

            ft.Commit();

            // Sets the new fragment reference.
            _currentFragment = newFragment;

            // Set the title if the new fragment implements the Title property.
            if (_currentFragment is UmaFragment umaFragment && !string.IsNullOrEmpty(umaFragment.Title))
            {
                Title = umaFragment.Title;
            }
        }

        private void ChildFragmentManager_OnBackStackChanged(object sender, EventArgs eventArgs)
        {
            // The toolbar shows only on a sub-screen that has at least one other fragment item to
            // move to.
            if (ChildFragmentManager.BackStackEntryCount > 0 && FragmentItems.Count > 1)
            {
                ShowActionToolbar();
            }
            else
            {
                HideActionToolbar();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's Up arrow behaves the same as the device Back button.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void UpdateIndices(int currentIndex = MenuItemListScreenIndex)
        {
            _currentFragmentIndex = currentIndex;

            // With zero or one fragment item, only the current index is stored; previous, next,
            // title and buttons stay untouched.
            if (FragmentItems.Count <= 1)
            {
                return;
            }

            if (_currentFragmentIndex == MenuItemListScreenIndex)
            {
                _previousFragmentIndex = _nextFragmentIndex = -1;
                Title = _activityTitle;
                return;
            }
            else if (_currentFragmentIndex == 0)
            {
                // Movement wraps around: with 4 items, index 0 has previous 3 and next 1, and
                // index 3 has previous 2 and next 0.
                _previousFragmentIndex = FragmentItems.Count - 1;
                _nextFragmentIndex = _currentFragmentIndex + 1;
            }
            else if (_currentFragmentIndex == FragmentItems.Count - 1)
            {
                _previousFragmentIndex = _currentFragmentIndex - 1;
                _nextFragmentIndex = 0;
            }
            else
            {
                _previousFragmentIndex = _currentFragmentIndex - 1;
                _nextFragmentIndex = _currentFragmentIndex + 1;
            }

            UpdateActionButtonsAppearance();
        }

        private void UpdateActionButtonsAppearance()
        {
            _previousButton.Text = FragmentItems[_previousFragmentIndex].Text;
            _nextButton.Text = FragmentItems[_nextFragmentIndex].Text;

            // Icons are tinted white in place, which changes the drawable held by the MenuItem
            // itself.
            if (FragmentItems[_previousFragmentIndex].Icon is Drawable previousIcon)
            {
                ImageHelper.ApplyColorFilter(previousIcon, Color.White);
                _previousButton.SetCompoundDrawablesWithIntrinsicBounds(previousIcon, null, null, null);
            }
            else
            {
                _previousButton.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
            }

            if (FragmentItems[_nextFragmentIndex].Icon is Drawable nextIcon)
            {
                ImageHelper.ApplyColorFilter(nextIcon, Color.White);
                _nextButton.SetCompoundDrawablesWithIntrinsicBounds(null, null, nextIcon, null);
            }
            else
            {
                _nextButton.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
            }
        }

        protected void ShowActionToolbar()
        {
            _actionToolbar.Visibility = ViewStates.Visible;
        }

        protected void HideActionToolbar()
        {
            _actionToolbar.Visibility = ViewStates.Gone;
        }

        /// <summary>Adds a <see cref="MenuItem" />.</summary>
        /// <param name="menuItem">A <see cref="MenuItem" />.</param>
        protected void AddActionItem(MenuItem menuItem)
        {
            Items.Add(menuItem);

            // Item selected
            menuItem.OnSelected += OnItemSelected;

            // Only items tagged with a supported fragment type join FragmentItems, and so
            // previous/next navigation; the rest get just the selection handler.
            if (FragmentHelper.IsOfSupportFragmentType(menuItem.Tag as Type))
            {
                FragmentItems.Add(menuItem);

                // Item selected
                menuItem.OnSelected += OnItemSelected_UpdateIndices;
            }
        }

        /// <summary>Adds a list of <see cref="MenuItem" />.</summary>
        /// <param name="menuItems">A list of <see cref="MenuItem" />.</param>
        protected void AddActionItems(IEnumerable<MenuItem> menuItems)
        {
            foreach (var menuItem in menuItems)
            {
                AddActionItem(menuItem);
            }
        }

        /// <summary>Invoked when we select a fragment.</summary>
        /// <param name="menuItem">A <see cref="MenuItem" />.</param>
        /// <param name="platformMenuItem">Ignored.</param>
        private void OnItemSelected_UpdateIndices(MenuItem menuItem, IMenuItem platformMenuItem)
        {
            // IndexOf gives -1 for an item not in FragmentItems, which UpdateIndices treats as the
            // menu list.
            var index = FragmentItems.IndexOf(menuItem);
            UpdateIndices(index);
        }
    }
}
