/*
 * Key generation choices without EnumMember texts, where User is the zero value and declared
 * default.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiKeyGeneration.User)]
    public enum CpiKeyGeneration
    {
        User,
        Server,
        UserOrServer
    }
}
