/*
 * Stores a multi-selection as one caret-delimited string such as "^a^b^" and turns it back into
 * items when read. The setter accepts a single item, strings, items or mixed objects and reduces
 * each to that string form. The getter splits the string and looks each part up in ItemsSource
 * through ProcessStringBaseValue, which subclasses can override.
 */
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WelriVio.UI.Fields
{
   public class ComboMultiSelectField : SelectionField
   {
      object _value;

      /// <summary>
      /// When true, a non-string value is returned as is even while ItemsSource is null; by default
      /// that case yields an empty item array.
      /// </summary>
      protected virtual bool IgnoreIfItemsSourceIsNull => false;

      public int MaxItems { get; set; }

      public bool AutoCloseOnMaxItems { get; set; }

      public override object Value
      {
         get
         {
            _value = base.Value;
            if (_value is string stringBaseValue)
            {
               return ProcessStringBaseValue(stringBaseValue);
            }

            if (_value == null || (!IgnoreIfItemsSourceIsNull && ItemsSource == null))
            {
               return new ISelectableItem[0];
            }

            return _value;
         }
         set
         {
            if (value is ISelectableItem item)
            {
               // A single item is wrapped in carets, so Value 5 is stored as "^5^".
               _value = string.Format("^{0}^", item.Value);
               base.Value = _value;
               return;
            }

            if (value is IEnumerable<string> enumerableValues)
            {
               var sum = string.Format(CultureInfo.InvariantCulture, "^{0}^", string.Join("^", enumerableValues));
               // An empty sequence joins to "^^", which is stored as null rather than as an empty
               // selection.
               _value = sum == "^^" ? null : sum;
               base.Value = _value;
               return;
            }

            if (value is IEnumerable<ISelectableItem> values)
            {
               var sum = string.Format(CultureInfo.InvariantCulture, "^{0}^", string.Join("^", values.Select(x => x.Value)));
               _value = sum == "^^" ? null : sum;
               base.Value = _value;
               return;
            }

            // In a mixed sequence, items contribute their Value and anything else its ToString(),
            // so [item with Value 1, "x"] becomes "^1^x^". If nothing is appended, null is stored.
            if (value is IEnumerable<object> objectValues)
            {
               var sumBuilder = new StringBuilder();
               foreach (object obj in objectValues)
               {
                  if (obj is ISelectableItem)
                  {
                     var selectableItem = obj as ISelectableItem;
                     sumBuilder.Append(string.Format("^{0}", selectableItem.Value));
                  }
                  else
                  {
                     sumBuilder.Append("^" + obj.ToString());
                  }
               }

               if (sumBuilder.Length > 0)
               {
                  sumBuilder.Append("^");
                  _value = sumBuilder.ToString();
                  base.Value = _value;
                  return;
               }

               _value = null;
               base.Value = _value;
               return;
            }

            _value = value;
            base.Value = _value;
         }
      }

      public ComboMultiSelectField()
      {
         FieldType = "ComboMultiSelectField";
      }

      protected virtual object ProcessStringBaseValue(string stringBaseValue)
      {
         // RemoveEmptyEntries drops the empty pieces left by the outer carets, so "^a^b^" gives
         // ["a", "b"].
         var stringValues = stringBaseValue.Split(new[] { '^' }, StringSplitOptions.RemoveEmptyEntries).ToList();

         var allowedValues = ItemsSource as IEnumerable<object> ?? Enumerable.Empty<object>();
         var selectableItems = new List<object>();

         var valueCount = stringValues.Count;

         foreach (var allowedItem in allowedValues)
         {
            if (selectableItems.Count == valueCount)
            {
               break;
            }

            var allowedSelectableItem = allowedItem as ISelectableItem;
            // Each item's Value.ToString() is compared with the parts. Remove deletes only one
            // occurrence, so a part that appears twice needs a second matching item, or its copy
            // is left over.
            if (allowedSelectableItem != null && stringValues.Contains(allowedSelectableItem.Value.ToString()))
            {
               selectableItems.Add(allowedItem);
               stringValues.Remove(allowedSelectableItem.Value.ToString());
            }
         }

         // stringValues should be empty here if all values found. If not add stringvalues to the result ignriong some runtime errors as a result.
         foreach (var sv in stringValues)
         {
            selectableItems.Add(sv);
         }

         // The list holds the matched items in ItemsSource order, followed by any unmatched parts
         // as plain strings in their stored order.
         return selectableItems;
      }
   }
}
