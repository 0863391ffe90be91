using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelriVio.Utility
{
    /// <summary>
    /// Type questions for reflection and the database layer.
    /// </summary>
    public static class TypeHelper
    {
        private static readonly Dictionary<Type, TypeCode> TypeCodes = new Dictionary<Type, TypeCode>
        {
            { typeof(bool), TypeCode.Boolean },
            { typeof(char), TypeCode.Char },
            { typeof(sbyte), TypeCode.SByte },
            { typeof(byte), TypeCode.Byte },
            { typeof(short), TypeCode.Int16 },
            { typeof(ushort), TypeCode.UInt16 },
            { typeof(int), TypeCode.Int32 },
            { typeof(uint), TypeCode.UInt32 },
            { typeof(long), TypeCode.Int64 },
            { typeof(ulong), TypeCode.UInt64 },
            { typeof(double), TypeCode.Double },
            { typeof(decimal), TypeCode.Decimal },
            { typeof(DateTime), TypeCode.DateTime },
            { typeof(string), TypeCode.String },
            { typeof(Guid), TypeCode.Guid },
            { typeof(byte[]), TypeCode.ByteArray },
            { typeof(DateTimeOffset), TypeCode.DateTimeOffset },
            { typeof(TimeSpan), TypeCode.TimeSpan },
        };

        /// <summary>
        /// The types a database column can hold.
        /// </summary>
        private static readonly HashSet<TypeCode> DbTypeCodes = new HashSet<TypeCode>
        {
            TypeCode.Boolean, TypeCode.Int16, TypeCode.Int32, TypeCode.Int64, TypeCode.Double, TypeCode.Decimal,
            TypeCode.DateTime, TypeCode.String, TypeCode.Guid, TypeCode.ByteArray, TypeCode.Enumeration,
        };

        /// <summary>
        /// Null gives Empty, an enum Enumeration, and a type with no code of its own (a nullable
        /// one included) Object.
        /// </summary>
        public static TypeCode GetTypeCode(this Type type)
        {
            if (type == null)
                return TypeCode.Empty;
            if (type.GetTypeInfo().IsEnum)
                return TypeCode.Enumeration;
            return TypeCodes.TryGetValue(type, out var code) ? code : TypeCode.Object;
        }

        /// <summary>
        /// The type's code when a database column can hold it, otherwise Object.
        /// </summary>
        public static TypeCode ValidateDbType(Type type)
        {
            var code = GetTypeCode(type);
            return DbTypeCodes.Contains(code) ? code : TypeCode.Object;
        }

        public static bool IsNullableType(Type type)
        {
            return type != null && type.GetTypeInfo().IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public static bool IsNullAssignable(this Type type)
        {
            return !type.GetTypeInfo().IsValueType || IsNullableType(type);
        }

        public static Type GetNonNullableType(this Type type)
        {
            return IsNullableType(type) ? type.GenericTypeArguments[0] : type;
        }

        public static object GetDefault(Type type)
        {
            return type.GetTypeInfo().IsValueType && !IsNullableType(type) ? Activator.CreateInstance(type) : null;
        }

        public static bool CanCast(Type fromType, Type toType)
        {
            return toType.GetTypeInfo().IsAssignableFrom(fromType.GetTypeInfo());
        }

        /// <summary>
        /// The element type of a sequence, or the type itself when it is not one.
        /// </summary>
        public static Type GetElementType(Type seqType)
        {
            return FindElementType(seqType) ?? seqType;
        }

        /// <summary>
        /// The element type of a sequence (a string is not one), or null.
        /// </summary>
        public static Type FindElementType(Type seqType)
        {
            if (seqType == null || seqType == typeof(string))
                return null;
            if (seqType.IsArray)
                return seqType.GetElementType();
            var enumerable = FindIEnumerable(seqType);
            return enumerable?.GenericTypeArguments[0];
        }

        private static Type FindIEnumerable(Type seqType)
        {
            var info = seqType.GetTypeInfo();
            if (info.IsGenericType && info.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return seqType;
            return info.ImplementedInterfaces.FirstOrDefault(i =>
                i.GetTypeInfo().IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
        }

        /// <summary>
        /// A public property (static, instance or indexer) by name; null when there is none.
        /// </summary>
        public static PropertyInfo GetPropertyInfo(Type type, string name)
        {
            return type.GetRuntimeProperties().FirstOrDefault(p => p.Name == name
                && ((p.GetMethod?.IsPublic ?? false) || (p.SetMethod?.IsPublic ?? false)));
        }

        public static PropertyInfo GetPropertyInfoForGet(Type type, string name)
        {
            return type.GetRuntimeProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0
                && p.GetMethod != null && p.GetMethod.IsPublic && !p.GetMethod.IsStatic);
        }

        public static PropertyInfo GetPropertyInfoForSet(Type type, string name)
        {
            return type.GetRuntimeProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0
                && p.SetMethod != null && p.SetMethod.IsPublic && !p.SetMethod.IsStatic);
        }

        /// <summary>
        /// An instance field by name, private ones included.
        /// </summary>
        public static FieldInfo GetField(Type type, string name)
        {
            return type.GetRuntimeFields().FirstOrDefault(f => f.Name == name && !f.IsStatic);
        }
    }
}
