/*
 * Contract with two members: showing a dialog and deleting log files.
 */
namespace WelriVio.Framework
{
    public interface IBugReporter
    {
        void ShowDialog();
        void DeleteLogFiles();
    }
}
