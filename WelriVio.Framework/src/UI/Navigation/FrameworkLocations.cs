using WelriVio.UI.Navigation;

namespace WelriVio.Framework.UI.Navigation
{
    /// <summary>
    /// The places the metadata client navigates to; each platform's navigator shows the matching screen.
    /// </summary>
    public static class FrameworkLocations
    {
        public static readonly NavigationLocation MetadataPage = PageLocation.FromName(nameof(MetadataPage));
        public static readonly NavigationLocation Attachments = PageLocation.FromName(nameof(Attachments));
        public static readonly NavigationLocation DocumentDetails = PageLocation.FromName(nameof(DocumentDetails));
        public static readonly NavigationLocation MediaDetails = PageLocation.FromName(nameof(MediaDetails));
    }
}
