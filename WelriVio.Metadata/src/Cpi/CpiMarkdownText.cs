/*
 * Markdown text with online and offline visibility expressions and emphasis maps, each read from
 * its own JSON key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiMarkdownText
    {

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("visible")]
        public CpiExpression Visible { get; set; }

        [JsonProperty("offlineVisible")]
        public CpiExpression OfflineVisible { get; set; }

        /// <summary>
        /// Non offline enabled. 
        /// </summary>
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }

        /// <summary>
        /// Read separately from emphasis; nothing here derives one from the other.
        /// </summary>
        [JsonProperty("offlineEmphasis")]
        public Dictionary<string, CpiExpression>[] OfflineEmphasis { get; set; }

    }
}
