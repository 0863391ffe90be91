using System;
using WelriVio.Framework.Data;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements.Calendars
{
    /// <summary>
    /// One appointment shown in a calendar: its time span, title and colour, the resource it
    /// belongs to and the record it was read from.
    /// </summary>
    public sealed class CalendarEvent
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDay { get; set; }
        public UmaColor? Color { get; set; }
        public string ResourceId { get; set; }
        public string EventName { get; set; }
        public ViewData Data { get; set; }
    }
}
