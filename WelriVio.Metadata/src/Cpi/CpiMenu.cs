/*
 * Describes menu entries and loads the whole set from raw bytes into a dictionary keyed by each
 * top-level JSON property name. Entries point at a page, tree, assistant or external target, with
 * optional count and visibility sources, a sort order and a Menus map of names to integers.
 */
using WelriVio.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;

namespace WelriVio.Metadata.Cpi
{
    public class CpiMenu
    {
        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "page")]
        public string Page { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }

        [JsonProperty(PropertyName = "count")]
        public CpiMenuCount Count { get; set; }

        [JsonProperty(PropertyName = "assistant")]
        public string Assistant { get; set; }

        [JsonProperty(PropertyName = "topLevel")]
        public bool TopLevel { get; set; }

        [JsonProperty(PropertyName = "menus")]
        public Dictionary<string, int> Menus { get; set; }

        [JsonProperty(PropertyName = "tree")]
        public string Tree { get; set; }

        [JsonProperty(PropertyName = "external")]
        public string External { get; set; }

        [JsonProperty(PropertyName = "visible")]
        public CpiMenuVisible Visible { get; set; }

        [JsonProperty(PropertyName = "sortorder")]
        public int SortOrder { get; set; }

        [JsonProperty(PropertyName = "page_type")]
        public string PageType { get; set; }

        /// <summary>
        /// The bytes go through a StreamReader, which honours a byte-order mark and otherwise
        /// assumes UTF-8, are loaded as a JObject, turned back into text and parsed a second time
        /// into the typed dictionary. JObject.Load throws when the root is not an object, empty
        /// input included, and a null array fails in the MemoryStream constructor.
        /// </summary>
        internal static Dictionary<string, CpiMenu> Create(byte[] cpi)
        {
            using (Stream stream = new MemoryStream(cpi))
            using (StreamReader reader = new StreamReader(stream))
            using (JsonReader jsonReader = new JsonTextReader(reader))
            {
                return JsonConvert.DeserializeObject<Dictionary<string, CpiMenu>>(
                  JObject.Load(jsonReader).ToString());
            }
        }
    }
}
