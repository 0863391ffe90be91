/*
 * Names an entity and lists its states, each a CpiState, all read from JSON.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiStateIndicator
    {

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("states")]
        public CpiState[] States { get; set; }

    }
}
