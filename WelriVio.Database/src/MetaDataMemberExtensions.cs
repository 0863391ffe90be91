/*
 * Extension methods on metadata members that resolve property names to members, convert raw values
 * into a member's column type, derive a member with one setting changed, and read, write or clone
 * a member's value on a row object. The comma-separated name overload splits and trims the text,
 * then defers to the sequence overload, which resolves each name through the single-name lookup.
 * GetValue and SetValue try the same access paths in the same order, so a member is read and
 * written the same way. CloneValue builds on GetValue and copies byte arrays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using WelriVio.Localization;
using WelriVio.Utility;
using TypeCode = WelriVio.Utility.TypeCode;

namespace WelriVio.Database
{
    public static class MetaDataMemberExtensions
    {
        /// <summary>
        /// Returns null without logging when members is null, holds only nulls, or the name is
        /// empty. Otherwise it returns the first member whose PropertyName matches ignoring case,
        /// so "status" finds a member named "Status". A warning naming the property and class is
        /// logged only when no member matches.
        /// </summary>
        public static IMetaDataMember GetMemberForProperty(this IEnumerable<IMetaDataMember> members, string propertyName, string className, ILogger logger)
        {
            IMetaDataMember answer = null;

            if (members != null && members.Any(x => x != null) && !string.IsNullOrEmpty(propertyName))
            {
                answer = members.Where(x =>
                    x != null &&
                    propertyName.Equals(x.PropertyName, StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();

                if (answer == null)
                {
                    logger.Warning(Strings.PropertyNotFound, propertyName, className);
                }
            }

            return answer;
        }

        public static IEnumerable<IMetaDataMember> GetMembersForProperties(this IEnumerable<IMetaDataMember> members, IEnumerable<string> propertyNames, string className, ILogger logger)
        {
            IEnumerable<IMetaDataMember> answer = null;

            if (members != null && propertyNames != null)
            {
                // Distinct collapses names that reach the same member, so "Code,code" yields a
                // single member.
                var array = propertyNames.Select(x => members.GetMemberForProperty(x, className, logger)).Distinct().ToArray();
                // No names at all gives an empty array, and the result stays null.
                if (array.Any())
                {
                    // One unresolved name makes the whole result null, even though the other names
                    // were found. Each missing name has already been logged by the single-name
                    // lookup.
                    if (!array.Any(x => x == null))
                    {
                        answer = array;
                    }
                }
            }

            return answer;
        }

        public static IEnumerable<IMetaDataMember> GetMembersForProperties(this IEnumerable<IMetaDataMember> members, string propertyNames, string className, ILogger logger)
        {
            if (members == null || string.IsNullOrEmpty(propertyNames))
            {
                return null;
            }

            // "Code, Name" becomes "Code" and "Name". An empty segment, as in "Code,,Name",
            // resolves to null without a warning, so the whole result is null.
            return members.GetMembersForProperties(propertyNames.Split(',').Select(x => x.Trim()), className, logger);
        }

        public static object ConvertValue(this IMetaDataMember member, object value)
        {
            if (member == null)
            {
                throw new ArgumentNullException(nameof(member));
            }

            // Null is passed through only when the column type can hold null; otherwise it is
            // rejected.
            if (value == null)
            {
                if (!member.ColumnType.IsNullAssignable())
                {
                    throw new ArgumentNullException(nameof(value));
                }

                return null;
            }

            // The switch uses the non-nullable form of the column type, so an int? column converts
            // like an int column.
            switch (member.ColumnType.GetNonNullableType().GetTypeCode())
            {
                case TypeCode.Boolean:
                    return value.ToBoolean();

                case TypeCode.ByteArray:
                    return value.ToByteArray();

                case TypeCode.DateTime:
                    return value.ToDateTime();

                case TypeCode.Decimal:
                    return value.ToDecimal();

                case TypeCode.Double:
                    return value.ToDouble();

                case TypeCode.Enum:
                    // The value is turned into a string and mapped through the member's
                    // Enumeration to its local value. A value that maps to nothing is rejected
                    // below.
                    value = EnumerationHelper.LocalValue(member.Enumeration, ObjectConverter.ToString(value));
                    if (value == null)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value));
                    }

                    return value;

                case TypeCode.Guid:
                    return value.ToGuid();

                case TypeCode.Int16:
                    return value.ToShort();

                case TypeCode.Int32:
                    return value.ToInt();

                case TypeCode.Int64:
                    return value.ToLong();

                case TypeCode.String:
                    return ObjectConverter.ToString(value);

                // Type codes without a case above are rejected, not passed through.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        public static IMetaDataMember SetIndexer(this IMetaDataMember source, PropertyInfo stringIndexer)
        {
            // Members are not changed in place. When the indexer differs, every property is copied
            // into a new member with only StringIndexer replaced. Otherwise the same instance
            // comes back, and a null source gives null, so callers must use the return value.
            return source != null && source.StringIndexer != stringIndexer
                ? MetaDataMember.Create(
                    source.ColumnName,
                    source.DisplayName,
                    source.Mandatory,
                    source.Insertable,
                    source.Updateable,
                    source.MaxLength,
                    source.Scale,
                    source.Storage,
                    source.Property,
                    source.AutoIncrement,
                    source.PrimaryKey,
                    source.ServerPrimaryKey,
                    source.TextFormat,
                    source.DateFormat,
                    source.NumberFormat,
                    source.Enumeration,
                    source.Index,
                    source.ServerIndex,
                    stringIndexer,
                    source.PropertyName,
                    source.ColumnType,
                    source.Sync,
                    source.IsBinary,
                    source.IsLongText,
                    source.IsReferenceSource)
                : source;
        }

        public static IMetaDataMember SetSyncRule(this IMetaDataMember source, SyncRule sync)
        {
            // Works like SetIndexer, replacing only Sync. An unchanged rule returns the same
            // instance.
            return source != null && source.Sync != sync
                ? MetaDataMember.Create(
                    source.ColumnName,
                    source.DisplayName,
                    source.Mandatory,
                    source.Insertable,
                    source.Updateable,
                    source.MaxLength,
                    source.Scale,
                    source.Storage,
                    source.Property,
                    source.AutoIncrement,
                    source.PrimaryKey,
                    source.ServerPrimaryKey,
                    source.TextFormat,
                    source.DateFormat,
                    source.NumberFormat,
                    source.Enumeration,
                    source.Index,
                    source.ServerIndex,
                    source.StringIndexer,
                    source.PropertyName,
                    source.ColumnType,
                    sync,
                    source.IsBinary,
                    source.IsLongText,
                    source.IsReferenceSource)
                : source;
        }

        public static void SetValue(this IMetaDataMember member, object row, object value)
        {
            if (member == null)
            {
                throw new ArgumentNullException(nameof(member));
            }

            if (row == null)
            {
                throw new ArgumentNullException(nameof(row));
            }

            // A row implementing IFastMemberAccess handles the write itself, so Storage, Property
            // and StringIndexer are not consulted for it.
            if (row is IFastMemberAccess access)
            {
                access.SetMemberValue(member, value);
                return;
            }

            // Storage is tried before Property. Keep this order matching GetValue so reads and
            // writes use the same member.
            if (member.Storage != null)
            {
                member.Storage.SetValue(row, value);
                return;
            }

            if (member.Property != null)
            {
                member.Property.SetValue(row, value, null);
                return;
            }

            if (member.StringIndexer != null)
            {
                // The indexer gets the member's PropertyName as its single index argument, so a
                // member named "Status" is written as row["Status"].
                member.StringIndexer.SetValue(row, value, new[] { member.PropertyName });
                return;
            }

            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Member '{0}' not found on row of type '{1}'", member.PropertyName, row.GetType().FullName));
        }

        public static object GetValue(this IMetaDataMember member, object row)
        {
            if (member == null)
            {
                throw new ArgumentNullException(nameof(member));
            }

            if (row == null)
            {
                throw new ArgumentNullException(nameof(row));
            }

            // Mirrors SetValue's order: fast access, then Storage, then Property, then the string
            // indexer keyed by PropertyName.
            if (row is IFastMemberAccess access)
            {
                return access.GetMemberValue(member);
            }

            if (member.Storage != null)
            {
                return member.Storage.GetValue(row);
            }

            if (member.Property != null)
            {
                return member.Property.GetValue(row, null);
            }

            if (member.StringIndexer != null)
            {
                return member.StringIndexer.GetValue(row, new[] { member.PropertyName });
            }

            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Member '{0}' not found on row of type '{1}'", member.PropertyName, row.GetType().FullName));
        }

        public static object CloneValue(this IMetaDataMember member, object row)
        {
            object answer = member.GetValue(row);

            if (answer != null)
            {
                // Byte arrays are copied so the clone and the source row do not share one array.
                // Other values are returned as GetValue produced them.
                if (member.ColumnType.GetNonNullableType().GetTypeCode() == TypeCode.ByteArray)
                {
                    answer = ((byte[])answer).Clone();
                }
            }

            return answer;
        }
    }
}
