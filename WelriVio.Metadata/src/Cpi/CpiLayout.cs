/*
 * Defines the object model that Newtonsoft.Json fills from a layout document, with CpiLayout as
 * the root and every root key mapping names to one kind of element, such as lists, cards, pages,
 * calendars or maps. Deserialization walks down from that root into nested classes: calendars own
 * a schedule, resources, groupings and events, events own per-view settings, maps own pins, line
 * charts own a series, and pages build on CpiPageBase. The classes hold no logic and share no
 * state. The only custom behaviour is CpiCalendarEventConverter, which accepts a calendar's events
 * as either a single object or an array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// Root of the layout model, keyed by element kind. None of these dictionaries has an
    /// initializer, so a category whose key is absent from the JSON stays null rather than empty,
    /// and callers must check before enumerating. The attribute strings fix which input key is
    /// read: renaming a C# property leaves the JSON format unchanged, while editing an attribute
    /// string changes it.
    /// </summary>
    public class CpiLayout
    {
        [JsonProperty("lists")]
        public Dictionary<string, CpiList> Lists { get; set; }

        [JsonProperty("linecharts")]
        public Dictionary<string, CpiLineChart> LineCharts { get; set; }

        [JsonProperty("cards")]
        public Dictionary<string, CpiCard> Cards { get; set; }

        [JsonProperty("dialogs")]
        public Dictionary<string, CpiDialog> Dialogs { get; set; }

        [JsonProperty("pages")]
        public Dictionary<string, CpiPage> Pages { get; set; }

        [JsonProperty("groups")]
        public Dictionary<string, CpiGroup> Groups { get; set; }

        [JsonProperty("selectors")]
        public Dictionary<string, CpiSelector> Selectors { get; set; }

        [JsonProperty("processviewers")]
        public Dictionary<string, CpiProcessViewer> ProcessViewers { get; set; }

        [JsonProperty("singletons")]
        public Dictionary<string, CpiSingleton> Singletons { get; set; }

        [JsonProperty("stateindicators")]
        public Dictionary<string, CpiStateIndicator> StateIndicators { get; set; }

        [JsonProperty("commands")]
        public Dictionary<string, CpiCommand> Commands { get; set; }

        [JsonProperty("assistants")]
        public Dictionary<string, CpiAssistant> Assistants { get; set; }

        [JsonProperty("menus")]
        public Dictionary<string, CpiMenu> Menus { get; set; }
        
        [JsonProperty("dynamicmenufunctions")]
        public Dictionary<string, CpiDynamicMenuFunction> DynamicMenuFunctions { get; set; }

        [JsonProperty("trees")]
        public Dictionary<string, CpiTree> Trees { get; set; }

        [JsonProperty("workflows")]
        public Dictionary<string, CpiWorkflow> Workflows { get; set; }

        [JsonProperty("imageviewers")]
        public Dictionary<string, CpiImageViewer> ImageViewers { get; set; }

        [JsonProperty("repeatingsections")]
        public Dictionary<string, CpiRepeatingSection> RepeatingSections { get; set; }
        
        [JsonProperty("maps")]
        public Dictionary<string, CpiMap> Maps { get; set; }
        
        [JsonProperty("calendars")]
        public Dictionary<string, CpiCalendar> Calendars { get; set; }

        /// <summary>
        /// The C# name differs from the JSON key, so input under "pinstyles" lands here. These
        /// entries are full CpiMapPinStyle objects, unlike the PinStyles field on CpiMapPin, which
        /// has a different shape.
        /// </summary>
        [JsonProperty("pinstyles")]
        public Dictionary<string, CpiMapPinStyle> MapPinStyles { get; set; }
    }

    public class CpiDynamicMenuFunction
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class CpiCalendar
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }
        
        /// <summary>
        /// Kept as a string, so the slot tick is neither parsed nor range-checked when the layout
        /// is loaded.
        /// </summary>
        [JsonProperty("slotTick")]
        public string SlotTick { get; set; }
        
        /// <summary>
        /// A non-nullable bool, so a calendar without "weekNumbers" reads as false and cannot be
        /// told apart from an explicit false.
        /// </summary>
        [JsonProperty("weekNumbers")]
        public bool WeekNumbers { get; set; }
        
        [JsonProperty("selectAttributes")]
        public string[] SelectAttributes { get; set; }
        
        [JsonProperty("schedule")]
        public CpiSchedule Schedule { get; set; }
        
        /// <summary>
        /// Resources are keyed by name; CpiCalendarEvent reuses the same CpiCalendarResource shape
        /// for its own resources.
        /// </summary>
        [JsonProperty("resources")]
        public Dictionary<string, CpiCalendarResource> Resources { get; set; }
        
        [JsonProperty("grouping")]
        public Dictionary<string, CpiCalendarGrouping> Grouping { get; set; }
        
        /// <summary>
        /// The converter lets the "events" value be either one object or an array, and this
        /// property always ends up as an array. For example, a single {"card":"X"} becomes a
        /// one-element array.
        /// </summary>
        [JsonProperty("events")]
        [JsonConverter(typeof(CpiCalendarEventConverter))]
        public CpiCalendarEvent[] Events { get; set; }

        /// <summary>
        /// Commands and command groups are plain string arrays here. Lists, cards and pages use
        /// CpiCommandGroup objects under "commandgroups", so a calendar's JSON must supply strings
        /// instead.
        /// </summary>
        [JsonProperty("commands")]
        public string[] Commands { get; set; }

        [JsonProperty("commandgroups")]
        public string[] CommandGroups { get; set; }
    }

    /// <summary>
    /// The working day bounds and week start are stored as raw strings, and no time or weekday
    /// parsing happens during deserialization.
    /// </summary>
    public class CpiSchedule
    {
        [JsonProperty("workdaystart")]
        public string WorkDayStart { get; set; }
        
        [JsonProperty("workdayend")]
        public string WorkDayEnd { get; set;}
        
        [JsonProperty("weekstart")]
        public string WeekStart { get; set; }
    }

    public class CpiCalendarResource
    {
        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("ranking")]
        public string[] Ranking { get; set; }
        
        /// <summary>
        /// Each array element is its own dictionary from key to expression. An input of two objects
        /// therefore yields two separate dictionaries rather than one merged map.
        /// </summary>
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }

        /// <summary>
        /// A non-nullable bool: a resource without "filter" reads as false.
        /// </summary>
        [JsonProperty("filter")]
        public bool Filter { get; set; }
    }

    public class CpiCalendarGrouping
    {
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("ranking")]
        public string[] Ranking { get; set; }
    }

    /// <summary>
    /// Settings for one calendar event definition. It can carry its own resources dictionary and
    /// per-view settings in addition to the calendar-wide ones.
    /// </summary>
    public class CpiCalendarEvent
    {
        /// <summary>
        /// With DefaultValueHandling.Ignore, a null Name is left out when this object is
        /// serialized; Entity below carries the same setting.
        /// </summary>
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("entity", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Entity { get; set; }

        [JsonProperty("card")]
        public string Card { get; set; }
        
        /// <summary>
        /// A non-nullable bool, so an event without "allday" reads as false.
        /// </summary>
        [JsonProperty("allday")]
        public bool AllDay { get; set; }
        
        [JsonProperty("start")]
        public string Start { get; set; }
        
        [JsonProperty("end")]
        public string End { get; set; }

        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }

        [JsonProperty("views")]
        public CpiCalendarViews Views { get; set; }
        
        [JsonProperty("resources")]
        public Dictionary<string, CpiCalendarResource> Resources { get; set; }
    }

    /// <summary>
    /// Applied through the attribute on CpiCalendar.Events. It normalises the "events" value into a
    /// CpiCalendarEvent array whatever JSON form it arrives in.
    /// </summary>
    public class CpiCalendarEventConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(CpiCalendarEvent[]).GetType().IsAssignableFrom(objectType.GetType());
        }

        /// <summary>
        /// Buffers the whole value with JToken.Load so its token type can be inspected before a
        /// target type is chosen. Loading consumes the original reader, so each branch opens a
        /// fresh reader over the buffered token with CreateReader. It then deserializes through the
        /// supplied serializer so that the serializer's settings still apply. An array such as
        /// [{...},{...}] gives two events.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var json = Newtonsoft.Json.Linq.JToken.Load(reader);
            if (json.Type == Newtonsoft.Json.Linq.JTokenType.Array)
            {
                var jsonReader = json.CreateReader();
                return serializer.Deserialize<CpiCalendarEvent[]>(jsonReader);
            }
            else
            {
                // Any non-array token, a JSON null included, takes this branch. A single object
                // {...} is read as one event and wrapped, so callers can always treat Events as an
                // array.
                var jsonReader = json.CreateReader();
                var generic = serializer.Deserialize<CpiCalendarEvent>(jsonReader);
                return new CpiCalendarEvent[] { generic };
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }
    }

    /// <summary>
    /// Optional settings per calendar view, one property per view key. A view not named in the JSON
    /// stays null.
    /// </summary>
    public class CpiCalendarViews
    {
        [JsonProperty("agenda")]
        public CpiCalendarAgenda Agenda { get; set; }

        [JsonProperty("day")]
        public CpiCalendarDay Day { get; set; }

        [JsonProperty("month")]
        public CpiCalendarMonth Month { get; set; }

        [JsonProperty("timeline")]
        public CpiCalendarTimeline Timeline { get; set; }

        [JsonProperty("timelinemonth")]
        public CpiCalendarTimelineMonth TimelineMonth { get; set; }

        [JsonProperty("timelineweek")]
        public CpiCalendarTimelineWeek TimelineWeek { get; set; }

        [JsonProperty("timelineworkweek")]
        public CpiCalendarTimelineWorkWeek TimelineWorkWeek { get; set; }

        [JsonProperty("week")]
        public CpiCalendarWeek Week { get; set; }

        [JsonProperty("workweek")]
        public CpiCalendarWorkWeek WorkWeek { get; set; }
    }

    /// <summary>
    /// The nine view classes that follow all have the same four fields but share no base class. A
    /// field added to one is not present on the others, and code that handles views has to address
    /// each type separately.
    /// </summary>
    public class CpiCalendarAgenda
    {
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("alldaylabel")]
        public string AllDayLabel { get; set; }
        
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    public class CpiCalendarDay
    {
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("alldaylabel")]
        public string AllDayLabel { get; set; }
        
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    public class CpiCalendarMonth
    {
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("alldaylabel")]
        public string AllDayLabel { get; set; }
        
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    public class CpiCalendarTimeline
    {
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("alldaylabel")]
        public string AllDayLabel { get; set; }
        
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    public class CpiCalendarTimelineMonth
    {
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("alldaylabel")]
        public string AllDayLabel { get; set; }
        
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    public class CpiCalendarTimelineWeek
    {
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("alldaylabel")]
        public string AllDayLabel { get; set; }
        
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    public class CpiCalendarTimelineWorkWeek
    {
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("alldaylabel")]
        public string AllDayLabel { get; set; }
        
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    public class CpiCalendarWeek
    {
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("alldaylabel")]
        public string AllDayLabel { get; set; }
        
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    public class CpiCalendarWorkWeek
    {
        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("alldaylabel")]
        public string AllDayLabel { get; set; }
        
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    /// <summary>
    /// RadiusLimit and MaxHits are strings, so no numeric parsing or limit check happens on load.
    /// Pins are keyed by name.
    /// </summary>
    public class CpiMap
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }
        
        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("radiusLimit")]
        public string RadiusLimit { get; set; }
        
        [JsonProperty("maxHits")]
        public string MaxHits { get; set; }
        
        [JsonProperty("pins")]
        public Dictionary<string, CpiMapPin> Pins { get; set; }
    }

    /// <summary>
    /// Latitude and Longitude are raw strings. Emphasis and OfflineEmphasis are separate arrays, so
    /// a pin may define one without the other, and the missing one stays null.
    /// </summary>
    public class CpiMapPin
    {
        [JsonProperty("label")]
        public string Label { get; set; }
        [JsonProperty("card")]
        public string Card { get; set; }
        [JsonProperty("latitude")]
        public string Latitude { get; set; }
        [JsonProperty("longitude")]
        public string Longitude { get; set; }
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
        [JsonProperty("offlineEmphasis")]
        public Dictionary<string, CpiExpression>[] OfflineEmphasis { get; set; }

        /// <summary>
        /// The datasource projection, entity set, function and parameters mirror fields on
        /// CpiPageBase and CpiPage. They are declared separately because CpiMapPin does not inherit
        /// from those classes, so a change to one set does not reach the other.
        /// </summary>
        [JsonProperty("datasourceProjection")]
        public string DatasourceProjection { get; set; }

        [JsonProperty("datasourceEntitySet")]
        public string DatasourceEntitySet { get; set; }
        [JsonProperty("datasourceFunction")]
        public string DatasourceFunction { get; set; }
        /// <summary>
        /// Function parameters form a dictionary keyed by name, while CountFunctionParams below is
        /// a plain array, so the two parameter lists need different JSON shapes.
        /// </summary>
        [JsonProperty("datasourceFunctionParams")]
        public Dictionary<string, string> DatasourceFunctionParams { get; set; }
        [JsonProperty("countFunction")]
        public string CountFunction { get; set; }
        [JsonProperty("countFunctionParams")]
        public string[] CountFunctionParams { get; set; }
        [JsonProperty("selectAttributes")]
        public string[] SelectAttributes { get; set; }
        /// <summary>
        /// Unlike the layout-level MapPinStyles, this is an array of expression dictionaries, not
        /// CpiMapPinStyle objects.
        /// </summary>
        [JsonProperty("pinstyles")]
        public Dictionary<string, CpiExpression>[] PinStyles { get; set; }
    }

    public class CpiMapPinStyle
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("label")]
        public string Label { get; set; }
        [JsonProperty("icon")]
        public string Icon { get; set; }
        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
    }

    /// <summary>
    /// A list definition. Its Content uses CpiFieldContent, whereas CpiPage uses CpiElementContent
    /// and CpiCard uses CpiCardContent.
    /// </summary>
    public class CpiList
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("card")]
        public string Card { get; set; }

        [JsonProperty("countFunction")]
        public string CountFunction { get; set; }
        [JsonProperty("countFunctionParams")]
        public string[] CountFunctionParams { get; set; }

        [JsonProperty("crudactions")]
        public CpiCrudActions CrudActions { get; set; }

        [JsonProperty("selectAttributes")]
        public string[] SelectAttributes { get; set; }

        [JsonProperty("content")]
        public CpiFieldContent[] Content { get; set; }

        [JsonProperty("fieldranking")]
        public string[] FieldRanking { get; set; }

        [JsonProperty("commandgroups")]
        public CpiCommandGroup[] CommandGroups { get; set; }
        
        /// <summary>
        /// Ordering is an array of CpiKeyValue entries, so the input order of the entries is
        /// preserved.
        /// </summary>
        [JsonProperty("orderby")]
        public CpiKeyValue[] OrderBy { get; set; }
        
        [JsonProperty("attachments")]
        public CpiAttachments Attachments { get; set; }
        
        /// <summary>
        /// Nullable, so a list without "hidefilter" holds null, which code can tell apart from an
        /// explicit false.
        /// </summary>
        [JsonProperty("hidefilter")]
        public bool? HideFilter { get; set; }
         
        /// <summary>
        /// The JSON key is singular while the property is plural; the value must still be an array
        /// of CpiConditionalFormat objects.
        /// </summary>
        [JsonProperty("conditionalFormat")]
        public CpiConditionalFormat[] ConditionalFormats { get; set; }
    }

    /// <summary>
    /// Collapsed and Visible are expressions rather than bools, and Height is a raw string that is
    /// not parsed here.
    /// </summary>
    public class CpiLineChart
    {
        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("collapsed")]
        public CpiExpression Collapsed { get; set; }

        [JsonProperty("visible")]
        public CpiExpression Visible { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("height")]
        public string Height { get; set; }

        /// <summary>
        /// One series holds a single x column and a y column whose Content array can list several
        /// columns, so several lines share one x axis.
        /// </summary>
        [JsonProperty("series")]
        public CpiLineSeries Series { get; set; }
    }

    public class CpiLineSeries
    {
        [JsonProperty("xColumn")]
        public CpiLineXColumn XColumn { get; set; }

        [JsonProperty("yColumn")]
        public CpiLineYColumn YColumn { get; set; }
    }

    public class CpiLineXColumn
    {
        [JsonProperty("axisLabel")]
        public string AxisLabel { get; set; }

        [JsonProperty("column")]
        public CpiLineColumn Column { get; set; }
    }

    public class CpiLineYColumn
    {
        [JsonProperty("axisLabel")]
        public string AxisLabel { get; set; }

        [JsonProperty("content")]
        public CpiLineContent[] Content { get; set; }
    }

    public class CpiLineContent
    {
        [JsonProperty("column")]
        public CpiLineColumn Column { get; set; }
    }

    /// <summary>
    /// Used for both axes. The x column and each y content entry carry their own attribute, label
    /// and emphasis settings.
    /// </summary>
    public class CpiLineColumn
    {
        [JsonProperty("attribute")]
        public string Attribute { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("emphasis")]
        public Dictionary<string, CpiExpression>[] Emphasis { get; set; }
        
        [JsonProperty("offlineEmphasis")]
        public Dictionary<string, CpiExpression>[] OfflineEmphasis { get; set; }
    }

    public class CpiCard
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("content")]
        public CpiCardContent[] Content { get; set; }

        [JsonProperty("commandgroups")]
        public CpiCommandGroup[] CommandGroups { get; set; }

        [JsonProperty("selectAttributes")]
        public string[] SelectAttributes{ get; set; }
        
        /// <summary>
        /// Nullable for the same reason as HideFilter on CpiList: absent and false stay
        /// distinguishable.
        /// </summary>
        [JsonProperty("mobileFluidLayout")]
        public bool? MobileFluidLayout { get; set; }
    }

    /// <summary>
    /// Fields common to page-like elements. CpiPage derives from this class and adds the datasource
    /// function, content, actions and related references.
    /// </summary>
    public class CpiPageBase
    {
        // base page model
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("staticlabel")]
        public string StaticLabel { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        /// <summary>
        /// The blank line does not detach the attribute: it still maps "datasourceEntitySet" onto
        /// the property below.
        /// </summary>
        [JsonProperty("datasourceEntitySet")]

        public string DatasourceEntitySet { get; set; }
        [JsonProperty("datasourceProjection")]
        public string DatasourceProjection { get; set; }
    }

    public class CpiPage : CpiPageBase
    {
        [JsonProperty("datasourceFunction")]
        public string DatasourceFunction { get; set; }
        /// <summary>
        /// Parameters are keyed by name, the same shape as DatasourceFunctionParams on CpiMapPin.
        /// </summary>
        [JsonProperty("datasourceFunctionParams")]
        public Dictionary<string, string> DatasourceFunctionParams { get; set; }

        [JsonProperty("commandgroups")]
        public CpiCommandGroup[] CommandGroups { get; set; }

        [JsonProperty("content")]
        public CpiElementContent[] Content { get; set; }

        [JsonProperty("crudactions")]
        public CpiCrudActions CrudActions { get; set; }

        [JsonProperty("attachments")]
        public CpiAttachments Attachments { get; set; }

        /// <summary>
        /// StateIndicator is a single string and Workflows a string array, whereas the layout root
        /// keeps state indicators and workflows as dictionaries of objects.
        /// </summary>
        [JsonProperty("stateindicator")]
        public string StateIndicator { get; set; }

        [JsonProperty("workflows")]
        public string[] Workflows { get; set; }
        
        [JsonProperty("selectAttributes")]
        public string[] SelectAttributes{ get; set; }
    }

    public class CpiNavigate
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }

    /// <summary>
    /// Pairs a Case expression with a navigation target. It holds no evaluation logic itself.
    /// </summary>
    public class CpiNavigateSwitch
    {
        [JsonProperty("case")]
        public CpiExpression Case { get; set; }

        [JsonProperty("navigate")]
        public CpiNavigate Navigate { get; set; }
    }

    /// <summary>
    /// Enabled and OfflineEnabled are independent expressions. When only one is given, the other
    /// stays null rather than copying its value.
    /// </summary>
    public class CpiAttachments
    {
        [JsonProperty("enabled")]
        public CpiExpression Enabled { get; set; }
        [JsonProperty("offlineEnabled")]
        public CpiExpression OfflineEnabled { get; set; }
    }

    /// <summary>
    /// Each of new, edit and delete is optional and stays null when its key is missing. Hooks
    /// attach commands around these actions.
    /// </summary>
    public class CpiCrudActions
    {
        [JsonProperty("new")]
        public CpiCrudAction New { get; set; }

        [JsonProperty("edit")]
        public CpiCrudAction Edit { get; set; }

        [JsonProperty("delete")]
        public CpiCrudAction Delete { get; set; }
        
        [JsonProperty("hooks")]
        public CpiCrudHooks Hooks { get; set; }
    }

    /// <summary>
    /// Before and After reuse CpiCommand, the same type that the layout root stores under
    /// "commands".
    /// </summary>
    public class CpiCrudHooks
    {
        [JsonProperty("before")]
        public CpiCommand Before { get; set; }
        
        [JsonProperty("after")]
        public CpiCommand After { get; set; }
    }

    /// <summary>
    /// Carries an online and an offline enabling expression plus a message string. As on
    /// CpiAttachments, either expression may be absent independently of the other.
    /// </summary>
    public class CpiCrudAction
    {
        [JsonProperty("enabled")]
        public CpiExpression Enabled { get; set; }

        [JsonProperty("offlineEnabled")]
        public CpiExpression OfflineEnabled { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
