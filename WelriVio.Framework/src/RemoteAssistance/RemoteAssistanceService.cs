/*
 * Implements IRemoteAssistanceService by posting JSON parameters to server actions through
 * RemoteAssistanceResource, using the current TouchApp's comms. Without a TouchApp or its comms, a
 * call yields a null reply. CreateSessionAsync turns that into an offline error result, and
 * HandleCallAcceptAsync into null. Exceptions are logged as recoverable and never rethrown:
 * CreateSessionAsync wraps them in its result, accept returns null, and decline and cancel swallow
 * them. Session, IsDialler and CurrentSessionID are plain state set by callers; in this class only
 * HandleCallCancelAsync writes Session and CurrentSessionID itself.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WelriVio.AppData.Execution;
using WelriVio.Data;
using WelriVio.Localization;
using WelriVio.Services.Comm.TouchApps;
using WelriVio.Utility;
using Unity;

namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// Remote-assistance calls through the current account's comms: CreateSession, AcceptCall,
    /// DeclineCall and CancelCall of the server's remote-assistance service. The video stream is the
    /// vendor SDK's part; this service only opens, answers and ends the call sessions.
    /// </summary>
    public class RemoteAssistanceService : IRemoteAssistanceService
    {
        private const string DeclinedReasonCode = "DECLINED";
        private const string NotAnsweredReasonCode = "NOT_ANSWERED";

        private readonly ITouchApp _app;
        private readonly ILogger _logger;

        public RemoteAssistanceService(ITouchApp app, [OptionalDependency] ILogger logger)
        {
            _app = app;
            _logger = logger;
        }

        public RemoteAssistanceSessionInfo Session { get; set; }

        public bool IsDialler { get; set; }

        public string CurrentSessionID { get; set; }

        /// <summary>
        /// Fixed at 30 seconds. This class only reports the value and does not act on it.
        /// </summary>
        public TimeSpan Timeout { get; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Waits synchronously for the comms' availability check. Having no comms counts as
        /// offline.
        /// </summary>
        public bool IsOnline => Comms?.IsAvailable().Result == true;

        private TouchAppsCommsBase Comms => (_app as TouchApp)?.Comms;

        public async Task<ExecuteResult> CreateSessionAsync(string userId, string groupId, string refUrl, string luName, string keyRef)
        {
            try
            {
                var reply = await CallAsync("CreateSession", new JObject
                {
                    ["ToUserId"] = userId,
                    ["ToGroupId"] = groupId,
                    ["RefUrl"] = refUrl,
                    ["LuName"] = luName,
                    ["KeyRef"] = keyRef,
                }) as JObject;
                // A null here covers no comms, a login that did not go through, or a reply that is
                // not a JSON object. All of these are reported as the offline error.
                if (reply == null)
                    return new ExecuteResult(new InvalidOperationException(Strings.YouMustBeOnline));
                // The eight reply fields are copied into the row as strings, and any absent field
                // becomes null.
                var row = new RemoteRow("RemoteOutboundConsultation");
                foreach (var name in new[] { "SessionId", "SessionToken", "RequestId", "UserToken", "ServerUrl", "ApiKey", "MediaAttachmentLu", "MediaAttachmentKeyRef" })
                    row[name] = (string)reply[name];
                return new ExecuteResult(row);
            }
            catch (Exception ex)
            {
                _logger?.HandleException(ExceptionType.Recoverable, ex);
                return new ExecuteResult(ex);
            }
        }

        public async Task<AcceptCallStructure> HandleCallAcceptAsync(string requestId, string sessionToken)
        {
            try
            {
                var reply = await CallAsync("AcceptCall", new JObject { ["RequestId"] = requestId, ["SessionToken"] = sessionToken }) as JObject;
                // Json.NET maps the reply properties to AcceptCallStructure by name. A null reply
                // gives null.
                return reply?.ToObject<AcceptCallStructure>();
            }
            catch (Exception ex)
            {
                _logger?.HandleException(ExceptionType.Recoverable, ex);
                return null;
            }
        }

        public Task HandleCallDeclineAsync(string requestId, string sessionToken, string message, string reasonCode)
        {
            // Failures are only logged, and the returned task completes either way. A null or
            // empty reason code is sent as DECLINED.
            return TryCallAsync("DeclineCall", new JObject
            {
                ["RequestId"] = requestId,
                ["SessionToken"] = sessionToken,
                ["Message"] = message,
                ["ReasonCode"] = string.IsNullOrEmpty(reasonCode) ? DeclinedReasonCode : reasonCode,
            });
        }

        public async Task HandleCallCancelAsync(bool notAnswered)
        {
            // Local state is cleared before the server call, so it ends even when there was no
            // session or the cancel fails. CurrentSessionID becomes empty, not null.
            var session = Session;
            Session = null;
            CurrentSessionID = string.Empty;
            if (session == null)
                return;
            // A cancel that did not ring out sends a null ReasonCode.
            await TryCallAsync("CancelCall", new JObject
            {
                ["RequestId"] = session.RequestId,
                ["SessionToken"] = session.SessionToken,
                ["ReasonCode"] = notAnswered ? NotAnsweredReasonCode : null,
            });
        }

        private Task<JToken> CallAsync(string action, JObject parameters)
        {
            var comms = Comms;
            // Without comms nothing is sent, and a completed task holding a null reply is
            // returned.
            return comms == null ? Task.FromResult<JToken>(null) : RemoteAssistanceResource.CallActionAsync(comms, action, parameters);
        }

        private async Task TryCallAsync(string action, JObject parameters)
        {
            try
            {
                await CallAsync(action, parameters);
            }
            catch (Exception ex)
            {
                _logger?.HandleException(ExceptionType.Recoverable, ex);
            }
        }
    }
}
