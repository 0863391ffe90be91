/*
 * Declares a disposable service whose only operation is a parameterless sync request.
 */
using System;

namespace WelriVio.Services.Attachments.Documents
{
    public interface IDocumentSyncService : IDisposable
    {
        void RequestSync();
    }
}
