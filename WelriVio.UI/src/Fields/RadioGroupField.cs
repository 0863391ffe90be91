using WelriVio.UI.Observables;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// A field that renders as a "radio group" using <see cref="Observables.ISelectableItem.IsSelected"/> 
    /// to find the chosen item.
    /// </summary>
    public class RadioGroupField : ComboField
    {
        /// <summary>
        /// <inheritdoc cref="Field()"/>
        /// </summary>
        public RadioGroupField()
        {
            FieldType = "RadioGroupField";
        }

        // ********** overrides FormatValue, Field begin **********
        /// <summary>
        /// <inheritdoc cref="Field.FormatValue"/>
        /// 
        /// The RadioGroupField will unwrap both `ISelectableItem`s and normal enumerables.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string FormatValue(object value)
        {
            // Selectable items are joined by their labels, such as "Red; Blue".
            if (value is IEnumerable<ISelectableItem> items)
            {
                return string.Join("; ", items.Select(x => x.Label));
            }
            // Other enumerables of reference types are joined using each item's ToString.
            if (value is IEnumerable<object> enumerable)
            {
                return string.Join("; ", enumerable);
            }
            return value?.ToString() ?? string.Empty;
        }
        // ********** overrides FormatValue, Field end **********
    }
}
