/*
 * Label placement: None (the zero default), Left or Top.
 */
namespace WelriVio.UI.Controls
{
    public enum LabelLocation
    {
        None = 0,
        Left,
        Top,
    }
}
