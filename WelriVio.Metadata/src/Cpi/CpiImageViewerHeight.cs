/*
 * Image viewer heights. The declared default is Large, but the zero value is Small, so an
 * uninitialized field holds Small rather than the declared default.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiImageViewerHeight.Large)]
    public enum CpiImageViewerHeight
    {
        [EnumMember(Value = "small")]
        Small,
        [EnumMember(Value = "medium")]
        Medium,
        [EnumMember(Value = "large")]
        Large,
        [EnumMember(Value = "auto")]
        Auto
    }
}
