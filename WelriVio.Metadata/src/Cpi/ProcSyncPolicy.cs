/*
 * Sync policy for procedures. The declared default is Offline, but the zero value is Online, so an
 * uninitialized field holds Online.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(ProcSyncPolicy.Offline)]
    public enum ProcSyncPolicy
    {
        [EnumMember(Value = "Online")]
        Online,
        [EnumMember(Value = "Offline")]
        Offline
    }
}
