/*
 * Pairs a property name with a bind name, both plain JSON strings.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiLayoutBinding
    {

        [JsonProperty("property")]
        public string Property { get; set; }

        [JsonProperty("bindname")]
        public string BindName { get; set; }

    }
}
