/*
 * Describes a command as stored in metadata: its label and icon, the Execute steps it runs, and
 * paired expressions that decide enablement, visibility and emphasis, each with a separate offline
 * variant. Only the public properties with JSON keys come from the metadata; the two internal
 * properties are skipped by Newtonsoft's default mapping and are left for code in this assembly to
 * fill.
 */
using System.Collections.Generic;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata.Cpi
{
    public class CpiCommand
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "entity")]
        public string Entity { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "binding")]
        public CpiLayoutBinding Binding { get; set; }

        /// <summary>
        /// Each array element is a dictionary from a string key to an expression, and the array
        /// keeps the order in which the entries are written.
        /// </summary>
        [JsonProperty(PropertyName = "emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }

        [JsonProperty(PropertyName = "offlineEmphasis")]
        public Dictionary<string, CpiExpression>[] OfflineEmphasis { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Nullable, so a missing style key gives null rather than a default value.
        /// </summary>
        [JsonProperty(PropertyName = "style")]
        public CpiFieldStyle? Style { get; set; }

        [JsonProperty(PropertyName = "selection")]
        public CpiCommandSelection Selection { get; set; }

        [JsonProperty(PropertyName = "enabled")]
        public CpiExpression Enabled { get; set; }

        [JsonProperty(PropertyName = "offlineEnabled")]
        public CpiExpression OfflineEnabled { get; set; }

        [JsonProperty(PropertyName = "visible")]
        public CpiExpression Visible { get; set; }

        [JsonProperty(PropertyName = "offlineVisible")]
        public CpiExpression OfflineVisible { get; set; }

        [JsonProperty(PropertyName = "vars")]
        public Dictionary<string, CpiTypeInfo> Vars { get; set; }

        /// <summary>
        /// Each entry is a CpiExecute step, which may nest further steps through its Result map.
        /// </summary>
        [JsonProperty(PropertyName = "execute")]
        public CpiExecute[] Execute { get; set; }

        [JsonProperty(PropertyName = "selectAttributes")]
        public string[] SelectAttributes { get; set; }

        [JsonProperty(PropertyName = "showasaction")]
        public CpiCommandPriority ShowAsAction { get; set; }

        [JsonProperty(PropertyName = "offlineName")]
        public string OfflineName { get; set; }

        [JsonProperty(PropertyName = "offlineParams")]
        public Dictionary<string, object> OfflineParams { get; set; }

        [JsonProperty(PropertyName = "ignoreOfflineCheck")]
        public bool IgnoreOfflineCheck { get; set; }

        internal bool UsesOnlineCall { get; set; }

        internal string[] DependantEntities { get; set; }
    }
}
