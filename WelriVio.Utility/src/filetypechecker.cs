/*
 * Identifies content by trying each entry of a fixed list of known signatures against a stream and
 * taking the first match, with FileType.Unknown when none match. The list order decides the result
 * where signatures overlap. Entries with an offset compare their bytes that many positions into
 * the content rather than at its start. Every test goes through FileTypeMatcher.Matches, which
 * rewinds a moved stream to 0, so each entry in turn can check the same stream; the stream must be
 * readable and, once moved, seekable.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion

namespace WelriVio.Utility
{
    /// <summary>
    /// FileTypeChecker for unknown file format contents.
    /// </summary>
    public class FileTypeChecker
    {
        /// <summary>
        /// Get the file type.
        /// </summary>
        /// <param name="fileContent"></param>
        public FileType GetFileType(Stream fileContent)
        {
            // FirstOrDefault stops at the first matching entry, so later entries are not tried,
            // and the null from an empty sequence becomes FileType.Unknown.
            return GetFileTypes(fileContent).FirstOrDefault() ?? FileType.Unknown;
        }

        /// <summary>
        /// Get known file types.
        /// </summary>
        /// <param name="stream"></param>
        public IEnumerable<FileType> GetFileTypes(Stream stream)
        {
            // The result is lazy: each enumeration reads the stream again, so the stream must stay
            // open until the sequence has been consumed, and several entries can match the same
            // content.
            return _knownFileTypes.Where(fileType => fileType.Matches(stream));
        }

        /// <summary>
        /// Get file type from a byte array of data.
        /// </summary>
        public FileType GetFileType(Byte[] data)
        {
            FileType fileType = null;
            // The stream is disposed when the block ends, and by then GetFileType has finished
            // reading because FirstOrDefault consumed the sequence. A null array makes the
            // MemoryStream constructor throw ArgumentNullException.
            using (Stream stream = new MemoryStream(data))
            {
                fileType = GetFileType(stream);
            }
            return fileType;
        }

        /// <summary>
        /// Order matters: WMV comes before WMA with an identical signature, so WMA is never
        /// returned by GetFileType. The short two-byte BMP and JPEG checks can
        /// also claim unrelated data.
        /// </summary>
        private static IList<FileType> _knownFileTypes = new List<FileType>
        {
            new FileType("Bitmap", ".bmp", new ExactFileTypeMatcher(new byte[] { 0x42, 0x4D })),
            new FileType("Portable Network Graphic", ".png", new ExactFileTypeMatcher(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A })),
            new FileType("JPEG", ".jpg", new ExactFileTypeMatcher(new byte[] { 0xFF, 0xD8 })),
            new FileType("Graphics Interchange Format 87a", ".gif", new ExactFileTypeMatcher(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x37, 0x61 })),
            new FileType("Graphics Interchange Format 89a", ".gif", new ExactFileTypeMatcher(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 })),
            new FileType("Tagged Image File Format", ".tif", new ExactFileTypeMatcher(new byte[] { 0x49, 0x20, 0x49 })),
            new FileType("Tagged Image File Format", ".tif", new ExactFileTypeMatcher(new byte[] { 0x49, 0x49, 0x2A, 0x00 })),
            new FileType("wmv", ".wmv", new ExactFileTypeMatcher(new byte[] { 0x30, 0x26, 0xB2, 0x75, 0x8E, 0x66, 0xCF, 0x11 })),
            new FileType("Mov", ".mov", new ExactFileTypeMatcher(new byte[] { 0x66, 0x74, 0x79, 0x70, 0x71, 0x74, 0x20, 0x20 }), 4),
            new FileType("MP4", ".mp4", new ExactFileTypeMatcher(new byte[] { 0x66, 0x74, 0x79, 0x70, 0x6D, 0x70, 0x34, 0x32 }), 4),
            new FileType("MP4", ".mp4", new ExactFileTypeMatcher(new byte[] { 0x66, 0x74, 0x79, 0x70, 0x4D, 0x53, 0x4E, 0x56 }), 4),
            new FileType("MP4", ".mp4", new ExactFileTypeMatcher(new byte[] { 0x66, 0x74, 0x79, 0x70, 0x69, 0x73, 0x6F, 0x6D }), 4),
            new FileType("flv", ".flv", new ExactFileTypeMatcher(new byte[] { 0x46, 0x4C, 0x56, 0x01 })),
            new FileType("avi", ".avi", new ExactFileTypeMatcher(new byte[] { 0x41, 0x56, 0x49, 0x20 }), 8),
            new FileType("mkv", ".mkv", new ExactFileTypeMatcher(new byte[] { 0x1A, 0x45, 0xDF, 0xA3 })),
            new FileType("mpeg", ".mpeg", new ExactFileTypeMatcher(new byte[] { 0x00, 0x00, 0x01, 0xB3 })),
            new FileType("vob", ".vob", new ExactFileTypeMatcher(new byte[] { 0x00, 0x00, 0x01, 0xBA })),
            new FileType("m4v", ".m4v", new ExactFileTypeMatcher(new byte[] { 0x66, 0x74, 0x79, 0x70, 0x4D, 0x34, 0x56, 0x20 }), 4),
            new FileType("3gp", ".3gp", new ExactFileTypeMatcher(new byte[] { 0x66, 0x74, 0x79, 0x70, 0x33, 0x67, 0x70 }), 4),
            new FileType("mxf", ".mxf", new ExactFileTypeMatcher(new byte[] { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01 })),
            new FileType("MP3", ".mp3", new ExactFileTypeMatcher(new byte[] { 0x49, 0x44, 0x33 })),
            new FileType("WMA", ".wma", new ExactFileTypeMatcher(new byte[] { 0x30, 0x26, 0xB2, 0x75, 0x8E, 0x66, 0xCF, 0x11 })),
            new FileType("ogg", ".ogg", new ExactFileTypeMatcher(new byte[] { 0x4F, 0x67, 0x67, 0x53, 0x00, 0x02, 0x00, 0x00 })),
            new FileType("mid", ".mid", new ExactFileTypeMatcher(new byte[] { 0x4D, 0x54, 0x68, 0x64 })),
            new FileType("wav", ".wav", new ExactFileTypeMatcher(new byte[] { 0x57, 0x41, 0x56, 0x45 }), 8),
        };
    }
}
