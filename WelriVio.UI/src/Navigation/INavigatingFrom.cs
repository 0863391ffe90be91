/*
 * Declares OnNavigatingFrom, which receives NavigatingFromArgs and returns a bool.
 */
namespace WelriVio.UI.Navigation
{
    public interface INavigatingFrom
    {
        bool OnNavigatingFrom(NavigatingFromArgs args);
    }
}
