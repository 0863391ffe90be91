/*
 * Holds a toolbar item's display settings. Visible and Enabled start true and change through the
 * base's SetProperty, while the other properties are plain auto-properties; ShowAsAction defaults
 * to IfRoom.
 */
using Android.Views;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A toolbar action of an activity or fragment.
    /// </summary>
    public class ActionMenuItem : MenuItem
    {
        private bool _visible = true;
        private bool _enabled = true;

        public ActionMenuItem(string text, int? id = null) : base(text, id)
        {
        }

        public ShowAsAction ShowAsAction { get; set; } = ShowAsAction.IfRoom;

        public bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public bool IsHeaderText { get; set; }

        public string AutomationIdentifier { get; set; }
    }
}
