/*
 * Scroll helpers that bring an element into horizontal view through every enclosing ScrollViewer,
 * and that save or restore a scroll position as a single proportion.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Helpers
{
	public static class ScrollViewerUtilities
	{
		public static void ScrollIntoHorizontalView(FrameworkElement element)
		{
			ScrollViewer parent = VisualTreeUtilities.GetVisualParent<ScrollViewer>(element);
			if (parent != null)
			{
				ScrollIntoHorizontalView(parent, element);
				// Resolves to the public overload with the viewer itself, so each enclosing
				// ScrollViewer up the tree is scrolled in turn.
				ScrollIntoHorizontalView(parent);
			}
		}

		private static void ScrollIntoHorizontalView(ScrollViewer scrollViewer, FrameworkElement element)
		{
			Point point = element.TransformToVisual(scrollViewer).TransformPoint(new Point(0.0, 0.0));
			// Scrolls when the left edge lies left of the viewport or past 30% of its width; at
			// offset 100 with the edge at 400 in a 1000-wide viewport, the view moves to 500.
			if (point.X < 0.0 || point.X >= scrollViewer.ViewportWidth * 0.3)
			{
				scrollViewer.ChangeView(point.X + scrollViewer.HorizontalOffset, null, null, disableAnimation: false);
			}
		}

		public static void ScrollToProportion(ScrollViewer scrollViewer, double scrollViewerOffsetProportion)
		{
			if (scrollViewer != null)
			{
				double horizontalOffset = scrollViewerOffsetProportion * scrollViewer.ScrollableWidth;
				double verticalOffset = scrollViewerOffsetProportion * scrollViewer.ScrollableHeight;
				scrollViewer.ChangeView(horizontalOffset, verticalOffset, null);
			}
		}

		public static double GetScrollViewerOffsetProportion(ScrollViewer scrollViewer)
		{
			if (scrollViewer == null)
			{
				return 0.0;
			}
			double horizontalProportion = (!(Math.Abs(scrollViewer.ScrollableWidth - 0.0) < double.Epsilon)) ? (scrollViewer.HorizontalOffset / scrollViewer.ScrollableWidth) : 0.0;
			double verticalProportion = (!(Math.Abs(scrollViewer.ScrollableHeight - 0.0) < double.Epsilon)) ? (scrollViewer.VerticalOffset / scrollViewer.ScrollableHeight) : 0.0;
			// A zero extent counts as 0 to avoid dividing by zero; the larger axis wins and
			// ScrollToProportion applies it to both axes.
			return Math.Max(horizontalProportion, verticalProportion);
		}
	}
}
