/*
 * Models one layout element as Newtonsoft reads it from JSON. Each property is filled from the key
 * named in its JsonProperty attribute and stays null when that key is absent. The Content and
 * Arrange arrays hold further elements of the same type, and tabs point back to it through
 * CpiTabItem.Content. A layout is therefore a tree of any depth, and any walker must recurse
 * through it and allow null arrays at every level.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiElementContent
    {

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("datasourceProjection")]
        public string DatasourceProjection { get; set; }

        [JsonProperty("datasourceEntitySet")]
        public string DatasourceEntitySet { get; set; }

        [JsonProperty("datasourceBasedOn")]
        public string DatasourceBasedOn { get; set; }

        [JsonProperty("datasourceFunction")]
        public string DatasourceFunction { get; set; }

        [JsonProperty("datasourceFunctionParams")]
        public Dictionary<string, string> DatasourceFunctionParams { get; set; }

        /// <summary>
        /// List, group, selector, state indicator, singleton and similar keys carry only a string
        /// here, while file selector, markdown text and HTML text are embedded as full objects.
        /// </summary>
        [JsonProperty("list")]
        public string List { get; set; }

        [JsonProperty("group")]
        public string Group { get; set; }

        [JsonProperty("selector")]
        public string Selector { get; set; }

        [JsonProperty("stateindicator")]
        public string StateIndicator { get; set; }

        [JsonProperty("singleton")]
        public string Singleton { get; set; }

        /// <summary>
        /// Not Supported
        /// </summary>
        [JsonProperty("linechart")]
        public string LineChart { get; set; }

        [JsonProperty("repeatingsection")]
        public string RepeatingSection { get; set; }

        [JsonProperty("processviewer")]
        public string ProcessViewer { get; set; }

        [JsonProperty("fileselector")]
        public CpiFileSelector FileSelector { get; set; }

        /// <summary>
        /// The JSON key detailPageRef differs from the property name, so lookups in raw JSON must
        /// use the attribute text.
        /// </summary>
        [JsonProperty("detailPageRef")]
        public string DetailPageName { get; set; }

        /// <summary>
        /// Field name and alter siblings label dictionary object for detail columns.
        /// </summary>
        [JsonProperty("detailColumns")]
        public Dictionary<string, string> DetailColumns { get; set; }

        [JsonProperty("markdownText")]
        public CpiMarkdownText MarkdownText { get; set; }

        /// <summary>
        /// Not Supported
        /// </summary>
        [JsonProperty("tabs")]
        public CpiTabItem[] Tabs { get; set; }

        [JsonProperty("binding")]
        public CpiLayoutBinding Binding { get; set; }

        [JsonProperty("override")]
        public CpiElementOverride Override { get; set; }

        /// <summary>
        /// Arrange nests child elements of this same type, in array order, apart from the separate
        /// Content array further below.
        /// </summary>
        [JsonProperty("arrange")]
        public CpiElementContent[] Arrange { get; set; }

        [JsonProperty("imageviewer")]
        public string ImageViewer { get; set; }

        [JsonProperty("countFunction")]
        public string CountFunction { get; set; }

        /// <summary>
        /// A positional string array, unlike the named string-to-string map kept for
        /// DatasourceFunctionParams.
        /// </summary>
        [JsonProperty("countFunctionParams")]
        public string[] CountFunctionParams { get; set; }

        /// <summary>
        /// Stored under the JSON key embeddedmap, not map.
        /// </summary>
        [JsonProperty("embeddedmap")]
        public string Map { get; set; }

        [JsonProperty("htmltext")]
        public CpiHtmlText HtmlText { get; set; }

        [JsonProperty("calendar")]
        public string Calendar { get; set; }

        [JsonProperty("content")]
        public CpiElementContent[] Content { get; set; }

    }
}
