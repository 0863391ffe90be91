/*
 * Records a named timing in milliseconds within a group.
 */
namespace WelriVio.Utility
{
    public interface IPerfLogger
    {
        void Log(string group, string name, int milliseconds);
    }
}
