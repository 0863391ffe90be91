/*
 * Shows a command field as text without a label and keeps its clickability and text colour in step
 * with the field's CanExecute property. Its displayed text follows the field value.
 */
using Android.Content;

namespace WelriVio.UI.Fields
{
   internal class CommandFieldHandler : CommandHandlerBase
   {
      public CommandFieldHandler(Android.Content.Context context, Field field) : base(context, field)
      {
         this.LabelLocation = UI.Controls.LabelLocation.None;
         // These updates run once at construction, so the initial state matches the field before
         // any change notification arrives.
         OnFieldValueChanged();
         UpdateClickability();
         UpdateCommandTextColor();
      }

      public override void OnFieldPropertyChanged(string propertyName)
      {
         base.OnFieldPropertyChanged(propertyName);

         if (propertyName == "CanExecute")
         {
             UpdateClickability();
             UpdateCommandTextColor();
         }
      }

      public override void OnFieldValueChanged()
      {
         base.OnFieldValueChanged();
         UpdateFieldValue();
      }
   }
}
