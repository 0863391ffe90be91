/*
 * Adapts a .NET Stream to Android's MediaDataSource so MediaPlayer can read it by position. ReadAt
 * seeks the stream to the requested offset before each read, so the stream must support seeking
 * and report its Length. Close and Dispose both dispose the stream and null the field, so
 * whichever runs first releases it.
 */
using System.IO;
using Android.Media;
using WelriVio.Utility;

namespace WelriVio.UI.Helpers
{
    /// <summary>
    /// Class for streaming video.
    /// </summary>
    public class StreamMediaDataSource : MediaDataSource
    {
        // Class to pipe a C# stream into a format that Android's MediaPlayer can use. 
        Stream _data;

        public StreamMediaDataSource(Stream data)
        {
            _data = data;
        }

        public override long Size
        {
            get { return _data.Length; }
        }

        public override int ReadAt(long position, byte[] buffer, int offset, int size)
        {
            // A position at or past the end returns -1, which tells MediaPlayer the end has been
            // reached.
            if (position >= _data.Length)
                return -1;
            _data.Seek(position, System.IO.SeekOrigin.Begin);
            // Returns the number of bytes Read actually copied, which may be fewer than size.
            return _data.Read(buffer, offset, size);
        }

        public override void Close()
        {
            if (_data != null)
            {
                _data.Dispose();
                _data = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (_data != null)
            {
                _data.Dispose();
                _data = null;
            }
        }
    }
}
