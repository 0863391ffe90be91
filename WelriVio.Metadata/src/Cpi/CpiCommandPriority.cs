/*
 * Command priority whose declared default, Undefined, is the zero value and the only member
 * without EnumMember text.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiCommandPriority.Undefined)]
    public enum CpiCommandPriority
    {
        Undefined,
        [EnumMember(Value = "never")]
        Never,
        [EnumMember(Value = "ifroom")]
        IfRoom
    }
}
