/*
 * Choices for when a command applies, with Default as both zero value and declared default. The
 * EnumMember texts differ from the member names: any is Global, multi is SelectedRecords, single
 * is SingleRecord.
 */
using WelriVio.Database;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    [JsonConverter(typeof(CpiEnumConverter))]
    [DefaultValue(CpiCommandSelection.Default)]
    public enum CpiCommandSelection
    {
        Default,
        [EnumMember(Value = "any")]
        Global, // Always
        [EnumMember(Value = "multi")]
        SelectedRecords, // When records are selected
        [EnumMember(Value = "single")]
        SingleRecord // When currentrecord exists
    }
}
