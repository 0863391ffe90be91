namespace WelriVio.Framework.UI.Lookups
{
    /// <summary>
    /// Settings class for creating QuickItemOptions
    /// </summary>
    public class QuickItemSettings
    {
        public QuickItemOptions Options { get; private set; }

        /// <summary>
        /// Private so instances are only made through Create, which keeps Options set once and
        /// read-only afterwards.
        /// </summary>
        private QuickItemSettings() { }

        /// <summary>
        /// Create method, returns new QuickItemSettings object
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static QuickItemSettings Create(QuickItemOptions options)
        {
            // Options is stored as given, including null.
            return new QuickItemSettings() { Options = options };
        }
    }
}
