using System.Linq;
using WelriVio.AppData.Model;

namespace WelriVio.AppData.Attachments.Media
{
    /// <summary>
    /// Creates media items and connects them to records on the device, making the record's media
    /// library when it has none; the rows are sent to the server with the next sync.
    /// </summary>
    public static class MediaHandler
    {
        public static void ConnectMedia(FwDataContext ctx, FndMediaKeys mediaKeys, string luName, string keyRef,
            out MediaLibrary mediaLibrary, out MediaLibraryItem mediaLibraryItem, out bool libraryCreated)
        {
            mediaLibrary = GetOrCreateLibrary(ctx, luName, keyRef, out libraryCreated);
            mediaLibraryItem = NewLibraryItem(ctx, mediaLibrary, mediaKeys?.ItemId);
            ctx.SubmitChanges(true);
        }

        /// <summary>
        /// The item is kept in the library entry itself, so no separate media item is made.
        /// </summary>
        public static void CreateAndConnectMedia(FwDataContext ctx, string luName, string keyRef, string title, string description, string fileName,
            double? latitude, double? longitude, out MediaLibrary mediaLibrary, out MediaLibraryItem mediaLibraryItem, out MediaItem mediaItem, out bool libraryCreated)
        {
            mediaLibrary = GetOrCreateLibrary(ctx, luName, keyRef, out libraryCreated);
            mediaLibraryItem = NewLibraryItem(ctx, mediaLibrary, ClientIds.Next(ctx, MediaLibraryItem.DbTableName, "item_id"));
            mediaLibraryItem.Name = title;
            mediaLibraryItem.Description = description;
            mediaLibraryItem.MediaFile = fileName;
            mediaLibraryItem.Latitude = latitude;
            mediaLibraryItem.Longitude = longitude;
            mediaLibraryItem.MediaItemType = MediaType.Image;
            mediaItem = null;
            ctx.SubmitChanges(true);
        }

        private static MediaLibrary GetOrCreateLibrary(FwDataContext ctx, string luName, string keyRef, out bool libraryCreated)
        {
            var library = ctx.MediaLibraries.FirstOrDefault(x => x.LuName == luName && x.KeyRef == keyRef);
            libraryCreated = library == null;
            if (libraryCreated)
            {
                library = new MediaLibrary
                {
                    LibraryId = ClientIds.Next(ctx, MediaLibrary.DbTableName, "library_id").ToString(System.Globalization.CultureInfo.InvariantCulture),
                    LuName = luName,
                    KeyRef = keyRef,
                    MainLibrary = true
                };
                ctx.MediaLibraries.InsertOnSubmit(library);
            }

            return library;
        }

        private static MediaLibraryItem NewLibraryItem(FwDataContext ctx, MediaLibrary library, long? itemId)
        {
            var libraryId = library.LibraryId;
            var last = ctx.MediaLibraryItems.Where(x => x.LibraryId == libraryId).Select(x => x.LibraryItemId).ToArray().Max();
            var item = new MediaLibraryItem
            {
                LibraryId = libraryId,
                LibraryItemId = (last ?? 0) + 1,
                ItemId = itemId
            };
            ctx.MediaLibraryItems.InsertOnSubmit(item);
            return item;
        }
    }
}
