/*
 * Lets the user pick one object from a searchable list and keeps that list, the pending selection
 * and the title across dialog recreation through the saved Bundle. On first creation OnCreate
 * copies SelectableItems and SelectedItem into parcelable lists; after recreation it restores
 * them. UpdateItems, run in OnCreate and again in OnResume, merges both sources into Items without
 * duplicates and restores SelectedItem from the saved list. Picking an item closes the dialog and
 * passes it to OnDismissed, while cancelling passes the current SelectedItem. Lists holding
 * grouped items get sections by group name, and lists of more than 20 plain items get an
 * ItemTitleSelector.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using W = Android.Widget;
using Strings = WelriVio.Localization.Strings;
using System.Linq;
using Android.Widget;
using Android.App;
using WelriVio.UI.Services;
using WelriVio.Utility;
using WelriVio.Utility.Android;

namespace WelriVio.UI.Dialogs
{
    public class ItemSelectorDialog : ListDialog<object>
    {
        /// <summary>
        /// Resource name of the SearchView's inner text field, resolved at run time so its text
        /// color can be changed.
        /// </summary>
        private const string SearchEditorId = "android:id/search_src_text";

        private AndroidX.AppCompat.Widget.Toolbar _toolbar;
        private W.SearchView _searchView;
        private IMenuItem _searchMenuItem;
        private const string UnsavedItemsTag = "UnsavedItems";
        private const string UnsavedSelectedItemTag = "UnsavedSelectedItemTag";
        /// <summary>
        /// Protected, so subclasses can read the saved title under the same key.
        /// </summary>
        protected const string TitleTag = "Title";

        public object SelectedItem { get; set; }
        /// <summary>
        /// Enumerated by UpdateItems with no null check, so it must hold a collection whenever
        /// OnCreate or OnResume runs.
        /// </summary>
        public IEnumerable<object> SelectableItems { get; set; } = new List<object>();

        public string Title { get; set; }
        public int? AccessoryViewResource { get; set; }
        public Android.Graphics.Color? AccessoryViewTintColor { get; set; }

        public bool IsRequired { get; set; }
        /// <summary>
        /// One shared fallback section for items that are not IGroupedItem or have no group.
        /// </summary>
        private static readonly ItemGroup OtherFieldGroup = new ItemGroup(Strings.Other);

        /// <summary>
        /// Working copies kept as ParcelableList so they can be written into the saved Bundle.
        /// </summary>
        private ParcelableList<object> _unsavedItems = new ParcelableList<object>();
        private ParcelableList<object> _unsavedSelectedItem = new ParcelableList<object>();

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (savedInstanceState != null)
            {
                // After recreation the saved copies are used in place of the instance properties.
                _unsavedItems = savedInstanceState.GetParcelable(UnsavedItemsTag) as ParcelableList<object>;
                _unsavedSelectedItem = savedInstanceState.Get(UnsavedSelectedItemTag) as ParcelableList<object>;
            }
            else
            {
                if (SelectableItems != null)
                {
                    foreach (var item in SelectableItems)
                    {
                        _unsavedItems.Add(item);
                    }
                }
                // Always holds exactly one entry, even when SelectedItem is null, so UpdateItems
                // always sets SelectedItem from it.
                _unsavedSelectedItem = new ParcelableList<object>() { SelectedItem };
            }

            // Reads the accessory properties here, so they must be set before the dialog is
            // created.
            Adapter = new SelectorListAdapter(AccessoryViewResource, AccessoryViewTintColor);
            UpdateItems();

            // A single grouped item turns on sections, and every ungrouped item then falls under
            // OtherFieldGroup. Without groups, 21 items set ItemTitleSelector and 20 do not.
            if (Items.Any(x => x is IGroupedItem))
            {
                SectionSelector = o =>
                {
                    return GetItemGroup(o).Name;
                };
            }
            else if (Items.Count > 20)
            {
                this.ItemTitleSelector = i => i.ToString();
            }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            dialog.SetCanceledOnTouchOutside(false); // Prevent dialog from closing when clicking outside the dialog
            return dialog;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs the merge again on resume; the Contains checks keep items that are already
            // present from being added twice.
            UpdateItems();
        }

        protected override int GetInflaterResource()
        {
            return Resource.Layout.ListDialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Both lists and the title are written before the base call, so OnCreate and
            // OnCreateView can restore them.
            outState.PutParcelable(UnsavedItemsTag, _unsavedItems);
            outState.PutParcelable(UnsavedSelectedItemTag, _unsavedSelectedItem);
            outState.PutString(TitleTag, Title);

            base.OnSaveInstanceState(outState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Runs before the base view is built, using the SelectedItem that UpdateItems
            // restored, so the selection is checked again after recreation. Subclasses may
            // override it.
            AddSelectedItemToAdapter();

            if (savedInstanceState != null)
            {
              // The saved title replaces whatever Title holds so it survives recreation.
              Title =  savedInstanceState.GetString(TitleTag);
            }

            this.SetupDialog(Dialog);

            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            // Falls back to the generic select caption when no title was given.
            _toolbar.Title = Title ?? Strings.Select;
            _searchMenuItem = _toolbar.Menu.Add(new ActionMenuItem(Strings.Search, default)
            {
                ShowAsAction = ShowAsAction.Always,
                Icon = ContextCompat.GetDrawable(Android.App.Application.Context, UI.Resource.Drawable.abc_ic_commit_search_api_mtrl_alpha),
                TintColor = (int)ThemeService.GetBrandingColor(BrandElement.BrandText).ToUIColor(),
                ShouldTint = true,
                IsHeaderText = true,
                AutomationIdentifier = AutomationIdentifiers.SearchButton
            });

            _toolbar.SetBackgroundColor(ThemeService.GetBrandingColor(BrandElement.BrandColorPrimary).ToUIColor());
            _toolbar.SetTitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.BrandText).ToUIColor());
            _toolbar.SetSubtitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.BrandText).ToUIColor());

            _searchView = new W.SearchView(_toolbar.Context);
            _searchView.QueryTextChange += _searchView_QueryTextChange;
            _searchMenuItem.SetActionView(_searchView);
            // Passing the full "package:type/name" string with null type and package resolves the
            // framework id; when it is not found no view comes back, and the null check below
            // skips the recoloring.
            var searchPlate = _searchView.Context.Resources.GetIdentifier(SearchEditorId, null, null);
            var searchPlateView = (W.EditText)_searchView.FindViewById(searchPlate);
            if (searchPlateView != null)
            {
                searchPlateView.SetTextColor(ThemeService.GetBrandingColor(BrandElement.BrandText).ToUIColor());
            }

            return view;
        }

        public void SetSearchViewQuery(string query, bool submit = true)
        {
            _searchMenuItem?.ExpandActionView();
            _searchView?.SetQuery(query, submit);
        }

        protected virtual void AddSelectedItemToAdapter()
        {
            if (SelectedItem != null)
            {
                Adapter.CheckedItems.Add(SelectedItem);
            }
        }

        private void _searchView_QueryTextChange(object sender, W.SearchView.QueryTextChangeEventArgs e)
        {
            SearchText = e.NewText;
        }

        private void UpdateItems()
        {
            // Caller items are added first, then saved ones; Contains relies on each object's
            // Equals, so equal items appear once.
            foreach (var item in SelectableItems)
            {
                if (!Items.Contains(item))
                {
                    Items.Add(item);
                }
            }
            foreach (var item in _unsavedItems)
            {
                if (!Items.Contains(item))
                {
                    Items.Add(item);
                }
            }
            // Only a list of exactly one entry restores the selection, and that entry may be null.
            if (_unsavedSelectedItem != null && _unsavedSelectedItem.Count == 1)
            {
                SelectedItem = _unsavedSelectedItem[0];
            }
        }


        protected override void OnItemSelected(object item)
        {
            base.OnItemSelected(item);

            // Closes the dialog first, then passes the picked item to OnDismissed.
            this.Dismiss();
            OnDismissed(item);
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // Cancelling reports the selection as it stood, so the caller gets its previous value
            // back.
            OnDismissed(SelectedItem);
        }

        private IItemGroup GetItemGroup(object item)
        {
            var groupedItem = item as IGroupedItem;
            // Items that are not IGroupedItem, or have a null Group, share the Other section.
            return groupedItem?.Group ?? OtherFieldGroup;
        }
    }
}
