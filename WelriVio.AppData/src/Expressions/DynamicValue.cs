/*
 * Loosely typed value used by the expression engine; its operators choose their behaviour from the
 * run-time types of both operands. Compare checks null first, then bool by truthiness, DateTime
 * (parsing a string side), numbers (parsing a numeric string), and falls back to ordinal text.
 * Equality means that comparison gives zero. Arithmetic stays in long when both sides are integral
 * and uses double otherwise. + joins text when either side is a string. Non-string values hash by
 * their numeric value, so 1 and 1.0 hash alike.
 */
using System;
using System.Globalization;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// A value whose type is known only at run time. Comparisons and arithmetic follow the values:
    /// numbers of any type compare as numbers, a numeric string compares with a number, and null
    /// equals only null and is neither less nor greater than anything.
    /// </summary>
    public struct DynamicValue : IEquatable<DynamicValue>
    {
        public object Value { get; }

        public DynamicValue(object value)
        {
            // Unwraps a nested DynamicValue, so wrapping a value twice still leaves a single
            // level.
            Value = value is DynamicValue inner ? inner.Value : value;
        }

        public static implicit operator DynamicValue(bool value) => new DynamicValue(value);
        public static implicit operator DynamicValue(long value) => new DynamicValue(value);
        public static implicit operator DynamicValue(double value) => new DynamicValue(value);
        public static implicit operator DynamicValue(string value) => new DynamicValue(value);
        public static implicit operator DynamicValue(DateTime value) => new DynamicValue(value);

        /// <summary>
        /// Truthiness: null, false, zero and the empty string are false.
        /// </summary>
        public static explicit operator bool(DynamicValue value) => IsTrue(value.Value);

        public static bool operator ==(DynamicValue x, DynamicValue y) => AreEqual(x.Value, y.Value);
        public static bool operator !=(DynamicValue x, DynamicValue y) => !AreEqual(x.Value, y.Value);
        /// <summary>
        /// Compare gives null when either side is null, so each of these four operators is false
        /// there: null &lt; 1 and null &gt;= 1 are both false.
        /// </summary>
        public static bool operator <(DynamicValue x, DynamicValue y) => Compare(x.Value, y.Value) is int c && c < 0;
        public static bool operator >(DynamicValue x, DynamicValue y) => Compare(x.Value, y.Value) is int c && c > 0;
        public static bool operator <=(DynamicValue x, DynamicValue y) => Compare(x.Value, y.Value) is int c && c <= 0;
        public static bool operator >=(DynamicValue x, DynamicValue y) => Compare(x.Value, y.Value) is int c && c >= 0;

        /// <summary>
        /// Adds numbers; when either side is text the two are joined as text. Null plus anything
        /// is null.
        /// </summary>
        public static DynamicValue operator +(DynamicValue x, DynamicValue y)
        {
            if (x.Value is string || y.Value is string)
                return new DynamicValue(ToText(x.Value) + ToText(y.Value));
            // "a" + 1 gives "a1"; 2 + 3 gives long 5; 2 + 0.5 gives double 2.5.
            return Arithmetic(x, y, (a, b) => a + b, (a, b) => a + b);
        }

        public static DynamicValue operator -(DynamicValue x, DynamicValue y) => Arithmetic(x, y, (a, b) => a - b, (a, b) => a - b);
        public static DynamicValue operator *(DynamicValue x, DynamicValue y) => Arithmetic(x, y, (a, b) => a * b, (a, b) => a * b);
        /// <summary>
        /// Division passes no integral function, so even 7 / 2 goes through double and gives 3.5.
        /// </summary>
        public static DynamicValue operator /(DynamicValue x, DynamicValue y) => Arithmetic(x, y, null, (a, b) => a / b);
        /// <summary>
        /// With two integral operands this uses long arithmetic, so 7 % 2 gives 1 and a zero
        /// divisor throws, while double operands follow floating-point rules.
        /// </summary>
        public static DynamicValue operator %(DynamicValue x, DynamicValue y) => Arithmetic(x, y, (a, b) => a % b, (a, b) => a % b);

        public static DynamicValue operator -(DynamicValue x)
        {
            if (x.Value == null)
                return x;
            // Negating an integral value stays in long. Other values go through ToNumber, so -"5"
            // gives -5.0, and a non-numeric string throws ExpressionException.
            if (IsIntegral(x.Value))
                return new DynamicValue(-Convert.ToInt64(x.Value, CultureInfo.InvariantCulture));
            return new DynamicValue(-ToNumber(x.Value) ?? throw new ExpressionException($"'{x.Value}' is not a number"));
        }

        public static DynamicValue operator !(DynamicValue x) => new DynamicValue(!IsTrue(x.Value));

        public bool Equals(DynamicValue other) => AreEqual(Value, other.Value);

        public override bool Equals(object obj) => obj is DynamicValue other && Equals(other);

        public override int GetHashCode()
        {
            // Strings hash as text even when they look numeric; any other value that has a numeric
            // form hashes by that double, so int 1 and long 1 hash alike.
            var number = Value is string ? null : ToNumber(Value);
            return number?.GetHashCode() ?? Value?.GetHashCode() ?? 0;
        }

        public override string ToString() => ToText(Value) ?? "null";

        internal static bool IsTrue(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool b:
                    return b;
                case string s:
                    return s.Length != 0;
                default:
                    var number = ToNumber(value);
                    // A value with no numeric form, such as a DateTime, counts as true.
                    return number == null || number.Value != 0;
            }
        }

        private static bool AreEqual(object x, object y)
        {
            if (x == null || y == null)
                return x == null && y == null;
            return Compare(x, y) == 0;
        }

        /// <summary>
        /// Null when the values cannot be ordered, e.g. when either is null.
        /// </summary>
        private static int? Compare(object x, object y)
        {
            if (x == null || y == null)
                return null;

            // A bool on either side compares by truthiness, so true equals 1 and false equals "".
            if (x is bool || y is bool)
                return IsTrue(x).CompareTo(IsTrue(y));

            if (x is DateTime || y is DateTime)
            {
                var dx = ToDateTime(x);
                var dy = ToDateTime(y);
                // A string that does not parse as a date leaves the pair unordered: neither equal,
                // less nor greater.
                return dx.HasValue && dy.HasValue ? dx.Value.CompareTo(dy.Value) : (int?)null;
            }

            // A numeric comparison is tried unless both sides are strings, so "10" against 9
            // compares 10 with 9, while "10" against "9" compares as text and is the smaller.
            if (!(x is string) || !(y is string))
            {
                var nx = ToNumber(x);
                var ny = ToNumber(y);
                if (nx.HasValue && ny.HasValue)
                    return nx.Value.CompareTo(ny.Value);
            }

            // Reached when at least one side has no numeric form, e.g. "abc" against 5 compares
            // the texts "abc" and "5" ordinally.
            return string.CompareOrdinal(ToText(x), ToText(y));
        }

        private static DynamicValue Arithmetic(DynamicValue x, DynamicValue y, Func<long, long, long> integral, Func<double, double, double> floating)
        {
            if (x.Value == null || y.Value == null)
                return new DynamicValue(null);

            // int, long and the other listed types mix freely here: 7 - 2 gives long 5.
            if (integral != null && IsIntegral(x.Value) && IsIntegral(y.Value))
                return new DynamicValue(integral(Convert.ToInt64(x.Value, CultureInfo.InvariantCulture), Convert.ToInt64(y.Value, CultureInfo.InvariantCulture)));

            // A numeric string still takes part, but it is not integral, so "2" * 3 gives the
            // double 6.0.
            var nx = ToNumber(x.Value) ?? throw new ExpressionException($"'{x.Value}' is not a number");
            var ny = ToNumber(y.Value) ?? throw new ExpressionException($"'{y.Value}' is not a number");
            return new DynamicValue(floating(nx, ny));
        }

        private static bool IsIntegral(object value)
            => value is long || value is int || value is short || value is byte || value is sbyte || value is ushort || value is uint;

        private static double? ToNumber(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : (double?)null;
                case bool _:
                case DateTime _:
                    return null;
                // Enums and chars are left out, so they never count as numbers; decimal and the
                // other convertible numeric types become double.
                case IConvertible c when !(value is Enum) && !(value is char):
                    return c.ToDouble(CultureInfo.InvariantCulture);
                default:
                    return null;
            }
        }

        private static DateTime? ToDateTime(object value)
        {
            switch (value)
            {
                case DateTime d:
                    return d;
                case string s:
                    // RoundtripKind keeps the kind that the string states (UTC, local or
                    // unspecified) instead of converting the value.
                    return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d2) ? d2 : (DateTime?)null;
                default:
                    return null;
            }
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case DateTime d:
                    return d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case bool b:
                    // Lower case, so true + "x" gives "truex".
                    return b ? "true" : "false";
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
