/*
 * Size hints valued 0 to 3. FullWidth's 3 equals Medium | Large.
 */
namespace WelriVio.UI.Controls
{
    public enum SizeHint
    {
        Small = 0,
        Medium = 1 << 0,
        Large = 1 << 1,
        FullWidth = 3,
    }
}
