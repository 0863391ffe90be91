/*
 * Carries per-element overrides read from JSON: a label string plus collapse and visibility
 * expressions, with a separate offline visibility expression under its own key.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiElementOverride
    {
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("collapsed")]
        public CpiExpression Collapsed { get; set; }

        [JsonProperty("visible")]
        public CpiExpression Visible { get; set; }

        [JsonProperty("offlineVisible")]
        public CpiExpression OfflineVisible { get; set; }

    }
}
