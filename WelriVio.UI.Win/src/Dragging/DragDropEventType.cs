/*
 * Lists the stages of a drag-and-drop interaction that an event can report.
 */
namespace WelriVio.UI.Dragging
{
    public enum DragDropEventType
    {
        DragEnter,
        DragContinue,
        DragExit,
        Drop
    }
}
