/*
 * Retries a wrapped matcher up to a fixed number of times, setting the stream position to each
 * index from 0 before an attempt and reporting a match as soon as one attempt succeeds.
 */
#region Using directives

using System.IO;

#endregion

namespace WelriVio.Utility
{
    /// <summary>
    /// Match a file type if the matcher is matched at a location within a range.
    /// </summary>
    public class RangeFileTypeMatcher : FileTypeMatcher
    {
        private readonly FileTypeMatcher _matcher;
        private readonly int _maximumStartLocation;

        public RangeFileTypeMatcher(FileTypeMatcher matcher, int maximumStartLocation)
        {
            _matcher = matcher;
            _maximumStartLocation = maximumStartLocation;
        }

        protected override bool MatchesPrivate(Stream stream, int offset = 0)
        {
            // With a maximum of 0 or less the loop never runs and the result is false; with 128,
            // start positions 0 through 127 are set.
            for (int i = 0; i < _maximumStartLocation; ++i)
            {
                stream.Position = i;
                // Passing false keeps Matches from rewinding the position to 0 after it has been
                // set here.
                if (_matcher.Matches(stream, offset, false))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
