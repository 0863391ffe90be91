/*
 * Save timing options with a converter but no DefaultValue attribute, so an uninitialized field
 * holds OnFinish, the zero value.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    public enum CpiSaveMode
    {
        [EnumMember(Value = "onfinish")]
        OnFinish,
        [EnumMember(Value = "onlostfocus")]
        OnLostFocus
    }
}
