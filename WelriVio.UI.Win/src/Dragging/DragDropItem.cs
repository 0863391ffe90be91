/*
 * Wraps the dragged data with an optional visual that follows the pointer; the drag renders one
 * when none is set.
 */
using Windows.Foundation;
using Windows.UI.Xaml;

namespace WelriVio.UI.Dragging
{
    public class DragDropItem
    {
        public DragDropItem(object data)
        {
            Data = data;
        }

        public object Data { get; set; }

        public FrameworkElement SuggestedOverlay { get; set; }
    }
}
