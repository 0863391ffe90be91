/*
 * Three command priority levels, with Never as the zero default.
 */
namespace WelriVio.UI.Controls
{
    public enum CommandPriority
    {
        Never = 0,
        IfRoom,
        Always,
    }
}
