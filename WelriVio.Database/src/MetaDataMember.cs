/*
 * Column descriptor that records how one property, field or string-indexer entry of a row type
 * maps to a database column, with its values set once in the constructor. Create returns null for
 * unusable input instead of throwing. The constructor derives several values: primary-key and
 * auto-increment columns count as mandatory, and auto-increment columns count as primary key. The
 * name and CLR type come from the property, else the field, else the explicit arguments, while the
 * column name itself is kept by the ColumnSpec base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using WelriVio.Localization;

namespace WelriVio.Database
{
    /// <summary>
    /// The constructor is protected, so outside a subclass, instances come only from Create.
    /// </summary>
    public class MetaDataMember : ColumnSpec, IMetaDataMember
    {
        public static IMetaDataMember Create(string columnName, string displayName, bool mandatory, bool insertable,
            bool updatable, int maxLength, int scale, FieldInfo storage, PropertyInfo property, bool autoIncrement, bool primaryKey, bool serverPrimaryKey,
            TextFormats textFormat, DateFormats dateFormat, NumberFormat numberFormat,
            IMetaEnumeration enumeration, int index, int? serverIndex, PropertyInfo stringIndexer,
            string propertyName, Type columnType, SyncRule sync, bool isBinary, 
            bool isLongText, bool isReferenceSource)
        {
            // Returns null when the column name is null or empty, when none of property, storage
            // and stringIndexer is given, or when index is negative; no other argument is checked.
            // Example: a column with only a string indexer and index 0 passes.
            if (string.IsNullOrEmpty(columnName) ||
                (property == null && storage == null && stringIndexer == null) ||
                index < 0)
            {
                return null;
            }

            return new MetaDataMember(columnName, displayName, mandatory, insertable, updatable, maxLength, scale,
                storage, property, autoIncrement, primaryKey, serverPrimaryKey, textFormat, dateFormat, numberFormat, enumeration, index, serverIndex,
                stringIndexer, propertyName, columnType, sync, isBinary, isLongText,
                isReferenceSource);
        }

        #region Properties associated with IMetaDataMember

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.PropertyName" />.
        /// </summary>
        public string PropertyName { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.DisplayName" />.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.PrimaryKey" />.
        /// </summary>
        public bool PrimaryKey { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.ServerPrimaryKey" />.
        /// </summary>
        public bool ServerPrimaryKey { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.AutoIncrement" />.
        /// </summary>
        public bool AutoIncrement { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.Property" />.
        /// </summary>
        public PropertyInfo Property { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.Storage" />.
        /// </summary>
        public FieldInfo Storage { get; private set; }
        
        /// <summary>
        ///   Implements <see cref="IMetaDataMember.MaxLength" />.
        /// </summary>
        public int MaxLength { get; private set; }
        /// <summary>
        /// Stored as passed, like MaxLength; Create validates neither.
        /// </summary>
        public int Scale { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.ColumnType" />.
        /// </summary>
        public Type ColumnType { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.TextFormat" />.
        /// </summary>
        public TextFormats TextFormat { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.DateFormat" />.
        /// </summary>
        public DateFormats DateFormat { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.NumberFormat" />.
        /// </summary>
        public NumberFormat NumberFormat { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.Mandatory" />.
        /// </summary>
        public bool Mandatory { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.Insertable" />.
        /// </summary>
        public bool Insertable { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.Updateable" />.
        /// </summary>
        public bool Updateable { get; private set; }

		/// <summary>
		///   Implements <see cref="IMetaDataMember.Enumeration" />.
		/// </summary>
		public IMetaEnumeration Enumeration { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.Index" />.
        /// </summary>
        public int Index { get; private set; }
		
        /// <summary>
        /// Implements <see cref="IMetaDataMember.ServerIndex" />.
        /// </summary>
        public int? ServerIndex { get; private set; }

		/// <summary>
		///   Implements <see cref="IMetaDataMember.StringIndexer" />.
		/// </summary>
		public PropertyInfo StringIndexer { get; private set; }

        /// <summary>
        ///   Implements <see cref="IMetaDataMember.MemberInfo" />.
        /// </summary>
        public MemberInfo MemberInfo
        {
            // Prefers the field over the property, the reverse of the order used for PropertyName
            // and ColumnType. With only a string indexer set, this is null.
            get { return Storage ?? (MemberInfo)Property; }
        }

        /// <summary>
        /// Implements <see cref="IMetaDataMember.Sync" />.
        /// </summary>
        public SyncRule Sync { get; private set; }

        /// <summary>
        /// Implements <see cref="IMetaDataMember.IsBinary" />.
        /// </summary>
        public bool IsBinary { get; }

        /// <summary>
        /// Implements <see cref="IMetaDataMember.IsLongText" />.
        /// </summary>
        public bool IsLongText { get; }

        /// <summary>
        /// Implements <see cref="IMetaDataMember.IsReferenceSource" />.
        /// </summary>
        public bool IsReferenceSource { get; }

        /// <summary>
        /// Implements <see cref="IMetaDataMember.UiObject" />.
        /// </summary>
        public CustomFieldUiObject UiObject { get; }

        #endregion

        /// <summary>
        /// Callers that reach this through Create pass its checks; a subclass calling it directly
        /// does not go through them.
        /// </summary>
        protected MetaDataMember(string columnName, string displayName, bool mandatory, bool insertable, bool updatable,
            int maxLength, int scale, FieldInfo storage, PropertyInfo property, bool autoIncrement, bool primaryKey, bool serverPrimaryKey,
            TextFormats textFormat, DateFormats dateFormat, NumberFormat numberFormat,
            IMetaEnumeration enumeration, int index, int? serverIndex, PropertyInfo stringIndexer, string propertyName, Type columnType,
            SyncRule sync, bool isBinary, bool isLongText, bool isReferenceSource)
            : base(columnName)
        {
            DisplayName = displayName;
            // Example: mandatory false, primaryKey false and autoIncrement true give Mandatory
            // true and PrimaryKey true.
            Mandatory = mandatory || primaryKey || autoIncrement;
            Insertable = insertable;
            Updateable = updatable;
            MaxLength = maxLength;
            Scale = scale;
            Property = property;
            Storage = storage;
            AutoIncrement = autoIncrement;
            PrimaryKey = primaryKey || autoIncrement;
            ServerPrimaryKey = serverPrimaryKey;
            TextFormat = textFormat;
            DateFormat = dateFormat;
            NumberFormat = numberFormat;
            Enumeration = enumeration;
            Index = index;
            // May be null; unlike index, it has no range check.
            ServerIndex = serverIndex;
            StringIndexer = stringIndexer;
            // Property wins over storage, which wins over the propertyName argument. A
            // string-indexer column with neither set takes PropertyName and ColumnType straight
            // from the arguments, and these may be null.
            PropertyName = property != null ? property.Name : storage != null ? storage.Name : propertyName;
            ColumnType = property != null ? property.PropertyType : storage != null ? storage.FieldType : columnType;
            Sync = sync;
            IsBinary = isBinary;
            IsLongText = isLongText;
            IsReferenceSource = isReferenceSource;
        }

        /// <summary>
        /// Example: a column named Id prints as "Column: Id".
        /// </summary>
        public override string ToString()
        {
            return "Column: " + ColumnName;
        }
    }
}
