using System;

namespace WelriVio.Utility
{
    public interface ITextAppender : IDisposable
    {
        /// <summary>
        /// Append a single line to the text file managed by this appender
        /// </summary>
        /// <param name="line"></param>
        /// <param name="flush">Whether to flush the stream immediately to ensure the line is written to disk. This is usually the case.</param>
        void AppendLine(string line, bool flush);
    }
}
