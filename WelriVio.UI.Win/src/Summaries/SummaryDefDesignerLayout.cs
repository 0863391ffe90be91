using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using WelriVio.UI.Controls;
using WelriVio.UI.Designer;
using WelriVio.UI.Properties;
using System.Collections.Specialized;

namespace WelriVio.UI.Summaries
{
    /// <summary>
    /// Defines a <see cref="DesignerLayout"/> for a <see cref="SummaryDef"/>.
    /// </summary>
    public class SummaryDefDesignerLayout : DesignerLayout
    {
        /// <summary>
        /// Identifies the <see cref="ItemLabelTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemLabelTemplateProperty = DependencyProperty.Register(nameof(ItemLabelTemplate), typeof(DataTemplate), typeof(SummaryDefDesignerLayout), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ItemContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemContentTemplateProperty = DependencyProperty.Register(nameof(ItemContentTemplate), typeof(DataTemplate), typeof(SummaryDefDesignerLayout), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="SummaryDef"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SummaryDefProperty = DependencyProperty.Register(nameof(SummaryDef), typeof(SummaryDef), typeof(SummaryDefDesignerLayout), new PropertyMetadata(null, OnSummaryDefChanged));

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> used to display the item label.
        /// </summary>
        public DataTemplate ItemLabelTemplate
        {
            get { return (DataTemplate)GetValue(ItemLabelTemplateProperty); }
            set { SetValue(ItemLabelTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> used to display the item content.
        /// </summary>
        public DataTemplate ItemContentTemplate
        {
            get { return (DataTemplate)GetValue(ItemContentTemplateProperty); }
            set { SetValue(ItemContentTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the designer layout's <see cref="WelriVio.UI.Summaries.SummaryDef"/>.
        /// </summary>
        public SummaryDef SummaryDef
        {
            get { return (SummaryDef)GetValue(SummaryDefProperty); }
            set { SetValue(SummaryDefProperty, value); }
        }
        
        
        /// <summary>
        /// SummaryDefProperty property changed handler.
        /// </summary>
        /// <param name="d">SummaryDefDesignerLayout that changed its SummaryDef..</param>
        /// <param name="e">Event data.</param>
        private static void OnSummaryDefChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SummaryDefDesignerLayout)d).OnSummaryDefChanged((SummaryDef)e.OldValue, (SummaryDef)e.NewValue);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SummaryDefDesignerLayout"/> class.
        /// </summary>
        public SummaryDefDesignerLayout()
        {
            DefaultStyleKey = typeof(SummaryDefDesignerLayout);
        }

        /// <summary>
        /// Called when the value of the <see cref="SummaryDef"/> property changes.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        /// <param name="newValue">The new property value.</param>
        private void OnSummaryDefChanged(SummaryDef oldValue, SummaryDef newValue)
        {
            // The existing tiles are dropped before the new definition's items are added, so tiles
            // from the old definition never remain.
            Items.Clear();

            if (oldValue != null)
            {
                // Unsubscribing from the old collection stops its later changes from adding tiles
                // or removing them from this layout.
                oldValue.Items.CollectionChanged -= SummaryDefItems_CollectionChanged;
            }

            if (newValue != null)
            {
                foreach (var item in newValue.Items)
                {
                    AddItem(item);
                }

                // The handler is attached after the initial items are added, so those items are
                // not added a second time.
                newValue.Items.CollectionChanged += SummaryDefItems_CollectionChanged;
            }
        }

        /// <summary>
        /// Called when the SummaryDefItems collection changes.
        /// </summary>
        /// <param name="sender">Event raiser.</param>
        /// <param name="e">Event data.</param>
        private void SummaryDefItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no OldItems, so the tiles are cleared here. Any items in NewItems
            // are then still added below.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Items.Clear();
            }

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    // Tiles are matched to summary items by reference through Tag. If an item is
                    // in the collection twice, each removal takes the first matching tile.
                    var display = Items.OfType<LabeledContentControl>()
                        .FirstOrDefault(x => x.Tag == item);

                    if (display != null)
                    {
                        Items.Remove(display);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    AddItem(item);
                }
            }
        }

        /// <summary>
        /// AddItem creates a LabeledContentControl element for the item and adds it to the Items.
        /// </summary>
        /// <param name="item">Item to add.</param>
        private void AddItem(object item)
        {
            // This is a direct cast, so an item that is not a SummaryDefItem throws here. A null
            // item falls through to the generic label text.
            var dta = (SummaryDefItem)item;
            var display = new LabeledContentControl();
            if (dta != null)
            {
                display.Label = string.Format(Properties.Resources.DesignerLabelDisplay, dta.Name);
            }
            else
            {
                display.Label = string.Format(UI.Resources.LocalisedStrings.LabelWrapper, UI.Resources.LocalisedStrings.Label);
            }

            // Tag keeps the link from a tile back to its SummaryDefItem. Preparing, removing,
            // moving and configuring tiles all read it.
            display.Tag = item;
            Items.Add(display);
        }

        /// <summary>
        /// Called to establish bindings between an item and its designer element.
        /// </summary>
        /// <param name="designerItem">The designer element.</param>
        /// <param name="item">The item.</param>
        protected override void PrepareDesignerItem(DesignerItem designerItem, object item)
        {
            base.PrepareDesignerItem(designerItem, item);

            // Items holds only LabeledContentControl tiles built by AddItem, so item is always the
            // tile itself and the summary item is reached through Tag.
            var display = (LabeledContentControl)item;
            var summaryDefItem = (SummaryDefItem)display.Tag;

            // Bind item label location to SummaryDefItem.
            var labelLocationBinding = new Windows.UI.Xaml.Data.Binding
            {
                Source = summaryDefItem,
                Path = new PropertyPath(nameof(SummaryDefItem.LabelLocation)),
            };
            // This binding is a one-way binding to LabelLocation. The label handlers below
            // therefore set LabelLocation on both the model and the tile.
            display.SetBinding(LabeledContentControl.LabelLocationProperty, labelLocationBinding);

            // Bind item label template to SummaryDefDesignerLayout.
            var labelTemplateBinding = new Windows.UI.Xaml.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(ItemLabelTemplate))
            };
            display.SetBinding(LabeledContentControl.LabelTemplateProperty, labelTemplateBinding);

