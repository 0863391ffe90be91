/*
 * Control sizes. The declared default is Medium, with text normal, yet the zero value is Small, so
 * an uninitialized field holds Small; Large carries the text double.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiControlSize.Medium)]
    public enum CpiControlSize
    {
        [EnumMember(Value = "small")]
        Small,
        [EnumMember(Value = "normal")]
        Medium,
        [EnumMember(Value = "double")]
        Large,
        [EnumMember(Value = "full-width")]
        FullWidth
    }
}
