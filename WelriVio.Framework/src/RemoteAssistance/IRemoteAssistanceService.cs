using System;
using System.Threading.Tasks;
using WelriVio.AppData.Execution;

namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// The server side of remote-assistance calls: placing a call (a new session), answering or
    /// declining an incoming one, and cancelling the call this device placed. Session is the call
    /// in progress on this device, null when there is none.
    /// </summary>
    public interface IRemoteAssistanceService
    {
        RemoteAssistanceSessionInfo Session { get; set; }

        /// <summary>
        /// True on the device that placed the call in progress.
        /// </summary>
        bool IsDialler { get; set; }

        bool IsOnline { get; }

        /// <summary>
        /// The session an incoming-call screen was opened for.
        /// </summary>
        string CurrentSessionID { get; set; }

        /// <summary>
        /// How long a placed call rings before it is cancelled as not answered.
        /// </summary>
        TimeSpan Timeout { get; }

        /// <summary>
        /// Calls a user (userId) or a group (groupId) about the record (refUrl, luName, keyRef); the
        /// result's value is the new session's row.
        /// </summary>
        Task<ExecuteResult> CreateSessionAsync(string userId, string groupId, string refUrl, string luName, string keyRef);

        /// <summary>
        /// Null when the server did not accept the answer.
        /// </summary>
        Task<AcceptCallStructure> HandleCallAcceptAsync(string requestId, string sessionToken);

        Task HandleCallDeclineAsync(string requestId, string sessionToken, string message, string reasonCode);

        /// <summary>
        /// Cancels the call this device placed (notAnswered: it rang out) and drops the session.
        /// </summary>
        Task HandleCallCancelAsync(bool notAnswered);
    }
}
