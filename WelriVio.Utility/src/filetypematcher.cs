#region Using directives

using System;
using System.IO;

#endregion

namespace WelriVio.Utility
{
    /// <summary>
    /// Base class for the matchers that decide whether a stream holds a file type.
    /// Here's a simple example of checking a file type:
    ///
    /// byte[] byteArray = myClass.GetByteArray()
    /// var fileTypeChecker = new FileTypeChecker();
    /// FileType ft = fileTypeChecker.GetFileType(byteArray);
    /// Console.WriteLine(ft.Name);
    ///
    /// To create a file type, you will need to create a list of bytes.  There are helper classes 
    /// for fuzzy (accepts null or wildcard bytes), exact (no wildcard bytes allowed) and range (match
    /// one or more matchers inside a size range.
    /// 
    /// Example:
    /// 
    /// 
    ///     new FileType("Graphics Interchange Format 89a", ".gif", new ExactFileTypeMatcher(new byte[]
    ///     {
    ///         0x47, 0x49, 0x46, 0x38, 0x39, 0x61
    ///     })),
    ///     new FileType("Bitmap", ".bmp", new RangeFileTypeMatcher(new FuzzyFileTypeMatcher(new byte?[]
    ///     {
    ///         0x42, 0x4D, null, null, null, null, null, null, 
    ///         null, null, null, null, null, null, 0x40, 0x00, 0x00, 0x00
    ///     }), 128)),
    /// </summary>
    public abstract class FileTypeMatcher
    {
        /// <summary>
        /// Match the bytes against the matcher.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="offset"></param>
        protected abstract bool MatchesPrivate(Stream stream, int offset = 0);

        /// <summary>
        /// Match the bytes against the matcher
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="offset"></param>
        /// <param name="resetPosition"></param>
        public bool Matches(Stream stream, int offset, bool resetPosition = true)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            // A non-seekable stream is accepted only at position 0, though the derived matchers
            // still seek to the offset.
            if (!stream.CanRead || (stream.Position != 0 && !stream.CanSeek))
                throw new ArgumentException("File contents must be a readable stream", "stream");

            // Rewinding by default makes each check start at the stream's beginning whatever
            // earlier checks read.
            if (stream.Position != 0 && resetPosition)
                stream.Position = 0;

            return MatchesPrivate(stream, offset);
        }
    }
}
