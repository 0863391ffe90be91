/*
 * JSON-mapped CpiPage that adds one raw string read from the structure key.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiDialog : CpiPage
    {

        [JsonProperty("structure")]
        public string Structure { get; set; }

    }
}