            // Bind item content to SummaryDefItem.
            var contentBinding = new Windows.UI.Xaml.Data.Binding
            {
                Source = summaryDefItem,
                Path = new PropertyPath(nameof(SummaryDefItem.Name))
            };
            display.SetBinding(Windows.UI.Xaml.Controls.ContentControl.ContentProperty, contentBinding);

            // Bind item content template to SummaryDefDesignerLayout.
            var contentTemplateBinding = new Windows.UI.Xaml.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(ItemContentTemplate))
            };
            display.SetBinding(Windows.UI.Xaml.Controls.ContentControl.ContentTemplateProperty, contentTemplateBinding);

            // Bind item row and column to SummaryDefItem.
            var rowBinding = new Windows.UI.Xaml.Data.Binding
            {
                Source = summaryDefItem,
                Path = new PropertyPath(nameof(SummaryDefItem.Row))
            };
            // Row and Column are attached panel properties, so they are set on the designer
            // element that hosts the tile and not on the tile.
            designerItem.SetBinding(DesignerLayoutPanel.RowProperty, rowBinding);

            var columnBinding = new Windows.UI.Xaml.Data.Binding
            {
                Source = summaryDefItem,
                Path = new PropertyPath(nameof(SummaryDefItem.Column)),
            };
            designerItem.SetBinding(DesignerLayoutPanel.ColumnProperty, columnBinding);
        }

        /// <summary>
        /// Called to clear existing bindings between an item and its designer element.
        /// </summary>
        /// <remarks>This method undoes the work of PrepareDesignerItem.</remarks>
        /// <param name="designerItem">The designer item.</param>
        /// <param name="item">The item.</param>
        protected override void ClearDesignerItem(DesignerItem designerItem, object item)
        {
            base.ClearDesignerItem(designerItem, item);

            designerItem.ClearValue(DesignerLayoutPanel.RowProperty);
            designerItem.ClearValue(DesignerLayoutPanel.ColumnProperty);

            var display = (LabeledContentControl)item;

            // LabelProperty is cleared even though this method did not bind it. This also drops
            // the label text that AddItem set.
            display.ClearValue(LabeledContentControl.LabelProperty);
            display.ClearValue(LabeledContentControl.LabelLocationProperty);
            display.ClearValue(Windows.UI.Xaml.Controls.ContentControl.ContentProperty);
            display.ClearValue(LabeledContentControl.LabelTemplateProperty);
            display.ClearValue(Windows.UI.Xaml.Controls.ContentControl.ContentTemplateProperty);
        }

        /// <summary>
        /// Called when an item is dropped onto a new location.
        /// </summary>
        /// <param name="designerItem">The item's designer element.</param>
        /// <param name="item">The item.</param>
        /// <param name="row">The new row.</param>
        /// <param name="column">The new column.</param>
        protected override void OnItemLocationChanged(DesignerItem designerItem, object item, int row, int column)
        {
            var summaryDefItem = (SummaryDefItem)((LabeledContentControl)item).Tag;

            // Only the model is written here. The tile's Row and Column follow through the
            // bindings set in PrepareDesignerItem.
            summaryDefItem.Row = row;
            summaryDefItem.Column = column;
        }

        /// <summary>
        /// Called after designer layout has finished dragging to update designer item's new location.
        /// </summary>
        protected override void UpdateItems()
        {
            // Sorts by Column and then by Row, so items that share a column are ordered by row
            // (for example rows 2 and 0 in column 1 become rows 0 then 2).
            var newList = new System.Collections.ObjectModel.ObservableCollection<SummaryDefItem>(this.SummaryDef.Items.OrderBy(p => p.Column).ThenBy(p => p.Row));
            // The collection is rewritten only when the sorted order differs, because each Clear
            // and Add raises CollectionChanged, which rebuilds the designer tiles through
            // SummaryDefItems_CollectionChanged.
            if (!newList.SequenceEqual(this.SummaryDef.Items))
            {
                // Clearing raises a Reset, which empties Items, and each later Add creates a fresh
                // tile. Every tile is therefore rebuilt even when only two items swapped places.
                this.SummaryDef.Items.Clear();
                foreach (SummaryDefItem i in newList)
                {
                    this.SummaryDef.Items.Add(i);
                }
            }
        }

        /// <summary>
        /// Called when designer needs to display configuration UI of a single item.
        /// </summary>
        /// <param name="designerItem">Item's designer element.</param>
        /// <param name="item">The item.</param>
        async protected override void OnItemConfigureRequested(DesignerItem designerItem, object item)
        {
            base.OnItemConfigureRequested(designerItem, item);

            var menu = new PopupMenu();

            menu.Commands.Add(new UICommand(UI.Resources.LocalisedStrings.Remove, cmd => OnRequestRemoveItem(designerItem, item)));

            var display = (LabeledContentControl)item;

            // The menu offers only the label positions other than the current one, plus a hide
            // option when a label is showing.
            if (display.LabelLocation == LabelLocation.None || display.LabelLocation == LabelLocation.Top)
            {
                menu.Commands.Add(new UICommand(Properties.Resources.ShowLabelOnSide, cmd => OnRequestShowItemLabel(display, LabelLocation.Left)));
            }

            if (display.LabelLocation == LabelLocation.None || display.LabelLocation == LabelLocation.Left)
            {
                menu.Commands.Add(new UICommand(Properties.Resources.ShowLabelOnTop, cmd => OnRequestShowItemLabel(display, LabelLocation.Top)));
            }

            if (display.LabelLocation != LabelLocation.None)
            {
                menu.Commands.Add(new UICommand(Properties.Resources.HideLabel, cmd => OnRequestHideItemLabel(display)));
            }

            // This transforms to the window root (null) so the menu opens beside the tile in
            // window coordinates, using the tile's full rendered size as the selection area.
            var position = designerItem.TransformToVisual(null).TransformPoint(new Point());
            var size = new Size(designerItem.ActualWidth, designerItem.ActualHeight);
            var occupyingBounds = new Rect(position, size);

            // The method is async void, so the base designer does not wait for the menu. A menu
            // command runs after this method has already returned.
            await menu.ShowForSelectionAsync(occupyingBounds, Placement.Right);
        }

        /// <summary>
        /// Called when a designer item has requested removing from the designer layout.
        /// </summary>
        /// <param name="designerItem">The item's designer element.</param>
        /// <param name="item">The item.</param>
        protected override void OnRequestRemoveItem(DesignerItem designerItem, object item)
        {
            base.OnRequestRemoveItem(designerItem, item);

            var dta = (SummaryDefItem)((LabeledContentControl)item).Tag;
            // The row is captured before removal because the item is no longer in the collection
            // when the remaining rows are checked.
            var oldRow = dta.Row;

            this.SummaryDef.Items.Remove(dta);

            // Rows are compacted only when the removed item was the last one in its row. For
            // example, removing the only item in row 1 moves items in rows 2 and 3 up to rows 1
            // and 2. If row 1 still holds another item, no row numbers change.
            if (!this.SummaryDef.Items.Any(x => x.Row == oldRow))
            {
                foreach (var x in this.SummaryDef.Items)
                {

                    if (x.Row > oldRow)
                    {
                        x.Row--;
                    }
                }
            }
        }

        /// <summary>
        /// Called when user has requested hiding an item's label.
        /// </summary>
        /// <param name="item">The item.</param>
        protected void OnRequestHideItemLabel(LabeledContentControl item)
        {
            var dta = (SummaryDefItem)item.Tag;

            // Setting the value on the tile directly replaces the one-way binding made in
            // PrepareDesignerItem, so the model is updated as well to keep both sides in step.
            dta.LabelLocation = LabelLocation.None;
            item.LabelLocation = LabelLocation.None;
        }

        /// <summary>
        /// Called when user has requested showing an item's label.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="location">The new label's location.</param>
        protected void OnRequestShowItemLabel(LabeledContentControl item, LabelLocation location)
        {
            var dta = (SummaryDefItem)item.Tag;

            // The model and the tile are set together for the same reason as when hiding a label,
            // because the tile's own value replaces its binding.
            dta.LabelLocation = location;
            item.LabelLocation = location;
        }
    }
}
