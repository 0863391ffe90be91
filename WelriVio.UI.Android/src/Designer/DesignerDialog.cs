/*
 * Hosts a designer screen in which a subclass supplies items of type T, each paired with a
 * DesignItem that the DesignerLayout shows and lets the user rearrange. OnCreate wires the
 * layout's selection event to a bottom toolbar, which is visible only while an item is selected
 * and then shows a remove button and any extra buttons from GetItemOptions. The Add and Done menu
 * entries, together with the remove button, call the virtual hooks OnAdd, OnDone, OnRemove and
 * CanAdd. The key-to-item map is kept in step with the layout through AddDesignItem, ClearItems
 * and removal. Leaving with unsaved layout changes asks the user to save or discard first.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Properties;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.UI.Designer
{
    public abstract class DesignerDialog<T> : UmaActivity, Android.Support.V7.Widget.Toolbar.IOnMenuItemClickListener
    {
        public IReadOnlyDictionary<T, DesignItem> DesignItems => _designerItems;
        private Dictionary<T, DesignItem> _designerItems = new Dictionary<T, DesignItem>();

        private DesignerLayout _designerLayout;
        private RelativeLayout _toolbar;
        private IMenuItem _addButton;
        private AppCompatImageButton _removeButton;
        private List<AppCompatButton> _previousToolbarItems;

        public override bool ShowNavigationMenu { get; }

        /// <summary>
        /// Finds the key whose DesignItem is the layout's current selection by reference; yields
        /// default(T) when nothing is selected or the layout is gone.
        /// </summary>
        public T SelectedItem => DesignItems.Where(x => x.Value == _designerLayout?.SelectedItem).Select(x => x.Key).FirstOrDefault();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.DesignerDialog);

            _designerLayout = FindViewById<DesignerLayout>(Resource.Id.designer_layout);
            _toolbar = FindViewById<RelativeLayout>(Resource.Id.toolbar_bottom);

            _designerLayout.SelectedItemChanged += DesignLayout_SelectedItemChanged;

            // Items are loaded before the toolbar is set up. The menu does not exist yet at this
            // point, so the null-conditional in UpdateAddButton makes it do nothing.
            UpdateItems();
            InitializeToolbar();
        }

        private void InitializeToolbar()
        {
            _removeButton = FindViewById<AppCompatImageButton>(Resource.Id.remove_button);
            _removeButton.Click += Remove_Clicked;
            _removeButton.SetAutomationIdentifier(AutomationIdentifiers.DeleteButton);
            // The toolbar starts hidden and only appears once DesignLayout_SelectedItemChanged
            // sees a selection.
            _toolbar.Visibility = ViewStates.Gone;
        }

        protected void UpdateDesignerLayoutChanged()
        {
            _designerLayout.LayoutChanged = true;
        }

        /// <summary>
        /// Makes the next AddItem on the layout select the new item; the layout resets the flag
        /// after one use.
        /// </summary>
        protected void UpdateFieldAddedManually()
        {
            _designerLayout.FieldAddedManually = true;
        }

        protected void UpdateItems()
        {
            OnUpdateItems();
            UpdateAddButton();
        }

        protected virtual IEnumerable<AppCompatButton> GetItemOptions()
        {
            return null;
        }

        protected void UpdateAddButton()
        {
            _addButton?.SetEnabled(CanAdd());
        }

        /// <summary>
        /// Removes the buttons added on the previous call before adding the new set, so repeated
        /// selection changes don't stack buttons. A null from GetItemOptions is treated as an empty
        /// list.
        /// </summary>
        protected virtual void AddToolBarButtons()
        {
            var extraItemsLayout = FindViewById<LinearLayout>(Resource.Id.extra_items);
            if (extraItemsLayout is null)
                return;

            var itemOptions = GetItemOptions()?.ToList() ?? new List<AppCompatButton>();
            _previousToolbarItems?.ForEach(view => extraItemsLayout.RemoveView(view));
            _previousToolbarItems = itemOptions;

            foreach (var view in itemOptions)
            {
                view.SetAutomationIdentifier(view.Text?.ToTitleCase());
                extraItemsLayout.AddView(view);
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            menu.Add(new ActionMenuItem(Properties.Resources.Add)
            {
                ShowAsAction = Android.Views.ShowAsAction.Always,
                Icon = AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ic_add),
                Order = 1,
                ShouldTint = true,
                TintColor = Resource.Color.WeltadorWhite
            });

            menu.Add(new ActionMenuItem(Properties.Resources.Done)
            {
                ShowAsAction = Android.Views.ShowAsAction.Always,
                Order = 2
            });

            // The Add entry is added first, so index 0 is that item; UpdateAddButton and
            // OnOptionsItemSelected depend on this.
            _addButton = menu.GetItem(0);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Menu items are told apart by the Order values assigned in OnCreateOptionsMenu: 1 is
            // Add and 2 is Done.
            switch (item.Order)
            {
                case 1:
                    // The Add entry is disabled while OnAdd runs and its earlier state is put back
                    // afterwards. CanAdd then has the final say, since OnAdd may have changed the
                    // item count.
                    var addButtonEnabled = _addButton.IsEnabled;
                    _addButton.SetEnabled(false);
                    OnAdd();
                    _addButton.SetEnabled(addButtonEnabled);
                    UpdateAddButton();
                    break;
                case 2:
                    Done_Clicked();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void DesignLayout_SelectedItemChanged(object sender, EventArgs e)
        {
            if (_designerLayout.SelectedItem is null)
            {
                _toolbar.Visibility = ViewStates.Gone;
                return;
            }

            AddToolBarButtons();
            _toolbar.Visibility = ViewStates.Visible;
        }

        public virtual void Done_Clicked()
        {
            // With no items, Done does nothing and the activity stays open.
            if (DesignItems.Count < 1)
                return;

            // A subclass can veto closing by returning false from OnDone.
            if (OnDone())
            {
                SetResult(Result.Ok);
                Finish();
            }
        }

        protected void ClearItems()
        {
            _designerItems.Clear();
            _designerLayout?.ClearItems();
        }

        protected virtual bool OnDone()
        {
            return true;
        }

        protected virtual void OnAdd()
        {

        }

        /// <summary>
        /// The indexer assignment means a repeated key replaces the earlier dictionary entry
        /// instead of throwing.
        /// </summary>
        protected void AddDesignItem(T item, DesignItem designItem)
        {
            _designerLayout?.AddItem(designItem);
            _designerItems[item] = designItem;
        }

        protected virtual void OnUpdateItems()
        {

        }

        /// <summary>
        /// Only removes when OnRemove agrees. Every key mapped to that DesignItem is dropped, and
        /// LayoutChanged is set only when a key was actually removed. The toolbar is hidden in
        /// every case.
        /// </summary>
        private void Remove_Clicked(object sender, EventArgs args)
        {
            var item = _designerLayout.SelectedItem;
            if (item != null && OnRemove(item))
            {
                _designerLayout.RemoveItem(item);
                foreach (var designerItem in _designerItems.Where(x => x.Value == item).ToArray())
                {
                    if (_designerItems.Remove(designerItem.Key))
                    {
                        UpdateDesignerLayoutChanged();
                    }
                }

                UpdateAddButton();
            }

            _toolbar.Visibility = ViewStates.Gone;
        }

        protected virtual bool OnRemove(DesignItem item)
        {
            return true;
        }

        protected virtual bool CanAdd()
        {
            return true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Puts toolbar visibility back in line with the selection when the activity returns to
            // the foreground.
            _toolbar.Visibility = _designerLayout?.SelectedItem is null ? ViewStates.Gone : ViewStates.Visible;
        }

        protected override void OnDestroy()
        {
            // Event handlers are detached before the references are cleared. After this,
            // DesignItems returns null.
            _designerItems = null;
            _toolbar = null;
            _addButton?.Dispose();
            _addButton = null;
            if (_removeButton != null)
            {
                _removeButton.Click -= Remove_Clicked;
                _removeButton.Dispose();
                _removeButton = null;
            }

            if(_designerLayout != null)
            {
                _designerLayout.SelectedItemChanged -= DesignLayout_SelectedItemChanged;
                _designerLayout = null;
            }

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // Choosing Save goes through Done_Clicked, so the activity stays open if there are no
            // items or OnDone returns false.
            if (_designerLayout.LayoutChanged)
            {
                var dialog = new Android.Support.V7.App.AlertDialog.Builder(this);

                dialog.SetTitle(Properties.Resources.YouHaveUnsavedChanges);
                dialog.SetPositiveButton(Properties.Resources.Save, (senderAlert, args) => Done_Clicked());
                dialog.SetNegativeButton(Properties.Resources.DiscardChanges, (senderAlert, args) =>
                {
                    SetResult(Result.Canceled);
                    Finish();
                });

                dialog.Create().Show();
                return;
            }

            base.OnBackPressed();
        }

        bool Android.Support.V7.Widget.Toolbar.IOnMenuItemClickListener.OnMenuItemClick(IMenuItem item)
        {
            // Clearing the selection raises SelectedItemChanged, and the handler then hides the
            // toolbar.
            _designerLayout.SelectedItem = null;
            return true;
        }
    }
}
