/*
 * Runs one drag, from pointer capture on the window's root content to release. Each move of the
 * captured pointer hit-tests for the first element carrying a drag command and sends it DragExit,
 * DragEnter and DragContinue. The same move places a popup showing the item's overlay under the
 * pointer. A 50 ms timer scrolls a scroll viewer under the pointer when the pointer is near its
 * edge. Release sends Drop, detaches the handlers, stops the timer and restores the cursor and the
 * item's initial overlay.
 */
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace WelriVio.UI.Dragging
{
    /// <summary>
    /// Represents a dragging drag & drop instance
    /// </summary>
    internal partial class DraggingInstance
    {
        private DragDropItem _item;
        /// <summary>
        /// Holds the press event or the latest move; its pointer ID filters out other pointers.
        /// </summary>
        private PointerRoutedEventArgs _lastEvent;
        /// <summary>
        /// Last pointer position in window coordinates, also read by the scroll timer between
        /// moves.
        /// </summary>
        private Point _position;
        private DispatcherTimer _scrollTimer;
        private UIElement _window;
        /// <summary>
        /// Current target; set only after it accepted DragEnter, null otherwise.
        /// </summary>
        private UIElement _target;

        private Popup _overlayPopup;
        /// <summary>
        /// The overlay as it was at the start; targets may swap the item's overlay, and this one is
        /// put back on exit and release.
        /// </summary>
        private FrameworkElement _initialSuggestedOverlay;

        /// <summary>
        /// Create the container of a drag & drop instance
        /// </summary>
        private DraggingInstance(UIElement window, DragDropItem item, PointerRoutedEventArgs e, Point position)
        {
            _window = window;
            _item = item;
            _lastEvent = e;
            _position = position;
            _initialSuggestedOverlay = item.SuggestedOverlay;

            // The window gets every move of the pointer because Begin captured it there.
            window.PointerMoved += Window_PointerMoved;
            window.PointerReleased += Window_PointerReleased;

            // This timer is used to automatically scroll when the pointer is at the top/bottom.
            _scrollTimer = new DispatcherTimer();
            _scrollTimer.Tick += DragDrop_ScrollTimer_Tick;
            _scrollTimer.Interval = System.TimeSpan.FromMilliseconds(50);
            _scrollTimer.Start();

            // Runs the move logic at once, so the target and the overlay popup appear before the
            // pointer moves.
            Window_PointerMoved(window, e);
        }

        /// <summary>
        /// Begin a drag
        /// </summary>
        public static DraggingInstance Begin(DragDropItem item, PointerRoutedEventArgs e, Point mouseOffset)
        {
            // The current window's root content is the capture surface, so moves outside the
            // dragged element still arrive.
            var wnd = Window.Current.Content;
            if (wnd.CapturePointer(e.Pointer))
            {
                return new DraggingInstance(wnd, item, e, mouseOffset);
            }

            // Without capture no drag starts and nothing is subscribed.
            return null;
        }

        /// <summary>
        /// Called when the pointer moves over the main window
        /// </summary>
        private void Window_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if (e.Pointer.PointerId != _lastEvent.Pointer.PointerId)
                return;

            _lastEvent = e;
            _position = e.GetCurrentPoint(_window).Position;

            // Get all elements under the current pointer
            // Note: Actually elements that have the event command set
            var elementsUnderPointer = VisualTreeHelper.FindElementsInHostCoordinates(_position, _window);
            UIElement newTarget = null;
            foreach (var element in elementsUnderPointer)
            {
                if (DragDropManager.GetDragEventCommand(element) != null)
                {
                    newTarget = element;
                    break;
                }
            }

            // Example: moving from list A to list B sends DragExit to A, then DragEnter to B; B
            // becomes the target only if its command leaves Accept true.
            if (newTarget != _target)
            {
                // When the target under the pointer changes
                if (_target != null)
                {
                    // The reply to DragExit is ignored.
                    FireDragEvent(_target, DragDropEventType.DragExit, e, true);
                    // Undoes any overlay swap made by the old target.
                    _item.SuggestedOverlay = _initialSuggestedOverlay;
                    _target = null;
                }
                // A refusing element leaves _target null, so it gets DragEnter again on every move
                // while it stays under the pointer.
                if (newTarget != null)
                {
                    if (FireDragEvent(newTarget, DragDropEventType.DragEnter, e, false))
                    {
                        _target = newTarget;
                    }
                }
            }

            if (_target != null)
            {
                // DragContinue follows DragEnter in the same move, so a new target receives both
                // at once.
                FireDragEvent(_target, DragDropEventType.DragContinue, e, true);
            }

            // The popup is created lazily and closed when a handler sets the overlay to null; it
            // opens again if an overlay is set later.
            if (_overlayPopup == null)
            {
                if (_item.SuggestedOverlay != null)
                {
                    _overlayPopup = new Popup();
                    _overlayPopup.RenderTransform = new ScaleTransform();
                    // Keeps the overlay out of the hit test above, which runs right at the pointer
                    // where the popup sits.
                    _overlayPopup.IsHitTestVisible = false;
                    _overlayPopup.IsOpen = true;
                }
            }
            else if (_item.SuggestedOverlay == null)
            {
                _overlayPopup.IsOpen = false;
                _overlayPopup = null;
            }

            if (_overlayPopup != null)
            {
                // Child is reassigned on each move, so a swapped overlay shows at once.
                _overlayPopup.Child = _item.SuggestedOverlay;
                // The popup's corner sits at the pointer; an overlay built by
                // DragDropManager.BeginDrag carries a negative translate that puts the grabbed
                // point back under it.
                _overlayPopup.HorizontalOffset = e.GetCurrentPoint(_window).Position.X;
                _overlayPopup.VerticalOffset = e.GetCurrentPoint(_window).Position.Y;

                // Currently we cannot get the size of the popup, so assume the mouse offset
                // is the center, in order to be able to set the scale center
                var op = e.GetCurrentPoint(_window).Position;
                var scaleTransform = (ScaleTransform)_overlayPopup.RenderTransform;
                scaleTransform.CenterX = op.X;
                scaleTransform.CenterY = op.Y;
                // Shrink the overlay while there is no target
                scaleTransform.ScaleX = _target == null ? 0.75 : 1;
                scaleTransform.ScaleY = scaleTransform.ScaleX;
            }

            // Update the cursor
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Hand, 1);
        }

        /// <summary>
        /// Called when the pointer is released: drops on the current target and ends the drag
        /// </summary>
        private void Window_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            // Releases from other pointers don't end the drag.
            if (e.Pointer.PointerId != _lastEvent.Pointer.PointerId)
                return;

            if (_target != null)
            {
                // Drop goes only to an element that accepted DragEnter; its reply is ignored.
                FireDragEvent(_target, DragDropEventType.Drop, e, true);
                _target = null;
            }

            _window.PointerMoved -= Window_PointerMoved;
            _window.PointerReleased -= Window_PointerReleased;
            _window.ReleasePointerCapture(e.Pointer);
            _scrollTimer.Stop();

            if (_overlayPopup != null)
            {
                _overlayPopup.IsOpen = false;
                _overlayPopup = null;
            }

            // Whatever the targets set, the item keeps the overlay it had before the drag.
            _item.SuggestedOverlay = _initialSuggestedOverlay;
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Arrow, 1);
        }

        /// <summary>
        /// Called when the scroll timer is triggered
        /// </summary>
        private void DragDrop_ScrollTimer_Tick(object sender, object e)
        {
            // Try to scroll the scroll viewer closest to the target
            var elementsUnderPointer = VisualTreeHelper.FindElementsInHostCoordinates(_position, _window, true);
            foreach (var element in elementsUnderPointer)
            {
                if (element is ScrollViewer sv)
                {
                    // Stops at the first viewer that actually scrolls, so a viewer already at its
                    // limit lets an outer one scroll instead.
                    if (TryScroll(sv))
                        break;
                }
            }
        }

        /// <summary>
        /// Try to scroll the specified element
        /// </summary>
        private bool TryScroll(ScrollViewer scrollViewer)
        {
            var position = _window.TransformToVisual(scrollViewer).TransformPoint(_position);
            // A 48-pixel band on each side; Max keeps the far bound non-negative in tiny
            // viewports.
            double minX = 48;
            double minY = 48;
            double maxX = System.Math.Max(0, scrollViewer.ViewportWidth - 48);
            double maxY = System.Math.Max(0, scrollViewer.ViewportHeight - 48);

            double? scrollHorizontalDelta = null;
            double? scrollVerticalDelta = null;

            // Compares the position, converted into the scroll viewer's own coordinates, against
            // viewport-relative bounds.
            if (position.Y > maxY)
                scrollVerticalDelta = 10;
            // In a viewport under 96 pixels both tests can match and the later one wins. Example:
            // height 60 gives maxY 12, so y = 30 first sets +10, then -10.
            if (position.Y < minY)
                scrollVerticalDelta = -10;
            if (position.X > maxX)
                scrollHorizontalDelta = 10;
            if (position.X < minX)
                scrollHorizontalDelta = -10;

            // Each tick asks for 10 pixels, so with 50 ms ticks an edge scroll runs at about 200
            // pixels per second.
            double? newScrollHorizontal = scrollHorizontalDelta == null ? null : scrollViewer.HorizontalOffset + scrollHorizontalDelta;
            double? newScrollVertical = scrollVerticalDelta == null ? null : scrollViewer.VerticalOffset + scrollVerticalDelta;

            // Example: VerticalOffset 95, ScrollableHeight 100 and delta +10 give 105, clamped to
            // 100.
            if (newScrollHorizontal != null)
            {
                if (newScrollHorizontal < 0)
                {
                    newScrollHorizontal = 0;
                }
                else if (newScrollHorizontal > scrollViewer.ScrollableWidth)
                {
                    newScrollHorizontal = scrollViewer.ScrollableWidth;
                }
            }
            if (newScrollVertical != null)
            {
                if (newScrollVertical < 0)
                {
                    newScrollVertical = 0;
                }
                else if (newScrollVertical > scrollViewer.ScrollableHeight)
                {
                    newScrollVertical = scrollViewer.ScrollableHeight;
                }
            }

            // A clamped value equal to the current offset means the viewer is at its limit, and
            // false lets the caller try the next viewer.
            if ((newScrollHorizontal != null && newScrollHorizontal != scrollViewer.HorizontalOffset) ||
                (newScrollVertical != null && newScrollVertical != scrollViewer.VerticalOffset))
            {
                // Null for an axis leaves that axis unchanged.
                scrollViewer.ChangeView(newScrollHorizontal, newScrollVertical, null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fire a drag & drop event
        /// </summary>
        private bool FireDragEvent(UIElement target, DragDropEventType type, Windows.UI.Xaml.Input.PointerRoutedEventArgs pointerArgs, bool defaultAccept)
        {
            // Reads the command again at fire time; an element whose command was cleared answers
            // with defaultAccept instead.
            var command = DragDropManager.GetDragEventCommand(target);
            if (command != null)
            {
                var args = new DragDropEventArgs(type, _item, pointerArgs);
                // Handlers only need to set Accept when refusing.
                args.Accept = true; // Default value
                command.Execute(args);
                return args.Accept;
            }
            else
                return defaultAccept;
        }
    }
}
