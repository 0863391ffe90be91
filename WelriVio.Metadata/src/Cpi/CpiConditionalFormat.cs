/*
 * Pairs a Case expression with the names of the fields it applies to and a background format whose
 * emphasis is an array of string-keyed expression maps, the same shape commands use.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelriVio.Metadata.Cpi
{
    public class CpiConditionalFormat
    {
        [JsonProperty(PropertyName = "case")]
        public CpiExpression Case { get; set; }

        [JsonProperty(PropertyName = "fields")]
        public string[] Fields { get; set; }

        [JsonProperty(PropertyName = "backgroundFormat")]
        public CpiBackgroundFormat BackgroundFormat { get; set; }
    }

    public class CpiBackgroundFormat
    {
        [JsonProperty(PropertyName = "emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }
}
