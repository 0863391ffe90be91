/*
 * Declares OnNavigatedTo, which receives NavigatedToArgs and returns nothing.
 */
namespace WelriVio.UI.Navigation
{
    public interface INavigatedTo
    {
        void OnNavigatedTo(NavigatedToArgs args);
    }
}
