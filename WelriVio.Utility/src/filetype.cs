#region Using directives

using System.IO;

#endregion

namespace WelriVio.Utility
{
    /// <summary>
    /// Defines a file type in the file type checker library.
    /// </summary>
    public class FileType
    {
        private readonly FileTypeMatcher _fileTypeMatcher;

        /// <summary>
        /// The public name for the file type.
        /// </summary>
        /// <example>"GIF Image file"</example>
        public string Name { get; }

        /// <summary>
        /// The public extension for the file type.
        /// </summary>
        /// <example>".GIF"</example>
        public string Extension { get; }

        /// <summary>
        /// How far into the file signature this file type starts.
        /// </summary>
        /// <example>non-zero values are used for file types like quicktime movies.</example>
        public int Offset { get; }

        /// <summary>
        /// With a null matcher the type matches every stream.
        /// </summary>
        public FileType(string name, string extension, FileTypeMatcher matcher, int offset = 0)
        {
            Name = name;
            Extension = extension;
            _fileTypeMatcher = matcher;
            Offset = offset;
        }

        /// <summary>
        /// Leaves the matcher null and Offset 0, so this type matches any stream.
        /// </summary>
        public FileType(string name, string extension)
        {
            Name = name;
            Extension = extension;
        }

        /// <summary>
        /// Determine if a file of unknown type is likely of this file type.
        /// </summary>
        /// <param name="stream"></param>
        public bool Matches(Stream stream)
        {
            // Unknown has no matcher, so it would match anything if it were put in the known list.
            return _fileTypeMatcher == null || _fileTypeMatcher.Matches(stream, Offset);
        }

        /// <summary>
        /// A categorically unknown file.
        /// </summary>
        public static FileType Unknown { get; } = new FileType("unknown", string.Empty, null);
    }
}
