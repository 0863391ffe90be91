using Android.Content;
using Android.Views;
using Android.Widget;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// Shows the chosen value of a selection field as text; subclasses pick the value on click.
    /// </summary>
    internal class SelectionFieldHandler : FieldTypeHandler
    {
        public SelectionFieldHandler(Context context, Field field) : base(context, field)
        {
            var textView = new TextView(context, null, Resource.Attribute.editTextStyle)
            {
                LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            };
            SetContentView(textView);
            OnFieldValueChanged();
        }

        public new TextView View => (TextView)base.View;

        public override void OnFieldValueChanged()
        {
            base.OnFieldValueChanged();
            View.Text = Field.HasValue ? Field.FormatValue(Field.Value) : null;
        }
    }
}
