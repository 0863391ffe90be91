using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WelriVio.Database;
using WelriVio.Localization;
using WelriVio.Utility;
using TypeCode = WelriVio.Utility.TypeCode;

namespace WelriVio.Data
{
   /// <summary>
   /// The extension of <see cref="MappingSource"/>, allowing for metadata from attributes.
   /// </summary>
   public class AttributeMappingSource : MappingSource
   {
      #region Fields

      private ISystemData m_systemData;
      private ILogger m_logger;
      private IDictionary<Type, NamingConvention> m_enumConventions;
      private IDictionary<object, string> m_enumServerNames;
      private IEnumerable<ColumnSyncRuleAttribute> m_syncRules;
      private IEnumerable<ColumnNameAttribute> m_columnNames;
      private IModelDisplayNameProvider m_displayNames;

      #endregion

      #region Ctor

      /// <summary>
      /// Main constructor.
      /// </summary>
      /// <param name="systemData">Instance implementing the <see cref="ISystemData"/> interface (may be null).</param>
      /// <param name="logger">Instance used to log messages (may be null).</param>
      /// <param name="enumAttributeClass"><see cref="Type"/> definition that contains enum attributes.
      /// Must be a class with custom attributes derived from <see cref="EnumServerValueAttribute"/> (optional).</param>
      public AttributeMappingSource(ISystemData systemData, ILogger logger, Type enumAttributeClass)
      {
         m_systemData = systemData;
         m_logger = logger;
         if (enumAttributeClass != null)
         {
            TypeInfo enumTypeInfo = enumAttributeClass.GetTypeInfo();
            m_enumConventions = enumTypeInfo.GetCustomAttributes<EnumServerNamingAttribute>()
               .Where(x => x.EnumType != null)
               .ToSafeDictionary(k => k.EnumType, v => v.Convention);
            m_enumServerNames = enumTypeInfo.GetCustomAttributes<EnumServerValueAttribute>()
               .Where(x => !String.IsNullOrEmpty(x.ServerName))
               .ToSafeDictionary(k => k.EnumValue, v => v.ServerName);
            m_syncRules = enumTypeInfo.GetCustomAttributes<ColumnSyncRuleAttribute>()
               .Where(x => x.RowType != null && !String.IsNullOrEmpty(x.PropertyName))
               .ToArray();
            m_columnNames = enumTypeInfo.GetCustomAttributes<ColumnNameAttribute>()
               .Where(x => x.RowType != null && !String.IsNullOrEmpty(x.PropertyName) && !String.IsNullOrEmpty(x.ColumnName))
               .ToArray();
         }
      }

      /// <summary>
      /// As the main constructor; the display names of tables, columns and enumeration values come
      /// from displayNames (may be null).
      /// </summary>
      public AttributeMappingSource(ISystemData systemData, ILogger logger, Type enumAttributeClass, IModelDisplayNameProvider displayNames)
         : this(systemData, logger, enumAttributeClass)
      {
         m_displayNames = displayNames;
      }

      #endregion

      #region Properties

      /// <inherited/>
      public override ISystemData SystemData { get { return m_systemData; } }

      #endregion

      #region Public Methods

      /// <inherited/>
      protected override IMetaModel CreateModel(Type dataContextType)
      {
         if (dataContextType != null && typeof(DataContextBase).GetTypeInfo().IsAssignableFrom(dataContextType.GetTypeInfo()))
            return new AttributeMetaModel(dataContextType, this);
         return null;
      }

