/*
 * Pairs a media library with a media library item in one downloaded attachment result.
 */
using WelriVio.AppData.Model;

namespace WelriVio.AppData.Attachments.Media
{
    public class MediaInfo
    {
        public MediaLibrary Library { get; set; }
        public MediaLibraryItem MediaItem { get; set; }
    }
}
