/*
 * Builds a tab that shows a grid of coloured count tiles for work-order groups, with a dropdown
 * above it to choose how the groups are formed. OnCreate injects dependencies, OnCreateTabView
 * inflates the layout and reads a margin from the theme, and OnViewCreated restores the saved
 * grouping, then builds the dropdown and the tiles. SetupButtons loads priorities and per-group
 * counts, lays the tiles out in rows, and keeps only rows that have at least one nonzero count.
 * Tapping a tile with data opens a list filtered by that tile's group. Picking a menu entry
 * rebuilds both parts and saves the choice under "WorkOrderGroupingType".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Graphics.Drawable;
using Android.Util;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using WelriVio.Framework;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Unity;
using PopupMenu = Android.Widget.PopupMenu;
using Orientation = Android.Widget.Orientation;

namespace Weltador.Mobile.MWorkOrder.Screens
{
    public class AggregateDataViewController : UmaTabView
    {
        LinearLayout _groupViewDropDown;
        LinearLayout _groupViewButtons;
        /// <summary>
        /// Tiles per row. SetupButtons overwrites this for the known grouping types before it
        /// builds tiles, because GetButtonLayout divides the screen width by it.
        /// </summary>
        int _buttonsPerRow = 3;
        int _margin;

        /// <summary>
        /// Filter groups for the current grouping, indexed by each tile's Tag. It is replaced on
        /// every rebuild, so tags always match the tiles on screen.
        /// </summary>
        List<List<object>> _groups;

        IEnumerable<MaintenancePriorityRow> _priorities;
        IAppPermissions _permissions;
        INavigationService _navigationService;
        IDataHandler _dataHandler;
        IUser _userInfo;
        ISettings _settings;
        GroupingType _selectedItem;

        PopupMenu _pm;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // BuildUp runs the [InjectionMethod] Initialise, so all services are set before any
            // view is created.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialise(INavigationService navigationService, IDataHandler dataHandler, IAppPermissions permissions, IUser userInfo, WelriVio.Framework.Profiles.ILocalProfile localProfile)
        {
            _navigationService = navigationService;
            _dataHandler = dataHandler;
            _permissions = permissions;
            _userInfo = userInfo;
            // The grouping choice is read from and written to this settings subgroup.
            _settings = localProfile.Settings.GetSubGroup("Views/Home");
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.aggregate_data_layout, container, false);

            _groupViewDropDown = view.FindViewById<LinearLayout>(Resource.Id.titleview);
            _groupViewButtons = view.FindViewById<LinearLayout>(Resource.Id.homegroupview);

            TypedValue typedValue = new TypedValue();
            // Resolves the theme attribute to the style resource it points at, then reads
            // layout_margin from that style. The margin defaults to 0 pixels if it is absent.
            _groupViewButtons.Context.Theme.ResolveAttribute(Resource.Attribute.listPreferredItemPaddingLeft, typedValue, true);
            TypedArray arr = _groupViewButtons.Context.ObtainStyledAttributes(typedValue.Data, new int[] { global::Android.Resource.Attribute.LayoutMargin });
            _margin = arr.GetDimensionPixelSize(0, 0);
            // The TypedArray must be recycled once its value has been read.
            arr.Recycle();

            return view;
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Falls back to WorkOrderType_Priority when no grouping has been saved yet.
            _selectedItem = _settings.GetEnum<GroupingType>("WorkOrderGroupingType", GroupingType.WorkOrderType_Priority);

            // The dropdown is built synchronously, so the header is in place while the tile data
            // is still loading.
            SetupDropDown();
            await SetupButtons();
        }

        private async Task SetupButtons()
        {
            var displaySize = new Point();
            // Gets the full display width in pixels, which is used to size each tile.
            _groupViewButtons.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetSize(displaySize);

            _priorities = await _dataHandler.GetPrioritiesAsync();

            // Clears the tiles from a previous grouping when this runs again after a menu change.
            if (_groupViewButtons.ChildCount > 0)
            {
                _groupViewButtons.RemoveAllViews();
            }

            // For any other grouping value, _buttonsPerRow keeps whatever value it had before.
            if (_selectedItem == GroupingType.WorkOrderType_Priority)
            {
                _buttonsPerRow = QuickFilterHelper.WOTypeFilter.Count;
            }
            else if (_selectedItem == GroupingType.Timeline_Priority ||
                            _selectedItem == GroupingType.Timeline_WorkOrderType)
            {
                _buttonsPerRow = QuickFilterHelper.TimeLineFilters.Count;
            }

            _groups = QuickFilterHelper.MakeFilterGroups(_selectedItem, _priorities);
            // Each entry holds at least a header and a subheader. These two strings also form the
            // count key, "header-subheader".
            List<List<string>> displayTexts = QuickFilterHelper.MakeFilterDisplayTexts(_groups);
            var eiCounts = await _dataHandler.GetWoCountsForGroupedDataAsync(_selectedItem, _groups);

            List<LinearLayout> horizentalLayouts = new List<LinearLayout>();
            // Steps through the entries one row at a time. For example, 7 entries with 3 per row
            // give rows starting at i = 0, 3 and 6, and the last row has a single tile.
            for (int i = 0; i < displayTexts.Count; i += _buttonsPerRow)
            {
                var horizentalLayout = new LinearLayout(_groupViewButtons.Context);
                var anyData = false;

                for (int j = 0; j < _buttonsPerRow; j++)
                {
                    // Guards the last, partial row against reading past the end of the list.
                    if (i + j < displayTexts.Count)
                    {
                        var key = displayTexts[i + j][0] + "-" + displayTexts[i + j][1];
                        // A group with no entry in the counts is shown as 0.
                        var count = (eiCounts.ContainsKey(key) == true) ? eiCounts[key] : 0;

                        // i + j becomes the tile's Tag (its index into _groups), and j is the
                        // column that selects the colour.
                        var buttonLayout = GetButtonLayout(displayTexts[i + j][0], displayTexts[i + j][1], count, i + j, displaySize, j);
                        horizentalLayout.AddView(buttonLayout);

                        if (count > 0)
                        {
                            anyData = true;
                        }
                    }

                }

                // add a new row if there is any Eis
                if (anyData == true)
                {
                    // Only rows with data are kept, so rows whose tiles are all zero never appear.
                    horizentalLayout.Orientation = Orientation.Horizontal;
                    horizentalLayouts.Add(horizentalLayout);
                }
            }

            // change it to the new buttons
            foreach (var row in horizentalLayouts)
            {
                _groupViewButtons.AddView(row);
            }
        }

        private LinearLayout GetButtonLayout(string header, string subHeader, int count, int id, Point size, int columnIndex)
        {
            // Tile height is derived from a third of the screen width minus four margins. For
            // example, with width 1080 and margin 16: 360 - 64 = 296, which gives 98 on a phone
            // (÷3) and 222 on a tablet (×3/4).
            var height = (DeviceInfo.Type == DeviceType.Phone) ? (size.X / 3 - _margin * 3 - _margin) / 3 : (size.X / 3 - _margin * 3 - _margin) * 3 / 4;
            // With width 1080, margin 16 and 3 per row: (1080 - 64) / 3 = 338 pixels per tile.
            var actualWidth = (size.X - _margin * 4) / _buttonsPerRow;
            var width = actualWidth;
            var textMargin = 15;

            var viewLayout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            viewLayout.LeftMargin = _margin;
            viewLayout.RightMargin = _margin;
            // Resets the margins of the whole tile area on every call; the values are the same
            // each time.
            _groupViewButtons.LayoutParameters = viewLayout;

            var containerLayout = new LinearLayout.LayoutParams(width, height);
            // width equals actualWidth, so this left margin is always 0.
            containerLayout.LeftMargin = width - actualWidth;
            containerLayout.TopMargin = _margin;
            containerLayout.RightMargin = _margin;

            var container = new LinearLayout(_groupViewButtons.Context);
            container.LayoutParameters = containerLayout;
            container.Orientation = Orientation.Vertical;
            // The boxed int is read back in Button_TouchUpInside to find the tile's group.
            container.Tag = id; // pass to event handler

            // Tiles with a zero count get no click handler, so empty groups cannot be opened.
            if (count > 0)
            {
                container.Click += Button_TouchUpInside;
            }

            var titleLayout = new LinearLayout(_groupViewButtons.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(width, height / 3),
                Tag = 20,
            };
            var dataLayout = new LinearLayout(_groupViewButtons.Context)
            {
                Orientation = Orientation.Vertical,
                LayoutParameters = new LinearLayout.LayoutParams(width, 2 * height / 3),
                Tag = 30,
            };

            var headerTextView = new TextView(_groupViewButtons.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(width, height / 2),
                Text = header,
                TextSize = (DeviceInfo.Type == DeviceType.Phone) ? 22 : 12,
                Top = 10
            };
            titleLayout.AddView(headerTextView);
            titleLayout.SetGravity(GravityFlags.Top);
            titleLayout.SetPadding(textMargin, 0, 0, 0);

            var subHeaderTextView = new TextView(_groupViewButtons.Context)
            {
                Text = subHeader,
                TextSize = (DeviceInfo.Type == DeviceType.Phone) ? 15 : 10,
            };
            dataLayout.AddView(subHeaderTextView, 0);
            dataLayout.SetGravity(GravityFlags.Bottom);

            var countHolderLayout = new LinearLayout(_groupViewButtons.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(width, ViewGroup.LayoutParams.WrapContent)
            };

            var countTextView = new TextView(_groupViewButtons.Context)
            {
                Text = string.Format("{0:#}", count),
                TextSize = (DeviceInfo.Type == DeviceType.Phone) ? 20 : 11
            };

            // Empty tiles use rank 0. Otherwise the rank is the column plus one, so each column
            // has its own colour.
            var color = FilterHelper.GetRankColor((count > 0) ? columnIndex + 1 : 0);
            var colorFore = color.ToForegroundColor().ToUIColor();
            container.SetBackgroundColor(color.ToUIColor());
            headerTextView.SetTextColor(colorFore);
            subHeaderTextView.SetPadding(textMargin, 0, 0, 0);
            subHeaderTextView.SetTextColor(colorFore);
            countTextView.SetPadding(0, 0, textMargin, 0);
            countTextView.SetTextColor(colorFore);
            countHolderLayout.AddView(countTextView);
            // A translucent black strip (alpha 20) behind the count sets it apart from the tile
            // colour.
            countHolderLayout.SetBackgroundColor(new Color(0, 0, 0, 20));

            countHolderLayout.SetGravity(GravityFlags.Right);
            dataLayout.AddView(countHolderLayout, 1);

            container.AddView(titleLayout, 0);
            container.AddView(dataLayout, 1);

            return container;
        }

        private void SetupDropDown()
        {
            // Called again on every grouping change, so the old header is removed first.
            if (_groupViewDropDown.ChildCount > 0)
            {
                _groupViewDropDown.RemoveAllViews();
            }

            var headerLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            headerLayout.AddRule(LayoutRules.AlignParentLeft);
            var dropdownArrowLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            dropdownArrowLayout.AddRule(LayoutRules.AlignParentRight);

            var header = new TextView(_groupViewDropDown.Context)
            {
                Text = _selectedItem.ToLocalisedString(),
                TextSize = (DeviceInfo.Type == DeviceType.Phone) ? 20 : 16,
                TextAlignment = TextAlignment.Center,
                LayoutParameters = headerLayout,
            };
            header.SetAllCaps(false);
            header.SetTextColor(Color.Black);
            header.SetPadding(_margin, _margin, 0, 0);

            var arrowDrawable = VectorDrawableCompat.Create(_groupViewDropDown.Context.Resources, Resource.Drawable.ic_drop_drown_triangle, _groupViewDropDown.Context.Theme);
            ImageButton arrow = new ImageButton(_groupViewDropDown.Context);
            arrow.SetImageDrawable(arrowDrawable);
            arrow.SetColorFilter(Color.White);
            arrow.SetBackgroundColor(Color.Purple);
            arrow.LayoutParameters = dropdownArrowLayout;

            _groupViewDropDown.SetPadding(_margin, _margin, _margin, _margin);
            var backgroundDrawable = new GradientDrawable();
            backgroundDrawable.SetColor((int)Color.White);
            backgroundDrawable.SetStroke(8, Color.Purple);

            var headerLayoutHolder = new RelativeLayout(_groupViewDropDown.Context)
            {
                Background = backgroundDrawable,
            };
            headerLayoutHolder.SetPadding(_margin, _margin, _margin, _margin);

            // The popup anchors to the arrow. Each item id is the GroupingType value, which
            // MenuItem_Click casts back.
            _pm = new PopupMenu(_groupViewDropDown.Context, arrow);
            _pm.Menu.Add(0, (int)GroupingType.WorkOrderType_Priority, 0, GroupingType.WorkOrderType_Priority.ToLocalisedString());
            _pm.Menu.Add(0, (int)GroupingType.Timeline_Priority, 1, GroupingType.Timeline_Priority.ToLocalisedString());
            _pm.Menu.Add(0, (int)GroupingType.Timeline_WorkOrderType, 2, GroupingType.Timeline_WorkOrderType.ToLocalisedString());
            // An exclusive checkable group, so at most one grouping shows as checked.
            _pm.Menu.SetGroupCheckable(0, true, true);
            _pm.Menu.FindItem((int)_selectedItem).SetChecked(true);
            _pm.MenuItemClick += (sender, args) =>
            {
                MenuItem_Click(sender, args);
            };

            arrow.Click += (s, e) =>
            {
                _pm.Show();
            };

            headerLayoutHolder.Click += (s, e) =>
            {
                _pm.Show();
            };

            headerLayoutHolder.AddView(header);
            headerLayoutHolder.AddView(arrow);
            _groupViewDropDown.AddView(headerLayoutHolder);
        }

        void Button_TouchUpInside(object sender, EventArgs e)
        {
            var button = sender as LinearLayout;
            if (button != null)
            {
                // Unboxes the tile's Tag to select the matching group for the navigation
                // parameter.
                var navParam = FilterHelper.MakeEiNavParam(_groups[(int)button.Tag]);
                _navigationService.NavigateTo<ExecutionInstanceList, ExecutionInstancesNavParam>(navParam);
            }

        }

        private async void MenuItem_Click(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // SetupDropDown recreates _pm, which is why the check mark below is set on the new
            // menu. The setting is saved only after the tiles have been rebuilt.
            _selectedItem = (GroupingType)e.Item.ItemId;
            SetupDropDown();
            await SetupButtons();
            _settings.Set("WorkOrderGroupingType", _selectedItem);

            _pm.Menu.FindItem((int)_selectedItem).SetChecked(true);
        }
    }
}
