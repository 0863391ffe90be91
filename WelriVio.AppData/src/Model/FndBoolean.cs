/*
 * Two-valued flag column type: False is 0, True is 1.
 */
namespace WelriVio.AppData.Model
{
    public enum FndBoolean
    {
        False,
        True
    }
}
