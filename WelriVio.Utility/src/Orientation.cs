/*
 * Two screen orientations; Portrait is 0 and so the default.
 */
namespace WelriVio.Utility
{
    public enum Orientation
    {
        Portrait,
        Landscape
    }
}
