/*
 * Lays out DesignItems as a grid of rows. Each row is split into equal-width slots ordered by
 * Column, and rows are stacked top to bottom by Row. AddItem creates a DesignLayoutItemView for
 * each item. While an item is dragged, its view reports the pointer position through
 * OnDragContinue and OnDragEnd, which store it as the item's preferred location and flag the next
 * layout pass to recompute every item's Row and Column from screen positions. Selection is single:
 * SelectedItem raises SelectedItemChanged for the hosting dialog, and LayoutChanged records that
 * the user moved something. DesignItem carries each item's data and its grid position.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.UI.Designer
{
    public class DesignerLayout : ViewGroup
    {
        public event EventHandler SelectedItemChanged;
        /// <summary>
        /// A HashSet of a class with no Equals override, so adding the same DesignItem instance
        /// twice keeps one entry.
        /// </summary>
        private readonly HashSet<DesignItem> _items = new HashSet<DesignItem>();

        private int _itemPadding;
        private int _rowHeight;
        /// <summary>
        /// Set by the drag callbacks and consumed and cleared by the next RearrangeDisplay.
        /// </summary>
        private bool _needsRowCalcuation;
        private DesignItem _selectedItem;

        public DesignItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The equality guard stops the re-entry from ClearSelection, which sets
                // SelectedItem to null again after it is already null.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                    if (value is null)
                    {
                        ClearSelection();
                    }
                }
            }
        }

        public bool LayoutChanged { get; set; }

        public bool FieldAddedManually { get; set; }

        public DesignerLayout(Context context) : base(context)
        {
            SetMeasurementValues();
        }

        public DesignerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetMeasurementValues();
        }

        public DesignerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            SetMeasurementValues();
        }

        public void AddItem(DesignItem item)
        {
            var view = new DesignLayoutItemView(Context);
            view.Text = item.Label;
            // Hidden items stay in the grid but are drawn at 55% opacity.
            view.Alpha = item.IsVisible ? 1f : 0.55f;
            view.LabelLocation = item.LabelLocation;

            // A negative Row or Column marks the item as unplaced, and it goes in column 0 of a
            // new row below the lowest one. For example, existing rows 0, 0 and 2 give row 3. A
            // new DesignItem defaults to 0 and 0, so it lands in row 0 unless the caller sets a
            // negative value.
            if (item.Row < 0 || item.Column < 0)
            {
                item.Row = _items.Count is 0 ? 0 : _items.Max(x => x.Row) + 1;
                item.Column = 0;
            }
            var automationId = $"{item.Row}:{item.Label.ToTitleCase()}";
            view.SetAutomationIdentifier(automationId);
            view.DragHandlerImageView.SetAutomationIdentifier(AutomationIdentifiers.DesignerDragHandle(item.Label.ToTitleCase()));

            item.View = view;
            AddView(view);
            _items.Add(item);
            // A one-shot flag set from the dialog: the manually added item becomes selected, then
            // the flag is reset.
            if (FieldAddedManually)
            {
                SelectedItem = item;
                view.IsSelected = true;
                FieldAddedManually = false;
            }
            Invalidate();
        }

        public void RemoveItem(DesignItem item)
        {
            // Does nothing for an item that isn't in the layout. Removing the selected item clears
            // the selection, which raises SelectedItemChanged.
            if (_items.Remove(item))
            {
                RemoveView(item.View);
                item.View.Dispose();
                item.View = null;
                Invalidate();
                if (item == SelectedItem)
                {
                    SelectedItem = null;
                }
            }
        }

        public void ClearItems()
        {
            foreach (var item in _items)
            {
                RemoveView(item.View);
                item.View.Dispose();
                item.View = null;
            }

            _items.Clear();
            Invalidate();
            SelectedItem = null;
        }

        /// <summary>
        /// The bounds arguments are ignored; RearrangeDisplay works from MeasuredWidth and the
        /// padding.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            RearrangeDisplay();
        }

        private void SetMeasurementValues()
        {
            // A 4 dp gap and a 45 dp row height, converted to pixels for the current display
            // density.
            _itemPadding = (int)DisplayHelper.ConvertDpToPixel(4, Context);
            _rowHeight = (int)DisplayHelper.ConvertDpToPixel(45, Context);
        }

        private void RearrangeDisplay()
        {
            var runSynchronously = false;

            // Rows and columns are recomputed before GetOrderedItems so the pass reflects the
            // latest drag position.
            if (_needsRowCalcuation)
            {
                runSynchronously = true;
                RecalcuateRowsAndColumns();
            }

            var childLeft = PaddingLeft;
            var childTop = PaddingTop;
            var childRight = MeasuredWidth - PaddingRight;
            // Despite its name, this holds the usable row width in pixels, which is the right edge
            // minus the left edge.
            var childBottom = childRight - childLeft;
            var y = childTop;

            var orderedItems = GetOrderedItems();
            void RearrangeFunction()
            {
                foreach (var row in orderedItems)
                {
                    // Integer division shares the width equally. For example, 1000 px with 3 items
                    // and an 8 px gap gives (1000 - 16) / 3 = 328 px per item.
                    var itemWidth = (childBottom - ((row.Count - 1) * _itemPadding)) / row.Count;

                    if (itemWidth < 0)
                        itemWidth = 0;

                    // The row height becomes _rowHeight if any child measured taller than zero,
                    // and otherwise stays 0.
                    int maxItemHeight = 0;
                    foreach (var item in row)
                    {
                        if (item.View.MeasuredHeight > maxItemHeight)
                            maxItemHeight = _rowHeight;
                    }

                    for (int i = 0; i < row.Count; i++)
                    {
                        var item = row[i];
                        item.View.Measure(MeasureSpec.MakeMeasureSpec(itemWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(maxItemHeight, MeasureSpecMode.Exactly));
                        // The dragged view is measured but not positioned, so it keeps following
                        // the pointer.
                        if (!item.View.IsDragging)
                        {
                            // Continuing the example, slot i = 2 starts at left padding + 656 +
                            // 16.
                            int x0 = childLeft + (i * itemWidth) + (i * _itemPadding);
                            item.View.Layout(x0, y, x0 + itemWidth, y + maxItemHeight);
                        }
                    }

                    y += maxItemHeight + _itemPadding;
                }
            }

            if (runSynchronously)
            {
                RearrangeFunction();
            }
            else
            {
                RearrangeFunction();
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int desiredHeight = 0;
            int childState = 0;

            // Uses the same width split as RearrangeDisplay, but with AtMost specs, and sums each
            // row's height plus the gap to get the desired height.
            var size = MeasureSpec.GetSize(widthMeasureSpec);
            var orderedItems = GetOrderedItems();
            if(orderedItems != null)
            {
                foreach (var row in orderedItems)
                {
                    int maxItemHeight = 0;
                    int itemWidth = (size - ((row.Count - 1) * _itemPadding)) / row.Count;

                    foreach (var item in row)
                    {
                        item.View.Measure(MeasureSpec.MakeMeasureSpec(itemWidth, MeasureSpecMode.AtMost), heightMeasureSpec);

                        if (item.View.MeasuredHeight > maxItemHeight)
                            maxItemHeight = _rowHeight;

                        childState = View.CombineMeasuredStates(childState, item.View.MeasuredState);
                    }

                    desiredHeight += (maxItemHeight + _itemPadding);

                }
            }

            desiredHeight += (int)DisplayHelper.ConvertDpToPixel(20, Context);  //Extra space to help drag to last row

            int width = ResolveSizeAndState(widthMeasureSpec, widthMeasureSpec, childState);
            // ResolveSizeAndState expects the height state shifted by 16 bits, the platform's
            // measured height state shift.
            int height = ResolveSizeAndState(desiredHeight, heightMeasureSpec, childState << 16);
            SetMeasuredDimension(width, height);
        }

        /// <summary>
        /// Each item without a stored point gets the centre of its global visible rectangle. Items
        /// are then grouped by GetPreferedRow, the groups are renumbered from row 0, and columns
        /// are set left to right by X. The points are cleared afterwards so the next pass starts
        /// fresh.
        /// </summary>
        private void RecalcuateRowsAndColumns()
        {
            foreach (var item in _items)
            {
                if (item.PreferedLocation is null)
                {
                    var rect = new Rect();
                    item.View.GetGlobalVisibleRect(rect);
                    item.PreferedLocation = new PointF(rect.ExactCenterX(), rect.ExactCenterY());
                }
            }

            var groups = _items.GroupBy(GetPreferedRow);
            var row = 0;
            foreach (var group in groups.OrderBy(x => x.Key))
            {
                int column = 0;
                foreach (var item in group.OrderBy(x => x.PreferedLocation.X))
                {
                    item.Row = row;
                    item.Column = column;
                    column++;
                }

                row++;
            }

            foreach (var item in _items)
            {
                item.PreferedLocation = null;
            }

            _needsRowCalcuation = false;
        }

        /// <summary>
        /// Rows are mapped onto a doubled scale so a dragged item can land between rows. An item
        /// that isn't dragged at row r maps to 2r. For a dragged item with 98 px per row, Y = 250
        /// gives 2.55, which becomes slot 4 (joining row 2) if row 2 has other items, or slot 5 if
        /// not. Y = 205 gives 2.09, which becomes slot 3, a new row between rows 1 and 2.
        /// </summary>
        private int GetPreferedRow(DesignItem item)
        {
            if (item.View.IsDragging)
            {
                var dragRow = (float)(item.PreferedLocation.Y / (_rowHeight + _itemPadding));
                int row = (int)Math.Abs(dragRow);
                var checkIfRowHasSomeOneInIt = _items.Any(x => x.Row == row && !x.View.IsDragging);
                var remainder = dragRow - row;
                row = row * 2;

                if (remainder < 0.25)
                {
                    row = row - 1;
                }
                else if (!checkIfRowHasSomeOneInIt)
                {
                    row = row + 1;
                }

                return row;
            }

            return item.Row * 2;
        }

        /// <summary>
        /// Never returns null. Gaps in Row numbers collapse because only the order of the groups
        /// matters.
        /// </summary>
        private List<List<DesignItem>> GetOrderedItems()
        {
            var rows = new List<List<DesignItem>>();
            foreach (var group in _items.GroupBy(x => x.Row).OrderBy(x => x.Key))
            {
                var row = new List<DesignItem>();
                foreach (var item in group.OrderBy(x => x.Column))
                {
                    row.Add(item);
                }

                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Selection is cleared before the drag, and BringToFront makes the dragged view draw above
        /// its siblings.
        /// </summary>
        internal void OnDragBegin(DesignLayoutItemView designLayoutItem)
        {
            foreach (var item in _items)
                item.View.IsSelected = false;
            SelectedItem = null;
            designLayoutItem.BringToFront();
        }

        internal void OnDragContinue(DesignLayoutItemView designLayoutItem, PointF point)
        {
            // First throws if the view does not belong to this layout.
            var item = _items.First(x => x.View == designLayoutItem);
            item.PreferedLocation = point;
            _needsRowCalcuation = true;
            RequestLayout();
        }

        /// <summary>
        /// Marks LayoutChanged so the dialog asks before discarding. It then animates the view over
        /// 200 ms to the slot given by its Row and Column, using the same width formula as layout,
        /// and selects it.
        /// </summary>
        internal void OnDragEnd(DesignLayoutItemView designLayoutItem, PointF point)
        {
            var item = _items.First(x => x.View == designLayoutItem);
            item.PreferedLocation = point;
            _needsRowCalcuation = true;
            LayoutChanged = true;
            var designItem = _items.First(x => x.View == designLayoutItem);
            RequestLayout();
            var itemsInRow = _items.Count(x => x.Row == designItem.Row);
            var itemWidth = Math.Abs((MeasuredWidth - PaddingRight - PaddingLeft - ((itemsInRow - 1) * _itemPadding)) / itemsInRow);
            designLayoutItem.Animate()
            .X(PaddingLeft + (designItem.Column * itemWidth) + (designItem.Column * _itemPadding))
            .Y((_itemPadding + designItem.View.Height) * designItem.Row)
            .SetDuration(200)
            .Start();
            designLayoutItem.ClearAnimation();
            designLayoutItem.IsSelected = true;
            SelectedItem = _items.FirstOrDefault(x => x.View.IsSelected);
        }

        /// <summary>
        /// Keeps a single selection: a newly selected view deselects all the others, then
        /// SelectedItem is read back from the views.
        /// </summary>
        internal void OnItemSelectionChanged(DesignLayoutItemView designLayoutItem)
        {
            if (designLayoutItem.IsSelected)
            {
                foreach (var item in _items)
                {
                    if (item.View != designLayoutItem)
                        item.View.IsSelected = false;
                }
            }

            SelectedItem = _items.FirstOrDefault(x => x.View.IsSelected);
        }

        internal void ClearSelection()
        {
            foreach (var item in _items)
            {
                item.View.IsSelected = false;
            }

            SelectedItem = null;
        }

        /// <summary>
        /// Disposes every item view and empties the set before the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var item in _items)
            {
                item.View.Dispose();
                item.View = null;
            }

            _items.Clear();
            base.Dispose(disposing);
        }
    }

    public class DesignItem
    {
        /// <summary>
        /// Set by AddItem and cleared on removal. It stays null for an item that has not been added
        /// to a layout.
        /// </summary>
        internal DesignLayoutItemView View { get; set; }
        /// <summary>
        /// Holds the drag point or screen centre used by row recalculation, and is null between
        /// recalculations.
        /// </summary>
        internal PointF PreferedLocation { get; set; }

        public string Id { get; set; }
        public string Label { get; set; }
        public bool IsVisible { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public LabelLocation LabelLocation { get; set; }

        public DesignItem()
        {
            IsVisible = true;
        }
    }
}
