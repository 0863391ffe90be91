/*
 * Holds one fixed menu tile: the constructor sets the label, sub text, image, color, target
 * location and optional parameter, and NavigateToAsync hands the location and parameter to a
 * navigator.
 */
using System.Threading.Tasks;
using WelriVio.UI.Images;
using WelriVio.Utility;

namespace WelriVio.UI.Navigation.Rules
{
    /// <summary>
    /// A tile of the home screen's menu: what it shows and where it leads.
    /// </summary>
    public class AppMenuItem
    {
        public AppMenuItem(string label, string subText, UmaImage image, UmaColor color, NavigationLocation location, string parameter = null)
        {
            Label = label;
            SubText = subText;
            Image = image;
            Color = color;
            Location = location;
            Parameter = parameter;
        }

        public string Label { get; }

        public string SubText { get; }

        public UmaImage Image { get; }

        public UmaColor Color { get; }

        public NavigationLocation Location { get; }

        public string Parameter { get; }

        public Task<bool> NavigateToAsync(INavigator navigator)
        {
            // The result is the navigator's own answer; the parameter passes through as given, and
            // it is null when the constructor got none.
            return navigator.NavigateToAsync(Location, Parameter);
        }
    }
}
