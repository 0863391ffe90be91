/*
 * Sizes the cells of a wrapping grid so that whole columns or rows fill the list's space, and no
 * cell is ever smaller than the preferred width and height. Two dependency properties hold the
 * preferred size. A change to either one, or a size change of the list that the base class finds
 * in the template, recomputes the cell size through UpdateItemSize. Each time the template is
 * applied, the size handler moves from the old list to the new one.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Lists
{
    public sealed class GridListDataControl : ListDataControlBase
    {
        #region Dependency Properties
        
        /// <summary>
        /// Default cell height is 90. A change re-runs the sizing with the list's current size.
        /// </summary>
        public static readonly DependencyProperty PreferredItemHeightProperty =
            DependencyProperty.Register(nameof(PreferredItemHeight), typeof(double), typeof(GridListDataControl),
                new PropertyMetadata(90.0, OnPreferredItemHeightChanged));

        public double PreferredItemHeight
        {
            get { return (double)GetValue(PreferredItemHeightProperty); }
            set { SetValue(PreferredItemHeightProperty, value); }
        }

        private static void OnPreferredItemHeightChanged(DependencyObject dependencyObject,
                                                         DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            GridListDataControl control = (GridListDataControl)dependencyObject;
            // Null args makes UpdateItemSize fall back to the list's current ActualWidth or
            // ActualHeight.
            control.UpdateItemSize(null);
        }
        
        /// <summary>
        /// Default cell width is 200, which divides the available width to give the column count in
        /// the vertical case. Changing it re-sizes the cells at once.
        /// </summary>
        public static readonly DependencyProperty PreferredItemWidthProperty =
            DependencyProperty.Register(nameof(PreferredItemWidth), typeof(double), typeof(GridListDataControl),
                new PropertyMetadata(200.0, OnPreferredItemWidthChanged));

        public double PreferredItemWidth
        {
            get { return (double)GetValue(PreferredItemWidthProperty); }
            set { SetValue(PreferredItemWidthProperty, value); }
        }

        private static void OnPreferredItemWidthChanged(DependencyObject dependencyObject,
                                                        DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            GridListDataControl control = (GridListDataControl)dependencyObject;
            control.UpdateItemSize(null);
        }
        #endregion

		#region Construction

        public GridListDataControl()
		{
            // Picks the default style keyed by this type, which must supply the list part that the
            // base class looks up.
            this.DefaultStyleKey = typeof(GridListDataControl);
		}

		#endregion Construction

        /// <summary>
        /// base.OnApplyTemplate replaces ListViewBase, so the handler comes off the old list first
        /// and goes on the new one after. Reversing the order would leave the old list calling in
        /// and the new one never subscribed.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            if (ListViewBase != null)
                ListViewBase.SizeChanged -= ListViewBase_SizeChanged;

            base.OnApplyTemplate();

            if (ListViewBase != null)
                ListViewBase.SizeChanged += ListViewBase_SizeChanged;
        }

		#region Event Handlers

		#region UpdateItemSize

		/// <summary>
		/// Passes the event on so the sizing uses the size it reports as new.
		/// </summary>
		private void ListViewBase_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateItemSize(e);
		}

        private void UpdateItemSize(SizeChangedEventArgs args)
        {
            // Does nothing until the template is applied and its items panel is an ItemsWrapGrid.
            ItemsWrapGrid wrapGrid = ListViewBase?.ItemsPanelRoot as ItemsWrapGrid;
			if (wrapGrid != null)
			{
				// In this orientation the width is divided among columns and the height is fixed.
				// The other orientation does the reverse.
				if (wrapGrid.Orientation == Orientation.Vertical)
				{
                    // Widths are stretched so whole columns fill the row, e.g. 620 wide: 612 / 200
                    // gives 3 columns of 204. Below one preferred width the count stays 1 and
                    // items keep PreferredItemWidth.
                    double w = (args?.NewSize.Width ?? ListViewBase.ActualWidth) - 8.0;
                    // The minimum count of 1 also covers a list not yet measured: ActualWidth 0
                    // gives w = -8, floor(-0.04) = -1, so count is 1, and the Max below then sets
                    // the width to 200.
                    double count = Math.Max(1.0, Math.Floor(w / PreferredItemWidth));
					wrapGrid.ItemWidth = Math.Max(w / count, PreferredItemWidth);
					// Height is not stretched here; every cell takes exactly PreferredItemHeight.
					wrapGrid.ItemHeight = PreferredItemHeight;

				}
				else
				{
					// Width stays fixed in this orientation; only the height is fitted below.
					wrapGrid.ItemWidth = PreferredItemWidth;
					
						// Same fit along the height, e.g. 300 high: 290 / 90 gives 3 rows of about
						// 96.7.
						double h = (args!=null? args.NewSize.Height : ListViewBase.ActualHeight) - 10.0;
						// A list shorter than one cell, e.g. 50 high: h = 40, floor(0.44) = 0, so
						// count is 1 and the height stays 90 through the Max.
						double count = Math.Max(1.0, Math.Floor(h / PreferredItemHeight));
						wrapGrid.ItemHeight = Math.Max(h / count, PreferredItemHeight);
				}
			}
        }
        
        #endregion

		#endregion Event Handlers
    }
}
