/*
 * Join kinds with no EnumMember texts, where Inner is the zero value and declared default.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiJoinType.Inner)]
    public enum CpiJoinType
    {
        Inner,
        Left
    }
}
