/*
 * Reads run in their own data context through WithDataContextAsync, while the creating methods are
 * static and work inside the caller's context. Rows and files are tied only by LocalFileName,
 * which both the file lookup and the cleanup use, so a file is found or kept only while its name
 * matches a current row. Creation goes through GetOrCreateLibrary and NewLibraryItem, where new
 * library ids and client-made item ids come from ClientIds as negative numbers. AddBinaryMedia
 * builds on CreateAndConnectMedia, queues the item for upload and writes the bytes after the row
 * is saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData.Model;
using WelriVio.Data.Sync;
using WelriVio.Utility;

namespace WelriVio.AppData.Attachments.Media
{
    /// <summary>
    /// The media connected to records, read from the device's database (the media libraries and
    /// their items the sync brings), and their files in the account's media folder. Creates media
    /// items and connects them to records on the device, making the record's media library when it
    /// has none; the rows are sent to the server with the next sync.
    /// </summary>
    public class MediaHandler : DataAccessor<FwDataContext>, IMediaHandler
    {
        /// <summary>
        /// Provider name that marks an entity's object connection config as having media.
        /// </summary>
        private const string ProviderName = "MediaLibrary";

        private readonly ILocalStorage _localStorage;
        private readonly string _folderPath;

        public MediaHandler(IDataContextProvider db, ILogger logger, IPerfLogger perfLogger, ILocalStorage localStorage, int databaseId)
            : base(db, logger, perfLogger)
        {
            _localStorage = localStorage;
            // Folder path for the given database id; the folder itself is opened again on every
            // file access.
            _folderPath = AttachmentFolders.GetMediaFolderPath(databaseId);
        }

        /// <summary>
        /// True as soon as any object connection config of the entity names this provider.
        /// </summary>
        public Task<bool> IsEnabledFor(string entityName) =>
            WithDataContextAsync(ctx => ctx.ObjectConnectionConfigs.Any(x => x.Entity == entityName && x.ProviderName == ProviderName));

        /// <summary>
        /// Counts by loading the full media list, so it costs as much as GetMediaAsync.
        /// </summary>
        public async Task<int> GetMediaCountAsync(string entityName, string keyRef) => (await GetMediaAsync(entityName, keyRef)).Count;

        public Task<IReadOnlyList<MediaInfo>> GetMediaAsync(string entityName, string keyRef)
        {
            return WithDataContextAsync<IReadOnlyList<MediaInfo>>(ctx =>
            {
                var libraries = ctx.MediaLibraries.Where(x => x.LuName == entityName && x.KeyRef == keyRef).ToArray();
                // Every library item is loaded once and matched to the libraries in memory by
                // LibraryId.
                var items = ctx.MediaLibraryItems.ToArray();
                // Items stay grouped by library, in the order the libraries were read, and within
                // a library are ordered by LibraryItemId.
                return libraries.SelectMany(library => items.Where(x => x.LibraryId == library.LibraryId).OrderBy(x => x.LibraryItemId)
                    .Select(x => new MediaInfo { Library = library, MediaItem = x })).ToArray();
            });
        }

        public async Task<ILocalFileInfo> GetLocalFileForMediaAsync(MediaLibraryItem mediaItem)
        {
            var folder = await _localStorage.PrivateStorage.GetFolderInfoAsync(_folderPath);
            return await folder.GetFileInfoAsync(LocalFileName(mediaItem));
        }

        /// <summary>
        /// Deletes the files whose media item row is gone from the database.
        /// </summary>
        public async Task CleanupOldMedia()
        {
            // Names are built with the same LocalFileName as the lookups, so only files matching a
            // current row stay; any other file in the folder is deleted, whatever put it there.
            var names = await WithDataContextAsync(ctx => ctx.MediaLibraryItems.ToArray().Select(LocalFileName).ToArray());
            var folder = await _localStorage.PrivateStorage.GetFolderInfoAsync(_folderPath);
            foreach (var file in await folder.GetFilesAsync())
            {
                if (!names.Contains(Path.GetFileName(file.FilePath)))
                    await file.DeleteAsync();
            }
        }

        /// <summary>
        /// A new picture of the record from the given bytes, waiting to be uploaded.
        /// </summary>
        public MediaInfo AddBinaryMedia(FwDataContext ctx, string luName, string keyRef, string title, string description, string fileName, Stream data)
        {
            // Title, description and file name go into a new library item with no coordinates; the
            // library is created when the record has none.
            CreateAndConnectMedia(ctx, luName, keyRef, title, description, fileName, null, null, out var library, out var item, out _, out _);
            item.AttachmentStatus = AttachmentStatus.UploadQueued;
            // The row is saved first; the file is then named from the item's library and item ids.
            ctx.SubmitChanges(true);
            var file = GetLocalFileForMediaAsync(item).GetAwaiter().GetResult();
            using (var target = file.OpenStreamAsync(LocalFileMode.Create, LocalFileAccess.ReadWrite).GetAwaiter().GetResult())
                data.CopyTo(target);
            return new MediaInfo { Library = library, MediaItem = item };
        }

        /// <summary>
        /// One file a media item, named by its library and item, e.g. "12_1_pump.jpg".
        /// </summary>
        private static string LocalFileName(MediaLibraryItem item)
        {
            // Library and item ids come first, so two items with the same MediaFile name get
            // different files.
            var name = string.Join("_", item.LibraryId, item.LibraryItemId, item.MediaFile);
            // Characters the platform forbids in file names become underscores, e.g. library -1,
            // item 2 and file a/b.jpg give -1_2_a_b.jpg.
            return string.Concat(name.Select(x => Path.GetInvalidFileNameChars().Contains(x) ? '_' : x));
        }

        public static void ConnectMedia(FwDataContext ctx, FndMediaKeys mediaKeys, string luName, string keyRef,
            out MediaLibrary mediaLibrary, out MediaLibraryItem mediaLibraryItem, out bool libraryCreated)
        {
            mediaLibrary = GetOrCreateLibrary(ctx, luName, keyRef, out libraryCreated);
            // The item id comes from the given media keys, or stays null when they are null; no
            // client key is drawn here.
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
            // The item id is a client key from the falling counter for item_id, so -1, then -2,
            // and so on.
            mediaLibraryItem = NewLibraryItem(ctx, mediaLibrary, ClientIds.Next(ctx, MediaLibraryItem.DbTableName, "item_id"));
            mediaLibraryItem.Name = title;
            mediaLibraryItem.Description = description;
            mediaLibraryItem.MediaFile = fileName;
            mediaLibraryItem.Latitude = latitude;
            mediaLibraryItem.Longitude = longitude;
            // Media made here is always typed as an image.
            mediaLibraryItem.MediaItemType = MediaType.Image;
            mediaItem = null;
            ctx.SubmitChanges(true);
        }

        private static MediaLibrary GetOrCreateLibrary(FwDataContext ctx, string luName, string keyRef, out bool libraryCreated)
        {
            var library = ctx.MediaLibraries.FirstOrDefault(x => x.LuName == luName && x.KeyRef == keyRef);
            // Only the first library found for the record is used; a new one is marked as main
            // library and gets a negative client key as text, e.g. "-1".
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
            // Max over nullable ids gives null for a library with no items, so numbering starts at
            // 1; with items 1 and 2 the new one gets 3.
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
