/*
 * Routes each name by its prefix before it reaches the record, checking view state ahead of the
 * parent prefix. Writes use the same routing, so a value is written back where it would be read.
 * Formatted reads reuse the raw lookup, and method calls are never resolved here.
 */
using System;
using WelriVio.AppData.Expressions;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// A record as one view of a page sees it. Expressions read the record's attributes by name,
    /// "parent." names from the parent view and "viewstate." names from the page's view state.
    /// </summary>
    public class ViewData : IExpressionValueProvider, IStringExpressionValueProvider
    {
        private const string ParentPrefix = "parent.";

        public PageData PageData { get; }
        public RecordData Record { get; }
        public ViewData Parent { get; set; }
        public bool CanEdit { get; set; } = true;
        public CpiCrudActions CrudActions { get; set; }
        public bool CommandsEnabledOnEmpty { get; set; }

        public ViewData(PageData pageData, RecordData record)
        {
            PageData = pageData;
            Record = record;
        }

        public bool TryGetValue(string propertyName, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            // The view-state prefix is matched case-sensitively, and the full name, prefix
            // included, is passed on; the parent prefix below ignores case.
            if (propertyName.StartsWith(ViewState.ViewStatePrefix, StringComparison.Ordinal))
            {
                return PageData?.ViewState != null && PageData.ViewState.TryGetValue(propertyName, out value);
            }

            if (propertyName.StartsWith(ParentPrefix, StringComparison.OrdinalIgnoreCase))
            {
                // The prefix is stripped before recursing, so "parent.parent.Name" climbs two
                // views. A missing parent gives false and does not fall back to this record.
                return Parent != null && Parent.TryGetValue(propertyName.Substring(ParentPrefix.Length), out value);
            }

            return Record != null && Record.TryGetValue(propertyName, out value);
        }

        public bool TryGetFormattedValue(string propertyName, out string value)
        {
            value = null;
            if (!TryGetValue(propertyName, out var raw))
            {
                return false;
            }

            // Formatting runs only after a successful lookup, so a missing name gives false and a
            // null text.
            value = WelriVio.AppData.Formatters.AttributeFormatter.FormatValue(raw);
            return true;
        }

        public bool TryCallMethod(string methodName, object[] args, out object result)
        {
            // No methods are exposed, so every call reports not found.
            result = null;
            return false;
        }

        public bool Assign(string name, object value)
        {
            if (name != null && name.StartsWith(ViewState.ViewStatePrefix, StringComparison.Ordinal))
            {
                return PageData?.ViewState != null && PageData.ViewState.Assign(name, value);
            }

            if (name != null && name.StartsWith(ParentPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return Parent != null && Parent.Assign(name.Substring(ParentPrefix.Length), value);
            }

            // A null name matches neither prefix and is handed to the record as is.
            return Record != null && Record.Assign(name, value);
        }
    }
}
