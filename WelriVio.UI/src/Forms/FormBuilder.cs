/*
 * Builds a Form's fields for a data context of type T, either from property expressions or from
 * all data members of a meta-model table, and binds each field to the context by its dotted path.
 * The generic FormBuilder resolves paths and reuses any field the form already holds for a path,
 * so repeated calls return the same instance instead of adding duplicates. The static FormBuilder
 * picks the field class from the data type and metadata and applies the member's attributes. Type
 * overrides are read only when a field is created, so they must be registered before the matching
 * Add call.
 */
using WelriVio.Database;
using WelriVio.UI.Fields;
using WelriVio.UI.Model;
using WelriVio.UI.Observables;
using WelriVio.UI.Properties;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Globalization;
using TypeCode = WelriVio.Utility.TypeCode;

namespace WelriVio.UI.Forms
{
    public class FormBuilder<T>
    {
        private Form _form;
        private T _dataContext;
        private IUiMetaModel _model;
        /// <summary>
        /// Maps a property path to the field class created for it in place of the type-based
        /// choice; only CreateField reads it.
        /// </summary>
        private Dictionary<string, Type> _overriddenFieldTypes = new Dictionary<string, Type>();

        public Form Form
        {
            get { return _form; }
        }

        public T DataContext
        {
            get { return _dataContext; }
        }

        public FormBuilder( IUiMetaModel model, Form form, T dataContext )
        {
            // A null form is replaced by a new empty Form, so Form is never null.
            _form = form ?? new Form();
            _dataContext = dataContext;
            _model = model;
        }

        /// <summary>
        /// Resolves the dotted path one segment at a time against the current type, e.g. "A.B"
        /// looks up A on T, then B on A's property type, and creates or reuses the field for the
        /// final property bound to "A.B"; returns null if any segment is not a property.
        /// </summary>
        public Field AddField<P>( Expression<Func<T, P>> propertyExpression )
        {
            string path = ObservableUtils.Path(propertyExpression);

            Queue<string> remainingPath = new Queue<string>(path.Split('.'));
            Type currentType = typeof(T);

            while( remainingPath.Count > 0 )
            {
                string property = remainingPath.Dequeue();
                PropertyInfo currentProperty = currentType.GetRuntimeProperty(property);
                if( currentProperty == null )
                {
                    // An unresolvable segment ends the walk, and the method falls through to
                    // return null.
                    break;
                }

                if( remainingPath.Count == 0 )
                {
                    return GetOrCreateFieldForProperty(path, currentProperty);
                }

                currentType = currentProperty.PropertyType;
            }

            return null;
        }

        /// <summary>
        /// The lookup's Id is the path plus "Lookup", and its backing field is whatever field
        /// already sits at the path, so the backing field must be added first or BackingField stays
        /// null.
        /// </summary>
        public LookupField AddLookupField<P>( string name, Expression<Func<T, P>> propertyExpression )
        {
            string path = ObservableUtils.Path(propertyExpression);

            LookupField field = new LookupField();
            field.Id = FormBuilder.CreateLookupFieldId(path);
            field.Name = name;
            field.DesignerName = string.Format(CultureInfo.CurrentCulture, Resources.LookupName, name);
            field.BackingField = GetField(path);

            Form.AllFields.Add(field);
            return field;
        }

