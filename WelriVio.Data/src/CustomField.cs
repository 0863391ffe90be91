using System;
using WelriVio.Database;

namespace WelriVio.Data
{
    /// <summary>
    /// Provides information about client entities and attributes.
    /// </summary>
    /// <remarks>The data is stored at the database.</remarks>
    /// <seealso cref="WelriVio.Database.ICustomField" />
    [Table(System = true, Name = "entity_attribute_meta")]
    [Index(Columns = "TableName, AttributeName",
        Unique = true, Name = "ix_custom_field")]
    public class CustomField : ICustomField
    {
        /// <summary>
        /// Gets or sets the client entity.
        /// </summary>
        [Column(MaxLength = 100, PrimaryKey = true, Name = "entity")]
        public string TableName { get; set; }

        /// <summary>
        /// Gets or sets the attribute name of the field.
        /// </summary>
        [Column(MaxLength = 35, PrimaryKey = true)]
        public string AttributeName { get; set; }

        /// <summary>
        /// Gets a value indicating whether the field is marked as a primary key.
        /// </summary>
        [Column]
        public bool? PrimaryKey { get; set; }

        /// <summary>
        /// Explicit interface members give ICustomField non-nullable values while the stored
        /// columns keep null for an absent value. Here null reads as false, so interface callers
        /// cannot tell a null from an explicit false.
        /// </summary>
        bool ICustomField.PrimaryKey => PrimaryKey ?? false;

        /// <summary>
        /// Gets or sets the data type of the field.
        /// </summary>
        [Column(Name = "datatype")]
        public CustomFieldDataTypes? DataType { get; set; }

        /// <summary>
        /// Gets or sets the mobile data type of the column.
        /// </summary>
        [Column(Name = "mobile_datatype")]
        public string MobileDataType { get; set; }

        /// <summary>
        /// Gives the index of column in the respective table
        /// </summary>
        [Column]
        public int ColumnIndex { get; set; }

        /// <summary>
        /// Gets or sets the data length on DB of the field.
        /// </summary>
        [Column(MaxLength = 30)]
        public string DataLength { get; set; }

        /// <summary>
        /// Gets or sets the type of the default value for the field.
        /// </summary>
        [Column]
        public CustomFieldDefValTypes? DefaultValueType { get; set; }

        /// <summary>
        /// A null default value type is reported as the enum's zero value.
        /// </summary>
        CustomFieldDefValTypes ICustomField.DefaultValueType => DefaultValueType.GetValueOrDefault();

        /// <summary>
        /// Gets or sets the default value for the field.
        /// </summary>
        [Column(MaxLength = 500)]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether the field is mandatory.
        /// </summary>
        [Column]
        public bool Mandatory { get; set; }

        /// <summary>
        /// Gets a value indicating whether the field is insertable.
        /// </summary>
        [Column]
        public bool Insertable { get; set; }

        /// <summary>
        /// Gets a value indicating whether the field is updateable.
        /// </summary>
        [Column]
        public bool Updateable { get; set; }

        /// <summary>
        /// Gets or sets the prompt for the field.
        /// </summary>
        [Column(MaxLength = 4000)]
        public string Prompt { get; set; }

        /// <summary>
        /// Gets or sets the reference to the client logical unit.
        /// </summary>
        [Column(MaxLength = 1000)]
        public string LuReference { get; set; }

        /// <summary>
        /// Gets or sets the enumeration for the field.
        /// </summary>
        [Column(MaxLength = 100)]
        public string Enumeration { get; set; }

        /// <summary>
        /// Gets or sets the UI object for the field.
        /// </summary>
        [Column(MaxLength = 200)]
        public CustomFieldUiObject? UiObject { get; set; }

        /// <summary>
        /// Gets or sets the type of the entity.
        /// </summary>
        [Column]
        public string EntityType { get; set; }

        /// <summary>
        /// Gets or sets the client table name.
        /// </summary>
        /// <value>
        /// The client table name.
        /// </value>
        [Column]
        public string ClientTableName { get; set; }

        /// <summary>
        /// Gets or sets the name of the client column.
        /// </summary>
        /// <value>
        /// The name of the client column.
        /// </value>
        [Column]
        public string ClientColumnName { get; set; }

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>
        /// The name of the column.
        /// </value>
        [Column]
        public string ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the db data type of the column.
        /// </summary>
        /// <value>
        /// The db data type of the column.
        /// </value>
        [Column]
        public string DbDatatype { get; set; }

        /// <summary>
        /// Gets or sets the UiHint to display.
        /// </summary>
        /// <value>
        /// The UiHint to display.
        /// </value>
        [Column]
        public string UiHint { get; set; }

        /// <summary>
        /// ids flags against client astest.attributes
        /// </summary>
        [Column]
        public int? ClientFlags { get; set; }

        /// <summary>
        /// Gets the data precision.
        /// </summary>
        /// <value>
        /// The data precision.
        /// </value>
        [Column]
        public int? DataPrecision { get; set; }

        /// <summary>
        /// Gets the data scale.
        /// </summary>
        /// <value>
        /// The data scale.
        /// </value>
        [Column]
        public int? DataScale { get; set; }
        /// <summary>
        /// A null DataType is reported as the enum's zero value, the same as a stored zero.
        /// </summary>
        CustomFieldDataTypes ICustomField.DataType => DataType.GetValueOrDefault();

        CustomFieldMobileDataType ICustomField.MobileDataType
        {
            get
            {
                // Enum.TryParse is case-sensitive here. On null, empty or unrecognised text it
                // sets the out value to zero and returns false, and that result is ignored. An
                // unknown mobile type therefore reads as the zero member. A numeric string such as
                // "3" parses even when no member has that value.
                Enum.TryParse(MobileDataType, out CustomFieldMobileDataType customFieldMobileDataType);
                return customFieldMobileDataType;
            }
        }

        /// <summary>
        /// A null UiObject is reported as the enum's zero value.
        /// </summary>
        CustomFieldUiObject ICustomField.UiObject => UiObject.GetValueOrDefault();
    }
}
