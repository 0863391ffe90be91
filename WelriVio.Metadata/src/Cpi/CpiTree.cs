/*
 * Describes a tree page: a CpiTree adds nodes to a page, and each node carries its entity, label,
 * navigation targets, icon set and connections to other nodes. Nodes, navigation targets and
 * connections are wrapped in container objects, so in JSON every array element is an object with a
 * single key, for example [{"node": {...}}], and code walking the tree has to step through the
 * wrapper each time.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelriVio.Metadata.Cpi
{
    public class CpiTree : CpiPage
    {
        [JsonProperty(PropertyName = "nodes")]
        public CpiTreeNodeContainer[] Nodes { get; set; }
    }

    public class CpiTreeNodeContainer
    {
        [JsonProperty(PropertyName = "node")]
        public CpiTreeNode Node { get; set; }
    }

    public class CpiTreeNode
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "root")]
        public bool Root { get; set; }

        [JsonProperty(PropertyName = "entity")]
        public string Entity { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        /// <summary>
        /// Several navigation entries may exist; each pairs a condition expression and a Default
        /// flag with its target.
        /// </summary>
        [JsonProperty(PropertyName = "navigate")]
        public CpiTreeNavigateContainer[] Navigate { get; set; }

        [JsonProperty(PropertyName = "iconset")]
        public CpiIconSet IconSet { get; set; }

        [JsonProperty(PropertyName = "connections")]
        public CpiTreeConnectionContainer[] Connections { get; set; }
    }

    public class CpiTreeNavigateContainer
    {
        [JsonProperty(PropertyName = "expression")]
        public CpiExpression Expression { get; set; }

        [JsonProperty(PropertyName = "default")]
        public bool Default { get; set; }

        [JsonProperty(PropertyName = "navigate")]
        public CpiTreeNavigate Navigate { get; set; }
    }

    /// <summary>
    /// Uses the same name/value filter pairs as navigation call arguments, with only a projection
    /// and page name as the target.
    /// </summary>
    public class CpiTreeNavigate
    {
        [JsonProperty(PropertyName = "projection")]
        public string Projection { get; set; }

        [JsonProperty(PropertyName = "pageName")]
        public string PageName { get; set; }

        [JsonProperty(PropertyName = "filters")]
        public CpiNavArg[] Filters { get; set; }
    }

    public class CpiIconSet
    {
        /// <summary>
        /// Icons is an array of maps from a string key to an icon, each icon carrying an online and
        /// an offline expression.
        /// </summary>
        [JsonProperty(PropertyName = "icons")]
        public Dictionary<string, CpiIcon>[] Icons { get; set; }

        [JsonProperty(PropertyName = "emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }

        [JsonProperty(PropertyName = "offlineEmphasis")]
        public Dictionary<string, CpiExpression>[] OfflineEmphasis { get; set; }
    }

    public class CpiIcon
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "expression")]
        public CpiExpression Expression { get; set; }

        [JsonProperty(PropertyName = "offlineExpression")]
        public CpiExpression OfflineExpression { get; set; }
    }

    public class CpiTreeConnectionContainer
    {
        [JsonProperty(PropertyName = "connection")]
        public CpiTreeConnection Connection { get; set; }
    }

    public class CpiTreeConnection
    {
        /// <summary>
        /// Mapped from the type key and kept as a free string, so nothing here restricts its
        /// values.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string ConnectionType { get; set; }

        [JsonProperty(PropertyName = "binding")]
        public CpiLayoutBinding Binding { get; set; }
    }
}