        /// <summary>
        /// Unlike the path overload, the Id is the summary path itself; the field binds to that
        /// path, takes the "LookupField" summary definition for P, and copies editability and
        /// requiredness from the backing field when one is given.
        /// </summary>
        public LookupField AddLookupField<P>( string name, Expression<Func<T, P>> summaryProperty, ISummaryDefController summaryDefController, Field backingField = null )
        {
            string summaryPropertyPath = ObservableUtils.Path(summaryProperty);
            Type detailType = typeof(P);

            LookupField field = new LookupField();
            field.Id = summaryPropertyPath;
            field.Name = name;
            field.DesignerName = string.Format(CultureInfo.CurrentCulture, Resources.LookupName, name);
            field.SummaryDef = summaryDefController.GetSummaryDef(detailType, "LookupField");
            field.SetBinding(DataContext, summaryPropertyPath);
            // The command captures this field and P's type, so the designer always opens for this
            // lookup's detail type.
            field.DesignCommand = Command.FromMethod(() => { ShowLookupDesigner(field, summaryDefController, detailType); });

            if( backingField != null )
            {
                field.BackingField = backingField;
                field.Editability = backingField.Editability;
                field.IsRequired = backingField.IsRequired;
            }

            Form.AllFields.Add(field);
            return field;
        }

        /// <summary>
        /// Passes the field's current value as the only example item, or no examples when the value
        /// is null.
        /// </summary>
        private static async void ShowLookupDesigner(LookupField field, ISummaryDefController summaryDefController, Type detailType)
        {
            object[] exampleItems = field.Value != null ? new object[] { field.Value } : null;

            await summaryDefController.OpenSummaryDefDesigner(detailType, "LookupField", exampleItems);
        }

        /// <summary>
        /// Returns an existing field at the path unchanged, so its name, binding and attributes are
        /// not reset; otherwise it creates one, sets its Id and binding to the path and appends it.
        /// </summary>
        private Field GetOrCreateFieldForProperty( string path, PropertyInfo property )
        {
            Field field = _form.FindField(path);
            if( field != null )
            {
                return field;
            }

            field = CreateField(path, property.PropertyType);
            field.Id = path;
            field.SetBinding(_dataContext, path);

            SetupFieldAttributes(field, property);

            _form.AllFields.Add(field);
            return field;
        }

        /// <summary>
        /// The name comes from the property's own name, not the full path, and requiredness follows
        /// whether TypeHelper reports the type as null-assignable; editability always starts as
        /// InsertingOrUpdating.
        /// </summary>
        private static void SetupFieldAttributes( Field field, PropertyInfo property )
        {
            field.Name = MakeName(property.Name);
            field.IsRequired = !TypeHelper.IsNullAssignable(property.PropertyType);
            field.Editability = FieldEditability.InsertingOrUpdating;
        }

        /// <summary>
        /// Drops dots and puts a space before each uppercase letter except at the start, e.g.
        /// "A.Bc" gives "A" then " B" then "c", so "A Bc".
        /// </summary>
        private static string MakeName( string path )
        {
            StringBuilder name = new StringBuilder();
            foreach( char c in path )
            {
                if( c == '.' )
                {
                    continue;
                }

                if( name.Length > 0 && Char.IsUpper(c) )
                {
                    name.Append(" ");
                    name.Append(c);
                }
                else
                {
                    name.Append(c);
                }
            }

            return name.ToString();
        }

        /// <summary>
        /// Throws when the model has no table for P; otherwise every data member gets a field
        /// grouped under a new ItemGroup named groupName or the table's display name, whose second
        /// argument is 1 for primary and 2 otherwise.
        /// </summary>
        public IEnumerable<Field> AddRowFields<P>( Expression<Func<T, P>> propertyExpression, bool primary = false, string groupName = null )
        {
            IUiMetaTable table = _model.GetTable(typeof(P));
            if( table == null )
            {
                throw new ArgumentException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Type '{0}' does not have a Meta Model table", typeof(P)));
            }

            string propertyPath = ObservableUtils.Path(propertyExpression);
            List<Field> fields = new List<Field>();
            ItemGroup group = new ItemGroup(groupName ?? table.DisplayName, primary ? 1 : 2);

            foreach( IUiMetaDataMember metaDataMember in table.DataMembers )
            {
                Field field = GetOrCreateFieldForMetaDataMember(propertyPath, metaDataMember);
                if( field != null )
                {
                    // Reused fields are moved into this call's new group too.
                    field.Group = group;
                    fields.Add(field);
                }
            }

            return fields;
        }

