/*
 * Describes an image viewer: its label, visibility and collapse expressions, scaling mode, height,
 * image maps and default image, plus optional document and media settings. CpiDocuments and
 * CpiMedia share the same shape, an online and an offline enabled expression, but are separate
 * types.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelriVio.Metadata.Cpi
{
    public class CpiImageViewer
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "visible")]
        public CpiExpression Visible { get; set; }

        [JsonProperty(PropertyName = "collapsed")]
        public CpiExpression Collapsed { get; set; }

        [JsonProperty(PropertyName = "scalingMode")]
        public CpiScaleMode ScalingMode { get; set; }

        /// <summary>
        /// Each image is a map of string keys to string values, and the array keeps the order the
        /// images are written in.
        /// </summary>
        [JsonProperty(PropertyName = "images")]
        public Dictionary<string, string>[] Images { get; set; }

        [JsonProperty(PropertyName = "height")]
        public CpiImageViewerHeight Height { get; set; }

        [JsonProperty(PropertyName = "defaultImage")]
        public string DefaultImage { get; set; }

        [JsonProperty(PropertyName = "documents")]
        public CpiDocuments Documents { get; set; }

        [JsonProperty(PropertyName = "media")]
        public CpiMedia Media { get; set; }
    }

    public class CpiDocuments
    {
        [JsonProperty(PropertyName = "enabled")]
        public CpiExpression Enabled { get; set; }

        [JsonProperty(PropertyName = "offlineEnabled")]
        public CpiExpression OfflineEnabled { get; set; }
    }

    public class CpiMedia
    {
        [JsonProperty(PropertyName = "enabled")]
        public CpiExpression Enabled { get; set; }

        [JsonProperty(PropertyName = "offlineEnabled")]
        public CpiExpression OfflineEnabled { get; set; }
    }
}
