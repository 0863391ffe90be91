/*
 * Contract for the platform calendar view that the calendar element drives. It takes resource
 * segments and event lists, opens and closes a card panel, focuses events, reloads appointments
 * and refreshes card data. Slot size and view type enums sit alongside it.
 */
using System.Collections.Generic;
using WelriVio.Framework.UI.Cards;

namespace WelriVio.Framework.UI.Elements.Calendars
{
    public interface ICalendarElement
    {
        bool CardPanelIsOpen { get; }
        bool CalendarIsLoaded { get; set; }

        void ShowCalendar(List<CalendarEvent> events);
        void AddResourceSegments(List<CalendarResource> resources);

        void ShowCardPanel();
        void CloseCardPanel();

        void FocusCalendarEvent(CalendarEvent calendarEvent);

        void ReloadAppointments(List<CalendarEvent> events, bool allAppointments = false, bool applyFilter = false);

        void RefreshCardData(CardDef cardDef);
    }

    public enum CalendarSlotSize
    {
        Hour,
        Day
    }

    public enum CalendarType
    {
        Day,
        Week,
        WorkWeek,
        Month,
        Agenda
    }
}
