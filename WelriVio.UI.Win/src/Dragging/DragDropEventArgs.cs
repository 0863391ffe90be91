/*
 * Event data handed to a drop target's command: the phase, the dragged item, the pointer event and
 * a writable reply flag.
 */
using Windows.Foundation;
using Windows.UI.Xaml.Input;

namespace WelriVio.UI.Dragging
{
    public class DragDropEventArgs
    {
        public DragDropItem Item { get; private set; }

        public PointerRoutedEventArgs PointerArgs { get; private set; }

        /// <summary>
        /// Preset to true; setting it to false on DragEnter refuses the target.
        /// </summary>
        public bool Accept { get; set; }

        public DragDropEventType EventType { get; private set; }

        public DragDropEventArgs(DragDropEventType eventType, DragDropItem item, PointerRoutedEventArgs pointerArgs)
        {
            EventType = eventType;
            Item = item;
            PointerArgs = pointerArgs;
        }
    }
}
