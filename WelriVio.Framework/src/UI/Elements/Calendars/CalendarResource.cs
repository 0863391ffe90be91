using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements.Calendars
{
    /// <summary>
    /// A resource (a row of the calendar) that events are grouped by.
    /// </summary>
    public sealed class CalendarResource
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public UmaColor? Color { get; set; }
    }
}
