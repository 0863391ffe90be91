/*
 * Attached properties for nested scrolling. PassThroughScroll lets a ScrollViewer that sits at its
 * top or bottom release mouse-wheel events to an outer scroller. IsScrollIndicator shows an
 * element only while its nearest ancestor ScrollViewer can still scroll toward that element's
 * edge. Each viewer keeps, in a private attached property, the time a wheel event last moved it.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;

namespace WelriVio.UI.Helpers
{
	public class ScrollHelper : DependencyObject
	{
		public static readonly DependencyProperty PassThroughScrollProperty =
			DependencyProperty.RegisterAttached("PassThroughScroll", typeof(bool), typeof(ScrollHelper), new PropertyMetadata(false, PassThroughScrollChangedCallback));

		/// <summary>
		/// DateTime.MinValue means no successful scroll yet, so the first wheel event at an edge is
		/// released at once.
		/// </summary>
		private static readonly DependencyProperty LastScrollSuccessProperty =
			DependencyProperty.RegisterAttached("LastScrollSuccess", typeof(DateTime), typeof(ScrollHelper), new PropertyMetadata(DateTime.MinValue));

		public static readonly DependencyProperty IsScrollIndicatorProperty =
			DependencyProperty.RegisterAttached("IsScrollIndicator", typeof(bool), typeof(UIElement), new PropertyMetadata(false, IsScrollIndicatorChangedCallback));

		public static bool GetPassThroughScroll(DependencyObject obj)
		{
			return (bool)obj.GetValue(PassThroughScrollProperty);
		}

		public static void SetPassThroughScroll(DependencyObject obj, bool value)
		{
			obj.SetValue(PassThroughScrollProperty, value);
		}

		private static void PassThroughScrollChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			if (!(obj is ScrollViewer scrollViewer))
			{
				throw new InvalidOperationException("This attached property only supports types derived from ScrollViewer.");
			}
			if ((bool)e.NewValue)
			{
				// Registered with handledEventsToo set to true so the handler still runs after the
				// ScrollViewer has marked the wheel event handled.
				scrollViewer.AddHandler(UIElement.PointerWheelChangedEvent, new PointerEventHandler(OnPointerWheelChanged), true);
				return;
			}
			scrollViewer.ClearValue(LastScrollSuccessProperty);
			scrollViewer.RemoveHandler(UIElement.PointerWheelChangedEvent, new PointerEventHandler(OnPointerWheelChanged));
		}

		private static void OnPointerWheelChanged(object sender, PointerRoutedEventArgs e)
		{
			ScrollViewer scrollViewer = (ScrollViewer)sender;
			double mouseWheelDelta = e.GetCurrentPoint(scrollViewer).Properties.MouseWheelDelta;
			// A positive delta scrolls up, so an edge is a wheel up at offset 0 or a wheel down at
			// the full scrollable height.
			if ((mouseWheelDelta > 0.0 && scrollViewer.VerticalOffset == 0.0) || (mouseWheelDelta < 0.0 && scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight))
			{
				DateTime lastScrollSuccess = (DateTime)scrollViewer.GetValue(LastScrollSuccessProperty);
				// For 300 ms after a wheel event that did scroll, the event stays handled, so
				// reaching the end does not run straight on into the outer scroller. After that it
				// is unmarked and keeps bubbling.
				if (DateTime.Now.Subtract(lastScrollSuccess) > TimeSpan.FromMilliseconds(300.0))
				{
					e.Handled = false;
				}
			}
			else
			{
				scrollViewer.SetValue(LastScrollSuccessProperty, DateTime.Now);
			}
		}

		public static bool GetIsScrollIndicator(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsScrollIndicatorProperty);
		}

		public static void SetIsScrollIndicator(DependencyObject obj, bool value)
		{
			obj.SetValue(IsScrollIndicatorProperty, value);
		}

		private static void IsScrollIndicatorChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			FrameworkElement element = obj as FrameworkElement;
			element.Loaded += ScrollIndicator_Loaded;
			element.Unloaded += ScrollIndicator_Unloaded;
		}

		private static void ScrollIndicator_Loaded(object sender, RoutedEventArgs e)
		{
			FrameworkElement element = (FrameworkElement)sender;
			// The search starts at the indicator's parent, so the indicator must sit inside the
			// ScrollViewer's visual tree; if no viewer is found, visibility is left unchanged.
			ScrollViewer scrollViewer = VisualTreeUtilities.GetVisualParent<ScrollViewer>(element);
			if (scrollViewer != null)
			{
				// The binding to VerticalOffset only makes the converter run on each scroll; the
				// converter reads the live offsets from the viewer, not the bound value.
				Binding visibilityBinding = new Binding
				{
					Source = scrollViewer,
					Path = new PropertyPath(nameof(scrollViewer.VerticalOffset)),
					Converter = new ScrollIndicatorVisibilityConverter(scrollViewer, element)
				};
				element.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
			}
		}

		/// <summary>
		/// Clearing the value removes the binding, and the next Loaded builds a fresh one.
		/// </summary>
		private static void ScrollIndicator_Unloaded(object sender, RoutedEventArgs e)
		{
			((FrameworkElement)sender).ClearValue(UIElement.VisibilityProperty);
		}

		private class ScrollIndicatorVisibilityConverter : IValueConverter
		{
			private ScrollViewer _scrollViewer;
			private FrameworkElement _indicator;

			public ScrollIndicatorVisibilityConverter(ScrollViewer scrollViewer, FrameworkElement indicator)
			{
				_scrollViewer = scrollViewer;
				_indicator = indicator;
			}

			public object Convert(object value, Type targetType, object parameter, string language)
			{
				// A top-aligned indicator hides at the top, and any other alignment hides at the
				// bottom; for example, offset 500 with ScrollableHeight 500 gives Collapsed.
				if (_indicator.VerticalAlignment == VerticalAlignment.Top)
				{
					return (_scrollViewer.VerticalOffset == 0) ? Visibility.Collapsed : Visibility.Visible;
				}
				return (_scrollViewer.VerticalOffset == _scrollViewer.ScrollableHeight) ? Visibility.Collapsed : Visibility.Visible;
			}

			public object ConvertBack(object value, Type targetType, object parameter, string language)
			{
				throw new NotSupportedException();
			}
		}
	}
}
