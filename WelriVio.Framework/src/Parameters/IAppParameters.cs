using System;

using WelriVio.Utility;

namespace WelriVio.Framework.Parameters
{
    /// <summary>
    /// Parameter-backed settings. Each property falls back to a default when no value is stored.
    /// The fullest of the two app parameter interfaces: callers of WelriVio.Services' resolve this one.
    /// </summary>
    public interface IAppParameters : WelriVio.Services.Parameters.IAppParameters
    {
        IParameters Parameters { get; }
        void ReloadParameters();
        TimeSpan SyncInterval { get; } 
        MessageType ClientLoggingLevel { get; }
        bool IsBugReporterAllowed { get; }
        bool IsBugReporterAllowedToSendData { get; }
        bool IsDatabaseViewerAllowed { get; }
    }
}
