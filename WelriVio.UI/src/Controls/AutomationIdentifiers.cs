/*
 * Builds the identifier strings that UI controls expose to automation scripts. Every field-bound
 * identifier starts from Field, which puts "Field_" in front of the field's Id, or in front of its
 * Name with whitespace removed when the Id parses as a Guid. The label, action button, validation
 * label, barcode search and lidar helpers each add a dot-separated suffix to that result. The
 * other identifiers are fixed strings, apart from a few that embed a caller-supplied name or the
 * current local date or time, so those values change from one read to the next.
 */
using System;
using WelriVio.UI.Fields;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Contains names of important controls, used by automation scripts.
    /// </summary>
    public static class AutomationIdentifiers
    {
        /// <summary>
        /// Returns null when the chosen id is blank after trimming; for example, a field whose Id
        /// is " " and is not a Guid yields null.
        /// </summary>
        public static string Field(Field field)
        {
            var id = field.Id;
            if (Guid.TryParse(id, out _))
            {
                // If the Field's Id is a Guid, then use its Name as the Automation Identifier:
                if (!string.IsNullOrEmpty(field.Name))
                {
                    // A Guid Id is swapped for the Name only when the Name is non-empty, so a Guid
                    // Id with an empty Name stays as the Guid; for example, a Guid Id with Name
                    // "Due Date" gives "Field_DueDate".
                    id = field.Name.RemoveAllWhitespace();
                }
            }

            // Trim is used only for this test, so a non-Guid Id keeps its inner spaces in the
            // result; for example, Id "a b" gives "Field_a b".
            if (id.Trim() != string.Empty)
            {
                return $"Field_{id}";
            }

            return null;
        }

        /// <summary>
        /// When Field returns null, string interpolation inserts nothing, so this returns ".Label"
        /// rather than null; every suffix helper built on Field behaves the same way.
        /// </summary>
        public static string FieldLabel(Field field) => $"{Field(field)}.Label";

        public static string FieldActionButton(Field field) => $"{Field(field)}.ActionButton";

        public static string FieldValidationLabel(Field field) => $"{Field(field)}.ValidationLabel";

        public static string BarcodeSearchButton(Field field) => $"{Field(field)}.BarcodeSearchButton";

        public static string AppTitle => "AppTitle";

        public static string AppName => "AppName";

        public static string AppVersionNumber => "AppVersionNumber";

        public static string ProtocolVersionNumber => "ProtocolVersionNumber";

        public static string FrameworkVersionNumber => "FrameworkVersionNumber";

        public static string BookmarkButton => "BookmarkButton";

        public static string TryMeButton => "TryMeButton";

        public static string ConnectButton => "ConnectButton";

        public static string LoginButton => "LoginButton";

        public static string LogoutButton => "LogoutButton";

        public static string DeactivateButton => "DeactivateButton";

        public static string AboutButton => "AboutButton";

        public static string DesignButton => "DesignButton";

        /// <summary>
        /// The label is inserted unchanged; for example, "Name" gives "DesignerDragHandle.Name".
        /// </summary>
        public static string DesignerDragHandle(string label) => $"DesignerDragHandle.{label}";

        public static string CancelButton => "CancelButton";

        public static string SaveButton => "SaveButton";

        public static string DoneButton => "DoneButton";

        public static string SearchButton => "SearchButton";

        /// <summary>
        /// Button for opening list filter fields.
        /// </summary>
        public static string FilterButton => "FilterButton";

        public static string DeleteButton => "DeleteButton";

        public static string SearchBar => "SearchBar";

        public static string BarcodeMenuItem => "BarcodeMenuItem";

        public static string PhoneButton => "PhoneButton";

        public static string TextMessageButton => "TextMessageButton";

        public static string CreateButton => "CreateButton";

        public static string SyncButton => "SyncButton";

        public static string ForceInitializeButton => "ForceInitializeButton";

        public static string RestartButton => "RestartButton";

        public static string SendDeviceLogsButton => "SendDeviceLogsButton";

        public static string SendButton => "SendButton";

        public static string SelectorElementView => "SelectorElementView";

        /// <summary>
        /// The returned string ends in "View" although the property name does not, and scripts
        /// match on the string.
        /// </summary>
        public static string DashboardMenuItem => "DashboardMenuItemView";

        /// <summary>
        /// As with DashboardMenuItem, the string carries a "View" suffix that the property name
        /// lacks.
        /// </summary>
        public static string CommandItem => "CommandItemView";

        public static string ButtonElementView => "ButtonElementView";

        public static string MenuItem => "MenuItem";

        public static string RemoteAssistanceButton => "RemoteAssistanceButton";

        public static string AttachmentsButton => "AttachmentsButton";

        public static string StatusIndicatorIcon => "StatusIndicatorIcon";

        public static string SelectGalleryButton => "SelectGalleryButton";

        public static string CameraButton => "CameraButton";

        public static string VideoButton => "VideoButton";

        public static string ClearButton => "ClearButton";

        // Calendar
        public static string DayButton => "DayButton";

        public static string WeekButton => "WeekButton";

        public static string WorkWeekButton => "WorkWeekButton";

        public static string MonthButton => "MonthButton";

        public static string AgendaButton => "AgendaButton";

        public static string FabMenuButton => "FabMenuButton";

        /// <summary>
        /// Gets the today button text.
        /// </summary>
        /// <value>
        /// The today button today button text.
        /// </value>
        public static string TodayButton => "TodayButton(" + DateTime.Now.Date.ToString() + ")";

        public static string PopupCloseButton => "PopupCloseButton";

        public static string CalendarModesHeader => "CalendarModesHeader";

        public static string EventModesHeader => "EventModesHeader";

        /// <summary>
        /// The name is wrapped in parentheses; for example, "Save" gives "EventButton(Save)".
        /// </summary>
        public static string EventButton(string eventButtonName) => $"EventButton({eventButtonName})";

        public static string DateSectionHeader => "DateSectionHeader";

        public static string AppointmentLabel => "AppointmentLabel";

        public static string AppointmentTime => "AppointmentTime";

        public static string AppointmentView => "AppointmentView";

        /// <summary>
        /// Gets the current date current time indicator.
        /// </summary>
        /// <value>
        /// The current date current time indicator.
        /// </value>
        public static string CurrentTimeIndicator => "CurrentTimeIndicator(" + DateTime.Now.ToString() + ")";

        /// <summary>
        /// For example, a field with the non-Guid Id "Height" gives
        /// "Field_Height.LidarMeasureButton".
        /// </summary>
        public static string LidarMeasureButton(Field field) => $"{Field(field)}.LidarMeasureButton";
    }
}