        /// <summary>
        /// Forces every returned field to optional and never editable, including fields reused from
        /// earlier calls, which changes those shared instances.
        /// </summary>
        public IEnumerable<Field> AddRowReadOnlyFields<P>( Expression<Func<T, P>> propertyExpression, bool primary = false, string groupName = null )
        {
            IEnumerable<Field> fields = AddRowFields(propertyExpression, primary, groupName);

            foreach( Field field in fields )
            {
                field.IsRequired = false;
                field.Editability = FieldEditability.Never;
            }

            return fields;
        }

        /// <summary>
        /// Looks the field up by the member's binding path but sets its Id to rowPath plus "." plus
        /// the member name; a MaxLength of 1000 or more asks for large text.
        /// </summary>
        private Field GetOrCreateFieldForMetaDataMember( string rowPath, IUiMetaDataMember metaDataMember )
        {
            string bindingPath = metaDataMember.GetBindingPath(rowPath);
            Field field = _form.FindField(bindingPath);
            if( field != null )
            {
                return field;
            }

            field = CreateField(bindingPath, metaDataMember.DataType, metaDataMember.DateFormat, metaDataMember.MaxLength >= 1000, metaDataMember.Enumeration, metaDataMember.ContentType);
            field.Id = rowPath + "." + metaDataMember.Name;
            field.SetBinding(_dataContext, bindingPath);

            FormBuilder.SetupFieldAttributes(field, metaDataMember);

            _form.AllFields.Add(field);
            return field;
        }

        /// <summary>
        /// Unlike the other entry points, a null expression throws here instead of reaching
        /// ObservableUtils.
        /// </summary>
        public string Path<P>( Expression<Func<T, P>> propertyExpression )
        {
            if( propertyExpression == null )
            {
                throw new ArgumentNullException("propertyExpression");
            }

            return ObservableUtils.Path(propertyExpression);
        }

        public Field GetField( string propertyPath )
        {
            return _form.FindField(propertyPath);
        }

        /// <summary>
        /// Does nothing when no field exists at the path.
        /// </summary>
        public void SetFieldEditability( string propertyPath, FieldEditability state )
        {
            Field field = _form.FindField(propertyPath);
            if( field != null )
            {
                field.Editability = state;
            }
        }

        /// <summary>
        /// The handler is attached only if a field exists at the path; otherwise the call has no
        /// effect.
        /// </summary>
        public void AddValueChangeListener( string propertyPath, EventHandler<ValueChangedEventArgs> handler )
        {
            Field field = _form.FindField(propertyPath);
            if( field != null )
            {
                field.ValueChanged += handler;
            }
        }

        /// <summary>
        /// A later call for the same path replaces the earlier type.
        /// </summary>
        public void OverrideFieldType( string propertyPath, Type fieldType )
        {
            _overriddenFieldTypes[propertyPath] = fieldType;
        }

        /// <summary>
        /// Applies the same column ids to both the "Compact" and the "Regular" layout.
        /// </summary>
        public void SetLayout( string[][] columnIds )
        {
            SetCompactLayout(columnIds);
            SetRegularLayout(columnIds);
        }

        public void SetCompactLayout( string[][] columnIds )
        {
            _form.GetLayout("Compact").SetDefaultLayout(columnIds);
        }

        public void SetRegularLayout( string[][] columnIds )
        {
            _form.GetLayout("Regular").SetDefaultLayout(columnIds);
        }

        /// <summary>
        /// An override wins whatever the data type; Activator needs a public parameterless
        /// constructor, and the cast throws if the override type is not a Field.
        /// </summary>
        private Field CreateField( string propertyPath, Type type, DateFormats dateFormat = DateFormats.Unspecified, bool largeText = false, IEnumerable<SelectableItem<object>> enumeration = null, ContentType? contentType = null )
        {
            Type fieldType;
            if( _overriddenFieldTypes.TryGetValue(propertyPath, out fieldType) )
            {
                return (Field)Activator.CreateInstance(fieldType);
            }
            else
            {
                return FormBuilder.CreateField(type, dateFormat, largeText, enumeration, contentType);
            }
        }

