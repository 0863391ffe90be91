/*
 * Shows a dashboard grid of tiles built from the injected home-page items, plus a status icon in
 * the action bar. OnCreateWithSession calls Resolver.BuildUp, and Unity then runs Initialize to
 * fill every dependency field, so nothing may read those fields before that call. The adapter
 * binds each tile and raises ItemClick with the tile's position, and the activity uses that
 * position to pick the matching dashboard item and navigate. Between OnResume and OnPause the
 * activity listens for data changes, refreshes the dynamic items and redraws the grid. The first
 * visible position is kept in a static field so the next instance can scroll back to it.
 */
namespace WelriVio.Framework.UI.Activities
{
    using System;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using AndroidX.RecyclerView.Widget;
    using WelriVio.AppData;
    using WelriVio.Framework.App;
    using WelriVio.Framework.UI.Elements;
    using WelriVio.Framework.UI.Navigation;
    using WelriVio.Framework.UI.Pages;
    using WelriVio.Localization;
    using WelriVio.Metadata;
    using WelriVio.UI.Controls;
    using WelriVio.UI.Helpers;
    using WelriVio.UI.Images;
    using WelriVio.UI.Navigation;
    using WelriVio.UI.Services;
    using WelriVio.Utility;
    using Prism.Events;
    using Unity;

    [Activity(Label = "Dashboard")]
    public class Home : SessionActivity, IPageLocation
    {
        public string PageName { get; } = "HomePage";

        /// <summary>
        /// Static, so the value is shared by every Home instance in the process: a new Home resumes
        /// at the position the previous one had when it paused.
        /// </summary>
        private static int _recyclerViewScrollPosition;

        private INavigator _navigator;
        private ITouchApp _touchApp;
        private IEventAggregator _eventAggregator;
        private IHomePageItems _homePageItems;
        private IMetadata _metaData;
        private IDataHandler _dataHandler;

        private RecyclerView _recyclerView;
        private ActionMenuItem _statusMenuItem;
        private HomeRecyclerViewAdapter _homeRecyclerViewAdapter;
        private string _viewId;

        /// <summary>
        /// Created on first read and then returned unchanged for the lifetime of this instance.
        /// </summary>
        public string ViewId
        {
            get
            {
                if (_viewId == null)
                {
                    _viewId = Guid.NewGuid().ToString();
                }

                return _viewId;
            }
        }

        /// <summary>
        /// Resolver.BuildUp must come first, because _touchApp, _homePageItems, _navigator and the
        /// other fields stay null until it triggers Initialize.
        /// </summary>
        protected override async void OnCreateWithSession(Bundle savedInstanceState)
        {
            Resolver.BuildUp(this);
            SetContentView(Resource.Layout.Home);
            this.Title = _touchApp.DisplayName;
            // Tiles are 150dp wide; a 411dp-wide screen gives 411 / 150 = 2.74, truncated to 2
            // columns.
            int columnHeadingsPerRow = CalculateNoOfColumns(this, 150);
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.MainRecyclerLayout);
            _recyclerView.SetLayoutManager(new GridLayoutManager(this, columnHeadingsPerRow));
            // The decoration gets the same column count as the layout manager so its offsets line
            // up with the grid; the 8dp spacing is converted to whole pixels.
            _recyclerView.AddItemDecoration(new HomeRecyclerViewItemDecoration(
                Convert.ToInt32(DisplayHelper.ConvertDpToPixel(8, this)),
                columnHeadingsPerRow));

            // The adapter reads the same DashboardItems collection that the click handler indexes,
            // so an adapter position maps directly to a dashboard item.
            _homeRecyclerViewAdapter = new HomeRecyclerViewAdapter(_navigator, this, _homePageItems.DashboardItems);
            _homeRecyclerViewAdapter.ItemClick += HomeRecyclerViewAdapter_ItemClick;
            _recyclerView.SetAdapter(_homeRecyclerViewAdapter);
            await SetStatusIndicatorAsync();
        }

        /// <summary>
        /// AdapterPosition is negative when the holder is not bound to an item at click time, so
        /// such clicks are ignored.
        /// </summary>
        private void HomeRecyclerViewAdapter_ItemClick(object sender, HomeRecyclerViewAdapterClickEventArgs e)
        {
            if (e.Position < 0)
            {
                return;
            }

            _homePageItems.DashboardItems[e.Position].NavigateToAsync(_navigator);
        }

