/*
 * Scaling choices with lowercase EnumMember texts, where Original is both the zero value and the
 * declared default.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiScaleMode.Original)]
    public enum CpiScaleMode
    {
        [EnumMember(Value = "original")]
        Original,
        [EnumMember(Value = "fill")]
        Fill
    }
}