        /// <summary>
        /// Add a field that just displays header text
        /// </summary>
        /// <param name="id">The Id for the field</param>
        /// <param name="header">The header text that will be displayed in the field</param>
        public HeaderField AddHeaderField( string id, string header )
        {
            // Always adds a new field, even if one with this id already exists; the field is not
            // bound, and its Value holds the header text.
            HeaderField field = new HeaderField();
            field.Id = id;
            field.Name = string.Format(CultureInfo.CurrentCulture, Resources.HeaderName, header);
            field.Value = header;

            Form.AllFields.Add(field);
            return field;
        }
    }

    /// <summary>
    /// Type-to-field mapping and metadata setup shared by the generic builder and by callers
    /// outside it.
    /// </summary>
    public static class FormBuilder
    {
        /// <summary>
        /// Throws on a null member; the field gets no Id and no binding, so the caller must set
        /// both.
        /// </summary>
        public static Field CreateFieldForUiMetaDataMember( IUiMetaDataMember metaDataMember )
        {
            if( metaDataMember == null )
            {
                throw new ArgumentNullException("metaDataMember");
            }

            Field field = CreateField(metaDataMember.DataType, metaDataMember.DateFormat, metaDataMember.MaxLength >= 1000, metaDataMember.Enumeration, metaDataMember.ContentType);

            FormBuilder.SetupFieldAttributes(field, metaDataMember);

            return field;
        }

        /// <summary>
        /// An enumeration takes precedence over the data type: Boolean content gives a BoolField,
        /// MultiEnumeration a ComboMultiSelectField, and any other content a ComboField.
        /// </summary>
        internal static Field CreateField( Type type, DateFormats dateFormat = DateFormats.Unspecified, bool largeText = false, IEnumerable<SelectableItem<object>> enumeration = null, ContentType? contentType = null )
        {
            if( enumeration != null )
            {
                if( contentType != null && contentType.Value == ContentType.Boolean )
                {
                    return new BoolField();
                }
                else if( contentType != null && contentType.Value == ContentType.MultiEnumeration )
                {
                    return new ComboMultiSelectField();
                }
                else
                {
                    return new ComboField();
                }
            }

            // With no enumeration, the type code after GetNonNullableType decides: 16- and 32-bit
            // integers give IntField, 64-bit give LongField, and Double or Decimal give
            // DoubleField.
            switch( TypeHelper.GetTypeCode(TypeHelper.GetNonNullableType(type)) )
            {
                case TypeCode.Boolean:
                    return new BoolField();
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                    return new IntField();
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return new LongField();
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return new DoubleField();
                case TypeCode.DateTime:
                case TypeCode.DateTimeOffset:
                case TypeCode.TimeSpan:
                    // Date, time and span types use the date format: Date gives DateField, Time
                    // gives TimeField, and Unspecified or any other value gives DateTimeField.
                    switch( dateFormat )
                    {
                        case DateFormats.Date:
                            return new DateField();
                        case DateFormats.Time:
                            return new TimeField();
                        default:
                            return new DateTimeField();
                    }
                case TypeCode.String:
                    {
                        // LargeTextEdit is stored as a TextField, so the content type is set the
                        // same way for both.
                        TextField textField = largeText ? new LargeTextEdit() : new TextField();
                        if( contentType != null )
                        {
                            textField.ContentType = contentType.Value;
                        }

                        return textField;
                    }
                case TypeCode.Enum:
                    return new ComboField();
                // Any type code not listed above falls back to a plain TextField.
                default:
                    {
                        TextField textField = new TextField();
                        if( contentType != null )
                        {
                            textField.ContentType = contentType.Value;
                        }

                        return textField;
                    }
            }
        }

