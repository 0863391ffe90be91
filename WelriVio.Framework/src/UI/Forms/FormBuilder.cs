/*
 * Builds editable UI form fields from database metadata members. CreateFieldForMetaDataMember
 * turns the member's non-client-only enumeration values into labelled items and passes them to
 * CreateField. CreateField chooses a field class from whether items exist, the content type, the
 * unwrapped CLR type and the date format. SetupFieldAttributes then copies the member's name,
 * required flag, editability and length or number settings onto that field, and fills in selection
 * items or boolean labels. CreateLookupFieldId separately derives the id of a lookup field by
 * appending a fixed suffix.
 */
using System;
using System.Globalization;
using System.Linq;
using WelriVio.AppData;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.UI.Fields;
using WelriVio.UI.Model;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Forms
{
    public static class FormBuilder
    {
        /// <summary>
        /// Factory method for instantiating the correct field class for the given meta data member.
        /// </summary>
        public static Field CreateFieldForMetaDataMember(IMetaDataMember metaDataMember)
        {
            if (metaDataMember == null)
            {
                throw new ArgumentNullException(nameof(metaDataMember));
            }
            // Client-only values are dropped, and a value without a display name gets its local
            // value in brackets as its label, so a value 3 with no display name shows as "[3]". A
            // member without an enumeration yields null, which lets CreateField fall through to
            // type-based choice.
            var enumeration = metaDataMember.Enumeration == null ?
                null :
                metaDataMember.Enumeration.Values
                    .Where(k => !k.ClientOnly)
                    .Select(x => new WelriVio.UI.Observables.SelectableItem<object>(
                        string.IsNullOrEmpty(x.DisplayName)
                            ? string.Format(CultureInfo.InvariantCulture, "[{0}]", x.LocalValue)
                            : x.DisplayName,
                        x.LocalValue))
                    .ToList();

            // A MaxLength of 1000 or more requests a large text editor, so 999 gives a TextField
            // and 1000 gives a LargeTextEdit. default(ContentType) is passed as a real value, not
            // null, so text fields built here have ContentType set to that default.
            var field = CreateField(metaDataMember.ColumnType, metaDataMember.DateFormat, metaDataMember.MaxLength >= 1000, enumeration, default(ContentType));
            SetupFieldAttributes(field, metaDataMember, enumeration);
            return field;
        }

        internal static Field CreateField(
            Type type,
            DateFormats dateFormat,
            bool largeText,
            System.Collections.Generic.IEnumerable<WelriVio.UI.Observables.SelectableItem<object>> enumeration,
            ContentType? contentType = null
        )
        {
            // Any non-null enumeration, even an empty one, decides the field before the column
            // type is looked at.
            if (enumeration != null)
            {
                // If the contentType param is provided it has higher priority than the enumeration source settings.
                if (contentType != null && contentType == ContentType.Boolean)
                {
                    return new BoolField();
                }
                if (contentType != null && contentType == ContentType.MultiEnumeration)
                {
                    return new ComboMultiSelectField();
                }
                return new ComboField();
            }

            if (type == typeof(WelriVio.UI.Services.PickedFile))
            {
                return new FilePickerField();
            }

            // Byte array columns reuse the file picker and mark it to hold the file content as
            // bytes.
            if (type == typeof(byte[]))
            {
                return new FilePickerField { ValueType = FilePickerValueType.ByteArray };
            }

            // Nullable types are unwrapped first, so int? maps to the same field as int.
            switch (TypeHelper.GetTypeCode(type.GetNonNullableType()))
            {
                case Utility.TypeCode.Boolean:
                    return new BoolField();

                case Utility.TypeCode.Int16:
                case Utility.TypeCode.UInt16:
                case Utility.TypeCode.Int32:
                case Utility.TypeCode.UInt32:
                    return new IntField();

                case Utility.TypeCode.Int64:
                case Utility.TypeCode.UInt64:
                    return new LongField();

                case Utility.TypeCode.Double:
                case Utility.TypeCode.Decimal:
                    return new DoubleField();

                case Utility.TypeCode.DateTime:
                case Utility.TypeCode.DateTimeLocal:
                case Utility.TypeCode.DateTimeOffset:
                    // Only the three listed formats get specialised fields; any other format falls
                    // back to a combined date and time field.
                    switch (dateFormat)
                    {
                        case DateFormats.DateWithoutTimeZone:
                            return new DateField();

                        case DateFormats.TimeWithoutTimeZone:
                            return new TimeField();

                        case DateFormats.DateWithTimeZone:
                            return new DateTimeFieldUtc();

                        default:
                            return new DateTimeField();
                    }

                case Utility.TypeCode.String:                    
                    // The cast gives both branches of the conditional the common type TextField.
                    var textField = largeText ? (TextField)new LargeTextEdit() : new TextField();
                    if (contentType != null)
                    {
                        textField.ContentType = contentType.Value;
                    }
                    return textField;

                // A Guid column becomes a combo even without an enumeration; items are only bound
                // later when the metadata has one.
                case Utility.TypeCode.Guid:
                    return new ComboField();

                default:
                    // Type of property can not be inferred from meta data, use text.
                    var textField1 = new TextField();
                    if (contentType != null)
                    {
                        textField1.ContentType = contentType.Value;
                    }
                    return textField1;
            }
        }

        /// <summary>
        /// Applies metadata settings after the field class is chosen; each block runs only when the
        /// field is of the matching class.
        /// </summary>
        private static void SetupFieldAttributes(Field field, IMetaDataMember metaDataMember,
                                                 System.Collections.Generic.List<WelriVio.UI.Observables.SelectableItem<object>> enumeration)
        {
            field.Name = metaDataMember.DisplayName ?? metaDataMember.PropertyName;
            field.IsRequired = metaDataMember.Mandatory;
            // Neither flag gives Never, Updateable gives InsertingOrUpdating whether or not
            // Insertable is set, and only Insertable gives Inserting.
            var editability = FieldEditability.Never;
            if (metaDataMember.Insertable || metaDataMember.Updateable)
            {
                editability = FieldEditability.InsertingOrUpdating;
                if (!metaDataMember.Updateable)
                {
                    editability = FieldEditability.Inserting;
                }
            }

            field.Editability = editability;

            var textField = field as TextField;
            if (textField != null)
            {
                // Zero or a negative MaxLength means no limit, mapped to int.MaxValue.
                textField.MaxLength = metaDataMember.MaxLength <= 0 ? int.MaxValue : metaDataMember.MaxLength;
                textField.TextFormat = metaDataMember.TextFormat;
            }

            var selectionField = field as SelectionField;
            if (selectionField != null)
            {
                // This is null exactly when enumeration is null, since enumeration is built from
                // it.
                if (metaDataMember.Enumeration != null)
                {
                    // For selection fields bind to the provided enumeration
                    var newEnumeration = enumeration.ToList();
                    var sorter = new NaturalSortComparer(true);
                    newEnumeration.Sort((x, y) => sorter.Compare(x.Label, y.Label));
                    if (!field.IsRequired && !(field is ComboMultiSelectField))
                    {
                        // Optional single-select fields get an empty entry with a null value so
                        // the user can clear the choice; it is inserted after sorting so it stays
                        // first.
                        newEnumeration.Insert(0, WelriVio.UI.Observables.SelectableItem<object>.Create<object>(string.Empty, null));
                    }
                    selectionField.ItemsSource = newEnumeration;
                }
            }

            var boolField = field as BoolField;
            if (boolField != null && enumeration != null)
            {
                // The first remaining enumeration value defines the false state and the second the
                // true state; if either is missing, that state keeps the field's own label and
                // value.
                var falseValue = enumeration.ElementAtOrDefault(0);
                if (falseValue != null)
                {
                    boolField.FalseLabel = falseValue.Label;
                    boolField.FalseValue = falseValue.Value;
                }
                var trueValue = enumeration.ElementAtOrDefault(1);
                if (trueValue != null)
                {
                    boolField.TrueLabel = trueValue.Label;
                    boolField.TrueValue = trueValue.Value;
                }
            }

            var doubleField = field as DoubleField;
            if (doubleField != null)
            {
                // As in the UI meta model, a column without a precision (MaxLength) has no scale.
                if (metaDataMember.Scale >= 0 && metaDataMember.MaxLength > 0)
                {
                    doubleField.DecimalPlaces = metaDataMember.Scale;
                }
                doubleField.NumberFormat = metaDataMember.NumberFormat;
                // This default applies only when no scale was set and the field had no decimal
                // places already. Currency, decimal and percent formats then show two places,
                // while other formats stay unset.
                if (doubleField.DecimalPlaces == null)
                {
                    switch (doubleField.NumberFormat)
                    {
                        case NumberFormat.Currency:
                        case NumberFormat.Decimal:
                        case NumberFormat.Percentage:
                            doubleField.DecimalPlaces = 2;
                            break;
                    }
                }
            }
        }

        public static string CreateLookupFieldId(string backingFieldId)
        {
            // "Amount" becomes "AmountLookup"; a null id gives just "Lookup", since string
            // concatenation treats null as empty.
            return backingFieldId + "Lookup";
        }
    }
}
