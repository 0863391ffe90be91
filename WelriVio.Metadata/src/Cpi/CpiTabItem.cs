/*
 * One tab read from JSON: a label, an icon, online and offline visibility expressions and nested
 * content.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiTabItem
    {

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("visible")]
        public CpiExpression Visible { get; set; }

        [JsonProperty("offlineVisible")]
        public CpiExpression OfflineVisible { get; set; }

        /// <summary>
        /// Holds layout elements of the same recursive type used in element content.
        /// </summary>
        [JsonProperty("content")]
        public CpiElementContent[] Content { get; set; }

    }
}
