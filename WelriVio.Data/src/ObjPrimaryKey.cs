using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Utility;

namespace WelriVio.Data
{
   /// <summary>
   /// Represents the primary key of a data row.
   /// </summary>
   public class ObjPrimaryKey : IEquatable<ObjPrimaryKey>
   {
      /// <summary>
      /// Unit separator control character joins server-ordered key values; it is unlikely to occur
      /// inside ordinary key text, so a plain split recovers the parts.
      /// </summary>
      private static readonly char[] KeySeparator = { '\u001F' };
      private static readonly char[] KeyRefSeparator = { '^' };
      private static readonly string EnumPrefix = "WeltadorApp";

      private readonly IMetaTable _table;
      private readonly Tuple<IMetaDataMember, Object>[] _values;

      /// <summary>
      /// The table that the primary key belongs to.
      /// </summary>
      public IMetaTable Table
      {
         get { return _table; }
      }

      /// <summary>
      /// The values that form the primary key and meta data to the values.
      /// </summary>
      public IEnumerable<Tuple<IMetaDataMember, Object>> Values
      {
         get { return _values; }
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a string.
      /// </summary>
      /// <param name="table">The table that the string represents a key for.</param>
      /// <param name="joinedKeyValues">A string representing the primary key, where the ordering of the values corresondds to the primary key ordering.</param>
      /// <returns>The created primary key, or null if the primary key could not be parsed for the given table..</returns>
      public static ObjPrimaryKey FromKeySeparatedValues( IMetaTable table, String joinedKeyValues )
      {
         if ( joinedKeyValues == null )
            throw new ArgumentNullException( "joinedKeyValues" );
         IMetaDataMember[] keyComponents = GetPrimaryKey( table, serverOrdered: true );
         if ( keyComponents == null )
            return null;
         String[] values = joinedKeyValues.Split( KeySeparator, StringSplitOptions.None );
         // A count mismatch means the string was built for a different key shape, so it is
         // rejected rather than partly filled.
         if ( values.Length != keyComponents.Length )
            return null;
         Tuple<IMetaDataMember, Object>[] data = new Tuple<IMetaDataMember, Object>[keyComponents.Length];
         for ( int i = 0; i < data.Length; i++ )
         {
            Object value = keyComponents[i].ConvertValue( values[i] );
            data[i] = Tuple.Create( keyComponents[i], value );
         }
         return new ObjPrimaryKey( table, data );
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a literary string.
      /// </summary>
      /// <param name="model">The meta model to use to refer to metadata.</param>
      /// <param name="luName">The logical unit that the <paramref name="keyRef"/> belongs to.</param>
      /// <param name="keyRef">A string representing the primary key in the same way as the key section of an ODATA query. Keys must be separated by '^' characters, e.g. OrgCode=ABC^OrgDesc=XYZ.</param>
      /// <returns>The created primary key, or null if the primary key could not be parsed using the given logical unit and key-ref.</returns>
      public static ObjPrimaryKey FromKeyRef( IMetaModel model, String luName, String keyRef )
      {
         if ( model == null )
            throw new ArgumentNullException( "model" );
         if ( luName == null )
            throw new ArgumentNullException( "luName" );
         if ( keyRef == null )
            throw new ArgumentNullException( "keyRef" );
         IMetaTable table = model.GetTable( luName.ToLowerCaseUnderscore() );
         if ( table == null )
            return null;
         // Unordered here because values are matched by column name, not by position.
         IMetaDataMember[] keyComponents = GetPrimaryKey( table, serverOrdered: false );
         IDictionary<String, String> data = KeyRefToDictionary( keyRef );
         if ( keyComponents == null || data == null )
            return null;
         Tuple<IMetaDataMember, Object>[] values = new Tuple<IMetaDataMember, Object>[keyComponents.Length];
         for ( int i = 0; i < values.Length; i++ )
         {
            IMetaDataMember keyComponent = keyComponents[i];
            // Key-ref names are compared in upper-case-underscore form on both sides, since
            // KeyRefToDictionary normalises its keys the same way.
            String keyRefProperty = keyComponent.ColumnName.ToUpperCaseUnderscore();
            String value;
            if ( data.TryGetValue( keyRefProperty, out value ) )
            {
               Object objValue = keyComponent.ConvertValue( value );
               values[i] = Tuple.Create( keyComponent, objValue );
            }
            else
            {
               // Every key column must be present; extra names in the key-ref are ignored.
               return null;
            }
         }
         return new ObjPrimaryKey( table, values );
      }

      /// <summary>
      /// Returns null only if no values exist; duplicate property names would make Add throw.
      /// </summary>
      public Dictionary<string, object> GetAttributeValues()
      {
         if ( _values == null )
         {
            return null;
         }

         Dictionary<string, object> values = new Dictionary<string, object>();
         foreach ( Tuple<IMetaDataMember, object> valuePair in _values )
         {
            values.Add( valuePair.Item1.PropertyName, valuePair.Item2 );
         }

         return values;
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a row.
      /// </summary>
      /// <param name="metaModel">The meta model to use to refer to metadata.</param>
      /// <param name="row">The row that must contain the primary key. Can be a <see cref="RowBase"/> or a dictionary.</param>
      /// <returns>The created primary key.</returns>
      public static ObjPrimaryKey FromPrimaryKey( IMetaModel metaModel, Object row )
      {
         if ( metaModel == null )
            throw new ArgumentNullException( "metaModel" );
         if ( row == null )
            throw new ArgumentNullException( "row" );

         //craete a RemoteRow here in case the raw type is RemoteRow
         var remoteRow = row as RemoteRow;
         IMetaTable table;
         if ( remoteRow != null )
         {
            // Remote rows carry their table by name because their runtime type is shared across
            // tables.
            table = metaModel.GetTable( remoteRow.TableName );
            if ( table != null )
            {
               return FromPrimaryKey( table, row );
            }
            //for tables which have schemaversion header, there is no way to create metatable for them. Hence it return null.
            return null;
         }

         table = metaModel.GetTable( row.GetType() );
         if ( table != null )
         {
            return FromPrimaryKey( table, row );
         }
         return null;
      }

      /// <summary>
      /// Creates new <see cref="ObjPrimaryKey"/> given a metaModel and row construct the primary key string such that it is compatible to be passed as query params
      /// </summary>
      /// <param name="metaModel">The meta model to use to refer to metadata.</param>
      /// <param name="row">The row that must contain the primary key. Can be a <see cref="RowBase"/> or a dictionary.</param>
      /// <param name="projection">The name of this pages projection.</param>
      /// <returns> primary key string compatible with query params.</returns>
      public static String FromPrimaryKeyQueryParams(IMetaModel metaModel, Object row, string projection)
      {
        // FromPrimaryKey can return null, in which case no key string is produced.
        String queryPrimaryKey = ObjPrimaryKey.FromPrimaryKey(metaModel, row)?.ToFormattedKeyRef(projection, false);
        if (!String.IsNullOrEmpty(queryPrimaryKey))
        {
          // Turns "OrderNo='A'^LineNo=2^" into "OrderNo='A',LineNo=2," for a query parameter list.
          queryPrimaryKey = queryPrimaryKey.Replace(KeyRefSeparator[0].ToString(), ",");
          // Drops the trailing separator that ToFormattedKeyRef always appends after the last
          // pair.
          queryPrimaryKey = queryPrimaryKey.Remove(queryPrimaryKey.Length - 1);
          // Upper-cases the first character; an empty string reaching here would throw on index 0.
          queryPrimaryKey = char.ToUpper(queryPrimaryKey[0]) + queryPrimaryKey.Substring(1);
          if(!String.IsNullOrEmpty(queryPrimaryKey))
          {
            queryPrimaryKey = "(" + queryPrimaryKey + ")";
          }
        }
        return queryPrimaryKey;
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a row.
      /// </summary>
      /// <param name="table">The table that contains the row.</param>
      /// <param name="row">The row that must contain the primary key. Can be a <see cref="RowBase"/> or a dictionary.</param>
      /// <returns>The created primary key.</returns>
      public static ObjPrimaryKey FromPrimaryKey( IMetaTable table, Object row )
      {
         if ( table == null )
            throw new ArgumentNullException( "table" );
         if ( row == null )
            throw new ArgumentNullException( "row" );
         return FromPrimaryKey( table, new RowMemberAccessor( table, row ) );
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a dictionary.
      /// </summary>
      /// <param name="table">The table that contains the row.</param>
      /// <param name="data">The dictionary containing the data for the row, using property names with title case (first letter capital).</param>
      /// <returns>The created primary key.</returns>
      public static ObjPrimaryKey FromPrimaryKey( IMetaTable table, IReadOnlyDictionary<String, Object> data )
      {
         if ( data == null )
            throw new ArgumentNullException( "data" );
         return FromPrimaryKey( table, new DictionaryMemberAccessor( data ) );
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a table and a member accessor.
      /// </summary>
      /// <param name="table">The table that contains the row.</param>
      /// <param name="data">The wrapper that ensures that there are no hard dependendencies between this sync framework and dynamic assemblies.</param>
      /// <returns>The generated key.</returns>
      public static ObjPrimaryKey FromPrimaryKey( IMetaTable table, IMemberAccessor data )
      {
         if ( table == null )
            throw new ArgumentNullException( "table" );
         if ( data == null )
            throw new ArgumentNullException( "data" );
         IMetaDataMember[] keyComponents = GetPrimaryKey( table, serverOrdered: false );
         if ( keyComponents == null )
            return null;
         Tuple<IMetaDataMember, Object>[] values = new Tuple<IMetaDataMember, Object>[keyComponents.Length];
         for ( int i = 0; i < values.Length; i++ )
         {
            Object value;
            // A missing or null member makes the key incomplete, so no key is returned rather than
            // one with a null part.
            data.TryGetValue( keyComponents[i], out value );
            if ( value == null )
                return null;
            values[i] = Tuple.Create( keyComponents[i], value );
         }
         return new ObjPrimaryKey( table, values );
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a table and a list of changes and their stringified values.
      /// </summary>
      /// <param name="table">The table that the changes correspond to.</param>
      /// <param name="changes">The changes for the table.</param>
      /// <returns>The derived key.</returns>
      public static ObjPrimaryKey FromTransitionChanges( IMetaTable table, IEnumerable<TransitionRowField> changes )
      {
         IMetaDataMember[] pkMembers = GetPrimaryKey( table, false );
         if ( pkMembers == null )
            return null;
         Tuple<IMetaDataMember, Object>[] values = new Tuple<IMetaDataMember, Object>[pkMembers.Length];
         for ( int i = 0; i < values.Length; i++ )
         {
            // Matches on the stored column name; a key column absent from the change list yields
            // null.
            TransitionRowField change = changes.FirstOrDefault( x => x.FieldName == pkMembers[i].ColumnName );
            if ( change == null )
               return null;
            // Change values arrive as bytes and must deserialize to a non-null object to be used
            // as a key part.
            Object convertedValue = change.NewValue.ByteArrayToObject();
            if ( convertedValue == null )
               return null;
            values[i] = Tuple.Create( pkMembers[i], convertedValue );
         }
         return new ObjPrimaryKey( table, values );
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a row using the relation information.
      /// </summary>
      /// <param name="model">The model to search for object-connection keys in.</param>
      /// <param name="relation">The relation of the row.</param>
      /// <param name="row">The row which to create the foreign key from.</param>
      /// <returns>The foreign key of the row.</returns>
      public static ObjPrimaryKey FromRelation( IMetaModel model, IMetaRelation relation, Object row )
      {
         return FromRelation( model, relation, new RowMemberAccessor( relation.Table, row ) );
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a row using the relation information.
      /// </summary>
      /// <param name="model">The model to search for object-connection keys in.</param>
      /// <param name="relation">The relation of the row.</param>
      /// <param name="data">The row which to create the foreign key from.</param>
      /// <returns>The foreign key of the row.</returns>
      public static ObjPrimaryKey FromRelation( IMetaModel model, IMetaRelation relation, IReadOnlyDictionary<String, Object> data )
      {
         return FromRelation( model, relation, new DictionaryMemberAccessor( data ) );
      }

      /// <summary>
      /// Creates an <see cref="ObjPrimaryKey"/> from a row using the relation information.
      /// </summary>
      /// <param name="model">The model to search for object-connection keys in.</param>
      /// <param name="relation">The relation of the row.</param>
      /// <param name="data">The row which to create the foreign key from.</param>
      /// <returns>The foreign key of the row.</returns>
      public static ObjPrimaryKey FromRelation( IMetaModel model, IMetaRelation relation, IMemberAccessor data )
      {
         if ( relation == null )
            throw new ArgumentNullException( "relation" );

         switch ( relation.RelationType )
         {
            case RelationType.Reference:
               return FromRelationReference( relation, data );
            case RelationType.ObjectConnection:
               return FromRelationObjectConnection( model, relation, data );
            default:
               return null;
         }
      }

      /// <summary>
      /// Foreign key columns pair with referenced columns by position, so both lists must share one
      /// order.
      /// </summary>
      private static ObjPrimaryKey FromRelationReference( IMetaRelation relation, IMemberAccessor data )
      {
         IMetaDataMember[] referencedColumns = relation.ReferencedColumns.ToArray();
         Tuple<IMetaDataMember, Object>[] values = new Tuple<IMetaDataMember, Object>[referencedColumns.Length];
         for ( int i = 0; i < values.Length; i++ )
         {
            IMetaDataMember column = relation.Columns.ElementAt( i );
            Object columnValue;
            if ( data.TryGetValue( column, out columnValue ) )
            {
               values[i] = Tuple.Create( referencedColumns[i], columnValue );
            }
            else
            {
               return null;
            }
         }

         return new ObjPrimaryKey( relation.ReferencedTable, values );
      }

      /// <summary>
      /// Object connections store the target logical unit in the first relation column and its
      /// key-ref string in the second.
      /// </summary>
      private static ObjPrimaryKey FromRelationObjectConnection( IMetaModel model, IMetaRelation relation, IMemberAccessor data )
      {
         IMetaDataMember luColumn = relation.Columns.ElementAt( 0 );
         Object luValue;
         if ( !data.TryGetValue( luColumn, out luValue ) ) return null;

         IMetaDataMember keyRefColumn = relation.Columns.ElementAt( 1 );
         Object keyRefValue;
         if ( !data.TryGetValue( keyRefColumn, out keyRefValue ) ) return null;

         String luValueString = luValue as String;
         String keyRefValueString = keyRefValue as String;

         if ( luValueString == null || keyRefValueString == null )
            return null;

         return FromKeyRef( model, luValueString, keyRefValueString );
      }

      private static IDictionary<String, String> KeyRefToDictionary( String keyRef )
      {
         Dictionary<String, String> result = new Dictionary<String, String>();
         // Empty entries are dropped so the trailing '^' produced by ToKeyRef parses cleanly.
         String[] pairs = keyRef.Split( KeyRefSeparator, StringSplitOptions.RemoveEmptyEntries );
         foreach ( String pair in pairs )
         {
            // Only the first '=' splits name from value, so a value may itself contain '='.
            Int32 separator = pair.IndexOf( '=' );
            // Any pair without '=' invalidates the whole key-ref.
            if ( separator < 0 )
               return null;
            String key = pair.Substring( 0, separator ).ToUpperCaseUnderscore();
            String value = pair.Substring( separator + 1 );
            // A repeated name keeps the last value.
            result[key] = value;
         }
         return result;
      }
     
      private ObjPrimaryKey( IMetaTable table, Tuple<IMetaDataMember, Object>[] values )
      {
         _table = table;
         // Values are sorted by member Index so Equals and GetHashCode can compare position by
         // position regardless of how the key was built. The caller's array is sorted in place.
         Array.Sort( values, ( x, y ) => x.Item1.Index.CompareTo( y.Item1.Index ) );
         _values = values;
      }

      /// <summary>
      /// Adds or replaces values in the dictionary, extracting key information to use as values.
      /// </summary>
      /// <param name="values">The dictionary to write key information to.</param>
      public void ExtractValues( ref IDictionary<IMetaDataMember, Object> values )
      {
         if ( values == null )
            values = new Dictionary<IMetaDataMember, Object>();
         foreach ( Tuple<IMetaDataMember, Object> v in _values )
         {
            values[v.Item1] = v.Item2;
         }
      }

      /// <summary>
      /// Adds or replaces values in the dictionary, extracting key information using the given relation.
      /// </summary>
      /// <param name="values">The dictionary to write key information to.</param>
      /// <param name="relation">The relation that we are extracting key information using.</param>
      public void ExtractValues( IMetaRelation relation, ref IDictionary<IMetaDataMember, Object> values )
      {
         if ( relation == null )
            throw new ArgumentNullException( "relation" );

         if ( values == null )
            values = new Dictionary<IMetaDataMember, Object>();

         switch ( relation.RelationType )
         {
            case RelationType.Reference:
               ExtractValuesReference( relation, values );
               break;
            case RelationType.ObjectConnection:
               ExtractValuesObjectConnection( relation, values );
               break;
         }
      }

      private void ExtractValuesReference( IMetaRelation relation, IDictionary<IMetaDataMember, Object> values )
      {
         IMetaDataMember[] referencedColumns = relation.ReferencedColumns.ToArray();
         foreach ( Tuple<IMetaDataMember, Object> value in _values )
         {
            // Assumes every key member is among the referenced columns; an index of -1 would make
            // ElementAt throw.
            int referencedColumnIndex = Array.IndexOf( referencedColumns, value.Item1 );
            IMetaDataMember column = relation.Columns.ElementAt( referencedColumnIndex );
            values[column] = value.Item2;
         }
      }

      private void ExtractValuesObjectConnection( IMetaRelation relation, IDictionary<IMetaDataMember, Object> values )
      {
         StringBuilder sb = new StringBuilder();
         // Names are sorted so the key-ref text matches ToKeyRef ordering, e.g.
         // "CODE=34^CONTRACT_NO=12^".
         foreach ( IMetaDataMember refMember in GetPrimaryKey( Table, serverOrdered: true ).OrderBy( x => x.ColumnName ) )
         {
            String name = refMember.ColumnName.ToUpperCaseUnderscore();
            sb.Append( name );
            sb.Append( '=' );
            String val = ObjectConverter.ToString( Values.First( x => x.Item1 == refMember ).Item2 );
            sb.Append( val );
            sb.Append( '^' );
         }

         IMetaDataMember luColumn = relation.Columns.ElementAt( 0 );
         // The logical unit is written in title case, the form FromKeyRef turns back into a table
         // name.
         values[luColumn] = Table.TableName.ToTitleCase();

         IMetaDataMember keyRefColumn = relation.Columns.ElementAt( 1 );
         values[keyRefColumn] = sb.ToString();
      }

      /// <summary>
      /// Returns a string representing this primary key in a manner suitable for a <see cref="TransitionRow"/> primary key.
      /// </summary>
      /// <returns>The primary key string of this key.</returns>
      public String ToKeySeparatedValues()
      {
         StringBuilder sb = new StringBuilder();
         // Same ordering as GetPrimaryKey(serverOrdered: true), so FromKeySeparatedValues can read
         // the result back.
         foreach ( Tuple<IMetaDataMember, Object> v in (Values.OrderBy( x => x.Item1.ServerIndex ).ThenBy( x => x.Item1.Index )) )
         {
            if ( sb.Length > 0 )
            {
               sb.Append( KeySeparator );
            }
            String valueString = ObjectConverter.ToString( v.Item2 );
            sb.Append( valueString );
         }

         return sb.ToString();
      }

      /// <summary>
      /// Returns a string representing this primary key in a key-ref format for an ODATA URL.
      /// </summary>
      /// <returns>A key-ref formatted string representing this primary key.</returns>
      public String ToKeyRef()
      {
         StringBuilder sb = new StringBuilder();
         // Sorted by the normalised name so the same key always produces the same string.
         foreach ( var v in Values.Select( x => Tuple.Create( x.Item1.ColumnName.ToUpperCaseUnderscore(), ObjectConverter.ToString( x.Item2 ) ) ).OrderBy( x => x.Item1 ) )
         {
            sb.Append( v.Item1 );
            sb.Append( '=' );
            sb.Append( v.Item2 );
            sb.Append( KeyRefSeparator );
         }
         return sb.ToString();
      }

      public String ToFormattedKeyRef(String projection, Boolean urlEncode = false)
      {
         StringBuilder sb = new StringBuilder();
         // Plain strings are wrapped in single quotes; enumeration values are prefixed with the
         // app, projection and enumeration name before the quoted value. Other types pass through
         // unchanged.
         foreach (var v in Values.Select(x => { IMetaDataMember member = x.Item1; return Tuple.Create(member, (x.Item1.Enumeration == null ?(x.Item2 is String ? "'" + x.Item2?.ToString() + "'" : x.Item2) : EnumPrefix + "." + projection + "." + x.Item1.Enumeration.Name + "'" + x.Item2?.ToString() + "'")); })
          .OrderBy(x => x.Item1.ColumnName.ToUpperCaseUnderscore()))
         {
            sb.Append(v.Item1.ColumnName.ToPascalCase());
            sb.Append('=');
            // Only unquoted values can still be DateTime here; a DateTime with no matching
            // DateFormat writes nothing after '='.
            if (v.Item2 is DateTime || v.Item2 is DateTime?)
            {
               if (v.Item1.DateFormat == DateFormats.Date)
               {
                  sb.Append(((DateTime)v.Item2).ToString("yyyy-MM-dd"));
               }
               else if (v.Item1.DateFormat == DateFormats.Time)
               {
                  sb.Append(((DateTime)v.Item2).ToString("HH:mm:ss"));
               }
               else if (v.Item1.DateFormat == DateFormats.DateTime)
               {
                  // The 'Z' is a literal, so the value is written as is without converting to UTC.
                  sb.Append(((DateTime)v.Item2).ToString("yyyy-MM-ddTHH:mm:ssZ"));
               }
            }
            else if (v.Item2 is String && urlEncode && v.Item1.Enumeration == null)
            {
               // Escapes '=' and '^' so the value cannot be mistaken for key-ref separators.
               sb.Append(v.Item2.ToString().Replace("=", "%3D").Replace("^", "%5E").HandleApostrophe());
            }
            else
            {
               sb.Append(v.Item2);
            }
            sb.Append(KeyRefSeparator);
         }
         return sb.ToString();
      }

      /// <summary>
      /// Two primary keys are equal when both tables have the same table and all of the values are equal.
      /// </summary>
      /// <param name="obj">The value to test.</param>
      /// <returns>True for values that are equal.</returns>
      public override Boolean Equals( Object obj )
      {
         ObjPrimaryKey key = obj as ObjPrimaryKey;
         return key != null && Equals( key );
      }

      /// <summary>
      /// Two primary keys are equal when both tables have the same table and all of the values are equal.
      /// </summary>
      /// <param name="other">The value to test.</param>
      /// <returns>True for values that are equal.</returns>
      public Boolean Equals(ObjPrimaryKey other)
      {
          if (other == null)
            return false;

          if (ReferenceEquals(this, other))
              return true;

          // Tables are compared by reference, so keys from separately loaded models never match.
          if (!ReferenceEquals(_table, other._table))
              return false;

          if (_values.Length != other._values.Length)
            return false;

          for (int i = 0; i < _values.Length; i++)
          {
              // Tuple equality compares both the member and the value, relying on the sorted order
              // from the constructor.
              if (!Equals(_values[i], other._values[i]))
                return false;
          }

          return true;
      }

      public override Int32 GetHashCode()
      {
         // Tables are compared by reference, so the object hash is used, matching Equals.
         Int32 hashCode = ((Object) _table).GetHashCode();
         hashCode = CombineHashCodes( hashCode, _values.Length.GetHashCode() );
         for ( int i = 0; i < _values.Length; i++ )
         {
            Object obj = _values[i];
            // The hash covers each member and value pair; 13 stands in for a null entry.
            Int32 objHashCode = obj == null ? 13 : obj.GetHashCode();
            hashCode = CombineHashCodes( hashCode, objHashCode );
         }
         return hashCode;
      }

      private static IMetaDataMember[] GetPrimaryKey( IMetaTable table, Boolean serverOrdered )
      {
         // Only the database key is used; null means the table has no usable key and callers
         // return null.
         IEnumerable<IMetaDataMember> key = table.Key( KeyChoice.Database );
         if ( serverOrdered && key != null )
         {
            return key
               .OrderBy( x => x.ServerIndex )
               .ThenBy( x => x.Index )
               .ToArray();
         }
         return key == null ? null : key.ToArray();
      }

      private static Int32 CombineHashCodes( Int32 h1, Int32 h2 )
      {
         // The h1 * 33 XOR h2 mix, so the order of the values affects the result.
         return ((h1 << 5) + h1) ^ h2;
      }
   }
}