      /// <inherited/>
      protected override IMetaEnumeration CreateEnumeration(Type enumType)
      {
         if (enumType != null && enumType.GetTypeInfo().IsEnum)
            return MetaEnumeration.Create(enumType, GetEnumValues(enumType));
         return null;
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Determines the name of a row-type table.
      /// </summary>
      /// <param name="rowType">Row-Type.</param>
      /// <param name="table">Table attribute associated with the <paramref name="rowType"/>.</param>
      /// <returns>Table name to use.</returns>
      private static string GetRowTypeTableName(Type rowType, TableAttribute table)
      {
         // The "Row" suffix is removed before converting, so a type named OrderLineRow with no
         // explicit name maps to something like order_line, following the ToLowerCaseUnderscore
         // conversion.
         string typeName = rowType.Name.RemoveSuffix("Row");
         string tableName = table.Name;
         if (String.IsNullOrEmpty(tableName))
            tableName = typeName.ToLowerCaseUnderscore();
         return tableName;
      }

      /// <summary>
      /// Creates a dictionary of row-type table names and types from the properties of a DataContext type.
      /// </summary>
      /// <param name="contextType">DataContext custom type.</param>
      /// <returns>Dictionary of table names and row-type table types</returns>
      private IDictionary<string, Type> GetRowTypes(Type contextType)
      {
         if (contextType == null)
            throw new ArgumentNullException("contextType");
         IDictionary<string, Type> tableTypes = new Dictionary<string, Type>();
         foreach (PropertyInfo prop in contextType.GetRuntimeProperties())
         {
            Type rowType = TypeHelper.FindElementType(prop.PropertyType);
            if (rowType == null)
               continue;
            TableAttribute tableAttr = rowType.GetTypeInfo().GetCustomAttribute<TableAttribute>();
            if (tableAttr == null)
               continue;
            // Only properties typed as Table<T> of a row type, or something assignable to it,
            // count; other collections of row types are ignored.
            if (!typeof(Table<>).MakeGenericType(rowType).GetTypeInfo().IsAssignableFrom(prop.PropertyType.GetTypeInfo()))
               continue;
            string tableName = GetRowTypeTableName(rowType, tableAttr);
            // If two properties resolve to the same table name, the last one seen wins silently.
            tableTypes[tableName] = rowType;
         }
         if (!tableTypes.Any())
            m_logger.Warning(Strings.NoTablesInDataContext, contextType.FullName);
         return tableTypes;
      }

      /// <summary>
      /// Creates a metatable from a RowType definition, using attributes.
      /// </summary>
      /// <param name="rowType">Row type definition.</param>
      /// <param name="model">Data model, contextmust already be set.</param>
      /// <returns>Metatable, or null if it could not be created.</returns>
      /// <remarks>The RowType must be an assignment-compatible with <see cref="DataRowBase"/>.</remarks>
      private IMetaTable GetMetaTable(Type rowType, IMetaModel model)
      {
         if (rowType == null)
            throw new ArgumentNullException("rowType");
         if (model == null)
            throw new ArgumentNullException("model");
         // Validate attributes.
         IMetaTable table = null;
         TypeInfo rowInfo = rowType.GetTypeInfo();
         TableAttribute tableAttr = rowInfo.GetCustomAttribute<TableAttribute>();
         if (tableAttr != null)
         {
            string tableName = GetRowTypeTableName(rowType, tableAttr);
            MetaTableClass tableClass = tableAttr.Class;
            IEnumerable<IMetaDataMember> columns = Columns(rowType);
            // One null member anywhere rejects the whole table rather than skipping that column.
            if (columns != null && columns.Any() && !columns.Any(x => x == null))
            {
               int autoIncrementCount = columns.Count(x => x.AutoIncrement);
               int primaryKeyCount = columns.Count(x => x.PrimaryKey);
               if (autoIncrementCount <= 1)
               {
                  // More than one auto-increment column is refused, and an auto-increment column
                  // must then be the only primary key. Auto-increment implies primary key, so a
                  // count of 1 means the auto-increment column is itself that key.
                  if (autoIncrementCount == 0 || primaryKeyCount == 1)
                  {
                     IEnumerable<IMetaIndex> indexes = GetIndexes(rowInfo, tableName, columns);
                     // Materialised once here, after the index lookup, so the table keeps a fixed
                     // array instead of re-running the enumeration.
                     columns = columns.ToArray();
                     table = MetaTable.Create(tableName, EntityDisplayName(rowType), tableClass, TableImplementation.Physical, model, rowType,
                        columns, indexes, null, null);
                  }
                  else
                     m_logger.Warning(Strings.AutoIncrementNotSolePrimaryKey, rowType.FullName);
               }
               else
                  m_logger.Warning(Strings.TooManyAutoIncrementColumns, rowType.FullName);
            }
            else
               m_logger.Warning(Strings.NoColumnsForRowType, rowType.FullName);
         }
         else
            m_logger.Warning(Strings.InvalidRowType, rowType.FullName);

         return table;
      }

      /// <summary>
      /// Retrieves the metadata for a RowType's columns.
      /// </summary>
      /// <param name="rowType">Type to examine.</param>
      /// <returns>Column metadata.</returns>
      private IEnumerable<IMetaDataMember> Columns(Type rowType)
      {
         if (rowType == null)
            throw new ArgumentNullException("rowType");
         IList<IMetaDataMember> columns = new List<IMetaDataMember>();
         // The return value is discarded; this only runs the property lookup for "Item".
         TypeHelper.GetPropertyInfo(rowType, "Item");

         // We want the database to win, retrieve all active sync rules.
         IDictionary<string, SyncRule> syncRules = m_syncRules != null ?
            m_syncRules.Where(x => x.RowType == rowType)
               .ToSafeDictionary(k => k.PropertyName, v => v.Sync) : null;
         IDictionary<string, string> columnNames = m_columnNames != null ?
            m_columnNames.Where(x => x.RowType == rowType)
               .ToSafeDictionary(k => k.PropertyName, v => v.ColumnName) : null;
         Columns(rowType, columns, 0, syncRules, columnNames);
         return columns.AsEnumerable();
      }

      /// <summary>
      /// Retrieves the metadata for a RowType's columns.
      /// </summary>
      /// <param name="rowType">Type to map.</param>
      /// <param name="result">Columns retrieved thus far.</param>
      /// <param name="startIndex">Staring index of the properties to look at.</param>
      /// <param name="syncRules">Sync rules to use - optional.</param>
      /// <param name="columnNames">Column names to use - optional.</param>
      /// <returns>New column index.</returns>
      private int Columns(Type rowType, ICollection<IMetaDataMember> result, int startIndex, IDictionary<string, SyncRule> syncRules, IDictionary<string, string> columnNames)
      {
         TypeInfo rowInfo = rowType.GetTypeInfo();
         Type baseType = rowInfo.BaseType;
         int retVal = startIndex;
         // Defer inherited properties (if this is one...)
         if (baseType != null)
            retVal = Columns(baseType, result, retVal, syncRules, columnNames);
         // Add our own ones (if anv)
         foreach (PropertyInfo prop in rowInfo.DeclaredProperties)
         {
            // The attribute is looked up with inherit set to true, so an override that drops the
            // attribute still inherits the base declaration's column settings.
            ColumnAttribute ca = prop.GetCustomAttribute<ColumnAttribute>(true);
            if (ca == null)
               continue;
            string propertyName = prop.Name;
            Type propertyType = prop.PropertyType;
            Type nonNullType = TypeHelper.GetNonNullableType(propertyType);
            // Validate the nested type.
            if (TypeHelper.ValidateDbType(nonNullType) == TypeCode.Object)
            {
               m_logger.Warning(Strings.InvalidColumnType, propertyName, propertyType.FullName, rowType.FullName);
               continue;
            }
            string columnName;
            // A configured column-name override takes precedence over the attribute's Name, which
            // in turn takes precedence over the converted property name.
            if (columnNames == null || !columnNames.TryGetValue(propertyName, out columnName))
               columnName = String.IsNullOrEmpty(ca.Name) ? propertyName.ToLowerCaseUnderscore() : ca.Name;
            // Columns with no sync rule default to ClientWins; TryGetValue leaves the default when
            // no rule is found.
            SyncRule sync = SyncRule.ClientWins;
            if (syncRules != null)
               syncRules.TryGetValue(propertyName, out sync);
            // An existing member with the same column name was either created for a base class
            // earlier in this recursion or came from the result list passed in; it is replaced in
            // place rather than duplicated, so a derived class can re-declare a base column.
            IMetaDataMember existingMember = result.FirstOrDefault(x2 => x2.ColumnName == columnName);
            IMetaDataMember m;
            if (existingMember == null)
            {
               m = CreateDataMember(rowType, retVal, prop, ca, propertyName, propertyType, nonNullType, columnName, sync);
               // Only newly created members advance the index; a replaced member keeps the index
               // it already had, so indexes stay dense and follow base-first declaration order.
               retVal++;
            }
            else
            {
               // The old member is removed before the rebuilt one is appended, so a replaced
               // column moves to the end of the list even though its index is unchanged.
               result.Remove(existingMember);
               m = UpdateDataMember(rowType, prop, ca, propertyName, propertyType, nonNullType, columnName, sync, existingMember);
            }
            result.Add(m);
         }
         return retVal;
      }

      /// <summary>
      /// Creates a data member from attributes.
      /// </summary>
      /// <param name="rowType">Row type.</param>
      /// <param name="index">Column index.</param>
      /// <param name="prop">Type property.</param>
      /// <param name="ca">Column type attribute.</param>
      /// <param name="propertyName">Property name in type.</param>
      /// <param name="propertyType">Property type.</param>
      /// <param name="nonNullType">Non-null variation of the property type.</param>
      /// <param name="columnName">Column name.</param>
      /// <param name="sync">Synchronization rule.</param>
      /// <returns>Metadata for the data member.</returns>
      private IMetaDataMember CreateDataMember(Type rowType, int index, PropertyInfo prop, ColumnAttribute ca,
         string propertyName, Type propertyType, Type nonNullType, string columnName, SyncRule sync)
      {
         bool mandatory = ColumnIsMandatory(ca, propertyType);
         bool insertable = ca.Insertable;
         bool updateable = ca.Updateable;
         int maxLength = ca.MaxLength;
         int scale = ca.Scale;
         FieldInfo fi = ValidateStorage(rowType, ca.Storage, propertyName, propertyType);
         bool autoIncrement = ValidateAutoIncrement(rowType, ca.AutoIncrement, propertyName, propertyType);
         // Auto-increment alone makes a column a primary key, whereas a declared primary key only
         // counts when the column is mandatory.
         bool primaryKey = (mandatory && ca.PrimaryKey) || autoIncrement;
         // A primary key on an optional column is dropped with a warning instead of failing the
         // table.
         if (ca.PrimaryKey && !mandatory)
            m_logger.Warning(Strings.InvalidPrimaryKey, propertyName, rowType.FullName);
         TextFormats textFormat = ca.TextFormat;
         DateFormats dateFormat = ca.DateFormat;
         NumberFormat numberFormat = ca.NumberFormat;
         IMetaEnumeration enumeration = nonNullType.GetTypeInfo().IsEnum ? GetEnumeration(nonNullType) : null;
         // We can't specify a property index, setter or type-of.
         return MetaDataMember.Create(columnName, AttributeDisplayName(rowType, propertyName), mandatory, insertable, updateable, maxLength, scale, fi, prop,
            autoIncrement, primaryKey, ca.ServerPrimaryKey, textFormat, dateFormat, numberFormat, enumeration, index, null,
            null, null, null, sync, false, false, false);
      }

      /// <summary>
      /// Updates data member with attributes.
      /// </summary>
      /// <param name="rowType">Row type.</param>
      /// <param name="prop">Type property.</param>
      /// <param name="ca">Column type attribute.</param>
      /// <param name="propertyName">Property name in type.</param>
      /// <param name="propertyType">Property type.</param>
      /// <param name="nonNullType">Non-null variation of the property type.</param>
      /// <param name="columnName">Column name.</param>
      /// <param name="sync">Synchronization rule.</param>
      /// <param name="existingMember">Existing member from query.</param>
      /// <returns>Metadata for the data member.</returns>
      private IMetaDataMember UpdateDataMember(Type rowType, PropertyInfo prop, ColumnAttribute ca,
         string propertyName, Type propertyType, Type nonNullType, string columnName, SyncRule sync, IMetaDataMember existingMember)
      {
         FieldInfo fi = ValidateStorage(rowType, ca.Storage, propertyName, propertyType);
         // Throws rather than logs: a server column whose type the client cannot hold is treated
         // as fatal, while most other attribute problems only produce warnings. If ValidateStorage
         // returned null because the storage field is missing or mistyped, the check is skipped.
         if (fi != null)
            ValidateClientTypeMatchesServerType(rowType, fi, propertyName, existingMember.ColumnType);
         // Enumerations are not well-handled by the server, so we want to take the client representation if given.
         IMetaEnumeration originalEnum = existingMember.Enumeration;
         IMetaEnumeration enumeration = nonNullType.GetTypeInfo().IsEnum ? UpdateEnumeration(nonNullType, originalEnum) : originalEnum;
         // We can't specify a property index, setter or type-of.
         return MetaDataMember.Create(columnName, existingMember.DisplayName, existingMember.Mandatory, existingMember.Insertable,
            existingMember.Updateable, existingMember.MaxLength, existingMember.Scale, fi, prop,
            existingMember.AutoIncrement, existingMember.PrimaryKey, existingMember.ServerPrimaryKey, existingMember.TextFormat,
            existingMember.DateFormat, existingMember.NumberFormat, enumeration, existingMember.Index, existingMember.ServerIndex,
            null, null, null, sync, false, false, false);
      }

      /// <summary>
      /// Ensures that the client-type of the field is in accordance to what the server is reporting.
      /// </summary>
      /// <param name="rowType">Row-Type.</param>
      /// <param name="fi">Field being inspected.</param>
      /// <param name="propertyName">Row-Type field name.</param>
      /// <param name="serverType">Type of the field.</param>
      private static void ValidateClientTypeMatchesServerType(Type rowType, FieldInfo fi, string propertyName, Type serverType)
      {
         Type clientType = TypeHelper.GetNonNullableType(fi.FieldType);
         bool sameType = clientType == TypeHelper.GetNonNullableType(serverType);
         // The server may report enumerations and booleans as strings; these two pairings are
         // accepted in addition to an exact match of the non-nullable types.
         bool isClientEnum = clientType.GetTypeInfo().IsEnum && serverType == typeof(string);
         bool isBoolean = clientType == typeof(bool) && serverType == typeof(string);
         if (!sameType && !isClientEnum && !isBoolean)
            throw new InvalidOperationException(String.Format(Strings.Culture, Strings.ColumnTypeMismatch,
               rowType.FullName, propertyName, fi.FieldType.FullName, serverType.FullName));
      }

      /// <summary>
      /// Validates is a column is mandatory or not.
      /// </summary>
      /// <param name="ca">Column attribute.</param>
      /// <param name="propertyType">Type of the property.</param>
      /// <returns>True if mandatory, false otherwise.</returns>
      private static bool ColumnIsMandatory(ColumnAttribute ca, Type propertyType)
      {
         bool mandatory;
         TypeInfo propertyInfo = propertyType.GetTypeInfo();
         // Nullable<T> is never mandatory and any other value type is always mandatory, whatever
         // the attribute says; only reference types honour Mandatory or PrimaryKey.
         if (propertyInfo.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
            mandatory = false;
         else if (propertyInfo.IsValueType)
            mandatory = true;
         else
            mandatory = ca.Mandatory || ca.PrimaryKey;
         return mandatory;
      }

      /// <summary>
      /// Validates if a property is declared auto-increment.
      /// </summary>
      /// <param name="rowType">Row-type of the item.</param>
      /// <param name="autoIncrement">Value to inspect (usually from an attribute).</param>
      /// <param name="propertyName">Property name.</param>
      /// <param name="propertyType">Type of the property.</param>
      /// <returns>True if the value is valid for an auto-increment value, false otherwise.</returns>
      private bool ValidateAutoIncrement(Type rowType, bool autoIncrement, string propertyName, Type propertyType)
      {
         // The exact property type is compared, so int? or long? properties are rejected for
         // auto-increment.
         bool result = autoIncrement && (propertyType == typeof(Int64) || propertyType == typeof(Int32));
         if (autoIncrement && !result)
            m_logger.Warning(Strings.InvalidAutoIncrement, propertyName, rowType.FullName);
         return result;
      }


      /// <summary>
      /// Validates the storage field.
      /// </summary>
      /// <param name="rowType">Row-type of the item.</param>
      /// <param name="storage">Field name.</param>
      /// <param name="propertyName">The associated property name to the field.</param>
      /// <param name="propertyType">Type of the property.</param>
      /// <returns>Storage field, or null if it is missing or invalid.</returns>
      private FieldInfo ValidateStorage(Type rowType, string storage, string propertyName, Type propertyType)
      {
         FieldInfo result = null;
         if (!String.IsNullOrEmpty(storage))
         {
            result = TypeHelper.GetField(rowType, storage);
            if (result != null)
            {
               // The storage field must have exactly the property's type; a nullable field behind
               // a non-nullable property, for example, is rejected and the member gets no storage
               // field.
               if (result.FieldType != propertyType)
               {
                  result = null;
                  m_logger.Warning(Strings.StorageTypeMismatch, storage, propertyName, rowType.FullName);
               }
            }
            else
               m_logger.Warning(Strings.StorageNotFound, storage, propertyName, rowType.FullName);
         }
         return result;
      }

      #region Display Names

      private string EntityDisplayName(Type rowType)
      {
         string displayName = null;
         return m_displayNames != null && m_displayNames.TryGetEntityDisplayName(rowType, out displayName) ? displayName : null;
      }

      private string AttributeDisplayName(Type rowType, string propertyName)
      {
         string displayName = null;
         return m_displayNames != null && m_displayNames.TryGetEntityAttributeDisplayName(rowType, propertyName, out displayName) ? displayName : null;
      }

      private string EnumDisplayName(Type enumType, object value)
      {
         string displayName = null;
         return m_displayNames != null && m_displayNames.TryGetEnumerationDisplayName(enumType, value, out displayName) ? displayName : null;
      }

      #endregion

      #region Member Handling Methods

      /// <summary>
      /// For a given type and a set of columns, find indexes.
      /// </summary>
      /// <param name="rowInfo">TypeInfo instance to inspect.</param>
      /// <param name="tableName">Database name of the table these members relate to.</param>
      /// <param name="columns">Columns belonging the type (must not be null).</param>
      /// <returns>Null (no indexes), or a list of indexes.</returns>
      private IEnumerable<IMetaIndex> GetIndexes(TypeInfo rowInfo, string tableName, IEnumerable<IMetaDataMember> columns)
      {
         if (rowInfo == null)
            throw new ArgumentNullException("rowInfo");
         if (String.IsNullOrEmpty(tableName))
            throw new ArgumentNullException("tableName");
         if (columns == null)
            throw new ArgumentNullException("columns");

         ICollection<IMetaIndex> result = new List<IMetaIndex>();
         int idxIndex = 0;
         IEnumerable<IndexAttribute> indexes = rowInfo.GetCustomAttributes<IndexAttribute>(true);
         if (indexes != null)
         {
            foreach (IndexAttribute index in indexes.Where(x => x != null))
            {
               string idxName = index.Name;
               bool unique = index.Unique;
               if (String.IsNullOrEmpty(idxName))
               {
                  // The counter only advances for unnamed indexes, so with one named index and two
                  // unnamed ones on table "order" the generated names are ix_order_1 and
                  // ix_order_2. Unique indexes use the uq_ prefix instead.
                  ++idxIndex;
                  idxName = (unique ? "uq_" : "ix_") + tableName + "_" + ObjectConverter.ToString(idxIndex);
               }
               IEnumerable<IMetaDataMember> members = columns.GetMembersForProperties(index.Columns, rowInfo.FullName, m_logger);
               if (members != null && members.Any())
               {
                  if (!members.Any(x => x == null))
                  {
                     result.Add(MetaIndex.Create(idxName, members, unique));
                     continue;
                  }
               }
               m_logger.Warning(Strings.InvalidColumnsForIndex, idxName, rowInfo.FullName);
            }
         }
         // ServerPrimaryKey columns that have no index?
         IMetaDataMember[] serverKeyColumns = columns.Where(x => x.ServerPrimaryKey).ToArray();
         // A unique index is added for the server key only when no index already covers exactly
         // that column set. Matching compares counts and set difference, so column order does not
         // matter.
         if (serverKeyColumns.Length > 0 && !result.Any(x => x.Columns.Count() == serverKeyColumns.Length &&
            !x.Columns.Except(serverKeyColumns).Any()))
         {
            ++idxIndex;
            // This shares the counter with unnamed attribute indexes; after two of them, the
            // generated name is uq_order_3.
            string idxName = "uq_" + tableName + "_" + ObjectConverter.ToString(idxIndex);
            result.Add(MetaIndex.Create(idxName, serverKeyColumns, true));
         }
         // Returns null rather than an empty sequence when there are no indexes.
         return result.Any() ? result.AsEnumerable() : null;
      }

      #endregion

      #region Enum Handling

      /// <summary>
      /// Retrieves the values of an enumeration, together with their associated server names.
      /// </summary>
      /// <param name="enumType"><see cref="Type"/> for an enumeration type.</param>
      /// <returns>.Collection of enumeration values, with associated server names.</returns>
      private IEnumerable<IMetaEnumValue> GetEnumValues(Type enumType)
      {
         if (enumType == null)
            throw new ArgumentNullException("enumType");
         ICollection<IMetaEnumValue> result = null;
         TypeInfo enumInfo = enumType.GetTypeInfo();
         if (enumType != null && enumInfo != null && enumInfo.IsEnum)
         {
            NamingConvention convention = GetConvention(enumType);
            result = new List<IMetaEnumValue>();
            // Enum.GetValues yields one entry per distinct value. An enum name that aliases the
            // same value shares a server name, because ToString picks just one of the names.
            foreach (object enumValue in Enum.GetValues(enumType))
            {
               string serverName = GetServerValue(enumInfo, enumValue, convention);
               result.Add(MetaEnumValue.Create(serverName, EnumDisplayName(enumType, enumValue), enumValue, false));
            }
         }
         else
            m_logger.Warning(Strings.InvalidEnumType, enumType.FullName);
         // If enumType is not an enum, result stays null and AsEnumerable returns null, so the
         // caller receives null.
         return result.AsEnumerable();
      }

      /// <summary>
      /// Retrieves the naming convention for the given enum type.
      /// </summary>
      /// <param name="enumType">Type of the enum to examine.</param>
      /// <returns>Naming convention.</returns>
      private NamingConvention GetConvention(Type enumType)
      {
         NamingConvention convention;
         // The conventions registered on the attribute class take precedence over a ServerNaming
         // attribute on the enum itself; UpperCaseUnderscore is the fallback.
         if (m_enumConventions != null && m_enumConventions.TryGetValue(enumType, out convention))
            return convention;
         ServerNamingAttribute serverNaming = enumType.GetTypeInfo().GetCustomAttribute<ServerNamingAttribute>();
         if (serverNaming != null)
            return serverNaming.Convention;
         return NamingConvention.UpperCaseUnderscore;
      }

      /// <summary>
      /// Retrieves the server value for an enum.
      /// </summary>
      /// <param name="enumInfo">Type info for the enum.</param>
      /// <param name="enumValue">Value of the enum to examine.</param>
      /// <param name="convention">Application convention to use.</param>
      /// <returns>Server value to use.</returns>
      private string GetServerValue(TypeInfo enumInfo, object enumValue, NamingConvention convention)
      {
         string serverValue;
         // The lookup key is the boxed enum value, so a match needs both the same enum type and
         // the same value.
         if (m_enumServerNames != null && m_enumServerNames.TryGetValue(enumValue, out serverValue))
            return serverValue;
         string enumValueName = enumValue.ToString();
         // GetDeclaredField returns null for a combined flags value or an undeclared numeric
         // value, and this line then dereferences it.
         ServerValueAttribute serverValueAttr = enumInfo.GetDeclaredField(enumValueName).GetCustomAttribute<ServerValueAttribute>();
         if (serverValueAttr != null)
         {
            if (!String.IsNullOrEmpty(serverValueAttr.Name))
               return serverValueAttr.Name;
            // An empty ServerValue name is only logged; the naming convention is used instead.
            m_logger.Warning(Strings.InvalidServerValue, enumInfo.FullName);
         }
         return convention.Convert(enumValueName);
      }

      #endregion

      #endregion
      #region Types

      private class AttributeMetaModel : MetaModel
      {
         #region Fields

         private AttributeMappingSource _source;
         private IDictionary<string, Type> _tableTypes;
         private IDictionary<Type, string> _typeTables;

         #endregion

         #region Ctor

         public AttributeMetaModel(Type contextType, AttributeMappingSource source) : base(contextType)
         {
            if (source == null)
               throw new ArgumentNullException("source");
            _source = source;
         }

         #endregion

         #region Properties

         public override MappingSource Source { get { return _source; } }

         #endregion

         #region Public Methods

         protected override IMetaTable CreateTable(string tableName)
         {
            SetupTableNames();
            Type rowType;
            if (_tableTypes.TryGetValue(tableName, out rowType))
               return _source.GetMetaTable(rowType, this);
            return null;
         }

         public override IEnumerable<string> GetTableNames()
         {
            SetupTableNames();
            return _tableTypes.Keys.ToArray();
         }

         public override string GetTableName(Type rowType)
         {
            SetupTableNames();
            string tableName;
            if (_typeTables.TryGetValue(rowType, out tableName))
               return tableName;
            return null;
         }

         protected override IEnumerable<IMetaRelation> CreateRelations(IMetaTable table)
         {
            TypeInfo rowInfo = table.RowType.GetTypeInfo();
            List<IMetaRelation> result = new List<IMetaRelation>();

            // Extract any ObjConnection attributes.
            foreach (ObjConnectionAttribute objConnection in (rowInfo.GetCustomAttributes<ObjConnectionAttribute>()))
            {
               IMetaRelation relation = ObjConnectionRelation.Create(table, objConnection.LuNameColumn, objConnection.KeyRefColumn, null);
               // Create returns null when a column is not found, and that null is still added to
               // the list; the ?. here guards result, not relation.
               result?.Add(relation);
            }

            // Extract any relationships.
            foreach (RelationAttribute relAttr in rowInfo.GetCustomAttributes<RelationAttribute>())
            {
               // Relations to a row type that has no table in this model are skipped without a
               // warning.
               IMetaTable relTable = GetTable(relAttr.ReferencedRowType);
               if (relTable != null)
               {
                  IMetaRelation relation = ReferenceRelation.Create(table, relTable, relAttr.Columns, relAttr.ReferencedColumns, null);
                  result?.Add(relation);
               }
            }
            return result.ToArray();
         }

         #endregion

         #region Private methods

         private void SetupTableNames()
         {
            // Both maps are built lazily on first use and then reused; nothing here rebuilds them
            // if the context changes.
            if (_tableTypes == null)
            {
               _tableTypes = _source.GetRowTypes(ContextType);
               Dictionary<Type, string> typeTables = new Dictionary<Type, string>();
               foreach (KeyValuePair<string, Type> item in _tableTypes)
                  typeTables[item.Value] = typeTables.ContainsKey(item.Value) ? null : item.Key;
               _typeTables = typeTables;
            }
         }

         #endregion

         #region Relation Implementations

         /// <summary>
         /// Encapsulates an ObjConnection relationship.
         /// </summary>
         private sealed class ObjConnectionRelation : IMetaRelation
         {
            #region Ctor

            public static IMetaRelation Create(IMetaTable table, string luNameColumn, string keyRefColumn, string referenceName)
            {
               if (luNameColumn == null || keyRefColumn == null)
                  return null;
               IMetaDataMember luNameMember = table.FindMemberByPropertyName(luNameColumn);
               IMetaDataMember keyRefMember = table.FindMemberByPropertyName(keyRefColumn);
               if (luNameMember == null || keyRefMember == null)
                  return null;
               return new ObjConnectionRelation(table, luNameMember, keyRefMember, referenceName);
            }

            private ObjConnectionRelation(IMetaTable table, IMetaDataMember luNameMember, IMetaDataMember keyRefMember,
               string referenceName)
            {
               Table = table;
               Columns = new[] { luNameMember, keyRefMember };
               ReferenceName = referenceName;
            }

            #endregion

            #region Properties

            /// <inherited/>
            public RelationType RelationType { get { return RelationType.ObjRef; } }

            /// <inherited/>
            public IMetaTable Table { get; }

            /// <inherited/>
            public IEnumerable<IMetaDataMember> Columns { get; }

            /// <inherited/>
            public IMetaTable ReferencedTable { get; }

            /// <inherited/>
            public IEnumerable<IMetaDataMember> ReferencedColumns { get; }

            /// <inherited/>
            public string ReferenceName { get; }

            #endregion
         }

         /// <summary>
         /// A reference-relation uses foreign-key constraints and indexes underneath (a "ForeignKey" column set).
         /// For <i>parent</i> to <i>child</i>, the <i>parent</i> table contains the "ReferencedColumns" and the <i>child</i> contains the
         /// "Columns" set that essentially references these.
         /// </summary>
         private sealed class ReferenceRelation : IMetaRelation
         {
            #region Ctor

            public static IMetaRelation Create(IMetaTable table, IMetaTable referencedTable, string columns, string referencedColumns, string referenceName)
            {
               // Column lists of different lengths, or unresolved columns, make Create return
               // null, and that null is not filtered out before it is added.
               IMetaDataMember[] tableCols = table.DataMembers.GetMembersForProperties(columns, null, null)?.ToArray();
               IMetaDataMember[] referencedTableCols = referencedTable.DataMembers.GetMembersForProperties(referencedColumns, null, null)?.ToArray();
               if (tableCols == null || referencedTableCols == null || tableCols.Length != referencedTableCols.Length)
                  return null;
               return new ReferenceRelation(table, tableCols, referencedTable, referencedTableCols, referenceName);
            }

            private ReferenceRelation(IMetaTable table, IEnumerable<IMetaDataMember> columns, IMetaTable referencedTable,
               IEnumerable<IMetaDataMember> referencedColumns, string referenceName)
            {
               Table = table;
               Columns = columns;
               ReferencedTable = referencedTable;
               ReferencedColumns = referencedColumns;
               ReferenceName = referenceName;
            }

            #endregion

            #region Properties

            /// <inherited/>
            public RelationType RelationType { get { return RelationType.Association; } }

            /// <inherited/>
            public IMetaTable Table { get; }

            /// <inherited/>
            public IEnumerable<IMetaDataMember> Columns { get; }

            /// <inherited/>
            public IMetaTable ReferencedTable { get; }

            /// <inherited/>
            public IEnumerable<IMetaDataMember> ReferencedColumns { get; }

            /// <inherited/>
            public string ReferenceName { get; }

            #endregion

            #region Public Methods

            /// <inherited/>
            public override string ToString()
            {
               string left = String.Join(", ", Columns.Select(x => x.ColumnName));
               string right = String.Join(", ", ReferencedColumns.Select(x => x.ColumnName));
               return String.Format("{0}: {1} ({2}) => {3} ({4})", RelationType, Table.TableName, left, ReferencedTable.TableName, right);
            }

            #endregion
         }

         #endregion
      }

      #endregion
   }
}
