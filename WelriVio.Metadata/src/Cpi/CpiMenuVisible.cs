/*
 * Names the projection and function a menu entry uses as the source of its visibility.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiMenuVisible
    {
        [JsonProperty(PropertyName = "datasourceProjection")]
        public string DatasourceProjection { get; set; }

        [JsonProperty(PropertyName = "datasourceFunction")]
        public string DatasourceFunction { get; set; }
    }
}
