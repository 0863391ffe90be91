/*
 * Invalidation schedule choices whose EnumMember texts are all uppercase. Never is the zero value
 * and the declared default, so an uninitialized period holds Never.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(InvalidationPeriod.Never)]
    public enum InvalidationPeriod
    {
        [EnumMember(Value = "NEVER")]
        Never,
        [EnumMember(Value = "DAILY")]
        Daily,
        [EnumMember(Value = "WEEKLY")]
        Weekly,
        [EnumMember(Value = "AFTER")]
        After
    }
}
