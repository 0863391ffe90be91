/*
 * Lets the user pick several items for a field from a dialog and writes the chosen items back as
 * the field's value. The constructor sets the view to show at most two lines, cut off with an
 * ellipsis, and sets a hint from the field's required and read-only state. A click loads the item
 * source and the item limit into instance fields and then opens the dialog. The dialog setup
 * callback reads those same fields, so they must be set before the dialog is shown.
 */
using Android.Content;
using Android.Text;
using WelriVio.Localization;
using WelriVio.UI.Dialogs;
using System.Collections;
using System.Linq;

namespace WelriVio.UI.Fields
{
   internal class ComboMultiSelectFieldHandler: SelectionFieldHandler
   {
      private bool _autoCloseOnMaxItems;
      private IEnumerable? _fieldItems;
      private int _maxItems;

      public ComboMultiSelectFieldHandler(Context context, Field field) : base(context, field)
      {
         this.IsClickable = true;
         this.View.SetMaxLines(2);
         this.View.Ellipsize = TextUtils.TruncateAt.End;

         UpdatePlaceholderText();
      }

      public override async void OnClick()
      {
         base.OnClick();

         var comboMultiSelectField = this.Field as ComboMultiSelectField;
         _autoCloseOnMaxItems = comboMultiSelectField?.AutoCloseOnMaxItems ?? false;

         // A null field (one that is not a ComboMultiSelectField) also stops here, because null
         // compares unequal to false, as does a read-only field.
         if (comboMultiSelectField?.ActualIsReadOnly != false)
         {
            return;
         }

         // A source that is not a non-generic IEnumerable becomes null through the cast, and the
         // click then does nothing.
         _fieldItems = (await comboMultiSelectField.GetItemsSourceAsync()) as IEnumerable;
         _maxItems = comboMultiSelectField.MaxItems;
         if (_fieldItems == null)
         {
            return;
         }

         ClearFocus();

         // Whatever the dialog returns replaces the field value directly, and only then is the
         // interaction reported as finished.
         this.Field.Value = await this.DialogHandler.ShowDialogForResult<object, ItemMultiSelectorDialog>("multiSelectorDialog", InitMultiSelectorDialog, false);
         this.Field.NotifyInteractionFinished();
      }

      private void InitMultiSelectorDialog(ItemMultiSelectorDialog dialog)
      {
         // Not null here, because OnClick returns before showing the dialog when no items were
         // loaded.
         dialog.SelectableItems = _fieldItems!.Cast<object>();
         dialog.Title = this.Field.Label;
         dialog.IsRequired = this.Field.IsRequired;
         dialog.MaxItems = _maxItems;
         dialog.AutoCloseDialogOnMaxItems = _autoCloseOnMaxItems;

         if (this.Field.HasValue == true)
         {
            // ToList copies the current selection, so the dialog works on its own list rather than
            // on the field's value.
            dialog.SelectedItems = (this.Field.Value as System.Collections.Generic.IEnumerable<object>).ToList();
            //Auto close will trigger call field listener in editor which will wipe out previously selected values.
            dialog.AutoCloseDialogOnMaxItems = false;
         }
      }
      private void UpdatePlaceholderText()
      {
         // The required check comes first, so a field that is both required and read-only shows
         // the Required hint, and an editable optional field shows no hint.
         this.View.SetHintTextColor(PlaceholderTextColor);

         if (this.Field.ActualIsRequired)
         {
            this.View.Hint = Strings.Required;
         }
         else if (this.Field.ActualIsReadOnly)
         {
            this.View.Hint = Strings.None;
         }
         else
         {
            this.View.Hint = null;
         }
      }
   }
}
