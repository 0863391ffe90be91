using Android.App;
using Android.Content;
using Android.Net;
using Android.Support.V4.Content;
using Java.IO;

namespace Weltador.Mobile.MWorkOrder.Utils
{
    /// <summary>
    /// Defines a file provider that provide access to the application's camera and file share, as required by Android Nougat (7.0).
    /// </summary>
    [MetaData("android.support.FILE_PROVIDER_PATHS", Resource = "@xml/file_paths")]
    [ContentProvider(new string[] { "${applicationId}.fileProvider" }, Exported = false, GrantUriPermissions = true, Name = "weltador.mobile.mworkorder.utils.fileProvider")]
    public class FileProvider : Android.Support.V4.Content.FileProvider
    {
        /// <summary>
        /// Get a URI for a file that has been provided by the file provider.
        /// </summary>
        /// <param name="context">The context to use.</param>
        /// <param name="file">The file.</param>
        /// <returns>The URI for the file, to be sent in intents.</returns>
        public static Uri GetUriForFile(Context context, File file)
        {
            // This authority must match the "${applicationId}.fileProvider" declared in the
            // ContentProvider attribute above. PackageName stands for applicationId here, and a
            // mismatch makes GetUriForFile fail to find the provider.
            var fileProvider = context.PackageName + ".fileProvider";
            return Android.Support.V4.Content.FileProvider.GetUriForFile(context, fileProvider, file);
        }
    }
}
