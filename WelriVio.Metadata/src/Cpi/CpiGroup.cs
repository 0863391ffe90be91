/*
 * Models a named group of fields bound to one entity, read from JSON, with online and offline
 * visibility expressions kept under separate keys.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiGroup
    {

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        /// <summary>
        /// Each content entry wraps a single CpiField; a missing content key leaves this null, not
        /// empty.
        /// </summary>
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("selectAttributes")]
        public string[] SelectAttributes { get; set; }

        [JsonProperty("visible")]
        public CpiExpression Visible { get; set; }
        
        [JsonProperty("offlineVisible")]
        public CpiExpression OfflineVisible { get; set; }
    }
}
