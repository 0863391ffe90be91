/*
 * Builds localised validation text from field names and values using resource format templates.
 * Each method fills Resources.CannotBeGreaterThan, FieldNamesAddition or FieldNameWithValue, and
 * double values are first passed through DoubleField.FormatDouble so numbers are formatted the way
 * DoubleField formats them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Fields;

namespace Weltador.Mobile.MWorkOrder.Core.Forms
{
    public static class ValidationMessages
    {
        public static string CannotBeGreaterThan(Field fieldA, Field fieldB, bool showValue = false)
        {
            var fieldBName = fieldB.Name;

            // Only the second field's value is ever shown; the first field always appears by name
            // alone.
            if (showValue)
            {
                fieldBName = FieldNameWithValue(fieldB);
            }

            return string.Format(Resources.CannotBeGreaterThan, fieldA.Name, fieldBName);
        }

        public static string CannotBeGreaterThan(Field field, object value)
        {
            if (value is double)
            {
                value = DoubleField.FormatDouble((double)value, null);
            }
            return string.Format(Resources.CannotBeGreaterThan, field.Name, value);
        }

        public static string CannotBeGreaterThan(string a, string b)
        {
            return string.Format(Resources.CannotBeGreaterThan, a, b);
        }


        /// <summary>
        /// Folds the entries left to right: for fields A, B and C it yields Format(Format(A, B), C)
        /// with the FieldNamesAddition template, a single field gives its text unchanged, and no
        /// fields give an empty string.
        /// </summary>
        public static string FieldAddition(IEnumerable<Field> fields)
        {
            var formattedText = string.Empty;

            var fieldsAndValues = fields.Select(x => FieldNameWithValue(x));


            foreach (var text in fieldsAndValues)
            {
                if (string.IsNullOrEmpty(formattedText))
                {
                    formattedText = text;
                }
                else
                {
                    formattedText = string.Format(Resources.FieldNamesAddition, formattedText, text);
                }
            }

            return formattedText;
        }

        public static string FieldNameWithValue(Field field)
        {
            var fieldValue = field.Value;

            // A null value or an empty string falls back to the bare field name, so blank fields
            // are not shown with an empty value.
            if (fieldValue == null || string.Empty.Equals(fieldValue))
            {
                return field.Name;
            }
            else
            {
                if (fieldValue is double)
                {
                    fieldValue = DoubleField.FormatDouble((double)fieldValue, null);
                }
                
                return string.Format(Resources.FieldNameWithValue, field.Name, fieldValue);
            }
        }
    }
}
