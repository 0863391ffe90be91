/*
 * Wraps one raw argument of a procedure function and resolves it lazily against its
 * ProcedureContext. A string that is exactly "${Name}" reads that variable as it is, any other
 * string containing "${" is interpolated without localization, and non-strings pass through
 * unchanged. The first GetValue caches the result, so all typed getters share one resolution. The
 * getters turn the resolved value into a string, integer, number, boolean, timestamp or bytes. A
 * value that does not convert is reported through the context's Fail, or as a ProcedureException
 * when there is no context.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData.Execution.Procedures.Functions
{
    /// <summary>
    /// One argument of a procedure function. An argument written "${Name}" reads the variable
    /// Name with its own type; other text containing ${...} is interpolated; anything else is the
    /// literal value. The Get methods convert the value and fail the call when it does not
    /// convert; null stays null.
    /// </summary>
    internal sealed class FuncParam
    {
        /// <summary>
        /// Matches only a string that is wholly ${...} with no braces inside: "${Qty}" gives "Qty",
        /// while "x${Qty}" and "${a{b}}" do not match. The timeout bounds the time spent matching.
        /// </summary>
        private static readonly Regex VariableRegex = new Regex(@"^\$\{([^{}]+)\}$", RegexOptions.None, TimeSpan.FromSeconds(10));

        private readonly ProcedureContext _context;
        /// <summary>
        /// A separate flag is kept because a resolved null must also be cached; testing _value for
        /// null would resolve again on every call.
        /// </summary>
        private bool _resolved;
        private object _value;

        public object RawValue { get; }

        public FuncParam(ProcedureContext context, object rawValue)
        {
            _context = context;
            RawValue = rawValue;
        }

        public string GetVariableName()
        {
            if (RawValue is string s)
            {
                var match = VariableRegex.Match(s);
                if (match.Success)
                    return match.Groups[1].Value;
            }

            return null;
        }

        public object GetValue()
        {
            if (!_resolved)
            {
                _value = Resolve();
                _resolved = true;
            }

            return _value;
        }

        private object Resolve()
        {
            // Without a context nothing can be looked up, so even a "${Name}" string is returned
            // unchanged.
            if (!(RawValue is string s) || _context == null)
                return RawValue;

            var name = GetVariableName();
            if (name != null)
                return _context.GetValue(name);

            return s.Contains("${") ? _context.InterpolateString(s, false) : s;
        }

        public string GetString()
        {
            var value = GetValue();
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case DateTime d:
                    // Timestamps are written in a fixed invariant form without fractional seconds
                    // or offset.
                    return d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case bool b:
                    // These literals are upper case, unlike DynamicValue's text form, which uses
                    // lower case.
                    return b ? "TRUE" : "FALSE";
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        public long? GetInteger() => (long?)Convert(CpiDataType.Integer);

        public double? GetNumber() => (double?)Convert(CpiDataType.Number);

        public bool? GetBoolean() => (bool?)Convert(CpiDataType.Boolean);

        public DateTime? GetTimestamp() => (DateTime?)Convert(CpiDataType.Timestamp);

        public byte[] GetByteArray()
        {
            var value = GetValue();
            switch (value)
            {
                case null:
                    return null;
                case byte[] bytes:
                    return bytes;
                case string s:
                    try
                    {
                        return global::System.Convert.FromBase64String(s);
                    }
                    catch (FormatException)
                    {
                        // Text that is not valid Base64 fails the call as "binary", the same as a
                        // value of any other type.
                        throw Fail("binary");
                    }
                default:
                    throw Fail("binary");
            }
        }

        private object Convert(CpiDataType dataType)
        {
            var value = GetValue();
            // An empty string counts as null for the typed getters, so "" gives null rather than a
            // conversion failure.
            if (value is string s && s.Length == 0)
                return null;

            if (!MetadataExtensions.TryConvertToType(dataType, value, out var converted))
                throw Fail(dataType.ToString().ToLowerInvariant());

            return converted;
        }

        private ExecutionException Fail(string type)
        {
            var message = $"Value {ExecutionUtils.ValueToPreviewString(GetValue())} is not a valid {type}";
            return _context != null ? _context.Fail(message) : new ProcedureException(message);
        }
    }
}
