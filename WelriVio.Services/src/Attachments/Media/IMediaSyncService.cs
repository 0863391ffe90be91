/*
 * Declares a disposable service whose only operation is a parameterless sync request.
 */
using System;

namespace WelriVio.Services.Attachments.Media
{
    public interface IMediaSyncService : IDisposable
    {
        void RequestSync();
    }
}
