/*
 * A named state with a numeric completion value and online and offline emphasis maps, read from
 * JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiState
    {

        [JsonProperty("name")]
        public string Name { get; set; }
        
        /// <summary>
        /// A double, zero when the completed key is absent.
        /// </summary>
        [JsonProperty("completed")]
        public double Completed { get; set; }

        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }

        [JsonProperty("offlineEmphasis")]
        public Dictionary<string, CpiExpression>[] OfflineEmphasis { get; set; }

    }
}
