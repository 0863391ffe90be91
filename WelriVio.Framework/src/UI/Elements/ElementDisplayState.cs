/*
 * Display modes an element can take, from normal to full screen.
 */
namespace WelriVio.Framework.UI.Elements
{
    public enum ElementDisplayState
    {
        Normal,
        Expanded,
        FullScreen,
        Summary,
        List,
        PeekDown,
    }
}
