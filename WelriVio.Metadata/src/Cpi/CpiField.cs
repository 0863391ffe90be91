/*
 * Declares the JSON-bound models for fields and the objects a field embeds: list-of-values
 * sources, address parts, view options, contact widget settings and their datasource mappings.
 * Newtonsoft fills each property from the key in its JsonProperty attribute. Absent keys leave
 * reference and nullable properties null, plain bools false and non-nullable enums at their zero
 * value, while ControlSize keeps its Medium initializer. Many conditional settings come in pairs,
 * one expression for the online key and another for the offline key, and nothing here copies one
 * into the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using WelriVio.Utility;
using Newtonsoft.Json.Converters;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// Wraps a single CpiField under the field key; CpiGroup and CpiSelector hold arrays of these
    /// as their content.
    /// </summary>
    public class CpiFieldContent
    {

        [JsonProperty("field")]
        public CpiField Field { get; set; }

    }

    /// <summary>
    /// Each card entry can carry a field, markdown text, an image viewer name and an override; none
    /// is required and nothing here checks that only one is set.
    /// </summary>
    public class CpiCardContent
    {
        [JsonProperty("field")]
        public CpiField Field { get; set; }

        [JsonProperty("markdownText")]
        public CpiMarkdownText MarkdownText { get; set; }

        [JsonProperty("imageviewer")]
        public string ImageViewer { get; set; }

        [JsonProperty("override")]
        public CpiElementOverride Override { get; set; }
    }

    public class CpiField
    {

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("attribute")]
        public string Attribute { get; set; }

        /// <summary>
        /// Control is a non-nullable enum, so a missing control key leaves the enum's zero value,
        /// which cannot be told apart from JSON that names that member.
        /// </summary>
        [JsonProperty("control")]
        public CpiControlType Control { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        /// <summary>
        /// Nullable, so consumers can tell a missing datatype (null) from any stated one; Format,
        /// Scale, Precision, Hint and Style follow the same pattern.
        /// </summary>
        [JsonProperty("datatype")]
        public CpiDataType? Datatype { get; set; }

        /// <summary>
        /// Multiline and Array are plain bools: a missing key reads as false, the same as an
        /// explicit false.
        /// </summary>
        [JsonProperty("multiline")]
        public bool Multiline { get; set; }

        [JsonProperty("array")]
        public bool Array { get; set; }

        /// <summary>
        /// Null when maxlength is absent; no range is checked here, so zero or negative values pass
        /// through as given.
        /// </summary>
        [JsonProperty("maxlength")]
        public int? Maxlength { get; set; }

        /// <summary>
        /// Editable and OfflineEditable come from separate keys and are stored independently; the
        /// same online/offline pairing repeats for free input, required, visible and emphasis.
        /// </summary>
        [JsonProperty("editable")]
        public CpiExpression Editable { get; set; }

        [JsonProperty("offlineEditable")]
        public CpiExpression OfflineEditable { get; set; }

        [JsonProperty("freeInput")]
        public CpiExpression FreeInput { get; set; }

        [JsonProperty("offlineFreeInput")]
        public CpiExpression OfflineFreeInput { get; set; }

        [JsonProperty("freeinputfield")]
        public string FreeInputField { get; set; }

        [JsonProperty("enumeration")]
        public string Enumeration { get; set; }

        [JsonProperty("required")]
        public CpiExpression Required { get; set; }

        [JsonProperty("offlineRequired")]
        public CpiExpression OfflineRequired { get; set; }

        [JsonProperty("initialFocus")]
        public CpiExpression InitialFocus { get; set; }

        [JsonProperty("visible")]
        public CpiExpression Visible { get; set; }

        [JsonProperty("offlineVisible")]
        public CpiExpression OfflineVisible { get; set; }

        [JsonProperty("lov")]
        public CpiFieldLov Lov { get; set; }

        [JsonProperty("address")]
        public CpiFieldAddress AddressField { get; set; }

        [JsonProperty("view")]
        public CpiFieldView View { get; set; }

        /// <summary>
        /// Not Supported
        /// </summary>
        [JsonProperty("update")]
        public CpiFieldUpdate Update { get; set; }

        [JsonProperty("format")]
        public CpiFormat? Format { get; set; }

        [JsonProperty("scale")]
        public int? Scale { get; set; }

        [JsonProperty("precision")]
        public int? Precision { get; set; }

        /// <summary>
        /// Read from the key fieldhint rather than hint.
        /// </summary>
        [JsonProperty("fieldhint")]
        public CpiHint? Hint { get; set; }

        [JsonProperty("truelabel")]
        public string TrueLabel { get; set; }

        [JsonProperty("falselabel")]
        public string FalseLabel { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("style")]
        public CpiFieldStyle? Style { get; set; }

        /// <summary>
        /// Non offline enabled.
        /// </summary>
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }

        [JsonProperty("offlineEmphasis")]
        public Dictionary<string, CpiExpression>[] OfflineEmphasis { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }
        
        [JsonProperty("mimeType")]
        public string MimeType { get; set; }

        [JsonProperty("expression")]
        public string Expression { get; set; }

        [JsonProperty("validateCommand")]
        public CpiCommand ValidateCommand { get; set; }

        /// <summary>
        /// The initializer keeps Medium when controlsize is missing; DefaultValue only matters
        /// where serializer settings use DefaultValueHandling, for example to omit Medium when
        /// writing.
        /// </summary>
        [DefaultValue(CpiControlSize.Medium)]
        [JsonProperty("controlsize")]
        public CpiControlSize ControlSize { get; set; } = CpiControlSize.Medium;

        [JsonProperty("itempicker")]
        public CpiItemPicker ItemPicker { get; set; }

        /// <summary>
        /// Nullable bool, so unlike Multiline it keeps three states: true, false or not stated
        /// (null).
        /// </summary>
        [JsonProperty("showlabel")]
        public bool? ShowLabel { get; set; }

        [JsonProperty("contactWidget")]
        public CpiContactWidget ContactWidget { get; set; }

        [JsonProperty("selectAttributes")]
        public string[] SelectAttributes { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Read from the key timezones; each entry carries one TimeZoneAttribute string.
        /// </summary>
        [JsonProperty("timezones")]
        public CpiDisplayTimeZone[] DisplayTimeZones { get; set; }

        [JsonProperty("hasHtmlText")]
        public bool? HasHtmlText { get; set; }
    }

    /// <summary>
    /// A list-of-values source with the same datasource keys as a layout element, plus a bare
    /// datasource string, a string-to-string filter map and a search list.
    /// </summary>
    public class CpiFieldLov
    {

        [JsonProperty("selector")]
        public string Selector { get; set; }

        [JsonProperty("datasourceProjection")]
        public string DatasourceProjection { get; set; }

        [JsonProperty("datasource")]
        public string Datasource { get; set; }

        [JsonProperty("datasourceEntitySet")]
        public string DatasourceEntitySet { get; set; }

        [JsonProperty("datasourceFunction")]
        public string DatasourceFunction { get; set; }

        [JsonProperty("datasourceFunctionParams")]
        public Dictionary<string, string> DatasourceFunctionParams { get; set; }

        [JsonProperty("filter")]
        public Dictionary<string, string> Filter { get; set; }

        /// <summary>
        /// Search is read and written through CpiLovSearchConverter instead of default string-array
        /// handling, so the accepted JSON shapes depend on that converter.
        /// </summary>
        [JsonProperty("search")]
        [JsonConverter(typeof(CpiLovSearchConverter))]
        public string[] Search { get; set; }
    }

    /// <summary>
    /// All address parts are optional strings, each under its own key; the six numbered lines map
    /// one-to-one to address1 through address6.
    /// </summary>
    public class CpiFieldAddress
    {

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("address1")]
        public string Address1 { get; set; }

        [JsonProperty("address2")]
        public string Address2 { get; set; }

        [JsonProperty("address3")]
        public string Address3 { get; set; }

        [JsonProperty("address4")]
        public string Address4 { get; set; }

        [JsonProperty("address5")]
        public string Address5 { get; set; }

        [JsonProperty("address6")]
        public string Address6 { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }
        
        [JsonProperty("county")]
        public string County { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("zipcode")]
        public string ZipCode { get; set; }

        [JsonProperty("countrycode")]
        public string CountryCode { get; set; }
        
    }

    public class CpiFieldView
    {

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("hideKey")]
        public CpiExpression HideKey { get; set; }

        [JsonProperty("offlineHideKey")]
        public CpiExpression OfflineHideKey { get; set; }
    }

    /// <summary>
    /// Copy is a string-to-string map and Item a single string; both stay null when their keys are
    /// absent.
    /// </summary>
    public class CpiFieldUpdate
    {

        [JsonProperty("copy")]
        public Dictionary<string, string> Copy { get; set; }

        [JsonProperty("item")]
        public string Item { get; set; }

    }

    public class CpiContactWidget
    {

        [JsonProperty("enabled")]
        public CpiExpression Enabled { get; set; }

        [JsonProperty("offlineEnabled")]
        public CpiExpression OfflineEnabled { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// The JSON key is offlineSource although the property is named Source; each object key
        /// must convert to a CpiContactSource value for the map to load.
        /// </summary>
        [JsonProperty("offlineSource")]
        public Dictionary<CpiContactSource, CpiExpression> Source { get; set; }
    }

    public class CpiContactWidgetMappings
    {
        /// <summary>
        /// Data Source Mappings for the Contact Widget. Only included in the CpiContactWidget main mapping so the dictionary is null in the respective entities
        /// </summary>
        [JsonProperty("datasources")]
        public Dictionary<string, CpiContactWidgetMappingDataSource> DataSources { get; set; }

    }

    /// <summary>
    /// Two function-name strings read from iconfunction and colorfunction.
    /// </summary>
    public class StatusIndicator
    {

        [JsonProperty("iconfunction")]
        public string IconFunction { get; set; }

        [JsonProperty("colorfunction")]
        public string ColorFunction { get; set; }

    }

    /// <summary>
    /// Used for adding synchronization settings to entities that don't have them.
    /// Used with mobile layout overrides to remove synchronization settings from entities and end point
    /// </summary>
    public class CpiSyncEntities
    {
        /// <summary>
        /// Entity settings keyed by string; a missing entities key leaves the map null rather than
        /// empty.
        /// </summary>
        [JsonProperty("entities")]
        public Dictionary<string, CpiEntity> Entities { get; set; }
    }

    /// <summary>
    /// One datasource mapping: a projection and entity set, like a layout element's datasource,
    /// plus one string each for id, name, phones, email and picture.
    /// </summary>
    public class CpiContactWidgetMappingDataSource
    {
        [JsonProperty("datasourceProjection")]
        public string DatasourceProjection { get; set; }

        [JsonProperty("datasourceEntitySet")]
        public string DatasourceEntitySet { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("workphone")]
        public string WorkPhone { get; set; }

        [JsonProperty("mobileno")]
        public string MobileNo { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("picture")]
        public string Picture { get; set; }
    }
}
