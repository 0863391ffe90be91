/*
 * Describes where an item picker gets its entries: a projection with an entity set or a function
 * plus named string parameters, an optional ordering and an offline filter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace WelriVio.Metadata.Cpi
{
    public class CpiItemPicker
    {
        [JsonProperty(PropertyName = "displayvalue")]
        public string DisplayValue { get; set; }

        [JsonProperty(PropertyName = "datasourceProjection")]
        public string DatasourceProjection { get; set; }

        [JsonProperty(PropertyName = "datasourceEntitySet")]
        public string DatasourceEntitySet { get; set; }

        [JsonProperty(PropertyName = "datasourceFunction")]
        public string DatasourceFunction { get; set; }

        [JsonProperty(PropertyName = "datasourceFunctionParams")]
        public Dictionary<string, string> DatasourceFunctionParams { get; set; }

        /// <summary>
        /// Nullable, so an absent key can be told apart from an explicit false.
        /// </summary>
        [JsonProperty(PropertyName = "enableOrdering")]
        public bool? EnableOrdering { get; set; }

        [JsonProperty(PropertyName = "orderby")]
        public CpiKeyValue[] OrderBy { get; set; }

        /// <summary>
        /// Kept as a raw JToken, so the filter can be any JSON shape and is not checked when the
        /// picker is read.
        /// </summary>
        [JsonProperty(PropertyName = "offlineFilter")]
        public JToken OfflineFilter { get; set; }
    }
}
