/*
 * Reports a match when the stream, read from the given offset, starts with exactly the stored
 * bytes.
 */
#region Using directives

using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion

namespace WelriVio.Utility
{
    /// <summary>
    /// Match only bytes that match.
    /// </summary>
    public class ExactFileTypeMatcher : FileTypeMatcher
    {
        private readonly byte[] _bytes;

        public ExactFileTypeMatcher(IEnumerable<byte> bytes)
        {
            // The bytes are copied once into an array, so each match compares against the same
            // bytes.
            _bytes = bytes.ToArray();
        }

        protected override bool MatchesPrivate(Stream stream, int offset = 0)
        {
            stream.Seek(offset, SeekOrigin.Begin);

            // ReadByte returns -1 at the end of the stream, which equals no byte, so a stream
            // shorter than the offset plus the pattern fails.
            foreach (byte b in _bytes)
                if (stream.ReadByte() != b)
                {
                    return false;
                }

            return true;
        }
    }
}
