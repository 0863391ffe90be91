/*
 * Turns a boolean into display text, using labels taken from a field definition or passed in
 * directly, and falls back to the localized Yes and No strings when a label is null or empty; any
 * non-boolean value, including null, goes to the ordinal formatter instead.
 */
using WelriVio.Localization;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility.Formatters;
using System;

namespace WelriVio.AppData.Formatters
{
    internal sealed class BooleanFormatter : IValueFormatter
    {
        private readonly string _trueLabel;
        private readonly string _falseLabel;

        public BooleanFormatter(CpiField fieldDef)
        {
            if (fieldDef == null)
            {
                throw new ArgumentNullException("fieldDef");
            }

            _trueLabel = fieldDef.TrueLabel;
            _falseLabel = fieldDef.FalseLabel;
        }

        /// <summary>
        /// There is no null check here: null labels are allowed and simply select the localized
        /// defaults at format time.
        /// </summary>
        public BooleanFormatter(string trueLabel, string falseLabel)
        {
            _trueLabel = trueLabel;
            _falseLabel = falseLabel;
        }

        public string Format(object value)
        {
            if (value is bool)
            {
                bool bValue = (bool)value;
                if (bValue)
                {
                    return !string.IsNullOrEmpty(_trueLabel) ? _trueLabel : Strings.Yes;
                }
                else
                {
                    return !string.IsNullOrEmpty(_falseLabel) ? _falseLabel : Strings.No;
                }
            }

            return OrdinalValueFormatter.Instance.Format(value);
        }
    }
}
