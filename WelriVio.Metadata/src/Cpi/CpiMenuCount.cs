/*
 * Names the projection, function entity set and function a menu entry uses as the source of its
 * count; all three are plain strings.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiMenuCount
    {
        [JsonProperty(PropertyName = "datasourceProjection")]
        public string DatasourceProjection { get; set; }

        [JsonProperty(PropertyName = "datasourceFunctionEntitySet")]
        public string DatasourceFunctionEntitySet { get; set; }

        [JsonProperty(PropertyName = "datasourceFunction")]
        public string DatasourceFunction { get; set; }
    }
}
