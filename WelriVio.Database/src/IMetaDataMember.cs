using System;
using System.Reflection;

namespace WelriVio.Database
{
   /// <summary>
   /// Metadata for one mapped property. It inherits the column name, type and Mandatory flag from
   /// the column spec interfaces.
   /// </summary>
   public interface IMetaDataMember : INullableTypedColumnSpec
   {
      string PropertyName { get; }
      string DisplayName { get; }
      // Parameters for formatting of the member value
      int MaxLength { get; }
      /// <summary>
      /// Scale is the number of digits after the decimal point for numeric columns.
      /// </summary>
      int Scale { get; }
      TextFormats TextFormat { get; }
      DateFormats DateFormat { get; }
      NumberFormat NumberFormat { get; }
      // Parameters for the database manager
      bool Insertable { get; }
      bool Updateable { get; }
      bool PrimaryKey { get; }
      /// <summary>
      /// ServerPrimaryKey is kept apart from PrimaryKey, so the local key and the server key may
      /// differ.
      /// </summary>
      bool ServerPrimaryKey { get; }
      bool AutoIncrement { get; }
      // Access to the property reflection stuff
      PropertyInfo Property { get; }
      FieldInfo Storage { get; }
      // The enumeration structure, if the column has one
      IMetaEnumeration Enumeration { get; }
      // The index into the data rows of the column value (assigned internally)
      int Index { get; }
      int? ServerIndex { get; }
      // This relates to the table property.  That is, if the property is a string
      // value, the property is actually an indexer whose name is "Item" and this
      // propetry returns a read-plus write property info that allows us to set
      // the value out of a string array.
      PropertyInfo StringIndexer { get; }

      // Internal convenience read-only accessors
      MemberInfo MemberInfo { get; }
      /// <summary>
      /// Sync decides when this member is sent on update; see SyncRule.
      /// </summary>
      SyncRule Sync { get; }
      bool IsBinary { get; }
      bool IsLongText { get; }
      // This is true if this member has created a new table - in other wordsit's
      // allowable for us to dynamically add this table.  The other way around is
      // usuall false so we won't add tables for example for reference columns which
      // have no backing storage anyway
      bool IsReferenceSource { get; }
      /// <summary>
      /// The widget a custom field asks for; Default for every other column.
      /// </summary>
      CustomFieldUiObject UiObject { get; }
   }
}
