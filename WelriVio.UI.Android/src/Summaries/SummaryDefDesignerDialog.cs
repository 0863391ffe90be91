/*
 * Lets the user rearrange, add, remove and relabel the items of a set of summary definitions. It
 * works on per-definition lists of DesignItem copies, not on the definitions themselves. On resume
 * the definitions arrive as async intent extra data, and each one gets a DesignItem list in
 * _designItems. The definition whose layout variant matches the device orientation becomes the
 * active _summaryDef shown in the designer. Add, remove and display act only on the active
 * definition's list, while label location changes are written straight onto the SummaryDefItem.
 * OnDone then copies row, column and membership from every list back onto its definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Designer;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Helpers;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using WelriVio.Utility.Android;
using Color = Android.Graphics.Color;
using View = Android.Views.View;
using Orientation = WelriVio.Utility.Orientation;

namespace WelriVio.UI.Summaries
{
    [Activity(Label = "Designer")]
    public class SummaryDefDesignerDialog : DesignerDialog<SummaryDefItem>
    {
        private IEnumerable<SummaryDef> _summaryDefs;
        /// <summary>
        /// The active definition, chosen by SelectActiveSummaryDef; adding, removing, label changes
        /// and the shown items all use it, and it is null when no definitions are set.
        /// </summary>
        private SummaryDef _summaryDef;

        public IEnumerable<SummaryDef> SummaryDefs
        {
            get
            {
                return _summaryDefs;
            }
            set
            {
                // Assigning the same instance does nothing, so the design lists are not rebuilt
                // and unsaved edits in them survive.
                if (_summaryDefs != value)
                {
                    _summaryDefs = value;
                    UpdateDesignItems();
                    SelectActiveSummaryDef();
                }
            }
        }

        /// <summary>
        /// Builds a fresh DesignItem list for each definition from its current Items and replaces
        /// any list already stored for it, so earlier unsaved moves for that definition are lost.
        /// </summary>
        private void UpdateDesignItems()
        {
            foreach (var summaryDef in _summaryDefs)
            {
                var list = new List<DesignItem>();
                foreach (var summaryItem in summaryDef.Items)
                    list.Add(CreateDesignItem(summaryItem));
                _designItems[summaryDef] = list;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.SummaryDefs = GetIntentAsyncExtraData() as IEnumerable<SummaryDef>;

            // The setter already selected a definition without an orientation; this call reselects
            // by the actual device orientation, and it also runs when the setter skipped because
            // the same collection came back.
            this.SelectActiveSummaryDef(GetOrientation());
        }
        protected Orientation GetOrientation()
        {
            // Any configuration orientation other than landscape, including undefined, counts as
            // portrait.
            bool isLandscape = this.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;

            return isLandscape ? Orientation.Landscape : Orientation.Portrait;
        }

        private void SelectActiveSummaryDef(Orientation? desiredOrientation = null)
        {
            var variant = LayoutVariantHelper.GetSummaryDefLayoutVariant(desiredOrientation);
            // Falls back to the first definition when none has the wanted variant; with no
            // definitions set at all, _summaryDef becomes null.
            var summaryDef = _summaryDefs?.FirstOrDefault(x => x.LayoutVariant == variant) ?? _summaryDefs?.First();
            _summaryDef = summaryDef;

            UpdateItems();
        }

        /// <summary>
        /// Copies only id, name, row, column and label location; the design item keeps no link to
        /// the SummaryDefItem, which is looked up again by Id.
        /// </summary>
        private DesignItem CreateDesignItem(SummaryDefItem summaryDefItem)
        {
            return new DesignItem { Id = summaryDefItem.Id, Label = summaryDefItem.Name, Row = summaryDefItem.Row, Column = summaryDefItem.Column, LabelLocation = summaryDefItem.LabelLocation };
        }

        protected override bool CanAdd()
        {
            // True only while the active definition offers designer items that are not already
            // placed; the comparison uses the items' own equality against the keys of DesignItems.
            return _summaryDef != null && _summaryDef.DesignerItems.Except(DesignItems.Keys).Any();
        }

        /// <summary>
        /// Writes back every definition's design list, not only the active one's, and always
        /// returns true.
        /// </summary>
        protected override bool OnDone()
        {
            // move changes back to original items
            foreach (var kv in _designItems)
            {
                var summaryDef = kv.Key;
                var items = kv.Value;

                // Both passes run inside the scope returned by DeferLayoutChanged, which is
                // disposed only after the removals and additions are done.
                using (summaryDef.DeferLayoutChanged())
                {
                    // ToArray takes a snapshot of Items, so removing from Items while looping is
                    // allowed; items whose Id has no design item are dropped.
                    foreach (var item in summaryDef.Items.ToArray())
                    {
                        if (!items.Any(x => x.Id == item.Id))
                            summaryDef.Items.Remove(item);
                    }
                    foreach (var item in items)
                    {
                        // Positions are applied to the designer item with the same Id; design
                        // items whose Id is not among DesignerItems are skipped, and items missing
                        // from Items are appended to it.
                        var summaryDefItem = summaryDef.DesignerItems.FirstOrDefault(x => x.Id == item.Id);
                        if (summaryDefItem != null)
                        {
                            summaryDefItem.Row = item.Row;
                            summaryDefItem.Column = item.Column;
                            if (!summaryDef.Items.Contains(summaryDefItem))
                                summaryDef.Items.Add(summaryDefItem);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Created on first need and then reused, so Edit_Clicked is attached only once.
        /// </summary>
        private AppCompatButton _editButton;

        /// <summary>
        /// Null means no option buttons: either nothing is selected or the selected item has no
        /// label actions.
        /// </summary>
        protected override IEnumerable<AppCompatButton> GetItemOptions()
        {
            if (SelectedItem == null)
                return null;

            if (!GetOptions(SelectedItem).Any())
                return null;

            if (_editButton == null)
            {
                _editButton = new AppCompatButton(this, null, Resource.Attribute.buttonStyleSmall)
                {
                    Text = UI.Properties.Resources.Edit,
                    Background = null
                };

                _editButton.SetTextColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(
                    this, Resource.Color.WeltadorWhite)));


                _editButton.Click += Edit_Clicked;

                // 15 dp is converted to pixels for the current display and used as left and right
                // padding.
                var padding = (int)DisplayHelper.ConvertDpToPixel(15, this);
                _editButton.SetPadding(padding, 0, padding, 0);
            }

            return new[] { _editButton };
        }

        private void Edit_Clicked(object sender, EventArgs args)
        {
            if (SelectedItem != null)
            {
                var options = GetOptions(SelectedItem);
                if (options.Any())
                {
                    var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
                    builder.SetTitle(Properties.Resources.Edit);
                    // Each dialog row is an option label; tapping row e.Which runs the Action at
                    // the same index in options.
                    builder.SetItems(options.Select(x => x.Label).ToArray(), (EventHandler<DialogClickEventArgs>)((o, e) =>
                    {
                        var choice = e.Which;
                        if (choice <= options.Count)
                            options[choice].Value();
                    }));
                    // Cancel only closes the dialog.
                    builder.SetNegativeButton(UI.Properties.Resources.Cancel, (EventHandler<DialogClickEventArgs>)((senderAlert, arg) => { }));

                    builder.Create().Show();
                }
            }
        }



        /// <summary>
        /// Offers only label moves that differ from the current location. For None the list holds
        /// show-on-side and show-on-top; for Top, side and hide; for Left, top and hide. Each
        /// action captures the item passed in.
        /// </summary>
        private List<SelectableItem<Action>> GetOptions(SummaryDefItem summaryDef)
        {
            var options = new List<SelectableItem<Action>>();

            if (summaryDef.LabelLocation == UI.Controls.LabelLocation.None || summaryDef.LabelLocation == UI.Controls.LabelLocation.Top)
            {
                Action option = () => { SetLabelLocation(summaryDef, UI.Controls.LabelLocation.Left); };
                options.Add(new SelectableItem<Action>(Properties.Resources.ShowLabelOnSide, option));
            }

            if (summaryDef.LabelLocation == UI.Controls.LabelLocation.None || summaryDef.LabelLocation == UI.Controls.LabelLocation.Left)
            {
                Action option = () => { SetLabelLocation(summaryDef, UI.Controls.LabelLocation.Top); };
                options.Add(new SelectableItem<Action>(Properties.Resources.ShowLabelOnTop, option));
            }

            if (summaryDef.LabelLocation != UI.Controls.LabelLocation.None)
            {
                var option = new Action(() => { SetLabelLocation(summaryDef, UI.Controls.LabelLocation.None); });
                options.Add(new SelectableItem<Action>(Properties.Resources.HideLabel, option));
            }

            return options;
        }

        /// <summary>
        /// Writes the location onto the item itself, then mirrors it onto the matching view so the
        /// change shows at once.
        /// </summary>
        private void SetLabelLocation(SummaryDefItem summaryDef, LabelLocation location)
        {
            summaryDef.LabelLocation = location;

            // Update label location if the target item is both a design item and a real item.
            List<DesignItem> designItems;
            // Only the active definition's list is searched; if the item has no design item or no
            // view yet, only the item itself changes.
            if (_designItems.TryGetValue(_summaryDef, out designItems))
            {
                var designItem = designItems.FirstOrDefault(x => x.Id == summaryDef.Id);
                if (designItem != null && designItem.View != null)
                    designItem.View.LabelLocation = location;
            }
        }

        /// <summary>
        /// Rebuilds the shown items from scratch: clears them, then adds the active definition's
        /// design items sorted by Row. Each is paired with the SummaryDefItem of the same Id, and
        /// ids that are no longer among DesignerItems are not shown.
        /// </summary>
        protected override void OnUpdateItems()
        {
            ClearItems();

            List<DesignItem> designItems;
            if ((_summaryDef != null) && (_designItems.TryGetValue(_summaryDef, out designItems)))
            {
                designItems = designItems.OrderBy(o => o.Row).ToList();
                foreach (var item in designItems)
                {
                    var summaryDefItem = _summaryDef.DesignerItems.FirstOrDefault(x => x.Id == item.Id);
                    if (summaryDefItem != null)
                        AddDesignItem(summaryDefItem, item);
                }
            }
        }

        protected override async void OnAdd()
        {
            var summaryDef = _summaryDef; // in case it changes.

            // Candidates are the designer items not yet placed, the same set that CanAdd checks.
            var items = summaryDef.DesignerItems.Except(DesignItems.Keys);
            if (items != null)
            {
                // Shows the candidates by name, grouped by their Group, and waits for the user's
                // pick; null means nothing was chosen.
                object item = await DialogHandler.ShowDialogForResult<object, ItemSelectorDialog>("selectorDialog", dialog =>
                {
                    dialog.SelectableItems =
                        items.Select(
                                    x => new GroupedSelectableItem<SummaryDefItem>(x.Name, x, x.Group))
                            .ToArray();
                }, false);
                var result = item;
                if (result != null)
                {
                    // The pick is matched back by Name through ToString, so when two candidates
                    // share a name, the first one is taken.
                    var summaryItem = items.FirstOrDefault(q => q.Name == result.ToString());

                    List<DesignItem> designItems;
                    // The new item goes into the captured definition's list and onto the designer,
                    // and then the add button and the layout-changed state are refreshed.
                    if (_designItems.TryGetValue(summaryDef, out designItems))
                    {
                        var designItem = CreateDesignItem(summaryItem);
                        designItems.Add(designItem);
                        AddDesignItem(summaryItem, designItem);
                        UpdateAddButton();
                        UpdateDesignerLayoutChanged();
                    }
                }

                // Runs whether or not an item was picked, so the add button also updates when the
                // user cancels.
                UpdateAddButton();
            }
        }

        /// <summary>
        /// Drops the item from the active definition's list and returns true even when that
        /// definition has no list.
        /// </summary>
        protected override bool OnRemove(DesignItem item)
        {
            List<DesignItem> designItems;
            if (_designItems.TryGetValue(_summaryDef, out designItems))
                designItems.Remove(item);
            return true;
        }

        #region Private State

        /// <summary>
        ///     A dictionary keyed by summary definitions and containing the design items of each summary.
        /// </summary>
        private readonly Dictionary<SummaryDef, List<DesignItem>> _designItems =
            new Dictionary<SummaryDef, List<DesignItem>>();


        #endregion

        /// <summary>
        /// Releases the definitions and design lists and reports Result.Ok to the caller before the
        /// base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            _summaryDefs = null;
            _designItems.Clear();

            SetResult(Result.Ok);

            base.OnDestroy();
        }
    }
}
