/*
 * Filters one attribute with an SQL-style LIKE pattern, in two ways. ToExpression builds a query
 * expression, and Match tests a single record in memory by turning the pattern into a regex. Both
 * paths resolve the attribute through AttributePathInfo.Get, using the data source's metadata,
 * projection and entity names. In both, date values are turned into formatted text before they are
 * compared. The regex is built on the first in-memory match and then kept for later calls.
 */
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Formatters;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Utility;
using System;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using TypeCode = WelriVio.Utility.TypeCode;

namespace WelriVio.AppData.AttributeExpressions
{
   /// <summary>
   /// An expression that compares the attribute value with a pattern value
   /// using the SQL LIKE expression.
   /// </summary>
   public sealed class AttributeLikeExpression : AttributeExpression
   {
      /// <summary>
      /// Null until MatchRecordValue first needs it, then reused for every later record, since
      /// Value never changes.
      /// </summary>
      private Regex _matchRegex;

      public override AttributeExpressionType Type => AttributeExpressionType.Like;

      /// <summary>
      /// Attribute name
      /// </summary>
      public string AttributeName { get; }

      /// <summary>
      /// Value to be used; use % as a multi-char wildcard
      /// </summary>
      public string Value { get; }

      /// <summary>
      /// Both arguments must be non-null; an empty Value is accepted.
      /// </summary>
      internal AttributeLikeExpression(string attributeName, string value)
      {
         if (attributeName == null)
            throw new ArgumentNullException(nameof(attributeName));

         if (value == null)
            throw new ArgumentNullException(nameof(value));

         AttributeName = attributeName;
         Value = value;
      }

      internal override Expression ToExpression(EntityDataSource dataSource)
      {
         var attribute = AttributePathInfo.Get(dataSource.Metadata, dataSource.ProjectionName, dataSource.EntityName, AttributeName);
         // When the name does not resolve through the metadata, it is read as a variable access
         // instead of an attribute access.
         Expression source = attribute != null ? WeltadorExpression.AttributeAccess(attribute) : WeltadorExpression.VarAccess(AttributeName);

         // Nullable DateTime columns are compared as text in the column's configured date format,
         // so the pattern is matched against that text rather than the raw date.
         if (attribute?.Member.ColumnType == typeof(DateTime?))
         {
            var format = Expression.Constant(DateFormatter.DateFormatToFormatString(attribute.Member.DateFormat));
            source = WeltadorExpression.Method("Internal.FormatDateTime", source, format);
         }
         Expression value = Expression.Constant(new DynamicValue(Value));

         return WeltadorExpression.Like(source, value);
      }

      internal override bool Match(EntityDataSource dataSource, EntityRecord record)
      {
         if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
         if (record == null) throw new ArgumentNullException(nameof(record));

         var attribute = AttributePathInfo.Get(dataSource.Metadata, dataSource.ProjectionName, dataSource.EntityName, AttributeName);
         // Names that do not resolve, and column types outside the list in CanLikeOnAttribute,
         // drop through to the false result below.
         if (attribute != null && CanLikeOnAttribute(attribute))
         {
            var value = record[attribute];
            string toSearch = null;
            // Dates go through the attribute's formatter, mirroring the date formatting in
            // ToExpression; every other value is converted by ObjectConverter.ToString.
            if (value is DateTime)
            {
               toSearch = AttributeFormatter.For(attribute.Member).Format(value);
            }
            else
            {
               toSearch = ObjectConverter.ToString(value);
            }

            // A value that converts to null never matches.
            if (toSearch != null)
            {
               return MatchRecordValue(toSearch);
            }
         }

         // if we don't know the value to match, then all matching fails :-(
         // note: we could also return TRUE instead but not sure which behavior is better
         return false;
      }

      private bool MatchRecordValue(string toSearch)
      {
         // Regex.Escape leaves '_' and '%' as they are, so they can be swapped for regex wildcards
         // afterwards. Example: "ab_%" becomes "ab..*", which matches "abc" and "abcdef" but not
         // "ab".
         if (_matchRegex == null)
         {
            // Convert the SQL-style LIKE pattern into a regex for matching
            // See https://learn.microsoft.com/en-us/sql/t-sql/language-elements/like-transact-sql?view=sql-server-ver16#pattern-matching
            string pattern = Regex.Escape(Value)
               .Replace('_', '.') // '_' is a single-char wildcard
               .Replace("%", ".*"); // '%' is a multi-char wildcard

            // \A and \z anchor the whole string, IgnoreCase makes matching case-insensitive, and
            // Singleline lets '.' cross newlines. The ten-second timeout throws
            // RegexMatchTimeoutException instead of running on.
            _matchRegex = new Regex(@"\A" + pattern + @"\z", RegexOptions.IgnoreCase | RegexOptions.Singleline, TimeSpan.FromSeconds(10));
         }
         return _matchRegex.IsMatch(toSearch);
      }

      private static bool CanLikeOnAttribute(AttributePathInfo attribute)
      {
         // The nullable wrapper is removed first, so a column of type int? is checked as Int32.
         var type = TypeHelper.ValidateDbType(TypeHelper.GetNonNullableType(attribute.Member.ColumnType));
         switch (type)
         {
            case TypeCode.Int16:
            case TypeCode.Int32:
            case TypeCode.Int64:
            case TypeCode.Double:
            case TypeCode.Decimal:
            case TypeCode.DateTime:
            case TypeCode.String:
            case TypeCode.Enumeration:
               return true;
         }

         return false;
      }

      public override string ToString()
      {
         // Value is printed as it stands, without escaping quotes.
         return AttributeName + " LIKE '" + Value + "'";
      }
   }
}
