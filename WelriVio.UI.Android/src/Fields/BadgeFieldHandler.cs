/*
 * Shows a badge field in a BadgeView that is sized to its content and aligned left and vertically
 * centered. The view sits inside a padded LinearLayout used as the handler's content, and its
 * Badge is refreshed whenever the field reports a change to that property.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;

namespace WelriVio.UI.Fields
{
    #region BadgeFieldHandler class

    sealed class BadgeFieldHandler : FieldTypeHandler
    {
        private readonly BadgeView _badgeView;

        /// <summary>
        /// Typed view of the base Field; the cast throws InvalidCastException for a field that is
        /// not a BadgeField.
        /// </summary>
        public new BadgeField Field
        {
            get { return (BadgeField)base.Field; }
        }
        public BadgeFieldHandler(Context context, Field field)
            : base(context, field)
        {
            _badgeView = new BadgeView(context);
            _badgeView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Gravity = GravityFlags.Left | GravityFlags.CenterVertical };
            _badgeView.Badge = Field.Badge;
            _badgeView.SetAutomationIdentifier(AutomationIdentifiers.Field(field));

            // we don't want to change icon size with default 0 padding - so we wrap it in some other layout
            var layout = new LinearLayout(context);
            layout.SetPaddingDp(2, 8, 2, 0);
            layout.AddView(_badgeView);

            SetContentView(layout);
        }
        public override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);
            // The base handling runs first; only the "Badge" notification reaches the view.
            if (propertyName == "Badge")
            {
                _badgeView.Badge = Field.Badge;
            }
        }
    }

    #endregion BadgeFieldHandler class
}
