using WelriVio.UI.Properties;

namespace WelriVio.UI
{
    /// <summary>
    /// This class exposes localised strings that are in the uma resx file so we can use a 
    /// static reference to the strings as these are not accessible from the rest of the 
    /// objects within the UMA.
    /// </summary>
    public class LocalisedUmaStrings : Resources
    {
        /// <summary>
        /// Static, so every instance created from XAML binds through Loc to this one shared
        /// Resources object.
        /// </summary>
        private static Resources _loc = new Resources();

        /// <summary>
        /// Public constructor allows us to create an instance from the XAML for data binding.
        /// </summary>
        public LocalisedUmaStrings()
        { 
        }

        /// <summary>
        /// Retrieves a static instance of the Localised resources
        /// </summary>
        public Resources Loc
        {
            get { return _loc; }
        }

    }
}
