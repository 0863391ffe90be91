using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// An entity of a projection, or an app-level sync entry for one: its keys, members, bound
    /// calls, sync policy and the logical units it depends on.
    /// </summary>
    public class CpiEntity : ICpiTable
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("luname")]
        public string LuName { get; set; }

        [JsonProperty("view")]
        public bool View { get; set; }

        [JsonProperty("keys")]
        public string[] Keys { get; set; }

        [JsonProperty("attributes")]
        public Dictionary<string, CpiAttribute> Attributes { get; set; }

        [JsonProperty("references")]
        public Dictionary<string, CpiReference> References { get; set; }

        [JsonProperty("arrays")]
        public Dictionary<string, CpiArray> Arrays { get; set; }

        [JsonProperty("actions")]
        public Dictionary<string, CpiAction> Actions { get; set; }

        [JsonProperty("functions")]
        public Dictionary<string, CpiFunction> Functions { get; set; }

        [JsonProperty("syncpolicy")]
        public CpiEntitySyncPolicy SyncPolicy { get; set; }

        [JsonProperty("ludependencies")]
        public string[] LuDependencies { get; set; }

        public bool IsView() => View;
    }
}
