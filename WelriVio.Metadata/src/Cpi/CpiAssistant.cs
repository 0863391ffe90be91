using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// 1. [We only use Id's to modify mobile layouts.] An Id must be defined inside the begining of the main content
    /// for each step including the final step if there are any mobile layout overrides which should reach the assistant.
    /// Assistant ID = step ID + '_' + element Id
    /// 2. All properties are mandatory.
    /// </summary>
    public class CpiAssistant : CpiPageBase
    {

        /// <summary>
        /// Commands calls to be used for current assistant instance via assistant.step.setup.
        /// Setups are applicable or valid for a complete assistant. At the start of an assistant, there no setup points are chosen.
        /// </summary>
        [JsonProperty("setups")]
        public Dictionary<string, CpiCommand> Setups { get; set; }

        /// <summary>
        /// Null when the layout has no initCommand.
        /// </summary>
        [JsonProperty("initCommand")]
        public CpiCommand InitCommand { get; set; }

        [JsonProperty("backCommand")]
        public CpiCommand BackCommand { get; set; }

        /// <summary>
        ///  Command call to invoke at the start of the last step.
        /// </summary>
        [JsonProperty("finishCommand")]
        public CpiCommand FinishCommand { get; set; }

        /// <summary>
        /// Command call to invoke at the start of the cancel step.
        /// </summary>
        [JsonProperty("cancelCommand")]
        public CpiCommand CancelCommand { get; set; }

        /// <summary>
        /// Steps which include the initial step as well [No step for the last step.]
        /// </summary>
        [JsonProperty("steps")]
        public CpiAssistantStep[] Steps { get; set; }

        /// <summary>
        /// Final and Cancel are separate steps, outside the Steps array.
        /// </summary>
        [JsonProperty("final")]
        public CpiAssistantStep Final { get; set; }

        [JsonProperty("cancel")]
        public CpiAssistantStep Cancel { get; set; }

        /// <summary>
        /// A plain bool; a missing key gives false.
        /// </summary>
        [JsonProperty("dynamic")]
        public bool IsDynamic { get; set; }

        [JsonProperty("autocomplete")]
        public bool Autocomplete { get; set; }

        /// <summary>
        /// The property name differs from its JSON key here and on the next two members:
        /// offlineName maps to DynamicSetupFunction and offlineParams to DynamicSetupParams.
        /// </summary>
        [JsonProperty("metafunction")]
        public string MetaFunction { get; set; }
        /// <summary>
        /// Name of the logical function that returns JSON with layout information for creating a dynamically created assistant.
        /// </summary>
        [JsonProperty("offlineName")]
        public string DynamicSetupFunction { get; set; }
        /// <summary>
        /// Parameters for SetupFunction.
        /// </summary>
        [JsonProperty("offlineParams")]
        public Dictionary<string, object> DynamicSetupParams { get; set; }
        /// <summary>
        /// SaveModes include session, record, disabled and offlineseed.
        /// Record => (assistant.step.next will save new or modified records and assistant.step.back will revert recorded changes to previous state.)
        /// <see cref="CpiSaveMode"/>
        /// </summary>
        [JsonProperty("savemode")]
        public CpiSaveMode? SaveMode { get; set; }

        /// <summary>
        /// Automatically restart assistant after completion. Used in assistant e.g. MobileSalesQuoteAssistant. Defaults to false.
        /// </summary>
        [JsonProperty("autoRestart")]
        public CpiExpression AutoRestart { get; set; }

        /// <summary>
        /// Automatically restart assistant after completion. Used in assistant e.g. MobileSalesQuoteAssistant. Defaults to false.
        /// </summary>
        [JsonProperty("offlineAutoRestart")]
        public CpiExpression OfflineAutoRestart { get; set; }

        /// <summary>
        ///  Properties for the dialog of input/output is defined in the respective mobile layout.
        /// </summary>
        [JsonProperty("input")]
        public string[] Input { get; set; }

        /// <summary>
        /// A counterpart to Input, holding string names in JSON order.
        /// </summary>
        [JsonProperty("output")]
        public string[] Output { get; set; }

        /// <summary>
        /// Assistant-level groups; each step can also carry its own.
        /// </summary>
        [JsonProperty("commandgroups")]
        public CpiCommandGroup[] CommandGroups { get; set; }
    }

    /// <summary>
    /// Each step has separate online and offline Enabled and Valid expressions.
    /// </summary>
    public class CpiAssistantStep
    {

        /// <summary>
        /// [Used to reference target step]
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// [Header]
        /// </summary>
        [JsonProperty("label")]
        public string Label { get; set; }


        /// <summary>
        /// [The Additional Label below.]
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// [Enable/Disable the Link in Flow Bar/Metadata Import]
        /// </summary>
        [JsonProperty("enabled")]
        public CpiExpression Enabled { get; set; }

        /// <summary>
        /// Offline counterpart of Enabled.
        /// </summary>
        [JsonProperty("offlineEnabled")]
        public CpiExpression OfflineEnabled { get; set; }
        /// <summary>
        /// [Metadata import succeeds only if all steps are valid]
        /// </summary>
        [JsonProperty("valid")]
        public CpiExpression Valid { get; set; }
        /// <summary>
        /// Offline counterpart of Valid.
        /// </summary>
        [JsonProperty("offlineValid")]
        public CpiExpression OfflineValid { get; set; }

        /// <summary>
        /// [The CPI Layout]
        /// </summary>
        [JsonProperty("content")]
        public CpiElementContent[] Content { get; set; }


        /// <summary>
        /// [Command call to invoke at the start of the next step.]
        /// </summary>
        [JsonProperty("nextCommand")]
        public CpiCommand NextCommand { get; set; }

        /// <summary>
        /// Step-level command groups, separate from the assistant-level ones.
        /// </summary>
        [JsonProperty("commandgroups")]
        public CpiCommandGroup[] CommandGroups { get; set; }
    }

    /// <summary>
    /// Lists commands by name only; the JSON key is commands while the property is CommandNames.
    /// </summary>
    public class CpiCommandGroup
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("commands")]
        public string[] CommandNames { get; set; }
    }

    /// <summary>
    /// Holds only the bind name of the timezone attribute.
    /// </summary>
    public class CpiDisplayTimeZone
    {
        /// <summary>
        /// Bind name of the timezone bubble. Will be ignored if this is empty
        /// </summary>
        [JsonProperty("timezoneAttribute")]
        public string TimeZoneAttribute { get; set; }
    }
}
