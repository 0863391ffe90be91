/*
 * Builds the home dashboard tab. It shows a grid of feature tiles, each gated by a permission
 * check, plus any home-screen integrations from the data handler, and below them a list of
 * recently viewed work items. OnCreate injects dependencies through Resolver.BuildUp, and this
 * must happen before OnCreateTabView, which reads the local profile to create the recent data
 * store. OnViewCreated starts the recent-items fetch on a worker thread and then builds the tiles
 * synchronously. The recent cards are posted back to the UI thread and appended to the same
 * container after the tile rows. Each time the screen resumes, feature counts are fetched and
 * written into the tiles' indicator text, matched to menu items through each tile's Tag index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Graphics.Drawable;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Weltador.Mobile.MWorkOrder.Controls;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using Weltador.Mobile.MWorkOrder.Screens.ObjectInfo;
using Weltador.Mobile.MWorkOrder.Screens.StockMove;
using Weltador.Mobile.MWorkOrder.Screens.Stock;
using Weltador.Mobile.MWorkOrder.Screens.PoolTasks;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using WelriVio.Framework;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.Utility;
using Unity;
using MenuItem = WelriVio.UI.Controls.MenuItem;
using Strings = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Screens
{
    /// <summary>
    /// A tab view whose dashboard container holds the tile rows first and the recent-item cards
    /// after them; the resume-time count update walks that same container.
    /// </summary>
    [Activity]
    class HomeScreen : UmaTabView
    {
        private IAppPermissions _permissions;
        private IAppNavigationService _appNavigationService;
        private INavigationService _navigationService;
        private LinearLayout _dashboardButtonLayout;
        private IDataHandler _dataHandler;
        /// <summary>
        /// The tile source list, shared by the layout loop, the integration fetch and the count
        /// update; each tile's Tag is its index here, so this order must match the order the tiles
        /// were laid out in.
        /// </summary>
        private List<HomeScreenMenuItem> _menuItems;
        private IUser _userInfo;
        /// <summary>
        /// Created in OnCreateTabView from the local profile settings; it supplies the recent
        /// history and filters the user's task objects down to the recent ones.
        /// </summary>
        private RecentDataStore _rds;
        private ILocalProfile _localProfile;
        /// <summary>
        /// The recent history read from the store; when it is null or empty no recent section is
        /// shown.
        /// </summary>
        private string[] _executionInstanceList;
        private ISummaryDefController _summaryDefController;
        /// <summary>
        /// The number of tiles per grid row: 3 by default, raised to 6 on phones in Initialise,
        /// which also selects the larger text size of 12.
        /// </summary>
        private int _buttonsPerRow = 3;

        /// <summary>
        /// A menu item carrying the tile colour and the feature whose count fills the tile's
        /// indicator; items with no feature type are left out of the count request.
        /// </summary>
        private class HomeScreenMenuItem : MenuItem
        {
            public Android.Graphics.Color BackgroundColor { get; set; }
            public AppFeatureType? FeatureType { get; set; }
            public HomeScreenMenuItem(string text, int? id = null) : base(text, id) { }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // BuildUp runs the InjectionMethod Initialise on this existing instance, so the
            // services are set before OnCreateTabView uses _localProfile.
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with attachToRoot false; the caller attaches the returned view.
            var fragment = inflater.Inflate(Resource.Layout.HomeScreenLayout, container, false);
            // The container that receives the tile rows and later the recent-item cards.
            _dashboardButtonLayout = fragment.FindViewById<LinearLayout>(Resource.Id.screenContent);
            _rds = new RecentDataStore(_localProfile.Settings);
            return fragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Started first, but its cards are posted to the UI thread, which stays busy until
            // this method returns, so the recent section lands below the tiles.
            UpdateRecentItems(view);
            SetupDashboardButtons(view);
        }

        public override void OnResume()
        {
            base.OnResume();
            UpdateFeatureItems();//procedure to get indicator counts which may have been changed on another screen since this was last rendered
        }

        /// <summary>
        /// Called by Unity during BuildUp with resolved services; the UI controller is kept only as
        /// the source of summary definitions for the recent cards.
        /// </summary>
        [InjectionMethod]
        public void Initialise(
            INavigationService navigationService,
            IDataHandler dataHandler,
            IAppPermissions permissions,
            IUser userInfo,
            IAppNavigationService appNavigation,
            ILocalProfile localProfile,
            IUiController uiController)
        {
            _navigationService = navigationService;
            _dataHandler = dataHandler;
            _permissions = permissions;
            _userInfo = userInfo;
            _appNavigationService = appNavigation;
            _localProfile = localProfile;
            _summaryDefController = uiController;

            if (DeviceInfo.Type == DeviceType.Phone)
            {
                _buttonsPerRow = 6;
            }
        }

        private void SetupDashboardButtons(View view)
        {
            // Must be assigned before GetMobileIntegrations, which appends to this list.
            _menuItems = GetMenuItems(view);//construct menu item list

            // Fetches on a worker thread and waits for it, so the integration items are in the list
            // before the layout loop and the count lookup read it.
            GetMobileIntegrations(view);//add menu items for mobile integrations before the tiles are laid out

            //construct layout fields
            var outValue = new TypedValue();
            // Resolves the theme attribute to a style, reads that style's layout_margin in pixels
            // (0 when absent) and recycles the typed array; this spacing is used for all tile
            // margins.
            view.Context.Theme.ResolveAttribute(Resource.Attribute.AppTokens_DefaultScreenListHorizontalMargin, outValue, true);
            var arr = view.Context.ObtainStyledAttributes(outValue.Data, new int[] { Android.Resource.Attribute.LayoutMargin });
            var dimension = arr.GetDimensionPixelSize(0, 0);
            arr.Recycle();

            var displaySize = new Point();
            view.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetSize(displaySize);
            var buttonWidth = displaySize.X / _buttonsPerRow - dimension * _buttonsPerRow - dimension;
            var subTextView = new AppCompatTextView(view.Context, null, Resource.Attribute.AppTokens_DefaultScreenSupportingText) { LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent), Text = "0" };
            subTextView.Measure(View.MeasureSpec.MakeMeasureSpec(300, MeasureSpecMode.AtMost), View.MeasureSpec.MakeMeasureSpec(300, MeasureSpecMode.AtMost));
            var subTextHeight = subTextView.MeasuredHeight;

            // Zero width with a weight lets each row split its width among its tiles; every tile
            // gets the spacing as its right and bottom margin.
            var buttonLayoutParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { RightMargin = dimension, BottomMargin = dimension };
            var rowLayoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            LinearLayout rowLayout = null;
            var rowWeight = 1.0f;
            var startMargin = 0;
            var endMargin = dimension;
            // Builds one vertical tile per menu item and groups them into horizontal rows of up to
            // _buttonsPerRow tiles, each row appended to the dashboard container.
            for (var i = 0; i < _menuItems.Count; i++)
            {
                //Calc. top margin
                if (i == _buttonsPerRow)
                {
                    // Despite its name, endMargin is the tile's top margin: it is the spacing for
                    // the first row and 0 from the second row on, since bottom margins already
                    // separate the rows.
                    endMargin = 0;
                }

                //Start new row
                if (i % _buttonsPerRow == 0)
                {
                    // A new row starts at each multiple of _buttonsPerRow; only its first tile
                    // gets a left margin, so the outer edges match the gap left by each tile's
                    // right margin.
                    rowLayout = new LinearLayout(view.Context) { LayoutParameters = rowLayoutParams, Orientation = Android.Widget.Orientation.Horizontal };
                    // Worked example with 8 tiles at 3 per row: the rows hold 3, 3 and 2 tiles
                    // with weights 1/3, 1/3 and then 1/2, so the last two tiles stretch across the
                    // whole row.
                    rowWeight = 1.0f / Math.Min(_buttonsPerRow, _menuItems.Count - i);
                    _dashboardButtonLayout.AddView(rowLayout);
                    startMargin = dimension;
                }
                else
                {
                    startMargin = 0;
                }

                // Declared inside the loop, so each click handler below captures its own item.
                var menuItem = _menuItems[i];

                LinearLayout feature;
                // From KitKat on, the shared params are copied and overridden; on older versions
                // the same height, width, margins, weight and gravity are set field by field.
                if (App.AppVersion >= Android.OS.BuildVersionCodes.Kitkat)
                {
                    // Tag holds this tile's index into _menuItems, which UpdateFeatureItems uses
                    // to find the item.
                    feature = new LinearLayout(view.Context) { LayoutParameters = new LinearLayout.LayoutParams(buttonLayoutParams) { Weight = rowWeight, LeftMargin = startMargin, TopMargin = endMargin, Gravity = GravityFlags.Center }, Orientation = Android.Widget.Orientation.Vertical, Tag = i };
                }
                else
                {
                    feature = new LinearLayout(view.Context) { LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Height = buttonLayoutParams.Height, Width = buttonLayoutParams.Width, TopMargin = endMargin, LeftMargin = startMargin, RightMargin = dimension, BottomMargin = dimension, Weight = rowWeight, Gravity = GravityFlags.Center }, Orientation = Android.Widget.Orientation.Vertical, Tag = i };
                }

                feature.SetBackgroundColor(menuItem.BackgroundColor);

                // Phones, with six tiles per row, use size 12; other devices use 10.
                var textSize = (_buttonsPerRow == 6) ? 12 : 10;

                // Zero height with weight 1 lets the label fill the tile above the indicator text.
                var textView = new AppCompatTextView(view.Context, null, Resource.Attribute.AppTokens_DefaultScreenPrimaryText) { LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0) { Weight = 1.0f, Gravity = GravityFlags.Center }, Text = menuItem.Text, TextSize = textSize };

                // OnSelected is optional; a tile without one does nothing when tapped.
                feature.Click += (sender, args) => menuItem.OnSelected?.Invoke(menuItem, null);

                if (menuItem.Icon != null)
                {
                    var icon = menuItem.Icon;
                    // The icon is tinted to the label's text colour and drawn above the text.
                    DrawableCompat.SetTint(icon, textView.CurrentTextColor);
                    textView.SetCompoundDrawablesWithIntrinsicBounds(null, icon, null, null);
                }

                //Add a subtextview for indications
                var subText = new AppCompatTextView(view.Context, null, Resource.Attribute.AppTokens_DefaultScreenSupportingText) { LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent), TextSize = textSize, Visibility = ViewStates.Invisible };
                // This order matters: UpdateFeatureItems reads child index 1 of each tile as the
                // indicator text.
                feature.AddView(textView);
                feature.AddView(subText);

                rowLayout?.AddView(feature);
            }
        }

        /// <summary>
        /// Builds the fixed tiles in display order, adding each only when the permission check for
        /// its feature passes; with no permissions the list is empty.
        /// </summary>
        private List<HomeScreenMenuItem> GetMenuItems(View view)
        {
            var menuItems = new List<HomeScreenMenuItem>();

            if (_permissions.CanUseAppFeature(AppFeatureType.SeeMyWork))
            {
                // This tile is gated on SeeMyWork, but its count is requested under
                // ExecutionInstances.
                menuItems.Add(new HomeScreenMenuItem(Strings.MyWork)
                {
                    OnSelected = (item, menuItem) => _navigationService.NavigateTo<ExecutionInstanceList>(),
                    Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.icon_my_work),
                    BackgroundColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(view.Context, Resource.Color.screenMyWork)),
                    FeatureType = AppFeatureType.ExecutionInstances
                });
            }

            if (_permissions.CanUseAppFeature(AppFeatureType.SeeMyPool))
            {
                menuItems.Add(new HomeScreenMenuItem(Strings.PoolWork)
                {
                    OnSelected = (item, menuItem) => _navigationService.NavigateTo<PoolTasksList>(),
                    Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.icon_pool_work),
                    BackgroundColor = new Android.Graphics.Color(92, 125, 163),
                    FeatureType = AppFeatureType.SeeMyPool
                });
            }

            if (_permissions.CanUseAppFeature(AppFeatureType.CreateWorkOrder))
            {
                menuItems.Add(new HomeScreenMenuItem(Strings.NewWorkOrder)
                {
                    OnSelected = (item, menuItem) => _appNavigationService.NavigateToNewWork(NewWorkNavParam.ForNewWorkOrder()),
                    Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.IconWorkOrder),
                    BackgroundColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(view.Context, Resource.Color.screenEdgeContactRed)),
                    FeatureType = AppFeatureType.CreateWorkOrder
                });
            }

            if (_permissions.CanUseAppFeature(AppFeatureType.SeeObjects))
            {
                menuItems.Add(new HomeScreenMenuItem(Strings.Objects)
                {
                    OnSelected = (item, menuItem) => _navigationService.NavigateTo<ObjectInfoList>(),
                    Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.icon_products),
                    BackgroundColor = new Android.Graphics.Color(194, 0, 105),
                    FeatureType = AppFeatureType.SeeObjects
                });
            }

            // Both stock tiles pick a supplier-specific icon when the user type is Supplier, and a
            // mobile-worker icon otherwise.
            if(_permissions.CanUseAppFeature(AppFeatureType.StockTransactions))
            {
                menuItems.Add(new HomeScreenMenuItem(Strings.MoveStock)
                {
                    OnSelected = (item, menuItem) => _navigationService.NavigateTo<StockMoveMenu>(),
                    BackgroundColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(view.Context, Resource.Color.screenStockTransactions)),
                    Icon = ContextCompat.GetDrawable(Android.App.Application.Context, (_userInfo.MobileUserType == UserType.Supplier ? Resource.Drawable.CustomerMoveStock : Resource.Drawable.MobileWorkerMoveStock)),
                    FeatureType = AppFeatureType.StockTransactions
                });
            }

            if (_permissions.CanUseAppFeature(AppFeatureType.Measurement))
            {
                menuItems.Add(new HomeScreenMenuItem(Strings.Measurements)
                {
                    OnSelected = (item, menuItem) => _navigationService.NavigateTo<Measurements.MeasurementList>(),
                    Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.iconMeasurement),
                    BackgroundColor = new Android.Graphics.Color(236, 103, 6),
                    FeatureType = AppFeatureType.Measurement
                });
            }

            if (_permissions.CanUseAppFeature(AppFeatureType.SeeEForms))
            {
                // Opens the e-forms list with an employee survey entry point.
                menuItems.Add(new HomeScreenMenuItem(Strings.EForms)
                {
                    OnSelected = (item, menuItem) => _navigationService.NavigateTo<EformsList, SurveyNavParam>(SurveyNavParam.ForSurveyEntryPoint(SurveyEntryPoint.ForEmployee())),
                    Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.iconEForm),
                    BackgroundColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(view.Context, Resource.Color.screenMyWork)),
                    FeatureType = AppFeatureType.SeeEForms
                });
            }

            if(_permissions.CanUseAppFeature(AppFeatureType.SeeStock))
            {
                menuItems.Add(new HomeScreenMenuItem(Strings.Stock)
                {
                    OnSelected = (item, menuItem) => _navigationService.NavigateTo<StockList>(),
                    Icon = ContextCompat.GetDrawable(Android.App.Application.Context, (_userInfo.MobileUserType == UserType.Supplier ? Resource.Drawable.CustomerStockInventory : Resource.Drawable.MobileWorkerStockInventory)),
                    BackgroundColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(view.Context, Resource.Color.screenStockTransactions)),
                    FeatureType = AppFeatureType.SeeStock
                });
            }

            return menuItems;
        }

        private void UpdateRecentItems(View view)
        {
            // Runs off the UI thread and is not awaited; the store read and the task fetch both
            // happen in the background.
            _ = Task.Run(async () =>
            {
                //Fetch recent item info.
                _executionInstanceList = _rds.GetRecentHistoryData();

                // A null or empty history skips the fetch entirely.
                if ((_executionInstanceList?.Any() ?? false))
                {
                    //Get recent item objects
                    var userExecutionInstanceList = await _dataHandler.GetTaskObjectsAsync(_userInfo.UserId);
                    // The store matches the recent history against all of the user's task objects;
                    // a null result shows no section.
                    var executionInstances = _rds.GetExecutionInstanceHistory(userExecutionInstanceList);

                    if (executionInstances != null)
                    {
                        //Update UI with scheduled tasks
                        Activity.RunOnUiThread(() => ShowRecentItems(executionInstances, view.Context, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)));
                    }
                }
            });
        }

        /// <summary>
        /// Get home screen integrations from database and add them to the menu.
        /// </summary>
        private void GetMobileIntegrations(View view)
        {
            // ContinueWith reads the exception, which marks it observed, and the continuation
            // itself completes normally, so Wait returns even when the fetch throws.
            Task.Run(async () =>
            {
                // Only integrations of the two application feature types that are registered for
                // the Home screen become tiles.
                var mobileIntegrations = (await _dataHandler.GetMobileIntegrationsAsync()).Where(x => ((x.FeatureType == MobileExtFeatureType.WELTADORApplication) || (x.FeatureType == MobileExtFeatureType.WELTADORApp_CallWebMethod)) && (x.Screen == MobileIntegrationScreen.Home)).ToArray();

                if (mobileIntegrations.Count() > 0)
                {
                    foreach (var mobileIntegration in mobileIntegrations)
                    {
                        // Each handler captures its own integration and reads the user's
                        // integration parameters at tap time; every integration tile asks for
                        // counts under the XamarinIntegration feature type.
                        _menuItems.Add(new HomeScreenMenuItem(mobileIntegration.Name)
                        {
                            OnSelected = (item, menuItem) => _appNavigationService.NavigateToIntegrationAsync(mobileIntegration, _userInfo.GetIntegrationParameters()),
                            Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.icon_integration),
                            BackgroundColor = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(view.Context, Resource.Color.screenMyWork)),
                            FeatureType = AppFeatureType.XamarinIntegration
                        });
                    }
                }
            }).ContinueWith(t => t.Exception).Wait(); // A failed fetch adds no tiles.
        }

        /// <summary>
        /// Runs on the UI thread. It appends a bold header row, then for each task object a
        /// 2-pixel-high spacer and a clickable summary card, all directly to the dashboard
        /// container.
        /// </summary>
        private void ShowRecentItems(
            IEnumerable<TaskObject> executionInstances,
            Context context,
            ViewGroup.LayoutParams rowLayoutParams)
        {
            var recentHeaderLayout = new LinearLayout(context) { LayoutParameters = rowLayoutParams, Orientation = Android.Widget.Orientation.Horizontal };

            _dashboardButtonLayout.AddView(recentHeaderLayout);

            recentHeaderLayout.AddView(new TextView(context) { Text = Strings.Recently_Viewed, LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent), Typeface = Typeface.DefaultBold });

            foreach (var executionInstance in executionInstances)
            {
                // Wraps the task object with the data handler; the summary also drives the card's
                // leading and trailing views and the click navigation.
                var summary = new ExecutionInstanceSummary(executionInstance, _dataHandler);

                _dashboardButtonLayout.AddView(new LinearLayout(context) { Orientation = Android.Widget.Orientation.Vertical, LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 2) });

                //Summary card
                var common = new SummaryPanelContainer(context);
                // The header colour starts fully transparent and takes the item's state colour
                // unless that colour is opaque white.
                var headerState = UmaColor.FromArgb(0x00, 0x00, 0x00, 0x00);
                common.SummaryPanel.DataContext = summary;
                // The card's layout comes from the summary definition registered for
                // ExecutionInstanceSummary.
                common.SummaryPanel.SummaryDef = _summaryDefController.GetSummaryDef(typeof(ExecutionInstanceSummary));
                var headerColor = ExecutionInstanceHelper.GetExecutionInstanceStateColor(summary?.IsAllocated ?? false,
                    summary?.IsToPlan ?? false, summary?.ExecutionInstanceRow?.Objstate);

                if (!headerColor.Equals(UmaColor.FromArgb(0xFF, 0xFF, 0xFF, 0xFF)))
                {
                    headerState = headerColor;
                }

                // The card background is the header colour passed to Tint with white and 0.9, then
                // converted to a platform colour.
                common.SetBackgroundColor(headerState.Tint(UmaColors.White, 0.9).ToUIColor());

                // From KitKat on the card row is horizontal, and before that vertical.
                var feature = new LinearLayout(context) { LayoutParameters = rowLayoutParams, Orientation = ((App.AppVersion >= Android.OS.BuildVersionCodes.Kitkat) ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical) };

                WorkOrderSummaryView.UpdateLeadingView(common, summary, headerState, context); ;

                WorkOrderSummaryView.UpdateTrailingView(common, summary, context);

                feature.AddView(common);

                // Each card's handler captures its own summary.
                feature.Click += (sender, args) => RecentRow_Click(summary, args);

                _dashboardButtonLayout.AddView(feature);
            }
        }

        private void RecentRow_Click(ExecutionInstanceSummary item, EventArgs e)
        {
            // The key is built from the active work order number, mobile work order sequence and
            // task sequence, plus the execution instance sequence, which is null when the summary
            // has no execution instance row.
            var models = ExecutionInstancesNavParam.FromWorkTaskKey(new WorkTaskKey(item.ActiveWorkOrder.WoNo, item.MobileWorkOrder.MobileWorkOrderSeq, item.JtTask.TaskSeq, item.ExecutionInstanceRow?.ExecutionInstanceSeq));
            _navigationService.NavigateTo<ExecutionInstanceTabs, ExecutionInstancesNavParam>(models);
        }

        private void UpdateFeatureItems()
        {
            // Runs in the background and is not awaited; the views are walked from the worker
            // thread, and only the text and visibility changes are posted to the UI thread.
            _ = Task.Run(async () =>
            {
                // Requests counts for every menu item that has a feature type; the result is
                // looked up by feature type below.
                var allCounts = await _dataHandler.GetAppFeatureCounts(_menuItems
                    .OfType<HomeScreenMenuItem>()
                    .Where(x => x.FeatureType.HasValue)
                    .Select(x => x.FeatureType.Value).ToArray());
                // Tiles are found by their shape rather than by reference: a LinearLayout inside a
                // LinearLayout child of the container, whose child at index 1 is a TextView.
                for (int g = 0; g < _dashboardButtonLayout.ChildCount; g++)
                {
                    if (!(_dashboardButtonLayout.GetChildAt(g) is LinearLayout buttonLayout)) continue;
                    for (int r = 0; r < buttonLayout.ChildCount; r++)
                    {
                        if (!(buttonLayout.GetChildAt(r) is LinearLayout featureLayout)) continue;
                        var subText = featureLayout.GetChildAt(1) as TextView;
                        if (subText != null)
                        {
                            // The tile's Tag is its index into _menuItems, set when the tile was
                            // built.
                            var item = _menuItems[(int)featureLayout.Tag];
                            // A feature with no entry in the result leaves its indicator as it
                            // was, which on first load is invisible.
                            if (allCounts.TryGetValue(item.FeatureType.Value, out int count))
                            {
                                // count and subText are scoped to this iteration, so each posted
                                // update writes to its own tile; the number is formatted with the
                                // current culture.
                                Activity.RunOnUiThread(() => { subText.Text = count.ToString(CultureInfo.CurrentCulture); subText.Visibility = ViewStates.Visible; });
                            }
                        }
                    }
                }
            });
        }
    }
}
