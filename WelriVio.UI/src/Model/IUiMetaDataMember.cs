/*
 * Metadata for one table member, giving its label, type, constraints, formats and enumeration.
 * FormBuilder reads these to choose a field class and set its name, requiredness, editability,
 * length and number formatting.
 */
using WelriVio.Database;
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;

namespace WelriVio.UI.Model
{
    /// <summary>
    /// IUiMetaDataMember interface
    /// </summary>
    public interface IUiMetaDataMember
    {
        string DisplayName { get; }
        string Name { get; }
        IEnumerable<SelectableItem<object>> Enumeration { get; }
        Type DataType { get; }
        bool IsRequired { get; }
        bool IsReadOnly { get; }
        bool IsInsertOnly { get; }
        IEnumerable<object> HiddenValues { get; }
        int MaxLength { get; }
        TextFormats TextFormat { get; }
        DateFormats DateFormat { get; }
        NumberFormat NumberFormat { get; }
        ContentType ContentType { get; }
        int? DecimalPlaces { get; }
        /// <summary>
        /// Turns a row path into the path a field binds to and is looked up by.
        /// </summary>
        string GetBindingPath( string rowPath );
    }
}
