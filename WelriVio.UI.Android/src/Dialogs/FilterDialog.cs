/*
 * Shows every filter from an editor session's groups as a checkable, searchable list in a dialog
 * with a branded toolbar. OnCreate builds the items from EditorSession, so EditorSession must be
 * assigned before the dialog is created, and OnCreateView then wires the toolbar and a search view
 * whose text becomes SearchText, which the nested adapter's OnFilterItem matches names against.
 * Tapping an item flips its filter's IsEnabled directly. With a single group that disallows
 * multiple enabled filters, the tap also passes the item to OnDismissed and closes the dialog.
 * Cancelling passes null instead.
 */
using WelriVio.UI.Controls;
using WelriVio.UI.Filters;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using WelriVio.UI.Helpers;
using Strings = WelriVio.Localization.Strings;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using W = Android.Widget;
using Android.Content.Res;
using Android.Content;
using WelriVio.UI.Services;
using WelriVio.Utility.Android;
using Android.App;

namespace WelriVio.UI.Dialogs
{
    public class FilterDialog : ListDialog<FilterDialog.FilterDialogItem>
    {
        /// <summary>
        /// Null until OnCreateView runs, so before then the Title getter returns null and the
        /// setter silently drops its value.
        /// </summary>
        private AndroidX.AppCompat.Widget.Toolbar _toolbar;

        private readonly FilterListAdapter _adapter;
        /// <summary>
        /// Chosen once in UpdateItems and read in OnItemSelected: when true, one tap selects and
        /// closes the dialog instead of only toggling.
        /// </summary>
        private bool _simpleSelector;

        private W.SearchView _searchView;
        /// <summary>
        /// Both search fields are null before OnCreateView; SetSearchViewQuery uses
        /// null-conditional calls, so calling it earlier does nothing.
        /// </summary>
        private IMenuItem _searchMenuItem;

        public IFilterEditorSession EditorSession { get; set; }

        public string Title
        {
            get => _toolbar?.Title;
            set
            {
                if (_toolbar != null)
                {
                    _toolbar.Title = value;
                }
            }
        }

        public FilterDialog()
        {
            // Created and assigned in the constructor so it already exists when UpdateItems sets
            // its SectionSelector during OnCreate.
            _adapter = new FilterListAdapter();
            Adapter = _adapter;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // UpdateItems reads EditorSession.FilterGroups without a null check, so EditorSession
            // has to be set before this point.
            UpdateItems();
        }

