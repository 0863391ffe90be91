/*
 * Bundles a settings store, a list name and quick item options into one object that is read-only
 * after creation and can only be made through FromSettings.
 */
using WelriVio.Utility;

namespace WelriVio.UI.Lookups
{
    public class QuickItemSettings
    {
        public ISettings Settings { get; private set; }
        public string ListName { get; private set; }
        public QuickItemOptions Options { get; private set; }

        private QuickItemSettings()
        { }

        /// <summary>
        /// Stores the three arguments as given and does not check them for null.
        /// </summary>
        public static QuickItemSettings FromSettings(ISettings settings, string listName, QuickItemOptions options)
        {
            return new QuickItemSettings() { Settings = settings, ListName = listName, Options = options };
        }
    }
}
