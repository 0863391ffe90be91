/*
 * Holds length-measure settings that Newtonsoft.Json fills from JSON, where the key "unit" maps to
 * MeasureUnit and the other keys map to their same-named properties.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiLengthMeasureArgs
    {
        [JsonProperty("enabled")]
        public CpiExpression Enabled { get; set; }

        [JsonProperty("unit")]
        public string MeasureUnit { get; set; }

        [JsonProperty("mediaAttribute")]
        public string MediaAttribute { get; set; }
    }
}