        protected override int GetInflaterResource()
        {
            return Resource.Layout.ListDialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.SetupDialog(Dialog);
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            // Runs only after _toolbar is assigned, because the Title setter ignores values while
            // the toolbar is null.
            this.Title = Strings.Filter;
            _searchMenuItem = _toolbar.Menu.Add(new ActionMenuItem(Strings.Search, default)
            {
                ShowAsAction = ShowAsAction.Always,
                Icon = ContextCompat.GetDrawable(Android.App.Application.Context, UI.Resource.Drawable.abc_ic_commit_search_api_mtrl_alpha),
                ShouldTint = true,
                TintColor = (int)ThemeService.GetBrandingColor(BrandElement.BrandText).ToUIColor(),
                AutomationIdentifier = AutomationIdentifiers.SearchButton

            });

            _toolbar.SetBackgroundColor(ThemeService.GetBrandingColor(BrandElement.BrandColorPrimary).ToUIColor());
            _toolbar.SetTitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.BrandText).ToUIColor());
            _toolbar.SetSubtitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.BrandText).ToUIColor());

            _searchView = new W.SearchView(_toolbar.Context);
            // Every keystroke replaces SearchText; the adapter's OnFilterItem compares filter
            // names against it.
            _searchView.QueryTextChange += _searchView_QueryTextChange;
            _searchView.SetAutomationIdentifier(AutomationIdentifiers.SearchBar);

            _searchMenuItem.SetActionView(_searchView);
            return view;
        }

        public void SetSearchViewQuery(string query, bool submit = true)
        {
            // The action view is expanded first so the search field is open and showing the query
            // that is set next.
            _searchMenuItem?.ExpandActionView();
            _searchView?.SetQuery(query, submit);
        }

        private void _searchView_QueryTextChange(object sender, W.SearchView.QueryTextChangeEventArgs e)
        {
            SearchText = e.NewText;
        }

        private void UpdateItems()
        {
            // All items, the sort order and the section selector are set inside the scope returned
            // by DeferRefresh, which is disposed only after every change is applied.
            using (Items.DeferRefresh())
            {
                _simpleSelector = false;
                // Example: one group with AllowEnablingMultiple false gives the one-tap selector;
                // two groups, or one group that allows several enabled filters, gives toggling
                // with sections.
                if (EditorSession.FilterGroups.Count() == 1 && !EditorSession.FilterGroups.First().AllowEnablingMultiple)
                {
                    _simpleSelector = true;
                }

                var enablingPosition = 0;
                // Records each item's place in session order across all groups, e.g. group A with
                // a1 and a2 then group B with b1 gives 0, 1 and 2. FilterDialogItem does not
                // override Equals, so each instance is its own key.
                var positions = new Dictionary<FilterDialogItem, int>();
                foreach (var fg in EditorSession.FilterGroups)
                {
                    foreach (var filter in fg.Filters)
                    {
                        var filterDialogItem = new FilterDialogItem
                        {
                            Filter = filter,
                            Group = fg
                        };

                        positions[filterDialogItem] = enablingPosition++;
                        Items.Add(filterDialogItem);
                    }
                }

                // The comparer looks items up in positions, which works because every item in the
                // list was added to that dictionary just above.
                Items.Sort = (x, y) =>
                {
                    var xPosition = positions[x];
                    var yPosition = positions[y];
                    return xPosition.CompareTo(yPosition);
                };

                if (_simpleSelector)
                {
                    _adapter.SectionSelector = null;
                }
                else
                {
                    // Section headers are drawn only in toggle mode, grouping items by the
                    // IFilterGroup they came from.
                    _adapter.SectionSelector = x => x.Group;
                }
            }
        }

        protected override void OnItemSelected(FilterDialogItem item)
        {
            item.Filter.IsEnabled = !item.Filter.IsEnabled;
            // Redraws the rows so IsChecked shows the new state; the filter itself is already
            // changed, which is why cancelling later does not undo toggles.
            _adapter.NotifyDataSetChanged();

            if (_simpleSelector)
            {
                // In one-tap mode the chosen item is passed to OnDismissed before the dialog
                // closes.
                OnDismissed(item);
                this.Dismiss();
            }
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            OnDismissed(null);
            base.OnCancel(dialog);
        }

        /// <summary>
        /// Pairs a filter with its group so the adapter can read the group's IsEnabled and build
        /// sections by group.
        /// </summary>
        public class FilterDialogItem
        {
            public IFilter Filter { get; set; }
            public IFilterGroup Group { get; set; }
        }

        private class FilterListAdapter : ListAdapter<FilterDialogItem>
        {
            public override View GetItemView(FilterDialogItem item, View convertView, ViewGroup parent, int itemPosition)
            {
                var filter = item.Filter;
                var textView = convertView as W.TextView;
                // A recycled row is reused only when it is a TextView; otherwise a new one is
                // built with the app theme and the list item style.
                if (textView == null)
                {
                    textView = new W.TextView(new ContextThemeWrapper(parent.Context, Resource.Style.Theme_Weltador_Base),
                        null, Resource.Attribute.lookupNonSummaryItemStyle);
                }

                textView.Text = filter.Name;
                // Row position joined to the title-cased name, e.g. position 3 gives "3:" followed
                // by that name, or just "3:" when the name is null.
                var id = $"{itemPosition}:{filter.Name?.ToTitleCase()}";
                textView.SetAutomationIdentifier(id);

                // The group's catch-all filter is drawn in gray, and every other filter in the
                // regular text color.
                if (filter.IsAllFilter)
                {
                    var grayTextColor = ContextCompat.GetColorStateList(textView.Context, Resource.Color.WeltadorGrayMedium);
                    textView.SetTextColor(grayTextColor);
                }
                else
                {
                    var regularTextColor = ContextCompat.GetColorStateList(textView.Context, Resource.Color.WeltadorText);
                    textView.SetTextColor(regularTextColor);
                }
                return textView;
            }

            protected override bool IsChecked(FilterDialogItem item)
            {
                // Checked when the filter is enabled, or when it is the catch-all filter of a
                // group that is not enabled. Example: a disabled group whose "all" filter is
                // itself off still shows that row checked.
                return item.Filter.IsEnabled || (!item.Group.IsEnabled && item.Filter.IsAllFilter);
            }

            protected override bool OnFilterItem(FilterDialogItem item)
            {
                if (!base.OnFilterItem(item))
                    return false;

                // Items rejected by the base filter stay hidden. Otherwise an empty search shows
                // everything, a null name always shows, and any other name must contain the text
                // ignoring case under the current culture, so "ab" matches "Label".
                return string.IsNullOrEmpty(SearchText) ||
                   item.Filter.Name == null || item.Filter.Name.IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }

        }
    }
}
