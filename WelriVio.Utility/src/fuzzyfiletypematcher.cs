/*
 * Matches a pattern in which null positions accept any byte, while every other position must equal
 * the stream's byte at the same place from the offset on.
 */
#region Using directives

using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion

namespace WelriVio.Utility
{
    /// <summary>
    /// Match bytes that are expected, ignore bytes that are null.
    /// </summary>
    public class FuzzyFileTypeMatcher : FileTypeMatcher
    {
        private readonly byte?[] _bytes;

        public FuzzyFileTypeMatcher(IEnumerable<byte?> bytes)
        {
            _bytes = bytes.ToArray();
        }

        protected override bool MatchesPrivate(Stream stream, int offset = 0)
        {
            stream.Seek(offset, SeekOrigin.Begin);

            foreach (byte? b in _bytes)
            {
                int readByte = stream.ReadByte();
            
                // -1 marks the end of the stream and fails even at a null position, so the stream
                // must cover the whole pattern; for example, the pattern {1, null} fails against a
                // one-byte stream.
                if (readByte == -1 || (b != null && readByte != b))
                    return false;
            }
            return true;
        }
    }
}
