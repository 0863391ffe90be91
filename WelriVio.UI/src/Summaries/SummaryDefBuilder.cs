namespace WelriVio.UI.Summaries
{
	using WelriVio.UI.Controls;
	using WelriVio.UI.Model;
	using WelriVio.UI.Observables;
	using WelriVio.Utility;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// Builds a summary definition from a .NET type or profile
	/// </summary>
	public class SummaryDefBuilder
	{
		//--------------------------------------------------------------------------------
		// Fields
		//--------------------------------------------------------------------------------

		private Type _type;
		private IUiMetaModel _model;
		private Dictionary<string, ItemGroup> _rowGroups = new Dictionary<string, ItemGroup>();

		//--------------------------------------------------------------------------------
		// Public Properties
		//--------------------------------------------------------------------------------
		
		/// <summary>
		/// Gets the metamodel against which summary items are validated
		/// </summary>
		protected IUiMetaModel MetaModel
		{
			get
			{
				return _model;
			}
		}

		//--------------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------------
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SummaryDefBuilder"/> class.
		/// </summary>
		/// <param name="type">The type.</param>
		public SummaryDefBuilder(Type type)
		{
			_type = type;
		}

		//--------------------------------------------------------------------------------
		// Public Methods
		//--------------------------------------------------------------------------------

		/// <summary>
		/// Creates the summary def builder for a given .NET summary type
		/// </summary>
		/// <param name="model">The model.</param>
		/// <param name="summaryType">Type of the summary.</param>
		/// <returns>SummaryDefBuilder object</returns>
		public static SummaryDefBuilder Create(IUiMetaModel model, Type summaryType)
		{
			// A type without a SummaryAttribute yields null rather than a builder, so callers must
			// check the result before use.
			SummaryAttribute attribute = summaryType.GetTypeInfo().GetCustomAttribute<SummaryAttribute>();
			if (attribute != null)
			{
				if ( attribute.BuilderType != null )
				{
					// A custom builder type must derive from SummaryDefBuilder and have a public
					// parameterless constructor, or this cast or CreateInstance throws.
					SummaryDefBuilder builder = ( SummaryDefBuilder )Activator.CreateInstance( attribute.BuilderType );
					// The model is set after construction because the activated builder is built
					// without it; nothing that runs in its constructor can rely on MetaModel.
					builder._model = model;
					return builder;
				}
				else
				{
					// The model is assigned through the initializer because the constructor takes
					// only the type.
					return new SummaryDefBuilder( summaryType ) { _model = model };	
				}
			}

			// return null - the requested type is not a summary
			return null;
		}

		/// <summary>
		/// Creates the summary definition for a given layout name and variant
		/// </summary>
		/// <param name="layoutName">Name of the layout, or null for the default</param>
		/// <param name="layoutVariant">The layout variant</param>
		/// <param name="includeDesignerItems">if set to <c>true</c> then include the complete list of possible summary
		/// items into DesignerItems list.</param>
		/// <param name="profile">The profile which may hold designed item positions</param>
		/// <returns>The summary def matching the requested name and variant</returns>
		public SummaryDef CreateSummaryDef(string layoutName, string layoutVariant, bool includeDesignerItems, ISettings profile)
		{
			// set up the summary
			SummaryDef summaryDef = new SummaryDef();

			// create the summary layout requested
			SummaryLayout layout = CreateSummaryLayout(layoutName, layoutVariant);

			// also ensure the values given, such as max lines and label location are applied
			// to items in the designer collection
			if (includeDesignerItems)
			{
				// Designer items are added before the profile or layout is read, so that
				// LoadSummaryDef can reuse these instances by id instead of creating duplicates.
				foreach (SummaryDefItem item in CreateAllSummaryDefItems())
				{
					summaryDef.DesignerItems.Add(item);
					layout.PrepareItem(item);
				}
			}

			// attempt to load in the profile
			if (!summaryDef.TryLoadFromProfile(profile, id =>
				{
					// Profile ids that no longer match a property resolve to null and are passed
					// back as null, leaving TryLoadFromProfile to decide how to treat them.
					SummaryDefItem item = CreateSummaryDefItem(id);
					if (item != null)
					{
						layout.PrepareItem(item);
					}
					return item; 
				}))
			{
				// nothing was loaded from the profile, default to loading from the layout
				LoadSummaryDef(summaryDef, layout);
			}

			// return the item
			return summaryDef;
		}

		//--------------------------------------------------------------------------------
		// Private Methods
		//--------------------------------------------------------------------------------

		/// <summary>
		/// Creates the summary layout which matches the given name and variant.  A method
		/// is called on the object, which is decorated with <see cref="SummaryLayoutAttribute"/>
		/// attributes </summary>
		/// <param name="layoutName">Name of the layout, or null for the default</param>
		/// <param name="layoutVariant">The layout variant</param>
		/// <returns>An instance of a <see cref="SummaryLayout"/></returns>
		private SummaryLayout CreateSummaryLayout(string layoutName, string layoutVariant)
		{
			// treat blank names and variants as not specified
			if( string.IsNullOrWhiteSpace( layoutName ) )
			{
				// Blank and whitespace names become null so they match attributes declared without
				// a name, which mark the default layout.
				layoutName = null;
			}
			if ( string.IsNullOrWhiteSpace( layoutVariant ) )
			{
				layoutVariant = null;
			}

			// first find a variant and layout name perfect match
			foreach (MethodInfo methodInfo in _type.GetRuntimeMethods())
			{
				// The first pass needs both name and variant to match exactly; a null variant here
				// only matches attributes that also have no variant.
				SummaryLayoutAttribute attribute = 
					(from x in methodInfo.GetCustomAttributes<SummaryLayoutAttribute>()
					 where x.Name == layoutName && x.Variant == layoutVariant
					 select x).FirstOrDefault();
				if (attribute != null)
				{
					// found it
					return CreateLayout(layoutName, methodInfo);
				}
			}

			// then use the named layout with no variant constraint
			foreach (MethodInfo methodInfo in _type.GetRuntimeMethods())
			{
				// The second pass accepts the named layout declared without a variant, so a
				// requested variant with no specific layout still gets the plain named one.
				SummaryLayoutAttribute attribute = (from x in methodInfo.GetCustomAttributes<SummaryLayoutAttribute>() where x.Name == layoutName && x.Variant == null select x).FirstOrDefault();
				if (attribute != null)
				{
					// found it
					return CreateLayout(layoutName, methodInfo);
				}
			}

			// failing that, if a layout is specified fall back to the default layout
			if (layoutName != null)
			{
				// Recursing with a null name retries both passes against the default layout;
				// because the name is then null, this recursion runs at most once.
				return CreateSummaryLayout(null, layoutVariant);
			}

			// return an empty layout, means the text list view becomes full width
			return new SummaryLayout(layoutName);
		}

		/// <summary>
		/// Creates the layout based on the delegate
		/// </summary>
		/// <param name="layoutName">Name of the layout.</param>
		/// <param name="method">The method.</param>
		/// <returns>SummaryLayout, which may be empty</returns>
		private static SummaryLayout CreateLayout(string layoutName, MethodInfo method)
		{
			// The layout method must be static with a single ISummaryLayoutBuilder parameter and
			// no return value, or CreateDelegate throws.
			Action<ISummaryLayoutBuilder> builder = (Action<ISummaryLayoutBuilder>) method.CreateDelegate(typeof(Action<ISummaryLayoutBuilder>));
			SummaryLayout summaryLayout = new SummaryLayout(layoutName);
			// The builder method fills in rows, max lines and label locations on the layout before
			// it is returned.
			builder(summaryLayout);
			return summaryLayout;
		}

		/// <summary>
		/// Creates the complete list of summary def items which exist on the selected .NET type
		/// </summary>
		/// <returns>A sequence of <see cref="SummaryDefItem"/> instances</returns>
		protected virtual IEnumerable<SummaryDefItem> CreateAllSummaryDefItems()
		{
			List<SummaryDefItem> items = new List<SummaryDefItem>();

			// scan the type for properties - either row items or the direct (simple) properties
			foreach (PropertyInfo prop in _type.GetRuntimeProperties())
			{				
				// see if the property is a simple summary def item (column/row values)
				if (prop.GetCustomAttribute<SummaryItemAttribute>() != null)
				{
					// Direct properties use their own name as both id and binding path, so their
					// ids carry no dot.
					SummaryDefItem item = CreateSummaryDefItemForProperty(prop.Name, prop);
					if (item != null)
					{
						items.Add(item);
					}
				}
				else
				{
					// see if the property is a summary def row item definition
					SummaryRowItemAttribute rowAttribute = prop.GetCustomAttribute<SummaryRowItemAttribute>();
					// A property with both attributes is treated only as a direct item, because
					// the SummaryItemAttribute check runs first.
					if (rowAttribute != null)
					{
						// for row items we need to back "into" the list of possible summary item objects
						// if possible types is specified then we just get those summary def items, else
						// all the summary items from the given model type
						foreach (SummaryDefItem defItem in CreateSummaryDefRowItems(rowAttribute, prop.Name, prop))
						{
							if (defItem != null)
							{
								items.Add(defItem);
							}
						}
					}
				}
			}

			return items;
		}

		/// <summary>
		/// Creates a complete list of summary def items which extend from a given row item definition
		/// </summary>
		/// <param name="rowAttribute">The row attribute</param>
		/// <param name="rowPath">The row path</param>
		/// <param name="rowProp">The row prop</param>
		/// <returns>A sequence of <see cref="SummaryDefItem"/> instances</returns>
		/// <exception cref="System.ArgumentException">Type @t does not have a UI Meta Model table</exception>
		private IEnumerable<SummaryDefItem> CreateSummaryDefRowItems(SummaryRowItemAttribute rowAttribute, string rowPath, PropertyInfo rowProp)
		{
			// for row items we need to back "into" the list of possible summary item objects
			// if possible types is specified then we just get those summary def items, else
			// all the summary items from the given model type
			Type[] rowTypes = rowAttribute.PossibleTypes == null || rowAttribute.PossibleTypes.Length == 0 ? new Type[] { rowProp.PropertyType } : rowAttribute.PossibleTypes;

			// create distinct list of all possible row items
			HashSet<string> uniquePaths = new HashSet<string>();
			// Member names are collected across all possible row types; the set removes names
			// shared by several types so each column is created once.
			foreach (var t in rowTypes)
			{
				var metaModelTable = this._model.GetTable(t);
				if (metaModelTable == null)
				{
					// Every possible row type must be registered in the metamodel; one missing
					// table makes the whole listing fail.
					throw new ArgumentException(string.Format("Type '{0}' does not have a UI Meta Model table", t));
				}

				foreach (IUiMetaDataMember item in metaModelTable.DataMembers)
				{
					uniquePaths.Add(item.Name);
				}
			}

			// create a list of all possible summary def items
			foreach (string path in uniquePaths)
			{
				// Row item ids take the form "row.column", which CreateSummaryDefItem splits back
				// into two parts.
				SummaryDefItem item = CreateSummaryDefItem(rowPath + "." + path);
				if (item != null)
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Factory method to create an item of <see cref="SummaryDefItem" />
		/// </summary>
		/// <returns>
		/// A new instance of the item type
		/// </returns>
		protected virtual SummaryDefItem CreateSummaryDefItem()
		{
			return new SummaryDefItem();
		}

		/// <summary>
		/// Attempts to create a summary item from a given XML path
		/// </summary>
		/// <param name="propertyPath">The path</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">propertyPath</exception>
		protected virtual SummaryDefItem CreateSummaryDefItem(string propertyPath)
		{
			// argument checking
			if (propertyPath == null)
			{
				throw new ArgumentNullException("propertyPath");
			}

			// split into from either a 2 part or 1 part definition, depending on whether it's a row item (summary key) or direct column item
			string[] properties = propertyPath.Split( new string[] { "." }, StringSplitOptions.RemoveEmptyEntries );
			// Paths with three or more parts fall through and return null.
			if (properties.Length == 2)
			{
				string rowPath = properties[ 0 ];
				string columnName = properties[ 1 ];

				// 2 part row item
				PropertyInfo rowItemProperty = _type.GetRuntimeProperty(rowPath);
				if (rowItemProperty != null)
				{
					return CreateSummaryDefItemForRowColumn( rowPath, rowItemProperty, columnName );
				}
			}
			else if (properties.Length == 1)
			{
				// 1 part property
				PropertyInfo prop = _type.GetRuntimeProperty(propertyPath);
				if (prop != null)
				{
					return CreateSummaryDefItemForProperty(propertyPath, prop);
				}
			}
			
			// unknown
			return null;
		}

		/// <summary>
		/// Creates a summary item from a direct summary item property (ie. not a row item)
		/// </summary>
		/// <param name="propertyPath">The property path</param>
		/// <param name="property">The property</param>
		/// <returns>A new <see cref="SummaryDefItem"/> instance, or null</returns>
		protected virtual SummaryDefItem CreateSummaryDefItemForProperty(string propertyPath, PropertyInfo property)
		{
			// item to return
			SummaryDefItem item = CreateSummaryDefItem();
			item.Id = propertyPath;
			item.BindingPath = propertyPath;

			// if we have a property then attempt to retrieve the UI name
			if (property != null)
			{
				SummaryItemAttribute att = property.GetCustomAttribute<SummaryItemAttribute>();
				if (att != null)
				{
					// A localised name that comes back null or empty is replaced by the path
					// below.
					item.Name = att.GetLocalisedName();
				}
				else
				{
					item.Name = property.Name;
				}
			}

			// fall back to the path if there is no name
			if (string.IsNullOrEmpty(item.Name))
			{
				item.Name = propertyPath;
			}

			return item;
		}

		/// <summary>
		/// Creates a summary def item for a given row item, using 2 path components, the first is the
		/// property path of the item, and the second part is the column name
		/// </summary>
		/// <param name="rowPath">The row path.</param>
		/// <param name="rowProperty">The property for the row object</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns>
		/// A <see cref="SummaryDefItem" /> which may be null if the supplied column does not exist on the
		/// given row object spec.
		/// </returns>
		/// <exception cref="System.ArgumentException">Type does not have a UI Meta Model table</exception>
		/// <exception cref="System.ArgumentNullException">rowProperty</exception>
		protected virtual SummaryDefItem CreateSummaryDefItemForRowColumn(string rowPath, PropertyInfo rowProperty, string propertyName)
		{
			// argument check
			if (rowProperty == null)
			{
				throw new ArgumentNullException("rowProperty");
			}

			// determine if this summary item is OK to use by testing if the row property has
			// a summary row item attribute
			SummaryRowItemAttribute rowItemAttribute = rowProperty.GetCustomAttribute<SummaryRowItemAttribute>();
			if (rowItemAttribute != null)
			{
				// for row items we need to back "into" the list of possible summary item objects
				// if possible types is specified then we just get those summary def items, else
				// all the summary items from the given model type
				Type[] rowTypes = rowItemAttribute.PossibleTypes == null || rowItemAttribute.PossibleTypes.Length == 0 ? new Type[] { rowProperty.PropertyType } : rowItemAttribute.PossibleTypes;

				// first calculate a list of all the meta data members contained within the
				// union of all the possible types
				HashSet<IUiMetaDataMember> metaDataMembers = new HashSet<IUiMetaDataMember>();
				// Only the display name of the last table is kept, and it is used as a group name
				// only when there is a single row type.
				string rowName = null;
				foreach (Type rowType in rowTypes)
				{
					// find the meta model table for this type
					var metaModelTable = this._model.GetTable(rowType);
					if (metaModelTable == null)
					{
						throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Type '{0}' does not have a Meta Model table", rowType));
					}

					// the name we want to use is just the table's display name 
					rowName = metaModelTable.DisplayName;

					// now find the item from this table with the given property
					IUiMetaDataMember item = metaModelTable.DataMembers.FirstOrDefault(x => x.Name == propertyName);
					if (item != null)
					{
						// add to our list of items
						metaDataMembers.Add(item);
					}
				}

				// now ensure all types are equally supported.. otherwise the summary def item is invalid
				if (metaDataMembers.Count == rowTypes.Length)
				{
					// create a summary def item for all these data members
					SummaryDefItem item = CreateSummaryDefItemForMetaDataMembers(rowPath, metaDataMembers.ToArray());
					if (item != null)
					{
						// add to our list all the row items
						string groupName = rowItemAttribute.GetLocalisedGroupName() ??  (metaDataMembers.Count == 1 ? rowName : null);
						// Groups are cached per row path, so the first item created for a row
						// fixes the group's name and primacy for all later items of that row.
						ItemGroup group = GetRowGroup(rowPath, rowItemAttribute.IsPrimary, groupName);
						item.Group = group;
					}

					// retur the created item
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// Creates a summary def item based on some metamodel information
		/// </summary>
		/// <param name="rowPath">The row path.</param>
		/// <param name="metaDataMembers">The associated MetaModel objects</param>
		/// <returns>A new <see cref="SummaryDefItem" /> instance, or null</returns>
		/// <exception cref="System.ArgumentNullException">metaDataMembers</exception>
		protected virtual SummaryDefItem CreateSummaryDefItemForMetaDataMembers(string rowPath, IUiMetaDataMember[] metaDataMembers)
		{
			// argument checking
			if (metaDataMembers == null)
			{
				throw new ArgumentNullException("metaDataMembers");
			}

			// first member determines path and display name
			IUiMetaDataMember first = metaDataMembers.First();
			string bindingPath = first.GetBindingPath( rowPath );

			// create a new instance of the object
			SummaryDefItem newObject = CreateSummaryDefItem();
			newObject.Id = rowPath + "." + first.Name;
			newObject.BindingPath = bindingPath;
			newObject.Name = first.DisplayName;

			// enumeration present, but for multiple meta data members consolidate the lists
			List<SelectableItem<object>> enumeration = null;
			foreach (IUiMetaDataMember key in metaDataMembers)
			{
				if (key.Enumeration != null)
				{
					if (enumeration == null)
					{
						enumeration = new List<SelectableItem<object>>();
					}
					// Enumerations from all row types are appended in order, so a value defined by
					// several types resolves to the first type's entry.
					enumeration.AddRange(key.Enumeration);
				}
			}

			// create the correct converter
			if (enumeration != null)
			{
				newObject.Converter = new EnumValueConverter(enumeration);
			}
			else if (first.DataType == typeof(DateTime) || first.DataType == typeof(DateTime?))
			{
				newObject.Converter = new DateStringConverter( first.DateFormat );
			}
			else if (first.DataType == typeof(double) || first.DataType == typeof(double?))
			{
				// Decimal places and number format come only from the first member, even when
				// several row types contribute.
				newObject.Converter = new DoubleConverter(first.DecimalPlaces, first.NumberFormat);
			}
			else if (first.DataType == typeof(string))
			{
				newObject.Converter = new StringConverter();
			}

			// return the item
			return newObject;
		}

		/// <summary>
		/// Loads the summary definition based on the layout.
		/// </summary>
		/// <param name="summaryDef">The summary def.</param>
		/// <param name="layout">The layout.</param>
		private void LoadSummaryDef(SummaryDef summaryDef, SummaryLayout layout)
		{
			int row = 0;
			foreach (string[] rowSpec in layout.Rows)
			{
				for (int x = 0; x < rowSpec.Length; ++x)
				{
					string column = rowSpec[ x ];
					// Reusing the designer instance means the placed item and its designer entry
					// are the same object, so row and column set below show on both.
					SummaryDefItem item = summaryDef.DesignerItems.FirstOrDefault(delegate(SummaryDefItem y) { return y.Id == column; });
					if (item == null)
					{
						// Layout ids that match no property produce null and are skipped without
						// taking a column.
						item = CreateSummaryDefItem(column);
					}

					if (item != null)
					{
						// Items found in the designer list were prepared already; preparing again
						// only reapplies the same values.
						layout.PrepareItem(item);
						item.Row = row;
						// Column is the position in the row spec, so a skipped id leaves a gap in
						// the column numbers.
						item.Column = x;
						summaryDef.Items.Add(item);
					}
				}

				// increase row count, as long as the last entry has items
				// sometimes blank rows are literally that, blank, so allow them
				if (rowSpec.Length > 0)
				{
					// An empty row spec adds no row, so the next non-empty row takes the same row
					// number.
					row++;
				}
			}
		}

		/// <summary>
		/// Gets the row group.
		/// </summary>
		/// <param name="rowPath">The row path.</param>
		/// <param name="isPrimary">if set to <c>true</c> [is primary].</param>
		/// <param name="name">The name.</param>
		/// <returns>A <see cref="ItemGroup"/> object</returns>
		private ItemGroup GetRowGroup(string rowPath, bool isPrimary, string name)
		{
			ItemGroup rowItemGroup;
			if (!_rowGroups.TryGetValue( rowPath, out rowItemGroup ))
			{
				// Primary row groups get 1 and all others 2.
				rowItemGroup = new ItemGroup(name, isPrimary ? 1 : 2);
				_rowGroups[ rowPath ] = rowItemGroup;
			}
			return rowItemGroup;
		}

		//--------------------------------------------------------------------------------
		// Inner class - DateStringConverter
		//--------------------------------------------------------------------------------

		/// <summary>
		/// Converter which formats date time values, otherwise returns value 
		/// </summary>
		private class DateStringConverter : IBindValueConverter
		{
			/// <summary>
			/// The _format
			/// </summary>
			private readonly String _format;

            /// <summary>
            /// Initializes a new instance of the <see cref="DateStringConverter" /> class.
            /// </summary>
            /// <param name="format">The format.</param>
            public DateStringConverter(Database.DateFormats format)
			{
				// Any format other than date only or time only falls to "g", the short date and
				// time pattern of the current culture.
				_format = string.Empty;
				switch (format)
				{
					case Database.DateFormats.DateOnly:
						_format = "d";
						break;
					case Database.DateFormats.TimeOnly:
						_format = "t";
						break;
					default:
						_format = "g";
						break;
				}
			}

            /// <summary>
            /// Converts the specified value.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="language">The language.</param>
            /// <returns>An <see cref="Object"/> instance</returns>
            public object Convert( object value, Type targetType, object parameter, string language ) 
			{
                if (value is DateTime)
                {
                    DateTime date = (DateTime)value;
					// A date on the minimum day is written in the culture's default format instead
					// of the chosen one, so its time part still shows.
					if (date.Date != DateTime.MinValue)
					{
						return date.ToString(_format, System.Globalization.CultureInfo.CurrentCulture);
					}
					else
					{
						return date.ToString(System.Globalization.CultureInfo.CurrentCulture);
					}
				}

				return value;
			}

            /// <summary>
            /// Not used
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="language">The language.</param>
            /// <returns>An <see cref="Object"/> instance</returns>
            /// <exception cref="System.NotImplementedException"></exception>
            public object ConvertBack( object value, Type targetType, object parameter, string language )
            {
                throw new NotImplementedException();
            }
        }

		//--------------------------------------------------------------------------------
		// Inner class - EnumValueConverter
		//--------------------------------------------------------------------------------

		/// <summary>
		/// Converter which retrieves the correct enumerated value for a given selectable
		/// item collection
		/// </summary>
		private class EnumValueConverter : IBindValueConverter
		{
			/// <summary>
			/// The _items
			/// </summary>
			private List<SelectableItem<object>> _items;

			/// <summary>
			/// Initializes a new instance of the <see cref="EnumValueConverter"/> class.
			/// </summary>
			/// <param name="items">The items.</param>
			public EnumValueConverter(List<SelectableItem<object>> items)
			{
				this._items = items;
			}

            /// <summary>
            /// Converts the specified value.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="language">The language.</param>
            /// <returns>An <see cref="Object" /> instance</returns>
            public object Convert( object value, Type targetType, object parameter, string language ) 
			{
				// Equals is used so boxed values compare by value; the matching selectable item,
				// not its text, is returned to the binding.
				object found = _items.FirstOrDefault(x => Equals(x.Value, value));
				if (found != null)
				{
					return found;
				}

                return value;
            }

            /// <summary>
            /// Not used
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="language">The language.</param>
            /// <returns>An <see cref="Object" /> instance</returns>
            /// <exception cref="System.NotImplementedException"></exception>
            public object ConvertBack( object value, Type targetType, object parameter, string language )
            {
                throw new NotImplementedException();
            }
        }

		//--------------------------------------------------------------------------------
		// Inner class - DoubleConverter
		//--------------------------------------------------------------------------------

		/// <summary>
		/// Converter which formats double values into strings for display in summaries.
		/// </summary>
		private class DoubleConverter : IBindValueConverter
		{
			/// <summary>
			/// The _decimal places
			/// </summary>
			private readonly int? _decimalPlaces;

			/// <summary>
			/// The _number format
			/// </summary>
			private readonly Database.NumberFormat _numberFormat;

			/// <summary>
			/// Initializes a new instance of the <see cref="DoubleConverter"/> class.
			/// </summary>
			/// <param name="decimalPlaces">The decimal places.</param>
			/// <param name="numberFormat">The number format.</param>
			public DoubleConverter(int? decimalPlaces, Database.NumberFormat numberFormat)
			{
				this._decimalPlaces = decimalPlaces;
				this._numberFormat = numberFormat;
			}

            /// <summary>
            /// Converts the specified value.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="language">The language.</param>
            /// <returns>An <see cref="Object" /> instance</returns>
            public object Convert( object value, Type targetType, object parameter, string language ) 
			{
				if (value is double)
				{
					// Stored percentages are fractions, so 0.25 is shown as 25 before formatting.
					if (_numberFormat == Database.NumberFormat.Percentage)
					{
						// Percentage fields should be displayed as a percentage in the summary card
						return Fields.DoubleField.FormatDouble((double?)value * 100, _decimalPlaces, _numberFormat);
					}
					return Fields.DoubleField.FormatDouble((double?)value, _decimalPlaces, _numberFormat);
				}

				return value;
			}

            /// <summary>
            /// Not used
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="language">The language.</param>
            /// <returns>An <see cref="Object" /> instance</returns>
            /// <exception cref="System.NotImplementedException"></exception>
            public object ConvertBack( object value, Type targetType, object parameter, string language )
            {
                throw new NotImplementedException();
            }
        }

		//--------------------------------------------------------------------------------
		// Inner class - StringConverter
		//--------------------------------------------------------------------------------

		/// <summary>
		/// Converter which converts a string,  replacing single asterix values with empty
		/// strings for summary representation.
		/// </summary>
		private class StringConverter : IBindValueConverter
		{
            /// <summary>
            /// Converts the specified value.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="language">The language.</param>
            /// <returns>An <see cref="Object" /> instance</returns>
            public object Convert( object value, Type targetType, object parameter, string language ) 
			{
				// Object.Equals compares a string value by content, so only an exact single
				// asterisk is cleared; other values pass through.
				if (Object.Equals(value, "*"))
				{
					return string.Empty;
				}

				return value;
			}

            /// <summary>
            /// Not used
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="language">The language.</param>
            /// <returns>An <see cref="Object" /> instance</returns>
            /// <exception cref="System.NotImplementedException"></exception>
            public object ConvertBack( object value, Type targetType, object parameter, string language )
            {
                throw new NotImplementedException();
            }
        }
    }

	/// <summary>
	/// Summary item designer class
	/// </summary>
	/// <typeparam name="T">The type of object to do UI layout for</typeparam>
	public class SummaryDefBuilder<T> : SummaryDefBuilder
	{
		//--------------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------------

		/// <summary>
		/// Initializes a new instance of the <see cref="SummaryDefBuilder{T}"/> class.
		/// </summary>
		public SummaryDefBuilder()
			: base(typeof(T))
		{
		}

		//--------------------------------------------------------------------------------
		// Protected Methods
		//--------------------------------------------------------------------------------
		
		/// <summary>
		/// Creates <see cref="SummaryDefItem" /> from a property path expression.
		/// </summary>
		/// <typeparam name="P">Type of the property</typeparam>
		/// <param name="propertyExpression">The property expression.</param>
		/// <returns>
		/// An instance of <see cref="SummaryDefItem" />
		/// </returns>
		protected SummaryDefItem CreateSummaryDefItem<P>(System.Linq.Expressions.Expression<Func<T, P>> propertyExpression)
		{
			return CreateSummaryDefItem(Path<P>(propertyExpression));
		}

		/// <summary>
		/// Creates a XML path from a property expression, which includes validating it
		/// </summary>
		/// <typeparam name="P">Type of the property</typeparam>
		/// <param name="propertyExpression">The property expression.</param>
		/// <returns>A string property path</returns>
		/// <exception cref="ArgumentNullException">propertyExpression</exception>
		protected string Path<P>(System.Linq.Expressions.Expression<Func<T, P>> propertyExpression)
		{
			if (propertyExpression == null)
			{
				throw new ArgumentNullException("propertyExpression");
			}

			return Observables.ObservableUtils.Path( propertyExpression );
		}
	}

}
