using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Webkit;
using AndroidX.Core.Content;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// Opens files in the app the device has for their type.
    /// </summary>
    public class FileService : IFileService
    {
        public static string GetMimeType(string fileName)
        {
            var extension = Path.GetExtension(fileName ?? string.Empty).TrimStart('.').ToLowerInvariant();
            return MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension) ?? "application/octet-stream";
        }

        /// <summary>
        /// Writes the file to the cache folder and hands it to the app that views its type.
        /// </summary>
        public async Task LaunchFileAsync(PickedFile file)
        {
            var context = Application.Context;
            var path = Path.Combine(context.CacheDir.AbsolutePath, Path.GetFileName(file.FileName));
            using (var source = await file.ReadAsync())
            using (var target = File.Create(path))
                await source.CopyToAsync(target);
            var uri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", new Java.IO.File(path));
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, GetMimeType(file.FileName));
            intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
            context.StartActivity(intent);
        }
    }
}
