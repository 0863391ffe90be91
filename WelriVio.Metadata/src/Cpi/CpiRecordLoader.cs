/*
 * Models JSON-defined record loaders. CpiRecordLoader holds the name, entity, CRUD actions,
 * selected attributes and entity set, and CpiSelector and CpiSingleton inherit those keys, so both
 * subtypes read them from the same JSON keys. The file also declares a process viewer whose
 * content nests layout elements, and a file selector with paired online and offline expressions
 * plus init and file-select commands.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiRecordLoader
    {

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("crudactions")]
        public CpiCrudActions CrudActions { get; set; }

        [JsonProperty("selectAttributes")]
        public string[] SelectAttributes { get; set; }

        [JsonProperty("datasourceEntitySet")]
        public string DatasourceEntitySet { get; set; }
    }

    /// <summary>
    /// Adds a label, an ordering array and field content on top of the inherited loader keys.
    /// </summary>
    public class CpiSelector : CpiRecordLoader
    {

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("orderby")]
        public CpiKeyValue[] OrderBy { get; set; }

        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

    }

    /// <summary>
    /// Declares no members of its own, so it reads exactly the base loader keys.
    /// </summary>
    public class CpiSingleton : CpiRecordLoader
    {
    }

    public class CpiProcessViewer
    {

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("activestage")]
        public string ActiveStage { get; set; }

        /// <summary>
        /// A plain bool, false when visible is missing, unlike the expression-based visibility used
        /// elsewhere.
        /// </summary>
        [JsonProperty("visible")]
        public bool Visible { get; set; }

        [JsonProperty("content")]
        public CpiElementContent[] Content { get; set; }

    }

    public class CpiFileSelector
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("multiple")]
        public CpiExpression Multiple { get; set; }

        [JsonProperty("offlineMultiple")]
        public CpiExpression OfflineMultiple { get; set; }

        [JsonProperty("enabled")]
        public CpiExpression Enabled { get; set; }

        [JsonProperty("offlineEnabled")]
        public CpiExpression OfflineEnabled { get; set; }

        [JsonProperty("initCommand")]
        public CpiCommand InitCommand { get; set; }

        [JsonProperty("onFileSelectCommand")]
        public CpiCommand OnFileSelectCommand { get; set; }
    }
    
}
