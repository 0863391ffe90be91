/*
 * Defines a Grid subclass that adds nothing to Grid, so it lays out its children exactly as a
 * plain Grid does while having its own type.
 */
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.UI.StartScreen;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace WelriVio.UI.Controls
{
    public class AppContainer : Grid
    {
        public AppContainer()
        {
        }
    }
}
