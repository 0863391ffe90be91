/*
 * Hosts a list of items in a dialog backed either by a ListView or by a RecyclerView, and which
 * one is fixed by the constructor that runs. Each constructor subscribes to its backend's
 * selection, filter and design events and forwards them to virtual hooks that subclasses override.
 * The shared properties pass through to whichever backend exists. OnCreateView finds the views for
 * that backend, OnStart attaches the listeners and OnStop detaches them. The scroll position is
 * written to the saved state and restored when the view is rebuilt.
 */
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using System;
using System.Collections.Generic;
using WelriVio.Utility;
using WelriVio.UI.Filters;
using WelriVio.Framework;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace WelriVio.UI.Dialogs
{
    public abstract class ListDialog<T> : UmaResultDialog<T> where T : class
    {
        /// <summary>
        /// Scroll position shared between saving and restoring: _scrollIndex is the first visible
        /// item's position, and _scrollTop is that item's top edge in pixels relative to the list,
        /// which is negative when the item is partly scrolled off.
        /// </summary>
        int _scrollIndex;
        int _scrollTop;

        /// <summary>
        /// Layout resource inflated in OnCreateView. It must hold a view with the id RecyclerList
        /// or List to match the backend, and it may hold DesignButton and FilterBar.
        /// </summary>
        protected abstract int GetInflaterResource();

        internal ListImplementation<T> ListImplementation { get; private set; }
        internal RecyclerListImplementation<T> RecyclerListImplementation { get; private set; }

        protected IThemeService ThemeService { get; private set; }

        /// <summary>
        /// Each constructor sets exactly one of ListImplementation and RecyclerListImplementation.
        /// The property getters take a null RecyclerListImplementation to mean the ListView backend
        /// is in use.
        /// </summary>
        internal ListDialog(ListImplementation<T> listImplementation)
        {
            ListImplementation = listImplementation;
            ListImplementation.OnItemSelected += (sender, item) => OnItemSelected(item);
            ListImplementation.OnShowFilterSelector += (sender, args) => OnShowFilterSelector();
            ListImplementation.OnDesignClicked += (sender, args) => OnDesignClicked();
        }

        public ListDialog(RecyclerListImplementation<T> recyclerListImplementation)
        {
            RecyclerListImplementation = recyclerListImplementation;
            RecyclerListImplementation.OnItemSelected += (sender, item) => OnItemSelected(item);
            RecyclerListImplementation.OnShowFilterSelector += (sender, args) => OnShowFilterSelector();
            RecyclerListImplementation.OnDesignClicked += (sender, args) => OnDesignClicked();
        }

        /// <summary>
        /// The parameterless path always picks the ListView backend.
        /// </summary>
        protected ListDialog() : this(new ListImplementation<T>())
        {
        }

        public override void OnDestroy()
        {
            // The backend releases its hold on the host before the references are dropped, and
            // after this the dialog holds no backend.
            ListImplementation?.OnDestroyHost();
            ListImplementation = null;
            RecyclerListImplementation?.OnDestroyHost();
            RecyclerListImplementation = null;
            base.OnDestroy();
        }

        #region Lifecycle
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(GetInflaterResource(), container, false);

            // Grab the theme
            Framework.Resolver.TryResolve(out IThemeService themeService);
            ThemeService = themeService;

            if (RecyclerListImplementation != null)
            {
                // Listeners stay detached while the views are swapped in, and OnStart attaches
                // them again once the new views are set.
                RecyclerListImplementation.UnsetListeners();

                // Grab the recycler list view component
                RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.RecyclerList);
                // A RecyclerView shows nothing without a layout manager, and SaveScrollPosition
                // and RestoreScrollPosition expect this one to be a LinearLayoutManager.
                RecyclerView.SetLayoutManager(new LinearLayoutManager(Context));

            }
            else
            {
                ListImplementation.UnsetListeners();

                // Grab the list view component
                ListView = view.FindViewById<ListView>(Resource.Id.List);
            }

            // Restore the previous scroll position of the list
            if (savedInstanceState != null)
            {
                // These keys match the ones written by OnSaveInstanceState. GetInt yields 0 for a
                // missing key, which RestoreScrollPosition treats as no scroll.
                _scrollIndex = savedInstanceState.GetInt("scrollIndex");
                _scrollTop = savedInstanceState.GetInt("scrollTop");
                RestoreScrollPosition();
            }

            DesignButton = view.FindViewById<Button>(Resource.Id.DesignButton);
            // The design button is optional in the layout. When it is present, its visibility
            // follows the IsDesignAllowed value set before the view is created.
            if (DesignButton != null)
            {
                DesignButton.Visibility = IsDesignAllowed ? ViewStates.Visible : ViewStates.Gone;
                DesignButton.Click += (sender, args) => OnDesignClicked();
            }

            // Set colors in toolbar
            ListToolbar = view.FindViewById<Toolbar>(Resource.Id.FilterBar);

            // Toolbar colours come from the theme service's branding colours, and the same
            // foreground colour serves both the title and the subtitle.
            if (ListToolbar != null)
            {
                ListToolbar.SetBackgroundColor(ThemeService.GetBrandingColor(BrandElement.ToolbarBackgroundColor).ToUIColor());
                ListToolbar.SetTitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.ToolbarForegroundColor).ToUIColor());
                ListToolbar.SetSubtitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.ToolbarForegroundColor).ToUIColor());
            }

            // Resize dialog to 90% width & height
            Rect rect = new Rect();
            // The visible display frame leaves out the system bars. For a 1080 by 1920 frame the
            // minimums become 972 by 1728 pixels, with the cast dropping any fraction.
            Activity.Window.DecorView.GetWindowVisibleDisplayFrame(rect);
            view.SetMinimumWidth((int)(rect.Width() * 0.9f));
            view.SetMinimumHeight((int)(rect.Height() * 0.9f));

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();

            // This pairs with OnStop, so backend events reach the dialog only while it is started,
            // and only the backend in use is called.
            ListImplementation?.SetListeners();
            RecyclerListImplementation?.SetListeners();
        }

        public override void OnStop()
        {
            base.OnStop();
            ListImplementation?.UnsetListeners();
            RecyclerListImplementation?.UnsetListeners();
        }
        #endregion

        #region Properties

        protected ProgressBar ProgressBar { get; set; }

        /// <summary>
        /// Opens the designer; shown while IsDesignAllowed.
        /// </summary>
        protected Button DesignButton { get; private set; }

        public bool IsDesignAllowed
        {
            // The getter reads from the recycler backend when it is present and from the list
            // backend otherwise. The setter writes to whichever backend exists.
            get { return RecyclerListImplementation == null ? ListImplementation.IsDesignAllowed : RecyclerListImplementation.IsDesignAllowed; }
            set
            {
                if (ListImplementation != null) ListImplementation.IsDesignAllowed = value;
                if (RecyclerListImplementation != null) RecyclerListImplementation.IsDesignAllowed = value;
            }
        }

        // Implementing methods: We must check which dialog type we are using on every method/property call, therefore we have unnecessary code, to get around that we can just call the matching method under that class and not worry about checking the type

        public ViewableCollection<T> Items
        {
            get { return RecyclerListImplementation == null ? ListImplementation.Items : RecyclerListImplementation.Items; }
            set
            {
                if (ListImplementation != null) ListImplementation.Items = value;
                if (RecyclerListImplementation != null) RecyclerListImplementation.Items = value;
            }
        }

        public FilterManager<T> FilterManager
        {
            get { return RecyclerListImplementation == null ? ListImplementation.FilterManager : RecyclerListImplementation.FilterManager; }
            set
            {
                if (ListImplementation != null) ListImplementation.FilterManager = value;
                if (RecyclerListImplementation != null) RecyclerListImplementation.FilterManager = value;
            }
        }

        public Func<T, string> ItemTitleSelector
        {
            get { return RecyclerListImplementation == null ? ListImplementation.ItemTitleSelector : RecyclerListImplementation.ItemTitleSelector; }
            set
            {
                if (ListImplementation != null) ListImplementation.ItemTitleSelector = value;
                if (RecyclerListImplementation != null) RecyclerListImplementation.ItemTitleSelector = value;
            }
        }

        public Func<T, object> SectionSelector
        {
            get { return RecyclerListImplementation == null ? ListImplementation.SectionSelector: RecyclerListImplementation.SectionSelector; }
            set
            {
                if (ListImplementation != null) ListImplementation.SectionSelector = value;
                if (RecyclerListImplementation != null) RecyclerListImplementation.SectionSelector = value;
            }
        }

        /// <summary>
        /// The backend-specific views and adapters return null when the other backend is in use,
        /// and their setters then do nothing.
        /// </summary>
        public RecyclerView RecyclerView
        {
            get { return RecyclerListImplementation?.RecyclerView; }
            set { if (RecyclerListImplementation != null) RecyclerListImplementation.RecyclerView = value; }
        }

        public ListView ListView
        {
            get { return ListImplementation?.ListView; }
            set { if (ListImplementation != null) ListImplementation.ListView = value; }
        }

        public ListAdapter<T> Adapter
        {
            get { return ListImplementation?.Adapter; }
            set { if (ListImplementation != null) ListImplementation.Adapter = value; }
        }

        public RecyclerListAdapter<T> RecyclerAdapter
        {
            get { return RecyclerListImplementation?.RecyclerAdapter; }
            set { if (RecyclerListImplementation != null) RecyclerListImplementation.RecyclerAdapter = value; }
        }

        public string SearchText
        {
            get { return RecyclerListImplementation == null ? ListImplementation.SearchText : RecyclerListImplementation.SearchText; }
            set
            {
                if (ListImplementation != null) ListImplementation.SearchText = value;
                if (RecyclerListImplementation != null) RecyclerListImplementation.SearchText = value;
            }
        }

        public Toolbar ListToolbar
        {
            get { return RecyclerListImplementation == null ? ListImplementation.ListToolbar : RecyclerListImplementation.ListToolbar; }
            set
            {
                if (ListImplementation != null) ListImplementation.ListToolbar = value;
                if (RecyclerListImplementation != null) RecyclerListImplementation.ListToolbar = value;
            }
        }
        #endregion

        protected virtual void OnItemSelected(T item)
        {
        }

        protected virtual void OnDesignClicked()
        {
        }

        /// <summary>
        /// Called when the user selects the Filter menu button
        /// </summary>
        protected virtual void OnShowFilterSelector()
        {
            // The editor session is opened before the filter dialog is shown and is handed to it
            // in the setup callback, so the dialog edits this list's FilterManager.
            var editorSession = FilterManager.BeginEditorSession();
            ((UmaActivity)Activity).DialogHandler.ShowDialogForResult<FilterDialog.FilterDialogItem, FilterDialog>("filterDialog", (dialog) =>
            {
               dialog.EditorSession = editorSession;
            }, false);
        }

        /// <summary>
        /// Scroll to a particular item in the list
        /// </summary>
        /// <param name="item">Item to scroll to</param>
        /// <param name="animated">Whether to animate during scroll</param>
        public void ScrollToItem(T item, bool animated)
        {
            // This delegates only to the recycler backend, so it requires a dialog built with a
            // RecyclerListImplementation.
            RecyclerListImplementation.ScrollToItem(item, animated);
        }

        #region Lifecycle

        void SaveScrollPosition()
        {
            if (RecyclerListImplementation != null)
            {
                // For the recycler backend this stores the first visible adapter position, and
                // RestoreScrollPosition scrolls back to it with the pixel offset.
                var layoutManager = RecyclerView.GetLayoutManager() as LinearLayoutManager;
                // FindFirstVisibleItemPosition returns -1 (NO_POSITION) when nothing is laid out,
                // and Math.Max clamps that to 0. Child 0 is the first attached view, and its Top
                // gives the pixel offset.
                _scrollIndex = Math.Max(0, layoutManager?.FindFirstVisibleItemPosition() ?? 0);
                var v = RecyclerView.GetChildAt(0);
                _scrollTop = (v == null) ? 0 : v.Top;
            }
            else
            {
                // For example, with item 12 first visible and shifted up 40 pixels, this stores 12
                // and -40.
                _scrollIndex = ListView.FirstVisiblePosition;
                View v = ListView.GetChildAt(0);
                _scrollTop = (v == null) ? 0 : v.Top;
            }
        }

        void RestoreScrollPosition()
        {
            // When both values are zero the list was at its top, so no scroll is queued.
            if (_scrollIndex != 0 || _scrollTop != 0)
            {
                if (RecyclerListImplementation != null)
                {
                    // Posting defers the scroll until after the pending layout pass, so the list
                    // has laid out its items. The 12 and -40 from above bring item 12 back with
                    // its top 40 pixels above the list's edge.
                    RecyclerView.Post(() => { (RecyclerView.GetLayoutManager() as LinearLayoutManager)?.ScrollToPositionWithOffset(_scrollIndex, _scrollTop); });
                }
                else { ListView.Post(() => { ListView.SetSelectionFromTop(_scrollIndex, _scrollTop); }); }
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The scroll position is read from the live views at save time, so it records where
            // the user left the list.
            SaveScrollPosition();
            outState.PutInt("scrollIndex", _scrollIndex);
            outState.PutInt("scrollTop", _scrollTop);
        }
        #endregion
    }
}
