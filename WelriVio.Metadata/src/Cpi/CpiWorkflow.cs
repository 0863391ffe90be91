/*
 * Describes a workflow as an entity, an ordered array of steps, and commands run at start and
 * finish, plus visibility expressions for online and offline use. Each step reuses the navigation
 * call arguments to say where it goes and carries its own next and previous commands.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelriVio.Metadata.Cpi
{
    public class CpiWorkflow
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "entity")]
        public string Entity { get; set; }

        [JsonProperty(PropertyName = "initCommand")]
        public CpiCommand InitCommand { get; set; }

        [JsonProperty(PropertyName = "finishCommand")]
        public CpiCommand FinishCommand { get; set; }

        /// <summary>
        /// Reads the offlineName and offlineParams keys, the same keys CpiCommand reads into
        /// OfflineName and OfflineParams, under different C# names.
        /// </summary>
        [JsonProperty(PropertyName = "offlineName")]
        public string DynamicSetupFunction { get; set; }

        [JsonProperty(PropertyName = "offlineParams")]
        public Dictionary<string, object> DynamicSetupParams { get; set; }

        [JsonProperty(PropertyName = "steps")]
        public CpiWorkflowStep[] Steps { get; set; }

        [JsonProperty(PropertyName = "visible")]
        public CpiExpression Visible { get; set; }

        [JsonProperty(PropertyName = "offlineVisible")]
        public CpiExpression OfflineVisible { get; set; }
    }

    public class CpiWorkflowStep
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }

        [JsonProperty(PropertyName = "offlineEmphasis")]
        public Dictionary<string, CpiExpression>[] OfflineEmphasis { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Args uses the full CpiNavigateCallArgs shape, including its workflow keys.
        /// </summary>
        [JsonProperty(PropertyName = "args")]
        public CpiNavigateCallArgs Args { get; set; }

        [JsonProperty(PropertyName = "nextCommand")]
        public CpiCommand NextCommand { get; set; }

        [JsonProperty(PropertyName = "previousCommand")]
        public CpiCommand PreviousCommand { get; set; }

        /// <summary>
        /// A missing key reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "hideworkflowcommand")]
        public bool HideWorkflowCommand { get; set; }
    }
}
