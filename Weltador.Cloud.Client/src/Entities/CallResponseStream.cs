using System;
using System.IO;

namespace Weltador.Cloud.Client.Entities
{
    /// <summary>
    /// The body of a binary download, read as it arrives. Disposing it closes the stream and the
    /// call.
    /// </summary>
    public class CallResponseStream : IDisposable
    {
        private readonly IDisposable _response;

        public CallResponseStream(Stream stream, IDisposable response = null)
        {
            Stream = stream;
            _response = response;
        }

        public Stream Stream { get; private set; }

        public void Dispose()
        {
            Stream?.Dispose();
            _response?.Dispose();
        }
    }
}
