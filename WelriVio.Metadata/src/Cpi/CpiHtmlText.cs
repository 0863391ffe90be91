/*
 * A text string with a plain bool visibility, false when the key is missing.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiHtmlText
    {

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("visible")]
        public bool Visible { get; set; }

    }
}
