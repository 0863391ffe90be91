/*
 * Reason codes for a remote assistance outcome, each paired through EnumMember with the upper-case
 * string that serializers honoring it read and write.
 */
using System.Runtime.Serialization;

namespace WelriVio.Framework.RemoteAssistance
{
    public enum RemoteAssistanceReasonCode
    {
        [EnumMember(Value = "DECLINED")]
        Declined,
        [EnumMember(Value = "BUSY")]
        Busy,
        [EnumMember(Value = "NOT_ANSWERED")]
        NotAnswered,
        [EnumMember(Value = "EXPERT_NOT_AVAILABLE")]
        ExpertNotAvailable
    }
}
