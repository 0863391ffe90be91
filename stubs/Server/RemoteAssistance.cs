// Stand-in for the backend's remote-assistance service (RemoteAssistance.svc): call requests between the data file's users, answered, declined or cancelled, and their call log; no video server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace WeltadorServerStub
{
    public sealed class RemoteAssistance
    {
        private readonly object _lock = new object();
        private readonly DataStore _store;
        private readonly Dictionary<string, Call> _calls = new Dictionary<string, Call>();
        private readonly List<JsonObject> _log = new List<JsonObject>();
        private int _lastRequestId;

        public RemoteAssistance(DataStore store)
        {
            _store = store;
        }

        /// <summary>
        /// One call of the service by the user: the actions CreateSession, AcceptCall, DeclineCall and CancelCall
        /// (POST, parameters in the body), the entity sets Contacts and RecentCallLogs (newest first, a page at a time
        /// with $skip and $top).
        /// </summary>
        public JsonNode Handle(string user, string name, JsonObject body, int skip, int top)
        {
            lock (_lock)
            {
                switch (name)
                {
                    case "Contacts":
                        return Values(_store.Users.Where(x => !string.Equals(x, user, StringComparison.OrdinalIgnoreCase)).Select((x, i) => new JsonObject
                        {
                            ["Id"] = x,
                            ["FullName"] = x,
                            ["Availability"] = _calls.Values.Any(c => c.State == "Accepted" && (c.From == x || c.To == x)) ? "DoNotDisturb" : "Available",
                            ["Ordinal"] = i,
                            ["ContactType"] = "User",
                        }));
                    case "RecentCallLogs":
                        // A $top of 0 and a missing $top both reach this point as 0, and both give
                        // every remaining row. In OData, $top=0 asks for no rows.
                        return Values(_log.Where(x => (string)x["FromFndUserId"] == user || (string)x["ReceiverUserId"] == user).Reverse().Skip(skip).Take(top > 0 ? top : int.MaxValue).Select(x => x.DeepClone()));
                    case "CreateSession":
                        return CreateSession(user, body);
                    case "AcceptCall":
                        var call = Open(user, body, toUser: true);
                        call.State = "Accepted";
                        Log(call, "Accepted", null);
                        return new JsonObject
                        {
                            ["SessionToken"] = call.SessionToken,
                            ["UserToken"] = Guid.NewGuid().ToString("N"),
                            ["ServerUrl"] = string.Empty,
                            ["ApiKey"] = string.Empty,
                            ["MediaAttachmentLu"] = call.LuName,
                            ["MediaAttachmentKeyRef"] = call.KeyRef,
                        };
                    case "DeclineCall":
                        call = Open(user, body, toUser: true);
                        call.State = "Declined";
                        Log(call, "Declined", (string)body?["ReasonCode"]);
                        return new JsonObject { ["value"] = true };
                    case "CancelCall":
                        call = Open(user, body, toUser: false);
                        call.State = "Cancelled";
                        Log(call, "Cancelled", (string)body?["ReasonCode"]);
                        return new JsonObject { ["value"] = true };
                }
                throw new StubError(404, "X-WELTADORCloud-ResourceError", "RESOURCE_NOT_FOUND", "RESOURCE_NOT_FOUND: RemoteAssistance.svc/" + name);
            }
        }

        private JsonObject CreateSession(string user, JsonObject body)
        {
            var to = (string)body?["ToUserId"];
            if (string.IsNullOrEmpty(to) || !_store.Users.Contains(to, StringComparer.OrdinalIgnoreCase) || string.Equals(to, user, StringComparison.OrdinalIgnoreCase))
                throw StubError.App("REMOTE_ASSISTANCE_USER_NOT_FOUND", "No user " + (to ?? (string)body?["ToGroupId"]) + " to call");
            var call = new Call
            {
                RequestId = (++_lastRequestId).ToString(),
                SessionId = Guid.NewGuid().ToString("N"),
                SessionToken = Guid.NewGuid().ToString("N"),
                From = user,
                To = _store.Users.First(x => string.Equals(x, to, StringComparison.OrdinalIgnoreCase)),
                LuName = (string)body["LuName"],
                KeyRef = (string)body["KeyRef"],
                State = "Requested",
            };
            _calls[call.RequestId] = call;
            Log(call, "Requested", null);
            return new JsonObject
            {
                ["SessionId"] = call.SessionId,
                ["SessionToken"] = call.SessionToken,
                ["RequestId"] = call.RequestId,
                ["UserToken"] = Guid.NewGuid().ToString("N"),
                ["ServerUrl"] = string.Empty,
                ["ApiKey"] = string.Empty,
                ["MediaAttachmentLu"] = call.LuName,
                ["MediaAttachmentKeyRef"] = call.KeyRef,
            };
        }

        /// <summary>
        /// The ringing call the body names by request id and session token: the callee answers or declines it, the
        /// caller cancels it.
        /// </summary>
        private Call Open(string user, JsonObject body, bool toUser)
        {
            var requestId = (string)body?["RequestId"] ?? string.Empty;
            if (!_calls.TryGetValue(requestId, out var call) || call.SessionToken != (string)body["SessionToken"]
                || !string.Equals(toUser ? call.To : call.From, user, StringComparison.OrdinalIgnoreCase))
                throw StubError.App("REMOTE_ASSISTANCE_REQUEST_NOT_FOUND", "No call request " + requestId + " for " + user);
            if (call.State != "Requested")
                throw StubError.App("REMOTE_ASSISTANCE_REQUEST_CLOSED", "The call request " + requestId + " is " + call.State.ToLowerInvariant());
            return call;
        }

        private void Log(Call call, string eventType, string reasonCode)
        {
            _log.Add(new JsonObject
            {
                ["LogId"] = _log.Count + 1,
                ["EventId"] = int.Parse(call.RequestId),
                ["FromFndUserId"] = call.From,
                ["FromFndUserName"] = call.From,
                ["ReceiverUserId"] = call.To,
                ["ReceiverName"] = call.To,
                ["ToFndUserName"] = call.To,
                ["EventTypeDb"] = eventType,
                ["DeclinedReasonCodeDb"] = reasonCode,
                ["CallStatus"] = call.State,
                ["Timestamp"] = DateTime.Now.ToString("s"),
            });
        }

        private static JsonObject Values(IEnumerable<JsonNode> rows)
        {
            return new JsonObject { ["value"] = new JsonArray(rows.ToArray()) };
        }

        private sealed class Call
        {
            public string RequestId { get; set; }
            public string SessionId { get; set; }
            public string SessionToken { get; set; }
            public string From { get; set; }
            public string To { get; set; }
            public string LuName { get; set; }
            public string KeyRef { get; set; }
            public string State { get; set; }
        }
    }
}
