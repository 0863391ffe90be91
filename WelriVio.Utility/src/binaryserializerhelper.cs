/*
 * Turns a supported value into a byte array whose first byte is a type code from TypeHelper and
 * whose remaining bytes hold the value, and reads such arrays back into boxed values.
 * ObjectToByteArray and ByteArrayToObject must agree on the layout for each code, so a change to
 * one switch needs the matching change in the other. Enumerations go through a private helper pair
 * that also stores the enum's type name. Multi-byte numbers come from BitConverter in the
 * machine's byte order, so the writer and the reader need the same byte order.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;

#endregion

namespace WelriVio.Utility
{
    /// <summary>
    /// Serialize various objects to/from byte arrays
    /// </summary>
    public static class BinarySerializerHelper
    {
        /// <summary>
        /// Serialize an object to a byte array.
        /// </summary>
        /// <param name="value">The object to serialize</param>
        public static byte[] ObjectToByteArray(object value)
        {
            // Null maps to null instead of an array, and ByteArrayToObject maps null back to null,
            // so null survives a round trip.
            if (value == null)
            {
                return null;
            }

            Type valueType = value.GetType();
            // The code depends only on the runtime type, and any code the switch below does not
            // list ends in NotSupportedException.
            TypeCode valueTypeCode = TypeHelper.GetTypeCode(valueType);

            List<byte> result = new List<byte>();

            // First byte tells us the type
            result.Add((byte)valueTypeCode);

            // Fixed sizes after the code byte are: Boolean and Byte 1; Char, Int16 and UInt16 2;
            // Int32 and UInt32 4; Double, Int64, UInt64 and TimeSpan 8. ByteArray and String take
            // all remaining bytes. For example, on a little-endian machine the Int32 5 becomes the
            // code byte followed by 5, 0, 0, 0.
            switch (valueTypeCode)
            {
                case TypeCode.Boolean:
                    result.AddRange(BitConverter.GetBytes((bool)value));
                    break;
                case TypeCode.Byte:
                    result.Add((byte)value);
                    break;
                case TypeCode.ByteArray:
                    result.AddRange((byte[])value);
                    break;
                case TypeCode.Char:
                    result.AddRange(BitConverter.GetBytes((char)value));
                    break;
                case TypeCode.DateTime:
                    // This takes ten bytes in all: the code, eight bytes of ticks, then the Kind,
                    // which the reader takes from index 9.
                    DateTime dateTime = (DateTime)value;
                    result.AddRange(BitConverter.GetBytes(dateTime.Ticks));
                    result.Add((byte)dateTime.Kind);
                    break;
                case TypeCode.DateTimeOffset:
                    // This takes seventeen bytes: the code, the clock ticks, then the offset
                    // ticks, which are read back from indexes 1 and 9.
                    DateTimeOffset dateTimeOffset = (DateTimeOffset)value;
                    result.AddRange(BitConverter.GetBytes(dateTimeOffset.Ticks));
                    result.AddRange(BitConverter.GetBytes(dateTimeOffset.Offset.Ticks));
                    break;
                case TypeCode.Decimal:
                    // decimal.GetBits yields four ints; written in order they occupy indexes 1, 5,
                    // 9 and 13, where the reader expects them.
                    int[] decimalBits = decimal.GetBits((decimal)value);
                    result.AddRange(BitConverter.GetBytes(decimalBits[0]));
                    result.AddRange(BitConverter.GetBytes(decimalBits[1]));
                    result.AddRange(BitConverter.GetBytes(decimalBits[2]));
                    result.AddRange(BitConverter.GetBytes(decimalBits[3]));
                    break;
                case TypeCode.Double:
                    result.AddRange(BitConverter.GetBytes((double)value));
                    break;
                case TypeCode.Enumeration:
                    EnumerationToByteArray(value, valueType, result);
                    break;
                case TypeCode.Guid:
                    // Guid.ToByteArray yields 16 bytes, so the whole array is 17 bytes long.
                    result.AddRange(((Guid)value).ToByteArray());
                    break;
                case TypeCode.Int16:
                    result.AddRange(BitConverter.GetBytes((Int16)value));
                    break;
                case TypeCode.Int32:
                    result.AddRange(BitConverter.GetBytes((Int32)value));
                    break;
                case TypeCode.Int64:
                    result.AddRange(BitConverter.GetBytes((Int64)value));
                    break;
                case TypeCode.SByte:
                    // The bit pattern is kept: -1 is stored as 0xFF, and the reader's cast back to
                    // sbyte restores -1.
                    result.Add((byte)(SByte)value);
                    break;
                case TypeCode.String:
                    // Encoding.Unicode writes UTF-16 at two bytes per char, so "Hi" takes four
                    // bytes after the code, and an empty string leaves only the code byte.
                    result.AddRange(Encoding.Unicode.GetBytes((string)value));
                    break;
                case TypeCode.TimeSpan:
                    result.AddRange(BitConverter.GetBytes(((TimeSpan)value).Ticks));
                    break;
                case TypeCode.UInt16:
                    result.AddRange(BitConverter.GetBytes((UInt16)value));
                    break;
                case TypeCode.UInt32:
                    result.AddRange(BitConverter.GetBytes((UInt32)value));
                    break;
                case TypeCode.UInt64:
                    result.AddRange(BitConverter.GetBytes((UInt64)value));
                    break;
                default:
                    throw new NotSupportedException("Cannot serialize object of type " + valueType.FullName);
            }

            return result.ToArray();
        }

        /// <summary>
        /// After the Enumeration code already in the list, this appends one byte holding the length
        /// of the UTF-8 assembly-qualified type name, the name itself, the code of the underlying
        /// integral type, and then the value in that type's width.
        /// </summary>
        private static void EnumerationToByteArray(object value, Type valueType, List<byte> result)
        {
            TypeCode valueTypeCode = TypeHelper.GetTypeCode(System.Enum.GetUnderlyingType(valueType));
            // The assembly-qualified name lets Type.GetType resolve the enum on the reading side,
            // so its assembly must be loadable there.
            byte[] typeNameBytes = Encoding.UTF8.GetBytes(valueType.AssemblyQualifiedName);

            // Byte array containing name of enumeration type
            result.Add((byte)typeNameBytes.Length);
            result.AddRange(typeNameBytes);

            // Byte containing type if the underlying enumeration type
            result.Add((byte)valueTypeCode);

            // Unboxing a boxed enum to its underlying integral type is allowed, which is why each
            // case casts value straight to that type.
            switch (valueTypeCode)
            {
                case TypeCode.Byte:
                    result.Add((byte)value);
                    break;
                case TypeCode.Int16:
                    result.AddRange(BitConverter.GetBytes((Int16)value));
                    break;
                case TypeCode.Int32:
                    result.AddRange(BitConverter.GetBytes((Int32)value));
                    break;
                case TypeCode.Int64:
                    result.AddRange(BitConverter.GetBytes((Int64)value));
                    break;
                case TypeCode.SByte:
                    result.Add((byte)(SByte)value);
                    break;
                case TypeCode.UInt16:
                    result.AddRange(BitConverter.GetBytes((UInt16)value));
                    break;
                case TypeCode.UInt32:
                    result.AddRange(BitConverter.GetBytes((UInt32)value));
                    break;
                case TypeCode.UInt64:
                    result.AddRange(BitConverter.GetBytes((UInt64)value));
                    break;
            }
        }

        /// <summary>
        /// Deserialize a byte array. If object was serialized using ObjectToByteArray, the 
        /// type will be correct. If object was serialized by some other method, it can be 
        /// deserialized as String.
        /// </summary>
        /// <param name="value">The byte array</param>
        public static object ByteArrayToObject(this byte[] value)
        {
            if (value == null)
            {
                return null;
            }

            // An empty array throws because there is no type byte. An array holding only the code
            // byte still works for ByteArray and String, giving an empty result.
            if (value.Length < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            // First byte contains the type
            TypeCode valueTypeCode = (TypeCode)value[0];
            // value[0] selects the layout, and each case reads its fields from index 1 on. An
            // array too short for its layout ends in an exception from BitConverter or the
            // indexer.
            switch (valueTypeCode)
            {
                case TypeCode.Boolean:
                    return BitConverter.ToBoolean(value, 1);
                case TypeCode.Byte:
                    return value[1];
                case TypeCode.ByteArray:
                    // Everything after the code byte is copied, so a one-byte array gives an empty
                    // array.
                    int byteLength = value.Length - 1;
                    byte[] resultBytes = new byte[byteLength];
                    Array.Copy(value, 1, resultBytes, 0, byteLength);
                    return resultBytes;
                case TypeCode.Char:
                    return BitConverter.ToChar(value, 1);
                case TypeCode.DateTime:
                    return new DateTime(BitConverter.ToInt64(value, 1), (DateTimeKind)value[9]);
                case TypeCode.DateTimeOffset:
                    return new DateTimeOffset(BitConverter.ToInt64(value, 1), TimeSpan.FromTicks(BitConverter.ToInt64(value, 9)));
                case TypeCode.Decimal:
                    return new decimal(new int[]
                    {
                        BitConverter.ToInt32(value, 1),
                        BitConverter.ToInt32(value, 5),
                        BitConverter.ToInt32(value, 9),
                        BitConverter.ToInt32(value, 13),
                    });
                case TypeCode.Double:
                    return BitConverter.ToDouble(value, 1);
                case TypeCode.Enumeration:
                    return ByteArrayToEnumeration(value);
                case TypeCode.Guid:
                    // The Guid constructor accepts only 16 bytes, so this case needs an array of
                    // exactly 17.
                    int guidByteLength = value.Length - 1;
                    byte[] guidBytes = new byte[guidByteLength];
                    Array.Copy(value, 1, guidBytes, 0, guidByteLength);
                    return new Guid(guidBytes);
                case TypeCode.Int16:
                    return BitConverter.ToInt16(value, 1);
                case TypeCode.Int32:
                    return BitConverter.ToInt32(value, 1);
                case TypeCode.Int64:
                    return BitConverter.ToInt64(value, 1);
                case TypeCode.SByte:
                    return (sbyte)value[1];
                case TypeCode.String:
                    return Encoding.Unicode.GetString(value, 1, value.Length - 1);
                case TypeCode.TimeSpan:
                    return new TimeSpan(BitConverter.ToInt64(value, 1));
                case TypeCode.UInt16:
                    return BitConverter.ToUInt16(value, 1);
                case TypeCode.UInt32:
                    return BitConverter.ToUInt32(value, 1);
                case TypeCode.UInt64:
                    return BitConverter.ToUInt64(value, 1);
                default:
                    // Unknown codes end here, including codes that ObjectToByteArray never writes,
                    // such as the Enumeration underlying codes.
                    throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        /// <summary>
        /// Reads the layout written by EnumerationToByteArray. For example, with a 40-byte type
        /// name at indexes 2 through 41, the underlying code sits at 42 and the value starts at 43.
        /// </summary>
        private static object ByteArrayToEnumeration(byte[] value)
        {
            byte typeNameByteLength = value[1];
            // Type.GetType returns null when the name cannot be resolved, and Enum.ToObject then
            // throws.
            Type enumerationType = Type.GetType(Encoding.UTF8.GetString(value, 2, typeNameByteLength));
            TypeCode enumerationTypeCode = (TypeCode)value[typeNameByteLength + 2];

            object enumValue;
            switch (enumerationTypeCode)
            {
                case TypeCode.Byte:
                    enumValue = value[typeNameByteLength + 3];
                    break;
                case TypeCode.Int16:
                    enumValue = BitConverter.ToInt16(value, typeNameByteLength + 3);
                    break;
                case TypeCode.Int32:
                    enumValue = BitConverter.ToInt32(value, typeNameByteLength + 3);
                    break;
                case TypeCode.Int64:
                    enumValue = BitConverter.ToInt64(value, typeNameByteLength + 3);
                    break;
                case TypeCode.SByte:
                    enumValue = (sbyte)value[typeNameByteLength + 3];
                    break;
                case TypeCode.UInt16:
                    enumValue = BitConverter.ToUInt16(value, typeNameByteLength + 3);
                    break;
                case TypeCode.UInt32:
                    enumValue = BitConverter.ToUInt32(value, typeNameByteLength + 3);
                    break;
                case TypeCode.UInt64:
                    enumValue = BitConverter.ToUInt64(value, typeNameByteLength + 3);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value));
            }
            // Enum.ToObject turns the raw integral value into a boxed value of the enum type.
            return Enum.ToObject(enumerationType, enumValue);
        }
    }
}
