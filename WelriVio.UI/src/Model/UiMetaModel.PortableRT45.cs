/*
 * Wraps a database meta model with UI presentation data read from XML, so screens can ask for
 * display names, formats and editing rules per table and column. FromStream deserializes the XML,
 * optionally logs entries that don't match the meta model, and builds a UiMetaModel. GetTable
 * pairs a meta table with the XML entity whose name is its title-cased table name, and caches the
 * resulting UiMetaTable. Each UiMetaTable builds its UiMetaDataMember wrappers on first use. Each
 * member answers by combining the meta model column flags with the optional XML field settings,
 * falling back to defaults when no field entry exists.
 */
using WelriVio.Database;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace WelriVio.UI.Model
{
    public class UiMetaModel : IUiMetaModel, IMapEnumeration
    {
        #region Initialization

        /// <summary>
        /// Reads the whole document before returning. Validation runs only when a logger is given
        /// and only logs warnings, so a model is returned even when entries don't match the meta
        /// model.
        /// </summary>
        public static IUiMetaModel FromStream(Stream stream, IMetaModel metaModel, ILogger validationLogger)
        {
            using (XmlReader reader = XmlReader.Create(stream))
            {
                var uiModelData = UiMetaModelData.Deserialize(reader);
                if (validationLogger != null)
                {
                    ValidateUiMetaModelData(uiModelData, metaModel, validationLogger);
                }
                return new UiMetaModel(metaModel, uiModelData);
            }
        }

        /// <summary>
        /// Looks up each XML entity by turning its name back into a server table name with
        /// ToLowerCaseUnderscore. Each field name of a found entity must equal a column
        /// PropertyName exactly. Mismatches are reported as warnings and nothing is removed from
        /// the data.
        /// </summary>
        private static void ValidateUiMetaModelData(UiMetaModelData data, IMetaModel metaModel, ILogger logger)
        {
            foreach (var entity in data.Entities)
            {
                var metaTable = metaModel.GetTableFromServerName(entity.Name.ToLowerCaseUnderscore());
                if (metaTable == null)
                {
                    logger.Warning(WelriVio.UI.Properties.Resources.MissingUiMetaModelEntity, entity.Name);
                }
                else
                {
                    foreach (var field in entity.Fields)
                    {
                        if (metaTable.DataMembers.FirstOrDefault(x => x.PropertyName == field.Name) == null)
                        {
                            logger.Warning(WelriVio.UI.Properties.Resources.MissingUiMetaModelEntityField, entity.Name, field.Name);
                        }
                    }
                }
            }
        }

        #endregion

        private IMetaModel _model;
        /// <summary>
        /// May be null when the public constructor is used directly; then every table gets no
        /// entity, and all members use meta model values and defaults.
        /// </summary>
        private UiMetaModelData _uiModelData;
        /// <summary>
        /// Cache of wrappers keyed by meta table, so repeated GetTable calls return the same
        /// UiMetaTable together with its member list once that list is built.
        /// </summary>
        private Dictionary<IMetaTable, UiMetaTable> _tables = new Dictionary<IMetaTable, UiMetaTable>();

        public UiMetaModel(IMetaModel model, UiMetaModelData uiModelData)
        {
            _model = model;
            _uiModelData = uiModelData;
        }

        /// <summary>
        /// Returns null rather than throwing when the meta model has no table for the row type.
        /// </summary>
        public IUiMetaTable GetTable(Type rowType)
        {
            var metaTable = _model.GetTable(rowType);
            if (metaTable != null)
            {
                return GetTable(metaTable);
            }
            return null;
        }

        public IUiMetaTable GetTable(IMetaTable metaTable)
        {
            if (metaTable == null) throw new ArgumentNullException("metaTable");

            UiMetaTable uiMetaTable = null;
            if (!_tables.TryGetValue(metaTable, out uiMetaTable))
            {
                // The XML names entities in title case, so the table name is converted before the
                // lookup. Without a match the entity is null and the table is still built and
                // cached.
                var entityName = metaTable.TableName.ToTitleCase();
                var uiMetaEntity = _uiModelData == null ? null : _uiModelData.Entities.FirstOrDefault(x => x.Name == entityName);
                uiMetaTable = new UiMetaTable(metaTable, uiMetaEntity);
                _tables[metaTable] = uiMetaTable;
            }

            return uiMetaTable;
        }

        public IMetaEnumeration GetEnumeration(Type enumType)
        {
            // Enumerations come straight from the meta model's source; no UI data is applied to
            // them.
            return _model.Source.GetEnumeration(enumType);
        }

        /// <summary>
        /// Pairs a meta table with its optional XML entity and exposes the filtered, UI-facing
        /// member list.
        /// </summary>
        private class UiMetaTable : IUiMetaTable
        {
            private IMetaTable _metaTable;
            private List<UiMetaDataMember> _members;
            private UiMetaModelDataEntity _entity;

            public UiMetaTable(IMetaTable metaTable, UiMetaModelDataEntity entity)
            {
                _metaTable = metaTable;
                _entity = entity;
            }

            public string DisplayName
            {
                get
                {
                    if (!string.IsNullOrEmpty(_metaTable.DisplayName))
                    {
                        return _metaTable.DisplayName;
                    }
                    else
                    {
                        // Without a display name, the table name converted by ToTitleCaseSpace is
                        // shown in square brackets; if that conversion yields "Order Line", the
                        // result is "[Order Line]".
                        return string.Format(CultureInfo.InvariantCulture, "[{0}]", _metaTable.TableName.ToTitleCaseSpace());
                    }
                }
            }

            public IEnumerable<IUiMetaDataMember> DataMembers
            {
                get
                {
                    // The list is built once and kept, because UpdateMembers is only called from
                    // here.
                    if (_members == null)
                    {
                        UpdateMembers();
                    }
                    return _members;
                }
            }

            /// <summary>
            /// Builds the member list in the meta table's column order, leaving out fixed technical
            /// properties and columns the XML hides.
            /// </summary>
            private void UpdateMembers()
            {
                var fields = new List<UiMetaDataMember>();

                foreach (var metaMember in _metaTable.DataMembers)
                {
                    // These five property names are left out of the UI list whatever the XML says.
                    if (metaMember.PropertyName != "Item" && metaMember.PropertyName != "ObjId" &&
                        metaMember.PropertyName != "ObjVersion" && metaMember.PropertyName != "HandlerMethod" &&
                        metaMember.PropertyName != "RowId")
                    {
                        var field = _entity == null ? null : _entity.Fields.FirstOrDefault(x => x.Name == metaMember.PropertyName);
                        // A field with Hidden="true" is dropped. A missing or unparseable Hidden
                        // value keeps the column.
                        if (field != null && field.Hidden.GetValueOrDefault(false) == true)
                        {
                            continue;
                        }
                        fields.Add(new UiMetaDataMember(_metaTable, metaMember, field));
                    }
                }

                _members = fields;
            }
        }

        /// <summary>
        /// Answers per-column UI questions. For most properties the meta model flags decide first,
        /// and the XML field, when present, supplies the value the meta model leaves open.
        /// </summary>
        private class UiMetaDataMember : IUiMetaDataMember
        {
            private IMetaTable _metaTable;
            private IMetaDataMember _member;
            private UiMetaModelDataEntityField _field;
            /// <summary>
            /// Stays null for columns without an enumeration; otherwise it holds the selectable
            /// items in enumeration order, or swapped for checkboxes.
            /// </summary>
            private Observables.SelectableItem<object>[] _enumerationValues;
            /// <summary>
            /// Set only for two-value enumerations that are presented as booleans, and makes
            /// ContentType return Boolean.
            /// </summary>
            private bool _isEnumerationBoolean;

            public UiMetaDataMember(IMetaTable metaTable, IMetaDataMember member, UiMetaModelDataEntityField field)
            {
                _metaTable = metaTable;
                _member = member;
                _field = field;

                if (_member.Enumeration != null)
                {
                    // Client-only values are skipped. Each remaining value becomes an item whose
                    // label is its display name, or its local value in brackets when the display
                    // name is empty, and whose value is the local value.
                    _enumerationValues = _member.Enumeration.Values.Where(k => !k.ClientOnly)
                        .Select(x => new Observables.SelectableItem<object>(string.IsNullOrEmpty(x.DisplayName) ? string.Format(CultureInfo.InvariantCulture, "[{0}]", x.LocalValue) : x.DisplayName, x.LocalValue)).ToArray();
                    // Two values count as a boolean only for a checkbox or select UI object or an
                    // enumeration named FndBoolean. A three-value enumeration, for example, never
                    // sets the flag.
                    if (_enumerationValues.Length == 2)
                    {
                        if (_member.UiObject == CustomFieldUiObject.Checkbox || _member.UiObject == CustomFieldUiObject.Select ||
                            _member.Enumeration.Name == "FndBoolean")
                        {
                            _isEnumerationBoolean = true;
                            // For checkboxes the two items are swapped, so the value that came
                            // second in the enumeration ends up at index 0.
                            if (_member.UiObject == CustomFieldUiObject.Checkbox)
                            {
                                var tmp = _enumerationValues[0];
                                _enumerationValues[0] = _enumerationValues[1];
                                _enumerationValues[1] = tmp;
                            }
                        }
                    }
                }
            }

            public string DisplayName
            {
                get 
                {
                    if (!string.IsNullOrEmpty(_member.DisplayName))
                    {
                        return _member.DisplayName;
                    }
                    else
                    {
                        return string.Format(CultureInfo.InvariantCulture, "[{0}]", _member.PropertyName.ToTitleCaseSpace());
                    }
                }
            }

            public string Name 
            {
                get { return _member.PropertyName; }
            }

            public IEnumerable<Observables.SelectableItem<object>> Enumeration
            {
                // Null for columns that have no enumeration.
                get { return _enumerationValues; }
            }

            public Type DataType 
            {
                get { return _member.ColumnType; }
            }

            public bool IsRequired
            {
                get
                {
                    // Key columns, mandatory columns and columns whose type can't hold null are
                    // always required. The XML Mandatory flag can only add a requirement, never
                    // remove one.
                    if (_member.PrimaryKey || _member.ServerPrimaryKey || _member.Mandatory || !DataType.IsNullAssignable())
                    {
                        return true;
                    }
                    if (_field != null)
                    {
                        return _field.Mandatory.GetValueOrDefault(false);
                    }
                    return false;
                }
            }

            public bool IsReadOnly
            {
                get 
                {
                    // A column that can be neither inserted nor updated is always read-only.
                    // Otherwise the XML ReadOnly flag decides, defaulting to false.
                    if (_member.Insertable == false && _member.Updateable == false)
                    {
                        return true;
                    }
                    if (_field != null)
                    {
                        return _field.ReadOnly.GetValueOrDefault(false);
                    }
                    return false;
                }
            }

            public bool IsInsertOnly
            {
                get
                {
                    var isUpdateable = _member.Updateable;
                    // A column in the table's first unique index counts as not updateable even
                    // when the meta model says it is. Such a column that is insertable is
                    // therefore insert-only.
                    var uniqueIndex = _metaTable.FirstUniqueIndexColumns();
                    if (isUpdateable && uniqueIndex != null && uniqueIndex.Contains(_member))
                    {
                        isUpdateable = false;
                    }

                    if (_member.Insertable == true && isUpdateable == false)
                    {
                        return true;
                    }
                    if (_field != null)
                    {
                        // Updateable="false" in the XML makes the column insert-only. A missing or
                        // unparseable value counts as updateable and gives false.
                        return !_field.Updateable.GetValueOrDefault(true);
                    }
                    return false;
                }
            }

            public int MaxLength 
            {
                get { return _member.MaxLength; }
            }

            public TextFormats TextFormat 
            {
                get 
                { 
                    // A meta model text format wins; the XML value is used only when the meta
                    // model has None.
                    var textFormat = _member.TextFormat;
                    if (textFormat != TextFormats.None)
                    {
                        return textFormat;
                    }
                    if (_field != null)
                    {
                        return _field.TextFormat.GetValueOrDefault(TextFormats.None);
                    }
                    return TextFormats.None; 
                }
            }

            public DateFormats DateFormat 
            {
                get 
                {
                    if (_field != null)
                    {
                        // Here the XML content type takes priority. A null or any other content
                        // type falls back to the meta model's date format.
                        switch (_field.ContentType)
                        {
                            case Model.ContentType.Timestamp:
                                return DateFormats.DateAndTime;
                            case Model.ContentType.Date:
                                return DateFormats.DateOnly;
                            case Model.ContentType.Time:
                                return DateFormats.TimeOnly;
                        }
                    }
                    return _member.DateFormat; 
                }
            }

            public NumberFormat NumberFormat 
            {
                get 
                {
                    if (_field != null)
                    {
                        // As with DateFormat, a Decimal, Percentage or Currency content type in
                        // the XML overrides the meta model's number format.
                        switch (_field.ContentType)
                        {
                            case Model.ContentType.Decimal:
                                return NumberFormat.Unformatted;
                            case Model.ContentType.Percentage:
                                return NumberFormat.Percentage;
                            case Model.ContentType.Currency:
                                return NumberFormat.Currency;
                        }
                    }
                    return _member.NumberFormat; 
                }
            }

            public int? DecimalPlaces
            {
                get
                {
                    // Starts from the column scale, but a MaxLength of 0 means no scale applies.
                    // The XML DecimalPlaces replaces it when none was found or when the XML value
                    // is smaller: a scale of 4 with an XML value of 2 gives 2, while a scale of 2
                    // with an XML value of 4 stays 2. A null XML value never replaces a set scale,
                    // because comparing with null is false.
                    int? decimalPlaces = _member.Scale;
                    if (_member.MaxLength == 0)
                    {
                        decimalPlaces = null;
                    }
                    if (_field != null)
                    {
                        if (decimalPlaces == null || decimalPlaces > _field.DecimalPlaces)
                        {
                            decimalPlaces = _field.DecimalPlaces;
                        }
                    }
                    return decimalPlaces;
                }
            }

            public string GetBindingPath(string rowPath)
            {
                string columnPropName = _member.PropertyName;
                // Columns without a CLR property are bound through an indexer, so rowPath "Row"
                // and name "Qty" give "Row[Qty]". Columns with a property give "Row.Qty", or just
                // "Qty" when rowPath is blank.
                if (_member.Property == null)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", rowPath, columnPropName);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(rowPath))
                    {
                        return string.Join(".", rowPath, columnPropName);
                    }
                    else
                    {
                        return columnPropName;
                    }
                }
            }

            public IEnumerable<object> HiddenValues
            {
                get
                {
                    // Returns null, not an empty list, when no hide rule applies. HiddenWhenNull
                    // adds null and HiddenWhenStar adds the string "*", so both flags together
                    // give [null, "*"].
                    List<object> hiddenValues = null;
                    if (_field != null)
                    {
                        if (_field.HiddenWhenNull.GetValueOrDefault(false))
                        {
                            hiddenValues = new List<object>();
                            hiddenValues.Add(null);
                        }
                        if (_field.HiddenWhenStar.GetValueOrDefault(false))
                        {
                            if (hiddenValues == null)
                            {
                                hiddenValues = new List<object>();
                            }
                            hiddenValues.Add("*");
                        }
                    }
                    return hiddenValues;
                }
            }

            public ContentType ContentType
            {
                get 
                {
                    // Precedence is: boolean enumeration, then multi-select, then link, then the
                    // XML content type, then Text.
                    if (_isEnumerationBoolean)
                    {
                        return Model.ContentType.Boolean;
                    }

                    if (_member.UiObject == CustomFieldUiObject.MultiSelect)
                    {
                        return Model.ContentType.MultiEnumeration;
                    }

                    if (_member.UiObject == CustomFieldUiObject.Link)
                    {
                        return Model.ContentType.Url;
                    }

                    if (_field != null)
                    {
                        return _field.ContentType.GetValueOrDefault(Model.ContentType.Text);
                    }
                    return Model.ContentType.Text;
                }
            }
        }
    }
}
