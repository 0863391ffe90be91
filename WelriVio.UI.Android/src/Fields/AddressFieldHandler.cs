/*
 * Shows an address field's value in an AddressView that spans the full width and wraps its height,
 * placed inside a padded LinearLayout that becomes the handler's content. When a change
 * notification names the Address property, the field's Address is copied into the view again.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;

namespace WelriVio.UI.Fields
{
    #region AddressFieldHandler class

    sealed class AddressFieldHandler : FieldTypeHandler
    {
        private readonly AddressView _addressView;
        /// <summary>
        /// Hides the base Field with a typed view; the cast throws InvalidCastException if the
        /// handler was built for a field that is not an AddressField.
        /// </summary>
        public new AddressField Field
        {
            get { return (AddressField)base.Field; }
        }
        public AddressFieldHandler(Context context, Field field)
            : base(context, field)
        {
            _addressView = new AddressView(context);
            _addressView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            _addressView.Address = Field.Address;
            _addressView.SetAutomationIdentifier(AutomationIdentifiers.Field(field));

            // we don't want to change this control height - so we wrap it in some other layout
            var layout = new LinearLayout(context);
            layout.SetPaddingDp(5, 0, 2, 0);
            layout.AddView(_addressView);

            SetContentView(layout);
        }
        public override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);
            // Any other property name is handled by the base class only.
            if (propertyName == "Address")
            {
                _addressView.Address = Field.Address;
            }
        }
    }

    #endregion AddressFieldHandler class
}
