/*
 * On tap, loads the selection field's items, opens an ItemSelectorDialog through the activity's
 * dialog handler and writes the chosen item back to the field.
 */
using System.Collections;
using System.Linq;
using Android.Content;
using WelriVio.UI.Dialogs;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// A combo field: tapping it offers its items in a selector dialog.
    /// </summary>
    internal class ComboFieldHandler : SelectionFieldHandler
    {
        public ComboFieldHandler(Context context, Field field) : base(context, field)
        {
            IsClickable = true;
            IsNavigable = true;
        }

        public override async void OnClick()
        {
            base.OnClick();
            var field = (SelectionField)Field;
            // Nothing happens for a read-only field or when the current activity provides no
            // dialog handler.
            if (field.ActualIsReadOnly || DialogHandler == null)
                return;
            // An items source that isn't enumerable becomes null here and ends the tap.
            var items = (await field.GetItemsSourceAsync()) as IEnumerable;
            if (items == null)
                return;
            ClearFocus();
            var selected = await DialogHandler.ShowDialogForResult<object, ItemSelectorDialog>("selectorDialog", dialog =>
            {
                dialog.SelectableItems = items.Cast<object>().ToList();
                dialog.SelectedItem = field.Value;
                dialog.Title = field.Label;
                dialog.IsRequired = field.ActualIsRequired;
            });
            // A null result leaves the field's value as it was and sends no interaction-finished
            // notice.
            if (selected != null)
            {
                field.Value = selected;
                field.NotifyInteractionFinished();
            }
        }
    }
}
