/*
 * Hooks pointer input on elements to start drags, and exposes the attached command that marks an
 * element as a drop target. A mouse press runs the element's start callback at once, while a touch
 * or pen press only stores it and the next hold gesture runs it. The async BeginDrag renders the
 * element into a semi-transparent image when the item has no overlay, then hands the item to
 * DraggingInstance. DraggingInstance finds targets through the command set by SetDragEventCommand.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace WelriVio.UI.Dragging
{
    public static class DragDropManager
    {
        /// <summary>
        /// Any element with a non-null command here is a drop target, and the command receives a
        /// DragDropEventArgs for each phase.
        /// </summary>
        public static readonly DependencyProperty DragEventCommandProperty =
            DependencyProperty.RegisterAttached("DragEventCommand", typeof(System.Windows.Input.ICommand), typeof(UIElement), new PropertyMetadata(null));

        /// <summary>
        /// Per-element start callback stored by AddDragRequestedHandler and read on every press.
        /// </summary>
        private static readonly DependencyProperty DragStartingActionProperty =
            DependencyProperty.RegisterAttached("DragStartingAction", typeof(System.Action<UIElement, PointerRoutedEventArgs>), typeof(UIElement), new PropertyMetadata(null));

        /// <summary>
        /// Deferred callback for touch and pen, stored by a press and run by the next hold start.
        /// </summary>
        private static readonly DependencyProperty DragHoldingStartingActionProperty =
            DependencyProperty.RegisterAttached("DragHoldingStartingAction", typeof(System.Action<UIElement>), typeof(UIElement), new PropertyMetadata(null));


        public static System.Windows.Input.ICommand GetDragEventCommand(DependencyObject obj)
        {
            return (System.Windows.Input.ICommand)obj.GetValue(DragEventCommandProperty);
        }

        public static void SetDragEventCommand(DependencyObject obj, System.Windows.Input.ICommand value)
        {
            obj.SetValue(DragEventCommandProperty, value);
        }


        /// <summary>
        /// The action receives the element and the press event; it runs on press for a mouse and on
        /// hold for other devices.
        /// </summary>
        public static void AddDragRequestedHandler(UIElement element, System.Action<UIElement, PointerRoutedEventArgs> action)
        {
            element.PointerPressed += Element_PointerPressed;
            element.Holding += Element_Holding;
            element.SetValue(DragStartingActionProperty, action);
        }

        /// <summary>
        /// Also clears any deferred hold action, so a later hold can't start a drag from an old
        /// press.
        /// </summary>
        public static void RemoveDragRequestedHandler(UIElement element)
        {
            element.PointerPressed -= Element_PointerPressed;
            element.Holding -= Element_Holding;
            element.ClearValue(DragStartingActionProperty);
            element.ClearValue(DragHoldingStartingActionProperty);
        }

        private static void Element_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            var element = (UIElement)sender;
            var action = element.GetValue(DragStartingActionProperty) as System.Action<UIElement, PointerRoutedEventArgs>;
            if (action != null)
            {
                // Begin the dragging immediately with a mouse; other pointers could conflict with scrolling of horizontal lists
                if (e.Pointer.PointerDeviceType == Windows.Devices.Input.PointerDeviceType.Mouse)
                {
                    // Marking the press handled stops it from bubbling to ancestors before the
                    // drag begins.
                    e.Handled = true;
                    action(element, e);
                }
                else
                {
                    // Defer the drag (i.e. long press is required)
                    System.Action<UIElement> holdingAction = (_) => action(element, e);
                    element.SetValue(DragHoldingStartingActionProperty, holdingAction);
                }
            }
        }

        private static void Element_Holding(object sender, HoldingRoutedEventArgs e)
        {
            var element = (UIElement)sender;
            // Only the start of a hold triggers; completed or cancelled states do nothing.
            if (e.HoldingState == Windows.UI.Input.HoldingState.Started)
            {
                e.Handled = true;
                element.CancelDirectManipulations(); // Ensures the pointer can't accidentally drag a horizontal scroll view
                var action = element.GetValue(DragHoldingStartingActionProperty) as System.Action<UIElement>;
                // Nothing runs unless an earlier touch or pen press stored an action.
                action?.Invoke(element);
            }
        }

        public static async void BeginDrag(UIElement element, DragDropItem item, PointerRoutedEventArgs e, Point position)
        {
            // Create suggested overlay if not present
            if (item.SuggestedOverlay == null)
            {
                // Pointer position inside the element; the image is shifted by it so the grabbed
                // point stays under the pointer.
                var mouseOffset = e.GetCurrentPoint(element).Position;
                if (element.RenderSize.Width > 600 || element.RenderSize.Height > 100)
                {
                    // Avoid creating too big images for performance
                    var scale = System.Math.Min(600 / element.RenderSize.Width, 100 / element.RenderSize.Height);
                    RenderTargetBitmap bitmap = new RenderTargetBitmap();
                    await bitmap.RenderAsync(element, (int)(element.RenderSize.Width * scale), (int)(element.RenderSize.Height * scale));
                    // The offset is scaled too, because the image is smaller than the element.
                    item.SuggestedOverlay = new Image()
                    {
                        Source = bitmap,
                        Opacity = 0.8,
                        RenderTransform = new TranslateTransform() { X = -mouseOffset.X * scale, Y = -mouseOffset.Y * scale }
                    };
                }
                else
                {
                    RenderTargetBitmap bitmap = new RenderTargetBitmap();
                    await bitmap.RenderAsync(element);
                    item.SuggestedOverlay = new Image()
                    {
                        Source = bitmap,
                        Opacity = 0.8,
                        RenderTransform = new TranslateTransform() { X = -mouseOffset.X, Y = -mouseOffset.Y }
                    };
                }
            }

            // Begin the drag
            BeginDrag(item, e, position);
        }

        /// <summary>
        /// Starts the drag with the item as given and creates no overlay; Begin returns null when
        /// pointer capture fails.
        /// </summary>
        public static void BeginDrag(DragDropItem item, PointerRoutedEventArgs e, Point position)
        {
            var instance = DraggingInstance.Begin(item, e, position);
        }
    }
}
