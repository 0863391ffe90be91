/*
 * Navigation directions with EnumMember texts but, unlike its neighbours, no JsonConverter or
 * DefaultValue attribute.
 */
using System.Runtime.Serialization;

namespace WelriVio.Metadata.Cpi
{
    public enum CpiNavigationMode
    {
        [EnumMember(Value = "forward")]
        Forward,
        [EnumMember(Value = "backretainfullscreen")]
        BackRetainFullscreen,
        [EnumMember(Value = "back")]
        Back
    }
}
