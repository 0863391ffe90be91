/*
 * Shows the selectable items as a checkable list in a dialog with an OK item in the toolbar,
 * keeping the checked set in the adapter's CheckedItems. OnCreate fills the list, checks the
 * current SelectedItems and snapshots them as the initial choice. Each tap toggles one item within
 * MaxItems and refreshes OK. Finish copies the checked set back to SelectedItems and reports it,
 * while cancel reports the snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using WelriVio.UI.Controls;
using Strings = WelriVio.Localization.Strings;

namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// Picks several of the selectable items; OK gives the chosen ones, cancel the ones chosen
    /// before.
    /// </summary>
    public class ItemMultiSelectorDialog : ListDialog<object>
    {
        /// <summary>
        /// Copy of SelectedItems taken in OnCreate, so taps on the checked set don't change what
        /// cancel reports.
        /// </summary>
        private List<object> _initialItems;
        private ActionMenuItem _okMenuItem;

        public IEnumerable<object> SelectableItems { get; set; } = new List<object>();

        public List<object> SelectedItems { get; set; } = new List<object>();

        public string Title { get; set; }

        public bool IsRequired { get; set; }

        /// <summary>
        /// At most this many can be chosen; 0 means no limit.
        /// </summary>
        public int MaxItems { get; set; }

        /// <summary>
        /// Closes the dialog as soon as MaxItems are chosen.
        /// </summary>
        public bool AutoCloseDialogOnMaxItems { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _initialItems = SelectedItems.ToList();
            // No accessory icon or tint, so rows show text only.
            Adapter = new SelectorListAdapter(null, null);
            foreach (var item in SelectableItems)
                Items.Add(item);
            Adapter.CheckedItems.AddRange(SelectedItems);
        }

        protected override int GetInflaterResource()
        {
            return Resource.Layout.ListDialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.SetupDialog(Dialog);
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            toolbar.Title = Title ?? Strings.Select;
            _okMenuItem = new ActionMenuItem(Strings.Ok) { ShowAsAction = ShowAsAction.Always };
            toolbar.Menu.Add(_okMenuItem);
            // Only the OK item finishes the dialog; other menu items are ignored.
            toolbar.MenuItemClick += (sender, args) =>
            {
                if (args.Item.ItemId == _okMenuItem.Id)
                    Finish();
            };
            // Sets OK's first enabled state from the items checked at start.
            UpdateOkState();
            return view;
        }

        protected override void OnItemSelected(object item)
        {
            base.OnItemSelected(item);
            // Remove returns true when the item was checked, so tapping a checked item unchecks it
            // even at the limit. An unchecked item is added only below the limit: with MaxItems 3
            // and three checked, a fourth tap changes nothing.
            if (!Adapter.CheckedItems.Remove(item))
            {
                if (MaxItems > 0 && Adapter.CheckedItems.Count >= MaxItems)
                    return;
                Adapter.CheckedItems.Add(item);
            }
            Adapter.NotifyDataSetChanged();
            UpdateOkState();
            // Uses equality, so only the tap that reaches the limit closes the dialog.
            if (AutoCloseDialogOnMaxItems && MaxItems > 0 && Adapter.CheckedItems.Count == MaxItems)
                Finish();
        }

        private void UpdateOkState()
        {
            // The OK item exists only after OnCreateView. When IsRequired is set, OK stays
            // disabled while nothing is checked.
            if (_okMenuItem != null)
                _okMenuItem.Enabled = !IsRequired || Adapter.CheckedItems.Count > 0;
        }

        private void Finish()
        {
            SelectedItems = Adapter.CheckedItems.ToList();
            Dismiss();
            OnDismissed(SelectedItems);
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            OnDismissed(_initialItems);
        }
    }
}
