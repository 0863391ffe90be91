using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.UI.Fields;
using WelriVio.Utility;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// A file chosen or made by the user. Data holds its content: bytes, a stream, a local file,
    /// a file path, or a platform object the platform reads itself.
    /// </summary>
    public class PickedFile
    {
        public object Data { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Where the file came from, e.g. the camera.
        /// </summary>
        public FileSource Source { get; set; }

        /// <summary>
        /// Where a photo was taken, when known.
        /// </summary>
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public bool IsImage => FilePickerField.ImageFileExtensions.Contains(Path.GetExtension(FileName ?? string.Empty).TrimStart('.').ToLowerInvariant());

        public async Task<Stream> ReadAsync()
        {
            switch (Data)
            {
                case byte[] bytes:
                    return new MemoryStream(bytes, false);
                case Stream stream:
                    return stream;
                case ILocalFileInfo file:
                    return await file.OpenStreamAsync(LocalFileMode.Open, LocalFileAccess.Read);
                case string path:
                    return File.OpenRead(path);
                case null:
                    throw new InvalidOperationException("The picked file has no data");
                default:
                    throw new NotSupportedException("The picked file's data cannot be read here: " + Data.GetType().Name);
            }
        }
    }
}
