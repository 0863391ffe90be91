/*
 * Lays out one child item view per entry of a SummaryDef as a grid of rows, and fills each child
 * from a shared data context. Assigning SummaryDef, or a LayoutChanged event from it, runs
 * UpdateItems. UpdateItems adds and removes children to match the definition's items, then
 * rebuilds the ordered row lists that measure and layout walk. DataContext, BoldFirstRow and
 * SetTextColor are pushed to every existing child. Within a row, each column except the last two
 * gets an equal share of the width; the last one shrinks to its content and sits at the right
 * padding edge, and the second-to-last fills the gap between them. The weak LayoutChanged
 * subscription is dropped on detach from the window and restored on attach.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using V4 = AndroidX.Core.View;

namespace WelriVio.UI.Summaries
{
    public class SummaryPanel : ViewGroup
    {
        /// <summary>
        /// Child item views keyed by the definition item they show; after UpdateItems its keys
        /// equal the current SummaryDef.Items.
        /// </summary>
        private Dictionary<SummaryDefItem, SummaryPanelItem> _controls = new Dictionary<SummaryDefItem, SummaryPanelItem>();

        private SummaryDef _summaryDef;
        private object _dataContext;
        private bool _boldFirstRow;
        private int _itemPadding;

        /// <summary>
        /// Rows in display order, as built by UpdateItems. It is null until the first update, and
        /// each inner list holds at least one item, so the per-row division by the item count never
        /// divides by zero.
        /// </summary>
        private List<List<SummaryPanelItem>> _orderedControls;
        /// <summary>
        /// True while SummaryDef_LayoutChanged is registered on _summaryDef; every add or remove
        /// checks it so the handler is not registered twice or removed when absent.
        /// </summary>
        private bool _attachedLayoutEvent;

		public SummaryDef SummaryDef
		{
			get { return _summaryDef; }
			set
			{
				if (_summaryDef != value)
				{
					var oldValue = _summaryDef;
					_summaryDef = value;

					// Swaps the layout subscription and rebuilds the children; reached only when
					// the reference actually changes.
					OnSummaryDefChanged(oldValue, _summaryDef);
				}
			}
		}

		public object DataContext
		{
			get { return _dataContext; }
			set
			{
				if (_dataContext != value)
				{
					var oldValue = _dataContext;
					_dataContext = value;

					// Forwards the new context to every existing child; children created later
					// take it in UpdateItems.
					OnDataContextChanged(oldValue, _dataContext);
				}
			}
		}

        public bool BoldFirstRow
        {
            get { return _boldFirstRow; }
            set
            {
                if (_boldFirstRow != value)
                {
                    _boldFirstRow = value;

                    // Each existing child re-evaluates its own font weight; new children copy the
                    // flag when they are created.
                    foreach (var item in _controls.Values)
                        item.BoldFirstRow = _boldFirstRow;
                }
            }
        }

        public int ItemPadding
        {
            get { return _itemPadding; }
            set
            {
                if (_itemPadding != value)
                {
                    _itemPadding = value;
                    // Only redraws here; the new spacing enters the size calculation on the next
                    // measure pass.
                    Invalidate();
                }
            }
        }

        public SummaryPanel(Context context) : this(context, null)
		{
		}

		public SummaryPanel(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.summaryPanelStyle)
		{
		}

		public SummaryPanel(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			// Reads the inner spacing from the SummaryPanel styleable, falling back to the
			// SummaryPanel style; 6 pixels is used when no value is found.
			var ta = context.ObtainStyledAttributes(attrs, Resource.Styleable.SummaryPanel, defStyle, Resource.Style.SummaryPanel);

            ItemPadding = ta.GetDimensionPixelOffset(Resource.Styleable.SummaryPanel_innerPadding, 6);

            ta.Recycle();

            // get padding data from theme (set from theme)
            int[] attrsArray = new int[] { Android.Resource.Attribute.PaddingLeft, Android.Resource.Attribute.PaddingTop, Android.Resource.Attribute.PaddingRight, Android.Resource.Attribute.PaddingBottom };
            // Resolves the four standard padding attributes through the same style chain, so a
            // style or theme can set the panel padding; indexes 0 to 3 map to left, top, right and
            // bottom.
            var a = context.ObtainStyledAttributes(attrs, attrsArray, defStyle, Resource.Style.SummaryPanel);

			int pl = a.GetDimensionPixelOffset(0, 0);
			int pt = a.GetDimensionPixelOffset(1, 0);
			int pr = a.GetDimensionPixelOffset(2, 0);
			int pb = a.GetDimensionPixelOffset(3, 0);

			SetPadding(pl, pt, pr, pb);

			a.Recycle();
		}

		private void OnSummaryDefChanged(SummaryDef oldValue, SummaryDef newValue)
		{
			if (oldValue != null)
			{
				if (_attachedLayoutEvent)
				{
                    // The old definition must lose the handler, otherwise its layout changes would
                    // keep rebuilding this panel after it has been replaced.
                    WeakEventManager.RemoveHandler(oldValue, nameof(SummaryDef.LayoutChanged), SummaryDef_LayoutChanged);
                    _attachedLayoutEvent = false;
                }
			}

            if (newValue != null)
            {
                WeakEventManager.AddHandler(newValue, nameof(SummaryDef.LayoutChanged), SummaryDef_LayoutChanged);
                _attachedLayoutEvent = true;
            }

            // Runs even when the new value is null, which removes and disposes every child.
            UpdateItems();
		}

		private void SummaryDef_LayoutChanged(object sender, EventArgs e)
		{
			UpdateItems();
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

			if (_summaryDef != null)
			{
				// Restores the subscription dropped in OnDetachedFromWindow and resyncs the
				// children, because layout changes made while detached were not observed.
				if (!_attachedLayoutEvent)
				{
					WeakEventManager.AddHandler(_summaryDef, nameof(SummaryDef.LayoutChanged), SummaryDef_LayoutChanged);
					_attachedLayoutEvent = true;
					UpdateItems();
				}
			}
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();

			if (_summaryDef != null)
			{
				if (_attachedLayoutEvent)
				{
					WeakEventManager.RemoveHandler(_summaryDef, nameof(SummaryDef.LayoutChanged), SummaryDef_LayoutChanged);
					_attachedLayoutEvent = false;

					// Syncs the children with the definition as it stands at detach time; later
					// changes are picked up on reattach.
					UpdateItems();
				}
			}
		}

		private void UpdateItems()
		{
			// Controls
            if (_summaryDef == null)
            {
                // Clearing SummaryDefItem and DataContext first makes each child unsubscribe from
                // its item and dispose its path observer before the view is removed and disposed.
                foreach (var cntrl in _controls.Values)
                {
                    cntrl.SummaryDefItem = null;
                    cntrl.DataContext = null;
                    RemoveView(cntrl);
                    cntrl.Dispose();
                }

                _controls.Clear();

                if (_orderedControls != null)
                    _orderedControls.Clear();
                return;
            }

            // For each element of the columns
            foreach (SummaryDefItem item in _summaryDef.Items)
            {
                // Items already shown keep their view. A new item's view gets the data context
                // before SummaryDefItem, so the path observer created by that assignment starts
                // with the right source.
                if (!_controls.ContainsKey(item))
                {
                    SummaryPanelItem stb = new SummaryPanelItem(this.Context);
                    stb.BoldFirstRow = this.BoldFirstRow;
                    stb.DataContext = DataContext;
                    stb.SummaryDefItem = item;
                    _controls[item] = stb;
                    AddView(stb);
                }
            }

            // ToArray takes a snapshot so entries can be removed from the dictionary while
            // looping; these are the children whose item has left the definition.
            foreach (var pair in _controls.Where(x => !_summaryDef.Items.Contains(x.Key)).ToArray())
            {
                _controls.Remove(pair.Key);
                pair.Value.SummaryDefItem = null;
                pair.Value.DataContext = null;
                RemoveView(pair.Value);
                pair.Value.Dispose();
            }

            // Rebuilt from scratch on every update.
            _orderedControls = new List<List<SummaryPanelItem>>();

            // Items with Row >= 0 are grouped by row number and the groups are taken in ascending
            // order; gaps in the numbering produce no empty rows.
            foreach (var grp in _controls.Values.OfType<SummaryPanelItem>().Where(x => x.SummaryDefItem.Row >= 0).GroupBy(x => x.SummaryDefItem.Row).OrderBy(x => x.Key))
            {
                var row = new List<SummaryPanelItem>();
                // Sorting by the bool Column >= 0 puts negative columns first (false sorts before
                // true), then sorts by Column; for example, columns 2, -1, 0 become -1, 0, 2.
                foreach (var item in grp.OrderBy(x => x.SummaryDefItem.Column >= 0).ThenBy(x => x.SummaryDefItem.Column))
                    row.Add(item);

                _orderedControls.Add(row);
            }

            // Each item with a negative Row becomes a one-item row placed after all numbered rows,
            // in the dictionary's enumeration order.
            foreach (var item in _controls.Values.Where(x => x.SummaryDefItem.Row < 0))
            {
                _orderedControls.Add(new List<SummaryPanelItem> { item });
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
            int height = 0;
			int childState = 0;

			// Content width between the paddings, floored at 0 so a narrow spec never yields a
			// negative width.
			int availableWidth = Math.Max(0, MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight);

            if (_orderedControls != null)
            {
                foreach (var itemList in _orderedControls)
                {
                    int rowCount = itemList.Count();
                    int rowHeight = 0;

                    // Equal share after the gaps between items; for example, 300 px wide with
                    // ItemPadding 6 and three items gives (300 - 2*6) / 3 = 96.
                    int colWidth = (availableWidth - ((itemList.Count - 1) * this.ItemPadding)) / itemList.Count;

                    // Iterate in reverse order to set inner controls first
                    for (int num = itemList.Count - 1; num >= 0; num--)
                    {
                        SummaryPanelItem c = itemList[num];

                        int itemWidth = colWidth;
                        // The first pass caps the child at one column so that its natural width is
                        // known.
                        c.Measure(MeasureSpec.MakeMeasureSpec(colWidth, MeasureSpecMode.AtMost), heightMeasureSpec);

                        if (itemList.Count > 1)
                        {
                            if (num == itemList.Count - 1)
                            {
                                // The last item keeps its natural width, say 50.
                                itemWidth = c.MeasuredWidth;
                            }
                            else if (num == itemList.Count - 2)
                            {
                                // Relies on the reverse loop having already measured the last
                                // item. The second-to-last starts after num columns and gaps and
                                // fills up to the last item; in the example, xright = 96 + 6 = 102
                                // and itemWidth = 300 - 102 - 50 - 6 = 142.
                                var nextWidth = itemList[num + 1].MeasuredWidth;
                                var xright = (num * colWidth) + (num * this.ItemPadding);
                                itemWidth = availableWidth - xright - nextWidth - this.ItemPadding;
                            }

                            // A one-pixel floor keeps the Exactly spec from receiving a negative
                            // width when the last item is very wide.
                            if (itemWidth < 0)
                                itemWidth = 1;
                        }

                        // The second pass fixes the width; items before the last two keep the
                        // plain column width.
                        c.Measure(MeasureSpec.MakeMeasureSpec(itemWidth, MeasureSpecMode.Exactly), heightMeasureSpec);

                        if (c.MeasuredHeight > rowHeight)
                            rowHeight = c.MeasuredHeight;

                        childState = CombineMeasuredStates(childState, c.MeasuredState);
                    }

                    // Every row, including the last, adds one ItemPadding below it, so n rows add
                    // n gaps.
                    height += rowHeight + this.ItemPadding;
                }
            }

			int width = ResolveSizeAndState(widthMeasureSpec, widthMeasureSpec, childState);
			// Height is the rows plus the vertical padding, resolved against the parent's spec,
			// with the children's state shifted into the height bits.
			height = ResolveSizeAndState(PaddingTop + height + PaddingBottom, heightMeasureSpec, childState << MeasuredHeightStateShift);

			SetMeasuredDimension(width, height);
		}

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int left = PaddingLeft;
            int top = this.PaddingTop;
            int right = this.MeasuredWidth - this.PaddingRight;
            int bottom = this.MeasuredHeight - this.PaddingBottom;
            int width = right - left;
            int y = top;

            if (_orderedControls != null)
            {
                foreach (var itemList in _orderedControls)
                {
                    // Same column split as OnMeasure, but taken from the laid-out width and
                    // clamped at 0.
                    int colWidth = (width - ((itemList.Count - 1) * ItemPadding)) / itemList.Count;

                    if (colWidth < 0)
                        colWidth = 0;

                    // Row height is the tallest child from the preceding measure pass.
                    int rowHeight = 0;
                    foreach (var tb in itemList)
                    {
                        if (tb.MeasuredHeight > rowHeight)
                            rowHeight = tb.MeasuredHeight;
                    }

                    foreach (var item in itemList)
                    {
                        // Re-measures each item at one column with the final row height, so the
                        // last item's MeasuredWidth used below is its natural width at that
                        // height.
                        item.Measure(MeasureSpec.MakeMeasureSpec(colWidth, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(rowHeight, MeasureSpecMode.Exactly));
                    }

                    for (int num = 0; num < itemList.Count; num++)
                    {
                        SummaryPanelItem c = itemList[num];

                        int itemWidth = colWidth;
                        // Items are placed left to right; each one starts a column width plus a
                        // gap after the previous one.
                        int x = left + (num * colWidth) + (num * ItemPadding);

                        if (itemList.Count > 1)
                        {
                            if (num == itemList.Count - 1)
                            {
                                itemWidth = c.MeasuredWidth;
                                // The last item is right-aligned to the content width, measured
                                // to the right padding edge.
                                x = right - itemWidth;
                            }
                            else if (num == itemList.Count - 2)
                            {
                                var nextWidth = itemList[num + 1].MeasuredWidth;
                                // Fills from its column start to one gap before the last item;
                                // with left 10 and right 310, the 96/6/50 example gives x = 112
                                // and a width of 310 - 112 - 50 - 6 = 142, matching OnMeasure.
                                itemWidth = right - x - nextWidth - this.ItemPadding;
                            }

                            if (itemWidth < 0)
                                itemWidth = 1;
                        }

                        // Fixes each item's width and stretches it to the full row height before
                        // positioning it.
                        c.Measure(MeasureSpec.MakeMeasureSpec(itemWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(rowHeight, MeasureSpecMode.Exactly));
                        c.Layout(x, y, x + itemWidth, y + rowHeight);
                    }

                    // Rows stack downward with one ItemPadding between them.
                    y += rowHeight + this.ItemPadding;
                }
            }
        }

        private void OnDataContextChanged(object oldValue, object newValue)
		{
            foreach (var item in _controls.Values)
                item.DataContext = newValue;
		}

        internal void SetTextColor(Color color)
        {
            // Applies only to current children; children added by a later UpdateItems keep their
            // styled color.
            foreach (var child in _controls.Values)
                child.SetTextColor(color);
        }

        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_controls != null)
				{
					foreach (var item in _controls.Values)
					{
						item.Dispose();
					}
                    _controls.Clear();
				}

                if (_orderedControls != null)
                    _orderedControls.Clear();

                // Removes the weak handler so that later layout changes of the definition no
                // longer reach this panel.
                if (_summaryDef != null)
				{
					if (_attachedLayoutEvent)
					{
                        WeakEventManager.RemoveHandler(_summaryDef, nameof(SummaryDef.LayoutChanged), SummaryDef_LayoutChanged);
                        _attachedLayoutEvent = false;

                        _summaryDef = null;
                    }
				}

				_dataContext = null;
			}

			base.Dispose(disposing);
		}
	}
}
