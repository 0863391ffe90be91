/*
 * Maps a single-choice field between the raw value it stores and the matching selectable item it
 * shows. When the field is not required, it puts an empty choice at the head of the item list.
 */
using WelriVio.UI.Observables;
using System.Linq;

namespace WelriVio.UI.Fields
{
   public class ComboField : SelectionField
   {
      private object _value;
      private object _itemsSource;

      public override object Value
      {
         get
         {
            // The getter returns the ISelectableItem whose Value equals the stored raw value, so a
            // stored 3 yields the item with Value 3. If nothing matches, or the source is not a
            // sequence of ISelectableItem, the raw value itself is returned.
            if (ItemsSource is System.Collections.Generic.IEnumerable<ISelectableItem> values)
            {
               _value = base.Value;
               var matchingValue = values.FirstOrDefault(x => object.Equals(x.Value, _value));
               if (matchingValue != null)
               {
                  return matchingValue;
               }
            }

            return _value = base.Value;
         }
         set
         {
            // Setting an item stores only its Value, so this setter hands base.Value a raw value
            // and never the item.
            if (value is ISelectableItem item)
            {
               _value = item.Value;
               base.Value = _value;
            }
            else
            {
               _value = value;
               base.Value = _value;
            }
         }
      }

      public override object ItemsSource
      {
         get
         {
            // Only an array of SelectableItem<object> gets the leading null/null entry, and the
            // array is first copied to a list, so the underlying source keeps its length.
            if (!ActualIsRequired && base.ItemsSource is SelectableItem<object>[] values)
            {
               var valuesList = values.ToList();
               valuesList.Insert(0, new SelectableItem<object>(null, null));
               return valuesList.ToArray();
            }

            return _itemsSource = base.ItemsSource;
         }
         set
         {
            _itemsSource = value;
            base.ItemsSource = _itemsSource;
         }
      }

      public ComboField()
      {
         FieldType = "ComboField";
      }
   }
}