        /// <summary>
        /// Read-only wins over insert-only, and a member with neither is editable when inserting or
        /// updating.
        /// </summary>
        internal static void SetupFieldAttributes( Field field, IUiMetaDataMember metaDataMember )
        {
            field.Name = metaDataMember.DisplayName;
            field.IsRequired = metaDataMember.IsRequired;
            field.HiddenValues = metaDataMember.HiddenValues;

            FieldEditability editability = FieldEditability.InsertingOrUpdating;
            if( metaDataMember.IsReadOnly )
            {
                editability = FieldEditability.Never;
            }
            else if( metaDataMember.IsInsertOnly )
            {
                editability = FieldEditability.Inserting;
            }

            field.Editability = editability;

            TextField textField = field as TextField;
            if( textField != null )
            {
                // A MaxLength of zero or less means no limit and becomes Int32.MaxValue; the
                // content type is copied again from the member here.
                textField.MaxLength = (metaDataMember.MaxLength <= 0) ? Int32.MaxValue : metaDataMember.MaxLength;
                textField.TextFormat = metaDataMember.TextFormat;
                textField.ContentType = metaDataMember.ContentType;
            }

            SelectionField selectionField = field as SelectionField;
            if( selectionField != null && metaDataMember.Enumeration != null )
            {
                // Sorts a copy so the member's own enumeration keeps its order, comparing labels
                // with NaturalSortComparer.
                List<SelectableItem<object>> items = metaDataMember.Enumeration.ToList();

                NaturalSortComparer sorter = new NaturalSortComparer(true);
                items.Sort((x, y) => sorter.Compare(x.Label, y.Label));

                // Add empty item for Combos
                if( !field.IsRequired && !(field is ComboMultiSelectField) )
                {
                    // Optional single-select fields get a leading empty-label item with a null
                    // value so a selection can be cleared; required fields and multi-selects do
                    // not.
                    items.Insert(0, SelectableItem<object>.Create<object>(string.Empty, null));
                }

                selectionField.ItemsSource = items;
            }

            BoolField boolField = field as BoolField;
            if( boolField != null && metaDataMember.Enumeration != null )
            {
                // Uses the unsorted enumeration: the first item supplies the false label and
                // value, the second the true ones, and a missing item leaves that side unchanged.
                SelectableItem<object> falseItem = metaDataMember.Enumeration.ElementAtOrDefault(0);
                if( falseItem != null )
                {
                    boolField.FalseLabel = falseItem.Label;
                    boolField.FalseValue = falseItem.Value;
                }

                SelectableItem<object> trueItem = metaDataMember.Enumeration.ElementAtOrDefault(1);
                if( trueItem != null )
                {
                    boolField.TrueLabel = trueItem.Label;
                    boolField.TrueValue = trueItem.Value;
                }
            }

            DoubleField decimalField = field as DoubleField;
            if( decimalField != null )
            {
                // A negative count keeps the field's existing DecimalPlaces; null or a count of
                // zero or more is copied.
                if( metaDataMember.DecimalPlaces == null || metaDataMember.DecimalPlaces >= 0 )
                { // metaDataMember.DecimalPlaces may be -1 to indicate default decimalplaces shall be used
                    decimalField.DecimalPlaces = metaDataMember.DecimalPlaces;
                }

                decimalField.NumberFormat = metaDataMember.NumberFormat;

                // Example: with DecimalPlaces null and format Currency or Percentage the result is
                // 2, while an explicit 4 stays 4.
                if( decimalField.DecimalPlaces == null )
                {
                    // Force decimal places for currencies and such
                    switch( decimalField.NumberFormat )
                    {
                        case NumberFormat.Currency:
                        case NumberFormat.Percentage:
                            decimalField.DecimalPlaces = 2;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Example: "Price" gives "PriceLookup", the Id the path-based AddLookupField overload
        /// assigns.
        /// </summary>
        public static string CreateLookupFieldId( string backingFieldId )
        {
            return backingFieldId + "Lookup";
        }
    }
}