        /// <summary>
        /// Detaches ItemClick so the adapter no longer calls into this activity.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _homeRecyclerViewAdapter.ItemClick -= HomeRecyclerViewAdapter_ItemClick;
        }

        /// <summary>
        /// Builds the status action item from the current status icon and redraws the menu; it is
        /// called on create and whenever the home-page items report a status change.
        /// </summary>
        protected async Task SetStatusIndicatorAsync()
        {
            var statusIcon = await StatusIcon.GetStatusIconAsync(_metaData, _dataHandler);
            // Any earlier item is removed first, so repeated calls replace the icon instead of
            // adding another one; if no icon is returned, the old one is simply removed.
            if (_statusMenuItem != null)
            {
                RemoveActionMenuItem(_statusMenuItem);
            }

            if (statusIcon != null)
            {
                var staticImageColor = statusIcon.Image.Color.Value;
                var statusOrRiskDrawable = new UmaImageView(Application.Context, statusIcon.Image).ToDrawable(24, 24);
                // The drawable is tinted here with the icon's own colour, which is why ShouldTint
                // is false below.
                ImageHelper.ApplyColorFilter(statusOrRiskDrawable, staticImageColor.ToUIColor());
                _statusMenuItem = new ActionMenuItem(Strings.Status)
                {
                    ShowAsAction = ShowAsAction.Always,
                    Icon = statusOrRiskDrawable,
                    ShouldTint = false,
                    Order = 99,
                    AutomationIdentifier = AutomationIdentifiers.StatusIndicatorIcon,
                };

                AddActionMenuItem(_statusMenuItem);
            }

            // Forces the options menu to be rebuilt so the added or removed item appears.
            InvalidateOptionsMenu();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Restores the position saved by the most recent OnPause of any Home instance.
            _recyclerView.ScrollToPosition(_recyclerViewScrollPosition);
            // The subscription is delivered on the UI thread because OnDataChanged touches the
            // RecyclerView.
            _eventAggregator.GetEvent<DataChangedEvent>().Subscribe(
                OnDataChanged,
                Prism.Events.ThreadOption.UIThread);

            // A full refresh on every resume picks up changes made while the activity was paused
            // and not subscribed.
            UpdateDynamicItems();
        }

        protected override void OnPause()
        {
            // Read before base.OnPause, while the layout manager still holds the current visible
            // state.
            _recyclerViewScrollPosition =
                ((GridLayoutManager)_recyclerView.GetLayoutManager()).FindFirstVisibleItemPosition();
            base.OnPause();
            _eventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
            // Unsubscribing and cancelling the pending update together stop refreshes while the
            // activity is not in the foreground.
            _homePageItems.CancelDynamicItemUpdate();
        }

        /// <summary>
        /// Detaches the two handlers attached in Initialize so _homePageItems no longer calls into
        /// this destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            _homePageItems.CountersUpdated -= HomePageItems_CountersUpdated;
            _homePageItems.StatusIndicatorChanged -= HomePageItems_StatusIndicatorChangedAsync;
            base.OnDestroy();
        }

        /// <summary>
        /// Passes the event's change set to the update, then tells the adapter that all tiles
        /// changed so each one is rebound.
        /// </summary>
        private async void OnDataChanged(DataChangedEventArgs args)
        {
            await _homePageItems.UpdateDynamicItems(args.ChangeSet);
            this._recyclerView.GetAdapter().NotifyDataSetChanged();
            _recyclerView?.Invalidate();
        }

        /// <summary>
        /// Same redraw as OnDataChanged, but calls the update without a change set.
        /// </summary>
        private async void UpdateDynamicItems()
        {
            await _homePageItems.UpdateDynamicItems();
            this._recyclerView.GetAdapter().NotifyDataSetChanged();
            _recyclerView?.Invalidate();
        }

        /// <summary>
        /// Called by Unity during Resolver.BuildUp; the handlers attached here are detached in
        /// OnDestroy.
        /// </summary>
        [InjectionMethod]
        public void Initialize(INavigator navigator, ITouchApp touchApp, IEventAggregator eventAggregator, IHomePageItems homePageItems, IMetadata metadata, IDataHandler dataHandler)
        {
            _navigator = navigator;
            _touchApp = touchApp;
            _eventAggregator = eventAggregator;
            _homePageItems = homePageItems;
            _metaData = metadata;
            _dataHandler = dataHandler;
            _homePageItems.CountersUpdated += HomePageItems_CountersUpdated;
            _homePageItems.StatusIndicatorChanged += HomePageItems_StatusIndicatorChangedAsync;
        }

        /// <summary>
        /// An async void wrapper so the event can await the indicator update.
        /// </summary>
        private async void HomePageItems_StatusIndicatorChangedAsync(object sender, EventArgs e)
        {
            await SetStatusIndicatorAsync();
        }

        /// <summary>
        /// Counter changes only need a rebind of every tile; the item list itself is not reloaded.
        /// </summary>
        private void HomePageItems_CountersUpdated(object sender, EventArgs e)
        {
            this._recyclerView?.GetAdapter().NotifyDataSetChanged();
            this._recyclerView?.Invalidate();
        }

        /// <summary>
        /// Calculate RecyclerView GridLayoutManager column count.
        /// https://developer.android.com/guide/topics/ui/layout/recyclerview#java.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="columnWidthDp">Column width in dp.</param>
        /// <returns>Column count.</returns>
        private int CalculateNoOfColumns(Context context, float columnWidthDp)
        {
            var displayMetrics = context.Resources.DisplayMetrics;
            // Converts the width from pixels to dp; for example 1080 px at density 2.625 gives
            // about 411 dp.
            var screenWidthDp = displayMetrics.WidthPixels / displayMetrics.Density;
            return (int)(screenWidthDp / columnWidthDp);
        }

        private class HomeRecyclerViewAdapter : RecyclerView.Adapter
        {
            /// <summary>
            /// Holds the caller's collection, so ItemCount and bound items reflect its current
            /// contents.
            /// </summary>
            private readonly ViewableCollection<AppMenuItem> _recylerViewData;
            private readonly Context _mContext;
            /// <summary>
            /// Overwritten on every bind and only read inside OnBindViewHolder.
            /// </summary>
            private HomeRecyclerViewAdapterViewHolder _viewholder;
            private readonly INavigator _navigator;

            public event EventHandler<HomeRecyclerViewAdapterClickEventArgs> ItemClick;

            public HomeRecyclerViewAdapter(INavigator navigator, Context c, ViewableCollection<AppMenuItem> data)
            {
                _mContext = c;
                _recylerViewData = data;
                _navigator = navigator;
            }

            public override int ItemCount => _recylerViewData.Count;

            /// <summary>
            /// Picks one foreground colour for text and icon: the branding StatusInformation colour
            /// when the current branding profile defines it, otherwise a colour derived from the
            /// tile's background.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                _viewholder = holder as HomeRecyclerViewAdapterViewHolder;
                var appMenuItem = _recylerViewData[position];
                var backgroundColor = appMenuItem.Color;
                Android.Graphics.Color foregroundColor;
                Resolver.TryResolve(out IThemeService themeService);
                if (themeService.CurrentBrandingProfile != null &&
                    themeService.CurrentBrandingProfile.ElementColorDetails.ContainsKey(BrandElement.StatusInformation))
                {
                    foregroundColor = themeService.GetBrandingColor(BrandElement.StatusInformation).ToUIColor();
                }
                else
                {
                    foregroundColor = backgroundColor.ToForegroundColor().ToUIColor();
                }

                _viewholder.Container.Background = WidgetUtils.GenerateBackgroundForButton(backgroundColor);
                _viewholder.SubText.Text = appMenuItem.SubText;
                _viewholder.SubText.SetTextColor(foregroundColor);
                _viewholder.MainText.Text = appMenuItem.Label;
                _viewholder.MainText.SetTextColor(foregroundColor);
                // A new 32x32 drawable is made on each bind; SrcIn then recolours it to the
                // foreground colour while keeping its shape.
                _viewholder.IconDrawable = new UmaImageView(_mContext, appMenuItem.Image).ToDrawable(32, 32);

                _viewholder.IconDrawable.SetColorFilter(foregroundColor, Android.Graphics.PorterDuff.Mode.SrcIn);

                this._viewholder.Icon.SetImageDrawable(_viewholder.IconDrawable);
            }

            /// <summary>
            /// Passed to each view holder as its click callback, so every tile click is raised
            /// through ItemClick.
            /// </summary>
            public void OnClick(HomeRecyclerViewAdapterClickEventArgs args)
            {
                ItemClick?.Invoke(this, args);
            }

            /// <summary>
            /// Returns an empty vertical LinearLayout; the view holder constructor adds the child
            /// views, and viewType is ignored because there is only one tile layout.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                LinearLayout layout = new LinearLayout(_mContext);
                layout.ContentDescription = AutomationIdentifiers.DashboardMenuItem;
                layout.Orientation = Orientation.Vertical;
                layout.LayoutParameters = new LinearLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent);

                return new HomeRecyclerViewAdapterViewHolder(layout, _mContext, OnClick);
            }
        }

        public class HomeRecyclerViewAdapterViewHolder : RecyclerView.ViewHolder
        {
            private LinearLayout _container;
            private TextView _subText;
            private TextView _mainText;
            private ImageView _icon;
            private Android.Graphics.Drawables.Drawable _iconDrawable;

            public LinearLayout Container
            {
                get { return _container; }
            }

            public TextView SubText
            {
                get { return _subText; }
            }

            public TextView MainText
            {
                get { return _mainText; }
            }

            public ImageView Icon
            {
                get { return _icon; }
            }

            public Android.Graphics.Drawables.Drawable IconDrawable
            {
                get { return _iconDrawable; }
                set { _iconDrawable = value; }
            }

            /// <summary>
            /// Builds the tile's children in code: a right-aligned single-line sub text on top,
            /// then the icon, then a two-line main label that ends in an ellipsis.
            /// </summary>
            public HomeRecyclerViewAdapterViewHolder(View itemView, Context context, System.Action<HomeRecyclerViewAdapterClickEventArgs> clickListener)
                : base(itemView)
            {
                _container = (LinearLayout)itemView;

                // Create the sub text view.
                _subText = new TextView(context);
                LinearLayout.LayoutParams subTextParams = new LinearLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent);
                subTextParams.Gravity = GravityFlags.Right;
                subTextParams.SetMarginDp(context, 5);
                _subText.LayoutParameters = subTextParams;
                _subText.SetPadding(0, 0, 0, 0);
                _subText.Gravity = GravityFlags.Right;
                _subText.SetLines(1);
                _subText.SetMaxLines(1);

                // Create the main text view.
                _mainText = new TextView(context);
                LinearLayout.LayoutParams mainTextParams = new LinearLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent);
                mainTextParams.Gravity = GravityFlags.CenterHorizontal;
                mainTextParams.SetMarginDp(context, 5);
                _mainText.LayoutParameters = mainTextParams;
                _mainText.SetPadding(5, 0, 5, 10);
                _mainText.Gravity = GravityFlags.Center;
                _mainText.SetLines(2);
                _mainText.SetMaxLines(2);
                _mainText.Ellipsize = Android.Text.TextUtils.TruncateAt.End;

                // Create the image view.
                LinearLayout.LayoutParams iconParams = new LinearLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent);

                iconParams.Gravity = GravityFlags.CenterHorizontal;
                _icon = new ImageView(context);
                iconParams.SetMarginDp(context, 5, 0, 5, 0);
                _icon.LayoutParameters = iconParams;

                // Add the views to container.
                _container.AddView(_subText);
                _container.AddView(_icon);
                _container.AddView(_mainText);

                // Attach on Click Listener.
                _container.Clickable = true;
                // AdapterPosition is read at click time, not at construction, because holders are
                // recycled for other positions.
                _container.Click += (sender, e) => { clickListener(new HomeRecyclerViewAdapterClickEventArgs(itemView, this.AdapterPosition)); };
            }
        }

        public class HomeRecyclerViewAdapterClickEventArgs : EventArgs
        {
            public View View { get; }

            public int Position { get; }

            public HomeRecyclerViewAdapterClickEventArgs(View view, int position)
            {
                View = view;
                Position = position;
            }
        }

        public class HomeRecyclerViewItemDecoration : RecyclerView.ItemDecoration
        {
            private int _spanCount;
            private int _spacing;

            public HomeRecyclerViewItemDecoration(int spacing, int spanCount)
            {
                _spacing = spacing;
                _spanCount = spanCount;
            }

            /// <summary>
            /// Splits the spacing so that inner gaps and outer edges are all about one spacing
            /// wide; with 21 px and 2 columns, column 0 gets left 21 and right 10, column 1 gets
            /// left 11 and right 21.
            /// </summary>
            public override void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                base.GetItemOffsets(outRect, view, parent, state);
                int position = parent.GetChildAdapterPosition(view);
                int column = position % _spanCount;

                outRect.Left = _spacing - column * _spacing / _spanCount;
                outRect.Right = (column + 1) * _spacing / _spanCount;

                // Only the first row gets top spacing; the bottom spacing on every item separates
                // the rows below it.
                if (position < _spanCount)
                {
                    outRect.Top = _spacing;
                }

                outRect.Bottom = _spacing;
            }
        }
    }
}
