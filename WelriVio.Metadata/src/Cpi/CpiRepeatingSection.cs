/*
 * Describes a named repeating section: the content elements it repeats and an optional key/value
 * ordering.
 */
using Newtonsoft.Json;
namespace WelriVio.Metadata.Cpi
{
    public class CpiRepeatingSection
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "content")]
        public CpiElementContent[] Content { get; set; }

        [JsonProperty(PropertyName = "orderby")]
        public CpiKeyValue[] OrderBy { get; set; }

    }
}
