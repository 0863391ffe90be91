/*
 * Holds one entry of a remote-assistance call log as read-only typed values, all set once in the
 * constructor from the string form of each column. Every number, enum and date is parsed
 * leniently, so a missing or malformed value leaves a default instead of throwing.
 */
using System;

namespace WelriVio.Framework.RemoteAssistance
{
    public class CallHistoryItem
    {
        public int LogId { get; }
        public int EventId { get; }
        public int ActiveGroupUserCount { get; }
        public string FromFndUserId { get; }
        public string FromFndUserName { get; }
        public string ToFndUserName { get; }
        public string ReceiverUserId { get; }
        public string ReceiverName { get; }
        public string ToGroupName { get; }
        public RemoteLogEventType? EventTypeDb { get; }
        public RemoteAssistDeclineType? DeclinedReasonCodeDb { get; }
        public string CallStatus { get; }
        public RemoteAssistCallType? CallTypeDb { get; }
        public DateTime Timestamp { get; }


        /// <summary>
        /// Every argument is a string and may be null. A failed int parse leaves the property at 0,
        /// so a null or malformed LogId, EventId or ActiveGroupUserCount reads as 0.
        /// </summary>
        public CallHistoryItem(string logId,
            string eventId,
            string activeGroupUserCount,
            string fromFndUserId,
            string fromFndUserName,
            string receiverUserId,
            string receiverName,
            string toGroupName,
            string toFndUserName,
            string eventType,
            string declinedReasonCode,
            string callType,
            string callStatus,
            string timestamp)
        {
            if (int.TryParse(logId, out var newLogId))
            {
                LogId = newLogId;
            }
            if (int.TryParse(eventId, out var newEventId))
            {
                EventId = newEventId;
            }
            if (int.TryParse(activeGroupUserCount, out var newActiveUserCount))
            {
                ActiveGroupUserCount=newActiveUserCount;
            }

            FromFndUserId = fromFndUserId;
            FromFndUserName = fromFndUserName;
            ReceiverUserId = receiverUserId;
            ReceiverName = receiverName;
            ToGroupName = toGroupName;
            ToFndUserName = toFndUserName;
            CallStatus = callStatus;

            // Enum.TryParse accepts a member name such as "Accepted" or a numeric string such as
            // "3", and matches case-sensitively. When parsing fails, the nullable property stays
            // null rather than taking the enum's 0 member, so a missing event type is not confused
            // with Dialed.
            if (Enum.TryParse<RemoteLogEventType>(eventType, out var newEventType))
            {
                EventTypeDb = newEventType;
            }

            if (Enum.TryParse<RemoteAssistDeclineType>(declinedReasonCode, out var newDeclinedReasonCode))
            {
                DeclinedReasonCodeDb = newDeclinedReasonCode;
            }

            if (Enum.TryParse<RemoteAssistCallType>(callType, out var newCallType))
            {
                CallTypeDb = newCallType;
            }

            // DateTime.TryParse reads the string using the current culture. If parsing fails,
            // Timestamp keeps its default of DateTime.MinValue.
            if (DateTime.TryParse(timestamp, out var newTimestamp))
            {
                Timestamp =newTimestamp;
            }
        }


        /// <summary>
        /// The explicit numbers let numeric column values parse as well as names: both "1" and
        /// "Incoming" give Incoming.
        /// </summary>
        public enum RemoteAssistCallType
        {
            Outgoing = 0, Incoming = 1
        }

        public enum RemoteAssistDeclineType
        {
            Declined = 0, Busy = 1, NotAnswered = 2, ExpertNotAvailable = 3
        }

        public enum RemoteLogEventType
        {
            Dialed = 0, Requested = 1, NotAvailable = 2, Accepted = 3, Declined = 4, Cancelled = 5, Joined = 6, Left = 7
        }
    }
}
