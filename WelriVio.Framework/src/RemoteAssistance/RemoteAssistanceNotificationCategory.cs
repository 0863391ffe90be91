/*
 * Categories of video request notifications, each mapped by EnumMember to an upper-case string
 * used by serializers that honor that attribute.
 */
using System.Runtime.Serialization;

namespace WelriVio.Framework.RemoteAssistance
{
    public enum RemoteAssistanceNotificationCategory
    {
        /// <summary>
        /// Renaming a member leaves its serialized text unchanged, but reordering shifts its
        /// numeric value.
        /// </summary>
        [EnumMember(Value = "VIDEO_REQUESTED")]
        VideoRequested,
        [EnumMember(Value = "VIDEO_REQUEST_CANCELLED")]
        VideoRequestCancelled,
        [EnumMember(Value = "VIDEO_REQUEST_DECLINED")]
        VideoRequestDeclined,
        [EnumMember(Value = "VIDEO_REQUEST_ACCEPTED")]
        VideoRequestAccepted
    }
}
