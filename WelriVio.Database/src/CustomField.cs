namespace WelriVio.Database
{
    /// <summary>
    /// Specifies the UI widget assignment for the column.
    /// </summary>
    public enum CustomFieldUiObject
    {
        /// <summary>
        /// Default is zero, so an unassigned widget falls back to the standard control for the
        /// type.
        /// </summary>
        Default = 0,
        Checkbox = 1,
        CheckboxReversed = 2,
        Combobox = 3,
        Multiline = 4,
        Multiselection = 5,
        LinkField = 6,
        Select = Combobox,
        MultiSelect = Multiselection,
        Link = LinkField
    }
    /// <summary>
    /// Says how DefaultValue is to be read; NoDefaultValue is zero, so an unset field means no
    /// default.
    /// </summary>
    public enum CustomFieldDefValTypes
    {
        NoDefaultValue = 0,
        Static = 1,
        Csv = 2,
        Expression = 3,
        EnumerationValue = 4
    }
    /// <summary>
    /// Specifies a metadata definition for a column to be added to a table.
    /// </summary>
    public interface ICustomField {
        /// <summary>
        /// Name of the table or view to add the column to.
        /// </summary>
        string TableName { get; }
        /// <summary>
        /// Name of the column to be added.
        /// </summary>
        string AttributeName { get; }
        /// <summary>
        /// The column's data type.
        /// </summary>
        CustomFieldDataTypes DataType { get; }
        /// <summary>
        /// Separate from DataType, which follows the metadata constants; this one describes the
        /// type on the mobile side.
        /// </summary>
        CustomFieldMobileDataType MobileDataType { get; }
        CustomFieldUiObject UiObject { get; }
        /// <summary>
        /// The column's data type's length.
        /// </summary>
        string DataLength { get; }
        /// <summary>
        /// Held as a string whatever the data type, to be interpreted according to
        /// DefaultValueType.
        /// </summary>
        string DefaultValue { get; }
        CustomFieldDefValTypes DefaultValueType { get; }
        /// <summary>
        /// Whether the column is mandatory (not nullable).
        /// </summary>
        bool Mandatory { get; }
        /// <summary>
        /// Whether the column value is insertable through the entity.
        /// </summary>
        bool Insertable { get; }
        /// <summary>
        /// Whether the column value is updateable through the entity.
        /// </summary>
        bool Updateable { get; }
        /// <summary>
        /// Display text for the column.
        /// </summary>
        string Prompt { get; }
        /// <summary>
        /// Read as text; the shown code gives no format for these, so callers must agree on one.
        /// </summary>
        string LuReference { get; }
        string Enumeration { get; }
        bool PrimaryKey { get; }
        int ColumnIndex {get;}
    }
}
